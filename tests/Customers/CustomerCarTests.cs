/*
 * The tests insert cars through CustomerCarTable after first loading an empty layout with key -1.
 * The first test shows that a car with no number is refused, and that a car saved with one also
 * gets exactly one insurance row. The second test saves a car for customer 921 with no insurance
 * company and reloads it by its code. It then changes the customer, the jacha flag, car_origin and
 * dealdate, and saves it with UpdateRow under the en-US culture. Last, it checks the stored date
 * and origin, the reload by customer 922, and the join to car_category.
 */
using System;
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

            // The first argument picks the key kind: 0 means a car code, as used here, and 1 means
            // a customer code, as used further down. The key -1 is expected to give the columns
            // without any car row.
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
            // A count of "1" means the insert wrote the car's insurance row exactly once.
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM customer_car_insurance WHERE car_code = " + code));
        }

        [Fact]
        public void EditedCarKeepsItsInsuranceUnderAnotherCustomer()
        {
            FenvonixEnv.Login(m_db);
            // Both owners are written directly with biztype 1, so the car can move from 921 to 922
            // without going through CustomersTable.
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, biztype) VALUES (921, '차주일', '차주일', 1), (922, '차주이', '차주이', 1)");
            var table = new CustomerCarTable(m_db);
            Assert.True(table.LoadDataTable(out DataTable dt, 0, -1));
            DataRow row = table.GetNewRow(dt);
            // as CustomerCarSaveWindow starts a new car: the lowest level-2 car category
            row["car_cate_code"] = CarCategoryTable.GetCategoryMinValue();
            row["ccode"] = 921;
            row["number"] = "34나5678";
            // The car has no insurance company, but its jacha flag must still load as false.
            row["inc_code"] = DBNull.Value;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, false));
            int code = (int)row["code"];

            // the save window reads the insurance flags with bool.Parse and moves the car to another customer
            Assert.True(table.LoadDataTable(out DataTable loaded, 0, code));
            DataRow car = loaded.Rows[0];
            // bool.Parse accepts only "True" or "False" in any case, so a column that comes back
            // as 0 or 1 would throw here.
            Assert.False(bool.Parse(car["jacha"].ToString()));
            car["ccode"] = 922;
            car["jacha"] = true;
            // 원산지 changed to 수입
            car["car_origin"] = 1;
            // with the picked 거래일자, on a PC set to en-US
            car["dealdate"] = new DateTime(2026, 12, 17);
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // In en-US a DateTime prints month first as 12/17/2026, so the check below passes only
            // if the stored date does not depend on the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Assert.True(table.UpdateRow(car, false));
            }
            finally
            {
                // The culture is restored in finally so that a failing update does not leave en-US
                // for the tests that run after it in the same collection.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("2026-12-17", m_db.ExecuteScalar("SELECT DATE_FORMAT(dealdate, '%Y-%m-%d') FROM customer_car WHERE code = " + code));
            Assert.Equal("1", m_db.ExecuteScalar("SELECT car_origin FROM customer_car WHERE code = " + code));

            Assert.True(table.LoadDataTable(out DataTable moved, 1, 922));
            // The direct cast needs jacha to come back as a boolean column, not as a number or a
            // string.
            Assert.True((bool)moved.Rows[0]["jacha"]);
            // the car list and finder join its category
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM customer_car a INNER JOIN car_category b ON b.code = a.car_cate_code WHERE a.code = " + code));
        }
    }
}
