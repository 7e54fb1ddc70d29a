/*
 * Saves the detail lines of a car estimate in car_estimate_d, each keyed by the master's midx plus
 * a seq within it. An insert validates, checks IsMidInsertedRow and takes the next seq from
 * GetNewDtlSeq. It then runs InsertMidRow when needed, inserts the line, writes the seq and
 * timestamps back into the DataRow and calls AcceptChanges. Updates match on both keys. A delete
 * removes matching car_estimate_w rows before the line itself.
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
    /// 차량견적서(하위)
    /// </summary>
    class CarEstimateDetTable : TableBase
    {
        /// <summary>
        /// MST_TABLE_NAME names the master table; TABLE_DET_NAME names a table keyed by the same
        /// midx and seq, which DeleteRow clears first.
        /// </summary>
        public const string MST_TABLE_NAME = "car_estimate_m";
        public const string TABLE_NAME = "car_estimate_d";
        public const string TABLE_DET_NAME = "car_estimate_w";

        private const string MAST_CODE = "midx";
        private const string DET_SEQ = "seq";


        /// <summary>
        /// midx is passed as the first key and seq as the second; they are what KeyField and
        /// KeyField2 refer to below.
        /// </summary>
        public CarEstimateDetTable(Database _db)
            : base(_db, TABLE_NAME, MAST_CODE, true, DET_SEQ, true)
        { }




   #region INSERT, UPDATE, DELETE

        public override bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime=false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            // IsMidInsertedRow is read from the row before anything is written.
            bool isMidNewRow = IsMidInsertedRow(_dtRow);

            // GetNewDtlSeq supplies the seq for this line; zero or less stops the insert before
            // any SQL runs.
            int detSeq = GetNewDtlSeq(_dtRow, "", "");
            if (detSeq <= 0)
            {
                return false;
            }

            // InsertMidRow gets the new seq and 1 before the line's own INSERT, and its return
            // value is not checked.
            if (isMidNewRow)
            {
                InsertMidRow(detSeq, _dtRow, 1);
            }

            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            // Fifteen columns and fifteen values in the same order. price, sup_amt, vat, dc and
            // tot_amt are stored exactly as the row holds them; nothing here derives one from
            // another.
            strSql = string.Format(@"INSERT INTO {0} ( midx, seq, fcode, fname, comment, tax_type, price, sup_amt, vat, dc, tot_amt, remarks,data_created, data_creator,data_updater) VALUES (",TABLE_NAME);
            m_db.InsertAppendN(sbWhere, _dtRow[MAST_CODE]);
            m_db.InsertAppendN(sbWhere, detSeq);
            m_db.InsertAppendN(sbWhere, _dtRow["fcode"]);
            m_db.InsertAppendA(sbWhere, _dtRow["fname"]);
            m_db.InsertAppendA(sbWhere, _dtRow["comment"]);
            m_db.InsertAppendN(sbWhere, _dtRow["tax_type"]);
            m_db.InsertAppendN(sbWhere, _dtRow["price"]);
            m_db.InsertAppendN(sbWhere, _dtRow["sup_amt"]);
            m_db.InsertAppendN(sbWhere, _dtRow["vat"]);
            m_db.InsertAppendN(sbWhere, _dtRow["dc"]);
            m_db.InsertAppendN(sbWhere, _dtRow["tot_amt"]);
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

            // The seq is written back so later updates and deletes of this row match the stored
            // record. The timestamps come from the local clock, while the stored data_created came
            // from NOW(). AcceptChanges sets the row to Unchanged.
            _dtRow[KeyField2] = detSeq;

            DateTime currDt = System.DateTime.Now;
            _dtRow["data_created"] = currDt;
            _dtRow["data_updated"] = currDt;
            _dtRow.AcceptChanges();
            return true;



        }

        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath=DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }


            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            strSql = string.Format(@"UPDATE {0} SET ", TABLE_NAME);


            m_db.UpdateAppendN(sbWhere, _dtRow, "fcode");
            m_db.UpdateAppendA(sbWhere, _dtRow, "fname");
            m_db.UpdateAppendA(sbWhere, _dtRow, "comment");
            m_db.UpdateAppendN(sbWhere, _dtRow, "tax_type");
            m_db.UpdateAppendN(sbWhere, _dtRow, "price");
            m_db.UpdateAppendN(sbWhere, _dtRow, "sup_amt");
            m_db.UpdateAppendN(sbWhere, _dtRow, "vat");
            m_db.UpdateAppendN(sbWhere, _dtRow, "dc");
            m_db.UpdateAppendN(sbWhere, _dtRow, "tot_amt");
            m_db.UpdateAppendA(sbWhere, _dtRow, "remarks");

            m_db.UpdateAppendN(sbWhere, _dtRow, "data_updater");


            // Both midx and seq must match, so the statement targets a single line.
            sbWhere.AppendFormat(" WHERE {0}={1} AND {2}={3}",
                        KeyField, _dtRow[KeyField],
                        KeyField2, _dtRow[KeyField2]);

            strSql += sbWhere.ToString();

            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            // Zero affected rows has already returned false, so the local data_updated is only set
            // after a change was written.
            _dtRow["data_updated"] = System.DateTime.Now;
            _dtRow.AcceptChanges();

            return true;

        }


        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _detSeq))
            {
                return false;
            }

            // The car_estimate_w rows for this midx and seq are deleted first; that count is
            // ignored, and only the car_estimate_d delete decides the result.
            m_db.ExecuteDeleteN(TABLE_DET_NAME, KeyField, _mastCode, KeyField2, _detSeq);
            if (m_db.ExecuteDeleteN(TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0)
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
            // Beyond the base checks only lengths are tested: fname 50, comment 200 and remarks
            // 500 characters.
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("정비명", "fname", _dtRow, 50))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("정비내용", "comment", _dtRow, 200))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 500))
            {
                return false;
            }

            return true;
        }



        public override bool IsValidDelete(string _mastCode, string _detCode)
        {
            // Only the master code is passed to base.IsValidDelete.
            if (!base.IsValidDelete(_mastCode))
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





    }
}
