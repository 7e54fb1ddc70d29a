using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.SaleBuy
{
    /// <summary>
    /// 정비등록 (SaleSaveUC) and 매입등록 (BuySaveUC): the first line of a new slip (AddNewRow: SaleDetTable.GetNewRow)
    /// has no slip yet (midx DBNull), so the screen first saves its slip (SaleMstTable.IsValidInput + InsertRow, which
    /// numbers the slip), then the line itself (SaleDetTable.IsValidInput + InsertRow) under it.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class SlipSaveTests
    {
        private readonly Database m_db;

        public SlipSaveTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        /// <summary>The slip row as the screen's AssignMasterData fills it, for customer 1 in office 1.</summary>
        private DataRow NewSlip(SaleMstTable _dbMst, string _table, DateTime _dealdate)
        {
            DataRow mst = _dbMst.GetNewRow(m_db.GetDataTable("SELECT * FROM " + _table + " WHERE midx = -1"));
            mst["dealdate"] = _dealdate;
            mst["ccode"] = 1;
            mst["ocode"] = 1;
            mst["input_type"] = 1;
            mst["data_creator"] = 1;
            mst["data_updater"] = 1;
            return mst;
        }

        [Fact]
        public void SaleSavesSlipAndFixLine()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new SaleMstTable(m_db, BizMode.SALE);
            var dbDet = new SaleDetTable(m_db, BizMode.SALE);
            DataRow det = dbDet.GetNewRow(m_db.GetDataTable("SELECT * FROM sale_d WHERE midx = -1"), -1);
            Assert.Equal(DBNull.Value, det["midx"]);

            DataRow mst = NewSlip(dbMst, "sale_m", new DateTime(2026, 3, 15));
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, cur_recvbl, cur_arrear) VALUES (903, '홍길동', 0, 0)");
            mst["ccode"] = 903;
            mst["km"] = 12000;
            mst["charge_code"] = 1;
            mst["car_number"] = "12가3456";

            // the slip needs its car
            mst["car_code"] = DBNull.Value;
            Assert.False(dbMst.IsValidInput(SaveMode.ADDNEW, mst));
            Assert.Equal("car_code", dbMst.LastInvalidErrField);

            mst["car_code"] = 1;
            Assert.True(dbMst.IsValidInput(SaveMode.ADDNEW, mst));
            Assert.True(dbMst.InsertRow(mst, true));
            int midx = (int)mst["midx"];
            Assert.Equal("260315000101", m_db.ExecuteScalar("SELECT dealnum FROM sale_m WHERE midx = " + midx));

            det["input_type"] = 1;
            det["fname"] = "엔진오일 교환";
            det["tax_type"] = 1;
            det["price"] = 30000.0;
            det["sup_amt"] = 27273.0;
            det["vat"] = 2727.0;
            det["tot_amt"] = 30000.0;
            det["charge_code"] = 1;
            det["data_creator"] = 1;
            det["data_updater"] = 1;

            // a fix line needs its fix code
            det["fcode"] = DBNull.Value;
            Assert.False(dbDet.IsValidInput(SaveMode.ADDNEW, det));
            Assert.Equal("fcode", dbDet.LastInvalidErrField);

            det["fcode"] = 1;
            Assert.True(dbDet.IsValidInput(SaveMode.ADDNEW, det));

            // a line whose slip is not saved (or deleted meanwhile) is not saved, and the screen is told so
            det["midx"] = 0;
            Assert.False(dbDet.InsertRow(det, mst, true, false));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM sale_d WHERE midx = 0"));

            det["midx"] = midx;
            Assert.True(dbDet.InsertRow(det, mst, true, false));
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM sale_d WHERE midx = " + midx + " AND fname = '엔진오일 교환'"));
            // a new line is not reported to the ministry, so the slip finder's bulk delete (molit_cnt) and the line delete take it
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM sale_d WHERE midx = " + midx + " AND (molit_upd_code IS NOT NULL OR molit_resultcode IS NOT NULL)"));

            // the slip's 추가정비 flag reads as the screen shows it (bool.Parse)
            Assert.False(bool.Parse(m_db.GetDataRow("SELECT add_repair_yn FROM sale_m WHERE midx = " + midx)["add_repair_yn"].ToString()));

            // an edit of the saved line (its accident flag left as a new row has it) moves the balance by the difference
            det["price"] = 35000.0;
            det["tot_amt"] = 35000.0;
            Assert.True(dbDet.UpdateRow(det, mst, false, DataInputPath.BASIC));
            Assert.Equal("35000", m_db.ExecuteScalar("SELECT cur_recvbl FROM customers WHERE code = 903"));

            // a line deleted meanwhile is not updated, and the screen is told so
            m_db.ExecuteNonQuery("DELETE FROM sale_d WHERE midx = " + midx);
            det["price"] = 40000.0;
            Assert.False(dbDet.UpdateRow(det, mst, false, DataInputPath.BASIC));
        }

        [Fact]
        public void BuySavesSlipAndPartLine()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new SaleMstTable(m_db, BizMode.BUY);
            var dbDet = new SaleDetTable(m_db, BizMode.BUY);
            DataRow det = dbDet.GetNewRow(m_db.GetDataTable("SELECT * FROM buy_d WHERE midx = -1"), -1);
            Assert.Equal(DBNull.Value, det["midx"]);

            DataRow mst = NewSlip(dbMst, "buy_m", new DateTime(2026, 3, 16));
            Assert.True(dbMst.IsValidInput(SaveMode.ADDNEW, mst));
            Assert.True(dbMst.InsertRow(mst, true));
            int midx = (int)mst["midx"];
            Assert.Equal("260316000101", m_db.ExecuteScalar("SELECT dealnum FROM buy_m WHERE midx = " + midx));

            det["midx"] = midx;
            det["input_type"] = 1;
            det["pcode"] = 1;
            det["pname"] = "엔진오일";
            det["qty"] = 2.0;
            det["scode"] = 1;
            det["tax_type"] = 1;
            det["price"] = 10000.0;
            det["sup_amt"] = 18182.0;
            det["vat"] = 1818.0;
            det["tot_amt"] = 20000.0;
            det["charge_code"] = 1;
            det["data_creator"] = 1;
            det["data_updater"] = 1;

            // a return line takes a negative quantity only
            det["slip_type"] = (int)SaleType.Return;
            Assert.False(dbDet.IsValidInput(SaveMode.ADDNEW, det));
            Assert.Equal(TableBase.InvalidErrorType.BUSINESS_RULE_ERR, dbDet.LastInvalidErrCode);

            det["slip_type"] = (int)SaleType.Normal;
            Assert.True(dbDet.IsValidInput(SaveMode.ADDNEW, det));
            Assert.True(dbDet.InsertRow(det, mst, true, false));
            Assert.Equal("2", m_db.ExecuteScalar("SELECT qty FROM buy_d WHERE midx = " + midx + " AND pname = '엔진오일'"));

            // the line moved to a stocked part, then turned into a discard (negative quantity): stock follows the stored quantity
            GVar.ConfigDB.OptStockAlert = 0;   // 적정재고부족알림 off: no alert window
            m_db.ExecuteNonQuery("INSERT INTO product_m (code, name, set_yn) VALUES (912, '에어필터', 0)");
            det["pcode"] = 912;
            Assert.True(dbDet.UpdateRow(det, mst, true));
            Assert.Equal("2", m_db.ExecuteScalar("SELECT qty FROM stock_current WHERE pcode = 912 AND ocode = 1 AND scode = 1"));
            det["slip_type"] = (int)SaleType.Discard;
            det["qty"] = -2.0;
            Assert.True(dbDet.UpdateRow(det, mst, true));
            Assert.Equal("-2", m_db.ExecuteScalar("SELECT qty FROM stock_current WHERE pcode = 912 AND ocode = 1 AND scode = 1"));
        }

        [Fact]
        public void PastDayCheckCountsYesterdayWithTime()
        {
            // BuySaveUC asks for the past-day right when GMod.GetPastDayYN says the date is before the server's day.
            FenvonixEnv.Login(m_db);
            DateTime today = (DateTime)m_db.GetDataTable("SELECT CURDATE() AS today").Rows[0]["today"];
            Assert.True(GMod.GetPastDayYN(today.AddDays(-1).AddHours(15)));
            Assert.False(GMod.GetPastDayYN(today.AddHours(15)));
        }

        [Fact]
        public void ServiceCompleteSmsWithoutSavedTextIsTheCompleteNotice()
        {
            // SaleSaveUC's 정비완료 문자 (type 1) when 환경설정 holds no SMS_정비완료_문구
            FenvonixEnv.Login(m_db);
            Assert.Equal("[정비완료]\n12가3456 고객님 정비가 완료되었습니다.\n편하신 시간에 방문부탁드립니다.\n- 본점 -",
                Fenvonix.BaseClasses.ModSMSLink.GetSMSMessage(1, "본점", "12가3456", "2026-03-15", ""));
        }
    }
}
