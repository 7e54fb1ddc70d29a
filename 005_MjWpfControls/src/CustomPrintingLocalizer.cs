/*
 * Loads the library's printing strings, then replaces the captions of the two print commands with
 * Korean text. Other strings keep their defaults.
 */
using DevExpress.Xpf.Printing;

namespace MjWpfControls
{
    /// <summary>인쇄 미리보기 글자의 한국어판. App.AppInit에서 Active로 건다.</summary>
    public class CustomPrintingLocalizer : PrintingLocalizer
    {
        protected override void PopulateStringTable()
        {
            base.PopulateStringTable();
            AddString(PrintingStringId.Print, "인쇄...");
            AddString(PrintingStringId.PrintDirect, "바로 인쇄");
        }
    }
}
