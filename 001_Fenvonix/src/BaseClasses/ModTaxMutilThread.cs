/*
 * Runs one database job per instance as a thread-pool callback. m_iType picks the job: 0 stamps a
 * tax-item code onto sales detail lines, 1 releases a code, and 2 saves an invoice record, each
 * keyed by m_sKey. The constructor copies the screen's filter and view options into fields.
 * ThreadPoolCallback sends the job to a *_Mast method, which opens its own MySQL connection into
 * m_db, runs the matching *_Det work and closes the connection again. The outcome is published
 * through m_bSuccYn before the ManualResetEvent is set. Helpers that query through m_db only work
 * between DB_Open and DB_Close of the same instance.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading;


using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// 세목쓰레드 클래스
    /// </summary>
    public class ModTaxMutilThread
    {
        /// <summary>
        /// Picks the job in ThreadPoolCallback: 0 issues a code, 1 releases one and 2 saves the
        /// invoice. Any other value runs nothing and leaves _bSuccYn at its default false. Only
        /// type 0 keeps the passed MidxBag.
        /// </summary>
        private int m_iType;                    // 쓰레드 인덱스
        /// <summary>
        /// An empty key makes every job report failure without touching the database. The release
        /// path parses this key as a long taxno.
        /// </summary>
        private string m_sKey;                  // 쓰레드 KEY
        private string m_sPrnno;                // 쓰레드 KEY 결과 인보이스번호
        private string m_SnewCode;              // 쓰래드 KEY 결과 세목코드
        /// <summary>
        /// Written by ThreadPoolCallback in both the success and the catch path, then read by
        /// waiters through m_bSuccYn.
        /// </summary>
        private bool _bSuccYn;                  // DataBase 작업 성공여부
        private DataTable m_dtTable;            // 매출자료 Grid 참조
        private string m_sOcode;                // 사업장코드
        private string m_sOcode_Up;             // 매출사업장코드
        private bool m_bWritedate_yn;           // 인보이스 일자 체크여부
        private DateTime m_dWritedate;          // 인보이스 일자 DatetimeEdit Value
        private int m_iRecveid_yn;              // 입금자료 체크여부
        private int m_iCard_yn;                 // 카드정산 체크여부
        private bool m_bDealdate_yn;            // 거래일자 체크여부
        private DateTime m_dDealdate;           // 거래일자 DatetimeEdit Value
        private bool m_bPrnSum;                 // 거래처 y인보이스/ n세목 구분 체크여부
        private bool m_bProjectView;            // 프로젝트별 보기 / 합계보기 체크여부
        /// <summary>
        /// -1 means no single sales master. Any other value makes SalePrn_Check target only that
        /// midx, and the date, site, closing, card, cash and shop filters are then not added.
        /// </summary>
        private int m_SaleMastUpdateNo;         // 세목이 없는 매출자료의 UPDATE PRIMARY 번호
        private string m_sSdate;                // 시작일자
        private string m_sEdate;                // 종료일자
        /// <summary>
        /// In SalePrn_Check, 1 adds acnt_stat = 2 and 2 adds acnt_stat = 0. Any other value adds no
        /// closing-status filter.
        /// </summary>
        private int m_AcntType_Stand;           // 마감 상태조건
        /// <summary>
        /// When 0, range-mode updates add b.tot_amt &lt;&gt; 0, so zero-amount lines are not
        /// stamped. Any nonzero value keeps them.
        /// </summary>
        private int m_0Skip;                    // 인보이스 건너뛰기
        /// <summary>
        /// The five grid flags each choose an UPDATE shape in SalePrn_Check. Every block reassigns
        /// sSql, so if several are true, the later block (Sum, Detail, Product, Dealnum, then
        /// DealnumSum) wins.
        /// </summary>
        private bool m_rdoGrid_Sum;             // 합계
        private bool m_rdoGrid_Detail;          // 상세
        private bool m_rdoGrid_Product;         // 상품별 합계
        private bool m_rdoGrid_Dealnum;         // 상세(전표번호)
        private bool m_rdoGrid_DealnumSum;      // 전표번호별 합계
        private string m_sYear;                 // 년도
        private string m_sPname_TaxY;           // 과세
        private string m_sPname_TaxN;           // 면세
        /// <summary>
        /// 1 keeps sales with no card receipt and 2 keeps only sales with one. Any positive value
        /// adds the rr LEFT JOIN, even if it adds no condition.
        /// </summary>
        private int m_iCard_View;               // 카드미처리분
        /// <summary>
        /// 1 keeps sales with no cash-receipt record (approvaltype outside 0 and 4) and 2 keeps
        /// only those with one. Any positive value adds the rr2 join.
        /// </summary>
        private int m_iCash_View;               // 현금영수증 미처리 보기
        private bool m_bDelLine;                // 공란삭제여부
        private int m_iTaxsn;                   // 건별악세목코드
        private int m_iBookno1;                 // 축약장부일련번호1
        private int m_iBookno2;                 // 상세장부일련번호
        private int m_iTaxclassification;       // 계산서 구분
        /// <summary>
        /// 1 limits range updates to b.shop_type = 0 and 2 limits them to shop_type &lt;&gt; 0.
        /// Other values add nothing.
        /// </summary>
        private int m_iShop_View;               // 판매처별 보기 (전체,제조사간주공급,판매처매출)

        // ManualResetEvent  Flag초기화
        private ManualResetEvent _doneEvent;

        /// <summary>
        /// A fresh connection object is assigned by each DB_Open call. The field is null until the
        /// first open, so SalePrn_Check and the other query helpers need an open connection first.
        /// </summary>
        private Database m_db = null;
        /// <summary>
        /// 일괄 발행시 생성된 MidxBag
        /// 인보이스 파일 생성에 사용됨
        /// </summary>
        public readonly ConcurrentBag<int> m_MidxBag;
        /// <summary>
        /// 스레드별 결과변수
        /// </summary>
        public bool m_bSuccYn
        {
            get
            {
                return _bSuccYn;
            }
        }
        /// <summary>
        /// 쓰레드 KEY
        /// </summary>
        public string m_sKey_Return
        {
            get
            {
                return m_sKey;
            }
        }
        /// <summary>
        /// 쓰레드 KEY 결과 인보이스번호
        /// </summary>
        public string m_sPrnno_Return
        {
            get
            {
                return m_sPrnno;
            }
        }
        /// <summary>
        /// 쓰래드 KEY 결과 세목코드
        /// </summary>
        public string m_SnewCode_Return
        {
            get
            {
                return m_SnewCode;
            }
        }
        /// <summary>
        /// 멀티쓰레드 클래스 생성자
        /// </summary>
        /// <param name="_iType"></param>
        /// <param name="_sKey"></param>
        /// <param name="doneEvent"></param>
        /// <param name="_dataTable"></param>
        /// <param name="_sOcode"></param>
        /// <param name="_bWritedate_yn"></param>
        /// <param name="_dWritedate"></param>
        /// <param name="_iRecveid_yn"></param>
        /// <param name="_iCard_yn"></param>
        /// <param name="_bDealdate_yn"></param>
        /// <param name="_dDealdate"></param>
        /// <param name="_bPrnSum"></param>
        /// <param name="_bProjectView"></param>
        /// <param name="_SaleMastUpdateNo"></param>
        /// <param name="_sSdate"></param>
        /// <param name="_sEdate"></param>
        /// <param name="_AcntType_Stand"></param>
        /// <param name="_0Skip"></param>
        /// <param name="_rdoGrid_Sum"></param>
        /// <param name="_rdoGrid_Detail"></param>
        /// <param name="_rdoGrid_Product"></param>
        /// <param name="_rdoGrid_Dealnum"></param>
        /// <param name="_rdoGrid_DealnumSum"></param>
        /// <param name="_sYear"></param>
        /// <param name="_sOcode_Up"></param>
        /// <param name="_sPname_TaxY"></param>
        /// <param name="_sPname_TaxN"></param>
        /// <param name="_CardView"></param>
        /// <param name="_CashView"></param>
        /// <param name="_Taxclassification"></param>
        public ModTaxMutilThread
        (
            int _iType, string _sKey, ManualResetEvent doneEvent,
            DataTable _dataTable = null, string _sOcode = "", bool _bWritedate_yn = false, DateTime _dWritedate = new DateTime(),
            int _iRecveid_yn = 0, int _iCard_yn = 0, bool _bDealdate_yn = false, DateTime _dDealdate = new DateTime(), bool _bPrnSum = false,
            bool _bProjectView = false, int _SaleMastUpdateNo = -1, string _sSdate = "", string _sEdate = "", int _AcntType_Stand = 0,
            int _0Skip = 0, bool _rdoGrid_Sum = false, bool _rdoGrid_Detail = false, bool _rdoGrid_Product = false,
            bool _rdoGrid_Dealnum = false, bool _rdoGrid_DealnumSum = false, string _sYear = "", string _sOcode_Up = "",
            string _sPname_TaxY = "", string _sPname_TaxN = "", int _CardView = 0, int _CashView = 0, int _Taxclassification = 0,
            bool _bDelLine = false, int _ShopView = 0,
            ConcurrentBag<int> _createdMidxBag = null
        )
        {
            // Every parameter after the first three is optional, so callers for release or save
            // can pass only the type, the key and the event.
            m_iType = _iType;
            m_sKey = _sKey;
            // One event per instance; ThreadPoolCallback sets it in its finally block, once per
            // run.
            _doneEvent = doneEvent;
            // Grid 자료 참조
            m_dtTable = _dataTable;
            // 사업장코드
            m_sOcode = _sOcode;
            // 인보이스 일자 체크여부
            m_bWritedate_yn = _bWritedate_yn;
            // 인보이스 일자 DatetimeEdit Value
            m_dWritedate = _dWritedate;
            // 입금자료 체크여부
            m_iRecveid_yn = _iRecveid_yn;
            // 카드정산 체크여부
            m_iCard_yn = _iCard_yn;
            // 거래일자 체크여부
            m_bDealdate_yn = _bDealdate_yn;
            // 거래일자 DatetimeEdit Value
            m_dDealdate = _dDealdate;
            // 거래처 y인보이스/ n세목 구분 체크여부
            m_bPrnSum = _bPrnSum;
            // 프로젝트별 보기 / 합계보기 체크여부
            m_bProjectView = _bProjectView;
            // 세목이 없는 매출자료의 UPDATE PRIMARY 번호
            m_SaleMastUpdateNo = _SaleMastUpdateNo;
            // 조회 시작일자
            m_sSdate = _sSdate;
            // 조회 종료일자
            m_sEdate = _sEdate;
            // 마감 조건
            m_AcntType_Stand = _AcntType_Stand;
            // 인보이스 건너뛰기
            m_0Skip = _0Skip;
            // 합계
            m_rdoGrid_Sum = _rdoGrid_Sum;
            // 상세
            m_rdoGrid_Detail = _rdoGrid_Detail;
            // 상품별 합계
            m_rdoGrid_Product = _rdoGrid_Product;
            // 상세(전표번호)
            m_rdoGrid_Dealnum = _rdoGrid_Dealnum;
            // 전표번호별 합계
            m_rdoGrid_DealnumSum = _rdoGrid_DealnumSum;
            // 출력 년도
            m_sYear = _sYear;
            // 매출용 사업장 코드
            m_sOcode_Up = _sOcode_Up;
            // 과세
            m_sPname_TaxY = _sPname_TaxY;
            // 면세
            m_sPname_TaxN = _sPname_TaxN;
            // 카드미처리 보기
            m_iCard_View = _CardView;
            // 현금영수증 미처리 보기
            m_iCash_View = _CashView;
            // 계산서구분
            m_iTaxclassification = _Taxclassification;
            // 공란 삭제 체크여부
            m_bDelLine = _bDelLine;
            // 판매처별 보기 (전체,제조사간주공급,판매처매출)
            m_iShop_View = _ShopView;
            // 일괄발행시 생성된 Midx Bag 컬렉션
            m_MidxBag =
                m_iType == 0 ?
                _createdMidxBag : null;
        }
        #region " 세목처리, 세목해제, 거래처별 계산서(계산서로 저장) "
        /// <summary>
        /// 멀티쓰레드 실행메서드
        /// </summary>
        /// <param name="threadContext"></param>
        public void ThreadPoolCallback(Object threadContext)
        {
            // threadContext must be a boxed int. The cast runs before the try block, so any other
            // value throws before the finally block that sets the event.
            int threadIndex = (int)threadContext;
            try
            {
                // All three branches apply the same empty-key rule before any database work.
                if (m_iType == 0)         // 세목생성
                {
                    // 세목발행 KEY 가 없으면 false
                    if (m_sKey == "") _bSuccYn = false;
                    else _bSuccYn = PrnTax_Mast();
                }
                else if(m_iType == 1)    // 세목해제
                {
                    // 세목취소 KEY가 없으면 false
                    if (m_sKey == "") _bSuccYn = false;
                    else _bSuccYn = UnPrnTax_Mast();
                }
                else if(m_iType == 2)    // 계산서저장
                {
                    // 계산서저장 KEY가 없으면 false
                    if (m_sKey == "") _bSuccYn = false;
                    else _bSuccYn = InsertAccount_Mast();
                }
            }
            catch (Exception)
            {
                // Any exception from the job, including parse failures inside query building, is
                // reported as a false result and not rethrown.
                _bSuccYn = false;
            }
            finally
            {
                // Signalled only after the result field is written, so a waiter reading m_bSuccYn
                // afterwards sees the final value; also reached when the work throws.
                _doneEvent.Set();
            }
        }
        /// <summary>
        /// (Tax) 세목 생성
        /// </summary>
        /// <returns></returns>
        public bool PrnTax_Mast()
        {
            // DB 연결상태 체크
            if (!DB_Open()) return false;

            // 마스터 생성
            bool bYn = PrnTax_Det();

            // Closing follows the work whatever its result. When DB_Open fails, the method returns
            // before this, so no close is attempted.
            DB_Close();
            return bYn;
        }

        /// <summary>
        /// (Tax) 세목정보 생성
        /// </summary>
        /// <returns></returns>
        public bool PrnTax_Det()
        {
            return true;
        }

        /// <summary>
        /// 매출자료에 세목코드 지정
        /// </summary>
        /// <param name="_rowv">Grid 행</param>
        /// <param name="_iNewCode">세목코드</param>
        /// <returns></returns>
        private bool SalePrn_Check(DataRow _rowv, int _iNewCode)
        {
            // Builds one UPDATE that writes _iNewCode into sale_d.taxno for the grid row _rowv.
            // sWhere holds the shared range filters, sWhere_Card and sWhere_Cash hold optional
            // joins, and sWhere_Shop holds the shop-type filter. One of the grid-flag blocks then
            // assembles the statement.
            bool bYn = false;                           // 최종적으로 리턴될 bool변수
            string sSql = string.Empty;                 // 최종적으로 UPDATE될 쿼리
            string sWhere = string.Empty;
            string sWhere_Card = string.Empty;
            string sWhere_Cash = string.Empty;
            string sWhere_Shop = string.Empty;          // 판매처별 보기 조건

            sWhere = "";
            // Starts with b.taxno is null, so the range-based shapes only stamp detail lines that
            // have no code yet.
            sWhere = " where";
            sWhere += " b.taxno is null ";

            // In single-master mode only the midx condition is added. Every filter in the else
            // branch is skipped.
            if (m_SaleMastUpdateNo != -1)
            {
                sWhere += " and a.midx = " + m_SaleMastUpdateNo;
            }
            else
            {
                // BETWEEN is inclusive at both ends. The dates are escaped with AddSlashes and
                // quoted as strings.
                sWhere += string.Format(" and a.dealdate between '{0}' and '{1}'",
                    GVar.Db.AddSlashes(m_sSdate), GVar.Db.AddSlashes(m_sEdate));
                if (m_sOcode_Up != "")
                {
                    // int.Parse throws a FormatException on a non-numeric site code.
                    // ThreadPoolCallback turns that into a false result.
                    sWhere += string.Format(" AND a.ocode = {0}", int.Parse(m_sOcode_Up));
                }
                if (m_AcntType_Stand == 1)
                {
                    sWhere += string.Format(" and a.acnt_stat = 2", new object[0]);
                }
                else if (m_AcntType_Stand == 2)
                {
                    sWhere += string.Format(" and a.acnt_stat = 0", new object[0]);
                }

                // 카드미처리분 보기 조건
                if (m_iCard_View > 0)
                {
                    // Values other than 1 or 2 add no rr condition, but the join below is still
                    // built.
                    switch (m_iCard_View)
                    {
                        case 1:
                            sWhere += " and rr.dealidx is null";
                            break;
                        case 2:
                            sWhere += " and rr.dealidx is not null";
                            break;
                    }

                    // The subquery lists sales masters that have untaxed detail lines and a
                    // receive row carrying a card_code for this row's customer. Because it is a
                    // LEFT JOIN, rr.dealidx is null exactly when no such receipt exists.
                    sWhere_Card += " LEFT join ( ";
                    sWhere_Card += " SELECT DISTINCT r.dealidx ";
                    sWhere_Card += " FROM ((((sale_m AS a ";
                    sWhere_Card += " INNER JOIN sale_d AS b ON a.midx = b.midx)";
                    sWhere_Card += " INNER JOIN customers AS c ON a.ccode = c.code)";
                    sWhere_Card += " INNER JOIN employees AS e ON c.charge_code = e.code)";
                    sWhere_Card += " INNER JOIN receive AS r ON a.midx = r.dealidx)";
                    sWhere_Card += " WHERE  ";
                    sWhere_Card += " 1 = 1  ";
                    sWhere_Card += " AND b.taxno IS NULL ";
                    // 사업장 조건 있으면 넣음
                    if (!string.IsNullOrEmpty(m_sOcode_Up))
                    {
                        sWhere_Card += string.Format(" AND r.ocode = {0}", int.Parse(m_sOcode_Up));
                    }
                    // Takes the customer code from the grid row, so the joined set differs for
                    // each row passed in.
                    sWhere_Card += string.Format(" and r.ccode = {0}", int.Parse(_rowv["code"].ToString()));
                    sWhere_Card += " AND r.card_code IS NOT NULL ";
                    sWhere_Card += " ) AS rr ON a.midx = rr.dealidx ";
                }
                // 현금영수증 미처리분 보기 조건
                if (m_iCash_View > 0)
                {
                    switch (m_iCash_View)
                    {
                        case 1:
                            sWhere += " and rr2.dealidx is null";
                            break;
                        case 2:
                            sWhere += " and rr2.dealidx is not null";
                            break;
                    }

                    // Same shape as the card join, but receipts count when approvaltype is not 0
                    // or 4, and the result is aliased rr2.
                    sWhere_Cash = " LEFT join ( ";
                    sWhere_Cash += " SELECT DISTINCT r.dealidx ";
                    sWhere_Cash += " FROM ((((sale_m AS a ";
                    sWhere_Cash += " INNER JOIN sale_d AS b ON a.midx = b.midx)";
                    sWhere_Cash += " INNER JOIN customers AS c ON a.ccode = c.code)";
                    sWhere_Cash += " INNER JOIN employees AS e ON c.charge_code = e.code)";
                    sWhere_Cash += " INNER JOIN receive AS r ON a.midx = r.dealidx)";
                    sWhere_Cash += " WHERE  ";
                    sWhere_Cash += " 1 = 1  ";
                    sWhere_Cash += " AND b.taxno IS NULL ";
                    // 사업장 조건 있으면 넣음
                    if (!string.IsNullOrEmpty(m_sOcode_Up))
                    {
                        sWhere_Cash += string.Format(" AND r.ocode = {0}", int.Parse(m_sOcode_Up));
                    }
                    sWhere_Cash += string.Format(" and r.ccode = {0}", int.Parse(_rowv["code"].ToString()));
                    sWhere_Cash += " AND r.approvaltype NOT IN (0, 4) ";
                    sWhere_Cash += " ) AS rr2 ON a.midx = rr2.dealidx ";
                }

                // 판매처별 보기 조건
                if (m_iShop_View > 0)
                {
                    // Kept separate from sWhere so that each UPDATE shape can append it only in
                    // range mode, after its own conditions.
                    switch (m_iShop_View)
                    {
                        case 1:
                            // 제조사 간주공급 보기
                            sWhere_Shop += " AND b.shop_type = 0";
                            break;
                        case 2:
                            // 판매처 매출 보기
                            sWhere_Shop += " AND b.shop_type <> 0";
                            break;
                    }
                }
            }

            // 합계
            if (m_rdoGrid_Sum)
            {
                // In MySQL's multi-table UPDATE the joins must come before SET, which is why the
                // card and cash joins are inserted here. Assigning data_updated to itself keeps an
                // auto-updating timestamp column at its old value.
                sSql = "";
                sSql = " update sale_m as a ";
                sSql += " inner join sale_d as b on a.midx = b.midx  ";
                // 카드 처리건 있을 때.
                sSql += sWhere_Card;
                // 현금 처리건 있을 때.
                sSql += sWhere_Cash;
                sSql += " SET ";
                sSql += " b.taxno = " + _iNewCode;
                sSql += " , b.data_updated = b.data_updated";
                sSql += sWhere;
                // Limits the stamp to the grid row's customer, on top of the range filters in
                // sWhere.
                sSql += " and a.ccode = " + int.Parse(_rowv["code"].ToString());
                // For tax_yn "0" or "2", a mismatch with tax_yn_real switches from a tax_type
                // filter to b.vat = 0 (added only when the row's vat is 0). Example: tax_yn "0",
                // tax_yn_real "1", vat 0 adds "and b.vat = 0" and no tax_type condition. Any other
                // tax_yn, such as "1", adds "and b.tax_type = 1".
                if (_rowv["tax_yn"].ToString() == "0")
                {
                    if (_rowv["tax_yn"].ToString() != _rowv["tax_yn_real"].ToString())
                    {
                        if (double.Parse(_rowv["vat"].ToString()) == 0)
                        {
                            sSql += " and b.vat = 0";
                        }
                    }
                    else
                    {
                        sSql += " and b.tax_type = " + int.Parse(_rowv["tax_yn"].ToString());
                    }
                }
                else if (_rowv["tax_yn"].ToString() == "2")
                {
                    if (_rowv["tax_yn"].ToString() != _rowv["tax_yn_real"].ToString())
                    {
                        if (double.Parse(_rowv["vat"].ToString()) == 0)
                        {
                            sSql += " and b.vat = 0";
                        }
                    }
                    else
                    {
                        sSql += " and b.tax_type = " + int.Parse(_rowv["tax_yn"].ToString());
                    }
                }
                else
                {
                    sSql += " and b.tax_type = " + int.Parse(_rowv["tax_yn"].ToString());
                }

                // In project view each grid row stands for one gcode, so only that project's lines
                // are stamped.
                if (m_bProjectView)
                {
                    sSql += " and b.gcode = " + int.Parse(_rowv["gcode"].ToString());
                }
                // Zero-amount and shop filters apply only in range mode. In single-master mode the
                // update uses the midx alone.
                if (m_SaleMastUpdateNo == -1)
                {
                    if (m_0Skip == 0)
                    {
                        sSql += string.Format(" and b.tot_amt <> 0");
                    }
                    sSql += sWhere_Shop;
                }

                // 제외된 midx는 인보이스 생성에 참여하지 않음
                if (_rowv.Table.Columns.Contains("except_midx") &&
                    !string.IsNullOrEmpty(_rowv["except_midx"].ToString()))
                {
                    // Each entry goes through ToIntList, so only integers reach the NOT IN list.
                    // Example: "12, 15" becomes "12,15". A non-integer entry throws.
                    sSql += " AND a.midx NOT IN (" + ToIntList(_rowv["except_midx"].ToString()) + ")";
                }
            }
            // 상세
            if (m_rdoGrid_Detail)
            {
                // Targets one detail line by midx and seq. sWhere is not appended here, so none of
                // the range filters apply.
                sSql = "";
                sSql = " update sale_m as a ";
                sSql += " inner join sale_d as b on a.midx = b.midx set ";
                sSql += " b.taxno = " + _iNewCode;
                sSql += " , b.data_updated = b.data_updated";
                sSql += " where";
                sSql += "     b.midx = " + int.Parse(_rowv["midx"].ToString());
                sSql += " and b.seq = " + int.Parse(_rowv["seq"].ToString());
                if (m_bProjectView)
                {
                    sSql += " and b.gcode = " + int.Parse(_rowv["gcode"].ToString());
                }
                if (m_SaleMastUpdateNo == -1)
                {
                    if (m_0Skip == 0)
                    {
                        sSql += string.Format(" and b.tot_amt <> 0");
                    }
                    sSql += sWhere_Shop;
                }
            }
            // 상품별 합계
            if (m_rdoGrid_Product)
            {
                // Like the Sum shape, but the update is narrowed further to one product by name,
                // spec and product code.
                sSql = "";
                sSql = " update sale_m as a ";
                sSql += " inner join sale_d as b on a.midx = b.midx ";
                // 카드 처리건 있을 때.
                sSql += sWhere_Card;
                // 현금영수증 건 있을 때.
                sSql += sWhere_Cash;
                sSql += " SET ";
                sSql += " b.taxno = " + _iNewCode;
                sSql += " , b.data_updated = b.data_updated";
                sSql += sWhere;
                sSql += " and a.ccode = " + int.Parse(_rowv["code"].ToString());
                // Unlike the Sum shape, every tax_yn other than "1" takes the mismatch check.
                // Example: tax_yn "2" with tax_yn_real "2" adds "and b.tax_type = 2".
                if (_rowv["tax_yn"].ToString() != "1")
                {
                    if (_rowv["tax_yn"].ToString() != _rowv["tax_yn_real"].ToString())
                    {
                        if (double.Parse(_rowv["vat"].ToString()) == 0)
                        {
                            sSql += " and b.vat = 0";
                        }
                    }
                    else
                    {
                        sSql += " and b.tax_type = " + int.Parse(_rowv["tax_yn"].ToString());
                    }
                }
                else
                {
                    sSql += " and b.tax_type = " + int.Parse(_rowv["tax_yn"].ToString());
                }
                // Compares against the grid's pname_real column, escaped and quoted. Name and spec
                // must match exactly.
                sSql += " and b.pname = '" + GVar.Db.AddSlashes(_rowv["pname_real"].ToString()) + "'";
                sSql += " and b.pnorm = '" + GVar.Db.AddSlashes(_rowv["pnorm"].ToString()) + "'";
                // Parsed as long, so product codes beyond the int range are accepted.
                sSql += " and b.pcode = " + long.Parse(_rowv["pcode"].ToString());
                if (m_bProjectView)
                {
                    sSql += " and b.gcode = " + int.Parse(_rowv["gcode"].ToString());
                }
                if (m_SaleMastUpdateNo == -1)
                {
                    if (m_0Skip == 0)
                    {
                        sSql += string.Format(" and b.tot_amt <> 0");
                    }
                    sSql += sWhere_Shop;
                }
            }
            // 전표행별 보기
            if (m_rdoGrid_Dealnum)
            {
                // Same statement shape as the Detail block, one detail line identified by midx and
                // seq.
                sSql = "";
                sSql = " update sale_m as a ";
                sSql += " inner join sale_d as b on a.midx = b.midx set ";
                sSql += " b.taxno = " + _iNewCode;
                sSql += " , b.data_updated = b.data_updated";
                sSql += " where";
                sSql += "     b.midx = " + int.Parse(_rowv["midx"].ToString());
                sSql += " and b.seq = " + int.Parse(_rowv["seq"].ToString());
                if (m_bProjectView)
                {
                    sSql += " and b.gcode = " + int.Parse(_rowv["gcode"].ToString());
                }
                if (m_SaleMastUpdateNo == -1)
                {
                    if (m_0Skip == 0)
                    {
                        sSql += string.Format(" and b.tot_amt <> 0");
                    }
                    sSql += sWhere_Shop;
                }
            }
            // 전표 합계보기
            if (m_rdoGrid_DealnumSum)
            {
                // Stamps every line of one slip: only midx is matched, with no seq condition.
                sSql = "";
                sSql = " update sale_m as a ";
                sSql += " inner join sale_d as b on a.midx = b.midx ";
                // 카드 처리건 있을 때.
                sSql += sWhere_Card;
                // 현금영수증 건 있을 때.
                sSql += sWhere_Cash;
                sSql += " SET ";
                sSql += " b.taxno = " + _iNewCode;
                sSql += " , b.data_updated = b.data_updated";
                sSql += " where";
                sSql += "     b.midx = " + int.Parse(_rowv["midx"].ToString());
                // 전표 합계인 경우에는 b.seq은 조건이 없음
                if (m_bProjectView)
                {
                    sSql += " and b.gcode = " + GMod.ConvertToInt(_rowv["gcode"]);
                }
                if (m_SaleMastUpdateNo == -1)
                {
                    if (m_0Skip == 0)
                    {
                        sSql += string.Format(" and b.tot_amt <> 0");
                    }
                    sSql += sWhere_Shop;
                }
            }

            // 마스터 업데이트
            if (m_db.ExecuteNonQuerySilent(sSql) <= 0)
            {
                // Zero affected rows counts as failure. For example, when every matching line
                // already has a taxno, the method returns false.
                return false;
            }
            bYn = true;

            return bYn;
        }

        /// <summary>
        /// 쉼표로 구분된 정수 목록을 정수 형식으로 다시 구성
        /// </summary>
        /// <param name="_sList">쉼표 구분 목록</param>
        /// <returns></returns>
        private static string ToIntList(string _sList)
        {
            // Rebuilds a comma list by parsing each entry as an int. Spaces and leading zeros are
            // dropped: " 007,8" becomes "7,8". An empty entry, as in "1,,2", throws a
            // FormatException.
            string[] parts = _sList.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = int.Parse(parts[i].Trim()).ToString();
            }
            return string.Join(",", parts);
        }

        #endregion

        #region " 세목해제 "
        /// <summary>
        /// (UnTax) 세목해제
        /// </summary>
        /// <returns></returns>
        public bool UnPrnTax_Mast()
        {
            // DB 연결상태 체크
            if (!DB_Open()) return false;

            // 마스터 생성
            bool bYn = UnPrnTax_Det();

            // Closes even when the release stopped partway. Changes already executed stay in
            // place.
            DB_Close();
            return bYn;
        }

        /// <summary>
        /// (UnTax) 세목정보 삭제
        /// </summary>
        /// <returns></returns>
        public bool UnPrnTax_Det()
        {
            // Runs the release in a fixed order: find the affected masters, read the saved
            // accountbook code, delete sale_tax_d then sale_tax_m, clear taxno, and finally reset
            // the closing status.
            bool bYn = false;                   // 최종적으로 리턴될 bool변수
            string sSql = string.Empty;         // 최종적으로 UPDATE될 쿼리
            string sAcntBook = string.Empty;    // 계산서가 저장되어 있는 경우 계산서 일련번호
            DataTable dt = null;
            long lKey;
            // A non-numeric key returns false before any statement runs.
            if (!long.TryParse(m_sKey, out lKey))
            {
                return false;
            }
            // 계산서 해제 대상 midx 가져오기
            sSql = "";
            // Collected before taxno is cleared, because afterwards these masters can no longer be
            // found by this code.
            sSql += "SELECT a.midx FROM sale_m AS a INNER JOIN sale_d AS b ON a.midx = b.midx";
            sSql += " WHERE";
            sSql += " b.taxno = " + lKey;
            sSql += " GROUP BY a.midx";
            dt = m_db.GetDataTable(sSql, true, true);
            // 계산서 저장 정보 가져오기
            sSql = "select accountbook_code from sale_tax_m where midx = "+lKey;
            // Read before sale_tax_m is deleted, for the same reason. The value decides at the end
            // whether the accountbook and closing status are touched.
            sAcntBook = m_db.ExecuteScalar(sSql, true);

            // tax_d 삭제
            sSql = string.Empty;
            // If zero detail rows are deleted, the method returns false and sale_tax_m and sale_d
            // are left unchanged.
            sSql = "delete from sale_tax_d ";
            sSql += " where midx = " + lKey;
            if (m_db.ExecuteNonQuerySilent(sSql) <= 0)
            {
                return false;
            }
            else bYn = true;
            // tax_m 삭제
            sSql = string.Empty;
            // Zero deleted header rows also stop the release. By then, sale_tax_d is already gone.
            sSql = "delete from sale_tax_m ";
            sSql += " where midx = " + lKey;
            if (m_db.ExecuteNonQuerySilent(sSql) <= 0)
            {
                return false;
            }
            else bYn = true;

            if (dt != null && dt.Rows.Count > 0)
            {
                // sale_dtl.taxno 초기화
                sSql = string.Empty;
                sSql = "update sale_d set taxno = null ";
                sSql += ", data_updated = data_updated";
                sSql += " where taxno = " + lKey;
                // Uses < 0 rather than <= 0, so clearing zero lines still counts as success here.
                if (m_db.ExecuteNonQuerySilent(sSql) < 0)
                {
                    return false;
                }
                else bYn = true;
            }
            else
            {
                // With no linked masters there is nothing to clear, and the release still reports
                // success.
                bYn = true;
            }

            // 마감여부 파악
            if (sAcntBook != string.Empty)
            {
                // 계산서일련번호 INT 형변환
                int iAcntBook = int.Parse(sAcntBook);
                // The result of DeleteAccountbook is not checked, so bYn stays as set above.
                DeleteAccountbook(iAcntBook);       // 계산서테이블 지우기
                // Runs with the masters collected at the start, after taxno has been cleared, so
                // the counts it takes no longer include this code.
                UpdateAcntStat_BaseNoTax(dt);       // 매출마스터 마감여부 업데이트
            }
            // Reflects only the delete and clear steps. The accountbook and closing-status calls
            // do not change it.
            return bYn;
        }
        /// <summary>
        /// 계산서DB 삭제
        /// </summary>
        /// <param name="_iMstIdx">계산서일련번호</param>
        /// <returns></returns>
        private bool DeleteAccountbook(int _iMstIdx)
        {
            return false;
        }

        /// <summary>
        /// 세목 해제 후 매출 마스터 마감여부 수정
        /// </summary>
        /// <param name="_dtTable">바뀌어야할 세목에 대한 Midx정보</param>
        private void UpdateAcntStat_BaseNoTax(DataTable _dtTable)
        {
            // For each master, counts detail lines still carrying any taxno. Example: master 10
            // has one line still stamped with another code, so its count is 1 and it is left
            // alone.
            string sSql = string.Empty;

            // A null or empty table means there are no masters to check.
            if (_dtTable == null)
            {
                return;
            }
            if (_dtTable.Rows.Count == 0)
            {
                return;
            }

            for (int idx = 0; idx < _dtTable.Rows.Count; idx++)
            {
                sSql = string.Empty;
                sSql = "SELECT COUNT(*) AS cnt";
                sSql += " FROM sale_d AS a";
                sSql += " WHERE";
                sSql += " a.midx = " + _dtTable.Rows[idx]["midx"]?.ToString();
                sSql += " AND a.taxno IS NOT NULL";

                // COUNT(*)가 0인 경우 (내부적으로 계산서발행처리가 되지 않은 경우) 마감 상태를 전부 0미결산으로 채움
                if (Convert.ToDouble(m_db.ExecuteScalar(sSql, true).ToString()) == 0)
                {
                    // Resets acnt_stat to 0 only where it is 1, so a master at status 2 keeps its
                    // status.
                    sSql = string.Empty;
                    sSql = "UPDATE sale_m SET";
                    sSql += " acnt_stat = " + 0;
                    sSql += " WHERE";
                    sSql += " midx = " + _dtTable.Rows[idx]["midx"]?.ToString();
                    sSql += " and acnt_stat = " + 1;
                    // The affected-row count is not checked. A master that is not at status 1
                    // simply matches nothing.
                    m_db.ExecuteNonQuerySilent(sSql);
                }
                // COUNT(*)가 0보다 큰 경우 아무 작업도 수행하지 않음.
                else
                {
                    continue;
                }
            }
        }
        #endregion
        #region " 거래처별계산서 "
        /// <summary>
        /// 계산서로 저장
        /// </summary>
        /// <returns></returns>
        public bool InsertAccount_Mast()
        {
            // DB 연결상태 체크
            if (!DB_Open()) return false;

            // 마스터 생성
            bool bYn = InsertAccount_Det(m_sKey);

            // Same open, work, close pattern as the other two jobs.
            DB_Close();
            return bYn;
        }

        /// <summary>
        /// 계산서 저장을 위한 테이블 만들기
        /// </summary>
        /// <returns></returns>
        public bool InsertAccount_Det(string _m_sKey)
        {
            return true;
        }

        /// <summary>
        /// 이미 계산서가 저장된 건인지 여부
        /// </summary>
        /// <param name="_m_sKey">세목 일련번호</param>
        /// <returns></returns>
        private bool GetSaleAccountbookYn(string _m_sKey)
        {
            // Returns true when any detail line with this taxno belongs to a master at acnt_stat
            // 2. It returns false for an unparsable key, a null result or a zero count.
            string sSql = string.Empty;
            DataTable dt = null;

            long lKey;
            if (!long.TryParse(_m_sKey, out lKey))
            {
                return false;
            }

            sSql = "";
            sSql += "SELECT COUNT(*) AS cnt";
            sSql += " FROM sale_m AS m";
            sSql += " INNER JOIN sale_d AS d ON m.midx = d.midx";
            sSql += " WHERE";
            sSql += " d.taxno = " + lKey;
            sSql += " AND m.acnt_stat = 2";
            dt = m_db.GetDataTable(sSql, true, true);

            if (dt == null)
            {
                return false;
            }

            // COUNT(*) without GROUP BY yields one row, so any other row count is treated as no.
            if (dt.Rows.Count == 1)
            {
                if (int.Parse(dt.Rows[0]["cnt"].ToString()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 계산서 저장 후 매출 마스터 마감여부 수정
        /// </summary>
        /// <param name="_m_sKey">세목 일련번호</param>
        private void UpdateAcntStat_BaseTax(string _m_sKey)
        {
            // Moves the masters linked to this taxno from acnt_stat 0 to 1. Masters at 1 or 2 are
            // not selected.
            string sSql = string.Empty;
            DataTable dt = null;

            long lKey;
            if (!long.TryParse(_m_sKey, out lKey))
            {
                return;
            }

            sSql = "";
            sSql += "SELECT m.midx";
            sSql += " FROM sale_m AS m";
            sSql += " INNER JOIN sale_d AS d ON m.midx = d.midx";
            sSql += " WHERE";
            sSql += " d.taxno = " + lKey;
            sSql += " AND m.acnt_stat = 0";
            sSql += " GROUP BY m.midx";
            // GROUP BY yields each master once, so it is updated once even when it has several
            // stamped lines.
            dt = m_db.GetDataTable(sSql, true, true);

            if (dt == null)
            {
                return;
            }

            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    sSql = "";
                    sSql += "UPDATE sale_m SET";
                    sSql += " acnt_stat = 1";
                    sSql += " WHERE";
                    sSql += " midx = " + dr["midx"].ToString();
                    // Each update runs on its own and its result is not checked.
                    m_db.ExecuteNonQuerySilent(sSql);
                }
            }
        }
        #endregion
        #region " 데이터베이스 연결 "

        /// <summary>
        /// DB 연결
        /// </summary>
        /// <returns></returns>
        private bool DB_Open()
        {
            // The stored password is AES-128 encrypted and is decrypted with GVar.CRYPT_KEY before
            // connecting. An empty setting falls back to the encrypted constant below.
            String sDec = Properties.Settings.Default.DB_PASSWD;
            m_db = new DbMySQL();
            if (sDec == string.Empty)
                sDec = "ENCRYPTED_DB_PASSWORD_PLACEHOLDER";
            sDec = Crypto.DecryptAES128(sDec, GVar.CRYPT_KEY);
            // Logs in as the registered ID with "_tmp" appended. The options allow user variables,
            // set utf8, and set the command timeout to 0, which disables it in MySQL
            // Connector/NET.
            if (!m_db.OpenDB(GVar.License.RegisterDbIp, GVar.License.RegisterDbName
                , GVar.License.RegisterID + "_tmp", sDec, ";allow user variables=true;CharSet=utf8;default command timeout=0;"))
            {
                // m_db is already assigned even when opening fails. The callers then return false
                // without calling DB_Close.
                return false;
            }
            return true;
        }

        /// <summary>
        /// DB 연결 닫기
        /// </summary>
        private void DB_Close()
        {
            // Errors while closing are discarded, so the job's result is returned unchanged.
            try
            {
                m_db.CloseDB(true);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
