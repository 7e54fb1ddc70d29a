/*
 * Runs a stock-count screen. The user picks an office, storehouse, date and product filters, and
 * RefreshSheet builds SQL that lists stock-managed products together with any counted quantity
 * already saved in stock_check. It then joins in current stock and, optionally, the latest buy
 * prices, and computes savediff = act_qty - cur_qty for each row. Editing act_qty or remarks in
 * the grid writes straight to stock_check through SaveStockCheck. btnSaveDiff_Click turns non-zero
 * differences into stock_edit rows plus current-stock updates, and the delete methods undo both by
 * applying the negated quantity of matching stock_edit rows before deleting them. m_dtTable is the
 * shared grid source, and many filter handlers set the grid source to null so that a new query is
 * needed.
 */
using DevExpress.Xpf.Docking.Base;

namespace Fenvonix
{
    using Fenvonix.DbObject;
    using Fenvonix.Modules;
    using Fenvonix.Properties;
    using ZalneVia;
    using MjWpfControls;
    using MjWpfForms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Linq;
    using System.Windows.Controls.Primitives;

    [DesignTimeVisible(false)]
    public partial class StockCheckManageUC : MdiChildCommon
    {
        /// <summary>
        /// Table wrapper that SaveStockCheck uses to insert or update one stock_check row per
        /// product, office, storehouse and date.
        /// </summary>
        private StockCheckTable m_dbObject;
        /// <summary>
        /// Row source of the grid, rebuilt by each RefreshSheet and null before the first query.
        /// Handlers reach its rows through dataGrid1.GetListIndexByRowHandle, so its row order must
        /// match the grid's list order.
        /// </summary>
        private DataTable m_dtTable;

        /// <summary>
        /// Per-user form settings keyed by this class name. They hold the sort index, the group
        /// filters, the price type and the option flags read in InitControls and InitFormConfig.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;
        /// <summary>
        /// Per-user grid layout settings, looked up by the form config's ID. The constructor
        /// therefore has to create m_cfgForm first.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgGrid;

        private int m_countAll = 0;
        /// <summary>
        /// The three flags are static, so every open instance of this screen shares them, and the
        /// last one to load or change options sets them. m_bOfficeProdView adds "d.hidden = 0" to
        /// the main query.
        /// </summary>
        private static bool m_bOfficeProdView = false;
        /// <summary>
        /// When true, RefreshSheet runs the extra latest-buy-price query and joins price and
        /// tot_price, and InitSpread/InitFormConfig show those two columns.
        /// </summary>
        private static bool m_bBuyPriceView = false;
        /// <summary>
        /// Chooses the rows btnSaveDiff_Click processes: true walks every row by index, false only
        /// dataGrid1.SelectedItems.
        /// </summary>
        private static bool m_bSaveDiffAll = false;

        /// <summary>
        /// Saves and restores combo box indexes (here the sort combo) inside m_cfgForm.
        /// </summary>
        private BaseClasses.OptionWindowHelper m_helper;

        /// <summary>
        /// The order matters: the form config must exist before the grid config (built from its ID)
        /// and before the helper that writes into it.
        /// </summary>
        public StockCheckManageUC()
        {
            this.InitializeComponent();
            m_dbObject = new StockCheckTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_helper = new BaseClasses.OptionWindowHelper(m_cfgForm);
        }

        /// <summary>
        /// If InitControls reports failure the window is closed. The product find box is set to
        /// multi-select, which is what fills ResultMutiCode for RefreshSheet; fbProduct_GotFocus
        /// resets the same params.
        /// </summary>
        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.InitControls())
                this.Close();
            ProductFindWindow.Params paramsFind = new ProductFindWindow.Params();
            paramsFind.IsAllowMultiSelect = true;
            paramsFind.IsMultiQtyView = false;
            fbProduct.Parms = paramsFind;
        }

        /// <summary>
        /// Runs the permission checks after rendering. Without view permission the screen closes;
        /// without input permission act_qty and remarks become read-only and take the savediff
        /// column's cell style, so the cells look non-editable too.
        /// </summary>
        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true))
            {
                this.Close();
                return;
            }
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true))
            {
                col_act_qty.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                col_remarks.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                col_act_qty.CellStyle = col_savediff.CellStyle;
                col_remarks.CellStyle = col_savediff.CellStyle;
            }
            // Without the buy-price permission the buyprice column is hidden and a one-second
            // floating notice is shown.
            if (!GVar.Auth.IsShowBuyPrice)
            {
                dataGrid1.SetColumnHidden("buyprice", true);
                FloatMsg.Show("[매입가 보기] 권한이 없습니다.", this, false, 1000);
            }
            // Counts products with code > 0 in product_m.
            m_countAll = GVar.Db.GetRowCount("product_m", "code > 0", false);
            dtpDate.Focus();
        }

        /// <summary>
        /// Persists the chosen price-type index under the same key InitControls reads, then the
        /// common form settings and the grid layout.
        /// </summary>
        private void MdiChildCommon_Closing(object sender, ItemCancelEventArgs e)
        {
            m_cfgForm.SetValue("기본매입가계산", cmbPriceType.SelectedIndex.ToString());
            this.ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// Function-key shortcuts act only with no modifier held. F4 removes selected rows, F5
        /// queries, F7 prints and F8 exports, each by simulating a button click so the button's own
        /// checks apply. F3 and F6 return without handling, and only F4 marks the key as handled.
        /// </summary>
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F3: return;
                case Key.F4:
                    {
                        if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                        ControlsUtil.PerformClick(btnRemoveSelect);
                        e.Handled = true;
                        break;
                    }
                case Key.F5:
                    {
                        if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                        ControlsUtil.PerformClick(btnQuery);
                        break;
                    }
                case Key.F6: return;
                case Key.F7:
                    {
                        if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                        ControlsUtil.PerformClick(btnPrint);
                        break;
                    }
                case Key.F8:
                    {
                        if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                        ControlsUtil.PerformClick(btnExcel);
                        break;
                    }

            }
        }

        /// <summary>
        /// Printing needs the "(GV)PrintYn" permission. The printout uses the window title as
        /// header, the login office name on the left and landscape layout.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }
            MjDataGridPrintContent parms = new MjDataGridPrintContent();
            parms.Header.Title = Title;
            parms.Header.LeftText = GVar.LoginUser.OfficeName;
            parms.IsLandscape = true;
            dataGrid1.PrintDialog(parms);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        /// <summary>
        /// Passing false means RefreshSheet asks for confirmation before an unfiltered query.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshSheet(false);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Routes the search box through the query button, so it follows the same path as F5.
        /// </summary>
        private void searchManageBox_Query(object sender, EventArgs e)
        {
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Fills all filter controls and restores saved choices. It returns false only when the
        /// common load step fails, and the Loaded handler then closes the window.
        /// </summary>
        private bool InitControls()
        {
            if (!this.LoadedCommon(m_cfgForm)) return false;

            // 사업장콤보박스 채우기
            if (GVar.ConfigDB.OptUseStockShare)
            {
                // With stock sharing the office list gets an "all" top item and is locked, and the
                // SQL later uses the login office code instead of the combo. The director add-on
                // passes 1 as an extra argument to the office list; otherwise the plain list is
                // used. In both of those cases the login office is preselected.
                FillComboBoxUtil.Fill(cmbOffice, 
                    OfficesTable.GetFillComboBoxData(false), 
                    FillComboBoxUtil.TopItemType.ALL, null);
                cmbOffice.IsEnabled = false;
            }
            else if (GVar.ConfigDB.AddonOfficesDirector)
            {
                FillComboBoxUtil.Fill(cmbOffice, 
                    OfficesTable.GetFillComboBoxData(false, 1), 
                    FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
            }
            else
            {
                FillComboBoxUtil.Fill(cmbOffice, 
                    OfficesTable.GetFillComboBoxData(false), 
                    FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
            }
            
            // A non-admin user in a multi-office setup without the all-office stock permission is
            // locked to the preselected office. The explanation box appears on each load until the
            // user answers Yes, which stores False under the PC setting key and suppresses it.
            if (!GVar.LoginUser.IsAdmin && OfficesTable.GetCountAll(GVar.Db, false) > 1 && !GVar.Auth.AllOfficeStockView)
            {
                if(bool.Parse(GVar.ConfigPC.GetValue("재고조회 권한설명", bool.TrueString)))
                {
                    if(MsgBox.ShowYesNo(
                        $"현재 로그인한 사용자({GVar.LoginUser.UserName})는\n" + 
                        $"다른 사업장의 재고조회권한이 없습니다.\n" + 
                        $"권한설정은 관리자로 로그인 후\n" + 
                        $"메뉴 [기초등록]-[사용자(직원)관리]에서\n" + 
                        $"권한항목중 [타사업장 재고조회]에 체크하세요.\n\n" + 
                        $"다음부터 이메시지를 숨길까요?", "조회권한 알림") == MessageBoxResult.Yes)
                    {
                        GVar.ConfigPC.SetValue("재고조회 권한설명",bool.FalseString);
                    }
                }
                cmbOffice.IsEnabled = false;
            }

            // Category combo gets an "all" top item; RefreshSheet treats index 0 as no category
            // filter.
            FillComboBoxUtil.Fill(cmbProductCategory, 
                ProductCategoryTable.GetFillComboBoxData(), 
                FillComboBoxUtil.TopItemType.ALL, null);

            // 창고 콤보박스 채우기
            FillComboBoxUtil.Fill(cmbStoreHouses, 
                StoreHousesTable.GetFillComboBoxData(GVar.LoginUser.OfficeCode),
                FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.StoreHouseCode);
            // Group combos restore the last selection saved by
            // cmbProductCategory2/3_SelectionChanged, defaulting to "-1". Index 0 is the "all"
            // item and adds no filter.
            FillComboBoxUtil.Fill(cmbProductCategory2, 
                ProductCategoryGroupTable.GetFillComboBoxData("product_category2"),
                FillComboBoxUtil.TopItemType.ALL, 
                m_cfgForm.GetValue("재고실사_부품그룹1", "-1"));
            FillComboBoxUtil.Fill(cmbProductCategory3, 
                ProductCategoryGroupTable.GetFillComboBoxData("product_category3"),
                FillComboBoxUtil.TopItemType.ALL, 
                m_cfgForm.GetValue("재고실사_부품그룹2", "-1"));
            // Loads three option flags from the form config. The buy-price and save-all flags are
            // read again by InitFormConfig after the option window closes with OK.
            chkShowActQty.IsChecked = bool.Parse(m_cfgForm.GetValue("실사재고_수량_입력값_보기", "False"));
            m_bBuyPriceView = bool.Parse(m_cfgForm.GetValue("실사재고_최종매입가_보기", "False"));
            m_bSaveDiffAll = bool.Parse(m_cfgForm.GetValue("실사재고_오차맞춤_전체선택", "False"));

            // Keys are stored, but RefreshSheet picks the sort from cmbSort.Text. The display
            // strings here must therefore match the cases in its switch exactly, or the view stays
            // unsorted.
            List<KeyValuePair<string, string>> _list = new List<KeyValuePair<string, string>>();

            _list.Add(new KeyValuePair<string, string>("code", "코드순"));
            _list.Add(new KeyValuePair<string, string>("code2", "관리코드순"));
            _list.Add(new KeyValuePair<string, string>("name", "부품명순"));
            
            cmbSort.ItemsSource = _list;
            cmbSort.SelectedIndex = 0;
            // A saved index, if any, replaces the default of 0; cmbSort_SelectionChanged writes it
            // back on each change.
            m_helper.LoadSettingComboBoxIndex(cmbSort, "재고실사정렬");

            //grid setting
            this.InitSpread();

            // 날짜 가져오기
            dtpDate.DateTime = DateTime.Now;

            // 컴보 아이템
            cmbPriceType.SelectedIndex = GMod.ConvertToInt(m_cfgForm.GetValue("기본매입가계산", "0"));

            m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", bool.FalseString));

            CustomersFindWindow.Params param = new CustomersFindWindow.Params();
            // Customer search is scoped to the office currently selected. This needs cmbOffice to
            // have a value after the fills above, or ToString throws.
            param.Ocode =  GMod.ConvertToInt(cmbOffice.SelectedValue.ToString());
            param.BizMode = BizMode.BUY;
            fbCustomersBuy.Parms = param;

            // 재고 오차분 실행 버튼
            if (GVar.Auth.StockCheckInitDiff)
            {
                // When this permission flag is true, both stock-adjust buttons are disabled, so
                // neither the zero-reset nor the difference save can be started from the UI.
                btnInit.IsEnabled = false;
                btnSaveDiff.IsEnabled = false;
            }
            // 매입처 정보 보이기
            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                // Hides the buy-customer filter panel when the user may not see buy-customer
                // information.
                dplCustBuy.Visibility = Visibility.Collapsed;
            }
            return true;
        }

        /// <summary>
        /// Applies grid style and number formats. Prices use the configured price decimals and
        /// quantities the quantity decimals. Each employee combo column gets its own list fetched
        /// from the database.
        /// </summary>
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Grid);
            dataGrid1.SetColumnTypeNumber("buyprice", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("cur_qty", GVar.ConfigDB.OptQtyDecNum);
            dataGrid1.SetColumnTypeNumber("act_qty", GVar.ConfigDB.OptQtyDecNum, true);
            dataGrid1.SetColumnTypeNumber("savediff", GVar.ConfigDB.OptQtyDecNum, false, true);
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("tot_price", GVar.ConfigDB.OptPriceDecNum);
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColProdDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColProdDataUpdater.ItemsSource =EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Price and tot_price are filled only when RefreshSheet runs its buy-price query. Here
            // they are shown and offered in the column chooser only in that mode, the same rule
            // InitFormConfig applies.
            if (m_bBuyPriceView)
            {
                dataGrid1.SetColumnHidden("price", false);
                col_price.ShowInColumnChooser = true;
                dataGrid1.SetColumnHidden("tot_price", false);
                col_tot_price.ShowInColumnChooser = true;
            }
            else
            {
                dataGrid1.SetColumnHidden("price", true);
                col_price.ShowInColumnChooser = false;
                dataGrid1.SetColumnHidden("tot_price", true);
                col_tot_price.ShowInColumnChooser = false;
            }
        }

        /// <summary>
        /// An empty RemovedItems means the first selection made by filling the combo, so the grid
        /// is kept. Any real change clears the grid to force a new query.
        /// </summary>
        private void cmbStoreHouses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        private void cmbRack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        private void cmbRackCase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        #region RefreshSheet
        /// <summary>
        /// Builds the sheet in four stages: current stock from StockCurrentTable, an optional
        /// latest-buy-price table, the main product list with saved counts, then joins on pcode and
        /// computes savediff. isSkipMsgBox is true when called after a save or delete, so no
        /// full-query prompt appears.
        /// </summary>
        private void RefreshSheet(bool isSkipMsgBox = false)
        {
            if (m_dtTable != null) m_dtTable = null;

            // 검색 시작
            bool isAll = true;
            // The query counts as "all" only if no category, no single product code and no group
            // filter is set; the product check looks only at fbProduct.Code.
            if (cmbProductCategory.SelectedIndex > 0)
            {
                isAll = false;
            }
            else if (!fbProduct.Code.Equals(""))
            {
                isAll = false;
            }

            if (cmbProductCategory2.SelectedIndex > 0 || cmbProductCategory3.SelectedIndex > 0)
            {
                isAll = false;
            }

            if (isAll && !isSkipMsgBox)
            {
                if (MsgBox.ShowYesNo("정말 전체 품목을 조회하시겠습니까?\n전체조회시 많은 시간과 메모리를 필요로 합니다.", GMod.GetApplicationProductName()) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Wait cursor until the end of the method, where it is set back to the arrow.
            this.Cursor = Cursors.Wait;

            // The two name filters and both group strings stay empty in this method; they are
            // passed as-is to GetStock, and the group filters are applied later in the main SQL
            // instead.
            string strProduct1 = string.Empty;              // 품목광역명
            string strProduct2 = string.Empty;              // 품목명
            string strProductCate = string.Empty;           // 품목분류코드
            string strProductCateGroup2 = string.Empty;     // 품목분류그룹2
            string strProductCateGroup3 = string.Empty;     // 품목분류그룹3

            if (cmbProductCategory.SelectedIndex > 0)
            {
                // The category's value is used as a LIKE prefix on pc.code2, so a parent category
                // also matches its subcategories.
                strProductCate = cmbProductCategory.SelectedValue.ToString();
            }

            // 현재재고 가져오기
            DataTable dtStockCur = null;
            // -1 tells GetStock there is no single product. A single chosen code also clears the
            // category filter so that product is not excluded by it; a multi-selection is kept as
            // ResultMutiCode instead.
            int _NumSingle = -1;
            string _multiProdCode = string.Empty;
            if (fbProduct.ResultMutiCode == "" ||
                fbProduct.ResultMutiCode == null)
            {
                // int.Parse throws if the find box holds non-numeric text. Only positive codes
                // count as a single product.
                if (fbProduct.Code != string.Empty && int.Parse(fbProduct.Code) > 0)
                {
                    _NumSingle = int.Parse(fbProduct.Code);
                    strProductCate = string.Empty;
                }
            }
            else
            {
                // ResultMutiCode is spliced directly after a column name ("d.pcode", "m.code"), so
                // the string carries its own comparison operator and values.
                _multiProdCode = fbProduct.ResultMutiCode;
            }
            
            // Current stock as of the picked date for the selected office and storehouse; the
            // casts need both combos to hold int values.
            dtStockCur = StockCurrentTable.GetStock(GVar.Db,
                dtpDate.DateTime,
                (int)cmbOffice.SelectedValue,
                (int)cmbStoreHouses.SelectedValue,
                _NumSingle, "", strProduct1, strProduct2, strProductCateGroup2, _multiProdCode);

            // Stops here when no current-stock table comes back.
            if (dtStockCur == null) return;

            // Keyed by pcode so JoinTwoTables can match it to the main table.
            GVar.Db.CreateTablePrimaryKey(dtStockCur, new string[] { "pcode" });

            DataTable orgTable = null;

            // 최근 매입단가 - 합계금액  합계매입단가
            if (m_bBuyPriceView)
            {
                // Latest buy price per product: product_m left-joined to buy lines up to the
                // picked date, ordered by product, then newest date, voucher and line first. For
                // example, lines for product 7 dated the 10th (price 500) and the 2nd (price 480)
                // sort with 500 first, and the loop below keeps only that row. Products without a
                // purchase get price and tot_price 0 through IFNULL.
                string strReadOnly;
                string strWhere = string.Empty;
                if (fbProduct.ResultMutiCode == "" ||
                    fbProduct.ResultMutiCode == null)
                {
                    if (fbProduct.Code != string.Empty && int.Parse(fbProduct.Code) > 0) strWhere += " AND d.pcode = " + fbProduct.Code;
                    else strWhere += " AND d.pcode > 0";
                }
                else
                {
                    // Multi-select clause appended as is, with the same operator form as the main
                    // query.
                    strWhere += $" AND d.pcode  {fbProduct.ResultMutiCode}";
                }
                // With stock sharing prices come from the login office, otherwise from the office
                // in the combo.
                if (GVar.ConfigDB.OptUseStockShare)
                {
                    strWhere += " AND m.ocode = " + GVar.LoginUser.OfficeCode.ToString();
                }
                else
                {
                    strWhere += " AND m.ocode = " + cmbOffice.SelectedValue.ToString();
                }
                
                strWhere += " AND d.scode = " + cmbStoreHouses.SelectedValue.ToString();
                // Only purchases on or before the picked date, compared as the date editor's text.
                strWhere += $" AND m.dealdate <= '{dtpDate.DateText}'";
                // A customer filter needs product_buy, which is joined below only under the same
                // condition, so both checks must stay in sync.
                if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
                {
                    strWhere += " AND pb.ccode = " + fbCustomersBuy.Code;
                }

                strReadOnly = "SELECT p.code AS pcode, m.dealdate, m.midx, m.seq";
                strReadOnly += ", IFNULL(m.price, 0) AS price";
                strReadOnly += ", IFNULL(m.tot_amt / m.qty, 0) AS tot_price";
                strReadOnly += " FROM product_m AS p ";
                strReadOnly += " LEFT JOIN (";
                strReadOnly += "  SELECT m.dealdate, d.midx, d.seq, d.pcode, d.price";
                strReadOnly += ", d.tot_amt, d.qty";
                // The number of opening parentheses has to match the joins: two when product_buy
                // is joined (closed by "))" after it), one otherwise (closed after the buy_d
                // join).
                if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
                    strReadOnly += "  FROM ((buy_m AS m";
                else strReadOnly += "  FROM (buy_m AS m";
                strReadOnly += "  INNER JOIN buy_d AS d ON (m.midx = d.midx))";
                if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
                {
                    strReadOnly += " LEFT JOIN product_buy AS pb ON (d.pcode = pb.pcode";
                    if (GVar.ConfigDB.OptUseStockShare)
                    {
                        strReadOnly += " AND pb.ocode = " + GVar.LoginUser.OfficeCode.ToString() + "))";
                    }
                    else
                    {
                        strReadOnly += " AND pb.ocode = " + cmbOffice.SelectedValue.ToString() + "))";
                    }
                }
                strReadOnly += "  WHERE 1 = 1" + strWhere + ") AS m ON p.code = m.pcode";
                strReadOnly += "  ORDER BY p.code, m.dealdate DESC, m.midx DESC, m.seq DESC, m.price";

                var _table = GVar.Db.GetDataTable(strReadOnly, true, false);

                // Rows arrive sorted by pcode, so repeats of a product are consecutive. Comparing
                // against the last kept pcode keeps only the first, newest row per product.
                var _kid = 0;
                orgTable = _table.Clone();
                foreach (DataRow _drRow in _table.Rows)
                {
                    if (_kid == Convert.ToInt32(_drRow["pcode"]))
                    {
                        continue;
                    }
                    else
                    {
                        DataRow _newRow = orgTable.NewRow();
                        // Copies the values into a row of the cloned schema, since a DataRow
                        // cannot be added to two tables.
                        _newRow.ItemArray = _drRow.ItemArray.Clone() as object[];
                        orgTable.Rows.Add(_newRow);
                        _kid = Convert.ToInt32(_drRow["pcode"]);
                    }
                }

                // Keyed by pcode for the price and tot_price join after the main query.
                GVar.Db.CreateTablePrimaryKey(orgTable, new string[] { "pcode" });
            }

            string strReadOnly2 = string.Empty;

            // Main list: product master joined to the office's product_d (buyprice, saleprice,
            // product audit fields) and its category. stock_check is left-joined, so act_qty and
            // remarks are null for products not yet counted on that date.
            strReadOnly2 += " SELECT m.code AS pcode, m.code1 As pcode1,  m.code2 AS pcode2, m.prod_cate_code";
            strReadOnly2 += " , pc.name AS category_name, m.name AS name, m.norm, m.unit, d.buyprice, sc.qty as act_qty, sc.remarks as remarks ";
            strReadOnly2 += " , sc.data_updated, sc.data_updater, sc.data_created, sc.data_creator";
            strReadOnly2 += " , m.data_created AS prod_data_created, m.data_creator AS prod_data_creator ";
            strReadOnly2 += " , d.data_updated AS prod_data_updated, d.data_updater AS prod_data_updater ";
            strReadOnly2 += " , d.saleprice";
            strReadOnly2 += " FROM product_m AS m";
            if (GVar.ConfigDB.OptUseStockShare)
            {
                strReadOnly2 += " INNER JOIN product_d AS d ON (m.code = d.pcode AND d.ocode = " + GVar.LoginUser.OfficeCode.ToString() + ")";
            }
            else
            {
                strReadOnly2 += " INNER JOIN product_d AS d ON (m.code = d.pcode AND d.ocode = " + cmbOffice.SelectedValue.ToString() + ")";
            }
            // Product filters sit inside this inner join's ON clause. With an inner join they
            // remove rows just as a WHERE would; the clause stays open until the closing
            // parenthesis added below.
            strReadOnly2 += " INNER JOIN product_category AS pc ON (m.prod_cate_code = pc.code AND m.hidden = 0";
            if (strProductCate != string.Empty)
            {
                strReadOnly2 += " AND pc.code2 LIKE '" + strProductCate + "%'";
            }
            
            if (fbProduct.ResultMutiCode == "" ||
                fbProduct.ResultMutiCode == null)
            {
                // Single product narrows to that code; otherwise every code above 0.
                if (fbProduct.Code != string.Empty && int.Parse(fbProduct.Code) > 0) strReadOnly2 += " AND m.code = " + fbProduct.Code;
                else strReadOnly2 += " AND m.code > 0";
            }
            else
            {
                strReadOnly2 += $" AND m.code  {fbProduct.ResultMutiCode}";
            }
            
            // Closes the product_category join condition.
            strReadOnly2 += ")";
            if (GVar.ConfigDB.OptUseStockShare)
            {
                // The $ string turns {{0:yyyy-MM-dd}} into a literal {0:yyyy-MM-dd} placeholder,
                // which string.Format then fills with dtpDate.Text. Because that argument is a
                // string, the format part is ignored and the editor's text is inserted as shown.
                // The office code uses the login office under stock sharing.
                strReadOnly2 += string.Format($" LEFT JOIN stock_check AS sc ON (m.code = sc.pcode AND sc.dealdate = '{{0:yyyy-MM-dd}}'  AND sc.ocode = " + GVar.LoginUser.OfficeCode.ToString(), dtpDate.Text);
            }
            else
            {
                strReadOnly2 += string.Format($" LEFT JOIN stock_check AS sc ON (m.code = sc.pcode AND sc.dealdate = '{{0:yyyy-MM-dd}}'  AND sc.ocode = " + cmbOffice.SelectedValue.ToString(), dtpDate.Text);
            }
            

            // Storehouse condition and closing parenthesis complete the stock_check ON clause, so
            // a count from another storehouse never fills act_qty.
            strReadOnly2 += " AND sc.scode = " + cmbStoreHouses.SelectedValue.ToString();
            strReadOnly2 += ")";
            if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
            {
                // Joined only with a customer filter, on the same product and office as product_d.
                strReadOnly2 += " LEFT JOIN product_buy AS pb ON ( d.pcode = pb.pcode AND d.ocode = pb.ocode ) ";
            }
            // Lists only products flagged for stock management.
            strReadOnly2 += " WHERE m.stock_mng_yn = true";

            // With the "show entered quantities" box checked, only products already counted on
            // that date remain.
            if (chkShowActQty.IsChecked == true)
            {
                strReadOnly2 += " and sc.qty IS NOT null ";
            }

            if (m_bOfficeProdView)
            {
                strReadOnly2 += " AND d.hidden = 0";
            }

            // Group filters are added only when a real group (index above 0) is chosen.
            if (cmbProductCategory2.SelectedIndex > 0)
            {
                strReadOnly2 += " AND m.prod_cate_code2 = " + cmbProductCategory2.SelectedValue?.ToString();
            }

            if (cmbProductCategory3.SelectedIndex > 0)
            {
                strReadOnly2 += " AND m.prod_cate_code3 = " + cmbProductCategory3.SelectedValue?.ToString();
            }

            if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
            {
                strReadOnly2 += " AND pb.ccode = " + fbCustomersBuy.Code;
            }

            // 전체사업장에서 재고 보여주기일때
            if (GVar.ConfigDB.OptUseStockShare)
            {
                // Under stock sharing, rows are grouped by product and the stock_check columns.
                strReadOnly2 += " GROUP BY m.code, sc.qty, sc.remarks, sc.data_updated, sc.data_updater, sc.data_created, sc.data_creator";
            }

            try
            {
                // A failing query is reported and the method returns, leaving m_dtTable null.
                m_dtTable = GVar.Db.GetDataTable(strReadOnly2, true, false);
            }
            catch (Exception _e)
            {
                GMod.ExceptionCommon(_e);
                return;
            }
            if (m_dtTable.Rows.Count == 0)
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, false, 1000);
            // pcode key for the two JoinTwoTables calls that follow.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "pcode" });
            try
            {
                // Adds cur_qty from the current-stock table, matched by pcode.
                GVar.Db.JoinTwoTables(m_dtTable, dtStockCur, "pcode", new string[] { "cur_qty" });

                if (m_bBuyPriceView)
                {
                    // Adds price and tot_price only when the buy-price table was built above.
                    GVar.Db.JoinTwoTables(m_dtTable, orgTable, "pcode", new string[] { "price", "tot_price" });
                }

                // Holds act_qty - cur_qty. It is filled only for counted rows and stays empty for
                // the rest, which the save-diff loops treat as 0.
                m_dtTable.Columns.Add("savediff", typeof(double)).Unique = false;

                foreach (DataRow _rRow in m_dtTable.Rows)
                {
                    // Products missing from the current-stock table get 0, so the subtraction
                    // below and later edits always find a number.
                    if (_rRow["cur_qty"].ToString() == "")
                        _rRow["cur_qty"] = 0;

                    // Example: act_qty 12 and cur_qty 15 give savediff -3, meaning the count is
                    // three short. The string is converted back to double by the typed column.
                    if (!(_rRow["act_qty"] is null) && _rRow["act_qty"].ToString() != string.Empty)
                    {
                        double _savediff = 0f;
                        _savediff = GMod.ConvertToDouble(_rRow["act_qty"].ToString())
                            - GMod.ConvertToDouble(_rRow["cur_qty"].ToString());
                        _rRow["savediff"] = _savediff.ToString();
                    }

                    // 타지사 매입가 숨기기
                    if (GVar.Auth.OtherOfficeBPriceHide)
                    {
                        // With the hide-other-office-price permission, buyprice is blanked when a
                        // specific office other than the user's own is selected; index 0 is
                        // excluded from the check.
                        if (cmbOffice.SelectedIndex > 0 && GMod.ConvertToInt(cmbOffice.SelectedValue) != GVar.LoginUser.OfficeCode)
                        {
                            _rRow["buyprice"] = DBNull.Value;
                        }
                    }
                }

                // Sort is chosen by the combo's display text. Any other text leaves strSort empty,
                // and the view stays unsorted.
                string strSort = string.Empty;
                switch (cmbSort.Text)
                {
                    case "코드순":
                        strSort = "pcode";
                        break;
                    case "관리코드순":
                        strSort = "pcode2";
                        break;
                    case "부품명순":
                        strSort = "name, norm, pcode";
                        break;
                    default:
                        break;
                }
                m_dtTable.DefaultView.Sort = strSort;

                // Except for two database users named here, m_dtTable is replaced by a distinct
                // copy of the sorted view. The copy drops fully identical rows, and its row order
                // equals the sorted order, so list indexes from the grid line up with
                // m_dtTable.Rows positions.
                if (!(GVar.Db.DbUser.Equals("sampleuser01") || GVar.Db.DbUser.Equals("samplecorp02")))
                {
                    m_dtTable = m_dtTable.DefaultView.ToTable(true);
                }

                dataGrid1.ItemsSource = m_dtTable;

            }
            catch (Exception re)
            {
                GMod.ExceptionCommon(re);
                return;
            }
            // Reports an empty result or completion, then focuses the grid for data entry.
            if (m_dtTable.Rows.Count == 0)
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, false, 1000);
            else
                FloatMsg.Show("검색이 완료 되었습니다.", false, 1000);
            if (m_dtTable.Rows.Count > 0)
                dataGrid1.View.Focus();
            this.Cursor = Cursors.Arrow;
        }
        #endregion

        /// <summary>
        /// Handles in-grid edits. A new act_qty is parsed with double.Parse (non-numeric text
        /// throws), written to the m_dtTable row, and savediff is recomputed and saved. Example:
        /// entering 20 where cur_qty is 18 stores savediff 2 and inserts or updates the stock_check
        /// row.
        /// </summary>
        private void Grid_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            if (e.OldValue == e.Value)
            {
                return;
            }

            if (e.Column.FieldName == "act_qty" && e.Value.ToString() != string.Empty)
            {
                if (dataGrid1.GetCellValue(e.RowHandle, "act_qty").ToString() != string.Empty)
                {
                    double _diffqtz = GMod.ConvertToDouble(dataGrid1.GetCellValue(e.RowHandle, "act_qty").ToString());
                }

                double _act_qty = 0;

                _act_qty = double.Parse(e.Value.ToString());

                // The grid row handle is converted to a list index because m_dtTable.Rows is
                // addressed by position.
                m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)]["act_qty"] = _act_qty;

                double _actcur = double.Parse(m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)]["act_qty"].ToString()) - double.Parse(m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)]["cur_qty"].ToString());

                m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)]["savediff"] = _actcur.ToString();
                // Batching the grid update around the save avoids refreshing for each step. Focus
                // and selection are then put back on the edited row, and the editor reopens for
                // the next entry.
                dataGrid1.BeginDataUpdate();
                SaveStockCheck(e.RowHandle);

                dataGrid1.EndDataUpdate();
                dataGrid1.View.FocusedRowHandle = e.RowHandle;
                dataGrid1.UnselectAll();
                dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

                // 자동 셀 에딧 재호출
                if (dataGrid1.View.ActiveEditor == null)
                {
                    dataGrid1.View.ShowEditor();
                }
            }
            else if (e.Column.FieldName == "remarks")
            {
                // Remarks may only be entered for rows that already have a counted quantity.
                // Otherwise the user is told and the remark is cleared in m_dtTable without
                // saving.
                if (dataGrid1.GetCellValue(e.RowHandle, "act_qty").ToString() == string.Empty && dataGrid1.GetCellValue(e.RowHandle, "remarks").ToString() != string.Empty)
                {
                    MessageBox.Show("실사수량 입력후 실사비고 입력이 가능합니다.", GMod.GetApplicationProductName());
                    m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(e.RowHandle)]["remarks"] = null;
                    return;
                }

                // A remark on a counted row is saved the same way as a quantity; SaveStockCheck
                // writes the whole row.
                SaveStockCheck(e.RowHandle);
            }
        }

        /// <summary>
        /// Category picker dialog. On OK it selects the returned sub-category code in the combo and
        /// clears the grid.
        /// </summary>
        private void btnProduct_Click(object sender, RoutedEventArgs e)
        {
            ProductCategoryPopUpWindow window = new ProductCategoryPopUpWindow(ProductCategoryPopUpWindow.ProductType.SEARCH);
            window.Owner = this.Owner;
            bool? dialogresult = window.ShowDialog();

            if (dialogresult == true)
            {
                cmbProductCategory.SelectedValue = window.Code2_Sub_Result;
                dataGrid1.ItemsSource = null;
            }
        }

        private void cmbProductCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        /// <summary>
        /// Enter moves to the next row but keeps the current column, so values can be typed down
        /// one column in a row.
        /// </summary>
        private void GridView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var currcol = dataGrid1.CurrentColumn.FieldName;

                dataGrid1.View.MoveNextRow();
                dataGrid1.CurrentColumn = dataGrid1.Columns[currcol];
                e.Handled = true;
            }
        }

        /// <summary>
        /// Deletes the whole count for the date and storehouse after checking delete permission.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL))
            {
                return;
            }

            this.DeleteStockCheck(true);
        }

        /// <summary>
        /// Deletes only the focused row's count after checking delete permission.
        /// </summary>
        private void btnRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL))
            {
                return;
            }

            this.DeleteStockCheck(false);
        }

        /// <summary>
        /// Sets every act_qty to 0, so each savediff becomes -cur_qty (cur_qty 8 gives -8), saves
        /// each row, then clicks btnSaveDiff to post the adjustments. That click runs its own
        /// checks and confirmation.
        /// </summary>
        private void btnStockInit_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT))
            {
                return;
            }
            if (m_dtTable == null || dataGrid1.VisibleRowCount == 0)
            {
                MessageBox.Show("초기화 할 자료가 없습니다. 조회를 먼저 하세요.", GMod.GetApplicationProductName());
                return;
            }
            if (MsgBox.ShowYesNo("실사재고량(현재고)을 모두 0으로 맞추는 처리입니다.\n정말 처리 하시겠습니까?", GMod.GetApplicationProductName()) == MessageBoxResult.No) return;

            double _maxRow = double.Parse(m_dtTable.Rows.Count.ToString());
            ProgressDialog _pDialog = new ProgressDialog();
            _pDialog.Show(Owner, "재고초기화 처리 중...", _maxRow);
            // i is used both as the m_dtTable row index and as the grid row handle, so both must
            // refer to the same product.
            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                m_dtTable.Rows[i]["act_qty"] = "0";
                _pDialog.Increase();
                double _actcur = 0.0;
                _actcur = GMod.ConvertToDouble(m_dtTable.Rows[i]["act_qty"].ToString()) - GMod.ConvertToDouble(m_dtTable.Rows[i]["cur_qty"].ToString());
                // Rounded to 5 decimals so floating subtraction noise does not become a tiny
                // non-zero difference.
                m_dtTable.Rows[i]["savediff"] = Math.Round(_actcur, 5);

                dataGrid1.SetCellValue(i, "act_qty", 0);

                dataGrid1.SetCellValue(i, "savediff", Math.Round(_actcur, 5));
                SaveStockCheck(i);
            }
            _pDialog.Close();
            ControlsUtil.PerformClick(btnSaveDiff);
        }

        /// <summary>
        /// Posts the differences. Each row with a non-zero savediff and a counted quantity gets a
        /// stock_edit insert and a current-stock change of the same signed amount, then the sheet
        /// is refreshed without the full-query prompt.
        /// </summary>
        private void btnSaveDiff_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT))
            {
                return;
            }
            if (m_dtTable == null || dataGrid1.VisibleRowCount == 0)
            {
                MessageBox.Show("오차를 맞출 자료가 없습니다. 조회를 먼저 하세요.", GMod.GetApplicationProductName());
                return;
            }
            if (!IsDate(dtpDate.DateTime.ToString("yyyy-MM-dd")))
            {
                MessageBox.Show("날짜형식이 맞지 않습니다.", GMod.GetApplicationProductName());
                dtpDate.Focus();
                return;
            }

            // Blocks dates on or before the last closing date. The delete methods block only dates
            // strictly before it.
            if (DateTime.Compare(dtpDate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MessageBox.Show("마감된 월이기 때문에 전표를 변경, 등록 및 삭제할 수 없습니다.\n처리를 위해선 [마감해제]를 해야 합니다.", GMod.GetApplicationProductName());
                return;
            }

            if (MsgBox.ShowYesNo("오차분만큼 재고조정을 하여 현재고를 실사재고와 맞추는 작업입니다.\n\n" + "정말 처리 하시겠습니까?", GMod.GetApplicationProductName()) == MessageBoxResult.No)
            {
                return;
            }
            // These values are reused and overwritten for each row; remarks holds the price-source
            // label of the current row.
            double _savediff = 0.0;
            int iCnt = 0;
            double _buyPrice = 0.0;  // 재고차분처리시 매입가격 (원단가)
            string sqlSearch = string.Empty;
            string remarks = string.Empty;
            double _maxRow = double.Parse(m_dtTable.Rows.Count.ToString());
            ProgressDialog _pDialog = new ProgressDialog();
            _pDialog.Show(Owner, "오차맞춤 처리 중...", _maxRow);
            // In save-all mode rows are walked by index through grid cell values, which treats
            // each index as a row handle. The other branch reads the selected DataRowViews
            // directly.
            if (m_bSaveDiffAll)
            {
                for (int i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    _pDialog.Increase();
                    if (dataGrid1.GetCellValue(i, "savediff").ToString() != string.Empty)
                    {
                        _savediff = Convert.ToDouble(dataGrid1.GetCellValue(i, "savediff"));
                    }
                    else
                    {
                        _savediff = 0;
                    }

                    // A row with an empty act_qty is never posted, even if a savediff is present.
                    if (_savediff != 0 && dataGrid1.GetCellValue(i, "act_qty").ToString() != string.Empty)
                    {
                        string _strSql = string.Empty;
                        int _pcode = GMod.ConvertToInt(dataGrid1.GetCellValue(i, "pcode").ToString());
                        int _ocode = (int)(cmbOffice.SelectedValue);
                        int _scode = (int)(cmbStoreHouses.SelectedValue);
                        string _remarks = dataGrid1.GetCellValue(i, "remarks") == null ? "" : dataGrid1.GetCellValue(i, "remarks").ToString();

                        // Negative combo values fall back to the login user's office or
                        // storehouse. _ocode is used for the base-price lookup, while the inserted
                        // office below follows its own rules.
                        if (_ocode < 0)
                            _ocode = GVar.LoginUser.OfficeCode;

                        if (_scode < 0)
                            _scode = GVar.LoginUser.StoreHouseCode;

                        // The price-source labels written into remarks all start with "재고실사", and
                        // the delete methods use that prefix to find and reverse these rows. A new
                        // label must keep the prefix.
                        _strSql += "INSERT INTO stock_edit";
                        _strSql += " (dealdate, ocode, scode, pcode, qty, price, remarks,  data_created, data_creator, data_updater";
                        _strSql += ", remarks2";
                        _strSql += " )";
                        _strSql += " VALUES ('" + dtpDate.Text + "'";
                        // Office in the insert: the login office under stock sharing, otherwise
                        // the combo value, or the login office when nothing is selected.
                        if (GVar.ConfigDB.OptUseStockShare)
                        {
                            _strSql += ", " + GVar.LoginUser.OfficeCode.ToString();
                        }
                        else
                        {
                            if (cmbOffice.SelectedIndex < 0)
                            {
                                _strSql += ", " + GVar.LoginUser.OfficeCode.ToString();
                            }
                            else
                            {
                                _strSql += ", " + cmbOffice.SelectedValue.ToString();
                            }
                        }

                        if (cmbStoreHouses.SelectedIndex < 0)
                        {
                            _strSql += ", " + GVar.LoginUser.StoreHouseCode.ToString();
                        }
                        else
                        {
                            _strSql += ", " + cmbStoreHouses.SelectedValue.ToString();
                        }
                        _strSql += ", " + _pcode.ToString();
                        _strSql += ", " + _savediff.ToString();

                        // 재고조정 단가 리턴
                        if (cmbPriceType.SelectedIndex == 0)
                        {
                            // Price type 0 uses the product's base buy price. Types 1 and 2 use
                            // the newest buy line up to the date: 1 its unit price, 2 its total
                            // divided by quantity (tot_amt 1100 over qty 10 gives 110). With no
                            // such line, the base price is used and labelled as such.
                            _buyPrice = ProductTable.GetPrice(GVar.Db, _pcode, _ocode, 0);
                            remarks = "재고실사(기본매입가)";
                        }
                        else
                        {
                            // The newest buy line is searched only in the login user's office,
                            // whatever office is selected in the combo.
                            sqlSearch = $"SELECT bm.midx, {(cmbPriceType.SelectedIndex == 1 ? "bd.price" : "bd.tot_amt / bd.qty AS price")}, bm.dealdate ";
                            sqlSearch += "FROM buy_d AS bd ";
                            sqlSearch += "INNER JOIN buy_m AS bm ON bd.midx = bm.midx ";
                            sqlSearch += "WHERE ";
                            sqlSearch += $"bd.pcode = {_pcode} AND ";
                            sqlSearch += $"bm.dealdate <= '{dtpDate.Text}' AND ";
                            sqlSearch += $"bm.ocode = {GVar.LoginUser.OfficeCode.ToString()} ";
                            sqlSearch += "ORDER BY ";
                            sqlSearch += "bm.dealdate DESC, bm.midx DESC, bd.seq DESC ";
                            sqlSearch += "LIMIT 1";

                            var table = GVar.Db.GetDataTable(sqlSearch, true, false);
                            if (table.Rows.Count == 0)
                            {
                                _buyPrice = ProductTable.GetPrice(GVar.Db, _pcode, _ocode, 0);
                                remarks = "재고실사(기본매입가)";
                            }
                            else
                            {
                                
                                _buyPrice = GMod.ConvertToDouble(table.Rows[0]["price"].ToString());
                                remarks = cmbPriceType.SelectedIndex == 1 ? "재고실사(최종매입가 단가)" : "재고실사(최종매입가 합계)";
                            }
                        }

                        _strSql += ", " + _buyPrice.ToString();
                        _strSql += ", '" + remarks + "' ";
                        _strSql += ", NOW()";
                        _strSql += ", " + GVar.LoginUser.UserCode.ToString();
                        _strSql += ", " + GVar.LoginUser.UserCode.ToString();
                        // remarks2 holds the user's own grid remark, passed through EscapeSql
                        // before being quoted.
                        _strSql += ", '" + EscapeSql(_remarks) + "'";
                        _strSql += " )";

                        try
                        {
                            // On a failed insert the error is reported and the method returns.
                            // Inserts and stock updates of earlier rows stay applied, and no
                            // refresh runs.
                            GVar.Db.ExecuteNonQuery(_strSql);
                        }
                        catch (Exception _e)
                        {
                            GMod.ExceptionCommon(_e);
                            return;
                        }

                        int scode = (int)(cmbStoreHouses.SelectedValue);
                        int ocode = (int)(cmbOffice.SelectedValue);

                        // 창고 공유 기능 활성화시 해당 로그인자 지사와 지점의 재고 업데이트
                        if (scode < 0)
                            scode = GVar.LoginUser.StoreHouseCode;

                        if (ocode < 0)
                            ocode = GVar.LoginUser.OfficeCode;

                        // Applies the same signed difference to current stock for the resolved
                        // storehouse and office.
                        StockCurrentTable.UpdateQty(GVar.Db, _pcode, _savediff, scode, ocode);

                        iCnt += 1;
                    }
                }

            }
            else
            {
                foreach (DataRowView item in dataGrid1.SelectedItems)
                {
                    // Reads from the selected row itself, so this path does not depend on row
                    // handles matching indexes.
                    DataRow _orow = item.Row;
                    _pDialog.Increase();
                    if (_orow["savediff"].ToString() != string.Empty)
                    {
                        _savediff = GMod.ConvertToDouble(_orow["savediff"]);
                    }
                    else
                    {
                        _savediff = 0;
                    }

                    if (_savediff != 0 && _orow["act_qty"].ToString() != string.Empty)
                    {
                        string _strSql = string.Empty;
                        int _pcode = GMod.ConvertToInt(_orow["pcode"].ToString());
                        int _ocode = (int)(cmbOffice.SelectedValue);
                        int _scode = (int)(cmbStoreHouses.SelectedValue);
                        // A DBNull remark turns into an empty string through ToString.
                        string _remarks = _orow["remarks"] == null ? "" : _orow["remarks"].ToString();

                        if (_ocode < 0)
                            _ocode = GVar.LoginUser.OfficeCode;

                        if (_scode < 0)
                            _scode = GVar.LoginUser.StoreHouseCode;

                        _strSql += "INSERT INTO stock_edit";
                        _strSql += " (dealdate, ocode, scode, pcode, qty, price, remarks,  data_created, data_creator, data_updater";
                        _strSql += ", remarks2";
                        _strSql += " )";
                        _strSql += " VALUES ('" + dtpDate.Text + "'";
                        if (GVar.ConfigDB.OptUseStockShare)
                        {
                            _strSql += ", " + GVar.LoginUser.OfficeCode.ToString();
                        }
                        else
                        {
                            if (cmbOffice.SelectedIndex < 0)
                            {
                                _strSql += ", " + GVar.LoginUser.OfficeCode.ToString();
                            }
                            else
                            {
                                _strSql += ", " + cmbOffice.SelectedValue.ToString();
                            }
                        }

                        if (cmbStoreHouses.SelectedIndex < 0)
                        {
                            _strSql += ", " + GVar.LoginUser.StoreHouseCode.ToString();
                        }
                        else
                        {
                            _strSql += ", " + cmbStoreHouses.SelectedValue.ToString();
                        }
                        _strSql += ", " + _pcode.ToString();
                        _strSql += ", " + _savediff.ToString();


                        // 재고조정 단가 리턴 ProductCheckOption.PriceType
                        if (cmbPriceType.SelectedIndex == 0)
                        {
                            _buyPrice = ProductTable.GetPrice(GVar.Db, _pcode, _ocode, 0);
                            remarks = "재고실사(기본매입가)";
                        }
                        else
                        {
                            string _cal = string.Empty;
                            if (cmbPriceType.SelectedIndex == 1)
                            {
                                _cal = "bd.price";
                            }
                            else
                            {
                                _cal = "bd.tot_amt / bd.qty AS price";
                            }

                            sqlSearch = $"SELECT bm.midx, {_cal}, bm.dealdate ";
                            sqlSearch += "FROM buy_d AS bd ";
                            sqlSearch += "INNER JOIN buy_m AS bm ON bd.midx = bm.midx ";
                            sqlSearch += "WHERE ";
                            sqlSearch += $"bd.pcode = {_pcode} AND ";
                            sqlSearch += $"bm.dealdate <= '{dtpDate.Text}' AND ";
                            sqlSearch += $"bm.ocode = {GVar.LoginUser.OfficeCode.ToString()} ";
                            sqlSearch += "ORDER BY ";
                            sqlSearch += "bm.dealdate DESC, bm.midx DESC, bd.seq DESC ";
                            sqlSearch += "LIMIT 1";

                            var table = GVar.Db.GetDataTable(sqlSearch, true, false);
                            if (table.Rows.Count == 0)
                            {
                                _buyPrice = ProductTable.GetPrice(GVar.Db, _pcode, _ocode, 0);
                                remarks = "재고실사(기본매입가)";
                            }
                            else
                            {
                                _buyPrice = GMod.ConvertToDouble(table.Rows[0]["price"].ToString());

                                if (cmbPriceType.SelectedIndex == 1)
                                {
                                    remarks = "재고실사(최종매입가 단가)";
                                }
                                else
                                {
                                    remarks = "재고실사(최종매입가 합계)";
                                }
                            }
                        }

                        _strSql += ", " + _buyPrice.ToString();
                        _strSql += ", '" + remarks + "' ";
                        _strSql += ", NOW()";
                        _strSql += ", " + GVar.LoginUser.UserCode.ToString();
                        _strSql += ", " + GVar.LoginUser.UserCode.ToString();
                        _strSql += ", '" + EscapeSql(_remarks) + "'";
                        _strSql += " )";

                        try
                        {
                            GVar.Db.ExecuteNonQuery(_strSql);
                        }
                        catch (Exception _e)
                        {
                            GMod.ExceptionCommon(_e);
                            return;
                        }

                        int scode = (int)(cmbStoreHouses.SelectedValue);
                        int ocode = (int)(cmbOffice.SelectedValue);

                        // 창고 공유 기능 활성화시 해당 로그인자 지사와 지점의 재고 업데이트
                        if (scode < 0)
                            scode = GVar.LoginUser.StoreHouseCode;

                        if (ocode < 0)
                            ocode = GVar.LoginUser.OfficeCode;

                        StockCurrentTable.UpdateQty(GVar.Db, _pcode, _savediff, scode, ocode);

                        iCnt += 1;
                    }
                }
            }
            
            // The count covers only rows actually posted; skipped rows are not included.
            _pDialog.Close();
            MessageBox.Show($"{iCnt}건의 자료가 저장되었습니다.", GMod.GetApplicationProductName());
            this.RefreshSheet(true);
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling backslashes and
        /// single quotes: it's becomes it''s and a\b becomes a\\b. Null and empty input are
        /// returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// True when the text parses as a date under the current culture.
        /// </summary>
        private bool IsDate(string date)
        {
            DateTime _dt;
            if (DateTime.TryParse(date, out _dt))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Refills the storehouse list for the newly chosen office, preselecting the login
        /// storehouse when present.
        /// </summary>
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            int _iOcode = int.Parse(cmbOffice.SelectedValue.ToString());
            FillComboBoxUtil.Fill(cmbStoreHouses, StoreHousesTable.GetFillComboBoxData(_iOcode), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.StoreHouseCode);
        }

        /// <summary>
        /// Any date change invalidates the sheet, since counts and stock are date-bound.
        /// </summary>
        private void dtpDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            dataGrid1.ItemsSource = null;
        }

        /// <summary>
        /// Saves the new sort choice and clears the grid; the sort is applied on the next query.
        /// </summary>
        private void cmbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            m_helper.SaveSettingComboBoxIndex(cmbSort, "재고실사정렬", null);
            dataGrid1.ItemsSource = null;
        }

        /// <summary>
        /// A new product pick clears the grid until the next query.
        /// </summary>
        private void fbProduct_AfterFind(object sender, bool succ)
        {
            dataGrid1.ItemsSource = null;
        }

        /// <summary>
        /// Resets the find box to multi-select each time it gets focus.
        /// </summary>
        private void fbProduct_GotFocus(object sender, RoutedEventArgs e)
        {
            ProductFindWindow.Params paramsFind = new ProductFindWindow.Params();
            paramsFind.IsAllowMultiSelect = true;
            paramsFind.IsMultiQtyView = false;
            fbProduct.Parms = paramsFind;
        }

        /// <summary>
        /// Saves one grid row to stock_check. Office comes from the combo, replaced by the login
        /// office under stock sharing. It returns when office or storehouse is not positive or
        /// pcode is 1 or less, and also when act_qty is empty. An existing nidx for product,
        /// office, storehouse and date selects update; otherwise a new row is inserted.
        /// </summary>
        private void SaveStockCheck(int _RowHandle)
        {
            string strWhereOcode = string.Empty;
            string strWhereScode = string.Empty;
            string strWherePcode = string.Empty;

            strWhereOcode = cmbOffice.SelectedValue.ToString();
            strWhereScode = cmbStoreHouses.SelectedValue.ToString();
            strWherePcode = dataGrid1.GetCellValue(_RowHandle, "pcode").ToString();

            if (GVar.ConfigDB.OptUseStockShare)
            {
                strWhereOcode = GVar.LoginUser.OfficeCode.ToString();
            }

            if (int.Parse(strWhereOcode) <= 0 || int.Parse(strWhereScode) <= 0 || int.Parse(strWherePcode) <= 1)
            {
                return;
            }

            string _strActQty = string.Empty;
            string _strRemarks = string.Empty;

            _strActQty = dataGrid1.GetCellValue(_RowHandle, "act_qty").ToString();
            _strRemarks = dataGrid1.GetCellValue(_RowHandle, "remarks").ToString();

            string _strSelect = string.Empty;

            // The lookup runs before the empty-quantity check, so it happens even for rows that
            // end up not saved.
            _strSelect = GVar.Db.ExecuteScalar($"SELECT nidx FROM stock_check WHERE pcode = {strWherePcode} AND ocode = {strWhereOcode} AND scode = {strWhereScode} AND dealdate = '{dtpDate.DateTime.ToString("yyyy-MM-dd")}'");

            if (_strActQty == null || _strActQty == string.Empty)
            {
                return;
            }

            if (_strSelect == null || _strSelect == string.Empty)
            {
                // Passes the whole m_dtTable row, so act_qty and remarks must already be written
                // into it, as the cell-change handler does.
                m_dbObject.DBInsert(m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(_RowHandle)], strWherePcode, strWhereOcode, strWhereScode, GVar.LoginUser.UserCode, dtpDate.DateTime.ToString("yyyy-MM-dd"));
            }
            else
            {
                m_dbObject.DBUpdate(m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(_RowHandle)], _strSelect, GVar.LoginUser.UserCode, dtpDate.DateTime.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Undoes a count. It first deletes the stock_check rows, then reads the matching "재고실사"
        /// stock_edit rows and applies each negated qty to current stock (an edit of -3 adds 3
        /// back), and finally deletes those stock_edit rows. With _IsDeleteAll false, all three
        /// statements are narrowed to the focused product.
        /// </summary>
        private void DeleteStockCheck(bool _IsDeleteAll = true)
        {
            if (m_dtTable == null || m_dtTable.Rows.Count <= 0)
            {
                MessageBox.Show("삭제할 자료가 없습니다. 조회를 먼저 하세요", GMod.GetApplicationProductName());
                return;
            }

            // Only dates strictly before the last closing date are blocked here.
            if (DateTime.Compare(dtpDate.DateTime, GVar.ConfigDB.LastClosingDate) < 0)
            {
                MessageBox.Show("이미 마감된 일자이므로 전표를 변경, 등록 및 삭제 할 수 없습니다.\n처리를 위해선 [마감해제]를 해야 합니다.", GMod.GetApplicationProductName());
                return;
            }

            string _sqlstring1 = string.Empty;
            string _sqlstring2 = string.Empty;
            string _sqlstring3 = string.Empty;

            string strNumOffice = cmbOffice.SelectedValue.ToString();
            string strNumSH = cmbStoreHouses.SelectedValue.ToString();

            if (GVar.ConfigDB.OptUseStockShare)
            {
                strNumOffice = GVar.LoginUser.OfficeCode.ToString();
            }

            // Returns without a message when either resolved code is not positive.
            if (int.Parse(strNumOffice) <= 0 || int.Parse(strNumSH) <= 0)
            {
                return;
            }

            _sqlstring1 = string.Format($"DELETE FROM stock_check WHERE ocode = {strNumOffice} AND scode = {strNumSH} AND dealdate = '{dtpDate.DateTime.ToString("yyyy-MM-dd")}'");
            _sqlstring2 = string.Format($"DELETE FROM stock_edit WHERE ocode = {strNumOffice} AND scode = {strNumSH} AND dealdate = '{dtpDate.DateTime.ToString("yyyy-MM-dd")}' AND remarks LIKE '재고실사%'");

            // This select compares dealdate with the editor text, while the two deletes use
            // yyyy-MM-dd, so both forms must agree for the reversal to match what is deleted.
            _sqlstring3 += " SELECT * FROM stock_edit WHERE dealdate = '" + dtpDate.Text + "'";
            if (cmbOffice.SelectedIndex >= 0)
            {
                _sqlstring3 += " AND ocode = " + strNumOffice;
            }

            _sqlstring3 += " AND scode = " + strNumSH;
            _sqlstring3 += " AND remarks LIKE '재고실사%'";

            if (!_IsDeleteAll)
            {
                // Needs rows and a focused handle no greater than the row count.
                if (m_dtTable.Rows.Count <= 0 || dataGrid1.View.FocusedRowHandle > m_dtTable.Rows.Count)
                {
                    MessageBox.Show("선택한 자료가 없습니다. 삭제할 행을 선택하세요.", GMod.GetApplicationProductName());
                    return;
                }

                string _strActQty = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "act_qty").ToString();
                if (_strActQty.Equals("") || _strActQty == string.Empty)
                {
                    MessageBox.Show("삭제할 실사재고가 없습니다.", GMod.GetApplicationProductName());
                    return;
                }

                if (MsgBox.ShowYesNo(string.Format($"선택된 실사재고 및 오차맞춤된 재고수정내역을 정말 삭제 하시겠습니까?", GMod.GetApplicationProductName()), "선택삭제") == MessageBoxResult.No)
                {
                    return;
                }

                string _strPCode1 = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "pcode").ToString();
                // pcode 1 or lower is ignored, the same bound SaveStockCheck uses.
                if (int.Parse(_strPCode1) <= 1)
                {
                    return;
                }

                _sqlstring1 += " AND pcode = " + _strPCode1;
                _sqlstring2 += " AND pcode = " + _strPCode1;
                _sqlstring3 += " AND pcode = " + _strPCode1;
            }
            else
            {
                if (MsgBox.ShowYesNo(string.Format($"{dtpDate.DateTime.ToString("yyyy-MM-dd")}일 해당창고의 모든 실사재고량과 오차맞춤한 자료를 한꺼번에 삭제합니다.\n즉, 재고실사 전으로 되돌립니다.\r\n정말 처리 하시겠습니까?", GMod.GetApplicationProductName()), "전체삭제") == MessageBoxResult.No)
                {
                    return;
                }
            }

            try
            {
                GVar.Db.ExecuteNonQuery(_sqlstring1);

                // The stock_edit rows are read before they are deleted, because their qty values
                // are what reverses the stock.
                DataTable dtPCheck = GVar.Db.GetDataTable(_sqlstring3, true, false);
                if (dtPCheck != null)
                {
                    for (int ik = 0; ik < dtPCheck.Rows.Count; ik++)
                    {
                        double qty = double.Parse(dtPCheck.Rows[ik]["qty"].ToString());
                        StockCurrentTable.UpdateQty(GVar.Db, int.Parse(dtPCheck.Rows[ik]["pcode"].ToString()), (qty * -1), int.Parse(strNumSH), int.Parse(strNumOffice), true);
                    }
                }

                GVar.Db.ExecuteNonQuery(_sqlstring2);
            }
            catch (Exception _e)
            {
                // Errors are reported but the sheet still refreshes, so the grid shows what was
                // actually removed.
                GMod.ExceptionCommon(_e);
            }
            this.RefreshSheet(true);
        }

        /// <summary>
        /// Clears the grid when the load place changes.
        /// </summary>
        private void cmbLoadPlace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.dataGrid1.ItemsSource = null;
        }
        /// <summary>
        /// Recomputes savediff from the row's act_qty and cur_qty and saves it. _idx is handed to
        /// SaveStockCheck as a grid row handle.
        /// </summary>
        private void ChangeSavediff(DataRow _nRow, int _idx)
        {
            double _savediff = 0.0;
            double.Parse(_nRow["act_qty"].ToString());
            _savediff = double.Parse(_nRow["act_qty"].ToString()) - double.Parse(_nRow["cur_qty"].ToString());
            _nRow["savediff"] = _savediff.ToString();
            dataGrid1.BeginDataUpdate();
            SaveStockCheck(_idx);
            dataGrid1.EndDataUpdate();
        }

        /// <summary>
        /// Applies the shared grid focus workaround when this tab is activated.
        /// </summary>
        private void MdiChildCommon_MdiTabActivated(object sender, DockItemActivatedEventArgs ea)
        {
            this.BugFixGridFocus(dataGrid1, cmbOffice);
        }

        private void dataview_ShowingEditor(object sender, DevExpress.Xpf.Grid.ShowingEditorEventArgs e)
        {
        }

        private void dataview_PastingFromClipboard(object sender, DevExpress.Xpf.Grid.PastingFromClipboardEventArgs e)
        {
            // 엑셀에서 CSV resource 불러오기.
            try
            {
                Stream stream = Clipboard.GetData("Csv") as Stream;

                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);

                    // 현재 선택 셀
                    IList<DevExpress.Xpf.Grid.GridCell> sCell = this.dataview.GetSelectedCells();
                    int rowOffset = 0;

                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        var values = line.Split(',');
                        if ((values.Length == 1 && values[0] == "\0") || values == null) break;

                        // 엑셀에서 붙혀넣기时 셀수가 현재 입력셀수보다 크면 오류 발생하여 
                        // CurrentCell에 입력되므로 해당셀을 그리드에 입력하게 함.
                        DevExpress.Xpf.Grid.GridCell cell = sCell[0];
                        // 시작 셀이 act_qty가 아니면 무시함.
                        if (cell.Column.FieldName != "act_qty") break;

                        dataGrid1.SetCellValue(cell.RowHandle + rowOffset, cell.Column, values[0]);

                        rowOffset += 1;
                    }
                    reader.Close();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // Paste errors are shown as a plain message and the paste stops.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Unbound color column. Reading splits the int color_code into bytes in BitConverter's
        /// platform order and uses them as A, R, G, B. On little-endian machines 0x11223344 gives
        /// A=0x44, R=0x33, G=0x22, B=0x11. Writing stores the edited value back into color_code.
        /// </summary>
        private void dataGrid1_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "color_display")
            {
                if (e.IsGetData)
                {
                    byte[] _getColor = BitConverter.GetBytes(int.Parse(e.GetListSourceFieldValue("color_code").ToString()));
                    Color _color = new Color();
                    _color.A = _getColor[0];
                    _color.R = _getColor[1];
                    _color.G = _getColor[2];
                    _color.B = _getColor[3];

                    e.Value = _color;
                }
                else
                {
                    dataGrid1.SetCellValue(dataGrid1.GetRowHandleByListIndex(e.ListSourceRowIndex), "color_code", e.Value);
                }
            }
        }

        #region 부품분류선택
        /// <summary>
        /// Stores the chosen group so InitControls can restore it; a null selection re-saves the
        /// stored value unchanged.
        /// </summary>
        private void cmbProductCategory2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            if (cmbProductCategory2.SelectedValue != null)
            {
                m_cfgForm.SetValue("재고실사_부품그룹1", cmbProductCategory2.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("재고실사_부품그룹1", m_cfgForm.GetValue("재고실사_부품그룹1", "-1"));
            }
        }

        private void cmbProductCategory3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            if (cmbProductCategory3.SelectedValue != null)
            {
                m_cfgForm.SetValue("재고실사_부품그룹2", cmbProductCategory3.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("재고실사_부품그룹2", m_cfgForm.GetValue("재고실사_부품그룹2", "-1"));
            }
        }
        #endregion

        /// <summary>
        /// Deletes every selected row's count after checking delete permission; bound to F4.
        /// </summary>
        private void btnRemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL))
            {
                return;
            }

            this.DeleteStockSelectCheck();
        }

        /// <summary>
        /// Multi-row version of DeleteStockCheck. It collects office, storehouse, date and pcode
        /// for each selected item, then for each product deletes its stock_check row, reverses its
        /// "재고실사" stock_edit quantities in current stock and deletes its stock_edit rows.
        /// </summary>
        private void DeleteStockSelectCheck()
        {
            if (m_dtTable == null || m_dtTable.Rows.Count <= 0)
            {
                MessageBox.Show("삭제할 자료가 없습니다. 조회를 먼저 하세요", GMod.GetApplicationProductName());
                return;
            }

            if (DateTime.Compare(dtpDate.DateTime, GVar.ConfigDB.LastClosingDate) < 0)
            {
                MessageBox.Show("이미 마감된 일자이므로 전표를 변경, 등록 및 삭제 할 수 없습니다.\n처리를 위해선 [마감해제]를 해야 합니다.", GMod.GetApplicationProductName());
                return;
            }

            string _sqlstring1 = string.Empty;
            string _sqlstring2 = string.Empty;
            string _sqlstring3 = string.Empty;


            string strNumOffice = cmbOffice.SelectedValue.ToString();
            string strNumSH = cmbStoreHouses.SelectedValue.ToString();

            if (GVar.ConfigDB.OptUseStockShare)
            {
                strNumOffice = GVar.LoginUser.OfficeCode.ToString();
            }

            if (int.Parse(strNumOffice) <= 0 || int.Parse(strNumSH) <= 0)
            {
                return;
            }

            // Base statements without a WHERE; each loop pass appends the per-product condition to
            // a saved copy.
            _sqlstring1 = string.Format($"DELETE FROM stock_check ");
            _sqlstring2 = string.Format($"DELETE FROM stock_edit ");

            _sqlstring3 += " SELECT * FROM stock_edit WHERE dealdate = '" + dtpDate.Text + "'";
            if (cmbOffice.SelectedIndex >= 0)
            {
                _sqlstring3 += " AND ocode = " + strNumOffice;
            }

            _sqlstring3 += " AND scode = " + strNumSH;
            _sqlstring3 += " AND remarks LIKE '재고실사%'";

            if (m_dtTable.Rows.Count <= 0 || dataGrid1.View.FocusedRowHandle > m_dtTable.Rows.Count)
            {
                MessageBox.Show("선택한 자료가 없습니다. 삭제할 행을 선택하세요.", GMod.GetApplicationProductName());
                return;
            }

            if (MsgBox.ShowYesNo(string.Format($"선택된 실사재고 및 오차맞춤된 재고수정내역을 정말 삭제 하시겠습니까?", GMod.GetApplicationProductName()), "선택삭제") == MessageBoxResult.No)
            {
                return;
            }

            // One row per selected item, holding office, storehouse, formatted date and pcode in
            // columns 0 to 3.
            string[,] _multi = new string[dataGrid1.SelectedItems.Count, 4];
            int k = 0;

            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                _multi[k, 0] = strNumOffice;
                _multi[k, 1] = strNumSH;
                _multi[k, 2] = dtpDate.DateTime.ToString("yyyy-MM-dd");
                _multi[k, 3] = item["pcode"].ToString();
                k += 1;
            }
            ProgressDialog _pDialog = null;
            // A progress dialog appears only when the array holds more than one element.
            if (_multi.Length > 1)
            {
                _pDialog = new ProgressDialog();
                _pDialog.Show(Owner, "삭제중...", _multi.Length);
            }

            try
            {
                string _sqlr1 = _sqlstring1;
                string _sqlr2 = _sqlstring2;
                string _sqlr3 = _sqlstring3;

                // k equals the number of selected items collected above.
                for (int ij = 0; ij < k; ij++)
                {
                    string kt = $" WHERE ocode = {_multi[ij, 0]} AND scode = {_multi[ij, 1]} AND dealdate = '{_multi[ij, 2]}' AND pcode = {_multi[ij, 3]}";
                    _sqlstring1 = _sqlr1 + kt;
                    GVar.Db.ExecuteNonQuery(_sqlstring1);

                    string _aa = $" AND pcode = {_multi[ij, 3]}";
                    // The reversal select is narrowed to this product before reading its
                    // stock_edit rows.
                    _sqlstring3 = _sqlr3 + _aa;

                    DataTable dtPCheck = GVar.Db.GetDataTable(_sqlstring3, true, false);
                    if (dtPCheck != null)
                    {
                        for (int ik = 0; ik < dtPCheck.Rows.Count; ik++)
                        {
                            double qty = double.Parse(dtPCheck.Rows[ik]["qty"].ToString());
                            StockCurrentTable.UpdateQty(GVar.Db, int.Parse(dtPCheck.Rows[ik]["pcode"].ToString()), (qty * -1), int.Parse(strNumSH), int.Parse(strNumOffice), true);
                        }
                    }

                    string _strWhereDel = $" WHERE ocode = {_multi[ij, 0]} AND scode = {_multi[ij, 1]} AND dealdate = '{_multi[ij, 2]}' AND pcode = {_multi[ij, 3]}";
                    _sqlstring2 = _sqlr2 + _strWhereDel;
                    GVar.Db.ExecuteNonQuery(_sqlstring2);

                    if (_pDialog != null)
                        _pDialog.Increase();
                }
            }
            catch (Exception _e)
            {
                GMod.ExceptionCommon(_e);
            }
            finally
            {
                // The dialog is closed even when a statement fails partway.
                if (_pDialog != null)
                    _pDialog.Close();
            }

            this.RefreshSheet(true);

        }

        /// <summary>
        /// A successful customer pick runs the query right away.
        /// </summary>
        private void fbCustomersBuy_AfterFind(object sender, bool succ)
        {
            if (!succ)
                return;

            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// When the selection event reports a negative controller row, a one-shot 100 ms timer
        /// stops itself on its first tick and reopens the cell editor if none is active.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            if (e.ControllerRow < 0)
            {
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                timer.Start();
                timer.Tick += (sender2, args) =>
                {
                    timer.Stop();
                    // 자동 셀 에딧 재호출
                    if (dataview.ActiveEditor == null)
                    {
                        dataview.ShowEditor();
                    }
                };
            }
        }

        private void dataGrid1_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Delegates current-row changes to the grid's own selection handling.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            dataGrid1.RowChangedSelection(e);
        }

        /// <summary>
        /// A left double-click on the name column opens the product edit window for that row's
        /// pcode; rows without a pcode return focus to the grid.
        /// </summary>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            DataRowView _row = dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as DataRowView;
            string strCode = _row.Row["pcode"].ToString();
            if (strCode == string.Empty)
            {
                dataGrid1.Focus();
                return;
            }
            if (dataGrid1.CurrentColumn.FieldName == "name")
            {
                ProductSaveWindow window = new ProductSaveWindow(SaveMode.EDIT);
                window.Owner = this.Owner;
                window.Code = strCode;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Saves the checkbox state and clears the grid; the counted-only filter applies on the
        /// next query.
        /// </summary>
        private void chkShowActQty_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _c = sender as CheckBox;
            if (_c.IsChecked != null)
            {
                m_cfgForm.SetValue("실사재고_수량_입력값_보기", _c.IsChecked.ToString());
                dataGrid1.ItemsSource = null;
            }
        }

        /// <summary>
        /// On OK from the option window, the flags it may have changed are reloaded.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            var ret = new StockCheckOptionWindow(m_cfgForm);
            ret.Owner = this.Owner;
            bool? dialogresult = ret.ShowDialog();

            if (dialogresult == true)
            {
                this.InitFormConfig();
            }
        }

        /// <summary>
        /// Re-reads the buy-price view flag, updating price column visibility and chooser entries,
        /// and the save-all flag from the form config.
        /// </summary>
        private void InitFormConfig()
        {
            m_bBuyPriceView = bool.Parse(m_cfgForm.GetValue("실사재고_최종매입가_보기", "False"));
            if (m_bBuyPriceView)
            {
                dataGrid1.SetColumnHidden("price", false);
                col_price.ShowInColumnChooser = true;
                dataGrid1.SetColumnHidden("tot_price", false);
                col_tot_price.ShowInColumnChooser = true;
            }
            else
            {
                dataGrid1.SetColumnHidden("price", true);
                col_price.ShowInColumnChooser = false;
                dataGrid1.SetColumnHidden("tot_price", true);
                col_tot_price.ShowInColumnChooser = false;
            }

            m_bSaveDiffAll = bool.Parse(m_cfgForm.GetValue("실사재고_오차맞춤_전체선택", "False"));
        }

        /// <summary>
        /// Explains the three cmbPriceType choices (indexes 0, 1 and 2) that btnSaveDiff_Click uses
        /// to price stock_edit rows.
        /// </summary>
        private void btnPriceTypeHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("기본매입가 : 부품의 기본매입가\n최종매입가(단가) : 부품의 마지막 매입전표의 단가\n최종매입가(합계) : 부품의 마지막 매입전표의 합계금액 / 수량");
        }
    }
}
