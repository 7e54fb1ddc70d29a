using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.RecvPay
{
    /// <summary>
    /// 출금등록 (RecvPayManageUC with BizMode.BUY): RecvPaySaveWindow saves a payment through RecvPayTable.InsertRow_Biz
    /// (payment row, the customer's unpaid balance); the list deletes it with DeleteRow_Biz, which refuses an empty key.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class PaymentDeleteTests
    {
        private readonly Database m_db;

        public PaymentDeleteTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesPaymentThenDeletesIt()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, biztype, cur_recvbl, cur_arrear) VALUES (902, '대성부품', '대성', 1, 0, 80000)");
            var table = new RecvPayTable(m_db);

            // as RecvPaySaveWindow.LoadDataTable for BizMode.BUY: the slip with the customer's unpaid balance
            DataTable dt = m_db.GetDataTable("SELECT m.*, c.cur_arrear - c.cur_recvbl AS cur_arrear FROM payment m INNER JOIN customers c ON m.ccode = c.code WHERE m.nidx = -1");
            DataRow row = table.GetNewRow(dt);
            row["dealdate"] = new DateTime(2026, 3, 17);
            row["ccode"] = 902;
            row["dealtype"] = 0;
            row["amount"] = 30000.0;
            row["total"] = 30000.0;
            row["cur_arrear"] = 50000.0;
            row["input_type"] = 1;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow_Biz(row, false, BizMode.BUY, false));
            string nidx = row["nidx"].ToString();
            Assert.Equal("30000", m_db.ExecuteScalar("SELECT amount FROM payment WHERE nidx = " + nidx));
            Assert.Equal("50000", m_db.ExecuteScalar("SELECT cur_arrear FROM customers WHERE code = 902"));

            // no slip chosen
            Assert.False(table.DeleteRow_Biz("", false, BizMode.BUY, true, 0));
            Assert.Equal("nidx", table.LastInvalidErrField);

            Assert.True(table.DeleteRow_Biz(nidx, false, BizMode.BUY, true, 0));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM payment WHERE nidx = " + nidx));
        }
    }
}
