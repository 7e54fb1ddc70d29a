/*
 * A maintenance window for one of two category-group tables, chosen by the cmbCate index: 0
 * selects product_category2 and 1 selects product_category3. Loading checks permissions, registers
 * the search fields and styles the grid. Rendering checks view permission, counts all rows in the
 * current table and runs the first query. DataQuery reloads m_dtTable from the current table name
 * plus an optional search filter. Add and edit open ProductCategoryGroupSaveWindow and then
 * re-read only the affected row, while delete removes the row from the database and then from
 * m_dtTable. Each change updates m_countAll and sets m_isModified, so closing returns DialogResult
 * true to the caller.
 */
using System;
using System.Data;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;

using ZalneVia;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// 창을 여는 편집 상태 (NONE: 따로 지정 없음)
    /// </summary>
    public enum EditState { NONE = 0 }

    /// <summary>
    /// 부품 분류 그룹 설정
    /// </summary>
    public partial class ProductCategoryGroupManageWindow : Window
    {
        //==================================================================================
        // DB 관리 객체 선언
        private ProductCategoryGroupTable m_dbObject;

        /// <summary>
        /// Null until the first DataQuery. It is rebuilt on every query and patched in place by
        /// RefreshSheetRow and DataDelete, and RefreshDataCount reads its row count.
        /// </summary>
        private DataTable m_dtTable; // 테이블 획득 목적의 DataTable

        // 창 설정정보 관리 객체 (화면/컬럼/검색도구)
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Both configs are keyed from the window's type name; the grid config and the search tool
        /// derive their keys from m_cfgForm.GetID().
        /// </summary>
        private IConfigManager m_cfgGrid;

        private FindSetupWindow m_FindSetupWindow; // 데이터 검색 도구 (작업 편의상 열때부터 인스턴스를 만든다.)

        /// <summary>
        /// Counts every row in the current table regardless of the search filter, and stays -1
        /// until ContentRendered counts it. It is shown beside the filtered count from m_dtTable.
        /// </summary>
        private int m_countAll = -1;

        /// <summary>
        /// Set by any successful add, edit or delete; Window_Closing turns it into DialogResult
        /// true.
        /// </summary>
        private bool m_isModified = false; // 부모창에서 종류는 그룹 변경 때문에 설정 정보가 변경되었는지 여부 파악
        //==================================================================================

        /// <summary>
        /// 생성자
        /// </summary>
        public ProductCategoryGroupManageWindow(EditState _editState) : this((int)_editState)
        {
        }

        /// <param name="_cateIndex">관리할 부품 그룹 종류</param>
        public ProductCategoryGroupManageWindow(int _cateIndex = 0)
        {
            //------------------------------------------------------------
            // [내장 객체 초기화]
            //------------------------------------------------------------
            InitializeComponent(); // 창 초기화
            //------------------------------------------------------------

            //------------------------------------------------------------
            // [create object]
            //------------------------------------------------------------
            m_dbObject = new ProductCategoryGroupTable(GVar.Db);

            // Config keys use the class name, so each window type keeps its own saved layout.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            //------------------------------------------------------------

            cmbCate.SelectedIndex = _cateIndex;
        }

        //=================================================================================
        #region [Window 기본]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed load check closes the window before the grid or search tool is used.
            if (InitControls() == false)
            {
                this.Close(); return;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //------------------------------------------------------------
            // [권한 부여]
            //------------------------------------------------------------
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                // Without view permission the window closes before counting or querying.
                Close(); return;
            }
            //------------------------------------------------------------

            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);

            // The first query goes through the Query button, so it takes the same path as F5.
            ControlsUtil.PerformClick(btnQuery);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Common closing work runs first, then the grid layout is saved and the search tool
            // closed.
            GMod.WindowClosingCommon(this, m_cfgForm);

            dataGrid1.MjSaveLayout(); // 목록 설정정보 저장 (반드시 창이 닫히기 전에 해야한다!)
            m_FindSetupWindow.Close();

            if(m_isModified == true)
            {
                // A caller that opened this with ShowDialog gets true only if something was added,
                // edited or deleted.
                DialogResult = true;
            }
        }
        #endregion
        //==================================================================================
        #region [Event Handler]
        /// <summary>
        /// * 창 키 누를 때
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2: // [추가]
                    // Any function key or Escape pressed with a modifier returns unhandled.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnAdd);
                    e.Handled = true;
                    break;

                case Key.F3: // [수정]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnEdit);
                    e.Handled = true;
                    break;

                case Key.F4: // [삭제]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnDel);
                    e.Handled = true;
                    break;

                case Key.F5: // [조회(재조회)]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;

                case Key.F7: // [인쇄]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;

                case Key.F8: // [출력]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnExcel);
                    e.Handled = true;
                    break;

                case Key.Escape: // [닫기]
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// 검색하기
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        /// <summary>
        /// 신규 상품 추가
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }

        /// <summary>
        /// 선택한 품목 수정
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit();
        }

        /// <summary>
        /// 선택한 품목 삭제
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            DataDelete();
        }

        /// <summary>
        /// 인쇄
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the "(GV)PrintYn" permission; without it a notice is shown and
            // nothing prints.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent printContent = new MjWpfControls.MjDataGridPrintContent();
            // The title gets the 1-based group number appended, so index 1 prints the window title
            // followed by "2".
            printContent.Header.Title = Title + (cmbCate.SelectedIndex + 1).ToString();
            printContent.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            printContent.IsLandscape = true;
            dataGrid1.PrintDialog(printContent);
        }

        /// <summary>
        /// 출력하기
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid's current contents.
            GMod.ExportToExcel(dataGrid1, false, "");
        }

        private void cmbCate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change with nothing removed returns early, so no table switch, recount
            // or query happens. This applies when the constructor sets the index on a combo that
            // had no prior selection.
            if (e.RemovedItems.Count == 0) return;

            switch (cmbCate.SelectedIndex)
            {
                case 0:
                    // Only indexes 0 and 1 switch tables; any other index keeps the previous table
                    // name.
                    m_dbObject.TableName = "product_category2";
                    break;

                case 1:
                    m_dbObject.TableName = "product_category3";
                    break;
            }

            // The total is recounted because it belongs to the newly chosen table.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);

            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// 상품 그룹 도움말
        /// </summary>
        private void btnCate_Click(object sender, RoutedEventArgs e)
        {
            // Shows the help text with the application's product name as the caption.
            MsgBox.ShowInformation("부품 그룹은 총 2가지가 있으며 각 그룹별로 항목을 정리할 수 있습니다.", GMod.GetApplicationProductName());
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // Opens the search-field setup anchored to its button.
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        /// <summary>
        /// 항목수 보여주기
        /// </summary>
        private void RefreshDataCount()
        {
            // Both counts use "#,##0", so 12345 shows as "12,345". This needs m_dtTable to be set,
            // so it runs only after a query.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // A double-click with any mouse button opens edit for the focused row.
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the grid is marked handled and opens edit, like a double-click.
            if (e.Key == Key.Enter) { e.Handled = true; ControlsUtil.PerformClick(btnEdit); }
        }

        /// <summary>
        /// 닫기
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        //==================================================================================
        #region [User Functions]
        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        private bool InitControls()
        {
            //------------------------------------------------------------
            // [권한 부여]
            //------------------------------------------------------------
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false) return false;
            //------------------------------------------------------------

            //------------------------------------------------------------
            // 데이터 검색 설정 초기화 (!!!주의!!! 시트초기화시 데이터 검색도구도 초기화함. 그러므로 시트 초기화 후에 꼭 이 함수를 호출해야함.)
            //------------------------------------------------------------
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.EQUAL_TO, true);
            // The name field matches by prefix, the code field by equality, and remarks use the
            // default operator.
            m_FindSetupWindow.AddA("a.name", "그룹명", FindSetupWindow.OperatorType.STARTS_WITH, true);
            m_FindSetupWindow.AddA("a.remarks", "비고");

            m_FindSetupWindow.LoadRecentSetting(); // 창 설정이 있으면 불러오기 닫을땐 GMod.WindowClosingCommon()가 담당
            m_FindSetupWindow.Owner = this.Owner; // 이 함수를 사용하지 않으면 FindSetupWindow가 이 창보다 가려질 수 있다.
            //------------------------------------------------------------

            InitSpread(); // 스프레드 초기화

            // The search tool and grid are ready only when this returns true.
            return true;
        }

        /// <summary>
        /// 스프레드 시트 초기화
        /// </summary>
        private void InitSpread()
        {
            // The grid is read-only; all changes go through the save window.
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.READ_ONLY, MjWpfControls.MjDataGrid.CustomSummaryType.NONE, true, null);
        }

        /// <summary>
        /// 데이터 조회
        /// </summary>
        private void DataQuery()
        {
            //----------------------------------------------------------------------
            // 1. 시트 조회
            //----------------------------------------------------------------------
            string SQL = GetSelectSql();

            // 검색 조건을 추가한다.
            string tmpWhere = string.Empty; // 문장제일뒤를 제거해야될 경우를 위해서 임시저장용 변수.

            // * 데이터 검색 설정에 설정된 내용을 검색 SQL에 반영한다. ADDED ON 20160626 
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                // A filter is added only when the box is non-empty and at least one search field
                // is selected; the text is not trimmed. For example, tmpWhere " AND (x)" becomes "
                // WHERE (x)" after Substring(4) drops " AND".
                tmpWhere += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";
            }

            // * Where 조건의 첫 문구 'AND'를 'WHERE'로 변경
            if (tmpWhere != string.Empty) SQL += " WHERE" + tmpWhere.Substring(4);

            // Rows are sorted by code, which RefreshSheetRow relies on only for lookups, not for
            // position.
            SQL += " ORDER BY a.code "; // 정렬 조건 추가

            // 데이터 테이블 재생성 - 작업 목적 (2줄 해야될 것을 1줄로 하였음.)
            if (m_dtTable != null) m_dtTable.Dispose();
            // The previous table is disposed before the new one replaces it.
            m_dtTable = GVar.Db.GetDataTable(SQL); // 검색 속도에 차이는 없는거 같다.
            // Gives m_dtTable a primary key on code, used by the later per-row key lookups.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });

            // Rebinding the grid replaces the previous result set entirely.
            dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();

            // The empty-result notice appears only when a search text was entered, not for an
            // empty table with no filter.
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            // Focus moves to the grid only when there is at least one row to act on.
            if (m_dtTable.Rows.Count > 0)
            {
                // 시트에 포커스 주기
                dataGrid1.View.Focus();
            }
            //----------------------------------------------------------------------
        }

        /// <summary>
        /// 항목의 SELECT SQL문을 보내주자
        /// </summary>
        private string GetSelectSql()
        {
            // Returns only SELECT and FROM with alias a, so callers must append their own WHERE
            // and ORDER BY.
            string SQL = string.Empty;

            SQL += " SELECT a.* ";
            SQL += string.Format(" FROM {0} a ", m_dbObject.TableName);

            return SQL;
        }

        /// <summary>
        /// 해당 코드에 해당하는 행만 재조회
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            long codeValue;
            // A non-numeric code is ignored, which also keeps it out of the SQL text.
            if (long.TryParse(_code, out codeValue) == false) return;

            string SQL = string.Format("{0} WHERE a.code = {1}", GetSelectSql(), codeValue);
            // If the row is no longer found, the sheet is left unchanged.
            DataRow row = GVar.Db.GetDataRow(SQL);

            if (row == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // A new row is appended at the end of m_dtTable and the grid selects the last
                    // list index; the total goes up by one and both counts are redrawn.
                    m_dtTable.ImportRow(row);                                      // 변경/추가된 행 붙여넣기
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1); // 포커싱은 마지막 행으로 이동
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    // An edited row replaces its existing copy in m_dtTable; the counts stay the
                    // same.
                    GVar.Db.DataRowOverwrite(row, m_dtTable);
                    break;
            }
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// 지정된 행의 KeyField 값 구하기
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no row is focused, and null tells callers that nothing is
            // selected.
            if (_rowHandle < 0) return null;

            // Reads the table object's key column from the row behind the grid handle and returns
            // it as text.
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// 품목 추가
        /// </summary>
        private void DataAdd()
        {
            // SaveWindowHandler is passed as the callback, so added rows are refreshed there
            // rather than after ShowDialog returns.
            var wnd = new ProductCategoryGroupSaveWindow(SaveMode.ADDNEW, m_dbObject.TableName)
            {
                Owner = this,
                IsShowContinue = true,
                CallerHandler = new SaveWindowDelegate(SaveWindowHandler)
            };

            // Cancelling returns without marking a change here; saves made earlier through the
            // callback have already set m_isModified.
            if (wnd.ShowDialog() != true) return; // 저장 취소시 종료

            m_isModified = true;
        }

        /// <summary>
        /// 품목 추가창 Callback
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Adds or overwrites just the saved row instead of re-running the whole query.
            RefreshSheetRow(_code, _saveMode); // 조회된 것만 재조회
            m_isModified = true;
        }
        //---------------------------------------------
        /// <summary>
        /// 품목 수정
        /// </summary>
        private void DataEdit()
        {
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null) { MessageBox.Show("수정할 자료를 먼저 선택해주세요."); return; }
            // Code "0" is blocked from editing.
            if (code.Equals("0")) { MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다."); return; }

            var wnd = new ProductCategoryGroupSaveWindow(SaveMode.EDIT, m_dbObject.TableName)
            {
                Owner = this,
                Code = code,
            };
            // Only a true dialog result leads to re-reading the row.
            if (wnd.ShowDialog() != true) return; // 저장 취소시 종료

            RefreshSheetRow(code, SaveMode.EDIT); // 조회된 것만 재조회
            m_isModified = true;
        }
        //---------------------------------------------
        /// <summary>
        /// 품목 삭제
        /// </summary>
        private void DataDelete()
        {
            //------------------------------------------------------------
            // [권한 체크]
            //------------------------------------------------------------
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true) == false)
            {
                // Without delete permission nothing happens here.
                return;
            }
            //------------------------------------------------------------

            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null) { MessageBox.Show("삭제할 자료를 먼저 선택해주세요."); return; }

            // Answering No leaves both the database and the grid unchanged.
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품 삭제") == MessageBoxResult.No) return; // 사용자가 삭제 취소시 종료

            // If the database delete fails, the row stays in m_dtTable and the counts are
            // unchanged.
            if (m_dbObject.DeleteRow(code) == false) return;

            // The confirmation appears over the owner window.
            FloatMsg.Show("자료가 삭제되었습니다.", this.Owner);
            // Removes the row with this code from m_dtTable so the grid matches the database.
            GVar.Db.DataRowDelete(m_dtTable, code);

            dataGrid1.View.Focus();

            // The total drops by one to match the deleted row, and both counts are redrawn.
            m_countAll--;
            RefreshDataCount();

            m_isModified = true;
        }
        #endregion
        //==================================================================================
    }
}
