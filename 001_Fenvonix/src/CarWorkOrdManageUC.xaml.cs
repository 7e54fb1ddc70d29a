/*
 * Runs a work-order screen with one master record, a grid of work lines (dataGrid1 over
 * m_dtTableDet) and, for the focused work line, a grid of parts (dataGrid2 over m_dtTableRaw).
 * Loading runs LoadedCommon, InitControls and then RefreshDataTable, which chains LoadMaster,
 * RefreshMaster and RefreshSheet to fill the controls from the database. A new slip has no master
 * row in the database until the first work-line name is committed. That commit calls InsertMaster
 * to get midx, and from then on each header control saves its own column through UpdateMaster.
 * Grid edits pass from the Validate handlers, which open find windows and fill the row, to the
 * CellValueChanged handlers, which insert or update the row and recompute amounts through
 * FnPrice.GetAmtVatTot. Both grids end with a blank input row that the delete paths keep out of
 * the selection, and a MasterIndex of -1 marks an unsaved slip throughout.
 */
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix.BaseClasses;
using Fenvonix.BaseClasses.Report;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;
using Fenvonix.UserControls;

using System.Printing;
using DevExpress.XtraReports.UI;

namespace Fenvonix {
    /// <summary>
    /// 작업지시서
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class CarWorkOrdManageUC : MdiChildCommon {

        /// <summary>
        /// Assigned once in the constructor and spliced into the SELECT statements of LoadMaster,
        /// RefreshSheet and RefreshSheet_Raw; PrintOrderReport writes the same table names
        /// literally, so a rename has to touch both places.
        /// </summary>
        private readonly string MST_TABLE_NAME; //마스터 테이블명
        private readonly string DET_TABLE_NAME; //디테일 테이블명
        private readonly string RAW_TABLE_NAME; //부속상품(미포함) 테이블명

        //테이블 Object
        private CarWorkOrdMstTable m_dbMst;
        /// <summary>
        /// Table helpers for the work lines and parts. They supply the key field names used for
        /// deletion (KeyField2, KeyField3), new-row creation at a list position, input validation,
        /// and the insert, update and delete calls against the database.
        /// </summary>
        private CarWorkOrdDetTable m_dbDet;
        private CarWorkOrdRawTable m_dbRaw;

        //해당 세션에서 사용될 DataTable
        private DataTable m_dtTableMst; //마스터(BODY) DataTable
        /// <summary>
        /// Bound to dataGrid1. Its last row is the blank input row, so a Rows.Count of 1 or less
        /// means the slip has no work lines; closing, clearing, printing and deleting all use that
        /// test.
        /// </summary>
        private DataTable m_dtTableDet; //디테일(ITEM) DataTable
        /// <summary>
        /// Bound to dataGrid2 and rebuilt by RefreshSheet_Raw for the work line held in m_dtRowDet;
        /// wseq is its primary key, so rows are found and removed by that value.
        /// </summary>
        private DataTable m_dtTableRaw; //기타부속품 DataTable (부속상품 미포함)

        //FindWindow로 Find된 DataTable
        private DataTable m_fixFindedTable; //임의정비 찾기
        /// <summary>
        /// Holds the full result of the last multi-select find window. The Validate handler places
        /// the first pick in the edited row, and the matching CellValueChanged handler then walks
        /// the remaining rows, so that order of events has to hold.
        /// </summary>
        private DataTable m_prodFindedTable; //부속상품 찾기

        //해당 세션에서 사용될 DataTable의 현재 작업 DataRow
        private DataRow m_dtRowMst;
        /// <summary>
        /// Focused work line, set by dataGrid1_CurrentItemChanged; it decides which parts are shown
        /// and supplies the seq that new parts rows copy.
        /// </summary>
        private DataRow m_dtRowDet;
        /// <summary>
        /// Customer and car row loaded by RefreshCustomerInfo, or null after ClearCustomerInfo;
        /// GridColumn2_Pname_Validate reads its code for price lookups, and fbCustomerCar_AfterFind
        /// compares its car_code with the chosen car.
        /// </summary>
        private DataRow m_dtRowCust;

        private IConfigManager m_cfgForm; //현재 UI 설정정보
        /// <summary>
        /// Grid layouts are stored under the form config ID plus a suffix: _1 for dataGrid1 and _2
        /// for dataGrid2, saved again by MjSaveLayout on close.
        /// </summary>
        private IConfigManager m_cfgGrid1; //Grid 설정정보(UI 설정 ID + 고유번호)
        private IConfigManager m_cfgGrid2;

        /// <summary>
        /// Set by NewMaster and cleared by LoadMaster for an existing slip. CheckEditable uses it
        /// to choose between INPUT and EDIT authority, and btnDel_Click uses it to decide whether
        /// to refresh data_updated.
        /// </summary>
        private bool m_isNewMaster; //신규입력된 것인지 여부
        /// <summary>
        /// True only while RefreshMaster copies the master row into controls. The change handlers
        /// of dates, combos and text boxes read it so that filling the screen does not write
        /// anything back to the database.
        /// </summary>
        private bool m_isRefreshMaster; //마스터 갱신 중 여부
        /// <summary>
        /// Changed only through SetReadOnlyAuth. Every insert, update and row-insert path checks it
        /// and refuses with a message while it is true.
        /// </summary>
        private bool m_isReadOnlyAuth; //읽기전용 권한 여부

        /// <summary>
        /// When true, tableView1_CellValueChanged goes on even though the old and new values are
        /// equal. The handler clears it on each pass that gets past the equality test.
        /// </summary>
        private bool m_bForceCellValueChanged_M = false; //강제로 CellValueChanged 메서드를 호출시켜주는 플래그(_M은 메인 스프레드)
        /// <summary>
        /// The same bypass for tableView2_CellValueChanged, cleared in the same way.
        /// </summary>
        private bool m_bForceCellValueChanged_D = false; //강제로 CellValueChanged 메서드를 호출시켜주는 플래그(_D는 서브 스프레드)

        /// <summary>
        /// Slip number (midx) of the master on screen, or -1 while the slip is unsaved. Most
        /// handlers branch on it: -1 means collect values now and insert later, any other value
        /// means save the change at once.
        /// </summary>
        public int MasterIndex { get; private set; }

        /// <summary>
        /// The parameterless constructor opens the screen on a new slip.
        /// </summary>
        public CarWorkOrdManageUC() : this(-1) {
        }

        /// <summary>
        /// Customer code written to the master's ccode by AssignMasterData and
        /// fbCustomerCar_AfterFind. It is read from the master row in RefreshMaster or replaced by
        /// the customer's code in RefreshCustomerInfo.
        /// </summary>
        private int m_ccode = -1;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_masterIndex">전표번호(-1이면 신규입력)</param>
        public CarWorkOrdManageUC(int _masterIndex) {
            this.InitializeComponent();

            // Only stored here. Window_Loaded later passes this value to RefreshDataTable, which
            // decides between a new and an existing slip.
            MasterIndex = _masterIndex;

            //테이블명 설정
            MST_TABLE_NAME = "car_workord_m";
            DET_TABLE_NAME = "car_workord_d";
            RAW_TABLE_NAME = "car_workord_w"; //부속상품(미포함)

            //테이블 Object 생성
            m_dbMst = new CarWorkOrdMstTable(GVar.Db);
            // All three helpers share the global connection GVar.Db, the same one used for the raw
            // queries in this class.
            m_dbDet = new CarWorkOrdDetTable(GVar.Db);
            m_dbRaw = new CarWorkOrdRawTable(GVar.Db);

            //Config 데이터 가져오기
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            // Grid config IDs are derived from the form config's ID, so both grids follow the
            // per-user settings of this screen.
            m_cfgGrid1 = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_1");
            m_cfgGrid2 = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_2");
        }

        // 윈도우 로딩됨
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            ((TextBox)this.txtRemarks).MaxLength = 100; //비고 문자수 100자로 제한

            //공통 프로세스 실행
            if (!this.LoadedCommon(m_cfgForm)) {
                // If any of the three setup steps fails, the screen closes instead of staying open
                // half initialised.
                this.Close();
                return;
            }

            if (!this.InitControls()) {
                this.Close();
                return;
            }

            //전표번호(MasterIndex)에 따라 DataTable 갱신
            //자동생성된 전표번호로 인한 잘못된 값으로 화면에 표시를 막고자 MasterIndex를 -1로 재 설정 후 갱신
            int orgMasterIndex = MasterIndex;
            // MasterIndex is cleared so that ClearScreen, called inside RefreshDataTable, sees no
            // current slip to clean up. RefreshDataTable then sets the saved number back before
            // LoadMaster queries it.
            MasterIndex = -1;
            if (!this.RefreshDataTable(orgMasterIndex)) {
                this.Close();
                return;
            }
        }
        // 컨트롤 초기화
        private bool InitControls() {
            // 입고지점
            FillComboBoxUtil.Fill(this.cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);

            // 고객거래처
            CustomerCarFindWindow.Params cfgCustomer = new CustomerCarFindWindow.Params("");
            // Allows new entries to be added from the customer car find box.
            cfgCustomer.IsAllowAddNew = true;
            this.fbCustomerCar.Parms = cfgCustomer;

            //스프레드 설정
            this.InitSpread();

            return true;
        }
        // 스프레드 설정
        private void InitSpread() {
            // Work lines first, then parts. Each setup binds the employee combos for creator and
            // updater and sets the decimal places of the numeric columns from the database config.
            this.InitSpread_Det();
            this.InitSpread_Raw();
        }
        private void InitSpread_Det() {
            // Price columns take OptPriceDecNum decimals and amount columns take OptAmtDecNum. The
            // work grid has no qty column because work lines are priced as quantity 1 in
            // CellValueChanged_Price.
            dataGrid1.SetMjStyle(m_cfgGrid1, this, MjDataGrid.MjDataGridStyle.SINGLE);
            cmbColDataCreator1.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater1.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColVendoryn.ItemsSource = GMod.GetCodeDictionary(25);
            cmbColTaxType.ItemsSource = GMod.GetCodeDictionary(4);

            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
        }
        private void InitSpread_Raw() {
            dataGrid2.SetMjStyle(m_cfgGrid2, this, MjDataGrid.MjDataGridStyle.SINGLE);
            cmbColDataCreator2.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater2.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The parts grid also formats qty with OptQtyDecNum, since parts amounts are computed
            // as qty × price.
            dataGrid2.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, false, false, true, false);
            dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
            dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
        }
        // 윈도우 표시가 모두 완료됨
        private void Window_ContentRendered(object sender, EventArgs e) {
            //이 화면을 사용할 수 있는 권한이 있는가를 체크(경고창 Visible)
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true)) {
                // Without view/use authority the screen closes. Without input authority it stays
                // open in read-only mode, with the new and delete buttons disabled.
                this.Close();
                return;
            }
            //이 화면에 입력(신규수정)할 수 있는지 검사
            if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true)) {
                this.SetReadOnlyAuth(true);
                this.btnNew.IsEnabled = false;
                this.btnDel.IsEnabled = false;
                this.btnDelAll.IsEnabled = false;
            }

            //첫번째 포커스 설정
            this.DoFirstFocus();
        }

        // 윈도우 닫힘
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e) {
            // An existing slip whose work grid holds only the input row has a master with no
            // lines, so that master is deleted before the screen closes. The same cleanup runs in
            // ClearScreen when another slip is opened.
            if (MasterIndex != -1 && m_dtTableDet.Rows.Count <= 1) {
                m_dbMst.DeleteEmptyMaster(MasterIndex);
            }

            // Common closing steps run first, then both grid layouts are saved to their per-grid
            // configs.
            this.ClosingCommon(m_cfgForm);
            this.dataGrid1.MjSaveLayout();
            this.dataGrid2.MjSaveLayout();
        }

        // MDI 탭이 다시 활성화되었을 때
        private void Window_MdiTabActivated(object sender, DevExpress.Xpf.Docking.Base.DockItemActivatedEventArgs ea) {
            // 버그수정
            this.BugFixGridFocus(dataGrid1, cmbOfficeCategory);
        }

        // 키눌림처리(Preview)
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {

            // Function keys act only with no modifier held. PerformClick goes through each
            // button's click handler, so that handler's authority checks still apply. The event is
            // marked handled so parent controls do not also react to the key.
            switch (e.Key) {
                case Key.F2: // 신규
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnNew);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.F3: // 검색
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnFind);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.F4: // 선택삭제
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnDel);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.F5: // 선택삭제(기타부속품)
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnDel_Raw);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.F7: // 인쇄
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnPrint);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.F11: // 인쇄설정
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { break; }
                    ControlsUtil.PerformClick(this.btnPrintSettings);
                    e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    break;
                case Key.Escape:
                    // While a cell editor is open in either grid, Escape is left unhandled so the
                    // editor can cancel the edit instead of closing the screen.
                    if (this.dataGrid1.View.ActiveEditor != null || this.dataGrid2.View.ActiveEditor != null) { return; }
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) {
                        ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true; //현재 이벤트가 상위 Control로 전파(Propagation)되지 않도록 함
                    }
                    break;
                default:
                    break;
            }
        }

        // 신규버튼 클릭
        private void btnNew_Click(object sender, RoutedEventArgs e) {
            // The same reset used after a full delete; see DoNewSlip for the order of steps.
            this.DoNewSlip();
        }

        // 검색버튼 클릭
        private void btnFind_Click(object sender, RoutedEventArgs e) {
            CarWorkOrdFindWindow fmFind = new CarWorkOrdFindWindow();
            fmFind.Owner = this.Owner;
            // The search is limited to the office selected in the header, so an office must be
            // selected before the search can open.
            fmFind.m_ocode = int.Parse(cmbOfficeCategory.SelectedValue.ToString());
            bool? isDialogOK = fmFind.ShowDialog();
            // Only a confirmed dialog with a positive slip number reloads the screen; cancelling
            // keeps the current slip as it is.
            if (isDialogOK == true && fmFind.ResultMasterIdx > 0) {
                this.RefreshDataTable(fmFind.ResultMasterIdx);
            }
        }

        // 상품목록 줄삭제 버튼 클릭
        private void btnDel_Click(object sender, RoutedEventArgs e) {
            // DeleteDetail checks the same DEL authority again, so a refusal here only stops the
            // message from appearing twice.
            if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.DEL, false, true, true)) {
                return;
            }

            if (DeleteDetail(false) > 0) {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
                // Only a slip loaded from the database gets its data_updated stamp refreshed after
                // lines are removed.
                if (!m_isNewMaster) {
                    this.UpdateMaster("data_updated"); //수정일자만 갱신
                }
            }
        }

        // 상품목록 줄삽입 버튼 클릭
        private void btnRowInsert_Click(object sender, RoutedEventArgs e) {
            // The grid's AllowEditing is already off in read-only mode; this message covers the
            // button, which stays clickable.
            if (m_isReadOnlyAuth) {
                MsgBox.ShowInformation("읽기전용 권한이므로 행삽입을 할 수 없습니다.");
                return;
            }
            //입력(행삽)이 가능한 리스트인덱스 가져오기
            int Pos = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, this.dataGrid1, this.tableView1.FocusedRowHandle);

            //입력(행삽)이 가능하면 새 행 입력
            if (Pos >= 0) {
                // GetListIndexValidInsertRow returns a negative value when no row may be inserted
                // at the focused row. Otherwise the blank row is placed at that list index,
                // focused, and its first cell opened for editing.
                this.AddNewRow(Pos);
                this.tableView1.FocusedRowHandle = this.dataGrid1.GetRowHandleByListIndex(Pos);

                //첫칸 에디팅모드돌입
                if (this.tableView1.ActiveEditor == null) {
                    this.tableView1.ShowEditor();
                }
            }
        }
        // 닫기
        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        // 전체삭제
        private void btnDelAll_Click(object sender, RoutedEventArgs e) {
            // After a confirmed delete of all lines the screen starts a new slip. DoNewSlip →
            // ClearScreen then finds only the input row left and deletes the empty master as well.
            if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.DEL, false, true, true)) {
                return;
            }

            if (DeleteDetail(true) > 0) {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
                this.DoNewSlip();
            }
        }
        // 기타부속품 줄삭제 버튼 클릭
        private void btnDel_Raw_Click(object sender, RoutedEventArgs e) {
            // Nothing can be deleted until a work line has loaded its parts table and it holds at
            // least one row.
            if (this.m_dtTableRaw == null) { return; }
            if (this.m_dtTableRaw.Rows.Count == 0) { return; }

            if (DeleteDetail_Raw(false) > 0) {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
            }
        }
        // 기타부속품 줄삽입 버튼 클릭
        private void btnRowInserdt_Raw_Click(object sender, RoutedEventArgs e) {
            // The parts grid must already be loaded for the focused work line; otherwise there is
            // no seq for the new row to belong to.
            if (this.m_dtTableRaw == null) { return; }
            if (this.m_dtTableRaw.Rows.Count == 0) { return; }

            if (m_isReadOnlyAuth) {
                MsgBox.ShowInformation("읽기전용 권한이므로 행삽입을 할 수 없습니다.");
                return;
            }
            //입력(행삽)이 가능한 리스트인덱스 가져오기
            int Pos = m_dbRaw.GetListIndexValidInsertRow(m_dtTableRaw, this.dataGrid2, this.tableView2.FocusedRowHandle);

            //입력(행삽)이 가능하면 새 행 입력
            if (Pos >= 0) {
                // Passing null makes AddNewRow_Raw take the seq from the row focused in dataGrid1.
                this.AddNewRow_Raw(Pos, null);
                this.tableView2.FocusedRowHandle = this.dataGrid2.GetRowHandleByListIndex(Pos);

                //첫칸 에디팅모드돌입
                if (this.tableView2.ActiveEditor == null) {
                    this.tableView2.ShowEditor();
                }
            }
        }
        // 인쇄
        private void btnPrint_Click(object sender, RoutedEventArgs e) {
            // An existing slip that has only the input row has nothing to print. A new slip (-1)
            // passes this check; the report query then returns no rows, and PrintOrderReport shows
            // its own message.
            if (MasterIndex != -1 && m_dtTableDet.Rows.Count <= 1) {
                MessageBox.Show("작업지시서를 먼저 작성하여 주십시오.", "확인");
                return;
            }

            System.Printing.PrintServer printServer = new System.Printing.PrintServer();
            // Printing needs at least one print queue on the local print server.
            if (printServer.GetPrintQueues().Count() == 0) {
                MessageBox.Show("내 컴퓨터에 설치된 프린터를 찾을 수 없습니다.", "확인");
                return;
            }

            // The wait cursor covers the report query and document build; PrintOrderReport shows
            // the preview modally, so the arrow cursor comes back only after the preview closes.
            this.Cursor = Cursors.Wait;
            this.PrintOrderReport();
            this.Cursor = Cursors.Arrow;
        }
        // 인쇄설정
        private void btnPrintSettings_Click(object sender, RoutedEventArgs e) {
            // Opens the print option dialog in work-order mode, owned by the hosting window so it
            // stays on top of it.
            CarPrintOptionDialog printOption = new CarPrintOptionDialog(m_cfgForm, PrintDialogMode.WORK);
            printOption.Owner = Window.GetWindow(this);
            printOption.ShowDialog();
        }

        // gridRowHandle에 해당하는 행 KEY FIELD 구하기
        private string GetRowKey(int _rowHandle) {

            // A negative row handle does not refer to a data row, so no key is looked up and null
            // is returned.
            if (_rowHandle < 0) {
                return null;
            }

            //GetRow 메서드 : 데이터 필드의 Type 정보를 보존한 DataRowView 컨테이너를 반환
            //DataRowView를 DataRow로 형변환하여 Row 속성 반환시켜줌
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbDet.KeyField2].ToString();
        }

        // 신규상태로 전환
        private bool DoNewSlip() {
            // Order matters. ClearScreen may delete an empty master and resets MasterIndex.
            // NewMaster puts a default row into m_dtTableMst, RefreshMaster copies it into the
            // controls, and RefreshSheet empties the work lines and appends the input row. The
            // parts table is only emptied, because a new slip has no saved work line.
            this.ClearScreen();
            this.NewMaster();
            // A failed refresh stops here, leaving the screen cleared but without the input row or
            // first focus.
            if (!this.RefreshMaster(false)) {
                return false;
            }
            if (!this.RefreshSheet()) {
                return false;
            }
            if (m_dtTableRaw != null) {
                m_dtTableRaw.Clear();
            }

            this.DoFirstFocus();
            return true;
        }
        // 읽기전용 권한을 강제로 설정함
        private void SetReadOnlyAuth(bool _isReadOnly) {
            // Returns early when nothing changes, so SetInputEnabled runs only on a real switch
            // between read-only and editable.
            if (m_isReadOnlyAuth == _isReadOnly) { return; }
            m_isReadOnlyAuth = _isReadOnly;
            this.SetInputEnabled(!_isReadOnly);
        }
        // 화면을 보여준 후 첫번째 포커스 설정
        private void DoFirstFocus() {
            // Focus starts on the car box because ShowingEditor refuses work-line edits on a new
            // slip until a car is entered.
            this.fbCustomerCar.Focus();
        }

        // DataTable이 리셋됨(신규/조회)
        public bool RefreshDataTable(int _masterIndex) {
            // For an existing slip, EDIT authority decides read-only mode silently (no warning
            // dialog). Opening a new slip (-1) keeps whatever mode is already set.
            if (_masterIndex != -1) {
                //수정권한 확인
                this.SetReadOnlyAuth(!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.EDIT, false, true)); //읽기전용 체크, 경고창 미표시
            }
            // ClearScreen runs before the new number is assigned, so its empty-master cleanup
            // applies to the slip being left, not the one being opened.
            this.ClearScreen();

            //검색하는 경우에만 전표번호가 지정된다.
            this.MasterIndex = _masterIndex;

            //마스터 찾기/없는 경우 신규 설정
            if (!this.LoadMaster()) { return false; }

            //마스터 갱신
            if (!this.RefreshMaster(false)) { return false; }

            //스프레드 갱신
            if (!this.RefreshSheet()) { return false; }

            // Each step returns false on failure; the caller in Window_Loaded closes the screen,
            // while btnFind_Click ignores the result.
            return true;
        }
        // 마스터 찾기
        private bool LoadMaster() {

            // The query runs even when MasterIndex is -1. For a new slip it serves mainly for its
            // schema: the master columns plus the two joined employee names, which NewMaster then
            // fills for the default row.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select s.*");
            sbSql.Append(" , e1.name AS data_updater_name, e2.name AS data_creator_name ");
            sbSql.AppendFormat(" from {0} s", MST_TABLE_NAME);
            sbSql.Append(" left join employees e1 on s.data_updater=e1.code");
            sbSql.Append(" left join employees e2 on s.data_creator=e2.code");
            sbSql.AppendFormat(" where s.midx = {0}", MasterIndex);

            string sql = sbSql.ToString();

            // The old table is disposed and m_dtRowMst dropped first, so nothing keeps pointing at
            // a row of the old table.
            if (this.m_dtTableMst != null) {
                m_dtRowMst = null;
                this.m_dtTableMst.Dispose();
            }

            // A null result is a query failure and fails the whole load.
            this.m_dtTableMst = GVar.Db.GetDataTable(sql, true, false);
            if (this.m_dtTableMst == null) {
                return false;
            }

            //MasterIndex 값에 따라 새입력/찾기 처리
            //-1이면 신규, 0보다 크면 찾기
            //(MasterIndex는 미리 설정되어 있어야 함)
            if (MasterIndex == -1) {
                // NewMaster clears the table just fetched and adds a default row.
                this.NewMaster();
            }
            else {
                m_isNewMaster = false;
                // A slip number with no matching row shows a not-found message and fails the load.
                if (this.m_dtTableMst.Rows.Count == 0) {
                    MessageBox.Show(string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})",
                        MasterIndex));
                    return false;
                }
                this.m_dtRowMst = this.m_dtTableMst.Rows[0];
            }
            return true;
        }

        // 신규 마스터 행추가
        private void NewMaster(int _ccode = 0) {

            // The new slip is flagged so that CheckEditable asks for INPUT rather than EDIT
            // authority.
            m_isNewMaster = true; //신규입력 설정

            // MasterIndex is forced to -1 and the table cleared, so the row from GetNewRow is the
            // only master row.
            if (MasterIndex != -1) {
                MasterIndex = -1;
            }
            m_dtTableMst.Clear();

            m_dtRowMst = m_dbMst.GetNewRow(m_dtTableMst);

            // Dates default to today, the office to the login user's office, the numeric codes and
            // amounts to 0, and creator and updater to the current user, with names so
            // RefreshMaster can show them.
            m_dtRowMst["dealdate"] = DateTime.Today;
            m_dtRowMst["arrivaldate"] = DateTime.Today;
            m_dtRowMst["outdate"] = DateTime.Today;
            m_dtRowMst["ocode"] = GVar.LoginUser.OfficeCode;
            m_dtRowMst["workmode"] = 0;
            m_dtRowMst["worktype"] = 0;
            m_dtRowMst["insurancetype"] = 0;
            m_dtRowMst["difamount"] = 0;
            m_dtRowMst["excess"] = 0;
            m_dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_updater_name"] = GVar.LoginUser.UserName;

            // AcceptChanges marks these defaults as the row's original values, so the
            // ChangedAssign calls in AssignMasterData compare the user's input against them.
            m_dtRowMst.AcceptChanges();

        }

        // 스프레드 갱신(MasterIndex를 확인하여 갱신여부 결정)
        private bool RefreshSheet() {

            //전표번호(MasterIndex)가 없고 내역 테이블이 이미 있는 경우
            if (MasterIndex == -1 && m_dtTableDet != null) {
                // For a new slip the existing table object, already bound to dataGrid1, is just
                // emptied. On first load the table is still null, so even a new slip takes the
                // query path to get the schema.
                m_dtTableDet.Clear();
            }
            //그 외에는 내역 검색하여 출력처리.
            else {

                //=========================================================
                // 데이터 가져오기  
                //=========================================================
                StringBuilder sbSql = new StringBuilder();
                sbSql.Clear();
                sbSql.Append("SELECT a.*");
                sbSql.AppendFormat(" FROM {0} AS a", DET_TABLE_NAME);
                // Lines of an existing slip are read by midx in seq order; seq then becomes the
                // primary key, so rows can be deleted by key with DataRowDelete.
                sbSql.AppendFormat(" WHERE a.midx = {0}", MasterIndex);
                sbSql.Append(" ORDER BY a.seq");

                string sql = sbSql.ToString();

                if (m_dtTableDet != null) {
                    m_dtTableDet.Dispose();
                }

                // A null result is a query failure; the previous table has already been disposed
                // by then.
                m_dtTableDet = GVar.Db.GetDataTable(sql, true, false);
                if (this.m_dtTableDet == null) {
                    return false;
                }

                // 프라이머리 키 설정
                GVar.Db.CreateTablePrimaryKey(this.m_dtTableDet, new string[] { "seq" });

                // 그리드뷰 DataTable 설정
                this.dataGrid1.ItemsSource = m_dtTableDet;
            }

            //마지막 빈칸(입력행) 생성
            this.AddNewRow();

            // 포커스 이동(마지막 입력행으로)
            tableView1.MoveLastRow();
            // After every refresh a blank input row is appended at the end and focused on the
            // fname column, so typing there starts a new work line.
            dataGrid1.CurrentColumn = dataGrid1.Columns["fname"];
            dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

            return true;
        }
        private bool RefreshSheet_Raw(bool _bAddBomDataYn = true) {
            // The parts table is cleared first, so the parts grid ends up empty even when the
            // method stops below for lack of a focused or saved work line.
            if (this.m_dtTableRaw != null) {
                m_dtTableRaw.Clear();
            }
            // No focused work line means there are no parts to show.
            if (m_dtRowDet == null) {
                return false;
            }
            // A seq of 0 marks a work line that has not been inserted yet, so it cannot have
            // parts.
            if (GMod.ConvertToInt(m_dtRowDet["seq"].ToString()) == 0) {
                return false;
            }

            //=========================================================
            // 데이터 가져오기  
            //=========================================================
            StringBuilder sbSql = new StringBuilder();
            sbSql.Clear();
            sbSql.Append("SELECT a.*");
            sbSql.Append(" , p.code1 AS pcode1, p.code2 AS pcode2");
            sbSql.Append(" , s.name AS sname");
            sbSql.AppendFormat(" FROM (({0} AS a", RAW_TABLE_NAME);
            // Inner joins with product_m and storehouses add the product codes and storehouse
            // name; a parts row with no match in either table is not returned.
            sbSql.Append(" INNER JOIN product_m AS p ON a.pcode = p.code)");
            sbSql.Append(" INNER JOIN storehouses AS s ON a.scode = s.code)");
            sbSql.AppendFormat(" WHERE a.midx = {0}", MasterIndex);
            sbSql.AppendFormat(" AND a.seq = {0}", GMod.ConvertToInt(m_dtRowDet["seq"].ToString()));
            // Parts of one work line are selected by slip number and that line's seq, ordered by
            // wseq, which becomes the primary key below.
            sbSql.Append(" ORDER BY a.wseq");


            string sql = sbSql.ToString();

            if (m_dtTableRaw != null) {
                m_dtTableRaw.Dispose();
            }

            // A null result is a query failure, and the old table has already been disposed by
            // then.
            this.m_dtTableRaw = GVar.Db.GetDataTable(sql, true, false);
            if (this.m_dtTableRaw == null) {
                return false;
            }

            //프라이머리 키 설정
            GVar.Db.CreateTablePrimaryKey(this.m_dtTableRaw, new string[] { "wseq" });

            //그리드뷰 DataTable 설정
            this.dataGrid2.ItemsSource = m_dtTableRaw;

            //마지막 입력행 추가 후 포커스 이동
            if (m_dtRowDet["seq"].ToString() != "0") {
                // A blank parts input row is appended for this work line and focused on the pname
                // column, ready for a product search.
                this.AddNewRow_Raw(-1, null);
                tableView2.MoveLastRow();
                dataGrid2.CurrentColumn = dataGrid2.Columns["pname"];
                dataGrid2.SelectItem(dataGrid2.View.FocusedRowHandle);
            }

            return true;
        }


        // 이 폼의 시스템 데이터 검색(마스터)
        // 마스터(m_dtTableMst/m_dtRowMst) 갱신
        private bool RefreshMaster(bool _isInserted) {
            // The flag stays true for the whole method and is reset in finally, so the change
            // events raised by the assignments below do not write back to the database.
            m_isRefreshMaster = true;
            try {

                //================================================
                // 컨트롤 데이터 채우기
                //================================================
                // 신규입력되었는지 확인(INSERT 쿼리후 테이블의 키값을 가져와 명시해주기)
                if (_isInserted || MasterIndex > 0) {
                    // After an insert, or for a loaded slip, the key and audit fields are shown
                    // from the row. A new unsaved slip keeps the placeholders set by ClearScreen.
                    txtMidx.Text = m_dtRowMst["midx"].ToString();
                    txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", m_dtRowMst["data_created"]);
                    txtDataCreatorName.Text = m_dtRowMst["data_creator_name"].ToString();
                    txtDataCreator.Text = string.Format("({0})", m_dtRowMst["data_creator"]);
                    this.RefreshMaster_DataUpdated();

                    // 신규입력된 경우에는 Master가 갱신된 것은 아니므로
                    if (_isInserted) {
                        // Right after InsertMaster only the key and audit fields are refreshed;
                        // the editable controls keep what the user typed, since that is what was
                        // just inserted.
                        return true;
                    }
                }

                // The three dates are cast straight from the row, so they must be non-null; any
                // exception is reported by the catch below.
                dtpDealdate.DateTime = (DateTime)m_dtRowMst["dealdate"];
                dtpArrivaldate.DateTime = (DateTime)m_dtRowMst["arrivaldate"];
                dtpOutdate.DateTime = (DateTime)m_dtRowMst["outdate"];

                // An empty car_code skips the lookup. The customer is reloaded only when the
                // stored car is positive and differs from the car already in the find box, so
                // reloading the same slip leaves the box untouched.
                if(m_dtRowMst["car_code"].ToString() != "") {
                    int carCode = (int)m_dtRowMst["car_code"];
                    if (carCode > 0 && carCode != this.fbCustomerCar.GetCodeToInt(0)) {
                        this.RefreshCustomerInfo(carCode);
                        this.fbCustomerCar.SetTextCode(carCode, m_dtRowCust["car_number"]);

                    }
                }

                // Reading ccode here brings m_ccode back in line with the stored master after a
                // car lookup may have changed it.
                m_ccode = (int)m_dtRowMst["ccode"];
                // workmode, worktype and insurancetype are stored as combo indexes, so the order
                // of items in each combo must stay in line with the stored values.
                cmbWorkmode.SelectedIndex = GMod.ConvertToInt(m_dtRowMst["workmode"]);
                cmbWorktype.SelectedIndex = GMod.ConvertToInt(m_dtRowMst["worktype"]);
                cmbInsurancetype.SelectedIndex = GMod.ConvertToInt(m_dtRowMst["insurancetype"]);
                this.txtDifamount.Text = m_dtRowMst["difamount"].ToString();
                this.txtExcess.Text = m_dtRowMst["excess"].ToString();
                this.txtRemarks.Text = m_dtRowMst["remarks"].ToString();

                return true;
            }
            catch (Exception e) {
                // Any exception is reported through ExceptionCommon and the refresh fails; the
                // finally block still clears m_isRefreshMaster.
                GMod.ExceptionCommon(e, true);
                return false;
            }
            finally {
                m_isRefreshMaster = false;
            }
        }

        // 컨트롤 입력가능여부 일괄설정(읽기 전용 설정)
        private void SetInputEnabled(bool _isEnabled) {
            // Disabling panelMaster turns off all header inputs at once. The two grid views only
            // lose cell editing, so their rows can still be browsed.
            this.panelMaster.IsEnabled = _isEnabled;

            //DataViewBase.AllowEditing 설정
            tableView1.AllowEditing = _isEnabled;
            tableView2.AllowEditing = _isEnabled;
        }
        private void RefreshCustomerInfo(int _carCode) {
            // The previous customer is cleared first, so a non-positive car code leaves no
            // customer selected.
            this.ClearCustomerInfo();
            if (_carCode <= 0) { return; }

            StringBuilder sbSql = new StringBuilder();
            //==================================================================================
            //칼럼 베이스로 쿼리문 실행. Default 칼럼 위치때문에 테이블 순서 중요함
            //==================================================================================
            sbSql.Append("select c.code, c.cust_ocode, c.comp_name, c.comp_alias, c.telno, c.hpno, c.faxno, c.tradestop_yn, c.vattype, LEFT(c.memo, 1) AS `memo`"); // 도매만 사용함
            // The query returns the customer that owns the car (customer_car.ccode =
            // customers.code) together with the car's number, origin, name and code, looked up by
            // car code.
            sbSql.Append(", c.biztype ");
            sbSql.Append(", c.addr_m, c.addr_d");
            sbSql.Append(", c.ocode, c.custshare");
            sbSql.Append(", cc.number AS car_number, cc.car_origin, cc.name as car_name, cc.code as car_code");
            sbSql.Append(" from customers c");
            sbSql.Append(" INNER JOIN customer_car cc ON c.code = cc.ccode");
            sbSql.AppendFormat(" where cc.code = {0}", _carCode);

            string sql = sbSql.ToString();

            DataTable dtFinded = GVar.Db.GetDataTable(sql, true, false);
            if (dtFinded == null) {
                return;
            }
            // The first row becomes the current customer, and its code replaces m_ccode, which
            // AssignMasterData or fbCustomerCar_AfterFind later writes to the master's ccode.
            this.m_dtRowCust = dtFinded.Rows[0];
            m_ccode = (int)m_dtRowCust["code"];
            this.txtName.Text = m_dtRowCust["comp_name"].ToString();
            // The customer's vattype sets cmbVattype, whose index every amount recalculation casts
            // to TaxCalculateType.
            cmbVattype.SelectedIndex = Convert.ToInt32(m_dtRowCust["vattype"]);
        }
        private void ClearCustomerInfo() {
            // Clearing m_dtRowCust makes fbCustomerCar_AfterFind treat the next chosen car as a
            // change.
            this.m_dtRowCust = null;
            this.txtName.Text = "";
        }

        private void RefreshMaster_DataUpdated() {
            // Called after each master save, so the updater name and time on screen follow the
            // row; the pattern matches the placeholder that ClearScreen shows.
            txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", m_dtRowMst["data_updated"]);
            txtDataUpdaterName.Text = m_dtRowMst["data_updater_name"].ToString();
            txtDataUpdater.Text = string.Format("({0})", m_dtRowMst["data_updater"]);
        }
        private void ClearScreen() {

            // Leaving a saved slip that has only the input row deletes its master from the
            // database, and MasterIndex is reset to -1 either way.
            if (this.MasterIndex != -1) {
                //입력자료가 없거나 실수로 추가한 경우 기존에 입력된 Master 삭제
                if (this.m_dtTableDet != null && this.m_dtTableDet.Rows.Count <= 1) {
                    m_dbMst.DeleteEmptyMaster(this.MasterIndex);
                }
                this.MasterIndex = -1;
            }

            // Controls go back to the same defaults NewMaster gives the row: today's dates, zero
            // indexes and amounts, and placeholder audit fields.
            txtMidx.Text = string.Empty;
            dtpDealdate.ToDay();
            dtpArrivaldate.ToDay();
            dtpOutdate.ToDay();

            //컨트롤 초기화
            this.fbCustomerCar.ClearTextAndCode();
            // Drops the cached customer row so the next car pick reloads it.
            this.ClearCustomerInfo();

            cmbWorkmode.SelectedIndex = 0;
            cmbWorktype.SelectedIndex = 0;
            cmbInsurancetype.SelectedIndex = 0;
            txtDifamount.Text = "0";
            txtExcess.Text = "0";
            txtRemarks.Text = string.Empty;
            txtDataCreated.Text = "0000-00-00 00:00:00";
            txtDataCreatorName.Text = "미지정";
            txtDataCreator.Text = "(0)";
            txtDataUpdated.Text = "0000-00-00 00:00:00";
            txtDataUpdaterName.Text = "미지정";
            txtDataUpdater.Text = "(0)";


            // Tables are cleared rather than disposed, so the grids stay bound to the same
            // objects.
            if (this.m_dtTableMst != null) {
                if (m_dtRowMst != null) { m_dtRowMst = null; }
                this.m_dtTableMst.Clear();
            }
            if (this.m_dtTableDet != null) {
                this.m_dtTableDet.Clear();
            }
            if (this.m_dtTableRaw != null) {
                this.m_dtTableRaw.Clear();
            }
        }

        //==============================================================
        // 자동완성 처리부(Fill***)
        //==============================================================
        // FindBox에 의해 Find됨(고객차량)
        private void fbCustomerCar_AfterFind(object sender, bool succ) {
            // A failed or cancelled find leaves everything as it was.
            if (!succ) { return; }

            // isInvalidated is true when no customer is loaded yet or when the chosen car differs
            // from the loaded one.
            bool isInvalidated = false;
            if(m_dtRowCust == null || (int)m_dtRowCust["car_code"] != fbCustomerCar.GetCodeToInt(0)) {
                isInvalidated = true;
            }

            int carCode = fbCustomerCar.GetCodeToInt(0);
            //전표가 이미 작성된 상태에서 거래처 변경
            if (MasterIndex != -1) {
                // On a saved slip, picking the same car again only reloads the slip from the
                // database.
                if (isInvalidated == false) {
                    this.RefreshDataTable(this.MasterIndex);
                    return;
                }

                // A different car on a saved slip loads the new customer, writes its code to
                // ccode, and saves car_code through UpdateMaster; an unchanged car code stops
                // before any save.
                this.RefreshCustomerInfo(carCode);
                //거래처코드 컬럼 체크
                TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);
                //차량코드 컬럼 체크
                if (!TableBase.ChangedAssign(m_dtRowMst, "car_code", carCode)) {
                    return;
                }

                this.UpdateMaster("car_code");
            }
            // 신규인 경우
            else if (MasterIndex == -1) {
                // On an unsaved slip only the customer fields are loaded; the car code reaches the
                // master when InsertMaster runs AssignMasterData.
                this.RefreshCustomerInfo(carCode);
            }
        }


        // 마스터를 강제로 갱신
        private bool UpdateMasterAll() {
            // Copies every header control into the row, validates it in EDIT mode and writes the
            // whole row, then refreshes the audit fields on screen.
            this.AssignMasterData();

            if (!this.IsValidUpdateMaster()) {
                return false;
            }
            if (!m_dbMst.UpdateRow(m_dtRowMst, true)) {
                return false;
            }
            this.RefreshMaster_DataUpdated();
            return true;
        }
        // UPDATE하기 위해 IsValidInput 실행하여 오류검사
        private bool IsValidUpdateMaster() {
            // The current user is stamped as updater before validation. On failure the table's
            // message is shown, or a generic one when that message is empty.
            TableBase.ChangedAssign(m_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(m_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            if (!m_dbMst.IsValidInput(SaveMode.EDIT, m_dtRowMst)) {
                if (m_dbMst.LastInvalidErrMessage != string.Empty) {
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                }
                else {
                    MessageBox.Show("알수없는 오류발생!");
                }
                return false;
            }
            return true;
        }
        // 전표번호를 먼저 따기 위해 마스터를 INSERT
        private bool InsertMaster() {
            // Called from tableView1_CellValueChanged when the first work line of a new slip is
            // committed; the master must exist before any detail row can reference it.
            if (m_isReadOnlyAuth) {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            // The header controls are copied into the default row first, so the inserted master
            // carries everything entered before the first line.
            if (!this.AssignMasterData()) {
                return false;
            }

            //마스터를 INSERT하면서 MasterIndex를 설정해야함.
            if (!m_dbMst.InsertRow(m_dtRowMst, false)) {
                // The code reads midx from the row right after InsertRow, so the insert has to
                // leave the new number in m_dtRowMst.
                return false;
            }
            this.MasterIndex = (int)m_dtRowMst["midx"];
            // Passing true refreshes only the slip number and audit fields on screen.
            this.RefreshMaster(true); //INSERT + 마스터갱신

            //이후에 작성될 내역의 전표번호를 설정하여 준다.
            m_dtTableDet.Rows[0]["midx"] = MasterIndex;

            // The first work row receives the new midx so that the detail insert that follows is
            // tied to this master.
            return true;
        }
        // 입력된 내용을 m_dtRowMst에 설정
        private bool AssignMasterData() {

            // 입고일
            TableBase.ChangedAssign(m_dtRowMst, "dealdate", dtpDealdate.DateTime);
            // 입차일
            TableBase.ChangedAssign(m_dtRowMst, "arrivaldate", dtpArrivaldate.DateTime);
            // 출고일
            TableBase.ChangedAssign(m_dtRowMst, "outdate", dtpOutdate.DateTime);
            // 입고지점
            TableBase.ChangedAssign(m_dtRowMst, "ocode", cmbOfficeCategory.SelectedValue);

            // 거래처코드 컬럼 체크
            TableBase.ChangedAssign(m_dtRowMst, "ccode", m_ccode);

            //차량코드 컬럼 체크
            TableBase.ChangedAssign(m_dtRowMst, "car_code", fbCustomerCar.GetCodeToInt(0));

            // 적용업무
            TableBase.ChangedAssign(m_dtRowMst, "workmode", cmbWorkmode.SelectedIndex);
            // 공임항목
            TableBase.ChangedAssign(m_dtRowMst, "worktype", cmbWorktype.SelectedIndex);
            // 보험사
            TableBase.ChangedAssign(m_dtRowMst, "insurancetype", cmbInsurancetype.SelectedIndex);
            // 보험사 제외한 차액
            TableBase.ChangedAssign(m_dtRowMst, "difamount", txtDifamount.Value);
            // 추가금
            TableBase.ChangedAssign(m_dtRowMst, "excess", txtExcess.Value);
            // 비고
            TableBase.ChangedAssign(m_dtRowMst, "remarks", txtRemarks.Text);


            // Modified 여부(입력창 바뀌면 Modified가 UnDetected되므로 수동으로 설정해줌)
            txtDifamount.IsModified = false;
            // The three text boxes have IsModified reset, so their LostKeyboardFocus handlers do
            // not save again a value that has just been inserted.
            txtExcess.IsModified = false;
            txtRemarks.IsModified = false;

            return true;
        }

        // 신규나 전표번호 채번된 경우를 제외하고는 UPDATE
        private bool UpdateMaster(string _fieldName) {
            // Saves a single master column. The per-control handlers call it only for a saved
            // slip, after ChangedAssign has put the new value into m_dtRowMst.
            if (m_isReadOnlyAuth) {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            // Every save also stamps the current user as updater in the row.
            TableBase.ChangedAssign(m_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(m_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            // A data_updated request writes the current time. If ChangedAssign reports no change,
            // the method returns success without calling the database.
            if (_fieldName == "data_updated") {
                if (!TableBase.ChangedAssign(m_dtRowMst, "data_updated", DateTime.Now)) {
                    return true;
                }
            }

            // Only the named column is passed to UpdateRow; on success the audit fields on screen
            // are refreshed from the row.
            if (!m_dbMst.UpdateRow(m_dtRowMst, _fieldName)) {
                return false;
            }

            this.RefreshMaster_DataUpdated();

            return true;
        }

        // 입고일
        private void dtpDealdate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            // 마스터 갱신중에도 발생하므로 여기서는 DB에 반영하지 않음
            if (m_isRefreshMaster) {
                return;
            }
            // Only a saved slip writes the date at once; a new slip's date is collected by
            // AssignMasterData when the master is first inserted.
            if (MasterIndex != -1) {
                // 입고일
                if (!TableBase.ChangedAssign(m_dtRowMst, "dealdate", dtpDealdate.DateTime)) {
                    // A false result from ChangedAssign is treated as nothing to save.
                    return;
                }
                this.UpdateMaster("dealdate");
            }
        }
        // 입차일
        private void dtpArrivaldate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            // 마스터 갱신중에도 발생하므로 여기서는 DB에 반영하지 않음
            if (m_isRefreshMaster) {
                return;
            }
            // Same rule as the deal date: saved at once for a saved slip, collected at insert time
            // for a new one.
            if (MasterIndex != -1) {
                // 입차일
                if (!TableBase.ChangedAssign(m_dtRowMst, "arrivaldate", dtpArrivaldate.DateTime)) {
                    return;
                }
                this.UpdateMaster("arrivaldate");
            }
        }
        // 출고일
        private void dtpOutdate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            // 마스터 갱신중에도 발생하므로 여기서는 DB에 반영하지 않음
            if (m_isRefreshMaster) {
                return;
            }
            // Same rule as the other two dates.
            if (MasterIndex != -1) {
                // 출고일
                if (!TableBase.ChangedAssign(m_dtRowMst, "outdate", dtpOutdate.DateTime)) {
                    return;
                }
                this.UpdateMaster("outdate");
            }
        }

        // 작업모드
        private void cmbWorkmode_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            //값이 제거된 항목이 없으면 무시(콤보박스 초기화 버튼등에 사용됨)
            if (e.RemovedItems.Count == 0) { return; }

            // The index is saved only for a saved slip and never while RefreshMaster is filling
            // the combo; a new slip collects it when the master is inserted.
            if (MasterIndex != -1 && !m_isRefreshMaster) {
                if (!TableBase.ChangedAssign(m_dtRowMst, "workmode", cmbWorkmode.SelectedIndex)) {
                    return;
                }

                this.UpdateMaster("workmode");
            }
        }
        // 작업구분
        private void cmbWorktype_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            //값이 제거된 항목이 없으면 무시(콤보박스 초기화 버튼등에 사용됨)
            if (e.RemovedItems.Count == 0) { return; }

            // Same save rule as cmbWorkmode, for worktype.
            if (MasterIndex != -1 && !m_isRefreshMaster) {
                if (!TableBase.ChangedAssign(m_dtRowMst, "worktype", cmbWorktype.SelectedIndex)) {
                    return;
                }
                this.UpdateMaster("worktype");
            }
        }
        // 보험사
        private void cmbInsurancetype_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            //값이 제거된 항목이 없으면 무시(콤보박스 초기화 버튼등에 사용됨)
            if (e.RemovedItems.Count == 0) { return; }

            // Same save rule as cmbWorkmode, for insurancetype.
            if (MasterIndex != -1 && !m_isRefreshMaster) {
                if (!TableBase.ChangedAssign(m_dtRowMst, "insurancetype", cmbInsurancetype.SelectedIndex)) {
                    return;
                }
                this.UpdateMaster("insurancetype");
            }
        }
        /// <summary>
        /// Saves on focus loss rather than on each keystroke. IsModified is cleared after the save,
        /// so leaving the box again without an edit sends nothing. Example: type 5000, tab out →
        /// difamount saved; tab through again → no save.
        /// </summary>
        private void txtDifamount_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            //수정된 값이 없으면 무시
            if (MasterIndex != -1 && txtDifamount.IsModified && !m_isRefreshMaster) {
                if (!TableBase.ChangedAssign(m_dtRowMst, "difamount", txtDifamount.Value)) {
                    return;
                }
                this.UpdateMaster("difamount");
                txtDifamount.IsModified = false;
            }
        }
        /// <summary>
        /// Same focus-loss save rule as difamount, for excess.
        /// </summary>
        private void txtExcess_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            //수정된 값이 없으면 무시
            if (MasterIndex != -1 && txtExcess.IsModified && !m_isRefreshMaster) {
                if (!TableBase.ChangedAssign(m_dtRowMst, "excess", txtExcess.Value)) {
                    return;
                }
                this.UpdateMaster("excess");
                txtExcess.IsModified = false;
            }
        }
        // 비고
        private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            //수정된 값이 없으면 무시
            if (MasterIndex != -1 && txtRemarks.IsModified && !m_isRefreshMaster) {
                // Same focus-loss save rule, for the remarks text.
                if (!TableBase.ChangedAssign(m_dtRowMst, "remarks", txtRemarks.Text)) {
                    return;
                }
                this.UpdateMaster("remarks");
                txtRemarks.IsModified = false;
            }
        }

        //==============================================================
        // 사용자 입력 행삭제 처리부
        //==============================================================
        // 사용자 입력 행삭제 처리부(작업내역)
        private int DeleteDetail(bool _isAllDelete) {
            // Returns the number of work lines deleted in the database. A result of 0 means
            // nothing was removed: no authority, an unsaved slip, only the input row present, only
            // the input row selected, a local-only row, or a cancelled prompt.
            if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.DEL, false, true, true)) {
                return 0;
            }

            //전표번호(MasterIndex)가 없으면 패쓰!
            if (MasterIndex == -1 || m_dtTableDet.Rows.Count <= 1) {
                // An unsaved slip has no lines to delete, and a table with only the input row has
                // nothing to offer.
                return 0;
            }


            // bBackupSelected records that this method made the selection itself, so it can undo
            // it when the delete is abandoned; a selection made by the user is left alone.
            bool bBackupSelected = false;
            if (!_isAllDelete) {
                if (this.dataGrid1.SelectedItems.Count == 0) {
                    this.dataGrid1.SelectItem(tableView1.FocusedRowHandle);
                    bBackupSelected = true;
                }
            }
            else {
                this.dataGrid1.SelectAll();
                bBackupSelected = true;
            }

            //마지막 행 항상 삭제불가처리
            int lastHandle = this.dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);

            //선택개수가 1이면서 마지막행이면 삭제 안됨
            if (this.dataGrid1.SelectedItems.Count == 1) {
                // Only the input row is selected, so the delete is refused with a message.
                if (this.dataGrid1.GetSelectedRowHandles()[0] == lastHandle) {
                    MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);

                    if (bBackupSelected) {
                        this.dataGrid1.UnselectAll();
                    }
                    return 0;
                }

                // A negative key marks a row held only in the DataTable. It is removed there
                // without a prompt or a database call, and 0 is returned, so no success message
                // appears.
                int rowKey = (int)(this.dataGrid1.SelectedItems[0] as DataRowView)[m_dbDet.KeyField2];
                if (rowKey < 0) {
                    GVar.Db.DataRowDelete(m_dtTableDet, rowKey);
                    return 0;
                }
            }

            //마지막행 선택 해제
            this.dataGrid1.UnselectItem(lastHandle);

            // The prompt shows how many rows are selected after the input row has been unselected.
            // Example: select all on 4 rows → 3 counted.
            string delTitle, delMessage;
            if (!_isAllDelete) {
                delTitle = "선택삭제";
                delMessage = string.Format("{0}({1}건 선택됨)", Properties.Resources.MSG_DEL_YN, this.dataGrid1.SelectedItems.Count);
            }
            else {
                delTitle = "전체삭제";
                delMessage = string.Format("{0}", Properties.Resources.MSG_DEL_ALL_YN);
            }

            // Answering No restores the selection only when this method made it.
            if (MsgBox.ShowYesNo(delMessage, delTitle) == MessageBoxResult.No) {
                if (bBackupSelected) {
                    this.dataGrid1.UnselectAll();
                }
                return 0;
            }

            //SELECTED 컬렉션을 이용하여 삭제할 행을 담을 배열
            string[] delKeys = new string[this.dataGrid1.SelectedItems.Count];

            //SELECTED 컬렉션 이용하여 삭제할 키를 담은 임시 리스트배열를 채움
            int delI = 0;
            // Keys are collected before any deletion, so the loop does not walk SelectedItems
            // while rows are being removed from the bound table.
            foreach (DataRowView drv in this.dataGrid1.SelectedItems) {
                delKeys[delI++] = drv[m_dbDet.KeyField2].ToString();
            }

            //삭제하기
            int deletedCount = 0;
            // Stops at the first failed database delete and returns the count so far; lines
            // already deleted stay deleted. Example: 3 selected, the second fails → returns 1.
            for (int i = 0; i < delKeys.Length; ++i) {
                if (!m_dbDet.DeleteRow(MasterIndex.ToString(), delKeys[i], false)) {
                    return deletedCount;
                }
                ++deletedCount;
                GVar.Db.DataRowDelete(m_dtTableDet, delKeys[i]);
            }

            return deletedCount;
        }
        /// <summary>
        /// Same flow as DeleteDetail for the parts grid. It also requires saved work lines and more
        /// than the input row in the parts table. _isShowMsg false skips the confirmation;
        /// tableView1_CellValueChanged uses that when a work line is renamed.
        /// </summary>
        private int DeleteDetail_Raw(bool _isAllDelete, bool _isShowMsg = true) {
            if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.DEL, false, true, true)) {
                return 0;
            }

            //전표번호(MasterIndex)가 없으면 패쓰!
            if (MasterIndex == -1 || m_dtTableDet.Rows.Count <= 1 || m_dtTableRaw.Rows.Count <= 1) {
                return 0;
            }


            // As in DeleteDetail, a selection made here is undone if the delete is abandoned.
            bool bBackupSelected = false;
            if (!_isAllDelete) {
                if (this.dataGrid2.SelectedItems.Count == 0) {
                    this.dataGrid2.SelectItem(tableView2.FocusedRowHandle);
                    bBackupSelected = true;
                }
            }
            else {
                this.dataGrid2.SelectAll();
                bBackupSelected = true;
            }

            //마지막 행 항상 삭제불가처리
            int lastHandle = this.dataGrid2.GetRowHandleByListIndex(m_dtTableRaw.Rows.Count - 1);

            //선택개수가 1이면서 마지막행이면 삭제 안됨
            if (this.dataGrid2.SelectedItems.Count == 1) {
                if (this.dataGrid2.GetSelectedRowHandles()[0] == lastHandle) {
                    MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);

                    if (bBackupSelected) {
                        this.dataGrid2.UnselectAll();
                    }
                    return 0;
                }

                // A negative row key is removed only from the local table, with no prompt and no
                // database call.
                int rowKey = (int)(this.dataGrid2.SelectedItems[0] as DataRowView)[m_dbRaw.KeyField3];
                if (rowKey < 0) {
                    GVar.Db.DataRowDelete(m_dtTableRaw, rowKey);
                    return 0;
                }
            }

            //마지막행 선택 해제
            this.dataGrid2.UnselectItem(lastHandle);

            string delTitle, delMessage;
            if (!_isAllDelete) {
                delTitle = "선택삭제";
                delMessage = string.Format("{0}({1}건 선택됨)", Properties.Resources.MSG_DEL_YN, this.dataGrid2.SelectedItems.Count);
            }
            else {
                delTitle = "전표삭제";
                delMessage = string.Format("{0}", Properties.Resources.MSG_DEL_ALL_YN);
            }

            // Without the prompt the delete goes ahead on the current selection, which is all rows
            // when called with _isAllDelete true.
            if (_isShowMsg) {
                //삭제하지 않는다고한 경우 빠져나감.
                if (MsgBox.ShowYesNo(delMessage, delTitle) == MessageBoxResult.No) {
                    if (bBackupSelected) {
                        this.dataGrid2.UnselectAll();
                    }
                    return 0;
                }
            }

            //SELECTED 컬렉션을 이용하여 삭제할 행을 담을 배열
            string[] delKeys = new string[this.dataGrid2.SelectedItems.Count];//삭제할 wseq을 담음
            // Each part is deleted by slip number, product code (KeyField2) and row key
            // (KeyField3), so both values are kept for each selected row.
            string[] delKeys2 = new string[this.dataGrid2.SelectedItems.Count];//삭제할 pcode을 담음

            //SELECTED 컬렉션 이용하여 삭제할 키를 담은 임시 리스트배열를 채움
            int delI = 0;
            foreach (DataRowView drv in this.dataGrid2.SelectedItems) {
                delKeys[delI] = drv[m_dbRaw.KeyField3].ToString();
                delKeys2[delI] = drv[m_dbRaw.KeyField2].ToString(); //부속 pcode을 담음
                delI++;
            }

            //삭제하기
            int deletedCount = 0;
            for (int i = 0; i < delKeys.Length; ++i) {
                // Stops at the first failed database delete; the local row is removed only after
                // its database delete succeeds.
                if (!m_dbRaw.DeleteRow(MasterIndex.ToString(), delKeys2[i], delKeys[i], false)) {
                    return deletedCount;
                }
                ++deletedCount;
                GVar.Db.DataRowDelete(m_dtTableRaw, delKeys[i]);
            }

            return deletedCount;
        }

        //==============================================================
        // DataGrid 이벤트 처리부
        //==============================================================
        // 작업내역 스프레드 Enter키 이벤트
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Only Enter inside an open fname editor is handled here.
            if (e.Key != Key.Return) { return; }
            if (this.dataGrid1.View.ActiveEditor == null) { return; }
            if (new string[] { "fname" }.Contains(this.dataGrid1.CurrentColumn.FieldName) == false) { return; }

            string value = string.Empty;
            string editValue = string.Empty;
            if (this.dataGrid1.GetFocusedValue() != null) {
                value = this.dataGrid1.GetFocusedValue().ToString();
            }
            if (this.dataGrid1.View.ActiveEditor != null && this.dataGrid1.View.ActiveEditor.EditValue != null) {
                editValue = this.dataGrid1.View.ActiveEditor.EditValue.ToString();
            }
            // When both the stored value and the editor text are empty, the editor value is
            // switched to 1 and back to empty. That produces an edit, so Enter on an empty cell
            // still goes through validation and opens the find window with an empty search.
            if (value == string.Empty && editValue == string.Empty) {
                this.dataGrid1.View.ActiveEditor.EditValue = 1;
                this.dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            }
        }
        // 기타부속품 Enter키 이벤트
        private void tableView2_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key != Key.Return) { return; }
            if (this.dataGrid2.View.ActiveEditor == null) { return; }
            // Same handling for Enter in the pname and sname columns of the parts grid.
            if (new string[] { "pname", "sname" }.Contains(this.dataGrid2.CurrentColumn.FieldName) == false) { return; }

            string value = string.Empty;
            string editValue = string.Empty;
            if (this.dataGrid2.GetFocusedValue() != null) {
                value = this.dataGrid2.GetFocusedValue().ToString();
            }
            if (this.dataGrid2.View.ActiveEditor != null && this.dataGrid2.View.ActiveEditor.EditValue != null) {
                editValue = this.dataGrid2.View.ActiveEditor.EditValue.ToString();
            }
            // The 1-then-empty switch turns Enter on an empty cell into an edit, so the storehouse
            // or product search still runs.
            if (value == string.Empty && editValue == string.Empty) {
                this.dataGrid2.View.ActiveEditor.EditValue = 1;
                this.dataGrid2.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        // 작업내역 항목 검증 (정비항목명)
        private void GridColumn1_Fname_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e) {
            // The row being validated is found by list index, because InputFix writes to
            // m_dtTableDet by that index.
            int listIndex = this.dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // Multi-select is offered only on the input row, the last list index. Example: two
            // lines plus the input row → editing index 2 allows several picks, while editing index
            // 0 allows one.
            bool isActiveEditor = (listIndex == m_dtTableDet.Rows.Count - 1) ? false : true;

            FixPresetFindWindow.Params parms = new FixPresetFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            parms.IsAllowMultiSelect = !isActiveEditor;
            parms.IsAllowProdAddNew = true;
            // The preset search is limited to the master's office, and the find window reuses this
            // screen's config.
            parms.Ocode = (int)m_dtRowMst["ocode"];
            parms.ParentName = m_cfgForm.GetID();
            parms.UseParentConfig = true;
            IFindBox finder = new FixPresetTable.DataFind();

            // The whole result is kept for tableView1_CellValueChanged, which saves the remaining
            // picks. The first pick is written now, its name through the active editor, so
            // committing the cell raises CellValueChanged.
            m_fixFindedTable = TableBase.ShowMuitiFindWindow(finder, parms, Window.GetWindow(this));
            if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 0) {
                this.InputFix(listIndex, m_fixFindedTable.Rows[0], true);
            }
            else {
                // With no pick the editor is closed and the typed text discarded; after Enter the
                // focus stays in the same cell.
                this.dataGrid1.View.HideEditor();

                if (this.dataGrid1.IsEnterKeyPressed) {
                    this.dataGrid1.StayCurrentCell(e);
                }
            }
        }
        // 기타부속품 검증 (창고명 - 기본은 창고코드가 강제됨)
        private void GridColumn2_Sname_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e) {
            // The storehouse search is limited to the master's office.
            StoreHousesFindWindow.Params parms = new StoreHousesFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            parms.Ocode = (int)m_dtRowMst["ocode"];

            DataRow findedRow = TableBase.ShowFindWindow(new StoreHousesTable.DataFind(), parms, Window.GetWindow(this));
            if (findedRow != null) {
                int listIndex = this.dataGrid2.GetListIndexByRowHandle(e.RowHandle);
                // The chosen storehouse code goes straight into scode, and its name into the
                // editor, so the cell commits the name.
                m_dtTableRaw.Rows[listIndex]["scode"] = findedRow["code"];

                this.dataGrid2.View.ActiveEditor.EditValue = findedRow["name"];
            }
            else {
                // With no pick the edit is dropped; after Enter the focus stays in the cell.
                this.dataGrid2.View.HideEditor();

                if (this.dataGrid2.IsEnterKeyPressed) {
                    this.dataGrid2.StayCurrentCell(e);
                }
            }
        }
        // 기타부속품 항목 검증 (부속상품명)
        private void GridColumn2_Pname_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e) {
            DataRowView drvFocused = (DataRowView)e.Row;

            // An scode of -1 means no storehouse has been chosen for the row yet, so the product
            // search is refused until one is.
            if (int.Parse(drvFocused.Row["scode"].ToString()) == -1) {
                MessageBox.Show("출고창고를 선택하여 주십시오.", "확인");
                this.dataGrid2.View.HideEditor();

                if (this.dataGrid2.IsEnterKeyPressed) {
                    this.dataGrid2.StayCurrentCell(e);
                }
                return;
            }

            int listIndex = this.dataGrid2.GetListIndexByRowHandle(e.RowHandle);

            // Multi-select is offered only on the parts input row, the last list index, as in
            // GridColumn1_Fname_Validate.
            bool isActiveEditor = (listIndex == m_dtTableRaw.Rows.Count - 1) ? false : true;

            ProductFindWindow.Params parms = new ProductFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            parms.IsAllowMultiSelect = !isActiveEditor;
            parms.IsAllowProdAddNew = true;
            // Prices are looked up for the current customer, so a car has to be chosen before a
            // part can be searched.
            parms.Ccode = GMod.ConvertToInt(m_dtRowCust["code"]);
            parms.BizMode = BizMode.SALE;
            parms.Ocode = (int)m_dtRowMst["ocode"];
            // The product search is limited to the row's own storehouse, read by the same list
            // index as listIndex.
            parms.Scode = (int)m_dtTableRaw.Rows[this.dataGrid2.GetListIndexByRowHandle(e.RowHandle)]["scode"];
            IFindBox finder = new ProductTable.DataFind();

            // The full result is kept for tableView2_CellValueChanged, which saves the remaining
            // picks after the first one is placed here.
            m_prodFindedTable = TableBase.ShowMuitiFindWindow(finder, parms, Window.GetWindow(this));
            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0) {
                // If the first pick cannot be placed, the edit is dropped the same way as an empty
                // search.
                if (!this.InputProduct_Raw(listIndex, m_prodFindedTable.Rows[0], true)) {
                    this.dataGrid2.View.HideEditor();

                    if (this.dataGrid2.IsEnterKeyPressed) {
                        this.dataGrid2.StayCurrentCell(e);
                    }
                }
            }
            else {
                this.dataGrid2.View.HideEditor();

                if (this.dataGrid2.IsEnterKeyPressed) {
                    this.dataGrid2.StayCurrentCell(e);
                }
            }
        }

        // 작업내역 항목 편집 완료 이벤트
        private void tableView1_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e) {
            // DBNull from a cleared cell is replaced by the column type's non-null default, both
            // in the row and in the value compared below.
            object cellValue = e.Value;
            DataRow rowModified = ((DataRowView)e.Row).Row;

            if (cellValue == DBNull.Value) {
                cellValue = GVar.Db.GetDbNotNullValue(m_dtTableDet.Columns[e.Column.FieldName].DataType);
                rowModified[e.Column.FieldName] = cellValue;
            }

            // An unchanged value ends here unless the force flag is set; the flag is cleared on
            // every pass that reaches the next step.
            if (e.OldValue == cellValue || e.OldValue.Equals(cellValue)) {

                if (m_bForceCellValueChanged_M == false) {
                    return;
                }
            }

            m_bForceCellValueChanged_M = false;

            // Without edit rights the change is undone: an unsaved row is rebuilt as a blank row,
            // and a saved row is rejected.
            if (!CheckEditable(false)) {
                RowRejectChanges_M(rowModified, e.RowHandle);
                return;
            }

            int listIndex = this.dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // An Added row is the input row, or a row added by the multi-pick loop below, that has
            // not been inserted into the database yet.
            if (rowModified.RowState == DataRowState.Added) {
                if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true)) {
                    rowModified[e.Column.FieldName] = e.OldValue;
                    return;
                }

                //정비항목명 외의 컬럼은 신규행에서 처리하지 않음
                if (e.Column.FieldName != "fname") {
                    // Only committing fname creates a line; other columns typed into the input row
                    // stay local until then.
                    return;
                }

                //전표번호가 없으면 저장 후 진행함
                if (MasterIndex == -1) {
                    // The first line of a new slip inserts the master first. If that fails, the
                    // row is removed and a fresh input row appended.
                    if (!this.InsertMaster()) {
                        rowModified.Delete();
                        this.AddNewRow();
                        return;
                    }
                }

                // A progress dialog appears only when more than one item was picked.
                MjWpfForms.ProgressDialog progressForm = null;
                if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 1) {
                    progressForm = new MjWpfForms.ProgressDialog();
                    progressForm.Show(this.Owner, "저장중...", m_fixFindedTable.Rows.Count);
                }

                int deepCount = 0;
                int storedCount = 0;
                DataRow rowTarget = rowModified;
                // Inserts the picked items one after another. The first target is the edited row,
                // filled by GridColumn1_Fname_Validate; each later target is the next row, filled
                // by InputFix with the next pick. On the input row a new input row is appended
                // after each insert. On an unsaved row elsewhere, a blank row is added below for
                // as long as picks remain.
                while (true) {
                    //입력값 검증
                    if (!m_dbDet.IsValidInput(SaveMode.ADDNEW, rowTarget)) {
                        // A validation failure shows the table's message, restores the old value
                        // on the current target and ends the loop; picks inserted before it stay
                        // saved.
                        if (m_dbDet.LastInvalidErrMessage != string.Empty) {
                            MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                        }
                        else {
                            MessageBox.Show("알수없는 오류발생!");
                        }

                        rowTarget[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // INSERT
                    if (!m_dbDet.InsertRow(rowTarget, m_dtRowMst, true, false)) {
                        // A failed insert ends the loop without rolling back earlier inserts.
                        break;
                    }
                    ++deepCount;

                    if (listIndex == m_dtTableDet.Rows.Count - 1) {
                        this.RefreshSheet_Raw(true);
                        // The parts grid is reloaded for m_dtRowDet, and a new input row is
                        // appended only when the last row now carries a non-zero seq, which means
                        // its insert went through.
                        if(m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1]["seq"].ToString() != "0") { //마지막 행이 저장되었으면 입력행을 하나 더 추가시킴
                            this.AddNewRow();
                        }
                    }
                    else {
                        // 마지막 행 다음에 한줄 더 추가
                        if (storedCount < m_fixFindedTable.Rows.Count - 1) {
                            // While picks remain, a blank row is inserted right below the edited
                            // row to receive the next pick.
                            this.AddNewRow(listIndex + 1);
                        }
                        this.RefreshSheet_Raw(true);
                    }
                    ++storedCount;
                    // Example: 3 picks → storedCount reaches 3 after the third insert and the loop
                    // ends.
                    if (storedCount >= m_fixFindedTable.Rows.Count) {
                        break;
                    }

                    listIndex = listIndex + 1;
                    rowTarget = m_dtTableDet.Rows[listIndex];
                    int nRow = this.dataGrid1.GetRowHandleByListIndex(listIndex);
                    // Follow-up rows are filled directly, without the active editor, because the
                    // loop inserts them itself.
                    this.InputFix(listIndex, m_fixFindedTable.Rows[storedCount], false);

                    if (progressForm != null) {
                        progressForm.Increase();
                    }
                }
                // The progress dialog is closed whether the loop ended normally or stopped on an
                // error.
                if (progressForm != null) {
                    progressForm.Close();
                }
            }
            else {
                // On a saved line, a pending proposed version is ended first, so the row becomes
                // Modified and UpdateDetail can read the Original tax_type.
                if (rowModified.RowState == DataRowState.Unchanged) {
                    if (rowModified.HasVersion(DataRowVersion.Proposed)) {
                        rowModified.EndEdit();
                    }
                }

                // If the update fails, every column of the row goes back to its last accepted
                // values.
                if (!this.UpdateDetail(rowModified, e.Column.FieldName, listIndex)) {
                    rowModified.RejectChanges();
                    return;
                }
                //정비항목 수정시 해당 부품목록 모두 삭제
                if (e.Column.FieldName == "fname") {
                    // Renaming a work line deletes all of its parts without a prompt and reloads
                    // the now empty parts grid.
                    if ((e.OldValue.ToString()) != ((e.Value.ToString()))) {
                        this.DeleteDetail_Raw(true, false);
                        this.RefreshSheet_Raw(true);
                    }
                }
            }
        }

        // 기타부속품 항목 편집 완료 이벤트
        private void tableView2_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e) {
            object cellValue = e.Value;
            DataRow rowModified = ((DataRowView)e.Row).Row;

            // DBNull is replaced by the column type's default, as in the work-line handler.
            if (cellValue == DBNull.Value) {
                cellValue = GVar.Db.GetDbNotNullValue(m_dtTableRaw.Columns[e.Column.FieldName].DataType);
                rowModified[e.Column.FieldName] = cellValue;
            }

            // An unchanged value ends here unless the parts force flag is set.
            if (e.OldValue == cellValue || e.OldValue.Equals(cellValue)) {

                if (m_bForceCellValueChanged_D == false) {
                    return;
                }
            }

            m_bForceCellValueChanged_D = false;

            // Without edit rights the row's changes are rejected.
            if (!CheckEditable(false)) {
                RowRejectChanges_D(rowModified, e.RowHandle);
                return;
            }

            int listIndex = this.dataGrid2.GetListIndexByRowHandle(e.RowHandle);

            // An Added parts row is one that has not been inserted into the database yet.
            if (rowModified.RowState == DataRowState.Added) {
                if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.INPUT, false, true, true)) {
                    rowModified[e.Column.FieldName] = e.OldValue;
                    return;
                }

                //pname 아니면 원복 시킴
                if (e.Column.FieldName != "pname") {
                    // On an unsaved parts row only pname commits; any other column goes back to
                    // its old value.
                    rowModified[e.Column.FieldName] = e.OldValue;
                    return;
                }

                // The progress dialog appears only for more than one picked product.
                MjWpfForms.ProgressDialog progressForm = null;
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 1) {
                    progressForm = new MjWpfForms.ProgressDialog();
                    progressForm.Show(this.Owner, "저장중...", m_prodFindedTable.Rows.Count);
                }

                int deepCount = 0;
                int storedCount = 0;
                DataRow rowTarget = rowModified;
                // Inserts each picked product in turn. Unlike the work-line loop, every later pick
                // goes into the table's last row, the freshly added input row, which
                // InputProduct_Raw fills before the next pass validates and inserts it.
                while (true) {
                    //입력값 검증
                    if (!m_dbRaw.IsValidInput(SaveMode.ADDNEW, rowTarget)) {
                        if (m_dbRaw.LastInvalidErrMessage != string.Empty) {
                            MessageBox.Show(m_dbRaw.LastInvalidErrMessage);
                        }
                        else {
                            MessageBox.Show("알수없는 오류발생!");
                        }

                        rowTarget[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // INSERT
                    if (!m_dbRaw.InsertRow(rowTarget, m_dtRowMst, true, false)) {
                        break;
                    }
                    ++deepCount;

                    // On the input row a new input row is appended after each insert.
                    if (listIndex == m_dtTableRaw.Rows.Count - 1) {
                        this.AddNewRow_Raw(-1, null);
                    }
                    else {
                        // 마지막 행 다음에 한줄 더 추가
                        if (storedCount < m_prodFindedTable.Rows.Count - 1) {
                            this.AddNewRow_Raw(listIndex + 1, null);
                        }
                    }
                    ++storedCount;
                    if (storedCount >= m_prodFindedTable.Rows.Count) {
                        break;
                    }

                    // The next target is the last row of the parts table.
                    listIndex = m_dtTableRaw.Rows.Count - 1;
                    rowTarget = m_dtTableRaw.Rows[listIndex];
                    int nRow = this.dataGrid2.GetRowHandleByListIndex(listIndex);
                    this.InputProduct_Raw(listIndex, m_prodFindedTable.Rows[storedCount], false);

                    if (progressForm != null) {
                        progressForm.Increase();
                    }
                }
                if (progressForm != null) {
                    progressForm.Close();
                }
            }
            else {
                // 수정권한이 있는가? 수정권한이 없으면 리턴
                if (!GVar.Auth.CheckAuth(m_cfgForm.GetID(), AuthorityType.EDIT, false, true, true)) {
                    // Saved parts rows also need EDIT authority, checked here in addition to
                    // CheckEditable.
                    rowModified.RejectChanges();
                    return;
                }

                // Ending a pending edit makes the row Modified, so UpdateDetail_Raw can read the
                // Original tax_type.
                if (rowModified.RowState == DataRowState.Unchanged) {
                    if (rowModified.HasVersion(DataRowVersion.Proposed)) {
                        rowModified.EndEdit();
                    }
                }

                // If the update fails, all the row's changes are rejected.
                if (!this.UpdateDetail_Raw(rowModified, e.Column.FieldName, listIndex)) {
                    rowModified.RejectChanges();
                    return;
                }
            }
        }

        // 작업내역 항목 수정 반영
        private bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex) {

            // Re-checks rights, stamps the updater, recalculates the amounts that depend on the
            // edited column, validates in EDIT mode and saves. Columns with no case below are
            // saved as typed.
            if (!CheckEditable(false)) {
                return false;
            }

            //수정자 정보 갱신
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            switch (_fieldName) {
                case "price":
                    this.CellValueChanged_Price(_dtRow, _fieldName);
                    break;
                case "sup_amt":
                    if (!this.CellValueChanged_Amount(_dtRow)) {
                        return false;
                    }
                    break;
                case "vat":
                    if (!this.CellValueChanged_Vat(_dtRow)) {
                        return false;
                    }
                    break;
                case "dc":
                    if (!this.CellValueChanged_DC(_dtRow)) {
                        return false;
                    }
                    break;
                case "tax_type":
                    //변경전 과세구분이 영세이거나 과세로 변경했을시 단가 다시 계산
                    sbyte nPrevTaxType = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                    // Amounts are recalculated from the price when the old tax type was zero-rated
                    // or the new one is normal. Example: ZERO_TAX → anything, or anything →
                    // NORMAL_TAX, recalculates; NORMAL_TAX → ZERO_TAX keeps the stored amounts.
                    TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                    bool isTaxValidated = false;
                    if (nPrevTaxType == (sbyte)TaxType.ZERO_TAX) {
                        isTaxValidated = true;
                    }
                    if (taxType == TaxType.NORMAL_TAX) {
                        isTaxValidated = true;
                    }
                    if (isTaxValidated) {
                        this.CellValueChanged_Price(_dtRow, _fieldName);
                    }
                    break;
                default:
                    break;
            }

            // A validation failure shows the table's message, or a generic one, and the caller
            // rejects the row.
            if (!m_dbDet.IsValidInput(SaveMode.EDIT, _dtRow)) {
                if (m_dbDet.LastInvalidErrMessage != string.Empty) {
                    MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                }
                else {
                    MessageBox.Show("알수없는 오류발생!");
                }
                return false;
            }

            // The update goes out with m_dtRowMst, the master the line belongs to.
            if (!m_dbDet.UpdateRow(_dtRow, m_dtRowMst, false, DataInputPath.NONE)) {
                return false;
            }

            return true;
        }
        // 단가 수정
        // 단가(수량 1 기준)로 공급가액, 부가세, 합계 재계산
        private bool CellValueChanged_Price(DataRow _dtRow, string _columnName) {

            // Work lines have no quantity column, so the price counts as quantity 1.
            double pcSup = 0.0d;
            double pcVat = 0.0d;
            double pcTot = 0.0d;

            double mod_Price = (double)_dtRow["price"];
            double mod_Qty = 0.0d;
            double mod_Dc = 0.0d;

            // A zero price zeroes supply, VAT, discount and total. Example: price 0 → sup_amt,
            // vat, dc and tot_amt all 0.
            if (mod_Price != 0.0d) {
                //부가세 계산
                mod_Qty = 1.0d; 
                mod_Dc = (double)_dtRow["dc"];
                // The pre-tax amount is the price rounded to OptAmtDecNum places, midpoint away
                // from zero. GetAmtVatTot then splits it into supply, VAT and total, using the
                // row's tax type, the customer's VAT method and the row's discount.
                double pcpre = Math.Round(mod_Qty * mod_Price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(pcpre, taxType, vatType, out pcSup, out pcVat, out pcTot, mod_Dc, BizMode.SALE);
            }

            _dtRow["sup_amt"] = pcSup;
            _dtRow["vat"] = pcVat;
            _dtRow["dc"] = mod_Dc;
            _dtRow["tot_amt"] = pcTot;

            return true;
        }
        // 공급가액 수정
        private bool CellValueChanged_Amount(DataRow _dtRow) {

            // Handles an edited supply amount.
            double mod_Sup = 0.0d;
            double mod_Vat = 0.0d;
            double mod_Tot = 0.0d;
            double mod_Dc = 0.0d;

            //단가가 0 일때는 공급가액 기준으로 부가세 계산
            if ((double)_dtRow["price"] == 0d) {
                // With no price, the typed supply amount goes through GetAmtVatTot with no
                // discount, so supply, VAT and total are all recomputed from it and dc is reset to
                // 0.
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot((double)_dtRow["sup_amt"], taxType, vatType, out mod_Sup, out mod_Vat, out mod_Tot, 0d, BizMode.SALE);

                _dtRow["sup_amt"] = mod_Sup;
                _dtRow["vat"] = mod_Vat;
                _dtRow["tot_amt"] = mod_Tot;
                _dtRow["dc"] = mod_Dc;

                return true;
            }

            //공급가액 + 부가가치세 = 합계계산
            mod_Sup = (double)_dtRow["sup_amt"];
            // With a price, only the total changes: supply plus VAT. Example: 10000 + 1000 →
            // 11000.
            mod_Vat = (double)_dtRow["vat"];
            mod_Tot = mod_Sup + mod_Vat;

            _dtRow["tot_amt"] = mod_Tot;
            return true;
        }
        // 부가세 수정: 합계 재계산
        private bool CellValueChanged_Vat(DataRow _dtRow) {

            //공급가액 + 부가가치세 = 합계계산
            double mod_Sup = (double)_dtRow["sup_amt"];
            // Only the total follows an edited VAT. Example: sup_amt 20000, vat 1500 → tot_amt
            // 21500.
            double mod_Vat = (double)_dtRow["vat"];
            double mod_Tot = mod_Sup + mod_Vat;
            _dtRow["tot_amt"] = mod_Tot;

            return true;
        }
        // 개별할인
        private bool CellValueChanged_DC(DataRow _dtRow) {

            // Recomputes from price × 1 with the new discount, like a price edit. Unlike
            // CellValueChanged_Price, it does not skip a zero price and does not write dc back.
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;

            //공급가액, 부가가치세, 합계 계산
            double mod_Qty = 1.0d;
            double mod_Price = (double)_dtRow["price"];
            double mod_Dc = (double)_dtRow["dc"];
            double mod_Sup, mod_Vat, mod_Tot;

            // The discount is passed to GetAmtVatTot, which applies it while splitting supply, VAT
            // and total.
            FnPrice.GetAmtVatTot(Math.Round(mod_Qty * mod_Price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                taxType, vatType, out mod_Sup, out mod_Vat, out mod_Tot, mod_Dc, BizMode.SALE);

            _dtRow["sup_amt"] = mod_Sup;
            _dtRow["vat"] = mod_Vat;
            _dtRow["tot_amt"] = mod_Tot;
            return true;
        }

        // 기타부속품 항목 수정 반영
        private bool UpdateDetail_Raw(DataRow _dtRow, string _fieldName, int _listindex) {

            // Same steps as UpdateDetail for parts, with qty sharing the price recalculation.
            if (!CheckEditable(false)) {
                return false;
            }

            //수정자 정보 갱신
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            switch (_fieldName) {
                case "qty":
                    this.CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);
                    break;
                case "price":
                    this.CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);
                    break;
                case "sup_amt":
                    if (!this.CellValueChanged_Raw_Amount(_dtRow)) {
                        return false;
                    }
                    break;
                case "vat":
                    if (!this.CellValueChanged_Raw_Vat(_dtRow)) {
                        return false;
                    }
                    break;
                case "dc":
                    if (!this.CellValueChanged_Raw_DC(_dtRow)) {
                        return false;
                    }
                    break;
                case "tax_type":
                    //변경전 과세구분이 영세이거나 과세로 변경했을시 단가 다시 계산
                    sbyte nPrevTaxType = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                    // Same tax_type rule as the work lines: recalculate when leaving zero-rated or
                    // moving to normal.
                    TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                    bool isTaxValidated = false;
                    if (nPrevTaxType == (sbyte)TaxType.ZERO_TAX) {
                        isTaxValidated = true;
                    }
                    if (taxType == TaxType.NORMAL_TAX) {
                        isTaxValidated = true;
                    }
                    if (isTaxValidated) {
                        this.CellValueChanged_Raw_QtyOrPrice(_dtRow, _fieldName);
                    }
                    break;
                default:
                    break;
            }


            // The parts update goes out with the owning master row.
            if (!m_dbRaw.UpdateRow(_dtRow, m_dtRowMst, false, DataInputPath.NONE)) {
                return false;
            }

            return true;
        }
        // 수량 및 단가 수정
        // 단가 * 수량으로 공급가액, 부가세, 합계 재계산
        private bool CellValueChanged_Raw_QtyOrPrice(DataRow _dtRow, string _columnName) {

            // Recomputes a parts row from quantity and price.
            double pcSup = 0.0d;
            double pcVat = 0.0d;
            double pcTot = 0.0d;

            double mod_Price = (double)_dtRow["price"];
            double mod_Qty = 0.0d;
            double mod_Dc = 0.0d;

            // A zero price zeroes every amount and the discount, whatever the quantity.
            if (mod_Price != 0.0d) {
                //부가세 계산
                mod_Qty = (double)_dtRow["qty"];
                mod_Dc = (double)_dtRow["dc"];
                // The pre-tax amount is qty × price rounded to OptAmtDecNum places, midpoint away
                // from zero. Example with 0 decimals: qty 3 × price 1234.5 = 3703.5 → 3704, then
                // split by tax type and VAT method with the row's discount.
                double pcpre = Math.Round(mod_Qty * mod_Price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(pcpre, taxType, vatType, out pcSup, out pcVat, out pcTot, mod_Dc, BizMode.SALE);
            }

            // The discount is written back as read, or 0 when the price is 0.
            _dtRow["sup_amt"] = pcSup;
            _dtRow["vat"] = pcVat;
            _dtRow["dc"] = mod_Dc;
            _dtRow["tot_amt"] = pcTot;

            return true;
        }
        // 공급가액 수정
        private bool CellValueChanged_Raw_Amount(DataRow _dtRow) {

            // Handles an edited supply amount on a parts row.
            double mod_Sup = 0.0d;
            double mod_Vat = 0.0d;
            double mod_Tot = 0.0d;
            double mod_Dc = 0.0d;

            //단가가 0 일때는 공급가액 기준으로 부가세 계산
            if ((double)_dtRow["price"] == 0d) {
                // With no price, supply, VAT and total are recomputed from the typed supply amount
                // and the discount is reset to 0.
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot((double)_dtRow["sup_amt"], taxType, vatType, out mod_Sup, out mod_Vat, out mod_Tot, 0d, BizMode.SALE);

                _dtRow["sup_amt"] = mod_Sup;
                _dtRow["vat"] = mod_Vat;
                _dtRow["tot_amt"] = mod_Tot;
                _dtRow["dc"] = mod_Dc;

                return true;
            }

            //공급가액 + 부가가치세 = 합계계산
            mod_Sup = (double)_dtRow["sup_amt"];
            // With a price, the total is just supply plus VAT.
            mod_Vat = (double)_dtRow["vat"];
            mod_Tot = mod_Sup + mod_Vat;

            _dtRow["tot_amt"] = mod_Tot;
            return true;
        }
        // 부가세 수정: 합계 재계산
        private bool CellValueChanged_Raw_Vat(DataRow _dtRow) {

            //공급가액 + 부가가치세 = 합계계산
            double mod_Sup = (double)_dtRow["sup_amt"];
            // Only the total follows an edited VAT on a parts row.
            double mod_Vat = (double)_dtRow["vat"];
            double mod_Tot = mod_Sup + mod_Vat;
            _dtRow["tot_amt"] = mod_Tot;

            return true;
        }
        // 개별할인
        // 개별할인은 공급가액이 기준이므로, 부가가치세 비율계산해서 넣어줌
        private bool CellValueChanged_Raw_DC(DataRow _dtRow) {

            // Recomputes a parts row from qty × price with the new discount.
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;

            //공급가액, 부가가치세, 합계 계산
            double mod_Qty = (double)_dtRow["qty"];
            // Unlike CellValueChanged_Raw_QtyOrPrice, a zero price is not skipped here, and dc is
            // not written back.
            double mod_Price = (double)_dtRow["price"];
            double mod_Dc = (double)_dtRow["dc"];
            double mod_Sup, mod_Vat, mod_Tot;

            FnPrice.GetAmtVatTot(Math.Round(mod_Qty * mod_Price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                taxType, vatType, out mod_Sup, out mod_Vat, out mod_Tot, mod_Dc, BizMode.SALE);

            _dtRow["sup_amt"] = mod_Sup;
            _dtRow["vat"] = mod_Vat;
            _dtRow["tot_amt"] = mod_Tot;
            return true;
        }

        // 선택된 임의정비 정보를 행에 표시
        private bool InputFix(int _listindex, DataRow _fixFindedRow, bool _isActiveEditor) {
            // Fills a work row from a preset item: code, name, comment, tax type and price.
            // Amounts come from the price alone (quantity 1, no discount) under the current VAT
            // method.
            DataRow dtRow = m_dtTableDet.Rows[_listindex];

            // The preset's fcode is stored on the line; ShowingEditor allows tax type edits only
            // on lines whose fcode is 1.
            int fcode = (int)_fixFindedRow["fcode"];

            double cupr = 0d;
            double dupr = 0d;

            //임의정비 단가
            cupr = (double)_fixFindedRow["price"];

            double sup = 0d;
            double vat = 0d;
            double tot = 0d;
            TaxType taxType = (TaxType)Convert.ToSByte(_fixFindedRow["tax_type"]);
            TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;
            // A zero price leaves supply, VAT and total at 0.
            if (cupr != 0d) {
                FnPrice.GetAmtVatTot(Math.Round(cupr, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), taxType, vatType,
                    out sup, out vat, out tot, 0, BizMode.SALE);
            }

            dtRow["fcode"] = fcode;
            // For the row being edited, the name goes through the active editor, so the grid
            // commits it and CellValueChanged runs. Follow-up rows of a multi-pick are written
            // directly.
            if (_isActiveEditor) {
                this.dataGrid1.View.ActiveEditor.EditValue = _fixFindedRow["fname"];
            } else {
                dtRow["fname"] = _fixFindedRow["fname"];
            }
            dtRow["comment"] = _fixFindedRow["fcomment"];
            dtRow["tax_type"] = _fixFindedRow["tax_type"];
            dtRow["price"] = cupr;
            dtRow["sup_amt"] = sup;
            dtRow["vat"] = vat;
            // dupr is 0, so the discount is reset for the new item.
            dtRow["dc"] = dupr;
            dtRow["tot_amt"] = tot;

            return true;
        }
        // 선택된 부속상품 정보를 행에 표시
        private bool InputProduct_Raw(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor) {
            // Fills a parts row from a product search result, with the price for this customer and
            // date.
            DataRow dtRow = m_dtTableRaw.Rows[_listindex];

            double mod_Qty = (double)dtRow["qty"];

            // A positive row key marks a saved parts row, which keeps its quantity. A new row
            // takes the quantity from the search result.
            bool isKeyFieldQty = ((int)dtRow[m_dbRaw.KeyField3]) > 0;
            DateTime dealDate = (DateTime)m_dtRowMst["dealdate"];
            int ocode = (int)m_dtRowMst["ocode"];
            int ccode = (int)m_dtRowMst["ccode"];
            int pcode = (int)_prodFindedRow["code"];

            double mod_Price;
            if (isKeyFieldQty) {
                mod_Qty = (double)dtRow["qty"];
            }
            else {
                mod_Qty = Convert.ToDouble(_prodFindedRow["qty"]);
            }

            // The unit price comes from GetCustPrice for this product, the master's customer,
            // office and deal date, with the product's buy, sale and base prices passed in.
            mod_Price = FnPrice.GetCustPrice(GVar.Db, pcode, ccode, BizMode.SALE, ocode, dealDate, 0, (double)_prodFindedRow["buyprice"],
                (double)_prodFindedRow["saleprice"], (double)_prodFindedRow["baseprice"], false, false);


            double mod_sup = 0.0d;
            double mod_vat = 0.0d;
            double mod_tot = 0.0d;
            TaxType taxType = (TaxType)Convert.ToSByte(_prodFindedRow["tax_yn"]);
            TaxCalculateType vatType = (TaxCalculateType)this.cmbVattype.SelectedIndex;

            // A zero price leaves the amounts at 0; otherwise qty × price, rounded to OptAmtDecNum
            // places, is split without discount.
            if (mod_Price != 0.0d) {
                FnPrice.GetAmtVatTot(Math.Round(mod_Qty * mod_Price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), taxType, vatType,
                    out mod_sup, out mod_vat, out mod_tot, 0, BizMode.SALE);
            }


            // As in InputFix, the edited row gets its name through the editor, and follow-up rows
            // directly.
            if (_isActiveEditor) {
                this.dataGrid2.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            } else {
                dtRow["pname"] = _prodFindedRow["name"];
            }
            dtRow["pcode1"] = _prodFindedRow["code1"];
            dtRow["pcode2"] = _prodFindedRow["code2"];
            dtRow["pnorm"] = _prodFindedRow["norm"];
            dtRow["pcode"] = _prodFindedRow["code"];

            // When the customer's VAT method is zero-rated, a normally taxed product is stored as
            // zero-rated; otherwise the product's own tax flag is used.
            if (vatType == TaxCalculateType.ZERO_TAX && taxType == TaxType.NORMAL_TAX) {
                dtRow["tax_type"] = TaxType.ZERO_TAX;
            }
            else {
                dtRow["tax_type"] = _prodFindedRow["tax_yn"];
            }

            // Only new rows take the search quantity; saved rows keep theirs.
            if (!isKeyFieldQty) {
                dtRow["qty"] = mod_Qty;
            }

            dtRow["price"] = mod_Price;
            dtRow["sup_amt"] = mod_sup;
            dtRow["vat"] = mod_vat;
            // Choosing a product resets any discount on the row.
            dtRow["dc"] = 0.0d;
            dtRow["tot_amt"] = mod_tot;

            return true;
        }

        // 사용자 입력 수정이 가능한 권한 체크 메서드
        private bool CheckEditable(bool _isDeleteAction) {

            // The authority checked depends on context: INPUT for a new slip, DEL for deletions on
            // a loaded slip, EDIT otherwise. These checks use the class name as the ID, while the
            // button handlers use the form config ID.
            if (m_isNewMaster) {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true, true)) {
                    return false;
                }
            }
            else if (_isDeleteAction) {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true)) {
                    return false;
                }
            }
            else {
                if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.EDIT, false, true, true)) {
                    return false;
                }
            }

            // Read-only mode fails every case with a message, even when the authority check
            // passed.
            if (m_isReadOnlyAuth) {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return false;
            }

            return true;
        }

        // 작업내역 항목 편집 완료 이벤트 발생시 유효성 검사에 어긋나면 행수정취소
        private void RowRejectChanges_M(DataRow dtRow, int _rowHandle) {

            // For an Added row, RejectChanges removes the row from the table, so a blank row is
            // added in its place: at the end (-1) when it was the input row, otherwise at the same
            // list index. Focus then moves down one row.
            if (dtRow.RowState == DataRowState.Added) {
                int listIndex = this.dataGrid1.GetListIndexByRowHandle(_rowHandle);
                if (listIndex == m_dtTableDet.Rows.Count - 1) {
                    listIndex = -1;
                }
                dtRow.RejectChanges();
                this.AddNewRow(listIndex);
                tableView1.MoveNextRow();
            }
            else {
                // A saved row simply goes back to its last accepted values.
                dtRow.RejectChanges();
            }
        }
        // 기타부속품 항목 편집 완료 이벤트 발생시 유효성 검사에 어긋나면 행수정취소
        private void RowRejectChanges_D(DataRow dtRow, int _rowHandle) {

            // For parts, both branches just reject; an Added parts row is removed with no
            // replacement row.
            if (dtRow.RowState == DataRowState.Added) {
                dtRow.RejectChanges();
            }
            else {
                dtRow.RejectChanges();
            }
        }

        // 작업내역 행추가
        private DataRow AddNewRow(int _insertPos = -1) {
            // GetNewRow places the row at _insertPos, or at the end for -1.
            DataRow newRow = m_dbDet.GetNewRow(m_dtTableDet, _insertPos);

            // The row gets the current slip number, which is -1 before the master exists, plus a
            // default vendoryn of 0 and the current user as creator and updater.
            newRow["midx"] = MasterIndex;
            newRow["vendoryn"] = 0; //리스트 기본의 기본 선택값
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            return newRow;
        }
        // 기타부속품 행추가
        private DataRow AddNewRow_Raw(int _insertPos = -1, DataRow _nRow = null) {
            DataRow dtRow = null;
            // An office must be selected; its first storehouse is the default for the first parts
            // row.
            int ocode = int.Parse(this.cmbOfficeCategory.SelectedValue.ToString());

            //매장 첫번째 창고코드 가져오기
            int scode;
            string scodename;
            scode = StoreHousesTable.GetFirstDataInCache(GVar.Db, ocode, out scodename);

            // With no work row given, the row focused in dataGrid1 supplies the seq. If no row is
            // focused, nothing is added and null is returned.
            if (_nRow == null) {
                int nRow = this.dataGrid1.View.FocusedRowHandle;
                if (nRow < 0) {
                    return null;
                }
                dtRow = (this.dataGrid1.GetRow(nRow) as DataRowView).Row; //해당 회차행 가져오기
            }
            else {
                dtRow = _nRow;
            }

            // The new row is placed at _insertPos, or at the end for -1, and gets the work line's
            // seq and a quantity of 0.
            DataRow newRow = m_dbRaw.GetNewRow_Key3(m_dtTableRaw, _insertPos);

            newRow["midx"] = MasterIndex;
            newRow["seq"] = dtRow["seq"]; //해당 회차 입력
            newRow["qty"] = 0;
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            // A Rows.Count of 1 or less means the new row is the only one, so it takes the
            // office's default storehouse.
            if (m_dtTableRaw.Rows.Count <= 1) {

                newRow["scode"] = scode;
                newRow["sname"] = scodename;

            }
            else {
                //인접 행의 창고 정보 사용
                DataRow orgRow;

                // Otherwise it copies a neighbour's storehouse: the row before it when appended at
                // the end, else the row after it. Example: rows A, B, then a new row at the end →
                // copies B; a new row at index 0 → copies the row now at index 1.
                int nPos = m_dtTableRaw.Rows.IndexOf(newRow);
                if (nPos == m_dtTableRaw.Rows.Count - 1) {
                    orgRow = m_dtTableRaw.Rows[m_dtTableRaw.Rows.Count - 2];
                }
                else {
                    orgRow = m_dtTableRaw.Rows[nPos + 1];
                }
                newRow["scode"] = orgRow["scode"];
                newRow["sname"] = orgRow["sname"];

            }

            return newRow;
        }

        //현재 선택셀의 자동 선택
        private void dataGrid1_CurrentColumnChanged(object sender, DevExpress.Xpf.Grid.CurrentColumnChangedEventArgs e) {
            // Events raised before initialisation are ignored.
            if (this.IsInitialized == false) {
                return;
            }
            // Skipping happens only while moving with Enter; mouse and Tab moves are left alone.
            if (Keyboard.IsKeyDown(Key.Return) == false && this.dataGrid1.IsEnterKeyPressed == false) {
                return;
            }

            // Moving past a non-editable column raises this handler again, so consecutive
            // read-only columns are passed one at a time.
            if (!this.IsTabStopColumn(e.NewColumn.FieldName)) {
                tableView1.MoveNextCell();
            }
        }
        //현재 선택셀의 자동 선택
        private void dataGrid2_CurrentColumnChanged(object sender, DevExpress.Xpf.Grid.CurrentColumnChangedEventArgs e) {
            // Same skipping rule for the parts grid.
            if (this.IsInitialized == false) {
                return;
            }
            if (Keyboard.IsKeyDown(Key.Return) == false && this.dataGrid2.IsEnterKeyPressed == false) {
                return;
            }

            // Uses the parts grid's own editable-column test.
            if (!this.IsTabStopColumn_Raw(e.NewColumn.FieldName)) {
                tableView2.MoveNextCell();
            }
        }
        //작업내역 행이 선택될 때
        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e) {
            // Changes raised without a routed event are ignored.
            if (e.RoutedEvent == null) { return; }

            // With no row, m_dtRowDet is cleared; a real row is stored, and the parts grid is
            // reloaded for it (left empty when the line is unsaved).
            DataRowView drv = e.NewItem as DataRowView;
            if (drv == null) {
                m_dtRowDet = null;
                return;
            }

            m_dtRowDet = drv.Row;

            //해당 작업내역의 기타부속품 갱신
            this.RefreshSheet_Raw(false);

        }

        // 입력이 가능한 컬럼 체크(CurrentColumnChanged 이벤트)
        // 작업내역
        private bool IsTabStopColumn(string _fieldName) {
            // An unknown field is not a tab stop. Otherwise only an explicit AllowEditing of False
            // excludes the column, so both Default and True count as stops.
            bool val = true;
            if (this.dataGrid1.Columns[_fieldName] == null) {
                return false;
            }
            if ((DevExpress.Utils.DefaultBoolean)this.dataGrid1.Columns[_fieldName].GetValue(DevExpress.Xpf.Grid.ColumnBase.AllowEditingProperty) == DevExpress.Utils.DefaultBoolean.False) {
                val = false;
            }
            return val;
        }
        // 기타부속품
        private bool IsTabStopColumn_Raw(string _fieldName) {
            // Same test for the parts grid's columns.
            bool val = true;
            if (this.dataGrid2.Columns[_fieldName] == null) {
                return false;
            }
            if ((DevExpress.Utils.DefaultBoolean)this.dataGrid2.Columns[_fieldName].GetValue(DevExpress.Xpf.Grid.ColumnBase.AllowEditingProperty) == DevExpress.Utils.DefaultBoolean.False) {
                val = false;
            }
            return val;
        }

        //===============================================================
        // 버그 수정 처리
        //===============================================================
        // (작업전) 업데이트하기 위해 스프레드 내 에디터 강제로 호출하기
        private void ButtonEditSettings2_DefaultButtonClick(object sender, RoutedEventArgs e) {
            //데이터셋으로 포커스가 이동후 아래 메서드 실행
            this.Dispatcher.BeginInvoke(new Action(this.CellButtonClick2), null);
        }
        // (작업후) 업데이트하기 위해 스프레드 내 에디터 강제로 호출하기
        private void CellButtonClick2() {
            // Runs through the dispatcher after the cell button click has been handled. Nothing
            // happens unless a parts editor is open.
            if (this.dataGrid2.View.ActiveEditor == null) { return; }
            // Setting 1 first makes the following empty assignment a real change, even when the
            // editor already holds an empty value.
            if (this.dataGrid2.View.ActiveEditor.EditValue.ToString() == string.Empty) {
                this.dataGrid2.View.ActiveEditor.EditValue = 1;
            }

            //빈값을 넣어주어서 기존값 Empty 시키기
            this.dataGrid2.View.ActiveEditor.EditValue = string.Empty;
            // Closing the editor commits the empty value, and reopening it starts a fresh edit on
            // the same cell.
            this.dataGrid2.View.CloseEditor();
            this.dataGrid2.View.ShowEditor();
        }

        //수정 개시(이벤트 등록은 XAML에서 GotFocus로 해주었음)
        private void tableView1_GotFocus(object sender, RoutedEventArgs e) {
            //신규 입력인 경우
            if (this.m_dtTableDet != null && this.m_dtTableDet.Rows.Count == 1) {
                //최초 설정 에디터모드
                if (this.fbCustomerCar.Text != string.Empty && this.tableView1.ActiveEditor == null) {
                    // On a new slip that has only the input row and a chosen car, focusing the
                    // grid opens the editor right away.
                    this.tableView1.ShowEditor(true);
                }
            }
        }

        // 셀 편집 가능 여부 검사
        private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e) {

            // The row about to be edited, used for the tax checks below.
            DataRowView drvFocused = (DataRowView)e.Row;

            // 고객차량이 등록되지 않은 경우
            if (MasterIndex == -1 && this.fbCustomerCar.Text == string.Empty) {
                // A new slip cannot start work lines until a car is entered, so the edit is
                // cancelled and focus sent to the car box.
                FloatMsg.Show("고객차량을 먼저 등록하여 주십시오.", false, 1000);
                e.Cancel = true;
                this.fbCustomerCar.Focus();
                return;
            }

            // 부가세 컬럼
            if (e.Column == this.col1_vat) {
                // VAT can be edited only when the VAT method index is not 3 and the line is
                // zero-rated. Every other case, including a missing tax type, is cancelled with a
                // message.
                bool bAppliedVat = false;

                //면세
                if (this.cmbVattype.SelectedIndex == 3) {
                    bAppliedVat = true;
                }
                //과세구분이 없거나 영세가 아닌 경우
                else if (drvFocused["tax_type"] == DBNull.Value || Convert.ToSByte(drvFocused["tax_type"]) != (sbyte)TaxType.ZERO_TAX) {
                    bAppliedVat = true;
                }
                if (bAppliedVat) {
                    e.Cancel = true;
                    FloatMsg.Show("[면세]와 [영세]는 부가세 입력불가!", false, 1000);
                }
            }
            // 과세구분은 임의정비만 수정가능
            else if (e.Column == this.col1_tax_type) {
                // Tax type can be changed only on lines whose fcode is 1; a missing fcode also
                // cancels the edit.
                if (drvFocused["fcode"] == DBNull.Value || (int)drvFocused["fcode"] != 1) {
                    e.Cancel = true;
                    FloatMsg.Show("임의정비만 과세구분 수정가능!", false, 1000);
                }
            }
        }

        // 작업지시서 인쇄
        private void PrintOrderReport() {
            // The target printer is the system default when DrivePrintYn allows it, replaced by
            // Printer_WorkOrd from settings when that is set.
            string strPrinter = string.Empty;
            string appPrinter = string.Empty;
            if (GMod.DrivePrintYn()) {
                appPrinter = new System.Printing.LocalPrintServer().DefaultPrintQueue.FullName;
            }

            if (Settings.Default.Printer_WorkOrd != "") {
                appPrinter = Settings.Default.Printer_WorkOrd;
            }

            // The stored margins are parsed as whole numbers, with negatives clamped to 0, and
            // added to the report's own left and top margins.
            int leftOffset = int.Parse(Settings.Default.Printer_WorkOrd_LeftMargin);
            int upOffset = int.Parse(Settings.Default.Printer_WorkOrd_UpMargin);

            if (upOffset < 0) { upOffset = 0; }
            if (leftOffset < 0) { leftOffset = 0; }

            DataTable dtTable = null;

            // 작업지시서 조회 sql문(디테일 + 기타부속품 tot_amt 합한 금액)
            strPrinter = "SELECT";
            strPrinter += " m.midx, d.seq, d.vendoryn, m.difamount, m.excess,";
            strPrinter += " cc.number AS car_number, c.comp_name, cc.name AS car_name, c.hpno, c.zipcode, c.addr_m, c.addr_d,";
            strPrinter += " m.workmode, m.worktype, m.insurancetype, ";
            strPrinter += " IFNULL(ins.name, '') AS ins_name,";
            strPrinter += " m.dealdate, m.arrivaldate, m.outdate, d.vendorbigo,";
            strPrinter += " CONCAT(d.fname, ' [', d.`comment`, ']') AS fname,";
            strPrinter += " d.sup_amt, d.vat, d.tot_amt,";
            strPrinter += " IFNULL(SUM(w.sup_amt),0) AS sup_amt_w,";
            strPrinter += " IFNULL(SUM(w.vat),0) AS vat_w,";
            strPrinter += " IFNULL(SUM(w.tot_amt),0) AS tot_amt_w,";
            strPrinter += " d.tot_amt + IFNULL(SUM(w.tot_amt),0) AS total";
            strPrinter += " FROM car_workord_m AS m";
            strPrinter += " INNER JOIN car_workord_d AS d ON m.midx = d.midx";
            strPrinter += " LEFT JOIN car_workord_w AS w ON(d.midx = w.midx AND d.seq = w.seq)";
            strPrinter += " INNER JOIN customers AS c ON m.ccode = c.code";
            strPrinter += " INNER JOIN customer_car AS cc ON m.car_code = cc.code";
            strPrinter += " LEFT JOIN customer_car_insurance AS ci ON m.car_code = ci.car_code";
            strPrinter += " LEFT JOIN insurance AS ins ON ci.inc_code = ins.code";
            strPrinter += " WHERE";
            strPrinter += " m.midx = " + MasterIndex.ToString();
            strPrinter += " GROUP BY";
            strPrinter += " m.midx, d.seq, d.vendoryn, m.difamount, m.excess,";
            strPrinter += " cc.number, c.comp_name, cc.name, c.hpno, c.zipcode, c.addr_m, c.addr_d,";
            strPrinter += " m.workmode, m.worktype, m.insurancetype, ";
            strPrinter += " IFNULL(ins.name, ''),";
            strPrinter += " m.dealdate, m.arrivaldate, m.outdate, d.vendorbigo, d.fname, d.`comment`,";
            strPrinter += " d.sup_amt, d.vat, d.tot_amt";
            strPrinter += " ORDER BY d.seq";

            // The query reads only the slip on screen; a new slip (-1) gives no rows and the
            // message below.
            dtTable = GVar.Db.GetDataTable(strPrinter, true, false);

            if (dtTable == null || dtTable.Rows.Count == 0) {
                MessageBox.Show("작업지시서 내역을 가져오지 못하였습니다.", "확인");
                return;
            }

            // The current default printer is remembered, so the finally block can restore it after
            // switching.
            string originPrinter = new System.Drawing.Printing.PrinterSettings().PrinterName;

            // The try/finally makes sure the default printer is restored even if building or
            // previewing the report throws.
            try {
                // 인쇄준비 실행
                XtraReport iReport = new WorkOrderReport(dtTable);
                iReport.PrintingSystem.ContinuousPageNumbering = true;
                // A4 paper; only the left and top margins are adjusted, while right and bottom are
                // set to 0.
                iReport.PaperKind = System.Drawing.Printing.PaperKind.A4;
                iReport.Margins = new System.Drawing.Printing.Margins(iReport.Margins.Left + leftOffset, 0, iReport.Margins.Top + upOffset, 0);

                // The document is built before the default printer is switched and before the
                // preview opens.
                iReport.CreateDocument();

                // 기본프린터 전환
                if (originPrinter != appPrinter) {
                    // The chosen printer becomes the system default for as long as the preview is
                    // open.
                    GMod.SetDefaultPrinter(appPrinter);
                }

                DevExpress.Xpf.Printing.DocumentPreviewWindow printPreview = new DevExpress.Xpf.Printing.DocumentPreviewWindow {
                    Owner = Window.GetWindow(this),
                    WindowState = WindowState.Maximized,
                };

                // Open, save, document map and send are hidden in the preview.
                MjXtraReportPreviewModel xtraReportPreview = new MjXtraReportPreviewModel(iReport, printPreview);
                xtraReportPreview.IsOpenButtonVisible = false;
                xtraReportPreview.IsSaveButtonVisible = false;
                xtraReportPreview.IsDocumentMapVisible = false;
                xtraReportPreview.IsSendVisible = false;
                printPreview.Model = xtraReportPreview;

                // Shown modally, so the finally block restores the original printer only after the
                // preview closes.
                printPreview.ShowDialog();
            }
            finally {
                // 기본프린터 복귀
                if (originPrinter != appPrinter) {
                    // Restores the default printer only when it was switched above.
                    GMod.SetDefaultPrinter(originPrinter);
                }
            }
        }
    }
}
