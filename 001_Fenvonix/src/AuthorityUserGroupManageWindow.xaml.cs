/*
 * Lists authority user groups in a grid; adding and editing open a separate save window, and
 * deleting acts on the focused row. The constructor sets up the table object, the per-user form
 * and grid settings and a find-setup window that lives as long as this form. Loaded runs the
 * common setup and closes the window if that fails. ContentRendered reads the total row count and
 * runs the first query. Each query rebuilds m_dtTable. After an add, edit or delete only the
 * affected row and the counts are updated, and m_isModified makes the window return a true
 * DialogResult on close.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// AuthorityUserGroupManageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AuthorityUserGroupManageWindow : Window
    {
        AuthorityUserGroupTable m_dbObject;
        /// <summary>
        /// Grid source; replaced on every query, and the previous table is disposed first.
        /// </summary>
        DataTable m_dtTable = null;
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        FindSetupWindow m_FindSetupWindow;
        /// <summary>
        /// Total row count, -1 until ContentRendered reads it. After that it is adjusted by one on
        /// each add and delete instead of being read again.
        /// </summary>
        int m_countAll = -1;
        /// <summary>
        /// Set by any successful add, edit or delete and turned into DialogResult on close.
        /// </summary>
        bool m_isModified = false;

        public AuthorityUserGroupManageWindow()
        {
            InitializeComponent();

            m_dbObject = new AuthorityUserGroupTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // The grid settings are keyed by the form settings ID, and the find-setup settings by
            // that ID plus "_FindSetup".
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind,
                                    GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
        }

        #region ● 이벤트 처리기

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common form setup fails, the window closes before any query runs.
            if (InitControls() == false)
            {
                Close();
                return;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // An empty condition counts the whole table, so this figure is shown next to the
            // filtered count that the query produces.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "", false);

            ControlsUtil.PerformClick(btnQuery); // 첫번째 자료 조회
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            // Saves the grid layout, then closes the find-setup window, which is only shown and
            // hidden while this form is open.
            dataGrid1.MjSaveLayout();
            m_FindSetupWindow.Close();

            if (m_isModified == true)
            {
                DialogResult = true;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {

                case Key.F2: //[F2] 추가
                    // Each function key acts only when no modifier is held, and it goes through
                    // its button so the same checks run.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnAdd);
                    e.Handled = true;
                    break;

                case Key.F3: //[F3] 수정
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnEdit);
                    e.Handled = true;
                    break;

                case Key.F4: //[F4] 삭제
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnDel);
                    e.Handled = true;
                    break;

                case Key.F5: //[F5] 조회
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;

                case Key.F7: //[F7] 인쇄
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;

                case Key.F8: //[F8] 엑셀
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnExcel);
                    e.Handled = true;
                    break;
            }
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
            // Printing stops with a message unless GVar.Auth grants VIEW_OR_USE for the print key.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n" +
                                       "프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            printContent.Header.Title = this.Title;
            printContent.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            // The header carries the window title and the login office name, and the page is
            // printed landscape.
            printContent.IsLandscape = true;

            dataGrid1.PrintDialog(printContent, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid1);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query.
            if (e.Key == Key.Return) // 엔터키 누르면 조회 처리
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // 더블클릭하면 수정처리
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 엔터키가 눌리면 수정처리
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        #endregion

        /// <summary><br />
        /// 개    요 : 폼 관련 초기화<br />
        /// 상세설명 : 공통 폼 초기화 후 검색 설정 항목과 그리드를 초기화<br />
        /// </summary>
        /// <returns></returns>
        private bool InitControls()
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                return false;
            }

            // Three searchable columns are registered before LoadRecentSetting is called, and only
            // the code column is passed true.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.LIKE_RIGHT, true);
            m_FindSetupWindow.AddA("a.name", "권한그룹명", FindSetupWindow.OperatorType.LIKE_BOTH, false);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE_BOTH, false);
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this.Owner;

            InitSpread();

            return true;
        }

        /// <summary><br />
        /// 개    요 : 스프레드 초기화<br />
        /// 상세설명 : 그리드 설정 정보를 이용하여 스프레드의 스타일을 지정<br />
        /// </summary>
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);
        }

        #region ● 자료의 조회 및 변경 처리

        /// <summary><br />
        /// 개    요 : 폼 데이터 조회<br />
        /// 상세설명 : 스프레드에 출력할 DataSet 구해서 스프레드에 출력 처리<br />
        /// </summary>
        private void DataQuery()
        {
            string sql = GetSelectSql();

            // where 조건문 만들기
            string where = string.Empty;
            where += " AND code <> 0";

            // The find condition is added only when there is text and at least one search column
            // is selected; otherwise all rows except code 0 are listed.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                where += string.Format(" AND ( {0} )", m_FindSetupWindow.GetSQL(txtFind.Text));
            }

            // where 조건문 추가
            if (where != string.Empty)
            {
                // Every condition is built with a leading " AND", and Substring(4) removes the
                // first one. Example: " AND code <> 0 AND ( x )" becomes " WHERE code <> 0 AND ( x
                // )".
                sql += " WHERE" + where.Substring(4);
            }

            //정렬조건 추가
            sql += " ORDER BY a.code ";

            // 자료 불러오기
            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(sql);
            // A primary key on code gives each row a unique key. The later single-row refresh and
            // delete look rows up by that code value.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid1.ItemsSource = m_dtTable;

            // The total stays as read earlier, and the active count becomes the rows just loaded.
            RefreshDataCount();

            //조회된 자료가 없을 경우 메시지 표시
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                // The empty-result notice appears only for a text search, not for an empty
                // unfiltered list.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            if (m_dtTable.Rows.Count > 0)
            {
                //첫번째 줄로 포커스 이동
                dataGrid1.View.Focus();
            }
        }

        /// <summary>
        /// Has no WHERE clause, so DataQuery and RefreshSheetRow each append their own.
        /// </summary>
        private string GetSelectSql()
        {
            string sql = string.Empty +
                " SELECT a.* " +
                " FROM authority_user_group a";

            return sql;
        }

        /// <summary><br />
        /// 개    요 : 스프레드의 한 줄 자료 갱신<br />
        /// 상세설명 : 추가/변경된 한 줄의 자료를 읽어 반영<br />
        /// </summary>
        /// <param name="_code">등록/수정된 자료의 코드</param>
        /// <param name="_savemode">추가인지 수정인지 여부</param>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Re-reads the saved row by code. If it is no longer found, the grid and m_isModified
            // stay as they are.
            string sql = string.Format("{0} WHERE a.code = {1}", GetSelectSql(), _code);
            DataRow dr = GVar.Db.GetDataRow(sql);
            if (dr == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW: //자료추가일 경우
                    // ImportRow appends the row at the end of the table, so selection moves to the
                    // last list index.
                    m_dtTable.ImportRow(dr);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    // One row was added, so the total goes up by one without another count query.
                    m_countAll++;
                    RefreshDataCount();
                    break;

                case SaveMode.EDIT: //자료수정일 경우
                    // An edit overwrites the matching row in place, and the counts do not change.
                    GVar.Db.DataRowOverwrite(dr, m_dtTable);
                    break;
            }

            m_isModified = true;
        }

        /// <summary><br />
        /// 개    요 : 선택줄의 키 반환<br />
        /// 상세설명 : 선택 줄의 키를 반환<br />
        /// </summary>
        /// <returns>선택줄의 키</returns>
        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no row is focused; callers read the null as nothing
            // selected.
            if (_rowHandle < 0) return null;
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();   //선택줄의 키 반환
        }

        /// <summary><br />
        /// 개    요 : 자료 갯수 출력<br />
        /// 상세설명 : 스프레드의 출력 행수와 전체 행수를 출력<br />
        /// </summary>
        private void RefreshDataCount()
        {
            // "#,##0" groups thousands: 1234 is shown as "1,234".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void DataAdd()
        {
            AuthorityUserGroupSaveWindow window = new AuthorityUserGroupSaveWindow(SaveMode.ADDNEW);
            window.Owner = this;
            // The save window can report saved codes through SaveWindowHandler, and a true dialog
            // result also refreshes the returned code as a new row.
            window.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            if (window.ShowDialog() != true) return;

            string code = window.Code;
            RefreshSheetRow(code, SaveMode.ADDNEW);
        }

        private void DataEdit()
        {
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // The code-0 row is refused for editing before the save window opens.
            if (code.Equals("0") == true)
            {
                System.Windows.MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            AuthorityUserGroupSaveWindow window = new AuthorityUserGroupSaveWindow(SaveMode.EDIT);
            window.Owner = this;
            window.Code = code;
            if (window.ShowDialog() != true) return;

            RefreshSheetRow(code, SaveMode.EDIT);
        }

        private void DataDelete()
        {
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (code == null)
            {
                System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "권한 사용자 그룹") == MessageBoxResult.No) return;

            // If the database delete reports failure, the grid and counts are left unchanged.
            if (m_dbObject.DeleteRow(code, false) == false) return;

            FloatMsg.Show("자료가 삭제되었습니다.", Owner);

            // Removes the row from the local table by code and lowers the total by one, so no new
            // query is needed.
            GVar.Db.DataRowDelete(m_dtTable, code);
            dataGrid1.View.Focus();
            m_countAll--;
            RefreshDataCount();

            m_isModified = true;
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Imports the reported code as a new grid row and marks the list as modified.
            RefreshSheetRow(_code, SaveMode.ADDNEW);
            m_isModified = true;
        }

        #endregion
    }
}
