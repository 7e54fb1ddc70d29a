using System.Data;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Finders
{
    /// <summary>
    /// 정비항목 검색 (FixPresetFindWindow, opened from the 정비 FindBox of the reservation list): the window lists
    /// through ModFixPresetFind.GetSqlSelect, and its 수정일시 column reads data_updated_d (InitSpread sets that field).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class FixPresetFindTests
    {
        private readonly Database m_db;

        public FixPresetFindTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void ListRowCarriesUpdatedTimeForItsColumn()
        {
            FenvonixEnv.Login(m_db);
            var table = new FixPresetTable(m_db);
            Assert.True(table.LoadDataTable(out DataTable dt));
            DataRow row = table.GetNewRow(dt);
            row["fix_cate_code"] = 1;
            row["name"] = "브레이크 패드 교환";
            row["tax_type"] = "1";
            row["price"] = 40000;
            Assert.True(table.InsertRow(row, true));
            string code = row["code"].ToString();

            DataRow found = m_db.GetDataRow(ModFixPresetFind.GetSqlSelect(null, 1) + " WHERE a.code = " + code);
            Assert.Equal("브레이크 패드 교환", found["fname"]);
            Assert.Equal(found["data_updated"], found["data_updated_d"]);

            m_db.ExecuteNonQuery("DELETE FROM fix_preset_d WHERE fcode = " + code);
            m_db.ExecuteNonQuery("DELETE FROM fix_preset_m WHERE code = " + code);
        }
    }
}
