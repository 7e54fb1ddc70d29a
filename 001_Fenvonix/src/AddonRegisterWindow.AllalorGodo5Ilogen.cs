/*
 * Adds schema changes for three add-ons to a MySQL database through GVar.Db: extra columns on
 * existing product, order, purchase and customer tables; a set of godo5_* tables that link a site
 * key to local products, orders, customers and carriers, plus a seeded code dictionary; and a
 * table of courier invoice numbers. Each method builds constant SQL text in one reused string and
 * hands each statement to ExecuteNonQuerySilent without reading its result, then returns true.
 * Inside DbUpdate_Godo5Manage the statements must run in the order written, because later tables
 * hold foreign keys to godo5_key and the seed rows need godo5_code to exist. None of the
 * statements checks whether its table or column already exists.
 */
using System.Windows;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using ZalneVia.Email;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using FluentFTP;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        // NOTE
        // DB(키값) 업데이트
        // teldenia 주문개발 건
        private bool DbUpdate_AllalorManage()
        {
            // sSql is overwritten at the start of every block, so each ExecuteNonQuerySilent call
            // receives exactly one statement. The $"" literals contain no placeholders, so no
            // runtime value ever enters the SQL text.
            string sSql = string.Empty;

            // 자재마스터 추가 필드
            sSql = $"";
            // Fragments are joined with no separator, which is why every appended piece starts
            // with a space. All ADD COLUMN clauses for product_m go into one ALTER, so the table
            // is changed in a single statement.
            sSql += $"ALTER TABLE `product_m`";
            // Every clause but the last ends in a comma, so adding a column means putting a comma
            // after the current final clause or the statement will not parse. If any of these
            // column names already exists, MySQL rejects the whole ALTER and none of the listed
            // columns is added.
            sSql += $" ADD COLUMN `goods_kr` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발_제품명(한글)',";
            sSql += $" ADD COLUMN `goods_eng` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발_제품명(영문)',";
            sSql += $" ADD COLUMN `goods_color` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '무토주문개발_색상',";
            sSql += $" ADD COLUMN `goods_size` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '무토주문개발_사이즈',";
            sSql += $" ADD COLUMN `goods_origin` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '무토주문개발_원산지',";
            sSql += $" ADD COLUMN `goods_cbm` DOUBLE NOT NULL DEFAULT '0' COMMENT '무토주문개발_CBM',";
            // goods_zerostock is a 0/1 flag, and the default of 0 means existing rows read as in
            // stock once the column is added.
            sSql += $" ADD COLUMN `goods_zerostock` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '무토주문개발_재고없음(0:재고있음, 1:재고없음)',";
            sSql += $" ADD COLUMN `goods_volume` DOUBLE NOT NULL DEFAULT '0' COMMENT '무토주문개발_부피',";
            // goods_cbm_s is a text field alongside the numeric goods_cbm, and nothing in the
            // schema keeps the two in step.
            sSql += $" ADD COLUMN `goods_cbm_s` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '무토주문개발_CBM(문자형)',";
            sSql += $" ADD COLUMN `goods_hscode` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '무토주문개발_hscode',";
            // goods_stype and goods_saletype below are small integer codes whose allowed values
            // are listed in their column comments; existing rows receive 0 in both.
            sSql += $" ADD COLUMN `goods_stype` TINYINT(4) NOT NULL DEFAULT 0 COMMENT '무토주문개발_제품부품콤보(0:제품, 1:부품)',";
            sSql += $" ADD COLUMN `goods_saletype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '무토주문개발_판매구분(0:판매, 1:미판매, 2:일시품절)'";
            // The return value is discarded, so the method moves on to the next table whatever
            // this statement did.
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 자재마스터상세 추가 필드
            sSql = $"";
            sSql += $"ALTER TABLE `product_d`";
            // The buy price is placed on the detail table product_d rather than product_m, so each
            // detail row carries its own value, defaulting to 0.
            sSql += $" ADD COLUMN `goods_buyprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '무토주문개발_실매입가'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 정비관리 추가 필드 1
            sSql = $"ALTER TABLE `sale_ord_m`";
            // sale_ord_m and buy_ord_m below receive the same attachment and invoice columns under
            // identical names, so code shared between the two can read either table the same way.
            // Only sale_ord_m also gets addfield1_moto and addfield2_moto, each up to 300
            // characters.
            sSql += $" ADD COLUMN `attachment_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(첨부파일)',";
            sSql += $" ADD COLUMN `invoiceno_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(송장번호)',";
            sSql += $" ADD COLUMN `addfield1_moto` VARCHAR(300) NOT NULL DEFAULT '' COMMENT '무토주문개발건(디자인원본파일경로)',";
            sSql += $" ADD COLUMN `addfield2_moto` VARCHAR(300) NOT NULL DEFAULT '' COMMENT '무토주문개발건(작업지시서경로)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 구매관리 추가 필드 1
            sSql = $"ALTER TABLE `buy_ord_m`";
            sSql += $" ADD COLUMN `attachment_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(첨부파일)',";
            sSql += $" ADD COLUMN `invoiceno_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(송장번호)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 발주항목 추가 필드 1
            sSql = $"ALTER TABLE `ordnotice` ADD COLUMN `attachment_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(첨부파일)'";
            // Each table is altered in its own statement, so a rejected ALTER on one table does
            // not undo columns already added to another.
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // sale_ord_d and buy_ord_d get the same delay_remarks column. The other two methods
            // alter sale_ord_d again, but with different column names, so the three methods can
            // run in any order against it.
            sSql = $"ALTER TABLE `sale_ord_d`";
            sSql += $" ADD COLUMN `delay_remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(Delay일정)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            sSql = $"ALTER TABLE `buy_ord_d`";
            sSql += $" ADD COLUMN `delay_remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(Delay일정)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 회원마스터 추가 필드
            sSql = $"ALTER TABLE `customers` ADD COLUMN `goalsale_moto` DOUBLE NOT NULL DEFAULT 0 COMMENT '무토주문개발건_목표정비금액'";
            // customers gains a numeric target amount that defaults to 0, so customers without a
            // target read as 0 rather than NULL.
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // The method returns true no matter what happened to the statements above, so a caller
            // cannot tell from it whether any column was added.
            return true;
        }

        // NOTE
        // DB(키값) 업데이트
        // 고도몰5 연동 건
        private bool DbUpdate_Godo5Manage()
        {
            // The blocks below depend on one another: godo5_key must exist before any table that
            // references it, and godo5_code must exist before its seed rows are inserted, so the
            // blocks must not be reordered.
            string sSql = string.Empty;

            // 고도몰 인증키 관리
            sSql = $"";
            // godo5_key holds one row per site, and its auto-increment code is the g5_kcode that
            // the other godo5_* tables reference. CREATE TABLE without IF NOT EXISTS fails if the
            // table is already present.
            sSql += $"CREATE TABLE `godo5_key` (";
            sSql += $" `code` INT NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sSql += $" `name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트명',";
            sSql += $" `partner_key` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '제휴사고유키',";
            sSql += $" `api_key` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'API승인키', ";
            // ccode and ocode are nullable and carry no foreign key, so a key can be saved before
            // either is attached.
            sSql += $" `ccode` INT(11) NULL DEFAULT NULL COMMENT '거래처코드',";
            sSql += $" `ocode` INT(11) NULL DEFAULT NULL COMMENT '사업장코드',";
            // sync_type chooses between the two price sources listed in the column comment, 0 or
            // 1, and new keys default to 0.
            sSql += $" `sync_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주문동기화구분(0:고도몰부품단가, 1:천년부품단가)',";
            sSql += $" PRIMARY KEY (`code`)";
            // utf8 in MySQL stores at most three bytes per character, so four-byte characters such
            // as emoji cannot be saved in these tables.
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='고도몰5 인증키 관리'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 자체부품코드 필드
            sSql = $"";
            sSql += $"ALTER TABLE `product_m`";
            // godo5_code on product_m is nullable with a NULL default, so products never linked to
            // the site read as NULL rather than an empty string.
            sSql += $" ADD COLUMN `godo5_code` VARCHAR(50) NULL DEFAULT NULL COMMENT '고도몰5 자체부품코드'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 부품연동 테이블 생성
            sSql = $"";
            sSql += $"CREATE TABLE `godo5_prod` (";
            // Each row maps one local product (pcode) to one site master/option pair under one
            // site key, with the site's prices copied alongside.
            sSql += $" `g5_kcode` INT(11) NOT NULL COMMENT  '고도몰5코드',";
            sSql += $" `pcode` INT(11) NOT NULL COMMENT  '부품코드',";
            sSql += $" `g5_pmcode` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '고도몰5 마스터코드',";
            sSql += $" `g5_pdcode` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '고도몰5 옵션코드',";
            sSql += $" `g5_pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '고도몰5 부품명',";
            sSql += $" `g5_opname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '고도몰5 옵션명',";
            sSql += $" `g5_goodsPrice` DOUBLE NOT NULL DEFAULT '0' COMMENT '판매가',";
            sSql += $" `g5_fixedPrice` DOUBLE NOT NULL DEFAULT '0' COMMENT '정가',";
            sSql += $" `g5_costPrice` DOUBLE NOT NULL DEFAULT '0' COMMENT '매입가',";
            sSql += $" `g5_optionPrice` DOUBLE NOT NULL DEFAULT '0' COMMENT '옵션가',";
            sSql += $" `g5_tax_yn` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '고도몰5과면세구분',";
            // data_created has no default and must be supplied on every insert, while MySQL itself
            // sets data_updated on insert and refreshes it on each update.
            sSql += $" `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sSql += $" `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sSql += $" `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sSql += $" `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The key includes g5_pmcode and g5_pdcode, so one product can map to several site
            // options. An item with no option code stores the default '', and that empty value
            // still counts toward uniqueness.
            sSql += $" PRIMARY KEY (`g5_kcode`, `pcode`, `g5_pmcode`, `g5_pdcode`),";
            sSql += $" INDEX `fk_godo5_prod__g5_kcode` (`g5_kcode`),";
            sSql += $" INDEX `fk_godo5_prod__pcode` (`pcode`),";
            sSql += $" INDEX `idx_godo5_prod__g5_pmcode` (`g5_pmcode`),";
            sSql += $" INDEX `idx_godo5_prod__g5_pdcode` (`g5_pdcode`),";
            // Both foreign keys cascade. Deleting a godo5_key row or a product_m row also deletes
            // its mapping rows, and changing either referenced code rewrites g5_kcode or pcode
            // here.
            sSql += $" CONSTRAINT `fk_godo5_prod__g5_kcode` FOREIGN KEY (`g5_kcode`) REFERENCES `godo5_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sSql += $" CONSTRAINT `fk_godo5_prod__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='고도몰5 부품 매핑 테이블'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 코드사전 테이블 생성
            sSql = $"";
            // godo5_code is a site-independent dictionary keyed on (cate_code, code). cate_code
            // groups codes by the field named in remarks: for example, 1 holds the orderStatus
            // values and 6 the settleKind values.
            sSql += $"CREATE TABLE `godo5_code` (";
            sSql += $" `cate_code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            sSql += $" `code` VARCHAR(50) NOT NULL COMMENT '코드',";
            sSql += $" `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            sSql += $" `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sSql += $" PRIMARY KEY (`cate_code`, `code`)";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='고도몰5 코드사전'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 정비동기화 테이블 생성
            sSql = $"";
            // godo5_sale_m and godo5_ord_m share one shape but point at different masters, sale_m
            // here and sale_ord_m below. Both referenced tables must already exist with midx
            // indexed, or MySQL refuses the CREATE.
            sSql += $"CREATE TABLE `godo5_sale_m` (";
            sSql += $" `g5_kcode` INT(11) NOT NULL COMMENT '고도몰5코드',";
            sSql += $" `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sSql += $" `orderNo` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '고도몰5 주문번호',";
            // With all three columns in the key, one local master can link to several site orders
            // and one site order to several masters, as long as each triple is distinct.
            sSql += $" PRIMARY KEY (`g5_kcode`, `midx`, `orderNo`),";
            sSql += $" CONSTRAINT `fk_godo5_sale_m__g5_kcode` FOREIGN KEY (`g5_kcode`) REFERENCES `godo5_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sSql += $" CONSTRAINT `fk_godo5_sale_m__midx` FOREIGN KEY (`midx`) REFERENCES `sale_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='정비 고도몰5 동기화'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 주문동기화 테이블 생성
            sSql = $"";
            sSql += $"CREATE TABLE `godo5_ord_m` (";
            sSql += $" `g5_kcode` INT(11) NOT NULL COMMENT '고도몰5코드',";
            sSql += $" `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sSql += $" `orderNo` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '고도몰5 주문번호',";
            sSql += $" PRIMARY KEY (`g5_kcode`, `midx`, `orderNo`),";
            sSql += $" CONSTRAINT `fk_godo5_ord_m__g5_kcode` FOREIGN KEY (`g5_kcode`) REFERENCES `godo5_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sSql += $" CONSTRAINT `fk_godo5_ord_m__midx` FOREIGN KEY (`midx`) REFERENCES `sale_ord_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='주문 고도몰5 동기화'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 거래처연동 테이블 생성
            sSql = $"";
            // godo5_cust links a local customer to the site's orderer name, member number or
            // member id. There is no unique constraint on (ccode, g5_kcode), so the same pair can
            // be stored more than once, and the three indexes serve lookups by whichever
            // identifier an order supplies.
            sSql += $"CREATE TABLE `godo5_cust` (";
            sSql += $" `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sSql += $" `ccode` INT(11) NOT NULL COMMENT '거래처코드',";
            sSql += $" `g5_kcode` INT(11) NOT NULL COMMENT '고도몰5코드',";
            sSql += $" `ordername` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '고도몰5 주문자명',";
            sSql += $" `memno` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '고도몰5 회원번호',";
            sSql += $" `memid` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '고도몰5 회원아이디',";
            sSql += $" PRIMARY KEY (`code`),";
            sSql += $" INDEX `fk_godo5_cust__ccode` (`ccode`),";
            sSql += $" INDEX `fk_godo5_cust__g5_kcode` (`g5_kcode`),";
            sSql += $" INDEX `idx_godo5_cust__ordername` (`ordername`),";
            sSql += $" INDEX `idx_godo5_cust__memno` (`memno`),";
            sSql += $" INDEX `idx_godo5_cust__memid` (`memid`),";
            sSql += $" CONSTRAINT `fk_godo5_cust__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sSql += $" CONSTRAINT `fk_godo5_cust__g5_kcode` FOREIGN KEY (`g5_kcode`) REFERENCES `godo5_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='고도몰 거래처 매핑 테이블'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 배송업체코드 테이블 생성
            sSql = $"";
            // Carrier codes are kept per site key, so the same code can exist under two keys with
            // different names, and deleting a key removes its carrier list through the cascade.
            sSql += $"CREATE TABLE `godo5_delivery` (";
            sSql += $" `g5_kcode` INT(11) NOT NULL COMMENT '고도몰5코드',";
            sSql += $" `code` VARCHAR(50) NOT NULL COMMENT '코드',";
            sSql += $" `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            sSql += $" `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sSql += $" PRIMARY KEY (`g5_kcode`, `code`),";
            sSql += $" INDEX `fk_godo5_delivery__g5_kcode` (`g5_kcode`),";
            sSql += $" CONSTRAINT `fk_godo5_delivery__g5_kcode` FOREIGN KEY (`g5_kcode`) REFERENCES `godo5_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='고도몰5 배송업체'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 고도몰 코드사전 기본코드 삽입
            sSql = $"";
            // This insert depends on the godo5_code table created above. On a rerun the
            // (cate_code, code) keys already exist, so MySQL rejects the insert as a duplicate.
            sSql += $"INSERT INTO `godo5_code` (`cate_code`, `code`, `name`, `remarks`)";
            sSql += $" VALUES";
            sSql += $" (0, 'modify', '수정일', 'dateType 코드값'),";
            sSql += $" (0, 'order', '주문일', 'dateType 코드값'),";
            // Names are not unique within a category: b2 and e2 carry the same name and are told
            // apart only by code.
            sSql += $" (1, 'b1', '반품접수', 'orderStatus 코드값'),";
            sSql += $" (1, 'b2', '반송중', 'orderStatus 코드값'),";
            sSql += $" (1, 'b3', '반품보류', 'orderStatus 코드값'),";
            sSql += $" (1, 'b4', '반품회수완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'c1', '자동취소', 'orderStatus 코드값'),";
            sSql += $" (1, 'c2', '품절취소', 'orderStatus 코드값'),";
            sSql += $" (1, 'c3', '관리자취소', 'orderStatus 코드값'),";
            sSql += $" (1, 'c4', '고객취소요청', 'orderStatus 코드값'),";
            sSql += $" (1, 'd1', '배송중', 'orderStatus 코드값'),";
            sSql += $" (1, 'd2', '배송완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'e1', '교환접수', 'orderStatus 코드값'),";
            sSql += $" (1, 'e2', '반송중', 'orderStatus 코드값'),";
            sSql += $" (1, 'e3', '재배송중', 'orderStatus 코드값'),";
            sSql += $" (1, 'e4', '교환보류', 'orderStatus 코드값'),";
            sSql += $" (1, 'e5', '교환완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'f1', '결제시도', 'orderStatus 코드값'),";
            sSql += $" (1, 'f2', '고객결제중단', 'orderStatus 코드값'),";
            sSql += $" (1, 'f3', '결제실패', 'orderStatus 코드값'),";
            sSql += $" (1, 'g1', '부품준비중', 'orderStatus 코드값'),";
            sSql += $" (1, 'g2', '구매발주', 'orderStatus 코드값'),";
            sSql += $" (1, 'g3', '부품입고', 'orderStatus 코드값'),";
            sSql += $" (1, 'g4', '부품출고', 'orderStatus 코드값'),";
            sSql += $" (1, 'o1', '입금대기', 'orderStatus 코드값'),";
            sSql += $" (1, 'p1', '결제완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'r1', '환불접수', 'orderStatus 코드값'),";
            sSql += $" (1, 'r2', '환불보류', 'orderStatus 코드값'),";
            sSql += $" (1, 'r3', '환불완료', 'orderStatus 코드값'),";
            sSql += $" (1, 's1', '구매확정', 'orderStatus 코드값'),";
            sSql += $" (1, 'z1', '추가입금대기', 'orderStatus 코드값'),";
            sSql += $" (1, 'z2', '추가결제완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'z3', '추가배송중', 'orderStatus 코드값'),";
            sSql += $" (1, 'z4', '추가배송완료', 'orderStatus 코드값'),";
            sSql += $" (1, 'z5', '교환추가완료', 'orderStatus 코드값'),";
            sSql += $" (2, 'naverpay', '네이버페이 주문', 'orderChannel 코드값'),";
            sSql += $" (2, 'payco', '페이코 주문', 'orderChannel 코드값'),";
            sSql += $" (2, 'shop', '쇼핑몰 주문', 'orderChannel 코드값'),";
            sSql += $" (3, 'orderCellPhone', '주문자 휴대폰번호', 'searchType 코드값'),";
            sSql += $" (3, 'orderPhone', '주문자 전화번호', 'searchType 코드값'),";
            sSql += $" (3, 'receiverCellPhone', '수령자 휴대폰번호', 'searchType 코드값'),";
            sSql += $" (3, 'receiverPhone', '수령자 전화번호', 'searchType 코드값'),";
            // 'pc' appears here under category 4 and again under category 6 with a different
            // meaning. This is allowed because cate_code is part of the primary key, so any lookup
            // by code must also filter by category.
            sSql += $" (4, 'mobile', '모바일', 'orderTypeFl 코드값'),";
            sSql += $" (4, 'pc', 'PC', 'orderTypeFl 코드값'),";
            sSql += $" (4, 'write', '수기', 'orderTypeFl 코드값'),";
            sSql += $" (5, 'y', '첫구매', 'firstSaleFl 코드값'),";
            sSql += $" (6, 'eb', '에스크로 계좌이체', 'settleKind 코드값'),";
            sSql += $" (6, 'ec', '에스크로 신용카드', 'settleKind 코드값'),";
            sSql += $" (6, 'ev', '에스크로 가상계좌', 'settleKind 코드값'),";
            sSql += $" (6, 'fa', '간편결제 무통장입금', 'settleKind 코드값'),";
            sSql += $" (6, 'fb', '간편결제 계좌이체', 'settleKind 코드값'),";
            sSql += $" (6, 'fc', '간편결제 신용카드', 'settleKind 코드값'),";
            sSql += $" (6, 'fh', '간편결제 휴대폰', 'settleKind 코드값'),";
            sSql += $" (6, 'fp', '간편결제 포인트', 'settleKind 코드값'),";
            sSql += $" (6, 'fv', '간편결제 가상계좌', 'settleKind 코드값'),";
            sSql += $" (6, 'gb', '무통장 입금', 'settleKind 코드값'),";
            sSql += $" (6, 'gd', '예치금', 'settleKind 코드값'),";
            sSql += $" (6, 'gm', '마일리지', 'settleKind 코드값'),";
            sSql += $" (6, 'gr', '기타', 'settleKind 코드값'),";
            sSql += $" (6, 'gz', '전액할인', 'settleKind 코드값'),";
            sSql += $" (6, 'pb', '계좌이체', 'settleKind 코드값'),";
            sSql += $" (6, 'pc', '신용카드', 'settleKind 코드값'),";
            sSql += $" (6, 'ph', '휴대폰', 'settleKind 코드값'),";
            sSql += $" (6, 'pv', '가상계좌', 'settleKind 코드값'),";
            sSql += $" (7, 'count', '수량별', 'deliveryFixFl 코드값'),";
            sSql += $" (7, 'fixed', '고정', 'deliveryFixFl 코드값'),";
            sSql += $" (7, 'free', '무료', 'deliveryFixFl 코드값'),";
            sSql += $" (7, 'price', '가격별', 'deliveryFixFl 코드값'),";
            // The last tuple has no trailing comma, so a new row needs a comma added here first.
            sSql += $" (7, 'weight', '무게별', 'deliveryFixFl 코드값')";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 정비관리 추가 필드 1
            sSql = $"ALTER TABLE `sale_ord_d`";
            // The site order numbers and site key are stored as plain text with no foreign key, so
            // deleting a godo5_key row leaves godo5_key_c values in sale_ord_d untouched.
            sSql += $" ADD COLUMN `godo5_orderno_mast` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '고도몰5 주문마스터번호',";
            sSql += $" ADD COLUMN `godo5_orderno_det` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '고도몰5 주문디테일번호',";
            sSql += $" ADD COLUMN `godo5_key_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '고도몰5 사이트 키값'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // As in the other methods, true is returned regardless of the outcome of the
            // statements.
            return true;
        }

        // NOTE
        // DB(키값) 업데이트
        // 로젠택배 건
        private bool DbUpdate_Ilogen()
        {
            // The statements below touch separate tables, so their order does not matter.
            string sSql = string.Empty;

            // 로젠택배 송장번호 테이블 생성
            sSql = $"CREATE TABLE `ilogen_invoice` (";
            // invoice is the primary key, so each invoice number can be stored only once. useyn
            // records its state (0, 1 or 2, as listed in the column comment) and is indexed so
            // that numbers in a given state can be found.
            sSql += $" `invoice` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '송장번호',";
            sSql += $" `useyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '사용여부(0:미사용, 1:발행중, 2:사용완료)',";
            sSql += $" `sndCustNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송화인명',";
            sSql += $" `sndTelNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)연락처',";
            sSql += $" `sndHandNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)휴대폰',";
            sSql += $" `sndZipCd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)하인우편번호',";
            sSql += $" `sndZipSeq` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)우편일련변호',";
            sSql += $" `sndCustAddr1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)주소1',";
            sSql += $" `sndCustAddr2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)주소2',";
            sSql += $" `rcvCustNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수하인명',";
            sSql += $" `rcvTelNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)전화',";
            sSql += $" `rcvHandNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)휴대폰',";
            sSql += $" `rcvZipCd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)우편번호',";
            sSql += $" `rcvZipSeq` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)우편일련번호',";
            sSql += $" `rcvCustAddr1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)주소1',";
            sSql += $" `rcvCustAddr2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)주소2',";
            sSql += $" `goodsNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '부품명',";
            sSql += $" `a1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '도착점코드',";
            sSql += $" `a2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '읍면동',";
            sSql += $" `a3` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '분류코드',";
            sSql += $" `a4` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '우편번호',";
            sSql += $" `a5` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '제주지역여부',";
            sSql += $" `a6` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '해운지역여부',";
            sSql += $" `a7` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '산간지역여부',";
            sSql += $" `freightcode` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '운임코드',";
            sSql += $" `takeDt` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '접수일자',";
            sSql += $" `remarks` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '비고',";
            // The _Real columns are separate fields beside rcvCustNm, rcvTelNo and rcvHandNo, and
            // nothing in the schema derives one version from the other.
            sSql += $" `rcvCustNm_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수하인명(별표제거)',";
            sSql += $" `rcvTelNo_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)전화(별표제거)',";
            sSql += $" `rcvHandNo_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)휴대폰(별표제거)',";
            sSql += $" `goodscnt` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '부품수량',";
            // takeDt is stored as text rather than a date type, so sorting or comparing it depends
            // on the format written into it. takesn is an integer that defaults to 0.
            sSql += $" `takesn` INT(11) NOT NULL DEFAULT '0' COMMENT '접수일자기준순번',";
            sSql += $" `salesnm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '배송영업소명',";
            sSql += $" `bran_cd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송하인지점코드',";
            sSql += $" `bran_nm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송하인지점명',";
            sSql += $" `sales_cd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송하인영업소코드',";
            sSql += $" `sales_nm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송하인영업소정보',";
            sSql += $" `shipcharge` DOUBLE NOT NULL DEFAULT '0' COMMENT '배송비',";
            sSql += $" PRIMARY KEY (`invoice`),";
            sSql += $" INDEX `idx_ilogen_invoice__useyn` (`useyn`)";
            sSql += $" ) ENGINE=InnoDB CHARSET=utf8 COMMENT='로젠택배 송장번호'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 정비관리 출고내역 추가 필드
            sSql = $"ALTER TABLE `sale_ord_d`";
            // This adds a per-line invoice column on sale_ord_d, separate from invoiceno_moto on
            // the sale_ord_m header, so different lines of one order can carry different invoice
            // numbers.
            sSql += $" ADD COLUMN `invoiceno_det_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(송장번호)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // 구매관리 입고내역 추가 필드
            sSql = $"ALTER TABLE `buy_ord_d`";
            // buy_ord_d gets the same column name as sale_ord_d, so both detail tables can be read
            // the same way.
            sSql += $" ADD COLUMN `invoiceno_det_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '무토주문개발건(송장번호)'";
            GVar.Db.ExecuteNonQuerySilent(sSql);

            // Returns true regardless of the outcome of the two statements.
            return true;
        }
    }
}
