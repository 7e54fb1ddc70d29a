/*
 * Handles rows of code_dictionary, which are keyed by category code plus code, through TableBase
 * with two key fields. Insert takes the next free code within the category from GVar.Db.GetNextSeq
 * before writing the row. Update and delete find the row by both keys. GetNameOrCode looks up a
 * name from a code or a code from a name within one category.
 */
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia.DB;
using System.Text;
using System.Windows;
using System.Data;
using ZalneVia;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// CodeDictionaryTable : 코드맵
    /// </summary>
    class CodeDictionaryTable : TableBase
    {
        public const int CODE_MIN = 1;
        public const int CODE_MAX = 9999;
        public const string TABLE_NAME = "code_dictionary";
        public const string CATE_CODE_FIELD = "cate_code";
        public const string CODE_FIELD = "code";           

        /// <summary>
        /// cate_code becomes KeyField and code becomes KeyField2. Both are passed to TableBase in
        /// that order.
        /// </summary>
        public CodeDictionaryTable(Database _db) : base(_db, TABLE_NAME, CATE_CODE_FIELD, true, CODE_FIELD, true)
        {
        }

        /// <summary>
        /// 자료 저장
        /// </summary>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;
            }

            string sql = string.Empty;

            var colNames = new StringBuilder();

            // Any code already in the row is replaced by the next sequence value inside this
            // category, taken through GVar.Db rather than m_db. The -1 argument is passed through
            // to GetNextSeq.
            _dtRow[CODE_FIELD] = (GVar.Db.GetNextSeq(TABLE_NAME, CODE_FIELD, "cate_code = " + _dtRow[CATE_CODE_FIELD] ?.ToString(), -1).ToString());
            sql = string.Format("INSERT INTO {0} (cate_code, code, name, remarks) VALUES (", TABLE_NAME);

            m_db.InsertAppendA(colNames, _dtRow[CATE_CODE_FIELD]);
            m_db.InsertAppendA(colNames, _dtRow[CODE_FIELD]);
            m_db.InsertAppendA(colNames, _dtRow["name"]);
            // An empty string is inserted for remarks, whatever the row holds. Only UpdateRow
            // writes the row's remarks.
            m_db.InsertAppendA(colNames, "");

            colNames.Append(")");

            sql += colNames.ToString();
            // Zero affected rows counts as a failure, and the generated code is then not copied
            // back as the key.
            if (m_db.ExecuteNonQuery(sql) <= 0) return false;

            // Copies the generated code into KeyField2 so the caller's row shows the code that was
            // assigned.
            _dtRow[KeyField2] = _dtRow[CODE_FIELD];
            return true;
        }
        /// <summary>
        /// 자료 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) return false;
            }

            string sql = string.Empty;

            var colNames = new StringBuilder();

            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);

            m_db.UpdateAppendA(colNames, _dtRow, "name");
            m_db.UpdateAppendA(colNames, _dtRow, "remarks");
            m_db.UpdateAppendN(colNames, _dtRow, "hidden");

            // Both keys go into the WHERE clause without quotes, and neither is in the SET list,
            // so an update never moves a row to another category or code.
            colNames.AppendFormat(" WHERE {0} = {1} AND {2} = {3}", CATE_CODE_FIELD, _dtRow[CATE_CODE_FIELD], CODE_FIELD, _dtRow[CODE_FIELD]);

            sql += colNames.ToString();
            if (m_db.ExecuteNonQuery(sql) <= 0) return false;

            return true;
        }
        /// <summary>
        /// 자료삭제(코드값)
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        public override bool DeleteRow(string _catecode, string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidDelete(_catecode, _code)) return false;
            }

            // The delete matches both keys. When zero rows are deleted, the message is shown here
            // and false is returned.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _catecode, KeyField2, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
            return true;
        }
            
        /// <summary>
        /// 이름 또는 코드를 리턴한다. code_dictionary 테이블을 조회하여 가져옴 _isName = true이면 code 리턴한다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_catecode"></param>
        /// <param name="_code"></param>
        /// <param name="_isName"></param>
        /// <param name="_isHiddenExt"></param>
        /// <returns></returns>
        public static string GetNameOrCode(Database _db, int _catecode, string _code, bool _isName=false, bool _isHiddenExt = false)
        {
            string sql = string.Empty;
            // When _isName is false, _code is a code and the name is returned. When it is true,
            // _code is a name, its quotes are doubled, and the code is returned.
            if(!_isName)
            {
                int code;
                // For example, "12" queries the name where code = 12, while "abc" returns an empty
                // string without any query.
                if (!int.TryParse(_code, out code)) return string.Empty;
                sql = string.Format("SELECT name FROM {0} WHERE cate_code = {1} AND code = {2}", TABLE_NAME, _catecode, code);
            }
            else
                sql = string.Format("SELECT code FROM {0} WHERE cate_code = {1} AND name = '{2}'", TABLE_NAME, _catecode, _code?.Replace("'", "''"));

            // This is added after the WHERE, so only entries with hidden = 0 can match.
            if (_isHiddenExt)
                sql += " AND  hidden = 0 ";

            return _db.ExecuteScalar(sql, false);
        }        
    }
}
