// Stand-in for DevExpress WPF 15.2 (DevExpress.Data: summary, sort and unbound-column enums): not served by any registry here.
namespace DevExpress.Data
{
    /// <summary>How a summary item folds the values of its column.</summary>
    public enum SummaryItemType
    {
        Sum,
        Count,
        Custom
    }

    /// <summary>The direction a column sorts the rows in.</summary>
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>The value type of a column whose data does not come from the row source.</summary>
    public enum UnboundColumnType
    {
        Bound,
        Decimal,
        String,
        Boolean,
        Object
    }
}
