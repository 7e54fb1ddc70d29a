#pragma warning disable 0219, 1591, 1573

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// SmsSendWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SmsSendWindow : Window
    {
        /// <summary>
        /// Holds the result of the last query, which the grid is bound to; btnSMS_Click treats null
        /// or zero rows as "nothing queried", DataQuery disposes and replaces it, and
        /// rbtnBuySale_Click sets it to null.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// The form config stores the saved trade-type choice and window settings; the grid config
        /// is looked up by the form config's ID, so the form config must be loaded first.
        /// </summary>
        private IConfigManager m_cfgForm, m_cfgGrid;
        /// <summary>
        /// Customer picker settings with multi-select on, attached to txtAll in InitControls.
        /// </summary>
        private CustomersFindWindow.Params m_parm_cust;
        /// <summary>
        /// GetSqlSelect sets this to the balance column of the current buy/sale mode, and DataQuery
        /// reuses it in WHERE, GROUP BY and the minimum-balance filter, so GetSqlSelect must run
        /// before those clauses are built.
        /// </summary>
        string sFldName = "";

        public SmsSendWindow()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes itself instead of showing
            // half-set-up controls.
            if (!InitControls())
            {
                Close();
            }
        }

        private bool InitControls()
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
                return false;

            dataGrid1.SetMjStyle(m_cfgGrid, this);
            FillComboBoxUtil.Fill(cmbCustCateCode, CustomerCategoryTable.GetFillComboBoxData("customer_category"));
            FillComboBoxUtil.Fill(cmbCustCate2Code, CustomerCategoryTable.GetFillComboBoxData("customer_category2"));
            FillComboBoxUtil.Fill(cmbCustCate3Code, CustomerCategoryTable.GetFillComboBoxData("customer_category3"));

            // Restores the trade type saved by rbtnBuySale_Click, with buy as the default when
            // nothing is stored; any stored value other than the buy value selects sale.
            if (m_cfgForm.GetValue("거래구분", "매입") == "매입")
            {//매입
                rbtnBuy.IsChecked = true;
                dataGrid1.Columns["comp_alias"].Header = "거래처명";
            }
            else
            {//정비
                rbtnSale.IsChecked = true;
                dataGrid1.Columns["comp_alias"].Header = "고객명";
            }

            // The employee picker allows multiple selection, and DataQuery appends its multi-code
            // result directly after c.charge_code as an SQL fragment.
            EmployeesFindWindow.Params parm_emp1 = new EmployeesFindWindow.Params("");
            parm_emp1.IsAllowMultiSelect = true;
            txtCharge.Parms = parm_emp1;
            // The balance column "cur" is shown as a number, with its decimal places taken from
            // the database config.
            dataGrid1.SetColumnTypeNumber("cur", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            lastrecvdate.ShowInColumnChooser = true;
            dcpReceiveDate.Visibility = System.Windows.Visibility.Visible;

            m_parm_cust = new CustomersFindWindow.Params("");
            m_parm_cust.IsAllowMultiSelect = true;
            txtAll.Parms = m_parm_cust;

            return true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Only unmodified Escape and F5 are caught, and marking them handled keeps the
                    // key from reaching the focused control.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnClose.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnQuery.PerformClick();
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Builds only the SELECT and FROM part of one query branch, and DataQuery appends the
        /// filters. With isCustomerContact false there is one row per customer with its own phone
        /// columns. With true there is one row per contact, the name shows as "alias/contact name",
        /// and telno2 to telno4 are blank, so both branches have the same column list for UNION
        /// ALL.
        /// </summary>
        private string GetSqlSelect(bool isCustomerContact = false)
        {
            // Sale mode reads the receivables column, buy mode the arrears column, and the grid
            // shows either as "cur".
            if (rbtnSale.IsChecked == true)
                sFldName = "c.cur_recvbl";
            else
                sFldName = "c.cur_arrear";
            string addFld = "";
            string addJoin = "";
            string etcFld = "";

            // Each date mode adds one aggregate column and a LEFT JOIN aliased s (sale_m or buy_m
            // by trade type, or receive), so the aggregates are per customer once DataQuery adds
            // GROUP BY.
            if (rbtnDealdate.IsChecked == true)
            {
                addFld += " , COUNT(s.midx) AS cnt ";
                addJoin += " LEFT JOIN ";
                if (rbtnSale.IsChecked == true)
                {
                    addJoin += " sale_m ";
                }
                else
                {
                    addJoin += " buy_m ";
                }
                addJoin += "  AS s ON c.code = s.ccode ";
            }

            if (rbtnDealAfterdate.IsChecked == true)
            {
                addFld += " , MAX(s.dealdate) AS lastdealdate";
                addJoin += " LEFT JOIN ";
                if (rbtnSale.IsChecked == true)
                {
                    addJoin += " sale_m ";
                }
                else
                {
                    addJoin += " buy_m ";
                }
                addJoin += "  AS s ON c.code = s.ccode ";
            }

            if (rbtnReceivedate.IsChecked == true)
            {
                addFld += " , MAX(s.dealdate) AS lastrecvdate";
                addJoin += " LEFT JOIN receive AS s ON c.code = s.ccode ";
            }

            if (!isCustomerContact)
            {
                etcFld = ", c.comp_alias,  c.comp_name, c.telno, c.telno2, c.telno3, c.telno4, c.hpno";
                etcFld += ",  c.tax_charge_hpno ";
            }
            else
            {
                // The INNER JOIN drops customers that have no contact rows, so the contact branch
                // lists only people entered as contacts.
                addJoin += " INNER JOIN customer_contact AS cc ON c.code = cc.ccode";
                etcFld = ", CONCAT(c.comp_alias, '/', cc.name) AS comp_alias,  CONCAT(c.comp_name, '/', cc.name) AS comp_name, cc.telno, '' AS telno2, '' AS telno3, '' AS telno4, cc.hpno";
                etcFld += ",  c.tax_charge_hpno ";
            }
            etcFld += ", c.code1 AS ccode";


            StringBuilder sb = new StringBuilder();
            // The session variable @row numbers the rows, and the derived table r added to FROM
            // resets it to 0 within the same statement.
            sb.AppendLine("SELECT (@row:=@row+1) AS No, ");
            // "checked" and "displayNo" start empty; DataQuery fills displayNo after the query,
            // from the phone columns.
            sb.AppendLine("'' AS checked" + etcFld + ", '' AS displayNo, c.opendate, " + sFldName + " AS cur " + addFld);
            sb.AppendLine(" , c.remarks ");
            sb.AppendLine(" FROM customers AS c " + addJoin);
            sb.AppendLine(", (SELECT @row := 0) AS r ");

            return sb.ToString();
        }

        /// <summary>
        /// Builds and runs the lookup query, then computes the numbers shown per row. The first
        /// loop pass selects customers. When whole-customer mode is on, a second pass adds a UNION
        /// ALL branch of contacts whose duty contains 문자; otherwise the loop stops after one pass.
        /// Each pass adds its own WHERE, so both branches are filtered the same way.
        /// </summary>
        private void DataQuery()
        {


            string sSql = string.Empty;
            for (int union = 0; union < 2; union++)
            {

                if (union == 0)
                {
                    sSql = GetSqlSelect();
                }
                else
                {
                    sSql = sSql + " UNION ALL " + GetSqlSelect(true);
                }

                // Hidden customers and customers flagged smsnonuse are left out, and rows are
                // limited to the login user's office or shared customers.
                sSql += " WHERE c.hidden = 0 ";
                sSql += " AND c.smsnonuse = 0 ";
                sSql += " AND ( c.ocode = " + GVar.LoginUser.OfficeCode;
                sSql += " OR c.custshare = true ) ";

                int tryn = 0;

                // biztype is matched as 0 for buy or 1 for sale, and biztype 2 matches both modes.
                if (rbtnSale.IsChecked == true)
                {
                    tryn = 1;
                }

                sSql = sSql + " AND (c.biztype = " + tryn.ToString() + "  OR c.biztype = 2 )  ";

                if (union == 1)
                {
                    sSql += " AND cc.duty LIKE '%문자%'";
                }
                // Category and charge filters apply unless whole-customer mode has search text.
                // For example, rbtnAll checked with txtAll empty still applies them, while rbtnAll
                // with typed text skips them.
                if (rbtnAll.IsChecked == false || txtAll.Text.Length == 0)
                {
                    if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustCateCode))
                        sSql += string.Format(" AND c.cust_cate_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustCateCode));

                    if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustCate2Code))
                        sSql += string.Format(" AND c.cust_cate2_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustCate2Code));

                    if (FillComboBoxUtil.GetComboBoxEditSelectCheck(cmbCustCate3Code))
                        sSql += string.Format(" AND c.cust_cate3_code {0}", FillComboBoxUtil.GetComboBoxEditString(cmbCustCate3Code));

                    // With no multi-selection, one employee code matches either charge column;
                    // otherwise the picker's code fragment is used as given.
                    if (txtCharge.ResultMutiCode == "" || txtCharge.ResultMutiCode == null)
                    {
                        if (txtCharge.Code.Length > 0)
                            sSql += " AND ( c.charge_code = " + txtCharge.Code + " OR c.charge_code2 = " + txtCharge.Code + " ) ";
                    }
                    else
                        sSql += string.Format(" AND c.charge_code  {0}", txtCharge.ResultMutiCode);

                }

                if (rbtnAll.IsChecked == true)
                {//전체거래처 조회
                    // Priority is the multi-selection fragment first, then an exact code match,
                    // then a LIKE on the alias with backslashes doubled and quotes doubled.
                    if (txtAll.ResultMutiCode == "" || txtAll.ResultMutiCode == null)
                    {
                        if (txtAll.Code.Length > 0) sSql += " AND c.code = " + txtAll.Code;
                        else if (txtAll.Text.Length > 0)
                            sSql += " AND c.comp_alias LIKE '%" + txtAll.Text.Replace("\\", "\\\\").Replace("'", "''") + "%'";
                    }
                    else
                        sSql += string.Format(" AND c.code {0}", txtAll.ResultMutiCode);
                }
                else if (rbtnCur_recvbl.IsChecked == true && txtrCur_recvbl.Text.Length > 0)
                {//미수금 범위
                    // Sets a lower limit on the mode's balance column, taken from the number box,
                    // and applies only when text was entered.
                    sSql += " AND " + sFldName + " >= " + txtrCur_recvbl.Value.ToString();
                }
                else if (rbtnOpendate.IsChecked == true)
                {
                    // MID(opendate,6) keeps the text from the sixth character on, so a value like
                    // yyyy-03-14 compares as "03-14". When From is earlier than To but From's
                    // month is later, for example 12-20 to 01-10, the range wraps the year end:
                    // matches are at least 12-20 or at most 01-10, and empty opendates are
                    // excluded. Otherwise a plain BETWEEN is used.
                    if (dtpFromOpendate.DateTime.CompareTo(dtpToOpendate.DateTime) < 0 && dtpFromOpendate.DateTime.Month > dtpToOpendate.DateTime.Month)
                        sSql += " AND (c.opendate <> '' And (MID(c.opendate,6) >= '" + (dtpFromOpendate.DateTime).ToString("MM-dd") + "' OR MID(c.opendate,6) <= '" + dtpToOpendate.DateTime.ToString("MM-dd") + "'))";
                    else
                        sSql += " AND MID(c.opendate,6) BETWEEN '" + (dtpFromOpendate.DateTime).ToString("MM-dd") + "' AND '" + dtpToOpendate.DateTime.ToString("MM-dd") + "'";
                }
                else if (rbtnDealdate.IsChecked == true)
                {
                    // Counts the customer's deals in the range, and HAVING keeps only customers
                    // with at least one.
                    sSql += " AND s.dealdate BETWEEN '" + EscapeSqlLiteral(dtpFromDealDate.Text) + "' AND '" + EscapeSqlLiteral(dtpToDealDate.Text) + "'";
                    sSql += " GROUP BY c.comp_alias, c.telno, c.faxno, c.hpno, c.opendate, " + sFldName;
                    sSql += " HAVING COUNT(s.midx) > 0";
                }
                else if (rbtnDealAfterdate.IsChecked == true)
                {
                    // Keeps customers whose latest deal is on or before the date; a customer with
                    // no deals has a NULL MAX, so the comparison does not keep it.
                    sSql += " GROUP BY c.comp_alias, c.telno, c.faxno, c.hpno,   c.opendate, " + sFldName;
                    sSql += " HAVING MAX(s.dealdate) <= '" + EscapeSqlLiteral(dtpToDealAfterDate.Text) + "'";
                }
                else if (rbtnReceivedate.IsChecked == true)
                {
                    // Requires a non-negative balance and a latest receipt on or before the date,
                    // using the receive table joined in GetSqlSelect.
                    sSql += " AND " + sFldName + " >= 0";
                    sSql += " GROUP BY c.comp_alias, c.telno, c.faxno, c.hpno,   c.opendate, " + sFldName;
                    sSql += " HAVING MAX(s.dealdate) <= '" + EscapeSqlLiteral(dtpReceiveDate.Text) + "'";
                }





                if (rbtnAll.IsChecked != true)
                    break;
            }

            // ORDER BY is added once after the loop, so it sorts the combined result of both union
            // branches.
            sSql += " ORDER BY  comp_alias ";

            if (m_dtTable != null)
                m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(sSql);

            // A null result returns before the counts, the grid and the table loop.
            if (m_dtTable == null)
                return;


            txtDataCntAll.Text = m_dtTable.Rows.Count.ToString();

            if (m_dtTable.Rows.Count > 0)
            {
                // Builds displayNo for each row from the checked sources. Each helper call resets
                // bTelNo, so within a block the next number is tried only if the previous call
                // added nothing. The tax-charge block starts from an empty string, so when it is
                // checked its result replaces what the earlier blocks built.
                for (int i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    string sTelNo1 = m_dtTable.Rows[i]["telno"].ToString();
                    string sTelNo2 = m_dtTable.Rows[i]["telno2"].ToString();
                    string sTelNo3 = m_dtTable.Rows[i]["telno3"].ToString();
                    string sTelNo4 = m_dtTable.Rows[i]["telno4"].ToString();
                    string sHpNo = m_dtTable.Rows[i]["hpno"].ToString();
                    string sTaxHpNo = m_dtTable.Rows[i]["tax_charge_hpno"].ToString();

                    bool bTelNo = false;
                    string sReceiveNo = string.Empty;

                    if (chkHpno.IsChecked == true)
                    {
                        // The mobile number is tried first. If it was not taken, telno goes
                        // through sendNumber with the current text, which is empty at that point,
                        // so it too must start with "01".
                        sReceiveNo = sendNumber(string.Empty, sHpNo, ref bTelNo);
                        if (bTelNo == false)
                            sReceiveNo = sendNumber(sReceiveNo, sTelNo1, ref bTelNo);
                    }

                    if (chkTelno.IsChecked == true)
                    {
                        // Adds the first of telno to telno4 that is non-empty and does not start
                        // with "01", and stops once one is added.
                        sReceiveNo = sendNomalNumber(sReceiveNo, sTelNo1, ref bTelNo);
                        if (bTelNo == false)
                            sReceiveNo = sendNomalNumber(sReceiveNo, sTelNo2, ref bTelNo);
                        if (bTelNo == false)
                            sReceiveNo = sendNomalNumber(sReceiveNo, sTelNo3, ref bTelNo);
                        if (bTelNo == false)
                            sReceiveNo = sendNomalNumber(sReceiveNo, sTelNo4, ref bTelNo);
                    }

                    if (chktax_charge_hpno.IsChecked == true)
                    {
                        sReceiveNo = sendNumber(string.Empty, sTaxHpNo, ref bTelNo);
                        if (bTelNo == false)
                            sReceiveNo = sendNumber(sReceiveNo, sTaxHpNo, ref bTelNo);
                    }
                    m_dtTable.Rows[i]["displayNo"] = sReceiveNo;
                    m_dtTable.Rows[i]["hpno"] = sHpNo;
                }
            }

            dataGrid1.ItemsSource = m_dtTable;
            txtDataCntActive.Text = "0";
        }

        /// <summary>
        /// Doubles backslashes before doubling single quotes, so a quote in the value stays inside
        /// the literal; null becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// While nothing is collected yet, this takes only numbers longer than three characters
        /// that start with "01". Once something is collected, it appends any number longer than
        /// three characters after ", ". telNoYes reports whether the number was taken. For example,
        /// ("", "021234") gives "" and false, and ("0101234", "021234") gives "0101234, 021234" and
        /// true.
        /// </summary>
        private string sendNumber(string currentNum, string addNum, ref bool telNoYes)
        {
            telNoYes = false;
            string retuenValue = string.Empty;
            if(currentNum == string.Empty)
            {
                if (addNum.Length > 3 && addNum.Substring(0,2) == "01")
                {
                    retuenValue = addNum;
                    telNoYes = true;
                }
            }
            else
            {
                if (addNum.Length > 3)
                {
                    retuenValue = currentNum + ", " + addNum;
                    telNoYes = true;
                }
                else
                {
                    retuenValue = currentNum;
                }               
            }
            return retuenValue;
        }

        /// <summary>
        /// The opposite rule to sendNumber: it takes any non-empty number that does not start with
        /// "01", and appends it after ", " when text is already collected. For example, ("",
        /// "0101234") gives "" and false.
        /// </summary>
        private string sendNomalNumber(string currentNum, string addNum, ref bool telNoYes)
        {
            telNoYes = false;
            string retuenValue = string.Empty;
            if (currentNum == string.Empty)
            {             
                if (addNum.Length != 0 && !addNum.StartsWith("01", StringComparison.Ordinal))
                {
                    retuenValue = addNum;
                    telNoYes = true;
                }
                    
            }
            else
            {              
                if (addNum.Length != 0 && !addNum.StartsWith("01", StringComparison.Ordinal))
                {
                    retuenValue = currentNum + ", " + addNum;
                    telNoYes = true;
                }
                else
                {
                    retuenValue = currentNum;
                }          
            }
            return retuenValue;
        }

        private void fbEmployee_AfterFind(object sender, bool succ)
        {
        }

        //거래처 조회
        private void txtAll_AfterFind(object sender, bool succ)
        {
            if (succ == false)
                return;

            // A multi-selection has no single code to look up, so the text is left as the picker
            // set it.
            if (txtAll.ResultMutiCode != null && txtAll.ResultMutiCode != "")
                return;

            StringBuilder sb;
            string sSql;
            DataRow dr;
 
            sb = new StringBuilder();
            sb.AppendLine(" SELECT * FROM customers ");
            // Reloads the picked customer and shows its full name next to the code; GetCodeToInt
            // is used both to query and to set the text.
            sb.AppendFormat(" where code = {0}", txtAll.GetCodeToInt());
            sSql = sb.ToString();

            DataTable dt = GVar.Db.GetDataTable(sSql);
            if (dt == null)
                return;

            dr = dt.Rows[0];

            txtAll.SetTextCode(txtAll.GetCodeToInt(), dr["comp_name"]);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        private void cmbCustCateCode_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            // Only a normal popup close reruns the query, and it does so through the button so the
            // same click handler runs.
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                btnQuery.PerformClick();
            }
        }

        private void cboCharge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataQuery();
        }

        /// <summary>
        /// Hides all mode-specific columns, shows the one for the clicked mode and unbinds the
        /// grid, so results from the old mode are not shown under the new column set. m_dtTable is
        /// left as it was, and the "cur" column shown for the balance mode is not hidden here.
        /// </summary>
        private void rbtn_Click(object sender, RoutedEventArgs e)
        {
            string name = (sender as RadioButton).Name.ToString();

            dataGrid1.Columns["opendate"].Visible = false;
            dataGrid1.Columns["cnt"].Visible = false;
            dataGrid1.Columns["lastdealdate"].Visible = false;
            dataGrid1.Columns["lastrecvdate"].Visible = false;

            switch (name)
            {
                case "rbtnAll":
                    break;

                case "rbtnCur_recvbl":
                    dataGrid1.Columns["cur"].Visible = true;
                    break;
                case "rbtnOpendate":
                    dataGrid1.Columns["opendate"].Visible = true;
                    break;

                case "rbtnDealdate":
                    dataGrid1.Columns["cnt"].Visible = true;
                    break;
                case "rbtnDealAfterdate":
                    dataGrid1.Columns["lastdealdate"].Visible = true;
                    break;
                case "rbtnReceivedate":
                    dataGrid1.Columns["lastrecvdate"].Visible = true;
                    break;    
            }

            dataGrid1.ItemsSource = null;
        }


        private void rbtnBuySale_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the table makes btnSMS_Click treat the window as having no query result
            // until DataQuery runs again.
            m_dtTable = null;
            dataGrid1.ItemsSource = null;

            string name = (sender as RadioButton).Name.ToString();

            if (name == "rbtnBuy")
            {//매입
                // Saves the choice so InitControls restores it the next time the window opens.
                m_cfgForm.SetValue("거래구분", "매입");
                dataGrid1.Columns["comp_alias"].Header = "거래처명";
            }
            else if (name == "rbtnSale")
            {//정비
                m_cfgForm.SetValue("거래구분", "정비");
                dataGrid1.Columns["comp_alias"].Header = "고객명";
            }
        }

        private void dataGrid1_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            txtDataCntActive.Text = dataGrid1.SelectedItems.Count.ToString();
        }

        /// <summary>
        /// Needs the external program in the startup folder. With no query rows it offers to launch
        /// the program without a list; otherwise it writes the selected rows to a text file and
        /// passes that path as the program's argument. The file exists only if at least one
        /// selected row had a mobile number, so when there is no file the user is asked again.
        /// </summary>
        private void btnSMS_Click(object sender, RoutedEventArgs e)
        {
            string sPath = System.Windows.Forms.Application.StartupPath + @"\lorlano.exe";

            if (!File.Exists(sPath))
            {
                MsgBox.ShowInformation("문자전송 프로그램이 존재하지 않습니다.", "설치 확인");
                return;
            }

            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                MessageBoxResult r = MsgBox.ShowYesNo(this, "조회된 거래처가 없습니다.\n그래도 문자프로그램을 실행하시겠습니까?", GMod.GetApplicationProductName());
                if (r == MessageBoxResult.Yes)
                {
                    ShellExecute(0, "Open", sPath, "", System.Windows.Forms.Application.StartupPath, 1);
                    return;
                }
                else if (r == MessageBoxResult.No)
                {
                    return;
                }
            }

            string appFolder = System.Windows.Forms.Application.StartupPath + @"\\ExternTelNo.txt";
            // A false result means the user cancelled at a duplicate-number prompt, so nothing is
            // launched.
            if (!CreateTelListFile(appFolder))
                return;

            if (File.Exists(appFolder))
            {
                // A show command of 1 opens the program's window in its normal state, with the
                // startup folder as its working directory.
                ShellExecute(0, "Open", sPath, appFolder, System.Windows.Forms.Application.StartupPath, 1);
            }
            else
            {
                MessageBoxResult r = MsgBox.ShowYesNo(this, "선택된 전화번호가 없습니다.\n그래도 문자프로그램을 실행하시겠습니까?", GMod.GetApplicationProductName());
                if (r == MessageBoxResult.Yes)
                {
                    ShellExecute(0, "Open", sPath, "", System.Windows.Forms.Application.StartupPath, 1);
                    return;
                }
            }
        }
        [DllImport("Shell32.dll")]
        private static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHELLEXECUTEINFO psfi, uint cbFileInfo, SHELLEXECUTEINFO uFlags);
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern int ShellExecute(int hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowcmd);

        /// <summary>
        /// Sequential layout keeps the fields in declared order for marshalling to the native
        /// structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SHELLEXECUTEINFO
        {
            public int cbSize = 60;
            public int fMask;
            public int hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public int hInstApp;
            public int lpIDList;
            public string lpClass;
            public int hkeyClass;
            public int dwHotKey;
            public int hIcon;
            public int hProcess;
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
        /// Deletes any earlier file first, so an old list is never passed on; with no selection it
        /// returns true and leaves no file. Each selected row with a non-empty hpno is written as
        /// "alias,hpno". Semicolons, colons, commas and line breaks in the alias become spaces, so
        /// the single comma separates the name from the number. The raw hpno column is used, not
        /// displayNo.
        /// </summary>
        private bool CreateTelListFile(string _textFileName)
        {
            if (File.Exists(_textFileName))
                File.Delete(_textFileName);

            if (dataGrid1.SelectedItems.Count == 0) return true;

            System.Collections.Generic.List<string> sembuilder = new System.Collections.Generic.List<string>();
            string sListAdd = string.Empty;

            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                var hpno = item["hpno"];
                string compName = item["comp_alias"].ToString();
                compName = compName.Replace(";", " ").Replace(":", " ").Replace(",", " ").Replace(Environment.NewLine, " ");
                if (hpno.ToString().Length > 0)
                {
                    sListAdd = compName + "," + hpno;
                    // A line already added for an earlier row prompts every time it repeats: Yes
                    // skips this row, No writes it again, and Cancel returns false, keeping the
                    // lines already appended. For example, two selected rows with the same alias
                    // and mobile number prompt once, on the second row.
                    if (sembuilder.Contains(sListAdd))
                    {
                        var ret = MsgBox.ShowYesNoCancel("선택한 고객중에 휴대전화 번호가 중복 되어 있는 고객이 있습니다.\n" 
                            + "  - 중복 제거 하시겠으면 [예]\n  - 중복 전송 하시겠으면 [아니요]\n" 
                            + "  전송 취소 하시겠으면 [취소]\n를 선택 하세요.", "중복 전화번호");

                        if (ret == MessageBoxResult.No)
                        {
                            sembuilder.Add(sListAdd);
                        }
                        else if (ret == MessageBoxResult.Yes)
                        {
                            //중복 미전송
                            continue;
                        }
                        else if (ret == MessageBoxResult.Cancel)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        sembuilder.Add(sListAdd);
                    }
                    if (sListAdd.Length > 0)
                    {
                        File.AppendAllText(_textFileName, sListAdd + Environment.NewLine);
                    }
                }
            }
            return true;
        }

    }
}
