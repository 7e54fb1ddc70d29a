/*
 * Searches purchase or sales slips and lets the user open, return, re-date or delete them. The
 * constructor picks the master, detail and payment table names from the BizMode and loads per-user
 * form and grid settings. Loaded sets up the controls, and ContentRendered runs the first
 * RefreshSheet, whose aggregated query fills dataGrid1. Moving the current row loads that slip's
 * detail lines into dataGrid2 and its payment lines into dataGrid3. Selection returns the midx
 * when the window runs modally and otherwise opens an editor. The bulk date change and bulk delete
 * first drop selected rows that permissions or slip state exclude.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
	/// <summary>
	/// 매입/매출전표 검색창
	/// </summary>
	public partial class SaleFindWindow : Window
	{
		/// <summary>
		/// The integer value becomes part of the config key. ACNT_MANAGE also forces an ascending
		/// sort, while DEFAULT takes the sort order from the "정렬" setting.
		/// </summary>
		public enum WinModeTypes { DEFAULT, ACNT_MANAGE }

		/// <summary>
		/// Stays -1 until DataSelect runs inside a modal loop; it then holds the chosen row's midx.
		/// </summary>
		public int ResultMasterIdx { get; private set; }			// 수정시 선택된 전표자료의 MasterIdx
		public DataRow ResultDataRow { get; private set; }			// 수정시 선택된 전표자료의 DataRow

		/// <summary>
		/// Holds the period that was last searched. A date1 of DateTime.MinValue means nothing has
		/// been saved yet, and InitFormConfig then falls back to the default term setting.
		/// </summary>
		class LastCondition
		{
			public DateTime date1, date2;

			public LastCondition()
			{
				this.date1 = DateTime.MinValue;
			}
		}
		/// <summary>
		/// Static, so every instance of this window in the process shares it. It is keyed by
		/// m_cfgForm.GetID(), which keeps BUY, SALE and each window mode apart.
		/// </summary>
		static Dictionary<string, LastCondition> m_lastConditions = new Dictionary<string, LastCondition>();
		/// <summary>
		/// Refers to the dictionary's own entry, so the dates written in Window_Closing are seen by
		/// the next window that has the same config ID.
		/// </summary>
		LastCondition m_lastCondition;

		/// <summary>
		/// Saved together with the row heights. InitFormConfig restores saved heights only when the
		/// stored version equals this value, so changing the constant makes old layouts be ignored.
		/// </summary>
		const string GRID1_GRIDSPLITTER_VERSION = "1";

		/// <summary>
		/// These three names are fixed in the constructor from the BizMode and are spliced into the
		/// SQL text built in this class.
		/// </summary>
		readonly string MST_TABLE_NAME;
		readonly string DET_TABLE_NAME;
		readonly string PAY_TABLE_NAME;		// [매출]에서는 받은금액, [매입]에서는 지급금액을 가짐.

		/// <summary>
		/// m_dtMast is the search result bound to dataGrid1; m_dtDet and m_dtRecv hold the focused
		/// slip's detail and payment rows. Each table is disposed before it is replaced.
		/// </summary>
		DataTable m_dtMast, m_dtDet, m_dtRecv;

		//--------------------------------------------------------------------------

		BizMode m_bizMode;
		/// <summary>
		/// Customer and car codes passed by the caller, where 0 means none. When set, the finder
		/// boxes are prefilled, deal-number searches also filter by them, and
		/// txtDealListNum_TextChanged does not toggle those boxes.
		/// </summary>
		int m_parmCustCode, m_parmCarCode;

		//--------------------------------------------------------------------------

		WinModeTypes m_modeType;
		/// <summary>
		/// m_cfgForm stores the search options, period and splitter layout. m_cfgGrid is created
		/// from m_cfgForm's ID and holds the grid layouts.
		/// </summary>
		IConfigManager m_cfgForm;
		IConfigManager m_cfgGrid;

		/// <summary>
		/// When true, Window_Closing sets DialogResult to true so the caller of ShowDialog sees a
		/// positive result.
		/// </summary>
		bool m_bDoneAcnt;
		int m_iOcode;
		/// <summary>
		/// Filled in RefreshSheet2 from employees.scode for the logged-in user, but only when
		/// OptLoadplaceByStore is on.
		/// </summary>
		int m_iLoadPlaceScode;
		/// <summary>
		/// Error rows for the bulk actions. Each bulk action clears it, SetErrDataTable appends to
		/// it, and ShowErrDataTable displays it.
		/// </summary>
		DataTable m_dtTable_Err;

		/// <summary>
		/// Opens with no customer or car filter in DEFAULT mode.
		/// </summary>
		public SaleFindWindow(BizMode _bizMode, int _iOcode = -1)
			: this(_bizMode, 0, 0, WinModeTypes.DEFAULT, _iOcode)
		{
			
		}
		/// <summary>
		/// Opens with the customer and car prefilled, in DEFAULT mode.
		/// </summary>
		public SaleFindWindow(BizMode _bizMode, int _customerCode, int _carCode, int _iOcode = -1)
			: this(_bizMode, _customerCode, _carCode, WinModeTypes.DEFAULT, _iOcode)
		{
		}

		// 거래처원장에서 접속시..
		public int m_iPart = -1;
		/// <summary>
		/// The other constructors chain here. InitializeComponent must run first because later
		/// steps and the load handlers use the named controls.
		/// </summary>
		public SaleFindWindow(BizMode _bizMode, int _customerCode, int _carCode, WinModeTypes _methodType, int _iOcode = -1)		// 거래처관리 전표탭에서 접속시..
		{
			InitializeComponent();
			//본사 정비내역 조회조건 추가
			m_iOcode = GVar.LoginUser.OfficeCode;
			// -1 and null tell a caller that reads these after ShowDialog that nothing was chosen.
			this.ResultMasterIdx = -1;
			this.ResultDataRow = null;

			this.m_bDoneAcnt = false;
			this.m_bizMode = _bizMode;
			//------------------------------------------------
			if (this.m_bizMode == BizMode.BUY)
			{
				// Only the BUY branch sets Title.
				this.Title = "매입전표 검색";
				this.Name = BizMode.BUY.ToString();
				this.MST_TABLE_NAME = "buy_m";
				this.DET_TABLE_NAME = "buy_d";
				this.PAY_TABLE_NAME = "payment";
			}
			else
			{
				// Every mode other than BUY falls into this branch and uses the sale tables.
				this.Name = BizMode.SALE.ToString();
				this.MST_TABLE_NAME = "sale_m";
				this.DET_TABLE_NAME = "sale_d";
				this.PAY_TABLE_NAME = "receive";
			}
			//------------------------------------------------
			this.m_parmCustCode = _customerCode;
			this.m_parmCarCode = _carCode;
			this.m_modeType = _methodType;

			// Example: BizMode.SALE in DEFAULT mode gives the key "SaleFindWindow_SALE_0", and BUY
			// in ACNT_MANAGE mode gives "SaleFindWindow_BUY_1".
			this.m_cfgForm = GMod.GetUserConfig($"{this.GetType().Name}_{_bizMode.ToString()}_{((int)this.m_modeType).ToString()}", 1);
			// The grid settings take the form's ID, so both stores share one key.
			this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());

			// Creates the entry lazily, so later windows with the same ID reuse the same
			// LastCondition.
			if (!m_lastConditions.ContainsKey(this.m_cfgForm.GetID()))
				m_lastConditions.Add(this.m_cfgForm.GetID(), new LastCondition());
			this.m_lastCondition = m_lastConditions[this.m_cfgForm.GetID()];

			// InitControls replaces this with a fresh copy of the empty error table.
			this.m_dtTable_Err = null;
		}

		//--------------------------------------------------------------------------

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the common load step fails, the window closes before any control is initialised.
			if (!GMod.WindowLoadedCommon(this, this.m_cfgForm))
			{
				this.Close();
				return;
			}

			// If initialisation fails, the window closes instead of showing half-configured grids.
			if (!this.InitControls())
			{
				this.Close();
				return;
			}
		}
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// The query runs here, after Loaded has restored the period and set up the grids, so
			// the first search uses the restored settings.
			this.RefreshSheet();

			// When enabled, "기본커서위치" values 0 to 4 focus the customer box, master remarks, detail
			// remarks, deal number or employee box; any other value leaves focus unchanged.
			if (bool.Parse(this.m_cfgForm.GetValue("기본커서사용여부", false.ToString())))
			{
				switch (GMod.ConvertToInt(this.m_cfgForm.GetValue("기본커서위치", "0")))
				{
					case 0:
						this.fbCustomer.Focus();
						break;

					case 1:
						this.txtMstRemarks.Focus();
						break;

					case 2:
						this.txtDetRemarks.Focus();
						break;

					case 3:
						this.txtDealListNum.Focus();
						break;

					case 4:
						this.fbEmployee.Focus();
						break;
				}
			}
		}
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The period goes into the shared LastCondition only when "최종검색일유지" is "True";
			// otherwise the earlier saved values stay.
			if (this.m_cfgForm.GetValue("최종검색일유지", "False") == "True")
			{
				this.m_lastCondition.date1 = this.termDate.SelectedDate1;
				this.m_lastCondition.date2 = this.termDate.SelectedDate2;
			}

			// The version is written with the heights so InitFormConfig can tell they match the
			// current layout. Row 1 is not saved.
			this.m_cfgForm.SetValue("grid1.LayoutVer", GRID1_GRIDSPLITTER_VERSION);
			this.m_cfgForm.SetValue("grid1.Row[0].Height", this.grid1.RowDefinitions[0].Height.Value.ToString());
			this.m_cfgForm.SetValue("grid1.Row[2].Height", this.grid1.RowDefinitions[2].Height.Value.ToString());

			GMod.WindowClosingCommon(this, this.m_cfgForm);

			// Each grid saves its own layout through m_cfgGrid.
			this.dataGrid1.MjSaveLayout();
			this.dataGrid2.MjSaveLayout();
			this.dataGrid3.MjSaveLayout();

			// Reports success to the ShowDialog caller when m_bDoneAcnt is set.
			if (this.m_bDoneAcnt)
				this.DialogResult = true;
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F5, F7, F8 and Escape act only without modifiers. With a modifier, break lets the
			// key pass on unhandled; setting Handled keeps child controls from also reacting.
			switch (e.Key)
			{
				case Key.F5: { if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break; this.btnQuery.PerformClick();	e.Handled = true; return; }
				case Key.F7: { if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break; this.btnPrint.PerformClick();	e.Handled = true; return; }
				case Key.F8: { if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break; this.btnExcel.PerformClick();	e.Handled = true; return; }

				case Key.Escape: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break; this.btnClose.PerformClick();	e.Handled = true; return;
			}
		}

		private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
		{
			// An empty result or lost focus gives a null item, which clears the lower grids
			// instead of querying.
			if (e.NewItem == null)
			{
				this.ClearDetailGrids();
				return;
			}

			this.RefreshSheet2(e.NewItem as DataRowView);
		}
		private void dataView1_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
		{
			// Only a left double-click opens or returns the slip.
			if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;
			btnSelect.PerformClick();
		}
		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Enter selects the slip; Handled stops the grid from also moving to the next row.
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				btnSelect.PerformClick();
			}
		}

		private void btnOption_Click(object sender, RoutedEventArgs e)
		{
			// The option window edits m_cfgForm directly. On OK, InitFormConfig(true) resets the
			// period from the default term and re-queries.
			SaleFindOptionWindow win = new SaleFindOptionWindow(this.m_cfgForm, this.m_bizMode);
			win.Owner = this.Owner;
			if (win.ShowDialog() == true)
				this.InitFormConfig(true);
		}
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			// Printing requires the (GV)PrintYn permission.
			if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false) == false)
			{
				ZalneVia.MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
				return;
			}

			MjDataGridPrintContent print = new MjDataGridPrintContent();
			print.Header.Title = this.Title;
			print.Header.LeftText = GVar.LoginUser.OfficeName;
			print.Header.CenterText = "( 기간: 2000-01-01 ~ 2010-01-01 )";
			// Overwrites the placeholder above with the actual selected period.
			print.Header.CenterText = string.Format("( 기간: {0} ~ {1} )", this.termDate.SelectedDate1.ToShortDateString(), this.termDate.SelectedDate2.ToShortDateString());
			print.IsLandscape = true;
			this.dataGrid1.PrintDialog(print);
		}
		private void btnExcel_Click(object sender, RoutedEventArgs e)
		{
			GMod.ExportToExcel(this.dataGrid1);
		}
		private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
			this.RefreshSheet();
		}
		private void btnSelect_Click(object sender, RoutedEventArgs e)
		{
			this.DataSelect();
		}
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		private void RadioButton_Click(object sender, RoutedEventArgs e)
		{
			// Stores 1 when rdoLimit1 is checked, otherwise 0, so InitControls can restore it.
			// Re-querying matters because rdoLimit0 with a visible pnlDataLimit caps the result at
			// 10 rows.
			int iIndex = 0;
			if (rdoLimit1.IsChecked == true)
				iIndex = 1;

			this.m_cfgForm.SetValue("rdoLimit_Index", iIndex.ToString());
						
			this.btnQuery.PerformClick();
		}
		private void fb_AfterFind(object sender, bool succ)
		{
			// A failed lookup does not re-query.
			if (!succ) return;
			this.btnQuery.PerformClick();
		}
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the query and then puts focus back on this text box, because RefreshSheet
			// moves focus to the grid when rows are found. Other keys go to MyMoveFocus.
			System.Windows.Controls.TextBox txt = sender as System.Windows.Controls.TextBox;
			if (e.Key == Key.Return)
			{
				this.btnQuery.PerformClick();
				e.Handled = true;
				txt.Focus();
			}
			else
			{
				ControlsUtil.MyMoveFocus(sender, e, false);
			}
		}
		private void txtDealListNum_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// A deal-number search ignores the period and the other filters (see RefreshSheet), so
			// those controls are disabled while the box has text. Comparing with
			// termDate.IsEnabled makes the toggle run only when the text changes between empty and
			// non-empty.
			bool enabled = (this.txtDealListNum.Text == string.Empty);
			if (this.termDate.IsEnabled != enabled)
			{
				this.termDate.IsEnabled = enabled;
				if (m_parmCustCode == 0)
					this.fbCustomer.IsEnabled = enabled;
				if (m_parmCarCode == 0)
					this.fbCustomerCar.IsEnabled = enabled;
				this.cmbReceiptYn.IsEnabled = enabled;
				this.cmbTaxYn.IsEnabled = enabled;
				this.txtMstRemarks.IsEnabled = enabled;
				this.txtDetRemarks.IsEnabled = enabled;
			}

		}
		//--------------------------------------------------------------------------
		//--------------------------------------------------------------------------

		private bool InitControls()
		{
			//------------------------------------------------
			if (this.m_cfgForm.GetValue("rdoLimit_Index", "0") == "1")
				this.rdoLimit1.IsChecked = true;

			//------------------------------------------------
			CustomersFindWindow.Params fbparms = new CustomersFindWindow.Params("");
			// The customer finder searches within the same BizMode as the slips.
			fbparms.BizMode = this.m_bizMode;
			this.fbCustomer.Parms = fbparms;
			// Prefills the customer box from the code passed in; codes of 0 or below leave it
			// empty.
			if (this.m_parmCustCode > 0) this.fbCustomer.FindNameByCode(this.m_parmCustCode.ToString(), GVar.Db);

			// The car filter exists only for SALE. BUY hides its panel, so fbCustomerCar.Code
			// stays empty there.
			switch (this.m_bizMode)
			{
				case BizMode.BUY:
					this.spCustomerCar.Visibility = Visibility.Collapsed;
					break;

				case BizMode.SALE:
					if (this.m_parmCarCode > 0) this.fbCustomerCar.FindNameByCode(this.m_parmCarCode.ToString(), GVar.Db);
					this.spCustomerCar.Visibility = Visibility.Visible;
					break;
			}

			//------------------------------------------------
			this.InitSpread1();
			this.InitSpread2();
			this.InitSpread3();

			this.InitFormConfig(false);
			//------------------------------------------------

			if(m_bizMode == BizMode.BUY && !GVar.Auth.IsShowBuyPrice)
			{
				dataGrid1.SetColumnHidden("sumsup", true);
				dataGrid1.SetColumnHidden("sumvat", true);
				dataGrid1.SetColumnHidden("sumtot", true);
				dataGrid1.SetColumnHidden("sumrecv", true);
				dataGrid1.SetColumnHidden("balance", true);

				dataGrid2.SetColumnHidden("price", true);
				dataGrid2.SetColumnHidden("sup_amt", true);
				dataGrid2.SetColumnHidden("vat", true);
				dataGrid2.SetColumnHidden("tot_amt", true);
				dataGrid3.SetColumnHidden("amount", true);
			}

			// In BUY mode the payment columns are relabelled as paid-out amount and unpaid
			// balance, and the deal-number and receipt filters and the tax column are hidden.
			if(this.m_bizMode == BizMode.BUY)
			{
				this.col_sumrecv.Header = "출금액";
				this.col_balance.Header = "건별미불";
				this.pnlDealListNum.Visibility = Visibility.Collapsed;
				this.pnlReceiptYn.Visibility = Visibility.Collapsed;
				this.dataGrid1.SetColumnHidden("tax_yn", true);
			}
			if(GVar.Auth.IsVisibleCustBuyInfo == false)
			{
				//거래처 양담여부
				this.dataGrid2.SetColumnHidden("cust_buy_name", true);
			}

			//------------------------------------------------
			this.m_dtTable_Err = GMod.GetErrEmptyTable().Copy();


			return true;
		}
		/// <summary>
		/// The period comes from the default term setting when refreshing, when "최종검색일유지" is off,
		/// or when nothing is saved yet (date1 is MinValue). Otherwise it is restored from
		/// LastCondition. Example: with the option on and an earlier window closed on a one-month
		/// range, that range comes back.
		/// </summary>
		private void InitFormConfig(bool _isRefresh)
		{
			if (_isRefresh || this.m_cfgForm.GetValue("최종검색일유지", "False") == "False" || this.m_lastCondition.date1 == DateTime.MinValue)
			{
				TermSettingType enumTermType;
				// The default is TODAY written as its number (format "D"). Enum.TryParse accepts
				// either the number or the name, and any failure falls back to TODAY.
				if (!Enum.TryParse<TermSettingType>(this.m_cfgForm.GetValue("기본검색기간1", TermSettingType.TODAY.ToString("D")), out enumTermType))
					enumTermType = TermSettingType.TODAY;

				GMod.ApplyTermSetting(enumTermType, this.termDate);
			}
			else
			{
				this.termDate.SelectedDate1 = this.m_lastCondition.date1;
				this.termDate.SelectedDate2 = this.m_lastCondition.date2;
			}

			//------------------------------------------------
			string gloayout_version = this.m_cfgForm.GetValue("grid1.LayoutVer", "");
			if (gloayout_version == string.Empty)
			{
				this.m_cfgForm.SetValue("grid1.LayoutVer", GRID1_GRIDSPLITTER_VERSION);
			}
			else if (gloayout_version == GRID1_GRIDSPLITTER_VERSION)
			{
				// Only rows 0 and 2 are restored, and row 1 is skipped. The default "-1" fails the
				// r > 0 test, so a missing key keeps the markup height. Example: a saved "2.5"
				// becomes a 2.5* star height.
				for (int i = 0; i < 3; i++)
				{
					if (i == 1) continue;
					double r;
					if (double.TryParse(this.m_cfgForm.GetValue(string.Format("grid1.Row[{0}].Height", i), "-1"), out r) && r > 0)
						this.grid1.RowDefinitions[i].Height = new GridLength(r, GridUnitType.Star);
				}
			}
			//------------------------------------------------

			if (_isRefresh) this.btnQuery.PerformClick();
		}
		//--------------------------------------------------------------------------

		/// <summary>Grid1 초기화</summary>
		private void InitSpread1()
		{
			// Configures the slip list: lookup combos, number formats, the optional totals footer,
			// and the mode-specific columns and headers.
			dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT, MjDataGrid.CustomSummaryType.NONE, true);

			// Both audit combos get their own item list from EmployeesTable.
			this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

			// The keys are boxed as long. The values 0, 1 and 2 match the tax_yn codes computed in
			// RefreshSheet: no detail line has a taxno, some do, or all do.
			Type itemType = typeof(long);
			var source = new List<KeyValuePair<object, string>>();
			source.Add(new KeyValuePair<object, string>(Convert.ChangeType(0, itemType), "미발행"));
			source.Add(new KeyValuePair<object, string>(Convert.ChangeType(1, itemType), "부분발행"));
			source.Add(new KeyValuePair<object, string>(Convert.ChangeType(2, itemType), "발행"));
			this.cmbColTaxYn.ItemsSource = source;

			if (this.m_bizMode == BizMode.BUY)
			{
				this.dataGrid1.SetColumnHidden("dealnum", true);
				this.dataGrid1.SetColumnHidden("receipt_yn_text", true);
			}

			// Summed amounts use the OptAmtDecNum decimal setting.
			dataGrid1.SetColumnTypeNumber("sumqty", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("sumsup", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("sumvat", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("sumtot", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("sumrecv", GVar.ConfigDB.OptAmtDecNum, false, true, true, false);
			dataGrid1.SetColumnTypeNumber("balance", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);

			// The totals row appears only with the SaleSaveUC_ShowSum permission for this mode;
			// otherwise the footer is switched off.
			if (GVar.Auth.GetValue("SaleSaveUC_ShowSum", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false))
			{
				dataGrid1.AddTotalSummary("cnt", 0, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("sumqty", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("sumsup", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("sumvat", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("sumtot", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("sumrecv", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
				dataGrid1.AddTotalSummary("balance", GVar.ConfigDB.OptAmtDecNum, SummaryItemType.Sum);
			}
			else
			{
				this.dataView1.ShowTotalSummary = false;
			}

			// receipt_print_cnt is always hidden and cannot be brought back through the column
			// chooser.
			this.dataGrid1.Columns.GetColumnByFieldName("receipt_print_cnt").Visible = false;
			this.dataGrid1.Columns.GetColumnByFieldName("receipt_print_cnt").ShowInColumnChooser = false;

			//[정비]모드이면, 정비된 카운트 제거
			switch (this.m_bizMode)
			{
				// BUY hides the car columns and labels the party as a trading partner.
				case BizMode.BUY:
					dataGrid1.SetColumnHidden("car_number", true);
					dataGrid1.SetColumnHidden("car_name", true);
					this.dataGrid1.Columns["comp_name"].Header = "거래처명";
					this.dataGrid1.Columns["comp_alias"].Header = "거래처약칭";
					break;

				// SALE hides the quantity total and labels the party as a customer.
				case BizMode.SALE:
					dataGrid1.SetColumnHidden("sumqty", true);
					this.dataGrid1.Columns["comp_name"].Header = "고객명";
					this.dataGrid1.Columns["comp_alias"].Header = "고객별칭";
					break;
			}
		}
		/// <summary>Grid2 초기화</summary>
		private void InitSpread2()
		{
			// Quantity and unit price use OptPriceDecNum; amounts use OptAmtDecNum.
			dataGrid2.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT, MjDataGrid.CustomSummaryType.NONE, true);

			dataGrid2.SetColumnTypeNumber("qty",     GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
			dataGrid2.SetColumnTypeNumber("price",   GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
			dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid2.SetColumnTypeNumber("vat",     GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid2.SetColumnTypeNumber("dc",      GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);


			//[정비]모드이면, 품번,품명,규격,수량 관련 컬럼은 숨김
			switch (this.m_bizMode)
			{
				// BUY hides the file and state columns.
				case BizMode.BUY:
					//[정비샵] 최근수정파일 컬럼 숨김
					dataGrid2.SetColumnHidden("fname", true);
					dataGrid2.SetColumnHidden("fcomment", true);
					dataGrid2.SetColumnHidden("state", true);
					break;

				// SALE hides the product code, name, spec, unit and quantity columns.
				case BizMode.SALE:
					dataGrid2.SetColumnHidden("pcode1", true);
					dataGrid2.SetColumnHidden("pcode2", true);
					dataGrid2.SetColumnHidden("qty", true);
					dataGrid2.SetColumnHidden("pname", true);
					dataGrid2.SetColumnHidden("pnorm", true);
					dataGrid2.SetColumnHidden("punit", true);
					dataGrid2.SetColumnHidden("qty", true);
					break;
			}
		}
		/// <summary>Grid3 초기화</summary>
		private void InitSpread3()
		{
			// The payment grid needs only its amount formatted.
			dataGrid3.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.DEFAULT, MjDataGrid.CustomSummaryType.NONE, true);

			dataGrid3.SetColumnTypeNumber("amount", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
		}

		//--------------------------------------------------------------------------

		private void RefreshSheet()
		{
			// The length is checked on the raw text, which still contains any hyphens. Example:
			// "123456-7890-12" has 14 characters and passes, while "1234567" is rejected and the
			// box regains focus.
			if (this.txtDealListNum.Text != string.Empty)
			{
				if (this.txtDealListNum.Text.Length < 12)
				{
					MsgBox.ShowInformation("거래번호 전체를 다 입력해야 조회가능합니다.");
					this.txtDealListNum.Focus();
					return;
				}
			}
			// strWhere is built once and reused in the outer query and in the SALE dp and molit
			// subqueries, so all of them cover the same slips. It always starts with WHERE, so the
			// later clauses can start with AND.
			string strWhere = string.Empty;
			if (this.txtDealListNum.Text != string.Empty)
			{
				// In deal-number mode the hyphens are stripped and only the number is matched.
				// Customer and car are added only when the caller supplied them, and the period
				// and other filters do not apply.
				strWhere += string.Format(" WHERE m.dealnum = '{0}'", GVar.Db.AddSlashes(this.txtDealListNum.Text.Replace("-", "")));

				if (this.m_parmCustCode > 0 && this.fbCustomer.Code != string.Empty)
					strWhere += string.Format(" AND m.ccode = {0}", this.fbCustomer.Code);
				if (this.m_parmCarCode > 0 && this.fbCustomerCar.Code != string.Empty)
					strWhere += string.Format(" AND m.car_code = {0}", this.fbCustomerCar.Code);

			}
			else
			{
				// In period mode, BETWEEN includes both ends of termDate's range.
				strWhere += string.Format(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", this.termDate.Text1, this.termDate.Text2);
				if (this.fbCustomer.Code != string.Empty)
					strWhere += string.Format(" AND m.ccode = {0}", this.fbCustomer.Code);
				if (this.fbCustomerCar.Code != string.Empty)
					strWhere += string.Format(" AND m.car_code = {0}", this.fbCustomerCar.Code);

				// Index 0 means no filter. Index 1 gives index - 1 = 0, which is false (not
				// issued), and index 2 gives true.
				if (this.cmbReceiptYn.SelectedIndex > 0) strWhere += string.Format(" AND m.receipt_yn = {0}", Convert.ToBoolean(this.cmbReceiptYn.SelectedIndex - 1));
				if (this.txtMstRemarks.Text != string.Empty)
					strWhere += string.Format(" AND m.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(this.txtMstRemarks.Text));
				// Filtering on d before grouping means the counts and sums below cover only the
				// detail lines whose remarks match.
				if (this.txtDetRemarks.Text != string.Empty)
					strWhere += string.Format(" AND d.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(this.txtDetRemarks.Text));

				// e is joined through c.charge_code, so this filters by the employee in charge of
				// the customer.
				if (this.fbEmployee.Code != "")
					strWhere += string.Format(" AND e.code = {0}", GVar.Db.AddSlashes(this.fbEmployee.Code));
			}

			
			// 현재로그인본사조회
			strWhere += string.Format(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);

			// 거래선명에 배차된 고객만 전표 조회되던 것 수정
			// <권한적용여부[(GV)OtherCustCharge_3CS]는 아래와 같이 다수 EXE에 적용>
			if (!GVar.Auth.GetValue("(GV)OtherCustCharge_3CS", AuthorityType.VIEW_OR_USE, false))
				strWhere += string.Format(" AND c.charge_code = {0}", GVar.LoginUser.UserCode);

			// Part 5 and part 6 both limit detail lines to slip_type 2, which also narrows the
			// sums and counts.
			if (m_iPart == 6)
			{
				strWhere += string.Format(" AND d.slip_type = 2");
			}
			else if (m_iPart == 5)
			{
				strWhere += string.Format(" AND d.slip_type = 2");
			}

			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT m.midx, m.dealdate, m.dealnum, m.ccode, m.remarks");
			sbSql.Append(", m.ocode, m.dealseq, m.receipt_date");	//본사
			sbSql.Append(", m.receipt_yn");
			sbSql.Append(", m.data_created, m.data_creator, m.data_updated, m.data_updater");
			sbSql.Append(", c.comp_name, c.comp_alias, c.ceo_name");

			if (m_bizMode == BizMode.SALE) sbSql.Append(", m.car_code, m.km");

			if (m_bizMode == BizMode.SALE)
			{
				// SALE adds the totals of the slip's sale_d_prod rows (from dp) to the detail
				// totals; IFNULL counts a slip without such rows as 0.
				sbSql.Append(", COUNT(*) AS cnt, SUM(d.sup_amt) + IFNULL(dp.sup_amt, 0) AS sumsup, SUM(d.vat) + IFNULL(dp.vat, 0) AS sumvat, SUM(d.tot_amt) + IFNULL(dp.tot_amt, 0) AS sumtot");
			}
			else
			{
				// BUY also totals the quantity and has no dp subquery.
				sbSql.Append(", COUNT(*) AS cnt, SUM(d.qty) AS sumqty, SUM(d.sup_amt) AS sumsup, SUM(d.vat) AS sumvat, SUM(d.tot_amt) AS sumtot");
			}
			//세금-계산서
			//세금-계산서    현재 값   이전 값   변경할 값
			//정비용  0     0  ( 존재하지 않음 )
			//정비용  1   0      0
			//정비용  1   1      1
			//정비용  1   0      1
			if (m_bizMode == BizMode.SALE)
			{
				sbSql.Append(", CASE WHEN MAX(dp.tax_yn) IS NULL THEN");
				sbSql.Append(" (CASE COUNT(*) - COUNT(d.taxno) WHEN 0 THEN 2 WHEN COUNT(*) THEN 0 ELSE 1 END)");
				sbSql.Append(" WHEN (CASE COUNT(*) - COUNT(d.taxno) WHEN 0 THEN 2 WHEN COUNT(*) THEN 0 ELSE 1 END) = 2 AND MAX(dp.tax_yn) = 2 THEN 2");
				sbSql.Append(" WHEN (CASE COUNT(*) - COUNT(d.taxno) WHEN 0 THEN 2 WHEN COUNT(*) THEN 0 ELSE 1 END) = 0 AND MAX(dp.tax_yn) = 0 THEN 0");
				sbSql.Append(" ELSE 1");
				sbSql.Append(" END AS tax_yn");
			}
			else
				sbSql.Append(", CASE COUNT(*) - COUNT(d.taxno) WHEN 0 THEN 2 WHEN COUNT(*) THEN 0 ELSE 1 END AS tax_yn");


			// sumrecv is NULL when no payment row matched the LEFT JOIN.
			sbSql.Append(", r.sumrecv");
			sbSql.Append(", e.name AS charge_name");
			if (m_bizMode == BizMode.SALE)
			{
				sbSql.Append(", cc.number AS car_number, cc.name AS car_name");
				sbSql.Append(", IFNULL(molit.molit_cnt, 0) as molit_cnt");
			}
			// Each join that ends in ")" closes one of these parentheses. BUY has three (detail,
			// customers, employees); SALE adds three more (dp, molit, customer_car). The final
			// payment LEFT JOIN closes none.
			sbSql.Append(" FROM (((");
			if (m_bizMode == BizMode.SALE) sbSql.Append("(((");
			sbSql.AppendFormat("{0} AS m", this.MST_TABLE_NAME);
			sbSql.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx)", this.DET_TABLE_NAME);
			if (m_bizMode == BizMode.SALE)
			{
				// Sums sale_d_prod rows per midx under the same strWhere and gives them their own
				// tax code in the same 0/1/2 scheme.
				sbSql.Append(" LEFT JOIN (");
				sbSql.Append(" SELECT a.midx, SUM(a.sup_amt) AS sup_amt, SUM(a.vat) AS vat, SUM(a.tot_amt) AS tot_amt");
				sbSql.Append(", CASE COUNT(*) - COUNT(a.taxno) WHEN 0 THEN 2 WHEN COUNT(*) THEN 0 ELSE 1 END AS tax_yn");
				sbSql.Append(" FROM ((((");
				sbSql.AppendFormat("{0} AS m", this.MST_TABLE_NAME);
				sbSql.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx)", this.DET_TABLE_NAME);
				sbSql.Append(" INNER JOIN customers c ON m.ccode = c.code)");
				sbSql.Append(" INNER JOIN employees e ON e.code = c.charge_code)");
				sbSql.Append(" INNER JOIN sale_d_prod a ON a.midx = d.midx AND a.seq = d.seq)");
				sbSql.Append(strWhere);
				sbSql.Append(" GROUP BY a.midx");
				sbSql.Append(" ) AS dp ON dp.midx = d.midx)");
				// Counts the detail lines whose molit_upd_code is set and is not 'D'. Bulk delete
				// skips slips whose count is above zero.
				sbSql.Append(" LEFT JOIN (");
				sbSql.Append(" SELECT m.midx, COUNT(d.molit_upd_code) AS molit_cnt");
				sbSql.Append(" FROM (((");
				sbSql.AppendFormat("{0} AS m", this.MST_TABLE_NAME);
				sbSql.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx)", this.DET_TABLE_NAME);
				sbSql.Append(" INNER JOIN customers c ON m.ccode = c.code)");
				sbSql.Append(" INNER JOIN employees e ON e.code = c.charge_code)");
				sbSql.Append(strWhere);
				sbSql.Append(" AND d.molit_upd_code IS NOT NULL AND d.molit_upd_code <> 'D'");
				sbSql.Append(" GROUP BY m.midx");
				sbSql.Append(" ) AS molit ON molit.midx = d.midx)");
			}
			sbSql.Append(" INNER JOIN customers c ON m.ccode = c.code)");
			sbSql.Append(" INNER JOIN employees e ON e.code = c.charge_code)");
			if (m_bizMode == BizMode.SALE)
				sbSql.Append(" INNER JOIN customer_car cc ON m.car_code = cc.code)");
			// Payment totals per dealidx. The filtering here is separate from strWhere and is
			// added inside the subquery below.
			sbSql.Append(" LEFT JOIN (");
			// * batch_idx>0 이면 분납건을 추가하여 수금합산이 제대로 표시되지 않아 검색조건으로 수정
			sbSql.Append("SELECT r1.dealidx, SUM(r1.total) AS sumrecv");
			sbSql.AppendFormat(" FROM {0} r1", this.PAY_TABLE_NAME);

			// In deal-number mode, payments are matched through sale_m's dealnum, the caller's
			// customer and car, and the office. Otherwise they are matched by payment date range
			// and customer.
			if (this.txtDealListNum.Text != string.Empty)
			{
				sbSql.AppendFormat(" INNER JOIN sale_m AS m2 ON r1.dealidx = m2.midx");
				sbSql.AppendFormat(" WHERE m2.dealnum = '{0}'", GVar.Db.AddSlashes(this.txtDealListNum.Text.Replace("-", "")));

				if (this.m_parmCustCode > 0 && this.fbCustomer.Code != string.Empty)
					sbSql.AppendFormat(" AND m2.ccode = {0}", this.fbCustomer.Code);
				if (this.m_parmCarCode > 0 && this.fbCustomerCar.Code != string.Empty)
					sbSql.AppendFormat(" AND m2.car_code = {0}", this.fbCustomerCar.Code);
				sbSql.AppendFormat(" AND m2.ocode = {0}", GVar.LoginUser.OfficeCode);
			}
			else
			{
				sbSql.AppendFormat(" WHERE r1.dealdate BETWEEN '{0}' AND '{1}'", this.termDate.Text1, this.termDate.Text2);
				if (this.fbCustomer.Code != string.Empty)
					sbSql.AppendFormat(" AND r1.ccode = {0}", this.fbCustomer.Code);

			}
			// The office filter is added in both branches; each branch has already opened the
			// WHERE.
			sbSql.AppendFormat(" AND r1.ocode = {0}", GVar.LoginUser.OfficeCode);
			sbSql.Append(" GROUP BY r1.dealidx");
			sbSql.Append(") AS r ON m.midx = r.dealidx");
			// The outer WHERE comes after all joins. Because the detail filters are in it,
			// detail-only conditions act on the joined rows.
			sbSql.Append(strWhere);
			// Every non-aggregated SELECT column is listed here. A column added to the SELECT
			// above must also be added to this list.
			sbSql.Append(" GROUP BY m.midx, m.dealdate, m.dealnum, m.ccode, m.remarks, m.data_created, m.data_creator, m.data_updated, m.data_updater");
			sbSql.Append(", r.sumrecv, m.receipt_yn");
			sbSql.Append(", c.comp_name, c.comp_alias, c.ceo_name");

			if (m_bizMode == BizMode.SALE) sbSql.Append(", m.car_code, m.km");

			sbSql.Append(", e.name");
			if (m_bizMode == BizMode.SALE)
				sbSql.Append(", cc.number, cc.name");
			sbSql.Append(", m.ocode, m.dealseq, m.receipt_date");

			//[세금계산서 컬럼 검색 추가]
			if (this.cmbTaxYn.SelectedIndex > 0 && this.txtDealListNum.Text == string.Empty)
			{
				sbSql.AppendFormat(" HAVING");
				switch (this.cmbTaxYn.SelectedIndex)
				{
					//발행안됨
					case 1:
						sbSql.AppendFormat(" COUNT(d.taxno) = 0");
						break;

					//부분발행
					case 2:
						sbSql.AppendFormat(" COUNT(d.taxno) > 0 AND COUNT(d.taxno) <> COUNT(*)");
						break;

					//모두발행
					case 3:
						sbSql.AppendFormat(" COUNT(*) = COUNT(d.taxno)");
						break;

				}
			}
			// DEFAULT sorts newest first unless "정렬" is "0". ACNT_MANAGE always sorts ascending.
			if (this.m_modeType == WinModeTypes.DEFAULT)
			{
				sbSql.Append(" ORDER BY");
				if (this.m_cfgForm.GetValue("정렬", "1") == "0")
					sbSql.Append(" m.dealdate, m.midx");
				else
					sbSql.Append(" m.dealdate DESC, m.midx DESC");
			}
			else
			{
				sbSql.Append(" ORDER BY m.dealdate, m.midx");
			}

			string sql = sbSql.ToString();
			// The 10-row cap applies only while rdoLimit0 is checked and its panel is visible.
			if (this.rdoLimit0.IsChecked == true && this.pnlDataLimit.Visibility == Visibility.Visible)
				sql = GVar.Db.MakeSqlLimit(sql, 10);

			if (m_dtMast != null) m_dtMast.Dispose();
			m_dtMast = GVar.Db.GetDataTable(sql);
			dataGrid1.ItemsSource = m_dtMast;
			// With no rows, a short floating message appears, focus stays put, and the empty
			// binding makes CurrentItemChanged clear the lower grids.
			if (m_dtMast.Rows.Count == 0)
			{
				MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.", false, 1000);
				return;
			}
			dataGrid1.View.Focus();
		}

		private void ClearDetailGrids()
		{
			// Clears the rows but keeps the tables bound to their grids.
			if (this.m_dtDet != null) this.m_dtDet.Clear();
			if (this.m_dtRecv != null) this.m_dtRecv.Clear();
		}
		private void RefreshSheet2(DataRowView _rowv)
		{
			this.ClearDetailGrids();
			if (_rowv == null) return;

			// The direct cast requires midx to be an Int32; any other column type throws
			// InvalidCastException.
			int dealindex = (int)_rowv["midx"];

			//정비/매입시..수불처 사용하는 경우
			if (GVar.ConfigDB.OptLoadplaceByStore)
				m_iLoadPlaceScode = (int)GVar.Db.ExecuteScalarObject(string.Format("SELECT scode FROM employees WHERE code = {0}", GVar.LoginUser.UserCode));

			// Loads the detail lines first and then the payment lines of the same slip.
			this.RefreshSheet2_1(dealindex);
			this.RefreshSheet2_2(dealindex);
		}
		private void RefreshSheet2_1(int _midx)
		{
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT d.*");
			sbSql.AppendFormat(" FROM {0} d", this.DET_TABLE_NAME);
			// Reuses the detail-remarks filter, so only the lines that made the slip match are
			// shown.
			sbSql.AppendFormat(" WHERE d.midx = {0}", _midx);

			if (this.txtDetRemarks.Text != string.Empty)
				sbSql.AppendFormat(" AND d.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(this.txtDetRemarks.Text));

			sbSql.Append(" ORDER BY d.seq");

			string sql = sbSql.ToString();
			if (m_dtDet != null) m_dtDet.Dispose();
			m_dtDet = GVar.Db.GetDataTable(sql);
			this.dataGrid2.ItemsSource = m_dtDet;
		}
		private void RefreshSheet2_2(int _midx)
		{
			//-----------------------------------------
			StringBuilder sbSql = new StringBuilder();
			// Three parts joined with UNION ALL: payment rows named from code_dictionary category
			// 6, discount rows typed 10 and point rows typed 11. Zero discounts or points are left
			// out, and ORDER BY 2 sorts by the type code.
			sbSql.Append("SELECT r.nidx, r.dealtype, d.name AS typename, r.amount, r.remarks");
			sbSql.AppendFormat(" FROM {0} r", this.PAY_TABLE_NAME);
			sbSql.AppendFormat(" INNER JOIN {0} d ON (r.dealtype = d.code AND d.cate_code = 6{1})", GMod.GetTransTable("code_dictionary"), GMod.GetTransWhr("d"));
			sbSql.AppendFormat(" WHERE r.dealidx = {0}", _midx);
			sbSql.Append(" UNION ALL ");
			sbSql.Append("SELECT r.nidx, 10, '할인' AS typename, r.dc, '' AS remarks");
			sbSql.AppendFormat(" FROM {0} r", this.PAY_TABLE_NAME);
			sbSql.AppendFormat(" WHERE r.dealidx = {0}", _midx);
			sbSql.Append(" AND r.dc <> 0");
			sbSql.Append(" UNION ALL ");
			sbSql.Append("SELECT r.nidx, 11, 'PT' AS typename, r.usepoint, '' AS remarks");
			sbSql.AppendFormat(" FROM {0} r", this.PAY_TABLE_NAME);
			sbSql.AppendFormat(" WHERE r.dealidx = {0}", _midx);
			sbSql.Append(" AND r.usepoint <> 0");
			sbSql.Append(" ORDER BY 2");

			string sql = sbSql.ToString();
			if (m_dtRecv != null) m_dtRecv.Dispose();
			m_dtRecv = GVar.Db.GetDataTable(sql);
			this.dataGrid3.ItemsSource = m_dtRecv;
		}

		//--------------------------------------------------------------------------

		/// <summary>매출/매입/매출전표 선택시 호출</summary>
		private void DataSelect()
		{
			// A negative handle means no data row is focused.
			int iRow = dataView1.FocusedRowHandle;
			if (iRow < 0)
			{
				System.Windows.MessageBox.Show("선택된 자료가 없습니다.");
				return;
			}
			
			DataRowView rowv = (this.dataGrid1.GetRow(iRow) as DataRowView);
			if (rowv == null)
			{
				System.Windows.MessageBox.Show("선택된 자료가 없습니다.");
				return;
			}

			// When the thread is in a modal loop, such as this window shown with ShowDialog, the
			// midx and row are handed back and setting DialogResult closes the window.
			if(ComponentDispatcher.IsThreadModal) // 모달로 호출된 경우에는 창을 닫고 전표인덱스를 넘김
			{
				this.ResultMasterIdx = (int)rowv.Row["midx"];
				this.ResultDataRow = rowv.Row;
				this.DialogResult = true;
			}
			else
			{
				// 정비모듈에서 호출되게하기 위해서 MdiChildCommon형
				MdiChildCommon child = new SaleSaveUC(this.m_bizMode, (int)rowv.Row["midx"]);
				MdiChildCommon shown = ((MainWindow)Application.Current.MainWindow).MdiChildShow(child);
				if (shown != null && shown != child)
				{
					SaleSaveUC uc = (SaleSaveUC)shown;
					uc.RefreshDataTable((int)rowv.Row["midx"], -1, -1);
				}
			}
		}

		//--------------------------------------------------------------------------
		private void comboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// The first selection has no removed items, so default values set while loading do not
			// trigger a query. RaiseEvent runs the Click handlers of btnQuery.
			if (e.RemovedItems.Count == 0) return;
			this.btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
		}

		//--------------------------------------------------------------------------

		public void ChangeCustomer(int _customerCode, string _customerName, int _iOcode = -1)
		{
			// Picking the same customer again does not re-query.
			if (this.fbCustomer.GetCodeToInt() == _customerCode) return;
			this.fbCustomer.SetTextCode(_customerCode, _customerName);
			this.RefreshSheet();
		}

		private void fbEmployee_AfterFind(object sender, bool succ)
		{
			// Unlike fb_AfterFind, this handler re-queries even when the lookup fails.
			this.RefreshSheet();
		}

		//--------------------------------------------------------------------------

		private void btnChangeDate_Click(object sender, RoutedEventArgs e)
		{
			// Needs EDIT permission for the slip editor in this mode and clears earlier error
			// rows.
			if (!GVar.Auth.CheckAuth("SaleSaveUC", this.m_bizMode.ToString(), AuthorityType.EDIT, false, true, true)) return;
			m_dtTable_Err.Clear();
			int iOkCnt = 0;

			DataTable dtChgDate = new DataTable();
			// dtChgDate copies m_dtMast's schema. Setting the midx primary key lets Rows.Find
			// fetch the full row for each selected item.
			dtChgDate = m_dtMast.Clone();
			m_dtMast.PrimaryKey = new DataColumn[] { m_dtMast.Columns["midx"], };
			bool tCnt = false;
			int iPastDayCnt = 0;
			int iTaxCnt = 0;


			int iClosedCnt = 0;		// 발행분
			int iAcntCnt = 0;		// 회계발행분 

			//전표 수정/삭제
			if (bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", "True")))
			{
				if (MsgBox.ShowYesNo("명세서 발행 된 자료를 수정/삭제하면 [미발행]상태로 변경됩니다.\n정말 변경하시겠습니까?", "명세서 발행분 수정/삭제", true) == MessageBoxResult.No)
					return;
			}

			// Each selected row passes through checks in order; a failed check skips the row. The
			// checks are: past date without PastDay permission; tax issued with a tax-office
			// approval number; tax issued without TAXED_EDIT or with the lock setting; receipt
			// issued without CLOSED permission. A row can increment several counters before it is
			// skipped.
			foreach (DataRowView item in this.dataGrid1.SelectedItems)
			{
				// A slip counts as past when its deal date is before today's date.
				if (DateTime.Now.Date > DateTime.Parse(item.Row["dealdate"].ToString()).Date)
				{
					iPastDayCnt++;
					if (!GVar.Auth.CheckAuth("SaleSaveUC_PastDay", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false)) continue;
				}

				if (GMod.ConvertToInt(item.Row["tax_yn"]) != 0) 
				{
					// 계산서 발행된 건 중 국세청 발행 건이 있을 경우, 전개일자 변경 불가
					string sSql = string.Empty;
					// Looks for any detail line whose tax invoice has a non-empty approval number;
					// a non-empty result excludes the slip.
					sSql = $" SELECT t.etax_appv_no FROM {this.DET_TABLE_NAME} AS d ";
					sSql += " INNER JOIN sale_tax_m AS t ON d.taxno=t.midx ";
					sSql += $" WHERE d.midx={item.Row["midx"]} AND ifnull(t.etax_appv_no, '') <> '' ";
					if (GVar.Db.ExecuteScalar(sSql, false) != "")
					{
						tCnt = true;
						continue;
					}

					iTaxCnt++;
					// [권한규정추가]정비계산서 수정삭제 & 잠그기
					if (!GVar.Auth.CheckAuth("SaleSaveUC_TAXED_EDIT", "SALE", AuthorityType.VIEW_OR_USE, false, true, false)
						|| GVar.ConfigDB.GetValue("계산서발행정비잠금", "0") == "1") continue;
				}
				
				// 정비명세서발행[확인버튼으로 변경]
				if (Convert.ToBoolean(item.Row["receipt_yn"]))
				{
					iClosedCnt++;
					if (!GVar.Auth.CheckAuth("SaleSaveUC_CLOSED", "EDIT", AuthorityType.VIEW_OR_USE, false, true, false)) continue;
				}

				// Rows whose midx is not positive are not queued.
				int iMidx = GMod.ConvertToInt(item.Row["midx"].ToString());
				if (iMidx > 0)
				{
					dtChgDate.ImportRow(m_dtMast.Rows.Find(iMidx));
					iOkCnt++;
				}
			}

			// The notices are built after the loop, and the permission check is repeated so a
			// notice appears only for categories that were actually excluded.
			string sChkMsg = string.Empty;
			if (iPastDayCnt > 0 && !GVar.Auth.CheckAuth("SaleSaveUC_PastDay", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false))
			{
				if (m_bizMode == BizMode.SALE)
					sChkMsg += "※ 과거일자 정비전표 수정삭제' 권한 설정으로 인해 과거일자 전표는 일괄수정에서 제외됩니다. \n\n";
				else
					sChkMsg += "※ 과거일자 매입전표 수정삭제' 권한 설정으로 인해 과거일자 전표는 일괄수정에서 제외됩니다. \n\n";
			}
			if (iClosedCnt > 0 && !GVar.Auth.CheckAuth("SaleSaveUC_CLOSED", "EDIT", AuthorityType.VIEW_OR_USE, false, true, false))
				sChkMsg += "※ '정비전표 수정삭제(명세서 발행분)' 권한 설정으로 인해 명세서가 발행된 전표는 일괄수정에서 제외됩니다. \n\n";
			if (iTaxCnt > 0)
			{
				if (!GVar.Auth.CheckAuth("SaleSaveUC_TAXED_EDIT", "SALE", AuthorityType.VIEW_OR_USE, false, true, false))
					sChkMsg += "※ '정비전표 수정삭제(계산서 발행분)' 권한 설정으로 인해 계산서가 발행된 전표는 일괄수정에서 제외됩니다. \n\n";
				if (GVar.ConfigDB.GetValue("계산서발행정비잠금", "0") == "1")
					sChkMsg += "※ [환경설정][3-1.전표]에서 '(세금)계산서 발행된 정비자료의 수정/삭제 차단' 설정이 적용되어 계산서가 발행된 전표는 일괄수정에서 제외됩니다. \n\n";
			}
			if (iAcntCnt > 0 && !GVar.Auth.CheckAuth("SaleSaveUC_ACNT_EDIT_SALE", "EDIT", AuthorityType.VIEW_OR_USE, false, true, false))
				sChkMsg += "※ '정비전표 수정삭제(회계전표 발행분)' 권한 설정으로 인해 명세서가 발행된 전표는 일괄수정에서 제외됩니다. \n\n";
			if(tCnt) // 계산서 국세청 발행건 조회
				sChkMsg += "※ 세금 계산서 국세청 발행 건은 전표 일자 변경 대상에서 제외됩니다. \n\n";

			//선택한 항목이 없을경우
			if (iOkCnt <= 0)
			{
				// With nothing left to change, the reasons and a final notice are shown and the
				// method stops.
				System.Windows.MessageBox.Show((sChkMsg + "※ 변경할 전표를 선택하지 않았거나, 변경 가능한 전표가 없습니다."), "확인");
				return;
			}
			else if (sChkMsg != string.Empty)
			{
				System.Windows.MessageBox.Show(sChkMsg, "확인");
			}

			if (dtChgDate != null && dtChgDate.Rows.Count > 0)
			{
				// The dialog receives only the permitted rows. If it is cancelled, the method
				// returns without re-querying.
				SaleDateChangeDialog dlg = new SaleDateChangeDialog(this.m_bizMode, dtChgDate);
				dlg.Owner = this.Owner;
				if (dlg.ShowDialog() != true) return;
			}
			RefreshSheet();
			if (iOkCnt != dtChgDate.Rows.Count)
			{
				this.ShowErrDataTable("※ 처리대상 " + iOkCnt.ToString() + "건 중 " + dtChgDate.Rows.Count.ToString() + "건 성공");
			}
		}

		//삭제
		private void btnSelDel_Click(object sender, RoutedEventArgs e)
		{
			// Needs DEL permission and a yes to the confirmation before anything is checked.
			if (!GVar.Auth.CheckAuth("SaleSaveUC", this.m_bizMode.ToString(), AuthorityType.DEL, false, true, true)) return;
			m_dtTable_Err.Clear();
			// 삭제할건지 물어봄 Y/N
			if(ZalneVia.MsgBox.ShowYesNo("선택한 전표를 일괄삭제 하시겠습니까?", "확인", false) == MessageBoxResult.No) return;
			int iOkCnt = 0;

			DataTable dtChgDate = new DataTable();
			dtChgDate = m_dtMast.Clone();
			m_dtMast.PrimaryKey = new DataColumn[] { m_dtMast.Columns["midx"], };
			int iPastDayCnt = 0;
			int iTaxCnt = 0;
			int iClosedCnt = 0;		// 발행분
			int iClosedCnt2 = 0;	// 마감된 자료
			int iMolideCnt = 0;     // 국토부 신고 완료건 

			// Same checks as the date change, minus the approval-number lookup, plus two more:
			// slips dated on or before LastClosingDate and SALE slips with molit_cnt above zero
			// are always excluded.
			foreach (DataRowView item in this.dataGrid1.SelectedItems)
			{
				if (DateTime.Now.Date > DateTime.Parse(item.Row["dealdate"].ToString()).Date)
				{
					iPastDayCnt++;
					if (!GVar.Auth.CheckAuth("SaleSaveUC_PastDay", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false)) continue;
				}
				if (GMod.ConvertToInt(item.Row["tax_yn"]) != 0)
				{
					iTaxCnt++;
					if (!GVar.Auth.CheckAuth("SaleSaveUC_TAXED_EDIT", "SALE", AuthorityType.VIEW_OR_USE, false, true, false)
						|| GVar.ConfigDB.GetValue("계산서발행정비잠금", "0") == "1") continue;
				}

				if (Convert.ToBoolean(item.Row["receipt_yn"]))
				{
					iClosedCnt++;
					if (!GVar.Auth.CheckAuth("SaleSaveUC_CLOSED", "EDIT", AuthorityType.VIEW_OR_USE, false, true, false)) continue;
				}

				//업무마감(잠금) 자료는 보내기 제외
				if (DateTime.Compare(DateTime.Parse(item.Row["dealdate"].ToString()), GVar.ConfigDB.LastClosingDate) <= 0)
				{
					iClosedCnt2++;
					continue;
				}

				// 국토부 신고 완료된 자료
				if (this.m_bizMode == BizMode.SALE && GMod.ConvertToInt(item.Row["molit_cnt"]) > 0)
				{
					iMolideCnt++;
					continue;
				}
				
				int iMidx = GMod.ConvertToInt(item.Row["midx"].ToString());
				if (iMidx > 0)
				{
					dtChgDate.ImportRow(m_dtMast.Rows.Find(iMidx));
					iOkCnt++;
				}
			}

			string sChkMsg = string.Empty;
			if (iPastDayCnt > 0 && !GVar.Auth.CheckAuth("SaleSaveUC_PastDay", this.m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false))
			{
				if (m_bizMode == BizMode.SALE)
					sChkMsg += "※ '과거일자 정비전표 수정삭제' 권한 설정으로 인해 과거일자 전표는 일괄삭제에서 제외됩니다. \n\n";
				else
					sChkMsg += "※ '과거일자 매입전표 수정삭제' 권한 설정으로 인해 과거일자 전표는 일괄삭제에서 제외됩니다. \n\n";
			}
			if (iClosedCnt > 0 && !GVar.Auth.CheckAuth("SaleSaveUC_CLOSED", "EDIT", AuthorityType.VIEW_OR_USE, false, true, false))
				sChkMsg += "※ '정비전표 수정삭제(명세서 발행분)' 권한 설정으로 인해 명세서가 발행된 전표는 일괄삭제에서 제외됩니다. \n\n";
			if (iTaxCnt > 0)
			{
				if (!GVar.Auth.CheckAuth("SaleSaveUC_TAXED_EDIT", "SALE", AuthorityType.VIEW_OR_USE, false, true, false))
					sChkMsg += "※ '정비전표 수정삭제(계산서 발행분)' 권한 설정으로 인해 계산서가 발행된 전표는 일괄삭제에서 제외됩니다. \n\n";
				if (GVar.ConfigDB.GetValue("계산서발행정비잠금", "0") == "1")
					sChkMsg += "※ [환경설정][3-1.전표]에서 '(세금)계산서 발행된 정비자료의 수정/삭제 차단' 설정이 적용되어 계산서가 발행된 전표는 일괄삭제에서 제외됩니다. \n\n";
			}
			if (iClosedCnt2 > 0)
				sChkMsg += "※ 마감된 일자의 전표는 일괄삭제에서 제외됩니다. (마감일자 :" + GVar.ConfigDB.LastClosingDate.ToString("yyyy-MM-dd") + ")\n\n";
			if (iMolideCnt > 0)
				sChkMsg += "※ 국토부신고된 내역이 있는 전표는 일괄삭제에서 제외됩니다. \n\n";

			//선택한 항목이 없을경우
			if (iOkCnt <= 0)
			{
				System.Windows.MessageBox.Show((sChkMsg + "※ 삭제할 전표를 선택하지 않았거나, 삭제 가능한 전표가 없습니다."), "확인");
				return;
			}
			else if (sChkMsg != string.Empty)
			{
				System.Windows.MessageBox.Show(sChkMsg, "확인");
			}

			bool bChk = true;
			SaleMstTable outMst = new SaleMstTable(GVar.Db, this.m_bizMode);
			// When tax-issued slips are allowed through, a second confirmation warns that the
			// invoices are not deleted; No cancels the whole deletion.
			if (iTaxCnt > 0 && GVar.ConfigDB.GetValue("계산서발행정비잠금", "0") == "0"
				&& GVar.Auth.CheckAuth("SaleSaveUC_TAXED_EDIT", "SALE", AuthorityType.VIEW_OR_USE, false, true, false))
			{
				if (ZalneVia.MsgBox.ShowYesNo("(세금)계산서가 발행 된 전표자료입니다.\n(세금)계산서는 따로 삭제 하셔야 됩니다.\n전표만 삭제하시겠습니까?", "확인", false) == MessageBoxResult.No) bChk = false;
			}

			if (bChk)
			{
				int iCnt = 0;
				// For each slip, the detail lines are reloaded and each is deleted and logged
				// against a one-row copy of the master. The master is deleted afterwards, and each
				// successful master delete re-queries the list.
				foreach (DataRow item in dtChgDate.Rows)
				{
					string sSaleDetSql = string.Empty;
					SaleDetTable outDet = new SaleDetTable(GVar.Db, m_bizMode);

					sSaleDetSql = string.Format(" SELECT * FROM {0} AS d WHERE d.midx={1}", (m_bizMode == BizMode.SALE ? "sale_d" : "buy_d"), item["midx"]);
					DataTable dtSaleDet = GVar.Db.GetDataTable(sSaleDetSql);
					DataTable dtSaleMast = null;
					dtSaleMast = m_dtMast.Clone();
					dtSaleMast.ImportRow(item);
					
					ProgressDialog prog = null;
					// A progress dialog appears only when the slip has more than one detail line;
					// it advances only for lines whose delete succeeded.
					if (dtSaleDet.Rows.Count > 1)
					{
						prog = new ProgressDialog();
						prog.Show(this.Owner, "수정 로그 기록중...", dtSaleDet.Rows.Count);
					}

					for (int i = 0; i < dtSaleDet.Rows.Count; i++)
					{
						if (outDet.DeleteRow(dtSaleDet.Rows[i]["midx"].ToString(), dtSaleDet.Rows[i]["seq"].ToString()))
						{
							outDet.WriteDeletedLog(dtSaleMast.Rows[0], dtSaleDet.Rows[i], false, DataInputPath.BASIC_FIND);
							if (prog != null) prog.Increase();
						}
					}
					// iCnt counts slips processed, whether or not their master delete succeeded.
					iCnt++;
					if (prog != null) prog.Close();
					if (outMst.DeleteRow(item["midx"].ToString(), false))
					{
						RefreshSheet();
					}
				}
				if (iOkCnt != iCnt)
				{
					this.ShowErrDataTable("※ 처리대상 " + iOkCnt.ToString() + "건 중 " + iCnt.ToString() + "건 성공");
				}
			}
		}

		/// <summary>
		/// 에러표시
		/// </summary>
		/// <param name="_sMsg"></param>
		private void ShowErrDataTable(string _sMsg)
		{
			SLinkerErrDialog dlg = new SLinkerErrDialog(17);
			dlg.m_dtTable = this.m_dtTable_Err;
			dlg.m_TotalMsg = _sMsg;
			dlg.Owner = this;
			dlg.ShowDialog();
		}
		/// <summary>
		/// 에러표시 -테이블에 담는다
		/// </summary>
		/// <param name="_sMsg"></param>
		private void SetErrDataTable(DataRow _nRow, string _sMsg)
		{
			// Formats dealnum as 6-4-rest. Example: "123456789012" becomes "123456-7890-12". Fewer
			// than 10 characters makes Substring throw.
			DataRow sNewRow = m_dtTable_Err.NewRow();
			string sDet = _nRow["dealnum"].ToString();
			sNewRow["midx"] = sDet.Substring(0, 6) + "-" + sDet.Substring(6, 4) + "-" + sDet.Substring(10);
			// The message lists the deal date, creation time as HH:mm and customer name, with the
			// given text on the next line.
			sNewRow["msg"] = "거래일자: " + Convert.ToDateTime(_nRow["dealdate"].ToString()).ToString("yyyy-MM-dd") + ", 시간: " + Convert.ToDateTime(_nRow["data_created"].ToString()).ToString("HH:mm") + ", 거래처: " + _nRow["comp_name"].ToString() + Environment.NewLine + _sMsg;
			m_dtTable_Err.Rows.Add(sNewRow);
		}

		

		/// <summary>
		/// 거레처원장,육상련전송 확인후 TRUE 반환
		/// </summary>
		/// <param name="bDel"> true::삭제 , false::일자변경</param>
		/// <returns></returns>
		private bool CustLockAcqurie(DataRow dataRow, bool bDel = false)
		{
			int iCustCode = GMod.ConvertToInt(dataRow["ccode"].ToString());

			string sLockName = string.Empty;		// 거래처관리 권한만 가지고 있으면, 정비.매출.매입 전표삭제가 가능하도록 변경
			if (sLockName == null || sLockName == "")
			{
				// bDel selects the wording for delete or date change in the recorded error row.
				string sMsg = string.Format("해당 거래처는 다른사용자가 사용중에 있어 읽기 모드로 전환되어 "+ (bDel? "삭제" : "일자변경") + "되지 않았습니다.");
				SetErrDataTable(dataRow, sMsg);
				return false;
			}
			return true;
		}

	}
}
