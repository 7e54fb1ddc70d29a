/*
 * Each test logs in against the collection's shared database, saves a row through its table class
 * and then checks the log table the edit wrote. The part test inserts a part through ProductTable,
 * deletes it by its code and reads back the product_log row. The receipt test saves a receipt with
 * InsertRow_Biz, reloads it, raises its amount from 50000 to 70000, and calls WriteLog before
 * UpdateRow_Biz. It then checks the receive_log pair.
 */
using System;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Tests.BaseRegistration;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Schema
{
    /// <summary>
    /// Edits that write a log on a database made from 001_Fenvonix/sql: the part list's delete (ProductTable.DeleteRow
    /// writes product_log) and RecvPaySaveWindow's save of an edited receipt (RecvPayTable.WriteLog writes the pair of
    /// receive_log rows under one logno, then UpdateRow_Biz).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class EditLogTests
    {
        private readonly Database m_db;

        public EditLogTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        [Fact]
        public void PartDeleteWritesProductLog()
        {
            FenvonixEnv.Login(m_db);
            // code 1 is the program's own part (임의부품), which the list refuses to delete
            m_db.ExecuteNonQuery("INSERT IGNORE INTO product_m (code, name) VALUES (1, '임의부품')");
            var table = new ProductTable(m_db);
            // LoadDataTable supplies the table whose columns GetNewRow builds the new part row
            // from.
            Assert.True(table.LoadDataTable(out DataTable dt));
            DataRow row = table.GetNewRow(dt);
            row["code1"] = "LG0001";
            row["name"] = "에어필터";
            row["ocode"] = 1;
            row["buyprice"] = 5000;
            row["saleprice"] = 8000;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, true));
            // The code was not set before InsertRow, so it is read back after the insert; the
            // delete and the log check both use it.
            string code = row["code"].ToString();

            Assert.True(table.DeleteRow(code));

            DataRow log = m_db.GetDataRow("SELECT logno, pcode, ocode, pcode1, pname FROM product_log WHERE table_name = 'product_m'");
            Assert.NotNull(log);
            Assert.Equal(code, log["pcode"].ToString());
            Assert.Equal(1, log["ocode"]);
            Assert.Equal("LG0001", log["pcode1"]);
            Assert.Equal("에어필터", log["pname"]);
        }

        [Fact]
        public void ReceiptEditWritesLogPair()
        {
            FenvonixEnv.Login(m_db);
            m_db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias, cur_recvbl, cur_arrear) VALUES (911, '새솔모터스', '새솔', 0, 0)");
            var table = new RecvPayTable(m_db);
            // The same load query is used for the empty new-slip table (nidx -1) and for reloading
            // the saved receipt by its nidx.
            const string load = "SELECT m.*, c.cur_recvbl - c.cur_arrear AS cur_recvbl FROM receive m INNER JOIN customers c ON m.ccode = c.code WHERE m.nidx = ";
            DataRow row = table.GetNewRow(m_db.GetDataTable(load + "-1"));
            row["dealdate"] = new DateTime(2026, 3, 17);
            row["ocode"] = 1;
            row["ccode"] = 911;
            row["amount"] = 50000.0;
            row["total"] = 50000.0;
            row["cur_recvbl"] = -50000.0;
            row["input_type"] = 1;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow_Biz(row, true, BizMode.SALE, false));

            // row["nidx"] is filled by InsertRow_Biz, so this reload returns the receipt just
            // saved with amount 50000.
            DataTable dt = m_db.GetDataTable(load + row["nidx"]);
            dt.Rows[0]["amount"] = 70000.0;
            dt.Rows[0]["total"] = 70000.0;
            Assert.True(table.WriteLog(dt, BizMode.SALE, 0, -1, 0, DataInputPath.BASIC));
            Assert.True(table.UpdateRow_Biz(dt.Rows[0], true, BizMode.SALE));

            // Ordered by part, the first log row holds the amount before the edit (50000) and the
            // second the amount after it (70000).
            DataTable logs = m_db.GetDataTable("SELECT logno, part, amount FROM receive_log ORDER BY part");
            Assert.Equal(2, logs.Rows.Count);
            Assert.Equal(logs.Rows[0]["logno"], logs.Rows[1]["logno"]);
            Assert.Equal(50000.0, Convert.ToDouble(logs.Rows[0]["amount"]));
            Assert.Equal(70000.0, Convert.ToDouble(logs.Rows[1]["amount"]));
        }
    }
}
