// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Printing.PrintHelper): not served by any registry here.
using System.Windows;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Printing
{
    public static class PrintHelper
    {
        /// <summary>Builds the report's document and shows it in a preview window owned by the owner's window.</summary>
        public static void ShowPrintPreview(FrameworkElement owner, XtraReport report, string title)
        {
            report.CreateDocument();
            DocumentPreviewWindow window = new DocumentPreviewWindow
            {
                Owner = Window.GetWindow(owner),
                Title = title,
                Model = new XtraReportPreviewModel(report)
            };
            window.Show();
        }
    }
}
