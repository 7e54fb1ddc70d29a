using System;
using System.Linq;
using Fenvonix.DbObject;
using global::ZalneVia;
using global::ZalneVia.DB;
using Xunit;

namespace Fenvonix.Tests.Start
{
    /// <summary>
    /// What the start does through GMod without a window: the per-user config store that the login
    /// windows and MainWindow open (GMod.GetUserConfig), the employee login of LoginWindow
    /// (GMod.LoadLoginUserInfo) and the user log written at login and logout (GMod.WriteUserLog).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class StartTests : IDisposable
    {
        private readonly TestDb m_testDb;
        // the program's globals as the other tests of the collection left them; put back afterwards
        private readonly Database m_db = GVar.Db;
        private readonly LoginUserInfo m_loginUser = GVar.LoginUser;
        private readonly Options m_configDB = GVar.ConfigDB;
        private readonly IConfigManager m_configPC = GVar.ConfigPC;
        private readonly IConfigManager m_configEmail = GVar.ConfigEmail;
        private readonly Authority m_auth = GVar.Auth;

        public StartTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
            GVar.LoginUser = null;
        }

        public void Dispose()
        {
            GVar.Db = m_db;
            GVar.LoginUser = m_loginUser;
            GVar.ConfigDB = m_configDB;
            GVar.ConfigPC = m_configPC;
            GVar.ConfigEmail = m_configEmail;
            GVar.Auth = m_auth;
        }

        private static string Unique(string _name)
        {
            return _name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);   // the store caches per user and menu in the process
        }

        private Options LoadOptions(bool _userLogAddon)
        {
            var db = m_testDb.Db;
            db.ExecuteNonQuery("DELETE FROM options WHERE optname = 'addon_사용자로그기록'");
            if (_userLogAddon)
            {
                db.ExecuteNonQuery("INSERT INTO options (optname, optvalue) VALUES ('addon_사용자로그기록', '214778')");
            }
            var options = new Options(db);
            Assert.True(options.LoadAllOptions());
            return options;
        }

        [Fact]
        public void GetUserConfig_StoresUnderCodeZeroBeforeLogin_AndUnderTheUserAfter()
        {
            var db = m_testDb.Db;
            string menu = Unique("NoticeWindow");

            // LoginFirstWindow: before login the notice skip flag is kept for user code 0
            var beforeLogin = GMod.GetUserConfig(menu, 1);
            Assert.Equal("False", beforeLogin.GetValue("SKIP_7", false.ToString()));
            Assert.True(beforeLogin.SetValue("SKIP_7", true.ToString()));
            Assert.Equal("True", db.ExecuteScalar(string.Format("SELECT config_val FROM user_config WHERE user_code = 0 AND menu_name = '{0}' AND config_key = 'SKIP_7'", menu)));
            Assert.Equal("True", GMod.GetUserConfig(menu, 1).GetValue("SKIP_7", false.ToString()));

            // after login (MainWindow) the same menu name is the logged-in user's own
            GVar.LoginUser = new LoginUserInfo { UserCode = new Random().Next(100000, 900000) };
            var afterLogin = GMod.GetUserConfig(menu, 1);
            Assert.Equal("False", afterLogin.GetValue("SKIP_7", false.ToString()));
            Assert.True(afterLogin.SetValue("메인창_아이콘경로", "logo.png"));
            Assert.Equal("1", db.ExecuteScalar(string.Format("SELECT COUNT(*) FROM user_config WHERE user_code = {0} AND menu_name = '{1}'", GVar.LoginUser.UserCode, menu)));

            // a config type that is neither file nor database gives no store
            Assert.Null(GMod.GetUserConfig(menu, 9));
        }

        [Fact]
        public void LoadLoginUserInfo_LoadsTheEmployee_AndFallsBackToTheOfficesFirstStorehouse()
        {
            var db = m_testDb.Db;
            GVar.ConfigDB = LoadOptions(false);
            int baseCode = new Random().Next(100000, 900000) * 10;   // codes of this test's own rows in the shared database
            db.ExecuteNonQuery(string.Format("INSERT INTO offices (code, comp_name, hidden) VALUES ({0}, '본점', 0), ({1}, '창고없는지점', 0)", baseCode + 1, baseCode + 2));
            db.ExecuteNonQuery(string.Format("INSERT INTO storehouses (code, name, hidden) VALUES ({0}, '숨긴창고', 1), ({1}, '본창고', 0), ({2}, '둘째창고', 0)", baseCode + 1, baseCode + 2, baseCode + 3));
            db.ExecuteNonQuery(string.Format("INSERT INTO office_x_storehouse (ocode, scode) VALUES ({0}, {1}), ({0}, {3}), ({0}, {2})", baseCode + 1, baseCode + 1, baseCode + 2, baseCode + 3));
            db.ExecuteNonQuery(string.Format("INSERT INTO employees (code, login_id, name, ocode, scode, auth_group_code, hidden) VALUES " +
                "({0}, 'KIM', '김정비', {3}, {5}, 2, 0), ({1}, 'LEE', '이정비', {3}, NULL, 2, 0), ({2}, 'PARK', '박정비', {4}, NULL, 1, 0)",
                baseCode + 1, baseCode + 2, baseCode + 3, baseCode + 1, baseCode + 2, baseCode + 3));

            Assert.True(GMod.LoadLoginUserInfo(baseCode + 1));
            Assert.Equal("KIM", GVar.LoginUser.UserID);
            Assert.Equal("김정비", GVar.LoginUser.UserName);
            Assert.Equal(baseCode + 1, GVar.LoginUser.OfficeCode);
            Assert.Equal("본점", GVar.LoginUser.OfficeName);
            Assert.Equal(baseCode + 3, GVar.LoginUser.StoreHouseCode);
            Assert.False(GVar.LoginUser.IsAdmin);

            // no storehouse of his own: the office's first storehouse that is not hidden
            Assert.True(GMod.LoadLoginUserInfo(baseCode + 2));
            Assert.Equal(baseCode + 2, GVar.LoginUser.StoreHouseCode);
            Assert.Equal("본창고", GVar.LoginUser.StoreHouseName);

            // an office without any storehouse refuses the login
            int shown = System.Windows.MessageBox.Shown.Count;
            Assert.False(GMod.LoadLoginUserInfo(baseCode + 3));
            Assert.Contains(System.Windows.MessageBox.Shown.Skip(shown), m => m.Contains("창고 등록 후 로그인이 가능합니다"));

            // an unknown employee code
            Assert.False(GMod.LoadLoginUserInfo(baseCode + 9));
        }

        [Fact]
        public void WriteUserLog_WritesOnlyWithTheAddon_ForUsersWhoAreNotAdmin()
        {
            var db = m_testDb.Db;
            int user = new Random().Next(100000, 900000);
            string mine = "SELECT COUNT(*) FROM userlog WHERE ecode = " + user;

            // before login nothing is written (App.OnExit may run before any login)
            int before = int.Parse(db.ExecuteScalar("SELECT COUNT(*) FROM userlog"));
            GMod.WriteUserLog("로그아웃");
            Assert.Equal(before.ToString(), db.ExecuteScalar("SELECT COUNT(*) FROM userlog"));

            GVar.LoginUser = new LoginUserInfo { UserCode = user, IsAdmin = false };
            GVar.ConfigDB = LoadOptions(false);
            GMod.WriteUserLog("◈로그인(PC:X)");
            Assert.Equal("0", db.ExecuteScalar(mine));

            GVar.ConfigDB = LoadOptions(true);
            GMod.WriteUserLog("◈로그인(PC:O'Neil)");
            Assert.Equal("1", db.ExecuteScalar(mine));
            Assert.Equal("◈로그인(PC:O'Neil)", db.ExecuteScalar("SELECT remarks FROM userlog WHERE ecode = " + user));
            Assert.Equal("1", db.ExecuteScalar(mine + " AND logdate >= NOW() - INTERVAL 1 MINUTE"));

            GVar.LoginUser.IsAdmin = true;
            GMod.WriteUserLog("로그아웃");
            Assert.Equal("1", db.ExecuteScalar(mine));
        }
    }
}
