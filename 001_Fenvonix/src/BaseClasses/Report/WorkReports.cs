/*
 * Defines four concrete TableReport layouts. Each one only names a title and pairs every printed
 * label with a column name. The base class does all paging and formatting, so a column name not
 * present in the passed tables prints as a blank cell rather than failing. Three reports take
 * separate master and detail tables. WorkOrderReport reads both the header values and the item
 * rows from a single table.
 */
using System.Data;

namespace Fenvonix.BaseClasses.Report
{
    /// <summary>작업영수증 (입고명세서 화면): 마스터 = 차량/정비업체/합계·잔액, 디테일 = 정비·부품·입금 내역과 소계</summary>
    public class WorkReceiptReport : TableReport
    {
        /// <summary>
        /// The master table supplies the header and total values from its first row, and the detail
        /// table supplies the listed rows.
        /// </summary>
        public WorkReceiptReport(DataTable _dtTableM, DataTable _dtTableD) : base(_dtTableM, _dtTableD) { }

        protected override string ReportTitle { get { return "작 업 영 수 증"; } }

        protected override string[,] HeaderFields
        {
            get
            {
                // The empty label before "o_addr_d" prints the address detail on its own row with
                // a blank label, directly under the main address. The other layouts use the same
                // pattern with "addr_d".
                return new string[,] {
                    { "차량번호", "car_number" }, { "고객명", "cname" }, { "정비업체", "oname" }, { "사업자번호", "comp_sn" },
                    { "대표자", "ceo_name" }, { "주소", "o_addr_m" }, { "", "o_addr_d" }, { "전화", "o_telno1" },
                    { "입고일", "dealdate" }, { "출고일", "dlivydate" }, { "담당", "chargename" } };
            }
        }

        protected override string[,] DetailColumns
        {
            get
            {
                // Amount columns print with thousands separators through FormatValue. "dealdate"
                // prints as yyyy-MM-dd when the column holds DateTime values.
                return new string[,] {
                    { "일자", "dealdate" }, { "내역", "fname" }, { "부품", "ptotal" }, { "공임", "ftotal" },
                    { "할인", "dc" }, { "입금", "rtotal" }, { "소계", "total" } };
            }
        }

        protected override string[,] TotalFields
        {
            get
            {
                // Printed only on the last page, after the final detail rows. The values come from
                // the same first master row as the header.
                return new string[,] {
                    { "부품합계", "sum_ptotal" }, { "공임합계", "sum_ftotal" }, { "할인합계", "sum_dctotal" }, { "합계", "sum_total" },
                    { "입금합계", "sum_rtotal" }, { "전잔액", "beforerecvbl" }, { "현잔액", "afrecvbl" } };
            }
        }
    }

    /// <summary>정비명세서: 마스터 = 차량/정비업체/입출고·완료일/합계, 디테일 = 정비·부품 내역과 소계</summary>
    public class WorkServiceReport : TableReport
    {
        /// <summary>
        /// Shares its detail and total layout with WorkEstimateReport. The two differ only in title
        /// and header fields.
        /// </summary>
        public WorkServiceReport(DataTable _dtTableM, DataTable _dtTableD) : base(_dtTableM, _dtTableD) { }

        protected override string ReportTitle { get { return "정 비 명 세 서"; } }

        protected override string[,] HeaderFields
        {
            get
            {
                // Reads the company columns without the "o_" prefix that WorkReceiptReport uses.
                // The master table passed here must use these names, or the cells print blank.
                return new string[,] {
                    { "차량번호", "car_number" }, { "차명", "cname" }, { "정비업체", "comp_name" }, { "사업자번호", "comp_sn" },
                    { "정비업등록번호", "imprmn_entnum" }, { "대표자", "ceo_name" }, { "주소", "addr_m" }, { "", "addr_d" },
                    { "전화", "telno1" }, { "주행거리", "km" }, { "입고일", "dealdate" }, { "출고일", "dlivydate" },
                    { "정비완료일", "completedate" }, { "담당", "chargename" }, { "정비내역", "fixtotal" } };
            }
        }

        protected override string[,] DetailColumns
        {
            get
            {
                // "qty" and "price" are boxed numbers or numeric strings in the detail table, and
                // both come out with thousands separators.
                return new string[,] {
                    { "내역", "fname" }, { "상태", "pstate" }, { "수량", "qty" }, { "단가", "price" }, { "부품", "ptotal" },
                    { "공임", "ftotal" }, { "공급가", "sup_amt" }, { "부가세", "vat" }, { "소계", "total" } };
            }
        }

        protected override string[,] TotalFields
        {
            get
            {
                return new string[,] {
                    { "부품합계", "sum_ptotal" }, { "공임합계", "sum_ftotal" }, { "공급가합계", "sum_sup_amt" },
                    { "부가세합계", "sum_vat" }, { "합계", "sum_total" } };
            }
        }
    }

    /// <summary>견적서: 마스터 = 차량/업체/견적일/합계, 디테일 = 정비·부품 내역과 소계</summary>
    public class WorkEstimateReport : TableReport
    {
        /// <summary>
        /// The header carries a single estimate date ("estidate") in place of the arrival, delivery
        /// and completion dates used by WorkServiceReport.
        /// </summary>
        public WorkEstimateReport(DataTable _dtTableM, DataTable _dtTableD) : base(_dtTableM, _dtTableD) { }

        protected override string ReportTitle { get { return "견 적 서"; } }

        protected override string[,] HeaderFields
        {
            get
            {
                // Has no "dealdate", "dlivydate" or "completedate" entries, so those columns are
                // never printed even if the master table has them.
                return new string[,] {
                    { "차량번호", "car_number" }, { "차명", "cname" }, { "업체", "comp_name" }, { "사업자번호", "comp_sn" },
                    { "정비업등록번호", "imprmn_entnum" }, { "대표자", "ceo_name" }, { "주소", "addr_m" }, { "", "addr_d" },
                    { "전화", "telno1" }, { "주행거리", "km" }, { "견적일", "estidate" } };
            }
        }

        protected override string[,] DetailColumns
        {
            get
            {
                return new string[,] {
                    { "내역", "fname" }, { "상태", "pstate" }, { "수량", "qty" }, { "단가", "price" }, { "부품", "ptotal" },
                    { "공임", "ftotal" }, { "공급가", "sup_amt" }, { "부가세", "vat" }, { "소계", "total" } };
            }
        }

        protected override string[,] TotalFields
        {
            get
            {
                return new string[,] {
                    { "부품합계", "sum_ptotal" }, { "공임합계", "sum_ftotal" }, { "공급가합계", "sum_sup_amt" },
                    { "부가세합계", "sum_vat" }, { "합계", "sum_total" } };
            }
        }
    }

    /// <summary>작업지시서: 한 테이블의 행마다 작업 항목, 차량·고객·일자는 첫 행에서 찍는다</summary>
    public class WorkOrderReport : TableReport
    {
        /// <summary>
        /// The same table is passed as master and detail. Its first row fills the header, and every
        /// row, the first included, is listed in the detail table.
        /// </summary>
        public WorkOrderReport(DataTable _dtTable) : base(_dtTable, _dtTable) { }

        protected override string ReportTitle { get { return "작 업 지 시 서"; } }

        protected override string[,] HeaderFields
        {
            get
            {
                // Header values such as the car and dates are taken only from the first row.
                // Differing values in later rows are not shown.
                return new string[,] {
                    { "차량번호", "car_number" }, { "차명", "car_name" }, { "고객명", "comp_name" }, { "연락처", "hpno" },
                    { "주소", "addr_m" }, { "", "addr_d" }, { "보험사", "ins_name" }, { "작성일", "dealdate" },
                    { "입고일", "arrivaldate" }, { "출고예정일", "outdate" } };
            }
        }

        protected override string[,] DetailColumns
        {
            get
            {
                // With no TotalFields override, the last page ends with an empty totals grid after
                // the item rows.
                return new string[,] {
                    { "작업내역", "fname" }, { "외주비고", "vendorbigo" }, { "공급가", "sup_amt" }, { "부가세", "vat" },
                    { "금액", "tot_amt" }, { "부속품", "tot_amt_w" }, { "합계", "total" } };
            }
        }
    }
}
