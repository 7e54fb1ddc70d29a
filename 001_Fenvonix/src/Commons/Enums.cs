namespace Fenvonix
{
    /// <summary>
    /// 저장 모드 (신규, 수정, 복사 ...)
    /// </summary>
    public enum SaveMode
    {
        NONE = 0,
        ADDNEW,
        EDIT,
        COPY,
        INIT
    }

    /// <summary>
    /// 거래 형태. 값은 buy_m/sale_m 등 테이블 배열의 인덱스이며 customers.biztype 에도 저장된다.
    /// </summary>
    public enum BizMode
    {
        BUY = 0,        // 매입
        SALE = 1,       // 정비(매출)
        BOTH = 2,       // 공통(매입+매출)
        Buy = BUY,
        PURCHASE = BUY,
        COMMON = BOTH
    }

    /// <summary>
    /// 자료의 입력 경로 (input_type, *_log.input_type 에 저장)
    /// </summary>
    public enum DataInputPath
    {
        NONE = 0,
        BASIC = 1,                  // 기본 입력
        BASIC_MOVE = 2,             // 전표 이동
        BASIC_DATE_CHANGE = 3,      // 일자 변경
        BASIC_CUST_CHANGE = 4,      // 거래처 변경
        BASIC_COPY = 5,             // 전표 복사
        BASIC_FIND = 6,             // 조회 화면에서 삭제
        BASIC_COMBINE = 7,          // 전표 합치기
        TAX_AUTO_SALE = 20,         // 세금계산서에서 자동 생성
        ORDER_EXPORT = 30,          // 예약(주문) 내보내기
        ORDER_DETAIL_TO_SALE = 31,  // 주문 상세 -> 정비
        RESERVE_DETAIL_TO_SALE = 32,// 예약 상세 -> 정비
        DEST_TO_SALE = 2,           // 확정 -> 정비: reserve_m.reserve_state 2 (정비중)
        DEST_TO_RECEIPT = 3         // 확정 -> 수납: reserve_m.reserve_state 3 (정비완료)
    }

    /// <summary>
    /// 품목의 과세 구분 (tax_type, tax_yn). 0 : 면세, 1 : 과세 (GVar.CodeName 의 TAX_MODE 이름 순서)
    /// </summary>
    public enum TaxType
    {
        FREE_TAX = 0,   // 면세
        NORMAL_TAX = 1, // 과세
        ZERO_TAX = 2    // 영세
    }

    /// <summary>
    /// 거래처의 부가세 계산 방식 (customers.vattype, cmbVattype 의 순서: 해당없음, 별도, 포함, 영세)
    /// </summary>
    public enum TaxCalculateType
    {
        NO_TAX = 0,     // VAT 규정 제외
        ADD_TAX = 1,    // VAT 별도
        INCLUDE = 2,    // VAT 포함
        ZERO_TAX = 3    // 영세
    }

    /// <summary>
    /// 전표 구분 (sale_d.slip_type). 폐기(11)는 재고에서 빠지고, 무상(20, 21, 22)은 금액을 다시 계산하지 않는다.
    /// </summary>
    public enum SaleType
    {
        Normal = 0,         // 정비중(일반)
        Sales = Normal,
        NORMAL_SALE = Normal,
        FIX_SALE = 1,       // 정비완료
        FIX_RETURN = 2,
        Cash = 3,
        Return = 10,        // 반품
        BuyReturn = Return,
        Discard = 11,       // 폐기
        Exchange = 12,      // 교환
        FreeMaterial = 20,  // 무상(자재)
        FreeOrderParts = 21,// 무상(주문부품)
        FreeSwap = 22       // 무상(교체)
    }

    /// <summary>
    /// 전표 구분의 분류 (GMod.GetSaleTypesCategory)
    /// </summary>
    public enum SaleTypesCategory
    {
        NormalCategory = 0,
        ReturnCategory,
        FreeCategory,
        PurchaseCategory
    }

    /// <summary>
    /// 원단위/소수점 처리 방법 (옵션 "할인원단위처리", "할인소수점처리"에 숫자로 저장)
    /// </summary>
    public enum RoundUpDownMethod
    {
        NONE = 0,       // 처리안함
        ROUND = 1,      // 반올림
        ROUNDUP = 2,    // 올림
        ROUNDDOWN = 3   // 버림
    }

    /// <summary>
    /// 다중단가의 계산 기준가 (옵션 "다중단가계산기준Buy/Sale": 0 매입가, 1 매출가, 2 기준가)
    /// </summary>
    public enum MultiPriceBaseType
    {
        BuyPrice = 0,
        SalePrice = 1,
        BasePrice = 2
    }

    /// <summary>
    /// 회계 전표 종류
    /// </summary>
    public enum AccountBookType
    {
        None = 0,
        DepositSlip,    // 입금전표
        PaymentVoucher, // 출금전표
        Credit,         // 대변
        CloseCr         // 마감(대변)
    }

    /// <summary>
    /// 차변/대변
    /// </summary>
    public enum AccountDrCrType
    {
        Debit = 0,
        Credit
    }

    /// <summary>
    /// 거래처 잠금 구분 (customer_lock.lock_type)
    /// </summary>
    public enum LockMode
    {
    }

    /// <summary>
    /// 결제 방법
    /// </summary>
    public enum PaymentType
    {
        CASH = 0,
        CREDIT_CARD,
        BANK_BOOK,
        BILL_NOTE,
        OTHER
    }

    /// <summary>
    /// 기본 검색 기간 (GVar.TermSettingItems 의 키: 1 오늘, 2 어제부터, 3 한달, 4 이번달)
    /// </summary>
    public enum TermSettingType
    {
        TODAY = 1,
        FROM_YESTERDAY = 2,
        ONE_MONTH = 3,
        THIS_MONTH = 4,
        LAST_MONTH = 5
    }

    /// <summary>
    /// 차량 출력 옵션 창의 모드
    /// </summary>
    public enum PrintDialogMode
    {
        WORKORD = 0,    // 작업지시서
        ESTIMATE,       // 견적서
        SERVICE,        // 정비내역
        WORK = WORKORD  // 작업지시서 화면(CarWorkOrdManageUC)이 부르는 이름
    }

    /// <summary>
    /// 0 : 메이커관리, 1 : 단위관리
    /// </summary>
    public enum ProductMakerOrUnit
    {
        MAKER_MANAGE = 0,
        MAKER_MANGE = MAKER_MANAGE,
        UNIT_MANAGE = 1
    }
}

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 권한분류 (조회/사용, 입력, 수정, 삭제)
    /// </summary>
    public enum AuthorityType
    {
        VIEW_OR_USE = 0,
        INPUT,
        EDIT,
        DEL
    }
}

namespace Fenvonix
{
    /// <summary>
    /// 입출금 구분 (receive/payment.dealtype): 0 현금, 1 카드, 2 통장, 3 어음, 4 상계
    /// </summary>
    public enum CashType : sbyte
    {
        CASH = 0,
        CARD = 1,
        BANK_DEPOSIT = 2,
        REQUisITION_PAPER = 3,
        ALL = 4
    }

    /// <summary>
    /// 작업 구분 (견적/작업지시 상세의 pstate)
    /// </summary>
    public enum PState
    {
        일반 = 0,
        판금,
        교환,
        도색,
        수리
    }

    /// <summary>
    /// ModFtpFile 의 첨부파일 종류 (1 주문: midx 기준, 2 공지, 3 일일공지)
    /// </summary>
    public enum ModFtpFile_isType
    {
        eOrder = 1,
        eNotice = 2,
        eDailyNotice = 3
    }

    /// <summary>
    /// account_cust.ccode_type (1 신용카드, 2 통장)
    /// </summary>
    public enum CustomerCcodeTypeType
    {
        CREDIT_CARD = 1
    }

    /// <summary>
    /// 수령/지급의 거래 구분 (receive/payment.dealtype): 4 상계 (계산서 발행건, 전표 창에서 고친다)
    /// </summary>
    public enum DealType
    {
        COMPUTE = 4
    }

    /// <summary>
    /// 전표 구분 값 (sale_d.slip_type): 재고 계산에서 빼는 폐기(11)
    /// </summary>
    public static class EnumData
    {
        public enum E_SALE_SLIPTYPE
        {
            출고REG = SaleType.Discard
        }
    }

    public static class VarCommon
    {
        public enum SlipType
        {
            비매출 = SaleType.Discard
        }
    }
}

namespace Fenvonix.Modules
{
    /// <summary>
    /// 입출금 구분 (receive/payment.dealtype): 0 현금, 1 카드, 2 통장, 3 어음, 4 상계
    /// </summary>
    public enum ReceiveType
    {
        현금 = 0,
        카드 = 1,
        통장 = 2,
        어음 = 3,
        상계 = 4
    }
}

namespace Fenvonix
{
    /// <summary>
    /// 거래처구분 (customers.biztype): 1 판매, 2 매입정비, 3 매입
    /// </summary>
    public enum CustomersType
    {
        PURCHASE_AS = 2
    }

    /// <summary>
    /// 코드사전 분류 (code_dictionary.cate_code): 8 예약경로
    /// </summary>
    public enum CodeHelpID
    {
        RESERV_ROUTE_TYPE_INPUT = 8
    }

    /// <summary>
    /// ModSMSLink.GetSMSMessage 의 문구 종류: 0 예약접수, 1 정비완료
    /// </summary>
    public enum SMS_SEND_MESSAGE_TYPE
    {
        RESERVATION = 0
    }
}

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 수령/지급의 거래 구분 (receive/payment.dealtype): 4 상계
    /// </summary>
    public enum TaxTypeAddRow
    {
        상계 = 4
    }
}
