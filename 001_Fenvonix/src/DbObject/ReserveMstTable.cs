/*
 * Saves reservation master rows from an ADO.NET DataRow into reserve_m, using the m_db helper that
 * TableBase provides. InsertRow and UpdateField first run this class's IsValidInput, unless the
 * caller passes true for the checked flag. Each then builds its SQL text by handing values to m_db
 * append helpers and executes it. On success it writes the generated key or an update stamp back
 * into the row and calls AcceptChanges. DeleteRow removes a master by key. DeleteEmptyMaster
 * removes one only when reserve_d holds no row with its midx.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ZalneVia.DB;
using MjWpfControls;
using System.Data;

namespace Fenvonix.DbObject
{
    class ReserveMstTable : TableBase
    {
        /// <summary>
        /// Target table for every statement this class builds itself; the same value is handed to
        /// the base constructor.
        /// </summary>
        private static string TABLE_NAME = "reserve_m";
        /// <summary>
        /// Detail table, read only by the NOT EXISTS test in DeleteEmptyMaster.
        /// </summary>
        private static string TABLE_DET_NAME = "reserve_d";
        /// <summary>
        /// Key column name given to the base; DeleteEmptyMaster writes midx literally in its SQL,
        /// so the two must agree.
        /// </summary>
        private const string CODE_FIELD = "midx";
        /// <summary>
        /// Only forwards the table, key column and a true flag to TableBase; this class keeps no
        /// state of its own.
        /// </summary>
        public ReserveMstTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        #region 기본함수

        /// <summary>
        /// Returns false without touching the row when validation or the INSERT fails; on success
        /// the row receives the new key and is accepted.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Callers that already ran IsValidInput pass true to avoid a second run and a second
            // message.
            if (_isCheckedValidity == false)
            {
                if (IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
                {
                    return false;
                }
            }

            //-----------------------------------------------
            // insert 문 생성
            //-----------------------------------------------
            string strSql;
            StringBuilder sbValues = new StringBuilder();
            strSql = string.Format("INSERT INTO {0}", TABLE_NAME);
            // These sixteen column names must match, in the same order, the sixteen append calls
            // below; adding a column means adding both.
            strSql += " (ocode, reserve_date, reserve_time, reserve_end_time, reserve_name, reserve_hpno, reserve_number, route, reserve_state, ccode, car_code, input_type, remarks, data_created, data_creator, data_updater";
            strSql += ") VALUES (";
            m_db.InsertAppendN(sbValues, _dtRow["ocode"]);
            m_db.InsertAppendD(sbValues, _dtRow["reserve_date"]);
            m_db.InsertAppendA(sbValues, _dtRow["reserve_time"]);
            m_db.InsertAppendA(sbValues, _dtRow["reserve_end_time"]);
            m_db.InsertAppendA(sbValues, _dtRow["reserve_name"]);
            m_db.InsertAppendA(sbValues, _dtRow["reserve_hpno"]);
            m_db.InsertAppendA(sbValues, _dtRow["reserve_number"]);
            m_db.InsertAppendN(sbValues, _dtRow["route"]);
            m_db.InsertAppendN(sbValues, _dtRow["reserve_state"]);
            m_db.InsertAppendN(sbValues, _dtRow["ccode"]);
            m_db.InsertAppendN(sbValues, _dtRow["car_code"]);
            m_db.InsertAppendN(sbValues, _dtRow["input_type"]);
            m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
            // data_created takes the server's NOW() instead of a value from the row.
            m_db.InsertAppendN(sbValues, "NOW()");
            m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
            sbValues.Append(")");
            strSql += sbValues.ToString();

            //-----------------------------------------------
            // insert 실행행
            //-----------------------------------------------
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                // The row is left with its pending changes and no key when the statement reports
                // no inserted row.
                return false;
            }

            //-----------------------------------------------
            // LastInsertID를 구한다.
            //-----------------------------------------------
            int nLastInsertID = m_db.GetLastInsertID();
            // The generated midx is read right after the INSERT on the same m_db and stored as the
            // row key, which UpdateField later puts in its WHERE clause.
            _dtRow[KeyField] = nLastInsertID;

            DateTime nowDateTime = DateTime.Now;
            // data_updated is not in the INSERT list; the local row is stamped with the client
            // clock so it carries a value without a re-read.
            _dtRow["data_updated"] = nowDateTime;
            // AcceptChanges makes the saved values the Original version, so later edits are
            // compared against what was just written.
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Writes one changed field (car_code together with ccode) plus data_updater. Fields not in the switch add nothing. That
        /// leaves the SET clause holding only data_updater.
        /// </summary>
        public bool UpdateField(DataRow _dtRow, string _fieldName, bool _isCheckedValidity = false)
        {
            // EDIT mode validates the whole row, so a failing unrelated field also blocks this
            // single-field update.
            if (_isCheckedValidity == false)
            {
                if (IsValidInput(SaveMode.EDIT, _dtRow) == false)
                {
                    return false;
                }
            }

            //-----------------------------------------------
            // update 문 생성
            //-----------------------------------------------
            string strSql;
            StringBuilder sbSet = new StringBuilder();
            strSql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            switch (_fieldName)
            {
                case "reserve_date":
                    m_db.UpdateAppendD(sbSet, _dtRow, _fieldName);
                    break;

                case "reserve_time":
                case "reserve_end_time":
                    m_db.UpdateAppendA(sbSet, _dtRow, _fieldName);
                    break;

                case "route":
                case "reserve_state":
                case "ccode":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                // A car is written with its customer, as a car picked on a saved booking may belong to another one
                case "car_code":
                    m_db.UpdateAppendN(sbSet, _dtRow, "ccode");
                    m_db.UpdateAppendN(sbSet, _dtRow, "car_code");
                    break;

                case "reserve_name":
                case "reserve_hpno":
                case "reserve_number":
                case "remarks":
                    m_db.UpdateAppendA(sbSet, _dtRow, _fieldName);
                    break;

                case "data_updated":
                    // The server's NOW() is written here instead of the row value, which is why
                    // the local stamp further down is skipped for this field.
                    m_db.UpdateAppendN(sbSet, "data_updated", "NOW()");
                    break;

                default:
                    break;
            }

            m_db.UpdateAppendN(sbSet, _dtRow, "data_updater");
            // The key comes from the row's current value, as set by InsertRow or a previous load.
            sbSet.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            strSql += sbSet.ToString();

            //-----------------------------------------------
            // update 실행행
            //-----------------------------------------------
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                // Returning before AcceptChanges keeps the row's pending changes, so the caller
                // can retry.
                return false;
            }

            // For data_updated the server already wrote NOW(); any other field stamps the local
            // row with the client clock.
            if (_fieldName != "data_updated")
            {
                _dtRow["data_updated"] = DateTime.Now;
            }
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Deletes by key through ExecuteDeleteN. A count of zero or less shows a message box and
        /// returns false. The message says the data could not be deleted because referencing data
        /// exists or an error occurred.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (_isCheckedValidity == false)
            {
                if (IsValidDelete(_code) == false) return false;
            }

            //-----------------------------------------------
            // delete 문 생성
            //-----------------------------------------------
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Base checks run first, then each check in the order shown stops at its first failure.
        /// reserve_end_time, route, ccode and car_code are not checked, and remarks is only limited
        /// to 500.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (base.IsValidInput(_saveMode, _dtRow) == false) return false;

            // 예약일자
            if (IsValidCaseRequired("예약일자", "reserve_date", _dtRow) == false) return false;

            // 예약시간
            if (IsValidCaseRequired("예약시간", "reserve_time", _dtRow) == false) return false;

            // 예약자명
            if (IsValidCaseRequired("예약자명", "reserve_name", _dtRow) == false) return false;

            // 예약자연락처
            if (IsValidCaseRequired("예약자연락처", "reserve_hpno", _dtRow) == false) return false;

            // 차량번호
            if (IsValidCaseRequired("차량번호", "reserve_number", _dtRow) == false) return false;

            // 비고
            if (IsValidCaseMaxLength("비고", "remarks", _dtRow, 500) == false) return false;

            return true;
        }

        /// <summary>
        /// Adds no rule of its own beyond the base check.
        /// </summary>
        public override bool IsValidDelete(string _code)
        {
            if (base.IsValidDelete(_code) == false) return false;

            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        #endregion

        /// <summary>
        /// Detail에 자료가 하나도 없으면 Master도 삭제
        /// </summary>
        /// <param name="_midx"></param>
        public void DeleteEmptyMaster(int _midx)
        {
            // 디테일 0건 일때 마스터 삭제
            string strWhere = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx, TABLE_DET_NAME);
            // One statement both tests for details and deletes, so a master with any reserve_d row
            // stays in place; the affected count is not returned to the caller.
            m_db.ExecuteNonQuery(strWhere);
        }

    }
}
