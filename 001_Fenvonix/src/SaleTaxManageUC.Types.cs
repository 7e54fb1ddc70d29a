namespace Fenvonix
{
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// Explicit values keep each mode's number fixed even if members are reordered.
        /// </summary>
        public enum PublishMode : int
        {
            PUBLISH = 0,
            CANCEL = 1,
            SETUP = 2,
            SEND_EMAIL = 3,
        }

        /// <summary>거래처 계산서 발행방식 (customer_offices.taxptype)</summary>
        public enum TaxptypeType : int
        {
            NONE = 0,   // 미지정
            PAPER = 1,  // 종이발행
            EMAIL = 2,  // 이메일발행
            ETAX = 3,   // 국세청전송
            HOLD = 4,   // 계산서미발행
        }
    }
}
