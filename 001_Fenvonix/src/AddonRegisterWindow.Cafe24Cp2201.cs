/*
 * Partial part of the add-on registration window that holds one-shot database upgrade routines,
 * each building MySQL DDL or seed-data statements as strings and running them one by one through
 * GVar.Db.ExecuteNonQuerySilent. DbUpdate_Cafe24Manage creates the cafe24_ tables, links them by
 * foreign keys to each other and to existing tables such as product_m, sale_m, sale_ord_m and
 * customers, seeds two lookup tables, and registers three screens with UpdateAuthorityItem.
 * DbUpdate_Cp2201Manage only adds columns and constraints to existing order, sales and purchase
 * tables. DbUpdate_Offline adds one options row, and DbUpdate_CardReport creates the card_log
 * table. Each routine returns true without looking at any statement's result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        /// <summary>
        /// Creates the schema for the cafe24_ add-on and seeds its lookup data. The statements run
        /// in dependency order: cafe24_key comes first because cafe24_prod, cafe24_sale_m,
        /// cafe24_ord_m, cafe24_cust and cafe24_exception all hold foreign keys to cafe24_key.code.
        /// Each lookup table is created before the INSERT that fills it. The three authority
        /// entries are registered at the end, after all tables exist.
        /// </summary>
        bool DbUpdate_Cafe24Manage()
        {
            string sql = string.Empty;

            // cafe24_key holds one row per connected shop: its credentials, the customer and
            // workplace codes it maps to, and the current token pair with their expiry times. Its
            // auto-increment code is the c24_kcode that every other cafe24_ table points to.
            sql = "";
            sql += "CREATE TABLE `cafe24_key` ( ";
            sql += "    `code` INT NOT NULL AUTO_INCREMENT COMMENT '고유번호', ";
            sql += "    `shop_no` INT(11) NOT NULL DEFAULT '1' COMMENT '멀티쇼핑몰 번호', ";
            sql += "    `name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '사이트명', ";
            sql += "    `mall_id` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24몰생성ID', ";
            sql += "    `redirect` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '리다이렉트URI', ";
            sql += "    `client_id` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'Client ID', ";
            sql += "    `secret_key` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'Client Secret Key', ";
            sql += "    `ccode` INT(11) NULL DEFAULT NULL COMMENT '거래처코드', ";
            sql += "    `ocode` INT(11) NULL DEFAULT NULL COMMENT '사업장코드', ";
            // sync_type is a flag per shop; its column comment defines 0 and 1 as the two possible
            // sources of part unit prices during order sync.
            sql += "    `sync_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주문동기화구분(0:카페24부품단가, 1:천년부품단가)', ";
            sql += "    `accesstoken` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'access 인증 토큰', ";
            sql += "    `refreshtoken` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'refresh 인증 토큰', ";
            // Both expiry columns are nullable, so a shop row can exist before any token has been
            // issued.
            sql += "    `expires_at` DATETIME NULL DEFAULT NULL COMMENT 'access 토큰 만료일시', ";
            sql += "    `refresh_expires_at` DATETIME NULL DEFAULT NULL COMMENT 'refresh 토큰 만료일시', ";
            sql += "    PRIMARY KEY (`code`), ";
            // Unique on the pair, not on mall_id alone: one mall_id may appear with shop_no 1 and
            // shop_no 2, but a second row with the same mall_id and shop_no is rejected.
            sql += "    UNIQUE INDEX `uq_cafe24_key_shop_mall` (`shop_no`, `mall_id`) ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='카페24 인증키 관리'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            
            sql = "";
            // Adds a nullable cafe24_code column to the existing part master, so existing
            // product_m rows keep NULL until a code is assigned.
            sql += "ALTER TABLE `product_m` ";
            sql += "    ADD COLUMN `cafe24_code` VARCHAR(50) NULL DEFAULT NULL COMMENT '카페24 자체부품코드'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // cafe24_prod maps internal parts (pcode) to shop listings per connected shop. Because
            // option_code is part of the primary key, each option of one listing can map to its
            // own internal part.
            sql += "CREATE TABLE `cafe24_prod` ( ";
            sql += "    `c24_kcode` INT(11) NOT NULL COMMENT '카페24쇼핑몰코드', ";
            sql += "    `pcode` INT(11) NOT NULL COMMENT  '부품코드', ";
            sql += "    `product_no` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 부품번호', ";
            sql += "    `product_code` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 부품코드', ";
            sql += "    `product_name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24 부품명', ";
            sql += "    `option_code` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 옵션코드', ";
            sql += "    `option_name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24 옵션명', ";
            sql += "    `retail_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '판매가', ";
            sql += "    `price` DOUBLE NOT NULL DEFAULT '0' COMMENT '정가', ";
            sql += "    `supply_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '매입가', ";
            sql += "    `additional_amount` DOUBLE NOT NULL DEFAULT '0' COMMENT '옵션가', ";
            sql += "    `tax_type` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '카페24 과면세구분', ";
            // autoyn records how the mapping was made; its column comment defines 0 as automatic
            // and 1 as manual.
            sql += "    `autoyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '자동매핑여부(0:자동, 1:수동)', ";
            // data_created has no default, so every insert must supply it, while data_updated is
            // refreshed by MySQL on each row change.
            sql += "    `data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            sql += "    `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            sql += "    `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시', ";
            sql += "    `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자', ";
            // Five-column key: the same pcode may appear many times for one shop as long as
            // product_no, product_code or option_code differ.
            sql += "    PRIMARY KEY (`c24_kcode`, `pcode`, `product_no`, `product_code`, `option_code`), ";
            sql += "    INDEX `fk_cafe24_prod__c24_kcode` (`c24_kcode`), ";
            sql += "    INDEX `fk_cafe24_prod__pcode` (`pcode`), ";
            sql += "    INDEX `idx_cafe24_prod__product_no` (`product_no`), ";
            sql += "    INDEX `idx_cafe24_prod__product_code` (`product_code`), ";
            sql += "    INDEX `idx_cafe24_option_code` (`option_code`), ";
            // Cascades on both foreign keys: deleting a cafe24_key row or a product_m row removes
            // all mapping rows that reference it.
            sql += "    CONSTRAINT `fk_cafe24_prod__c24_kcode` FOREIGN KEY (`c24_kcode`) REFERENCES `cafe24_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE, ";
            sql += "    CONSTRAINT `fk_cafe24_prod__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='카페24 부품 매핑 테이블'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // cafe24_code is a code dictionary grouped by cate_code; the remarks text of each
            // seeded row names the field that group's codes belong to.
            sql += "CREATE TABLE `cafe24_code` ( ";
            sql += "    `cate_code` INT(11) NOT NULL COMMENT '카테고리 코드', ";
            sql += "    `code` VARCHAR(50) NOT NULL COMMENT '코드', ";
            sql += "    `name` VARCHAR(100) NOT NULL COMMENT '코드명', ";
            sql += "    `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고', ";
            // The key is (cate_code, code), so one code string may appear under several
            // categories, as 'mobile' does under category 2 and category 4.
            sql += "    PRIMARY KEY (`cate_code`, `code`) ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='카페24 코드사전'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // Links a shop order_id to a maintenance-sales master row (sale_m.midx); one row per
            // shop and order.
            sql += "CREATE TABLE `cafe24_sale_m` ( ";
            sql += "    `c24_kcode` INT(11) NOT NULL COMMENT '카페24쇼핑몰코드', ";
            // midx is nullable so an order can be recorded before it is linked to a master row.
            sql += "    `midx` INT(11) NULL DEFAULT NULL COMMENT '마스터번호', ";
            sql += "    `order_id` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 주문번호', ";
            sql += "    PRIMARY KEY (`c24_kcode`, `order_id`), ";
            sql += "    CONSTRAINT `fk_cafe24_sale_m__c24_kcode` FOREIGN KEY (`c24_kcode`) REFERENCES `cafe24_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE, ";
            // Deleting the sale_m master also removes the link row, and deleting the shop removes
            // all its links.
            sql += "    CONSTRAINT `fk_cafe24_sale_m__midx` FOREIGN KEY (`midx`) REFERENCES `sale_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='정비 카페24 동기화'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // Same layout as cafe24_sale_m, but midx points to the sales-order master sale_ord_m
            // instead of sale_m.
            sql += "CREATE TABLE `cafe24_ord_m` ( ";
            sql += "    `c24_kcode` INT(11) NOT NULL COMMENT '카페24쇼핑몰코드', ";
            sql += "    `midx` INT(11) NULL DEFAULT NULL COMMENT '마스터번호', ";
            sql += "    `order_id` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 주문번호', ";
            sql += "    PRIMARY KEY (`c24_kcode`, `order_id`), ";
            sql += "    CONSTRAINT `fk_cafe24_ord_m__c24_kcode` FOREIGN KEY (`c24_kcode`) REFERENCES `cafe24_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE, ";
            sql += "    CONSTRAINT `fk_cafe24_ord_m__midx` FOREIGN KEY (`midx`) REFERENCES `sale_ord_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='주문 카페24 동기화'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // cafe24_cust maps shop buyers, by orderer name, member email or member id, to an
            // internal customer; each of those three columns has its own index.
            sql += "CREATE TABLE `cafe24_cust` ( ";
            sql += "    `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호', ";
            sql += "    `ccode` INT(11) NOT NULL COMMENT '거래처코드', ";
            sql += "    `c24_kcode` INT(11) NOT NULL COMMENT '카페24쇼핑몰코드', ";
            sql += "    `ordername` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24 주문자명', ";
            sql += "    `member_email` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24 회원이메일', ";
            sql += "    `member_id` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '카페24 회원아이디', ";
            sql += "    PRIMARY KEY (`code`), ";
            sql += "    INDEX `fk_cafe24_cust__ccode` (`ccode`), ";
            sql += "    INDEX `fk_cafe24_cust__c24_kcode` (`c24_kcode`), ";
            sql += "    INDEX `idx_cafe24_cust__ordername` (`ordername`), ";
            sql += "    INDEX `idx_cafe24_cust__member_email` (`member_email`), ";
            sql += "    INDEX `idx_cafe24_cust__member_id` (`member_id`), ";
            // Deleting the customer or the shop removes the mapping rows through cascade.
            sql += "    CONSTRAINT `fk_cafe24_cust__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE, ";
            sql += "    CONSTRAINT `fk_cafe24_cust__c24_kcode` FOREIGN KEY (`c24_kcode`) REFERENCES `cafe24_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE ";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='카페24 거래처 매핑 테이블'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // Carrier lookup table; scode is text so leading zeros such as '0001' are kept, and no
            // unique index is placed on scode.
            sql += "CREATE TABLE `cafe24_delivery` ( ";
            sql += "    `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '코드', ";
            sql += "    `scode` VARCHAR(10) NOT NULL COMMENT '택배사코드', ";
            sql += "    `name` VARCHAR(100) NOT NULL COMMENT '코드명', ";
            sql += "    `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고', ";
            sql += "    PRIMARY KEY (`code`) ";
            sql += ") COMMENT='카페24 배송업체' CHARSET=UTF8 ENGINE=INNODB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "";
            // Seeds the dictionary with eight groups in one multi-row INSERT: 0 dateType, 1
            // orderStatus, 2 orderChannel, 3 searchType, 4 orderTypeFl, 5 firstSaleFl, 6
            // settleKind, 7 deliveryFixFl. A row whose (cate_code, code) already exists violates
            // the primary key.
            sql += "INSERT INTO `cafe24_code` (`cate_code`, `code`, `name`, `remarks`) ";
            sql += " VALUES ";
            sql += " (0, 'modify', '수정일', 'dateType 코드값'),	";
            sql += " (0, 'order', '주문일', 'dateType 코드값'),	";
            sql += " (1, 'N00', '입금전', 'orderStatus 코드값'),	";
            sql += " (1, 'N10', '부품준비중', 'orderStatus 코드값'),	";
            sql += " (1, 'N20', '배송준비중', 'orderStatus 코드값'),	";
            sql += " (1, 'N21', '배송대기', 'orderStatus 코드값'),	";
            sql += " (1, 'N22', '배송보류', 'orderStatus 코드값'),	";
            sql += " (1, 'N30', '배송중', 'orderStatus 코드값'),	";
            sql += " (1, 'N40', '배송완료', 'orderStatus 코드값'),	";
            sql += " (1, 'N50', '구매확정', 'orderStatus 코드값'),	";
            sql += " (1, 'C00', '취소신청', 'orderStatus 코드값'),	";
            sql += " (1, 'C10', '취소접수-관리자', 'orderStatus 코드값'),	";
            sql += " (1, 'C34', '취소처리중-환불전', 'orderStatus 코드값'),	";
            sql += " (1, 'C36', '취소처리중-환불보류', 'orderStatus 코드값'),	";
            sql += " (1, 'C40', '취소완료', 'orderStatus 코드값'),	";
            sql += " (1, 'C47', '입금전취소-구매자', 'orderStatus 코드값'),	";
            sql += " (1, 'C48', '입금전취소-자동취소', 'orderStatus 코드값'),	";
            sql += " (1, 'C49', '입금전취소-관리자', 'orderStatus 코드값'),	";
            sql += " (1, 'R00', '반품신청', 'orderStatus 코드값'),	";
            sql += " (1, 'R10', '반품접수', 'orderStatus 코드값'),	";
            sql += " (1, 'R12', '반품보류', 'orderStatus 코드값'),	";
            sql += " (1, 'R13', '반품접수-수거완료(자동)', 'orderStatus 코드값'),	";
            sql += " (1, 'R30', '반품처리중-수거전', 'orderStatus 코드값'),	";
            sql += " (1, 'R34', '반품처리중-환불전', 'orderStatus 코드값'),	";
            sql += " (1, 'R36', '반품처리중-환불보류', 'orderStatus 코드값'),	";
            sql += " (1, 'R40', '반품완료-환불완료', 'orderStatus 코드값'),	";
            sql += " (1, 'E00', '교환신청', 'orderStatus 코드값'),	";
            sql += " (1, 'E10', '교환접수', 'orderStatus 코드값'),	";
            sql += " (1, 'N01', '교환접수-교환부품', 'orderStatus 코드값'),	";
            sql += " (1, 'E12', '교환보류', 'orderStatus 코드값'),	";
            sql += " (1, 'E13', '교환접수-수거완료(자동)', 'orderStatus 코드값'),	";
            sql += " (1, 'E20', '교환준비', 'orderStatus 코드값'),	";
            sql += " (1, 'E30', '교환처리중-수거전', 'orderStatus 코드값'),	";
            sql += " (1, 'E32', '교환처리중-입금전', 'orderStatus 코드값'),	";
            sql += " (1, 'E34', '교환처리중-환불전', 'orderStatus 코드값'),	";
            sql += " (1, 'E36', '교환처리중-환불보류', 'orderStatus 코드값'),	";
            sql += " (1, 'E40', '교환완료', 'orderStatus 코드값'),	";
            sql += " (2, 'cafe24', '카페24 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'mobile', '모바일웹 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'mobile_d', '모바일앱 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'NCHECKOUT', '네이버페이 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'inpark', '인터파크 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'auction', '옥션 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'sk11st', '11번가 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'gmarket', 'G마켓 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'coupang', '쿠팡 주문', 'orderChannel 코드값'),	";
            sql += " (2, 'shopn', '스마트스토어 주문', 'orderChannel 코드값'),	";
            sql += " (3, 'orderCellPhone', '주문자 휴대폰번호', 'searchType 코드값'),	";
            sql += " (3, 'orderPhone', '주문자 전화번호', 'searchType 코드값'),	";
            sql += " (3, 'receiverCellPhone', '수령자 휴대폰번호', 'searchType 코드값'),	";
            sql += " (3, 'receiverPhone', '수령자 전화번호', 'searchType 코드값'),	";
            // 'mobile' is also seeded under category 2 above, and 'pc' again under category 6
            // below; this works only because cate_code is part of the key.
            sql += " (4, 'mobile', '모바일', 'orderTypeFl 코드값'),	";
            sql += " (4, 'pc', 'PC', 'orderTypeFl 코드값'),	";
            sql += " (4, 'write', '수기', 'orderTypeFl 코드값'),	";
            sql += " (5, 'y', '첫구매', 'firstSaleFl 코드값'),	";
            sql += " (6, 'eb', '에스크로 계좌이체', 'settleKind 코드값'),	";
            sql += " (6, 'ec', '에스크로 신용카드', 'settleKind 코드값'),	";
            sql += " (6, 'ev', '에스크로 가상계좌', 'settleKind 코드값'),	";
            sql += " (6, 'fa', '간편결제 무통장입금', 'settleKind 코드값'),	";
            sql += " (6, 'fb', '간편결제 계좌이체', 'settleKind 코드값'),	";
            sql += " (6, 'fc', '간편결제 신용카드', 'settleKind 코드값'),	";
            sql += " (6, 'fh', '간편결제 휴대폰', 'settleKind 코드값'),	";
            sql += " (6, 'fp', '간편결제 포인트', 'settleKind 코드값'),	";
            sql += " (6, 'fv', '간편결제 가상계좌', 'settleKind 코드값'),	";
            sql += " (6, 'gb', '무통장 입금', 'settleKind 코드값'),	";
            sql += " (6, 'gd', '예치금', 'settleKind 코드값'),	";
            sql += " (6, 'gm', '마일리지', 'settleKind 코드값'),	";
            sql += " (6, 'gr', '기타', 'settleKind 코드값'),	";
            sql += " (6, 'gz', '전액할인', 'settleKind 코드값'),	";
            sql += " (6, 'pb', '계좌이체', 'settleKind 코드값'),	";
            sql += " (6, 'pc', '신용카드', 'settleKind 코드값'),	";
            sql += " (6, 'ph', '휴대폰', 'settleKind 코드값'),	";
            sql += " (6, 'pv', '가상계좌', 'settleKind 코드값'),	";
            sql += " (7, 'count', '수량별', 'deliveryFixFl 코드값'),	";
            sql += " (7, 'fixed', '고정', 'deliveryFixFl 코드값'),	";
            sql += " (7, 'free', '무료', 'deliveryFixFl 코드값'),	";
            sql += " (7, 'price', '가격별', 'deliveryFixFl 코드값'),	";
            sql += " (7, 'weight', '무게별', 'deliveryFixFl 코드값');	";
            GVar.Db.ExecuteNonQuerySilent(sql);

            GVar.Db.ExecuteNonQuerySilent(sql);
            // Seeds the carrier table in one multi-row INSERT; code is auto-increment and remarks
            // takes its default, so only scode and name are given.
            sql = "INSERT INTO `cafe24_delivery` (`scode`, `name`) ";
            sql += "VALUES ";
            sql += "('0001','자체배송'),";
            sql += "('0002','건영택배'),";
            sql += "('0004','로젠택배'),";
            sql += "('0005','삼성택배(HTH)'),";
            sql += "('0006','CJ대한통운'),";
            sql += "('0007','아주택배'),";
            sql += "('0009','오렌지택배'),";
            sql += "('0010','오세기고구려'),";
            sql += "('0011','용마로지스'),";
            sql += "('0012','우체국택배'),";
            sql += "('0013','우체국(등기소포우편)'),";
            sql += "('0014','이젠택배'),";
            sql += "('0015','이클라인'),";
            sql += "('0016','일양택배'),";
            sql += "('0017','트라넷'),";
            sql += "('0018','한진택배'),";
            sql += "('0019','롯데택배'),";
            sql += "('0021','KGB특급택배'),";
            sql += "('0022','KGB택배'),";
            sql += "('0023','KL-Net 택배'),";
            sql += "('0024','LOEX 택배'),";
            sql += "('0025','일반택배'),";
            sql += "('0026','DHL'),";
            sql += "('0027','FedEx [Federal Corporation]'),";
            sql += "('0028','UPS [United Parcel Service of America Inc.]'),";
            sql += "('0029','국제특급 EMS'),";
            sql += "('0030','국제특급 EMS 프리미엄'),";
            sql += "('0031','국제항공소포'),";
            sql += "('0032','국제선편소포'),";
            sql += "('0033','선편소형포장물'),";
            sql += "('0034','항공소형포장물'),";
            sql += "('0035','SAL소포'),";
            sql += "('0036','벨익스프레스'),";
            sql += "('0037','우리택배'),";
            sql += "('0038','코덱스택배'),";
            sql += "('0039','경동택배'),";
            sql += "('0040','스피디익스프레스'),";
            sql += "('0041','고구려택배'),";
            sql += "('0042','양양택배'),";
            sql += "('0043','대신택배'),";
            sql += "('0044','천일택배'),";
            sql += "('0045','하이브랜로지스'),";
            sql += "('0046','호남택배'),";
            sql += "('0047','동서택배'),";
            sql += "('0048','한국택배'),";
            sql += "('0049','이트랜스택배'),";
            sql += "('0050','이패밀리'),";
            sql += "('0051','하나로택배'),";
            sql += "('0052','WPX택배'),";
            sql += "('0053','메일렉스코리아'),";
            sql += "('0055','SEDEX(신세계)'),";
            sql += "('0056','SC로지스'),";
            sql += "('0057','굿모닝택배'),";
            sql += "('0058','정안CLS'),";
            sql += "('0059','AirboyExpress'),";
            sql += "('0060','퀵퀵닷컴'),";
            sql += "('0061','이노지스'),";
            sql += "('0062','CVSnet(편의점택배)'),";
            sql += "('0063','위즈와'),";
            sql += "('0064','포시즌익스프레스'),";
            sql += "('0065','인로스'),";
            sql += "('0066','USX 국제특송'),";
            sql += "('0067','한진화물'),";
            sql += "('0068','ACI Express'),";
            sql += "('0069','바익스'),";
            sql += "('0070','인티박스'),";
            sql += "('0071','USPS'),";
            sql += "('0072','First Air Express'),";
            sql += "('0073','hddt(HDL)'),";
            sql += "('0074','GTX 로지스'),";
            sql += "('0075','TNT 익스프레스'),";
            sql += "('0076','GSM'),";
            sql += "('0077','합동택배'),";
            sql += "('0078','GPS lgx'),";
            sql += "('0079','현대로지스틱스국제특송'),";
            sql += "('0080','MIT EXPRESS CO. LTD'),";
            sql += "('0081','FASTBOX'),";
            sql += "('0082','CAINIAO'),";
            sql += "('0083','사가와 익스프레스(SAGAWA EXPRESS)'),";
            sql += "('0084','야마토 운송(YAMATO TRANSPORT)'),";
            sql += "('0085','순평(SF)'),";
            sql += "('0086','범한판토스'),";
            sql += "('0087','RINCOS'),";
            sql += "('0088','야마토택배'),";
            sql += "('0089','STO Express'),";
            sql += "('0090','한진 Fedex'),";
            sql += "('0091','사가와택배(飛脚宅配便)'),";
            sql += "('0093','중통택배'),";
            sql += "('0094','OCS'),";
            sql += "('0095','WEX24(SMART POST)'),";
            sql += "('0096','야마토(黑?宅急便)'),";
            sql += "('1003','CATS YTO express logistics'),";
            sql += "('1040','CJ대한통운(연동)'),";
            sql += "('1060','롯데택배(연동)'),";
            sql += "('1070','FASTBOX(연동)'),";
            sql += "('1071','Fastbox Mail'),";
            sql += "('1072','Fastbox Economy'),";
            sql += "('1073','Fastbox Standard'),";
            sql += "('1074','Fastbox Premium'),";
            sql += "('1075','세방택배'),";
            sql += "('1076','농협택배'),";
            sql += "('1077','FamilyMart Pickup'),";
            sql += "('9997','퀵배송'),";
            sql += "('9998','당일배송'),";
            sql += "('9999','직접등록');";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // cafe24_exception lists shop orders to leave out of processing, one row per shop and
            // order_id, with creation audit fields.
            sql = "CREATE TABLE `cafe24_exception` ( ";
            sql += "`c24_kcode` INT(11) NOT NULL COMMENT '카페24쇼핑몰코드', ";
            sql += "`order_id` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카페24 주문번호' COLLATE 'utf8_general_ci', ";
            sql += "`data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            sql += "`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            sql += "PRIMARY KEY(`c24_kcode`, `order_id`) USING BTREE, ";
            // Cascades from cafe24_key, so removing a shop also clears its exclusions.
            sql += "CONSTRAINT `fk_cafe24_cafe24_exception__c24_kcode` FOREIGN KEY(`c24_kcode`) REFERENCES `cafe24_key` (`code`) ON UPDATE CASCADE ON DELETE CASCADE ";
            sql += ") ";
            sql += "COMMENT = '카페24 처리제외' ";
            sql += "COLLATE = 'utf8_general_ci' ";
            sql += "ENGINE = InnoDB;";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Registers the three screens by control name and display label, each with the same
            // argument pattern: 90, five false flags, an empty string and "ALL_USERS".
            UpdateAuthorityItem("Cafe24ProductManageUC", "카페24 부품관리", 90, false, false, false, false, false, string.Empty, "ALL_USERS");
            UpdateAuthorityItem("Cafe24OrderManageUC", "카페24 주문관리", 90, false, false, false, false, false, string.Empty, "ALL_USERS");
            UpdateAuthorityItem("Cafe24InvoiceOutputManageUC", "카페24 송장출력관리", 90, false, false, false, false, false, string.Empty, "ALL_USERS");


            // Returns true in every case; no statement's outcome changes the result.
            return true;
        }

        /// <summary>
        /// Extends existing tables for a separate order-development feature: a lot column on parts,
        /// a delivery-time column on sales and purchase order masters, a progress column on their
        /// detail rows, and an employee reference on sales and purchase detail rows.
        /// </summary>
        bool DbUpdate_Cp2201Manage()
        {
            string sql = string.Empty;

            sql = "ALTER TABLE `product_m` ADD COLUMN `cp2201_lot` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '지얼주문개발건(로트)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // dealtime is stored as five characters of text, defaulting to '00:00', which fits an
            // HH:MM value such as '23:59'.
            sql = "ALTER TABLE `sale_ord_m` ADD COLUMN `dealtime` VARCHAR(5) NOT NULL DEFAULT '00:00' COMMENT '지얼주문개발(납품시간)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `buy_ord_m` ADD COLUMN `dealtime` VARCHAR(5) NOT NULL DEFAULT '00:00' COMMENT '지얼주문개발(납품시간)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // The progress column goes onto the detail tables (sale_ord_d, buy_ord_d), while
            // dealtime goes onto the masters.
            sql = "ALTER TABLE `sale_ord_d` ADD COLUMN `progress` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '지얼주문개발건(진행상태)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `buy_ord_d` ADD COLUMN `progress` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '지얼주문개발건(진행상태)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Adds the column and its foreign key in one ALTER. Existing rows get 0, so with
            // foreign key checks on the constraint can only be added if employees has a row with
            // code 0.
            sql = "ALTER TABLE `sale_d`";
            sql += " ADD COLUMN `charge_code_cp` INT(11) NOT NULL DEFAULT '0' COMMENT '지얼주문개발건(담당자1)',";
            // ON DELETE RESTRICT: an employee still referenced by any sale_d row cannot be
            // deleted, while a change to employees.code cascades into sale_d.
            sql += " ADD CONSTRAINT `fk_sale_d__charge_code_cp` FOREIGN KEY(`charge_code_cp`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Same column and constraint on purchase detail rows, with its own constraint name.
            sql = "ALTER TABLE `buy_d`";
            sql += " ADD COLUMN `charge_code_cp` INT(11) NOT NULL DEFAULT '0' COMMENT '지얼주문개발건(담당자1)',";
            sql += " ADD CONSTRAINT `fk_buy_d__charge_code_cp` FOREIGN KEY(`charge_code_cp`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(sql);
            return true;
        }



        /// <summary>
        /// Inserts a single options row with optname '오프라인_테스트' and optvalue 1, then returns true.
        /// </summary>
        bool DbUpdate_Offline()
        {
            string sql = "";
            sql = "INSERT INTO options (optname, optvalue) values ('오프라인_테스트', 1)";
            GVar.Db.ExecuteNonQuerySilent(sql);
            return true;
        }

        /// <summary>
        /// Creates card_log, a table of card approval records with approval number, date and time,
        /// issuer, masked card data, amount, instalment and merchant number, plus a link to a slip.
        /// </summary>
        bool DbUpdate_CardReport()
        {
            string sql = string.Empty;

            sql = "CREATE TABLE `card_log` (";
            sql += "	`code` INT(11) NOT NULL AUTO_INCREMENT,";
            sql += "	`authno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '승인번호',";
            sql += "	`authclassnm` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '구분',";
            // trnsdate and trnstime are stored as separate DATE and TIME columns with no defaults,
            // so both must be supplied on insert.
            sql += "	`trnsdate` DATE NOT NULL COMMENT '거래일자',";
            sql += "	`trnstime` TIME NOT NULL COMMENT '거래시간',";
            sql += "	`cardnm` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카드사',";
            sql += "	`afficardnm` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '제휴카드사',";
            sql += "	`cardno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카드번호',";
            // authamt is kept as VARCHAR, not a numeric type, so amounts are stored and compared
            // as text.
            sql += "	`authamt` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '승인금액',";
            sql += "	`instrmnm` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '할부기간',";
            sql += "	`merno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '가맹점번호',";
            // linkcode defaults to 0 and linktype is nullable, so a record can exist with no slip
            // linked.
            sql += "	`linkcode` INT(11) NOT NULL DEFAULT '0' COMMENT '연결된 전표코드',";
            sql += "	`linktype` TINYINT(4) NULL DEFAULT NULL COMMENT '연결된 전표 type',";
            sql += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += "	`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // data_updated is maintained by MySQL on each row change; data_created has no default
            // and must be supplied by the inserting code.
            sql += "	`data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += "	`data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += "    PRIMARY KEY(`code`)";
            sql += ")";
            sql += "COMMENT = '카드승인내역 log'";
            sql += "COLLATE = 'utf8_general_ci'";
            sql += "ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            return true;
        }
    }
}
