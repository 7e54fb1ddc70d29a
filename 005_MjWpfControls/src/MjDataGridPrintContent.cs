namespace MjWpfControls
{
    /// <summary>MjDataGrid.PrintDialog로 인쇄할 때의 머리글과 용지 방향.</summary>
    public class MjDataGridPrintContent
    {
        public MjDataGridPrintContent()
        {
            Header = new PrintHeader();
            bSavePrintContentData = true;
        }

        /// <summary>머리글: 가운데 큰 제목(Title), 그 아래 왼쪽/가운데/오른쪽 글자.</summary>
        public PrintHeader Header { get; private set; }

        /// <summary>가로 용지로 인쇄.</summary>
        public bool IsLandscape { get; set; }

        /// <summary>머리글은 제목과 왼쪽 글자만 인쇄(가운데/오른쪽 글자는 빼고).</summary>
        public bool LeftHeaderOnly { get; set; }

        /// <summary>인쇄할 때 고른 용지 방향을 그리드 설정(IConfigManager)에 저장해 다음 인쇄 때 쓴다.</summary>
        public bool bSavePrintContentData { get; set; }

        public class PrintHeader
        {
            public string Title { get; set; }
            public string LeftText { get; set; }
            public string CenterText { get; set; }
            public string RightText { get; set; }
        }
    }

    /// <summary>MjDataGrid 인쇄 글꼴 설정.</summary>
    public class MjDataGridPrintOption
    {
        public MjDataGridPrintOption()
        {
            PrintTextFont = 9;
        }

        /// <summary>인쇄할 표 글자의 크기(pt).</summary>
        public double PrintTextFont { get; set; }
    }

    /// <summary>SetMjStyle에 넘기는 모양 설정(정하지 않은 값은 그리드 기본값).</summary>
    public class MjDataGridStyleBuilder
    {
        /// <summary>행 높이(0이면 기본).</summary>
        public double DefaultRowHeight { get; set; }
    }
}
