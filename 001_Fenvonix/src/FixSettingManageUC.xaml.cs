/*
 * A master-detail editor: the left grid lists fix_setting rows, filtered by the hidden combo and a
 * find expression, and the right grid holds the fix_setting_except dates of whichever master row
 * has focus. m_iCode carries that focused master code into every detail query, every new detail
 * row and the holiday import; -1 means no master row. Master rows change only through the modal
 * FixSettingSaveWindow, after which the saved row is refetched alone. Detail rows are saved cell
 * by cell in CellValueChanged, and the detail table always ends with a blank entry row that cannot
 * be deleted. Splitter widths, grid layouts and the last holiday year persist in the user config.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fenvonix
{
    /// <summary>
    /// FixSettingManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixSettingManageUC : MdiChildCommon
    {
        // 클래스 멤버 변수 선언 영역
        private FixSettingTable m_dbObject_Setting;
        /// <summary>
        /// Data-access objects for the master and detail tables: the master one supplies KeyField
        /// and DeleteRow, and the detail one validates, inserts, updates and deletes exception
        /// rows.
        /// </summary>
        private FixSettingExceptTable m_dbObject_Except;

        /// <summary>
        /// Bound as the master grid's ItemsSource; each master query replaces and disposes it,
        /// while single saved rows are imported into it or overwritten in it.
        /// </summary>
        private DataTable m_dtTable_Setting;
        /// <summary>
        /// Bound to dataGrid_Except; after a load its last row is the blank entry row appended by
        /// AddNewRow.
        /// </summary>
        private DataTable m_dtTable_Except;

        /// <summary>
        /// Form config stores the splitter widths and the last holiday year, and its ID keys both
        /// the grid config and the find-window configs.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;

        /// <summary>
        /// Each find window turns the text of its find box into a SQL condition over the fields
        /// registered in Window_Loaded.
        /// </summary>
        private MjWpfForms.FindSetupWindow m_FindSetupWindow_Setting;
        private MjWpfForms.FindSetupWindow m_FindSetupWindow_Except;

        /// <summary>
        /// When true, CellValueChanged goes on even if the value did not change; it is reset to
        /// false once the except_date check passes.
        /// </summary>
        private bool m_bForceCellValueChanged = false;

        /// <summary>
        /// Together with the Enter key, this gates the column skipping in
        /// dataGrid_except_CurrentColumnChanged; GotFocus resets it to false.
        /// </summary>
        private bool m_bFirstGridFocus = false;

        /// <summary>
        /// Code of the focused master row, or -1 when there is none.
        /// </summary>
        int m_iCode = -1;

        /// <summary>
        /// True while a deferred focus reset is pending after a rejected insert, so the master
        /// CurrentItemChanged handler does not reload the detail grid in the meantime.
        /// </summary>
        private bool m_bIsFocusMoving = false;

        /// <summary>
        /// Both find windows are given the same config, looked up by the form config's ID, and the
        /// form config itself is keyed by the class type name.
        /// </summary>
        public FixSettingManageUC()
        {
            InitializeComponent();

            m_dbObject_Setting = new FixSettingTable(GVar.Db);
            m_dbObject_Except = new FixSettingExceptTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_iCode = -1;

            m_FindSetupWindow_Setting = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID()));
            m_FindSetupWindow_Except = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID()));
        }

        /// <summary>
        /// If LoadedCommon fails, the form closes before any grid or find window is set up;
        /// otherwise the setting search offers name and remarks, and the exception search offers
        /// only remarks.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 폼 로딩 공통화 클래스에 있는 공통화 함수를 호출한다. 체크 및 로깅 처리를 한다.
            if (this.LoadedCommon(m_cfgForm) == false)
            {
                this.Close(); // 오류시 폼을 닫는다.
                return;
            }

            // 스프레드 초기화
            InitSpread();

            m_FindSetupWindow_Setting.AddA("a.name", "정비구분명", FindSetupWindow.OperatorType.STARTS, true);
            m_FindSetupWindow_Setting.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.STARTS, true);
            m_FindSetupWindow_Setting.LoadRecentSetting();
            m_FindSetupWindow_Setting.Owner = this.Owner;

            m_FindSetupWindow_Except.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.STARTS, true);
            m_FindSetupWindow_Except.LoadRecentSetting();
            m_FindSetupWindow_Except.Owner = this.Owner;
        }

        /// <summary>
        /// Widths are saved as pixel ActualWidth and restored as star weights, so saved widths of
        /// 300, 600 and 300 become 300*, 600* and 300*, a 1:2:1 ratio that holds at any window
        /// size. A value of 0 keeps the XAML width.
        /// </summary>
        private void InitSpread()
        {
            InitSpread_Setting();
            InitSpread_Except();

            double dGrid1 = GMod.ConvertToDouble(m_cfgForm.GetValue("gridcol1Width", "0"));
            double dGrid2 = GMod.ConvertToDouble(m_cfgForm.GetValue("gridcol2Width", "0"));
            double dGrid3 = GMod.ConvertToDouble(m_cfgForm.GetValue("gridcol3Width", "0"));

            if (dGrid1 != 0)
            {
                gridcol1.Width = new GridLength(dGrid1, GridUnitType.Star);
            }

            if (dGrid2 != 0)
            {
                gridcol2.Width = new GridLength(dGrid2, GridUnitType.Star);
            }

            if (dGrid3 != 0)
            {
                gridcol3.Width = new GridLength(dGrid3, GridUnitType.Star);
            }
            
        }

        /// <summary>
        /// The master grid gets the DEFAULT style, while the detail grid gets EDIT in
        /// InitSpread_Except; both grids' creator and updater columns show the employee list.
        /// </summary>
        private void InitSpread_Setting()
        {
            // 그리드 스타일 기본 설정
            dataGrid_Setting.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.DEFAULT);

            // 담당자 항목 목록 설정
            cmbColDataCreator_event.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater_event.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        private void InitSpread_Except()
        {
            // 담당자 항목 목록 설정
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            dataGrid_Except.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.EDIT);
        }

        /// <summary>
        /// The first query runs only after the VIEW_OR_USE check passes, by raising Click on
        /// btnQuery, so the master list loads once the form is rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Auth 테이블에 view, use 권한 체크, userNonblocking 은 사용자 강제 종료 차단
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                this.Close();
                return;
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Grid layouts, splitter widths and the find windows are all saved or closed here, on
        /// every close path, including the auth failure in ContentRendered.
        /// </summary>
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // 폼 종료 공통화 클래스에 있는 공통화 함수를 호출한다. 체크 및 로깅 처리를 한다.
            this.ClosingCommon(m_cfgForm);
            dataGrid_Setting.MjSaveLayout();
            dataGrid_Except.MjSaveLayout();
            SaveColumnDefinition();
            m_FindSetupWindow_Setting.Close();
            m_FindSetupWindow_Except.Close();
        }

        /// <summary>
        /// F2 to F5 press Add, Edit, Delete and Query only when no modifier is held; the early
        /// return leaves a combination such as Shift+F4 unhandled so it passes on. Escape presses
        /// Close.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    {
                        if (e.KeyboardDevice.Modifiers != 0) return;

                        ControlsUtil.PerformClick(btnAdd);

                        e.Handled = true;
                        break;
                    }
                case Key.F3:
                    {
                        if (e.KeyboardDevice.Modifiers != 0) return;

                        ControlsUtil.PerformClick(btnEdit);

                        e.Handled = true;
                        break;
                    }
                case Key.F4:
                    {
                        if (e.KeyboardDevice.Modifiers != 0) return;

                        ControlsUtil.PerformClick(btnDel);

                        e.Handled = true;
                        break;
                    }
                case Key.F5:
                    {
                        if (e.KeyboardDevice.Modifiers != 0) return;

                        ControlsUtil.PerformClick(btnQuery);

                        e.Handled = true;
                        break;
                    }
                case Key.Escape:
                    {
                        if (e.KeyboardDevice.Modifiers == 0)
                        {
                            ControlsUtil.PerformClick(btnClose);
                            e.Handled = true;
                        }
                        break;
                    }
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only the master grid is queried here; the detail grid reloads when the master focus
        /// changes.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
          
            RefreshData_Setting();
        }

        /// <summary>
        /// Each condition is appended with a leading " AND", and Substring(4) strips the first one.
        /// For example, " AND a.hidden = 0 AND (x)" becomes " WHERE a.hidden = 0 AND (x)". Combo
        /// index 0 adds no hidden filter, index 1 gives hidden = 0 and index 2 gives hidden = 1.
        /// </summary>
        private void RefreshData_Setting()
        {
            string sql = GetSqlSelect_Setting();

            string sqlWhere = string.Empty;
            if (cmbHideData.SelectedIndex > 0) sqlWhere += string.Format(" AND a.hidden = {0}", cmbHideData.SelectedIndex - 1);
            // The find condition is used only when there is text and the find window has at least
            // one field selected.
            if (txtFind_Setting.Text != string.Empty && m_FindSetupWindow_Setting.SelCount() > 0)
                sqlWhere += string.Format(" AND ({0})", m_FindSetupWindow_Setting.GetSQL(txtFind_Setting.Text));

            if (sqlWhere != string.Empty)
                sql += " WHERE" + sqlWhere.Substring(4);

            sql += " ORDER BY a.code";

            // The previous table is disposed before the new query, and on a null result the method
            // returns without rebinding the grid.
            if (m_dtTable_Setting != null) m_dtTable_Setting.Dispose();

            m_dtTable_Setting = GVar.Db.GetDataTable(sql);
            if (m_dtTable_Setting == null) return;

            // A primary key on code identifies rows by the same value that GetRowKey reads and
            // that RefreshSheetRow and DataDelete pass on.
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Setting, new string[] { "code" });

            dataGrid_Setting.ItemsSource = m_dtTable_Setting;

            if (m_dtTable_Setting.Rows.Count == 0)
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
        }

        /// <summary>
        /// Start and end times stored as '00:00' are returned as empty strings, so the grid shows
        /// them blank.
        /// </summary>
        private string GetSqlSelect_Setting()
        {
            string sql = string.Empty;

            // 쿼리시 필요한 데이타만 읽기 위해 보여줄 그리드 컬럼만 select 한다.
            sql += " SELECT " +
                               " a.code, a.name, " +
                               " case when a.start_time = '00:00' then '' ELSE a.start_time END AS start_time, " +
                               " case when a.end_time = '00:00' then '' ELSE a.end_time END AS end_time, " +
                               " a.interval, a.interval_cnt, a.remarks, a.hidden," +
                               " a.data_created, a.data_creator, a.data_updated, a.data_updater ";

            sql += " FROM fix_setting AS a";

            return sql;
        }

        /// <summary>
        /// With no master row selected and a table already loaded, the rows are cleared in place,
        /// so the grid stays bound to the same, now empty, table. When no table exists yet, the
        /// else branch still runs the query with setting_code = -1.
        /// </summary>
        private void RefreshData_Except()
        {
            if (m_iCode == -1 && m_dtTable_Except != null)
            {
                m_dtTable_Except.Clear();
            }
            else
            {
                string sql = GetSqlSelect_Except();
                sql += " WHERE a.setting_code = " + m_iCode;
                if (txtFind_Except.Text != string.Empty && m_FindSetupWindow_Except.SelCount() > 0)
                    sql += string.Format(" AND ({0})", m_FindSetupWindow_Except.GetSQL(txtFind_Except.Text));
                sql += " ORDER BY a.setting_code, except_date, seq ";

                if (m_dtTable_Except != null) m_dtTable_Except.Dispose();

                m_dtTable_Except = GVar.Db.GetDataTable(sql);
                // Detail rows are keyed by seq, the value that DeleteDetail passes to
                // DataRowDelete.
                GVar.Db.CreateTablePrimaryKey(m_dtTable_Except, new string[] { "seq" });

                dataGrid_Except.ItemsSource = m_dtTable_Except;
            }

            // The blank entry row is appended only for a real master code, and focus then moves to
            // it so the user can type a new date.
            if (m_iCode == -1) return;

            AddNewRow();
            dataGrid_Except.View.MoveLastRow();
        }

        private string GetSqlSelect_Except()
        {
            string sql = string.Empty;

            sql += " SELECT " +
                               " a.setting_code, a.seq, a.except_date, a.remarks, a.autoyn, " +
                               " a.data_created, a.data_creator, a.data_updated, a.data_updater ";

            sql += " FROM fix_setting_except AS a ";

            return sql;
        }

        /// <summary>
        /// The window is shown in add mode with its continue option, and the callback lets it
        /// report each saved code and mode back to RefreshSheetRow.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            FixSettingSaveWindow wnd = new FixSettingSaveWindow(SaveMode.ADDNEW);
            wnd.Owner = Owner;
            wnd.IsShowContinue = true;
            wnd.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            wnd.ShowDialog();
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
        }

        /// <summary>
        /// The saved row is refetched by code, and the code is inserted unquoted, so it is expected
        /// to be numeric. In ADDNEW mode the row is imported at the end of the table and selected
        /// by its last list index; in EDIT mode the fetched row overwrites the matching local row.
        /// If no row is found, nothing changes.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            string sql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect_Setting(), _code);

            DataRow dataRow = GVar.Db.GetDataRow(sql);
            if (dataRow == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    m_dtTable_Setting.ImportRow(dataRow);
                    dataGrid_Setting.SelectedItem = dataGrid_Setting.GetRowByListIndex(m_dtTable_Setting.Rows.Count - 1);
                    break;

                case SaveMode.EDIT:
                    GVar.Db.DataRowOverwrite(dataRow, m_dtTable_Setting);
                    break;
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The code comes from the focused row handle; null means no data row is focused.
            string code = GetRowKey(dataGrid_Setting.View.FocusedRowHandle);
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            FixSettingSaveWindow wnd = new FixSettingSaveWindow(SaveMode.EDIT);
            wnd.Owner = Owner;
            wnd.Code = code;
            bool? bShowWnd = wnd.ShowDialog();
            // The row is refetched only when the dialog result is true; cancelling or closing the
            // window leaves the grid as it was.
            if (bShowWnd == null || bShowWnd == false) return;

            Cursor = Cursors.Wait;

            RefreshSheetRow(code, SaveMode.EDIT);

            Cursor = Cursors.Arrow;
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Deleting needs the DEL permission, which is checked separately from the VIEW_OR_USE
            // check made on open.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true) == false)
            {
                return;
            }

            DataDelete(dataGrid_Setting.View.FocusedRowHandle);
        }
        /// <summary>
        /// The local row is removed only after the user confirms and the database delete succeeds,
        /// so a failed DeleteRow leaves the grid unchanged. The method returns false at each point
        /// where it stops.
        /// </summary>
        private bool DataDelete(int _rowHandle)
        {
            string sCode = GetRowKey(_rowHandle);
            if (sCode == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "자료 삭제") == MessageBoxResult.No) return false;

            if (m_dbObject_Setting.DeleteRow(sCode, false) == false) return false;

            FloatMsg.Show("자료가 삭제되었습니다.", this);

            GVar.Db.DataRowDelete(m_dtTable_Setting, sCode);

            dataGrid_Setting.View.Focus();

            return true;
        }

        /// <summary>
        /// A negative row handle, such as the grid's invalid handle, means no data row is focused.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;

            DataRowView drv = dataGrid_Setting.GetRow(_rowHandle) as DataRowView;
            if (drv == null) return null;

            return drv.Row[m_dbObject_Setting.KeyField].ToString();
        }

        /// <summary>
        /// ActualWidth is stored in pixels, and InitSpread reads these values back as star weights.
        /// </summary>
        private void SaveColumnDefinition()
        {
            m_cfgForm.SetValue("gridcol1Width", gridcol1.ActualWidth.ToString());
            m_cfgForm.SetValue("gridcol2Width", gridcol2.ActualWidth.ToString());
            m_cfgForm.SetValue("gridcol3Width", gridcol3.ActualWidth.ToString());
        }
        /// <summary>
        /// Enter in the master grid is marked handled before Edit is pressed, so the grid does not
        /// also move to the next row.
        /// </summary>
        private void dataGrid_Setting_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        private void dataview_Setting_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;

            ControlsUtil.PerformClick(btnEdit);
        }

        /// <summary>
        /// Changes whose RoutedEvent is null are ignored, as are changes made while a deferred
        /// focus reset is pending. A row with an empty code sets m_iCode to -1, which clears the
        /// detail grid; otherwise the code is parsed with int.Parse and the details are reloaded.
        /// </summary>
        private void dataGrid_Setting_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;

            if (m_bIsFocusMoving) return;


            DataRowView pView = e.NewItem as DataRowView;


            if (pView != null && pView.Row["code"].ToString() != "")
            {
                m_iCode = int.Parse(pView.Row["code"].ToString());
            }
            else
            {
                m_iCode = -1;
            }

            RefreshData_Except();
        }

        /// <summary>
        /// The row from GetNewRow_Each gets seq 0 and autoyn 0, and the holiday import uses autoyn
        /// 1 for the rows it adds. Creator and updater are set to the logged-in user.
        /// </summary>
        private DataRow AddNewRow()
        {
            DataRow newRow = m_dbObject_Except.GetNewRow_Each(m_dtTable_Except);
            newRow["setting_code"] = m_iCode;
            newRow["seq"] = 0;
            newRow["autoyn"] = 0;
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            return newRow;
        }

        /// <summary>
        /// Detail rows are saved on every cell change. A new row is inserted only once its
        /// except_date is entered, an existing row is updated on any change, and invalid input is
        /// rolled back.
        /// </summary>
        private void dataview_except_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            object oValue = e.Value;
            DataRow pRow = ((DataRowView)e.Row).Row;

            // Clearing except_date is ignored outright, so an emptied date is never saved from
            // here.
            if(e.Column.FieldName == "except_date")
            {
                if (e.Value == null || e.Value == DBNull.Value)
                    return;
            }

            // A DBNull in any other column is replaced by the not-null default for that column's
            // type, and that default is written back into the row.
            if (oValue == DBNull.Value)
            {
                oValue = GVar.Db.GetDbNotNullValue(m_dtTable_Except.Columns[e.Column.FieldName].DataType);
                pRow[e.Column.FieldName] = oValue;
            }

            // An unchanged value stops here unless m_bForceCellValueChanged is set.
            if (e.OldValue == oValue ||
                e.OldValue.Equals(oValue))
            {
                if (m_bForceCellValueChanged == false)
                    return;
            }

            // 제외일자 값이 없는 한 저장을 하지 못하도록 처리
            if (pRow["except_date"] == DBNull.Value || 
                string.IsNullOrEmpty(pRow["except_date"].ToString()))
            {
                MessageBox.Show("제외일자를 입력해주십시오.");
                // Focus goes back to the except_date editor so the date is filled in before
                // anything is saved.
                dataGrid_Except.CurrentColumn = dataGrid_Except.Columns["except_date"];
                dataGrid_Except.Focus();
                dataview_except.ShowEditor();
                return;
            }

            m_bForceCellValueChanged = false;

            // The list index is used below to tell whether the edited row is the last row, the
            // blank entry row.
            int iRow = dataGrid_Except.GetListIndexByRowHandle(e.RowHandle);

            if (pRow.RowState == DataRowState.Added)
            {
                // On an unsaved row, edits to other columns only stay in the row until except_date
                // is set.
                if (e.Column.FieldName != "except_date") return;

                int addCnt = 0;
                DataRow dataRow = pRow;
                if (!this.m_dbObject_Except.IsValidInput(SaveMode.ADDNEW, dataRow))
                {
                    if (m_dbObject_Except.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(m_dbObject_Except.LastInvalidErrMessage);
                    }
                    else
                    {
                        MessageBox.Show("알 수 없는 오류 발생!");
                    }

                    // The rejected value is put back, and the editor is reopened on except_date
                    // after the current input has been processed.
                    dataRow[e.Column.FieldName] = e.OldValue;

                    // This flag stays true until the dispatched action runs, so a master focus
                    // change triggered meanwhile does not reload the detail grid.
                    m_bIsFocusMoving = true;

                    //부득이하게 Focus를 재설정한다.
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        //이것이 없으면 먹히지 않는다. 다른 대안을 찾아봐도 이게 제일 나을것같다.
                        dataGrid_Except.CurrentColumn = null ;
                        dataGrid_Except.CurrentColumn = dataGrid_Except.Columns["except_date"];
                        dataGrid_Except.Focus();
                        dataview_except.ShowEditor();

                        m_bIsFocusMoving = false;
                    }), DispatcherPriority.Input);

                    return;
                }

                // After a successful insert, a new blank row is appended only when the saved row
                // was the last one, which keeps exactly one entry row at the end.
                if (m_dbObject_Except.InsertRow(dataRow, true))
                {
                    addCnt++;
                    if (iRow == m_dtTable_Except.Rows.Count - 1)
                    {
                        AddNewRow();
                    }
                }
            }
            else
            {
                // A row that is still Unchanged but holds a Proposed version has an open edit;
                // EndEdit commits it so the row becomes Modified before the update.
                if (pRow.RowState == DataRowState.Unchanged && pRow.HasVersion(DataRowVersion.Proposed))
                {
                    pRow.EndEdit();
                }

                // If validation or the update fails, RejectChanges puts the row back to its last
                // accepted values.
                if (UpdateDetail(pRow) == false)
                {
                    pRow.RejectChanges();
                    return;
                }
            }

        }

        /// <summary>
        /// The row's except_date must hold a DateTime, or the cast throws. An empty code becomes 0,
        /// and whether any stock_move_plan rows match code decides between UpdateRow and an
        /// InsertRow followed by a new blank row. The method returns false only on the date-format
        /// check.
        /// </summary>
        private bool ExceptSave(DataRow _CurrentRow)
        {
            DateTime dt = (DateTime)_CurrentRow["except_date"];

            if (!IsDate(dt.ToString("yyyy-MM-dd")))
            {
                MessageBox.Show("날짜형식이 맞지 않습니다.");
                return false;
            }

            string sCode = string.Empty;
            if (_CurrentRow["code"] == null || _CurrentRow["code"].ToString() == string.Empty)
            {
                sCode = "0";
            }
            else
            {
                sCode = _CurrentRow["code"].ToString();
            }

            string sWhere = string.Format("code = {0}", sCode);

            if (GVar.Db.GetRowCount("stock_move_plan", sWhere, false) > 0)
            {
                _CurrentRow["data_updater"] = GVar.LoginUser.UserCode;

                this.m_dbObject_Except.UpdateRow(_CurrentRow, false);
            }
            else
            {
                this.m_dbObject_Except.InsertRow(_CurrentRow, false);
                this.AddNewRow();
            }

            return true;
        }

        /// <summary>
        /// The updater is stamped before validation, so the validated row is the one that gets
        /// written. A false return makes the caller reject the row's changes.
        /// </summary>
        private bool UpdateDetail(DataRow _dtRow)
        {
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;
            if (!this.m_dbObject_Except.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (m_dbObject_Except.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject_Except.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }

                return false;
            }

            if (this.m_dbObject_Except.UpdateRow(_dtRow, true) == false) return false;

            return true;
        }

        /// <summary>
        /// When the table holds only the blank entry row, the editor opens as soon as the grid gets
        /// focus, so a first date can be typed at once.
        /// </summary>
        private void dataview_except_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_dtTable_Except != null && m_dtTable_Except.Rows.Count == 1 && dataview_except.ActiveEditor == null)
            {
                dataview_except.ShowEditor();
            }

            m_bFirstGridFocus = false;
        }

        /// <summary>
        /// Columns are skipped only during Enter navigation or while m_bFirstGridFocus is true. A
        /// column that is not a tab stop is passed over with MoveNextCell, which changes the
        /// current column again and so raises this handler once more.
        /// </summary>
        private void dataGrid_except_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            if (IsInitialized == false) return;

            if (m_bFirstGridFocus == false && !Keyboard.IsKeyDown(Key.Return) && !dataGrid_Except.IsEnterKeyPressed)
            {
                return;
            
            }

            if (!IsTabStopColumn(e.NewColumn.FieldName))
            {
                dataview_except.MoveNextCell();
            }
        }


        /// <summary>
        /// except_date is the only tab-stop column.
        /// </summary>
        private bool IsTabStopColumn(string _fieldName)
        {
            if (_fieldName == "except_date")
            {
                return true;
            }

            return false;
        }

        private void dataGrid_Except_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            dataGrid_Except.RowChangedSelection(e);
        }
        
        /// <summary>
        /// The success message appears only when at least one row was actually deleted.
        /// </summary>
        private void btnDel_Except_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;

            if (DeleteDetail(false) > 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this);
            }

            dataGrid_Except.View.Focus();

            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// With one row or fewer there is only the blank entry row, so nothing is deleted. With
        /// nothing selected, the focused row is selected, and the selection is cleared again if the
        /// user cancels.
        /// </summary>
        private int DeleteDetail(bool _isAllDelete)
        {
            if (m_dtTable_Except == null) return 0;
            if (m_dtTable_Except.Rows.Count <= 1) return 0;

            bool isUnselectOnly = false;

            if (_isAllDelete == false)
            {
                if (dataGrid_Except.SelectedItems.Count == 0)
                {
                    dataGrid_Except.SelectItem(dataview_except.FocusedRowHandle);
                    isUnselectOnly = true;
                }
            }
            else
            {
                dataGrid_Except.SelectAll();
                isUnselectOnly = true;
            }

            // The blank last row is never deleted. If it is the only selected row, the method
            // stops; otherwise it is unselected. For example, three selected rows including the
            // last one give a count of 2 in the message.
            int lastRowHandle = dataGrid_Except.GetRowHandleByListIndex(m_dtTable_Except.Rows.Count - 1);

            if (dataGrid_Except.SelectedItems.Count == 1 && 
                dataGrid_Except.GetSelectedRowHandles()[0] == lastRowHandle)
            {
                MsgBox.ShowInformation("맨 마지막 줄은 삭제할 수 없습니다.");

                if (isUnselectOnly)
                    dataGrid_Except.UnselectAll();
                return 0;
            }

            dataGrid_Except.UnselectItem(lastRowHandle);

            string caption, msg;

            if (_isAllDelete == false)
            {
                caption = "선택삭제";
                msg = string.Format("{0}\n({1}건 선택됨)",
                                   "선택된 자료를 정말로 삭제하시겠습니까?",
                                   dataGrid_Except.SelectedItems.Count);
            }
            else
            {
                caption = "전체삭제";
                msg = string.Format("{0}",
                                   "전체 내역을 정말로 삭제하시겠습니까?\n삭제 시 모든 내역이 한꺼번에 삭제됩니다.\n\n※한 줄만 삭제할 경우는 삭제할 줄에 커서를 두고 [F4] 키를 누르세요.");
            }

            if (MsgBox.ShowYesNo(msg, caption) == MessageBoxResult.No)
            {
                if (isUnselectOnly)
                    dataGrid_Except.UnselectAll();

                return 0;
            }

            // Keys are copied into arrays first, so the loop that removes rows from
            // m_dtTable_Except does not iterate the live selection.
            string[] codes = new string[dataGrid_Except.SelectedItems.Count];
            string[] seqs = new string[dataGrid_Except.SelectedItems.Count];
            int iInd1 = 0, iInd2 = 0;

            foreach (DataRowView dataRow in dataGrid_Except.SelectedItems)
            {
                codes[iInd1++] = dataRow["setting_code"].ToString();
                seqs[iInd2++] = dataRow["seq"].ToString();
            }

            ProgressDialog progDlg = null;
            // A progress dialog is shown only when more than one row is deleted.
            if (codes.Length > 1)
            {
                progDlg = new ProgressDialog();
                progDlg.Show(this.Owner, "삭제중...", codes.Length);
            }

            int deleteCount = 0;
            // Rows are validated and deleted one at a time, and the loop stops at the first
            // failure. The rows already deleted stay deleted, and their count is returned.
            for (int i = 0; i < codes.Length; i++)
            {
                if (!m_dbObject_Except.IsValidDelete(codes[i], seqs[i]))
                {
                    if (m_dbObject_Except.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(m_dbObject_Except.LastInvalidErrMessage);
                    }
                    else
                    {
                        MessageBox.Show("알 수 없는 오류 발생!");
                    }

                    if (progDlg != null) progDlg.Close();
                    return deleteCount;
                }

                if (!m_dbObject_Except.DeleteRow(codes[i], seqs[i]))
                {
                    if (progDlg != null) progDlg.Close();
                    return deleteCount;
                }

                deleteCount++;
                GVar.Db.DataRowDelete(m_dtTable_Except, seqs[i]);

                if (progDlg != null) progDlg.Increase();
            }

            if (progDlg != null) progDlg.Close();

            return deleteCount;
        }

        /// <summary>
        /// The check uses DateTime.TryParse with the current culture.
        /// </summary>
        private bool IsDate(string date)
        {

            DateTime dt;

            if (DateTime.TryParse(date, out dt))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Enter reruns the master query with the current find text.
        /// </summary>
        private void txtFind_Setting_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.RefreshData_Setting();
                e.Handled = true;
            }
        }

        private void btnFindSetup_Setting_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow_Setting.ShowDialog(btnFindSetup_Setting, HorizontalAlignment.Center);
        }

        /// <summary>
        /// A change with no removed items is the combo's initial selection and does not trigger a
        /// query.
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Enter reloads the detail rows of the current master code using the detail find text.
        /// </summary>
        private void txtFind_Except_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.RefreshData_Except();
                e.Handled = true;
            }
        }

        private void btnFindSetup_Except_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow_Except.ShowDialog(btnFindSetup_Except, HorizontalAlignment.Center);
        }

        /// <summary>
        /// A master row must be selected first. The prompt defaults to the last stored year, or to
        /// the current year the first time, and repeats until a blank answer cancels or a
        /// four-digit integer from 1900 to 2100 is entered; invalid text becomes the next default.
        /// </summary>
        private void btnHoliday_Click(object sender, RoutedEventArgs e)
        {
            ProgressDialog pd = new ProgressDialog();
            if (m_iCode == -1)
            {
                MessageBox.Show("왼쪽의 예약정비 설정값을 선택해주십시오.");
                return;
            }

            string msg = string.Empty;
            string iRetToNextYear = string.Empty;
            string iYear = m_cfgForm.GetValue("공휴일자동등록년도", DateTime.Now.Year.ToString());

            while (true)
            {
                //내년 자동등록 년도를 입력받는 인풋박스

                iRetToNextYear = InputBox.Show(
                Owner,
                "공휴일 자동 등록할 연도를 입력하세요\r\n" +
                "(예시:2026) \r\n\r\n" +
                "이미 제외일에 공휴일과 동일 날짜가 등록되어있을 경우 \r\n" +
                "자동 등록 시 제외됩니다.",
                iYear, "공휴일 자동 등록"
                );

                //취소 혹은 엔터등으로 공백일 경우 
                if (string.IsNullOrWhiteSpace(iRetToNextYear))
                    return;

                //숫자로 형변환 가능한지 여부 파악
                int iYearInt;

                //길이가 4자리수 또는 int형변환 가능 여부
                if (iRetToNextYear.Length != 4 ||
                    !int.TryParse(iRetToNextYear, out iYearInt))
                {
                    MessageBox.Show("연도를 4자리로 정확하게 입력해주십시오. (예: 2026)");
                    iYear = iRetToNextYear;
                    continue;
                }

                //1900~2100년 사이일 경우
                if (iYearInt >= 1900 && iYearInt <= 2100)
                {
                    break;
                }
                else
                {
                    MessageBox.Show("입력하신 연도를 다시 확인해주십시오.");
                    continue;
                }
            }

            // 끝나면 입력받은 새 연도 저장
            m_cfgForm.SetValue("공휴일자동등록년도", iRetToNextYear);

            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("except_date");
            dataTable.Columns.Add("remarks");

            pd.Show(Application.Current.MainWindow, "해당년도의 공휴일 불러오는 중...", 12);

            //한달씩 돌면서 공휴일 리스트 가져옴
            for (int i = 1; i <= 12; i++)
            {
                // The month is zero-padded, so i = 3 becomes "03".
                string iMonth = i.ToString("D2");

                // The first month that fails stops the loop, but the rows from earlier months are
                // still imported below.
                if (!GetCrnRequest.CheckHoliday_API(iRetToNextYear, iMonth, dataTable, out msg))
                {
                    MessageBox.Show("공휴일 정보를 불러오지 못했습니다.\n오류내용: " + msg);
                    break;
                }

                pd.Increase();
            }

            pd.Close();

            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return;
            }

            SetHoliday(dataTable, iRetToNextYear);
        }

        /// <summary>
        /// Existing rows for this master code whose except_date starts with the year are loaded
        /// once. Each fetched date not already among them is inserted with autoyn 1 and also
        /// imported into the grid table, and the count of rows added is reported.
        /// </summary>
        private void SetHoliday(DataTable dataTable, string sYear)
        {
            ProgressDialog pd = new ProgressDialog();

            try
            {
                string sql = string.Format(" SELECT * FROM {0} WHERE setting_code = {1} AND except_date LIKE '{2}%' ", m_dbObject_Except.TableName, m_iCode, sYear);

                System.Data.DataTable tbl = GVar.Db.GetDataTable(sql);
                int addCount = 0;

                pd.Show(Application.Current.MainWindow, "공휴일 자동등록 중...", dataTable.Rows.Count);

                foreach (DataRow row in dataTable.Rows)
                {
                    string date = row["except_date"].ToString();
                    string remarks = row["remarks"].ToString();

                    // 입력될 날짜가 기존에 등록된 날짜와 같은 날짜를 검색할 경우
                    if (tbl.Select(string.Format("except_date = '{0}'", date)).Length == 0)
                    {
                        DataRow dtRow = this.m_dbObject_Except.GetNewRow(tbl);

                        dtRow["setting_code"] = m_iCode;
                        dtRow["except_date"] = date;
                        dtRow["remarks"] = remarks;
                        dtRow["autoyn"] = 1;
                        dtRow["data_creator"] = GVar.LoginUser.UserCode;
                        dtRow["data_updater"] = GVar.LoginUser.UserCode;

                        if (this.m_dbObject_Except.InsertRow(dtRow, false))
                        {
                            m_dtTable_Except.ImportRow(dtRow);
                            addCount++;
                        }
                    }
                    pd.Increase();
                }

                MessageBox.Show(string.Format("{0}건의 공휴일이 자동 등록되었습니다.", addCount));

                // The detail grid is reloaded from the database, which also restores the blank
                // entry row at the end.
                RefreshData_Except();
            }
            finally
            {
                // The progress dialog is closed in finally, so it closes even when the query or an
                // insert throws.
                pd.Close();
            }
        }
    }
}
