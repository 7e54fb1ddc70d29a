/*
 * Lists insurance rows in a grid and lets the user add, edit, delete, print and export them. Once
 * the authority check passes on first render, the window counts every row in the table and then
 * runs the query path. btnQuery_Click builds SQL from GetSqlSelect plus the search box condition,
 * loads the result into m_dtTable and binds it to the grid. Add and edit open InsuranceSaveWindow
 * as a dialog; after a confirmed save, RefreshSheetRow re-reads just that row and merges it into
 * m_dtTable rather than re-running the whole query. m_countAll and m_dtTable feed
 * RefreshDataCount, and on close m_isDataModified becomes the DialogResult.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Threading;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfControls;

using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// InsuranceManageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InsuranceManageWindow : Window
    {
        /// <summary>
        /// Shared by the delete path (DeleteRow) and GetRowKey (KeyField) to reach the insurance
        /// table.
        /// </summary>
        private InsuranceTable m_dbObject;
        /// <summary>
        /// Rows currently shown in the grid; replaced on every query and patched in place by
        /// RefreshSheetRow and DataDelete.
        /// </summary>
        private DataTable m_dtTable;

        /// <summary>
        /// Count for the whole table, independent of any search. It is set in
        /// Window_ContentRendered, then raised by one per add and lowered by one per delete rather
        /// than recounted.
        /// </summary>
        private int m_countAll = -1;			// 전체 자료 수

        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        /// <summary>
        /// Set after any successful add, edit or delete; reported as DialogResult when the window
        /// closes.
        /// </summary>
        private bool m_isDataModified = false;

        //------------------------------------------------------------------------------------------------------------
        #region << 생성자 >>

        /// <summary>
        /// 생성자
        /// </summary>
        public InsuranceManageWindow()
        {
            InitializeComponent();

            // 변수 초기화
            m_dbObject = new InsuranceTable(GVar.Db);

            // The grid config is looked up through the form config's ID, so m_cfgForm must be
            // assigned before m_cfgGrid.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        #region << 윈도우 이벤트 핸들러 - Window_Loaded, Window_ContentRendered, Window_Closing, Window_PreviewKeyDown >>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before the grid or search box is
            // set up.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }
            // 스프레드 초기화
            this.InitSpread();

            // 검색 관리자 설정을 한다.
            ArrayList items = new ArrayList();
            // Field names carry alias a because the search box's SQL is pasted into the WHERE
            // clause of GetSqlSelect's query, which aliases insurance as a.
            items.Add(new UserControls.SearchManageBox.SearchItem("a.code", "코드", true));
            items.Add(new UserControls.SearchManageBox.SearchItem("a.name", "옵션명", false));
            items.Add(new UserControls.SearchManageBox.SearchItem("a.remarks", "비고", false));
            this.searchManageBox.Setting(items, 1, m_cfgForm);
        }

        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NORMAL_VIEWONLY);
            // The creator and updater combo columns each get their own employee item list from the
            // database.
            this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Authority is checked after rendering, so a refusal closes an already visible window;
            // the count and the first query run only when access is granted.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                this.Close();
                return;
            }

            // 전체 자료 수 구하기
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "");

            // 자료조회
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Shared closing work and the grid layout save run before DialogResult is set.
            GMod.WindowClosingCommon(this, m_cfgForm);
            this.dataGrid1.MjSaveLayout();

            // Tells the opener whether any add, edit or delete succeeded while this window was
            // open.
            this.DialogResult = m_isDataModified;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each listed key fires its button only when no modifier is held and is then marked
            // handled; modified presses pass on. F6 is matched but left unhandled.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 신규
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 수정
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 삭제
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 조회
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 인쇄 (F7)
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 엑셀 (F8)
                        ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 닫기
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
                case Key.F6:
                    break;
            }
        }
        #endregion

        #region << btnQuery_Click : 자료조회 >>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // select 구문 생성
            string strSql = GetSqlSelect();

            // where 구문 생성
            string strWhere = string.Empty;

            // 검색조건 구문 생성
            if (this.searchManageBox.IsEmpty() == false)
            {
                strWhere += string.Format(" AND ({0})", this.searchManageBox.GetSQL());
            }

            // 결과가 0건이 아니면 SQL구문에 WHERE조건을 붙인다.
            if (strWhere != string.Empty)
            {
                // Example: strWhere " AND (a.code = 1)" becomes " (a.code = 1)" after
                // Substring(4), giving "SELECT a.* FROM insurance AS a WHERE (a.code = 1) ORDER BY
                // a.code".
                strSql += " WHERE" + strWhere.Substring(4);     // 보여주는 것만 'AND'를 제외하느라 4글자를 잘라준다.
            }

            // order by 구문 생성
            strSql += " ORDER BY a.code";

            // The previous result table is disposed before the new one replaces it.
            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(strSql);

            // primary key 설정
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");       // 키필드를 생성하여 GetDataRow 메소드가 동작할 수 있도록 한다.

            // Grid에 ItemSource 설정
            this.dataGrid1.ItemsSource = m_dtTable;	// 스프레드 관리테이블 설정

            // 건수표시
            this.RefreshDataCount();

            // 조회결과가 0건이면 Floating 메시지창 출력
            if (m_dtTable.Rows.Count == 0 && this.searchManageBox.IsEmpty() == false)
            {
                // The no-result notice appears only when a search condition was applied; an empty
                // table with no filter shows nothing.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
            // Focus moves to the grid only when there is a row to land on.
            if (m_dtTable.Rows.Count > 0)
            {
                this.dataGrid1.View.Focus();
            }
        }

        /// <summary>
        /// 화면에서 사용할 쿼리문을 반환한다.
        /// </summary>
        /// <returns>쿼리문</returns>
        private string GetSqlSelect()
        {
            // select 구문 생성
            string strSql = "SELECT a.* FROM insurance AS a";

            return strSql;
        }
        #endregion

        #region << btnEdit_Click : 자료수정 >>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // GetRowKey returns null when no row is focused (negative handle).
            string code = GetRowKey(this.dataGrid1.View.FocusedRowHandle);

            // 선택된 자료 없는지 검사
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // Code "0" is refused here, before the dialog opens.
            if (code.Equals("0"))
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            InsuranceSaveWindow winSave = new InsuranceSaveWindow(SaveMode.EDIT);
            winSave.Owner = this;
            winSave.Code = code;

            // Only a confirmed save marks the data as modified and patches the grid.
            if (winSave.ShowDialog() != true) return;
            m_isDataModified = true;

            // 그리드 갱신
            RefreshSheetRow(code, SaveMode.EDIT);
        }

        /// <summary>
        /// Re-reads one row by code and merges it into m_dtTable. ADDNEW imports it at the end,
        /// selects it and raises the total; EDIT overwrites the matching row. A non-numeric code or
        /// a missing row leaves the grid as it was. For example, an empty code string fails
        /// TryParse and the method returns at once.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            long codeValue;
            if (long.TryParse(_code, out codeValue) == false) return;

            // Only the parsed long is written into the SQL text.
            string strSql = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), codeValue);
            DataRow editedRow = GVar.Db.GetDataRow(strSql);
            if (editedRow == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:           // 신규인 경우
                    // 데이타 테이블에 추가해준다.
                    m_dtTable.ImportRow(editedRow);

                    // 추가된 자료에 포커스를 준다.
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);

                    // 건수를 증가시킨다.
                    m_countAll++;
                    RefreshDataCount();
                    break;
                // Editing changes neither count; DataRowOverwrite is given the whole table to
                // place the fresh row in.
                case SaveMode.EDIT:             // 수정인 경우
                    // 수정된 자료로 덮어쓴다.
                    GVar.Db.DataRowOverwrite(editedRow, m_dtTable);
                    break;
            }
        }
        #endregion
        #region << btnAdd_Click : 자료추가 >>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            InsuranceSaveWindow winSave = new InsuranceSaveWindow(SaveMode.ADDNEW);
            winSave.Owner = this;

            if (winSave.ShowDialog() != true) return;
            m_isDataModified = true;

            // The save window hands the saved code back through its Code property.
            string cretedCode = winSave.Code;

            // 그리드 갱신
            RefreshSheetRow(cretedCode, SaveMode.ADDNEW);
        }
        #endregion
        #region << btnDel_Click : 자료삭제 >>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Deleting needs DEL authority, which is separate from the view authority checked on
            // open.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true) == false) return;

            DataDelete(this.dataGrid1.View.FocusedRowHandle);
        }

        /// <summary>
        /// 자료를 삭제한다.
        /// </summary>
        /// <param name="_rowHandle">행 핸들</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private bool DataDelete(int _rowHandle)
        {
            // The focused row's key is also the id used for both the database delete and the local
            // row removal.
            string id = GetRowKey(_rowHandle);

            // 선택된 자료가 없는지 검사
            if (id == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            // 삭제 의사를 다시 확인
            MessageBoxResult msgResult = MsgBox.ShowYesNo(
                "선택된 자료를 정말로 삭제하시겠습니까?",
                "사업장분류 삭제");
            // Any answer other than No goes on to the delete.
            if (msgResult == MessageBoxResult.No) return false;

            // 삭제
            if (m_dbObject.DeleteRow(id) == false) return false;

            // Reached only when the database delete succeeded; the local row is then removed by
            // the same id.
            m_isDataModified = true;

            FloatMsg.Show("자료가 삭제되었습니다.", this);

            // 화면내의 테이블에서 해당자료행 삭제
            GVar.Db.DataRowDelete(m_dtTable, id);
            this.dataGrid1.View.Focus();

            // 전체 자료 수 감소
            m_countAll--;
            RefreshDataCount();

            return true;
        }
        #endregion

        #region << btnPrint_Click : 자료인쇄 >>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // 인쇄 권한 확인
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            // 관리대장 이름 및 조회조건 설정
            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            // The print header uses the window title and the logged-in user's office name.
            printContent.Header.Title = this.Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;

            this.dataGrid1.PrintDialog(printContent);
        }
        #endregion
        #region << btnExcel_Click : 엑셀변환 >>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Export works from the grid control itself, so it follows what the grid currently
            // shows.
            GMod.ExportToExcel(this.dataGrid1);
        }
        #endregion
        #region << btnClose_Click : 닫기 >>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region << SearchManageBox >>

        private void searchManageBox_Query(object sender, EventArgs e)
        {
            // The search box's query event reuses the whole btnQuery path, including the count
            // refresh.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        #endregion

        #region << GetRowKey : 지정된 행(row)의 키필드 위치의 자료를 구한다. >>
        /// <summary>
        /// 지정된 행(row)의 키필드 위치의 자료를 구한다.
        /// </summary>
        /// <param name="_rowHandle">핸들러(행)</param>
        /// <returns>데이타</returns>
        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no row; callers treat null as nothing selected.
            if (_rowHandle < 0) return null;

            // The grid row is read as a DataRowView over m_dtTable, and the key field value is
            // returned as a string.
            return (this.dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }
        #endregion
        #region << 건수 표시 : RefreshDataCount()  >>

        private void RefreshDataCount()
        {
            // 전체자료수 표시
            txtDataCntAll.Text = m_countAll.ToString("#,##0");

            // 조회된 자료수 표시
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }
        #endregion

        #region << dataGrid view : RowDoubleClick 행더블클릭 >>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left double-click opens the edit dialog.
            if (e.ChangedButton != MouseButton.Left) return;

            btnEdit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {   // 엔터는 그리드에서 강제 자료수정처리
                // Handled is set first so the grid does not also act on Enter.
                e.Handled = true;
                btnEdit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }
        //------------------------------------------------------------------------------------------------------------
    }
}
