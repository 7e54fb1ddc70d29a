/*
 * Saves reservation detail rows in reserve_d, keyed by midx plus a per-master seq, on top of
 * TableBase. InsertRow validates the row, allocates the next seq and writes it back into the row;
 * UpdateRow rewrites the editable columns by both keys; DeleteRow removes one pair. FixUpdate
 * records which sale detail a reservation line became, or its cancel date, and then sets the
 * reserve_m state through UpdateReserveState. Every successful write calls AcceptChanges, so the
 * in-memory row matches what was stored.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace Fenvonix.DbObject
{
    class ReserveDetTable : TableBase
    {
        /// <summary>
        /// midx and seq together form the key. Both go to the base constructor and into every WHERE
        /// clause and delete in this class.
        /// </summary>
        private const string KeyField = "midx";
        private const string KeyField2 = "seq";

        private static string MST_TABLE_NAME = "reserve_m";
        private static string TABLE_NAME = "reserve_d";

        public ReserveDetTable(ZalneVia.DB.Database _db)
            : base(_db, TABLE_NAME, KeyField, true, KeyField2, true)
        {
        }

        public override bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }
            // Taken before the seq is allocated; when true, the new seq is passed to InsertMidRow
            // before the row itself is inserted.
            bool isMidInserted = IsMidInsertedRow(_dtRow);

            int newSeq = GetNewDtlSeq(_dtRow, "", "");
            // A seq of 0 or less stops the insert before any SQL runs.
            if (newSeq <= 0) return false;

            if (isMidInserted)
            {
                InsertMidRow(newSeq, _dtRow);
            }

            string sql;
            StringBuilder sbQueryPart = new StringBuilder();
            sql = "INSERT INTO " + TABLE_NAME + " (";
            //////////////////////////  데이터 입력 쿼리문 시작///////////////////////
            sql += " midx, seq, fcode, fix_name, gong_amt, ";
            sql += " remarks, input_type, ";
            sql += " data_created, data_creator, data_updater";
            sql += ") VALUES (";
            m_db.InsertAppendN(sbQueryPart, _dtRow[KeyField]);
            m_db.InsertAppendN(sbQueryPart, newSeq);
            m_db.InsertAppendN(sbQueryPart, _dtRow["fcode"]);
            m_db.InsertAppendA(sbQueryPart, _dtRow["fix_name"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["gong_amt"]);
            m_db.InsertAppendA(sbQueryPart, _dtRow["remarks"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["input_type"]);
            // NOW() goes through the numeric appender, so it reaches the SQL unquoted and the
            // server sets data_created. data_updated is not inserted; only the in-memory row
            // receives it below.
            m_db.InsertAppendN(sbQueryPart, "NOW()");
            m_db.InsertAppendN(sbQueryPart, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["data_updater"]);
            sbQueryPart.Append(")");
            //////////////////////////  데이터 입력 쿼리문 끝///////////////////////
            sql += sbQueryPart.ToString();
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {

                return false;
            }

            // Copies the stored seq and the times into the row. The times come from the client
            // clock, so they can differ slightly from the server's NOW(). AcceptChanges then marks
            // the row unchanged.
            _dtRow[KeyField2] = newSeq;
            DateTime today = DateTime.Now;
            _dtRow["data_created"] = today;
            _dtRow["data_updated"] = today;
            _dtRow.AcceptChanges();

            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }
            string sql;

            //////////////////////////  데이터 입력 쿼리문 시작///////////////////////
            StringBuilder sbQueryPart = new StringBuilder();
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);

            // Only fcode, fix_name, gong_amt, remarks and data_updater change; input_type,
            // dest_midx, dest_seq and cancel_date are left as they are.
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "fcode");
            m_db.UpdateAppendA(sbQueryPart, _dtRow, "fix_name");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "gong_amt");

            m_db.UpdateAppendA(sbQueryPart, _dtRow, "remarks");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "data_updater");

            sbQueryPart.AppendFormat(" WHERE {0}={1} AND {2}={3}",
                KeyField, _dtRow[KeyField],
                KeyField2, _dtRow[KeyField2]);

            //////////////////////////  데이터 입력 쿼리문 끝///////////////////////            

            sql += sbQueryPart.ToString();
            // Zero affected rows, such as a midx/seq pair that no longer exists, counts as
            // failure, and the row keeps its pending changes.
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }
            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();
            return true;

        }

        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _detSeq))
            {
                return false;
            }

            if (m_db.ExecuteDeleteN(TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0)
            {
                System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 저장 시점의 입력자료 유효성을 검증한다.
        /// <para>Empty, Default, Range Check</para>
        /// </summary>
        /// <returns></returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            /// Master Validity Check
            if (!base.IsValidInput(_saveMode, _dtRow))
                return false;

            // Checks stop at the first failure. fcode is required, fix_name is limited to 100 and
            // remarks to 500 through IsValidCaseMaxLength, and gong_amt must lie within
            // ±999,999,999,999.
            if (!IsValidCaseRequired("정비코드", "fcode", _dtRow))
                return false;
            if (!IsValidCaseMaxLength("정비명", "fix_name", _dtRow, 100))
                return false;

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 500))
                return false;

            if (!IsValidCaseRange("공임비", "gong_amt", _dtRow, -999999999999, 999999999999))
                return false;

            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // Passes -1 as the insert position to the base's GetNewRow.
            return GetNewRow(_dtTable, -1);
        }
        public override DataRow GetNewRow(DataTable _dtTable, int _insertPos)
        {
            return base.GetNewRow(_dtTable, _insertPos);
        }

        /// <summary>
        /// 주문용 데이터 연결 끊기
        /// </summary>
        /// <param name="_dtRowOrderDetail"></param>
        /// <param name="_saleMstIdx"></param>
        /// <param name="_saleDetIdx"></param>
        /// <param name="_state"></param>
        /// <param name="_canceldate"></param>
        /// <returns></returns>
        public bool FixUpdate(DataRow _dtRowOrderDetail, int _saleMstIdx, int _saleDetIdx, int _state, String _canceldate = "")
        {
            // The keys are unboxed with (int), so the row must hold Int32 values in midx and seq.
            int alphaMidx = (int)_dtRowOrderDetail[KeyField];
            int alphaSeq = (int)_dtRowOrderDetail[KeyField2];

            // Either a cancel date or a positive sale master index is required. A cancel with
            // _saleMstIdx 0 still runs and writes dest_midx 0.
            if (string.IsNullOrEmpty(_canceldate) && _saleMstIdx <= 0) return false;

            DataTable dtFix = GetEmptyDataTable();
            GetNewRow(dtFix);

            StringBuilder sbQueryPart = new StringBuilder();
            sbQueryPart.AppendFormat("UPDATE {0} SET ", TABLE_NAME);
            sbQueryPart.AppendFormat("dest_midx = {0} ,", _saleMstIdx);
            sbQueryPart.AppendFormat("dest_seq = {0}", _saleDetIdx);

            if (!string.IsNullOrEmpty(_canceldate))
            {
                // The text "NULL", in any letter case, clears cancel_date. Any other text is
                // quoted, with single quotes doubled.
                if (_canceldate.ToUpper() == "NULL")
                    sbQueryPart.Append(", cancel_date = NULL");
                else
                    sbQueryPart.AppendFormat(", cancel_date = '{0}'", _canceldate.Replace("'", "''"));
            }

            sbQueryPart.AppendFormat(" WHERE {0}={1} AND {2}={3}",
                KeyField, alphaMidx,
                KeyField2, alphaSeq);

            if (m_db.ExecuteNonQuery(sbQueryPart.ToString()) <= 0)
                return false;

            _dtRowOrderDetail["data_updated"] = DateTime.Now;
            _dtRowOrderDetail.AcceptChanges();

            // The master state is set only after the detail update succeeds. Its result is
            // ignored, so FixUpdate returns true even when no reserve_m row changed.
            UpdateReserveState(alphaMidx, _state);
            return true;
        }


        public bool UpdateReserveState(int _mastCode, int _state)
        {
            string sql = string.Empty;

            sql = "UPDATE reserve_m ";
            sql += string.Format(" SET reserve_state = {0} ", _state);
            sql += string.Format(" WHERE {0}={1} ", KeyField, _mastCode);

            // Only a negative result counts as failure; zero updated rows, such as an unknown
            // midx, still returns true.
            if (m_db.ExecuteNonQuery(sql) < 0) return false;
            return true;
        }
    }
}
