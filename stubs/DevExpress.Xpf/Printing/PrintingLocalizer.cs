// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Printing.PrintingStringId and PrintingLocalizer): not served by any registry here.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Printing
{
    /// <summary>The texts the print preview stand-in shows.</summary>
    public enum PrintingStringId
    {
        Print,
        PrintDirect
    }

    /// <summary>Base of the program's printing localizer (XtraLocalizer&lt;PrintingStringId&gt;.Active).</summary>
    public class PrintingLocalizer : XtraLocalizer<PrintingStringId>
    {
        protected override void PopulateStringTable()
        {
            AddString(PrintingStringId.Print, "Print...");
            AddString(PrintingStringId.PrintDirect, "Quick Print");
        }
    }
}
