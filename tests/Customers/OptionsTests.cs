using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Customers
{
    /// <summary>
    /// 환경설정 (OptionsWindow): the DB-side panels (PrefPanel_*_DB) save through Options.SetValue, and the program
    /// reads the typed settings back with Options.LoadAllOptions at start.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class OptionsTests
    {
        private readonly Database m_db;

        public OptionsTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavedSettingsAreReadBackTyped()
        {
            var saved = new Options(m_db);
            Assert.True(saved.LoadAllOptions());
            Assert.True(saved.SetValue("해외사업자번호입력여부", "1"));
            Assert.True(saved.SetValue("거래처포인트기본적립률_현금", "2.5"));
            Assert.True(saved.SetValue("거래처포인트기본적립률_카드", "1"));
            // saving a key again updates it; a rate that is not a number is stored but not taken
            Assert.True(saved.SetValue("거래처포인트기본적립률_카드", "abc"));

            var loaded = new Options(m_db);
            Assert.True(loaded.LoadAllOptions());
            Assert.True(loaded.OptOverCompSn);
            Assert.Equal(2.5, loaded.PointCashRate);
            Assert.Equal(0, loaded.PointCardRate);
            Assert.Equal("abc", loaded.GetValue("거래처포인트기본적립률_카드"));
        }
    }
}
