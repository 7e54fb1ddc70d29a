/*
 * Stores, edits, deletes and checks authority user group rows in the authority_user_group table,
 * using TableBase and the Database helper. InsertRow and UpdateRow run IsValidInput unless the
 * caller says it has already been run, build SQL text by appending the row's values, and report
 * failure when no row is affected. DeleteRow first passes IsValidDelete, then removes the group's
 * authority_set rows and the group row in one transaction. The static helpers read a group name by
 * code and describe how a combo box is filled from this table.
 */
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Windows;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// AuthorityUserGroupTable :권한그룹
    /// </summary>
    class AuthorityUserGroupTable : TableBase
    {
        /// <summary>
        /// These names are static, so the static GetName and GetFillComboBoxData can use them
        /// without an instance. The constructor also hands them to the base class.
        /// </summary>
        private const string TABLE_NAME = "authority_user_group";
        private const string CODE_FIELD = "code";

        /// <summary>
        /// This range limits an explicit code in IsValidInput. CODE_MAX is also the upper bound
        /// passed to GetNewCode.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;

        
        public AuthorityUserGroupTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD, true)
        { }
       
        /// <summary>
        /// 자료 저장
        /// </summary>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // A caller that has already run IsValidInput passes true so the checks are not
            // repeated.
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;
            }

            // The inserted code always comes from GetNewCode, not from the row's key column. A
            // result of zero or below cancels the insert.
            int code = GetNewCode(_dtRow, CODE_MAX, "");
            if(code <= 0)
            {
                return false;
            }            

            var colNames = new StringBuilder();
            string sql = string.Empty;

            // The column order must match the six Append calls below: code, name, remarks,
            // data_created, data_creator, data_updater.
            sql = "INSERT INTO authority_user_group (code, name, remarks, data_created, data_creator, data_updater";
            sql += " ) VALUES (";

            m_db.InsertAppendN(colNames, code);
            m_db.InsertAppendA(colNames, _dtRow["name"]);
            m_db.InsertAppendA(colNames, _dtRow["remarks"]);
            // data_created is filled from the database's NOW(), not from the row.
            m_db.InsertAppendN(colNames,"NOW()");
            m_db.InsertAppendN(colNames, _dtRow["data_creator"]);
            m_db.InsertAppendN(colNames, _dtRow["data_updater"]);

            // Closes the VALUES list opened above.
            colNames.Append(")");

            sql += colNames.ToString();            

            // Zero affected rows is treated as a failed insert.
            if (m_db.ExecuteNonQuery(sql) <= 0) return false;         

            return true;
        }
        /// <summary>
        /// 자료 수정
        /// </summary>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) return false;
            }            

            var colNames = new StringBuilder();
            string sql = string.Empty;
            sql = "UPDATE authority_user_group SET ";

            // Only name, remarks and data_updater are rewritten. The code, data_created and
            // data_creator keep their stored values.
            m_db.UpdateAppendA(colNames, _dtRow, "name");
            m_db.UpdateAppendA(colNames, _dtRow, "remarks");
            m_db.UpdateAppendN(colNames, _dtRow, "data_updater");

            // The row's own key value selects the single group to update.
            colNames.AppendFormat(" WHERE {0} = {1} ", KeyField, _dtRow[KeyField]);

            sql += colNames.ToString();
            if (m_db.ExecuteNonQuery(sql) <= 0) return false;
            
            return true;
        }
        /// <summary>
        /// 자료삭제(코드값)
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidDelete(_code)) return false;
            }
            // If the group row itself cannot be deleted, rolling back also restores the
            // authority_set rows deleted just before, and the user is shown a message.
            using (DbTransaction t = m_db.BeginTransaction())
            {
                // The count from this delete is not checked, so a group with no authority_set rows
                // still goes on to the main delete.
                m_db.ExecuteDeleteN("authority_set", "auth_group_code", _code); // 권한그룹에 속한 항목 전부 삭제
                if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
                {
                    t.Rollback();
                    MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                    return false;
                }
                t.Commit();
            }
            return true;
        }
        /// <summary>
        /// 유효성검사
        /// </summary>
        /// <param name="_saveMode"></param>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // The base checks run first. Each check ends validation at its first failure.
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;

            if (!IsValidCaseRequired("권한그룹명", "name", _dtRow)) return false;
            if (!IsValidCaseMaxLength("권한그룹명", "name", _dtRow, 50)) return false;          
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

            // 중복검사
            if (!IsValidCaseUniq("권한그룹명", "name", _dtRow, false, true, _saveMode, "", false, false)) return false;

            // When adding, an explicit code is range-checked and uniqueness-checked. For example,
            // 10000 fails the 1..9999 range.
            if (_saveMode == SaveMode.ADDNEW)
            {  // 저장 모드일때만
                // 지정코드일때만 중복/범위검사 - 코드 필드는 기본키일때만 사용한다.
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) { return false; }
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false)) return false;
                }
            }
            else if (_saveMode == SaveMode.EDIT)
            { // 수정 모드일때만
                // The key is compared as text, so both an integer 0 and "0" identify the system
                // row. It is refused with the error fields set for the caller.
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
                    LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
                    LastInvalidErrField = KeyField;
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 유효성검사(삭제)
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) return false;

            // Codes 0, 1 and 2 can never be deleted. The test is exact string equality, so "02" is
            // not caught here.
            if (_code.Equals("0"))
            {
                MsgBox.ShowInformation("시스템의 기본 자료이므로 수정만 가능합니다.", "알림");
                return false;
            }
            else if (_code.Equals("1"))
            {
                MsgBox.ShowInformation("관리자 그룹은 삭제하실 수 없습니다.", "알림");
                return false;
            }
            else if (_code.Equals("2"))
            {
                MsgBox.ShowInformation("시스템 기본자료이므로 삭제하실 수 없습니다.", "알림");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 지정된 DataTable의 새로운 자료행을 리턴(자료는 없음)
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <returns></returns>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // This only delegates to the base class.
            return base.GetNewRow(_dtTable);
        }
        /// <summary>
        /// 권한 그룹명 
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_db"></param>
        /// <returns></returns>
        public static string GetName(string _code, Database _db)
        {
            int code;
            // Text that does not parse as an integer returns an empty string without a query. Only
            // the parsed integer is placed in the SQL.
            if (!int.TryParse(_code, out code)) return string.Empty;

            string sql = string.Format("SELECT name FROM {0} WHERE code = {1}", TABLE_NAME, code);
            return _db.ExecuteScalar(sql, false);
        }
        /// <summary>
        /// 콤보박스 채우기 객체를 생성
        /// </summary>
        /// <returns></returns>
        public static FillComboBoxData GetFillComboBoxData(string _where = "")
        {
            // Values are codes, and the displayed text is built as "[code] name", for example "[3]
            // Sales". It is aliased as name to match DisplayField, ordered by code, and filtered
            // by _where.
            return new FillComboBoxData
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlSelect = "CONCAT('[', code, '] ', name) AS name",
                SqlOrderBy = CODE_FIELD,
                SqlWhere = _where
            };
        }
    }
}
