/*
 * Lists the rows of the storehouse category group table in a grid and handles querying, adding,
 * editing, deleting, printing and Excel export for them. DataQuery builds a SELECT from
 * GetSelectSql, adds an optional WHERE from the find setup window and the search text, and binds a
 * new DataTable to the grid. Adding and editing open StorehousesCategoryGroupSaveWindow. Each
 * saved row is then reloaded by itself through RefreshSheetRow, either from SaveWindowHandler or
 * after the edit dialog returns true, so the whole table is not queried again. A successful add,
 * edit or delete sets m_isModified, and closing then reports DialogResult true to the opener.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// 창고군 그룹관리
    /// </summary>
    public partial class StorehousesCategoryGroupManageWindow : Window
    {
        /// <summary>
        /// Shared table access object: its TableName is passed to the save window and used in every
        /// query, and its KeyField names the column that GetRowKey reads.
        /// </summary>
        private StorehousesCategoryGroupTable m_dbObject;
        /// <summary>
        /// Rows currently bound to the grid. Replaced on each query and changed in place by
        /// RefreshSheetRow and DataDelete; null until the first query.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Unfiltered total shown beside the filtered count; -1 until ContentRendered counts it. It
        /// is adjusted by hand rather than recounted: with 12 rows, an add makes it 13 and a delete
        /// brings it back to 12.
        /// </summary>
        private int m_countAll = -1;

        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private FindSetupWindow m_FindSetupWindow;
        /// <summary>
        /// Set after any successful add, edit or delete; read in Window_Closing to decide the
        /// dialog result.
        /// </summary>
        private bool m_isModified;

        public StorehousesCategoryGroupManageWindow()
        {
            InitializeComponent();

            m_dbObject = new StorehousesCategoryGroupTable(GVar.Db);
            // Form config is keyed by the class name, and its ID in turn keys the grid layout and
            // the find-setup settings.
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // Created once and reused for every search; it is closed explicitly when this window
            // closes.
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing here happens before ContentRendered, so a failed init never counts or
            // queries rows.
            if (!InitControls())
            {
                Close();
                return;
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Permission is checked once the window has rendered; without view/use rights the
            // window closes before any data is read.
            if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true)) { Close(); return; }

            // Counts the whole table with an empty condition, then runs the first query through
            // the same button path used by F5.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "", false);
            ControlsUtil.PerformClick(btnQuery);
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            // Saves the grid layout, and closes the find window explicitly because it is a
            // separate window that shares this window's owner.
            dataGrid1.MjSaveLayout();
            m_FindSetupWindow.Close();

            if (m_isModified)
            {
                // Tells a caller that used ShowDialog that rows were added, edited or deleted.
                DialogResult = true;
            }
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only with no modifier key; with a modifier the handler returns without
            // marking the key handled. F2 adds, F3 edits, F4 deletes, F5 queries, F7 prints, F8
            // exports and Esc closes, each by clicking the matching button so the button handlers
            // stay the single entry point.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnAdd);
                    e.Handled = true;
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnEdit);
                    e.Handled = true;
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnDel);
                    e.Handled = true;
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnExcel);
                    e.Handled = true;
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

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit();
        }
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            DataDelete();
        }
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // 권한 셋팅값이 있는지 확인후 있으면 셋팅값에 따름, 없으면 기본값 true
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true)) { MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", ""); return; }

            // Prints in landscape with the logged-in user's office name in the left header.
            var contObj = new MjDataGridPrintContent();
            contObj.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            contObj.IsLandscape = true;

            dataGrid1.PrintDialog(contObj);
        }
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query.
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
        private void RefreshDataCount()
        {
            // Thousands separators are applied, so 1234 shows as "1,234". m_dtTable must already
            // exist, so this runs only after a query.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            ControlsUtil.PerformClick(btnEdit);
        }
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter on the grid opens the edit window for the focused row and does not move
                // the focus down.
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 창 초기화
        /// </summary>
        private bool InitControls()
        {
            // A false return makes Window_Loaded close the window.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { return false; }

            // 찾기 설정값 정보추가
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.NUMBER);
            // Code is registered as a numeric search field, name and remarks as text fields.
            // LoadRecentSetting runs only after all fields are added.
            m_FindSetupWindow.AddA("a.name", "그룹명");
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.EQUAL, false);
            m_FindSetupWindow.LoadRecentSetting();
            // The find window gets this window's owner as its own owner.
            m_FindSetupWindow.Owner = Owner;

            InitSpread();

            return true;
        }

        /// <summary>
        /// 스프레드 형식 초기화
        /// </summary>
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);
        }

        /// <summary>
        /// 자료조회
        /// </summary>
        private void DataQuery()
        {
            // select sql 문 생성
            string strSql = GetSelectSql();

            // where sql 문 생성
            string strWhere = string.Empty;
            // A filter applies only when there is search text and at least one find field is
            // selected; otherwise every row is loaded.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                strWhere += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text).ToString() + ")";
            }

            if (strWhere != string.Empty)
            {
                // Each clause starts with " AND", and Substring(4) removes that prefix. For
                // example, " AND (x)" becomes " (x)", which gives " WHERE (x)".
                strSql += " WHERE" + strWhere.Substring(4);
            }

            strSql += " ORDER BY a.code ";

            #region 자료 조회
            // 메모리 누수방지 이전 자료 제거
            if (m_dtTable != null) { m_dtTable.Dispose(); }

            // GetDataTable is called with the assembled SQL; the previous table was disposed just
            // before.
            m_dtTable = GVar.Db.GetDataTable(strSql, true);
            // Sets a primary key on code before binding; the later overwrite and delete helpers
            // are passed key values.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new[] { "code" });

            dataGrid1.ItemsSource = m_dtTable;
            #endregion

            RefreshDataCount();

            // 조회 결과가 없을 경우 메세지 박스 팝업
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                // The no-results notice appears only for a filtered search; an empty table without
                // a filter shows nothing.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
            if (m_dtTable.Rows.Count > 0)
            {
                // The grid takes focus only when it has rows.
                dataGrid1.View.Focus();
            }
        }
        /// <summary>
        /// 조회 Sql문 생성
        /// </summary>
        private string GetSelectSql()
        {
            string strSql = string.Empty;

            // The alias a is used by the find fields (a.code, a.name, a.remarks) and by the WHERE
            // in RefreshSheetRow.
            strSql += " SELECT a.* ";
            strSql += string.Format(" FROM {0} a ", m_dbObject.TableName);

            return strSql;
        }
        /// <summary>
        /// 스프레드 시트 행 초기화
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads only the saved row by its code; if no row comes back, the grid is left as it
            // is.
            string strSql = string.Format("{0} WHERE a.code = {1}", GetSelectSql(), _code);
            var dr = GVar.Db.GetDataRow(strSql);
            if (dr == null) { return; }

            switch (_savemode)
            {
                // For ADDNEW the row is appended and selected, and the total is raised by one. For
                // EDIT the existing row's values are overwritten. Any other mode does nothing.
                case SaveMode.ADDNEW:
                    m_dtTable.ImportRow(dr);
                    // Rows.Count - 1 is the list index of the row just imported.
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    GVar.Db.DataRowOverwrite(dr, m_dtTable);
                    break;
            }
        }
        /// <summary>
        /// 핵심 키 값을 구한다
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no data row is focused; null tells the callers to ask the
            // user to select one.
            if (_rowHandle < 0) { return null; }

            var view = dataGrid1.GetRow(_rowHandle) as DataRowView;
            return view.Row[m_dbObject.KeyField].ToString();
        }
        /// <summary>
        /// 자료추가
        /// </summary>
        private void DataAdd()
        {
            // With IsShowContinue the save window can stay open for several entries, and each save
            // calls SaveWindowHandler, so new rows reach the grid before the dialog closes.
            var dlg = new StorehousesCategoryGroupSaveWindow(SaveMode.ADDNEW, m_dbObject.TableName)
            {
                Owner = this,
                IsShowContinue = true,
                CallerHandler = SaveWindowHandler,
            };

            var res = dlg.ShowDialog();
            // A null or false result means the dialog was left without a final save. Rows saved
            // earlier during continued entry were already handled through the callback.
            if (res == null || res == false) { return; }

            m_isModified = true;
        }
        /// <summary>
        /// 자료입력 창 핸들러
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Called by the save window after every successful save, with the saved code and mode.
            RefreshSheetRow(_code, _saveMode);
            m_isModified = true;
        }
        /// <summary>
        /// 자료수정
        /// </summary>
        private void DataEdit()
        {
            var key = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (key == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // A row whose code is "0" is refused as a built-in record.
            if (key.Equals("0"))
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            // The edit dialog is given no CallerHandler; the grid row is refreshed here after a
            // true result instead.
            var dlg = new StorehousesCategoryGroupSaveWindow(SaveMode.EDIT, m_dbObject.TableName)
            {
                Owner = this,
                Code = key,
            };

            var res = dlg.ShowDialog();
            if (res == null || res == false) { return; }

            RefreshSheetRow(key, SaveMode.EDIT);
            m_isModified = true;
        }
        /// <summary>
        /// 자료삭제
        /// </summary>
        private void DataDelete()
        {
            // Deleting needs the separate DEL permission as well as view rights.
            if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL, false, true, true)) { return; }

            var strKey = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (strKey == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품 삭제") == MessageBoxResult.No)
            {
                return;
            }

            // If the database delete fails, nothing local changes.
            if (!m_dbObject.DeleteRow(strKey))
            {
                return;
            }

            FloatMsg.Show("자료가 삭제되었습니다.", Owner);

            // The grid row and the count change only after the database delete succeeds.
            GVar.Db.DataRowDelete(m_dtTable, strKey);
            dataGrid1.View.Focus();

            m_countAll--;
            RefreshDataCount();
            m_isModified = true;
        }
    }
}
