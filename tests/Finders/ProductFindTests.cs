using System;
using System.Data;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Xunit;
using ZalneVia.DB;

namespace Fenvonix.Tests.Finders
{
    /// <summary>
    /// 부품 검색 (ProductFindWindow, opened from every part FindBox): the list query of the window, ModProdFind.GetSqlSelect
    /// for the office with the window's name condition (RefreshSheet + FindWindowHelper.RefreshSheetCommon), finds a part
    /// saved through ProductTable with that office's prices and its category, maker and tax names.
    /// </summary>
    [Collection(TestDb.Collection)]
    public class ProductFindTests
    {
        private readonly Database m_db;

        public ProductFindTests(TestDb _testDb)
        {
            m_db = _testDb.Db;
        }

        // the query as ProductFindWindow.RefreshSheet hands it to RefreshSheetCommon (name filled in, default order)
        private DataTable Find(int _ocode, string _name)
        {
            string where = " AND a.code <> 1 AND a.hidden = 0 AND a.name LIKE '%" + m_db.AddSlashes(_name) + "%'";
            string sql = ModProdFind.GetSqlSelect(null, _ocode, false) + " WHERE" + where.Substring(4) + " ORDER BY  a.code1, a.name, a.norm ";
            return m_db.GetDataTable(sql, true, false);
        }

        [Fact]
        public void FindsSavedPartWithOfficePrices_QuoteInSearchTextIsEscaped()
        {
            GVar.Db = m_db;
            GVar.LoginUser = new LoginUserInfo { UserCode = 1, UserName = "관리자", OfficeCode = 1, StoreHouseCode = 1, IsAdmin = true };
            GVar.ConfigDB = new Options(m_db);
            GVar.ConfigDB.LoadAllOptions();

            // the rows the part refers to; part 1 (the unknown part the search leaves out) is a seed row
            m_db.ExecuteNonQuery("INSERT INTO product_category (code, name, lv) VALUES (907, '브레이크', 1)");
            m_db.ExecuteNonQuery("INSERT INTO product_category2 (code, name) VALUES (907, '소모품')");
            m_db.ExecuteNonQuery("INSERT INTO product_category3 (code, name) VALUES (907, '국산')");
            m_db.ExecuteNonQuery("INSERT INTO product_maker (code, name) VALUES (907, '한라')");
            m_db.ExecuteNonQuery("INSERT INTO code_dictionary (cate_code, code, name) VALUES (4, 9, '과세')");

            var table = new ProductTable(m_db);
            Assert.True(table.LoadDataTable(out DataTable dt));
            DataRow row = table.GetNewRow(dt);
            row["code1"] = "OR-7";
            row["name"] = "O'링 세트";
            row["ocode"] = 1;
            row["buyprice"] = 1200;
            row["saleprice"] = 2500;
            row["prod_cate_code"] = 907;
            row["prod_cate_code2"] = 907;
            row["prod_cate_code3"] = 907;
            row["maker_code"] = 907;
            row["tax_yn"] = 9;
            row["data_creator"] = 1;
            row["data_updater"] = 1;
            Assert.True(table.InsertRow(row, true));

            // a quote in the search text is escaped, so it is searched for, not ending the SQL literal
            DataRow found = (DataRow)Assert.Single(Find(1, "O'링").Rows);
            Assert.Equal("OR-7", found["code1"]);
            Assert.Equal(2500.0, Convert.ToDouble(found["saleprice"]));
            Assert.Equal("브레이크", found["prod_cate_name"]);
            Assert.Equal("한라", found["maker_code_name"]);
            Assert.Equal("과세", found["tax_name"]);

            // an office without the part's price row lists nothing
            Assert.Empty(Find(999, "O'링").Rows);
        }
    }
}
