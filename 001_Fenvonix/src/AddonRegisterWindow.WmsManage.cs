/*
 * Adds a rack-based warehouse schema to an existing MySQL database in one pass. It creates rack
 * category, rack, rack case, per-rack stock, pallet, purchase check, order out, packing, reorder
 * request and pallet in/out tables. It adds rack and rack-case columns with foreign keys to
 * existing stock and order tables, then registers permission entries for the related screens. Each
 * statement is built in one shared string and run through GVar.Db.ExecuteNonQuerySilent, whose
 * return value is never read. The order of statements matters: each parent table and its
 * placeholder row with code 0 must exist before any table or column whose foreign key defaults to
 * 0 points at it.
 */
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System.Collections.Concurrent;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        /// <summary>
        /// Runs every statement in a fixed order and then returns true; no path returns false, so
        /// the result says nothing about whether any object was created. No statement uses IF NOT
        /// EXISTS. On a database that already has these objects, MySQL rejects the repeated CREATE
        /// TABLE, ADD COLUMN and placeholder INSERT statements as duplicates.
        /// </summary>
        bool DbUpdate_WmsManage()
        {
            // Qry is reused for every statement. Each block starts with a plain assignment that
            // discards the previous SQL, and the += lines then append to it. Every appended
            // fragment starts with a space so the pieces join into valid SQL.
            string Qry = "";

            // The three category tables share one layout and differ only in name and comments.
            // They must precede wms_rack, whose rack_cate1_code to rack_cate3_code foreign keys
            // point at them.
            Qry = "CREATE TABLE `wms_rack_category1` (";
            // code is a plain INT key without AUTO_INCREMENT, so a row keeps whatever value the
            // inserting code supplies, including the 0 used by the placeholder row below.
            Qry += " `code` INT(11) NOT NULL COMMENT '코드',";
            Qry += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            Qry += " `rc_bcode1` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리1 바코드1',";
            Qry += " `rc_bcode2` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리1 바코드2',";
            Qry += " `rc_bcode3` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리1 바코드3',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            // data_created is NOT NULL with no default, so every INSERT into these tables has to
            // supply it; that is why each placeholder insert passes NOW().
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // MySQL fills this TIMESTAMP on insert and refreshes it on every UPDATE of the row, so
            // no code has to set data_updated itself.
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`)";
            Qry += " )";
            // InnoDB is required for the FOREIGN KEY constraints in this method to be enforced;
            // MySQL's MyISAM engine parses such constraints but ignores them.
            Qry += " COMMENT = 'wms_rack분류1'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Placeholder category 0. wms_rack.rack_cate1_code defaults to 0, so a rack inserted
            // without a category, including rack 0 itself, passes the foreign key check only if
            // this row exists.
            Qry = "INSERT INTO `wms_rack_category1` (`code`, `name`, `data_created`) VALUES(0, '(미지정)', NOW())";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Same layout as wms_rack_category1; its rows are the targets of
            // wms_rack.rack_cate2_code.
            Qry = "CREATE TABLE `wms_rack_category2` (";
            Qry += " `code` INT(11) NOT NULL COMMENT '코드',";
            Qry += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            Qry += " `rc_bcode1` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리2 바코드1',";
            Qry += " `rc_bcode2` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리2 바코드2',";
            Qry += " `rc_bcode3` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리2 바코드3',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`)";
            Qry += " )";
            Qry += " COMMENT = 'wms_rack분류2'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Placeholder 0 for the rack_cate2_code default, needed for the same reason as
            // category 1's row.
            Qry = "INSERT INTO `wms_rack_category2` (`code`, `name`, `data_created`) VALUES(0, '(미지정)', NOW())";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Same layout again; its rows are the targets of wms_rack.rack_cate3_code.
            Qry = "CREATE TABLE `wms_rack_category3` (";
            Qry += " `code` INT(11) NOT NULL COMMENT '코드',";
            Qry += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            Qry += " `rc_bcode1` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리3 바코드1',";
            Qry += " `rc_bcode2` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리3 바코드2',";
            Qry += " `rc_bcode3` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack 카테고리3 바코드3',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`)";
            Qry += " )";
            Qry += " COMMENT = 'wms_rack분류3'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Placeholder 0 for the rack_cate3_code default.
            Qry = "INSERT INTO `wms_rack_category3` (`code`, `name`, `data_created`) VALUES(0, '(미지정)', NOW())";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Each rack belongs to one storehouse and to at most one entry in each of the three
            // category tables. It is created only after those tables and their rows 0 exist,
            // because its CREATE declares foreign keys on them and the insert below relies on the
            // 0 defaults.
            Qry = "CREATE TABLE `wms_rack` (";
            Qry += " `code` INT(11) NOT NULL COMMENT '코드',";
            // scode defaults to 1, not 0. Any insert that omits it, including the placeholder
            // below, needs a storehouses row with code 1 to satisfy fk_wms_rack_scode.
            Qry += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            Qry += " `name` VARCHAR(70) NOT NULL DEFAULT '' COMMENT 'rack명',";
            Qry += " `r_bcode1` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack바코드1',";
            Qry += " `r_bcode2` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack바코드2',";
            Qry += " `r_bcode3` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack바코드3',";
            Qry += " `rack_cate1_code` INT(11) NOT NULL DEFAULT '0' COMMENT 'rack 분류1 코드',";
            Qry += " `rack_cate2_code` INT(11) NOT NULL DEFAULT '0' COMMENT 'rack 분류2 코드',";
            Qry += " `rack_cate3_code` INT(11) NOT NULL DEFAULT '0' COMMENT 'rack 분류3 코드',";
            Qry += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '자료종결',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`),";
            Qry += " INDEX `fk_wms_rack_scode` (`scode`),";
            Qry += " INDEX `fk_wms_rack_cate1` (`rack_cate1_code`),";
            Qry += " INDEX `fk_wms_rack_cate2` (`rack_cate2_code`),";
            Qry += " INDEX `fk_wms_rack_cate3` (`rack_cate3_code`),";
            // These keys use ON UPDATE CASCADE and ON DELETE RESTRICT. Renumbering a storehouse or
            // category code rewrites the matching wms_rack rows, while deleting one that any rack
            // still references is refused. Each constraint uses the same-named index declared
            // above it.
            Qry += " CONSTRAINT `fk_wms_rack_scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_wms_rack_cate1` FOREIGN KEY(`rack_cate1_code`) REFERENCES `wms_rack_category1` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_wms_rack_cate2` FOREIGN KEY(`rack_cate2_code`) REFERENCES `wms_rack_category2` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_wms_rack_cate3` FOREIGN KEY(`rack_cate3_code`) REFERENCES `wms_rack_category3` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = '랙관리'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Placeholder rack 0. Its scode takes the default 1 and its three category codes take
            // 0, so it succeeds only after the three category rows 0 exist and with storehouses
            // code 1 present. Every rcode column added below defaults to 0 and so points here.
            Qry = "INSERT INTO `wms_rack` (`code`, `name`, `data_created`) VALUES (0, '(미지정)', NOW())";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // A rack case hangs under a rack through rcode. The table must come after wms_rack
            // because fk_wms_rack_case_rcode references it.
            Qry = "CREATE TABLE `wms_rack_case` (";
            Qry += " `code` INT(11) NOT NULL COMMENT '코드',";
            Qry += " `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'rack코드',";
            Qry += " `name` VARCHAR(70) NOT NULL DEFAULT '' COMMENT 'rack명',";
            Qry += " `rc_bcode` VARCHAR(50) NOT NULL DEFAULT '' COMMENT 'rack바코드',";
            Qry += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '자료종결',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`),";
            Qry += " INDEX `fk_wms_rack_case_rcode` (`rcode`),";
            Qry += " CONSTRAINT `fk_wms_rack_case_rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = '랙_케이스관리'";
            // This table sets COLLATE instead of CHARSET. In MySQL utf8_general_ci belongs to the
            // utf8 character set, so the table gets the same character set as the others.
            Qry += " COLLATE = 'utf8_general_ci'";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Placeholder case 0. Its rcode takes the default 0 and so needs rack 0 from the
            // insert above. Every rccode column added below defaults to 0 and points here.
            Qry = "INSERT INTO `wms_rack_case` (`code`, `name`, `data_created`) VALUES(0, '(미지정)', NOW())";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--주문디테일 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `sale_d`";
            // Adding NOT NULL columns with DEFAULT 0 writes 0 into every existing sale_d row.
            // MySQL checks the new foreign keys against those values, so this ALTER only works
            // once rack 0 and case 0 exist. The same holds for each rcode/rccode ALTER that
            // follows.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_sale_d__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_sale_d__rccode` (`rccode`),";
            // With ON DELETE RESTRICT, rack 0 and case 0 cannot be deleted while any row still
            // holds the default 0.
            Qry += " ADD CONSTRAINT `fk_sale_d__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_sale_d__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--발주디테일 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `buy_d`";
            // The same rcode/rccode pair, indexes and constraints as on sale_d, applied to buy_d.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_buy_d__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_buy_d__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_buy_d__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_buy_d__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // A new per-rack stock table. Every column except qty and data_updated is a foreign
            // key to product_m, offices, storehouses, wms_rack or wms_rack_case, so those tables
            // must already exist.
            Qry = "CREATE TABLE `stock_rack_current` (";
            Qry += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            // ocode and scode default to 1, and rcode and rccode default to 0. An insert that
            // supplies only pcode and qty lands in office 1, storehouse 1, rack 0 and case 0, and
            // each of those parent rows must exist.
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            Qry += " `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT '랙코드',";
            Qry += " `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT '랙케이스코드',";
            Qry += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            // The key leaves out rccode, so a part has one row per office, storehouse and rack,
            // and that row holds a single rccode. Inserting the same part and rack with a second
            // rccode collides on the key. stock_current below includes rccode in its key instead.
            Qry += " PRIMARY KEY(`pcode`, `ocode`, `scode`, `rcode`),";
            Qry += " INDEX `fk_stock_rack_current__ocode` (`ocode`),";
            Qry += " INDEX `fk_stock_rack_current__scode` (`scode`),";
            Qry += " INDEX `fk_stock_rack_current__rcode` (`rcode`),";
            Qry += " INDEX `fk_stock_rack_current__rccode` (`rccode`),";
            Qry += " CONSTRAINT `fk_stock_rack_current__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_stock_rack_current__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_stock_rack_current__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_stock_rack_current__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_stock_rack_current__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = '현재 랙별 재고'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--재고이동예정 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_move_plan`";
            // stock_move_plan gets two rack and two case columns: _o for the outgoing side and _i
            // for the incoming side, per the column comments. All four default to 0, so existing
            // rows refer to rack 0 and case 0.
            Qry += " ADD COLUMN `rcode_o` INT(11) NOT NULL DEFAULT '0' COMMENT '출고 WMS랙코드',";
            Qry += " ADD COLUMN `rcode_i` INT(11) NOT NULL DEFAULT '0' COMMENT '입고 WMS랙코드',";
            Qry += " ADD COLUMN `rccode_o` INT(11) NOT NULL DEFAULT '0' COMMENT '출고 WMS랙케이스코드',";
            Qry += " ADD COLUMN `rccode_i` INT(11) NOT NULL DEFAULT '0' COMMENT '입고 WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_move_plan__rcode_o` (`rcode_o`),";
            Qry += " ADD INDEX `fk_stock_move_plan__rcode_i` (`rcode_i`),";
            Qry += " ADD INDEX `fk_stock_move_plan__rccode_o` (`rccode_o`),";
            Qry += " ADD INDEX `fk_stock_move_plan__rccode_i` (`rccode_i`),";
            // Constraint names combine table, column and direction. MySQL requires foreign key
            // names to be unique across the schema, and this naming keeps all of them distinct.
            Qry += " ADD CONSTRAINT `fk_stock_move_plan__rcode_o` FOREIGN KEY(`rcode_o`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move_plan__rcode_i` FOREIGN KEY(`rcode_i`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move_plan__rccode_o` FOREIGN KEY(`rccode_o`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move_plan__rccode_i` FOREIGN KEY(`rccode_i`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--재고이동 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_move`";
            // stock_move gets the same four columns as stock_move_plan, with the same 0 defaults
            // and constraints.
            Qry += " ADD COLUMN `rcode_o` INT(11) NOT NULL DEFAULT '0' COMMENT '출고 WMS랙코드',";
            Qry += " ADD COLUMN `rcode_i` INT(11) NOT NULL DEFAULT '0' COMMENT '입고 WMS랙코드',";
            Qry += " ADD COLUMN `rccode_o` INT(11) NOT NULL DEFAULT '0' COMMENT '출고 WMS랙케이스코드',";
            Qry += " ADD COLUMN `rccode_i` INT(11) NOT NULL DEFAULT '0' COMMENT '입고 WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_move__rcode_o` (`rcode_o`),";
            Qry += " ADD INDEX `fk_stock_move__rcode_i` (`rcode_i`),";
            Qry += " ADD INDEX `fk_stock_move__rccode_o` (`rccode_o`),";
            Qry += " ADD INDEX `fk_stock_move__rccode_i` (`rccode_i`),";
            Qry += " ADD CONSTRAINT `fk_stock_move__rcode_o` FOREIGN KEY(`rcode_o`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move__rcode_i` FOREIGN KEY(`rcode_i`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move__rccode_o` FOREIGN KEY(`rccode_o`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_move__rccode_i` FOREIGN KEY(`rccode_i`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--기초재고 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_begin`";
            // stock_begin, stock_check, stock_current and stock_edit each receive one rcode/rccode
            // pair defaulting to 0, following the sale_d pattern.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_begin__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_stock_begin__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_stock_begin__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_begin__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--재고실사 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_check`";
            // Same pair for stock_check; existing rows are checked against rack 0 and case 0.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_check__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_stock_check__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_stock_check__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_check__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--현재재고 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_current`";
            // These columns must exist before the primary key change in the next statement,
            // because the new key names them.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_current__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_stock_current__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_stock_current__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_current__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--현재재고 테이블 pk에 rcode/rccode 추가
            Qry = "ALTER TABLE `stock_current`";
            // Dropping and re-adding the key in one ALTER leaves no moment without a primary key.
            // At this point every row has rcode 0 and rccode 0, so the new key can only be built
            // if rows are already distinct on pcode, ocode and scode. For example, two rows with
            // pcode 5, ocode 1 and scode 1 would both become (5, 1, 1, 0, 0), and the ALTER would
            // fail.
            Qry += " DROP PRIMARY KEY,";
            Qry += " ADD PRIMARY KEY(`pcode`, `ocode`, `scode`, `rcode`, `rccode`)";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--재고조정 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `stock_edit`";
            // Same pair for stock_edit.
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드',";
            Qry += " ADD INDEX `fk_stock_edit__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_stock_edit__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_stock_edit__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_stock_edit__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--계산서임시 랙/랙케이스 필드 추가
            Qry = "ALTER TABLE `salehold`";
            Qry += " ADD COLUMN `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙코드',";
            // AFTER `rcode` places rccode directly behind the rcode column added in the same
            // statement. The other ALTERs here append their columns at the end of the table.
            Qry += " ADD COLUMN `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT 'WMS랙케이스코드' AFTER `rcode`,";
            Qry += " ADD INDEX `fk_salehold__rcode` (`rcode`),";
            Qry += " ADD INDEX `fk_salehold__rccode` (`rccode`),";
            Qry += " ADD CONSTRAINT `fk_salehold__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " ADD CONSTRAINT `fk_salehold__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--파렛트
            Qry = "CREATE TABLE `pallet` (";
            // pallet follows the category tables' pattern: a code chosen by the inserter, a name,
            // remarks and audit columns.
            Qry += " `code` INT(11) NOT NULL COMMENT '코드번호',";
            Qry += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '파렛트명',";
            Qry += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`code`)";
            Qry += " )";
            Qry += " COMMENT = '파렛트코드'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);
            // Placeholder pallet 0 must exist before buy_ord_check, whose pallet_code defaults to
            // 0 and is a foreign key to this table. The SQL is passed directly instead of through
            // Qry, and Qry is reassigned next.
            GVar.Db.ExecuteNonQuerySilent("INSERT INTO `pallet` (`code`, `name`, `data_created`) VALUES (0, '(미지정)', NOW())");

            //--발주검수/적재 쿼리
            Qry = "CREATE TABLE `buy_ord_check` (";
            // midx is AUTO_INCREMENT, so MySQL numbers the rows; buy_ord_d.check_code below refers
            // to this number.
            Qry += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '검수번호',";
            Qry += " `checkdate` DATE NOT NULL COMMENT '검수일자',";
            // loaddate may stay NULL while checkdate must be supplied. The check_state comment
            // lists 0, 1 and 2 for these stages.
            Qry += " `loaddate` DATE NULL DEFAULT NULL COMMENT '적재일자',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            Qry += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            Qry += " `pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품명',";
            Qry += " `pnorm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품규격',";
            Qry += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수수량',";
            // qty is stored next to separate box, piece and bowl counts, and no constraint ties
            // qty to the three unit counts.
            Qry += " `box_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수박스 수량',";
            Qry += " `pce_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수낱개 수량',";
            Qry += " `bowl_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수볼 수량',";
            // Defaults to placeholder pallet 0, so a row inserted without a pallet still satisfies
            // fk_buy_ord_check__pallet_code.
            Qry += " `pallet_code` INT(11) NOT NULL DEFAULT '0' COMMENT '파렛트코드',";
            Qry += " `pallet_num` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '파렛트넘버',";
            // The {...} lists in column comments live only in MySQL metadata. Nothing restricts
            // the column to those values, so any TINYINT value is stored.
            Qry += " `check_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'WMS 검수여부{0:미검수, 1:검수완료, 2:적재완료}',";
            Qry += " `input_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입력 구분[CAT:7]{0:미정, 1:기본화면, 10:POS, 20:PDA...}',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`) ,";
            Qry += " INDEX `fk_buy_ord_check__ccode` (`ccode`) ,";
            Qry += " INDEX `fk_buy_ord_check__ocode` (`ocode`) ,";
            Qry += " INDEX `fk_buy_ord_check__pallet_code` (`pallet_code`) ,";
            Qry += " INDEX `idx_buy_ord_check__checkdate` (`checkdate`),";
            Qry += " INDEX `idx_buy_ord_check__loaddate` (`loaddate`),";
            Qry += " CONSTRAINT `fk_buy_ord_check__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_buy_ord_check__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_buy_ord_check__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = 'WMS 발주 검수/적재'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // Adds check tracking to buy_ord_d. It must follow buy_ord_check because check_code
            // refers to buy_ord_check.midx. Existing rows receive check_state 0, state_qty 0,
            // check_code NULL, transqty 0 and trans_state 1.
            Qry = "ALTER TABLE `buy_ord_d`";
            Qry += " ADD COLUMN `check_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'WMS 검수여부{0:미검수, 1:검수}',";
            Qry += " ADD COLUMN `state_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT 'WMS 검수수량',";
            // check_code is nullable, and MySQL skips the foreign key check for NULL, so lines
            // without a check need no placeholder row in buy_ord_check.
            Qry += " ADD COLUMN `check_code` INT(11) NULL DEFAULT NULL COMMENT '검수코드',";
            Qry += " ADD COLUMN `transqty` DOUBLE NOT NULL DEFAULT '0' COMMENT 'WMS(발주출고수량)',";
            // trans_state defaults to 1, unlike the other state columns here. Existing and newly
            // inserted lines start at 1 unless the writer sets 0.
            Qry += " ADD COLUMN `trans_state` TINYINT(4) NOT NULL DEFAULT '1' COMMENT 'WMS 발주전송여부{0:미출고, 1:출고}',";
            Qry += " ADD INDEX `idx_buy_ord_d__check_state` (`check_state`),";
            Qry += " ADD INDEX `fk_buy_ord_d__check_code` (`check_code`),";
            // Because of ON DELETE RESTRICT, a buy_ord_check row cannot be deleted while any
            // buy_ord_d line points at it.
            Qry += " ADD CONSTRAINT `fk_buy_ord_check__check_code` FOREIGN KEY(`check_code`) REFERENCES `buy_ord_check` (`midx`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--출고지시/패킹/불출 쿼리
            Qry = "CREATE TABLE `sale_ord_out` (";
            // Each row ties an order line to a source location (ocode, scode, rcode, rccode) and a
            // destination location (the _in columns), plus three dates and a state. It must follow
            // wms_rack, wms_rack_case and the placeholder rows, because its rack columns default
            // to 0.
            Qry += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '불출번호',";
            // ord_midx and ord_seq are nullable. MySQL does not check a composite foreign key when
            // any of its columns is NULL, so a row can exist without a sale_ord_d line.
            Qry += " `ord_midx` INT(11) NULL DEFAULT NULL COMMENT '주문마스터번호',";
            Qry += " `ord_seq` INT(11) NULL DEFAULT NULL COMMENT '주문디테일순번',";
            Qry += " `outdate` DATE NOT NULL COMMENT '불출일자',";
            // packingdate and releasedate are nullable, but outdate is NOT NULL with no default
            // and must be supplied on every insert.
            Qry += " `packingdate` DATE NULL DEFAULT NULL COMMENT '패킹일자',";
            Qry += " `releasedate` DATE NULL DEFAULT NULL COMMENT '출고일자',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '불출창고코드',";
            Qry += " `rcode` INT(11) NOT NULL DEFAULT '0' COMMENT '불출랙코드',";
            Qry += " `rccode` INT(11) NOT NULL DEFAULT '0' COMMENT '불출랙케이스코드',";
            // The destination side defaults to office 1, storehouse 1, rack 0 and case 0, so those
            // parent rows must exist whenever an insert omits these columns.
            Qry += " `ocode_in` INT(11) NOT NULL DEFAULT '1' COMMENT '입고사업장코드',";
            Qry += " `scode_in` INT(11) NOT NULL DEFAULT '1' COMMENT '입고창고코드',";
            Qry += " `rcode_in` INT(11) NOT NULL DEFAULT '0' COMMENT '입고랙코드',";
            Qry += " `rccode_in` INT(11) NOT NULL DEFAULT '0' COMMENT '입고랙케이스코드',";
            Qry += " `ccode` INT(11) NOT NULL COMMENT '업체코드',";
            Qry += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            Qry += " `pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품명',";
            Qry += " `pnorm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품규격',";
            Qry += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불출수량',";
            Qry += " `box_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불출박스 수량',";
            Qry += " `pce_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불출낱개 수량',";
            Qry += " `bowl_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불출볼 수량',";
            // The comment lists four states, 0 to 3; as with the other state columns, only the
            // TINYINT range limits the stored value.
            Qry += " `check_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'WMS 불출여부{0:불출대기, 1:불출완료, 2:패킹완료, 3:출고완료}',";
            Qry += " `input_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입력 구분[CAT:7]{0:미정, 1:기본화면, 10:POS, 20:PDA...}',";
            // nidx_move is nullable, so a row need not be linked to a stock move; when set, it
            // must match an existing stock_move.nidx.
            Qry += " `nidx_move` INT(11) NULL COMMENT '재고이동코드',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`),";
            Qry += " INDEX `fk_sale_ord_out__ocode` (`ocode`),";
            Qry += " INDEX `fk_sale_ord_out__ccode` (`ccode`),";
            Qry += " INDEX `fk_sale_ord_out__scode` (`scode`),";
            Qry += " INDEX `fk_sale_ord_out__rcode` (`rcode`),";
            Qry += " INDEX `fk_sale_ord_out__rccode` (`rccode`),";
            Qry += " INDEX `fk_sale_ord_out__ocode_in` (`ocode_in`),";
            Qry += " INDEX `fk_sale_ord_out__scode_in` (`scode_in`),";
            Qry += " INDEX `fk_sale_ord_out__rcode_in` (`rcode_in`),";
            Qry += " INDEX `fk_sale_ord_out__rccode_in` (`rccode_in`),";
            Qry += " INDEX `fk_sale_ord_out__pcode` (`pcode`),";
            Qry += " INDEX `idx_sale_ord_out__outdate` (`outdate`),";
            Qry += " INDEX `idx_sale_ord_out__packingdate` (`packingdate`),";
            Qry += " INDEX `idx_sale_ord_out__releasedate` (`releasedate`),";
            Qry += " INDEX `fk_sale_ord_out__midx_seq` (`ord_midx`, `ord_seq`),";
            Qry += " INDEX `fk_sale_ord_out__nidx_move` (`nidx_move`),";
            // All twelve foreign keys use ON DELETE RESTRICT. Order lines, offices, storehouses,
            // racks, cases, customers, parts and stock moves cannot be deleted while a row here
            // references them.
            Qry += " CONSTRAINT `fk_sale_ord_out__midx_seq` FOREIGN KEY(`ord_midx`, `ord_seq`) REFERENCES `sale_ord_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__rcode` FOREIGN KEY(`rcode`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__rccode` FOREIGN KEY(`rccode`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__ocode_in` FOREIGN KEY(`ocode_in`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__scode_in` FOREIGN KEY(`scode_in`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__rcode_in` FOREIGN KEY(`rcode_in`) REFERENCES `wms_rack` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__rccode_in` FOREIGN KEY(`rccode_in`) REFERENCES `wms_rack_case` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            Qry += " CONSTRAINT `fk_sale_ord_out__nidx_move` FOREIGN KEY(`nidx_move`) REFERENCES `stock_move` (`nidx`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = 'WMS 주문 불출 관리'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--주문집계에 검수상태 필드추가
            Qry = "ALTER TABLE `sale_ord_d`";
            // sale_ord_d gets check_state and state_qty with an index on check_state but no
            // foreign key; existing rows start at 0 and 0.
            Qry += " ADD COLUMN `check_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'WMS 검수여부{0:미검수, 1:검수}',";
            Qry += " ADD COLUMN `state_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT 'WMS 검수수량',";
            Qry += " ADD INDEX `idx_sale_ord_d__check_state` (`check_state`)";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // midx is not AUTO_INCREMENT; it takes an existing sale_ord_out.midx. The key (midx,
            // pallet_code) allows one row per pallet code for each out row, so a second pallet_num
            // with the same pallet code for that row collides.
            Qry = "CREATE TABLE `packing_pallet_out` (";
            Qry += " `midx` INT(11) NOT NULL COMMENT '패킹번호',";
            Qry += " `pallet_code` INT(11) NOT NULL COMMENT '파렛트코드',";
            Qry += " `pallet_num` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '파렛트넘버',";
            Qry += " `pallet_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '파렛트넘버 순번',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `pallet_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            Qry += " `pallet_collect` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '빠레트회수여부(0: 미회수, 1: 회수)',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`, `pallet_code`),";
            Qry += " INDEX `fk_packing_pallet_out__pallet_code` (`pallet_code`),";
            Qry += " INDEX `fk_packing_pallet_out__ocode` (`ocode`),";
            // These constraints use ON DELETE CASCADE, unlike the order and stock tables. Deleting
            // a sale_ord_out row, an office or a pallet also removes the matching rows here.
            Qry += " CONSTRAINT `fk_packing_pallet_out__midx_seq` FOREIGN KEY(`midx`) REFERENCES `sale_ord_out` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_packing_pallet_out__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_packing_pallet_out__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            Qry += " )";
            Qry += " COMMENT = '패킹파렛트출고내역'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--발주요청 리스트
            Qry = "CREATE TABLE `wms_auto_ordlist` (";
            // Request rows get an AUTO_INCREMENT midx, a required request date, a nullable
            // processing date, a part with quantities, and a check_state whose comment lists 0 and
            // 1.
            Qry += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `reqdate` DATE NOT NULL COMMENT '요청일자',";
            Qry += " `processdate` DATE NULL DEFAULT NULL COMMENT '처리일자',";
            Qry += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            Qry += " `pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품명',";
            Qry += " `pnorm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품규격',";
            Qry += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            Qry += " `box_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스수량',";
            Qry += " `bowl_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '볼수량',";
            Qry += " `pce_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '낱개수량',";
            Qry += " `check_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '상태{0:요청, 1:발주완료}',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`),";
            Qry += " INDEX `fk_wms_auto_ordlist__ocode` (`ocode`),";
            Qry += " INDEX `fk_wms_auto_ordlist__pcode` (`pcode`),";
            Qry += " INDEX `idx_wms_auto_ordlist__reqdate` (`reqdate`),";
            Qry += " INDEX `idx_wms_auto_ordlist__processdate` (`processdate`),";
            Qry += " INDEX `idx_wms_auto_ordlist__check_state` (`check_state`),";
            // With ON DELETE CASCADE, deleting a part or an office removes its request rows,
            // whereas stock_rack_current and sale_ord_out refuse such a delete.
            Qry += " CONSTRAINT `fk_wms_auto_ordlist__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_wms_auto_ordlist__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            Qry += " )";
            Qry += " COMMENT = 'WMS 발주요청리스트'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--파렛트 입고
            Qry = "CREATE TABLE `wms_pallet_in` (";
            // wms_pallet_in and wms_pallet_out share one layout; only the table name, constraint
            // names and table comment differ.
            Qry += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            // ccode is nullable, so a pallet movement need not name a customer. When it does, that
            // customer cannot be deleted (RESTRICT), while deleting an office or a pallet cascades
            // to these rows.
            Qry += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '업체코드',";
            Qry += " `dealdate` DATE NOT NULL COMMENT '처리일자',";
            Qry += " `pallet_code` INT(11) NOT NULL COMMENT '파렛트코드',";
            Qry += " `pallet_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            Qry += " `pallet_collect` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '빠레트회수여부(0: 미회수, 1: 회수)',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`),";
            Qry += " INDEX `fk_wms_pallet_in__ocode` (`ocode`),";
            Qry += " INDEX `fk_wms_pallet_in__pallet_code` (`pallet_code`),";
            Qry += " INDEX `fk_wms_pallet_in__ccode` (`ccode`),";
            Qry += " CONSTRAINT `fk_wms_pallet_in__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_wms_pallet_in__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_wms_pallet_in__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = 'WMS 파렛트 입고'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            //--파렛트 출고
            Qry = "CREATE TABLE `wms_pallet_out` (";
            // Same layout and delete rules as wms_pallet_in.
            Qry += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            Qry += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            Qry += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '업체코드',";
            Qry += " `dealdate` DATE NOT NULL COMMENT '처리일자',";
            Qry += " `pallet_code` INT(11) NOT NULL COMMENT '파렛트코드',";
            Qry += " `pallet_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            Qry += " `pallet_collect` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '빠레트회수여부(0: 미회수, 1: 회수)',";
            Qry += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            Qry += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            Qry += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            Qry += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            Qry += " PRIMARY KEY(`midx`),";
            Qry += " INDEX `fk_wms_pallet_out__ocode` (`ocode`),";
            Qry += " INDEX `fk_wms_pallet_out__pallet_code` (`pallet_code`),";
            Qry += " INDEX `fk_wms_pallet_out__ccode` (`ccode`),";
            Qry += " CONSTRAINT `fk_wms_pallet_out__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_wms_pallet_out__pallet_code` FOREIGN KEY(`pallet_code`) REFERENCES `pallet` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            Qry += " CONSTRAINT `fk_wms_pallet_out__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            Qry += " )";
            Qry += " COMMENT = 'WMS 파렛트 출고'";
            Qry += " CHARSET = utf8";
            Qry += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(Qry);

            // 권한 업데이트
            this.UpdateAuthorityItem("WmsAutoOrdListReportUC", "WMS발주요청관리", 20, true, false, false, false, false, "", "");
            // Each call registers one screen through UpdateAuthorityItem with an identifier, a
            // display name, a number, five booleans and two empty strings. The three purchase
            // screens pass 20 and set only the first boolean.
            this.UpdateAuthorityItem("WmsBuyOrderCheckManageUC", "WMS발주검수관리", 20, true, false, false, false, false, "", "");
            this.UpdateAuthorityItem("WmsBuyOrderLoadManageUC", "WMS발주적재관리", 20, true, false, false, false, false, "", "");

            // The two rack screens pass 10. The category window sets the first three booleans and
            // the rack screen sets the first four.
            this.UpdateAuthorityItem("WmsRackCategoryManageWindow", "WMS랙그룹관리", 10, true, true, true, false, false, "", "");
            this.UpdateAuthorityItem("WmsRackManageUC", "WMS랙관리", 10, true, true, true, true, false, "", "");
            // The order picking and packing screens pass 30 with only the first boolean set.
            this.UpdateAuthorityItem("WmsSaleOrderOutManageUC", "WMS주문피킹관리", 30, true, false, false, false, false, "", "");
            this.UpdateAuthorityItem("WmsSaleOrderPackingManageUC", "WMS주문패킹관리", 30, true, false, false, false, false, "", "");

            // This is the only return and it is reached unconditionally, so the method reports
            // true whatever the statements above did.
            return true;
        }
    }
}
