using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 경비관리 (CashBookSaveUC with CashBookAccountsSaveWindow): an account is saved, cash entries on it are saved
    /// and edited through CashBookTable. (CashBookTable.GetBeginningBalance names the ComboBoxEdit stand-in, a WPF
    /// type, so the balance is read here with the sum it makes.)
    /// </summary>
    [Collection(TestDb.Collection)]
    public class CashBookTests
    {
        private readonly Database m_db;

        public CashBookTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        private static DataRow NewAccount(CashBookAccountsTable _table, DataTable _dt, string _name)
        {
            DataRow row = _table.GetNewRow(_dt);
            row["name"] = _name;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            return row;
        }

        private static DataRow NewEntry(CashBookTable _table, DataTable _dt, int _acntcode, DateTime _date, object _income, object _outlay)
        {
            DataRow row = _table.GetNewRow(_dt);
            row["ocode"] = 1;
            row["sdate"] = _date;
            row["ctype"] = 0;   // 현금
            row["acntcode"] = _acntcode;
            row["detail"] = "사무용품";
            row["income"] = _income;
            row["outlay"] = _outlay;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            return row;
        }

        private double Balance(int _acntcode)
        {
            return Convert.ToDouble(m_db.ExecuteScalarObject("SELECT IFNULL(SUM(income), 0) - IFNULL(SUM(outlay), 0) FROM cashbook WHERE sdate < '2026-12-01' AND ctype = 0 AND ocode = 1 AND acntcode = " + _acntcode));
        }

        [Fact]
        public void EntriesOnAnAccount_MakeTheBalance_TwinNameUnchangedEditAndUsedAccountRefused()
        {
            FenvonixEnv.Login(m_db);
            var accounts = new CashBookAccountsTable(m_db);
            DataTable dtAcc = m_db.GetDataTable("SELECT * FROM cashbook_accounts WHERE code = -1");
            DataRow acc = NewAccount(accounts, dtAcc, "소모품비");
            Assert.True(accounts.InsertRow(acc));
            int acntcode = Convert.ToInt32(acc["code"]);
            Assert.Equal("소모품비", CashBookAccountsTable.GetName(acntcode.ToString(), m_db));

            // the same account name twice is refused
            Assert.False(accounts.IsValidInput(SaveMode.ADDNEW, NewAccount(accounts, dtAcc, "소모품비")));
            Assert.Equal("name", accounts.LastInvalidErrField);

            var book = new CashBookTable(m_db);
            DataTable dt = m_db.GetDataTable("SELECT * FROM cashbook WHERE code = -1");
            DataRow income = NewEntry(book, dt, acntcode, new DateTime(2026, 11, 2), 50000, DBNull.Value);
            Assert.True(book.IsValidInput(SaveMode.ADDNEW, income));
            Assert.True(book.InsertRow(income, true));
            Assert.True(book.InsertRow(NewEntry(book, dt, acntcode, new DateTime(2026, 11, 3), DBNull.Value, 20000)));
            Assert.True(book.InsertRow(NewEntry(book, dt, acntcode, new DateTime(2026, 12, 5), DBNull.Value, 1000)));

            // 전기이월 of December: the two November entries
            Assert.Equal(30000.0, Balance(acntcode));

            // an edit that changed nothing is refused; a changed one is saved
            Assert.False(book.UpdateRow(income));
            income["income"] = 60000;
            Assert.True(book.UpdateRow(income));
            Assert.Equal(40000.0, Balance(acntcode));

            // an account that entries use is not deleted
            Assert.False(accounts.IsValidDelete(acntcode.ToString()));
        }
    }
}
