/*
 * Rebuilds the yyyymm 0 rows of stock_begin for the product codes in m_sPcode, one office at a
 * time, on a worker thread that sets a ManualResetEvent when it finishes. Calculate opens a MySQL
 * connection that belongs to this instance and calls Calculate_Mast for every office.
 * Calculate_Mast loads each incoming quantity and each summed outgoing quantity, then consumes the
 * incoming rows first-in-first-out. Calculate_Det zeroes the office's yyyymm 0 rows and writes
 * what is left as a quantity-weighted average price. Any shortfall is written as a negative
 * quantity.
 */
using DevExpress.XtraPrinting;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Management;
using System.Threading;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// One instance holds one job's inputs; read m_bSuccYn only after the done event has been set.
    /// </summary>
    public class ModJegoAddCalcMutilThread
    {
        /// <summary>
        /// Stays false until ThreadPoolCallback assigns it; it is false when DB_Open fails or
        /// anything throws.
        /// </summary>
        private bool _bSuccYn;
        public bool m_bSuccYn { get { return _bSuccYn; } }
        /// <summary>
        /// Each instance creates its own connection object, so instances running in parallel do not
        /// share a connection.
        /// </summary>
        private ZalneVia.DB.Database m_db = new ZalneVia.DB.DbMySQL();

        /// <summary>
        /// Pasted verbatim into every SQL in (...) list, so it must be a comma-separated list of
        /// numeric product codes; an empty string produces an in () clause that MySQL rejects.
        /// </summary>
        private string m_sPcode;
        private DateTime m_dtBaseDate;
        /// <summary>
        /// Expected as yyyy-MM, or as "0000-00" for no prior month; Calculate_Mast turns it into
        /// the yyyymm value and the range start.
        /// </summary>
        private string m_sLastMon;
        private ManualResetEvent _doneEvent;

        /// <summary>
        /// Only stores the inputs; no database work happens until ThreadPoolCallback or Calculate
        /// runs.
        /// </summary>
        public ModJegoAddCalcMutilThread(string _sPcode, DateTime _dtBaseDate, string _sLastMon, ManualResetEvent doneEvent)
        {
            this.m_sPcode = _sPcode;
            this.m_dtBaseDate = _dtBaseDate;
            this.m_sLastMon = _sLastMon;
            this._doneEvent = doneEvent;
        }

        // Wrapper method for use with thread pool.
        public void ThreadPoolCallback(Object threadContext)
        {
            // threadContext must be a boxed int; the cast runs before the try block, so an
            // exception from it is not caught here.
            int threadIndex = (int)threadContext;

            try
            {
                // If Calculate throws, its own DB_Close call is skipped and the catch below
                // records false.
                this._bSuccYn = this.Calculate();
            }
            catch (Exception)
            {
                this._bSuccYn = false;
            }
            finally
            {
                // Set is always reached, so a waiter is released even when Calculate throws.
                _doneEvent.Set();
            }
        }

        public bool Calculate()
        {
            // If the connection cannot be opened, this returns false before any office is touched.
            if (!this.DB_Open()) { return false; }

            string sSql = string.Empty;
            sSql = "select code from offices";
            // Every row of offices is processed; each code must parse as an int, or int.Parse
            // throws and the remaining offices are skipped.
            DataTable dtTemp = m_db.GetDataTable(sSql, true, false);
            foreach (DataRow oRow in dtTemp.Rows)
            {
                this.Calculate_Mast(int.Parse(oRow["code"].ToString()));
            }

            // Calculate_Mast reports no per-office result, so reaching here always returns true.
            this.DB_Close();
            return true;
        }

        private bool DB_Open()
        {
            // An empty setting falls back to a built-in encrypted value; either way the value is
            // decrypted with GVar.CRYPT_KEY before use.
            string sPwd = Fenvonix.Properties.Settings.Default.DB_PASSWD;
            if (sPwd == string.Empty) { sPwd = "<ENCRYPTED_DB_PASSWORD>"; }
            sPwd = ZalneVia.Crypto.DecryptAES128(sPwd, GVar.CRYPT_KEY);
            // The login is the registered ID with "_cal" appended; default command timeout=0
            // removes the command timeout for the long queries below, and allow user variables
            // lets SQL use @variables.
            if (!m_db.OpenDB(GVar.License.RegisterDbIp, GVar.License.RegisterDbName, GVar.License.RegisterID + "_cal", sPwd, ";allow user variables=true;CharSet=utf8;default command timeout=0;")) { return false; }

            return true;
        }

        private void DB_Close()
        {
            // Close errors are swallowed, so a failed close cannot turn a finished calculation
            // into a false result in ThreadPoolCallback.
            try { m_db.CloseDB(true); } catch (Exception) { }
        }

        private void Calculate_Mast(int _iOcode)
        {
            int iOcode = _iOcode;
            // sDatefrom starts as the base date, and sDateTo is GMod.AddDay applied to the base
            // date with -1; the BETWEEN filters below use sDateTo as the inclusive upper bound.
            string sDatefrom = m_dtBaseDate.ToString("yyyy-MM-dd");
            string sDateTo = GMod.AddDay(m_dtBaseDate, -1, "yyyy-MM-dd");

            DataTable dtBefore = null;
            DataTable dtIn = null;
            DataTable dtOutTemp = null;
            DataTable dtAddTemp = null;

            string sLastMon = string.Empty; ;

            sLastMon = string.Empty;
            // A value of form yyyy-MM becomes yyyyMM to match stock_begin.yyyymm, and the range
            // then starts on the first day of that month instead of the base date; "0000-00" reads
            // the yyyymm 0 rows and starts the range at 0000-00-00.
            if (m_sLastMon != "0000-00")
            {
                sLastMon = m_sLastMon.Replace("-", "");
                sDatefrom = m_sLastMon + "-01";
            }
            else { sLastMon = "0"; sDatefrom = "0000-00-00"; }


            dtIn = this.GetInDataTable(iOcode, sDatefrom, sDateTo, sLastMon);
            // Only the schema is copied, so the shortfall rows added below have the same columns
            // as the incoming rows that Calculate_Det reads.
            dtAddTemp = dtIn.Clone();
            // One row per product, storage code and source part, with sumqnt holding a positive
            // outgoing quantity.
            dtBefore = this.GetOutBeforeDataTable(iOcode, sDatefrom, sDateTo, sLastMon);

            //계산
            DataRow oRow;
            DataRow oRowIn;
            DataRow oAddRow;
            double dBeforeQty = 0;
            string sFilter = string.Empty;

            // A null dtBefore, which follows a query error, skips consumption, and Calculate_Det
            // then writes the incoming rows unconsumed.
            if (dtBefore != null)
            {
                for (int i = 0; i < dtBefore.Rows.Count; i++)
                {
                    oRow = dtBefore.Rows[i];

                    // sumqnt must come back as a double column, or this cast throws.
                    dBeforeQty = (double)oRow["sumqnt"];
                    #region 입고 순서대로 출고 수량을 차감한다.
                    sFilter = string.Empty;
                    sFilter = "pcode = " + oRow["pcode"].ToString();
                    sFilter += " and scode = " + oRow["scode"].ToString();
                    sFilter += " and qty > 0";

                    // The sort matches GetInDataTable's oldest-first order; qty > 0 skips rows
                    // already emptied by earlier outgoing rows of the same key, because dtIn is
                    // changed in place across the iterations of i.
                    DataRow[] targetRow = dtIn.Select(sFilter, "pcode, scode, dealdate, part, midx, seq");
                    if (targetRow.Length > 0)
                    {
                        double iSubQty = 0;
                        for (int j = 0; j < targetRow.Length; j++)
                        {
                            iSubQty = (double)targetRow[j]["qty"];

                            // Takes the smaller of the row's quantity and the quantity still owed.
                            // Example: owing 7 against incoming rows of 5 then 4 turns the first
                            // row to 0 and leaves 2 owed, then turns the second row to 2 and
                            // leaves 0 owed, so the loop stops.
                            if (dBeforeQty <= iSubQty) { iSubQty = dBeforeQty; }

                            targetRow[j]["qty"] = (double)targetRow[j]["qty"] - iSubQty;
                            dtIn.AcceptChanges();
                            dBeforeQty = dBeforeQty - iSubQty;
                            if (dBeforeQty == 0) { break; }
                        }//for(j...)
                    }//if(targetRow.Length > 0)
                    #endregion

                    // Any quantity still owed after all matching incoming rows are empty becomes a
                    // shortfall row. Example: owing 10 against rows of 5 and 4 leaves 1 owed,
                    // which is added as qty -1 at price 0.
                    if (dBeforeQty > 0)
                    {
                        //음수 출고 수량을 추가해준다.
                        oAddRow = dtAddTemp.NewRow();
                        // Calculate_Det reads only pcode, scode, qty and price from these rows;
                        // the other columns get fixed values.
                        oAddRow["part"] = 0;
                        oAddRow["pcode"] = oRow["pcode"].ToString();
                        oAddRow["scode"] = oRow["scode"].ToString();
                        oAddRow["qty"] = (dBeforeQty) * -1;
                        oAddRow["price"] = 0;
                        oAddRow["dealdate"] = DBNull.Value;
                        oAddRow["midx"] = 0;
                        oAddRow["seq"] = 0;
                        dtAddTemp.Rows.Add(oAddRow);
                    }
                }//for(i...)
            }//if (dtBefore != null)

            // This call also happens when both tables are empty; Calculate_Det then writes
            // nothing, not even the reset.
            this.Calculate_Det(dtIn, dtAddTemp, iOcode);
        }

        /// <summary>
        /// Writes one office's result into the yyyymm 0 rows of stock_begin. It first zeroes those
        /// rows for m_sPcode, then applies the remaining incoming rows, then the shortfall rows.
        /// For each row, SearchSockBegin_Pre decides between an insert and an update.
        /// </summary>
        private void Calculate_Det(DataTable _dtTable, DataTable _dtAddTemp, int _iOcode)
        {
            string sSql = string.Empty;
            string sFilter = string.Empty;

            int i = 0;
            double dBeforeUnitPrice = 0;//이전 단가
            double dBeforeQty = 0; //이전 잔량
            double dcUnitPrice = 0; //현재 단가
            double dcQty = 0; //현재 수량
            double dNQty = 0; //신규 수량
            double dConveredUnitPrice = 0; //변환된 단가

            //뼈대
            if (_dtTable.Rows.Count > 0 || _dtAddTemp.Rows.Count > 0)
            {
                // After zeroing, a key that gets no input ends at qty 0 and price 0. The first
                // merge into a reset row yields exactly that row's incoming quantity and price,
                // because the stored side contributes 0.
                sSql = "UPDATE stock_begin SET ";
                sSql += " qty = 0";
                sSql += " , price = 0";
                sSql += " WHERE ";
                sSql += " yyyymm = 0";
                sSql = sSql + " and ocode = " + _iOcode.ToString();
                sSql = sSql + " and pcode in (" + m_sPcode + ")";
                m_db.ExecuteNonQuery(sSql);

                #region 원장 (stock_move)을 기준으로 돌려주자
                if (_dtTable.Rows.Count > 0)
                {

                    sFilter = string.Empty;
                    sFilter = "qty <> 0";

                    // Rows fully consumed by the first-in-first-out step (qty 0) are dropped;
                    // negative quantities, such as negative part 2 rows, still pass.
                    DataRow[] targetTable = _dtTable.Select(sFilter);
                    if (targetTable.Length > 0)
                    {
                        for (i = 0; i < targetTable.Length; i++)
                        {
                            //초기화
                            dBeforeUnitPrice = 0;//이전 단가
                            dBeforeQty = 0; //이전 잔량
                            dcUnitPrice = 0; //현재 단가
                            dcQty = 0; //현재 수량
                            dNQty = 0; //신규 수량
                            dConveredUnitPrice = 0; //변환된 단가

                            System.Data.DataRow row = targetTable[i];


                            // -1 means that no single yyyymm 0 row matched, and the ref outputs
                            // are then 0.
                            if (this.SearchSockBegin_Pre(row, _iOcode, ref dBeforeUnitPrice, ref dBeforeQty) == -1)
                            {
                                //기초재고에 없으므로 insert 한다.
                                sSql = "";
                                sSql = "INSERT INTO stock_begin (yyyymm, pcode, ocode, scode";
                                sSql += " , qty, price";
                                sSql += " , data_created, data_creator,data_updater) VALUES (";
                                sSql += "  0";
                                sSql = sSql + ", " + int.Parse(row["pcode"].ToString()).ToString();
                                sSql = sSql + ", " + _iOcode.ToString();
                                sSql = sSql + ", " + int.Parse(row["scode"].ToString()).ToString();
                                // Numbers are formatted with double.ToString(), which uses the
                                // current culture's number format.
                                sSql = sSql + ", " + double.Parse(row["qty"].ToString()).ToString();
                                // A negative price is stored as 0.
                                if (double.Parse(row["price"].ToString()) < 0)
                                {
                                    sSql += ", 0";
                                }
                                else
                                {
                                    sSql = sSql + ", " + double.Parse(row["price"].ToString()).ToString();
                                }
                                sSql += ", NOW()";
                                sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                                sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                                sSql += " )";
                                m_db.ExecuteNonQuery(sSql);
                            }
                            else
                            {
                                dcUnitPrice = GMod.ConvertToDouble(row["price"].ToString());
                                dcQty = GMod.ConvertToDouble(row["qty"].ToString());
                                // The new quantity adds the stored and incoming quantities. The
                                // price is the average weighted by absolute quantities, rounded to
                                // GVar.ConfigDB.OptPriceDecNum places. Example: stored 2 at 100
                                // plus incoming 3 at 200 gives 5 at (200 + 600) / 5 = 160.
                                dNQty = dBeforeQty + dcQty;

                                // A zero total gets price 0, which also avoids dividing by zero.
                                if (dNQty == 0)
                                {
                                    dConveredUnitPrice = 0;
                                }
                                else
                                {
                                    // A negative incoming price counts as 0 in the average, in
                                    // line with the insert branch.
                                    if (dcUnitPrice < 0) { dcUnitPrice = 0; }
                                    dConveredUnitPrice = Math.Round((dBeforeUnitPrice * Math.Abs(dBeforeQty) + dcUnitPrice * Math.Abs(dcQty)) / Math.Abs(dNQty), GVar.ConfigDB.OptPriceDecNum);
                                }

                                sSql = "UPDATE stock_begin SET ";
                                sSql = sSql + " qty = " + dNQty.ToString();
                                sSql = sSql + " , price = " + dConveredUnitPrice.ToString();
                                sSql = sSql + " , data_updater = " + GVar.LoginUser.UserCode.ToString();
                                sSql += " WHERE ";
                                sSql += " yyyymm = 0";
                                sSql = sSql + " and pcode = " + int.Parse(row["pcode"].ToString()).ToString();
                                sSql = sSql + " and ocode = " + _iOcode.ToString();
                                sSql = sSql + " and scode = " + int.Parse(row["scode"].ToString()).ToString();
                                m_db.ExecuteNonQuery(sSql);

                            }

                        }//for(i...
                    }//if(targetTable.Length > 0)
                }//if(_dtTable.Rows.Count > 0)
                #endregion

                #region 기초재고가 음수 일경우 평균단가로 변경
                // Shortfall rows always carry a negative quantity and price 0 from Calculate_Mast.
                if (_dtAddTemp.Rows.Count > 0)
                {
                    sFilter = string.Empty;
                    sFilter = "qty <> 0";

                    DataRow[] targetTable = _dtAddTemp.Select(sFilter);
                    if (targetTable.Length > 0)
                    {
                        for (i = 0; i < targetTable.Length; i++)
                        {
                            //초기화
                            dBeforeUnitPrice = 0;//이전 단가
                            dBeforeQty = 0; //이전 잔량
                            dcUnitPrice = 0; //현재 단가
                            dcQty = 0; //현재 수량
                            dNQty = 0; //신규 수량
                            dConveredUnitPrice = 0; //변환된 단가

                            System.Data.DataRow row = targetTable[i];

                            if (this.SearchSockBegin_Pre(row, _iOcode, ref dBeforeUnitPrice, ref dBeforeQty) == -1)
                            {
                                //기초재고에 없으므로 insert 한다.
                                sSql = "";
                                sSql = "INSERT INTO stock_begin (yyyymm, pcode, ocode, scode";
                                sSql += " , qty, price";
                                sSql += " , data_created, data_creator,data_updater) VALUES (";
                                sSql += "  0";
                                sSql = sSql + ", " + int.Parse(row["pcode"].ToString()).ToString();
                                sSql = sSql + ", " + _iOcode.ToString();
                                sSql = sSql + ", " + int.Parse(row["scode"].ToString()).ToString();
                                sSql = sSql + ", " + double.Parse(row["qty"].ToString()).ToString();
                                if (double.Parse(row["price"].ToString()) < 0)
                                {
                                    sSql += ", 0";
                                }
                                else
                                {
                                    sSql = sSql + ", " + double.Parse(row["price"].ToString()).ToString();
                                }
                                sSql += ", NOW()";
                                sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                                sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                                sSql += " )";
                                m_db.ExecuteNonQuery(sSql);
                            }
                            else
                            {
                                // The incoming price is not clamped here; shortfall rows are built
                                // with price 0. Example: stored 2 at 100 plus a shortfall of -1
                                // gives qty 1 at (100 × 2 + 0) / 1 = 200, while a reset row at 0
                                // and 0 gives qty -1 at price 0.
                                dcQty = GMod.ConvertToDouble(row["qty"].ToString());
                                dcUnitPrice = GMod.ConvertToDouble(row["price"].ToString());

                                dNQty = dBeforeQty + dcQty;

                                if (dNQty == 0)
                                {
                                    dConveredUnitPrice = 0;
                                }
                                else
                                {
                                    dConveredUnitPrice = Math.Round((dBeforeUnitPrice * Math.Abs(dBeforeQty) + dcUnitPrice * Math.Abs(dcQty)) / Math.Abs(dNQty), GVar.ConfigDB.OptPriceDecNum);
                                }


                                sSql = "UPDATE stock_begin SET ";
                                sSql = sSql + " qty = " + dNQty.ToString();
                                sSql = sSql + " , price = " + dConveredUnitPrice.ToString();
                                sSql = sSql + " , data_updater = " + GVar.LoginUser.UserCode.ToString();
                                sSql += " WHERE ";
                                sSql += " yyyymm = 0";
                                sSql = sSql + " and pcode = " + int.Parse(row["pcode"].ToString()).ToString();
                                sSql = sSql + " and ocode = " + _iOcode.ToString();
                                sSql = sSql + " and scode = " + int.Parse(row["scode"].ToString()).ToString();
                                m_db.ExecuteNonQuery(sSql);
                            }
                        }//for(i...
                    }//if(targetTable.Length > 0)
                }//if(_dtAddTemp.Rows.Count > 0)
                #endregion
            }//if(_dtTable.Rows.Count > 0)
        }


        #region SQL Funcition
        /// <summary>
        /// Builds one UNION ALL of every quantity coming into the office, tagged by part. Part 0 is
        /// opening stock for the given yyyymm, part 1 is buy lines and their set components, part 2
        /// is stock_move rows into the office, part 3 is positive stock_edit rows, and part 5 is
        /// negative sale lines and set components with the sign flipped. A failed query is reported
        /// through GMod.ExceptionCommon and returns null.
        /// </summary>
        private DataTable GetInDataTable(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon)
        {
            string sSql = string.Empty;
            DataTable dtTemp = null;

            sSql = "";
            sSql = " select m.part, m.pcode, m.scode, m.qty, ";
            // A row outside part 1 with price 0 takes product_d.buyprice for this office; the
            // outer inner join on product_d also drops products that have no product_d row for the
            // office.
            sSql += " if(m.part <> 1 AND m.price = 0, pd.buyprice, m.price) AS price, ";
            sSql += " m.dealdate, m.midx, m.seq ";
            sSql += " from ";
            sSql += " (select ";
            sSql += " 0 as part, s.pcode, s.scode, s.qty, s.price , ";
            // The fixed early date makes opening stock sort ahead of every dated movement in the
            // first-in-first-out order.
            sSql += " date_format('1000-01-01','%Y-%m-%d') as dealdate,";
            sSql += " s.nidx as midx, 0 as seq";
            sSql += " from stock_begin as s";
            sSql += " inner join product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sSql += " where";
            // _sLastMon arrives either as yyyyMM or as "0" from Calculate_Mast.
            sSql = sSql + " s.yyyymm = " + _sLastMon;
            sSql = sSql + " and s.ocode = " + _iOcode.ToString();
            sSql = sSql + " and s.pcode in (" + m_sPcode + ")";
            sSql += " and s.qty >= 0";
            sSql += " union all";

            sSql += " select ";
            sSql += " 1 as part, d.pcode, d.scode, d.qty ";
            // When the stored config value equals "False", the unit price is the line total minus
            // VAT divided by the quantity; any other value keeps VAT in the price.
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
                sSql += " ,((d.tot_amt - d.vat)/d.qty) as price ";
            else
                sSql += " ,(d.tot_amt/d.qty) as price ";
            sSql += " ,s.dealdate, s.midx as midx, d.seq as seq";
            sSql += " from (((buy_m as s";
            sSql += " inner join buy_d as d on s.midx = d.midx)";
            sSql += " inner join product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sSql = sSql + " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sSql += " where";
            sSql = sSql + " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " and d.qty > 0";
            sSql = sSql + " and s.ocode = " + _iOcode.ToString();
            sSql = sSql + " and d.pcode in (" + m_sPcode + ")";

            sSql += " UNION ALL";
            sSql += " select ";
            // For set components, the parent buy_d line's amounts are divided by the component
            // quantity t.qty.
            sSql += " 1 as part, t.pcode, d.scode, t.qty ";
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
                sSql += " ,((d.tot_amt - d.vat)/t.qty) as price ";
            else
                sSql += " ,(d.tot_amt/t.qty) as price ";
            sSql += " ,s.dealdate, s.midx as midx, t.seq as seq";
            sSql += " from ((((buy_m as s";
            sSql += " inner join buy_d as d on s.midx = d.midx)";
            sSql += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sSql += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 2)) ";
            sSql = sSql + " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sSql += " where";
            sSql = sSql + " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql = sSql + " and s.ocode = " + _iOcode.ToString();
            sSql += " and t.qty > 0";
            sSql = sSql + " and t.pcode in (" + m_sPcode + ")";

            sSql += " UNION ALL";
            // scode_i and ocode_i pick the receiving side of a move; any nonzero quantity is kept,
            // so a negative move enters as a negative incoming row.
            sSql += " SELECT 2 AS part, s.pcode, s.scode_i AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sSql += " FROM stock_move AS s";
            sSql += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND s.qty <> 0 ";
            sSql = sSql + " AND s.ocode_i = " + _iOcode.ToString();
            sSql = sSql + " AND s.pcode in (" + m_sPcode + ")";

            sSql += " UNION ALL";
            sSql += " SELECT 3 AS part, s.pcode, s.scode AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sSql += " FROM stock_edit AS s";
            sSql += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND s.qty > 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " AND s.pcode in (" + m_sPcode + ")";

            sSql += " UNION ALL";
            // Sale lines with negative quantity become positive incoming rows priced at cost_amt /
            // qty.
            sSql += " SELECT 5 AS part, d.pcode, d.scode, d.qty * -1 as qty,(d.cost_amt / d.qty) as price, s.dealdate, s.midx as midx, d.seq as seq";
            sSql += " FROM ((sale_m AS s";
            sSql += " INNER JOIN sale_d AS d ON s.midx = d.midx)";
            sSql += " INNER JOIN product_m AS p ON (d.pcode = p.code and p.set_yn = 0)) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND d.qty < 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " AND d.pcode in (" + m_sPcode + ")";
            sSql = sSql + " and d.slip_type <> " + ((int)VarCommon.SlipType.비매출).ToString();

            sSql += " UNION ALL";
            sSql += " SELECT ";
            // A UNION takes its column names from the first select, so the alias qnt still fills
            // qty; price 0 here falls back to buyprice through the outer expression.
            sSql += " 5 as part,  t.pcode as pcode, d.scode, t.qty * -1 as qnt, 0 as price, s.dealdate, s.midx as midx, t.seq as seq ";
            sSql += " FROM (((sale_m AS s ";
            sSql += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sSql += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sSql += " INNER JOIN product_m as p on p.code = t.pcode) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND t.qty < 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " AND t.pcode in (" + m_sPcode + ")";
            sSql = sSql + " AND d.slip_type <> " + ((int)VarCommon.SlipType.비매출).ToString();
            sSql += " ) as m";
            sSql = sSql + " inner join product_d as pd on (m.pcode = pd.pcode and pd.ocode = " + _iOcode.ToString() + ")";

            // This is the order Calculate_Mast relies on for first-in-first-out consumption.
            sSql += " order by m.pcode, m.scode, m.dealdate, m.part, m.midx, m.seq";

            try { dtTemp = m_db.GetDataTable(sSql, true, false); } catch (System.Exception ex) { GMod.ExceptionCommon(ex, true, ""); return null; }

            return dtTemp;
        }

        /// <summary>
        /// Sums every quantity leaving the office in the range, per product and storage code, as a
        /// positive sumqnt. Sources are negative opening stock (part 0), sale lines and set
        /// components (1), stock_move rows out of the office (2), negative stock_edit rows (3) and
        /// negative buy lines and set components (5). A failed query returns null.
        /// </summary>
        private DataTable GetOutBeforeDataTable(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon = "0")
        {
            DataTable dtTemp = null;
            string sSql = string.Empty;

            sSql = string.Empty;
            //기초재고수량
            sSql = " select 0 as part, pcode, scode, ";
            // Negative opening balances are negated, so they are consumed like any outgoing
            // quantity.
            sSql += " ifnull(sum(qty) ,0) * -1 as sumqnt ";
            sSql += " from stock_begin ";
            sSql += " where ";
            sSql = sSql + " yyyymm = " + _sLastMon;
            sSql = sSql + " and ocode = " + _iOcode.ToString();
            sSql += " and qty < 0 ";
            sSql = sSql + " and pcode in (" + m_sPcode + ")";
            sSql += " group by pcode, scode ";

            //매출수량
            sSql += " UNION ALL";
            sSql += " select";
            sSql += " 1 as part, d.pcode, d.scode, ";
            sSql += " ifnull(sum(d.qty) ,0) as sumqnt";
            sSql += " from (((sale_m as s";
            sSql += " inner join sale_d as d on s.midx = d.midx)";
            sSql += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sSql = sSql + " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sSql += " where";
            sSql = sSql + " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " and d.qty > 0";
            sSql = sSql + " and s.ocode = " + _iOcode.ToString();
            sSql = sSql + " and d.pcode in (" + m_sPcode + ")";
            // The SlipType member cast here is excluded from sales, here and again in the set-sale
            // block.
            sSql = sSql + " and d.slip_type <> " + ((int)VarCommon.SlipType.비매출).ToString();
            sSql += " group by d.pcode, d.scode";

            sSql += " UNION ALL";
            sSql += " SELECT 2 AS part, s.pcode, s.scode_o as scode, ";
            sSql += " IFNULL(sum(s.qty),0) as sumqnt ";
            sSql += " from stock_move AS s ";
            sSql += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sSql += " WHERE";
            sSql = sSql + " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND s.qty <> 0 ";
            sSql = sSql + " AND s.ocode_o = " + _iOcode.ToString();
            sSql = sSql + " and s.pcode in (" + m_sPcode + ")";
            sSql += " GROUP BY s.pcode, s.scode_o";

            sSql += " UNION ALL";
            sSql += " SELECT 3 AS part, s.pcode, s.scode as scode, ";
            sSql += " IFNULL(sum(s.qty * -1),0) as sumqnt";
            sSql += " FROM stock_edit AS s";
            sSql += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sSql += " WHERE";
            sSql = sSql + " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND s.qty < 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " and s.pcode in (" + m_sPcode + ")";
            sSql += " GROUP BY s.pcode, s.scode";

            sSql += " UNION ALL";
            sSql += " SELECT 5 AS part, d.pcode, d.scode, ";
            sSql += " IFNULL(SUM(d.qty) * -1,0) AS sumqnt ";
            sSql += " FROM ((buy_m AS s";
            sSql += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sSql += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 0)) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND d.qty < 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " AND d.pcode in (" + m_sPcode + ")";
            sSql += " GROUP BY d.pcode, d.scode";

            sSql += " UNION ALL";
            sSql += " SELECT 5 AS part, t.pcode, d.scode, ";
            sSql += " IFNULL(SUM(t.qty) * -1,0) AS sumqnt ";
            sSql += " FROM (((buy_m AS s";
            sSql += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sSql += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sSql += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 2)) ";
            sSql = sSql + " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " AND t.qty < 0 ";
            sSql = sSql + " AND s.ocode = " + _iOcode.ToString();
            sSql = sSql + " AND t.pcode in (" + m_sPcode + ")";
            sSql += " GROUP BY d.pcode, d.scode";

            //매출수량
            sSql += " UNION ALL";
            // Groups by the component product t.pcode; unlike the other blocks, this one joins
            // neither product_m nor product_d.
            sSql += " SELECT ";
            sSql += " 1 as part, t.pcode as pcode, d.scode, ";
            sSql += " ifnull(sum(t.qty),0) as sumqnt ";
            sSql += " FROM ((sale_m AS s ";
            sSql += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sSql += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sSql += " where";
            sSql = sSql + " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sSql += " and t.qty > 0";
            sSql = sSql + " and s.ocode = " + _iOcode.ToString();
            sSql = sSql + " and t.pcode in (" + m_sPcode + ")";
            sSql = sSql + " AND d.slip_type <> " + ((int)VarCommon.SlipType.비매출).ToString();
            sSql += " group by t.pcode, d.scode";

            // Ordering by pcode, scode (column 3) and part (column 1) makes each key's outgoing
            // groups consume incoming stock in part order 0, 1, 2, 3, 5.
            sSql += " order by pcode, 3, 1";

            try { dtTemp = m_db.GetDataTable(sSql, true, false); } catch (System.Exception ex) { GMod.ExceptionCommon(ex, true, ""); return null; }

            return dtTemp;
        }


        //이전 등록된 재고 체크
        private int SearchSockBegin_Pre(DataRow _nRow, int _iOcode, ref double _dPrice, ref double _dQty)
        {
            // Returns the nidx of the single yyyymm 0 row for this product, office and storage
            // code and fills the price and qty outputs from it; with no match or more than one
            // match it returns -1 and both outputs stay 0.
            int iRcv = -1;
            string sSql = string.Empty;
            DataTable dtTable = null;
            //초기화
            _dPrice = 0;
            _dQty = 0;

            sSql = "";

            sSql += " select a.nidx, a.price, a.qty from stock_begin as a ";
            sSql += " where ";

            sSql += " a.yyyymm = 0 ";
            sSql = sSql + " and a.pcode = " + int.Parse(_nRow["pcode"].ToString()).ToString();
            sSql = sSql + " and a.ocode = " + _iOcode.ToString();
            sSql = sSql + " and a.scode = " + int.Parse(_nRow["scode"].ToString()).ToString();

            dtTable = m_db.GetDataTable(sSql, true, false);

            if (dtTable != null && dtTable.Rows.Count == 1)
            {
                iRcv = int.Parse(dtTable.Rows[0]["nidx"].ToString());
                _dPrice = GMod.ConvertToDouble(dtTable.Rows[0]["price"].ToString());
                _dQty = GMod.ConvertToDouble(dtTable.Rows[0]["qty"].ToString());
            }

            return iRcv;
        }


        #endregion
    }
}
