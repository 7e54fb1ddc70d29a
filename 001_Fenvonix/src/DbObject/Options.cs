/*
 * Holds the application's option settings, read from the options table of name/value text rows.
 * LoadAllOptions fills a dictionary cache with every row and then parses chosen keys into typed
 * public fields, so those fields reflect the table only after it has run. GetValue reads either
 * the cache or, on request, the table directly, and records whether the returned text matched the
 * caller's default. SetValue and DeleteKey write the table and then keep the cache in step. Static
 * helpers resolve the latest opening-balance month from the shared LastBeginMonth, and
 * GetQtyStringFormat builds a numeric format string from the quantity decimal setting.
 */
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Data.Common;
using System.Text;
using Fenvonix.Modules;
using System.Collections.Generic;
using System.Windows;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Implements IConfigManager over the options table. The typed fields below keep their initial
    /// values until LoadAllOptions assigns them, and each keeps its previous value when its stored
    /// text fails to parse.
    /// </summary>
    public class Options : IConfigManager
    {
        #region 전역변수
        private Database m_db;
        /// <summary>
        /// Cache of optname to optvalue text. LoadAllOptions fills it, and SetValue and DeleteKey
        /// keep it in step. GetValue reads from it unless a real-time lookup is requested.
        /// </summary>
        private Dictionary<string, string> m_data;

        public int OptPayDate;
        public int OptPayUnit;
        public bool OptPayChangeGookMinSet;
        public bool Opt4BohumAutoSet;
        public bool OptOtherTaxAutoSet;
        public int OptWorkTime;
        public int OptQtyDecNum;
        public int OptPriceDecNum;
        public int OptAmtDecNum;
        public int OptWgtDecNum;
        public bool OptUseSpecialPrice;
        public int OptSpecialPriceType;
        public bool OptUseSpecialDc;
        public int OptSpecialDcInputType;
        public int OptDcApplyAmtType;
        public bool OptUseCustDcToPrice;
        public bool OptUseSpPriceAndBatchDC;
        public bool OptUseSpPriceTermMsgDC;
        public int g_iSpPriceTermMsgDC;
        public bool OptUseMultiPriceAndBatchDC;
        public int OptPriceInputType;
        public bool OptPricePercentAlert;
        public bool OptFixUserStore = false;
        public bool OptFixUserStoreAdmin = false;
        public bool OptLowPriceAlarm = false;
        public bool OptLowPriceAlarmBuy = false;
        public bool OptLowPriceAlarmBase = false;
        public bool OptCngBasicUnit_Buy = false;
        public bool OptCngBasicUnit_BuyOrd = false;
        public bool OptCngBasicUnit_Sale = false;
        public bool OptCngBasicUnit_SaleOrd = false;
        public bool OptCngBasicUnit_Estimate_Ext = false;
        public bool OptCngBasicUnit_Special_SaleExt = false;
        public bool OptCngBasicUnit_Special_BuyExt = false;
        public bool OptAllowTStop = false;
        public int g_iMPriceSelection = 0;
        public int g_iMPriceSelectionOnPos = 0;
        public int g_iMPriceSelectionOnPosBaseCust = 0;
        public int OptBarcodeAutoLen = 6;
        public int OptTaxRoundType = 0;
        public int OptProfitFormulaType = 0;
        public int OptStockAlert = 3;
        public int OptDecStandard = 0;   // 원단위기준설정
        public int g_iMultiPriceNo;

        public bool OptLoadplaceByStore = false;

        /// <summary>
        /// Static, so every Options instance shares it and the static GetLastBeginMonth helpers
        /// read it. It holds six-digit yyyyMM text, and "000000" means no opening month is
        /// registered.
        /// </summary>
        public static string LastBeginMonth = "000000";
        public MultiPriceBaseType BuyMultiPriceBaseType;
        public MultiPriceBaseType SaleMultiPriceBaseType;
        /// <summary>
        /// Stays at 1900-01-01 when the stored value is missing or is not a parseable date.
        /// </summary>
        public DateTime LastClosingDate = new DateTime(1900, 1, 1);

        public bool OptBoxInput = false;
        public bool OptLockAmount = false;

        public string OptCountry = "KR";

        /// <summary>
        /// Backing value for OptVatPercent. Writing it directly would leave VAT_C and SUPPLY_C
        /// unchanged.
        /// </summary>
        private double vatPercent = 10;
        /// <summary>
        /// Setting the percent also derives the two coefficients, e.g. 10 gives VAT_C 0.1 and
        /// SUPPLY_C 1.1. The setter is the only place they are assigned, so both read 0 until it
        /// first runs, even though vatPercent starts at 10.
        /// </summary>
        public double OptVatPercent
        {
            set
            {
                vatPercent = value;
                VAT_C = value / 100;
                SUPPLY_C = 1.0 + VAT_C;
            }

            get
            {
                return vatPercent;
            }
        }
        public double SUPPLY_C { get; private set; }              // (단가 * 수량) 의 단가가 부가세를 포함한 경우의 계산 계수, (1 + 부가세비율)
        public double VAT_C { get; private set; }                 // (단가 * 수량) 의 단가가 부가세를 포함한 경우의 계산 계수

        public bool OptReturnStoreHouseUse = false;         // 자동입고창고등록구분    반품시 창고에 자동등록 할 것인지
        public int OptReturnStoreHouseCode = 1;        // 자동입고창고등록코드    본사창고, 매장창고
        public bool OptUseStockShare = false;               // 판매사업장과 구매사업장 재고를 공유
        public bool OptReturnStoreHouseUseNoMsg = false;     // 반품창고 등록시 MSG 생략

        /** 신용카드대금청구고객ID. 매입과 정비 두 개로 관리 된다. */
        public string g_sCardAccount_Buy;
        public string g_sCardAccount_Sale;

        public bool OptRealBalanceYn = false; // 실시간잔액여부

        public bool OptLockTaxedSale = false; //정비 세금발행건 잠금

        public bool OptRepairCollectYn = false; // 점검 수집 여부

        public bool OptPosSettingScroll = false;

        public bool OptEtaxOnlyYn = false; // 홈택스 연동 시 전자세금계산서만 가능하도록

        public bool OptSaleOfficeBigoYn = false;  //정비 저장 시 적요 내역 남길지

        public bool OptStockCurrentOutDontMove = false; // 재고이동시 해당 진열장 재고가 0보다 적을경우 이동할 수 없게끔
        public int OptMailCap = 5;                        // 메일전송시 첨부파일 용량 체크사항

        public bool OptSearchSpaceCut = false;  // 검색시 띄어쓰기 구분

        public bool OptOverCompSn = false;  //해외사업자입력여부

        public bool OptCustLock_Buy = false;
        public bool OptCustLock_BuyOrd = false;
        public bool OptCustLock_Sale = false;
        public bool OptCustLock_SaleOrd = false;
        public int OptCustLockTime = 1;

        public bool Opt64BitSyncPosUseYn = false;

        #region addOn
        public bool AddonCustShare = false;
        public bool AddonAutoBuyOrder = false;
        public bool AddonCMSLink = false;
        public int OptDcRateType = 0;                  // 공계세율
        public bool AddonHomeTax = false;
        public bool AddonOfficesDirector = false;
        public bool AddonPointManage = false;
        public int g_iCCode2MAXLength = 20;             //거래처코드 최대자릿수
        public bool AddonSaleTaxBatchYn = false;        //정비 세금계산서 일괄
        public bool AddonLedgerReportMultiEmail = false;
        public bool AddonUserLog = false;
        public bool AddonAutoCRCardRecv = false;
        public bool AddonCopyCustomer = false;
        public bool AddonBundleDisCount = false;
        public bool AddonCardBuyReport = false;
        public bool AddonCardSaleReport = false;
        public bool AddonElectronSign = false;          //전자서명기능
        public bool OptAutoCalMoveAvgYN = false;         //이동평균원가계산 자동금액적용
        public string OptAutoCalMoveAvgTime = "1900-01-01";     //이동평균원가계산 조회시간
        public int OptAmtOneRoundType = 0;            //공급가액원단위반올림처리
        public int OptTaxOneRoundType = 0;            //부가세원단위반올림처리
        public int OptVatTypeFix = 0;                  // 부가세구분고정(사용안함,FI,SO 고정), 0,1,2
        public bool AddonChangeReturnDate = false;        // 반품일자변경
        public bool AddonRowMove = false;                  //행이동 개발견적서에서만 작동합니다.
        public bool AddonRecvExcel = false;                //입금 엑셀 가져오기 사용
        public bool AddonSaleInvoiceYn = false;           //송장출력
        public bool AddonOfficeCustomerBalanceManage = false;   // 거래처별 잔액관리 여부
        public bool AddonMesLink = false;                       // 매장PC(카드결제기)와 mes 연동 여부
        public bool AddonStoreGroup = false;                    // 그룹별 진열장 별도 관리 파일 미들웨어 버전
        #endregion

        #region 포인트
        public bool UsePoint = false;
        public int PointType = 0;                // "고정적립","적립률적립","적립률적립(절사)"
        public double PointCashRate = 0;              // 현금구매시 포인트 적립률
        public double PointCardRate = 0;              // 카드구매시 포인트 적립률
        #endregion
        #endregion

        /// <summary>
        /// Result flag of the most recent GetValue call. It is true when the key was missing or
        /// when its stored text equalled the default passed in.
        /// </summary>
        private bool m_IsLastValueDefault = true;

        public Options(Database _db)
        {
            m_db = _db;
            m_data = new Dictionary<string, string>();
        }

        #region 기초자료 읽어오기

        /// <summary>
        /// Rebuilds the cache from the whole options table, then parses each known key into its
        /// field. It returns false, leaving the fields as they were, when the reader cannot be
        /// opened or reading throws. Duplicate optname rows make Dictionary.Add throw, which also
        /// ends in false with a partly filled cache.
        /// </summary>
        public bool LoadAllOptions()
        {
            DbDataReader dr;

            // 기초자료 옵션 가져오기
            string sSql = "SELECT optname, optvalue FROM options";

            // Cleared first so keys already deleted from the table don't linger from an earlier
            // load.
            m_data.Clear();
            try
            {
                // A reader failure returns false before any field is parsed, leaving the cache
                // empty after the Clear above.
                if (!m_db.ExecuteReader(sSql, out dr))
                    return false;
                while (dr.Read())
                {
                    m_data.Add(dr[0].ToString(), dr[1].ToString());
                }
                dr.Dispose();
            }
            catch (Exception err)
            {
                GMod.ExceptionCommon(err);
                return false;
            }

            int i;
            double dTmp;

            //////////////////////
            // 응용프로그램에 따라 실시간적으로 바뀌는 옵션은 여기서 처리
            // 모든 값은 문자열로 object 안에 저장되어 있으므로 적절히 형 변환해서 중복 연산을 하지 않도록 한다.
            if (int.TryParse(GetValue("수량소수점수", "0"), out i)) OptQtyDecNum = i;
            // Pattern for the lines below: a key missing from the cache yields its default text.
            // When the text fails to parse, the field keeps its current value. Boolean fields
            // become true only for the integer 1, so 2 or -1 read as false.
            if (int.TryParse(GetValue("단가소수점수", "0"), out i)) OptPriceDecNum = i;
            if (int.TryParse(GetValue("금액소수점수", "0"), out i)) OptAmtDecNum = i;
            if (int.TryParse(GetValue("무게소수점수", "2"), out i)) OptWgtDecNum = i;
            if (int.TryParse(GetValue("특별단가사용", "1"), out i)) OptUseSpecialPrice = (i == 1);
            if (int.TryParse(GetValue("특별단가적용방식", "0"), out i)) OptSpecialPriceType = i;
            if (int.TryParse(GetValue("특별DC사용", "1"), out i)) OptUseSpecialDc = (i == 1);
            if (int.TryParse(GetValue("전표DC입력방식", "0"), out i)) OptSpecialDcInputType = i;
            if (int.TryParse(GetValue("DC계산금액필드", "0"), out i)) OptDcApplyAmtType = i;
            if (int.TryParse(GetValue("일괄DC적용방식", "0"), out i)) OptUseCustDcToPrice = (i == 1);
            if (int.TryParse(GetValue("특별단가거래처할인", "0"), out i)) OptUseSpPriceAndBatchDC = (i == 1);
            if (int.TryParse(GetValue("특별단가적용기간메세지", "0"), out i)) OptUseSpPriceTermMsgDC = (i == 1);
            if (int.TryParse(GetValue("부가세반올림처리", "0"), out i)) OptTaxRoundType = i;
            if (int.TryParse(GetValue("공급가액원단위반올림처리", "0"), out i)) OptAmtOneRoundType = i;
            if (int.TryParse(GetValue("부가세원단위반올림처리", "0"), out i)) OptTaxOneRoundType = i;
            if (int.TryParse(GetValue("부가세구분고정", "0"), out i)) OptVatTypeFix = i;
            if (int.TryParse(GetValue("전표단가입력방식", "0"), out i)) OptPriceInputType = i;
            if (int.TryParse(GetValue("전표단가입력방식알림", "0"), out i)) OptPricePercentAlert = (i == 1);
            if (int.TryParse(GetValue("사용자기본창고고정", "0"), out i)) OptFixUserStore = (i == 1);
            if (int.TryParse(GetValue("사용자기본창고고정_관리자", "0"), out i)) OptFixUserStoreAdmin = (i == 1);
            if (int.TryParse(GetValue("정비가낮을경우알림", "0"), out i)) OptLowPriceAlarm = (i == 1);
            if (int.TryParse(GetValue("매입가낮을경우알림", "0"), out i)) OptLowPriceAlarmBuy = (i == 1);
            if (int.TryParse(GetValue("기준가낮을경우알림", "0"), out i)) OptLowPriceAlarmBase = (i == 1);
            if (int.TryParse(GetValue("기초단가변경Buy", "0"), out i)) OptCngBasicUnit_Buy = (i == 1);
            if (int.TryParse(GetValue("기초단가변경BuyOrd", "0"), out i)) OptCngBasicUnit_BuyOrd = (i == 1);
            if (int.TryParse(GetValue("기초단가변경Sale", "0"), out i)) OptCngBasicUnit_Sale = (i == 1);
            if (int.TryParse(GetValue("기초단가변경SaleOrd", "0"), out i)) OptCngBasicUnit_SaleOrd = (i == 1);
            if (int.TryParse(GetValue("기초단가변경Estimate제외", "0"), out i)) OptCngBasicUnit_Estimate_Ext = (i == 1);
            if (int.TryParse(GetValue("기초단가변경특별단가제외Sale", "0"), out i)) OptCngBasicUnit_Special_SaleExt = (i == 1);
            if (int.TryParse(GetValue("기초단가변경특별단가제외Buy", "0"), out i)) OptCngBasicUnit_Special_BuyExt = (i == 1);
            if (int.TryParse(GetValue("기능제한_거래중지", "0"), out i)) OptAllowTStop = (i == 1);
            if (int.TryParse(GetValue("다중단가선택창", "0"), out i)) g_iMPriceSelection = i;
            if (int.TryParse(GetValue("다중단가선택창POS", "0"), out i)) g_iMPriceSelectionOnPos = i;
            if (int.TryParse(GetValue("다중단가선택창POS기본고객", "0"), out i)) g_iMPriceSelectionOnPosBaseCust = i;
            if (int.TryParse(GetValue("바코드자동생성길이", "6"), out i)) OptBarcodeAutoLen = i;
            if (int.TryParse(GetValue("이익률계산방식", "0"), out i)) OptProfitFormulaType = i;
            if (int.TryParse(GetValue("적정재고부족알림", "3"), out i)) OptStockAlert = i;
            // Any integer is cast to the enum without a range check, so values outside the defined
            // members are kept as they are.
            if (int.TryParse(GetValue("다중단가계산기준Buy", "0"), out i)) BuyMultiPriceBaseType = (MultiPriceBaseType)i;
            if (int.TryParse(GetValue("다중단가계산기준Sale", "0"), out i)) SaleMultiPriceBaseType = (MultiPriceBaseType)i;

            //최종기초년월
            LastBeginMonth = GetValue("최종기초년월", "000000");

            //최종마감일자
            if (!DateTime.TryParse(GetValue("최종마감일자", "1900-01-01"), out LastClosingDate))
            {
                // Reached when the stored text is not a date. TryParse has already set the out
                // field to DateTime.MinValue, so it is reset to the usual fallback here.
                LastClosingDate = new DateTime(1900, 1, 1);
            }

            if (int.TryParse(GetValue("박스직접입력", "0"), out i)) OptBoxInput = (i == 1);
                        
            g_sCardAccount_Buy = GetValue("신용카드계정과목(매입)", "25300").ToString();
            g_sCardAccount_Sale = GetValue("신용카드계정과목(정비)", "12000").ToString();

            // This key defaults to 1, as do the keys read at the other "1" defaults below. Those
            // settings are therefore on unless the table stores another value.
            if (int.TryParse(GetValue("실시간잔액여부", "1"), out i)) OptRealBalanceYn = (i == 1); // 실시간잔액여부

            if (int.TryParse(GetValue("계산서발행정비잠금", "0"), out i)) OptLockTaxedSale = (i == 1);       //정비 세금발행건 잠금
            // Add-on flags in this method are enabled only when the stored integer equals one
            // specific number for that key. Any other value, including the default 0, leaves them
            // false.
            if (int.TryParse(GetValue("addon_포인트관리", "0"), out i)) AddonPointManage = i == 931745;       //포인트사용

            if (int.TryParse(GetValue("공급가입력잠금", "0"), out i)) OptLockAmount = (i == 1);      //공급가액 수정 금지

            if (int.TryParse(GetValue("반품창고자동등록", "0"), out i)) OptReturnStoreHouseUse = (i == 1);          // 반품창고자동등록 구분
            if (int.TryParse(GetValue("반품창고코드", "1"), out i)) OptReturnStoreHouseCode = i;            // 자동 생성할 반품 창고코드
            if (int.TryParse(GetValue("반품창고자동등록메세지생략", "0"), out i)) OptReturnStoreHouseUseNoMsg = (i == 1);  // 반품창고 자동등록 메세지 생략여부

            if (int.TryParse(GetValue("사업장재고공유", "0"), out i)) OptUseStockShare = (i == 1);      // 매출사업장의 재고와 매입사업장의 재고를 공유할 것인지 설정, 매출사업장의 재고를 사용.

            //전자발행만가능
            if (int.TryParse(GetValue("전자발행만가능", "0"), out i)) OptEtaxOnlyYn = (i == 1);
            //정비저장시 적요 남길지 옵션
            if (int.TryParse(GetValue("사업장입출고비고남기기", "0"), out i)) OptSaleOfficeBigoYn = (i == 1);

            if (int.TryParse(GetValue("다중단가거래처할인", "1"), out i)) OptUseMultiPriceAndBatchDC = (i == 1);

            //할인원단위기준설정
            if (int.TryParse(GetValue("할인원단위기준설정", "0"), out i)) OptDecStandard = i;

            //재고이동시재고없는경우이동불가
            if (int.TryParse(GetValue("재고이동시재고없는경우이동불가", "0"), out i)) OptStockCurrentOutDontMove = (i == 1);

            //메일전송첨부파일용량(MB)
            if (int.TryParse(GetValue("메일전송첨부파일용량(MB)", "5"), out i)) OptMailCap = i;

            // 국가
            OptCountry = GetValue("국가", "KR");

            // 부가세율
            if (double.TryParse(GetValue("부가세율", "10"), out dTmp))
            {
                // Assigned through the property so VAT_C and SUPPLY_C are recomputed. Unparseable
                // text falls back to 10 percent.
                OptVatPercent = dTmp;
            }
            else
            {
                OptVatPercent = 10;
            }           
            

            if (int.TryParse(GetValue("점검복구대상수집여부", "1"), out i)) OptRepairCollectYn = (i == 1);

            if (int.TryParse(GetValue("검색시띄어쓰기로구분", "0"), out i)) OptSearchSpaceCut = (i == 1);

            if (int.TryParse(GetValue("해외사업자번호입력여부", "0"), out i)) OptOverCompSn = (i == 1);

            #region 이동평균원가
            if (int.TryParse(GetValue("자동원가계산_이동평균사용", "1"), out i))
                OptAutoCalMoveAvgYN = (i == 1);
            // Kept as raw text; it is not parsed as a date.
            OptAutoCalMoveAvgTime = GetValue("자동원가계산_이동평균체크시간", "1900-01-01").ToString();
            #endregion


            #region TL 전표동시등록금지 체크옵션
            if (int.TryParse(GetValue("전표동시등록차단Buy", "0"), out i))
                OptCustLock_Buy = (i == 1);
            if (int.TryParse(GetValue("전표동시등록차단BuyOrd", "0"), out i))
                OptCustLock_BuyOrd = (i == 1);
            if (int.TryParse(GetValue("전표동시등록차단Sale", "0"), out i))
                OptCustLock_Sale = (i == 1);
            if (int.TryParse(GetValue("전표동시등록차단SaleOrd", "0"), out i))
                OptCustLock_SaleOrd = (i == 1);
            #endregion

            #region TL 64비트대응POS사용
            if (int.TryParse(GetValue("64비트대응POS사용", "0"), out i))
                Opt64BitSyncPosUseYn = (i == 1);
            #endregion

            // When the key is missing this yields 10, so after loading the lock time is 10 rather
            // than the field's initial 1, unless the table stores another value.
            if (int.TryParse(GetValue("전표동시등록차단시간", "10"), out i))
                OptCustLockTime = i;

            if (int.TryParse(GetValue("addon_사용자로그기록", "0"), out i)) AddonUserLog = i == 214778;

            if (int.TryParse(GetValue("거래처관리코드길이", "20"), out i)) g_iCCode2MAXLength = i;

            if (int.TryParse(GetValue("addon_국세청홈텍스연동", "0"), out i)) AddonHomeTax = i == 190424;

            if (int.TryParse(GetValue("addon_총판관리옵션", "0"), out i)) AddonOfficesDirector = i == 190426;
            if (int.TryParse(GetValue("addon_정비세금계산서일괄", "0"), out i)) AddonSaleTaxBatchYn = i == 960707;
            if (int.TryParse(GetValue("addon_원장다중메일", "0"), out i)) AddonLedgerReportMultiEmail = i == 210112;
            if (int.TryParse(GetValue("addon_묶음할인", "0"), out i)) AddonBundleDisCount = i == 210504;
            if (int.TryParse(GetValue("addon_카드매입내역조회", "0"), out i)) AddonCardBuyReport = i == 210614;
            if (int.TryParse(GetValue("addon_카드입금내역조회", "0"), out i)) AddonCardSaleReport = i == 210615;
            if (int.TryParse(GetValue("addon_거래처복사", "0"), out i)) AddonCopyCustomer = i == 220502;

            if (int.TryParse(GetValue("addon_반품일자변경", "0"), out i)) AddonChangeReturnDate = i == 230119;

            if (int.TryParse(GetValue("addon_전표행이동", "0"), out i)) AddonRowMove = i == 230921;

            if (int.TryParse(GetValue("addon_입금엑셀가져오기", "0"), out i)) AddonRecvExcel = i == 240110;

            if (int.TryParse(GetValue("addon_정비자료송장출력", "0"), out i)) AddonSaleInvoiceYn = i == 240311;

            //적재위치창고별표기
            if (int.TryParse(GetValue("적재위치창고별표기", "0"), out i)) OptLoadplaceByStore = (i == 1);

            //포인트공용화
            // 거래처포인트기본적립방식
            if (int.TryParse(GetValue("거래처포인트기본적립방식", "0"), out i)) UsePoint = (i != 0);
            // Reads the same key as the line above. Any nonzero value turns UsePoint on, and the
            // same number becomes PointType.
            if (int.TryParse(GetValue("거래처포인트기본적립방식", "0"), out i)) PointType = i;
            // 거래처포인트기본적립률_현금
            if (double.TryParse(GetValue("거래처포인트기본적립률_현금", "0"), out dTmp)) PointCashRate = dTmp;
            // 거래처포인트기본적립률_카드
            if (double.TryParse(GetValue("거래처포인트기본적립률_카드", "0"), out dTmp)) PointCardRate = dTmp;

            return true;
        }

        /// <summary>
        /// Two-argument form used throughout loading. It always reads the cache, never the table.
        /// </summary>
        public string GetValue(string _key, string _defaultValue = "")
        {
            return GetValue(_key, _defaultValue, false);
        }

        /// <summary>
        /// _key로 된 키에 해당하는 config 값을 return받는다.
        /// 값이 없으면 _defaultValue을 대신 돌려준다.
        /// </summary>
        public string GetValue(string _key, string _defaultValue, bool _isRealTime = false)
        {
            // Reset on every call so IsLastValueDefault never reports a previous key's result.
            m_IsLastValueDefault = true; // 초기값은 항상 기본값을 쓴다고 가정한다

            if (_isRealTime)
            {
                string sOdbc;

                // The real-time path bypasses the cache and asks the table for the largest
                // optvalue of this name. The key is quote-escaped before being placed in the
                // condition, and the cache is not updated from this read.
                sOdbc = m_db.GetMaxData("options", "optvalue", "optname = '" + EscapeSql(_key) + "'", false);

                // An empty result is treated as missing, so a stored empty value also returns the
                // default.
                if (sOdbc == string.Empty)
                    return _defaultValue;

                m_IsLastValueDefault = sOdbc == _defaultValue;
                return sOdbc;
            }
            else
            {
                // Cache path: a missing key returns the default and leaves the flag true. For a
                // found key the flag is true only if the text equals the default, e.g. stored "0"
                // with default "0" counts as default.
                if (!m_data.TryGetValue(_key, out string sValue))
                    return _defaultValue;

                m_IsLastValueDefault = sValue == _defaultValue;
                return sValue;
            }
        }

        /// <summary>
        /// Reports on the last GetValue call made on this instance, so it must be read right after
        /// the call it refers to.
        /// </summary>
        public bool IsLastValueDefault()
        {
            return m_IsLastValueDefault;
        }

        /// <summary>
        /// 주어진 _key 값이 존재하지 않을 경우 새로 만들고
        /// 값이 있을경우 수정한다.
        /// </summary>
        public bool SetValue(string _key, string _value)
        {
            // Upserts one option: an existing optname row is updated, otherwise a new row is
            // inserted. The cache changes only after the statement reports at least one affected
            // row, so a false return leaves the cache as it was.
            string sMakeValue = string.Empty, sSql;
            StringBuilder sbSql;

            // make Insert SQL
            if (m_db.IsExistRow("options", string.Format("optname='{0}'", EscapeSql(_key))))
            {
                sbSql = new StringBuilder();
                sSql = "UPDATE options SET ";

                // The value is appended through the database helper, while the key in the WHERE
                // clause is escaped here.
                m_db.UpdateAppendA(sbSql, "optvalue", _value);

                sbSql.AppendFormat(" WHERE optname = '{0}'", EscapeSql(_key));
                sSql += sbSql.ToString();
                if (m_db.ExecuteNonQuery(sSql) <= 0)
                    return false;
            }
            else
            {
                sbSql = new StringBuilder();
                sSql = "INSERT INTO options (optname, optvalue) VALUES (";

                m_db.InsertAppendA(sbSql, _key);
                m_db.InsertAppendA(sbSql, _value);

                sbSql.Append(")");
                sSql += sbSql.ToString();
                if (m_db.ExecuteNonQuery(sSql) <= 0)
                    return false;
            }

            //update memory data
            if (m_data.ContainsKey(_key))
            {
                m_data[_key] = _value;
            }
            else
            {
                m_data.Add(_key, _value);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 지정한 일자를 기준으로 마지막 기초 일자를 넘겨준다.
        /// 기준일자 없이 현재까지중 가장 크게 기초잡힌 년월을 넘겨준다.
        /// 없으면 0000-00 을 리턴한다.
        /// </summary>
        public static string GetLastBeginMonth(Database _db, DateTime _destDate)
        {
            //미등록경우
            if (LastBeginMonth == "000000")
                return "0000-00";

            // The target month as a yyyyMM integer, e.g. 2024-05-17 becomes 202405.
            int itargetDate = int.Parse(_destDate.ToString("yyyyMM"));
            string sSql, sResult;

            // A target of DateTime.MinValue, or one later than the registered month, returns the
            // registered month reformatted. With LastBeginMonth "202403" and target 202405, the
            // result is "2024-03".
            if (_destDate == DateTime.MinValue
                || itargetDate > int.Parse(LastBeginMonth))
            {
                return string.Format("{0}-{1}", LastBeginMonth.Substring(0, 4), LastBeginMonth.Substring(4, 2));
            }
            else
            {
                // Otherwise the latest opening month on or before the target is looked up. For
                // example, target 202312 with rows 202301 and 202406 gives "202301".
                sSql = string.Format("SELECT MAX(yyyymm) FROM customer_begin_balance WHERE yyyymm <= {0}", itargetDate);
                sResult = _db.ExecuteScalar(sSql, false);

                // Empty or "0" means no row qualified. Any other result is taken as six digits and
                // gets a dash after the year, so "202301" becomes "2023-01".
                if (sResult == string.Empty || sResult == "0")
                {
                    sResult = "0000-00";
                }
                else
                {
                    sResult = sResult.Insert(4, "-");
                }
                return sResult;
            }
        }

        /// <summary>
        /// 현재 데이터의 DBNAME 을 반환.
        /// </summary>
        /// <returns></returns>
        public string GetID()
        {
            // Returns the database name, not a value from the options table.
            return m_db.DbName;
        }

        #region 설정 항목 제거

        /// <summary>
        /// 설정 항목을 메모리와 테이블에서 삭제
        /// </summary>
        public void DeleteKey(string _configKey)
        {
            try
            {
                // Only keys present in the cache are deleted from the table; a key that exists
                // only in the table is left untouched. The cache entry is removed before the
                // DELETE runs, and exceptions go to GMod.ExceptionCommon instead of propagating.
                if (!m_data.ContainsKey(_configKey))
                    return;

                m_data.Remove(_configKey);

                DeleteConfigOneItem(_configKey);
            }
            catch (Exception err)
            {
                GMod.ExceptionCommon(err);
            }
        }

        /// <summary>
        /// 설정항목 하나 삭제
        /// </summary>
        private void DeleteConfigOneItem(string _configKey)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM options");
            sb.AppendFormat(" WHERE optname = '{0}'", EscapeSql(_configKey));

            // The affected row count is ignored, so deleting a row that is already gone raises no
            // error.
            m_db.ExecuteNonQuery(sb.ToString());
        }
        #endregion

        /// <summary>
        /// SQL 문자열 안에 넣을 값의 작은따옴표를 이스케이프한다.
        /// </summary>
        private static string EscapeSql(string _value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal, e.g. it's
            // becomes it''s. Null is returned unchanged.
            return _value == null ? _value : _value.Replace("'", "''");
        }

        /// <summary>
        /// 지정한 일자를 기준으로 마지막 기초 일자를 넘겨준다.
        /// 기준일자 없이 현재까지중 가장 크게 기초잡힌 년월을 넘겨준다.
        /// 없으면 0000-00 을 리턴한다.
        /// 사업장잔액
        /// </summary>
        public static string GetLastBeginMonthAtOffice(Database _db, DateTime _destDate)
        {
            //미등록경우
            if (LastBeginMonth == "000000")
                return "0000-00";

            // Resolves the month the same way as GetLastBeginMonth, but the fallback lookup reads
            // office_x_customer_begin_balance. The shortcut still compares against the shared
            // LastBeginMonth.
            int itargetDate = int.Parse(_destDate.ToString("yyyyMM"));
            string sSql, sResult;

            if (_destDate == DateTime.MinValue
                || itargetDate > int.Parse(LastBeginMonth))
            {
                return string.Format("{0}-{1}", LastBeginMonth.Substring(0, 4), LastBeginMonth.Substring(4, 2));
            }
            else
            {
                sSql = string.Format("SELECT MAX(yyyymm) FROM office_x_customer_begin_balance WHERE yyyymm <= {0}", itargetDate);
                sResult = _db.ExecuteScalar(sSql, false);

                if (sResult == string.Empty || sResult == "0")
                {
                    sResult = "0000-00";
                }
                else
                {
                    sResult = sResult.Insert(4, "-");
                }
                return sResult;
            }
        }

        /// <summary>
        /// 수량소수점자릿수에 맞춰서  stringBuilder포맷스트링을 작성
        /// </summary>
        public string GetQtyStringFormat()
        {
            // Builds a composite format with one optional '#' digit per configured decimal place.
            // A setting of 2 gives "{0:#,##0.##}", so 1234.5 prints as 1,234.5. Zero or a negative
            // setting gives "{0:#,##0}" with no decimal part.
            string _format = string.Empty;

            if(OptQtyDecNum>0)
            {
                _format += ".";

                for(int i=0;i< OptQtyDecNum;i++)
                {
                    _format += "#";
                }
            }
            return "{0:#,##0" + _format+"}";
        }
    }
}
