/*
 * Provides an abstract database layer that provider subclasses complete. Its query methods share
 * one pattern: open or revive the connection, run the command, log the SQL with its timing, and on
 * failure log it, maybe show a message box, and for MySQL errors starting with 'Fatal error
 * encountered' wait and reconnect until the same SQL can run again. ConnStrategy sets the
 * connection lifecycle. KeepAlive reuses DbConnX, which KeepDbConn and an optional DispatcherTimer
 * ping keep checked. ShortLived opens a new connection for each call and closes it, clearing the
 * pool, in the finally block. Helpers also build INSERT value lists and UPDATE SET clauses in a
 * StringBuilder, derive next sequence numbers and fixed-width codes from MAX(), and find,
 * overwrite or remove rows of in-memory DataTables by primary key.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using ZalneVia.DB.Properties;

namespace ZalneVia.DB
{
    /// <summary>
    /// Each instance holds one connection in DbConnX, which every query method reads and may
    /// replace. LastQueryTime, the connection IDs and the log writer are shared by all calls.
    /// Subclasses supply the provider-specific parts through the abstract members, while this class
    /// owns connection lifetime, retry and logging.
    /// </summary>
    public abstract class Database
    {
        /// <summary>
        /// OpenDbCore passes this to DbOpend after each open it performs. OldConnectionID is the
        /// previous LastConnectionID, which is -1 before the first open. Setting Cancel to true
        /// makes OpenDbCore close the new connection and report failure.
        /// </summary>
        public class DbOpendEventArgs : System.ComponentModel.CancelEventArgs
        {
            public int OldConnectionID { get; set; }
            public int NewConnectionID { get; set; }
        }

        public delegate void DbOpendEventHandler(object sender, DbOpendEventArgs e);

        /// <summary>
        /// Kept in m_eDbKind and read through DataBaseKind. The reconnect-on-fatal-error path runs
        /// only when this is MySQL. InitLogWriter uses MDB to take the log user from the database
        /// file name.
        /// </summary>
        public enum DbTypes : int
        {
            None, SQLite, MDB, SqlCe, MySQL, MSSql, Oracle
        };

        /// <summary>
        /// KeepAlive is value 0, so ConnStrategy holds it until SetConnectionStrategy is called.
        /// KeepAlive keeps DbConnX open between queries and revives it through KeepDbConn.
        /// ShortLived opens a fresh connection from ConnectionString for each query and closes it,
        /// with a pool clear, when the query ends.
        /// </summary>
        public enum ConnectionStrategy : int
        {
            KeepAlive,
            ShortLived
        }

        // DataBase 형태 정의...
        public enum CommonDbType : int
        {
            /// <summary>
            /// The numeric values are set explicitly and do not follow declaration order: Byte is
            /// 2, Decimal is 7 and Int32 is 11. Code that stores or casts these numbers depends on
            /// the listed values, not on position.
            /// </summary>
            VarChar = 0,
            Binary = 1,
            Decimal = 7,
            Byte = 2,
            Date = 5,
            DateTime = 6,
            Double = 8,
            Int16 = 10,
            Int32 = 11,
            Int64 = 12,
            Single = 15,
            Time = 17
        };

        /// <summary>
        /// Stays DateTime.MinValue until OpenDbCore runs or a query succeeds. pingTimer_Tick skips
        /// its check while the value is MinValue and otherwise measures idle time from it.
        /// </summary>
        public DateTime LastQueryTime { get; protected set; }
        /// <summary>
        /// OpenDbCore copies LastConnectionID here before it asks the provider for the new ID, so
        /// the value stays -1 through the first OpenDbCore call.
        /// </summary>
        public int PreConnectionID { get; protected set; }
        /// <summary>
        /// Set from the _isReadOnly argument of OpenDB(string, bool, bool). After a write error,
        /// the ExecuteNonQuery family checks it and returns -1 without trying to reconnect. Every
        /// overload except ExecuteNonQuerySilent shows a read-only message first.
        /// </summary>
        public bool IsReadOnly { get; protected set; }

        /// <summary>
        /// Receives every logged SQL statement, error and connection message. InitLogWriter
        /// configures it, and MsgLogWrite sends plain messages through the same Write call.
        /// </summary>
        private DbSqlLogWriter m_logWriter = new DbSqlLogWriter();
        protected DbTypes m_eDbKind; // DB의 종류를 저장...(mysql, mssql, sqlite, mdb)
        public string DbHost { get; protected set; } // DB의 (IP)주소, (파일이름), (DSN).. 따위의 용도로 사용됨...
        public string DbName { get; protected set; } // DB명
        public string DbUser { get; protected set; } // DB User
        /// <summary>
        /// Created on first use by StartAutoDbPing. Null means automatic pinging was never started.
        /// </summary>
        protected DispatcherTimer m_pingTimer;
        /// <summary>
        /// Idle time after which pingTimer_Tick closes the connection. A value of zero or less
        /// turns closing off, so each tick can only ping.
        /// </summary>
        protected TimeSpan m_waitTimeOut;
        /// <summary>
        /// Provider connection ID of the connection OpenDbCore opened most recently, or -1 before
        /// any such open.
        /// </summary>
        protected int LastConnectionID;
        /// <summary>
        /// Stored by OpenDB(string, bool, bool) even when the open fails. ShortLived queries pass
        /// it back to OpenDB to get a new connection for each call.
        /// </summary>
        protected string ConnectionString;
        protected ConnectionStrategy ConnStrategy;
        /// <summary>
        /// Time of the previous KeepDbConn call, not of the previous query. KeepDbConn compares
        /// against it to decide whether a ping is needed.
        /// </summary>
        private System.DateTime m_lastKeepDbCheck = DateTime.Now;

        /// <summary>
        /// Raised only from OpenDbCore. ShortLived opens made directly in OpenDB(string, bool,
        /// bool) never fire it.
        /// </summary>
        public event DbOpendEventHandler DbOpend;

        // Construct...
        public Database()
        {
            // MinValue and -1 work as 'never' markers: pingTimer_Tick ignores a MinValue
            // LastQueryTime, and -1 becomes OldConnectionID on the first DbOpend.
            this.LastQueryTime = DateTime.MinValue;
            this.PreConnectionID = -1;
            this.LastConnectionID = -1;
            IsReadOnly = false;
        }

        // Abstract Interface...
        public abstract bool CheckOpenDB(string _host, string _db, string _id, string _passwd);
        /// <summary>
        /// The base class calls these provider members. OpenDB(string) serves some ShortLived opens
        /// and reconnects, DbPing and GetConnectionID check connections, DbClearPool runs from
        /// CloseDB, and CreateDataAdapter feeds GetDataTable. ConvertSqlSyntax rewrites reader and
        /// table queries, GetLastInsertID runs after ShortLived inserts, AddSlashes escapes quoted
        /// values, IsExistRow backs IsUniq, and the seven-argument AddColumn backs the shorter
        /// overloads.
        /// </summary>
        public abstract bool OpenDB(string _connString);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd, string _additionConnString);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString, bool _isReadOnly);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd, bool _isSilent, string _additionConnString, bool _isReadOnly, string _port);
        public abstract string MakeSqlLimit(string sSQL, int nLimit);
        public abstract void DbClearPool(); // <= CloseDB(); 메서드를 대신함 -> 오픈된 연결이 있어도 Pool부터 정리...
        public abstract DbParameter CreateDbParameter();
        public abstract DbParameter CreateDbParameter(string _parameterName, object value);
        public abstract DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType);
        public abstract DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType, int size);
        public abstract DbDataAdapter CreateDataAdapter(string sSQL);
        public abstract int GetLastInsertID();
        public abstract bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, bool _allowNull, string _defaultValue, string _comment);
        public abstract bool IsExistTable(string _tableName);
        public abstract bool IsExistColumn(string _tableName, string _columnName);
        public abstract string AddSlashes(string sData);
        public abstract bool DbPing();
        public abstract bool IsExistRow(string _table);
        public abstract bool IsExistRow(string _table, string _sqlWhere);
        public abstract bool IsExistRow(string _table, string fieldName, string fieldValue, bool isNumeric);
        public abstract int GetConnectUsersCount(int _aliveSleepTime, bool _bCheckRalnetia = true);
        public abstract string ConvertSqlSyntax(string _sql);
        public abstract int GetConnectionID();

        /// <summary>
        /// Null becomes an empty string without going to the provider. Any other value is converted
        /// with ToString first, so DBNull.Value reaches the provider as its empty ToString text.
        /// </summary>
        public string AddSlashes(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return AddSlashes(obj.ToString());
        }

        /// <summary>
        /// Exposes m_eDbKind, which subclasses set. Every retry branch compares it with MySQL to
        /// decide whether a failed query may reconnect.
        /// </summary>
        public DbTypes DataBaseKind
        {
            get { return this.m_eDbKind; }
        }

        // Connection 개체 반환
        protected DbConnection DbConnX { get; set; }

        /// <summary>
        /// Only the ShortLived branch of OpenDB(string, bool, bool) calls this, and it replaces
        /// DbConnX with the returned connection on every open.
        /// </summary>
        protected abstract DbConnection CreateConnection(string connString);

        /// <summary>
        /// Choose the strategy before OpenDB. OpenDB, every query method and CloseAfterQuery branch
        /// on it at call time, and switching while a connection is open leaves that connection as
        /// it is.
        /// </summary>
        public void SetConnectionStrategy(ConnectionStrategy strategy)
        {
            this.ConnStrategy = strategy;
        }

        public ConnectionStrategy GetConnStrategy
        {
            get { return this.ConnStrategy; }
        }

        /// <summary>
        /// Closes with a pool clear only under ShortLived and does nothing under KeepAlive, so
        /// finally blocks can call it whatever the strategy.
        /// </summary>
        protected void CloseAfterQuery(DbCommand cmd = null)
        {
            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
            {
                this.CloseDB(true);
            }
        }

        /// <summary>
        /// Null-safe. Any state other than Open, such as Connecting or Broken, counts as not open.
        /// </summary>
        public bool IsOpenedDB
        {
            get
            {
                if (DbConnX != null && this.DbConnX.State == ConnectionState.Open)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 연속되는 위치의 DB작업 시작 전에 호출하여 DB 연결이 계속 열려 있게하고,
        /// 연속작업 후 Interval 시간 이상위 작업이 없으면 연결을 닫고 다시 시작.
        /// </summary>
        /// <param name="_isSilent"></param>
        private bool KeepDbConn(bool _isSilent = false)
        {
            // The interval is measured from the previous KeepDbConn call, and the stamp is
            // refreshed at once, so a burst of calls pings at most once. For example, calls 1 and
            // 2 minutes apart skip the ping, while a call 5 minutes after the previous one pings
            // first. DbConnX must already be assigned, because its State is read directly.
            TimeSpan interval = System.DateTime.Now - m_lastKeepDbCheck;
            m_lastKeepDbCheck = System.DateTime.Now;

            // A connection that is not Open goes straight to OpenDbCore. An open one that fails
            // the ping is closed with a pool clear first, so the reopen starts from a cleared
            // pool. An open connection checked within the last three minutes returns true without
            // any contact with the server.
            if (this.DbConnX.State == ConnectionState.Open)
            {
                // 마지막 처리된 궤리 시간으로부터 3분 이내라면 Pass...
                if (interval.TotalMinutes <= 3 || DbPing())
                {
                    return true; // 연결이 오픈되어 있음
                }
                else
                {
                    CloseDB(true);
                }
            }

            // Passing true as _isAutoOpen tags the log line '(KEEP)'. DbOpend is still raised, and
            // its handler can cancel the reopen.
            return OpenDbCore(true, _isSilent);
        }

        /// <summary>
        /// Called only after a command succeeds, so LastQueryTime tracks the last success. Failures
        /// are logged directly with a zero elapsed time and leave LastQueryTime unchanged, so the
        /// ping timer counts time spent failing as idle time.
        /// </summary>
        private void QueryAfter(DateTime startTime, string _sql, string _result,
            TimeSpan elapsedTime, bool _isModifiedSql)
        {
            // 궤리가 처리된 시점을 기록해 둠...
            this.LastQueryTime = DateTime.Now;

            m_logWriter.Write(_sql, _result, elapsedTime, _isModifiedSql);
        }

        /// <summary>
        /// Returns the scalar as a string. A null or DBNull result and every failure path give an
        /// empty string, so the return value alone cannot tell 'no value' from 'error'. isSilentYn
        /// hides the error message box and is also passed to the open or keep-alive call.
        /// </summary>
        public string ExecuteScalar(string _sql, bool isSilentYn = false)
        {
            object result;
            string strResult = string.Empty;
            DbCommand cmd = null;

            try
            {
                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    // Under ShortLived this call opens its own connection, and the finally block
                    // closes it whichever way the method returns, including this early return.
                    if (this.OpenDB(this.ConnectionString, isSilentYn, false) == false)
                    {
                        this.m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return strResult; // empty string...
                    }
                }
                else
                {
                    if (KeepDbConn(isSilentYn) == false)
                    {
                        m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return strResult; // empty string...
                    }
                }

                // Each pass runs the command once. The only way back to the top is the MySQL
                // reconnect branch in the catch, after which the same SQL runs again on the
                // revived connection.
                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = _sql;
                        DateTime startTime = System.DateTime.Now;
                        result = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;

                        if (result != null)
                        {
                            strResult = result.ToString();
                        }

                        this.QueryAfter(startTime, _sql, strResult, elapsed, false);
                        return strResult;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(_sql, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        // An error message starting with 'Fatal error encountered' counts as a
                        // dropped connection. It suppresses the message box and, on MySQL, leads
                        // to reconnection instead of failure. Any other message, or any provider
                        // other than MySQL, ends the call with the empty result.
                        if (!isSilentYn && !Exp.Message.StartsWith("Fatal error encountered"))
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + _sql, "ExecuteScalar Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return strResult; // empty string...
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            // Tries again once per second until an open succeeds, blocking the
                            // calling thread for as long as the server cannot be reached. Under
                            // KeepAlive each attempt goes through KeepDbConn, which reopens the
                            // existing DbConnX.
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString, isSilentYn, false))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(isSilentYn)) break; 
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                // Disposes the command created by the last pass. The connection is closed only
                // under ShortLived.
                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as ExecuteScalar but returns the provider's raw object, so
        /// DBNull.Value can come back for a NULL value. Null means no row, a failed connect or an
        /// error. There is no silent flag, so every non-fatal error shows a message box.
        /// </summary>
        public object ExecuteScalarObject(string _sql)
        {
            object result = null;
            DbCommand cmd = null;

            try
            {
                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    // Uses the provider's one-argument OpenDB rather than OpenDB(string, bool,
                    // bool), so the provider alone decides how silence and read-only mode are
                    // handled here.
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        this.m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return null;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return null;
                    }
                }
                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = _sql;
                        DateTime startTime = System.DateTime.Now;
                        result = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        string _result = "";
                        if (result != null) _result = result.ToString();
                        this.QueryAfter(startTime, _sql, _result, elapsed, false);
                        return result;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(_sql, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        if (Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + _sql, "ExecuteScalarObject Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return null;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }

            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// On success the caller gets the reader still open and must close it. Unless the instance
        /// is DbMySQL or isConvertSqlSyntax is false, the SQL first goes through ConvertSqlSyntax.
        /// The log records '[reader]' rather than a row count, because the rows are read later.
        /// </summary>
        public bool ExecuteReader(string sSQL, out DbDataReader sdr, bool isConvertSqlSyntax = true)
        {
            DbCommand cmd = null;

            try
            {
                if (isConvertSqlSyntax && (this is DbMySQL) == false)
                {
                    sSQL = ConvertSqlSyntax(sSQL);
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        sdr = null;
                        return false;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        sdr = null;
                        return false;
                    }
                }

                // Failure handling matches ExecuteScalarObject: a message box unless fatal, sdr
                // set to null and false returned, with reconnect and retry only for the MySQL
                // fatal case.
                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        sdr = cmd.ExecuteReader();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, "[reader]", elapsed, false);
                        return true;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        if (Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "ExecuteReader Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            sdr = null;
                            return false;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                // Under ShortLived neither the command nor the connection is released here,
                // because the returned reader still needs the open connection. Under KeepAlive
                // only the command is disposed.
                if (this.ConnStrategy != ConnectionStrategy.ShortLived)
                {
                    if (cmd != null)
                    {
                        cmd.Dispose(); // Insert/Update/Delete 등의 쿼리는 이 문장에서 해제...
                    }

                    // Select 쿼리인 경우 Reader 처리 후 Close/Dispose 해야 함...
                }
            }
        }

        //업데이트, 삭제에만
        private string ConvertTruncToDel(string _sql)
        {
            // Rewrites every 'TRUNCATE ' in any letter case to 'DELETE FROM ', so 'truncate
            // tmp_list' becomes 'DELETE FROM tmp_list'. The ExecuteNonQuery family calls this only
            // for DbMDB instances.
            return Regex.Replace(_sql, "TRUNCATE ", "DELETE FROM ", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Quiet version of ExecuteNonQuery(string). No path shows a message box, the connection
        /// opens silently, and a read-only error just returns -1. Returns the affected row count,
        /// -1 on failure, or the last insert ID for a successful INSERT under ShortLived.
        /// </summary>
        public int ExecuteNonQuerySilent(string sSQL)
        {
            int nReturn = -1;
            DbCommand cmd = null;

            try
            {
                // SQLite, MDB에서 노동카드 수강등록시 데이터 변경방지
                if ((this is DbMDB) && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    // Only the DbMDB provider gets the rewrite. Other providers receive TRUNCATE
                    // unchanged.
                    sSQL = ConvertTruncToDel(sSQL);
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString, true, false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }
                else
                {
                    if (KeepDbConn(true) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        nReturn = cmd.ExecuteNonQuery();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        // The true argument marks the log entry as a statement that changes data,
                        // unlike the query methods, which pass false.
                        QueryAfter(startTime, sSQL, nReturn.ToString(), elapsed, true);

                        // Under ShortLived a successful INSERT, ignoring leading whitespace and
                        // letter case, returns GetLastInsertID instead of the row count. For
                        // example, inserting one row returns the new key rather than 1. This
                        // happens here, before the finally block closes the connection this call
                        // opened.
                        if (this.ConnStrategy == ConnectionStrategy.ShortLived 
                            && sSQL.TrimStart().StartsWith("INSERT", StringComparison.OrdinalIgnoreCase) && nReturn > 0)
                        {
                            nReturn = this.GetLastInsertID();
                        }

                        return nReturn;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, true);

                        // A write error on a read-only connection stops here without a reconnect
                        // attempt.
                        if (IsReadOnly)
                        {
                            return nReturn;
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nReturn;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString, true, false))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(true)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Same flow as ExecuteNonQuerySilent, except errors show message boxes, with a separate
        /// read-only message when IsReadOnly is set. ShortLived opens go through the provider's
        /// one-argument OpenDB.
        /// </summary>
        public int ExecuteNonQuery(string sSQL)
        {
            int nReturn = -1;
            DbCommand cmd = null;

            try
            {
                // SQLite, MDB에서 노동카드 수강등록시 데이터 변경방지
                if ((this is DbMDB) && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    sSQL = ConvertTruncToDel(sSQL);
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        nReturn = cmd.ExecuteNonQuery();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, nReturn.ToString(), elapsed, true);

                        // Applies the same INSERT-to-last-ID substitution as
                        // ExecuteNonQuerySilent, again before the connection is closed.
                        if (this.ConnStrategy == ConnectionStrategy.ShortLived
                            && sSQL.TrimStart().StartsWith("INSERT", StringComparison.OrdinalIgnoreCase) && nReturn > 0)
                        {
                            nReturn = this.GetLastInsertID();
                        }

                        return nReturn;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, true);

                        // Read Only에서 ExecuteNonQuery 사용하면 메시지 노출
                        if (IsReadOnly)
                        {
                            MessageBox.Show("읽기 전용으로 DB가 열렸기 때문에 쓰기를 할 수 없습니다.\n\n[세부 내용]\n" + Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                            return nReturn;
                        }

                        // When the connection is not read-only, errors still show a box unless
                        // they carry the fatal prefix.
                        if (Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nReturn;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Adds the given parameters to a new command in array order. Unlike the plain overload, it
        /// returns the affected row count even for ShortLived INSERTs. A null array fails inside
        /// the inner try and is handled like a query error, returning -1 after a message box.
        /// </summary>
        public int ExecuteNonQuery(string sSQL, DbParameter[] _dbParameters)
        {
            int nReturn = -1;
            DbCommand cmd = null;

            try
            {
                // SQLite, MDB에서 노동카드 수강등록시 데이터 변경방지
                if ((this is DbMDB) && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    sSQL = ConvertTruncToDel(sSQL);
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        // On a reconnect retry a new command is created and the same parameter
                        // objects are added to it again.
                        for (int i = 0; i < _dbParameters.Length; i++)
                        {
                            cmd.Parameters.Add(_dbParameters[i]);
                        }

                        System.DateTime startTime = System.DateTime.Now;
                        nReturn = cmd.ExecuteNonQuery();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, nReturn.ToString(), elapsed, true);
                        return nReturn;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, true);

                        // Read Only에서 ExecuteNonQuery 사용하면 메시지 노출
                        if (IsReadOnly)
                        {
                            MessageBox.Show("읽기 전용으로 DB가 열렸기 때문에 쓰기를 할 수 없습니다.\n\n[세부 내용]\n" + Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                            return nReturn;
                        }

                        if (Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nReturn;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Under ShortLived with a transaction, this method neither opens nor closes anything: the
        /// command joins _tx on the current DbConnX, and the connection stays open for the rest of
        /// the transaction. With null it acts like the plain overload, minus the INSERT-ID
        /// substitution.
        /// </summary>
        public int ExecuteNonQuery(string sSQL, DbTransaction _tx)
        {
            int nReturn = -1;
            DbCommand cmd = null;

            try
            {
                // SQLite, MDB에서 노동카드 수강등록시 데이터 변경 방지
                if ((this is DbMDB) && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    sSQL = ConvertTruncToDel(sSQL);
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    // Opens a connection only when no transaction is given. A caller passing _tx
                    // must already have DbConnX open, since BeginTransaction runs on it.
                    if (_tx == null && this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                        return nReturn;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.Transaction = _tx;
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        nReturn = cmd.ExecuteNonQuery();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, nReturn.ToString(), elapsed, true);
                        return nReturn;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, true);

                        // Read Only에서 ExecuteNonQuery 사용하면 메시지 노출
                        if (IsReadOnly)
                        {
                            MessageBox.Show("읽기 전용으로 DB가 열렸기 때문에 쓰기를 할 수 없습니다.\n\n[세부 내용]\n" + Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                            return nReturn;
                        }

                        if (Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nReturn;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                // Not closing while _tx is set keeps the transaction's connection alive until the
                // caller commits or rolls back.
                if (this.ConnStrategy == ConnectionStrategy.ShortLived && _tx == null)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Runs string.Format first, so literal braces in the SQL must be doubled. A call with only
        /// a SQL string binds to ExecuteNonQuery(string). A single DbParameter[] or DbTransaction
        /// argument binds to those overloads instead of this one.
        /// </summary>
        public int ExecuteNonQuery(string format, params object[] args)
        {
            return this.ExecuteNonQuery(string.Format(format, args));
        }

        /// <summary>
        /// Quoted form: the value goes through AddSlashes and is wrapped in single quotes. A null
        /// value becomes an empty string, so ('item', 'code', null) builds DELETE FROM item WHERE
        /// code = ''.
        /// </summary>
        public int ExecuteDeleteA(string _tableName, string _fieldName, object _fieldValue)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = '{2}'", _tableName, _fieldName, AddSlashes(_fieldValue)));
        }

        /// <summary>
        /// The extra _sqlWhere text is added unchanged after AND.
        /// </summary>
        public int ExecuteDeleteA(string _tableName, string _fieldName, object _fieldValue, string _sqlWhere)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = '{2}' AND {3}", _tableName, _fieldName, AddSlashes(_fieldValue), _sqlWhere));
        }

        /// <summary>
        /// Numeric form: the value is written with its ToString text, with no quotes or escaping,
        /// so ('item', 'id', 5) builds DELETE FROM item WHERE id = 5.
        /// </summary>
        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = {2}", _tableName, _fieldName, _fieldValue));
        }

        /// <summary>
        /// Extra field/value pairs are joined with AND in the order given, and all values stay
        /// unquoted.
        /// </summary>
        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue, string _fieldName2, object _fieldValue2)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3} = {4}",
                _tableName, _fieldName, _fieldValue, _fieldName2, _fieldValue2));
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue, string _fieldName2, object _fieldValue2, string _fieldName3, object _fieldValue3)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3} = {4} AND {5} = {6}",
                _tableName, _fieldName, _fieldValue, _fieldName2, _fieldValue2, _fieldName3, _fieldValue3));
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue, string _sqlWhere)
        {
            return this.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3}", _tableName, _fieldName, _fieldValue, _sqlWhere));
        }

         /// <summary>
         /// Appends one quoted value to a VALUES list, adding a leading comma only when the builder
         /// is not empty. The builder must therefore hold nothing but this list. Starting empty,
         /// InsertAppendN(sb, 5) then InsertAppendA(sb, null) gives 5,null. Null and DBNull.Value
         /// become the bare word null, and other values are quoted after AddSlashes.
         /// </summary>
         public StringBuilder InsertAppendA(StringBuilder _sb, object _value)
        {
            if (_sb.Length == 0)
            {
                if (_value == null || _value == DBNull.Value)
                {
                    return _sb.Append("null");
                }
                else
                {
                    return _sb.AppendFormat("'{0}'", AddSlashes(_value));
                }
            }
            else
            {
                if (_value == null || _value == DBNull.Value)
                {
                    return _sb.Append(",null");
                }
                else
                {
                    return _sb.AppendFormat(",'{0}'", AddSlashes(_value));
                }
            }
        }

        /// <summary>
        /// Accepts a DateTime, or any value whose ToString text DateTime.TryParse can read in the
        /// current culture. The date is written as 'yyyy-MM-dd', so any time of day is dropped.
        /// Text that cannot be parsed is written as null instead of raising an error.
        /// </summary>
        public StringBuilder InsertAppendD(StringBuilder _sb, object _value)
        {
            DateTime? dt;

            if (_value == null || _value == DBNull.Value)
            {
                dt = null;
            }
            else
            {
                if (_value is System.DateTime)
                {
                    dt = (DateTime)_value;
                }
                else
                {
                    if (System.DateTime.TryParse(_value.ToString(), out DateTime _dt))
                    {
                        dt = _dt;
                    }
                    else
                    {
                        dt = null;
                    }
                }
            }

            if (_sb.Length == 0)
            {
                if (dt == null)
                {
                    return _sb.Append("null");
                }
                else
                {
                    return _sb.AppendFormat("'{0}'", dt.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                if (dt == null)
                {
                    return _sb.Append(",null");
                }
                else
                {
                    return _sb.AppendFormat(",'{0}'", dt.Value.ToString("yyyy-MM-dd"));
                }
            }
        }

        /// <summary>
        /// Writes the value unquoted in its default string form, so the caller must pass a numeric
        /// or otherwise SQL-ready value.
        /// </summary>
        public StringBuilder InsertAppendN(StringBuilder _sb, object _value)
        {
            if (_sb.Length == 0)
            {
                if (_value == null || _value == DBNull.Value)
                {
                    return _sb.Append("null");
                }
                else
                {
                    return _sb.AppendFormat("{0}", _value);
                }
            }
            else
            {
                if (_value == null || _value == DBNull.Value)
                {
                    return _sb.Append(",null");
                }
                else
                {
                    return _sb.AppendFormat(",{0}", _value);
                }
            }
        }
 
        /// <summary>
        /// Builds a SET list one assignment at a time, with the same comma rule as the insert
        /// helpers. On an empty builder, UpdateAppendA(sb, "name", null) then UpdateAppendN(sb,
        /// "qty", 3) gives name=null,qty=3. Non-null values are quoted after AddSlashes.
        /// </summary>
        public StringBuilder UpdateAppendA(StringBuilder _sb, string _fieldName, object _fieldValue)
        {
            if (_sb.Length == 0)
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_fieldValue));
                }
            }
            else
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_fieldValue));
                }
            }
        }

        /// <summary>
        /// Unquoted counterpart of UpdateAppendA: the value's default string form is written after
        /// '='.
        /// </summary>
        public StringBuilder UpdateAppendN(StringBuilder _sb, string _fieldName, object _fieldValue)
        {
            if (_sb.Length == 0)
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}={1}", _fieldName, _fieldValue);
                }
            }
            else
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}={1}", _fieldName, _fieldValue);
                }
            }
        }

        /// <summary>
        /// Reads the value from the row column with the same name as the SET target. A column name
        /// the row does not have makes the DataRow indexer throw.
        /// </summary>
        public StringBuilder UpdateAppendA(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_dataRow[_fieldName]));
                }
            }
            else
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_dataRow[_fieldName]));
                }
            }
        }

        /// <summary>
        /// Lets the SET target (_fieldName) differ from the row column (_dtRowfidName) that
        /// supplies the value.
        /// </summary>
        public StringBuilder UpdateAppendA(StringBuilder _sb, DataRow _dataRow, string _fieldName, string _dtRowfidName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_dataRow[_dtRowfidName]));
                }
            }
            else
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_dataRow[_dtRowfidName]));
                }
            }
        }

        /// <summary>
        /// Only DBNull counts as empty. A DateTime value is used as is, other types are parsed from
        /// their text, and text that cannot be parsed is written as null. The result is
        /// 'yyyy-MM-dd' with no time part.
        /// </summary>
        public StringBuilder UpdateAppendD(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            DateTime? dt;

            if (_dataRow[_fieldName] == DBNull.Value)
            {
                dt = null;
            }
            else
            {
                if (_dataRow[_fieldName].GetType() == typeof(System.DateTime))
                {
                    dt = (DateTime)_dataRow[_fieldName];
                }
                else
                {
                    if (System.DateTime.TryParse(_dataRow[_fieldName].ToString(), out DateTime _dt))
                    {
                        dt = _dt;
                    }
                    else
                    {
                        dt = null;
                    }
                }
            }

            if (_sb.Length == 0)
            {
                if (dt == null)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}='{1}'", _fieldName, dt.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                if (dt == null)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}='{1}'", _fieldName, dt.Value.ToString("yyyy-MM-dd"));
                }
            }
        }

        /// <summary>
        /// Unlike the DataRow overload, a non-null value is cast straight to DateTime. A string or
        /// any other type therefore throws InvalidCastException instead of being parsed.
        /// </summary>
        public StringBuilder UpdateAppendD(StringBuilder _sb, string _fieldName, object _fieldValue)
        {
            DateTime? dt;

            if (_fieldValue == null || _fieldValue == DBNull.Value)
            {
                dt = null;
            }
            else
            {
                dt = (DateTime)_fieldValue;
            }

            if (_sb.Length == 0)
            {
                if (dt == null)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}='{1}'", _fieldName, dt.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                if (dt == null)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}='{1}'", _fieldName, dt.Value.ToString("yyyy-MM-dd"));
                }
            }
        }

        /// <summary>
        /// Unquoted counterpart of the DataRow form of UpdateAppendA: the row value's default
        /// string form follows '='.
        /// </summary>
        public StringBuilder UpdateAppendN(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}={1}", _fieldName, _dataRow[_fieldName]);
                }
            }
            else
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}={1}", _fieldName, _dataRow[_fieldName]);
                }
            }
        }

        /// <summary>
        /// Unquoted form in which the SET target and the source row column can have different
        /// names.
        /// </summary>
        public StringBuilder UpdateAppendN(StringBuilder _sb, DataRow _dataRow, string _fieldName, string _dtRowfidName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value)
                {
                    return _sb.AppendFormat("{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat("{0}={1}", _fieldName, _dataRow[_dtRowfidName]);
                }
            }
            else
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value)
                {
                    return _sb.AppendFormat(",{0}=null", _fieldName);
                }
                else
                {
                    return _sb.AppendFormat(",{0}={1}", _fieldName, _dataRow[_dtRowfidName]);
                }
            }
        }

        /// <summary>
        /// Fills a new DataTable through the provider's CreateDataAdapter and returns it. Null
        /// comes back when the connection cannot be made or the query fails. With excepctionRethrow
        /// set, the original exception is rethrown after logging and before any message box.
        /// </summary>
        public DataTable GetDataTable(string sSQL, bool isConvertSqlSyntax = true, bool isSilentYn = false, bool excepctionRethrow = false)
        {
            if (isConvertSqlSyntax && (this is DbMySQL) == false)
            {
                sSQL = ConvertSqlSyntax(sSQL);
            }

            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
            {
                if (this.OpenDB(this.ConnectionString, isSilentYn, false) == false)
                {
                    this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                    return null;
                }
            }
            else
            {
                if (KeepDbConn(isSilentYn) == false)
                {
                    m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                    return null;
                }
            }

            // The adapter and table are created once and reused across retries. dt.Clear at the
            // start of each pass removes rows left by a failed partial fill.
            DbDataAdapter da = CreateDataAdapter(sSQL);
            DataTable dt = new DataTable();

            while (true)
            {
                try
                {
                    dt.Clear();
                    DateTime startTime = System.DateTime.Now;
                    da.Fill(dt);
                    TimeSpan elapsed = System.DateTime.Now - startTime;
                    QueryAfter(startTime, sSQL, string.Format("{0} Rows", dt.Rows.Count), elapsed, false);
                    return dt;
                }
                catch (System.Exception ex)
                {
                    m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, false);

                    // 호출자가 예외를 직접 받겠다고 하면 그대로 던진다.
                    if (excepctionRethrow)
                    {
                        throw;
                    }

                    // isSilentYn hides only the message box. Logging and the reconnect decision
                    // stay the same.
                    if (!isSilentYn && !ex.Message.StartsWith("Fatal error encountered"))
                    {
                        MessageBox.Show(ex.Message + "\r\n" + sSQL, "GetDataTable Error");
                    }
                    // 끊어진 경우가 아니면  null 반환...
                    if (this.DataBaseKind != DbTypes.MySQL ||
                        ex.Message.StartsWith("Fatal error encountered") == false)
                    {
                        return null;
                    }

                    // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                    while (true)
                    {
                        if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                        {
                            if (this.OpenDB(this.ConnectionString, isSilentYn, false))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (KeepDbConn(isSilentYn)) break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }
                }
                finally
                {
                    // This finally belongs to the inner try and runs on every pass, including the
                    // successful return. Under ShortLived the connection is closed each time a
                    // pass ends.
                    if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                    {
                        this.CloseAfterQuery();
                    }
                }
            }
        }

        public DataTable GetEmptyDataTable(string _tableName)
        {
            // The condition 1<0 matches no rows, so the result has the table's columns and zero
            // rows. Null comes back if the query fails.
            string sql = string.Format("SELECT * FROM {0} WHERE 1<0", _tableName);
            return this.GetDataTable(sql, true);
        }

        public DataRow GetNewDataRow(string _tableName)
        {
            // Returns a detached row with the table's columns and defaults, not added to the
            // table. If the query fails, tbl is null and NewRow throws NullReferenceException.
            string sql = string.Format("SELECT * FROM {0} WHERE 1<0", _tableName);
            DataTable tbl = this.GetDataTable(sql, true);
            return tbl.NewRow();
        }

        public DataRow GetDataRow(string sSQL)
        {
            // Returns only the first row. No rows, or a failed query, gives null, and any extra
            // rows are ignored.
            DataTable dt = this.GetDataTable(sSQL, true);

            if (dt == null || dt.Rows.Count < 1)
            {
                return null;
            }
            else
            {
                return dt.Rows[0];
            }
        }

        //Search a Single row...
        public DataRow GetDataRow(string table, string keyField, string keyData, bool isNumeric)
        {
            // Text keys are quoted after AddSlashes, and numeric keys are written as given, so
            // ('item', 'id', "7", true) selects rows WHERE id = 7.
            string key = isNumeric ? keyData : string.Format("'{0}'", AddSlashes(keyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2}", table, keyField, key);

            return this.GetDataRow(sql);
        }

        public DataRow GetDataRow(string table, string mastKeyField, string mastKeyData, bool isNumericMast,
            string detKeyField, string detKeyData, bool isNumericDet)
        {
            // The master and detail keys are each quoted or not according to their own flag, then
            // joined with AND.
            string mastKey = isNumericMast ? mastKeyData : string.Format("'{0}'", AddSlashes(mastKeyData));
            string detKey = isNumericDet ? detKeyData : string.Format("'{0}'", AddSlashes(detKeyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = {4}",
                table, mastKeyField, mastKey, detKeyField, detKey);

            return this.GetDataRow(sql);
        }

        public DataRow GetDataRow(string table, string mastKeyField, string mastKeyData, bool isNumericMast,
            string detKeyField, string detKeyData, bool isNumericDet, 
            string subDetKeyField, string subDetKeyData, bool isNumericSubDet)
        {
            // A third key level is added the same way, with its own numeric flag.
            string mastKey = isNumericMast ? mastKeyData : string.Format("'{0}'", AddSlashes(mastKeyData));
            string detKey = isNumericDet ? detKeyData : string.Format("'{0}'", AddSlashes(detKeyData));
            string detKey2 = isNumericSubDet ? subDetKeyData : string.Format("'{0}'", AddSlashes(subDetKeyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = {4} AND {5} = {6}",
                table, mastKeyField, mastKey, detKeyField, detKey, subDetKeyField, detKey2);

            return this.GetDataRow(sql);
        }

        /// <summary>
        /// Returns COUNT(*) as an int: 0 when the scalar is null or DBNull, and -1 on a failed
        /// connect or an error that does not lead to reconnection. sWHERE is added after WHERE only
        /// when it is not empty. A null sWHERE makes Equals throw NullReferenceException out to the
        /// caller.
        /// </summary>
        public int GetRowCount(string table, string sWHERE = "", bool isSilentYn = false)
        {
            int nReturn = -1;
            string sql;
            object result;
            DbCommand cmd = null;

            try
            {
                sql = "SELECT COUNT(*) FROM " + table;

                if (sWHERE.Equals("") == false)
                {
                    sql += " WHERE " + sWHERE;
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString, isSilentYn, false) == false)
                    {
                        m_logWriter.Write(sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return nReturn;
                    }
                }
                else
                {
                    if (KeepDbConn(isSilentYn) == false)
                    {
                        m_logWriter.Write(sql, "[ERR]disconnected", TimeSpan.Zero, false);
                        return nReturn;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sql;
                        DateTime startTime = System.DateTime.Now;
                        result = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;

                        if (result == null || result == DBNull.Value)
                        {
                            nReturn = 0;
                        }
                        else
                        {
                            nReturn = Convert.ToInt32(result);
                        }

                        QueryAfter(startTime, sql, nReturn.ToString(), elapsed, false);
                        return nReturn;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sql, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        // isSilentYn affects only the connection step. Query errors still show a
                        // box here unless they carry the fatal prefix.
                        if (!Exp.Message.StartsWith("Fatal error encountered"))
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sql, "GetRowCount Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nReturn;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString, isSilentYn, false))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(isSilentYn)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Computes MAX(sField) + 1 over the rows matching sWHERE. An empty table or an all-null
        /// column gives 1, and a maximum of 41 gives 42. When limitNum is set, a maximum at or
        /// above it shows Resources.Str001 with the table and field and returns -1. With limitNum
        /// 99, a maximum of 98 gives 99, while 99 fails.
        /// </summary>
        public int GetNextSeq(string sTBL, string sField, string sWHERE = "", int limitNum = -1)
        {
            int nNextSeq = -1;
            string sSQL;
            object SeqObject;
            DbCommand cmd = null;

            try
            {
                sSQL = "SELECT MAX(" + sField + ") FROM " + sTBL;

                if (sWHERE.Equals("") == false)
                {
                    sSQL = sSQL + " WHERE " + sWHERE;
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return nNextSeq;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return nNextSeq;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        SeqObject = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, SeqObject == null ? "(null)" : SeqObject.ToString(), elapsed, false);

                        if (SeqObject == null || SeqObject == DBNull.Value)
                        {
                            nNextSeq = 1;
                        }
                        else
                        {
                            // Convert.ToInt32 throws for text that is not numeric or for values
                            // beyond int. That exception is caught below, shown, and turned into
                            // -1.
                            int nMaxSeq = Convert.ToInt32(SeqObject);

                            if (limitNum == -1 || nMaxSeq < limitNum)
                            {
                                nNextSeq = ++nMaxSeq;
                            }
                            else
                            {
                                m_logWriter.Write(sSQL, "[ERR] 최대값 한계초과", TimeSpan.Zero, false);
                                MessageBox.Show(Resources.Str001 + sTBL + "." + sField + ")");
                            }
                        }

                        return nNextSeq;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        if (!Exp.Message.StartsWith("Fatal error encountered"))
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "GetNextSeq Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return nNextSeq;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Produces the next fixed-width numeric code: the highest value that has exactly iCodeLen
        /// characters and passes the numeric test, plus one, zero-padded. With iCodeLen 4 and a
        /// maximum of '0042', the result is '0043'. With no matching rows, it is
        /// ElvevanFunc.StrDup(iCodeLen - 1, "0") followed by "1". Connection and query failures
        /// return an empty string.
        /// </summary>
        public string GetNextCodeNum(string sTBL, string sField, int iCodeLen, string sWHERE = "")
        {
            string sSQL;
            object SeqObject;
            DbCommand cmd = null;

            try
            {
                // iTbl Seq Number Table이
	            // iCodeLen자리 숫자인 값 중에서 Max값...
                if(this is DbMySQL)
                {
                    // MySQL uses LENGTH and a REGEXP digit test, and other providers get LEN and
                    // ISNUMERIC. The base query already contains WHERE, so sWHERE is joined with
                    // AND here, unlike in GetNextSeq and GetMaxData.
                    sSQL = "SELECT MAX(" + sField + ") FROM " + sTBL + " WHERE LENGTH(" + sField + ")="
                        + iCodeLen.ToString() + " AND " + sField + " REGEXP '^[0-9]+$'";
                }
                else
                {
                    sSQL = "SELECT MAX(" + sField + ") FROM " + sTBL + " WHERE LEN(" + sField + ")="
                        + iCodeLen.ToString() + " AND ISNUMERIC(" + sField + ") <> 0";
                }
                

                if (sWHERE.Equals("") == false)
                {
                    sSQL = sSQL + " AND " + sWHERE;
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return string.Empty;
                    }
                }
                else
                {
                    if (KeepDbConn(false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return string.Empty;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        SeqObject = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;
                        this.QueryAfter(startTime, sSQL, SeqObject == null ? "(null)" : SeqObject.ToString(), elapsed, false);

                        // iSeqField의 MAX값으로 나온 값이 DBNull인 경우...
                        if (SeqObject == null || SeqObject == DBNull.Value)
                        {
                            return ElvevanFunc.StrDup(iCodeLen - 1, "0") + "1";
                        }

                        int nMaxSeqNum = Convert.ToInt32(SeqObject);

                        // 그렇지 않고 최대값보다 MAX가 작은 경우...
                        if (nMaxSeqNum < (Math.Pow(10, iCodeLen) - 1))
                        {
                            // For iCodeLen 4 the format becomes {0:D4}, which pads 43 to 0043. A
                            // maximum of 10^4 - 1 = 9999 skips this branch: it logs, shows
                            // Resources.Str002 and returns an empty string.
                            return string.Format("{0:D" + iCodeLen.ToString() + "}", (nMaxSeqNum + 1));
                        }
                        else
                        {
                            m_logWriter.Write(sSQL, "[ERR] 최대값 한계초과", TimeSpan.Zero, false);
                            MessageBox.Show(Resources.Str002 + sTBL + "." + sField + ")");
                            return string.Empty;
                        }
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        if (!Exp.Message.StartsWith("Fatal error encountered"))
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "GetNextCodeNum Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return string.Empty;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(false)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }

            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        /// <summary>
        /// Returns MAX(sField) as text. The result is empty for no value, a failed connect, or an
        /// error that does not lead to reconnection. Here isSilentYn also hides query error boxes.
        /// </summary>
        public string GetMaxData(string sTBL, string sField, string sWHERE = "", bool isSilentYn = false)
        {
            string data = string.Empty;
            string sSQL;
            object SeqObject;
            DbCommand cmd = null;

            try
            {
                sSQL = "SELECT MAX(" + sField + ") FROM " + sTBL;

                if (sWHERE.Equals("") == false)
                {
                    sSQL = sSQL + " WHERE " + sWHERE;
                }

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    if (this.OpenDB(this.ConnectionString, isSilentYn, false) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return data;
                    }
                }
                else
                {
                    if (KeepDbConn(isSilentYn) == false)
                    {
                        m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                        return data;
                    }
                }

                while (true)
                {
                    try
                    {
                        cmd = DbConnX.CreateCommand();
                        cmd.CommandText = sSQL;
                        DateTime startTime = System.DateTime.Now;
                        SeqObject = cmd.ExecuteScalar();
                        TimeSpan elapsed = System.DateTime.Now - startTime;

                        if (SeqObject == null || SeqObject == DBNull.Value)
                        {
                            data = string.Empty;
                        }
                        else
                        {
                            data = SeqObject.ToString();
                        }

                        QueryAfter(startTime, sSQL, data, elapsed, false);
                        return data;
                    }
                    catch (System.Exception Exp)
                    {
                        m_logWriter.Write(sSQL, "[ERR]" + Exp.Message, TimeSpan.Zero, false);

                        if (!isSilentYn && !Exp.Message.StartsWith("Fatal error encountered"))
                        {
                            MessageBox.Show(Exp.Message + "\r\n" + sSQL, "GetMaxData Error");
                        }

                        // 끊어진 경우가 아니면 실패 처리 함...
                        if (this.DataBaseKind != DbTypes.MySQL ||
                            Exp.Message.StartsWith("Fatal error encountered") == false)
                        {
                            return data;
                        }

                        // 서버에 접속할 때까지  자동으로 반복적으로 연결을 시도함...
                        while (true)
                        {
                            if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                            {
                                if (this.OpenDB(this.ConnectionString, isSilentYn, false))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (KeepDbConn(isSilentYn)) break;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }

            }
            finally
            {
                if (cmd != null) cmd.Dispose();

                if (this.ConnStrategy == ConnectionStrategy.ShortLived)
                {
                    this.CloseAfterQuery();
                }
            }
        }

        private int GetNextPrefixCode(string sTBL, string sField, int iCodeLen, string sPreFix = "", string sWHERE = "")
        {
            return 0;
        }

        //Check is new sting Uniq...
        public bool IsUniq(string table, string fieldName, string fieldValue, string sqlWhere, bool IsNumericfield = false)
        {
            // A null or empty value always counts as unique without querying. Otherwise a
            // condition is built for IsExistRow: ('item', 'id', "7", "", true) checks id = 7, and
            // a whitespace-only sqlWhere adds nothing. A true result from IsExistRow makes this
            // return false.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }

            string sSql;

            if (IsNumericfield)
            {
                sSql = fieldName + " = " + fieldValue;
            }
            else
            {
                sSql = fieldName + " = '" + AddSlashes(fieldValue) + "'";
            }

            if (string.IsNullOrWhiteSpace(sqlWhere) == false)
            {
                sSql += " AND " + sqlWhere;
            }

            if (this.IsExistRow(table, sSql))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores connString and the read-only flag before opening, even if the open fails. Under
        /// KeepAlive, an open connection with the same string is reused. Otherwise DbConnX is
        /// closed with a pool clear if not already closed, given the new string, and opened through
        /// OpenDbCore. Under ShortLived a new connection replaces DbConnX and opens directly, so
        /// there is no DbOpend event, no connection-ID update and no LastQueryTime stamp.
        /// </summary>
        public bool OpenDB(string connString, bool _isSilent, bool _isReadOnly)
        {
            IsReadOnly = _isReadOnly;
            ConnectionString = connString;

            if (this.ConnStrategy == ConnectionStrategy.KeepAlive)
            {
                // The KeepAlive branch reads DbConnX.State directly, so a connection object must
                // already be assigned before this overload runs.
                if (this.DbConnX.State == ConnectionState.Open && this.DbConnX.ConnectionString == connString)
                {
                    // 이미 동일한 DB로 Open된 상태...
                    return true;
                }

                if (this.DbConnX.State != ConnectionState.Closed)
                {
                    this.CloseDB();
                }

                // The connection string is set only after the close above, because a DbConnection
                // accepts a new connection string only while closed.
                this.DbConnX.ConnectionString = connString;
                return this.OpenDbCore(false, _isSilent);
            }
            else
            {
                try
                {
                    // 기존 연결이 있으면 닫는다
                    if (this.DbConnX != null && this.DbConnX.State != ConnectionState.Closed)
                    {
                        this.CloseDB();
                    }

                    this.DbConnX = this.CreateConnection(connString);
                    this.DbConnX.Open();
                    MsgLogWrite($"[DEBUG] ShortLived 연결 성공: {this.DbConnX.State}");
                    return true;
                }
                catch (Exception e)
                {
                    MsgLogWrite("[ERR] ShortLived 연결 실패: " + e.Message);
                    if (!_isSilent)
                    {
                        MessageBox.Show(e.Message, "DB Connect Error");
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Opens the existing DbConnX, records the previous and new provider connection IDs, and
        /// lets DbOpend veto the open. LastQueryTime is stamped before the attempt, so
        /// pingTimer_Tick measures idle time from this open.
        /// </summary>
        private bool OpenDbCore(bool _isAutoOpen, bool _isSilent)
        {
            this.LastQueryTime = DateTime.Now;
            string keepText = _isAutoOpen ? "(KEEP)" : string.Empty;

            try
            {
                this.DbConnX.Open();
            }
            catch (System.Exception Exp)
            {
                if (!_isSilent)
                {
                    MessageBox.Show(Exp.Message, "DB Connect Error");
                }

                MsgLogWrite(string.Format("[ERR] DB OPEN{0} 실패: {1}", keepText, Exp.Message));
                return false;
            }

            // PID(Connection ID)를 구하여, 중복 접속을 체크할 수 있게 한다...
            this.PreConnectionID = this.LastConnectionID;
            // GetConnectionID runs on the connection just opened. PreConnectionID keeps the ID of
            // the connection it replaced, so DbOpend handlers can compare the two.
            this.LastConnectionID = this.GetConnectionID();
            MsgLogWrite(string.Format("[DB OPEN{0}] PID:{1}", keepText, this.LastConnectionID));

            if (this.DbOpend != null)
            {
                DbOpendEventArgs args = new DbOpendEventArgs();
                args.OldConnectionID = this.PreConnectionID;
                args.NewConnectionID = this.LastConnectionID;
                this.DbOpend(this, args);

                // A cancelled open is closed with a pool clear and reported as a failure, so the
                // query methods treat it like a refused connection.
                if (args.Cancel)
                {
                    // 접속이 성립되지 않도록 중단...
                    this.CloseDB(true);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// bClearPool defaults to true, so a plain CloseDB() also calls the provider's DbClearPool
        /// and logs it, even when nothing was open. The connection ID is read before Close, so the
        /// log names the connection being closed.
        /// </summary>
        public void CloseDB(bool bClearPool = true)
        {
            if (this.DbConnX != null && this.DbConnX.State != ConnectionState.Closed)
            {
                int _id = this.GetConnectionID();
                this.DbConnX.Close();
                MsgLogWrite(string.Format("[DB Close] PID:{0}", _id));
            }

            if (bClearPool)
            {
                DbClearPool();
                MsgLogWrite("[DB ClearPool]");
            }
        }

        /// <summary>
        /// Looks up each named column in the given order and assigns them together as the table's
        /// key. Values later passed to Rows.Find must follow this order.
        /// </summary>
        public void CreateTablePrimaryKey(DataTable tbl, params string[] primaryKeys)
        {
            DataColumn[] keys = new DataColumn[primaryKeys.Length];

            for (int i = 0; i < primaryKeys.Length; i++)
            {
                keys[i] = tbl.Columns[primaryKeys[i]];
            }

            tbl.PrimaryKey = keys;
        }

        /// <summary>
        /// Finds the table row whose primary key matches newRow, copies newRow's values into it and
        /// returns that row. Null comes back when there is no key or no match, and an unmatched
        /// newRow is not added. Columns are matched by index, so newRow must have the table's
        /// column layout.
        /// </summary>
        public DataRow DataRowOverwrite(DataRow newRow, DataTable table)
        {
            bool isMultiKey = false;
            DataRow oldRow = null;

            if (table.PrimaryKey.Length == 0)
            {
                MessageBox.Show("DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowOverwrite)");
                return null;
            }
            else if (table.PrimaryKey.Length > 1)
            {
                isMultiKey = true;
            }

            if (isMultiKey)
            {
                // For composite keys, each key value goes to Find as its ToString text, in
                // table.PrimaryKey order.
                string[] keys = new string[table.PrimaryKey.Length];

                for (int i = 0; i < table.PrimaryKey.Length; i++)
                {
                    keys[i] = newRow[table.PrimaryKey[i].ColumnName].ToString();
                }
                oldRow = table.Rows.Find(keys);
            }
            else
            {
                string keyColumn = table.PrimaryKey[0].ColumnName;
                oldRow = table.Rows.Find(newRow[keyColumn]);
            }

            if (oldRow == null)
            {
                return null;
            }

            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Only differing values are assigned. Equals compares the boxed values, so a
                // DBNull.Value that meets DBNull.Value is left alone.
                if (oldRow[i].Equals(newRow[i]) == false)
                {
                    oldRow[i] = newRow[i];
                }
            }

            return oldRow;
        }

        /// <summary>
        /// Rows.Remove takes the row out of the table entirely instead of marking it Deleted, so a
        /// later DataAdapter.Update sends no DELETE for it. Returns false when the table has no key
        /// or no row matches.
        /// </summary>
        public bool DataRowDelete(DataTable table, object key)
        {
            if (table.PrimaryKey.Length == 0)
            {
                MessageBox.Show("DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowDelete)");
                return false;
            }

            DataRow row = table.Rows.Find(key);

            if (row == null)
            {
                return false;
            }

            table.Rows.Remove(row);
            return true;
        }

        /// <summary>
        /// Composite-key form: the values in keys must follow table.PrimaryKey order.
        /// </summary>
        public bool DataRowDelete(DataTable table, object[] keys)
        {
            if (table.PrimaryKey.Length == 0)
            {
                MessageBox.Show("DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowDelete)");
                return false;
            }

            DataRow row = table.Rows.Find(keys);

            if (row == null)
            {
                return false;
            }

            table.Rows.Remove(row);
            return true;
        }

        /// <summary>
        /// Returns the shared DbConnX. Under ShortLived it is replaced on every open and closed
        /// after each query, so a reference kept by the caller may point to a closed connection.
        /// </summary>
        public DbConnection GetDbConnection()
        {
            return this.DbConnX;
        }

        /// <summary>
        /// Creates a command on whatever DbConnX currently holds, without opening or checking it.
        /// </summary>
        public DbCommand CreateCommand()
        {
            return this.DbConnX.CreateCommand();
        }

        /// <summary>
        /// Starts a transaction on DbConnX as it stands, without opening it. On any error it shows
        /// a message box and returns null, which ExecuteNonQuery(sql, tx) treats as no transaction.
        /// </summary>
        public DbTransaction BeginTransaction()
        {
            try
            {
                return this.DbConnX.BeginTransaction();
            }
            catch (System.Exception Exp)
            {
                System.Windows.MessageBox.Show(Exp.Message, "BeginTransaction() Error");
                return null;
            }
        }


        /// <summary>
        /// Adds each join column to _t1 with the data type it has in _t2. Then, for each _t1 row,
        /// it looks up _t2 by primary key using the row's _key1 value and copies the join columns
        /// across. _t2 needs a single-column primary key that matches _key1 values. Unmatched rows
        /// keep DBNull.Value, and a join column name already in _t1 throws DuplicateNameException.
        /// </summary>
        public void JoinTwoTables(DataTable _t1, DataTable _t2, string _key1, string[] _joinColumns)
        {
            // 테이블 1(t1)으로 테이블2(t2)의 항목을 넣어주는 JOIN...
            for (int i = 0; i < _joinColumns.Length; i++)
            {
                _t1.Columns.Add(_joinColumns[i], _t2.Columns[_joinColumns[i]].DataType);
            }

            // DataTable에 Find 하여 Row가 나오는 경우는 PrimaryKey가 있는 경우밖에 없음...어쩔수 없음...
            DataRow rowX;

            foreach (DataRow row in _t1.Rows)
            {
                rowX = _t2.Rows.Find(row[_key1]);

                if (rowX != null)
                {
                    for (int i = 0; i < _joinColumns.Length; i++)
                    {
                        row[_joinColumns[i]] = rowX[_joinColumns[i]];
                    }
                }
            }
        }

        /// <summary>
        /// Picks the user name stored with log entries: DbUser when it is not empty, otherwise for
        /// MDB the DbHost file name without its extension (a host ending in data.mdb gives data),
        /// otherwise an empty string. DbUser and DbHost are read only at call time.
        /// </summary>
        public void InitLogWriter(SqlLogWriteType _logType, int _slowTimeSec, bool _isEncrypt)
        {
            string strUser = string.Empty;

            if (DbUser != string.Empty)
            {
                strUser = DbUser;
            }
            else if (m_eDbKind == DbTypes.MDB)
            {
                strUser = Path.GetFileNameWithoutExtension(DbHost);
            }

            m_logWriter.Init(_logType, _slowTimeSec, _isEncrypt, strUser);
        }

        /// <summary>
        /// Gives a placeholder for a column type: an empty string for string, 0.0 for double, and
        /// DBNull.Value for every other type, including int and DateTime.
        /// </summary>
        public object GetDbNotNullValue(Type _columnDataType)
        {
            if (_columnDataType == typeof(string))
            {
                return string.Empty;
            }
            else if (_columnDataType == typeof(double))
            {
                return 0.0;
            }
            else
            {
                return DBNull.Value;
            }
        }

        /// <summary>
        /// Sends a plain message through the SQL log with an empty result, zero time and the
        /// not-modified flag.
        /// </summary>
        public void MsgLogWrite(string msg)
        {
            m_logWriter.Write(msg, string.Empty, TimeSpan.Zero, false);
        }

        /// <summary>
        /// System.Data.Common.DbConnection.Provider에서 등록된 구조를 분석하여
        /// 테이블 Caption과 ColumnText를 알 수 있음.
        /// </summary>
        /// <param name="_collectionName"></param>
        /// <param name="_tableName"></param>
        /// <returns></returns>
        public DataTable GetDbSchema(string _collectionName, string _tableName)
        {
            // The table name goes in the third restriction slot, and null entries leave the other
            // levels unrestricted. What each slot means depends on the provider and the
            // collection.
            string[] restrictions = new string[4];
            restrictions[0] = null; // ignored...
            restrictions[1] = null; // ignored...
            restrictions[2] = _tableName;
            restrictions[3] = null; // ignored...

            return this.DbConnX.GetSchema(_collectionName, restrictions);
        }

        /// <summary>
        /// System.Data.Common.DbConnection.Provider에서 등록된 구조를 분석하여
        /// 테이블Cation과 ColumnText를 알 수 있음.
        /// 테이블 전체에 대한 결과임, 많이 느릴 수 있으니 사용 주의!
        /// </summary>
        /// <param name="_collectionName"></param>
        /// <returns></returns>
        public DataTable GetDbSchema(string _collectionName)
        {
            // Unrestricted form: returns the whole collection.
            return this.DbConnX.GetSchema(_collectionName);
        }

        public bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType)
        {
            // Shorthand for the provider's AddColumn with nulls allowed, no default value and no
            // comment.
            return AddColumn(_checkExist, _tableName, _columnName, _columnType, true, string.Empty, string.Empty);
        }

        public bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, string _defaultValue)
        {
            // Same shorthand, with the given default value.
            return AddColumn(_checkExist, _tableName, _columnName, _columnType, true, _defaultValue, string.Empty);
        }

        /// <summary>
        /// Creates the DispatcherTimer once and attaches pingTimer_Tick only at creation, so later
        /// calls restart it with the new interval and timeout without adding handlers. A
        /// DispatcherTimer ticks on the dispatcher of the thread that created it, so the first call
        /// must come from a thread with a running Dispatcher, such as the UI thread.
        /// </summary>
        public void StartAutoDbPing(TimeSpan _pingInterval, TimeSpan _waitTimeOut)
        {
            m_waitTimeOut = _waitTimeOut;

            if (m_pingTimer == null)
            {
                m_pingTimer = new DispatcherTimer();
                m_pingTimer.Tick += pingTimer_Tick;
            }
            else
            {
                m_pingTimer.Stop();
            }

            m_pingTimer.Interval = _pingInterval;
            m_pingTimer.Start();

        }

        /// <summary>
        /// Does nothing before the first successful query or open, or while DbConnX is not open.
        /// After more than 60 seconds idle, it closes the connection if m_waitTimeOut is positive
        /// and reached, and pings otherwise. With a 5-minute timeout, 90 seconds idle pings and 5
        /// minutes 10 seconds idle closes. Under KeepAlive, the next query's KeepDbConn reopens a
        /// closed connection.
        /// </summary>
        private void pingTimer_Tick(object sender, EventArgs e)
        {
            if (LastQueryTime == DateTime.MinValue || DbConnX == null ||
                DbConnX.State != ConnectionState.Open)
            {
                // 오픈된 상태가 아니면 패스...
                return;
            }

            TimeSpan elapsedTime = DateTime.Now - LastQueryTime;

            if (elapsedTime.TotalSeconds > 60)
            {
                if (m_waitTimeOut > TimeSpan.Zero && m_waitTimeOut <= elapsedTime)
                {
                    // 마지막 작업 시간이 m_waitTimeOut 이상이면 접속을 끊어 버림...
                    CloseDB();
                }
                else
                {
                    // 마지막 작업 시간이 60초 이상이면 PING 이상 없는지 확인해 본다...
                    DbPing();
                }
            }
        }

        /// <summary>
        /// Stops the timer but keeps the handler attached, so StartAutoDbPing can restart the same
        /// timer. Nothing happens if pinging was never started.
        /// </summary>
        public void StopAutoDbPing()
        {
            if (m_pingTimer == null)
            {
                return;
            }

            m_pingTimer.Stop();
        }
    }
}
