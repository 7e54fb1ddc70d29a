using System.Data;
using System.Linq;
using Fenvonix.DbObject;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// Detail lines (midx, seq) as the slip screens save them through their DbObject tables:
    /// a line typed between saved lines takes the place of the next one, which moves down.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class DetailLineTests
    {
        private readonly TestDb m_testDb;

        public DetailLineTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        [Fact]
        public void ReserveLines_AppendAndInsertBetweenSavedLines_AndRequiredCheck()
        {
            var db = m_testDb.Db;
            var table = new ReserveDetTable(db);
            db.ExecuteNonQuery("INSERT INTO reserve_d (midx, seq, fcode, fix_name) VALUES (4101, 1, 11, '엔진오일'), (4101, 2, 12, '필터')");
            DataTable lines = db.GetDataTable("SELECT * FROM reserve_d WHERE midx = 4101 ORDER BY seq");

            // a line appended at the end takes max(seq) + 1
            DataRow last = table.GetNewRow(lines);
            last["midx"] = 4101; last["fcode"] = 14; last["fix_name"] = "와이퍼";
            Assert.True(table.InsertRow(last, null));
            Assert.Equal(3, (int)last["seq"]);

            // a line inserted before the second saved line becomes seq 2 and the later lines move down
            DataRow mid = table.GetNewRow(lines, 1);
            mid["midx"] = 4101; mid["fcode"] = 13; mid["fix_name"] = "점화플러그";
            Assert.True(mid.Table.Rows.IndexOf(mid) == 1 && (int)mid["seq"] < 0);
            Assert.True(table.InsertRow(mid, null));
            Assert.Equal(2, (int)mid["seq"]);

            DataTable stored = db.GetDataTable("SELECT seq, fix_name FROM reserve_d WHERE midx = 4101 ORDER BY seq");
            Assert.Equal(new[] { "엔진오일", "점화플러그", "필터", "와이퍼" }, stored.Rows.Cast<DataRow>().Select(r => r["fix_name"].ToString()));
            Assert.Equal(new[] { 1, 2, 3, 4 }, stored.Rows.Cast<DataRow>().Select(r => (int)r["seq"]));
            // the screen rows follow the database
            Assert.Equal(new[] { 1, 2, 3, 4 }, lines.Rows.Cast<DataRow>().Select(r => (int)r["seq"]));

            // a line without a repair code is refused before anything is written
            DataRow bad = table.GetNewRow(lines);
            bad["midx"] = 4101; bad["fcode"] = System.DBNull.Value;
            Assert.False(table.InsertRow(bad, null));
            Assert.Equal("fcode", table.LastInvalidErrField);
            Assert.Equal("4", db.ExecuteScalar("SELECT COUNT(*) FROM reserve_d WHERE midx = 4101"));

            // an unchanged saved line is not written again
            lines.AcceptChanges();
            Assert.False(table.UpdateRow(lines.Rows[0], null));
            Assert.Equal(TableBase.InvalidErrorType.NOT_MODIFIED, table.LastInvalidErrCode);
        }
    }
}
