/*
 * Handles fix_setting_except rows, which are dated exceptions attached to a fix_setting record and
 * keyed by the pair setting_code and seq. InsertRow asks GetNewDtlSeq for the next seq, writes the
 * row, and copies seq and timestamps back into the DataRow. UpdateRow rewrites only except_date,
 * remarks and data_updater, and DeleteRow removes one key pair. IsValidInput looks for a repeated
 * date among the rows held in the same DataTable.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;

using ZalneVia;
using ZalneVia.DB;

using Fenvonix;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Summary description for FixSettingExceptTable
    /// </summary>
    class FixSettingExceptTable : TableBase
    {
        #region Constants

        private const string TABLE_NAME        = "fix_setting_except";
        private const string CODE_FIELD1    = "setting_code";
        private const string CODE_FIELD2    = "seq";
        #endregion

        #region Construct, Destruct
        /// <summary>
        /// Registers setting_code and seq as the two key fields with TableBase.
        /// </summary>
        public FixSettingExceptTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD1, true, CODE_FIELD2, true)
        {
        }
        
        #endregion

        #region override Etc
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // Delegates with insert position -1 so that both overloads clear except_date the same
            // way.
            return this.GetNewRow(_dtTable, -1);
        }

        public override DataRow GetNewRow(DataTable _dtTable, int _insertPos)
        {
            DataRow drA = base.GetNewRow(_dtTable, _insertPos);
            // A new row starts with no exception date, and IsValidInput accepts an empty date
            // without checking it.
            drA["except_date"] = DBNull.Value;
            return drA;
        }

        #endregion

        #region IO Methods
        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            // Both key parts must parse as longs, which are then written into the WHERE clause.
            // Anything else returns false without touching the database.
            if (!long.TryParse(_mastCode, out long mastCode) || !long.TryParse(_detSeq, out long detSeq)) return false;

            var strQ = string.Empty;

            strQ = string.Format(" DELETE FROM {0} WHERE setting_code = {1} AND seq = {2}", TableName, mastCode, detSeq);

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;
            return true;
        }

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
           
            var strQVals = new StringBuilder();
            var iSeq = 0;
            // The next seq for this setting_code is computed before the INSERT and written back to
            // the row only if the insert succeeds.
            iSeq = this.GetNewDtlSeq(_dtRow, KeyField, KeyField2);
            string strQ = string.Empty;
            strQ = string.Format("INSERT INTO {0}(setting_code, seq, except_date, remarks, autoyn, data_created, data_creator, data_updater", TableName);
            strQ += ") VALUES (";
            m_db.InsertAppendA(strQVals, _dtRow[CODE_FIELD1]);
            m_db.InsertAppendA(strQVals, iSeq);
            // except_date is reformatted as yyyy-MM-dd text, which drops any time part.
            m_db.InsertAppendA(strQVals, GMod.ConvertToDateTimeString(_dtRow["except_date"].ToString(), "yyyy-MM-dd"));
            m_db.InsertAppendA(strQVals, _dtRow["remarks"]);
            m_db.InsertAppendN(strQVals, _dtRow["autoyn"]);
            m_db.InsertAppendN(strQVals, "NOW()");
            m_db.InsertAppendN(strQVals, _dtRow["data_creator"]);
            m_db.InsertAppendN(strQVals, _dtRow["data_updater"]);
            strQVals.Append(")");
            strQ += strQVals.ToString();

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;

           
            // Copies the new seq and local timestamps into the row, then calls AcceptChanges. The
            // row becomes Unchanged, so a later save pass does not insert it again. These
            // timestamps come from the client clock, not from the server's NOW().
            _dtRow[CODE_FIELD2] = iSeq;
            var dtNow = DateTime.Now;
            _dtRow["data_created"] = dtNow;
            _dtRow["data_updated"] = dtNow;
            _dtRow.AcceptChanges();

            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
           
            if (!long.TryParse(Convert.ToString(_dtRow[CODE_FIELD1]), out long settingCode) ||
                !long.TryParse(Convert.ToString(_dtRow[CODE_FIELD2]), out long seq)) return false;

            var strQVals = new StringBuilder();

            //-------------------------------------------
            // Update
            //-------------------------------------------
            string strQ = string.Empty;
            strQ = string.Format("UPDATE {0} SET ", TableName);
            // autoyn is set on insert but not rewritten here.
            m_db.UpdateAppendA(strQVals, "except_date", GMod.ConvertToDateTimeString(_dtRow["except_date"].ToString(), "yyyy-MM-dd"));
            m_db.UpdateAppendA(strQVals, "remarks", _dtRow["remarks"]);
            m_db.UpdateAppendN(strQVals, "data_updater", _dtRow["data_updater"]);
            strQVals.AppendFormat(" WHERE setting_code = {0}", settingCode);
            strQVals.AppendFormat(" AND seq = {0}", seq);
            strQ += strQVals.ToString();

            m_db.ExecuteNonQuery(strQ);
            _dtRow["data_updated"] = DateTime.Now;
            return true;
        }
        /// <summary>
        /// Builds a blank row and appends it to the table. Columns of the listed numeric and
        /// Boolean types get 0 and string columns get the empty string. Other types, such as
        /// DateTime or decimal, keep what NewRow gives them. The row is already in _dtTable.Rows
        /// when returned.
        /// </summary>
        public DataRow GetNewRow_Each(DataTable _dtTable)
        {
            var dr = _dtTable.NewRow();

            var arrTypeNum = new[]
            {
                typeof (Int64), 
                typeof (int), 
                typeof (Int16),
                typeof (SByte), 
                typeof (Boolean), 
                typeof (double), 
                typeof (byte)
            };

            var typeString = typeof (String);

            foreach (DataColumn drClmn in _dtTable.Columns)
            {
                if (arrTypeNum.Contains(drClmn.DataType))
                {
                    dr[drClmn.ColumnName] = 0;
                }
                else if (drClmn.DataType == typeString)
                {
                    dr[drClmn.ColumnName] = string.Empty;
                }
            }

            _dtTable.Rows.Add(dr);

            return dr;
        }
        #endregion

        public override bool IsValidInput(SaveMode _mode, DataRow _row)
        {
            // 제외일이 비어있으면 체크하지 않음
            if (_row["except_date"] == DBNull.Value) return true;

            // row를 추가중이거나 수정중일 때 같은 table 안에 동일 제외일이 있는지 확인
            DateTime checkDate = Convert.ToDateTime(_row["except_date"]).Date;
            var e = _row.Table.AsEnumerable();
            // RowState is tested first because reading a field of a Deleted row throws, and the
            // row being saved is excluded by reference. Comparing .Date makes two entries on the
            // same day at different times count as duplicates. Only rows in this DataTable are
            // compared, not the database.
            if (e.Any(r => r.RowState != DataRowState.Deleted &&
                                  r != _row &&
                                  r["except_date"] != DBNull.Value &&
                                  Convert.ToDateTime(r["except_date"]).Date == checkDate))
            {
                this.LastInvalidErrMessage = "이미 등록된 제외일자입니다.";
                return false;
            }

            return true;
        }
    }
}
