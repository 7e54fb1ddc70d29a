// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraReports.IReport): not served by any registry here.
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports
{
    /// <summary>What a preview or a printer needs from a report: its pages, built by CreateDocument.</summary>
    public interface IReport
    {
        PageList Pages { get; }

        void CreateDocument();
    }
}
