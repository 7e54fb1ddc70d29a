/*
 * Prints a page range of a Document by drawing each requested page into a DrawingVisual. GetPage
 * maps the paginator's zero-based page number onto the document through the range start and moves
 * the document's cursor to that page. It draws lines and free text only when printing the back is
 * enabled, then draws borders with wrapped inner text and images, then canvas images placed where
 * they sit inside the preview window's page frame, and finally the window's seal images. The
 * preview window must have laid out its images, because their positions and sizes are read from
 * the live controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenvonix.BaseClasses
{
    public class DocumentPaginatorEx : DocumentPaginator
    {
        //pagerange 는 매우 간단한 PageFrom, PageTo 속성만을 가지고 있습니다.

        public DocumentPaginatorEx(PrintPreviewWindow _PrintWindow, Document _document, System.Windows.Controls.PageRange _PageRange, Size _pageSize, bool _bPrintBack)
        {
            // PageRange counts from 1 while Document indices count from 0, so a range of 1..3
            // becomes indices 0..2.
            m_startIndex = _PageRange.PageFrom - 1;
            m_endIndex = _PageRange.PageTo - 1;

            PrintWindow = _PrintWindow;

            document = _document;
            pageSize = _pageSize;
            m_bPrintBack = _bPrintBack;
            // Clamps the end to the last page, so a range of 2..10 on a 4-page document gives
            // indices 1..3.
            m_endIndex = Math.Min(m_endIndex, document.PageCount - 1);
        }

        private Document document;
        private int m_startIndex;
        private int m_endIndex;
        private Size pageSize;

        private bool m_bPrintBack;

        private PrintPreviewWindow PrintWindow;

        public override DocumentPage GetPage(int pageNumber)
        {
            // With a range starting at page 3 (start index 2), paginator page 0 maps to document
            // index 2.
            int _pageNumber = pageNumber + m_startIndex;

            // A request outside the document returns a blank page of full size instead of
            // throwing.
            if (_pageNumber < 0 || _pageNumber >= document.PageCount)
            {
                DrawingVisual _pageVisual = new DrawingVisual();

                return new DocumentPage(_pageVisual, pageSize, new Rect(pageSize), new Rect(pageSize));
            }
            // Moves the document's cursor as a side effect, so after printing, CurrentPageIndex
            // stays on the last page rendered.
            document.CurrentPageIndex = _pageNumber;
            Page dataPage = document.CurrentPage;
            DrawingVisual pageVisual = new DrawingVisual();
            using (DrawingContext dc = pageVisual.RenderOpen())
            {
                // Lines and free text are drawn only when m_bPrintBack is set; borders, images and
                // seals are drawn in either case.
                if (m_bPrintBack)
                {
                    foreach (CanvasObjectLine _Line in dataPage._CanvasLineList)
                    {
                        dc.DrawLine(_Line.Pen, _Line.StartPoint, _Line.EndPoint);
                    }

                    foreach (CanvasObjectText _Text in dataPage._CanvasTextList)
                    {
                        dc.DrawText(_Text.FormattedText, _Text.Position_Text);
                    }
                }

                #region 텍스트가 넘어갈 경우 아래줄로 갈 수 있게하는 기능
                foreach (CanvasObjectBorder _Border in dataPage._CanvasBorderList)
                {
                    dc.DrawRectangle(_Border.Brush, _Border.Pen, _Border.Rect);

                    // Scale factor relative to 96; a PrintControl setting of 192, for example,
                    // gives 2.
                    double dpi = (int)Properties.Settings.Default.PrintControl / 96d;

                    if (_Border.InnerText != null)
                    {
                        FormattedText fmtTxt = _Border.InnerText.FormattedText;
                        // The border width is scaled by the same factor as the text widths below,
                        // so both sides of each comparison are in the same units.
                        double borderWidth = _Border.Rect.Width * dpi;
                        string txt = _Border.InnerText.FormattedText.Text;

                        Typeface typeface = _Border.InnerText.Typeface;
                        double fontSize = _Border.InnerText.FontSize;
                        System.Windows.Media.Brush fontColor = _Border.InnerText.Foreground;

                        // Text that fits on one line is centred vertically in the border, and its
                        // X position starts from the text's own Position.X rather than from the
                        // border's edge.
                        if (fmtTxt.Width * dpi <= borderWidth) //기본인경우
                        {
                            double textX = _Border.InnerText.Position.X;
                            // With a border at Y 100 that is 40 high and text 20 high, the text is
                            // drawn at Y 110.
                            double textY = _Border.Rect.Y + (_Border.Rect.Height - _Border.InnerText.FormattedText.Height) / 2;

                            double textWidth = _Border.InnerText.FormattedText.Width * dpi;
                            if (_Border.InnerText.Alignment == System.Windows.TextAlignment.Center)
                            {
                                textX += (_Border.Rect.Width - textWidth) / 2;
                            }
                            else if (_Border.InnerText.Alignment == System.Windows.TextAlignment.Right)
                            {
                                textX += (_Border.Rect.Width - textWidth);
                            }


                            dc.DrawText(_Border.InnerText.FormattedText, new System.Windows.Point(textX, textY));
                        }
                        else // +1행으로 텍스트를 넣어야하는 경우
                        {
                            List<string> list = new List<string>();

                            // Greedy word wrap: words split on single spaces are added to the
                            // current line while the measured result still fits. Otherwise the
                            // current line is stored and the word starts a new one. With "A B C",
                            // where "A B" fits but "A B C" does not, the lines are "A B" and "C".
                            // A single word wider than the border is still placed on its own line
                            // without being split.
                            string[] txtArr = txt.Split(' ');
                            string merge = "";
                            foreach (string kom in txtArr)
                            {
                                string con = "";
                                if (string.IsNullOrEmpty(merge)) con = kom;
                                else con = merge + " " + kom;

                                FormattedText _FormattedText = new FormattedText(
                                    con, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, fontColor,
                                    null, TextFormattingMode.Display, dpi);

                                if (_FormattedText.Width * dpi <= borderWidth)
                                {
                                    merge = con;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(merge))
                                    {
                                        list.Add(merge);
                                    }
                                    merge = kom;
                                    continue;
                                }
                            }
                            // Flushes the last partial line, which the loop never stores itself.
                            if (!string.IsNullOrEmpty(merge))
                            {
                                list.Add(merge);
                                merge = "";
                            }

                            // Every wrapped line uses the unwrapped text's height, and the whole
                            // block is centred vertically. Three 20-high lines in a border at Y 0
                            // that is 100 high start at Y 20.
                            double eachMaxHeight = fmtTxt.Height;
                            double textHeight = eachMaxHeight * list.Count; // +~height의 값
                            double tmpY = _Border.Rect.Y + (_Border.Rect.Height - textHeight) / 2;
                            foreach (string str in list)
                            {
                                FormattedText _FormattedText2 = new FormattedText(
                                    str, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, fontColor,
                                    null, TextFormattingMode.Display, dpi);


                                // Wrapped lines start from the border's left edge and align using
                                // each line's unscaled width, unlike the single-line case above.
                                double textX = _Border.Rect.X;
                                if (_Border.InnerText.Alignment == TextAlignment.Center)
                                {
                                    textX += (_Border.Rect.Width - _FormattedText2.Width) / 2;
                                }
                                else if (_Border.InnerText.Alignment == TextAlignment.Right)
                                {
                                    textX += (_Border.Rect.Width - _FormattedText2.Width);
                                }

                                dc.DrawText(_FormattedText2, new System.Windows.Point(textX, tmpY));
                                tmpY += eachMaxHeight;
                            }
                        }
                    }

                    if (_Border.InnerImage != null)
                    {
                        // The inner image is stretched to fill the whole border rectangle.
                        Rect imageRact = _Border.Rect;
                        dc.DrawImage(_Border.InnerImage.ImageSource, imageRact);
                    }
                }
                #endregion

                foreach (CanvasObjectImage _Image in dataPage._CanvasImageList)
                {
                    // The position is taken from the on-screen image control relative to
                    // PrintWindow.PageFrame, so the control must be a descendant of that frame, or
                    // TransformToAncestor throws.
                    var location = _Image.ImageObj.TransformToAncestor(PrintWindow.PageFrame).Transform(new Point(0, 0));
                    double width = _Image.ImageObj.ActualWidth;
                    double height = _Image.ImageObj.ActualHeight;

                    // Falls back to the bitmap's pixel size when the control has no layout size. A
                    // 300-pixel-wide bitmap at 96 DPI prints 300 wide with a setting of 96, and
                    // 600 wide with a setting of 192.
                    if (width <= 0 || height <= 0)
                    {
                        if (_Image.ImageSource is BitmapSource bitmapSource)
                        {
                            double dpiX = bitmapSource.DpiX / (int)Properties.Settings.Default.PrintControl;
                            double dpiY = bitmapSource.DpiY / (int)Properties.Settings.Default.PrintControl;
                            width = bitmapSource.PixelWidth / dpiX;
                            height = bitmapSource.PixelHeight / dpiY;
                        }
                    }

                    // 최종 크기로 DrawImage 호출
                    Size size = new Size(width, height);
                    dc.DrawImage(_Image.ImageSource, new Rect(location, size));
                }

                // Seals are drawn last so they appear on top of every other object on the page.
                AddSealIfExists(PrintWindow.imgSeal, dc, "imgSeal");
                AddSealIfExists(PrintWindow.imgSeal2, dc, "imgSeal2");
                AddSealIfExists(PrintWindow.imgSeal3, dc, "imgSeal3");
                AddSealIfExists(PrintWindow.imgSeal4, dc, "imgSeal4");
            }
            return new DocumentPage(pageVisual, pageSize, new Rect(pageSize), new Rect(pageSize));
        }


        /// <summary>
        /// Draws one seal image from the preview window at its on-screen position. The position
        /// comes from its TranslateTransform when that is its RenderTransform, and otherwise from
        /// Canvas.Left and Canvas.Top. Nothing is drawn if the control or its source is missing.
        /// </summary>
        private void AddSealIfExists(System.Windows.Controls.Image sealImage, DrawingContext dc, string sName)
        {
            if (sealImage != null && sealImage.Source != null)
            {
                Point sealPosition =
                (sealImage.RenderTransform is System.Windows.Media.TranslateTransform t)
                ? new Point(t.X, t.Y)
                : new Point(System.Windows.Controls.Canvas.GetLeft(sealImage),
                            System.Windows.Controls.Canvas.GetTop(sealImage));

                double width = sealImage.Width;
                double height = sealImage.Height;

                // Width and Height are NaN when they are not set explicitly, and then the bitmap's
                // pixel size is scaled the same way as for canvas images.
                if (double.IsNaN(width) || double.IsNaN(height) || width <= 0 || height <= 0)
                {
                    if (sealImage.Source is BitmapSource bitmapSource)
                    {
                        double dpiX = bitmapSource.DpiX / (int)Properties.Settings.Default.PrintControl;
                        double dpiY = bitmapSource.DpiY / (int)Properties.Settings.Default.PrintControl;
                        width = bitmapSource.PixelWidth / dpiX;
                        height = bitmapSource.PixelHeight / dpiY;
                    }
                }

                Size outSize = new Size(width, height);
                dc.DrawImage(sealImage.Source, new Rect(sealPosition, outSize));
            }
        }
        public override bool IsPageCountValid
        {
            // The count is known from the range up front, so it is always reported as final.
            get { return true; }
        }

        public override int PageCount
        {
            get
            {
                // Returns 0 when the range starts past the last page or past the clamped end, as
                // with a range of 5..6 on a 3-page document.
                if (m_startIndex > document.PageCount - 1 || m_startIndex > m_endIndex)
                    return 0;

                // The range is inclusive, so indices 1..3 give 3 pages.
                return (m_endIndex - m_startIndex) + 1;

            }
        }

        public override Size PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
