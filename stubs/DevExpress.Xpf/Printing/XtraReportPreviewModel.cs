// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Printing.XtraReportPreviewModel): not served by any registry here.
using System;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;

namespace DevExpress.Xpf.Printing
{
    /// <summary>
    /// What a DocumentPreviewWindow shows and does: the pages of one report, printed through the
    /// print dialog (Print) or straight to a printer (PrintDirect).
    /// </summary>
    public class XtraReportPreviewModel : IDisposable
    {
        private FixedDocument m_document;

        public XtraReportPreviewModel(IReport report)
        {
            Report = report;
            IsOpenButtonVisible = true;
            IsSaveButtonVisible = true;
            IsDocumentMapVisible = true;
            IsSendVisible = true;
        }

        public IReport Report { get; private set; }

        // The stand-in's preview bar has only the print buttons; these say whether the open,
        // save, document map and send parts would be offered.
        public bool IsOpenButtonVisible { get; set; }
        public bool IsSaveButtonVisible { get; set; }
        public bool IsDocumentMapVisible { get; set; }
        public bool IsSendVisible { get; set; }

        /// <summary>The report's pages as one fixed document, made on first use.</summary>
        internal FixedDocument Document
        {
            get
            {
                if (m_document == null)
                {
                    // A report that was never built is built now.
                    if (Report.Pages.Count == 0) Report.CreateDocument();
                    m_document = new FixedDocument();
                    foreach (Page page in Report.Pages)
                    {
                        // A page visual belongs to one document at a time.
                        PageContent owner = page.Visual.Parent as PageContent;
                        if (owner != null) owner.Child = null;
                        PageContent content = new PageContent();
                        content.Child = page.Visual;
                        m_document.Pages.Add(content);
                    }
                }
                return m_document;
            }
        }

        internal void ExecutePrint()
        {
            Print(null);
        }

        internal void ExecutePrintDirect()
        {
            PrintDirect(null);
        }

        /// <summary>Prints through the print dialog.</summary>
        protected virtual void Print(object parameter)
        {
            PrintDialog();
        }

        /// <summary>Prints without a dialog to the printer named by parameter, or to the default printer.</summary>
        protected virtual void PrintDirect(object parameter)
        {
            string printerName = parameter as string;
            PrintQueue queue = string.IsNullOrEmpty(printerName)
                ? LocalPrintServer.GetDefaultPrintQueue()
                : new LocalPrintServer().GetPrintQueue(printerName);
            XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
            writer.Write(Document.DocumentPaginator);
        }

        /// <summary>Shows the print dialog and prints when it is confirmed; returns the dialog result.</summary>
        protected bool? PrintDialog()
        {
            System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                dialog.PrintDocument(Document.DocumentPaginator, null);
            }
            return result;
        }

        /// <summary>Lets the report's pages go, so they can be shown or printed by another model.</summary>
        public void Dispose()
        {
            if (m_document == null) return;
            foreach (PageContent content in m_document.Pages)
            {
                content.Child = null;
            }
            m_document = null;
        }
    }
}
