/*
 * Integration tests run the MySQL Database wrapper against a live database that the shared TestDb
 * fixture supplies, and every test reuses the fixture's open connection m_db. Each test creates
 * its own table names, so tests do not depend on each other's rows. Some tests open extra
 * connections through the fixture to check transactions, connection counts and killing idle
 * sessions.
 */
using System.Data;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.ZalneViaDB
{
    public class DbMySQLTests : IClassFixture<TestDb>
    {
        private readonly TestDb m_testDb;
        private readonly Database m_db;

        public DbMySQLTests(TestDb testDb)
        {
            m_testDb = testDb;
            m_db = testDb.Db;
        }

        [Fact]
        public void WritesAndReadsBackThroughDatabase()
        {
            Assert.True(m_db.IsOpenedDB);
            Assert.Equal(m_testDb.Name, m_db.DbName);
            Assert.True(m_db.GetConnectionID() > 0);

            m_db.ExecuteNonQuery("CREATE TABLE t_rw (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50), amt DECIMAL(10,2))");
            string name = "정비 O'Neil \"A\" \\ 1";
            Assert.Equal(1, m_db.ExecuteNonQuery("INSERT INTO t_rw (name, amt) VALUES ('" + m_db.AddSlashes(name) + "', 12.5)"));
            // The table was just created, so the first auto-increment id is 1.
            Assert.Equal(1, m_db.GetLastInsertID());
            m_db.ExecuteNonQuery("INSERT INTO t_rw (name, amt) VALUES (@name, 3)", new[] { m_db.CreateDbParameter("@name", "두번째") });

            // MakeSqlLimit appends "LIMIT 1", so only the row with id 1 comes back.
            DataTable dt = m_db.GetDataTable(m_db.MakeSqlLimit("SELECT id, name, amt FROM t_rw ORDER BY id", 1));
            Assert.Single(dt.Rows);
            Assert.Equal(name, dt.Rows[0]["name"]);
            Assert.Equal(12.5m, dt.Rows[0]["amt"]);
            // ExecuteScalar returns text, so the count is compared as the string "2".
            Assert.Equal("2", m_db.ExecuteScalar("SELECT COUNT(*) FROM t_rw"));
            Assert.Equal("두번째", m_db.ExecuteScalar("SELECT name FROM t_rw WHERE id = 2"));

            Assert.True(m_db.IsExistTable("t_rw"));
            Assert.False(m_db.IsExistTable("t_none"));
            Assert.True(m_db.IsExistRow("t_rw", "name", name, false));
            Assert.False(m_db.IsExistRow("t_rw", "id = 3"));

            Assert.True(m_db.AddColumn(false, "t_rw", "memo", "VARCHAR(20)", false, "''", "메모"));
            Assert.True(m_db.IsExistColumn("t_rw", "memo"));
            // The memo column already exists, yet this call, with the first argument true, still
            // reports success.
            Assert.True(m_db.AddColumn(true, "t_rw", "memo", "VARCHAR(20)"));
        }

        [Fact]
        public void ShortLivedRunsAStatementInTheCallersTransaction()
        {
            m_db.ExecuteNonQuery("CREATE TABLE t_tx (id INT PRIMARY KEY)");
            // A second connection lets the test show that a transaction committed under the
            // ShortLived strategy is visible through the fixture's connection.
            DbMySQL db = m_testDb.Open();
            db.SetConnectionStrategy(Database.ConnectionStrategy.ShortLived);

            using (var tx = db.BeginTransaction())
            {
                Assert.Equal(1, db.ExecuteNonQuery("INSERT INTO t_tx (id) VALUES (1)", tx));
                tx.Commit();
            }
            db.CloseDB();

            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM t_tx"));
        }

        [Fact]
        public void SqlHelpers()
        {
            Assert.Equal("a\\'b\\\"c\\\\d\\0", m_db.AddSlashes("a'b\"c\\d\0"));
            Assert.Equal(string.Empty, m_db.AddSlashes((object)null));
            Assert.Equal("SELECT * FROM t LIMIT 5", m_db.MakeSqlLimit("SELECT * FROM t", 5));
        }

        [Fact]
        public void WrongPasswordFailsToOpen()
        {
            var db = new DbMySQL();
            // The fifth argument set to true opens silently, so a failure only returns false.
            Assert.False(db.OpenDB(TestDb.Host, m_testDb.Name, TestDb.User, "wrong-password", true, TestDb.ConnOptions, false, TestDb.Port));
            Assert.False(db.IsOpenedDB);

            // not silent: the error is shown as "DB Connect Error"
            Assert.False(db.OpenDB(TestDb.Host, m_testDb.Name, TestDb.User, "wrong-password", false, TestDb.ConnOptions, false, TestDb.Port));
            Assert.Contains(System.Windows.MessageBox.Shown, s => s.EndsWith("\tDB Connect Error"));
            Assert.False(db.CheckOpenDB(TestDb.Host, m_testDb.Name, TestDb.User, "wrong-password"));
        }

        [Fact]
        public void CountsConnectedUsersAndKillsSleepers()
        {
            int before = m_db.GetConnectUsersCount(0, true);
            DbMySQL other = m_testDb.Open();
            Assert.Equal(before + 1, m_db.GetConnectUsersCount(0, true));

            // The extra connection opened above sits idle, so it is the one session killed, while
            // m_db stays open.
            int killed = ((DbMySQL)m_db).KillSleepProcess(0, 1);
            Assert.Equal(1, killed);
            Assert.Equal(before, m_db.GetConnectUsersCount(0, true));
            Assert.True(m_db.IsOpenedDB);
        }
    }
}
