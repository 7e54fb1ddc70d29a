/*
 * Shows a screen for listing and maintaining employee (user) records in a DevExpress grid, hosted
 * as an MDI child panel. On load it defines the search fields and sets up the grid. When first
 * rendered it checks view permission, runs the first query and opens the add dialog if nothing is
 * shown. DataSelect builds SQL from GetSelectSql plus role-based scope, search text, hidden
 * filter, ordering and an optional limit, then decrypts ssn and binds the result to m_dtTable. Add
 * and edit dialogs return a code that RefreshSheetRow re-reads and merges into m_dtTable, and
 * deletions remove the row locally, so m_countAll and the count labels stay in step without a full
 * requery. Function keys and Enter call the toolbar buttons' PerformClick, so each path runs the
 * same handlers.
 */
using DevExpress.Xpf.Docking;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid.Printing;
using Fenvonix.Modules;
using MC = Fenvonix.DbObject;
using System.Threading;

namespace Fenvonix
{
    public partial class EmployeesManageUC : MdiChildCommon
    {
        // 리스트 출력 개수 ( -1은 결과가 한건도 없는 것 )
        int m_countAll = -1;        
        /// <summary>
        /// Employees table wrapper; it supplies TableName for the row count, KeyField for GetRowKey
        /// and DeleteRow for deletion.
        /// </summary>
        MC.EmployeesTable m_dbObject;

        /// <summary>
        /// Disposed and replaced on each DataSelect; RefreshSheetRow and DataDelete then change it
        /// in place so the grid updates without another query.
        /// </summary>
        DataTable m_dtTable;      // 그리드에 바인딩될 본 데이터테이블

        /// <summary>
        /// Per-user form settings; its ID also names the grid settings and the find-setup settings.
        /// </summary>
        IConfigManager m_cfgForm;
        /// <summary>
        /// Grid layout settings loaded under the form config's ID and applied by InitSpread.
        /// </summary>
        IConfigManager m_cfgGrid;
        /// <summary>
        /// Created once and reused for every query; its search fields are defined in InitControls
        /// and it is closed when the screen closes.
        /// </summary>
        FindSetupWindow m_FindSetupWindow;

        /// <summary>
        /// Dock manager passed to the constructor; only CloseAllWindows uses it, to enumerate the
        /// open tab panels.
        /// </summary>
        public DockLayoutManager d_DockManager; 

        public EmployeesManageUC(DockLayoutManager dockLayoutManager = null)
        {
            InitializeComponent();

            m_dbObject = new MC.EmployeesTable(GVar.Db);
            // The form config must be loaded first, because the next two settings are looked up by
            // its ID (the find setup uses the ID plus "_FindSetup").
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            d_DockManager = dockLayoutManager;
        }

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the screen closes before any search fields or grid
            // settings are applied.
            if (!InitControls())
            {
                Close();
                return;
            }
        }

        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // The view permission is checked when the screen is rendered; without VIEW_OR_USE the
            // screen closes before any query runs.
            if
            (
                !GVar.Auth.CheckAuth
                (
                    GetType().Name,
                    MC.AuthorityType.VIEW_OR_USE,
                    false
                )
            )
            {
                Close();
                return;
            }

            // The total counts every row of the table, not just the filtered result, and subtracts
            // one; a table of 10 rows shows 9.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "") - 1;

            // Runs DataSelect through btnQuery_Click, so the first load takes the same path as a
            // manual query.
            btnQuery.PerformClick();

            // 결과가 한건도 없으면 추가창을 띄운다.
            if (dataGrid1.VisibleRowCount == 0)
                btnAdd.PerformClick();
        }

        private void MdiChildCommon_Closing(object sender, ItemCancelEventArgs e)
        {
            // Saves form settings and grid layout, then closes the find-setup window this screen
            // owns.
            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
            m_FindSetupWindow.Close();
        }

        /// <summary>
        /// 키 누름 이벤트
        /// </summary>
        private void MdiChildCommon_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Each shortcut acts only with no modifier keys held and is marked handled, so the
            // grid does not also process it; Shift+F5, for example, falls through.
            switch (e.Key)
            {
                case Key.F2:        //추가
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnAdd.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F3:        //수정
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnEdit.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F4:        //삭제
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnDel.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F5:        //조회
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnQuery.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F7:        //인쇄
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnPrint.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F8:        //엑셀내보내기
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnExcel.PerformClick();
                        e.Handled = true;
                    }
                    break;
            }
        }      

       

        #region 버튼 이벤트 핸들러- 명령아이콘 그룹

        /// <summary>        
        /// 추가버튼 클릭 이벤트.
        /// </summary>        
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Add mode with IsShowContinue set; SaveWindowHandler is registered so any code the
            // dialog reports is added to the grid as a new row.
            EmployeesSaveWindow saveWindow = new EmployeesSaveWindow(SaveMode.ADDNEW);
            saveWindow.Owner = Owner;
            saveWindow.IsShowContinue = true;           
            saveWindow.CallerHandler = new SaveWindowDelegate(SaveWindowHandler); // 저장창에서 넘어온 값을 처리하는 핸들러 등록
            // A cancelled or closed dialog returns something other than true, and the grid is left
            // unchanged.
            if (saveWindow.ShowDialog() != true)            //창이 오픈될때 true가 넘어오기 때문에 true 이외의 값이 넘어왔을 때 close 처리
            {
                return;
            }

            // WARNING: 코드는 문자 형이기 때문에 int 형변환을 하는 경우 Overflow 예외 발생
            //          따라서 코드 값을 string 형으로 넘겨서 특정 행의 데이터를 조회한 다음 그리드에 추가
            string code = saveWindow.Code;
            // RefreshSheetRow ignores the code unless it is all digits, so an empty code adds
            // nothing.
            RefreshSheetRow(code, SaveMode.ADDNEW);
        }


        /// <summary>
        /// 수정버튼 클릭 이벤트.
        /// </summary>        
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            //수정하려는 행의 키
            string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            // GetRowKey returns null when no data row is focused.
            if (code == null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // FirstFocusFieldName passes the grid's current column so the dialog opens on the
            // field the user was looking at.
            EmployeesSaveWindow saveWindow = new EmployeesSaveWindow(SaveMode.EDIT)
            {
                Owner = Owner,
                Code = code,
                FirstFocusFieldName = dataGrid1.CurrentColumn.FieldName
            };          
            if (saveWindow.ShowDialog() != true) //창이 오픈될때 true가 넘어오기 때문에 true 이외의 값이 넘어왔을 때 close 처리
            {
                return;
            }

            // Only the edited row is re-read and overwritten; the counts stay the same.
            RefreshSheetRow(code, SaveMode.EDIT);
        }


        /// <summary>
        /// 삭제버튼 클릭 이벤트.
        /// </summary>        
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs the DEL permission on this screen; without it the click does nothing
            // further.
            if (!GVar.Auth.CheckAuth(GetType().Name, MC.AuthorityType.DEL, false))
                return;

            // DataDelete does its own selection check, protected-account checks and confirmation.
            DataDelete(dataGrid1.View.FocusedRowHandle);
        }
        #endregion

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is gated by the "(GV)PrintYn" permission value rather than by this screen's
            // name.
            if (!GVar.Auth.GetValue("(GV)PrintYn", MC.AuthorityType.VIEW_OR_USE, false))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            // Landscape page whose header carries the screen title and the login user's office
            // name.
            MjDataGridPrintContent pc = new MjDataGridPrintContent();
            pc.Header.Title = Title;
            pc.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            pc.IsLandscape = true;

            //인쇄 시 인쇄 내용을 사용자 확인 후에 진행한다
            //IsPrintImmediately = false
            dataGrid1.PrintDialog(pc, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid's rows to Excel through the shared helper.
            GMod.ExportToExcel
            (
                dataGrid1,
                false
            );
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Opens the import screen as another MDI child; the cast requires the application's
            // main window to be MainWindow.
            MainWindow mainWinow = (MainWindow)Application.Current.MainWindow;
            mainWinow.MdiChildShow(new EmployeesImportUC());
        }
        
        private void btnDepart_Click(object sender, RoutedEventArgs e)
        {
            // Department maintenance opens modally; the employee grid is not re-queried
            // afterwards.
            var depart = new DepartManageWindow()
            {
                Owner = Owner,
            };

            depart.ShowDialog();
        }

        private void btnAuthoritySet_Click(object sender, RoutedEventArgs e)
        {
            // Opens the authority-setting screen as a separate MDI child of the main window.
            MdiChildCommon employeesmanageuc = new AuthoritySetManageUC();
            MainWindow mainWinow = (MainWindow)Application.Current.MainWindow;
            mainWinow.MdiChildShow(employeesmanageuc);
        }             

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 조건 텍스트박스에서 엔터키 입력시 조회버튼을 클릭한다
        /// </summary>
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query through the same button path as F5.
            if (e.Key == Key.Return)
            {
                btnQuery.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary>
        /// '조건설정' 버튼 클릭 이벤트
        /// </summary>
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, System.Windows.HorizontalAlignment.Center);
        }

        /// <summary>
        /// '사용자 필터' 콤보박스 선택값이 바뀌면 갱신
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The initial selection removes no items, so only a change made by the user re-runs
            // the query.
            if (e.RemovedItems.Count == 0) return;

            btnQuery.PerformClick();
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only left-button double clicks open the edit dialog.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            btnEdit.PerformClick();
        }

        private void dataGrid1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter on the grid edits the focused row and is marked handled, so the grid does not
            // also act on it.
            if (e.Key == System.Windows.Input.Key.Return) //return
            {
                btnEdit.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 사용자 설정 복사
        /// </summary>
        private void btnSettingCopy_Click(object sender, RoutedEventArgs e)
        {
            // Answering No cancels; the copy dialog opens only after every tab has closed.
            if (MsgBox.ShowYesNo(
                "사용자 설정 복사 처리 전에 현재 열려진 모든 창을 닫아야 합니다.\n\n지금 모든 창을 닫으시겠습니까?"
            ) == MessageBoxResult.No)
                return;

            if (!CloseAllWindows()) 
                return;           

            EmployeesSettingCopyWindow saveWindow = new EmployeesSettingCopyWindow()
            {
                Owner = Owner,
            };
            saveWindow.ShowDialog();
        }

        #region 메소드

        bool InitControls()
        {
            // A false result makes the Loaded handler close the screen.
            if (!LoadedCommon(m_cfgForm))
                return false;

            // 권한에 따른 추가,삭제부분 숨기기
            if (!GVar.LoginUser.IsAdmin && !GVar.LoginUser.IsOfficeAdmin)
            {
                // Users who are neither admin nor office admin do not see the add and delete
                // buttons.
                btnAdd.Visibility = Visibility.Collapsed;
                btnDel.Visibility = Visibility.Collapsed;               
            }

            // 조건 설정 항목 정의
            m_FindSetupWindow.AddN("a.code",    "코드",     FindSetupWindow.OperatorType.CONTAIN, true);
            m_FindSetupWindow.AddA("a.name",    "성명",     FindSetupWindow.OperatorType.LIKE_SUM, true);
            m_FindSetupWindow.AddA("a.empl_no", "사원번호", FindSetupWindow.OperatorType.LIKE_SUM);
            m_FindSetupWindow.AddA("a.telno",   "전화번호", FindSetupWindow.OperatorType.LIKE_SUM, true);
            m_FindSetupWindow.AddA("a.hpno",    "휴대전화", FindSetupWindow.OperatorType.LIKE_SUM, true);
            m_FindSetupWindow.AddA("a.addr_m",  "주소",     FindSetupWindow.OperatorType.LIKE_SUM);
            m_FindSetupWindow.AddA("a.addr_d",  "번지",     FindSetupWindow.OperatorType.LIKE_SUM);
            m_FindSetupWindow.AddA("a.remarks", "비고",     FindSetupWindow.OperatorType.LIKE_SUM);
            // Recent settings are loaded after all fields are defined, so the saved selections can
            // be matched to them.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = Owner;

            // Restores the result-limit checkbox and value that DataSelect reads.
            searchLimitBox.Setting(m_cfgForm);

            // 스프레드 컬럼 정의 및 설정값 바인딩
            InitSpread();

            // 사용자 설정 복사 : 본사 총관리자 사용자만 볼 수 있도록 한다.
            if (!GVar.LoginUser.IsAdminOrOfficeAdmin)
            {
                // The setting-copy button and its separator stay visible only when
                // IsAdminOrOfficeAdmin is true.
                btnSettingCopy.Visibility = Visibility.Collapsed;
                sprSettingCopy.Visibility = Visibility.Collapsed;
            }

            return true;
        }

        void InitSpread()
        {
            // Applies the shared grid style and saved layout, with the custom column chooser
            // enabled.
            dataGrid1.SetMjStyle
            (
                m_cfgGrid,
                this,
                booleanCustomColumnChooser: true
            );

            // The creator and updater combo columns each get the same kind of item list, fetched
            // separately from the employees table helper.
            cmbColDataCreator.ItemsSource = MC.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = MC.EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        /// <summary>
        /// DataSelect
        /// </summary>
        void DataSelect()
        {
            string sql = GetSelectSql();

            // User code 1 sees every code above 0; other admins see codes above 1; everyone else
            // sees only their own office, minus auth_group_code 1. A user in office 3 gets
            // "a.ocode = 3".
            if (GVar.LoginUser.UserCode == 1)
                sql += " WHERE a.code > 0 ";
            else if (GVar.LoginUser.IsAdmin)
                sql += " WHERE a.code > 1 ";
            else
                sql += string.Format(" WHERE a.code > 0 AND a.auth_group_code <> 1 AND a.ocode = {0} ", GVar.LoginUser.OfficeCode);

            // 조건 
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
                sql += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";

            // 사용자 숨기기 조건            
            if (cmbHideData.SelectedIndex > 0)
                sql += string.Format(" AND a.hidden = {0}", Convert.ToBoolean(cmbHideData.SelectedIndex - 1));

            // 정렬
            sql += " ORDER BY a.code ";
            
            // '검색결과' 갯수제한
            if (searchLimitBox.IsChecked)
                sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());
            

            // 조회
            if (m_dtTable != null)
                m_dtTable.Dispose();
            // The previous table is disposed before the new result replaces it.
            m_dtTable = GVar.Db.GetDataTable(sql);
            // Keys the table on code; rows merged or removed later are identified by that column.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");

            // ssn is stored encrypted; each row is decrypted in place with GVar.CRYPT_KEY before
            // the table is bound.
            for(int i = 0 ; i < m_dtTable.Rows.Count; i++)
            {
                m_dtTable.Rows[i]["ssn"] = Crypto.DecryptAES128(m_dtTable.Rows[i]["ssn"].ToString(), GVar.CRYPT_KEY);
            }            

            // Grid 에 조회결과 바인딩
            dataGrid1.ItemsSource = m_dtTable;

            // 추가/삭제 후 갱신작업
            RefreshDataCount();

            // '조회결과' 갯수가 0이고 조건 텍스트박스에 입력값이 있음
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                // This message appears only for a search with text; an empty result without search
                // text leads to the add dialog on first render instead.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false, 1000);
            }

            // 조회결과가 있으면 그리드에 포커스 부여
            if (m_dtTable.Rows.Count > 0)
                dataGrid1.View.Focus();
        }

        string GetSelectSql()
        {
            // Shared SELECT for the full list and for single-row refreshes; because all joins are
            // inner, an employee whose office, storehouse, authority group or department row is
            // missing does not appear.
            string sql = string.Empty;
            sql += "SELECT a.*, ";
            sql += " b.comp_name AS oname, ";
            sql += " c.name AS sname, ";
            sql += " d.name AS auth_user_group_name, ";
            sql += " e.name AS dname ";
            sql += " FROM "; 
            sql += " employees AS a";
            sql += " INNER JOIN offices b ON b.code = a.ocode ";
            sql += " INNER JOIN storehouses c ON c.code = a.scode ";
            sql += " INNER JOIN authority_user_group d ON d.code = a.auth_group_code ";
            sql += " INNER JOIN depart e ON  e.code = a.deptcode  ";
            return sql;
        }

        /// <summary>
        ///  행 반영 -> 추가/수정이 완료된 행 데이터를 Get 해와서, 데이터 테이블에 반영
        /// </summary>
       void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // 코드는 숫자로만 이루어져야 한다
            if (string.IsNullOrEmpty(_code) || !_code.All(char.IsDigit))
                return;

            // 등록된 행 데이터만 가져오기
            string sql = string.Format("{0} WHERE a.code = {1}", GetSelectSql(), _code);

            // A null row means nothing matched the code under the joins, and the grid is left
            // unchanged.
            DataRow row = GVar.Db.GetDataRow(sql);

            if (row == null)
                return;

            // Decrypted the same way as in DataSelect, so the refreshed row matches the others.
            row["ssn"] = Crypto.DecryptAES128(row["ssn"].ToString(), GVar.CRYPT_KEY);

            // 추가/수정 상태에 따른 행반영
            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // The imported row goes to the end of the table, so Rows.Count - 1 is its list
                    // index; with 43 rows, index 42 is selected.
                    m_dtTable.ImportRow(row);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;

                case SaveMode.EDIT:
                    // Replaces the matching row's values in m_dtTable; the counts do not change.
                    GVar.Db.DataRowOverwrite(row, m_dtTable);
                    break;
            }
        }

        /// <summary>
        /// 총건수, 현재표시건수 갱신
        /// </summary>
        void RefreshDataCount()
        {   
            // "#,##0" groups thousands, so 1234 shows as "1,234".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");            
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
                       
        }


        /// <summary>
        /// 해당되는 행의 레코드 삭제
        /// </summary>
        bool DataDelete(int _rowHandle)
        {
            // A null key means no data row is focused, and nothing is deleted.
            string code = GetRowKey(_rowHandle);
            if (code == null)
            {
                System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            var currentIndex = dataGrid1.View.FocusedRowHandle;
            // The authority group is read from the focused row; btnDel_Click passes that same
            // handle as _rowHandle.
            var cur_Authority = ((dataGrid1.GetCellValue(currentIndex, "auth_group_code")).ToString());            

            //삭제하려는 사용자의 auth_group_code를 확인하여 삭제가 필요한지 확인하기때문에 set 데이터의 auth_group_code 는 확인하지 않음
            if (GVar.LoginUser.UserCode.ToString().Equals(code)) //강제로 '본인 계정' 삭제 금지
            {
                System.Windows.MessageBox.Show("본인 계정은 삭제할 수 없습니다.\n상위 권한의 관리자에게 문의해주십시오.", GMod.GetApplicationProductName());
                return false;
            }
            if(code.Equals("1")) //강제로 ADMIN 계정 삭제 금지
            {
                System.Windows.MessageBox.Show("ADMIN 계정은 삭제할 수 없습니다.", GMod.GetApplicationProductName());
                return false;
            }
            if(GVar.LoginUser.UserCode != 1 && GVar.LoginUser.IsAdmin == true && cur_Authority.Equals("1")) //강제로 총관리자 계정 삭제 금지
            {
                System.Windows.MessageBox.Show("총관리자 계정은 삭제할 수 없습니다.", GMod.GetApplicationProductName());
                return false;
            }
            if(GVar.LoginUser.UserCode != 1 && GVar.LoginUser.IsOfficeAdmin == true && cur_Authority.Equals("2")) //강제로 지점관리자 계정 삭제 금지
            {
                System.Windows.MessageBox.Show("지점관리자 계정은 삭제할 수 없습니다.", GMod.GetApplicationProductName());
                return false;
            }
            
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "사용자(직원) 삭제") == MessageBoxResult.No)
                return false;

            // 아이템의 총 갯수
            double totalcount = double.Parse(dataGrid1.SelectedItems.Count.ToString());

            // 프로그레스바
            ProgressDialog prgDialog = new ProgressDialog();
            prgDialog.Show(Owner, "처리이력 확인중...", totalcount);

            // If the database delete fails, the progress dialog closes and the grid and counts
            // stay as they were.
            if (!m_dbObject.DeleteRow(code, false))
            {
                prgDialog.Close();
                return false;
            }

            prgDialog.Increase();
            // The one-second sleep runs on the UI thread while the progress dialog is still open.
            Thread.Sleep(1000);
            prgDialog.Close();
            FloatMsg.Show("자료가 삭제되었습니다.", Owner, false, 1000);

            // The row is removed locally by code and the total drops by one, instead of running
            // the query again.
            GVar.Db.DataRowDelete(m_dtTable, code);
            dataGrid1.View.Focus();
            m_countAll--;
            RefreshDataCount();

            return true;
        }
        /// <summary>
        /// 그리드의 특정 행에서 기본키 얻기
        /// </summary>
        string GetRowKey(int _rowHandle)
        {
            // A negative handle means no data row is focused, so the method returns null.
            if (_rowHandle < 0)
                return null;

            // The key column comes from the table wrapper's KeyField and is returned as a string.
            object value = (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField];
            return value.ToString();
        }


        #endregion

        #region 저장창에서 넘어온 값을 처리하는 핸들러

        void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Each code reported through this handler is treated as a newly added row, whatever
            // _saveMode holds.
            RefreshSheetRow(_code, SaveMode.ADDNEW);
        }

        #endregion

        #region 창닫기 여부
        /// <summary>
        /// 모든 창을 닫는다.
        /// </summary>
        bool CloseAllWindows()
        {
            // 모든 탭화면을 닫는다.
            var items = d_DockManager.GetItems();
            // Only DocumentPanel tabs are closed; other dock items are skipped.
            foreach (var item in items)
            {
                if (!(item is DocumentPanel)) continue;
                if (!d_DockManager.DockController.Close((DocumentPanel)item))
                {
                    // Stops at the first panel that refuses to close; panels already closed stay
                    // closed.
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
