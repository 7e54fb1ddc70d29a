/*
 * Adapts a print preview window's document to WPF printing for a chosen page range. The
 * constructor turns the 1-based range into 0-based indexes and limits the end to the document's
 * last page. GetPage redraws the window's frame canvas for each requested page and returns that
 * canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fenvonix.BaseClasses
{
    public class Paginator : DocumentPaginator
    {
        private Document document;
        private Canvas pageCanvas;
        private PrintPreviewWindow PrintWindow;

        private int m_startIndex;
        private int m_endIndex;

        public Paginator(PrintPreviewWindow _PrintWindow, PageRange _PageRange)
        {
            // Example: the range 2 to 5 on a three-page document gives start 1 and end min(4, 2) =
            // 2, so PageCount is 2.
            m_startIndex = _PageRange.PageFrom - 1;
            m_endIndex = _PageRange.PageTo - 1;
            PrintWindow = _PrintWindow;
            document = _PrintWindow.Document;
            pageCanvas = _PrintWindow.pageCanvasFrame;
            m_endIndex = Math.Min(m_endIndex, document.PageCount - 1);
        }

        /// <summary>
        /// pageNumber counts from the start of the range, so page 0 draws document page
        /// m_startIndex. Every page returned wraps the same frame canvas.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber)
        {
            Canvas printpage = new Canvas();
            PrintWindow.Document.CurrentPageIndex = pageNumber + m_startIndex;
            PrintWindow.DrawPagein(pageNumber + m_startIndex);
            return new DocumentPage(pageCanvas);
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get
            {
                // A start past the last page, or a start greater than the end, gives zero pages to
                // print.
                if (m_startIndex > document.PageCount - 1) return 0;
                if (m_startIndex > m_endIndex) return 0;

                return m_endIndex - m_startIndex + 1;
            }
        }

        public override Size PageSize
        {
            get
            {
                return new Size(pageCanvas.Width, pageCanvas.Height);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
