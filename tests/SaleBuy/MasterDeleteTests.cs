/*
 * Builds a customer, its car and a maintenance preset, names all three on a sale slip with one
 * line, and checks that each delete is refused while the slip exists. It then removes the line,
 * writes its delete log and removes the slip. The masters are deleted in a set order: the car
 * before the customer, because a customer that still has a car is refused, then the customer and
 * the preset. After each delete the test checks the dependent rows and the log rows.
 */
using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.SaleBuy
{
    /// <summary>
    /// Deletes of masters in use (CustomersManageUC, CustomerCarManageUC, FixPresetManageUC: DeleteRow after IsValidDelete):
    /// refused while a maintenance slip names them, then, once the slip line (SaleDetTable.DeleteRow and the screen's
    /// WriteDeletedLog) and slip are gone, deleted with their own rows (insurance, opening balance) and the delete log.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class MasterDeleteTests
    {
        private readonly Database m_db;

        public MasterDeleteTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        /// <summary>
        /// Takes a table name plus an optional WHERE clause and returns the row count as text.
        /// </summary>
        private string Count(string _from) => m_db.ExecuteScalar("SELECT COUNT(*) FROM " + _from);

        [Fact]
        public void MastersUsedBySlipAreDeletedAfterIt()
        {
            FenvonixEnv.Login(m_db);
            var cust = new CustomersTable(m_db, BizMode.SALE);
            // Loading with "-1" gives an empty table with the customer columns to build a new row
            // from.
            Assert.True(cust.LoadDataTable(out DataTable cdt, "-1"));
            DataRow c = cust.GetNewRow(cdt);
            c["biztype"] = 1;
            // The chained assignment gives the name and the alias the same value.
            c["comp_name"] = c["comp_alias"] = "삭제고객";
            c["charge_code"] = 0;
            c["data_creator"] = c["data_updater"] = 1;
            Assert.True(cust.InsertRow(c, true));
            // The new customer code is read from the row after InsertRow has filled it.
            string ccode = c["code"].ToString();

            // the first car saved on a new database: code 1 is the program's own car, which is never deleted
            var car = new CustomerCarTable(m_db);
            Assert.True(car.LoadDataTable(out DataTable cardt, 0, -1));
            DataRow r = car.GetNewRow(cardt);
            r["ccode"] = c["code"];
            r["name"] = "쏘나타";
            r["number"] = "99가9999";
            r["data_creator"] = r["data_updater"] = 1;
            Assert.True(car.InsertRow(r, true));
            string carcode = r["code"].ToString();

            var fix = new FixPresetTable(m_db);
            Assert.True(fix.LoadDataTable(out DataTable fdt));
            DataRow f = fix.GetNewRow(fdt);
            f["fix_cate_code"] = 1;
            f["tax_type"] = "1";
            f["name"] = "삭제정비";
            f["price"] = 30000;
            f["data_creator"] = f["data_updater"] = 1;
            Assert.True(fix.InsertRow(f, true));
            string fcode = f["code"].ToString();

            var dbMst = new SaleMstTable(m_db, BizMode.SALE);
            var dbDet = new SaleDetTable(m_db, BizMode.SALE);
            DataRow mst = dbMst.GetNewRow(m_db.GetDataTable("SELECT * FROM sale_m WHERE midx = -1"));
            mst["dealdate"] = new DateTime(2026, 3, 20);
            mst["ccode"] = c["code"];
            mst["car_code"] = r["code"];
            // The chain sets the office, input type, creator and updater all to 1.
            mst["ocode"] = mst["input_type"] = mst["data_creator"] = mst["data_updater"] = 1;
            Assert.True(dbMst.InsertRow(mst, true));
            string midx = mst["midx"].ToString();
            DataRow det = dbDet.GetNewRow(m_db.GetDataTable("SELECT * FROM sale_d WHERE midx = -1"), -1);
            det["midx"] = mst["midx"];
            det["fcode"] = f["code"];
            det["fname"] = "삭제정비";
            det["tax_type"] = det["input_type"] = det["charge_code"] = det["data_creator"] = det["data_updater"] = 1;
            det["price"] = det["tot_amt"] = 30000.0;
            // The line prices the preset at 30000 on the slip that names this customer and car.
            Assert.True(dbDet.InsertRow(det, mst, true, false));

            // All three deletes fail while the slip refers to the customer, the car and the
            // preset.
            Assert.False(cust.DeleteRow(ccode));
            Assert.False(car.DeleteRow(carcode));
            Assert.False(fix.DeleteRow(fcode));

            // The slip and line are read before deleting so that the delete log can be written
            // from the old values.
            DataRow logMst = m_db.GetDataRow("SELECT * FROM sale_m WHERE midx = " + midx);
            DataRow logDet = m_db.GetDataRow("SELECT * FROM sale_d WHERE midx = " + midx);
            Assert.True(dbDet.DeleteRow(midx, det["seq"].ToString()));
            Assert.True(dbDet.WriteDeletedLog(logMst, logDet, false, DataInputPath.BASIC));
            // After the line is deleted, the customer's receivable reads 0.
            Assert.Equal("0", m_db.ExecuteScalar("SELECT cur_recvbl FROM customers WHERE code = " + ccode));
            Assert.True(dbMst.DeleteRow(midx));

            // the customer still has its car
            Assert.False(cust.DeleteRow(ccode));
            // Deleting the car also clears its insurance rows, as the next check shows.
            Assert.True(car.DeleteRow(carcode));
            Assert.Equal("0", Count("customer_car_insurance WHERE car_code = " + carcode));
            // The customer delete removes its opening balance rows and leaves one log row with
            // part 1.
            Assert.True(cust.DeleteRow(ccode));
            Assert.Equal("0", Count("customer_begin_balance WHERE ccode = " + ccode));
            Assert.Equal("1", Count("customers_log WHERE part = 1 AND ccode = " + ccode));
            // The preset delete removes its fix_preset_d rows, and the slip leaves one sale_log
            // row with part 2.
            Assert.True(fix.DeleteRow(fcode));
            Assert.Equal("0", Count("fix_preset_d WHERE fcode = " + fcode));
            Assert.Equal("1", Count("sale_log WHERE part = 2 AND midx = " + midx));
        }
    }
}
