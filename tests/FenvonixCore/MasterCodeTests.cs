using System.Data;
using Fenvonix.DbObject;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// Code tables as the registration screens save them (here the departments of the employees screen):
    /// a new row gets the lowest free code, names and typed codes must be unique, code 0 is the system's.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class MasterCodeTests
    {
        private readonly TestDb m_testDb;

        public MasterCodeTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        private static DataRow NewDepart(DepartTable _table, DataTable _dt, string _name, object _code = null)
        {
            DataRow row = _table.GetNewRow(_dt);
            row.AcceptChanges();
            TableBase.ChangedAssign(row, "name", _name);
            TableBase.ChangedAssign(row, "ocode", 1);
            if (_code != null) TableBase.ChangedAssign(row, "code", _code);
            return row;
        }

        [Fact]
        public void Departments_LowestFreeCode_UniqueNameAndCode_SystemRowKept()
        {
            var db = m_testDb.Db;
            db.ExecuteNonQuery("DELETE FROM depart");
            var table = new DepartTable(db);
            DataTable dt = db.GetEmptyDataTable("depart");

            Assert.True(table.InsertRow(NewDepart(table, dt, "정비팀")));
            Assert.True(table.InsertRow(NewDepart(table, dt, "판금팀")));
            Assert.Equal("1,2", db.ExecuteScalar("SELECT GROUP_CONCAT(code ORDER BY code) FROM depart"));

            Assert.True(table.DeleteRow("1"));
            Assert.True(table.InsertRow(NewDepart(table, dt, "도장팀")));
            Assert.Equal("도장팀", db.ExecuteScalar("SELECT name FROM depart WHERE code = 1"));

            // a name already used is refused and the field is named for the screen
            Assert.False(table.InsertRow(NewDepart(table, dt, "판금팀")));
            Assert.Equal(TableBase.InvalidErrorType.DUPLICATED, table.LastInvalidErrCode);
            Assert.Equal("name", table.LastInvalidErrField);

            // a typed code must be free and inside the range
            Assert.False(table.InsertRow(NewDepart(table, dt, "검사팀", 2)));
            Assert.Equal("code", table.LastInvalidErrField);
            Assert.False(table.InsertRow(NewDepart(table, dt, "검사팀", 100000)));
            Assert.Equal(TableBase.InvalidErrorType.RANGE, table.LastInvalidErrCode);
            Assert.True(table.InsertRow(NewDepart(table, dt, "검사팀", 7)));

            // renaming keeps its own name out of the duplicate check; the system row 0 cannot be deleted
            DataTable saved = db.GetDataTable("SELECT * FROM depart WHERE code = 7");
            saved.AcceptChanges();
            TableBase.ChangedAssign(saved.Rows[0], "remarks", "야간");
            Assert.True(table.UpdateRow(saved.Rows[0]));
            Assert.False(table.DeleteRow("0"));
            Assert.Equal("1,2,7", db.ExecuteScalar("SELECT GROUP_CONCAT(code ORDER BY code) FROM depart"));
        }
    }
}
