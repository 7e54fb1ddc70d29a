/*
 * Sets up a WPF document window for entering purchase slips. Every constructor fixes the working
 * mode to BUY, which selects the buy_m, buy_d and payment tables and the matching slip database
 * helpers; the requested slip (master index, active detail row, date, customer) is kept in
 * m_initParm. When the window loads, Window_Loaded runs LoadedCommon, InitControls, InitCategory
 * and RefreshDataTable in that order and closes the window as soon as one fails; only after that
 * does it apply the date division, expander state and grid sorting. InitControls sets captions,
 * permission-based hiding, the date pickers and the sort list, and calls InitSpread to set up grid
 * columns, combo sources and number formats. SendDataChangedMsg lets other screens mark an open
 * instance as needing a refresh through NeedRefreshState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using ZalneVia;
using MjWpfControls;

namespace Fenvonix
{
    public partial class BuySaveUC : MdiChildCommon
    {
        #region Constants

        private const string GRID1_GRIDSPLITTER_VERSION = "1";  //dataGrid1과  gdSplit1 의 높이가 동기화 되도록 GridSplitter1 이 Drag 되었는지 점검.
        private readonly string MST_TABLE_NAME; //판매전표 마스터 테이블 명
        private readonly string DET_TABLE_NAME; //판매전표 디테일 테이블 명
        private readonly string PAY_TABLE_NAME; //판매전표의 입금현황 테이블 명

        #endregion

        #region Member Variables

        private Fenvonix.DbObject.SaleMstTable m_dbMst;
        private Fenvonix.DbObject.SaleDetTable m_dbDet;

        private bool m_bHandleCmbVattype = true;    // 부가세선택 변경 이벤트에서 금액 계산을 할 지 여부
        private int m_detailPanelTabIndex = -1;
        private GridLength m_oldGridLen = new GridLength(1.0d, GridUnitType.Star);  //자동확대된 이전길이

        public int NeedRefreshState { get; set; }

        public int m_iOcode { get; set; }

        private System.Data.DataTable m_dtTableMst = null;
        private System.Data.DataTable m_dtTableDet = null;
        private System.Data.DataTable m_dtTableSum = null;      // 집계

        private System.Data.DataRow m_dtRowCust = null;     //기본정보 전체가 저장됨

        private System.Data.DataTable m_prodFindedTable = null; //부품코드로 2개 이상 부품 검색결과
        private System.Data.DataTable m_serialFindedTable = null; //중복되는 시리얼번호가 있을 때의 처리.

        private System.Data.DataTable m_dtTableMdeqCustomer;
        private System.Data.DataTable m_dtTableMdeqProduct;

        private System.Data.DataTable m_dtCategory = null;

        private ZalneVia.IConfigManager m_cfgForm = null;
        private ZalneVia.IConfigManager m_cfgGrid = null;
        private BizMode m_bizMode;

        private bool[] m_isAsked = new bool[2];     // 거래처변경, 기존의 입력내용 갱신 시 물어 봤는지 확인

        private int[] m_iTmpPcode = new int[] { -1 };

        private string m_ConfigKey1;

        private bool m_isRefreshEmptyChecker = false;
        private int m_InsertedSeq1;   //Grid1에서 추가된 Row Index
        private int m_InsertedSeq2;   //Grid2에서 추가된 Row Index

        private GridColumn[] m_qtyColumns;   //수량입력칸 컬럼모음

        private bool m_isReadOnlyAuth = false;  //전표입력자만 수정하는가
        private int m_fbboxType = 0; //--  접근권한이 없는 fbbox를 닫아주기 위한 변수

        private List<int> intermediate_list = new List<int>();  //다중선택한 부품의 부품코드 저장변수

        private int m_oldSumCCode;
        private int m_oldSumGCode;
        private int m_oldSumMidx;
        private DateTime m_oldSumDate;
        private DateTime m_oldSumMonth;
        private int m_oldSumYear;

        private Dictionary<string, object> m_args;

        private bool m_bFirstGridFocus;
        private bool m_bMoveLastRow;
        private bool m_isFirstQuery;
        private bool m_bForceCellValueChanged;
        private DateTime m_sPrevDate;
        private int m_iLastRefreshMidx;
        private int m_iReturnMidx;
        private int m_iReturnSeq;
        private double m_cur_bal;
        private int m_iDivision;
        private bool bNewSpecialPriceYN;
        private BuySaveUC.Params m_initParm;
        private int m_iFocusProd;
        private string m_sProdUuid;
        private bool m_bTabCheck;
        private bool m_isChangeSerial;
        private GridColumn[] m_AddonColumns;
        private bool mIsUpdateQty;
        private bool mIsEnter;
        private System.Data.DataTable m_dtTable_Err;
        private BizMode _ucBizMode;
        private bool m_bIsCheckMultiSelectProduct;
        private bool IsMdiActiveYn;
        private bool m_bQuickProdYn;
        private SearchLineFindWindow _SearchLineFindWindow;
        private bool m_bIsRihtClick;
        private MenuItem m_LinkWinMenu;

        private string m_getSerialNo = "";
        private int _lastFoundRowIndex = -1;
        private List<string> m_ListLimitQtyCheckResult = new List<string>();
        #endregion

        #region Constructors

        /// <summary>
        /// The chained constructor runs first, so the caller's Params replaces nothing and is
        /// simply stored for Window_Loaded to read.
        /// </summary>
        public BuySaveUC(BizMode _bizMode, BuySaveUC.Params _pa)
            : this(_bizMode)
        {
            m_initParm = _pa;
        }

        /// <summary>
        /// Opens a given slip by master index only; ActiveDetailSeq keeps whatever default Params
        /// gives it.
        /// </summary>
        public BuySaveUC(BizMode _bizMode, int _masterIndex)
            : this(_bizMode)
        {
            m_initParm = new BuySaveUC.Params();
            m_initParm.MasterIdx = _masterIndex;
        }

        public BuySaveUC(BizMode _bizMode, int _masterIndex, int _activeDetailSeq)
            : this(_bizMode)
        {
            m_initParm = new BuySaveUC.Params();
            m_initParm.MasterIdx = _masterIndex;
            m_initParm.ActiveDetailSeq = _activeDetailSeq;
        }

        /// <summary>
        /// Shared by all overloads: it sets control defaults and table names, but loads no data,
        /// because that happens in Window_Loaded.
        /// </summary>
        public BuySaveUC(BizMode _bizMode)
        {
            InitializeComponent();

            m_isReadOnlyAuth = false;
            // Only the quantity column is registered at first, and the add-on column list starts
            // as an empty array rather than null.
            m_qtyColumns = new GridColumn[] { col_qty };
            m_AddonColumns = new GridColumn[0];
            m_sPrevDate = DateTime.Today;
            m_iLastRefreshMidx = -1;

            // The mode is always BUY whatever is passed in. The argument is kept in _ucBizMode and
            // still used below for the settings keys.
            m_bizMode = BizMode.BUY;    // 매입 전용 화면
            _ucBizMode = _bizMode;

            if (m_bizMode == BizMode.BUY)
            {
                Title = "매입전표 등록";
                this.Name = BizMode.BUY.ToString();
                MST_TABLE_NAME = "buy_m";
                DET_TABLE_NAME = "buy_d";
                PAY_TABLE_NAME = "payment";
                m_ConfigKey1 = "전거래수량입력_" + BizMode.BUY.ToString();
                lblPreBalaCaption.Content = "전미불:";
            }
            else
            {
                Title = "정비전표 등록";
                this.Name = BizMode.SALE.ToString();
                MST_TABLE_NAME = "sale_m";
                DET_TABLE_NAME = "sale_d";
                PAY_TABLE_NAME = "receive";
                m_ConfigKey1 = "전거래수량입력";
            }

            // The database helpers are built with the fixed mode, not with the constructor
            // argument.
            m_dbMst = new Fenvonix.DbObject.SaleMstTable(GVar.Db, m_bizMode);
            m_dbDet = new Fenvonix.DbObject.SaleDetTable(GVar.Db, m_bizMode);

            // The settings keys use the argument. For example, BUY reads form settings under
            // "SaleSaveUC_BUY" and grid settings under "BuySaveUC_BUY", so a different argument
            // keeps a separate layout even though the screen itself works in BUY.
            m_cfgForm = GMod.GetUserConfig("SaleSaveUC_" + _bizMode.ToString(), 1);
            m_cfgGrid = GMod.GetUserGridConfig(this.GetType().Name + "_" + _bizMode.ToString());

            // Starts at 0; SendDataChangedMsg later overwrites it from outside when another screen
            // changes data.
            NeedRefreshState = 0;
            m_isFirstQuery = true;
        }

        #endregion

        public void SetArgs(Dictionary<string, object> args)
        {
            m_args = args;
        }

        public static void SendDataChangedMsg(BizMode _bizMode, int _state)
        {
            // Builds the panel tag from the class name and mode, for example "BuySaveUC_BUY". If
            // no open panel with that tag is a BuySaveUC, the call returns without doing anything.
            string tagName = string.Format("{0}_{1}", typeof(BuySaveUC).Name, _bizMode.ToString());
            BuySaveUC uc = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName(tagName, false) as BuySaveUC;
            if (uc == null) return;

            uc.NeedRefreshState = _state;
        }

        /// <summary>
        /// Searches the visual tree depth-first and returns the first ColumnChooserControl it
        /// meets, or null. The tree is only populated once templates are applied, which is why it
        /// is called from Loaded.
        /// </summary>
        private ColumnChooserControl FindColumnChooserControl(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                ColumnChooserControl chooser = child as ColumnChooserControl;
                if (chooser != null) return chooser;

                ColumnChooserControl found = FindColumnChooserControl(child);
                if (found != null) return found;
            }
            return null;
        }

        #region Window Control Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If no chooser has been built inside dataGrid1 yet, the part-name column simply stays
            // listed.
            var c = this.FindColumnChooserControl(dataGrid1);

            if (c != null)
            {
                var col = dataGrid1.Columns["pname"];
                if (col != null)
                {
                    c.Columns.Remove(col); //부품명을 ColumnChooser 에 나타나지 않도록 숨긴다.
                }
            }

            // Windows opened without Params get an empty one, so later reads such as MasterIdx and
            // DealYearMonth do not hit null.
            if (m_initParm == null) m_initParm = new Params();
            // The order matters: common loading, then controls, then categories, then the slip
            // data. Each failing step closes the window and returns, so no later step runs on a
            // half-initialized screen.
            if (LoadedCommon(m_cfgForm) == false) { this.Close(); return; }
            if (InitControls() == false) { this.Close(); return; }
            this.InitCategory();
            if (RefreshDataTable(m_initParm.MasterIdx, m_initParm.ActiveDetailSeq, -1) == false) { this.Close(); return; }  //m_initParm에서 호출할 전표번호를 읽어들여서 전표를 표시
            SetDateDivision();  //일간판매인지 월간판매인지 Switch Case 함수호출
            // The flag is stored as the text of a bool with a default of "False"; bool.Parse
            // throws if the stored text is anything else.
            expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue("expander1", false.ToString()));   //활성화여부 불러옴
            ExpanderPannel();   //펼침버튼 작동
            DataGridSorting();
        }

        private bool InitControls()
        {
            switch (m_bizMode)
            {
                case BizMode.BUY:
                    ControlsUtil.SetDocumentPanelBackground(this.backPanel, BizMode.BUY, true); //-- 매입전표화면의 배경을 설정한다.
                    lblBalanceCaption.Content = "미불금";
                    txtPayCaption.Text = "출금";
                    txtPrintDeal.Text = "반출증(F10)";
                    break;

                case BizMode.SALE:
                    break;

                // Any mode other than BUY or SALE is reported and makes Window_Loaded close the
                // window.
                default:
                    MessageBox.Show("거래구분 인수가 잘못되었습니다.(" + m_bizMode.ToString() + ")");
                    return false;
            }

            // Users with the sum-view permission get their saved choice, which falls back to index
            // 3 when missing or not numeric. Everyone else is forced to index 1 and cannot change
            // it.
            if (GVar.Auth.GetValue("SaleSaveUC_ShowSum", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true))
            {
                int i;

                if (int.TryParse(m_cfgForm.GetValue("집계숨김설정Index", "3"), out i) == false)
                    i = 3;

                cmbHideSumType.SelectedIndex = i;
            }
            else
            {
                cmbHideSumType.SelectedIndex = 1;
                cmbHideSumType.IsEnabled = false;
            }

            int ci;
            // If the saved value is not numeric, TryParse leaves ci at 0.
            int.TryParse(m_cfgForm.GetValue("cmbDateKind.SelectedIndex", "0"), out ci);

            // DealYearMonth decides the date mode and must not be null here. Empty means the saved
            // date kind, the current month and today. A 10-character yyyy-MM-dd value means kind
            // 1: its first 7 characters become the month text and the full date goes to dtpDate.
            // Any other value is treated as yyyy-MM, kind 0, and "-01" is appended so that the
            // first day of that month can be parsed. DateTime.Parse throws on text that does not
            // fit.
            if (m_initParm.DealYearMonth == String.Empty)    //초기화할 때 년,월,일을 설정해둔다.
            {
                cmbDateKind.SelectedIndex = ci;
                btnDate.Content = System.DateTime.Today.ToString("yyyy-MM");
                dtpDate.ToDay();
            }
            else if (m_initParm.DealYearMonth.Length == 10) //yyyy-mm-dd
            {
                cmbDateKind.SelectedIndex = 1;
                btnDate.Content = m_initParm.DealYearMonth.Substring(0, 7);
                dtpDate.DateTime = DateTime.Parse(m_initParm.DealYearMonth);
            }
            else
            {
                cmbDateKind.SelectedIndex = 0;
                btnDate.Content = m_initParm.DealYearMonth;
                dtpDate.DateTime = DateTime.Parse(m_initParm.DealYearMonth + "-01");
            }

            // Only ever switched on here; when the option is off, the panel keeps its XAML
            // visibility.
            if (GVar.ConfigDB.AddonRowMove)
            {
                pnlRowMove.Visibility = Visibility.Visible;
            }

            {
                CustomersFindWindow.Params args = new CustomersFindWindow.Params("");
                args.BizMode = this.m_bizMode;
                args.IsAllowAddNew = true;      //신규거래처 항상 등록할 수 있도록 기능제공
                this.fbCustomer.Parms = args;
            }

            // A CustomerCode of 0 means no customer was preset, so the customer box is left empty.
            if (m_initParm.CustomerCode != 0)   //0이 아닌 진짜 CustomerCode 값을 가지고 있다면
            {
                fbCustomer.SetTextCode(m_initParm.CustomerCode, m_initParm.CustomerName);
            }

            // The slip search button follows the BuySaleSearchSlip permission in both directions.
            if (GVar.Auth.CheckAuth("BuySaleSearchSlip", AuthorityType.VIEW_OR_USE, false, true, false) == false)
            {
                btnFind.IsEnabled = false;
            }
            else
            {
                btnFind.IsEnabled = true;
            }

            // The order of these entries is the index stored under the "cmbSort" key, so
            // reordering them changes what saved settings select. int.Parse throws if the stored
            // value is not numeric.
            this.cmbSort.Items.Clear();
            this.cmbSort.Items.Add("순번"); //0
            this.cmbSort.Items.Add("전표번호,부품명");
            this.cmbSort.Items.Add("전표번호,규격");
            this.cmbSort.Items.Add("전표번호,부품코드");
            this.cmbSort.Items.Add("전표번호,관리코드");
            this.cmbSort.Items.Add("전표번호,부품비고");
            this.cmbSort.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbSort", "0"));

            // Grid columns are styled and formatted before the form settings are applied.
            InitSpread();

            this.InitFormConfig(true);

            //-- 매입가 보기 권한
            if (GVar.Auth.IsShowBuyPrice == false)
            {
                // In BUY mode, a user who may not see purchase prices loses every price and amount
                // column, the balance fields and the choice of sum type, which is forced to index
                // 1. Only the buyprice column is hidden in the other mode.
                if (m_bizMode == BizMode.BUY)
                {
                    dataGrid1.SetColumnHidden("price", true);
                    dataGrid1.SetColumnHidden("sup_amt", true);
                    dataGrid1.SetColumnHidden("vat", true);
                    dataGrid1.SetColumnHidden("dc", true);
                    dataGrid1.SetColumnHidden("tot_amt", true);
                    dataGrid1.SetColumnHidden("buyprice", true);
                    dataGrid1.SetColumnHidden("cost_self", true);
                    dataGrid1.SetColumnHidden("buy_profit_rate", true);
                    if (this.cmbHideSumType.SelectedIndex != 1)
                    {
                        this.cmbHideSumType.SelectedIndex = 1;
                    }
                    this.cmbHideSumType.IsEnabled = false;
                    lblBalanceCaption.Visibility = Visibility.Collapsed;
                    txtBalance.Visibility = Visibility.Collapsed;
                    lblPreBalaCaption.Visibility = Visibility.Collapsed;
                    txtPreBala.Visibility = Visibility.Collapsed;

                    MjWpfForms.FloatMsg.Show("[매입가 보기] 권한이 없습니다.", this, false, 1000);
                }
                else
                {
                    dataGrid1.SetColumnHidden("buyprice", true);
                }
            }

            // 부가세구분 고정
            if (GVar.ConfigDB.GetValue("부가세구분고정", "0").ToString() == "1")
            {
                cmbVattype.IsEnabled = false;
            }

            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                dataGrid1.SetColumnHidden("cust_buy_name", true);

            }

            // BUY slips hide the issue time column whatever the saved grid layout says.
            if (m_bizMode == BizMode.BUY)
            {
                dataGrid1.SetColumnHidden("issue_dttime", true);
            }

            return true;
        }

        private void InitSpread() //dataGrid
        {
            // The grid style and the saved layout are applied first; the column settings after
            // this override them.
            this.dataGrid1.SetMjStyle(m_cfgGrid, this);
            // The combo columns get their items from code dictionaries chosen by numeric group ids
            // and, for employees, from the employee table.
            this.cmbColSlipType.ItemsSource = GMod.GetCodeDictionaryBizMode(13, this.m_bizMode);
            this.cmbColDataCreator.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = Fenvonix.DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColTaxType.ItemsSource = GMod.GetCodeDictionary(4);    // 세금종류
            this.cmbColInputType.ItemsSource = GMod.GetCodeDictionary(7);    // 입고경로구분
            if (this.m_bizMode == BizMode.BUY)
            {
                dataGrid1.SetColumnHidden("receipt_yn_text", true);
                dataGrid1.SetColumnHidden("receipt_date", true);
            }

            // Admins and office admins have the store column locked only when the fixed-store
            // option is on and the admin exemption is off. Other users follow the fixed-store
            // option directly.
            bool isFixStoreYn = false;
            if (GVar.LoginUser.IsAdmin || GVar.LoginUser.IsAdminOrOfficeAdmin)
            {
                if (GVar.ConfigDB.OptFixUserStore == true && GVar.ConfigDB.OptFixUserStoreAdmin == false)
                    isFixStoreYn = true;
            }
            else
            {
                isFixStoreYn = GVar.ConfigDB.OptFixUserStore;
            }
            if (isFixStoreYn)
            {
                // A locked store column is both made read-only and given the disabled cell style,
                // so the lock is also visible.
                this.dataGrid1.Columns["sname"].AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                this.dataGrid1.Columns["sname"].CellStyle = Application.Current.FindResource("MjDataGrid_DisabledCellStyle") as Style;
            }

            // The decimal places come from three configuration settings: one for quantities, one
            // for prices and one for amounts.
            dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);
            dataGrid1.SetColumnTypeNumber("jqty", GVar.ConfigDB.OptQtyDecNum);  //재고수량
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
            dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            dataGrid1.SetColumnTypeNumber("baseprice", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("saleprice", GVar.ConfigDB.OptPriceDecNum);   //영업담당자 판매단가

            InitSpread2(); //dataGrid2

            // The default is "True"; Convert.ToBoolean throws if the stored text is not a boolean.
            if (Convert.ToBoolean(GVar.ConfigDB.GetValue("비고입력시부품명굵게표시", "True")))
            {
                this.dataGrid1.Columns["pname"].CellStyle = this.FindResource("SaleSaveUC_pnameCellStyle") as Style;
            }

            // The tax-invoice date column is visible and listed in the column chooser only in SALE
            // mode with the option on. In BUY mode it is always hidden and left out of the
            // chooser.
            if (m_cfgForm.GetValue("세금계산서작성일자조회", "False") == "True" && m_bizMode == BizMode.SALE)
            {
                dataGrid1.Columns.GetColumnByFieldName("writedate").Visible = true; //세금계산서 작성일자
                dataGrid1.Columns.GetColumnByFieldName("writedate").ShowInColumnChooser = true;
            }
            else
            {
                dataGrid1.Columns.GetColumnByFieldName("writedate").Visible = false; //세금계산서 작성일자
                dataGrid1.Columns.GetColumnByFieldName("writedate").ShowInColumnChooser = false;
            }

        }
        #endregion
    }
}
