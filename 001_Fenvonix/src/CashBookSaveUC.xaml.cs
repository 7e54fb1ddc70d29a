/*
 * Shows a cash book in an editable grid and saves each cell edit straight back to the database.
 * RefreshSheet builds one SQL statement from the filter controls and config flags. It reads
 * cashbook rows and, if the 수금포함 setting allows, merges grouped payment and receive rows through
 * UNION ALL. It then prepends a carried-forward balance row, appends a blank entry row and
 * computes running balances. The grid's m_dtTable always keeps that layout: carried-forward row
 * first, data rows, blank row last. RefreshBalance, AddNewRow and DeleteDetail all index into it
 * by that layout. m_dtSubCodes must be loaded before subcode names or the subcode combo are
 * filled, so InitControls and RefreshSheet call LoadAllSubCodes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
	/// <summary>
	/// CashBookSaveUC.xaml에 대한 상호 작용 논리
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public partial class CashBookSaveUC : MdiChildCommon
	{
		/// <summary>
		/// Used as the alias-a table in the main query and as the schema source when DoCopy asks
		/// for an empty table.
		/// </summary>
		private const string TABLE_NAME = "cashbook";
		/// <summary>
		/// Validates, inserts, updates and deletes single cashbook rows, and supplies the key field
		/// used to find rows in m_dtTable.
		/// </summary>
		private Fenvonix.DbObject.CashBookTable m_dbObject = null;
		/// <summary>
		/// Grid source rebuilt by every RefreshSheet. Row 0 is the carried-forward row (rowtype -1,
		/// code 0), the last row is the blank Added row for new input, and the rows between are
		/// query results.
		/// </summary>
		private DataTable m_dtTable = null;
		private IConfigManager m_cfgForm = null;
		private IConfigManager m_cfgGrid = null;
		/// <summary>
		/// Field names where Enter-driven navigation stops; when this is null, IsTabStopColumn
		/// treats every column as a stop.
		/// </summary>
		private string[] m_gridTabStops = null;
		/// <summary>
		/// Set in Window_ContentRendered when the user lacks INPUT rights; cell changes and
		/// UpdateDetail both check it before writing.
		/// </summary>
		private bool m_isReadOnlyAuth = false;              //읽기전용 사용자 여부
		/// <summary>
		/// Key of the row inserted last in the current query session; edits to that row skip the
		/// modification prompt. RefreshSheet resets it to 0.
		/// </summary>
		private Int64 m_InsertedKey = 0;
		/// <summary>
		/// Turns the search text in txtFind into SQL conditions for the chosen columns; it is
		/// closed explicitly in Window_Closing.
		/// </summary>
		private FindSetupWindow m_FindSetupWindow = null;
        /// <summary>
        /// Comma-separated cash type codes stored under the 경비현금타입 setting; read back in
        /// InitControls and rewritten when the cash type popup closes.
        /// </summary>
        public string m_CashType;
        /// <summary>
        /// Holds the subcode combo's selected index, not its value, so it can be restored after the
        /// combo is refilled.
        /// </summary>
        public int m_subCode;
        /// <summary>
        /// When not -1, the next query fetches only the cashbook row with this code instead of
        /// applying the filters; btnQuery_Click sets it back to -1 after one use.
        /// </summary>
        public int m_iKey;
        /// <summary>
        /// Lookup of card and bankbook subcodes keyed by "type-nidx", read by GetSubName and
        /// FillComboSubcode.
        /// </summary>
        private DataTable m_dtSubCodes = null;

        #region ---------- EventHandler ----------

        /// <summary>
        /// Passes -1, which makes the first query use the date-range filters.
        /// </summary>
        public CashBookSaveUC() : this(-1)
        {
        }

        /// <summary>
        /// Passing a code makes the first query show only that cashbook row.
        /// </summary>
        public CashBookSaveUC(int _ikey)
        {
            this.InitializeComponent();
            this.m_isReadOnlyAuth = false;
            this.m_iKey = _ikey;

            this.m_dbObject = new CashBookTable(GVar.Db);
            // The form config is keyed by the type name, and the grid and find-window configs
            // derive from its ID. All three must exist before Window_Loaded runs, because
            // LoadedCommon and InitControls read them.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
            this.m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(this.m_cfgForm.GetID() + "_FindSetup"));
        }

        /// <summary>
        /// Closes the window when the shared load step or control setup fails, so no
        /// half-initialised screen stays open.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!LoadedCommon(this.m_cfgForm))
            {
                Close();
                return;
            }

            if (!InitControls())
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// Prepares the filter controls, grid columns, search fields and account finder before the
        /// first query, which Window_ContentRendered may raise.
        /// </summary>
        private bool InitControls()
        {
            this.termDate1.ToDay();

            // 지사의 지점보기방식
            if (GVar.ConfigDB.AddonOfficesDirector)
                FillComboBoxUtil.Fill(this.cmbOffice, OfficesTable.GetFillComboBoxData(false, 1),
                    FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            else
                FillComboBoxUtil.Fill(this.cmbOffice, OfficesTable.GetFillComboBoxData(false, 0),
                    FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);

            FillComboBoxUtil.Fill(this.cmbCashType, GetCashType(), FillComboBoxUtil.TopItemType.ALL);

            // The order matters. Non-admins lose the office combo first, and the
            // IsEnabledOfficeComboBox grant then re-enables it.
            if (!GVar.LoginUser.IsAdmin)
                this.cmbOffice.IsEnabled = false;

            if (GVar.Auth.IsEnabledOfficeComboBox)
                this.cmbOffice.IsEnabled = true;
            // An empty setting splits to a single empty string, which matches no nidx, so no cash
            // type is preselected.
            m_CashType = m_cfgForm.GetValue("경비현금타입", string.Empty);
            var table = GetCashTypeTable();
            // Re-selects the saved cash types by matching each saved code against the nidx column.
            // For example, a saved "0,2" selects the rows with nidx 0 and 2, and EditValue becomes
            // the list [0, 2].
            if (table.Rows.Count > 0)
            {
                string[] checkCashTyep = m_CashType.Split(new string[] { "," }, StringSplitOptions.None);
                var tableCashType = table.Clone();

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    for (int j = 0; j < checkCashTyep.Length; j++)
                    {
                        if (table.Rows[i]["nidx"].ToString() == checkCashTyep[j].ToString())
                        {
                            tableCashType.Rows.Add(new object[] { table.Rows[i]["nidx"].ToString(), table.Rows[i]["name"].ToString() });
                        }
                    }
                }
                var cashTypeList = tableCashType.AsEnumerable().Select(r => Convert.ToInt64(r["nidx"])).ToList();
                this.cmbCashType.EditValue = cashTypeList;                
            }

            // Must run before FillComboSubcode, which filters m_dtSubCodes.
            LoadAllSubCodes();

            // A single selection at index 1 fills card subcodes (type 1) and one at index 2 fills
            // bankbook subcodes (type 2). m_subCode then picks the entry, and at startup it is 0,
            // the 전체 entry.
            if (cmbCashType.SelectedIndex == 1 && cmbCashType.SelectedItems.Count == 1)
            {
                FillComboSubcode(cmbSubcode, 1, true, GVar.LoginUser.OfficeCode);

                this.cmbSubcode.SelectedIndex = m_subCode;
            }
            else if (cmbCashType.SelectedIndex == 2 && cmbCashType.SelectedItems.Count == 1)
            {
                FillComboSubcode(this.cmbSubcode, 2, true, GVar.LoginUser.OfficeCode);

                this.cmbSubcode.SelectedIndex = m_subCode;
            }
            else
            {
                // No subcode is chosen, so RefreshSheet adds no subcode condition, because it only
                // filters when SelectedIndex is above 0.
                this.cmbSubcode.SelectedIndex = -1;
            }

            InitSpread();

            // The first column searches with LIKE. Terms on s.depositor_name are later stripped
            // from the cashbook WHERE clause and applied only to the receive rows, the only place
            // alias s carries that column.
            this.m_FindSetupWindow.AddA("a.detail", "내역", FindSetupWindow.OperatorType.LIKE, true);
            this.m_FindSetupWindow.AddA("a.uname", "사용자");
            this.m_FindSetupWindow.AddA("a.cname", "사용처");
            /* 검색 쿼리 수정으로 인한 추가 */
            this.m_FindSetupWindow.AddA("s.depositor_name", "입금자명");
            this.m_FindSetupWindow.LoadRecentSetting();
            this.m_FindSetupWindow.Owner = this.Owner;
            // The import button is hidden for users without view rights on CashBookImportUC.
            if (GVar.Auth.GetValue("CashBookImportUC", AuthorityType.VIEW_OR_USE) == false)
            {
                this.btnImport.Visibility = Visibility.Collapsed;
            }
            InitFormConfig();

            // The filter-bar account finder allows several accounts. RefreshSheet reads
            // ResultMutiCode for a multiple pick and Code for a single one.
            CashBookAccountsFindWindow.Params p = new CashBookAccountsFindWindow.Params("");
            p.IsAllowMultiSelect = true;
            this.fbCashbookAcnt.Parms = p;

            return true;
        }

        /// <summary>
        /// Sets up the grid: style and layout from the grid config, name lookups for creator and
        /// updater, the payment type lookup, and number formats using the configured amount
        /// decimals. Totals are added for income and outlay only, since balance is a running value.
        /// </summary>
        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(this.m_cfgGrid, this);

            // Add ComboBox items
            this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Create lookup sources for [Payment Type]
            this.CreateList<sbyte>();

            this.dataGrid1.SetColumnTypeNumber("income", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("outlay", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("balance", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("income",GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("outlay",GVar.ConfigDB.OptAmtDecNum);
        }

        /// <summary>
        /// Fills the payment type column lookup with the fixed codes 0, 1 and 2 plus
        /// code_dictionary category 6 codes above 4. With T as sbyte, Convert.ChangeType throws
        /// OverflowException for any code outside -128 to 127.
        /// </summary>
        private void CreateList<T>()
        {
            //constant data
            List<KeyValuePair<T, string>> paymentTypeList =
                new List<KeyValuePair<T, string>>() {
                    new KeyValuePair<T, string>((T)Convert.ChangeType(0, typeof(T)), "현금"),
                    new KeyValuePair<T, string>((T)Convert.ChangeType(1, typeof(T)), "카드"),
                    new KeyValuePair<T, string>((T)Convert.ChangeType(2, typeof(T)), "통장")
            };

            // 입출금 그룹코드 구분.
            DataTable dTable = GVar.Db.GetDataTable("SELECT code, name FROM code_dictionary WHERE cate_code = 6 AND code > 4 AND hidden = 0", excepctionRethrow: false);
            foreach (DataRow row in dTable.Rows)
            {
                paymentTypeList.Add(new KeyValuePair<T, string>((T)Convert.ChangeType(GMod.ConvertToInt(row["code"].ToString()), typeof(T)), row["name"].ToString()));
            }
            this.cmbColPayType.ItemsSource = paymentTypeList;
        }

        /// <summary>
        /// Default stops are date, subname, account, detail, outlay and income. It is called again
        /// after the option dialog so new stops apply without a re-query.
        /// </summary>
        private void InitFormConfig()
        {
			this.m_gridTabStops = this.m_cfgForm.GetValue("MainGrid_TabStop", "sdate;subname;acntname;detail;outlay;income").Split(';');
        }

		/// <summary>
		/// Closes without view rights and switches to read-only mode without input rights. Unless
		/// the 경비입출관리_수동조회 setting is "True", it then runs the first query by raising the query
		/// button's click. bool.Parse throws if the stored text is not a boolean.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
			{
				Close();
				return;
			}

			if (!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.INPUT))
			{
				this.m_isReadOnlyAuth = true;
				SetInputEnabled(false);
			}

            if (bool.Parse(this.m_cfgForm.GetValue("경비입출관리_수동조회", false.ToString())) == false)
            {
                this.btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }

        private void Window_MdiTabActivated(object sender, DockItemActivatedEventArgs ea)
        {
            BugFixGridFocus(this.dataGrid1, this.cmbCashType);
        }

        /// <summary>
        /// The find window is closed here as well, then the form config and grid layout are saved.
        /// </summary>
        private void Window_Closing(object sender, ItemCancelEventArgs e)
        {
            this.m_FindSetupWindow.Close();
            ClosingCommon(this.m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// Unmodified F4, F5, F7, F8 and Escape press the delete, query, print, Excel and close
        /// buttons. A modified key falls through unhandled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnPrint);
                        e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnExcel);
                        e.Handled = true;
                    }
                    break;


                case Key.Escape:
                    // While a grid cell editor is open, Escape is left unhandled so the editor
                    // receives it and the window is not closed.
                    if (this.dataGrid1.View.ActiveEditor != null)
                        return;
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true;
                    }
                    break;

                case Key.F6:
                    break;
            }
        }

        /// <summary>
        /// Runs the query with the pending single-row key, if any, then clears it so later queries
        /// use the filters.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
			this.Cursor = Cursors.Wait;
			this.RefreshSheet(m_iKey);
            if (m_iKey!=-1) 
            { 
                this.m_iKey = -1;
            }
            this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// DeleteDetail returns how many rows were removed, and the success message appears only
		/// when that is at least one.
		/// </summary>
		private void btnDel_Click(object sender, RoutedEventArgs e)
		{
			if(this.DeleteDetail() > 0)
				FloatMsg.Show(Fenvonix.Properties.Resources.MSG_DEL_SUCC, this);

            this.dataGrid1.View.Focus();
        }


        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the separate (GV)PrintYn right, even though the F7 shortcut reaches
            // this handler too.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }
            MjDataGridPrintContent PrintView = new MjDataGridPrintContent();
            PrintView.Header.Title = this.Title;
            PrintView.Header.LeftText = GVar.LoginUser.OfficeName;
            // The header shows the office name and the period text from the date range control;
            // the grid is printed portrait and sent directly.
            PrintView.Header.CenterText = string.Format("( 기간: {0} ~ {1} )", this.termDate1.Text1, this.termDate1.Text2);
            PrintView.IsLandscape = false;

            this.dataGrid1.PrintDialog(PrintView, IsPrintSummaryFitRight: false, printDirectly: true);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid1);
		}

		private void btnAcntMng_Click(object sender, RoutedEventArgs e)
		{
			CashBookAccountsManageWindow w = new CashBookAccountsManageWindow();
			w.Owner = this.Owner;
			w.ShowDialog();
		}

        private void btnReport1_Click(object sender, RoutedEventArgs e)
        {
            // Opens the report as another MDI child through the application's main window instead
            // of as a dialog.
            MdiChildCommon w = new CashBookReportUC();
            ((MainWindow)Application.Current.MainWindow).MdiChildShow(w);
        }

		private void btnBankMove_Click(object sender, RoutedEventArgs e)
		{
			CashBookBankMoveDialog w = new CashBookBankMoveDialog();
			w.Owner = this.Owner;
			// After the dialog reports success the grid is re-queried so the new entries appear.
			w.EnableContinueSave = true;
			if (w.ShowDialog() != true)
				return;

			this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		private void btnOption_Click(object sender, RoutedEventArgs e)
		{
			// The dialog edits m_cfgForm itself. Only the tab stops are re-read here; the query
			// options take effect at the next RefreshSheet, which reads the config each time.
			CashBookSaveOptionWindow w = new CashBookSaveOptionWindow(this.m_cfgForm);
			w.Owner = this.Owner;
			if (w.ShowDialog() != true)
				return;

			this.InitFormConfig();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			MsgBox.ShowInformation("대체는 수입과 지출 등의 변동이 없는 거래(대체거래)를 기입하는 전표입니다.\n\n예를 들어 통장간 이체, 카드대금 입금등입니다.\n\n각 줄의 대체칸에 체크해 두면 일계표등의 관련 보고서 조회시 제외됩니다.");
		}


		#endregion ---------------------------------


		/**
		 * @brief
		 *		스프레드에 자료를 가져온다.
		 */
		public bool RefreshSheet(int _iKey = -1)
		{
            // Rebuilds m_dtTable from the database and rebinds the grid; returns false only when
            // the query yields no table. The flags come from the config each time. 수금포함 adds
            // payment and receive rows. 수금포함방식 0 groups them per day and 1 lists each record with
            // its customer. 카드제외 and 카드제외상세 drop card deals. 수수료포함 folds fees into the amount.
            // int.Parse throws on non-numeric stored values.
            var isCollapsed = Convert.ToBoolean(this.m_cfgForm.GetValue("수금포함", "False"));

            var isFee = int.Parse(this.m_cfgForm.GetValue("수금포함방식", "0"));

            var isCard = Convert.ToBoolean(this.m_cfgForm.GetValue("카드제외", "False"));

            var isCardFull = int.Parse(this.m_cfgForm.GetValue("카드제외상세", "0"));

            var isSummary = Convert.ToBoolean(this.m_cfgForm.GetValue("수수료포함", "False"));

            // Starts as the combo index and becomes the selected row's code when exactly one item
            // is selected. BBank records that an account or transfer filter applies; it suppresses
            // the payment/receive rows, which carry account 0 and no transfer flag.
            sbyte iCashType = (sbyte)this.cmbCashType.SelectedIndex;
            bool BBank = false;
            bool isCollOrPay = false;
            // Captured before the subcode combo is refilled further down, so the same entry can be
            // reselected.
            this.m_subCode = this.cmbSubcode.SelectedIndex;

            int iitemsCnt = 0;
            
            // The total item count lets the payment/receive branch tell "every cash type selected"
            // apart from a partial selection.
            if (this.cmbCashType.ItemsSource is DataView cmtView)
            {
                iitemsCnt = cmtView.Count;
                if (cmbCashType.SelectedItems.Count == 1)
                {
                    iCashType = (sbyte)GMod.ConvertToInt((((DataRowView)this.cmbCashType.SelectedItem)["code"].ToString()));
                }
            }

            m_InsertedKey = 0;

            StringBuilder sbQry = new StringBuilder();
            StringBuilder sbQryTemp = new StringBuilder();
            sbQry.Clear();
            // data_part 2 marks cashbook rows; the merged rows use 0 for payment and 1 for
            // receive. rowtype is -1 for accounts in section 2 and 0 otherwise, and a nonzero
            // rowtype blocks editing and deletion.
            sbQry.Append("SELECT 2 AS data_part, a.code, a.ocode, a.sdate, a.ctype, a.subcode, a.acntcode, a.detail, a.income, a.outlay, a.uname, a.cname, a.transfer, a.input1_type, a.b_logcode, a.data_created, a.data_creator, a.data_updated, a.data_updater");
			sbQry.Append(", b.name AS acntname, IF(b.`section` = 2, -1, 0) AS rowtype");

            // 계산서 번호 컬럼
            if(isFee == 1)
                sbQry.Append(", '' AS compSn");

            // 경비화면 입금자명
            sbQry.Append(", '' AS depositor_name");
            // The opening parentheses must pair with the closing ones appended after each join. In
            // director mode the text reads "FROM (((cashbook a INNER JOIN … ) INNER JOIN
            // office_x_office … ) LEFT JOIN bankbook c )".
            sbQry.AppendFormat(" FROM  ((");
            if (GVar.ConfigDB.AddonOfficesDirector)
                sbQry.AppendFormat("(");

            sbQry.AppendFormat("{0} a ", TABLE_NAME);

            sbQry.AppendFormat(" INNER JOIN {0} b ON (a.acntcode = b.code ))", CashBookAccountsTable.TABLE_NAME);
            if (GVar.ConfigDB.AddonOfficesDirector)
                sbQry.AppendFormat(" INNER JOIN office_x_office ox ON (a.ocode = ox.sub_ocode AND ox.ocode = {0}))", GVar.LoginUser.OfficeCode);

            sbQry.AppendFormat(" LEFT JOIN bankbook c  ON ( a.subcode = c.nidx ))");

            // The filters below apply only to a normal query. A single-row query matches on code
            // alone, but the payment/receive branch can still be added after it.
            if (_iKey == -1)
            {
                sbQry.AppendFormat(" WHERE a.sdate BETWEEN '{0}' AND '{1}'", this.termDate1.Text1, this.termDate1.Text2);
                // The helper returns the comparison that follows the column name, built from the
                // selected cash types.
                if (FillComboBoxUtil.GetComboBoxEditSelectCheck(this.cmbCashType))
                    sbQry.AppendFormat(" AND a.ctype {0}", FillComboBoxUtil.GetComboBoxEditString(this.cmbCashType));

                // Index 0 of each combo is the 전체/ALL entry, so only a later index adds a
                // condition.
                if (this.cmbSubcode.SelectedIndex > 0)
                    sbQry.AppendFormat(" AND a.subcode = {0}", this.cmbSubcode.SelectedValue);

                if (this.cmbOffice.SelectedIndex > 0)
                    sbQry.AppendFormat(" AND a.ocode = {0}", this.cmbOffice.SelectedValue);

                // A multi-account pick appends the finder's own comparison text; a single pick
                // compares with one code. Either sets BBank.
                if (this.fbCashbookAcnt.ResultMutiCode == "" || this.fbCashbookAcnt.ResultMutiCode == null)
                {
                    if (!this.fbCashbookAcnt.Code.Equals(string.Empty) && this.fbCashbookAcnt.Code != null)
                    {
                        sbQry.AppendFormat(" AND a.acntcode = {0}", fbCashbookAcnt.Code);
                        BBank = true;
                    }
                }
                else
                {
                    sbQry.AppendFormat(" AND a.acntcode  {0}", fbCashbookAcnt.ResultMutiCode);
                    BBank = true;
                }

                if (this.txtFind.Text != string.Empty && this.m_FindSetupWindow.SelCount() > 0)
                {
                    // Drops the OR-terms that mention s.depositor_name, which only the receive
                    // rows have, and rejoins the rest. For example, "(a.detail LIKE …) OR
                    // (s.depositor_name …)" becomes "(a.detail LIKE …)". If nothing remains, no
                    // search condition is added.
                    var whereTxtFind = this.m_FindSetupWindow.GetSQL(this.txtFind.Text).Split(new string[] { " OR " }, StringSplitOptions.RemoveEmptyEntries).Where(c => c.Contains("s.depositor_name") == false);
                    var strTxtFind = string.Join(" OR ", whereTxtFind);
                    if (string.IsNullOrEmpty(strTxtFind) == false)
                        sbQry.Append(" AND (" + strTxtFind + " ) ");
                }                    

                // Index 1 keeps rows with an income amount and index 2 rows with an outlay amount;
                // the same indices skip the opposite payment/receive branch below.
                switch (this.cmbInOutType.SelectedIndex)
                {
                    case 1:
                        sbQry.Append(" AND a.income IS NOT NULL");
                        break;
                    case 2:
                        sbQry.Append(" AND a.outlay IS NOT NULL");
                        break;
                }

                // Index 1 limits the list to transfer rows and sets BBank; index 2 excludes
                // transfers.
                switch (this.cmbTransfer.SelectedIndex)
                {
                    case 1:
                        sbQry.Append(" AND a.transfer = true");
                        BBank = true;
                        break;
                    case 2:
                        sbQry.Append(" AND a.transfer = 0");
                        break;
                }

                // 입거래 설정
                if (!isCollapsed)
                    sbQry.Append(" AND a.acntcode <> 2");

                //계좌 숨김
                sbQry.Append(" AND not (a.ctype = 2 AND c.hidden = 1) ");
            }
            else
                sbQry.AppendFormat(" WHERE a.code = {0}", _iKey);

            #region #.수금/지급 포함 추가
            // Payment and receive rows are merged only with 수금포함 on and no account or transfer
            // filter.
            if (isCollapsed && !BBank)
            {
                isCollOrPay = true;

                // Index 0 reads payment rows shown as outlay and index 1 reads receive rows shown
                // as income. Each synthetic code is the record number plus i*1000000000 +
                // 100000000: receive nidx 57 becomes 1100000057 and payment nidx 57 becomes
                // 100000057, so they cannot collide under the code primary key.
                string[] tName = { "payment", "receive"  };
                string strServiceAmt1 = "";
                string serviceVal, descPart, dummyVal;

                // Mode 0 yields one row per group, keyed by its smallest nidx and described as a
                // count such as "총 3건". Mode 1 yields one row per record, described by the
                // customer alias.
                if (isFee == 0)
                {
                    descPart = "MIN(s.nidx)";
                    dummyVal = "CONCAT('총 ', COUNT(*), '건')";
                    // {0} is later filled with "+" for payments and "-" for receipts, so dealtypes
                    // 1 and 2 carry amount plus fee when paid and amount minus fee when received.
                    if (isSummary)
                    {
                        if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "True")
                        {
                            // In the 마이너스금액반대로표기 mode the amount is not summed here, because the
                            // inner query is grouped per record and the outer query sums income
                            // and outlay.
                            strServiceAmt1 = "if(s.dealtype in (1, 2), (amount {0} fee), amount)";
                        }
                        else
                        {
                            strServiceAmt1 = "if(s.dealtype in (1, 2), SUM(amount {0} fee), SUM(amount))";
                        }                        
                    }
                    else
                    {
                        if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "True")
                        {
                            strServiceAmt1 = "amount";
                        }
                        else
                        {
                            strServiceAmt1 = "SUM(amount)"; 
                        }
                    }
                }
                else
                {
                    descPart = "s.nidx";
                    dummyVal = "c.comp_alias";
                    if (isSummary)
                        strServiceAmt1 = "if(s.dealtype in (1, 2), (amount {0} fee), amount)";
                    else
                        strServiceAmt1 = "amount";
                }
                // Runs once for payments and once for receipts, skipping the side the in/out
                // filter excludes.
                for (int i = 0; i < tName.Length; i++)
                {
                    if (this.cmbInOutType.SelectedIndex == 1 && i == 0) // 수령건
                        continue;
                    else if (this.cmbInOutType.SelectedIndex == 2 && i == 1) // 지급건
                        continue;

                    if (isSummary)
                    {
                        if (i == 0)
                            serviceVal = string.Format(strServiceAmt1, "+");
                        else
                            serviceVal = string.Format(strServiceAmt1, "-");
                    }
                    else
                    {
                        serviceVal = strServiceAmt1;
                    }

                    sbQry.Append(" UNION ALL ");

                    // In the reversed-sign mode with daily grouping, an outer SELECT wraps the
                    // per-record query. It sums income and outlay per day and is closed later by
                    // ") AS s" and a second GROUP BY.
                    if (isFee == 0 && m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "True")
                    {
                        sbQryTemp.Clear();
                        sbQryTemp.AppendFormat("SELECT {0} AS data_part", i);
                        sbQryTemp.AppendFormat(",{0} + {1} AS code, s.ocode, sdate, s.ctype, s.subcode", descPart, ((i * 1000000000) + 100000000));
                        sbQryTemp.Append(", 0 AS acntcode");
                        sbQryTemp.AppendFormat(", {0} AS detail", dummyVal);
                        sbQryTemp.AppendFormat(", SUM(income), SUM(outlay)", serviceVal);
                        sbQryTemp.Append(", '' AS uname, '' AS cname, 0 AS transfer, 0 AS input1_type, 0 AS b_logcode");
                        sbQryTemp.Append(", NULL AS data_created, NULL AS data_creator, NULL AS data_updated, NULL AS data_updater");
                        sbQryTemp.AppendFormat(", '{0}' AS acntname", (i == 0) ? "매입대금 지불" : "매출대금 수금");
                        sbQryTemp.Append(", -1 AS rowtype");
                        if (i == 1)
                        {
                            sbQryTemp.Append(", s.depositor_name");
                        }
                        else
                        {
                            sbQryTemp.Append(", '' AS depositor_name");
                        }
                        sbQryTemp.Append(" FROM (");
                    }

                    // In reversed-sign mode with per-record output the buffer is still empty, so
                    // nothing is added.
                    if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "True")
                    {
                        sbQry.Append(sbQryTemp);
                    }

                    sbQry.AppendFormat("SELECT {0} AS data_part", i);
                    
                    if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "False")
                    {
                        sbQry.AppendFormat(", {0} + {1} AS code, s.ocode, s.dealdate AS sdate, s.dealtype AS ctype, s.subcode"
                                , descPart, ((i * 1000000000) + 100000000));
                        sbQry.Append(", 0 AS acntcode");
                        sbQry.AppendFormat(", {0} AS detail", dummyVal);
                    }
                    else
                    {
                        if (isFee == 0)
                        {
                            sbQry.AppendFormat(", s.nidx, s.ocode, s.dealdate AS sdate, s.dealtype AS ctype, s.subcode", descPart);
                            sbQry.Append(", 0 AS acntcode, '' AS detail");
                        }
                        else
                        {
                            sbQry.AppendFormat(", {0} + {1} AS code, s.ocode, s.dealdate AS sdate, s.dealtype AS ctype, s.subcode"
                                    , descPart, ((i * 1000000000) + 100000000));
                            sbQry.AppendFormat(", 0 AS acntcode, {0} AS detail", dummyVal);
                        }
                    }


                    // Normal mode puts payment amounts in outlay and receipts in income.
                    // Reversed-sign mode moves negatives to the other side as positives. A payment
                    // of -5000 gives income if(-5000 > 0, 0, -5000) * -1 = 5000 and outlay 0, and
                    // a receipt of -3000 gives outlay 3000.
                    if (i == 0)
                    {
                        if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "False")
                        {
                            sbQry.AppendFormat(", 0 AS income, {0} AS outlay", serviceVal);
                        }
                        else
                        {
                            sbQry.AppendFormat(", if({0} > 0, 0, {0}) * -1 AS income", serviceVal);
                            sbQry.AppendFormat(", if({0} > 0, {0}, 0) AS outlay", serviceVal);
                        }
                    }  
                    else
                    {
                        if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "False")
                        {
                            sbQry.AppendFormat(", {0} AS income, 0 AS outlay", serviceVal);
                        }
                        else
                        {
                            sbQry.AppendFormat(", if({0} > 0, {0}, 0) AS income", serviceVal);
                            sbQry.AppendFormat(", if({0} > 0, 0, {0}) * -1 AS outlay", serviceVal);
                        }
                    }
                    sbQry.Append(", '' AS uname, '' AS cname, 0 AS transfer, 0 AS input1_type, 0 AS b_logcode");
                    // Daily groups have no single creator, so audit columns are null; per-record
                    // rows carry the record's own.
                    if (isFee == 0)
                        sbQry.Append(", NULL AS data_created, NULL AS data_creator, NULL AS data_updated, NULL AS data_updater");
                    else
                        sbQry.Append(", s.data_created, s.data_creator, s.data_updated, s.data_updater");
                    sbQry.AppendFormat(", '{0}' AS acntname", (i == 0) ? "매입대금 지불" : "매출대금 수금");
                    // rowtype -1 makes these rows read-only in the grid and refused by
                    // DeleteDetail.
                    sbQry.Append(", -1 AS rowtype");

                    // 계산서 번호 컬럼
                    if(isFee == 1)
                        sbQry.Append(", c.comp_sn AS compSn");

                    // 경비화면 입금자명
                    if(i == 1)
                    {
                        sbQry.Append(", s.depositor_name");
                    }
                    else
                    {
                        sbQry.Append(", '' AS depositor_name");
                    }

                    // The number of opening parentheses must match the joins appended below: one
                    // for the customers join and one for office_x_office.
                    string thisFrom = "";
                    if (isFee == 1)  // 계산서별을 보겠다면
                        thisFrom += "(";    
                    if (GVar.ConfigDB.AddonOfficesDirector)
                        thisFrom += "(";
                    sbQry.AppendFormat(" FROM {1} {0} s", tName[i], thisFrom);
                    if (isFee == 1)
                        sbQry.Append(" INNER JOIN customers c ON c.code = s.ccode)");
                    if (GVar.ConfigDB.AddonOfficesDirector)
                        sbQry.AppendFormat(" INNER JOIN office_x_office ox ON (s.ocode = ox.sub_ocode AND ox.ocode = {0}))", GVar.LoginUser.OfficeCode);
                    // The date range is inserted as literal text from the date control, as in the
                    // cashbook branch.
                    sbQry.AppendFormat(" WHERE s.dealdate BETWEEN '{0}' AND '{1}'", this.termDate1.Text1, this.termDate1.Text2);
                    bool bBracket = false;
                    // In per-record mode the detail column shows the customer alias, so a detail
                    // search is matched against comp_alias after AddSlashes escaping. bBracket
                    // records that a search condition exists, so later search terms join it with
                    // OR instead of AND.
                    if (this.txtFind.Text != string.Empty && isFee == 1 && this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false).IndexOf("a.detail", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        sbQry.AppendFormat(" AND c.comp_alias like '%{0}%' ", GVar.Db.AddSlashes(this.txtFind.Text));
                        bBracket = true;
                    }

                    /* 검색 쿼리가 문자열로 변환되다 보니 parse가 제대로 되지 않는 것을 수정 */
                    if (this.txtFind.Text != string.Empty && this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false).IndexOf("bl.gubun", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        // The pattern is greedy and runs from "(bl.gubun" to the last closing
                        // parenthesis in the generated search SQL.
                        Match match = System.Text.RegularExpressions.Regex.Match(this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false), @"\(bl\.gubun.*\)");
                        if (match.Success)
                        {
                            if (bBracket)
                                sbQry.AppendFormat(" OR {0}", match.ToString());
                            else
                                sbQry.AppendFormat(" AND {0}", match.ToString());
                        }
                    }

                    /* 검색 쿼리가 문자열로 변환되다 보니 parse가 제대로 되지 않는 것을 수정 */
                    /* 입금자명 항목은 입금일때만 해당 */
                    if (i == 1 && this.txtFind.Text != string.Empty && this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false).IndexOf("s.depositor_name", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        Match match = System.Text.RegularExpressions.Regex.Match(this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false), @"\(s\.depositor_name.*\)");
                        if (match.Success)
                        {
                            if (bBracket)
                                sbQry.AppendFormat(" OR {0}", match.ToString());
                            else
                                sbQry.AppendFormat(" AND {0}", match.ToString());
                        }
                    }
                    // With every cash type selected, dealtypes 3 and 4 are always dropped. With
                    // 카드제외 on, card type 1 is dropped too, except on receive rows when 카드제외상세 is
                    // 1, which keeps card receipts and drops only card payments.
                    if (this.cmbCashType.SelectedItems.Count == iitemsCnt)
                    {
                        if (isCard)
                        {
                            if (isCardFull == 1 && i == 1)
                            {
                                sbQry.AppendFormat(" AND s.dealtype NOT IN ({0}, {1})", 3, 4);
                            }
                            else
                            {
                                sbQry.AppendFormat(" AND s.dealtype NOT IN ({0}, {1}, {2})", 1, 3, 4);
                            }
                        }       
                        else
                        {
                            sbQry.AppendFormat(" AND s.dealtype  NOT IN ({0}, {1})", 3, 4);
                        }                                          
                    }
                    else if (this.cmbCashType.SelectedItems.Count > 1)
                    {
                        string comboSelectCheckString = string.Empty;
                        comboSelectCheckString = FillComboBoxUtil.GetComboBoxEditString(this.cmbCashType);
                        if (isCard)
                        {
                            if(isCardFull == 0 || (isCardFull == 1 && i == 0))
                            {
                                comboSelectCheckString = comboSelectCheckString.Replace("1,", "");
                                comboSelectCheckString = comboSelectCheckString.Replace(",1", "");
                            }
                        }                            
                        if (FillComboBoxUtil.GetComboBoxEditSelectCheck(this.cmbCashType))
                            sbQry.AppendFormat(" AND s.dealtype {0}", comboSelectCheckString);
                    }
                    else if (iCashType == 1 & isCard)
                    {
                        if (isCardFull == 0 || (isCardFull == 1 && i == 0))
                        {
                            sbQry.AppendFormat(" AND s.dealtype = -1");
                        }
                        else
                        {
                            sbQry.AppendFormat(" AND s.dealtype <> {0}", iCashType);
                        }                            
                    }
                    else
                    {
                        // A single cash type filters exactly and narrows by bankbook_code for bank
                        // type 2 or card_code for card type 1 when a subcode is chosen.
                        sbQry.AppendFormat(" AND s.dealtype = {0}", iCashType);

                        if (this.cmbSubcode.SelectedIndex > 0)
                        {
                            if (iCashType == 2)
                                sbQry.AppendFormat(" AND s.bankbook_code = {0}", this.cmbSubcode.SelectedValue);
                            else if (iCashType == 1)
                                sbQry.AppendFormat(" AND s.card_code = {0}", this.cmbSubcode.SelectedValue);
                        }
                    }
                    if (this.cmbOffice.SelectedIndex > 0)
                        sbQry.AppendFormat(" AND s.ocode = {0}", this.cmbOffice.SelectedValue);


                    // Daily grouping is by office, date, type and subcode; receipts also group by
                    // depositor, so each depositor gets its own row. In reversed-sign mode the
                    // inner query groups per record, including amount and, with fees, fee, and the
                    // outer query regroups per day.
                    if (isFee == 0)
                    {
                        // 서브쿼리 내용 추가
                        if (m_cfgForm.GetValue("마이너스금액반대로표기", "False") == "False")
                        {
                            sbQry.Append(" GROUP BY s.ocode, s.dealdate, s.dealtype, s.subcode");

                            if (i == 1)
                            {
                                sbQry.Append(", s.depositor_name");
                            }
                        }
                        else
                        {
                            sbQry.Append(" GROUP BY s.nidx, s.ocode, s.dealdate, s.dealtype, s.subcode, s.amount");

                            if (isSummary)
                            {
                                sbQry.Append(", s.fee");
                            }

                            if (i == 1)
                            {
                                sbQry.Append(", s.depositor_name");
                            }
                            sbQry.Append(" ) AS s");
                            sbQry.Append(" GROUP BY s.ocode, sdate, ctype, s.subcode");
                            if (i == 1)
                            {
                                sbQry.Append(", s.depositor_name");
                            }
                        }
                    }
                }
            }
            #endregion

            // Per-record merged output sorts by select-list positions 4 (sdate) and 17. Otherwise
            // it sorts by date, data_part and code, so on each day payment rows (0) come before
            // receipts (1) and cashbook rows (2).
            if (isCollOrPay && isFee == 1)
            {
                sbQry.Append(" ORDER BY 4, 17");
            }
            else
            {
                sbQry.Append(" ORDER BY 4, 1, 2");
            }

            string sQry = sbQry.ToString();            
            // The previous table is disposed before the new result replaces it.
            if (m_dtTable != null) 
            {
                this.m_dtTable.Dispose();
            }
            this.m_dtTable = GVar.Db.GetDataTable(sQry);
            // 데이터 테이블이 null일 때 예외처리
            if (m_dtTable == null)
            {
                return false;
            }
            
            
            // Re-reading subcodes picks up cards or bankbooks changed in other windows; it has to
            // precede AddLocalColumns, whose GetSubName reads them.
            LoadAllSubCodes(); //컴보박스 정보 바뀐거 로드
            AddLocalColumns(this.m_dtTable);

            // Runs after AddLocalColumns because the carried-forward row writes the balance
            // column.
            this.AddRowPrevBalance();

            // The code key lets rows be found with Rows.Find. AllowDBNull is then relaxed so the
            // blank entry row, which has no code until it is inserted, can be kept.
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable, "code");
            this.m_dtTable.Columns["code"].AllowDBNull = true;

            // Office 0 or below means ALL, so the subcode list falls back to the login user's
            // office.
            int ocode = (int)this.cmbOffice.SelectedValue;
            if (ocode <= 0)
                ocode = GVar.LoginUser.OfficeCode;
            // 팝업종료시 콤보 박스 초기화
            if (this.cmbCashType.SelectedIndex == 1 && cmbCashType.SelectedItems.Count == 1)
            {
                FillComboSubcode(this.cmbSubcode, 1, true, ocode);
                this.cmbSubcode.SelectedIndex = m_subCode;
            }
            else if (this.cmbCashType.SelectedIndex == 2 && cmbCashType.SelectedItems.Count == 1)
            {
                FillComboSubcode(this.cmbSubcode, 2, true, ocode);
                this.cmbSubcode.SelectedIndex = m_subCode;
            }
            else
            {
                this.cmbSubcode.SelectedIndex = -1;
            }

            this.dataGrid1.ItemsSource = this.m_dtTable;
            // The blank entry row is added after binding and becomes the table's last row.
            AddNewRow();

            // Starts at index 1, the first data row, using the carried-forward balance in row 0 as
            // the opening figure.
            this.RefreshBalance(1);  // 잔액 다시 계산

            this.tableView1.MoveLastRow();

            // With the 경비기본커서사용여부 setting off, the cursor lands on the account column of the new
            // row; with it on, it lands on the date column.
            if (bool.Parse(this.m_cfgForm.GetValue("경비기본커서사용여부", false.ToString())) == false)
            {
                if (this.dataGrid1.CurrentColumn != this.col_acntname)
                    this.dataGrid1.CurrentColumn = this.col_acntname;
            }
            else
            {
                if (this.dataGrid1.CurrentColumn != this.col_sdate)
                    this.dataGrid1.CurrentColumn = this.col_sdate;
            }
            this.dataGrid1.SelectItem(this.dataGrid1.View.FocusedRowHandle);

            if (this.m_dtTable.Rows.Count > 0)
                this.dataGrid1.View.Focus();

            return true;
        }

        /**
		 * @brief
		 *		스프레드에 가상 컬럼 추가.
		 *		컬럼명 : subname, balance
		 */
        private void AddLocalColumns(DataTable _dtTable)
		{
			// 가상 컬럼 추가
			_dtTable.Columns.Add("subname", typeof(string));
			// Adds the display-only subname and balance columns and fills subname from the row's
			// type and subcode. An empty-string subcode is stored back as 0; a non-numeric one is
			// only treated as 0 for the lookup. AcceptChanges afterwards keeps these filled-in
			// values from marking rows as modified, so the edit handler still sees them as
			// unchanged.
			_dtTable.Columns.Add("balance", typeof(double));

			int iSubCode;
			foreach(DataRow dtRow in _dtTable.Rows)
			{
				if(dtRow["subcode"].GetType() == typeof(string) && dtRow["subcode"].ToString() == string.Empty)
				{
					iSubCode = 0;
					dtRow["subcode"] = iSubCode;
				}
				else if(!int.TryParse(dtRow["subcode"].ToString(), out iSubCode))
					iSubCode = 0;
				dtRow["subname"] = GetSubName(Convert.ToSByte(dtRow["ctype"]), iSubCode);
			}

			this.m_dtTable.AcceptChanges();
		}

		/**
		 * @brief
		 *		입력창 활성/비활성화
		 * @param
		 *		[in] _isEnabled true:활성, false:비활성
		 */
		private void SetInputEnabled(bool _isEnabled)
		{
            // Turns grid editing and the delete button off for read-only users.
            this.tableView1.AllowEditing = _isEnabled;
            this.btnDel.IsEnabled = _isEnabled;
        }

        #region ---------- Delete ----------
        /**
		 * @brief
		 *		세부항목 삭제
		 */
        private int DeleteDetail()
		{
			// Deletes the selected rows one by one and returns how many were removed. Needs DEL
			// rights and more than one table row; 0 means nothing was done.
			if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL) || this.m_dtTable.Rows.Count <= 1)
				return 0;

			bool rest;
			if (!TableBase.SelectRowsToDelete(this.dataGrid1, this.m_dtTable, out rest))
				return 0;

			// 전기이월, 입/출금 연동자료는 삭제할 수 없음.
			foreach (var item in this.dataGrid1.SelectedItems)
			{
				if (Convert.ToInt64(((DataRowView)item)["rowtype"]) != 0)
				{
					MsgBox.ShowInformation("전기이월과 입/출금 연동자료는 삭제할 수 없습니다.");
					return 0;
				}
			}

            // 마감일 이전자료는 삭제할 수 없음
            foreach (var item in this.dataGrid1.SelectedItems)
            {                
                if (DateTime.Compare((DateTime)((DataRowView)item)["sdate"], GVar.ConfigDB.LastClosingDate) <= 0)
                {
                    MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_DATA_CLOSED);
                    return 0;
                }
            }

			string strCmd = "삭제";
			if (MsgBox.ShowYesNo(Fenvonix.Properties.Resources.MSG_DEL_YN
				+ string.Format("\n({0}건 선택됨)", this.dataGrid1.SelectedItems.Count), strCmd, false) == MessageBoxResult.No)
			{
				// When the helper reported rest, answering No also clears the selection.
				if (rest)
                    this.dataGrid1.UnselectAll();
				return 0;
			}

			// The first selected row's list index is kept so balances can be recomputed from there
			// after removal.
			int iHandle = this.dataGrid1.GetListIndexByRowHandle(this.dataGrid1.GetSelectedRowHandles()[0]);

			// Keys are copied out before any delete, because deleting rows changes the grid's
			// selection.
			string[] strKeys = new string[this.dataGrid1.SelectedItems.Count];
			int i = 0;
			foreach(DataRowView drvRow in this.dataGrid1.SelectedItems)
				strKeys[i++] = drvRow[this.m_dbObject.KeyField].ToString();

			ProgressDialog prgwin = null;
			if(strKeys.Length > 1)
			{
				prgwin = new ProgressDialog();
				prgwin.Show(this.Owner, "삭제중...", strKeys.Length);
			}

			int nDelCount = 0;
			// Each key is validated, deleted in the database and removed from m_dtTable in turn.
			// The first failure stops the loop and returns the count so far; rows already deleted
			// stay deleted.
			for(int j = 0; j < strKeys.Length; j++)
			{
                if (!this.m_dbObject.IsValidDelete(strKeys[j]))
                {
                    if (m_dbObject.LastInvalidErrMessage != string.Empty)
                        System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                    else
                        System.Windows.MessageBox.Show("알 수 없는 오류 발생!");
                    return nDelCount;
                }


                if (!this.m_dbObject.DeleteRow(strKeys[j], true))
                    return nDelCount;
                nDelCount++;
				GVar.Db.DataRowDelete(this.m_dtTable, strKeys[j]);
				if(prgwin != null)
					prgwin.Increase();
			}
			if(prgwin != null)
				prgwin.Close();

			// Recomputes only when the first deleted position is before the last row. For example,
			// in a 10-row table after deletion, iHandle 4 recomputes rows 4 to 8.
			if(iHandle < this.m_dtTable.Rows.Count - 1)
				this.RefreshBalance(iHandle);

			return nDelCount;
		}
        #endregion ----------

        /// <summary>
        /// Builds the blank entry row with the current office, the login user as creator and
        /// updater, and rowtype 0. The date follows the 신규등록일자설정사용 setting: value 0 of 신규등록일자설정
        /// gives today, 1 the range start and 2 the range end. Any other value leaves the date
        /// unset.
        /// </summary>
        private DataRow AddNewRow()
        {
            var dtRow = this.m_dbObject.GetNewRow(this.m_dtTable);
            dtRow["data_part"] = 2;
            if (this.cmbOffice.SelectedIndex > 0)
                dtRow["ocode"] = this.cmbOffice.SelectedValue;
            else
                dtRow["ocode"] = GVar.LoginUser.OfficeCode;
			dtRow["rowtype"] = 0;	// 신규행

            dtRow["data_creator"] = GVar.LoginUser.UserCode;
            dtRow["data_updater"] = GVar.LoginUser.UserCode;

            // At most two rows means the carried-forward row plus this new one, so there is no
            // earlier entry to copy: the date defaults to today and the type to cash.
            if (m_dtTable.Rows.Count <= 2)
            {
                if (m_cfgForm.GetValue("신규등록일자설정사용", "False") == "True")
                {
                    if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 0)
                    {
                        dtRow["sdate"] = DateTime.Today;
                    }
                    else if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 1)
                    {
                        dtRow["sdate"] = this.termDate1.SelectedDate1;
                    }
                    else if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 2)
                    {
                        dtRow["sdate"] = this.termDate1.SelectedDate2;
                    }
                }
                else
                {
                    dtRow["sdate"] = DateTime.Today;
                }

                dtRow["ctype"] = 0;
                dtRow["subcode"] = 0;
                dtRow["subname"] = "현금";
            }
            else
            {
                // Rows[Count - 2] is the row just above the new one. Its date is copied unless the
                // date setting applies, and its cash type, subcode and subname are always copied.
                var dtPrevRow = this.m_dtTable.Rows[this.m_dtTable.Rows.Count - 2];
                if (m_cfgForm.GetValue("신규등록일자설정사용", "False") == "True")
                {
                    if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 0)
                    {
                        dtRow["sdate"] = DateTime.Today;
                    }
                    else if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 1)
                    {
                        dtRow["sdate"] = this.termDate1.SelectedDate1;
                    }
                    else if (int.Parse(m_cfgForm.GetValue("신규등록일자설정", "0")) == 2)
                    {
                        dtRow["sdate"] = this.termDate1.SelectedDate2;
                    }
                }
                else
                {
                    dtRow["sdate"] = dtPrevRow["sdate"];
                }

                dtRow["ctype"] = dtPrevRow["ctype"];
                dtRow["subcode"] = dtPrevRow["subcode"];
                dtRow["subname"] = dtPrevRow["subname"];
            }
            return dtRow;
        }

        /// <summary>
        /// Acts only on Enter inside an open editor of the subname or account column. When both the
        /// cell and the editor are empty, the editor value is pushed to 1 and back to empty before
        /// Enter is processed. Those two columns' validate handlers open a find window using the
        /// editor text.
        /// </summary>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
            if (e.Key != Key.Return)
                return;
            if (this.dataGrid1.View.ActiveEditor == null)
                return;

            if( (new string[] { "subname", "acntname" }).Contains(this.dataGrid1.CurrentColumn.FieldName) == false)
                return;

            string currentcell=string.Empty;
            string editvalue = string.Empty;
            
            if(this.dataGrid1.GetFocusedValue() != null)
                currentcell = this.dataGrid1.GetFocusedValue().ToString();
            if(this.dataGrid1.View.ActiveEditor != null && this.dataGrid1.View.ActiveEditor.EditValue != null)
                editvalue = this.dataGrid1.View.ActiveEditor.EditValue.ToString();
            
            if (currentcell == string.Empty && editvalue==string.Empty)
            {
                this.dataGrid1.View.ActiveEditor.EditValue = 1;
                this.dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        

        #region ---------- ColumnHandler ----------
        //계정과목
        private void GridColumn_Acntname_Validate(object sender, GridCellValidationEventArgs e)
        {
            // Opens the account finder seeded with the typed text. One account may be picked, and
            // new accounts may be added there.
            CashBookAccountsFindWindow.Params fp = new CashBookAccountsFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            fp.IsAllowMultiSelect = false;
            fp.IsAllowAddNew = true;
            var selRow = TableBase.ShowFindWindow(new CashBookAccountsTable.DataFind(), fp, Window.GetWindow(this));
            if (selRow != null)
            {
                // The old account's section decides which amount side currently holds the value:
                // none gives 0, section "0" reads income, and any other section reads outlay.
                var oldRow = ((DataRowView)e.Row).Row;

                // to value before changed
                var oldSection = string.Empty;
                if(oldRow["acntcode"] != DBNull.Value && oldRow["acntcode"].ToString() != "0")
                    oldSection = CashBookAccountsTable.GetSection(oldRow["acntcode"].ToString(), GVar.Db);

                // let value changed
                oldRow["acntcode"] = selRow["code"];
                sbyte changedSection;

                var changedSection2 = Convert.ToSByte(selRow["section"]);
                double oldValue;


                if (string.IsNullOrEmpty(oldSection))
                {
                    changedSection = -1;
                    oldValue = 0;
                }
                else if (oldSection == "0")
                {
                    changedSection = 0;
                    oldValue = oldRow["income"] == DBNull.Value ? 0.0d : (double)oldRow["income"];
                }
                else
                {
                    changedSection = 1;
                    oldValue = oldRow["outlay"] == DBNull.Value ? 0.0d : (double)oldRow["outlay"];
                }
                // When the section side changes, the amount moves across. For example, a row with
                // outlay 5000 whose new account is in section 0 ends with income 5000 and outlay
                // null. A blank row gets 0 on the new account's side, which makes that amount cell
                // editable.
                if (changedSection != changedSection2)
                {
                    if (changedSection2 == 0)
                    {
                        oldRow["income"] = oldValue;
                        oldRow["outlay"] = DBNull.Value;
                    }
                    else
                    {
                        oldRow["income"] = DBNull.Value;
                        oldRow["outlay"] = oldValue;
                    }
                }

                // Writing the account name into the editor is what changes the acntname cell;
                // tableView1_CellValueChanged inserts a new row when that column changes.
                this.dataGrid1.View.ActiveEditor.EditValue = selRow["name"];
                this.dataGrid1.Focus();
            }
            else
            {
                // Cancelling the finder discards the edit; if Enter caused it, the cursor stays on
                // this cell instead of moving on.
                this.dataGrid1.View.HideEditor();

                // 입력 유틸
                if (this.dataGrid1.IsEnterKeyPressed)
                    this.dataGrid1.StayCurrentCell(e);              
            }
        }

        //항목 및 분류 부문
        private void GridColumn_SubName_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRow oldRow = ((DataRowView)e.Row).Row;

            // The subcode finder is limited to the row's own office.
            CashBookSubCodeFindWindow.Params fp = new CashBookSubCodeFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            fp.Ocode = (int)oldRow["ocode"];

            var selRow = TableBase.ShowFindWindow(new CashBookSubCodeTable.DataFind(), fp, Window.GetWindow(this));
            if (selRow != null)
            {
                // The picked code has the form "type-number" built by LoadAllSubCodes, so "2-15"
                // gives type 2 and subcode 15. The first character is read as the type.
                sbyte ctype = Convert.ToSByte(selRow["code"].ToString().Substring(0, 1));
                int scode = Convert.ToInt32(selRow["code"].ToString().Substring(2));

                oldRow["ctype"] = ctype;
                oldRow["subcode"] = scode;

                this.dataGrid1.View.ActiveEditor.EditValue = selRow["subname"];
                this.dataGrid1.Focus();
            }
            else
            {
                this.dataGrid1.View.HideEditor();
                // 입력 유틸
                if (this.dataGrid1.IsEnterKeyPressed)
                    this.dataGrid1.StayCurrentCell(e);
            }
        }

        
        /// <summary>
        /// Runs after every cell edit and decides whether to reject it, insert the row or save the
        /// change. Rejection happens for unchanged values, read-only users and closed periods. A
        /// blank entry row is inserted only when its account is set. An existing row is updated one
        /// field at a time after permission and confirmation checks.
        /// </summary>
        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			#region 값 확인 후 RowRejectChanges
            object newVal = e.Value;
            DataRow dtRow = ((DataRowView)e.Row).Row;
			// DBNull이면 DB NotNull값으로 변환 치환
			if(newVal == DBNull.Value && !(new string[] { "dr_amt", "cr_amt" }).Contains(e.Column.FieldName))
			{
				// A cleared cell takes the database's not-null default for the column type, except
				// in the dr_amt and cr_amt fields.
				newVal = GVar.Db.GetDbNotNullValue(this.m_dtTable.Columns[e.Column.FieldName].DataType);
                dtRow[e.Column.FieldName] = newVal;
            }
            // 원래 변경전 값과 비교하여 변경된 값이 없으면 아래의 코드 진행 안 함
            if (e.OldValue == newVal || e.OldValue.Equals(newVal))
                return;

            // 읽기전용이거나 마감일 이전 자료라면 원래값으로 되돌림
            if (this.m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                RowRejectChanges(dtRow, e.RowHandle);
                return;
            }

            if (DateTime.Compare((DateTime)dtRow["sdate"], GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_DATA_CLOSED);
                RowRejectChanges(dtRow, e.RowHandle);
                return;
            }

            // A date change is also refused when the old date is on or before the closing date, so
            // a closed entry cannot be moved into an open period.
            if (e.Column == this.col_sdate && DateTime.Compare((DateTime)e.OldValue, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_DATA_CLOSED);
                RowRejectChanges(dtRow, e.RowHandle);
                return;
            }
			#endregion -----------------------------------------------

			int iHandle = this.dataGrid1.GetListIndexByRowHandle(e.RowHandle);

			#region #.신규자료(계정과목)
			// The blank entry row is written only once its account is chosen; edits to other
			// columns of an Added row stay local until then.
			if(dtRow.RowState == DataRowState.Added)
			{
				if(e.Column.FieldName != "acntname")
					return;
				var newRow = dtRow;

				if (!this.m_dbObject.IsValidInput(SaveMode.ADDNEW, newRow))
				{
                    if (m_dbObject.LastInvalidErrMessage != string.Empty)
                        System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                    else
                        System.Windows.MessageBox.Show("알 수 없는 오류 발생!");
                    // A failed validation puts the previous cell value back and leaves the row
                    // unsaved.
                    newRow[e.Column.FieldName] = e.OldValue;
                    return;
				}

				if (this.m_dbObject.InsertRow(newRow, true))
				{
					// After a successful insert a new blank row is appended, balances are
					// recomputed from the inserted row, and its key is kept so later edits to it
					// skip the confirmation prompt.
					this.AddNewRow();

                    //중간 행 변경시 잔액 다시 계산
                    this.RefreshBalance(iHandle);

                    // 수금, 지굼 연계 자료 생성 후 경비의 해당 계정과목 자동포커스 이동
                    // Only a row that was inserted has a key; a failed insert leaves it DBNull.
                    m_InsertedKey = Convert.ToInt64(m_dtTable.Rows[iHandle][this.m_dbObject.KeyField]);
                }
				return;
			}
			#endregion ---------------

			#region #.기존자료, 변경값을 DB에 반영

			#region #.세부내용 자동넘김
            // Filling a previously empty detail, user or place cell, or a zero income or outlay,
            // counts as first entry and does not need EDIT rights; any other change does.
            bool isAutoPass = false;

            // 세부내용, 사용자, 사용처, 입금액, 출금액 중 하나에서 값이 없었는데 입력이 발생했을 경우에는 세부수정 권한 체크 하지 않음
            switch (e.Column.Name)
            {
                case "col_detail":
                case "col_uname":
                case "col_cname":
                    if (string.IsNullOrEmpty(e.OldValue.ToString()) && !string.IsNullOrEmpty(newVal.ToString()))
                        isAutoPass = true;
                    break;
                case "col_outlay":
                    if (GMod.ConvertToDouble(e.OldValue.ToString()) == 0)
                        isAutoPass = true;
                    break;
                case "col_income":
                    if (GMod.ConvertToDouble(e.OldValue.ToString()) == 0)
                        isAutoPass = true;
                    break;

                default:
                    break;
            }

            // 자동넘김이 아닐 경우 세부수정 권한 체크
            if (!isAutoPass && !GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.EDIT))
            {
                dtRow.RejectChanges();
                return;
			}
			#endregion ----------

			// 전표수정묻지않기 defaults to "True", so the prompt, which shows the old value, appears only
			// when the setting is explicitly "False". The row inserted last in this session is
			// never prompted.
			if (m_cfgForm.GetValue("전표수정묻지않기", "True") == "False" && Convert.ToInt64(m_dtTable.Rows[iHandle][this.m_dbObject.KeyField]) != m_InsertedKey)
			{
				if (MsgBox.ShowYesNo("정말 수정하시겠습니까?" 
					+ "\n(※ 현재창 [설정]에서 [전표 수정시 묻지 않고 바로 수정]에 체크하면, 이 메시지가 생략됩니다.)" 
					+ "\n이전 데이터: " + e.OldValue, "", true) == MessageBoxResult.No)
				{
					dtRow.RejectChanges();
					return;
				}
			}

			// Commits a pending proposed version so the row state reflects the edit before
			// UpdateDetail writes it.
			if (dtRow.RowState == DataRowState.Unchanged && dtRow.HasVersion(DataRowVersion.Proposed))
				dtRow.EndEdit();
			if (!UpdateDetail(dtRow, e.Column.FieldName, iHandle))
			{
				dtRow.RejectChanges();
				return;
			}

			// Only amount changes affect balances, which are recomputed from the edited row
			// downward.
			if (e.Column.FieldName == "income" || e.Column.FieldName == "outlay")
				this.RefreshBalance(iHandle);
			#endregion ------------------------
		}

		/**
		 * @brief
		 *		변경을 취소하고, 신규행이면 행 다시 추가
		 * @param
		 *		[in] dtRow: 취소할 DataRow
		 * @param
		 *		[in] _rowHandle : 행번호
		 */
		private void RowRejectChanges(DataRow dtRow, int _rowHandle)
        {
            // Rejecting changes on an Added row removes it from the table, so a fresh blank entry
            // row is appended and the view moves onto it.
            if (dtRow.RowState == DataRowState.Added)
            {
                dtRow.RejectChanges();

                this.AddNewRow();                
                this.tableView1.MoveNextRow();
            }
            else
            {
                dtRow.RejectChanges();
            }
        }

        /**
		 * @brief
		 *		세부데이터를 DB에 수정한다.
         * @param
		 *		[in,out] _dtRow : 갱신할 데이타 로우
		 * @param
		 *		[in] _fieldName : 변경된 필드명
         * @param
		 *		[in] _listindex : 현재 리스트 인덱스
		 * @return
		 *		true : 성공
		 */
        private bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex)
		{
			// Saves an existing row after the read-only check, stamps the login user as updater
			// and validates in EDIT mode. Returns false on any failure so the caller can reject
			// the edit.
			if (this.m_isReadOnlyAuth)
			{
				MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
				return false;
            }
            // 세부데이터 변경
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            if (!this.m_dbObject.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                else
                    System.Windows.MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }
            if (!this.m_dbObject.UpdateRow(_dtRow, true))
				return false;

			return true;
		}
        #endregion ---------- ----------
        #region ---------- ColumnHandler ----------
        private void tableView1_GotFocus(object sender, RoutedEventArgs e)
		{
			// On focus the current cell's editor opens with its text selected, for direct typing.
			if(this.m_dtTable != null && this.m_dtTable.Rows.Count >= 1)
			{
                if (this.tableView1.ActiveEditor == null)
                    this.tableView1.ShowEditor();
                if (this.tableView1.ActiveEditor != null)
                    this.tableView1.ActiveEditor.SelectAll();
            }
		}

        private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            this.dataGrid1.RowChangedSelection(e);
        }
        /// <summary>
        /// Enter-driven navigation only: when the next column is not a tab stop, the cursor moves
        /// on one more cell and opens its editor with text selected.
        /// </summary>
        private void dataGrid1_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
		{
            if (!this.IsLoaded)
                return;

			if (!Keyboard.IsKeyDown(Key.Return) && !this.dataGrid1.IsEnterKeyPressed)
				return;

            if (e.NewColumn != null && !IsTabStopColumn(e.NewColumn.FieldName))
            {
                this.tableView1.MoveNextCell();
                if (this.tableView1.ActiveEditor == null)
                    this.tableView1.ShowEditor();
                if (this.tableView1.ActiveEditor != null)
                    this.tableView1.ActiveEditor.SelectAll();
            }
        }

        /// <summary>
        /// Income and outlay count as stops only when the focused row has a value there. For
        /// example, a row with outlay 3000 and null income stops at outlay but skips income.
        /// </summary>
        private bool IsTabStopColumn(string _fieldName)
		{
			if(this.m_gridTabStops == null)
				return true;
			
            bool isTab = this.m_gridTabStops.Contains(_fieldName);
			// 입금칸, 출금칸에서 값이 있는 경우만 탭스탑 시키기.
			if(isTab)
			{
				if(_fieldName == "income" || _fieldName == "outlay")
				{
					if(((DataRowView)this.dataGrid1.GetFocusedRow())[_fieldName] == DBNull.Value)
						isTab = false;
				}
			}
			return isTab;
		}

		/// <summary>
		/// Rows with a nonzero rowtype (carried-forward, merged payment/receive and section-2 rows)
		/// cannot be edited. A null amount cell stays closed, so only the side set by the account
		/// handler opens.
		/// </summary>
		private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e)
		{
			// 읽기전용 열인지 체크한다.
			if (Convert.ToInt64(((DataRowView)e.Row)["rowtype"]) != 0)
			{
				e.Cancel = true;
				return;
			}
            

            if ( (e.Column == col_income || e.Column == col_outlay) && e.Value == DBNull.Value)
                e.Cancel = true;

		}
		#endregion ---------


		/// <summary>
		/// Deferred through the dispatcher so the cell button's own click handling finishes before
		/// the editor is manipulated.
		/// </summary>
		private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			this.Dispatcher.BeginInvoke(new Action(CellButtonClick));
		}

		/// <summary>
		/// Forces a visible value change by passing an empty editor through 1 and then to empty.
		/// The editor is then closed, which lets the column's validate handler run, and reopened.
		/// </summary>
		private void CellButtonClick()
		{
			if (this.dataGrid1.View.ActiveEditor == null)
                return;

			if (this.dataGrid1.View.ActiveEditor.EditValue == null || this.dataGrid1.View.ActiveEditor.EditValue.ToString() == string.Empty)
                this.dataGrid1.View.ActiveEditor.EditValue = 1;

            this.dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            this.dataGrid1.View.CloseEditor();
            this.dataGrid1.View.ShowEditor();
        }

        /// <summary>
        /// Reads visible cards (type 1) and visible bankbooks (type 2) into one table keyed by
        /// "type-nidx", such as "1-7" or "2-15". Bankbook names combine bank alias, name and
        /// account number, so alias A, name Main and number 100 give "A Main(100)". Returns false
        /// and leaves m_dtSubCodes null when the query yields no table.
        /// </summary>
        private bool LoadAllSubCodes()
        {
            StringBuilder sbQry = new StringBuilder();
            sbQry.Append("SELECT CONCAT('1-', nidx) AS code, 1 AS type_code, nidx AS subcode, name AS subname, ocode, '' AS line FROM credit_card WHERE hidden = 0");
            sbQry.Append(" UNION ALL ");
            sbQry.Append("SELECT CONCAT('2-', a.nidx) AS code, 2 AS type_code, a.nidx AS subcode,");
            sbQry.Append(" CONCAT(b.bankalias, ' ', a.name, '(', a.acntnumber, ')') AS subname,");
            sbQry.Append(" ocode");
            sbQry.Append(", a.line");
            sbQry.Append(" FROM bankbook AS a");
            sbQry.Append(" INNER JOIN bank AS b ON a.bankcode = b.code WHERE a.hidden = 0");
            sbQry.Append(" ORDER BY line, 1, 3");

            if (this.m_dtSubCodes != null) this.m_dtSubCodes.Dispose();
            this.m_dtSubCodes = GVar.Db.GetDataTable(sbQry.ToString());
            // 데이터 테이블이 null일 때 예외처리
            if (m_dtSubCodes == null)
            {
                return false;
            }
            
            // The key on code lets GetSubName look rows up with Rows.Find.
            GVar.Db.CreateTablePrimaryKey(this.m_dtSubCodes, "code");

            return true;
        }

        //20190420 서브코드 가져오는 함수 추가
        private string GetSubName(sbyte typeCode, int subcode)
        {
            string strSubName;

            if (typeCode == 0)
            {
                strSubName = "현금";
            }
            else if (typeCode == 1 || typeCode == 2)
            {
                string subCode = string.Format("{0}-{1}", typeCode, subcode);
                DataRow row = this.m_dtSubCodes.Rows.Find(subCode);
                if (row == null)
                    strSubName = subCode;
                else
                    strSubName = row["subname"].ToString();
            }
            else
            {
                strSubName = CodeDictionaryTable.GetNameOrCode(GVar.Db, 6, typeCode.ToString(), false);
            }

            return strSubName;
        }

        /// <summary>
        /// Skips the first selection made while the combo is filled. For a cash type index above 1
        /// the subcode list is rebuilt for the new office, then the grid is re-queried.
        /// </summary>
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            sbyte iCashType = (sbyte)this.cmbCashType.SelectedIndex;

            if (iCashType > 1)
            {
                int ocode = (int)this.cmbOffice.SelectedValue;

                if (ocode <= 0)
                    ocode = GVar.LoginUser.OfficeCode;

                FillComboSubcode(this.cmbSubcode, iCashType, true, ocode);
            }
            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Rebuilds the subcode list for the newly selected cash type and office; an ALL office
        /// falls back to the login user's office.
        /// </summary>
        private void cmbCashType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;
			
			sbyte iCashType = (sbyte)this.cmbCashType.SelectedIndex;

            int ocode = (int)this.cmbOffice.SelectedValue;
            if (ocode <= 0)
                ocode = GVar.LoginUser.OfficeCode;

            FillComboSubcode(this.cmbSubcode, iCashType, true, ocode);
        }
		
        /// <summary>
        /// Lists the subcodes of one cash type under a leading 전체 entry with key 0 and selects it.
        /// Types outside 1 to 4, including 0 for cash or a multi-selection, leave the combo empty.
        /// For example, type 2 and office 3 filter with "type_code = 2 AND ocode = 3".
        /// </summary>
        private void FillComboSubcode(System.Windows.Controls.ComboBox _cmb, sbyte _cashType, bool _includeHidden, int _ocode)
		{
            _cmb.ItemsSource = null;
            _cmb.Items.Clear();

			if(_cashType <= 0 || _cashType > 4)
				return;
			
			string strFilter = "type_code = " + _cashType;

            if (_ocode > 0)
                strFilter = string.Concat(strFilter, " AND ocode = ", _ocode);

            DataRow[] dr = this.m_dtSubCodes.Select(strFilter);
            if (dr == null)
                return;

            List<KeyValuePair<int, string>> Selects = new List<KeyValuePair<int, string>>();
            Selects.Add(new KeyValuePair<int, string>(0, "전체"));
            foreach (DataRow dtRow in dr)
            {
                Selects.Add(new KeyValuePair<int, string>((int)dtRow["subcode"], dtRow["subname"].ToString()));
            }
            _cmb.ItemsSource = Selects;
            _cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// A successful account pick in the filter bar re-queries at once.
        /// </summary>
        private void fbCashbookAcnt_AfterFind(object sender, bool succ)
        {
            if (succ)
            {
                this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }    
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            this.m_FindSetupWindow.ShowDialog(this.btnFindSetup);
        }

        /**
		 * @brief
		 *		입출금 조회 구분 조회
		 */
        private void cmbInOutType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        //이체 구분 조회
        private void cmbTransfer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

		/**
		 * @brief
		 *		전기이월을 계산하여 맨 처음에 붙인다.
		 */
		private void AddRowPrevBalance()
		{
			// Computes the opening balance at the range start and inserts it as row 0, with code
			// 0, rowtype -1 and the label [전기이월]. With every cash type selected, type -1 and no
			// combo are passed; otherwise the combo index and the combo itself are passed. The fee
			// and card settings are the same ones RefreshSheet uses.
			int subCode = this.cmbSubcode.SelectedValue == null ? 0 : (int)this.cmbSubcode.SelectedValue;
            bool isCollapsed = Convert.ToBoolean(m_cfgForm.GetValue("수금포함", "False"));
            double d=0;
            bool isSummary = Convert.ToBoolean(m_cfgForm.GetValue("수수료포함", "False"));
            bool isCard = Convert.ToBoolean(m_cfgForm.GetValue("카드제외", "False"));

            System.Collections.ICollection itemsourceCount = this.cmbCashType.ItemsSource as ICollection;
            int itemcount = 0;
            if (itemsourceCount != null && itemsourceCount.Count > 0)
            {
                itemcount = itemsourceCount.Count;
            }
            if (itemcount > 0 && this.cmbCashType.SelectedItems.Count == itemcount)
            {
                d = CashBookTable.GetBeginningBalance(GVar.Db, termDate1.SelectedDate1, -1, subCode, fbCashbookAcnt.GetCodeToInt(), (int)this.cmbOffice.SelectedValue, isCollapsed , null, isSummary, isCard, fbCashbookAcnt.ResultMutiCode);  // 잔액 다시 계산
            }
            else
            {
                d = CashBookTable.GetBeginningBalance(GVar.Db, this.termDate1.SelectedDate1, (sbyte)this.cmbCashType.SelectedIndex, subCode, fbCashbookAcnt.GetCodeToInt(), (int)this.cmbOffice.SelectedValue, isCollapsed, this.cmbCashType, isSummary, isCard, fbCashbookAcnt.ResultMutiCode);  // 잔액 다시 계산
            }

            
			// Add new row
            DataRow dtRow = this.m_dtTable.NewRow();
            dtRow["code"] = 0;
            dtRow["data_part"] = 2;
            dtRow["subname"] = "[전기이월]";
            dtRow["rowtype"] = -1;
            dtRow["balance"] = d;
            this.m_dtTable.Rows.InsertAt(dtRow, 0);
        }

        //중간 행 변경시 잔액 다시 계산
        private void RefreshBalance(int startRowIndex)
        {
            // Rewrites the running balance from startRowIndex down to the row before the blank
            // entry row, starting from the previous row's balance. For example, opening 10000,
            // then income 5000 gives 15000, then outlay 3000 gives 12000. startRowIndex must be at
            // least 1. AcceptChanges leaves each row unchanged, including one that was just
            // inserted.
            double balance = (double)this.m_dtTable.Rows[startRowIndex - 1]["balance"]; //전기이월부터 시작
            double income, outlay;
            for (int i = startRowIndex; i < this.m_dtTable.Rows.Count - 1; i++)
            {
                income = this.m_dtTable.Rows[i]["income"] == DBNull.Value ? 0.0d : (double)this.m_dtTable.Rows[i]["income"];
                outlay = this.m_dtTable.Rows[i]["outlay"] == DBNull.Value ? 0.0d : (double)this.m_dtTable.Rows[i]["outlay"];
                balance += income - outlay;
                // 잔액 저장
                this.m_dtTable.Rows[i]["balance"] = balance;
                this.m_dtTable.Rows[i].AcceptChanges();
            }
        }
        
        // 수입/지출금 변경시 연계 수금지불 정보도 변경
        private void UpdateRecvPay(DataRow _nRow, int _iFocuse, string _sFieldName)
        {
            // Cashbook rows (data_part 2) are ignored. Merged rows open their source record:
            // data_part 0 opens a payment and 1 a receive. Computed-invoice deals use the slip
            // editor and all others the payment/receive editor. After a saved edit the grid is
            // re-queried and the cursor is returned to the given row and column.
            if (Int32.Parse(_nRow["data_part"].ToString()) == 2)    // 수령/지급 자료가 아니면 변경X
                return;

            BizMode biz = BizMode.BOTH;
            if (Int32.Parse(_nRow["data_part"].ToString()) == 0) biz = BizMode.BUY;
            else biz = BizMode.SALE;

            string sTableName = (int)biz == (int)BizMode.BUY ? "payment" : "receive";

            StringBuilder sbQry = new StringBuilder();
            sbQry.AppendFormat("SELECT nidx, dealtype FROM {0}", sTableName);
            sbQry.AppendFormat(" WHERE nidx = {0}", _nRow["nidx_key"].ToString());

            DataRow dtRow = GVar.Db.GetDataRow(sbQry.ToString());
            if (dtRow == null)
                return;

            // 계산서 발행건이면 edit창
            if (Convert.ToSByte(dtRow["dealtype"]) == (int)DealType.COMPUTE)
            {
                if (new RecvPaySlipSaveWindow(SaveMode.EDIT) { Owner = this.Owner, Nidx = dtRow["nidx"].ToString() }.ShowDialog() == true)
                {
                    this.Cursor = Cursors.Wait;
                    this.RefreshSheet(m_iKey);
                    this.Cursor = Cursors.Arrow;

                    this.tableView1.FocusedRowHandle = _iFocuse;
                    this.dataGrid1.CurrentColumn = this.dataGrid1.Columns[_sFieldName];
                    this.dataGrid1.Focus();
                }
            }
            else
            {
                if (new RecvPaySaveWindow(SaveMode.EDIT, biz, -1) { Owner = this.Owner, Nidx = dtRow["nidx"].ToString() }.ShowDialog() == true)
                {
                    this.Cursor = Cursors.Wait;
                    this.RefreshSheet(m_iKey);
                    this.Cursor = Cursors.Arrow;

                    this.tableView1.FocusedRowHandle = _iFocuse;
                    this.dataGrid1.CurrentColumn = this.dataGrid1.Columns[_sFieldName];
                    this.dataGrid1.Focus();
                }
            }
        }

        private void cmbCashType_PopupClosed(object sender, DevExpress.Xpf.Editors.ClosePopupEventArgs e)
        {
            // Only a normal close applies the selection. An empty selection becomes all items, so
            // the query always has cash types to filter on.
            if (e.CloseMode == DevExpress.Xpf.Editors.PopupCloseMode.Normal)
            {
                if (this.cmbCashType.SelectedItems.Count == 0)
                {
                    this.cmbCashType.SelectAllItems();
                }

                sbyte iCashType = (sbyte)GMod.ConvertToInt((((DataRowView)this.cmbCashType.SelectedItem)["code"].ToString()));
                int ocode = (int)this.cmbOffice.SelectedValue;
                if (ocode <= 0)
                    ocode = GVar.LoginUser.OfficeCode;
                string borates = string.Empty;
                string text = string.Empty;
                var collection = this.cmbCashType.SelectedItems;
                // Joins the first column (the code) of each selected row with commas. Codes 0 and
                // 2 are saved as "0,2", the format InitControls splits when restoring.
                for (int i = 0; i < collection.Count; i++)
                {
                    borates = ((DataRowView)collection[i]).Row.ItemArray[0].ToString();
                    text = text + borates + ",";
                }
                text = text.Substring(0, text.Length - 1);
                this.m_cfgForm.SetValue("경비현금타입", text);

                // One selected type lists its subcodes; several pass type 0, which leaves the
                // subcode combo empty.
                if (this.cmbCashType.SelectedItems.Count == 1)
                {
                    FillComboSubcode(this.cmbSubcode, iCashType, true, ocode);
                }
                else
                {
                    FillComboSubcode(this.cmbSubcode, 0, true, ocode);
                }
            }
        }

        #region 입금타입 설정
        /// <summary>
        /// Describes the cash type combo source: fixed codes 0, 1 and 2 plus code_dictionary
        /// category 6 codes above 4. UNION removes duplicates, and the combo binds code as value
        /// and name as display.
        /// </summary>
        private Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData GetCashType()
        {
            string sQuery = string.Empty;
            Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData cashtype = new Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData();

            sQuery = "SELECT 0 AS code, '현금' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT 1 AS code, '카드' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT 2 AS code, '통장' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT code, name FROM code_dictionary WHERE cate_code = 6 AND code > 4 AND hidden = 0 ";

            cashtype.FullSql = sQuery;
            cashtype.ValueField = "code";
            cashtype.DisplayField = "name";

            return cashtype;
        }
        #endregion

        /// <summary>
        /// Same list as GetCashType, but run immediately with the code named nidx, so InitControls
        /// can match saved codes against it.
        /// </summary>
        public DataTable GetCashTypeTable()
        {
            string sQuery = string.Empty;
            sQuery = "SELECT 0 AS nidx, '현금' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT 1 AS nidx, '카드' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT 2 AS nidx, '통장' AS name FROM DUAL";
            sQuery += " UNION";
            sQuery += " SELECT code, name FROM code_dictionary WHERE cate_code = 6 AND code > 4 AND hidden = 0 ";

            return GVar.Db.GetDataTable(sQuery);
        }

        /// <summary>
        /// Copies the selected rows into a side table and lets DateChangeDialog edit their dates.
        /// New dates are written back through the grid, cell by cell, by matching codes. Rows
        /// without a code or date are skipped, such as the blank entry row and the carried-forward
        /// row. BeginDataUpdate and EndDataUpdate batch the grid refresh around the writes.
        /// </summary>
        private void btnChangeDate_Click(object sender, RoutedEventArgs e)
        {
            DataTable newChangeTable = m_dtTable.Clone();
            var rowhandles = this.dataGrid1.GetSelectedRowHandles();
            foreach (int rowhandle in rowhandles)
            {
                // Get a data row by its list index.
                DataRowView rv = this.dataGrid1.GetRow(rowhandle) as DataRowView;
                if (rv["code"] != DBNull.Value && rv["sdate"] != DBNull.Value)
                {
                    DataRow r = m_dtTable.Rows.Find(rv["code"]);
                    if (r != null)
                        newChangeTable.ImportRow(r);
                }
            }
            if (newChangeTable.Rows.Count == 0)
            {
                FloatMsg.Show(Fenvonix.Properties.Resources.MSG_NOT_SELECT, this.Owner);
                return;
            }
            string columnName = "sdate";
            DateChangeDialog dlg = new DateChangeDialog(columnName, newChangeTable);

            if (dlg.ShowDialog() == false)
                return;

            // 임시 테이블에 바뀐 데이터 저장(일자)
            newChangeTable = dlg.GetChangeDataTable();

            // 원래 테이블에 그리드에서 선택된 로우에 대해 옮겨오기.
            this.dataGrid1.BeginDataUpdate();
            foreach (int rowhandle in rowhandles)
            {
                DataRowView rv = this.dataGrid1.GetRow(rowhandle) as DataRowView;
                DataRow r = newChangeTable.Rows.Find(rv["code"]);
                if (r != null)
                    this.dataGrid1.SetCellValue(rowhandle, columnName, r[columnName]);
            }
            this.dataGrid1.EndDataUpdate();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
        }

        #region #.복사
        /// <summary>
        /// Copying needs INPUT rights; without them the button does nothing.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.GetValue(this.GetType().Name, AuthorityType.INPUT))
                return;

            this.DataCopy();
        }

        /// <summary>
        /// Asks for one target date, defaulting to now, and inserts a copy of each selected row
        /// with that date, then re-queries with the normal filters.
        /// </summary>
        private void DataCopy()
        {
            System.DateTime? iPutDate;

            if (!this.IsValidDataCopy())
                return;

            iPutDate = MjWpfForms.InputBox.ShowDate(this.Owner, "일자를 입력해주세요.", DateTime.Now, "일자");
            if (!iPutDate.HasValue)
                return;

            System.Data.DataTable copyTable = this.CopySelectedRows();

            // 진행창
            MjWpfForms.ProgressDialog prgCustDialog = null;
            prgCustDialog = new MjWpfForms.ProgressDialog();
            prgCustDialog.Show(this.Owner, "복사중...", this.m_dtTable.Rows.Count);

            for (int i = 0; i < copyTable.Rows.Count; i++)
            {
                System.Data.DataRow drow = copyTable.Rows[i];
                drow["sdate"] = iPutDate;
                this.DoCopy(drow);
            }
            //진행창
            prgCustDialog.Close();

            FloatMsg.Show("처리가 완료되었습니다.", this);

            this.RefreshSheet();
        }

        /// <summary>
        /// Deselects the blank entry row and handle 0 before checking, so they are never copied.
        /// Refuses when nothing is left, when any selected row is on or before the closing date, or
        /// when the user declines.
        /// </summary>
        private bool IsValidDataCopy()
        {

            if (this.m_dtTable == null)
            {
                MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_COPY_SELECT);
                return false;
            }
            // 신규 행과 전기이월 행은 선택되더라도 선택을 취소.
            int handle = this.dataGrid1.GetRowHandleByListIndex(this.m_dtTable.Rows.Count - 1);
            this.dataGrid1.UnselectItem(handle);
            this.dataGrid1.UnselectItem(0);

            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_COPY_SELECT);
                return false;
            }

            // 마감일 이전자료는 복사할 수 없음
            foreach (var item in this.dataGrid1.SelectedItems)
            {
                if (DateTime.Compare((DateTime)((DataRowView)item)["sdate"], GVar.ConfigDB.LastClosingDate) <= 0)
                {
                    MsgBox.ShowInformation(Fenvonix.Properties.Resources.MSG_DATA_CLOSED);
                    return false;
                }
            }

            string strCmd = "복사";
            if (MsgBox.ShowYesNo(Fenvonix.Properties.Resources.MSG_COPY_YN
                + String.Format("({0}건 선택됨)", this.dataGrid1.SelectedItems.Count), strCmd) == MessageBoxResult.No)
                return false;                 

            return true;
        }

        /// <summary>
        /// Copies follow the grid's sorted selection order and are found in m_dtTable by key, so
        /// each imported row carries all columns, including the local ones.
        /// </summary>
        private System.Data.DataTable CopySelectedRows()
        {
            System.Data.DataTable drvData = this.m_dtTable.Clone();

            foreach (DataRowView rVew in this.dataGrid1.SortedSelectedItems)
            {
                var item = this.m_dtTable.Rows.Find(new object[] { rVew[this.m_dbObject.KeyField] });
                drvData.ImportRow(item);
            }
            return drvData;
        }

        /// <summary>
        /// Validates the copied row in ADDNEW mode and inserts it; shows the validation message and
        /// returns false on failure.
        /// </summary>
        private bool DoCopy(System.Data.DataRow _dtrow)
        {
            System.Data.DataTable dt = GVar.Db.GetEmptyDataTable(TABLE_NAME);
            DataRow newRow = this.m_dbObject.GetNewRow(dt);
            newRow = _dtrow;

            if (!this.m_dbObject.IsValidInput(SaveMode.ADDNEW, newRow))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                else
                    System.Windows.MessageBox.Show("알 수 없는 오류 발생!");

                return false;
            }
            if (!this.m_dbObject.InsertRow(newRow, true))
                return false;

            return true;
        }

        #endregion #복사
        
    }
}
