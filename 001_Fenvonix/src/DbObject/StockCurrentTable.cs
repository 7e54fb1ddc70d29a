/*
 * Keeps a stock quantity for each product, office and storehouse in the stock_current table, and
 * answers stock questions from that table and from the transaction tables. UpdateQty adds a signed
 * delta to one row, or inserts the row if it is missing. It then refreshes the MemoryCache entry
 * that GetQtyInCache reads and may pass the fetched product row to StockAlert, which shows a modal
 * window on the UI thread. Other methods build SQL text that works out quantities as of a date
 * from opening balances, purchases, sales, moves and edits, or that prices issued stock from
 * receipt rows. CostColumn stores a column name in a static field that ReturnPrice reads, so
 * CostColumn must run first.
 */
namespace Fenvonix.DbObject
{
    using ZalneVia.DB;
    using System;
    using System.Data;
    using System.Runtime.Caching;
    using System.Text;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// All members are static. The shared state is the cost column field at the end of the class
    /// and the process-wide MemoryCache entries, which are keyed by product, office and storehouse
    /// code.
    /// </summary>
    internal class StockCurrentTable
    {
        /// <summary>
        /// Adds _addQty to the stock of product _pcode in office _ocode and storehouse _scode. A
        /// negative value takes stock out. The work is done by UpdateQty_Base.
        /// </summary>
        public static void UpdateQty(Database _db, int _pcode, double _addQty, int _scode, int _ocode, bool _isStockAlertOff = false, bool _bAfterYn = false, int _rcode = -1, int _rccode = -1, int _parentPcode = -1)
        {
            UpdateQty_Base(_db, _pcode, _addQty, _scode, _ocode, _isStockAlertOff, _bAfterYn, _parentPcode);
        }

        /// <summary>
        /// Runs in this order: read the prior quantity (and product details when alerts are on),
        /// update or insert the stock_current row, then cache the new quantity and raise an alert.
        /// If the read returns null, nothing is written, cached or shown.
        /// </summary>
        private static void UpdateQty_Base(Database _db, int _pcode, double _addQty, int _scode, int _ocode, bool _isStockAlertOff = false, bool _bAfterYn = false, int _parentPcode = -1)
        {
            DataTable table;
            bool isSaved = false;
            bool rowExists = true;
            string sql = string.Empty;
            StringBuilder query = new StringBuilder();
            // A zero delta changes nothing, so the method returns before any query runs and leaves
            // the cache and alerts alone.
            if (_addQty == 0.0)
            {
                return;
            }
            // Product code 1 never gets a stock row. GetNewStockAmount_DataTable also filters
            // pcode 1 out of its result.
            if (_pcode == 1)
            {
                return;
            }
            // When alerts are off, only the quantity is needed. Otherwise the queries also fetch
            // name, codes and stock_mng_yn, because StockAlert reads them from this same table.
            if (_isStockAlertOff || (GVar.ConfigDB.OptStockAlert == 0))
            {
                // In share mode the prior quantity is summed over every office for this product
                // and storehouse, so it reflects the shared pool rather than one office's row.
                if (GVar.ConfigDB.OptUseStockShare)
                {
                    query.Append("SELECT SUM(qty) AS cur_qty");
                    query.Append(" FROM stock_current AS sc");
                    query.AppendFormat(" WHERE pcode = {0} AND scode = {1}", _pcode, _scode);
                    query.Append(" GROUP BY sc.pcode");
                }
                else
                {
                    // Without sharing, the full key matches at most the one row this update
                    // targets.
                    query.Append("SELECT qty AS cur_qty");
                    query.Append(" FROM stock_current");
                    query.AppendFormat(" WHERE pcode = {0} AND ocode = {1} AND scode = {2}", _pcode, _ocode, _scode);
                }
            }
            else if (GVar.ConfigDB.OptUseStockShare)
            {
                query.Append("SELECT SUM(s.qty) AS cur_qty");
                query.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
                query.Append(" FROM product_m AS m");
                query.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
                query.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", _scode);
                query.AppendFormat(" WHERE m.code = {0} AND d.ocode = s.ocode", _pcode);
                query.Append(" GROUP BY m.name, m.stock_mng_yn, m.code1, m.code2");
            }
            else
            {
                // The LEFT JOIN keeps the product row with a null s.qty when no stock row exists
                // yet. The test at the existence check reads that null as "row missing".
                query.Append("SELECT s.qty as cur_qty");
                query.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
                query.Append(" FROM product_m AS m");
                query.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
                query.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", _scode);
                query.AppendFormat(" WHERE m.code = {0}", _pcode);
                query.AppendFormat(" AND d.ocode = {0}", _ocode);
            }
            if ((table = _db.GetDataTable(query.ToString())) != null)
            {
                // In share mode the fetched figure is a sum over offices, so it cannot show
                // whether this office has its own row. Existence is therefore checked with a count
                // on the exact pcode, ocode and scode key.
                if (GVar.ConfigDB.OptUseStockShare)
                {
                    if (_db.GetRowCount("stock_current", string.Format("pcode = {0} AND ocode = {1} AND scode = {2}", _pcode, _ocode, _scode)) == 0)
                    {
                        rowExists = false;
                    }
                    else
                    {
                        rowExists = true;
                    }
                }
                else if ((table.Rows.Count > 0) && (table.Rows[0]["cur_qty"] != DBNull.Value))
                {
                    rowExists = true;
                }
                else
                {
                    rowExists = false;
                }
                if (rowExists)
                {
                    query.Clear();
                    sql = string.Format("UPDATE {0} SET ", "stock_current");
                    // The new value is computed in SQL from the stored quantity rather than
                    // written from the fetched value, and is rounded to five decimals. For
                    // example, a stored 7 with a delta of -3 becomes ROUND((qty + -3), 5) = 4.
                    _db.UpdateAppendN(query, "qty", "ROUND((qty + " + _addQty.ToString() + "), 5)");
                    query.AppendFormat(" WHERE pcode = {0} AND ocode = {1} AND scode = {2}", _pcode, _ocode, _scode);
                    sql = sql + query.ToString();
                    if (_db.ExecuteNonQuery(sql) > 0)
                    {
                        isSaved = true;
                    }
                    else
                    {
                        isSaved = false;
                    }
                }
                else
                {
                    query.Clear();
                    // A new row starts at the delta itself. A first sale of 2 units with no
                    // earlier row creates a row holding -2.
                    sql = string.Format("INSERT INTO {0}(pcode, ocode, scode, qty) VALUES (", "stock_current");
                    _db.InsertAppendN(query, _pcode);
                    _db.InsertAppendN(query, _ocode);
                    _db.InsertAppendN(query, _scode);
                    _db.InsertAppendN(query, _addQty);
                    query.Append(")");
                    sql = sql + query.ToString();
                    if (_db.ExecuteNonQuery(sql) > 0)
                    {
                        isSaved = true;
                    }
                    else
                    {
                        isSaved = false;
                    }
                }
                // The cache and the alert are touched only when the UPDATE or INSERT reported at
                // least one affected row.
                if (isSaved)
                {
                    double _curQty;
                    if (table.Rows.Count > 0)
                    {
                        // New quantity = prior quantity + delta, with a null prior counted as 0.
                        // In share mode the prior is the storehouse-wide sum, so a sum of 12 and a
                        // delta of -2 caches 10.
                        _curQty = ((table.Rows[0]["cur_qty"] == DBNull.Value) ? 0.0 : ((double)table.Rows[0]["cur_qty"])) + _addQty;
                    }
                    else
                    {
                        // No row came back at all, for example the share-mode join dropped the
                        // product, so the delta alone is the new quantity.
                        _curQty = _addQty;
                    }
                    // This key format must match the one GetQtyInCache builds. Set replaces any
                    // entry already there, so readers see the new value for the next 30 seconds
                    // instead of an older 3-second entry.
                    string key = string.Format("StockCurrentTable.GetQtyInCache.{0}.{1}.{2}", _pcode, _ocode, _scode);
                    MemoryCache.Default.Set(key, _curQty, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddSeconds(30.0) }, null);
                    // This is the opposite of the query-choice condition. Only in this case does
                    // the table carry the name, code and stock_mng_yn columns that StockAlert
                    // reads.
                    if (!(_isStockAlertOff || (GVar.ConfigDB.OptStockAlert == 0)))
                    {
                        StockAlert(_db, table, _scode, _curQty);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a stock warning for the product in the first row of tbl, using cur_qty as the
        /// current stock. tbl must have name, code1, code2 and stock_mng_yn columns, as the
        /// alert-mode queries in UpdateQty_Base produce.
        /// </summary>
        public static void StockAlert(Database _db, DataTable tbl, int _scode, double cur_qty, int _rcode = -1, int _rccode = -1)
        {
            StockAlert_Base(_db, tbl, _scode, cur_qty);
        }

        private static void StockAlert_Base(Database _db, DataTable tbl, int _scode, double cur_qty)
        {
            // An empty table produces no alert, for example when the share-mode join found no
            // stock row.
            if (tbl.Rows.Count != 0)
            {
                DataRow row = tbl.Rows[0];
                string prodName = row["name"].ToString();
                string prodCode1 = row["code1"].ToString();
                string prodCode2 = row["code2"].ToString();
                // This is a direct cast, so the column must come back as a boolean. A null or
                // numeric value throws.
                bool isStockManaged = (bool)row["stock_mng_yn"];
                double fMinQty = 0.0;
                double fMaxQty = 0.0;
                double _stockSubQty = 0.0;
                double _stockAddQty = 0.0;
                double _stockLackQty = 0.0;
                string msg = string.Empty;
                // type becomes the window's StockAlertWindow.AlertType by a cast. It stays 0 when
                // no alert applies, is set to 2 for the negative-stock message and to 1 for the
                // range message.
                int type = 0;
                if (isStockManaged)
                {
                    // Negative stock with option 2 or 3 builds the message that shows the product
                    // name, both codes and the current quantity.
                    if (cur_qty < 0.0)
                    {
                        if ((GVar.ConfigDB.OptStockAlert == 2) || (GVar.ConfigDB.OptStockAlert == 3))
                        {
                            msg = string.Format("[{0}]부품의 재고가 없습니다.\n\n부품코드: {1}\n관리코드: {2}\n현재고량: {3}\n\n※ 설정 확인은 [환경설정]-[일반]-[재고]에 있습니다.", new object[] { prodName, prodCode1, prodCode2, cur_qty });
                            type = 2;
                        }
                        else if (GVar.ConfigDB.OptStockAlert == 1)
                        {
                            if (cur_qty < fMinQty)
                            {
                                _stockLackQty = cur_qty - fMinQty;
                                type = 1;
                            }
                            else if ((cur_qty > fMaxQty) && (fMaxQty != 0.0))
                            {
                                _stockLackQty = cur_qty - fMaxQty;
                                type = 1;
                            }
                        }
                    }
                    else if (cur_qty < fMinQty)
                    {
                        if ((GVar.ConfigDB.OptStockAlert == 1) || (GVar.ConfigDB.OptStockAlert == 3))
                        {
                            _stockLackQty = cur_qty - fMinQty;
                            type = 1;
                        }
                    }
                    else if ((cur_qty > fMaxQty) && (fMaxQty != 0.0))
                    {
                        if ((GVar.ConfigDB.OptStockAlert == 1) || (GVar.ConfigDB.OptStockAlert == 3))
                        {
                            _stockLackQty = cur_qty - fMaxQty;
                            type = 1;
                        }
                    }
                    if (type == 1)
                    {
                        // A type-1 alert returns early, with no window, when both range limits are
                        // zero.
                        if ((fMinQty == 0.0) && (fMaxQty == 0.0))
                        {
                            return;
                        }
                        _stockSubQty = cur_qty - fMinQty;
                        _stockAddQty = cur_qty - fMaxQty;
                        if (_stockLackQty != 0.0)
                        {
                            msg = string.Format("[{0}] 부품의 재고가 적정수량 범위를 벗어 납니다.\n\n현재고량: {1}\n적정 보유량: {2} ~ {3}\n차이 재고량: {4} ~ {5}\n※ 이 메세지를 숨기고 싶을 경우 아래의\n[<적정보유량>벗어날 경우 알림]을 해제 하세요.\n\n설정 확인은 [환경설정]-[일반]-[재고]에 있습니다.", new object[] { prodName, cur_qty, fMinQty, fMaxQty, _stockSubQty, _stockAddQty });
                        }
                    }
                    // A window appears only if one of the branches above built message text. Stock
                    // of products that are not stock-managed never shows one.
                    if (msg != string.Empty)
                    {
                        // Dispatcher.Invoke runs the delegate synchronously on the application's
                        // UI thread, where WPF windows must be created. Because ShowDialog is
                        // modal, the thread that called UpdateQty waits until the user closes the
                        // window.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                            new StockAlertWindow { alertMsg = msg, alert = (StockAlertWindow.AlertType)type }.ShowDialog();
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Sums stock_current.qty for a product. An _ocode or _scode of 0 or less drops that
        /// filter. For example, GetQty(db, 15, 0, 3) totals product 15 in storehouse 3 across every
        /// office.
        /// </summary>
        public static double GetQty(Database _db, int _pcode, int _ocode, int _scode)
        {
            string query = string.Empty;
            query = " SELECT SUM(qty) FROM stock_current ";
            query = query + " WHERE pcode = " + _pcode.ToString();
            if (_ocode > 0)
            {
                query = query + " AND ocode = " + _ocode.ToString();
            }
            if (_scode > 0)
            {
                query = query + " AND scode = " + _scode.ToString();
            }
            string str = _db.ExecuteScalar(query);
            // A null or empty scalar, as when no rows match, returns 0 instead of being parsed.
            if ((str != null) && (str.Length > 0))
            {
                return double.Parse(str);
            }
            return 0.0;
        }

        /// <summary>
        /// Reads a quantity through a short-lived MemoryCache entry, so repeated calls within 3
        /// seconds skip the database. UpdateQty_Base writes the same key with the post-update value
        /// and a 30-second lifetime.
        /// </summary>
        public static double GetQtyInCache(Database _db, int _pcode, int _ocode, int _scode)
        {
            double qty;
            string key = string.Format("StockCurrentTable.GetQtyInCache.{0}.{1}.{2}", _pcode, _ocode, _scode);
            ObjectCache cache = MemoryCache.Default;
            object cachedQty = cache[key];
            if (cachedQty == null)
            {
                qty = GetQty(_db, _pcode, _ocode, _scode);
                // Add does not overwrite an existing entry. If another caller stored the key in
                // the meantime, that value stays and this call still returns its own fresh figure.
                cache.Add(key, qty, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddSeconds(3.0) }, null);
            }
            else
            {
                // Unboxing needs a stored double. Both writers of this key store a double.
                qty = (double)cachedQty;
            }
            return qty;
        }

        /// <summary>
        /// Costs the issue of _fTotQnt units by walking the rows in the order given and taking from
        /// each until the demand is covered. It returns the total amount, not a unit price, and
        /// appends one "date label price * qty" piece per row used to _sPriceDesc. With no rows it
        /// costs from positive opening-stock rows of the last opening month instead.
        /// </summary>
        public static double NewGetCost(int _pcode, int _scode, int _ocode, double _fTotQnt, double _fBuyPrice, ref string _sPriceDesc, string sDate, DataRow[] rows, bool chkNoBuyVat)
        {
            double remainQty = _fTotQnt;
            double fQty = 0.0;
            double fDealprice = 0.0;
            double costAmt = 0.0;
            string sRck = string.Empty;
            // CostColumn is called for its side effect of setting the static column name. Its
            // return value is not used here.
            CostColumn();
            string sSql = string.Empty;
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    row["pcode"].Equals(_pcode);
                    // Takes the smaller of the demand still open and this row's quantity. Worked
                    // example for 10 units with rows (6 at 100) and (8 at 120): 6*100 = 600 leaves
                    // 4 units, then 4*120 = 480, for a total of 1080.
                    if (remainQty <= double.Parse(row["qty"].ToString()))
                    {
                        fQty = remainQty;
                    }
                    else
                    {
                        fQty = double.Parse(row["qty"].ToString());
                    }
                    // Column 0 holds the movement kind. Kind 5 rows get their unit price from
                    // |price2| / qty, so price2 -900 over qty 3 gives 300. Other kinds use the
                    // price column directly.
                    if (int.Parse(row[0].ToString()) == 5)
                    {
                        fDealprice = Math.Abs(double.Parse(row["price2"].ToString())) / double.Parse(row["qty"].ToString());
                        costAmt += fQty * fDealprice;
                    }
                    else
                    {
                        fDealprice = double.Parse(row["price"].ToString());
                        costAmt += fQty * fDealprice;
                    }
                    remainQty -= fQty;
                    // Turns the kind number into the label used in the description. Kinds without
                    // a label appear as their number in brackets.
                    switch (int.Parse(row[0].ToString()))
                    {
                        case 0:
                            sRck = "기초재고";
                            break;

                        case 1:
                            sRck = "매입";
                            break;

                        case 2:
                            sRck = "이동";
                            break;

                        case 3:
                            sRck = "조정";
                            break;

                        case 4:
                            sRck = "생산";
                            break;

                        case 5:
                            sRck = "반품입고";
                            break;

                        case 6:
                            sRck = "세트매입";
                            break;

                        case 10:
                            sRck = "생산입고";
                            break;

                        default:
                            sRck = " [" + row[0].ToString() + "]";
                            break;
                    }
                    // Kind 5 prints the derived unit price, and other kinds print the price
                    // column. The #,##0.##### format shows up to five decimals with group
                    // separators.
                    if (int.Parse(row[0].ToString()) == 5)
                    {
                        _sPriceDesc = _sPriceDesc + DateTime.Parse(row["dealdate"].ToString()).ToString("yyyy-MM-dd") + " " + sRck + " " + string.Format("{0:#,##0.#####}", fDealprice) + " * " + fQty.ToString() + " ";
                    }
                    else
                    {
                        _sPriceDesc = _sPriceDesc + DateTime.Parse(row["dealdate"].ToString()).ToString("yyyy-MM-dd") + " " + sRck + " " + string.Format("{0:#,##0.#####}", double.Parse(row["price"].ToString())) + " * " + fQty.ToString() + " ";
                    }
                    // Stops once the demand is met. If the rows run out first, the units still
                    // open add no cost.
                    if (remainQty <= 0.0)
                    {
                        break;
                    }
                }
                return costAmt;
            }
            sSql = "";
            sSql += " SELECT s.data_created AS dealdate,  s.nidx, s.qty, s.price ";
            sSql += " FROM stock_begin AS s ";
            // The opening month comes from Options.GetLastBeginMonth for sDate. Its dashes are
            // stripped and the first six digits are read as the integer yyyymm stored in
            // stock_begin.
            sSql = sSql + " WHERE s.yyyymm = " + int.Parse(Options.GetLastBeginMonth(GVar.Db, DateTime.Parse(sDate)).Replace("-", "").Substring(0, 6)).ToString();
            sSql += " AND s.qty > 0 ";
            sSql = sSql + " AND s.pcode = " + _pcode.ToString();
            sSql = sSql + " AND s.scode = " + _scode.ToString();
            sSql = sSql + " AND s.ocode = " + _ocode.ToString();
            // Runs the same take-until-covered loop over opening rows. Each description piece ends
            // with a line break, unlike the space-separated pieces in the loop above.
            DataTable table = GVar.Db.GetDataTable(sSql, true, false);
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row2 in table.Rows)
                {
                    if (remainQty <= double.Parse(row2["qty"].ToString()))
                    {
                        fQty = remainQty;
                    }
                    else
                    {
                        fQty = double.Parse(row2["qty"].ToString());
                    }
                    fDealprice = double.Parse(row2["price"].ToString());
                    costAmt += fQty * fDealprice;
                    remainQty -= fQty;
                    _sPriceDesc = _sPriceDesc + "기초재고" + string.Format(" {0:#,##0.#####}", double.Parse(row2["price"].ToString())) + " * " + fQty.ToString() + Environment.NewLine;
                    if (remainQty <= 0.0)
                    {
                        break;
                    }
                }
            }
            return costAmt;
        }

        /// <summary>
        /// Picks which sale_d cost column later queries read, stores it in sCostAmtColumnName and
        /// returns it. Settings are compared with the strings that bool.ToString produces. With the
        /// real-time cost setting off, the result is cost_amt. With it on, rdoFiFo chooses backf or
        /// backa and chkAddVat chooses the plain or _novat form, so FIFO with VAT off gives
        /// cost_amt_backf_novat.
        /// </summary>
        public static string CostColumn()
        {
            string str = string.Empty;
            if (GVar.ConfigPC.GetValue("실시간원가표시", "False") == "True")
            {
                if (GMod.GetUserConfig("ProfitReportUC", 1).GetValue("rdoFiFo", false.ToString()) == true.ToString())
                {
                    if (GMod.GetUserConfig("ProfitReportUC", 1).GetValue("chkAddVat", false.ToString()) == true.ToString())
                    {
                        str = "cost_amt_backf";
                    }
                    else
                    {
                        str = "cost_amt_backf_novat";
                    }
                }
                else if (GMod.GetUserConfig("ProfitReportUC", 1).GetValue("chkAddVat", false.ToString()) == true.ToString())
                {
                    str = "cost_amt_backa";
                }
                else
                {
                    str = "cost_amt_backa_novat";
                }
            }
            else
            {
                str = "cost_amt";
            }
            // ReturnPrice reads this field, so CostColumn must have run before it.
            sCostAmtColumnName = str;
            return str;
        }

        /// <summary>
        /// Works out a unit cost from the most recent earlier sale of this product, storehouse and
        /// office to customer iCcode with a positive quantity. If no such sale is found, it falls
        /// back to the product's buy price for the office.
        /// </summary>
        private static double ReturnPrice(int iPcode, int iScode, int iOcode, int iCcode, string sDate)
        {
            string sSql = string.Empty;
            string lastMidx = string.Empty;
            bool found = false;
            double qty = 0.0;
            double price = 0.0;
            // MAX(midx) treats the highest slip index before sDate as the latest sale.
            sSql = " SELECT MAX(b.midx) AS code FROM sale_m AS a";
            sSql += " INNER JOIN sale_d AS b";
            sSql += " ON a.midx = b.midx";
            sSql = sSql + " WHERE a.ocode = " + iOcode.ToString();
            sSql = sSql + " AND b.scode = " + iScode.ToString();
            sSql = sSql + " AND b.pcode = " + iPcode.ToString();
            sSql = sSql + " AND a.ccode = " + iCcode.ToString();
            sSql += string.Format(" AND a.dealdate < '{0:yyyy-MM-dd}' ", sDate.Replace("'", "''"));
            sSql += " AND b.qty > 0 ";
            lastMidx = GVar.Db.ExecuteScalar(sSql);
            if (lastMidx != "")
            {
                // The cost column name comes from the static field that CostColumn sets.
                sSql = " SELECT " + sCostAmtColumnName + ", qty FROM sale_d ";
                sSql = sSql + " WHERE midx = " + lastMidx;
                sSql = sSql + " AND pcode = " + iPcode.ToString();
                sSql = sSql + " AND scode = " + iScode.ToString();
                DataTable table = GVar.Db.GetDataTable(sSql, true, false);
                if (table.Rows.Count > 0)
                {
                    found = true;
                    qty = GMod.ConvertToDouble(table.Rows[0]["qty"].ToString());
                    // Unit cost = the line's cost amount / line qty, rounded to OptQtyDecNum
                    // places. For example, 1500 over 3 units gives 500.
                    price = Math.Round(GMod.ConvertToDouble(table.Rows[0][sCostAmtColumnName].ToString()) / qty, GVar.ConfigDB.OptQtyDecNum);
                }
            }
            if (!found)
            {
                // The fallback reads buyprice from product_d for this office and product, rounded
                // the same way.
                sSql = " SELECT a.buyprice FROM product_d AS a WHERE";
                sSql = sSql + " a.ocode = " + iOcode.ToString();
                sSql = sSql + " AND a.pcode = " + iPcode.ToString();
                price = Math.Round(GMod.ConvertToDouble(GVar.Db.ExecuteScalar(sSql)), GVar.ConfigDB.OptQtyDecNum);
            }
            return price;
        }

        /// <summary>
        /// Builds one row per stock-managed, visible product and per storehouse linked to office
        /// _OCode. It then fills in the quantity at the end of _date and its value at buy price,
        /// keeps only nonzero, non-code-1 rows, and sorts them. It returns null when nothing is
        /// left.
        /// </summary>
        private static DataTable GetNewStockAmount_DataTable(Database _db, string _date, int _OCode)
        {
            string str = string.Empty;
            string sWHERE = string.Empty;
            string sPcode = string.Empty;
            // sWHERE is in fact the GROUP BY clause, appended to the sub-queries built by the two
            // SQL helpers that do not write their own grouping.
            sWHERE += " GROUP BY s.pcode, s.scode";
            // The CROSS JOIN pairs each product's office detail row with every storehouse mapped
            // to the office. cur_qty and stockprice start as 0.0 placeholders that the loop below
            // fills in.
            str = "SELECT p.code AS pcode, p.code1 AS pcode1, p.code2 AS pcode2, p.pce_bcode1, p.name AS pname, p.norm, sh.code AS scode, pc.name as category_name, sh.name as storehouse";
            str += " , 0.0 as cur_qty, 0.0 as stockprice , d.buyprice, d.buyprice AS price, p.stock_mng_yn";
            str += " FROM product_m AS p";
            str += " INNER JOIN product_category AS pc ON (p.prod_cate_code = pc.code) ";
            str += " INNER JOIN product_d AS d ON (p.code = d.pcode ";
            str = str + " AND d.ocode = " + _OCode.ToString();
            str += ") ";
            str = str + " CROSS JOIN office_x_storehouse os ON ( d.ocode = os.ocode AND os.ocode = " + _OCode.ToString();
            str += ") ";
            str += " INNER JOIN storehouses sh ON (os.scode = sh.code AND p.hidden = 0 AND p.stock_mng_yn = TRUE)";
            DataTable tbl = _db.GetDataTable(str, true, false);
            str = GetNewPreQtySQL(sWHERE, _date, _OCode, sPcode);
            DataTable preQtyTable = _db.GetDataTable(str, true, false);
            // The primary keys on pcode and scode let Rows.Find locate each grid row's figures
            // directly.
            GVar.Db.CreateTablePrimaryKey(preQtyTable, new string[] { "pcode", "scode" });
            str = GetNewInOutQtySQL(sWHERE, _date, _OCode, sPcode);
            DataTable inOutQtyTable = _db.GetDataTable(str, true, false);
            GVar.Db.CreateTablePrimaryKey(inOutQtyTable, new string[] { "pcode", "scode" });
            // An empty grid returns null, but only after the two movement queries have already
            // run.
            if (tbl.Rows.Count <= 0)
            {
                return null;
            }
            foreach (DataRow row in tbl.Rows)
            {
                DataRow preRow = preQtyTable.Rows.Find(new object[] { row["pcode"], row["scode"] });
                DataRow inOutRow = inOutQtyTable.Rows.Find(new object[] { row["pcode"], row["scode"] });
                // A grid row with no earlier balance and no same-day movement keeps 0 and is
                // dropped by the nonzero filter.
                if ((preRow != null) || (inOutRow != null))
                {
                    double preQty = 0.0;
                    double inQty = 0.0;
                    double outQty = 0.0;
                    if (preRow != null)
                    {
                        preQty = (double)preRow["pre_qty"];
                    }
                    if (inOutRow != null)
                    {
                        inQty = (double)inOutRow["in_qty"];
                        outQty = (double)inOutRow["out_qty"];
                    }
                    // Quantity = earlier balance + same-day in - same-day out. For example, 10 + 5
                    // - 3 = 12, and at a buyprice of 200 the stockprice is 2400.
                    row["cur_qty"] = Math.Round((preQty + inQty) - outQty, GVar.ConfigDB.OptQtyDecNum);
                    row["stockprice"] = Math.Round(((preQty + inQty) - outQty) * (double)row["buyprice"], GVar.ConfigDB.OptQtyDecNum);
                }
            }
            string sRck = string.Empty;
            if (sPcode != string.Empty)
            {
                sRck = " AND pcode = " + sPcode;
            }
            // Drops product code 1 and every zero quantity. sPcode is empty here, so no
            // single-product filter is added.
            DataRow[] rowArray = tbl.Select("pcode <> 1 AND cur_qty <> 0" + sRck);
            if (rowArray.Length == 0)
            {
                return null;
            }
            DataTable result = rowArray.CopyToDataTable<DataRow>();
            if ((result.Rows.Count == 0) || (result == null))
            {
                return null;
            }
            // Re-sorts by category name, product name, norm, product code, storehouse name and
            // storehouse code.
            result = result.Select("", "category_name, pname, norm, pcode, storehouse, scode").CopyToDataTable<DataRow>();
            return result;
        }

        /// <summary>
        /// Returns SQL that gives, per pcode and scode for office _OCode, the net quantity before
        /// sDate. It adds opening stock, edits, purchases, set-purchase components and incoming
        /// moves, and subtracts sales, outgoing moves and set-sale components. The parts are summed
        /// and rounded to 6 places.
        /// </summary>
        private static string GetNewPreQtySQL(string sWHERE, string sDate, int _OCode, string sPcode)
        {
            string sSql = string.Empty;
            // Doubling any quote keeps the date inside its quoted literal.
            sDate = sDate.Replace("'", "''");
            sSql += " SELECT a.pcode, a.scode,  ROUND(SUM(a.pre_qty),6) AS pre_qty FROM ( ";
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty) AS pre_qty FROM stock_begin AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0 ) ";
            // Only the opening rows with yyyymm 0 are counted here, not a monthly snapshot.
            sSql += " WHERE s.yyyymm = 0";
            sSql = sSql + " AND s.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty) AS pre_qty FROM stock_edit AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            // Movements are taken strictly before sDate. Movements on sDate itself come from
            // GetNewInOutQtySQL.
            sSql = sSql + " WHERE s.dealdate < '" + sDate + "'";
            sSql = sSql + " AND s.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty) AS pre_qty FROM buy_m AS m ";
            sSql += " INNER JOIN buy_d AS s ON (m.midx = s.midx) INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            sSql = sSql + " WHERE m.dealdate <'" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            // Set purchases are counted by their component rows, under the component pcode and the
            // parent line's storehouse. This part has no set_yn or stock_mng_yn test and also
            // joins customers.
            sSql += " SELECT ds.pcode, s.scode, SUM(ds.qty) AS pre_qty ";
            sSql += " FROM ((((buy_m AS m";
            sSql += " INNER JOIN buy_d AS s on (m.midx = s.midx))";
            sSql += " INNER JOIN buy_d_set as ds on (s.midx = ds.midx AND s.seq = ds.seq))";
            sSql += " INNER JOIN product_m as p on (ds.pcode = p.code))";
            sSql += " INNER JOIN customers as c on (m.ccode = c.code))";
            sSql = sSql + " WHERE m.dealdate <'" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " GROUP BY ds.pcode, s.scode ";
            sSql += " UNION ALL";
            // A move adds to the receiving office and storehouse (ocode_i, scode_i). The later
            // part subtracts it from the sending side (ocode_o, scode_o).
            sSql += " SELECT s.pcode, s.scode_i AS scode, SUM(s.qty) AS pre_qty FROM stock_move AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            sSql = sSql + " WHERE s.dealdate < '" + sDate + "'";
            sSql = sSql + " AND s.ocode_i = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += " GROUP BY s.pcode, s.scode_i ";
            sSql += " UNION ALL";
            // Sales count as negative stock. Slips of type SaleType.Discard are left out.
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty)*-1 AS pre_qty FROM sale_m AS m ";
            sSql += " INNER JOIN sale_d AS s ON (m.midx = s.midx) INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            sSql = sSql + " WHERE m.dealdate < '" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql = sSql + " AND s.slip_type <> " + ((int)SaleType.Discard).ToString();
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += " GROUP BY s.pcode , s.scode ";
            sSql += " UNION ALL";
            sSql += " SELECT s.pcode, s.scode_o AS scode, SUM(s.qty)*-1 AS pre_qty FROM stock_move AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND  p.set_yn = 0) ";
            sSql = sSql + " WHERE s.dealdate  < '" + sDate + "'";
            sSql = sSql + " AND s.ocode_o = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += " GROUP BY s.pcode, s.scode_o ";
            sSql += " UNION ALL";
            // Set-sale components are subtracted under the component pcode, excluding slip_type
            // 11.
            sSql += " SELECT dset.pcode, s.scode AS scode, SUM(dset.qty)*-1 AS pre_qty";
            sSql += " FROM ((sale_m AS m ";
            sSql += " INNER JOIN sale_d AS s ON (m.midx = s.midx))";
            sSql += " INNER JOIN sale_d_set AS dset ON (s.midx = dset.midx AND s.seq = dset.seq))";
            sSql += " INNER JOIN product_m AS p ON (p.code = dset.pcode)";
            sSql = sSql + " WHERE m.dealdate  < '" + sDate + "' AND s.slip_type <> 11";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " GROUP BY dset.pcode, s.scode ";
            // The outer query merges all the UNION ALL parts into one row per product and
            // storehouse.
            return (sSql + " ) As a GROUP BY a.pcode, a.scode");
        }

        /// <summary>
        /// Returns SQL that gives, per pcode and scode for office _OCode, the quantities that came
        /// in and went out on sDate exactly, each rounded to 6 places. Both columns are positive,
        /// so the caller computes the balance as earlier + in - out.
        /// </summary>
        private static string GetNewInOutQtySQL(string sWHERE, string sDate, int _OCode, string sPcode)
        {
            string sSql = string.Empty;
            sDate = sDate.Replace("'", "''");
            sSql += " SELECT b.pcode, b.scode, ROUND(SUM(b.in_qty),6) As in_qty, ROUND(SUM(b.out_qty),6) AS out_qty FROM ( ";
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty) AS in_qty, 0.0 AS out_qty FROM buy_m AS m ";
            sSql += " INNER JOIN buy_d AS s ON (m.midx = s.midx) INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            sSql = sSql + " WHERE m.dealdate = '" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            sSql += " SELECT ds.pcode, s.scode, SUM(ds.qty) AS in_qty, 0.0 AS out_qty ";
            sSql += " FROM (((buy_m AS m";
            sSql += " INNER JOIN buy_d AS s on (m.midx = s.midx))";
            sSql += " INNER JOIN buy_d_set as ds on (s.midx = ds.midx AND s.seq = ds.seq))";
            sSql += " INNER JOIN product_m as p on (ds.pcode = p.code))";
            sSql += " INNER JOIN customers as c on (m.ccode = c.code)";
            sSql = sSql + " WHERE m.dealdate = '" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " GROUP BY ds.pcode, s.scode ";
            sSql += " UNION ALL";
            sSql += " SELECT s.pcode, s.scode_i AS scode, SUM(s.qty) AS in_qty, 0.0 AS out_qty FROM stock_move AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0) ";
            sSql = sSql + " WHERE s.dealdate = '" + sDate + "'";
            sSql = sSql + " AND s.ocode_i = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += " GROUP BY s.pcode, s.scode_i ";
            sSql += " UNION ALL";
            // Positive edits on the day count as incoming.
            sSql += " SELECT s.pcode, s.scode, SUM(s.qty) AS in_qty, 0.0 AS out_qty FROM stock_edit AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0 ) ";
            sSql = sSql + " WHERE s.dealdate = '" + sDate + "'";
            sSql += " AND s.qty > 0 ";
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql = sSql + " AND s.ocode = " + _OCode.ToString();
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            // Sales on the day, except Discard slips, count as outgoing.
            sSql += " SELECT s.pcode, s.scode, 0.0 AS in_qty, SUM(s.qty) AS out_qty FROM sale_m AS m ";
            sSql += " INNER JOIN sale_d AS s ON (m.midx = s.midx) INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0  ) ";
            sSql = sSql + " WHERE m.dealdate  = '" + sDate + "'";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql = sSql + " AND s.slip_type <> " + ((int)SaleType.Discard).ToString();
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            sSql += " SELECT s.pcode, s.scode_o AS scode, 0.0 AS in_qty, SUM(s.qty) AS out_qty FROM stock_move AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0 ) ";
            sSql = sSql + " WHERE s.dealdate = '" + sDate + "'";
            sSql = sSql + " AND s.ocode_o = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += " GROUP BY s.pcode, s.scode_o ";
            sSql += " UNION ALL";
            // Negative edits are multiplied by -1, so they land in out_qty as positive amounts. An
            // edit of -4 becomes an out_qty of 4.
            sSql += " SELECT s.pcode, s.scode, 0.0 AS in_qty, SUM(s.qty)*-1 AS out_qty FROM stock_edit AS s INNER JOIN product_m AS p ON (s.pcode = p.code AND p.set_yn = 0  ) ";
            sSql = sSql + " WHERE s.dealdate = '" + sDate + "'";
            sSql += " AND s.qty < 0 ";
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql = sSql + " AND s.ocode = " + _OCode.ToString();
            sSql += " AND p.stock_mng_yn = TRUE";
            sSql += sWHERE;
            sSql += " UNION ALL";
            // Set-sale components on the day count as outgoing under the component pcode,
            // excluding slip_type 11.
            sSql += " SELECT t.pcode, d.scode AS scode, 0.0 AS in_qty, SUM(t.qty) AS out_qty ";
            sSql += " FROM ((sale_m AS m";
            sSql += " INNER JOIN sale_d AS d ON (m.midx = d.midx))";
            sSql += " INNER JOIN sale_d_set AS t ON ( d.midx = t.midx AND d.seq = t.seq))";
            sSql += " INNER JOIN product_m AS p ON ( t.pcode = p.code) ";
            sSql = sSql + " WHERE m.dealdate = '" + sDate + "' AND d.slip_type <> 11";
            sSql = sSql + " AND m.ocode = " + _OCode.ToString();
            if (sPcode != string.Empty)
            {
                sSql = sSql + " AND p.code =" + sPcode;
            }
            sSql += " GROUP BY t.pcode, d.scode ";
            return (sSql + " ) As b GROUP BY b.pcode, b.scode");
        }

        /// <summary>
        /// Returns true when positive stock of product _iPcode exists at some office and storehouse
        /// other than the one given, or when marsa_prod_similar has any row for the product. For
        /// example, stock only at the caller's own location and no similar rows gives false.
        /// </summary>
        public static bool StockPeferenceYn(int _iPcode, int _iOcode, int _iScode)
        {
            string sSql = string.Empty;
            int similarCount = 0;
            DataTable table = null;
            sSql = "SELECT COUNT(*) AS cnt FROM marsa_prod_similar AS a WHERE a.pcode_a = " + _iPcode.ToString();
            // The count of similar-product rows decides every result that does not find stock
            // elsewhere.
            similarCount = int.Parse(GVar.Db.ExecuteScalar(sSql).ToString());
            sSql = "SELECT b.comp_name AS oname, c.name AS sname, a.qty, a.ocode, a.scode FROM stock_current AS a";
            sSql += " INNER JOIN offices AS b ON a.ocode = b.code";
            sSql += " INNER JOIN storehouses AS c ON a.scode = c.code";
            sSql += " WHERE";
            sSql = sSql + " a.pcode = " + _iPcode.ToString();
            // Only locations holding a positive quantity are listed.
            sSql += " AND a.qty > 0";
            sSql += " ORDER BY a.ocode, a.scode";
            table = GVar.Db.GetDataTable(sSql);
            if (table == null)
            {
                if (similarCount > 0)
                {
                    return true;
                }
                return false;
            }
            if (table.Rows.Count == 0)
            {
                if (similarCount > 0)
                {
                    return true;
                }
                return false;
            }
            // Removes the caller's own location from the list. Only the first match is removed,
            // and stock_current is keyed per product, office and storehouse elsewhere in this
            // class.
            DataRow[] rowArray = table.Select(" ocode = " + _iOcode.ToString() + " AND scode = " + _iScode.ToString());
            if (rowArray.Length > 0)
            {
                table.Rows.Remove(rowArray[0]);
            }
            if (table.Rows.Count == 0)
            {
                if (similarCount > 0)
                {
                    return true;
                }
                return false;
            }
            // Stock remains at another location, so the result is true whatever the similar count.
            return true;
        }

        /// <summary>
        /// True when office_x_storehouse has at least one row linking the office and the
        /// storehouse.
        /// </summary>
        public static bool Office_x_StorehouseYn(int _iOcode, int _iScode)
        {
            string strWhere = string.Empty;
            strWhere = " ocode = " + _iOcode.ToString();
            strWhere = strWhere + " AND scode = " + _iScode.ToString();
            int rowCount = GVar.Db.GetRowCount("office_x_storehouse", strWhere);
            if (rowCount <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums stock_current per product and office for office _OCode. It narrows to one
        /// storehouse when _SCode is not -1, and to one product when _PCode is positive.
        /// </summary>
        public static DataTable GetCurrentStock(Database _db, int _OCode, int _SCode = -1, int _PCode = -1, string _multiPCode = "", int _RCode = -1, int _RCCode = -1)
        {
            DataTable table = new DataTable();
            string strSql = string.Empty;
            string strWhere = string.Empty;
            strWhere = " WHERE 1 = 1";
            strWhere = strWhere + " AND m.ocode = " + _OCode.ToString();
            if (_SCode != -1)
            {
                strWhere = strWhere + " AND m.scode = " + _SCode.ToString();
            }
            if (_PCode <= 0)
            {
                if (_multiPCode != string.Empty)
                {
                    // _multiPCode is appended right after "m.pcode", so it must carry its own
                    // operator, such as "IN (1,2)".
                    strWhere = strWhere + string.Format(" AND m.pcode  {0}", _multiPCode);
                }
                else
                {
                    // With no product filter, only product codes above zero are included.
                    strWhere = strWhere + " AND m.pcode > 0";
                }
            }
            else
            {
                strWhere = strWhere + " AND m.pcode = " + _PCode.ToString();
            }
            strSql = "SELECT m.pcode, m.ocode, SUM(m.qty) AS qty FROM stock_current AS m";
            strSql = strSql + strWhere;
            // When no storehouse is given, the sum per product and office runs over all of the
            // office's storehouses.
            strSql = strSql + " GROUP BY m.pcode, m.ocode";
            strSql = strSql + " ORDER BY m.pcode";
            try
            {
                table = _db.GetDataTable(strSql, false);
            }
            catch (Exception exception)
            {
                GMod.ExceptionCommon(exception);
            }
            return table;
        }

        /// <summary>
        /// Works out each product's quantity in storehouse _SCode as of _BaseDate. It starts from
        /// the last opening-stock month, adds purchases and edits, and subtracts sale product rows
        /// dated from the first of that month through _BaseDate. Optional filters cover category
        /// prefix, a product search fragment and product codes. It returns pcode and cur_qty
        /// columns.
        /// </summary>
        public static DataTable GetStock(Database _db, DateTime _BaseDate, int _OCode, int _SCode, int _PCode = -1, string _ProdCateCode2 = "", string _ProdSearchQuery = "", string _ProdSearchTable = "", string _AddWhere = "", string _multiPCode = "")
        {
            DataTable table = new DataTable();
            string str = string.Empty;
            string sWhere = string.Empty;
            string begin_date = string.Empty;
            string end_date = string.Empty;
            bool hasProdSearch = false;
            if (_ProdSearchQuery != string.Empty)
            {
                hasProdSearch = true;
            }
            // The range starts on day 01 of the month that Options.GetLastBeginMonth reports.
            begin_date = Options.GetLastBeginMonth(_db, _BaseDate) + "-01";
            // A zeroed month means there is no opening snapshot. The range then starts at a fixed
            // early date, and the opening rows with yyyymm 0 are used.
            if (begin_date == "0000-00-01")
            {
                begin_date = "1900-01-01";
            }
            end_date = _BaseDate.ToString("yyyy-MM-dd");
            sWhere = sWhere + " WHERE d.pcode = p.code";
            sWhere = sWhere + string.Format(" AND m.dealdate BETWEEN '{0:yyyy-MM-dd}' AND '{1:yyyy-MM-dd}'", begin_date, end_date);
            sWhere = sWhere + " AND p.hidden = 0";
            // With stock sharing on, the office filter is left out, so every office's movements in
            // the storehouse are counted.
            if (!GVar.ConfigDB.OptUseStockShare)
            {
                sWhere = sWhere + " AND m.ocode = " + _OCode.ToString();
            }
            sWhere = sWhere + " AND d.scode = " + _SCode.ToString();
            if (_PCode <= 0)
            {
                if (_multiPCode != string.Empty)
                {
                    sWhere = sWhere + string.Format(" AND d.pcode  {0}", _multiPCode);
                }
                else
                {
                    sWhere = sWhere + " AND d.pcode > 0";
                }
            }
            else
            {
                sWhere = sWhere + " AND d.pcode = " + _PCode.ToString();
            }
            if (_ProdCateCode2 != string.Empty)
            {
                sWhere = sWhere + " AND pc.code = p.prod_cate_code";
                sWhere = sWhere + " AND pc.code2 LIKE '" + _ProdCateCode2.Replace("'", "''") + "%'";
            }
            // The search fragment is used only when it refers to the pd alias. The matching FROM
            // clauses then add product_d as pd, plus any extra tables in _ProdSearchTable, by
            // comma join.
            if (hasProdSearch && _ProdSearchQuery.Contains("pd."))
            {
                sWhere = sWhere + _ProdSearchQuery;
                sWhere = sWhere + " AND p.code = pd.pcode AND pd.ocode = " + _OCode.ToString();
            }
            // Sales get a copy of the shared filter plus the Discard exclusion. GROUP BY is added
            // to both only after the copy, so it appears once in each.
            string sSaleWhere = sWhere;
            sSaleWhere = sSaleWhere + " AND d.slip_type <> " + ((int)SaleType.Discard).ToString();
            sWhere = sWhere + " GROUP BY d.pcode";
            sSaleWhere = sSaleWhere + " GROUP BY d.pcode";
            // The outer query sums the opening, purchase, sale and edit parts into one row per
            // product.
            str = " SELECT pcode, SUM(table1.cur_qty) as cur_qty FROM (";
            str = str + " SELECT d.pcode, SUM(d.qty) AS cur_qty";
            str = str + " FROM stock_begin AS d";
            if (begin_date == "1900-01-01")
            {
                str = str + " WHERE d.yyyymm = 000000";
            }
            else
            {
                // The opening month filter reads the range start as yyyymm, with dashes stripped
                // and six digits kept.
                str = str + " WHERE d.yyyymm = " + int.Parse(begin_date.Replace("-", "").Substring(0, 6)).ToString();
            }
            if (!GVar.ConfigDB.OptUseStockShare)
            {
                str = str + " AND d.ocode = " + _OCode.ToString();
            }
            str = str + " AND d.scode = " + _SCode.ToString();
            if (_PCode <= 0)
            {
                if (_multiPCode != string.Empty)
                {
                    str = str + string.Format(" AND d.pcode  {0}", _multiPCode);
                }
                else
                {
                    str = str + " AND d.pcode > 0";
                }
            }
            else
            {
                str = str + " AND d.pcode = " + _PCode.ToString();
            }
            str = str + " GROUP BY d.pcode";
            str = str + " UNION ALL";
            str = str + " SELECT d.pcode, SUM(d.qty) AS cur_qty";
            str = str + " FROM ((buy_m AS m";
            str = str + " INNER JOIN buy_d AS d ON (m.midx = d.midx)) ";
            str = str + " INNER JOIN  product_m AS p on (d.pcode = p.code))";
            if (hasProdSearch && _ProdSearchQuery.Contains("pd."))
            {
                str = str + ", product_d as pd";
                if (_ProdSearchTable != string.Empty)
                {
                    str = str + _ProdSearchTable;
                }
            }
            if (_ProdCateCode2 != string.Empty)
            {
                str = str + ", product_category as pc";
            }
            str = str + sWhere;
            str = str + " UNION ALL";
            // Sales are subtracted through sale_d_prod rows rather than the sale lines themselves.
            str = str + " SELECT dp.pcode, SUM(dp.qty)*-1 AS cur_qty";
            str = str + " FROM (((sale_m AS m";
            str = str + " INNER JOIN sale_d AS d ON(m.midx = d.midx))";
            str = str + " INNER JOIN sale_d_prod as dp ON (d.midx = dp.midx AND d.seq = dp.seq))";
            str = str + " INNER JOIN  product_m AS p on (dp.pcode = p.code))";
            if (hasProdSearch && _ProdSearchQuery.Contains("pd."))
            {
                str = str + ", product_d as pd";
                if (_ProdSearchTable != string.Empty)
                {
                    str = str + _ProdSearchTable;
                }
            }
            if (_ProdCateCode2 != string.Empty)
            {
                str = str + ", product_category as pc";
            }
            // The shared filter names d.pcode and d.scode, so they are rewritten to the dp columns
            // of the sale product rows.
            str = str + sSaleWhere.Replace("d.pcode", "dp.pcode").Replace("d.scode", "dp.scode");
            str = str + " UNION ALL";
            // Edits are added with their own sign, within the same date range and storehouse.
            str = str + " SELECT e.pcode, SUM(e.qty) AS cur_qty";
            str = str + " FROM (stock_edit AS e INNER JOIN  product_m AS p on (e.pcode = p.code))";
            if (hasProdSearch && _ProdSearchQuery.Contains("pd."))
            {
                str = str + ", product_d as pd";
                if (_ProdSearchTable != string.Empty)
                {
                    str = str + _ProdSearchTable;
                }
            }
            if (_ProdCateCode2 != string.Empty)
            {
                // This part writes its own WHERE, so the category join condition is placed in that
                // clause.
                str = str + ", product_category as pc WHERE pc.code = p.prod_cate_code AND e.pcode = p.code";
            }
            else
            {
                str = str + " WHERE e.pcode = p.code";
            }
            str = str + string.Format(" AND e.dealdate BETWEEN '{0:yyyy-MM-dd}' AND '{1:yyyy-MM-dd}'", begin_date, end_date);
            str = str + " AND p.hidden = 0";
            if (!GVar.ConfigDB.OptUseStockShare)
            {
                str = str + " AND e.ocode = " + _OCode.ToString();
            }
            str = str + " AND e.scode = " + _SCode.ToString();
            if (_PCode <= 0)
            {
                if (_multiPCode != string.Empty)
                {
                    str = str + string.Format(" AND e.pcode  {0}", _multiPCode);
                }
                else
                {
                    str = str + " AND e.pcode > 0";
                }
            }
            else
            {
                str = str + " AND e.pcode = " + _PCode.ToString();
            }
            if (_ProdCateCode2 != string.Empty)
            {
                str = str + " AND pc.code2 LIKE '" + _ProdCateCode2.Replace("'", "''") + "%'";
            }
            if (hasProdSearch && _ProdSearchQuery.Contains("pd."))
            {
                str = str + _ProdSearchQuery;
                str = str + " AND p.code = pd.pcode";
                if (!GVar.ConfigDB.OptUseStockShare)
                {
                    str = str + " AND pd.ocode = " + _OCode.ToString();
                }
            }
            str = str + " GROUP BY e.pcode";
            str = str + " ) AS table1 GROUP BY pcode";
            try
            {
                table = _db.GetDataTable(str, false);
            }
            catch (Exception exception)
            {
                GMod.ExceptionCommon(exception);
            }
            return table;
        }

        /// <summary>
        /// Holds the cost column name that CostColumn picked. It stays empty until CostColumn runs
        /// and is shared by every caller in the process.
        /// </summary>
        private static string sCostAmtColumnName = string.Empty;
    }
}
