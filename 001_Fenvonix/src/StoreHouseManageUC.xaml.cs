/*
 * Manages a list of storehouses in a grid, with searching, filtering, printing, Excel export and
 * add/edit/delete through separate dialogs. The constructor prepares the table object, the form
 * and grid configs and the find-setup popup. Loading fills the office filter and registers the
 * searchable fields. The first render checks view rights and runs the first query. btnQuery_Click
 * rebuilds the whole table from SQL assembled by GetSqlSelect and GetSqlGroup, while
 * RefreshSheetRow patches a single row after an add or edit. m_dtTable and m_countAll are shared
 * by these paths and shown through RefreshDataCount.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// StoreHouseManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class StoreHouseManageUC : MdiChildCommon
    {
        //----------
        //private members...
        //----------
        Fenvonix.DbObject.StoreHousesTable m_dbObject;
        /// <summary>
        /// Total storehouse count shown next to the visible row count; it stays -1 until
        /// Window_ContentRendered reads it, then is kept in step by adds and deletes rather than
        /// requeried.
        /// </summary>
        private int m_countAll = -1;
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        MjWpfForms.FindSetupWindow m_FindSetupWindow;

        public StoreHouseManageUC()
        {
            InitializeComponent();
            
            m_dbObject = new DbObject.StoreHousesTable(GVar.Db);
            // The form config key comes from the runtime type name, and the grid config and the
            // find-setup config (id plus "_FindSetup") are both derived from its ID, so all three
            // stay tied to this screen.
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        //----------
        //Event handlers...
        //----------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the screen closes before any combo, grid or search
            // field is set up.
            if (LoadedCommon(m_cfgForm) == false)
            {
                this.Close();
                return;
            }
            // The office list is fetched with argument 1 when the office-director addon is on and
            // 0 otherwise, with an ALL top item and the login user's office preselected.
            if (GVar.ConfigDB.AddonOfficesDirector)
                Modules.FillComboBoxUtil.Fill(cmbOfficeCategory, DbObject.OfficesTable.GetFillComboBoxData(false, 1), Modules.FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            else
                Modules.FillComboBoxUtil.Fill(cmbOfficeCategory, DbObject.OfficesTable.GetFillComboBoxData(false, 0), Modules.FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);

            // Only admins get the office filter enabled here; for other users it keeps whatever
            // state the markup gives it.
            if (GVar.LoginUser.IsAdmin)
                cmbOfficeCategory.IsEnabled = true;

            searchLimitBox.Setting(m_cfgForm);
            InitSpread();

            // Registers the columns the free-text search can target; the aliases must match those
            // in GetSqlSelect, and the group name column only exists when the store-group addon
            // adds the sc join.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.NOT_RL, true);
            m_FindSetupWindow.AddA("a.name", "창고명", FindSetupWindow.OperatorType.LIKE, true);
            m_FindSetupWindow.AddA("a.telno", "Tel", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.hpno", "HP", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.addr_m", "주소일반", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.addr_d", "주소번지", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE);
            if (GVar.ConfigDB.AddonStoreGroup)
                m_FindSetupWindow.AddA("sc.name", "창고 그룹명", FindSetupWindow.OperatorType.LIKE);
            // Recent settings are loaded after all fields are registered, so saved selections can
            // refer to them.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this.Owner;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.STANDARD_쪽번호있는, MjDataGrid.CustomSummaryType.합계);
            cmbColDataCreator.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);

            if (GVar.ConfigDB.AddonStoreGroup)
            {
                btnCategory_Group.Visibility = Visibility.Visible;
                // The store group column is only offered in the column chooser when the addon
                // makes the query return store_cate_name.
                dataGrid1.Columns.GetColumnByFieldName("store_cate_name").ShowInColumnChooser = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The view-rights check runs on first render rather than on load, and failure closes
            // the screen before any count or query is done.
            if (GVar.Auth.CheckAuth(GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                this.Close();
                return;
            }
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);
            // Raising Click runs the same query path as the button, so the first list uses the
            // defaults set during loading.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Closes the find-setup popup first, then saves the form config and the grid layout.
        /// </summary>
        private void Window_Closing(object sender, ItemCancelEventArgs e)
        {
            if (m_FindSetupWindow != null)
                m_FindSetupWindow.Close();

            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Each shortcut only fires with no modifier keys and is marked handled so the key
                // does not reach the focused control.
                case Key.F2: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnAdd); e.Handled = true; } break;
                case Key.F3: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnEdit); e.Handled = true; } break;
                case Key.F4: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnDel); e.Handled = true; } break;
                case Key.F5: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnQuery); e.Handled = true; } break;
                case Key.F7: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnPrint); e.Handled = true; } break;
                case Key.F8: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnExcel); e.Handled = true; } break;
                case Key.Escape: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { Modules.ControlsUtil.PerformClick(btnClose); e.Handled = true; } break;
            }
        }

        //----------
        //private functions...
        //----------
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs a separate permission value; without it a message is shown and
            // nothing is printed.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                ZalneVia.MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent printContent = new MjWpfControls.MjDataGridPrintContent();
            printContent.Header.Title = Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;
            printContent.IsLandscape = true;
            dataGrid1.PrintDialog(printContent, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid1);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds the full query each time: the inner select from GetSqlSelect, optional
        /// conditions, then the closing and GROUP BY from GetSqlGroup, ordering and an optional row
        /// limit.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            string sql = GetSqlSelect();

            string sqlWhere = string.Empty;
            // An office value of 0 or below, as for the ALL item, adds no office condition.
            if (int.Parse(cmbOfficeCategory.SelectedValue.ToString()) > 0)
                sqlWhere += string.Format(" AND d.ocode = {0}", cmbOfficeCategory.SelectedValue);
            // Index 0 shows all rows; index 1 gives Convert.ToBoolean(0) = false and index 2 gives
            // true, so for example index 2 adds " AND a.hidden = True".
            if (cmbHideData.SelectedIndex > 0)
                sqlWhere += string.Format(" AND a.hidden = {0}", Convert.ToBoolean(cmbHideData.SelectedIndex - 1));

            // Search text is ignored when no search field is selected in the find-setup popup.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
                sqlWhere += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";

            // Every condition starts with " AND", so Substring(4) drops the first one: " AND
            // d.ocode = 3" becomes " WHERE d.ocode = 3". The WHERE lands inside the derived table,
            // before GetSqlGroup closes it, so the inner aliases a, d and sc are used.
            if (sqlWhere != string.Empty)
                sql += " WHERE" + sqlWhere.Substring(4);

            //group by
            sql += GetSqlGroup();

            sql += " ORDER BY a.code";

            if (searchLimitBox.IsChecked)
                sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());

            // The previous table is disposed before the grid is pointed at the new one.
            if (m_dtTable != null) m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(sql);
            // A key on code lets later single-row updates and deletes find rows by their code.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();

            // The empty-result notice is only shown when a search text was used, not for a plain
            // empty list.
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
        }

        /// <summary>
        /// Returns an unfinished query: the outer select, then an opened derived table "(select ...
        /// from" with its joins, which GetSqlGroup closes with ") as a".
        /// </summary>
        private string GetSqlSelect()
        {
            string sql = string.Empty;

            sql = " SELECT a.code, a.name, a.zipcode, a.addr, a.addr_m, a.addr_d, a.telno,";
            sql += " a.faxno, a.hpno, a.hidden, a.remarks, a.data_created, a.data_creator, a.data_updated , a.data_updater";
            if (GVar.ConfigDB.AddonStoreGroup) sql += " , a.store_cate_name";
            sql += " FROM";
            sql += " (select a.code, a.name, a.zipcode, CONCAT(a.addr_m,' ', a.addr_d) as addr, a.addr_m, a.addr_d,";
            sql += " a.telno, a.faxno, a.hpno, a.hidden, a.remarks, a.data_created, a.data_creator, a.data_updated, a.data_updater";
            if (GVar.ConfigDB.AddonStoreGroup) sql += " , sc.name AS store_cate_name";
            sql += " from";
            // Each enabled addon adds one opening parenthesis here and one closing parenthesis at
            // the end of its own join, keeping the nested joins balanced; with both addons on the
            // text starts " ( ( (storehouses as a".
            if (GVar.ConfigDB.AddonOfficesDirector) sql += " (";
            if (GVar.ConfigDB.AddonStoreGroup) sql += " (";
            sql += " (storehouses as a";
            sql += " inner join office_x_storehouse as d on d.scode = a.code)";
            // With the office-director addon, only storehouses linked to offices under the login
            // user's office are joined in.
            if (GVar.ConfigDB.AddonOfficesDirector) sql += string.Format(" INNER JOIN office_x_office ox ON (d.ocode = ox.sub_ocode AND ox.ocode = {0}))", GVar.LoginUser.OfficeCode);
            if (GVar.ConfigDB.AddonStoreGroup) sql += " INNER JOIN storehouses_category sc ON (a.store_cate_code = sc.code))";

            return sql;
        }

        /// <summary>
        /// Closes the derived table opened in GetSqlSelect and groups on every selected column, so
        /// a storehouse joined to several offices comes back as one row; the store group column is
        /// added only when the addon selects it.
        /// </summary>
        private string GetSqlGroup()
        {
            string sql = string.Empty;

            sql = " ) as a ";
            sql += " GROUP BY a.code, a.name, a.zipcode, a.addr, a.addr_m, a.addr_d, a.telno,";
            sql += " a.faxno, a.hpno, a.hidden, a.remarks, a.data_created, a.data_creator, a.data_updated, a.data_updater";
            if (GVar.ConfigDB.AddonStoreGroup) sql += " , a.store_cate_name";

            return sql;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // GetRowKey returns null when no row is focused, which is the case handled just below.
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            StoreHouseSaveWindow saveWin;
            saveWin = new StoreHouseSaveWindow(SaveMode.EDIT);
            saveWin.Owner = this.Owner;
            saveWin.Code = code;
            var r = saveWin.ShowDialog();
            // A closed or cancelled dialog leaves the grid as it is; only a true result refreshes
            // the edited row.
            if (r == null || r == false) return;


            RefreshSheetRow(code, SaveMode.EDIT);
        }

        /// <summary>
        /// Reloads one storehouse with the same select and grouping as the full query, filtered by
        /// code, and merges it into m_dtTable. If the row is not found, for example because it no
        /// longer matches the joins, nothing changes.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            string sql = GetSqlSelect();
            sql += string.Format(" WHERE a.code = {0}", _code);
            //group by
            sql += GetSqlGroup();

            DataRow row = GVar.Db.GetDataRow(sql);
            if (row == null) return;

            switch (_savemode)
            {
                // A new row is appended, selected as the last list index, and the total count goes
                // up by one.
                case SaveMode.ADDNEW:
                    m_dtTable.ImportRow(row);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;

                case SaveMode.EDIT:
                    // An edited row replaces the existing row with the same code in place.
                    GVar.Db.DataRowOverwrite(row, m_dtTable);
                    break;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            StoreHouseSaveWindow saveWin = new StoreHouseSaveWindow(SaveMode.ADDNEW);
            saveWin.Owner = this.Owner;
            saveWin.IsShowContinue = true;
            // New rows reach the grid through this handler, which runs RefreshSheetRow with the
            // code and mode it receives; the dialog result below only ends the method.
            saveWin.CallerHandler = SaveWindowHandler;
            // When a specific office is selected in the filter, it is passed to the dialog as the
            // new storehouse's office.
            if (cmbOfficeCategory.SelectedIndex > 0)
                saveWin.m_ocode = int.Parse(cmbOfficeCategory.SelectedValue.ToString());

            var r = saveWin.ShowDialog();
            if (r == null || r == false) return;
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Delete rights are checked before any selection or confirmation prompt.
            if (GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL, false, true, true) == false)
                return;

            DataDelete(dataGrid1.View.FocusedRowHandle);
        }

        /// <summary>
        /// Returns true only when a row was selected, the user confirmed and the table object
        /// deleted it; after that the row is removed locally and the total drops by one instead of
        /// requerying.
        /// </summary>
        bool DataDelete(int _rowHandle)
        {
            var code = GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "창고 삭제") == MessageBoxResult.No)
                return false;

            if (m_dbObject.DeleteRow(code, false) == false)
                return false;

            FloatMsg.Show("자료가 삭제되었습니다.", this);
            GVar.Db.DataRowDelete(m_dtTable, code);
            dataGrid1.View.Focus();
            --m_countAll;
            RefreshDataCount();
            return true;
        }

        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When no item was removed, as for the first selection when the combo is filled, no
            // query is run, so loading does not trigger a query before the first render.
            if (e.RemovedItems.Count == 0) return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Negative handles yield null; otherwise the key field of the row's DataRowView is
        /// returned as text.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        void RefreshDataCount()
        {
            // Counts are shown with thousands separators, for example 1234 as "1,234".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double click opens the edit dialog.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;

            Modules.ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is taken from the grid and opens the edit dialog for the focused row.
            if (e.Key == Key.Return) { e.Handled = true; Modules.ControlsUtil.PerformClick(btnEdit); }
        }

        private void btnOfficeStore_Click(object sender, RoutedEventArgs e)
        {
            // The office-storehouse link window is modal, and the list is not requeried when it
            // closes.
            var win = new Office_X_storehouseWindow() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        // 창고관리 검색 및 Key Down
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query, the same as pressing the query button.
            if (e.Key == Key.Return)
            {
                Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The popup is shown centred on the setup button; its selections are read by the next
            // query.
            this.m_FindSetupWindow.ShowDialog(this.btnFindSetup, HorizontalAlignment.Center);
        }

        private void txtTest_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MessageBox.Show(ZalneVia.Crypto.EncryptAES128(txtTest.Text, GVar.CRYPT_KEY));
                MessageBox.Show(ZalneVia.Crypto.DecryptAES128(txtTest.Text, GVar.CRYPT_KEY));
                e.Handled = true;
            }
        }

        private void btnCategory_Group_Click(object sender, RoutedEventArgs e)
        {
            // The group management window is modal, and the grid is not refreshed after it closes.
            var win = new StorehousesCategoryGroupManageWindow() { Owner = this.Owner };
            win.ShowDialog();
        }
    }
}
