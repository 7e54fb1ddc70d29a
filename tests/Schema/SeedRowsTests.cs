using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Tests.BaseRegistration;
using global::ZalneVia;
using global::ZalneVia.DB;
using Xunit;

namespace Fenvonix.Tests.Schema
{
    /// <summary>
    /// The rows of 001_Fenvonix/sql/02_data.sql that the jobs take as given on a fresh database:
    /// the first login as ADMIN and the 결제방법 of receipts and payments.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class SeedRowsTests : IDisposable
    {
        private readonly Database m_db;
        // the program's globals as the other tests of the collection left them; put back afterwards
        private readonly Database m_prevDb = GVar.Db;
        private readonly LoginUserInfo m_loginUser = GVar.LoginUser;
        private readonly Options m_configDB = GVar.ConfigDB;
        private readonly IConfigManager m_configPC = GVar.ConfigPC;
        private readonly IConfigManager m_configEmail = GVar.ConfigEmail;
        private readonly Authority m_auth = GVar.Auth;

        public SeedRowsTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        public void Dispose()
        {
            GVar.Db = m_prevDb;
            GVar.LoginUser = m_loginUser;
            GVar.ConfigDB = m_configDB;
            GVar.ConfigPC = m_configPC;
            GVar.ConfigEmail = m_configEmail;
            GVar.Auth = m_auth;
        }

        [Fact]
        public void FirstLogin_AdminWithEmptyPassword_IsTheAdministratorOfTheSeededOffice()
        {
            GVar.Db = m_db;
            GVar.ConfigDB = new Options(m_db);
            Assert.True(GVar.ConfigDB.LoadAllOptions());

            // LoginWindow.IsLoginOk: ID "ADMIN", the password box left empty
            string code = m_db.ExecuteScalar("SELECT e.code FROM employees e INNER JOIN offices o ON e.ocode = o.code"
                + " WHERE e.hidden=0 AND o.hidden=0 AND e.login_id = 'ADMIN'"
                + string.Format(" AND e.login_passwd = '{0}'", Crypto.GetSHA256Hash(string.Empty)));
            Assert.Equal("1", code);

            Assert.True(GMod.LoadLoginUserInfo(int.Parse(code)));
            Assert.True(GVar.LoginUser.IsAdmin);
            Assert.Equal(1, GVar.LoginUser.OfficeCode);
            Assert.Equal(1, GVar.LoginUser.StoreHouseCode);
        }

        [Fact]
        public void ReceiptDealTypes_ListCashCardAndBankbook()
        {
            // RecvPaySaveWindow fills cmbDealType from this, and IsValid parses its SelectedValue
            DataTable items = FenvonixEnv.ComboItems(m_db, RecvPayTable.GetFillComboBoxData());
            Assert.Equal(new[] { "0:현금", "1:카드", "2:통장" },
                Array.ConvertAll(items.Select(), r => r["code"] + ":" + r["name"]));
        }

        [Fact]
        public void TaxInvoicePrintWindow_TaxClassificationCombo_HoldsItsDefaultCode0()
        {
            // SaleTaxPrintWindow.GetFillComboBoxData; LoadSettingComboBox falls back to index 0, and closing the
            // window saves cmbTaxclassification.SelectedValue.ToString(), which throws on an empty combo
            DataTable items = FenvonixEnv.ComboItems(m_db, new FillComboBoxUtil.FillComboBoxData
            {
                TableName = "code_dictionary", ValueField = "code", DisplayField = "name",
                SqlWhere = "cate_code = 30 AND (code = 0 OR code < 20)", SqlOrderBy = "code",
            });
            Assert.Equal("0", items.Rows[0]["code"].ToString());
        }

        [Fact]
        public void Bankbook_OnASeededBank_IsListedAmongTheOfficesAccounts()
        {
            FenvonixEnv.Login(m_db);
            // BankbookSaveWindow: the bank combo, its load query for a new record, GetNewRow, then the fields typed
            DataTable banks = FenvonixEnv.ComboItems(m_db, BankTable.GetFillComboBoxData());
            Assert.Equal("004", banks.Select("bankalias = '국민'")[0]["code"]);
            DataTable table = m_db.GetDataTable("SELECT a.*, b.code, b.bankalias, c.yyyymm, c.begin_amount FROM bankbook as a"
                + " INNER JOIN bank as b ON a.bankcode=b.code INNER JOIN bankbook_begin as c ON a.nidx = c.bankbook_code WHERE a.nidx=-1");
            var books = new BankbookTable(m_db);
            books.GetNewRow(table);
            DataRow row = table.Rows[0];
            row["bankcode"] = "004";
            row["name"] = "운영";
            row["acntnumber"] = "123-45-678";
            row["line"] = 1;
            Assert.True(books.InsertRow(row), books.LastInvalidErrMessage);

            // 입출금의 통장 선택 (GetFillComboBoxData_Detail)
            DataTable items = FenvonixEnv.ComboItems(m_db, BankbookTable.GetFillComboBoxData_Detail(false));
            Assert.Equal("국민 운영 123-45-678", items.Rows[0]["name"]);
        }

        [Fact]
        public void GridCombos_ShowTheDictionaryNameForItsCode()
        {
            // e.g. ReserveSaveUC.cmbColTaxType: ItemsSource = GMod.GetCodeDictionary(5), ValueMember="Key", DisplayMember="Value"
            GVar.Db = m_db;
            DataTable items = GMod.GetCodeDictionary(5);
            Assert.Equal(new[] { "0:면세", "1:과세" }, Array.ConvertAll(items.Select(), r => r["Key"] + ":" + r["Value"]));
        }
    }
}