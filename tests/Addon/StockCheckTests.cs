using System;
using System.Data;
using System.Linq;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 재고실사 (StockCheckManageUC.SaveStockCheck): the counted quantity of a part is stored once per day, office and
    /// storehouse — inserted when the day's row is not there, updated through its nidx when it is.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class StockCheckTests
    {
        private readonly Database m_db;

        public StockCheckTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesCountedQtyOncePerDay_UpdateRefusesBadKey()
        {
            FenvonixEnv.Login(m_db);
            var table = new StockCheckTable(m_db);
            // the screen's grid row: counted quantity and remark
            var grid = new DataTable();
            grid.Columns.Add("act_qty", typeof(double));
            grid.Columns.Add("remarks", typeof(string));
            DataRow row = grid.Rows.Add(7.0, "실사 1차");

            // the lookup the screen makes before it saves
            string find = "SELECT nidx FROM stock_check WHERE pcode = 501 AND ocode = 1 AND scode = 1 AND dealdate = '2026-12-01'";
            Assert.True(string.IsNullOrEmpty(m_db.ExecuteScalar(find)));
            Assert.True(table.DBInsert(row, "501", "1", "1", 1, "2026-12-01"));

            string nidx = m_db.ExecuteScalar(find);
            Assert.False(string.IsNullOrEmpty(nidx));
            row["act_qty"] = 9.0;
            row["remarks"] = "실사 2차";
            Assert.True(table.DBUpdate(row, nidx, 1, "2026-12-01"));

            DataTable saved = m_db.GetDataTable("SELECT qty, remarks FROM stock_check WHERE pcode = 501");
            DataRow one = Assert.Single(saved.Rows.Cast<DataRow>());
            Assert.Equal(9.0, Convert.ToDouble(one["qty"]));
            Assert.Equal("실사 2차", one["remarks"]);

            // a key that is not a number is refused before any SQL
            Assert.False(table.DBUpdate(row, "", 1, "2026-12-01"));
        }
    }
}
