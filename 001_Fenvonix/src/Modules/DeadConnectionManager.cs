/*
 * Keeps a record of the current database session on disk so a session left open by an earlier run
 * can be found and ended later. SaveConnectionInfo writes the session id, user, database and host
 * to LastConnection.dat and appends a LOGIN line to a monthly log. RemoveConnectionInfo empties
 * that record on a normal exit. KillDeadConnection reads any record still there, reconnects with
 * its credentials and issues KILL for a matching idle session. It then logs the outcome and
 * empties the record so it is handled only once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.IO;
using System.Threading;

using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.Modules
{
    internal static class DeadConnectionManager
    {
        /// <summary>
        /// DES key for every record and log line this class writes, and for decrypting the record
        /// in IsKilledDeadConnect.
        /// </summary>
        private const string CONN_LOG_CRYPT_KEY = "<DESKEY>";
        private static readonly string DIR_PATH = AppDomain.CurrentDomain.BaseDirectory + @"Log\ConnectionLog";
        private static readonly string LAST_CONN_PATH = DIR_PATH + @"\LastConnection.dat";
        /// <summary>
        /// Built once when the class is first used, so a process that runs across a month boundary
        /// keeps appending to the file of the month it started in.
        /// </summary>
        private static readonly string CONNL_LOG_PATH = DIR_PATH + string.Format(@"\{0}_ConnectionLog.dat", DateTime.Now.ToString("yyyy-MM"));
        /// <summary>
        /// Only read in this class; writer and reader share it, so a record written under one
        /// setting cannot be read back under the other.
        /// </summary>
        private static bool m_isEncrypt = true;

        /// <summary>
        /// Returns the server-side connection id even when the files cannot be written, because
        /// write errors are swallowed.
        /// </summary>
        public static int SaveConnectionInfo()
        {
            // Requires GVar.Db to be an open DbMySQL; any other type makes the cast throw.
            int connId = ((DbMySQL)GVar.Db).GetConnectionID();
            // Five ';'-separated fields in the order time, id, user, database, host;
            // IsKilledDeadConnect splits on ';' and reads them in this order.
            string connInfo = string.Format(@"{0};{1};{2};{3};{4}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), connId, GVar.Db.DbUser, GVar.Db.DbName, GVar.Db.DbHost);
            string connLog = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "LOGIN", connId, GVar.Db.DbUser, GVar.Db.DbName, GVar.Db.DbHost);
            if (m_isEncrypt == true)
            {
                // Each string is encrypted on its own, so every log line is a separate ciphertext
                // and can be decrypted line by line.
                connInfo = Crypto.EncryptDES(connInfo, CONN_LOG_CRYPT_KEY);
                connLog = Crypto.EncryptDES(connLog, CONN_LOG_CRYPT_KEY);
            }

            if (!Directory.Exists(DIR_PATH)) 
            {
                Directory.CreateDirectory(DIR_PATH);
            }
            try
            {
                // The record is overwritten, so only the latest session is kept, while the log is
                // appended to.
                File.WriteAllText(LAST_CONN_PATH, connInfo, Encoding.UTF8);
                File.AppendAllText(CONNL_LOG_PATH, connLog + Environment.NewLine, Encoding.UTF8);
            }
            catch (Exception) { }
            return connId;
        }

        public static void RemoveConnectionInfo()
        {
            // With no record file there is nothing to log out from, so no LOGOUT line is written.
            if (File.Exists(LAST_CONN_PATH) == false)
            {
                return;
            }

            string connLog = string.Format("{0}\t{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "LOGOUT");
            if (m_isEncrypt == true)
            {
                connLog = Crypto.EncryptDES(connLog, CONN_LOG_CRYPT_KEY);
            }

            try
            {
                // The file is emptied rather than deleted; KillDeadConnection treats empty content
                // as a clean exit.
                File.WriteAllText(LAST_CONN_PATH, string.Empty, Encoding.UTF8);
                File.AppendAllText(CONNL_LOG_PATH, connLog + Environment.NewLine, Encoding.UTF8);
            }                
            catch (Exception) { }
        }

        public static void KillDeadConnection()
        {
            if (File.Exists(LAST_CONN_PATH) == false)
            {
                return;
            }

            // Unlike the other methods, this read and the writes below are not wrapped in try, so
            // I/O errors reach the caller.
            string connInfo = File.ReadAllText(LAST_CONN_PATH);
            if (connInfo == string.Empty)
            {
                return;
            }

            string resultDesc;
            // The bool result is not used here; the outcome reaches the log only through
            // resultDesc.
            IsKilledDeadConnect(connInfo, out resultDesc);

            string connLog = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "KILL", resultDesc);

            if (m_isEncrypt == true)
            {
                connLog = Crypto.EncryptDES(connLog, CONN_LOG_CRYPT_KEY);
            }
            File.AppendAllText(CONNL_LOG_PATH, connLog + Environment.NewLine, Encoding.UTF8);
            // Cleared whatever the outcome, so a record that failed to parse or connect is not
            // tried again.
            File.WriteAllText(LAST_CONN_PATH, string.Empty, Encoding.UTF8);
        }

        private static bool IsKilledDeadConnect(string connInfoSrc, out string resultDesc)
        {
            resultDesc = string.Empty;

            // A decryption error ends the attempt; the raw text is kept in the message.
            try { if (m_isEncrypt == true) { connInfoSrc = Crypto.DecryptDES(connInfoSrc, CONN_LOG_CRYPT_KEY); } }
            catch (Exception)
            {
                resultDesc = "[실패] Decrypt 오류 발생 - " + connInfoSrc;
                return false;
            }
            string[] parse = connInfoSrc.Split(';');
            // Any field count other than five ends the attempt; a ';' inside a user, database or
            // host name would also change the count.
            if (parse.Length != 5)
            {
                resultDesc = "[실패] 인수 갯수가 5개가 아님 - " + connInfoSrc;
                return false;
            }

            if (DateTime.TryParse(parse[0], out DateTime connDate) == false)
            {
                resultDesc = "[실패] 인수 {0}의 날짜형식 오류 - " + connInfoSrc;
                return false;
            }

            // Records older than two days are skipped: written 49 hours ago gives about 2.04 days
            // and is rejected, 47 hours gives 1.96 and goes on.
            if (DateTime.Now.Subtract(connDate).TotalDays > 2)
            {
                resultDesc = "[실패] 커넥션 정보가 오래됨 - " + connInfoSrc;
                return false;
            }

            if (int.TryParse(parse[1], out int connId) == false)
            {
                resultDesc = "[실패] 인수[1] 커넥션ID의 형식 정보 - " + connInfoSrc;
                return false;
            }

            string connUser = parse[2];
            string connDb = parse[3];
            string connHost = parse[4];

            // An empty password setting falls back to the built-in encrypted value; either is
            // decrypted with GVar.CRYPT_KEY below.
            string dbPassTemp = Properties.Settings.Default.DB_PASSWD;
            if (dbPassTemp == string.Empty)
            {
                dbPassTemp = "<ENCRYPTED_DB_PASSWORD>";
            }

            var passwd = Crypto.DecryptAES128(dbPassTemp, GVar.CRYPT_KEY);

            if (GVar.Db == null)
            {
                // GVar.Db is shared, so this reopens the global connection against the host stored
                // in the record.
                GVar.Db = new DbMySQL();
            }
            if (GVar.Db.OpenDB(connHost, connDb, connUser, passwd) == false)
            {
                resultDesc = "[실패] KILL할 서버 접속 실패 - " + connInfoSrc;
                return false;
            }

            // Counts sessions that match the stored id, database and user and are idle ('Sleep'),
            // so a busy session or a reused id with other owners is not killed.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) FROM information_schema.PROCESSLIST");
            sb.AppendFormat(" WHERE `id` = {0}", connId);
            // Backslashes are doubled first, then quotes, so that escaping the quote does not get
            // doubled again.
            sb.AppendFormat(" AND `DB` = '{0}'", connDb.Replace("\\", "\\\\").Replace("'", "''"));
            sb.AppendFormat(" AND `User` = '{0}'", connUser.Replace("\\", "\\\\").Replace("'", "''"));
            sb.AppendFormat(" AND `COMMAND` = 'Sleep'");
            int countAliveConnection = 0;
            try
            {
                // A failed or non-numeric scalar is treated as zero matches.
                countAliveConnection = Convert.ToInt32(GVar.Db.ExecuteScalarObject(sb.ToString()));
            }
            catch (Exception) { }

            if (countAliveConnection > 0)
            {
                GVar.Db.ExecuteNonQuery("KILL " + connId.ToString());
                resultDesc = "[성공]" + connInfoSrc;
            }
            else
            {
                resultDesc = "[실패] KILL할 커넥션 찾기 실패" + connInfoSrc;
            }
            // Closes the shared GVar.Db, so the caller must open its own connection again
            // afterwards.
            GVar.Db.CloseDB(true);
            Thread.Sleep(100);

            // Returns true once the server was reached, whether or not a session was killed; false
            // only for the early failures above.
            return true;
        }
    }
}
