/*
 * Keeps per-office, per-customer balances in two tables: office_x_customer_begin_balance, keyed by
 * yyyymm, ccode and ocode, and office_x_customer_current_balance, keyed by ccode and ocode. Each
 * balance has three amounts: arrear, recvbl and pt. The table-level insert methods read every row
 * of offices and insert, for each office code, either the matching row from a caller-supplied
 * DataTable or zeros. CreateOfficeXCustomerBalance works the other way round, looping over every
 * customer for one office. SQL text is built through the Database helpers, and the login user's
 * code fills the creator and updater columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 작업장별 거래처의 잔액 테이블
    /// </summary>
    class OfficeXCustomerBalanceTable
    {
        #region 이월잔액

        /// <summary>
        /// 이월잔액을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_officeXCustomerBeginBalanceRow"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerBeginBalance(Database _db, int _ccode, DataRow _officeXCustomerBeginBalanceRow)
        {
            // Reads ocode and the three begin amounts from the row, converts them through GMod and
            // delegates. The customer code comes from _ccode, not from the row.
            return InsertOfficeXCustomerBeginBalance(_db, _ccode,
                                                    GMod.ConvertToInt(_officeXCustomerBeginBalanceRow["ocode"]),
                                                    GMod.ConvertToDouble(_officeXCustomerBeginBalanceRow["begin_arrear"]),
                                                    GMod.ConvertToDouble(_officeXCustomerBeginBalanceRow["begin_recvbl"]),
                                                    GMod.ConvertToDouble(_officeXCustomerBeginBalanceRow["begin_pt"])
                                                    );
        }
        /// <summary>
        /// 이월잔액을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_ocode"></param>
        /// <param name="_begin_arrear"></param>
        /// <param name="_begin_recvbl"></param>
        /// <param name="_begin_pt"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerBeginBalance(Database _db, int _ccode, int _ocode, double _begin_arrear, double _begin_recvbl, double _begin_pt)
        {
            string query = string.Empty;
            StringBuilder strBuilder = new StringBuilder();
            DataTable dtUpdateGbcYyyymm = null;

            // One begin row is written for each distinct yyyymm found in customer_begin_balance,
            // so the new pair matches the months the customer-level table already holds. If that
            // table holds two distinct yyyymm values, two rows with the same amounts are inserted.
            query = "SELECT DISTINCT YYYYMM AS yyyymm FROM customer_begin_balance";
            dtUpdateGbcYyyymm = _db.GetDataTable(query, true);
            if (dtUpdateGbcYyyymm != null && dtUpdateGbcYyyymm.Rows.Count > 0)
            {
                // Returns false at the first INSERT that affects no row. Rows already written for
                // earlier months stay, because no transaction is opened here.
                foreach (DataRow dr in dtUpdateGbcYyyymm.Rows)
                {
                    strBuilder.Clear();
                    query = "INSERT INTO `office_x_customer_begin_balance` (yyyymm, ccode, ocode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
                    _db.InsertAppendN(strBuilder, dr["yyyymm"]);
                    _db.InsertAppendN(strBuilder, _ccode);
                    _db.InsertAppendN(strBuilder, _ocode);
                    _db.InsertAppendN(strBuilder, _begin_arrear);
                    _db.InsertAppendN(strBuilder, _begin_recvbl);
                    _db.InsertAppendN(strBuilder, _begin_pt);
                    // data_created takes NOW() through the same helper, and the login user's code
                    // fills both data_creator and data_updater.
                    _db.InsertAppendN(strBuilder, "NOW()");
                    _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
                    _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
                    strBuilder.Append(")");
                    query += strBuilder.ToString();

                    if (_db.ExecuteNonQuery(query) <= 0)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Runs when customer_begin_balance yields no rows or a null table. A single row
                // with yyyymm 0 is written, which is the row UpdateOfficeXCustomerBeginBalance
                // targets.
                strBuilder.Clear();
                query = "INSERT INTO office_x_customer_begin_balance (yyyymm, ccode, ocode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
                _db.InsertAppendN(strBuilder, 0);
                _db.InsertAppendN(strBuilder, _ccode);
                _db.InsertAppendN(strBuilder, _ocode);
                _db.InsertAppendN(strBuilder, _begin_arrear);
                _db.InsertAppendN(strBuilder, _begin_recvbl);
                _db.InsertAppendN(strBuilder, _begin_pt);
                _db.InsertAppendN(strBuilder, "NOW()");
                _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
                _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
                strBuilder.Append(")");
                query += strBuilder.ToString();

                if (_db.ExecuteNonQuery(query) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes exactly one begin row for a caller-given yyyymm, without looking at
        /// customer_begin_balance.
        /// </summary>
        public static bool InsertBaseBaln(Database _db, int _ccode, int _ocode, double _begin_arrear, double _begin_recvbl, double _begin_pt, string _yyyymm)
        {
            string query = string.Empty;
            StringBuilder strBuilder = new StringBuilder();

            query = "INSERT INTO office_x_customer_begin_balance (yyyymm, ccode, ocode, begin_arrear, begin_recvbl, begin_pt, data_created, data_creator, data_updater) VALUES (";
            _db.InsertAppendN(strBuilder, _yyyymm);
            _db.InsertAppendN(strBuilder, _ccode);
            _db.InsertAppendN(strBuilder, _ocode);
            _db.InsertAppendN(strBuilder, _begin_arrear);
            _db.InsertAppendN(strBuilder, _begin_recvbl);
            _db.InsertAppendN(strBuilder, _begin_pt);
            _db.InsertAppendN(strBuilder, "NOW()");
            _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
            _db.InsertAppendN(strBuilder, GVar.LoginUser.UserCode);
            strBuilder.Append(")");
            query += strBuilder.ToString();
            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 이월잔액 테이블을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_officeXCutomerBeginBalanceTable"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerBeginBalanceTable(Database _db, int _ccode, DataTable _officeXCutomerBeginBalanceTable = null)
        {
            string query = string.Empty;
            DataTable officesTable = null;

            query = "SELECT * FROM offices";
            officesTable = _db.GetDataTable(query, true);
            // Returns false before inserting anything when no office exists.
            if (officesTable == null || officesTable.Rows.Count == 0)
            {
                return false;
            }

            int iOcode_Work = -1;
            for (int i = 0; i < officesTable.Rows.Count; i++)
            {
                iOcode_Work = GMod.ConvertToInt(officesTable.Rows[i]["code"]);
                if (_officeXCutomerBeginBalanceTable != null)
                {
                    // Only an exact single match uses the supplied amounts. Zero matches or
                    // duplicate rows for the same ocode both fall back to zeros. With supplied
                    // rows for offices 1 and 2 and offices 1, 2 and 3 in the table, office 3 gets
                    // zeros.
                    DataRow[] findRows = _officeXCutomerBeginBalanceTable.Select(string.Format("ocode = {0}", iOcode_Work));
                    if (findRows.Length == 1)
                    {
                        // The per-office insert results are not checked, so the method returns
                        // true whenever at least one office exists.
                        InsertOfficeXCustomerBeginBalance(_db, _ccode, findRows[0]);
                    }
                    else
                    {
                        InsertOfficeXCustomerBeginBalance(_db, _ccode, iOcode_Work, 0, 0, 0);
                    }
                }
                else
                {
                    InsertOfficeXCustomerBeginBalance(_db, _ccode, iOcode_Work, 0, 0, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// 이월잔액정보를 업데이트 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_row"></param>
        /// <returns></returns>
        public static bool UpdateOfficeXCustomerBeginBalance(Database _db, DataRow _row)
        {
            // Sets the three begin amounts and data_updater from the row, limited to the yyyymm 0
            // row of the row's ccode and ocode. Month rows created from customer_begin_balance
            // values are left as they are.
            StringBuilder updateBuilder = new StringBuilder();
            string query = string.Empty;

            query += "UPDATE office_x_customer_begin_balance SET ";
            _db.UpdateAppendN(updateBuilder, _row, "begin_arrear");
            _db.UpdateAppendN(updateBuilder, _row, "begin_recvbl");
            _db.UpdateAppendN(updateBuilder, _row, "begin_pt");
            _db.UpdateAppendN(updateBuilder, "data_updater", GVar.LoginUser.UserCode);
            updateBuilder.AppendFormat(" WHERE ccode={0} AND ocode={1} AND yyyymm=0"
                , GMod.ConvertToInt(_row["ccode"]), GMod.ConvertToInt(_row["ocode"]));
            query += updateBuilder.ToString();

            // False means no row matched the ccode, ocode and yyyymm 0 filter, or the statement
            // failed.
            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 현재잔액

        /// <summary>
        /// 현재잔액을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_row"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerCurrentBalance(Database _db, int _ccode, DataRow _row)
        {
            // Same as the begin-balance row overload, but reads the cur_arrear, cur_recvbl and
            // cur_pt columns.
            return InsertOfficeXCustomerCurrentBalance(_db, _ccode,
                    GMod.ConvertToInt(_row["ocode"]),
                    GMod.ConvertToDouble(_row["cur_arrear"]),
                    GMod.ConvertToDouble(_row["cur_recvbl"]),
                    GMod.ConvertToDouble(_row["cur_pt"])
                    );
        }
        /// <summary>
        /// 현재잔액을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_ocode"></param>
        /// <param name="_cur_arrear"></param>
        /// <param name="_cur_recvbl"></param>
        /// <param name="_cur_pt"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerCurrentBalance(Database _db, int _ccode, int _ocode, double _cur_arrear, double _cur_recvbl, double _cur_pt)
        {
            string query = string.Empty;
            StringBuilder strBuilder = new StringBuilder();

            // Current balances have no month column and no audit columns, so there is one row per
            // ccode and ocode pair.
            query += "INSERT INTO office_x_customer_current_balance (ccode, ocode, cur_arrear, cur_recvbl, cur_pt";
            query += ") VALUES (";
            _db.InsertAppendN(strBuilder, _ccode);
            _db.InsertAppendN(strBuilder, _ocode);
            _db.InsertAppendN(strBuilder, _cur_arrear);
            _db.InsertAppendN(strBuilder, _cur_recvbl);
            _db.InsertAppendN(strBuilder, _cur_pt);
            strBuilder.Append(")");
            query += strBuilder.ToString();

            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 현재잔액 테이블을 INSERT 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_officeXCustomerCurrentBalanceTable"></param>
        /// <returns></returns>
        public static bool InsertOfficeXCustomerCurrentBalanceTable(Database _db, int _ccode, DataTable _officeXCustomerCurrentBalanceTable = null)
        {
            string query = string.Empty;
            DataTable officesTable = null;

            query = "SELECT * FROM offices";
            officesTable = _db.GetDataTable(query, true);
            if (officesTable == null || officesTable.Rows.Count == 0)
            {
                return false;
            }

            int iOcode_Work = -1;
            // Same office loop as InsertOfficeXCustomerBeginBalanceTable: a single matching
            // supplied row gives the amounts, otherwise zeros, and the insert results are not
            // checked.
            for (int i = 0; i < officesTable.Rows.Count; i++)
            {
                iOcode_Work = GMod.ConvertToInt(officesTable.Rows[i]["code"]);
                if (_officeXCustomerCurrentBalanceTable != null)
                {
                    DataRow[] findRows = _officeXCustomerCurrentBalanceTable.Select(string.Format("ocode = {0}", iOcode_Work));
                    if (findRows.Length == 1)
                    {
                        InsertOfficeXCustomerCurrentBalance(_db, _ccode, findRows[0]);
                    }
                    else
                    {
                        InsertOfficeXCustomerCurrentBalance(_db, _ccode, iOcode_Work, 0, 0, 0);
                    }
                }
                else
                {
                    InsertOfficeXCustomerCurrentBalance(_db, _ccode, iOcode_Work, 0, 0, 0);
                }
            }
            return true;
        }

        /// <summary>
        /// 현재잔액정보를 업데이트 한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_row"></param>
        /// <returns></returns>
        public static bool UpdateOfficeXCustomerCurrentBalance(Database _db, DataRow _row)
        {
            // Overwrites all three current amounts for the row's ccode and ocode with the row's
            // values. Compare this with the overload below, which adds to one amount.
            StringBuilder updateBuilder = new StringBuilder();
            string query = string.Empty;

            query += "UPDATE office_x_customer_current_balance SET ";
            _db.UpdateAppendN(updateBuilder, _row, "cur_arrear");
            _db.UpdateAppendN(updateBuilder, _row, "cur_recvbl");
            _db.UpdateAppendN(updateBuilder, _row, "cur_pt");
            updateBuilder.AppendFormat(" WHERE ccode={0} AND ocode={1}"
                , GMod.ConvertToInt(_row["ccode"]), GMod.ConvertToInt(_row["ocode"]));
            query += updateBuilder.ToString();

            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds _addValue to one current amount in the database itself, instead of overwriting it
        /// with a value computed in the client.
        /// </summary>
        public static bool UpdateOfficeXCustomerCurrentBalance(Database _db, int _ccode, int _ocode, string _valType, double _addValue)
        {
            if (string.IsNullOrEmpty(_valType))
            {
                return false;
            }
            // Limits the column name spliced into the SQL to cur_arrear, cur_recvbl or cur_pt. Any
            // other _valType returns false before any statement runs.
            if (_valType != "arrear" && _valType != "recvbl" && _valType != "pt")
            {
                return false;
            }

            StringBuilder updateBuilder = new StringBuilder();
            string query = string.Empty;

            query += "UPDATE office_x_customer_current_balance SET ";
            // With _valType "pt" and _addValue -1.5, the text becomes cur_pt = ROUND((cur_pt +
            // (-1.5)), 6). The parentheses keep a negative value valid, and the result is rounded
            // to six decimals.
            query += string.Format(" cur_{0} = ROUND((cur_{1} + ({2})), 6)", _valType, _valType, _addValue);
            query += string.Format(" WHERE ccode={0} AND ocode={1}", _ccode, _ocode);

            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }
        #endregion
        
        #region 기초잔액, 현재잔액
        /// <summary>
        /// 거래처잔액을 생성한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ocode"></param>
        public static void CreateOfficeXCustomerBalance(Database _db, int _ocode)
        {
            // Seeds zero begin and current rows for every customer under one office. Begin rows
            // follow the month rule of InsertOfficeXCustomerBeginBalance. A null customer table
            // returns silently, and the insert results are not checked.
            string query = string.Empty;
            query += "SELECT * FROM customers";
            DataTable customersTable = _db.GetDataTable(query, true);
            if (customersTable == null)
            {
                return;
            }

            int ccode = -1;
            for (int i = 0; i < customersTable.Rows.Count; i++)
            {
                ccode = GMod.ConvertToInt(customersTable.Rows[i]["code"]);
                InsertOfficeXCustomerBeginBalance(_db, ccode, _ocode, 0, 0, 0);
                InsertOfficeXCustomerCurrentBalance(_db, ccode, _ocode, 0, 0, 0);
            }
        }
        #endregion

        /// <summary>
        /// 사업장 거래처 마일리지를 조화한다
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode"></param>
        /// <param name="_ocode"></param>
        /// <returns></returns>
        public static double GetCurnPoint(Database _db, int _ccode, int _ocode)
        {
            string query = "SELECT cur_pt";
            query += " FROM office_x_customer_current_balance";
            query += string.Format(" WHERE ccode = {0} AND ocode = {1}", _ccode, _ocode);

            DataRow findRow = _db.GetDataRow(query);
            if (findRow == null)
            {
                return 0;
            }
            return Convert.ToDouble(findRow["cur_pt"]);
        }
    }
}
