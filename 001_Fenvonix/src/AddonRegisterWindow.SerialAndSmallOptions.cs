/*
 * Adds optional schema pieces to an existing MySQL database. Each private DbUpdate_ method builds
 * one or more DDL statements as strings, runs them one after another through
 * GVar.Db.ExecuteNonQuerySilent, and returns true. Two of the methods also register access-control
 * entries with UpdateAuthorityItem once their SQL has run. The methods share no state beyond their
 * local sql string, which is overwritten before each statement runs. Foreign keys tie the new
 * tables to product_m, offices, storehouses and sale_d, so those tables must already exist, and
 * within a method each master table is created before the detail table that references it.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using FluentFTP;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;



namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        #region << Update Method >>
        /// <summary>
        /// Creates the serial master and detail tables, then flags which products use serials.
        /// Order matters: serial_d's foreign key on midx points at serial_m, so serial_m is created
        /// first. The product_m column is added last and does not depend on either table.
        /// </summary>
        private bool DbUpdate_Serial()
        {
            string sql = string.Empty;

            #region 시리얼번호
            // One serial_m row per serial (or, with type 1, per expiry entry) of a product,
            // recording where it was last kept. ocode and scode default to 1, so an insert that
            // omits them needs office 1 and storehouse 1 to exist, or the foreign keys reject it.
            // out_yn is 0 while the item is in stock and 1 once it has shipped.
            sql = "CREATE TABLE `serial_m` (";
            sql += "\t`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += "\t`serialno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '시리얼번호' COLLATE 'utf8_general_ci',";
            sql += "\t`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += "\t`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '마지막 사업장코드',";
            sql += "\t`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '마지막 창고코드',";
            sql += "\t`out_yn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '현보관상태{0:보관, 1:출고}',";
            sql += "\t`type` INT(11) NULL DEFAULT '0' COMMENT '0:시리얼, 1:유통기한',";
            sql += "\t`creator` INT(11) NULL DEFAULT '0' COMMENT '생성자',";
            sql += "\t`temp` INT(11) NULL DEFAULT '-1',";
            sql += "\t`lotno` VARCHAR(50) NULL DEFAULT NULL COMMENT '로트번호' COLLATE 'utf8_general_ci',";
            sql += "\tPRIMARY KEY (`midx`) USING BTREE,";
            sql += "\tINDEX `idx_serial_m__serialno` (`serialno`) USING BTREE,";
            sql += "\tINDEX `fk_serial_m__pcode` (`pcode`) USING BTREE,";
            sql += "\tINDEX `fk_serial_m__ocode` (`ocode`) USING BTREE,";
            sql += "\tINDEX `fk_serial_m__scode` (`scode`) USING BTREE,";
            sql += "\tINDEX `fk_serial_m__lotno` (`lotno`) USING BTREE,";
            // RESTRICT on delete means a product, office or storehouse that a serial still
            // references cannot be removed. CASCADE on update means renumbering storehouse code 3
            // to 5 rewrites scode from 3 to 5 in every matching serial row.
            sql += "\tCONSTRAINT `fk_serial_m__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += "\tCONSTRAINT `fk_serial_m__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += "\tCONSTRAINT `fk_serial_m__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ")";
            sql += "COMMENT='시리얼 마스터'";
            sql += "COLLATE='utf8_general_ci'";
            sql += "ENGINE=InnoDB";
            // The CREATE has no IF NOT EXISTS, so against a database that already holds serial_m
            // this statement fails in MySQL.
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            #region 시리얼번호
            // Each serial_d row is one movement of a serial. The key (midx, seq) lets serial 7
            // carry seq 1, 2 and 3 for successive slips, and slip_midx/slip_seq point back at the
            // slip line that moved it; both are indexed separately for lookups by slip.
            sql = "CREATE TABLE `serial_d` (";
            sql += "\t`midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += "\t`seq` INT(11) NOT NULL COMMENT '시리얼 처리순번',";
            sql += "\t`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += "\t`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            // ccode defaults to -1 and has no foreign key, so rows with no trading partner store
            // -1 rather than NULL, and nothing checks the value against another table.
            sql += "\t`ccode` INT(11) NOT NULL DEFAULT '-1' COMMENT '거래처코드' COLLATE 'utf8_general_ci',";
            sql += "\t`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표구분{0:임의생성, 1:기초재고, 2:매입, 3:재고조정입고, 4:생산입고, 5:정비반품, 12:정비, 13:재고조정출고, 14:생산출고, 15:매입반품, 16:폐기(추후예정), 20:창고이동, 21:A/S}',";
            sql += "\t`slip_midx` INT(11) NOT NULL COMMENT '전표마스터번호',";
            sql += "\t`slip_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '전표순번',";
            sql += "\t`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += "\t`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += "\tPRIMARY KEY (`midx`, `seq`) USING BTREE,";
            sql += "\tINDEX `idx_serial_d__slip_midx` (`slip_midx`) USING BTREE,";
            sql += "\tINDEX `idx_serial_d__slip_seq` (`slip_seq`) USING BTREE,";
            sql += "\tINDEX `fk_serial_d__ocode` (`ocode`) USING BTREE,";
            sql += "\tINDEX `fk_serial_d__scode` (`scode`) USING BTREE,";
            // Unlike the other keys here, this one cascades on delete: removing a serial_m row
            // removes all of its movement rows.
            sql += "\tCONSTRAINT `fk_serial_d__midx` FOREIGN KEY (`midx`) REFERENCES `serial_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += "\tCONSTRAINT `fk_serial_d__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += "\tCONSTRAINT `fk_serial_d__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ")";
            sql += "COMMENT='시리얼 디테일'";
            sql += "COLLATE='utf8_general_ci'";
            sql += "ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            #region 부품마스터
            // The default of 0 means every existing product starts with serial tracking off until
            // it is set to 1.
            sql = "ALTER TABLE `product_m`";
            sql += " ADD COLUMN `use_serial` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '시리얼 사용여부(0:사용안함 1: 사용)'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            // Returns true without inspecting any of the three statement results.
            return true;
        }

        /// <summary>
        /// Creates sale_out, which marks the sale_d lines whose shipment is confirmed, then
        /// registers the confirm and cancel permissions. Its primary key equals its foreign key
        /// (midx, seq) into sale_d, so each sale line can be confirmed at most once. Deleting or
        /// renumbering that line deletes or renumbers the confirmation with it.
        /// </summary>
        private bool DbUpdate_SaleOutResult()
        {
            string sql = string.Empty;

            #region 출고확정[주문개발] 테이블 초기화
            sql = "CREATE TABLE `sale_out` (";
            sql += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " PRIMARY KEY(`midx`, `seq`),";
            sql += " CONSTRAINT `fk_sale_out__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " ) ENGINE = InnoDB COLLATE = 'utf8_general_ci' COMMENT = '출고확정[주문개발]'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            #region 접근제어 항목 추가
            // Both entries are registered after the table statement, whether or not the CREATE
            // succeeded. They differ only in key and display name.
            UpdateAuthorityItem("SaleOutFix", "거래명세서출고확정", 0, false, false, false, false, false, string.Empty, string.Empty);
            UpdateAuthorityItem("SaleOutCancle", "거래명세서출고취소", 0, false, false, false, false, false, string.Empty, string.Empty);
            #endregion

            return true;
        }

        /// <summary>
        /// Creates storehouse_racks, the rack list under each storehouse. rack_no is generated by
        /// the database, while rack_code and rack_name carry no uniqueness constraint.
        /// </summary>
        private bool DbUpdate_WMS()
        {
            // 창고 렉
            string sql = "CREATE TABLE `storehouse_racks` (";
            sql += "  `rack_no`   INT          NOT NULL AUTO_INCREMENT COMMENT '렉번호',";
            sql += "  `scode`     INT          NOT NULL COMMENT '창고코드',";
            sql += "  `rack_code` VARCHAR(50)  NOT NULL COMMENT '렉코드',";
            sql += "  `rack_name` VARCHAR(50)  NOT NULL COMMENT '렉명칭',";
            sql += "  `hidden`       TINYINT(1)   NOT NULL DEFAULT '0' COMMENT '자료종결',";
            sql += "  `remarks`      VARCHAR(100) NOT NULL DEFAULT ''  COMMENT '비고',";
            sql += "  `data_created`   DATETIME     NOT NULL             COMMENT '자료등록일시',";
            sql += "  `data_creator`   INT          NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // MySQL sets data_updated to the current time on insert and refreshes it on every
            // update that changes the row, so code never needs to write it. data_created has no
            // default and must be supplied on insert.
            sql += "  `data_updated`   TIMESTAMP    NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += "  `data_updater`   INT          NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += "  PRIMARY KEY (`rack_no`),";
            sql += "  INDEX `idx_storehouse_racks__scode` (`scode`),";
            // Cascading delete here means removing a storehouse deletes its racks instead of being
            // blocked, the opposite of the RESTRICT used by the serial and expiry tables.
            sql += "  CONSTRAINT `fk_storehouse_racks__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += ") ENGINE=InnoDB CHARSET=utf8 COMMENT='창고 렉'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            return true;
        }

        /// <summary>
        /// Creates recv_cashbook, which links an entry identified by rcode and rpart to the expense
        /// code cbcode. input2_type records whether the row came from a credit-card settlement
        /// deposit (1) or a settlement fee (2).
        /// </summary>
        private bool DbUpdate_AutoCRCardRecv()
        {
            string sql = string.Empty;

            #region 자동입금 > 신용카드 자동정산
            sql = "CREATE TABLE `recv_cashbook` (";
            sql += " `rcode`        INT      NOT NULL DEFAULT '0' COMMENT '입출금코드',";
            sql += " `rpart`        TINYINT  NOT NULL DEFAULT '0' COMMENT '입출구분(0 = 출금, 1 = 입금)',";
            sql += " `cbcode`        INT      NOT NULL DEFAULT '0' COMMENT '경비코드',";
            sql += " `input2_type`  TINYINT  NOT NULL DEFAULT '0' COMMENT '입력경로(0 = 미정, 1 = 신용카드정산 입금, 2 = 신용카드정산 수수료',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // The three-column key lets one rcode/rpart pair map to several cbcode values, each
            // only once. All three columns default to 0 and there are no foreign keys, so nothing
            // checks the codes against other tables.
            sql += " PRIMARY KEY(`rcode`, `rpart`, `cbcode`)";
            sql += " )ENGINE = InnoDB COLLATE = 'utf8_general_ci' COMMENT = '신용카드자동정산'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            return true;
        }

        /// <summary>
        /// Adds two delivery-list columns to sale_m and registers the IxradexDeliveryListManageUC
        /// permission, passing 90 as its third argument.
        /// </summary>
        private bool DbUpdate_Ixradex()
        {
            string sql = string.Empty;

            #region 주문 섹션
            sql = "";
            // Both columns are added by one ALTER. MySQL applies a multi-clause ALTER as a whole,
            // so if either column already exists, neither is added.
            sql += "ALTER TABLE `sale_m`";
            sql += " ADD COLUMN `delivery_yn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '가온마루 주문개발(배송목록여부)',";
            sql += " ADD COLUMN `delivery_order` INT(11) NOT NULL DEFAULT '0' COMMENT '가온마루 주문개발(배송목록순번)'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            // The permission is registered regardless of what the ALTER above did.
            UpdateAuthorityItem("IxradexDeliveryListManageUC", "배송목록관리", 90, false, false, false, false, false, string.Empty, string.Empty);
            #endregion

            return true;
        }

        /// <summary>
        /// Creates expirydate, which records a product's expiry entry for each slip line. It uses
        /// the same product, office and storehouse keys, with the same RESTRICT/CASCADE rules, as
        /// serial_m.
        /// </summary>
        private bool DbUpdate_expirationDate()
        {
            string sql = string.Empty;

            #region 유통기한
            sql = "CREATE TABLE `expirydate` (";
            sql += "\t`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            // expiry_date is VARCHAR(50), not DATE, so its index orders and compares values as
            // text under utf8_general_ci collation, and the empty-string default is accepted as a
            // value.
            sql += "\t`expiry_date` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '유통기한' COLLATE 'utf8_general_ci',";
            sql += "\t`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += "\t`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += "\t`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            sql += "\t`ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드',";
            sql += "\t`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표구분',";
            sql += "\t`slip_midx` INT(11) NOT NULL COMMENT '전표마스터번호',";
            sql += "\t`slip_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '전표순번',";
            // data_created has no default and must be given on insert; data_updated is filled in
            // and refreshed by MySQL.
            sql += "   `data_created` DATETIME NOT NULL COMMENT '자료 생성일시',";
            sql += "   `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료 수정일시',";
            sql += "\tPRIMARY KEY (`midx`) USING BTREE,";
            sql += "\tINDEX `idx_expirydate__expiry_date` (`expiry_date`) USING BTREE,";
            sql += "\tINDEX `fk_expirydate__pcode` (`pcode`) USING BTREE,";
            sql += "\tINDEX `fk_expirydate__ocode` (`ocode`) USING BTREE,";
            sql += "\tINDEX `fk_expirydate__scode` (`scode`) USING BTREE,";
            sql += "\tCONSTRAINT `fk_expirydate__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += "\tCONSTRAINT `fk_expirydate__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += "\tCONSTRAINT `fk_expirydate__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ")";
            sql += "COMMENT='유통기한'";
            sql += "COLLATE='utf8_general_ci'";
            sql += "ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion
            return true;
        }
        /// <summary>
        /// Builds the bundle-discount and bonus-event schemas, each as a master table followed by
        /// its detail table, then widens salehold with five bundle columns. Master must come before
        /// detail because each detail's foreign key targets its master's midx.
        /// </summary>
        private bool DbUpdate_BundleDisCount()
        {
            string sql = string.Empty;

            #region 묶음할인
            // A bundle-discount row holds the original part quantity, the discount part quantity
            // and a price. The start and end dates are optional and stay NULL when not set.
            sql = "CREATE TABLE `bundle_discount_m` (";
            sql += "\t`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += "\t`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '원부품수량',";
            sql += "\t`discount_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '할인부품수량',";
            sql += "\t`price` DOUBLE NOT NULL DEFAULT '0' COMMENT '단가',";
            sql += "\t`name` VARCHAR(100) NULL DEFAULT '' COMMENT '할인이름' COLLATE 'utf8_general_ci',";
            sql += "\t`start_date` DATE NULL DEFAULT NULL COMMENT '시작날짜',";
            sql += "\t`end_date` DATE NULL DEFAULT NULL COMMENT '종료날짜',";
            sql += "\tPRIMARY KEY (`midx`) USING BTREE";
            sql += ") ";
            sql += "COMMENT='묶음할인 마스터' ";
            sql += "COLLATE='utf8_general_ci' ";
            sql += "ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Detail lines are keyed by (midx, seq) and store their own copy of the part name and
            // price. Deleting the master deletes its lines, while deleting a product they
            // reference is refused.
            sql = "CREATE TABLE `bundle_discount_d` (";
            sql += "\t`midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += "\t`seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            sql += "\t`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += "\t`pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품명' COLLATE 'utf8_general_ci',";
            sql += "\t`price` DOUBLE NOT NULL DEFAULT '0' COMMENT '부품가격',";
            sql += "\tPRIMARY KEY (`midx`, `seq`) USING BTREE,";
            sql += "\tINDEX `fk_bundle_discount_d__pcode` (`pcode`) USING BTREE,";
            sql += "\tCONSTRAINT `fk_bundle_discount_d__midx` FOREIGN KEY (`midx`) REFERENCES `bundle_discount_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += "\tCONSTRAINT `fk_bundle_discount_d__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ") ";
            sql += "COMMENT='묶음할인 디테일' ";
            sql += "COLLATE='utf8_general_ci' ";
            sql += "ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            #region bonus_event_m 덤증정행사마스터
            sql = "";
            sql += "CREATE TABLE `bonus_event_m` (";
            sql += "\t`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += "\t`name` VARCHAR(100) NULL DEFAULT '' COMMENT '할인이름',";
            sql += "\t`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '행사적용수량',";
            sql += "\t`start_date` DATE NULL DEFAULT NULL COMMENT '시작날짜',";
            sql += "\t`end_date` DATE NULL DEFAULT NULL COMMENT '종료날짜',";
            sql += "\tPRIMARY KEY (`midx`) USING BTREE";
            sql += " ) COLLATE='utf8_general_ci' ENGINE=InnoDB CHARSET=utf8 COMMENT='POS 덤증정행사 마스터';";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion

            #region bonus_event_d 덤증정행사디테일
            // type splits a bonus event's parts into the parts the event applies to (0) and the
            // parts given away (1).
            sql = "CREATE TABLE `bonus_event_d` (";
            sql += "\t`midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += "\t`type` INT(11) NULL DEFAULT '0' COMMENT '0:행사적용부품, 1:증정부품',";
            sql += "\t`seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            sql += "\t`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            // Because type is part of the key, seq numbering can restart per type, so event 4 may
            // hold (4, 0, 1) and (4, 1, 1) side by side.
            sql += "\tPRIMARY KEY (`midx`, `type`, `seq`) USING BTREE,";
            sql += "\tINDEX `fk_bonus_event_d__pcode` (`pcode`) USING BTREE,";
            sql += "\tCONSTRAINT `fk_bonus_event_d__midx` FOREIGN KEY (`midx`) REFERENCES `bonus_event_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += "\tCONSTRAINT `fk_bonus_event_d__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ") ";
            sql += "COMMENT='POS 덤증정행사 디테일' ";
            sql += "COLLATE='utf8_general_ci' ";
            sql += "ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion


            #region salehold에 묶음 할인 컬럼 추가 
            // Each salehold column is added by its own ALTER, so a column that already exists
            // makes only its own statement fail in MySQL and does not block the others.
            sql = "ALTER TABLE `salehold` ADD COLUMN `bundle` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '묶음할인_행사명'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            sql = "ALTER TABLE `salehold` ADD COLUMN `bigo` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '묶음할인_비고'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            sql = "ALTER TABLE `salehold` ADD COLUMN `bundle_midx` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '묶음할인_행사코드'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            sql = "ALTER TABLE `salehold` ADD COLUMN `bundle_total` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '묶음할인_행사적용수량'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            sql = "ALTER TABLE `salehold` ADD COLUMN `bundle_seq` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '묶음할인_적용seq'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion
            // Returns true regardless of how any of the nine statements above ended.
            return true;
        }

        /// <summary>
        /// Adds three delivery-report columns to sale_m in a single ALTER, so in MySQL they are
        /// added together, or not at all if any one already exists.
        /// </summary>
        private bool DbUpdate_Melsavia()
        {
            string sql = string.Empty;

            #region 판매테이블 > 주문개발 추가 field
            sql = "";
            sql += "ALTER TABLE `sale_m`";
            sql += " ADD COLUMN `delprint_yn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '누리봄 주문개발(배송보고서출력여부)',";
            sql += " ADD COLUMN `delprint_bundle` INT(11) NOT NULL DEFAULT '0' COMMENT '누리봄 주문개발(배송목록묶음번호)',";
            sql += " ADD COLUMN `delprint_order` INT(11) NOT NULL DEFAULT '0' COMMENT '누리봄 주문개발(배송목록순번)'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            #endregion
            return true;
        }

        /// <summary>
        /// Adds a box_price column, defaulting to 0, to sale_d, sale_ord_d, buy_d, buy_ord_d and
        /// estimate_d.
        /// </summary>
        private bool DbUpdate_BoxPrice()
        {
            string sql = string.Empty;

            #region 박스단가 관련 field 추가
            // There is one ALTER per table, so a table that lacks the column still gets it even
            // when another table already has it; existing rows read 0.
            sql = "ALTER TABLE `sale_d`";
            sql += " ADD COLUMN `box_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스단가'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `sale_ord_d`";
            sql += " ADD COLUMN `box_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스단가'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `buy_d`";
            sql += " ADD COLUMN `box_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스단가'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `buy_ord_d`";
            sql += " ADD COLUMN `box_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스단가'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `estimate_d`";
            sql += " ADD COLUMN `box_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스단가'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            #endregion
            // Like every method here, returns true without inspecting the five ALTER results.
            return true;
        }
        #endregion
    }
}
