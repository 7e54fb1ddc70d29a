/*
 * Adapts the Database base class to MySQL and MariaDB through MySqlConnector. Every connection it
 * creates is hooked so that, on opening, it switches its session to a non-strict sql_mode. The
 * OpenDB overloads all funnel into the eight-argument one, which records host, database and user
 * and then hands a built connection string to the three-argument OpenDB. The recorded DbName and
 * DbUser later scope the information_schema.PROCESSLIST queries that count and kill connections.
 * Existence checks, column additions and string escaping all build plain SQL text and run it
 * through the shared ExecuteScalar and ExecuteNonQuery paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using MySqlConnector;

namespace ZalneVia.DB
{
    /// <summary>
    /// MySQL(MariaDB) 데이터베이스 (MySqlConnector 사용)
    /// </summary>
    public class DbMySQL : Database
    {
        /// <summary>
        /// 접속자 수를 셀 때 RalnetiaIPs 의 주소(본사 사무실)에서 접속한 연결을 제외할지 여부
        /// </summary>
        public bool ExcludeRalnetiaIP { get; set; }

        /// <summary>
        /// ExcludeRalnetiaIP 가 true 일 때 접속자 수에서 제외할 호스트(IP) 목록
        /// </summary>
        public List<string> RalnetiaIPs { get; } = new List<string>();

        public DbMySQL()
        {
            // The placeholder connection is hooked to SetSessionSqlMode here, so it also gets the
            // relaxed session mode once it is given a connection string and opened.
            m_eDbKind = DbTypes.MySQL;
            DbHost = string.Empty;
            DbName = string.Empty;
            DbUser = string.Empty;
            DbConnX = new MySqlConnection();
            DbConnX.StateChange += SetSessionSqlMode;
        }

        protected override DbConnection CreateConnection(string connString)
        {
            var conn = new MySqlConnection(connString);
            // Connections created from a connection string get the same StateChange hook; a
            // connection without it would keep the server's default strict mode.
            conn.StateChange += SetSessionSqlMode;
            return conn;
        }

        /// <summary>
        /// 연결이 열릴 때마다 세션을 엄격하지 않은 SQL 모드로 둠: 프로그램의 SQL 은 날짜를 PC 문화권의 문자열로,
        /// 빈 날짜를 '' 로 넣으므로 서버(MariaDB 기본값 STRICT_TRANS_TABLES)가 이를 받아들여야 함
        /// </summary>
        private static void SetSessionSqlMode(object sender, StateChangeEventArgs e)
        {
            // Only the change into Open runs the SET, and close events are ignored; the command
            // runs on the sender itself because sql_mode is per session.
            if (e.CurrentState == ConnectionState.Open)
            {
                using (var cmd = new MySqlCommand("SET SESSION sql_mode = 'NO_ENGINE_SUBSTITUTION'", (MySqlConnection)sender))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private MySqlConnection Conn
        {
            get { return (MySqlConnection)DbConnX; }
        }

        #region OpenDB

        private static string MakeConnString(string _host, string _db, string _id, string _passwd, string _additionConnString, string _port)
        {
            var csb = new MySqlConnectionStringBuilder();
            csb.Server = _host;
            // A blank port leaves the builder's default port in place; a non-numeric port makes
            // Convert.ToUInt32 throw.
            if (!string.IsNullOrWhiteSpace(_port))
            {
                csb.Port = Convert.ToUInt32(_port);
            }
            csb.Database = _db;
            csb.UserID = _id;
            csb.Password = _passwd;
            // BeginTransaction 중에 트랜잭션을 넘기지 않는 명령(테이블 클래스의 조회·저장)도 그 트랜잭션 안에서 실행되게 함
            csb.IgnoreCommandTransaction = true;

            string connString = csb.ConnectionString;
            // The extra text is appended after the builder's output with its outer semicolons
            // trimmed, e.g. " SslMode=None; " becomes ";SslMode=None".
            if (!string.IsNullOrWhiteSpace(_additionConnString))
            {
                connString += ";" + _additionConnString.Trim().Trim(';');
            }
            return connString;
        }

        public override bool CheckOpenDB(string _host, string _db, string _id, string _passwd)
        {
            try
            {
                // A throwaway connection with no port and no extra options is used, so DbConnX,
                // DbHost, DbName and DbUser stay untouched; any exception, including a bad login,
                // gives false.
                using (var conn = new MySqlConnection(MakeConnString(_host, _db, _id, _passwd, string.Empty, string.Empty)))
                {
                    conn.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool OpenDB(string _connString)
        {
            return OpenDB(_connString, false, false);
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd)
        {
            return OpenDB(_host, _db, _id, _passwd, false, string.Empty, false, string.Empty);
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd, string _additionConnString)
        {
            return OpenDB(_host, _db, _id, _passwd, false, _additionConnString, false, string.Empty);
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString)
        {
            return OpenDB(_host, _db, _id, _passwd, _isSilent, _additionConnString, false, string.Empty);
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString, bool _isReadOnly)
        {
            return OpenDB(_host, _db, _id, _passwd, _isSilent, _additionConnString, _isReadOnly, string.Empty);
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString, bool _isReadOnly, string _port)
        {
            // These are recorded before the open is tried, so after a failure they still hold the
            // last attempted values that MakeProcessWhere will use.
            DbHost = _host;
            DbName = _db;
            DbUser = _id;

            return OpenDB(MakeConnString(_host, _db, _id, _passwd, _additionConnString, _port), _isSilent, _isReadOnly);
        }

        #endregion

        public override void DbClearPool()
        {
            // The pool is cleared only once the current connection has been given a connection
            // string.
            if (DbConnX != null && !string.IsNullOrEmpty(DbConnX.ConnectionString))
            {
                MySqlConnection.ClearPool(Conn);
            }
        }

        public override string MakeSqlLimit(string sSQL, int nLimit)
        {
            // The clause is appended at the very end, e.g. ("SELECT 1 FROM t", 1) gives "SELECT 1
            // FROM t LIMIT 1", so sSQL must not already end in a LIMIT or a semicolon.
            return sSQL + " LIMIT " + nLimit.ToString();
        }

        #region DbParameter / DataAdapter

        private static MySqlDbType ToMySqlDbType(CommonDbType _dbType)
        {
            switch (_dbType)
            {
                case CommonDbType.Binary: return MySqlDbType.Blob;
                case CommonDbType.Decimal: return MySqlDbType.Decimal;
                case CommonDbType.Byte: return MySqlDbType.Byte;
                case CommonDbType.Date: return MySqlDbType.Date;
                case CommonDbType.DateTime: return MySqlDbType.DateTime;
                case CommonDbType.Double: return MySqlDbType.Double;
                case CommonDbType.Int16: return MySqlDbType.Int16;
                case CommonDbType.Int32: return MySqlDbType.Int32;
                case CommonDbType.Int64: return MySqlDbType.Int64;
                case CommonDbType.Single: return MySqlDbType.Float;
                case CommonDbType.Time: return MySqlDbType.Time;
                // Any CommonDbType not listed above, including text kinds, maps to VarChar.
                default: return MySqlDbType.VarChar;
            }
        }

        public override DbParameter CreateDbParameter()
        {
            return new MySqlParameter();
        }

        public override DbParameter CreateDbParameter(string _parameterName, object value)
        {
            return new MySqlParameter(_parameterName, value);
        }

        public override DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType)
        {
            return new MySqlParameter(_parameterName, ToMySqlDbType(_dbType));
        }

        public override DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType, int size)
        {
            return new MySqlParameter(_parameterName, ToMySqlDbType(_dbType), size);
        }

        public override DbDataAdapter CreateDataAdapter(string sSQL)
        {
            // The adapter is bound to the current shared connection rather than to a new one.
            return new MySqlDataAdapter(sSQL, Conn);
        }

        #endregion

        public override int GetLastInsertID()
        {
            // 같은 연결에서 구해야 하므로 현재 연결로 직접 실행 (ShortLived 에서도 연결을 다시 열지 않음)
            if (!IsOpenedDB)
            {
                return -1;
            }

            using (DbCommand cmd = DbConnX.CreateCommand())
            {
                cmd.CommandText = "SELECT LAST_INSERT_ID()";
                // LAST_INSERT_ID is kept per connection, so it is only meaningful on the same
                // connection that ran the INSERT; a value above Int32.MaxValue makes
                // Convert.ToInt32 throw.
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        public override bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, bool _allowNull, string _defaultValue, string _comment)
        {
            // With _checkExist set, an existing column returns true without running any ALTER.
            if (_checkExist && IsExistColumn(_tableName, _columnName))
            {
                return true;
            }

            StringBuilder sb = new StringBuilder();
            // Names are wrapped in backticks but not escaped, and _defaultValue goes in raw, so a
            // string default must arrive quoted; e.g. (t, c, "INT", false, "0", "x") gives ALTER
            // TABLE `t` ADD COLUMN `c` INT NOT NULL DEFAULT 0 COMMENT 'x'.
            sb.AppendFormat("ALTER TABLE `{0}` ADD COLUMN `{1}` {2}", _tableName, _columnName, _columnType);
            sb.Append(_allowNull ? " NULL" : " NOT NULL");
            if (!string.IsNullOrEmpty(_defaultValue))
            {
                sb.Append(" DEFAULT " + _defaultValue);
            }
            if (!string.IsNullOrEmpty(_comment))
            {
                sb.AppendFormat(" COMMENT '{0}'", AddSlashes(_comment));
            }

            // Any non-negative result from ExecuteNonQuery counts as success.
            return ExecuteNonQuery(sb.ToString()) >= 0;
        }

        public override bool IsExistTable(string _tableName)
        {
            // DATABASE() restricts the lookup to the schema the connection currently uses, so a
            // table with the same name in another schema does not count.
            return IsExistRow("information_schema.TABLES",
                string.Format("TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{0}'", AddSlashes(_tableName)));
        }

        public override bool IsExistColumn(string _tableName, string _columnName)
        {
            return IsExistRow("information_schema.COLUMNS",
                string.Format("TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{0}' AND COLUMN_NAME = '{1}'",
                AddSlashes(_tableName), AddSlashes(_columnName)));
        }

        /// <summary>
        /// SQL 문자열 값에 넣을 수 있도록 \, ', ", NUL 문자 앞에 \ 를 붙임
        /// </summary>
        public override string AddSlashes(string sData)
        {
            // Both null and empty input return an empty string.
            if (string.IsNullOrEmpty(sData))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(sData.Length + 8);
            foreach (char c in sData)
            {
                switch (c)
                {
                    // For example, O'Brien\ becomes O\'Brien\\.
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\0': sb.Append("\\0"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        public override bool DbPing()
        {
            // A closed connection returns false without any attempt to reconnect.
            if (DbConnX == null || DbConnX.State != ConnectionState.Open)
            {
                return false;
            }

            try
            {
                return Conn.Ping();
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region IsExistRow

        public override bool IsExistRow(string _table)
        {
            return IsExistRow(_table, string.Empty);
        }

        public override bool IsExistRow(string _table, string _sqlWhere)
        {
            string sql = "SELECT 1 FROM " + _table;
            if (!string.IsNullOrWhiteSpace(_sqlWhere))
            {
                sql += " WHERE " + _sqlWhere;
            }

            // A row exists when ExecuteScalar returns a non-empty string; LIMIT 1 stops the server
            // after the first match.
            return ExecuteScalar(MakeSqlLimit(sql, 1)) != string.Empty;
        }

        public override bool IsExistRow(string _table, string fieldName, string fieldValue, bool isNumeric)
        {
            // With isNumeric set, the value is inserted unquoted and unescaped; fieldName is
            // always inserted as given.
            string value = isNumeric ? fieldValue : "'" + AddSlashes(fieldValue) + "'";
            return IsExistRow(_table, fieldName + " = " + value);
        }

        #endregion

        #region 접속자

        // 같은 DB에 같은 사용자로 접속한 연결(PROCESSLIST) 조건
        private string MakeProcessWhere(bool _bCheckRalnetia)
        {
            StringBuilder sb = new StringBuilder();
            // Connections already marked Killed are left out so that they are neither counted nor
            // killed again.
            sb.AppendFormat("`DB` = '{0}' AND `USER` = '{1}' AND `COMMAND` <> 'Killed'", AddSlashes(DbName), AddSlashes(DbUser));

            // The address filter applies only when the caller asks for it and ExcludeRalnetiaIP is
            // also true.
            if (_bCheckRalnetia && ExcludeRalnetiaIP)
            {
                foreach (string ip in RalnetiaIPs)
                {
                    sb.AppendFormat(" AND `HOST` NOT LIKE '{0}:%'", AddSlashes(ip));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 현재 DB에 같은 사용자로 접속한 연결 수
        /// </summary>
        /// <param name="_aliveSleepTime">0 보다 크면 이 시간(초) 이상 Sleep 중인 연결은 세지 않음</param>
        /// <param name="_bCheckRalnetia">ExcludeRalnetiaIP 설정에 따라 본사 사무실의 연결을 제외</param>
        /// <returns>연결 수, 실패시 -1</returns>
        public override int GetConnectUsersCount(int _aliveSleepTime, bool _bCheckRalnetia = true)
        {
            string sql = "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE " + MakeProcessWhere(_bCheckRalnetia);
            if (_aliveSleepTime > 0)
            {
                // With 600, connections that have been sleeping for 600 seconds or more are not
                // counted, while busy connections are always counted.
                sql += string.Format(" AND (`COMMAND` <> 'Sleep' OR `TIME` < {0})", _aliveSleepTime);
            }

            int count;
            // An empty or non-numeric scalar result, such as after a failed query, gives -1.
            return int.TryParse(ExecuteScalar(sql, true), out count) ? count : -1;
        }

        /// <summary>
        /// 같은 DB, 같은 사용자의 연결 중 _sleepTimeOut 초 이상 Sleep 중인 연결을 오래된 순으로 최대 _killCount 개 끊음
        /// (자신의 연결은 제외)
        /// </summary>
        /// <returns>끊은 연결 수</returns>
        public int KillSleepProcess(int _sleepTimeOut, int _killCount, bool _bCheckRalnetia = true)
        {
            // A zero or negative count returns 0 without querying the server.
            if (_killCount <= 0)
            {
                return 0;
            }

            // Longest-idle connections come first, the caller's own connection is never chosen,
            // and MakeSqlLimit caps the list at _killCount.
            string sql = string.Format("SELECT `ID` FROM information_schema.PROCESSLIST WHERE {0} AND `COMMAND` = 'Sleep' AND `TIME` >= {1} AND `ID` <> CONNECTION_ID() ORDER BY `TIME` DESC",
                MakeProcessWhere(_bCheckRalnetia), _sleepTimeOut);
            // A null table means the query failed, and nothing is killed.
            DataTable dt = GetDataTable(MakeSqlLimit(sql, _killCount), false, true);
            if (dt == null)
            {
                return 0;
            }

            int killed = 0;
            foreach (DataRow row in dt.Rows)
            {
                // Each KILL is counted only when ExecuteNonQuerySilent returns a non-negative
                // result; a failed KILL is skipped and the loop goes on.
                if (ExecuteNonQuerySilent("KILL " + Convert.ToInt64(row[0]).ToString()) >= 0)
                {
                    killed++;
                }
            }
            return killed;
        }

        #endregion

        public override string ConvertSqlSyntax(string _sql)
        {
            // MySQL 문법이 기준이므로 변환하지 않음
            return _sql;
        }

        public override int GetConnectionID()
        {
            if (DbConnX == null || DbConnX.State != ConnectionState.Open)
            {
                return -1;
            }

            // ServerThread is the server-side id of this connection, the same value that
            // CONNECTION_ID() returns.
            return Conn.ServerThread;
        }
    }
}
