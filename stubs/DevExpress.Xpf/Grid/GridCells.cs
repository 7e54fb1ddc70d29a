// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Grid cell data, row data, format conditions, column chooser): not served by any registry here.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>What a column's CellTemplate and CellStyle are given: its row (RowData.Row).</summary>
    public class GridCellData
    {
        internal GridCellData(RowData rowData)
        {
            RowData = rowData;
        }

        /// <summary>
        /// Only RowData is offered here. DevExpress's GridCellData also has Value and Column, so a
        /// CellTemplate or CellStyle that binds to Value finds no such property in this stub.
        /// </summary>
        public RowData RowData { get; private set; }
    }

    /// <summary>A drawn row: its data item.</summary>
    public class RowData
    {
        internal RowData(object row)
        {
            Row = row;
        }

        public object Row { get; private set; }
    }

    /// <summary>A drawn column of the view: each of its cells is a GridCellPresenter of the grid column.</summary>
    sealed class GridHostColumn : DataGridColumn
    {
        readonly GridColumn _column;

        public GridHostColumn(GridColumn column)
        {
            _column = column;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return new GridCellPresenter { Column = _column };
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }

    /// <summary>
    /// Draws one cell of a grid: the open editor when the cell is being edited, else the column's
    /// CellTemplate or the cell's display text, coloured by the view's format conditions.
    /// </summary>
    sealed class GridCellPresenter : ContentControl
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register(
            "Column", typeof(GridColumn), typeof(GridCellPresenter), new PropertyMetadata(null, (d, e) => ((GridCellPresenter)d).Refresh()));

        DataViewBase _view;

        public GridCellPresenter()
        {
            Focusable = false;
            VerticalContentAlignment = VerticalAlignment.Center;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            Loaded += (s, e) =>
            {
                _view = DataViewBase.FindAncestor<DataViewBase>(this);
                _view?.Register(this);
                Refresh();
            };
            Unloaded += (s, e) =>
            {
                _view?.Unregister(this);
                _view = null;
            };
            DataContextChanged += (s, e) => Refresh();
        }

        public GridColumn Column
        {
            get { return (GridColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        internal void Refresh()
        {
            var view = _view;
            var grid = view?.GridOwner;
            var column = Column;
            object row = DataContext;
            if (grid == null || column == null || row == null)
                return;
            if (view.IsEditing(row, column))
            {
                ContentTemplate = null;
                Content = view.ActiveEditor;
                return;
            }
            int handle = grid.HandleOf(row);
            object value = grid.GetCellValue(handle, column);
            if (column.CellTemplate != null)
            {
                ContentTemplate = column.CellTemplate;
                Content = new GridCellData(new RowData(row));
            }
            else if (column.EditSettings is CheckEditSettings)
            {
                ContentTemplate = null;
                Content = new CheckBox
                {
                    IsChecked = column.EditSettings.GetDisplayText(value).Length > 0,
                    IsHitTestVisible = false,
                    Focusable = false,
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
            }
            else
            {
                ContentTemplate = null;
                var settings = column.EditSettings as TextEditSettings;
                Content = new TextBlock
                {
                    Text = grid.DisplayText(handle, column, value),
                    TextWrapping = settings == null ? TextWrapping.NoWrap : settings.TextWrapping,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalAlignment = value != null && ValueComparer.IsNumber(value) ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                };
            }
            ApplyFormat(view as TableView, grid, handle, column);
            if (column.CellStyle != null && column.CellStyle.TargetType != null && column.CellStyle.TargetType.IsInstanceOfType(this))
            {
                // A cell style binds as a cell template does: to the cell data (RowData.Row ...).
                object content = Content;
                DataTemplate template = ContentTemplate;
                Content = null;
                ContentTemplate = null;
                Content = new ContentControl
                {
                    DataContext = new GridCellData(new RowData(row)),
                    Style = column.CellStyle,
                    Content = content,
                    ContentTemplate = template,
                    Focusable = false,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                };
            }
        }

        void ApplyFormat(TableView view, GridControl grid, int handle, GridColumn column)
        {
            ClearValue(ForegroundProperty);
            ClearValue(BackgroundProperty);
            if (view == null || handle < 0)
                return;
            int listIndex = grid.GetListIndexByRowHandle(handle);
            foreach (var condition in view.FormatConditions)
            {
                if (!condition.ApplyToRow && condition.FieldName != column.FieldName)
                    continue;
                if (!condition.Matches(f => grid.GetListSourceFieldValue(listIndex, f)))
                    continue;
                var foreground = condition.ForegroundBrush;
                var background = condition.BackgroundBrush;
                if (foreground != null)
                    Foreground = foreground;
                if (background != null)
                    Background = background;
            }
        }
    }

    /// <summary>
    /// Colours the cells of a field (or the whole row, ApplyToRow) whose row meets Expression, or whose
    /// FieldName value compares to Value1 by ValueRule. The colours come from Format or a predefined format.
    /// </summary>
    public class FormatCondition : DependencyObject
    {
        public static readonly DependencyProperty ExpressionProperty = Register("Expression", typeof(string), null);
        public static readonly DependencyProperty FieldNameProperty = Register("FieldName", typeof(string), null);
        public static readonly DependencyProperty PredefinedFormatNameProperty = Register("PredefinedFormatName", typeof(string), null);
        public static readonly DependencyProperty ApplyToRowProperty = Register("ApplyToRow", typeof(bool), false);
        public static readonly DependencyProperty ValueRuleProperty = Register("ValueRule", typeof(ConditionRule), ConditionRule.None);
        public static readonly DependencyProperty Value1Property = Register("Value1", typeof(object), null);
        public static readonly DependencyProperty FormatProperty = Register("Format", typeof(DevExpress.Xpf.Core.ConditionalFormatting.Format), null);

        static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(FormatCondition), new PropertyMetadata(defaultValue));
        }

        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public string PredefinedFormatName
        {
            get { return (string)GetValue(PredefinedFormatNameProperty); }
            set { SetValue(PredefinedFormatNameProperty, value); }
        }

        public bool ApplyToRow
        {
            get { return (bool)GetValue(ApplyToRowProperty); }
            set { SetValue(ApplyToRowProperty, value); }
        }

        public ConditionRule ValueRule
        {
            get { return (ConditionRule)GetValue(ValueRuleProperty); }
            set { SetValue(ValueRuleProperty, value); }
        }

        public object Value1
        {
            get { return GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }

        public DevExpress.Xpf.Core.ConditionalFormatting.Format Format
        {
            get { return (DevExpress.Xpf.Core.ConditionalFormatting.Format)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        internal bool Matches(Func<string, object> field)
        {
            if (!string.IsNullOrWhiteSpace(Expression))
                return CriteriaExpression.IsTrue(CriteriaExpression.Parse(Expression).Evaluate(field));
            if (ValueRule == ConditionRule.None || string.IsNullOrEmpty(FieldName))
                return false;
            object value = field(FieldName);
            object target = Value1;
            if (value != null && !(value is DBNull) && target is string text)
                target = GridControl.ConvertTo(text, value.GetType());
            int c = ValueComparer.Instance.Compare(value, target);
            switch (ValueRule)
            {
                case ConditionRule.Equal: return c == 0;
                case ConditionRule.NotEqual: return c != 0;
                case ConditionRule.Greater: return c > 0;
                case ConditionRule.GreaterOrEqual: return c >= 0;
                case ConditionRule.Less: return c < 0;
                case ConditionRule.LessOrEqual: return c <= 0;
                // Between, NotBetween and every rule not listed above give false here. DevExpress
                // checks Between and NotBetween against both Value1 and Value2.
                default: return false;
            }
        }

        internal Brush ForegroundBrush
        {
            get
            {
                if (Format != null && Format.Foreground != null)
                    return Format.Foreground;
                // Only this one predefined name gives colours; any other PredefinedFormatName
                // gives none. DevExpress resolves the name against its set of predefined formats.
                return PredefinedFormatName == "RedFillWithDarkRedText" ? new SolidColorBrush(Color.FromRgb(0x9C, 0x00, 0x06)) : null;
            }
        }

        internal Brush BackgroundBrush
        {
            // The background is never read from Format, so only the predefined name can colour it.
            // In DevExpress, Format.Background applies as well.
            get { return PredefinedFormatName == "RedFillWithDarkRedText" ? new SolidColorBrush(Color.FromRgb(0xFF, 0xC7, 0xCE)) : null; }
        }
    }

    /// <summary>The list of hidden columns a user can bring back into a grid (by double-clicking one).</summary>
    public class ColumnChooserControl : ContentControl
    {
        readonly ObservableCollection<ColumnBase> _columns = new ObservableCollection<ColumnBase>();

        public ColumnChooserControl()
        {
            var list = new ListBox { ItemsSource = _columns, DisplayMemberPath = "HeaderCaption" };
            list.MouseDoubleClick += (s, e) =>
            {
                if (list.SelectedItem is ColumnBase column)
                {
                    _columns.Remove(column);
                    column.Visible = true;
                }
            };
            Content = list;
        }

        public ObservableCollection<ColumnBase> Columns
        {
            get { return _columns; }
        }
    }
}
