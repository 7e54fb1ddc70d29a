using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.SaleBuy
{
    /// <summary>
    /// 입출금 (RecvPayManageUC, sale side): RecvPaySaveWindow saves a receipt through RecvPayTable.IsValidInput and
    /// InsertRow_Biz, which writes the receive row and moves the customer's balance.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class RecvPaySaveTests
    {
        private readonly Database m_db;

        public RecvPaySaveTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesReceiptAndCustomerBalance()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, cur_recvbl, cur_arrear) VALUES (901, '한빛카센터', '한빛', 0, 0)");
            var table = new RecvPayTable(m_db);

            // as RecvPaySaveWindow.LoadDataTable: the slip with the customer's balance, which the window sets before saving
            DataTable dt = m_db.GetDataTable("SELECT m.*, c.cur_recvbl - c.cur_arrear AS cur_recvbl FROM receive m INNER JOIN customers c ON m.ccode = c.code WHERE m.nidx = -1");
            DataRow row = table.GetNewRow(dt);
            row["dealdate"] = new DateTime(2026, 3, 17);
            row["ocode"] = 1;
            row["amount"] = 50000.0;
            row["total"] = 50000.0;
            row["cur_recvbl"] = -50000.0;
            row["input_type"] = 1;
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // the receipt needs its customer
            row["ccode"] = DBNull.Value;
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("ccode", table.LastInvalidErrField);

            row["ccode"] = 901;
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow_Biz(row, true, BizMode.SALE, false));

            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM receive WHERE ccode = 901 AND amount = 50000"));
            Assert.Equal("-50000", m_db.ExecuteScalar("SELECT cur_recvbl FROM customers WHERE code = 901"));

            // an edit that changes 거래구분 saves the slip again and UpdateDeatype writes back the POS columns the window's sale query holds
            DataRow saved = m_db.GetDataTable("SELECT m.nidx, m.cancel_flag, m.bf_recvbl_back, m.pos_close_key, m.dealnum_recv FROM receive m WHERE m.nidx = " + row["nidx"]).Rows[0];
            saved["dealnum_recv"] = "2603170001";
            table.UpdateDeatype(saved, BizMode.SALE);
            Assert.Equal("2603170001", m_db.ExecuteScalar("SELECT dealnum_recv FROM receive WHERE nidx = " + row["nidx"]));
        }

        [Fact]
        public void PaymentDealTypeEditWritesBackToPayment()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, cur_recvbl, cur_arrear) VALUES (913, '동진상사', '동진', 0, 0)");
            m_db.ExecuteNonQuery("INSERT INTO payment (dealdate, ocode, ccode, amount, total) VALUES ('2026-03-18', 1, 913, 30000, 30000)");
            string nidx = m_db.GetLastInsertID().ToString();
            var table = new RecvPayTable(m_db);

            // the buy side (출금) of the same edit: UpdateDeatype writes the slip number back to the payment row
            DataRow saved = m_db.GetDataTable("SELECT m.nidx, m.dealnum_recv FROM payment m WHERE m.nidx = " + nidx).Rows[0];
            saved["dealnum_recv"] = "2603180001";
            table.UpdateDeatype(saved, BizMode.BUY);
            Assert.Equal("2603180001", m_db.ExecuteScalar("SELECT dealnum_recv FROM payment WHERE nidx = " + nidx));
        }
    }
}
