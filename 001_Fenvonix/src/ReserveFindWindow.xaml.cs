/*
 * Lets the user search reserve_m master rows by date range and by optional customer, car, remarks
 * and state filters, shows the results in dataGrid1, and shows the reserve_d lines of the focused
 * master in dataGrid2. The constructor builds per-mode user configs. Window_Loaded styles the
 * grids and applies the stored date range and layout, and Window_ContentRendered then runs the
 * first query. Window_Closing writes the range and splitter heights back. Choosing a row either
 * returns its midx and DataRow to a modal caller or opens ReserveSaveUC in the main window.
 * Selected masters can be bulk-deleted, within past-day authority and the closing date.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Fenvonix
{
    /// <summary>
    /// ReserveFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ReserveFindWindow : Window
    {

        /// <summary>
        /// Static, so one dictionary is shared by every instance in the process, keyed by
        /// m_cfgForm.GetID(). Reopening the window in the same mode finds its earlier date range
        /// here when the "최종검색일유지" option is "True".
        /// </summary>
        static Dictionary<string, LastCondition> m_lastConditions = new Dictionary<string, LastCondition>();
        /// <summary>
        /// Reference to this window's entry in m_lastConditions, so the dates written in
        /// Window_Closing stay in the shared dictionary after the window is gone.
        /// </summary>
        LastCondition m_lastCondition;

        /// <summary>
        /// Stored under "grid1.LayoutVer"; InitFormConfig restores the saved row heights only when
        /// the stored version equals "1".
        /// </summary>
        private const string GRID1_GRIDSPLITTER_VERSION = "1";

        /*--------------------------------------------------------------------------------
		* 지역변수
		* ------------------------------------------------------------------------------*/
        private const string MST_TABLE_NAME = "reserve_m";
        private const string DET_TABLE_NAME = "reserve_d";
        private const string PAY_TABLE_NAME = "receive";
        /// <summary>
        /// Result of the last RefreshSheet query and the ItemsSource of dataGrid1; each query
        /// disposes it and replaces it, and btnSelDel_Click gives it a midx primary key.
        /// </summary>
        private DataTable m_dtMast = null;                              // 마스터
        /// <summary>
        /// Detail rows of the focused master, bound to dataGrid2 and replaced each time the focus
        /// moves.
        /// </summary>
        private DataTable m_dtDet = null;                               // 품목
        private DataTable m_dtRecv = null;                               // 편집그리드 데이터소스
        

        /// <summary>
        /// Set only to SALE in the constructor, then passed to the customer finder, the option
        /// window and the authority checks.
        /// </summary>
        private BizMode m_bizMode;
        /// <summary>
        /// A value above zero prefills fbCustomer in InitControls; zero leaves the filter empty.
        /// </summary>
        private int m_parmCustCode;
        /// <summary>
        /// A value above zero prefills fbCustomerCar in InitControls.
        /// </summary>
        private int m_parmCarCode;

        /// <summary>
        /// Its numeric value is part of the config key, so each mode keeps separate settings and
        /// its own last date range.
        /// </summary>
        private WinModeTypes m_modeType;

        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;

        private bool m_bDoneAcnt = false;    // 회계처리 유무 (Y)에 따라 조회조건에 대한 수정을 막기위한 플래그
        private int m_iOcode = -1;           //수정전 Ocode
        private int m_iLoadPlaceScode = -1;   // 출고매장 변경을 기억하기위한 전역변수

        private bool m_bUniqueYn = false;
        private CustomerLockTable m_dbLock;

        /* Erp전송 관련 변수 */
        private DataTable m_dtTable_Err = null;

        /// <summary>
        /// While false, ShowErrDataTable and SetErrDataTable return at once without touching
        /// m_dtTable_Err.
        /// </summary>
        private bool m_bOptLock = false;                                // ERP 운영중 조회로 인해 차단된 상황


        /// <summary>
        /// 부모창에서 선택된 마스터 DB인덱스
        /// </summary>
        public int ResultMasterIdx { get; private set; }

        /// <summary>
        /// 부모창의 Owner 가 모달이 아닐때 선택된 전표 DataRow
        /// </summary>
        public DataRow ResultDataRow { get; private set; }

        /// <summary>
        /// Chains to the main constructor with customer and car 0 and mode DEFAULT, so neither
        /// finder is prefilled.
        /// </summary>
        public ReserveFindWindow(int _iOcode = -1)
            : this(0, 0, WinModeTypes.DEFAULT, _iOcode)
        {
        }

        public ReserveFindWindow(int _customerCode, int _carCode, int _iOcode = -1)
            : this(_customerCode, _carCode, WinModeTypes.DEFAULT, _iOcode)
        {
        }

        public int m_iPart = -1;

        /// <summary>
        /// Must finish before Window_Loaded, which reads m_cfgForm and m_cfgGrid. With mode DEFAULT
        /// the form config is requested as "ReserveFindWindow_0", and the grid config is keyed by
        /// that form config's ID.
        /// </summary>
        public ReserveFindWindow(int _customerCode, int _carCode, WinModeTypes _methodType, int _iOcode = -1)
        {
            InitializeComponent();

            m_iOcode = GVar.LoginUser.OfficeCode;
            m_bizMode = BizMode.SALE;

            // -1 and null mean nothing was chosen; only DataSelect, and only when a modal loop is
            // running, sets real values.
            this.ResultMasterIdx = -1;
            this.ResultDataRow = null;

            m_bDoneAcnt = false;

            m_parmCustCode = _customerCode;
            m_parmCarCode = _carCode;
            m_modeType = _methodType;

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + ((int)m_modeType).ToString(), 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // Creates the shared entry on first use so the indexer on the next line cannot throw
            // KeyNotFoundException.
            if (!m_lastConditions.ContainsKey(m_cfgForm.GetID()))
                m_lastConditions.Add(m_cfgForm.GetID(), new LastCondition());
            m_lastCondition = m_lastConditions[m_cfgForm.GetID()];

            m_dtTable_Err = null;
        }

        /// <summary>
        /// Runs the common load step, then InitControls; if either returns false the window closes,
        /// and the return stops further setup.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 공용코드
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close(); return;
            }
            if (!InitControls())
            {
                this.Close(); return;
            }
        }

        /// <summary>
        /// The first query runs only after the content is rendered, by which time InitControls has
        /// set the date range and filters it reads.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 조회
            RefreshSheet();
        }

        /// <summary>
        /// Saves the date range into the shared LastCondition only when the keep-last-date option
        /// is on. It stores the star heights of rows 0 and 2 with the layout version so
        /// InitFormConfig can restore them, then saves both grid layouts.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_cfgForm.GetValue("최종검색일유지", "False") == "True")
            {
                m_lastCondition.date1 = termDate.SelectedDate1;
                m_lastCondition.date2 = termDate.SelectedDate2;
            }
            m_cfgForm.SetValue("grid1.LayoutVer", GRID1_GRIDSPLITTER_VERSION);
            m_cfgForm.SetValue("grid1.Row[0].Height", grid1.RowDefinitions[0].Height.Value.ToString());
            m_cfgForm.SetValue("grid1.Row[2].Height", grid1.RowDefinitions[2].Height.Value.ToString());

            GMod.WindowClosingCommon(this, m_cfgForm);

            dataGrid1.MjSaveLayout();
            dataGrid2.MjSaveLayout();

            // Reports DialogResult true to the caller when the flag is set.
            if (m_bDoneAcnt)
                this.DialogResult = true;
        }

        /// <summary>
        /// Each shortcut fires only with no modifier key; for example Ctrl+F5 reaches the break, is
        /// left unhandled and passes on to other handlers.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 손쉬운 단축키
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(btnPrint);
                    e.Handled = true;
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(btnExcel);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// A null item, as when the list empties, clears the detail grid; any other item loads the
        /// details of the newly focused master.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.NewItem == null)
            {
                ClearDetailGrids();
                return;
            }
            RefreshSheet2(e.NewItem as DataRowView);
        }

        private void dataView1_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left)
                return;
            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled before the click so the grid does not also process it as its
            // own navigation.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnSelect);
            }
        }

        /// <summary>
        /// The option dialog edits m_cfgForm directly. On OK, InitFormConfig(true) reapplies the
        /// default term and requeries; on cancel or close nothing changes.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            SaleFindOptionWindow wnd = new SaleFindOptionWindow(m_cfgForm, m_bizMode);
            wnd.Owner = this.Owner;
            bool? ret = wnd.ShowDialog();
            if (ret != true) return;

            InitFormConfig(true);
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is refused with a message unless the (GV)PrintYn authority grants view or
            // use.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }
            MjDataGridPrintContent content = new MjDataGridPrintContent();
            content.Header.Title = this.Title;
            content.Header.LeftText = GVar.LoginUser.OfficeName;
            content.Header.CenterText = "( 기간: 2000-01-01 ~ 2010-01-01 )";
            // The printed header shows the period currently in termDate, not necessarily the
            // period of the last query.
            content.Header.CenterText = string.Format("( 기간: {0} ~ {1} )",
                this.termDate.SelectedDate1.ToShortDateString(),
                this.termDate.SelectedDate2.ToShortDateString());
            content.IsLandscape = true;

            dataGrid1.PrintDialog(content);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // 조회리스트 엑셀 내보내기
            GMod.ExportToExcel(dataGrid1, false, "", false, false, false, true);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // 조회
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // 선택
            DataSelect();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stores 1 when rdoLimit1 is checked and 0 otherwise; InitControls reads the value back,
        /// and RefreshSheet caps the result at 10 rows while rdoLimit0 is checked and pnlDataLimit
        /// is visible.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            int idx = 0;
            if (rdoLimit1.IsChecked == true) idx = 1;
            m_cfgForm.SetValue("rdoLimit_Index", idx.ToString());
            ControlsUtil.PerformClick(btnQuery);
        }

        private void fb_AfterFind(object sender, bool succ)
        {
            // Requeries only after a successful find, so a failed or cancelled lookup keeps the
            // current list.
            if (!succ) return;
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Enter runs the query and puts focus back on the text box, because the query focuses the
        /// grid when it finds rows; other keys go to MyMoveFocus.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
                tb.Focus();
            }
            else
            {
                ControlsUtil.MyMoveFocus(sender, e);
            }
        }

        private bool InitControls()
        {
            // Restores the saved row-limit radio choice before the first query reads it.
            if (m_cfgForm.GetValue("rdoLimit_Index", "0") == "1")
                rdoLimit1.IsChecked = true;

            // The customer finder searches in this window's business mode.
            CustomersFindWindow.Params custParms = new CustomersFindWindow.Params("");
            custParms.BizMode = this.m_bizMode;
            this.fbCustomer.Parms = custParms;

            // Zero or negative codes leave the finders empty, so the first query is not filtered
            // by customer or car.
            if (m_parmCustCode > 0)
            {
                fbCustomer.FindNameByCode(m_parmCustCode.ToString(), GVar.Db);
            }
            if (m_parmCarCode > 0)
            {
                fbCustomerCar.FindNameByCode(m_parmCarCode.ToString(), GVar.Db);
            }

            // Grids are styled before InitFormConfig so the restored layout applies to styled
            // grids.
            InitSpread1();
            InitSpread2();

            InitFormConfig(false);

            // Without the customer-buy visibility authority, the cust_buy_name column in dataGrid2
            // is hidden.
            if (!GVar.Auth.IsVisibleCustBuyInfo)
                dataGrid2.SetColumnHidden("cust_buy_name", true);

            return true;
        }

        /// <summary>
        /// Picks the date range. A refresh, the keep-last-date option being off, or a date1 still
        /// at its DateTime.MinValue sentinel applies the configured default term; otherwise the
        /// range saved at the last close is restored.
        /// </summary>
        private void InitFormConfig(bool _isRefresh)
        {
            if (_isRefresh || m_cfgForm.GetValue("최종검색일유지", "False") == "False" || m_lastCondition.date1 == DateTime.MinValue)
            {
                TermSettingType firstTerm;
                // The stored default is parsed as a TermSettingType name or number; an unparsable
                // value falls back to TODAY.
                if (!Enum.TryParse<TermSettingType>(m_cfgForm.GetValue("기본검색기간1", TermSettingType.TODAY.ToString("D")), out firstTerm))
                    firstTerm = TermSettingType.TODAY;
                GMod.ApplyTermSetting(firstTerm, termDate);
            }
            else
            {
                termDate.SelectedDate1 = m_lastCondition.date1;
                termDate.SelectedDate2 = m_lastCondition.date2;
            }

            string grid1_GS_Version = m_cfgForm.GetValue("grid1.LayoutVer", "");
            // With no version stored, the current version is only written and the XAML heights are
            // kept. With version "1", saved heights for rows 0 and 2 are reapplied; any other
            // version is ignored.
            if (grid1_GS_Version == string.Empty)
            {
                m_cfgForm.SetValue("grid1.LayoutVer", GRID1_GRIDSPLITTER_VERSION);
            }
            else if (grid1_GS_Version == "1")
            {
                for (int n = 0; n < 3; ++n)
                {
                    // Row 1 is skipped; only rows 0 and 2 have saved heights.
                    if (n == 1) continue;
                    double dHeight;
                    if (double.TryParse(m_cfgForm.GetValue(string.Format("grid1.Row[{0}].Height", n), "-1"), out dHeight))
                    {
                        // A missing value parses to -1 and is skipped; a saved "2.5" makes that
                        // row 2.5* tall.
                        if (dHeight > 0)
                            grid1.RowDefinitions[n].Height = new GridLength(dHeight, GridUnitType.Star);
                    }
                }
            }

            // Only the option-dialog path requeries here; on first load Window_ContentRendered
            // runs the query.
            if (_isRefresh)
                ControlsUtil.PerformClick(btnQuery);
        }

        private void InitSpread1()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);

            // Column combo boxes map the stored codes and employee ids to display text.
            cmbColRoute.ItemsSource = GMod.GetCodeDictionary(8);
            cmbColReserveState.ItemsSource = GMod.GetCodeDictionary(17);
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        private void InitSpread2()
        {
            dataGrid2.SetMjStyle(m_cfgGrid, this);
            // The gong_amt column shows the number of decimal places configured for amounts.
            dataGrid2.SetColumnTypeNumber("gong_amt", GVar.ConfigDB.OptAmtDecNum);
        }

        /// <summary>
        /// Builds and runs the master query. The date range is always required, the customer, car,
        /// remarks and state filters are added only when set, and the rows are always limited to
        /// the login office.
        /// </summary>
        private void RefreshSheet()
        {
            #region 조회조건 설정
            string whereStr = string.Empty;    // 조회조건절

            //----------[필수입력]----------[조회조건]-----------------------------------------------------------------------------------
            // 계약일자
            whereStr += string.Format(" WHERE m.reserve_date BETWEEN '{0}' AND '{1}'", termDate.Text1, termDate.Text2);

            if (this.fbCustomer.Code != string.Empty)
                whereStr += string.Format(" AND m.ccode = {0}", this.fbCustomer.GetCodeToInt(0));

            if (this.fbCustomerCar.Code != string.Empty)
                whereStr += string.Format(" AND m.car_code = {0}", this.fbCustomerCar.GetCodeToInt(0));

            // Remarks match as a substring; the text goes through AddSlashes before it is
            // inserted.
            if (this.txtMstRemarks.Text != string.Empty)
                whereStr += string.Format(" AND m.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(this.txtMstRemarks.Text));

            // Combo index 0 means all states; any other index maps to index minus one, so index 2
            // filters reserve_state = 1.
            if (this.cmbReserveState.SelectedIndex > 0)
                whereStr += string.Format(" AND m.reserve_state = {0}", this.cmbReserveState.SelectedIndex - 1);



            //-----------소속구분------------
            whereStr += string.Format(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT m.midx, m.reserve_date, m.reserve_time, m.reserve_end_time, m.ccode, m.remarks");
            sbSql.Append(", m.ocode, m.reserve_hpno, m.reserve_number, m.reserve_name");
            sbSql.Append(", m.data_created, m.data_creator, m.data_updated, m.data_updater");
            sbSql.Append(", m.route, m.reserve_state");
            // The inner join to reserve_d drops masters that have no detail row, and the inner
            // join to customers drops masters whose ccode has no customer. The left join keeps
            // masters without a car.
            sbSql.Append(" FROM (((");
            sbSql.AppendFormat("{0} AS m", MST_TABLE_NAME);
            sbSql.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx)", DET_TABLE_NAME);
            sbSql.Append(" INNER JOIN customers c ON m.ccode = c.code)");
            sbSql.Append(" LEFT JOIN customer_car cc ON m.car_code = cc.code)");
            sbSql.Append(whereStr);
            // The join repeats a master once per detail line; grouping on all selected master
            // columns folds them back to one row per master.
            sbSql.Append(" GROUP BY m.midx, m.reserve_date, m.reserve_time, m.reserve_end_time, m.ccode, m.remarks, m.ocode, m.reserve_hpno, ");
            sbSql.Append(" m.reserve_number, m.reserve_name, m.data_created, m.data_creator, m.data_updated, m.data_updater, m.route, m.reserve_state ");

            // 정렬
            sbSql.Append(" ORDER BY m.reserve_date DESC, m.midx DESC");
            #endregion

            string strSql2 = sbSql.ToString();
            // The 10-row cap applies only while rdoLimit0 is checked and the limit panel is
            // visible.
            if (rdoLimit0.IsChecked == true && pnlDataLimit.Visibility == Visibility.Visible)
                strSql2 = GVar.Db.MakeSqlLimit(strSql2, 10);

            // The previous table is disposed before it is replaced, and dataGrid1 is rebound to
            // the new one.
            if (m_dtMast != null) m_dtMast.Dispose();
            this.m_dtMast = GVar.Db.GetDataTable(strSql2);
            this.dataGrid1.ItemsSource = this.m_dtMast;

            // With no rows, a one-second floating message is shown and the grid is not focused.
            if (m_dtMast.Rows.Count == 0)
            {
                MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.", false, 1000);
                return;
            }
            this.dataGrid1.View.Focus();
        }

        /// <summary>
        /// Clears rows but keeps the tables and their columns, so dataGrid2 stays bound and shows
        /// empty.
        /// </summary>
        private void ClearDetailGrids()
        {
            if (m_dtDet != null) m_dtDet.Clear();
            if (m_dtRecv != null) m_dtRecv.Clear();
        }

        private void RefreshSheet2(DataRowView _rowv)
        {
            ClearDetailGrids();
            if (_rowv == null) return;
            // The midx value is cast directly to int.
            int midx = (int)_rowv["midx"];
            RefreshSheet2_1(midx);
        }

        /// <summary>
        /// Loads the detail rows of one master in seq order. The inner join to fix_preset_m keeps
        /// only rows whose fcode has a preset and adds the preset comment as fcomment.
        /// </summary>
        private void RefreshSheet2_1(int _midx)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT d.*");
            sb.Append(", p.comment AS fcomment");
            sb.AppendFormat(" FROM {0} AS d", DET_TABLE_NAME);
            sb.Append(" INNER JOIN fix_preset_m AS p ON d.fcode=p.code");
            sb.AppendFormat(" WHERE d.midx = {0}", _midx);
            sb.Append(" ORDER BY d.seq");
            string strSql = sb.ToString();
            if (m_dtDet != null) m_dtDet.Dispose();
            this.m_dtDet = GVar.Db.GetDataTable(strSql);
            this.dataGrid2.ItemsSource = this.m_dtDet;

        }

        private void DataSelect()
        {
            // A negative handle means no data row is focused, so nothing is chosen.
            int handle = dataView1.FocusedRowHandle;
            if (handle < 0)
            {
                MessageBox.Show("선택된 자료가 없습니다.");
                return;
            }

            DataRowView rowv = dataGrid1.GetRow(handle) as DataRowView;
            if (rowv == null)
            {
                MessageBox.Show("선택된 자료가 없습니다.");
                return;
            }

            // When a modal dialog loop is running on this thread, the row goes back to the caller
            // and setting DialogResult closes the window. Otherwise the master opens in a
            // ReserveSaveUC MDI child.
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal)
            {
                this.ResultMasterIdx = (int)rowv.Row["midx"];
                this.ResultDataRow = rowv.Row;

                this.DialogResult = true;
                return;
            }

            int midx = (int)rowv.Row["midx"];
            ReserveSaveUC ctrl = new ReserveSaveUC(midx);
            MdiChildCommon newCtrl = (Application.Current.MainWindow as MainWindow).MdiChildShow(ctrl);
            // If MdiChildShow returns another, already open editor instead of the new one, that
            // editor is told to reload this midx.
            if (newCtrl != null && newCtrl != ctrl) ((ReserveSaveUC)newCtrl).RefreshDataTable(midx, false);
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means the first selection while the window loads, so no query runs
            // then.
            if (e.RemovedItems.Count == 0)
                return;
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Does nothing when the given customer is already set; otherwise it sets the finder and
        /// requeries at once.
        /// </summary>
        public void ChangeCustomer(int _customerCode, string _customerName, int _iOcode = -1)
        {
            if (this.fbCustomer.GetCodeToInt(0) == _customerCode)
                return;
            this.fbCustomer.SetTextCode(_customerCode, _customerName);
            RefreshSheet();
        }

        /// <summary>
        /// Bulk delete. After the authority check and a confirmation, each selected master is
        /// screened, the details of each kept master are deleted, then the master itself, and the
        /// list is requeried after each master.
        /// </summary>
        private void btnSelDel_Click(object sender, RoutedEventArgs e)
        {
            #region 조건확인
            if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.DEL, false, true, true))
            {
                return;
            }
            if (MsgBox.ShowYesNo("선택한 전표를 일괄삭제 하시겠습니까?") == MessageBoxResult.No) return;
            #endregion
            #region 조건에 맞는 삭제대상 데이터테이블 만들기(전표선별)
            int canDeleteCount = 0;
            DataTable delTable = new DataTable();
            delTable = this.m_dtMast.Clone();
            // Rows.Find below needs midx as the primary key.
            this.m_dtMast.PrimaryKey = new DataColumn[] { this.m_dtMast.Columns["midx"] };
            int count = 0;  // 이전일 카운팅
            int closedDayCount = 0; // 마감일 카운팅
            foreach (DataRowView rowv in this.dataGrid1.SelectedItems)
            {
                // A date before today is skipped unless the user has past-day authority. For
                // example, with today the 10th, a row dated the 3rd needs that authority, and a
                // row dated the 12th does not.
                if (DateTime.Now.Date > DateTime.Parse(rowv.Row["reserve_date"].ToString()).Date)
                {
                    count++;
                    if (!GVar.Auth.CheckAuth("SaleSaveUC_PastDay", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false))
                    {
                        continue; // 당일일자 계산보다 이전 일 경우 건너뜀(미래일만 계산되도록)
                    }
                }
                // A result of 0 or less means the date is on or before the last closing date; such
                // rows are counted and never deleted.
                if (DateTime.Compare(DateTime.Parse(rowv.Row["reserve_date"].ToString()), GVar.ConfigDB.LastClosingDate) <= 0) // 1: 마감일 이후/ -1 : 마감일이전
                {
                    closedDayCount++;
                    continue; // 마감일 이전 일 경우 건너뜀(작업대상은 반드시 마감일 이후여야함)
                }
                var idx = GMod.ConvertToInt(rowv.Row["midx"].ToString());
                if (idx > 0)
                {
                    // ImportRow copies the row into delTable, so when m_dtMast is replaced later
                    // the rows being deleted stay unchanged.
                    delTable.ImportRow(this.m_dtMast.Rows.Find(idx));
                    canDeleteCount++;
                }
            }
            #endregion
            #region 예외케이스 - 삭제할 전표가 없을 경우
            bool continueProc = false;
            string message = string.Empty;

            // 카운팅했던 내용 메시지에 포함해서, 예외케이스로 나갈시 출력하는 기능
            if (closedDayCount > 0)
            {
                message += "※ 마감된 일자의 전표는 일괄삭제에서 제외됩니다. (마감일자 :"
                    + GVar.ConfigDB.LastClosingDate.ToString("yyyy-MM-dd") + ")\n\n";
            }
            // With no deletable rows, the closing-date note (if any) and a no-target message are
            // shown together and nothing is deleted.
            if (canDeleteCount <= 0)
            {
                MessageBox.Show(message + "※ 삭제할 전표를 선택하지 않았거나, 삭제 가능한 전표가 없습니다.", "확인");
                return;
            }
            if (message != string.Empty)
            {
                MessageBox.Show(message, "확인");
            }
            continueProc = true;

            ReserveMstTable dbReserveMst = new ReserveMstTable(GVar.Db);

            #endregion
            if (continueProc)
            {
                int delCount = 0;
                foreach (DataRow row in delTable.Rows)
                {
                    #region 삭제하려는 전표에 속한 detail 테이블
                    string strSql = string.Empty;
                    ReserveDetTable dbNoldSaleDet = new ReserveDetTable(GVar.Db);
                    strSql = string.Format(" SELECT * FROM {0} AS d WHERE d.midx={1}",
                        DET_TABLE_NAME, row["midx"]
                        );
                    DataTable detTable = GVar.Db.GetDataTable(strSql);
                    #endregion

                    #region 로그 프로그래스

                    DataTable tmptable = this.m_dtMast.Clone();
                    tmptable.ImportRow(row);

                    MjWpfForms.ProgressDialog prog = null;
                    // A progress dialog appears only when the master has more than one detail row.
                    if (detTable.Rows.Count > 1)
                    {
                        prog = new MjWpfForms.ProgressDialog();
                        prog.Show(this.Owner, "수정 로그 기록중...", detTable.Rows.Count);
                    }
                    for (int i = 0; i < detTable.Rows.Count; i++)
                    {
                        // The progress bar advances only for detail rows whose deletion returns
                        // true.
                        if (dbNoldSaleDet.DeleteRow(detTable.Rows[i]["midx"].ToString(), detTable.Rows[i]["seq"].ToString(), true))
                            if (prog != null) prog.Increase();
                    }
                    delCount++;
                    if (prog != null) prog.Close();
                    #endregion

                    #region 마스터를 지우는 간소화 과정(정산데이터삭제 추가)

                    // A requery after each successful master deletion refreshes the list; the loop
                    // runs over delTable, so the refresh does not change what is left to delete.
                    if (dbReserveMst.DeleteRow(row["midx"].ToString(), false))
                    {
                        RefreshSheet();
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Shows the collected error rows with the summary message, only while m_bOptLock is set.
        /// </summary>
        private void ShowErrDataTable(string _sMsg)
        {
            // 운영차단된 차량위주 출력
            if (!m_bOptLock) return;

            SLinkerErrDialog dlg = new SLinkerErrDialog(17);
            dlg.m_dtTable = m_dtTable_Err;
            dlg.m_TotalMsg = _sMsg;
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Adds one error row. It formats dealnum as the first 6 characters, a dash, the next 4, a
        /// dash and the rest, so "12345678901234" becomes "123456-7890-1234"; the Substring calls
        /// need at least 10 characters.
        /// </summary>
        private void SetErrDataTable(DataRow _nRow, string _sMsg)
        {
            // 운영차단된 차량위주 출력
            if (!m_bOptLock) return;

            DataRow row = m_dtTable_Err.NewRow();
            string strNum = _nRow["dealnum"].ToString();
            row["midx"] = strNum.Substring(0, 6) + "-" + strNum.Substring(6, 4) + "-" + strNum.Substring(10);
            row["msg"] = "거래일자: " + Convert.ToDateTime(_nRow["dealdate"].ToString()).ToString("yyyy-MM-dd") + ", 시간: " + Convert.ToDateTime(_nRow["data_created"].ToString()).ToString("HH:mm") + ", 거래처: " + _nRow["comp_name"].ToString() + Environment.NewLine + _sMsg;
            m_dtTable_Err.Rows.Add(row);
        }

        /// <summary>
        /// Same as TextBox_KeyDown except that MyMoveFocus gets false as its third argument.
        /// </summary>
        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
                tb.Focus();
            }
            else
            {
                ControlsUtil.MyMoveFocus(sender, e, false);
            }
        }

        private void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the initial selection, which has no removed items, so only user changes
            // requery.
            if (e.RemovedItems.Count == 0)
                return;
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// date1 equal to DateTime.MinValue means no range has been saved yet; InitFormConfig
        /// checks only date1.
        /// </summary>
        private class LastCondition
        {
            public DateTime date1;
            public DateTime date2;

            public LastCondition()
            {
                date1 = DateTime.MinValue;
            }
        }

        /// <summary>
        /// The numeric values form part of the config key, so changing them points the window at
        /// other stored settings.
        /// </summary>
        public enum WinModeTypes
        {
            DEFAULT = 0,
            ACNT_MANAGE = 1,
        }
    }
}
