/*
 * Shows the cash-book accounts whose section is below 2 in a grid, and lets the user add, edit,
 * delete, print and export them to Excel. The constructor builds the table wrapper, the saved form
 * and grid settings, and a reusable search-setup window. Loading applies common setup and
 * registers the searchable columns. Once the window is drawn, a permission check, a total count
 * and a first query run. Add and edit open a save window and then reload only the affected row.
 * Delete removes the row from the database, then from the local table, and closing reports through
 * DialogResult whether anything changed.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MjMsg = ZalneVia.MsgBox;

using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;

namespace Fenvonix
{
    /// <summary>
    /// 경비계정과목 관리 폼.
    /// </summary>
    public partial class CashBookAccountsManageWindow : Window
    {
        /// <summary>생성자</summary>
        public CashBookAccountsManageWindow()
        {
            InitializeComponent();

            // The wrapper supplies TableName for the total count, KeyField for reading row keys,
            // and DeleteRow for deletion.
            m_dbObject = new CashBookAccountsTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            // The grid settings are looked up by the form settings' ID, so the grid layout is
            // stored per form.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The search setup keeps its own settings under the form ID plus "_FindSetup", so its
            // recent choices persist separately from the form.
            m_FindSetupWindow = new MjWpfForms.FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        /// <summary>전체 데이터 건수</summary>
        private int m_countAll = -1;

        private CashBookAccountsTable m_dbObject;
        /// <summary>
        /// Holds the current query result. Each query replaces it and disposes the old one, while
        /// add, edit and delete change its rows in place.
        /// </summary>
        private DataTable m_dtTable;

        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;

        /// <summary>
        /// Set true after any successful add, edit or delete, and handed back as DialogResult when
        /// the window closes.
        /// </summary>
        private bool m_isDataModified = false;

        /// <summary>
        /// Created once and reused for every query, so it is closed explicitly when this window
        /// closes.
        /// </summary>
        private MjWpfForms.FindSetupWindow m_FindSetupWindow;

        /// <summary>폼 로딩</summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before the grid or search columns
            // are set up.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            InitSpread();

            // Searchable columns use the alias "a" because the condition they produce is appended
            // to the query from GetSqlSelect, which uses that alias.
            m_FindSetupWindow.AddA("a.name", "계정명", MjWpfForms.FindSetupWindow.OperatorType.Both, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", MjWpfForms.FindSetupWindow.OperatorType.Both, true);
            // Recent settings are loaded only after the columns are registered, so the restored
            // choices can match them.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.ReadOnlyDataRowGuideLine, MjWpfControls.MjDataGrid.CustomSummaryType.None, true);

            // 담당자 정보
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            // Each combo column gets its own list of employees, used to show the creator and
            // updater columns.
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        /// <summary>폼 인터페이스가 모두 표시되었을때 데이타 읽기 시작</summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Viewing permission is checked here rather than in Loaded, so on failure no data is
            // read before the window closes.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                this.Close();
                return;
            }

            // Uses the same section condition as the query, so the total ignores only the hidden
            // and search filters.
            String sqlstr = "`section` < 2";
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, sqlstr, false);

            // Raising the query button's Click event makes the first load go through the same path
            // as a manual query.
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>폼 닫힐 때</summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);

            dataGrid1.MjSaveLayout();

            // Set during closing so the caller learns whether any row was added, edited or
            // deleted.
            this.DialogResult = m_isDataModified;
        }

        /// <summary>키 미리보기</summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Each function key acts only with no modifier held, and is marked handled so
                    // it is not processed again.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd); e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit); e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel); e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery); e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint); e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel); e.Handled = true;
                    }
                    break;
                case Key.F6: break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose); e.Handled = true;
                    }
                    break;
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            string sql = GetSqlSelect();

            // Each condition is added as a leading " AND ..." clause, and the first AND is removed
            // when the WHERE is built.
            string filter = string.Empty;

            //- 계정구분
            filter += " AND a.`section` < 2";

            // 사용하지 않는 계정
            if (cmbHideData.SelectedIndex > 0)
            {
                // Index 0 applies no filter, index 1 gives "a.hidden = False" and index 2 gives
                // "a.hidden = True".
                filter += string.Format(" AND a.hidden = {0}", Convert.ToBoolean(cmbHideData.SelectedIndex - 1));
            }

            // 찾기
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                // A search is applied only when text is entered and at least one column is
                // selected. The parentheses keep the generated condition together as a single
                // term.
                filter += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, false, false) + ")";
            }

            // 최종 SQL
            if (filter != string.Empty)
            {
                // Substring(4) removes the leading " AND", giving " WHERE a.`section` < 2 ...".
                // The section clause is always present, so the filter is never empty here.
                sql += " WHERE" + filter.Substring(4);
            }

            //- 정렬
            sql += " ORDER BY a.`section` DESC, a.code";

            if (m_dtTable != null)
            {
                // The previous result is disposed before the new one replaces it.
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql, true, false);

            // The computed column is added to every loaded table, so the grid's section-name
            // column always exists.
            AddLocalColumns(m_dtTable);

            // Keys the local table on code, so its rows can later be found by code value.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });

            dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();

            // The "no rows" notice appears only for an empty search; an empty unfiltered list
            // shows nothing.
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                MjWpfForms.FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
            }

            if (m_dtTable.Rows.Count > 0)
            {
                dataGrid1.View.Focus();
            }
        }

        private void AddLocalColumns(DataTable _dtTable)
        {
            // Expression column: section 0 shows '수입', and any other value shows '지출'.
            _dtTable.Columns.Add("section_name", typeof(string), "IIF(section=0, '수입', '지출')");
        }

        private string GetSqlSelect()
        {
            // Both the full query and the single-row reload use this SELECT, so their columns
            // match.
            return "SELECT a.* FROM cashbook_accounts AS a";
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // A negative handle means no data row is focused, and GetRowKey then returns null.
            string pkey = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (pkey == null)
            {
                MessageBox.Show(Properties.Resources.MSG_EDIT_SELECT); return;
            }

            CashBookAccountsSaveWindow winSave = new CashBookAccountsSaveWindow(SaveMode.EDIT) { Owner = this, Code = pkey };
            // The grid is marked changed and refreshed only when the save window returns true.
            if (winSave.ShowDialog() != true)
            {
                return;
            }

            m_isDataModified = true;

            RefreshSheetRow(pkey, SaveMode.EDIT);
        }

        /// <summary>입력 혹은 변경된 Row의 새로운 상태를 표시한다.
        /// 
        /// 그리드에서 Show하는 정보와 실제 테이블 정보가 일치하지 않을 수 있으므로
        /// 부분좌표만 다시 조회하거나, 테이블에서 읽어서 처리해야 함.</summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            long code;
            // A key that is not numeric is silently skipped. The parsed number is put straight
            // into the SQL.
            if (long.TryParse(_code, out code) == false)
            {
                return;
            }

            string sql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), code);
            // Rereads just this row and adds the computed column, so it has the same shape as
            // m_dtTable.
            DataTable dt = GVar.Db.GetDataTable(sql, true, false);
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }

            AddLocalColumns(dt);

            DataRow row = dt.Rows[0];

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // A new row is appended, selected by its last list index, and counted in the
                    // total without recounting the table.
                    m_dtTable.ImportRow(row);    // 예약: code 테이블 row는 1건이어야함.
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    // An edited row is written over the existing local row.
                    GVar.Db.DataRowOverwrite(row, m_dtTable);
                    break;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            CashBookAccountsSaveWindow winSave = new CashBookAccountsSaveWindow(SaveMode.ADDNEW) { Owner = this, IsShowContinue = true };
            // The save window gets this callback, which forwards any code and mode it passes to
            // RefreshSheetRow.
            winSave.CallerHandler = this.SaveWindowHandler;

            if (winSave.ShowDialog() != true)
            {
                return;
            }

            m_isDataModified = true;

            // After a successful dialog, the code the save window reports is reloaded as a new
            // row.
            string pkey = winSave.Code;
            RefreshSheetRow(pkey, SaveMode.ADDNEW);
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Delete permission is checked here, before DataDelete asks for confirmation.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true) == false)
            {
                return;
            }

            DataDelete(dataGrid1.View.FocusedRowHandle);
        }

        /// <summary>
        /// Returns true only when the database delete succeeds. The row is removed locally only
        /// after that, so a cancel or failure leaves the grid unchanged.
        /// </summary>
        private bool DataDelete(int _rowHandle)
        {
            string pkey = GetRowKey(_rowHandle);
            if (pkey == null)
            {
                MessageBox.Show(Properties.Resources.MSG_DEL_SELECT);
                return false;
            }
            if (MjMsg.ShowYesNo(Properties.Resources.MSG_DEL_YN, "경비 계정 삭제", false) == MessageBoxResult.No)
            {
                return false;
            }

            if (m_dbObject.DeleteRow(pkey, false) == false)
            {
                return false;
            }

            m_isDataModified = true;

            MjWpfForms.FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);

            // 해당 행을 찾아 테이블에서 삭제
            GVar.Db.DataRowDelete(m_dtTable, pkey);
            dataGrid1.View.Focus();         // 화면정리 목적

            // The total is reduced by one to stay in step with the local removal without querying
            // again.
            m_countAll--;
            RefreshDataCount();

            return true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs its own permission, separate from the window's view right.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                MjMsg.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            MjWpfControls.MjDataGridPrintContent content = new MjWpfControls.MjDataGridPrintContent();
            content.Header.Title = this.Title;
            // The print header shows the window title and the logged-in user's office name.
            content.Header.LeftText = GVar.LoginUser.OfficeName;

            dataGrid1.PrintDialog(content);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The initial selection has no removed item and is skipped, so only user changes run
            // the query again.
            if (e.RemovedItems.Count == 0) return;

            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>그리드 rowhandle로 데이터 테이블의 primary key 값을 구하여 리턴</summary>
        private string GetRowKey(int _rowHandle)
        {
            // Returns null when no data row is focused, and callers treat that as nothing
            // selected.
            if (_rowHandle < 0) return null;

            // The key is read from the column named by KeyField and returned as text.
            return (dataGrid1.GetRow(_rowHandle) as System.Data.DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        /// <summary>데이터 건수 표시 부분</summary>
        private void RefreshDataCount()
        {
            // The "#,##0" format groups thousands, so 12345 shows as "12,345".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double click opens the edit window.
            if (e.ChangedButton != MouseButton.Left) return;

            btnEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the grid opens edit and is marked handled, so the grid does not act on
                // the key itself.
                e.Handled = true; btnEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }
    }
}
