/*
 * Prints payment receipts through a print preview window. Print reads the form type and printer
 * from an options dictionary. For form 0, it lays each data item out as one page that holds two
 * copies of the receipt on a half-folded A4 sheet. DrawA4HalfForm adds the ruled form and its
 * labels, DrawA4HalfData adds the values into its cells, and the window then draws the page. The
 * line colours set by SetLineColorTransparency are shared state and must be set before the form is
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// 입급내역서 출력에 필요한 정보 데이터 클래스 
    /// </summary>
    public class RecvPayPrintData
    {
        public string ToCompName { get; set; } = string.Empty;
        public string FromCompName { get; set; } = string.Empty;
        public string FromCompSN { get; set; } = string.Empty;
        public string FromCeoName { get; set; } = string.Empty;
        public string FromCompAddress { get; set; } = string.Empty;
        public string FromBizStatus { get; set; } = string.Empty;
        public string FromBizItem { get; set; } = string.Empty;
        public DateTime DealDate { get; set; }
        /// <summary>
        /// Amount, Vat and TotalAmount are printed as given; TotalAmount is not computed from the
        /// other two here.
        /// </summary>
        public double Amount { get; set; }
        public double Vat { get; set; }
        public double TotalAmount { get; set; }
        public string Detail { get; set; } = string.Empty;
    }

    /// <summary>
    /// 입급내역서 출력 프로세스 
    /// </summary>
    public class RecvPayPrint
    {
        /// <summary>
        /// Form line colours for the top and bottom copies. They stay unset until
        /// SetLineColorTransparency runs.
        /// </summary>
        Color redColor;
        Color blueColor;
        Color textColor = Colors.Black;

        /// <summary>
        /// With bTrnas set, both colours keep their hue and take iTrans as alpha, which must be 0
        /// to 255 or Byte.Parse throws OverflowException. Otherwise opaque red and blue are used
        /// and iTrans is ignored.
        /// </summary>
        void SetLineColorTransparency(bool bTrnas = false, int iTrans = 0)
        {
            if (bTrnas)
            {
                redColor = Color.FromArgb(Byte.Parse(iTrans.ToString()), 255, 0, 0);
                blueColor = Color.FromArgb(Byte.Parse(iTrans.ToString()), 0, 0, 255);
            }
            else
            {
                redColor = Colors.Red;
                blueColor = Colors.Blue;
            }
        }
        
        /// <summary>
        /// 프리뷰 윈도우를 이용하여 데이터 전표를 출력합니다 
        /// </summary>
        public void Print(PrintPreviewWindow _win, RecvPayPrintData _data, Dictionary<string, string> _dicOptions)
        {
            List<RecvPayPrintData> dataList = new List<RecvPayPrintData>();
            dataList.Add(_data);

            Print(_win, dataList, _dicOptions);
        }

        public void Print(PrintPreviewWindow _win, List<RecvPayPrintData> _datas, Dictionary<string, string> _dicOptions)
        {
            // The options must contain every key read here and in the drawing methods, or the
            // dictionary indexer throws KeyNotFoundException.
            int PrintWay = GMod.ConvertToInt(_dicOptions["인쇄양식"]);
            string PrintName = _dicOptions["프린터"];
            _win.m_PrintName = PrintName;

            // Only form type 0 is handled; any other value draws nothing.
            if (PrintWay == 0)//A4 반전
            {
                // Because bTrnas is false, the 100 is not used and the copies get opaque red and
                // blue.
                SetLineColorTransparency(false, 100);
                PrintA4Half(_win, _datas, _dicOptions, true);
            }
        }

        /// <summary>
        /// A4 용지 반으로 접혀서 출력되는 타입의 세모용지 출력 
        /// </summary>
        void PrintA4Half(PrintPreviewWindow _win, List<RecvPayPrintData> _datas, Dictionary<string, string> _dicOptions, bool _isPrintBack)
        {
            // Each data item becomes one document page. The page count is given to the window
            // before InitializeDocument runs.
            int nCount = _datas.Count;

            _win.m_bPrintBack = _isPrintBack;
            _win.m_PageCount = nCount;

            _win.InitializeDocument();

            for (int i = 0; i < nCount; i++)
            {
                // The canvas is cleared and CurrentPageIndex is set to i before item i's form and
                // values are added.
                _win.pageCanvas.Children.Clear();
                _win.Document.CurrentPageIndex = i;

                var d = _datas[i];

                DrawA4HalfForm(_win, _dicOptions);
                DrawA4HalfData(_win, d, _dicOptions);
            }

            // Runs once, after every page has been built.
            _win.DrawPage();
        }

        /// <summary>
        /// A4 입급내여역 전표 서식 그리기  
        /// </summary>
        void DrawA4HalfForm(PrintPreviewWindow _win, Dictionary<string, string> _dicOptions)
        {
            // Coordinates are millimetres, converted by the window. The form origin 18.5, 12.5 is
            // moved by the left and top margin options.
            var lineColor = redColor;
            double nStartX = 18.5;
            double nStartY = 12.5;

            var leftMargin = GMod.ConvertToDouble(_dicOptions["왼쪽여백"]);
            var topMargin = GMod.ConvertToDouble(_dicOptions["위쪽여백"]);

            nStartX += leftMargin;
            nStartY += topMargin;

            // Pass 0 draws the supplier copy in red on the top half, and pass 1 draws the
            // recipient copy in blue 148 mm lower. The box is 184.5 mm wide and runs from y 8 to y
            // 123. Rows below y 33.5 are 8.5 mm apart (33.5, 42, 50.5 up to 93), and the detail
            // row from 93 to 114.5 is 21.5 mm tall.
            for (int pageCount = 0; pageCount < 2; pageCount++)
            {
                string job;
                double dX = 0;

                // The dashed fold line uses nStartY before the 148 mm shift. With no top margin it
                // sits at 12.5 + 136 = 148.5 mm, the middle of a 297 mm A4 sheet.
                if (pageCount == 1)
                {
                    //점선선
                    for (double x = 100; x < _win.pageCanvas.Width - 619; x += 100)
                    {
                        Line lineObj1 = new Line();
                        lineObj1.X1 = PrintPreviewWindow.Mm2Pixel(10);
                        lineObj1.Y1 = PrintPreviewWindow.Mm2Pixel(nStartY + 136);
                        lineObj1.X2 = PrintPreviewWindow.Mm2Pixel(_win.pageCanvas.Width - 619);
                        lineObj1.Y2 = PrintPreviewWindow.Mm2Pixel(nStartY + 136);

                        lineObj1.Stroke = Brushes.Black;
                        lineObj1.StrokeDashArray = DoubleCollection.Parse("4, 3");
                        _win.Document.AddLine(lineObj1);
                    }

                    // The colour and offset change only after the fold line, so the fold line
                    // stays black while the rest of this pass is blue and in the lower half.
                    lineColor = blueColor;
                    nStartY += 148;
                }

                //line1
                _win.Document.AddLine(_win.Line(nStartX, nStartY + 8, nStartX + 184.5, nStartY + 8, lineColor, 2));
                //line2
                _win.Document.AddLine(_win.Line(nStartX, nStartY + 123, nStartX + 184.5, nStartY + 123, lineColor, 2));
                //line3
                _win.Document.AddLine(_win.Line(nStartX, nStartY + 8.0, nStartX, nStartY + 123.0, lineColor, 2));
                //line4
                _win.Document.AddLine(_win.Line(nStartX + 184.5, nStartY + 8, nStartX + 184.5, nStartY + 123, lineColor, 2));
                //line5
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 33.5, nStartX + 184.5, nStartY + 33.5, lineColor, 2));
                //line6
                _win.Document.AddLine(_win.Line(nStartX + 30, nStartY + 42, nStartX + 184.5, nStartY + 42, lineColor, 2));
                //line7
                _win.Document.AddLine(_win.Line(nStartX + 30, nStartY + 50.5, nStartX + 184.5, nStartY + 50.5, lineColor, 2));
                //line8
                _win.Document.AddLine(_win.Line(nStartX + 30, nStartY + 59, nStartX + 184.5, nStartY + 59, lineColor, 2));
                //line9
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 67.5, nStartX + 184.5, nStartY + 67.5, lineColor, 2));
                //line10
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 76, nStartX + 184.5, nStartY + 76, lineColor, 2));
                //line11
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 84.5, nStartX + 184.5, nStartY + 84.5, lineColor, 2));
                //line12
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 93, nStartX + 184.5, nStartY + 93, lineColor, 2));
                //line13
                _win.Document.AddLine(_win.Line(nStartX + 0, nStartY + 114.5, nStartX + 184.5, nStartY + 114.5, lineColor, 2));

                //line14
                _win.Document.AddLine(_win.Line(nStartX + 30.0, nStartY + 33.5, nStartX + 30.0, nStartY + 114.5, lineColor, 2));
                //line15
                _win.Document.AddLine(_win.Line(nStartX + 60.0, nStartY + 33.5, nStartX + 60.0, nStartY + 67.5, lineColor, 2));
                //line16
                _win.Document.AddLine(_win.Line(nStartX + 107.25, nStartY + 42, nStartX + 107.25, nStartY + 50.5, lineColor, 2));
                //line17
                _win.Document.AddLine(_win.Line(nStartX + 137.25, nStartY + 42, nStartX + 137.25, nStartY + 50.5, lineColor, 2));
                //line18
                _win.Document.AddLine(_win.Line(nStartX + 107.25, nStartY + 59.0, nStartX + 107.25, nStartY + 84.5, lineColor, 2));
                //line19
                _win.Document.AddLine(_win.Line(nStartX + 137.25, nStartY + 59.0, nStartX + 137.25, nStartY + 67.5, lineColor, 2));

                //텍스트 출력
                //입금표
                _win.Document.AddText(_win.Text(nStartX + 51.46875, nStartY + 14.375, "입 금 표", lineColor, 35, true, ""));

                job = string.Empty;
                dX = 0;

                // The longer recipient label starts 6 mm further left than the supplier label (154
                // against 160).
                if (pageCount == 0) //0: 공급자용
                {
                    job = "( 공급자용 )";
                    dX = 160;
                }
                else //공급받는자용
                {
                    job = "( 공급받는자용 )";
                    dX = 154;
                }

                // Labels use lineColor, so they take the colour of their copy.
                _win.Document.AddText(_win.Text(nStartX + dX, nStartY + 11.1875, job, lineColor, 14, true, ""));

                //귀하
                _win.Document.AddText(_win.Text(nStartX + 175, nStartY + 24.8, "귀하", lineColor, 12, true, ""));

                //공급자
                _win.Document.AddText(_win.Text(nStartX + 7.5, nStartY + 48, "공 급 자", lineColor, 15, true, ""));

                //등록번호
                _win.Document.AddText(_win.Text(nStartX + 35.5, nStartY + 35.625, "등 록  번 호", lineColor, 13, true, ""));

                //상호
                _win.Document.AddText(_win.Text(nStartX + 39, nStartY + 44.125, "상   호", lineColor, 13, true, ""));

                //성명
                _win.Document.AddText(_win.Text(nStartX + 116.25, nStartY + 44.125, "성   명", lineColor, 13, true, ""));

                //인
                _win.Document.AddText(_win.Text(nStartX + 179, nStartY + 44.125, "인", lineColor, 11, true, ""));

                //사업장주소
                _win.Document.AddText(_win.Text(nStartX + 33.5, nStartY + 52.625, "사 업 장 주 소", lineColor, 13, true, ""));

                //업태
                _win.Document.AddText(_win.Text(nStartX + 39, nStartY + 61.125, "업   태", lineColor, 13, true, ""));

                //종목
                _win.Document.AddText(_win.Text(nStartX + 116.25, nStartY + 61.125, "종   목", lineColor, 13, true, ""));

                //작성일자
                _win.Document.AddText(_win.Text(nStartX + 5.5, nStartY + 69.625, "작 성 일 자", lineColor, 15, true, ""));

                //공급가액
                _win.Document.AddText(_win.Text(nStartX + 57, nStartY + 69.625, "공 급 가 액", lineColor, 15, true, ""));

                //세액
                _win.Document.AddText(_win.Text(nStartX + 135, nStartY + 69.625, "세       액", lineColor, 15, true, ""));

                //합계
                _win.Document.AddText(_win.Text(nStartX + 9.5, nStartY + 86.625, "합 계", lineColor, 15, true, ""));

                //내용
                _win.Document.AddText(_win.Text(nStartX + 9.5, nStartY + 102, "내 용", lineColor, 15, true, ""));

                //위의 금액을 정히 영수함
                _win.Document.AddText(_win.Text(nStartX + 73, nStartY + 116.625, "위의 금액을 정히 영수함.", lineColor, 15, true, ""));
            }
        }

        /// <summary>
        /// A4 입급내역서 전표 값 그리기 
        /// </summary>
        void DrawA4HalfData(PrintPreviewWindow _win, RecvPayPrintData _data, Dictionary<string, string> _dicOptions)
        {
            // Boolean.Parse accepts only "True" or "False" in any letter case, and other text
            // throws FormatException.
            var isPrintDetail = Boolean.Parse(_dicOptions["비고인쇄"]);
            var isPrintStamp = Boolean.Parse(_dicOptions["도장인쇄"]);
            var stampImagePath = _dicOptions["도장"];
            var stampSize = GMod.ConvertToDouble(_dicOptions["도장사이즈"]);
            var textColor = this.textColor;

            // This origin and margin arithmetic matches DrawA4HalfForm, so each value lands in its
            // form cell; changing one without the other misaligns them.
            var nStartX = 18.5;
            var nStartY = 12.5;

            var leftMargin = GMod.ConvertToDouble(_dicOptions["왼쪽여백"]);
            var topMargin = GMod.ConvertToDouble(_dicOptions["위쪽여백"]);

            nStartX += leftMargin;
            nStartY += topMargin;

            // Both copies get the same values, and the second copy sits 148 mm lower, like the
            // form's second pass.
            for (int i = 0; i < 2; i++)
            {
                if (i == 1)
                    nStartY += 148;
                //공급받는자 상호
                _win.Document.AddBorder(_win.Border(nStartX + 87, nStartY + 20.75, 86, 12.75, _data.ToCompName, textColor, 18,
                        TextAlignment.Right, true, false, false, true, true, "", VerticalAlignment.Center));
                //사업자등록번호
                _win.Document.AddBorder(_win.Border(nStartX + 63, nStartY + 33.5, 118.5, 8.5, _data.FromCompSN, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                //상호
                _win.Document.AddBorder(_win.Border(nStartX + 63, nStartY + 42, 41.25, 8.5, _data.FromCompName, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                //성명
                _win.Document.AddBorder(_win.Border(nStartX + 140.25, nStartY + 42, 38.75, 8.5, _data.FromCeoName, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                //사업장 주소
                _win.Document.AddBorder(_win.Border(nStartX + 63, nStartY + 50.5, 118.5, 8.5, _data.FromCompAddress, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                //업태
                _win.Document.AddBorder(_win.Border(nStartX + 63, nStartY + 59, 41.25, 8.5, _data.FromBizStatus, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                //종목
                _win.Document.AddBorder(_win.Border(nStartX + 140.25, nStartY + 59, 41.25, 8.5, _data.FromBizItem, textColor, 12,
                        TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                // The stamp is a square stampSize × 10 mm wide, with its right edge at x 185 and
                // its centre at y 46.5, near the middle of the name row. For example, stampSize 2
                // gives a 20 mm square spanning x 165–185 and y 36.5–56.5.
                if (isPrintStamp)
                {
                    //도장이미지
                    _win.Document.AddBorder(_win.Border(nStartX + 185.0D - (stampSize * 10), nStartY + 46.5D - (stampSize * 5), stampSize * 10, stampSize * 10, stampImagePath, textColor, 14,
                            TextAlignment.Left, false, true, false, true, true, "", VerticalAlignment.Center));
                }
                //작성일자
                _win.Document.AddBorder(_win.Border(nStartX, nStartY + 76, 30, 8.5, _data.DealDate.ToString("yyyy-MM-dd"), textColor, 14,
                        TextAlignment.Center, true, false, false, true, true, "", VerticalAlignment.Center));
                //공급가액
                _win.Document.AddBorder(_win.Border(nStartX + 33, nStartY + 76, 71.25, 8.5, String.Format("{0:#,###} 원", _data.Amount), textColor, 14,
                        TextAlignment.Center, true, false, false, true, true, "", VerticalAlignment.Center));
                //세액 (부가세가 있을 경우)
                if (_data.Vat > 0)
                {
                    // The "#,###" format groups thousands, so 1234567 prints "1,234,567 원" and
                    // zero prints just " 원". VAT is skipped when it is zero or negative, which
                    // leaves its cell blank.
                    _win.Document.AddBorder(_win.Border(nStartX + 110.25, nStartY + 76, 71.25, 8.5, String.Format("{0:#,###} 원", _data.Vat), textColor, 14,
                            TextAlignment.Center, true, false, false, true, true, "", VerticalAlignment.Center));
                }
                //합계
                _win.Document.AddBorder(_win.Border(nStartX + 33, nStartY + 84.5, 148.5, 8.5, String.Format("{0:#,###} 원", _data.TotalAmount), textColor, 14,
                        TextAlignment.Center, true, false, false, true, true, "", VerticalAlignment.Center));
                //비고 출력 유무
                if (isPrintDetail)
                {
                    //내용
                    _win.Document.AddBorder(_win.Border(nStartX + 33, nStartY + 93, 148.5, 21.5, _data.Detail, textColor, 14,
                            TextAlignment.Left, true, false, false, true, true, "", VerticalAlignment.Center));
                }

            }
        }
    }
}
