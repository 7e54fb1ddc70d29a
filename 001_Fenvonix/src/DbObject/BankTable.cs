/*
 * Handles inserting, updating and deleting rows of the bank table through TableBase, with code as
 * the single key. Insert and update run IsValidInput unless the caller says the row was already
 * checked. They build SQL text with the m_db append helpers and succeed only when at least one row
 * is affected. Two static helpers read a bank's alias by code and describe how a combo box is
 * filled from this table.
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
    /// BankTable :  계좌테이블
    /// </summary>
    class BankTable : TableBase
    {
        public const int CODE_MIN = 1;
        public const int CODE_MAX = 9999;

        public const string TABLE_NAME = "bank";
        public const string CODE_FIELD = "code";

        /// <summary>
        /// Gives TableBase the table name and "code" as its key field.
        /// </summary>
        public BankTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }
       
        /// <summary>
        /// 자료 저장
        /// </summary>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Callers that already ran IsValidInput pass true to avoid checking a second time.
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;
            }

            string sql = string.Empty;

            var colNames = new StringBuilder();

            // The column order here must match the five append calls below: code, name, bankalias,
            // hidden, remarks.
            sql = string.Format("INSERT INTO {0} (code, name, bankalias, hidden, remarks) VALUES (", TABLE_NAME);

            m_db.InsertAppendA(colNames, _dtRow[CODE_FIELD]);
            m_db.InsertAppendA(colNames, _dtRow["name"]);
            m_db.InsertAppendA(colNames, _dtRow["bankalias"]);
            m_db.InsertAppendN(colNames, _dtRow["hidden"]);
            m_db.InsertAppendA(colNames, _dtRow["remarks"]);

            colNames.Append(")");

            sql += colNames.ToString();
            // Zero affected rows counts as a failure.
            if (m_db.ExecuteNonQuery(sql) <= 0) return false;

            // Writes the code into the key field, which for this table is the same column, so the
            // row holds its key for later updates and deletes.
            _dtRow[KeyField] = _dtRow[CODE_FIELD];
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
            m_db.UpdateAppendA(colNames, _dtRow, "bankalias");
            m_db.UpdateAppendN(colNames, _dtRow, "hidden");
            m_db.UpdateAppendA(colNames, _dtRow, "remarks");

            // The row's code is used only in the WHERE clause and is not in the SET list, so an
            // update never changes the key.
            colNames.AppendFormat(" WHERE {0} = '{1}'", CODE_FIELD, _dtRow[CODE_FIELD]);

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

            // When nothing is deleted, the message box is shown here before returning false, so
            // callers need not show their own.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// DB에서 은행명을 조회한다.
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_db"></param>
        /// <returns></returns>
        public static string GetName(string _code, Database _db)
        {
            // Single quotes in the code are doubled for the SQL literal. A null code formats as an
            // empty literal. The query returns bankalias, not name.
            string sql = string.Format("select bankalias from {0} where code = '{1}'", TABLE_NAME, _code?.Replace("'", "''"));
            return _db.ExecuteScalar(sql, false);
        }
        /// <summary>
        /// 콤보박스 채우기 객체를 생성
        /// </summary>
        /// <returns></returns>
        public static FillComboBoxData GetFillComboBoxData()
        {
            // The combo box shows bankalias, stores code as the value, and orders entries by code.
            return new FillComboBoxData
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "bankalias",
                SqlOrderBy = CODE_FIELD
            };
        }
    }
}
