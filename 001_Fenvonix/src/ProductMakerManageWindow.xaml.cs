/*
 * Lists product makers or product units in a grid, and lets the user search, add, edit, delete,
 * print and export them, or pick one entry in pick mode. The constructor's mode decides which
 * table object is built, and every later branch on m_manageMode uses the matching one. The load
 * handler registers the search fields and styles the grid. The first-render handler checks view
 * permission, counts all rows and runs the first query. After that, edits go through
 * ProductMakerSaveWindow and only the affected row is refetched and merged into the cached
 * DataTable. DialogResult, together with m_isModified or Code_Result, reports the outcome to the
 * caller.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    public partial class ProductMakerManageWindow : Window
    {
        /// <summary>
        /// Code of the entry chosen in pick mode; DataSelect sets it just before closing with
        /// DialogResult true.
        /// </summary>
        public int Code_Result { get; set; }

        /// <summary>
        /// Created only in maker mode; in unit mode it stays null, so only maker-mode branches may
        /// use it.
        /// </summary>
        private ProductMakerTable m_dbObject;
        /// <summary>
        /// Created only in unit mode, the counterpart of m_dbObject.
        /// </summary>
        private ProductUnitTable m_dbObject_Unit;
        /// <summary>
        /// Grid source, replaced by each DataQuery; adds, edits and deletes then change its rows in
        /// place instead of requerying.
        /// </summary>
        private DataTable m_dtTable;

        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private FindSetupWindow m_FindSetupWindow;

        /// <summary>
        /// Total row count of the whole table, ignoring any filter; -1 until the first-render
        /// handler counts it, then adjusted by one on each add or delete.
        /// </summary>
        private int m_countAll = -1;
        /// <summary>
        /// Set by any successful add, edit or delete; read when closing to decide DialogResult.
        /// </summary>
        private bool m_isModified = false;

        private ProductMakerOrUnit m_manageMode = ProductMakerOrUnit.MAKER_MANGE;
        /// <summary>
        /// Pick mode: double-click and Enter select a row and close, instead of opening the editor.
        /// </summary>
        private bool m_bSearchSpecialYn = false;

        public ProductMakerManageWindow(ProductMakerOrUnit _manageMode = ProductMakerOrUnit.MAKER_MANGE, bool _bSearchSpecialYn = false)
        {
            InitializeComponent();

            if (_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                m_dbObject = new ProductMakerTable(GVar.Db);
            }
            else
            {
                m_dbObject_Unit = new ProductUnitTable(GVar.Db);
            }
            // The grid config and find-setup config are keyed from this form config's ID, so this
            // call must come first.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
            m_manageMode = _manageMode;
            m_bSearchSpecialYn = _bSearchSpecialYn;
        }

        #region 클래스 이벤트 처리

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If common window setup fails, the window closes before it is ever shown with
            // content.
            if (InitControls() == false)
            {
                Close();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 사용권한 체크
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                Close(); return;
            }

            // 전체 카운트 구하기
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                // Counts the table for the current mode; RefreshDataCount shows this next to the
                // filtered count.
                m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);
            }
            else
            {
                m_countAll = GVar.Db.GetRowCount(m_dbObject_Unit.TableName);
            }

            // 첫 검색
            ControlsUtil.PerformClick(btnQuery);

            // In pick mode the cursor starts in the search box so the user can type a filter at
            // once.
            if (m_bSearchSpecialYn)
            {
                txtFind.Focus();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
            // The find-setup window is a separate window that lives as long as this one, so it is
            // closed along with it.
            m_FindSetupWindow.Close();

            // Outside pick mode, if any add, edit or delete happened, DialogResult is set so the
            // caller knows to reload its own data. In pick mode only a selection sets it.
            if (m_isModified == true && !m_bSearchSpecialYn)
            {
                DialogResult = true;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut fires only with no modifier held; marking the key handled keeps it
            // from also reaching the focused control.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnAdd); }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnEdit); }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnDel); }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnQuery); }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnPrint); }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnExcel); }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { e.Handled = true; ControlsUtil.PerformClick(btnClose); }
                    break;
            }
        }

        #endregion

        #region 상단 버튼 이벤트 처리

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
            // Printing needs its own permission, apart from the view permission checked on first
            // render.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            printContent.Header.Title = Title;
            printContent.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            printContent.IsLandscape = true;
            dataGrid1.PrintDialog(printContent);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnQuery);
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        /// <summary>
        /// Both counts use the "#,##0" format, so 12345 shows as "12,345"; it reads m_dtTable, so
        /// it must run after a query has filled it.
        /// </summary>
        private void RefreshDataCount()
        {
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        #endregion

        #region 그리드 이벤트 처리

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // In pick mode a double-click picks the row rather than editing it.
            if (m_bSearchSpecialYn)
            {
                ControlsUtil.PerformClick(btnSelect);
                return;
            }
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the grid behaves like a double-click, and is marked handled so the grid
            // does not also move to the next row.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (m_bSearchSpecialYn)
                {
                    ControlsUtil.PerformClick(btnSelect);
                    return;
                }
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        #endregion

        #region 하단 버튼 이벤트 처리

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region 그리드 표시

        private bool InitControls()
        {
            // 창 초기화
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) return false;

            // Both modes register the same three search fields and differ only in labels; unit
            // mode also renames the title and hides the code column.
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                // 찾기 설정창 설정
                m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType._IN, true);
                m_FindSetupWindow.AddA("a.name", "메이커명", FindSetupWindow.OperatorType.LIKE0, true);
                m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE0);
                m_FindSetupWindow.LoadRecentSetting();
                // The find-setup window is owned by this window's owner, not by this window.
                m_FindSetupWindow.Owner = Owner;

                dataGrid1.Columns["name"].Header = "메이커명";
            }
            else
            {
                // 찾기 설정창 설정
                m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType._IN, true);
                m_FindSetupWindow.AddA("a.name", "단위명", FindSetupWindow.OperatorType.LIKE0, true);
                m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE0);
                m_FindSetupWindow.LoadRecentSetting();
                m_FindSetupWindow.Owner = Owner;
                // The title is derived by swapping the maker word for the unit word, so the XAML
                // title must contain it.
                Title = Title.Replace("메이커", "단위");

                dataGrid1.Columns["name"].Header = "단위명";
                dataGrid1.Columns["code"].Visible = false;
            }
            
            InitSpread();
            return true;
        }

        private void InitSpread()
        {
            // Applies the saved grid layout and the view-with-check-and-filter style.
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.VIEW_CHECK_FILTER);
        }

        #endregion

        #region 생성된 함수

        /// <summary>
        /// 데이터 조회
        /// </summary>
        private void DataQuery()
        {
            string strSql = GetSelectSql();

            string strWhere = string.Empty;

            // The search filter is applied only when there is search text and at least one field
            // is ticked in the find settings; otherwise no search condition is added.
            if ((txtFind.Text != string.Empty) &&
                (m_FindSetupWindow.SelCount() > 0))
            {
                // Each condition starts with " AND " so any number of them can be chained; the
                // WHERE step below strips the first one.
                strWhere += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";
            }

            // Index 0 ("숨긴 자료 제외") leaves out hidden units; only units carry the hide flag.
            if (m_manageMode == ProductMakerOrUnit.UNIT_MANAGE && cmbHideData.SelectedIndex == 0)
            {
                // cmbHideData matters only in unit mode; in maker mode the combo's value has no
                // effect on the query.
                strWhere += " AND a.use_stop_yn = 0";
            }

            if (strWhere != string.Empty)
            {
                // Substring(4) removes the leading " AND", so " AND (x) AND a.use_stop_yn = 0"
                // becomes " WHERE (x) AND a.use_stop_yn = 0".
                strSql += " WHERE" + strWhere.Substring(4);
            }
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                strSql += " ORDER BY a.name ";
            }
            else
            {
                // The CASE puts code 0 first, then sorts the remaining units by name.
                strSql += " ORDER BY (CASE a.code WHEN 0 THEN 1 ELSE 2 END), a.name ";
            }

            // The previous table is disposed before it is replaced, because the grid is rebound to
            // the new one right after.
            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(strSql);
            // Gives the table a primary key on code; rows added later through ImportRow go into
            // this keyed table.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();

            // The "no results" notice appears only when a search text was given, not when the
            // table is simply empty.
            if ((m_dtTable.Rows.Count == 0) && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            if (m_dtTable.Rows.Count > 0)
            {
                // Focus moves to the grid only when there is a row to land on.
                dataGrid1.View.Focus();
            }
        }

        private string GetSelectSql()
        {
            string strSql = string.Empty;

            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                // The alias "a" is what the search fields ("a.code", "a.name") and the hide
                // condition refer to.
                strSql += " SELECT a.* FROM product_maker a";
            }
            else
            {
                strSql += " SELECT a.* FROM product_unit a";
            }

            return strSql;
        }

        /// <summary>
        /// 시트의 특정행 조회
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            long codeValue;
            // A code that is not a number ends the refresh silently; parsing also keeps the value
            // formatted into the SQL numeric.
            if (!long.TryParse(_code, out codeValue)) return;

            string strSql = string.Format("{0} WHERE a.code = {1}", GetSelectSql(), codeValue);
            DataRow drRefresh = GVar.Db.GetDataRow(strSql);

            // If the row no longer exists in the database, the grid is left as it is.
            if (drRefresh == null) return;

            // 행 갱신처리

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    {
                        // ImportRow appends at the end of the table, whatever the sort order, so
                        // the last list index is the new row and is selected.
                        m_dtTable.ImportRow(drRefresh);
                        dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                        // The total goes up locally instead of recounting the table.
                        m_countAll++;
                        RefreshDataCount();
                    }
                    break;
                case SaveMode.EDIT:
                    {
                        // Copies the refetched values over the cached row; any other save mode
                        // falls through and changes nothing.
                        GVar.Db.DataRowOverwrite(drRefresh, m_dtTable);
                    }
                    break;
            }
        }

        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no row is focused; callers treat null as "nothing selected".
            if (_rowHandle < 0) return null;

            DataRowView drView = dataGrid1.GetRow(_rowHandle) as DataRowView;
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                return drView.Row[m_dbObject.KeyField].ToString();
            }
            else
            {
                return drView.Row[m_dbObject_Unit.KeyField].ToString();
            }
        }

        /// <summary>
        /// 데이터 추가
        /// </summary>
        private void DataAdd()
        {
            ProductMakerSaveWindow win = new ProductMakerSaveWindow(SaveMode.ADDNEW, m_manageMode);
            win.Owner = this;
            // With continue enabled the dialog can save several records; SaveWindowHandler is
            // passed as the callback that refreshes the grid, so DataAdd itself does no grid
            // refresh after the dialog.
            win.IsShowContinue = true;
            win.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);

            bool? result = win.ShowDialog();
            // A cancelled or closed dialog does not mark the data as modified here; the callback
            // may still have done so.
            if (result == null || result == false) return;

            m_isModified = true;
        }

        /// <summary>
        /// Callback for the save window: refetches the saved row into the grid and records that
        /// data changed.
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
            m_isModified = true;
        }

        /// <summary>
        /// 데이터 수정
        /// </summary>
        private void DataEdit()
        {
            string strKeyValue = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (strKeyValue == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요."); return;
            }

            // 코드 0은 시스템의 기본 자료이므로, 수정에서는 제외한다.
            if (strKeyValue.Equals("0"))
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다."); return;
            }

            ProductMakerSaveWindow win = new ProductMakerSaveWindow(SaveMode.EDIT, m_manageMode);
            win.Owner = this;
            // The editor loads the record by this key as a string.
            win.Code = strKeyValue;

            bool? result = win.ShowDialog();
            if (result == null || result == false) return; // 저장하지 않고 창을 닫았을 경우

            // 그리드 갱신
            RefreshSheetRow(strKeyValue, SaveMode.EDIT);
            m_isModified = true;
        }

        /// <summary>
        /// 데이터 삭제
        /// </summary>
        private void DataDelete()
        {
            // 사용권한 체크
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true) == false)
            {
                return;
            }

            string strKeyValue = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (strKeyValue == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            MessageBoxResult result;
            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                result = MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품메이커 삭제");
            }
            else
            {
                result = MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품단위 삭제");
            }

            // Only an explicit No aborts; any other result goes on to delete.
            if (result == MessageBoxResult.No) return;

            if (m_manageMode == ProductMakerOrUnit.MAKER_MANGE)
            {
                // If the database delete fails, the grid, counts and modified flag are left
                // untouched.
                if (!m_dbObject.DeleteRow(strKeyValue))
                    return;
            }
            else
            {
                if (!m_dbObject_Unit.DeleteRow(strKeyValue))
                    return;
            }
            
            FloatMsg.Show("자료가 삭제되었습니다.", Owner);

            // 그리드 갱신
            GVar.Db.DataRowDelete(m_dtTable, strKeyValue);
            // After a button click focus sits on the button, so it is moved back to the grid.
            dataGrid1.View.Focus(); // 클릭의 경우에는 포커스 강제 세팅

            // Both counts drop by one locally.
            m_countAll--;
            RefreshDataCount();
            m_isModified = true;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private bool DataSelect()
        {

            // A null row means nothing is focused, and the window stays open.
            DataRowView drView = dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as DataRowView;
            if (drView == null) return false;

            // Units with use_stop_yn equal to 1 are hidden units and cannot be picked; makers skip
            // this check.
            if (m_manageMode == ProductMakerOrUnit.UNIT_MANAGE && int.Parse(drView.Row["use_stop_yn"].ToString()) == 1)
            {
                MsgBox.ShowInformation(this, "숨긴 단위는 선택할 수 없습니다.", "재선택");
                return false;
            }

            // Code_Result is set only for an accepted selection, so a refused entry is never returned.
            Code_Result = int.Parse(drView.Row["code"].ToString());

            // Setting DialogResult on a window shown as a dialog returns true to the caller, which
            // then reads Code_Result.
            this.DialogResult = true;
            Close();
            return true;
        }

        #endregion

        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When nothing was deselected, as on the first assignment, it returns without saving
            // or querying.
            if (e.RemovedItems.Count == 0) return;

            if (cmbHideData.SelectedValue != null)
            {
                // The selected index is saved as text in the form config under "cmbHideData".
                m_cfgForm.SetValue("cmbHideData", cmbHideData.SelectedIndex.ToString());
            }
            else
            {
                // With no selection, the stored value is written back unchanged, defaulting to
                // "0", so the setting is kept.
                m_cfgForm.SetValue("cmbHideData", m_cfgForm.GetValue("cmbHideData", "0"));
            }
            // Every real change of the hide filter runs a new query.
            ControlsUtil.PerformClick(btnQuery);
        }
    }
}
