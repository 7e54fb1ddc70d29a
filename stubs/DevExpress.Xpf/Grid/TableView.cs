// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid.DataViewBase, GridViewBase, TableView): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The part of a grid that draws the rows and handles the user: the focused row and column, the
    /// cell editor (ShowEditor / PostEditor / CloseEditor / HideEditor), moving between cells, and the
    /// events of these. It draws the rows with a WPF DataGrid whose cells show the grid's values.
    /// </summary>
    public abstract class DataViewBase : Control
    {
        public static readonly RoutedEvent ShowingEditorEvent = Routed("ShowingEditor", typeof(ShowingEditorEventHandler));
        public static readonly RoutedEvent ShownEditorEvent = Routed("ShownEditor", typeof(EditorEventHandler));
        public static readonly RoutedEvent CellValueChangedEvent = Routed("CellValueChanged", typeof(CellValueChangedEventHandler));
        public static readonly RoutedEvent CellValueChangingEvent = Routed("CellValueChanging", typeof(CellValueChangedEventHandler));
        public static readonly RoutedEvent FocusedRowChangedEvent = Routed("FocusedRowChanged", typeof(FocusedRowChangedEventHandler));
        public static readonly RoutedEvent FocusedColumnChangedEvent = Routed("FocusedColumnChanged", typeof(FocusedColumnChangedEventHandler));
        public static readonly RoutedEvent SelectionChangedEvent = Routed("SelectionChanged", typeof(GridSelectionChangedEventHandler));
        public static readonly RoutedEvent ColumnHeaderClickEvent = Routed("ColumnHeaderClick", typeof(ColumnHeaderClickEventHandler));
        public static readonly RoutedEvent HiddenColumnChooserEvent = Routed("HiddenColumnChooser", typeof(RoutedEventHandler));
        public static readonly RoutedEvent PastingFromClipboardEvent = Routed("PastingFromClipboard", typeof(PastingFromClipboardEventHandler));
        public static readonly RoutedEvent RowDoubleClickEvent = Routed("RowDoubleClick", typeof(RowDoubleClickEventHandler));

        static RoutedEvent Routed(string name, Type handler)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Direct, handler, typeof(DataViewBase));
        }

        public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register(
            "FocusedRowHandle", typeof(int), typeof(DataViewBase),
            new FrameworkPropertyMetadata(DataControlBase.InvalidRowHandle, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataViewBase)d).OnFocusedRowHandleChanged((int)e.OldValue, (int)e.NewValue)));

        public static readonly DependencyProperty FocusedColumnProperty = DependencyProperty.Register(
            "FocusedColumn", typeof(GridColumn), typeof(DataViewBase),
            new PropertyMetadata(null, (d, e) => ((DataViewBase)d).OnFocusedColumnChanged((GridColumn)e.OldValue, (GridColumn)e.NewValue)));

        public static readonly DependencyProperty AllowEditingProperty = Layout("AllowEditing", typeof(bool), true);
        public static readonly DependencyProperty ShowTotalSummaryProperty = Layout("ShowTotalSummary", typeof(bool), false);
        public static readonly DependencyProperty ShowFixedTotalSummaryProperty = Layout("ShowFixedTotalSummary", typeof(bool), false);
        public static readonly DependencyProperty ShowFocusedRectangleProperty = Layout("ShowFocusedRectangle", typeof(bool), false);
        public static readonly DependencyProperty IsColumnMenuEnabledProperty = Layout("IsColumnMenuEnabled", typeof(bool), true);
        public static readonly DependencyProperty ShowHorizontalLinesProperty = Layout("ShowHorizontalLines", typeof(bool), true);
        public static readonly DependencyProperty ShowVerticalLinesProperty = Layout("ShowVerticalLines", typeof(bool), true);
        public static readonly DependencyProperty ShowCheckBoxSelectorColumnProperty = Layout("ShowCheckBoxSelectorColumn", typeof(bool), false);
        public static readonly DependencyProperty CheckBoxSelectorColumnWidthProperty = Layout("CheckBoxSelectorColumnWidth", typeof(double), 30.0);
        public static readonly DependencyProperty EnableImmediatePostingProperty = Layout("EnableImmediatePosting", typeof(bool), false);

        static DependencyProperty Layout(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(DataViewBase),
                new PropertyMetadata(defaultValue, (d, e) => ((DataViewBase)d).OnViewPropertyChanged(e.Property)));
        }

        internal readonly DataGrid Host;
        readonly TextBlock _totalSummary;
        readonly DockPanel _root;
        readonly Dictionary<DataGridColumn, GridColumn> _columnOf = new Dictionary<DataGridColumn, GridColumn>();
        readonly Dictionary<GridColumn, DataGridColumn> _hostColumnOf = new Dictionary<GridColumn, DataGridColumn>();
        readonly HashSet<GridCellPresenter> _presenters = new HashSet<GridCellPresenter>();
        GridControl _grid;
        BaseEdit _editor;
        object _editRow;
        GridColumn _editColumn;
        bool _syncing;
        bool _clickOnFocusedCell;

        protected DataViewBase()
        {
            Host = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                CanUserReorderColumns = false,
                IsReadOnly = true,
                SelectionUnit = DataGridSelectionUnit.FullRow,
                SelectionMode = DataGridSelectionMode.Extended,
                EnableRowVirtualization = true,
                HeadersVisibility = DataGridHeadersVisibility.All,
            };
            var groupHeader = new FrameworkElementFactory(typeof(TextBlock));
            groupHeader.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            groupHeader.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            groupHeader.SetValue(TextBlock.MarginProperty, new Thickness(4, 2, 4, 2));
            Host.GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = groupHeader } });

            Host.CurrentCellChanged += (s, e) => OnHostCurrentCellChanged();
            Host.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == Host && _grid != null)
                    _grid.OnHostSelectionChanged(e);
            };
            Host.Sorting += OnHostSorting;
            Host.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnHostHeaderClick));
            Host.MouseDoubleClick += OnHostMouseDoubleClick;
            Host.PreviewMouseLeftButtonDown += OnHostPreviewMouseLeftButtonDown;
            Host.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(OnHostPreviewMouseLeftButtonUp), true);
            Host.PreviewKeyDown += OnHostPreviewKeyDown;
            Host.PreviewMouseRightButtonUp += OnHostPreviewMouseRightButtonUp;
            Host.PreviewTextInput += OnHostPreviewTextInput;
            CommandManager.AddPreviewExecutedHandler(Host, OnHostPreviewExecuted);

            _totalSummary = new TextBlock { Margin = new Thickness(4, 2, 4, 2), Visibility = Visibility.Collapsed };
            DockPanel.SetDock(_totalSummary, Dock.Bottom);
            _root = new DockPanel { LastChildFill = true };
            _root.Children.Add(_totalSummary);
            _root.Children.Add(Host);
            AddVisualChild(_root);
            AddLogicalChild(_root);
            IsTabStop = false;
        }

        /// <summary>Focus given to the view goes on to its focused cell.</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                FocusCurrentCell();
        }

        // ---------------------------------------------------------------- visual child

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _root;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get { return new object[] { _root }.GetEnumerator(); }
        }

        internal void Attach(GridControl grid)
        {
            _grid = grid;
        }

        internal void Detach()
        {
            HideEditor();
            _grid = null;
        }

        // ---------------------------------------------------------------- properties

        /// <summary>The grid this view draws.</summary>
        public DataControlBase DataControl
        {
            get { return _grid; }
        }

        internal GridControl GridOwner
        {
            get { return _grid; }
        }

        /// <summary>The handle of the focused row (DataControlBase.InvalidRowHandle when none).</summary>
        public int FocusedRowHandle
        {
            get { return (int)GetValue(FocusedRowHandleProperty); }
            set { SetValue(FocusedRowHandleProperty, value); }
        }

        public GridColumn FocusedColumn
        {
            get { return (GridColumn)GetValue(FocusedColumnProperty); }
            set { SetValue(FocusedColumnProperty, value); }
        }

        /// <summary>The open cell editor, null when no cell is being edited.</summary>
        public BaseEdit ActiveEditor
        {
            get { return _editor; }
        }

        public bool AllowEditing
        {
            get { return (bool)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public bool ShowTotalSummary
        {
            get { return (bool)GetValue(ShowTotalSummaryProperty); }
            set { SetValue(ShowTotalSummaryProperty, value); }
        }

        public bool ShowFixedTotalSummary
        {
            get { return (bool)GetValue(ShowFixedTotalSummaryProperty); }
            set { SetValue(ShowFixedTotalSummaryProperty, value); }
        }

        public bool ShowFocusedRectangle
        {
            get { return (bool)GetValue(ShowFocusedRectangleProperty); }
            set { SetValue(ShowFocusedRectangleProperty, value); }
        }

        /// <summary>Whether a right click on a column header opens the column menu.</summary>
        public bool IsColumnMenuEnabled
        {
            get { return (bool)GetValue(IsColumnMenuEnabledProperty); }
            set { SetValue(IsColumnMenuEnabledProperty, value); }
        }

        public bool ShowHorizontalLines
        {
            get { return (bool)GetValue(ShowHorizontalLinesProperty); }
            set { SetValue(ShowHorizontalLinesProperty, value); }
        }

        public bool ShowVerticalLines
        {
            get { return (bool)GetValue(ShowVerticalLinesProperty); }
            set { SetValue(ShowVerticalLinesProperty, value); }
        }

        public bool ShowCheckBoxSelectorColumn
        {
            get { return (bool)GetValue(ShowCheckBoxSelectorColumnProperty); }
            set { SetValue(ShowCheckBoxSelectorColumnProperty, value); }
        }

        public double CheckBoxSelectorColumnWidth
        {
            get { return (double)GetValue(CheckBoxSelectorColumnWidthProperty); }
            set { SetValue(CheckBoxSelectorColumnWidthProperty, value); }
        }

        /// <summary>Whether an edited value is saved into the row at once, not when the editor closes.</summary>
        public bool EnableImmediatePosting
        {
            get { return (bool)GetValue(EnableImmediatePostingProperty); }
            set { SetValue(EnableImmediatePostingProperty, value); }
        }

        /// <summary>The shown columns in their shown order.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get
            {
                if (_grid == null)
                    return new List<GridColumn>();
                return _grid.Columns.Where(c => c.Visible)
                    .Select((c, n) => new { c, n })
                    .OrderBy(x => x.c.Fixed == FixedStyle.Left ? 0 : 1)
                    .ThenBy(x => (int)x.c.GetValue(ColumnBase.VisibleIndexProperty) >= 0 ? (int)x.c.GetValue(ColumnBase.VisibleIndexProperty) : x.n)
                    .ThenBy(x => x.n)
                    .Select(x => x.c).ToList();
            }
        }

        // ---------------------------------------------------------------- events

        public event ShowingEditorEventHandler ShowingEditor
        {
            add { AddHandler(ShowingEditorEvent, value); }
            remove { RemoveHandler(ShowingEditorEvent, value); }
        }

        public event EditorEventHandler ShownEditor
        {
            add { AddHandler(ShownEditorEvent, value); }
            remove { RemoveHandler(ShownEditorEvent, value); }
        }

        public event CellValueChangedEventHandler CellValueChanged
        {
            add { AddHandler(CellValueChangedEvent, value); }
            remove { RemoveHandler(CellValueChangedEvent, value); }
        }

        public event CellValueChangedEventHandler CellValueChanging
        {
            add { AddHandler(CellValueChangingEvent, value); }
            remove { RemoveHandler(CellValueChangingEvent, value); }
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged
        {
            add { AddHandler(FocusedRowChangedEvent, value); }
            remove { RemoveHandler(FocusedRowChangedEvent, value); }
        }

        public event FocusedColumnChangedEventHandler FocusedColumnChanged
        {
            add { AddHandler(FocusedColumnChangedEvent, value); }
            remove { RemoveHandler(FocusedColumnChangedEvent, value); }
        }

        public event GridSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event ColumnHeaderClickEventHandler ColumnHeaderClick
        {
            add { AddHandler(ColumnHeaderClickEvent, value); }
            remove { RemoveHandler(ColumnHeaderClickEvent, value); }
        }

        public event RoutedEventHandler HiddenColumnChooser
        {
            add { AddHandler(HiddenColumnChooserEvent, value); }
            remove { RemoveHandler(HiddenColumnChooserEvent, value); }
        }

        public event PastingFromClipboardEventHandler PastingFromClipboard
        {
            add { AddHandler(PastingFromClipboardEvent, value); }
            remove { RemoveHandler(PastingFromClipboardEvent, value); }
        }

        public event RowDoubleClickEventHandler RowDoubleClick
        {
            add { AddHandler(RowDoubleClickEvent, value); }
            remove { RemoveHandler(RowDoubleClickEvent, value); }
        }

        internal void RaiseSelectionChanged(CollectionChangeAction action, int controllerRow)
        {
            RaiseEvent(new GridSelectionChangedEventArgs(SelectionChangedEvent, this, action, controllerRow));
        }

        // ---------------------------------------------------------------- columns

        void OnViewPropertyChanged(DependencyProperty property)
        {
            if (property == ShowTotalSummaryProperty || property == ShowFixedTotalSummaryProperty)
            {
                _grid?.UpdateTotalSummary();
                return;
            }
            if (property == AllowEditingProperty || property == EnableImmediatePostingProperty || property == IsColumnMenuEnabledProperty)
                return;
            RebuildColumns();
        }

        internal DataGridColumn HostColumnOf(GridColumn column)
        {
            DataGridColumn hostColumn;
            return column != null && _hostColumnOf.TryGetValue(column, out hostColumn) ? hostColumn : null;
        }

        internal GridColumn ColumnOf(DataGridColumn hostColumn)
        {
            GridColumn column;
            return hostColumn != null && _columnOf.TryGetValue(hostColumn, out column) ? column : null;
        }

        /// <summary>Makes the drawn columns again from the grid's columns and the view's settings.</summary>
        internal virtual void RebuildColumns()
        {
            if (_grid == null)
                return;
            HideEditor();
            Quietly(RebuildColumnsCore);
        }

        /// <summary>
        /// Runs a change of the drawn grid (its columns or rows) without taking the drawn grid's passing
        /// loss of its current cell for a move of the focus; the focused cell is drawn again afterwards.
        /// </summary>
        internal void Quietly(Action change)
        {
            bool syncing = _syncing;
            _syncing = true;
            try
            {
                change();
                object row = _grid?.GetRow(FocusedRowHandle);
                var hostColumn = HostColumnOf(FocusedColumn) ?? Host.Columns.FirstOrDefault(c => _columnOf.ContainsKey(c));
                if (row != null && hostColumn != null)
                    Host.CurrentCell = new DataGridCellInfo(row, hostColumn);
            }
            finally
            {
                _syncing = syncing;
            }
        }

        void RebuildColumnsCore()
        {
            Host.Columns.Clear();
            _columnOf.Clear();
            _hostColumnOf.Clear();

            // MultiSelectMode.None keeps one selected row through the grid; the drawn grid always allows several.
            Host.SelectionMode = DataGridSelectionMode.Extended;
            Host.GridLinesVisibility = ShowHorizontalLines && ShowVerticalLines ? DataGridGridLinesVisibility.All
                : ShowHorizontalLines ? DataGridGridLinesVisibility.Horizontal
                : ShowVerticalLines ? DataGridGridLinesVisibility.Vertical : DataGridGridLinesVisibility.None;

            int frozen = 0;
            if (ShowCheckBoxSelectorColumn)
            {
                var box = new FrameworkElementFactory(typeof(CheckBox));
                box.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
                box.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                    Mode = BindingMode.TwoWay,
                });
                Host.Columns.Add(new DataGridTemplateColumn
                {
                    Width = new DataGridLength(CheckBoxSelectorColumnWidth),
                    CellTemplate = new DataTemplate { VisualTree = box },
                    CanUserSort = false,
                });
                frozen++;
            }

            bool autoWidth = this is TableView table && table.AutoWidth;
            foreach (var column in VisibleColumns)
            {
                var headerStyle = new Style(typeof(DataGridColumnHeader));
                headerStyle.Setters.Add(new Setter(HorizontalContentAlignmentProperty, column.HorizontalHeaderContentAlignment));
                double width = column.Width;
                var hostColumn = new GridHostColumn(column)
                {
                    Header = column.HeaderCaption,
                    SortMemberPath = column.DataName,
                    HeaderStyle = headerStyle,
                    CanUserSort = column.AllowSorting != DefaultBoolean.False,
                    CanUserResize = !column.FixedWidth,
                    Width = autoWidth ? new DataGridLength(double.IsNaN(width) ? 1 : width, DataGridLengthUnitType.Star)
                        : double.IsNaN(width) ? DataGridLength.Auto : new DataGridLength(width),
                };
                if (column.SortOrder != ColumnSortOrder.None)
                    hostColumn.SortDirection = column.SortOrder == ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                if (column.Fixed == FixedStyle.Left)
                    frozen++;
                Host.Columns.Add(hostColumn);
                _columnOf[hostColumn] = column;
                _hostColumnOf[column] = hostColumn;
            }
            Host.FrozenColumnCount = frozen;
            if (FocusedColumn != null && !_hostColumnOf.ContainsKey(FocusedColumn))
                FocusedColumn = null;
        }

        // ---------------------------------------------------------------- focus

        void OnFocusedRowHandleChanged(int oldValue, int newValue)
        {
            if (!_syncing)
                ApplyFocus();
            RaiseEvent(new FocusedRowChangedEventArgs(FocusedRowChangedEvent, this, _grid == null ? null : _grid.GetRow(newValue)));
        }

        /// <summary>Focuses a row from code (the grid after its rows were read again).</summary>
        internal void FocusRow(int rowHandle)
        {
            if (FocusedRowHandle == rowHandle)
                ApplyFocus();
            else
                FocusedRowHandle = rowHandle;
        }

        internal void FocusColumn(GridColumn column)
        {
            FocusedColumn = column;
        }

        /// <summary>Moves the drawn current cell to the focused row and column, and tells the grid.</summary>
        void ApplyFocus()
        {
            if (_grid == null)
                return;
            if (_editor != null)
                CloseEditor();
            object row = _grid.GetRow(FocusedRowHandle);
            _syncing = true;
            if (row != null)
            {
                var hostColumn = HostColumnOf(FocusedColumn) ?? Host.Columns.FirstOrDefault(c => _columnOf.ContainsKey(c));
                if (hostColumn != null)
                    Host.CurrentCell = new DataGridCellInfo(row, hostColumn);
                else
                    Host.CurrentItem = row;
                Host.ScrollIntoView(row);
                if (_grid.SelectionMode == MultiSelectMode.None)
                    Host.SelectedItem = row;
            }
            _syncing = false;
            _grid.SetCurrentFromView(row, null);
        }

        void OnFocusedColumnChanged(GridColumn oldValue, GridColumn newValue)
        {
            if (!_syncing && _grid != null)
            {
                if (_editor != null)
                    CloseEditor();
                object row = _grid.GetRow(FocusedRowHandle);
                var hostColumn = HostColumnOf(newValue);
                if (row != null && hostColumn != null)
                {
                    _syncing = true;
                    Host.CurrentCell = new DataGridCellInfo(row, hostColumn);
                    _syncing = false;
                }
            }
            _grid?.SetCurrentFromView(_grid.GetRow(FocusedRowHandle), newValue);
            RaiseEvent(new FocusedColumnChangedEventArgs(FocusedColumnChangedEvent, this, oldValue, newValue));
        }

        void OnHostCurrentCellChanged()
        {
            if (_syncing || _grid == null)
                return;
            var info = Host.CurrentCell;
            object row = info.Item ?? Host.CurrentItem;
            var column = ColumnOf(info.Column);
            if (_editor != null && (row != _editRow || (column != null && column != _editColumn)))
                CloseEditor();
            int handle = row == null ? DataControlBase.InvalidRowHandle : IndexOfRow(row);
            _syncing = true;
            if (handle >= 0)
                FocusedRowHandle = handle;
            if (column != null)
                FocusedColumn = column;
            _syncing = false;
            _grid.SetCurrentFromView(handle >= 0 ? row : null, column);
        }

        int IndexOfRow(object row)
        {
            return _grid.HandleOf(row);
        }

        // ---------------------------------------------------------------- moving

        public void MoveFirstRow()
        {
            if (_grid != null && _grid.ShownCount > 0)
                FocusedRowHandle = 0;
        }

        public void MoveLastRow()
        {
            if (_grid != null && _grid.ShownCount > 0)
                FocusedRowHandle = _grid.ShownCount - 1;
        }

        public void MoveNextRow()
        {
            if (_grid != null && FocusedRowHandle + 1 < _grid.ShownCount)
                FocusedRowHandle = Math.Max(FocusedRowHandle + 1, 0);
        }

        public void MovePrevRow()
        {
            if (FocusedRowHandle > 0)
                FocusedRowHandle = FocusedRowHandle - 1;
        }

        public void MoveFocusedRow(int visibleIndex)
        {
            if (_grid != null)
                FocusedRowHandle = _grid.GetRowHandleByVisibleIndex(visibleIndex);
        }

        /// <summary>Focuses the next shown column, or the first column of the next row after the last.</summary>
        public void MoveNextCell()
        {
            var columns = VisibleColumns;
            if (columns.Count == 0)
                return;
            int index = FocusedColumn == null ? -1 : columns.IndexOf(FocusedColumn);
            if (index + 1 < columns.Count)
                FocusedColumn = columns[index + 1];
            else if (_grid != null && FocusedRowHandle + 1 < _grid.ShownCount)
            {
                FocusedColumn = columns[0];
                FocusedRowHandle = FocusedRowHandle + 1;
            }
        }

        /// <summary>Scrolls a row into sight.</summary>
        public void ScrollIntoView(int rowHandle)
        {
            object row = _grid?.GetRow(rowHandle);
            if (row != null)
                Host.ScrollIntoView(row);
        }

        public bool IsRowSelected(int rowHandle)
        {
            object row = _grid?.GetRow(rowHandle);
            return row != null && Host.SelectedItems.Contains(row);
        }

        public int[] GetSelectedRowHandles()
        {
            return _grid == null ? new int[0] : _grid.GetSelectedRowHandles();
        }

        /// <summary>Expands every group of the drawn rows.</summary>
        internal void ExpandGroups()
        {
            Host.UpdateLayout();
            foreach (var expander in Descendants<Expander>(Host))
                expander.IsExpanded = true;
        }

        static IEnumerable<T> Descendants<T>(DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                    yield return t;
                foreach (var d in Descendants<T>(child))
                    yield return d;
            }
        }

        // ---------------------------------------------------------------- editing

        bool CanEdit(GridColumn column)
        {
            return column != null && AllowEditing && column.AllowEditing != DefaultBoolean.False && !column.ReadOnly && !column.IsReadOnly
                && (column.CellTemplate == null || column.EditSettings != null);
        }

        public void ShowEditor()
        {
            ShowEditor(true);
        }

        /// <summary>Opens the editor of the focused cell, unless the column may not be edited or ShowingEditor cancels.</summary>
        public void ShowEditor(bool moveFocusToEditor)
        {
            if (_editor != null || _grid == null)
                return;
            var column = FocusedColumn ?? VisibleColumns.FirstOrDefault();
            int handle = FocusedRowHandle;
            object row = _grid.GetRow(handle);
            if (row == null || !CanEdit(column))
                return;
            if (FocusedColumn != column)
                FocusedColumn = column;
            object value = _grid.GetCellValue(handle, column);
            var showing = new ShowingEditorEventArgs(ShowingEditorEvent, this, row, handle, column, value);
            RaiseEvent(showing);
            if (showing.Cancel)
                return;

            var editor = new BaseEdit { EditValue = value, Focusable = true };
            var settings = column.EditSettings ?? new TextEditSettings();
            editor.Content = settings.CreateInput(editor);
            _editor = editor;
            _editRow = row;
            _editColumn = column;

            var presenter = FindPresenter(row, column);
            if (presenter == null)
            {
                Host.ScrollIntoView(row, HostColumnOf(column));
                Host.UpdateLayout();
                presenter = FindPresenter(row, column);
            }
            presenter?.Refresh();
            editor.EditValueChanged += OnEditorValueChanged;
            editor.LostKeyboardFocus += OnEditorLostKeyboardFocus;
            if (moveFocusToEditor)
            {
                editor.UpdateLayout();
                (editor.Content as UIElement)?.Focus();
                var box = FirstTextBox(editor.Content as DependencyObject);
                if (box != null)
                {
                    box.Focus();
                    box.SelectAll();
                }
            }
            RaiseEvent(new EditorEventArgs(ShownEditorEvent, this, editor, row));
        }

        static TextBox FirstTextBox(DependencyObject d)
        {
            if (d == null)
                return null;
            if (d is TextBox tb)
                return tb;
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                var found = FirstTextBox(child as DependencyObject);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Focus leaving the editor (and its drop-down) closes it, saving the value.</summary>
        void OnEditorLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var editor = (BaseEdit)sender;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_editor == editor && !editor.IsKeyboardFocusWithin)
                    CloseEditor();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        void OnEditorValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (_editor == null)
                return;
            int handle = IndexOfRow(_editRow);
            RaiseEvent(new CellValueChangedEventArgs(CellValueChangingEvent, this, _editRow, handle, _editColumn, e.NewValue, e.OldValue));
            if (EnableImmediatePosting)
                PostEditor();
        }

        /// <summary>Saves the editor's value into the row (after the column's Validate) and raises CellValueChanged.</summary>
        public bool PostEditor()
        {
            if (_editor == null || _grid == null)
                return true;
            if (_posting)
                return false;   // a Validate handler's own window took the focus: the first post goes on
            _posting = true;
            try
            {
                return PostEditorCore();
            }
            finally
            {
                _posting = false;
            }
        }

        bool _posting;

        bool PostEditorCore()
        {
            var editor = _editor;
            object row = _editRow;
            var column = _editColumn;
            int handle = IndexOfRow(row);
            if (handle < 0)
                return true;
            object oldValue = _grid.GetCellValue(handle, column);
            object newValue = editor.EditValue;
            object compared = oldValue == null || oldValue is DBNull ? newValue : GridControl.ConvertTo(newValue, oldValue.GetType());
            bool bothEmpty = (oldValue == null || oldValue is DBNull) && (newValue == null || newValue is DBNull || (newValue is string s && s.Length == 0));
            if (bothEmpty || (compared != null && Equals(compared, oldValue)))
                return true;

            var validation = new GridCellValidationEventArgs(this, newValue, row, handle, column, oldValue);
            column.RaiseValidate(validation);
            if (_editor != editor)
                return true;    // the handler closed the editor itself
            if (!validation.IsValid)
            {
                editor.ToolTip = validation.ErrorContent;
                return false;
            }
            editor.ToolTip = null;
            handle = IndexOfRow(row);
            if (handle < 0)
                return true;
            try
            {
                _grid.SetCellValue(handle, column, newValue);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidCastException
                || ex is System.Data.NoNullAllowedException || ex is System.Data.ReadOnlyException)
            {
                // a value the row's field cannot hold: the editor stays open with the reason
                editor.ToolTip = ex.Message;
                return false;
            }
            RaiseEvent(new CellValueChangedEventArgs(CellValueChangedEvent, this, row, handle, column, _grid.GetCellValue(handle, column), oldValue));
            return true;
        }

        /// <summary>Saves the editor's value and closes the editor; a refused value keeps it open.</summary>
        public void CloseEditor()
        {
            if (_editor != null && PostEditor())
                HideEditor();
        }

        /// <summary>Closes the editor without saving.</summary>
        public void HideEditor()
        {
            if (_editor == null)
                return;
            var row = _editRow;
            var column = _editColumn;
            bool hadFocus = _editor.IsKeyboardFocusWithin;
            _editor.EditValueChanged -= OnEditorValueChanged;
            _editor.LostKeyboardFocus -= OnEditorLostKeyboardFocus;
            _editor = null;
            _editRow = null;
            _editColumn = null;
            var presenter = FindPresenter(row, column);
            presenter?.Refresh();
            if (hadFocus)
                FocusCurrentCell();
        }

        internal void FocusCurrentCell()
        {
            var info = Host.CurrentCell;
            if (info.Column != null && info.Item != null)
            {
                var content = info.Column.GetCellContent(info.Item);
                var cell = content?.Parent as DataGridCell ?? FindAncestor<DataGridCell>(content);
                if (cell != null)
                {
                    cell.Focus();
                    return;
                }
            }
            Host.Focus();
        }

        internal bool IsEditing(object row, GridColumn column)
        {
            return _editor != null && row == _editRow && column == _editColumn;
        }

        // ---------------------------------------------------------------- cells

        internal void Register(GridCellPresenter presenter)
        {
            _presenters.Add(presenter);
        }

        internal void Unregister(GridCellPresenter presenter)
        {
            _presenters.Remove(presenter);
        }

        GridCellPresenter FindPresenter(object row, GridColumn column)
        {
            return _presenters.FirstOrDefault(p => p.DataContext == row && p.Column == column);
        }

        /// <summary>Draws every drawn cell again.</summary>
        internal void RefreshCells()
        {
            foreach (var presenter in _presenters.ToList())
                presenter.Refresh();
        }

        /// <summary>Draws the cells of a row again after its values changed.</summary>
        internal void RefreshRowCells(object row)
        {
            foreach (var presenter in _presenters.Where(p => p.DataContext == row).ToList())
                presenter.Refresh();
        }

        internal void ShowTotalSummaryText(string text)
        {
            // All total summaries appear here as one line of text under the rows. DevExpress draws
            // each total summary in a footer cell under its own column, and the fixed total
            // summary in a separate panel.
            _totalSummary.Text = text;
            _totalSummary.Visibility = (ShowTotalSummary || ShowFixedTotalSummary) && !string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;
        }

        // ---------------------------------------------------------------- user input

        void OnHostSorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            var column = ColumnOf(e.Column);
            if (column != null && column.AllowSorting != DefaultBoolean.False && _grid != null)
                _grid.SortByHeader(column);
        }

        void OnHostHeaderClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is DataGridColumnHeader header && header.Column != null)
            {
                var column = ColumnOf(header.Column);
                if (column != null)
                    RaiseEvent(new ColumnHeaderClickEventArgs(ColumnHeaderClickEvent, this, column));
            }
        }

        /// <summary>The column menu of a header: hide the column, or open the column chooser.</summary>
        void OnHostPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var header = FindAncestor<DataGridColumnHeader>(e.OriginalSource as DependencyObject);
            var column = header == null ? null : ColumnOf(header.Column);
            if (column == null || !IsColumnMenuEnabled)
                return;
            // The menu has only these two items. DevExpress's column header menu also offers
            // sorting, grouping and best fit, among others.
            var hide = new MenuItem { Header = GridControlLocalizer.Text(GridControlStringId.MenuColumnHideColumn), IsEnabled = column.ShowInColumnChooser };
            hide.Click += (s, a) => column.Visible = false;
            var chooser = new MenuItem { Header = GridControlLocalizer.Text(GridControlStringId.MenuColumnShowColumnChooser) };
            chooser.Click += (s, a) => ShowColumnChooser();
            var menu = new ContextMenu { PlacementTarget = header };
            menu.Items.Add(hide);
            menu.Items.Add(chooser);
            menu.IsOpen = true;
            e.Handled = true;
        }

        Window _columnChooser;

        /// <summary>Opens the window of hidden columns; closing it raises HiddenColumnChooser.</summary>
        void ShowColumnChooser()
        {
            if (_columnChooser != null)
            {
                _columnChooser.Activate();
                return;
            }
            var chooser = new ColumnChooserControl();
            foreach (var c in _grid.Columns.Where(c => c.ShowInColumnChooser && !c.Visible))
                chooser.Columns.Add(c);
            _columnChooser = new Window
            {
                Title = GridControlLocalizer.Text(GridControlStringId.ColumnChooserCaption),
                Content = chooser,
                Width = 220,
                Height = 300,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.ToolWindow,
                Owner = Window.GetWindow(this),
            };
            _columnChooser.Closed += (s, a) =>
            {
                _columnChooser = null;
                RaiseEvent(new RoutedEventArgs(HiddenColumnChooserEvent, this));
            };
            _columnChooser.Show();
        }

        /// <summary>A column hidden while the column chooser is open joins its list.</summary>
        internal void OnColumnHidden(GridColumn column)
        {
            if (_columnChooser != null && _columnChooser.Content is ColumnChooserControl chooser
                && column.ShowInColumnChooser && !chooser.Columns.Contains(column))
                chooser.Columns.Add(column);
        }

        void OnHostMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var rowElement = FindAncestor<DataGridRow>(e.OriginalSource as DependencyObject);
            if (rowElement == null || _grid == null)
                return;
            if (_editor != null && _editor.IsAncestorOf(e.OriginalSource as DependencyObject))
                return;
            RaiseEvent(new RowDoubleClickEventArgs(RowDoubleClickEvent, this, e.ChangedButton));
        }

        void OnHostPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            var cell = FindAncestor<DataGridCell>(source);
            _clickOnFocusedCell = cell != null && _editor == null && e.ClickCount == 1
                && IndexOfRowSafe(cell.DataContext) == FocusedRowHandle && ColumnOf(cell.Column) == FocusedColumn && FocusedColumn != null;
        }

        void OnHostPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_clickOnFocusedCell && _editor == null)
            {
                _clickOnFocusedCell = false;
                ShowEditor(true);
            }
        }

        int IndexOfRowSafe(object row)
        {
            return _grid == null || row == null ? -2 : IndexOfRow(row);
        }

        void OnHostPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_editor != null)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        CloseEditor();
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        HideEditor();
                        e.Handled = true;
                        break;
                    case Key.Tab:
                        CloseEditor();
                        if (_editor == null)
                            MoveNextCell();
                        e.Handled = true;
                        break;
                    case Key.Up:
                    case Key.Down:
                        if (_editor.Content is ComboBox)
                            break;
                        CloseEditor();
                        if (_editor == null)
                        {
                            if (e.Key == Key.Up) MovePrevRow(); else MoveNextRow();
                        }
                        e.Handled = true;
                        break;
                }
                return;
            }
            if (e.Key == Key.F2 || e.Key == Key.Enter)
            {
                ShowEditor(true);
                e.Handled = true;
            }
        }

        void OnHostPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_editor != null || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            ShowEditor(true);
            if (_editor == null)
                return;
            var box = FirstTextBox(_editor.Content as DependencyObject);
            if (box != null && !box.IsReadOnly)
            {
                box.Text = e.Text;
                box.CaretIndex = box.Text.Length;
            }
            e.Handled = true;
        }

        void OnHostPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command != ApplicationCommands.Paste || _editor != null)
                return;
            var args = new PastingFromClipboardEventArgs(PastingFromClipboardEvent, this);
            RaiseEvent(args);
            if (args.Handled)
                e.Handled = true;
        }

        internal static T FindAncestor<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T))
                d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d as T;
        }

        // ---------------------------------------------------------------- export

        /// <summary>Writes the shown rows and columns to an Excel workbook (.xlsx).</summary>
        public void ExportToXlsx(string filePath, DevExpress.XtraPrinting.XlsxExportOptions options)
        {
            GridExport.WriteXlsx(this, filePath, options);
        }

        /// <summary>Writes the shown rows and columns to an Excel 2003 XML workbook (.xls).</summary>
        public void ExportToXls(string filePath, DevExpress.XtraPrinting.XlsExportOptions options)
        {
            GridExport.WriteXls(this, filePath, options);
        }
    }

    /// <summary>A view of a GridControl (as opposed to a tree list).</summary>
    public abstract class GridViewBase : DataViewBase
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));

        /// <summary>The grid this view draws.</summary>
        public GridControl Grid
        {
            get { return GridOwner; }
        }

        /// <summary>Whether the panel for dragging headers to group by is shown (this grid groups through GroupIndex only).</summary>
        public bool ShowGroupPanel
        {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }
    }

    /// <summary>The plain table view of a grid: rows under column headers.</summary>
    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(
            "AutoWidth", typeof(bool), typeof(TableView), new PropertyMetadata(false, (d, e) => ((TableView)d).RebuildColumns()));

        public static readonly DependencyProperty IndicatorWidthProperty = DependencyProperty.Register(
            "IndicatorWidth", typeof(double), typeof(TableView), new PropertyMetadata(double.NaN, (d, e) => ((TableView)d).Host.RowHeaderWidth = (double)e.NewValue));

        /// <summary>
        /// These settings are only stored, and nothing in this file reads them. In DevExpress they
        /// change the view: the search panel and its buttons, the band headers, best fit and the
        /// group-row check box selector.
        /// </summary>
        public static readonly DependencyProperty AllowBestFitProperty = Setting("AllowBestFit", typeof(bool), false);
        public static readonly DependencyProperty BestFitMaxRowCountProperty = Setting("BestFitMaxRowCount", typeof(int), -1);
        public static readonly DependencyProperty ShowBandsPanelProperty = Setting("ShowBandsPanel", typeof(bool), true);
        public static readonly DependencyProperty ShowCheckBoxSelectorInGroupRowProperty = Setting("ShowCheckBoxSelectorInGroupRow", typeof(bool), false);
        public static readonly DependencyProperty RetainSelectionOnClickOutsideCheckBoxSelectorProperty = Setting("RetainSelectionOnClickOutsideCheckBoxSelector", typeof(bool), false);
        public static readonly DependencyProperty ShowSearchPanelModeProperty = Setting("ShowSearchPanelMode", typeof(ShowSearchPanelMode), ShowSearchPanelMode.Default);
        public static readonly DependencyProperty ShowSearchPanelCloseButtonProperty = Setting("ShowSearchPanelCloseButton", typeof(bool), true);
        public static readonly DependencyProperty ShowSearchPanelFindButtonProperty = Setting("ShowSearchPanelFindButton", typeof(bool), false);
        public static readonly DependencyProperty ShowSearchPanelNavigationButtonsProperty = Setting("ShowSearchPanelNavigationButtons", typeof(bool), false);
        public static readonly DependencyProperty SearchPanelHorizontalAlignmentProperty = Setting("SearchPanelHorizontalAlignment", typeof(HorizontalAlignment), HorizontalAlignment.Stretch);
        public static readonly DependencyProperty SearchNullPromptTextProperty = Setting("SearchNullPromptText", typeof(string), null);

        static DependencyProperty Setting(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(TableView), new PropertyMetadata(defaultValue));
        }

        readonly ObservableCollection<FormatCondition> _formatConditions = new ObservableCollection<FormatCondition>();

        public TableView()
        {
            _formatConditions.CollectionChanged += (s, e) => RefreshAllCells();
        }

        /// <summary>Whether the columns share the view's width.</summary>
        public bool AutoWidth
        {
            get { return (bool)GetValue(AutoWidthProperty); }
            set { SetValue(AutoWidthProperty, value); }
        }

        /// <summary>The width of the row indicator at the left of each row.</summary>
        public double IndicatorWidth
        {
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        /// <summary>Whether a column may be sized to fit its values (the drawn columns size to their content).</summary>
        public bool AllowBestFit
        {
            get { return (bool)GetValue(AllowBestFitProperty); }
            set { SetValue(AllowBestFitProperty, value); }
        }

        /// <summary>How many rows are looked at when sizing a column to fit.</summary>
        public int BestFitMaxRowCount
        {
            get { return (int)GetValue(BestFitMaxRowCountProperty); }
            set { SetValue(BestFitMaxRowCountProperty, value); }
        }

        /// <summary>Whether band headers are shown.</summary>
        public bool ShowBandsPanel
        {
            get { return (bool)GetValue(ShowBandsPanelProperty); }
            set { SetValue(ShowBandsPanelProperty, value); }
        }

        /// <summary>Whether group rows have a selector check box.</summary>
        public bool ShowCheckBoxSelectorInGroupRow
        {
            get { return (bool)GetValue(ShowCheckBoxSelectorInGroupRowProperty); }
            set { SetValue(ShowCheckBoxSelectorInGroupRowProperty, value); }
        }

        /// <summary>Whether a click outside the selector check boxes keeps the checked rows.</summary>
        public bool RetainSelectionOnClickOutsideCheckBoxSelector
        {
            get { return (bool)GetValue(RetainSelectionOnClickOutsideCheckBoxSelectorProperty); }
            set { SetValue(RetainSelectionOnClickOutsideCheckBoxSelectorProperty, value); }
        }

        /// <summary>When the search panel is shown (this grid has none).</summary>
        public ShowSearchPanelMode ShowSearchPanelMode
        {
            get { return (ShowSearchPanelMode)GetValue(ShowSearchPanelModeProperty); }
            set { SetValue(ShowSearchPanelModeProperty, value); }
        }

        public bool ShowSearchPanelCloseButton
        {
            get { return (bool)GetValue(ShowSearchPanelCloseButtonProperty); }
            set { SetValue(ShowSearchPanelCloseButtonProperty, value); }
        }

        public bool ShowSearchPanelFindButton
        {
            get { return (bool)GetValue(ShowSearchPanelFindButtonProperty); }
            set { SetValue(ShowSearchPanelFindButtonProperty, value); }
        }

        public bool ShowSearchPanelNavigationButtons
        {
            get { return (bool)GetValue(ShowSearchPanelNavigationButtonsProperty); }
            set { SetValue(ShowSearchPanelNavigationButtonsProperty, value); }
        }

        public HorizontalAlignment SearchPanelHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(SearchPanelHorizontalAlignmentProperty); }
            set { SetValue(SearchPanelHorizontalAlignmentProperty, value); }
        }

        public string SearchNullPromptText
        {
            get { return (string)GetValue(SearchNullPromptTextProperty); }
            set { SetValue(SearchNullPromptTextProperty, value); }
        }

        public ObservableCollection<FormatCondition> FormatConditions
        {
            get { return _formatConditions; }
        }

        void RefreshAllCells()
        {
            if (GridOwner != null)
                GridOwner.RefreshData();
        }

        /// <summary>Sizes every column to fit its header and values.</summary>
        public void BestFitColumns()
        {
            // DevExpress measures the values of up to BestFitMaxRowCount rows; this stub ignores
            // that limit. It relies on the DataGrid's Auto width, which measures the header and
            // the rows the DataGrid has created. Setting SizeToHeader first makes the Auto
            // assignment an actual change, so the width is measured again.
            foreach (var column in Host.Columns)
            {
                column.Width = DataGridLength.SizeToHeader;
                column.Width = DataGridLength.Auto;
            }
        }

        /// <summary>The row and column under a point of the view.</summary>
        public TableViewHitInfo CalcHitInfo(Point point)
        {
            // Only the row handle is found. DevExpress's hit info also reports the column and
            // which part of the view lies under the point.
            var hit = InputHitTest(point) as DependencyObject;
            var row = FindAncestor<DataGridRow>(hit);
            int handle = DataControlBase.InvalidRowHandle;
            if (row != null && GridOwner != null && GridOwner.HandleOf(row.Item) >= 0)
                handle = GridOwner.HandleOf(row.Item);
            return new TableViewHitInfo(handle);
        }

        /// <summary>The selected cells: the focused cell of the view.</summary>
        public IList<GridCell> GetSelectedCells()
        {
            var cells = new List<GridCell>();
            // DevExpress returns every selected cell when cell selection is on. This stub's
            // MultiSelectMode has no cell mode, so at most the focused cell is returned.
            if (GridOwner != null && GridOwner.GetRow(FocusedRowHandle) != null && FocusedColumn != null)
                cells.Add(new GridCell(FocusedRowHandle, FocusedColumn));
            return cells;
        }
    }
}
