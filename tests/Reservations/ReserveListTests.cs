using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Reservations
{
    /// <summary>
    /// 예약현황 (ReserveListReportUC): a booking saved as ReserveSaveUC saves it is moved to maintenance; each of
    /// its lines is linked to the sale line through ReserveDetTable.FixUpdate, which sets the booking's state
    /// (2, 정비로 넘김). Without a sale number (export not done) the link is refused.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ReserveListTests
    {
        private readonly Database m_db;

        public ReserveListTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void ExportLinksLineToSaleAndSetsState()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new ReserveMstTable(m_db);
            var dbDet = new ReserveDetTable(m_db);

            DataRow mst = dbMst.GetNewRow(m_db.GetDataTable("SELECT * FROM reserve_m WHERE midx = -1"));
            mst["ocode"] = 1;
            mst["reserve_date"] = new DateTime(2026, 3, 18);
            mst["reserve_time"] = "10:00";
            mst["reserve_end_time"] = "11:00";
            mst["reserve_name"] = "홍길동";
            mst["reserve_hpno"] = "010-1234-5678";
            mst["reserve_number"] = "12가3456";
            mst["ccode"] = 1;
            mst["car_code"] = 1;
            mst["input_type"] = 1;
            mst["data_creator"] = 1;
            mst["data_updater"] = 1;
            Assert.True(dbMst.InsertRow(mst));
            int midx = (int)mst["midx"];

            DataRow det = dbDet.GetNewRow(m_db.GetDataTable("SELECT * FROM reserve_d WHERE midx = -1"));
            det["midx"] = midx;
            det["fcode"] = 1;
            det["fix_name"] = "엔진오일 교환";
            det["gong_amt"] = 30000.0;
            det["input_type"] = 1;
            det["data_creator"] = 1;
            det["data_updater"] = 1;
            Assert.True(dbDet.InsertRow(det, mst, false, false));

            // the lines as the list reads them for the export
            DataRow line = m_db.GetDataTable("SELECT * FROM reserve_d WHERE midx = " + midx).Rows[0];

            // no sale slip was made: the line stays unlinked
            Assert.False(dbDet.FixUpdate(line, -1, 1, 2));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT reserve_state FROM reserve_m WHERE midx = " + midx));

            Assert.True(dbDet.FixUpdate(line, 7, 1, 2));
            Assert.Equal("7/1", m_db.ExecuteScalar("SELECT CONCAT(dest_midx, '/', dest_seq) FROM reserve_d WHERE midx = " + midx));
            Assert.Equal("2", m_db.ExecuteScalar("SELECT reserve_state FROM reserve_m WHERE midx = " + midx));

            // the state as SaleSaveUC's 예약완료 reads it (SaleSaveUC.GetReserveMst, compared with boxed sbyte values)
            Assert.True(m_db.GetDataRow("SELECT m.midx, m.reserve_state FROM reserve_m m INNER JOIN reserve_d d ON m.midx = d.midx WHERE d.dest_midx = 7")["reserve_state"].Equals((sbyte)2));
        }
    }
}
