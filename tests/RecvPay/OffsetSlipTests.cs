/*
 * Exercises the offset slip save path against the shared test database. The test logs in, adds
 * customer 951, loads an empty slip with the same query the window uses, fills a new row,
 * validates it and inserts it with InsertRow_OffSet. It then reloads the saved receive row and
 * updates its amount with UpdateRow_OffSet. The checks read payment and receive directly to
 * confirm that both sides were written. The TestDb collection gives every class in it the same
 * database fixture and runs them one at a time.
 */
using System;
using System.Data;
using System.Linq;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.RecvPay
{
    /// <summary>
    /// 상계전표 (RecvPaySlipSaveWindow, from 입출금 and 매입정비상계): the window loads the slip with its own query and
    /// saves it through RecvPayTable.InsertRow_OffSet / UpdateRow_OffSet, which write gcode and the receive row's car_code.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class OffsetSlipTests
    {
        /// <summary>
        /// The database connection comes from the TestDb fixture injected through the constructor.
        /// </summary>
        private readonly Database m_db;

        public OffsetSlipTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        // as RecvPaySlipSaveWindow.LoadDataTable
        private DataTable Load(string _nidx)
        {
            // The nidx text is joined straight into the SQL. With -1 no rows match, but the table
            // keeps every column the window uses, including computed ones such as oldtot, oldpoint
            // and cur_baln.
            return m_db.GetDataTable(" select  m.nidx, m.dealdate,  m.ocode, m.ccode, c.comp_alias, c.comp_name,  m.amount, m.total, m.dc, m.dealtype,  m.fee, m.subcode, m.submemo,  m.expiredate, m.charge_code,  e3.name as charge_name, m.remarks,  m.dealidx, m.input_type,  m.card_code, cc.name as card_name,  m.bankbook_code, bb.name as bank_name,  m.`savepoint`,  m.usepoint,  m.amount + m.dc + m.usepoint as oldtot,  m.usepoint - m.`savepoint` as oldpoint,   m.accountbook_code,  m.changemoney, m.gcode, m.car_code,  m.data_creator, e2.name as data_creator_name,  m.data_updater, e1.name as data_updater_name,  m.data_updated, m.data_created, c.cur_arrear AS cur_arrear, c.cur_recvbl AS cur_recvbl, c.cur_recvbl - c.cur_arrear as cur_baln, m.userstype from receive m "
                + " inner join customers c on m.ccode = c.code  left join employees e1 on m.data_updater = e1.code  left join employees e2 on m.data_creator = e2.code  left join employees e3 on m.charge_code = e3.code "
                + " LEFT JOIN credit_card cc on m.card_code = cc.nidx  LEFT JOIN bankbook bb on m.bankbook_code = bb.nidx  where m.nidx = " + _nidx);
        }

        [Fact]
        public void SavesNewOffsetSlipAndEditsIt()
        {
            // The login comes first so that the table classes below find an active session.
            FenvonixEnv.Login(m_db);
            // Customer 951 starts with 30000 receivable and 20000 unpaid.
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, biztype, cur_recvbl, cur_arrear) VALUES (951, '상계카센터', '상계', 2, 30000, 20000)");
            var table = new RecvPayTable(m_db);

            // The empty result supplies only the column shape for GetNewRow.
            DataTable dt = Load("-1");
            DataRow row = table.GetNewRow(dt);
            row["dealdate"] = DateTime.Today;
            row["dealtype"] = (int)TaxTypeAddRow.상계;
            row["submemo"] = "매입정비상계";
            row["input_type"] = DataInputPath.BASIC;
            row["charge_code"] = 0;
            row["gcode"] = 0;
            row["ccode"] = 951;
            row["amount"] = 10000.0;
            row["total"] = 10000.0;
            row["dc"] = 0; row["savepoint"] = 0; row["usepoint"] = 0;
            // The joined balance columns are set by hand because a new row has no customer values
            // from the join.
            row["cur_recvbl"] = 20000.0;
            row["cur_arrear"] = 10000.0;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            // The offset insert writes a payment row as well as the receive row; the next line
            // counts that payment.
            Assert.True(table.InsertRow_OffSet(row, true));

            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM payment WHERE ccode = 951 AND amount = 10000"));
            // The receive row's key is read back so the slip can be reloaded exactly as the window
            // would.
            string nidx = m_db.ExecuteScalar("SELECT nidx FROM receive WHERE ccode = 951");

            // Assert.Single fails unless the reload returns exactly one row, and then returns it
            // for editing.
            DataRow saved = Assert.Single(Load(nidx).Rows.Cast<DataRow>());
            saved["amount"] = 12000.0;
            saved["total"] = 12000.0;
            Assert.True(table.UpdateRow_OffSet(saved, nidx, true, BizMode.SALE));
            // ExecuteScalar returns text, so the stored amount is compared as "12000".
            Assert.Equal("12000", m_db.ExecuteScalar("SELECT amount FROM receive WHERE nidx = " + nidx));
        }
    }
}
