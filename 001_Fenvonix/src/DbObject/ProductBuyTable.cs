/*
 * Maintains product_buy, the supplier customers (ccode) linked to a product (pcode) in an office
 * (ocode). One row may be flagged main_yn, and that supplier is copied into
 * product_d.cust_buy_code_d. Mutil_Insert and Mutil_Update write a whole set of links for one
 * product and office; the update first clears the existing set. Both then compare before and after
 * snapshots through ProductTable and write change logs. They share state through the m_dbObject
 * instance and the static ProductTable.remarks, and clear both afterwards. The single-row
 * InsertRow, UpdateRow and DeleteRow overrides return true without touching the database.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;
using Fenvonix.BaseClasses;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    class ProductBuyTable : TableBase
    {
        private const string TABLE_NAME = "product_buy";
        private const string CODE_FIELD1 = "ocode";
        private const string CODE_FIELD2 = "pcode";
        private const string CODE_FIELD3 = "ccode";

        #region find기능입니다.
        public static string GetName(string _code, Database _db)
        {
            return "unknown";
        }
        #endregion

        /// <summary>
        /// Built from GVar.Db, not from the constructor's _db. It is used only to hold the before,
        /// after and log tables between the steps of a multi-row save.
        /// </summary>
        ProductTable m_dbObject = new ProductTable(GVar.Db);

        public ProductBuyTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD1, true, CODE_FIELD2, true, CODE_FIELD3, true)
        {
        }

        #region 추가, 수정, 삭제기능
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            return true;
        }

        public bool Mutil_Insert(DataTable _dtTable)
        {
            // Each row is inserted on its own, with no transaction. The first failure returns
            // false, and rows already inserted stay.
            for (int i = 0; i < _dtTable.Rows.Count; i++)
            {
                DataRow row = _dtTable.Rows[i];

                if (!InsertCustBuys(row))
                {
                    return false;
                }
            }

            // _dtTable must have at least one row. pcode and ocode are taken from the first row,
            // so every row is expected to share them.
            m_dbObject.GetAfterTable = ProductTable.GetUpdateQueryResult(TABLE_NAME, int.Parse(_dtTable.Rows[0][CODE_FIELD2].ToString()), int.Parse(_dtTable.Rows[0][CODE_FIELD1].ToString()), 0);

            if (m_dbObject.GetAfterTable != null && m_dbObject.GetAfterTable.Rows.Count > 0)
            {
                // The before table is an empty copy with the after table's columns, so the
                // comparison starts from no earlier links.
                m_dbObject.GetBeforeTable =  m_dbObject.GetAfterTable.Clone();
                m_dbObject.GetProductLogTable = ProductTable.CompareBeforeAfter(m_dbObject.GetBeforeTable, m_dbObject.GetAfterTable, int.Parse(_dtTable.Rows[0][CODE_FIELD2].ToString()), int.Parse(_dtTable.Rows[0][CODE_FIELD1].ToString()), false, TABLE_NAME, 0);
            }

            

            if (m_dbObject.GetProductLogTable != null && m_dbObject.GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow r in m_dbObject.GetProductLogTable.Rows)
                {
                    ProductTable.WriteUpdatedLog(r, TABLE_NAME, ProductTable.window_name, ProductTable.remarks);
                }
            }

            // Clears the shared snapshots and the static remarks so the next save does not reuse
            // them.
            m_dbObject.GetBeforeTable = null;
            m_dbObject.GetAfterTable = null;
            m_dbObject.GetProductLogTable = null;

            ProductTable.remarks = string.Empty;

            return true;
        }


        public bool Mutil_Update(DataTable _dtTable)
        {
            // The direct (int) casts need the columns to hold boxed int values; any other stored
            // type throws InvalidCastException.
            int iPcode= (int)_dtTable.Rows[0][CODE_FIELD2];
            int iOcode= (int)_dtTable.Rows[0][CODE_FIELD1];

            // The before snapshot is taken ahead of the delete so the log can compare old and new
            // links.
            DataTable getBeforeTable = ProductTable.GetUpdateQueryResult(TableName, iPcode, iOcode, 0);

            // Update is delete-all then re-insert in one transaction; if an insert fails partway,
            // the earlier links are put back.
            using (DbTransaction t = m_db.BeginTransaction())
            {
                // Mutil_Delete also sets cust_buy_code_d to NULL; InsertCustBuys sets it again for
                // any row flagged main_yn.
                Mutil_Delete(iPcode, iOcode);

                for (int i = 0; i < _dtTable.Rows.Count; i++)
                {
                    DataRow row = _dtTable.Rows[i];

                    if (!InsertCustBuys(row))
                    {
                        t.Rollback();
                        return false;
                    }
                }
                t.Commit();
            }


            m_dbObject.GetAfterTable = ProductTable.GetUpdateQueryResult(TABLE_NAME, iPcode, iOcode, 0);

            if (m_dbObject.GetAfterTable != null && m_dbObject.GetAfterTable.Rows.Count > 0)
            {
                // With no earlier links, an empty copy of the after table stands in for the before
                // snapshot.
                if (getBeforeTable == null || getBeforeTable.Rows.Count == 0)
                    m_dbObject.GetBeforeTable = m_dbObject.GetAfterTable.Clone();
                else
                    m_dbObject.GetBeforeTable = getBeforeTable;

                m_dbObject.GetProductLogTable = ProductTable.CompareBeforeAfter(m_dbObject.GetBeforeTable, m_dbObject.GetAfterTable, iPcode, iOcode, false, TABLE_NAME, 0);
            }


            if (m_dbObject.GetProductLogTable != null && m_dbObject.GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow r in m_dbObject.GetProductLogTable.Rows)
                {
                    ProductTable.WriteUpdatedLog(r, TABLE_NAME, ProductTable.window_name, ProductTable.remarks);
                }
            }

            m_dbObject.GetBeforeTable = null;
            m_dbObject.GetAfterTable = null;
            m_dbObject.GetProductLogTable = null;

            ProductTable.remarks = string.Empty;

            return true;
        }

        private bool InsertCustBuys(DataRow _dtRow)
        {
            bool returnValue;

            StringBuilder strBuilder = new StringBuilder();
            string query = string.Empty;

            query = "INSERT INTO product_buy (ocode, pcode, ccode, main_yn, data_created, data_creator) VALUES (";
            m_db.InsertAppendN(strBuilder, _dtRow[CODE_FIELD1]);
            m_db.InsertAppendN(strBuilder, _dtRow[CODE_FIELD2]);
            m_db.InsertAppendN(strBuilder, _dtRow[CODE_FIELD3]);
            m_db.InsertAppendN(strBuilder, _dtRow["main_yn"]);
            m_db.InsertAppendN(strBuilder, "NOW()");
            m_db.InsertAppendN(strBuilder, _dtRow["data_creator"]);
            strBuilder.Append(")");
            query += strBuilder.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0)
            {
                returnValue = false;
            }
            else
            {
                int iCcode, iPcode, iOcode;
                // product_d is updated only when main_yn is true and all three codes parse as
                // integers. If several rows are flagged main, the last one inserted is the value
                // left in cust_buy_code_d.
                if (Convert.ToBoolean(_dtRow["main_yn"])
                    && int.TryParse(_dtRow[CODE_FIELD3].ToString(), out iCcode)
                    && int.TryParse(_dtRow[CODE_FIELD2].ToString(), out iPcode)
                    && int.TryParse(_dtRow[CODE_FIELD1].ToString(), out iOcode))
                {
                    query = "";
                    query += "UPDATE product_d";
                    query = query + " SET cust_buy_code_d = " + iCcode.ToString();
                    query = query + " WHERE pcode = " + iPcode.ToString();
                    query = query + " AND ocode = " + iOcode.ToString();
                    m_db.ExecuteNonQuery(query);
                }


                // True depends only on the product_buy insert; the result of the product_d update
                // is not checked.
                returnValue = true;
            }
            return returnValue;
        }
        #endregion

        #region 기타
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        /// <summary>
        /// Removes every link for the product and office and clears cust_buy_code_d. Neither
        /// statement's result is checked.
        /// </summary>
        public void Mutil_Delete(int _iPcode, int _iOcode)
        {
            string query = string.Empty;

            query = string.Format("DELETE FROM {0} WHERE pcode = {1} and ocode = {2}", TABLE_NAME, _iPcode, _iOcode);
            m_db.ExecuteNonQuery(query);

            query = "";
            query += "UPDATE product_d";
            query += " SET cust_buy_code_d = NULL";
            query = query + " WHERE pcode = " + _iPcode.ToString();
            query = query + " AND ocode = " + _iOcode.ToString();
            m_db.ExecuteNonQuery(query);
        }
        #endregion

        #region 정적함수입니다.
        /// <summary>
        /// 제품의 매입처 콤보박스 항목을 조회한다.
        /// </summary>
        public static DataTable GetGridComboBoxItems(Database _db, int iPCode)
        {
            DataTable dataTable = new DataTable();

            StringBuilder selBuilder = new StringBuilder();
            // Each item pairs a customer code with a label built as comp_name followed by the code
            // in parentheses, such as "Name (12)". Only links for the login office are listed,
            // main suppliers first and then by code.
            selBuilder.Append("SELECT b.code, CONCAT(b.comp_name, ' (', b.code, ')') AS name");
            selBuilder.Append(" FROM product_buy AS a");
            selBuilder.Append(" INNER JOIN customers AS b ON a.ccode=b.code");
            selBuilder.Append(" WHERE a.ocode=" + GVar.LoginUser.OfficeCode.ToString());
            selBuilder.Append(" AND a.pcode=" + iPCode.ToString());
            selBuilder.Append(" ORDER BY a.main_yn DESC, b.code");
            dataTable = _db.GetDataTable(selBuilder.ToString(), true);


            return dataTable;

        }
        /// <summary>
        /// *으로 마스킹 처리
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public DataTable ApplyAsteriskEncryption(DataTable dataTable)
        {
            // The copy has the schema but no rows, so the key can be dropped and each column
            // retyped to string. DataColumn.DataType cannot change once a table holds data, and
            // string columns are needed to hold the asterisks.
            DataTable ret = dataTable.Clone();
            ret.PrimaryKey = null;

            foreach (DataColumn col in ret.Columns)
            {
                if (col.DataType != typeof(string))
                    col.DataType = typeof(string);
            }

            foreach (DataRow dRow in dataTable.Rows)
            {
                DataRow dRow_Ret = ret.NewRow();

                foreach (DataColumn dCol in dataTable.Columns)
                {
                    if (dRow[dCol] != DBNull.Value)
                    {
                        string sStr = dRow[dCol].ToString();
                        // Each value becomes as many asterisks as its text has characters, so
                        // "1234" becomes "****". Empty text and DBNull both become five asterisks.
                        dRow_Ret[dCol.ToString()] = new string('*', 0 < sStr.Length ? sStr.Length : 5);
                    }
                    else
                    {
                        dRow_Ret[dCol.ToString()] = new string('*', 5);
                    }
                }

                ret.Rows.Add(dRow_Ret);
            }

            return ret;
        }

        /// <summary>
        /// Opens the same find window as ProductBuyCodeTable.DataFind but reads the "code" and
        /// "name" columns of the picked row.
        /// </summary>
        internal class DataFind : IFindBox
        {
            public Window GetFindWindow(object _parms)
            {
                return new ProductBuyCodeFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new ProductBuyCodeFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow["code"].ToString();
                _name = _dtRow["name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }
        }
        #endregion
    }

}
