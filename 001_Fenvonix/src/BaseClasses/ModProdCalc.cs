/*
 * Works out FIFO stock cost for one office from opening balances, purchases, stock moves, stock
 * edits and sales, all read by SQL. Each public entry sets the static move filter and takes its
 * date range from the month GetLastBeginMonth returns. It then loads the inward rows oldest first,
 * loads the summed earlier outward quantities, and draws the second off the first row by row. Two
 * entries return remaining quantity per product, storehouse and price. GetProdCalc_FiFo_Office_New
 * hands back the drawn-down rows through ref parameters, and GetProdCalc_FiFo_Unit writes the base
 * day's FIFO costs into the database.
 */
using System;
using System.Linq;
using System.Data;

using ZalneVia;

using Fenvonix;
using Fenvonix.BaseClasses;

using ZalneVia.DB;
using Fenvonix.DbObject;
using System.Data.Common;

namespace Fenvonix.BaseClasses
{
    ///------------------------------------------------------------------------
    /// <summary>
    ///     재고정비원가 정리 클래스 </summary>
    ///------------------------------------------------------------------------
    public static class ModProdCalc
    {
        /// <summary>
        /// Result of GetProdCalc_FiFo and GetProdCalc_FiFo_Office. It holds one base row per
        /// office, product and storehouse from the cross join in those methods, plus a row for each
        /// further unit price left in stock. Its columns are ocode, pcode, scode, midx, seq, qty
        /// and price. Each call builds a new table here, so a reference taken from an earlier call
        /// still points at the earlier result.
        /// </summary>
        public static DataTable m_ReturnTable;
        /// <summary>
        /// Collects negative stock per product and storehouse while TempTableCreate runs. It starts
        /// as a Copy of m_ReturnTable, so it already holds the zero-quantity base row for every
        /// pair, and shortages are subtracted onto those rows before ReturnTableCreate merges them
        /// back.
        /// </summary>
        public static DataTable m_TempTable;
        /// <summary>
        /// Set only by GetInDataTable from product_m.set_yn of the requested product, and read only
        /// there. When true, opening stock, purchases, moves and edits are fetched for the child
        /// products listed in product_set under that product, not for the product itself.
        /// </summary>
        private static bool m_bSetYn = false;
        /// <summary>
        /// A stock_move nidx to leave out of both the receiving (ocode_i) and the sending (ocode_o)
        /// move queries, with 0 meaning none is left out. Every public entry assigns it, because
        /// the static value would otherwise carry over from the previous run.
        /// </summary>
        private static int m_stockMoveNidx = 0;
        #region FIFO(지역적으로 판매후 일괄정비) 방식
        ///------------------------------------------------------------------------
        /// <summary>
        ///     FIFO 방식 </summary>
        ///
        /// <param name="_dtBasedate">  The dt basedate. </param>
        /// <param name="_iOcode">      The i ocode. </param>
        /// <param name="_sPcode">      The s pcode. </param>
        ///------------------------------------------------------------------------
        #region FiFo

        public static DataTable GetProdCalc_FiFo(DateTime _dtBasedate, int _iOcode, string _sPcode, int _stockMoveNidx = 0)
        {
            string sQry = string.Empty;
            // The product code is spliced straight into every query below, so it is normalised
            // first. Text that is not a whole number becomes NULL, and an equality test against
            // NULL matches no row, so the result then has no rows.
            _sPcode = ToSqlNumber(_sPcode);
            // The day before the base date, as the string the queries use. The zeroing step below
            // clears cost on sale lines dated before it.
            string sAddDate = GMod.AddDay(_dtBasedate, -1);

            // The shared state is reset before anything else, so the early return below hands back
            // null rather than a table left over from an earlier run.
            m_ReturnTable = null;
            m_TempTable = null;
            m_stockMoveNidx = _stockMoveNidx;

            // 계산 될 출고건의 정비원가 값을 0으로 만든다. 
            if (SetProdHiddenZero(sAddDate) == false)
            {
                // A negative count from the zeroing update ends the run, and the caller gets null
                // because m_ReturnTable was just cleared.
                return m_ReturnTable;
            }

            // 반환 할 정비원가 테이블에 사무소, 제품, 창고명을 가져온다. 
            sQry = " select a.code as ocode, b.code as pcode, c.code as scode, 0 as midx, 0 as seq ";
            // Three tables listed with no join condition give every combination. For one office
            // and one product that is one row per storehouse, each with midx 0 and seq 0. The
            // group by removes duplicate combinations.
            sQry += " from offices as a, product_m as b, storehouses as c ";
            sQry += " where";
            sQry += " a.code = " + _iOcode.ToString();
            sQry += " and b.code = " + _sPcode;
            // Product code 1 and products whose set_yn is not 0 are excluded. Requesting such a
            // product yields a table with no base rows.
            sQry += " and b.code <> 1";
            sQry += " and b.set_yn = 0";
            sQry += " group by a.code, b.code, c.code ";

            // The query result becomes the result table itself; the FIFO pass later adds priced
            // rows to it and adds shortages onto its rows.
            m_ReturnTable = GVar.Db.GetDataTable(sQry);
            if (m_ReturnTable != null)
            {
                // qty and price default to 0, so every storehouse row starts as zero stock at
                // price 0. That zero-price row is the one ReturnTableCreate finds when it merges
                // shortages.
                DataColumn dtColumn = new DataColumn("qty", typeof(Double));
                dtColumn.DefaultValue = 0;
                m_ReturnTable.Columns.Add(dtColumn);

                dtColumn = new DataColumn("price", typeof(Double));
                dtColumn.DefaultValue = 0;
                m_ReturnTable.Columns.Add(dtColumn);
            }

            // Copy takes both schema and rows. TempTableCreate therefore finds an existing row for
            // each product and storehouse and subtracts onto it instead of adding a new one.
            m_TempTable = m_ReturnTable.Copy();

            // Fills m_ReturnTable as a side effect; it returns nothing.
            ProdCalc_FiFo(_dtBasedate, _iOcode, _sPcode);

            return m_ReturnTable;
        }

        ///------------------------------------------------------------------------
        /// <summary>
        ///     주요 FiFo처리 메서드 </summary>
        ///
        /// <param name="_dtBasedate">  The dt basedate. </param>
        /// <param name="_iOcode">      The i ocode. </param>
        /// <param name="_sPcode">      The s pcode. </param>
        ///------------------------------------------------------------------------
        private static void ProdCalc_FiFo(DateTime _dtBasedate, int _iOcode, string _sPcode)
        {
            string sDataFrom, sDataLastMon, sWhere, sTemp;
            double dQty, dQty2;

            int iOcode = _iOcode;

            // Both the inward and the earlier outward queries end on this day, so the result is
            // the stock left at the end of the day before the base date.
            string sLastDay = GMod.AddDay(_dtBasedate, -1);

            DataTable inTable = null;        // 입고
            DataTable outbTable = null;   // 출고종전

            // 마지막 마감일자 가져오기
            sTemp = Fenvonix.DbObject.Options.GetLastBeginMonth(GVar.Db, _dtBasedate);

            // 마지막 마감일자 세팅
            sDataLastMon = string.Empty;
            // GetLastBeginMonth yields a year and month joined by a hyphen, or 0000-00. A real
            // month gives its digits without the hyphen for stock_begin.yyyymm and the first day
            // of that month as the range start. 0000-00 gives yyyymm 0 and a start of 0000-00-00,
            // so the between ranges reach back to every earlier dated row.
            if (sTemp != "0000-00")
            {
                sDataLastMon = sTemp.Replace("-", "");
                sDataFrom = sTemp + "-01";
            }
            else
            {
                sDataLastMon = "0";
                sDataFrom = "0000-00-00";
            }

            // 각 입고 테이블(입고자재, 이동재고, 재고수정) 불러오기
            inTable = GetInDataTable(iOcode, sDataFrom, sLastDay, sDataLastMon, _sPcode);

            // 출고 종전 테이블 불러오기 >> 입고에서 처리되지 못하고 출고처리된 수량
            outbTable = GetOutBeforeDataTable(iOcode, sDataFrom, sLastDay, _sPcode, sDataLastMon);

            // 출고 종전건 처리 
            if (outbTable != null)
            {
                // Each outb row holds a summed outward quantity for one product, storehouse and
                // source type, ordered by product, then storehouse, then source.
                for (int ibRow = 0; ibRow < outbTable.Rows.Count; ibRow++)
                {
                    DataRow outbRow = outbTable.Rows[ibRow];

                    // The queries negate the sources that are stored as negative quantities
                    // (opening shortages, stock edits, purchase returns), so a positive sumqnt
                    // means units that left stock.
                    dQty = (double)outbRow["sumqnt"];

                    sWhere = string.Empty;
                    sWhere = "pcode = " + outbRow["pcode"].ToString();
                    sWhere += " and scode = " + outbRow["scode"].ToString();
                    sWhere += " and qty > 0";
                    // Only inward rows still holding stock are returned, oldest dealdate first,
                    // then by part, midx and seq. The rows are live DataRows, so lowering their
                    // qty here lowers it in inTable for the next outb row.
                    DataRow[] inrows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (inrows.Length > 0)
                    {
                        dQty2 = 0;
                        for (int iloop = 0; iloop < inrows.Length; iloop++)
                        {
                            dQty2 = (double)inrows[iloop]["qty"];
                            // Take the smaller of what is still owed and what this row holds.
                            // Example: 7 owed against rows of 5 and 4 empties the first row,
                            // leaves 2 owed, drops the second row to 2, and the loop stops.
                            if (dQty <= dQty2)
                            {
                                dQty2 = dQty;
                            }

                            inrows[iloop]["qty"] = (double)inrows[iloop]["qty"] - dQty2;
                            dQty -= dQty2;

                            // An exact zero ends the walk. Otherwise the loop runs out of rows and
                            // the remainder counts as a shortage.
                            if (dQty == 0)
                            {
                                break;
                            }
                        }
                    }

                    // Outward quantity that no stock covered is recorded as negative stock for
                    // this product and storehouse.
                    if (dQty > 0)
                    {
                        TempTableCreate(iOcode, outbRow["pcode"].ToString(), outbRow["scode"].ToString(), dQty);
                    }
                }
            }

            // AcceptChanges marks the drawn-down rows as unchanged before ReturnTableCreate reads
            // them. The new quantities live only in memory and are not written back to the
            // database.
            inTable.AcceptChanges();
            // The remaining stock and the shortages are merged into m_ReturnTable.
            ReturnTableCreate(inTable, iOcode);

            return;
        }

        
        /// <summary>
        ///     화면에서 새로고침을 눌렀을 때 사용 할 정비원가 로직 </summary>
        ///
        /// <param name="_dtBasedate">  The dt basedate. </param>
        /// <param name="_iOcode">      The i ocode. </param>
        /// <param name="_stockMoveNidx">      재고이동건 idx </param>        

        public static DataTable GetProdCalc_FiFo_Office(DateTime _dtBasedate, int _iOcode, int _stockMoveNidx = 0)
        {
            string sQry = string.Empty;
            

            // Same steps as GetProdCalc_FiFo, but for every product of the office. No product code
            // is normalised, and no product filter appears in the queries.
            m_ReturnTable = null;
            m_TempTable = null;
            m_stockMoveNidx = _stockMoveNidx;

            // 계산 될 출고건의 정비원가 값을 0으로 만든다. 
            if (SetProdHiddenZero(GMod.AddDay(_dtBasedate, -1)) == false)
            {
                return m_ReturnTable;
            }

            sQry = " select a.code as ocode, b.code as pcode, c.code as scode, 0 as midx, 0 as seq ";
            sQry += " from offices as a, product_m as b, storehouses as c ";
            sQry += " where";
            // Without the product filter, the cross join yields every eligible product times every
            // storehouse. For example, 200 products and 3 storehouses give 600 base rows before
            // any priced rows are added.
            sQry += " a.code = " + _iOcode.ToString();
            sQry += " and b.code <> 1";
            sQry += " and b.set_yn = 0";
            sQry += " group by a.code, b.code, c.code ";

            m_ReturnTable = GVar.Db.GetDataTable(sQry);

            if (m_ReturnTable != null)
            {
                DataColumn dtColumn = new DataColumn("qty", typeof(Double));
                dtColumn.DefaultValue = 0;
                m_ReturnTable.Columns.Add(dtColumn);

                dtColumn = new DataColumn("price", typeof(Double));
                dtColumn.DefaultValue = 0;
                m_ReturnTable.Columns.Add(dtColumn);
            }

            // As in GetProdCalc_FiFo, the copy gives m_TempTable the zero base rows that shortages
            // are later subtracted onto.
            m_TempTable = m_ReturnTable.Copy();

            ProdCalc_FiFo_Office(_dtBasedate, _iOcode);

            return m_ReturnTable;
        }

        /// <summary>
        ///     사무소 단위 FiFo처리 메서드 </summary>
        ///
        /// <param name="_dtBasedate">  The dt basedate. </param>
        /// <param name="_iOcode">      The i ocode. </param>
        private static void ProdCalc_FiFo_Office(DateTime _dtBasedate, int _iOcode)
        {
            string sDataFrom, sDataLastMon, sWhere, sTemp;
            double dQty, dQty2;

            int iOcode = _iOcode;

            // Matches ProdCalc_FiFo except that the helper queries cover every product of the
            // office. Stock for all products is drawn down in one pass over one shared inTable.
            string sLastDay = GMod.AddDay(_dtBasedate, -1);

            DataTable inTable = null;        // 입고
            DataTable outbTable = null;   // 출고종전

            // 마지막 마감일자 가져오기
            sTemp = Fenvonix.DbObject.Options.GetLastBeginMonth(GVar.Db, _dtBasedate);

            // 마지막 마감일자 세팅
            sDataLastMon = string.Empty;
            if (sTemp != "0000-00")
            {
                sDataLastMon = sTemp.Replace("-", "");
                sDataFrom = sTemp + "-01";
            }
            else
            {
                sDataLastMon = "0";
                sDataFrom = "0000-00-00";
            }

            // 각 입고 테이블(입고자재, 이동재고, 재고수정) 불러오기
            inTable = GetInDataTable_Office(iOcode, sDataFrom, sLastDay, sDataLastMon);

            // 출고 종전 테이블 불러오기 >> 입고에서 처리되지 못하고 출고처리된 수량
            outbTable = GetOutBeforeDataTable_Office(iOcode, sDataFrom, sLastDay, sDataLastMon);

            // 출고 종전건 처리 
            if (outbTable != null)
            {
                for (int ibRow = 0; ibRow < outbTable.Rows.Count; ibRow++)
                {
                    DataRow outbRow = outbTable.Rows[ibRow];

                    dQty = (double)outbRow["sumqnt"];

                    sWhere = string.Empty;
                    sWhere = "pcode = " + outbRow["pcode"].ToString();
                    sWhere += " and scode = " + outbRow["scode"].ToString();
                    sWhere += " and qty > 0";
                    // The pcode and scode filter keeps each product's and storehouse's rows apart
                    // inside the shared inTable, and the sort keeps FIFO order within that pair.
                    DataRow[] inrows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (inrows.Length > 0)
                    {
                        dQty2 = 0;
                        for (int iloop = 0; iloop < inrows.Length; iloop++)
                        {
                            dQty2 = (double)inrows[iloop]["qty"];
                            if (dQty <= dQty2)
                            {
                                dQty2 = dQty;
                            }

                            inrows[iloop]["qty"] = (double)inrows[iloop]["qty"] - dQty2;
                            dQty -= dQty2;

                            if (dQty == 0)
                            {
                                break;
                            }
                        }
                    }

                    // A shortage for one pair does not affect any other pair, because each pair's
                    // rows are selected separately.
                    if (dQty > 0)
                    {
                        TempTableCreate(iOcode, outbRow["pcode"].ToString(), outbRow["scode"].ToString(), dQty);
                    }
                }
            }

            // The drawn-down quantities are only committed in memory, and ReturnTableCreate builds
            // the office-wide result from them.
            inTable.AcceptChanges();
            ReturnTableCreate(inTable, iOcode);

        }

        ///------------------------------------------------------------------------
        /// <summary>
        ///     기존 출고 정비원가 내린 것을 모두 0으로 변경</summary>
        ///
        /// <param name="_sDate">   The s date. </param>
        ///
        /// <returns>   . </returns>
        ///------------------------------------------------------------------------
        private static bool SetProdHiddenZero(string _sDate)
        {
            string sQry = string.Empty;

            sQry = string.Empty;
            // Sets cost_amt to 0 on sale_d lines whose sale_m header is dated before _sDate and
            // whose pcode is 1, in one multi-table update. GetProdCalc_FiFo,
            // GetProdCalc_FiFo_Office and GetProdCalc_FiFo_Unit run it before any stock is read.
            sQry = " update sale_m as a ";
            sQry += " inner join sale_d as b on a.midx = b.midx ";
            sQry += " set ";
            sQry += " b.cost_amt = 0 ";
            // data_updated is written back to its own value, so the statement sets that column
            // explicitly rather than leaving it to any automatic update on change.
            sQry += ",b.data_updated = b.data_updated ";
            sQry += " where ";
            sQry += " a.dealdate < '" + _sDate + "'";
            sQry += " and b.pcode = 1 ";

            // ExecuteNonQuery returns a count of affected rows. A count of zero still counts as
            // success, and only a negative result makes the callers stop.
            if (GVar.Db.ExecuteNonQuery(sQry) < 0)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// FiFo 임시테이블(음재고 정보) 생성
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sPcode"></param>
        /// <param name="_sScode"></param>
        /// <param name="_Qty"></param>
        private static void TempTableCreate(int _iOcode, string _sPcode, string _sScode, double _Qty)
        {
            bool bAdd = false;
            string filter = string.Empty;

            // An empty m_TempTable has nothing to merge with, so a new row is added directly.
            if (m_TempTable.Rows.Count == 0)
            {
                bAdd = true;
            }
            else
            {
                filter = string.Empty;
                filter = "pcode = " + _sPcode;
                filter += " and scode = " + _sScode;
                // ocode belongs to the key as well. A run covers one office, so in practice the
                // key is product and storehouse.
                filter += " and ocode = " + _iOcode.ToString();

                DataRow[] dr = m_TempTable.Select(filter);
                if (dr.Length > 0)
                {
                    bAdd = false;
                    for (int iRow = 0; iRow < dr.Length; iRow++)
                    {
                        // The shortage is stored negative and added to every row that matches the
                        // same product, storehouse and office. Example: a base row at 0 receiving
                        // a shortage of 3 becomes -3, and a further shortage of 2 for the same
                        // pair makes it -5.
                        dr[iRow]["qty"] = double.Parse(dr[iRow]["qty"].ToString()) + (_Qty * -1);
                        dr[iRow].AcceptChanges();
                    }
                }
                else
                {
                    bAdd = true;
                }
            }

            if (bAdd)
            {
                // New rows set only pcode, ocode, scode, qty and price; midx and seq are left as
                // the new row holds them.
                DataRow dr = m_TempTable.NewRow();
                dr["pcode"] = _sPcode;
                dr["ocode"] = _iOcode;
                dr["scode"] = _sScode;
                dr["qty"] = _Qty * -1;
                // Price 0 lets ReturnTableCreate merge this shortage into the zero-price base row
                // of the same product and storehouse.
                dr["price"] = 0;
                m_TempTable.Rows.Add(dr);
            }

            return;
        }


        /// <summary>
        /// 결과값을 만드는 테이블 생성
        /// </summary>
        /// <param name="_dtInTable"></param>
        /// <param name="_iOcode"></param>
        private static void ReturnTableCreate(DataTable _dtInTable, int _iOcode)
        {
            // 재고테이블 가공
            string filter = string.Empty;

            filter = string.Empty;
            // Only inward rows with a nonzero quantity left are carried into the result. Rows
            // fully drawn down to 0 drop out.
            filter = "qty <> 0";

            // Ordering by midx and seq means the first row seen at each price supplies the midx
            // and seq that the new result row keeps.
            DataRow[] dr = _dtInTable.Select(filter, " midx, seq");

            if (dr.Length > 0)
            {
                for (int iRow = 0; iRow < dr.Length; iRow++)
                {
                    filter = string.Empty;

                    filter = "pcode = " + dr[iRow]["pcode"];
                    filter += " and scode = " + dr[iRow]["scode"];
                    filter += " and ocode = " + _iOcode.ToString();
                    // Price belongs to the match key, so stock left for one product and storehouse
                    // at two unit prices gives two result rows. Example: 3 at 100 and 2 at 100
                    // combine into 5 at 100, while 4 at 120 gets its own row. A leftover row at
                    // price 0 adds onto the base row.
                    filter += " and price = " + double.Parse(dr[iRow]["price"].ToString()).ToString();

                    DataRow[] drr = m_ReturnTable.Select(filter);

                    if (drr.Length > 0)
                    {
                        // Both cells are read through ToString and double.Parse before adding, so
                        // the sum works whatever numeric type the column holds.
                        drr[0]["qty"] = double.Parse(drr[0]["qty"].ToString()) + double.Parse(dr[iRow]["qty"].ToString());
                        drr[0].AcceptChanges();
                    }
                    else
                    {
                        // No row for this product, storehouse and price exists yet, so one is
                        // added with the inward row's quantity, price, midx and seq.
                        DataRow _dr = m_ReturnTable.NewRow();
                        _dr["pcode"] = dr[iRow]["pcode"];
                        _dr["ocode"] = _iOcode;
                        _dr["scode"] = dr[iRow]["scode"];
                        _dr["qty"] = dr[iRow]["qty"];
                        _dr["price"] = dr[iRow]["price"];
                        _dr["midx"] = dr[iRow]["midx"];
                        _dr["seq"] = dr[iRow]["seq"];
                        m_ReturnTable.Rows.Add(_dr);
                    }
                }
            }

            // Shortages are merged next, in the same way. Each carries price 0 and lands on the
            // base row. The base rows copied into m_TempTable still at qty 0 are skipped by the
            // filter below.
            if (m_TempTable.Rows.Count > 0)
            {
                filter = string.Empty;
                filter = "qty <> 0";

                DataRow[] drt = m_TempTable.Select(filter);
                if (drt.Length > 0)
                {
                    for (int iRow = 0; iRow < drt.Length; iRow++)
                    {
                        DataRow _dr = drt[iRow];

                        filter = string.Empty;
                        filter = "pcode = " + _dr["pcode"];
                        filter += " and scode = " + _dr["scode"];
                        filter += " and ocode = " + _iOcode.ToString();
                        filter += " and price = " + double.Parse(_dr["price"].ToString()).ToString();

                        DataRow[] drr = m_ReturnTable.Select(filter);

                        if (drr.Length > 0)
                        {
                            // Example: the base row at 0, with a shortage of -3 and no leftover
                            // zero-price stock, ends at -3.
                            drr[0]["qty"] = double.Parse(drr[0]["qty"].ToString()) + double.Parse(_dr["qty"].ToString());
                            drr[0].AcceptChanges();
                        }
                        else
                        {
                            DataRow _drt = m_ReturnTable.NewRow();
                            _drt["pcode"] = _dr["pcode"];
                            _drt["ocode"] = _iOcode;
                            _drt["scode"] = _dr["scode"];
                            _drt["qty"] = _dr["qty"];
                            _drt["price"] = _dr["price"];
                            _drt["midx"] = _dr["midx"];
                            _drt["seq"] = _dr["seq"];
                            m_ReturnTable.Rows.Add(_drt);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// 출고 자료 읽어 오기
        /// </summary>
        /// <param name="_iOcode">사무소</param>
        /// <param name="_sDate">지정일자</param>
        /// <param name="_sPcode">품번</param>
        private static DataTable GetOutDataTable(int _iOcode, string _sDate, string _sPcode)
        {
            DataTable outTable = null;

            string sQry = string.Empty;

            sQry = string.Empty;
            // One UNION ALL query for the outward rows of one product on exactly one day, each
            // tagged with maintype: sale lines (1), moves out of the office (2), negative stock
            // edits turned positive (3), negative purchase lines turned positive (5), set-purchase
            // components with negative quantity (5), and components of sets sold as this product
            // (1). bprice is the office's product_d.buyprice, or 0 for moves and edits.
            sQry = " SELECT";
            sQry += " 1 as maintype, d.pcode, d.scode, d.qty, s.midx, s.dealdate, p.buyprice as bprice, d.seq, s.ccode, d.pcode as setcode, s.ocode";
            sQry += " FROM (((sale_m as s ";
            sQry += " INNER JOIN sale_d as d on s.midx = d.midx) ";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            // The join on product_d for this office supplies bprice. A product with no product_d
            // row for the office yields no rows from this branch.
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " WHERE ";
            sQry += " s.dealdate = '" + _sDate + "'";
            sQry += " AND d.pcode = " + _sPcode;
            sQry += " AND d.qty <> 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            // Sale lines whose slip type is 출고REG are left out here and in the set-sale branch
            // below.
            sQry += " AND d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            
            sQry += " UNION ALL";
            // Moves are read from the sending side, scode_o and ocode_o, with the move's nidx
            // reported as midx and seq 0.
            sQry += " SELECT 2 AS maintype, s.pcode, s.scode_o as scode, s.qty as qty, s.nidx as midx, s.dealdate, 0 as bprice, 0 as seq, 0 as ccode, s.pcode as setcode, s.ocode_o AS ocode";
            sQry += " FROM stock_move AS s";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate = '" + _sDate + "'";
            sQry += " AND p.code = " + _sPcode;
            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_o = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1";
            

            sQry += " UNION ALL";
            // Stock edits with a negative quantity count as outward stock, so their quantity is
            // negated to a positive amount.
            sQry += " SELECT 3 AS maintype, s.pcode, s.scode as scode, s.qty * -1  as qty, s.nidx as midx, s.dealdate, 0 as bprice, 0 as seq, 0 as ccode, s.pcode as setcode, s.ocode";
            sQry += " FROM stock_edit AS s ";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE ";
            sQry += " s.dealdate = '" + _sDate + "'";
            sQry += " AND p.code = " + _sPcode;
            sQry += " AND s.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1";
            

            sQry += " UNION ALL";
            // Purchase lines with a negative quantity (returns to a supplier) leave stock, so they
            // are negated and tagged 5.
            sQry += " SELECT 5 AS maintype, d.pcode, d.scode, d.qty * -1 as qnt, s.midx, s.dealdate, p.buyprice AS bprice, d.seq, s.ccode, d.pcode as setcode, s.ocode";
            sQry += " FROM (((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d AS p ON (m.code = p.pcode AND p.ocode = " + _iOcode.ToString() + "))";
            sQry += " WHERE s.dealdate = '" + _sDate + "'";
            sQry += " AND m.code = " + _sPcode;
            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            
            sQry += " UNION ALL";
            // For a purchased product whose set_yn is 2, negative component quantities in
            // buy_d_set leave stock in the parent line's storehouse.
            sQry += " SELECT 5 AS maintype, t.pcode, d.scode, t.qty * -1 as qnt, s.midx, s.dealdate, p.buyprice AS bprice, t.seq, s.ccode, d.pcode as setcode, s.ocode";
            sQry += " FROM ((((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 2)) ";
            sQry += " inner join product_d AS p ON (m.code = p.pcode AND p.ocode = " + _iOcode.ToString() + "))";
            sQry += " WHERE s.dealdate = '" + _sDate + "'";
            sQry += " AND m.code = " + _sPcode;
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            

            sQry += " UNION ALL";
            sQry += " SELECT ";
            // pcode is the component (t.pcode), while setcode keeps the sold line's product
            // (d.pcode) and the filter is on d.pcode. These rows are the components of the
            // requested product when it is sold as a set. ProdCalc_FiFo_Unit recognises them
            // because pcode differs from setcode.
            sQry += " 1 as maintype,  t.pcode as pcode, d.scode, t.qty as qnt, s.midx, s.dealdate, p.buyprice as bprice, d.seq, s.ccode, d.pcode as setcode , s.ocode";
            sQry += " FROM ((((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m as m on m.code = t.pcode) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " WHERE ";
            sQry += " s.dealdate = '" + _sDate + "'";
            sQry += " AND d.pcode = " + _sPcode;
            sQry += " and t.qty <> 0  ";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;


            // Ordinal 1 is maintype, so within a product, storehouse and day the rows run by type,
            // then by midx and seq.
            sQry += " order by pcode, scode, dealdate, 1, midx, seq";

            try
            {
                outTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            // An empty result gives null, which ProdCalc_FiFo_Unit reads as nothing to cost for
            // the day.
            if (outTable.Rows.Count == 0)
            {
                return null;
            }

            return outTable;
        }


        /// <summary>
        /// 입고, 이동, 수정 자료 읽어오기
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sLastMon"></param>
        private static DataTable GetInDataTable(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon, string _sPcode)
        {
            string sQry = string.Empty;
            DataTable ccTable = null;
            DataTable inTable = null;

            // 해당 정비원가 제품이 SET 삭제된 자료인지 판별
            sQry = string.Empty;
            // The requested product's set_yn decides, through m_bSetYn, whether the stock queries
            // read the product itself or its children in product_set. Any value other than the
            // text 0 counts as a set. A missing or duplicated product row counts as not a set.
            sQry = "select set_yn from product_m where code = " + _sPcode;
            ccTable = GVar.Db.GetDataTable(sQry);
            if (ccTable != null)
            {
                if (ccTable.Rows.Count == 1)
                {
                    if (ccTable.Rows[0]["set_yn"].ToString() != "0")
                    {
                        m_bSetYn = true;
                    }
                    else
                    {
                        m_bSetYn = false;
                    }
                }
                else
                {
                    m_bSetYn = false;
                }
            }
            else
            {
                m_bSetYn = false;
            }



            // 조회 구문
            sQry = "";
            // The outer select wraps a UNION ALL of all inward sources. For every part except
            // purchases (part 1), a zero price is replaced by the office's product_d.buyprice. The
            // inner join to product_d also drops rows whose product has no entry for this office.
            sQry = " select m.part, m.pcode, m.scode, m.qty, ";
            sQry += " if(m.part <> 1 AND m.price = 0, pd.buyprice, m.price) AS price, ";
            sQry += " m.dealdate, m.midx, m.seq ";
            sQry += " from ";
            sQry += " (select ";
            sQry += " 0 as part, s.pcode, s.scode, s.qty, s.price , ";
            // Opening stock gets a fixed dealdate far earlier than real entries, so the FIFO sort
            // by dealdate puts it before purchases, moves and edits.
            sQry += " date_format('1000-01-01','%Y-%m-%d') as dealdate,";
            sQry += " s.nidx as midx, 0 as seq";
            sQry += " from stock_begin as s";
            sQry += " inner join product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " where";
            sQry += " s.yyyymm = " + _sLastMon;
            if (m_bSetYn == false)
            {
                sQry += " AND s.pcode = " + _sPcode;
            }
            else
            {
                sQry += " AND s.pcode in ( select child_pcode from product_set as pset where pset.parent_pcode = " + _sPcode + ")";
            }
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            // Only non-negative opening balances count as inward stock. Negative ones are read by
            // GetOutBeforeDataTable as earlier outward quantity.
            sQry += " and s.qty >= 0";
            sQry += " union all";
            sQry += " select ";
            sQry += " 1 as part, d.pcode, d.scode, d.qty ";


            // When the config value equals the text of false, which is also the default passed in,
            // the unit price is (tot_amt - vat) / qty; otherwise it is tot_amt / qty. Example:
            // tot_amt 1100, vat 100 and qty 10 give 100 in the first case and 110 in the second.
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
            {
                sQry += " ,((d.tot_amt - d.vat)/d.qty) as price ";
            }
            else
            {
                sQry += " ,(d.tot_amt/d.qty) as price ";
            }
            sQry += " ,s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " from (((buy_m as s";
            sQry += " inner join buy_d as d on s.midx = d.midx)";
            sQry += " inner join product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            // between includes both ends, so purchases dated on _sDataTo still count as stock.
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            if (m_bSetYn == false)
            {
                sQry += " and m.code = " + _sPcode;
            }
            else
            {
                sQry += " AND  m.code in ( select child_pcode from product_set as pset where pset.parent_pcode = " + _sPcode + ")";
            }
            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";



            sQry += " UNION ALL";
            sQry += " select ";
            // Components (t.pcode) of purchase lines for the requested product when its set_yn is
            // 2. Each component's price is the whole parent line's amount divided by that
            // component's quantity.
            sQry += " 1 as part, t.pcode, d.scode, t.qty ";


            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
            {
                sQry += " ,((d.tot_amt - d.vat)/t.qty) as price ";
            }
            else
            {
                sQry += " ,(d.tot_amt/t.qty) as price ";
            }
            sQry += " ,s.dealdate, s.midx as midx, t.seq as seq";
            sQry += " from ((((buy_m as s";
            sQry += " inner join buy_d as d on s.midx = d.midx)";
            sQry += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " inner join product_m AS m ON (d.pcode = m.code AND m.set_yn = 2)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and m.code = " + _sPcode;
            sQry += " and t.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.pcode = " + _sPcode;
            

            sQry += " UNION ALL";
            // Moves into this office use the receiving storehouse scode_i and the price stored on
            // the move. ProdCalc_FiFo_Unit sets that price when it costs the sending side.
            sQry += " SELECT 2 AS part, s.pcode, s.scode_i AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_move AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            if (m_bSetYn == false)
            {
                sQry += " and p.code = " + _sPcode;
            }
            else
            {
                sQry += " AND p.code in ( select child_pcode from product_set as pset where pset.parent_pcode = " + _sPcode + ")";
            }
            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_i = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1";
            // The move given as m_stockMoveNidx is left out here on the receiving side. The
            // outward query leaves it out on the sending side too, so that move counts on neither
            // side.
            if (m_stockMoveNidx != 0)
            {
                sQry += " AND s.nidx <> " + m_stockMoveNidx;
            }

            
            sQry += " UNION ALL";
            // Stock edits with a positive quantity add stock at the price stored on the edit, or
            // at the buy price when that price is 0.
            sQry += " SELECT 3 AS part, s.pcode, s.scode AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            if (m_bSetYn == false)
            {
                sQry += " and p.code = " + _sPcode;
            }
            else
            {
                sQry += " AND p.code in ( select child_pcode from product_set as pset where pset.parent_pcode = " + _sPcode + ")";
            }
            sQry += " AND s.qty > 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1 ";

            
            sQry += " UNION ALL";
            // Sale lines with a negative quantity (returns) come back into stock as a positive
            // quantity, priced at the stored cost_amt divided by the stored qty. Example: cost_amt
            // -200 on qty -2 gives price 100.
            sQry += " SELECT 5 AS part, d.pcode, d.scode, d.qty * -1 as qty,(d.cost_amt / d.qty) as price, s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " FROM ((sale_m AS s";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code and p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and p.code = " + _sPcode;
            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;



            sQry += " UNION ALL";
            sQry += " SELECT ";
            // Returned set components get price 0, which the outer select turns into the office
            // buy price for that component.
            sQry += " 5 as part,  t.pcode as pcode, d.scode, t.qty * -1 as qnt, 0 as price, s.dealdate, s.midx as midx, t.seq as seq ";
            sQry += " FROM (((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m as p on p.code = t.pcode) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND t.pcode = " + _sPcode;
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " AND d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;


            sQry += " ) as m";
            sQry += " inner join product_d as pd on (m.pcode = pd.pcode and pd.ocode = " + _iOcode.ToString() + ")";
            // The sort matches the one ProdCalc_FiFo uses in Select, so the table is already in
            // FIFO order per product and storehouse.
            sQry += " order by m.pcode, m.scode, m.dealdate, m.part, m.midx, m.seq";

            try
            {
                inTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return inTable;
        }

        /// <summary>
        /// 출고 종전건 읽어오기
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sPcode"></param>
        /// <param name="_sLastMon"></param>
        /// <returns></returns>
        private static DataTable GetOutBeforeDataTable(int _iOcode, string _sDataFrom, string _sDataTo, string _sPcode, string _sLastMon = "0")
        {
            DataTable bTable = null;

            string sQry = string.Empty;

            sQry = string.Empty;
            // Sums outward quantity per product and storehouse for each source, from the range
            // start to _sDataTo: negative opening balances (negated), sales, moves out, negative
            // edits (negated), purchase returns (negated), set-purchase component returns
            // (negated) and set components sold. Callers draw each sumqnt off the inward rows.
            sQry = " select 0 as part, pcode, scode, ";
            sQry += " ifnull(sum(qty) ,0) * -1 as sumqnt ";
            sQry += " from stock_begin ";
            sQry += " where ";
            sQry += " yyyymm = " + _sLastMon;
            sQry += " and pcode = " + _sPcode;
            sQry += " and ocode = " + _iOcode.ToString();
            sQry += " and qty < 0 ";
            sQry += " group by pcode, scode ";

            sQry += " UNION ALL";
            sQry += "  select";
            sQry += " 1 as part, d.pcode, d.scode, ";
            sQry += " ifnull(sum(d.qty) ,0) as sumqnt";
            sQry += " from (((sale_m as s";
            sQry += " inner join sale_d as d on s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and m.code = " + _sPcode;
            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 2 AS part, s.pcode, s.scode_o as scode, ";
            sQry += " IFNULL(sum(s.qty),0) as sumqnt ";
            sQry += " from stock_move AS s ";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and p.code = " + _sPcode;
            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_o = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            // The excluded move is removed on the sending side as well, which keeps both sides of
            // that move out of the calculation.
            if (m_stockMoveNidx != 0)
            {
                sQry += " AND s.nidx <> " + m_stockMoveNidx;
            }

            sQry += " GROUP BY s.pcode, s.scode_o";

            sQry += " UNION ALL";
            sQry += " SELECT 3 AS part, s.pcode, s.scode as scode, ";
            sQry += " IFNULL(sum(s.qty * -1),0) as sumqnt";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and p.code = " + _sPcode;
            sQry += " AND s.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            sQry += " GROUP BY s.pcode, s.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, d.pcode, d.scode, ";
            // Purchase returns are summed as stored and then negated, so a total of -5 becomes 5
            // units that left stock.
            sQry += " IFNULL(SUM(d.qty) * -1,0) AS sumqnt ";
            sQry += " FROM ((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and p.code = " + _sPcode;
            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            sQry += " GROUP BY d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, t.pcode, d.scode, ";
            sQry += " IFNULL(SUM(t.qty) * -1,0) AS sumqnt ";
            sQry += " FROM (((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 2)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and p.code = " + _sPcode;
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            sQry += " GROUP BY t.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT ";
            // Set components sold are summed by component code and the parent line's storehouse.
            sQry += " 1 as part, t.pcode as pcode, d.scode, ";
            sQry += " ifnull(sum(t.qty),0) as sumqnt ";
            sQry += " FROM ((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and t.pcode = " + _sPcode;
            sQry += " and t.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by t.pcode, d.scode";

            // The ordinals in the order by are scode (3) and part (1), so rows group by product
            // and storehouse, with opening shortages first in each group.
            sQry += " order by pcode, 3, 1";

            try
            {
                // A failed query is passed to GMod.ExceptionCommon and the method returns null,
                // and callers then skip the earlier-outward step.
                bTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return bTable;
        }



        /// <summary>
        /// 출고 자료 읽어 오기 - 사무소단위
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sLastMon"></param>
        private static DataTable GetInDataTable_Office(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon)
        {
            string sQry = string.Empty;
            DataTable inTable = null;

            // 조회 구문
            sQry = "";
            // The same union as GetInDataTable, covering every product of the office with no set
            // check. This union has no branch for purchases of set components through buy_d_set.
            sQry = " select m.part, m.pcode, m.scode, m.qty, ";
            sQry += " if(m.part <> 1 AND m.price = 0, pd.buyprice, m.price) AS price, ";
            sQry += " m.dealdate, m.midx, m.seq ";
            sQry += " from ";
            sQry += " (select ";
            sQry += " 0 as part, s.pcode, s.scode, s.qty, s.price , ";
            sQry += " date_format('1000-01-01','%Y-%m-%d') as dealdate,";
            sQry += " s.nidx as midx, 0 as seq";
            sQry += " from stock_begin as s";
            sQry += " inner join product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " where";
            sQry += " s.yyyymm = " + _sLastMon;
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            sQry += " and s.qty >= 0";
            sQry += " union all";
            sQry += " select ";
            sQry += " 1 as part, d.pcode, d.scode, d.qty ";
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
            {
                sQry += " ,((d.tot_amt - d.vat)/d.qty) as price ";
            }
            else
            {
                sQry += " ,(d.tot_amt/d.qty) as price ";
            }
            sQry += " ,s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " from (((buy_m as s";
            sQry += " inner join buy_d as d on s.midx = d.midx)";
            sQry += " inner join product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";

            sQry += " UNION ALL";
            // The receiving side of moves for all products. The move in m_stockMoveNidx is still
            // left out.
            sQry += " SELECT 2 AS part, s.pcode, s.scode_i AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_move AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_i = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1";
            if (m_stockMoveNidx != 0)
            {
                sQry += " AND s.nidx <> " + m_stockMoveNidx;
            }


            sQry += " UNION ALL";
            sQry += " SELECT 3 AS part, s.pcode, s.scode AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND s.qty > 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1 ";


            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, d.pcode, d.scode, d.qty * -1 as qty,(d.cost_amt / d.qty) as price, s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " FROM ((sale_m AS s";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code and p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;



            sQry += " UNION ALL";
            sQry += " SELECT ";
            // Returned set components are read for any component product, and their price of 0
            // becomes the office buy price in the outer select.
            sQry += " 5 as part,  t.pcode as pcode, d.scode, t.qty * -1 as qnt, 0 as price, s.dealdate, s.midx as midx, t.seq as seq ";
            sQry += " FROM (((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m as p on p.code = t.pcode) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " AND d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;


            sQry += " ) as m";
            sQry += " inner join product_d as pd on (m.pcode = pd.pcode and pd.ocode = " + _iOcode.ToString() + ")";
            sQry += " order by m.pcode, m.scode, m.dealdate, m.part, m.midx, m.seq";

            try
            {
                inTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return inTable;
        }

        /// <summary>
        /// 출고 종전건 읽어오기 - 사무소 단위
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sLastMon"></param>
        private static DataTable GetOutBeforeDataTable_Office(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon = "0")
        {
            DataTable bTable = null;

            string sQry = string.Empty;

            sQry = string.Empty;
            // The same sums as GetOutBeforeDataTable, over every product of the office. This union
            // has no branch for set-purchase component returns.
            sQry = " select 0 as part, pcode, scode, ";
            sQry += " ifnull(sum(qty) ,0) * -1 as sumqnt ";
            sQry += " from stock_begin ";
            sQry += " where ";
            sQry += " yyyymm = " + _sLastMon;
            sQry += " and ocode = " + _iOcode.ToString();
            sQry += " and qty < 0 ";
            sQry += " group by pcode, scode ";

            sQry += " UNION ALL";
            sQry += "  select";
            sQry += " 1 as part, d.pcode, d.scode, ";
            sQry += " ifnull(sum(d.qty) ,0) as sumqnt";
            sQry += " from (((sale_m as s";
            sQry += " inner join sale_d as d on s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 2 AS part, s.pcode, s.scode_o as scode, ";
            sQry += " IFNULL(sum(s.qty),0) as sumqnt ";
            sQry += " from stock_move AS s ";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_o = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            if (m_stockMoveNidx != 0)
            {
                sQry += " AND s.nidx <> " + m_stockMoveNidx;
            }

            sQry += " GROUP BY s.pcode, s.scode_o";

            sQry += " UNION ALL";
            sQry += " SELECT 3 AS part, s.pcode, s.scode as scode, ";
            sQry += " IFNULL(sum(s.qty * -1),0) as sumqnt";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND s.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            sQry += " GROUP BY s.pcode, s.scode";

            sQry += " UNION ALL";
            // Purchase returns for all set_yn 0 products, negated to positive outward quantities.
            sQry += " SELECT 5 AS part, d.pcode, d.scode, ";
            sQry += " IFNULL(SUM(d.qty) * -1,0) AS sumqnt ";
            sQry += " FROM ((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            sQry += " GROUP BY d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT ";
            sQry += " 1 as part, t.pcode as pcode, d.scode, ";
            sQry += " ifnull(sum(t.qty),0) as sumqnt ";
            sQry += " FROM ((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " and t.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by t.pcode, d.scode";

            sQry += " order by pcode, 3, 1";

            try
            {
                bTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return bTable;
        }


        /// <summary>
        /// 출고건 자료 가져오기
        /// </summary>
        /// <param name="_scode"></param>
        /// <param name="_pcode"></param>
        /// <param name="_ccode"></param>
        /// <param name="_dealdate"></param>
        /// <param name="_midx"></param>
        /// <param name="_seq"></param>
        /// <returns></returns>
        private static DataTable GetReturnDataTable(int _scode, int _pcode, int _ccode, string _dealdate, int _midx, int _seq, int _ocode)
        {
            DataTable originTable = null;
            DataTable table = null;

            string sQry = string.Empty;

            bool bOrigin = false;

            // 원 매출건이 존재하는지 본다
            sQry = string.Empty;
            sQry = "";
            // First checks whether the sale line points at an original line through a nonzero
            // origin_midx and origin_seq.
            sQry = " select a.origin_midx, a.origin_seq from sale_d as a ";
            sQry += " where  ";
            sQry += " a.midx = " + _midx;
            sQry += " and a.seq = " + _seq;
            sQry += " and a.origin_midx <> 0 ";
            sQry += " and a.origin_seq <> 0 ";

            originTable = GVar.Db.GetDataTable(sQry);

            // 원 매출건에 대한 해당 창고의 원 매출건이 재고에 중간 원 매출건의 재고가 있다면 where문의 midx를 변경 해줌
            while (true)
            {
                sQry = string.Empty;
                if (originTable != null)
                {
                    // With exactly one original reference, the query looks for that original line
                    // in the given storehouse.
                    if (originTable.Rows.Count == 1)
                    {
                        bOrigin = true;
                        sQry = "";
                        sQry = " select s.midx, d.seq as seq from sale_m as s";
                        sQry += " inner join sale_d as d on s.midx = d.midx";
                        sQry += " where";
                        sQry += " s.midx = " + originTable.Rows[0]["origin_midx"];
                        sQry += " and d.seq = " + originTable.Rows[0]["origin_seq"];
                        sQry += " and d.scode = " + _scode;
                        sQry += " order by s.midx desc";
                    }
                    else
                    {
                        sQry = "";
                        // Otherwise the query takes earlier sales of the same office, storehouse,
                        // product and customer with a positive quantity, dated before _dealdate.
                        // It returns one row per sale with its highest seq, newest midx first.
                        sQry = " select s.midx, max(d.seq) as seq from sale_m as s";
                        sQry += " inner join sale_d as d on s.midx = d.midx";
                        sQry += " where";
                        sQry += " s.ocode = " + _ocode.ToString();
                        sQry += " and d.scode = " + _scode;
                        sQry += " and d.pcode = " + _pcode;
                        sQry += " and s.ccode = " + _ccode;
                        sQry += " and s.dealdate < '" + _dealdate + "'";
                        sQry += " and d.qty > 0";
                        sQry += " group by s.midx";
                        sQry += " order by s.midx desc";
                    }
                }
                else
                {
                    sQry = "";
                    sQry = " select s.midx, max(d.seq) as seq from sale_m as s";
                    sQry += " inner join sale_d as d on s.midx = d.midx";
                    sQry += " where";
                    sQry += " s.ocode = " + _ocode.ToString();
                    sQry += " and d.scode = " + _scode;
                    sQry += " and d.pcode = " + _pcode;
                    sQry += " and s.ccode = " + _ccode;
                    sQry += " and s.dealdate < '" + _dealdate + "'";
                    sQry += " and d.qty > 0";
                    sQry += " group by s.midx";
                    sQry += " order by s.midx desc";
                }


                try
                {
                    table = GVar.Db.GetDataTable(sQry);
                }
                catch (Exception ex)
                {
                    GMod.ExceptionCommon(ex);
                    return null;
                }

                // If the original line is not in this storehouse, the loop runs once more with
                // originTable cleared, which picks the fallback query. An empty result on that
                // pass returns null, so the loop runs at most twice.
                if (table.Rows.Count == 0)
                {
                    if (bOrigin)
                    {
                        bOrigin = false;
                        originTable = null;
                        table = null;
                        continue;
                    }
                    else
                    {
                        return null;
                    }
                }

                // A non-empty result ends the loop, whichever query produced it.
                break;
            }            

            // The caller gets every matching row, newest midx first.
            return table;
        }





        ///----------------------------------------------------------------------------------
        /// <summary>
        ///     한 품목에 대한 재고운영단위 별 판매단가/판매건수 계산 </summary>
        ///
        /// <param name="_dtBasedate">  The dt basedate. </param>
        /// <param name="_iOcode">      The i ocode. </param>
        /// <param name="_sPcode">      The s pcode. </param>
        ///----------------------------------------------------------------------------------
        public static bool GetProdCalc_FiFo_Unit(DateTime _dtBasedate, int _iOcode, string _sPcode)
        {
            // The product code is normalised as in GetProdCalc_FiFo, because it is spliced into
            // the queries and updates below.
            _sPcode = ToSqlNumber(_sPcode);
            // This mode never leaves a move out.
            m_stockMoveNidx = 0;
            string sAddDate = GMod.AddDay(_dtBasedate, -1);

            // The result tables are cleared but not filled by this mode. Its outcome goes to
            // sale_d, sale_d_set, stock_move and stock_edit.
            m_ReturnTable = null;
            m_TempTable = null;

            // 계산 될 출고건의 정비원가 값을 0으로 만든다. 
            if (SetProdHiddenZero(sAddDate) == false)
            {
                // false only when the first zeroing update returns a negative count.
                return false;
            }            

            ProdCalc_FiFo_Unit(_dtBasedate, _iOcode, _sPcode);

            // Returns true even when the day had no outward rows and nothing was written.
            return true;
        }


        /// <summary>
        /// 재고운영단위별 판매단가 적용(FIFO)
        /// </summary>
        /// <param name="_dtBasedate"></param>
        /// <param name="_iOcode"></param>
        /// <param name="_sPcode"></param>
        private static void ProdCalc_FiFo_Unit(DateTime _dtBasedate, int _iOcode, string _sPcode)

        {
            string sQry, sDataFrom, sDataTo, sDataLastMon, sWhere, sTemp;
            string sPcodeBef, sScodeBef, sMainType;
            double dPriceTmp, dQty, dQty2, dCost, dOrgQty, dLastPrice;

            int iOcode = _iOcode;
            string sPcode = _sPcode;

            // sDataTo is the base date itself. Inward rows include the base day, so stock received
            // that day can be drawn, while earlier outward sums stop at the previous day.
            sDataTo = _dtBasedate.ToString("yyyy-MM-dd");
            string sLastDay = GMod.AddDay(_dtBasedate, -1);      // 전일 return

            DataTable outTable = null; // 출고
            DataTable inTable = null;        // 입고
            DataTable outbTable = null;   // 출고종전

            // 마지막 마감일자 가져오기
            sTemp = Fenvonix.DbObject.Options.GetLastBeginMonth(GVar.Db, _dtBasedate);

            // 마지막 마감일자 세팅
            sDataLastMon = string.Empty;
            if (sTemp != "0000-00")
            {
                sDataLastMon = sTemp.Replace("-", "");
                sDataFrom = sTemp + "-01";
            }
            else
            {
                sDataLastMon = "0";
                sDataFrom = "0000-00-00";
            }

            // 각 출고 테이블(출고자재, -입고자재) 불러오기
            outTable = GetOutDataTable(iOcode, sDataTo, sPcode);
            // Without outward rows for the day there is nothing to cost, and the zeroing update
            // further down does not run either.
            if (outTable == null) { return; }

            // 각 입고 테이블(입고자재, 이동재고, 재고수정) 불러오기
            inTable = GetInDataTable(iOcode, sDataFrom, sDataTo, sDataLastMon, sPcode);

            // 출고 종전 테이블 불러오기
            outbTable = GetOutBeforeDataTable(iOcode, sDataFrom, sLastDay, sPcode, sDataLastMon);

            // 출고 종전건 처리 
            if (outbTable != null)
            {
                for (int ibRow = 0; ibRow < outbTable.Rows.Count; ibRow++)
                {
                    DataRow outbRow = outbTable.Rows[ibRow];

                    // 출고종전 수량        
                    dQty = (double)outbRow["sumqnt"];

                    sWhere = string.Empty;
                    sWhere = "pcode = " + outbRow["pcode"].ToString();
                    sWhere += " and scode = " + outbRow["scode"].ToString();
                    sWhere += " and qty > 0";
                    // Earlier outward quantity is drawn off the inward rows as in ProdCalc_FiFo. A
                    // shortage is not recorded here, so the day's rows start from whatever stock
                    // is left.
                    DataRow[] inrows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (inrows.Length > 0)
                    {
                        dQty2 = 0;
                        for (int iloop = 0; iloop < inrows.Length; iloop++)
                        {
                            dQty2 = (double)inrows[iloop]["qty"];
                            if (dQty <= dQty2)
                            {
                                dQty2 = dQty;
                            }

                            inrows[iloop]["qty"] = (double)inrows[iloop]["qty"] - dQty2;
                            dQty -= dQty2;

                            if (dQty == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            inTable.AcceptChanges();

            // -1 means no price has been seen yet for the current product and storehouse.
            dLastPrice = -1;
            sPcodeBef = string.Empty;
            sScodeBef = string.Empty;

            // 기준일 출고건의 정비원가를 0으로 만든다.
            sQry = string.Empty;
            // Zeroes the base day's sale costs for this product and office before new costs are
            // written. The set-component branch below adds to cost_amt, so without this a rerun
            // would stack on the previous result.
            sQry = " update sale_m as a ";
            sQry += " inner join sale_d as b on a.midx = b.midx ";
            sQry += " set ";
            sQry += " b.cost_amt = 0 ";
            sQry += ",b.data_updated = b.data_updated ";
            sQry += " where ";
            sQry += " a.dealdate = '" + sDataTo + "'";
            sQry += " AND b.pcode = " + sPcode;
            sQry += " AND b.qty <> 0 ";
            sQry += " AND a.ocode = " + iOcode.ToString();
            sQry += " AND b.pcode <> 1";
            // The affected-row count of this update is not checked.
            GVar.Db.ExecuteNonQuery(sQry);

            // 출고건 outTable 돌면서 정비원가 처리
            for (int ioutRow = 0; ioutRow < outTable.Rows.Count; ioutRow++)
            {
                DataRow outRow = outTable.Rows[ioutRow];

                // 제품 또는 창고가 바뀌면 최종 단가를 초기화한다.
                if (sPcodeBef != outRow["pcode"].ToString() || sScodeBef != outRow["scode"].ToString())
                {
                    // Rows arrive sorted by product and storehouse, so a change in either starts a
                    // fresh last price.
                    dLastPrice = -1;
                    sPcodeBef = outRow["pcode"].ToString();
                    sScodeBef = outRow["scode"].ToString();
                }

                // dOrgQty keeps the full quantity, because dQty is consumed by the FIFO walk while
                // moves and edits need the per-unit price.
                dQty = (double)outRow["qty"]; // 출고 수량
                dOrgQty = dQty;
                dCost = 0;
                sMainType = outRow["maintype"].ToString();

                // A sale row with a negative quantity is a return. It is costed at the office buy
                // price and draws no stock.
                if (dQty < 0 && sMainType == "1")
                {
                    // 반품 출고는 매입단가를 적용한다.
                    dLastPrice = (double)outRow["bprice"];
                    // Example: -2 at a buy price of 50 gives a cost of -100.
                    dCost = dLastPrice * dQty;

                    sWhere = string.Empty;
                    sWhere = "midx = " + outRow["midx"]?.ToString();
                    sWhere += " and seq = " + outRow["seq"]?.ToString();
                    sWhere += " and part = 5";
                    // The matching part 5 inward row, which holds the returned units in inTable,
                    // takes the same buy price, so later draws in this run cost those units at it.
                    DataRow[] retrows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (retrows.Length > 0)
                    {
                        retrows[0]["price"] = dLastPrice;
                        inTable.AcceptChanges();
                    }
                }
                else
                {
                    sWhere = string.Empty;
                    sWhere = " qty > 0";
                    sWhere += " and pcode = " + outRow["pcode"].ToString();
                    sWhere += " and scode = " + outRow["scode"].ToString();
                    // Stock still held for this product and storehouse, oldest first, including
                    // what was received on the base day.
                    DataRow[] inrows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (inrows.Length == 0)
                    {
                        // 남은 재고가 없으면 최종 입고단가(없으면 매입단가)를 적용한다.
                        sWhere = string.Empty;
                        sWhere = "pcode = " + outRow["pcode"].ToString();
                        sWhere += " and scode = " + outRow["scode"].ToString();
                        // With no stock left, the newest inward row for the pair by dealdate gives
                        // the price, even if it is fully drawn. Example: 3 units with a last
                        // inward price of 80 cost 240.
                        DataRow[] lastrows = inTable.Select(sWhere, "pcode, scode, dealdate desc");
                        if (lastrows.Length == 0)
                        {
                            // With no inward row at all, the office buy price is used.
                            dLastPrice = (double)outRow["bprice"];
                        }
                        else
                        {
                            dLastPrice = (double)lastrows[0]["price"];
                        }

                        dCost += dLastPrice * dQty;
                    }
                    else
                    {
                        dQty2 = 0;
                        for (int iloop = 0; iloop < inrows.Length; iloop++)
                        {
                            dQty2 = (double)inrows[iloop]["qty"];
                            // The units taken from this row are capped at what is still owed, and
                            // the cost grows by this row's price times those units.
                            if (dQty <= dQty2)
                            {
                                dQty2 = dQty;
                            }

                            if ((double)inrows[iloop]["qty"] > 0)
                            {
                                // Example: 6 units against 4 at 100 and 5 at 120 cost 400 + 240 =
                                // 640 and leave the second row at 3.
                                dCost += (double)inrows[iloop]["price"] * dQty2;
                                // The price of the last row drawn is remembered for any overflow
                                // and for later rows of the same pair.
                                dLastPrice = (double)inrows[iloop]["price"];
                            }
                            else if (dLastPrice > 0)
                            {
                                dCost += dLastPrice * dQty;
                            }

                            inrows[iloop]["qty"] = (double)inrows[iloop]["qty"] - dQty2;
                            // The lowered quantity stays in inTable, so the next outward row of
                            // the day draws from what remains.
                            inTable.AcceptChanges();
                            dQty -= dQty2;

                            if (dQty == 0)
                            {
                                break;
                            }
                        }

                        // 재고보다 많이 출고된 수량
                        if (dQty > 0)
                        {
                            // Units beyond the stock are costed at the last drawn row's price, or
                            // at the buy price if no price was seen for the pair. Example: 10
                            // units against only 4 at 100 cost 400 + 6 × 100 = 1000.
                            if (dLastPrice == -1)
                            {
                                dLastPrice = (double)outRow["bprice"];
                            }

                            dCost += dLastPrice * dQty;
                        }
                    }
                }

                // The cost is written according to the source type. Type 5 rows (purchase returns)
                // draw stock above, but no case writes a cost for them.
                switch (sMainType)
                {
                    // ///////////////////////////////////////////////
                    // 출고에 대한 처리
                    // ///////////////////////////////////////////////
                    case "1":
                        // A zero cost, for example when every price found was 0, falls back to
                        // quantity times buy price.
                        if (dCost == 0)
                        {
                            dCost = (double)outRow["qty"] * (double)outRow["bprice"];
                        }

                        // pcode differing from setcode marks a component of a sold set. Its cost
                        // is added to the parent sale_d line, so several components accumulate
                        // there, and it is also stored on the component's own sale_d_set row.
                        if (outRow["pcode"].ToString() != outRow["setcode"].ToString())
                        {
                            sQry = string.Empty;
                            sQry = " update sale_d set";
                            sQry += " cost_amt = cost_amt + " + dCost.ToString();
                            sQry += ",data_updated = data_updated ";
                            sQry += " where ";
                            sQry += " midx = " + outRow["midx"]?.ToString();
                            sQry += " and seq = " + outRow["seq"]?.ToString();
                            GVar.Db.ExecuteNonQuery(sQry);

                            sQry = string.Empty;
                            sQry = " update sale_d_set set";
                            sQry += " cost_amt = " + dCost.ToString();
                            sQry += " where ";
                            sQry += " midx = " + outRow["midx"]?.ToString();
                            sQry += " and seq = " + outRow["seq"]?.ToString();
                            sQry += " and pcode = " + outRow["pcode"]?.ToString();
                            GVar.Db.ExecuteNonQuery(sQry);
                        }
                        else
                        {
                            sQry = string.Empty;
                            sQry = " update sale_d set";
                            // An ordinary sale line has its cost overwritten.
                            sQry += " cost_amt = " + dCost.ToString();
                            sQry += ",data_updated = data_updated ";
                            sQry += " where ";
                            sQry += " midx = " + outRow["midx"]?.ToString();
                            sQry += " and seq = " + outRow["seq"]?.ToString();
                            GVar.Db.ExecuteNonQuery(sQry);
                        }

                        break;

                    // ///////////////////////////////////////////////
                    // 이동에 대한 처리
                    // ///////////////////////////////////////////////
                    case "2":
                        // A move gets a unit price: total cost divided by the moved quantity,
                        // rounded to the configured number of decimals. Example: 640 for 6 units
                        // with two decimals gives 106.67.
                        dPriceTmp = Math.Round((dCost / dOrgQty), GVar.ConfigDB.OptPriceDecNum);

                        sQry = string.Empty;
                        sQry = " update stock_move set";
                        sQry += " price = " + dPriceTmp.ToString();
                        sQry += " where ";
                        sQry += " nidx = " + outRow["midx"]?.ToString();
                        // The price condition lets the update touch the row only when the price
                        // actually changes, so the affected-row count shows whether inTable must
                        // follow.
                        sQry += " and price <> " + dPriceTmp.ToString();

                        if (GVar.Db.ExecuteNonQuery(sQry) > 0)
                        {
                            sWhere = string.Empty;
                            sWhere = "midx = " + outRow["midx"]?.ToString();
                            sWhere += " and part = 2";
                            // When the same move also appears as a part 2 inward row of this
                            // office with the same nidx, that row takes the new price for later
                            // draws in this run.
                            DataRow[] moverows = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");

                            if (moverows.Length > 0)
                            {
                                moverows[0]["price"] = dPriceTmp;
                                inTable.AcceptChanges();
                            }
                        }

                        break;

                    // ///////////////////////////////////////////////
                    // 수정에 대한 처리
                    // ///////////////////////////////////////////////
                    case "3":
                        sQry = string.Empty;
                        sQry = " update stock_edit set";
                        // An edit's price is the cost per unit, rounded the same way, and it is
                        // written whether or not it changed.
                        sQry += " price =" + Math.Round((dCost / dOrgQty), GVar.ConfigDB.OptPriceDecNum).ToString();
                        sQry += " where ";
                        sQry += " nidx = " + outRow["midx"]?.ToString();

                        GVar.Db.ExecuteNonQuery(sQry);

                        break;
                }
            }
        }

        /// <summary>
        /// 사무소 단위 재고원가 정산
        /// </summary>
        /// <param name="_dtBasedate"></param>
        /// <param name="_iOcode"></param>
        public static void GetProdCalc_FiFo_Office_New(DateTime _dtBasedate, int _iOcode, ref DataTable _dtTemp, ref DataTable _dtAddTemp)
        {
            // The ref tables are cleared before the run. Unlike the other entries, this mode
            // zeroes no sale costs.
            _dtTemp = null;            
            _dtAddTemp = null;
            // Sets the static move filter to 0, which the outward query reads.
            m_stockMoveNidx = 0;

            ProdCalc_FiFo_Office_New(_dtBasedate, _iOcode, ref _dtTemp, ref _dtAddTemp);
        }

        /// <summary>
        /// 사무소단위별 판매단가 적용(FIFO)
        /// </summary>
        /// <param name="_dtBasedate"></param>
        /// <param name="_iOcode"></param>
        /// <param name="_dtTemp"></param>
        private static void ProdCalc_FiFo_Office_New(DateTime _dtBasedate, int _iOcode, ref DataTable _dtTemp, ref DataTable _dtAddTemp)
        {
            int iOcode = _iOcode;

            _dtTemp = null;
            _dtAddTemp = null;

            // Both queries end on the day before the base date, so the returned rows describe
            // stock at the end of that day.
            string sLastDay = GMod.AddDay(_dtBasedate, -1);      // 전일 return

            string sTemp, sDataFrom, sDataLastMon, sWhere;
            double dQty, dQty2;

            DataTable inTable = null;        // 입고
            DataTable outbTable = null;   // 출고종전

            // 마지막 마감일자 가져오기
            sTemp = Fenvonix.DbObject.Options.GetLastBeginMonth(GVar.Db, _dtBasedate);

            // 마지막 마감일자 세팅
            sDataLastMon = string.Empty;
            if (sTemp != "0000-00")
            {
                sDataLastMon = sTemp.Replace("-", "");
                sDataFrom = sTemp + "-01";
            }
            else
            {
                sDataLastMon = "0";
                sDataFrom = "0000-00-00";
            }

            // 각 입고 테이블(입고자재, 이동재고, 재고수정) 불러오기
            inTable = GetInDataTable_Office_New(iOcode, sDataFrom, sLastDay, sDataLastMon);
            // Clone copies the schema only, so _dtAddTemp starts empty with the same columns as
            // inTable and can be read alongside _dtTemp.
            _dtAddTemp = inTable.Clone();

            // 출고 종전 테이블 불러오기
            outbTable = GetOutBeforeDataTable_Office_New(iOcode, sDataFrom, sLastDay, sDataLastMon);  // 출고 종전 내역

            // 출고 종전분 기준으로 Out 
            if (outbTable != null)
            {
                for (int ibRow = 0; ibRow < outbTable.Rows.Count; ibRow++)
                {
                    DataRow outbRow = outbTable.Rows[ibRow];

                    // 출고종전 수량        
                    dQty = (double)outbRow["sumqnt"];

                    sWhere = string.Empty;
                    sWhere = "pcode = " + outbRow["pcode"].ToString();
                    sWhere += " and scode = " + outbRow["scode"].ToString();
                    sWhere += " and qty > 0";
                    // Same FIFO draw as ProdCalc_FiFo: the oldest rows with stock are lowered
                    // first.
                    DataRow[] drInRow = inTable.Select(sWhere, "pcode, scode, dealdate, part, midx, seq");
                    if (drInRow.Length > 0)
                    {
                        dQty2 = 0;
                        for (int iloop = 0; iloop < drInRow.Length; iloop++)
                        {
                            dQty2 = (double)drInRow[iloop]["qty"];
                            if (dQty <= dQty2)
                            {
                                dQty2 = dQty;
                            }

                            drInRow[iloop]["qty"] = (double)drInRow[iloop]["qty"] - dQty2;
                            dQty -= dQty2;

                            if (dQty == 0)
                            {
                                break;
                            }
                        }
                    }

                    // 음재고의 경우 
                    if (dQty > 0)
                    {
                        // Shortages become separate rows instead of being merged: part 0, negative
                        // qty, price 0, no date, midx and seq 0. Example: 7 owed against only 5 in
                        // stock adds a row with qty -2.
                        DataRow dr = _dtAddTemp.NewRow();
                        dr["part"] = 0;
                        dr["pcode"] = outbRow["pcode"].ToString();
                        dr["scode"] = outbRow["scode"].ToString();
                        dr["qty"] = dQty * -1;
                        dr["price"] = 0;
                        dr["dealdate"] = DBNull.Value;
                        dr["midx"] = 0;
                        dr["seq"] = 0;
                        _dtAddTemp.Rows.Add(dr);
                    }
                }
            }

            // Both tables are committed in memory only. This mode changes no database rows.
            _dtAddTemp.AcceptChanges();
            inTable.AcceptChanges();
            // _dtTemp gets a Copy of all the inward rows after the draw, including rows drawn down
            // to 0.
            _dtTemp = inTable.Copy();
        }

        /// <summary>
        /// 입고, 이동, 수정 자료 읽어오기
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sLastMon"></param>
        private static DataTable GetInDataTable_Office_New(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon)
        {
            string sQry = string.Empty;
            DataTable inTable = null;

            // 조회 구문
            sQry = "";
            // The same union as GetInDataTable_Office, with one more branch for the components of
            // purchased sets, and with no move left out.
            sQry = " select m.part, m.pcode, m.scode, m.qty, ";
            sQry += " if(m.part <> 1 AND m.price = 0, pd.buyprice, m.price) AS price, ";
            sQry += " m.dealdate, m.midx, m.seq ";
            sQry += " from ";
            sQry += " (select ";
            sQry += " 0 as part, s.pcode, s.scode, s.qty, s.price , ";
            sQry += " date_format('1000-01-01','%Y-%m-%d') as dealdate,";
            sQry += " s.nidx as midx, 0 as seq";
            sQry += " from stock_begin as s";
            sQry += " inner join product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " where";
            sQry += " s.yyyymm = " + _sLastMon;
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            sQry += " and s.qty >= 0";
            sQry += " union all";
            sQry += " select ";
            sQry += " 1 as part, d.pcode, d.scode, d.qty ";
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
            {
                sQry += " ,((d.tot_amt - d.vat)/d.qty) as price ";
            }
            else
            {
                sQry += " ,(d.tot_amt/d.qty) as price ";
            }
            sQry += " ,s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " from (((buy_m as s";
            sQry += " inner join buy_d as d on s.midx = d.midx)";
            sQry += " inner join product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";

            sQry += " UNION ALL";
            sQry += " select ";
            sQry += " 1 as part, t.pcode, d.scode, t.qty ";
            if (GVar.ConfigDB.GetValue("정비이익계산_매입원가부가세포함", false.ToString()) == false.ToString())
            {
                sQry += " ,((d.tot_amt - d.vat)/t.qty) as price ";
            }
            else
            {
                sQry += " ,(d.tot_amt/t.qty) as price ";
            }
            sQry += " ,s.dealdate, s.midx as midx, t.seq as seq";
            sQry += " from ((((buy_m as s";
            sQry += " inner join buy_d as d on s.midx = d.midx)";
            sQry += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 2)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and t.qty > 0";
            // Only component rows with a positive product code are read.
            sQry += " and t.pcode > 0";

            sQry += " UNION ALL";
            // Moves into this office are read in full here. This path never excludes a move.
            sQry += " SELECT 2 AS part, s.pcode, s.scode_i AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_move AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_i = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1";
            
            sQry += " UNION ALL";
            sQry += " SELECT 3 AS part, s.pcode, s.scode AS scode, s.qty AS qty, s.price as price, s.dealdate, s.nidx as midx, 0 as seq";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m AS p ON (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND s.qty > 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND s.pcode <> 1 ";
            
            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, d.pcode, d.scode, d.qty * -1 as qty,(d.cost_amt / d.qty) as price, s.dealdate, s.midx as midx, d.seq as seq";
            sQry += " FROM ((sale_m AS s";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code and p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            


            sQry += " UNION ALL";
            sQry += " SELECT ";
            sQry += " 5 as part,  t.pcode as pcode, d.scode, t.qty * -1 as qnt, 0 as price, s.dealdate, s.midx as midx, t.seq as seq ";
            sQry += " FROM (((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m as p on p.code = t.pcode) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1 ";
            sQry += " AND d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;


            sQry += " ) as m";
            sQry += " inner join product_d as pd on (m.pcode = pd.pcode and pd.ocode = " + _iOcode.ToString() + ")";
            sQry += " order by m.pcode, m.scode, m.dealdate, m.part, m.midx, m.seq";

            try
            {
                inTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return inTable;
        }

        /// <summary>
        /// 출고 종전건 읽어오기 - 사무소 단위
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <param name="_sDataFrom"></param>
        /// <param name="_sDataTo"></param>
        /// <param name="_sLastMon"></param>
        private static DataTable GetOutBeforeDataTable_Office_New(int _iOcode, string _sDataFrom, string _sDataTo, string _sLastMon = "0")
        {
            DataTable bTable = null;

            string sQry = string.Empty;

            sQry = string.Empty;
            // The same sums as GetOutBeforeDataTable_Office, plus returns of set-purchase
            // components through buy_d_set.
            sQry = " select 0 as part, pcode, scode, ";
            sQry += " ifnull(sum(qty) ,0) * -1 as sumqnt ";
            sQry += " from stock_begin ";
            sQry += " where ";
            sQry += " yyyymm = " + _sLastMon;
            sQry += " and ocode = " + _iOcode.ToString();
            sQry += " and qty < 0 ";
            sQry += " group by pcode, scode ";

            sQry += " UNION ALL";
            sQry += "  select";
            sQry += " 1 as part, d.pcode, d.scode, ";
            sQry += " ifnull(sum(d.qty) ,0) as sumqnt";
            sQry += " from (((sale_m as s";
            sQry += " inner join sale_d as d on s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS m ON (d.pcode = m.code AND m.set_yn = 0)) ";
            sQry += " inner join product_d as p on (m.code = p.pcode and p.ocode = " + _iOcode.ToString() + "))";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " and d.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 2 AS part, s.pcode, s.scode_o as scode, ";
            sQry += " IFNULL(sum(s.qty),0) as sumqnt ";
            sQry += " from stock_move AS s ";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND s.qty <> 0 ";
            sQry += " AND s.ocode_o = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            // m_stockMoveNidx is zero on this path, because GetProdCalc_FiFo_Office_New
            // resets it.
            if (m_stockMoveNidx != 0)
            {
                sQry += " AND s.nidx <> " + m_stockMoveNidx;
            }

            sQry += " GROUP BY s.pcode, s.scode_o";

            sQry += " UNION ALL";
            sQry += " SELECT 3 AS part, s.pcode, s.scode as scode, ";
            sQry += " IFNULL(sum(s.qty * -1),0) as sumqnt";
            sQry += " FROM stock_edit AS s";
            sQry += " INNER JOIN product_m as p on (s.pcode = p.code and p.set_yn = 0) ";
            sQry += " WHERE";
            sQry += " s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND s.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " and s.pcode <> 1";
            sQry += " GROUP BY s.pcode, s.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, d.pcode, d.scode, ";
            sQry += " IFNULL(SUM(d.qty) * -1,0) AS sumqnt ";
            sQry += " FROM ((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 0)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " AND d.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            sQry += " AND d.pcode <> 1";
            sQry += " GROUP BY d.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT 5 AS part, t.pcode, d.scode, ";
            sQry += " IFNULL(SUM(t.qty) * -1,0) AS sumqnt ";
            sQry += " FROM (((buy_m AS s";
            sQry += " INNER JOIN buy_d AS d ON s.midx = d.midx)";
            sQry += " INNER JOIN buy_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " INNER JOIN product_m AS p ON (d.pcode = p.code AND p.set_yn = 2)) ";
            sQry += " WHERE s.dealdate BETWEEN '" + _sDataFrom + "' AND '" + _sDataTo + "'";
            sQry += " AND t.qty < 0 ";
            sQry += " AND s.ocode = " + _iOcode.ToString();
            // Component returns are limited to positive component codes, as on the inward side.
            sQry += " AND t.pcode > 0";
            sQry += " GROUP BY t.pcode, d.scode";

            sQry += " UNION ALL";
            sQry += " SELECT ";
            sQry += " 1 as part, t.pcode as pcode, d.scode, ";
            sQry += " ifnull(sum(t.qty),0) as sumqnt ";
            sQry += " FROM ((sale_m AS s ";
            sQry += " INNER JOIN sale_d AS d ON s.midx = d.midx) ";
            sQry += " INNER JOIN sale_d_set AS t ON (d.midx = t.midx AND d.seq = t.seq)) ";
            sQry += " where";
            sQry += " s.dealdate between '" + _sDataFrom + "' AND '" + _sDataTo + "'";

            sQry += " and t.qty > 0";
            sQry += " and s.ocode = " + _iOcode.ToString();
            sQry += " and d.pcode <> 1";
            sQry += " and d.slip_type <> " + (int)EnumData.E_SALE_SLIPTYPE.출고REG;
            sQry += " group by t.pcode, d.scode";

            // Grouped by product and storehouse, with opening shortages first in each group, as
            // the FIFO draw expects.
            sQry += " order by pcode, 3, 1";

            try
            {
                bTable = GVar.Db.GetDataTable(sQry);
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return null;
            }

            return bTable;
        }

        /// <summary>
        /// 품번을 쿼리에 넣을 수 있는 숫자 문자열로 변환
        /// </summary>
        /// <param name="_sValue"></param>
        private static string ToSqlNumber(string _sValue)
        {
            long lValue;
            // Example: 00123 becomes 123 and -5 stays -5. Text that does not parse as a long, such
            // as 12a, falls through to the NULL below.
            if (long.TryParse(_sValue, out lValue))
            {
                return lValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // NULL in an equality test matches no row, so an unusable code gives empty queries
            // instead of broken SQL text.
            return "NULL";
        }
        
        #endregion
        #endregion
    }
}
