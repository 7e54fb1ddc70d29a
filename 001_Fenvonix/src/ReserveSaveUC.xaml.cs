/*
 * Runs a WPF MDI child screen that edits one reservation: a master row from reserve_m shown in the
 * header controls, and its detail lines from reserve_d shown in dataGrid1. Loading goes
 * Window_Loaded, then InitControls, then RefreshDataTable, which clears the screen, loads the
 * master, fills the header through RefreshMaster and fills the grid through RefreshSheet. Edits
 * are written at once, field by field: header controls call UpdateMaster on change or focus loss,
 * and grid commits go through tableView1_CellValueChanged, which inserts the master on the first
 * committed line before it inserts detail rows. A MasterIndex of -1 marks an unsaved reservation,
 * and the grid keeps a blank trailing entry row added by AddNewRow. Saved lines can be turned into
 * a sale slip through ExportToSaleAllMain, which writes the sale master and detail rows and stamps
 * the source lines with their sale keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Windows.Threading;

using ZalneVia;
using MjWpfControls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Docking.Base;

using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using System.ComponentModel;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    /// <summary>
    /// Interaction logic for ReserveSaveUC.xaml
    /// </summary>
    public partial class ReserveSaveUC : MdiChildCommon
    {
        /// <summary>
        /// Win32 import from Winspool.drv: takes a printer name and returns true when that printer
        /// became the default.
        /// </summary>
        [DllImport("Winspool.drv", EntryPoint = "SetDefaultPrinter")]
        public static extern bool SetDefaultPrinter(string name);

        /// <summary>
        /// Written as grid1.LayoutVer when the window closes, next to the saved height of grid1's
        /// first row.
        /// </summary>
        const string GRID1_GRIDSPLITTER_VERSION = "1";
        /// <summary>
        /// Master and detail table names, spliced into the SQL text built by LoadMaster,
        /// GetSqlSelect, CellButtonClick and the export code.
        /// </summary>
        const string MST_TABLE_NAME = "reserve_m";
        const string DET_TABLE_NAME = "reserve_d";

        /// <summary>
        /// Data access helpers for the master, detail and customer car tables, all built on GVar.Db
        /// in the constructor; they validate, insert, update and delete rows for this screen.
        /// </summary>
        ReserveMstTable m_dbMst;
        ReserveDetTable m_dbDet;
        CustomerCarTable m_dbCar;

        /// <summary>
        /// m_dtTableMst holds LoadMaster's query result, which has at most one row; m_dtTableDet
        /// becomes the grid's ItemsSource in RefreshSheet and includes the blank entry row.
        /// </summary>
        DataTable m_dtTableMst;
        DataTable m_dtTableDet;
        /// <summary>
        /// The current master row. Header handlers copy control values into it with
        /// TableBase.ChangedAssign, and rejected saves roll it back with RejectChanges.
        /// </summary>
        DataRow m_dtRowMst;
        /// <summary>
        /// Row from RefreshCustomerInfo that joins customer, customer car and customer office. It
        /// is null until a car has been loaded, and it is cleared again by ClearCustomerInfo.
        /// </summary>
        DataRow m_dtRowCust;
        /// <summary>
        /// Result of the last preset find window opened by GridColumn_Pname_Validate. The cell
        /// change handler walks its rows to insert several selected presets in one commit.
        /// </summary>
        DataTable m_fixFindedTable;

        /// <summary>
        /// Per-user form settings keyed by this type's name; the grid settings are fetched by the
        /// form config's ID.
        /// </summary>
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;

        // 구분
        BizMode m_bizMode;
        /// <summary>
        /// midx of the reservation on screen, or -1 while nothing has been saved. Most handlers
        /// branch on this value.
        /// </summary>
        public int MasterIndex { get; private set; }
        /// <summary>
        /// Set true by NewMaster and false by LoadMaster when it loads an existing index.
        /// CheckEditable uses it to choose which permission to ask for, and the delete and cell
        /// handlers use it to decide whether data_updated is written.
        /// </summary>
        bool m_isNewMaster;
        /// <summary>
        /// True only while RefreshMaster runs, so change handlers on the header controls skip
        /// writing back the values that RefreshMaster is putting into them.
        /// </summary>
        bool m_isRefreshMaster;
        /// <summary>
        /// Read in Window_ContentRendered; a positive boxed int under "custcode" starts a new
        /// reservation prefilled with that code and the optional "custname".
        /// </summary>
        Dictionary<string, object> m_args;
        /// <summary>
        /// True when the reservation date is on or before GVar.ConfigDB.LastClosingDate. It blocks
        /// every insert, update and delete until ClearScreen resets it.
        /// </summary>
        bool m_isClosedData;
        /// <summary>
        /// Field names that the grid stops on, split from the MainGrid_TabStop option. A null array
        /// makes IsTabStopColumn accept every column.
        /// </summary>
        string[] m_gridTabStops;
        /// <summary>
        /// Read-only authority state. It is changed only through SetReadOnlyAuth, so
        /// SetInputEnabled runs only when the flag really flips.
        /// </summary>
        bool m_isReadOnlyAuth;
        /// <summary>
        /// Radio buttons in state order, so a button's index is the reserve_state value that is
        /// stored and read back.
        /// </summary>
        RadioButton[] m_rdoOrdStates;
        /// <summary>
        /// Set by the name validator when an existing line gets a preset, so
        /// tableView1_CellValueChanged still saves even when the new cell value equals the old one;
        /// the handler clears it on its next run.
        /// </summary>
        bool m_bForceCellValueChanged;
        bool m_bTabCheck = false;

        /// <summary>
        /// Read and cleared in dataGrid1_CurrentColumnChanged and reset by ClearScreen; while true,
        /// the next Enter-driven column change jumps to the last row.
        /// </summary>
        bool m_bMoveLastRow;    // last 줄로 이동
        /// <summary>
        /// Set true by ClearScreen and false by tableView1_GotFocus; while true, column changes
        /// open the cell editor even without Enter.
        /// </summary>
        bool m_bFirstGridFocus; // 최초 그리드 포커스 상태
        /// <summary>
        /// Both codes are -1 until RefreshCustomerInfo succeeds. ClearCustomerInfo leaves them
        /// untouched, so they can still hold the previous car's values.
        /// </summary>
        int m_ccode = -1;       // 거래처 코드
        int m_car_code = -1;    // 차량 코드
        string m_tempCarCode = string.Empty; // 차량 코드 저장함

        /// <summary>
        /// 
        /// </summary>
        public ReserveSaveUC()
            : this(-1)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_masterIndex"></param>
        public ReserveSaveUC(int _masterIndex)
        {
            // Controls must exist before the radio array below is built from them.
            InitializeComponent();
            MasterIndex = _masterIndex;
            m_isClosedData = false;
            m_isReadOnlyAuth = false;
            // The order is significant: SetRadioButtonCheckedIndex and GetRadioButtonCheckedIndex
            // map reserve_state 0..4 to these five buttons by position.
            m_rdoOrdStates = new RadioButton[] { rdoOrdState0, rdoOrdState1, rdoOrdState2, rdoOrdState3, rdoOrdState4 };

            m_dbMst = new ReserveMstTable(GVar.Db);
            m_dbDet = new ReserveDetTable(GVar.Db);
            m_dbCar = new CustomerCarTable(GVar.Db);

            // The config key is the runtime type name, and the grid config is looked up through
            // the form config's ID, so the form config has to be created first.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            // The biz mode goes into the authority checks, the find-window lookup key and the sale
            // tables built during export.
            m_bizMode = BizMode.SALE;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 공통 초기화
            if (!LoadedCommon(m_cfgForm))
            {
                // Each setup step closes the screen on failure. RefreshDataTable runs last because
                // it needs the grid columns and form options that InitControls prepared.
                Close();
                return;
            }
            // 컨트롤 초기화
            if (!InitControls())
            {
                Close();
                return;
            }

            // 폼 데이터 초기화
            int index = MasterIndex;
            // MasterIndex is cleared before the load so that ClearScreen, called inside
            // RefreshDataTable, sees no current master to clean up; the requested index is passed
            // in and assigned only after the clear.
            MasterIndex = -1;
            if (!RefreshDataTable(index))
            {
                Close();
                return;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool InitControls()
        {
            // The remarks box is capped at 500 characters before any text is loaded into it.
            txtRemarks.MaxLength = 500;

            // 고객차량 FindBox 초기화
            CustomerCarFindWindow.Params findParams = new CustomerCarFindWindow.Params(string.Empty);
            // Lets the car find box offer adding a new car from its search window.
            findParams.IsAllowAddNew = true;
            fbCustomerCar.Parms = findParams;

            // MainGrid 설정 초기화
            InitSpread(dataGrid1);

            // FormConfig 설정 초기화
            InitFormConfig(true);

            // 일괄처리 버튼 설정에 따른 출력 처리
            if (m_cfgForm.GetValue("선택자료만일괄정비", "False") == "True")
            {
                // The option decides which export button is offered: selected rows only
                // (btnExportToSaleSel) or all pending rows (btnExportToSaleAll). InitFormConfig
                // applies the same switch again after the option window closes.
                this.btnExportToSaleAll.Visibility = System.Windows.Visibility.Collapsed;
                this.btnExportToSaleSel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.btnExportToSaleAll.Visibility = System.Windows.Visibility.Visible;
                this.btnExportToSaleSel.Visibility = System.Windows.Visibility.Collapsed;
            }
            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_grid"></param>
        public void InitSpread(MjDataGrid _grid)
        {
            // Applies the shared grid style with a summary footer, then makes gong_amt a number
            // column using the configured count of amount decimals.
            _grid.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.SUMMARY);
            _grid.SetColumnTypeNumber("gong_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true);

            // 콤보박스 컬럼의 코드 (5: 과세구분, 7: 입력경로)
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            // The creator and updater columns hold employee codes; both combo columns map them to
            // names from the same employee list.
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColTaxType.ItemsSource = GMod.GetCodeDictionary(5);
            cmbColInputType.ItemsSource = GMod.GetCodeDictionary(7);
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 권한 체크
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true))
            {
                // Authority is checked once the content has rendered; without view or use rights
                // the screen closes before any focus or argument handling.
                Close();
                return;
            }

            // 읽기전용 권한
            if (!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.INPUT, false, true))
            {
                // Without input rights the screen goes read-only, which disables panelMaster and
                // btnDelAll through SetInputEnabled; new and copy are switched off as well.
                SetReadOnlyAuth(true);
                // 자료 추가, 복사 버튼만 비활성화
                btnNew.IsEnabled = false;
                btnCopy.IsEnabled = false;
            }

            DoFirstFocus();

            // Start-up arguments take priority: when m_args is present, a passed MasterIndex does
            // not move focus to the grid.
            if (m_args != null)
            {
                if (m_args.ContainsKey("custcode"))
                {
                    // The value is unboxed as int, so it has to be stored as an int; a code of
                    // zero or below is ignored.
                    int iccode = (int)m_args["custcode"];
                    if (iccode > 0)
                    {
                        string custname = m_args.ContainsKey("custname") ? m_args["custname"].ToString() : string.Empty;
                        NewSlipArgs(iccode, custname);
                    }
                }
            }
            else if(MasterIndex > 0)
            {
                dataGrid1.Focus();
            }
        }
        /// <summary>
        /// Runs each time this MDI tab becomes active, handing the grid and the master-number box
        /// to the base-class focus helper.
        /// </summary>
        private void Window_MdiTabActivated(object sender, DockItemActivatedEventArgs ea)
        {
            BugFixGridFocus(dataGrid1, txtMidx);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_isReadOnly"></param>
        private void SetReadOnlyAuth(bool _isReadOnly)
        {
            // Returning early on an unchanged value keeps SetInputEnabled from running again for
            // the same state.
            if (m_isReadOnlyAuth == _isReadOnly)
                return;

            m_isReadOnlyAuth = _isReadOnly;
            SetInputEnabled(!_isReadOnly);
        }
        /// <summary>
        /// 
        /// </summary>
        private void DoFirstFocus()
        {
            // First focus always goes to the customer car find box, both at start-up and after a
            // new reservation is started.
            fbCustomerCar.Focus();
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, ItemCancelEventArgs e)
        {
            // The layout version and the first grid row's height are stored in the form config
            // before ClosingCommon runs.
            m_cfgForm.SetValue("grid1.LayoutVer", GRID1_GRIDSPLITTER_VERSION);
            m_cfgForm.SetValue("grid1.Row[0].Height", grid1.RowDefinitions[0].Height.Value.ToString());

            // 추가상태에서 만들어진 자료를 바로 닫으면
            // 아무런 내용이 없는 데이터를 바로 삭제
            if (MasterIndex != -1 && m_dtTableDet != null && m_dtTableDet.Rows.Count <= 1)
            {
                // 에러는 무시
                m_dbMst.DeleteEmptyMaster(MasterIndex);
            }

            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Function keys map to toolbar buttons (F2 new, F3 find, F4 delete, F5 pay, F7 print,
            // F8 Excel) and fire only with no modifier held. PerformClick routes them through the
            // buttons' own click handlers.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnNew);
                        e.Handled = true;
                    }
                    break;

                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnFind);
                        e.Handled = true;
                    }
                    break;

                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;

                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPay);
                        e.Handled = true;
                    }
                    break;

                case Key.F7:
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

                case Key.Escape:
                    // If an editor is active, the editor should be canceled instead of closing the window.
                    if (dataGrid1.View.ActiveEditor != null)
                        break;

                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            DoNewSlip();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // Two options steer the search: one passes the current customer and car into the
            // search window, and the other keeps a single modeless search window open instead of a
            // modal dialog.
            bool isUndateParam = m_cfgForm.GetValue("전표검색거래처유지", "False") == "True";

            if (m_cfgForm.GetValue("검색창유지", "False") == "True")
            {
                // An open search window is found by its type plus the biz mode string, and it is
                // reused rather than opened a second time.
                Window exitWindow = ControlsUtil.GetExistWindow(typeof(ReserveFindWindow), m_bizMode.ToString());

                if (exitWindow == null) //기존 창이 없으면 새로운 창 띄움
                {
                    if (fbCustomerCar.Code == string.Empty || !isUndateParam)
                    {
                        exitWindow = new ReserveFindWindow(-1);
                    }
                    else
                    {
                        // With the keep-customer option on and a car chosen, the search opens
                        // filtered by m_ccode and the car code from the find box.
                        exitWindow = new ReserveFindWindow(m_ccode, fbCustomerCar.GetCodeToInt(0), -1);
                    }
                    exitWindow.Show();
                }
                else //기존 창이 있으면 새로운 창 안뜸
                {
                    if (fbCustomerCar.Code != string.Empty && isUndateParam)
                    {
                        ((ReserveFindWindow)exitWindow).ChangeCustomer(m_ccode, CustomersTable.GetName(m_ccode.ToString(), GVar.Db), -1);
                    }
                    exitWindow.Focus();
                }
            }
            else
            {
                ReserveFindWindow find;
                if (fbCustomerCar.Code == string.Empty || !isUndateParam)
                {
                    find = new ReserveFindWindow(-1);
                }
                else
                {
                    find = new ReserveFindWindow(m_ccode, fbCustomerCar.GetCodeToInt(0), -1);
                }
                find.Owner = this.Owner;
                bool? showDlg = find.ShowDialog();
                // In modal mode only a positive result index is loaded; a cancelled search leaves
                // the screen as it was.
                if (showDlg == true && find.ResultMasterIdx > 0)
                {
                    RefreshDataTable(find.ResultMasterIdx);

                    dataGrid1.Focus();
                }
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelAll_Click(object sender, RoutedEventArgs e)
        {
            // Deleting everything leaves only the entry row, so a new reservation is started;
            // DoNewSlip's ClearScreen then deletes the now-empty master.
            if (DeleteDetail(true) > 0)
            {
                // 모든 상세내역 삭제
                if (m_dtTableDet.Rows.Count <= 1)
                {
                    MjWpfForms.FloatMsg.Show("자료가 삭제되었습니다.", this);
                    DoNewSlip();
                }
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // For a saved master, any deleted line also refreshes data_updated through
            // UpdateMaster.
            if (DeleteDetail(false) > 0)
            {
                // 한줄이라도 삭제되면 여기로 옴
                MjWpfForms.FloatMsg.Show("자료가 삭제되었습니다.", this);
                

                // 신규 마스터가 아니면 갱신
                if (!m_isNewMaster)
                {
                    // 일단은 자료수정일만 갱신
                    UpdateMaster("data_updated");
                }
            }

            
            dataGrid1.View.Focus();
            
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPay_Click(object sender, RoutedEventArgs e)
        {
            // Opens the receipt/payment window in add mode. The customer and car codes are passed
            // only when a car is chosen, otherwise -1 is passed as the customer; a confirmed
            // dialog reloads the current reservation.
            var bizMode = m_bizMode;

            RecvPaySaveWindow pay = new RecvPaySaveWindow(SaveMode.ADDNEW, bizMode, GVar.LoginUser.OfficeCode);
            pay.Owner = this.Owner;
            
            pay.IsShowContinue = false;
            pay.m_bSaleYn = false;
            if (fbCustomerCar.Code != "")
            {
                pay.m_SaleBuyCode = m_ccode;
                pay.m_CarCode = m_car_code;
            }
            else
            {
                pay.m_SaleBuyCode = -1;
            }
            
            var showDlg = pay.ShowDialog();
            if (showDlg == true)
            {
                RefreshDataTable(MasterIndex);
            }
            
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing has its own authority entry, checked separately from this screen's rights.
            if (!GVar.Auth.GetValue("(GV)PrintYn", DbObject.AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjDataGridPrintContent content = new MjDataGridPrintContent();
            content.Header.Title = this.Title;
            content.Header.LeftText = GVar.LoginUser.OfficeName;

            string strOrderDate = string.Empty;
            // The page header's centre shows the reservation date in short date form.
            strOrderDate = "기간: " + dtpOrdDate.DateTime.ToShortDateString();
            content.Header.CenterText = strOrderDate;

            content.IsLandscape = true;

            dataGrid1.PrintDialog(content);
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // The source table's last row is the blank entry row. It is removed so the export
            // lists only real lines, and AddNewRow puts a fresh one back afterwards.
            DataTable dtSource = dataGrid1.ItemsSource as DataTable;

            // 마지막 줄 편집에서 강제로 추가된건 삭제
            bool bAddNewRow = false;
            if (dtSource.Rows.Count > 0)
            {
                dtSource.Rows.RemoveAt(dtSource.Rows.Count - 1);
                bAddNewRow = true;
            }
            GMod.ExportToExcel(dataGrid1);

            if (bAddNewRow)
            {
                AddNewRow();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            DataCopy();
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMemo_Click(object sender, RoutedEventArgs e)
        {
            // The memo window needs a loaded customer row for its alias, so it opens only after a
            // car has been chosen.
            if (m_dtRowCust == null)
            {
                MsgBox.ShowInformation("고객차량을 선택해주세요.");
                return;
            }

            RefreshCustomerMemoWindow(true, m_ccode, m_dtRowCust["comp_alias"].ToString());
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRowInsert_Click(object sender, RoutedEventArgs e)
        {
            // Edit 체크
            if (!CheckEditable(false))
                return;

            // 행삽입
            m_dbDet.InsertEmptyRow(m_dtTableDet, dataGrid1, AddNewRow, IsTabStopColumn);
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnProdInfo_Click(object sender, RoutedEventArgs e)
        {
            // GetRowProductCode shows its own message and returns -1 or 0 when the focused line
            // holds no preset, so both cases just return here.
            int prodCode = GetRowProductCode(tableView1.FocusedRowHandle);
            if (prodCode <= 0)
                return;

            // Opens the preset master window in edit mode for the focused line's fcode.
            FixPresetSaveWindow window = new FixPresetSaveWindow(SaveMode.EDIT) { Owner = this.Owner, Code = prodCode.ToString() };
            window.ShowDialog();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_rowHandle"></param>
        /// <returns></returns>
        string GetRowKey(int _rowHandle)
        {
            // Negative row handles return null; otherwise the line's second key field (seq) is
            // returned as a string.
            if (_rowHandle < 0)
                return null;

            return ((DataRowView)(dataGrid1.GetRow(_rowHandle))).Row[m_dbDet.KeyField2].ToString();
        }
        /// <summary>
        /// 입력 및 삭제 권한 체크를 통한 입력및 삭제 가능 여부를 체크함
        /// </summary>
        /// <param name="_isDeleteAction"></param>
        /// <returns></returns>
        private bool CheckEditable(bool _isDeleteAction)
        {
            // The permission depends on context: a new master needs INPUT, a delete on a saved
            // master needs DEL, and any other edit needs EDIT. Read-only authority and a closed
            // date then refuse the edit with a message. For example, editing gong_amt on a saved,
            // open reservation checks EDIT and passes when neither flag is set.
            if (m_isNewMaster)
            {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true, true))
                    return false;
            }
            else if (_isDeleteAction)
            {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true))
                    return false;
            }
            else
            {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.EDIT, false, true, true))
                    return false;
            }

            // 읽기 전용이면 편집할 수 없음
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 수정을 할 수 없습니다.");
                return false;
            }

            if (m_isClosedData)
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_rowhandle"></param>
        /// <returns></returns>
        private int GetRowProductCode(int _rowhandle)
        {
            // A count of one or less means only the entry row exists, so no line can carry a
            // preset.
            if (m_dtTableDet.Rows.Count <= 1 || _rowhandle < 0)
            {
                MsgBox.ShowInformation("먼저 정비가 입력된 라인에 커서를 두세요.");
                return -1;
            }

            DataRowView dtRow = dataGrid1.GetRow(_rowhandle) as DataRowView;
            // The blank entry row holds fcode 0, which shows the message but still returns 0;
            // callers treat any value of 0 or below as no product.
            int prodCode = (int)dtRow.Row["fcode"];
            if (prodCode == 0)
            {
                MsgBox.ShowInformation("먼저 정비가 입력된 라인에 커서를 두세요.");
            }

            return prodCode;
        }
        /// <summary>
        /// 신규 정비예약작성
        /// </summary>
        private bool DoNewSlip()
        {
            // Read-only state is recomputed from INPUT authority for the biz mode. ClearScreen
            // then runs before NewMaster, so an empty previous master is deleted and MasterIndex
            // is -1 when the fresh row is built.
            SetReadOnlyAuth(!GVar.Auth.GetValue(this.GetType().Name, m_bizMode.ToString(), AuthorityType.INPUT, false, true)); // 읽기전용 권한
            ClearScreen();
            NewMaster();
            if (!RefreshMaster(false))
            {
                return false;
            }
            DoFirstFocus();
            return true;
        }
        /// <summary>
        /// 신규 정비예약작성
        /// </summary>
        public bool DoNewSlip(int _customerCode, string _customerName)
        {
            // Starts a clean reservation first, then feeds the customer in; a failed reset skips
            // the customer step.
            if (!DoNewSlip())
            {
                return false;
            }
            return NewSlipArgs(_customerCode, _customerName);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_customerCode"></param>
        /// <param name="_customerName"></param>
        private bool NewSlipArgs(int _customerCode, string _customerName)
        {
            // The code is written into the car find box, and CustomerAfter reads it back and
            // queries customer_car by that code.
            if (_customerCode > 0)
            {
                fbCustomerCar.SetTextCode(_customerCode, _customerName);
                CustomerAfter();
            }
            return true;
        }
        /// <summary>
        /// 폼 전체를 갱신
        /// </summary>
        /// <param name="_masterIndex"></param>
        /// <param name="_bMootoRetrunYn">모두돌려주기 구분</param>
        /// <returns></returns>
        public bool RefreshDataTable(int _masterIndex, bool _bMootoRetrunYn = false)
        {
            // Loading an existing reservation resets read-only state from EDIT authority; for -1
            // the current state is kept.
            if (_masterIndex != -1)
            {
                SetReadOnlyAuth(!GVar.Auth.GetValue(this.GetType().Name, m_bizMode.ToString(), AuthorityType.EDIT, false, true));
            }

            // ClearScreen has to run before the new index is assigned, because it deletes an empty
            // previous master using the old MasterIndex and then sets it to -1.
            ClearScreen();
            MasterIndex = _masterIndex;

            // 마스터 정보 로드
            if (!LoadMaster())
                return false;
            // 마스터 화면 갱신
            if (!RefreshMaster(false))
                return false;

            // 주문 내역
            if (!RefreshSheet())
                return false;

            return true;
        }


        /// <summary>
        /// 마스터 정보 로드
        /// </summary>
        /// <returns></returns>
        private bool LoadMaster()
        {
            // Selects the master row plus the creator and updater names through left joins on
            // employees. With midx -1 no row matches, but the result still carries the column
            // schema that NewMaster fills.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select m.*, ");
            sbSql.Append(" e1.name AS data_updater_name, e2.name AS data_creator_name");
            sbSql.AppendFormat(" from {0} m", MST_TABLE_NAME);
            sbSql.Append(" left join employees e1 on m.data_updater=e1.code");
            sbSql.Append(" left join employees e2 on m.data_creator=e2.code");
            sbSql.AppendFormat(" where m.midx={0}", MasterIndex);
            string strSql = sbSql.ToString();

            if (m_dtTableMst != null)
            {
                m_dtRowMst = null; // 중요: 일단 m_dtRowMst을 지우지 않으면 해제되지 않은 컨트롤이 데이터를 갱신시키게 됨
                m_dtTableMst.Dispose();
            }

            m_dtTableMst = GVar.Db.GetDataTable(strSql);
            if (m_dtTableMst == null)
                return false;

            // 데이터 체크
            if (MasterIndex == -1)
            {
                // An unsaved reservation gets its default row from NewMaster inside the empty
                // result table.
                NewMaster();
            }
            else
            {
                m_isNewMaster = false;
                if (m_dtTableMst.Rows.Count == 0)
                {
                    // A missing reservation shows its number and returns false, which makes
                    // Window_Loaded close the screen.
                    MessageBox.Show(string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})", MasterIndex));
                    return false;
                }
                m_dtRowMst = m_dtTableMst.Rows[0];
            }

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        private void NewMaster(int _ccode = 0)
        {
            // The master table is emptied and gets a single fresh row, so m_dtRowMst is always
            // Rows[0] of m_dtTableMst.
            m_isNewMaster = true;
            if (MasterIndex != -1)
            {
                MasterIndex = -1;
            }
            m_dtTableMst.Clear();
            m_dtRowMst = m_dbMst.GetNewRow(m_dtTableMst);
            // The default reservation state comes from a form option whose default is "1"; a
            // non-numeric value makes Convert.ToInt32 throw.
            int m_ioutstate = Convert.ToInt32(m_cfgForm.GetValue("기본주문상태", "1"));

            m_dtRowMst["reserve_date"] = DateTime.Today;
            m_dtRowMst["reserve_time"] = "00:00";
            m_dtRowMst["reserve_end_time"] = "00:00";
            m_dtRowMst["reserve_state"] = m_ioutstate;
            // 거래처를 먼저 입력해서 이작업을 진행했을 때는 거래처의 사업장을 받아서 저장해준다
            if (m_dtRowCust == null || (bool)m_dtRowCust["custshare"])
            {
                m_dtRowMst["ocode"] = GVar.LoginUser.OfficeCode;
            }
            else
            {
                m_dtRowMst["ocode"] = (int)m_dtRowCust["ocode"];
            }
            m_dtRowMst["reserve_name"] = DataInputPath.BASIC;
            m_dtRowMst["input_type"] = DataInputPath.BASIC;
            m_dtRowMst["input_type"] = DataInputPath.BASIC;
            
            // 마스터 데이터 생성자
            m_dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            // The creator and updater names are filled as well so the header can show them before
            // the first save.
            m_dtRowMst["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_updater_name"] = GVar.LoginUser.UserName;
            // Accepting the defaults makes them the original version, so ChangedAssign and
            // RejectChanges later compare against these values rather than against nulls.
            m_dtRowMst.AcceptChanges();
        }
        /// <summary>
        /// 
        /// </summary>
        private bool RefreshSheet()
        {
            // A new reservation with an existing table just drops its rows. Otherwise, including
            // the very first load of a new reservation with midx -1, the detail query runs and
            // builds the table and its schema.
            if (MasterIndex == -1 && m_dtTableDet != null)
            {
                m_dtTableDet.Clear();
            }
            else
            {
                string strSql = GetSqlSelect();

                StringBuilder sbSql = new StringBuilder();
                sbSql.Append(strSql);
                sbSql.AppendFormat(" where a.midx={0}", MasterIndex);
                strSql = sbSql.ToString();

                if (m_dtTableDet != null)
                {
                    m_dtTableDet.Dispose();
                }

                m_dtTableDet = GVar.Db.GetDataTable(strSql);
                if (m_dtTableDet == null)
                    return false;
                
                // The primary key on the detail key field is what key-based lookups on this table,
                // such as the row overwrite in RefreshSheetRow, depend on.
                GVar.Db.CreateTablePrimaryKey(m_dtTableDet, m_dbDet.KeyField2);

                dataGrid1.ItemsSource = m_dtTableDet;
            }

            // A new reservation gets no entry row here; CustomerAfter adds it once a car is
            // chosen. With no customer row and m_car_code still -1, RefreshCustomerInfo only
            // clears.
            if (MasterIndex == -1)
            {
                // 신규인데 고객정보가 비어있을때는 차량정보 새로고침
                if (m_dtRowCust == null)
                {
                    RefreshCustomerInfo(m_car_code);
                }
                return true;
            }

            // 마스터의 차량코드
            m_car_code = GMod.ConvertToInt(m_dtTableMst.Rows[0]["car_code"]);

            // 마지막 줄 추가
            AddNewRow();
            // Focus moves to the fresh entry row at its first tab-stop column. The editor opens on
            // a 100 ms DispatcherTimer tick, and only if none is active by then; the timer stops
            // itself on its first tick.
            tableView1.MoveLastRow();
            dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
            if (dataGrid1.CurrentColumn != null)
            {
                dataGrid1.View.ScrollIntoView(dataGrid1.View.FocusedRowHandle);
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(100);
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    if (this.tableView1.ActiveEditor == null)
                        this.tableView1.ShowEditor(true);
                };
                timer.Start();
            }
            dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_iOcode"></param>
        public string GetSqlSelect(int _iOcode = 0)
        {
            // Returns the detail SELECT without a WHERE clause; callers append the midx (and seq)
            // filter. car_origin 0 gives one origin label and any other value gives the other.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select ");
            sbSql.Append("a.midx, a.seq ,a.fcode ,a.fix_name, a.gong_amt, a.remarks,a.input_type, ");
            sbSql.Append("a.data_created, a.data_creator,a.data_updated,a.data_updater, ");
            sbSql.Append("b.comment AS fcomment, CASE WHEN b.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm, ");
            sbSql.Append("c.tax_type, a.dest_midx, a.dest_seq, m.reserve_state, m.reserve_number ");
            sbSql.AppendFormat(" from {0} a", DET_TABLE_NAME);
            sbSql.Append(" INNER JOIN fix_preset_m AS b ON a.fcode = b.code ");
            // The preset detail join picks prices and tax type for one office: the master row's
            // ocode by default, or the given code when it is not zero.
            if (_iOcode == 0) // 사업장 코드가 없을 때
            {
                sbSql.AppendFormat(@" INNER JOIN fix_preset_d as c ON b.code = c.fcode AND c.ocode = {0} ", (int)m_dtRowMst["ocode"]);
            }
            else
            {
                sbSql.AppendFormat(@" INNER JOIN fix_preset_d as c ON b.code = c.fcode AND c.ocode = {0} ", _iOcode);
            }
            // The code dictionary table and its extra condition come from GMod translation
            // helpers, restricted to the same category 5 used by the tax-type combo. Because every
            // join is inner, a line missing its preset, office preset detail or tax code is not
            // listed.
            sbSql.AppendFormat(" INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on c.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h"));
            // Joining the master puts reserve_state and reserve_number on every line, which the
            // unbound status column reads.
            sbSql.AppendFormat(" INNER JOIN {0} AS m ON a.midx = m.midx ", MST_TABLE_NAME);
            return sbSql.ToString();
        }
        /// <summary>
        /// 정비내역 중 하나의 행만 갱신 (커밋시)
        /// </summary>
        /// <param name="_seq"></param>
        private void RefreshSheetRow(int _seq)
        {
            // Re-reads one saved line and overwrites the matching row in m_dtTableDet by key;
            // nothing happens when the query fails or returns no row.
            string strSql = GetSqlSelect()
                            + string.Format(" WHERE a.midx={0} AND a.seq={1}", MasterIndex, _seq);
            DataTable tempTable = GVar.Db.GetDataTable(strSql);
            if (tempTable == null || tempTable.Rows.Count == 0)
                return;

            GVar.Db.DataRowOverwrite(tempTable.Rows[0], m_dtTableDet);

            DataRow[] tempRow = m_dtTableDet.Select("seq = " + _seq);
            if (tempRow.Length > 0)
            {
                // Accepting marks the refreshed row as Unchanged, so it is not taken for a pending
                // edit.
                tempRow[0].AcceptChanges();

                // 포커스 갱신
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued at Input priority. It posts and closes any open editor, then
                    // refreshes the grid and that single row; int.MinValue is skipped as an
                    // invalid handle.
                    if (this.tableView1.ActiveEditor != null)
                    {
                        this.tableView1.PostEditor();
                        this.tableView1.CloseEditor();
                    }

                    dataGrid1.RefreshData();
                    var index = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.IndexOf(tempRow[0]));
                    if (index != int.MinValue)
                        dataGrid1.RefreshRow(index);
                    dataGrid1.UpdateLayout();
                }), DispatcherPriority.Input);
            }
        }
        /// <summary>
        /// DataRow 형식 복사
        /// </summary>
        /// <param name="newRow"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataRow DataRowOverwrite(DataRow newRow, DataTable table)
        {
            // Finds the row in the table with the same primary key value(s) as newRow and copies
            // over every column that differs, comparing by column position, so both rows need the
            // same column order. For example, a table keyed on seq with newRow seq 3 calls
            // Rows.Find(3), replaces only the changed cells and returns that row. It returns null
            // when the table has no key or no row matches.
            bool bMultiKeys = false;
            DataRow row = null;

            //복제할 테이블에 프라이머리키가 존재하지 않을 경우 오류 처리
            if (table.PrimaryKey.Length == 0)
            {
                System.Windows.MessageBox.Show(@"DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowOverwrite)");
                return null;
            }

            //프라이머리키가 2개 이상이면, 프라이머리 키 필드에 대한 값을 string 배열에 담아서 처리
            if (table.PrimaryKey.Length > 1)
            { bMultiKeys = true; }

            if (bMultiKeys)
            {
                string[] keys = new string[table.PrimaryKey.Length];

                // primary 필드에 들어갈 값을 keys에 담음
                for (int i = 0; i < table.PrimaryKey.Length; i++)
                {
                    // With a compound key, each key value is read by column name as a string and
                    // the array is passed to Rows.Find in key order.
                    keys[i] = newRow[table.PrimaryKey[i].ColumnName].ToString();
                }

                // 배열로 keys를 Find
                row = table.Rows.Find(keys); //프라이머리 키값을 가지고 있는 것만 가져옴
            }
            else
            {
                string primaryKey = table.PrimaryKey[0].ColumnName;
                row = table.Rows.Find(newRow[primaryKey]);
            }

            //위 값을 못찾으면 return
            if (row == null)
            { return null; }

            //찾은 곳에 값을 대체한다.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (row[i].Equals(newRow[i]) == false)
                {
                    row[i] = newRow[i]; //동일하지 않으면 교체
                }
            }
            return row;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="_isInserted"></param>
        /// <returns></returns>
        private bool RefreshMaster(bool _isInserted)
        {
            // The flag keeps the header change handlers from writing back values set below;
            // finally clears it on every exit, including exceptions.
            m_isRefreshMaster = true;
            try
            {
                // 신규 추가된 경우 번호 표시
                if (_isInserted || MasterIndex > 0)
                    txtMidx.Text = m_dtRowMst["midx"].ToString();

                // After InsertMaster only the number needs updating; the rest of the header
                // already holds what was just saved.
                if (_isInserted)
                    return true;

                // A new reservation keeps the date ClearScreen set (today) instead of the master
                // row's default.
                if (m_isNewMaster == false)
                    dtpOrdDate.DateTime = (DateTime)m_dtRowMst["reserve_date"];


                // An empty stored time shows as "00:00", matching the default NewMaster writes.
                if (m_dtRowMst["reserve_time"].ToString() == "")
                {
                    txtReserve_time.Text = "00:00";
                }
                else
                {
                    txtReserve_time.Text = m_dtRowMst["reserve_time"].ToString();
                }

                if (m_dtRowMst["reserve_end_time"].ToString() == "")
                {
                    txtReserve_end_time.Text = "00:00";
                }
                else
                {
                    txtReserve_end_time.Text = m_dtRowMst["reserve_end_time"].ToString();
                }

                // ccode is cast straight to int, so a DBNull throws and ends in the catch below
                // with false.
                int cCode = (int)m_dtRowMst["ccode"];
                int tempCcode;

                if (cCode > 0)
                {
                    tempCcode = cCode;

                    // 차량이 변경된 상황일 경우에만 새로고침 처리
                    int carCode = GMod.ConvertToInt(m_dtRowMst["car_code"].ToString());
                    // Car info is reloaded only when the master's car differs from the one already
                    // in the find box, which avoids a repeat query and memo window refresh.
                    if (carCode != fbCustomerCar.GetCodeToInt(0))
                    {
                        RefreshCustomerInfo(carCode);
                        if (m_dtRowCust != null)
                        {
                            fbCustomerCar.SetTextCode(m_dtRowCust["car_code"], m_dtRowCust["car_number"]);
                        }
                    }
                }

                // Route 0 selects the first combo item and any other route value selects the
                // second.
                if (Convert.ToInt32(m_dtRowMst["route"]) == 0) //정비예약
                {
                    cmbOrdRoute.SelectedIndex = Convert.ToInt32(m_dtRowMst["route"]);
                }
                else //방문예약
                {
                    cmbOrdRoute.SelectedIndex = 1;
                }

                // 상태
                int rdoidx = Convert.ToInt32(m_dtRowMst["reserve_state"]);
                ControlsUtil.SetRadioButtonCheckedIndex(m_rdoOrdStates, rdoidx);

                //슈퍼권한 또는 신규일때 예약상태 변경 가능. 방문 예약은 checkbox disabled
                if (MasterIndex == -1
                    || GVar.LoginUser.UserCode != 1
                    || cmbOrdRoute.SelectedIndex != 0
                    )
                {
                    for (int idx = 0; idx < m_rdoOrdStates.Length; ++idx)
                    {
                        //작업 완료면 더이상 변경할 수 없음
                        m_rdoOrdStates[idx].IsEnabled = idx >= rdoidx + 1;
                        if (rdoidx == 0)
                        {
                            m_rdoOrdStates[0].IsEnabled = true;
                        }
                    }
                }
                txtRemarks.Text = m_dtRowMst["remarks"].ToString();
                txtReserveNumber.Text = m_dtRowMst["reserve_number"].ToString();

                // A new reservation always offers the first two states, whatever the loop above
                // did.
                if (MasterIndex == -1)
                {
                    m_rdoOrdStates[0].IsEnabled = true;
                    m_rdoOrdStates[1].IsEnabled = true;
                }

                // 마감 체크
                if (DateTime.Compare(dtpOrdDate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
                {
                    m_isClosedData = true;
                    lblClosingCaption.Visibility = System.Windows.Visibility.Visible;
                    SetInputEnabled(false);
                }

                // Header controls are enabled here even for closed data; closing still blocks
                // edits through panelMaster and the m_isClosedData checks.
                SetMasterEnable(true);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception while filling the header is reported through the common handler
                // and makes the refresh return false.
                GMod.ExceptionCommon(ex);
                return false;
            }
            finally
            {
                m_isRefreshMaster = false;
            }
        }
        void SetInputEnabled(bool _isEnabled)
        {
            // Shared by the read-only authority path and the closing-date path.
            panelMaster.IsEnabled = _isEnabled;
            btnDelAll.IsEnabled = _isEnabled;
        }
        /// <summary>
        ///
        /// </summary>
        private void ClearScreen()
        {
            // Switching away from a saved master that holds only the entry row deletes that empty
            // master before the index is dropped.
            if (MasterIndex != -1)
            {
                // 빈 마스터 삭제
                if (m_dtTableDet != null && m_dtTableDet.Rows.Count <= 1)
                {
                    m_dbMst.DeleteEmptyMaster(MasterIndex);
                }
                MasterIndex = -1;
            }

            txtMidx.Text = string.Empty;
            // dtpOrdDate.EditValue는 yy-mm-dd 형식일 때 잘못된 데이터 입력으로 오류남
            dtpOrdDate.EditValue = DateTime.Today.ToString("yyyy-MM-dd");
            fbCustomerCar.Text = string.Empty;
            ClearCustomerInfo();
            txtReserve_time.EditValue = "00:00";
            txtReserve_end_time.EditValue = "00:00";
            txtReserveName.Text = string.Empty;
            txtReserveHpno.Text = string.Empty;
            cmbOrdRoute.SelectedIndex = 0;
            cmbOrdRoute.Visibility = System.Windows.Visibility.Visible;
            // Only the first radio is unchecked here; the others keep their state until
            // RefreshMaster checks the stored state.
            rdoOrdState0.IsChecked = false;
            
            for (int idx = 0; idx < m_rdoOrdStates.Length; ++idx)
            {
                m_rdoOrdStates[idx].IsEnabled = true;
            }
            
            
            txtReserveNumber.Text = string.Empty;
            txtRemarks.Text = string.Empty;
            

            // 마감 표시 초기화
            if (m_isClosedData)
            {
                m_isClosedData = false;
                lblClosingCaption.Visibility = System.Windows.Visibility.Collapsed;
                SetInputEnabled(true);
            }

            if (m_dtTableDet != null)
            {
                m_dtTableDet.Clear();
            }
            // Header input stays disabled until a car is chosen (CustomerAfter) or a saved
            // reservation is shown (RefreshMaster).
            SetMasterEnable(false);
            m_bMoveLastRow = false;
            m_bFirstGridFocus = true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="succ"></param>
        private void fbCustomer_AfterFind(object sender, bool succ)
        {
            // A cancelled or failed lookup changes nothing.
            if (!succ)
            {
                return;
            }

            // For a saved reservation, an option (default on) decides between starting a new
            // reservation for the picked car and moving the saved reservation to that car.
            if (MasterIndex != -1)
            {
                // 옵션셋팅이 거래처 다시 입력시 새로작성임
                if (m_cfgForm.GetValue("거래처변경시_새전표", "True") == "True")
                {
                    // The picked code and text are captured first because the new-reservation
                    // click clears the find box through ClearScreen; they are put back afterwards.
                    int ccode = fbCustomerCar.GetCodeToInt(0);
                    string cname = fbCustomerCar.Text;

                    ControlsUtil.PerformClick(btnNew);
                    fbCustomerCar.SetTextCode(ccode, cname);
                }
                else
                {
                    // The picked car and its customer are loaded first, then written to the saved booking
                    RefreshCustomerInfo(fbCustomerCar.GetCodeToInt(0));
                    TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);
                    // ChangedAssign returns true only when the value changed, so UpdateMaster runs
                    // only for a real car change; a failed save rolls back every pending change in
                    // the master row.
                    if (TableBase.ChangedAssign(m_dtRowMst, "car_code", m_car_code) && !UpdateMaster("car_code"))
                    {
                        m_dtRowMst.RejectChanges();
                    }

                    return;
                }
            }

            // For a new reservation, CustomerAfter loads the car's customer and prepares the entry
            // row.
            if (MasterIndex == -1)
            {
                // 신규
                TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);
                CustomerAfter();

                // When the customer is flagged as trade-stopped and the sale-stop check confirms
                // it, the reservation is reset and focus returns to the car box.
                if ((bool)m_dtRowCust["tradestop_yn"]
                   && CustomersTable.IsSaleStopYn(GVar.Db, m_ccode))
                {
                    ControlsUtil.PerformClick(btnNew);
                    fbCustomerCar.Focus();
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private void CustomerAfter()
        {
            // The code in the car find box is passed to RefreshCustomerInfo, which queries by car
            // code.
            RefreshCustomerInfo(fbCustomerCar.GetCodeToInt(0));

            // For a new reservation, a lone existing row is dropped so that exactly one fresh
            // entry row is added below with the current defaults.
            if (MasterIndex == -1 && m_dtTableDet.Rows.Count == 1)
                m_dtTableDet.Clear();

            if (m_dtTableDet.Rows.Count == 0)
            {
                // 거래처 선택시 필수 입력 안함
                AddNewRow();

                tableView1.MoveLastRow();
                dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
            }
            // Choosing a car is what unlocks the header controls for a new reservation.
            SetMasterEnable(true);
        }
        /// <summary>
        /// 고객차량 정보 취득 후 갱신
        /// </summary>
        /// <param name="_customerCode"></param>
        private async void RefreshCustomerInfo(int _customerCode)
        {
            // Despite the parameter name, the query filters on the car code. Info is cleared
            // first, so a failed lookup leaves m_dtRowCust null while m_ccode and m_car_code keep
            // their previous values.
            ClearCustomerInfo();
            if (_customerCode <= 0)
                return;

            StringBuilder sbSql = new StringBuilder();
            // Only the memo's first character is fetched, which is enough to tell whether a memo
            // exists for SetIndicateCustMemo.
            sbSql.Append(@"select c.code, c.cust_ocode, c.comp_name, c.comp_alias, c.telno, c.hpno, c.faxno, c.tradestop_yn, c.vattype, LEFT(c.memo, 1) AS `memo`");
            sbSql.Append(@", c.sale_dcrate AS dcrate, c.cur_recvbl AS cur_baln");
            // cur_bal is the current receivable minus the arrear amount, while cur_baln is the
            // full receivable.
            sbSql.Append(@", c.cur_recvbl - c.cur_arrear AS cur_bal ");
            sbSql.Append(@", co.ceo_name, co.biz_status, co.biz_item, co.comp_sn");

            sbSql.Append(@", c.biztype "); // 업종

            sbSql.Append(@", c.addr_m, c.addr_d"); // 주소
            sbSql.Append(@", c.ocode, c.custshare"); // 직원별보기에 따른 전표보기
            sbSql.Append(@", cc.number AS car_number, cc.car_origin, cc.name as car_name, cc.code AS car_code");
            sbSql.Append(@" from customers c");
            sbSql.Append(@" INNER JOIN customer_car cc ON c.code = cc.ccode");
            sbSql.Append(@" LEFT JOIN customer_offices co ON c.cust_ocode = co.code");

            sbSql.AppendFormat(@" where cc.code = {0}", _customerCode);
            string strSql = sbSql.ToString();

            DataTable dtTemp = GVar.Db.GetDataTable(strSql);
            if (dtTemp == null || dtTemp.Rows.Count == 0)
                return;

            // Everything up to the await runs synchronously, so callers see the new m_dtRowCust,
            // m_ccode and m_car_code as soon as this method returns to them.
            m_dtRowCust = dtTemp.Rows[0];
            m_ccode = (int)m_dtRowCust["code"];
            m_car_code = _customerCode;
            // 고객 정보로
            txtReserveName.Text = m_dtRowCust["comp_name"].ToString();
            txtReserveHpno.Text = m_dtRowCust["hpno"].ToString();

            SetIndicateCustMemo(m_dtRowCust["memo"].ToString() != string.Empty);
            // An already open memo window is switched to this customer; a closed one stays closed
            // because false is passed.
            RefreshCustomerMemoWindow(false, m_ccode, m_dtRowCust["comp_alias"].ToString());

            // Being async void, the sync call cannot be awaited or observed by the callers.
            CustomerCheckServer client = new CustomerCheckServer();
            await client.SyncData(m_ccode.ToString(), "", "","1", "");
        }

        /// <summary>
        ///
        /// </summary>
        private void ClearCustomerInfo()
        {
            // 상태 초기화
            m_dtRowCust = null;

            SetIndicateCustMemo(false);

        }
        /// <summary>
        /// 예약마스터 추가
        /// </summary>
        private bool InsertMaster()
        {
            // Same refusals as UpdateDetail, checked before anything is copied into the master
            // row.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            if (m_isClosedData)
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.");
                return false;
            }

            // 마스터 정보 assign
            if (!AssignMasterData())
                return false;

            // 헤더 테이블의 Validation
            if (!m_dbMst.IsValidInput(SaveMode.ADDNEW, m_dtRowMst))
            {
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }

            // 헤더 테이블에 insert
            if (!m_dbMst.InsertRow(m_dtRowMst))
                return false;

            // After InsertRow the row's midx holds the new key, and it becomes MasterIndex.
            MasterIndex = (int)m_dtRowMst["midx"];
            // Passing true only updates the number box and skips the rest of the header refresh.
            RefreshMaster(true);

            // 마스터 키 갱신
            m_dtTableDet.Rows[0]["midx"] = MasterIndex;

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool AssignMasterData()
        {
            // 예약마스터 해당 변수 지정
            TableBase.ChangedAssign(m_dtRowMst, "ocode", m_dtRowCust["ocode"]);
            TableBase.ChangedAssign(m_dtRowMst, "ccode", m_dtRowCust["code"]);
            TableBase.ChangedAssign(m_dtRowMst, "car_code", m_dtRowCust["car_code"]);
            TableBase.ChangedAssign(m_dtRowMst, "reserve_date", dtpOrdDate.DateTime);
            TableBase.ChangedAssign(m_dtRowMst, "reserve_time", GetDealTime(1));
            TableBase.ChangedAssign(m_dtRowMst, "reserve_end_time", GetDealTime(2));
            TableBase.ChangedAssign(m_dtRowMst, "reserve_number", m_dtRowCust["car_number"]);
            TableBase.ChangedAssign(m_dtRowMst, "reserve_name", m_dtRowCust["comp_name"].ToString());
            TableBase.ChangedAssign(m_dtRowMst, "reserve_hpno", m_dtRowCust["hpno"].ToString());
            TableBase.ChangedAssign(m_dtRowMst, "reserve_state", ControlsUtil.GetRadioButtonCheckedIndex(m_rdoOrdStates));
            TableBase.ChangedAssign(m_dtRowMst, "remarks", txtRemarks.Text);
            // Clearing IsModified keeps the remarks focus-loss handler from saving the same text a
            // second time.
            txtRemarks.IsModified = false;
            return true;
        }
        /// <summary>
        /// 헤더 갱신
        /// </summary>
        /// <param name="_fieldName"></param>
        private bool UpdateMaster(string _fieldName)
        {
            // Writes one master field for a saved reservation, stamping the current user as
            // updater first. Callers restore their control and reject changes when this returns
            // false.
            if (!CheckEditable(false))
                return false;

            // 수정자 갱신
            TableBase.ChangedAssign(m_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(m_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);
            // For data_updated the write is skipped, with success, when ChangedAssign reports no
            // change.
            if (_fieldName == "data_updated")
            {
                // 수정일은 변경되지 않으면 갱신하지 않음
                if (!TableBase.ChangedAssign(m_dtRowMst, "data_updated", DateTime.Now))
                    return true;
            }

            if (m_dbMst.IsValidInput(SaveMode.EDIT, m_dtRowMst) == false)
            {
                // 입력 오류시
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }

            // 테이블에 update
            if (m_dbMst.UpdateField(m_dtRowMst, _fieldName) == false)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="_txtBox"></param>
        /// <param name="_field"></param>
        /// <returns>에러일 때 false 리턴</returns>
        private bool UpdateMasterCommonTextBox(MjTextBox _txtBox, string _field)
        {
            // Works only for a saved master, a box the user modified, and outside RefreshMaster.
            // For example, remarks changed from "A" to "B" saves "remarks"; if the save fails, the
            // box gets "A" back from the Original version and the row is rolled back.
            if (MasterIndex != -1 && _txtBox.IsModified && !m_isRefreshMaster)
            {
                if (!TableBase.ChangedAssign(m_dtRowMst, _field, _txtBox.Text))
                    return true;

                if (!UpdateMaster(_field))
                {
                    _txtBox.Text = m_dtRowMst[_field, DataRowVersion.Original].ToString();
                    m_dtRowMst.RejectChanges();
                    return false;
                }
                _txtBox.IsModified = false;
            }

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtpOrdDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Values set by RefreshMaster are ignored.
            if (m_isRefreshMaster)
                return;

            // 마감 체크
            if (DateTime.Compare(dtpOrdDate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(string.Format("마감일({0:yyyy-MM-dd}) 이전으로 거래일자를 변경할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate));
                dtpOrdDate.EditValueChanged -= dtpOrdDate_EditValueChanged;
                dtpOrdDate.DateTime = (DateTime)e.OldValue;
                dtpOrdDate.EditValueChanged += dtpOrdDate_EditValueChanged;
                return;
            }

            // Only a saved reservation writes the date; a new one picks it up in AssignMasterData.
            if (MasterIndex != -1)
            {
                if (!TableBase.ChangedAssign(m_dtRowMst, "reserve_date", dtpOrdDate.DateTime))
                    return;

                if (!UpdateMaster("reserve_date"))
                {
                    dtpOrdDate.EditValueChanged -= dtpOrdDate_EditValueChanged;
                    dtpOrdDate.EditValue = e.OldValue;
                    dtpOrdDate.EditValueChanged += dtpOrdDate_EditValueChanged;
                    m_dtRowMst.RejectChanges();
                    return;
                }
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Remarks are saved when the box loses keyboard focus, not on each keystroke.
            UpdateMasterCommonTextBox(txtRemarks, "remarks");
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoOrdStates_Click(object sender, RoutedEventArgs e)
        {
            // All state radio buttons share this handler; the checked index becomes reserve_state.
            UpdateMasterOrdStates();
        }
        /// <summary>
        ///
        /// </summary>
        private void UpdateMasterOrdStates()
        {
            // A new reservation writes nothing here; AssignMasterData reads the checked state when
            // the master is inserted.
            if (MasterIndex != -1)
            {
                if (!TableBase.ChangedAssign(m_dtRowMst, "reserve_state", ControlsUtil.GetRadioButtonCheckedIndex(m_rdoOrdStates)))
                    return;

                UpdateMaster("reserve_state");
            }
        }
        /// <summary>
        /// 선택 또는 전체 상세내역 삭제
        /// </summary>
        private int DeleteDetail(bool _isAllDelete)
        {
            // Returns the number of lines deleted from the database. Nothing happens for an
            // unsaved reservation or when only the entry row exists.
            if (MasterIndex == -1 || m_dtTableDet.Rows.Count <= 1)
                return 0;

            bool isSelected;
            // Selects either all rows or the current/selected rows, and reports through isSelected
            // whether the user had a selection, which is used to undo it on No.
            if (!TableBase.SelectRowsToDelete(dataGrid1, m_dtTableDet, out isSelected, _isAllDelete, m_dbDet.KeyField2))
                return 0;

            // Edit 체크
            if (!CheckEditable(true))
                return 0;

            // 확인 후 삭제
            string title;
            string message;
            if (!_isAllDelete)
            {
                title = "선택삭제";
                message = string.Format("{0}\n({1}건 선택됨)", "선택된 자료를 정말로 삭제하시겠습니까?", dataGrid1.SelectedItems.Count);
            }
            else
            {
                title = "전체삭제";
                message = string.Format("{0}", "전체 내역을 정말로 삭제하시겠습니까?\n삭제 시 모든 내역이 한꺼번에 삭제됩니다.\n\n※한 줄만 삭제할 경우는 삭제할 줄에 커서를 두고 [F4] 키를 누르세요.");
            }

            if (MsgBox.ShowYesNo(message, title) == MessageBoxResult.No)
            {
                if (isSelected)
                    dataGrid1.UnselectAll();

                return 0;
            }

            // Blank rows in the selection are removed from the table only, before any keys are
            // collected.
            m_dbDet.DeleteSelectedEmptyRows(m_dtTableDet, dataGrid1);

            // Keys are copied into arrays first because the loop below removes rows from the
            // grid's source, which changes SelectedItems.
            string[] deleteHKeys = new string[dataGrid1.SelectedItems.Count];
            string[] deleteKeys = new string[dataGrid1.SelectedItems.Count];

            int i = 0;
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                deleteHKeys[i] = drv[m_dbDet.KeyField2].ToString();
                deleteKeys[i++] = drv[m_dbDet.KeyField].ToString();

            }
            MjWpfForms.ProgressDialog dlg = null;
            // The progress dialog appears only when more than one line is deleted.
            if (deleteHKeys.Length > 1)
            {
                // 다중 선택시 프로그래스바 표시
                dlg = new MjWpfForms.ProgressDialog();
                dlg.Show(this.Owner, "삭제중...", deleteHKeys.Length);
            }
            int deletedCount = 0;

            bool dbError = false;
            // Deletion stops at the first failed validation or failed delete; rows removed before
            // that stay removed in both the database and the table. For example, with three
            // selected and the second failing, the result is 1.
            for (int idx = 0; idx < deleteHKeys.Length; ++idx)
            {
                // Valid 체크
                if (m_dbDet.IsValidDelete(MasterIndex.ToString(), deleteHKeys[idx]) == false)
                {
                    // 표시
                    if (m_dbDet.LastInvalidErrMessage != string.Empty)
                        MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                    else
                        MessageBox.Show("알 수 없는 오류 발생!");

                    dbError = true;
                    break;
                }

                // 상세 테이블에서 delete
                if (!m_dbDet.DeleteRow(MasterIndex.ToString(), deleteHKeys[idx]))
                {
                    dbError = true;
                    break;
                }

                deletedCount++;
                
                GVar.Db.DataRowDelete(m_dtTableDet, deleteHKeys[idx]);

                if (dlg != null)
                {
                    dlg.Increase();
                }
            }

            if (dlg != null)
            {
                dlg.Close();
            }

            if (dbError)
            {
                return deletedCount;
            }

            // 하나만 남은 상태이고 마스터키가 -인 상태(==neg)로 남아있으면 삭제 처리
            if (m_dtTableDet.Rows.Count == 2)
            {
                // The first row's detail key is cast to int.
                int mKeyNeg = (int)m_dtTableDet.Rows[0][m_dbDet.KeyField2];
                if (mKeyNeg < 0)
                {
                    GVar.Db.DataRowDelete(m_dtTableDet, mKeyNeg);
                }
            }

            return deletedCount;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private DataRow AddNewRow(int _insertPos = -1)
        {
            // Builds a detail row at _insertPos (-1 by default). It stamps the current
            // MasterIndex, which is still -1 before the master is inserted, together with the
            // input path and the creator and updater.
            DataRow dtRow = m_dbDet.GetNewRow(m_dtTableDet, _insertPos);

            dtRow["midx"] = MasterIndex;
            dtRow["input_type"] = DataInputPath.BASIC;
            dtRow["data_creator"] = GVar.LoginUser.UserCode;
            dtRow["data_updater"] = GVar.LoginUser.UserCode;

            return dtRow;
        }

        /// <summary>
        /// 정비명 편집 중 엔터키 처리
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handles Enter only while an editor is open in the fix_name column.
            if (e.Key == Key.Return)
            {
                if (this.tableView1.ActiveEditor == null)
                    return;

                if (false == new string[] { "fix_name" }.Contains(this.dataGrid1.CurrentColumn.FieldName))
                    return;

                // 문제: Enter 로 Validation 을 호출했을 때 Value 가 empty value 이면
                // Validation 이 호출되지 않는 문제.
                string OldValue = "", NewValue = "";

                if (dataGrid1.GetFocusedValue() != null)
                {
                    OldValue = dataGrid1.GetFocusedValue().ToString();
                }

                if (this.tableView1.ActiveEditor != null && this.tableView1.ActiveEditor.EditValue != null)
                {
                    NewValue = tableView1.ActiveEditor.EditValue.ToString();
                }

                // When both values are empty, the editor value is set to 1 and back to an empty
                // string so the editor counts as changed and the column's Validate handler still
                // runs on Enter.
                if (OldValue == "" && NewValue == "")
                {
                    this.tableView1.ActiveEditor.EditValue = 1;
                    this.tableView1.ActiveEditor.EditValue = "";
                }
            }
        }
        /// <summary>
        /// 정비명에서 커밋했을 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridColumn_Pname_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRowView drv = (DataRowView)e.Row;
            // Despite the variable name, this holds the list index of the row, which is what
            // InputProduct expects.
            int rowHandle = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // A positive key marks a saved line. Saved lines may swap in only one preset, while
            // the entry row can take several.
            bool isUpdate = (int)drv[m_dbDet.KeyField2] > 0;

            FixPresetFindWindow.Params findParams = new FixPresetFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            findParams.IsAllowMultiSelect = !isUpdate;
            findParams.IsAllowProdAddNew = true;

            // The preset search is limited to the loaded customer's office, so m_dtRowCust must be
            // set.
            findParams.Ocode = (int)m_dtRowCust["ocode"];
            findParams.ParentName = m_cfgForm.GetID();
            findParams.UseParentConfig = true;

            IFindBox finder = new FixPresetTable.DataFind();
            // Opens the multi-select preset search owned by this window; its result is kept in
            // m_fixFindedTable for the cell change handler.
            m_fixFindedTable = TableBase.ShowMuitiFindWindow(finder, findParams, Window.GetWindow(this));

            if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 0)
            {
                // 데이터 변경 이벤트를 강제로 발생시킴
                if (isUpdate)
                    m_bForceCellValueChanged = true;

                // The first found preset is written through the active editor so that the
                // committed cell value is the preset name.
                if (InputProduct(rowHandle, m_fixFindedTable.Rows[0], true) == false)
                {
                    m_bForceCellValueChanged = false;
                    dataGrid1.View.HideEditor();
                    tableView1.FocusedRowHandle = e.RowHandle;

                    // 엔터키 였으면 현재 셀에 머물러 있도록
                    if (dataGrid1.IsEnterKeyPressed)
                    {
                        dataGrid1.StayCurrentCell(e);
                    }
                }
            }
            else
            {
                // With nothing picked, the editor is hidden; after Enter the cell keeps focus.
                dataGrid1.View.HideEditor();

                // 선택하지 않고 엔터로 끝낸 경우 포커스 해제
                if (dataGrid1.IsEnterKeyPressed)
                {
                    dataGrid1.StayCurrentCell(e);
                }

            }
        }
        /// <summary>
        /// 셀 값 변경시 상세 내역 추가 또는 갱신
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            object newValue = e.Value;
            DataRow dtRow = ((DataRowView)e.Row).Row;
            // A DBNull value is replaced by the column type's non-null default and written back,
            // so later comparisons and saves never see DBNull.
            if (newValue == DBNull.Value)
            {
                newValue = GVar.Db.GetDbNotNullValue(m_dtTableDet.Columns[e.Column.FieldName].DataType);
                dtRow[e.Column.FieldName] = newValue;
            }

            // 값이 같으면 강제 변경이 아닌 경우 무시
            if (e.OldValue == newValue || e.OldValue.Equals(newValue))
            {
                if (!m_bForceCellValueChanged)
                    return;
            }
            m_bForceCellValueChanged = false;

            // Edit 체크
            if (!CheckEditable(false))
            {
                RowRejectChanges(dtRow, e.RowHandle);
                return;
            }

            int listIndex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);
            // An added (unsaved) row is stored only when its name is committed; other cells wait
            // until then.
            if (dtRow.RowState == DataRowState.Added)
            {
                // 신규 행은 정비명 입력시에만 저장
                if (e.Column.FieldName != "fix_name")
                    return;

                // 마스터가 없으면 먼저 추가
                if (MasterIndex == -1 && !InsertMaster())
                {
                    dtRow.Delete();
                    AddNewRow();
                    return;
                }

                MjWpfForms.ProgressDialog dlg = null;
                // The progress dialog is shown only when the search returned more than one preset.
                if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 1)
                {
                    dlg = new MjWpfForms.ProgressDialog();
                    dlg.Show(this.Owner, "저장중...", m_fixFindedTable.Rows.Count);
                }

                int insertedCount = 0;
                int findIndex = 0;
                DataRow insRow = dtRow;
                // Saves one preset per pass. Example with three presets picked on the last row:
                // the row is inserted and a new last row appended, listIndex moves to that row,
                // InputProduct fills preset two into it, and the loop repeats; after the third
                // insert one more blank row is appended as the entry row. On a middle row a new
                // row is inserted at listIndex + 1 while presets remain.
                while (true)
                {
                    // Validation 체크
                    if (!m_dbDet.IsValidInput(SaveMode.ADDNEW, insRow))
                    {
                        if (m_dbDet.LastInvalidErrMessage != string.Empty)
                            MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                        else
                            MessageBox.Show("알 수 없는 오류 발생!");

                        // A validation failure puts the old field value back and stops; rows
                        // inserted in earlier passes stay saved.
                        insRow[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // 상세 테이블에 insert
                    if (!m_dbDet.InsertRow(insRow, m_dtRowMst, true, false))
                        break;

                    insertedCount++;

                    // 마지막 줄이면 새 줄 추가, 중간이면 다음 위치에 삽입
                    if (listIndex == m_dtTableDet.Rows.Count - 1)
                    {
                        AddNewRow();
                    }
                    else if (findIndex < m_fixFindedTable.Rows.Count - 1)
                    {
                        AddNewRow(listIndex + 1);
                    }

                    findIndex++;
                    if (findIndex >= m_fixFindedTable.Rows.Count)
                        break;

                    // 다중 선택된 다음 정비 입력
                    listIndex++;
                    insRow = m_dtTableDet.Rows[listIndex];
                    int nextHandle = dataGrid1.GetRowHandleByListIndex(listIndex);
                    InputProduct(listIndex, m_fixFindedTable.Rows[findIndex], false);

                    if (dlg != null)
                    {
                        dlg.Increase();
                    }
                }

                // Focus and selection end on the last row, which is the entry row.
                dataGrid1.UnselectAll();
                int lastIndex = m_dtTableDet.Rows.Count - 1;
                int lastHandle = dataGrid1.GetRowHandleByListIndex(lastIndex);
                dataGrid1.SelectItem(lastHandle);
                tableView1.FocusedRowHandle = lastHandle;

                if (dlg != null)
                {
                    dlg.Close();
                }
            }
            else
            {
                // An Unchanged row that still holds a Proposed version has its pending edit ended
                // first, so UpdateDetail sees the new value.
                if (dtRow.RowState == DataRowState.Unchanged && dtRow.HasVersion(DataRowVersion.Proposed))
                {
                    dtRow.EndEdit();
                }

                if (!UpdateDetail(dtRow, e.Column.FieldName, listIndex))
                {
                    dtRow.RejectChanges();
                }
            }

            // 신규 마스터가 아니면 수정일 갱신
            if (!m_isNewMaster)
            {
                UpdateMaster("data_updated");
            }
        }
        /// <summary>
        /// 행 변경 취소
        /// </summary>
        /// <param name="dtRow"></param>
        /// <param name="_rowHandle"></param>
        private void RowRejectChanges(DataRow dtRow, int _rowHandle)
        {
            // RejectChanges on an Added row removes it from the table, so a blank row is rebuilt
            // at the same list position, or appended when it was the last row (-1), and focus
            // moves on. For other rows the original values come back.
            if (dtRow.RowState == DataRowState.Added)
            {
                int insertPos = dataGrid1.GetListIndexByRowHandle(_rowHandle);
                if (insertPos == m_dtTableDet.Rows.Count - 1)
                {
                    insertPos = -1;
                }

                dtRow.RejectChanges();
                AddNewRow(insertPos);
                tableView1.MoveNextRow();
                return;
            }

            dtRow.RejectChanges();
        }
        /// <summary>
        /// 상세 갱신
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_fieldName"></param>
        /// <param name="_listindex"></param>
        /// <returns></returns>
        private bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex)
        {
            // Checks read-only and closing state again, since it is reached from the cell handler.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            if (m_isClosedData)
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.");
                return false;
            }

            // 수정자 갱신
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            if (!m_dbDet.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (m_dbDet.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }

            // Saves the line with the master row for context, passing DataInputPath.NONE as its
            // input path.
            if (!m_dbDet.UpdateRow(_dtRow, m_dtRowMst, true, DataInputPath.NONE))
                return false;

            return true;
        }
        /// <summary>
        /// 찾은 정비 정보를 상세 행에 입력
        /// </summary>
        /// <param name="listindex"></param>
        /// <param name="prodFindedRow"></param>
        /// <param name="isActiveEditor"></param>
        /// <returns></returns>
        private bool InputProduct(int listindex, DataRow prodFindedRow, bool isActiveEditor)
        {
            DataRow dtRowDetail = m_dtTableDet.Rows[listindex];
            // New rows carry a negative key, while saved rows have a positive seq.
            int seq = (int)dtRowDetail[m_dbDet.KeyField2]; //자료에 새로 추가된건지는 Key가 -인지 체크
            int ocode = (int)m_dtRowMst["ocode"];
            int ccode = m_ccode;

            int pcode = Convert.ToInt32(prodFindedRow["fcode"]);
            dtRowDetail["fcode"] = pcode;

            TaxType taxType = (TaxType)Convert.ToSByte(prodFindedRow["tax_type"]);
            int vatType = Convert.ToInt32(m_dtRowCust["vattype"].ToString());

            // When called from validation the name goes into the open editor, so the committed
            // cell gets it; for extra multi-select rows it is written to the row directly.
            if (isActiveEditor)
            {
                dataGrid1.View.ActiveEditor.EditValue = prodFindedRow["fname"];
            }
            else
            {
                dtRowDetail["fix_name"] = prodFindedRow["fname"];
            }

            dtRowDetail["gong_amt"] = prodFindedRow["price"];
            dtRowDetail["fcomment"] = prodFindedRow["fcomment"];
            dtRowDetail["car_origin_nm"] = prodFindedRow["car_origin_nm"];

            // A customer with zero-rate VAT turns a normally taxed preset into zero-rate; every
            // other pairing keeps the preset's tax type. For example, customer vattype ZERO_TAX
            // and preset NORMAL_TAX gives ZERO_TAX.
            if (vatType == (int)TaxCalculateType.ZERO_TAX && taxType == TaxType.NORMAL_TAX)
            {
                dtRowDetail["tax_type"] = TaxType.ZERO_TAX;
            }
            else
            {
                dtRowDetail["tax_type"] = prodFindedRow["tax_type"];
            }

            // 중복 정비 알림
            if (m_cfgForm.GetValue("예약정비중복알림", "False") == "True" && m_dtTableDet.Rows.Count >= 2 && pcode > 1)
            {
                if (dtRowDetail["midx"] != DBNull.Value)
                {
                    int iMidx = (int)dtRowDetail["midx"];
                    int iCountPcode = m_dtTableDet.Select(string.Format("fcode = {0} AND midx = {1} and seq <> {2}", pcode, iMidx, dtRowDetail["seq"])).Length;
                    if (iCountPcode >= 1)
                    {
                        MsgBox.ShowInformation("중복된 정비가 있습니다.\n중복정비: " + prodFindedRow["fname"]);
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableView1_GotFocus(object sender, RoutedEventArgs e)
        {
            // When only the entry row exists, the editor opens as soon as the grid gets focus.
            if (m_dtTableDet != null && m_dtTableDet.Rows.Count == 1 && this.tableView1.ActiveEditor == null)
            {
                this.tableView1.ShowEditor(true);
            }
            m_bFirstGridFocus = false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // Moving down onto the last row while the Down key is held also jumps to the first
            // tab-stop column.
            dataGrid1.RowChangedSelection(e);
            
            // 아래로 눌러서 마지막 라인에 왔다가 tab키로 처음으로 이동시키는 코드
            if (e.OldItem != null && e.NewItem != null)
            {
                if (e.NewItem == dataGrid1.GetRowByListIndex(m_dtTableDet.Rows.Count - 1) && Keyboard.IsKeyDown(Key.Down))
                {
                    GridColumn column = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                    if (dataGrid1.CurrentColumn != column)
                    {
                        dataGrid1.CurrentColumn = column;
                    }
                }
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid1_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            // Column changes before load, or to no column, are ignored.
            if (!IsLoaded || e.NewColumn == null)
                return;

            // Acts only on the first grid focus or when Enter drove the move.
            if (m_bFirstGridFocus || Keyboard.IsKeyDown(Key.Return) || dataGrid1.IsEnterKeyPressed)
            {
                if (m_bMoveLastRow)
                {
                    // A pending move-to-last-row request is used up here. Focus goes to the last
                    // row's first tab-stop column with the selection reset, and the editor opens
                    // on the first tick of a 100 ms timer if none is active.
                    m_bMoveLastRow = false;

                    tableView1.MoveLastRow();
                    dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                    dataGrid1.UnselectAll();
                    dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(100);
                    timer.Start();
                    timer.Tick += (sender2, args) =>
                        {
                            timer.Stop();
                            if (this.tableView1.ActiveEditor == null)
                                tableView1.ShowEditor(true);
                        };
                    return;
                }

                // 해당 셀이 이동될수 없는 셀이면 다음 셀로 자동 이동함
                if (!IsTabStopColumn(e.NewColumn.FieldName))
                {
                    tableView1.MoveNextCell();
                }

                tableView1.ShowEditor(true);
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        private bool IsTabStopColumn(string _fieldName)
        {
            // For example, the option text "fix_name;gong_amt" makes exactly those two columns tab
            // stops.
            if (m_gridTabStops == null)
                return true;

            return m_gridTabStops.Contains(_fieldName);
        }
        /// <summary>
        ///
        /// </summary>
        private void CellButtonClick()
        {
            // Runs the status cell button for a saved line; unsaved reservations and rows with seq
            // 0 are ignored.
            if (MasterIndex == -1)
                return;

            int rowHandle = tableView1.FocusedRowHandle;

            DataRowView drv = dataGrid1.GetRow(rowHandle) as DataRowView;
            if (drv == null)
                return;

            int seq = (int)drv[m_dbDet.KeyField2];
            if (seq == 0)
                return;

            if (dataGrid1.CurrentColumn.FieldName == "status")
            {
                dataGrid1.GetCellValue(rowHandle, "status");

                // 다른 사용자에 의해 변경 되었는지 확인
                string sql = string.Format("SELECT dest_midx, dest_seq FROM {0} WHERE midx={1} AND seq={2}", DET_TABLE_NAME, drv[m_dbDet.KeyField], drv[m_dbDet.KeyField2]);

                DataTable destTable = GVar.Db.GetDataTable(sql);
                if (destTable != null && destTable.Rows.Count > 0)
                {
                    int destMidx = Convert.ToInt32(destTable.Rows[0]["dest_midx"]);
                    int destSeq = Convert.ToInt32(destTable.Rows[0]["dest_seq"]);

                    if (Convert.ToInt32(drv["dest_midx"]) != destMidx || Convert.ToInt32(drv["dest_seq"]) != destSeq)
                    {
                        MsgBox.ShowInformation("다른 사용자가 이미 해당 항목을 정비완료처리 하였습니다.");
                        RefreshDataTable(MasterIndex);
                        return;
                    }

                    // 팝업 윈도우 활성화
                    ReserveFixSubDetailWindow frame = new ReserveFixSubDetailWindow(MasterIndex, seq);
                    frame.Owner = this.Owner;
                    bool? okCancel = frame.ShowDialog();
                    if (okCancel == true)
                    {
                        // 차량번호를 잘못 입력하였을 경우 변경 가능하도록
                        if (!string.IsNullOrEmpty(frame.ResultCarCode))
                        {
                            m_car_code = GMod.ConvertToInt(frame.ResultCarCode);
                            RefreshCustomerInfo(m_car_code);
                            
                            fbCustomerCar.SetTextCode(m_car_code, CustomerCarTable.GetName(m_car_code.ToString(), GVar.Db));
                            
                            // The car change is applied to the master row in memory and accepted,
                            // so later ChangedAssign comparisons start from the new car.
                            if (m_dtRowMst != null)
                            {
                                m_dtRowMst["car_code"] = m_car_code;
                                // 방문예약의 경우 reserve_number를 체크해줌
                                m_dtRowMst["reserve_number"] = fbCustomerCar.Text;
                                m_dtRowMst.AcceptChanges();
                            }
                        }
                        
                        // 남은 행이 하나 이하면 전체 갱신
                        var source = dataGrid1.ItemsSource as DataTable;
                        if (source != null)
                        {
                            // When at most one saved line (key above 0) remains, the stored
                            // reserve_state is re-read, put on the radios when positive, and the
                            // whole sheet is reloaded; otherwise only this line is refreshed.
                            if (source.AsEnumerable().Count(r => r.Field<int>(this.m_dbDet.KeyField2) > 0) <= 1)
                            {
                                int iReserveState = GMod.ConvertToInt(GVar.Db.ExecuteScalar(string.Format("SELECT reserve_state FROM reserve_m WHERE midx = {0}", MasterIndex), false));

                                if (iReserveState > 0)
                                {
                                    ControlsUtil.SetRadioButtonCheckedIndex(m_rdoOrdStates, iReserveState);
                                }
                                
                                RefreshSheet();
                            }                            
                            else
                                RefreshSheetRow(seq);
                        }
                        else
                            RefreshSheet();
                    }
                }
            }


        }
        /// <summary>
        /// 복사
        /// </summary>
        /// <returns></returns>
        private bool DataCopy()
        {
            return true;
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="_isShowWindow"></param>
        /// <param name="_ccode"></param>
        /// <param name="_cname"></param>
        private void RefreshCustomerMemoWindow(bool _isShowWindow, int _ccode, string _cname)
        {
            // Keeps a single memo window. A new one opens only when asked; an existing one is
            // always switched to the given customer and focused.
            Window exitWindow = ControlsUtil.GetExistWindow(typeof(CustomerMemoWindow));
            if (exitWindow == null)
            {
                if (_isShowWindow)
                {
                    exitWindow = new CustomerMemoWindow(_ccode, _cname);
                    exitWindow.Show();
                }
            }
            else
            {
                ((CustomerMemoWindow)exitWindow).ChangeCustomer(_ccode, _cname);
                exitWindow.Focus();
            }
        }
        /// <summary>
        /// 고객 메모 존재 여부 표시
        /// </summary>
        /// <param name="_isExistMemo"></param>
        private void SetIndicateCustMemo(bool _isExistMemo)
        {
            // The memo button turns bold while the customer has a memo.
            if (_isExistMemo)
            {
                btnMemo.FontWeight = FontWeights.Bold;
                return;
            }
            btnMemo.FontWeight = FontWeights.Normal;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCustInfo_Click(object sender, RoutedEventArgs e)
        {
            // A car must be chosen. The car code and the find-box code are both passed, and both
            // must be positive before the car window opens.
            if (fbCustomerCar.Code == "")
            {
                MessageBox.Show("고객차량 정보를 선택해주세요.");
                return;
            }
            ShowCustomerCarInfoWindow(m_car_code, fbCustomerCar.GetCodeToInt(0));
        }
        /// <summary>
        /// 고객차량정보를 표시하는 창을 열어줌
        /// </summary>
        /// <param name="_car_code"></param>
        /// <param name="_ccode"></param>
        private void ShowCustomerCarInfoWindow(int _car_code, int _ccode)
        {
            if (_car_code <= 0 || _ccode <= 0)
            {
                MsgBox.ShowInformation("고객정보가 입력되지 않았습니다.");
                return;
            }

            // Opens the customer car window in edit mode for the reservation's car.
            CustomerCarSaveWindow window = new CustomerCarSaveWindow(SaveMode.EDIT) { Code = _car_code.ToString(), Owner = this.Owner };
            window.ShowDialog();

        }

        /// <summary>
        /// Looks up bomlist children of the product. Only when none exist is the product treated as
        /// a leaf: its codes, name, stock summed at store 1, main supplier for the login office and
        /// type name are added to dtResult with the requested quantity, and one map row per (pcode,
        /// midx, seq) is added. When child rows exist, dtResult comes back unchanged.
        /// </summary>
        private DataTable GetLowestSubItemsDataTable(string _pcode, double _qty, DataTable dtResult, int _midx, int _seq, DataTable dtMapTable)
        {
            int pcodeKey;
            int pcodeValue = GMod.ConvertToInt(_pcode);
            string subQuery = "SELECT pscode, qty FROM bomlist WHERE pcode = " + pcodeValue;
            DataTable tempTable = GVar.Db.GetDataTable(subQuery);
            if (tempTable == null || tempTable.Rows.Count == 0)
            {
                subQuery = "SELECT p.code1, p.code2, p.name, p.norm, c.code AS ccode, c.code1 AS cust_buy_code, c.comp_name AS cust_buy_name, p.tax_yn, SUM(sc.qty) AS jqty, pt.name AS prod_type_name";
                subQuery += " , p.user_define1 ";
                subQuery += " FROM product_m AS p";
                subQuery += " LEFT JOIN stock_current AS sc ON p.code = sc.pcode AND sc.scode = 1";
                subQuery += " LEFT JOIN product_buy AS b ON p.code = b.pcode AND main_yn = 1 AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString();
                subQuery += " LEFT JOIN customers AS c ON b.ccode = c.code";
                subQuery += " LEFT JOIN product_type as pt on p.prod_type = pt.code ";
                subQuery += " WHERE p.code = " + pcodeValue;
                DataRow tempRow = GVar.Db.GetDataRow(subQuery);
                if (tempRow != null)
                {
                    DataRow addRow = dtResult.NewRow();
                    addRow["pcode"] = _pcode;
                    addRow["code1"] = tempRow["code1"].ToString();
                    addRow["code2"] = tempRow["code2"].ToString();
                    addRow["pname"] = tempRow["name"].ToString();
                    addRow["pnorm"] = tempRow["norm"].ToString();
                    addRow["ordqty"] = _qty;
                    addRow["jqty"] = GMod.ConvertToDouble(tempRow["jqty"].ToString());
                    addRow["ccode"] = GMod.ConvertToInt(tempRow["ccode"].ToString());
                    addRow["cust_buy_code"] = tempRow["cust_buy_code"].ToString();
                    addRow["cust_buy_name"] = tempRow["cust_buy_name"].ToString();
                    addRow["tax_yn"] = tempRow["tax_yn"].ToString();
                    addRow["prod_type_name"] = tempRow["prod_type_name"].ToString();
                    addRow["user_define1"] = tempRow["user_define1"].ToString();
                    dtResult.Rows.Add(addRow);

                    pcodeKey = Convert.ToInt32(_pcode);
                    // The map table gets a row only when this product, master and line combination
                    // is not in it yet.
                    if (!dtMapTable.AsEnumerable().Any(r => (int)r["pcode"] == pcodeKey && (int)r["midx"] == _midx && (int)r["seq"] == _seq))
                    {
                        DataRow map = dtMapTable.NewRow();
                        map["pcode"] = pcodeKey;
                        map["midx"] = _midx;
                        map["seq"] = _seq;
                        dtMapTable.Rows.Add(map);
                    }
                }

                return dtResult;
            }
            return dtResult;

        }

        private void btnProdFilter_Click(object sender, RoutedEventArgs e)
        {
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                MsgBox.ShowInformation("필터할 정비내역이 없습니다.");
                return;
            }

            // The last filter text is offered as the default and saved again when used.
            string filtertext = MjWpfForms.InputBox.Show(this.Owner, "내역에서 찾을 상품명을 입력하세요.", m_cfgForm.GetValue("정비필터_TEXT", string.Empty), "정비필터");
            if (!string.IsNullOrWhiteSpace(filtertext))
            {
                m_cfgForm.SetValue("정비필터_TEXT", filtertext);
                // Filters fix_name with LIKE; single quotes are doubled so the text stays inside
                // the filter string literal. With no visible match, the filter is cleared and a
                // message shows.
                dataGrid1.FilterString = "[fix_name] LIKE '%" + filtertext.Replace("'", "''") + "%'";
                if (dataGrid1.VisibleRowCount == 0)
                {
                    MsgBox.ShowInformation("전표내역에 입력한 정비가 없습니다. " + filtertext);
                    dataGrid1.FilterString = string.Empty;
                    return;
                }
            }
            else
            {
                // An empty or whitespace answer removes the filter.
                dataGrid1.FilterString = string.Empty;
                return;
            }
        }

        /// <summary>
        /// Type 1 reads the start time box and type 2 the end time box; any other value gives an
        /// empty string. If the text contains a space, the six characters from the last space are
        /// taken and trimmed, so "AM 09:30" gives "09:30", while text without a space such as
        /// "14:00" is returned as is.
        /// </summary>
        string GetDealTime(int iType)
        {
            string strDealTime = string.Empty;

            if (iType == 1) //시작 시간
            {
                if (txtReserve_time.EditValue != null)
                {
                    string strReserveTime = txtReserve_time.Text.ToString();
                    int index1 = strReserveTime.LastIndexOf(" ");

                    if (index1 != -1)
                    {
                        strReserveTime = strReserveTime.Substring(index1, 6).Trim();
                    }

                    strDealTime = strReserveTime;
                }
            }
            else if (iType == 2) //종료시간
            {
                if (txtReserve_end_time.EditValue != null)
                {
                    string strReserveTime = txtReserve_end_time.Text.ToString();
                    int index1 = strReserveTime.LastIndexOf(" ");

                    if (index1 != -1)
                    {
                        strReserveTime = strReserveTime.Substring(index1, 6).Trim();
                    }

                    strDealTime = strReserveTime;
                }
            }
            return strDealTime;
        }

        private void txtReserve_time_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Shared by both time boxes, with the field chosen by control name; it works only for
            // a saved reservation and outside RefreshMaster.
            if (m_isRefreshMaster || MasterIndex == -1)
                return;

            TextEdit txt = sender as TextEdit;

            if (txt == null)
                return;

            string fieldname = txt.Name == "txtReserve_time" ? "reserve_time" : "reserve_end_time";


            // Validation 체크
            if (TableBase.ChangedAssign(m_dtRowMst, fieldname, txt.Text))
            {
                UpdateMaster(fieldname);
            }
        }

        private void txtReserve_time_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in a time box moves focus to the next control and is marked handled so it goes
            // no further.
            if (e.Key == Key.Return)
            {
                UIElement elem = e.OriginalSource as UIElement;
                if (elem != null)
                {
                    elem.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }
        private void txtReserve_end_time_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UIElement elem = e.OriginalSource as UIElement;
                if (elem != null)
                {
                    elem.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }

        private void txtReserve_time_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_isRefreshMaster || MasterIndex == -1)
                return;

            TextEdit txt = sender as TextEdit;

            if (txt == null)
                return;

            string fieldname = txt.Name == "txtReserve_time" ? "reserve_time" : "reserve_end_time";

            // Validation 체크

            string pValue = string.Empty;
            // A DateTime edit value is stored as "HH:mm"; otherwise the box text is stored as
            // typed.
            if (txt.EditValue is DateTime)
            {
                DateTime edit = (DateTime)txt.EditValue;
                pValue = edit.ToString("HH:mm");
            }
            else
            {
                pValue = txt.Text;
            }


            if (TableBase.ChangedAssign(m_dtRowMst, fieldname, pValue))
            {
                UpdateMaster(fieldname);
            }
        }
        /// <summary>
        /// Returns the new sale slip's midx, or -1 when checks fail, the user cancels or no sale
        /// slip was made. The authority entry is looked up with the biz mode.
        /// </summary>
        private int ExportToSaleAllMain(bool isExportSelRows)
        {
            // 권한명 동적
            if (!GVar.Auth.CheckAuth("Reserve_ExpAll", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, true))
                return -1;

            // 초기체크 후 출고 데이터 갱신시작
            if (MasterIndex == -1 || m_dtTableDet.Rows.Count <= 1)
            {
                MsgBox.ShowInformation("일괄 정비완료 처리 할 자료를 먼저 검색하세요.");
                return -1;
            }

            //-------------------------------------------------------
            DataRow[] dwRows;
            if (!isExportSelRows)
            {
                string strFilter = string.Empty;
                // The bulk path exports every saved line (seq above 0; the blank entry row has a
                // negative seq) that has never been exported (dest keys 0/0), in seq order.
                strFilter = "seq > 0 AND dest_midx = 0 AND dest_seq = 0";
                string strSort = "seq";

                dwRows = m_dtTableDet.Select(strFilter, strSort);
                if (dwRows.Length == 0)
                {
                    MsgBox.ShowInformation("정비완료 처리할 자료가 없습니다.");
                    return -1;
                }
            }
            else
            {
                // In selected mode the entry row and blank rows are unselected first, so only real
                // lines can be exported.
                int cnt = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
                dataGrid1.UnselectItem(cnt);

                // 선택한 항목을 가져옴
                m_dbDet.UnSelectEmptyRows(m_dtTableDet, dataGrid1);
                if (dataGrid1.SelectedItems.Count == 0)
                {
                    MsgBox.ShowInformation("정비 처리할 항목을 선택해주세요.");
                    return -1;
                }
                foreach (DataRowView drv in dataGrid1.SelectedItems)
                {
                    // A selected line that already holds sale keys stops the export and gets focus
                    // so the user can see it.
                    if ((int)drv["dest_midx"] > 0 || (int)drv["dest_seq"] > 0)
                    {
                        int I = m_dtTableDet.Rows.IndexOf(drv.Row);
                        tableView1.FocusedRowHandle = dataGrid1.GetRowHandleByListIndex(I);
                        MsgBox.ShowInformation("이미 정비 처리된 자료가 선택되었습니다.");
                        return -1;
                    }
                }
                dwRows = dataGrid1.SelectedItems.Cast<DataRowView>().Select(dr => dr.Row).ToArray();
            }
            //--------------------------------------------------------------

            ReserveSaveFixAllDialog dialog = new ReserveSaveFixAllDialog(m_dtRowMst, isExportSelRows);
            dialog.Owner = this.Owner;
            dialog.ResultCcode = m_ccode;

            // The reservation number is compared with the registered name of the current car. A
            // mismatch asks whether to register a new car, pick an existing one, or cancel.
            if (txtReserveNumber.Text != CustomerCarTable.GetName(m_car_code.ToString(), GVar.Db))
            {
                MessageBoxResult result = MsgBox.ShowYesNoCancel("예약한 차번호는 등록되지 않은 차번호입니다. 차량 번호를 새로 입력하시겠습니까? \r\n\r\n신규 차량 등록은 [예] \r\n기존 차량에서 선택은 [아니오] \r\n정비처리 취소는 [취소]를 선택해 주십시오.");
                if (result == MessageBoxResult.Yes)
                {
                    DataTable findTable = null;
                    // The customer's existing cars are loaded and passed to the car window, which
                    // opens in add mode with the typed number as its default text.
                    m_dbCar.LoadDataTable(out findTable, 1, m_ccode);
                    CustomerCarSaveWindow carSaveWindow = new CustomerCarSaveWindow(SaveMode.ADDNEW);
                    carSaveWindow.Owner = this.Owner;
                    carSaveWindow.AddNewDefaultText = txtReserveNumber.Text;
                    carSaveWindow.IsExternalReturn = true;
                    carSaveWindow.ExternalCarInfoTable = findTable;
                    carSaveWindow.ExternalCCode = (int)m_dtRowMst["ccode"];
                    carSaveWindow.ShowDialog();

                    // An empty or "-1" code from the car window means no car was saved, and the
                    // export stops.
                    if (string.IsNullOrEmpty(carSaveWindow.Code) || carSaveWindow.Code == "-1")
                    {
                        return -1;
                    }

                    m_car_code = GMod.ConvertToInt(carSaveWindow.Code);
                    m_ccode = (int)m_dtRowMst["ccode"];
                }
                else if (result == MessageBoxResult.No)
                {
                    // The car search repeats until a car is picked or the user declines to try
                    // again.
                    do
                    {
                        CustomerCarFindWindow.Params findParams = new CustomerCarFindWindow.Params(string.Empty);
                        findParams.CCode = m_dtRowMst["ccode"].ToString();
                        findParams.CustomerName = CustomersTable.GetName(m_dtRowMst["ccode"].ToString(), GVar.Db);

                        DataTable dtResult = TableBase.ShowMuitiFindWindow(new CustomerCarTable.DataFind(), findParams, Window.GetWindow(this));
                        if (dtResult != null && dtResult.Rows.Count > 0)
                        {
                            m_car_code = GMod.ConvertToInt(dtResult.Rows[0]["code"].ToString());
                            m_ccode = (int)m_dtRowMst["ccode"];
                            break;
                        }
                        else
                        {
                            if (MsgBox.ShowYesNo("차량번호를 선택하지 않으셨습니다. \r\n차량번호를 선택하지 않으면 정비처리할 수 없습니다. \r\n\r\n다시 선택하시겠습니까?") == MessageBoxResult.No)
                            {
                                return -1;
                            }
                        }
                    } while (true);
                }
                else
                { return -1; }

                // The chosen codes go to the dialog, the customer info and find box are reloaded,
                // and for a saved reservation the new car is written to the master; a failed save
                // rolls back and aborts.
                dialog.ResultCarCode = m_car_code;
                dialog.ResultCcode = m_ccode;

                RefreshCustomerInfo(dialog.ResultCarCode);
                if (m_dtRowCust != null)
                {
                    fbCustomerCar.SetTextCode(m_car_code, CustomerCarTable.GetName(m_car_code.ToString(), GVar.Db));
                }

                if (MasterIndex != -1)
                {
                    if (!TableBase.ChangedAssign(m_dtRowMst, "car_code", m_car_code))
                        return -1;

                    if (!UpdateMaster("car_code"))
                    {
                        m_dtRowMst.RejectChanges();
                        return -1;
                    }
                }
            }
            else
            {
                dialog.ResultCarCode = m_car_code;
            }

            bool? showDlg = dialog.ShowDialog();
            if (showDlg == true)
            {
                DateTime destDate = dialog.ResultDate;
                bool exportToSale = dialog.ResultIsExportSale;
                bool jumpToSale = dialog.ResultJumpToSale;
                bool insertProd = dialog.ResultInsertProd;

                int empcode = dialog.ResultEmp;

                int destMidx = -1;
                int destSeq = -1;


                // 처리할 대상이 남아 있는지 체크해줌
                string sql = string.Format(@"SELECT * FROM {0} WHERE midx={1}", DET_TABLE_NAME, MasterIndex);
                DataTable tempTable = GVar.Db.GetDataTable(sql);
                bool hasTarget = false; // 처리할 항목이 있으면 true

                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    foreach (DataRow dr1 in dwRows)
                    {
                        if (dr1.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }

                        int destStauts = Convert.ToInt32(dr1["seq"]);

                        DataRow[] dsRows = tempTable.Select(string.Format("seq={0}", destStauts));

                        if (dsRows.Length == 0 || Convert.ToInt32(dsRows[0]["dest_midx"]) <= 0)
                        {
                            hasTarget = true;
                        }
                    }
                }

                if (!hasTarget)
                {
                    MsgBox.ShowInformation("모든 항목이 이미 처리되었거나 정비 처리할 대상이 없습니다.");
                    return -1;
                }

                // 헤더 테이블 정보
                DataRow dtRowMst = null;
                // The sale master is created only when the dialog asked for a sale export; -1 from
                // ExportToSaleMaster aborts before any line is written.
                if (exportToSale)
                {
                    TableBase workTableMst = new SaleMstTable(GVar.Db, m_bizMode);
                    DataTable workTableMstData = null;

                    if (workTableMstData == null)
                    {
                        workTableMstData = GVar.Db.GetEmptyDataTable(workTableMst.TableName);
                        dtRowMst = workTableMst.GetNewRow(workTableMstData);

                        destMidx = ExportToSaleMaster(workTableMst, dtRowMst, destDate); //전표 저장

                        if (destMidx == -1)
                        {
                            return -1;
                        }
                    }
                }

                // 데이터 출고
                TableBase workTableDet = null;
                DataTable workTableDetData = null;
                int saleSeq = 1;

                if(exportToSale)
                {
                    workTableDet = new SaleDetTable(GVar.Db, m_bizMode);
                    workTableDetData = GVar.Db.GetEmptyDataTable(workTableDet.TableName);
                }

                MjWpfForms.ProgressDialog dlg = new MjWpfForms.ProgressDialog();
                dlg.Show(this.Owner, "일괄 정비완료 처리 중..", dwRows.Length);
                // 출고 상세 데이터
                for (int idx = 0; idx < dwRows.Length; ++idx)
                {
                    if(exportToSale)
                    {
                        destSeq = idx + saleSeq;
                        DataRow dtRowDet = workTableDet.GetNewRow(workTableDetData);

                        // A failed line closes the progress dialog and aborts; lines written
                        // before it stay saved.
                        if (!ExportToSaleDetail(destSeq, dwRows[idx], dtRowDet, dtRowMst, workTableDet, empcode, insertProd)) //정비전표를 출고상세로 저장
                        {
                            dlg.Close();
                            return -1;
                        }

                        // 선택한 항목 갱신 (정비중으로 변경)
                        m_dbDet.FixUpdate(dwRows[idx], destMidx, destSeq, 2 ,"");
                    }

                    // Without a sale export the loop only advances the progress bar, and destMidx
                    // stays -1.
                    dlg.Increase();
                }

                dlg.Close();

                // The stored reserve_state is re-read after the export and put on the radios when
                // it is positive.
                int iReserveState = GMod.ConvertToInt(GVar.Db.ExecuteScalar(string.Format("SELECT reserve_state FROM reserve_m WHERE midx = {0}", MasterIndex), false));

                if (iReserveState > 0)
                {
                    ControlsUtil.SetRadioButtonCheckedIndex(m_rdoOrdStates, iReserveState);
                }

                MjWpfForms.FloatMsg.Show("처리가 완료되었습니다.", this);

                // 거래명세표 화면으로 이동할 필요가 있는지
                if (exportToSale && jumpToSale)
                {
                    // Opens the sale screen for the new slip; if MdiChildShow returns a different,
                    // already open instance, that instance is reloaded to the new slip instead.
                    SaleSaveUC sellWindow = new SaleSaveUC(m_bizMode, destMidx);
                    var w = (MainWindow)(Application.Current.MainWindow);
                    MdiChildCommon activeMdiChild = w.MdiChildShow(sellWindow); // 기존 창이 있으면 재 활용

                    if( activeMdiChild != null && activeMdiChild != sellWindow )
                    {
                        ((SaleSaveUC)activeMdiChild).RefreshDataTable(destMidx, -1, -1);
                    }
                }

                return destMidx;
            } //showdlg

            return -1;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_dbMst"></param>
        /// <param name="_dtRowMst"></param>
        /// <param name="_destDate"></param>
        /// <returns></returns>
        private int ExportToSaleMaster(TableBase _dbMst, DataRow _dtRowMst, DateTime _destDate)
        {

            // The sale master takes the dialog's date, the current customer and car codes, the
            // reservation's office and remarks, and the car number looked up by car code, with
            // ORDER_EXPORT as its input path.
            _dtRowMst["dealdate"] = _destDate; //외부에서 매개변수로 받아와서
            _dtRowMst["ccode"] = m_ccode;
            _dtRowMst["car_code"] = m_car_code;
            _dtRowMst["ocode"] = m_dtRowMst["ocode"];
            _dtRowMst["input_type"] = DataInputPath.ORDER_EXPORT;
            _dtRowMst["remarks"] = txtRemarks.Text;
            _dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            _dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            _dtRowMst["car_number"] = CustomerCarTable.GetName(m_car_code.ToString(), GVar.Db);
            // 마스터 테이블 Validation
            if (!_dbMst.IsValidInput(SaveMode.ADDNEW, _dtRowMst))
            {
                // 실패
                if (_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return -1;
            }

            // 마스터 테이블에 Insert
            if (!_dbMst.InsertRow(_dtRowMst))
                return -1;

            // After InsertRow the new sale master's midx is read back from the row.
            return (int)_dtRowMst["midx"];
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_saleSeq"></param>
        /// <param name="_dtRowSourceDet"></param>
        /// <param name="_dtRowSaleDet"></param>
        /// <param name="_dtRowSaleMst"></param>
        /// <param name="_dbSaleDet"></param>
        /// <param name="_iEmp"></param>
        /// <param name="_insertProd"></param>
        /// <returns></returns>
        private bool ExportToSaleDetail(int _saleSeq, DataRow _dtRowSourceDet, DataRow _dtRowSaleDet, DataRow _dtRowSaleMst, TableBase _dbSaleDet, int _iEmp = 0, bool _insertProd = false)
        {
            //계산서별 세액 계산하기 : 과세, 면세(비과세), 영세, 영세(승인번호(영세구분코드)) 네 종류로 나뉜다. 

            TaxCalculateType taxCalcType = (TaxCalculateType)Convert.ToSByte(m_dtRowCust["vattype"]);
            // Tax type follows the same rule as InputProduct: a zero-rate customer turns a
            // normally taxed line into zero-rate.
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRowSourceDet["tax_type"]);

            TaxType outTaxType;
            if (taxCalcType == TaxCalculateType.ZERO_TAX && taxType == TaxType.NORMAL_TAX)
            {
                outTaxType = TaxType.ZERO_TAX;
            }
            else
            {
                outTaxType = taxType;
            }

            // 출고 금액 계산
            double outSupplyValue = 0d;
            double outStaxValue = 0d;
            double outDcValue = 0d;
            double outTaxedValue = 0d;

            // gong_amt is unboxed as double. GetAmtVatTot splits the price into supply, VAT and
            // total using the source tax type and the customer's calculation type; the discount
            // goes in by value as 0.
            double price = (double)_dtRowSourceDet["gong_amt"];
            FnPrice.GetAmtVatTot(price, taxType, taxCalcType, out outSupplyValue, out outStaxValue, out outTaxedValue, outDcValue, m_bizMode);

            // 출고 상세 데이터
            _dtRowSaleDet["midx"] = _dtRowSaleMst["midx"];
            _dtRowSaleDet["seq"] = _saleSeq;
            _dtRowSaleDet["tax_type"] = outTaxType;
            _dtRowSaleDet["fcode"] = _dtRowSourceDet["fcode"];
            _dtRowSaleDet["fname"] = _dtRowSourceDet["fix_name"];
            _dtRowSaleDet["fcomment"] = _dtRowSourceDet["fcomment"];

            _dtRowSaleDet["price"] = price;
            _dtRowSaleDet["sup_amt"] = outSupplyValue;
            _dtRowSaleDet["vat"] = outStaxValue;
            _dtRowSaleDet["dc"] = outDcValue;
            _dtRowSaleDet["tot_amt"] = outTaxedValue;

            // The employee chosen in the dialog is the charge employee; 0 falls back to the login
            // user.
            _dtRowSaleDet["charge_code"] = _iEmp == 0 ? GVar.LoginUser.UserCode : _iEmp;
            _dtRowSaleDet["input_type"] = DataInputPath.ORDER_EXPORT;
            _dtRowSaleDet["data_creator"] = GVar.LoginUser.UserCode;
            _dtRowSaleDet["data_updater"] = GVar.LoginUser.UserCode;

            // Validation 체크
            if (!_dbSaleDet.IsValidInput(SaveMode.ADDNEW, _dtRowSaleDet))
            {
                if (_dbSaleDet.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(_dbSaleDet.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }

            // 출고 상세 데이터 입력
            if (!_dbSaleDet.InsertRow(_dtRowSaleDet, new object[] { _dtRowSaleMst, _insertProd }))
                return false;



            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportToSaleAll_Click(object sender, RoutedEventArgs e)
        {
            long unsavedCount = 0;
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if (drv.Row.RowState.ToString() == "Unchanged")
                {
                    unsavedCount++;
                }
            }

            // Both export buttons share this handler; only the all-rows path reloads the sheet
            // afterwards.
            if (sender == btnExportToSaleSel)
            {
                ExportToSaleAllMain(true);
                return;
            }
            else
            {
                ExportToSaleAllMain(false);
                RefreshSheet();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Queued on the dispatcher so CellButtonClick runs after the cell button's click has
            // finished processing.
            this.Dispatcher.BeginInvoke(new Action(CellButtonClick));
        }

        private void dataGrid1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // 진행상태 셀의 값을 계산하여 출력함
            if (e.IsGetData && e.Column.FieldName == "status")
            {
                // Computes the status text from the line's sale keys and the master's
                // reserve_state. Keys both above 0 give the state-2 or state-3 label, or empty for
                // other states; both -1 give the cancelled label; both 0 or DBNull keep the
                // default label. For example, keys 12/3 with state 3 show the state-3 label.
                string statusString = "미진행";

                object destMidx = e.GetListSourceFieldValue("dest_midx");
                object destSeq = e.GetListSourceFieldValue("dest_seq");
                object orderState = e.GetListSourceFieldValue("reserve_state");

                if (destMidx != DBNull.Value && destSeq != DBNull.Value)
                {
                    int destMidxInt = Convert.ToInt32(destMidx);
                    int destSeqInt = Convert.ToInt32(destSeq);
                    int orderStateInt = orderState != DBNull.Value ? Convert.ToInt32(orderState) : 0;

                    if (destMidxInt > 0 && destSeqInt > 0)
                    {
                        switch (orderStateInt)
                        {
                            case 2:
                                statusString = "정비중";
                                break;
                            case 3:
                                statusString = "정비완료";
                                break;
                            default:
                                statusString = "";
                                break;
                        }
                    }
                    else if (destMidxInt == -1 && destSeqInt == -1)
                    {
                        statusString = "취소";
                    }
                    else if (destMidxInt == 0 && destSeqInt == 0)
                    {
                        statusString = "미진행";
                    }
                }



                e.Value = statusString;
            }
        }

        private void txtReserve_time_Validate(object sender, ValidationEventArgs e)
        {

            // Values set by RefreshMaster are skipped.
            if (m_isRefreshMaster)
                return;

            string newValue = e.Value as string;

            // An empty value is accepted at once.
            if (string.IsNullOrEmpty(newValue))
            {
                // 값이 null 이나 empty 이면 바로 ok 처리
                e.IsValid = true;
                return;
            }

            // The time being validated is paired with the other box's current text. An end of
            // "00:00" counts as no end time, so for example start 10:00 with end 09:00 is rejected
            // while end 00:00 passes.
            TextEdit txt = sender as TextEdit;
            var startTime = txt.Name == "txtReserve_time" ? newValue : txtReserve_time.Text;
            var endTime = txt.Name == "txtReserve_end_time" ? newValue : txtReserve_end_time.Text;

            DateTime dtStart, dtEnd;
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime) && endTime != "00:00"
                && DateTime.TryParse(startTime, out dtStart) && DateTime.TryParse(endTime, out dtEnd)
                && dtStart > dtEnd)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "종료 시간이 시작 시간보다 빠를 수 없습니다.";
            }
            else
            {
                e.IsValid = true;

                // A valid time on a saved reservation is written right away through UpdateMaster.
                if (MasterIndex != -1)
                {
                    string fieldname = txt.Name == "txtReserve_time" ? "reserve_time" : "reserve_end_time";

                    if( TableBase.ChangedAssign(m_dtRowMst, fieldname, newValue) )
                    {
                        UpdateMaster(fieldname);
                    }
                }
            }
        }
        /// <summary>
        /// 입력 가능여부에 따라 마스터 컨트롤을 입력할 수 있도록 설정함
        /// </summary>
        /// <returns></returns>
        private void SetMasterEnable(bool isEnable)
        {
            // Toggles the header inputs, grid editing and the delete-all and export-all buttons
            // together.
            dtpOrdDate.IsEnabled = isEnable;
            txtReserve_time.IsEnabled = isEnable;
            txtReserve_end_time.IsEnabled = isEnable;
            txtRemarks.IsEnabled = isEnable;
            pnlOrdState.IsEnabled = isEnable;
            tableView1.AllowEditing = isEnable; //그리드 편집가능 여부

            btnDelAll.IsEnabled = isEnable;
            btnExportToSaleAll.IsEnabled = isEnable;
        }
        /// <summary>
        /// 폼 설정 적용
        /// </summary>
        private void InitFormConfig(bool _isFirst)
        {
            // Header tab stops come from form options, and each defaults to off.
            ControlsUtil.SetTabStop(dtpOrdDate, m_cfgForm.GetValue("TabStop_예약일자", "False") == "True");
            txtReserve_time.IsTabStop = m_cfgForm.GetValue("TabStop_예약시작시간", "False") == "True";
            txtReserve_end_time.IsTabStop = m_cfgForm.GetValue("TabStop_예약종료시간", "False") == "True";
            txtRemarks.IsTabStop = m_cfgForm.GetValue("TabStop_비고", "False") == "True";

            // When the option is unset, the grid stops only at fix_name and gong_amt.
            m_gridTabStops = m_cfgForm.GetValue("MainGrid_TabStop", "fix_name;gong_amt").Split(';');

            // 선택자료만 일괄정비 버튼
            if (m_cfgForm.GetValue("선택자료만일괄정비", "False") == "True")
            {
                this.btnExportToSaleAll.Visibility = System.Windows.Visibility.Collapsed;
                this.btnExportToSaleSel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.btnExportToSaleAll.Visibility = System.Windows.Visibility.Visible;
                this.btnExportToSaleSel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The keep-search-window setting is remembered before the option window opens, so a
            // change can be detected after OK.
            bool isUpdateSaveWinform = m_cfgForm.GetValue("검색창유지", "False") == "True";

            ReserveSaveOptionWindow window = new ReserveSaveOptionWindow(m_cfgForm) { Owner = this.Owner };
            bool? okCancel = window.ShowDialog();
            if (okCancel == true)
            {
                bool isUpdateSaveWinform2 = m_cfgForm.GetValue("검색창유지", "False") == "True";
                // When that option was switched off, a matching open window for this biz mode is
                // closed; the form config is then applied again.
                if (!isUpdateSaveWinform2 && isUpdateSaveWinform != isUpdateSaveWinform2)
                {
                    Window exitWindow = ControlsUtil.GetExistWindow(typeof(ReserveSaveOptionWindow), m_bizMode.ToString());
                    if (exitWindow != null)
                    {
                        exitWindow.Close();
                    }
                }

                InitFormConfig(false);
            }
        }
        private void btnSendSMS_Click(object sender, RoutedEventArgs e)
        {
            SendSms();
        }
        private void SendSms()
        {
            string resultMsg;
            // Sending needs a chosen car, a phone number, a saved reservation and state 1 or 2
            // checked.
            if (string.IsNullOrEmpty(fbCustomerCar.Code))
            {
                MsgBox.ShowInformation("고객 차량을 먼저 선택해주세요.");
                return;
            }

            if (string.IsNullOrEmpty(txtReserveHpno.Text))
            {
                MsgBox.ShowInformation("고객 연락처가 없습니다.");
                return;
            }

            if (MasterIndex == -1)
            {
                MsgBox.ShowInformation("현재 등록된 예약이 없습니다.");
                return;
            }

            if (rdoOrdState1.IsChecked == false && rdoOrdState2.IsChecked == false)
            {
                MsgBox.ShowInformation("예약상태가 '접수' 또는 '정비중'일 때만 예약문자를 전송할 수 있습니다.");
                return;
            }

            string carnum = CustomerCarTable.GetName(m_car_code.ToString(),GVar.Db);
            // Message template 0 is filled with the office name, the car's registered name, the
            // date edit value and the start time text; the send result text is then shown to the
            // user.
            string sendmsg = ModSMSLink.GetSMSMessage(0, GVar.LoginUser.OfficeName, carnum, dtpOrdDate.EditValue.ToString(), txtReserve_time.Text);

            ModSMSLink.SendAutoSms(Owner, txtReserveHpno.Text, sendmsg, out resultMsg);
            MsgBox.ShowInformation(resultMsg);
        }
    }
}
