namespace MjWpfControls
{
    /// <summary>XAML에서 {x:Static}으로 가져다 쓰는 표시 형식들.</summary>
    public static class VisualResources
    {
        /// <summary>그리드 숫자 열의 표시 형식.</summary>
        public static readonly NumberDisplayFormats DataGridNumberLeft = new NumberDisplayFormats();
    }

    public class NumberDisplayFormats
    {
        /// <summary>통화 기호 없이 천 단위 쉼표, 소수는 있는 만큼(끝의 0은 빼고).</summary>
        public string MaskUserWithNoSym
        {
            get { return "#,##0.##########"; }
        }
    }
}
