using System;
using System.IO;
using System.Text;

namespace ZalneVia.DB
{
    /// <summary>
    /// SQL 로그 기록 방식
    /// (옵션 'LogWriteType' 값이 정수로 저장되어 이 열거형으로 변환됨)
    /// </summary>
    public enum SqlLogWriteType : int
    {
        /// <summary>기록 안함</summary>
        None = 0,
        /// <summary>모든 SQL 기록</summary>
        SqlLogWriteAll = 1,
        /// <summary>DB를 변경하는 SQL(INSERT/UPDATE/DELETE..), 오류, 메시지, 느린 SQL만 기록</summary>
        SqlLogWriteDb = 2
    }

    /// <summary>
    /// Database 가 실행한 SQL 과 메시지를 실행파일 폴더의 Log 폴더에 날짜별 파일로 기록함.
    /// InitLogWriter 호출 전에는 기록하지 않음.
    /// </summary>
    public class DbSqlLogWriter
    {
        private const string LOG_CRYPT_KEY = "<DESKEY>"; // 로그 암호화용 DES 키(8바이트), DeadConnectionManager 의 접속 로그와 같은 자리표시
        private readonly object m_lock = new object();
        private SqlLogWriteType m_logType = SqlLogWriteType.None;
        private int m_slowTimeSec;
        private bool m_isEncrypt;
        private string m_user = string.Empty;

        private static readonly string LogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        public void Init(SqlLogWriteType _logType, int _slowTimeSec, bool _isEncrypt, string _user)
        {
            m_logType = _logType;
            m_slowTimeSec = _slowTimeSec;
            m_isEncrypt = _isEncrypt;
            m_user = _user ?? string.Empty;
        }

        public void Write(string _sql, string _result, TimeSpan _elapsedTime, bool _isModifiedSql)
        {
            if (m_logType == SqlLogWriteType.None)
            {
                return;
            }

            if (m_logType == SqlLogWriteType.SqlLogWriteDb)
            {
                bool isMessage = string.IsNullOrEmpty(_result) && _elapsedTime == TimeSpan.Zero;
                bool isError = _result != null && _result.StartsWith("[ERR]");
                bool isSlow = m_slowTimeSec > 0 && _elapsedTime.TotalSeconds >= m_slowTimeSec;

                if (!_isModifiedSql && !isMessage && !isError && !isSlow)
                {
                    return;
                }
            }

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1:0.000}\t{2}\t{3}",
                DateTime.Now, _elapsedTime.TotalSeconds, _sql, _result);

            if (m_isEncrypt)
            {
                line = Crypto.EncryptDES(line, LOG_CRYPT_KEY);
            }

            try
            {
                lock (m_lock)
                {
                    Directory.CreateDirectory(LogDirectory);
                    string path = Path.Combine(LogDirectory, string.Format("SQL_{0}_{1:yyyy-MM-dd}.log", m_user, DateTime.Now));
                    File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 로그 기록 실패는 DB 작업에 영향을 주지 않음
            }
        }
    }
}
