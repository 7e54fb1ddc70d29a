/*
 * Drives the booking save against the shared test database: a master row built on the columns of
 * reserve_m is refused while its contact number is empty, then inserted, which gives it its midx.
 * A later single-field update is checked to carry the customer along with the car, and a fix line
 * is saved under the booking's midx, so the master must be saved before any line.
 */
using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.SaleBuy
{
    /// <summary>
    /// 예약등록 (ReserveSaveUC): the booking is saved through ReserveMstTable.IsValidInput + InsertRow, then each
    /// fix line through ReserveDetTable.IsValidInput + InsertRow.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ReserveSaveTests
    {
        private readonly Database m_db;

        public ReserveSaveTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void SavesBookingAndFixLine()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new ReserveMstTable(m_db);
            var dbDet = new ReserveDetTable(m_db);

            // The query serves for its columns: GetNewRow builds the new booking row on them.
            DataTable dtMst = m_db.GetDataTable("SELECT * FROM reserve_m WHERE midx = -1");
            DataRow mst = dbMst.GetNewRow(dtMst);
            mst["ocode"] = 1;
            mst["reserve_date"] = new DateTime(2026, 3, 18);
            mst["reserve_time"] = "10:00";
            mst["reserve_end_time"] = "11:00";
            mst["reserve_name"] = "홍길동";
            mst["reserve_number"] = "12가3456";
            mst["ccode"] = 1;
            mst["car_code"] = 1;
            mst["input_type"] = 1;
            mst["data_creator"] = 1;
            mst["data_updater"] = 1;

            // a booking needs a contact number
            mst["reserve_hpno"] = "";
            Assert.False(dbMst.IsValidInput(SaveMode.ADDNEW, mst));
            Assert.Equal("reserve_hpno", dbMst.LastInvalidErrField);

            mst["reserve_hpno"] = "010-1234-5678";
            Assert.True(dbMst.IsValidInput(SaveMode.ADDNEW, mst));
            Assert.True(dbMst.InsertRow(mst));
            // InsertRow wrote the new key back into the row; the fix line and the checks below
            // take it from here.
            int midx = (int)mst["midx"];
            Assert.Equal("홍길동", m_db.ExecuteScalar("SELECT reserve_name FROM reserve_m WHERE midx = " + midx));

            // a car of another customer picked on the saved booking is written with that customer
            mst["ccode"] = 2;
            mst["car_code"] = 2;
            Assert.True(dbMst.UpdateField(mst, "car_code"));
            // Only car_code was named to UpdateField, yet the stored pair reads "2 2", so the
            // customer is written with it.
            Assert.Equal("2 2", m_db.ExecuteScalar("SELECT CONCAT(ccode, ' ', car_code) FROM reserve_m WHERE midx = " + midx));

            DataTable dtDet = m_db.GetDataTable("SELECT * FROM reserve_d WHERE midx = -1");
            DataRow det = dbDet.GetNewRow(dtDet);
            det["midx"] = midx;
            det["fcode"] = 1;
            det["fix_name"] = "타이어 교체";
            det["gong_amt"] = 40000.0;
            det["input_type"] = 1;
            det["data_creator"] = 1;
            det["data_updater"] = 1;
            Assert.True(dbDet.IsValidInput(SaveMode.ADDNEW, det));
            // The line is inserted with its booking row passed along, after its midx was copied
            // from that booking.
            Assert.True(dbDet.InsertRow(det, mst, true, false));
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM reserve_d WHERE midx = " + midx + " AND fix_name = '타이어 교체'"));
        }
    }
}
