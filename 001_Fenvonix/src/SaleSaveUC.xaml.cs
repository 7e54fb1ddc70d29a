/*
 * This WPF child window edits maintenance sale slips. A master row has detail lines and detail
 * products, held in separate DataTables and shown in dataGrid1 and dataGrid2, with a fixed
 * four-row summary grid below them. The constructors choose table names and database wrappers by
 * BizMode and read per-user form and grid settings. Window_Loaded then runs LoadedCommon,
 * InitControls and RefreshDataTable in that order, and closes the window as soon as one returns
 * false. RefreshDataTable applies edit authority, clears the screen, reloads the sheet and then
 * refuses customers flagged as trade-stopped.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Fenvonix
{
    /// <summary>
    /// SaleSaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class SaleSaveUC : MdiChildCommon
    {
        #region [ Fields ]

        // 생성자에 전달되는 값( null일 수 있음 )
        Params m_initParm;

		/// <summary>
		/// Starts at -1; CheckTradeStopCustomer passes this value to CustomersTable.IsSaleStopYn
		/// when the loaded customer row is flagged.
		/// </summary>
		int m_ccode = -1;
        int m_car_code = -1;

		/* MST,DET 2개의 테이블을 동시에 관리해야 한다.
		 * 단 oracle db에서는 다중 테이블에 대한 query 동작이 불가능하다.
		 * 따라서 query 시 join 연산을 이용하여 한 개의 테이블 결과만 만들고,
		 * 생성된 쿼리 중에서 _m(master) 필드 및 _d(detail) 필드를 1회만 선택하여
		 * 각 terminal에 mst, det용 DataTable을 별도로 각각 만들고,
		 * grid의 itemsource를 mst, det 별도로 binding 시킨다.
		 * 
		 * 즉, query(join)는 한 번 수행, grid display는 binding mst, det
		 */
		readonly string MST_TABLE_NAME;
		/// <summary>
		/// These readonly names can only be assigned in the constructor, and the shown constructor
		/// assigns them only when the mode is SALE.
		/// </summary>
		readonly string DET_TABLE_NAME;
        readonly string PROD_TABLE_NAME;
        readonly string PAY_TABLE_NAME;

		/// <summary>
		/// Created in the constructor on GVar.Db; the master and detail wrappers also take the
		/// BizMode, while the detail-product wrapper does not.
		/// </summary>
		Fenvonix.DbObject.SaleMstTable m_dbMst;
		Fenvonix.DbObject.SaleDetTable m_dbDet;
		Fenvonix.DbObject.SaleDetProdTable m_dbDetProd;
		DataTable m_dtTableMst;	// m_dtTableMst xml.save한다음 load하면 WriteTimestamp등의 컬럼이 추가됨...
		DataTable m_dtTableDet;
        DataTable m_dtTableDetProd;
		/// <summary>
		/// Built once by InitSpreadSum with a fixed column set and exactly four rows, then bound to
		/// dataGridSum.
		/// </summary>
		DataTable m_dtTableSum;
		/// <summary>
		/// CheckTradeStopCustomer treats null here as no customer loaded and lets the refresh
		/// succeed.
		/// </summary>
		DataRow m_dtRowCust;
        DataTable m_dtFixCategory;

		IConfigManager m_cfgForm;
		IConfigManager m_cfgGrid;

		/// <summary>
		/// Two flags that ClearSheet resets to false together through Array.Clear whenever the
		/// sheet is emptied.
		/// </summary>
		bool[] m_isAsked = new bool[2];
		BizMode m_bizMode;

		List<string> m_ListLimitQtyCheckResult = new List<string>();

		double[] m_total = new double[10];

		/// <summary>
		/// Both sequence values are set back to 0 by ClearSheet.
		/// </summary>
		int m_InsertedSeq1;	// 신규삽입된 행에 대해서 저장한 DataRowView.Row의 RowState 값이 check_timestamp 오류를 내지 않도록 하기 위해서
		int m_InsertedSeq2;	// 신규삽입된 행에 대해서 저장한 DataRowView.Row의 RowState 값이 check_timestamp 오류를 내지 않도록 하기 위해서

		int _lastFoundRowIndex = -1;

		/// <summary>
		/// The constructor fills this with the single col_qty_p column.
		/// </summary>
		DevExpress.Xpf.Grid.GridColumn[] m_qtyColumns;
		/// <summary>
		/// Field-name lists read from the form config and split on ';'. The default
		/// "fname;fcomment;price" yields three names.
		/// </summary>
		string[] m_gridTabStops;
		string[] m_gridTabStops2;
		/// <summary>
		/// Starts false, so a first SetReadOnlyAuth(false) returns early and leaves the controls as
		/// the XAML set them.
		/// </summary>
		bool m_isReadOnlyAuth;
		int m_fbboxType = 0;

		int m_lastMidx = -1;


		Dictionary<string, object> m_args;

		bool m_bTabCheck;
		bool mIsEnter;
		SearchLineFindWindow _SearchLineFindWindow;
		DataTable m_fixFindedTable;
		DataTable m_prodFindedTable;
		bool IsMdiActiveYn;
		string m_ConfigKey1;
		bool m_bShowEditorNo;
		bool m_isClearMstData;
		bool m_refreshMstData;

		#endregion

		#region [ Creator ]

		private bool m_bFirstGridFocus;
		private bool m_bMoveLastRow = false;
		private bool m_bHandleCmbVattype = true;
		/// <summary>
		/// RefreshDataTable passes this to ClearScreen as the keep-customer/car flag.
		/// </summary>
		private bool m_isFirstQuery;
		private bool m_bIsCheckMultiSelectProduct;
		private bool m_bForceCellValueChanged = false;

		/// <summary>
		/// Reset to 0 at the end of the base constructor.
		/// </summary>
		public int NeedRefreshState { get; set; }

        #endregion

		/// <summary>
		/// Set to today's date in the base constructor.
		/// </summary>
		DateTime m_sPrevDate;
		/// <summary>
		/// -1 is written here by the constructor and again by ClearSheet on every clear.
		/// </summary>
		int m_iLastRefreshMidx;

		/// <summary> 외상잔액 </summary>
		private double m_cur_bal = 0;

        private int m_iDivision = 0;

        /// <summary>
        /// Chains to the base constructor first, then stores the params as given. A null value is
        /// replaced with new Params in Window_Loaded. Only this overload turns on m_bShowEditorNo.
        /// </summary>
        public SaleSaveUC(BizMode _bizMode, Params _pa)
            : this(_bizMode)
        {
            m_initParm = _pa;

            m_bShowEditorNo = true;
        }

        /// <summary>
        /// Builds fresh Params carrying only the master index, so every other field keeps its
        /// Params default.
        /// </summary>
        public SaleSaveUC(BizMode _bizMode, int _masterIndex) : this(_bizMode)
        {
            m_initParm = new Params();
            m_initParm.MasterIdx = _masterIndex;
        }

        /// <summary>
        /// Same as the master-index overload, but it also records which detail sequence should
        /// become active after loading.
        /// </summary>
        public SaleSaveUC(BizMode _bizMode, int _masterIndex, int _activeDetailSeq) : this(_bizMode)
        {
            m_initParm = new Params();
            m_initParm.MasterIdx = _masterIndex;
            m_initParm.ActiveDetailSeq = _activeDetailSeq;
        }

        /// <summary>
        /// InitializeComponent must run first, because the lines below read col_qty_p, which comes
        /// from the XAML.
        /// </summary>
        public SaleSaveUC(BizMode _bizMode)
        {
            InitializeComponent();
			m_bizMode = _bizMode;
			m_sPrevDate = DateTime.Today;
			m_iLastRefreshMidx = -1;
            m_qtyColumns = new GridColumn[] { this.col_qty_p };

			// Only SALE sets the title and the table names here.
			if (m_bizMode == BizMode.SALE)
			{
				this.Title = "정비등록";
				MST_TABLE_NAME = "sale_m";
				DET_TABLE_NAME = "sale_d";
                PROD_TABLE_NAME = "sale_d_prod";
                PAY_TABLE_NAME = "receive";
            }

			// The mode name is appended, so SALE gives "전거래수량입력_SALE".
			m_ConfigKey1 = "전거래수량입력_" + m_bizMode.ToString();

			// The control's Name becomes the mode name, such as "SALE".
			this.Name = m_bizMode.ToString();

            m_dbMst = new Fenvonix.DbObject.SaleMstTable(GVar.Db, m_bizMode);
            m_dbDet = new Fenvonix.DbObject.SaleDetTable(GVar.Db, m_bizMode);
            m_dbDetProd = new Fenvonix.DbObject.SaleDetProdTable(GVar.Db);

            // 사용자 설정 읽기
            m_cfgForm = GMod.GetUserConfig("SaleSaveUC_" + _bizMode.ToString(), 1);
            // Form settings are keyed "SaleSaveUC_" plus the mode. Grid settings use the runtime
            // type name plus the mode, giving "SaleSaveUC_SALE" for this class in SALE mode.
            m_cfgGrid = GMod.GetUserGridConfig(this.GetType().Name + "_" + _bizMode.ToString());

            NeedRefreshState = 0;
        }

		#region [ Event Handler ]

		/// <summary>
		/// The order matters: common load, then control setup, then data load. Each step can abort
		/// the window by returning false.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            GridColumn column = null;
            ColumnChooserControl columnChooserControl = FindColumnChooserControl(this.dataGrid1);
            // Takes the fname column out of the column chooser so the user cannot toggle it there.
            // This is skipped when no chooser is found in the visual tree.
            if (columnChooserControl != null) { column = this.dataGrid1.Columns["fname"]; if (column != null) columnChooserControl.Columns.Remove(column); };
            // Guarantees later code can read m_initParm fields even when the params constructor
            // received null.
            if (m_initParm == null)
			{
				this.m_initParm = new Params();
			}

			if (false == base.LoadedCommon(this.m_cfgForm))
			{
				this.Close();
				return;
			}

            if (false == InitControls())
			{
				this.Close();
				return;
			}

			// Loads the master named in the params and activates the requested detail sequence.
			if (false == RefreshDataTable(m_initParm.MasterIdx, m_initParm.ActiveDetailSeq))
			{
				this.Close();
				return;
			}
            
		}
        /// <summary>
        /// Depth-first walk of the visual tree. Each child is tested before its descendants, and
        /// the first ColumnChooserControl met is returned, or null if none exists.
        /// </summary>
        private DevExpress.Xpf.Grid.ColumnChooserControl FindColumnChooserControl(DependencyObject parent)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var courseCheckbox = child as DevExpress.Xpf.Grid.ColumnChooserControl;
                if (courseCheckbox != null)
                {
                    return courseCheckbox;
                }

                var childObElement = FindColumnChooserControl(child);
                if (childObElement != null)
                {
                    return childObElement;
                }
            }
            return null;
        }
        #endregion

        #region [ Event Utility ]

        /// <summary>
        /// Sets up authority-driven options, the date controls, the customer/car finder, combos,
        /// grid formats, the summary table and the category lookup. Its only return is true.
        /// </summary>
        private bool InitControls()
		{
            //권한에 의한 전표유형 설정.
            switch (m_bizMode)
            {
                case BizMode.SALE:
                    break;
                case BizMode.BUY:
                    ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
                    break;
            }
            // With view authority for the summary, the saved hide-mode index is restored. Without
            // it, the index is forced to 1 and the combo is locked.
            if (GVar.Auth.GetValue("SaleSaveUC_ShowSum", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true))
            {
                int cmbHideSumTypeIndex;
                // An unparsable saved value falls back to 3, so "abc" gives index 3.
                if (!int.TryParse(this.m_cfgForm.GetValue("집계숨김설정Index", "3"), out cmbHideSumTypeIndex))
                    cmbHideSumTypeIndex = 3;
                this.cmbHideSumType.SelectedIndex = cmbHideSumTypeIndex;
            }
            else
            {
                this.cmbHideSumType.SelectedIndex = 1;
                this.cmbHideSumType.IsEnabled = false;
            }

            int cmbIndex = 0;
            // A failed parse leaves cmbIndex at 0.
            int.TryParse(m_cfgForm.GetValue("cmbDateKind.SelectedIndex", "0"), out cmbIndex);
            // Empty means the saved date kind and today are used. A 10-character yyyy-MM-dd value
            // selects kind 1 and shows its first 7 characters as the month. Any other value is
            // taken as yyyy-MM, and "-01" is appended to parse the first day.
            if (m_initParm.DealYearMonth == string.Empty)
            {

                cmbDateKind.SelectedIndex = cmbIndex;
                btnDate.Content = DateTime.Today.ToString("yyyy-MM");
                dtpDate.ToDay();
            }
            else if (m_initParm.DealYearMonth.Length == 10)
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

            //거래처, 차량 com port
            CustomerCarFindWindow.Params cfwparam = new CustomerCarFindWindow.Params(string.Empty);
            // The finder may create new entries and is limited to the logged-in user's office.
            cfwparam.IsAllowAddNew = true;
            cfwparam.Ocode = GVar.LoginUser.OfficeCode;
            this.fbCustomerCar.Parms = cfwparam;

            //거래처, 차량 넘어온 코드 셋팅.
            if (m_initParm.CustomerCarCode != 0)
                this.fbCustomerCar.SetTextCode((object)m_initParm.CustomerCarCode, (object)m_initParm.CustomerCarName);

            // Slip search is available only with the BuySaleSearchSlip view authority.
            btnFind.IsEnabled = GVar.Auth.CheckAuth("BuySaleSearchSlip", AuthorityType.VIEW_OR_USE, false, true, false);

            // 콤보박스 초기화
            InitComboBox();
            // InitSpreadSum must precede anything that uses m_dtTableSum. InitFormConfig relies on
            // dataGrid1 columns already existing.
            InitSpread();
            InitSpreadSum();
            InitFormConfig();
            InitFixCategory();
			return true;
		}

		/// <summary>
		/// Fills the three sort choices and restores the saved index, default "0". Each employee
		/// combo gets its own GetGridComboBoxItems call.
		/// </summary>
		private void InitComboBox()
        {
            cmbSort.Items.Clear();
            cmbSort.Items.Add("순번");
            cmbSort.Items.Add("전표번호,정비내용");
            cmbSort.Items.Add("전표번호,정비비고");
            cmbSort.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbSort", "0"));

            //스프레드 그리드 콤보 박스 정의
            cmbColSlipType.ItemsSource = GMod.GetCodeDictionary(26); //26.전표분류명
            cmbColPState.ItemsSource = GMod.GetCodeDictionary(16); //16.구분
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataCreator_Prod.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater_Prod.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColTaxType.ItemsSource = GMod.GetCodeDictionary(4); //4.과세구분명
            cmbColTaxType_Prod.ItemsSource = GMod.GetCodeDictionary(4); //4.과세구분명
            cmbColInputType.ItemsSource = GMod.GetCodeDictionary(7); //7.입력구분
        }

		/// <summary>
		/// Applies the user grid style, then decimal places from ConfigDB. Prices use the price
		/// setting, and amounts use the amount setting. Quantity is formatted only in dataGrid2.
		/// </summary>
		private void InitSpread()
		{
			this.dataGrid1.SetMjStyle(m_cfgGrid, (UserControl)this);
			this.dataGrid2.SetMjStyle(m_cfgGrid, (UserControl)this);

			// 금액 항목들 그리드에 설정
			this.dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, showInColumnChooser: true);
			this.dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);

			this.dataGrid2.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, false, showInColumnChooser: true);
			this.dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, showInColumnChooser: true);
			this.dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
		}

		private void InitSpreadSum()
		{
			// The summary grid uses the top-line cell style and shows no tip window.
			this.dataGridSum.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.CELL_TOPLINE, showTipWindow: false);
			this.dataGridSum.SetColumnTypeNumber("sum_sup", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_vat", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_dc", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_tot", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_tot2", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_tot3", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recv", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recvdc", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recvtot", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recv_cash", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recv_card", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);
			this.dataGridSum.SetColumnTypeNumber("sum_recv_bankbook", GVar.ConfigDB.OptAmtDecNum, false, showInColumnChooser: true);

			// 집계표에 표출하기 위한 테이블 생성
			m_dtTableSum = new DataTable();
			// sum_type holds the row label, and every other column is a double total.
			m_dtTableSum.Columns.Add("sum_type", typeof(string));
			m_dtTableSum.Columns.Add("sum_sup", typeof(double)); //총공급가액.
			m_dtTableSum.Columns.Add("sum_vat", typeof(double)); //총부가세액.
			m_dtTableSum.Columns.Add("sum_dc", typeof(double)); //총할인액.
			m_dtTableSum.Columns.Add("sum_tot", typeof(double)); //총합계금액.
			m_dtTableSum.Columns.Add("sum_tot2", typeof(double)); //과세금합계금액.
			m_dtTableSum.Columns.Add("sum_tot3", typeof(double)); //면세금합계금액.
			m_dtTableSum.Columns.Add("sum_qty", typeof(double)); //총수량.
			m_dtTableSum.Columns.Add("sum_recv", typeof(double)); //수금금액.
			m_dtTableSum.Columns.Add("sum_recvdc", typeof(double)); //수금할인금액.
			m_dtTableSum.Columns.Add("sum_recvtot", typeof(double)); //수금총금액.
			m_dtTableSum.Columns.Add("sum_recv_cash", typeof(double)); //수금현금금액.
			m_dtTableSum.Columns.Add("sum_recv_card", typeof(double)); //수금카드금액.
			m_dtTableSum.Columns.Add("sum_recv_bankbook", typeof(double)); //수금입금금액.

			// Only sum_type is given, so the numeric cells start as DBNull. Rows keep this order
			// at indexes 0 to 3.
			m_dtTableSum.Rows.Add("건");
			m_dtTableSum.Rows.Add("일");
			m_dtTableSum.Rows.Add("월");
			m_dtTableSum.Rows.Add("년");

			// Binds the summary grid to the table built above.
			dataGridSum.ItemsSource = m_dtTableSum;
		}

		private void InitFormConfig()
		{
			// Tab stop is on only when the saved text is exactly "True"; the default "False"
			// leaves it off.
			this.cmbVattype.IsTabStop = m_cfgForm.GetValue("TabStop_세액구분", "False") == ("True");

			this.m_gridTabStops = this.m_cfgForm.GetValue("MainGrid_TabStop2", "fname;fcomment;price").Split(';');
			this.m_gridTabStops2 = this.m_cfgForm.GetValue("MainGrid_TabStop2_1", "pname;qty;price;sup_amt;vat;dc;tot_amt").Split(';');
			// When enabled, the three classification columns are offered in the column chooser;
			// otherwise they are hidden.
			if (m_cfgForm.GetValue("전표분류명표기", "True") == "True")
			{
				this.dataGrid1.Columns.GetColumnByFieldName("fclassnm1").ShowInColumnChooser = true;
				this.dataGrid1.Columns.GetColumnByFieldName("fclassnm2").ShowInColumnChooser = true;
				this.dataGrid1.Columns.GetColumnByFieldName("fclassnm3").ShowInColumnChooser = true;
			}
			else
			{
				this.dataGrid1.SetColumnHidden("fclassnm1", true);
				this.dataGrid1.SetColumnHidden("fclassnm2", true);
				this.dataGrid1.SetColumnHidden("fclassnm3", true);
			}
		}

		private void InitFixCategory()
		{
			string sql = string.Empty;
			// Flattens the category hierarchy by level. A level 0 row puts its name in fclassnm1.
			// A level 1 row puts cate1_name in fclassnm1 and its own name in fclassnm2. A level 2
			// row fills all three with cate1_name, cate2_name and its name.
			sql = " SELECT CASE lv WHEN 0 THEN name WHEN 1 THEN cate1_name WHEN 2 THEN cate1_name END AS fclassnm1, CASE lv WHEN 0 THEN '' WHEN 1 THEN name WHEN 2 THEN cate2_name END AS fclassnm2, CASE lv WHEN 0 THEN '' WHEN 1 THEN '' WHEN 2 THEN name END AS fclassnm3, code";
			sql += " FROM fix_category";
			m_dtFixCategory = GVar.Db.GetDataTable(sql, true, false);
		}

		/// <summary>
		/// Edit authority is re-evaluated only when a specific master is requested. With -1 the
		/// previous read-only state stays. It returns false if RefreshSheet or the trade-stop check
		/// fails.
		/// </summary>
		public bool RefreshDataTable(int _midx, int _activeSeq = -1, int _activeMidx = -1)
		{
			if (_midx != -1)
			{
				this.SetReadOnlyAuth(!GVar.Auth.GetValue("SaleSaveUC", m_bizMode.ToString(), AuthorityType.EDIT, false, true));
			}
			ClearScreen(m_isFirstQuery);
			if (false == RefreshSheet(_midx, _activeSeq, _activeMidx, false))
			{
				return false;
			}
			if(false == CheckTradeStopCustomer())
			{
				return false;
			}
			return true;
		}

		private bool CheckTradeStopCustomer()
		{
			// Passes immediately when no customer is loaded or the row is not flagged. Only
			// flagged customers cost a database lookup.
			if ((m_dtRowCust == null) || (((bool)m_dtRowCust["tradestop_yn"]) == false))
				return true;

			if(CustomersTable.IsSaleStopYn(GVar.Db, m_ccode) == true)
			{
				// A sale-stopped customer clears everything, including the customer/car selection.
				this.ClearScreen(false);
				// Focus is queued on the dispatcher, so it runs after the current load and clear
				// work finishes.
				this.Dispatcher.BeginInvoke((Action)(() =>
				{
					this.fbCustomerCar.Focus();
				}));
				return false;				
			}
			return true;
		}

        #region [ Control UI Setting ]
        /// <summary>
        /// 읽기만 가능/가능
        /// </summary>
        /// <param name="_isReadOnly"></param>
        private void SetReadOnlyAuth(bool _isReadOnly)
		{
			// Repeated calls with the same state return early and do not re-toggle the panels.
			if (m_isReadOnlyAuth == _isReadOnly)
				return;
			
			m_isReadOnlyAuth = _isReadOnly;
			this.SetInputEnabled(!_isReadOnly);
		}

		private void SetInputEnabled(bool _isEnabled)
		{
			// Covers the master input panel and editing in both grids' views.
			this.panelMaster.IsEnabled = _isEnabled;
			this.tableView1.AllowEditing = _isEnabled;
			this.tableView2.AllowEditing = _isEnabled;
		}

		private void ClearScreen(bool _isKeepCustomerCar)
		{
            // The sheet and the master data are always cleared. Customer and car are cleared only
            // when the flag is false.
            ClearSheet();
            if (!_isKeepCustomerCar)
            {
                fbCustomerCar.ClearTextAndCode();
                ClearCustomerInfo(true);
            }
            ClearMstData();
            
		}

		private void ClearSheet()
		{
            // DeleteEmptyMasters runs before the tables are emptied. The null checks cover calls
            // made before any data has been loaded.
            DeleteEmptyMasters();
            if (m_dtTableMst != null) m_dtTableMst.Clear();
            if (m_dtTableDet != null) m_dtTableDet.Clear();
            dataGrid1.FilterString = string.Empty;

			// Beyond the tables, this resets the filter, asked flags, inserted-row sequences,
			// first-focus flag, last refreshed master and the balance label.
			Array.Clear(m_isAsked, 0, m_isAsked.Length);

			m_InsertedSeq1 = 0;
			m_InsertedSeq2 = 0;
			m_bMoveLastRow = false;
			m_bFirstGridFocus = true;
			m_iLastRefreshMidx = -1;
			txtPreBala.Content = "";
		}
        #endregion
        #endregion [ Event Handler ]

     }
}
