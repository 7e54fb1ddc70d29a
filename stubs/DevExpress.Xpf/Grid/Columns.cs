// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid columns, bands, summaries, cells): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid column: which field it shows (FieldName), its header, width, visibility, editing rules,
    /// editor (EditSettings), cell template, sorting and grouping. Any change redraws the owning grid.
    /// </summary>
    public abstract class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = Register("FieldName", typeof(string), null);
        public static readonly DependencyProperty HeaderProperty = Register("Header", typeof(object), null);
        public static readonly DependencyProperty WidthProperty = Register("Width", typeof(double), double.NaN);
        public static readonly DependencyProperty VisibleProperty = Register("Visible", typeof(bool), true);
        public static readonly DependencyProperty VisibleIndexProperty = Register("VisibleIndex", typeof(int), -1);
        public static readonly DependencyProperty AllowEditingProperty = Register("AllowEditing", typeof(DefaultBoolean), DefaultBoolean.Default);
        public static readonly DependencyProperty AllowSortingProperty = Register("AllowSorting", typeof(DefaultBoolean), DefaultBoolean.Default);
        public static readonly DependencyProperty ReadOnlyProperty = Register("ReadOnly", typeof(bool), false);
        public static readonly DependencyProperty IsReadOnlyProperty = Register("IsReadOnly", typeof(bool), false);
        public static readonly DependencyProperty AllowEditByDoubleClickProperty = Register("AllowEditByDoubleClick", typeof(bool), true);
        public static readonly DependencyProperty HorizontalHeaderContentAlignmentProperty = Register("HorizontalHeaderContentAlignment", typeof(HorizontalAlignment), HorizontalAlignment.Left);
        public static readonly DependencyProperty EditSettingsProperty = Register("EditSettings", typeof(BaseEditSettings), null);
        public static readonly DependencyProperty CellTemplateProperty = Register("CellTemplate", typeof(DataTemplate), null);
        public static readonly DependencyProperty CellStyleProperty = Register("CellStyle", typeof(Style), null);
        public static readonly DependencyProperty FixedProperty = Register("Fixed", typeof(FixedStyle), FixedStyle.None);
        public static readonly DependencyProperty FixedWidthProperty = Register("FixedWidth", typeof(bool), false);
        public static readonly DependencyProperty ShowInColumnChooserProperty = Register("ShowInColumnChooser", typeof(bool), true);
        public static readonly DependencyProperty SortOrderProperty = Register("SortOrder", typeof(ColumnSortOrder), ColumnSortOrder.None);
        public static readonly DependencyProperty SortIndexProperty = Register("SortIndex", typeof(int), -1);
        public static readonly DependencyProperty SortModeProperty = Register("SortMode", typeof(ColumnSortMode), ColumnSortMode.Default);
        public static readonly DependencyProperty GroupIndexProperty = Register("GroupIndex", typeof(int), -1);
        public static readonly DependencyProperty UnboundTypeProperty = Register("UnboundType", typeof(UnboundColumnType), UnboundColumnType.Bound);
        public static readonly DependencyProperty UnboundExpressionProperty = Register("UnboundExpression", typeof(string), null);
        public static readonly DependencyProperty AllowCellMergeProperty = Register("AllowCellMerge", typeof(bool?), null);
        public static readonly DependencyProperty RepaintOnLookUpDataSourceChangedProperty = Register("RepaintOnLookUpDataSourceChanged", typeof(bool), false);

        static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(ColumnBase), new PropertyMetadata(defaultValue, OnColumnPropertyChanged));
        }

        static void OnColumnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = (ColumnBase)d;
            if (e.Property == EditSettingsProperty)
            {
                if (e.OldValue is BaseEditSettings oldSettings)
                    oldSettings.Changed -= column.OnEditSettingsChanged;
                if (e.NewValue is BaseEditSettings newSettings)
                    newSettings.Changed += column.OnEditSettingsChanged;
            }
            if (column.Owner != null)
                column.Owner.OnColumnChanged(column, e.Property);
        }

        BindingBase _binding;

        /// <summary>The editor's look changed (a display format, the items of a drop-down): the cells are drawn again.</summary>
        void OnEditSettingsChanged(object sender, EventArgs e)
        {
            if (Owner != null)
                Owner.View.RefreshCells();
        }

        /// <summary>The grid the column belongs to.</summary>
        internal GridControl Owner { get; set; }

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>The header text, or FieldName when there is no header.</summary>
        public object HeaderCaption
        {
            // With no Header, this stub shows FieldName exactly as written. DevExpress instead
            // splits a Pascal-case field name into words for the caption, so "OrderDate" appears
            // as "Order Date".
            get { return Header ?? FieldName; }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>The width the column has on screen.</summary>
        public double ActualWidth
        {
            get { return Owner == null ? (double.IsNaN(Width) ? 0 : Width) : Owner.GetActualWidth(this); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>The position among the visible columns, -1 when hidden.</summary>
        public int VisibleIndex
        {
            get { return Owner == null ? (int)GetValue(VisibleIndexProperty) : Owner.GetVisibleIndex(this); }
            set { SetValue(VisibleIndexProperty, value); }
        }

        public DefaultBoolean AllowEditing
        {
            get { return (DefaultBoolean)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public DefaultBoolean AllowSorting
        {
            get { return (DefaultBoolean)GetValue(AllowSortingProperty); }
            set { SetValue(AllowSortingProperty, value); }
        }

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool AllowEditByDoubleClick
        {
            get { return (bool)GetValue(AllowEditByDoubleClickProperty); }
            set { SetValue(AllowEditByDoubleClickProperty, value); }
        }

        public HorizontalAlignment HorizontalHeaderContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalHeaderContentAlignmentProperty); }
            set { SetValue(HorizontalHeaderContentAlignmentProperty, value); }
        }

        public BaseEditSettings EditSettings
        {
            get { return (BaseEditSettings)GetValue(EditSettingsProperty); }
            set { SetValue(EditSettingsProperty, value); }
        }

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public Style CellStyle
        {
            get { return (Style)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        public FixedStyle Fixed
        {
            get { return (FixedStyle)GetValue(FixedProperty); }
            set { SetValue(FixedProperty, value); }
        }

        public bool FixedWidth
        {
            get { return (bool)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        public bool ShowInColumnChooser
        {
            get { return (bool)GetValue(ShowInColumnChooserProperty); }
            set { SetValue(ShowInColumnChooserProperty, value); }
        }

        public ColumnSortOrder SortOrder
        {
            get { return (ColumnSortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        public int SortIndex
        {
            get { return (int)GetValue(SortIndexProperty); }
            set { SetValue(SortIndexProperty, value); }
        }

        public ColumnSortMode SortMode
        {
            get { return (ColumnSortMode)GetValue(SortModeProperty); }
            set { SetValue(SortModeProperty, value); }
        }

        public int GroupIndex
        {
            get { return (int)GetValue(GroupIndexProperty); }
            set { SetValue(GroupIndexProperty, value); }
        }

        public UnboundColumnType UnboundType
        {
            get { return (UnboundColumnType)GetValue(UnboundTypeProperty); }
            set { SetValue(UnboundTypeProperty, value); }
        }

        public string UnboundExpression
        {
            get { return (string)GetValue(UnboundExpressionProperty); }
            set { SetValue(UnboundExpressionProperty, value); }
        }

        public bool? AllowCellMerge
        {
            get { return (bool?)GetValue(AllowCellMergeProperty); }
            set { SetValue(AllowCellMergeProperty, value); }
        }

        public bool RepaintOnLookUpDataSourceChanged
        {
            get { return (bool)GetValue(RepaintOnLookUpDataSourceChangedProperty); }
            set { SetValue(RepaintOnLookUpDataSourceChangedProperty, value); }
        }

        /// <summary>A binding to the row that gives the cell value instead of FieldName.</summary>
        public BindingBase Binding
        {
            get { return _binding; }
            set
            {
                _binding = value;
                if (Owner != null)
                    Owner.OnColumnChanged(this, null);
            }
        }

        /// <summary>The view of the grid the column belongs to.</summary>
        public DataViewBase View
        {
            get { return Owner == null ? null : Owner.View; }
        }

        /// <summary>True when the column takes its values from the CustomUnboundColumnData event or UnboundExpression.</summary>
        internal bool IsUnbound
        {
            get { return UnboundType != UnboundColumnType.Bound || !string.IsNullOrEmpty(UnboundExpression); }
        }

        /// <summary>The field the Binding names, when the column has a binding and no FieldName.</summary>
        internal string BoundPath
        {
            get
            {
                var b = _binding as System.Windows.Data.Binding;
                return b == null || b.Path == null ? null : b.Path.Path;
            }
        }

        /// <summary>The name the column's data goes by: FieldName, else its binding's path.</summary>
        internal string DataName
        {
            get { return string.IsNullOrEmpty(FieldName) ? BoundPath : FieldName; }
        }

        public event GridCellValidationEventHandler Validate;

        internal void RaiseValidate(GridCellValidationEventArgs e)
        {
            Validate?.Invoke(this, e);
        }

        public override string ToString()
        {
            return Convert.ToString(HeaderCaption);
        }
    }

    /// <summary>A column of a GridControl (as opposed to a tree list).</summary>
    public abstract class GridColumnBase : ColumnBase
    {
    }

    /// <summary>A column of a GridControl.</summary>
    public class GridColumn : GridColumnBase
    {
    }

    /// <summary>The columns of a grid; a column can be found by its FieldName.</summary>
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        readonly GridControl _owner;

        internal GridColumnCollection(GridControl owner)
        {
            _owner = owner;
        }

        /// <summary>The column with this FieldName, or null.</summary>
        public GridColumn this[string fieldName]
        {
            get { return GetColumnByFieldName(fieldName); }
        }

        /// <summary>The column with this FieldName, or null.</summary>
        public GridColumn GetColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.Ordinal))
                ?? this.FirstOrDefault(c => string.Equals(c.DataName, fieldName, StringComparison.Ordinal));
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            base.InsertItem(index, item);
            item.Owner = _owner;
        }

        protected override void SetItem(int index, GridColumn item)
        {
            this[index].Owner = null;
            base.SetItem(index, item);
            item.Owner = _owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var c in this)
                c.Owner = null;
            base.ClearItems();
        }
    }

    /// <summary>A header over a group of columns; its columns are columns of the grid too.</summary>
    [ContentProperty("Columns")]
    public class GridControlBand : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridControlBand), new PropertyMetadata(null));

        readonly ObservableCollection<GridColumn> _columns = new ObservableCollection<GridColumn>();

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ObservableCollection<GridColumn> Columns
        {
            get { return _columns; }
        }
    }

    /// <summary>A sum (or other fold) of a column shown under the rows or in group rows.</summary>
    public class GridSummaryItem : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(GridSummaryItem), new PropertyMetadata(null));

        public static readonly DependencyProperty SummaryTypeProperty =
            DependencyProperty.Register("SummaryType", typeof(SummaryItemType), typeof(GridSummaryItem), new PropertyMetadata(SummaryItemType.Sum));

        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat", typeof(string), typeof(GridSummaryItem), new PropertyMetadata(null));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public SummaryItemType SummaryType
        {
            get { return (SummaryItemType)GetValue(SummaryTypeProperty); }
            set { SetValue(SummaryTypeProperty, value); }
        }

        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
    }

    /// <summary>A cell of the grid: its row handle and column.</summary>
    public class GridCell
    {
        public GridCell(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
    }

    /// <summary>What lies under a point of a table view.</summary>
    public class TableViewHitInfo
    {
        internal TableViewHitInfo(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }
}
