/*
 * Extends the DevExpress grid with screen helpers. SetMjStyle comes first: it records the layout
 * store and owner, snapshots the declared column layout as the default, reapplies any saved
 * layout, and then sets selection, row height and summary options. Layouts travel as ColumnLayout
 * lists through GridLayoutRules XML, keyed by the grid's Name, so an unnamed grid neither saves
 * nor loads. Subtotal rows go into the bound DataTable through SubTotalRows, which shares
 * m_summaryRows; that set is cleared whenever ItemsSource changes. Key, mouse and editor hooks
 * keep the flags that screen handlers read during Enter-driven entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Utils;
using ZalneVia;

namespace MjWpfControls
{
    /// <summary>
    /// 프로그램 공통 그리드. GridControl에 더해 화면별 열 모양 저장/복원(IConfigManager, 키는 그리드 이름),
    /// 숫자 열 형식, 합계, 소계 행, 인쇄와 엑셀 내보내기, Enter 입력 흐름 도우미를 가진다.
    /// </summary>
    public partial class MjDataGrid : GridControl
    {
        /// <summary>SetMjStyle의 모양 종류. 여러 줄 선택 종류(MultiSelect, BASIC_SELECT_MULTI)는 여러 행을 고를 수 있다.</summary>
        public enum MjDataGridStyle
        {
            /// <summary>
            /// SetMjStyle tests only MultiSelect and BASIC_SELECT_MULTI; any other value leaves
            /// SelectionMode as it is.
            /// </summary>
            DEFAULT, DEFAULT_5, DEFAULT_EDIT, Normal, NORMAL, NORMAL_SELECT, NORMAL_VIEWONLY, Basic, BasicSearch,
            BASIC_SELECT_MULTI, MultiSelect, Single, SINGLE, Simple, SEARCH, Find, FindWindow, Grid, Dataview,
            DETAIL_VIEW, EDIT, Edit, EDIT_NO_SUMMARY, EditDelete, READ_ONLY, ReadOnly, READONLY, READ_ONLY_SIMPLE,
            READ_ONLY_LEFT_ALIGN, READONLY_ROWSTYLE_SAMEHEIGHT, ReadOnlyOption, ReadOnlyDataRowGuideLine,
            ReportsNotScrollConfig, NotScrollable, NO_ROW_INDICATOR, NO_CHECKBOX, NONE_INSERT_UPDATE_DELETE,
            PERIOD, QUERY, SQL_ADJUST, SUMMARY, Section1, STYLE_EXTEND, STANDARD_쪽번호있는, REPORT_AND_EXCEL_2,
            TableViewBasic, UserControl, Customized, CUSTOMER, CELL_TOPLINE, CELL_HEADER_EVEN_ODD_LINE,
            GRID_VIEW_CROSS_VIEW, VIEW_CHECK_FILTER, WriteVirtualRowPointer, FlatSpread, FOR_ADMIN_GRID_RF,
            MULTI_COL_DATA4, 질의결과_읽기전용, 뷰어전용헤더있음_더블클릭으로선택,
        }

        /// <summary>SetMjStyle의 합계 종류. 건수 종류(Count, 단순횟수만)는 첫 열 아래에 행 수를 보인다.</summary>
        public enum CustomSummaryType
        {
            /// <summary>
            /// SetMjStyle adds a row count only for Count and 단순횟수만. For All, Sum, SUM, 합계,
            /// SUM_CURRENCY_FIELD and OLD_MONEY_REVENUE it only turns the total footer on. Every
            /// other value changes nothing.
            /// </summary>
            None, NONE, NO_SUMMARY, NoneMethod, NORMAL, All, Sum, SUM, 합계, SUM_CURRENCY_FIELD, OLD_MONEY_REVENUE,
            UNTI_SUM_HEADER, Decimal, 간단, Count, 단순횟수만,
        }

        /// <summary>열(FieldName)이 Enter/Tab으로 들르는 칸인지.</summary>
        public delegate bool IsTabStopColumnDelegate(string _fieldName);

        /// <summary>
        /// Store from SetMjStyle or ChangeLayout. When it is null, the parameterless MjSaveLayout
        /// and the layout loading do nothing.
        /// </summary>
        private IConfigManager m_cfg;
        private FrameworkElement m_owner;
        /// <summary>
        /// Captured only while still null, so later SetMjStyle calls keep the first snapshot, taken
        /// before any stored layout was applied.
        /// </summary>
        private string m_defaultLayout;
        /// <summary>
        /// Passed to SubTotalRows on each subtotal or grand-total call and emptied when a new
        /// ItemsSource arrives.
        /// </summary>
        private readonly HashSet<DataRow> m_summaryRows = new HashSet<DataRow>();
        private readonly MjDataGridPrintOption m_printOption = new MjDataGridPrintOption();

        /// <summary>인쇄 글꼴 설정.</summary>
        public MjDataGridPrintOption mjdatagridprintoption
        {
            get { return m_printOption; }
        }

        /// <summary>
        /// true면 화면의 칸 값 변경 처리기가 이번 변경을 건너뛴다(검사에서 고치기를 막을 때 세운다).
        /// 다음 편집기가 열릴 때 다시 false가 된다.
        /// </summary>
        public bool isCellValueChangedNotEvent { get; set; }

        /// <summary>마지막 키가 Enter였는지(열 검사 처리기가 Enter 입력 흐름인지 알 때 쓴다).</summary>
        public bool IsEnterKeyPressed { get; private set; }

        public bool ShowGroupPanel
        {
            // Casts View to GridViewBase, so a view of another type throws InvalidCastException
            // here.
            get { return ((GridViewBase)View).ShowGroupPanel; }
            set { ((GridViewBase)View).ShowGroupPanel = value; }
        }

        /// <summary>선택된 행들을 보이는 순서대로.</summary>
        public IList SortedSelectedItems
        {
            // Sorts the selected handles ascending, e.g. {5, 2, 9} becomes {2, 5, 9}, so rows come
            // out in handle order rather than in the order they were picked.
            get { return GetSelectedRowHandles().OrderBy(h => h).Select(h => GetRow(h)).ToList(); }
        }

        private string LayoutKey
        {
            // The grid's Name is the store key; an empty Name makes every save and load step skip.
            get { return Name; }
        }

        // ------------------------------------------------------------ 모양

        /// <summary>
        /// 그리드를 쓰기 시작할 때 부른다. 지금 열 모양을 기본 모양으로 잡아 두고, _cfg에 저장된 모양이 있으면
        /// 불러온다(_isLoadLayout). _owner는 인쇄 미리보기 창의 주인이 된다. _builder의 행 높이, 여러 줄 선택 모양, 건수/합계 종류를 건다.
        /// showTipWindow, booleanCustomColumnChooser는 이 그리드에서 따로 하는 일이 없다.
        /// </summary>
        public void SetMjStyle(IConfigManager _cfg, FrameworkElement _owner,
            MjDataGridStyle _style = MjDataGridStyle.DEFAULT, CustomSummaryType _summaryType = CustomSummaryType.None,
            bool _isLoadLayout = true, MjDataGridStyleBuilder _builder = null, bool showTipWindow = true,
            bool booleanCustomColumnChooser = false)
        {
            m_cfg = _cfg;
            m_owner = _owner;
            if (m_defaultLayout == null)
                m_defaultLayout = GridLayoutRules.ToXml(CaptureLayout());

            // Reads with an empty default, so a grid with nothing saved hands empty text to
            // GridLayoutRules.FromXml.
            if (_isLoadLayout && m_cfg != null && !string.IsNullOrEmpty(LayoutKey))
                ApplyLayout(GridLayoutRules.FromXml(m_cfg.GetValue(LayoutKey, string.Empty)));

            if (_style == MjDataGridStyle.MultiSelect || _style == MjDataGridStyle.BASIC_SELECT_MULTI)
                SelectionMode = MultiSelectMode.MultipleRow;

            // Only a positive builder height is applied; 0 or less keeps the view's own row
            // height.
            if (_builder != null && _builder.DefaultRowHeight > 0)
                SetRowHeight(_builder.DefaultRowHeight);

            switch (_summaryType)
            {
                case CustomSummaryType.Count:
                case CustomSummaryType.단순횟수만:
                    // Uses the first column visible at this moment, so columns must already be set
                    // up; with none visible, no count is added. The format shows 1234 rows as
                    // "1,234건".
                    GridColumn first = View.VisibleColumns.FirstOrDefault();
                    if (first != null)
                        AddSummary(TotalSummary, first.FieldName, SummaryItemType.Count, "#,##0건");
                    break;
                case CustomSummaryType.All:
                case CustomSummaryType.Sum:
                case CustomSummaryType.SUM:
                case CustomSummaryType.합계:
                case CustomSummaryType.SUM_CURRENCY_FIELD:
                case CustomSummaryType.OLD_MONEY_REVENUE:
                    // These kinds only show the footer; the sum items themselves come from
                    // AddTotalSummary.
                    View.ShowTotalSummary = true;
                    break;
            }
        }

        public void SetMjStyle(IConfigManager _cfg, FrameworkElement _owner, MjDataGridStyle _style, MjDataGridStyleBuilder _builder, bool _isLoadLayout = true)
        {
            SetMjStyle(_cfg, _owner, _style, CustomSummaryType.None, _isLoadLayout, _builder);
        }

        /// <summary>모양 저장소 없이 쓰는 그리드.</summary>
        public void SetMjStyle(FrameworkElement _owner, MjDataGridStyle _style, CustomSummaryType _summaryType)
        {
            SetMjStyle(null, _owner, _style, _summaryType);
        }

        private void SetRowHeight(double _height)
        {
            // The view may not have built its visual tree yet. If no DataGrid is found, the height
            // is applied when the view raises Loaded.
            DataGrid host = FindDescendant<DataGrid>(View);
            if (host != null)
                host.MinRowHeight = _height;
            else
                View.Loaded += (s, e) => { DataGrid h = FindDescendant<DataGrid>(View); if (h != null) h.MinRowHeight = _height; };
        }

        /// <summary>
        /// Depth-first search: each child is tested, then its whole subtree, before the next
        /// sibling. The first match in that order is returned, or null if there is none.
        /// </summary>
        static T FindDescendant<T>(DependencyObject _d) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(_d); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(_d, i);
                T found = child as T ?? FindDescendant<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>지금 열 모양을 SetMjStyle에 준 저장소에 그리드 이름으로 저장한다.</summary>
        public void MjSaveLayout()
        {
            MjSaveLayout(m_cfg);
        }

        public void MjSaveLayout(IConfigManager _cfg)
        {
            // Same guard as loading: a null store or an unnamed grid makes saving do nothing.
            if (_cfg != null && !string.IsNullOrEmpty(LayoutKey))
                _cfg.SetValue(LayoutKey, GridLayoutRules.ToXml(CaptureLayout()));
        }

        /// <summary>다른 저장소로 바꾸고 그 저장소의 모양을 건다(없으면 기본 모양).</summary>
        public void ChangeLayout(IConfigManager _cfg)
        {
            m_cfg = _cfg;
            // Resets to the default first, so columns the new store does not mention lose the
            // previous store's widths and positions.
            RestoreDefaultLayout();
            if (m_cfg != null && !string.IsNullOrEmpty(LayoutKey))
                ApplyLayout(GridLayoutRules.FromXml(m_cfg.GetValue(LayoutKey, string.Empty)));
        }

        /// <summary>SetMjStyle 때 잡아 둔 처음(XAML) 모양으로 되돌린다.</summary>
        public void RestoreDefaultLayout()
        {
            if (m_defaultLayout != null)
                ApplyLayout(GridLayoutRules.FromXml(m_defaultLayout));
        }

        private List<ColumnLayout> CaptureLayout()
        {
            // VisibleIndex is the position among visible columns; IndexOf gives -1 for a hidden
            // column.
            IList<GridColumn> visible = View.VisibleColumns;
            return Columns.Select(c => new ColumnLayout
            {
                FieldName = string.IsNullOrEmpty(c.FieldName) ? c.Name : c.FieldName,
                Width = c.ActualWidth > 0 ? c.ActualWidth : c.Width,
                VisibleIndex = visible.IndexOf(c),
                Visible = c.Visible,
            }).ToList();
        }

        private void ApplyLayout(List<ColumnLayout> _layout)
        {
            foreach (ColumnLayout l in _layout)
            {
                // Entries with no name, or with no matching column (e.g. a column removed since
                // the layout was saved), are skipped.
                GridColumn c = string.IsNullOrEmpty(l.FieldName) ? null : FindColumn(l.FieldName);
                if (c == null) continue;
                // A NaN, zero or negative width is not applied, so the column keeps its current
                // width while still taking Visible and VisibleIndex.
                if (!double.IsNaN(l.Width) && l.Width > 0)
                    c.Width = l.Width;
                c.Visible = l.Visible;
                // Entries are applied in list order, so a later entry's VisibleIndex can shift
                // columns placed by earlier ones.
                c.VisibleIndex = l.VisibleIndex;
            }
        }

        // ------------------------------------------------------------ 열 형식

        private GridColumn FindColumn(string _fieldName)
        {
            // Tries the FieldName indexer first, then falls back to a column whose Name matches,
            // so the helpers accept either key.
            return Columns[_fieldName] ?? Columns.FirstOrDefault(c => c.Name == _fieldName);
        }

        /// <summary>
        /// 숫자 열: 천 단위 쉼표와 _decimalPlaces 자리 소수로 보인다. _isReadOnly면 고칠 수 없고,
        /// _isShowZero가 아니면 0을 비워 보이며, _isNegativeRed면 음수를 빨갛게 보인다.
        /// </summary>
        public void SetColumnTypeNumber(string _fieldName, int _decimalPlaces, bool _isReadOnly = false, bool _isShowZero = true,
            bool _isNegativeRed = false, bool showInColumnChooser = true)
        {
            GridColumn column = FindColumn(_fieldName);
            // An unknown name makes the whole call a silent no-op.
            if (column == null) return;

            SetDisplayFormat(column, NumberRules.GridDisplayFormat(_decimalPlaces, _isShowZero));
            if (_isReadOnly)
                column.AllowEditing = DefaultBoolean.False;
            // Set on every call, so leaving the default true re-shows a column that an earlier
            // call hid from the chooser.
            column.ShowInColumnChooser = showInColumnChooser;

            if (_isNegativeRed)
            {
                var view = View as TableView;
                // Red negatives are a conditional format on the TableView, so they are skipped for
                // other view types. Each call adds another condition and removes none.
                if (view != null)
                    view.FormatConditions.Add(new FormatCondition
                    {
                        FieldName = column.FieldName,
                        ValueRule = ConditionRule.Less,
                        Value1 = 0,
                        Format = new Format { Foreground = Brushes.Red },
                    });
            }
        }

        /// <summary>백분율 열: _decimalPlaces 자리 소수에 "%"를 붙여 보인다(값 10은 "10.00%").</summary>
        public void SetColumnTypePercent(string _fieldName, int _decimalPlaces, bool _isReadOnly = false)
        {
            GridColumn column = FindColumn(_fieldName);
            if (column == null) return;

            SetDisplayFormat(column, NumberRules.GridPercentFormat(_decimalPlaces));
            if (_isReadOnly)
                column.AllowEditing = DefaultBoolean.False;
        }

        private static void SetDisplayFormat(GridColumn _column, string _format)
        {
            // Creates plain text settings only when the column has none, so an existing editor
            // keeps its type and only its DisplayFormat changes.
            if (_column.EditSettings == null)
                _column.EditSettings = new TextEditSettings();
            _column.EditSettings.DisplayFormat = _format;
        }

        public void SetColumnHidden(string _fieldName, bool _isHidden)
        {
            GridColumn column = FindColumn(_fieldName);
            if (column != null)
                column.Visible = !_isHidden;
        }

        // ------------------------------------------------------------ 합계

        /// <summary>열 아래 합계(기본은 합). 같은 열·종류의 합계는 한 번만 둔다.</summary>
        public void AddTotalSummary(string _fieldName, int _decimalPlaces, SummaryItemType _type = SummaryItemType.Sum)
        {
            // AddSummary first removes any item with the same field and type. Calling this twice
            // with 0 and then 2 decimals keeps only the 2-decimal item.
            AddSummary(TotalSummary, _fieldName, _type, NumberRules.GridDisplayFormat(_decimalPlaces, true));
            View.ShowTotalSummary = true;
        }

        /// <summary>묶음 행에 보이는 열 합.</summary>
        public void AddGroupSummary(string _fieldName, int _decimalPlaces)
        {
            AddSummary(GroupSummary, _fieldName, SummaryItemType.Sum, NumberRules.GridDisplayFormat(_decimalPlaces, true));
        }

        private static void AddSummary(IList<GridSummaryItem> _list, string _fieldName, SummaryItemType _type, string _format)
        {
            // The matches are copied with ToList before removal, because removing from the list
            // while still enumerating Where over it would throw.
            foreach (GridSummaryItem old in _list.Where(i => i.FieldName == _fieldName && i.SummaryType == _type).ToList())
                _list.Remove(old);
            _list.Add(new GridSummaryItem { FieldName = _fieldName, SummaryType = _type, DisplayFormat = _format });
        }

        /// <summary>정렬된 표에 _groupFields 묶음마다 소계 행을 넣는다(SubTotalRows.AddMulti).</summary>
        public void AddSubTotalRowMutliIndicate(DataTable _dt, string[] _groupFields, string[] _sumFields, string _label, string _labelField,
            string _extraField1, object _extraValue1, bool _isCountInLabel, string _extraField2, object _extraValue2,
            string _extraField3, object _extraValue3, bool _isSkipSingleRowGroup, string[] _copyFields)
        {
            // Hands the grid's inserted-row set to SubTotalRows along with the caller's table; the
            // grid itself only forwards.
            SubTotalRows.AddMulti(_dt, m_summaryRows, _groupFields, _sumFields, _label, _labelField, _extraField1, _extraValue1,
                _isCountInLabel, _extraField2, _extraValue2, _extraField3, _extraValue3, _isSkipSingleRowGroup, _copyFields);
        }

        /// <summary>정렬된 표에 _groupField 묶음마다 소계 행을 넣는다(SubTotalRows.AddSingle).</summary>
        public void AddSubTotalRowSingleIndicate(DataTable _dt, string _groupField, string[] _sumFields, string _label, string _labelField, bool _isKeepGroupValue)
        {
            SubTotalRows.AddSingle(_dt, m_summaryRows, _groupField, _sumFields, _label, _labelField, _isKeepGroupValue);
        }

        /// <summary>표 끝에 합계 행을 붙인다(SubTotalRows.AddGrand).</summary>
        public void AddGrandTotalSummaryRow(DataTable _dt, string _labelField, string[] _sumFields, string _label)
        {
            SubTotalRows.AddGrand(_dt, m_summaryRows, _labelField, _sumFields, _label);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // 열을 선언하지 않은 그리드는 자료의 열을 보인다(열을 선언한 그리드는 그대로).
            if (Columns.Count == 0 && AutoGenerateColumns == AutoGenerateColumnsMode.None)
                AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // 새 자료가 오면 예전 표의 소계 행 기록은 버린다.
            if (e.Property == ItemsSourceProperty)
                m_summaryRows.Clear();
            // Moves the ShownEditor handler from the old view to the new one, so a replaced view
            // stops clearing the flag and the new view starts.
            if (e.Property == ViewProperty)
            {
                var oldView = e.OldValue as DataViewBase;
                var newView = e.NewValue as DataViewBase;
                if (oldView != null) oldView.ShownEditor -= OnViewShownEditor;
                if (newView != null) newView.ShownEditor += OnViewShownEditor;
            }
        }

        private void OnViewShownEditor(object sender, EditorEventArgs e)
        {
            isCellValueChangedNotEvent = false;
        }

        // ------------------------------------------------------------ 행/칸

        /// <summary>초점 칸(초점 행, 현재 열)의 값. 열이 없으면 null.</summary>
        public object GetFocusedValue()
        {
            if (CurrentColumn == null)
                return null;
            return GetCellValue(View.FocusedRowHandle, CurrentColumn);
        }

        public string GetFocusedRowCellDisplayText(string _fieldName)
        {
            return GetCellDisplayText(View.FocusedRowHandle, _fieldName);
        }

        public string GetCellDisplayTextByListIndex(int _listIndex, string _fieldName)
        {
            return GetCellDisplayText(GetRowHandleByListIndex(_listIndex), _fieldName);
        }

        /// <summary>칸의 보이는 글자. 그 이름의 열이 없으면 값의 글자.</summary>
        private string GetCellDisplayText(int _rowHandle, string _fieldName)
        {
            // Only the FieldName indexer is used here, unlike FindColumn. When there is no column,
            // null or DBNull gives empty text and any other value gives its ToString.
            GridColumn column = Columns[_fieldName];
            if (column != null)
                return GetCellDisplayText(_rowHandle, column);
            object value = GetCellValue(_rowHandle, _fieldName);
            return value == null || value is DBNull ? string.Empty : value.ToString();
        }

        /// <summary>보이는 순서로 첫 번째, _isTabStop이 true인 열. 없으면 null.</summary>
        public GridColumn GetFirstTabColumn(IsTabStopColumnDelegate _isTabStop)
        {
            // Walks visible columns in display order and calls _isTabStop until one returns true.
            return View.VisibleColumns.FirstOrDefault(c => _isTabStop(c.FieldName));
        }

        // ------------------------------------------------------------ Enter 입력 흐름

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Recomputed on every key press, so any other key clears it.
            IsEnterKeyPressed = e.Key == Key.Enter || e.Key == Key.Return;
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // A mouse press clears it, so edits started by clicking are not treated as Enter flow.
            IsEnterKeyPressed = false;
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// 열 검사(Validate)에서 찾기를 취소했을 때 부른다: 이번 키 처리가 끝난 뒤 초점을 그 칸(행/열)으로 되돌린다.
        /// </summary>
        public void StayCurrentCell(GridCellValidationEventArgs e)
        {
            int rowHandle = e.RowHandle;
            GridColumn column = e.Column;
            // Input priority defers the refocus until the current key handling, which may move
            // focus onward, has finished. The row handle and column are copied first so the
            // deferred action does not read e later.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                View.FocusedRowHandle = rowHandle;
                // A null column moves only the row and keeps the current column.
                if (column != null)
                    CurrentColumn = column;
            }));
        }

        /// <summary>초점 행이 바뀌면(Ctrl/Shift 없이) 그 행만 선택한다.</summary>
        public void RowChangedSelection(CurrentItemChangedEventArgs e)
        {
            // Does nothing in single-selection mode or when no row gained focus.
            if (SelectionMode == MultiSelectMode.None || e.NewItem == null)
                return;
            // With Ctrl or Shift held, the grid's own extend-selection handling is left alone.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                return;

            // Begin/EndSelection wrap the clear and reselect, so they apply as one selection
            // update.
            BeginSelection();
            UnselectAll();
            SelectItem(View.FocusedRowHandle);
            EndSelection();
        }
    }
}
