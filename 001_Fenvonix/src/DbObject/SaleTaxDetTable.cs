/*
 * Writes detail rows of sale_tax_d, each identified by midx and seq. InsertRow allocates the next
 * seq through GetNewDtlSeq, may first call InsertMidRow with it, inserts the line, then copies seq
 * and local timestamps back into the DataRow. UpdateRow and DeleteRow address one line by both
 * keys. Validation runs through IsValidInput unless the caller passes true.
 */
using System;
using System.Data;
using System.Windows;
using System.Text;

using ZalneVia.DB;
using ZalneVia;
using Fenvonix.Properties;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 세금계산서 상세
    /// </summary>
    internal class SaleTaxDetTable : TableBase
    {
        const string TABLE_NAME = "sale_tax_d";

        const string MST_TABLE_NAME = "sale_tax_m";

        const string MAST_CODE = "midx";
        const string DET_SEQ = "seq";

        /// <summary>
        /// The base receives midx as the first key and seq as the second, and the methods below
        /// read them back as KeyField and KeyField2.
        /// </summary>
        public SaleTaxDetTable(Database _db)
            : base(_db, TABLE_NAME, MAST_CODE, true, DET_SEQ, true)
        {
        }

        public override bool InsertRow(DataRow _dtRow, object _parm,
            bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            // The flag is read before a new seq is allocated; when it is set, InsertMidRow runs
            // with that seq before the detail INSERT.
            bool bUpdatedMast = IsMidInsertedRow(_dtRow);

            int newSeq = GetNewDtlSeq(_dtRow, "", "");
            // A seq of zero or less aborts before any SQL runs, so nothing is written.
            if (newSeq <= 0) return false;

            if (bUpdatedMast) InsertMidRow(newSeq, _dtRow, 1);

            string sqlCmd;
            StringBuilder appendCmd = new StringBuilder();

            // There are 15 columns and 15 appends. The pname value fills both pname and
            // pname_trans, so the two start out equal.
            sqlCmd = string.Format("INSERT INTO {0} ( midx, seq, dealdate, pname,  pname_trans, pnorm, unit,  qty, price, sup_amt, vat, remarks, data_created, data_creator,data_updater) VALUES (",
                TABLE_NAME);

            m_db.InsertAppendN(appendCmd, _dtRow[MAST_CODE]);
            m_db.InsertAppendN(appendCmd, newSeq);
            m_db.InsertAppendD(appendCmd, _dtRow["dealdate"]);
            m_db.InsertAppendA(appendCmd, _dtRow["pname"]);
            m_db.InsertAppendA(appendCmd, _dtRow["pname"]); //// issue-2053 물자매입처 명칭 업데이트 되지 않음.   이전 데이터를 삽입하는 명시적을 뺐기 때문에 동일하게 삽입해줘야함.
            m_db.InsertAppendA(appendCmd, _dtRow["pnorm"]);
            m_db.InsertAppendA(appendCmd, _dtRow["unit"]);
            m_db.InsertAppendN(appendCmd, _dtRow["qty"]);
            m_db.InsertAppendN(appendCmd, _dtRow["price"]);
            m_db.InsertAppendN(appendCmd, _dtRow["sup_amt"]);
            m_db.InsertAppendN(appendCmd, _dtRow["vat"]);
            m_db.InsertAppendA(appendCmd, _dtRow["remarks"]);

            // data_created is always the database NOW(); this path cannot keep an older creation
            // time.
            m_db.InsertAppendN(appendCmd, "NOW()");
            m_db.InsertAppendN(appendCmd, _dtRow["data_creator"]);
            m_db.InsertAppendN(appendCmd, _dtRow["data_updater"]);

            appendCmd.Append(")");

            // insert into table: reg
            sqlCmd += appendCmd.ToString();
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            // update KeyField
            _dtRow[KeyField2] = newSeq;

            // The allocated seq was written to KeyField2 just above; the timestamps set here use
            // the client clock.
            var now = DateTime.Now;
            _dtRow["data_created"] = now;
            _dtRow["data_updated"] = now;

            _dtRow.AcceptChanges();

            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, object _parm,
            bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string sqlCmd;
            StringBuilder appendCmd = new StringBuilder();

            sqlCmd = string.Format("UPDATE {0} SET ", TABLE_NAME);

            // Every editable column is rewritten; data_created and the two keys are never changed
            // by this statement.
            m_db.UpdateAppendD(appendCmd, _dtRow, "dealdate");
            m_db.UpdateAppendA(appendCmd, _dtRow, "pname");
            m_db.UpdateAppendA(appendCmd, _dtRow, "pname_trans");
            m_db.UpdateAppendA(appendCmd, _dtRow, "pnorm");
            m_db.UpdateAppendA(appendCmd, _dtRow, "unit");
            m_db.UpdateAppendN(appendCmd, _dtRow, "qty");
            m_db.UpdateAppendN(appendCmd, _dtRow, "price");
            m_db.UpdateAppendN(appendCmd, _dtRow, "sup_amt");
            m_db.UpdateAppendN(appendCmd, _dtRow, "vat");
            m_db.UpdateAppendA(appendCmd, _dtRow, "remarks");
            m_db.UpdateAppendN(appendCmd, _dtRow, "data_updater");

            // Both keys are needed, because midx alone would match every detail line that shares
            // that midx.
            appendCmd.AppendFormat(" WHERE {0}={1} AND {2}={3}",
                KeyField, _dtRow[KeyField],
                KeyField2, _dtRow[KeyField2]);

            sqlCmd += appendCmd.ToString();
            // Zero affected rows returns false and leaves the row's changes pending.
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// BWMS데이터 (MasterCode, _detSeq)
        /// </summary>
        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _detSeq)) return false;

            // ERP에서는 무조건 기본키로 삭제함.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0)
            {
                // If deleting by the two keys affects no rows, the resource message is shown and
                // false is returned.
                MessageBox.Show(Resources.MSG_DEL_FAIL);
                return false;
            }

            return true;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;

            // pname is both required and capped at 100 characters; pnorm, unit and remarks are
            // only length-checked.
            if (!IsValidCaseRequired("품명", "pname", _dtRow)) return false;

            if (!IsValidCaseMaxLength("품명", "pname", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("규격", "pnorm", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("단위", "unit", _dtRow, 10)) return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

            return true;
        }

        public override bool IsValidDelete(string _mastCode, string _detCode)
        {
            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }
    }
}
