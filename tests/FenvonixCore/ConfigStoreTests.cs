/*
 * Checks the two per-user settings stores against the shared test database. UserConfig keeps one
 * row per user, menu and key in user_config, and UserGridConfig keeps one compressed layout per
 * user, menu and grid in user_grid_config. Each test draws a random user code, writes through the
 * store, checks the rows with direct SQL, and then builds a store for user + 1 from rows inserted
 * by hand. DeleteKey is checked last.
 */
using System;
using Fenvonix.Modules;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// The per-user stores behind every screen's settings (GMod.GetUserConfig): user_config and user_grid_config.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ConfigStoreTests
    {
        private readonly TestDb m_testDb;
        private static readonly Random s_random = new Random();

        public ConfigStoreTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        /// <summary>
        /// Next's upper bound is exclusive, so codes run from 100000 to 899999 and user + 1 stays
        /// in range; the lock keeps the shared Random from concurrent use.
        /// </summary>
        private static int NewUserCode()
        {
            lock (s_random) return s_random.Next(100000, 900000);   // the stores cache per user code in the process
        }

        [Fact]
        public void UserConfig_KeepsOneRowPerUserMenuKey_AndDeletes()
        {
            var db = m_testDb.Db;
            int user = NewUserCode();
            var store = new UserConfig(db, user, "SaleSaveUC");

            Assert.Equal("SaleSaveUC", store.GetID());
            Assert.Equal("기본", store.GetValue("조회기간", "기본"));
            Assert.True(store.IsLastValueDefault());

            // The first value holds a single quote, so the save must escape it. The second
            // SetValue on the same key must update that row, which the count of 1 below confirms.
            Assert.True(store.SetValue("정렬", "순번'1"));
            Assert.True(store.SetValue("정렬", "일자"));
            string where = string.Format("user_code = {0} AND menu_name = 'SaleSaveUC' AND config_key = '정렬'", user);
            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM user_config WHERE " + where));
            Assert.Equal("일자", db.ExecuteScalar("SELECT config_val FROM user_config WHERE " + where));
            Assert.Equal("일자", store.GetValue("정렬", ""));
            Assert.False(store.IsLastValueDefault());

            // another menu of the same user reads its own keys; another user reads the table afresh
            Assert.Equal("없음", new UserConfig(db, user, "BuySaveUC").GetValue("정렬", "없음"));
            db.ExecuteNonQuery(string.Format("INSERT INTO user_config (user_code, menu_name, config_key, config_val) VALUES ({0}, 'SaleSaveUC', '정렬', '다른')", user + 1));
            // user + 1 has no store yet, so its value comes from the row inserted by hand just
            // above.
            Assert.Equal("다른", new UserConfig(db, user + 1, "SaleSaveUC").GetValue("정렬", ""));

            store.DeleteKey("정렬");
            Assert.Equal("0", db.ExecuteScalar("SELECT COUNT(*) FROM user_config WHERE " + where));
        }

        [Fact]
        public void UserGridConfig_StoresLayoutPerGrid()
        {
            var db = m_testDb.Db;
            int user = NewUserCode();
            var store = new UserGridConfig(db, user, "ProductManageUC");
            string layout = "<XtraSerializer version=\"1.0\"><property name=\"Columns\">'a'</property></XtraSerializer>";

            // An empty default shows that no layout exists yet for this fresh user.
            Assert.Equal("", store.GetValue("dataGrid1", ""));
            Assert.True(store.SetValue("dataGrid1", layout));
            Assert.True(store.SetValue("dataGrid2", "<x/>"));

            string where = string.Format("user_code = {0} AND menu_name = 'ProductManageUC'", user);
            Assert.Equal("2", db.ExecuteScalar("SELECT COUNT(*) FROM user_grid_config WHERE " + where));
            // the layout is stored zipped in base64 and a fresh store of that user and menu unzips it
            string stored = db.ExecuteScalar("SELECT layout_xml FROM user_grid_config WHERE " + where + " AND grid_name = 'dataGrid1'");
            Assert.NotEqual(layout, stored);
            Assert.Equal(layout, global::ZalneVia.CompressUtil.UnZipFromBase64String(stored));
            // Copying the rows with INSERT ... SELECT keeps the compressed text as stored, so the
            // next line checks that a store for user + 1 unzips it.
            db.ExecuteNonQuery(string.Format("INSERT INTO user_grid_config (user_code, menu_name, grid_name, layout_xml) SELECT {0}, menu_name, grid_name, layout_xml FROM user_grid_config WHERE {1}", user + 1, where));
            Assert.Equal(layout, new UserGridConfig(db, user + 1, "ProductManageUC").GetValue("dataGrid1", ""));

            // Only dataGrid2 goes and dataGrid1 stays, so the count drops from 2 to 1.
            store.DeleteKey("dataGrid2");
            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM user_grid_config WHERE " + where));
        }
    }
}
