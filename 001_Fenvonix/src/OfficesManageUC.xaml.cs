using Fenvonix.UserControls;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fenvonix.DbObject;
using ZalneVia;
using MjWpfForms;
using Fenvonix.Modules;
using System.ComponentModel;
using MjWpfControls;
using Fenvonix.BaseClasses;
using System.Diagnostics;
using System.IO;
using ZalneVia.Email;
using DevExpress.XtraPrinting;
using DevExpress.Xpf.Grid;

namespace Fenvonix
{
    // 사업장 관리 화면
    [DesignTimeVisible(false)] // false로 하면, 디자이너에서 이 xaml을 열었을 때 에러가 발생되지 않음
    public partial class OfficesManageUC : MdiChildCommon
    {
        // Fields
        private OfficesTable m_dbObject;
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private FindSetupWindow m_FindSetupWindow;
        private int m_countAll = -1;

        // Constructor
        public OfficesManageUC()
        {
            InitializeComponent();

            m_dbObject = new OfficesTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, GMod.UserCfgType.ITEM);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // 상세검색 윈도우 초기화
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind,
                GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", GMod.UserCfgType.ITEM));
        }

        #region Event handlers

        // 폼이 로드될 때 발생 ---------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the screen closes before the combo boxes, grid and
            // search window are set up.
            if (LoadedCommon(m_cfgForm) == false) { Close(); return; }

            // This value is not used anywhere in the code shown here.
            var tableAddonOptions = GVar.ConfigDB.AddonOfficesDirector; // 테이블 필드 전체 사용하려면 과부하 우려가 있으므로 이렇게 잡아둠

            //1.구분 ComboBox
            FillComboBoxUtil.Fill(cmbOfficeCategory, OfficeCategoryTable.GetFillComboBoxData(),
                FillComboBoxUtil.TopItemType.ALL);

            //2.최근 조회수 콤보박스 셋팅
            searchLimitBox.Setting(m_cfgForm);

            //3.Spreadsheet 초기화
            InitSpread();

            //4.상세검색 셋팅
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.EQUAL);
            // The trailing true marks a field as selected by default. LoadRecentSetting below may
            // replace these defaults with the user's last choices.
            m_FindSetupWindow.AddA("a.comp_name", "상호명", FindSetupWindow.OperatorType.LIKE_W, true);
            m_FindSetupWindow.AddA("a.comp_sn", "사업자번호", FindSetupWindow.OperatorType.EQUAL);
            m_FindSetupWindow.AddA("a.ceo_name", "대표자명", FindSetupWindow.OperatorType.LIKE_W, true);
            m_FindSetupWindow.AddA("a.telno1", "전화번호1", FindSetupWindow.OperatorType.NUMERIC);
            m_FindSetupWindow.AddA("a.telno2", "전화번호2", FindSetupWindow.OperatorType.NUMERIC);
            m_FindSetupWindow.AddA("a.hpno", "휴대전화", FindSetupWindow.OperatorType.NUMERIC);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE_W);
            m_FindSetupWindow.LoadRecentSetting();
            // The owner is copied in Loaded, so it has to be set after the screen has its own
            // Owner.
            m_FindSetupWindow.Owner = this.Owner;

            // 5.OfficesFindWindow의 Params 인스턴스를 만들어 FindBox에 설정 (데이터 검색창)
            var parms = new OfficesFindWindow.Params(""); // 초기화면 검색시 초기값으로 나타낼 검색 조건 넣을 수있음.
            // Multi-select applies to the search window opened from findBox1.
            parms.IsAllowMultiSelect = true; // 데이터 검색창 다중선택 가능
            this.findBox1.Parms = parms;
        }// func end - Window_Loaded

        //스프레드시트 초기화----------------------------------------------------------------------
        void InitSpread()
        {
            // The grid layout is restored from m_cfgGrid here and saved back by MjSaveLayout on
            // closing.
            this.dataGrid1.SetMjStyle(m_cfgGrid, this);

            // LookupEditSettings (사원명 콤보박스)
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

        } // func end

        // 윈도우가 모두 표시된 이후 -------------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The permission check runs after rendering, not in Loaded. A user without permission
            // sees the screen close before any query runs.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, _isShowMsg: true) == false) { Close(); return; }

            // 전체 자료수 가져오기
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);

            // 자료 조회 화면 출력
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }// func end - Window_ContentRendered

        // 윈도우가 닫히는 이벤트-----------------------------------------------------------------
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // The detail search window is created once and kept alive for the screen's lifetime,
            // so it has to be closed here explicitly.
            m_FindSetupWindow.Close();
            ClosingCommon(m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        } // func end

        // 키다운 이벤트
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The function keys act only without modifiers, so combinations like Ctrl+F4 or
                // Alt+F4 go on to the docking host.
                case Key.F2: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnAdd); e.Handled = true; } break;
                case Key.F3: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnEdit); e.Handled = true; } break;
                case Key.F4: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnDel); e.Handled = true; } break;
                case Key.F5: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnQuery); e.Handled = true; } break;
                case Key.F6: break;
                case Key.F7: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnPrint); e.Handled = true; } break;
                case Key.F8: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnExcel); e.Handled = true; } break;
                case Key.Escape: if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { ControlsUtil.PerformClick(this.btnClose); e.Handled = true; } break;
            }// switch end
        }// func end

        #endregion

        #region Control Event handlers

        // 자료조회 버튼
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            var strSQL = GetSqlSelect();

            // WHERE문 -----------------------------------
            var strWHERE = string.Empty;
            //#. 구분
            if (cmbOfficeCategory.SelectedIndex > 0)
            {
                // Index 0 is the "all" item placed at the top by FillComboBoxUtil, so only a real
                // category adds a filter. SelectedValue is put into the SQL unquoted, as a number.
                strWHERE += string.Format(" AND a.office_cate_code = {0}", cmbOfficeCategory.SelectedValue);
            }

            //#. 숨김 자료 포함
            if (cmbHideData.SelectedIndex > 0)
            {
                // Index 1 (표시자료) becomes Convert.ToBoolean(0) = False and index 2 (숨김자료) becomes
                // Convert.ToBoolean(1) = True. Index 0 (전체) adds no filter, so the item order in
                // the XAML decides which rows match.
                strWHERE += string.Format(" AND a.hidden = {0}", Convert.ToBoolean(cmbHideData.SelectedIndex - 1));
            }

            //#. 자료찾기 키워드
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                // The keyword only filters when at least one search field is selected in the
                // detail search window. Otherwise the text is ignored and every row that passes
                // the other filters is returned.
                strWHERE += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text) + ")";
            }

            //strWHERE 합치기
            if (strWHERE != string.Empty)
            {
                // strWHERE is built as a run of " AND ..." clauses, so dropping its first four
                // characters removes the leading " AND" and leaves " WHERE a.… AND …". Every
                // clause added above must therefore start with " AND" or this cut breaks the SQL.
                strSQL += " WHERE" + strWHERE.Substring(4);
            }

            //ORDER BY문
            strSQL += " ORDER BY a.code";

            //SQL문 제한두기
            if (searchLimitBox.IsChecked)
            {// 최근자료 조회수만큼 가져오기
                // The limit is applied after ORDER BY is added, so the row cap is taken from the
                // sorted query.
                strSQL = GVar.Db.MakeSqlLimit(strSQL, searchLimitBox.GetIntValue());
            }

            //[조회]★★
            if (m_dtTable != null) m_dtTable.Dispose();
            // The previous table is disposed just above, before the grid is rebound here.
            m_dtTable = GVar.Db.GetDataTable(strSQL);
            // RefreshSheetRow and DataDelete find rows by "code", so the table needs this primary
            // key after every reload.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });

            //[그리드의 ItemsSource에 테이블 세팅]★★
            dataGrid1.ItemsSource = m_dtTable;

            //전체, 활성, 삭제자료수 갱신
            RefreshDataCount();

            //자료가 없을시 메시지표시
            if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            //조회된자료가 있을시 첫행 포커싱
            if (m_dtTable.Rows.Count > 0)
            {
                this.dataGrid1.View.Focus();
            }

            this.Cursor = Cursors.Arrow;
        }// func end - btnQuery_Click

        //쿼리 조합
        private string GetSqlSelect()
        {
            // Both joins are INNER, so an office whose category or fix_setting row is missing
            // never appears in the list. A single-row refresh of it returns null and is skipped.
            return "SELECT a.*, b.name AS office_cate_name, f.name AS fix_name FROM offices AS a INNER JOIN office_category b ON b.code = a.office_cate_code INNER JOIN fix_setting f ON a.fix_code = f.code";
        }

        //자료 수정
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // 수정 전 체크
            var code = GetRowKey(dataGrid1.View.FocusedRowHandle);
            // Row handles below zero, such as no focused row, give a null key.
            if (code == null) { MessageBox.Show("수정할 자료를 먼저 선택해주세요."); return; }

            //1.저장 창 초기화
            var window = new OfficesSaveWindow(SaveMode.EDIT)
            {
                Owner = this.Owner,
                Code = code,
                FirstFocusFieldName = dataGrid1.CurrentColumn.FieldName,
            };
            
            //2.저장창 열기
            var dlgret = window.ShowDialog();

            //3.저장창을 통한 자료 수정 확인
            if (dlgret == null || dlgret == false) return;

            //4.수정된 자료 그리드에 표시
            RefreshSheetRow(code, SaveMode.EDIT);

        }// func end

        //그리드 자료 리프레쉬
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // 숫자 코드만 허용
            long codeValue;
            // The code is put straight into the WHERE clause, so only values that parse as a long
            // are used. Any other code leaves the grid as it is.
            if (long.TryParse(_code, out codeValue) == false) return;

            //자료가져오기
            string strSQL = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), _code);
            DataRow dr = GVar.Db.GetDataRow(strSQL);
            // The saved row may not be visible through this query, for example when its join rows
            // are missing. In that case the grid is not changed.
            if (dr == null) return;

            switch (_savemode)
            {
                // The new row is appended to the end even if it does not match the current
                // category, hidden or keyword filters, and it stays there until the next query.
                case SaveMode.ADDNEW:
                    //신규 입력된 자료를 기존행 맨아래에 추가
                    m_dtTable.ImportRow(dr);

                    //자료 추가된 행으로 스크롤
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);

                    //전체자료수 변경후 새로고침
                    m_countAll++;
                    // m_countAll tracks the whole table, not just the loaded rows, so it is
                    // adjusted here instead of being counted again from the database.
                    RefreshDataCount();
                    break;

                // The edited row is overwritten in place and the counts stay as they are, even if
                // the edit means the row no longer matches the current filters.
                case SaveMode.EDIT:
                    //수정된 자료 덮어쓰기
                    GVar.Db.DataRowOverwrite(dr, m_dtTable);
                    break;
            }// switch end
        }// func end

        //자료 신규등록
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            //1.저장 창 초기화
            var window = new OfficesSaveWindow(SaveMode.ADDNEW)
            {
                Owner = this.Owner,
                IsShowContinue = true, //연속입력 체크박스 표시여부
                CallerHandler = SaveWindowHandler, //저장창에서 저장버튼을 눌르면 호출되는 핸들러를 저장
            };

            //2.저장창 열기
            var dlgret = window.ShowDialog();
        }// func end

        // 저장창 핸들러 - 저장창에서 자료 저장후 호출 ---------------------
        void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // The save window calls this after each save. With continuous entry on, that can be
            // several times during one ShowDialog.
            RefreshSheetRow(_code, _saveMode);
        }// func end

        //자료 삭제
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // This acts only on the focused row, even when several rows are selected.
            DataDelete(this.dataGrid1.View.FocusedRowHandle);
            this.Cursor = Cursors.Arrow;
        }// func end

        //그리드 데이터 1건 삭제처리
        bool DataDelete(int _rowHandle)
        {
            // ==========================================================
            // 관리자에게만 삭제를 허락한다.
            // ==========================================================
            if (GVar.LoginUser.IsAdmin == false)
            {
                // The admin check comes before the row check, so a non-admin gets this message
                // even when no row is selected.
                MsgBox.ShowExclamation(@"[총 관리자(ADMIN)]만 사업장 삭제가 가능합니다.");
                return false;
            }

            // 삭제할 키 정보 얻기
            var key = GetRowKey(_rowHandle);
            if (key == null) { MessageBox.Show("삭제할 자료를 먼저 선택해주세요."); return false; }

            // 삭제 여부 묻기
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "사업장 삭제", false) == MessageBoxResult.No) { return false; }

            // 자료 삭제 실행
            if (m_dbObject.DeleteRow(key) == false) { return false; }

            // 삭제되었다는 메시지 표시
            FloatMsg.Show("자료가 삭제되었습니다.", this);

            // 삭제된 행을 active data table에서도 삭제           
            GVar.Db.DataRowDelete(m_dtTable, key);

            //dataGrid1 포커싱
            this.dataGrid1.View.Focus();

            // 전체 자료수 변경후 새로고침
            m_countAll--;
            RefreshDataCount();

            return true;
        }// func end

        //인쇄버튼
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The false argument appears to be the default when the print permission is not found,
            // so printing is refused unless it is granted.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n" + "프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }
            // 인쇄 환경설정
            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            printContent.Header.Title = this.Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;
            printContent.IsLandscape = true;

            // 인쇄창 열기
            dataGrid1.PrintDialog(printContent);
        }// func end

        //엑셀버튼
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // GMod.ExportToExcel is called here, not the local ExportToExcel method further down.
            GMod.ExportToExcel(dataGrid1);
        }// func end

        //구분 관리버튼
        private void btnCategory_Click(object sender, RoutedEventArgs e)
        {
            var window = new OfficeCategoryManageWindow()
            {
                Owner = this.Owner,
            };
            bool? dlgret = window.ShowDialog();

            //구분 ComboBox
            if (dlgret == true)
            {
                FillComboBoxUtil.Fill(cmbOfficeCategory, OfficeCategoryTable.GetFillComboBoxData(),
                    FillComboBoxUtil.TopItemType.ALL);
            }
        }// func end

        //닫기
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //txtFind 키다운 이벤트 처리
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }// func end

        //상세검색 버튼
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }//func end

        //숨김자료
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty on the first selection, such as the XAML SelectedIndex="1" or
            // the first fill. This skips a query there, before the screen has rendered.
            if (e.RemovedItems.Count == 0) return;
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }// func end

        //구분 달라질 시
        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        } // func end

        #endregion

        // private methods

        //key 조회하기
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;
            // This assumes every grid row is a DataRowView, which holds because ItemsSource is
            // always m_dtTable.
            return (this.dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }// func end

        // 자료건수 새로고침
        void RefreshDataCount()
        {
            // Before Window_ContentRendered runs, m_countAll is -1.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }// func end

        #region 그리드 이벤트 처리

        //더블클릭시 수정
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // 마우스 왼쪽을 클릭한 경우에만 수정처리 되도록 하자. ★
            if (e.ChangedButton != MouseButton.Left) return;

            // 자료 수정
            ControlsUtil.PerformClick(btnEdit);
        }// func end

        //엔터눌를시 수정
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter is marked handled before it opens the edit window, so the grid does not
                // also move to the next row.
                e.Handled = true;
                // 자료 수정
                ControlsUtil.PerformClick(btnEdit);
            }
        }// func end

        #endregion


        bool ExportToExcel(MjDataGrid _dataGrid, bool _isXlsxType = false)
        {
            bool retVal = false;

            // 내보낼 데이터 row가 없으면, 종료
            if (_dataGrid.VisibleRowCount == 0)
            {
                MessageBox.Show("엑셀로 보낼 데이터가 없습니다.\n자료 조회 후 엑셀로 보내세요.", "엑셀 내보내기");
                return false;
            }

            // 엑셀로 내보낼지 확인
            if (MessageBox.Show("엑셀로 자료를 내보내기 하시겠습니까?", "엑셀 내보내기", MessageBoxButton.YesNo,
                 MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No)
            {
                return false;
            }

            // 엑셀 파일이 저장될 폴더 생성
            string directory = AppDomain.CurrentDomain.BaseDirectory + "ExpExcel";
            if (Directory.Exists(directory) == false) // 해당 디렉토리가 이미 존재하는지 체크(if directory is not existed) then create it
                Directory.CreateDirectory(directory); // make a new directory

            // 엑셀 파일 경로 지정
            string fileName = directory + "\\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss");

            if (_isXlsxType) fileName += ".xlsx";
            else fileName += ".xls";

            // TableView로 형변환
            var view = _dataGrid.View as TableView;
            if (view == null) { MessageBox.Show("Error: TableView 타입이 아닙니다."); return false; }

            // 엑셀로 내보내기 하기전에 그리드에 표시된 가로선과 세로선 지우기
            view.ShowHorizontalLines = false;
            // The grid lines are turned off on the live view and are not turned back on
            // afterwards.
            view.ShowVerticalLines = false;

            // 엑셀 파일 생성 
            if (_isXlsxType)
            {
                var xlsxExportOptions = new XlsxExportOptions();
                xlsxExportOptions.ShowGridLines = false; // 그리드 선 표시 안함
                try
                {
                    view.ExportToXlsx(fileName, xlsxExportOptions);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    GMod.ExceptionCommon(ex);
                }
            }
            else
            {
                var xlsExportOptions = new XlsExportOptions();
                xlsExportOptions.ShowGridLines = false; // 그리드 선 표시 안함
                try
                {
                    view.ExportToXls(fileName, xlsExportOptions);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    GMod.ExceptionCommon(ex);
                }
            }

            if (retVal == false)
            {
                MessageBox.Show("엑셀 내보내기를 실패했습니다.", "엑셀 내보내기");
                return false;
            }

            // 엑셀 실행
            try
            {
                // A failure here does not change the return value, because the file has already
                // been written.
                Process.Start(new ProcessStartInfo("excel.exe", fileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("엑셀이 내컴퓨터에 설치되어 있는지 확인바랍니다.\n" + ex.Message, "ExportToExcel Error!");
            }

            return retVal;
        }// func end

        

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // 인적사항
            OfficesFindWindow.Params parms = new OfficesFindWindow.Params("");
            parms.IsAllowAddNew = true;
            parms.IsAllowMultiSelect = true;
            // A null result and an empty result both count as a failed search.
            var buyerDT = OfficesTable.ShowMuitiFindWindow(new OfficesTable.DataFind(), parms, Window.GetWindow(this));

            if (buyerDT == null || buyerDT.Rows.Count == 0) { MessageBox.Show("검색실패!"); return; }

            var str = "검색결과:\n";
            for (int i = 0; i < buyerDT.Rows.Count; i++)
            {
                str += string.Format("{0}, {1}\n", buyerDT.Rows[i]["code"], buyerDT.Rows[i]["comp_name"]);
            }
            MessageBox.Show(str);
        }

        private void btnOfficeXOffice_Click(object sender, RoutedEventArgs e)
        {
        }
    }// class end
}// namespace end
