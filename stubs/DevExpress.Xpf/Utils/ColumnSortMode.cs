// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraGrid.ColumnSortMode): not served by any registry here.
namespace DevExpress.XtraGrid
{
    /// <summary>How a grid column sorts: by its values, or through the grid's CustomColumnSort event.</summary>
    public enum ColumnSortMode
    {
        Default,
        Custom
    }
}
