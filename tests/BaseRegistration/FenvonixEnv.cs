using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using MySqlConnector;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// The globals (GVar) that the DbObject tables read, set as after a login on the test database:
    /// administrator 1 in office 1 with storehouse 1 (the rows of 001_Fenvonix/sql/02_data.sql).
    /// GVar is static, so the tests that use it run in the one TestDb collection, one after another.
    /// </summary>
    internal static class FenvonixEnv
    {
        public static void Login(Database _db)
        {
            GVar.Db = _db;
            GVar.LoginUser = new LoginUserInfo { UserCode = 1, UserName = "관리자", OfficeCode = 1, StoreHouseCode = 1, IsAdmin = true };
            GVar.ConfigDB = new Options(_db);
            GVar.ConfigDB.LoadAllOptions();
        }

        /// <summary>
        /// What a save window loads for a new record (code -1): the table's columns and no row.
        /// </summary>
        public static DataTable NewRecordTable(Database _db, string _table)
        {
            return _db.GetDataTable("SELECT * FROM " + _table + " WHERE code = -1");
        }

        /// <summary>
        /// The rows a combo box would list: the SQL that FillComboBoxUtil builds from the data (its DoFillComboBox names a WPF ComboBox).
        /// </summary>
        public static DataTable ComboItems(Database _db, FillComboBoxUtil.FillComboBoxData _data)
        {
            string sql = _data.FullSql;
            if (string.IsNullOrEmpty(sql))
            {
                sql = string.Format("SELECT {0}, {1} FROM {2}", _data.ValueField, string.IsNullOrWhiteSpace(_data.SqlSelect) ? _data.DisplayField : _data.SqlSelect, _data.TableName);
                if (!string.IsNullOrEmpty(_data.SqlWhere)) sql += " WHERE " + _data.SqlWhere;
                if (!string.IsNullOrEmpty(_data.SqlOrderBy)) sql += " ORDER BY " + _data.SqlOrderBy;
            }
            return _db.GetDataTable(sql);
        }

        /// <summary>
        /// Another user's open transaction holding what _sql (a SELECT ... FOR UPDATE) reads: until Dispose, a
        /// statement of _db that needs those rows waits a second and fails (lock wait timeout).
        /// </summary>
        public static IDisposable HoldRows(Database _db, string _sql)
        {
            var conn = new MySqlConnection(TestDb.ConnectionString(_db.ExecuteScalar("SELECT DATABASE()")));
            conn.Open();
            MySqlTransaction tx = conn.BeginTransaction();
            new MySqlCommand(_sql, conn, tx).ExecuteNonQuery();
            _db.ExecuteNonQuery("SET SESSION innodb_lock_wait_timeout = 1");
            return new Held(() => { tx.Rollback(); conn.Dispose(); _db.ExecuteNonQuery("SET SESSION innodb_lock_wait_timeout = DEFAULT"); });
        }

        private sealed class Held : IDisposable
        {
            private readonly Action m_release;
            public Held(Action _release) { m_release = _release; }
            public void Dispose() { m_release(); }
        }
    }
}
