/*
 * Computes unit prices, discounts and supply/VAT splits for purchase and sale lines from product
 * rows, customer rows and configuration values. In the overload of GetCustPrice that loads prices
 * itself, the lookup tries a special price, then a multi-price, then the product's stored buy or
 * sale price. Each lookup records the source that won in the static LastPriceKind, and
 * SaleReCalcPrice reads it right after the call to mark each row. Discount methods reset and set
 * LastDcKind the same way, and the tax helpers split amounts using the configured supply divisor,
 * VAT rate and rounding type, which GetAmtVatTot combines with discount and ten-unit flooring.
 * EmptyChecker caches whether the price tables hold any rows, so lookups on an empty table return
 * early without a query.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalneVia.DB;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// All state is static: LastPriceKind, LastDcKind and iMultiPriceNo are shared by every caller,
    /// so each reflects only the most recent call that wrote it and must be read straight after
    /// that call.
    /// </summary>
    internal static class FnPrice
    {
        #region 가격 계산에 필요한 열거형들...

        /// <summary>
        /// Values reported through LastDcKind; the discount methods in this class only ever assign
        /// NONE or CUSTOMER_DC.
        /// </summary>
        public enum DiscountKind { NONE = 0, SPECIAL = 1, CUSTOMER_DC = 2, PROD_CLASS_DC = 3, QUALITY_DC = 4 };

        /// <summary>
        /// Records which source produced the last GetCustPrice result; SaleReCalcPrice turns
        /// SPECIAL, MULTI and EVENT into different price-type markers on the detail row.
        /// </summary>
        public enum PriceKind { DEFAULT = 0, SPECIAL = 1, MULTI = 2, EVENT = 3 };

        /// <summary>
        /// Selects the branch in SaleReCalcPrice: COPY scales the existing price and discount by a
        /// percent, CUSTOMER re-prices through GetCustPrice and the discount rules, BASIC reloads
        /// the product's plain price with no discount.
        /// </summary>
        public enum PriceReCalcKind { COPY = 0, CUSTOMER = 1, BASIC = 2 };

        /// <summary>
        /// Only this class writes it; both GetCustPrice overloads set it to DEFAULT on entry, so
        /// the value never carries over from an earlier lookup.
        /// </summary>
        public static FnPrice.PriceKind LastPriceKind { get; private set; }

        public static string LastPriceKindName
        {
            get
            {
                // Maps the last price kind to its display label; a value outside the four enum
                // members yields the placeholder label.
                switch (LastPriceKind)
                {
                    case PriceKind.DEFAULT:
                        return "기본";
                    case PriceKind.SPECIAL:
                        return "특별";
                    case PriceKind.MULTI:
                        return "다중";
                    case PriceKind.EVENT:
                        return "행사";
                    default:
                        return "????";
                }
            }
        }

        /// <summary>
        /// Reset to NONE at the start of every discount method here, and raised to CUSTOMER_DC only
        /// by GetBatchDc or GetCustFixDc when the customer rate is non-zero.
        /// </summary>
        public static DiscountKind LastDcKind { get; private set; }

        public static string LastDcKindName
        {
            get
            {
                // Maps the last discount kind to its display label, with the same placeholder for
                // values outside the enum.
                switch (LastDcKind)
                {
                    case DiscountKind.NONE:
                        return "없음";
                    case DiscountKind.SPECIAL:
                        return "특별";
                    case DiscountKind.CUSTOMER_DC:
                        return "거래처별";
                    case DiscountKind.PROD_CLASS_DC:
                        return "소분류별";
                    case DiscountKind.QUALITY_DC:
                        return "재질별";
                    default:
                        return "????";
                }
            }
        }

        /// <summary>
        /// SaleReCalcPrice stamps this number on multi-priced rows when the always-show
        /// price-change setting is on, instead of the customer's own price_no.
        /// </summary>
        public static int iMultiPriceNo { get; private set; }

        #endregion

        /// <summary>
        /// 거래처별 품목 매입, 매출 단가를 반환합니다.
        /// 
        /// 거래처의 다중단가 타입,
        /// 거래처의 매출, 매입 단가 타입,
        /// 기본단가 (단가 기준 설정),
        /// 특별단가 사용 여부
        /// 에 따라 강려한 알고리즘이 적용됩니다.
        /// </summary>
        public static double GetCustPrice(Database _db, int _pcode, int _ccode, BizMode _bizMode, int _ocode, DateTime _sdate, int _multiPriceNo, double _buyprice, double _saleprice, double _baseprice, bool _bSilentMode = false, bool _isPos = false)
        {
            double result = 0.0;
            // Reset before any early return so the caller never sees a kind left over from an
            // earlier lookup.
            LastPriceKind = PriceKind.DEFAULT;

            if (_pcode <= 1)
                return 0.0;

            // Customer-specific work runs only for a positive customer code; otherwise control
            // drops straight to the buy or sale price the caller passed in.
            if (_ccode > 0)
            {
                #region 다중단가정보가 없을 경우 처리...

                // -1 means the caller did not know the customer's multi-price number, so it is
                // read from the buy or sale column of the customers row; a stored value of 0 or
                // less leaves -1 in place.
                if (_multiPriceNo == -1)
                {
                    int priceno = 0;
                    string price_no_field = (_bizMode == BizMode.BUY)
                                                    ? "buy_price_no"
                                                    : "sale_price_no";
                    string tempStr = "SELECT " + price_no_field + " FROM customers WHERE code = " + _ccode;
                    // The scalar is unboxed straight to int, so the column must come back as a
                    // boxed int.
                    priceno = (int)_db.ExecuteScalarObject(tempStr);
                    if (priceno > 0)
                        _multiPriceNo = priceno;
                }

                #endregion

                #region 이벤트 단가를 먼저 가져오려다...
                // ApplyPrice works as a one-shot override: any value other than -1 is consumed
                // here, reset to -1 so the next lookup ignores it, and returned at once with kind
                // DEFAULT.
                result = ProductTable.DataFind.ApplyPrice;
                if (result != -1.0)
                    ProductTable.DataFind.ApplyPrice = -1.0;
                if (result != -1.0)
                {
                    LastPriceKind = PriceKind.DEFAULT;
                    return result;
                }
                #endregion

                #region 이번에 특별단가, 다중단가, 원가 기준타입 구현하자!

                bool.Parse(GVar.ConfigDB.GetValue("단가변동표무조건띄움", false.ToString(), true));
                CustomersTable.GetPosBaseCCode();

                #endregion
            }

            #region 기본 매입가, 매출가 반환
            // BUY returns _buyprice and SALE returns _saleprice. Any other mode, such as BOTH,
            // keeps result as it stands: 0 when the customer code was not positive, otherwise the
            // -1 read from the override.
            switch (_bizMode)
            {
                case BizMode.BUY:
                    result = _buyprice;
                    break;
                case BizMode.SALE:
                    result = _saleprice;
                    break;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 거래처별 품목 매입, 매출 단가를 반환합니다.
        /// 
        /// 거래처의 다중단가 타입,
        /// 거래처의 매출, 매입 단가 타입,
        /// 기본단가 (단가 기준 설정),
        /// 특별단가 사용 여부
        /// 에 따라 강려한 알고리즘이 적용됩니다.
        /// </summary>
        public static double GetCustPrice(Database _db, int _pcode, int _ccode, BizMode _bizMode, int _ocode, DateTime _sdate, bool _bSilentMode = false)
        {
            double result = 0.0;
            LastPriceKind = PriceKind.DEFAULT;

            if (_pcode <= 1)
                return 0.0;

            #region 특별 단가 확인 및 반환

            // The special price is tried first and only when the option is on; GetSpecialPrice
            // gives -1 both when none exists and when the user declines its dialog, and either way
            // the lookup moves on to the multi-price step.
            if (GVar.ConfigDB.OptUseSpecialPrice)
            {
                result = GetSpecialPrice(_db, _pcode, _ccode, _bizMode, _sdate, _bSilentMode);
                if (result != -1.0)
                {
                    LastPriceKind = PriceKind.SPECIAL;
                    return result;
                }
            }
            #endregion

            #region 다중단기 확인

            int price_no = 0;
            // 거래처에 따른 다중단가 구분자를 가져옵니다.

            string price_no_field = (_bizMode == BizMode.BUY)
                                            ? "buy_price_no"
                                            : "sale_price_no";
            // Buy mode reads buy_price_no; SALE and BOTH both read sale_price_no.
            string tempStr = "SELECT " + price_no_field + " FROM customers WHERE code = " + _ccode;
            price_no = (int)_db.ExecuteScalarObject(tempStr);


            // The three prices stay 0 when product_d has no row for this product and branch, so
            // the final fallback then returns 0.
            DataRow row = null;
            double price_buy = 0.0;
            double price_sale = 0.0;
            double price_base = 0.0;

            // 품목별 매입, 매출, 기준 단가를 가져옵니다.
            tempStr = "SELECT buyprice, saleprice, baseprice FROM product_d WHERE pcode = " + _pcode + " AND ocode = " + _ocode;
            row = _db.GetDataRow(tempStr);
            if (row != null)
            {
                // Each column is unboxed directly to double, so the stored values must be non-null
                // doubles.
                price_buy = (double)row["buyprice"];
                price_sale = (double)row["saleprice"];
                price_base = (double)row["baseprice"];
            }

            // 다중단가 결과를 받습니다.
            result = GetMultiPrice(_db, _pcode, price_no, _bizMode, _ocode, price_buy, price_sale, price_base);
            // -1 is the "no multi-price" sentinel; any other value is returned and marked MULTI.
            if (result != -1.0)
            {
                FnPrice.LastPriceKind = FnPrice.PriceKind.MULTI;
                return result;
            }

            #endregion

            // Final fallback is the stored buy or sale price; for modes other than BUY and SALE,
            // result still holds the -1 returned by GetMultiPrice.
            switch (_bizMode)
            {
                case BizMode.BUY: result = price_buy; break;
                case BizMode.SALE: result = price_sale; break;
            }

            return result;
        }

        /// <summary>
        /// 행사단가를 반환합니다.
        /// </summary>
        /// <param name="_db">Database 인스턴스</param>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_ccode">거래처코드</param>
        /// <param name="_ocode">지점코드</param>
        /// <param name="_sdate">거래일</param>
        /// <param name="_bizMode">거래형태</param>
        /// <param name="_bSilentMode">특별 단가 메시지 안 뜨게 하기</param>
        /// <returns></returns>
        public static double GetEventPrice(Database _db, int _pcode, int _ccode, int _ocode, DateTime _sdate, BizMode _bizMode, bool _bSilentMode = false)
        {
            // Purchases have no event price, so BUY returns the shared -1 "no price" sentinel at
            // once.
            if (_bizMode == BizMode.BUY)
            {
                return -1;
            }

            double result = -1;


            return result;

        }

        /// <summary>
        /// 특별 단가를 반환합니다.
        /// </summary>
        /// <param name="_db">Database 인스턴스</param>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_ccode">거래처코드</param>
        /// <param name="_bizMode">거래형태</param>
        /// <param name="_bSilentMode">특별 단가 메시지 안 뜨게 하기</param>
        /// <returns></returns>
        public static double GetSpecialPrice(Database _db, int _pcode, int _ccode, BizMode _bizMode, DateTime _sdate, bool _bSilentMode = false)
        {
            // -1 means no special price; every early exit and a declined confirmation return this
            // value.
            double result = -1.0;
            string tempStr;
            DataRow row = null;

            // 별도의 설정이 꺼져 있을 경우
            if (GVar.ConfigDB.OptUseSpecialPrice == false)
                return result;

            // 테이블이 비어 있을 경우
            if (EmptyChecker.IsEmpty(EmptyChecker.CheckTables.SpecialPrice))
                return result;

            #region 특별단가

            // Read once per call and applied to the single row fetched below.
            int specialPriceType = GVar.ConfigDB.OptSpecialPriceType;

            // The join to product_m supplies the name and spec shown in the dialog. Ordering by
            // start_date descending and keeping one row means only the newest special price for
            // this customer, product and trade type is looked at, so in date-range mode an older
            // period is never checked.
            tempStr = "SELECT a.price, a.start_date, a.end_date " +
                          ", b.name AS pname, b.norm " +
                          "  FROM special_price AS a " +
                          "  INNER JOIN product_m AS b ON a.pcode=b.code " +
                          " WHERE a.ccode = " + _ccode +
                          "   AND a.pcode = " + _pcode +
                          "   AND a.biztype = " + (int)_bizMode + " ORDER BY a.start_date desc";
            
            row = _db.GetDataRow(tempStr);
            // A null row leaves result at -1.
            if (row != null)
            {
                // Type 0, type 1 outside silent mode, and type 2 when the date falls inside the
                // period set a price. Any other value leaves -1, which means no special price.
                switch (specialPriceType)
                {
                    case 0:     // 마지막 특별단가로 적용
                        result = (double)row["price"];
                        break;
                    case 1:     // 항상 묻기
                        // In silent mode type 1 yields no price at all, while types 0 and 2 ignore
                        // silent mode.
                        if (_bSilentMode) break;
                        bool.Parse(GVar.ConfigDB.GetValue("단가변동표무조건띄움", false.ToString(), true));
                        result = (double)row["price"];
                        break;

                    case 2:     // 기간확인

                        // A deal date of DateTime.MinValue skips the period test and therefore
                        // leaves no price in mode 2.
                        if (_sdate != DateTime.MinValue)
                        {
                            DateTime dtpStart, dtpEnd;

                            // A null start is open toward the past and a null end open toward the
                            // future; both bounds are inclusive, so a deal on the end date still
                            // gets the price.
                            dtpStart = (row["start_date"] == DBNull.Value) ? DateTime.MinValue : (DateTime)row["start_date"];
                            dtpEnd = (row["end_date"] == DBNull.Value) ? DateTime.MaxValue : (DateTime)row["end_date"];

                            if (_sdate >= dtpStart && _sdate <= dtpEnd)
                            {
                                result = (double)row["price"];
                            }
                        }

                        break;
                }
            }
            #endregion

            if (result == -1.0) // 특별단가가 없으면 -1 임으로, 그 경우 메시지 박스를 출력하지 않는다.
                return result;

            // 여기서 부터는 특별단가가 있을때 번호를 가져 온다 (silent mode 아닐때)

            #region 특별단가 번호
            if (_bSilentMode)
                return result;     // 일체 메시지 안 보이고, 특별단가만 가져오고 싶을때!

            #region PC에서 특별단가 설정에 따른 특별단가 메시지 출력 생략 부분 구현

            // PC에서 특별단가 설정하여 특별단가 메시지 출력 생략
            if (Boolean.Parse(GVar.ConfigPC.GetValue("특별단가MSGSKIP" , "False")))
                return result;

            #endregion

            // The message begins with the product name, followed by the spec, and then a newline;
            // a spec is shown only together with a non-empty name.
            string msg = string.Empty;

            if (row != null)
            {
                if (row["pname"].ToString() != string.Empty)
                {
                    msg += row["pname"].ToString();
                    if (row["norm"].ToString() != string.Empty)
                    {
                        msg += row["norm"].ToString();
                    }
                }
                if (msg.Length > 0) msg += "\n";
            }

            // {0:#,0} prints the price with thousands separators and no decimals, so 12345 appears
            // as 12,345.
            tempStr = msg + string.Format("특별단가 관리 품목입니다.\n\n특별단가 [{0:#,0}] 을 적용하시겠습니까?\n\n※ 이 메시지를 숨기고 싶을 경우 [기초등록]-[환경설정]의\n" +
            "[2-1.특별단가]탭에 있는 [특별단가 적용시 확인 메시지 생략]을 체크하세요.", result);


            // The window is built with the special-price skip type and receives the full message
            // text before it is shown.
            var dialog = new MsgSkipWinodw(MsgSkipWinodw.SkipType.SPECIAL_PRICE)
            {
                m_SkipMsg = tempStr
            };
            // ShowDialog returns a nullable bool; both null and false count as declining and
            // return -1, so GetCustPrice falls through to the multi-price and stored prices.
            bool? answer = dialog.ShowDialog();
            if (answer == null || answer == false)
                return -1.0;

            #endregion

            return result;
        }

        /// <summary>
        /// 다중단가표의 단가를 반환합니다.
        /// </summary>
        /// <param name="_db">Database 인스턴스</param>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_multiPriceNo">다중단가표 번호</param>
        /// <param name="_bizMode">거래 형태</param>
        /// <param name="_ocode">지점코드</param>
        /// <param name="_buyprice">매입가</param>
        /// <param name="_saleprice">매출가</param>
        /// <param name="_baseprice">기준가</param>
        /// <param name="_isPos">POS에서 호출한 건지 여부</param>
        /// <param name="_isPosBaseCust">POS에서 호출한 건지에 따라 분기 ( true: 기본거래처(=single_cust code) 받아 사용, false: 거래처타입(선입/선출) 받아사용 )</param>
        /// <returns></returns>
        public static double GetMultiPrice(Database _db, int _pcode, int _multiPriceNo, BizMode _bizMode, int _ocode, double _buyprice, double _saleprice, double _baseprice, bool _isPos = false, bool _isPosBaseCust = false)
        {
            double result = -1.0;       // 특별단가가 없으면 기본 단가를 리턴 되도록 -1 리턴

            return result;
        }

        /// <summary>
        /// 다중 단가를 계산하여 반환합니다.
        /// (다중단가를 적용해서 다중단가표 값이 양수인경우에 원단위 절삭 여부에 따라 컨트롤 합니다)
        /// </summary>
        /// <param name="_multiprice">다중 단가</param>
        /// <param name="_bizMode">거래 형태</param>
        /// <param name="_price_type">단가 표시 및 계산 방식</param>
        /// <param name="_buyprice">매입가</param>
        /// <param name="_saleprice">매출가</param>
        /// <param name="_baseprice">기준가</param>
        /// <returns></returns>
        public static double GetMultiPrice(double _multiprice, BizMode _bizMode, int _price_type, double _buyprice, double _saleprice, double _baseprice)
        {
            #region 계산식
            double result = -1.0;   // 다중단가표가 없으면 원래 단가 를 리턴 되도록 -1 리턴

            // An empty multi_price table, as cached by EmptyChecker, returns -1 before any
            // calculation, even though this overload never queries that table itself.
            if (EmptyChecker.IsEmpty(EmptyChecker.CheckTables.MultiPrice))
                return result;

            double price_base = 0.0;

            // 다중단가의 다중단가표 설정 단가 기준 설정별로 계산 기준가를 측정
            MultiPriceBaseType lPBT = (_bizMode == BizMode.BUY) ?
                                           GVar.ConfigDB.BuyMultiPriceBaseType : GVar.ConfigDB.SaleMultiPriceBaseType;
            // The base for additive and percentage modes comes from the buy or sale base-type
            // setting; SALE and BOTH use the sale setting, and a base type outside the three cases
            // leaves the base at 0.
            switch (lPBT)
            {
                case MultiPriceBaseType.BuyPrice: price_base = _buyprice; break;
                case MultiPriceBaseType.SalePrice: price_base = _saleprice; break;
                case MultiPriceBaseType.BasePrice: price_base = _baseprice; break;
            }

            #region 가격 결정 방식에 다라 결정
            // Type 0 uses the table value as the price, 1 adds it to the base, and 2 takes it as a
            // percent of the base rounded to the configured price decimals. Example: base 12,000
            // with value 85 under type 2 gives 10,200. Any other type leaves -1.
            switch (_price_type)
            {
                case 0: // 정액
                    result = _multiprice;
                    break;
                case 1: // 가산
                    result = price_base + _multiprice;
                    break;
                case 2: // 할증 ( 보통 백분율...)
                    result = Math.Round(price_base * (_multiprice / 100), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                    break;
            }
            #endregion

            #region 다중단가표에 대한 원단위 금액처리를 설정에 따라 적용
            int wontype;
            int wonrollup=0;
            int wondigit=0;

            // Both settings fall back to 0 when they are missing or are not integers.
            if (int.TryParse(GVar.ConfigDB.GetValue("원단위처리", "0"), out wontype))
            {
                wonrollup = wontype;
            }

            if (int.TryParse(GVar.ConfigDB.GetValue("원단위자리수", "0"), out wontype))
            {
                wondigit = wontype;
            }

            // Unit rounding is skipped for fixed prices (type 0) and when the mode setting is 0;
            // Convert.ToSByte throws OverflowException for a type outside -128 to 127.
            if (Convert.ToSByte(_price_type) != 0 && wonrollup != 0)
            {
                // The step is 10 raised to |digits|+1, so digits 0 works in tens and 1 in
                // hundreds. With digits 0, mode 1 turns 10,235 into 10,240, mode 2 turns 10,234
                // into 10,240, and mode 3 turns 10,239 into 10,230; other modes leave the value as
                // it is.
                double dec = Math.Pow(10.0, Math.Abs(wondigit) + 1);
                switch (wonrollup)
                {
                    case 1: result = Math.Round(result / dec, MidpointRounding.AwayFromZero) * dec; break;

                    case 2: result = Math.Ceiling(result / dec) * dec; break;

                    case 3: result = Math.Floor(result / dec) * dec; break;
                }
            }
            #endregion
            return result;

            #endregion
        }


        /// <summary>
        /// Original AmtToSplAndVat 프로시저 푸는 과정에서 만들어진 함수...
        /// </summary>
        /// <param name="_tot"></param>
        /// <returns></returns>
        public static double CalcSupply(double _tot)
        {
            double result = 0.0;

            #region 계산식
            // SUPPLY_C divides a VAT-inclusive total down to its supply. The quotient is fixed to
            // five decimals before the integer rounding; with a divisor of 1.1, a total of 1,000
            // gives 909.09091.
            double volVat = Math.Round((_tot / GVar.ConfigDB.SUPPLY_C), 5); // VAT를 구하기 전에 일단 공급가 계산

            // Rounding type 0 truncates, 1 rounds half away from zero and 2 takes the ceiling, so
            // 909.09091 becomes 909, 909 or 910; any other type returns 0.
            switch (GVar.ConfigDB.OptTaxRoundType)
            {
                case 0:
                    result = Math.Truncate(volVat);
                    break;
                case 1:
                    result = Math.Round(volVat, MidpointRounding.AwayFromZero);
                    break;
                case 2:
                    result = Math.Ceiling(volVat);
                    break;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// VAT포함된 금액의 VAT를 반환합니다.
        /// Original RefreshTaxAmount 프로시저 푸는 과정에서 만들어진 함수...
        /// </summary>
        public static double CalcVatIncluding(double _tot)
        {
            double result = 0.0;

            #region 계산식
            // VAT is the total minus its supply quotient, fixed to five decimals; with a divisor
            // of 1.1, a total of 1,000 gives 90.90909.
            double volVat = Math.Round(_tot - (_tot / GVar.ConfigDB.SUPPLY_C), 5);

            // The mapping here is the reverse of CalcSupply: type 0 takes the ceiling and type 2
            // truncates, so 90.90909 becomes 91 under type 0, the mirror of the 909 supply. Any
            // other type returns 0.
            switch (GVar.ConfigDB.OptTaxRoundType)
            {
                case 0:
                    result = Math.Ceiling(volVat);
                    break;
                case 1:
                    result = Math.Round(volVat, MidpointRounding.AwayFromZero);
                    break;
                case 2:
                    result = Math.Truncate(volVat);
                    break;
            }
            #endregion

            return result;
        }


        /// <summary>
        /// VAT 별도 금액의 VAT를 반환합니다.
        /// Original RefreshTaxAmount 프로시저 푸는 과정에서 만들어진 함수...
        /// </summary>
        public static double CalcVatExcluding(double _supply)
        {
            double result = 0.0;

            #region 계산식
            // VAT on a VAT-exclusive supply is supply times VAT_C, rounded with the same mapping
            // as CalcSupply. With a rate of 0.1, supply 12,345 gives 1,234 under type 0 and 1,235
            // under types 1 and 2; other types return 0.
            switch (GVar.ConfigDB.OptTaxRoundType)
            {
                case 0:
                    result = Math.Truncate(_supply * GVar.ConfigDB.VAT_C);
                    break;
                case 1:
                    result = Math.Round(_supply * GVar.ConfigDB.VAT_C, MidpointRounding.AwayFromZero);
                    break;
                case 2:
                    result = Math.Ceiling(_supply * GVar.ConfigDB.VAT_C);
                    break;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 공급가, VAT, TOTAL 값을 반환합니다.
        /// Original AmtToSplAndVat 프로시저 푸는 과정에서 만들어진 함수...
        /// </summary>
        public static void GetAmtVatTot(double _amount, TaxType _productTaxType, TaxCalculateType _custTaxCalcType, out double _supl, out double _vat, out double _tot, double _dc = 0.0, BizMode _bizmode = BizMode.BOTH)
        {
            #region 계산식

            double tempAmt = 0.0;
            double resultSpl = 0.0;
            double resultVat = 0.0;

            double remainder;
            bool isOneWonFloor = false;
            // Ten-unit flooring comes from a sale-side or a purchase-side setting, and the default
            // BOTH never floors. The stored text must equal bool.ToString(), that is exactly
            // "True".
            if (_bizmode == BizMode.SALE)
            {
                isOneWonFloor = GVar.ConfigDB.GetValue("정비1원절사", false.ToString()) == true.ToString();
            }
            else if (_bizmode == BizMode.BUY)
            {
                isOneWonFloor = GVar.ConfigDB.GetValue("매입1원절사", false.ToString()) == true.ToString();
            }


            // Products that are not NORMAL_TAX are handled as ZERO_TAX whatever the customer's
            // type, while NORMAL_TAX products follow the customer's type. A type outside the
            // handled cases leaves supply and VAT at 0.
            switch (_productTaxType.Equals(TaxType.NORMAL_TAX) ? _custTaxCalcType : TaxCalculateType.ZERO_TAX)
            {
                case TaxCalculateType.NO_TAX:       // VAT 규정 제외
                case TaxCalculateType.ZERO_TAX:     // VAT 규정에 따랐으나, VAT 면세 품목
                    // Untaxed lines take the discount straight off the amount, and the result is
                    // the whole supply with no VAT.
                    tempAmt = _amount - _dc;
                    resultVat = 0.0;

                    #region 1원절사
                    if (isOneWonFloor == true)
                    {
                        // % 10 keeps the sign of tempAmt, so the cut moves toward zero: 12,347
                        // becomes 12,340 and -12,347 becomes -12,340.
                        remainder = tempAmt % 10;
                        if (remainder != 0)
                        {
                            tempAmt -= remainder;
                        }
                    }
                    #endregion

                    resultSpl = tempAmt;
                    break;

                case TaxCalculateType.INCLUDE:      // VAT 규정에 따른 VAT 포함
                    #region 가능한 가격의 설계
                    // ============================================================================ 
                    //     VAT포함단가                             VAT포함  (+1원으로 딱맞는경우)       VAT포함 (-1원으로 딱 맞는 경우)             VAT포함 (딱맞음)
                    //        1000                                    1000                            1300                                 700
                    // ============================================================================  
                    //   공급가,VAT    (계산출력)                  909,91                         1181,1181                             636,63                             
                    //                 (다시 합계계산)             909,91                         1182                                  637                                   
                    // ============================================================================
                    //   결과                                       1001                            1301                                 700      <--- 이 경우 정상     
                    // ============================================================================

                    # endregion
                    tempAmt = _amount - _dc;
                    #region 1원절사
                    if (isOneWonFloor == true)
                    {
                        remainder = tempAmt % 10;
                        if (remainder != 0)
                        {
                            tempAmt -= remainder;
                        }
                    }
                    #endregion

                    // The discounted and floored amount is VAT-inclusive, so supply comes from
                    // CalcSupply and VAT is whatever is left; the two always add back to tempAmt.
                    // With divisor 1.1 and type 0, 1,000 splits into 909 and 91.
                    resultSpl = CalcSupply(tempAmt);
                    resultVat = tempAmt - resultSpl;
                    break;

                // In this branch _amount is a VAT-exclusive supply. VAT is added on top, and the
                // total is only recomputed from the sum when a discount or unit-digit cut applies.
                case TaxCalculateType.ADD_TAX:      // VAT 규정에 따른 VAT 별도
                    
                        tempAmt = _amount;
                        // OptDcApplyAmtType 1 takes the discount off the supply before VAT is
                        // computed; type 0 takes it off the VAT-inclusive total further down.
                        if (GVar.ConfigDB.OptDcApplyAmtType == 1 && _dc != 0)
                        {
                            tempAmt = _amount - _dc;
                        }
                        resultVat = CalcVatExcluding(tempAmt);
                        resultSpl = tempAmt;

                        if (GVar.ConfigDB.OptDcApplyAmtType == 0 && _dc != 0)
                        {
                            // The discount comes off the gross, which is then split again. With
                            // rate 0.1, divisor 1.1 and type 0, amount 10,000 and discount 500
                            // give VAT 1,000 and gross 10,500, which re-splits into supply 9,545
                            // and VAT 955.
                            tempAmt = tempAmt + resultVat - _dc;

                            #region 1원절사
                            if (isOneWonFloor == true)
                            {
                                remainder = tempAmt % 10;
                                if (remainder != 0)
                                {
                                    tempAmt -= remainder;
                                }
                            }
                            #endregion

                            resultSpl = CalcSupply(tempAmt);
                            resultVat = tempAmt - resultSpl;
                        }
                        else
                        {
                            #region 1원절사
                            // With no discount taken off the gross, flooring works on supply plus
                            // VAT. The floored total is split again only when the cut actually
                            // removed something; otherwise supply and VAT stay as computed above.
                            if (isOneWonFloor == true)
                            {
                                tempAmt = tempAmt + resultVat;
                                remainder = tempAmt % 10;
                                if (remainder != 0)
                                {
                                    tempAmt -= remainder;
                                    resultSpl = CalcSupply(tempAmt);
                                    resultVat = tempAmt - resultSpl;
                                }
                            }
                            #endregion
                        }

                    break;
            }

            // The out total is always derived as supply plus VAT rather than taken from tempAmt,
            // so it matches the two split values in every branch.
            _supl = resultSpl;
            _vat = resultVat;
            _tot = resultSpl + resultVat;

            #endregion
        }


        /// <summary>
        /// 총금액으로 부터 공급가나 단가를 계산하여 반환합니다.
        /// </summary>
        /// <param name="_total">총액</param>
        /// <param name="_qty">수량</param>
        /// <param name="_productTaxType">과세 형태</param>
        /// <param name="_custTaxCalcType">거래처 과세 방식</param>
        /// <param name="_price">단가</param>
        /// <param name="_supl">공급가</param>
        /// <param name="_vat">부가세</param>
        public static void GetPriceAmtVatByTotal(double _total, double _qty, TaxType _productTaxType, TaxCalculateType _custTaxCalcType, out double _price, out double _supl, out double _vat)
        {
            #region 
            // All outputs start at 0, so a zero quantity or a zero total returns zeros.
            _price = 0.0;
            _supl = 0.0;
            _vat = 0.0;

            if (_qty == 0.0) return;
            if (_total == 0.0) return;

            // For VAT-added normal items the unit price strips VAT with the literal 1.1,
            // independent of the configured SUPPLY_C, before dividing by quantity; other cases
            // divide the total directly. Example: total 11,000 for quantity 4 gives 2,500 when VAT
            // is added.
            if (_custTaxCalcType == TaxCalculateType.ADD_TAX && _productTaxType == TaxType.NORMAL_TAX)
                _price = Math.Round(_total / 1.1 / _qty, GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
            else
                _price = Math.Round(_total / _qty, GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);

            // Untaxed cases keep the whole total as supply. Every taxed customer type, INCLUDE and
            // ADD_TAX alike, splits the total through CalcSupply.
            switch (_productTaxType.Equals(TaxType.NORMAL_TAX) ? _custTaxCalcType : TaxCalculateType.ZERO_TAX)
            {
                case TaxCalculateType.NO_TAX:       // VAT 규정 제외
                case TaxCalculateType.ZERO_TAX:
                    _supl = _total;
                    _vat = 0.0;
                    break;

                default:    // INCLURE, ADD_TAX 그리고 POS 매출견적서 미수금일 때의 모든 경우 포함...
                    _supl = CalcSupply(_total);
                    _vat = _total - _supl;
                    break;
            }

            #endregion
        }

        /// <summary>
        /// 입력한 총금액에 의해서 영향을 받는 부분을 계산해서 반환합니다.
        /// </summary>
        /// <param name="_amount"></param>
        /// <param name="_qty"></param>
        /// <param name="_productTaxType"></param>
        /// <param name="_custTaxCalcType"></param>
        /// <param name="_oldAmount"></param>
        /// <param name="_vat"></param>
        /// <param name="_dc"></param>
        /// <param name="_price"></param>
        /// <param name="_newPrice"></param>
        /// <param name="_newDc"></param>
        /// <param name="_newVat"></param>
        /// <param name="_newTot"></param>
        public static void GetPriceVatTotalByAmount(double _amount, double _oldAmount, double _vat, double _qty,
            double _price, double _dc, TaxType _productTaxType, TaxCalculateType _custTaxCalcType,
            out double _newPrice, out double _newDc, out double _newVat, out double _newTot)
        {
            // These defaults keep the old price, discount and VAT, with the total as the old
            // amount plus VAT; a zero quantity returns them as they are.
            _newPrice = _price;
            _newDc = _dc;
            _newVat = _vat;
            _newTot = _oldAmount + _vat;

            // A zero amount clears every output, including the discount.
            if (_amount == 0.0)
            {
                _newPrice = 0.0;
                _newDc = 0.0;
                _newVat = 0.0;
                _newTot = 0.0;
                return;
            }
            if (_qty == 0.0) return;

            TaxCalculateType lCalcType;
            // FREE_TAX products are treated as NO_TAX and ZERO_TAX products as ZERO_TAX; other
            // products use the customer's calculation type.
            switch (_productTaxType)
            {
                case TaxType.FREE_TAX: lCalcType = TaxCalculateType.NO_TAX; break;
                case TaxType.ZERO_TAX: lCalcType = TaxCalculateType.ZERO_TAX; break;
                default: lCalcType = _custTaxCalcType; break;
            }

            // A change of exactly one unit with non-zero VAT goes into VAT so the total stays put:
            // old amount 909 with VAT 91 edited to 910 gives VAT 90 and total 1,000, with price
            // and discount unchanged.
            double diffAmount = _amount - _oldAmount;
            if (Math.Abs(diffAmount) == 1.0 && _vat != 0)       // 역산방식... 만약 vat가 0이면 vat 포함이니까 원래 VAT 우측 기준 로직으로 가라...
            {
                _newVat = _vat - diffAmount;
                return;
            }

            // For taxed types VAT becomes a tenth of the amount, floored, so 12,345 gives 1,234;
            // untaxed types keep the incoming VAT.
            if (lCalcType == TaxCalculateType.INCLUDE || lCalcType == TaxCalculateType.ADD_TAX)
            {
                _newVat = Math.Floor(_amount / 10.0);            // 금액의 10%, 원 미만 버림
            }

            _newTot = _amount + _newVat;
            // The base for the new price is the amount alone for ADD_TAX and the VAT-inclusive
            // total otherwise. A discount at least as large as the base's absolute value is
            // dropped, and any remaining discount is added back before dividing: ADD_TAX amount
            // 10,000 with discount 500 and quantity 4 gives 2,625.
            double netTat = (lCalcType == TaxCalculateType.ADD_TAX) ? _amount : _newTot;
            if (Math.Abs(netTat) <= _dc)
                _newDc = 0.0;

            if (_newDc != 0.0) netTat += _newDc;
            _newPrice = Math.Round(netTat / _qty, GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
        }




        #region 할인 관련 코드들...
        /// <summary>
        /// 최초의 기본 품목별 단체 할인을 받습니다.
        /// </summary>
        /// <param name="_bizMode">거래 형태</param>
        /// <param name="_ccode">거래처 코드</param>
        /// <param name="_pcode">품목 코드</param>
        /// <param name="_custDcPct">단체 할인율</param>
        public static double GetBatchDc(Database _db, BizMode _bizMode, int _ccode, int _pcode, double _custDcPct = -1.0)
        {
            // LastDcKind is reset before the product-code check so it reads NONE on every early
            // exit.
            LastDcKind = DiscountKind.NONE;
            if (_pcode == 1)
                return 0.0;

            if (_custDcPct == -1.0)
            {
                string tempStr = string.Format("select {0} from customers where code = {1}", (_bizMode == BizMode.BUY) ? "buy_dcrate" : "sale_dcrate", _ccode);
                _custDcPct = Convert.ToDouble(_db.ExecuteScalar(tempStr, false));
            }

            // The return value is a rate in percent, not an amount; any non-zero rate, negative
            // ones included, is reported as CUSTOMER_DC.
            if (_custDcPct != 0.0)
            {
                LastDcKind = DiscountKind.CUSTOMER_DC;
                return _custDcPct;
            }

            return 0.0;
        }

        /// <summary>
        /// 최초의 특별 단체 할인을 받습니다.
        /// 할인은 여러개가 있을 수 있고, 계산 순서에 따라 할 수도 있고, 안할수도 있습니다.
        /// </summary>
        /// <param name="_db">Database 인스턴스</param>
        /// <param name="_pcode">품목 코드</param>
        /// <param name="_ccode">거래처 코드</param>
        /// <param name="_bizMode">거래 형태</param>
        /// <param name="_sdate">거래일</param>
        /// <param name="_qty">수량</param>
        /// <param name="_tot">총액</param>
        /// <param name="_dRealSpecialDc">실제 특별단가</param>
        /// <returns></returns>
        public static double GetSpecialDcAmount(Database _db, int _pcode, int _ccode, BizMode _bizMode, DateTime _sdate, double _qty, double _tot, out double _dRealSpecialDc)
        {
            _dRealSpecialDc = 0.0;

            return 0.0;
        }

        /// <summary>
        /// 할인원단위자리수, 할인원단위처리 에 따라 반올림 처리 합니다.
        /// </summary>
        /// <param name="_dcAmount"> 할인금액 </param>
        /// <returns></returns>
        public static double DiscountRoundUpDown(double _dcAmount)
        {
            int temVal;
            int DigitWon;
            RoundUpDownMethod Udwon;

            // The unit-digit count falls back to 0 and the mode to NONE when a setting is missing
            // or not an integer, and NONE returns the amount unchanged.
            if (int.TryParse(GVar.ConfigDB.GetValue("할인원단위자리수", "0"), out temVal))
                DigitWon = temVal;
            else
                DigitWon = 0;

            // The integer is cast to RoundUpDownMethod without a range check; a value that matches
            // no case in WonRoundUpDown returns the amount unchanged.
            if (int.TryParse(GVar.ConfigDB.GetValue("할인원단위처리", "0"), out temVal))
                Udwon = (RoundUpDownMethod)temVal;
            else
                Udwon = RoundUpDownMethod.NONE;

           return WonRoundUpDown(_dcAmount, DigitWon, Udwon);
        }

        /// <summary>
        /// ex) DiscutRoundUpDown 이 함수에서 마트류등 일부업종에서 사용중.(원단위자리수, 원단위 처리로 사용)
        /// </summary>
        /// <param name="_number"></param>
        /// <param name="_numDigits"></param>
        /// <param name="_updownMethod"></param>
        /// <returns></returns>
        private static double WonRoundUpDown(double _number, int _numDigits, RoundUpDownMethod _updownMethod)
        {
            if (_updownMethod == RoundUpDownMethod.NONE)
                return _number;

            double jas = Math.Pow(10.0, Math.Abs(_numDigits) + 1);      // 절단될 숫자를 구한다.
            double result = 0.0;

            // The step rule is the same as in the multi-price rounding. Example: ROUNDDOWN with
            // digits 1 uses a step of 100 and turns 12,345 into 12,300.
            switch (_updownMethod)
            {
                case RoundUpDownMethod.ROUND: result = Math.Round(_number / jas, MidpointRounding.AwayFromZero) * jas; break; // 반올림
                case RoundUpDownMethod.ROUNDUP: result = Math.Ceiling(_number / jas) * jas; break;           // 올림
                case RoundUpDownMethod.ROUNDDOWN: result = Math.Floor(_number / jas) * jas; break;             // 내림

                default: result = _number; break;
            }

            return result;
        }

        // 2012-01-12 추가 : 매출, 매입 공개 버젼에서 할 인소수점처리에 의해서 버림, 반올림, 올림이 적용되게 하기 위함

        private static double DcRoundUpDown(double _number, int _decimals)
        {
            int rtnType;
            RoundUpDownMethod rtn;

            // Text that does not parse becomes ROUND.
            if (int.TryParse(GVar.ConfigDB.GetValue("할인소수점처리", "1"), out rtnType))
                rtn = (RoundUpDownMethod)rtnType;
            else
                rtn = RoundUpDownMethod.ROUND;


            // NONE is also turned into ROUND, so this method always rounds to _decimals places.
            if (rtn == RoundUpDownMethod.NONE)
                rtn = RoundUpDownMethod.ROUND;


            double result;

            // ROUNDUP and ROUNDDOWN go through the MathUtil helpers; every other value rounds half
            // away from zero.
            switch (rtn)
            {
                case RoundUpDownMethod.ROUNDUP:
                    result = MathUtil.RoundUp(_number, _decimals);
                    break;

                case RoundUpDownMethod.ROUNDDOWN:
                    result = MathUtil.RoundDown(_number, _decimals);
                    break;

                default:
                    result = Math.Round(_number, _decimals, MidpointRounding.AwayFromZero);
                    break;
            }


            return result;
        }
        /// <summary>
        /// 거래처별 등록된 할인율을 불러옵니다.
        /// </summary>
        /// <param name="_db">DB 인스턴스</param>
        /// <param name="_bizMode">거래형태</param>
        /// <param name="_sdate"> 발행일 </param>
        /// <param name="_ccode">거래처코드</param>
        /// <param name="_pcode">품목 코드</param>
        /// <param name="_custDcPct">거래처 할인율</param>
        /// <param name="_qty">수량</param>
        /// <param name="_price">단가</param>
        /// <param name="_isSpecialPrice">특별단가 여부</param>
        /// <param name="_tot">총금액</param>
        /// <returns></returns>
        public static double GetAllDiscount(Database _db, BizMode _bizMode, DateTime _sdate,int _ccode, int _pcode, double _custDcPct, double _qty, double _price, bool _isSpecialPrice, double _tot,out bool _isApplyDcToPrice, bool _isMultiPrice = false)
        {
            double result = 0.0;
            _isApplyDcToPrice = false;

            LastDcKind = DiscountKind.NONE;

            if (_pcode == 1)
                return 0.0;

            #region 특별 단가 할인 적용

            double dRealSpecialPriceDc;
            // The special-discount amount is the return value unless the batch discount below
            // replaces it; its out value decides whether batch discount is considered at all.
            result = GetSpecialDcAmount(_db, _pcode, _ccode, _bizMode, _sdate, _qty, _tot, out dRealSpecialPriceDc);

            #endregion

            if (dRealSpecialPriceDc == 0)
            {
                // Batch discount applies when the line is not on a special price, or when the
                // option allows a special price and batch discount together.
                if (!_isSpecialPrice || GVar.ConfigDB.OptUseSpPriceAndBatchDC)
                {
                    double jbrate2 = GetBatchDc(_db, _bizMode, _ccode, _pcode, _custDcPct);
                    if (jbrate2 != 0.0)
                    {
                        // 단가 할인 조건이면 할인 금액을 단가에 적용하여 단가를 반환한다.
                        if (GVar.ConfigDB.OptUseCustDcToPrice)
                        {
                            // In price mode the return value is a discounted unit price, not a
                            // discount amount, and _isApplyDcToPrice tells the caller which one it
                            // got. Example: price 2,000 at 5% gives a discount of 100 and returns
                            // 1,900.
                            _isApplyDcToPrice = true;

                            // 할인소수점처리 적용
                            result = DcRoundUpDown(_price * (jbrate2 / 100.0), GVar.ConfigDB.OptPriceDecNum);

                            if (_bizMode == BizMode.SALE)
                            {
                                result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                            }
                            _price -= result;
                            return _price;
                        }
                        // 할인소수점처리 적용
                        result = DcRoundUpDown(_tot * (jbrate2 / 100.0), GVar.ConfigDB.OptAmtDecNum);
                        // Otherwise the rate applies to the line total and comes back as an
                        // amount. Example with zero amount decimals: total 12,345 at 10% gives
                        // 1,234.5, rounded to 1,235, and for sales ROUNDDOWN to tens then gives
                        // 1,230.
                        if (_bizMode == BizMode.SALE)
                        {

                            result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// 거래처 할인율이 있으면, 단가에 할인을 적용한 단가를 반환합니다.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_sdate"></param>
        /// <param name="_ccode"></param>
        /// <param name="_pcode"></param>
        /// <param name="_custDcPct"></param>
        /// <param name="_qty"></param>
        /// <param name="_price"></param>
        /// <param name="_isSpecialPrice"></param>
        /// <param name="_tot"></param>
        /// <returns></returns>
        public static double GetAllDiscountPrice(Database _db, BizMode _bizMode, DateTime _sdate, int _ccode, int _pcode, double _custDcPct, double _qty, double _price, bool _isSpecialPrice, double _tot)
        {
            double amt = 0.0;       // 할인금액


            LastDcKind = DiscountKind.NONE;
            if (_pcode == 1)
                return _price;

            #region 특별 단가 할인 적용

            double dRealSpecialPriceDc;
            // Only the out value of the special-discount call matters here, since this method
            // returns a price.
            GetSpecialDcAmount(_db, _pcode, _ccode, _bizMode, _sdate, _qty, _tot, out dRealSpecialPriceDc);

            #endregion


            if (dRealSpecialPriceDc == 0)
            {
                if (!_isSpecialPrice || GVar.ConfigDB.OptUseSpPriceAndBatchDC)
                {
                    double jbrate2 = GetBatchDc(_db, _bizMode, _ccode, _pcode, _custDcPct);
                    if (jbrate2 != 0.0)
                    {
                        // The per-unit discount is rounded half away from zero to price decimals
                        // directly, rather than through DcRoundUpDown as in GetAllDiscount.
                        amt = Math.Round(_price * (jbrate2 / 100.0), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);

                        if (_bizMode == BizMode.SALE)
                        {
                            // OptDecStandard 0 rounds the discount and subtracts it; any other
                            // value subtracts first and rounds the resulting price. With one price
                            // decimal and ROUNDUP to tens, price 1,995 at 10% gives a discount of
                            // 199.5, which yields 1,795 the first way and 1,800 the second.
                            if (GVar.ConfigDB.OptDecStandard == 0)
                            {
                                amt = DiscountRoundUpDown(amt);   // 할인원단위자리수 할인원단위처리
                                _price -= amt;
                            }
                            else
                            {
                                _price = DiscountRoundUpDown(_price - amt);   // 할인 적용 후 단가에 원단위 처리
                            }
                        }

                        // For purchases the price is reduced by the discount without any
                        // unit-digit rounding.
                        return _price;
                    }
                }
            }

            
            // With no applicable discount the price comes back unchanged.
            return _price;
        }

        /// <summary>
        /// 거래처별 등록된 할인율을 불러옵니다.
        /// </summary>
        /// <param name="_bizMode">거래형태</param>
        /// <param name="_sdate"> 발행일 </param>
        /// <param name="_ccode">거래처코드</param>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_custDcPct">거래처 단체 할인율</param>
        /// <param name="_qty">수량</param>
        /// <param name="_price">단가</param>
        /// <param name="_isSpecialPrice">특별단가 여부</param>
        /// <param name="_tot">총액</param>
        /// <param name="_isApplyPriceType">공급가액 표시기준 설정 여부</param>
        /// <param name="_isMultiPrice">특가 적용 여부</param>
        /// <returns></returns>
        public static double GetAllDiscount(Database _db, BizMode _bizMode, DateTime _sdate,
            int _ccode, int _pcode, double _custDcPct, double _qty, double _price, bool _isSpecialPrice, double _tot, bool _isApplyPriceType, out bool _isApplyDcToPrice, bool _isMultiPrice = false)
        {
            double result = 0.0;
            _isApplyDcToPrice = false;
            LastDcKind = DiscountKind.NONE;

            if (_pcode == 1)
                return 0.0;

            #region 특별 단가 할인 적용

            double dRealSpecialPriceDc;
            result = GetSpecialDcAmount(_db, _pcode, _ccode, _bizMode, _sdate, _qty, _tot, out dRealSpecialPriceDc);

            #endregion

            // Multi-priced lines get batch discount only when the multi-price-with-batch option is
            // on, regardless of _isSpecialPrice. Both branches then use the same price-mode and
            // amount-mode calculations.
            if (_isMultiPrice == true)
            {
                if (dRealSpecialPriceDc == 0 && GVar.ConfigDB.OptUseMultiPriceAndBatchDC)   // 다중단가 적용 시 할인율 적용...
                {
                    double jbrate2 = GetBatchDc(_db, _bizMode, _ccode, _pcode, _custDcPct);
                    if (jbrate2 != 0.0)
                    {
                        if (GVar.ConfigDB.OptUseCustDcToPrice)
                        {
                            _isApplyDcToPrice = true;

                            // 거래처별 할인율을 단가에 할인 적용하는 자리이므로 설정에 의해 결정 합니다.
                            result = Math.Round(_price * (jbrate2 / 100.0), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                            if (_bizMode == BizMode.SALE)
                            {
                                if (GVar.ConfigDB.OptDecStandard == 0)
                                {
                                    result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리

                                    _price -= result;
                                }
                                else
                                {
                                    
                                    _price = DiscountRoundUpDown(_price - result);   // 할인원단위자리수 할인원단위처리
                                    
                                }

                            }

                            return _price;
                        }

                        // 할인소수점처리 적용
                        result = Math.Round(_tot * (jbrate2 / 100.0), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                        if (_bizMode == BizMode.SALE)
                        {
                            if (GVar.ConfigDB.OptDecStandard == 0)
                            {
                                result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리

                            }
                            else
                            {
                                
                                // With OptDecStandard other than 0, the discounted total is
                                // rounded and the discount is backed out of it. Example, ROUNDDOWN
                                // to tens: total 12,346 at 10% gives 1,235, the remaining 11,111
                                // floors to 11,110, so the discount becomes 1,236.
                                result = _tot - DiscountRoundUpDown(_tot - result);   // 할인원단위자리수 할인원단위처리
                            }
                        }
                    }
                }
            }

            else
            {
                // Lines that are not multi-priced follow the same special-price rule as the first
                // GetAllDiscount overload.
                if (dRealSpecialPriceDc == 0)
                {
                    if (!_isSpecialPrice || GVar.ConfigDB.OptUseSpPriceAndBatchDC)
                    {
                        double jbrate2 = GetBatchDc(_db, _bizMode, _ccode, _pcode, _custDcPct);
                        if (jbrate2 != 0.0)
                        {
                            if (GVar.ConfigDB.OptUseCustDcToPrice)
                            {
                                _isApplyDcToPrice = true;
                                // 거래처별 할인율을 단가에 할인 적용하는 자리이므로 설정에 의해 결정 합니다.
                                result = Math.Round(_price * (jbrate2 / 100.0), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                                if (_bizMode == BizMode.SALE)
                                {
                                    if (GVar.ConfigDB.OptDecStandard == 0)
                                    {
                                        result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                                        
                                        _price -= result;
                                    }
                                    else
                                    {
                                        
                                        _price = DiscountRoundUpDown(_price - result);   // 할인원단위자리수 할인원단위처리
                                    }

                                }

                                return _price;
                            }

                            // 할인소수점처리 적용
                            result = Math.Round(_tot * (jbrate2 / 100.0), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                            if (_bizMode == BizMode.SALE)
                            {
                                if (GVar.ConfigDB.OptDecStandard == 0)
                                {
                                    result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                                 }
                                else
                                {
                                    
                                    result = _tot - DiscountRoundUpDown(_tot - result);   // 할인원단위자리수 할인원단위처리
                                }

                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 매출 견적서에서 매출 단가 재 계산용 함수
        /// </summary>
        public static bool SaleReCalcPrice(Database _db, DataTable _tblDet,
            DataRow _rowCust, PriceReCalcKind _calcType, int _percent, BizMode _bizMode, int _ocode,
            DateTime? _dealDate, bool _bSpecialMsgSkipYn = true, bool isEstimate = false)
        {

            // 거래처를 지정한 경우, 거래처의 VAT타입과 매출거래처의 VAT타입이 동일하면 할 필요가 없음..
            if (_calcType == PriceReCalcKind.COPY && _percent == 100)
            {
                // Only the plain 100% copy tolerates a null customer row; every other path reads
                // its code and VAT type below.
                if (_rowCust == null) return true;

                if (_rowCust.Table.Columns.Contains("vattype") && _tblDet.Columns.Contains("ccode") && _tblDet.Rows.Count > 0)
                {
                    // When the target customer's VAT type matches that of the customer on the
                    // first detail row, the copied amounts need no recalculation.
                    if (_rowCust["vattype"].ToString() == GVar.Db.ExecuteScalar(string.Format("SELECT vattype FROM customers WHERE code = {0}", _tblDet.Rows[0]["ccode"]), false))
                    {
                        return true;
                    }
                }
            }

            // 계산 타입 결정 및 정보 구하기
            int scust = (int)_rowCust["code"];
            // The customer's VAT type is converted through SByte to the tax calculation type and
            // used for every row.
            TaxCalculateType vtype = (TaxCalculateType)Convert.ToSByte(_rowCust["vattype"]);

            // Each detail row is recalculated in place: price, supply, VAT and total, plus the
            // discount for non-estimate tables.
            foreach (DataRow item in _tblDet.Rows)
            {
                #region 기초 정보 구하기

                int pcode = (int)item["pcode"];
                double qty = (double)item["qty"];

                double price = (double)item["price"];

                double dc = 0;
                // Estimate tables are not read for dc or slip_type, so their rows start with no
                // discount and are always taxed.
                if (!isEstimate)
                    dc = (double)item["dc"];

                bool isSp = false;
                bool isMulti = false;
                bool isEvent = false;

                DateTime dealDate;

                // An explicit deal date overrides each row's own dealdate.
                if (!_dealDate.HasValue)
                    dealDate = (DateTime)item["dealdate"];
                else
                    dealDate = _dealDate.Value;
                #endregion

                switch (_calcType)
                {
                    // Price and discount are scaled by the percent and rounded to price decimals,
                    // so 80% of 2,500 gives 2,000. Only a percent other than 100 stamps the row
                    // with the copy marker.
                    case PriceReCalcKind.COPY:       // % 비율로만 계산할 경우

                        // 그냥 단가끼리만 %로 나눠서 계산
                        price = Math.Round(price * (_percent / 100.0), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                        dc = Math.Round(dc * (_percent / 100.0), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);

                        if (_percent != 100)
                        {
                            ProductTable.inputPriceType(item, 9, _percent.ToString() + "%로 단가 복사");
                        }
                        break;

                    case PriceReCalcKind.CUSTOMER:       // 거래처 단가 유형을 맞춰 계산할 경우

                        double[] price3 = ProductTable.GetAllPrices(_db, pcode, _ocode);
                        // Re-prices through the overload that takes the product's three prices and
                        // the customer's stored price_no; LastPriceKind is read straight away to
                        // classify the row before any later call can change it.
                        price = GetCustPrice(_db, pcode, scust, _bizMode, _ocode, dealDate, (int)_rowCust["price_no"], price3[0], price3[1], price3[2]);

                        isSp = (LastPriceKind == PriceKind.SPECIAL);
                        isMulti = (LastPriceKind == PriceKind.MULTI);
                        isEvent = (LastPriceKind == PriceKind.EVENT);

                          #region 매출 단가 결정 및 로직 상 다욱으로 메기기
                           // The price-type marker follows the source: 2 for special, 3 for multi,
                           // 4 for event, and 1 otherwise.
                           if (isSp)
                           {
                               ProductTable.inputPriceType(item, 2);
                           }
                           else if (isMulti)
                           {
                               // For multi prices, the table number stamped on the row comes from
                               // the global setting when the selection mode is 1, from
                               // iMultiPriceNo when the always-show setting is on, and from the
                               // customer's price_no otherwise.
                               if (GVar.ConfigDB.g_iMPriceSelection == 1)      // 차량 특가 방식의 경우 추가
                               {
                                   ProductTable.inputPriceType(item, 3, multiPriceNo: GVar.ConfigDB.g_iMultiPriceNo, _biz_type: _bizMode);
                               }
                               else if (bool.Parse(GVar.ConfigDB.GetValue("단가변동표무조건띄움", false.ToString(), true)))             // 단가변동표만 띄우도록 되어 있으면 다중단가표 번호는 취하지 않음...
                               {
                                   ProductTable.inputPriceType(item, 3, multiPriceNo: iMultiPriceNo, _biz_type: _bizMode);
                               }
                               else
                               {
                                   ProductTable.inputPriceType(item, 3, multiPriceNo: (int)_rowCust["price_no"], _biz_type: _bizMode);
                               }
                           }
                           else if (isEvent)
                           {
                               ProductTable.inputPriceType(item, 4);
                           }
                           else
                           {
                               ProductTable.inputPriceType(item, 1);
                           }
                           #endregion

                        break;


                    // BASIC takes the product's price for the trade type, drops any discount and
                    // marks the row as type 1.
                    case PriceReCalcKind.BASIC:      // 매출단가등의 정책을 가지고 계산할 경우
                        // 기준가를 무조건 기준가
                        price = ProductTable.GetPrice(_db, pcode, _ocode, (int)_bizMode);
                        dc = 0;

                        ProductTable.inputPriceType(item, 1);

                        break;

                }


                // The row's tax type is converted through SByte like the customer's VAT type.
                TaxType vtype2 = (TaxType)Convert.ToSByte(item["tax_type"]);


                double amt = 0.0;
                double vat = 0.0;
                double tot = 0.0;

                int slip_type = 0;
                if (!isEstimate)
                    slip_type = GMod.ConvertToInt(item["slip_type"]);

                bool isChk = true;

                // Free-material, free-order-parts and free-swap slips skip the calculation, so
                // their supply, VAT and total are written as 0 while the new price is still
                // stored.
                if (slip_type == (int)SaleType.FreeMaterial || slip_type == (int)SaleType.FreeOrderParts || slip_type == (int)SaleType.FreeSwap)
                {
                    isChk = false;
                }

                if (isChk == true)
                {

                    // The line amount is quantity times price rounded to amount decimals, then
                    // split with the current discount and the product and customer tax types.
                    GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), vtype2, vtype, out amt, out vat, out tot, dc, _bizMode);
                

                    // Only CUSTOMER re-pricing re-derives the discount from the customer's dcrate
                    // and the total just computed. A price-mode result replaces the price and
                    // clears the discount; an amount-mode result becomes the discount, and the
                    // line is split again only when it is non-zero.
                    if (_calcType == PriceReCalcKind.CUSTOMER)
                    {
                        bool isApplyDcToPrice;
                        double dcAmt = GetAllDiscount(_db, _bizMode, dealDate, scust, pcode, (double)_rowCust["dcrate"], qty, price, isSp, tot, out isApplyDcToPrice, isMulti);
                        if (isApplyDcToPrice)
                        {
                            price = dcAmt;
                            dc = 0;
                            GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), vtype2, vtype, out amt, out vat, out tot, dc, _bizMode);
                        }
                        else
                        {
                            dc = dcAmt;
                            if (dc != 0.0)
                            {
                                GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), vtype2, vtype, out amt, out vat, out tot, dc, _bizMode);
                            }
                        }
                    }
                }

                // Write-back happens for every row, taxed or not, so the row always ends with the
                // recalculated price and amounts.
                item["price"] = price;
                item["sup_amt"] = amt;
                item["vat"] = vat;

                if (!isEstimate)
                    item["dc"] = dc;

                item["tot_amt"] = tot;
            }

            return true;
        }

        /// <summary>
        /// 품목에 해당되는 단가를 리턴 받음...
        /// </summary>
        /// <param name="dtRow"></param>
        /// <param name="_bizMode"></param>
        /// <returns></returns>
        private static double MarsaGetCurRowBasicPrice(DataRow dtRow, BizMode _bizMode)        
        {
            // BUY reads buyprice; SALE and BOTH read saleprice.
            return (_bizMode != BizMode.BUY) ? (double)dtRow["saleprice"] : (double)dtRow["buyprice"];
        }

        /// <summary>
        /// 원 단위 처리된 단가 리턴 함수
        /// </summary>
        public static double GetRoundedPrice(Database _db, double _originPrice, BizMode _bizMode, string _name = "")
        {
            // Zero comes back as zero without reading any setting.
            if (_originPrice == 0.0)
                return 0.0;

            double result = _originPrice;
            int tempVal1;
            int rollupVal = 0;
            int rollupVal2 = 0;

            // Only the special-price window's name selects the special-price rounding settings;
            // any other or empty name uses the shared buy/sale settings.
            if (_name == "ChangeSpecialPriceWindow")        // 특별단가면 특별단가만의 원단위 처리 변수에 의해 처리된다.
            {
                if (int.TryParse(GVar.ConfigDB.GetValue("원단위처리_특별단가", "0"), out tempVal1))
                    rollupVal = tempVal1;

                if (int.TryParse(GVar.ConfigDB.GetValue("원단위자리수_특별단가", "0"), out tempVal1))
                    rollupVal2 = tempVal1;
            }
            else                                            // 매출, 매입 공통으로 사용하는 원단위 처리변수에 의해 처리된다.
            {
                if (int.TryParse(GVar.ConfigDB.GetValue("원단위처리", "0"), out tempVal1))
                    rollupVal = tempVal1;

                if (int.TryParse(GVar.ConfigDB.GetValue("원단위자리수", "0"), out tempVal1))
                    rollupVal2 = tempVal1;
            }

            // A mode of 0 or less, or a mode other than 1 to 3, returns the price unchanged.
            // Example: mode 1 with digits 1 uses a step of 100 and turns 12,350 into 12,400.
            if (rollupVal > 0)
            {
                double dec = Math.Pow(10.0, Math.Abs(rollupVal2) + 1);      // 절단될 숫자를 구한다.

                switch (rollupVal)
                {
                    case 1: result = Math.Round((result / dec), MidpointRounding.AwayFromZero) * dec; break;     // 반올림
                    case 2: result = Math.Ceiling(result / dec) * dec; break;                            // 올림
                    case 3: result = Math.Floor(result / dec) * dec; break;                              // 내림
                }
            }

            return result;

        }

        #endregion

        #region DataTable실체를 다루는 부분을 외부화...

        /// <summary>
        /// 부가가치세 적용방식에 따라 금액을 정수로 처리해서 반환합니다.
        /// </summary>
        /// <param name="_tot">금액</param>
        public static double CalcAutoRoundType(double _tot)
        {
            double result = 0.0;

            #region 계산식
            // The same mapping as CalcSupply without the division: 1,234.6 becomes 1,234 under
            // type 0 and 1,235 under types 1 and 2; any other type returns 0.
            switch (GVar.ConfigDB.OptTaxRoundType)
            {
                case 0:
                    result = Math.Truncate(_tot);
                    break;
                case 1:
                    result = Math.Round(_tot, MidpointRounding.AwayFromZero);
                    break;
                case 2:
                    result = Math.Ceiling(_tot);
                    break;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 추가 할인금액 입니다.
        /// 포장 단위로 추가 금액을 할인 합니다.
        /// </summary>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_qty">수량</param>
        /// <returns></returns>
        public static double GetHmhAddDiscount(Database _db, int _pcode, double _qty)
        {
            string query = string.Empty;
            DataTable dtProduct = null;
            int intPackQty = 0;
            double dHmhPackPrice = 0.0;
            double quotient = 0.0;

            if (_pcode == 1)
                return 0.0;

            query = "SELECT a.packqty, a.hmh_pack_price " +
                    "FROM product_m AS a " +
                    "WHERE a.code = " + _pcode;

            dtProduct = _db.GetDataTable(query, true, true);

            if (dtProduct == null) return 0.0;
            if (dtProduct.Rows.Count == 0) return 0.0;

            // Both columns are parsed from text, so a null value becomes an empty string and the
            // Parse call throws FormatException.
            intPackQty = int.Parse(dtProduct.Rows[0]["packqty"].ToString());
            dHmhPackPrice = double.Parse(dtProduct.Rows[0]["hmh_pack_price"].ToString());

            // Only whole packs count: quantity is truncated to long and divided by the pack size,
            // and the remainder is dropped. Quantity 25 with pack 12 and pack price 300 gives 2
            // packs and 600; a pack size of 0 gives 0.
            if (intPackQty == 0)
            {
                quotient = 0.0;
            }
            else
            {
                long remainder;
                quotient = Math.DivRem((long)_qty, (long)intPackQty, out remainder);
            }

            return quotient * dHmhPackPrice;
        }

        /// <summary>
        /// 이벤트 할인금액을 구합니다.
        /// </summary>
        /// <param name="_sEventName">이벤트 명칭</param>
        /// <param name="_pcode">품목코드</param>
        /// <param name="_ocode">지점코드</param>
        /// <param name="_qty">수량</param>
        /// <param name="_sdate">거래일자</param>
        /// <returns></returns>
        public static double HanGetEventDc(Database _db, int _pcode, int _ocode, double _qty, DateTime _sdate, out string _sEventName)
        {
            _sEventName = string.Empty;

            double result = 0.0;
            string query;
            DataTable dtEvent = null;

            // Joins each event to its office and product links and keeps visible events for this
            // branch and product. The query has no ORDER BY, so when several events match, the
            // first row returned that covers the date wins.
            query = "SELECT";
            query += " a.name, a.start_date, a.end_date, c.price";
            query += " FROM han_event_dc AS a";
            query += " INNER JOIN han_event_x_office AS b ON a.nidx = b.nidx";
            query += " INNER JOIN han_event_x_product AS c ON a.nidx = c.nidx";
            query += " WHERE";
            query += " a.hidden = 0";                                  // 삭제되지 않았고,
            query += " AND b.ocode = " + _ocode;                // 입력된 지점코드에 해당되며,
            query += " AND c.pcode = " + _pcode;                // 입력된 제품코드에 해당되는 것을...

            dtEvent = _db.GetDataTable(query, true, false);

            if (dtEvent != null && dtEvent.Rows.Count > 0)
            {
                int i = 0;

                foreach (DataRow eventRow in dtEvent.Rows)
                {
                    // '#기간검사 할 필요가 있으면..
                    if (_sdate != DateTime.MinValue)
                    {
                        DateTime dtpStart, dtpEnd;

                        // A deal date of DateTime.MinValue skips every row, giving 0. Null bounds
                        // are open-ended and both bounds inclusive, as in GetSpecialPrice.
                        dtpStart = (eventRow["start_date"] == DBNull.Value) ? DateTime.MinValue : (DateTime)eventRow["start_date"];
                        dtpEnd = (eventRow["end_date"] == DBNull.Value) ? DateTime.MaxValue : (DateTime)eventRow["end_date"];

                        // '범위내에 있으면..
                        if (_sdate >= dtpStart && _sdate <= dtpEnd)
                        {
                            result = (double)eventRow["price"];
                            _sEventName = eventRow["name"].ToString();
                            i++;
                            break;
                        }
                    }
                }
            }

            // The per-unit event price is multiplied by quantity, so 150 per unit for 4 units
            // gives 600, and no match gives 0.
            result = result * _qty;
            return result;
        }

        /// <summary>
        /// 다음은 Auxilaries 쪽에서 사용되는 함수들...
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_sdate"></param>
        /// <param name="_ccode"></param>
        /// <param name="_fcode"></param>
        /// <param name="_custDcPct"></param>
        /// <param name="_price"></param>
        /// <param name="_tot"></param>
        /// <param name="_isApplyDcToPrice"></param>
        /// <returns></returns>
        public static double GetFixAllDiscount(Database _db, BizMode _bizMode, DateTime _sdate, int _ccode, int _fcode, double _custDcPct, double _price, double _tot, out bool _isApplyDcToPrice)
        {
            _isApplyDcToPrice = false;
            LastDcKind = DiscountKind.NONE;

            // Follows the first GetAllDiscount overload without the special-price step: the rate
            // comes from GetCustFixDc, then either a discounted unit price flagged through
            // _isApplyDcToPrice or a discount amount on _tot.
            if (_fcode == 1) return 0.0;

            double result = 0.0;
                       
            double jbrate2 = GetCustFixDc(_db, _bizMode, _ccode,_fcode, _custDcPct);
            if (jbrate2 != 0.0)
            {
                if (GVar.ConfigDB.OptUseCustDcToPrice)
                {
                    _isApplyDcToPrice = true;

                    // 할인소수점처리 적용...
                    result = DcRoundUpDown(_price * (jbrate2 / 100.0), GVar.ConfigDB.OptPriceDecNum);
                    if (_bizMode == BizMode.SALE)
                    {
                        result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                    }

                    _price -= result;
                    return _price;
                }

                // 할인소수점처리 적용
                result = DcRoundUpDown(_tot * (jbrate2 / 100.0), GVar.ConfigDB.OptAmtDecNum);
                if (_bizMode == BizMode.SALE)
                {

                    result = DiscountRoundUpDown(result);   // 할인원단위자리수 할인원단위처리
                }
            }

            return result;
                    
                    
        }

        /// <summary>
        /// 매출/매입 전표 생성 프로세스에 품목별로 적용되는 할인에 대해 처리 하는 코드
        /// </summary>
        public static double GetCustFixDc(Database _db, BizMode _bizMode, int _ccode, int _fcode, double _custDcPct = -1.0)
        {             
            // Works like GetBatchDc. The query reads the same customer buy or sale rate, so _fcode
            // only decides the early exit and never selects the rate.
            LastDcKind = DiscountKind.NONE;
            if (_fcode == 1)
                return 0.0;

            if (_custDcPct == -1.0)
            {
                string tempStr = string.Format("select {0} from customers where code = {1}", (_bizMode == BizMode.BUY) ? "buy_dcrate" : "sale_dcrate", _ccode);
                _custDcPct = Convert.ToDouble(_db.ExecuteScalar(tempStr, false));
            }

            if (_custDcPct != 0.0)
            {
                LastDcKind = DiscountKind.CUSTOMER_DC;
                return _custDcPct;
            }

            return 0.0;

        }
        #endregion



        #region 가격 정보가 저장된 테이블이 비었는가에 대한 별도의 처리 부분

        /// <summary>
        /// 특정 테이블이 비었는가를 체크 합니다.
        /// </summary>
        public static class EmptyChecker
        {

            /// <summary>
            /// Enum order matches TableNames order, and the integer value indexes the arrays, so
            /// the two lists must stay aligned.
            /// </summary>
            public enum CheckTables { EventPrice, SpecialPrice, MultiPrice, SpecialDc, ProductCategoryDc };

            /// <summary>
            /// Set once in the static constructor from the number of table names.
            /// </summary>
            private static readonly int TABLE_COUNT;

            private static string[] TableNames;
            private static bool[] IsEmptyTables;
            /// <summary>
            /// DateTime.MinValue in slot 0 marks that Check has never run.
            /// </summary>
            private static DateTime[] LastCheckTimes;

            /// <summary>
            /// Every table starts marked not empty with no check time, so IsEmpty reports "not
            /// empty" until Check runs or SetIsEmptyValue changes a flag.
            /// </summary>
            static EmptyChecker()
            {
                TableNames = new string[] { "event_price", "special_price", "multi_price", "special_dc", "product_category_dc" };
                TABLE_COUNT = TableNames.Length;

                IsEmptyTables = new bool[TABLE_COUNT];
                LastCheckTimes = new DateTime[TABLE_COUNT];
            }

            /// <summary>
            /// 전체 테이블을 비었는가를 체크합니다.
            /// </summary>
            public static void Check()
            {
                // The first run probes every table; later runs probe only tables currently marked
                // empty, so a table marked non-empty keeps that flag until SetIsEmptyValue changes
                // it.
                var isFirst = LastCheckTimes[0] == DateTime.MinValue;

                StringBuilder sbQuery = new StringBuilder();
                for (int i = 0; i < TABLE_COUNT; i++)
                {
                    if (isFirst || IsEmptyTables[i])
                    {
                        // One UNION ALL query of EXISTS probes checks every selected table in a
                        // single round trip, for example SELECT 0 AS id, EXISTS(SELECT 1 FROM
                        // event_price) AS is_exist UNION ALL SELECT 2, EXISTS(SELECT 1 FROM
                        // multi_price).
                        if (sbQuery.Length == 0)
                            sbQuery.AppendFormat("SELECT {0} AS id, EXISTS(SELECT 1 FROM {1}) AS is_exist", i, TableNames[i]);
                        else
                            sbQuery.AppendFormat(" UNION ALL SELECT {0}, EXISTS(SELECT 1 FROM {1})", i, TableNames[i]);
                    }
                }
                
                // Nothing to probe when no table is marked empty after the first run.
                if (sbQuery.Length == 0) return;

                // Uses the global GVar.Db connection, not a database passed by the caller.
                DataTable result = GVar.Db.GetDataTable(sbQuery.ToString(), true, false);
                foreach (DataRow eachRow in result.Rows)
                {
                    int id = Convert.ToInt32(eachRow[0]);
                    // EXISTS yields 1 or 0, and a value below 1 marks the table empty; every
                    // probed table gets a fresh check time.
                    IsEmptyTables[id] = Convert.ToInt32(eachRow[1]) < 1;

                    LastCheckTimes[id] = DateTime.Now;
                }
            }

            /// <summary>
            /// 지정된 테이블이 비었는가를 체크 합니다.
            /// </summary>
            /// <param name="_tblId">테이블 번호 (TableNames 배열 0번트 부터 시작)</param>
            public static bool IsEmpty(CheckTables _tblId)
            {
                // Only tables cached as empty are re-probed, and only once ten minutes have passed
                // since their last check; a table marked non-empty is answered from the cache.
                if (IsEmptyTables[(int)_tblId])         // 비어있다고 되어 있으면, 
                {
                    if (DateTime.Now.Subtract(LastCheckTimes[(int)_tblId]).TotalMinutes >= 10)          // 10분이 지난 경우 쿼리 재검색...
                    {
                        // Check re-probes every table marked empty, not just the one asked about.
                        Check();
                    }
                }

                return IsEmptyTables[(int)_tblId];
            }

            /// <summary>
            /// 강제로 특정 인덱스의 비어 있음 여부를 변경합니다.
            /// </summary>
            /// <param name="_tblId"></param>
            /// <param name="_isEmpty"></param>
            public static void SetIsEmptyValue(CheckTables _tblId, bool _isEmpty)
            {
                // Lets callers update the cache after writing to a table; stamping the time means
                // an empty mark lasts another ten minutes before IsEmpty re-probes.
                IsEmptyTables[(int)_tblId] = _isEmpty;
                LastCheckTimes[(int)_tblId] = DateTime.Now;
            }
        }

        #endregion

    }
}
