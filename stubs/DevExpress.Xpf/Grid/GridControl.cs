// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid.DataControlBase and GridControl): not served by any registry here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The data part of a grid: ItemsSource rows, the view that draws them, the current row and column
    /// and the selected rows. The grid shows its view as its only child.
    /// </summary>
    public abstract class DataControlBase : Control
    {
        /// <summary>The handle of no row.</summary>
        public const int InvalidRowHandle = int.MinValue + 1;

        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(
            "CurrentItemChanged", RoutingStrategy.Direct, typeof(CurrentItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged", RoutingStrategy.Direct, typeof(SelectedItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent CurrentColumnChangedEvent = EventManager.RegisterRoutedEvent(
            "CurrentColumnChanged", RoutingStrategy.Direct, typeof(CurrentColumnChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Direct, typeof(GridSelectionChangedEventHandler), typeof(DataControlBase));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            "CurrentItem", typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).OnSelectedItemChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty CurrentColumnProperty = DependencyProperty.Register(
            "CurrentColumn", typeof(ColumnBase), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnCurrentColumnChanged((ColumnBase)e.OldValue, (ColumnBase)e.NewValue)));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(MultiSelectMode), typeof(DataControlBase), new PropertyMetadata(MultiSelectMode.None, (d, e) => ((DataControlBase)d).OnLayoutPropertyChanged()));

        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            "AutoGenerateColumns", typeof(AutoGenerateColumnsMode), typeof(DataControlBase), new PropertyMetadata(AutoGenerateColumnsMode.None, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(null, ((DataControlBase)d).ItemsSource)));

        public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register(
            "FilterString", typeof(string), typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).RefreshData()));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The focused row's data item.</summary>
        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>The focused column.</summary>
        public ColumnBase CurrentColumn
        {
            get { return (ColumnBase)GetValue(CurrentColumnProperty); }
            set { SetValue(CurrentColumnProperty, value); }
        }

        public MultiSelectMode SelectionMode
        {
            get { return (MultiSelectMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get { return (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        /// <summary>A criteria text ([field] = 'x' And ...) that rows must meet to be shown.</summary>
        public string FilterString
        {
            get { return (string)GetValue(FilterStringProperty); }
            set { SetValue(FilterStringProperty, value); }
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged
        {
            add { AddHandler(CurrentItemChangedEvent, value); }
            remove { RemoveHandler(CurrentItemChangedEvent, value); }
        }

        public event SelectedItemChangedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        public event CurrentColumnChangedEventHandler CurrentColumnChanged
        {
            add { AddHandler(CurrentColumnChangedEvent, value); }
            remove { RemoveHandler(CurrentColumnChangedEvent, value); }
        }

        public event GridSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>The data item of a row handle, null for a group row or no row.</summary>
        public abstract object GetRow(int rowHandle);

        /// <summary>The selected rows' data items.</summary>
        public abstract IList SelectedItems { get; }

        /// <summary>Adds a row to the selection.</summary>
        public abstract void SelectItem(int rowHandle);

        /// <summary>Takes a row out of the selection.</summary>
        public abstract void UnselectItem(int rowHandle);

        internal abstract void OnItemsSourceChanged(object oldValue, object newValue);
        internal abstract void OnCurrentItemChanged(object oldValue, object newValue);
        internal abstract void OnSelectedItemChanged(object oldValue, object newValue);
        internal abstract void OnCurrentColumnChanged(ColumnBase oldValue, ColumnBase newValue);
        internal abstract void OnLayoutPropertyChanged();
        public abstract void RefreshData();
    }

    /// <summary>
    /// A grid of rows (the ItemsSource: a DataTable/DataView or a list of objects) and Columns, drawn by its
    /// View (a TableView). Row handles count the shown rows from 0 in their shown order (after filter,
    /// grouping and sorting); group rows have negative handles. List indexes count the rows of the source.
    /// </summary>
    [ContentProperty("Columns")]
    public class GridControl : DataControlBase
    {
        public static readonly RoutedEvent CustomRowFilterEvent = EventManager.RegisterRoutedEvent(
            "CustomRowFilter", RoutingStrategy.Direct, typeof(RowFilterEventHandler), typeof(GridControl));

        public static readonly RoutedEvent CustomColumnSortEvent = EventManager.RegisterRoutedEvent(
            "CustomColumnSort", RoutingStrategy.Direct, typeof(CustomColumnSortEventHandler), typeof(GridControl));

        public static readonly RoutedEvent EndSortingEvent = EventManager.RegisterRoutedEvent(
            "EndSorting", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(GridControl));

        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, (d, e) => ((GridControl)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        readonly GridColumnCollection _columns;
        readonly ObservableCollection<GridControlBand> _bands = new ObservableCollection<GridControlBand>();
        readonly ObservableCollection<GridSummaryItem> _totalSummary = new ObservableCollection<GridSummaryItem>();
        readonly ObservableCollection<GridSummaryItem> _groupSummary = new ObservableCollection<GridSummaryItem>();
        readonly GridSortInfoCollection _sortInfo;

        IList _list = new object[0];          // the rows of the source
        List<int> _shown = new List<int>();   // list indexes of the shown rows, in shown order
        List<GroupInfo> _groups = new List<GroupInfo>();
        readonly List<object> _rows = new List<object>();
        readonly Dictionary<object, int> _handleOf = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        ListCollectionView _rowsView;
        int _dataUpdateLock;
        int _selectionLock;
        bool _selectionChangedWhileLocked;
        bool _refreshPending;
        bool _dirty;
        bool _syncing;

        public GridControl()
        {
            _columns = new GridColumnCollection(this);
            _columns.CollectionChanged += (s, e) => OnLayoutPropertyChanged();
            _bands.CollectionChanged += OnBandsChanged;
            _totalSummary.CollectionChanged += (s, e) => UpdateTotalSummary();
            _groupSummary.CollectionChanged += (s, e) => UpdateGroupSummary();
            _sortInfo = new GridSortInfoCollection(this);
            IsTabStop = false;
        }

        /// <summary>Focus given to the grid goes on to its focused cell.</summary>
        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                View.FocusCurrentCell();
        }

        public DataViewBase View
        {
            get
            {
                var view = (DataViewBase)GetValue(ViewProperty);
                if (view == null)
                {
                    view = new TableView();
                    SetValue(ViewProperty, view);
                }
                return view;
            }
            set { SetValue(ViewProperty, value); }
        }

        public GridColumnCollection Columns
        {
            get { return _columns; }
        }

        public ObservableCollection<GridControlBand> Bands
        {
            get { return _bands; }
        }

        public ObservableCollection<GridSummaryItem> TotalSummary
        {
            get { return _totalSummary; }
        }

        public ObservableCollection<GridSummaryItem> GroupSummary
        {
            get { return _groupSummary; }
        }

        /// <summary>The sorted columns, first sort first.</summary>
        public GridSortInfoCollection SortInfo
        {
            get { return _sortInfo; }
        }

        public override IList SelectedItems
        {
            get { return Host.SelectedItems; }
        }

        /// <summary>The number of shown rows, group rows included.</summary>
        public int VisibleRowCount
        {
            get
            {
                EnsureCurrent();
                return _shown.Count + _groups.Count;
            }
        }

        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        public event RowFilterEventHandler CustomRowFilter
        {
            add { AddHandler(CustomRowFilterEvent, value); }
            remove { RemoveHandler(CustomRowFilterEvent, value); }
        }

        public event CustomColumnSortEventHandler CustomColumnSort
        {
            add { AddHandler(CustomColumnSortEvent, value); }
            remove { RemoveHandler(CustomColumnSortEvent, value); }
        }

        public event RoutedEventHandler EndSorting
        {
            add { AddHandler(EndSortingEvent, value); }
            remove { RemoveHandler(EndSortingEvent, value); }
        }

        internal DataGrid Host
        {
            get { return View.Host; }
        }

        // ---------------------------------------------------------------- visual child: the view

        protected override int VisualChildrenCount
        {
            get { return GetValue(ViewProperty) == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return View;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            View.Measure(constraint);
            return View.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            View.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        void OnViewChanged(DataViewBase oldView, DataViewBase newView)
        {
            if (oldView != null)
            {
                oldView.Detach();
                RemoveVisualChild(oldView);
                RemoveLogicalChild(oldView);
            }
            if (newView != null)
            {
                AddLogicalChild(newView);
                AddVisualChild(newView);
                newView.Attach(this);
                newView.RebuildColumns();
                BindRows();
            }
            InvalidateMeasure();
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var view = GetValue(ViewProperty);
                return (view == null ? new object[0] : new[] { view }).GetEnumerator();
            }
        }

        // ---------------------------------------------------------------- data source

        internal override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (_list is IBindingList oldBinding)
                oldBinding.ListChanged -= OnSourceListChanged;
            if (_list is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnSourceCollectionChanged;

            _list = ToList(newValue);

            if (_list is IBindingList binding)
                binding.ListChanged += OnSourceListChanged;
            else if (_list is INotifyCollectionChanged notify)
                notify.CollectionChanged += OnSourceCollectionChanged;

            GenerateColumns();
            RefreshData();
        }

        static IList ToList(object source)
        {
            if (source == null)
                return new object[0];
            if (source is DataTable table)
                return table.DefaultView;
            if (source is IListSource listSource)
                return listSource.GetList();
            if (source is IList list)
                return list;
            if (source is IEnumerable items)
                return items.Cast<object>().ToList();
            return new[] { source };
        }

        void GenerateColumns()
        {
            var mode = AutoGenerateColumns;
            if (mode == AutoGenerateColumnsMode.None)
                return;
            var fields = FieldNamesOfSource();
            if (mode == AutoGenerateColumnsMode.RemoveOld)
                _columns.Clear();
            foreach (var field in fields)
                if (_columns.GetColumnByFieldName(field) == null)
                    _columns.Add(new GridColumn { FieldName = field, Header = field });
        }

        IEnumerable<string> FieldNamesOfSource()
        {
            if (_list is ITypedList typed)
                return typed.GetItemProperties(null).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            var first = _list.Cast<object>().FirstOrDefault();
            return first == null ? new string[0] : TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
        }

        void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.NewIndex < _list.Count)
            {
                View.RefreshRowCells(_list[e.NewIndex]);
                ScheduleSummaryUpdate();
                return;
            }
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorChanged
                || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
                return;
            _dirty = true;
            ScheduleRefresh();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _dirty = true;
            ScheduleRefresh();
        }

        void ScheduleRefresh()
        {
            if (_refreshPending)
                return;
            _refreshPending = true;
            // Many changes in a row (a table being filled) are drawn once; a caller that asks for rows
            // before then gets them read at once (EnsureCurrent).
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshPending = false;
                if (_dirty)
                    RefreshData();
            }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        bool _summaryPending;

        void ScheduleSummaryUpdate()
        {
            if (_summaryPending)
                return;
            _summaryPending = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _summaryPending = false;
                UpdateTotalSummary();
            }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>Stops redrawing until EndDataUpdate.</summary>
        public void BeginDataUpdate()
        {
            _dataUpdateLock++;
        }

        /// <summary>Ends BeginDataUpdate and redraws the rows once.</summary>
        public void EndDataUpdate()
        {
            if (_dataUpdateLock > 0)
                _dataUpdateLock--;
            if (_dataUpdateLock == 0)
                RefreshData();
        }

        /// <summary>Reads the rows again: filter, grouping, sorting, summaries; the focused row stays focused.</summary>
        public override void RefreshData()
        {
            RefreshCore(true);
        }

        /// <summary>Reads the rows again when the source changed since they were last read.</summary>
        void EnsureCurrent()
        {
            if (_dirty && _dataUpdateLock == 0)
                RefreshCore(false);
        }

        void RefreshCore(bool restoreFocus)
        {
            if (_dataUpdateLock > 0)
            {
                _dirty = true;
                return;
            }
            _dirty = false;

            object focused = CurrentItem;
            var selected = Host.SelectedItems.Cast<object>().ToList();
            var view = View;
            if (view.ActiveEditor != null)
                view.HideEditor();

            var shown = new List<int>();
            string filter = FilterString;
            CriteriaExpression criteria = string.IsNullOrWhiteSpace(filter) ? null : CriteriaExpression.Parse(filter);
            for (int i = 0; i < _list.Count; i++)
            {
                if (criteria != null && !CriteriaExpression.IsTrue(criteria.Evaluate(f => GetListSourceFieldValue(i, f))))
                    continue;
                var args = new RowFilterEventArgs(CustomRowFilterEvent, this, i, true);
                RaiseEvent(args);
                if (args.Handled && !args.Visible)
                    continue;
                shown.Add(i);
            }

            var groupColumns = GroupedColumns();
            var sortColumns = groupColumns.Concat(SortedColumns().Where(c => !groupColumns.Contains(c))).ToList();
            if (sortColumns.Count > 0)
            {
                var comparer = Comparer<int>.Create((a, b) => CompareRows(sortColumns, a, b));
                shown = shown.OrderBy(i => i, comparer).ToList();
            }
            _shown = shown;

            _groups = new List<GroupInfo>();
            if (groupColumns.Count > 0)
            {
                for (int h = 0; h < _shown.Count; h++)
                {
                    var key = groupColumns.Select(c => GetListSourceFieldValue(_shown[h], c.DataName)).ToArray();
                    var last = _groups.LastOrDefault();
                    if (last == null || !last.Key.SequenceEqual(key, ValueComparer.Instance))
                        _groups.Add(last = new GroupInfo { Key = key, Start = h });
                    last.Count++;
                }
            }

            _rows.Clear();
            _handleOf.Clear();
            foreach (int i in _shown)
            {
                _handleOf[_list[i]] = _rows.Count;
                _rows.Add(_list[i]);
            }
            BindRows();

            _syncing = true;
            foreach (var item in selected)
                if (_handleOf.ContainsKey(item) && !Host.SelectedItems.Contains(item))
                    SelectHostItem(item);
            _syncing = false;

            // Asked for rows in the middle of other work (EnsureCurrent), the focused handle stays as it is.
            if (restoreFocus)
            {
                if (focused != null && _handleOf.ContainsKey(focused))
                    view.FocusRow(_handleOf[focused]);
                else if (_rows.Count > 0)
                    view.FocusRow(Math.Min(Math.Max(view.FocusedRowHandle, 0), _rows.Count - 1));
                else
                    view.FocusRow(InvalidRowHandle);
            }

            UpdateTotalSummary();
            UpdateGroupSummary();
        }

        void BindRows()
        {
            if (GetValue(ViewProperty) == null)
                return;
            if (_rowsView == null)
                _rowsView = new ListCollectionView(_rows);
            bool grouped = _groups.Count > 0;
            if (grouped != (_rowsView.GroupDescriptions.Count > 0))
            {
                _rowsView.GroupDescriptions.Clear();
                if (grouped)
                    _rowsView.GroupDescriptions.Add(new RowGroupDescription(this));
            }
            View.Quietly(() =>
            {
                if (Host.ItemsSource != _rowsView)
                    Host.ItemsSource = _rowsView;
                else
                    _rowsView.Refresh();
            });
        }

        List<GridColumn> GroupedColumns()
        {
            return _columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
        }

        List<GridColumn> SortedColumns()
        {
            return _columns.Where(c => c.SortOrder != ColumnSortOrder.None)
                .Select((c, n) => new { c, n })
                .OrderBy(x => x.c.SortIndex < 0 ? int.MaxValue : x.c.SortIndex).ThenBy(x => x.n)
                .Select(x => x.c).ToList();
        }

        int CompareRows(List<GridColumn> columns, int a, int b)
        {
            foreach (var column in columns)
            {
                var order = column.SortOrder == ColumnSortOrder.Descending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                object va = GetListSourceFieldValue(a, column.DataName);
                object vb = GetListSourceFieldValue(b, column.DataName);
                int result;
                var args = column.SortMode == ColumnSortMode.Custom
                    ? new CustomColumnSortEventArgs(CustomColumnSortEvent, this, a, b, order)
                    : null;
                if (args != null)
                    RaiseEvent(args);
                if (args != null && args.Handled)
                    result = args.Result;
                else
                {
                    result = ValueComparer.Instance.Compare(va, vb);
                    if (order == ColumnSortOrder.Descending)
                        result = -result;
                }
                if (result != 0)
                    return result;
            }
            return a.CompareTo(b);
        }

        /// <summary>Sorts by one column from a header click: ascending first, then the other way.</summary>
        internal void SortByHeader(GridColumn column)
        {
            // A header click here always leaves one sort column, apart from grouped columns, which
            // keep their order. In DevExpress, Shift+click adds the column to the existing sort
            // instead.
            var next = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            BeginDataUpdate();
            foreach (var c in _columns)
                if (c != column && c.GroupIndex < 0)
                    c.SortOrder = ColumnSortOrder.None;
            column.SortIndex = 0;
            column.SortOrder = next;
            EndDataUpdate();
            RaiseEvent(new RoutedEventArgs(EndSortingEvent, this));
        }

        // ---------------------------------------------------------------- columns

        internal void OnColumnChanged(ColumnBase column, DependencyProperty property)
        {
            if (property == ColumnBase.VisibleProperty && !column.Visible && column is GridColumn hidden)
                View.OnColumnHidden(hidden);
            if (property == ColumnBase.SortOrderProperty || property == ColumnBase.SortIndexProperty
                || property == ColumnBase.GroupIndexProperty || property == ColumnBase.SortModeProperty)
            {
                if (property == ColumnBase.GroupIndexProperty)
                    OnLayoutPropertyChanged();
                RefreshData();
                return;
            }
            OnLayoutPropertyChanged();
        }

        internal override void OnLayoutPropertyChanged()
        {
            if (GetValue(ViewProperty) != null)
                View.RebuildColumns();
        }

        void OnBandsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (GridControlBand band in e.NewItems)
                {
                    foreach (var column in band.Columns)
                        if (!_columns.Contains(column))
                            _columns.Add(column);
                    band.Columns.CollectionChanged += (s, a) =>
                    {
                        if (a.NewItems != null)
                            foreach (GridColumn column in a.NewItems)
                                if (!_columns.Contains(column))
                                    _columns.Add(column);
                        if (a.OldItems != null)
                            foreach (GridColumn column in a.OldItems)
                                _columns.Remove(column);
                    };
                }
        }

        internal int GetVisibleIndex(ColumnBase column)
        {
            var visible = View.VisibleColumns;
            return visible.IndexOf(column as GridColumn);
        }

        internal double GetActualWidth(ColumnBase column)
        {
            var hostColumn = View.HostColumnOf(column as GridColumn);
            return hostColumn == null ? 0 : hostColumn.ActualWidth;
        }

        internal override void OnCurrentColumnChanged(ColumnBase oldValue, ColumnBase newValue)
        {
            if (!_syncing)
                View.FocusColumn(newValue as GridColumn);
            RaiseEvent(new CurrentColumnChangedEventArgs(this, oldValue, newValue));
        }

        // ---------------------------------------------------------------- rows and handles

        internal int ShownCount
        {
            get
            {
                EnsureCurrent();
                return _shown.Count;
            }
        }

        /// <summary>The row handle of a shown data item, -1 when it is not shown.</summary>
        internal int HandleOf(object row)
        {
            int handle;
            EnsureCurrent();
            return row != null && _handleOf.TryGetValue(row, out handle) ? handle : -1;
        }

        public override object GetRow(int rowHandle)
        {
            EnsureCurrent();
            return rowHandle >= 0 && rowHandle < _rows.Count ? _rows[rowHandle] : null;
        }

        /// <summary>The data item of the focused row.</summary>
        public object GetFocusedRow()
        {
            return GetRow(View.FocusedRowHandle);
        }

        /// <summary>The value of a field in the focused row.</summary>
        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetCellValue(View.FocusedRowHandle, fieldName);
        }

        public int GetListIndexByRowHandle(int rowHandle)
        {
            EnsureCurrent();
            return rowHandle >= 0 && rowHandle < _shown.Count ? _shown[rowHandle] : -1;
        }

        public int GetRowHandleByListIndex(int listIndex)
        {
            EnsureCurrent();
            int handle = _shown.IndexOf(listIndex);
            return handle < 0 ? InvalidRowHandle : handle;
        }

        public object GetRowByListIndex(int listIndex)
        {
            return listIndex >= 0 && listIndex < _list.Count ? _list[listIndex] : null;
        }

        /// <summary>The row handle at a position of the shown list, where group rows count too.</summary>
        public int GetRowHandleByVisibleIndex(int visibleIndex)
        {
            EnsureCurrent();
            if (_groups.Count == 0)
                return visibleIndex >= 0 && visibleIndex < _shown.Count ? visibleIndex : InvalidRowHandle;
            int position = 0;
            for (int g = 0; g < _groups.Count; g++)
            {
                if (position == visibleIndex)
                    return -(g + 1);
                position++;
                if (visibleIndex < position + _groups[g].Count)
                    return _groups[g].Start + (visibleIndex - position);
                position += _groups[g].Count;
            }
            return InvalidRowHandle;
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return (rowHandle >= 0 && rowHandle < ShownCount) || IsGroupRowHandle(rowHandle);
        }

        public bool IsGroupRowHandle(int rowHandle)
        {
            EnsureCurrent();
            return rowHandle < 0 && rowHandle != InvalidRowHandle && -rowHandle <= _groups.Count;
        }

        /// <summary>The group row a data row is in, or InvalidRowHandle when the grid is not grouped.</summary>
        public int GetParentRowHandle(int rowHandle)
        {
            EnsureCurrent();
            for (int g = 0; g < _groups.Count; g++)
                if (rowHandle >= _groups[g].Start && rowHandle < _groups[g].Start + _groups[g].Count)
                    return -(g + 1);
            return InvalidRowHandle;
        }

        public int GetChildRowCount(int groupRowHandle)
        {
            return IsGroupRowHandle(groupRowHandle) ? _groups[-groupRowHandle - 1].Count : 0;
        }

        public int GetChildRowHandle(int groupRowHandle, int childIndex)
        {
            if (!IsGroupRowHandle(groupRowHandle))
                return InvalidRowHandle;
            var group = _groups[-groupRowHandle - 1];
            return childIndex >= 0 && childIndex < group.Count ? group.Start + childIndex : InvalidRowHandle;
        }

        /// <summary>Shows every group's rows (groups are always drawn open here).</summary>
        public void ExpandAllGroups()
        {
            View.ExpandGroups();
        }

        /// <summary>Groups the rows by the column of this field, after the columns already grouped.</summary>
        public void GroupBy(string fieldName)
        {
            var column = _columns.GetColumnByFieldName(fieldName);
            if (column == null || column.GroupIndex >= 0)
                return;
            column.GroupIndex = _columns.Count(c => c.GroupIndex >= 0);
        }

        /// <summary>Takes every column out of the grouping.</summary>
        public void ClearGrouping()
        {
            BeginDataUpdate();
            foreach (var column in _columns)
                column.GroupIndex = -1;
            EndDataUpdate();
        }

        // ---------------------------------------------------------------- cell values

        public object GetCellValue(int rowHandle, string fieldName)
        {
            int listIndex = GetListIndexByRowHandle(rowHandle);
            return listIndex < 0 ? null : GetListSourceFieldValue(listIndex, fieldName);
        }

        public object GetCellValue(int rowHandle, ColumnBase column)
        {
            return column == null ? null : GetCellValue(rowHandle, column.DataName);
        }

        /// <summary>The text a cell shows (its editor's display text, or CustomColumnDisplayText's).</summary>
        public string GetCellDisplayText(int rowHandle, ColumnBase column)
        {
            return column == null ? string.Empty : DisplayText(rowHandle, (GridColumn)column, GetCellValue(rowHandle, column));
        }

        internal string DisplayText(int rowHandle, GridColumn column, object value)
        {
            var settings = column.EditSettings;
            string text = settings != null ? settings.GetDisplayText(value) : BaseEditSettings.FormatValue(value, null);
            var handler = CustomColumnDisplayText;
            if (handler != null)
            {
                var args = new CustomColumnDisplayTextEventArgs(column, GetRow(rowHandle), text);
                handler(this, args);
                text = args.DisplayText;
            }
            return text;
        }

        /// <summary>The value of a field of the source row at a list index: its column, an unbound column, or a property.</summary>
        internal object GetListSourceFieldValue(int listIndex, string fieldName)
        {
            if (listIndex < 0 || listIndex >= _list.Count || string.IsNullOrEmpty(fieldName))
                return null;
            object row = _list[listIndex];
            var column = _columns.GetColumnByFieldName(fieldName);
            if (column != null && column.IsUnbound && !HasField(row, fieldName))
                return GetUnboundValue(column, listIndex);
            return FieldValue(row, fieldName);
        }

        object GetUnboundValue(GridColumn column, int listIndex)
        {
            object value = null;
            if (!string.IsNullOrEmpty(column.UnboundExpression))
            {
                var expression = CriteriaExpression.Parse(column.UnboundExpression);
                value = expression.Evaluate(f => f == column.FieldName ? null : GetListSourceFieldValue(listIndex, f));
            }
            var handler = CustomUnboundColumnData;
            if (handler != null)
            {
                var args = new GridColumnDataEventArgs(this, column, listIndex, true, value);
                handler(this, args);
                value = args.Value;
            }
            return value;
        }

        static bool HasField(object row, string fieldName)
        {
            if (row is DataRowView drv)
                return drv.Row.Table.Columns.Contains(fieldName);
            return row != null && TypeDescriptor.GetProperties(row).Find(fieldName, false) != null;
        }

        internal static object FieldValue(object row, string fieldName)
        {
            if (row is DataRowView drv)
            {
                if (drv.Row.RowState == DataRowState.Detached && !drv.IsNew || !drv.Row.Table.Columns.Contains(fieldName))
                    return null;
                return drv.Row.RowState == DataRowState.Deleted ? drv.Row[fieldName, DataRowVersion.Original] : drv[fieldName];
            }
            if (row is DataRow dr)
                return dr.Table.Columns.Contains(fieldName) ? dr[fieldName] : null;
            if (row == null)
                return null;
            var prop = TypeDescriptor.GetProperties(row).Find(fieldName, false);
            return prop == null ? null : prop.GetValue(row);
        }

        /// <summary>Draws a row's cells again.</summary>
        public void RefreshRow(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row != null)
                View.RefreshRowCells(row);
        }

        public void SetCellValue(int rowHandle, string fieldName, object value)
        {
            SetCellValue(rowHandle, _columns.GetColumnByFieldName(fieldName), fieldName, value);
        }

        public void SetCellValue(int rowHandle, ColumnBase column, object value)
        {
            if (column != null)
                SetCellValue(rowHandle, column as GridColumn, column.DataName, value);
        }

        void SetCellValue(int rowHandle, GridColumn column, string fieldName, object value)
        {
            int listIndex = GetListIndexByRowHandle(rowHandle);
            if (listIndex < 0 || string.IsNullOrEmpty(fieldName))
                return;
            object row = _list[listIndex];
            if (column != null && column.IsUnbound && !HasField(row, fieldName))
            {
                var handler = CustomUnboundColumnData;
                if (handler != null)
                    handler(this, new GridColumnDataEventArgs(this, column, listIndex, false, value));
                View.RefreshRowCells(row);
                return;
            }
            WriteField(row, fieldName, value);
            View.RefreshRowCells(row);
        }

        /// <summary>Writes a value into a field of a row, converted to the field's type (empty text to null).</summary>
        internal static void WriteField(object row, string fieldName, object value)
        {
            if (row is DataRowView drv)
            {
                if (!drv.Row.Table.Columns.Contains(fieldName))
                    return;
                var dataColumn = drv.Row.Table.Columns[fieldName];
                drv.Row[fieldName] = ConvertTo(value, dataColumn.DataType) ?? DBNull.Value;
                return;
            }
            var prop = row == null ? null : TypeDescriptor.GetProperties(row).Find(fieldName, false);
            if (prop != null && !prop.IsReadOnly)
                prop.SetValue(row, ConvertTo(value, prop.PropertyType));
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (value is string s && s.Length == 0 && target != typeof(string))
                return null;
            try
            {
                if (target.IsEnum)
                    return Enum.Parse(target, Convert.ToString(value, CultureInfo.InvariantCulture));
                if (target == typeof(bool) && !(value is string))
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
                return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return value;
            }
            catch (InvalidCastException)
            {
                return value;
            }
            catch (OverflowException)
            {
                return value;
            }
        }

        // ---------------------------------------------------------------- current row and selection

        internal override void OnCurrentItemChanged(object oldValue, object newValue)
        {
            if (!_syncing)
            {
                int handle = HandleOf(newValue);
                View.FocusRow(handle < 0 ? InvalidRowHandle : handle);
            }
            RaiseEvent(new CurrentItemChangedEventArgs(this, oldValue, newValue));
        }

        /// <summary>Called by the view when its focused row or column moved.</summary>
        internal void SetCurrentFromView(object item, GridColumn column)
        {
            _syncing = true;
            CurrentItem = item;
            if (column != null)
                CurrentColumn = column;
            _syncing = false;
        }

        internal override void OnSelectedItemChanged(object oldValue, object newValue)
        {
            if (!_syncing && newValue != null && !Host.SelectedItems.Contains(newValue) && HandleOf(newValue) >= 0)
            {
                _syncing = true;
                SelectHostItem(newValue);
                _syncing = false;
            }
            RaiseEvent(new SelectedItemChangedEventArgs(this));
        }

        /// <summary>Called by the view when the drawn selection changed.</summary>
        internal void OnHostSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionMode == MultiSelectMode.None && Host.SelectedItems.Count > 1 && e.AddedItems.Count > 0)
            {
                // one row at a time: the row selected last stays selected
                Host.SelectedItem = e.AddedItems[e.AddedItems.Count - 1];
                return;
            }
            _syncing = true;
            SelectedItem = Host.SelectedItem;
            _syncing = false;
            if (_selectionLock > 0)
            {
                _selectionChangedWhileLocked = true;
                return;
            }
            int added = e.AddedItems.Count, removed = e.RemovedItems.Count;
            if (added + removed == 1)
            {
                object item = added == 1 ? e.AddedItems[0] : e.RemovedItems[0];
                RaiseSelectionChanged(added == 1 ? CollectionChangeAction.Add : CollectionChangeAction.Remove, HandleOf(item));
            }
            else if (added + removed > 1)
                RaiseSelectionChanged(CollectionChangeAction.Refresh, InvalidRowHandle);
        }

        void RaiseSelectionChanged(CollectionChangeAction action, int controllerRow)
        {
            RaiseEvent(new GridSelectionChangedEventArgs(SelectionChangedEvent, this, action, controllerRow));
            View.RaiseSelectionChanged(action, controllerRow);
        }

        /// <summary>Holds selection events back until EndSelection.</summary>
        public void BeginSelection()
        {
            _selectionLock++;
        }

        /// <summary>Ends BeginSelection; one SelectionChanged tells of every change made meanwhile.</summary>
        public void EndSelection()
        {
            if (_selectionLock > 0)
                _selectionLock--;
            if (_selectionLock == 0 && _selectionChangedWhileLocked)
            {
                _selectionChangedWhileLocked = false;
                RaiseSelectionChanged(CollectionChangeAction.Refresh, InvalidRowHandle);
            }
        }

        void SelectHostItem(object item)
        {
            if (SelectionMode == MultiSelectMode.None)
                Host.SelectedItem = item;
            else
                Host.SelectedItems.Add(item);
        }

        public override void SelectItem(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row != null && !Host.SelectedItems.Contains(row))
                SelectHostItem(row);
        }

        public override void UnselectItem(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row != null && Host.SelectedItems.Contains(row))
                Host.SelectedItems.Remove(row);
        }

        public void SelectAll()
        {
            if (SelectionMode == MultiSelectMode.None)
                Host.SelectedItem = _rows.FirstOrDefault();
            else
                Host.SelectAll();
        }

        public void UnselectAll()
        {
            Host.UnselectAll();
        }

        /// <summary>The row handles of the selected rows, in the order they were selected.</summary>
        public int[] GetSelectedRowHandles()
        {
            return Host.SelectedItems.Cast<object>().Select(i => HandleOf(i)).Where(h => h >= 0).ToArray();
        }

        // ---------------------------------------------------------------- summaries

        /// <summary>Computes the total summaries again and shows them under the rows.</summary>
        public void UpdateTotalSummary()
        {
            if (GetValue(ViewProperty) == null)
                return;
            var parts = new List<string>();
            foreach (var item in _totalSummary)
            {
                var column = _columns.GetColumnByFieldName(item.FieldName);
                object value = Summarize(item, _shown);
                string label = column == null ? item.FieldName : Convert.ToString(column.HeaderCaption, CultureInfo.CurrentCulture);
                parts.Add(label + " " + FormatSummary(item, value));
            }
            // All total summaries are joined into one line of text, each labelled by its column
            // caption. DevExpress shows each total summary in the footer cell under its own
            // column.
            View.ShowTotalSummaryText(string.Join("    ", parts));
        }

        /// <summary>Computes the group summaries again and shows them in the group rows.</summary>
        public void UpdateGroupSummary()
        {
            _rowsView?.Refresh();
        }

        internal string GroupSummaryText(GroupInfo group)
        {
            var indexes = _shown.Skip(group.Start).Take(group.Count).ToList();
            return string.Join("  ", _groupSummary.Select(item =>
            {
                var column = _columns.GetColumnByFieldName(item.FieldName);
                string label = column == null ? item.FieldName : Convert.ToString(column.HeaderCaption, CultureInfo.CurrentCulture);
                return label + " " + FormatSummary(item, Summarize(item, indexes));
            }));
        }

        object Summarize(GridSummaryItem item, IList<int> listIndexes)
        {
            var values = listIndexes.Select(i => GetListSourceFieldValue(i, item.FieldName)).Where(v => v != null && !(v is DBNull)).ToList();
            switch (item.SummaryType)
            {
                case SummaryItemType.Count:
                    return listIndexes.Count;
                case SummaryItemType.Sum:
                    return values.Sum(v => ToDecimal(v));
                // Only Count and Sum are computed. Min, Max, Average and Custom all give null
                // here, whereas DevExpress computes Min, Max and Average itself and gets Custom
                // values from its CustomSummary event. Count counts every row, including rows
                // whose value is empty.
                default:
                    return null;    // Custom: the owner computes it
            }
        }

        static decimal ToDecimal(object value)
        {
            try
            {
                return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return 0m;
            }
            catch (InvalidCastException)
            {
                return 0m;
            }
        }

        /// <summary>The summary value in the item's DisplayFormat, or after the localized name of its kind ("Sum=...").</summary>
        static string FormatSummary(GridSummaryItem item, object value)
        {
            if (!string.IsNullOrEmpty(item.DisplayFormat))
                return BaseEditSettings.FormatValue(value, item.DisplayFormat);
            var id = item.SummaryType == SummaryItemType.Count ? GridControlStringId.SummaryCount : GridControlStringId.SummarySum;
            return string.Format(CultureInfo.CurrentCulture, GridControlLocalizer.Text(id), BaseEditSettings.FormatValue(value, null));
        }

        // ---------------------------------------------------------------- helpers


        internal sealed class GroupInfo
        {
            public object[] Key;
            public int Start;
            public int Count;
        }

        /// <summary>Puts the shown rows into their groups for drawing.</summary>
        sealed class RowGroupDescription : GroupDescription
        {
            readonly GridControl _grid;

            public RowGroupDescription(GridControl grid)
            {
                _grid = grid;
            }

            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                int handle = _grid.HandleOf(item);
                int parent = _grid.GetParentRowHandle(handle);
                if (!_grid.IsGroupRowHandle(parent))
                    return string.Empty;
                var group = _grid._groups[-parent - 1];
                var columns = _grid.GroupedColumns();
                var text = string.Join(", ", columns.Select((c, n) =>
                    Convert.ToString(c.HeaderCaption, culture) + ": " + _grid.DisplayText(handle, c, group.Key[n])));
                string summary = _grid._groupSummary.Count == 0 ? string.Empty : "  (" + _grid.GroupSummaryText(group) + ")";
                return text + summary;
            }
        }
    }

    /// <summary>The sorted columns of a grid.</summary>
    public class GridSortInfoCollection
    {
        readonly GridControl _grid;

        internal GridSortInfoCollection(GridControl grid)
        {
            _grid = grid;
        }

        /// <summary>Takes every column (except grouped ones) out of the sorting.</summary>
        public void ClearSorting()
        {
            _grid.BeginDataUpdate();
            foreach (var column in _grid.Columns)
                if (column.GroupIndex < 0)
                    column.SortOrder = ColumnSortOrder.None;
            _grid.EndDataUpdate();
        }
    }

    /// <summary>Orders cell values: empty first, numbers as numbers, else as text.</summary>
    sealed class ValueComparer : IComparer<object>, IEqualityComparer<object>
    {
        public static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object x, object y)
        {
            bool nx = x == null || x is DBNull, ny = y == null || y is DBNull;
            if (nx || ny)
                return nx == ny ? 0 : (nx ? -1 : 1);
            if (IsNumber(x) && IsNumber(y))
                return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
            if (x.GetType() == y.GetType() && x is IComparable cx)
                return cx.CompareTo(y);
            return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        internal static bool IsNumber(object v)
        {
            return v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong
                || v is float || v is double || v is decimal;
        }

        public new bool Equals(object x, object y)
        {
            return Compare(x, y) == 0;
        }

        public int GetHashCode(object obj)
        {
            return obj == null || obj is DBNull ? 0 : Convert.ToString(obj, CultureInfo.InvariantCulture).GetHashCode();
        }
    }
}
