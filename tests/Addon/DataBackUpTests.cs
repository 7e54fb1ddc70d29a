/*
 * Checks that DataBackUp.Backup writes the test database into one SQL file that restores a stored
 * row unchanged. It inserts a tricky row, runs the backup, runs the file in a throwaway database
 * on the same server, reads the row back, then drops that database.
 */
using System;
using System.Data;
using System.IO;
using MySqlConnector;
using Xunit;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 데이터 백업 (DataBackUpWindow): every table goes to one SQL file, which run on an empty database gives the same rows back.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class DataBackUpTests
    {
        private readonly TestDb m_db;
        public DataBackUpTests(TestDb _db) { m_db = _db; }

        [Fact]
        public void Backup_RestoresSameRows()
        {
            // In MySQL's default mode this literal reads as it's \ 창고, because the doubled quote
            // and the doubled backslash each stand for one character. The dump must escape both
            // again for the restore to match.
            m_db.Db.ExecuteNonQuery("INSERT INTO storehouses_category (code, name, remarks) VALUES (7, 'it''s \\\\ 창고', NULL)");
            string file = Path.Combine(Path.GetTempPath(), "bk_" + Guid.NewGuid().ToString("N") + ".sql");
            int calls = 0;
            DataBackUp.Backup(m_db.Db, file, (d, t) => calls++);
            Assert.Equal(DataBackUp.GetTableNames(m_db.Db).Length, calls);
            string sql = File.ReadAllText(file);
            Assert.Contains("CREATE TABLE `storehouses_category`", sql);

            string restored = "fenvonix_test_r" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // With AllowUserVariables, an @ user variable in the script goes to the server instead
            // of being taken as a command parameter.
            var cs = new MySqlConnectionStringBuilder { Server = TestDb.Host, Port = uint.Parse(TestDb.Port), UserID = TestDb.User, Password = TestDb.Password, AllowUserVariables = true };
            using (var conn = new MySqlConnection(cs.ConnectionString))
            {
                conn.Open();
                new MySqlCommand("CREATE DATABASE `" + restored + "`", conn).ExecuteNonQuery();
                try
                {
                    conn.ChangeDatabase(restored);
                    // The whole file goes to the server as a single command.
                    new MySqlCommand(sql, conn).ExecuteNonQuery();
                    var r = new MySqlCommand("SELECT name, remarks IS NULL FROM storehouses_category WHERE code = 7", conn).ExecuteReader();
                    Assert.True(r.Read());
                    Assert.Equal("it's \\ 창고", r.GetString(0));
                    // remarks IS NULL gives 1, so the NULL comes back as NULL rather than as an
                    // empty text.
                    Assert.Equal(1, r.GetInt32(1));
                    r.Close();
                }
                finally
                {
                    // Runs whether or not an assertion fails, so no restored database is left on
                    // the server.
                    new MySqlCommand("DROP DATABASE `" + restored + "`", conn).ExecuteNonQuery();
                }
            }
            File.Delete(file);
        }
    }
}
