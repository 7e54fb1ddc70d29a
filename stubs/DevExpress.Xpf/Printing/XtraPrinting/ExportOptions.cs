// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraPrinting Excel export options): not served by any registry here.
using DevExpress.Export;

namespace DevExpress.XtraPrinting
{
    /// <summary>Settings of a grid export to an .xls file.</summary>
    public class XlsExportOptions
    {
        public XlsExportOptions()
        {
            ShowGridLines = true;
        }

        /// <summary>Whether the sheet shows Excel's cell grid lines.</summary>
        public bool ShowGridLines { get; set; }
    }

    /// <summary>Settings of a grid export to an .xlsx file.</summary>
    public class XlsxExportOptions
    {
        public XlsxExportOptions()
        {
            ShowGridLines = true;
        }

        /// <summary>Whether the sheet shows Excel's cell grid lines.</summary>
        public bool ShowGridLines { get; set; }
    }

    /// <summary>.xls export settings whose CustomizeCell handlers may restyle each exported cell.</summary>
    public class XlsExportOptionsEx : XlsExportOptions
    {
        public event CustomizeCellEventHandler CustomizeCell;

        /// <summary>Called by the exporter for every data cell it writes.</summary>
        internal void RaiseCustomizeCell(CustomizeCellEventArgs e)
        {
            CustomizeCell?.Invoke(e);
        }
    }

    /// <summary>.xlsx export settings whose CustomizeCell handlers may restyle each exported cell.</summary>
    public class XlsxExportOptionsEx : XlsxExportOptions
    {
        public event CustomizeCellEventHandler CustomizeCell;

        /// <summary>Called by the exporter for every data cell it writes.</summary>
        internal void RaiseCustomizeCell(CustomizeCellEventArgs e)
        {
            CustomizeCell?.Invoke(e);
        }
    }
}
