// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid.GridControlStringId and GridControlLocalizer): not served by any registry here.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Grid
{
    /// <summary>The texts the grid stand-in shows: the summary labels ({0} is the value).</summary>
    public enum GridControlStringId
    {
        SummarySum,
        SummaryCount,
        SummaryMin,
        SummaryMax,
        SummaryAvg
    }

    /// <summary>Base of the program's grid localizer (XtraLocalizer&lt;GridControlStringId&gt;.Active).</summary>
    public class GridControlLocalizer : XtraLocalizer<GridControlStringId>
    {
        protected override void PopulateStringTable()
        {
            AddString(GridControlStringId.SummarySum, "Sum={0}");
            AddString(GridControlStringId.SummaryCount, "Count={0}");
            AddString(GridControlStringId.SummaryMin, "Min={0}");
            AddString(GridControlStringId.SummaryMax, "Max={0}");
            AddString(GridControlStringId.SummaryAvg, "Avg={0}");
        }
    }
}
