/*
 * Shows cashbook accounts in a read-only grid so the user can pick one or several and hand them
 * back to the caller. The constructor builds the table object, the form and grid settings, the
 * search-condition window and a FindWindowHelper; the helper does the shared querying, selecting
 * and result work. This class supplies the SQL, the filter and sort order, a computed column and
 * the add and edit dialogs. On load the grid is set up for single or multi selection. Once content
 * is rendered, the first query runs and the helper decides whether to close, select or open
 * add-new at once.
 */
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using System;
using System.Configuration;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.UserControls;
using Fenvonix.Modules;


namespace Fenvonix
{
    /// <summary>
    /// CashBookAccountsFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CashBookAccountsFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Caller options for the window. A constructor argument of any other type is replaced with
        /// defaults.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            /// <summary>숨김 데이터 표시 여부</summary>
            public bool IsShowHiddenData { get; set; }

            public int Section { get; set; }

            public Params(string _findText = "") : base(_findText)
            {
                // -1 means no single section is requested, so RefreshSheet limits the list to
                // sections below 2.
                Section = -1;
            }
        }

        //----------------------------------------------------------
        // 멤버 변수들
        // _helper는 Find창에서 동일하게 사용되는 멤버를 묶어 놓은 것 입니다.

        Params                  m_parms;
        FindWindowHelper        m_helper;

        /// <summary>FindSetup창</summary>
        MjWpfForms.FindSetupWindow  m_FindSetupWindow;

        // DBObject
        /// <summary>DB오브젝트(경비 계정)</summary>
        CashBookAccountsTable m_dbObject;
        /// <summary>폼 환경설정</summary>
        IConfigManager  m_cfgForm;
        /// <summary>그리드 환경설정</summary>
        IConfigManager  m_cfgGrid;

        public CashBookAccountsFindWindow(object _parms)
        {
            InitializeComponent();
            // Null or a non-Params argument is not rejected; the window falls back to default
            // options.
            if (_parms == null || !(_parms is Params))
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }

            //---------------------------------------
            // 본 윈도우 초기화
            string formName = this.GetType().Name;

            m_dbObject = new CashBookAccountsTable(GVar.Db);

            // Config 초기화
            m_cfgForm = GMod.GetUserConfig(formName);
            // The grid settings are keyed by the form settings' ID, so m_cfgForm must be loaded
            // first.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The search-condition window keeps its own settings under the form ID plus
            // "_FindSetup".
            m_FindSetupWindow = new MjWpfForms.FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
            // "a" matches the table alias in GetSqlSelect. AddLocalColumns is handed over so the
            // helper can add the computed column to the tables it loads.
            m_helper = new FindWindowHelper(this, dataGrid1, "경비 계정", m_dbObject, m_FindSetupWindow, m_cfgForm, "a", AddLocalColumns);
        }

        //----------------------------------------------------------
        // 윈도우의 폼이벤트

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes and returns before any control is
            // set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close(); return;
            }
            searchLimitBox.Setting(m_cfgForm);

            // 그리드 초기화
            InitSpread();

            // Field names use the "a." alias of GetSqlSelect: code is matched exactly and name
            // with LIKE.
            m_FindSetupWindow.AddN("a.code", "계정코드", MjWpfForms.FindSetupWindow.OperatorType.EQUAL_TO);
            m_FindSetupWindow.AddA("a.name", "계정명", MjWpfForms.FindSetupWindow.OperatorType.LIKE);

            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;

            // Only the caller's search text is placed here; the first query runs later in
            // Window_ContentRendered.
            txtFind.Text = m_parms.FindText;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READONLY, MjDataGrid.CustomSummaryType.SUM);

            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Saved before grouping changes, so single-select mode can put the section column back
            // at its old position after ungrouping.
            int idxSectionName = col_section_name.VisibleIndex;

            // Batches the grouping and selector changes into one grid update, closed by
            // EndDataUpdate.
            dataGrid1.BeginDataUpdate();

            if (m_parms.IsAllowMultiSelect == true)     // 다중 선택 모드일 때
            {
                m_helper.InitMultiSelectGrid();

                // In multi-select mode rows are grouped by section name, and a checkbox column is
                // used for picking.
                col_section_name.GroupIndex = 0;
                dataview.ShowCheckBoxSelectorColumn = true;
                dataview.RetainSelectionOnClickOutsideCheckBoxSelector = false;
                dataview.ShowFocusedRectangle = true;
                dataview.CheckBoxSelectorColumnWidth = 30;
            }
            else
            {
                m_helper.InitOneSelectGrid();
                col_section_name.GroupIndex = -1;
                col_section_name.VisibleIndex = idxSectionName;
                dataview.ShowCheckBoxSelectorColumn = false;
                dataview.RetainSelectionOnClickOutsideCheckBoxSelector = true;
                dataview.ShowFocusedRectangle = false;
                dataview.CheckBoxSelectorColumnWidth = 0;
            }

            dataGrid1.EndDataUpdate();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 그리드에 내용을 채운다
            RefreshSheet(true);

            // 찾기창을 닫을지, 그냥 둘지 판정해서 리턴해준다.
            var ret = m_helper.FormShownCommon(m_parms);
            // Any other helper result leaves the window open for the user to search.
            switch (ret)
            {
                case FindWindowHelper.FindResult.CLOSE:
                    Close();
                    break;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    break;
                // Opens the add dialog at once; if a new account is saved it is selected, and the
                // window closes either way.
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    if(DataAdd() == true)
                        DataSelect();
                    Close();
                    break;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 끝내기 전에, 환경설정 값들을 저장
            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Shortcuts only act with no modifier keys; with a modifier the key passes
                    // through unhandled.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnAdd);
                    e.Handled = true;
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnEdit);
                    e.Handled = true;
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                    break;
            }
        }

        //-------------------------------------------------
        // Event기본

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }


        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // 현재 행 찾기
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        //--------------------------------------------------------
        // 폼이벤트

        //-------------------------
        // 그리드 이벤트

        /// <summary>
        /// 데이터 그리드에서 행 DoubleClick을 처리
        /// </summary>
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // 왼쪽 버튼이 아니면 빠져나감
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Goes through the Select button so a double-click follows the same path as clicking
            // it.
            ControlsUtil.PerformClick(btnSelect);
        }

        /// <summary>
        /// DetailGrid에서 키 입력 시, 역할 처리.
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter picks the current row and is marked handled so the grid does not also process
            // the key.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnSelect);
                return;
            }
        }

        //-------------------
        // 기타 컨트롤

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        //--------------------------------------------------------
        // 폼 함수

        private string GetSqlSelect()
        {
            StringBuilder sb = new StringBuilder();
            // Only the base query is built here; conditions, search text and sort order are added
            // by RefreshSheetCommon.
            sb.Append("SELECT a.* FROM cashbook_accounts AS a");

            return sb.ToString();
        }


        /// <summary>
        /// SpreadSheet를 갱신
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            //----------------------------------------------
            string strWhere = string.Empty;

            // With Section = 1 the condition is " AND a.`section` = 1"; with the default -1 only
            // sections 0 and 1 are listed.
            if(m_parms.Section >= 0)
            {
                strWhere += " AND a.`section` = " + m_parms.Section.ToString();
            }
            else
            {
                strWhere += " AND a.`section` < 2";
            }

            // Hidden accounts are left out unless the caller asked for them.
            if (m_parms.IsShowHiddenData == false)
                strWhere += " AND a.hidden = 0";

            //-----------------------------------------
            string strOrderBy = "a.`section` DESC, a.code";

            // Sorting by section descending lists section 1 accounts before section 0, each
            // ordered by code.
            m_helper.RefreshSheetCommon(GetSqlSelect(), strWhere, txtFind.Text, searchLimitBox, _isFirstQuery, strOrderBy, false);

            //------------------------
            // post-job
            //  다중선택시 : 그룹을 열어놓는다.
            
            if (m_parms.IsAllowMultiSelect == true)
            {
                // With groups expanded, the first visible rows can be group headers. The loop
                // focuses the first real data row: for example, if index 0 is a section header and
                // index 1 an account, index 1 is focused. If no data row exists, focus is set to
                // -1.
                dataGrid1.ExpandAllGroups();

                if (dataGrid1.VisibleRowCount > 0)
                {
                    int tempRowHandle = -1;
                    int vr_cnt = dataGrid1.VisibleRowCount;
                    for (int i = 0; i < vr_cnt; i++)
                    {
                        int rh = dataGrid1.GetRowHandleByVisibleIndex(i);
                        if (dataGrid1.IsGroupRowHandle(rh) == false)
                        {
                            tempRowHandle = rh;
                            break;
                        }
                    }

                    dataview.FocusedRowHandle = tempRowHandle;
                }
            }
        }

        /// <summary>
        /// 특정 Row를 갱신.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads only the row with this code after an add or edit, instead of re-running the
            // whole query.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode, "");
        }

        void AddLocalColumns(DataTable _dtTable)
        {
            // Expression column computed by the DataTable: section 0 gives '수입' and any other
            // value gives '지출'. The section column shows and groups by this text.
            _dtTable.Columns.Add("section_name", typeof(string), "IIF(section=0, '수입', '지출')");
        }

        /// <summary>
        /// 선택 버튼을 누름
        /// </summary>
        /// <returns></returns>
        private bool DataSelect()
        {
            // 다중선택 모드가 아닌 경우, 부모의 DataSelect 호출
            if (m_parms.IsAllowMultiSelect == false)
            {
                // Single selection is handled entirely by the helper.
                return m_helper.DataSelectCommon();
            }

            dataGrid1.View.GetSelectedRowHandles();

            // 다중선택
            if (dataGrid1.SelectedItems.Count == 0)
            {
                // If no row is checked, the focused row is used instead. A negative handle means
                // nothing usable is focused, so a message is shown.
                if (dataGrid1.View.FocusedRowHandle < 0)
                {
                    MessageBox.Show(Properties.Resources.MSG_NOT_SELECT);
                    return false;
                }
                else
                {
                    dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
                }
            }

            //----------------------------
            // 선택한 행들의 항목으로 DataTable을 만들어 cb로 넘겨준다.
            m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
            // The result table copies the loaded table's schema, then imports each selected row
            // looked up by its key. Rows.Find needs m_dtTable to have a primary key.
            foreach (DataRowView row in dataGrid1.SelectedItems)
            {
                string kf = row.Row[m_dbObject.KeyField].ToString();
                m_helper.SelectedDataTable.ImportRow(m_helper.m_dtTable.Rows.Find(kf));
            }

            // Setting DialogResult tells a ShowDialog caller that rows were chosen before the
            // window closes.
            DialogResult = true;
            Close();

            return true;
        }

        /// <summary>
        /// 새로 추가 버튼을 누름
        /// </summary>
        /// <returns></returns>
        private bool DataAdd()
        {
            CashBookAccountsSaveWindow winResource = new CashBookAccountsSaveWindow(SaveMode.ADDNEW);
            winResource.Owner = this;
            // The typed search text is passed to the new account as its default text.
            winResource.AddNewDefaultText = txtFind.Text;       // 찾기창에 입력된 text를 새로 추가할 계정에 전이시키기
            var result = winResource.ShowDialog();

            // ShowDialog returns a nullable bool; both null and false count as cancelled.
            if (result == null || result == false)
            {
                return false;
            }

            // The code of the saved account is used to pull just that row into the grid.
            string new_code = winResource.Code;
            RefreshSheetRow(new_code, SaveMode.ADDNEW);

            return true;

        }

        private bool DataEdit(int _rowHandle)
        {
            // 현재 행 찾기
            string keyValue = m_helper.GetRowKey(_rowHandle);

            // A null key means the handle did not point to a data row.
            if (keyValue == null)
            {
                MessageBox.Show(Properties.Resources.MSG_EDIT_SELECT);
                return false;
            }

            // 수정 창 표시
            CashBookAccountsSaveWindow winResource = new CashBookAccountsSaveWindow(SaveMode.EDIT);
            winResource.Owner = this;
            winResource.Code = keyValue;
            var result = winResource.ShowDialog();
            if (result == null || result == false)
            {
                return false;
            }

            // post-job
            RefreshSheetRow(keyValue, SaveMode.EDIT);

            return true;
        }

        //--------------------------------------------------------
        // IFindWindow의 GetResult 류

        public DataRow GetResultRow() { return m_helper.GetResultRowCommon(); }

        /// <summary>
        /// Filled by DataSelect in multi-select mode with the chosen rows.
        /// </summary>
        public DataTable GetResultTable() { return m_helper.SelectedDataTable; }
        public string GetResultCallType() { return m_helper.CallType; }
    }
}
