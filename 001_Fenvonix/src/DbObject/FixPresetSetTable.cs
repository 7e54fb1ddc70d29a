/*
 * Writes and deletes rows in the fix_preset_set table, each row pairing a pcode with an fcode
 * along with seq and qty. InsertRow validates the row unless the caller says it already has. It
 * then builds one INSERT string from the row's values and runs it. UpdateRow reports success
 * without touching the database. Checks and new-row setup are left to TableBase.
 */
using Fenvonix.BaseClasses;
using ZalneVia.DB;
using System.Data;
using System.Text;
using System.Windows;

namespace Fenvonix.DbObject
{
    internal class FixPresetSetTable : TableBase
    {
        /// <summary>
        /// The new modifier hides the base constant; this value is both passed to the base
        /// constructor and written into the INSERT.
        /// </summary>
        private new const string TABLE_NAME = "fix_preset_set";
        private const string CODE_FIELD1 = "pcode";
        private const string CODE_FIELD2 = "fcode";
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;

        public FixPresetSetTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD1, true, CODE_FIELD2, true)
        { }

        /// <summary>
        /// 데이터 입력
        /// </summary>
        /// <param name="_dtRow">Data입력 DataRow</param>
        /// <returns>성공여부</returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) { return false; }

            // 쿼리 문자열(변수) 선언 및 초기화
            string query;
            StringBuilder sb = new StringBuilder();

            // INSERT info 문자열 생성
            query = string.Format("INSERT INTO {0} (fcode, pcode, seq, qty, data_created, data_creator, data_updater ) VALUES (",
                                    TABLE_NAME);

            // INSERT info 삽입문 생성 (StringBuilder 이용)
            m_db.InsertAppendN(sb, _dtRow[CODE_FIELD2]);
            // Values must follow the column list, which names fcode before pcode, so CODE_FIELD2
            // is appended first; swapping these lines would store each code in the other column.
            m_db.InsertAppendN(sb, _dtRow[CODE_FIELD1]);
            m_db.InsertAppendN(sb, _dtRow["seq"]);
            m_db.InsertAppendN(sb, _dtRow["qty"]);
            // data_created gets the NOW() expression instead of a value from the row.
            m_db.InsertAppendN(sb, "NOW()");
            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);
            // Closes the VALUES list that the query string opened.
            sb.Append(")");
            query += sb.ToString();

            // Zero affected rows counts as failure, the same as a negative result.
            if (m_db.ExecuteNonQuery(query) <= 0) { return false; }

            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // No query runs here, so edits to an existing row are never saved.
            return true;
        }

        /// <summary>
        /// 데이터 삭제
        /// </summary>
        /// <param name="_code">자료의 PraimaryKey</param>
        /// <returns>성공여부</returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                // Skipped when the caller has already validated the delete.
                if (!IsValidDelete(_code)) { return false; }
            }

            // 쿼리문 실행
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                //데이터 삭제에 실패하였습니다.
                MessageBox.Show("자료를 삭제 할 수 없습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 정비항목 세트 행의 데이터가 유효한지의 여부
        /// </summary>
        /// <param name="_saveMode"></param>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            return true;
        }

        // 삭제 시 유효성
        public override bool IsValidDelete(string _code)
        {
            // 표준유효성 검증
            if (!base.IsValidDelete(_code))
            {
                return false;
            }

            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }
    }
}
