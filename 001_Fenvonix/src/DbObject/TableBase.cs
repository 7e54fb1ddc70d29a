/*
 * Base class for table objects. It holds the database, the table name and up to three key fields,
 * and provides helpers that subclasses and screens combine. The insert, update and delete entry
 * points throw unless a subclass overrides them. Each validation helper returns false after
 * SetInvalid has recorded a code, a message and a field in the LastInvalid properties, and
 * IsValidInput and IsValidDelete clear these first. Detail rows that are not yet saved carry a
 * non-positive sequence. The new-row, mid-insert, move and grid helpers all use IsNewKey to tell
 * saved rows from new ones, and they keep the database sequences and the in-memory rows in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MjWpfControls;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// DB 테이블 객체의 기본 클래스.
    /// 테이블명과 키 필드(최대 3개)를 가지고, 자료 추가/수정/삭제의 틀과 입력값 검사(IsValidCase...)를 제공한다.
    /// 검사에 실패하면 LastInvalidErrCode, LastInvalidErrMessage, LastInvalidErrField 에 이유를 남긴다.
    /// </summary>
    internal class TableBase
    {
        /// <summary>
        /// 입력값 검사 실패 사유
        /// </summary>
        public enum InvalidErrorType
        {
            /// <summary>
            /// NONE means no failure is recorded. ClearInvalid resets to it.
            /// </summary>
            NONE = 0,
            REQUIRED,           // 필수 입력 누락
            MAX_LENGTH,         // 길이 초과
            RANGE,              // 범위 벗어남
            DUPLICATED,         // 중복
            FORMAT,             // 형식 오류
            FOREIGN_KEY,        // 참조 자료 존재
            NOT_MODIFIED,       // 변경된 자료 없음
            SYSTEM_DATA,        // 시스템 기본 자료
            BUSINESS_RULE_ERR   // 업무 규칙 위반
        }

        /// <summary>
        /// 행 이동 방향
        /// </summary>
        public enum MoveRowDirection
        {
            UP,
            DOWN,
            DIRECT
        }

        /// <summary>
        /// 자주 쓰는 필드명
        /// </summary>
        public static class C
        {
            public const string midx = "midx";
            public const string seq = "seq";
            public const string code = "code";
            public const string name = "name";
            public const string buyprice = "buyprice";
            public const string saleprice = "saleprice";
        }

        /// <summary>
        /// 형식 검사 함수 (예: ZalneVia.DataVerify.IsValidZipCode)
        /// </summary>
        public delegate bool IsValidHandler(string _value);

        /// <summary>
        /// The connection used by every query this class builds. It is set once, by the
        /// constructor.
        /// </summary>
        protected Database m_db;

        /// <summary>
        /// 입력값 검사에서 건너뛸 필드 (화면에서 지정)
        /// </summary>
        public string[] SkipValidations { get; set; }

        public string TableName { get; set; }
        /// <summary>
        /// KeyField is the master key. KeyField2 and KeyField3 are the detail and sub-detail
        /// sequence fields; the shorter constructors leave them null.
        /// </summary>
        public string KeyField { get; protected set; }
        public string KeyField2 { get; protected set; }
        public string KeyField3 { get; protected set; }

        /// <summary>
        /// 키 필드가 숫자인지 여부 (SQL 에서 따옴표 없이 쓴다)
        /// </summary>
        protected bool m_isNumKey1;
        protected bool m_isNumKey2;
        protected bool m_isNumKey3;

        public InvalidErrorType LastInvalidErrCode { get; set; }
        /// <summary>
        /// Starts as empty rather than null, so a caller can show the message before any check has
        /// run.
        /// </summary>
        public string LastInvalidErrMessage { get; set; } = string.Empty;
        public string LastInvalidErrField { get; set; } = string.Empty;

        /// <summary>
        /// Single-key form: the second and third keys are null, so the detail-sequence helpers have
        /// no field to work on.
        /// </summary>
        public TableBase(Database _db, string _tableName, string _keyField, bool _isNumKey = true)
            : this(_db, _tableName, _keyField, _isNumKey, null, true, null, true)
        {
        }

        public TableBase(Database _db, string _tableName, string _keyField, bool _isNumKey, string _keyField2, bool _isNumKey2)
            : this(_db, _tableName, _keyField, _isNumKey, _keyField2, _isNumKey2, null, true)
        {
        }

        public TableBase(Database _db, string _tableName, string _keyField, bool _isNumKey, string _keyField2, bool _isNumKey2, string _keyField3, bool _isNumKey3)
        {
            m_db = _db;
            TableName = _tableName;
            KeyField = _keyField;
            KeyField2 = _keyField2;
            KeyField3 = _keyField3;
            m_isNumKey1 = _isNumKey;
            m_isNumKey2 = _isNumKey2;
            m_isNumKey3 = _isNumKey3;
        }

        #region 자료 추가/수정/삭제 (하위 테이블에서 구현)

        /// <summary>
        /// Each data-changing method throws NotSupportedException naming the concrete type, so
        /// calling one a subclass has not overridden fails at once.
        /// </summary>
        public virtual bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            throw new NotSupportedException(GetType().Name + ".InsertRow");
        }

        public virtual bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            throw new NotSupportedException(GetType().Name + ".InsertRow");
        }

        public virtual bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            throw new NotSupportedException(GetType().Name + ".UpdateRow");
        }

        public virtual bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            throw new NotSupportedException(GetType().Name + ".UpdateRow");
        }

        public virtual bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            throw new NotSupportedException(GetType().Name + ".DeleteRow");
        }

        public virtual bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            throw new NotSupportedException(GetType().Name + ".DeleteRow");
        }

        public virtual bool DeleteRow(string _mastCode, string _mastSeq, string _detSeq, bool _isCheckedValidity = false)
        {
            throw new NotSupportedException(GetType().Name + ".DeleteRow");
        }

        #endregion

        #region 새 행

        /// <summary>
        /// 기본값을 채운 새 행을 테이블 끝에 추가한다.
        /// </summary>
        public virtual DataRow GetNewRow(DataTable _dtTable)
        {
            // -1 means append at the end. AddRow treats any negative position that way.
            return GetNewRow(_dtTable, -1);
        }

        /// <summary>
        /// 기본값을 채운 새 행을 _insertPos 위치(음수면 끝)에 추가한다.
        /// 키(KeyField)는 DBNull(저장할 때 정함; 상세 테이블이면 아직 마스터가 없음)이고,
        /// 상세 테이블(KeyField2)이면 KeyField2 에 아직 저장되지 않았음을 뜻하는 음수 순번을 넣는다.
        /// </summary>
        public virtual DataRow GetNewRow(DataTable _dtTable, int _insertPos)
        {
            DataRow row = NewDefaultRow(_dtTable);

            // The master key stays DBNull until save, because a detail row can be created before
            // its master exists.
            if (_dtTable.Columns.Contains(KeyField)) row[KeyField] = DBNull.Value;
            if (!string.IsNullOrEmpty(KeyField2) && _dtTable.Columns.Contains(KeyField2))
            {
                // The negative sequence marks the row as unsaved and keeps it unique among unsaved
                // rows. With existing keys 1, 2, -1 and -2, the new row gets -3.
                row[KeyField2] = GetMinNegative(_dtTable, KeyField2);
            }

            AddRow(_dtTable, row, _insertPos);
            return row;
        }

        /// <summary>
        /// 세 번째 키(KeyField3)를 가진 테이블의 새 행: KeyField3 에 음수 순번을 넣는다.
        /// </summary>
        public DataRow GetNewRow_Key3(DataTable _dtTable, int _insertPos)
        {
            DataRow row = NewDefaultRow(_dtTable);

            // Unlike GetNewRow, this leaves KeyField and KeyField2 as NewDefaultRow filled them,
            // so the caller sets the master and the parent sequence.
            if (!string.IsNullOrEmpty(KeyField3) && _dtTable.Columns.Contains(KeyField3))
            {
                row[KeyField3] = GetMinNegative(_dtTable, KeyField3);
            }

            AddRow(_dtTable, row, _insertPos);
            return row;
        }

        private static DataRow NewDefaultRow(DataTable _dtTable)
        {
            DataRow row = _dtTable.NewRow();
            foreach (DataColumn col in _dtTable.Columns)
            {
                // Read-only, auto-increment and computed columns are left to the DataTable, and
                // columns with their own DefaultValue keep it.
                if (col.ReadOnly || col.AutoIncrement || col.Expression != string.Empty) continue;
                if (col.DefaultValue != DBNull.Value) continue;

                // Strings get an empty string, bools get false and numeric types get zero.
                // DateTime, byte[], TimeSpan and object columns stay DBNull.
                object value = GetTypeDefault(col.DataType);
                if (value != null) row[col] = value;
            }
            return row;
        }

        private static object GetTypeDefault(Type _type)
        {
            if (_type == typeof(string)) return string.Empty;
            if (_type == typeof(bool)) return false;
            if (_type == typeof(DateTime) || _type == typeof(byte[]) || _type == typeof(TimeSpan) || _type == typeof(object)) return null;
            // Convert.ChangeType turns the int 0 into the column's own numeric type, e.g. a
            // decimal or a short zero.
            if (_type.IsPrimitive || _type == typeof(decimal)) return Convert.ChangeType(0, _type);
            return null;
        }

        private static int GetMinNegative(DataTable _dtTable, string _field)
        {
            // Starting at 0 means that in a table with no negative keys, the first new row gets
            // -1.
            int min = 0;
            foreach (DataRow dr in _dtTable.Rows)
            {
                // Deleted rows are skipped, because reading their current value throws.
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;
                if (dr[_field] == DBNull.Value) continue;
                int v = Convert.ToInt32(dr[_field]);
                if (v < min) min = v;
            }
            return min - 1;
        }

        private static void AddRow(DataTable _dtTable, DataRow _row, int _insertPos)
        {
            // A position at or past the row count also appends, so callers may pass any index.
            if (_insertPos < 0 || _insertPos >= _dtTable.Rows.Count)
                _dtTable.Rows.Add(_row);
            else
                _dtTable.Rows.InsertAt(_row, _insertPos);
        }

        #endregion

        #region 입력값 검사

        /// <summary>
        /// 기본 검사: 지난 오류를 지우고, 수정(EDIT)인데 바뀐 값이 없으면 NOT_MODIFIED 로 실패한다.
        /// </summary>
        public virtual bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // Old errors are cleared first, so a run that passes leaves LastInvalidErrCode at
            // NONE.
            ClearInvalid();

            if (_dtRow == null)
            {
                return SetInvalid(InvalidErrorType.REQUIRED, "저장할 자료가 없습니다.", string.Empty);
            }

            // Only EDIT rejects an unchanged row. A new row is in Added state and always passes
            // this step.
            if (_saveMode == SaveMode.EDIT && _dtRow.RowState == DataRowState.Unchanged)
            {
                return SetInvalid(InvalidErrorType.NOT_MODIFIED, "변경된 내용이 없습니다.", string.Empty);
            }

            return true;
        }

        /// <summary>
        /// 삭제 전 기본 검사: 지난 오류를 지우고, 코드가 비어 있으면 실패한다.
        /// </summary>
        public virtual bool IsValidDelete(string _code)
        {
            ClearInvalid();

            // Both null and the empty string fail, and KeyField is recorded as the field.
            if (string.IsNullOrEmpty(_code))
            {
                return SetInvalid(InvalidErrorType.REQUIRED, "삭제할 자료가 없습니다.", KeyField);
            }
            return true;
        }

        public virtual bool IsValidDelete(string _mastCode, string _detCode)
        {
            // Each overload chains to the shorter one. ClearInvalid therefore runs once, and the
            // first empty key decides which field is reported.
            if (!IsValidDelete(_mastCode)) return false;

            if (string.IsNullOrEmpty(_detCode))
            {
                return SetInvalid(InvalidErrorType.REQUIRED, "삭제할 자료가 없습니다.", KeyField2);
            }
            return true;
        }

        public virtual bool IsValidDelete(string _mastCode, string _detCode, string _subDetCode)
        {
            if (!IsValidDelete(_mastCode, _detCode)) return false;

            if (string.IsNullOrEmpty(_subDetCode))
            {
                return SetInvalid(InvalidErrorType.REQUIRED, "삭제할 자료가 없습니다.", KeyField3);
            }
            return true;
        }

        /// <summary>
        /// The update mode is ignored here. IsValidDeleteSelectedRows calls this form, so a
        /// subclass override can act on the mode.
        /// </summary>
        public virtual bool IsValidDelete(string _mastCode, string _detCode, int updateMode = 0)
        {
            return IsValidDelete(_mastCode, _detCode);
        }

        protected void ClearInvalid()
        {
            LastInvalidErrCode = InvalidErrorType.NONE;
            LastInvalidErrMessage = string.Empty;
            LastInvalidErrField = string.Empty;
        }

        /// <summary>
        /// Always returns false, so a check can return SetInvalid(...) in one statement.
        /// </summary>
        protected bool SetInvalid(InvalidErrorType _code, string _message, string _field)
        {
            LastInvalidErrCode = _code;
            LastInvalidErrMessage = _message;
            LastInvalidErrField = _field ?? string.Empty;
            return false;
        }

        private static bool IsEmptyValue(object _value)
        {
            // A value is empty when it is null, DBNull, or only whitespace after ToString, e.g. "
            // ".
            return _value == null || _value == DBNull.Value || _value.ToString().Trim() == string.Empty;
        }

        /// <summary>
        /// 필수 입력 검사: 값이 없거나(DBNull) 빈 문자열이면 실패
        /// </summary>
        protected bool IsValidCaseRequired(string _title, string _field, DataRow _dtRow)
        {
            if (IsEmptyValue(_dtRow[_field]))
            {
                return SetInvalid(InvalidErrorType.REQUIRED, string.Format("[{0}]은(는) 필수 입력 항목입니다.", _title), _field);
            }
            return true;
        }

        /// <summary>
        /// 최대 길이 검사 (글자 수)
        /// </summary>
        protected bool IsValidCaseMaxLength(string _title, string _field, DataRow _dtRow, int _maxLength)
        {
            object value = _dtRow[_field];
            // DBNull passes. An empty string also passes, since its length is 0.
            if (value == DBNull.Value) return true;

            // Length counts UTF-16 characters, not bytes, so a five-character Korean name counts
            // as 5.
            if (value.ToString().Length > _maxLength)
            {
                return SetInvalid(InvalidErrorType.MAX_LENGTH, string.Format("[{0}]은(는) {1}자를 넘을 수 없습니다.", _title, _maxLength), _field);
            }
            return true;
        }

        /// <summary>
        /// 숫자 범위 검사. 값이 없으면(DBNull) 검사하지 않는다.
        /// </summary>
        protected bool IsValidCaseRange(string _title, string _field, DataRow _dtRow, double _min, double _max)
        {
            object value = _dtRow[_field];
            // DBNull skips the check, so whether a value is required must be tested separately
            // with IsValidCaseRequired.
            if (value == DBNull.Value) return true;

            double d;
            // A bool counts as 1 or 0, so checkbox columns can be range-tested. Any other value is
            // parsed from its text, and text that does not parse fails with FORMAT rather than
            // RANGE.
            if (value is bool) d = (bool)value ? 1 : 0;
            else if (!double.TryParse(value.ToString(), out d))
            {
                return SetInvalid(InvalidErrorType.FORMAT, string.Format("[{0}]은(는) 숫자로 입력하세요.", _title), _field);
            }

            // Both bounds are inclusive: with a min of 0 and a max of 100, 100 passes and 100.5
            // fails.
            if (d < _min || d > _max)
            {
                return SetInvalid(InvalidErrorType.RANGE, string.Format("[{0}]은(는) {1} ~ {2} 사이의 값이어야 합니다.", _title, _min, _max), _field);
            }
            return true;
        }

        /// <summary>
        /// 중복 검사.
        /// _isAskContinue : 중복이면 계속할지 물어보고 '예'면 통과시킨다 (거래처명, 전화번호 같은 자료). false 면 바로 실패한다 (코드).
        /// _isOnlyModified : 값이 바뀌지 않은 필드는 검사하지 않는다.
        /// _saveMode : 수정(EDIT)이면 자기 자신(KeyField)은 빼고 찾는다.
        /// _addWhere : 찾는 범위를 줄이는 조건 (예: 사업장)
        /// _isNumeric : 값을 따옴표 없이 숫자로 비교한다.
        /// _isBinary : 대소문자를 구별해서 비교한다.
        /// 빈 값은 검사하지 않는다.
        /// </summary>
        protected bool IsValidCaseUniq(string _title, string _field, DataRow _dtRow, bool _isAskContinue = false, bool _isOnlyModified = true,
            SaveMode _saveMode = SaveMode.ADDNEW, string _addWhere = "", bool _isNumeric = false, bool _isBinary = false)
        {
            object value = _dtRow[_field];
            // Empty values are never reported as duplicates, so any number of rows may leave the
            // field blank.
            if (IsEmptyValue(value)) return true;

            // With _isOnlyModified set, an edit that keeps the old value skips the query. New rows
            // always count as modified.
            if (_isOnlyModified && !IsModifiedRowItem(_dtRow, _field)) return true;

            var where = new StringBuilder();
            // The numeric form goes through ToSqlNumber, which writes 0 for text that does not
            // parse.
            if (_isNumeric)
                where.AppendFormat("{0} = {1}", _field, ToSqlNumber(value));
            else
                where.AppendFormat("{0} = {1}'{2}'", _field, _isBinary ? "BINARY " : string.Empty, m_db.AddSlashes(value.ToString()));

            // When editing, the row's own key values are excluded so the record does not match
            // itself. For example, editing the row with key code 5 adds AND NOT (code = '5').
            if (_saveMode == SaveMode.EDIT)
            {
                // 자기 자신(처음 키 값)은 빼고 찾는다.
                var self = new List<string>();
                foreach (string keyField in new[] { KeyField, KeyField2, KeyField3 })
                {
                    if (string.IsNullOrEmpty(keyField) || !_dtRow.Table.Columns.Contains(keyField)) continue;
                    // The Original version is used, so a row whose key was just edited is still
                    // excluded by the key it has in the database.
                    object key = _dtRow.HasVersion(DataRowVersion.Original) ? _dtRow[keyField, DataRowVersion.Original] : _dtRow[keyField];
                    if (key != DBNull.Value) self.Add(string.Format("{0} = '{1}'", keyField, m_db.AddSlashes(key.ToString())));
                }
                if (self.Count > 0) where.AppendFormat(" AND NOT ({0})", string.Join(" AND ", self));
            }

            if (!string.IsNullOrWhiteSpace(_addWhere))
                where.AppendFormat(" AND ({0})", _addWhere);

            // Any count not above zero is taken as no duplicate.
            if (m_db.GetRowCount(TableName, where.ToString(), false) <= 0) return true;

            string msg = string.Format("[{0}] '{1}'은(는) 이미 등록되어 있습니다.", _title, value);
            // With _isAskContinue the user may accept the duplicate. Answering No records
            // DUPLICATED, the same result as when asking is off.
            if (_isAskContinue)
            {
                if (MessageBox.Show(msg + "\n계속 진행하시겠습니까?", "중복 확인", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    return true;
            }
            return SetInvalid(InvalidErrorType.DUPLICATED, msg, _field);
        }

        /// <summary>
        /// 형식 검사. _isAllowEmpty 면 빈 값은 통과.
        /// </summary>
        protected bool IsSkipValidation(string _field)
        {
            // Returns false when no skip list has been set.
            return SkipValidations != null && SkipValidations.Contains(_field);
        }

        /// <summary>
        /// 종사업장번호: 비었거나 숫자 4자리
        /// </summary>
        protected bool IsValidFormatSubCompSn(string _title, string _field, DataRow _dtRow)
        {
            object value = _dtRow[_field];
            if (IsEmptyValue(value)) return true;

            string s = value.ToString().Trim();
            // The value must be exactly four digits after trimming: "0012" passes, while "12" and
            // "12a4" fail.
            if (s.Length != 4 || !s.All(char.IsDigit))
            {
                return SetInvalid(InvalidErrorType.FORMAT, string.Format("[{0}]은(는) 숫자 4자리로 입력하세요.", _title), _field);
            }
            return true;
        }

        protected bool IsValidFormat(IsValidHandler _checker, string _title, string _field, DataRow _dtRow, bool _isAllowEmpty = true)
        {
            object value = _dtRow[_field];
            if (IsEmptyValue(value))
            {
                // With _isAllowEmpty false, an empty value is reported as REQUIRED, not FORMAT.
                if (_isAllowEmpty) return true;
                return SetInvalid(InvalidErrorType.REQUIRED, string.Format("[{0}]은(는) 필수 입력 항목입니다.", _title), _field);
            }

            // The checker gets the untrimmed text.
            if (!_checker(value.ToString()))
            {
                return SetInvalid(InvalidErrorType.FORMAT, string.Format("[{0}]의 형식이 올바르지 않습니다.", _title), _field);
            }
            return true;
        }

        /// <summary>
        /// 삭제할 코드를 참조하는 자료가 있는지 검사한다.
        /// _records 의 각 행 : { 테이블명, 필드명, 표시명 }
        /// </summary>
        protected bool IsOkForeignKeyChecks(string _code, string[,] _records, bool _isShowMsg = true)
        {
            // Each row of _records names one referencing table. The first table that still holds
            // the code stops the loop and decides the message.
            for (int i = 0; i < _records.GetLength(0); i++)
            {
                string where = string.Format("{0} = '{1}'", _records[i, 1], m_db.AddSlashes(_code));
                if (m_db.GetRowCount(_records[i, 0], where, false) > 0)
                    return FailForeignKey(_records[i, 2], _records[i, 1], _isShowMsg);
            }
            return true;
        }

        /// <summary>
        /// 구분값이 있는 참조 검사. _records 의 각 행 : { 테이블명, 구분 필드명, 코드 필드명, 표시명 }
        /// </summary>
        protected bool IsOkForeignKeyChecks(string _type, string _code, string[,] _records, bool _isShowMsg = true)
        {
            for (int i = 0; i < _records.GetLength(0); i++)
            {
                // The type and the code must both match in the same row of the referencing table.
                string where = string.Format("{0} = '{1}' AND {2} = '{3}'", _records[i, 1], m_db.AddSlashes(_type), _records[i, 2], m_db.AddSlashes(_code));
                if (m_db.GetRowCount(_records[i, 0], where, false) > 0)
                    return FailForeignKey(_records[i, 3], _records[i, 2], _isShowMsg);
            }
            return true;
        }

        /// <summary>
        /// 숨기려는 코드를 참조하는 자료가 있는지 검사한다. _records 의 각 행 : { 테이블명, 필드명, 표시명 }
        /// </summary>
        protected bool IsOkHiddenChecks(string _code, string[,] _records, bool _isShowMsg = true)
        {
            for (int i = 0; i < _records.GetLength(0); i++)
            {
                string where = string.Format("{0} = '{1}'", _records[i, 1], m_db.AddSlashes(_code));
                if (m_db.GetRowCount(_records[i, 0], where, false) > 0)
                {
                    string msg = string.Format("[{0}]에서 사용 중인 자료이므로 숨길 수 없습니다.", _records[i, 2]);
                    // The field recorded is the literal "hidden", not the referencing field.
                    SetInvalid(InvalidErrorType.FOREIGN_KEY, msg, "hidden");
                    if (_isShowMsg) MessageBox.Show(msg);
                    return false;
                }
            }
            return true;
        }

        private bool FailForeignKey(string _title, string _field, bool _isShowMsg)
        {
            string msg = string.Format("[{0}]에서 사용 중인 자료이므로 삭제할 수 없습니다.", _title);
            // Records the referencing field as the error field, and shows the same message in a
            // box if asked.
            SetInvalid(InvalidErrorType.FOREIGN_KEY, msg, _field);
            if (_isShowMsg) MessageBox.Show(msg);
            return false;
        }

        /// <summary>
        /// 행의 필드 값이 처음(Original) 값과 다른지. 새 행은 항상 바뀐 것으로 본다.
        /// </summary>
        protected static bool IsModifiedRowItem(DataRow _dtRow, string _field)
        {
            // Added and Detached rows have no Original version, so they always count as modified.
            if (_dtRow.RowState == DataRowState.Added || _dtRow.RowState == DataRowState.Detached) return true;
            if (!_dtRow.HasVersion(DataRowVersion.Original)) return true;

            // Object.Equals compares boxed values by value, so 5 equals 5 and DBNull equals
            // DBNull.
            return !Equals(_dtRow[_field, DataRowVersion.Original], _dtRow[_field, DataRowVersion.Current]);
        }

        private static string ToSqlNumber(object _value)
        {
            double d;
            // Text that does not parse becomes 0, so the WHERE clause stays well-formed. The
            // output uses the invariant culture, so it always has a dot separator.
            if (double.TryParse(_value.ToString(), out d)) return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return "0";
        }

        #endregion

        /// <summary>
        /// 이 테이블의 열 구성을 가진 빈 DataTable
        /// </summary>
        public DataTable GetEmptyDataTable()
        {
            return m_db.GetEmptyDataTable(TableName);
        }

        #region 새 코드

        /// <summary>
        /// 행에 코드가 있으면 그 코드를, 없으면 1 부터 _maxCode 까지에서 비어 있는 가장 작은 코드를 돌려준다.
        /// 비어 있는 코드가 없으면 0, 오류면 -1.
        /// </summary>
        protected int GetNewCode(DataRow _dtRow, int _maxCode, string _where = "")
        {
            // A row that already carries a positive code keeps it, so saving the same row again
            // does not take a second code.
            if (_dtRow != null && _dtRow.Table.Columns.Contains(KeyField) && _dtRow[KeyField] != DBNull.Value)
            {
                int code;
                if (int.TryParse(_dtRow[KeyField].ToString(), out code) && code > 0) return code;
            }

            string sql = string.Format("SELECT {0} FROM {1}", KeyField, TableName);
            if (!string.IsNullOrWhiteSpace(_where)) sql += " WHERE " + _where;
            sql += string.Format(" ORDER BY {0}", KeyField);

            // A null table from the query is reported as -1.
            DataTable dt = m_db.GetDataTable(sql);
            if (dt == null) return -1;

            // Walks the sorted codes to find the first gap. With codes 1, 2, 4, next goes from 1
            // to 2 to 3 and stops at 4, returning 3; with 1, 2, 3 it returns 4. Codes below next,
            // such as duplicates or 0, are skipped.
            int next = 1;
            foreach (DataRow dr in dt.Rows)
            {
                int used;
                if (!int.TryParse(dr[0].ToString(), out used) || used < next) continue;
                if (used > next) break;
                next++;
            }
            // When the first free code exceeds _maxCode, 0 tells the caller no code is left, and
            // the row is not touched.
            if (next > _maxCode) return 0;
            if (_dtRow != null && _dtRow.Table.Columns.Contains(KeyField)) _dtRow[KeyField] = next;  // 저장된 행이 새 코드를 갖는다 (저장창이 Code 로 읽음)
            return next;
        }

        #endregion

        #region 상세 순번 (중간 삽입)

        private static bool IsNewKey(object _value)
        {
            // DBNull, or any value at or below zero, means the row has not been saved yet.
            return _value == DBNull.Value || Convert.ToInt32(_value) <= 0;
        }

        /// <summary>
        /// 새 상세 행이 이미 저장된 행들 사이(중간)에 들어갔는지: 이 행 뒤에 저장된 행이 있으면 true
        /// </summary>
        protected bool IsMidInsertedRow(DataRow _dtRow)
        {
            return GetNextSavedRow(_dtRow, KeyField2, null) != null;
        }

        protected bool IsMidInsertedRow_Key3(DataRow _dtRow)
        {
            return GetNextSavedRow(_dtRow, KeyField3, KeyField2) != null;
        }

        /// <summary>
        /// _dtRow 뒤에 있는, 같은 그룹(_groupField 값이 같은)의 저장된 행 (_seqField 가 양수)
        /// </summary>
        private static DataRow GetNextSavedRow(DataRow _dtRow, string _seqField, string _groupField)
        {
            // A row that already has a positive sequence is saved, so it cannot be a mid-inserted
            // row.
            if (!IsNewKey(_dtRow[_seqField])) return null;

            DataTable table = _dtRow.Table;
            // A row that is not in the table's Rows (index -1) has no following rows.
            int index = table.Rows.IndexOf(_dtRow);
            if (index < 0) return null;

            for (int i = index + 1; i < table.Rows.Count; i++)
            {
                DataRow dr = table.Rows[i];
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;
                // For sub-detail rows, only rows under the same parent sequence count.
                if (_groupField != null && !Equals(dr[_groupField], _dtRow[_groupField])) continue;
                if (!IsNewKey(dr[_seqField])) return dr;
            }
            return null;
        }

        /// <summary>
        /// 새 상세 순번. 중간에 들어간 행이면 바로 뒤 저장된 행의 순번, 아니면 (마스터 안의) 최대 순번 + 1.
        /// _mastField, _seqField 가 비었으면 KeyField, KeyField2. 실패하면 -1.
        /// </summary>
        protected int GetNewDtlSeq(DataRow _dtRow, string _mastField, string _seqField)
        {
            string mast = string.IsNullOrEmpty(_mastField) ? KeyField : _mastField;
            string seq = string.IsNullOrEmpty(_seqField) ? KeyField2 : _seqField;

            // The mid-insert lookup runs only for KeyField2. When another sequence field is named,
            // the result is always the maximum plus one.
            if (seq == KeyField2)
            {
                DataRow next = GetNextSavedRow(_dtRow, seq, null);
                // A mid-inserted row takes the sequence of the next saved row. A new row between
                // saved 2 and 3 gets 3, and InsertMidRow(3, row) frees that slot by moving 3 and
                // above up.
                if (next != null) return Convert.ToInt32(next[seq]);
            }

            // Otherwise the result is one above the highest sequence of this master in the
            // database: 7 when 6 is the highest, or 1 when the master has no rows.
            string where = string.Format("{0} = '{1}'", mast, m_db.AddSlashes(_dtRow[mast].ToString()));
            return GetMaxPlusOne(seq, where);
        }

        protected int GetNewDtlSeq_Key3(DataRow _dtRow, string _mastField, string _seqField, string _subSeqField)
        {
            string mast = string.IsNullOrEmpty(_mastField) ? KeyField : _mastField;
            string seq = string.IsNullOrEmpty(_seqField) ? KeyField2 : _seqField;
            string sub = string.IsNullOrEmpty(_subSeqField) ? KeyField3 : _subSeqField;

            // Same rule one level down: the next saved row under the same parent sequence gives
            // the number, and otherwise the maximum within that parent plus one is used.
            DataRow next = GetNextSavedRow(_dtRow, sub, seq);
            if (next != null) return Convert.ToInt32(next[sub]);

            string where = string.Format("{0} = '{1}' AND {2} = '{3}'", mast, m_db.AddSlashes(_dtRow[mast].ToString()),
                seq, m_db.AddSlashes(_dtRow[seq].ToString()));
            return GetMaxPlusOne(sub, where);
        }

        private int GetMaxPlusOne(string _field, string _where)
        {
            // IFNULL turns the MAX over no rows into 0, so the first sequence is 1.
            string sql = string.Format("SELECT IFNULL(MAX({0}), 0) FROM {1} WHERE {2}", _field, TableName, _where);
            string max = m_db.ExecuteScalar(sql, false);
            int n;
            // A result that does not parse as an integer gives -1.
            if (!int.TryParse(max, out n)) return -1;
            return n + 1;
        }

        /// <summary>
        /// _seq 자리를 비운다: 같은 마스터의 _seq 이상 순번을 _step 만큼 뒤로 민다 (DB 와 화면 행 모두).
        /// </summary>
        protected bool InsertMidRow(int _seq, DataRow _dtRow, int _step = 1)
        {
            // Moves every detail of this master with a sequence of at least _seq. With _seq 3 and
            // _step 1, the sequences 3, 4, 5 become 4, 5, 6.
            string where = string.Format("{0} = '{1}' AND {2} >= {3}", KeyField, m_db.AddSlashes(_dtRow[KeyField].ToString()), KeyField2, _seq);
            return ShiftSeq(KeyField2, where, _step, _dtRow, null);
        }

        protected bool InsertMidRow_Key3(int _seq, DataRow _dtRow, int _step = 1)
        {
            string where = string.Format("{0} = '{1}' AND {2} = '{3}' AND {4} >= {5}", KeyField, m_db.AddSlashes(_dtRow[KeyField].ToString()),
                KeyField2, m_db.AddSlashes(_dtRow[KeyField2].ToString()), KeyField3, _seq);
            return ShiftSeq(KeyField3, where, _step, _dtRow, KeyField2);
        }

        private bool ShiftSeq(string _seqField, string _where, int _step, DataRow _dtRow, string _groupField)
        {
            // 키 중복을 피하려고 큰 순번부터 민다.
            string sql = string.Format("UPDATE {0} SET {1} = {1} + {2} WHERE {3} ORDER BY {1} DESC", TableName, _seqField, _step, _where);
            // A negative result counts as failure, and the screen rows are left untouched.
            if (m_db.ExecuteNonQuery(sql) < 0) return false;

            int seq = -1;
            // Screen rows are shifted starting from the sequence of the next saved row after
            // _dtRow. If there is no such row, no saved row follows and nothing on screen moves.
            DataRow next = GetNextSavedRow(_dtRow, _seqField, _groupField);
            if (next != null) seq = Convert.ToInt32(next[_seqField]);
            if (seq < 0) return true;

            foreach (DataRow dr in _dtRow.Table.Rows)
            {
                if (dr == _dtRow || dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;
                if (!Equals(dr[KeyField], _dtRow[KeyField])) continue;
                if (_groupField != null && !Equals(dr[_groupField], _dtRow[_groupField])) continue;
                // Unsaved rows, and saved rows below the starting sequence, keep their numbers.
                if (IsNewKey(dr[_seqField]) || Convert.ToInt32(dr[_seqField]) < seq) continue;

                // Rows that were Unchanged are accepted again after the shift, so they match the
                // already-updated database and are not saved a second time. Rows with pending
                // edits keep their state.
                bool unchanged = dr.RowState == DataRowState.Unchanged;
                dr[_seqField] = Convert.ToInt32(dr[_seqField]) + _step;
                if (unchanged) dr.AcceptChanges();
            }
            return true;
        }

        #endregion

        #region 행 이동

        /// <summary>
        /// 그리드에서 선택한 저장된 행들을 위/아래/지정 위치(_destRowIndex)로 옮기고,
        /// 행 순서대로 KeyField2 를 1 부터 다시 매긴다 (DB 와 화면 행 모두).
        /// </summary>
        protected bool MoveRowsBase(DataTable _dtTable, MjDataGrid _dataGrid, MoveRowDirection _moveDir, int _destRowIndex)
        {
            // Only saved rows take part, so unsaved rows are neither moved nor renumbered. Every
            // UPDATE below uses the master of the first of these rows.
            List<DataRow> rows = _dtTable.Rows.Cast<DataRow>()
                .Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && !IsNewKey(r[KeyField2]))
                .ToList();
            if (rows.Count == 0) return false;

            var selected = new List<DataRow>();
            foreach (int handle in _dataGrid.GetSelectedRowHandles())
            {
                var view = _dataGrid.GetRow(handle) as DataRowView;
                if (view != null && rows.Contains(view.Row)) selected.Add(view.Row);
            }
            if (selected.Count == 0) return false;
            // The selection is sorted into table order, so a move of several rows keeps their
            // relative order.
            selected = selected.OrderBy(r => rows.IndexOf(r)).ToList();

            var order = new List<DataRow>(rows);
            switch (_moveDir)
            {
                case MoveRowDirection.UP:
                    // UP is refused if the top selected row is already first. Otherwise each
                    // selected row swaps with the row above it, from the top down: selecting 2 and
                    // 3 in 1, 2, 3, 4 gives 2, 3, 1, 4.
                    if (order.IndexOf(selected[0]) == 0) return false;
                    foreach (DataRow r in selected)
                    {
                        int i = order.IndexOf(r);
                        order.RemoveAt(i);
                        order.Insert(i - 1, r);
                    }
                    break;
                case MoveRowDirection.DOWN:
                    if (order.IndexOf(selected[selected.Count - 1]) == order.Count - 1) return false;
                    // DOWN walks the selection from the bottom up, so a moved row never swaps with
                    // another selected row.
                    for (int k = selected.Count - 1; k >= 0; k--)
                    {
                        int i = order.IndexOf(selected[k]);
                        order.RemoveAt(i);
                        order.Insert(i + 1, selected[k]);
                    }
                    break;
                default:
                    foreach (DataRow r in selected) order.Remove(r);
                    // DIRECT removes the selection and inserts it as one block at _destRowIndex in
                    // the remaining list, clamped to 0 through the remaining count.
                    int dest = Math.Max(0, Math.Min(_destRowIndex, order.Count));
                    order.InsertRange(dest, selected);
                    break;
            }

            string mast = m_db.AddSlashes(rows[0][KeyField].ToString());
            // 새 순번을 음수로 먼저 쓰고 한 번에 양수로 돌려서 키 중복을 피한다.
            for (int i = 0; i < order.Count; i++)
            {
                // Rows already at their new number are skipped. In 2, 3, 1, 4, the row with old
                // sequence 4 stays 4.
                int oldSeq = Convert.ToInt32(order[i][KeyField2]);
                if (oldSeq == i + 1) continue;
                string sql = string.Format("UPDATE {0} SET {1} = {2} WHERE {3} = '{4}' AND {1} = {5}", TableName, KeyField2, -(i + 1), KeyField, mast, oldSeq);
                if (m_db.ExecuteNonQuery(sql) < 0) return false;
            }
            if (m_db.ExecuteNonQuery(string.Format("UPDATE {0} SET {1} = -{1} WHERE {2} = '{3}' AND {1} < 0", TableName, KeyField2, KeyField, mast)) < 0) return false;

            // 화면 행을 새 순서로 다시 쓴다.
            int firstIndex = _dtTable.Rows.IndexOf(rows[0]);
            // Item arrays are copied before any row is overwritten, so later rows are never read
            // after they have been changed. Rows are rewritten starting at the table position of
            // the first saved row.
            object[][] items = order.Select(r => r.ItemArray).ToArray();
            for (int i = 0; i < order.Count; i++)
            {
                DataRow target = _dtTable.Rows[firstIndex + i];
                target.ItemArray = items[i];
                target[KeyField2] = i + 1;
                // AcceptChanges marks each rewritten row as matching the database, which was
                // updated above.
                target.AcceptChanges();
            }
            return true;
        }

        #endregion

        #region 상세 그리드 (행 삽입, 이동, 삭제 선택)

        private DataRow GetGridRow(MjDataGrid _dataGrid, int _rowHandle)
        {
            var view = _dataGrid.GetRow(_rowHandle) as DataRowView;
            return view == null ? null : view.Row;
        }

        private bool IsSavedRow(DataRow _row)
        {
            // The deepest key the table has decides: KeyField3 if it is among the columns,
            // otherwise KeyField2, otherwise KeyField.
            string key = string.IsNullOrEmpty(KeyField2) ? KeyField : KeyField2;
            if (!string.IsNullOrEmpty(KeyField3) && _row.Table.Columns.Contains(KeyField3)) key = KeyField3;
            return _row.Table.Columns.Contains(key) && !IsNewKey(_row[key]);
        }

        private List<DataRow> GetSelectedRows(MjDataGrid _dataGrid)
        {
            var rows = new List<DataRow>();
            foreach (int handle in _dataGrid.GetSelectedRowHandles())
            {
                DataRow row = GetGridRow(_dataGrid, handle);
                if (row != null) rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// 포커스된 행 앞에 새 행을 끼울 수 있으면 그 행의 목록 위치, 아니면(저장되지 않은 행 등) -1
        /// </summary>
        public int GetListIndexValidInsertRow(DataTable _dtTable, MjDataGrid _dataGrid, int _focusedRowHandle)
        {
            // A negative handle means no data row has focus, so no insert point exists.
            if (_focusedRowHandle < 0) return -1;
            DataRow row = GetGridRow(_dataGrid, _focusedRowHandle);
            // An unsaved row is refused as an insert point, since it has no saved sequence to
            // shift.
            if (row == null || !IsSavedRow(row)) return -1;
            return _dataGrid.GetListIndexByRowHandle(_focusedRowHandle);
        }

        /// <summary>
        /// _listIndex 위치에 빈 행을 넣고 그 행의 첫 입력 열로 포커스를 옮긴다.
        /// </summary>
        public bool InsertEmptyRow(int _listIndex, MjDataGrid _dataGrid, AddNewRowHandler _addNewRow, MjDataGrid.IsTabStopColumnDelegate _isTabStopColumn)
        {
            // The screen's callback creates and places the row. A null result makes FocusNewRow
            // return false.
            DataRow row = _addNewRow(_listIndex);
            return FocusNewRow(row, _dataGrid, _isTabStopColumn);
        }

        /// <summary>
        /// 끝에 빈 행을 넣고 포커스를 옮긴다.
        /// </summary>
        public bool InsertEmptyRow(DataTable _dtTable, MjDataGrid _dataGrid, AddNewRowHandler _addNewRow, MjDataGrid.IsTabStopColumnDelegate _isTabStopColumn)
        {
            DataRow row = _addNewRow(-1);
            return FocusNewRow(row, _dataGrid, _isTabStopColumn);
        }

        public bool InsertEmptyRow(int _midx, int _seq, int _listIndex, MjDataGrid _dataGrid, AddNewRowHandler2 _addNewRow, MjDataGrid.IsTabStopColumnDelegate _isTabStopColumn)
        {
            DataRow row = _addNewRow(_midx, _seq, _listIndex);
            return FocusNewRow(row, _dataGrid, _isTabStopColumn);
        }

        private static bool FocusNewRow(DataRow _row, MjDataGrid _dataGrid, MjDataGrid.IsTabStopColumnDelegate _isTabStopColumn)
        {
            if (_row == null) return false;

            // The list index is taken from DefaultView order and converted to a grid handle. A row
            // not found in the view is not focused, but the method still returns true.
            int listIndex = _row.Table.DefaultView.Cast<DataRowView>().Select(v => v.Row).ToList().IndexOf(_row);
            if (listIndex >= 0 && _dataGrid.View != null)
                _dataGrid.View.FocusedRowHandle = _dataGrid.GetRowHandleByListIndex(listIndex);
            if (_isTabStopColumn != null)
                _dataGrid.CurrentColumn = _dataGrid.GetFirstTabColumn(_isTabStopColumn);
            return true;
        }

        /// <summary>
        /// 행 이동 전 검사: 선택된 행이 있고 모두 저장된 행이어야 한다.
        /// </summary>
        public bool IsValidMoveRows1(DataTable _dtTable, MjDataGrid _dataGrid)
        {
            List<DataRow> rows = GetSelectedRows(_dataGrid);
            if (rows.Count == 0)
            {
                MessageBox.Show("이동할 행을 선택하세요.");
                return false;
            }
            // A single unsaved row in the selection blocks the whole move.
            if (rows.Any(r => !IsSavedRow(r)))
            {
                MessageBox.Show("저장되지 않은 행은 이동할 수 없습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 이동할 수 있는지와 옮겨 갈 위치(저장된 행 중 순서)를 구한다. 지정 위치(DIRECT)는 순번을 물어본다.
        /// </summary>
        public bool IsValidMoveRows2(DataTable _dtTable, MjDataGrid _dataGrid, MoveRowDirection _moveDir, out int _destRowIndex)
        {
            _destRowIndex = -1;
            List<DataRow> saved = _dtTable.Rows.Cast<DataRow>()
                .Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && IsSavedRow(r)).ToList();
            // Selected rows become 0-based positions among the saved rows, and anything outside
            // that list is dropped. Selecting the 2nd and 4th saved rows gives [1, 3].
            List<int> selected = GetSelectedRows(_dataGrid).Select(r => saved.IndexOf(r)).Where(i => i >= 0).OrderBy(i => i).ToList();
            if (selected.Count == 0) return false;

            switch (_moveDir)
            {
                case MoveRowDirection.UP:
                    // UP targets the slot above the first selected row. For the first row this is
                    // -1, and the move is refused below.
                    _destRowIndex = selected[0] - 1;
                    break;
                case MoveRowDirection.DOWN:
                    _destRowIndex = selected[selected.Count - 1] + 1;
                    // DOWN past the last saved row also becomes -1.
                    if (_destRowIndex >= saved.Count) _destRowIndex = -1;
                    break;
                default:
                    // The prompt's default is the first selected row's 1-based position.
                    string input = MjWpfForms.InputBox.Show(Window.GetWindow(_dataGrid), string.Format("이동할 순번을 입력하세요. (1 ~ {0})", saved.Count), (selected[0] + 1).ToString(), "행 이동");
                    int no;
                    // Accepted input runs from 1 to the saved-row count and becomes a 0-based
                    // index. Other text leaves -1 and shows the message below, while a null result
                    // returns false without a message.
                    if (int.TryParse(input, out no) && no >= 1 && no <= saved.Count) _destRowIndex = no - 1;
                    else if (input == null) return false;
                    break;
            }

            if (_destRowIndex < 0)
            {
                MessageBox.Show("더 이상 이동할 수 없습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 선택에서 저장되지 않은(빈) 행을 뺀다.
        /// </summary>
        public void UnSelectEmptyRows(DataTable _dtTable, MjDataGrid _dataGrid)
        {
            foreach (int handle in _dataGrid.GetSelectedRowHandles())
            {
                DataRow row = GetGridRow(_dataGrid, handle);
                if (row == null || !IsSavedRow(row)) _dataGrid.UnselectItem(handle);
            }
        }

        /// <summary>
        /// 선택된 행 중 저장되지 않은(빈) 행을 테이블에서 지운다.
        /// </summary>
        public void DeleteSelectedEmptyRows(DataTable _dtTable, MjDataGrid _dataGrid)
        {
            foreach (DataRow row in GetSelectedRows(_dataGrid))
            {
                if (IsSavedRow(row)) continue;
                // The row is unselected before it is removed, while its grid position can still be
                // looked up.
                _dataGrid.UnselectItem(_dataGrid.GetRowHandleByListIndex(_dtTable.DefaultView.Cast<DataRowView>().Select(v => v.Row).ToList().IndexOf(row)));
                _dtTable.Rows.Remove(row);
            }
        }

        /// <summary>
        /// 선택된 행 중 _mastCode 전표의 저장된 행마다 IsValidDelete(전표, 순번, _updateMode) 를 검사한다.
        /// </summary>
        public bool IsValidDeleteSelectedRows(MjDataGrid _dataGrid, int _mastCode, int _updateMode)
        {
            foreach (DataRow row in GetSelectedRows(_dataGrid))
            {
                // Only saved rows of the given master are checked. The first failure shows its
                // message and stops the loop.
                if (!IsSavedRow(row) || Convert.ToInt32(row[KeyField]) != _mastCode) continue;
                if (!IsValidDelete(_mastCode.ToString(), row[KeyField2].ToString(), _updateMode))
                {
                    if (!string.IsNullOrEmpty(LastInvalidErrMessage)) MessageBox.Show(LastInvalidErrMessage);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 지울 행을 정한다. _isAllDelete 면 저장된 행을 모두, 선택이 없으면 포커스된 행을 선택한다
        /// (_isSelectMode : 여기서 선택했는지). 지울 저장된 행이 없으면 false.
        /// </summary>
        public static bool SelectRowsToDelete(MjDataGrid _dataGrid, DataTable _dtTable, out bool _isSelectMode, bool _isAllDelete = false, string _keyField = "code")
        {
            _isSelectMode = false;
            // Saved means the key column exists and holds a positive value. This static method
            // uses _keyField instead of the instance key fields.
            Func<DataRow, bool> isSaved = r => r != null && r.Table.Columns.Contains(_keyField) && !IsNewKey(r[_keyField]);

            if (_isAllDelete)
            {
                _dataGrid.UnselectAll();
                for (int i = 0; i < _dtTable.DefaultView.Count; i++)
                {
                    // Walks DefaultView, so list index i matches the grid's list index.
                    if (isSaved(_dtTable.DefaultView[i].Row)) _dataGrid.SelectItem(_dataGrid.GetRowHandleByListIndex(i));
                }
                _isSelectMode = true;
            }
            else if (_dataGrid.GetSelectedRowHandles().Length == 0 && _dataGrid.View != null && _dataGrid.View.FocusedRowHandle >= 0)
            {
                // With nothing selected, the focused row becomes the selection.
                _dataGrid.SelectItem(_dataGrid.View.FocusedRowHandle);
                _isSelectMode = true;
            }

            foreach (int handle in _dataGrid.GetSelectedRowHandles())
            {
                var view = _dataGrid.GetRow(handle) as DataRowView;
                if (view != null && isSaved(view.Row)) return true;
            }

            // A selection made here is undone when it holds no saved row, so the grid goes back to
            // how the user left it.
            if (_isSelectMode) _dataGrid.UnselectAll();
            MessageBox.Show("삭제할 자료를 선택하세요.");
            return false;
        }

        #endregion

        #region 찾기 창

        /// <summary>
        /// 찾기 창을 띄우고 고른 행 (취소하면 null)
        /// </summary>
        public static DataRow ShowFindWindow(Fenvonix.BaseClasses.IFindBox _findBox, Fenvonix.BaseClasses.FindWindowParamsBase _parms, Window _owner)
        {
            DataTable dt = ShowMuitiFindWindow(_findBox, _parms, _owner);
            // Only the first row is returned when several were chosen.
            return (dt == null || dt.Rows.Count == 0) ? null : dt.Rows[0];
        }

        /// <summary>
        /// 찾기 창을 띄우고 고른 행들 (취소하면 null)
        /// </summary>
        public static DataTable ShowMuitiFindWindow(Fenvonix.BaseClasses.IFindBox _findBox, Fenvonix.BaseClasses.FindWindowParamsBase _parms, Window _owner)
        {
            // When _parms is null, the find box supplies its own parameters.
            Window wnd = _findBox.GetFindWindow(_parms ?? _findBox.GetFindParams());
            var result = wnd as Fenvonix.BaseClasses.IFindWindow;
            // A window that does not implement IFindWindow returns null without being shown.
            if (result == null) return null;

            wnd.Owner = _owner;
            if (wnd.ShowDialog() != true) return null;
            return result.GetResultTable();
        }

        #endregion

        /// <summary>
        /// 이미지 파일을 골라 읽는다. _maxBytes 보다 크면 알리고 null. _imageType 은 확장자 (예: png)
        /// </summary>
        public static byte[] OpenImageFileDialog(out string _imageType, string _title, string _filter, int _maxBytes)
        {
            _imageType = string.Empty;
            var dlg = new Microsoft.Win32.OpenFileDialog { Title = _title, Filter = _filter };
            if (dlg.ShowDialog() != true) return null;

            var info = new FileInfo(dlg.FileName);
            // The size is checked before reading, so an oversized file is never loaded. A file of
            // exactly _maxBytes is accepted.
            if (info.Length > _maxBytes)
            {
                MessageBox.Show(string.Format("파일 크기는 {0:#,0} byte 를 넘을 수 없습니다.", _maxBytes));
                return null;
            }
            // "Photo.PNG" gives "png".
            _imageType = info.Extension.TrimStart('.').ToLowerInvariant();
            return File.ReadAllBytes(dlg.FileName);
        }

        /// <summary>
        /// 값을 열의 형식으로 바꿀 수 있는지 (빈 값은 통과)
        /// </summary>
        public static bool IsValidDataType(DataColumn _column, object _value)
        {
            // Empty values pass, so required checks stay separate. String columns accept any
            // value.
            if (_value == null || _value == DBNull.Value || _value.ToString() == string.Empty) return true;
            if (_column.DataType == typeof(string) || _column.DataType.IsInstanceOfType(_value)) return true;
            try
            {
                if (_column.DataType == typeof(bool))
                {
                    string s = _value.ToString();
                    // bool columns accept "0", "1", or "true"/"false" in any letter case.
                    return s == "0" || s == "1" || bool.TryParse(s, out bool b);
                }
                // Any other type is tested by attempting the conversion, and a thrown exception
                // means the value is invalid.
                Convert.ChangeType(_value, _column.DataType);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region 파일(BLOB) 내려받기

        /// <summary>
        /// BLOB 를 내려받아 둘 파일 경로: (프로그램 폴더)\Downloads\DB명\테이블\필드_키.확장자
        /// </summary>
        public static string GetDownloadFileFullPath(string _fileType, string _dbName, string _tableName, string _fieldName, string _key)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Downloads", _dbName, _tableName);
            string ext = (_fileType ?? string.Empty).TrimStart('.');
            // Field photo, key 12 and type ".jpg" give photo_12.jpg. Without a type, no extension
            // is added.
            string name = _fieldName + "_" + _key + (ext == string.Empty ? string.Empty : "." + ext);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// 파일이 있고 수정시간이 _updated 와 같으면 true
        /// </summary>
        public static bool IsLastUpdatedFile(string _fullPath, DateTime _updated)
        {
            // GetFileFromBlob stamps each file with the record's update time, so an exact match is
            // taken to mean the file holds the current data.
            return File.Exists(_fullPath) && File.GetLastWriteTime(_fullPath) == _updated;
        }

        /// <summary>
        /// BLOB 를 파일로 쓰고 수정시간을 _updated 로 맞춘다.
        /// </summary>
        public static bool GetFileFromBlob(byte[] _blob, string _fullPath, DateTime _updated)
        {
            if (_blob == null) return false;
            try
            {
                // Missing folders are created. Any IO failure returns false instead of throwing.
                Directory.CreateDirectory(Path.GetDirectoryName(_fullPath));
                File.WriteAllBytes(_fullPath, _blob);
                File.SetLastWriteTime(_fullPath, _updated);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 이미지 바이트를 Image 컨트롤에 보인다. null 이면 비운다.
        /// </summary>
        public static void BlobToImage(byte[] _blob, Image _imgControl)
        {
            if (_blob == null || _blob.Length == 0)
            {
                _imgControl.Source = null;
                return;
            }

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(_blob))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the stream can be disposed right
                // after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            // Freezing makes the bitmap read-only and usable from other threads.
            bitmap.Freeze();
            _imgControl.Source = bitmap;
        }

        #endregion

        /// <summary>
        /// 바뀐 값만 대입한다. 새 값이 현재 값과 다르면 대입하고 true 를 돌려준다.
        /// null 은 DBNull 로 대입한다. 값은 열의 형식으로 바꿔서 비교한다.
        /// </summary>
        public static bool ChangedAssign(DataRow _dtRow, string _field, object _value)
        {
            DataColumn col = _dtRow.Table.Columns[_field];
            object newValue = (_value == null) ? DBNull.Value : _value;

            // Conversion runs only when the value's type differs from the column's type.
            if (newValue != DBNull.Value && col != null && newValue.GetType() != col.DataType)
            {
                try
                {
                    // An empty string for a non-string column becomes DBNull, e.g. "" assigned to
                    // an int column clears it. Enum columns accept the underlying number through
                    // Enum.ToObject.
                    if (newValue is string && ((string)newValue) == string.Empty && col.DataType != typeof(string))
                        newValue = DBNull.Value;
                    else if (col.DataType.IsEnum)
                        newValue = Enum.ToObject(col.DataType, newValue);
                    else if (col.DataType != typeof(object))
                        newValue = Convert.ChangeType(newValue, col.DataType);
                }
                catch (Exception)
                {
                    // 바꿀 수 없는 값은 그대로 대입해서 DataRow 가 알리게 한다.
                }
            }

            object oldValue = _dtRow[_field];
            // Boxed values compare by value, so assigning 5 over 5 returns false and leaves the
            // row state alone.
            if (oldValue.Equals(newValue)) return false;
            // Byte arrays are compared by content, since Equals on arrays compares references.
            if (oldValue is byte[] && newValue is byte[] && System.Linq.Enumerable.SequenceEqual((byte[])oldValue, (byte[])newValue)) return false;

            // Assigning only on change keeps untouched rows Unchanged, which the NOT_MODIFIED
            // check in IsValidInput depends on.
            _dtRow[_field] = newValue;
            return true;
        }
    }

    /// <summary>
    /// 상세 그리드에 새 행을 _insertPos 위치(음수면 끝)에 넣는 화면 함수
    /// </summary>
    public delegate DataRow AddNewRowHandler(int _insertPos);

    /// <summary>
    /// 전표(_midx), 순번(_seq) 아래의 하위 행을 넣는 화면 함수
    /// </summary>
    public delegate DataRow AddNewRowHandler2(int _midx, int _seq, int _insertPos);

    /// <summary>
    /// Lets callers write row.ChangedAssign(field, value) instead of calling TableBase directly.
    /// </summary>
    internal static class TableBaseExtensions
    {
        /// <summary>
        /// TableBase.ChangedAssign 의 확장 메서드 형태
        /// </summary>
        public static bool ChangedAssign(this DataRow _dtRow, string _field, object _value)
        {
            return TableBase.ChangedAssign(_dtRow, _field, _value);
        }
    }
}
