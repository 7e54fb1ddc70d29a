/*
 * Lists the rows of the customer_offices table in a read-only grid and lets the user add, edit,
 * delete, print and export them. On load it restores per-user form settings and registers the
 * searchable columns with a FindSetupWindow. Once the window has rendered, it checks view
 * permission, counts the whole table and runs the first query. The query builds a WHERE clause
 * from the hidden-data combo and the search text, and binds the resulting DataTable to the grid.
 * Add and edit go through CustomerOfficesSaveWindow, then re-read just the affected row by code
 * and merge it into m_dtTable, keeping the shown counts in step without re-querying.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using System.IO;
using System.Diagnostics;
using DevExpress.Xpf.Printing.Native;
using DevExpress.XtraPrinting;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// 사업장 관리
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class CustomerOfficesManageUC : MdiChildCommon
    {
        /// <summary>
        /// Supplies TableName for the full row count, KeyField for GetRowKey and DeleteRow for
        /// deletions.
        /// </summary>
        private CustomerOfficesTable m_dbObject;
        /// <summary>
        /// Result set currently bound to the grid. Each query disposes and replaces it, while
        /// RefreshSheetRow and DataDelete patch it in place.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Per-user settings keyed by this type's name. Their ID also keys the grid settings and
        /// the "_FindSetup" search settings.
        /// </summary>
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        /// <summary>
        /// Unfiltered row count of the whole table, -1 until Window_ContentRendered reads it. After
        /// that it is only adjusted by +1 on add and -1 on delete, never re-counted.
        /// </summary>
        private int m_countAll = -1;

        /// <summary>
        /// Holds which columns the search text is matched against, and with which operator. GetSQL
        /// turns that choice into a SQL condition.
        /// </summary>
        private FindSetupWindow m_FindSetupWindow;

        public CustomerOfficesManageUC()
        {
            InitializeComponent();

            m_dbObject = new CustomerOfficesTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the control closes before any grid or search setup
            // happens.
            if (LoadedCommon(m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            searchLimitBox.Setting(m_cfgForm);

            InitSpread();
            // ----- FindSetupWindow
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.EQUAL, false);
            m_FindSetupWindow.AddA("a.comp_name", "상호명");
            m_FindSetupWindow.AddA("a.comp_sn", "사업자번호", FindSetupWindow.OperatorType.EQUAL, false);
            m_FindSetupWindow.AddA("a.ceo_name", "대표자명");
            m_FindSetupWindow.AddA("a.telno1", "전화번호1", FindSetupWindow.OperatorType.LIKE_RIGHT, false);
            m_FindSetupWindow.AddA("a.telno2", "전화번호2", FindSetupWindow.OperatorType.LIKE_RIGHT, false);
            m_FindSetupWindow.AddA("a.hpno", "휴대전화", FindSetupWindow.OperatorType.LIKE_RIGHT, false);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.BOTH_LIKE, false);
            // Runs after every column is registered, so the recent selection is applied to the
            // full column list.
            m_FindSetupWindow.LoadRecentSetting();

            m_FindSetupWindow.Owner = this.Owner;
            // ----- FindSetupWindow

        }

        private void InitSpread()
        {
            // ----- Grid Dtatil Columns
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.질의결과_읽기전용, MjDataGrid.CustomSummaryType.간단, true);
            // Each of the two combo columns gets its own employee list, which means the employees
            // are queried twice.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        /// <summary>
        /// The permission check runs here rather than in Window_Loaded, so a denied user is closed
        /// only after the load-time setup has already run.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 총 관리자는 접근가능
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false) 
            {
                this.Close();
                return;
            }

            // Counted with an empty condition, so this total also includes the code-0 and hidden
            // rows that the grid query can filter out.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "", false);

            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            m_FindSetupWindow.Close();

            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut acts only with no modifier keys held. It forwards to the button's
            // click, so keyboard and mouse share one code path, and Handled stops further key
            // processing.
            switch (e.Key)
            {
                case System.Windows.Input.Key.F2: // 행추가
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnAdd); e.Handled = true; } break;
                case System.Windows.Input.Key.F3: // 행수정
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnEdit); e.Handled = true; } break;
                case System.Windows.Input.Key.F4: // 행삭제
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnDel); e.Handled = true; } break;
                case System.Windows.Input.Key.F5: // 질의
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnQuery); e.Handled = true; } break;

                case System.Windows.Input.Key.F7: // 인쇄
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnPrint); e.Handled = true; } break;
                case System.Windows.Input.Key.F8: // 엑셀
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(btnExcel); e.Handled = true; } break;
                case System.Windows.Input.Key.Escape:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            ControlsUtil.PerformClick(btnClose);
                            e.Handled = true;
                        }
                    }
                    break;
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            string sql = GetSqlSelect();
            string where = string.Empty;

            where += " AND a.code <> 0";

            // Index 0 applies no filter. Index 1 gives Convert.ToBoolean(0) = False and index 2
            // gives True, and Format writes them into the SQL as the text False or True.
            if (cmbHideData.SelectedIndex > 0)
            { 
                where += string.Format(" AND a.hidden = {0}", Convert.ToBoolean(cmbHideData.SelectedIndex - 1));
            }

            if (txtFind.Text != string.Empty)
            {
                // The search text is silently ignored when no column is selected in the search
                // setup.
                if (m_FindSetupWindow.SelCount() > 0)
                    where += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, false) + ")";
            }

            if (where != string.Empty)
            {
                sql += " WHERE" + where.Substring(4);
            }

            sql += " ORDER BY a.code";

            if(searchLimitBox.IsChecked)
            {
                // The limit wraps the complete statement, ORDER BY included, so the first N rows
                // by code are returned.
                sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());
            }

            if (m_dtTable != null)
                m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(sql);
            // Keys the table on code, the same column RefreshSheetRow and the delete path use to
            // identify rows.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();

            // The "no results" notice appears only for a search; an empty unfiltered result stays
            // silent.
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            if (m_dtTable.Rows.Count > 0)
            {
                dataGrid1.View.Focus();
            }

            this.Cursor = Cursors.Arrow;
        }

        private string GetSqlSelect()
        {
            // The alias "a" is relied on by the WHERE clauses in btnQuery, by RefreshSheetRow and
            // by the FindSetupWindow column names.
            return "SELECT a.*" +
                        " FROM customer_offices AS a";
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Null when no row is focused, because GetRowKey rejects negative handles.
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null) { MessageBox.Show("수정할 자료를 먼저 선택해주세요."); return; }

            var newWindow = new CustomerOfficesSaveWindow(SaveMode.EDIT);
            newWindow.Owner = this.Owner;
            newWindow.Code = code;
            // Passes the current column's field name so the edit window can start on the matching
            // field.
            newWindow.FirstFocusFieldName = dataGrid1.CurrentColumn.FieldName;
            // The grid row is refreshed only when the dialog reports a save.
            if (newWindow.ShowDialog() != true) return; 

            RefreshSheetRow(code, SaveMode.EDIT);
        }

        /// <summary>
        /// Re-reads a single row using the same SELECT, with the code written unquoted into the
        /// SQL. If the row no longer exists, the grid is left unchanged.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            string sql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), _code);
            DataRow dRow = GVar.Db.GetDataRow(sql);
            if (dRow == null)
                return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // The new row is appended whether or not it matches the current search or
                    // hidden filter.
                    m_dtTable.ImportRow(dRow);
                    // Rows.Count - 1 is the list index of the row just imported, so it becomes the
                    // selected row.
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    // Edits replace the existing row's values, so the counts do not change.
                    GVar.Db.DataRowOverwrite(dRow, m_dtTable);
                    break;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var newWindow = new CustomerOfficesSaveWindow(SaveMode.ADDNEW);
            newWindow.Owner = this.Owner;
            newWindow.IsShowContinue = true;
            // The dialog's return value is ignored. New rows reach the grid only through this
            // callback, which routes each save into RefreshSheetRow.
            newWindow.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            newWindow.ShowDialog();
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            DataDelete(dataGrid1.View.FocusedRowHandle);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Steps run in order: admin check, selection, confirmation, database delete, then local
        /// removal. The grid and the count change only after DeleteRow succeeds, and a failed
        /// DeleteRow returns false without a message here.
        /// </summary>
        private bool DataDelete(int _rowHandle)
        {
            // 사업장 삭제는 총 관리자만 
            if (GVar.LoginUser.IsAdmin == false)
            {
                MsgBox.ShowExclamation("[총 관리자(ADMIN)]만 사업장 삭제가 가능합니다.");
                return false;
            }

            string code = GetRowKey(_rowHandle);
            if (code == null) { System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요."); return false; }

            string msg = "선택된 자료를 정말로 삭제하시겠습니까?";
            if (MsgBox.ShowYesNo(msg, "사업장 삭제") == MessageBoxResult.No) return false;

            if (m_dbObject.DeleteRow(code) == false)
            {
                return false;
            }

            FloatMsg.Show("자료가 삭제되었습니다.", this);

            // Removes the row locally rather than re-querying, which keeps the rest of the result
            // set and its order.
            GVar.Db.DataRowDelete(m_dtTable, code);
            dataGrid1.View.Focus();

            m_countAll--;
            RefreshDataCount();
            return true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the "(GV)PrintYn" permission on top of the view permission checked at
            // render time.
            if(GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            printContent.Header.Title = this.Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;
            // Printed in landscape, with the window title as the heading and the login user's
            // office name on the left.
            printContent.IsLandscape = true;

            dataGrid1.PrintDialog(printContent, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // 메인 쓰레드에서 실행
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnCategory_Click(object sender, RoutedEventArgs e)
        {
            OfficeCategoryManageWindow w = new OfficeCategoryManageWindow();
            w.Owner = this.Owner;
            bool? useFlag = w.ShowDialog();
            // The category combo is refilled only when the category dialog returns true, with an
            // "all" entry on top.
            if (useFlag == true)
            {
                // 변경사항이 있을때..
                FillComboBoxUtil.Fill(cmbOfficeCategory, OfficeCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, null);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query, the same as F5.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private string GetRowKey(int _rowHandle)
        {
            // Negative handles, meaning no focused data row, yield null; callers treat that as
            // "nothing selected".
            if (_rowHandle < 0) return null;
            return ((DataRowView)dataGrid1.GetRow(_rowHandle)).Row[m_dbObject.KeyField].ToString();
        }

        private void RefreshDataCount()
        {
            // Formatted with group separators, so 12345 is shown as "12,345" using the current
            // culture's separator.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            // Shows the rows currently loaded, which can be lower than the total because of
            // filters, the search text or the row limit.
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click opens the editor.
            if (e.ChangedButton != MouseButton.Left) return;
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marked handled before the edit opens, so the grid's own Enter handling does not
                // run.
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            OfficesFindWindow.Params param = new OfficesFindWindow.Params("");
            param.IsAllowAddNew = true;
            param.IsAllowMultiSelect = true;

            // Opens the office search allowing multi-select and add-new. The result is either null
            // or a table with the code and comp_name of each chosen row.
            DataTable dtSel = TableBase.ShowMuitiFindWindow(new OfficesTable.DataFind(), param, Window.GetWindow(this));
            if (dtSel == null || dtSel.Rows.Count == 0)
            {
                System.Windows.MessageBox.Show("검색실패!");
                return;
            }

            string msg = "검색결과:\n";
            for (int i = 0; i < dtSel.Rows.Count; i++)
            {
                msg += string.Format("{0}, {1}\n", dtSel.Rows[i]["code"], dtSel.Rows[i]["comp_name"]);
            }

            MessageBox.Show(msg);
        }

        /// <summary>
        /// Stops early if the grid has no visible rows or the user declines. Otherwise it writes
        /// the file under ExpExcel in the program folder and opens it in Excel.
        /// </summary>
        private bool ExportToExcel(MjDataGrid _dataGrid, bool _isXlsxType = false)
        {
            bool ret = false;
            if (_dataGrid.VisibleRowCount == 0)
            {
                MessageBox.Show("엑셀로 보낼 데이터가 없습니다.\n자료 조회 후 엑셀로 보내세요.", "엑셀 내보내기");
                return false;
            }

            if (MessageBox.Show("엑셀로 자료를 내보내기 하시겠습니까?", "엑셀 내보내기", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No)
            {
                return false;
            }

            // 특정폴더에 만들게 내용 수정
            string folder = AppDomain.CurrentDomain.BaseDirectory + "ExpExcel";
            if (Directory.Exists(folder) == false)
                Directory.CreateDirectory(folder);

            // The name is "Exp" plus a timestamp down to the second, so two exports in the same
            // second get the same name.
            string fileFullName = folder + "\\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss");
            if (_isXlsxType) fileFullName += ".xlsx";
            else fileFullName += ".xls";

            GridControl gridCtrl = _dataGrid;
            // Only a TableView is exported here; any other view type is reported and skipped.
            TableView view = gridCtrl.View as TableView;
            if (view == null)
            {
                MessageBox.Show("Error: TableView 타입이 아닙니다.");
                return false;
            }

            // Grid lines are switched off on the displayed view itself, in addition to
            // ShowGridLines = false in the export options.
            view.ShowHorizontalLines = false;
            view.ShowVerticalLines = false;

            if (_isXlsxType)
            {
                XlsxExportOptions xlsxOptions = new XlsxExportOptions();
                xlsxOptions.ShowGridLines = false;
                try
                {
                    view.ExportToXlsx(fileFullName, xlsxOptions);
                    ret = true;
                }
                catch (System.Exception ex)
                {
                    GMod.ExceptionCommon(ex, true);
                }
            }
            else
            {
                XlsExportOptions xlsOptions = new XlsExportOptions();
                xlsOptions.ShowGridLines = false;
                try
                {
                    view.ExportToXls(fileFullName, xlsOptions);
                    ret = true;
                }
                catch (System.Exception ex)
                {
                    GMod.ExceptionCommon(ex, true);
                }
            }

            // ret stays false only when the export threw; ExceptionCommon has already reported the
            // exception before this message.
            if (ret == false)
            {
                MessageBox.Show("엑셀 내보내기를 실패했습니다.", "엑셀 내보내기");
                return false;
            }

            try
            {
                // The file is already written, so a failed Excel launch only shows a message and
                // the method still returns true.
                Process.Start(new ProcessStartInfo("excel.exe", fileFullName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("엑셀이 내컴퓨터에 설치되어 있는지 확인바랍니다.\n" + ex.Message, "ExportToExcel Error!");
            }

            return ret;
        }

        private void btnSpecCCo_Click(object sender, RoutedEventArgs e)
        {
            OfficesCustLinkWindow w = new OfficesCustLinkWindow();
            w.Owner = this.Owner;
            w.ShowDialog();
        }

        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means the combo had no previous selection, as when it is first
            // filled, so no query is triggered.
            if (e.RemovedItems.Count == 0) return;
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            // Same guard as the other combos, but it runs the query through PerformClick instead
            // of raising the click event directly.
            ControlsUtil.PerformClick(btnQuery);
        }

        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
    }
}
