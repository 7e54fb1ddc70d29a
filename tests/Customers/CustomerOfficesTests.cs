/*
 * Checks that a customer office is refused until it has a trade name, and that once saved it
 * appears exactly once in the office combo list built from CustomerOfficesTable's combo data.
 */
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Customers
{
    /// <summary>
    /// 고객사업장 (CustomerOfficesManageUC): CustomerOfficesSaveWindow saves through CustomerOfficesTable;
    /// the office combo lists the saved office.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class CustomerOfficesTests
    {
        private readonly Database m_db;

        public CustomerOfficesTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesCustomerOfficeAndListsIt()
        {
            FenvonixEnv.Login(m_db);
            var table = new CustomerOfficesTable(m_db);

            // Code -1 gives the column layout with no rows, so the new row starts empty apart from
            // the audit users set below.
            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "customer_offices");
            DataRow row = table.GetNewRow(dt);
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 상호명 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            // The failing column is comp_name, because it is the only required field left empty.
            Assert.Equal("comp_name", table.LastInvalidErrField);

            row["comp_name"] = "서부물류센터";
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            DataTable offices = FenvonixEnv.ComboItems(m_db, CustomerOfficesTable.GetFillComboBoxData());
            // Assert.Single needs exactly one listed name ending in 서부물류센터, so a second such
            // office in the database would fail the test.
            Assert.Single(offices.Select("comp_name LIKE '%서부물류센터'"));
        }
    }
}
