using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Addon
{
    /// <summary>
    /// 추가기능 등록 (AddonRegisterWindow.btnSave_Click): the add-on's key is stored in the options with the number
    /// typed; at the next start (Options.LoadAllOptions) an add-on whose number is not its registration number stays off.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class AddonRegisterTests
    {
        private readonly Database m_db;

        public AddonRegisterTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void StoredKeyWithAnotherNumber_LeavesTheAddonOff()
        {
            m_db.ExecuteNonQuery("DELETE FROM options");
            FenvonixEnv.Login(m_db);
            Assert.True(GVar.ConfigDB.SetValue("addon_포인트관리", "123456"));

            var options = new Options(m_db);
            Assert.True(options.LoadAllOptions());
            Assert.Equal("123456", options.GetValue("addon_포인트관리", ""));
            Assert.False(options.AddonPointManage);
        }

        [Fact]
        public void AddonList_EachRegistrationNumberTurnsItsAddonOn()
        {
            m_db.ExecuteNonQuery("DELETE FROM options");
            FenvonixEnv.Login(m_db);
            var items = AddonItem.GetAll();
            foreach (var item in items)
            {
                Assert.True(GVar.ConfigDB.SetValue(item.KeyName, item.RegNum));   // btnSave_Click 이 저장하는 값
            }

            var options = new Options(m_db);
            Assert.True(options.LoadAllOptions());
            m_db.ExecuteNonQuery("DELETE FROM options");   // the database is shared by the collection: later tests run with no add-on
            bool[] on = { options.AddonPointManage, options.AddonUserLog, options.AddonHomeTax, options.AddonOfficesDirector,
                options.AddonSaleTaxBatchYn, options.AddonLedgerReportMultiEmail, options.AddonBundleDisCount, options.AddonCardBuyReport,
                options.AddonCardSaleReport, options.AddonCopyCustomer, options.AddonChangeReturnDate, options.AddonRowMove,
                options.AddonRecvExcel, options.AddonSaleInvoiceYn };
            Assert.Equal(on.Length, items.Count);
            Assert.All(on, Assert.True);
            Assert.Equal("포인트관리", items.Find(i => i.KeyName == "addon_포인트관리").Text);
        }
    }
}
