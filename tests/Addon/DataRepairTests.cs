using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 데이터 검사/복구 (DataRepairWindow.btnStartRepair_Click): with no opening month it works from the beginning,
    /// a found difference is put on the customer's current balance by CustomersTable.UpdateCurrentBalance, and the
    /// date of a full repair is kept in the options.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class DataRepairTests
    {
        private readonly Database m_db;

        public DataRepairTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        private DataRow Balance(int _ccode)
        {
            return m_db.GetDataRow("SELECT cur_recvbl, cur_arrear FROM customers WHERE code = " + _ccode);
        }

        [Fact]
        public void DifferenceGoesOnTheBalance_NoCustomerOrBothSidesChangeNothing()
        {
            m_db.ExecuteNonQuery("DELETE FROM options");
            FenvonixEnv.Login(m_db);
            Assert.Equal("0000-00", Options.GetLastBeginMonth(m_db, DateTime.MinValue));

            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, cur_recvbl, cur_arrear) VALUES (931, '한빛카센터', 1000, 500)");
            CustomersTable.UpdateCurrentBalance(m_db, 931, -90, BizMode.SALE);
            CustomersTable.UpdateCurrentBalance(m_db, 931, 25.5, BizMode.BUY);
            Assert.Equal(910.0, Convert.ToDouble(Balance(931)["cur_recvbl"]));
            Assert.Equal(525.5, Convert.ToDouble(Balance(931)["cur_arrear"]));

            // no customer, or neither side: nothing is written
            CustomersTable.UpdateCurrentBalance(m_db, 0, 100, BizMode.SALE);
            CustomersTable.UpdateCurrentBalance(m_db, 931, 100, BizMode.BOTH);
            Assert.Equal(910.0, Convert.ToDouble(Balance(931)["cur_recvbl"]));
            Assert.Equal(525.5, Convert.ToDouble(Balance(931)["cur_arrear"]));

            GVar.ConfigDB.SetValue("LastRepairAllDate", "2026-12-14");
            var reread = new Options(m_db);
            Assert.True(reread.LoadAllOptions());
            Assert.Equal("2026-12-14", reread.GetValue("LastRepairAllDate", ""));
        }
    }
}
