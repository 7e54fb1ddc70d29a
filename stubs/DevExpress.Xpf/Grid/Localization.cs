// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid.GridControlStringId and GridControlLocalizer): not served by any registry here.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Grid
{
    /// <summary>The texts the grid stand-in shows: the summary labels ({0} is the value) and the column menu.</summary>
    public enum GridControlStringId
    {
        SummarySum,
        SummaryCount,
        MenuColumnHideColumn,
        MenuColumnShowColumnChooser,
        ColumnChooserCaption
    }

    /// <summary>Base of the program's grid localizer (XtraLocalizer&lt;GridControlStringId&gt;.Active).</summary>
    public class GridControlLocalizer : XtraLocalizer<GridControlStringId>
    {
        static readonly GridControlLocalizer Default = new GridControlLocalizer();

        /// <summary>A text from the active localizer, or the English one when none is set.</summary>
        internal static string Text(GridControlStringId id)
        {
            return (Active ?? Default).GetLocalizedString(id);
        }

        protected override void PopulateStringTable()
        {
            AddString(GridControlStringId.SummarySum, "Sum={0}");
            AddString(GridControlStringId.SummaryCount, "Count={0}");
            AddString(GridControlStringId.MenuColumnHideColumn, "Hide This Column");
            AddString(GridControlStringId.MenuColumnShowColumnChooser, "Show Column Chooser");
            AddString(GridControlStringId.ColumnChooserCaption, "Column Chooser");
        }
    }
}
