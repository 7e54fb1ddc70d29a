// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraReports.UI.XtraReport): not served by any registry here.
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Documents;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// A printable document of fixed pages. A derived report draws its pages in CreatePages,
    /// adding each with AddPage; CreateDocument builds them again with the current paper and
    /// margins. A report may also just collect pages built by other reports (Pages.AddRange).
    /// </summary>
    public class XtraReport : IReport
    {
        public XtraReport()
        {
            PrintingSystem = new PrintingSystem();
            Pages = new PageList();
            PaperKind = PaperKind.A4;
            Margins = new Margins(100, 100, 100, 100);
        }

        public PrintingSystem PrintingSystem { get; private set; }

        public PageList Pages { get; private set; }

        public PaperKind PaperKind { get; set; }

        /// <summary>Page margins in hundredths of an inch.</summary>
        public Margins Margins { get; set; }

        public void CreateDocument()
        {
            Pages.Clear();
            CreatePages();
        }

        /// <summary>Builds the pages; the stand-in always builds them at once, never in the background.</summary>
        public void CreateDocument(bool buildPagesInBackground)
        {
            CreateDocument();
        }

        /// <summary>Draws the report's pages with AddPage. A plain report has none of its own.</summary>
        protected virtual void CreatePages()
        {
        }

        /// <summary>Adds a page of the report's paper size with the content placed inside the margins.</summary>
        protected Page AddPage(UIElement content)
        {
            Size paper = GetPaperSize(PaperKind);
            FixedPage visual = new FixedPage { Width = paper.Width, Height = paper.Height };
            FixedPage.SetLeft(content, Margins.Left * 0.96);
            FixedPage.SetTop(content, Margins.Top * 0.96);
            visual.Children.Add(content);
            Page page = new Page(visual);
            Pages.Add(page);
            return page;
        }

        /// <summary>Paper size in device-independent units (1/96 inch).</summary>
        private static Size GetPaperSize(PaperKind kind)
        {
            switch (kind)
            {
                case PaperKind.A4: return new Size(210 / 25.4 * 96, 297 / 25.4 * 96);
                case PaperKind.A5: return new Size(148 / 25.4 * 96, 210 / 25.4 * 96);
                case PaperKind.B5: return new Size(182 / 25.4 * 96, 257 / 25.4 * 96);
                case PaperKind.Letter: return new Size(8.5 * 96, 11 * 96);
                case PaperKind.Legal: return new Size(8.5 * 96, 14 * 96);
                default: throw new NotSupportedException("Paper kind " + kind + " is not supported.");
            }
        }
    }
}
