/*
 * Builds and runs MySQL-style DDL and seed statements that add the open-market schema: a
 * marketplace list, per-office marketplace credentials, mappings from local parts and customers to
 * marketplace identifiers, a code dictionary for one marketplace's status and reason codes, and
 * tables tying its order numbers to local sale records. DbUpdate_MjOpenMarket creates the shared
 * tables first, then calls DbUpdate_MjOpenMarket_Naver and DbUpdate_MjOpenMarket_11st, whose
 * tables point back at om_sitekey. Each statement is assembled in one reused sql string and handed
 * to GVar.Db.ExecuteNonQuery before the next is built, so statement order is also dependency
 * order. No CREATE TABLE uses IF NOT EXISTS, so these methods assume the tables are absent.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    public partial class AddonRegisterWindow : Window
    {
        // 오픈마켓[스마트스토어]테이블업데이트
        private bool DbUpdate_MjOpenMarket()
        {
            // Tables are created so every foreign-key target exists first: om_category before
            // om_sitekey, and om_sitekey before the three mapping tables that reference it. The
            // offices, customers and product_m tables referenced below are not created in this
            // method and must already be present, since InnoDB with foreign-key checks on refuses
            // a constraint to a missing table. The method has no path that returns false; reaching
            // the end yields true.
            string sql = string.Empty;

            // 오픈마켓 카테고리
            sql = "CREATE TABLE `om_category` (";
            // code is the value om_sitekey.omcode points to; name holds the marketplace's display
            // label.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '오픈마켓명',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '오픈마켓 카테고리'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);
            // 기초자료 입력하기
            sql = "INSERT INTO `om_category` (`name`) VALUES ('스마트스토어'),('G마켓/옥션'),('11번가'),('인터파크'),('위메프'),('쿠팡')";
            // The six rows go in one INSERT without listing code, so AUTO_INCREMENT assigns codes
            // in row order; on an empty table with default increment settings they come out as 1
            // through 6.
            GVar.Db.ExecuteNonQuery(sql);

            // 오픈마켓 인증키 관리 테이블
            sql = "CREATE TABLE `om_sitekey` (";
            // One row per credential set: an office (ocode) tied to one marketplace category
            // (omcode), with two key strings, an optional customer, an order-sync mode and a
            // cached access token with its expiry.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `ocode` INT(11) NOT NULL COMMENT '사업장코드',";
            sql += " `omcode` INT(11) NOT NULL COMMENT '오픈마켓카테고리',";
            sql += " `key1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'key1',";
            sql += " `key2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'key2',";
            // ccode is the only nullable foreign-key column here; a NULL value skips the customers
            // check, so a site key can exist with no customer attached.
            sql += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '거래처코드',";
            // The column comment defines 0 and 1 as the two price sources for order sync; nothing
            // in the schema stops other TINYINT values.
            sql += " `sync_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주문동기화구분(0:오픈마켓 부품단가, 1:천년부품단가)',";
            sql += " `accesstoken` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '인증토큰' ,";
            // expires_at may be NULL, so a row without any token yet needs no expiry value.
            sql += " `expires_at` DATETIME NULL DEFAULT NULL COMMENT '인증토큰만료일시',";
            // data_created is DATETIME NOT NULL with no default, so every INSERT must supply it;
            // data_updated is a TIMESTAMP that fills itself on insert and refreshes on each
            // UPDATE. The same audit-column pattern repeats in every mapping table below.
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`),";
            sql += " INDEX `idx_om_sitekey__ocode` (`ocode`),";
            sql += " INDEX `idx_om_sitekey__omcode` (`omcode`),";
            sql += " INDEX `idx_om_sitekey__ccode` (`ccode`),";
            // All three constraints RESTRICT deletes: an office, marketplace category or customer
            // still referenced by a site key cannot be removed, while ON UPDATE CASCADE rewrites
            // the stored codes here if a parent code changes.
            sql += " CONSTRAINT `fk_om_sitekey__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_om_sitekey__omcode` FOREIGN KEY(`omcode`) REFERENCES `om_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_om_sitekey__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '오픈마켓 인증키 관리'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // 오픈마켓 부품 매핑 테이블
            sql = "CREATE TABLE `om_prod_sync` (";
            // Maps one local part (pcode) under one site key to a marketplace product number and
            // option number, keeping the marketplace's product and option names alongside.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `om_pcode` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 부품번호',";
            sql += " `om_opcode` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 옵션번호',";
            sql += " `om_pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 부품명',";
            sql += " `om_opname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 옵션명',";
            // The comment defines 0 and 1; TINYINT itself accepts -128 to 127, and nothing here
            // narrows it.
            sql += " `autoyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '미정(0:자동, 1:수동)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`),";
            sql += " INDEX `idx_om_prod_sync__om_key` (`om_key`),";
            sql += " INDEX `idx_om_prod_sync__pcode` (`pcode`),";
            sql += " INDEX `idx_om_prod_sync__om_pcode` (`om_pcode`),";
            sql += " INDEX `idx_om_prod_sync__om_opcode` (`om_opcode`),";
            // Unlike om_sitekey's RESTRICT, both constraints cascade on delete: removing a site
            // key or a product_m row also removes its mapping rows.
            sql += " CONSTRAINT `fk_om_prod_sync__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_om_prod_sync__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '오픈마켓 부품 매핑 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // 오픈마켓 거래처 매핑 테이블
            sql = "CREATE TABLE `om_cust_sync` (";
            // Ties a local customer to a marketplace buyer recorded by orderer name, member number
            // and member id, each indexed so a buyer can be looked up by any one of the three.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            sql += " `ccode` INT(11) NOT NULL COMMENT '거래처코드',";
            sql += " `ordername` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '오픈마켓 주문자명',";
            sql += " `memno` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '오픈마켓 회원번호',";
            sql += " `memid` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '오픈마켓 회원아이디',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`),";
            sql += " INDEX `idx_om_cust_sync__om_key` (`om_key`),";
            sql += " INDEX `idx_om_cust_sync__ccode` (`ccode`),";
            sql += " INDEX `idx_om_cust_sync__ordername` (`ordername`),";
            sql += " INDEX `idx_om_cust_sync__memno` (`memno`),";
            sql += " INDEX `idx_om_cust_sync__memid` (`memid`),";
            sql += " CONSTRAINT `fk_om_cust_sync__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            // Deleting the site key or the customer deletes these mapping rows with it.
            sql += " CONSTRAINT `fk_om_cust_sync__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '오픈마켓 거래처 매핑 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // 오픈마켓 - 천년부품 코드연계 테이블
            sql = "CREATE TABLE `om_prod_link` (";
            // There is no surrogate code column; a row's identity is the four-column primary key
            // below.
            sql += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `om_pcode` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 부품번호',";
            sql += " `om_opcode` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트 옵션번호',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The composite key lets one part link to several marketplace product/option pairs
            // under a site key, and one pair to several parts, but the exact same four values
            // cannot be stored twice, so a repeated insert fails. All four columns are NOT NULL,
            // which MySQL requires of primary-key columns.
            sql += " PRIMARY KEY(`om_key`, `pcode`, `om_pcode`, `om_opcode`),";
            sql += " INDEX `idx_om_prod_link__om_key` (`om_key`),";
            sql += " INDEX `idx_om_prod_link__pcode` (`pcode`),";
            sql += " INDEX `idx_om_prod_link__om_pmcode` (`om_pcode`),";
            sql += " INDEX `idx_om_prod_link__om_pdcode` (`om_opcode`),";
            // Both links cascade on delete, so removing a site key or a part drops its link rows.
            sql += " CONSTRAINT `fk_om_prod_link__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE, ";
            sql += " CONSTRAINT `fk_om_prod_link__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '오픈마켓-천년부품 코드 연계 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // 오픈마켓[스마트스토어]를 위한 부품별 필수상세사항을 위한 코드사전
            DbUpdate_MjOpenMarket_Naver();

            // 오픈마켓[11번가]를 위한 부품별 필수상세사항을 위한 코드사전
            DbUpdate_MjOpenMarket_11st();

            // Always reached once every statement above has been handed to ExecuteNonQuery.
            return true;
        }

        // 오픈마켓[스마트스토어]를 위한 부품별 필수상세사항을 위한 코드사전
        // 해당 사이트에 맞는 처리를 위한 기초코드 전송을 위함
        // https://apicenter.commerce.naver.com/docs/common
        private void DbUpdate_MjOpenMarket_Naver()
        {
            // Creates a two-level code dictionary (categories, then codes inside a category),
            // seeds both levels, and then creates two order-link tables. The order is fixed:
            // category table, dictionary table with its foreign key to it, category rows,
            // dictionary rows that need those categories, then the link tables.
            string sql = string.Empty;

            // 테이블을 업데이트 한다
            sql = "CREATE TABLE `naver_code_dict_category` (";
            // code is not AUTO_INCREMENT; categories are inserted below with explicit codes 0
            // through 15, and dictionary rows refer to them by those numbers.
            sql += " `code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            sql += " `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '오픈마켓[스마트스토어] 코드사전 카테고리'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);
            // 테이블을 업데이트 한다
            sql = "CREATE TABLE `naver_code_dictionary` (";
            sql += " `cate_code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            // code holds the marketplace's code string, name its label, and line the display order
            // inside one category, restarting at 1 for each category.
            sql += " `code` VARCHAR(100) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            sql += " `line` INT(11) NOT NULL COMMENT '정렬',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            // The key is (cate_code, code), so a code string only has to be unique within its
            // category: ETC appears under categories 0, 6 and 13, DELIVERY under 0 and 2, and
            // PAYED under 7 and 8, all without conflict.
            sql += " PRIMARY KEY(`cate_code`, `code`) USING BTREE,";
            // RESTRICT means a category cannot be deleted while any dictionary row still uses it.
            sql += " CONSTRAINT `fk_naver_code_dictionary__cate_code` FOREIGN KEY(`cate_code`) REFERENCES `naver_code_dict_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '오픈마켓[스마트스토어] 코드사전'";
            // With a case-insensitive collation, codes differing only in letter case count as
            // equal, so they would collide in the (cate_code, code) key.
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // 기초자료 cate_code
            sql = "INSERT INTO `naver_code_dict_category` (`code`, `name`) VALUES";
            // These category rows must exist before the dictionary insert runs, or its foreign key
            // rejects every dictionary row.
            sql += " (0, '부품문의템플릿유형'),";
            sql += " (1, '부품판매상태코드'),";
            sql += " (2, '배송방법코드'),";
            sql += " (3, '배송상세상태'),";
            sql += " (4, '택배사코드'),";
            sql += " (5, '보류유형'),";
            sql += " (6, '클레임요청사유'),";
            sql += " (7, '최종변경구분'),";
            sql += " (8, '부품주문상태'),";
            sql += " (9, '클레임구분'),";
            sql += " (10, '클레임상태'),";
            sql += " (11, '선물수락상태구분'),";
            sql += " (12, '수거상태'),";
            sql += " (13, '발송지연사유코드'), ";
            sql += " (14, '발주상태'), ";
            // The final tuple has no trailing comma; appending a category means adding a comma to
            // this one first.
            sql += " (15, '수수료선결제상태구분')";
            GVar.Db.ExecuteNonQuery(sql);

            // 기초자료 naver_code_dictionary
            sql = "INSERT INTO `naver_code_dictionary` (`cate_code`, `code`, `name`, `line`) ";
            sql += " VALUES";
            // Every dictionary row goes into one INSERT built over many concatenations, each
            // fragment ending in a comma except the last. InnoDB treats the statement as one unit,
            // so a single duplicate (cate_code, code) or an unknown cate_code rejects all rows.
            sql += " (0, 'PRODUCT', '부품', 1),(0, 'DELIVERY', '배송', 2),";
            sql += " (0, 'RETURN', '반품', 3),(0, 'EXCHANGE', '교환', 4),";
            sql += " (0, 'REFUND', '환불', 5),(0, 'ETC', '기타', 6),";
            // 부품판매상태
            sql += " (1, 'WAIT', '판매대기', 1),(1, 'SALE', '판매중', 2),";
            sql += " (1, 'OUTOFSTOCK', '품절', 3),(1, 'UNADMISSION', '승인대기', 4),";
            sql += " (1, 'REJECTION', '승인거부', 5),(1, 'SUSPENSION', '판매중지', 6),";
            sql += " (1, 'CLOSE', '판매종료', 7),(1, 'PROHIBITION', '판매금지', 8),";
            // 배송방법코드
            sql += " (2, 'DELIVERY', '택배,등기,소포', 1),(2, 'GDFW_ISSUE_SVC', '굿스플로송장출력', 2),";
            sql += " (2, 'VISIT_RECEIPT', '방문수령', 3),(2, 'DIRECT_DELIVERY', '직접전달', 4),";
            sql += " (2, 'QUICK_SVC', '퀵서비스', 5),(2, 'NOTHING', '배송없음', 6),";
            sql += " (2, 'RETURN_DESIGNATED', '지정반품택배', 7),(2, 'RETURN_DELIVERY', '일반반품택배', 8),";
            sql += " (2, 'RETURN_INDIVIDUAL', '직접반송', 9),(2, 'RETURN_MERCHANT', '판매자직접수거', 10),";
            sql += " (2, 'UNKNOWN', '알수없음', 11),";
            // 배송상세상태
            sql += " (3, 'COLLECT_REQUEST', '수거요청', 1), (3, 'COLLECT_WAIT', '수거대기', 2),";
            sql += " (3, 'COLLECT_CARGO', '집화', 3), (3, 'DELIVERY_COMPLETION', '배송완료', 4),";
            sql += " (3, 'DELIVERY_FAIL', '배송실패', 5), (3, 'WRONG_INVOICE', '오류송장', 6),";
            sql += " (3, 'COLLECT_CARGO_FAIL', '집화실패', 7), (3, 'COLLECT_CARGO_CANCEL', '집화취소', 8),";
            sql += " (3, 'NOT_TRACKING', '배송추적없음', 9),";
            // 택배사
            sql += " (4, 'CJGLS', 'CJ대한통운', 1), (4, 'KGB', '로젠택배', 2), (4, 'EPOST', '우체국택배', 3),";
            sql += " (4, 'REGISTPOST', '우편등기', 4), (4, 'HANJIN', '한진택배', 5),";
            sql += " (4, 'HYUNDAI', '롯데택배', 6), (4, 'DAESIN', '대신택배', 7), (4, 'ILYANG', '일양로지스', 8),";
            sql += " (4, 'KDEXP', '경동택배', 9), (4, 'CHUNIL', '천일택배', 10), (4, 'CH1', '기타택배', 11),";
            sql += " (4, 'HDEXP', '합동택배', 12), (4, 'CVSNET', 'GSPostbox택배', 13), (4, 'DHL', 'DHL', 14),";
            sql += " (4, 'FEDEX', 'FEDEX', 15), (4, 'GSMNTON', 'GSMNTON', 16), (4, 'WARPEX', '워펙스코리아', 17),";
            sql += " (4, 'WIZWA', 'WIZWA', 18), (4, 'EMS', 'EMS', 19), (4, 'DHLDE', 'DHL(독일)', 20),";
            sql += " (4, 'ACIEXPRESS', 'ACI', 21), (4, 'EZUSA', 'EZUSA', 22), (4, 'PANTOS', '범한판토스', 23),";
            sql += " (4, 'UPS', 'UPS', 24), (4, 'HLCGLOBAL', '롯데글로벌로지스(국제택배)', 25), (4, 'KOREXG', 'CJ대한통운(국제택배)', 26),";
            sql += " (4, 'TNT', 'TNT', 27), (4, 'SWGEXP', '성원글로벌', 28), (4, 'DAEWOON', '대운글로벌', 29),";
            sql += " (4, 'USPS', 'USPS', 30), (4, 'IPARCEL', 'i-parcel', 31), (4, 'KUNYOUNG', '건영택배', 32),";
            sql += " (4, 'HPL', '한의사랑택배', 33), (4, 'SLX', 'SLX택배', 34), (4, 'HONAM', '호남택배', 35),";
            sql += " (4, 'GSIEXPRESS', 'GSI익스프레스', 36), (4, 'SEBANG', '세방택배', 37), (4, 'NONGHYUP', '농협택배', 38),";
            sql += " (4, 'CUPARCEL', 'CU편의점택배', 39), (4, 'AIRWAY', 'AIRWAY익스프레스', 40),";
            sql += " (4, 'HOMEPICK', '홈픽택배', 41), (4, 'APEX', 'APEX', 42), (4, 'CWAYEXPRESS', 'CwayExpress', 43),";
            sql += " (4, 'YONGMA', '용마로지스', 44), (4, 'EUROPARCEL', 'EuroParcel', 45), (4, 'KGSL', '로젝스', 46),";
            sql += " (4, 'GOS', 'GOS당일택배', 47), (4, 'GSPOSTBOX', 'GSPostbox퀵', 48), (4, 'ADCAIR', 'ADC항운택배', 49),";
            sql += " (4, 'DONGGANG', '동강물류', 50), (4, 'KIN', '경인택배', 51), (4, 'HANWOORI', '한우리물류', 52),";
            sql += " (4, 'LGLOGISTICS', 'LG전자물류', 53), (4, 'GENERALPOST', '일반우편', 54), (4, 'HANDALUM', '한달음택배', 55),";
            sql += " (4, 'HOWSER', '하우저택배', 56), (4, 'WEVILL', '우리동네택배', 57), (4, 'ACE', 'ACEExpress', 58),";
            sql += " (4, 'QXPRESS', '큐익스프레스', 59), (4, 'LINEEXP', '라인익스프레스', 60), (4, 'SMARTLOGIS', '스마트로지스', 61),";
            sql += " (4, 'DAELIM', '대림통운', 62), (4, 'EUNHA', '은하쉬핑', 63), (4, 'HOMEINNO', '홈이노베이션로지스', 64),";
            sql += " (4, 'HYBRID', 'HI택배', 65), (4, 'WOORIHB', '우리한방택배', 66), (4, 'YJSWORLD', 'YJS글로벌', 67),";
            sql += " (4, 'YJS', 'YJS글로벌(영국)', 68), (4, 'CRLX', '시알로지텍', 69), (4, 'ANYTRACK', '애니트랙', 70),";
            sql += " (4, 'BRIDGE', '브릿지로지스', 71), (4, 'GPSLOGIX', 'GPSLOGIX', 72), (4, 'ESTHER', '에스더쉬핑', 73),";
            sql += " (4, 'LOTOS', '로토스', 74), (4, 'UFREIGHT', '유프레이트코리아', 75),";
            sql += " (4, 'IK', 'IK물류', 76), (4, 'SUNGHUN', '성훈물류', 77),";
            // 보류유형
            sql += " (5, 'RETURN_DELIVERYFEE', '반품배송비청구', 1), (5, 'EXTRAFEEE', '추가비용청구', 2),";
            // In category 5, ETC and ETC2 are separate codes, which keeps both rows distinct under
            // the key.
            sql += " (5, 'RETURN_DELIVERYFEE_AND_EXTRAFEEE', '반품배송비+추가비용청구', 3), (5, 'RETURN_PRODUCT_NOT_DELIVERED', '반품부품미입고', 4),";
            sql += " (5, 'ETC', '기타사유', 5), (5, 'EXCHANGE_DELIVERYFEE', '교환배송비청구', 6),";
            sql += " (5, 'EXCHANGE_EXTRAFEE', '추가교환비용청구', 7), (5, 'EXCHANGE_PRODUCT_READY', '교환부품준비중', 8),";
            sql += " (5, 'EXCHANGE_PRODUCT_NOT_DELIVERED', '교환부품미입고', 9), (5, 'EXCHANGE_HOLDBACK', '교환구매확정보류', 10),";
            sql += " (5, 'SELLER_CONFIRM_NEED', '판매자확인필요', 11), (5, 'PURCHASER_CONFIRM_NEED', '구매자확인필요', 12),";
            sql += " (5, 'SELLER_REMIT', '판매자직접송금', 13), (5, 'ETC2', '기타', 14),";
            // 클레임요청사유
            sql += " (6, 'INTENT_CHANGED', '구매의사취소', 1), (6, 'COLOR_AND_SIZE', '색상및사이즈변경', 2),";
            sql += " (6, 'WRONG_ORDER', '다른부품잘못주문', 3), (6, 'PRODUCT_UNSATISFIED', '서비스불만족', 4),";
            sql += " (6, 'DELAYED_DELIVERY', '배송지연', 5), (6, 'SOLD_OUT', '부품품절', 6),";
            sql += " (6, 'DROPPED_DELIVERY', '배송누락', 7), (6, 'NOT_YET_DELIVERY', '미배송', 8),";
            sql += " (6, 'BROKEN', '부품파손', 9), (6, 'INCORRECT_INFO', '부품정보상이', 10),";
            sql += " (6, 'WRONG_DELIVERY', '오배송', 11), (6, 'WRONG_OPTION', '색상등다른부품잘못배송', 12),";
            sql += " (6, 'SIMPLE_INTENT_CHANGED', '단순변심', 13), (6, 'MISTAKE_ORDER', '주문실수', 14),";
            // Labels may repeat inside a category, as DELAYED_DELIVERY and
            // DELAYED_DELIVERY_BY_PURCHASER do here, because name is not part of any key.
            sql += " (6, 'ETC', '기타', 15), (6, 'DELAYED_DELIVERY_BY_PURCHASER', '배송지연', 16),";
            sql += " (6, 'INCORRECT_INFO_BY_PURCHASER', '부품정보상이', 17), (6, 'PRODUCT_UNSATISFIED_BY_PURCHASER', '서비스불만족', 18),";
            sql += " (6, 'NOT_YET_DISCUSSION', '상호협의가완료되지않은주문건', 19), (6, 'OUT_OF_STOCK', '재고부족으로인한판매불가', 20),";
            sql += " (6, 'SALE_INTENT_CHANGED', '판매의사변심으로인한거부', 21), (6, 'NOT_YET_PAYMENT', '구매자의미결제로인한거부', 22),";
            sql += " (6, 'NOT_YET_RECEIVE', '부품미수취', 23), (6, 'WRONG_DELAYED_DELIVERY', '오배송및지연', 24),";
            sql += " (6, 'BROKEN_AND_BAD', '파손및불량', 25), (6, 'RECEIVING_DUE_DATE_OVER', '수락기한만료', 26),";
            sql += " (6, 'RECEIVER_MISMATCHED', '수신인불일치', 27), (6, 'GIFT_INTENT_CHANGED', '보내기취소', 28),";
            sql += " (6, 'GIFT_REFUSAL', '선물거절', 29), (6, 'MINOR_RESTRICTED', '부품수신불가', 30),";
            // MINOR_RESTRICTED and RECEIVING_BLOCKED also share a label; only their codes tell
            // them apart.
            sql += " (6, 'RECEIVING_BLOCKED', '부품수신불가', 31), (6, 'UNDER_QUANTITY', '주문수량미달', 32),";
            sql += " (6, 'ASYNC_FAIL_PAYMENT', '결제승인실패', 33), (6, 'ASYNC_LONG_WAIT_PAYMENT', '결제승인실패', 34),";
            // 최종변경구분
            sql += " (7, 'PAY_WAITING', '결제대기', 1), (7, 'PAYED', '결제완료', 2),";
            sql += " (7, 'EXCHANGE_OPTION', '옵션변경', 3), (7, 'DELIVERY_ADDRESS_CHANGED', '배송지변경', 4),";
            sql += " (7, 'GIFT_RECEIVED', '선물수락', 5), (7, 'CLAIM_REJECTED', '클레임철회', 6),";
            sql += " (7, 'DISPATCHED', '발송처리', 7), (7, 'CLAIM_REQUESTED', '클레임요청', 8),";
            sql += " (7, 'COLLECT_DONE', '수거완료', 9), (7, 'CLAIM_HOLDBACK_RELEASED', '클레임보류해제', 10),";
            sql += " (7, 'CLAIM_COMPLETED', '클레임완료', 11), (7, 'PURCHASE_DECIDED', '구매확정', 12),";
            sql += " (7, 'HOPE_DELIVERY_INFO_CHANGED', '배송희망일변경', 13),";
            // 부품주문상태
            sql += " (8, 'PAYMENT_WAITING', '결제대기', 1), (8, 'PAYED', '결제완료', 2),";
            sql += " (8, 'DELIVERING', '배송중', 3), (8, 'DELIVERED', '배송완료', 4),";
            sql += " (8, 'PURCHASE_DECIDED', '구매확정', 5), (8, 'EXCHANGED', '교환', 6),";
            sql += " (8, 'CANCELED', '취소', 7), (8, 'RETURNED', '반품', 8),";
            sql += " (8, 'CANCELED_BY_NOPAYMENT', '미결제취소', 9),";
            // 클레임구분
            sql += " (9, 'CANCEL', '취소', 1), (9, 'RETURN', '반품', 2),";
            sql += " (9, 'EXCHANGE', '교환', 3), (9, 'PURCHASE_DECISION_HOLDBACK', '구매확정보류', 4),";
            sql += " (9, 'ADMIN_CANCEL', '직권취소', 5),";
            // 클레임상태
            sql += " (10, 'CANCEL_REQUEST', '취소요청', 1), (10, 'CANCELING', '취소처리중', 2),";
            sql += " (10, 'CANCEL_DONE', '취소처리완료', 3), (10, 'CANCEL_REJECT', '취소철회', 4),";
            sql += " (10, 'RETURN_REQUEST', '반품요청', 5), (10, 'EXCHANGE_REQUEST', '교환요청', 6),";
            sql += " (10, 'COLLECTING', '수거처리중', 7), (10, 'COLLECT_DONE', '수거완료', 8),";
            sql += " (10, 'EXCHANGE_REDELIVERING', '교환재배송중', 9), (10, 'RETURN_DONE', '반품완료', 10),";
            sql += " (10, 'EXCHANGE_DONE', '교환완료', 11), (10, 'RETURN_REJECT', '반품철회', 12),";
            sql += " (10, 'EXCHANGE_REJECT', '교환철회', 13), (10, 'PURCHASE_DECISION_HOLDBACK', '구매확정보류', 14),";
            sql += " (10, 'PURCHASE_DECISION_REQUEST', '구매확정요청', 15), (10, 'PURCHASE_DECISION_HOLDBACK_RELEASE', '구매확정보류해제', 16),";
            sql += " (10, 'ADMIN_CANCELING', '직권취소중', 17), (10, 'ADMIN_CANCEL_DONE', '직권취소완료', 18),";
            sql += " (10, 'ADMIN_CANCEL_REJECT', '직권취소철회', 19),";
            // 선물수락상태구분
            sql += " (11, 'WAIT_FOR_RECEIVING', '수락대기', 1), (11, 'RECEIVED', '수락완료', 2),";
            // 수거상태
            sql += " (12, 'NOT_REQUESTED', '수거미요청', 1), (12, 'COLLECT_REQUEST_TO_AGENT', '수거지시완료', 2),";
            sql += " (12, 'COLLECT_REQUEST_TO_DELIVERY_COMPANY', '수거요청', 3), (12, 'COLLECT_WAITING', '택배사수거예정', 4),";
            sql += " (12, 'DELIVERING', '수거진행중', 5), (12, 'DELIVERED', '수거완료', 6),";
            sql += " (12, 'DELIVERY_FAILED', '배송실패', 7), (12, 'COLLECT_FAILED', '수거실패', 8),";
            sql += " (12, 'WRONG_INVOICE', '오류송장', 9), (12, 'COLLECT_CANCELED', '수거취소', 10),";
            // 발송지연사유코드
            sql += " (13, 'PRODUCT_PREPARE', '부품준비중', 1), (13, 'CUSTOMER_REQUEST', '고객요청', 2),";
            sql += " (13, 'CUSTOM_BUILD', '주문제작', 3), (13, 'RESERVED_DISPATCH', '예약발송', 4),";
            sql += " (13, 'OVERSEA_DELIVERY', '해외배송', 5), (13, 'ETC', '기타', 6),";
            // 발주상태
            sql += " (14, 'NOT_YET', '발주미확인', 1), (14, 'OK', '발주확인', 2),";
            sql += " (14, 'CANCEL', '발주확인해제', 3),";
            // 수수료선결제상태구분
            sql += " (15, 'GENERAL_PRD', '일반부품', 1), (15, 'PRE_PAY_PRD_NO_PAY', '선차감(차감전)', 2),";
            // This tuple closes the statement with no comma; rows added after it need a comma
            // placed here first.
            sql += " (15, 'PRE_PAY_PRD_PAYED', '선차감(차감후)', 3)";
            GVar.Db.ExecuteNonQuery(sql);


            /* [연계:v32] 네이버 스마트스토어 테이블 추가 */

            sql = "CREATE TABLE `om_naver_sale_m` (";
            // Records which local sale master record (midx in sale_m) came from which marketplace
            // order id under which site key.
            sql += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            sql += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += " `orderid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '주문번호',";
            // The three-column key lets one sale record carry several order ids and one order id
            // appear with several records, but never the same triple twice. The separate midx and
            // orderid indexes serve lookups that do not start with om_key, which the key's leading
            // column cannot cover.
            sql += " PRIMARY KEY(`om_key`, `midx`, `orderid` ),";
            sql += " INDEX `idx_om_naver_sale_m__midx` (`midx`),";
            sql += " INDEX `idx_om_naver_sale_m__orderid` (`orderid`),";
            // Deleting the site key or the sale_m row removes the link row; sale_m must already
            // exist for this constraint to be created.
            sql += " CONSTRAINT `fk_om_naver_sale_m__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_om_naver_sale_m__midx` FOREIGN KEY(`midx`) REFERENCES `sale_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '오픈마켓[스마트스토어] 정비동기화'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);          


            // Same shape and key as om_naver_sale_m, but midx points into sale_ord_m instead of
            // sale_m.
            sql = "CREATE TABLE `om_naver_ord_m` (";
            sql += " `om_key` INT(11) NOT NULL COMMENT '사이트키',";
            sql += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += " `orderid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '주문번호',";
            sql += " PRIMARY KEY(`om_key`, `midx`, `orderid`),";
            sql += " INDEX `idx_om_naver_ord_m__orderid` (`orderid`),";
            sql += " INDEX `idx_om_naver_ord_m__midx` (`midx`),";
            sql += " CONSTRAINT `fk_om_naver_ord_m__om_key` FOREIGN KEY(`om_key`) REFERENCES `om_sitekey` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            // sale_ord_m must already exist; deleting its row, or the site key, cascades to remove
            // this link.
            sql += " CONSTRAINT `fk_om_naver_ord_m__midx` FOREIGN KEY(`midx`) REFERENCES `sale_ord_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '오픈마켓[스마트스토어] 주문동기화'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);
        }

    }
}
