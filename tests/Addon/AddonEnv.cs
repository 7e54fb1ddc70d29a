// Compiled once 001_Fenvonix builds: tests/Fenvonix.Tests.csproj then references ../001_Fenvonix/Fenvonix.csproj and defines FENVONIX_CORE.
#if FENVONIX_CORE
using Fenvonix.DbObject;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// GVar as after a login on the test database: administrator 1 in office 1 with storehouse 1 (001_Fenvonix/sql/02_data.sql).
    /// GVar is static, so these tests run in the one TestDb collection.
    /// </summary>
    internal static class AddonEnv
    {
        public static void Login(Database _db)
        {
            GVar.Db = _db;
            GVar.LoginUser = new LoginUserInfo { UserCode = 1, UserName = "관리자", OfficeCode = 1, StoreHouseCode = 1, IsAdmin = true };
            GVar.ConfigDB = new Options(_db);
            GVar.ConfigDB.LoadAllOptions();
        }
    }
}
#endif
