using System;
using System.Data;
using System.Text;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.TaxPrint
{
    /// <summary>
    /// The jobs of the 출력/보고서 menu, through the DbObject calls their screens make on their main
    /// action: tax invoices (SaleTaxManageUC: start serial), free-form invoices (SaleImmdTaxManageUC:
    /// save), work orders (CarWorkOrdManageUC: save), estimates (CarEstimateManageUC: save) and work
    /// receipts (WorkReceiptListManageUC: the customer's balance printed on the receipt).
    /// GVar.Db is set because CustomersTable.GetCurnBalance reads it, so the class runs in the shared collection.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class TaxPrintJobTests
    {
        private readonly Database m_db;

        public TaxPrintJobTests(TestDb testDb)
        {
            m_db = testDb.Db;
        }

        private DataTable EmptyTable(string _table)
        {
            return m_db.GetDataTable("SELECT * FROM " + _table + " WHERE 1 = 0", true, false);
        }

        [Fact]
        public void TaxInvoice_StartSerialFollowsTheOfficeAndYear()
        {
            var tax = new SaleTaxTable(m_db);
            // two invoices issued by the screen (PrnTaxNO_Single writes sale_tax_m with its own INSERT)
            m_db.ExecuteNonQuery("INSERT INTO sale_tax_m (ocode, taxsn, bookno1, bookno2, ccode_o, writedate) VALUES (901, 5, 2, 5, 1, '2026-03-05'), (901, 7, 2, 7, 1, '2026-03-07')");

            // SetStartSerial: next serial of 6 digits, highest book of 3 digits, per office and year
            Assert.Equal("000008", tax.GetNextCode(" ocode = 901 and writedate like '2026%'", "taxsn", 6));
            Assert.Equal("002", tax.GetMaxCode(" ocode = 901 and writedate like '2026%'", "bookno1", 3));
            // a year with no invoice: the screen starts book 001 when the highest book is 0
            Assert.Equal("000001", tax.GetNextCode(" ocode = 901 and writedate like '2025%'", "taxsn", 6));
            Assert.Equal("000", tax.GetMaxCode(" ocode = 901 and writedate like '2025%'", "bookno1", 3));

            // issue numbers run inside the highest book (002 holds 5 and 7)
            string inBook = " ocode = 901 and writedate like '2026%' and bookno1 = 2";
            Assert.Equal("008", tax.GetNextCode(inBook, "bookno2", 3));
            // a full book (issue 999) gives a 4-digit next issue, which the screen turns into book 003, issue 001
            m_db.ExecuteNonQuery("INSERT INTO sale_tax_m (ocode, taxsn, bookno1, bookno2, ccode_o, writedate) VALUES (901, 8, 2, 999, 1, '2026-03-09')");
            Assert.Equal("1000", tax.GetNextCode(inBook, "bookno2", 3));
        }

        [Fact]
        public void TaxInvoicePrint_PadsKoreanTextInCodePage949()
        {
            // registered as App.Application_Startup does; GMod.KorPad is the padding that the tax invoice
            // prints (SaleTaxManageUC, ETaxV3ManageUC) hold as their own copies inside WPF controls
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // a Korean letter takes two bytes, so right-aligned in 4 bytes it leaves two spaces
            Assert.Equal("  가", GMod.KorPad("가", 4, true));
            // a cut inside a letter leaves a space, not half a letter
            Assert.Equal("가나 ", GMod.KorPad("가나다라", 5, false));
        }

        [Fact]
        public void FreeFormInvoice_SavesMasterAndLines()
        {
            var mst = new SaleTaxMstTable(m_db);
            var det = new SaleTaxDetTable(m_db);

            DataTable dtM = EmptyTable("sale_tax_m");
            DataRow m = mst.GetNewRow(dtM);
            m["ocode"] = 902; m["ccode_o"] = 3; m["immd_yn"] = 1; m["tax_type"] = 1;
            m["writedate"] = new DateTime(2026, 4, 1); m["remarks"] = "임의발행";
            Assert.True(mst.InsertRow(m, false), mst.LastInvalidErrMessage);
            int midx = Convert.ToInt32(m["midx"]);

            DataTable dtD = EmptyTable("sale_tax_d");
            DataRow d = det.GetNewRow(dtD);
            d["midx"] = midx; d["dealdate"] = new DateTime(2026, 4, 1); d["pname"] = "엔진오일 교환";
            d["qty"] = 2; d["price"] = 15000; d["sup_amt"] = 30000; d["vat"] = 3000;
            Assert.True(det.InsertRow(d, m, true, false), det.LastInvalidErrMessage);

            // the lines as the screen loads them (RefreshSheet); a changed 규격 compares the line's pcode with the product found
            DataTable saved = m_db.GetDataTable("select a.*, (a.sup_amt + a.vat) as total from sale_tax_d a where a.midx = " + midx + " order by a.seq", true, false);
            Assert.Single(saved.Rows);
            Assert.Equal("엔진오일 교환", saved.Rows[0]["pname"]);
            Assert.Equal(33000d, Convert.ToDouble(saved.Rows[0]["total"]));
            Assert.Equal(0, (int)saved.Rows[0]["pcode"]);

            // an invoice without a customer is refused (InsertMaster checks the master on insert)
            DataRow noCust = mst.GetNewRow(dtM);
            noCust["ocode"] = 902; noCust["ccode_o"] = DBNull.Value; noCust["writedate"] = new DateTime(2026, 4, 1);
            Assert.False(mst.InsertRow(noCust, false));
            Assert.Equal(TableBase.InvalidErrorType.REQUIRED, mst.LastInvalidErrCode);
            Assert.Equal("ccode_o", mst.LastInvalidErrField);
        }

        [Fact]
        public void WorkOrder_SavesMasterAndItems()
        {
            var mst = new CarWorkOrdMstTable(m_db);
            var det = new CarWorkOrdDetTable(m_db);

            DataTable dtM = EmptyTable("car_workord_m");
            DataRow m = mst.GetNewRow(dtM);
            m["dealdate"] = new DateTime(2026, 5, 2); m["ocode"] = 903; m["ccode"] = 4; m["car_code"] = 40;
            Assert.True(mst.InsertRow(m), mst.LastInvalidErrMessage);
            int midx = Convert.ToInt32(m["midx"]);

            DataTable dtD = EmptyTable("car_workord_d");
            DataRow d = det.GetNewRow(dtD);
            d["midx"] = midx; d["fname"] = "브레이크 패드"; d["sup_amt"] = 50000; d["vat"] = 5000; d["tot_amt"] = 55000;
            Assert.True(det.InsertRow(d, null), det.LastInvalidErrMessage);
            Assert.Equal("55000", m_db.ExecuteScalar("SELECT tot_amt FROM car_workord_d WHERE midx = " + midx));

            // an order without a car is refused
            DataRow noCar = mst.GetNewRow(dtM);
            noCar["dealdate"] = new DateTime(2026, 5, 2); noCar["ocode"] = 903; noCar["car_code"] = DBNull.Value;
            Assert.False(mst.InsertRow(noCar));
            Assert.Equal("car_code", mst.LastInvalidErrField);
        }

        [Fact]
        public void Estimate_SavesMasterAndItems()
        {
            var mst = new CarEstimateMstTable(m_db);
            var det = new CarEstimateDetTable(m_db);

            DataTable dtM = EmptyTable("car_estimate_m");
            DataRow m = mst.GetNewRow(dtM);
            m["estidate"] = new DateTime(2026, 6, 3); m["ocode"] = 904; m["ccode"] = 5; m["car_code"] = 50; m["title"] = "판금 견적";
            Assert.True(mst.InsertRow(m), mst.LastInvalidErrMessage);
            int midx = Convert.ToInt32(m["midx"]);

            DataTable dtD = EmptyTable("car_estimate_d");
            DataRow d = det.GetNewRow(dtD);
            d["midx"] = midx; d["fname"] = "앞범퍼 도장"; d["sup_amt"] = 200000; d["vat"] = 20000; d["tot_amt"] = 220000;
            Assert.True(det.InsertRow(d, null), det.LastInvalidErrMessage);
            Assert.Equal("앞범퍼 도장", m_db.ExecuteScalar("SELECT fname FROM car_estimate_d WHERE midx = " + midx));
            // the screen ticks 보험/일반 when the loaded value is not "0"
            DataRow loaded = m_db.GetDataTable("SELECT * FROM car_estimate_m WHERE midx = " + midx, true, false).Rows[0];
            Assert.Equal("0", loaded["check_insurance"].ToString());

            // an estimate without a date is refused
            DataRow noDate = mst.GetNewRow(dtM);
            noDate["estidate"] = DBNull.Value; noDate["ocode"] = 904; noDate["car_code"] = 50;
            Assert.False(mst.InsertRow(noDate));
            Assert.Equal("estidate", mst.LastInvalidErrField);
        }

        [Fact]
        public void WorkReceipt_BalanceIsSalesLessReceipts()
        {
            GVar.Db = m_db;
            m_db.ExecuteNonQuery("INSERT INTO sale_m (midx, ccode, ocode, dealdate) VALUES (9051, 905, 1, '2026-07-01')");
            m_db.ExecuteNonQuery("INSERT INTO sale_d (midx, seq, dealdate, tot_amt) VALUES (9051, 1, '2026-07-01', 110000)");
            m_db.ExecuteNonQuery("INSERT INTO sale_d_prod (midx, seq, subseq, tot_amt) VALUES (9051, 1, 1, 22000)");
            m_db.ExecuteNonQuery("INSERT INTO receive (ccode, dealdate, total) VALUES (905, '2026-07-02', 30000)");

            // labour 110000 + parts 22000 - received 30000
            Assert.Equal(102000d, CustomersTable.GetCurnBalance(m_db, 905, BizMode.SALE, new DateTime(2026, 7, 31)));
            // before the receipt only the sale counts
            Assert.Equal(132000d, CustomersTable.GetCurnBalance(m_db, 905, BizMode.SALE, new DateTime(2026, 7, 1)));
            // BOTH is no side of the books: no balance
            Assert.Equal(0d, CustomersTable.GetCurnBalance(m_db, 905, BizMode.BOTH, new DateTime(2026, 7, 31)));
        }
    }
}
