// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid enums): not served by any registry here.
namespace DevExpress.Xpf.Grid
{
    /// <summary>Where a column is pinned while the others scroll.</summary>
    public enum FixedStyle
    {
        None,
        Left
    }

    /// <summary>How many rows the user may select: None keeps one (the focused row), Row and MultipleRow several.</summary>
    public enum MultiSelectMode
    {
        None,
        Row,
        MultipleRow
    }

    /// <summary>Whether the grid makes columns for the fields of its ItemsSource.</summary>
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
        RemoveOld
    }

    /// <summary>When the search panel is shown.</summary>
    public enum ShowSearchPanelMode
    {
        Default,
        Never
    }

    /// <summary>The comparison a FormatCondition makes between a cell value and Value1.</summary>
    public enum ConditionRule
    {
        None,
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual
    }
}
