#pragma warning disable CS0168
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using Fenvonix.BaseClasses;


namespace Fenvonix
{
    public partial class ProductFindWindow : Window, IFindWindow
    {
        #region 파라메터 정의 관련 Class
        /// <summary>
        /// Carries the caller's options into the window. The window also writes back to it (Scode,
        /// IsRememberProd, IsFilterCCode, ResultMutiCode and IsProdAddDtTable), so a caller that
        /// reuses one instance sees those changes on its next use.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }
            /// <summary>
            /// Office whose product_d rows are joined; zero or less makes the constructor fall back
            /// to the login user's office.
            /// </summary>
            public int Ocode { get; set; }
            /// <summary>
            /// Storehouse whose stock fills jqty. Zero lets GetStorehousesType choose one from the
            /// stock-basis setting, and the jqty column stays hidden while it is zero.
            /// Window_Closing resets it to 0.
            /// </summary>
            public int Scode { get; set; }
            public Fenvonix.BizMode BizMode { get; set; }
            /// <summary>
            /// Customer code; a nonzero value enables the main-buyer filter and the last-trade
            /// marking, zero disables both.
            /// </summary>
            public int Ccode { get; set; }
            /// <summary>
            /// In multi-select mode, shows the editable qty column, and SeletedDataImport then
            /// passes each row's own qty to the result.
            /// </summary>
            public bool IsMultiQtyView { get; set; }
            /// <summary>
            /// Stops the selection handlers from raising a zero qty to 1, and makes DataSelect
            /// reset qty to 0 on rows it selects itself.
            /// </summary>
            public bool IsQtyDefaultZero { get; set; }
            public DateTime DealDate { get; set; }
            public bool IsStockMoveBox { get; set; }
            public bool IsStockReportYn { get; set; }
            public string ParentName { get; set; }
            /// <summary>
            /// Together with ParentName, selects a per-caller config whose key is the window config
            /// id plus "_" plus ParentName; that config overrides the zero-stock exclusion setting.
            /// </summary>
            public bool UseParentConfig { get; set; }
            /// <summary>
            /// When not empty, it is appended to the window title in square brackets.
            /// </summary>
            public string AddTitleName { get; set; }

            public Params(string _findText = "") : base (_findText)
            {
                Ocode = 0;
                Scode = 0;
                BizMode = Fenvonix.BizMode.BOTH;
                Ccode = 0;
                IsShowHiddenData = false; 

                // Mirrors IsAllowProdAddNew into IsAllowAddNew, using the value the base
                // constructor has already set.
                if(IsAllowProdAddNew)
                {
                    IsAllowAddNew = true;
                }
                else
                {
                    IsAllowAddNew = false;
                }
                IsMultiQtyView = true;

                ParentName = string.Empty;
                UseParentConfig = false;
                AddTitleName = string.Empty;
            }

            #region 판매탭 바코드찍기 탭 관련 필드
            /// <summary>
            /// Turns on remembered multi-selection backed by m_SelectedItems; InitSpread forces it
            /// to true for every multi-select window, whatever the caller passed.
            /// </summary>
            public bool IsRememberProd { get; set; }
            public bool IsPosInput { get; set; }
            public bool IsPosYn { get; set; }
            #endregion
        }
        #endregion

        #region 전역변수 정의 Properties
        public DataTable m_dtFind { get; set; }
        private Params m_parms;
        private FindWindowHelper m_helper;
        private MjWpfForms.FindSetupWindow m_FindSetupWindow;
        private Fenvonix.DbObject.ProductTable m_dbObject;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private IConfigManager m_cfgGrid_Buy;
        private DataTable m_dtTable_sum;
        /// <summary>
        /// Converts stored tree widths (strings such as "230") into GridLength values for the tree
        /// column.
        /// </summary>
        private GridLengthConverter m_glc = new GridLengthConverter();
        /// <summary>
        /// When set, products hidden in their office-level product_d row are left out of the grid
        /// query and of the tree counts.
        /// </summary>
        private bool m_bOfficeProdView = false;
        /// <summary>
        /// Office used in the product joins and the stock queries: Params.Ocode when positive,
        /// otherwise the login user's office.
        /// </summary>
        private int m_iOcode;
        /// <summary>
        /// Maintained by dataGrid1_SelectedItemChanged. m_bAllSelected is true when any row is
        /// selected; m_bAllSelected_Real is true only when the selected count equals m_dtTable's
        /// row count. dataGrid1_SelectionChanged reads both when it handles a select-all event.
        /// </summary>
        private bool m_bAllSelected = false;
        private bool m_bAllSelected_Real = false;
        private bool m_bPreProduct = false;
        private bool m_bAgoProduct = false;
        /// <summary>
        /// Period indexes for last-trade marking, reloaded from PC config on each MarkPreProduct
        /// call; a negative first index hands control to the second.
        /// </summary>
        private int m_SearchLimitIndex = 0;
        private int m_SearchLimitIndex_new = 0;
        private TreeDataObject _dataRoot;
        /// <summary>
        /// Every tree node in creation order, with the root category node at index 0.
        /// CreateAndAddNode uses a row number from its category query as an index into this list to
        /// find each node's parent.
        /// </summary>
        private ObservableCollection<TreeDataObject> _dataList;
        private int _currentId;
        /// <summary>
        /// Re-entry guards between the tree and the category combos: m_NoSelTreeYn marks a change
        /// made from the tree or popup, and m_NoSelComboYn marks a tree selection made from a
        /// combo.
        /// </summary>
        private bool m_NoSelTreeYn = false;
        private bool m_NoSelComboYn = false;
        /// <summary>
        /// Remembered multi-select picks, keyed by product code and holding the grid row. The picks
        /// survive re-queries and are cleared on close or after DataSelect. The field stays null
        /// unless InitSpread creates it for a multi-select window.
        /// </summary>
        public Dictionary<int, DataRowView> m_SelectedItems;
        /// <summary>
        /// Table that remembered rows are looked up in when DataSelect imports them (iType 2); it
        /// is set the first time it is needed and reset to null whenever m_SelectedItems is
        /// cleared.
        /// </summary>
        private DataTable m_AllDataTable;
        private bool m_SearchMakerYn = true;
        /// <summary>
        /// One-shot flag: Left or Right in the grid sets it, and dataview_ShownEditor consumes it
        /// so that it skips its select-all once.
        /// </summary>
        private bool bShowEditorFirst = false;
        /// <summary>
        /// Makes dataview_GotFocus open the cell editor only the first time the grid gets focus
        /// with rows loaded.
        /// </summary>
        private bool bGotFocusFirst = false;
        /// <summary>
        /// Main-buyer filter decided in the constructor; RefreshSheet adds a product_buy subquery
        /// when it is set.
        /// </summary>
        private bool m_bFilterCCode = false;
        /// <summary>
        /// Primary work-area height, applied as MaxHeight when the window is maximized.
        /// </summary>
        private double m_dMaxHeight = 0;
        /// <summary>
        /// Cached list of storehouses linked to m_iOcode (code and name); the per-storehouse stock
        /// columns are named from it.
        /// </summary>
        private DataTable m_dtStoreHouses = null;
        private bool m_bStoreHouses = false;
        /// <summary>
        /// Result order in DataSelect: 0 keeps the selection or click order, 1 sorts by code1, 2
        /// sorts by name and then norm.
        /// </summary>
        private int m_iSelectSort = 0;
        /// <summary>
        /// Base title, captured once so that the selection count is not appended again on every
        /// selection change.
        /// </summary>
        private string mTitle = null;
        private bool mIsStockMoveBox = false;
        private bool mIsStockReportYn = false;
        private int m_iSet_Cnt = 0;
        /// <summary>
        /// Set while the Enter key moves a block selection, so that the Remove branch of
        /// dataGrid1_SelectionChanged does not zero the qty of the row being left.
        /// </summary>
        private bool m_bUnSelectRow = false;
        /// <summary>
        /// When true, jqty sums stock over every storehouse (over the whole database with stock
        /// sharing, or within m_iOcode without it) instead of reading Scode alone.
        /// </summary>
        private bool m_bAllScodeUse = false;
        private bool m_bIsTxtFindChanging = false;
        /// <summary>
        /// Optional per-caller config; when present, the zero-stock exclusion is read from and
        /// saved to it instead of m_cfgForm.
        /// </summary>
        private IConfigManager m_cfgForm_Parent;

        /// <summary>
        /// Set by DataSelect so that dataGrid1_SelectionChanged stops treating a negative
        /// controller row as a select-all event.
        /// </summary>
        private bool m_bBtnSelectYn = false;

        System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Screens captured once at construction; Window_LocationChanged walks this snapshot.
        /// </summary>
        System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;

        /// <summary>
        /// Column index of the last edited cell or clicked header. Together with bSortChanged it
        /// makes dataGrid1_SelectionChanged skip one selection event after sorting, and it keeps
        /// DataSelect from accepting pending row changes.
        /// </summary>
        int iVisibleIndex = -1;
        bool bSortChanged = false;

        /// <summary>
        /// Names of the categories found by FindItem; FindAll does not select a node whose name is
        /// already listed here.
        /// </summary>
        private string[] m_ProductCategory;
        /// <summary>
        /// False until the first RefreshSheet finishes, so that restoring cmbViewTree during load
        /// does not re-expand the tree.
        /// </summary>
        private bool Search_type = false;
        #endregion

        #region 생성자, 윈도우 로드 등..

        public ProductFindWindow(object _parms)
        {
            InitializeComponent();

            // Taken once from the primary screen; Window_LocationChanged may later replace
            // MaxHeight with the height of another screen.
            m_dMaxHeight = System.Windows.SystemParameters.WorkArea.Height;  // 윈도우 최대 높이

            #region 파라메터 초기화
            // A null argument or any object that is not a Params falls back to default parameters
            // with an empty find text.
            if (_parms == null || !(_parms is Params))
            {
                m_parms = new Params("");
            }
            else
            {
                m_parms = (Params)_parms;
            }
            #endregion

            string sTempWindowName = string.Empty;
            sTempWindowName = GetType().Name;

            m_dbObject = new ProductTable(GVar.Db);



            // The config is keyed by the class name, and its id is the base for the other keys:
            // grid, id + "_Buy", id + "_FindSetup" and id + "_" + ParentName.
            m_cfgForm = GMod.GetUserConfig(sTempWindowName, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());


            m_cfgGrid_Buy = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_Buy");
            

            // The parent config is loaded only when the caller both opts in and names a parent;
            // otherwise the window's own config holds those settings.
            if (m_parms.UseParentConfig && !string.IsNullOrEmpty(m_parms.ParentName))
            {
                m_cfgForm_Parent = GMod.GetUserConfig(m_cfgForm.GetID() + "_" + m_parms.ParentName, 1);
            }
            else
            {
                m_cfgForm_Parent = null;
            }

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            // The helper shares the grid, the table object, the second-search window and the
            // config, and it owns m_dtTable and SelectedDataTable, which the rest of the window
            // reads and replaces.
            m_helper = new FindWindowHelper(
                this,
                dataGrid1,
                "부품",
                m_dbObject,
                m_FindSetupWindow,
                m_cfgForm);
            
                

            if (m_parms.AddTitleName != "")
            {
                Title += " [" + m_parms.AddTitleName + "]";
            }

            #region 사업장 설정
            // Office choice: a positive Params.Ocode wins, otherwise the login office is used.
            if (m_parms.Ocode > 0)
            {
                m_iOcode = m_parms.Ocode;
               
            }
            else
            {
                m_iOcode = GVar.LoginUser.OfficeCode;

            }
            #endregion

            // Runs in the constructor because InitSpread and the stock queries later read the
            // Scode it may fill in.
            GetStorehousesType();

            m_bAllSelected = false;         // 모두선택이 안된 상태
            m_bAllSelected_Real = false;    // 짜른 Row들만 모두 선택된 상태

            m_NoSelTreeYn = false;
            m_NoSelComboYn = false;

            #region 주매입처만 보기
            m_bFilterCCode = false;
            // The main-buyer filter needs all four conditions: buy mode, the PC option, a customer
            // and permission to see buyer data.
            if (m_parms.BizMode == BizMode.BUY &&
                bool.Parse(GVar.ConfigPC.GetValue("주매입처부품만검색", "False")) &&
                m_parms.Ccode != 0 &&
                GVar.Auth.IsVisibleCustBuyInfo)
            {
                // Counts the customer's product_buy rows for the login office. The filter turns on
                // only when at least one exists, so a customer with no registered products still
                // sees every product.
                int cnt = GVar.Db.GetRowCount("product_buy",
                                            "ocode = " + GVar.LoginUser.OfficeCode.ToString() +
                                            " AND ccode = " + m_parms.Ccode.ToString());
                if (cnt > 0)
                {
                    m_bFilterCCode = true;
                }
            }
            #endregion

            GMod.WindowLoadedCommon(this, m_cfgForm);

            mIsStockReportYn = m_parms.IsStockReportYn;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            #region 설정
            // Options are reread on every load; bool.Parse and int.Parse throw if a stored value
            // is not a valid boolean or integer.
            m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", "False"));
            m_bPreProduct = bool.Parse(GVar.ConfigPC.GetValue("거래처직전거래부품", "False"));
            m_bAgoProduct = bool.Parse(GVar.ConfigPC.GetValue("거래처예전거래부품", "False"));
            m_bStoreHouses = bool.Parse(GVar.ConfigPC.GetValue("부품검색시창고별재고", "False"));
            m_iSelectSort = int.Parse(m_cfgForm.GetValue("부품등록순서", "0"));
            #endregion

            searchLimitBox.Setting(m_cfgForm);

            #region 부품tab
            // Each combo restores its last saved value; "-1" (nothing stored) leaves the top item
            // selected.
            FillComboBoxUtil.Fill(cmbProduct, ProductCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, m_cfgForm.GetValue("cmbProduct", "-1"));

            FillComboBoxUtil.Fill(cmbProdCateGroup1, ProductCategoryGroupTable.GetFillComboBoxData("product_category2"), "부품그룹1", m_cfgForm.GetValue("cmbProdCateGroup1", "-1"));
            FillComboBoxUtil.Fill(cmbProdCateGroup2, ProductCategoryGroupTable.GetFillComboBoxData("product_category3"), "부품그룹2", m_cfgForm.GetValue("cmbProdCateGroup2", "-1"));
            FillComboBoxUtil.Fill(cmbMaker, ProductMakerTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, m_cfgForm.GetValue("cmbMaker", "-1"));

            // Search_type is kept false so that setting cmbViewTree here does not trigger the tree
            // re-expansion in cmbViewTree_SelectionChanged.
            Search_type = false;
            cmbViewTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbViewTree", "0"));
            expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue("expander1", false.ToString()));
            // Builds the tree only if the expander was saved open; otherwise it narrows the tree
            // column to 8.
            ExpanderTree();

            // The stored text is compared with "False", so any other stored value pins the key
            // columns.
            if (m_cfgForm.GetValue("chkFixColumn", false.ToString()) == false.ToString())
            {
                chkFixColumn.IsChecked = false;
                SetFixColumn(false);

            }
            else
            {
                chkFixColumn.IsChecked = true;
                SetFixColumn(true);
            }

            // The selection-style toggle and the select/invert buttons exist only for multi-select
            // callers.
            if (m_parms.IsAllowMultiSelect)
            {
                dck_ShowRectangle.Visibility = Visibility.Visible;

                // Unchecked gives checkbox-style MultipleRow selection that survives clicks
                // outside the checkbox; checked gives Row (block) selection, where a plain click
                // replaces the selection.
                if (m_cfgForm.GetValue("chkShowRectangle", false.ToString()) == false.ToString())
                {
                    chkShowRectangle.IsChecked = false;
                    dataGrid1.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.MultipleRow;
                    dataview.RetainSelectionOnClickOutsideCheckBoxSelector = true;
                }
                else
                {
                    chkShowRectangle.IsChecked = true;
                    dataGrid1.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.Row;
                    dataview.RetainSelectionOnClickOutsideCheckBoxSelector = false;
                }

                dpSelect.Visibility = Visibility.Visible;
            }
            else
            {
                dck_ShowRectangle.Visibility = Visibility.Collapsed;
                dpSelect.Visibility = Visibility.Collapsed;
            }

            // InitSpread must run before the column visibility settings below, because it
            // configures the qty, jqty and per-storehouse columns that they refer to.
            InitSpread();

            #region 2차 검색 관련
            // Registers the fields the second-search window can apply to the find text: column
            // expression, caption and match operator.
            m_FindSetupWindow.AddA("a.code1", "부품코드", FindSetupWindow.OperatorType.LIKEif);
            m_FindSetupWindow.AddA("a.code2", "관리코드", FindSetupWindow.OperatorType.LIKEif);
            m_FindSetupWindow.AddA("a.name", "부품명", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.norm", "규격", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE);

            if (GVar.Auth.IsVisibleCustBuyInfo)
            {
                m_FindSetupWindow.AddA("d.comp_name", "주매입처명", FindSetupWindow.OperatorType.LIKEif);
            }
            #endregion

            m_FindSetupWindow.LoadRecentSetting();  // 2차 검색 창의 검색 조건 등을 불러옴
            m_FindSetupWindow.Owner = this;     // 닫힐 때 자동으로 Close되기 위해서...

            //구매가격보기
            if (!GVar.Auth.IsShowBuyPrice)
            {
                // Without permission to see buy prices, the checkbox is hidden and forced on, so
                // the buyprice column below stays hidden.
                chkBuypriceHide.Visibility = Visibility.Collapsed;
                chkBuypriceHide.IsChecked = true;
            }
            else
            {
                if (m_cfgForm.GetValue("chkBuypriceHide", false.ToString()) == false.ToString())
                {
                    chkBuypriceHide.IsChecked = false;
                }
                else
                {
                    chkBuypriceHide.IsChecked = true;
                }
            }

            //주매입처 보기
            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                dataGrid1.SetColumnHidden("cust_buy_name", true);
                dataGrid1.SetColumnHidden("cust_buy_code_d", true);
            }

            //거래처직전 부품만 보기
            if (m_bPreProduct && m_bAgoProduct && m_parms.Ccode != 0)
            {
                // The trade-only checkbox appears only when both last-trade options are on and a
                // customer is given, the same conditions dataGrid1_CustomRowFilter checks.
                chkTradeOnly.Visibility = Visibility.Visible;
                if (m_cfgForm.GetValue("chkTradeOnly", false.ToString()) == false.ToString())
                {
                    chkTradeOnly.IsChecked = false;
                }
                else
                {
                    chkTradeOnly.IsChecked = true;
                }
            }

            // The stock column shows only when stock is not hidden and Scode is nonzero.
            if (m_cfgForm.GetValue("chkStockHide", false.ToString()) == false.ToString())
            {
                chkStockHide.IsChecked = false;

                // 창고코드가 0일때는 보여주지 않고, 0보다 크면 무조건 보여준다.
                if (m_parms.Scode == 0)
                    dataGrid1.Columns["jqty"].Visible = false;
                else
                    dataGrid1.Columns["jqty"].Visible = true;
            }
            else
            {
                chkStockHide.IsChecked = true;
                dataGrid1.Columns["jqty"].Visible = false;
            }

            //재고0개제외
            if (m_cfgForm_Parent != null)
            {
                // The window's own setting serves as the default for the parent lookup, so a value
                // saved in the parent config wins when one exists.
                string defaultValue = m_cfgForm.GetValue("재고0제외", false.ToString());

                if (m_cfgForm_Parent.GetValue("재고0제외", defaultValue) == false.ToString())
                {
                    chkViewZero.IsChecked = false;
                }
                else
                {
                    chkViewZero.IsChecked = true;
                }
            }
            else
            {
                if (m_cfgForm.GetValue("재고0제외", false.ToString()) == false.ToString())
                {
                    chkViewZero.IsChecked = false;
                }
                else
                {
                    chkViewZero.IsChecked = true;
                }
            }

            // Runs after the permission check above, so a user without buy-price permission never
            // sees the column.
            dataGrid1.Columns["buyprice"].Visible = !chkBuypriceHide.IsChecked.GetValueOrDefault();
            #endregion

            txtFind.Text = m_parms.FindText;

            #region 정렬 기준 콤보

            // The combo index is what RefreshSheet maps to sort columns and what is saved under
            // the sort setting.
            var enumValues = new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, "코드순"),
                new KeyValuePair<int, string>(1, "부품명순"),
                new KeyValuePair<int, string>(2, "관리코드순"),
                new KeyValuePair<int, string>(3, "자료수정일시순")
            };
            cmbOrderBy.ItemsSource = enumValues;
            cmbOrderBy.SelectedIndex = int.Parse(m_cfgForm.GetValue("정렬기준", "0"));
            #endregion

            // The Excel export button is shown only to stock-report callers.
            if (mIsStockReportYn)
            {
                btnExcel.Visibility = Visibility.Visible;
            }
            else
            {
                btnExcel.Visibility = Visibility.Collapsed;
            }
        }

        private void InitSpread()
        {
            // When per-storehouse stock is enabled, one grid column per storehouse is built here;
            // RefreshSheet adds the matching table columns after each query.
            if (m_bStoreHouses)
            {
                if (m_bStoreHouses)
                {
                    InitStoreHouses();
                }
                RefreshAddColCombin(m_bStoreHouses);
            }

            // Three layouts: multi-select with a qty column, multi-select without qty (with the
            // selected-only filter and a count label), and single select.
            if (m_parms.IsAllowMultiSelect)
            {
                if (m_parms.IsMultiQtyView)
                {
                    dataGrid1.Columns["qty"].Visible = true;
                    dataGrid1.Columns.GetColumnByFieldName("qty").ShowInColumnChooser = true;

                    // The dictionary is created once and reused, so picks remembered before a
                    // reload of the layout are kept.
                    if (m_SelectedItems == null)
                        m_SelectedItems = new Dictionary<int, DataRowView>();
                    //기억함 값 강제 적용
                    m_parms.IsRememberProd = true;      // 기억함옵션 여부, 전표에서 부품 다중검색찾기시에만 의미가 있다. 설정여부에서는 아님.
                    dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT_5, MjDataGrid.CustomSummaryType.NONE, true, null, false, true);
                }
                else
                {
                    //기존방식
                    dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT_5, MjDataGrid.CustomSummaryType.NONE, true, null, false, true);
                    dataGrid1.Columns["qty"].Visible = false;
                    dataGrid1.Columns.GetColumnByFieldName("qty").ShowInColumnChooser = false;

                    if (m_SelectedItems == null)
                        m_SelectedItems = new Dictionary<int, DataRowView>();
                    //기억함 강제 적용2
                    m_parms.IsRememberProd = true;          //기억함옵션 여부, 전표에서 부품 다중검색찾기시에만 의미가 있다. 설정여부에서는 아님.
                    // Without a qty column, the only way to review remembered picks is the
                    // selected-only checkbox, so it and the count label are shown.
                    chkSelectedOnly.Visibility = Visibility.Visible;
                    lblSelectedCount.Visibility = Visibility.Visible;
                }
            }
            else
            {
                dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT_5, MjDataGrid.CustomSummaryType.NONE, true, null, false, true);

                dataGrid1.Columns.GetColumnByFieldName("qty").ShowInColumnChooser = false;

                // Single select relies on the focused row, and the helper sets the grid up for
                // that.
                m_helper.InitOneSelectGrid();
                dataGrid1.Columns["qty"].Visible = false;
                dataGrid1.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.Row;
            }

            if (m_parms.Scode == 0)
                dataGrid1.Columns["jqty"].Visible = false;
            else
                dataGrid1.Columns["jqty"].Visible = true;

            // Price and quantity decimal places come from the database configuration.
            dataGrid1.SetColumnTypeNumber("saleprice", GVar.ConfigDB.OptPriceDecNum, true);
            dataGrid1.SetColumnTypeNumber("buyprice", GVar.ConfigDB.OptPriceDecNum, true);
            dataGrid1.SetColumnTypeNumber("baseprice", GVar.ConfigDB.OptPriceDecNum, true);

            //수량 / 창고재고
            dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, true);
            dataGrid1.SetColumnTypeNumber("jqty", GVar.ConfigDB.OptQtyDecNum, false);
            dataGrid1.SetColumnTypeNumber("lastqnt", GVar.ConfigDB.OptQtyDecNum, true);

            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            //거래처직전 부품만 보기
            if (m_bPreProduct == false && m_bAgoProduct == false)
            {
                // Without either last-trade option nothing fills lastdate or lastqnt, so those
                // columns are hidden and removed from the column chooser.
                dataGrid1.Columns["lastdate"].Visible = false;
                dataGrid1.Columns["lastqnt"].Visible = false;
                dataGrid1.Columns["lastdate"].ShowInColumnChooser = false;
                dataGrid1.Columns["lastqnt"].ShowInColumnChooser = false;
            }

            // The grid column is rebound to the data_updated_d field that the product query
            // selects as an alias.
            dataGrid1.Columns["data_updated"].FieldName = "data_updated_d";

            // The bulk quantity button is useless without a visible qty column.
            if (dataGrid1.Columns["qty"].Visible == false)
                btnMultyQtyChane.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 초기 로딩시 그리드 시트 제작 - 단계 1
        /// </summary>
        private void FristRefreshSheet()
        {
            // When the caller supplies IsProdAddDtTable, that table is shown instead of running
            // the first query.
            if (m_parms.IsProdAddDtTable == null)
            {
                RefreshSheet(true);
            }
            else
            {
                string rowFilter = string.Empty;

                DataView view = m_parms.IsProdAddDtTable.DefaultView;

                if (rowFilter != string.Empty)
                    view.RowFilter = rowFilter;

                // DataView.ToTable builds a new table, so the parameter's table is replaced by a
                // copy before the helper binds it.
                m_parms.IsProdAddDtTable = view.ToTable();


                m_helper.RefreshSheetCommon(m_parms.IsProdAddDtTable, true);

                // Stock and last-trade marks are applied the same way as after a normal query.
                if (chkStockHide.IsChecked == false)
                {
                    CalculateStockQtyToBox();
                }

                if (m_bPreProduct && m_parms.Ccode != 0)
                {
                    MarkPreProduct(true);   //거래처직전거래부품 마킹
                }
            }
        }
        private void GroupingChange(bool bFirst = false)
        {
            // Grouping needs a loaded table; before the first query the user only gets a message.
            if (m_helper.m_dtTable == null)
            {
                MessageBox.Show("먼저 자료조회 후 사용가능합니다.");
                return;
            }

            // Grouping by name applies only to multi-select windows with the name-merge option and
            // at least one row, and the group rows then get no selection checkbox.
            if(m_parms.IsAllowMultiSelect &&
                bool.Parse(m_cfgForm.GetValue("부품명병합", "false")) &&
                m_helper.m_dtTable.Rows.Count > 0)
            {                
                dataGrid1.GroupBy("name");
                dataGrid1.ExpandAllGroups();
                dataview.ShowCheckBoxSelectorInGroupRow = false;
            }
            else
            {
                // On the first call nothing is cleared, so an existing grid layout is left as it
                // is.
                if (!bFirst)
                {
                    dataGrid1.ClearGrouping();
                    dataview.ShowCheckBoxSelectorInGroupRow = true;
                }
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The guard stops trvProt_SelectedItemChanged from starting its own query while the
            // tree focuses the saved category.
            m_NoSelComboYn = true;
            FindFocus_M(m_cfgForm.GetValue("cmbProduct", "-1").ToString());
            m_NoSelComboYn = false;

            // The first query must finish before FormShownCommon, which decides the outcome from
            // the loaded rows.
            FristRefreshSheet();
            GroupingChange(true);

            // Hands the main-buyer decision to the helper through the parameters before it
            // evaluates them.
            m_parms.IsFilterCCode = m_bFilterCCode;
            switch (m_helper.FormShownCommon(m_parms, ""))
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    break;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();

                    break;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:

                    // Adding a product needs input rights on product management; without them the
                    // dialog closes.
                    if (!GVar.Auth.CheckAuth("ProductManageUC", AuthorityType.INPUT, false, true, true))
                    {
                        this.Close();
                        return;
                    }
                    // After a product is added, DataSelect is sent down its plain-selection path
                    // instead of the remembered-codes path, so the grid's current row is what gets
                    // returned.
                    if (DataAdd() == true)
                    {
                        //등록하면 선택되도록 한다.
                        m_parms.IsRememberProd = false;
                        DataSelect();
                    }

                    this.Close();
                    break;
                case FindWindowHelper.FindResult.SHOW_PRODADDNEW:
                    // The search produced nothing to show, so the placeholder product is returned
                    // instead.
                    DataSelectEmpty();
                    break;
                default:

                    // With the second-search option on, its kind picks the start focus: 0 name
                    // box, 1 norm box, 2 remarks box, 3 none, 4 the qty cell (only when rows
                    // exist), 5 the tree search box.
                    if (bool.Parse(m_cfgForm.GetValue("2차검색여부", false.ToString())))
                    {
                        switch (GMod.ConvertToInt(m_cfgForm.GetValue("2차검색종류","0").ToString()))
                        {
                            case 0:
                                txtPname.Focus();
                                break;
                            case 1:
                                txtPnorm.Focus();
                                break;
                            case 2:
                                txtRemarks.Focus();
                                break;
                            case 3:
                                break;
                            case 4:
                                //2차 부품검색시 수량에 포커스
                                if (m_parms.IsMultiQtyView && m_helper.m_dtTable != null && m_helper.m_dtTable.Rows.Count > 0)
                                {
                                    dataview.Focus();
                                    dataGrid1.CurrentColumn = dataGrid1.Columns["qty"];
                                    dataview.Focusable = true;
                                }
                            break;
                            //드롭박스
                            case 5:
                                txtNameSearch.Focus();
                            break;
                            default:
                                break;
                        }
                    }  
                    break;
            }
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Resetting Scode sends a reused Params instance back through GetStorehousesType's
            // automatic choice on its next use.
            m_parms.Scode = 0;

            // Remembered picks are dropped however the window closes.
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                m_SelectedItems.Clear();
                m_AllDataTable = null;
            }

            // The tree width is saved only while the expander is open, because a collapsed tree
            // always uses the fixed width of 8.
            if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())))
            {
                m_cfgForm.SetValue("cdf_Tree", cdf_Tree.Width.ToString());
            }

            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcut keys click the matching buttons so that the same handlers run: F2 adds,
            // Ctrl+F2 copies, F3 edits, F5 queries, Esc closes.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    { ControlsUtil.PerformClick(btnAdd); e.Handled = true; }
                    else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    { ControlsUtil.PerformClick(btnCopy); e.Handled = true; }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    { ControlsUtil.PerformClick(btnEdit); e.Handled = true; }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    { ControlsUtil.PerformClick(btnQuery); e.Handled = true; }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    { ControlsUtil.PerformClick(btnClose); e.Handled = true; }
                    break;
            }
        }
        #endregion

        #region 일반 로직
        /// <summary>
        /// 조회버튼 클릭
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Grouping is reapplied after every query because the grid gets a new table.
            this.Cursor = Cursors.Wait;
            RefreshSheet();
            GroupingChange(false);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 선택 버튼 클릭
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        /// <summary>
        /// 추가 버튼 클릭
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }
        /// <summary>
        /// 수정 버튼 클릭
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit(dataview.FocusedRowHandle);
        }

        /// <summary>
        /// 닫기 버튼 클릭
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Same cleanup as Window_Closing, done before Close.
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                m_SelectedItems.Clear();
                m_AllDataTable = null;
            }

            this.Close();
        }

        /// <summary>
        /// 2차 검색 버튼 클릭
        /// </summary>
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, System.Windows.HorizontalAlignment.Center);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left double click selects; other buttons keep their default grid behaviour.
            if (e.ChangedButton != MouseButton.Left)
                return;

            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on any column but qty selects and returns the rows; on qty it either stays for
            // editing or, with the next-row option, moves down.
            if(e.Key == Key.Return)
            {
                string sColumnName = dataGrid1.CurrentColumn.FieldName;
                if (sColumnName != "qty")
                {
                    ControlsUtil.PerformClick(btnSelect);
                    e.Handled = true;
                }
                else
                {
                    if (sColumnName == "qty")
                    {
                        // With the next-row option, Enter on qty moves down one row and reopens
                        // the editor on qty, so quantities can be typed row after row.
                        if (bool.Parse(m_cfgForm.GetValue("엔터입력시다음행이동", "False")))
                        {
                            dataGrid1.View.MoveNextRow();
                            dataGrid1.CurrentColumn = dataGrid1.Columns["qty"];
                            dataGrid1.View.ShowEditor();
                            e.Handled = true;

                            // In block-selection mode the selection follows the cursor;
                            // m_bUnSelectRow keeps the previous row's qty from being zeroed by the
                            // Remove branch of dataGrid1_SelectionChanged.
                            if (chkShowRectangle.IsChecked == true)
                            {
                                m_bUnSelectRow = true;
                                dataGrid1.UnselectItem(dataGrid1.View.FocusedRowHandle - 1);
                                dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
                                m_bUnSelectRow = false;
                            }
                        }
                    }
                    else if (!bShowEditorFirst)
                    {
                        bShowEditorFirst = true;
                        return;
                    }
                }
            }
            else if (e.Key == Key.Space)
            {
                string sColumnName = dataGrid1.CurrentColumn.FieldName;
                // The checkbox selector column handles Space itself; elsewhere Space toggles the
                // focused row's selection.
                if (sColumnName != "DX$CheckboxSelectorColumn")
                {
                    // 포커스된 row 핸들과 TableView얻습니다.
                    int focusedRow = dataview.FocusedRowHandle;
                    DevExpress.Xpf.Grid.DataControlBase currentDataControl = dataview.DataControl;

                    // row를 확인하고 그에 따라 선택/선택 취소합니다.
                    if (dataview.IsRowSelected(focusedRow))
                    {
                        currentDataControl.UnselectItem(focusedRow);
                    }
                    else
                    {
                        currentDataControl.SelectItem(focusedRow);
                    }
                }
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                if (!bShowEditorFirst)
                {
                    bShowEditorFirst = true;
                    return;
                }
            }
            else if (e.Key == Key.Up)
            {
                // Up on the first row wraps to the last row and moves a block selection with it.
                if (dataGrid1.View.FocusedRowHandle == 0 && dataGrid1.VisibleRowCount > 0)
                {
                    dataGrid1.View.MoveLastRow();
                    if (chkShowRectangle.IsChecked == true)
                    {
                        dataGrid1.UnselectItem(0);
                        dataGrid1.SelectItem(dataGrid1.VisibleRowCount - 1);
                    }

                    e.Handled = true;
                }
                if (dataGrid1.CurrentColumn.FieldName == "qty")
                {
                    dataGrid1.View.ShowEditor();
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down on the last row wraps to the first row, the mirror of the Up case.
                if (dataGrid1.VisibleRowCount > 0 && dataGrid1.View.FocusedRowHandle == dataGrid1.VisibleRowCount - 1)
                {
                    dataGrid1.View.MoveFirstRow();
                    if (chkShowRectangle.IsChecked == true)
                    {
                        dataGrid1.UnselectItem(dataGrid1.VisibleRowCount - 1);
                        dataGrid1.SelectItem(0);
                    }

                    e.Handled = true;
                }
                if (dataGrid1.CurrentColumn.FieldName == "qty")
                {
                    dataGrid1.View.ShowEditor();
                }
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 검색조건 텍스트박스 포커스시 전체 문자열 선택한다.
        /// </summary>
        private void txtFind_GotFocus(object sender, RoutedEventArgs e)
        {
            txtFind.SelectAll();
        }

        private void txtFind_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null)
                return;

            // Once the box has focus, clicks behave normally. The first click is swallowed and
            // replaced by Focus, so the select-all in txtFind_GotFocus is not undone by caret
            // placement.
            if (textBox.IsKeyboardFocusWithin)
                return;

            e.Handled = true; // stop processing mouse input
            txtFind.Focus();  // move focus to textBox
        }
        #endregion

        #region 리스트 보여주기

        /// <summary>
        /// 공통으로 사용될 SQL문
        /// </summary>
        /// <returns></returns>
        public string GetSqlSelect()
        {
            // Returns only the SELECT and FROM part with no WHERE clause. The inner joins drop
            // products without a product_d row for m_iOcode, a category, a tax entry in
            // code_dictionary with cate_code 4, or a maker.
            string strSelect = string.Empty;
            strSelect = "SELECT a.*,";
            strSelect += " b.pcode, b.ocode, b.buyprice, b.saleprice, b.baseprice,";
            strSelect += " b.data_updated, b.data_updater, b.data_updated AS data_updated_d,";
            strSelect += " c.lv, d.comp_name as cust_buy_name, ";
            // The constant lastdate, lastqnt and lastyn columns give each row the fields
            // MarkPreProduct writes to, and lastyn '0' marks a row as not recently traded.
            strSelect += " h.name as tax_name,'' as lastdate, '' as lastqnt , '0' as lastyn, j.name AS maker_code_name ";
            strSelect += ", b.cust_buy_code_d";
            strSelect += " , '클릭하세요' as eventprice";
            strSelect += ", a.color_code, a.color_name";            
            strSelect += ", mwi.work_id as molit_work_id, mwi.name AS molit_work_id_name";
            
            strSelect += " FROM product_m as a";
            strSelect += " INNER JOIN product_d as b ON a.code = b.pcode AND b.ocode = " + m_iOcode.ToString();
            strSelect += " INNER JOIN product_category as c on a.prod_cate_code = c.code";
            strSelect += " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on a.tax_yn = h.code and h.cate_code = 4" + GMod.GetTransWhr("h");
            strSelect += " INNER JOIN product_maker as j on a.maker_code = j.code ";
            strSelect += " LEFT JOIN customers as d on b.cust_buy_code_d = d.code";
            strSelect += " LEFT JOIN molit_work_id mwi ON mwi.code = a.molit_work_id_code";

            return strSelect;
        }

        /// <summary>
        /// 시트를 새로고친다.
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // Every filter fragment begins with " AND", so the fragments can be appended in any
            // order after the helper's own conditions.
            string sqlSelect = string.Empty;
            string strWhere = string.Empty;
            string strGroupBy = string.Empty;
            // Product code 1 is the placeholder product; it is never listed, and only
            // DataSelectEmpty selects it.
            strWhere += " AND a.code <> 1"; //임의부품은 검색 조건에서 뺌

            if (m_parms.IsShowHiddenData == false)
            {
                strWhere += " AND a.hidden = 0";
            }
            //부품옵션 -> 사업장별 숨김부품
            if (m_bOfficeProdView == true)
            {
                strWhere += " AND b.hidden = 0";
            }

            // The category combo filters later queries. On the first query it filters only when no
            // find text was passed, so a caller's search text covers all categories.
            if (_isFirstQuery == false)
            {
                if (cmbProduct.SelectedIndex > 0)
                {
                    // Category codes are hierarchical prefixes, so selecting "001" matches every
                    // category whose code2 starts with "001".
                    strWhere += " AND c.code2 LIKE '" + cmbProduct.SelectedValue?.ToString() + "%'";
                }
            }
            else if (txtFind.Text == "")
            {
                if (cmbProduct.SelectedIndex > 0)
                {
                    strWhere += " AND c.code2 LIKE '" + cmbProduct.SelectedValue?.ToString() + "%'";
                }
            }

            // Selected-only mode discards everything gathered so far. Remembered codes 5 and 9
            // become " AND a.code IN (5,9)", and no remembered codes become a.code = -1, which
            // matches no row. The filters appended below still apply.
            if(m_parms.IsRememberProd && m_SelectedItems != null && chkSelectedOnly.IsChecked == true)
            {
                strWhere = string.Empty;
                if (m_SelectedItems.Count > 0)
                {
                    strWhere = " AND a.code IN (";

                    foreach (KeyValuePair<int, DataRowView> row in m_SelectedItems)
                    {
                        int key = row.Key;
                        strWhere += key.ToString() + ",";
                    }
                    if (strWhere != string.Empty)
                    {
                        strWhere = strWhere.Substring(0, strWhere.Length - 1) + ")";
                    }
                }
                else
                {
                    strWhere = " AND a.code = -1 ";                  
                }
            }

            if (txtPname.Text != string.Empty)
            {
                // Text filters are escaped with AddSlashes and matched anywhere in the field.
                strWhere += " AND a.name LIKE '%" + GVar.Db.AddSlashes(txtPname.Text) + "%'";
            }

            if (txtPnorm.Text != string.Empty)
            {
                strWhere += " AND a.norm LIKE '%" + GVar.Db.AddSlashes(txtPnorm.Text) + "%'";
            }

            if (txtRemarks.Text != string.Empty)
            {
                strWhere += " AND a.remarks LIKE '%" + GVar.Db.AddSlashes(txtRemarks.Text) + "%'";
            }

            if (m_bFilterCCode)
            {
                // Main-buyer filter: only products registered in product_buy for the login office
                // and the customer are kept.
                strWhere += " AND a.code in ( " +
                            " SELECT pcode FROM product_buy WHERE ocode = " +  GVar.LoginUser.OfficeCode 
                            + " AND ccode = " + m_parms.Ccode + " ) ";
            }

            if(cmbMaker.SelectedIndex > 0)
			{
                strWhere += string.Format(" AND a.maker_code = {0}", cmbMaker.SelectedValue);
            }

            //부품그릅1
            if (cmbProdCateGroup1.SelectedIndex > 0)
            {
                strWhere += string.Format(" AND a.prod_cate_code2 = {0}", cmbProdCateGroup1.SelectedValue);
            }
            //부품그릅2
            if (cmbProdCateGroup2.SelectedIndex > 0)
            {
                strWhere += string.Format(" AND a.prod_cate_code3 = {0}", cmbProdCateGroup2.SelectedValue);
            }

            //부품정렬순서
            if (cmbOrderBy.SelectedIndex == 0)
            {
                // Sort columns per cmbOrderBy index: 0 code1, 1 name, 2 code2, 3 newest update
                // first; each has tie-breakers.
                strGroupBy = " a.code1, a.name, a.norm ";
            }
            else if (cmbOrderBy.SelectedIndex == 1)
            {
                strGroupBy = " a.name, a.norm, a.code1 ";
            }
            else if (cmbOrderBy.SelectedIndex == 2)
            {
                strGroupBy = " a.code2, a.name, a.norm ";
            }

            //최신등록/수정품목 선택시
            else if (cmbOrderBy.SelectedIndex == 3)
			{
                strGroupBy = " b.data_updated DESC, a.code1, a.name, a.norm ";
            }

			ModProdFind.SetEnvironment(m_bOfficeProdView);
            // The space-ignoring options (one from this window's config, one from the database)
            // are passed to the helper, which applies them to the find text.
            bool iSearchSpaceCut = bool.Parse(m_cfgForm.GetValue("부품검색시공백무시", "False"));

            // The select list depends on the office and on whether stock is hidden.
            sqlSelect = ModProdFind.GetSqlSelect(m_parms, m_iOcode, chkStockHide.IsChecked.Value);

            // The helper runs the query with the find text, row limit, sort and space options, and
            // replaces m_dtTable with the result.
            m_helper.RefreshSheetCommon(
                sqlSelect,
                strWhere,
                txtFind.Text,
                searchLimitBox,
                _isFirstQuery,
                strGroupBy,
                false,
                "",
                "",
                null,
                false,
                iSearchSpaceCut,
                false,
                GVar.ConfigDB.OptSearchSpaceCut,
                true);

			if (m_helper.m_dtTable != null)
            {
                // On the first query, codes the caller returned in ResultMutiCode (for example "in
                // (12,34)", which becomes "12" and "34") that the search did not return are
                // fetched one by one and appended, so earlier picks stay visible.
                if (_isFirstQuery && m_parms.IsRememberProd && m_SelectedItems != null && m_parms.ResultMutiCode != null && m_parms.ResultMutiCode != string.Empty)
                {
                    foreach (string singleCode in m_parms.ResultMutiCode.Replace("in (", "").Replace(")", "").Split(','))
                    {
                        int itemCode = GMod.ConvertToInt(singleCode);
                        if (m_helper.m_dtTable.Select("code = " + itemCode.ToString()).Length == 0)
                        {
                            DataRow foundRow = GVar.Db.GetDataRow(sqlSelect + " WHERE a.code = " + itemCode.ToString());
                            if (foundRow != null)
                            {
                                DataRow newRow = m_helper.m_dtTable.NewRow();

                                // Values are copied column by column into a row of m_dtTable's
                                // schema; each column of m_dtTable must exist in the fetched row,
                                // or the name lookup throws.
                                foreach (DataColumn col in m_helper.m_dtTable.Columns)
                                {
                                    newRow[col.ColumnName] = foundRow[col.ColumnName];
                                }

                                m_helper.m_dtTable.Rows.Add(newRow);
                            }
                        }
                    }
                }

                // qty and jqty start at 0 on every row. The table must not already have these
                // columns, since DataColumnCollection.Add throws on a duplicate name.
                DataColumn qtyColumn = new DataColumn("qty", typeof(double));
                qtyColumn.DefaultValue = 0;
                m_helper.m_dtTable.Columns.Add(qtyColumn);

                DataColumn jqtyColumn = new DataColumn("jqty", typeof(double));
                jqtyColumn.DefaultValue = 0;
                m_helper.m_dtTable.Columns.Add(jqtyColumn);

                // Stock is filled only when the stock column is not hidden by the user.
                if (chkStockHide.IsChecked == false)
                {
                    CalculateStockQtyToBox();
                }

                if (m_bStoreHouses)
                {
                    // The storehouse columns must be added to the table before InDataStore writes
                    // into them.
                    RefreshStoreHouses_DtTable();//그리드 헤더 Load
                    InDataStore();              //창고별 재고
                   
                }
            }



            if (m_bPreProduct && m_parms.Ccode != 0)
            {
                // The first-query flag is passed so that MarkPreProduct skips the second-search
                // condition on the first load.
                MarkPreProduct(_isFirstQuery);   //거래처직전거래부품 마킹
            }

            //전체 품목에 대해서 지정된부품만 선택되도록 시트 새로고침
            if(m_parms.IsRememberProd && m_SelectedItems != null)
            {
                // m_AllDataTable is set only once, so remembered rows are later looked up in the
                // first table seen while remembering.
                if (m_AllDataTable == null)
                    m_AllDataTable = m_helper.m_dtTable;

                if (m_parms.ResultMutiCode != null && m_parms.ResultMutiCode != string.Empty)
                {
                    // Codes from ResultMutiCode that are present in the grid become remembered
                    // picks. The string is then cleared so this runs only once per window.
                    foreach (string singleCode in m_parms.ResultMutiCode.Replace("in (", "").Replace(")", "").Split(',')) {
                        
                        int itemCode = GMod.ConvertToInt(singleCode);
                        DataRow[] foundRows = m_helper.m_dtTable.Select("code = " + itemCode.ToString());

                        if (foundRows.Length != 0)
                        {
                            int iIndex = m_helper.m_dtTable.Rows.IndexOf(foundRows[0]);
                            // The table index is converted to a grid row handle, because sorting
                            // or grouping can make the two differ.
                            DataRowView drv = dataGrid1.GetRow(dataGrid1.GetRowHandleByListIndex(iIndex)) as DataRowView;
                            if (!m_SelectedItems.ContainsKey(itemCode) && drv != null)
                            {
                                m_SelectedItems.Add(itemCode, drv);
                            }
                        }
                        
                    }

                    m_parms.ResultMutiCode = string.Empty;
                }
                if (m_SelectedItems.Count > 0)
                {
                    // Reselects every remembered product that is present in the new result, so
                    // picks survive filtering and re-querying.
                    foreach (KeyValuePair<int, DataRowView> singleResult in m_SelectedItems)
                    {
                        int itemCode = singleResult.Key;
                        DataRow[] foundRows = m_helper.m_dtTable.Select("code = " + itemCode.ToString());

                        if (foundRows.Length != 0)
                        {
                            int iIndex = m_helper.m_dtTable.Rows.IndexOf(foundRows[0]);
                            dataGrid1.SelectItem(dataGrid1.GetRowHandleByListIndex(iIndex));
                        }
                    }
                }

                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
            }

            // From now on cmbViewTree changes may re-expand the tree.
            Search_type = true;
        }

        /// <summary>
        /// 전표별 직전거래부품 표시
        /// </summary>
        private void MarkPreProduct(bool _IsAllowProdAddNew = false)
        {
            // Marks which listed products the customer traded recently: lastdate, lastqnt and
            // lastyn on m_dtTable rows, then focus on the most recent one.
            string sSql = string.Empty;
            string sTableM = string.Empty;
            string sTableD = string.Empty;
            string sPcode = string.Empty;
            string sDealDate = string.Empty;
            string last_code = string.Empty;
            double qty = 0;
            long cnt = 0;
            DateTime dtDealDate;
            DataTable dtResult = null;

            //전표구분에 따른 변수 세팅
            if (m_parms.BizMode == BizMode.BUY)
            {
                sTableM = "buy_m";
                sTableD = "buy_d";
            }
            else
            {
                sTableM = "sale_m";
                sTableD = "sale_d_prod";
            }

            // The inner query takes, per product, the customer's latest deal date and highest
            // invoice id (midx) separately. The outer query joins back to that invoice's lines for
            // the product and sums them, so two lines of 3 and 2 give qty 5.
            sSql = " SELECT m.pcode, m.dealdate, m.midx, SUM(b.qty) AS qty, max(b.seq) as seq  ";
            sSql += " FROM ( ";
            sSql += " SELECT b.pcode, MAX(m.dealdate) AS dealdate, MAX(m.midx) AS midx, m.ccode ";
            sSql += string.Format(" FROM {0} AS m ", sTableM);
            sSql += string.Format(" INNER JOIN {0} AS b ON m.midx = b.midx ", sTableD);
            sSql += " INNER JOIN product_m AS a on b.pcode = a.code ";
            sSql += " INNER JOIN customers AS d ON d.code = m.ccode ";
            sSql += " WHERE m.ccode = " + m_parms.Ccode.ToString();
            sSql += " AND b.pcode <> 1 ";

            //조회기간 계산
            m_SearchLimitIndex = int.Parse(GVar.ConfigPC.GetValue("거래처직전거래부품조회기간", "0"));
            m_SearchLimitIndex_new = int.Parse(GVar.ConfigPC.GetValue("거래처직전거래부품조회기간2", "0"));

            // A non-negative first index uses its period (0 none, 1 six months, 2 one year, 3 two
            // years). A negative one switches to the second setting (1 fifteen days, 2 one month,
            // 3 six months, 4 one year, 5 two years); for example index 2 of the second setting
            // gives from one month ago to today.
            if (m_SearchLimitIndex > -1)
            {
                if (m_SearchLimitIndex != 0)
                {
                    DateTime to = DateTime.Now;
                    DateTime fr = DateTime.Now;

                    switch (m_SearchLimitIndex)
                    {
                        case 1:
                            fr = to.AddMonths(-6);
                            break;
                        case 2:
                            fr = to.AddYears(-1);
                            break;
                        case 3:
                            fr = to.AddYears(-2);
                            break;
                    }
                    sSql += string.Format(" AND m.dealdate BETWEEN '{0}' AND '{1}'", fr.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
                }
            }
            else
            {

                if (m_SearchLimitIndex_new != 0)
                {
                    DateTime to = DateTime.Now;
                    DateTime fr = DateTime.Now;

                    switch (m_SearchLimitIndex_new)
                    {
                        case 1:
                            fr = to.AddDays(-15);
                            break;
                        case 2:
                            fr = to.AddMonths(-1);
                            break;
                        case 3:
                            fr = to.AddMonths(-6);
                            break;
                        case 4:
                            fr = to.AddYears(-1);
                            break;
                        case 5:
                            fr = to.AddYears(-2);
                            break;
                    }
                    sSql += string.Format(" AND m.dealdate BETWEEN '{0}' AND '{1}'", fr.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
                }
            }

            //2차 검색 적용
            if (_IsAllowProdAddNew == false)
            {
                // The second-search condition is applied inside and outside the grouped subquery,
                // but only after the first load and only when there is find text and at least one
                // second-search field is selected.
                if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
                {
                    sSql += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, false) + ")";
                }
            }

            sSql += " GROUP BY b.pcode) AS m ";
            sSql += string.Format(" INNER JOIN {0} AS b ON m.midx = b.midx AND m.pcode = b.pcode ", sTableD);
            sSql += " INNER JOIN product_m AS a on b.pcode = a.code ";
            sSql += " INNER JOIN customers AS d ON d.code = m.ccode ";
            sSql += " WHERE a.code <> 1 ";


            //2차 검색 적용
            if (_IsAllowProdAddNew == false)
            {
                if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
                {
                    sSql += " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, false) + ")";
                }
            }

            sSql += " GROUP BY m.pcode, m.dealdate, m.midx ";
            // Ordering by columns 2, 3 and 5 (deal date, midx, seq) descending puts the newest
            // trade first.
            sSql += " ORDER BY 2 DESC, 3 DESC, 5 DESC ";

            dtResult = GVar.Db.GetDataTable(sSql, false);

            // No history, or a failed query, leaves every row unmarked.
            if (dtResult == null)
                return;
            if (dtResult.Rows.Count == 0)
                return;

            // 마킹하고, 최종 거래처는 셀 포커스
            last_code = "";
            // cnt counts the history rows that are present in the grid. Only when the first
            // counted row has a non-negative qty does it get lastyn "1" and the focus. Later rows
            // get "2", and negative quantities get "3"; both of these are set only with the
            // older-trade option on.
            cnt = 0;
            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                DataRow _drPre = dtResult.Rows[i];

                dtDealDate = (DateTime)_drPre["dealdate"];

                sDealDate = dtDealDate.ToString("yyyy-MM-dd");
                qty = double.Parse(_drPre["qty"].ToString());

                sPcode = string.Empty;
                sPcode = "code = " + _drPre["pcode"].ToString();
                DataRow[] findRows = m_helper.m_dtTable.Select(sPcode, "code");

                if (findRows.Length != 0)
                {
                    cnt++;

                    findRows[0]["lastdate"] = sDealDate;
                    findRows[0]["lastqnt"] = qty;

                    if (qty < 0)
                    {
                        if (m_bAgoProduct)
                        {
                            findRows[0]["lastyn"] = "3";//반품제외
                        }
                    }
                    else
                    {
                        if (cnt == 1)
                        {
                            findRows[0]["lastyn"] = "1";
                            last_code = findRows[0]["code"].ToString();
                        }
                        else
                        {
                            if (m_bAgoProduct)
                            {
                                findRows[0]["lastyn"] = "2";//직전제외
                            }
                        }
                    }
                }
            }

            // Accepting the changes keeps the marks from showing up as pending edits of the rows.
            m_helper.m_dtTable.AcceptChanges();

            // 셀 포커스
            if (last_code != "")
            {
                // The row's position in m_dtTable is passed to MoveFocusedRow as the row to focus.
                for (int i = 0; i < m_helper.m_dtTable.Rows.Count; i++)
                {
                    if (m_helper.m_dtTable.Rows[i]["code"].ToString() != last_code) continue;

                    // porduct 리스트로 컨트롤
                    dataview.MoveFocusedRow(i);
                    return;
                }
            }
        }

        /// <summary>
        /// 거래처직전거래부품만 보기 체크 유무에 따른 행 필터링..
        /// </summary>
        private void dataGrid1_CustomRowFilter(object sender, DevExpress.Xpf.Grid.RowFilterEventArgs e)
        {
            // The filter runs only when both last-trade options and a customer are set; otherwise
            // the grid's own filtering decides.
            if (!m_bPreProduct || !m_bAgoProduct || m_parms.Ccode == 0)
            {
                return;
            }

            // The saved setting is read, not the checkbox, so chkTradeOnly_Click saves before it
            // requeries. Rows are looked up by list index in m_dtTable, which must be the grid's
            // source.
            if (m_cfgForm.GetValue("chkTradeOnly", false.ToString()) == true.ToString()
                && m_parms.Ccode != 0)
            {
                if (double.Parse(m_helper.m_dtTable.Rows[e.ListSourceRowIndex]["lastyn"].ToString()) == 0)
                {
                    e.Visible = false;
                    e.Handled = true;
                }
                else
                {
                    e.Visible = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 시트의 행을 새로고친다.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // The helper reloads or inserts the single row for the code; the row's stock is then
            // recomputed.
            m_helper.RefreshSheetRowCommon(ModProdFind.GetSqlSelect(m_parms, m_iOcode, false), _code, _savemode, "", true, m_bStoreHouses, (int)m_parms.BizMode);

            CalculateStockQtyToBox(_code);
        }
        #endregion

        #region 부품 정보 보기

        /// <summary>
        /// 선택된 부품 정보
        /// </summary>
        /// <returns>선택 여부</returns>
        private bool DataSelect()
        {
            // Set first so that selection events raised while rows are selected below do not take
            // the select-all path in dataGrid1_SelectionChanged.
            m_bBtnSelectYn = true;

            if (m_helper.m_dtTable == null)
            {
                return false;
            }

            DataRowView[] selItem = null;

            // In selection order the selected rows are captured before any further change, since
            // they are imported in that order.
            if (m_iSelectSort == 0)
            {
                if (dataGrid1.SelectedItems != null)
                {
                    selItem = dataGrid1.SelectedItems.Cast<DataRowView>().ToArray();
                }
            }
            // Accepting pending changes is skipped right after a sort.
            if(!bSortChanged)
                m_helper.m_dtTable.AcceptChanges();

            // 선택버튼 선택된 부품 정보만 넘김.
            if (m_parms.IsAllowMultiSelect == false)
            {
                // Single select returns the focused row; no focused row means nothing is returned
                // and the window stays open.
                int iRowHandle = dataview.FocusedRowHandle;
                if (iRowHandle < 0)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }

                DataRow FocusedRow = m_helper.m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(dataview.FocusedRowHandle)];
                // The result table has m_dtTable's columns but no primary key, so rows are
                // imported without key checks.
                m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
                m_helper.SelectedDataTable.PrimaryKey = null;

                var k = m_helper.GetRowKey(iRowHandle);
                var curQty = double.Parse(FocusedRow["qty"].ToString());

                if (k == null)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }

                // The row is found by key in m_dtTable and imported with its current qty.
                m_helper.SelectedDataTable.ImportRow(m_helper.m_dtTable.Rows.Find(k));
            }
            else
            {
                //체크박스로 선택하더라도 그리드타입에 따라 선택하지 않으면, 선택되지 않도록 수정
                #region 핵심 로직
                m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
                m_helper.SelectedDataTable.PrimaryKey = null;

                #region 다중선택에 기억기능이 되어 있는경우.
                // With remembered picks, the result comes from m_SelectedItems rather than the
                // visible selection, so rows filtered out of the current grid are still returned.
                if (m_parms.IsRememberProd && m_SelectedItems != null && m_SelectedItems.Count > 0)
                {
                    if (m_AllDataTable == null)
                        m_AllDataTable = m_helper.m_dtTable;

                    // Sort 0 keeps the dictionary's own enumeration order, sort 1 orders by code1,
                    // and sort 2 orders by name and then norm.
                    switch (m_iSelectSort)
                    {
                        //체크박스 클릭 순서
                        case 0:

                            foreach (KeyValuePair<int, DataRowView> item in m_SelectedItems)
                            {
                                SeletedDataImport(item.Value, 2);
                            }

                            break;
                        //품목코드순서
                        case 1:

                            foreach (KeyValuePair<int, DataRowView> item in m_SelectedItems.OrderBy(item => item.Value["code1"]).ToArray())
                            {
                                SeletedDataImport(item.Value, 2);
                            }

                            break;
                        //품목명순서
                        case 2:

                            foreach (KeyValuePair<int, DataRowView> item in m_SelectedItems.OrderBy(item => item.Value["name"]).ThenBy(item => item.Value["norm"]).ToArray())
                            {
                                SeletedDataImport(item.Value, 2);
                            }

                            break;
                    }


                }
                #endregion
                #region 기억함 기능이 없는 경우.(기본)
                else
                {
                    // With nothing selected, the focused row is selected so that it can be
                    // returned; no focused row means nothing is returned.
                    if (dataGrid1.SelectedItems.Count == 0)
                    {
                        int iRowHandle = dataview.FocusedRowHandle;
                        if (iRowHandle < 0)
                        {
                            MessageBox.Show("선택된 자료가 없습니다.");
                            return false;
                        }
                        else
                        {
                            dataGrid1.SelectItem(iRowHandle);

                            if (m_iSelectSort == 0)
                            {
                                if (dataGrid1.SelectedItems != null)
                                {
                                    selItem = dataGrid1.SelectedItems.Cast<DataRowView>().ToArray();
                                }
                            }

                            //기본수량을 0으로 하는 경우
                            if (m_parms.IsQtyDefaultZero == true)
                            {
                                // Selecting the row has just raised its qty to 1, so with
                                // IsQtyDefaultZero the qty is put back to 0.
                                foreach (DataRowView dtRow in dataGrid1.SelectedItems)
					            {
                                    if(dtRow.Row["qty"].ToString() != "0")
                                    {
                                        dtRow.Row["qty"] = 0;
                                    }
					            }
                            }                     
                        }
                    }

                    if (m_iSelectSort == 0)
                    {
                        if (selItem != null)
                        {
                            foreach (DataRowView item in selItem)
                            {
                                SeletedDataImport(item, 1);
                            }
                        }

                    }
                    //품목코드순서
                    else if (m_iSelectSort == 1)
                    {
                        foreach (DataRowView item in dataGrid1.SelectedItems.Cast<DataRowView>().OrderBy(item => item["code1"]).ToArray())
                        {
                            SeletedDataImport(item, 1);
                        }
                    }
                    //품목명순서
                    else if (m_iSelectSort == 2)
                    {
                        foreach (DataRowView item in dataGrid1.SelectedItems.Cast<DataRowView>().OrderBy(item => item["name"]).ThenBy(item => item["norm"]).ToArray())
                        {
                            SeletedDataImport(item, 1);
                        }
                    }
                }
                #endregion
                #endregion
            }

            // Remembered picks are consumed by this selection and cleared before the dialog
            // closes.
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                m_SelectedItems.Clear();
                m_AllDataTable = null;
            }

            DialogResult = true;
            Close();

            return true;
        }
        /// <summary>
        /// Imports one chosen row into the result. iType 1 looks the row up in the current
        /// m_dtTable, and iType 2 in m_AllDataTable for remembered picks.
        /// </summary>
        private bool SeletedDataImport(DataRowView rowv, int iType)
        {
            if (rowv == null)
                return false;

            double qty;
            string key;
            DataTable listTable;

            if (iType == 1)
            {
                listTable = m_helper.m_dtTable;
            }
            else
            {
                listTable = m_AllDataTable;
            }

            key = rowv.Row[m_dbObject.KeyField].ToString();
            qty = double.Parse(rowv.Row["qty"].ToString());

            if (key == null)
            {
                MessageBox.Show("선택된 자료가 없습니다.");
                return false;
            }

            // With the qty column, each row's own qty is used. Without it, a row found in the
            // lookup table keeps its table qty (-1 means no overwrite), and only a row fetched
            // afresh takes the view's qty.
            if (m_parms.IsAllowMultiSelect && m_parms.IsMultiQtyView)
            {
                ImportRow(listTable, key, qty);
            }
            else
            {
                ImportRow(listTable, key, listTable.Rows.Find(key) == null ? qty : -1.0);
            }


            return true;
        }
        /// <summary>
        /// 전체 자료에서 안짤린 Row검색하여 Import하기
        /// </summary>
        /// <param name="code"></param>
        private void ImportRow(DataTable findDatable, string code, double _qty = -1.0)
        {
            // -1.0 is the no-overwrite value: any other qty is written to the row before it is
            // imported.
            DataRow row = findDatable.Rows.Find(code);

            if (_qty != -1.0)
            {
                if(row != null)
                    row["qty"] = _qty;
            }

            if (row != null && row.Table.Rows.Count > 0)
            {
                m_helper.SelectedDataTable.ImportRow(row);
            }
            else
            {
                // 검색조건 무시하고 해당 자료 검색하여 추가.
                string sqlSelect = ModProdFind.GetSqlSelect(m_parms, m_iOcode, false);
                // A row missing from the lookup table is loaded from the database by code,
                // ignoring the search filters, and given a qty column holding the requested qty.
                sqlSelect += " WHERE a.code = " + code;

                row = GVar.Db.GetDataRow(sqlSelect);            

                row.Table.Columns.Add("qty", typeof(double));             
                row["qty"] = _qty;

                m_helper.SelectedDataTable.ImportRow(row);
            }
        }

        /// <summary>
        /// 부품 검색 후 자료가 없을 경우 임의부품으로 선택
        /// </summary>
        /// <returns></returns>
        private bool DataSelectEmpty()
        {
            // Returns the placeholder product (code 1) for the current office, named after the
            // find text, as the only result row.
            string strSelect = string.Empty;
            strSelect = "SELECT  a.*, b.*, c.* , d.comp_name as cust_buy_name, 0 as qty,  0 as jqty, h.name as tax_name, '' as maker_code_name, '0' as lastyn";
            strSelect += ", mwi.work_id AS molit_work_id, mwi.name AS molit_work_id_name";
            strSelect += " FROM product_m as a ";
            strSelect += " INNER JOIN product_d as b ON a.code = b.pcode ";
            strSelect += " INNER JOIN product_category as c on a.prod_cate_code = c.code ";
            strSelect += " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on a.tax_yn = h.code and h.cate_code = 4" + GMod.GetTransWhr("h");
            strSelect += " LEFT JOIN customers as d on b.cust_buy_code_d = d.code ";
            strSelect += " LEFT JOIN molit_work_id mwi ON mwi.code = a.molit_work_id_code";

            string strWhere = string.Empty;
            strWhere += " AND a.code = 1";

            // The office follows the same rule as the constructor: a positive Params.Ocode,
            // otherwise the login office.
            if (m_parms.Ocode > 0)
            {
                strWhere += " AND b.ocode = " + m_parms.Ocode.ToString();
            }
            else
            {
                strWhere += " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }

            m_helper.RefreshSheetCommon(strSelect, strWhere, txtFind.Text, searchLimitBox, false, "", m_parms.IsAllowProdAddNew, "", "", null, false, false, false, false, true);

            // Without a placeholder row for the office the user gets an error and the window
            // closes with no result.
            if (m_helper.m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show("임의부품 등록시 오류가 발생하였습니다!", "확인");
                Close();
            }
            else
            {
                DataRow dr = m_helper.m_dtTable.Rows[0];

                // The placeholder gets qty 1 unless the caller asked for zero quantities.
                if (m_parms.IsQtyDefaultZero == false)
                    dr["qty"] = 1;
                dr["name"] = txtFind.Text.ToString();

                m_helper.m_dtTable.AcceptChanges();

                m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
                m_helper.SelectedDataTable.PrimaryKey = null;

                var k = m_helper.GetRowKey(0);
                m_helper.SelectedDataTable.ImportRow(m_helper.m_dtTable.Rows.Find(k));

                DialogResult = true;
                Close();
            }

            return true;
        }

        /// <summary>
        /// 부품 세트정보 불러오기
        /// </summary>
        /// <returns></returns>
        private bool DataSelectSet_BoxManage2(string _sCode, double _dqty)
        {

            // Loads the child products of set product _sCode and imports each with qty = _dqty
            // times its child_qty. For example, _dqty 3 and child_qty 2 give 6. Returns false when
            // the set has no children in the office.
            DataTable dtTemp;
            string strSelect = ModProdFind.GetSqlSelect(m_parms, m_iOcode, false);
            strSelect += "  INNER JOIN product_set as s ON (s.child_pcode = a.code )";
            strSelect += " WHERE s.parent_pcode = " + _sCode;

            if (m_parms.Ocode > 0)
            {
                strSelect += " AND b.ocode = " + m_parms.Ocode.ToString();
            }
            else
            {
                strSelect += " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }

            // The children are read through the same product select, joined to product_set and
            // limited to the office.
            dtTemp = GVar.Db.GetDataTable(strSelect, true, false);
            if (dtTemp.Rows.Count == 0)
            {
                return false;
            }


            string sSeq;


            if (dtTemp != null)
            {
                DataColumn autoIncrColumn = new DataColumn("qty", typeof(double));
                autoIncrColumn.DefaultValue = 0;

                dtTemp.Columns.Add(autoIncrColumn);    //로우 추가
            }

            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {
                sSeq = string.Empty;

                DataRow dr = dtTemp.Rows[i];

                // The child quantity is read one child at a time; an empty result counts as 1.
                strSelect = "select ps.child_qty from product_set as ps where ps.parent_pcode = " + _sCode + " and child_pcode = " + int.Parse(dr["code"].ToString()).ToString();
                sSeq = GVar.Db.ExecuteScalar(strSelect, false);
                if (sSeq == "")
                {
                    sSeq = "1";
                }

                dr["qty"] = _dqty * double.Parse(sSeq);

                // Rows go into SelectedDataTable, which must already have been created by the
                // caller.
                m_helper.SelectedDataTable.ImportRow(dr);
            }
            return true;
        }



        /// <summary>
        /// 추가 버튼
        /// </summary>
        private bool DataAdd()
        {
            // Opens the product editor to add a product, pre-filled with the find text, and
            // refreshes that product's row after it is saved; returns false when the editor is
            // cancelled.
            string strSelect = string.Empty;
            string last_code = string.Empty;
            ProductSaveWindow displayModalessWindow = new ProductSaveWindow(SaveMode.ADDNEW);

            displayModalessWindow.Owner = this;

            displayModalessWindow.txtName.Text = m_parms.FindText;

            #region 부품 카테고리 상단 콤보박스에 선택되어 있는 코드 하단 코드 콤보로 전달
            // The selected top category (a code2 prefix) is turned into its level-2 category code
            // so that the editor starts in that category; no match leaves the editor's default.
            if (cmbProduct.SelectedIndex > 0)
            {
                strSelect = "SELECT a.code FROM product_category AS a";
                strSelect = strSelect + " WHERE a.code2 = '" + cmbProduct.SelectedValue?.ToString() + "'";
                strSelect += " AND a.lv = 2";
                
                last_code = GVar.Db.ExecuteScalar(strSelect, false);

                if (last_code != "")
                {
                    displayModalessWindow.Cate_code = int.Parse(last_code);
                }
            }
            #endregion
            if (displayModalessWindow.ShowDialog() != true)
            {
                return false;
            }

            string code = displayModalessWindow.Code;

            RefreshSheetRow(code, SaveMode.ADDNEW);
            
            return true;
        }

        /// <summary>
        /// 수정 버튼
        /// </summary>
        private bool DataEdit(int _rowHandle)
        {
            // Edits the product at the given row handle and reloads its row after saving; no row
            // means a message and false.
            string code = m_helper.GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            ProductSaveWindow displayModalessWindow = new ProductSaveWindow(SaveMode.EDIT);

            displayModalessWindow.Owner = this;
            displayModalessWindow.Code = code;
            if (displayModalessWindow.ShowDialog() != true)
            {

                return false;
            }

            RefreshSheetRow(code, SaveMode.EDIT);

            return true;
        }

        #endregion

        #region IFindWindow 멤버
        /// <summary>
        /// The helper builds the single result row; GetResultTable returns the rows DataSelect or
        /// DataSelectEmpty put in SelectedDataTable.
        /// </summary>
        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable()
        {
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        #endregion

        #region 수정금지
        
        private void cmbProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means the combo was just filled or restored, which must not start a
            // query.
            if (e.RemovedItems.Count == 0)
                return;

            // A change made from the tree or the popup has already queried.
            if (m_NoSelTreeYn)
                return;
            
            // Marks the tree selection made by FindFocus_M below as combo-driven, so
            // trvProt_SelectedItemChanged ignores it.
            m_NoSelComboYn = true;

            if (cmbProduct.SelectedValue != null)
            {
                // A null selection keeps the previously saved value instead of writing an empty
                // one.
                m_cfgForm.SetValue("cmbProduct", cmbProduct.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbProduct", m_cfgForm.GetValue("cmbProduct", "-1"));
            }


            // Raising the Click event runs btnQuery_Click directly, with its wait cursor and
            // regrouping.
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

            FindFocus_M(m_cfgForm.GetValue("cmbProduct", "-1").ToString());
            dataview.Focus();

            m_NoSelComboYn = false;

        }

        private void btnProduct_Click(object sender, RoutedEventArgs e)
        {
            // The popup returns a category code2 that is pushed into cmbProduct.
            ProductCategoryPopUpWindow displayModalessWindow = new ProductCategoryPopUpWindow(ProductCategoryPopUpWindow.ProductType.SEARCH);

            displayModalessWindow.Owner = this.Owner;
            if (displayModalessWindow.ShowDialog() == true)
            {
                // The flag makes cmbProduct_SelectionChanged skip its own query, so the query
                // below runs once; the tree handler consumes the flag when FindFocus_M selects the
                // node.
                m_NoSelTreeYn = true;
                cmbProduct.SelectedValue = displayModalessWindow.Code2_Sub_Result;

                if (cmbProduct.SelectedValue != null)
                {
                    m_cfgForm.SetValue("cmbProduct", cmbProduct.SelectedValue.ToString());
                }
                else
                {
                    m_cfgForm.SetValue("cmbProduct", m_cfgForm.GetValue("cmbProduct", "-1"));
                }

                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                FindFocus_M(m_cfgForm.GetValue("cmbProduct", "-1").ToString());

                dataview.Focus();

                m_NoSelTreeYn = false;
            }
        }

        private void chkBuypriceHide_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is saved so that Window_Loaded restores it next time.
            m_cfgForm.SetValue("chkBuypriceHide", (chkBuypriceHide.IsChecked.ToString()));

            if (chkBuypriceHide.IsChecked == true)
            {
                dataGrid1.Columns["buyprice"].Visible = false;
            }
            else
            {
                dataGrid1.Columns["buyprice"].Visible = true;
            }
        }

        private void chkStockHide_Click(object sender, RoutedEventArgs e)
        {
            // Besides the column visibility, stock figures are computed only when stock is shown,
            // so the grid is requeried.
            m_cfgForm.SetValue("chkStockHide", (chkStockHide.IsChecked.ToString()));

            if (chkStockHide.IsChecked == true)
            {
                dataGrid1.Columns["jqty"].Visible = false;
            }
            else
            {
                if (m_parms.Scode == 0)
                    dataGrid1.Columns["jqty"].Visible = false;
                else
                    dataGrid1.Columns["jqty"].Visible = true;
            }

            // Requerying also reapplies the zero-stock exclusion, which depends on jqty.
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void dataview_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // The edited column's index is recorded for the post-sort check in
            // dataGrid1_SelectionChanged.
            iVisibleIndex = e.Column.VisibleIndex;

            // Editing qty drives the selection: a nonzero value selects the row, and zero
            // unselects it.
            if (e.Column.Name.ToString() == "qty")
            {
                DataRow dr = (e.Row as DataRowView).Row;

                double qty = GMod.ConvertToDouble(e.Value.ToString());

                if (double.Parse(e.Value.ToString()) != 0)
                {
                    dataGrid1.SelectItem(e.RowHandle);
                }
                else
                {
                    dataGrid1.UnselectItem(e.RowHandle);
                }
            }
        }

        private void dataGrid1_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            //e.ControllerRow == -1 전체 선택
            var rowView = dataGrid1.GetRow(e.ControllerRow) as DataRowView;
            // After a sort or header click the next selection change is ignored once and the flags
            // reset, so the re-ordering does not touch quantities or remembered codes.
            if (bSortChanged && iVisibleIndex > 0)
            {
                bSortChanged = false;
                iVisibleIndex = -1;
                return;
            }

            // A negative controller row is the grid's select-all or unselect-all action (see the
            // comment above), unless DataSelect is running.
            if (e.ControllerRow < 0 && !m_bBtnSelectYn)
            {
                //모두선택 전체 선택
                DataTable dt = (System.Data.DataTable)dataGrid1.ItemsSource;

                if (dt == null)
                    return;

                int cnt = dt.Rows.Count;

                if (m_bAllSelected == true)
                {
                    //모두 선택
                    if (m_bAllSelected_Real == true)
                    {
                        if (!dt.Columns.Contains("qty"))
                            return;

                        //짜른 Row가 하나도 없을 때만
                        for (int i = 0; i < cnt; i++)
                        {
                            // Each table index is mapped to its row handle, so the view order
                            // does not matter.
                            DataRowView drv = dataGrid1.GetRow(dataGrid1.GetRowHandleByListIndex(i)) as DataRowView;

                            DataRow dr = dt.Rows[i];
                            if (double.Parse(dr["qty"].ToString()) == 0 && m_parms.IsQtyDefaultZero == false)//수량이 없으면 수량을 강제로 1로 설정한다.
                                dr["qty"] = 1;

                            //다중효과에 기억함기능이 있는 경우 메모리에 가지고 있도록 하기
                            if (m_parms.IsRememberProd && m_SelectedItems != null)
                            {
                                int code = GMod.ConvertToInt(dr["code"].ToString());
                                if (!m_SelectedItems.ContainsKey(code) && drv != null)
                                {
                                    m_SelectedItems.Add(code, drv);
                                    lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                                }
                            }
                        }
                    }
                        //짜른 row들만 선택된 상태
                        else
                        {
                        //다중선택이 아닐경우 리턴
                        if (m_parms.IsAllowMultiSelect == false)
                            return;

                        // In block mode, a selection reduced to one row starts a new set, so the
                        // remembered picks are cleared before that row is added.
                        if (chkShowRectangle.IsChecked == true && m_parms.IsRememberProd && m_SelectedItems != null && dataGrid1.SelectedItems.Count == 1)
                        {
                            m_SelectedItems.Clear();

                            lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                        }
   
                        if (!dt.Columns.Contains("qty"))
                            return;

                        //짜른 row들만 선택된 상태
                        foreach (DataRowView drv in dataGrid1.SelectedItems)
                        {
                            DataRow dr = drv.Row;

                            if (double.Parse(dr["qty"].ToString()) == 0 && m_parms.IsQtyDefaultZero == false)//수량이 없으면 수량을 강제로 1로 설정한다.
                                dr["qty"] = 1;

                            //다중효과에 기억함기능이 있는 경우 메모리에 가지고 있도록 하기
                            if (m_parms.IsRememberProd && m_SelectedItems != null)
                            {
                                int code = GMod.ConvertToInt(dr["code"].ToString());
                                if (!m_SelectedItems.ContainsKey(code) && drv != null)
                                {
                                    m_SelectedItems.Add(code, drv);
                                    lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    //모두 해제
                    if (m_bAllSelected == false)
                    {
                        //모두 선택 해제
                        for (int i = 0; i < cnt; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (dt.Columns.Contains("qty"))
                                dr["qty"] = 0;

                            //다중효과에 기억함기능이 있는 경우 메모리가 가지고 있는 리스트에서 지우기
                            if (m_parms.IsRememberProd && m_SelectedItems != null && m_SelectedItems.ContainsKey(GMod.ConvertToInt(dr["code"].ToString())))
                            {
                                m_SelectedItems.Remove(GMod.ConvertToInt(dr["code"].ToString()));
                                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                            }
                        }
                    }
                }

            }
            else //행단위 선택
            {
                // A single row was added to or removed from the selection.
                DataTable dt = (DataTable)dataGrid1.ItemsSource;

                if (dt == null)
                    return;

                if (!dt.Columns.Contains("qty"))
                    return;

                if (e.Action == System.ComponentModel.CollectionChangeAction.Add)
                {
                    // 행 선택
                    DataRowView drv = dataGrid1.GetRow(e.ControllerRow) as DataRowView;
                    // qty is stored as a double, so a zero qty prints as "0" and is raised to 1 on
                    // selection.
                    if (drv.Row["qty"].ToString() == "0" && m_parms.IsQtyDefaultZero == false)
                        drv.Row["qty"] = 1;

                    //다중효과에 기억함기능이 있는 경우 메모리에 가지고 있도록 하기
                    if (m_parms.IsRememberProd && m_SelectedItems != null)
                    {
                        int code = GMod.ConvertToInt(drv.Row["code"].ToString());
                        if (!m_SelectedItems.ContainsKey(code) && rowView != null)
                        {
                            m_SelectedItems.Add(code, drv);
                            lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                        }
                    }
                }
                else if (e.Action == System.ComponentModel.CollectionChangeAction.Remove)
                {
                    // Skips the zeroing while the Enter handler moves a block selection to the
                    // next row.
                    if (m_bUnSelectRow)
                        return;

                    //행 선택해제
                    DataRowView drv = dataGrid1.GetRow(e.ControllerRow) as DataRowView;
                    // Unselecting always zeroes qty, the opposite of the default applied on
                    // selection.
                    drv.Row["qty"] = 0;



                    //다중효과에 기억함기능이 있는 경우 메모리가 가지고 있는 리스트에서 지우기
                    if (m_parms.IsRememberProd && m_SelectedItems != null)
                    {
                        int code = GMod.ConvertToInt(drv.Row["code"].ToString());
                        if (m_SelectedItems.ContainsKey(code) && drv != null)
                        {
                            m_SelectedItems.Remove(code);
                            lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                        }
                    }
                }
            }

            // The title shows the remembered count in remember mode and otherwise the grid's own
            // selection count.
            if (mTitle == null)
                mTitle = Title;

            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                Title = mTitle + " | " + string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
            }
            else
            {
                Title = mTitle + " | " + string.Format("(선택 자료수:{0})", dataGrid1.SelectedItems.Count.ToString());
            }
        }

        private void dataGrid1_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            // Keeps the select-all flags current: none selected, some selected, or as many
            // selected as m_dtTable has rows.
            int cnt = int.Parse(e.Source.SelectedItems.Count.ToString());
            if (cnt == 0) 
            { 
                m_bAllSelected = false; 
                m_bAllSelected_Real = false; 
            }
            else
            {
                m_bAllSelected = true;
                if (cnt == m_helper.m_dtTable.Rows.Count)
                {
                    m_bAllSelected_Real = true;
                }
                else
                {
                    m_bAllSelected_Real = false;
                }
            }

            // Any selection change in multi-select mode clears the post-sort skip state.
            if (m_parms.IsAllowMultiSelect == true)
            {
                iVisibleIndex = 0;
                bSortChanged = false;
            }
        }

        private void chkTradeOnly_Click(object sender, RoutedEventArgs e)
        {
            // Saved before querying, because dataGrid1_CustomRowFilter reads the saved value.
            m_cfgForm.SetValue("chkTradeOnly", chkTradeOnly.IsChecked.ToString());
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

        }

        private void dataview_ShownEditor(object sender, DevExpress.Xpf.Grid.EditorEventArgs e)
        {
            // After Left or Right the editor keeps its caret; otherwise the whole cell text is
            // selected.
            if (bShowEditorFirst)
            {
                bShowEditorFirst = false;
                return;
            }
                
            // The select-all is queued on the dispatcher so it runs after the editor has been
            // shown.
            this.Dispatcher.BeginInvoke(new Action(() => { e.Editor.SelectAll(); }));
        }

        #endregion

        #region <Start> 트리 설정
        private void RefreshTree()
        {
            // Rebuilds the tree from scratch. The "전체분류" node becomes index 0 of _dataList, and
            // categories without a parent hang under it.
            _currentId = 0;
            _dataRoot = new TreeDataObject(0, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");

            // 기본 root 만들기
            _dataList = new ObservableCollection<TreeDataObject>();

            TreeDataObject node = new TreeDataObject(_currentId, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");
            _dataRoot.Children.Add(node);
            _dataList.Add(node);
            _currentId++;




            trvProt.ItemsSource = _dataRoot.Children;
            CreateAndAddNode();
        }
        private void CreateAndAddNode()
        {
            string sSql = string.Empty;

            // 분류리스트
            sSql = "select b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,";
            sSql += " b.name, ";
            sSql += " b.lv as lv  from ";
            sSql += " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( ";
            sSql += " SELECT a.code, a.code2 FROM  ";
            sSql += " (SELECT code, code2 ";
            sSql += " FROM product_category ";
            sSql += " where ";
            sSql += " lv <> 2 ";
            sSql += " union all  ";
            sSql += " SELECT a.code, a.code2 ";
            sSql += " FROM product_category as a ";
            sSql += " where ";
            sSql += " a.lv = 2) AS a ";
            sSql += " order by a.code2 ASC ";
            sSql += " ) AS PC, (SELECT @RN:=0) AS R ) a  ";
            sSql += " right join (";
            sSql += " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sSql += " FROM product_category b where ";
            sSql += " b.lv <> 2 ";
            sSql += " UNION ALL ";
            sSql += " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sSql += " FROM product_category as b  ";
            sSql += " where b.lv = 2";
            sSql += " ) as b on a.code = b.parent_code ";
            sSql += " order by b.code2 asc ";


            // Both parts of the union select the same rows; rows come back in code2 order, the
            // order in which they are numbered.
            DataTable dt = GVar.Db.GetDataTable(sSql, true, false);

            // The product list used for the level-2 counts follows the grid's visibility rules:
            // login office, no placeholder, not hidden, and not hidden in the office when that
            // option is on.
            sSql = " SELECT p.code, p.prod_cate_code FROM product_m AS p INNER JOIN product_d AS d";
            sSql += " ON p.code = d.pcode ";
            sSql += " WHERE p.code <> 1 ";
            sSql += " AND d.ocode = " + GVar.LoginUser.OfficeCode.ToString() ;
            sSql += string.Format(" AND p.hidden = {0}", 0);
            if (m_bOfficeProdView == true)
            {
                sSql += " AND d.hidden = 0";
            }

            DataTable dtCount = GVar.Db.GetDataTable(sSql, true, false);

            if (dt != null)
            {
                int iKey = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    iKey = 0;
                    DataRow dr = dt.Rows[i];
                    // Only level-2 categories show a count, for example "Bolts[12]"; FindItem
                    // builds the same form so that names can be matched.
                    if(GMod.ConvertToInt(dr["lv"].ToString()) == 2 && dtCount != null && dtCount.Rows.Count > 0)
                    {
                        string count = dtCount.Compute("COUNT(code)", " prod_cate_code = " + dr["code"].ToString()).ToString();
                        dr["name"] = dr["name"].ToString() + "[" + count + "]";
                    }

                    iKey = int.Parse(dr["parent_code"].ToString());
                    TreeDataObject node = new TreeDataObject(int.Parse(dr["code"].ToString()), dr["name"].ToString(), int.Parse(dr["lv"].ToString()), iKey, dr["code2"].ToString(),System.Windows.Visibility.Collapsed, false, "");



                    // Looking up the parent by index requires every parent to precede its children
                    // in code2 order; a parent added later would make this index out of range.
                    _dataList[iKey].Children.Add(node);

                    _dataList.Add(node);
                }
            }
        }

        /// <summary>
        /// 위치 가져오기
        /// </summary>
        private int GetParentNum(int _iKey, DataTable _dtTable)
        {
            // Returns the 1-based position of the row whose code equals _iKey, following the same
            // numbering as CreateAndAddNode; a code found in the fourth row gives 4. Zero or an
            // unknown code gives 0.
            int iRetVal = 0;
            if (_iKey != 0)
            {
                for (int i = 0; i < _dtTable.Rows.Count; i++)
                {
                    if (int.Parse(_dtTable.Rows[i]["code"].ToString()) == _iKey)
                    {
                        iRetVal = i + 1;
                        break;
                    }
                }
            }
            return iRetVal;
        }

        private void ExpandSubContainers(ItemsControl parentContainer)
        {
            int _lv;
            
            // cmbViewTree index 0 expands every level. Another index n expands only nodes whose
            // level is below n, so index 2 opens levels 0 and 1.
            int iViewTree = cmbViewTree.SelectedIndex;
            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                _lv = (item as TreeDataObject).lv;

                if ((currentContainer != null) && (currentContainer.Items.Count > 0))
                {
                    if (iViewTree == 0)
                    {
                        currentContainer.IsExpanded = true;
                    }
                    else if(_lv < iViewTree)
                    {
                        currentContainer.IsExpanded = true;

                        // Child containers may not exist yet; the handler waits for generation to
                        // finish, recurses, and then unsubscribes itself.
                        if (currentContainer.ItemContainerGenerator.Status
                                != GeneratorStatus.ContainersGenerated)
                        {
                            EventHandler eh = null;
                            eh = delegate
                            {
                                if (currentContainer.ItemContainerGenerator.Status
                                    == GeneratorStatus.ContainersGenerated)
                                {
                                    ExpandSubContainers(currentContainer);
                                    currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                }
                            };
                            currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        }
                        else
                            ExpandSubContainers(currentContainer);
                    }
                }
            }
        }
        private void NotExpandSubContainers(ItemsControl parentContainer)
        {
            // Collapses every realized node, recursing into children after they are generated.
            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if ((currentContainer != null) && (currentContainer.Items.Count > 0))
                {
                    currentContainer.IsExpanded = false;

                    if (currentContainer.ItemContainerGenerator.Status
                            != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status
                                == GeneratorStatus.ContainersGenerated)
                            {
                                NotExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                        NotExpandSubContainers(currentContainer);
                }
            }
        }

        private void SearchExpandSubContainers(ItemsControl parentContainer)
        {
            // Expands every node so that FindAll can reach the containers of deep categories.
            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if ((currentContainer != null) && (currentContainer.Items.Count > 0))
                {
                    currentContainer.IsExpanded = true;

                    if (currentContainer.ItemContainerGenerator.Status
                            != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status
                                == GeneratorStatus.ContainersGenerated)
                            {
                                SearchExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                        SearchExpandSubContainers(currentContainer);
                }
            }
        }

        private void FindFocus_M(string CodeToFind)
        {
            // "-1" (no saved category) resets the tree to the expansion level chosen in
            // cmbViewTree.
            if (CodeToFind == "-1")
            {
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
            }
            else
            {
                // Tree codes are compared at nine characters, so a saved prefix "001002" becomes
                // "001002000".
                CodeToFind = CodeToFind.PadRight(9, '0');
                foreach (var item in trvProt.Items)
                {
                    TreeViewItem container = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                    if (container != null)
                            FindFocus_D(container, CodeToFind);
                }
            }
        }
        private void FindFocus_D(ItemsControl items, string CodeToFind)
        {
            // Searches the realized containers depth first. Each match is expanded, selected and
            // focused, so with several matches the last one visited stays selected.
            foreach (object item in items.Items)
            {
                //treeview내에 Item
                ItemsControl currentContainer = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (currentContainer != null)
                {
                    FindFocus_D(currentContainer, CodeToFind);
                }

                TreeViewItem treeItem = currentContainer as TreeViewItem;

                if (treeItem != null)
                {
                    //트리뷰 텍스트가 찾으려는 코드와 일치 하면..
                    if ((treeItem.Header as TreeDataObject).self_code == CodeToFind)
                    {
                        treeItem.IsExpanded = true;
                        treeItem.IsSelected = true;
                        treeItem.Focus();
                    }
                }
            }
        }
        #endregion

        #region 트리 검색 탭 관련
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            // Both expander events save the state and resize the tree column the same way.
            m_cfgForm.SetValue("expander1", (expander1.IsExpanded.ToString()));
            ExpanderTree();
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", (expander1.IsExpanded.ToString()));
            ExpanderTree();
        }

        private void ExpanderTree()
        {
            if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())))
            {
                // Open: the saved width, or 230 when none is saved, and the splitter works. The
                // tree is built the first time it has no items.
                cdf_Tree.Width = (GridLength) m_glc.ConvertFromString(m_cfgForm.GetValue("cdf_Tree", "230").ToString());
                gridSplitter1.IsEnabled = true;

                if (trvProt.Items.Count == 0)
                {
                    RefreshTree();
                    ExpandSubContainers(trvProt);
                }
            }
            else
            {
                // Closed: a fixed narrow width with the splitter disabled.
                cdf_Tree.Width = (GridLength) m_glc.ConvertFromString("8");
                gridSplitter1.IsEnabled = false;
            }

        }

        private void trvProt_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A tree selection caused by a combo must not trigger another query.
            if (m_NoSelComboYn)
                return;


            // A selection caused by the popup or by this handler consumes the flag and stops.
            if (m_NoSelTreeYn)
            {
                m_NoSelTreeYn = false;
                return;
            }


            TreeDataObject selectedNode = trvProt.SelectedItem as TreeDataObject;

            string sCodeToFind = selectedNode.self_code.ToString();
            int iLv = selectedNode.lv;
            m_NoSelTreeYn = true;
            // An empty code is the root node, which clears the category filter (-1).
            if (sCodeToFind == "")
            {
                cmbProduct.SelectedValue = -1;
            }
            else
            {
                // The node's nine-character code is cut to its level's prefix: 3 characters at
                // level 0, 6 at level 1, 9 at level 2. For example, a level-1 node "001002000"
                // gives "001002".
                switch (iLv)
                {
                    case 0:
                        sCodeToFind = sCodeToFind.Substring(0, 3);
                        break;
                    case 1:
                        sCodeToFind = sCodeToFind.Substring(0, 6);
                        break;
                    case 2:
                        sCodeToFind = sCodeToFind.Substring(0, 9);
                        break;
                }

                cmbProduct.SelectedValue = sCodeToFind;
            }

            if (cmbProduct.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbProduct", cmbProduct.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbProduct", m_cfgForm.GetValue("cmbProduct", "-1"));
            }

            // The query and refocus run only when the combo accepted the value.
            if (cmbProduct.SelectedValue != null)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                FindFocus_M(m_cfgForm.GetValue("cmbProduct", "-1").ToString());
            }


            m_NoSelTreeYn = false;
        }

        private void trvProt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the tree moves the focus to the grid.
            if (e.Key == Key.Return)
            {
                dataview.Focus();
            }
        }
        #endregion

        #region 정렬
        private void dataGrid1_EndSorting(object sender, RoutedEventArgs e)
        {
            // Both events arm the skip of one selection change after sorting in
            // dataGrid1_SelectionChanged.
            bSortChanged = true;
        }

        private void dataview_ColumnHeaderClick(object sender, DevExpress.Xpf.Grid.ColumnHeaderClickEventArgs e)
        {
            iVisibleIndex = e.Column.VisibleIndex;
            bSortChanged = true;
        }
        #endregion

        private void chkSelectedOnly_Click(object sender, RoutedEventArgs e)
        {
            // RefreshSheet keeps applying the text filters after its selected-only clause. They
            // are cleared for the query and restored afterwards, so that every remembered pick is
            // listed.
            if(chkSelectedOnly.IsChecked == true)
            {
                string defaultFindText = txtFind.Text;
                txtFind.Text = string.Empty;

                string defaultPname = txtPname.Text;
                txtPname.Text = string.Empty;

                string defaultPnorm = txtPnorm.Text;
                txtPnorm.Text = string.Empty;

                string defaultRemarks = txtRemarks.Text;
                txtRemarks.Text = string.Empty;

                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                txtFind.Text = defaultFindText;
                txtPname.Text = defaultPname;
                txtPnorm.Text = defaultPnorm;
                txtRemarks.Text = defaultRemarks;
            }
            else
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

        }

        private void dataview_GotFocus(object sender, RoutedEventArgs e)
        {
            // The first time the grid gets focus with rows loaded, it opens an editor if none is
            // active, so typing goes straight into the current cell.
            if(m_helper.m_dtTable != null && m_helper.m_dtTable.Rows.Count > 0 && !bGotFocusFirst)
            {
                if (dataGrid1.View.ActiveEditor == null)
                {
                    dataGrid1.View.ShowEditor();
                    bGotFocusFirst = true;
                }
            }
        }

        private void cmbOrderBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means the combo is being filled or restored.
            if (e.RemovedItems.Count == 0)
                return;
            //부품명병합 설정되어 있는 경우
            if (m_cfgForm.GetValue("부품명병합", "false") == true.ToString()
                && cmbOrderBy.SelectedIndex != 1)
            {
                // With name merging, only the name order (index 1) is allowed; other choices are
                // reverted to the saved order.
                ZalneVia.MsgBox.ShowInformation(this, "동일부품명으로 통합보기 설정시\n부품정렬순서는 부품순으로 나타납니다.\n동일부품명으로 통합보기 설정을 해재바랍니다.", GMod.GetApplicationProductName());
                // The handler is detached while the index is restored, so the revert does not
                // re-enter it.
                cmbOrderBy.SelectionChanged -= cmbOrderBy_SelectionChanged;
                cmbOrderBy.SelectedIndex = int.Parse(m_cfgForm.GetValue("정렬기준", "0"));
                cmbOrderBy.SelectionChanged += cmbOrderBy_SelectionChanged;
                return;
            }
            // The sort choice is saved and the grid requeried.
            m_cfgForm.SetValue("정렬기준", cmbOrderBy.SelectedIndex.ToString());
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Enter in any of the three text filters runs the query, like the find box.
        /// </summary>
        private void txtPname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        private void txtPnorm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        private void txtRemarks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The merge setting is captured before the dialog so that a change can be detected
            // afterwards.
            bool bIsNameMergeYn = bool.Parse(m_cfgForm.GetValue("부품명병합", "false"));
            ProductFindOptionWindow wndOption = new ProductFindOptionWindow(m_cfgForm,m_cfgForm_Parent);
            wndOption.Owner = this;

            if (wndOption.ShowDialog() == true)
            {
                searchLimitBox.Setting(m_cfgForm);//검색행제한 함수

                // A changed merge setting forces the name order where needed and requeries so the
                // grouping follows; an unchanged one only enforces the order.
                if (bIsNameMergeYn != bool.Parse(m_cfgForm.GetValue("부품명병합", "false")))
                {
                    if(m_cfgForm.GetValue("부품명병합", "false") == true.ToString() && cmbOrderBy.SelectedIndex != 1)
                    {
                        cmbOrderBy.SelectedIndex = 1;
                    }

                    btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
                else
                {
                    if(m_cfgForm.GetValue("부품명병합", "false") == true.ToString() && cmbOrderBy.SelectedIndex != 1)
					{
                        cmbOrderBy.SelectedIndex = 1;
                    }
                }

                //재고0개제외
                if (m_cfgForm_Parent != null)
                {
                    string defaultValue = m_cfgForm.GetValue("재고0제외", false.ToString());

                    if (m_cfgForm_Parent.GetValue("재고0제외", defaultValue) == false.ToString())
                    {
                        chkViewZero.IsChecked = false;
                    }
                    else
                    {
                        chkViewZero.IsChecked = true;
                    }
                }
                else
                {
                    if (m_cfgForm.GetValue("재고0제외", false.ToString()) == false.ToString())
                    {
                        chkViewZero.IsChecked = false;
                    }
                    else
                    {
                        chkViewZero.IsChecked = true;
                    }
                }

                // The selection order may have changed in the dialog, and DataSelect reads it from
                // this field.
                m_iSelectSort = int.Parse(m_cfgForm.GetValue("부품등록순서", "0"));
            }
        }


        #region 부품 복사
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // bRowYn says whether the source row comes from the focused row or from the single
            // selected item.
            bool bRowYn = true;
            int _rowHandle = dataview.FocusedRowHandle;

            string code = GetRowKey(_rowHandle);

            // Without a focused row, exactly one selected row is used; with zero or several,
            // nothing is copied.
            if (code == null 
                && dataGrid1.SelectedItems.Count == 1)
            {
                bRowYn = false;
                foreach(var obj in dataGrid1.SelectedItems)
                {
                    code = (obj as DataRowView).Row["code"].ToString();
                }
            }

            if (code == null)
            {
                MessageBox.Show("복사할 자료를 먼저 선택해주세요.");
                return;
            }

            DataRow dr;
            if (bRowYn)
                dr = m_helper.m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(dataview.FocusedRowHandle)];
            else
                dr = m_helper.m_dtTable.Rows.Find(code);

            //여기서 부품 복사 윈도우를 연다
            ProductSaveWindow displayModalessWindow = new ProductSaveWindow(SaveMode.COPY);
            // The copy editor reports saves through SaveWindowHandler instead of a dialog result.
            displayModalessWindow.Owner = this.Owner;
            displayModalessWindow.Code = code;
            displayModalessWindow.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            displayModalessWindow.ShowDialog();
        }

        private string GetRowKey(int _rowHandle)
        {
            // Negative handles (no row, or a group row) yield no key.
            if(_rowHandle < 0)
            {
                return null;
            }

            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// 저장, 수정, 복사 전역핸들
        /// </summary>
        /// <param name="_code">부품코드</param>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Reloads the saved product's row and the rows of the products stored in its boru_code
            // and box_code fields, adding them if they are not listed yet.
            RefreshSheetRow(_code, _saveMode);

            string sqlSelect;

            sqlSelect = @"select boru_code from product_m where code = " + _code;
            string boruCode = GVar.Db.ExecuteScalar(sqlSelect, false);

            if(boruCode != string.Empty && boruCode != null)
            {
                RefreshSheetRow(boruCode, SaveMode.ADDNEW);
            }

            sqlSelect = @"select box_code from product_m where code = " +_code;
            string boxCode = GVar.Db.ExecuteScalar(sqlSelect, false);

            if(boxCode != string.Empty && boxCode != null)
            {
                RefreshSheetRow(boxCode, SaveMode.ADDNEW);
            }
        }

        #endregion

        private void chkFixColumn_Click(object sender, RoutedEventArgs e)
        {
            // The choice is saved and applied at once.
            m_cfgForm.SetValue("chkFixColumn", chkFixColumn.IsChecked.ToString());

            if (chkFixColumn.IsChecked == true)
            {
                SetFixColumn(true);
            }
            else
            {
                SetFixColumn(false);
            }
        }

        private void SetFixColumn(bool _bFixYn)
        {
            // Pins the identifying columns (codes, qty, category, name, norm) to the left so they
            // stay visible while scrolling sideways.
            if (_bFixYn == true)
            {
                dataGrid1.Columns.GetColumnByFieldName("code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("code1").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("qty").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("code2").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("prod_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("norm").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;

            }
            else
            {
                dataGrid1.Columns.GetColumnByFieldName("norm").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("prod_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("code2").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("qty").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("code1").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
            }
        }

        private void dataGridSum_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            try
            {
                // Filters the main grid to rows with the chosen name; the "*** 전체 ***" entry
                // restores the full table.
                DataRowView selectRow = e.NewItem as DataRowView;
                if (selectRow == null)
                    return;
                string selectedDate = selectRow.Row["name"].ToString();
                if (m_helper.m_dtTable != null && m_helper.m_dtTable.Rows.Count > 0)
                {
                    if (selectedDate == "*** 전체 ***")
                    {
                        dataGrid1.ItemsSource = m_helper.m_dtTable;
                    }
                    else
                    {
                        // The selected name is quoted inside a Select expression.
                        DataRow[] list = m_helper.m_dtTable.Select(" name = '" + selectedDate + "'");

                        if (list.Length > 0)
                        {
                            // The filtered grid shows copied rows, so edits there do not reach
                            // m_dtTable.
                            DataTable copiedPartlistTable = list.CopyToDataTable();
                            dataGrid1.ItemsSource = copiedPartlistTable;
                        }

                    }
                }

            }
            catch
            {
            }
        }

        #region 트리검색 관련
        private void txtNameSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the tree search box looks up matching categories.
            if (e.Key == Key.Return)
            {
                FindItem();
            }
        }

        private void FindItem()
        {
            string sSql = string.Empty;
                        
            // Level-2 names get the same "[count]" suffix, counted with the same filters as
            // CreateAndAddNode, so they equal the tree headers.
            sSql =  " select case when a.lv = 2 then concat(a.name ,'['," +
                    "(";

            sSql += " select count(*) as cnt from product_m as p ";
            sSql += " INNER JOIN product_d AS d ON p.code = d.pcode AND ";
            sSql += " d.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sSql += " AND p.code <> 1  ";
            sSql += " AND p.hidden = 0";
            if (m_bOfficeProdView == true)
            {
                sSql += " AND d.hidden = 0";
            }

            sSql += " where p.prod_cate_code = a.code " ;
            sSql += " ),']') else a.name end AS name, a.name as name_real ";
            sSql += " from product_category a";

            //텍스트박스에 입력된 문자열 추가
            sSql += " WHERE a.name like '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";

            //코드순으로 정렬
            sSql += " order by a.code2 asc";
            
            DataTable dt = GVar.Db.GetDataTable(sSql, true, false);
            // The array starts with one empty slot per category found.
            m_ProductCategory = new string[dt.Rows.Count];

            // Every node is expanded first, because FindAll can only reach realized containers.
            SearchExpandSubContainers(trvProt);

            // The loop stops after the first row, so only the first matching category in code2
            // order is selected.
            for (int i = 0; i < dt.Rows.Count; i++)
			{
                DataRow dr = dt.Rows[i];

                foreach (var item in trvProt.Items)
                {
                    TreeViewItem container = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                    if (container != null)
                    {
                        FindAll(container, dr["name"].ToString());
                    }
                }
                m_ProductCategory[i] = dr["name"].ToString();
                break;
            }
        }

        private void FindAll(ItemsControl items, string textToFind)
        {
            // A node whose header name equals textToFind is selected and focused, unless that name
            // is already recorded in m_ProductCategory.
            bool canSelect = true;

            foreach (object item in items.Items)
            {
                //treeview내에 Item
                ItemsControl currentContainer = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (currentContainer != null)
                {
                    FindAll(currentContainer, textToFind);
                }


                TreeViewItem treeItem = currentContainer as TreeViewItem;

                if (treeItem != null)
                {
                    dynamic header = treeItem.Header;

                    //트리뷰 텍스트가 찾으려는 이름과 일치 하면..
                    if (header.name == textToFind)
                    {
                        foreach (string strSearch_ProductCategory in m_ProductCategory)
                        {
                            if(header.name == strSearch_ProductCategory)
                            {
                                canSelect = false;
                            }
                        }

                        if (canSelect)
                        {
                            treeItem.IsSelected = true;
                            treeItem.Focus();
                        }
                    }
                }
            }
        }
        #endregion

        private void cmbViewTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the initial fill and an empty combo.
            if (e.RemovedItems.Count == 0 || cmbViewTree.Items.Count == 0)
                return;

            if (cmbViewTree.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbViewTree", cmbViewTree.SelectedIndex.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbViewTree", m_cfgForm.GetValue("cmbViewTree", "0"));
            }

            // Re-expansion waits until the first query has run.
            if(Search_type)
			{
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
            }
        }

        private void chkShowRectangle_Click(object sender, RoutedEventArgs e)
        {
            // The mode is saved and applied immediately, with the same mapping as Window_Loaded.
            m_cfgForm.SetValue("chkShowRectangle", (chkShowRectangle.IsChecked.ToString()));

            if (chkShowRectangle.IsChecked == true)
            {
                dataGrid1.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.Row;
                dataview.RetainSelectionOnClickOutsideCheckBoxSelector = false;
            }
            else
            {
                dataGrid1.SelectionMode = DevExpress.Xpf.Grid.MultiSelectMode.MultipleRow;
                dataview.RetainSelectionOnClickOutsideCheckBoxSelector = true;
            }
        }

        #region 하단 재고 정보 출력
        /// <summary>
        /// 부품그리드 재고 정보 표시
        /// </summary>
        private void CalculateStockQtyToBox(string _code = "")
        {
            // Fills jqty and then, with the zero-stock exclusion on, removes every row whose jqty
            // is 0. Rows for products without stock management keep the default 0, so they are
            // removed too.
            if (m_helper.m_dtTable == null)
                return;

            // Only tables prepared by RefreshSheet, which adds jqty, are processed.
            if (!m_helper.m_dtTable.Columns.Contains("jqty")) return;

            RefreshSheetStock(_code);

            bool bIsNoStockZero = false;
            // Same precedence as Window_Loaded: the parent config wins, with the window's setting
            // as its default.
            if (m_cfgForm_Parent != null)
            {
                string defaultValue = m_cfgForm.GetValue("재고0제외", false.ToString());
                bIsNoStockZero = bool.Parse(m_cfgForm_Parent.GetValue("재고0제외", defaultValue));
            }
            else
            {
                bIsNoStockZero = bool.Parse(m_cfgForm.GetValue("재고0제외", false.ToString()));
            }

            if (bIsNoStockZero)
            {

                // Rows are collected first and removed afterwards, so that removing them does not
                // disturb the selection.
                DataRow[] stockZero = m_helper.m_dtTable.Select("jqty = 0");

                foreach (DataRow dr in stockZero)
                {
                    m_helper.m_dtTable.Rows.Remove(dr);
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows the usage notes for block selection.
        /// </summary>
        private void btnShowRectangleHelp_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation("--블록지정기능--\n\n1. 좌측 순번이 나오는 필드에 마우스 드래그를\n   하면 부품을 다중선택 할 수 있습니다.\n\n2. Ctrl버튼 누른 채로는 마우스 드래그가 지원하지 않습니다. \n   Ctrl버튼 + 선택은 기존선택값을 유지하고\n   추가로 선택을 할수 있는 기능입니다.\n\n3. Shift버튼 누른 채로는 마우스 드래그가 지원하지 않습니다. \n   Shift버튼 + 선택시 범위선택이 가능합니다. ", "블록지정안내");
        }

        private void cmbMaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With m_SearchMakerYn off, maker changes do not query.
            if (!m_SearchMakerYn)
                return;

            if (e.RemovedItems.Count == 0 | cmbMaker.Items.Count == 0)
                return;

            // The maker choice is saved and the grid requeried.
            if (cmbMaker.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbMaker", cmbMaker.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbMaker", m_cfgForm.GetValue("cmbMaker", "-1"));
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

        }

        private void visibleSetOfOfflineMode()
        {
            // Hides the buttons that change product data.
            btnAdd.Visibility = Visibility.Collapsed;
            btnCopy.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
            btnMaker_S.Visibility = Visibility.Collapsed;
        }
        private void btnMaker_S_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // When maximized, MaxHeight is capped at the work-area height taken in the
            // constructor.
            if (this.WindowState == WindowState.Maximized)
            {
                this.MaxHeight = m_dMaxHeight;
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The screens are treated as laid side by side from x = 0 in array order. With two
            // screens 1920 wide and a window whose center is at 2900, the running total reaches
            // 3840 on the second screen, so its height is used.
            int iValue = 0;
            foreach(System.Windows.Forms.Screen screen in screens)
            {
                iValue += screen.WorkingArea.Width;

                if(iValue >= this.Left + (this.Width / 2))
                {
                    this.MaxHeight = screen.WorkingArea.Height;
                    break;
                }
            }
        }

        #region 재고정보 관련
        /// <summary>
        /// 창고별 재고 헤더 초기화
        /// </summary>
        private void InitStoreHouses()
        {
            string sSql = string.Empty;

            sSql = "";
            // Storehouses linked to the office, in code order; the storehouse columns follow this
            // order.
            sSql = "SELECT b.code, b.name";
            sSql += " FROM office_x_storehouse AS a";
            sSql += " INNER JOIN storehouses AS b ON a.scode = b.code";
            sSql += " WHERE";
            sSql += " a.ocode = " + m_iOcode.ToString();
            sSql += " ORDER BY b.code";
            m_dtStoreHouses = GVar.Db.GetDataTable(sSql, true, false);



        }

        /// <summary>
        /// 창고별 재고 헤더 리프레쉬
        /// </summary>
        private void RefreshStoreHouses()
        {
            // The old storehouse columns are removed, and new ones get consecutive visible indexes
            // starting from the column count taken before that removal.
            int storeCount = (dataGrid1.Columns.Count - 1);

            //창고별 재고 헤더 초기화
            DeleteStoreHouses();

            if (m_dtStoreHouses == null)
            {
                InitStoreHouses();

                if (m_dtStoreHouses == null)
                {
                    return;
                }
            }

            int z = 0;
            for (int i = 1; i <= m_dtStoreHouses.Rows.Count; i++)
            {
                DataRow dr;
                dr = m_dtStoreHouses.Rows[z];

                DevExpress.Xpf.Grid.GridColumn _colForZag2 = new DevExpress.Xpf.Grid.GridColumn();
                _colForZag2.Header = dr["name"]?.ToString() + " 재고";
                _colForZag2.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
                _colForZag2.FieldName =  "addstore_" + dr["code"].ToString();
                _colForZag2.Name = "addstore_" + dr["code"].ToString();

                _colForZag2.VisibleIndex = storeCount++;
                _colForZag2.Visible = true;

                dataGrid1.Columns.Add(_colForZag2);

                dataGrid1.SetColumnTypeNumber(_colForZag2.Name, GVar.ConfigDB.OptQtyDecNum, true);

                z++;
            }
        }


        /// <summary>
        /// 창고별 재고 헤더 초기화
        /// </summary>
        private void DeleteStoreHouses()
        {
            // Names are collected first and removed in a second pass, so removal does not shift
            // the indexes being scanned.
            string[] strDataArray = new string[dataGrid1.Columns.Count];

            for (int i = 0; i <= dataGrid1.Columns.Count - 1; i++)
            {
                strDataArray[i] = string.Empty;
                // "addstore_" is nine characters long, so the length test requires a code after
                // it, as in "addstore_3".
                if (dataGrid1.Columns[i].FieldName.ToString().Length > 9
                    && dataGrid1.Columns[i].FieldName.ToString().Substring(0, 9) == "addstore_")
                {
                    strDataArray[i] = dataGrid1.Columns[i].FieldName.ToString();
                }
            }

            for (int i = 0; i < strDataArray.Length; i++)
            {
                if (strDataArray[i] != string.Empty)
                    dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName(strDataArray[i]));
            }
        }

        /// <summary>
        /// 창고별재고 값 입력
        /// </summary>
        private void InDataStore()
        {

            string sSqlSel = string.Empty;
            string sFldWhr = string.Empty;
            DataTable dtCountTable = null;


            //창고별재고
            if (!GVar.ConfigDB.OptUseStockShare)//창고별 재고
            {
                sSqlSel = "SELECT a.pcode, a.ocode, a.scode, a.qty FROM stock_current AS a";
                sSqlSel += " WHERE a.ocode = " + m_iOcode.ToString();
            }
            else//재고공유
            {
                sSqlSel = "SELECT a.pcode, a.scode, SUM(a.qty) AS qty FROM stock_current AS a";
                sSqlSel += " GROUP BY a.pcode, a.scode";
            }

            dtCountTable = GVar.Db.GetDataTable(sSqlSel, true, false);
            if (dtCountTable != null && dtCountTable.Rows.Count > 0)
            {

                for (int i = 0; i < m_helper.m_dtTable.Rows.Count; i++)
                {
                    DataRow dr = m_helper.m_dtTable.Rows[i];
                    // Only stock-managed products get storehouse figures; the others keep the
                    // column default of 0.
                    if ((bool)dr["stock_mng_yn"])
                    {
                        for (int z = 0; z < m_dtStoreHouses.Rows.Count; z++)
                        {
                            sFldWhr = string.Empty;
                            // The filter repeats the office condition only when stock is not
                            // shared, matching the query above.
                            if (!GVar.ConfigDB.OptUseStockShare)
                            {
                                sFldWhr += " ocode = " + m_iOcode.ToString();
                            }
                            else
                            {
                                sFldWhr += " 1=1 ";
                            }
                            sFldWhr += " AND scode = " + m_dtStoreHouses.Rows[z]["code"].ToString();
                            sFldWhr += " AND pcode = " + dr["pcode"].ToString();
                            DataRow[] findRows = dtCountTable.Select(sFldWhr);
                            // A value is written only when exactly one stock row matches.
                            if (findRows.Length == 1)
                                dr["addstore_" + m_dtStoreHouses.Rows[z]["code"].ToString()] = double.Parse(findRows[0]["qty"].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 창고별재고  Fild 추가
        /// </summary>
        private void RefreshStoreHouses_DtTable()
        {
            // Adds one double column per storehouse, default 0, named "addstore_" plus the
            // storehouse code to match the grid columns.
            if (m_dtStoreHouses == null)
            {
                InitStoreHouses();

                if (m_dtStoreHouses == null)
                {
                    return;
                }
            }


            int z = 0;


            for (int i = 1; i <= m_dtStoreHouses.Rows.Count; i++)
            {
                DataRow dr;
                dr = m_dtStoreHouses.Rows[z];

                // Without a result table there is nothing to extend.
                if (m_helper.m_dtTable != null  )
                {
                    DataColumn autoIncrColumn = new DataColumn("addstore_" + dr["code"].ToString(), typeof(double));
                    autoIncrColumn.DefaultValue = 0;
                    m_helper.m_dtTable.Columns.Add(autoIncrColumn);    //로우 추가
                }
                z++;
            }
        }

        private void chkViewZero_Click(object sender, RoutedEventArgs e)
        {
            // The setting goes to the parent config when there is one, so the caller's own screen
            // keeps its choice.
            if(m_cfgForm_Parent !=null)
            {
                m_cfgForm_Parent.SetValue("재고0제외", (chkViewZero.IsChecked.ToString()));
            }
            else
            {
                m_cfgForm.SetValue("재고0제외", (chkViewZero.IsChecked.ToString()));
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }
        #endregion

        #region 레이아웃 관련
        /// <summary>
        /// 레이아웃 변경 함수
        /// </summary>
        private void ChangeLayoutGrid()
        {
            string sSql = string.Empty;
            string sMenuName = string.Empty;
            string sLayoutMenuName = string.Empty;

            // The layout is applied only when the user has saved grid rows under this window's
            // config id.
            sMenuName = m_cfgForm.GetID().ToString();


            sSql = "";
            sSql = "SELECT COUNT(*) as cnt FROM user_grid_config AS a";
            sSql += " WHERE";

            sSql += " a.menu_name = '" + sMenuName + "'";
            sSql += " AND a.user_code = " + GVar.LoginUser.UserCode.ToString();

            sLayoutMenuName = GVar.Db.ExecuteScalar(sSql, false);
            if (sLayoutMenuName != "" && double.Parse(sLayoutMenuName) > 0)
            {
                dataGrid1.ChangeLayout(m_cfgGrid);
            }
        }
        #endregion

        /// <summary>
        /// Removes the grid columns whose field names start with "addMutil_", using the same
        /// two-pass scan as DeleteStoreHouses.
        /// </summary>
        private void DeleteMutilPrice()
        {
            //다중단가 컬럼 제거
            string[] strDataArray = new string[dataGrid1.Columns.Count];

            for (int i = 0; i <= dataGrid1.Columns.Count - 1; i++)
            {
                strDataArray[i] = string.Empty;
                if (dataGrid1.Columns[i].FieldName.ToString().Length > 9 
                    && dataGrid1.Columns[i].FieldName.ToString().Substring(0, 9) == "addMutil_")
                {
                    strDataArray[i] = dataGrid1.Columns[i].FieldName.ToString();
                }
            }

            for (int i = 0; i < strDataArray.Length; i++)
            {
                if (strDataArray[i] != string.Empty)
                    dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName(strDataArray[i]));
            }
        }

        /// <summary>
        /// 창고별 재고 헤더 추가
        /// </summary>
        private void RefreshAddColCombin(bool bStroe)
        {
            #region 창고별 재고 헤더 초기화
            // Existing storehouse columns are removed before they are rebuilt, so repeated calls
            // do not duplicate them.
            if (m_bStoreHouses & bStroe)
            {
                DeleteStoreHouses();
            }
            #endregion
            if (m_bStoreHouses & bStroe)
            {
                if (m_dtStoreHouses == null)
                {
                    InitStoreHouses();
                }

                if (m_dtStoreHouses != null)
                {
                    int z = 0;
                    for (int i = 1; i <= m_dtStoreHouses.Rows.Count; i++)
                    {
                        DataRow dr;
                        dr = m_dtStoreHouses.Rows[z];

                        DevExpress.Xpf.Grid.GridColumn _colForZag2 = new DevExpress.Xpf.Grid.GridColumn();
                        _colForZag2.Header = dr["name"]?.ToString() + " 재고";
                        _colForZag2.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
                        _colForZag2.FieldName = "addstore_" + dr["code"].ToString();
                        _colForZag2.Name = "addstore_" + dr["code"].ToString();

                        _colForZag2.Visible = true;
                        _colForZag2.ShowInColumnChooser = true;

                        dataGrid1.Columns.Add(_colForZag2);
                        dataGrid1.SetColumnTypeNumber(_colForZag2.Name, GVar.ConfigDB.OptQtyDecNum, true);

                        z++;
                    }
                }
               
            }
        }

        /// <summary>
        /// Computes a derived price from a base row and a multi-price row. Rate type 0 uses the
        /// rate as the price, type 1 adds it to the base price, and type 2 takes it as a percentage
        /// of the base price. Types 1 and 2 are then rounded to the configured unit.
        /// </summary>
        private double DispRealMPriceInfo(DataRow _dtrow, DataRow _dtrow_multi)
        {
            double dNewPrice = 0;
            double dPrice = 0;
            double dRateSrc = 0;
            int iRateType;
            int iSrcPrice = 1;

            dRateSrc = double.Parse(_dtrow_multi["price"].ToString());
            iRateType = int.Parse(_dtrow_multi["price_type"].ToString());

            // The base price is selected by a sale setting in both and sale modes and by a buy
            // setting in buy mode.
            if (m_parms.BizMode == BizMode.BOTH)
            {
                iSrcPrice = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Sale", "0"));
            }
            else if (m_parms.BizMode == BizMode.SALE)
            {
                iSrcPrice = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Sale", "0"));
            }
            else if (m_parms.BizMode == BizMode.BUY)
            {
                iSrcPrice = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Buy", "0"));
            }

            //기준금액 선택
            switch (iSrcPrice)
            {
                // Setting 0 takes buyprice, 1 saleprice, 2 baseprice; any other value leaves the
                // base price at 0.
                case 0: dPrice = double.Parse(_dtrow["buyprice"].ToString()); break;
                case 1: dPrice = double.Parse(_dtrow["saleprice"].ToString()); break;
                case 2: dPrice = double.Parse(_dtrow["baseprice"].ToString()); break;
            }

            //타입에 따른 금액 계산
            if (iRateType == 0)
            {
                dNewPrice = dRateSrc;
            }
            else if (iRateType == 1)
            {
                dNewPrice = dPrice + dRateSrc;
            }
            else if (iRateType == 2)
            {
                // For example, base 12345 at rate 90 gives 11110.5, which rounds away from zero to
                // 11111 with zero price decimals.
                dNewPrice = Math.Round(dPrice * (dRateSrc / 100), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
            }

            int unitProccessYn;
            int unitDigit;
            int unitSetDigit = 0;
            int digit=0;
            if (int.TryParse(GVar.ConfigDB.GetValue("원단위처리", "0"), out unitProccessYn))
            {
                unitSetDigit = unitProccessYn;
            }
            if (int.TryParse(GVar.ConfigDB.GetValue("원단위자리수", "0"), out unitDigit))
            {
                digit = unitDigit;
            }
            //원단위 결과에 따른 단가처리
            if (iRateType != 0 && unitSetDigit != 0)
            {
                // The unit is 10 to the power (|digit| + 1), so digit 0 gives 10. 11111 then
                // becomes 11110 when rounded (1), 11120 with ceiling (2), and 11110 with floor
                // (3).
                var miner = Math.Pow(10, Math.Abs(digit) + 1);

                switch (unitSetDigit)
                {
                    case 1:
                        dNewPrice = Math.Round(dNewPrice / miner, MidpointRounding.AwayFromZero) * miner;
                        break;
                    case 2:
                        dNewPrice = Math.Ceiling(dNewPrice / miner) * miner;
                        break;
                    case 3:
                        dNewPrice = Math.Floor(dNewPrice / miner) * miner;
                        break;
                }
            }

            return dNewPrice;
        }

        /// <summary>
        /// Removes the grid columns whose field names start with "addCustP_", using the same
        /// two-pass scan.
        /// </summary>
        private void DeleteCustPrice()
        {
            //거래처단가 컬럼 제거
            string[] strDataArray = new string[dataGrid1.Columns.Count];

            for (int i = 0; i <= dataGrid1.Columns.Count - 1; i++)
            {
                strDataArray[i] = string.Empty;
                if (dataGrid1.Columns[i].FieldName.ToString().Length > 9
                    && dataGrid1.Columns[i].FieldName.ToString().Substring(0, 9) == "addCustP_")
                {
                    strDataArray[i] = dataGrid1.Columns[i].FieldName.ToString();
                }
            }

            for (int i = 0; i < strDataArray.Length; i++)
            {
                if (strDataArray[i] != string.Empty)
                    dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName(strDataArray[i]));
            }
        }

        private void btnMultyQtyChane_Click(object sender, RoutedEventArgs e)
        {
            // Sets one quantity on every selected row; with nothing selected the user gets a
            // message.
            if(dataGrid1.SelectedItems.Count < 1)
            {
                MessageBox.Show("부품을 선택해주시기 바랍니다.");
                return;
            }

            //선택한 로우의 수량
            int? selectQty = (int?)MjWpfForms.InputBox.ShowNumeric(this, "수량을 입력하세요", 1, "수량입력", 0);

            // A cancelled input returns null and changes nothing.
            if (selectQty == null) return;

            DataRowView[] selItem = null;
            if (dataGrid1.SelectedItems != null)
            {
                selItem = dataGrid1.SelectedItems.Cast<DataRowView>().ToArray();
            }

            if(selItem != null)
            {
                foreach (var item in selItem)
				{
                    // Each selected row receives the same entered quantity.
                    item.Row["qty"] = selectQty;
                }
            }
        }

        //세트부품 저장
        private bool DataAddSet()
        {
            return true;
        }

        private void RefreshSheetStock(string _code = "")
        {
            // Fills jqty from stock_current, for every listed product or only for _code when one
            // is given.
            if (m_helper.m_dtTable == null)
                return;

            string strSelect = string.Empty;
            // With shared stock, quantities are summed per product, either for Scode alone or,
            // with m_bAllScodeUse, over all storehouses.
            if (GVar.ConfigDB.OptUseStockShare)
            {
                if (!m_bAllScodeUse)
                {
                    strSelect = "SELECT a.pcode, a.scode, SUM(qty) AS qty";
                    strSelect += " FROM stock_current AS a";
                    strSelect += " WHERE";
                    strSelect += " a.scode = " + m_parms.Scode.ToString();

                    if (_code != "")
                        strSelect += " AND a.pcode = " + _code;

                    strSelect += " GROUP BY a.pcode, a.scode";
                }
                else
                {
                    strSelect = "SELECT a.pcode, SUM(qty) AS qty";
                    strSelect += " FROM stock_current AS a";

                    if (_code != "")
                        strSelect += " WHERE a.pcode = " + _code;

                    strSelect += " GROUP BY a.pcode ";
                }
            }
            else
            {
                // Without sharing, the office's row for Scode is read as stored, or, with
                // m_bAllScodeUse, the office's quantities are summed over all storehouses.
                if (!m_bAllScodeUse)
                {
                    strSelect = "SELECT a.pcode, a.ocode, a.scode, a.qty";
                    strSelect += " FROM stock_current AS a";
                    strSelect += " WHERE";
                    strSelect += " a.scode = " + m_parms.Scode.ToString();
                    strSelect += " AND a.ocode = " + m_iOcode.ToString();

                    if (_code != "")
                        strSelect += " AND a.pcode = " + _code;

                }
                else
                {
                    strSelect = "SELECT a.pcode, SUM(qty) AS qty";
                    strSelect += " FROM stock_current AS a";
                    strSelect += " WHERE";
                    strSelect += " a.ocode = " + m_iOcode.ToString();

                    if (_code != "")
                        strSelect += " AND a.pcode = " + _code;

                    strSelect += " GROUP BY a.pcode ";
                }
            }

            DataTable dtCountTable = GVar.Db.GetDataTable(strSelect, true, false);

            if (dtCountTable == null)
                return;

            try
            {
                // The stock rows are keyed by pcode so that each listed product is found by its
                // code.
                GVar.Db.CreateTablePrimaryKey(dtCountTable, "pcode");

                foreach (DataRow dr in m_helper.m_dtTable.Rows)
                {
                    // Only stock-managed products receive a figure; a product without stock rows
                    // keeps its previous jqty.
                    if ((bool)dr["stock_mng_yn"])
                    {
                        DataRow customFound = dtCountTable.Rows.Find(dr["code"]);
                        if (customFound != null)
                        {
                            dr["jqty"] = customFound["qty"];
                            // Accepting the row keeps the stock value from showing as a pending
                            // edit.
                            dr.AcceptChanges();
                        }
                    }
                }

                dtCountTable.Dispose();
            }
            catch
            {
                dtCountTable.Dispose();
            }
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid as displayed.
            GMod.ExportToExcel(dataGrid1);
        }

        private void GetStorehousesType()
        {
            // Chooses the storehouse for jqty from the product-management stock basis: 0 the
            // office's lowest-coded storehouse, 1 the login employee's storehouse, 2 the caller's
            // Scode or the user's storehouse.
            m_bAllScodeUse = false;
            int iWhType = int.Parse(GMod.GetUserConfig("ProductManageUC", 1).GetValue("기본창고기준", "0"));
            string strSelect = string.Empty;
            switch (iWhType)
            {
                case 0:
                    strSelect = "select ifnull(min(scode),'') as scode from office_x_storehouse where ocode = " + GVar.LoginUser.OfficeCode.ToString();
                    break;
                case 1:
                    strSelect = "select scode from employees where code = " + GVar.LoginUser.UserCode.ToString();
                    break;
                case 2:
                    // In basis 2 a caller's Scode is kept; it sums across storehouses only when
                    // stock is shared.
                    if(m_parms.Scode > 0)
                    {
                        if (GVar.ConfigDB.OptUseStockShare)
                        {
                            m_bAllScodeUse = true;
                        }
                        return;
                    }
                    else if (m_parms.Scode == 0)
                    {
                        // Without a caller's Scode, basis 2 uses the user's storehouse and sums
                        // across all storehouses.
                        m_parms.Scode = GVar.LoginUser.StoreHouseCode;
                        m_bAllScodeUse = true;
                    }
                    break;
            }
            // Bases 0 and 1 fill Scode only when the caller left it at 0; an empty scalar converts
            // through ConvertToInt.
            if (iWhType < 2 && m_parms.Scode == 0)
            {
                m_parms.Scode = GMod.ConvertToInt(GVar.Db.ExecuteScalar(strSelect, false));    
            }
        }

        private void btnTurn_Click(object sender, RoutedEventArgs e)
        {
            // Inverts the selection: the current handles are captured, all rows are selected, then
            // the captured ones are unselected. Each change passes through
            // dataGrid1_SelectionChanged, so quantities and remembered picks follow.
            int[] selectedHandles = dataGrid1.GetSelectedRowHandles();

            // 모든 항목 선택
            dataGrid1.SelectAll();

            //선택 해제
            for (int i = 0; i < selectedHandles.Length; i++)
            {
                // 선택해제
                dataGrid1.UnselectItem(selectedHandles[i]);
            }
        }

        /// <summary>
        /// Unselecting all goes through the select-all path of dataGrid1_SelectionChanged, which
        /// zeroes quantities.
        /// </summary>
        private void btnDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            //모든 항목 선택된 상태 해제
            dataGrid1.UnselectAll();
        }

        private void cmbProdCateGroup1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as cmbProduct_SelectionChanged: initial fills and tree-driven changes
            // are ignored, the value is saved, then the grid is queried and the tree refocused.
            if (e.RemovedItems.Count == 0 || cmbProdCateGroup1.Items.Count == 0)
                return;

            if (m_NoSelTreeYn)
                return;

            m_NoSelComboYn = true;
            if (cmbProdCateGroup1.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbProdCateGroup1", cmbProdCateGroup1.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbProdCateGroup1", m_cfgForm.GetValue("cmbProdCateGroup1", "-1"));
            }
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            FindFocus_M(m_cfgForm.GetValue("cmbProdCateGroup1", "-1").ToString());
            dataview.Focus();
            m_NoSelComboYn = false;
        }

        private void cmbProdCateGroup2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern for the second product group combo.
            if (e.RemovedItems.Count == 0 || cmbProdCateGroup2.Items.Count == 0)
                return;

            if (m_NoSelTreeYn)
                return;

            m_NoSelComboYn = true;

            if (cmbProdCateGroup2.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbProdCateGroup2", cmbProdCateGroup2.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbProdCateGroup2", m_cfgForm.GetValue("cmbProdCateGroup2", "-1"));
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

            FindFocus_M(m_cfgForm.GetValue("cmbProdCateGroup2", "-1").ToString());
            dataview.Focus();

            m_NoSelComboYn = false;
        }

        /// <summary>
        /// Adds a column unless one with that name exists, in which case the existing column is
        /// returned; a null table gives null. The default value is set only when one is given.
        /// </summary>
        static DataColumn AddColumn(DataTable dt, string name, Type type, object defaultValue = null)
        {
            if (dt == null)
            {
                return null;
            }
            if (dt.Columns.Contains(name))
            {
                return dt.Columns[name];
            }
            var column = new DataColumn(name, type);
            if (defaultValue != null)
            {
                column.DefaultValue = defaultValue;
            }
            dt.Columns.Add(column);
            return column;
        }
    }
}
