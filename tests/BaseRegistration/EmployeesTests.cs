/*
 * Checks the employee registration path against the shared test database. A department is first
 * inserted for office 1, and its code is taken back from the department combo list. An employee in
 * that department is then validated, inserted and loaded back by its code. The login through
 * FenvonixEnv must run first, because the tables read the office and user globals it sets. The
 * loaded edit row is checked for the name and department, an empty password, and the stored hash
 * in chkpasswd.
 */
using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 직원등록 (EmployeesManageUC): EmployeesSaveWindow saves through EmployeesTable and loads the row back for editing;
    /// DepartManageWindow/DepartSaveWindow keep the departments of an office.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class EmployeesTests
    {
        private readonly Database m_db;

        public EmployeesTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesEmployeeInDepartmentAndLoadsItForEditing()
        {
            FenvonixEnv.Login(m_db);

            // The department has to exist before the employee, because its code is what goes into
            // the employee's deptcode.
            var depart = new DepartTable(m_db);
            DataTable dtDepart = FenvonixEnv.NewRecordTable(m_db, "depart");
            DataRow rowDepart = depart.GetNewRow(dtDepart);
            rowDepart["ocode"] = 1;
            rowDepart["name"] = "정비부";
            Assert.True(depart.InsertRow(rowDepart));
            DataTable departs = FenvonixEnv.ComboItems(m_db, DepartTable.GetFillComboBoxData(1));
            // The LIKE pattern matches any listed name that ends in 정비부, and Assert.Single fails
            // unless exactly one department matches.
            DataRow listed = Assert.Single(departs.Select("name LIKE '%정비부'"));
            int deptcode = System.Convert.ToInt32(listed["code"]);

            var table = new EmployeesTable(m_db);
            Assert.True(table.LoadDataTable(out DataTable dt));
            DataRow row = table.GetNewRow(dt);
            // The fresh row already holds office 1 and storehouse 1, which are the values Login
            // put into GVar.LoginUser.
            Assert.Equal(1, row["ocode"]);
            Assert.Equal(1, row["scode"]);

            // 성명 is required
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, row));
            // LastInvalidErrField names the column that failed validation, here the empty name.
            Assert.Equal("name", table.LastInvalidErrField);

            row["name"] = "김정비";
            row["empl_no"] = "E-0001";
            row["deptcode"] = deptcode;
            row["login_id"] = "kim";
            row["login_passwd"] = "pw1234";
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            // The key is found through the unique employee number set above.
            string code = m_db.ExecuteScalar("SELECT code FROM employees WHERE empl_no = 'E-0001'");
            Assert.True(table.LoadDataTable(out DataTable loaded, code));
            DataRow saved = (DataRow)Assert.Single(loaded.Rows);
            Assert.Equal("김정비", saved["name"]);
            Assert.Equal(deptcode, saved["deptcode"]);
            // the password is stored hashed and never read back into the edit row
            Assert.Equal(string.Empty, saved["login_passwd"]);
            // chkpasswd must equal the SHA-256 hash of the typed "pw1234", not the plain text.
            Assert.Equal(global::ZalneVia.Crypto.GetSHA256Hash("pw1234"), saved["chkpasswd"]);
        }
    }
}
