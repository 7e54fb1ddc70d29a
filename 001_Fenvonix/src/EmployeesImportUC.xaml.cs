/*
 * Imports employee records from an Excel workbook into the employees table. The path from OpenFile
 * feeds InitExcelSheet, which lists the sheets that have rows. LoadExcelSheet then binds the
 * chosen sheet to dataGridExcel and offers that grid's column indexes in every field combo box. On
 * import, IsValidControl fixes the 1-based range, IsValidExcelData builds m_dtImport with one new
 * row per Excel row and checks and copies the cells into it, and DataImport matches each row
 * against existing employees before UpdateDBdata writes it. Every step reports through the log
 * list, whose entries can be copied, saved, deleted or used to jump to a grid cell.
 */
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// EmployeesImportUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EmployeesImportUC : MdiChildCommon
    {
        /// <summary>
        /// Form settings loaded in the constructor; its ID is also the key for the grid settings,
        /// and ClosingCommon receives it when the form closes.
        /// </summary>
        IConfigManager m_cfgForm = null;
        IConfigManager m_cfgGrid = null;
        /// <summary>
        /// Table helper for the employees table. It supplies the empty import table, new rows,
        /// per-row input validation and the InsertRow/UpdateRow calls.
        /// </summary>
        private DbObject.EmployeesTable m_dbObject = null;
        /// <summary>
        /// Rows being imported. MakeDataTable adds one row per Excel row from m_fromIndex to
        /// m_toIndex, in order, so row j matches grid row m_fromIndex - 1 + j until DataImport
        /// removes excluded rows.
        /// </summary>
        private DataTable m_dtImport = null;

        // 도움말 주소
        private string m_helpAddr = "http://help.example/html/customerfaq.php?uid=201&pg=1&SearchMsw1=";

        // 엑셀 자료읽기 변수
        private int m_fromIndex = 0;
        /// <summary>
        /// Inclusive 1-based import range set by IsValidRange. For example, rows 3 to 5 make the
        /// check loops visit zero-based grid indexes 2, 3 and 4.
        /// </summary>
        private int m_toIndex = 0;

        // 엑셀 자료검사 오류 Type
        private enum ImportErrorType
        {
            /// <summary>
            /// Each value selects a message template in AddLog(ImportErrorType, ...). DB_UPDATE and
            /// DB_INSERT are logged while writing; the other values are logged during the checks.
            /// ETC uses the caller's text as is.
            /// </summary>
            DUPLICATION, // 엑셀 자료 중복
            DATA, // 유효하지않은 자료
            TYPE_CASTING, // 자료형 불일치
            DB_UPDATE, // DB UPDATE 오류
            DB_INSERT, // DB INSERT 오류
            ETC, // 기타오류
            BELONGOFFICES // 사업장 소속이 아님
        }

        // 작업내역 리스트뷰 아이템
        private class ListViewLog
        {
            /// <summary>
            /// One line of the work log list. Entries from AddLog(string) leave the Excel fields
            /// empty. Entries from the typed AddLog hold a 1-based Excel row number, which
            /// ExcelCellSelection reads back.
            /// </summary>
            public string logDateTime { get; set; }
            public string logMessage { get; set; }
            public string logExcelRow { get; set; }
            public string logExcelColumn { get; set; }
            public string logHeaderCaption { get; set; }
            public string logComboBoxLabel { get; set; }
            public override string ToString()
            {
                // Adds the row prefix only when a row number is present. For example, row "5",
                // caption "성명" and message "m" give "[<time>] 5, 성명 : m", while a plain entry
                // gives "[<time>] m". CopyLog and SaveLog output this same text.
                string strRow = this.logExcelRow.Equals(string.Empty) ? string.Empty : this.logExcelRow + ", " + this.logHeaderCaption + " : ";
                return "[" + this.logDateTime + "] " + strRow + this.logMessage;
            }
        }

        // 콤보박스 태그
        private class ComboBoxTag
        {
            /// <summary>
            /// Tag for each field combo box. The label is the caption shown next to the combo, used
            /// both in log messages and to auto-match an Excel header. The field is the employees
            /// column that the mapped Excel values are written to.
            /// </summary>
            public ComboBoxTag(string _label = "", string _field = "")
            {
                this.label = _label;
                this.field = _field;
            }
            public string label { get; set; }
            public string field { get; set; }
        }

        /// <summary>
        /// 엑셀 자료 가져오기 프로그램의 생성자입니다.
        /// </summary>
        public EmployeesImportUC()
        {
            InitializeComponent();

            // The form config must load first, because the grid config is keyed by its ID.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_dbObject = new DbObject.EmployeesTable(GVar.Db);
        }

        #region 이벤트 처리기

        #region 윈도우창 이벤트 처리기

        /// <summary>
        /// LOADED 이벤트 처리기입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed setup closes the form before the user can act on it.
            if (!this.InitControls()) this.Close();
        }

        /// <summary>
        /// ContentRendered 이벤트 처리기입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmployeesImport_ContentRendered(object sender, EventArgs e)
        {
            // The view/use permission check runs once content is shown and closes the form when it
            // fails. A path restored by InitControls is then loaded at once by simulating a
            // refresh click.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, DbObject.AuthorityType.VIEW_OR_USE, false, true)) { this.Close(); }
            if (txtPath.Text != string.Empty) Modules.ControlsUtil.PerformClick(btnRefresh);
        }

        /// <summary>
        /// CLOSING 이벤트 처리기입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            this.ClosingCommon(m_cfgForm);
        }

        /// <summary>
        /// PreviewKeyDown 이벤트 처리기입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 opens a file and F5 reloads it, but only without modifier keys. Handled keys stop
            // there so child controls do not also react.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnOpen);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnRefresh);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion

        #region 상단 버튼 이벤트 처리기
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // A newly chosen file is reloaded right away. A cancelled dialog leaves the current
            // sheet and grid as they are.
            if (!this.OpenFile()) return;
            Modules.ControlsUtil.PerformClick(btnRefresh);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // Reading the sheet list must come first, because LoadExcelSheet queries the sheet
            // that cmbSheet has selected. A failure at either step clears the path, grid and
            // combos through ResetControls, and the cursor is restored on every path.
            if (!this.InitExcelSheet()) // 엑셀 시트정보 얻어오기
            {
                this.ResetControls();
                this.Cursor = Cursors.Arrow;
                return;
            }
            if (!this.LoadExcelSheet()) // 엑셀 시트 불러오기
            {
                this.ResetControls();
            }
            this.Cursor = Cursors.Arrow;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help page stored in m_helpAddr in an external browser process.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("IEXPLORE.EXE", m_helpAddr) { UseShellExecute = true }); // 도움말 호출
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            #region 가져오기 확인
            // 설정 검사
            if (!this.IsValidControl())
            {
                this.Cursor = Cursors.Arrow;
                return;
            }
            // 가져오기 시작
            if (MsgBox.ShowYesNo(String.Format("[{0}]행부터 [{1}]행까지 총[{2}]행에 가져오기를 실행하겠습니까?", m_fromIndex, m_toIndex, m_toIndex - m_fromIndex + 1)) != MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }
            #endregion

            #region 자료검사
            this.AddLog("[자료검사 시작]");

            // 엑셀자료 및 자료검사
            if (!this.IsValidExcelData())
            {
                this.Cursor = Cursors.Arrow;
                this.AddLog("[자료검사 종료]");
                MsgBox.ShowInformation("자료검사 중 오류가 발견되었습니다.\n로그를 확인해주십시오.", GMod.GetApplicationProductName());
                return;
            }

            this.AddLog("[자료검사 종료]");
            #endregion

            #region 가져오기
            this.AddLog("[가져오기 시작]");

            // DataImport runs the per-row input checks and the database writes. It stops at the
            // first row that fails.
            if (!this.DataImport())
            {
                this.Cursor = Cursors.Arrow;
                this.AddLog("[가져오기 종료]");
                MsgBox.ShowInformation("가져오기 중 오류가 발견되었습니다.\n로그를 확인해주십시오.", GMod.GetApplicationProductName());
                return;
            }

            this.Cursor = Cursors.Arrow;
            this.AddLog("[가져오기 종료]");
            #endregion
        }

        /// <summary>
        /// 닫기 버튼 이벤트 처리기입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 파일 경로 텍스트박스 KeyDown 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPath_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ENTER 입력시
            // 파일 경로가 비어있고 KeyDown 된 버튼이 ENTER 이면 파일 찾아보기(btnOpen) Click 이벤트
            if (txtPath.Text == string.Empty && e.Key.Equals(Key.Return))
                Modules.ControlsUtil.PerformClick(btnOpen);

            // 파일 경로가 비어있지 않고 MoveFocus 되면 수정자가 없다면 e.Handled = true
            if (txtPath.Text != string.Empty && Modules.ControlsUtil.MyMoveFocus(sender, e, true))
            {
                e.Handled = true;
                return;
            }
        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            Modules.ControlsUtil.PerformClick(btnOpen);
        }

        /// <summary>
        /// 시트 콤보박스 SelectionChanged 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 아이템 컬렉션을 클리어 했을 때를 대비해 처리기 추가
            if (e.RemovedItems.Count == 0 || cmbSheet == null || cmbSheet.SelectedItem == null) return;

            // 엑셀 시트 불러오기
            if (!this.LoadExcelSheet())
            {
                this.ResetControls();
                return;
            }
        }
        #endregion

        #region 우측 면 UI 이벤트 처리기
        private void chkRange_Click(object sender, RoutedEventArgs e)
        {
            // The range boxes are enabled only while the range is checked. When it is unchecked,
            // IsValidRange ignores them and imports every visible row.
            if (chkRange.IsChecked == true)
            {
                txtFrom.IsEnabled = true;
                txtTo.IsEnabled = true;
            }
            else
            {
                txtFrom.IsEnabled = false;
                txtTo.IsEnabled = false;
            }
        }
        #endregion

        #region 하단 버튼 이벤트 처리기

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // The bottom buttons pass true and act on the whole log. The context menu and keyboard
            // handlers pass false and act only on the selected entries.
            this.CopyLog(true);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveLog(true);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteLog(true);
        }
        #endregion

        #region 작업내역 리스트뷰 이벤트 처리기
        /// <summary>
        /// KeyDown 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewLog_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                #region Enter
                // Enter KeyDown
                case Key.Return:
                    // Enter jumps to the grid cell of the selected entry. Entries without a row
                    // number are ignored by ExcelCellSelection.
                    this.ExcelCellSelection((ListViewLog)this.listViewLog.SelectedItem);
                    break;
                #endregion
                #region CTRL + A
                // Control + A KeyDown
                case Key.A:
                    // A, C and S act only with Ctrl alone held. Any other modifier state returns
                    // without marking the key handled.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.Control)
                        return;
                    this.listViewLog.SelectAll();
                    break;
                #endregion
                #region CTRL + C
                // Control + C KeyDown
                case Key.C:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.Control)
                        return;
                    this.CopyLog(false);
                    break;
                #endregion
                #region CTRL + S
                // Control + S KeyDown
                case Key.S:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.Control)
                        return;
                    this.SaveLog(false);
                    break;
                #endregion
                #region Del
                // Delete KeyDown
                case Key.Delete:
                    this.DeleteLog(false);
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// MouseDoubleClick 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewLog_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The DataContext of the clicked element is a log entry only when the click lands on
            // an item. Clicks on empty list space give null and do nothing.
            ListViewLog item = ((FrameworkElement)e.OriginalSource).DataContext as ListViewLog;
            if (item != null)
            {
                this.ExcelCellSelection(item);
            }
        }
        #endregion

        #region 우클릭 메뉴 이벤트 처리기
        /// <summary>
        /// 복사하기 Click 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuCopy_Click(object sender, RoutedEventArgs e)
        {
            this.CopyLog(false);
        }

        /// <summary>
        /// 저장하기 Click 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveLog(false);
        }

        /// <summary>
        /// 삭제하기 Click 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteLog(false);
        }

        /// <summary>
        /// 전체선택 Click 이벤트입니다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuSelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.listViewLog.SelectAll();
        }
        #endregion

        #region 비교조건 버튼 이벤트 처리기
        private void btnCompare_Click(object sender, RoutedEventArgs e)
        {
            // Shows a fixed information text for the comparison rule selector.
            MsgBox.ShowInformation("동일 데이터 발견시", GMod.GetApplicationProductName());
        }
        #endregion
        #region 설명버튼 이벤트 처리기
        private void btnName_Click(object sender, RoutedEventArgs e)
        {
            // The explanation buttons below only show fixed guidance texts. They match the checks
            // run during import: a mapped name is required, codes must be unique, foreign codes
            // must already exist, and hidden takes 0/1 or 표시/숨김.
            MsgBox.ShowInformation("성명 입력 방법\n\n성명은 필수입니다. 해당하는 엑셀의 칼럼을 선택해주십시오.", GMod.GetApplicationProductName());
        }
        private void btnCode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("코드 입력 방법\n\n코드는 중복되지 않은 유일한 값을 가져야입니다.", GMod.GetApplicationProductName());
        }
        private void btnOcode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("사업장코드 입력 방법\n\n먼저 사업장관리에서 등록하신 후 등록된 사업장코드를 정확하게 입력해주십시오.", GMod.GetApplicationProductName());
        }

        private void btnScode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("창고코드 입력 방법\n\n먼저 창고관리에서 등록하신 후 등록된 창고코드를 정확하게 입력해주십시오.", GMod.GetApplicationProductName());
        }

        private void btnDcode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("부서코드 입력 방법\n\n먼저 부서관리에서 등록하신 후 등록된 부서코드를 정확하게 입력해주십시오.", GMod.GetApplicationProductName());
        }

        private void btnSsn_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("주민등록번호 입력 방법\n\n주민등록번호는 중복되지 않은 유일한 값을 가져야입니다.", GMod.GetApplicationProductName());
        }

        private void btnAuthGroupCode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("권한그룹코드 입력 방법\n\n먼저 사용자권한관리-권한그룹관리에서 등록하신 후 등록된 권한그룹코드를 정확하게 입력해주십시오.", GMod.GetApplicationProductName());
        }

        private void btnHidden_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("자료숨김 입력 방법\n\n[ 0 ] 표시\n[ 1 ] 숨김\n\n괄호안의 숫자에 해당하는 코드 또는 한글로 자료숨김 여부를 정확하게 입력해주십시오.", GMod.GetApplicationProductName());
        }
        #endregion
        #endregion

        #region 메소드

        #region 공통 메소드

        /// <summary>
        /// 컨트롤 초기화를 합니다.
        /// </summary>
        private bool InitControls()
        {
            // 폼 설정 로드
            if (!LoadedCommon(m_cfgForm)) return false;
            // DataGrid 초기화
            this.InitDataGrid();
            // ComboBox 초기화
            this.InitComboBox();
            // 파일경로 LastAccess
            string importPath = Properties.Settings.Default.ImportExcelPath_Employee;
            // A remembered path is restored only if the file still exists. Otherwise the stored
            // setting is cleared and saved, so OpenFile does not start from a stale folder.
            if (System.IO.File.Exists(importPath))
            {
                txtPath.Text = importPath;
            }
            else
            {
                Properties.Settings.Default.ImportExcelPath_Employee = string.Empty;
                Properties.Settings.Default.Save();
            }
            return true;
        }

        /// <summary>
        /// 그리드를 초기화 합니다.
        /// </summary>
        private void InitDataGrid()
        {
            // 그리드 설정 로드 방식
            dataGridExcel.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY_LEFT_ALIGN);
        }

        /// <summary>
        /// 컨트롤 항목을 초기화 합니다.
        /// </summary>
        private bool InitComboBox()
        {
            // Each field combo is tagged with its label caption and the employees column it fills.
            // Later code casts Tag to ComboBoxTag for every combo found under fieldComboBoxes.
            try
            {
                cmbName.Tag = new ComboBoxTag(lblName.Content.ToString(), "name");
                cmbCode.Tag = new ComboBoxTag(lblCode.Content.ToString(), "code");
                cmbEmplNo.Tag = new ComboBoxTag(lblEmplNo.Content.ToString(), "empl_no");
                cmbOcode.Tag = new ComboBoxTag(lblOcode.Content.ToString(), "ocode");
                cmbScode.Tag = new ComboBoxTag(lblScode.Content.ToString(), "scode");
                cmbDcode.Tag = new ComboBoxTag(lblDcode.Content.ToString(), "deptcode");
                cmbJoindate.Tag = new ComboBoxTag(lblJoindate.Content.ToString(), "joindate");
                cmbReioindate.Tag = new ComboBoxTag(lblReioindate.Content.ToString(), "rejoindate");
                cmbLeavedate.Tag = new ComboBoxTag(lblLeavedate.Content.ToString(), "leavedate");
                cmbSsn.Tag = new ComboBoxTag(lblSsn.Content.ToString(), "ssn");
                cmbEmail.Tag = new ComboBoxTag(lblEmail.Content.ToString(), "email");
                cmbTelno.Tag = new ComboBoxTag(lblTelno.Content.ToString(), "telno");
                cmbHpno.Tag = new ComboBoxTag(lblHpno.Content.ToString(), "hpno");
                cmbZipcode.Tag = new ComboBoxTag(lblZipcode.Content.ToString(), "zipcode");
                cmbAddrD.Tag = new ComboBoxTag(lblAddrD.Content.ToString(), "addr_d");
                cmbAddrM.Tag = new ComboBoxTag(lblAddrM.Content.ToString(), "addr_m");
                cmbRemarks.Tag = new ComboBoxTag(lblRemarks.Content.ToString(), "remarks");
                cmbLoginId.Tag = new ComboBoxTag(lblLoginId.Content.ToString(), "login_id");
                cmbAuthGroupCode.Tag = new ComboBoxTag(lblAuthGroupCode.Content.ToString(), "auth_group_code");
                cmbHidden.Tag = new ComboBoxTag(lblHidden.Content.ToString(), "hidden");
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 엑셀파일 열기 다이얼로그를 띄웁니다.
        /// 파일을 선택했다면 파일 경로를 반환합니다.
        /// </summary>
        /// <returns></returns>
        private bool OpenFile()
        {
            // The dialog starts in the folder of the last imported file, or on the desktop when no
            // path is stored. A stored path whose file has vanished is cleared instead.
            string excelPath = string.Empty;
            try
            {
                var ofd = new Microsoft.Win32.OpenFileDialog();

                excelPath = Properties.Settings.Default.ImportExcelPath_Employee;
                if (excelPath == string.Empty)
                    ofd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                else if (System.IO.File.Exists(excelPath))
                    ofd.InitialDirectory = System.IO.Path.GetDirectoryName(excelPath);
                else
                {
                    Properties.Settings.Default.ImportExcelPath_Employee = string.Empty;
                    Properties.Settings.Default.Save();
                }

                ofd.DefaultExt = ".xls";
                ofd.Filter = "Excel file|*.xls;*.xlsx;*.xlsm";
                bool? result = ofd.ShowDialog();

                // ShowDialog returns null or false when the dialog is cancelled. In that case
                // nothing changes.
                if (result == false || result == null) return false;
                if (!File.Exists(ofd.FileName))
                {
                    MsgBox.ShowInformation("파일을 찾을 수 없습니다.");
                    return false;
                }
                this.txtPath.Text = ofd.FileName;

                if (txtPath.Text != "" || txtPath.Text != string.Empty)
                {
                    // The chosen path is saved so the next session can restore it in InitControls
                    // and OpenFile.
                    Properties.Settings.Default.ImportExcelPath_Employee = txtPath.Text;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
                this.ResetControls();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 컨트롤 항목들을 리셋합니다.
        /// </summary>
        private void ResetControls()
        {
            // 파일 경로
            txtPath.Text = string.Empty;
            // 엑셀 시트 콤보박스 아이템 추가
            cmbSheet.Items.Clear();
            // 미리보기 그리드 엑셀 시트 조회
            dataGridExcel.ItemsSource = null;
            // 항목 콤보박스 모두 비우기
            foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
                cmb.ItemsSource = null;

            // Called after the grid source is cleared, so the displayed count reflects the empty
            // grid.
            this.RefreshDataCount();

            // 작업 내역 추가
            this.AddLog("[컨트롤 초기화] 새로 작업을 시작해주십시오.");
        }

        /// <summary>
        /// 엑셀 연결 문자열을 반환합니다.
        /// </summary>
        /// <param name="_path">엑셀파일 경로</param>
        /// <returns></returns>
        private string SetConnectString(string _path)
        {
            return String.Format("Provider=Microsoft.ACE.OLEDB.12.0; " +
                "Extended Properties = Excel 12.0;" +
                "Data Source = {0};", txtPath.Text);
        }

        /// <summary>
        /// 엑셀 시트정보를 불러옵니다.
        /// </summary>
        /// <returns></returns>
        private bool InitExcelSheet()
        {
            try
            {
                // The file is checked before connecting, so a missing file gives a clear message
                // instead of a provider error.
                if (txtPath.Text == null || txtPath.Text == string.Empty || !File.Exists(txtPath.Text))
                {
                    MsgBox.ShowInformation("해당 엑셀파일을 찾을 수 없습니다.");
                    return false;
                }

                #region 시트정보 얻어오기
                var con = new OleDbConnection(GMod.GetExcelConnectString(txtPath.Text));
                con.Open();
                // Each schema row's TABLE_NAME is a sheet or named range. Sheet names end in '$',
                // for example "직원$".
                DataTable dtSchema = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                if (dtSchema == null)
                {
                    con.Close();
                    MsgBox.ShowInformation("시트정보를 가져올 수 없습니다.");
                    return false;
                }
                #endregion

                #region 엑셀 시트 콤보박스 아이템 추가
                // 아이템 클리어 및 표시멤버경로, 선택한 값 표시경로 설정
                cmbSheet.Items.Clear();
                // Items are KeyValuePair entries. Key holds the raw TABLE_NAME used in the SELECT,
                // and Value holds the name shown to the user.
                cmbSheet.DisplayMemberPath = "Value";
                cmbSheet.SelectedValuePath = "Key";

                // 엑셀 시트명 저장
                for (int i = 0; i < dtSchema.Rows.Count; i++)
                {
                    string strSheetName = dtSchema.Rows[i]["TABLE_NAME"].ToString();
                    // Splitting on '$' separates the sheet name from any named-range suffix. For
                    // example, "직원$" gives ["직원", ""], and a filter range gives a second part
                    // containing FilterDatabase.
                    string[] strSheetSplit = strSheetName.Split('$');
                    // Filter 설정 시트 및 인쇄설정 시트는 사용하지 않는다.
                    if (strSheetSplit.Length > 1 &&
                        (strSheetSplit[1].Contains("FilterDatabase") || strSheetSplit[1].Contains("Print_Titles")))
                        continue;
                    // 인쇄 설정 시트는 추가하지 않는다.
                    if (strSheetSplit[0].Contains("DvListSource1") ||
                        strSheetSplit[0].ToUpper().Contains("FILTERDATABASE") ||
                        strSheetSplit[0].ToUpper().Contains("PRINT_TITLES"))
                        continue;
                    // 시트명을 읽어 아이템 컬렉션에 추가한다.
                    OleDbCommand cmdSelect = new OleDbCommand("SELECT * " + "FROM [" + dtSchema.Rows[i]["TABLE_NAME"].ToString() + "]", con);
                    // Each remaining sheet is read once, and only sheets that return at least one
                    // row are offered. Empty sheets never reach cmbSheet.
                    OleDbDataReader dataReader = cmdSelect.ExecuteReader();
                    if (dataReader.HasRows)
                    {
                        // Single quotes are removed from the display name. For example, "'My
                        // Sheet'$" is shown as "My Sheet" while the key keeps the quoted form for
                        // the query.
                        cmbSheet.Items.Add(new KeyValuePair<string, string>(dtSchema.Rows[i]["TABLE_NAME"].ToString(), strSheetSplit[0].Replace("'", "").Trim()));
                    }
                }
                cmbSheet.SelectedIndex = 0; // 항목 선택

                #region 시트선택이 '직원'이라면 Index 변경
                for (int i = 0; i < cmbSheet.Items.Count; i++)
                {
                    if (cmbSheet.Items[i].ToString() == "직원")
                    {
                        cmbSheet.SelectedIndex = i;
                    }
                }
                #endregion
                con.Close();
                #endregion
            }
            catch (InvalidOperationException){
                // OleDbConnection.Open raises InvalidOperationException, for example when the
                // requested OLE DB provider is not registered. This case goes to
                // GVar.SetUpAccessDataBaseX64 instead of showing the message.
                GVar.SetUpAccessDataBaseX64();
                return false;
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 선택한 엑셀시트를 불러옵니다.
        /// </summary>
        /// <returns></returns>
        private bool LoadExcelSheet()
        {
            try
            {
                // The path and sheet selection are checked before querying, because the SELECT
                // uses cmbSheet.SelectedValue directly.
                if (!this.IsValidExcelFile()) return false;

                var con = new OleDbConnection(GMod.GetExcelConnectString(txtPath.Text));
                con.Open();
                var cmd = new OleDbCommand("SELECT * FROM " + "[" + cmbSheet.SelectedValue.ToString() + "]", con); // 모든 row를 가음
                var da = new OleDbDataAdapter();
                da.SelectCommand = cmd;
                var dt = new DataTable();
                // The adapter opens no connection of its own here. It reads every row of the sheet
                // into dt through the connection already opened above.
                da.Fill(dt);
                // Empty columns are dropped before binding, so they never appear in the grid or in
                // the field combo lists.
                EmptyColumnDel(dt);
                dataGridExcel.ItemsSource = dt;

                this.RefreshDataCount();

                // Must run after the grid is bound, because the combo items are built from
                // dataGridExcel.Columns and their indexes.
                FillComboBoxItems();

                string strFileName = string.Format("[{0}] 시트를 가져왔습니다.", ((KeyValuePair<string, string>)cmbSheet.SelectedItem).Value.ToString());
                this.AddLog(strFileName);
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 데이터가 없는 열을 삭제합니다.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private void EmptyColumnDel(DataTable dt)
        {
            // The flag actually means "column has data". It turns true at the first non-empty
            // cell, and a column where it ends false is removed.
            bool isEmpty = true;

            for (int idx_column = 0; idx_column < dt.Columns.Count; idx_column++)
            {
                for (int idx_row = 0; idx_row < dt.Rows.Count; idx_row++)
                {
                    isEmpty = false;
                    // DBNull values also render as "", so cells Excel left blank count as empty.
                    // For example, a column holding only "" and DBNull is removed.
                    if (dt.Rows[idx_row][idx_column].ToString() != "")
                    {
                        isEmpty = true;
                        break;
                    }
                }
                if (!isEmpty)
                {
                    dt.Columns.RemoveAt(idx_column);
                    // After RemoveAt, the next column shifts into the same index. Stepping back
                    // keeps that column from being skipped. With zero rows the flag keeps its
                    // value and no column is removed.
                    idx_column--;
                }
            }
        }

        /// <summary>
        /// 데이터 개수를 업데이트 합니다.
        /// </summary>
        private void RefreshDataCount()
        {
            if (dataGridExcel == null) return;
            // Shows the visible row count with thousands separators. For example, 1234 is shown as
            // "1,234".
            txtDataCnt.Text = dataGridExcel.VisibleRowCount.ToString("#,##0");
        }

        /// <summary>
        /// 항목 콤보박스의 아이템을 채웁니다.
        /// </summary>
        private void FillComboBoxItems()
        {
            // add item
            List<KeyValuePair<int, string>> comboBoxItemList = new List<KeyValuePair<int, string>>();
            // Key 0 is the "*" choice, meaning the field is not imported. Every check tests
            // SelectedIndex != 0 for this.
            comboBoxItemList.Add(new KeyValuePair<int, string>(0, "*"));
            // Item keys are grid column indexes, and later code casts SelectedValue to int to read
            // cells. Column 0 of the grid is not offered because key 0 is taken by "*".
            for (int i = 1; i < dataGridExcel.Columns.Count; i++)
                comboBoxItemList.Add(new KeyValuePair<int, string>(i, dataGridExcel.Columns[i].HeaderCaption.ToString()));

            foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
            {
                // All combos share one list instance but each keeps its own selection. Each combo
                // is then auto-matched to a header through its tag label.
                cmb.ItemsSource = comboBoxItemList;
                cmb.SelectedValuePath = "Key";
                cmb.DisplayMemberPath = "Value";

                this.SelectComboBoxItem(cmb);
            }
        }

        /// <summary>
        /// 항목 콤보박스 SelectedIndex를 변경합니다.
        /// </summary>
        /// <param name="_cmb">항목 콤보박스</param>
        private void SelectComboBoxItem(ComboBox _cmb)
        {
            // 방어처리
            if (_cmb == null || _cmb.Tag == null) return;

            // 아이템 순회하며 Tag 값이 있다면 SelectedIndex 변경
            for (int i = 0; i < _cmb.Items.Count; i++)
            {
                // KeyValuePair<int,string>.ToString gives text such as "[3, 성명]". Splitting on ','
                // and dropping the trailing ']' recovers "성명" to compare with the combo's label.
                string[] strItemSplit = _cmb.Items[i].ToString().Split(',');
                strItemSplit[1] = strItemSplit[1].Substring(0, strItemSplit[1].Length - 1).Trim();
                if (strItemSplit[1].Equals(((ComboBoxTag)_cmb.Tag).label))
                {
                    _cmb.SelectedIndex = i;
                    return;
                }
            }
            // 일치하는 항목이 없다면 _cmb.SelectedIndex = 0;
            _cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// 작업 로그를 추가합니다.
        /// </summary>
        /// <param name="_message">로그 메세지</param>
        private void AddLog(string _message)
        {
            try
            {
                ListViewLog item = new ListViewLog();
                // This timestamp format is what ListViewLog.ToString puts in square brackets.
                item.logDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                item.logMessage = _message;
                // An empty row number marks a plain status entry. ToString then adds no row prefix
                // and ExcelCellSelection ignores the entry.
                item.logExcelRow = string.Empty;
                item.logExcelColumn = string.Empty;
                item.logHeaderCaption = string.Empty;
                item.logComboBoxLabel = string.Empty;

                listViewLog.Items.Add(item);
                // Scrolling to the last item keeps the newest entry visible during long checks.
                listViewLog.ScrollIntoView(listViewLog.Items[listViewLog.Items.Count - 1]);
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }

        /// <summary>
        /// 자료 검사시 오류가 있을 시 작업 로그를 추가합니다.
        /// </summary>
        /// <param name="_type">자료검사 오류 Type</param>
        /// <param name="_rowIndex">엑셀 행 인덱스</param>
        /// <param name="_cmb">항목 콤보박스</param>
        /// <param name="_msg">리턴받은 메세지</param>
        private void AddLog(ImportErrorType _type, int _rowIndex, MjComboBox _cmb = null, string _msg = "")
        {
            try
            {
                string strMessage = string.Empty;
                switch (_type)
                {
                    case ImportErrorType.DUPLICATION:
                        // DUPLICATION and TYPE_CASTING read _cmb.Tag without a null check, so
                        // callers always pass a combo for them. A null here would only reach the
                        // catch below as a message box.
                        strMessage = string.Format("[자료검사 오류] 엑셀의 {0}이(가) 중복되어 있습니다.", ((ComboBoxTag)_cmb.Tag).label);
                        break;
                    case ImportErrorType.DATA:
                        if (_cmb != null)
                            strMessage = string.Format("[자료검사 오류] 유효하지 않은 {0}입니다.", ((ComboBoxTag)_cmb.Tag).label);
                        else
                            strMessage = string.Format("[자료검사 오류] 유효하지 않습니다.");
                        // A validator message, such as m_dbObject.LastInvalidErrMessage passed by
                        // IsValidInput, is appended on its own line.
                        if ((_msg != null) && (_msg != ""))
                            strMessage += string.Format("\n{0}", _msg);
                        break;
                    case ImportErrorType.TYPE_CASTING:
                        strMessage = string.Format("[자료검사 오류] {0} 자료형이 맞지 않습니다.", ((ComboBoxTag)_cmb.Tag).label);
                        break;
                    case ImportErrorType.DB_UPDATE:
                        strMessage = string.Format("[가져오기 오류] 데이터베이스 업데이트 중 오류가 발생하였습니다.");
                        break;
                    case ImportErrorType.DB_INSERT:
                        strMessage = string.Format("[가져오기 오류] 데이터베이스 추가 중 오류가 발생하였습니다.");
                        break;
                    case ImportErrorType.ETC:
                        strMessage = _msg;
                        break;
                    case ImportErrorType.BELONGOFFICES:
                        strMessage = "[자료검사 오류] 사업장에 소속된 창고가 아닙니다.";
                        break;
                }

                ListViewLog item = new ListViewLog();
                item.logDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                item.logMessage = strMessage;
                // Callers pass zero-based grid row indexes; adding 1 gives the row number shown in
                // the log. For example, index 4 becomes "5", and ExcelCellSelection subtracts the
                // 1 again.
                item.logExcelRow = (_rowIndex + 1).ToString();
                // All three column fields hold the combo's label text, or empty when no combo was
                // given.
                item.logExcelColumn = _cmb == null ? string.Empty : ((ComboBoxTag)_cmb.Tag).label;
                item.logHeaderCaption = _cmb == null ? string.Empty : ((ComboBoxTag)_cmb.Tag).label;
                item.logComboBoxLabel = _cmb == null ? string.Empty : ((ComboBoxTag)_cmb.Tag).label;

                listViewLog.Items.Add(item);
                listViewLog.ScrollIntoView(listViewLog.Items[listViewLog.Items.Count - 1]);
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }

        /// <summary>
        /// 작업내역을 복사합니다.
        /// </summary>
        /// <param name="_isSelectAll">전체선택 여부</param>
        private void CopyLog(bool _isSelectAll)
        {
            try
            {
                // An empty log returns silently, so the clipboard is left unchanged.
                if (listViewLog.Items.Count < 1) return;

                StringBuilder sb = new StringBuilder();

                if (_isSelectAll)
                    foreach (ListViewLog item in this.listViewLog.Items)
                        sb.AppendLine(item.ToString());
                else
                    foreach (ListViewLog item in this.listViewLog.SelectedItems)
                        sb.AppendLine(item.ToString());

                // Each entry is written as its ToString text, one per line.
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }

        /// <summary>
        /// 작업내역을 저장합니다.
        /// </summary>
        /// <param name="_isSelectAll">전체선택 여부</param>
        private void SaveLog(bool _isSelectAll)
        {
            try
            {
                // 작업 내역이 없다면 return
                if (listViewLog.Items.Count < 1) return;

                // 경로 및 파일 형식 지정
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                sfd.Title = "작업내역 저장";
                sfd.DefaultExt = ".txt";
                sfd.Filter = "Text (*.txt)|*.txt;";

                // 저장하기 경로 및 파일 지정
                bool? result = sfd.ShowDialog();
                if (result == false || result == null) return;
                // The writer appends in UTF-8. Saving to an existing file adds the entries after
                // its contents instead of replacing them.
                StreamWriter sw = new StreamWriter(sfd.FileName, true, System.Text.Encoding.UTF8);

                // 기록 확인 여부에 따라 분기
                if (_isSelectAll)
                    foreach (ListViewLog item in this.listViewLog.Items)
                        sw.WriteLine(item.ToString());
                else
                    foreach (ListViewLog item in this.listViewLog.SelectedItems)
                        sw.WriteLine(item.ToString());

                // 종료 처리
                sw.Close();
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }

        /// <summary>
        /// 작업내역을 삭제합니다.
        /// </summary>
        /// <param name="_isSelectAll">전체선택 여부</param>
        private void DeleteLog(bool _isSelectAll)
        {
            try
            {
                // 작업 내역이 없다면 return
                if (listViewLog.Items.Count < 1) return;

                // 확인 메세지 출력
                MessageBoxResult result = MsgBox.ShowYesNo(_isSelectAll ? "작업내역 전체를 삭제하시겠습니까?" : "선택한 작업내역을 삭제 하시겠습니다?");

                // '아니요' 선택시 return
                if (result != MessageBoxResult.Yes) return;

                // 전체 선택 여부에 따라 분기
                if (_isSelectAll)
                    listViewLog.Items.Clear();
                else
                    foreach (object item in listViewLog.SelectedItems.Cast<object>().ToArray())
                        listViewLog.Items.Remove(item);
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }

        /// <summary>
        /// 해당하는 항목의 엑셀 셀로 포커스를 이동합니다.
        /// </summary>
        private void ExcelCellSelection(ListViewLog _log)
        {
            try
            {
                // Plain status entries have no row and are ignored. The row is a 1-based Excel row
                // number from the typed AddLog.
                if (_log.logExcelRow == string.Empty) return;
                int rowIndex = 0;
                if (!int.TryParse(_log.logExcelRow, out rowIndex)) return;
                int columnIndex = 0;
                // The column field holds the combo's label text, so parsing normally fails and
                // column 0 is focused. A row number beyond the visible rows returns without moving
                // the focus.
                if (!int.TryParse(_log.logExcelColumn, out columnIndex)) columnIndex = 0;
                if (rowIndex > dataGridExcel.VisibleRowCount || columnIndex > dataGridExcel.Columns.Count)
                    return;
                // Converts the 1-based row number to the zero-based row handle. For example, "5"
                // focuses handle 4.
                dataGridExcel.View.FocusedRowHandle = Convert.ToInt32(rowIndex - 1);
                dataGridExcel.CurrentColumn = dataGridExcel.Columns[columnIndex];
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
            }
        }
        #endregion

        #region 자료가져오기 메소드

        #region 엑셀 자료 검사 메소드

        /// <summary>
        /// 엑셀 가져오기의 사전 준비를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidControl()
        {
            // The order matters. IsValidRange fills m_fromIndex/m_toIndex only after the file and
            // sheet have been confirmed, and the combo checks assume items are loaded.
            if (!IsValidExcelFile()) return false;
            if (!IsValidRange()) return false;
            if (!IsValidCompareComboBox()) return false;
            if (!IsValidBaseComboBox()) return false;
            return true;
        }

        /// <summary>
        /// 엑셀 파일의 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidExcelFile()
        {
            if (txtPath.Text == null || txtPath.Text == string.Empty || !File.Exists(txtPath.Text))
            {
                MsgBox.ShowInformation("해당 엑셀파일을 찾을 수 없습니다.");
                return false;
            }
            if (cmbSheet == null || cmbSheet.SelectedItem == null)
            {
                MsgBox.ShowInformation("엑셀시트 정보를 가져올 수 없습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 범위지정 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidRange()
        {
            // With no range chosen, all visible rows are imported, from 1 up to VisibleRowCount.
            if (chkRange.IsChecked == null || chkRange.IsChecked == false)
            {
                this.m_fromIndex = 1;
                this.m_toIndex = dataGridExcel.VisibleRowCount;
                return true;
            }

            // The range boxes are read as 1-based row numbers and must both lie within
            // 1..VisibleRowCount, with the start not after the end. For example, 5 to 3 fails the
            // last test.
            m_fromIndex = (int)txtFrom.Value;
            m_toIndex = (int)txtTo.Value;

            // 범위지정 start & end 행 유무
            if (m_fromIndex < 1 || m_fromIndex > dataGridExcel.VisibleRowCount)
            {
                MsgBox.ShowInformation("시작범위 지정 오류입니다.");
                return false;
            }
            if (m_toIndex < 1 || m_toIndex > dataGridExcel.VisibleRowCount)
            {
                MsgBox.ShowInformation("종료범위 지정 오류입니다.");
                return false;
            }
            // 시작 행이 종료 행보다 큰 인덱스라면
            if (m_fromIndex > m_toIndex)
            {
                MsgBox.ShowInformation("시작범위가 종료범위보다 큽니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 비교조건 콤보박스 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidCompareComboBox()
        {
            // Index 0 compares by code, 1 by name and 2 by resident number. The compared field
            // must be mapped to an Excel column, not left at "*".
            switch (cmbCompare.SelectedIndex)
            {
                // 동일 코드 발견시
                case 0:
                    if (cmbCode.SelectedIndex == 0)
                    {
                        MsgBox.ShowInformation("코드 콤보박스가 * 로 선택되어 동일 코드를 비교할 수 없습니다.");
                        return false;
                    }
                    break;
                // 동일 성명 발견시
                case 1:
                    if (cmbName.SelectedIndex == 0)
                    {
                        MsgBox.ShowInformation("성명 콤보박스가 * 로 선택되어 동일 성명을 비교할 수 없습니다.");
                        return false;
                    }
                    break;
                // 동일 주민등록번호 발견 시
                case 2:
                    if (cmbSsn.SelectedIndex == 0)
                    {
                        MsgBox.ShowInformation("주민등록번호 콤보박스가 * 로 선택되어 동일 주민등록번호를 비교할 수 없습니다.");
                        return false;
                    }
                    break;
            }

            // 동일 코드 발견이 아닌데 코드를 선택한 경우
            if (cmbCode.SelectedIndex > 0 && cmbCompare.SelectedIndex != 0)
            {
                MsgBox.ShowInformation("기본 정보 - 코드의 항목을 [*]이 아닌 항목을 선택하시면\n비교 조건을 동일 [코드] 발견시로 변경해주십시오.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 기본 정보 콤보박스 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidBaseComboBox()
        {
            // Name is the only field that must always be mapped.
            if (cmbName.SelectedIndex == 0)
            {
                MsgBox.ShowInformation("성명은 필수 입니다.\n[ * ]이 아닌 다른 필드를 선택해주십시오.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 엑셀자료와 해당 필드의 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidExcelData()
        {
            this.AddLog("[자료검사 시작]");
            // The import rows must exist first, because IsValidHidden and IsValidDataType write
            // parsed values into m_dtImport by position.
            if (!MakeDataTable()) return false;

            // 기본 자료 유효성 검사
            if (!IsValidBaseData())
                return false;

            bool result = true;

            // 비교조건 자료 유효성 검사
            if (!IsValidCompareData()) result = false;

            // 외래키 자료 유효성 검사
            if (!IsValidForeignKeyData()) result = false;

            // 기타 자료 유효성 검사
            if (!IsValidEtcData()) result = false;

            // 데이터홀더 형식 자료 유효성 검사
            if (!IsValidDataType()) result = false;

            this.AddLog("[자료검사 종료]");

            return result;
        }

        /// <summary>
        /// 가져올 엑셀 인덱스에 따라 DataTable을 생성합니다.
        /// </summary>
        /// <returns></returns>
        private bool MakeDataTable()
        {
            // client 테이블 - buildColumns() 실행
            if (!m_dbObject.LoadDataTable(out m_dtImport, "-1"))
                return true;

            // SaveMode NEW 로우 생성
            for (int i = m_fromIndex; i <= m_toIndex; i++)
                m_dbObject.GetNewRow(m_dtImport);

            return true;
        }

        /// <summary>
        /// 기본 자료의 유효성을를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidBaseData()
        {
            bool result = true;
            // Visits zero-based grid indexes m_fromIndex - 1 to m_toIndex - 1. A name cell that is
            // empty after trimming trailing spaces is logged against cmbName.
            for (int i = m_fromIndex - 1; i < m_toIndex; i++)
            {
                // 이름 공백 확인
                if (((dataGridExcel.GetCellValue(i, dataGridExcel.Columns[(int)cmbName.SelectedValue])).ToString()).TrimEnd().Equals(string.Empty))
                {
                    result = false;
                    this.AddLog(ImportErrorType.DUPLICATION, i, cmbName);
                }
            }
            return result;
        }

        /// <summary>
        /// 비교조건 자료의 유효성을를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidCompareData()
        {
            bool result = true;
            MjComboBox cmb = null;
            // Picks the key column chosen in cmbCompare. IsValidCompareComboBox has already made
            // sure it is not "*".
            int index = cmbCompare.SelectedIndex;
            switch (index)
            {
                // 동일 코드 발견시
                case 0:
                    cmb = cmbCode;
                    break;
                // 동일 성명 발견시
                case 1:
                    cmb = cmbName;
                    break;
                // 동일 주민등록번호 발견 시
                case 2:
                    cmb = cmbSsn;
                    break;
            }
            List<string> list = new List<string>();
            for (int i = m_fromIndex - 1; i < m_toIndex; i++)
            {
                // 자료의 중복 확인을 위해 두 가지 조건으로 검사
                string iter = (dataGridExcel.GetCellValue(i, dataGridExcel.Columns[(int)cmb.SelectedValue])).ToString();
                // Blank values and repeats inside the range are both rejected, because the value
                // is later the lookup key against existing employees. For example, values A, B, A
                // log the third row only.
                if (iter.TrimEnd().Equals(string.Empty) || list.Contains(iter))
                {
                    result = false;
                    this.AddLog(ImportErrorType.DUPLICATION, i, cmb);
                }
                else list.Add(iter);
            }
            return result;
        }

        /// <summary>
        /// 외래키의 유효성을를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidForeignKeyData()
        {
            bool result = true;
            foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
            {
                // 선택한 항목이 [*]이 아니라면
                if (cmb.SelectedIndex != 0)
                {
                    // Only the office, storehouse and department codes are checked against their
                    // tables here. Other mapped fields skip this loop.
                    switch (((ComboBoxTag)cmb.Tag).field)
                    {
                        // 사업장 코드
                        case "ocode":
                            if (!ForeignKeyCheck(cmbOcode, "code", "offices"))
                                result = false;
                            continue;
                        // 창고 코드
                        case "scode":
                            if (!ForeignKeyCheck(cmbScode, "code", "storehouses"))
                                result = false;
                            continue;
                        // 부서 코드
                        case "deptcode":
                            if (!ForeignKeyCheck(cmbDcode, "code", "depart"))
                                result = false;
                            continue;
                    }
                }
            }
            return result;
        }

        private bool ForeignKeyCheck(MjComboBox _cmb, string _selectField, string _table)
        {
            bool result = true;
            // Loads every existing value of the key column and compares them as strings. For
            // example, a cell "3" passes only if some row's value prints as "3".
            string strsql = string.Format("SELECT {0} FROM {1}", _selectField, _table);
            DataTable dt = GVar.Db.GetDataTable(strsql);
            List<string> list = new List<string>();
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                string iter = dt.Rows[j][_selectField].ToString();
                list.Add(iter);
            }

            for (int i = m_fromIndex - 1; i < m_toIndex; i++)
            {
                // The cell's string form must match exactly, so a blank cell in a mapped code
                // column also fails.
                string iter = (dataGridExcel.GetCellValue(i, dataGridExcel.Columns[(int)_cmb.SelectedValue])).ToString();

                // 리스트에 없으면 검사실패
                if (!list.Contains(iter))
                {
                    result = false;
                    this.AddLog(ImportErrorType.DATA, i, _cmb);
                }
            }
            return result;
        }

        /// <summary>
        /// 기타 자료의 유효성을를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidEtcData()
        {
            bool result = true;
            foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
            {
                // Only the hidden field has an extra check, and it runs only when that field is
                // mapped.
                if (cmb.SelectedIndex != 0 && ((ComboBoxTag)cmb.Tag).field.Equals("hidden") && !IsValidHidden())
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// 숨김 항목의 유효성을 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidHidden()
        {
            bool result = true;
            // i walks the grid rows and j the matching import rows. Both advance together, so j
            // starts at 0 for the first row of the range.
            for (int i = m_fromIndex - 1, j = 0; i < m_toIndex; i++, j++)
            {
                bool isValid = true;
                string data = (dataGridExcel.GetCellValue(i, dataGridExcel.Columns[(int)cmbHidden.SelectedValue])).ToString();

                int iData;
                // "0", "1" or "표시", "숨김" 입력 시에만 변환
                if (int.TryParse(data, out iData))
                {
                    if (iData < 0 || iData > 1) isValid = false;
                }
                else if (data.Equals("표시")) iData = 0;
                else if (data.Equals("숨김")) iData = 1;
                // 숫자나 문자가 아닌 다른 문자를 입력 시에 대한 처리
                else isValid = false;

                if (!isValid)
                {
                    result = false;
                    this.AddLog(ImportErrorType.DATA, i, cmbHidden);
                }
                else
                    m_dtImport.Rows[j]["hidden"] = iData;
            }
            return result;
        }

        /// <summary>
        /// 엑셀 자료형 유효성을를 검사합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsValidDataType()
        {
            bool result = true;

            //임시 엑셀에서 추출 채우기
            for (int i = m_fromIndex - 1, j = 0; i < m_toIndex; i++, j++)
            {
                // Every mapped field of each range row is type-checked against its employees
                // column and copied into the matching import row.
                DataRow row = m_dtImport.Rows[j];
                foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
                {
                    if (cmb.SelectedIndex != 0)
                    {
                        DataColumn col = m_dtImport.Columns[((ComboBoxTag)cmb.Tag).field];
                        object val;
                        // Hidden was already converted from 표시/숨김 text by IsValidHidden, which
                        // runs earlier in IsValidExcelData. For other fields the raw cell is used.
                        if (cmb == this.cmbHidden) val = row[col];
                        else val = dataGridExcel.GetCellValue(i, dataGridExcel.Columns[(int)cmb.SelectedValue]);
                        if (!DbObject.TableBase.IsValidDataType(col, val))
                        {
                            result = false;
                            this.AddLog(ImportErrorType.TYPE_CASTING, i, cmb);
                        }
                        else
                        {
                            // Only values that pass the type check are assigned, so a rejected
                            // cell leaves the row's existing value for that column in place.
                            DbObject.TableBase.ChangedAssign(row, ((ComboBoxTag)cmb.Tag).field, val);

                            // 지정한 창고가 지정한 사업장 소속이 맞는지 체크
                            if (((ComboBoxTag)cmb.Tag).field == "scode")
                            {
                                if (!StoreshouseCheck(row))
                                {
                                    result = false;
                                    // 사업장에 소속된 창고가 아닙니다.
                                    this.AddLog(ImportErrorType.BELONGOFFICES, i, cmb);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 지정한 창고가 지정한 사업장 소속이 맞는지 체크합니다.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool StoreshouseCheck(DataRow row)
        {
            string strCond = string.Empty;
            // Both codes pass through GMod.ConvertToInt before being placed in the condition, for
            // example " ocode = 2 AND scode = 5".
            strCond = " ocode = " + GMod.ConvertToInt(row["ocode"].ToString()).ToString();
            strCond += " AND scode = " + GMod.ConvertToInt(row["scode"].ToString()).ToString();

            // A pairing with no row in the office-storehouse link table means the storehouse is
            // not assigned to that office.
            if (GVar.Db.GetRowCount("office_x_storehouse", strCond) <= 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region 엑셀 가져오기 메소드

        /// <summary>
        /// 엑셀 자료를 가져옵니다.
        /// </summary>
        /// <returns></returns>
        private bool DataImport()
        {
            int cnt = 0;
            // Holds one flag per kept row: true when a matching employee already exists. Index i
            // advances only for rows that stay, so the flags line up with m_dtImport after
            // removals.
            bool[] arrIsExist = new bool[m_dtImport.Rows.Count];
            int i = 0;
            bool isInt = false;

            // 가져오기 행들
            foreach (DataRow row in m_dtImport.Rows.Cast<DataRow>().ToList())
            {
                // 가져오기 행의 필드값이 이미 DB에 존재
                string strField = string.Empty;
                switch (cmbCompare.SelectedIndex)
                {
                    // 동일 코드 발견시
                    case 0:
                        strField = ((ComboBoxTag)cmbCode.Tag).field;
                        isInt = true;
                        break;
                    // 동일 성명 발견시
                    case 1:
                        strField = ((ComboBoxTag)cmbName.Tag).field;
                        isInt = false;
                        break;
                    // 동일 주민등록번호 발견 시
                    case 2:
                        strField = ((ComboBoxTag)cmbSsn.Tag).field;
                        isInt = false;
                        break;
                }

                string strSql = string.Empty;
                string strValue = row[strField].ToString();
                // Resident numbers are compared in encrypted form with GVar.CRYPT_KEY, the same
                // encryption UpdateDBdata applies before writing. For example, a plain number
                // typed in Excel is encrypted first and then looked up.
                if (cmbCompare.SelectedIndex == 2 && strValue != "") strValue = ZalneVia.Crypto.EncryptAES128(strValue, GVar.CRYPT_KEY);
                // Code is compared as a bare number. Name and resident number are quoted, with
                // single quotes doubled.
                if (isInt) strSql = string.Format("SELECT * FROM employees WHERE {0} = {1}", strField, row[strField]);
                else strSql = string.Format("SELECT * FROM employees WHERE {0} = '{1}'", strField, strValue.Replace("'", "''"));
                DataRow dbSample = GVar.Db.GetDataRow(strSql);

                // Assumes the row exists until the lookup returns null.
                arrIsExist[i] = true;
                if (dbSample == null)
                    arrIsExist[i] = false;
                else
                {
                    #region Admin 가져오기 제외 처리
                    // 가져오기 전 Admin이 지정되었다면 Continue 처리
                    if (dbSample["code"].ToString() == "1")
                    {
                        // Converts the count of rows counted so far into a zero-based grid index
                        // for AddLog. For example, from row 3 with cnt 0 it gives 2, logged as row
                        // 3.
                        this.AddLog(ImportErrorType.ETC, m_fromIndex + cnt - 1, null, "[가져오기 제외] ADMIN 계정은 추가 및 수정하실 수 없습니다.");
                        m_dtImport.Rows.Remove(row);
                        continue;
                    }
                    #endregion
                }

                // 중복된 자료이고 덮어씌우기 콤보박스가 [수정]일 때
                if (arrIsExist[i] && cmbOverwrite.SelectedIndex == 1)
                {
                    // 가져오기 시 KEY값은 제외시킨다.
                    row["code"] = dbSample["code"];

                    // 현재 행에 엑셀 자료에 따라 변동사항이 있는지 확인
                    bool isChanged = false;
                    if (row.RowState != DataRowState.Modified)
                    {
                        foreach (MjComboBox cmb in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
                        {
                            if (cmb.SelectedIndex != 0)
                            {
                                // 자료가 변했다면 현재 행 재조립
                                if (DbObject.TableBase.ChangedAssign(dbSample, ((ComboBoxTag)cmb.Tag).field, row[((ComboBoxTag)cmb.Tag).field].ToString()))
                                {
                                    isChanged = true;
                                }
                            }
                        }
                    }

                    if (isChanged)
                    {
                        // Replaces the whole import row with the merged record, so unmapped fields
                        // keep their current database values.
                        foreach (DataColumn col in row.Table.Columns)
                        {
                            DbObject.TableBase.ChangedAssign(row, col.ColumnName, dbSample[col.ColumnName]);
                        }
                    }
                    // DataRow.SetModified is allowed only on an Unchanged row, so AcceptChanges
                    // must come first. The row then enters UpdateRow marked as modified.
                    row.AcceptChanges();
                    row.SetModified();
                    cnt++;
                }

                // 기존에 없는 로우라면(DB에 저장된 적이 없는 로우 이므로 저장 진행)
                if (!arrIsExist[i])
                {
                    cnt++;
                }
                i++;
            }
            // 작업중 입력값 오류 발견
            if (!this.IsValidInput(arrIsExist)) return false;
            // DB에 가져오기 할 행을 업데이트 또는 추가
            if (!this.UpdateDBdata(arrIsExist)) return false;
            return true;
        }

        /// <summary>
        /// DB에 자료를 가져옵니다.
        /// </summary>
        /// <param name="isExist">DB에 저장된 자료 여부</param>
        /// <returns></returns>
        private bool UpdateDBdata(bool[] isExist)
        {
            int iCnt = 0;
            int arrBoolCnt = 0;
            foreach (DataRow row in m_dtImport.Rows)
            {
                // Builds the zero-based grid index for a write error from the count of rows
                // written so far. It is used only for the log entry.
                int rowIndex = m_fromIndex + iCnt - 1;
                // Non-empty resident numbers are encrypted just before writing, matching how
                // DataImport looked them up.
                if (row["ssn"].ToString() != null && row["ssn"].ToString() != "")
                {
                    row["ssn"] = ZalneVia.Crypto.EncryptAES128(row["ssn"].ToString(), GVar.CRYPT_KEY);
                }
                // 중복된 자료이고 덮어씌우기 콤보박스가 [수정]일 때
                if (isExist[arrBoolCnt] && cmbOverwrite.SelectedIndex == 1)
                {
                    // Stops at the first failed write. Rows already sent through
                    // InsertRow/UpdateRow before it are not touched again here.
                    if (!this.DbUpdate(row))
                    {
                        this.AddLog(ImportErrorType.DB_UPDATE, rowIndex);
                        return false;
                    }
                    iCnt++;
                }

                // 기존에 없는 로우라면(DB에 저장된 적이 없는 로우 이므로 저장 진행)
                if (!isExist[arrBoolCnt])
                {
                    if (!this.DbInsert(row))
                    {
                        this.AddLog(ImportErrorType.DB_INSERT, rowIndex);
                        return false;
                    }
                    iCnt++;
                }
                // Advances once per row, written or not, to stay aligned with the flags built in
                // DataImport.
                arrBoolCnt++;
            }
            // Reports only the rows actually updated or inserted.
            MsgBox.ShowInformation(String.Format("{0}행의 엑셀 데이터를 성공적으로 가져왔습니다.", iCnt), GMod.GetApplicationProductName());
            return true;
        }

        /// <summary>
        /// 작업중 입력값 오류 여부를 검사합니다.
        /// </summary>
        /// <param name="isExist">DB에 저장된 자료 여부</param>
        /// <returns></returns>
        private bool IsValidInput(bool[] isExist)
        {
            int i = 0;
            string msg = null;
            string errName = null;
            MjComboBox cmb = null;
            var mode = SaveMode.NONE;

            foreach (DataRow row in m_dtImport.Rows)
            {
                // Existing rows being overwritten are validated in EDIT mode, and new rows in NONE
                // mode.
                if (isExist[i] && cmbOverwrite.SelectedIndex == 1)
                {
                    mode = SaveMode.EDIT;
                }
                else
                {
                    mode = SaveMode.NONE;
                }
                // Existing rows under overwrite index 0 are skipped, as they will not be written.
                if ((isExist[i] == false || cmbOverwrite.SelectedIndex != 0))
                {
                    if (!m_dbObject.IsValidInput(mode, row))
                    {
                        msg = m_dbObject.LastInvalidErrMessage;
                        errName = m_dbObject.LastInvalidErrField;
                        // The validator reports the failing column name. Matching it to a combo
                        // tag lets the log entry name the field.
                        if (errName != null && errName != "")
                        {
                            foreach (MjComboBox combobox in Modules.ControlsUtil.FindVisualChildren<MjComboBox>(fieldComboBoxes))
                            {
                                if (errName.ToString().Equals(((ComboBoxTag)combobox.Tag).field))
                                {
                                    cmb = combobox;
                                    break;
                                }
                            }
                        }
                        // i counts import rows from 0, not grid rows. The first invalid row ends
                        // the check.
                        this.AddLog(ImportErrorType.DATA, i, cmb, msg);
                        return false;
                    }
                }
                i++;
            }
            return true;
        }

        private bool DbInsert(DataRow _row)
        {
            // 작성자, 수정자 넣기
            DbObject.TableBase.ChangedAssign(_row, "data_creator", GVar.LoginUser.UserCode);
            DbObject.TableBase.ChangedAssign(_row, "data_updater", GVar.LoginUser.UserCode);
            // 사업장 코드 없을 때 로그인한 사용자의 사업장 코드를 넣어준다.
            if (_row["ocode"].ToString() == "" || _row["ocode"].ToString() == null)
            {
                DbObject.TableBase.ChangedAssign(_row, "ocode", GVar.LoginUser.OfficeCode);
            }
            if (!m_dbObject.InsertRow(_row)) return false;

            return true;
        }

        private bool DbUpdate(DataRow _row)
        {
            // Updates only stamp the updater; the original creator stays as loaded from the
            // database.
            DbObject.TableBase.ChangedAssign(_row, "data_updater", GVar.LoginUser.UserCode);
            return m_dbObject.UpdateRow(_row);
        }
        #endregion

        #endregion

        #endregion

    }
}
