/*
 * Code-keyed categories (the depart table) are listed, searched, added, edited and deleted in a
 * grid, filtered by office and by the search-setup window's fields. Loaded sets up the controls,
 * ContentRendered checks view rights, fetches the total row count and runs the first query. Edits
 * happen in DepartSaveWindow, and each saved code is merged back into the cached DataTable by
 * re-reading that single row. Totals shown are the cached m_countAll, adjusted locally on add or
 * delete, beside the current result count. Any change sets m_isModified, which closing turns into
 * a true DialogResult.
 */
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

using CmAuth = Fenvonix.DbObject.AuthorityType;
using CmDepartTable = Fenvonix.DbObject.DepartTable;
using CmOfficesTable = Fenvonix.DbObject.OfficesTable;
using CmControlsUtil = Fenvonix.Modules.ControlsUtil;
using CmFillComboBoxUtil = Fenvonix.Modules.FillComboBoxUtil;

using static ZalneVia.MsgBox;

namespace Fenvonix
{
    /// <summary>
    /// 거래처분류 관리 윈도우
    /// </summary>
    public partial class DepartManageWindow : Window
    {
        /// <summary>
        /// Supplies the table name and key field used for the total count, the save window and row
        /// lookups, and performs deletes.
        /// </summary>
        CmDepartTable m_dbObject;
        /// <summary>
        /// Current query result bound to the grid; it is replaced on every query and patched in
        /// place after add, edit or delete.
        /// </summary>
        DataTable m_dtTable = null;

        IConfigManager m_cfgForm; // 폼 설정 객체
        IConfigManager m_cfgGrid; // 그리드 설정 객체 
        FindSetupWindow m_FindSetupWindow = null; // [검색설정]창

        /// <summary>
        /// Set after any successful add, edit or delete so closing can report a change to the
        /// caller.
        /// </summary>
        bool m_isModified = false;

        /// <summary>
        /// Total rows in the table, -1 until ContentRendered counts them; kept in step locally
        /// rather than recounted.
        /// </summary>
        int m_countAll = -1;

        public DepartManageWindow() : this(-1)
        {

        }

        /// <summary>
        /// Office to preselect in the combo; -1 keeps the login user's office chosen by the fill.
        /// </summary>
        int ocode = -1;

        public DepartManageWindow(int _ocode)
        {
            InitializeComponent();

            m_dbObject = new CmDepartTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The search-setup window is created once and reused, saving its settings under the
            // form's config ID plus "_FindSetup".
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            ocode = _ocode;
        }
        
        #region PreviewKeyDown
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // A modified key such as Shift+F2 leaves the event unhandled, so only the bare
                    // function key acts.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnAdd);
                    e.Handled = true;
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnEdit);
                    e.Handled = true;
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnDel);
                    e.Handled = true;
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    CmControlsUtil.PerformClick(btnExcel);
                    e.Handled = true;
                    break;
            }
        }

        #endregion

        #region Event Handler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed common load or setup closes the window before any query runs.
            if (InitControls() == false)
            {
                Close();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Rights are checked here rather than in Loaded, so a refused user sees the window
            // close after it first renders.
            if (GVar.Auth.CheckAuth(GetType().Name, CmAuth.VIEW_OR_USE, false, true, true) == false)
            {
                Close();
                return;
            }

            // 등록된 전체 자료수
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);

            // The initial query goes through the button so it follows the same path as F5 and
            // Enter.
            Fenvonix.Modules.ControlsUtil.PerformClick(btnQuery);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
            // The reused search-setup window is closed explicitly since it lives as long as this
            // one.
            m_FindSetupWindow.Close();

            if (m_isModified == true)
            {
                DialogResult = true;
            }
        }

        // [Query] 버튼 클릭
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (GVar.Auth.CheckAuth(this.GetType().Name, CmAuth.INPUT, false, true, true) == false) return;

            DataAdd();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (GVar.Auth.CheckAuth(this.GetType().Name, CmAuth.EDIT, false, true, true) == false) return;

            DataEdit();
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (GVar.Auth.CheckAuth(this.GetType().Name, CmAuth.DEL, false, true, true) == false) return;

            DataDelete();
        }

        // [Print] 버튼 클릭
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is governed by a separate global permission key, not by this window's own
            // rights.
            if (GVar.Auth.GetValue("(GV)PrintYn", CmAuth.VIEW_OR_USE, false, true) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            // The header carries the window title and the login user's office name; pages print in
            // landscape.
            var poption = new MjDataGridPrintContent
            {
                Header = { Title = Title, LeftText = "사업장: " + GVar.LoginUser.OfficeName },
                IsLandscape = true
            };
            // Print Preview 활성화 여부
            dataGrid1.PrintDialog(poption, false);
        }

        // [Excel] 버튼 클릭
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CmControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        // [검색설정] 버튼
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        // 자료수 표시
        private void RefreshDataCount()
        {
            // "#,##0" groups thousands, so 1234 shows as "1,234".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        // Row Double Click : [수정] 버튼 클릭 동일
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            CmControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the grid opens the focused row for editing instead of moving to the next
            // row.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                CmControlsUtil.PerformClick(btnEdit);
            }
        }
        #endregion                

        #region 사용자 사정의
        // [사용자 사정의][초기화] 컨트롤 표시값 설정.
        private bool InitControls()
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                return false;
            }
                        
            // 사업장 분류항목을 표시한 사람만 사업장 변경
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // The two branches differ only in the argument passed to the office list, chosen
                // by the offices-director setting; both preselect the login office.
                CmFillComboBoxUtil.Fill(cmbOfficeCategory, CmOfficesTable.GetFillComboBoxData(false, 1),
                    CmFillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }
            else
            {
                CmFillComboBoxUtil.Fill(cmbOfficeCategory, CmOfficesTable.GetFillComboBoxData(false, 0), 
                    CmFillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }
            
            // A caller-supplied office overrides the default picked by the fill.
            if (ocode != -1)
                cmbOfficeCategory.SelectedValue = ocode;

            if (GVar.LoginUser.IsAdmin == true)
            {
                // Only admins get the combo enabled here; for others it keeps whatever state the
                // markup gives it.
                cmbOfficeCategory.IsEnabled = true;
            }

            // [검색설정]창 초기화
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.LIKE_RRB_N);
            // Field names carry the "a." prefix because the search SQL is inserted inside the
            // subquery where the depart table is aliased a.
            m_FindSetupWindow.AddA("a.name", "분류명");
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE_LRB_A, false);            
            // Restores the user's last choice of which fields take part in the search.
            m_FindSetupWindow.LoadRecentSetting();

            // Shares this window's owner so the popup stays with the same parent.
            m_FindSetupWindow.Owner = Owner;

            InitSpread();
            
            return true;
        }

        // 데이터 그리드 초기화
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.GRID_VIEW_CROSS_VIEW);
        }


        // 자료 조회
        private void DataQuery()
        {
            // The select leaves its subquery open, so the WHERE text must be appended before
            // GetSqlGroup closes it.
            var sql = GetSqlSelect();

            string where;
            where = " where 1=1 ";
           
            // 검색어            
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0) // 검색어가 있으면
            {
                where += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";
            }


            // Only a positive office code filters; for example value 3 adds " AND a.ocode = 3",
            // while 0 or less lists all offices.
            if (int.Parse(cmbOfficeCategory.SelectedValue.ToString()) > 0)
            {
                where += $" AND a.ocode = {cmbOfficeCategory.SelectedValue}";
            }
            
            sql += where;
            sql += GetSqlGroup();
            
            // 정렬
            sql += " ORDER BY a.code ";

            // 조회 실행
            if (m_dtTable != null) m_dtTable.Dispose();
            // The old table is disposed first because the grid is rebound to the new one.
            m_dtTable = GVar.Db.GetDataTable(sql);            
            // Keys the table on code, the value later row refreshes and deletes pass to find their
            // row.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            // DataGrid
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();

            // 검색 결과가 없을 때
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                // The empty-result notice appears only for searches, not for an unfiltered empty
                // table.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
            // 검색 결과가 있으면 dataGrid1으로 포커스
            if (m_dtTable.Rows.Count > 0)
            {
                dataGrid1.View.Focus();
            }
        }

        private string GetSqlSelect()
        {
            string strSqlSelect = string.Empty;
            // The outer select picks from a subquery that joins employees twice to get creator and
            // updater names, which the outer list leaves out.
            strSqlSelect = " SELECT code, name, ocode, remarks, data_created, data_creator, data_updated ";
            strSqlSelect += " FROM ";
            strSqlSelect += " (select a.code, a.name, a.ocode, a.remarks, a.data_created, a.data_creator, a.data_updated, a.data_updater, ";
            strSqlSelect += " b.name as data_creator_name, c.name as data_updater_name from ";
            // With the offices-director setting, an extra opening parenthesis balances the closing
            // one after the office_x_office join, which limits rows to sub-offices of the login
            // office.
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                strSqlSelect += " (";
            }
            strSqlSelect += " ((depart AS a ";
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                strSqlSelect += $" INNER JOIN office_x_office ox ON (a.ocode = ox.sub_ocode AND ox.ocode = {GVar.LoginUser.OfficeCode}))";
            }
            strSqlSelect += " left join employees AS b on a.data_creator = b.code) ";
            strSqlSelect += " left join employees AS c on a.data_updater = c.code) ";

            return strSqlSelect;
        }

        private string GetSqlGroup()
        {
            // Closes the subquery opened by GetSqlSelect and groups on every selected column.
            string strSqlGroup = " ) as a " +
                " GROUP BY " +
                " code, ocode, name, remarks, data_created, data_creator, data_updated";

            return strSqlGroup;
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // The filter sits inside the subquery, where a is the depart table; the code goes into
            // the SQL unquoted.
            string sql = $"{GetSqlSelect()} WHERE a.code = {_code}"; // 단일건이면서 group by SQL이 안 올 수있기 때문에 여기서 직접 처리
            sql = sql + GetSqlGroup();
            var rowNew = GVar.Db.GetDataRow(sql);
            // If the saved row is not found, the cached table and counts stay as they are.
            if (rowNew == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // ImportRow appends at the end, so the new row is selected by the last list
                    // index and the total grows by one.
                    m_dtTable.ImportRow(rowNew);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    // For an edit the cached row is overwritten in place instead of appending a
                    // copy.
                    GVar.Db.DataRowOverwrite(rowNew, m_dtTable);
                    break;
            }
        }

        private string GetRowKey(int _rowHandle)
        {
            // 주의) TableView와 CardView를 동시에 사용할 경우, DataView 테이블에서 KeyValue를 가지고 있지 않는 경우
            // 테이블 컬럼을 끝에 추가하거나 변경해야 함.
            if (_rowHandle < 0) return null;
            var drv = dataGrid1.GetRow(_rowHandle) as DataRowView;
            return drv.Row[m_dbObject.KeyField].ToString();
        }

        private void DataAdd()
        {
            // The combo value is cast straight to int and passed so the new entry defaults to the
            // filtered office.
            var wnd = new DepartSaveWindow(SaveMode.ADDNEW, m_dbObject.TableName, (int)cmbOfficeCategory.SelectedValue)
            {
                Owner = this,
                CallerHandler = SaveWindowHandler
            };

            var result = wnd.ShowDialog();
            // A cancelled or closed dialog (false or null) changes nothing.
            if (result == null || result == false) return;

            var code = wnd.Code;
            RefreshSheetRow(code, SaveMode.ADDNEW);
            m_isModified = true;
        }

        private void DataEdit()
        {
            var code = GetRowKey(dataGrid1.View.FocusedRowHandle);

            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // Code "0" is a built-in entry and cannot be edited.
            if (code.Equals("0") == true)
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            var wnd = new DepartSaveWindow(SaveMode.EDIT, m_dbObject.TableName, (int)cmbOfficeCategory.SelectedValue) {Owner = this, Code = code};
            var result = wnd.ShowDialog();
            if (result == null || result == false) return;

            RefreshSheetRow(code, SaveMode.EDIT);
            m_isModified = true;
        }

        private void DataDelete()
        {
            var code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            if (MsgBox.ShowYesNo(this, "선택된 자료를 정말로 삭제하시겠습니까?", "거래처 분류 삭제") == MessageBoxResult.No) return;

            // If the database delete reports failure, the cached table and counts are left
            // untouched.
            if (m_dbObject.DeleteRow(code) == false) return;

            FloatMsg.Show("자료가 삭제되었습니다.", Owner);

            // The row is removed from the cached table by code rather than re-querying, and the
            // total drops by one.
            GVar.Db.DataRowDelete(m_dtTable, code);
            dataGrid1.View.Focus();
            m_countAll--;
            RefreshDataCount();

            m_isModified = true;
        }

        // 입력창에서 호출되는 콜백함수
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Passed to the add dialog as CallerHandler; it merges each code reported by the
            // dialog as a new row and marks the window modified.
            RefreshSheetRow(_code, SaveMode.ADDNEW);
            m_isModified = true;
        }        

        private void cmbOfficeCategory_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A selection that deselects nothing, such as the first one, does not trigger a query.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
        }
        #endregion
    }
}
