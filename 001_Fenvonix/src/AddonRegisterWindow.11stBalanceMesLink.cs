/*
 * Installs database schema and seed data for three add-on features: an open-market code dictionary
 * with sale and order sync link tables, per-office customer balance tables, and an MES production
 * link. Each method builds one SQL statement at a time in a local string, sends it through
 * GVar.Db, and then reuses the string for the next statement. Within a method the order of
 * statements matters, because later tables hold foreign keys to earlier ones and the seed inserts
 * need their tables to exist. The methods share no fields, so the only shared state is the
 * database. None of the CREATE statements use IF NOT EXISTS, so they expect a database that does
 * not yet have these tables.
 */
using ZalneVia;
using ZalneVia.DB;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        /// <summary>
        /// 동기화 코드사전
        /// </summary>
        private void DbUpdate_MjOpenMarket_11st()
        {
            // Holds one statement at a time; each block starts with a plain assignment so no text
            // from the previous statement carries over.
            string SQL = string.Empty;

            // 코드사전 카테고리
            SQL = "CREATE TABLE `11st_code_dict_category` (";
            // Category codes are plain integers; the insert below uses 0 through 11, and the
            // dictionary rows refer to them through cate_code.
            SQL += " `code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            SQL += " `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            SQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            SQL += " PRIMARY KEY(`code`)";
            SQL += " )";
            SQL += " COMMENT = '오픈마켓[11번가] 코드사전 카테고리'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            // Must run before the dictionary table is created, because that table's foreign key
            // references this table's code column.
            GVar.Db.ExecuteNonQuery(SQL);

            // 코드사전
            SQL = "CREATE TABLE `11st_code_dictionary` (";
            SQL += " `cate_code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            // Kept as text rather than a number so codes with leading zeros, such as '00002' or
            // '01', and letter codes such as 'N' or 'A01' survive unchanged.
            SQL += " `code` VARCHAR(100) NOT NULL COMMENT '코드',";
            SQL += " `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            // Display order within one category; it is set per row and does not follow the code's
            // own order.
            SQL += " `line` INT(11) NOT NULL COMMENT '정렬',";
            SQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            // The key is the pair, so the same code can appear in several categories, e.g. 'N'
            // under categories 1, 3, 4 and 5, and '101' under both 0 and 7.
            SQL += " PRIMARY KEY(`cate_code`, `code`) USING BTREE,";
            // RESTRICT blocks deleting a category while codes still point at it; CASCADE carries a
            // renumbered category code into every dictionary row.
            SQL += " CONSTRAINT `fk_11st_code_dictionary__cate_code` FOREIGN KEY(`cate_code`) REFERENCES `11st_code_dict_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            SQL += " )";
            SQL += " COMMENT = '오픈마켓[11번가] 코드사전'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(SQL);

            // 카테고리 입력
            SQL = "INSERT INTO `11st_code_dict_category` (`code`, `name`) VALUES";
            // Must run before the dictionary insert, since every cate_code used there (0 to 11)
            // has to exist first or the foreign key rejects the rows; remarks falls back to its ''
            // default.
            SQL += " (0, '판매상태'),";
            SQL += " (1, '단일부품여부'),";
            SQL += " (2, '판매형태'),";
            SQL += " (3, '대행업체여부'),";
            SQL += " (4, '즉시할인쿠폰적용여부'),";
            SQL += " (5, '전세계배송이용여부'),";
            SQL += " (6, '재고상태'),";
            SQL += " (7, '주문상태'),";
            SQL += " (8, '배송지착불여부'),";
            SQL += " (9, '택배사코드'),";
            SQL += " (10, '배송방식'),";
            SQL += " (11, '문의유형')";
            GVar.Db.ExecuteNonQuery(SQL);

            // 코드사전 입력
            SQL = "INSERT INTO `11st_code_dictionary` (`cate_code`, `code`, `name`, `line`) ";
            SQL += " VALUES";
            // Category 0 has two code ranges, 101–110 and 201–209, numbered 1 through 19 in one
            // run; names may repeat, such as '승인전' for 102 and 201, because only the code pair has
            // to be unique.
            SQL += "(0, '101', '승인대기', 1), ";
            SQL += "(0, '102', '승인전', 2), ";
            SQL += "(0, '103', '판매중', 3), ";
            SQL += "(0, '104', '품절', 4), ";
            SQL += "(0, '105', '판매중지', 5), ";
            SQL += "(0, '106', '판매정상종료', 6), ";
            SQL += "(0, '107', '판매강제종료', 7), ";
            SQL += "(0, '108', '판매금지', 8), ";
            SQL += "(0, '109', '승인거부', 9), ";
            SQL += "(0, '110', '승인완료', 10), ";
            SQL += "(0, '201', '승인전', 11), ";
            SQL += "(0, '202', '진행예정', 12), ";
            SQL += "(0, '203', '진행중', 13), ";
            SQL += "(0, '204', '경매낙찰종료', 14), ";
            SQL += "(0, '205', '경매유찰종료', 15), ";
            SQL += "(0, '206', '경매중지', 16), ";
            SQL += "(0, '207', '경매강제종료', 17), ";
            SQL += "(0, '208', '승인거부', 18), ";
            SQL += "(0, '209', '승인완료', 19), ";
            SQL += "(1, 'N', '일반', 1), ";
            SQL += "(1, 'R', '전환가능', 2), ";
            SQL += "(1, 'Y', '단일', 3), ";
            SQL += "(2, '01', '고정가판매', 1), ";
            SQL += "(2, '02', '공동구매', 2), ";
            SQL += "(3, 'N', '대행업체아님', 2), ";
            SQL += "(3, 'Y', '대행업체', 1), ";
            SQL += "(4, 'N', '적용안함', 2), ";
            SQL += "(4, 'Y', '적용함', 1), ";
            SQL += "(5, 'N', '이용안함', 2), ";
            SQL += "(5, 'Y', '이용', 1), ";
            SQL += "(6, '01', '사용', 1), ";
            SQL += "(6, '02', '품절', 2), ";
            SQL += "(7, '101', '주문완료', 1), ";
            SQL += "(7, '102', '입금대기', 2), ";
            SQL += "(7, '103', '예약대기', 3), ";
            SQL += "(7, '200', '배송지입력대기', 4), ";
            SQL += "(7, '201', '예약결제완료', 5), ";
            SQL += "(7, '202', '결제완료', 6), ";
            SQL += "(7, '301', '발주확인', 7), ";
            SQL += "(7, '401', '발송완료', 8), ";
            SQL += "(7, '501', '배송완료', 9), ";
            SQL += "(7, '601', '클레임진행중', 10), ";
            SQL += "(7, '701', '취소처리중', 11), ";
            SQL += "(7, '801', '재승인대기중', 12), ";
            SQL += "(7, '901', '수취확인', 13), ";
            SQL += "(7, 'A01', '반품완료', 14), ";
            SQL += "(7, 'B01', '주문취소', 15), ";
            SQL += "(7, 'C01', '수취확인후주문취소', 16), ";
            SQL += "(8, '01', '선불', 1), ";
            SQL += "(8, '02', '착불', 2), ";
            SQL += "(8, '03', '무료', 3), ";
            SQL += "(9, '00002', '로젠택배', 5), ";
            SQL += "(9, '00007', '우체국택배/등기', 4), ";
            SQL += "(9, '00011', '한진택배', 3), ";
            SQL += "(9, '00012', '롯데(현대)택배', 2), ";
            SQL += "(9, '00021', '대신택배', 50), ";
            SQL += "(9, '00022', '일양로지스', 80), ";
            SQL += "(9, '00023', 'ACI', 8), ";
            SQL += "(9, '00025', 'WIZWA', 38), ";
            SQL += "(9, '00026', '경동택배', 44), ";
            SQL += "(9, '00027', '천일택배', 84), ";
            SQL += "(9, '00034', 'CJ대한통운', 1), ";
            SQL += "(9, '00035', '합동택배', 94), ";
            SQL += "(9, '00036', '삼성전자물류', 61), ";
            SQL += "(9, '00037', '건영택배', 43), ";
            SQL += "(9, '00038', 'LG전자물류', 28), ";
            SQL += "(9, '00039', 'DHL (해외)', 14), ";
            SQL += "(9, '00040', '롯데글로벌 (해외)', 56), ";
            SQL += "(9, '00041', '범한판토스 (국제특송)', 58), ";
            SQL += "(9, '00042', '에어보이익스프레스 (국제특송)', 68), ";
            SQL += "(9, '00044', 'APEX(ECMS Express) (해외)', 9), ";
            SQL += "(9, '00045', 'CJ대한통운 국제특송(해외)', 11), ";
            SQL += "(9, '00046', 'DHL Global Mail (해외)', 15), ";
            SQL += "(9, '00047', 'Fedex (해외)', 18), ";
            SQL += "(9, '00048', 'GSI익스프레스 (해외)', 20), ";
            SQL += "(9, '00049', 'GSM NtoN (국제특송)', 21), ";
            SQL += "(9, '00050', 'i-Parcel (해외)', 25), ";
            SQL += "(9, '00051', 'TNT Express (해외)', 34), ";
            SQL += "(9, '00052', 'TPL', 35), ";
            SQL += "(9, '00053', 'UPS (해외)', 36), ";
            SQL += "(9, '00054', 'USPS (해외)', 37), ";
            SQL += "(9, '00056', 'GPS LOGIX (해외)', 19), ";
            SQL += "(9, '00057', '성원글로벌 (국제특송)', 62), ";
            SQL += "(9, '00058', 'EMS (해외)', 16), ";
            SQL += "(9, '00060', 'CVSnet편의점택배', 13), ";
            SQL += "(9, '00061', 'CU편의점택배', 12), ";
            SQL += "(9, '00062', '우리택배', 73), ";
            SQL += "(9, '00063', 'SLX택배', 33), ";
            SQL += "(9, '00064', '한의사랑택배', 93), ";
            SQL += "(9, '00065', '용마로지스', 72), ";
            SQL += "(9, '00066', '세방택배', 64), ";
            SQL += "(9, '00067', '농협택배', 48), ";
            SQL += "(9, '00068', 'HI택배', 23), ";
            SQL += "(9, '00069', '원더스퀵', 75), ";
            SQL += "(9, '00070', '홈픽택배', 98), ";
            SQL += "(9, '00071', '대운글로벌 (국제특송)', 51), ";
            SQL += "(9, '00072', 'KGL 네트웍스 (국제특송)', 27), ";
            SQL += "(9, '00073', 'LineExpress (해외)', 29), ";
            SQL += "(9, '00074', '2fast익스프레스 (해외)', 42), ";
            SQL += "(9, '00077', '시알로지텍 (국제특송)', 66), ";
            SQL += "(9, '00079', 'cway express (국제특송)', 41), ";
            SQL += "(9, '00080', 'ACE Express (해외)', 7), ";
            SQL += "(9, '00081', '퍼레버택배', 88), ";
            SQL += "(9, '00082', '홈이노베이션로지스', 96), ";
            SQL += "(9, '00083', '자이언트', 81), ";
            SQL += "(9, '00085', '위니아딤채 본사설치', 76), ";
            SQL += "(9, '00086', '고려택배', 45), ";
            SQL += "(9, '00087', '애니트랙', 67), ";
            SQL += "(9, '00088', '우리한방택배', 74), ";
            SQL += "(9, '00089', '대림통운', 49), ";
            SQL += "(9, '00090', 'IK 물류', 26), ";
            SQL += "(9, '00091', '성훈 물류', 63), ";
            SQL += "(9, '00092', 'YJS글로벌(영국)', 39), ";
            SQL += "(9, '00094', '은하쉬핑', 77), ";
            SQL += "(9, '00095', 'YJS글로벌(월드)', 40), ";
            SQL += "(9, '00096', 'LOTOS CORPORATION', 30), ";
            SQL += "(9, '00097', '제니엘시스템', 82), ";
            SQL += "(9, '00098', 'Euro Parcel (해외)', 17), ";
            SQL += "(9, '00099', '기타', 46), ";
            SQL += "(9, '00100', '엘서비스', 69), ";
            SQL += "(9, '00101', '로지스밸리택배', 54), ";
            SQL += "(9, '00102', '프레시솔루션', 90), ";
            SQL += "(9, '00103', '풀앳홈', 89), ";
            SQL += "(9, '00104', '제이로지스트', 83), ";
            SQL += "(9, '00105', '스마트로지스', 65), ";
            SQL += "(9, '00106', '이투마스(ETOMARS)', 79), ";
            SQL += "(9, '00107', '큐런택배', 85), ";
            SQL += "(9, '00108', '큐익스프레스', 86), ";
            SQL += "(9, '00109', '오늘의픽업', 70), ";
            SQL += "(9, '00111', 'SB GLS', 32), ";
            SQL += "(9, '00112', '롯데칠성', 57), ";
            SQL += "(9, '00113', 'LTL', 31), ";
            SQL += "(9, '00114', 'GTS로지스', 22), ";
            SQL += "(9, '00115', '홈픽 오늘도착', 97), ";
            SQL += "(9, '00116', '(주)팀프레시', 6), ";
            SQL += "(9, '00117', '브릿지 로지스', 59), ";
            SQL += "(9, '00118', '하이브시티', 92), ";
            SQL += "(9, '00119', '두발히어로', 53), ";
            SQL += "(9, '00120', '로지스파트너', 55), ";
            SQL += "(9, '00121', '투데이', 87), ";
            SQL += "(9, '00122', '현대글로비스', 95), ";
            SQL += "(9, '00123', 'ARGO', 10), ";
            SQL += "(9, '00124', '더바오', 52), ";
            SQL += "(9, '00125', '핑퐁', 91), ";
            SQL += "(9, '00126', 'HY', 24), ";
            SQL += "(9, '00127', '삼다수 가정배송', 60), ";
            SQL += "(9, '00128', '와이드테크', 71), ";
            SQL += "(9, '00129', '이스트라', 78), ";
            SQL += "(9, '00130', '나은물류', 47), ";
            // Category 10 codes skip values ('01', '04', '05', '06', '99'), but their lines run 1
            // to 5 in code order.
            SQL += "(10, '01', '택배', 1), ";
            SQL += "(10, '04', '우편(소포/등기)', 2), ";
            SQL += "(10, '05', '직접전달(화물배달)', 3), ";
            SQL += "(10, '06', '퀵서비스', 4), ";
            SQL += "(10, '99', '배송없음', 5), ";
            SQL += "(11, '01', '부품', 1), ";
            SQL += "(11, '02', '배송', 2), ";
            SQL += "(11, '03', '반품/환불/취소', 3), ";
            SQL += "(11, '04', '교환/변경', 4), ";
            // The final tuple has no trailing comma, which closes the VALUES list; a row appended
            // after it needs a comma added here.
            SQL += "(11, '05', '기타', 5) ";
            GVar.Db.ExecuteNonQuery(SQL);

            // Links a sale master record to an order number for a given site key.
            SQL = "CREATE TABLE `om_11st_sale_m` (";
            SQL += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            SQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            SQL += " `ordNo` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '주문번호',";
            // The three-column key lets one midx hold several order numbers per site, but the same
            // triple only once; an empty ordNo from the default counts as one such value.
            SQL += " PRIMARY KEY(`om_key`, `midx`, `ordNo` ),";
            // The separate indexes on midx and ordNo serve lookups that do not start with om_key,
            // which the primary key alone cannot serve.
            SQL += " INDEX `idx_om_11st_sale_m__midx` (`midx`),";
            SQL += " INDEX `idx_om_11st_sale_m__orderid` (`ordNo`),";
            // Both foreign keys cascade, so deleting a site key or a sale master row also removes
            // its link rows.
            SQL += " CONSTRAINT `fk_om_11st_sale_m__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            SQL += " CONSTRAINT `fk_om_11st_sale_m__midx` FOREIGN KEY(`midx`) REFERENCES `sale_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = '오픈마켓[11번가] 정비동기화'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(SQL);

            // Same shape as the sale link table, but midx refers to sale_ord_m instead of sale_m.
            SQL = "CREATE TABLE `om_11st_ord_m` (";
            SQL += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            SQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            SQL += " `ordNo` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '주문번호',";
            SQL += " PRIMARY KEY(`om_key`, `midx`, `ordNo`),";
            SQL += " INDEX `idx_om_11st_ord_m__orderid` (`ordNo`),";
            SQL += " INDEX `idx_om_11st_ord_m__midx` (`midx`),";
            SQL += " CONSTRAINT `fk_om_11st_ord_m__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            // Deleting or renumbering a sale_ord_m row removes or renumbers its link rows here.
            SQL += " CONSTRAINT `fk_om_11st_ord_m__midx` FOREIGN KEY(`midx`) REFERENCES `sale_ord_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = '오픈마켓[11번가] 주문동기화'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(SQL);
        }

        /// <summary>
        /// office_x_customer_balance_manage 설치
        /// </summary>
        /// <returns></returns>
        private bool DbUpdate_OfficeCustomerBalanceManage()
        {
            // Each block below resets this to empty and then appends, so the first CREATE starts
            // from an empty string as well.
            string SQL = string.Empty;

            // 기초잔액 테이블
            SQL += "CREATE TABLE `office_x_customer_begin_balance` (";
            // Year-month key for opening balances; the seed rows below all use 0.
            SQL += " `yyyymm` INT(11) NOT NULL COMMENT '년월',";
            SQL += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            // Defaults to office 1 when a row is written without an office code.
            SQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            SQL += " `begin_arrear` DOUBLE NOT NULL DEFAULT '0' COMMENT '기초 미불금',";
            SQL += " `begin_recvbl` DOUBLE NOT NULL DEFAULT '0' COMMENT '기초 미수금',";
            SQL += " `begin_pt` DOUBLE NOT NULL DEFAULT '0' COMMENT '기초 포인트',";
            SQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            SQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // The database maintains this column: it is set on insert and refreshed on every
            // update, so callers need not write it.
            SQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            SQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // One opening-balance row per month, customer and office; a second row for the same
            // triple is rejected.
            SQL += " PRIMARY KEY(`yyyymm`, `ccode`, `ocode`),";
            SQL += " INDEX `fk_office_x_customer_begin_balance__ccode` (`ccode`),";
            SQL += " INDEX `fk_office_x_customer_begin_balance__ocode` (`ocode`),";
            SQL += " CONSTRAINT `fk_office_x_customer_begin_balance__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            SQL += " CONSTRAINT `fk_office_x_customer_begin_balance__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = '사업장별 거래처 기초잔액'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            // Goes through ExecuteNonQuerySilent, as do all statements in this method up to the
            // seed inserts.
            GVar.Db.ExecuteNonQuerySilent(SQL);

            // 현재 잔액 테이블
            SQL = string.Empty;
            // Holds one running balance per customer and office; it has no month column, unlike
            // the opening-balance table.
            SQL += "CREATE TABLE `office_x_customer_current_balance` (";
            SQL += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            SQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            SQL += " `cur_arrear` DOUBLE NOT NULL DEFAULT '0' COMMENT '현재 미불금',";
            SQL += " `cur_recvbl` DOUBLE NOT NULL DEFAULT '0' COMMENT '현재 미수금',";
            SQL += " `cur_pt` DOUBLE NOT NULL DEFAULT '0' COMMENT '현재 포인트',";
            SQL += " `bef_arrear` DOUBLE NOT NULL DEFAULT '0' COMMENT '이전 미불금',";
            SQL += " `bef_recvbl` DOUBLE NOT NULL DEFAULT '0' COMMENT '이전 미수금',";
            // Nullable: rows seeded below leave it NULL until a previous-balance date is recorded.
            SQL += " `bef_date` DATE NULL DEFAULT NULL COMMENT '이전 잔액일자',";
            SQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            // The key allows exactly one current-balance row per customer–office pair.
            SQL += " PRIMARY KEY(`ccode`, `ocode`),";
            SQL += " INDEX `fk_office_x_customer_current_balance__ccode` (`ccode`),";
            SQL += " INDEX `fk_office_x_customer_current_balance__ocode` (`ocode`),";
            SQL += " CONSTRAINT `fk_office_x_customer_current_balance__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            SQL += " CONSTRAINT `fk_office_x_customer_current_balance__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = '사업장별 거래처 현잔액'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuerySilent(SQL);

            // 잔액이동
            SQL = string.Empty;
            // Records balance transfers of one customer from one office to another.
            SQL += "CREATE TABLE `office_x_customer_move_balance` (";
            // Auto-increment key, so each transfer is its own row even if date, offices and
            // customer repeat.
            SQL += " `nidx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '자동번호',";
            SQL += " `dealdate` DATE NOT NULL COMMENT '이동일자',";
            // The _o column is the sending office and the _i column the receiving office; both
            // default to office 1 and both reference offices.
            SQL += " `ocode_o` INT(11) NOT NULL DEFAULT '1' COMMENT '(출)사업장코드',";
            SQL += " `ocode_i` INT(11) NOT NULL DEFAULT '1' COMMENT '(입)사업장코드',";
            SQL += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            SQL += " `arrear` DOUBLE NOT NULL DEFAULT '0' COMMENT '미불금',";
            SQL += " `recvbl` DOUBLE NOT NULL DEFAULT '0' COMMENT '미수금',";
            SQL += " `pt` DOUBLE NOT NULL DEFAULT '0' COMMENT '포인트',";
            SQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            SQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            SQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            SQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            SQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            SQL += " PRIMARY KEY(`nidx`),";
            SQL += " INDEX `idx_office_x_customer_move_balance__dealdate` (`dealdate`),";
            SQL += " INDEX `fk_office_x_customer_move_balance__ccode` (`ccode`),";
            SQL += " INDEX `fk_office_x_customer_current_move__ocode_o` (`ocode_o`),";
            SQL += " INDEX `fk_office_x_customer_current_move__ocode_i` (`ocode_i`),";
            SQL += " CONSTRAINT `fk_office_x_customer_current_move__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            SQL += " CONSTRAINT `fk_office_x_customer_current_move__ocode_o` FOREIGN KEY (`ocode_o`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            SQL += " CONSTRAINT `fk_office_x_customer_current_move__ocode_i` FOREIGN KEY (`ocode_i`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = '사업장별 거래처 잔액 이동'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuerySilent(SQL);

            // Seeds opening balances of zero for month 0.
            SQL = string.Empty;
            SQL += "INSERT INTO `office_x_customer_begin_balance` (`yyyymm`, `ccode`, `ocode`, `begin_arrear`, `begin_recvbl`, `begin_pt`, `data_created`, `data_creator`, `data_updater`)";
            // NOW() supplies data_created, which has no default; creator and updater are 0.
            SQL += " SELECT 0, c.code, o.code, 0, 0, 0, NOW(), 0, 0";
            // The comma join is a cross product, one row per office–customer pair: 3 offices and
            // 100 customers give 300 rows, and an empty offices or customers table gives none.
            SQL += " FROM offices o, customers c";
            // Only the order in which rows are written depends on this; the key decides
            // uniqueness.
            SQL += " ORDER BY c.code, o.code";
            GVar.Db.ExecuteNonQuerySilent(SQL);

            SQL = string.Empty;
            // Seeds a zeroed current balance for the same pairs; the bef_ columns take their 0
            // defaults and bef_date stays NULL.
            SQL += "INSERT INTO `office_x_customer_current_balance` (`ccode`, `ocode`, `cur_arrear`, `cur_recvbl`, `cur_pt`)";
            SQL += " SELECT c.code, o.code, 0, 0, 0";
            SQL += " FROM offices o, customers c";
            SQL += " ORDER BY c.code, o.code";
            GVar.Db.ExecuteNonQuerySilent(SQL);

            // receive: bf_recvbl_back_office added & initialized
            SQL = "";
            // 이전 미수금(사업장)
            SQL = " ALTER TABLE `receive`";
            // New rows that never set this column get -1.
            SQL += " ADD COLUMN `bf_recvbl_back_office` DOUBLE NOT NULL DEFAULT '-1' COMMENT 'POS입금시 전미수(사업장별)'";
            GVar.Db.ExecuteNonQuery(SQL);

            // 초기화
            SQL = string.Empty;
            // No WHERE clause, so every existing receive row is overwritten from bf_recvbl_back;
            // this must follow the ALTER and needs bf_recvbl_back to already exist.
            SQL += " UPDATE receive";
            SQL += " SET bf_recvbl_back_office = bf_recvbl_back";
            GVar.Db.ExecuteNonQuery(SQL);

            // There is no path that returns false; the method returns true whenever it reaches the
            // end.
            return true;
        }

        /// <summary>
        /// MES 설치
        /// </summary>
        /// <returns></returns>
        private bool DbUpdate_MesLink()
        {
            // Reused for each of the two statements below.
            string SQL = string.Empty;

            // 생산데이터
            SQL = string.Empty;
            // Pairs a production record with an MES lot key; the two-column key allows several lot
            // keys per production record.
            SQL = "CREATE TABLE `mes_make_link` (";
            SQL += " `midx` INT(11) NOT NULL COMMENT '생산코드',";
            // Only midx has a foreign key, so lidx values are not checked against any table here.
            SQL += " `lidx` INT(11) NOT NULL COMMENT 'MES로크마스터KEY',";
            SQL += " PRIMARY KEY(`midx`, `lidx`),";
            SQL += " INDEX `fk_mes_make_link__midx` (`midx`),";
            // Deleting a makelist_m row also removes its link rows.
            SQL += " CONSTRAINT `fk_mes_make_link__midx` FOREIGN KEY(`midx`) REFERENCES `makelist_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            SQL += " )";
            SQL += " COMMENT = 'MES 생산동기화'";
            SQL += " COLLATE = 'utf8_general_ci'";
            SQL += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(SQL);

            // Each new column is placed AFTER the one before it, starting from data_updater, so
            // makelist_m must already have data_updater and the three clauses must stay in this
            // order.
            SQL = "ALTER TABLE `makelist_m`";
            SQL += " ADD COLUMN `mes_lot_code` VARCHAR(20) NOT NULL DEFAULT '' COMMENT 'mes연동 로트코드' AFTER `data_updater`,";
            SQL += " ADD COLUMN `mes_mft_name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'mes연동 공정명' AFTER `mes_lot_code`,";
            SQL += " ADD COLUMN `mes_line_name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'mes 연동 라인명' AFTER `mes_mft_name`";
            GVar.Db.ExecuteNonQuery(SQL);

            // 권한등록
            UpdateAuthorityItem("MesLinkManageUC", "MES 연동자료 관리", 91, false, false, false, false, false, string.Empty, "");

            // Reached after the authority item for the MES link screen is registered; as in the
            // balance method, no path returns false.
            return true;
        }
    }
}
