/*
 * Applies a set of MySQL schema changes and permission entries for the Marsa add-on.
 * DbUpdate_Marsa builds each DDL statement in one reused string, hands it to GVar.Db and moves on
 * without reading any result, so it returns true whenever it reaches its end. Order matters where
 * foreign keys point at tables created here: pallet must exist before pallet_in and pallet_out.
 * Other tables it depends on, such as customers, offices, product_m, buy_d, sale_d and employees,
 * are expected to exist already. After the schema work it registers permission keys through
 * UpdateAuthorityItem.
 */
using System.Windows;

using System.Windows.Controls;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        #region 내부 메소드 - DbUpdate

        // 주문개발건
        bool DbUpdate_Marsa()
        {
            string sql = string.Empty;

            // Every fragment starts with a space so the joined pieces stay separate tokens. Every
            // column or key line except the last in a block ends with a comma, so adding a line
            // after the final key means moving that comma. There is no IF NOT EXISTS, so on a
            // database that already has this table the CREATE fails and the existing table is left
            // as it is.
            sql = "CREATE TABLE `marsa_invoice` (";
            // The server assigns code because of AUTO_INCREMENT, so inserts leave it out. MySQL
            // only accepts AUTO_INCREMENT on a column that is part of a key, which is why code
            // must stay the primary key.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '자동번호',";
            sql += " `delivery_type` VARCHAR(255) NOT NULL DEFAULT '' COMMENT '택배사',";
            sql += " `invoice_barcode` VARCHAR(255) NOT NULL DEFAULT '' COMMENT '송장번호',";
            sql += " `deleteyn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '삭제유무',";
            // data_created is DATETIME NOT NULL with no default, so every insert must supply it,
            // as the pallet seed row does with NOW(). data_updated below is filled and refreshed
            // by the server on each row change, so inserts can omit it.
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`),";
            // Both indexes are plain, not unique: the same barcode or delivery type may be stored
            // in many rows. They only speed up lookups on those columns.
            sql += " INDEX `idx_marsa_invoice_delivery_type` (`delivery_type`),";
            sql += " INDEX `idx_marsa_invoice_invoice` (`invoice_barcode`)";
            sql += " )";
            sql += " COMMENT = '송장바코드등록(향천전용)'";
            // utf8 here is MySQL's three-byte encoding, so characters that need four bytes cannot
            // be stored in these columns.
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            // The Silent variant is used here. GVar.Db decides how a failure is reported, and this
            // method does not inspect any return value.
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Existing customer rows get NULL in memo2. If the column already exists, MySQL
            // rejects the statement with a duplicate-column error and the table is unchanged.
            sql = "ALTER TABLE `customers` ADD COLUMN `memo2` TEXT NULL DEFAULT NULL COMMENT '메모2(향천주문개발건)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // MySQL applies a multi-clause ALTER as one statement. If packqty already exists, the
            // whole statement fails, so packsqn and both indexes are not added even if they are
            // missing. Splitting the clauses would change that.
            sql = "ALTER TABLE `sale_log`";
            sql += " ADD COLUMN `packqty` DOUBLE NULL DEFAULT NULL COMMENT '내품수량(향천주문개발건)',";
            sql += " ADD COLUMN `packsqn` INT(10) UNSIGNED NULL DEFAULT NULL COMMENT '복원로그(향천주문개발건)',";
            // Indexing pcode requires sale_log to already have a pcode column. A clash with an
            // existing index name also fails the whole statement.
            sql += " ADD INDEX `idx_sale_log_pcode` (`pcode`),";
            sql += " ADD INDEX `idx_sale_log_packsqn` (`packsqn`)";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Mirrors the sale_log change with buy_log names. Keep the two blocks in step so both
            // logs gain the same columns.
            sql = "ALTER TABLE `buy_log`";
            sql += " ADD COLUMN `packqty` DOUBLE NULL DEFAULT NULL COMMENT '내품수량(향천주문개발건)',";
            sql += " ADD COLUMN `packsqn` INT(10) UNSIGNED NULL DEFAULT NULL COMMENT '복원로그(향천주문개발건)',";
            sql += " ADD INDEX `idx_buy_log_pcode` (`pcode`),";
            sql += " ADD INDEX `idx_buy_log_packsqn` (`packsqn`)";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "CREATE TABLE `marsa_dailysum_notice` (";
            sql += " `nidx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '게시번호(자동번호)',";
            // ocode is nullable, so a notice may belong to no office at all. The foreign key only
            // checks non-NULL values.
            sql += " `ocode` INT(11) NULL DEFAULT NULL COMMENT '업체코드',";
            sql += " `title` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '제목',";
            sql += " `cont` TEXT NULL DEFAULT NULL COMMENT '내용',";
            sql += " `noticegroup` INT(11) NOT NULL DEFAULT '0' COMMENT '전체사업장 보기용 공지그룹ID',";
            sql += " `addfile` VARCHAR(255) NOT NULL DEFAULT '' COMMENT '첨부파일경로',";
            sql += " `filepwd` VARCHAR(100) NULL DEFAULT '' COMMENT '첨부파일암호',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`nidx`),";
            sql += " INDEX `fk_marsa_dailysum_notice__ocode` (`ocode`),";
            // RESTRICT means an office that still has notices cannot be deleted until those
            // notices are removed or moved. CASCADE on update rewrites ocode when offices.code
            // changes.
            sql += " CONSTRAINT `fk_marsa_dailysum_notice__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '일계표 공지사항(향천전용)'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "CREATE TABLE `pallet` (";
            // code has no AUTO_INCREMENT, so callers choose pallet codes themselves. That is what
            // lets the seed row below use 0.
            sql += " `code` INT(11) NOT NULL COMMENT '코드번호',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '파렛트명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '파렛트코드(향천전용)'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);
            // The row with code 0 is inserted right after creation. On an AUTO_INCREMENT column
            // MySQL would by default replace 0 with the next counter value, but here 0 is stored
            // as given. On a rerun, with row 0 already present, this insert fails on the primary
            // key, so the row is never doubled.
            GVar.Db.ExecuteNonQuerySilent("INSERT INTO `pallet` (`code`, `name`, `data_created`) VALUES (0, '(미지정)', NOW())");

            // This CREATE must run after pallet exists, because fk_pallet_in__pallet_code
            // references pallet.code. If pallet is missing, the foreign key makes this CREATE
            // fail.
            sql = "CREATE TABLE `pallet_in` (";
            sql += " `midx` INT(11) NOT NULL COMMENT '매입코드',";
            sql += " `seq` INT(11) NOT NULL COMMENT '매입시퀀스',";
            sql += " `pallet_code` INT(11) NOT NULL COMMENT '파렛트코드',";
            // An insert that omits ocode gets 1. The foreign key then rejects it unless offices
            // has a row with code 1.
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `pallet_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            sql += " `pallet_collect` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '빠레트회수여부(0: 미회수, 1: 회수)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The key allows one row per purchase line and pallet code. For example, line (midx
            // 10, seq 2) may hold pallet 0 and pallet 3 as two rows. A second row for pallet 3 on
            // that same line is rejected as a duplicate.
            sql += " PRIMARY KEY(`midx`, `seq`, `pallet_code`),";
            sql += " INDEX `fk_pallet_in__pallet_code` (`pallet_code`),";
            sql += " INDEX `fk_pallet_in__ocode` (`ocode`),";
            // Deleting a buy_d line removes its pallet_in rows. Renumbering midx or seq there is
            // carried into this table.
            sql += " CONSTRAINT `fk_pallet_in__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `buy_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            // Deleting a pallet code also deletes every pallet_in row that uses it. pallet_out
            // behaves the same way.
            sql += " CONSTRAINT `fk_pallet_in__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_pallet_in__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '파렛트입고'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Same layout as pallet_in, but tied to sale_d lines instead of buy_d. A change to one
            // table's columns usually needs the matching change in the other.
            sql = "CREATE TABLE `pallet_out` (";
            sql += " `midx` INT(11) NOT NULL COMMENT '정비코드',";
            sql += " `seq` INT(11) NOT NULL COMMENT '정비시퀀스',";
            sql += " `pallet_code` INT(11) NOT NULL COMMENT '파렛트코드',";
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `pallet_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            sql += " `pallet_collect` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '빠레트회수여부(0: 미회수, 1: 회수)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`midx`, `seq`, `pallet_code`),";
            sql += " INDEX `fk_pallet_out__pallet_code` (`pallet_code`),";
            sql += " INDEX `fk_pallet_out__ocode` (`ocode`),";
            // Deleting a sale_d line removes its pallet_out rows, just as buy_d deletions clear
            // pallet_in.
            sql += " CONSTRAINT `fk_pallet_out__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_pallet_out__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_pallet_out__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '파렛트출고'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "ALTER TABLE `product_m`";
            // NOT NULL with DEFAULT '1' fills every existing product row with 1 for both flags
            // when the columns are added.
            sql += " ADD COLUMN `set_saleauto`  TINYINT(1) NOT NULL DEFAULT '1' COMMENT '(세트부품)정비가자동계산여부(0:계산안함,1:계산)',";
            sql += " ADD COLUMN `set_buyauto`   TINYINT(1) NOT NULL DEFAULT '1' COMMENT '(세트부품)매입가자동계산여부(0:계산안함,1:계산)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "CREATE TABLE `marsa_cust_sync` (";
            sql += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            sql += " `custname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '오픈마켓판매사이트명',";
            // A customer may be paired with several names, each pair only once. The key does not
            // stop the same name from appearing under two different customers.
            sql += " PRIMARY KEY(`ccode`, `custname`),";
            sql += " CONSTRAINT `fk_marsa_cust_sync__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '향천전용 오픈마켓 거래처 매핑'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "CREATE TABLE `marsa_prod_sync` (";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `prodname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '오픈마켓부품명',";
            // Same key rule as marsa_cust_sync, applied to parts: one part can have many mapped
            // names. Deleting the product_m row removes its mappings.
            sql += " PRIMARY KEY(`pcode`, `prodname`),";
            sql += " CONSTRAINT `fk_marsa_prod_sync__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '향천전용 오픈마켓 부품 매핑'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // The leading space is harmless to the server. The columns up to mk_amount have the
            // same names and types as those added to sale_ord_d below. This table also has
            // mk_fixdate, mk_realprodnm and the audit columns.
            sql = " CREATE TABLE `sale_mk` (";
            sql += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += " `seq` INT(11) NOT NULL COMMENT '순번',";
            sql += " `mk_site` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트명)',";
            sql += " `mk_pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 부품명)',";
            sql += " `mk_opname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주문선택사항)',";
            // Declared NULL with no default, so these timestamps stay NULL unless an insert sets
            // them. They are not filled in by the server.
            sql += " `mk_ordtime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 주문일)',";
            sql += " `mk_paytime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 결제일)',";
            sql += " `mk_coltime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 수집일)',";
            sql += " `mk_qnt` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 주문수량)',";
            sql += " `mk_total` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 판매가)',";
            sql += " `mk_buyid` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자ID)',";
            sql += " `mk_buyname` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자명)',";
            sql += " `mk_buytelno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자전화번호)',";
            sql += " `mk_buyhpno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자휴대폰번호)',";
            sql += " `mk_receivname` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자명)',";
            sql += " `mk_receivtelno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자전화번호)',";
            sql += " `mk_receivhpno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자휴대폰번호)',";
            sql += " `mk_deltype` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송방법)',";
            sql += " `mk_delprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 배송비금액)',";
            sql += " `mk_delzip` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송지우편번호)',";
            sql += " `mk_deladdr` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송지주소)',";
            sql += " `mk_delmsg` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송메세지)',";
            sql += " `mk_delname` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송사명)',";
            sql += " `mk_invoice` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 송장번호)',";
            sql += " `mk_caution` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주의메세지)',";
            sql += " `mk_ordno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주문고유번호)',";
            sql += " `mk_pcode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 마스터부품코드)',";
            sql += " `mk_sitecode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트코드)',";
            sql += " `mk_siteordno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 주문번호)',";
            sql += " `mk_sitepcode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 부품코드)',";
            sql += " `mk_add` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 추가구매옵션)',";
            sql += " `mk_opprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 주문선택사항금액)',";
            sql += " `mk_addprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 추가구매옵션금액)',";
            sql += " `mk_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 원가)',";
            sql += " `mk_amount` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 공급가액)',";
            // mk_fixdate is a plain DATE that starts as NULL and exists only in this table, not in
            // sale_ord_d.
            sql += " `mk_fixdate` DATE NULL DEFAULT NULL COMMENT '향천주문개발(확정일자)',";
            sql += " `mk_realprodnm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓-원부품명)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The primary key uses the same columns as the foreign key to sale_d, so each sale_d
            // line has at most one sale_mk row. That row is deleted along with the line.
            sql += " PRIMARY KEY (`midx`, `seq`) USING BTREE,";
            // Plain indexes on the invoice and site order numbers: duplicates are allowed, and the
            // indexes only speed lookups.
            sql += " INDEX `idx_sale_mk__mk_invoice` (`mk_invoice`) USING BTREE, ";
            sql += " INDEX `idx_sale_mk__mk_siteordno` (`mk_siteordno`) USING BTREE, ";
            sql += " CONSTRAINT `fk_sale_mk__midx_seq` FOREIGN KEY (`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT='정비 오픈마켓(향천주문개발)'";
            sql += " CHARSET = utf8";
            sql += " ENGINE=InnoDB";
            // This is the only statement sent through ExecuteNonQuery rather than
            // ExecuteNonQuerySilent. Any error from it follows that method's path. The method
            // still returns true if execution continues past it.
            GVar.Db.ExecuteNonQuery(sql);

            // nidx is the only key. ccode and pcode are indexed separately but not unique
            // together, so the schema allows several rows for the same customer and part.
            sql = "CREATE TABLE `marsa_prod_returnrate` (";
            sql += " `nidx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '자동번호',";
            sql += " `ccode` INT(11) NOT NULL COMMENT '거래처코드',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            // returnrate is a DOUBLE defaulting to 0, with no range check at the database level.
            sql += " `returnrate` DOUBLE NOT NULL DEFAULT '0' COMMENT '반품비율',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`nidx`),";
            sql += " INDEX `fk_marsa_prod_returnrate__ccode` (`ccode`),";
            sql += " INDEX `fk_marsa_prod_returnrate__pcode` (`pcode`),";
            sql += " CONSTRAINT `fk_marsa_prod_returnrate__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_marsa_prod_returnrate__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '거래처별 부품반품비율설정'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            sql = "CREATE TABLE `marsa_linkagecust_sync` (";
            sql += " `ccode_a` INT(11) NOT NULL COMMENT '거래처코드A',";
            sql += " `ccode_b` INT(11) NOT NULL COMMENT '거래처코드B',";
            // The pair key is ordered, so (5, 9) and (9, 5) are two distinct rows. Nothing in the
            // schema makes one imply the other.
            sql += " PRIMARY KEY(`ccode_a`, `ccode_b`),";
            // Deleting either linked customer removes the link row through the cascade.
            sql += " CONSTRAINT `fk_marsa_linkagecust_sync__ccode_a` FOREIGN KEY(`ccode_a`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_marsa_linkagecust_sync__ccode_b` FOREIGN KEY(`ccode_b`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '향천전용 사업장별 연동거래처'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Registers a permission key with positional arguments. This call passes false for all
            // five flags and an empty final string.
            UpdateAuthorityItem($"(GV)SLIP_SALE_BUY_OFFICE", $"타사업장 매입/정비처리", 90, false, false, false, false, false, string.Empty);

            //오픈마켓
            sql = "ALTER TABLE `sale_ord_d`";
            // Existing sale_ord_d rows get '' in the text columns, 0 in the numeric ones and NULL
            // in the timestamps. Lengths and types match sale_mk, so a change to one list should
            // be checked against the other.
            sql += " ADD COLUMN `mk_site` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트명)',";
            sql += " ADD COLUMN `mk_pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 부품명)',";
            sql += " ADD COLUMN `mk_opname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주문선택사항)',";
            sql += " ADD COLUMN `mk_ordtime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 주문일)',";
            sql += " ADD COLUMN `mk_paytime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 결제일)',";
            sql += " ADD COLUMN `mk_coltime` TIMESTAMP NULL COMMENT '향천주문개발(오픈마켓 - 수집일)',";
            sql += " ADD COLUMN `mk_qnt` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 주문수량)',";
            sql += " ADD COLUMN `mk_total` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 판매가)',";
            sql += " ADD COLUMN `mk_buyid` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자ID)',";
            sql += " ADD COLUMN `mk_buyname` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자명)',";
            sql += " ADD COLUMN `mk_buytelno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자전화번호)',";
            sql += " ADD COLUMN `mk_buyhpno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 구매자휴대폰번호)',";
            sql += " ADD COLUMN `mk_receivname` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자명)',";
            sql += " ADD COLUMN `mk_receivtelno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자전화번호)',";
            sql += " ADD COLUMN `mk_receivhpno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 수령자휴대폰번호)',";
            sql += " ADD COLUMN `mk_deltype` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송방법)',";
            sql += " ADD COLUMN `mk_delprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 배송비금액)',";
            sql += " ADD COLUMN `mk_delzip` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송지우편번호)',";
            sql += " ADD COLUMN `mk_deladdr` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송지주소)',";
            sql += " ADD COLUMN `mk_delmsg` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송메세지)',";
            sql += " ADD COLUMN `mk_delname` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 배송사명)',";
            sql += " ADD COLUMN `mk_invoice` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 송장번호)',";
            sql += " ADD COLUMN `mk_caution` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주의메세지)',";
            sql += " ADD COLUMN `mk_ordno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 주문고유번호)',";
            sql += " ADD COLUMN `mk_pcode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 마스터부품코드)',";
            sql += " ADD COLUMN `mk_sitecode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트코드)',";
            sql += " ADD COLUMN `mk_siteordno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 주문번호)',";
            sql += " ADD COLUMN `mk_sitepcode` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 부품코드)',";
            sql += " ADD COLUMN `mk_add` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '향천주문개발(오픈마켓 - 판매사이트 추가구매옵션)',";
            sql += " ADD COLUMN `mk_opprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 주문선택사항금액)',";
            sql += " ADD COLUMN `mk_addprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 추가구매옵션금액)',";
            sql += " ADD COLUMN `mk_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 원가)',";
            // This is the last clause, so it has no trailing comma. If even one of these columns
            // already exists, the whole ALTER fails and none are added.
            sql += " ADD COLUMN `mk_amount` DOUBLE NOT NULL DEFAULT '0' COMMENT '향천주문개발(오픈마켓 - 공급가액)'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            #region [권한등록]

            // This is the only call here that passes an extra trailing argument, ALL_USERS, after
            // the empty string.
            UpdateAuthorityItem($"(GV)TOTAL_CUSTOMER_MARSA", $"모든 거래처 조회기능", 90, false, false, false, false, false, string.Empty, "ALL_USERS");

            sql = "ALTER TABLE `employees`";
            // Existing employees get 0 here through the NOT NULL default.
            sql += " ADD COLUMN `limitday` INT(11) NOT NULL DEFAULT '0' COMMENT '향천주문개발건[기간설정과거일자전표제한일수]'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            // The permission key for the same feature is registered right after its column is
            // added.
            UpdateAuthorityItem($"(GV)FRMSLIP_MARSA_TERM_EDIT", $"기간설정 과거일자 전표제한", 90, false, false, false, false, false, string.Empty);

            sql = "CREATE TABLE `marsa_prod_similar` (";
            // Works like marsa_linkagecust_sync, but for parts. The ordered pair key lets a part
            // be paired with itself, since pcode_a equal to pcode_b is not excluded.
            sql += " `pcode_a` INT(11) NOT NULL COMMENT '부품코드A',";
            sql += " `pcode_b` INT(11) NOT NULL COMMENT '부품코드B',";
            sql += " PRIMARY KEY(`pcode_a`, `pcode_b`),";
            sql += " CONSTRAINT `fk_marsa_prod_similar__pcode_a` FOREIGN KEY(`pcode_a`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_marsa_prod_similar__pcode_b` FOREIGN KEY(`pcode_b`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '향천전용 유사부품정의'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // These keys use plain screen names without the (GV) prefix. The flag patterns differ
            // from call to call: PalletCodeManageUC, MarsaProdReturnRateUC and
            // MarsaLinkageCustSyncUC pass true for the first four flags.
            // MarsaPackQtyChangeManageUC passes true only for the first, and the rest pass all
            // false.
            UpdateAuthorityItem("MarsaInvoiceManageUC", "송장등록관리", 90, false, false, false, false, false, string.Empty);
            UpdateAuthorityItem("MarsaPackQtyChangeManageUC", "내품수량 일괄변경", 90, true, false, false, false, false, string.Empty);
            UpdateAuthorityItem("PalletCodeManageUC", "파렛트 코드관리", 90, true, true, true, true, false, string.Empty);
            UpdateAuthorityItem("PalletReportUC", "파렛트 입출현황", 90, false, false, false, false, false, string.Empty);
            UpdateAuthorityItem("MarsaSaleOrdImportUC", "온라인 주문엑셀 가져오기", 90, false, false, false, false, false, string.Empty);
            UpdateAuthorityItem("MarsaSaleImportUC", "온라인 정비엑셀 가져오기", 90, false, false, false, false, false, string.Empty);
            UpdateAuthorityItem("MarsaOpenMarketReportUC", "온라인 보고서", 90, false, false, false, false, false, string.Empty);
            UpdateAuthorityItem("MarsaProdReturnRateUC", "거래처별 부품반품 비율관리", 90, true, true, true, true, false, string.Empty);
            UpdateAuthorityItem("MarsaLinkageCustSyncUC", "사업장간 거래처 매핑관리", 90, true, true, true, true, false, string.Empty);
            #endregion [권한등록]

            // Returns true whenever execution gets here. No statement result or permission call
            // outcome affects the value.
            return true;
        }

        #endregion 내부 메소드 - DbUpdate
    }
}
