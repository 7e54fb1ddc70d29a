/*
 * Each test logs the test globals in, builds a part row with NewPart and inserts it through
 * ProductTable. The first test loads the part back by its new code, finds it with the part
 * finder's SQL, and then checks that a second part with the same code1 fails IsValidInput. The
 * second test links the part to supplier 31 through ProductBuyTable. It then tries to change that
 * link to supplier 32 while another connection holds the supplier-32 rows. Both product_buy and
 * the office-1 product_d row must still show 31 afterwards.
 */
using System.Data;
using Fenvonix.DbObject;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.BaseRegistration
{
    /// <summary>
    /// 부품관리 (ProductManageUC): ProductSaveWindow saves a part through ProductTable (master row plus a price row
    /// for every office) and loads it back with the office-1 prices; a part code is used once.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ProductTests
    {
        private readonly Database m_db;

        public ProductTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        /// <summary>
        /// Builds an unsaved row from the layout that LoadDataTable returns when it is given no
        /// code, filled with valid values for every field the tests do not vary, so only _code1 and
        /// _name decide whether a save is refused.
        /// </summary>
        private DataRow NewPart(ProductTable _table, string _code1, string _name)
        {
            Assert.True(_table.LoadDataTable(out DataTable dt));
            DataRow row = _table.GetNewRow(dt);
            row["code1"] = _code1;
            row["name"] = _name;
            row["ocode"] = 1;
            // the save window's combos on a fresh database: the one level-2 category, the code-0 groups and maker
            row["prod_cate_code"] = 3;
            row["prod_cate_code2"] = 0;
            row["prod_cate_code3"] = 0;
            row["maker_code"] = 0;
            row["buyprice"] = 10000;
            row["saleprice"] = 15000;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            return row;
        }

        [Fact]
        public void SavesPartWithPricesAndRefusesUsedPartCode()
        {
            FenvonixEnv.Login(m_db);
            var table = new ProductTable(m_db);

            DataRow row = NewPart(table, "BP0001", "브레이크패드");
            Assert.True(table.IsValidInput(SaveMode.ADDNEW, row));
            Assert.True(table.InsertRow(row, true));

            string code = row["code"].ToString();
            Assert.True(table.LoadDataTable(out DataTable loaded, code));
            DataRow saved = (DataRow)Assert.Single(loaded.Rows);
            Assert.Equal("브레이크패드", saved["name"]);
            Assert.Equal(15000.0, System.Convert.ToDouble(saved["saleprice"]));
            Assert.Single(m_db.GetDataTable(Fenvonix.BaseClasses.ModProdFind.GetSqlSelect(null, 1) + " WHERE a.code = " + code).Rows);

            // This row repeats the code1 "BP0001" already saved but has a different name, so the
            // refusal and LastInvalidErrField can only point at code1.
            DataRow twin = NewPart(table, "BP0001", "브레이크패드 후륜");
            Assert.False(table.IsValidInput(SaveMode.ADDNEW, twin));
            Assert.Equal("code1", table.LastInvalidErrField);
        }

        [Fact]
        public void SupplierLinksStayWhenTheirUpdateFails()
        {
            FenvonixEnv.Login(m_db);
            var table = new ProductTable(m_db);
            DataRow part = NewPart(table, "OF0001", "오일필터");
            Assert.True(table.InsertRow(part, true));
            // The cast expects InsertRow to have written the new code back into the row as an int.
            int pcode = (int)part["code"];

            // ProductSaveWindow.DbSaveBuy: the part's main supplier 31, then the list changed to supplier 32
            var buys = new ProductBuyTable(m_db);
            Assert.True(buys.Mutil_Insert(Links(buys, pcode, 31)));
            // The other connection locks the part's supplier-32 rows, and HoldRows sets this
            // session's lock wait to one second, so Mutil_Update fails instead of waiting.
            using (FenvonixEnv.HoldRows(m_db, "SELECT * FROM product_buy WHERE ocode = 1 AND pcode = " + pcode + " AND ccode = 32 FOR UPDATE"))
            {
                Assert.False(buys.Mutil_Update(Links(buys, pcode, 32)));
            }

            // GROUP_CONCAT over all of the part's links returns "31" only if the 31 link was kept
            // and no 32 link was added.
            Assert.Equal("31", m_db.ExecuteScalar("SELECT GROUP_CONCAT(ccode) FROM product_buy WHERE pcode = " + pcode));
            Assert.Equal("31", m_db.ExecuteScalar("SELECT cust_buy_code_d FROM product_d WHERE ocode = 1 AND pcode = " + pcode));
        }

        private DataTable Links(ProductBuyTable _buys, int _pcode, int _ccode)
        {
            // No part has pcode -1, so the query returns product_buy's columns with no rows, ready
            // for GetNewRow.
            DataTable dt = m_db.GetDataTable("select * from product_buy where pcode = -1");
            DataRow row = _buys.GetNewRow(dt);
            row["ocode"] = 1;
            row["pcode"] = _pcode;
            row["ccode"] = _ccode;
            row["main_yn"] = true;
            row["data_creator"] = 1;
            return dt;
        }
    }
}
