// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraPrinting.PrintingSystem): not served by any registry here.
namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// The document settings of a report. The stand-in's pages carry no page-number fields of
    /// their own, so ContinuousPageNumbering is kept for the report that draws its pages.
    /// </summary>
    public class PrintingSystem
    {
        public bool ContinuousPageNumbering { get; set; }
    }
}
