using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 권한설정 (AuthoritySetManageUC): its user groups are kept by AuthorityUserGroupManageWindow and
    /// AuthorityUserGroupSaveWindow through AuthorityUserGroupTable; the group combo lists them.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class AuthorityTests
    {
        private readonly Database m_db;

        public AuthorityTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesUserGroupAndRefusesDuplicateName()
        {
            FenvonixEnv.Login(m_db);
            var table = new AuthorityUserGroupTable(m_db);

            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "authority_user_group");
            DataRow row = table.GetNewRow(dt);
            row["name"] = "정비팀장";
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            DataTable groups = FenvonixEnv.ComboItems(m_db, AuthorityUserGroupTable.GetFillComboBoxData());
            DataRow listed = Assert.Single(groups.Select("name LIKE '%정비팀장'"));
            Assert.Equal("정비팀장", AuthorityUserGroupTable.GetName(listed["code"].ToString(), m_db));

            // the group name must be unique
            DataTable dt2 = FenvonixEnv.NewRecordTable(m_db, "authority_user_group");
            DataRow twin = table.GetNewRow(dt2);
            twin["name"] = "정비팀장";
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, twin));
            Assert.Equal(TableBase.InvalidErrorType.DUPLICATED, table.LastInvalidErrCode);
        }
    }
}
