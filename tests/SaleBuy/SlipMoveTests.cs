using System;
using System.Data;
using System.Data.Common;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.SaleBuy
{
    /// <summary>
    /// 매입등록 → 일자변경/이동 (SaleMoveDialog, opened by BuySaveUC): lines moved onto an existing slip. The dialog reads
    /// the target slip (SaleMstTable.GetDataTable), numbers the moved lines after the slip's last seq (GetNextSeq) and
    /// saves each copy through SaleDetTable.IsValidInput + InsertRow. Before that, the screen drops the rows it
    /// inserted between saved rows and has not saved (SaleDetTable.DeleteAllEmptyRows).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class SlipMoveTests
    {
        private readonly Database m_db;

        public SlipMoveTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        private DataRow NewLine(SaleDetTable _dbDet, int _midx, string _pname)
        {
            DataRow det = _dbDet.GetNewRow(m_db.GetDataTable("SELECT * FROM buy_d WHERE midx = -1"), -1);
            det["midx"] = _midx;
            det["input_type"] = 1;
            det["pcode"] = 1;
            det["pname"] = _pname;
            det["qty"] = 1.0;
            det["scode"] = 1;
            det["tax_type"] = 1;
            det["price"] = 11000.0;
            det["sup_amt"] = 10000.0;
            det["vat"] = 1000.0;
            det["tot_amt"] = 11000.0;
            det["charge_code"] = 1;
            det["data_creator"] = 1;
            det["data_updater"] = 1;
            return det;
        }

        private DataRow NewSlip(SaleMstTable _dbMst)
        {
            DataRow mst = _dbMst.GetNewRow(m_db.GetDataTable("SELECT * FROM buy_m WHERE midx = -1"));
            mst["dealdate"] = new DateTime(2026, 3, 18);
            mst["ccode"] = 1;
            mst["ocode"] = 1;
            mst["input_type"] = 1;
            mst["data_creator"] = 1;
            mst["data_updater"] = 1;
            Assert.True(_dbMst.InsertRow(mst, true));
            return mst;
        }

        [Fact]
        public void BuyMovesLineOntoExistingSlip()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new SaleMstTable(m_db, BizMode.BUY);
            var dbDet = new SaleDetTable(m_db, BizMode.BUY);

            DataRow mst = NewSlip(dbMst);
            int target = (int)mst["midx"];
            Assert.True(dbDet.InsertRow(NewLine(dbDet, target, "에어필터"), mst, true, false));

            // the target slip as the dialog loads it
            DataRow slip = dbMst.GetDataTable(target.ToString()).Rows[0];
            Assert.Equal(target, (int)slip["midx"]);
            int seq = m_db.GetNextSeq(dbDet.TableName, dbDet.KeyField2, string.Format("{0} = {1}", dbDet.KeyField, target));
            Assert.Equal(2, seq);

            // the copy takes only the listed fields: without its part code it is refused
            DataRow moved = NewLine(dbDet, target, "브레이크패드");
            moved["seq"] = seq;
            moved["pcode"] = DBNull.Value;
            Assert.False(dbDet.IsValidInput(SaveMode.ADDNEW, moved));
            Assert.Equal("pcode", dbDet.LastInvalidErrField);

            moved["pcode"] = 1;
            Assert.True(dbDet.IsValidInput(SaveMode.ADDNEW, moved));
            Assert.True(dbDet.InsertRow(moved, slip, true, false));
            Assert.Equal("2", m_db.ExecuteScalar("SELECT seq FROM buy_d WHERE midx = " + target + " AND pname = '브레이크패드'"));
            Assert.Equal("1", m_db.ExecuteScalar("SELECT seq FROM buy_d WHERE midx = " + target + " AND pname = '에어필터'"));
        }

        [Fact]
        public void CombineKeepsTheSourceLinesWhenTheMoveFails()
        {
            FenvonixEnv.Login(m_db);
            var dbMst = new SaleMstTable(m_db, BizMode.BUY);
            var dbDet = new SaleDetTable(m_db, BizMode.BUY);
            DataRow mst = NewSlip(dbMst);
            int source = (int)mst["midx"];
            Assert.True(dbDet.InsertRow(NewLine(dbDet, source, "에어필터"), mst, true, false));

            // BuySaveUC.DetailsCombine deletes the source slip's lines and copies them onto the target
            // in one transaction: a copy that fails rolls the delete back
            using (DbTransaction t = m_db.BeginTransaction())
            {
                Assert.True(dbDet.DeleteRow(source.ToString(), "1", true));
                t.Rollback();
            }
            Assert.Equal("1", m_db.ExecuteScalar("SELECT COUNT(*) FROM buy_d WHERE midx = " + source));
        }

        [Fact]
        public void EmptyRowsAreTheUnsavedRowsBetweenSavedOnes()
        {
            var dbDet = new SaleDetTable(null, BizMode.BUY);
            var dt = new DataTable();
            dt.Columns.Add("midx", typeof(int));
            dt.Columns.Add("seq", typeof(int));
            dt.Rows.Add(7, 1);
            dt.Rows.Add(7, 2);
            dt.Rows.Add(7, DBNull.Value);   // the trailing input row

            // the input row at the end is not an empty row: the date may be edited
            Assert.False(dbDet.IsExistEmptyRow(dt));
            dbDet.DeleteAllEmptyRows(dt);
            Assert.Equal(3, dt.Rows.Count);

            // a row inserted between saved rows and not saved yet is
            DataRow inserted = dt.NewRow();
            inserted["midx"] = 7;
            dt.Rows.InsertAt(inserted, 1);
            Assert.True(dbDet.IsExistEmptyRow(dt));
            dbDet.DeleteAllEmptyRows(dt);
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal(2, (int)dt.Rows[1]["seq"]);
            Assert.False(dbDet.IsExistEmptyRow(dt));
        }
    }
}
