/*
 * Loads the grid's default strings, then replaces the sum and count summary captions with Korean
 * text. {0} receives the summary value.
 */
using DevExpress.Xpf.Grid;

namespace MjWpfControls
{
    /// <summary>그리드 글자의 한국어판(DX2013VOL2 한글화). App.AppInit에서 Active로 건다.</summary>
    public class CustomDXGridLocalizer : GridControlLocalizer
    {
        protected override void PopulateStringTable()
        {
            base.PopulateStringTable();
            AddString(GridControlStringId.SummarySum, "합계={0}");
            AddString(GridControlStringId.SummaryCount, "건수={0}");
        }
    }
}
