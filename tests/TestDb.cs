using System;
using System.IO;
using System.Linq;
using System.Text;
using MySqlConnector;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests
{
    /// <summary>
    /// A fresh MariaDB database for tests: created with a unique name, loaded with every 001_Fenvonix/sql/*.sql
    /// (sorted by name), opened through `new DbMySQL()` + OpenDB, and dropped on Dispose.
    /// Server from FENVONIX_TEST_DB_HOST / _PORT / _USER / _PASSWORD (defaults 127.0.0.1 / 3306 / fenvonix / fenvonix).
    /// Use it per class with IClassFixture&lt;TestDb&gt;, or shared (tests run one after another) with
    /// [Collection(TestDb.Collection)].
    /// </summary>
    public sealed class TestDb : IDisposable
    {
        public const string Collection = "TestDb";

        /// <summary>Options as the program opens its database (App.OpenMainDb).</summary>
        public const string ConnOptions = ";allow user variables=true;CharSet=utf8;default command timeout=0;";

        public static readonly string Host = Env("FENVONIX_TEST_DB_HOST", "127.0.0.1");
        public static readonly string Port = Env("FENVONIX_TEST_DB_PORT", "3306");
        public static readonly string User = Env("FENVONIX_TEST_DB_USER", "fenvonix");
        public static readonly string Password = Env("FENVONIX_TEST_DB_PASSWORD", "fenvonix");

        /// <summary>Name of the test database.</summary>
        public string Name { get; }

        /// <summary>The opened database.</summary>
        public DbMySQL Db { get; }

        public TestDb()
        {
            Name = "fenvonix_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var conn = new MySqlConnection(ConnectionString(null)))
            {
                conn.Open();
                Execute(conn, "CREATE DATABASE `" + Name + "` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci");
                conn.ChangeDatabase(Name);
                foreach (string file in SqlFiles())
                {
                    LoadSql(conn, file);
                }
            }
            Db = Open();
        }

        /// <summary>Another DbMySQL opened on this database.</summary>
        public DbMySQL Open()
        {
            var db = new DbMySQL();
            if (!db.OpenDB(Host, Name, User, Password, true, ConnOptions, false, Port))
            {
                throw new InvalidOperationException("OpenDB failed for test database " + Name + " on " + Host + ":" + Port);
            }
            return db;
        }

        /// <summary>Connection string for the test server (database may be null).</summary>
        public static string ConnectionString(string database)
        {
            var csb = new MySqlConnectionStringBuilder
            {
                Server = Host,
                Port = uint.Parse(Port),
                UserID = User,
                Password = Password,
                AllowUserVariables = true,
                CharacterSet = "utf8mb4",
            };
            if (database != null) csb.Database = database;
            return csb.ConnectionString;
        }

        /// <summary>The schema files: 001_Fenvonix/sql/*.sql sorted by name (none if the folder is missing).</summary>
        public static string[] SqlFiles()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "001_Fenvonix")))
                {
                    string sqlDir = Path.Combine(dir.FullName, "001_Fenvonix", "sql");
                    if (!Directory.Exists(sqlDir)) return new string[0];
                    return Directory.GetFiles(sqlDir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
                }
            }
            return new string[0];
        }

        /// <summary>Runs a .sql file: statements end with ';' at the end of a line.</summary>
        public static void LoadSql(MySqlConnection conn, string file)
        {
            var sb = new StringBuilder();
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                sb.AppendLine(line);
                if (line.TrimEnd().EndsWith(";"))
                {
                    Run(conn, sb.ToString(), file);
                    sb.Clear();
                }
            }
            Run(conn, sb.ToString(), file);
        }

        private static void Run(MySqlConnection conn, string sql, string file)
        {
            if (string.IsNullOrWhiteSpace(sql)) return;
            try
            {
                Execute(conn, sql);
            }
            catch (MySqlException e)
            {
                throw new InvalidOperationException(Path.GetFileName(file) + ": " + e.Message + "\n" + sql, e);
            }
        }

        private static void Execute(MySqlConnection conn, string sql)
        {
            using (var cmd = new MySqlCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private static string Env(string name, string def)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        public void Dispose()
        {
            Db.CloseDB(true);
            using (var conn = new MySqlConnection(ConnectionString(null)))
            {
                conn.Open();
                Execute(conn, "DROP DATABASE IF EXISTS `" + Name + "`");
            }
        }
    }

    [CollectionDefinition(TestDb.Collection)]
    public class TestDbCollection : ICollectionFixture<TestDb>
    {
    }
}
