/*
 * Shows a grid of customers' opening point balances, lets the user filter them by office, hidden
 * state and free-text search, and opens save windows to add or edit balances for one or many
 * selected customers. Window_Loaded fills the combos, grid formats and search fields;
 * Window_ContentRendered checks view rights, counts all rows and runs the first query.
 * btnQuery_Click rebuilds m_dtTable from GetSqlSelect plus a WHERE clause. After a save,
 * RefreshSheetRow and RefreshSheetMutilRow re-read single rows with the same select and overwrite
 * them in m_dtTable, so the grid updates without a full reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MjWpfForms.ZipCode;

using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using System.Data;
using System.Windows.Input;

namespace Fenvonix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<보류 중>")]
    [DesignTimeVisible(false)]
    public partial class CustomersBeginPointManageUC : MdiChildCommon
    {
        #region Members

        /// <summary>
        /// Used here only for its TableName, which feeds the total row count.
        /// </summary>
        private PointEditTable m_dbObject;
        /// <summary>
        /// Grid data source; replaced and disposed on every query, and patched row by row after
        /// saves.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Total row count of the table regardless of filters; stays -1 until
        /// Window_ContentRendered loads it.
        /// </summary>
        private int m_countAll = -1;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private FindSetupWindow m_FindSetupWindow;
        #endregion

        #region 생성자

        public CustomersBeginPointManageUC()
        {
            InitializeComponent();
            m_dbObject = new PointEditTable(GVar.Db);
            // The form config is keyed by the class name; the grid config and the search setup
            // config ("<id>_FindSetup") both derive from its ID.
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        #endregion

        #region 이벤트 처리기

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the form closes before any combo or grid setup.
            if (LoadedCommon(m_cfgForm) == false)
            {
                Close();
                return;
            }

            // 콤보 초기화
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // With the office-director add-on only direct offices are listed; either way the
                // login user's office is preselected beneath an ALL top item.
                FillComboBoxUtil.Fill(cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false, (int)OfficesTable.OfficeType.DIRECT_OFFICE), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }
            else
            {
                FillComboBoxUtil.Fill(cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }

            // Admins get the office combo enabled; for other users this code leaves its state as
            // it is.
            if (GVar.LoginUser.IsAdmin)
            {
                cmbOfficeCategory.IsEnabled = true;
            }

            // 데이타 로딩 횟수 제한
            searchLimitBox.Setting(m_cfgForm);

            // 그리드 디자인

            InitSpread();

            // 기능 정의 -----------------------------------
            m_FindSetupWindow.AddA("a.code1", "코드", FindSetupWindow.OperatorType.EQUAL, true);
            // The last argument is true for code, management code, name and alias, and false for
            // the remaining fields.
            m_FindSetupWindow.AddA("a.code2", "관리코드", FindSetupWindow.OperatorType.EQUAL, true);
            m_FindSetupWindow.AddA("a.comp_name", "상호", FindSetupWindow.OperatorType.LIKE, true);
            m_FindSetupWindow.AddA("a.comp_alias", "약칭", FindSetupWindow.OperatorType.LIKE, true);

            m_FindSetupWindow.AddA("a.ceo_name", "대표자명", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.telno", "전화번호", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.hpno", "휴대전화", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.comp_sn", "사업자번호", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.addr_m", "주소", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.addr_d", "번지", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE, false);
            m_FindSetupWindow.AddA("a.memo", "메모", FindSetupWindow.OperatorType.LIKE, false);

            // Runs after all fields are added so the saved selection can be matched against them.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = Owner;

            #region 화면 구성

            // 화면 구성
            if(GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                // The per-office balance checkbox only appears when the office balance add-on is
                // on; its checked state is restored from the form config, defaulting to false.
                dpOfficeCustomerBalanceShow.Visibility = Visibility.Visible;
                chkOfficeCustomerBalanceShow.IsChecked = Boolean.Parse(m_cfgForm.GetValue("기초_포인트_사업장별_거래처_잔액_보기", bool.FalseString));
            }

            #endregion
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);

            // XX_pt(포인트) 항목들
            dataGrid1.SetColumnTypeNumber("begin_pt", GVar.ConfigDB.OptQtyDecNum);
            // Both point columns use the quantity decimal setting from the database config.
            dataGrid1.SetColumnTypeNumber("cur_pt", GVar.ConfigDB.OptQtyDecNum);
        }

        /// <summary>
        /// Permission is checked after rendering; without view rights the form closes before any
        /// data is read.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 보기 권한 체크

            if (GVar.Auth.CheckAuth(GetType().Name, AuthorityType.VIEW_OR_USE) == false)
            {
                Close();
                return;
            }

            // 데이타 조회

            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);
            // Raising the Click event runs the same path as the user pressing the query button.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // The search setup window is owned separately, so it is closed here along with saving
            // the form config and grid layout.
            m_FindSetupWindow.Close();
            ClosingCommon(m_cfgForm);
            
            dataGrid1.MjSaveLayout();        
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Each shortcut fires only with no modifier key held, so combinations like
                    // Ctrl+F5 pass through to other handlers.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the separate print permission, not just view rights on this form.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjDataGridPrintContent printContent = new MjDataGridPrintContent();

            printContent.Header.Title = this.Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;

            printContent.IsLandscape = true;

            dataGrid1.PrintDialog(printContent);
        }
                                                                                          
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            string _sql = GetSqlSelect();

            string _where = string.Empty;

            // 콤보

            // 권한운영사
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                if (chkOfficeCustomerBalanceShow.IsChecked == true)
                {
                    // With per-office balances shown, the office filter applies to the balance
                    // table (b.ocode) instead of the customer's own office (a.ocode); a selected
                    // value of zero or below adds no office filter.
                    if (int.Parse(cmbOfficeCategory.SelectedValue.ToString()) > 0)
                        _where += string.Format(" AND b.ocode = {0}", cmbOfficeCategory.SelectedValue);
                }
                else
                {
                    if (Int32.Parse(cmbOfficeCategory.SelectedValue.ToString()) > 0)
                        _where += string.Format(" AND a.ocode = {0}", cmbOfficeCategory.SelectedValue);
                }
            }
            else
            {
                if (Int32.Parse(cmbOfficeCategory.SelectedValue.ToString()) > 0)
                    _where += string.Format(" AND a.ocode = {0}", cmbOfficeCategory.SelectedValue);
            }

            // 콤보            
            if (cmbHideData.SelectedIndex > 0)
            {
                // Index 0 adds no filter; index 1 filters hidden = 0 and index 2 filters hidden =
                // 1.
                _where += string.Format(" AND a.hidden = {0}", cmbHideData.SelectedIndex - 1);
            }

            // 찾기내용
            if (txtFind.Text != string.Empty && (m_FindSetupWindow.SelCount() > 0))
            {
                // The search text is used only when it is non-empty and at least one search field
                // is selected.
                _where += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";
            }

            // 종류 조건에서 포인트만 보여지도록
            _where += " AND a.biztype <> 0";

            // Every fragment starts with " AND", so Substring(4) drops the first one: " AND
            // a.biztype <> 0" becomes " WHERE a.biztype <> 0".
            if (_where != string.Empty)
                _sql += " WHERE" + _where.Substring(4);

            _sql += " ORDER BY a.code1";

            // 쿼리 로딩 횟수 제한
            if (searchLimitBox.IsChecked)
            {
                // The row limit is applied to the finished SQL, after ORDER BY is appended.
                _sql = GVar.Db.MakeSqlLimit(_sql, searchLimitBox.GetIntValue());
            }

            if (m_dtTable != null)
                m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(_sql);
            // The primary key on code is set right after loading; the row refresh methods later
            // pass single rows to DataRowOverwrite against this table.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");

            // dataGrid1
            dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();

            // The empty-result notice appears only for a text search, not when filters alone
            // return nothing.
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
        }

        /// <summary>
        /// Returns the SELECT and joins without any WHERE, so btnQuery_Click and the row refresh
        /// methods can each append their own conditions.
        /// </summary>
        private string GetSqlSelect()
        {
            string _sql = string.Empty;

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                //권한운영사 전산만 객체변경
                if (cmbOfficeCategory.SelectedIndex > 0)
                {
                    // Office-specific balances are used only when the add-on is on, a specific
                    // office is selected (index above 0) and the checkbox is checked; then
                    // begin_pt comes from the office begin balance and cur_pt from the office
                    // current balance.
                    if (chkOfficeCustomerBalanceShow.IsChecked == true)
                    {
                        //권한운영사별 잔액관리시는 office_x_customer_begin_balance 테이블로 객체변경
                        _sql = " select a.code, a.code1, a.comp_name, a.comp_alias, a.telno, b.begin_pt, oc.cur_pt, a.hidden from customers as a ";
                        _sql += string.Format(" INNER JOIN office_x_customer_begin_balance as b on (a.code = b.ccode AND b.yyyymm = 0 AND b.ocode = {0})", cmbOfficeCategory.SelectedValue);
                        _sql += " INNER JOIN office_x_customer_current_balance as oc on (b.ccode = oc.ccode AND b.ocode = oc.ocode)";
                    }
                    else
                    {
                        _sql = " select a.code, a.code1, a.comp_name, a.comp_alias, a.telno, b.begin_pt, a.cur_pt, a.hidden from customers as a ";
                        // yyyymm = 0 selects the opening row; because this is an inner join,
                        // customers without such a row never appear in the grid.
                        _sql += " inner join customer_begin_balance as b on (a.code = b.ccode and b.yyyymm = 0)";

                    }
                }
                else
                {
                    _sql = " select a.code, a.code1, a.comp_name, a.comp_alias, a.telno, b.begin_pt, a.cur_pt, a.hidden from customers as a ";
                    _sql += " inner join customer_begin_balance as b on (a.code = b.ccode and b.yyyymm = 0)";
                }
            }
            else
            {
                _sql = " select a.code, a.code1, a.comp_name, a.comp_alias, a.telno, b.begin_pt, a.cur_pt, a.hidden from customers as a ";
                _sql += " inner join customer_begin_balance as b on (a.code = b.ccode and b.yyyymm = 0)";
            }

            // 권한운영사
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // Restricts customers to offices listed under the login user's office in
                // office_x_office.
                _sql = _sql + " INNER JOIN office_x_office ox ON (a.ocode = ox.sub_ocode AND ox.ocode = " + GVar.LoginUser.OfficeCode.ToString() + ")";
            }

            return _sql;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid1.SelectedItems.Count > 1)
            {
                // Codes of all selected rows are joined with commas, e.g. "12,15,20", and later
                // split again by RefreshSheetMutilRow.
                string code = string.Join(",", dataGrid1.SelectedItems.Cast<DataRowView>().Select(item => item["code"].ToString()));

                var result = new CustomersBeginPointSaveWindow(SaveMode.ADDNEW)
                {                    
                    Owner = this.Owner,
                     m_Grid = dataGrid1
                }.ShowDialog();

                // Rows are refreshed only when the dialog returns true; on cancel the method
                // returns before UnselectAll, so the selection is kept.
                if (!result.HasValue || !result.GetValueOrDefault()) return;
                RefreshSheetMutilRow(code);
            }
            else
            {
                string code;
                if (this.dataGrid1.SelectedItems.Count == 0)
                {
                    // With nothing selected the focused row is used; when no row is focused
                    // GetCellValue can yield null, which leads to the message below.
                    code = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "code")?.ToString();
                }
                else
                {
                   code = ((DataRowView)dataGrid1.SelectedItems[0])["code"].ToString();
                }
            

                if (code == null)
                {
                    MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                    return;
                }


                var result = new CustomersBeginPointSaveWindow(SaveMode.ADDNEW)
                {
                    Owner = this.Owner,
                    Code = code
                }.ShowDialog();

                if (!result.HasValue || !result.GetValueOrDefault()) return;
                RefreshSheetRow(code);
            }


            // Cleared after a successful save so the next add or edit does not reuse the old
            // multi-selection.
            this.dataGrid1.UnselectAll();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid1.SelectedItems.Count > 1)
            {
                // Unlike btnAdd_Click, edits refresh the grid through CallerHandler callbacks
                // rather than through the dialog result.
                new CustomersBeginPointMutilSaveWindow
                {
                    Owner = this.Owner,
                    m_Grid = dataGrid1,
                    CallerHandler = MultiSaveWindowHandler
                }.ShowDialog();
            }
            else
            {
                string code;
                if (this.dataGrid1.SelectedItems.Count == 0)
                {
                    code = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "code")?.ToString();
                }
                else
                {
                   code = ((DataRowView)dataGrid1.SelectedItems[0])["code"].ToString();
                }
            

                if (code == null)
                {
                    MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                    return;
                }



                new CustomersBeginPointMutilSaveWindow
                {
                    Owner = this.Owner,
                    Code = code,
                    CallerHandler = SaveWindowHandler
                }.ShowDialog();
            }
        }


        /// <summary>
        /// 저장이 완료되면 화면을 업데이트해준다
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Called back by the save window with the saved code; the save mode is not used here.
            RefreshSheetRow(_code);
        }

        private void MultiSaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Receives the comma-separated codes from the multi-save window and refreshes each
            // one.
            RefreshSheetMutilRow(_code);
        }

        private void RefreshSheetRow(string _code)
        {
            // Re-reads one customer with the grid's select and joins but without the office,
            // hidden or search filters from the last query.
            string _sql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), _code);
            DataRow _row = GVar.Db.GetDataRow(_sql);
            // If the customer no longer matches the joins, the grid row is left untouched.
            if(_row == null)
            {
                return;
            }
            
            GVar.Db.DataRowOverwrite(_row, m_dtTable);
        }

        private void RefreshSheetMutilRow(string _code)
        {
            // Empty entries are removed, so "12,,15" refreshes two rows, and maxCount matches the
            // number of codes actually processed.
            string[] _codes = _code.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double maxCount = _codes.Length;

            // 프로그래스바 설정
            ProgressDialog pd = new ProgressDialog();
            pd.Show(this.Owner,"거래처그리드적용중...",maxCount);

            foreach (string item in _codes)
            {
                string _sql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), item);

                DataRow _row = GVar.Db.GetDataRow(_sql);
                // A code that no longer yields a row is skipped and the remaining codes are still
                // refreshed.
                if(_row == null)
                {
                    // The progress bar advances once per code whether or not a row was found, so
                    // it always reaches maxCount before closing.
                    pd.Increase();
                    continue;
                }
                
                GVar.Db.DataRowOverwrite(_row, m_dtTable);
                pd.Increase();
            }
            pd.Close();
        }

        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Programmatic first fills have no removed items, so filling the combos in
            // Window_Loaded does not trigger a query before the permission check in
            // Window_ContentRendered.
            if (e.RemovedItems.Count == 0)
                return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        #endregion

        #region 메뉴

        private string GetRowKey(int _rowHandle)
        {
            // A negative handle, e.g. -1 when no row is focused, gives null instead of reading a
            // row.
            return _rowHandle < 0 ? null : (dataGrid1.GetRow(_rowHandle) as DataRowView).Row["code"].ToString();
        }

        private void RefreshDataCount()
        {
            // Shows the unfiltered table total next to the number of rows loaded by the last
            // query, e.g. "1,250" and "37".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }
        #endregion

        #region 기타 이벤트

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click opens the edit window.
            if (System.Windows.Input.MouseButton.Left != e.ChangedButton) return;            
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter is marked handled before the grid can move focus to the next row, and
                // opens the edit window for the current one instead.
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        #endregion

        #region 기타

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The search setup window opens centered on the setup button.
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        #endregion

        private void chkOfficeCustomerBalanceShow_Click(object sender, RoutedEventArgs e)
        {
            // The choice is persisted, then the query reruns because GetSqlSelect and the office
            // filter both depend on this checkbox.
            m_cfgForm.SetValue("기초_포인트_사업장별_거래처_잔액_보기", chkOfficeCustomerBalanceShow.IsChecked.ToString());
            ControlsUtil.PerformClick(btnQuery);
        }
    }
}
