/*
 * Lists and maintains customer category rows in one of three tables, chosen by the combo box
 * index. The constructor picks the index, and the combo handler switches the table name on the
 * shared table object. ContentRendered checks view rights, counts the rows and runs the first
 * query. Add and edit open a save dialog and then re-read only the saved row into the shared
 * DataTable, while delete removes the row from the database and then from that table. A successful
 * add, edit or delete sets a flag, and closing then reports a true dialog result.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Data;

using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// 거래처 분류 1~3 (CustomerCategoryManageWindow 의 분류 콤보 순서)
    /// </summary>
    public enum CUSTCATETYPE_ORDER { FIRST = 0, SECOND = 1, THIRD = 2 }

    /// <summary>
    /// 거래처 분류 테이블 customer_category, customer_category2, customer_category3 (분류 콤보 순서)
    /// </summary>
    public enum CustomerCategoryType { CUSTOMER_CATEGORY = 0, CUSTOMER_CATEGORY2 = 1, CUSTOMER_CATEGORY3 = 2 }

    /// <summary>
    /// CustomerCategoryManageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerCategoryManageWindow : Window
    {
        // 전역변수

        private Fenvonix.DbObject.CustomerCategoryTable m_dbObject;
        /// <summary>
        /// Current query result bound to the grid; each query disposes and replaces it, and add,
        /// edit and delete then change it in place.
        /// </summary>
        private System.Data.DataTable m_dtTable;
        /// <summary>
        /// Per-user form settings; the constructor also uses its ID as the key for the grid layout
        /// settings and the find setup settings.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;						// 폼 기본정보

        /// <summary>
        /// Created once in the constructor and closed in Window_Closing; InitControls registers its
        /// search fields.
        /// </summary>
        private MjWpfForms.FindSetupWindow m_FindSetupWindow;       // 찾기 도구		

        /// <summary>
        /// Total row count shown beside the filtered count; it stays -1 until ContentRendered or a
        /// category switch reads it, and add and delete then adjust it by one instead of
        /// recounting.
        /// </summary>
        private int m_countAll = -1;
        /// <summary>
        /// Public so the caller can set it to false after construction and before the window loads;
        /// Window_Loaded then disables the category combo.
        /// </summary>
        public bool m_cmbCateEnable = true;

        /// <summary>
        /// Set after any successful add, edit or delete; Window_Closing turns it into DialogResult
        /// true so the calling window can query again.
        /// </summary>
        private bool m_isModified;

        /// <summary>
        /// Enum values 0 to 2 are cast straight to the combo index, so both enums must keep the
        /// combo's order.
        /// </summary>
        public CustomerCategoryManageWindow(CUSTCATETYPE_ORDER _cate) : this((int)_cate)
        {
        }

        public CustomerCategoryManageWindow(CustomerCategoryType _cate) : this((int)_cate)
        {
        }

        public CustomerCategoryManageWindow(int _cateIndex = 0)
        {
            InitializeComponent();

            m_dbObject = new CustomerCategoryTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // The grid config is keyed by the form config's ID, so both follow the window's type
            // name.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            // For example, index 2 makes the selection handler set the table name to
            // customer_category3 before any query runs.
            cmbCate.SelectedIndex = _cateIndex;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!InitControls())
            {
                this.Close();
            }

            if (m_cmbCateEnable == false)
            {
                cmbCate.IsEnabled = false;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Rights are checked after the window has rendered; without VIEW_OR_USE the window
            // closes before any count or query.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                this.Close();
                return;

            }

            // One is subtracted from the table's row count; the query shows only codes above 0,
            // and DataEdit treats code "0" as the built-in row.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName) - 1;
            ControlsUtil.PerformClick(btnQuery);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 이번에 입력된 컨트롤의 정보를 저장해 둔다.
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
            // The find setup window is a separate window made in the constructor, so it is closed
            // here along with this one.
            m_FindSetupWindow.Close();

            // 수정한 내역이 있다. 이 윈도우를 호출한 윈도우에서 다시 Query 요구로 처리
            if (this.m_isModified is true)
                this.DialogResult = true;

        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 전체 키보드 처리 (SHIFT, CTRL,ALT 키와 함께 사용하는 경우 Modifiers로 구분해야 함)
            switch (e.Key)
            {
                case Key.F2:															// "추가" 단축키
                    // Every shortcut here acts only without modifier keys, and Handled keeps the
                    // key from reaching the focused control.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;

                case Key.F3:															// "수정" 단축키
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;

                case Key.F4:															// "삭제" 단축키
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;

                case Key.F5:															// "조회" 단축키
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;

                case Key.F7:															// "인쇄" 단축키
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
            // Delete rights are checked here, before DataDelete asks for confirmation.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL)) return;// 사용권한 체크
            DataDelete();

        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // 인쇄 권한 체크
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            // 인쇄 윈도우를 띄운다.
            MjDataGridPrintContent content = new MjDataGridPrintContent();
            // The one-based category number is appended to the title; for example, index 1 gives
            // the window title followed by "2".
            content.Header.Title = this.Title + (cmbCate.SelectedIndex + 1).ToString();
            content.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            content.IsLandscape = true;
            this.dataGrid1.PrintDialog(content);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid1);
        }

        private void cmbCate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex in the constructor raises this with no removed items;
            // the table name is still switched, but the first query and count
            // are left to ContentRendered.
            switch  (cmbCate.SelectedIndex)
            {
                case 0:
                    m_dbObject.TableName = "customer_category";
                    break;
                case 1:
                    m_dbObject.TableName = "customer_category2";
                    break;
                case 2:
                    m_dbObject.TableName = "customer_category3";
                    break;
            }

            if (e.RemovedItems.Count == 0) return;

            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName) - 1;
            ControlsUtil.PerformClick(btnQuery);
        }

        private void btnCate_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("거래처 분류 그룹은 총 3가지가 있으며 각 분류별로 항목을 정리할 수 있습니다.", GMod.GetApplicationProductName());
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is Key.Return)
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
            // Both counts use "#,##0", so 1234 shows as "1,234"; the active count is the number of
            // rows currently in the DataTable.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Double-click and Enter in the grid both go through btnEdit, so they take the same
            // path as F3.
            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 엔터키로 값을 선택하는 경우
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        //------------------------------
        // 유저 정의 메서드
        //------------------------------
        #region [Method...]

        #region ▣ InitControls(컨트롤 초기화)

        private bool InitControls()
        {
            // 저장된 컨트롤의 정보를 불러온다.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                return false;
            }
           
            // Code, name and remarks are registered as search fields before LoadRecentSetting is
            // called; the last argument is true for code and name and false for remarks.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.STARTS_WIDTH, true);
            m_FindSetupWindow.AddA("a.name", "분류명", FindSetupWindow.OperatorType.TEXT, true);
            
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.TEXT, false);
            m_FindSetupWindow.LoadRecentSetting();

            // The find window gets this window's owner as its owner, not this window.
            this.m_FindSetupWindow.Owner = this.Owner;

            // InitSpread runs only after the saved form settings have loaded.
            InitSpread();
            return true;
        }

        #endregion

        #region ▣ InitSpread(그리드 초기화) - 데이타그리드 컬러 세팅

        private void InitSpread()
        {
            // Grid style and layout come from m_cfgGrid, the per-user grid config built in the
            // constructor.
            dataGrid1.SetMjStyle(m_cfgGrid,
                                 this,
                                 MjDataGrid.MjDataGridStyle.NORMAL_SELECT,
                                 MjDataGrid.CustomSummaryType.NONE,
                                 true);
        }


        #endregion

        
        #region ▣ DataQuery(데이타 조회)

        private void DataQuery()
        {
            // select sql문 생성			
            string strSql = GetSelectSql();

            // where sql문 생성
            string strWhere = string.Empty;

            // The user filter is added only when there is search text and at least one field is
            // selected in the find setup window.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                strWhere = strWhere + " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, false, false) + ")";
            }

            // Rows with code 0 are always excluded, so strWhere is never empty when it reaches the
            // next check.
            strWhere += " AND a.code > 0";

            if (strWhere != string.Empty)
            {
                // Worked example: with no search text strWhere is " AND a.code > 0"; Substring(4)
                // drops " AND", and the SQL ends "FROM customer_category a WHERE a.code > 0 ORDER
                // BY a.code".
                strSql = strSql + " WHERE" + strWhere.Substring(4); // AND(탭 표시) 제거 
            }
            strSql += " ORDER BY a.code ";

            // 검색 - DataTable m_Table에 결과
            if (m_dtTable != null) m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(strSql);
            // Each new DataTable gets a primary key on code, the same column RefreshSheetRow
            // filters on.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });
            dataGrid1.ItemsSource = m_dtTable;

            // 건수 갱신
            RefreshDataCount();

            // 조회결과 없음
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                // The no-result message appears only after a filtered search, not for an empty
                // table.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false);
            }

            // 그리드에 포커스
            if (m_dtTable.Rows.Count > 0)
            {
                dataGrid1.View.Focus();

            }
        }

        /// <summary>
        /// Builds the shared SELECT with the alias a, so the find SQL and the code filters can
        /// refer to a.code, a.name and a.remarks.
        /// </summary>
        private string GetSelectSql()
        {
            string strSql  = string.Empty;
            strSql += " SELECT a.* " +
                      string.Format(" FROM {0} a ", m_dbObject.TableName);

            return strSql;
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Only numeric codes go on, because the code is written straight into the WHERE text.
            if (!long.TryParse(_code, out _))
            {
                return;
            }

            string strSql = string.Format("{0} WHERE a.code = {1}",
                GetSelectSql(),
                _code);

            System.Data.DataRow dataRow = GVar.Db.GetDataRow(strSql);
            // If the saved row can no longer be read, the grid is left unchanged.
            if (dataRow is null)
            {
                return;
            }

            switch (_savemode)
            {
                // For a new row, the fresh copy is appended with ImportRow, the last list index is
                // selected as that row, and the total count grows by one without recounting.
                case SaveMode.ADDNEW:
                    // 테이타테이블 갱신

                    // 신규일 경우: 데이타테이블에 떼어온뒤 행 추가
                    m_dtTable.ImportRow(dataRow);

                    // 추가된 행으로 이동
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);

                    // 건수 갱신
                    m_countAll++;
                    RefreshDataCount();

                    break;

                // For an edit, only the stored values of the existing row are overwritten, so both
                // counts stay the same.
                case SaveMode.EDIT:

                    // 수정일 경우: 저장된 값만 갱신
                    GVar.Db.DataRowOverwrite(dataRow, m_dtTable);

                    break;

            }
        }

        /// <summary>
        /// Returns the key column value of the grid row at the handle, as text; negative handles
        /// give null, which callers treat as nothing selected.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        #endregion

       
        #region ▣ DataAdd(데이타 추가)

        private void DataAdd()
        {
            // 윈도우창 열기
            var saveWin = new CustomerCategorySaveWindow(SaveMode.ADDNEW, m_dbObject.TableName);
            saveWin.Owner = this;
            // The save window also gets SaveWindowHandler as its callback, so it can report a
            // saved code before the dialog closes.
            saveWin.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            bool? result = saveWin.ShowDialog();
            // Any result other than true, such as cancel or close, leaves the grid and the flag as
            // they are.
            if (result != true) { return; }

            // 저장하고 나온 경우, 최종 저장된 코드 불러오기
            string _code = saveWin.Code;

            // 시트 행 갱신
            RefreshSheetRow(_code, SaveMode.ADDNEW);
            m_isModified = true;
        }

        #endregion

        #region ▣ DataEdit(데이타 수정)

        private void DataEdit()
        {
            // 선택된 행 키값 확인
            var dbKey = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (dbKey is null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // 수정하려는 행이 "기본자료"인 경우 수정 X
            if (dbKey.Equals("0"))
            {
                System.Windows.MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            // 자료수정 윈도우 띄우기
            var saveWin = new CustomerCategorySaveWindow(SaveMode.EDIT, m_dbObject.TableName);
            saveWin.Owner = this;
            // The existing code is passed in before ShowDialog, and the same key is used
            // afterwards to re-read the row.
            saveWin.Code = dbKey;

            bool? result = saveWin.ShowDialog();
            if (result != true) { return; }

            // 시트 행 갱신
            RefreshSheetRow(dbKey, SaveMode.EDIT);
            m_isModified = true;
        }
        #endregion

        #region ▣ DataDelete(데이타 삭제)

        private void DataDelete()
        {
            // 선택된 거래처 키값 확인
            var dbKey = GetRowKey(dataGrid1.View.FocusedRowHandle);
            if (dbKey is null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            // 사용여부
            var rv = MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "거래처 분류 삭제");
            // Only a Yes answer goes on to the delete.
            if (rv != MessageBoxResult.Yes) { return; }

            // 선택된 데이타 삭제 					
            if (!m_dbObject.DeleteRows(dbKey, cmbCate.SelectedIndex))
            {
                // If DeleteRows reports failure, this returns before the grid, the counts or the
                // flag change; DeleteRows also gets the combo index along with the key.
                return;
            }

            // 삭제성공 메시지
            FloatMsg.Show("자료가 삭제되었습니다.", this.Owner);

            // 시트에 연동
            GVar.Db.DataRowDelete(m_dtTable, dbKey);
            // The local row is removed and the total decremented, so the counts match without
            // running the query again.
            dataGrid1.View.Focus();

            // Data Count 갱신
            m_countAll--;
            RefreshDataCount();
            m_isModified = true;
        }

        #endregion

        #region ▣ SaveWindowHandler(SaveWindow 에서 응답왔을때)

        /// <summary>
        /// Passed to the add dialog as CallerHandler; each call re-reads the given code, appends it
        /// through the ADDNEW path of RefreshSheetRow, and marks the window as modified.
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // 시트 행 갱신
            RefreshSheetRow(_code, SaveMode.ADDNEW);
            m_isModified = true;

        }

        #endregion

        #endregion

    }
}
