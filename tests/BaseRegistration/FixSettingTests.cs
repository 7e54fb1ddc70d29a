/*
 * Checks that a reservation setting, with its hours, interval, interval count and first weekday
 * flag, is refused while it has no name. Once named, it must save, be found by code through
 * GetName, and load back with the same start time and interval. The assertions read the code from
 * the row after InsertRow, so the insert has to write the new key into that row.
 */
using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 예약관리 (FixSettingManageUC): FixSettingSaveWindow saves a reservation setting through FixSettingTable,
    /// which takes the new key from the insert; the find box names it by code (GetName).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class FixSettingTests
    {
        private readonly Database m_db;

        public FixSettingTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesReservationSettingAndFindsItByCode()
        {
            FenvonixEnv.Login(m_db);
            var table = new FixSettingTable(m_db);

            // A table read for code -1 has the columns of fix_setting and no rows, which is the
            // shape the save window starts from.
            DataTable dt = FenvonixEnv.NewRecordTable(m_db, "fix_setting");
            DataRow row = table.GetNewRow(dt);
            row["start_time"] = "09:00";
            row["end_time"] = "18:00";
            row["interval"] = 30;
            row["interval_cnt"] = 2;
            row["day1"] = 1;
            row["data_creator"] = 1;
            row["data_updater"] = 1;

            // 정비 구분명 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.Equal("name", table.LastInvalidErrField);

            row["name"] = "오전 예약";
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row));

            // This code only exists if InsertRow stored the generated key in the row; an empty
            // value would make the lookups below fail.
            string code = row["code"].ToString();
            Assert.Equal("오전 예약", FixSettingTable.GetName(code, m_db));
            Assert.True(table.LoadDataTable(out DataTable loaded, code));
            DataRow saved = (DataRow)Assert.Single(loaded.Rows);
            Assert.Equal("09:00", saved["start_time"]);
            // The expected value is a boxed int, so this passes only if the loaded interval column
            // is read as an int; a long or decimal value would not be equal.
            Assert.Equal(30, saved["interval"]);
        }
    }
}
