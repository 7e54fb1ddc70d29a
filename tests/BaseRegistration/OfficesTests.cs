using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 사업장 (OfficesManageUC): OfficesSaveWindow saves through OfficesTable, which also makes the office's default storehouse.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class OfficesTests
    {
        private readonly Database m_db;

        public OfficesTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesOfficeWithItsDefaultStorehouse()
        {
            FenvonixEnv.Login(m_db);
            var table = new OfficesTable(m_db);

            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "offices");
            DataRow row = table.GetNewRow(dt);
            row["fix_code"] = 1;
            row["comp_name"] = "동부지점";
            row["telno1"] = "02-123-4567";
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 정비업체번호 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("imprmn_entnum", table.LastInvalidErrField);

            row["imprmn_entnum"] = "1234567";
            row["seal_img1"] = new byte[] { 1, 2, 3 };
            row["seal_img1_type"] = "png";
            Assert.True(table.InsertRow(row));

            DataRow listed = Assert.Single(FenvonixEnv.ComboItems(m_db, OfficesTable.GetFillComboBoxData()).Select("comp_name LIKE '%동부지점'"));
            int code = System.Convert.ToInt32(listed["code"]);
            Assert.True(code > 1);

            // the storehouse list of the new office (office_x_storehouse) holds its default storehouse
            DataTable storehouses = FenvonixEnv.ComboItems(m_db, StoreHousesTable.GetFillComboBoxData(code));
            Assert.Single(storehouses.Select("name LIKE '%동부지점 창고'"));

            // the seal (seal view button, tax invoice prints) is written out with the time the office was saved
            Assert.NotNull(OfficesTable.GetSealFilePath(m_db, code));

            // 임의정비 (service item 1) is found for the new office as the maintenance entry joins it; a delete takes its row
            string fixSql = "SELECT f.code FROM fix_preset_m f INNER JOIN fix_preset_d fd ON (f.code = fd.fcode AND fd.ocode = " + code + ") WHERE f.code = 1";
            Assert.Single(m_db.GetDataTable(fixSql).Rows);
            Assert.True(table.DeleteRow(code.ToString()));
            Assert.Empty(m_db.GetDataTable(fixSql).Rows);
        }
    }
}
