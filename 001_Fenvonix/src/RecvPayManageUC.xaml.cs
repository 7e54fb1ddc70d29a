/*
 * Lists and maintains receive or payment slips for one business mode in a DevExpress grid. The
 * constructor's BizMode picks the table: SALE uses "receive" and BUY uses "payment". Window_Loaded
 * sets up the filter controls and the find setup. Window_ContentRendered checks view rights,
 * counts all rows and runs the first query through btnQuery_Click, which appends a WHERE built
 * from the filters to GetSqlSelect and binds the result to m_dtTable. The add and edit windows
 * report back through SaveWindowHandler and DeleteWindowHandler, which patch m_dtTable rows in
 * place. Deleting first adds the slip total back onto the customer balance, then removes the slip
 * and its grid row, keeping m_countAll and the count labels in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Docking.Base;
using MjWpfControls;
using System.ComponentModel;
using MjWpfForms;
using Fenvonix.DbObject;
using DevExpress.Xpf.Docking;
using Fenvonix.Modules;
using DevExpress.Xpf.Editors;
using ZalneVia;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class RecvPayManageUC : MdiChildCommon
    {
        /// <summary>
        /// When false, Window_ContentRendered skips its automatic query once; it is reset to true
        /// at the end of that handler, so the suppression covers one render only. RefreshSheetNidx
        /// is what sets it to false.
        /// </summary>
        public bool IsQueryCallRendered { get; set; } = true;
        /// <summary>
        /// Supplies the key field name, the delete call and the change log used for every slip
        /// deletion.
        /// </summary>
        RecvPayTable m_dbObject;
        /// <summary>
        /// The result set bound to dataGrid1. Each full query disposes it and replaces it;
        /// single-row refreshes and deletes edit it in place.
        /// </summary>
        DataTable m_dtTable;
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        /// <summary>
        /// Free-text search setup; its own settings are stored under the form config ID plus
        /// "_FindSetup".
        /// </summary>
        FindSetupWindow m_FindSetupWindow;

        /// <summary>
        /// Total row count of MainTable. It stays -1 until ContentRendered reads it, goes up by one
        /// on each added row and down by one on each deleted row, and is shown by RefreshDataCount.
        /// </summary>
        int m_countAll = -1;
        /// <summary>
        /// "payment" for BUY and "receive" for SALE; it stays empty for any other mode, because the
        /// constructor's switch has no case for it.
        /// </summary>
        string MainTable = string.Empty;
        BizMode m_BizMode;
        string m_Title_Name = string.Empty;
        /// <summary>
        /// Customer code to preselect in the customer finder; -1 means none.
        /// </summary>
        int m_iCcode;
        /// <summary>
        /// When true, ContentRendered opens the add window right after the first query and then
        /// clears this flag.
        /// </summary>
        bool m_bFristAddYn;
        /// <summary>
        /// One-element holder for the "open input window immediately" option; read at load and
        /// again after the option dialog closes with OK.
        /// </summary>
        bool[] isChecked = new bool[1];

        /// <summary>
        /// The user config key includes the mode name, so BUY and SALE panels keep separate
        /// settings. m_cfgForm must be created first because the grid config and the find setup
        /// config are both keyed by its ID.
        /// </summary>
        public RecvPayManageUC(BizMode _bizMode = BizMode.BOTH, int iCCode = -1, bool bFristAddYn = false)//CHIMATE-996
        {
            InitializeComponent();
           
            m_dbObject = new RecvPayTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name + _bizMode.ToString());
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            m_BizMode = _bizMode;
            m_iCcode = iCCode;
            m_bFristAddYn = bFristAddYn;//CHIMATE-996

            // Sets the title, the panel Name, the permission key (type name + "_" + mode, e.g.
            // "RecvPayManageUC_SALE") and the table to query. Modes without a case keep the
            // defaults.
            switch (m_BizMode)
            {
                case BizMode.BUY:
                    ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY);
                    Title = "출금전표관리";
                    Name = BizMode.BUY.ToString();
                    m_Title_Name = this.GetType().Name + "_" + BizMode.BUY.ToString();
                    MainTable = "payment";
                    break;

                case BizMode.SALE:
                    ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE);
                    Title = "입금전표관리";
                    Name = BizMode.SALE.ToString();
                    m_Title_Name = this.GetType().Name + "_" + BizMode.SALE.ToString();
                    MainTable = "receive";
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadedCommon restores form settings from m_cfgForm; if it fails, the panel closes
            // before any control is set up.
            if (!this.LoadedCommon(m_cfgForm))
            {
                Close();
                return;
            }

            //CHIMATE-812 전체는 주력회사에 표시되고 각 대리점거래처로 들어간경우 각 대리점의 거래처만 조회
            CustomersFindWindow.Params customerParam = new CustomersFindWindow.Params("");
            // Limits customer lookup to the logged-in office and the current mode. Multi-select
            // lets btnQuery use ResultMutiCode instead of a single code.
            customerParam.Ocode = GVar.LoginUser.OfficeCode;
            customerParam.BizMode = m_BizMode;
            customerParam.IsAllowMultiSelect = true;
            fbCustomers.Parms = customerParam;
            //// 전표구분입력창 로드 시 조회기간 위치 조정
            if (m_cfgForm.GetValue("입출금전표_기본조회기간_사용", false.ToString()) == true.ToString())
            {
                // Option 0 spans the whole month. If the picker holds day 17 of a 30-day month,
                // SelectedDate1 moves back 16 days to day 1, and SelectedDate2 goes forward a
                // month to day 17 and back 17 days to day 30. Option 1 uses today for both ends;
                // any other value keeps the picker's own dates.
                switch (GMod.ConvertToInt(m_cfgForm.GetValue("입출금전표_기본조회기간", "0")))
                {
                    case 0:                        
                        dtpDate.SelectedDate1 = dtpDate.SelectedDate1.AddDays(1 - dtpDate.SelectedDate1.Day);
                        dtpDate.SelectedDate2 = dtpDate.SelectedDate2.AddMonths(1).AddDays(-(dtpDate.SelectedDate2.AddMonths(1).Day));                        
                        break;
                    case 1:                        
                        dtpDate.SelectedDate1 = System.DateTime.Now;
                        dtpDate.SelectedDate2 = System.DateTime.Now;
                        break;
                }
            }
            else
            {                
                // With the default-period option off, the same whole-month range is applied as
                // option 0.
                dtpDate.SelectedDate1 = dtpDate.SelectedDate1.AddDays(1 - dtpDate.SelectedDate1.Day);
                dtpDate.SelectedDate2 = dtpDate.SelectedDate2.AddMonths(1).AddDays(-(dtpDate.SelectedDate2.AddMonths(1).Day));                
            }
            ////
            searchLimitBox.Setting(m_cfgForm);
            //담당자 매입매출 별 검색 추가 180816
            FillComboBoxUtil.Fill(cmbUsersType, RecvPayTable.GetFillComboBoxDataUsersType(m_BizMode), FillComboBoxUtil.TopItemType.ALL);

            // The deal type list gets an extra code 99 row for credit if the source lacks one.
            // Code 99 is not stored as a dealtype: btnQuery turns it into the pattern input_type
            // 10, dealtype 0, total 0, which GetSqlSelect also labels as credit.
            FillComboBoxUtil.Fill(cmbDealType_, RecvPayTable.GetFillComboBoxData());
            DataView dealTypeView = cmbDealType_.ItemsSource as DataView;
            if (dealTypeView != null)
            {
                DataTable dealTypeTable = dealTypeView.Table;
                if (!dealTypeTable.AsEnumerable().Any(r => Convert.ToInt32(r.Field<sbyte>("code")) == 99))
                {
                    DataRow creditRow = dealTypeTable.NewRow();
                    creditRow["code"] = 99;
                    creditRow["name"] = "외상";
                    dealTypeTable.Rows.Add(creditRow);
                }
            }

            // Restores the expander state saved by expander1_Expanded and expander1_Collapsed.
            expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue("expander1", false.ToString()));
            // 카드/통장선택 초기화
            CreditCardFindWindow.Params fp = new CreditCardFindWindow.Params("");
            fp.Ocode = GVar.LoginUser.OfficeCode;
            fp.BizMode = m_BizMode;
            fp.IsAllowAddNew = true;
            fp.IsAllowMultiSelect = true;
            fbCRCard.Parms = fp;

            // 조회 셋업창            
            m_FindSetupWindow.AddA("m.submemo", "결제정보", FindSetupWindow.OperatorType.Like, true);
            m_FindSetupWindow.AddA("m.remarks", "비고", FindSetupWindow.OperatorType.Like, false);
            m_FindSetupWindow.AddN("m.amount", "결제금액", FindSetupWindow.OperatorType.EqualAndMoreAndLess, false);
            m_FindSetupWindow.AddN("m.dc", "할인액", FindSetupWindow.OperatorType.EqualAndMoreAndLess, false);
            m_FindSetupWindow.AddN("m.total", "합계금액", FindSetupWindow.OperatorType.EqualAndMoreAndLess, false);// PMS-44 [요청서번호][서] 입출금 전표 관리에 입금자 '검색' 항목 추가//CHIMATE-684
            if (m_BizMode == BizMode.SALE)
            {
                m_FindSetupWindow.AddA("m.depositor_name", "입금자명", FindSetupWindow.OperatorType.Like, false);
            }
            // Restores the column selection saved last time, after every column has been
            // registered.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this.Owner;
            //입출금전표관리_입력창바로필다우 옵션 로직 구현(180416)
            isChecked[0] = bool.Parse(m_cfgForm.GetValue("입출금전표_입력창바로띄움", "False"));

            //담당자설정
            List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();
            items.Add(new KeyValuePair<int, string>(0, "주담당:"));
            items.Add(new KeyValuePair<int, string>(1, "부담당:"));
            CmbUserType.ItemsSource = items;
            CmbUserType.SelectedIndex = int.Parse(m_cfgForm.GetValue("CmbUserType", 0.ToString()));

            // Picking a category both adds an INNER JOIN in GetSqlSelect and adds a code condition
            // in btnQuery.
            FillComboBoxUtil.Fill(cmbCustomerCategory, CustomerCategoryTable.GetFillComboBoxData("customer_category"));
            FillComboBoxUtil.Fill(cmbCustomerCategory2, CustomerCategoryTable.GetFillComboBoxData("customer_category2"));
            FillComboBoxUtil.Fill(cmbCustomerCategory3, CustomerCategoryTable.GetFillComboBoxData("customer_category3"));

            // The grid is set up last, after the mode-dependent controls are ready.
            InitSpread();
        }

        /// <summary>
        /// Adjusts grid headers, number formats, totals and column visibility to the business mode.
        /// </summary>
        private void InitSpread()
        {
            if (m_BizMode == BizMode.SALE)
            {
                dc.Header = "입금할인";
            }
            else
            {
                dc.Header = "출금할인";
            }

            //class=datagridstyle : Odd, Even 식으로 Style 이름을 지정하면 자동으로 Even, Odd 줄무늬가 생김
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.CELL_HEADER_EVEN_ODD_LINE);

            // Lookup lists that show employee names for the creator and updater code columns.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Amount, discount and total use the configured price decimal count and get footer
            // totals with the same precision.
            dataGrid1.SetColumnTypeNumber("amount", GVar.ConfigDB.OptPriceDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptPriceDecNum, false, false, true);
            dataGrid1.SetColumnTypeNumber("total", GVar.ConfigDB.OptPriceDecNum, false, false, true);

            dataGrid1.AddTotalSummary("amount", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.AddTotalSummary("dc", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.AddTotalSummary("total", GVar.ConfigDB.OptPriceDecNum);

			// Point columns are hidden for BUY and also removed from the column chooser so users
			// cannot show them again; cur_pt is selected only in SALE mode.
			if (m_BizMode == BizMode.BUY)
			{
                dataGrid1.Columns.GetColumnByFieldName("usepoint").Visible = false;
                dataGrid1.Columns.GetColumnByFieldName("usepoint").ShowInColumnChooser = false;
                dataGrid1.Columns.GetColumnByFieldName("savepoint").Visible = false;
                dataGrid1.Columns.GetColumnByFieldName("savepoint").ShowInColumnChooser = false;
                dataGrid1.Columns.GetColumnByFieldName("cur_pt").Visible = false;
                dataGrid1.Columns.GetColumnByFieldName("cur_pt").ShowInColumnChooser = false;
			}

            //입금자명은 입금일때만 사용되는 필드, 출금일때는 공백
			if (m_BizMode == BizMode.BUY)
			{
                // Depositor name is hidden for BUY but stays in the column chooser.
                dataGrid1.Columns.GetColumnByFieldName("depositor_name").Visible = false;
			}

			// Renames the customer columns to supplier wording for BUY and customer wording for
			// SALE. SALE also hides the business number and CEO name columns.
			switch (m_BizMode)
			{
				case BizMode.BUY:
					((GridColumn) dataGrid1.Columns["comp_code"]).Header = "거래처코드";
					((GridColumn) dataGrid1.Columns["ccode2"]).Header = "거래처관리코드";
					((GridColumn) dataGrid1.Columns["comp_name"]).Header = "거래처명";
					((GridColumn) dataGrid1.Columns["comp_alias"]).Header = "거래처명(약칭)";
					break;

				case BizMode.SALE:
					((GridColumn) dataGrid1.Columns["comp_code"]).Header = "고객코드";
					((GridColumn) dataGrid1.Columns["ccode2"]).Header = "고객관리코드";
					((GridColumn) dataGrid1.Columns["comp_name"]).Header = "고객명";
					((GridColumn) dataGrid1.Columns["comp_alias"]).Header = "고객명(별칭)";
					dataGrid1.SetColumnHidden("comp_sn", true);
					dataGrid1.SetColumnHidden("ceo_name", true);
					break;
			}
		}

        /// <summary>
        /// Runs after the panel is drawn. Without view permission it closes; otherwise it may force
        /// the first add, loads the total count, preselects a customer and runs the first query.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!GVar.Auth.CheckAuth(m_Title_Name, AuthorityType.VIEW_OR_USE, false, true, true))
            {
                Close();
                return;
            }

            //입출금전표관리_입력창바로필다우 옵션 로직 구현(180416)
            if (isChecked[0])
            {
                m_bFristAddYn = true;
            }

            dtpDate.Focus();
            // Counts every row of MainTable regardless of filters; the active count comes from
            // m_dtTable instead.
            m_countAll = GVar.Db.GetRowCount(MainTable);
            if(m_iCcode != -1)
            {
                // Shows the preselected customer by code and alias, so the query below filters on
                // it.
                fbCustomers.SetTextCode(m_iCcode, GVar.Db.ExecuteScalar("SELECT comp_alias FROM customers WHERE code = " + m_iCcode.ToString()));
            }

            //CHIMATE-996 입출금 전표 관리 하단 뷰 바로 추가 할 수 있어야 함
            if (m_bFristAddYn)
            {
                if(IsQueryCallRendered)
                {
                    btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                ControlsUtil.PerformClick(btnAdd);//CHIMATE-996 2020-07-20 오후 4:41:58
                m_bFristAddYn = false;
            }
            else if (IsQueryCallRendered)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));                
            }
            // Ends the one-render suppression set by RefreshSheetNidx.
            IsQueryCallRendered = true;

        }

        //재고관리->상단거래처에서 사용함
        public void RefreshDataTable(int _iCcode)
        {
            fbCustomers.SetTextCode(_iCcode, GVar.Db.ExecuteScalar("SELECT comp_alias FROM customers WHERE code = " + _iCcode.ToString()));
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Window_Closing(object sender, ItemCancelEventArgs e)
        {
            // The find setup window is owned separately, so it is closed here; form settings and
            // grid layout are saved after it.
            m_FindSetupWindow.Close();

            this.ClosingCommon(m_cfgForm);            
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F2 add, F3 edit, F4 delete, F5 query, F7 print, F8 Excel, Esc close, each only with
            // no modifier keys held. F6 falls through unhandled, so other handlers still see it.
            switch (e.Key)
            {
                case System.Windows.Input.Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F6:
                    break;

                case System.Windows.Input.Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the separate print permission; without it the user gets a message and
            // nothing is printed.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            // Prints the grid as shown, landscape, with the panel title and office name in the
            // header; bSavePrintContentData is false.
            MjDataGridPrintContent ct = new MjDataGridPrintContent();
            ct.Header.Title = this.Title;
            ct.Header.LeftText = GVar.LoginUser.OfficeName;
            ct.IsLandscape = true;
            ct.bSavePrintContentData = false;

            dataGrid1.PrintDialog(ct);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Rebuilds the list from scratch. Every condition is appended with a leading " and"/" AND"
        /// (four characters), and only the first one has that prefix removed when WHERE is added.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            dataGrid1.SelectedItems.Clear();
            string sql = GetSqlSelect();
            string sqlWhere = string.Empty;
            // The date clause is always first, so sqlWhere is never empty. Substring(4) turns "
            // and m.dealdate between ..." into " m.dealdate between ...", giving "WHERE m.dealdate
            // between ...".
            sqlWhere += string.Format(" and m.dealdate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);

            // A single customer gives an equality test. A multi-selection fragment is appended
            // right after m.ccode, so it carries its own operator.
            if (fbCustomers.Code != "")
            {
                if (fbCustomers.ResultMutiCode == "" || fbCustomers.ResultMutiCode == null)
                {
                    sqlWhere += string.Format(" and m.ccode = {0}", fbCustomers.Code);
                }
                else //2020.12.10 CHIMATE-1160 불완전성 검출
                {
                    sqlWhere += string.Format(" AND m.ccode {0}", fbCustomers.ResultMutiCode);//CHIMATE-812
                }
            }
            
            // Offset slips (dealtype 4) are always left out of this list.
            sqlWhere += string.Format(" AND m.dealtype <> {0}", 4); // 상계 제외

            // 담당자 매입/매출.            
            if ((int)cmbUsersType.SelectedIndex > 0)
            {
                sqlWhere += string.Format(" AND m.userstype = '{0}'", cmbUsersType.SelectedValue);
            }

            // The deal type fragment is appended right after m.dealtype. If credit (99) is among
            // the picks, rows matching the credit pattern are added with OR. Otherwise they are
            // removed with NOT, so a plain dealtype 0 pick does not show credit rows. Example:
            // picking types 0 and 99 returns type-0 rows plus the credit rows.
            if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbDealType_))
            {
                if(FillComboBoxUtil.GetComboBoxEditString(cmbDealType_, false).Contains("99"))
                {
                    sqlWhere += string.Format(" AND ( m.dealtype {0} OR (m.input_type = 10 AND m.dealtype = 0 AND m.total = 0))", FillComboBoxUtil.GetComboBoxEditString(cmbDealType_, false));
                }
                else
                {
                    sqlWhere += string.Format(" AND ( m.dealtype {0} AND !(m.input_type = 10 AND m.dealtype = 0 AND m.total = 0))", FillComboBoxUtil.GetComboBoxEditString(cmbDealType_, false));
                }
            }

            //카드 계좌 검색
            if (fbCRCard.Visibility == Visibility.Visible)
            {
                if (fbCRCard.ResultMutiCode != "" && fbCRCard.ResultMutiCode != null)
                {
                    sqlWhere += string.Format(" and m.card_code {0}", fbCRCard.ResultMutiCode);
                }
                else if (fbCRCard.Code != "" && fbCRCard.Code != null)
                {
                    sqlWhere += string.Format(" and m.card_code = {0}", fbCRCard.Code);
                }
            }
            else if (fbBankbook.Visibility == Visibility.Visible)
            {
                if (fbBankbook.Code != "" && fbBankbook.Code != null)
                {
                    sqlWhere += string.Format(" and m.bankbook_code = {0}", fbBankbook.Code);
                }
            }

            #region CHIMATE-794 입ㆍ출금전표관리에 검색조건 많이 입력할 경우 결과가 안보이는 현상 수정
            // The free-text condition is built only when text exists and at least one search
            // column is ticked. It is wrapped in parentheses so any OR inside it stays within the
            // AND chain.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                sqlWhere += $" AND ({m_FindSetupWindow.GetSQL(txtFind.Text, false)})";
            }
            #endregion//CHIMATE-837

            //담당자별 검색 ComboBox 추가
            if (CmbUserType.SelectedIndex == 0)
            {
                if (fbEmployees.Code != "" && fbEmployees.Code != null)//CHIMATE-1173 담당자 선택 안 되었을 때, 거래처/담당자 모두 0인 거래처가 조회되어 ''가 아니라 null 도 추가
                {
                    sqlWhere += string.Format(" AND c.charge_code = {0}", fbEmployees.Code);
                }
            }
            else if (CmbUserType.SelectedIndex == 1)
            {
                if (fbEmployees.Code != "" && fbEmployees.Code != null)//CHIMATE-1173
                {
                    sqlWhere += string.Format(" AND c.charge_code2 = {0}", fbEmployees.Code);
                }
            }


            // Each category condition relies on the INNER JOIN that GetSqlSelect adds when the
            // same combo has an index above 0.
            if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustomerCategory))
            {
                sqlWhere += string.Format(" AND c.cust_cate_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustomerCategory, false));
            }

            if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustomerCategory2))
            {
                sqlWhere += string.Format(" AND c.cust_cate2_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustomerCategory2, false));
            }

            if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustomerCategory3))
            {
                sqlWhere += string.Format(" AND c.cust_cate3_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustomerCategory3, false));
            }
            
            if (sqlWhere != string.Empty)
            {
                sql += " WHERE" + sqlWhere.Substring(4);
            }
            // Rows are ordered by slip date. The limit, if ticked, is applied by MakeSqlLimit to
            // the finished statement.
            sql += " ORDER BY m.dealdate";
            if (searchLimitBox.IsChecked)
            {
                sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());
            }

            // The old table is disposed before the new one replaces it. The primary key on nidx is
            // set on every load, so later single-row refreshes and deletes can find rows by slip
            // number.
            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "nidx" });
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();
            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
        }

        /// <summary>
        /// Builds SELECT ... FROM ... JOIN with no WHERE, so each caller appends its own
        /// conditions. The column set must match the grid columns and stay the same for full
        /// queries and single-row refreshes, because rows from both end up in m_dtTable.
        /// </summary>
        private string GetSqlSelect()
        {
            string tmp = string.Empty;

            tmp = " SELECT ";

            tmp += " m.nidx, m.dealdate, m.ocode, m.ccode, c.comp_name, ";
            tmp += " c.comp_alias, m.amount, m.dc, m.dealtype,";
            tmp += " e4.name as customer_charge_name, ";
            // Rows with input_type 10, dealtype 0 and total 0 show the credit label instead of the
            // dictionary name; btnQuery's code 99 filter uses the same three conditions.
            tmp += " IF(m.input_type = 10 AND m.dealtype = 0 AND m.total = 0, '외상', d.name) as dealtypename, ";
            tmp += " m.fee, m.total, m.subcode, m.expiredate, ";
            tmp += " m.charge_code, e3.name AS charge_name, ";
            tmp += " m.remarks, m.dealidx, m.input_type, ";
            tmp += " m.card_code, cc.name as card_name, ";
            tmp += " m.bankbook_code, bb.name as bank_name, ";
            tmp += " m.`savepoint`, ";
            tmp += " m.usepoint, ";
            tmp += " m.data_creator, ";
            tmp += " m.data_updater, ";
            tmp += " m.data_updated, m.data_created, ";
            // For dealtype 2 the account number is appended in parentheses: submemo "memo" with
            // account "123" becomes "memo(123)". Other types keep submemo as stored.
            tmp += " CASE m.dealtype WHEN 2 THEN CONCAT(m.submemo, '(', bb.acntnumber, ')') ELSE m.submemo END as submemo, ";
            tmp += " m.b_logcode, m.userstype ";
            tmp += ", c.comp_sn, c.ceo_name";
            tmp += ", c.email";
            tmp += ", c.code1 AS comp_code";//CHIMATE-812
            // The b_loggubun column is selected as NULL only when the grid column is visible, so
            // the grid always gets the field it shows.
            if (b_loggubun.Visible)
            {
                tmp += ", NULL AS b_loggubun";
            }
            tmp += ", c.code2 AS ccode2 ";//CHIMATE-812

            // SALE adds the current customer point balance and depositor name; usepoint and
            // savepoint are selected a second time here.
            if (m_BizMode == BizMode.SALE)
            {
                tmp += ", m.usepoint ";
                tmp += ", m.savepoint, c.cur_pt";
            }

            if (m_BizMode == BizMode.SALE)
            {
                tmp += ", m.depositor_name";  //입금자명
            }

            tmp += " from " + MainTable + " as m ";
            // The INNER JOINs to customers and to the dealtype dictionary (category 6) mean a slip
            // is returned only if both its customer and its dealtype code exist.
            tmp += " INNER JOIN customers as c ON (m.ccode = c.code) ";
            tmp += " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as d on (m.dealtype = d.code and d.cate_code = 6" + GMod.GetTransWhr("d") + ") ";
            tmp += " LEFT JOIN employees as e3 ON m.charge_code = e3.code ";
            tmp += " LEFT JOIN credit_card as cc on m.card_code = cc.nidx ";
            tmp += " LEFT JOIN bankbook as bb on m.bankbook_code = bb.nidx ";
            tmp += " LEFT JOIN employees as e4 ON c.charge_code = e4.code ";

            // Category joins are added only when a category is picked, matching the conditions
            // btnQuery adds on c.cust_cate*_code.
            if (cmbCustomerCategory.SelectedIndex > 0)
            {
                tmp += " INNER JOIN customer_category AS cc1 on (c.cust_cate_code = cc1.code)";
            }

            if (cmbCustomerCategory2.SelectedIndex > 0)
            {
                tmp += " INNER JOIN customer_category2 AS cc2 on (c.cust_cate2_code = cc2.code)";
            }

            if (cmbCustomerCategory3.SelectedIndex > 0)
            {
                tmp += " INNER JOIN customer_category3 AS cc3 on (c.cust_cate3_code = cc3.code)";
            }

            return tmp;
        }

        /// <summary>
        /// Edits the focused slip. It re-reads dealdate, dealtype and customer from the database
        /// rather than the grid, and picks the offset slip window for dealtype 4 or the normal save
        /// window otherwise.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            string sKey = GetRowKey(dataview.FocusedRowHandle);
            if (sKey == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // A key that does not convert to a positive number is treated like no selection.
            if (GMod.ConvertToInt(sKey) <= 0)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            DataRow drCheck = GVar.Db.GetDataRow(("SELECT dealdate, dealtype, ccode FROM " + MainTable + " WHERE nidx = " + sKey));

            if (drCheck != null)
            {
                if (drCheck["dealtype"].ToString() == "4")
                {
                    // Offset slips need input permission on the slip management screen, not on
                    // this one.
                    if (GVar.Auth.CheckAuth("RecvPaySlipManageUC", AuthorityType.INPUT, false, true, true) == false)
                    {
                        return;
                    }

                    RecvPaySlipSaveWindow win = new RecvPaySlipSaveWindow(SaveMode.EDIT);
                    win.Owner = this.Owner;
                    win.CallerHandler = SaveWindowHandler;
                    if (m_BizMode == BizMode.SALE)
                    {
                        win.Nidx = sKey;
                    }
                    else
                    {
                        // In BUY mode the offset window is opened on the matching receive row:
                        // same customer, same date, dealtype 4. SearchKey returns -1 if there is
                        // no such row or more than one.
                        win.Nidx = SearchKey((int)drCheck["ccode"], DateTime.Parse(drCheck["dealdate"].ToString()).ToString("yyyy-MM-dd"), "receive").ToString();
                    }
                    bool? b = win.ShowDialog();
                    if (!b.HasValue || b == false)
                    {
                        return;
                    }

                    // If the window ends on a different slip number, the whole list is requeried;
                    // otherwise only the edited row is reloaded.
                    if (win.Nidx != sKey)
                    {
                        btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else
                    {
                        RefreshSheetRow(sKey, SaveMode.EDIT);
                    }
                    
                    RefreshSaleSaveUC();

                    return;
                }
            }

            // Both handlers are passed so the window can push saves and deletes into the grid
            // while it is still open.
            RecvPaySaveWindow win1 = new RecvPaySaveWindow(SaveMode.EDIT, m_BizMode);            
            win1.Owner = this.Owner;
            win1.Nidx = sKey;
            win1.CallerHandler = SaveWindowHandler;
            win1.DeleteHandler = DeleteWindowHandler;
            bool? b1 = win1.ShowDialog();
            if (!b1.HasValue || b1 == false)
            {
                return;
            }

            if (win1.Nidx != sKey)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else
            {
                RefreshSheetRow(sKey, SaveMode.EDIT);
            }            
            RefreshSaleSaveUC();
        }

        /// <summary>
        /// Finds an offset slip (dealtype 4) for one customer on one date in the given table. It
        /// returns the nidx only when exactly one row matches, and -1 for none or several.
        /// </summary>
        private int SearchKey(int _ccode, string _dealdate, string _sTName)
        {
            int _nIdx = -1;

            string _sqlquery = string.Empty;
            DataTable _dt = null;
            _sqlquery = " select nidx from " + _sTName + " where";
            _sqlquery += " ccode = " + _ccode.ToString();
            _sqlquery += " and dealdate = '" + _dealdate + "'";
            _sqlquery += " and dealtype = " + 4.ToString();

            _dt = GVar.Db.GetDataTable(_sqlquery);

            if (_dt.Rows.Count == 1)
            {
                _nIdx = int.Parse(_dt.Rows[0]["nidx"].ToString());
            }

            return _nIdx;
        }

        /// <summary>
        /// Reloads one slip with the full GetSqlSelect column set. If the slip no longer matches,
        /// for example its customer is gone, nothing changes.
        /// </summary>
        private void RefreshSheetRow(string _nidx, SaveMode _savemode)
        {
            string sql = string.Format("{0} WHERE m.nidx = {1}", GetSqlSelect(), _nidx);
            DataRow dr = GVar.Db.GetDataRow(sql);

            if (dr == null)
            {
                return;
            }

            switch (_savemode)
            {
                // A new row is appended and selected by its list index (the last one), and the
                // total count goes up by one.
                case SaveMode.ADDNEW:
                    m_dtTable.ImportRow(dr);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;

                case SaveMode.EDIT:
                    // An edited row replaces its existing copy in m_dtTable, matched through the
                    // nidx key set at load.
                    GVar.Db.DataRowOverwrite(dr, m_dtTable);                    
                    break;
            }
        }

        /// <summary>
        /// Opens the add window; IsShowContinue lets the user enter several slips in one session.
        /// This method adds no rows itself; the grid changes only through SaveWindowHandler.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            RecvPaySaveWindow win = new RecvPaySaveWindow(SaveMode.ADDNEW, m_BizMode);

            win.Owner = this.Owner;
            win.IsShowContinue = true;
            win.CallerHandler = SaveWindowHandler;
            win.DeleteHandler = DeleteWindowHandler;
            bool? b = win.ShowDialog();
            if (!b.HasValue || b == false)
            {
                return;
            }

            // Runs only when the dialog returns true, so open sale panels see the new balances.
            RefreshSaleSaveUC();
        }

        private void SaveWindowHandler(string _nidx, SaveMode _saveMode)
        {
            RefreshSheetRow(_nidx, _saveMode);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the whole delete, including confirmation dialogs.
            this.Cursor = Cursors.Wait;
            DeleteRow();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Removes a row deleted from inside a save window; m_countAll is not changed here.
        /// </summary>
        private void DeleteWindowHandler(string _nidx, SaveMode _saveMode)
        {
            GVar.Db.DataRowDelete(m_dtTable, _nidx);
        }
        
        /// <summary>
        /// Deletes every selected slip. It checks permission, selection and closing date first,
        /// asks once for confirmation, then deletes row by row, stopping at the first failure.
        /// </summary>
        private void DeleteRow()
        {
            bool bData = false;

            string message = string.Empty;
            switch (m_BizMode)
            {
                case BizMode.BUY:
                    message = "출금전표 삭제";
                    break;

                case BizMode.SALE:
                    message = "입금전표 삭제";
                    break;
            }

            if (GVar.Auth.CheckAuth(m_Title_Name, AuthorityType.DEL, false, true, true) == false)
            {
                return;
            }

            if (dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("삭제할 데이터를 선택하여주십시오!", "확인");
                return;
            }

            // 선택된 자료 중 마감월 이전 자료가 있는지 체크
            foreach (var rw in dataGrid1.SelectedItems)
            {
                if (DateTime.Compare(DateTime.Parse(((System.Data.DataRowView)rw).Row["dealdate"].ToString()), GVar.ConfigDB.LastClosingDate) <= 0)
                {                    
                    MessageBox.Show(string.Format("마감일({0:yyyy-MM-dd}) 이전의 데이터가 있습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate), "확인");
                    return;
                }
            }

            if (MsgBox.ShowYesNo("선택된 자료를 삭제처리 하시겠습니까?", message, false) == MessageBoxResult.No)
                return;
            


            string sNidx = string.Empty;
            string sCcode = string.Empty;
            string sTotal = string.Empty;
            string sDealtype = string.Empty;
            string sSavePoint = string.Empty;
            string sUsePoint = string.Empty;
            string sB_logcode = string.Empty;
            string sOcode = string.Empty;

            int i = 0;

            // Without delete rights on slip management, offset slips (dealtype 4) in the selection
            // are skipped silently while the others are still deleted.
            bool bManage = GVar.Auth.CheckAuth("RecvPaySlipManageUC", AuthorityType.DEL, false, true, false);

            // Every kept row appends to all eight strings, so index z points to the same slip in
            // each split array. Only the last selected row gets no comma: nidx 5, 7, 9 become
            // "5,7,9". If that last row is a skipped offset slip, the string ends with a comma and
            // the split yields an empty last element.
            foreach (System.Data.DataRowView rw in dataGrid1.SelectedItems)
            {
                i++;

                if (rw.Row["dealtype"].ToString() == "4")
                {
                    if (bManage == false)
                    {
                        continue;
                    }
                }

                if (i == dataGrid1.SelectedItems.Count)
                {
                    sNidx += string.Format("{0}", rw.Row["nidx"].ToString());                    
                    sCcode += string.Format("{0}", rw.Row["ccode"].ToString());
                    sTotal += string.Format("{0}", rw.Row["total"].ToString());
                    sDealtype += string.Format("{0}", rw.Row["dealtype"].ToString());
                    sSavePoint += string.Format("{0}", rw.Row["savepoint"].ToString());
                    sUsePoint += string.Format("{0}", rw.Row["usepoint"].ToString());
                    sB_logcode += string.Format("{0}", rw.Row["b_logcode"].ToString());
                    sOcode += string.Format("{0}", rw.Row["ocode"].ToString());
                }
                else
                {                    
                    sNidx += string.Format("{0},", rw.Row["nidx"].ToString());
                    sCcode += string.Format("{0},", rw.Row["ccode"].ToString());
                    sTotal += string.Format("{0},", rw.Row["total"].ToString());
                    sDealtype += string.Format("{0},", rw.Row["dealtype"].ToString());
                    sSavePoint += string.Format("{0},", rw.Row["savepoint"].ToString());
                    sUsePoint += string.Format("{0},", rw.Row["usepoint"].ToString());
                    sB_logcode += string.Format("{0},", rw.Row["b_logcode"].ToString());
                    sOcode += string.Format("{0},", rw.Row["ocode"].ToString());
                }
            }

            string[] split_nidx = sNidx.Split(',');
            string[] split_ccode = sCcode.Split(',');
            string[] split_total = sTotal.Split(',');
            string[] split_dealtype = sDealtype.Split(',');
            string[] split_savepoint = sSavePoint.Split(',');
            string[] split_usepoint = sUsePoint.Split(',');
            string[] split_b_logcode = sB_logcode.Split(',');
            string[] split_ocode = sOcode.Split(',');

            // Empty elements, such as the trailing one, are skipped. Offset slips go through
            // DataDelete_offset and all others through DataDeleteTotal. The first failure ends the
            // loop, and slips deleted before it stay deleted. If nothing was processed, bData
            // stays false and the failure message is shown.
            for (int z = 0; z < split_nidx.Length; z++)
            {
                if (split_nidx[z] == string.Empty)
                {
                    continue;
                }

                if (GMod.ConvertToInt(split_dealtype[z]) == 4)
                {                    
                    if (this.DataDelete_offset(split_nidx[z]) == false)
                    {
                        bData = false;
                        break;
                    }
                    else
                    {
                        bData = true;
                    }
                }
                else
                {                    
                    if (DataDeleteTotal(split_nidx[z], int.Parse(split_ccode[z]), double.Parse(split_total[z]), int.Parse(split_dealtype[z]), double.Parse(split_savepoint[z]), double.Parse(split_usepoint[z]), GMod.ConvertToInt(split_b_logcode[z]), int.Parse(split_ocode[z])) == false)
                    {
                        bData = false;
                        break;
                    }
                    else
                    {
                        bData = true;
                    }
                }
            }        

            if (bData)
            {
                //카드 수기 로그도 선택한 전표와 관련된 로그 함께 삭제(CHIMATE-1000)
                if (GVar.ConfigDB.AddonCardBuyReport)
                {
                    string _sqlquery = string.Empty;
                    if (m_BizMode == BizMode.BUY)
                    {
                        for(int i1 = 0; i1 < split_nidx.Length; i1++)
                        {
                            _sqlquery = "UPDATE card_buy_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + split_nidx[i1] + " AND linktype = 0";
                            GVar.Db.ExecuteScalar(_sqlquery);
                        }
                    }
                }

                //카드 수기 로그도 선택한 전표와 관련된 로그 함께 삭제(CHIMATE-1000)
                if (GVar.ConfigDB.AddonCardSaleReport)
                {
                    string _sqlquery = string.Empty;
                    if (m_BizMode == BizMode.SALE)
                    {
                        for (int i1 = 0; i1 < split_nidx.Length; i1++)
                        {
                            _sqlquery = "UPDATE card_sale_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + split_nidx[i1] + " AND linktype = 1";
                            GVar.Db.ExecuteScalar(_sqlquery);
                            _sqlquery = "UPDATE card_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + split_nidx[i1] + " AND linktype = 1";
                            GVar.Db.ExecuteScalar(_sqlquery);
                        }
                    }
                }

                // Success clears the selection, refreshes an open sale panel and moves focus back
                // to the grid view.
                FloatMsg.Show("자료가 삭제되었습니다.", this);        
                dataGrid1.SelectedItems.Clear();
                RefreshSaleSaveUC();
                dataview.Focus();            
            }
            else
            {
                FloatMsg.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.", this);
            }
        }

        /// <summary>
        /// 전표 번호로 자료를 삭제합니다.
        /// </summary>
        /// <returns>삭제결과를 반환합니다.</returns>
        private bool DataDeleteTotal(string _nidx, int _ccode, double _total, int _idealtype, double _dsavepoint, double _dusepoint, int _b_logcode = 0, int _ocode = 0)
        {
            double _dmibusepoint = 0;

            m_dbObject.WriteLog(null, m_BizMode, 2, int.Parse(_nidx));

            // 거래처 수금액 업데이트전 참조값 Read            
            if (Before_Customers_Update(_ccode, _total) == false)            
            {                
                return false;
            }

            if(m_dbObject.DeleteRow_Biz(_nidx, false, m_BizMode, true, _b_logcode) == false)
            {
                return false;
            }

            // Points are reversed as used minus saved. Example: usepoint 500 and savepoint 200 add
            // 300 to cur_pt; a zero difference skips the update.
            _dmibusepoint = _dusepoint - _dsavepoint;
            if (_dmibusepoint != 0)
            {
                if (Before_Customers_CurnPoint(_ccode, _dmibusepoint) == false)
                {
                    return false;
                }
            }

            // With per-office balances on, the office copy gets the same amount and point
            // reversal; those results are not checked.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                Before_Office_Customers_Update(m_BizMode, _ccode, _ocode, _total);
                if (_dmibusepoint != 0)
                {
                    Before_Office_Customers_CurnPoint(_ccode, _ocode, _dmibusepoint);
                }
            }

            GVar.Db.DataRowDelete(m_dtTable, _nidx);  
            
            m_countAll--;
            RefreshDataCount();

            return true;
        }

        // =====(1).DataSet으로 들어가는 방식의 DataDelete 메소드 ============//
        private bool DataDelete(int _rowHandle)
        {
            string sNidx = GetRowKey(_rowHandle);

            if (sNidx == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            string strMsg;     // Message Variable
            // The handle is turned into a list index so the row is read from m_dtTable even when
            // the grid is sorted or grouped.
            DataRow dR = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(_rowHandle)];
            int _ccode = int.Parse(dR["ccode"].ToString());
            double _total = double.Parse(dR["total"].ToString());
            int b_logcode = int.Parse(dR["b_logcode"].ToString());

            strMsg = "입출금전표 삭제";
            switch (m_BizMode)
            {
                case BizMode.BUY:
                    strMsg = "출금전표 삭제";
                    break;

                case BizMode.SALE:
                    strMsg = "입금전표 삭제";
                    break;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", strMsg, false) == MessageBoxResult.No)
            {
                return false;
            }

            //log에 기록하기
            m_dbObject.WriteLog(null, m_BizMode, 2, int.Parse(sNidx) );

            // 거래처 수금액 업데이트전 참조값 Read            
            if (Before_Customers_Update(_ccode, _total) == false)
            {
                return false;
            }
            // 삭제처리결과            
            if (m_dbObject.DeleteRow_Biz(sNidx, false, m_BizMode, true, b_logcode) == false)
            {
                return false;
            }

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                int _ocode = GMod.ConvertToInt(dR["ocode"]);

                Before_Office_Customers_Update(m_BizMode, _ccode, _ocode, _total);
            }


            FloatMsg.Show("자료가 삭제되었습니다.", this);
            GVar.Db.DataRowDelete(m_dtTable, sNidx);  
            dataview.Focus();

            m_countAll--;
            RefreshDataCount();
            return true;
        }

        // ====(2)DataSet은 사용하지 안되지만 오프셋 거래 발생으로 인하여 수정함==========//
        private bool DataDelete_offset(string _sNidx)
        {            
            string sNidx = _sNidx;
            if (sNidx == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            DateTime _dDealdate;
            int _total_ccode;
            double _total_total;

            // The slip must be in the loaded table; its customer, date and total are read from
            // there rather than from the database.
            System.Data.DataRow[] dataSetRows = m_dtTable.Select("nidx=" + sNidx);
            if (dataSetRows.Length == 0)
            {
                return false;
            }

            System.Data.DataRow dR = dataSetRows[0];
          
            _total_ccode = int.Parse(dR["ccode"].ToString());
            _dDealdate = DateTime.Parse(dR["dealdate"].ToString());
            _total_total = double.Parse(dR["total"].ToString());

            // Slips dated on or before the last closing date cannot be deleted; this repeats the
            // check DeleteRow already made for the whole selection.
            if (DateTime.Compare(_dDealdate, GVar.ConfigDB.LastClosingDate) <= 0)
            {                
                MessageBox.Show(string.Format("마감일({0:yyyy-MM-dd}) 이전의 데이터기 때문에 변경, 등록 및 삭제할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate), "확인");
                return false;
            }

            if (Before_Customers_Update(_total_ccode, _total_total, BizMode.SALE) == false)
            {
                return false;
            }

            // 2. 오프셋 거래면 입금 삭제시 출금(수금)까지 삭제한다. =======
            if (m_dbObject.DeleteRow_Biz(sNidx.ToString(), false, BizMode.SALE, true, 0) == false)
            {
                return false;
            }

            if (Before_Customers_Update(_total_ccode, _total_total, BizMode.BUY) == false)
            {
                return false;
            }

            // The payment offset is looked up only after the receive side is already deleted; -1
            // (none or several matches) stops with an error.
            int _nSearchIdx = SearchKey(_total_ccode, _dDealdate.ToString("yyyy-MM-dd"), "payment");

            if (_nSearchIdx == -1)
            {
                MessageBox.Show("지출상계키를 가져오는 오류가 발생하였습니다.", "확인");
                return false;
            }
            //입금 오프셋(출금) 자료 삭제
            if (m_dbObject.DeleteRow_Biz(_nSearchIdx.ToString(), false, BizMode.BUY, false, 0) == false)
            {
                return false;
            }

            // Office balances are reversed on both sides with the same total.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                int _ocode = GMod.ConvertToInt(dR["ocode"]);

                Before_Office_Customers_Update(BizMode.SALE, _total_ccode, _ocode, _total_total);
                Before_Office_Customers_Update(BizMode.BUY, _total_ccode, _ocode, _total_total);
            }


            FloatMsg.Show("자료가 삭제되었습니다.", this);
            GVar.Db.DataRowDelete(m_dtTable, sNidx);
            dataview.Focus();

            m_countAll--;
            RefreshDataCount();
            return true;
        }

        // ====(3)등록할때 사용되는 거래처의 이전금액==========================// 
        private bool Before_Customers_Update(int _ccode, double _total, BizMode _bizmode)
        {
            string tmp = string.Empty;

            if (_bizmode == BizMode.BUY)
            {
                tmp = "UPDATE customers SET "
                    + " cur_arrear = cur_arrear + " + _total.ToString()
                    + " , data_updated = data_updated"
                    + " where code = " + _ccode.ToString();
            }
            else if (_bizmode == BizMode.SALE)
            {
                tmp = "UPDATE customers SET "
                    + " cur_recvbl = cur_recvbl + " + _total.ToString()
                    + " , data_updated = data_updated"
                    + " where code = " + _ccode.ToString();
            }

            // Any other mode runs no query and counts as success; zero affected rows, such as an
            // unknown customer code, returns false.
            if (tmp != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(tmp) <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        private void searchManageBox_Query(object sender, EventArgs e)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }		

        /// <summary>
        /// A change with no removed items, such as the first fill, does not trigger a query.
        /// </summary>
        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        /// <summary>
        /// Negative handles, such as group rows or no focus, and rows that are not DataRowView give
        /// null; otherwise the key column named by m_dbObject is returned as text.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return null;
            }

            System.Data.DataRowView rowView = dataGrid1.GetRow(_rowHandle) as System.Data.DataRowView;
            if (rowView == null)
            {
                return null;
            }

            return rowView.Row[m_dbObject.KeyField].ToString();
        }

        private void RefreshDataCount()
        {
            // Counts use thousands separators: 12345 shows as "12,345". The total shows -1 until
            // ContentRendered has counted.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left double-click opens the edit window.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            ControlsUtil.PerformClick(btnEdit);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled before editing, so the grid does not also move to the next
            // row.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        private void fbProject_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        /// <summary>
        /// 삭제 전에 거래처의 잔액을 이전값으로 되돌립니다.
        /// </summary>
        /// <param name="_ccode">거래처코드</param>
        /// <param name="_total">수금누계</param>
        /// <returns>결과를 반환합니다.</returns>
        private bool Before_Customers_Update(int _ccode, double _total)
        {
            string sQuery = string.Empty;// String for reading value
            #region 이전 거래처 테이블 이전값으로 세팅
            if (m_BizMode == BizMode.BUY)
            {
                sQuery = "UPDATE customers SET "
                    + " cur_arrear = cur_arrear + " + _total.ToString() + ", data_updated = data_updated"
                    + " where code = " + _ccode.ToString();
            }
            else if (m_BizMode == BizMode.SALE)
            {
                sQuery = "UPDATE customers SET "
                    + " cur_recvbl = cur_recvbl + " + _total.ToString() + ", data_updated = data_updated"
                    + " where code = " + _ccode.ToString();
            }

            if (sQuery != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sQuery) <= 0)
                {
                    return false;
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Adds the point difference to cur_pt; the query is always built, so the result depends
        /// only on the affected row count.
        /// </summary>
        private bool Before_Customers_CurnPoint(int _ccode, double _dAddpt)
        {
            string sQuery = string.Empty;

            // 포인트 거래처 테이블 이전값으로 세팅
            sQuery = "UPDATE customers SET   cur_pt  = cur_pt  + " + _dAddpt.ToString() + ", data_updated = data_updated"
                    + " where code = " + _ccode.ToString();

            if (sQuery != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sQuery) <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the focused row's tax number, key, customer code and name into local variables.
        /// </summary>
        private void PrintTax()
        {
            // 변수 초기화
            int DataRowIndex = dataGrid1.GetListIndexByRowHandle(dataview.FocusedRowHandle);
            DataRow dr = m_dtTable.Rows[DataRowIndex];
            if (dr["taxnoreal"] != System.DBNull.Value)
            {
                int taxnoreal = (int)dr["taxnoreal"];
            }
            int Nidx = (int)dr["nidx"];
            string ccode = dr["ccode"].ToString();
            string commname = dr["comp_name"].ToString();

        }

        // RefreshBridgeSheetRow - 상계처리에서 저장이 완료된 후순정 요청입니다.
        public void RefreshBridgeSheetRow(int _iNidx, bool _bOneRowYn = true)
        {
            dataGrid1.SelectedItems.Clear();
            string sql = GetSqlSelect();
            string sqlWhere = string.Empty;
            // The office condition now comes first, so Substring(4) removes its " AND" prefix and
            // the date clause keeps its own.
            sqlWhere += string.Format(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode); // CHIMATE-641
            sqlWhere += string.Format(" and m.dealdate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);

            if (fbCustomers.Code != "")
            {
                if (fbCustomers.ResultMutiCode == "" || fbCustomers.ResultMutiCode == null)
                {
                    sqlWhere += string.Format(" and m.ccode = {0}", fbCustomers.Code);
                }
                else //2020.12.10 CHIMATE-1160 불완전성 검출
                {
                    sqlWhere += string.Format(" AND m.ccode {0}", fbCustomers.ResultMutiCode);//CHIMATE-812
                }
            }

            sqlWhere += string.Format(" AND m.dealtype <> {0}", 4); // 상계 제외

            #region CHIMATE-794 입ㆍ출금전표관리에 검색조건 많이 입력할 경우 결과가 안보이는 현상 수정
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                sqlWhere += $" AND ({m_FindSetupWindow.GetSQL(txtFind.Text, false)})";
            }
            #endregion//CHIMATE-837

            if (sqlWhere != string.Empty)
            {
                sql += " WHERE" + sqlWhere.Substring(4);
            }
            sql += " ORDER BY m.nidx";
            if (searchLimitBox.IsChecked)
            {
                sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());
            }

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "nidx" });
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();
        }
        		

        private void cmbUsersType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        /// <summary>
        /// Refills the user-type combo from the database, for users type values added since load.
        /// </summary>
        private void btnrenew_Click(object sender, RoutedEventArgs e)
        {
            FillComboBoxUtil.Fill(cmbUsersType, RecvPayTable.GetFillComboBoxDataUsersType(m_BizMode), FillComboBoxUtil.TopItemType.ALL);
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            // Both expander handlers save the current state, which Window_Loaded restores.
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        private void fbCRCard_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        private void fbBankbook_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        private void fbBNote_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is placed relative to the setup button; changes apply on the next query.
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        // 수동적인 신규등록 호출
        public void AddAuto()
        {
            ControlsUtil.PerformClick(btnAdd);
            m_bFristAddYn = false;
        }
		
        private void cmbDealType__PopupClosed(object sender, ClosePopupEventArgs e)
        {
            // Only a normal close applies the picks. All card and bankbook controls are hidden
            // first. Code 1 in any selected row's first column shows the card finder, code 2 shows
            // the bankbook finder, and both may appear. The list is requeried only when something
            // is selected.
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                fbCRCard.Visibility = Visibility.Collapsed;
                fbBankbook.Visibility = Visibility.Collapsed;
                labCRCard.Visibility = Visibility.Collapsed;
                labBankbook.Visibility = Visibility.Collapsed;
                labCredit.Visibility = Visibility.Collapsed;

                if (cmbDealType_.SelectedItems.Count >= 1)
                {
                    DataRowView dr = ((DataRowView)cmbDealType_.SelectedItem);
                    var _SelectedItems = cmbDealType_.SelectedItems;

                    foreach (DataRowView rw in _SelectedItems)
                    {
                        if (rw.Row.ItemArray[0].ToString() == "1")
                        {
                            fbCRCard.Visibility = Visibility.Visible;
                            labCRCard.Visibility = Visibility.Visible;
                        }
                        else if (rw.Row.ItemArray[0].ToString() == "2")
                        {
                            fbBankbook.Visibility = Visibility.Visible;
                            labBankbook.Visibility = Visibility.Visible;
                        }
                    }
                    ControlsUtil.PerformClick(btnQuery);      
                }
            }
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            //입출금전표관리_입력창바로필다우 옵션 로직 구현(180416)
            bool? result = new RecvPayManageOptionWindow(m_cfgForm, m_BizMode) { Owner = Window.GetWindow(this) }.ShowDialog();
            // Only OK re-reads the option; the option window is expected to have written it to
            // m_cfgForm.
            if (result == true)
            {
                isChecked[0] = bool.Parse(m_cfgForm.GetValue("입출금전표_입력창바로띄움", "False"));
            }
        }

        private void CmbUserType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // The choice is saved at once. Requerying is useful only when an employee is set,
            // because otherwise the choice adds no condition.
            m_cfgForm.SetValue("CmbUserType", CmbUserType.SelectedIndex.ToString());

            if (fbEmployees.Code != string.Empty)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
            }
        }

        private void fbEmployees_AfterFind(object sender, bool succ)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));//CHIMATE-996
        }

        //입출금전표 관리에서 판매관리 업데이트 UC 호출
        private void RefreshSaleSaveUC()
        {
            // 판매관리가 열려잇는지 확인
            string sMdiChildName = string.Empty;
            sMdiChildName = string.Format("{0}_{1}", "SaleSaveUC", m_BizMode.ToString());
            SaleSaveUC win = ((MainWindow)System.Windows.Application.Current.MainWindow).GetPanelByTagName(sMdiChildName) as SaleSaveUC;
            if (win != null)
            {
                if (GMod.ConvertToInt(win.fbCustomerCar.Code) > 0)
                {
                    win.RefreshSumGridAll(true, true, true);
                    win.RefreshBalance();
                }
            }
        }

        /// <summary>
        /// 영업소 관련 거래처관련된 기본 잔액 정보를 업데이트합니다.
        /// </summary>
        /// <param name="_bizmode"></param>
        /// <param name="_ccode"></param>
        /// <param name="_ocode"></param>
        /// <param name="_total"></param>
        /// <returns></returns>
        private bool Before_Office_Customers_Update(BizMode _bizmode, int _ccode, int _ocode, double _total)
        {
            switch (_bizmode)
            {
                case BizMode.BUY:
                    return OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "arrear", _total);
                case BizMode.SALE:
                    return OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "recvbl", _total);
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// 영업소 거래처 포인트를 업데이트합니다.
        /// </summary>
        /// <param name="_ccode"></param>
        /// <param name="_ocode"></param>
        /// <param name="_dAddpt"></param>
        /// <returns></returns>
        private bool Before_Office_Customers_CurnPoint(int _ccode, int _ocode, double _dAddpt)
        {
            // Adds the point difference to the office-level "pt" balance for the customer and
            // office.
            return OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "pt", _dAddpt);
        }

        // 미수대응 완료 후 refresh를 위해 추가
        public void RefreshSheetNidx(int _nidx)
        {
            string sql = string.Format("{0} WHERE m.nidx = {1}", GetSqlSelect(), _nidx);

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "nidx" });
            dataGrid1.ItemsSource = m_dtTable;
            RefreshDataCount();
            IsQueryCallRendered = false; //미수대응 후 조회버튼 누르면 focus와 가비지가 엉키기 때문
        }

        private void cmbCustomerCategory_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                // Clearing the grid on a category change avoids showing rows that no longer match
                // the category joins until the user queries again; the same holds for the other
                // two category combos.
                dataGrid1.ItemsSource = null;
            }
        }

        private void cmbCustomerCategory2_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                dataGrid1.ItemsSource = null;
            }
        }

        private void cmbCustomerCategory3_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                dataGrid1.ItemsSource = null;
            }
        }
    }
}
