using System;
using System.Data;
using System.Linq;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// BaseClasses.ModProdCalc: the first-in first-out stock cost that the sale screens and the stock reports use.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class StockCostTests
    {
        private readonly TestDb m_testDb;

        public StockCostTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        [Fact]
        public void FiFo_IssuesConsumeTheOldestLayersFirst_DiscardsAndOtherOfficesAside()
        {
            var db = m_testDb.Db;
            db.ExecuteNonQuery("DELETE FROM options");
            GVar.ConfigDB = new Options(db);
            Assert.True(GVar.ConfigDB.LoadAllOptions());

            const int pcode = 310;
            db.ExecuteNonQuery("INSERT INTO offices (code, comp_name) VALUES (31, '본사'), (32, '지점')");
            db.ExecuteNonQuery("INSERT INTO storehouses (code, name) VALUES (31, '본창고')");
            db.ExecuteNonQuery($"INSERT INTO product_m (code, name, set_yn) VALUES ({pcode}, '오일필터', 0)");
            db.ExecuteNonQuery($"INSERT INTO product_d (pcode, ocode, buyprice) VALUES ({pcode}, 31, 900), ({pcode}, 32, 900)");

            // purchases: 5 at 1000 and 5 at 1200 (VAT is left out of the cost); 5 at 1500 after the base date are no layer
            db.ExecuteNonQuery("INSERT INTO buy_m (midx, dealdate, ocode) VALUES (3101, '2024-01-05', 31), (3102, '2024-01-10', 31), (3103, '2024-01-03', 32), (3104, '2024-01-25', 31)");
            db.ExecuteNonQuery($"INSERT INTO buy_d (midx, seq, pcode, scode, qty, tot_amt, vat) VALUES (3101, 1, {pcode}, 31, 5, 5500, 500), (3102, 1, {pcode}, 31, 5, 6600, 600), (3103, 1, {pcode}, 31, 50, 5500, 500), (3104, 1, {pcode}, 31, 5, 8250, 750)");
            // a stock correction of +1 without a price takes the office's purchase price
            db.ExecuteNonQuery($"INSERT INTO stock_edit (nidx, dealdate, ocode, scode, pcode, qty, price) VALUES (3101, '2024-01-12', 31, 31, {pcode}, 1, 0)");
            // a sale of 7, and a discarded line (slip type 11) that does not leave stock
            db.ExecuteNonQuery("INSERT INTO sale_m (midx, dealdate, ocode) VALUES (3101, '2024-01-15', 31), (3102, '2024-01-16', 31)");
            db.ExecuteNonQuery($"INSERT INTO sale_d (midx, seq, pcode, scode, qty, slip_type) VALUES (3101, 1, {pcode}, 31, 7, 0), (3102, 1, {pcode}, 31, 2, {(int)SaleType.Discard})");

            DataTable result = ModProdCalc.GetProdCalc_FiFo(new DateTime(2024, 1, 20), 31, pcode.ToString());

            var layers = result.Select("qty <> 0").OrderBy(r => (double)r["price"])
                .Select(r => Tuple.Create((double)r["price"], (double)r["qty"])).ToList();
            Assert.Equal(new[] { Tuple.Create(900.0, 1.0), Tuple.Create(1200.0, 3.0) }, layers);

            // more issued than bought: the rest shows as negative stock at no cost
            db.ExecuteNonQuery("INSERT INTO sale_m (midx, dealdate, ocode) VALUES (3103, '2024-01-17', 31)");
            db.ExecuteNonQuery($"INSERT INTO sale_d (midx, seq, pcode, scode, qty, slip_type) VALUES (3103, 1, {pcode}, 31, 6, 0)");
            result = ModProdCalc.GetProdCalc_FiFo(new DateTime(2024, 1, 20), 31, pcode.ToString());
            Assert.Equal(-2.0, result.Select("qty <> 0").Sum(r => (double)r["qty"]));
        }
    }
}
