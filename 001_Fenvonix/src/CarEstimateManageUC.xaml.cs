/*
 * Runs a tab for vehicle repair estimates kept as one master row (car_estimate_m), detail repair
 * lines (car_estimate_d) and parts per line (car_estimate_w). RefreshDataTable loads a slip
 * through ClearScreen, LoadMaster, RefreshMaster and RefreshSheet, and focusing a detail line
 * reloads its parts through RefreshSheet_Raw. Edits are saved as they happen: master controls
 * write one field at a time through UpdateMasterField, and the grid CellValueChanged handlers
 * insert or update rows, with the first entered line of a new slip inserting the master through
 * InsertMaster. MasterIndex of -1 marks a slip not yet saved, and m_isRefreshMaster stops the save
 * handlers while RefreshMaster fills controls from data. Printing reads report tables with SQL and
 * shows a DevExpress preview while the Windows default printer is switched for a time.
 */
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using DevExpress.Utils;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using System.Drawing.Printing;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using Fenvonix.Modules;
using System.Printing;
using DevExpress.Xpf.Printing;
using Fenvonix.BaseClasses.Report;
using System.Windows;
using System.Windows.Input;
using MjWpfForms;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class CarEstimateManageUC : MdiChildCommon
    {
        #region MEMBER_VARS
        /// <summary>
        /// Table names that LoadMaster, RefreshSheet and RefreshSheet_Raw put into their SQL; they
        /// are readonly and set once in the constructor.
        /// </summary>
        private readonly string MST_TABLE_NAME;
        private readonly string DET_TABLE_NAME;
        private readonly string RAW_TABLE_NAME;

        /// <summary>
        /// Table-access helpers for the master, detail and parts tables; this screen uses them for
        /// new rows, validation (IsValidInput with LastInvalidErrMessage), insert, update, delete
        /// and the key column names KeyField2 and KeyField3.
        /// </summary>
        private CarEstimateMstTable m_dbMst;
        private CarEstimateDetTable m_dbDet;
        private CarEstimateRawTable m_dbRaw;
        /// <summary>
        /// Master table reloaded by LoadMaster for one midx; m_dtRowMst points at its row and is
        /// the row every master field save writes from.
        /// </summary>
        private DataTable m_dtTableMst;
        /// <summary>
        /// Detail lines bound to dataGrid1, ordered by seq with seq as primary key; RefreshSheet
        /// appends a blank entry row at the end, so Rows.Count &lt;= 1 means a slip with no saved
        /// lines.
        /// </summary>
        private DataTable m_dtTableDet;
        /// <summary>
        /// Parts of the detail line in m_dtRowDet, bound to dataGrid2 and keyed by wseq; cleared
        /// whenever a new slip starts or the focused line changes.
        /// </summary>
        private DataTable m_dtTableRaw;
        /// <summary>
        /// Rows picked in the last fix-preset and product find windows; the Validate handlers fill
        /// them and the CellValueChanged handlers read them afterwards to save every picked row
        /// beyond the first.
        /// </summary>
        private DataTable m_fixFindedTable;
        private DataTable m_prodFindedTable;              //추가정보
        /// <summary>
        /// m_dtRowDet is the detail row focused in dataGrid1 and decides which parts
        /// RefreshSheet_Raw loads and which seq AddNewRow_Raw gives new parts rows; m_dtRowCust is
        /// the customer and car row from RefreshCustomerInfo, null until a car is chosen.
        /// </summary>
        private DataRow m_dtRowMst;
        private DataRow m_dtRowDet;
        private DataRow m_dtRowCust;

        /// <summary>
        /// Per-user settings for this form; its ID also names both grid layouts and is the key for
        /// the INPUT and DEL permission checks made against m_cfgForm.GetID().
        /// </summary>
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid1;
        private IConfigManager m_cfgGrid2;

        /// <summary>
        /// True while m_dtRowMst is an unsaved row from NewMaster; CheckEditable then asks for
        /// INPUT permission instead of EDIT or DEL.
        /// </summary>
        private bool m_isNewMaster;
        /// <summary>
        /// Set only inside RefreshMaster, so date, checkbox and text handlers do not save values
        /// that came from the database.
        /// </summary>
        private bool m_isRefreshMaster;
        /// <summary>
        /// Set when the user may not input; CheckEditable then refuses every change and both
        /// insert-row buttons refuse to add rows.
        /// </summary>
        private bool m_isReadOnlyAuth;
        /// <summary>
        /// Let a CellValueChanged handler go on even when old and new values are equal; each
        /// handler clears its own flag once it has read it.
        /// </summary>
        private bool m_bForceCellValueChanged_M;
        private bool m_bForceCellValueChanged_D;

        /// <summary>
        /// Customer code of the chosen car, taken from the customer row or the master;
        /// AssignMasterData writes it to ccode when the master is inserted.
        /// </summary>
        private int m_ccode = -1;

        /// <summary>
        /// midx of the slip on screen, or -1 while the slip is not saved; ClearScreen and NewMaster
        /// reset it, and InsertMaster sets it from the inserted row.
        /// </summary>
        public int MasterIndex { get; private set; }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Opens the tab on a new, empty slip.
        /// </summary>
        public CarEstimateManageUC()
            : this(-1)
        {
            // nothing
        }
        /// <summary>
        /// Only builds helpers and settings; no data is read until Window_Loaded, which loads the
        /// slip given by _masterIndex.
        /// </summary>
        public CarEstimateManageUC(int _masterIndex)
        {
            InitializeComponent();

            // 전표번호
            MasterIndex = _masterIndex;

            MST_TABLE_NAME = "car_estimate_m";
            DET_TABLE_NAME = "car_estimate_d";
            RAW_TABLE_NAME = "car_estimate_w";

            //테이블 초기화
            m_dbMst = new CarEstimateMstTable(GVar.Db);
            m_dbDet = new CarEstimateDetTable(GVar.Db);
            m_dbRaw = new CarEstimateRawTable(GVar.Db);

            // 폼 & 그리드 설정 초기화
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            // 그리드 설정 추출 및 초기화
            m_cfgGrid1 = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_1");
            // Grid setting IDs are the form ID with suffix _1 for dataGrid1 (lines) and _2 for
            // dataGrid2 (parts).
            m_cfgGrid2 = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_2");
        }

        #endregion

        #region FORM_EVENTS
        /// <summary>
        /// Setup runs in order: common form setup, controls, then data; if any step fails the tab
        /// closes at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtRemarks.MaxLength = 100;

            if (!LoadedCommon(m_cfgForm))
            {
                Close();
                return;
            }

            // 폼컨트롤 초기화
            if (!InitControls())
            {
                Close();
                return;
            }

            // 신규&되살림 아님
            if (!RefreshDataTable(MasterIndex))
            {
                Close();
                return;
            }
            // 두번 되살아오는 문제를 피하기 위해
            int masterIndex = MasterIndex;
            // With MasterIndex at -1, ClearScreen in the second load neither calls
            // DeleteEmptyMaster for the slip just loaded nor resets the index; RefreshDataTable
            // then sets MasterIndex back to masterIndex.
            MasterIndex = -1;
            if (!RefreshDataTable(masterIndex))
            {
                Close();
                return;
            }
        }

        // 폼 초기화
        private bool InitControls()
        {
            // Fills the office combo with no "all" entry and preselects the user's office;
            // btnFind_Click and AssignMasterData read SelectedValue from it as the office code.
            FillComboBoxUtil.Fill(
                cmbOfficeCategory,
                OfficesTable.GetFillComboBoxData(false, 0),
                FillComboBoxUtil.TopItemType.NONE, // 사업장은 전체가 없음
                GVar.LoginUser.OfficeCode);

            // 고객차량 찾기
            CustomerCarFindWindow.Params findParms = new CustomerCarFindWindow.Params("");
            // Lets the car search window add a new customer car, so a slip can be started for a
            // car not yet on file.
            findParms.IsAllowAddNew = true;
            this.fbCustomerCar.Parms = findParms;

            // 스프레드 설정
            InitSpread();

            return true;
        }

        // 스프레드 설정
        private void InitSpread()
        {
            // Grid columns and combo sources are set before any data is bound, since RefreshSheet
            // and RefreshSheet_Raw bind tables to these grids.
            InitSpread_Det();
            InitSpread_Raw();
        }
        /// <summary>
        /// Sets up the lines grid: saved layout, employee names for the creator and updater
        /// columns, tax-type codes, and decimal places for the money columns from the database
        /// options.
        /// </summary>
        private void InitSpread_Det()
        {
            //---------------------
            dataGrid1.SetMjStyle(m_cfgGrid1, this);
            //---------------------

            // 전표 상세입력 라운지
            // 콤보박스 값 할당
            //--------------------------------------------
            // 데이터 입력자
            //--------------------------------------------
            cmbColDataCreator1.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater1.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // 과세구분
            cmbColTaxType_M.ItemsSource = GMod.GetCodeDictionary(4);

            //--------------------------------------------
            // 수치타입 컬럼
            //--------------------------------------------
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            //--------------------------------------------
        }
        /// <summary>
        /// Same setup for the parts grid, plus part-state codes and the qty column, which takes
        /// OptQtyDecNum places.
        /// </summary>
        private void InitSpread_Raw()
        {
            //---------------------
            dataGrid2.SetMjStyle(m_cfgGrid2, this);

            //--------------------------------------------
            // 데이터 입력자
            //--------------------------------------------
            cmbColDataCreator2.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater2.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // 과세구분
            cmbColTaxType_D.ItemsSource = GMod.GetCodeDictionary(4);
            // 부품상태
            cmbColPState.ItemsSource = GMod.GetCodeDictionary(16);
            //--------------------------------------------
            // 수치타입 컬럼
            //--------------------------------------------
            dataGrid2.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, false, false, true);
            dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, false, true);
            dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true);
            //--------------------------------------------
        }

        /// <summary>
        /// Permissions are checked after the first render: without view rights the tab closes, and
        /// without input rights on the form ID the screen turns read-only and New and both Delete
        /// buttons are disabled.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 읽기 권한이 없으면 창을 닫는다
            if (!GVar.Auth.CheckAuth(
                this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true))
            {
                Close();
                return;
            }

            // 수정 권한이 없으면 읽기 전용으로 설정
            if (!GVar.Auth.CheckAuth(
                m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true))
            {
                m_isReadOnlyAuth = true;
                SetInputEnabled(false);

                btnNew.IsEnabled = false;
                btnDel.IsEnabled = false;
                btnDelAll.IsEnabled = false;
            }

            DoFirstFocus(); // 최초포커스 위치로 이동
        }

        // MDI탭 닫기 전
        private void Window_Closing(object sender, ItemCancelEventArgs e)
        {
            // A saved slip whose detail table holds only the blank entry row is deleted as the tab
            // closes, so a master with no lines is not left in the database.
            if (MasterIndex != -1 && m_dtTableDet.Rows.Count <= 1)
            {
                m_dbMst.DeleteEmptyMaster(MasterIndex);
            }

            ClosingCommon(m_cfgForm);

            // 그리드 배치 초기화
            dataGrid1.MjSaveLayout();
            dataGrid2.MjSaveLayout();
        }

        // MDI탭 활성화
        private void Window_MdiTabActivated(object sender, DockItemActivatedEventArgs ea)
        {
            BugFixGridFocus(dataGrid1, cmbOfficeCategory);
        }
        
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each function key clicks its toolbar button only when no modifier key is held;
            // e.Handled keeps the key from going on to the focused control.
            switch (e.Key)
            {
                case Key.F2: // 신규
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnNew);
                    e.Handled = true;
                    break;
                case Key.F3: // 조회
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnFind);
                    e.Handled = true;
                    break;
                case Key.F4: // 선택삭제
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnDel);
                    e.Handled = true;
                    break;
                case Key.F5: // 부품삭제
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnDel_Raw);
                    e.Handled = true;
                    break;
                case Key.F7: // 인쇄
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;
                case Key.F11: // 인쇄설정
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnPrintSettings);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // While either grid has a cell editor open, Escape is left to the grid, so it
                    // cancels the cell edit instead of closing the tab.
                    if (dataGrid1.View.ActiveEditor != null || dataGrid2.View.ActiveEditor != null)
                    {
                        break;
                    }
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                    {
                        break;
                    }
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }
        #endregion FORM_EVENTS

        #region BUTTON_EVENTS
        // 신규
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            DoNewSlip();
        }

        // 찾기
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // The find window gets the selected office code as a filter; only a result midx above
            // 0 loads a slip, so a cancelled search keeps the current screen.
            CarEstimateFindWindow window = new CarEstimateFindWindow();
            window.Owner = this.Owner;

            // 추가조건
            window.m_ocode = int.Parse(cmbOfficeCategory.SelectedValue.ToString());

            if (window.ShowDialog() == true
                && window.ResultMasterIdx > 0)
            {
                RefreshDataTable(window.ResultMasterIdx);
            }
        }

        // 선택삭제
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // DEL permission on the form ID is checked here and again inside DeleteDetail.
            if (!GVar.Auth.CheckAuth(
                m_cfgForm.GetID(), AuthorityType.DEL, false, true, true))
            {
                return;
            }

            if (DeleteDetail(false) > 0)
            {
                FloatMsg.Show(
                    Properties.Resources.MSG_DEL_SUCC, this, false, 1000);

                if (!m_isNewMaster)
                {
                    // After lines are deleted from a saved slip, the master gets a new
                    // data_updated stamp; for an unsaved master there is nothing to stamp.
                    UpdateMasterField("data_updated");
                }
            }
        }

        // 행삽입
        private void btnRowInsert_Click(object sender, RoutedEventArgs e)
        {
            if (m_isReadOnlyAuth)
            {
                ZalneVia.MsgBox.ShowInformation("읽기전용 권한이므로 행삽입을 할 수 없습니다.");
                return;
            }

            // GetListIndexValidInsertRow returns the list index where a blank row may be inserted
            // above the focused row, or a negative value when not allowed; the new row is then
            // focused and its editor opened for typing.
            int listIndex = m_dbDet.GetListIndexValidInsertRow(
                m_dtTableDet, dataGrid1, tableView1.FocusedRowHandle);

            if (listIndex >= 0)
            {
                AddNewRow(listIndex);

                tableView1.FocusedRowHandle = dataGrid1.GetRowHandleByListIndex(listIndex);
                if (tableView1.ActiveEditor == null)
                {
                    tableView1.ShowEditor();
                }
            }
        }

        // 닫기
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // 전체삭제
        private void btnDelAll_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(
                m_cfgForm.GetID(), AuthorityType.DEL, false, true, true))
            {
                return;
            }

            // After deleting all lines the screen starts a new slip; ClearScreen in DoNewSlip then
            // deletes the master, because only the blank row is left.
            if (DeleteDetail(true) > 0)
            {
                FloatMsg.Show(
                    Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
                DoNewSlip();
            }
        }

        private void btnDel_Raw_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to do when no parts table exists yet or it is empty.
            if (m_dtTableRaw == null)
            {
                return;
            }
            if (m_dtTableRaw.Rows.Count == 0)
            {
                return;
            }

            if (DeleteDetail_Raw(false) > 0)
            {
                FloatMsg.Show(
                    Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
            }
        }
        /// <summary>
        /// Inserts a blank parts row above the focused part, in the same way btnRowInsert_Click
        /// does for lines; an empty parts table means no saved line is focused, so nothing is
        /// inserted.
        /// </summary>
        private void btnRowInserdt_Raw_Click(object sender, RoutedEventArgs e)
        {
            if (m_dtTableRaw == null)
            {
                return;
            }
            if (m_dtTableRaw.Rows.Count == 0)
            {
                return;
            }
            if (m_isReadOnlyAuth)
            {
                ZalneVia.MsgBox.ShowInformation("읽기전용 권한이므로 행삽입을 할 수 없습니다.");
                return;
            }

            int listIndex = m_dbRaw.GetListIndexValidInsertRow(
                m_dtTableRaw, dataGrid2, tableView2.FocusedRowHandle);

            if (listIndex >= 0)
            {
                AddNewRow_Raw(listIndex);

                tableView2.FocusedRowHandle = dataGrid2.GetRowHandleByListIndex(listIndex);
                if (tableView2.ActiveEditor == null)
                {
                    tableView2.ShowEditor();
                }
            }
        }
        #endregion // BUTTON_EVENTS

        #region ADDITIONAL EXECUTE FUNCTIONS
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // A saved slip whose detail table has only the blank entry row is not printed.
            if (MasterIndex != -1 && m_dtTableDet.Rows.Count <= 1)
            {
                System.Windows.MessageBox.Show("작업지시서를 먼저 작성하여 주십시오.", "확인");
                return;
            }

            // The local print server lists the installed print queues; zero queues means there is
            // no printer to send the estimate to.
            var printServer = new PrintServer();
            if (printServer.GetPrintQueues().Count() == 0)
            {
                System.Windows.MessageBox.Show("내 컴퓨터에 설치된 프린터를 찾을 수 없습니다.", "확인");
                return;
            }

            // The wait cursor covers the data query and report build; the preview is modal, so the
            // arrow returns only after it closes.
            this.Cursor = Cursors.Wait;

            // 견적서 출력
            PrintEstimateReport();

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The print options dialog works on this form's settings in estimate mode; its printer
        /// name and margin settings are read later by PrintEstimateReport.
        /// </summary>
        private void btnPrintSettings_Click(object sender, RoutedEventArgs e)
        {
            CarPrintOptionDialog dialog = new CarPrintOptionDialog(m_cfgForm, PrintDialogMode.ESTIMATE);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Returns the KeyField2 value of a lines-grid row as a string, or null for a negative row
        /// handle, which has no data row behind it.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return null;
            }

            return (dataGrid1.GetRow(_rowHandle)
                as DataRowView).Row[m_dbDet.KeyField2].ToString();
        }

        /// <summary>
        /// Saves one master column. For data_updated it first stamps the current time, and if
        /// ChangedAssign reports no change it returns true without saving. Other fields are already
        /// set in m_dtRowMst by the caller. IsValidUpdateMaster checks rights and stamps the
        /// updater, UpdateField writes the named field, and the updated-by labels are refreshed.
        /// Example: losing focus on txtTitle puts the new text in "title", then
        /// UpdateMasterField("title") validates and writes it.
        /// </summary>
        private bool UpdateMasterField(string _fieldName)
        {
            if (_fieldName == "data_updated")
            {
                if (!TableBase.ChangedAssign(
                    m_dtRowMst, "data_updated", DateTime.Now))
                {
                    return true;
                }
            }

            // False here tells callers to roll back; UpdateMasterCommonTextBox and the date
            // handler restore the control from the row's Original value.
            if (!IsValidUpdateMaster())
            {
                return false;
            }

            if (!m_dbMst.UpdateField(m_dtRowMst, _fieldName))
            {
                // 실패시 메시지는 DataBase 클래스에서 출력했음
                return false;
            }


            RefreshMaster_DataUpdated();

            return true;
        }

        // 마스터 데이터 추가/수정 전 검사, 셋팅
        private bool IsValidUpdateMaster()
        {
            // 입력권한 확인
            if (!CheckEditable(false))
            {
                return false;
            }

            // Records the current user as updater before validation, so the saved row carries who
            // changed it.
            TableBase.ChangedAssign(m_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(m_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            // Validation runs in EDIT mode, since this path only updates a master that already
            // exists.
            if (!m_dbMst.IsValidInput(SaveMode.EDIT, m_dtRowMst))
            {
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// New slips need INPUT permission; saved slips need DEL when deleting and EDIT otherwise,
        /// all checked against the class name. A read-only state refuses every change even when the
        /// specific right is present.
        /// </summary>
        private bool CheckEditable(bool _isDeleteAction)
        {
            if (m_isNewMaster)
            {
                // 신규전표면 쓰기권한 확인
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true, true))
                {
                    return false;
                }
            }
            else
            {
                // 수정삭제 권한 검사
                if (_isDeleteAction)
                {
                    // 삭제 권한 확인
                    if (!GVar.Auth.CheckAuth(this.GetType().Name,
                        AuthorityType.DEL, false, true, true))
                    {
                        return false;
                    }
                }
                else
                {
                    // 수정 권한 확인
                    if (!GVar.Auth.CheckAuth(this.GetType().Name,
                        AuthorityType.EDIT, false, true, true))
                    {
                        return false;
                    }
                }
            }

            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// MjTextBox가 LostKeyboardFocus 이벤트 발생했을 때 호출되어,
        /// 내부에서 Modified 변수를 체크해 새로 변경된 값일때만 수정되도록 한다.
        /// (최초입력 아닌 경우)
        /// </summary>
        private bool UpdateMasterCommonTextBox(MjTextBox _txtBox, string _field)
        {
            // Only saves for a saved slip, only when the text box reports a user edit, and never
            // while RefreshMaster fills controls; on an unsaved slip the text is picked up later
            // by AssignMasterData.
            if (MasterIndex != -1 && _txtBox.IsModified && !m_isRefreshMaster)
            {
                if (!TableBase.ChangedAssign(
                    m_dtRowMst, _field, _txtBox.Text))
                {
                    // 입력값이 변경되지 않아 성공임
                    return true;
                }

                if (!UpdateMasterField(_field))
                {
                    // On a failed save the box shows the Original value again; RejectChanges then
                    // undoes every pending change on the master row, not just this field.
                    _txtBox.Text = m_dtRowMst[_field, DataRowVersion.Original].ToString();
                    m_dtRowMst.RejectChanges();
                    return false;
                }

                // Clearing IsModified stops the next focus loss from saving the same text again.
                _txtBox.IsModified = false;
            }

            return true;
        }

        /// <summary>
        /// Only acts when the state changes, then turns master panel and grid editing on or off.
        /// </summary>
        private void SetReadOnlyAuth(bool _isReadOnly)
        {
            // 이미 설정이 같다면 적용할 필요가 없다.
            if (m_isReadOnlyAuth == _isReadOnly)
            {
                return;
            }

            m_isReadOnlyAuth = _isReadOnly;

            // 입력가능여부 설정
            SetInputEnabled(!_isReadOnly);
        }

        /// <summary>
        /// Focus starts on the car finder, since lines cannot be entered on a new slip until a car
        /// is chosen.
        /// </summary>
        private void DoFirstFocus()
        {
            fbCustomerCar.Focus();
        }

        /// <summary>
        /// Starts a new slip: ClearScreen (which may delete the previous empty master), NewMaster
        /// for defaults, RefreshMaster to show them, RefreshSheet to clear lines and add the blank
        /// row, then the parts are emptied because no saved line is focused.
        /// </summary>
        private bool DoNewSlip()
        {
            ClearScreen();

            NewMaster();

            if (!RefreshMaster(false))
            {
                return false;
            }
            if (!RefreshSheet())
            {
                return false;
            }

            if (m_dtTableRaw != null)
            {
                m_dtTableRaw.Clear();
            }

            DoFirstFocus();

            return true;
        }
       
        /// <summary>
        /// Loads slip _masterIndex, or a new slip for -1. For an existing slip, read-only is set
        /// from the EDIT right. ClearScreen resets MasterIndex to -1, so the index must be assigned
        /// after it and before LoadMaster, which queries by MasterIndex.
        /// </summary>
        public bool RefreshDataTable(int _masterIndex)
        {
            if (_masterIndex != -1)
            {
                // 수정권한 설정
                SetReadOnlyAuth(!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.EDIT, false, true));
            }

            ClearScreen();

            MasterIndex = _masterIndex;

            if (!LoadMaster())
            {
                return false;
            }

            if (!RefreshMaster(false))
            {
                return false;
            }

            if (!RefreshSheet())
            {
                return false;
            }

            return true;
        }

        // 마스터만 추출해서 저장
        private bool LoadMaster()
        {
            // Master query with the creator and updater names joined from employees under the
            // column names the labels read; midx comes from MasterIndex as an integer.
            var sb = new StringBuilder();

            sb.Append("select s.*");
            sb.Append(" , e1.name AS data_updater_name, e2.name AS data_creator_name ");

            sb.AppendFormat(" from {0} s", MST_TABLE_NAME);
            sb.Append(" left join employees e1 on s.data_updater=e1.code");
            sb.Append(" left join employees e2 on s.data_creator=e2.code");

            sb.AppendFormat(" where s.midx = {0}", MasterIndex);

            string sql = sb.ToString();

            // The previous table is disposed and m_dtRowMst dropped before the reload, so no code
            // keeps a row of the old table.
            if (m_dtTableMst != null)
            {
                m_dtRowMst = null;
                m_dtTableMst.Dispose();
            }
            m_dtTableMst = GVar.Db.GetDataTable(sql, true, false);

            if (m_dtTableMst == null)
            {
                return false;
            }

            // For -1 the loaded table only gives the columns; NewMaster clears it and builds a
            // default row.
            if (MasterIndex == -1)
            {
                NewMaster();
            }
            else
            {
                m_isNewMaster = false;

                // A missing slip shows its number and fails, so Window_Loaded or the caller stops
                // loading.
                if (m_dtTableMst.Rows.Count == 0)
                {
                    MessageBox.Show(
                        string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})", MasterIndex));
                    return false;
                }

                m_dtRowMst = m_dtTableMst.Rows[0];
            }

            return true;
        }

        // 신규 마스터 추가
        private void NewMaster()
        {
            // m_isNewMaster makes CheckEditable ask for INPUT permission until InsertMaster saves
            // this row.
            m_isNewMaster = true;

            if (MasterIndex != -1)
            {
                MasterIndex = -1;
            }

            m_dtTableMst.Clear();
            // Defaults for a new master: today's date, the user's office, VAT mode 1, zero km,
            // both checkboxes off, and the user as creator and updater. RefreshMaster shows
            // vattype 1 as cmbVattype.SelectedIndex 1.
            m_dtRowMst = m_dbMst.GetNewRow(m_dtTableMst);

            m_dtRowMst["estidate"] = DateTime.Today;               //날짜
           
            // 사업장
            m_dtRowMst["ocode"] = GVar.LoginUser.OfficeCode;

            m_dtRowMst["vattype"] = (sbyte)1;
            m_dtRowMst["km"] = 0;
            m_dtRowMst["check_insurance"] = 0;
            m_dtRowMst["check_normal"] = 0;

            // 등록자 사번
            m_dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_creator_name"] = GVar.LoginUser.UserName;
            // 최종수정자 사번
            m_dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_updater_name"] = GVar.LoginUser.UserName;

            // AcceptChanges makes these defaults the row's original values, so ChangedAssign and
            // the Original-version rollbacks compare against them.
            m_dtRowMst.AcceptChanges();
        }

        // 하단(명세)로드
        private bool RefreshSheet()
        {
            // For a new slip with an existing table the lines are just cleared and the table stays
            // bound. On the first load of a new slip m_dtTableDet is still null, so the query runs
            // with midx -1 to create and bind the table.
            if (MasterIndex == -1
                && m_dtTableDet != null)
            {
                m_dtTableDet.Clear();
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                sb.Clear();
                sb.Append("SELECT a.*");
                sb.AppendFormat(" FROM {0} AS a", DET_TABLE_NAME);
                sb.AppendFormat(" WHERE a.midx = {0}", MasterIndex);
                sb.Append(" ORDER BY a.seq");

                string sql = sb.ToString();

                if (m_dtTableDet != null)
                {
                    m_dtTableDet.Dispose();
                }
                m_dtTableDet = GVar.Db.GetDataTable(sql, true, false);
                if (m_dtTableDet == null)
                {
                    return false;
                }

                // seq is the primary key, so GVar.Db.DataRowDelete and the key lookups in the
                // delete paths can find rows by seq.
                GVar.Db.CreateTablePrimaryKey(
                    m_dtTableDet, new string[] { "seq" });

                dataGrid1.ItemsSource = m_dtTableDet;
            }

            // A blank entry row is appended in every case; after the grid moves to it, the fname
            // column gets focus for the first entry.
            AddNewRow();

            // 신규마지막 행이동하며 셀 선택
            tableView1.MoveLastRow();

            // 첫번째 내용입력칸에 포커싱
            dataGrid1.CurrentColumn = dataGrid1.Columns["fname"];
            dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

            return true;
        }

        // 하단(명세) - 투입자재(Raw) 로드
        private bool RefreshSheet_Raw(bool _bAddBomDataYn = true)
        {
            // Parts are cleared first, so a false return leaves an empty parts grid.
            if (m_dtTableRaw != null)
            {
                m_dtTableRaw.Clear();
            }

            if (m_dtRowDet == null)
            {
                return false;
            }
            // A focused line whose seq is 0 has no parts to load, and a blank or unsaved line is
            // not loaded either.
            if (GMod.ConvertToInt(m_dtRowDet["seq"].ToString()) == 0)
            {
                return false;
            }


            StringBuilder sb = new StringBuilder();

            sb.Clear();
            // The parts query joins product_m for the item and shelf codes shown in the grid,
            // filtered by slip and line and ordered by wseq, the parts key.
            sb.Append("SELECT a.*");
            sb.Append(" , p.code1 AS pcode1, p.code2 AS pcode2");
            sb.AppendFormat(" FROM ({0} AS a", RAW_TABLE_NAME);
            sb.Append(" INNER JOIN product_m AS p ON a.pcode = p.code)");
            sb.AppendFormat(" WHERE a.midx = {0}", MasterIndex);
            sb.AppendFormat(" AND a.seq = {0}", GMod.ConvertToInt(m_dtRowDet["seq"].ToString()));
            sb.Append(" ORDER BY a.wseq");

            string sql = sb.ToString();

            if (m_dtTableRaw != null)
            {
                m_dtTableRaw.Dispose();
            }
            m_dtTableRaw = GVar.Db.GetDataTable(sql, true, false);
            if (m_dtTableRaw == null)
            {
                return false;
            }

            GVar.Db.CreateTablePrimaryKey(
                m_dtTableRaw, new string[] { "wseq" });

            dataGrid2.ItemsSource = m_dtTableRaw;

            // The trailing blank parts row takes its seq from the focused line through
            // AddNewRow_Raw, and focus moves to its pname column for entry.
            if (m_dtRowDet["seq"].ToString() != "0")
            {
                AddNewRow_Raw();

                tableView2.MoveLastRow();

                // 첫번째 내용입력칸에 포커싱
                dataGrid2.CurrentColumn = dataGrid2.Columns["pname"];
                dataGrid2.SelectItem(dataGrid2.View.FocusedRowHandle);
            }

            return true;
        }

        // 마스터 에딧에 데이터 뿌림
        private bool RefreshMaster(bool _isInserted)
        {
            // The flag is set for the whole method and cleared in finally, so change handlers stay
            // quiet even when a control assignment throws.
            m_isRefreshMaster = true;

            try
            {
                // midx, creator and updater labels are filled for a saved slip or right after an
                // insert; after an insert the rest of the controls already hold what the user
                // entered, so the method stops there.
                if (_isInserted || MasterIndex > 0)
                {
                    // 전표번호
                    txtMidx.Text = m_dtRowMst["midx"].ToString();
                    txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}",
                        m_dtRowMst["data_created"]);
                    txtDataCreatorName.Text = m_dtRowMst["data_creator_name"].ToString();
                    txtDataCreator.Text = string.Format("({0})", m_dtRowMst["data_creator"]);
                    RefreshMaster_DataUpdated();

                    if (_isInserted)
                    {
                        // 삽입 후에는 고객정보를 조회할 필요가 없다.
                        // 다른 최신 정보를 갱신할 필요가 없다.
                        return true;
                    }
                }

                dtpEstidate.DateTime = Convert.ToDateTime(m_dtRowMst["estidate"]);

                // The customer is only queried when the master has a car code above 0 that differs
                // from the finder's code; when the finder already shows that car, the lookup is
                // skipped.
                if (m_dtRowMst["car_code"].ToString() != "")
                {
                    int readInt = (int)m_dtRowMst["car_code"];
                    if (readInt > 0 && readInt != fbCustomerCar.GetCodeToInt())
                    {
                        RefreshCustomerInfo(readInt);

                        fbCustomerCar.SetTextCode(readInt, m_dtRowCust["car_number"]);
                    }
                }

                // ccode and vattype are set after RefreshCustomerInfo, so on load the master's
                // values win over the customer's defaults.
                m_ccode = (int)m_dtRowMst["ccode"];
                cmbVattype.SelectedIndex = Convert.ToInt32(m_dtRowMst["vattype"]);
                txtTitle.Text = m_dtRowMst["title"].ToString();
                txtKm.Text = m_dtRowMst["km"].ToString();
                txtRemarks.Text = m_dtRowMst["remarks"].ToString();
                // The checkbox columns hold 0 or 1; any value but "0" shows as checked.
                chkCheck_insurance.IsChecked = m_dtRowMst["check_insurance"].ToString() != "0";
                chkCheck_normal.IsChecked = m_dtRowMst["check_normal"].ToString() != "0";

                return true;
            }
            catch (Exception ex)
            {
                // Any conversion error is reported through GMod.ExceptionCommon and turned into
                // false, which stops RefreshDataTable and DoNewSlip.
                GMod.ExceptionCommon(ex);
                return false;
            }
            finally
            {
                m_isRefreshMaster = false;
            }
        }

        /// <summary>
        /// One switch for the master panel and editing in both grids; buttons are handled apart by
        /// the caller.
        /// </summary>
        private void SetInputEnabled(bool _isEnabled)
        {
            panelMaster.IsEnabled = _isEnabled;
            tableView1.AllowEditing = _isEnabled;
            tableView2.AllowEditing = _isEnabled;
        }

        private void RefreshCustomerInfo(int _carCode)
        {
            // Old customer data is cleared first, so a car code of 0 or less leaves the name empty
            // and m_dtRowCust null.
            this.ClearCustomerInfo();

            if (_carCode <= 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            // Reads customer and car together by car code through customer_car.ccode; the first
            // row becomes m_dtRowCust.
            sb.Append("select c.code, c.cust_ocode, c.comp_name, c.comp_alias, c.telno, c.hpno, c.faxno, c.tradestop_yn, c.vattype, LEFT(c.memo, 1) AS `memo`");
            sb.Append(", c.biztype ");
            sb.Append(", c.addr_m, c.addr_d");
            sb.Append(", c.ocode, c.custshare");
            // 고객차량정보
            sb.Append(", cc.number AS car_number, cc.car_origin, cc.name as car_name, cc.code as car_code");
            sb.Append(" from customers c");
            sb.Append(" INNER JOIN customer_car cc ON c.code = cc.ccode");
            sb.AppendFormat(" where cc.code = {0}", _carCode);

            string sql = sb.ToString();
            DataTable dtTmp = GVar.Db.GetDataTable(sql, true, false);
            if (dtTmp == null)
            {
                return;
            }

            m_dtRowCust = dtTmp.Rows[0];

            // 고객코드
            m_ccode = (int)m_dtRowCust["code"];

            // 고객명
            txtName.Text = m_dtRowCust["comp_name"].ToString();

            // The customer's VAT mode replaces the combo's value; RefreshMaster sets it back from
            // the master afterwards, so this choice only lasts after a car change.
            cmbVattype.SelectedIndex = Convert.ToInt32(m_dtRowCust["vattype"]);
        }
        private void ClearCustomerInfo()
        {
            // 거래처정보
            m_dtRowCust = null;

            // 거래처명
            txtName.Text = string.Empty;
        }

        /// <summary>
        /// Shows the updated time as yyyy-MM-dd HH:mm:ss with the updater's name and code from
        /// m_dtRowMst.
        /// </summary>
        private void RefreshMaster_DataUpdated()
        {
            txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}",
                m_dtRowMst["data_updated"]);
            txtDataUpdaterName.Text = m_dtRowMst["data_updater_name"].ToString();
            txtDataUpdater.Text = string.Format("({0})", m_dtRowMst["data_updater"]);
        }

        private void ClearScreen()
        {
            // A saved slip left with only the blank line is deleted before the screen is cleared;
            // MasterIndex is then -1 for whatever loads next.
            if (MasterIndex != -1)
            {
                if (m_dtTableDet != null && m_dtTableDet.Rows.Count <= 1)
                {
                    m_dbMst.DeleteEmptyMaster(MasterIndex);
                }

                MasterIndex = -1;
            }

            // 전표번호
            txtMidx.Text = String.Empty;

            // 날짜 : 오늘 날짜
            dtpEstidate.ToDay();

            // 고객차량정보
            fbCustomerCar.ClearTextAndCode();
            // 거래처정보
            this.ClearCustomerInfo();

            cmbVattype.SelectedIndex = -1;
            txtTitle.Text = string.Empty;
            txtRemarks.Text = string.Empty;
            txtKm.Text = "0";

            // 데이터생성/수정자
            txtDataCreated.Text = "0000-00-00 00:00:00";
            txtDataCreatorName.Text = "미지정";
            txtDataCreator.Text = "(0)";

            txtDataUpdated.Text = "0000-00-00 00:00:00";
            txtDataUpdaterName.Text = "미지정";
            txtDataUpdater.Text = "(0)";

            // Tables are cleared, not disposed, so they stay bound to their grids and keep their
            // columns.
            if (m_dtTableMst != null)
            {
                if (m_dtRowMst != null)
                {
                    m_dtRowMst = null;
                }
                m_dtTableMst.Clear();
            }

            if (m_dtTableDet != null)
            {
                m_dtTableDet.Clear();
            }

            if (m_dtTableRaw != null)
            {
                m_dtTableRaw.Clear();
            }
        }

        /// <summary>
        /// Runs after the car finder closes. For a saved slip, the same car reloads the whole slip
        /// from the database, while a new car loads its customer and saves ccode and car_code on
        /// the master. For a new slip only the customer is shown; InsertMaster saves the car later.
        /// </summary>
        private void fbCustomerCar_AfterFind(object sender, bool succ)
        {
            if (!succ)
            {
                return;
            }

            // 고객차량이 변경되었는지 확인한다.
            bool carChanged = false;
            // No customer row yet counts as a change, so the first car chosen on a loaded slip is
            // saved.
            if (m_dtRowCust == null || (int)m_dtRowCust["car_code"] != fbCustomerCar.GetCodeToInt())
            {
                carChanged = true;
            }

            // 고객차량 코드
            int readInt = fbCustomerCar.GetCodeToInt();

            // 이미 작업지시서가 신규/되살림 되어있는 경우
            if (MasterIndex != -1)
            {
                // 고객차량이 변경안되었으면 재조회 후 최신 데이터 띄운다.
                if (!carChanged)
                {
                    RefreshDataTable(MasterIndex);
                    return;
                }

                RefreshCustomerInfo(readInt);
                TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);
                // When car_code already holds this car nothing is saved; otherwise
                // UpdateMasterField writes car_code.
                if (!TableBase.ChangedAssign(m_dtRowMst, "car_code", readInt))
                {
                    return;
                }

                UpdateMasterField("car_code");
            }
            // 신규로 작성하는 경우
            else if (MasterIndex == -1)
            {
                RefreshCustomerInfo(readInt);
            }
        }

        /// <summary>
        /// Saves the master of a new slip when its first line is entered: checks rights, copies the
        /// controls into m_dtRowMst, inserts, takes the new midx from the row and shows its labels.
        /// </summary>
        private bool InsertMaster()
        {
            if (!CheckEditable(false))
            {
                return false;
            }

            if (!AssignMasterData())
            {
                return false;
            }

            if (!m_dbMst.InsertRow(m_dtRowMst, false))
            {
                return false;
            }

            MasterIndex = (int)m_dtRowMst["midx"];
            RefreshMaster(true);
            // On a new slip the detail table has only the blank row, so Rows[0] is the line whose
            // entry started this insert; it gets the new midx before the detail insert.
            m_dtTableDet.Rows[0]["midx"] = MasterIndex;

            return true;
        }

        private bool AssignMasterData()
        {
            // 전표날짜
            TableBase.ChangedAssign(m_dtRowMst, "estidate", dtpEstidate.DateTime);

            // 사업장
            TableBase.ChangedAssign(m_dtRowMst, "ocode", cmbOfficeCategory.SelectedValue);

            // 거래처코드, 고객차량코드
            TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);
            // An empty car finder stores DBNull in car_code instead of a number.
            TableBase.ChangedAssign(m_dtRowMst, "car_code", string.IsNullOrEmpty(fbCustomerCar.Code) ? (object)DBNull.Value : fbCustomerCar.GetCodeToInt());

            // 과제구분
            TableBase.ChangedAssign(m_dtRowMst, "vattype", cmbVattype.SelectedIndex);

            TableBase.ChangedAssign(m_dtRowMst, "check_insurance", chkCheck_insurance.IsChecked == true ? 1 : 0);
            TableBase.ChangedAssign(m_dtRowMst, "check_normal", chkCheck_normal.IsChecked == true ? 1 : 0);

            // 제목(품목)
            TableBase.ChangedAssign(m_dtRowMst, "title", txtTitle.Text);
            TableBase.ChangedAssign(m_dtRowMst, "km", txtKm.Value);
            // 비고
            TableBase.ChangedAssign(m_dtRowMst, "remarks", txtRemarks.Text);

            // IsModified is cleared, so the focus-loss handlers do not save these values a second
            // time.
            txtKm.IsModified = false;
            txtTitle.IsModified = false;
            txtRemarks.IsModified = false;

            return true;
        }
        #endregion

        #region EVENT_HANDLERS
        /// <summary>
        /// Date changes are saved at once for a saved slip; an unsaved slip takes the date in
        /// AssignMasterData.
        /// </summary>
        private void dtpEstidate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (m_isRefreshMaster)
                return;

            if (MasterIndex != -1)
            {
                if (!TableBase.ChangedAssign(m_dtRowMst, "estidate", dtpEstidate.DateTime))
                    return;

                if (!UpdateMasterField("estidate"))
                {
                    // A failed date save restores the old editor value. m_isRefreshMaster is set
                    // around the reassignment so the handler does not save again.
                    m_isRefreshMaster = true;
                    dtpEstidate.EditValue = e.OldValue;
                    m_isRefreshMaster = false;
                    m_dtRowMst.RejectChanges();
                    return;
                }
            }
        }
        private void cmbVattype_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0
                || e.AddedItems.Count == 0) // 프로그램에서 바꿀 때 실행되는 듯
                return;

            // 신규 또는 리프래쉬로 바꾸는 경우가 아니고 행이 있는 경우
            if (MasterIndex == -1    // 신규
                || m_isRefreshMaster)
                return;

            int iCount = m_dtTableDet.Rows.Count;
            if (iCount == 0)
                return;

            // 공급가액, 부가세, 합계는 항상 테이블에 셋팅해 놓으므로 Checkbox 상태와 관련이 없다.

         }

        /// <summary>
        /// Clicking saves check_insurance as 1 or 0 on a saved slip; an unchanged value saves
        /// nothing.
        /// </summary>
        private void chkCheck_insurance_Click(object sender, RoutedEventArgs e)
        {
            if (MasterIndex != -1 &&
                m_isRefreshMaster == false)
            {
                int iValue = (chkCheck_insurance.IsChecked == true) ? 1 : 0;

                if (!TableBase.ChangedAssign(m_dtRowMst, "check_insurance", iValue))
                {
                    return;
                }
                UpdateMasterField("check_insurance");
            }
        }

        /// <summary>
        /// Same as the insurance checkbox for check_normal.
        /// </summary>
        private void chkCheck_normal_Click(object sender, RoutedEventArgs e)
        {
            if (MasterIndex != -1 &&
                m_isRefreshMaster == false)
            {
                int iValue = (chkCheck_normal.IsChecked == true) ? 1 : 0;

                if (!TableBase.ChangedAssign(m_dtRowMst, "check_normal", iValue))
                {
                    return;
                }
                UpdateMasterField("check_normal");
            }
        }

        /// <summary>
        /// Same save-or-restore pattern as UpdateMasterCommonTextBox, but it stores the numeric
        /// Value and restores km from the row's Original version on failure.
        /// </summary>
        private void txtKm_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (MasterIndex != -1 && txtKm.IsModified && !m_isRefreshMaster)
            {
                if (!TableBase.ChangedAssign(m_dtRowMst, "km", txtKm.Value))
                {
                    return;
                }

                if (!UpdateMasterField("km"))
                {
                    txtKm.Text = m_dtRowMst["km", DataRowVersion.Original].ToString();
                    m_dtRowMst.RejectChanges();
                    return;
                }

                txtKm.IsModified = false;
            }
        }
        private void txtTitle_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateMasterCommonTextBox(txtTitle, "title");
        }
        private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateMasterCommonTextBox(txtRemarks, "remarks");
        }

        #region DETAIL_EVENTS
        /// <summary>
        /// Deletes the selected lines, or all of them, and returns how many were deleted from the
        /// database. Only a saved slip with at least one real line qualifies. A selection made here
        /// is undone again if the delete stops.
        /// </summary>
        private int DeleteDetail(bool _isAllDelete)
        {
            if (!GVar.Auth.CheckAuth(
                m_cfgForm.GetID(), AuthorityType.DEL, false, true, true))
            {
                return 0;
            }

            if (MasterIndex == -1
                || m_dtTableDet.Rows.Count <= 1)
            {
                return 0;
            }

            bool selection = false;
            if (!_isAllDelete)
            {
                // 선택행이 없으면 현재행 선택
                if (dataGrid1.SelectedItems.Count == 0)
                {
                    dataGrid1.SelectItem(tableView1.FocusedRowHandle);
                    selection = true;
                }
            }
            else
            {
                // 전체선택
                dataGrid1.SelectAll();
                selection = true;
            }

            // 새로운 행 (선택되지 않도록 할 대상)

            int newRowHandle = dataGrid1.GetRowHandleByListIndex(
                m_dtTableDet.Rows.Count - 1);

            // A single selection on the blank row is refused. A single row with a negative key is
            // removed from the table only, since it is not in the database, and 0 is returned.
            if (dataGrid1.SelectedItems.Count == 1)
            {
                if (dataGrid1.GetSelectedRowHandles()[0] == newRowHandle)
                {
                    MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);

                    if (selection)
                    {
                        dataGrid1.UnselectAll();
                    }
                    return 0;
                }

                int key = (int)(dataGrid1.SelectedItems[0] as DataRowView)[m_dbDet.KeyField2];
                if (key < 0)
                {
                    // 저장되지 않은 행을 선택해서 삭제하려는 경우
                    GVar.Db.DataRowDelete(m_dtTableDet, key);
                    return 0;
                }
            }

            // "아직 저장되지 않은 행"은 선택되지 않도록 한다.
            dataGrid1.UnselectItem(newRowHandle);

            // 삭제확인 메시지
            string msgYn, caption;

            if (!_isAllDelete)
            {
                caption = "선택삭제";
                msgYn = string.Format("{0}({1}건 선택됨)",
                    Properties.Resources.MSG_DEL_YN, dataGrid1.SelectedItems.Count);
            }
            else
            {
                caption = "전체삭제";
                msgYn = string.Format("{0}",
                    Properties.Resources.MSG_DEL_ALL_YN);
            }

            if (MsgBox.ShowYesNo(msgYn, caption) == MessageBoxResult.No)
            {
                if (selection)
                {
                    dataGrid1.UnselectAll();
                }
                return 0;
            }

            // Keys are copied first, so the loop does not walk SelectedItems while rows leave the
            // bound table.
            string[] keys = new string[dataGrid1.SelectedItems.Count];

            int pos = 0;
            foreach (var view in dataGrid1.SelectedItems)
            {
                keys[pos++] = (view as DataRowView)[m_dbDet.KeyField2].ToString();
            }

            int deletedCount = 0;

            // Each line is deleted in the database and then in the table; the first failure stops
            // the loop. Example: three selected, the second fails, so 1 is returned and only the
            // first is gone.
            for (int n = 0; n < keys.Length; ++n)
            {
                if (!m_dbDet.DeleteRow(MasterIndex.ToString(),
                    keys[n]))
                {
                    return deletedCount;
                }
                ++deletedCount;

                // 데이터테이불에서 삭제
                GVar.Db.DataRowDelete(m_dtTableDet, keys[n]);
            }

            return deletedCount;
        }
        /// <summary>
        /// Same flow as DeleteDetail for the parts of the focused line, but each part is deleted by
        /// midx, line seq and wseq. With _isShowMsg false no confirmation is asked; a changed line
        /// name uses that to drop all its parts.
        /// </summary>
        private int DeleteDetail_Raw(bool _isAllDelete, bool _isShowMsg = true)
        {
            if (!GVar.Auth.CheckAuth(
                m_cfgForm.GetID(), AuthorityType.DEL, false, true, true))
            {
                return 0;
            }

            // Needs a saved slip, at least one real line and at least one real part besides the
            // blank parts row.
            if (MasterIndex == -1
                || m_dtTableDet.Rows.Count <= 1
                || m_dtTableRaw.Rows.Count <= 1)
            {
                return 0;
            }


            bool selection = false;
            if (!_isAllDelete)
            {
                // 선택행이 없으면 현재행 선택
                if (dataGrid2.SelectedItems.Count == 0)
                {
                    dataGrid2.SelectItem(tableView2.FocusedRowHandle);
                    selection = true;
                }
            }
            else
            {
                // 전체선택
                dataGrid2.SelectAll();
                selection = true;
            }

            // 새로운 행 (선택되지 않도록 할 대상)
            int newRowHandle = dataGrid2.GetRowHandleByListIndex(
                m_dtTableRaw.Rows.Count - 1);

            if (dataGrid2.SelectedItems.Count == 1)
            {
                if (dataGrid2.GetSelectedRowHandles()[0] == newRowHandle)
                {
                    MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);

                    if (selection)
                    {
                        dataGrid2.UnselectAll();
                    }
                    return 0;
                }

                int key = (int)(dataGrid2.SelectedItems[0] as DataRowView)[m_dbRaw.KeyField3];
                if (key < 0)
                {
                    // 저장되지 않은 행을 선택해서 삭제하려는 경우
                    GVar.Db.DataRowDelete(m_dtTableRaw, key);
                    return 0;
                }
            }

            // "아직 저장되지 않은 행"은 선택되지 않도록 한다.
            dataGrid2.UnselectItem(newRowHandle);

            // 삭제확인 메시지
            string msgYn, caption;

            if (!_isAllDelete)
            {
                caption = "선택삭제";
                msgYn = string.Format("{0}({1}건 선택됨)",
                    Properties.Resources.MSG_DEL_YN, dataGrid2.SelectedItems.Count);
            }
            else
            {
                caption = "전표삭제";
                msgYn = string.Format("{0}",
                    Properties.Resources.MSG_DEL_ALL_YN);
            }

            if (_isShowMsg && MsgBox.ShowYesNo(msgYn, caption) == MessageBoxResult.No)
            {
                if (selection)
                {
                    dataGrid2.UnselectAll();
                }
                return 0;
            }

            // wseq and seq are copied together, because a part's database key is the slip, its
            // line and its own number.
            string[] keys = new string[dataGrid2.SelectedItems.Count];
            string[] seqs = new string[dataGrid2.SelectedItems.Count];

            int pos = 0;
            foreach (var view in dataGrid2.SelectedItems)
            {
                keys[pos] = (view as DataRowView)[m_dbRaw.KeyField3].ToString();
                seqs[pos] = (view as DataRowView)[m_dbRaw.KeyField2].ToString();
                pos++;
            }

            int deletedCount = 0;

            for (int n = 0; n < keys.Length; ++n)
            {
                if (!m_dbRaw.DeleteRow(MasterIndex.ToString(),
                    seqs[n], keys[n]))
                {
                    return deletedCount;
                }
                ++deletedCount;

                // 데이터테이불에서 삭제
                GVar.Db.DataRowDelete(m_dtTableRaw, keys[n]);
            }

            return deletedCount;
        }
        #endregion

        #endregion

        #region MjDataGrid_TAB키처리

        #region PreviewKeyDown 이벤트.
        /// <summary>
        /// Enter on an open fname editor whose cell and editor are both empty sets the value to 1
        /// and back to empty, so the editor counts an edit although nothing was typed.
        /// </summary>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // 포커스가 텍스트 박스가 아니면 종료
            if (dataGrid1.View.ActiveEditor == null)
                return;

            string[] fields = { "fname" };
            if (!fields.Contains(dataGrid1.CurrentColumn.FieldName))
                return;

            string prev = string.Empty;
            string next = string.Empty;

            if (dataGrid1.GetFocusedValue() != null)
            {
                prev = dataGrid1.GetFocusedValue().ToString();
            }
            if (dataGrid1.View.ActiveEditor != null
                && dataGrid1.View.ActiveEditor.EditValue != null)
            {
                next = dataGrid1.View.ActiveEditor.EditValue.ToString();
            }

            if (prev == string.Empty && next == string.Empty)
            {
                // 빈 문자열을 리프레시시킨다.
                dataGrid1.View.ActiveEditor.EditValue = 1;
                dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        /// <summary>
        /// Same empty-value handling for the pname column of the parts grid.
        /// </summary>
        private void tableView2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // 포커스가 텍스트 박스가 아니면 종료
            if (dataGrid2.View.ActiveEditor == null)
                return;

            string[] fields = { "pname" };
            if (!fields.Contains(dataGrid2.CurrentColumn.FieldName))
                return;

            string prev = string.Empty;
            string next = string.Empty;

            if (dataGrid2.GetFocusedValue() != null)
            {
                prev = dataGrid2.GetFocusedValue().ToString();
            }
            if (dataGrid2.View.ActiveEditor != null
                && dataGrid2.View.ActiveEditor.EditValue != null)
            {
                next = dataGrid2.View.ActiveEditor.EditValue.ToString();
            }

            if (prev == string.Empty && next == string.Empty)
            {
                // 빈 문자열을 리프레시시킨다.
                dataGrid2.View.ActiveEditor.EditValue = 1;
                dataGrid2.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        #endregion

        #region CellValueChanged 이벤트
        /// <summary>
        /// Validating the line name opens the fix-preset search with the typed text. Multi-select
        /// is allowed only on the bottom blank row. The first pick fills the current row through
        /// the open editor, and the rest stay in m_fixFindedTable for tableView1_CellValueChanged
        /// to save. With no pick the editor closes, and if Enter was pressed the cell keeps focus.
        /// </summary>
        private void GridColumn1_Fname_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRowView dr = e.Row as DataRowView;
            // listindex 를 구하기 위함
            int listindex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // 가장 하단인지를 체크
            bool isNotBottom = listindex != m_dtTableDet.Rows.Count - 1;

            // 고정정비내역 찾기
            FixPresetFindWindow.Params fixFindParams = new FixPresetFindWindow.Params(
                e.Value == null ? string.Empty : e.Value.ToString());
            fixFindParams.IsAllowMultiSelect = !isNotBottom;
            fixFindParams.IsAllowProdAddNew = true;
            fixFindParams.Ocode = (int)m_dtRowMst["ocode"];
            fixFindParams.ParentName = m_cfgForm.GetID();
            fixFindParams.UseParentConfig = true;

            var find = new FixPresetTable.DataFind();

            m_fixFindedTable = TableBase.ShowMuitiFindWindow(find, fixFindParams, Window.GetWindow(this));

            // 정비항목이 조회한 경우
            if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 0)
            {
                // 입력
                InputFix(listindex, m_fixFindedTable.Rows[0], true);
            }
            // 선택되지 않거나 or 오류가 있는 경우 수정한 텍스트를 원래대로 돌려놓는다.
            else
            {
                dataGrid1.View.HideEditor();
                if (dataGrid1.IsEnterKeyPressed)
                {
                    dataGrid1.StayCurrentCell(e);
                }
            }
        }
        /// <summary>
        /// Saves a changed line cell. A blank new row is inserted on its fname value, and every
        /// further pick from the find window is written to following rows and inserted in the same
        /// loop. A saved row is recalculated through UpdateDetail and updated.
        /// </summary>
        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // 변경된 값의 주소를 참조합니다.
            object newValue = e.Value;
            DataRow dr = (e.Row as DataRowView).Row;

            // DBNull is replaced by the column type's non-null default and written back, so later
            // casts such as (double) on money columns do not fail.
            if (newValue == DBNull.Value)
            {
                newValue = GVar.Db.GetDbNotNullValue(
                    m_dtTableDet.Columns[e.Column.FieldName].DataType);
                dr[e.Column.FieldName] = newValue;
            }

            // Equal values end here unless the force flag is set; the flag is cleared either way.
            if (e.OldValue == newValue || e.OldValue.Equals(newValue))
            {
                if (m_bForceCellValueChanged_M == false)
                {
                    return;
                }
            }
            m_bForceCellValueChanged_M = false;

            if (!CheckEditable(false))
            {
                RowRejectChanges_M(dr, e.RowHandle);
                return;
            }

            int listindex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // 신규로 추가된 행에 값이 추가되는 경우
            if (dr.RowState == DataRowState.Added)
            {
                if (!GVar.Auth.CheckAuth(
                    m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true))
                {
                    dr[e.Column.FieldName] = e.OldValue;
                    return;
                }

                // For a new row only the name column starts a save; other cells of the blank row
                // are kept in the row until then.
                if (e.Column.FieldName != "fname")
                {
                    return;
                }

                // 전표 미생성시 전표 생성을 유도한다.
                // 조회화면에서는 무조건 생성해서 들어온다.(전표번호가 없다)
                // 신규*되살리기는 detail 행이 1개 있기 때문에 따로 처리
                if (MasterIndex == -1)
                {
                    if (!InsertMaster())
                    {
                        dr.Delete();
                        AddNewRow();
                        return;
                    }
                }

                ProgressDialog dialog = null;
                // 전체를 추가하는 경우..
                if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 1)
                {
                    dialog = new ProgressDialog();
                    dialog.Show(this.Owner, "저장중...", m_fixFindedTable.Rows.Count);
                }

                int saveCount = 0;
                int validCount = 0;
                DataRow dtRow = dr;
                // Multi-pick example with three fixes on the bottom row: row N is inserted, its
                // parts reloaded, and a blank row appended because its seq is no longer 0. Row N+1
                // is then filled from fix 2 by InputFix and inserted, and the same for fix 3. When
                // validCount reaches 3 the loop ends with a blank row still at the bottom.
                while (true)
                {
                    // 검사
                    if (!m_dbDet.IsValidInput(SaveMode.ADDNEW, dtRow))
                    {
                        if (m_dbDet.LastInvalidErrMessage != string.Empty)
                            MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                        else
                            MessageBox.Show("알수없는 오류발생!");

                        dtRow[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // 삽입
                    if (!m_dbDet.InsertRow(dtRow, m_dtRowMst))
                    {
                        break;
                    }
                    ++saveCount;

                    // 가장 하단에 행을 추가하는 경우
                    if (listindex == m_dtTableDet.Rows.Count - 1)
                    {
                        // Raw Data은 BOM에 있는 데이터를 가져온다
                        this.RefreshSheet_Raw(true);

                        // 마지막에 추가(삽입)된 행이 신규(되살림)이 아니면
                        if (m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1]["seq"].ToString() != "0")
                        {
                            // 신규 행을 살림
                            AddNewRow();
                        }
                    }
                    else
                    {
                        if (validCount < m_fixFindedTable.Rows.Count - 1)
                        {
                            // 새로운 행 추가
                            AddNewRow(listindex + 1);
                        }

                        // Raw Data은 BOM에 있는 데이터를 가져온다
                        this.RefreshSheet_Raw(true);
                    }

                    validCount++;

                    // 끝났으면 다 된것
                    if (validCount >= m_fixFindedTable.Rows.Count)
                    {
                        break;
                    }

                    // 반복작업 준비
                    listindex++;

                    // 새로 생성된 행을 고정정비 내역으로 입력
                    dtRow = m_dtTableDet.Rows[listindex];

                    int rowHandleToInsert = dataGrid1.GetRowHandleByListIndex(listindex);

                    InputFix(listindex, m_fixFindedTable.Rows[validCount], false);

                    if (dialog != null)
                        dialog.Increase();
                }

                if (dialog != null)
                    dialog.Close();
            }
            // 내용에 수정이 이뤄지는 경우
            else
            {
                // 실렉트시켜야 삭제하지 않고도 수정을 할 수 있다
                if (dr.RowState == DataRowState.Unchanged && dr.HasVersion(DataRowVersion.Proposed))
                {
                    dr.EndEdit();
                }

                if (!UpdateDetail(dr, e.Column.FieldName, listindex))
                {
                    dr.RejectChanges();
                    return;
                }

                // Renaming a saved line drops all of its parts without asking and reloads the
                // empty parts grid.
                if ((e.Column.FieldName) == "fname" && e.OldValue.ToString() != e.Value.ToString())
                {
                    DeleteDetail_Raw(true, false);
                    RefreshSheet_Raw(true);
                }
            }
        }
        /// <summary>
        /// RejectChanges on an Added row removes it from the table, so a new blank row is inserted
        /// at the same place, or appended when it was the bottom row (-1), and the cursor moves on.
        /// </summary>
        private void RowRejectChanges_M(DataRow dtRow, int _rowHandle)
        {
            if (dtRow.RowState == DataRowState.Added)
            {
                // 현재 추가될 행
                int listIndex = dataGrid1.GetListIndexByRowHandle(_rowHandle);

                if (listIndex == m_dtTableDet.Rows.Count - 1)
                {
                    // 가장 하단행인 경우는 그대로 가림
                    listIndex = -1;
                }

                dtRow.RejectChanges();

                // 커밋이 어려우니깐 삭제했더라도 다시 행 추가
                AddNewRow(listIndex);

                tableView1.MoveNextRow(); // 빈행이 1줄많이 생성됨
            }
            else
            {
                dtRow.RejectChanges();
            }
        }

        /// <summary>
        /// Validating a part name opens the product search for the typed text with the car's
        /// customer, sale mode and office, so the prices in the results are customer sale prices.
        /// The first pick fills the current row through InputProduct_Raw, and further picks are
        /// saved by tableView2_CellValueChanged from m_prodFindedTable.
        /// </summary>
        private void GridColumn2_Pname_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRowView dr = e.Row as DataRowView;
            // listindex 를 구하기 위함
            int listindex = dataGrid2.GetListIndexByRowHandle(e.RowHandle);

            // 가장 하단인지를 체크
            bool isNotBottom = listindex != m_dtTableRaw.Rows.Count - 1;

            // 부품 찾기
            var findParms = new ProductFindWindow.Params(
                e.Value == null ? string.Empty : e.Value.ToString());
            findParms.IsAllowMultiSelect = !isNotBottom;
            findParms.IsAllowProdAddNew = true;

            findParms.Ccode = GMod.ConvertToInt(m_dtRowCust["code"]);
            findParms.BizMode = BizMode.SALE;
            findParms.Ocode = (int)m_dtRowMst["ocode"];

            var find = new ProductTable.DataFind();

            m_prodFindedTable = TableBase.ShowMuitiFindWindow(
                find, findParms, Window.GetWindow(this));

            // 작업부품내역을 조회한 경우
            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
            {
                // 입력
                if (!InputProduct_Raw(listindex, m_prodFindedTable.Rows[0], true))
                {
                    dataGrid2.View.HideEditor();
                    //숫자를 입력해도 여기 들어와야해서, 키입력이 Enter일 경우도 체크
                    if (dataGrid2.IsEnterKeyPressed)
                    {
                        dataGrid2.StayCurrentCell(e);
                    }
                }
            }
            // 선택되지 않거나 or 오류가 있는 경우 수정한 텍스트를 원래대로 돌려놓는다.
            else
            {
                dataGrid2.View.HideEditor();
                //숫자를 입력해도 여기 들어와야해서, 키입력이 Enter일 경우도 체크
                if (dataGrid2.IsEnterKeyPressed)
                {
                    dataGrid2.StayCurrentCell(e);
                }
            }
        }
        /// <summary>
        /// Saves a changed part cell. A new row is inserted only from its pname value, and other
        /// cells are reset to their old value. Further picks are written into the last table row
        /// and inserted in turn. A saved row needs EDIT rights and is recalculated and updated
        /// through UpdateDetail_Raw.
        /// </summary>
        private void tableView2_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // 변경된 값의 주소를 참조합니다.
            object newValue = e.Value;
            DataRow dr = (e.Row as DataRowView).Row;

            // DBNull becomes the column type's non-null default, as in the lines grid.
            if (newValue == DBNull.Value)
            {
                newValue = GVar.Db.GetDbNotNullValue(
                    m_dtTableRaw.Columns[e.Column.FieldName].DataType);
                dr[e.Column.FieldName] = newValue;
            }

            if (e.OldValue == newValue || e.OldValue.Equals(newValue))
            {
                if (m_bForceCellValueChanged_D == false)
                {
                    return;
                }
            }
            m_bForceCellValueChanged_D = false;

            if (!CheckEditable(false))
            {
                RowRejectChanges_D(dr, e.RowHandle);
                return;
            }

            int listindex = dataGrid2.GetListIndexByRowHandle(e.RowHandle);

            // 신규로 추가된 행에 값이 추가되는 경우
            if (dr.RowState == DataRowState.Added)
            {
                if (!GVar.Auth.CheckAuth(
                    m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true))
                {
                    dr[e.Column.FieldName] = e.OldValue;
                    return;
                }
                if (e.Column.FieldName != "pname")
                {
                    dr[e.Column.FieldName] = e.OldValue;
                    return;
                }

                ProgressDialog dialog = null;
                // 전체를 추가하는 경우..
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 1)
                {
                    dialog = new ProgressDialog();
                    dialog.Show(this.Owner, "저장중...", m_prodFindedTable.Rows.Count);
                }

                int saveCount = 0;
                int validCount = 0;
                DataRow dtRow = dr;
                while (true)
                {
                    // 검사
                    if (!m_dbRaw.IsValidInput(SaveMode.ADDNEW, dtRow))
                    {
                        if (m_dbRaw.LastInvalidErrMessage != string.Empty)
                            MessageBox.Show(m_dbRaw.LastInvalidErrMessage);
                        else
                            MessageBox.Show("알수없는 오류발생!");

                        dtRow[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // 삽입
                    if (!m_dbRaw.InsertRow(dtRow, m_dtRowMst))
                    {
                        break;
                    }
                    ++saveCount;

                    // 가장 하단에 행을 추가하는 경우
                    if (listindex == m_dtTableRaw.Rows.Count - 1)
                    {
                        // 새로운 행 추가
                        AddNewRow_Raw();
                    }
                    else
                    {
                        if (validCount < m_prodFindedTable.Rows.Count - 1)
                        {
                            // 새로운 행 추가
                            AddNewRow_Raw(listindex + 1);
                        }
                    }

                    validCount++;

                    // 끝났으면 다 된것
                    if (validCount >= m_prodFindedTable.Rows.Count)
                    {
                        break;
                    }

                    // 반복작업 준비
                    listindex = m_dtTableRaw.Rows.Count - 1;

                    // 새로 생성된 행을 부품 내역으로 입력
                    dtRow = m_dtTableRaw.Rows[listindex];

                    int rowHandle = dataGrid2.GetRowHandleByListIndex(listindex);

                    InputProduct_Raw(listindex, m_prodFindedTable.Rows[validCount], false);

                    if (dialog != null)
                        dialog.Increase();
                }

                if (dialog != null)
                    dialog.Close();
            }
            // 내용에 수정이 이뤄지는 경우
            else
            {
                if (!GVar.Auth.CheckAuth(
                    m_cfgForm.GetID(), AuthorityType.EDIT, false, true, true))
                {
                    dr.RejectChanges();
                    return;
                }

                int pcode = (int)dr["pcode"];

                switch (e.Column.FieldName)
                {
                    case "price":
                        double price = (double)newValue;
                        break;
                    default:
                        break;
                }

                // 실렉트시켜야 삭제하지 않고도 수정을 할 수 있다
                if (dr.RowState == DataRowState.Unchanged && dr.HasVersion(DataRowVersion.Proposed))
                {
                    dr.EndEdit();
                }

                if (!UpdateDetail_Raw(dr, e.Column.FieldName, listindex))
                {
                    dr.RejectChanges();
                    return;
                }
            }
        }
        /// <summary>
        /// Parts rows are only rolled back; no replacement row is added.
        /// </summary>
        private void RowRejectChanges_D(DataRow dtRow, int _rowHandle)
        {
            dtRow.RejectChanges();
        }

        /// <summary>
        /// Recalculates the other money columns for the edited one, validates in EDIT mode and
        /// updates the row together with the master. data_updater is set to the current user before
        /// the save.
        /// </summary>
        private bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex)
        {
            if (!CheckEditable(false))
            {
                return false;
            }
             
            double oldTotAmt = (double)_dtRow["tot_amt", DataRowVersion.Original];

            // 수정자 : 로그인 사번을 반 강제적으로 넣어준다?
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            switch (_fieldName)
            {
                case "price":
                    CellValueChanged_Price(_dtRow, _fieldName);      //금액계산
                    break;
                case "sup_amt":        //공급가액수정
                    if (!CellValueChanged_Amount(_dtRow))
                    {
                        return false;
                    }
                    break;
                case "vat":            //부가세수정
                    if (!CellValueChanged_Vat(_dtRow))
                    {
                        return false;
                    }
                    break;
                case "dc":             //할인율수정
                    if (!CellValueChanged_DC(_dtRow))
                    {
                        return false;
                    }
                    break;
                // A tax-type change recalculates from price only when the old or new type is
                // NORMAL_TAX; between two other types the amounts stay as they are.
                case "tax_type":
                    sbyte oldValue = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                    TaxType newTaxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                    bool canCalc = false;
                    if (oldValue == (sbyte)TaxType.NORMAL_TAX) // 원래 세금일때만 계산
                    {
                        canCalc = true;
                    }
                    else if (newTaxType == TaxType.NORMAL_TAX)
                    {
                        canCalc = true;
                    }
                    if (canCalc)
                    {
                        CellValueChanged_Price(_dtRow, _fieldName);
                    }
                    break;
                default:
                    break;
            }

            if (!m_dbDet.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (m_dbDet.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                else
                    MessageBox.Show("알수없는 오류발생!");
                return false;
            }
            if (!m_dbDet.UpdateRow(_dtRow, m_dtRowMst))
            {
                return false;
            }

            return true;
        }
        // 고정정비 찾기에서 선택한 내역을 행에 입력
        private bool InputFix(int _listindex, DataRow _fixFindedRow, bool _isActiveEditor)
        {
            // Writes a fix-preset pick into line _listindex: code, name, comment, tax type, price
            // and amounts, with discount 0. Amounts come from FnPrice.GetAmtVatTot using the price
            // rounded to OptAmtDecNum places away from zero, the preset's tax type and the slip's
            // VAT mode (cmbVattype index). A price of 0 leaves all amounts at 0.
            DataRow dtRow = m_dtTableDet.Rows[_listindex];

            int key = (int)dtRow[m_dbDet.KeyField2];
            int ocode = (int)m_dtRowMst["ocode"];      // 사업장
            int ccode = (int)m_dtRowMst["ccode"];      // 거래처
            int car_code = fbCustomerCar.GetCodeToInt();    // 고객차량

            int fcode = (int)_fixFindedRow["fcode"];       // 고정정비(항목) 코드
            double price = (double)_fixFindedRow["price"]; // 정비항목 가격
            double sup_amt = 0, vat = 0, tot_amt = 0;      // 공급, 부가세, 합계 금액
            double dc = 0;                                 // 할인율
            TaxType taxType = 
                (TaxType)Convert.ToSByte(_fixFindedRow["tax_type"]); // 세금 타입(과세,비과세,영세)
            TaxCalculateType TaxCalc = 
                (TaxCalculateType)cmbVattype.SelectedIndex;          // 최종 계산할 세금 타입(과세,비과세,영세)

            // Rounding example: price 10.5 with 0 decimal places becomes 11 before tax is split
            // off.
            if (price != 0)
            {
                FnPrice.GetAmtVatTot( // 금액 계산(price)
                    Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                    taxType, TaxCalc, out sup_amt, out vat, out tot_amt);
            }

            dtRow["fcode"] = fcode;									// fixed code. pk중 1개
            // While the name editor is open the name goes through the editor, so the grid commits
            // it as the cell value and CellValueChanged fires for fname.
            if (_isActiveEditor)
            {
                dataGrid1.View.ActiveEditor.EditValue = _fixFindedRow["fname"];
            }
            else
            {
                dtRow["fname"] = _fixFindedRow["fname"];				// 정비항목
            }
            dtRow["comment"] = _fixFindedRow["fcomment"];			// 적요
            dtRow["tax_type"] = _fixFindedRow["tax_type"];			// 세금타입(tax_type)
            dtRow["price"] = price;									// 예약가격
            dtRow["sup_amt"] = sup_amt;								// 공급금액
            dtRow["vat"] = vat;										// 부가세
            dtRow["dc"] = dc;										// 할인율
            dtRow["tot_amt"] = tot_amt;								// 합계금액

            return true;
        }

        /// <summary>
        /// Recalculates a line from its price with quantity fixed at 1: supply amount = price
        /// rounded to OptAmtDecNum places, then VAT and total through FnPrice with the row's
        /// discount. A price of 0 sets supply, VAT, discount and total to 0.
        /// </summary>
        private bool CellValueChanged_Price(DataRow _dtRow, string _columnName)
        {
            #region 금액계산 : 단가 * 수량 = 공급가액

            double cal_SuppAmt = 0;
            double cal_Vat = 0;
            double cal_TotAmt = 0;
            double dc = 0;        //할인율
                                  //숫자로 바꾸기(변경된 금액)
            double price = (double)_dtRow["price"];     // 예약비용

            // 가격이 0일때는 취소된 행 이므로 계산 처리에서 제외
            if (price != 0)
            {
                double qty = 1;       // 수량 1로 처리

                // 할인율
                dc = (double)_dtRow["dc"];

                double sup_amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(sup_amt, taxType, tax_type, out cal_SuppAmt, out cal_Vat, out cal_TotAmt, dc);
            }
            _dtRow["sup_amt"] = cal_SuppAmt;
            _dtRow["vat"] = cal_Vat;
            _dtRow["dc"] = dc;
            _dtRow["tot_amt"] = cal_TotAmt;

            #endregion

            return true;
        }
        /// <summary>
        /// With no price the entered supply amount is the base: VAT and total are recomputed from
        /// it and the discount reset to 0. With a price the entered VAT is kept and total = supply
        /// + VAT, so supply 100 and VAT 10 give 110.
        /// </summary>
        private bool CellValueChanged_Amount(DataRow _dtRow)
        {
            double val_supp_amt = 0, val_vat = 0, val_tot_amt = 0, val_dc = 0;
            if ((double)_dtRow["price"] == 0) // 단가가 입력이 안된경우면 공급가액에서 계산합니다
            {
                // 과세세금코드
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                // 작성방법의 세금코드
                TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;

                FnPrice.GetAmtVatTot((
                    double)_dtRow["sup_amt"], taxType, tax_type, out val_supp_amt, out val_vat, out val_tot_amt);
                _dtRow["sup_amt"] = val_supp_amt;
                _dtRow["vat"] = val_vat;
                _dtRow["tot_amt"] = val_tot_amt;
                _dtRow["dc"] = val_dc;
            }
            // 단가가 있는 경우는 부가세에서만 계산합니다
            else
            {
                // 공급가액
                val_supp_amt = (double)_dtRow["sup_amt"];
                // 부가세
                val_vat = (double)_dtRow["vat"];
                // 합계
                val_tot_amt = val_supp_amt + val_vat;

                _dtRow["tot_amt"] = val_tot_amt;
            }

            return true;
        }
        /// <summary>
        /// Keeps the typed VAT and sets total = supply + VAT; supply 20000 and VAT 2000 give 22000.
        /// </summary>
        private bool CellValueChanged_Vat(DataRow _dtRow)
        {
            // 공급가액
            var val_supp_amt = (double)_dtRow["sup_amt"];
            // 부가세
            var val_vat = (double)_dtRow["vat"];
            // 합계
            var val_tot_amt = val_supp_amt + val_vat;

            _dtRow["tot_amt"] = val_tot_amt;

            return true;
        }
        /// <summary>
        /// Rebuilds supply, VAT and total from price at quantity 1 with the new discount.
        /// </summary>
        private bool CellValueChanged_DC(DataRow _dtRow)
        {
            // 과세세금코드
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            // 작성방법의 세금코드
            TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;

            double qty = 1;       // 수량 1로 처리
            double price = (double)_dtRow["price"];
            double dc = (double)_dtRow["dc"];
            double sup_amt, vat, tot_amt;
            FnPrice.GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                taxType, tax_type, out sup_amt, out vat, out tot_amt, dc);
            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot_amt;

            return true;
        }

        /// <summary>
        /// Parts version of UpdateDetail: qty and price share one recalculation, the same tax-type
        /// rule applies, and the row is updated with the master through m_dbRaw.UpdateRow.
        /// </summary>
        private bool UpdateDetail_Raw(DataRow _dtRow, string _fieldName, int _listindex)
        {
            if (!CheckEditable(false))
            {
                return false;
            }

            // 수정자 : 로그인 사번을 반 강제적으로 넣어준다?
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            switch (_fieldName)
            {
                case "qty":
                    CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);      //금액계산
                    break;
                case "price":
                    CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);      //금액계산
                    break;
                case "sup_amt":        //공급가액수정
                    if (!CellValueChanged_Raw_Amount(_dtRow))
                    {
                        return false;
                    }
                    break;
                case "vat":            //부가세수정
                    if (!CellValueChanged_Raw_Vat(_dtRow))
                    {
                        return false;
                    }
                    break;
                case "dc":             //할인율수정
                    if (!CellValueChanged_Raw_DC(_dtRow))
                    {
                        return false;
                    }
                    break;
                case "tax_type":
                    sbyte oldValue = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                    TaxType newTaxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);

                    bool canCalc = false;
                    if (oldValue == (sbyte)TaxType.NORMAL_TAX) // 원래 세금일때만 계산
                    {
                        canCalc = true;
                    }
                    else if (newTaxType == TaxType.NORMAL_TAX)
                    {
                        canCalc = true;
                    }
                    if (canCalc)
                    {
                        CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);
                    }
                    break;
                default:
                    break;
            }

            if (!m_dbRaw.UpdateRow(_dtRow, m_dtRowMst))
            {
                return false;
            }

            return true;
        }
        // 부품찾기 창에서 추가
        // 행 추가(삽입)
        private bool InputProduct_Raw(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor)
        {
            // Writes a product pick into parts row _listindex. A saved row (wseq above 0) keeps
            // its quantity, and a new row takes the quantity from the search result. The unit
            // price comes from FnPrice.GetCustPrice for the product, customer, sale mode, office
            // and slip date, falling back on the buy, sale and base prices given.
            DataRow dtRow = m_dtTableRaw.Rows[_listindex];

            double orgQty = (double)dtRow["qty"];
            bool isOrgRow = (int)dtRow[m_dbRaw.KeyField3] > 0;

            DateTime trandate = (DateTime)m_dtRowMst["estidate"];         // 전표날짜
            int ocode = (int)m_dtRowMst["ocode"];      // 사업장
            int ccode = (int)m_dtRowMst["ccode"];      // 거래처

            int pcode = (int)_prodFindedRow["code"];       // 부품코드
            double qty;

            if (isOrgRow)
            {
                qty = (double)dtRow["qty"];
            }
            else
            {
                qty = Convert.ToDouble(_prodFindedRow["qty"]);
            }

            // 최종 판매 단가 구하기
            // BizMode.SALE, ccode, ocode, trandate 는 부품단가를 조회할때 필요하다
            double unitPrice = 0;
            unitPrice = FnPrice.GetCustPrice(GVar.Db, pcode, ccode, BizMode.SALE, ocode, trandate, 0,
                (double)_prodFindedRow["buyprice"], (double)_prodFindedRow["saleprice"], (double)_prodFindedRow["baseprice"]);

            // 구한 최종 판매단가로 합계를 구합니다.
            double sup_amt = 0, vat = 0, tot_amt = 0;
            double dc = 0;
            TaxType taxType = 
                (TaxType)Convert.ToSByte(_prodFindedRow["tax_yn"]);  // 세금 타입(과세,비과세,영세)
            
            // 최종 계산할 세금 타입(과세,비과세,영세)
            TaxCalculateType TaxCalc = (TaxCalculateType)cmbVattype.SelectedIndex;
            // Supply amount is qty × unit price rounded to OptAmtDecNum places away from zero; qty
            // 2 at 1500.4 with 0 places gives 3001. A unit price of 0 leaves all amounts at 0.
            if (unitPrice != 0)
            {
                FnPrice.GetAmtVatTot(
                    Math.Round(qty * unitPrice, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                    taxType, TaxCalc, out sup_amt, out vat, out tot_amt);
            }

            if (_isActiveEditor)
            {
                dataGrid2.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            }
            else
            {
                dtRow["pname"] = _prodFindedRow["name"];
            }

            dtRow["pcode1"] = _prodFindedRow["code1"];   // 품목코드
            dtRow["pcode2"] = _prodFindedRow["code2"];   // SHELF코드
            dtRow["pnorm"] = _prodFindedRow["norm"];   // 규격
            dtRow["pcode"] = _prodFindedRow["code"];   // FK

            // 작업지시서 작성을 위해 접수한 자동차의 과세구분(Tax Type)이 영세에 해당하는 경우,
            // 접수하는 작업지시서의 작성을 위해 추가하는 부품의 과세구분(Tax Type)이 
            // 과세(Normal)에 해당하는 경우에 영세(Zero Tax)로 수정해서 추가 될수 있도록 수정
            if (TaxCalc == TaxCalculateType.ZERO_TAX && taxType == TaxType.NORMAL_TAX)
            {
                dtRow["tax_type"] = TaxType.ZERO_TAX;
            }
            else
            {
                dtRow["tax_type"] = _prodFindedRow["tax_yn"];
            }

            if (!isOrgRow) // 기존로우는 기존수량 유지
            {
                dtRow["qty"] = qty;
            }
            dtRow["price"] = unitPrice;
            dtRow["sup_amt"] = sup_amt;				// 공급금액
            dtRow["vat"] = vat;										// 부가세
            dtRow["dc"] = dc;										// 할인율
            dtRow["tot_amt"] = tot_amt;								// 합계금액

            return true;
        }

        /// <summary>
        /// Supply amount = qty × price rounded to OptAmtDecNum places, then VAT and total through
        /// FnPrice with the row's discount and tax type. A price of 0 sets every amount and the
        /// discount to 0.
        /// </summary>
        private bool CellValueChanged_Raw_QtyOrPrice(DataRow _dtRow, string _columnName)
        {
            #region 금액계산 : 단가 * 수량 = 공급가액

            double cal_SupAmt = 0;
            double cal_Vat = 0;
            double cal_TotAmt = 0;
            double dc = 0;        //할인율

            //숫자로 바꾸기(변경된 수량)
            if ((double)_dtRow["price"] != 0)
            {
                double qty = (double)_dtRow["qty"];
                double price = (double)_dtRow["price"];
                dc = (double)_dtRow["dc"];
                double sup_amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(sup_amt, taxType, tax_type, out cal_SupAmt, out cal_Vat, out cal_TotAmt, dc);
            }
            _dtRow["sup_amt"] = cal_SupAmt;
            _dtRow["vat"] = cal_Vat;
            _dtRow["dc"] = dc;
            _dtRow["tot_amt"] = cal_TotAmt;

            #endregion

            return true;
        }
        /// <summary>
        /// Parts version of CellValueChanged_Amount: with no price the VAT and total come from the
        /// entered supply amount and the discount resets to 0; otherwise total = supply + VAT.
        /// </summary>
        private bool CellValueChanged_Raw_Amount(DataRow _dtRow)
        {
            double val_supp_amt = 0, val_vat = 0, val_tot_amt = 0, val_dc = 0;
            if ((double)_dtRow["price"] == 0) // 단가가 입력이 안된경우면 공급가액에서 계산합니다
            {
                // 과세세금코드
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                // 작성방법의 세금코드
                TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;

                FnPrice.GetAmtVatTot((
                    double)_dtRow["sup_amt"], taxType, tax_type, out val_supp_amt, out val_vat, out val_tot_amt);
                _dtRow["sup_amt"] = val_supp_amt;
                _dtRow["vat"] = val_vat;
                _dtRow["tot_amt"] = val_tot_amt;
                _dtRow["dc"] = val_dc;
            }
            // 단가가 있는 경우는 부가세에서만 계산합니다
            else
            {
                // 공급가액
                val_supp_amt = (double)_dtRow["sup_amt"];
                // 부가세
                val_vat = (double)_dtRow["vat"];
                // 합계
                val_tot_amt = val_supp_amt + val_vat;

                _dtRow["tot_amt"] = val_tot_amt;
            }

            return true;
        }
        /// <summary>
        /// total = supply + VAT, keeping the entered VAT.
        /// </summary>
        private bool CellValueChanged_Raw_Vat(DataRow _dtRow)
        {
            // 공급가액
            var val_supp_amt = (double)_dtRow["sup_amt"];
            // 부가세
            var val_vat = (double)_dtRow["vat"];
            // 합계
            var val_tot_amt = val_supp_amt + val_vat;

            _dtRow["tot_amt"] = val_tot_amt;

            return true;
        }
        /// <summary>
        /// Rebuilds supply, VAT and total from qty × price with the new discount.
        /// </summary>
        private bool CellValueChanged_Raw_DC(DataRow _dtRow)
        {
            // 과세세금코드
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            // 작성방법의 세금코드
            TaxCalculateType tax_type = (TaxCalculateType)cmbVattype.SelectedIndex;

            double qty = (double)_dtRow["qty"];
            double price = (double)_dtRow["price"];
            double dc = (double)_dtRow["dc"];
            double sup_amt, vat, tot_amt;
            FnPrice.GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                taxType, tax_type, out sup_amt, out vat, out tot_amt, dc);
            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot_amt;

            return true;
        }
        #endregion

        #region AddNewRow
        /// <summary>
        /// Adds a blank line at _insertPos, or at the end for -1, stamped with the current
        /// MasterIndex (-1 on a new slip, set later by InsertMaster) and the current user as
        /// creator and updater.
        /// </summary>
        private DataRow AddNewRow(int _insertPos = -1)
        {
            DataRow newRow = m_dbDet.GetNewRow(m_dtTableDet, _insertPos);
            newRow["midx"] = MasterIndex;

            // 등록자 사번
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            // 최종수정자 사번
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            return newRow;
        }

        /// <summary>
        /// Adds a blank parts row at _insertPos, or at the end for -1, under the seq of _nRow or of
        /// the line focused in dataGrid1. It returns null when no line is focused. New rows start
        /// with qty 0 and pstate 1.
        /// </summary>
        private DataRow AddNewRow_Raw(int _insertPos = -1, DataRow _nRow = null)
        {
            DataRow rowDet = null;

            if (_nRow == null)
            {
                int rowHanleFocus = dataGrid1.View.FocusedRowHandle;
                if (rowHanleFocus < 0)
                {
                    return null;
                }
                rowDet = (dataGrid1.GetRow(rowHanleFocus)
                as DataRowView).Row;
            }
            else
            {
                rowDet = _nRow;
            }

            DataRow newRow = m_dbRaw.GetNewRow_Key3(m_dtTableRaw, _insertPos);
            newRow["midx"] = MasterIndex;
            newRow["seq"] = rowDet["seq"];
            newRow["qty"] = 0;
            newRow["pstate"] = 1;

            // 등록자 사번
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            // 최종수정자 사번
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            return newRow;
        }
        #endregion


        #region 현재 포커스 있는 셀의 좌우 이벤트

        /// <summary>
        /// After an Enter key move, a column that cannot be edited is skipped by moving to the next
        /// cell; moves by mouse or Tab are left as they are.
        /// </summary>
        private void dataGrid1_CurrentColumnChanged(object sender,
           CurrentColumnChangedEventArgs e)
        {

            // 초기화되지 않은 상태
            if (!this.IsInitialized)
                return;

            var column = e.NewColumn;

            // 엔터키로 작동되지 않은 포커스 변경은 무시한다
            if (!Keyboard.IsKeyDown(Key.Return)
                && !dataGrid1.IsEnterKeyPressed)
            {
                return;
            }

            // 포커스 이동 가능한 컬럼이 아니면 다음 열로 이동한다.
            if (!IsTabStopColumn(column.FieldName))
            {
                tableView1.MoveNextCell();
            }
        }

        /// <summary>
        /// Same Enter-key skip for the parts grid.
        /// </summary>
        private void dataGrid2_CurrentColumnChanged(object sender,
           CurrentColumnChangedEventArgs e)
        {

            // 초기화되지 않은 상태
            if (!this.IsInitialized)
                return;

            var column = e.NewColumn;

            // 엔터키로 작동되지 않은 포커스 변경은 무시한다
            if (!Keyboard.IsKeyDown(Key.Return)
                && !dataGrid2.IsEnterKeyPressed)
            {
                return;
            }

            // 포커스 이동 가능한 컬럼이 아니면 다음 열로 이동한다.
            if (!IsTabStopColumn_Raw(column.FieldName))
            {
                tableView2.MoveNextCell();
            }
        }

        // 탭키를 눌러 셀을 움직일 수 있는 컬럼인지를 리턴한다.
        private bool IsTabStopColumn(string _fieldName)
        {
            // A column counts as a stop unless it is missing or its AllowEditing is explicitly
            // False; Default or True both count.
            bool tabStop = true;

            if (dataGrid1.Columns[_fieldName] == null)
            {
                return false;
            }

            if ((DefaultBoolean)dataGrid1.Columns[_fieldName].GetValue(
                GridColumn.AllowEditingProperty) == DefaultBoolean.False)
            {
                tabStop = false;
            }

            return tabStop;
        }
        /// <summary>
        /// Same check for the parts grid columns.
        /// </summary>
        private bool IsTabStopColumn_Raw(string _fieldName)
        {
            bool tabStop = true;

            if (dataGrid2.Columns[_fieldName] == null)
            {
                return false;
            }

            if ((DefaultBoolean)dataGrid2.Columns[_fieldName].GetValue(
                GridColumn.AllowEditingProperty) == DefaultBoolean.False)
            {
                tabStop = false;
            }

            return tabStop;
        }
        #endregion

        #region DEVEXPRESS CELLVALIDATION 실패시 ... 버튼을 리셋시키는 함수
        /// <summary>
        /// Handling is put on the dispatcher, so it runs after the button click itself has
        /// finished.
        /// </summary>
        private void ButtonEditSettings2_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(CellButtonClick2));
        }
        /// <summary>
        /// An empty editor is first set to 1, so clearing it is still a change. The editor is then
        /// closed and reopened on an empty value, so the next edit starts clean.
        /// </summary>
        private void CellButtonClick2()
        {
            // 포커스가 텍스트 박스가 아니면 종료
            if (dataGrid2.View.ActiveEditor == null)
                return;

            if (dataGrid2.View.ActiveEditor.EditValue.ToString() == string.Empty)
            {
                dataGrid2.View.ActiveEditor.EditValue = 1;
            }
            dataGrid2.View.ActiveEditor.EditValue = string.Empty;
            dataGrid2.View.CloseEditor();
            dataGrid2.View.ShowEditor();
        }
        #endregion

        #region 신규로 삽입시 또는 신규로 삽입되는 행에 대한 데이터표시
        /// <summary>
        /// When the lines grid gets focus with only the blank row and a car already chosen, its
        /// editor opens at once for the first entry.
        /// </summary>
        private void tableView1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_dtTableDet != null && m_dtTableDet.Rows.Count == 1
                && fbCustomerCar.Text != string.Empty
                && tableView1.ActiveEditor == null)
            {
                tableView1.ShowEditor(true);
            }
        }
        /// <summary>
        /// Blocks editing on a new slip until a car is chosen and sends focus to the car finder.
        /// VAT can only be typed when the VAT-mode index is not 3 and the line's tax type is
        /// NORMAL_TAX. The tax type can only be edited on lines whose fcode equals 1.
        /// </summary>
        private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            DataRowView row = e.Row as DataRowView;

            if (MasterIndex == -1
                && fbCustomerCar.Text == string.Empty)
            {
                FloatMsg.Show("고객차량을 먼저 등록하여 주십시오.", false, 1000);
                e.Cancel = true; // 편집창 없애
                fbCustomerCar.Focus(); // 고객차량 입력창으로.. 포커싱

                return;
            }

            if (e.Column == col1_vat)
            {
                bool isZero = false;
                // 과세형태가 영세이면
                if (cmbVattype.SelectedIndex == 3)
                {
                    isZero = true;
                }
                // 과세형태가 과세가 없으면
                else if (row["tax_type"] == DBNull.Value
                    || Convert.ToSByte(row["tax_type"]) != (sbyte)TaxType.NORMAL_TAX)
                {
                    isZero = true;
                }

                if (isZero)
                {
                    e.Cancel = true;
                    FloatMsg.Show("[면세]와 [영세]는 부가세 입력불가!", false, 1000);
                }
            }
            else if (e.Column == col1_tax_type)
            {
                // 수정되어선 안될 조건
                if (row["fcode"] == DBNull.Value
                    || (int)row["fcode"] != 1)
                {
                    e.Cancel = true;
                    FloatMsg.Show("임의정비만 과세구분 수정가능!", false, 1000);
                }
            }
        }

        /// <summary>
        /// Same VAT rule for parts; the tax type can only be edited on parts whose pcode equals 1.
        /// </summary>
        private void tableView2_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            DataRowView row = e.Row as DataRowView;

            if (e.Column == col2_vat)
            {
                bool isZero = false;
                // 과세형태가 영세이면
                if (cmbVattype.SelectedIndex == 3)
                {
                    isZero = true;
                }
                // 과세형태가 과세가 없으면
                else if (row["tax_type"] == DBNull.Value
                    || Convert.ToSByte(row["tax_type"]) != (sbyte)TaxType.NORMAL_TAX)
                {
                    isZero = true;
                }

                if (isZero)
                {
                    e.Cancel = true;
                    FloatMsg.Show("[면세]와 [영세]는 부가세 입력불가!", false, 1000);
                }
            }
            else if (e.Column == col2_tax_type)
            {
                // 수정되어선 안될 조건
                if (row["pcode"] == DBNull.Value
                    || (int)row["pcode"] != 1)
                {
                    e.Cancel = true;
                    FloatMsg.Show("임의부품만 과세구분 수정가능!", false, 1000);
                }
            }
        }
        #endregion

        /// <summary>
        /// Changes whose args carry no routed event are ignored. Otherwise the focused line becomes
        /// m_dtRowDet, or null with no item, and its parts are reloaded.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }

            DataRowView current = e.NewItem as DataRowView;

            if (current == null)
            {
                m_dtRowDet = null;
                return;
            }

            m_dtRowDet = current.Row;

            // 하단(투입부품) 다시 조회
            this.RefreshSheet_Raw(false);
        }
        #endregion

        /// <summary>
        /// Builds and previews the estimate. The printer is the default queue when per-drive
        /// printing is on, replaced by the Printer_Estimate setting when that is not empty. Margins
        /// come from settings and are clamped to 0 or more. When the chosen printer differs from
        /// the current default, the default is switched before the preview and restored in finally,
        /// even if the report throws.
        /// </summary>
        private void PrintEstimateReport()
        {
            // 인쇄할 프린터 이름 읽어오기
            string drivePrinterName = string.Empty;

            // 드라이브별 출력물 지정시
            if (GMod.DrivePrintYn())
            {
                drivePrinterName = new LocalPrintServer().DefaultPrintQueue.FullName;
            }
            if (Properties.Settings.Default.Printer_Estimate != "")
            {
                drivePrinterName = Properties.Settings.Default.Printer_Estimate;
            }

            // 출력용지 여백 조정
            int leftMargin = int.Parse(Settings.Default.Printer_Estimate_LeftMargin);
            int upMargin = int.Parse(Settings.Default.Printer_Estimate_UpMargin);
            if (upMargin < 0) { upMargin = 0; }
            if (leftMargin < 0) { leftMargin = 0; }

            // 인쇄데이터 조회
            DataTable dt_M = null;
            DataTable dt_D = null;
            EstimateReportData(MasterIndex, out dt_M, out dt_D);
            if (dt_M == null || dt_M.Rows.Count == 0)
            {
                MessageBox.Show("견적서 내역을 가져오지 못하였습니다.", "확인");
                return;
            }

            // 기본프린터 이름 백업
            string ReservePrinterName = new PrinterSettings().PrinterName;

            #region 견적서 미리보기 띄우기(단순 출력이 아닌)

            try
            {
                // Customer Report 생성
                DevExpress.XtraReports.UI.XtraReport report = new WorkEstimateReport(dt_M, dt_D);

                report.PrintingSystem.ContinuousPageNumbering = true;   // 연속페이지 인쇄

                report.PaperKind = PaperKind.A4;                        // 페이지 형태
                // The setting values are added to the report's own left and top margins; right and
                // bottom are set to 0.
                report.Margins = new Margins(                           // 페이지 마진
                    report.Margins.Left + leftMargin, 0,                // 좌측 마진만 수정
                    report.Margins.Top + upMargin, 0);

                report.CreateDocument();

                if (ReservePrinterName != drivePrinterName)
                {
                    // 기본프린터 변경
                    GMod.SetDefaultPrinter(drivePrinterName);
                }

                // 프린트프리뷰 생성
                var documentPreviewWindow = new DocumentPreviewWindow()
                {
                    Owner = Window.GetWindow(this),
                    WindowState = WindowState.Maximized,
                };

                // The preview hides open, save, document map and send, so the estimate can only be
                // viewed or printed from here.
                var xtraReportPreviewModel = new MjXtraReportPreviewModel(report, documentPreviewWindow);
                xtraReportPreviewModel.IsOpenButtonVisible = false;
                xtraReportPreviewModel.IsSaveButtonVisible = false;
                xtraReportPreviewModel.IsDocumentMapVisible = false;
                xtraReportPreviewModel.IsSendVisible = false;
                documentPreviewWindow.Model = xtraReportPreviewModel;

                // 다이알로그 형식 띄우기
                documentPreviewWindow.ShowDialog();
            }
            finally
            {
                // 기본프린터 변경
                if (ReservePrinterName != drivePrinterName)
                {
                    GMod.SetDefaultPrinter(ReservePrinterName);
                }
            }
            #endregion
        }

        // 견적서 인쇄 데이터 (상호, 대표자, 연락처, 차량번호, 차량종류, 공급가액 부가세 등..)
        private void EstimateReportData(int _iMidx, out DataTable _dtTableM, out DataTable _dtTableD)
        {
            // Fills the two report tables for slip _iMidx: _dtTableM is one header row from
            // master, office, customer and car, with sum columns added, and _dtTableD holds lines,
            // parts and per-line subtotals from MakeGroupSumTable. Both stay null when the header
            // query fails.
            string sql = string.Empty;                 // 쿼리문
            DataTable data_table = null;                // 조회된 datatable

            double sump = 0, sumf = 0, sumsup = 0, sumtotal = 0, sumvat = 0;            // 합계 계산을 위함

            _dtTableM = null;
            _dtTableD = null;

            #region 사업장 쿼리
            sql = "SELECT";
            sql += " m.midx,";
            sql += " cc.number AS car_number, cc.name AS cname,";
            sql += " cc.number2 AS car_number2,";
            sql += " o.comp_sn, o.imprmn_entnum, o.comp_name, o.ceo_name,";
            sql += " o.zipcode, o.addr_m, o.addr_d, o.telno1,";
            sql += " o.seal_img1, o.seal_img1_type";
            sql += ", m.km";
            sql += ", m.check_insurance";
            sql += ", m.check_normal";
            sql += ", m.estidate";
            sql += ", m.ocode";
            sql += ", cc.dealdate as cardate"; //인도일
            sql += " FROM car_estimate_m AS m";
            sql += " INNER JOIN offices AS o ON m.ocode = o.code";
            sql += " INNER JOIN customers AS c ON m.ccode = c.code";
            sql += " INNER JOIN customer_car AS cc ON m.car_code = cc.code";
            sql += " WHERE"; //정렬을 안해도 1개이다
            sql += " m.midx = " + _iMidx.ToString();

            // DB조회
            _dtTableM = GVar.Db.GetDataTable(sql, true, true);
            if (_dtTableM == null || _dtTableM.Rows.Count == 0)
            {
                return;
            }

            // 없는 컬럼들 붙여준다?
            DataColumn sumPtotal = new DataColumn("sum_ptotal", typeof(string));
            sumPtotal.DefaultValue = 0;
            _dtTableM.Columns.Add(sumPtotal);
            DataColumn sumFtotal = new DataColumn("sum_ftotal", typeof(string));
            sumFtotal.DefaultValue = 0;
            _dtTableM.Columns.Add(sumFtotal);
            DataColumn sumSup_amt = new DataColumn("sum_sup_amt", typeof(string));
            sumSup_amt.DefaultValue = 0;
            _dtTableM.Columns.Add(sumSup_amt);
            DataColumn sumTotal = new DataColumn("sum_total", typeof(string));
            sumTotal.DefaultValue = 0;
            _dtTableM.Columns.Add(sumTotal);
            DataColumn sumVat = new DataColumn("sum_vat", typeof(string));
            sumVat.DefaultValue = 0;
            _dtTableM.Columns.Add(sumVat);
            #endregion

            // The union puts repair lines (v_type 1, wseq 1, total in ftotal) and parts (v_type 2,
            // total in ptotal, pstate 1–4 shown as A, B, C, F, otherwise empty) in one column set.
            // Ordering by seq, v_type and wseq places each line before its parts.
            sql = "SELECT * FROM (";
            sql += " SELECT"; // union all을 위해 qty, price, ptotal, vat, sup_amt, ftotal 6개의 속성을 맞춘다
            sql += " 1 AS v_type, a.midx, a.seq, 1 wseq,";
            sql += " concat(a.fname, a.`comment`) AS fname,";
            sql += " null pstate,";
            sql += " null AS qty, null as price, NULL AS ptotal, a.vat, a.sup_amt, a.tot_amt AS ftotal";
            sql += " FROM car_estimate_d AS a";
            sql += " WHERE";
            sql += " a.midx = " + _iMidx.ToString();

            sql += " UNION all";
            sql += " SELECT";
            sql += " 2 AS v_type, a.midx, a.seq, a.wseq,";
            sql += " concat('[부품] - ',a.pname, a.pnorm) AS fname,";
            sql += " CASE WHEN a.pstate = 1 THEN 'A'";
            sql += " WHEN a.pstate = 2 THEN 'B'";
            sql += " WHEN a.pstate = 3 THEN 'C'";
            sql += " WHEN a.pstate = 4 THEN 'F' ELSE '' END AS pstate,";
            sql += " a.qty, a.price, a.tot_amt AS ptotal, a.vat, a.sup_amt, NULL ftotal";
            sql += " FROM car_estimate_w AS a";
            sql += " WHERE 1";
            sql += " AND a.midx = " + _iMidx.ToString();

            sql += " ) AS a";
            sql += " ORDER BY a.midx, a.seq, a.v_type, a.wseq";

            // DB조회
            data_table = GVar.Db.GetDataTable(sql, true, true);
            if (data_table != null)
            {
                // [공급가액, 세액, 합계]를 총합으로 보여주기 위해 마스터테이블에 sum column 추가
                DataColumn TotalColumn = new DataColumn("total", typeof(string));
                TotalColumn.DefaultValue = DBNull.Value;
                _dtTableM.Columns.Add(TotalColumn);

                // v_type				1			2			3
                // 데이터타입		정비	|	부품		| 작업부품 하단합계
                _dtTableD = MakeGroupSumTable(data_table);

                // 합계를 구한다
                foreach (DataRow row in data_table.Rows)
                {
                    if (row["ptotal"].ToString() != "")
                    {
                        //ptotal
                        sump += Double.Parse(row["ptotal"].ToString());
                    }
                    if (row["ftotal"].ToString() != "")
                    {
                        //ftotal
                        sumf += Double.Parse(row["ftotal"].ToString());
                    }
                    if (row["vat"].ToString() != "")
                    {
                        //vat
                        sumvat += Double.Parse(row["vat"].ToString());
                    }
                    if (row["sup_amt"].ToString() != "")
                    {
                        //sup_amt
                        sumsup += Double.Parse(row["sup_amt"].ToString());
                    }
                }
                // 장부에 기록
                _dtTableM.Rows[0]["sum_ptotal"] = sump;
                _dtTableM.Rows[0]["sum_ftotal"] = sumf;
                _dtTableM.Rows[0]["sum_total"] = sump + sumf;
                _dtTableM.Rows[0]["sum_vat"] = sumvat;
                _dtTableM.Rows[0]["sum_sup_amt"] = sumsup;
            }
        }
        
        // v_type				1			2			3
        // 데이터타입		정비	|	부품		| 작업부품 하단합계
        // 상세정비(seq)별로 묶어 각 그룹 끝에 하단합계(v_type 3) 행을 추가한다.
        private DataTable MakeGroupSumTable(DataTable dtSource)
        {
            // 컬럼만 복사
            DataTable dtTarget = dtSource.Clone();

            // 합계를 계산할 컬럼을 추가
            dtTarget.Columns.Add("total", typeof(decimal));

            // Groups rows by slip and line in first-seen order, copies each group's rows with an
            // empty total, then adds a v_type 3 subtotal row. Example: a line with ftotal 50000
            // and parts of qty 2 (10000) and qty 1 (5000) gets a subtotal with qty 3, ptotal
            // 15000, ftotal 50000 and total 65000.
            var query = from r in dtSource.AsEnumerable()
                        group r by new { midx = r["midx"].ToString(), refnum = r["seq"].ToString() } into g
                        select g;

            foreach (var group in query)
            {
                foreach (var row in group)
                {
                    DataRow newRow = dtTarget.NewRow();

                    // The copied row gets an extra DBNull at the end for the added total column.
                    newRow.ItemArray = row.ItemArray.Concat(new object[] { DBNull.Value }).ToArray();

                    dtTarget.Rows.Add(newRow);
                }

                // 그룹별 합계 항목 추가
                int qty = 0;
                decimal pTotal = 0;
                decimal fTotal = 0;

                List<DataRow> raw_list = group.Where(r => r["v_type"].ToString() == "2").ToList();
                if (raw_list.Count == 0)
                {
                    // 정비 부분합은 그대로 표시하려는 계산식
                    var res = group.Where(r => r["v_type"].ToString() == "1");
                    foreach (var cell in res)
                    {
                        if (cell["ftotal"] != DBNull.Value)
                        {
                            fTotal += Convert.ToDecimal(cell["ftotal"]);
                        }
                    }
                }
                else
                {
                    var res_f = group.Where(r => r["v_type"].ToString() == "1");
                    foreach (var cell in res_f)
                    {
                        if (cell["ftotal"] != DBNull.Value)
                        {
                            fTotal += Convert.ToDecimal(cell["ftotal"]);
                        }
                    }

                    // 부품의 수량, 금액 합계
                    foreach (var cell in raw_list)
                    {
                        if (cell["qty"] != DBNull.Value)
                        {
                            // Convert.ToInt32 rounds a fractional quantity to the nearest integer,
                            // with halves going to the even number (2.5 becomes 2).
                            qty += Convert.ToInt32(cell["qty"]);
                        }
                        if (cell["ptotal"] != DBNull.Value)
                        {
                            pTotal += Convert.ToDecimal(cell["ptotal"]);
                        }
                        if (cell["ftotal"] != DBNull.Value)
                        {
                            fTotal += Convert.ToDecimal(cell["ftotal"]);
                        }
                    }
                }

                // 그룹별 하단합계 행
                var newSubRow = dtTarget.NewRow();
                newSubRow["v_type"] = 3;
                newSubRow["midx"] = group.Key.midx;
                newSubRow["seq"] = group.Key.refnum;
                // A line without parts gets wseq 0 on its subtotal; otherwise the last part's
                // wseq, so the subtotal sorts after the parts.
                if (raw_list.Count == 0)
                {
                    newSubRow["wseq"] = 0;
                }
                else
                {
                    newSubRow["wseq"] = raw_list.Last()["wseq"];
                }
                newSubRow["fname"] = DBNull.Value;
                newSubRow["pstate"] = DBNull.Value;
                newSubRow["qty"] = qty;
                newSubRow["price"] = DBNull.Value;
                newSubRow["ptotal"] = pTotal;
                newSubRow["ftotal"] = fTotal;
                newSubRow["vat"] = DBNull.Value;
                newSubRow["total"] = pTotal + fTotal;
                dtTarget.Rows.Add(newSubRow);
            }

            return dtTarget;
        }
    }
}
