/*
 * Shows a searchable grid of customer_offices rows for picking entries, and hands the choice back
 * through the IFindWindow result methods. The constructor builds the database object, the form and
 * grid config stores and the search-setup window, and passes them to FindWindowHelper, which does
 * the querying, row refreshes and selection. Loading registers the searchable fields. Once content
 * is rendered, a first query runs and the helper's result decides whether to close, select at
 * once, open the add dialog or wait. Adding and editing go through CustomerOfficesSaveWindow and
 * then refresh only the affected row.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using MjWpfControls;

namespace Fenvonix
{
    /// <summary>
    /// CustomerOfficesFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerOfficesFindWindow : Window, BaseClasses.IFindWindow
    {
        /// <summary>
        /// Call options from the caller. IsShowHiddenData defaults to false, so hidden rows are
        /// filtered out unless the caller sets it.
        /// </summary>
        public class Params : BaseClasses.FindWindowParamsBase
        {          
            // 숨김 데이터도 표시 여부
            public bool IsShowHiddenData { get; set; }
            public Params(string _findText = "") : base(_findText)
            {
            }
        }

        private Params              m_parms;
        private BaseClasses.FindWindowHelper m_helper;
        private MjWpfForms.FindSetupWindow m_FindSetupWindow;
        private DbObject.CustomerOfficesTable m_dbObject;
        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;
        
        public CustomerOfficesFindWindow(object _parms)
        {
            this.InitializeComponent();

            // Any argument that isn't a Params, null included, falls back to default Params with
            // an empty search text.
            if ( _parms == null || (_parms is Params) == false )
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }

            string className = this.GetType().Name;
            m_dbObject = new DbObject.CustomerOfficesTable(GVar.Db);
            // The grid config and the search-setup config are keyed off the form config's ID, so
            // all three stay tied to this window's class name.
            m_cfgForm = GMod.GetUserConfig(className, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new MjWpfForms.FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
            m_helper = new BaseClasses.FindWindowHelper(this, this.dataGrid1, "사업장", m_dbObject, m_FindSetupWindow, m_cfgForm);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }
            
            this.searchLimitBox.Setting(m_cfgForm);

            // 폼 초기화
            InitSpread();

            // 검색설정대화상자 필드 설정
            m_FindSetupWindow.AddN("a.code", "코드");
            // Fields are registered before LoadRecentSetting, so the stored setup can be matched
            // against them.
            m_FindSetupWindow.AddA("a.comp_name", "상호명", MjWpfForms.FindSetupWindow.OperatorType.MATCH, true);
            m_FindSetupWindow.AddA("a.ceo_name", "대표자명", MjWpfForms.FindSetupWindow.OperatorType.MATCH, true);
            m_FindSetupWindow.LoadRecentSetting();
            // The setup window is owned by this one, and Window_Closing closes it explicitly.
            m_FindSetupWindow.Owner = this;

            // Prefills the search box with the caller's text, which the first query in
            // Window_ContentRendered then uses.
            this.txtFind.Text = m_parms.FindText;
        }
        // 그리드 초기화
        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NO_CHECKBOX, MjDataGrid.CustomSummaryType.NO_SUMMARY);
            this.cmbColDataCreator.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // IsAllowMultiSelect from the base params picks the grid mode, which is set here
            // before the first query fills the grid.
            if (m_parms.IsAllowMultiSelect)
            {
                m_helper.InitMultiSelectGrid();
            }
            else
            {
                m_helper.InitOneSelectGrid();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 자료검색
            this.RefreshSheet(true);

            // The first query has already run with _isFirstQuery true, and the helper's result now
            // decides what happens next.
            switch (m_helper.FormShownCommon(m_parms))
            {
                case BaseClasses.FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    break;
                case BaseClasses.FindWindowHelper.FindResult.SELECTED:
                    this.DataSelect();
                    break;
                // The window closes whether or not a new row was saved. A saved row is selected
                // first, so it becomes the result.
                case BaseClasses.FindWindowHelper.FindResult.SHOW_ADDNEW:
                    if (this.DataAdd() == true)
                    {
                        this.DataSelect();
                    }
                    this.Close();
                    break;
                default:
                    // The cursor goes to the search box only when the option is on and position 0
                    // is chosen, as set in CustomerOfficesFindOptionWindow. Both values are read
                    // again on every render, and a stored value that doesn't parse as a Boolean
                    // makes bool.Parse throw.
                    if ( bool.Parse(m_cfgForm.GetValue("기본커서사용여부", false.ToString())) && GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0)
                    {
                        this.txtFind.Focus();
                    }
                    break;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The setup window is closed here before the common closing step and the grid layout
            // save.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Each shortcut acts only without modifiers and goes through PerformClick, so
                    // it follows the same handler as clicking the button.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(this.btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(this.btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(this.btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            this.DataSelect();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            this.DataAdd();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            this.DataEdit(dataGrid1.View.FocusedRowHandle);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left double click selects, and other buttons are ignored.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }

            //자료를 선택한다.
            Modules.ControlsUtil.PerformClick(this.btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) // 엔터
            {
                //자료를 선택한다.
                e.Handled = true;
                // Enter is marked handled before the click, so the grid doesn't act on the key
                // itself.
                Modules.ControlsUtil.PerformClick(this.btnSelect);
            }
        }

        // 돋보기 위치나 기본커서에서 엔터로 자료 검색 가능
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Modules.ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
            }
        }

        private string GetSqlSelect()
        {
            // The same select serves full and single-row queries, so every grid row has the same
            // columns.
            return @"SELECT a.* FROM customer_offices AS a";
        }

        /// <summary>
        /// 자료 검색 조건을 모아서 해당하는 자료를 쿼리한 뒤 합계를 집계하고
        /// 화면의 그리드를 갱신한다.
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            string sqlWhere = string.Empty;
            
            // 숨김 자료 검색 여부
            if (this.m_parms.IsShowHiddenData == false)
            {
                // Conditions start with AND. With IsShowHiddenData false the clause is " AND
                // a.hidden = 0", and otherwise sqlWhere stays empty.
                sqlWhere += " AND a.hidden = 0";
            }
            // The ignore-space option is read on every query, so a change in the option window
            // applies at the next search without reapplying anything.
            bool bCheckSpace = bool.Parse(m_cfgForm.GetValue("검색시공백무시", "False"));
            m_helper.RefreshSheetCommon(GetSqlSelect(), sqlWhere, txtFind.Text, searchLimitBox, _isFirstQuery, _isIgnoreSpace: bCheckSpace);
        }

        /// <summary>
        /// 사업장테이블에서 하나의 행을 읽어 그리드를 건드리지 않고 직접 그리드 행을 갱신한다.
        /// 한 행을 읽어 바로 업데이트하므로 빠르게 갱신할 수 있다.
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_savemode"></param>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // The save mode tells the helper whether the row was just added or edited.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode);
        }

        /// <summary>
        /// 자료선택 버튼을 눌렀을 때
        /// </summary>
        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        /// <summary>
        /// 사업장을 신규로 만든다.
        /// </summary>
        private bool DataAdd()
        {
            CustomerOfficesSaveWindow win = new CustomerOfficesSaveWindow(SaveMode.ADDNEW);
            win.Owner = this;
            // The search text becomes the default text of the new entry.
            win.AddNewDefaultText = this.txtFind.Text;

            // ShowDialog returns a nullable bool, and only a true result goes on to refresh the
            // row.
            if ((bool)win.ShowDialog() == false)
            {
                return false;
            }

            string _code = win.Code;

            // 그리드 갱신
            this.RefreshSheetRow(_code, SaveMode.ADDNEW);
            return true;
        }

        /// <summary>
        /// 사업장을 편집한다
        /// </summary>
        /// <param name="_rowHandle"></param>
        private bool DataEdit(int _rowHandle)
        { 
            // A null key means no row is focused, so editing stops with a message.
            string _code = m_helper.GetRowKey(_rowHandle);
            if (_code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }
            CustomerOfficesSaveWindow win = new CustomerOfficesSaveWindow(SaveMode.EDIT) {Owner = this, Code = _code};

            if ((bool)win.ShowDialog() == false)
            {
                return false;
            }
            
            // 그리드 갱신
            this.RefreshSheetRow(_code, SaveMode.EDIT);
            return true;
        }

        /// <summary>
        /// 화면 닫기 전 선택한 자료를 리턴한다.
        /// </summary>
        /// <returns>테이블 데이터로우</returns>
        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable()
        {
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        void visibleSetOfOfflineMode()
        {
            btnAdd.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
        }

        // 옵션
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            var win = new CustomerOfficesFindOptionWindow(m_cfgForm);
            win.Owner = this;
            if ( (bool)win.ShowDialog() == false ) { return; }

            // Only the search limit box is reapplied after a save, because the other options are
            // read from m_cfgForm when they are used.
            this.searchLimitBox.Setting(m_cfgForm);
        }
    }
}
