// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid event args and delegates): not served by any registry here.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
    public delegate void CurrentColumnChangedEventHandler(object sender, CurrentColumnChangedEventArgs e);
    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);
    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);
    public delegate void EditorEventHandler(object sender, EditorEventArgs e);
    public delegate void ColumnHeaderClickEventHandler(object sender, ColumnHeaderClickEventArgs e);
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public delegate void PastingFromClipboardEventHandler(object sender, PastingFromClipboardEventArgs e);
    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);

    /// <summary>The grid's current row changed.</summary>
    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(DataControlBase source, object oldItem, object newItem)
            : base(DataControlBase.CurrentItemChangedEvent, source)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; private set; }
        public object NewItem { get; private set; }
    }

    /// <summary>The grid's SelectedItem changed.</summary>
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// This stub carries only the grid, unlike DevExpress, whose SelectedItemChangedEventArgs
        /// also gives the previous and new selected item through OldItem and NewItem.
        /// </summary>
        public SelectedItemChangedEventArgs(DataControlBase source)
            : base(DataControlBase.SelectedItemChangedEvent, source)
        {
        }

        /// <summary>The grid whose SelectedItem changed.</summary>
        public new DataControlBase Source
        {
            get { return (DataControlBase)base.Source; }
        }
    }

    /// <summary>The grid's current column changed.</summary>
    public class CurrentColumnChangedEventArgs : RoutedEventArgs
    {
        public CurrentColumnChangedEventArgs(DataControlBase source, ColumnBase oldColumn, ColumnBase newColumn)
            : base(DataControlBase.CurrentColumnChangedEvent, source)
        {
            OldColumn = oldColumn;
            NewColumn = newColumn;
        }

        public ColumnBase OldColumn { get; private set; }
        public ColumnBase NewColumn { get; private set; }
    }

    /// <summary>The view's focused column changed.</summary>
    public class FocusedColumnChangedEventArgs : RoutedEventArgs
    {
        public FocusedColumnChangedEventArgs(RoutedEvent routedEvent, object source, ColumnBase oldColumn, ColumnBase newColumn)
            : base(routedEvent, source)
        {
            OldColumn = oldColumn;
            NewColumn = newColumn;
        }

        public ColumnBase OldColumn { get; private set; }
        public ColumnBase NewColumn { get; private set; }
    }

    /// <summary>The view's focused row changed.</summary>
    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// In this stub only the newly focused row is carried, unlike DevExpress, whose
        /// FocusedRowChangedEventArgs also reports the previously focused row through OldRow.
        /// </summary>
        public FocusedRowChangedEventArgs(RoutedEvent routedEvent, object source, object newRow)
            : base(routedEvent, source)
        {
            NewRow = newRow;
        }

        public object NewRow { get; private set; }
    }

    /// <summary>Rows were selected or unselected; ControllerRow is the row handle that changed.</summary>
    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
        public GridSelectionChangedEventArgs(RoutedEvent routedEvent, object source, CollectionChangeAction action, int controllerRow)
            : base(routedEvent, source)
        {
            Action = action;
            ControllerRow = controllerRow;
        }

        public CollectionChangeAction Action { get; private set; }
        public int ControllerRow { get; private set; }
    }

    /// <summary>
    /// Asks for (IsGetData) or hands over (IsSetData) the value of an unbound column in the row at
    /// ListSourceRowIndex of the data source.
    /// </summary>
    public class GridColumnDataEventArgs : EventArgs
    {
        readonly GridControl _grid;

        internal GridColumnDataEventArgs(GridControl grid, GridColumn column, int listSourceRowIndex, bool isGetData, object value)
        {
            _grid = grid;
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            IsGetData = isGetData;
            Value = value;
        }

        public GridColumn Column { get; private set; }
        public int ListSourceRowIndex { get; private set; }
        public bool IsGetData { get; private set; }

        public bool IsSetData
        {
            get { return !IsGetData; }
        }

        public object Value { get; set; }

        /// <summary>The value of another field of the same data-source row.</summary>
        public object GetListSourceFieldValue(string fieldName)
        {
            return _grid.GetListSourceFieldValue(ListSourceRowIndex, fieldName);
        }
    }

    /// <summary>Lets a handler decide whether the data-source row at ListSourceRowIndex is shown.</summary>
    public class RowFilterEventArgs : RoutedEventArgs
    {
        public RowFilterEventArgs(RoutedEvent routedEvent, object source, int listSourceRowIndex, bool visible)
            : base(routedEvent, source)
        {
            ListSourceRowIndex = listSourceRowIndex;
            Visible = visible;
        }

        public int ListSourceRowIndex { get; private set; }
        public bool Visible { get; set; }
    }

    /// <summary>Lets a handler compare two rows of a column whose SortMode is Custom.</summary>
    public class CustomColumnSortEventArgs : RoutedEventArgs
    {
        public CustomColumnSortEventArgs(RoutedEvent routedEvent, object source,
            int listSourceRowIndex1, int listSourceRowIndex2, ColumnSortOrder sortOrder)
            : base(routedEvent, source)
        {
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
            SortOrder = sortOrder;
        }

        public int ListSourceRowIndex1 { get; private set; }
        public int ListSourceRowIndex2 { get; private set; }
        public ColumnSortOrder SortOrder { get; private set; }
        public int Result { get; set; }
    }

    /// <summary>Lets a handler change the text a cell shows.</summary>
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        internal CustomColumnDisplayTextEventArgs(GridColumn column, object row, string displayText)
        {
            Column = column;
            Row = row;
            DisplayText = displayText;
        }

        public GridColumn Column { get; private set; }
        public object Row { get; private set; }
        public string DisplayText { get; set; }
    }

    /// <summary>A row was double-clicked.</summary>
    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(RoutedEvent routedEvent, object source, MouseButton changedButton)
            : base(routedEvent, source)
        {
            ChangedButton = changedButton;
        }

        public MouseButton ChangedButton { get; private set; }
    }

    /// <summary>A cell value changed (or, for CellValueChanging, is changing in the open editor).</summary>
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(RoutedEvent routedEvent, object source, object row, int rowHandle, GridColumn column, object value, object oldValue)
            : base(routedEvent, source)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            Value = value;
            OldValue = oldValue;
        }

        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
        public object OldValue { get; private set; }
    }

    /// <summary>The view is about to open an editor; a handler may Cancel it.</summary>
    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public ShowingEditorEventArgs(RoutedEvent routedEvent, object source, object row, int rowHandle, GridColumn column, object value)
            : base(routedEvent, source)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public bool Cancel { get; set; }
        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>The view opened an editor in a cell.</summary>
    public class EditorEventArgs : RoutedEventArgs
    {
        public EditorEventArgs(RoutedEvent routedEvent, object source, BaseEdit editor, object row)
            : base(routedEvent, source)
        {
            Editor = editor;
            Row = row;
        }

        public BaseEdit Editor { get; private set; }
        public object Row { get; private set; }
    }

    /// <summary>A column header was clicked.</summary>
    public class ColumnHeaderClickEventArgs : RoutedEventArgs
    {
        public ColumnHeaderClickEventArgs(RoutedEvent routedEvent, object source, ColumnBase column)
            : base(routedEvent, source)
        {
            Column = column;
        }

        public ColumnBase Column { get; private set; }
    }

    /// <summary>Text is about to be pasted into the grid; a handler sets Handled to do it itself.</summary>
    public class PastingFromClipboardEventArgs : RoutedEventArgs
    {
        public PastingFromClipboardEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    /// <summary>A value typed into a cell is about to be saved; a handler sets IsValid = false to refuse it.</summary>
    public class GridCellValidationEventArgs : ValidationEventArgs
    {
        public GridCellValidationEventArgs(object source, object value, object row, int rowHandle, GridColumn column, object cellValue)
            : base(null, source, value)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
        }

        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }

        /// <summary>The value the cell holds now (before the edit).</summary>
        public object CellValue { get; private set; }
    }

    /// <summary>Asks whether two neighbouring cells of a column merge into one.</summary>
    public class CellMergeEventArgs : EventArgs
    {
        public CellMergeEventArgs(GridColumn column, int rowHandle1, int rowHandle2, object cellValue1, object cellValue2)
        {
            Column = column;
            RowHandle1 = rowHandle1;
            RowHandle2 = rowHandle2;
            CellValue1 = cellValue1;
            CellValue2 = cellValue2;
        }

        public GridColumn Column { get; private set; }
        public int RowHandle1 { get; private set; }
        public int RowHandle2 { get; private set; }
        public object CellValue1 { get; private set; }
        public object CellValue2 { get; private set; }
        public bool Merge { get; set; }
        public bool Handled { get; set; }
    }
}
