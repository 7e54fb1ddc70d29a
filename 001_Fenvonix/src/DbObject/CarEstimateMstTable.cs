/*
 * Saves the master row of a car estimate in car_estimate_m; the database assigns its midx on
 * insert. InsertRow reads that id back into the DataRow, stamps local timestamps and calls
 * AcceptChanges. Edits go through UpdateField, which writes one column, or the ccode and car_code
 * pair, plus data_updater. DeleteEmptyMaster removes a master that has no detail lines left in
 * car_estimate_d.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;

using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 차량견적서(상위)
    /// </summary>
    class CarEstimateMstTable : TableBase
    {
        public const string TABLE_NAME = "car_estimate_m";
        public const string TABLE_DET_NAME = "car_estimate_d";

        public const string CODE_FIELD = "midx";

        public CarEstimateMstTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        { }

   #region INSERT, UPDATE, DELETE

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

 
            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            // midx is not in the list; the database supplies it and GetLastInsertID reads it
            // below. Fourteen columns, fourteen values, in the same order.
            strSql = string.Format("INSERT INTO {0} (estidate, ocode, ccode, car_code, title, vattype, deal_state, km, check_insurance, check_normal, remarks,data_created, data_creator,data_updater) VALUES (", TABLE_NAME);
            m_db.InsertAppendD(sbWhere, _dtRow["estidate"]);
            m_db.InsertAppendN(sbWhere, _dtRow["ocode"]);
            m_db.InsertAppendN(sbWhere, _dtRow["ccode"]);
            m_db.InsertAppendN(sbWhere, _dtRow["car_code"]);
            m_db.InsertAppendA(sbWhere, _dtRow["title"]);
            m_db.InsertAppendN(sbWhere, _dtRow["vattype"]);
            m_db.InsertAppendN(sbWhere, _dtRow["deal_state"]);
            m_db.InsertAppendN(sbWhere, _dtRow["km"]);
            m_db.InsertAppendN(sbWhere, _dtRow["check_insurance"]);
            m_db.InsertAppendN(sbWhere, _dtRow["check_normal"]);
            m_db.InsertAppendA(sbWhere, _dtRow["remarks"]);
            m_db.InsertAppendN(sbWhere, "NOW()");
            m_db.InsertAppendN(sbWhere, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbWhere, _dtRow["data_updater"]);     
            sbWhere.Append(")");

            strSql += sbWhere.ToString();
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            // This read must stay directly after the INSERT so it returns the id of this row.
            int insertID = m_db.GetLastInsertID();

            _dtRow[KeyField] = insertID;

            DateTime currDt = DateTime.Now;
            _dtRow["data_created"] = currDt;
            _dtRow["data_updated"] = currDt;
            _dtRow.AcceptChanges();


            return true;
        }


        /// <summary>
        /// 특정필드만 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        public bool UpdateField(DataRow _dtRow, string _fieldName, bool _isCheckedValidity = false)
        {
            // Validation runs whatever _isCheckedValidity says.
            if (!IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            strSql = string.Format("UPDATE {0} SET ", TABLE_NAME);

            // The field name picks the appender. estidate uses UpdateAppendD; ccode or car_code
            // writes both columns through UpdateAppendN; vattype, deal_state, km and the two check
            // flags use UpdateAppendN; title and remarks use UpdateAppendA. data_updated is set to
            // NOW(), and any other name goes through UpdateAppendA. For example, UpdateField(row,
            // "car_code") writes both ccode and car_code from the row.
            switch (_fieldName)
            {
                case "estidate":
                    m_db.UpdateAppendD(sbWhere, _dtRow, _fieldName);
                    break;
          
                case "ccode":  // 고객정보
                case "car_code":
                    m_db.UpdateAppendN(sbWhere, _dtRow, "ccode");
                    m_db.UpdateAppendN(sbWhere, _dtRow, "car_code");
                    break;

                case "vattype":              
                case "deal_state":
                case "km":
                case "check_insurance":
                case "check_normal":
                    m_db.UpdateAppendN(sbWhere, _dtRow, _fieldName);
                    break;
                case "title":
                case "remarks":
                    m_db.UpdateAppendA(sbWhere, _dtRow, _fieldName);
                    break;

                case "data_updated":
                    m_db.UpdateAppendN(sbWhere, "data_updated", "NOW()");
                    break;

                default:
                    m_db.UpdateAppendA(sbWhere, _dtRow, _fieldName);
                    break;
            }

            // data_updater is written on every call, whichever field was chosen.
            m_db.UpdateAppendN(sbWhere, _dtRow, "data_updater");

            sbWhere.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            strSql += sbWhere.ToString();

            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            // When the field was data_updated the server set it with NOW() and the row keeps its
            // old value; otherwise the row gets the local time.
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

            // Zero or fewer deleted rows show the delete-failure message and return false.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show(Fenvonix.Properties.Resources.MSG_DEL_FAIL);
                return false;
            }

            return true;
        }
        #endregion 트랜잭션(Insert, Update, Delete) -------------------------------------------------------------------------

        #region 유효성(Validity) --------------------------------------------------------------
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }
            // estidate, ocode and car_code are required while ccode may be empty; title is limited
            // to 50 and remarks to 1000 characters.
            if (!IsValidCaseRequired("견적일자", "estidate", _dtRow))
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

            if (!IsValidCaseMaxLength("견적내용", "title", _dtRow, 50))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 1000))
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
        #endregion ------------------  유효성(Validity)

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        public void DeleteEmptyMaster(int _midx)
        {
            // Deletes the master with this midx only when car_estimate_d has no line with the same
            // midx; if any line exists nothing is removed. The affected count is not returned.
            string sql = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx, TABLE_DET_NAME);
            m_db.ExecuteNonQuery(sql);
        }


    }
}
