using Fenvonix.DbObject;
using Fenvonix.Modules;
using Xunit;

namespace Fenvonix.Tests.FenvonixCore
{
    /// <summary>
    /// The price and tax rules in DbObject.FnPrice that the sale, purchase, estimate and invoice screens rest on,
    /// read from the options table as the program reads them (GVar.ConfigDB).
    /// </summary>
    [Collection(TestDb.Collection)]
    public class PriceRuleTests
    {
        private readonly TestDb m_testDb;

        public PriceRuleTests(TestDb testDb)
        {
            m_testDb = testDb;
            GVar.Db = testDb.Db;
        }

        private void LoadOptions(params string[] _nameValues)
        {
            var db = m_testDb.Db;
            db.ExecuteNonQuery("DELETE FROM options");
            for (int i = 0; i < _nameValues.Length; i += 2)
            {
                db.ExecuteNonQuery(string.Format("INSERT INTO options (optname, optvalue) VALUES ('{0}', '{1}')", _nameValues[i], _nameValues[i + 1]));
            }
            GVar.ConfigDB = new Options(db);
            Assert.True(GVar.ConfigDB.LoadAllOptions());
        }

        [Fact]
        public void VatSplit_RoundingTypeDecidesWhichSideTakesTheFraction()
        {
            // 0: supply truncated, VAT ceiled / 1: both rounded / 2: supply ceiled, VAT truncated
            LoadOptions("부가세반올림처리", "0");
            Assert.Equal(909, FnPrice.CalcSupply(1000));
            Assert.Equal(91, FnPrice.CalcVatIncluding(1000));
            Assert.Equal(100, FnPrice.CalcVatExcluding(1005));

            LoadOptions("부가세반올림처리", "1");
            Assert.Equal(909, FnPrice.CalcSupply(1000));
            Assert.Equal(91, FnPrice.CalcVatIncluding(1000));
            Assert.Equal(101, FnPrice.CalcVatExcluding(1005));

            LoadOptions("부가세반올림처리", "2");
            Assert.Equal(910, FnPrice.CalcSupply(1000));
            Assert.Equal(90, FnPrice.CalcVatIncluding(1000));
            Assert.Equal(101, FnPrice.CalcVatExcluding(1005));

            // a VAT rate of 5 changes the divisor
            LoadOptions("부가세율", "5");
            Assert.Equal(1000, FnPrice.CalcSupply(1050));
        }

        [Fact]
        public void AmountSupplyVatTotal_FollowsProductTaxTypeAndCustomerVatType()
        {
            LoadOptions();
            double supl, vat, tot;

            // a product that is not taxed normally never carries VAT, whatever the customer
            FnPrice.GetAmtVatTot(10000, TaxType.FREE_TAX, TaxCalculateType.ADD_TAX, out supl, out vat, out tot, 500);
            Assert.Equal(new[] { 9500.0, 0, 9500 }, new[] { supl, vat, tot });

            FnPrice.GetAmtVatTot(10000, TaxType.NORMAL_TAX, TaxCalculateType.NO_TAX, out supl, out vat, out tot);
            Assert.Equal(new[] { 10000.0, 0, 10000 }, new[] { supl, vat, tot });

            // INCLUDE (포함) splits the discounted amount into supply and VAT
            FnPrice.GetAmtVatTot(11000, TaxType.NORMAL_TAX, TaxCalculateType.INCLUDE, out supl, out vat, out tot, 0);
            Assert.Equal(new[] { 10000.0, 1000, 11000 }, new[] { supl, vat, tot });

            // ADD_TAX adds VAT on top of the amount: labour 20,000 for a customer whose vattype is 1 (별도 in CustomersSaveWindow)
            FnPrice.GetAmtVatTot(20000, TaxType.NORMAL_TAX, (TaxCalculateType)1, out supl, out vat, out tot);
            Assert.Equal(new[] { 20000.0, 2000, 22000 }, new[] { supl, vat, tot });

            // ... with a discount taken from the VAT-inclusive total (DC계산금액필드 0) or from the supply (1)
            FnPrice.GetAmtVatTot(10000, TaxType.NORMAL_TAX, TaxCalculateType.ADD_TAX, out supl, out vat, out tot, 1100);
            Assert.Equal(new[] { 9000.0, 900, 9900 }, new[] { supl, vat, tot });
            LoadOptions("DC계산금액필드", "1");
            FnPrice.GetAmtVatTot(10000, TaxType.NORMAL_TAX, TaxCalculateType.ADD_TAX, out supl, out vat, out tot, 1000);
            Assert.Equal(new[] { 9000.0, 900, 9900 }, new[] { supl, vat, tot });

            // 1원절사 for sales drops the units digit, for purchases only when its own option is on
            LoadOptions("정비1원절사", "True");
            FnPrice.GetAmtVatTot(1237, TaxType.NORMAL_TAX, TaxCalculateType.NO_TAX, out supl, out vat, out tot, 0, BizMode.SALE);
            Assert.Equal(1230, tot);
            FnPrice.GetAmtVatTot(1237, TaxType.NORMAL_TAX, TaxCalculateType.NO_TAX, out supl, out vat, out tot, 0, BizMode.BUY);
            Assert.Equal(1237, tot);
        }

        [Fact]
        public void PriceFromTotal_TakesVatOutOnlyForNormallyTaxedAddTax()
        {
            LoadOptions();
            double price, supl, vat;

            FnPrice.GetPriceAmtVatByTotal(11000, 10, TaxType.NORMAL_TAX, TaxCalculateType.ADD_TAX, out price, out supl, out vat);
            Assert.Equal(new[] { 1000.0, 10000, 1000 }, new[] { price, supl, vat });

            FnPrice.GetPriceAmtVatByTotal(11000, 10, TaxType.ZERO_TAX, TaxCalculateType.ADD_TAX, out price, out supl, out vat);
            Assert.Equal(new[] { 1100.0, 11000, 0 }, new[] { price, supl, vat });

            FnPrice.GetPriceAmtVatByTotal(11000, 0, TaxType.NORMAL_TAX, TaxCalculateType.ADD_TAX, out price, out supl, out vat);
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { price, supl, vat });
        }

        [Fact]
        public void MultiPrice_PriceTypeAndBaseTypeAndWonRounding()
        {
            FnPrice.EmptyChecker.SetIsEmptyValue(FnPrice.EmptyChecker.CheckTables.MultiPrice, false);

            // base price chosen per business mode: 0 buy price, 1 sale price, 2 base price
            LoadOptions("다중단가계산기준Sale", "1", "다중단가계산기준Buy", "2");
            Assert.Equal(500, FnPrice.GetMultiPrice(500, BizMode.SALE, 0, 1000, 12000, 15000));       // fixed
            Assert.Equal(12500, FnPrice.GetMultiPrice(500, BizMode.SALE, 1, 1000, 12000, 15000));     // added to the sale price
            Assert.Equal(16500, FnPrice.GetMultiPrice(110, BizMode.BUY, 2, 1000, 12000, 15000));      // percent of the base price
            Assert.Equal(-1, FnPrice.GetMultiPrice(110, BizMode.BUY, 5, 1000, 12000, 15000));         // unknown type: no multi price

            // 원단위처리 1 round / 2 up / 3 down on tens (원단위자리수 0), never on a fixed price
            LoadOptions("다중단가계산기준Sale", "1", "원단위처리", "1", "원단위자리수", "0");
            Assert.Equal(12350, FnPrice.GetMultiPrice(345, BizMode.SALE, 1, 0, 12000, 0));
            Assert.Equal(1234, FnPrice.GetMultiPrice(1234, BizMode.SALE, 0, 0, 12000, 0));
            LoadOptions("다중단가계산기준Sale", "1", "원단위처리", "2", "원단위자리수", "0");
            Assert.Equal(12350, FnPrice.GetMultiPrice(341, BizMode.SALE, 1, 0, 12000, 0));
            LoadOptions("다중단가계산기준Sale", "1", "원단위처리", "3", "원단위자리수", "1");
            Assert.Equal(12300, FnPrice.GetMultiPrice(399, BizMode.SALE, 1, 0, 12000, 0));
        }

        [Fact]
        public void DiscountWonRounding_FollowsTheStoredRoundUpDownMethod()
        {
            LoadOptions("할인원단위처리", ((int)RoundUpDownMethod.NONE).ToString());
            Assert.Equal(1234, FnPrice.DiscountRoundUpDown(1234));

            LoadOptions("할인원단위처리", ((int)RoundUpDownMethod.ROUND).ToString(), "할인원단위자리수", "0");
            Assert.Equal(1230, FnPrice.DiscountRoundUpDown(1234));
            Assert.Equal(1240, FnPrice.DiscountRoundUpDown(1235));

            LoadOptions("할인원단위처리", ((int)RoundUpDownMethod.ROUNDUP).ToString(), "할인원단위자리수", "0");
            Assert.Equal(1240, FnPrice.DiscountRoundUpDown(1231));

            LoadOptions("할인원단위처리", ((int)RoundUpDownMethod.ROUNDDOWN).ToString(), "할인원단위자리수", "1");
            Assert.Equal(1200, FnPrice.DiscountRoundUpDown(1299));

            // the stored numbers are the same as 원단위처리 for multi prices: 1 round, 2 up, 3 down
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { (int)RoundUpDownMethod.NONE, (int)RoundUpDownMethod.ROUND, (int)RoundUpDownMethod.ROUNDUP, (int)RoundUpDownMethod.ROUNDDOWN });
        }

        [Fact]
        public void MathUtil_RoundUpAndDownAtDecimalPlaces()
        {
            Assert.Equal(1.24, MathUtil.RoundUp(1.231, 2), 10);
            Assert.Equal(1.23, MathUtil.RoundDown(1.239, 2), 10);
            Assert.Equal(1300, MathUtil.RoundUp(1201, -2), 10);
            Assert.Equal(-1.23, MathUtil.RoundUp(-1.239, 2), 10);
            Assert.Equal(-1.24, MathUtil.RoundDown(-1.231, 2), 10);
        }

        [Fact]
        public void PurchaseEntryPrice_ForACustomerIsTheFoundProductsBuyPriceOrAPendingPriceOnce()
        {
            // BuySaveUC (AddProduct): the slip's customer, table number 0 and the found product's buy/sale/base prices
            BaseRegistration.FenvonixEnv.Login(m_testDb.Db);
            m_testDb.Db.ExecuteNonQuery("INSERT INTO customers (code, comp_name, comp_alias) VALUES (941, '대한부품', '대한')");
            Assert.Equal(12000, FnPrice.GetCustPrice(GVar.Db, 5, 941, BizMode.BUY, 1, System.DateTime.Today, 0, 12000, 15000, 13000, false, false));

            // a price picked in the product finder (ApplyPrice) wins once, then the buy price again
            ProductTable.DataFind.ApplyPrice = 11000;
            Assert.Equal(11000, FnPrice.GetCustPrice(GVar.Db, 5, 941, BizMode.BUY, 1, System.DateTime.Today, 0, 12000, 15000, 13000, false, false));
            Assert.Equal(12000, FnPrice.GetCustPrice(GVar.Db, 5, 941, BizMode.BUY, 1, System.DateTime.Today, 0, 12000, 15000, 13000, false, false));
        }
    }
}
