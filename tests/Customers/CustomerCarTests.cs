using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Customers
{
    /// <summary>
    /// 고객차량 (CustomerCarManageUC): CustomerCarSaveWindow loads through CustomerCarTable.LoadDataTable and saves
    /// the car with its insurance row through CustomerCarTable.InsertRow.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class CustomerCarTests
    {
        private readonly Database m_db;

        public CustomerCarTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesCarWithInsuranceRow()
        {
            FenvonixEnv.Login(m_db);
            var table = new CustomerCarTable(m_db);

            Assert.True(table.LoadDataTable(out DataTable dt, 0, -1));
            DataRow row = table.GetNewRow(dt);
            row["ccode"] = 1;
            row["name"] = "쏘나타";
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 차량번호 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("number", table.LastInvalidErrField);

            row["number"] = "12가3456";
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            string code = row["code"].ToString();
            Assert.Equal("12가3456", m_db.ExecuteScalar("SELECT number FROM customer_car WHERE code = " + code));
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM customer_car_insurance WHERE car_code = " + code));
        }
    }
}
