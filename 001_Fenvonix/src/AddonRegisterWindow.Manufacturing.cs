/*
 * Extends an existing MySQL database with the manufacturing module in one pass.
 * DbUpdate_JejoManage builds each statement in the shared strSQL string and sends it straight to
 * GVar.Db. The statements run in this order: code-dictionary entries, product types, BOM, process,
 * work-order, request and plan, and production tables, then new columns on existing tables, and
 * finally permission items. Order matters: each table is created after any table made here that
 * its foreign keys name. No result from GVar.Db is inspected. Apart from the last three permission
 * inserts, nothing checks whether a table, column or row already exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalneVia;
using System.Windows.Threading;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        #region 제품정보

        /// <summary>
        /// 제조 관리프로그램 Update, 제품 구분관리 등 Table 생성
        /// </summary>
        public bool DbUpdate_JejoManage()
        {
            // strSQL is the one buffer every block shares. Each block either resets it to an empty
            // string before appending or assigns its first fragment directly. A new block that
            // appended without one of those resets would join its text onto the previous statement
            // and send both as a single command.
            string strSQL = string.Empty;

            // -----------------------------------------------------------------------------
            // 코드사전설정 구분정의
            // -----------------------------------------------------------------------------
            strSQL = "INSERT INTO `code_dict_category` (`code`, `name`) VALUES (28, 'BOM타입')";
            // The category row goes in before its entries, which point back to it through
            // cate_code 28. The codes 0, 1 and 2 match the bomtype values described in the column
            // comments of bomlist, bomlist_yeo, bomlist_link, makeord_d and makelist_m, so the
            // dictionary holds a name for each bomtype those columns store.
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `code_dictionary` (`cate_code`, `code`, `name`) VALUES (28, 0, 'BOM')";
            // None of these INSERTs checks for an existing row. On a second run, the outcome
            // depends on the keys of code_dict_category and code_dictionary and on how
            // GVar.Db.ExecuteNonQuery reacts to a rejected statement.
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `code_dictionary` (`cate_code`, `code`, `name`) VALUES (28, 1, 'SET')";
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `code_dictionary` (`cate_code`, `code`, `name`) VALUES (28, 2, 'BOX')";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 부품구분 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "";
            // product_type holds the part classification that product_m.prod_type will reference.
            // Its code is a plain INT primary key without AUTO_INCREMENT, so whoever inserts a row
            // chooses the number; the seed rows below use 0 to 4.
            strSQL += "CREATE TABLE `product_type` (";
            strSQL += " `code` INT(11) NOT NULL COMMENT '코드',";
            strSQL += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '구분명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `img` VARCHAR(250) NOT NULL DEFAULT '' COMMENT '이미지(사용안할수도 있음)',";
            // halfprod_yn defaults to 0 and none of the seed rows sets it, so even the row named
            // 반제품 (code 3) starts with halfprod_yn 0.
            strSQL += " `halfprod_yn` TINYINT(4) NOT NULL DEFAULT 0 COMMENT '반제품여부',";
            strSQL += " `sort` smallint NOT NULL DEFAULT 0 COMMENT '정렬순서',";
            // data_created is DATETIME NOT NULL with no default, so every INSERT must supply it;
            // the seed rows here pass NOW(). MySQL fills data_updated on insert and refreshes it
            // whenever an UPDATE changes the row. The same four audit columns appear in every
            // table this method creates.
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '부품구분'";
            // CHARSET and ENGINE are set per table. InnoDB is the engine that enforces the foreign
            // keys declared throughout this method, so each table that declares or receives one
            // depends on it.
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = INNODB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 부품구분 기본값 추가
            // -----------------------------------------------------------------------------
            strSQL = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', '', NOW(), 0, NOW(), 0)";
            // The code-0 row must exist before the ALTER further down. That ALTER gives every
            // existing product_m row prod_type 0 and then adds a foreign key to
            // product_type(code), which MySQL refuses while any existing value lacks a matching
            // parent. Because code is not AUTO_INCREMENT, the literal 0 is stored as 0.
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(1, '원재료', '', '', NOW(), 0, NOW(), 0)";
            // Codes 1 to 4 name raw material, sub-material, semi-finished and finished parts, in
            // that order. Any further type needs a code outside 0 to 4 chosen by the caller, since
            // the table generates none.
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(2, '부재료', '', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(3, '반제품', '', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(4, '완제품', '', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 2015-04-24
            // -----------------------------------------------------------------------------
            strSQL = "";
            // One ALTER adds both columns, the index and the foreign key. Only prod_type is tied
            // to product_type. With ON UPDATE CASCADE, renumbering a product_type row from 3 to 30
            // rewrites every product_m.prod_type of 3 to 30. ON DELETE RESTRICT blocks deleting a
            // type that any product still uses.
            strSQL += "ALTER TABLE `product_m`";
            // ptype carries its own 0-to-2 scheme, given in its column comment, and has no foreign
            // key. Its numbers are separate from prod_type, whose codes come from product_type's
            // 0-to-4 seed rows, so the two values are not interchangeable.
            strSQL += " ADD COLUMN `ptype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '제조부품구분(0:완제품,1:반제품,2:원재료)',";
            strSQL += " ADD COLUMN `prod_type` INT(11) NOT NULL DEFAULT '0' COMMENT '제조부품타입',";
            strSQL += " ADD INDEX `fk_product_m__prod_type` (`prod_type`),";
            strSQL += " ADD CONSTRAINT `fk_product_m__prod_type` FOREIGN KEY(`prod_type`) REFERENCES `product_type` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuery(strSQL);
            
            // -----------------------------------------------------------------------------
            // 생산공정카테고리(조립, 포장 등) 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "";
            // mft_process_m lists process categories. Unlike product_type, its code is
            // AUTO_INCREMENT, so rows normally receive their code from MySQL. hidden is a 0/1 flag
            // starting at 0.
            strSQL += "CREATE TABLE `mft_process_m` (";
            strSQL += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '코드',";
            strSQL += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '공정카테고리명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '숨김여부',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '생산공정카테고리'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산공정카테고리(조립) 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "INSERT INTO `mft_process_m` (`name`, `remarks`, `hidden`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES ('조립공정', '기본값', 0, NOW(), 0, NOW(), 0)";
            // The seed row takes the first generated code, which is 1 on this new table under the
            // server's default auto-increment settings. The mft_code columns of bomlist,
            // bomlist_yeo, bomlist_link, bomlist_yeo_link and makeord_d all default to 1, and
            // their comments name 1 as the assembly process. Rows inserted there without an
            // explicit mft_code pass their foreign key only because this row holds code 1.
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // BOM 다중 셋팅기본 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "CREATE TABLE `bomlist_seq` (";
            strSQL += " `code` INT(11) NOT NULL COMMENT '코드',";
            strSQL += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '셋팅명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '정BOM 다중셋팅기본테이블'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // BOM 리스트 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "";
            // Each bomlist row pairs two product_m codes, pcode and pscode, with a DOUBLE
            // quantity. Each row belongs to one bomtype (0, 1 or 2 from category 28) and one
            // setting seq. Both codes refer to product_m, so every level of a part structure lives
            // in this one table.
            strSQL += "CREATE TABLE `bomlist` (";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `pscode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            // The four-column key lets the same pair appear under different types or settings, but
            // only once within each. For example, pcode 10 with pscode 20 may be stored as (0, 10,
            // 20, 0) and (0, 10, 20, 3). A second (0, 10, 20, 0) is rejected, so changing a
            // quantity means updating the existing row.
            strSQL += " PRIMARY KEY(`bomtype`, `pcode`, `pscode`, `seq`),";
            strSQL += " INDEX `fk_bomlist__pcode` (`pcode`),";
            strSQL += " INDEX `fk_bomlist__pscode` (`pscode`),";
            strSQL += " INDEX `fk_bomlist__seq` (`seq`),";
            strSQL += " INDEX `fk_bomlist__ccode` (`ord_ccode`),";
            strSQL += " INDEX `fk_bomlist__mft_code` (`mft_code`),";
            // ord_ccode is nullable, and a NULL foreign-key value is not checked, so rows without
            // an outside processor need no customers entry. A customer or process category still
            // named here cannot be deleted, because of ON DELETE RESTRICT.
            strSQL += " CONSTRAINT `fk_bomlist__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_bomlist__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            // Deleting a product_m row removes every bomlist row where that product appears as
            // either pcode or pscode. A code change in product_m is copied into both columns.
            strSQL += " CONSTRAINT `fk_bomlist__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist__pscode` FOREIGN KEY(`pscode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            // A bomlist_seq setting cannot be deleted while any bomlist row uses its code.
            // Renumbering the setting cascades into bomlist.seq.
            strSQL += " CONSTRAINT `fk_bomlist__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_seq` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = 'BOM리스트'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 역BOM 다중 셋팅기본 테이블 생성
            // -----------------------------------------------------------------------------
            strSQL = "CREATE TABLE `bomlist_yeo_seq` (";
            strSQL += " `code` INT(11) NOT NULL COMMENT '코드',";
            strSQL += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '셋팅명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '역BOM 다중셋팅기본테이블'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // Code 0 is the default of bomlist_yeo.seq and bomlist_yeo_link.seq. This row
            // therefore has to exist before any such row is inserted without an explicit seq.
            strSQL = "INSERT INTO `bomlist_yeo_seq` (`code`, `name`, `remarks`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 2015-05-06
            // -----------------------------------------------------------------------------
            strSQL = "INSERT INTO `code_dict_category` (`code`, `name`) VALUES('29', '생산구분')";
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `code_dictionary` (`cate_code`, `code`, `name`) VALUES('29', '0', '일반')";
            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `code_dictionary` (`cate_code`, `code`, `name`) VALUES('29', '1', '외주')";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 역BOM 리스트 테이블 변경
            // -----------------------------------------------------------------------------
            strSQL = "";
            // bomlist_yeo repeats bomlist column for column, including the four-column key and the
            // cascade rules, but its seq refers to bomlist_yeo_seq. The two directions number
            // their settings independently, so seq 3 in bomlist and seq 3 in bomlist_yeo can name
            // different settings.
            strSQL += "CREATE TABLE `bomlist_yeo` (";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `pscode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            strSQL += " PRIMARY KEY(`bomtype`, `pcode`, `pscode`, `seq`),";
            strSQL += " INDEX `fk_bomlist_yeo__pcode` (`pcode`),";
            strSQL += " INDEX `fk_bomlist_yeo__pscode` (`pscode`),";
            strSQL += " INDEX `fk_bomlist_yeo__seq` (`seq`),";
            strSQL += " INDEX `fk_bomlist_yeo__ccode` (`ord_ccode`),";
            strSQL += " INDEX `fk_bomlist_yeo__mft_code` (`mft_code`),";
            strSQL += " CONSTRAINT `fk_bomlist_yeo__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo__pscode` FOREIGN KEY(`pscode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_yeo_seq` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = 'BOM리스트(역)'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산공정코드 디테일 생성
            // -----------------------------------------------------------------------------
            strSQL = "";
            // mft_process_d lists the processes inside each category. Its key is (mft_code, code)
            // and code defaults to 0, so numbering restarts per category: (1, 0), (1, 1) and (2,
            // 0) can all exist. No separate index on mft_code is declared, because it is the
            // leading primary-key column and InnoDB can use that key for the foreign key.
            strSQL += "CREATE TABLE `mft_process_d` (";
            strSQL += " `mft_code` INT(11) NOT NULL COMMENT '공정 카테고리 코드',";
            strSQL += " `code` INT(11) NOT NULL DEFAULT '0' COMMENT '코드',";
            strSQL += " `name` VARCHAR(100) NOT NULL COMMENT '공정명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '숨김여부',";
            strSQL += " `out_yn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '외주처리여부(0:일반, 1:외주)',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`mft_code`, `code`),";
            // With ON DELETE RESTRICT, a category that still has processes cannot be deleted.
            // Changing the category's code renumbers the mft_code of its processes.
            strSQL += " CONSTRAINT `fk_mft_process_d__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산공정코드'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 작업지시서 마스터 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makeord_m is the work-order header. Its generated midx becomes the first key column
            // of makeord_d, makeord_w and the makeordlist tables. dealdate and dlvdate are NOT
            // NULL without defaults, so every insert must supply both dates.
            strSQL += "CREATE TABLE `makeord_m` (";
            strSQL += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            strSQL += " `dealdate` DATE NOT NULL COMMENT '지시일자',";
            strSQL += " `dlvdate` DATE NOT NULL COMMENT '납기일자',";
            strSQL += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '업체코드',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `makemode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산구분(0:정생산, 1:역생산)',";
            strSQL += " `maketype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '외주생산구분(0:일반생산, 1:외주생산)',";
            // ord_code is a nullable plain integer with no foreign key, so the table does not
            // enforce that it matches any existing row.
            strSQL += " `ord_code` INT(11) NULL DEFAULT NULL COMMENT '주문번호',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`),";
            strSQL += " INDEX `idx_makeord_m__dealdate` (`dealdate`),";
            strSQL += " INDEX `idx_makeord_m__makemode` (`makemode`),";
            strSQL += " INDEX `fk_makeord_m__ccode` (`ccode`),";
            strSQL += " INDEX `fk_makeord_m__ocode` (`ocode`),";
            strSQL += " INDEX `idx_makeord_m__maketype` (`maketype`),";
            // ccode may be NULL, which skips the customers check. ocode defaults to 1, so whenever
            // it is omitted, offices must contain code 1.
            strSQL += " CONSTRAINT `fk_makeord_m__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_m__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 마스트'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산라인 생성
            // -----------------------------------------------------------------------------
            strSQL = " CREATE TABLE `makeline_m` (";
            strSQL += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '라인코드',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            strSQL += " `name` VARCHAR(100) NOT NULL COMMENT '라인명',";
            strSQL += " `sname` VARCHAR(100) NOT NULL COMMENT '라인명_약칭',";
            strSQL += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '자료종결',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '생산라인'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);
            // The default line is inserted with an explicit code 1 into an AUTO_INCREMENT column.
            // MySQL stores 1 and moves the counter past it, so the next generated line code is
            // normally 2. line_code in makeord_d and makelist_m defaults to 1, so inserts that
            // omit it need this row. This is the only statement in the method sent through
            // ExecuteNonQuerySilent instead of ExecuteNonQuery.
            GVar.Db.ExecuteNonQuerySilent("INSERT INTO makeline_m(code, name, sname, data_created, data_creator, data_updated, data_updater) VALUES (1, '(미지정)', '(미지정)', NOW(), 0, NOW(), 0)");

            // -----------------------------------------------------------------------------
            // 작업지시서 디테일 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makeord_d holds the lines of a work order, keyed by the header's midx plus a line
            // seq that defaults to 0. The caller must number lines, or the second line of an order
            // fails on the duplicate key. qty is the ordered amount and makeqty the produced
            // amount. bomtype and bomtype_seq have no foreign keys; they are plain values that
            // follow the meaning of bomlist's bomtype and seq.
            strSQL += "CREATE TABLE `makeord_d` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            strSQL += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '지시수량',";
            strSQL += " `makeqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산수량',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            strSQL += " `line_code` INT(11) NOT NULL DEFAULT '1' COMMENT '라인코드',";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `bomtype_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM순번',";
            strSQL += " `bundlenum` VARCHAR(20) NOT NULL DEFAULT '0' COMMENT '작업지시 묶음번호',";
            strSQL += " `maketype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '작지구분(0:일반, 1:외주)',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`),";
            strSQL += " INDEX `fk_makeord_d__pcode` (`pcode`),";
            strSQL += " INDEX `fk_makeord_d__scode` (`scode`),";
            strSQL += " INDEX `fk_makeord_d__mft_code` (`mft_code`),";
            strSQL += " INDEX `fk_makeord_d__line_code` (`line_code`),";
            strSQL += " INDEX `fk_makeord_d__ord_ccode` (`ord_ccode`),";
            strSQL += " INDEX `idx_makeord_d__bomtype` (`bomtype`),";
            // Deleting a makeord_m header removes its lines here. Each removed line cascades into
            // makeord_w and makeordlist_m, and from there into makeordlist_d and makeordlist_w. A
            // line's process, production line, outside processor, product and warehouse are
            // protected by RESTRICT. So a product that appears on any work order cannot be
            // deleted, even though its bomlist rows would cascade.
            strSQL += " CONSTRAINT `fk_makeord_d__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_d__line_code` FOREIGN KEY(`line_code`) REFERENCES `makeline_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_d__midx` FOREIGN KEY(`midx`) REFERENCES `makeord_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makeord_d__ord_ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_d__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_d__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 디테일'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 작업지시서 원재료 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makeord_w lists the materials of one work-order line, keyed (midx, seq, wseq). wseq
            // defaults to 0, so the caller must number a line's second material. qty is described
            // as the total material amount and unitqty as the per-unit amount. Both start at 0,
            // and nothing in the table ties one to the other.
            strSQL += "CREATE TABLE `makeord_w` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            strSQL += " `wseq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '원재료 부품코드',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            strSQL += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '재료총수량',";
            strSQL += " `unitqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '단위수량',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `wseq`),";
            strSQL += " INDEX `fk_makeord_w__pcode` (`pcode`),";
            strSQL += " INDEX `fk_makeord_w__scode` (`scode`),";
            strSQL += " INDEX `fk_makeord_w__ocode` (`ocode`),";
            // The composite foreign key matches makeord_d's two-column primary key. A material row
            // can therefore be inserted only under an existing work-order line, and it is deleted
            // with that line.
            strSQL += " CONSTRAINT `fk_makeord_w__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `makeord_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makeord_w__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_w__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makeord_w__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 원재료'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = INNODB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산의도면분류 생성
            // -----------------------------------------------------------------------------
            strSQL = "";
            // makemap_category codes are chosen by the inserter. The code-0 row seeded right after
            // creation is what makemap_m.makemap_cate_code falls back to.
            strSQL += "CREATE TABLE `makemap_category` (";
            strSQL += " `code` INT(11) NOT NULL COMMENT '코드',";
            strSQL += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`)";
            strSQL += " )";
            strSQL += " COMMENT = '생산설계도면분류'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "INSERT INTO `makemap_category` (`code`, `name`, `remarks`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산설계도면정보마스터 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makemap_m stores one drawing per row under a generated code, with pic held as a
            // VARCHAR(250) text value.
            strSQL += "CREATE TABLE `makemap_m` (";
            strSQL += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            strSQL += " `makemap_cate_code` INT(11) NOT NULL DEFAULT '0' COMMENT '도면분류코드',";
            strSQL += " `name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '도면명',";
            strSQL += " `pic` VARCHAR(250) NOT NULL DEFAULT '' COMMENT '도면이미지',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`code`),";
            strSQL += " INDEX `fk_makemap_m__makemap_cate_code` (`makemap_cate_code`),";
            // RESTRICT keeps a drawing category from being deleted while any drawing uses it.
            strSQL += " CONSTRAINT `fk_makemap_m__makemap_cate_code` FOREIGN KEY(`makemap_cate_code`) REFERENCES `makemap_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산설계도면정보마스터'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산품작업경로설정_마스터 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makejobpath_m is the header of a routing for one product under one process category
            // and direction (makemode 0 or 1). mft_code and pcode are both NOT NULL without
            // defaults, so an insert must name both. No key prevents two headers for the same
            // product and category.
            strSQL += "CREATE TABLE `makejobpath_m` (";
            strSQL += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            strSQL += " `makemode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산구분(0:정생산, 1:역생산)',";
            strSQL += " `mft_code` INT(11) NOT NULL COMMENT '공정 카테고리 코드',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`),";
            strSQL += " INDEX `idx_makejobpath_m__makemode` (`makemode`),";
            strSQL += " INDEX `fk_makejobpath_m__mft_code` (`mft_code`),";
            strSQL += " INDEX `fk_makejobpath_m__pcode` (`pcode`),";
            strSQL += " CONSTRAINT `fk_makejobpath_m__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makejobpath_m__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산품작업경로설정_마스터'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산품작업경로설정_디테일 생성
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makejobpath_d keys steps by (midx, seq, pcode), so one step number can list several
            // parts. For midx 5, rows (5, 1, 10) and (5, 1, 11) both fit, but (5, 1, 10) cannot
            // repeat. Deleting the header removes its steps.
            strSQL += "CREATE TABLE `makejobpath_d` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '공정순번',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `pcode`),";
            strSQL += " INDEX `fk_makejobpath_d__pcode` (`pcode`),";
            strSQL += " CONSTRAINT `fk_makejobpath_d__midx` FOREIGN KEY(`midx`) REFERENCES `makejobpath_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makejobpath_d__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산품작업경로설정_디테일'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산의뢰/계획 마스터
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makerequest_m keeps production requests and production plans in one table, told
            // apart by input_mode 0 or 1. Request and plan each have their own nullable date, text
            // number and integer sequence, so one row can carry a request number, a plan number,
            // or both.
            strSQL += "CREATE TABLE `makerequest_m` (";
            strSQL += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            strSQL += " `input_mode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '의뢰생산구분(0:생산의뢰, 1:생산계획)',";
            strSQL += " `makemode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산구분(0:정생산, 1:역생산)',";
            strSQL += " `reqdate` DATE NULL DEFAULT NULL COMMENT '의뢰일자',";
            strSQL += " `reqnum` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '의뢰번호:총12 ~ 자=일자(6)-순번(4)-유저코드',";
            strSQL += " `reqseq` INT(11) NOT NULL DEFAULT '0' COMMENT '의뢰번호순번',";
            strSQL += " `makedate` DATE NULL DEFAULT NULL COMMENT '생산계왹일자',";
            strSQL += " `makenum` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '생산번호:총12 ~ 자=일자(6)-순번(4)-유저코드',";
            strSQL += " `makeseq` INT(11) NOT NULL DEFAULT '0' COMMENT '생산계획순번',";
            strSQL += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '업체코드',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            // charge_code, confirm_code and make_charge_code default to 0 yet reference employees.
            // A row that leaves any of them at 0 is accepted only if employees has a code-0 row.
            // ccode avoids this by being nullable.
            strSQL += " `charge_code` INT(11) NOT NULL DEFAULT '0' COMMENT '의뢰자',";
            strSQL += " `confirm_yn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '확정여부',";
            strSQL += " `confirm_date` DATETIME NULL DEFAULT NULL COMMENT '확정일시',";
            strSQL += " `confirm_code` INT(11) NOT NULL DEFAULT '0' COMMENT '확정자',";
            strSQL += " `makefrim_yn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산계획마감여부',";
            strSQL += " `make_charge_code` INT(11) NOT NULL DEFAULT '0' COMMENT '생산계획마감자',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '특이사항',";
            // input_type points to category 7 of the code dictionary in its column comment, but
            // the column has no foreign key, so any TINYINT value is accepted. The same holds for
            // makerequest_d.input_type.
            strSQL += " `input_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입력 구분[CAT:7]{0:미정, 1:기본화면, 10:POS, 20:PDA...}',";
            strSQL += " `ord_code` INT(11) NULL DEFAULT NULL COMMENT '주문번호',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // Apart from the primary key, the table indexes both numbering schemes, both dates,
            // both flag columns and every foreign-key column. Each insert or update maintains all
            // of these indexes.
            strSQL += " PRIMARY KEY(`midx`),";
            strSQL += " INDEX `idx_makerequest_m__input_mode` (`input_mode`),";
            strSQL += " INDEX `idx_makerequest_m__makemode` (`makemode`),";
            strSQL += " INDEX `idx_makerequest_m__reqdate` (`reqdate`),";
            strSQL += " INDEX `idx_makerequest_m__reqnum` (`reqnum`),";
            strSQL += " INDEX `idx_makerequest_m__confirm_yn` (`confirm_yn`),";
            strSQL += " INDEX `idx_makerequest_m__makedate` (`makedate`),";
            strSQL += " INDEX `idx_makerequest_m__makenum` (`makenum`),";
            strSQL += " INDEX `idx_makerequest_m__makefrim_yn` (`makefrim_yn`),";
            strSQL += " INDEX `fk_makerequest_m__ccode` (`ccode`),";
            strSQL += " INDEX `fk_makerequest_m__ocode` (`ocode`),";
            strSQL += " INDEX `fk_makerequest_m__charge_code` (`charge_code`),";
            strSQL += " INDEX `fk_makerequest_m__confirm_code` (`confirm_code`),";
            strSQL += " INDEX `fk_makerequest_m__make_charge_code` (`make_charge_code`),";
            strSQL += " CONSTRAINT `fk_makerequest_m__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makerequest_m__charge_code` FOREIGN KEY(`charge_code`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makerequest_m__confirm_code` FOREIGN KEY(`confirm_code`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makerequest_m__make_charge_code` FOREIGN KEY(`make_charge_code`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makerequest_m__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산의뢰/계획 마스터'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산의뢰/계획 디테일
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makerequest_d holds the items of a request or plan. pname and pnorm store text
            // alongside pcode. A code change in product_m cascades into pcode only, so these
            // copies keep whatever text was written at insert time.
            strSQL += "CREATE TABLE `makerequest_d` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            // progress_type records the item's stage and is indexed for filtering. No constraint
            // limits it to the values listed in its comment.
            strSQL += " `progress_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '진행상태(0 : 의뢰, 1 : 생산계획, 2 생산완료 등등..)',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `pname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품명',";
            strSQL += " `pnorm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '부품규격',";
            // qty and ordqty are separate amounts, the requested quantity and the quantity put on
            // work orders; both stay 0 until written.
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '주문수량',";
            strSQL += " `ordqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '지시수량',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `input_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입력 구분[CAT:7]{0:미정, 1:기본화면, 10:POS, 20:PDA...}',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`),";
            strSQL += " INDEX `fk_makerequest_d__pcode` (`pcode`),";
            strSQL += " INDEX `idx_makerequest_d__progress_type` (`progress_type`),";
            // Deleting a request header removes its items, which cascades again into
            // makerequest_sd. A product named by any item cannot be deleted.
            strSQL += " CONSTRAINT `fk_makerequest_d__midx` FOREIGN KEY(`midx`) REFERENCES `makerequest_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makerequest_d__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '생산의뢰/계획 디테일'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 2015-05-13
            // -----------------------------------------------------------------------------
            strSQL = "";
            // makerequest_sd records how each request item was processed, numbered by subseq under
            // (midx, seq). makeord_midx and makeord_seq default to 0 and have no foreign key. They
            // are not checked against makeord_d and stay unchanged if the work order is deleted.
            strSQL += "CREATE TABLE `makerequest_sd` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            strSQL += " `subseq` INT(11) NOT NULL COMMENT '처리순번',";
            strSQL += " `makeord_date` DATE NOT NULL COMMENT '처리일자',";
            strSQL += " `makeord_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '처리구분[0:조립처리, 1:가공처리]',";
            strSQL += " `makeord_midx` INT(11) NOT NULL DEFAULT '0' COMMENT '작업지시서의 마스터번호',";
            strSQL += " `makeord_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '작업지시서의 디테일순번',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `subseq`),";
            strSQL += " INDEX `idx_makerequest_sd__makeord_date` (`makeord_date`),";
            strSQL += " CONSTRAINT `fk_makerequest_sd__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `makerequest_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '생산계획작업지시처리'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = INNODB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 생산 마스터
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makelist_m holds one production entry per row for a single pcode. The quantity is
            // split into boxes, bowls and pieces alongside the total qty, together with processing
            // cost, defect and recycle amounts and a unit cost. Nothing in the table relates qty
            // to the three split quantities, or pccost to pcucost; those values are only as
            // consistent as the code that writes them.
            strSQL += "CREATE TABLE `makelist_m` (";
            strSQL += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            strSQL += " `dealdate` DATE NOT NULL COMMENT '생산일자',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            strSQL += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            strSQL += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '매입처 코드',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `line_code` INT(11) NOT NULL DEFAULT '1' COMMENT '생산라인코드',";
            strSQL += " `qty_box` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산박스수',";
            strSQL += " `qty_bowl` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산볼수량',";
            strSQL += " `qty_ea` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산낱개수',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산수량',";
            strSQL += " `pcucost` DOUBLE NOT NULL DEFAULT '0' COMMENT '가공단가',";
            strSQL += " `pccost` DOUBLE NOT NULL DEFAULT '0' COMMENT '가공금액',";
            strSQL += " `badqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량수량',";
            strSQL += " `recyleqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량재활용',";
            strSQL += " `price` DOUBLE NOT NULL DEFAULT '0' COMMENT '단위원가',";
            strSQL += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            strSQL += " `maketype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '0:일반, 1:외주',";
            strSQL += " `makeno` INT(11) NOT NULL DEFAULT '0',";
            // makeord_midx and makeord_seq are NOT NULL without defaults, so every insert must
            // name a work-order line. Neither has a foreign key to makeord_d; only indexes support
            // lookups by them. buy_midx and buy_seq follow the same pattern, with default 0.
            strSQL += " `makeord_midx` INT(11) NOT NULL COMMENT '작업지시서마스터번호',";
            strSQL += " `makeord_seq` INT(11) NOT NULL COMMENT '작업지시서디테일번호',";
            strSQL += " `makemode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산구분(0:정생산, 1:역생산)',";
            strSQL += " `buy_midx` INT(11) NOT NULL DEFAULT '0' COMMENT '매입전표 마스터번호',";
            strSQL += " `buy_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '정비전표의 디테일순번',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            // The four price_back columns keep separate cost figures for first-in-first-out and
            // moving-average costing, each with and without VAT. All start at 0.
            strSQL += " `price_backf` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_선입선출',";
            strSQL += " `price_backf_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_선입선출',";
            strSQL += " `price_backa` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_이동평균',";
            strSQL += " `price_backa_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_이동편균',";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `bomtype_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`),";
            strSQL += " INDEX `idx_makelist_m__dealdate` (`dealdate`),";
            strSQL += " INDEX `idx_makelist_m__makemode` (`makemode`),";
            strSQL += " INDEX `idx_makelist_m__makeord_midx` (`makeord_midx`),";
            strSQL += " INDEX `idx_makelist_m__makeord_seq` (`makeord_seq`),";
            strSQL += " INDEX `fk_makelist_m__ocode` (`ocode`),";
            strSQL += " INDEX `fk_makelist_m__scode` (`scode`),";
            strSQL += " INDEX `fk_makelist_m__ccode` (`ccode`),";
            strSQL += " INDEX `fk_makelist_m__pcode` (`pcode`),";
            strSQL += " INDEX `fk_makelist_m__line_code` (`line_code`),";
            strSQL += " INDEX `idx_makelist_m__buy_midx` (`buy_midx`),";
            strSQL += " INDEX `idx_makelist_m__buy_seq` (`buy_seq`),";
            strSQL += " INDEX `fk_makelist_m__ord_ccode` (`ord_ccode`),";
            // Deleting an office, warehouse, production line or product deletes the production
            // entries pointing at it, because those four constraints cascade. Customers referenced
            // through ccode or ord_ccode use RESTRICT instead. Each removed entry cascades in turn
            // into makelist_d.
            strSQL += " CONSTRAINT `fk_makelist_m__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makelist_m__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_m__ord_ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            strSQL += " CONSTRAINT `fk_makelist_m__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_m__line_code` FOREIGN KEY(`line_code`) REFERENCES `makeline_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_m__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '생산 마스트'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = INNODB";

            GVar.Db.ExecuteNonQuery(strSQL);


            // -----------------------------------------------------------------------------
            // 생산 디테일
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makelist_d lists what one production entry consumed. unitqty is the per-unit amount
            // and qty the consumed total. Each line has its own warehouse and office and the same
            // four cost variants as the header. Lines are keyed (midx, seq), with seq defaulting
            // to 0.
            strSQL += "CREATE TABLE `makelist_d` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            strSQL += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            strSQL += " `unitqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '단위소요수량',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '소요수량',";
            strSQL += " `price` DOUBLE NOT NULL DEFAULT '0' COMMENT '소요단가',";
            strSQL += " `price_backf` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_선입선출',";
            strSQL += " `price_backf_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_선입선출',";
            strSQL += " `price_backa` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_이동평균',";
            strSQL += " `price_backa_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_이동편균',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " `badqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량수량',";
            strSQL += " `recyleqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량재활용',";
            strSQL += " PRIMARY KEY(`midx`, `seq`),";
            strSQL += " INDEX `fk_makelist_d__midx` (`midx`),";
            strSQL += " INDEX `fk_makelist_d__pcode` (`pcode`),";
            strSQL += " INDEX `fk_makelist_d__ocode` (`ocode`),";
            strSQL += " INDEX `fk_makelist_d__scode` (`scode`),";
            // A line is deleted with its production header, and also when any office, product or
            // warehouse it names is deleted.
            strSQL += " CONSTRAINT `fk_makelist_d__midx` FOREIGN KEY(`midx`) REFERENCES `makelist_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_d__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_d__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makelist_d__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '생산 디테일'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 작업지시서 가공생산실적 마스터
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makeordlist_m records results per process step of a work-order line, keyed (midx,
            // seq, wseq). trun starts at 1 and is indexed. wname stores the step name as text.
            // qty, badqty and recyleqty default to 0.
            strSQL += "CREATE TABLE `makeordlist_m` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            strSQL += " `wseq` INT(11) NOT NULL DEFAULT '0' COMMENT '공정순번',";
            strSQL += " `trun` INT(11) NOT NULL DEFAULT '1' COMMENT '공정생산순번',";
            strSQL += " `wname` VARCHAR(100) NOT NULL COMMENT '공정명',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '지시수량',";
            strSQL += " `badqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량수량',";
            strSQL += " `recyleqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량재활용',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `wseq`),";
            strSQL += " INDEX `idx_makeordlist_m__trun` (`trun`),";
            // The foreign key uses makeord_d's full key, so step results exist only for an
            // existing work-order line and are removed with it.
            strSQL += " CONSTRAINT `fk_makeordlist_m__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `makeord_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 가공생산실적 마스터'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 작업지시서 가공생산실적 디테일
            // -----------------------------------------------------------------------------
            strSQL = "";

            // makeordlist_d has no wseq column. Its foreign key names only (midx, seq), the two
            // leading columns of makeordlist_m's three-column key; InnoDB accepts this because
            // those columns start an index. A row is therefore tied to a work-order line that has
            // at least one step result, not to one particular step. Its pcode has no foreign key
            // to product_m.
            strSQL += "CREATE TABLE `makeordlist_d` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `pcode`),";
            strSQL += " CONSTRAINT `fk_makeordlist_d__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `makeordlist_m` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 가공생산실적 디테일'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 창고 테이블 변경 (창고구분값 추가)
            // -----------------------------------------------------------------------------
            strSQL = "ALTER TABLE `storehouses` ADD COLUMN `gubun` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '제조관련 - 구분(0:일반, 1:외주)'";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 거래처 테이블 변경
            // -----------------------------------------------------------------------------
            strSQL = "ALTER TABLE `customers` ADD COLUMN `maketype` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '제조관련 - 외주처구분(0:일반, 1:외주처)'";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 제품 디테일 테이블 변경
            // -----------------------------------------------------------------------------
            strSQL = "ALTER TABLE `product_d` ADD COLUMN `makeprice` DOUBLE NOT NULL DEFAULT '0' COMMENT '제조관련 - 가공단가'";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 재고이동 테이블 변경
            // -----------------------------------------------------------------------------
            strSQL = "ALTER TABLE `stock_move` ADD COLUMN `movetype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '재고이동구분(0:일반창고이동, 1:생산불출)'";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // BOMLIST_SEQ 데이터 추가
            // -----------------------------------------------------------------------------
            strSQL = "INSERT INTO `bomlist_seq` (`code`, `name`, `remarks`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // BOMLIST 추가정보 테이블 추가
            // -----------------------------------------------------------------------------
            strSQL = "";
            // bomlist_link keeps one row per (bomtype, pcode, seq), holding the outside processor
            // and process category for a whole BOM setting of a part. bomlist holds those same two
            // columns per component row.
            strSQL += "CREATE TABLE `bomlist_link` (";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`bomtype`, `pcode`, `seq`),";
            strSQL += " INDEX `fk_bomlist_link__pcode` (`pcode`),";
            strSQL += " INDEX `fk_bomlist_link__seq` (`seq`),";
            strSQL += " INDEX `fk_bomlist_link__ccode` (`ord_ccode`),";
            strSQL += " INDEX `fk_bomlist_link__mft_code` (`mft_code`),";
            // Unlike bomlist, every constraint here cascades on delete. Deleting a customer
            // removes the link rows that name it, but the same delete is blocked by RESTRICT if
            // bomlist still names that customer. Likewise, a bomlist_seq row stays protected by
            // bomlist even though these link rows would follow it.
            strSQL += " CONSTRAINT `fk_bomlist_link__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_link__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_link__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_link__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_seq` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = 'BOM리스트 추가정보'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);


            // -----------------------------------------------------------------------------
            // BOMLIST(역BOM) 추가정보 테이블 추가
            // -----------------------------------------------------------------------------
            strSQL = "CREATE TABLE `bomlist_yeo_link` (";
            strSQL += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`bomtype`, `pcode`, `seq`),";
            strSQL += " INDEX `fk_bomlist_yeo_link__pcode` (`pcode`),";
            strSQL += " INDEX `fk_bomlist_yeo_link__seq` (`seq`),";
            strSQL += " INDEX `fk_bomlist_yeo_link__ccode` (`ord_ccode`),";
            strSQL += " INDEX `fk_bomlist_yeo_link__mft_code` (`mft_code`),";
            strSQL += " CONSTRAINT `fk_bomlist_yeo_link__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo_link__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo_link__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_bomlist_yeo_link__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_yeo_seq` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            strSQL += " )";
            strSQL += " COMMENT = '역BOM리스트 추가정보'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);

            // -----------------------------------------------------------------------------
            // 작업지시서 가공생산실적 외주처리 테이블 추가
            // -----------------------------------------------------------------------------
            strSQL = "CREATE TABLE `makeordlist_w` (";
            strSQL += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            strSQL += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            strSQL += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            strSQL += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            strSQL += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            strSQL += " `makeyn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '외주처리여부(0:처리안함, 1:처리함)',";
            strSQL += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            strSQL += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            strSQL += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            strSQL += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            strSQL += " PRIMARY KEY(`midx`, `seq`, `pcode`),";
            strSQL += " INDEX `fk_makeordlist_w__ord_ccode` (`ord_ccode`),";
            strSQL += " CONSTRAINT `fk_makeordlist_w__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `makeordlist_m` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            strSQL += " CONSTRAINT `fk_makeordlist_w__ord_ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            strSQL += " )";
            strSQL += " COMMENT = '작업지시서 가공생산실적 외주처리'";
            strSQL += " CHARSET = utf8";
            strSQL += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuery(strSQL);
            
            // -----------------------------------------------------------------------------
            // 권한 추가 [1:조회, 2:입력, 4:수정, 8:삭제, 1024:PDA, 2048:Android]
            // -----------------------------------------------------------------------------
            strSQL = "";
            // Category 91 groups every permission item registered below, and each item passes 91
            // as its auth_cate_code.
            strSQL += "INSERT INTO `authority_category` (`code`, `name`, `data_created`)";
            strSQL += " VALUES";
            strSQL += " (91, '생산관리', NOW())";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 정BOM관리
            strSQL = "";
            // Each item row states which rights the screen supports. The first four flags enable
            // view, input, edit and delete, and the last two leave PDA and Android off. This form
            // uses plain VALUES with no existence check.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'BomListManageUC_JEONG', 'BOM 정보관리 (정방향)')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            // INSERT ... SELECT DISTINCT grants the new item, with all four rights allowed, to
            // every group that already has at least one authority_set row. If authority_set holds
            // rows for groups 1, 1, 2 and 5, DISTINCT yields 1, 2 and 5, and three rows are added.
            // An empty authority_set adds none. MySQL allows reading from and inserting into the
            // same table here by buffering the selected rows first.
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'BomListManageUC_JEONG', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 역BOM관리
            strSQL = "";
            // The reverse-direction BOM screen is a separate item, so group rights for it can
            // differ from those for BomListManageUC_JEONG.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'BomListManageUC_YEO', 'BOM 정보관리 (역방향)')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'BomListManageUC_YEO', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산공정코드관리
            strSQL = "";
            // Each following screen repeats the same two statements: register the item in category
            // 91 with all four rights enabled, then copy a full grant to every existing group. The
            // code string in the grant must match the item's code exactly, since nothing else in
            // this method links the two.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProcessInfoManageUC', '생산공정 정보관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProcessInfoManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산라인관리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeLineInfoManageUC', '생산 라인 관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeLineInfoManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 도면관리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeMapManageUC', '생산설계도면 정보관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeMapManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산경로설정
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProdPathManageUC', '생산품작업경로설정')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProdPathManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산의뢰관리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeRequestManageUC', '생산의뢰등록관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeRequestManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산의뢰확정관리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeConfirmManageUC', '생산의뢰확정관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeConfirmManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산계획등록관리
            strSQL = "";
            // Plan registration gets its own item, apart from request registration and request
            // confirmation, so each stage can be granted separately per group.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakePlanManageUC', '생산계획등록관리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakePlanManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 작업지시 등록(정생산)
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeOrdManageUC_JEONG_NORMAL', '작업지시 등록')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeOrdManageUC_JEONG_NORMAL', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 지시대발주 처리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProdBuyPlanManageUC', '지시대발주처리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProdBuyPlanManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 지시대생산처리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeSlip2ManageUC', '지시대생산처리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeSlip2ManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산불출관리(원재료)
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            // Material dispensing is registered separately from the order-linked dispensing item
            // that follows. Both start with the full grant for every existing group.
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProdDispenseManageUC', '생산불출관리(원재료)')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProdDispenseManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 지시대불출처리
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProdDispense2ManageUC', '지시대불출처리')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProdDispense2ManageUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 작업지시 실적등록
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeOrdResultManageUC_JEONG', '작업지시 실적등록')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeOrdResultManageUC_JEONG', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산등록
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeSlipManageUC_NORMAL', '생산등록')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeSlipManageUC_NORMAL', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 작업지시 등록(역생산)
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeOrdResultNewManageUC_YEO_NORMAL', '작업지시 등록(역생산)')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeOrdResultNewManageUC_YEO_NORMAL', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산등록(역생산)
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeYeoSlipManageUC_NORMAL', '생산등록(역생산)')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeYeoSlipManageUC_NORMAL', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 생산공정별 진행현황
            strSQL = "";
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " VALUES";
            // This report item enables all four rights and gets the full grant, unlike the three
            // report items after it.
            strSQL += " (1, 1, 1, 1, 0, 0, NOW(), 91, 'MakeProcessReportUC', '생산공정별 진행현황')";

            GVar.Db.ExecuteNonQuery(strSQL);

            strSQL = "";
            strSQL += "INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)";
            strSQL += " SELECT DISTINCT auth_group_code, 'MakeProcessReportUC', 1, 1, 1, 1, NOW() FROM authority_set";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 제품별 생산원가

            strSQL = "";
            // The last three items use INSERT ... SELECT FROM dual WHERE NOT EXISTS. On the first
            // run the subquery finds nothing and one row is inserted; on later runs it finds that
            // row and zero rows are inserted. They enable view only (1, 0, 0, 0), and no
            // authority_set grant follows them, so this method gives no group access to them.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " SELECT ";
            strSQL += " 1, 0, 0, 0, 0, 0, NOW(), 91, 'MakeProductPriceReportUC', '제품별 생산원가' FROM dual ";
            strSQL += " WHERE NOT EXISTS ( SELECT * FROM authority_item WHERE code = 'MakeProductPriceReportUC') ";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 월별 생산 보고서

            strSQL = "";
            // The code in the NOT EXISTS check must equal the inserted code. If the two strings
            // differed, the guard would never find the row and each run would add another copy.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " SELECT ";
            strSQL += " 1, 0, 0, 0, 0, 0, NOW(), 91, 'MakeMonthProductReportUC', '월별 생산 보고서' FROM dual ";
            strSQL += " WHERE NOT EXISTS ( SELECT * FROM authority_item WHERE code = 'MakeMonthProductReportUC') ";

            GVar.Db.ExecuteNonQuery(strSQL);
            // ----------------------------------------- 원재료 사용현황 조회
            strSQL = "";
            // The material-usage report uses the same guarded, view-only form and likewise
            // receives no grant here.
            strSQL += "INSERT INTO `authority_item` (`view_auth_able`, `input_auth_able`, `edit_auth_able`, `del_auth_able`, `use_pda`, `use_android`, `data_created`, `auth_cate_code`, `code`, `name`)";
            strSQL += " SELECT ";
            strSQL += " 1, 0, 0, 0, 0, 0, NOW(), 91, 'MakeMaterialUsageReportUC', '원재료 사용현황 조회' FROM dual ";
            strSQL += " WHERE NOT EXISTS ( SELECT * FROM authority_item WHERE code = 'MakeMaterialUsageReportUC') ";

            GVar.Db.ExecuteNonQuery(strSQL);

            // The method reaches this line unless a GVar.Db call throws. No earlier result
            // influences the value, so true only means every statement was issued.
            return true;
        }
        #endregion
    }
}
