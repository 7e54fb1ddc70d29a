/*
 * Runs the start-up steps on the test database one by one, with no window. The steps are loading
 * the options table into typed settings, saving and re-reading single options, patching and
 * reading group authority, and registering this connection. Several tests clear a table first and
 * fill it by SQL, so each result depends only on rows the test itself wrote. The constructor sets
 * the shared GVar.Db so that code reading the global database uses the test one.
 */
using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// What App.OpenMainDb / AppInitDb do on a database before any window: the option store,
    /// the DB version check on a current database, and the connection list.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class StartPathTests
    {
        private readonly TestDb m_testDb;

        public StartPathTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        [Fact]
        public void LoadAllOptions_ReadsTheOptionsTableAndTypesTheCommonOptions()
        {
            var db = m_testDb.Db;
            // Clearing the table means that any option not inserted here comes out at its default.
            db.ExecuteNonQuery("DELETE FROM options");
            db.ExecuteNonQuery("INSERT INTO options (optname, optvalue) VALUES ('단가소수점수', '2'), ('부가세반올림처리', '1'), " +
                "('최종마감일자', '2024-01-31'), ('다중단가계산기준Sale', '1'), ('부가세율', '10'), ('특별단가사용', '0')");

            var options = new Options(db);
            Assert.True(options.LoadAllOptions());

            Assert.Equal(2, options.OptPriceDecNum);
            Assert.Equal(1, options.OptTaxRoundType);
            Assert.Equal(new DateTime(2024, 1, 31), options.LastClosingDate);
            Assert.Equal(MultiPriceBaseType.SalePrice, options.SaleMultiPriceBaseType);
            Assert.Equal(MultiPriceBaseType.BuyPrice, options.BuyMultiPriceBaseType);   // missing row: default 0
            Assert.False(options.OptUseSpecialPrice);                                    // only "1" turns a flag on
            // SUPPLY_C follows the stored VAT rate: 1 + 10 / 100 = 1.1, compared to ten decimal
            // places.
            Assert.Equal(1.1, options.SUPPLY_C, 10);

            // IsLastValueDefault reports on the most recent GetValue only. It is false after a
            // stored key is found and true after the missing key falls back to x.
            Assert.Equal("2", options.GetValue("단가소수점수", "0"));
            Assert.False(options.IsLastValueDefault());
            Assert.Equal("x", options.GetValue("없는옵션", "x"));
            Assert.True(options.IsLastValueDefault());
        }

        [Fact]
        public void OptionStore_SetValueInsertsThenUpdatesOneRow_AndRealTimeReadsTheTable()
        {
            var db = m_testDb.Db;
            var options = new Options(db);
            Assert.True(options.LoadAllOptions());

            // The key holds a single quote, so it must be escaped on write. The count query below
            // doubles the quote inside its literal.
            Assert.True(options.SetValue("테스트옵션'키", "첫값"));
            Assert.True(options.SetValue("테스트옵션'키", "둘째값"));

            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM options WHERE optname = '테스트옵션''키'"));
            Assert.Equal("둘째값", options.GetValue("테스트옵션'키", ""));

            // another workstation changes the row: only a real-time read sees it
            db.ExecuteNonQuery("UPDATE options SET optvalue = '다른PC' WHERE optname = '테스트옵션''키'");
            // With false the value comes from what this instance loaded and saved. With true the
            // table is read again, so only that call sees the outside update.
            Assert.Equal("둘째값", options.GetValue("테스트옵션'키", "", false));
            Assert.Equal("다른PC", options.GetValue("테스트옵션'키", "", true));

            // A new instance loads the table afresh and so picks up the outside change.
            var reloaded = new Options(db);
            Assert.True(reloaded.LoadAllOptions());
            Assert.Equal("다른PC", reloaded.GetValue("테스트옵션'키", ""));
        }

        [Fact]
        public void Authority_FirstLoadPatchesTheAuthorityTables_ThenGroupsReadTheirSettings()
        {
            var db = m_testDb.Db;
            // Removing the auth version and its history makes the next LoadAllAuthority treat the
            // database as never patched.
            db.ExecuteNonQuery("DELETE FROM db_version WHERE code = 'auth'");
            db.ExecuteNonQuery("DELETE FROM db_version_history WHERE code LIKE 'auth%'");

            // the first load finds no 'auth' version and runs the authority patch to version 2
            Assert.True(new Authority(db, 3).LoadAllAuthority());
            Assert.Equal("2", db.ExecuteScalar("SELECT ver FROM db_version WHERE code = 'auth'"));
            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM db_version_history WHERE code = 'auth' AND ver = 2"));
            // This is an equality test, so it asserts only that no history row carries that exact
            // code.
            Assert.Equal("0", db.ExecuteScalar("SELECT COUNT(*) FROM db_version_history WHERE code = 'auth_'"));
            Assert.Equal("11", db.ExecuteScalar("SELECT COUNT(*) FROM code_dictionary WHERE cate_code = 27"));
            Assert.Equal("True", db.ExecuteScalar("SELECT input_auth_allow FROM authority_set WHERE auth_group_code = 2 AND auth_item_code = 'CashBookSaveUC'"));

            // a current database is not patched again
            Assert.True(new AuthorityPatch(db).CheckPatch());
            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM db_version_history WHERE code = 'auth'"));

            // Group 3 is reset to a single row (view 1, input 1, edit 0, delete 1), which the
            // reads below check.
            db.ExecuteNonQuery("DELETE FROM authority_set WHERE auth_group_code = 3");
            db.ExecuteNonQuery("INSERT INTO authority_set (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow) VALUES (3, 'CashBookSaveUC', 1, 1, 0, 1)");
            var user = new Authority(db, 3);
            Assert.True(user.LoadAllAuthority());
            Assert.True(user.GetValue("CashBookSaveUC", AuthorityType.INPUT));
            Assert.False(user.GetValue("CashBookSaveUC", AuthorityType.EDIT));
            // For an item with no row, the result follows the third argument: false when it is
            // left out, true when it is passed.
            Assert.False(user.GetValue("ScheduleManageUC", AuthorityType.VIEW_OR_USE));
            Assert.True(user.GetValue("ScheduleManageUC", AuthorityType.VIEW_OR_USE, true));

            // the administrator group gets the admin value; the office administrator too, except for the office-wide items
            var admin = new Authority(db, 1);
            Assert.True(admin.LoadAllAuthority());
            Assert.True(admin.GetValue("ScheduleManageUC", AuthorityType.DEL));
            var officeAdmin = new Authority(db, 2);
            Assert.True(officeAdmin.LoadAllAuthority());
            Assert.True(officeAdmin.GetValue("AnyScreen", AuthorityType.DEL));
            Assert.True(officeAdmin.GetValue("(GV)OfficeComboBoxEnabledView", AuthorityType.VIEW_OR_USE));   // its stored row says 1
            Assert.False(officeAdmin.GetValue("(GV)AllOfficeStockView", AuthorityType.VIEW_OR_USE));         // no row: the default
        }

        [Fact]
        public void ConnectionList_InsertUpdateAndDeleteThisConnection()
        {
            var db = m_testDb.Db;
            // With no logged-in user, the inserted row records employee 0, as checked below.
            GVar.LoginUser = null;
            var manager = new ConnectManager(GVar.License, db, true);

            // The row is keyed by the server's own connection id, which InsertConnectionList also
            // keeps as LastInsertedConnectionID.
            int connId = db.GetConnectionID();
            Assert.True(manager.InsertConnectionList());
            Assert.Equal(connId, manager.LastInsertedConnectionID);

            DataRow row = db.GetDataRow("SELECT emp_code, app_code, login_dttm FROM connection_list WHERE conn_id = " + connId);
            Assert.NotNull(row);
            Assert.Equal(0, Convert.ToInt32(row["emp_code"]));
            Assert.Equal(GVar.APP_CODE, Convert.ToInt32(row["app_code"]));

            // a row older than ten days is cleared when the next manager starts
            db.ExecuteNonQuery("INSERT INTO connection_list (conn_id, emp_code, login_dttm) VALUES (999999, 0, NOW() - INTERVAL 11 DAY)");
            // Constructing a manager is enough to purge the stale row; nothing else is called on
            // it.
            new ConnectManager(GVar.License, db, true);
            Assert.Equal("0", db.ExecuteScalar("SELECT COUNT(*) FROM connection_list WHERE conn_id = 999999"));

            // The call returns 1 for this single row, and the count after it shows that the row is
            // gone.
            Assert.Equal(1, manager.DeleteConnectionList(connId));
            Assert.Equal("0", db.ExecuteScalar("SELECT COUNT(*) FROM connection_list WHERE conn_id = " + connId));
        }
    }
}
