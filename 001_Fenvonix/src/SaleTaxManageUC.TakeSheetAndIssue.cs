/*
 * Builds and runs the SQL for a sales tax-invoice screen. GetSqlSelect_Share lists sale lines not
 * yet on an invoice, and GetSqlSelect_Take lists invoices already issued. RefreshSheet_Take loads
 * the issued-invoice query into m_dtTable, adds a row key and groups the grid. InnerPrn validates
 * the selection, issues through PrnTaxNO, then removes the selected rows and reloads the sales
 * data. Both queries read the same screen filters and the shared m_key_code, which limits them to
 * one master record. GetSqlSelect_Take resets that state each time it runs.
 */
using Fenvonix.Properties;
using Fenvonix.UserControls;
using DevExpress.Data;
using ZalneVia;
using ZalneVia.DB;
using ZalneVia.Email;
using MjWpfControls;
using MjWpfForms;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace Fenvonix
{
    /// <summary>
    /// SaleTaxManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        #region SQL문 생성 : GetSqlSelect_Share()
        /// <summary>
        /// SQL문 생성
        /// </summary>
        private string GetSqlSelect_Share()
        {
            string sBankbookNo = string.Empty;

            // The account number comes from per-PC settings under a key that holds the login
            // office code and ends in "_1". An unset key gives an empty string, so a missing
            // setting is still treated as "no account".
            sBankbookNo = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_1", "");

            if (sBankbookNo != "")
            {
                // The label is added only to a non-empty value, so sBankbookNo stays exactly ""
                // when no account is set, which the remarks choice below relies on.
                sBankbookNo = "계좌번호 : " + sBankbookNo;
            }

            string sRes = string.Empty;    // 결과 sql문

            #region SQL 작성
            string sSql01 = string.Empty;
            // The outer SELECT reads from a derived table "a", which is the UNION ALL of a
            // line-level branch and a product-level branch. Both branches must produce the same
            // columns in the same order.
            sSql01 = @"SELECT";
            sSql01 += @" a.saletaxtype, a.dealdate AS dealdate_real,";
            sSql01 += @" a.midx, a.seq, a.subseq,";
            sSql01 += @" a.ocode, a.ccode AS code, a.comp_sn, a.comp_name, a.tax_yn, a.tax_yn_real,";
            // Code 0 and code 1 each get their own label, and every other value (code 2) gets the
            // third label. tax_yn may already be remapped by the settings applied inside the
            // branches, while tax_yn_real keeps the stored code.
            sSql01 += @" CASE a.tax_yn WHEN 0 THEN '면세' WHEN 1 THEN '과세' ELSE '영세' END AS tax_name, a.pname, a.pnorm, a.unit,";
            sSql01 += @" CASE a.vattype WHEN 0 THEN '안함' WHEN 1 THEN '포함' WHEN 2 THEN '별도' ELSE '영세' END AS vattype,";
            sSql01 += @" a.qty, a.price, a.sup_amt, a.vat, a.tot_amt, a.sup_amt AS sup_amt_back,";
            sSql01 += @" a.vat AS  vat_back, a.tot_amt AS tot_amt_back,";

            // The display text depends on cmbOrderType. Index 0 puts the code first, 1 the name
            // first and 2 the business number first. For example, ccode 15 with comp_name "A, Ltd"
            // gives "[15] A, Ltd", and the comma-free copy gives "[15] A Ltd". Any other index
            // adds neither column, and the SQL stays valid because each added line ends with its
            // own comma.
            if (cmbOrderType.SelectedIndex == 0)
            {
                sSql01 += @" CONCAT('[', a.ccode, ']', ' ', a.comp_name) AS comp_name_real,";
                sSql01 += @" REPLACE(CONCAT('[', a.ccode, ']', ' ', a.comp_name), ',', '') AS comp_name_real2,";
            }
            else if (cmbOrderType.SelectedIndex == 1)
            {
                sSql01 += @" CONCAT('[', a.comp_name, ']', ' ', a.ccode) AS comp_name_real,";
                sSql01 += @" REPLACE(CONCAT('[', a.comp_name, ']', ' ', a.ccode), ',', '') AS comp_name_real2,";
            }
            else if (cmbOrderType.SelectedIndex == 2)
            {
                sSql01 += @" CONCAT('[', a.comp_sn, ']', ' ', a.comp_name) AS comp_name_real,";
                sSql01 += @" REPLACE(CONCAT('[', a.comp_sn, ']', ' ', a.comp_name), ',', '') AS comp_name_real2,";
            }
            sSql01 += @" a.ceo_name, a.email, a.addr, a.zipcode,";
            sSql01 += @" a.biz_status, a.biz_item, a.taxptype, a.taxptypenm, a.tax_charge_email, a.qty AS piceqty,";
            sSql01 += @" a.price AS piceprice,";

            // With m_bBigoBankbookYn set and an account configured, every row's remarks becomes
            // the account text. Without an account, remarks falls back to m_bchkUseSaleBigo.
            // remarks_det depends only on m_bchkUseSaleBigo in every path.
            if (m_bBigoBankbookYn == true)
            {
                if (sBankbookNo == "")
                {
                    if (m_bchkUseSaleBigo == true)
                    {
                        sSql01 += @" a.remarks, ";
                    }
                    else
                    {
                        sSql01 += @" '' as remarks, ";
                    }
                }
                else
                {
                    // Single quotes in the setting are doubled, so the account text stays one SQL
                    // string literal.
                    sSql01 += @" '" + sBankbookNo.Replace("'", "''") + "' as remarks,";
                }

                if (m_bchkUseSaleBigo == true)
                {
                    // This is the last column of the outer list, so it has no trailing comma,
                    // because FROM follows.
                    sSql01 += @" a.remarks_det";
                }
                else
                {
                    sSql01 += @" '' AS remarks_det";
                }
            }
            else if (m_bchkUseSaleBigo == true)
            {
                sSql01 += @" a.remarks, ";
                sSql01 += @" a.remarks_det";
            }
            else
            {
                sSql01 += @" '' AS remarks, ";
                sSql01 += @" '' AS remarks_det";
            }

            sSql01 += @" FROM";
            sSql01 += @" (";

            sSql01 += @" SELECT";
            // In the first branch, each sale_d line becomes one row with saletaxtype 1, subseq 0,
            // qty fixed at 1 and the line's fname as the item name. pnorm and unit are empty.
            sSql01 += @" 1 AS saletaxtype, b.midx, b.seq, 0 AS subseq,";
            sSql01 += @" a.dealdate, co.code AS ccode, co.comp_sn, co.vattype, co.comp_name, a.ocode,";
            sSql01 += @" b.fname AS pname, '' pnorm, '' AS unit, ";
            sSql01 += @" 1 AS qty, b.price, b.sup_amt, b.vat, b.dc, b.tot_amt,";

            // Form settings are stored as text and compared with "True". chkNoTaxChangeYn turns
            // taxable (1) lines with zero VAT into 0, and otherwise chkZeroTaxChangeYn turns them
            // into 2. If both are on, the first wins. For example, tax_type 1 with vat 0 gives
            // tax_yn 0 or 2 depending on the setting.
            if (m_cfgForm.GetValue("chkNoTaxChangeYn", false.ToString()) == true.ToString())
                sSql01 += @" CASE b.tax_type WHEN 1 THEN CASE b.vat WHEN 0 THEN 0 ELSE b.tax_type END ELSE b.tax_type END AS tax_yn, ";
            else if (m_cfgForm.GetValue("chkZeroTaxChangeYn", false.ToString()) == true.ToString())
                sSql01 += @" CASE b.tax_type WHEN 1 THEN CASE b.vat WHEN 0 THEN 2 ELSE b.tax_type END ELSE b.tax_type END AS tax_yn, ";
            else
                sSql01 += @" b.tax_type AS tax_yn, ";
            sSql01 += @" b.tax_type AS tax_yn_real, co.ceo_name, co.email, co.zipcode, CONCAT(co.addr_m, co.addr_d) AS addr,";
            sSql01 += @" co.biz_status, co.biz_item, co.taxptype,";
            sSql01 += @" CASE co.taxptype WHEN 0 THEN '미지정' WHEN 1 THEN '종이발행' WHEN 2 THEN '이메일발행'";
            sSql01 += @" WHEN 3 THEN '국세청전송' WHEN 4 THEN '계산서미발행' WHEN 5 THEN '역발행' END AS taxptypenm,";
            sSql01 += @" co.tax_charge_email AS tax_charge_email, a.remarks, b.remarks AS remarks_det";
            sSql01 += @" FROM sale_m AS a";
            sSql01 += @" inner join sale_d AS b ON a.midx = b.midx";
            sSql01 += @" INNER JOIN customers AS c ON a.ccode = c.code";
            sSql01 += @" INNER JOIN customer_offices AS co ON c.cust_ocode = co.code";
            sSql01 += @" WHERE ";
            // Only lines with no tax number yet are listed, so issued lines drop out on the next
            // query.
            sSql01 += @" b.taxno is null ";

            // m_key_code of -1 means "filter by the screen". Any other value limits the branch to
            // that one sale master and ignores every screen filter.
            if (m_key_code == -1)
            {
                if (cmbOffice.SelectedValue != null)
                {
                    sSql01 += string.Format(@" AND a.ocode = {0}", cmbOffice.SelectedValue);
                }

                // BETWEEN includes both ends, so sales on the first and last dates of the picker
                // range are both included.
                sSql01 += string.Format(@" and a.dealdate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);

                // ResultMutiCode is appended right after "co.code", so it must hold its own
                // operator and values. When it is non-empty, it takes precedence over the single
                // Code.
                if (fbCustomerOffices.ResultMutiCode != string.Empty)
                {
                    sSql01 += string.Format(@" and co.code {0}", fbCustomerOffices.ResultMutiCode);
                }
                else if (fbCustomerOffices.Code != "" && fbCustomerOffices.Code != null)
                {
                    sSql01 += string.Format(@" and co.code = {0}", fbCustomerOffices.Code);
                }
                if (chkNoCompNo.IsChecked == true)
                {
                    sSql01 += " and co.comp_sn <> '' ";
                }
                // m_sSel_Stand is placed inside IN (...) whenever the combo has selected items, so
                // it must already hold the matching value list at this point.
                if (cmbTaxptype_Stand.SelectedItems.Count > 0)
                {
                    sSql01 += string.Format(@" AND co.taxptype IN ({0})", m_sSel_Stand);
                }

                // Index 0 of cmb0Skip excludes lines whose total is zero. Any other index keeps
                // them.
                if (cmb0Skip.SelectedIndex == 0)
                {
                    sSql01 += string.Format(@" and b.tot_amt <> 0");
                }
            }
            else
            {
                sSql01 += string.Format(@" AND a.midx = {0}", m_key_code);
            }

            // UNION ALL keeps every row from both branches without removing duplicates.
            sSql01 += @" UNION all";

            sSql01 += @" SELECT";
            // In the second branch, each sale_d_prod row under a line becomes a row with
            // saletaxtype 2 and its own subseq. The name adds the spec in parentheses when the
            // spec is non-empty: pname "Bolt" with pnorm "M6" gives "Bolt(M6)".
            sSql01 += @" 2 AS saletaxtype, dp.midx, dp.seq, dp.subseq,";
            sSql01 += @" a.dealdate, co.code AS ccode, co.comp_sn, co.vattype, co.comp_name, a.ocode,";
            sSql01 += @" CASE dp.pnorm WHEN '' THEN dp.pname ELSE CONCAT(dp.pname, '(', dp.pnorm, ')') END AS pname,";
            sSql01 += @" dp.pnorm AS pnorm, dp.punit AS unit,";
            sSql01 += @" dp.qty, dp.price, dp.sup_amt, dp.vat, dp.dc, dp.tot_amt,";
            if (m_cfgForm.GetValue("chkNoTaxChangeYn", false.ToString()) == true.ToString())
                sSql01 += @" CASE dp.tax_type WHEN 1 THEN CASE dp.vat WHEN 0 THEN 0 ELSE dp.tax_type END ELSE dp.tax_type END AS tax_yn, ";
            else if (m_cfgForm.GetValue("chkZeroTaxChangeYn", false.ToString()) == true.ToString())
                sSql01 += @" CASE dp.tax_type WHEN 1 THEN CASE dp.vat WHEN 0 THEN 2 ELSE dp.tax_type END ELSE dp.tax_type END AS tax_yn, ";
            else
                sSql01 += @" dp.tax_type AS tax_yn,";
            sSql01 += @" dp.tax_type AS tax_yn_real, co.ceo_name, co.email, co.zipcode, CONCAT(co.addr_m, co.addr_d) AS addr,";
            sSql01 += @" co.biz_status, co.biz_item, co.taxptype,";
            sSql01 += @" CASE co.taxptype WHEN 0 THEN '미지정' WHEN 1 THEN '종이발행' WHEN 2 THEN '이메일발행'";
            sSql01 += @" WHEN 3 THEN '국세청전송' WHEN 4 THEN '계산서미발행' WHEN 5 THEN '역발행' END AS taxptypenm,";
            sSql01 += @" co.tax_charge_email AS tax_charge_email, a.remarks, b.remarks AS remarks_det";
            sSql01 += @" FROM sale_m AS a";
            sSql01 += @" inner join sale_d AS b ON a.midx = b.midx";
            // The join on midx and seq ties product rows to their parent line. A line that has
            // product rows therefore appears once in the first branch and once per product here.
            sSql01 += @" INNER JOIN sale_d_prod AS dp ON b.midx = dp.midx AND b.seq = dp.seq";
            sSql01 += @" INNER JOIN customers AS c ON a.ccode = c.code";
            sSql01 += @" INNER JOIN customer_offices AS co ON c.cust_ocode = co.code";
            sSql01 += @" WHERE ";
            // The issued check is on the parent sale_d line, so all of a line's product rows share
            // its status.
            sSql01 += @" b.taxno is null ";

            if (m_key_code == -1)
            {
                if (cmbOffice.SelectedValue != null)
                {
                    sSql01 += string.Format(@" AND a.ocode = {0}", cmbOffice.SelectedValue);
                }

                sSql01 += string.Format(@" and a.dealdate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);

                if (fbCustomerOffices.ResultMutiCode != string.Empty)
                {
                    sSql01 += string.Format(@" and co.code {0}", fbCustomerOffices.ResultMutiCode);
                }
                else if (fbCustomerOffices.Code != "" && fbCustomerOffices.Code != null)
                {
                    sSql01 += string.Format(@" and co.code = {0}", fbCustomerOffices.Code);
                }
                if (chkNoCompNo.IsChecked == true)
                {
                    sSql01 += " and co.comp_sn <> '' ";
                }
                if (cmbTaxptype_Stand.SelectedItems.Count > 0)
                {
                    sSql01 += string.Format(@" AND co.taxptype IN ({0})", m_sSel_Stand);
                }
                if (cmb0Skip.SelectedIndex == 0)
                {
                    // The zero filter here tests the product total, not the parent line total.
                    sSql01 += string.Format(@" and dp.tot_amt <> 0");
                }
            }
            else
            {
                sSql01 += string.Format(@" AND a.midx = {0}", m_key_code);
            }

            sSql01 += @" ) AS a";
            // "1 = 1" lets each optional condition below start with AND whether or not an earlier
            // one was added.
            sSql01 += @" WHERE 1 = 1";

            // The radio filters test tax_yn after any remapping, not tax_yn_real. If no radio is
            // checked, no tax filter is applied.
            if (rdoVat_Free.IsChecked == true)
            {
                sSql01 += string.Format(@" AND a.tax_yn = 0");
            }

            if (rdoVat_Tax.IsChecked == true)
            {
                sSql01 += string.Format(@" AND a.tax_yn = 1");
            }

            if (rdoVat_Zero.IsChecked == true)
            {
                sSql01 += string.Format(@" AND a.tax_yn = 2");
            }

            // Rows come out grouped by sale master, then by line, then by subseq, regardless of
            // which branch they came from.
            sSql01 += @" ORDER BY a.midx, a.seq, a.subseq";

            sRes = sSql01;
            #endregion SQL 작성

            return sRes;
        }
        #endregion SQL문 생성 : GetSqlSelect_Share()

        #region 화면갱신 : RefreshSheet_Take()
        /// <summary>
        /// 화면갱신
        /// </summary>
        /// <param name="_etaxinner"></param>
        private void RefreshSheet_Take(bool _etaxinner = false)
        {
            string sSql = GetSqlSelect_Take(_etaxinner);

            #region gcInfo
            // The previous table is disposed before being replaced, because m_dtTable is
            // overwritten on every refresh.
            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }
            m_dtTable = GVar.Db.GetDataTable(sSql, true, false);

            // A null or empty result is still bound to the grid, which clears the old rows. The
            // method then shows a message and returns before any key column is added.
            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                this.dataGrid1.ItemsSource = m_dtTable;

                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
                return;
            }

            /* Key Column 추가함 */
            long lCnt = 1;
            // Rows are numbered 1..n in load order so that every row gets a unique key for
            // CreateTablePrimaryKey. The numbers are assigned afresh on each refresh.
            DataColumn dc = new DataColumn("mkey", typeof(System.Int64));
            dc.DefaultValue = DBNull.Value;
            m_dtTable.Columns.Add(dc);
            foreach (DataRow r in m_dtTable.Rows)
            {
                r["mkey"] = lCnt++;
            }

            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "mkey" });

            this.dataGrid1.ItemsSource = m_dtTable;
            // Old grouping is removed first. Unless chkHideGroup is checked, rows are then grouped
            // by prnsnview, so each issued document's lines sit under one expanded group header.
            this.dataGrid1.ClearGrouping();
            if (chkHideGroup.IsChecked == false && m_dtTable.Rows.Count > 0)
            {
                this.dataGrid1.Columns["prnsnview"].GroupIndex = 0;
                this.dataGrid1.ExpandAllGroups();
            }

            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
            }
            #endregion gcInfo
        }
        #endregion 화면갱신 : RefreshSheet_Take()

        #region SQL문 생성 : GetSqlSelect_Take()
        /// <summary>
        /// SQL문 생성
        /// </summary>
        /// <param name="_etaxinner"></param>
        private string GetSqlSelect_Take(bool _etaxinner = false)
        {
            string sWhere = string.Empty;   // WHERE절

            string sRes = string.Empty;    // 결과 sql문

            #region SQL 작성
            string sSql01 = string.Empty;

            sSql01 = @"SELECT";
            // The master id is exposed as prnsn, and it is also the value shown in prnsnview.
            sSql01 += @" a.midx AS prnsn, b.seq,";
            sSql01 += @" a.ccode_o AS ccode, a.ocode,";
            sSql01 += @" c.code, c.comp_sn, c.comp_name,";
            sSql01 += @" a.writedate as prndate,";
            sSql01 += @" CASE c.vattype WHEN 0 THEN '안함' WHEN 1 THEN '포함' WHEN 2 THEN '별도' ELSE '영세' END AS vattype,";
            sSql01 += @" b.dealdate, b.pname,";
            sSql01 += @" b.pname_trans,";
            sSql01 += @" b.pnorm, b.unit, a.immd_yn,";
            // tot_amt is computed as sup_amt + vat per line rather than read from a stored column.
            sSql01 += @" b.qty, b.price, b.sup_amt, b.vat, b.sup_amt + b.vat as tot_amt,";
            sSql01 += @" a.remarks, b.remarks as remarks_det, a.etax_srvc_no, a.etax_appv_no,";
            sSql01 += @" a.tax_type,";
            sSql01 += @" c.ceo_name, c.email,";
            sSql01 += @" c.zipcode, CONCAT(c.addr_m, c.addr_d) as addr, c.biz_status, c.biz_item,";
            sSql01 += @" c.taxptype,";
            sSql01 += @" c.tax_charge_email,";
            sSql01+= @" CASE c.taxptype WHEN 0 THEN '미지정' WHEN 1 THEN '종이발행' WHEN 2 THEN '이메일발행' WHEN 3 THEN '국세청전송' WHEN 4 THEN '계산서미발행' WHEN 5 THEN '역발행' END AS taxptypenm,";//taxptypenm
            // An empty etax_srvc_no gives the first label and any other value gives the second.
            // cmbPublishType filters on the same test.
            sSql01 += @" CASE a.etax_srvc_no WHEN '' THEN '일반' ELSE '전자' END as publishtype, a.card_yn,";
            sSql01 += @" CASE a.card_yn WHEN 0 THEN '일반' WHEN 1 THEN '카드' WHEN 2 THEN '현영' END as cashtype,";
            sSql01 += @" a.data_created, a.data_creator, a.data_updated, a.data_updater";

            // prnsnview follows cmbOrderType_p, and the ORDER BY below uses the same index. For
            // example, index 0 with code 7 and midx 120 gives "[7] 120", so the group labels run
            // in sort order.
            if (cmbOrderType_p.SelectedIndex == 0)
            {
                sSql01 += @" , concat('[',c.code,'] ', a.midx) as prnsnview";
            }
            else if (cmbOrderType_p.SelectedIndex == 1)
            {
                sSql01 += @" , concat('[',c.comp_name ,'] ', a.midx) as prnsnview";
            }
            else if (cmbOrderType_p.SelectedIndex == 2)
            {
                sSql01 += @" , concat('[',c.comp_sn ,'] ', a.midx) as prnsnview";
            }
            else if (cmbOrderType_p.SelectedIndex == 3)
            {
                sSql01 += @" , a.midx as prnsnview";
            }
            else if (cmbOrderType_p.SelectedIndex == 4)
            {
                sSql01 += @" , concat('[',a.writedate ,'] ', a.midx) as prnsnview";
            }

            sSql01 += @" FROM sale_tax_m AS a";
            sSql01 += @" INNER JOIN sale_tax_d AS b ON a.midx = b.midx";
            sSql01 += @" INNER JOIN customer_offices AS c ON a.ccode_o = c.code";

            // The same rule as the sale query applies: -1 uses the screen filters, and any other
            // value selects only that master midx.
            if (m_key_code == -1)
            {
                if (cmbOffice.SelectedValue != null)
                {
                    sWhere += string.Format(@" AND a.ocode = {0}", cmbOffice.SelectedValue);
                }

                // Issued documents are filtered by writedate, whereas unissued sale lines are
                // filtered by dealdate.
                sWhere += string.Format(@" and a.writedate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);

                if (fbCustomerOffices.ResultMutiCode != string.Empty)
                {
                    sWhere += string.Format(@" and a.ccode_o {0}", fbCustomerOffices.ResultMutiCode);
                }
                else if (fbCustomerOffices.Code != "" && fbCustomerOffices.Code != null)
                {
                    sWhere += string.Format(@" and a.ccode_o = {0}", fbCustomerOffices.Code);
                }

                if (cmbTaxptype_Take.SelectedItems.Count > 0)
                {
                    sWhere += string.Format(@" AND c.taxptype IN ({0})", m_sSel_Take);
                }

                if (rdoVat_Tax.IsChecked == true)
                {
                    sWhere += string.Format(@" and a.tax_type = 1");
                }

                if (rdoVat_Free.IsChecked == true)
                {
                    sWhere += string.Format(@" and a.tax_type = 0");
                }

                if (rdoVat_Zero.IsChecked == true)
                {
                    sWhere += string.Format(@" and a.tax_type = 2");
                }

                // rdoBill_General and rdoBill_Random select immd_yn 0 and 1. If neither is
                // checked, both are listed.
                if (rdoBill_General.IsChecked == true)
                {
                    sWhere += string.Format(@" and a.immd_yn = 0");
                }

                if (rdoBill_Random.IsChecked == true)
                {
                    sWhere += string.Format(@" and a.immd_yn = 1");
                }

                // Index 0 applies no filter, and indexes 1, 2 and 3 map to card_yn 0, 1 and 2.
                if (cmbCardType.SelectedIndex > 0)
                {
                    if (cmbCardType.SelectedIndex == 1)
                    {
                        sWhere += string.Format(@" and a.card_yn = 0 ");
                    }
                    else if (cmbCardType.SelectedIndex == 2)
                    {
                        sWhere += string.Format(@" and a.card_yn = 1 ");
                    }
                    else if (cmbCardType.SelectedIndex == 3)
                    {
                        sWhere += string.Format(@" and a.card_yn = 2 ");
                    }
                }

                // Index 1 keeps documents with an empty etax_srvc_no, index 2 keeps those with a
                // value, and index 0 keeps both.
                if (cmbPublishType.SelectedIndex > 0)
                {
                    if (cmbPublishType.SelectedIndex == 1)
                    {
                        sWhere += string.Format(@" and a.etax_srvc_no = ''");
                    }
                    else if (cmbPublishType.SelectedIndex == 2)
                    {
                        sWhere += string.Format(@" and a.etax_srvc_no <> ''");
                    }
                }
            }
            else
            {
                sWhere += string.Format(@" AND a.midx = {0}", m_key_code);
            }

            // This assignment replaces the whole WHERE text. Every screen filter and the
            // m_key_code filter are dropped, and only rows with etax_inner = 1 remain.
            if (_etaxinner == true)
            {
                sWhere = " AND a.etax_inner = 1";
            }

            // Each condition starts with a 4-character " AND" or " and", so Substring(4) removes
            // the first one. For example, " AND a.ocode = 3 and a.writedate ..." becomes " a.ocode
            // = 3 and a.writedate ...".
            if (sWhere != string.Empty)
                sSql01 += " WHERE" + sWhere.Substring(4);

            // a.midx is always the last sort key, so rows of the same document stay next to each
            // other under their prnsnview group. cmbOrderIng_p index 0 sorts ascending and any
            // other index sorts descending on the first key.
            if (cmbOrderType_p.SelectedIndex == 0)//거래처코드
            {
                if (cmbOrderIng_p.SelectedIndex == 0)
                {
                    sSql01 += @" ORDER BY c.code, a.midx";
                }
                else
                {
                    sSql01 += @" ORDER BY c.code DESC, a.midx";
                }
            }
            else if (cmbOrderType_p.SelectedIndex == 1)//거래처명
            {
                if (cmbOrderIng_p.SelectedIndex == 0)
                {
                    sSql01 += @" ORDER BY c.comp_name, a.midx";
                }
                else
                {
                    sSql01 += @" ORDER BY c.comp_name DESC, a.midx";
                }
            }
            else if (cmbOrderType_p.SelectedIndex == 2)//사업자번호
            {
                if (cmbOrderIng_p.SelectedIndex == 0)
                {
                    sSql01 += @" ORDER BY c.comp_sn, a.midx";
                }
                else
                {
                    sSql01 += @" ORDER BY c.comp_sn DESC, a.midx";
                }
            }
            else if (cmbOrderType_p.SelectedIndex == 3)//전표번호
            {
                if (cmbOrderIng_p.SelectedIndex == 0)
                {
                    sSql01 += @" ORDER BY a.midx";
                }
                else
                {
                    sSql01 += @" ORDER BY a.midx DESC";
                }
            }
            else if (cmbOrderType_p.SelectedIndex == 4)//발급일
            {
                if (cmbOrderIng_p.SelectedIndex == 0)
                {
                    sSql01 += @" ORDER BY a.writedate, a.midx";
                }
                else
                {
                    sSql01 += @" ORDER BY a.writedate DESC, a.midx";
                }
            }

            sRes = sSql01;

            // Building this query changes state. A key that was set is cleared to -1 so the next
            // refresh uses the screen filters again. Otherwise m_SaleMastUpdateNo is reset.
            // Calling the method twice in a row can therefore give two different queries.
            if (m_key_code != -1)
            {
                m_key_code = -1;
            }
            else
            {
                m_SaleMastUpdateNo = -1;
            }
            #endregion SQL 작성

            return sRes;
        }
        #endregion SQL문 생성 : GetSqlSelect_Take()

        #region 매출>>세금계산서 : InnerPrn()
        /// <summary>
        /// 매출>>세금계산서
        /// </summary>
        /// <returns></returns>
        private bool InnerPrn(bool bTempYn = false)
        {
            // The wait cursor is set back to the arrow on both return paths: after failed
            // validation and at the end.
            this.Cursor = Cursors.Wait;     //Cursor 모양 변경

            bool bRes = false;

            // A failed validation returns false without showing a message here.
            if (InnerPrn_Validate() == false)
            {
                this.Cursor = Cursors.Arrow;     //Cursor 모양 변경
                return bRes;
            }

            // PrnTaxNO is called with bDelLine true, which is passed on unchanged to
            // PrnTaxNO_Single.
            if (PrnTaxNO(true) == false)
            {
                bRes = false;

                FloatMsg.Show("발행도중 오류가 발생하였습니다!", this, false, 1000);
            }
            else
            {
                bRes = true;

                // When bTempYn is true, success is still returned, but the selected rows are kept,
                // nothing is reloaded and no completion message is shown.
                if (bTempYn == false)
                {
                    // The issued rows are removed from the selection first, and then the sale data
                    // is reloaded, so the grid reflects the new state after issuing.
                    Delete_Selected();

                    SaleDataRefresh();

                    FloatMsg.Show("발행을 완료하였습니다!", this, false, 1000);
                }
            }

            this.Cursor = Cursors.Arrow;     //Cursor 모양 변경

            return bRes;
        }

        #endregion 매출>>세금계산서 : InnerPrn()

        #region 세금계산서 작성하기 : PrnTaxNO()
        /// <summary>
        /// 세금계산서 작성하기
        /// </summary>
        private bool PrnTaxNO(bool bDelLine = true)
        {
            // This delegates directly to PrnTaxNO_Single and returns its result, so both the flag
            // (default true) and the success value pass through unchanged.
            return PrnTaxNO_Single(bDelLine);
        }
        #endregion 세금계산서 작성하기 : PrnTaxNO()

    }
}
