using System;
using System.Data;
using System.Linq;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 권한설정 (AuthoritySetManageUC): its user groups are kept by AuthorityUserGroupManageWindow and
    /// AuthorityUserGroupSaveWindow through AuthorityUserGroupTable; the group combo lists them. The rights set
    /// for a group on the seeded items are what GVar.Auth reads at that group's login (GMod.LoadLoginUserInfo).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class AuthorityTests : IDisposable
    {
        private readonly Database m_db;
        // the login below sets the program's globals; put back afterwards
        private readonly Authority m_auth = GVar.Auth;
        private readonly LoginUserInfo m_loginUser = GVar.LoginUser;
        private readonly global::ZalneVia.IConfigManager m_configPC = GVar.ConfigPC;
        private readonly global::ZalneVia.IConfigManager m_configEmail = GVar.ConfigEmail;

        public AuthorityTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        public void Dispose()
        {
            GVar.Auth = m_auth;
            GVar.LoginUser = m_loginUser;
            GVar.ConfigPC = m_configPC;
            GVar.ConfigEmail = m_configEmail;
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

        [Fact]
        public void RightSetForANewGroup_IsWhatItsLoginReads()
        {
            FenvonixEnv.Login(m_db);
            var table = new AuthorityUserGroupTable(m_db);
            DataRow row = table.GetNewRow(FenvonixEnv.NewRecordTable(m_db, "authority_user_group"));
            row["name"] = "경비담당";
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, true));
            string group = m_db.ExecuteScalar("SELECT code FROM authority_user_group WHERE name = '경비담당'");

            // 권한설정 lists the seeded item 경비입력 with its input column; a click there writes the group's row
            // (UpdateAuthSetTable: INSERT with the one column)
            Assert.True(m_db.IsExistRow("authority_item", "code = 'CashBookSaveUC' AND auth_cate_code = 70 AND input_auth_able = 1"));
            m_db.ExecuteNonQuery("INSERT INTO authority_set (auth_group_code, auth_item_code, input_auth_allow, data_created, data_creator, data_updater)"
                + " VALUES (" + group + ", 'CashBookSaveUC', True, NOW(), 1, 1)");
            int employee = new Random().Next(100000, 900000) * 10;
            m_db.ExecuteNonQuery(string.Format("INSERT INTO employees (code, login_id, name, ocode, scode, auth_group_code) VALUES ({0}, 'CASH{0}', '경비직원', 1, 1, {1})", employee, group));

            Assert.True(GMod.LoadLoginUserInfo(employee));
            Assert.True(GVar.Auth.GetValue("CashBookSaveUC", AuthorityType.INPUT));
            Assert.False(GVar.Auth.GetValue("CashBookSaveUC", AuthorityType.EDIT));
            // the refusal names the item as 권한설정 shows it
            int shown = System.Windows.MessageBox.Shown.Count;
            Assert.False(GVar.Auth.CheckAuth("CashBookSaveUC", AuthorityType.EDIT));
            Assert.Contains(System.Windows.MessageBox.Shown.Skip(shown), m => m.StartsWith("[경비입력] 수정 권한이 없습니다"));

            m_db.ExecuteNonQuery("DELETE FROM employees WHERE code = " + employee);
            m_db.ExecuteNonQuery("DELETE FROM authority_set WHERE auth_group_code = " + group);
            m_db.ExecuteNonQuery("DELETE FROM authority_user_group WHERE code = " + group);
        }

        [Fact]
        public void GroupThatCannotBeDeletedKeepsItsRights()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO authority_user_group (code, name) VALUES (731, '출고담당')");
            m_db.ExecuteNonQuery("INSERT INTO authority_set (auth_group_code, auth_item_code, input_auth_allow) VALUES (731, 'CashBookSaveUC', True)");

            // AuthorityUserGroupManageWindow's delete while another user holds the group row
            using (FenvonixEnv.HoldRows(m_db, "SELECT * FROM authority_user_group WHERE code = 731 FOR UPDATE"))
            {
                Assert.False(new AuthorityUserGroupTable(m_db).DeleteRow("731"));
            }
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM authority_set WHERE auth_group_code = 731"));

            // once the row is free, the group goes with its rights
            Assert.True(new AuthorityUserGroupTable(m_db).DeleteRow("731"));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM authority_set WHERE auth_group_code = 731"));
        }
    }
}
