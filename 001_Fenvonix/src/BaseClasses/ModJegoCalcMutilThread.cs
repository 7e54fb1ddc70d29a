/*
 * Applies a batch of quantity changes to the yyyymm 0 rows of stock_begin on a worker thread and
 * sets a ManualResetEvent when it finishes. The constructor copies the caller's DataTable, so
 * later edits to the original do not reach the worker. ThreadPoolCallback runs Calculate, which
 * opens a MySQL connection for this instance, runs StockClearPartCalc over the copy and closes the
 * connection. m_bSuccYn holds the result once the event is set.
 */
using System;
using System.Data;
using System.Threading;

namespace Fenvonix.BaseClasses
{
    public class ModJegoCalcMutilThread
    {
        private bool _bSuccYn;
        public bool m_bSuccYn { get { return _bSuccYn; } }
        /// <summary>
        /// Each instance owns its connection object, so instances running at the same time do not
        /// share one.
        /// </summary>
        private ZalneVia.DB.Database m_db = new ZalneVia.DB.DbMySQL();

        private DataTable m_dtTable;
        private ManualResetEvent _doneEvent;

        public ModJegoCalcMutilThread(DataTable _dtTable, ManualResetEvent doneEvent)
        {
            this.m_dtTable = _dtTable.Copy();
            this._doneEvent = doneEvent;
        }

        // Wrapper method for use with thread pool.
        public void ThreadPoolCallback(Object threadContext)
        {
            int threadIndex = (int)threadContext;

            try
            {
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
            if (!this.DB_Open()) { return false; }

            // A false result still closes the connection; an exception skips DB_Close.
            bool rcvValue = this.StockClearPartCalc();

            this.DB_Close();
            return rcvValue;
        }

        private bool DB_Open()
        {
            string sPwd = Fenvonix.Properties.Settings.Default.DB_PASSWD;
            if (sPwd == string.Empty) { sPwd = "<ENCRYPTED_DB_PASSWORD>"; }
            sPwd = ZalneVia.Crypto.DecryptAES128(sPwd, GVar.CRYPT_KEY);

            if (!m_db.OpenDB(GVar.License.RegisterDbIp, GVar.License.RegisterDbName, GVar.License.RegisterID + "_cal", sPwd, ";allow user variables=true;CharSet=utf8;default command timeout=0;")) { return false; }

            return true;
        }

        private void DB_Close()
        {
            try { m_db.CloseDB(true); } catch (Exception) { }
        }

        /// <summary>
        /// Each row needs pcode, ocode, scode, qty and price columns. Rows with qty 0 are skipped.
        /// A missing key is inserted with the row's quantity and price, and an existing key only
        /// has its quantity shifted, leaving its price unchanged.
        /// </summary>
        private bool StockClearPartCalc()
        {
            string sSql = string.Empty;
            string sFilter = string.Empty;
            foreach (DataRow oRow in m_dtTable.Rows)
            {

                if (double.Parse(oRow["qty"].ToString()) == 0) { continue; }

                sFilter = string.Empty;
                sFilter = "pcode = " + Convert.ToInt32(oRow["pcode"]).ToString();
                sFilter = sFilter + " AND ocode = " + Convert.ToInt32(oRow["ocode"]).ToString();
                sFilter = sFilter + " AND scode = " + Convert.ToInt32(oRow["scode"]).ToString();
                sFilter = sFilter + " AND yyyymm = 0";

                sSql = "";
                // The existence check matches only yyyymm 0, the same month an insert writes.
                if (m_db.GetRowCount("stock_begin", sFilter, false) == 0)
                {
                    sSql += "INSERT INTO stock_begin (yyyymm, pcode, ocode, scode";
                    sSql += ", qty, price, remarks, data_created, data_creator, data_updated, data_updater)";
                    sSql += " VALUES (0, ";
                    sSql = sSql + Convert.ToInt32(oRow["pcode"]).ToString() + ", ";
                    sSql = sSql + Convert.ToInt32(oRow["ocode"]).ToString() + ", ";
                    sSql = sSql + Convert.ToInt32(oRow["scode"]).ToString() + ", ";
                    sSql = sSql + Convert.ToDouble(oRow["qty"]).ToString() + ", ";
                    sSql = sSql + Convert.ToDouble(oRow["price"]).ToString() + ", ";
                    sSql += "'', ";
                    sSql += "NOW(), ";
                    sSql = sSql + GVar.LoginUser.UserCode.ToString() + ", ";
                    sSql += "NOW(), ";
                    sSql = sSql + GVar.LoginUser.UserCode.ToString() + ")";
                }
                else
                {
                    sSql += "UPDATE stock_begin SET ";
                    // Both branches add the signed quantity. Example: a stored 10 with a row qty
                    // of -3 becomes qty = qty - 3, giving 7.
                    if (Convert.ToDouble(oRow["qty"]) > 0)
                    {
                        sSql = sSql + "qty = qty + " + Convert.ToDouble(oRow["qty"]).ToString();
                    }
                    else
                    {
                        sSql = sSql + "qty = qty - " + Math.Abs(Convert.ToDouble(oRow["qty"])).ToString();
                    }

                    sSql = sSql + " WHERE pcode = " + Convert.ToInt32(oRow["pcode"]).ToString();
                    sSql = sSql + " AND ocode = " + Convert.ToInt32(oRow["ocode"]).ToString();
                    sSql = sSql + " AND scode = " + Convert.ToInt32(oRow["scode"]).ToString();
                    sSql = sSql + " AND yyyymm = 0";
                }
                // The silent call is used; a failed write stops here and returns false.
                if (m_db.ExecuteNonQuerySilent(sSql) <= 0) { return false; }
            }

            // Nothing here rolls back the writes made before a failure.
            return true;
        }
    }
}
