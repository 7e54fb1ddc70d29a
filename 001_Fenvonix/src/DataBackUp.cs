/*
 * Writes every base table of the connected database into one SQL script. For each table it writes
 * a DROP statement, the server's CREATE statement, and then one INSERT per row, with each value
 * rendered as a SQL literal by ToSqlValue. Backup gets the table list, opens the file, and calls
 * WriteTable for each table, reporting progress after each one. Foreign key checks are turned off
 * at the top of the script and back on at the end, so tables can be recreated in any order.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using ZalneVia.DB;

namespace Fenvonix
{
    /// <summary>
    /// 데이터 백업: 프로그램의 DB 연결로 모든 테이블의 구조(SHOW CREATE TABLE)와 자료(INSERT 문)를
    /// 하나의 SQL 파일로 내보낸다. 이 파일을 mysql 로 실행하면 같은 자료로 복원된다.
    /// </summary>
    public static class DataBackUp
    {
        /// <summary>백업할 테이블 목록 (뷰 제외)</summary>
        public static string[] GetTableNames(Database _db)
        {
            // Filtering on Table_type leaves views out. Column 0 of each result row holds the
            // table name.
            DataTable dt = _db.GetDataTable("SHOW FULL TABLES WHERE Table_type = 'BASE TABLE'", false);
            string[] names = new string[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                names[i] = dt.Rows[i][0].ToString();
            }
            return names;
        }

        /// <summary>
        /// 테이블 하나를 SQL 문으로 기록한다.
        /// </summary>
        public static void WriteTable(Database _db, string _table, TextWriter _writer)
        {
            // The second column of SHOW CREATE TABLE holds the complete CREATE statement for the
            // table.
            DataRow drCreate = _db.GetDataRow(string.Format("SHOW CREATE TABLE `{0}`", _table));
            _writer.WriteLine();
            // Dropping the table first lets the script run over an existing database without
            // CREATE failing on a table that already exists.
            _writer.WriteLine("DROP TABLE IF EXISTS `{0}`;", _table);
            _writer.WriteLine(drCreate[1].ToString() + ";");

            DataTable dt = _db.GetDataTable(string.Format("SELECT * FROM `{0}`", _table), false);
            foreach (DataRow dr in dt.Rows)
            {
                StringBuilder sb = new StringBuilder();
                // Values are listed in column order without column names, so a restore depends on
                // the CREATE statement just above keeping that same order.
                sb.AppendFormat("INSERT INTO `{0}` VALUES (", _table);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(ToSqlValue(_db, dr[i]));
                }
                sb.Append(");");
                _writer.WriteLine(sb.ToString());
            }
        }

        /// <summary>
        /// 모든 테이블을 _filePath 에 백업한다. _progress(완료 테이블 수, 전체 테이블 수)
        /// </summary>
        public static void Backup(Database _db, string _filePath, Action<int, int> _progress)
        {
            string[] tables = GetTableNames(_db);
            // UTF8Encoding(false) writes no byte-order mark, so the script starts directly with
            // the comment line. Passing false for append overwrites any existing file.
            using (StreamWriter writer = new StreamWriter(_filePath, false, new UTF8Encoding(false)))
            {
                writer.WriteLine("-- {0} 데이터 백업 ({1:yyyy-MM-dd HH:mm:ss})", _db.DbName, DateTime.Now);
                writer.WriteLine("SET NAMES utf8mb4;");
                writer.WriteLine("SET FOREIGN_KEY_CHECKS = 0;");
                for (int i = 0; i < tables.Length; i++)
                {
                    WriteTable(_db, tables[i], writer);
                    // Progress is the 1-based count of finished tables, e.g. (3, 10) after the
                    // third of ten tables. A null callback is allowed.
                    _progress?.Invoke(i + 1, tables.Length);
                }
                writer.WriteLine();
                writer.WriteLine("SET FOREIGN_KEY_CHECKS = 1;");
            }
        }

        private static string ToSqlValue(Database _db, object _value)
        {
            if (_value == null || _value == DBNull.Value) return "NULL";
            if (_value is bool) return ((bool)_value) ? "1" : "0";
            // Dates are formatted with the invariant culture, so the text does not depend on the
            // user's regional settings.
            if (_value is DateTime) return "'" + ((DateTime)_value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            if (_value is TimeSpan) return "'" + ((TimeSpan)_value).ToString() + "'";
            // Bytes become a hex literal, e.g. {0x0A, 0xFF} gives 0x0AFF. An empty array becomes
            // '' because a bare 0x has no digits.
            if (_value is byte[]) return ((byte[])_value).Length == 0 ? "''" : "0x" + BitConverter.ToString((byte[])_value).Replace("-", string.Empty);
            if (_value is sbyte || _value is byte || _value is short || _value is ushort || _value is int || _value is uint ||
                _value is long || _value is ulong || _value is float || _value is double || _value is decimal)
            {
                // Numbers are written unquoted with the invariant culture, so the decimal
                // separator is always a dot, e.g. 1234.5.
                return Convert.ToString(_value, CultureInfo.InvariantCulture);
            }
            return "'" + _db.AddSlashes(_value.ToString()) + "'";
        }
    }
}
