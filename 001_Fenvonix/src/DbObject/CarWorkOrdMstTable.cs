/*
 * Persists rows of a master table and keeps the in-memory DataRow in step with the database.
 * Inserts and updates are built as SQL text, with one append helper called per column, and run
 * through the shared Database held by TableBase. After a write succeeds, the row gets its new key
 * or timestamps and is marked unchanged. Validation runs before each write unless the caller says
 * it already ran. A separate helper removes a master row once it has no detail rows left.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

using ZalneVia.DB;

using Fenvonix.Modules;
using Fenvonix.Properties;
using Oracle.ManagedDataAccess.Client;

namespace Fenvonix.DbObject
{
    class CarWorkOrdMstTable : TableBase
    {
        public const string TABLE_NAME = "car_workord_m";
        public const string TABLE_DET_NAME = "car_workord_d";

        public const string CODE_FIELD = "midx";

        public CarWorkOrdMstTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        /// <summary>
        /// Passing true for _isCheckedValidity skips validation, so the caller must already have
        /// called IsValidInput with SaveMode.ADDNEW.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            string sqlPrefix;
            StringBuilder strsql = new StringBuilder();
            // The column list must match the append calls below in count and order: 12 data
            // columns, then data_created, data_creator and data_updater, 15 in all.
            sqlPrefix = string.Format("INSERT INTO {0} (dealdate, arrivaldate, outdate, ocode, ccode, car_code, workmode, worktype, insurancetype, difamount, excess, remarks,"
                                                   + "data_created, data_creator,data_updater) VALUES (", TABLE_NAME);
#region strsql
            m_db.InsertAppendD(strsql, _dtRow["dealdate"]);          //dealdate
            m_db.InsertAppendD(strsql, _dtRow["arrivaldate"]);       //arrivaldate
            m_db.InsertAppendD(strsql, _dtRow["outdate"]);           //outdate
            m_db.InsertAppendN(strsql, _dtRow["ocode"]);             //ocode
            m_db.InsertAppendN(strsql, _dtRow["ccode"]);             //ccode
            m_db.InsertAppendN(strsql, _dtRow["car_code"]);          //car_code
            m_db.InsertAppendN(strsql, _dtRow["workmode"]);          //workmode
            m_db.InsertAppendN(strsql, _dtRow["worktype"]);          //worktype
            m_db.InsertAppendN(strsql, _dtRow["insurancetype"]);     //insurancetype
            m_db.InsertAppendN(strsql, _dtRow["difamount"]);         //difamount
            m_db.InsertAppendN(strsql, _dtRow["excess"]);            //excess
            m_db.InsertAppendA(strsql, _dtRow["remarks"]);           //remarks

            // data_created gets the NOW() expression rather than a value from the row.
            m_db.InsertAppendN(strsql, "NOW()");
            m_db.InsertAppendN(strsql, _dtRow["data_creator"]);
            m_db.InsertAppendN(strsql, _dtRow["data_updater"]);

            strsql.Append(")");
#endregion strsql
            sqlPrefix += strsql.ToString();

            // A result of zero affected rows counts as failure. The row then keeps its pending
            // changes and gets no key.
            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
            {
                return false;
            }
            // The generated key is read straight after the insert and written into the row. Later
            // UpdateRow calls build their WHERE clause from this key.
            int newMidx = m_db.GetLastInsertID();
            _dtRow[KeyField] = newMidx;

            // These are the client's clock values, not the NOW() value the database stored.
            DateTime now = DateTime.Now;
            _dtRow["data_created"] = now;
            _dtRow["data_updated"] = now;

            _dtRow.AcceptChanges();

            
            return true;
        }

        /// <summary>
        /// Rebuilds the SET list from every editable column, plus data_updater. data_created and
        /// data_creator are left as they are.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            string sqlPrefix;
            StringBuilder strsql = new StringBuilder();
            sqlPrefix = "UPDATE car_workord_m SET ";

#region strsql
            m_db.UpdateAppendD(strsql, _dtRow, "dealdate");          //dealdate
            m_db.UpdateAppendD(strsql, _dtRow, "arrivaldate");       //arrivaldate
            m_db.UpdateAppendD(strsql, _dtRow, "outdate");           //outdate
            m_db.UpdateAppendN(strsql, _dtRow, "ocode");             //ocode
            m_db.UpdateAppendN(strsql, _dtRow, "ccode");             //ccode
            m_db.UpdateAppendN(strsql, _dtRow, "car_code");          //car_code
            m_db.UpdateAppendN(strsql, _dtRow, "workmode");          //workmode
            m_db.UpdateAppendN(strsql, _dtRow, "worktype");          //worktype
            m_db.UpdateAppendN(strsql, _dtRow, "insurancetype");     //insurancetype
            m_db.UpdateAppendN(strsql, _dtRow, "difamount");         //difamount
            m_db.UpdateAppendN(strsql, _dtRow, "excess");            //excess
            m_db.UpdateAppendA(strsql, _dtRow, "remarks");           //remarks
            m_db.UpdateAppendN(strsql, _dtRow, "data_updater");

            // The key value is formatted directly into the WHERE clause, so the row must already
            // hold the key from InsertRow or a load.
            strsql.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
#endregion strsql
            sqlPrefix += strsql.ToString();

            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
            {
                return false;
            }


            // data_updated is not in the SET list; only the in-memory row gets the current time.
            _dtRow["data_updated"] = DateTime.Now;

            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Writes one column, chosen by _fieldName, plus data_updater. Validation always runs here,
        /// because there is no flag to skip it. For example, an edit to "worktype" produces SET for
        /// worktype and data_updater, WHERE midx equals the row's key.
        /// </summary>
        public bool UpdateRow(DataRow _dtRow, string _fieldName)
        {
            if (!IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            string sqlPrefix;
            StringBuilder strsql = new StringBuilder();
            sqlPrefix = string.Format("UPDATE {0} SET ", TABLE_NAME);

            switch (_fieldName)
            {
                case "dealdate":
                case "arrivaldate":
                case "outdate":
                    m_db.UpdateAppendD(strsql, _dtRow, _fieldName);
                    break;

                // ccode and car_code are always written together, whichever of the two changed.
                case "ccode":
                case "car_code":
                    m_db.UpdateAppendN(strsql, _dtRow, "ccode");
                    m_db.UpdateAppendN(strsql, _dtRow, "car_code");
                    break;
                case "workmode":
                case "worktype":
                case "insurancetype":
                case "difamount":
                case "excess":
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                case "remarks":
                    m_db.UpdateAppendA(strsql, _dtRow, _fieldName);
                    break;

                // Sets the column to the database's NOW() instead of the row's value.
                case "data_updated":
                    m_db.UpdateAppendN(strsql, "data_updated", "NOW()");
                    break;
                // Any unlisted field name goes through the A variant with the row's value for that
                // column.
                default:
                    m_db.UpdateAppendA(strsql, _dtRow, _fieldName);
                    break;
            }
            m_db.UpdateAppendN(strsql, _dtRow, "data_updater");

            strsql.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sqlPrefix += strsql.ToString();

            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
            {
                return false;
            }

            // When the stamp was set by NOW() above, the row's own data_updated is left untouched.
            if (_fieldName != "data_updated")
            {
                _dtRow["data_updated"] = DateTime.Now;
            }

            _dtRow.AcceptChanges();

            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code))
            {
                return false;
            }

            // The failure message appears only when the delete affects no rows. A validation
            // failure returns false without a message.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show(Resources.MSG_DEL_FAIL);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: base checks, then required dealdate,
        /// ocode and car_code, then a 100-character limit on remarks.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("지시일자", "dealdate", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("사업장", "ocode", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("차량코드", "car_code", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code))
            {
                return false;
            }


            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            var dr = base.GetNewRow(_dtTable);

            return dr;
        }

        /// <summary>
        /// Deletes master row _midx only when no row with the same midx exists in the detail table,
        /// so a master that still has details stays. The affected-row count is ignored.
        /// </summary>
        public void DeleteEmptyMaster(int _midx)
        {
            string sql = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx, TABLE_DET_NAME);
            m_db.ExecuteNonQuery(sql);
        }
    }
}
