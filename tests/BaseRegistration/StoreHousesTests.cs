using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 창고등록 (StoreHouseManageUC): StoreHouseSaveWindow saves through StoreHousesTable, which links the storehouse
    /// to the login office; the office's storehouse list (GetFillComboBoxData) then shows it.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class StoreHousesTests
    {
        private readonly Database m_db;

        public StoreHousesTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesStorehouseInLoginOfficeAndRefusesCodeOutOfRange()
        {
            FenvonixEnv.Login(m_db);
            var table = new StoreHousesTable(m_db);

            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "storehouses");
            DataRow row = table.GetNewRow(dt);
            row["name"] = "부품창고A";
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow(row));

            Assert.Single(FenvonixEnv.ComboItems(m_db, StoreHousesTable.GetFillComboBoxData(1)).Select("name LIKE '%부품창고A'"));

            // a code outside 1..CODE_MAX is refused
            DataTable dt2 = FenvonixEnv.NewRecordTable(m_db, "storehouses");
            DataRow bad = table.GetNewRow(dt2);
            bad["code"] = 0;
            bad["name"] = "부품창고B";
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, bad));
            Assert.Equal("code", table.LastInvalidErrField);
        }

        [Fact]
        public void CategoryInUseIsNotDeletedWithItsStorehouses()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO storehouses_category (code, name) VALUES (71, '외부창고')");
            m_db.ExecuteNonQuery("INSERT INTO storehouses (code, name, store_cate_code) VALUES (71, '외부창고1', 71)");

            // the category manage window's delete: refused while a storehouse is in the category
            var table = new StorehousesCategoryGroupTable(m_db);
            Assert.False(table.DeleteRow("71"));
            Assert.Equal(TableBase.InvalidErrorType.FOREIGN_KEY, table.LastInvalidErrCode);
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM storehouses WHERE code = 71"));
        }

        [Fact]
        public void StorehouseThatCannotBeDeletedKeepsItsOfficeLink()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO storehouses (code, name) VALUES (72, '부품창고C')");
            m_db.ExecuteNonQuery("INSERT INTO office_x_storehouse (ocode, scode) VALUES (1, 72)");

            // the storehouse list's delete while another user holds the storehouse row
            using (FenvonixEnv.HoldRows(m_db, "SELECT * FROM storehouses WHERE code = 72 FOR UPDATE"))
            {
                Assert.False(new StoreHousesTable(m_db).DeleteRow("72"));
            }
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM office_x_storehouse WHERE scode = 72"));

            // once the row is free, the storehouse goes with its link
            Assert.True(new StoreHousesTable(m_db).DeleteRow("72"));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM office_x_storehouse WHERE scode = 72"));
        }
    }
}
