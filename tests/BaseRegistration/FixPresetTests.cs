using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 정비항목 (FixPresetManageUC): FixPresetSaveWindow saves a fix preset through FixPresetTable (master row plus
    /// a price row for every office) and loads it back with the office-1 price; its finder lists it, and a rename reaches its reservation lines.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class FixPresetTests
    {
        private readonly Database m_db;

        public FixPresetTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesFixPresetWithOfficePrice()
        {
            FenvonixEnv.Login(m_db);
            var table = new FixPresetTable(m_db);

            Assert.True(table.LoadDataTable(out DataTable dt));
            DataRow row = table.GetNewRow(dt);
            row["fix_cate_code"] = 1;
            row["tax_type"] = "1";
            row["fix_time"] = 2;
            row["price"] = 30000;
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 정비항목명 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("name", table.LastInvalidErrField);

            row["name"] = "엔진오일 교환";
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            string code = row["code"].ToString();
            Assert.Equal("엔진오일 교환", FixPresetTable.GetName(code, m_db));
            Assert.True(table.LoadDataTable(out DataTable loaded, code));
            DataRow saved = (DataRow)Assert.Single(loaded.Rows);
            Assert.Equal(30000.0, System.Convert.ToDouble(saved["price"]));

            // FixPresetFindWindow lists it with the columns its grid (정비분류: prod_cate_name) and its FindBox (fname) read
            DataRow found = m_db.GetDataRow(Fenvonix.BaseClasses.ModFixPresetFind.GetSqlSelect(null, 1) + " WHERE a.code = " + code);
            Assert.Equal("엔진오일 교환", found["fname"]);
            Assert.Equal(m_db.ExecuteScalar("SELECT name FROM fix_category WHERE code = 1"), found["prod_cate_name"]);
            // its 수정일시 column (InitSpread) reads data_updated_d
            Assert.Equal(found["data_updated"], found["data_updated_d"]);

            // a rename reaches the reservation lines (ReserveDetTable), which hold the preset's name in fix_name
            int midx = System.Convert.ToInt32(m_db.ExecuteScalar("SELECT IFNULL(MAX(midx), 0) + 1 FROM reserve_d"));
            m_db.ExecuteNonQuery(string.Format("INSERT INTO reserve_d (midx, seq, fcode, fix_name) VALUES ({0}, 1, {1}, '엔진오일 교환')", midx, code));
            // as FixPresetSaveWindow.LoadDataTable and DbUpdate: the preset with its office-1 detail row, renamed
            DataTable edited = m_db.GetDataTable("SELECT a.*, b.fcode, b.ocode, b.price, b.tax_type, b.fix_time FROM fix_preset_m AS a INNER JOIN fix_preset_d AS b ON a.code = b.fcode WHERE a.code = " + code + " AND b.ocode = 1");
            edited.Rows[0]["name"] = "엔진오일 교환(합성유)";
            edited.Rows[0]["data_updater"] = 1;
            Assert.True(table.UpdateRow(edited.Rows[0], true));
            Assert.Equal("엔진오일 교환(합성유)", m_db.ExecuteScalar("SELECT fix_name FROM reserve_d WHERE midx = " + midx));
        }
    }
}
