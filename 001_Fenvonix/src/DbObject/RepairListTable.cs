/******************************************************************************
* @file    PRT_RepairListTable.cs
* @brief   정비내역 관련 SQL 처리
******************************************************************************/

using System;
using System.Linq;

using System.Data;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Static helpers that return a customer's balance, either as stored or recomputed. BUY reads
    /// the payable column cur_arrear and every other mode reads the receivable column cur_recvbl. A
    /// recomputed balance is the opening balance of the last carry-forward month plus later deal
    /// totals, minus payments. LastValue falls back to RealBaln, and OfficeRealBaln adds the
    /// recomputed figure over every customer of one office.
    /// </summary>
    internal class RepairListTable
    {
        /// <summary>
        /// 미수금, 미지급금 잔액 가져오기
        /// </summary>
        /// <param name="_iCust"></param>
        /// <param name="_biz_mode"></param>
        /// <returns></returns>
        public static double LastValue(int _iCust, BizMode _biz_mode, int _iOcode = -1)
        {
            String s = String.Empty;

            double curbal = 0;
            DataTable dtCust = null;

            //과거 현재잔액(최초 이월 시 )을 가져와서 기초잔액으로 입력.
            //보정만큼 변경하여 재입력
            s = "";
            s += "SELECT";
            // BUY reads cur_arrear and every other mode reads cur_recvbl. Both are aliased
            // cur_baln, so the reads below use a single column name.
            if (_biz_mode == BizMode.BUY)
                s += " a.cur_arrear as cur_baln";
            else
                s += " a.cur_recvbl as cur_baln";


            // The per-office balance table is used only when the office add-on is on and an office
            // code is passed. The default -1 means no office, so the customer-wide balance in
            // customers is read instead.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _iOcode != -1)
            {
                s += " FROM office_x_customer_current_balance AS a";
                s += " WHERE";
                s += " a.ccode = " + _iCust.ToString();
                s += " AND a.ocode = " + _iOcode.ToString();
            }
            else
            {
                s += " FROM customers AS a";
                s += " WHERE";
                s += " a.code = " + _iCust.ToString();
            }



            // A null table is handled like a missing row: both fall through to RealBaln, which
            // rebuilds the balance from the opening balance and the transactions.
            dtCust = GVar.Db.GetDataTable(s, true, false);
            if (dtCust != null)
            {
                if (dtCust.Rows.Count == 0)
                {
                    curbal = RepairListTable.RealBaln(_iCust, _biz_mode, "", _iOcode);
                }
                else
                {
                    // With OptRealBalanceYn on, the returned figure always comes from RealBaln,
                    // even when a stored row exists.
                    if (GVar.ConfigDB.OptRealBalanceYn)
                    {
                        double dCur = double.Parse(dtCust.Rows[0]["cur_baln"].ToString());
                        curbal = RepairListTable.RealBaln(_iCust, _biz_mode, "", _iOcode);
                    }
                    else
                    {
                        // The stored value goes through ToString and double.Parse, so a DBNull
                        // cur_baln becomes an empty string and double.Parse throws
                        // FormatException.
                        curbal = double.Parse(dtCust.Rows[0]["cur_baln"].ToString());
                    }
                }
            }
            else
            {
                curbal = RepairListTable.RealBaln(_iCust, _biz_mode, "", _iOcode);
            }

            return curbal;
        }

        /// <summary>
        /// 미수금, 미지급금 잔액을 이월일자 기준으로 재산출
        /// </summary>
        /// <param name="_iCust"></param>
        /// <param name="_biz_mode"></param>
        /// <param name="_BefDate"></param>
        /// <returns></returns>
        public static double RealBaln(int _iCust, BizMode _biz_mode, string _BefDate = "", int _iOcode = -1)
        {
            double curBalanc = 0;  //현재잔액            
            String beginYmd, lastBeginMon;          //기초이월년월, 기초이월년월YYYY-MM-dd                
            String buymName = String.Empty;
            String buydName = String.Empty;
            String paytName = String.Empty;
            String baleName = String.Empty;
            String balName = String.Empty;

            String s = string.Empty;

            // The result is compared with the "0000-00" sentinel. Any other value is treated as a
            // yyyy-MM month, and beginYmd becomes its first day, yyyy-MM-01.
            lastBeginMon = Options.GetLastBeginMonth(GVar.Db, DateTime.MinValue);
            if (lastBeginMon != "0000-00") beginYmd = lastBeginMon + "-01";
            else beginYmd = "0000-00-00";

            // As in LastValue, BUY selects buy_m/buy_d, payment and the arrear columns. Any other
            // mode selects the sale tables, receive and the receivable columns. These names are
            // spliced into the SQL as table and column identifiers.
            if (_biz_mode == BizMode.BUY)
            {
                buymName = "buy_m";
                buydName = "buy_d";
                paytName = "payment";
                baleName = "begin_arrear";
                balName = "cur_arrear";
            }
            else
            {
                buymName = "sale_m";
                buydName = "sale_d";
                paytName = "receive";
                baleName = "begin_recvbl";
                balName = "cur_recvbl";
            }

            // Loads this customer's opening balance for the last carry-forward month. Because of
            // the inner join, a customer with no begin-balance row for that month yields no row,
            // and the method returns 0.
            s = "SELECT  c.code, c.code1, c.comp_name, b." + baleName + ", c." + balName;
            s += " FROM customers AS c";

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _iOcode != -1)
            {
                // The month is written without its hyphen and unquoted, so "yyyy-MM" is compared
                // with yyyymm as the number yyyyMM.
                s += string.Format(" INNER JOIN office_x_customer_begin_balance AS b ON (c.code = b.ccode AND b.ocode = {0} AND b.yyyymm = {1})", _iOcode, lastBeginMon.Replace("-", ""));
            }
            else
            {
                s += " INNER JOIN customer_begin_balance AS b ON (c.code = b.ccode AND b.yyyymm = " + lastBeginMon.Replace("-", "") + ")";
            }

            // Only customers whose biztype is COMMON or the requested mode qualify; a sale-only
            // customer asked for BUY returns 0.
            s += " WHERE (c.biztype = " + ((int)BizMode.COMMON).ToString() + " OR c.biztype = " + ((int)_biz_mode).ToString() + ")";
            s += " AND c.code = " + _iCust.ToString();
            s += " ORDER BY c.code";

            DataTable dtCust = GVar.Db.GetDataTable(s, true, false);

            // Returns 0 before any transaction query when the customer query fails or finds
            // nothing.
            if (dtCust == null || dtCust.Rows.Count == 0)
            {
                return 0;
            }

            // First branch: the sum of detail tot_amt over this customer's deals, skipping zero
            // lines. It is grouped by ccode, so it yields at most one row.
            s = "SELECT m.ccode, SUM(d.tot_amt) AS sumval FROM " + buymName + " AS m";
            s += " INNER JOIN " + buydName + " AS d ON (m.midx = d.midx)";
            s += " WHERE d.tot_amt <> 0";

            // Without _BefDate, deals count from the first day of the carry-forward month
            // inclusive, or from the start when there is no such month. With _BefDate, only deals
            // strictly after that date count, and quotes in it are doubled by EscapeSqlText.
            if (_BefDate == "")
            {
                if (lastBeginMon != "0000-00")
                {
                    // beginYmd is a string, so the yyyy-MM-dd format specifier has no effect and
                    // the text is inserted as built.
                    s += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", beginYmd);
                }
            }
            else
            {
                s += string.Format(" AND m.dealdate > '{0:yyyy-MM-dd}'", EscapeSqlText(_BefDate));
            }

            s += " AND m.ccode = " + _iCust.ToString();

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _iOcode != -1)
            {
                s += string.Format(" AND m.ocode = {0}", _iOcode);
            }


            s += " GROUP BY m.ccode";

            //매출 매입의 경우 상품 매출, 매입건까지 포함함.
            if (_biz_mode == BizMode.SALE)
            {
                // Sale mode only: a second branch adds the tot_amt of sale_d_prod rows matched to
                // each sale line on midx and seq, using the same date and office filters. Parts
                // billed under a line therefore raise the receivable as well.
                s += " UNION ALL";

                s += " SELECT m.ccode, SUM(dp.tot_amt) AS sumval FROM " + buymName + " AS m";
                s += " INNER JOIN " + buydName + " AS d ON (m.midx = d.midx)";
                s += " INNER JOIN sale_d_prod AS dp ON (d.midx = dp.midx AND d.seq = dp.seq)";
                s += " WHERE dp.tot_amt <> 0";

                if (_BefDate == "")
                {
                    if (lastBeginMon != "0000-00")
                    {
                        s += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", beginYmd);
                    }
                }
                else
                {
                    s += string.Format(" AND m.dealdate > '{0:yyyy-MM-dd}'", EscapeSqlText(_BefDate));
                }

                s += " AND m.ccode = " + _iCust.ToString();

                if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _iOcode != -1)
                {
                    s += string.Format(" AND m.ocode = {0}", _iOcode);
                }


                s += " GROUP BY m.ccode";
            }

            s += " UNION ALL";
            // Payment branch: amount + dc + usepoint is negated so that it lowers the balance. For
            // example, amount 300, dc 20 and usepoint 0 give -320.
            s += " SELECT ccode, SUM(amount + dc + usepoint) * -1 AS sumval FROM " + paytName;
            s += " WHERE amount + dc + usepoint <> 0";

            if (_BefDate == "")
            {
                if (lastBeginMon != "0000-00")
                {
                    s += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", beginYmd);
                }
            }
            else
            {
                s += string.Format(" AND dealdate > '{0:yyyy-MM-dd}'", EscapeSqlText(_BefDate));
            }

            s += " AND ccode = " + _iCust.ToString();

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && _iOcode != -1)
            {
                s += string.Format(" AND ocode = {0}", _iOcode);
            }


            s += " GROUP BY ccode";


            // dtAmt holds up to three rows for this ccode: deals, sale parts and payments. UNION
            // ALL keeps them as separate rows even when their values are equal.
            DataTable dtAmt = GVar.Db.GetDataTable(s, true, false);


            decimal base_val;

            foreach (DataRow row in dtCust.Rows)
            {
                // Without _BefDate the sum starts from the opening balance; with _BefDate it
                // starts at 0, so the result is only the net movement after that date. For
                // example, opening 1000, deals 500 and payments -320 give 1180 without a date, or
                // 180 from movements after the date.
                if (_BefDate == "")
                {
                    // Each value is rounded to 5 decimals as a double and then added as a decimal,
                    // so the pieces are summed without further binary rounding.
                    base_val = Convert.ToDecimal(Math.Round(Convert.ToDouble(row[baleName].ToString()), 5));
                }
                else
                {
                    base_val = Convert.ToDecimal(0);
                }

                if (dtAmt.Rows.Count > 0)
                {
                    foreach (DataRow rowDet in dtAmt.Select(" ccode = " + row["code"].ToString()))
                    {
                        decimal sum_val = Convert.ToDecimal(Math.Round(Convert.ToDouble(rowDet["sumval"].ToString()), 5));
                        base_val += sum_val;
                    }
                }

                // The value is assigned, not added, so the method returns the figure for the last
                // dtCust row.
                curBalanc = Convert.ToDouble(base_val);
            }

            return curBalanc;
        }

        /// <summary>
        /// Office-wide form of RealBaln. Opening balances come from customer_begin_balance for
        /// every customer whose ocode is this office. Deals and payments are filtered by their own
        /// ocode, and each customer's figure is added into one total. Unlike RealBaln, there is no
        /// sale_d_prod branch and the per-office begin-balance table is not read.
        /// </summary>
        public static double OfficeRealBaln(int _iOffice, BizMode _biz_mode, string _BefDate = "")
        {
            double curBalanc = 0; //현재잔액            
            string beginYmd, lastBeginMon; //기초이월년월, 기초이월년월YYYY-MM-dd                
            string buymName = String.Empty;
            string buydName = String.Empty;
            string paytName = String.Empty;
            string baleName = String.Empty;
            string balName = String.Empty;

            string s = string.Empty;

            lastBeginMon = Options.GetLastBeginMonth(GVar.Db, DateTime.MinValue);
            if (lastBeginMon != "0000-00") beginYmd = lastBeginMon + "-01";
            else beginYmd = "0000-00-00";

            if (_biz_mode == BizMode.BUY)
            {
                buymName = "buy_m";
                buydName = "buy_d";
                paytName = "payment";
                baleName = "begin_arrear";
                balName = "cur_arrear";
            }
            else
            {
                buymName = "sale_m";
                buydName = "sale_d";
                paytName = "receive";
                baleName = "begin_recvbl";
                balName = "cur_recvbl";
            }

            s = "SELECT  c.code, c.code1, c.comp_name, b." + baleName + ", c." + balName;
            s += " FROM customers AS c";
            s += " INNER JOIN customer_begin_balance AS b ON (c.code = b.ccode AND b.yyyymm = " + lastBeginMon.Replace("-", "") + ")";
            s += " WHERE (c.biztype = " + ((int)BizMode.COMMON).ToString() + " OR c.biztype = " + ((int)_biz_mode).ToString() + ")";
            s += " AND c.ocode = " + _iOffice.ToString();
            s += " ORDER BY c.code";

            DataTable dtCust = GVar.Db.GetDataTable(s, true, false);

            // An office with no qualifying customer for the carry-forward month returns 0.
            if (dtCust.Rows.Count == 0)
            {
                return 0;
            }

            s = "SELECT m.ccode, SUM(d.tot_amt) AS sumval FROM " + buymName + " AS m";
            s += " INNER JOIN " + buydName + " AS d ON (m.midx = d.midx)";
            s += " WHERE d.tot_amt <> 0";

            if (_BefDate == "")
            {
                if (lastBeginMon != "0000-00")
                {
                    s += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", beginYmd);
                }
            }
            else
            {
                s += string.Format(" AND m.dealdate > '{0:yyyy-MM-dd}'", EscapeSqlText(_BefDate));
            }

            // Deals are filtered by the deal's office and grouped per customer, so each dtCust row
            // can pick out its own sums below.
            s += " AND m.ocode = " + _iOffice.ToString();
            s += " GROUP BY m.ccode";

            s += " UNION ALL";
            s += " SELECT ccode, SUM(amount + dc + usepoint) * -1 AS sumval FROM " + paytName;
            s += " WHERE amount + dc + usepoint <> 0";

            if (_BefDate == "")
            {
                if (lastBeginMon != "0000-00")
                {
                    s += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", beginYmd);
                }
            }
            else
            {
                s += string.Format(" AND dealdate > '{0:yyyy-MM-dd}'", EscapeSqlText(_BefDate));
            }

            s += " AND ocode = " + _iOffice.ToString();
            s += " GROUP BY ccode";


            DataTable dtAmt = GVar.Db.GetDataTable(s, true, false);


            decimal base_val;

            foreach (DataRow row in dtCust.Rows)
            {
                if (_BefDate == "")
                {
                    base_val = Convert.ToDecimal(Math.Round(Convert.ToDouble(row[baleName].ToString()), 5));
                }
                else
                {
                    base_val = Convert.ToDecimal(0);
                }

                if (dtAmt.Rows.Count > 0)
                {
                    // Here the filter matters, because dtAmt holds rows for every customer with
                    // activity in the office. Customers without a begin-balance row are not in
                    // dtCust, so their activity is never added.
                    foreach (DataRow rowDet in dtAmt.Select(" ccode = " + row["code"].ToString()))
                    {
                        decimal sum_val = Convert.ToDecimal(Math.Round(Convert.ToDouble(rowDet["sumval"].ToString()), 5));
                        base_val += sum_val;
                    }
                }

                // Accumulated across customers; for example, two customers at 1180 and -50 give
                // 1130.
                curBalanc += Convert.ToDouble(base_val);
            }

            return curBalanc;
        }

        /// <summary>
        /// Doubles single quotes so that a date text can sit inside a quoted SQL literal; null is
        /// returned as null.
        /// </summary>
        private static string EscapeSqlText(string _value)
        {
            return _value == null ? null : _value.Replace("'", "''");
        }
    }
}
