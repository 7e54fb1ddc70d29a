/*
 * Edits one free-form sales tax invoice: a master row from sale_tax_m and its detail lines from
 * sale_tax_d, bound to a DevExpress grid. Loading runs Window_Loaded, then InitControls, then
 * RefreshDataTable, which calls ClearScreen, LoadMaster, RefreshMaster and RefreshSheet in that
 * order. A new slip (MasterIndex -1) stays in memory until the first product name is committed in
 * the grid; CellValueChanged then calls InsertMaster and inserts the detail rows. After that, each
 * master field writes back at once through UpdateMaster, and each cell edit goes through
 * UpdateDetail, which recalculates supply amount and VAT and saves the row. The shared flags
 * m_isRefreshMaster, m_isNewMaster and m_isReadOnlyAuth decide whether handlers write to the
 * database, and Total_Sum rebuilds the footer totals from the detail rows.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Fenvonix.DbObject.TableBase;

namespace Fenvonix
{
    /// <summary>
    /// SaleImmdTaxManageUC: 임의계산서관리 화면
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class SaleImmdTaxManageUC : MdiChildCommon
    {

        /// <summary>
        /// Table names are set once in the constructor and formatted into the SELECT text of
        /// LoadMaster (master) and RefreshSheet (details).
        /// </summary>
        readonly string MST_TABLE_NAME;
        readonly string DET_TABLE_NAME;
        #region DB OBJECT CLASS

        /// <summary>
        /// Master-table object: inserts the new master row, updates single fields through
        /// UpdateMaster, and deletes a master left with no real detail lines.
        /// </summary>
        Fenvonix.DbObject.SaleTaxMstTable m_dbMst;
        /// <summary>
        /// Detail-table object: builds new grid rows, picks valid insert positions, and inserts,
        /// updates and deletes detail rows by its KeyField2 value.
        /// </summary>
        Fenvonix.DbObject.SaleTaxDetTable m_dbDet;
        /// <summary>
        /// Used only by SetStartSerial to read the highest and next serial values for the current
        /// office and year.
        /// </summary>
        Fenvonix.DbObject.SaleTaxTable m_dbObject;
        #endregion

        #region MEMBER VARIABLE

        /// <summary>
        /// 마스터 인덱스
        /// </summary>
        public int MasterIndex { get; private set; }

        /// <summary>
        /// 마스터 데이터테이블
        /// </summary>
        DataTable m_dtTableMst;
        /// <summary> 
        /// 명세서 데이터테이블
        /// </summary>
        DataTable m_dtTableDet;

        /// <summary>
        /// 검색된 제품 리스트
        /// </summary>
        DataTable m_prodFindedTable;

        /// <summary>
        /// 마스터 레코드
        /// </summary>
        DataRow m_dtRowMst;
        /// <summary>
        /// 갑) 거래처 레코드
        /// </summary>
        DataRow m_dtRowCust;

        /// <summary>
        /// 검색된 제품 레코드
        /// </summary>
        DataRow m_prodFindedRow;

        /// <summary>
        /// 환경설정
        /// </summary>
        IConfigManager m_cfgForm, m_cfgGrid;
        /// <summary>
        /// 새 마스터의 추가를 알림(새로운 Row 추가 시 Changed 이벤트 발생하므로)
        /// </summary>
        bool m_isNewMaster;
        /// <summary>
        /// 현재 마스터 출력중 여부
        /// </summary>
        bool m_isRefreshMaster;


        /// <summary>
        /// 마감가능여부
        /// </summary>
        bool m_isClosedData;

        /// <summary>
        /// 읽기전용 권한
        /// </summary>
        bool m_isReadOnlyAuth;

        /// <summary>
        /// 수정전 수량
        /// </summary>
        double m_dOldQty;

        /// <summary>
        /// 수정전 단가
        /// </summary>
        double m_dOldPrice;

        /// <summary>
        /// 옵션창 헬퍼
        /// </summary>
        OptionWindowHelper m_helper;

        #endregion

        #region FUNCTIONS
        /// <summary>
        /// The two bill-type radio buttons, handled as one group so m_helper can save and restore
        /// them under one setting key; AssignMasterData and the click handlers turn rdoBill_General
        /// checked into recved_yn 0 and anything else into 1.
        /// </summary>
        RadioButton[] customerSend;

        /// <summary>
        /// 생성자
        /// </summary>
        public SaleImmdTaxManageUC() : this(-1) { }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_masterIndex">마스터인덱스</param>
        public SaleImmdTaxManageUC(int _masterIndex)
        {
            // Must run first so the named controls used below and in Window_Loaded exist.
            InitializeComponent();

            // -1 marks an unsaved new slip; the parameterless constructor passes -1, and
            // LoadMaster then builds a fresh row instead of looking one up.
            this.MasterIndex = _masterIndex;
            m_isClosedData = false;
            m_isReadOnlyAuth = false;
            MST_TABLE_NAME = "sale_tax_m";
            DET_TABLE_NAME = "sale_tax_d";

            // All three table objects share the global GVar.Db connection.
            m_dbMst = new DbObject.SaleTaxMstTable(GVar.Db);
            m_dbDet = new DbObject.SaleTaxDetTable(GVar.Db);
            m_dbObject = new DbObject.SaleTaxTable(GVar.Db);

            // The form config is keyed by this type's name, and the grid config by the form
            // config's ID, so the grid layout is stored per screen.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The helper reads and writes the check box and radio group settings through
            // m_cfgForm.
            m_helper = new OptionWindowHelper(m_cfgForm);
        }

        /// <summary>
        /// 창이 로드되면 실행
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sWriteDate = string.Empty;
            // Remarks are limited to 100 characters before the master row ever sees them.
            this.txtRemarks.MaxLength = 100;

            // Any failed setup step closes the screen. Controls come before data because NewMaster
            // reads chkSaveWriteDate and the serial filter reads the office combo.
            if (!this.LoadedCommon(m_cfgForm))
            {
                this.Close();
                return;
            }

            if (!InitControls())
            {
                this.Close();
                return;
            }

            // For -1 this builds an empty new slip; for a positive index it loads that slip and
            // its detail lines, and a missing slip shows a message and closes the screen.
            if (!RefreshDataTable(this.MasterIndex))
            {
                this.Close();
                return;
            }

            fbCustomerOffices.Focus();
            // Fills the tax serial, book and issue boxes with the next free numbers for the
            // selected office and the year of the write date.
            SetStartSerial();

            // Restores the keep-date check box (default unchecked) and the bill-type group
            // (default "0") from the saved form settings.
            m_helper.LoadSettingCheckBox(chkSaveWriteDate, "chkSaveWriteDate", false);
            m_helper.LoadSettingRadioButton(customerSend, "임의계산서_청구영수_sale", "0");

            // With keep-date on, the last date saved to the PC config replaces the picker value.
            // dtpWriteDate_EditValueChanged writes that key on every change, and an empty string
            // falls back to today.
            if (this.chkSaveWriteDate.IsChecked == true)
            {

                sWriteDate = GVar.ConfigPC.GetValue("임의계산서_작성일자_sale", "");

                if (sWriteDate == "")
                {
                    this.dtpWriteDate.DateTime = System.DateTime.Today;
                }
                else
                {
                    // Convert.ToDateTime throws a FormatException if the stored string cannot be
                    // parsed as a date.
                    this.dtpWriteDate.DateTime = System.Convert.ToDateTime(sWriteDate);
                }
            }
        }

        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        /// <returns></returns>
        private bool InitControls()
        {
            string sSqlSelect = string.Empty;

            // The office list is built with a different argument depending on the
            // AddonOfficesDirector option; in both cases the login user's office is preselected
            // and no extra top item is added.
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                FillComboBoxUtil.Fill(this.cmbOfficeCategory,
                    OfficesTable.GetFillComboBoxData(false, 1),
                    FillComboBoxUtil.TopItemType.NONE,
                    GVar.LoginUser.OfficeCode);
            }

            else
            {
                FillComboBoxUtil.Fill(this.cmbOfficeCategory,
                    OfficesTable.GetFillComboBoxData(false, 0),
                    FillComboBoxUtil.TopItemType.NONE,
                    GVar.LoginUser.OfficeCode);
            }

            // The customer find box starts with empty search text.
            CustomerOfficesFindWindow.Params fParams = new CustomerOfficesFindWindow.Params("");
            this.fbCustomerOffices.Parms = fParams;

            // Order of the group as it is saved and restored by m_helper; both handlers read only
            // rdoBill_General, so any button other than the first maps to recved_yn 1.
            customerSend = new RadioButton[] {
                this.rdoBill_General,
                this.rdoBill_Random,
            };

            // Always reports success; the grid setup itself has no failure path here.
            InitSpread();
            return true;
        }

        /// <summary>
        /// 그리드 초기화
        /// </summary>
        private void InitSpread()
        {
            // Applies the saved grid layout in editable style; Window_Closing saves it again with
            // MjSaveLayout.
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Edit);

            // Creator and updater columns show employee names for the stored employee codes.
            this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Decimal places for quantity, price and the three amount columns come from the
            // database-wide options.
            this.dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, false);
            this.dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false);
            this.dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false);
            this.dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false);
            this.dataGrid1.SetColumnTypeNumber("total", GVar.ConfigDB.OptAmtDecNum, false);

            // The three footer total boxes use the price decimal setting, which Total_Sum relies
            // on when it writes raw double text into them.
            this.txtTotalSup_amt.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
            this.txtTotalVat.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
            this.txtTotal.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
        }


        /// <summary>
        /// 프로그램이 실행되고 사용자에게 창이 보여질 때 실행
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Without view or use authority a message is shown and the screen closes before any
            // editing.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE,
                _isShowMsg: true))
            {
                this.Close();
                return;
            }

            // Without input authority the screen stays open read-only: m_isReadOnlyAuth makes row
            // insert, InsertMaster, UpdateMaster, UpdateDetail and CellValueChanged refuse, and
            // the new and delete buttons are disabled.
            if(!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.INPUT))
            {
                m_isReadOnlyAuth = true;
                SetInputEnabled(false);
                btnNew.IsEnabled = false;
                btnDel.IsEnabled = false;
                btnDelAll.IsEnabled = false;

            }
        }

        /// <summary>
        /// 창이 닫힐 때 실행
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // A saved slip whose detail table holds at most one row (only the blank entry row) is
            // deleted on close, the same rule ClearScreen applies when the screen leaves a slip.
            if (this.MasterIndex != -1 && m_dtTableDet != null && m_dtTableDet.Rows.Count <= 1)
            {
                m_dbMst.DeleteEmptyMaster(this.MasterIndex);
            }

            // Saves the form settings, then the grid layout.
            ClosingCommon(this.m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// 독의 탭이 활성화될 때 실행됨
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void Window_MdiTabActivated(object sender, DevExpress.Xpf.Docking.Base.DockItemActivatedEventArgs ea)
        {
            // Passes the grid and the office combo to the shared focus helper each time this tab
            // becomes the active dock item.
            BugFixGridFocus(this.dataGrid1, cmbOfficeCategory);
        }
        #endregion

        #region BUTTON CLICK, KEYDOWN
        /// <summary>
        /// 창의 PreviewKeyDown 이벤트가 발생할 때 실행
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Function keys act only without modifiers; with a modifier the case breaks out and
            // leaves the key unhandled for other handlers.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(this.btnNew);
                    e.Handled = true;
                    return;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(this.btnFind);
                    e.Handled = true;
                    return;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(this.btnDel);
                    e.Handled = true;
                    return;
                
                case Key.F11:

                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(this.btnPrintTax);
                    e.Handled = true;
                    return;
                // While a grid cell editor is open, Escape is left for the editor so it cancels
                // the edit instead of closing the screen.
                case Key.Escape:
                    //재입력시 그리드 편집모드일 때는 실행하지 않음
                    if (this.dataGrid1.View.ActiveEditor != null) return;

                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 신규 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            DoNewSlip();
        }

        /// <summary>
        /// 검색 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            SaleImmdTaxFindWindow fdlg = new SaleImmdTaxFindWindow();
            fdlg.Owner = this.Owner;
            // The search dialog is restricted to the office selected in the combo, parsed as an
            // integer.
            fdlg.m_ocode = int.Parse(cmbOfficeCategory.SelectedValue.ToString());
            if (fdlg.ShowDialog() == true)
            {
                // Only a positive result index reloads the screen. Totals are recomputed
                // afterwards because RefreshSheet only binds the rows and does not sum them.
                if (fdlg.ResultMasterIdx > 0)
                {
                    RefreshDataTable(fdlg.ResultMasterIdx);
                    Total_Sum();
                }
            }
        }

        /// <summary>
        /// 행 삭제 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // DeleteDetail returns how many rows were deleted in the database; zero means refused,
            // cancelled or failed, and no message is shown.
            if (DeleteDetail(false) > 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);

                // A slip that was created on this screen and not reloaded keeps m_isNewMaster set,
                // so its update stamp is not touched here.
                if (!m_isNewMaster)
                {
                    UpdateMaster("data_updated");
                }
            }
            // Runs even when nothing was deleted so the footer always matches the rows in the
            // grid.
            Total_Sum();
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid through the shared Excel helper with a fixed set of flags.
            GMod.ExportToExcel(this.dataGrid1, false, "", false, false, false, true, false, false, "", "", false, null);
        }

        /// <summary>
        /// 닫기 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// btnPrint_Click: 출력 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrintTax_Click(object sender, RoutedEventArgs e)
        {
            // The customer code and name are read from the find box before another panel is
            // opened, so they are handed over as the user sees them.
            string _customerOfficesCode = this.fbCustomerOffices.Code;
            string _customerOfficesName = this.fbCustomerOffices.Text;

            int _masterIdx = this.MasterIndex;

            // The invoice is printed from the tax invoice screen's issued list (free-form bills).
            MdiChildCommon panel = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleTaxManageUC_");
            bool _isPanelOpen = panel != null;
            if (!_isPanelOpen)
            {
                // A freshly created panel is shown first and then given the result, so SetResult
                // always works on a displayed panel.
                panel = new SaleTaxManageUC();
                ((MainWindow)Application.Current.MainWindow).MdiChildShow(panel);
            }
            ((SaleTaxManageUC)panel).SetResult(_masterIdx, _masterIdx, true, true, true, _customerOfficesCode, _customerOfficesName, _isPanelOpen);
        }
        #endregion

        #region BUTTON EVENT

        /// <summary>
        /// 전체삭제 버튼
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelAll_Click(object sender, RoutedEventArgs e)
        {
            // After a full delete only the entry row is left, so DoNewSlip's ClearScreen deletes
            // the now-empty master and starts a new slip.
            if (DeleteDetail(true) > 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this, false, 1000);
                DoNewSlip();
            }
        }

        /// <summary>
        /// 행삽입 버튼
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRowInsert_Click(object sender, RoutedEventArgs e)
        {

            // The insert button stays enabled for read-only users, so the check is made here with
            // a message.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 행삽입을 할 수 없습니다.", "");
                return;
            }

            // The detail object turns the focused grid row into a list position; a negative value
            // means no row may be inserted there, and nothing happens.
            int _createPos = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, dataGrid1, this.tableView1.FocusedRowHandle);

            if (_createPos >= 0)
            {
                // AddNewRow places the blank row at that position and copies its deal date from
                // the row that now follows it.
                AddNewRow(_createPos);

                // Focus moves to the new row and its editor opens unless one is already active.
                this.tableView1.FocusedRowHandle = this.dataGrid1.GetRowHandleByListIndex(_createPos);

                if (this.tableView1.ActiveEditor == null)
                {
                    this.tableView1.ShowEditor();
                }
            }
        }
        #endregion

        #region DATA SHOW, INSERT, UPDATE, DELETE METHODS

        /// <summary>
        /// 그리드의 키필드 내용이 있으면 해당 행의 키필드를 리턴하고 없으면 null를 리턴한다.
        /// </summary>
        /// <param name="_rowHandle"></param>
        /// <returns></returns>
        string GetRowKey(int _rowHandle)
        {
            // Negative row handles return null; otherwise the row's KeyField2 value is returned as
            // text.
            if (_rowHandle < 0) return null;
            return ((dataGrid1.GetRow(_rowHandle) as DataRowView)).Row[m_dbDet.KeyField2].ToString();
        }

        /// <summary>
        /// 새로운 전표 생성 메서드
        /// </summary>
        /// <returns></returns>
        bool DoNewSlip()
        {
            // Clearing first deletes a previous slip that has no real lines and resets MasterIndex
            // to -1 before NewMaster builds the unsaved row.
            this.ClearScreen();

            NewMaster(0);

            // With MasterIndex -1, RefreshMaster skips the number and creator fields and applies
            // the new-slip tax-type defaults.
            if (!RefreshMaster(false))
            {
                return false;
            }

            this.fbCustomerOffices.Focus();
            // The serial boxes are filled again here, after NewMaster has set the write date the
            // year filter uses.
            SetStartSerial();

            // The customer is cleared and RefreshSheet is not called, so the detail table stays
            // empty until fbCustomerOffices_AfterFind adds the first entry row.
            fbCustomerOffices.SetTextCode("", "");

            return true;
        }

        /// <summary>
        /// 화면 새로고침
        /// </summary>
        /// <param name="_masterIndex"></param>
        /// <returns></returns>
        public bool RefreshDataTable(int _masterIndex)
        {
            // ClearScreen must run before MasterIndex changes, because it uses the old index to
            // decide whether to delete an empty master.
            ClearScreen();
            this.MasterIndex = _masterIndex;

            // Each stage returns false on failure; Window_Loaded closes the screen on false, while
            // btnFind_Click ignores the result.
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

        /// <summary>
        /// LoadMaster : 마스터 테이블 로드
        /// </summary>
        /// <returns></returns>
        bool LoadMaster()
        {
            StringBuilder sbQuery = new StringBuilder();
            // The two inner joins fetch updater and creator names; a slip whose updater or creator
            // code has no employees row returns no rows and is reported as not found.
            sbQuery.Append("select s.*");
            sbQuery.Append(", e1.name AS data_updater_name, e2.name AS data_creator_name");
            sbQuery.AppendFormat(" from {0} s", MST_TABLE_NAME);
            sbQuery.Append(" inner join employees e1 on s.data_updater=e1.code");
            sbQuery.Append(" inner join employees e2 on s.data_creator=e2.code");
            // The master index is formatted directly into the SQL text.
            sbQuery.AppendFormat(" where s.midx = {0}", MasterIndex);

            string sSqlSelectMaster = sbQuery.ToString();

            // The row reference is dropped and the old table disposed before it is replaced, so no
            // stale master row outlives its table.
            if (m_dtTableMst != null)
            {
                m_dtRowMst = null;
                m_dtTableMst.Dispose();
            }

            m_dtTableMst = GVar.Db.GetDataTable(sSqlSelectMaster);

            // A null table from GetDataTable is treated as a load failure.
            if (m_dtTableMst == null)
            {
                return false;
            }

            // For a new slip the fetched table serves only as the column layout; NewMaster clears
            // it and adds a fresh row.
            if (MasterIndex == -1)
            {
                NewMaster(0);
            }
            else
            {
                // An existing slip is never treated as new, so later edits refresh its update
                // stamp.
                m_isNewMaster = false;

                if (m_dtTableMst.Rows.Count == 0)
                {
                    // A positive index with no matching row shows the index in a message and makes
                    // the caller stop.
                    MessageBox.Show("해당 전표를 찾을 수 없습니다.(전표번호:" + MasterIndex + ")");
                    return false;
                }

                m_dtRowMst = m_dtTableMst.Rows[0];
            }

            return true;
        }

        /// <summary>
        /// NewMaster : 새로운 마스터행 형성
        /// </summary>
        /// <param name="_ccode"></param>
        void NewMaster(int _ccode = 0)
        {
            // This flag keeps btnDel, DataUpdate and CellValueChanged from calling
            // UpdateMaster("data_updated"); only LoadMaster sets it back to false, so it stays set
            // even after InsertMaster saves the slip.
            m_isNewMaster = true;
            string sWriteDate = string.Empty;
            if (MasterIndex != -1)
            {
                MasterIndex = -1;
            }

            // The master table holds only the new row; GetNewRow builds it from the loaded column
            // layout.
            m_dtTableMst.Clear();
            m_dtRowMst = m_dbMst.GetNewRow(m_dtTableMst);
            // With keep-date on, the picker's date is used; otherwise today.
            if (this.chkSaveWriteDate.IsChecked == true)
            {
                m_dtRowMst["writedate"] = dtpWriteDate.DateTime;
            }
            else
            {
                m_dtRowMst["writedate"] = DateTime.Today;
            }
            
            // Defaults: the login user's office, immd_yn 1, the login user as creator and updater
            // (codes and the display names the join would supply), and no VAT-inclusion code yet.
            m_dtRowMst["ocode"] = GVar.LoginUser.OfficeCode;
            m_dtRowMst["immd_yn"] = 1;
            m_dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            m_dtRowMst["data_updater_name"] = GVar.LoginUser.UserName;
            m_dtRowMst["immd_vattype"] = DBNull.Value;
            // Marks the new row Unchanged so these defaults become its baseline before
            // AssignMasterData copies the screen values in.
            m_dtRowMst.AcceptChanges();
        }

        /// <summary>
        /// RefreshSheet: 상세 테이블 로드
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// HISTORY : [2015/02/23] - 0원 쿼리 수정
        /// </remarks>
        bool RefreshSheet()
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Clear();
            // The line total is computed in SQL as sup_amt plus vat, and lines come back in seq
            // order.
            sbQuery.Append("select a.*, (a.sup_amt + a.vat) as total");
            sbQuery.AppendFormat(" from {0} a", DET_TABLE_NAME);
            sbQuery.AppendFormat(" where a.midx = {0}", MasterIndex);
            sbQuery.Append(" order by a.seq");
            string sSqlSelect = sbQuery.ToString();

            // The old detail table is disposed before the new one replaces it as the grid source.
            if (m_dtTableDet != null)
            {
                m_dtTableDet.Dispose();
            }

            m_dtTableDet = GVar.Db.GetDataTable(sSqlSelect);

            if (m_dtTableDet == null)
            {
                return false;
            }

            // Gives the detail table a primary key on seq.
            GVar.Db.CreateTablePrimaryKey(m_dtTableDet, "seq");

            dataGrid1.ItemsSource = m_dtTableDet;

            // A new slip gets no blank entry row here; fbCustomerOffices_AfterFind adds it once a
            // customer is chosen.
            if (MasterIndex == -1)
            {
                return true;
            }


            // An existing slip gets a blank entry row at the end, and focus moves to its product
            // name cell ready for input.
            AddNewRow(-1);
            dataGrid1.View.MoveLastRow();
            dataGrid1.CurrentColumn = dataGrid1.Columns["pname"];

            return true;
        }

        /// <summary>
        /// RefreshMaster: 마스터 세부항목에 출력
        /// </summary>
        /// <param name="_isInserted"></param>
        /// <returns></returns>
        /// <remarks>
        /// HISTORY : [2015/02/23] - 거래처 출력
        ///           [2015/02/25] - 부가세 출력
        /// </remarks>
        bool RefreshMaster(bool _isInserted)
        {
            // While this flag is set, the date, serial, bill-type, card, cash and tax-type
            // handlers do not write back; finally clears it even when an exception is caught.
            m_isRefreshMaster = true;
            try
            {
                /// 번호, 작성자, 수정자, 수정시간 출력
                if (_isInserted || MasterIndex > 0)
                {
                    // After an insert (_isInserted) only the number, creator and updater are shown
                    // before returning; a loaded slip shows them and then continues with the other
                    // fields.
                    this.txtMidx.Text = m_dtRowMst["midx"].ToString();

                    // Formatted as yyyy-MM-dd HH:mm:ss; a DBNull value formats as empty text.
                    this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", m_dtRowMst["data_created"]);
                    this.txtDataCreatorName.Text = m_dtRowMst["data_creator_name"].ToString();
                    this.txtDataCreator.Text = string.Format("({0})", m_dtRowMst["data_creator"]);

                    RefreshMaster_DataUpdated();

                    if (_isInserted) return true;
                }

                /// 작성일자, 거래처 출력
                this.dtpWriteDate.DateTime = (DateTime)m_dtRowMst["writedate"];
               
                // The customer is re-queried only when the stored code is positive and differs
                // from the code already in the find box.
                int _ccode_o = (int)m_dtRowMst["ccode_o"];
                if (_ccode_o > 0 && _ccode_o != this.fbCustomerOffices.GetCodeToInt(0))
                {
                    RefreshCustomerInfo(_ccode_o);
                    this.fbCustomerOffices.SetTextCode(m_dtRowCust["code"], m_dtRowCust["comp_name"]);
                }

                // Serials are zero-padded for display: taxsn 42 shows as 000042, and bookno1 7
                // shows as 007.
                this.txtTaxSn.Text = m_dtRowMst["taxsn"].ToString().PadLeft(6, '0');
                this.txtBookNo.Text = m_dtRowMst["bookno1"].ToString().PadLeft(3, '0');
                this.txtIsueNo.Text = m_dtRowMst["bookno2"].ToString().PadLeft(3, '0');

                // tax_type 0, 1 and 2 select combo items 0, 1 and 2. The VAT-inclusion panel
                // dcp_tax is shown and enabled only for 1, and any other value leaves the combo as
                // it was.
                if (m_dtRowMst["tax_type"].ToString() == "0")
                {
                    this.cmbVattype.SelectedIndex = 0;
                    this.dcp_tax.IsEnabled = false;
                    this.dcp_tax.Visibility = Visibility.Hidden;
                }
                else if (m_dtRowMst["tax_type"].ToString() == "1")
                {
                    this.cmbVattype.SelectedIndex = 1;
                    this.dcp_tax.IsEnabled = true;
                    this.dcp_tax.Visibility = Visibility.Visible;
                }
                else if (m_dtRowMst["tax_type"].ToString() == "2")
                {
                    this.cmbVattype.SelectedIndex = 2;
                    this.dcp_tax.IsEnabled = false;
                    this.dcp_tax.Visibility = Visibility.Hidden;
                }

              
                // The bill-type radios are restored from the saved setting, not from the row's
                // recved_yn.
                m_helper.LoadSettingRadioButton(customerSend, "임의계산서_청구영수_sale", "0");

                // card_yn 0 means neither box, 1 means card and 2 means cash, the same codes
                // AssignMasterData and the click handlers write.
                if (m_dtRowMst["card_yn"].ToString() == "0")
                {
                    this.chkCard.IsChecked = false;
                    this.chkCash.IsChecked = false;
                }
                else if (m_dtRowMst["card_yn"].ToString() == "1")
                {
                    this.chkCard.IsChecked = true;
                    this.chkCash.IsChecked = false;
                }
                else if (m_dtRowMst["card_yn"].ToString() == "2")
                {
                    this.chkCard.IsChecked = false;
                    this.chkCash.IsChecked = true;
                }
                // Default VAT option, later overridden by the saved setting for a new slip or by
                // immd_vattype for a taxable slip.
                this.rdoVat_Tax.IsChecked = true;

                this.txtRemarks.Text = m_dtRowMst["remarks"].ToString();

                if (MasterIndex == -1)
                {
                    // For a new slip with keep-last turned on and a stored tax type, the stored
                    // value sets the panel, the VAT radio ("0" means rdoVat_Tax) and then the
                    // combo index. A non-numeric stored value throws, is caught, and the method
                    // returns false.
                    if (m_cfgForm.GetValue("임의계산서_세액구분최근값유지", "False") == "True"
                        && m_cfgForm.GetValue("임의계산서_세액구분", "") != "")
                    {
                        if(int.Parse(m_cfgForm.GetValue("임의계산서_세액구분", "")) == 1)
                        {
                            this.dcp_tax.IsEnabled = true;
                            this.dcp_tax.Visibility = Visibility.Visible;

                            if (m_cfgForm.GetValue("임의계산서_부가세포함여부", "0") == "0")
                            {
                                this.rdoVat_Tax.IsChecked = true;
                            }
                            else
                            {
                                this.rdoVat_Free.IsChecked = true;
                            }
                        }
                        else
                        {
                            this.dcp_tax.IsEnabled = false;
                            this.dcp_tax.Visibility = Visibility.Hidden;
                        }
                        this.cmbVattype.SelectedIndex = int.Parse(m_cfgForm.GetValue("임의계산서_세액구분", ""));
                    }

                }
                else if(m_dtRowMst["tax_type"].ToString() == "1")
                {

                    // For a stored taxable slip, immd_vattype 1 selects rdoVat_Tax and 2 selects
                    // rdoVat_Free, matching what AssignMasterData and VatChange store.
                    if (m_dtRowMst["immd_vattype"].ToString() == "1")
                    {
                        this.rdoVat_Tax.IsChecked = true;
                    }
                    else if (m_dtRowMst["immd_vattype"].ToString() == "2")
                    {
                        this.rdoVat_Free.IsChecked = true;
                    }
                }
                    
                // A non-empty approval number locks the slip: the closed caption shows, the master
                // fields are disabled and grid editing is turned off until ClearScreen lifts the
                // lock.
                if (m_dtRowMst["etax_appv_no"].ToString() != string.Empty)
                {
                    m_isClosedData = true;
                    this.lblClosingCaption.Visibility = Visibility.Visible;
                    this.stackMaster.IsEnabled = false;
                    this.tableView1.AllowEditing = false;
                    
                }

                return true;
            }
            catch (Exception e)
            {
                // Reported through the common exception handler with its flag set to true; callers
                // then stop their refresh sequence.
                GMod.ExceptionCommon(e, true);
                return false;
            }
            finally
            {
                m_isRefreshMaster = false;
            }
        }

        /// <summary>
        /// 패널 쓰기 가능 여부 설정 함수
        /// </summary>
        /// <param name="_isEnabled"></param>
        void SetInputEnabled(bool _isEnabled)
        {
            // Called only when input authority is missing; disables the master panel and grid
            // editing together.
            this.panelMaster.IsEnabled = _isEnabled;
            this.tableView1.AllowEditing  = _isEnabled;
        }

        /// <summary>
        /// RefreshCustomerInfo: 거래처정보를 화면의 거래처항목에 출력
        /// </summary>
        /// <param name="_customerCode"></param>
        void RefreshCustomerInfo(int _customerCode)
        {
            // Clearing first means a non-positive code leaves the customer fields empty and the
            // tax-type combo disabled.
            ClearCustomerInfo();
            if (_customerCode <= 0) return;

            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("select c.code, c.comp_name, c.ceo_name, c.comp_sn, c.telno1, c.hpno, c.faxno, c.vattype, c.addr_m, c.addr_d");
            sbQuery.Append(" from customer_offices as c");
            // The customer code is formatted directly into the SQL text.
            sbQuery.AppendFormat(" where c.code = {0}", _customerCode);
            string sSqlSelect = sbQuery.ToString();

            DataTable dtTable = GVar.Db.GetDataTable(sSqlSelect);
            // A null table leaves the customer fields cleared.
            if (dtTable == null) return;

            m_dtRowCust = dtTable.Rows[0];

            // Only a new slip takes its tax type from the customer: vattype 2 selects combo item 1
            // with rdoVat_Free, vattype 3 selects item 2 with rdoVat_Tax, and any other value is
            // used as the index itself (0 selects item 0) with rdoVat_Tax.
            if (MasterIndex == -1)
            {
                int _vattype = 0;
                _vattype = Convert.ToInt32(m_dtRowCust["vattype"]);

                if (_vattype == 2) // 거래처 구분에서 과세일때 체크박스의 과세에 체크하기 위해서(부가세 계산시 과세 계산 방식을 구분 => 기본값)
                {
                    this.cmbVattype.SelectedIndex = 1;
                    this.rdoVat_Free.IsChecked = true;
                }
                else if (_vattype == 3)
                {
                    this.cmbVattype.SelectedIndex = 2;
                    this.rdoVat_Tax.IsChecked = true;
                }
                else
                {
                    // ClearCustomerInfo set the index to -1 just before, so this first selection
                    // has no removed item and cmbVattype_SelectionChanged returns without
                    // prompting.
                    this.cmbVattype.SelectedIndex = _vattype;
                    this.rdoVat_Tax.IsChecked = true;
                }

                
                // The VAT-inclusion panel follows combo item 1 only.
                if(this.cmbVattype.SelectedIndex == 1)
                {
                    this.dcp_tax.IsEnabled = true;
                    this.dcp_tax.Visibility = Visibility.Visible;
                }
                else
                {
                    this.dcp_tax.IsEnabled = false;
                    this.dcp_tax.Visibility = Visibility.Hidden;
                }


                // With keep-last turned on and a stored tax type, the stored values override the
                // customer's default.
                if (m_cfgForm.GetValue("임의계산서_세액구분최근값유지", "False") == "True"
                    && m_cfgForm.GetValue("임의계산서_세액구분", "") != "")
                {
                    if (int.Parse(m_cfgForm.GetValue("임의계산서_세액구분", "")) == 1)
                    {
                        if (m_cfgForm.GetValue("임의계산서_부가세포함여부", "0") == "0")
                        {
                            this.rdoVat_Tax.IsChecked = true;
                        }
                        else
                        {
                            this.rdoVat_Free.IsChecked = true;
                        }
                    }
                    this.cmbVattype.SelectedIndex = int.Parse(m_cfgForm.GetValue("임의계산서_세액구분", ""));
                }
            }

            // Shows the business number and the address, built from the main and detail parts
            // joined by a space.
            this.txtCompSN.Text = m_dtRowCust["comp_sn"].ToString();
            this.txtAddress.Text = m_dtRowCust["addr_m"].ToString() + " " + m_dtRowCust["addr_d"].ToString();

            // The tax-type combo becomes selectable only once a customer is loaded.
            EnabledCustomerInfo(true);
        }

        /// <summary>
        /// 선택한 거래처 정보 지워주기
        /// </summary>
        void ClearCustomerInfo()
        {
            // Disables the tax-type combo, drops the customer row and blanks the fields; setting
            // the index to -1 also removes any selection.
            EnabledCustomerInfo(false);

            m_dtRowCust = null;

            this.cmbVattype.SelectedIndex = -1;
            this.txtCompSN.Text = string.Empty;
            this.txtAddress.Text = string.Empty;
        }

        /// <summary>
        /// Only the tax-type combo is tied to whether a customer is loaded.
        /// </summary>
        void EnabledCustomerInfo(bool _isEnabled)
        {
            this.cmbVattype.IsEnabled = _isEnabled;
        }


        /// <summary>
        /// RefreshMaster_DataUpdated: 데이터 수정시간 출력
        /// </summary>
        void RefreshMaster_DataUpdated()
        {
            // Refreshes the update time, updater name and code in parentheses; UpdateMaster calls
            // this after every successful write.
            this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", m_dtRowMst["data_updated"]);
            this.txtDataUpdaterName.Text = m_dtRowMst["data_updater_name"].ToString();
            this.txtDataUpdater.Text = string.Format("({0})", m_dtRowMst["data_updater"]);
        }

        /// <summary>
        /// 마스터항목 초기화
        /// </summary>
        /// <remarks>
        /// HISTORY : [2015/02/23] - 거래처, 부가세 초기화
        ///           [2015/07/20] - 일자저장옵션 추가
        /// </remarks>
        void ClearScreen()
        {
            // Leaving a saved slip whose detail table holds at most the entry row deletes the
            // master; the detail rows are cleared further down, so a second call with -1 does not
            // delete again.
            if (this.MasterIndex != -1)
            {
                if (this.m_dtTableDet != null && this.m_dtTableDet.Rows.Count <= 1)
                {
                    m_dbMst.DeleteEmptyMaster(this.MasterIndex);
                }
                this.MasterIndex = -1;
            }

            this.txtMidx.Text = string.Empty;

            // Without keep-date the picker returns to today; with it, the date saved in the PC
            // config is restored, and an empty string falls back to today.
            if (this.chkSaveWriteDate.IsChecked == false)
            {
                this.dtpWriteDate.ToDay();
            }
            else
            {
                string sWriteDate = GVar.ConfigPC.GetValue("임의계산서_작성일자_sale", "");

                if (sWriteDate == "")
                {
                    this.dtpWriteDate.DateTime = System.DateTime.Today;
                }
                else
                {
                    this.dtpWriteDate.DateTime = System.Convert.ToDateTime(sWriteDate);
                }
            }

            // Clears the find box and the customer fields, which also disables the tax-type combo.
            this.fbCustomerOffices.ClearTextAndCode();
            ClearCustomerInfo();

            // Placeholder values for totals and creator or updater fields until a slip is shown.
            this.txtTotalSup_amt.Text = "0";
            this.txtTotalVat.Text = "0";
            this.txtTotal.Text = "0";
            this.txtRemarks.Text = string.Empty;
            this.txtDataCreated.Text = "0000-00-00 00:00:00";
            this.txtDataCreatorName.Text = "미지정";
            this.txtDataCreator.Text = "(0)";
            this.txtDataUpdated.Text = "0000-00-00 00:00:00";
            this.txtDataUpdaterName.Text = "미지정";
            this.txtDataUpdater.Text = "(0)";

            // Lifts the locks that RefreshMaster set for a slip with an approval number.
            if (m_isClosedData == true)
            {
                m_isClosedData = false;
                this.lblClosingCaption.Visibility = Visibility.Hidden;
                this.stackMaster.IsEnabled = true;
                this.tableView1.AllowEditing = true;
            }

            //상세테이블 초기화
            if (m_dtTableDet != null)
            {
                // Clear removes the rows but keeps the bound table and its columns, so the grid
                // stays bound to the same object.
                m_dtTableDet.Clear();
            }

            // Recomputes the serial boxes for the current office and write date.
            this.SetStartSerial();
        }

        /// <summary>
        /// fbCustomerOffices_AfterFind: 거래처 찾기 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="succ"></param>
        private void fbCustomerOffices_AfterFind(object sender, bool succ)
        {
            // A cancelled or failed search changes nothing.
            if (!succ) return;

            // Choosing a customer while a saved slip is open starts a new slip: the chosen code
            // and text are kept, New clears the box, and they are written back afterwards.
            if (this.MasterIndex != -1)
            {
                int _tempCode = fbCustomerOffices.GetCodeToInt(0);
                string _tempText = fbCustomerOffices.Text;

                ControlsUtil.PerformClick(this.btnNew);
                fbCustomerOffices.SetTextCode(_tempCode, _tempText);
            }

            // On an unsaved slip the customer code goes into the master row and the customer's tax
            // type is applied; the row is written only when the first product is entered.
            if (MasterIndex == -1)
            {
                DbObject.TableBase.ChangedAssign(m_dtRowMst, "ccode_o", fbCustomerOffices.GetCodeToInt(0));
                RefreshCustomerInfo(fbCustomerOffices.GetCodeToInt(0));

                // The first blank entry row is created here for a new slip, with focus on its
                // product name cell.
                if (m_dtTableDet.Rows.Count == 0)
                {
                    AddNewRow(-1);
                    dataGrid1.View.MoveLastRow();
                    dataGrid1.CurrentColumn = dataGrid1.Columns["pname"];

                }
                return;
            }
        }

        /// <summary>
        /// InsertMaster: 마스터테이블에 새로운데이터 삽입
        /// </summary>
        /// <returns></returns>
        bool InsertMaster()
        {
            // The read-only check comes before anything is copied into the master row.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.", "");
                return false;
            }

            // AssignMasterData copies all master fields from the screen and always returns true.
            if (!AssignMasterData()) return false;

            string sIssueDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Insert failure stops the caller before any detail row is saved.
            if (!m_dbMst.InsertRow(m_dtRowMst, false)) return false;
            
            // The new slip number is read from the row's midx after the insert and becomes the
            // screen's MasterIndex.
            MasterIndex = (int)m_dtRowMst["midx"];

            // Shows only the new number and the creator and updater fields.
            RefreshMaster(true);
            // On a new slip the entry row being saved is the table's first row, created with midx
            // -1, so it gets the real index before its own insert.
            m_dtTableDet.Rows[0]["midx"] = MasterIndex;

            return true;
        }

        /// <summary>
        /// 마스터 데이터를 전표자료에 덮어씌워줌
        /// </summary>
        bool AssignMasterData()
        {
            // One timestamp is taken for issue_dttime.
            System.DateTime sDateTime = System.DateTime.Now;

            // ChangedAssign sets each field on the master row and reports whether the value
            // changed.
            ChangedAssign(m_dtRowMst, "ocode", this.cmbOfficeCategory.SelectedValue);
            ChangedAssign(m_dtRowMst, "taxsn", this.txtTaxSn.Text);
            ChangedAssign(m_dtRowMst, "bookno1", this.txtBookNo.Text);
            ChangedAssign(m_dtRowMst, "bookno2", this.txtIsueNo.Text);
            ChangedAssign(m_dtRowMst, "immd_yn", 1);

            // vatType stays 0 except for combo item 1, where rdoVat_Free gives 2 and rdoVat_Tax
            // gives 1; item 0 stores tax_type 0, item 1 stores 1, and item 2 stores 2.
            int vatType = 0;
            if (this.cmbVattype.SelectedIndex == 0) // 면세
            {
                ChangedAssign(m_dtRowMst, "tax_type", 0);
            }
            else if (this.cmbVattype.SelectedIndex == 1) // 과세
            {
                ChangedAssign(m_dtRowMst, "tax_type", 1);
                if (this.rdoVat_Free.IsChecked == true)
                {
                    vatType = 2;
                }
                else if (this.rdoVat_Tax.IsChecked == true)
                {
                    vatType = 1;
                }

            }
            else if (this.cmbVattype.SelectedIndex == 2) // 영세
            {
                ChangedAssign(m_dtRowMst, "tax_type", 2);
            }

            ChangedAssign(m_dtRowMst, "immd_vattype", vatType);

            // The customer code is taken as text from the find box.
            ChangedAssign(m_dtRowMst, "ccode_o", this.fbCustomerOffices.Code);
            ChangedAssign(m_dtRowMst, "writedate", this.dtpWriteDate.DateTime);
            ChangedAssign(m_dtRowMst, "issue_dttime", sDateTime);
            ChangedAssign(m_dtRowMst, "blank", 0);
            ChangedAssign(m_dtRowMst, "remarks", this.txtRemarks.Text);
            // rdoBill_General gives recved_yn 0; any other state gives 1.
            if (this.rdoBill_General.IsChecked == true)
            {
                ChangedAssign(m_dtRowMst, "recved_yn", 0);
            }
            else
            {
                ChangedAssign(m_dtRowMst, "recved_yn", 1);
            }

            // Card gives 1 and cash gives 2; if both were checked cash would win, though the click
            // handlers keep them exclusive.
            int _cashCard = 0;

            if(this.chkCard.IsChecked == true)
            {
                _cashCard = 1;
            }

            if(this.chkCash.IsChecked == true)
            {
                _cashCard = 2;
            }

            ChangedAssign(m_dtRowMst, "card_yn", _cashCard);

            // Clearing the modified flag stops txtRemarks_LostKeyboardFocus from writing the same
            // remarks again.
            this.txtRemarks.IsModified = false;
            return true;
        }

        /// <summary>
        /// UpdateMaster: 마스터테이블 정보 수정
        /// </summary>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        bool UpdateMaster(string _fieldName)
        {
            // Every master write passes through this check, so read-only users get a message
            // instead of an update.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.", "");
                return false;
            }

            // The updater code and name are set on every call, so each write also records the
            // current user.
            ChangedAssign(m_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            ChangedAssign(m_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            // For the update stamp, a ChangedAssign that reports no change ends the call with
            // success and no database write.
            if (_fieldName == "data_updated")
            {
                if (!ChangedAssign(m_dtRowMst, "data_updated", System.DateTime.Now))
                {
                    return true;
                }
            }

            // Only the named field is passed to UpdateRow; a failure returns false and leaves the
            // display as it was.
            if (!m_dbMst.UpdateRow(m_dtRowMst, _fieldName)) return false;

            // Refreshes the updated time and updater shown on screen after a successful write.
            RefreshMaster_DataUpdated();
            return true;
        }

        #endregion

        #region MASTER EVENTS

        private void dtpWriteDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // The date is saved to the PC config on every change, even during RefreshMaster, so
            // the keep-date option restores the last picked date.
            GVar.ConfigPC.SetValue("임의계산서_작성일자_sale", this.dtpWriteDate.EditValue.ToString());
            object sWriteDate = dtpWriteDate.DateTime;
            if (m_isRefreshMaster) return;

            // On a saved slip an actual change to writedate is written at once; an unchanged value
            // stops here without touching the detail rows.
            if (MasterIndex != -1)
            {
                if (!ChangedAssign(m_dtRowMst, "writedate", dtpWriteDate.DateTime)) return;
                UpdateMaster("writedate");
            }
            
            // Runs for new and saved slips so the pending entry row follows the new date.
            ChangeDetDate();
        }

        private void ChangeDetDate()
        {
            // A missing or empty detail table has no entry row to update.
            if (m_dtTableDet == null) return;
            if (m_dtTableDet.Rows.Count == 0) return;

            /// 입력된 마지막 행에 대해서만 수행
            var _dtRow = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];

            // Only a last row still in Added state gets the new date. AcceptChanges followed by
            // SetAdded keeps it Added, which CellValueChanged uses to recognise the unsaved entry
            // row.
            if (_dtRow.RowState == DataRowState.Added)
            {
                _dtRow["dealdate"] = dtpWriteDate.DateTime;
                _dtRow.AcceptChanges();
                _dtRow.SetAdded();
            }
        }

        private void txtTaxSn_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Written back only for a saved slip, when the user changed the box and no refresh is
            // in progress; an unchanged value returns before padding.
            if (MasterIndex != -1 && txtTaxSn.IsModified && !m_isRefreshMaster)
            {
                if (!ChangedAssign(m_dtRowMst, "taxsn", this.txtTaxSn.Text)) return;
                UpdateMaster("taxsn");
                this.txtTaxSn.IsModified = false;
            }

            // Pads to six digits, so 42 becomes 000042; a new slip takes the value later through
            // AssignMasterData.
            this.txtTaxSn.Text = this.txtTaxSn.Text.PadLeft(6, '0');
            
        }

        private void txtBookNo_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same write-back rule as the tax serial, for the book number.
            if (MasterIndex != -1 && txtBookNo.IsModified && !m_isRefreshMaster)
            {
                if (!ChangedAssign(m_dtRowMst, "bookno1", this.txtBookNo.Text)) return;
                UpdateMaster("bookno1");
                this.txtBookNo.IsModified = false;
            }

            // Pads to three digits, so 5 becomes 005.
            this.txtBookNo.Text = this.txtBookNo.Text.PadLeft(3, '0');
        }


        private void txtIsueNo_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same write-back rule for the issue number; after the write the box is refilled from
            // the row's stored value.
            if (MasterIndex != -1 
                && this.txtIsueNo.IsModified
                && !m_isRefreshMaster)
            {
                if (!ChangedAssign(m_dtRowMst, "bookno2", this.txtIsueNo.Text)) return;
                UpdateMaster("bookno2");
                this.txtIsueNo.Text = m_dtRowMst["bookno2"].ToString().PadLeft(3, '0');
                this.txtIsueNo.IsModified = false;
            }

            // Pads to three digits whether or not anything was written.
            this.txtIsueNo.Text = this.txtIsueNo.Text.PadLeft(3, '0');
        }

        private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Remarks follow the same write-back rule and are not padded.
            if (MasterIndex != -1 && txtRemarks.IsModified && !m_isRefreshMaster)
            {
                if (!ChangedAssign(m_dtRowMst, "remarks", this.txtRemarks.Text)) return;
                UpdateMaster("remarks");
                this.txtRemarks.IsModified = false;
            }
        }

        /// <summary>
        /// 삭제할 상세내용 삭제
        /// </summary>
        /// <param name="_isAllDelete"></param>
        /// <returns></returns>
        int DeleteDetail(bool _isAllDelete)
        {
            // Returns 0 without deleting when delete authority is missing, the slip is unsaved, or
            // the table holds only the entry row.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL)) return 0;
            if (MasterIndex == -1) return 0;
            if (m_dtTableDet.Rows.Count <= 1) return 0; //최소 1개는 남겨두어야 함

            bool isRowDeselect = false;

            // A single delete with nothing selected uses the focused row and remembers to clear
            // that selection again; a full delete selects every row.
            if (!_isAllDelete)
            {
                if (dataGrid1.SelectedItems.Count == 0)
                {
                    dataGrid1.SelectItem(this.tableView1.FocusedRowHandle);
                    isRowDeselect = true;
                }
            }
            else
            {
                dataGrid1.SelectAll();
                isRowDeselect = true;
            }

            // Handle of the last list row, the blank entry row, which is never deleted.
            int _lastVisibleRowHandle = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
            string title;
            string message;

            // A lone selection on the entry row shows a message and returns 0.
            if (dataGrid1.SelectedItems.Count == 1)
            {
                if (dataGrid1.GetSelectedRowHandles()[0] == _lastVisibleRowHandle)
                {
                    MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);
                    if (isRowDeselect) dataGrid1.UnselectAll();
                    return 0;
                }

                // A lone selected row with a negative key is removed only from the local table,
                // with no database call, and counts as 0 deleted.
                int _keyValue = (int)(dataGrid1.SelectedItems[0] as DataRowView)[m_dbDet.KeyField2];
                if (_keyValue < 0)
                {
                    GVar.Db.DataRowDelete(m_dtTableDet, _keyValue);
                    return 0;
                }
            }

            // The entry row is excluded from the selection before counting and confirming.
            dataGrid1.UnselectItem(_lastVisibleRowHandle);

            if (!_isAllDelete)
            {
                title = "선택삭제";
                // The single-delete prompt shows how many rows are selected.
                message = string.Format("{0}\n({1}건 선택됨)", Properties.Resources.MSG_DEL_YN, dataGrid1.SelectedItems.Count);
            }
            else
            {
                title = " 전체삭제";
                message = string.Format("{0}", Properties.Resources.MSG_DEL_ALL_YN);
            }

            // Answering No clears any selection this method made and returns 0.
            if (MsgBox.ShowYesNo(message, title) == MessageBoxResult.No)
            {
                if (isRowDeselect) dataGrid1.UnselectAll();
                return 0;
            }

            // Keys are collected before deleting, because removing rows from the bound table
            // changes SelectedItems.
            string[] _deleteKeys = new string[dataGrid1.SelectedItems.Count];
            int _cnt = 0;
            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                _deleteKeys[_cnt++] = item[m_dbDet.KeyField2].ToString();
            }

            int _succCnt = 0;
            // Deletes one key at a time and stops at the first failure; with three rows selected
            // and the second failing, 1 is returned and the third is left.
            for (int i = 0; i < _deleteKeys.Length; i++)
            {
                if (!m_dbDet.DeleteRow(MasterIndex.ToString(), _deleteKeys[i])) break;
                _succCnt++;

                // The local row is removed only after its database delete succeeded.
                GVar.Db.DataRowDelete(m_dtTableDet, _deleteKeys[i]);
            }

            return _succCnt;
        }

        /// <summary>
        /// 새로운행을 추가하여 행을 반환
        /// </summary>
        /// <returns></returns>
        DataRow AddNewRow()
        {
            // Builds a detail row for the current slip with the picker's date and the login user
            // as creator and updater.
            DataRow newRow = m_dbDet.GetNewRow(m_dtTableDet);
            newRow["midx"] = MasterIndex;
            newRow["dealdate"] = dtpWriteDate.DateTime;
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            return newRow;
        }

        /// <summary>
        /// 품명 등 편집 중 빈 값에서 Enter 입력 시에도 검증이 실행되도록 값을 갱신
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only on Enter in an open editor in the pname, sname or charge_name columns.
            if (e.Key != Key.Return) return;
            if (this.dataGrid1.View.ActiveEditor == null) return;
            if (!new string[] { "pname", "sname", "charge_name" }.Contains(this.dataGrid1.CurrentColumn.FieldName)) return;

            string _focusedValue = string.Empty;
            string _editValue = string.Empty;

            if (this.dataGrid1.GetFocusedValue() != null)
            {
                _focusedValue = this.dataGrid1.GetFocusedValue().ToString();
            }

            if (this.dataGrid1.View.ActiveEditor != null && this.dataGrid1.View.ActiveEditor.EditValue != null)
            {
                _editValue = this.dataGrid1.View.ActiveEditor.EditValue.ToString();
            }

            // When both the cell and the editor are empty, setting 1 and then empty text marks the
            // editor as changed while leaving it blank.
            if (_focusedValue == string.Empty && _editValue == string.Empty)
            {
                this.dataGrid1.View.ActiveEditor.EditValue = 1;
                this.dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        private void cmbVattype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections from or to nothing, such as the -1 reset in ClearCustomerInfo and the
            // first pick after it, return without prompting; so does a slip with no customer.
            if (e.RemovedItems.Count == 0 || e.AddedItems.Count == 0) return;
            if (this.fbCustomerOffices.Code == string.Empty) return;

            // With only the entry row there is nothing to recalculate, so the panel is toggled
            // and, with keep-last on, the tax type and VAT radio are saved.
            if (m_dtTableDet.Rows.Count <= 1)
            {
                // 입력된 자료가 없으면 그냥 변경
                if (this.cmbVattype.SelectedIndex == 1)
                {
                    this.dcp_tax.IsEnabled = true;
                    this.dcp_tax.Visibility = Visibility.Visible;
                }
                else
                {
                    this.dcp_tax.IsEnabled = false;
                    this.dcp_tax.Visibility = Visibility.Hidden;
                }

                if (m_cfgForm.GetValue("임의계산서_세액구분최근값유지", "False") == "True")
                {
                    m_cfgForm.SetValue("임의계산서_세액구분", this.cmbVattype.SelectedIndex.ToString());
                    m_cfgForm.SetValue("임의계산서_부가세포함여부", (this.rdoVat_Tax.IsChecked == true) ? "0" : "1");
                }
                return;
            }

            // The prompt names the newly chosen item. On No, the handler is detached while the old
            // item is put back so the restore does not prompt again.
            if (MsgBox.ShowYesNo(string.Format("정말 부가세 구분을 [{0}]로 변경하시겠습니까?\n\n입력된 자료들의 공급가, 부가세가 다시 계산됩니다.", ((ComboBoxItem)e.AddedItems[0]).Content.ToString()), "세액구분 변경") == MessageBoxResult.No)
            {
                cmbVattype.SelectionChanged -= cmbVattype_SelectionChanged;
                cmbVattype.SelectedItem = e.RemovedItems[0];
                cmbVattype.SelectionChanged += cmbVattype_SelectionChanged;
                return;
            }

            if (this.cmbVattype.SelectedIndex == 1)
            {
                this.dcp_tax.IsEnabled = true;
                this.dcp_tax.Visibility = Visibility.Visible;
            }
            else
            {
                this.dcp_tax.IsEnabled = false;
                this.dcp_tax.Visibility = Visibility.Hidden;
            }


            if (m_cfgForm.GetValue("임의계산서_세액구분최근값유지", "False") == "True")
            {
                m_cfgForm.SetValue("임의계산서_세액구분", this.cmbVattype.SelectedIndex.ToString());
                m_cfgForm.SetValue("임의계산서_부가세포함여부", (this.rdoVat_Tax.IsChecked == true) ? "0" : "1");
            }

            // Recalculation also needs input authority.
            if (m_dtTableDet.Rows.Count <= 1) return;
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT)) return;

            // A saved slip stores the new tax type: item 0 gives 0, item 1 gives 1, item 2 gives
            // 2.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                int vatType = 0;
                if (this.cmbVattype.SelectedIndex == 0) // 면세
                {
                    vatType = 0;
                }
                else if (this.cmbVattype.SelectedIndex == 1) // 과세
                {
                    vatType = 1;
                }
                else if (this.cmbVattype.SelectedIndex == 2) // 영세
                {
                    vatType = 2;
                }

                if (ChangedAssign(m_dtRowMst, "tax_type", vatType))
                {
                    UpdateMaster("tax_type");
                }
            }

            // Every detail line is recalculated under the wait cursor, and focus then returns to
            // the grid.
            this.Cursor = Cursors.Wait;
            DataUpdate();
            this.Cursor = Cursors.Arrow;
            ((System.Windows.Controls.Control)this.dataGrid1.View).Focus();
        }

        private void DataUpdate()
        {
            // The count excludes the last row, the blank entry row, which the loop also skips.
            var _progressCount = m_dtTableDet.Rows.Count - 1;
            var _progressDlg = new MjWpfForms.ProgressDialog();

            _progressDlg.Show(this.Owner, "부가세 재계산중...", _progressCount);

            for (int i = 0; i < m_dtTableDet.Rows.Count - 1; i++)
            {
                DataRow _dtRow = m_dtTableDet.Rows[i];

                // Updating as a price change sends each row through CalcVat with the current tax
                // type; a row that fails to save is restored to its previous values.
                if (!UpdateDetail(_dtRow, "price", i))
                {
                    _dtRow.RejectChanges();
                }

                _progressDlg.Increase();
            }
            _progressDlg.Close();

            // The update stamp is touched once after all rows, and not for a slip still flagged as
            // new.
            if (!m_isNewMaster)
            {
                UpdateMaster("data_updated");
            }
        }

        private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            var row = e.Row as DataRowView;
            // The VAT cell cannot be edited for combo item 0 or 3; a floating message says why.
            if (e.Column == this.vat)
            {
                bool _isCancel = false;
                if (this.cmbVattype.SelectedIndex == 3 || this.cmbVattype.SelectedIndex == 0)
                {
                    _isCancel = true;
                }

                if (_isCancel)
                {
                    e.Cancel = true;
                    MjWpfForms.FloatMsg.Show("[면세]와 [영세]는 부가세 입력불가!", false, 1000);
                }
            }
        }
        #endregion

        #region GRID EVENTS

        private void GridColumn_Pname_Validate(object sender, GridCellValidationEventArgs e)
        {
            // The typed product name becomes the search text, and the row's list index is kept for
            // writing the choice back.
            var rowView = e.Row as DataRowView;
            int _listIndex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);
            int _rowCount = m_dtTableDet.Rows.Count;

            ProductFindWindow.Params fdlgParams;

            string text = (e.Value == null ? string.Empty : e.Value.ToString());
            fdlgParams = new ProductFindWindow.Params(text);

            // Search settings: adding a new product is allowed, sale mode, the slip's office, the
            // user's storehouse, and the parent form's saved options.
            fdlgParams.IsAllowProdAddNew = true;
            fdlgParams.BizMode = BizMode.SALE;
            fdlgParams.Ocode = (int)m_dtRowMst["ocode"];
            fdlgParams.Scode = GVar.LoginUser.StoreHouseCode;
            fdlgParams.ParentName = m_cfgForm.GetID();
            fdlgParams.UseParentConfig = true;

            IFindBox fBox = new ProductTable.DataFind();
            // The multi-select search returns every chosen product; the whole table is kept in
            // m_prodFindedTable for CellValueChanged.
            m_prodFindedTable = TableBase.ShowMuitiFindWindow(fBox, fdlgParams, Window.GetWindow(this));

            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
            {
                // The first product goes through the active editor, so the grid commits it as the
                // new pname and CellValueChanged saves it and fills further rows with the rest.
                InputProduct(_listIndex, m_prodFindedTable.Rows[0], true);
            }
            else
            {
                // With nothing chosen the editor closes, and after Enter the focus stays on this
                // cell.
                dataGrid1.View.HideEditor();

                if (dataGrid1.IsEnterKeyPressed)
                {
                    dataGrid1.StayCurrentCell(e);
                }
            }
        }


        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Compares object references, so only identical references such as two nulls return
            // here.
            if (e.OldValue == e.Value)
            {
                return;
            }

            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.", "");
                return;
            }
            int _listIndex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);
            // Maps the grid row handle to its list index and uses that index to pick the DataTable
            // row.
            DataRow _dtRow = m_dtTableDet.Rows[_listIndex];


            // An Added row is the unsaved entry row: only a product name is accepted there, and
            // any other column is put back to its old value.
            if (_dtRow.RowState == DataRowState.Added) //새로 추가된 행
            {
                if (e.Column.FieldName != "pname") //다시 원래값으로 돌림
                {
                    _dtRow[e.Column.FieldName] = e.OldValue;
                    return;
                }
                // 전표 머리 자료 삽입
                if (MasterIndex == -1)
                {
                    if (!InsertMaster()) return;

                }

                //등록한 행갯수
                int _tempVariable = 0;

                //찾은제품의 갯수
                int _tempSerial = 0;

                // Saves the row; a failure stops the loop and leaves the rest unsaved.
                do
                {

                    if (!m_dbDet.InsertRow(_dtRow, m_dtRowMst, true, false))
                    {
                        break;
                    }
                    _tempVariable++;


                    //마지막 행
                    if (_listIndex == m_dtTableDet.Rows.Count - 1)
                    {
                        AddNewRow(-1);
                    }
                    //db에 등록한 행보다 제품코드의 행이 클 경우
                    else if (_tempSerial < m_prodFindedTable.Rows.Count - 1)
                    {
                        AddNewRow(_listIndex + 1);
                    }

                    //제품 갯수와 인서트한 갯수가 일치할 경우 빠져나옴
                    _tempSerial++;
                    // Stops once each chosen product has been saved. For three products entered on
                    // a lone entry row: row 0 is saved and row 1 appended, row 1 gets product 2,
                    // is saved and row 2 appended, row 2 gets product 3, is saved, and row 3
                    // remains as the entry row.
                    if (_tempSerial >= m_prodFindedTable.Rows.Count)
                    {
                        break;
                    }

                    //다음 행를 찾아 데이타셋을 형성함
                    _listIndex = _listIndex + 1;
                    // Moves to the following row and fills it from the next chosen product before
                    // the next save.
                    _dtRow = m_dtTableDet.Rows[_listIndex];

                    int _rowHandle = dataGrid1.GetRowHandleByListIndex(_listIndex);
                    InputProduct(_listIndex, m_prodFindedTable.Rows[_tempSerial]);

                } while (m_prodFindedTable.Rows.Count > _tempVariable);

            }
            else // 이미 입력된 행
            {
                // The quantity and price before the edit go into m_dOldQty and m_dOldPrice; for a
                // qty or price edit the old value comes from the event, otherwise from the row.
                m_dOldQty = 0;
                m_dOldPrice = 0;
                if (e.Column.Name == "qty")
                {
                    m_dOldQty = double.Parse(e.OldValue.ToString());
                    m_dOldPrice = (double)_dtRow["price"];
                }
                else if (e.Column.Name == "price")
                {
                    m_dOldQty = (double)_dtRow["qty"];
                    m_dOldPrice = double.Parse(e.OldValue.ToString());
                }
                else
                {
                    m_dOldQty = (double)_dtRow["qty"];
                    m_dOldPrice = (double)_dtRow["price"];
                }

                
                // A pending proposed value on an Unchanged row is committed so the save sees the
                // edited value.
                if (_dtRow.RowState == DataRowState.Unchanged && _dtRow.HasVersion(DataRowVersion.Proposed))
                {
                    _dtRow.EndEdit();
                }
                
                int _fbCustomerOffices = fbCustomerOffices.GetCodeToInt(0);
                switch (e.Column.FieldName)
                {
                    case "price":
                        double _dUnitPrice = (double)e.Value;
                        break;
                    case "dc":
                        double _dDiscount = (double)e.Value;
                        break;
                }

                // A failed recalculation or save restores the row's previous values.
                if (!UpdateDetail(_dtRow, e.Column.FieldName, _listIndex))
                {
                    _dtRow.RejectChanges();
                }
            }
            // Any accepted edit on a slip not flagged as new also refreshes the master's update
            // stamp.
            if (!m_isNewMaster)
            {
                UpdateMaster("data_updated");
            }

        }

        /// <summary>
        /// 데이터세트 갱신
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        /// <remarks>
        /// HISTORY : [2015/03/02] - 합계항목에 대한 함수 생성
        /// </remarks>
        bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex)
        {
            // The same read-only guard as the master writes, so a recalculated row is never saved
            // for read-only users.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.", "");
                return false;
            }

            // Every saved edit records the current user as the row's updater.
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            // Picks the recalculation for the edited column; other columns are saved as entered.
            switch (_fieldName)
            {
                //수량, 단가변동
                case "qty":
                case "price":
                    CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                    break;
                //금액, 부가세 변동
                case "sup_amt":
                case "vat":
                    CellValueChanged_Amount(_dtRow, _fieldName);
                    break;
                //합계칸 계산
                case "total":
                    CellValueChanged_Total(_dtRow);
                    break;
                //규격 변동
                case "pnorm":
                    CellValueChanged_Norm(_dtRow, _listindex);
                    break;

            }

            // Saves the row together with the master row; failure returns false so the caller can
            // reject the changes.
            if (!m_dbDet.UpdateRow(_dtRow, m_dtRowMst, false, DataInputPath.NONE))
            {
                return false;
            }


            return true;
        }

        bool InputProduct(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor = false)
        {
            double _damount = 0;
            double _dvat = 0;

            double _dbQty, _dbPrice;

            // Quantity and price are read before the product's values overwrite them.
            DataRow _dtRow = m_dtTableDet.Rows[_listindex];

            _dbQty = (double)_dtRow["qty"];
            _dbPrice = (double)_dtRow["price"];

            // A row with a positive key keeps its quantity; any other row takes the product's qty
            // value.
            bool _isMasterExisted = (int)(_dtRow[m_dbDet.KeyField2]) > 0;

            int _ocode = (int)m_dtRowMst["ocode"];
            int _fbCustomerOffices = fbCustomerOffices.GetCodeToInt(0);
            int _productCode = (int)_prodFindedRow["code"];

            double _dQty;
            if (_isMasterExisted)
            {
                _dQty = (double)_dtRow["qty"];
            }
            else
            {
                _dQty = Convert.ToDouble(_prodFindedRow["qty"]);
            }

            double _dUnitprize = 0;
            _dUnitprize = (double)_prodFindedRow["saleprice"];

            
            // While the cell editor is open, the name goes through the editor so the grid commits
            // it; otherwise it is written to the row directly.
            if (_isActiveEditor)
            {
                dataGrid1.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            }
            else
            {
                _dtRow["pname"] = _prodFindedRow["name"];
            }
            _dtRow["pname_trans"] = _prodFindedRow["name"];

            // Spec and unit always come from the product, and the price is always the product's
            // sale price.
            _dtRow["pnorm"] = _prodFindedRow["norm"];
            _dtRow["unit"] = _prodFindedRow["unit"];
            if (!_isMasterExisted)
            {
                _dtRow["qty"] = _dQty;
            }
            _dtRow["price"] = _dUnitprize;


            // CalcVat reads the quantity and price now in the row, so the new price is already
            // used.
            CalcVat(_dbQty, _dbPrice, _dtRow, out _damount, out _dvat);

            _dtRow["sup_amt"] = _damount;
            _dtRow["vat"] = _dvat;
            _dtRow["total"] = _damount + _dvat;


            // Totals are refreshed after each product is written, and the method always returns
            // true.
            Total_Sum();

            return true;
        }

        bool CellValueChanged_QtyOrPrice(DataRow _dtRow, string _columnName)
        {
            double damount = 0;
            double dvat = 0;

            // Recalculates the row's amounts from its current quantity and price, then its total
            // and the footer.
            CalcVat(m_dOldQty, m_dOldPrice, _dtRow, out damount, out dvat);

            _dtRow["sup_amt"] = damount;
            _dtRow["vat"] = dvat;
            _dtRow["total"] = damount + dvat;


            Total_Sum();

            return true;
        }

        bool CellValueChanged_Amount(DataRow _dtRow, string _columnName)
        {
            double _amount = 0;
            double _vat = 0;
            // vatType starts at 1; only a supply-amount edit on a row whose price is 0
            // recalculates VAT, with combo item 0 or 2 giving 2 (no VAT), item 1 with rdoVat_Tax
            // giving 1, and item 1 otherwise giving 0.
            int vatType = 1; //1 : 포함 0 : 별도

            if (_columnName == "sup_amt") // 공급가액
            {
                if ((double)_dtRow["price"] == 0) // 단가 0일때(공급가액 계산)
                {
                    if (this.cmbVattype.SelectedIndex == 0)
                    {
                        vatType = 2;
                    }
                    else if (this.cmbVattype.SelectedIndex == 1)
                    {
                        if(this.rdoVat_Tax.IsChecked == true)
                        {
                            vatType = 1;
                        }
                        else
                        {
                            vatType = 0;
                        }
                        
                    }
                    else if (this.cmbVattype.SelectedIndex == 2)
                    {
                        vatType = 2;
                    }

                    double _dAmount = (double)_dtRow["sup_amt"];
                    // 0 treats the entry as VAT-exclusive and adds CalcVatExcluding of it; 1
                    // treats it as VAT-inclusive, keeps CalcSupply of it as supply and the
                    // remainder as VAT; 2 keeps it all as supply with zero VAT.
                    if (vatType == 0)
                    {
                        _amount = _dAmount;
                        _vat = FnPrice.CalcVatExcluding(_amount);
                    }
                    else if (vatType == 1)
                    {
                        _amount = FnPrice.CalcSupply(_dAmount);
                        _vat = _dAmount - _amount;
                    }
                    else //면세, 영세
                    {
                        _amount = _dAmount;
                        _vat = 0;
                    }
                    _dtRow["sup_amt"] = _amount;
                    _dtRow["vat"] = _vat;
                }
                else // 단가 0 아닐때
                {
                    // With a non-zero price, or for a VAT edit, the entered supply and VAT are
                    // kept and only the total is recomputed.
                    _amount = (double)_dtRow["sup_amt"];
                    _vat = (double)_dtRow["vat"];
                }
            }
            else
            {
                _amount = (double)_dtRow["sup_amt"];
                _vat = (double)_dtRow["vat"];
            }

            _dtRow["total"] = _amount + _vat;

            Total_Sum();

            return true;
        }

        bool CellValueChanged_Total(DataRow _dtRow)
        {
            // vatType starts at 1, so an empty combo selection also splits the total as taxable.
            int _vatGbn = GVar.ConfigDB.OptTaxRoundType;

            double _damount = 0;
            double _dvat = 0;
            int vatType = 1;
            double _dTotal = (double)_dtRow["total"];

            if (this.cmbVattype.SelectedIndex == 0)
            {
                vatType = 0;
            }
            else if(this.cmbVattype.SelectedIndex == 1)
            {
                vatType = 1;
            }
            else if (this.cmbVattype.SelectedIndex == 2)
            {
                vatType = 0;
            }
            // Items 0 and 2 keep the whole total as supply with zero VAT; item 1 takes
            // CalcVatIncluding of the total as VAT and the rest as supply, whichever VAT radio is
            // checked.
            if(vatType == 0)
            {
                _damount = _dTotal;
                _dvat = 0;

            }
            else
            {
                _dvat = FnPrice.CalcVatIncluding(_dTotal);


                _damount = _dTotal - _dvat;


            }
          
            // The total field is left as entered; only supply and VAT are rewritten before the
            // footer is summed.
            _dtRow["sup_amt"] = _damount;
            _dtRow["vat"] = _dvat;

            Total_Sum();
            return true;

        }

        /// <summary>
        /// 규격 바뀌었을 때 match되는 제품 있으면 그것으로 변경
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        bool CellValueChanged_Norm(DataRow _dtRow, int _listindex)
        {
            // A blank spec keeps the current product.
            if (string.IsNullOrWhiteSpace(_dtRow["pnorm"].ToString()))
            {
                return true;
            }

            // Looks up a product code by the row's name and new spec.
            int _productCode = ProductTable.GetPCodeByName(_dtRow["pname"].ToString(),
                _dtRow["pnorm"].ToString(), GVar.Db);

            // A result of 1, or the product the row already has, leaves the row unchanged.
            if (_productCode == 1 || _productCode == (int)_dtRow["pcode"])
            {
                return true;
            }

            // The search window is created only to obtain its SELECT text and is closed right
            // away; a code filter is then appended and one row fetched.
            ProductFindWindow fdlg = new ProductFindWindow(new ProductFindWindow.Params("") { BizMode = BizMode.SALE, Ocode = (int)this.m_dtRowMst["ocode"], Scode = GVar.LoginUser.StoreHouseCode });
            string _sSqlSelect = fdlg.GetSqlSelect();
            fdlg.Close();
            _sSqlSelect += String.Format(" WHERE a.code = '{0}'", _productCode);

            m_prodFindedRow = GVar.Db.GetDataRow(_sSqlSelect);

            // A found product is applied without the editor, replacing name, spec, unit and price;
            // every path returns true.
            if (m_prodFindedRow != null)
            {
                InputProduct(_listindex, m_prodFindedRow);
            }
            else
            {
                return true;
            }

            return true;
        }

        void Total_Sum()
        {
            double _SumSupAmt = 0;
            double _SumVat = 0;

            // Sums every detail row, including the blank entry row whose amounts are 0.
            foreach (DataRow item in m_dtTableDet.Rows)
            {
                _SumSupAmt += (double)item["sup_amt"];
                _SumVat += (double)item["vat"];
            }

            // The grand total is the supply sum plus the VAT sum, written as raw double text.
            this.txtTotalSup_amt.Text = _SumSupAmt.ToString();
            this.txtTotalVat.Text = _SumVat.ToString();
            this.txtTotal.Text = (_SumSupAmt + _SumVat).ToString();
        }




        #endregion

        void SetStartSerial()
        {
            // Serials are counted per office and per year of the write date, by matching writedate
            // against a pattern such as 2024%.
            string _sSqlFilter = " ocode = " + this.cmbOfficeCategory.SelectedValue?.ToString();
            _sSqlFilter = _sSqlFilter + " and writedate like '" + string.Format("{0:yyyy}", dtpWriteDate.DateTime) + "%'";


        
            // The next tax serial is taken from the database with a width of 6.
            this.txtTaxSn.Text = (this.m_dbObject.GetNextCode(_sSqlFilter, "taxsn", 6)).ToString();
            // The book number is the highest one in use, or 001 when none is.
            string _sStartSpSlip = (this.m_dbObject.GetMaxCode(_sSqlFilter, "bookno1", 3)).ToString();
            if (int.Parse(_sStartSpSlip) == 0)
            {
                this.txtBookNo.Text = "001";
            }
            else
            {
                this.txtBookNo.Text = _sStartSpSlip;
            }
            // The issue number is then counted within that book only.
            _sSqlFilter = _sSqlFilter + " and bookno1 = " + int.Parse(this.txtBookNo.Text).ToString();

            _sStartSpSlip = (this.m_dbObject.GetNextCode(_sSqlFilter, "bookno2", 3)).ToString();
            // A next issue number longer than three characters means the book is full, so the next
            // book starts at 001. With book 004 and next issue 1000 the boxes become 005 and 001.
            if (_sStartSpSlip.Length > 3)
            {
                this.txtBookNo.Text = (int.Parse(this.txtBookNo.Text) + 1).ToString().PadLeft(3, '0');
                _sStartSpSlip = "001";
            }
            this.txtIsueNo.Text = _sStartSpSlip;
        }

        private void rdoBill_General_Click(object sender, RoutedEventArgs e)
        {
            // The radio choice is saved first, even during a refresh or on an unsaved slip.
            m_helper.SaveSettingRadioButton(customerSend, "임의계산서_청구영수_sale");

            // A saved slip stores recved_yn: rdoBill_General checked gives 0, otherwise 1, written
            // only when it changed.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                //2015/03/04 간이영수 확인
                int _recved_yn = 0;
                if (this.rdoBill_General.IsChecked == true)
                {
                    _recved_yn = 0;
                }
                else
                {
                    _recved_yn = 1;
                }

                if (ChangedAssign(m_dtRowMst, "recved_yn", _recved_yn))
                {
                    UpdateMaster("recved_yn");
                }
            }
        }

        private void rdoBill_Random_Click(object sender, RoutedEventArgs e)
        {
            m_helper.SaveSettingRadioButton(customerSend, "임의계산서_청구영수_sale");

            // Same rule as the general handler; both read rdoBill_General, so the stored code
            // depends only on that button.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                //2015/03/04 간이영수 확인
                int _recved_yn = 0;
                if (this.rdoBill_General.IsChecked == true)
                {
                    _recved_yn = 0;
                }
                else
                {
                    _recved_yn = 1;
                }

                if (ChangedAssign(m_dtRowMst, "recved_yn", _recved_yn))
                {
                    UpdateMaster("recved_yn");
                }
            }
        }

        private void chkCard_Click(object sender, RoutedEventArgs e)
        {
            // Checking card clears cash, so at most one of them stays checked.
            if(this.chkCard.IsChecked == true)
            {
                this.chkCash.IsChecked = false;
            }

            // A saved slip stores card_yn 1 when card is checked and 0 when it is unchecked,
            // written only when it changed.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                int _cashCard = 0;

                if (this.chkCard.IsChecked == true)
                {
                    _cashCard = 1;
                }
                else
                {
                    _cashCard = 0;
                }

                if (ChangedAssign(m_dtRowMst, "card_yn", _cashCard))
                {
                    UpdateMaster("card_yn");
                }
            }
        }

        private void chkCash_Click(object sender, RoutedEventArgs e)
        {
            // Checking cash clears card.
            if (this.chkCash.IsChecked == true)
            {
                this.chkCard.IsChecked = false;
            }

            // A saved slip stores card_yn 2 for cash and 0 when unchecked.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                int _cashCard = 0;

                if (this.chkCash.IsChecked == true)
                {
                    _cashCard = 2;
                }
                else
                {
                    _cashCard = 0;
                }

                if (ChangedAssign(m_dtRowMst, "card_yn", _cashCard))
                {
                    UpdateMaster("card_yn");
                }
            }
        }

        void CalcVat(double _dOldQty, double _dOldPrice, DataRow _nRow,
                    out double _dAmount, out double _dVat)
        {
            int _vatGbn = GVar.ConfigDB.OptTaxRoundType;

            double _dQty = 0, _dPrice = 0; 
            double _amount = 0, _vat = 0;
            int vatType = 1; //1 : 포함 0 : 별도


            // Quantity and price come from the row itself; the first two arguments are not read.
            _dQty = (double)_nRow["qty"];
            _dPrice = (double)_nRow["price"];

            // With both zero, quantity counts as 1; a zero price is replaced by the row's supply
            // amount. With qty 3, price 0 and sup_amt 2000, the base becomes 6000; with qty 0,
            // price 0 and sup_amt 5000, it becomes 5000.
            if (_dQty == 0 && _dPrice == 0)
            {
                _dQty = 1;
            }

            if (_dPrice == 0)
            {
                _dPrice = (double)_nRow["sup_amt"];
            }

            _amount = (double)_nRow["sup_amt"];

            // Combo items 0 and 2 give 2 (no VAT); item 1 gives 1 with rdoVat_Tax and 0 otherwise;
            // with no selection it stays 1.
            if (this.cmbVattype.SelectedIndex == 0)
            {
                vatType = 2;
            }
            else if (this.cmbVattype.SelectedIndex == 1)
            {
                if (this.rdoVat_Tax.IsChecked == true)
                {
                    vatType = 1;
                }
                else
                {
                    vatType = 0;
                }
            }
            else if (this.cmbVattype.SelectedIndex == 2)
            {
                vatType = 2;
            }

            // Gross amount is quantity times price: qty 2 at 1500 gives 3000. Under 0 the supply
            // is 3000 plus CalcVatExcluding(3000) as VAT; under 1 the supply is CalcSupply(3000)
            // and VAT the remainder; under 2 the supply is 3000 and VAT 0.
            _dAmount = _dQty * _dPrice;
            if (vatType == 0)
            {
                _amount = _dAmount;
                _vat = FnPrice.CalcVatExcluding(_amount);
            }
            else if (vatType == 1)
            {
                _amount = FnPrice.CalcSupply(_dAmount);
                _vat = _dAmount - _amount;
            }
            else //면세, 영세
            {
                _amount = _dAmount;
                _vat = 0;
            }
            // The out parameter first holds the gross amount and is then overwritten with the
            // supply amount.
            _dAmount = _amount;
            _dVat = _vat;
        }

        
        /// <summary>
        /// 새로운행을 추가하여 행을 반환
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// [2015-03-10] 행 삽입하는 기능의 작업수정
        /// </remarks>
        DataRow AddNewRow(int _insertPos = -1)
        {
            var _dbGoodsOut = m_dbDet as SaleTaxDetTable;
            // The row is created at the given list position, and -1 is what the end-of-table
            // callers pass.
            DataRow newRow = _dbGoodsOut.GetNewRow(m_dtTableDet, _insertPos);

            // A new entry row starts with no unit, zero amounts and the login user as creator and
            // updater.
            newRow["midx"] = MasterIndex;
            newRow["unit"] = DBNull.Value;
            newRow["qty"] = 0;
            newRow["price"] = 0;
            newRow["sup_amt"] = 0;
            newRow["vat"] = 0;
            newRow["total"] = 0;

            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            // When the table holds only this new row, it takes the picker's date.
            if (m_dtTableDet.Rows.Count <= 1)
            {
                // 1개는 항상 제일 첫 번째 행임
                newRow["dealdate"] = dtpWriteDate.DateTime;
            }
            else
            {
                // Otherwise the deal date is copied: an appended row takes the row before it, and
                // an inserted row takes the row after it. Inserting at position 2 of a five-row
                // table copies the date from the row now at position 3.
                DataRow sBaseRow;
                var _newRowIdx = m_dtTableDet.Rows.IndexOf(newRow);
                if (_newRowIdx == m_dtTableDet.Rows.Count - 1)
                {
                    sBaseRow = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 2];
                }
                else
                {
                    sBaseRow = m_dtTableDet.Rows[_newRowIdx + 1];
                }

                newRow["dealdate"] = sBaseRow["dealdate"];
            }
            return newRow;
        }


        private void dataGrid1_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            // Nothing runs before the control is initialized.
            if (!this.IsInitialized)
            {
                return;
            }

            // Acts only when the column change comes from Enter, so mouse and Tab moves are left
            // alone.
            if(!Keyboard.IsKeyDown(Key.Return) && !dataGrid1.IsEnterKeyPressed)
            {
                return;
            }

            // A column that is not a stop is skipped by moving one cell further, and the editor of
            // the cell reached is opened.
            if(!IsTabStopColumn(e.NewColumn.FieldName))
            {
                tableView1.MoveNextCell();
            }

            tableView1.ShowEditor(moveFocusToEditor: true);
        }

        bool IsTabStopColumn(string _fieldName)
        {
            bool result = true;

            // An unknown field name is never a stop.
            if (this.dataGrid1.Columns[_fieldName] == null)
            {
                return false;
            }

            // A column whose AllowEditing is explicitly False is not a stop.
            if((DevExpress.Utils.DefaultBoolean)dataGrid1.Columns[_fieldName].GetValue(ColumnBase.AllowEditingProperty) == DevExpress.Utils.DefaultBoolean.False)
            {
                result = false;
            }

            // The VAT column is skipped for combo items 0 and 3, matching
            // tableView1_ShowingEditor.
            if(_fieldName == "vat")
            {
                if (this.cmbVattype.SelectedIndex == 3 || this.cmbVattype.SelectedIndex == 0)
                {
                    result = false;
                }
            }

            return result;
        }

        private void rdoVat_Tax_Click(object sender, RoutedEventArgs e)
        {
            // Both VAT radios share the same handler logic.
            VatChange();
        }

        private void rdoVat_Free_Click(object sender, RoutedEventArgs e)
        {
            VatChange();
        }



        void VatChange()
        {
            string _vattype;
            // The label names the chosen option in the confirmation prompt.
            if (this.rdoVat_Tax.IsChecked == true)
            {
                _vattype = "포함";
            }
            else
            {
                _vattype = "별도";
            }
            // With keep-last turned on, the VAT option and tax type are saved before any other
            // check, even if nothing is recalculated.
            if (m_cfgForm.GetValue("임의계산서_세액구분최근값유지", "False") == "True")
            {
                m_cfgForm.SetValue("임의계산서_부가세포함여부", (this.rdoVat_Tax.IsChecked == true) ? "0" : "1");
                m_cfgForm.SetValue("임의계산서_세액구분", this.cmbVattype.SelectedIndex.ToString());
            }
            // No customer, or only the entry row, means no recalculation and no prompt.
            if (this.fbCustomerOffices.Code == string.Empty) return;
            if (m_dtTableDet.Rows.Count <= 1) return;

            if (MsgBox.ShowYesNo(string.Format("입력된 자료들의 부가세를 [{0}]로 일괄 변경하시겠습니까?", _vattype), "과세구분 변경") == MessageBoxResult.No) return;

            if (m_dtTableDet.Rows.Count <= 1) return;
            // Recalculation needs input authority.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT)) return;
            this.Cursor = Cursors.Wait;

            // Every line is recalculated before the master's immd_vattype is written.
            DataUpdate();

            // A saved slip stores 2 for rdoVat_Free and 1 for rdoVat_Tax, written only when it
            // changed.
            if (MasterIndex != -1 && !m_isRefreshMaster)
            {
                int vatType = 0;
                if (this.rdoVat_Free.IsChecked == true)
                {
                    vatType = 2; // 별도
                }
                else if (this.rdoVat_Tax.IsChecked == true)
                {
                    vatType = 1; // 포함
                }

                if (ChangedAssign(m_dtRowMst, "immd_vattype", vatType))
                {
                    UpdateMaster("immd_vattype");
                }
            }

            this.Cursor = Cursors.Arrow;
            ((System.Windows.Controls.Control)this.dataGrid1.View).Focus();
        }

        private void chkSaveWriteDate_Click(object sender, RoutedEventArgs e)
        {
            // Persists the keep-date check box at once so the next screen or slip reuses it.
            m_helper.SaveSettingCheckBox(chkSaveWriteDate, "chkSaveWriteDate");
        }

        private void vat_Validate(object sender, GridCellValidationEventArgs e)
        {
            // For taxable slips (combo item 1) a VAT of 0 is refused with a message, the editor
            // closes, and after Enter the focus stays on the cell.
            if (this.cmbVattype.SelectedIndex == 1) 
            {
                if(Convert.ToDouble(e.Value.ToString()) == 0)
                {
                    MessageBox.Show("세액구분이 과세인 경우 부가세를 0으로 수정할 수 없습니다.");

                    dataGrid1.View.HideEditor();

                    if (dataGrid1.IsEnterKeyPressed)
                    {
                        dataGrid1.StayCurrentCell(e);
                    }
                }
            }
        }
    }
}
