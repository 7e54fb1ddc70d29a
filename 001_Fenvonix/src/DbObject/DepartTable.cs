/// <summary>
/// 부서 테이블 처리 클래스
/// </summary>
using System;
using System.Linq;
using System.Text;
using ZalneVia.DB;
using System.Data;
using static Fenvonix.Modules.FillComboBoxUtil;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.BaseClasses;


namespace Fenvonix.DbObject {
    /// <summary>
    /// Passes "depart" and "code" to TableBase as table name and key field. The instance methods
    /// read them back through TableName and KeyField, while the static members, which have no
    /// instance, use TABLE_NAME and CODE_FIELD, so the two pairs must keep the same values.
    /// </summary>
    internal class DepartTable : TableBase {
        #region 멤버필드
        private const string TABLE_NAME = "depart"; // 테이블명
        private const string CODE_FIELD = "code";   // 코드 필드명

        /// <summary>
        /// The range 1..9999 bounds a code the user types on insert (checked in IsValidInput) and
        /// is also the ceiling passed to GetNewCode. Code 0 lies outside it and is handled as the
        /// system default row.
        /// </summary>
        private const int CODE_MIN = 1;    // 신규 입력으로 허용되는 코드의 최소값
        private const int CODE_MAX = 9999; // 신규 입력으로 허용되는 코드의 최대값
        #endregion
                
        #region 생성자
        public DepartTable(Database _db) : base(_db, "depart", "code") {
        }
        #endregion

        #region 테이블 처리 메서드
        /// <summary>
        /// 자료를 추가합니다
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            // Callers that have already run IsValidInput pass true to skip a second round of
            // checks. Otherwise a failing check returns false before any SQL is built.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) {
                return false;
            }
            
            // 신규로 부여될 코드 값을 가져옵니다 (0 : 에러, 0> : 코드)
            int newCode = GetNewCode(_dtRow, CODE_MAX);
            // The code written is always newCode, never _dtRow[code]. GetNewCode receives the
            // whole row plus CODE_MAX, so a user-typed code that passed IsValidInput reaches the
            // table only through it.
            if (newCode <= 0) return false;

            System.Text.StringBuilder sbValues = new System.Text.StringBuilder();
            // The column order here must match the append calls below one for one. data_updated is
            // not listed, and data_created is filled from the database clock.
            string sSql = string.Format("INSERT INTO {0} (code, name, ocode, hidden, remarks, data_created, data_creator, data_updater) VALUES (", TableName);
            
            // Each InsertAppend call adds one value to sbValues. The N variant is used for numeric
            // columns and for raw SQL such as NOW(); the A variant is used for text columns.
            m_db.InsertAppendN(sbValues, newCode);
            m_db.InsertAppendA(sbValues, _dtRow["name"]);
            
            m_db.InsertAppendN(sbValues, _dtRow["ocode"]);
            m_db.InsertAppendN(sbValues, _dtRow["hidden"]);
            m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
            m_db.InsertAppendN(sbValues, "NOW()");
            m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
            // Closes the VALUES list that sSql opened.
            sbValues.Append(")");

            sSql += sbValues.ToString();
            // Zero affected rows counts as failure, just like an error result.
            if (m_db.ExecuteNonQuery(sSql) <= 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 자료를 수정합니다.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) {
                return false;
            }

            System.Text.StringBuilder sbValues;
            string sSql;

            // Only name, hidden, remarks and data_updater are rewritten, so code and ocode keep
            // the values set at insert.
            sSql = string.Format("UPDATE {0} SET ", TableName);
            sbValues = new System.Text.StringBuilder();
            m_db.UpdateAppendA(sbValues, _dtRow, "name");
            m_db.UpdateAppendN(sbValues, _dtRow, "hidden");
            m_db.UpdateAppendA(sbValues, _dtRow, "remarks");
            m_db.UpdateAppendN(sbValues, _dtRow, "data_updater");
            // The key is taken straight from the row, so _dtRow[KeyField] must hold the existing
            // code; for example, code 5 yields " WHERE code=5".
            sbValues.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sSql += sbValues.ToString();
            if (m_db.ExecuteNonQuery(sSql) <= 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 코드 단위로 자료를 삭제합니다.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !IsValidDelete(_code)) {
                return false;
            }

            // ExecuteDeleteN returns the number of affected rows. A result of 0 or less covers
            // both a missing row and a delete refused because other rows reference it, and the
            // message reports both cases together.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0) {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
                
            return true;
        }
        #endregion

        #region 자료의 유효성 검사 관련 메서드
        /// <summary>
        /// 입력받은 자료의 유효성을 테이블의 상태에 맞게 검사합니다.
        /// </summary>
        /// <returns>true : 유효한 입력값, false : 무효한 입력값</returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow) {
            if (!base.IsValidInput(_saveMode, _dtRow)) {
                return false;
            }

            // 이름은 반드시 입력해야 합니다.
            if (!IsValidCaseRequired("분류명", "name", _dtRow)) {
                return false;
            }

            // 이름의 최대 길이
            if (!IsValidCaseMaxLength("분류명", "name", _dtRow, 50)) {
                return false;
            }

            // 비고의 최대 길이
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) {
                return false;
            }

            // 이름은 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("분류명", "name", _dtRow, false, true, _saveMode)) {
                return false;
            }

            // A typed code is checked only on insert and only when the code cell is filled. A
            // DBNull code skips these checks and is left to GetNewCode in InsertRow.
            if (_saveMode == SaveMode.ADDNEW) {
                if (_dtRow[KeyField] != System.DBNull.Value) {
                    // 신규자료 입력시만 수행되는 체크
                    // 코드 : 신규입력시에는 입력받은 코드를 체크합니다.
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) {
                        return false;
                    }

                    // 코드는 중복되어서는 안됩니다.
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) {
                        return false;
                    }
                }
            } else if (_saveMode == SaveMode.EDIT) {
                // Code 0 is the system default department; comparing the string form matches both
                // int 0 and "0". The refusal is reported through the LastInvalidErr fields, not a
                // message box, so the caller decides how to show it; UpdateRow called with
                // _isCheckedValidity true does not reach this check.
                if (Convert.ToString(_dtRow[KeyField]) == "0") {
                    LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
                    LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
                    LastInvalidErrField = KeyField;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 코드에 해당하는 자료가 삭제 가능한 유효한 자료인지 검사합니다.
        /// </summary>
        /// <param name="_code">삭제하려는 자료의 코드</param>
        /// <returns>true : 유효한 자료, false : 무효한 자료</returns>
        public override bool IsValidDelete(string _code) {
            if (!base.IsValidDelete(_code)) {
                return false;
            }

            // Code 0 is refused here and reported with a message box directly, unlike
            // IsValidInput, which reports through the LastInvalidErr fields.
            if (_code == "0") {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }
            
            return true;
        }
        #endregion

        #region 유틸리티 메서드
        /// <summary>
        /// 신규로 추가할 자료를 반환합니다.
        /// </summary>
        public override DataRow GetNewRow(DataTable _dtTable) {
            // Adds nothing to the base row; unlike EmployeesTable.GetNewRow, no office or
            // storehouse defaults are preset.
            return base.GetNewRow(_dtTable);
        }
        #endregion

        #region Static 메서드
        /// <summary>
        /// 해당 코드의 이름을 반환합니다.
        /// </summary>
        public static string GetName(string _code, Database _db) {
            int codeValue;
            // A non-numeric code returns an empty string without querying, and only the parsed
            // integer is formatted into the SQL.
            if (!int.TryParse(_code, out codeValue)) {
                return string.Empty;
            }
            string sql = string.Format("select name from {0} where code = {1}", TABLE_NAME, codeValue);
            return _db.ExecuteScalar(sql);
        }

        /// <summary>
        /// ComboBox를 채울 정보를 반환합니다. (한 줄짜리 ComboBox일 경우)
        /// </summary>
        public static FillComboBoxData GetFillComboBoxData(int _officeCode) {
            FillComboBoxData fillComboBoxData = new FillComboBoxData {
                DisplayField = "name",
                ValueField = CODE_FIELD,
            };

            // The display text is "[code] name"; for example, code 3 named Sales shows as "[3]
            // Sales". Rows whose hidden value is not 0 are left out.
            string sSql = " SELECT s.code, CONCAT('[', s.code, '] ', s.name) as name FROM depart s";
            sSql   += " WHERE s.hidden = 0 ";
            // A positive office code narrows the list to that office's departments plus code 0,
            // the system default row, which the OR keeps in every list. An office code of 0 or
            // less lists every visible department.
            if (_officeCode > 0) {
                sSql += " AND ( s.ocode = " + _officeCode;
                sSql += " OR s.code = 0 ) ";
            }
            sSql   += " ORDER BY s.code";
            fillComboBoxData.FullSql = sSql;
            
            return fillComboBoxData;
        }
        #endregion

        /// <summary>
        /// Adapter for the generic find box: it opens DepartFindWindow, copies the code and name
        /// out of the chosen row, and turns a typed code back into a name through GetName.
        /// </summary>
        internal class DataFind : IFindBox {
            public Window GetFindWindow(object _parms) {
                return new DepartFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams() {
                return new DepartFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow) {
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db) {
                return DepartTable.GetName(_code, _db);
            }
        }
    }
}
