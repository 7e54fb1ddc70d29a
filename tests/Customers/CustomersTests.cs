using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Customers
{
    /// <summary>
    /// 매입처관리 / 고객관리 (CustomersManageUC, BizMode by the menu Tag): CustomersSaveWindow saves through
    /// CustomersTable of that BizMode; the list keeps the two apart by biztype (0 purchase, 1 sale).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class CustomersTests
    {
        private readonly Database m_db;

        public CustomersTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Theory]
        [InlineData(BizMode.BUY, "대한부품상사")]
        [InlineData(BizMode.SALE, "홍길동고객")]
        public void SavesCustomerOfMenuBizMode(BizMode _bizMode, string _name)
        {
            FenvonixEnv.Login(m_db);
            var table = new CustomersTable(m_db, _bizMode);

            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "customers");
            DataRow row = table.GetNewRow(dt);
            row["biztype"] = (int)_bizMode;
            row["comp_name"] = _name;
            row["charge_code"] = 0;   // no 담당: CustomersSaveWindow stores "0"
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 상호약칭 / 별칭 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("comp_alias", table.LastInvalidErrField);

            row["comp_alias"] = _name;
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            // the new code and its 6-digit customer code come back in the row
            string code = row["code"].ToString();
            Assert.Equal(6, row["code1"].ToString().Length);
            Assert.Equal(_name, m_db.ExecuteScalar(string.Format(
                "SELECT comp_name FROM customers WHERE code = {0} AND biztype = {1}", code, (int)_bizMode)));

            // and it opens again for editing (the load joins employees on charge_code)
            Assert.True(table.LoadDataTable(out DataTable loaded, code));
            Assert.Single(loaded.Rows);
        }

        [Fact]
        public void CopiesCustomerAndKeepsLoginPasswordHash()
        {
            FenvonixEnv.Login(m_db);
            var table = new CustomersTable(m_db, BizMode.SALE);
            Assert.True(table.LoadDataTable(out DataTable dt, "-1"));
            DataRow row = table.GetNewRow(dt);
            row["biztype"] = 1;
            row["comp_name"] = row["comp_alias"] = "복사원본고객";
            row["cus_id"] = "copyuser";
            row["cus_passwd"] = "pass1234!";
            row["data_creator"] = row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, true));
            string code = row["code"].ToString();
            // the reservation login sync sends the stored SHA-256 hash
            Assert.Equal(64, CustomersTable.GetCustomerIdPw(code, m_db).Rows[0]["cus_passwd"].ToString().Length);

            // 복사 (CustomersManageUC.btnCopy_Click): the loaded row with its login columns reset, saved as new
            Assert.True(table.LoadDataTable(out DataTable copy, code));
            DataRow c = copy.Rows[0];
            c["code"] = c["code1"] = DBNull.Value;
            c["usesmartphone"] = 0;
            c["login_id"] = string.Empty;
            c["login_passwd"] = DBNull.Value;
            c["usequickorder"] = 0;
            c["quickorder_id"] = string.Empty;
            c["quickorder_passwd"] = DBNull.Value;
            Assert.True(table.InsertRow(c, true));
            Assert.Equal("2", m_db.ExecuteScalar("SELECT COUNT(*) FROM customers WHERE comp_name = '복사원본고객'"));
        }

        [Fact]
        public void MultiEditSavesSettlementDayAndUserField()
        {
            FenvonixEnv.Login(m_db);
            var table = new CustomersTable(m_db, BizMode.SALE);
            Assert.True(table.LoadDataTable(out DataTable dt, "-1"));
            DataRow row = table.GetNewRow(dt);
            row["biztype"] = 1;
            row["comp_name"] = row["comp_alias"] = "일괄수정고객";
            row["charge_code"] = 0;
            row["data_creator"] = row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, true));
            string code = row["code"].ToString();
            m_db.ExecuteNonQuery("UPDATE customers SET limit_amt = 500000 WHERE code = " + code);

            // CustomersMultiSaveWindow.UpdateUnit: reload, AssignData of the ticked 결제일 (a NumericBox decimal)
            // and 사용자필드1, then DbUpdate
            Assert.True(table.LoadDataTable(out DataTable multi, code));
            DataRow m = multi.Rows[0];
            TableBase.ChangedAssign(m, "settlement_day", 25m);
            TableBase.ChangedAssign(m, "user_define1", "월말정산");
            TableBase.ChangedAssign(m, "data_updater", 1);
            Assert.True(table.UpdateRow(m, true));

            DataRow back = m_db.GetDataRow("SELECT settlement_day, user_define1, limit_amt FROM customers WHERE code = " + code);
            Assert.Equal(25, Convert.ToInt32(back["settlement_day"]));
            Assert.Equal("월말정산", back["user_define1"]);
            // an unticked column keeps its stored value
            Assert.Equal(500000d, Convert.ToDouble(back["limit_amt"]));

            // a delete that fails on the customer row keeps its contacts
            m_db.ExecuteNonQuery("INSERT INTO customer_contact (seq, ccode, name) VALUES (1, " + code + ", '김담당')");
            using (FenvonixEnv.HoldRows(m_db, "SELECT * FROM customers WHERE code = " + code + " FOR UPDATE"))
            {
                Assert.False(table.DeleteRow(code));
            }
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM customer_contact WHERE ccode = " + code));
            Assert.True(table.DeleteRow(code));
        }
    }
}
