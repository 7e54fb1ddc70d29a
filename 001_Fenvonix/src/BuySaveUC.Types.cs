/*
 * Nested helper types for BuySaveUC: a parameter holder with preset starting values, enums for tax
 * invoice issue status and detail slip type, and a static class of buy_d column-name constants.
 * The DET constants give one shared spelling for each detail column name, so a renamed column
 * needs changing in one place.
 */
using DevExpress.XtraPrinting;
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms.ZipCode;
using Newtonsoft.Json;

using System.ComponentModel;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class BuySaveUC : MdiChildCommon
    {
        #region 1. 초기화

        /// <summary>
        /// 파라메터
        /// </summary>
        public class Params
        {
            /// <summary>
            /// 마스터내부코드
            /// </summary>
            public int MasterIdx { get; set; }
            /// <summary>
            /// 상세내부코드(최근선택)
            /// </summary>
            public int ActiveDetailSeq { get; set; }
            /// <summary>
            /// 매입년월
            /// </summary>
            public string DealYearMonth { get; set; }
            /// <summary>
            /// 매입거래처키
            /// </summary>
            public int CustomerCode { get; set; }

            /// <summary>
            /// 매입거래처명
            /// </summary>
            public string CustomerName { get; set; }

            /// <summary>
            /// 생성자
            /// </summary>
            public Params()
            {
                // 초기값 설정
                MasterIdx = -1;
                // Both indexes start at -1 while CustomerCode starts at 0, so the starting value
                // differs between these two kinds of key.
                ActiveDetailSeq = -1;
                // Both strings start empty rather than null, so reading DealYearMonth or
                // CustomerName before assignment yields "" and never null.
                DealYearMonth = string.Empty;
                CustomerCode = 0;
                CustomerName = string.Empty;
            }
        }

        #endregion

        #region 2. 열거형및 상수정의

        /// <summary>
        /// 세금계산서 상태분류
        /// </summary>
        enum TaxIssuedType
        {
            /// <summary>
            /// 없음
            /// </summary>
            NONE = 0,
            /// <summary>
            /// 일부완료
            /// </summary>
            PART_ISSUED = 1,
            /// <summary>
            /// 모두완료
            /// </summary>
            ALL_ISSUED = 2,
        }

        /// <summary>
        /// 명세(buy_d.slip_type) 구분
        /// </summary>
        enum SaleSlipType : byte
        {
            /// <summary>
            /// The enum is byte-backed and defines only NONE = 0, so any other slip_type value
            /// converted to it has no named member.
            /// </summary>
            NONE = 0,
        }

        /// <summary>
        /// 명세(buy_d) 필드명
        /// </summary>
        static class DET
        {
            /// <summary>
            /// Each value is the literal column name itself; being const, it is compiled into every
            /// place that uses it.
            /// </summary>
            public const string midx = "midx";
            public const string seq = "seq";
            public const string dealdate = "dealdate";
            public const string ocode = "ocode";
            public const string scode = "scode";
            public const string slip_type = "slip_type";
            public const string qty = "qty";
            public const string price = "price";
            public const string buyprice = "buyprice";
            public const string sup_amt = "sup_amt";
            public const string vat = "vat";
            public const string dc = "dc";
            public const string tot_amt = "tot_amt";
            public const string cost_self = "cost_self";
            public const string unit_det = "unit_det";
        }
        #endregion
    }
}
