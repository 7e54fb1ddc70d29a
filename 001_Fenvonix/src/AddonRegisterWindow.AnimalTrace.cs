/*
 * Adds the livestock-traceability schema to a MySQL-dialect database by building DDL and INSERT
 * text in one reused string and passing each finished statement to GVar.Db.ExecuteNonQuerySilent.
 * It creates purchase and sale trace tables, extends customers, product_m and offices with trace
 * columns, and loads a part-category tree and an option lookup table. It then adds egg and
 * chicken/duck trade report tables, and finishes with a per-lot stock table plus the rows and
 * columns that link moves, sale lines and purchase lines to it. Order matters: each table named in
 * a REFERENCES clause must exist first.
 */
using System.Collections.Concurrent;
using System.Windows;
using ZalneVia;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Fenvonix
{
    public partial class AddonRegisterWindow: Window
    {       
        #region 축산물 
        /// <summary>
        /// Runs every schema step once in a fixed order. No transaction is opened here, and MySQL
        /// commits each CREATE or ALTER on its own, so steps that ran before a rejected statement
        /// stay applied. No statement outcome feeds into the bool result.
        /// </summary>
        private bool DbUpdate_AnimalTrace()
        {
            // Shared buffer for every statement. Each block resets it to empty before appending,
            // because the blocks build with += and would otherwise carry the previous statement's
            // text in front of the new one.
            string query = "";
            #region 축산물이력 마스터
            #region 매입 분할
            query = "";
            // Purchase master for cattle and pig traceability: one row per purchase, holding the
            // product, storehouse, office and customer codes plus the supplier's details. Its midx
            // is the parent key for animal_trace_buy_d, so this table has to exist before that one
            // is created.
            query += "CREATE TABLE `animal_trace_buy_m` ( ";
            query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT, ";
            // pcode is NOT NULL with no default, so every insert must give a code that exists in
            // product_m.code, as enforced by fk_animal_trace_m__pcode below.
            query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드', ";
            // scode, ocode and ccode default to 1. Because each has a foreign key, a row that
            // omits them only inserts if storehouses, offices and customers each hold a row with
            // code 1.
            query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드', ";
            query += "	`ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드', ";
            // refno is free text up to 50 characters with no default, so inserts must always set
            // it.
            query += "	`refno` VARCHAR(50) NOT NULL COMMENT '사업장관리번호' COLLATE 'utf8_general_ci', ";
            // The column comment lists N, T and P, the same letters the part_type option group
            // stores in value1 (animal_trace_option midx 2–4). The default here is '0', while
            // product_m.part_type defaults to 'N'.
            query += "	`part_type` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '지육/정육 구분(N:미정, T:지육, P:정육)' COLLATE 'utf8_general_ci', ";
            // ymd is text of up to eight characters, not a DATE, so any sorting or range filter on
            // it compares strings; that follows date order only while every value uses the same
            // fixed-width digit layout.
            query += "	`ymd` VARCHAR(8) NOT NULL COMMENT '매입일자' COLLATE 'utf8_general_ci', ";
            // return_yn takes one character. The return_yn option group (midx 90–92) maps 반품출고 to
            // Y and 일반매입 to N, and N is also this column's default.
            query += "	`return_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '반품여부' COLLATE 'utf8_general_ci', ";
            // corp_no allows 10 characters and defaults to empty. corp_nm, corp_owner_nm, corp_tel
            // and corp_Addr have no default and must be supplied on every insert.
            query += "	`corp_no` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '반출처사업자등록번호' COLLATE 'utf8_general_ci', ";
            query += "	`corp_nm` VARCHAR(200) NOT NULL COMMENT '반출처상호' COLLATE 'utf8_general_ci', ";
            query += "	`corp_owner_nm` VARCHAR(50) NOT NULL COMMENT '반출처대표명' COLLATE 'utf8_general_ci', ";
            query += "	`corp_tel` VARCHAR(50) NOT NULL COMMENT '반출처연락처' COLLATE 'utf8_general_ci', ";
            query += "	`corp_Addr` VARCHAR(200) NOT NULL COMMENT '반출처 주소' COLLATE 'utf8_general_ci', ";
            // place_nm and type_nm hold option codes from animal_trace_option: place_nm rows give
            // six-digit value1 strings such as 503010 or 077001, and type_nm rows give 511010 or
            // 511020. The default '0' equals the value1 of each group's 선택안함 entry.
            query += "	`place_nm` VARCHAR(20) NOT NULL DEFAULT '0' COMMENT '반출처유형' COLLATE 'utf8_general_ci', ";
            query += "	`type_nm` VARCHAR(20) NOT NULL DEFAULT '0' COMMENT '매입구분' COLLATE 'utf8_general_ci', ";
            // totWeight is a DOUBLE, so fractional weights are kept, but sums over many rows can
            // show binary rounding.
            query += "	`totWeight` DOUBLE NOT NULL DEFAULT '0' COMMENT '총중량', ";
            // animal_type follows this column's own comment (0 cattle, 1 pig, 2 imported cattle, 3
            // imported pig). customers, product_m, offices and animal_trace_sale_m each declare a
            // different code list for their animal_type column, so values cannot be copied between
            // tables unchanged.
            query += "	`animal_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '소 돼지 구분 (0: 소 , 1 : 돼지 , 2 : 수입 소 , 3 : 수입돼지 )', ";
            // Besides the primary key, each foreign-key column gets its own BTREE index. InnoDB
            // needs an index on a referencing column and uses these named ones instead of creating
            // its own.
            query += "	PRIMARY KEY (`midx`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__pcode` (`pcode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__ocode` (`ocode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__scode` (`scode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__ccode` (`ccode`) USING BTREE, ";
            // Each foreign key carries code changes from the referenced table into this one (ON
            // UPDATE CASCADE). It also refuses to delete a customer, office, product or storehouse
            // that any purchase master still references.
            query += "	CONSTRAINT `fk_animal_trace_m__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `fk_animal_trace_m__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `fk_animal_trace_m__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `fk_animal_trace_m__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            // AUTO_INCREMENT=1 starts midx at 1. The explicit midx 1 inserted next moves the
            // counter on, so the first generated midx is 2.
            query += "COMMENT='축산물이력 매입정보' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            query += "AUTO_INCREMENT=1 ";
            query += ";";
            // The table is created without IF NOT EXISTS, so on a database that already has it
            // MySQL rejects the statement. This method reads no result either way and goes on to
            // the next step.
            GVar.Db.ExecuteNonQuerySilent(query);
            // 기초 데이터 삽입
            query = "";
            // Inserts master row midx 1 with every code set to 1. The four foreign keys let it
            // succeed only when code 1 exists in product_m, storehouses, offices and customers.
            // The detail seed row below hangs off this midx.
            query = "INSERT into animal_trace_buy_m (midx, pcode, scode, ocode, ccode) VALUES (1,1,1,1,1)";
            GVar.Db.ExecuteNonQuerySilent(query);

            query = "";
            // Part-level detail for a purchase master: one row per trace or lot number and cut,
            // keyed by (midx, seq). Besides the common trace fields it carries report status, the
            // source slip line, and extra columns used for imported meat.
            query += " CREATE TABLE `animal_trace_buy_d` ( ";
            query += "	`midx` INT(11) NOT NULL, ";
            // seq numbers the detail rows within one master. The composite primary key only
            // forbids a repeated (midx, seq) pair, so picking the next seq is left to whoever
            // inserts.
            query += "	`seq` INT(11) NOT NULL COMMENT '축산이력 처리순번', ";
            query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드', ";
            // lot_type holds single-letter values from the lot_type option groups: C for a cattle
            // trace number, P for a pig trace number, L for a lot.
            query += "	`lot_type` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '이력/묶음구분명' COLLATE 'utf8_general_ci', ";
            // lot_no allows 15 characters and animal_no 12. Neither has a default, so both must be
            // given.
            query += "	`lot_no` VARCHAR(15) NOT NULL COMMENT '묶음번호' COLLATE 'utf8_general_ci', ";
            query += "	`animal_no` VARCHAR(12) NOT NULL COMMENT '이력번호' COLLATE 'utf8_general_ci', ";
            // but_chery_no is up to four characters and defaults to '0'.
            query += "	`but_chery_no` VARCHAR(4) NOT NULL DEFAULT '0' COMMENT '도체번호' COLLATE 'utf8_general_ci', ";
            // part_cd fits six characters. Every animal_category.code2 loaded below is six
            // characters or fewer (for example 430121, 4301A0 or BF001), so those codes fit here
            // without truncation.
            query += "	`part_cd` VARCHAR(6) NOT NULL COMMENT '부위코드' COLLATE 'utf8_general_ci', ";
            query += "	`part_nm` VARCHAR(50) NOT NULL COMMENT '부위명' COLLATE 'utf8_general_ci', ";
            // weight is a DOUBLE defaulting to 0, so a row inserted without a weight reads as zero
            // rather than NULL.
            query += "	`weight` DOUBLE NOT NULL DEFAULT '0' COMMENT '중량', ";
            // grade_cd is one character. Each value1 in the grade_cd option group (1, 2, 3, 4, 5,
            // E) is a single character, so those codes fit.
            query += "	`grade_cd` VARCHAR(1) NOT NULL COMMENT '등급' COLLATE 'utf8_general_ci', ";
            // data_created is DATETIME NOT NULL without a default, so the insert must set it.
            // data_creator defaults to 0.
            query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            query += "	`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            // del marks a row as deleted (1) rather than removing it, per the column comment.
            // Queries that want live rows have to filter on del = 0.
            query += "	`del` INT(11) NOT NULL DEFAULT '0' COMMENT '삭제한 자료 ( 0 : 삭제 안함, 1: 삭제함)', ";
            // send_yn tracks whether the row has been reported: N by default on insert, Y once
            // reported, per the column comment.
            query += "	`send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci', ";
            // data_sended is a TIMESTAMP with ON UPDATE CURRENT_TIMESTAMP. MySQL overwrites it
            // with the current time whenever any column of the row changes, not only when send_yn
            // is set. It also starts at the insert time.
            query += "	`data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시', ";
            query += "	`data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자', ";
            // slip_type names the kind of slip that produced the row (0 ad hoc, 1 opening stock, 2
            // purchase, 3 adjustment receipt, 4 production receipt, per the comment). Together
            // with slip_midx and slip_seq it identifies the source slip line.
            query += "	`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입 3: 재고조정입고, 4:생산입고', ";
            // slip_midx is required and has no default. slip_seq is unsigned and defaults to 0.
            query += "	`slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호', ";
            query += "	`slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번', ";
            // The columns from delng_chitno to delng_boxqy apply to imported meat, per their
            // comments. Each has a default (empty string, 1 or 0), so domestic inserts can omit
            // them. The comment on sn requires it to stay 1.
            query += "	`delng_chitno` VARCHAR(6) NOT NULL DEFAULT '' COMMENT '거래전표번호(수입축산물)' COLLATE 'utf8_general_ci', ";
            query += "	`bcnc_manageno` VARCHAR(11) NOT NULL DEFAULT '' COMMENT '거래처관리번호(사업자등록번호 or 인허가번호, 수입축산물)' COLLATE 'utf8_general_ci', ";
            query += "	`rtngudse` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '반품구분(1: 일반 , 2 : 반품, 수입축산물)', ";
            query += "	`sn` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '일련번호 (1로 고정할것 , 수입축산물)', ";
            query += "	`productse` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '부품구분(1: 제품, 2 : 원료육 , 수입축산물)', ";
            query += "	`delng_boxqy` INT(11) NOT NULL DEFAULT '0' COMMENT '거래박스수량 (수입축산물)', ";
            // The composite primary key (midx, seq) clusters each master's detail rows together in
            // InnoDB. The slip_midx_slip_seq index serves lookups from a slip line back to its
            // trace rows.
            query += "	PRIMARY KEY (`midx`, `seq`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_d__ocode` (`ocode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_d__scode` (`scode`) USING BTREE, ";
            query += "	INDEX `slip_midx_slip_seq` (`slip_midx`, `slip_seq`) USING BTREE, ";
            // fk_animal_trace_d__midx ties each detail to an existing purchase master and refuses
            // to delete a master that still has details. This is why the master table is created
            // first.
            query += "	CONSTRAINT `fk_animal_trace_d__midx` FOREIGN KEY (`midx`) REFERENCES   `animal_trace_buy_m` (`midx`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `fk_animal_trace_d__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `fk_animal_trace_d__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            query += "COMMENT='축산물이력 부위정보' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB;";
            // Like the master, this table is created without IF NOT EXISTS, so a second run meets
            // an existing table here.
            GVar.Db.ExecuteNonQuerySilent(query);

            // 기초 데이터 삽입
            query = "";
            // Adds detail (1, 1) under the seeded master midx 1 with storehouse and office code 1.
            // It depends on master midx 1 existing, so it must follow the master seed insert.
            query = "INSERT into animal_trace_buy_d (midx,seq, scode, ocode) VALUES (1,1,1,1)";
            GVar.Db.ExecuteNonQuerySilent(query);

            #endregion
            #region customers 
            query = "";
            // Adds eight trace columns to customers in one ALTER. MySQL applies them together, so
            // if any of these column names already exists the whole statement is rejected and none
            // is added.
            query += "ALTER TABLE `customers` ";
            query += "	ADD COLUMN `type_nm` VARCHAR(20) NOT NULL COMMENT '매입 구분(축산물 이력관리)' , ";
            query += "	ADD COLUMN `place_nm` VARCHAR(20) NOT NULL COMMENT '매입/정비처유형(축산물 이력관리)', ";
            query += "	ADD COLUMN `place_nm2` VARCHAR(20) NULL DEFAULT NULL COMMENT '매입/정비처유형2(축산물 이력관리)', ";
            // Per this column's comment, customers use 1 for cattle, 2 for pig and 3 for chicken,
            // duck and egg, a numbering unlike the trace tables'. The default 0 is outside that
            // list.
            query += "   ADD COLUMN `animal_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '소 돼지 구분 (축산물 이력관리 소=1, 돼지 = 2, 닭,오리, 계란 = 3)', ";
            // farm_check defaults to the three-character '000'. farm_no, auth_no and corp_type
            // default to empty strings, so existing customers get valid values when the columns
            // are added.
            query += "   ADD COLUMN `farm_check` VARCHAR(3) NOT NULL DEFAULT '000' COMMENT '농장여부(축산물 이력관리)', ";
            query += "   ADD COLUMN `farm_no` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '농장식별번호(축산물 이력관리)', ";
            query += "   ADD COLUMN `auth_no` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '인허가번호(축산물 이력관리)', ";
            query += "   ADD COLUMN `corp_type` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '사업자유형(축산물 이력관리 )'; ";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region product_m
            query = "";
            // Adds trace attributes to products: a nullable part code, the livestock kind, the
            // origin and part_type, all in one ALTER that is accepted or rejected as a whole.
            query += "ALTER TABLE `product_m` ";
            // animal_code is nullable with a NULL default, so products outside the trace scheme
            // keep NULL.
            query += "	ADD COLUMN `animal_code` int(11) DEFAULT NULL COMMENT '부위코드' , ";
            // AFTER animal_code names the column added just before in the same ALTER, and
            // origin_type is likewise placed after animal_type. Codes per the comment: 0 none, 1
            // cattle, 2 pig, 3 chicken/duck, 4 egg, 5 imported cattle. Value 5 also appears in the
            // remarks of the imported-cattle category rows below.
            query += "	ADD COLUMN `animal_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '축산물 종류 ( 0: 선택안함, 1:소 , 2:돼지 , 3:닭&오리 , 4:계란, 5:수입소)' AFTER `animal_code`, ";
            query += "	ADD COLUMN `origin_type` INT(11) NULL DEFAULT '0' COMMENT '원산지구분( 0: 미정, 1: 국내산, 2: 수입산)' AFTER `animal_type`, ";
            // part_type defaults to N (미정) here, unlike the '0' default of part_type in the trace
            // tables.
            query += "	ADD COLUMN `part_type` VARCHAR(6) DEFAULT 'N' COMMENT '지육/정육 구분(N:미정, T:지육, P:정육)';";
            GVar.Db.ExecuteNonQuerySilent(query);




            #endregion
            #region animal_category
            query = "";
            // animal_category holds a three-level livestock part classification. It is the only
            // CREATE TABLE in this method guarded by IF NOT EXISTS.
            query += " CREATE TABLE IF NOT EXISTS `animal_category` ( ";
            query += "   `code` int(11) NOT NULL AUTO_INCREMENT COMMENT '코드',";
            query += "   `parent_code` int(11) DEFAULT NULL COMMENT '부모 코드',";
            // code2 is the classification code, limited to nine characters and unique, so two rows
            // can never share a code2.
            query += "   `code2` char(9) NOT NULL COMMENT '관리코드',";
            query += "   `name` varchar(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            // lv is the depth: 0 top, 1 middle, 2 leaf. parent_code points at the parent's code,
            // and top rows use 0 as their parent since no row has code 0 and the column has no
            // foreign key.
            query += "   `lv` tinyint(4) NOT NULL DEFAULT '0' COMMENT '레벨[CAT:3]{0:대, 1:중, 2:소}',";
            // cate1_name and cate2_name copy the names of the level-0 and level-1 ancestors into
            // each row, so a leaf's path can be read without joining its parents. They are empty
            // where no such ancestor exists.
            query += "   `cate1_name` varchar(50) NOT NULL DEFAULT '' COMMENT '분류1 명칭(대분류)',";
            query += "   `cate2_name` varchar(50) NOT NULL DEFAULT '' COMMENT '분류2 명칭(중분류)',";
            query += "   `remarks` varchar(100) NOT NULL DEFAULT '' COMMENT '비고',";
            query += " PRIMARY KEY (`code`),";
            query += " UNIQUE KEY `uniq_animal_category__code2` (`code2`)";
            query += " )";
            query += " ENGINE=InnoDB ";
            query += " DEFAULT CHARSET=utf8 ";
            query += " COMMENT='축산물 부위 분류'";
            GVar.Db.ExecuteNonQuerySilent(query);
            // 데이터
            query = "INSERT INTO `animal_category` (`code`, `parent_code`, `code2`, `name`, `lv`, `cate1_name`, `cate2_name`, `remarks`)";
            query += " VALUES ";
            // The top-level rows (lv 0, parent_code 0) are 소 code 1, 돼지 266, 닭&오리 333, 계란 358 and
            // 소(수입) 400.
            query += "(1, 0, '430000', '소', 0, '', '', ''), ";
            query += "(2, 1, '430100', '한우', 1, '소', '', ''), ";
            query += "(3, 1, '430200', '젖소', 1, '소', '', ''), ";
            query += "(4, 1, '430300', '육우', 1, '소', '', ''), ";
            // Cuts sit directly under the breed. 지육 (code 5) and 안심 (code 11) both have
            // parent_code 2, so the 지육 and 정육 rows are siblings of the cuts rather than their
            // parents. Any grouping among the leaves shows only in the code2 digits.
            query += "(5, 2, '430110', '지육', 2, '소', '한우', ''), ";
            query += "(6, 2, '430111', '온도체', 2, '소', '한우', ''), ";
            query += "(7, 2, '430112', '이분도체', 2, '소', '한우', ''), ";
            query += "(8, 2, '430113', '사분도체', 2, '소', '한우', ''), ";
            query += "(9, 2, '430119', '기타지육', 2, '소', '한우', ''), ";
            query += "(10, 2, '430120', '정육', 2, '소', '한우', ''), ";
            query += "(11, 2, '430121', '안심', 2, '소', '한우', ''), ";
            query += "(12, 2, '430122', '등심', 2, '소', '한우', ''), ";
            query += "(13, 2, '430123', '윗등심살', 2, '소', '한우', ''), ";
            query += "(14, 2, '430124', '아래등심살', 2, '소', '한우', ''), ";
            query += "(15, 2, '430125', '꽃등심살', 2, '소', '한우', ''), ";
            query += "(16, 2, '430126', '살치살', 2, '소', '한우', ''), ";
            query += "(17, 2, '430127', '채끝', 2, '소', '한우', ''), ";
            query += "(18, 2, '430128', '목심', 2, '소', '한우', ''), ";
            query += "(19, 2, '430129', '앞다리', 2, '소', '한우', ''), ";
            query += "(20, 2, '430130', '꾸리살', 2, '소', '한우', ''), ";
            query += "(21, 2, '430131', '갈비덧살', 2, '소', '한우', ''), ";
            query += "(22, 2, '430132', '부채살', 2, '소', '한우', ''), ";
            query += "(23, 2, '430133', '앞다리살', 2, '소', '한우', ''), ";
            query += "(24, 2, '430134', '우둔살', 2, '소', '한우', ''), ";
            query += "(25, 2, '430135', '홍두께살', 2, '소', '한우', ''), ";
            query += "(26, 2, '430136', '설도', 2, '소', '한우', ''), ";
            query += "(27, 2, '430137', '보섭살', 2, '소', '한우', ''), ";
            query += "(28, 2, '430138', '설깃살', 2, '소', '한우', ''), ";
            query += "(29, 2, '430139', '도가니살', 2, '소', '한우', ''), ";
            query += "(30, 2, '430140', '양지', 2, '소', '한우', ''), ";
            query += "(31, 2, '430141', '양지머리', 2, '소', '한우', ''), ";
            query += "(32, 2, '430142', '업진살', 2, '소', '한우', ''), ";
            query += "(33, 2, '430143', '차돌박이', 2, '소', '한우', ''), ";
            query += "(34, 2, '430144', '치마살', 2, '소', '한우', ''), ";
            query += "(35, 2, '430145', '사태', 2, '소', '한우', ''), ";
            query += "(36, 2, '430146', '아롱사태', 2, '소', '한우', ''), ";
            query += "(37, 2, '430147', '뭉치사태', 2, '소', '한우', ''), ";
            query += "(38, 2, '430148', '앞사태', 2, '소', '한우', ''), ";
            query += "(39, 2, '430149', '뒷사태', 2, '소', '한우', ''), ";
            query += "(40, 2, '430150', '갈비', 2, '소', '한우', ''), ";
            query += "(41, 2, '430151', '마구리', 2, '소', '한우', ''), ";
            query += "(42, 2, '430152', '토시살', 2, '소', '한우', ''), ";
            query += "(43, 2, '430153', '안창살', 2, '소', '한우', ''), ";
            query += "(44, 2, '430154', '제비추리', 2, '소', '한우', ''), ";
            query += "(45, 2, '430159', '기타정육', 2, '소', '한우', ''), ";
            query += "(46, 2, '430160', '2차부산물', 2, '소', '한우', ''), ";
            query += "(47, 2, '430161', '사골', 2, '소', '한우', ''), ";
            query += "(48, 2, '430162', '꼬리', 2, '소', '한우', ''), ";
            query += "(49, 2, '430163', '도가니', 2, '소', '한우', ''), ";
            query += "(50, 2, '430164', '등뼈', 2, '소', '한우', ''), ";
            query += "(51, 2, '430169', '기타잡뼈', 2, '소', '한우', ''), ";
            query += "(52, 2, '430170', '1차부산물', 2, '소', '한우', ''), ";
            query += "(53, 2, '430171', '족', 2, '소', '한우', ''), ";
            query += "(54, 2, '430172', '머리', 2, '소', '한우', ''), ";
            query += "(55, 2, '430173', '혈', 2, '소', '한우', ''), ";
            query += "(56, 2, '430174', '간', 2, '소', '한우', ''), ";
            query += "(57, 2, '430175', '갑상선', 2, '소', '한우', ''), ";
            query += "(58, 2, '430176', '고환', 2, '소', '한우', ''), ";
            query += "(59, 2, '430177', '자궁', 2, '소', '한우', ''), ";
            query += "(60, 2, '430178', '난소', 2, '소', '한우', ''), ";
            query += "(61, 2, '430179', '척수', 2, '소', '한우', ''), ";
            query += "(62, 2, '430180', '비장', 2, '소', '한우', ''), ";
            query += "(63, 2, '430181', '췌장', 2, '소', '한우', ''), ";
            query += "(64, 2, '430182', '뇌', 2, '소', '한우', ''), ";
            query += "(65, 2, '430183', '허파', 2, '소', '한우', ''), ";
            query += "(66, 2, '430184', '태반', 2, '소', '한우', ''), ";
            query += "(67, 2, '430185', '부신', 2, '소', '한우', ''), ";
            query += "(68, 2, '430186', '담낭', 2, '소', '한우', ''), ";
            query += "(69, 2, '430187', '횡경막', 2, '소', '한우', ''), ";
            query += "(70, 2, '430188', '혀', 2, '소', '한우', ''), ";
            query += "(71, 2, '430189', '염통', 2, '소', '한우', ''), ";
            query += "(72, 2, '430190', '우피', 2, '소', '한우', ''), ";
            query += "(73, 2, '430191', '지방', 2, '소', '한우', ''), ";
            query += "(74, 2, '430192', '대장', 2, '소', '한우', ''), ";
            query += "(75, 2, '430193', '소장', 2, '소', '한우', ''), ";
            query += "(76, 2, '430194', '안심살', 2, '소', '한우', ''), ";
            query += "(77, 2, '430195', '채끝살', 2, '소', '한우', ''), ";
            query += "(78, 2, '430196', '목심살', 2, '소', '한우', ''), ";
            query += "(79, 2, '430197', '부채덮개살', 2, '소', '한우', ''), ";
            query += "(80, 2, '430199', '기타부산물', 2, '소', '한우', ''), ";
            query += "(81, 2, '4301A0', '우둔', 2, '소', '한우', ''), ";
            query += "(82, 2, '4301A1', '설깃머리살', 2, '소', '한우', ''), ";
            query += "(83, 2, '4301A2', '삼각살', 2, '소', '한우', ''), ";
            query += "(84, 2, '4301A3', '업진안살', 2, '소', '한우', ''), ";
            query += "(85, 2, '4301A4', '치마양지', 2, '소', '한우', ''), ";
            query += "(86, 2, '4301A5', '앞치마살', 2, '소', '한우', ''), ";
            query += "(87, 2, '4301A6', '상박살', 2, '소', '한우', ''), ";
            query += "(88, 2, '4301A7', '본갈비', 2, '소', '한우', ''), ";
            query += "(89, 2, '4301A8', '꽃갈비', 2, '소', '한우', ''), ";
            query += "(90, 2, '4301A9', '참갈비', 2, '소', '한우', ''), ";
            query += "(91, 2, '4301B0', '갈비살', 2, '소', '한우', ''), ";
            // The 젖소 block (codes 92–178, parent 3) repeats the 한우 cut list with the code2 prefix
            // 4302 instead of 4301.
            query += "(92, 3, '430210', '지육', 2, '소', '젖소', ''), ";
            query += "(93, 3, '430211', '온도체', 2, '소', '젖소', ''), ";
            query += "(94, 3, '430212', '이분도체', 2, '소', '젖소', ''), ";
            query += "(95, 3, '430213', '사분도체', 2, '소', '젖소', ''), ";
            query += "(96, 3, '430219', '기타지육', 2, '소', '젖소', ''), ";
            query += "(97, 3, '430220', '정육', 2, '소', '젖소', ''), ";
            query += "(98, 3, '430221', '안심', 2, '소', '젖소', ''), ";
            query += "(99, 3, '430222', '등심', 2, '소', '젖소', ''), ";
            query += "(100, 3, '430223', '윗등심살', 2, '소', '젖소', ''), ";
            query += "(101, 3, '430224', '아래등심살', 2, '소', '젖소', ''), ";
            query += "(102, 3, '430225', '꽃등심살', 2, '소', '젖소', ''), ";
            query += "(103, 3, '430226', '살치살', 2, '소', '젖소', ''), ";
            query += "(104, 3, '430227', '채끝', 2, '소', '젖소', ''), ";
            query += "(105, 3, '430228', '목심', 2, '소', '젖소', ''), ";
            query += "(106, 3, '430229', '앞다리', 2, '소', '젖소', ''), ";
            query += "(107, 3, '430230', '꾸리살', 2, '소', '젖소', ''), ";
            query += "(108, 3, '430231', '갈비덧살', 2, '소', '젖소', ''), ";
            query += "(109, 3, '430232', '부채살', 2, '소', '젖소', ''), ";
            query += "(110, 3, '430233', '앞다리살', 2, '소', '젖소', ''), ";
            query += "(111, 3, '430234', '우둔살', 2, '소', '젖소', ''), ";
            query += "(112, 3, '430235', '홍두께살', 2, '소', '젖소', ''), ";
            query += "(113, 3, '430236', '설도', 2, '소', '젖소', ''), ";
            query += "(114, 3, '430237', '보섭살', 2, '소', '젖소', ''), ";
            query += "(115, 3, '430238', '설깃살', 2, '소', '젖소', ''), ";
            query += "(116, 3, '430239', '도가니살', 2, '소', '젖소', ''), ";
            query += "(117, 3, '430240', '양지', 2, '소', '젖소', ''), ";
            query += "(118, 3, '430241', '양지머리', 2, '소', '젖소', ''), ";
            query += "(119, 3, '430242', '업진살', 2, '소', '젖소', ''), ";
            query += "(120, 3, '430243', '차돌박이', 2, '소', '젖소', ''), ";
            query += "(121, 3, '430244', '치마살', 2, '소', '젖소', ''), ";
            query += "(122, 3, '430245', '사태', 2, '소', '젖소', ''), ";
            query += "(123, 3, '430246', '아롱사태', 2, '소', '젖소', ''), ";
            query += "(124, 3, '430247', '뭉치사태', 2, '소', '젖소', ''), ";
            query += "(125, 3, '430248', '앞사태', 2, '소', '젖소', ''), ";
            query += "(126, 3, '430249', '뒷사태', 2, '소', '젖소', ''), ";
            query += "(127, 3, '430250', '갈비', 2, '소', '젖소', ''), ";
            query += "(128, 3, '430251', '마구리', 2, '소', '젖소', ''), ";
            query += "(129, 3, '430252', '토시살', 2, '소', '젖소', ''), ";
            query += "(130, 3, '430253', '안창살', 2, '소', '젖소', ''), ";
            query += "(131, 3, '430254', '제비추리', 2, '소', '젖소', ''), ";
            query += "(132, 3, '430259', '기타정육', 2, '소', '젖소', ''), ";
            query += "(133, 3, '430260', '2차부산물', 2, '소', '젖소', ''), ";
            query += "(134, 3, '430261', '사골', 2, '소', '젖소', ''), ";
            query += "(135, 3, '430262', '꼬리', 2, '소', '젖소', ''), ";
            query += "(136, 3, '430263', '도가니', 2, '소', '젖소', ''), ";
            query += "(137, 3, '430264', '등뼈', 2, '소', '젖소', ''), ";
            query += "(138, 3, '430269', '기타잡뼈', 2, '소', '젖소', ''), ";
            query += "(139, 3, '430270', '1차부산물', 2, '소', '젖소', ''), ";
            query += "(140, 3, '430271', '족', 2, '소', '젖소', ''), ";
            query += "(141, 3, '430272', '머리', 2, '소', '젖소', ''), ";
            query += "(142, 3, '430273', '혈', 2, '소', '젖소', ''), ";
            query += "(143, 3, '430274', '간', 2, '소', '젖소', ''), ";
            query += "(144, 3, '430275', '갑상선', 2, '소', '젖소', ''), ";
            query += "(145, 3, '430276', '고환', 2, '소', '젖소', ''), ";
            query += "(146, 3, '430277', '자궁', 2, '소', '젖소', ''), ";
            query += "(147, 3, '430278', '난소', 2, '소', '젖소', ''), ";
            query += "(148, 3, '430279', '척수(등골)', 2, '소', '젖소', ''), ";
            query += "(149, 3, '430280', '비장', 2, '소', '젖소', ''), ";
            query += "(150, 3, '430281', '췌장', 2, '소', '젖소', ''), ";
            query += "(151, 3, '430282', '뇌', 2, '소', '젖소', ''), ";
            query += "(152, 3, '430283', '허파', 2, '소', '젖소', ''), ";
            query += "(153, 3, '430284', '태반', 2, '소', '젖소', ''), ";
            query += "(154, 3, '430285', '부신', 2, '소', '젖소', ''), ";
            query += "(155, 3, '430286', '담낭', 2, '소', '젖소', ''), ";
            query += "(156, 3, '430287', '횡경막', 2, '소', '젖소', ''), ";
            query += "(157, 3, '430288', '혀', 2, '소', '젖소', ''), ";
            query += "(158, 3, '430289', '염통', 2, '소', '젖소', ''), ";
            query += "(159, 3, '430290', '우피', 2, '소', '젖소', ''), ";
            query += "(160, 3, '430291', '지방', 2, '소', '젖소', ''), ";
            query += "(161, 3, '430292', '대장', 2, '소', '젖소', ''), ";
            query += "(162, 3, '430293', '소장', 2, '소', '젖소', ''), ";
            query += "(163, 3, '430294', '안심살', 2, '소', '젖소', ''), ";
            query += "(164, 3, '430295', '채끝살', 2, '소', '젖소', ''), ";
            query += "(165, 3, '430296', '목심살', 2, '소', '젖소', ''), ";
            query += "(166, 3, '430297', '부채덮개살', 2, '소', '젖소', ''), ";
            query += "(167, 3, '430299', '기타부산물', 2, '소', '젖소', ''), ";
            query += "(168, 3, '4302A0', '우둔', 2, '소', '젖소', ''), ";
            query += "(169, 3, '4302A1', '설깃머리살', 2, '소', '젖소', ''), ";
            query += "(170, 3, '4302A2', '삼각살', 2, '소', '젖소', ''), ";
            query += "(171, 3, '4302A3', '업진안살', 2, '소', '젖소', ''), ";
            query += "(172, 3, '4302A4', '치마양지', 2, '소', '젖소', ''), ";
            query += "(173, 3, '4302A5', '앞치마살', 2, '소', '젖소', ''), ";
            query += "(174, 3, '4302A6', '상박살', 2, '소', '젖소', ''), ";
            query += "(175, 3, '4302A7', '본갈비', 2, '소', '젖소', ''), ";
            query += "(176, 3, '4302A8', '꽃갈비', 2, '소', '젖소', ''), ";
            query += "(177, 3, '4302A9', '참갈비', 2, '소', '젖소', ''), ";
            query += "(178, 3, '4302B0', '갈비살', 2, '소', '젖소', ''), ";
            // The 육우 block (codes 179–265, parent 4) repeats the same cut list again with the
            // code2 prefix 4303.
            query += "(179, 4, '430310', '지육', 2, '소', '육우', ''), ";
            query += "(180, 4, '430311', '온도체', 2, '소', '육우', ''), ";
            query += "(181, 4, '430312', '이분도체', 2, '소', '육우', ''), ";
            query += "(182, 4, '430313', '사분도체', 2, '소', '육우', ''), ";
            query += "(183, 4, '430319', '기타지육', 2, '소', '육우', ''), ";
            query += "(184, 4, '430320', '정육', 2, '소', '육우', ''), ";
            query += "(185, 4, '430321', '안심', 2, '소', '육우', ''), ";
            query += "(186, 4, '430322', '등심', 2, '소', '육우', ''), ";
            query += "(187, 4, '430323', '윗등심살', 2, '소', '육우', ''), ";
            query += "(188, 4, '430324', '아래등심살', 2, '소', '육우', ''), ";
            query += "(189, 4, '430325', '꽃등심살', 2, '소', '육우', ''), ";
            query += "(190, 4, '430326', '살치살', 2, '소', '육우', ''), ";
            query += "(191, 4, '430327', '채끝', 2, '소', '육우', ''), ";
            query += "(192, 4, '430328', '목심', 2, '소', '육우', ''), ";
            query += "(193, 4, '430329', '앞다리', 2, '소', '육우', ''), ";
            query += "(194, 4, '430330', '꾸리살', 2, '소', '육우', ''), ";
            query += "(195, 4, '430331', '갈비덧살', 2, '소', '육우', ''), ";
            query += "(196, 4, '430332', '부채살', 2, '소', '육우', ''), ";
            query += "(197, 4, '430333', '앞다리살', 2, '소', '육우', ''), ";
            query += "(198, 4, '430334', '우둔살', 2, '소', '육우', ''), ";
            query += "(199, 4, '430335', '홍두께살', 2, '소', '육우', ''), ";
            query += "(200, 4, '430336', '설도', 2, '소', '육우', ''), ";
            query += "(201, 4, '430337', '보섭살', 2, '소', '육우', ''), ";
            query += "(202, 4, '430338', '설깃살', 2, '소', '육우', ''), ";
            query += "(203, 4, '430339', '도가니살', 2, '소', '육우', ''), ";
            query += "(204, 4, '430340', '양지', 2, '소', '육우', ''), ";
            query += "(205, 4, '430341', '양지머리', 2, '소', '육우', ''), ";
            query += "(206, 4, '430342', '업진살', 2, '소', '육우', ''), ";
            query += "(207, 4, '430343', '차돌박이', 2, '소', '육우', ''), ";
            query += "(208, 4, '430344', '치마살', 2, '소', '육우', ''), ";
            query += "(209, 4, '430345', '사태', 2, '소', '육우', ''), ";
            query += "(210, 4, '430346', '아롱사태', 2, '소', '육우', ''), ";
            query += "(211, 4, '430347', '뭉치사태', 2, '소', '육우', ''), ";
            query += "(212, 4, '430348', '앞사태', 2, '소', '육우', ''), ";
            query += "(213, 4, '430349', '뒷사태', 2, '소', '육우', ''), ";
            query += "(214, 4, '430350', '갈비', 2, '소', '육우', ''), ";
            query += "(215, 4, '430351', '마구리', 2, '소', '육우', ''), ";
            query += "(216, 4, '430352', '토시살', 2, '소', '육우', ''), ";
            query += "(217, 4, '430353', '안창살', 2, '소', '육우', ''), ";
            query += "(218, 4, '430354', '제비추리', 2, '소', '육우', ''), ";
            query += "(219, 4, '430359', '기타정육', 2, '소', '육우', ''), ";
            query += "(220, 4, '430360', '2차부산물', 2, '소', '육우', ''), ";
            query += "(221, 4, '430361', '사골', 2, '소', '육우', ''), ";
            query += "(222, 4, '430362', '꼬리', 2, '소', '육우', ''), ";
            query += "(223, 4, '430363', '도가니', 2, '소', '육우', ''), ";
            query += "(224, 4, '430364', '등뼈', 2, '소', '육우', ''), ";
            query += "(225, 4, '430369', '기타잡뼈', 2, '소', '육우', ''), ";
            query += "(226, 4, '430370', '1차부산물', 2, '소', '육우', ''), ";
            query += "(227, 4, '430371', '족', 2, '소', '육우', ''), ";
            query += "(228, 4, '430372', '머리', 2, '소', '육우', ''), ";
            query += "(229, 4, '430373', '혈', 2, '소', '육우', ''), ";
            query += "(230, 4, '430374', '간', 2, '소', '육우', ''), ";
            query += "(231, 4, '430375', '갑상선', 2, '소', '육우', ''), ";
            query += "(232, 4, '430376', '고환', 2, '소', '육우', ''), ";
            query += "(233, 4, '430377', '자궁', 2, '소', '육우', ''), ";
            query += "(234, 4, '430378', '난소', 2, '소', '육우', ''), ";
            query += "(235, 4, '430379', '척수(등골)', 2, '소', '육우', ''), ";
            query += "(236, 4, '430380', '비장', 2, '소', '육우', ''), ";
            query += "(237, 4, '430381', '췌장', 2, '소', '육우', ''), ";
            query += "(238, 4, '430382', '뇌', 2, '소', '육우', ''), ";
            query += "(239, 4, '430383', '허파', 2, '소', '육우', ''), ";
            query += "(240, 4, '430384', '태반', 2, '소', '육우', ''), ";
            query += "(241, 4, '430385', '부신', 2, '소', '육우', ''), ";
            query += "(242, 4, '430386', '담낭', 2, '소', '육우', ''), ";
            query += "(243, 4, '430387', '횡경막', 2, '소', '육우', ''), ";
            query += "(244, 4, '430388', '혀', 2, '소', '육우', ''), ";
            query += "(245, 4, '430389', '염통', 2, '소', '육우', ''), ";
            query += "(246, 4, '430390', '우피', 2, '소', '육우', ''), ";
            query += "(247, 4, '430391', '지방', 2, '소', '육우', ''), ";
            query += "(248, 4, '430392', '대장', 2, '소', '육우', ''), ";
            query += "(249, 4, '430393', '소장', 2, '소', '육우', ''), ";
            query += "(250, 4, '430394', '안심살', 2, '소', '육우', ''), ";
            query += "(251, 4, '430395', '채끝살', 2, '소', '육우', ''), ";
            query += "(252, 4, '430396', '목심살', 2, '소', '육우', ''), ";
            query += "(253, 4, '430397', '부채덮개살', 2, '소', '육우', ''), ";
            query += "(254, 4, '430399', '기타부산물', 2, '소', '육우', ''), ";
            query += "(255, 4, '4303A0', '우둔', 2, '소', '육우', ''), ";
            query += "(256, 4, '4303A1', '설깃머리살', 2, '소', '육우', ''), ";
            query += "(257, 4, '4303A2', '삼각살', 2, '소', '육우', ''), ";
            query += "(258, 4, '4303A3', '업진안살', 2, '소', '육우', ''), ";
            query += "(259, 4, '4303A4', '치마양지', 2, '소', '육우', ''), ";
            query += "(260, 4, '4303A5', '앞치마살', 2, '소', '육우', ''), ";
            query += "(261, 4, '4303A6', '상박살', 2, '소', '육우', ''), ";
            query += "(262, 4, '4303A7', '본갈비', 2, '소', '육우', ''), ";
            query += "(263, 4, '4303A8', '꽃갈비', 2, '소', '육우', ''), ";
            query += "(264, 4, '4303A9', '참갈비', 2, '소', '육우', ''), ";
            query += "(265, 4, '4303B0', '갈비살', 2, '소', '육우', ''), ";
            // Pig branch: root 266, one middle row 267 (돈육), and leaves 268–332, all with
            // parent_code 267 and the code2 prefix 4304.
            query += "(266, 0, '430400', '돼지', 0, '', '', ''), ";
            query += "(267, 266, '430401', '돈육', 1, '돼지', '', ''), ";
            query += "(268, 267, '430410', '지육', 2, '돼지', '돈육', ''), ";
            query += "(269, 267, '430411', '온도체', 2, '돼지', '돈육', ''), ";
            query += "(270, 267, '430412', '이분도체', 2, '돼지', '돈육', ''), ";
            query += "(271, 267, '430413', '사분도체', 2, '돼지', '돈육', ''), ";
            query += "(272, 267, '430419', '기타지육', 2, '돼지', '돈육', ''), ";
            query += "(273, 267, '430420', '정육', 2, '돼지', '돈육', ''), ";
            query += "(274, 267, '430421', '안심', 2, '돼지', '돈육', ''), ";
            query += "(275, 267, '430422', '등심', 2, '돼지', '돈육', ''), ";
            query += "(276, 267, '430423', '채끝', 2, '돼지', '돈육', ''), ";
            query += "(277, 267, '430424', '목삼겹', 2, '돼지', '돈육', ''), ";
            query += "(278, 267, '430425', '앞다리', 2, '돼지', '돈육', ''), ";
            query += "(279, 267, '430426', '뒷다리', 2, '돼지', '돈육', ''), ";
            query += "(280, 267, '430427', '삼겹살', 2, '돼지', '돈육', ''), ";
            query += "(281, 267, '430428', '갈비', 2, '돼지', '돈육', ''), ";
            query += "(282, 267, '430429', '갈매기살', 2, '돼지', '돈육', ''), ";
            query += "(283, 267, '430430', '사태', 2, '돼지', '돈육', ''), ";
            query += "(284, 267, '430431', '앞사태', 2, '돼지', '돈육', ''), ";
            query += "(285, 267, '430432', '뒤사태', 2, '돼지', '돈육', ''), ";
            query += "(286, 267, '430433', '등심덧살', 2, '돼지', '돈육', ''), ";
            query += "(287, 267, '430434', '보섭살', 2, '돼지', '돈육', ''), ";
            query += "(288, 267, '430435', '볼기살', 2, '돼지', '돈육', ''), ";
            query += "(289, 267, '430436', '설깃살', 2, '돼지', '돈육', ''), ";
            query += "(290, 267, '430437', '알등심살', 2, '돼지', '돈육', ''), ";
            query += "(291, 267, '430438', '항정살', 2, '돼지', '돈육', ''), ";
            query += "(292, 267, '430439', '기타정육', 2, '돼지', '돈육', ''), ";
            query += "(293, 267, '430440', '부산물', 2, '돼지', '돈육', ''), ";
            query += "(294, 267, '430441', '족', 2, '돼지', '돈육', ''), ";
            query += "(295, 267, '430442', '머리', 2, '돼지', '돈육', ''), ";
            query += "(296, 267, '430443', '뼈', 2, '돼지', '돈육', ''), ";
            query += "(297, 267, '430444', '간', 2, '돼지', '돈육', ''), ";
            query += "(298, 267, '430445', '갑상선', 2, '돼지', '돈육', ''), ";
            query += "(299, 267, '430446', '고환', 2, '돼지', '돈육', ''), ";
            query += "(300, 267, '430447', '자궁', 2, '돼지', '돈육', ''), ";
            query += "(301, 267, '430448', '난소', 2, '돼지', '돈육', ''), ";
            query += "(302, 267, '430449', '척수(등골)', 2, '돼지', '돈육', ''), ";
            query += "(303, 267, '430450', '비장', 2, '돼지', '돈육', ''), ";
            query += "(304, 267, '430451', '췌장', 2, '돼지', '돈육', ''), ";
            query += "(305, 267, '430452', '뇌', 2, '돼지', '돈육', ''), ";
            query += "(306, 267, '430453', '허파', 2, '돼지', '돈육', ''), ";
            query += "(307, 267, '430454', '콩팥', 2, '돼지', '돈육', ''), ";
            query += "(308, 267, '430455', '태반', 2, '돼지', '돈육', ''), ";
            query += "(309, 267, '430456', '부신', 2, '돼지', '돈육', ''), ";
            query += "(310, 267, '430457', '담낭', 2, '돼지', '돈육', ''), ";
            query += "(311, 267, '430458', '횡경막', 2, '돼지', '돈육', ''), ";
            query += "(312, 267, '430459', '혀', 2, '돼지', '돈육', ''), ";
            query += "(313, 267, '430460', '염통', 2, '돼지', '돈육', ''), ";
            query += "(314, 267, '430461', '돈피', 2, '돼지', '돈육', ''), ";
            query += "(315, 267, '430462', '대장', 2, '돼지', '돈육', ''), ";
            query += "(316, 267, '430463', '소장', 2, '돼지', '돈육', ''), ";
            query += "(317, 267, '430464', '도가니살', 2, '돼지', '돈육', ''), ";
            query += "(318, 267, '430465', '가브리살', 2, '돼지', '돈육', ''), ";
            query += "(319, 267, '430466', '안심살', 2, '돼지', '돈육', ''), ";
            query += "(320, 267, '430467', '등심살', 2, '돼지', '돈육', ''), ";
            query += "(321, 267, '430468', '목심', 2, '돼지', '돈육', ''), ";
            query += "(322, 267, '430469', '목심살', 2, '돼지', '돈육', ''), ";
            query += "(323, 267, '430470', '앞다리살', 2, '돼지', '돈육', ''), ";
            query += "(324, 267, '430471', '앞사태살', 2, '돼지', '돈육', ''), ";
            query += "(325, 267, '430472', '홍두깨살', 2, '돼지', '돈육', ''), ";
            query += "(326, 267, '430473', '뒷사태살', 2, '돼지', '돈육', ''), ";
            query += "(327, 267, '430474', '등갈비', 2, '돼지', '돈육', ''), ";
            query += "(328, 267, '430475', '토시살', 2, '돼지', '돈육', ''), ";
            query += "(329, 267, '430476', '오돌삼겹', 2, '돼지', '돈육', ''), ";
            query += "(330, 267, '430477', '갈비살', 2, '돼지', '돈육', ''), ";
            query += "(331, 267, '430478', '마구리', 2, '돼지', '돈육', ''), ";
            query += "(332, 267, '430499', '기타부산물', 2, '돼지', '돈육', ''), ";
            // Chicken/duck and egg follow the same three levels with one middle row each: 333 →
            // 334 → leaves 335–357, and 358 → 359 → 360, so the egg branch has a single leaf.
            query += "(333, 0, '260000', '닭&오리', 0, '', '', ''), ";
            query += "(334, 333, '269000', '닭&오리', 1, '닭&오리', '', ''), ";
            query += "(335, 334, '269001', '통닭', 2, '닭&오리', '닭&오리', ''), ";
            query += "(336, 334, '269002', '토종닭', 2, '닭&오리', '닭&오리', ''), ";
            query += "(337, 334, '269003', '다리', 2, '닭&오리', '닭&오리', ''), ";
            query += "(338, 334, '269004', '날개', 2, '닭&오리', '닭&오리', ''), ";
            query += "(339, 334, '269005', '가슴', 2, '닭&오리', '닭&오리', ''), ";
            query += "(340, 334, '269006', '윗다리', 2, '닭&오리', '닭&오리', ''), ";
            query += "(341, 334, '269007', '아랫다리', 2, '닭&오리', '닭&오리', ''), ";
            query += "(342, 334, '269008', '윗날개', 2, '닭&오리', '닭&오리', ''), ";
            query += "(343, 334, '269009', '아랫날개', 2, '닭&오리', '닭&오리', ''), ";
            query += "(344, 334, '269010', '가슴살', 2, '닭&오리', '닭&오리', ''), ";
            query += "(345, 334, '269011', '안심', 2, '닭&오리', '닭&오리', ''), ";
            query += "(346, 334, '269012', '다리(발골육)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(347, 334, '269013', '껍질제거육', 2, '닭&오리', '닭&오리', ''), ";
            query += "(348, 334, '269014', '발골껍질제거육', 2, '닭&오리', '닭&오리', ''), ";
            query += "(349, 334, '269015', '세절육(닭)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(350, 334, '269016', '추가가공육(절단육)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(351, 334, '269017', '윗다리(발골육)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(352, 334, '269018', '아랫다리(발골육)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(353, 334, '269019', '절단육', 2, '닭&오리', '닭&오리', ''), ";
            query += "(354, 334, '269020', '발골용', 2, '닭&오리', '닭&오리', ''), ";
            query += "(355, 334, '269021', '통오리용', 2, '닭&오리', '닭&오리', ''), ";
            query += "(356, 334, '269022', '절단용', 2, '닭&오리', '닭&오리', ''), ";
            query += "(357, 334, '269023', '발골용(오리)', 2, '닭&오리', '닭&오리', ''), ";
            query += "(358, 0, '270000', '계란', 0, '', '', ''), ";
            query += "(359, 358, '270001', '계란', 1, '계란', '', ''), ";
            query += "(360, 359, '270002', '계란', 2, '계란', '계란', ''), ";
            // Imported cattle use only two levels: root 400 and leaves with lv 1 and parent 400,
            // so there are no lv 2 rows. lv is written as a quoted string and remarks as the
            // number 5, and MySQL converts each to its column type. Codes jump from 402 to 414.
            query += "(400, 0, 'BF000', '소(수입)', '0', '', '', 5), ";
            query += "(401, 400, 'BF001', '안심', '1', '소(수입)', '', 5), ";
            query += "(402, 400, 'BF002', '등심', '1', '소(수입)', '', 5), ";
            query += "(414, 400, 'BF003', '채끝', '1', '소(수입)', '', 5), ";
            query += "(415, 400, 'BF004', '목심', '1', '소(수입)', '', 5), ";
            query += "(416, 400, 'BF005', '앞다리', '1', '소(수입)', '', 5), ";
            query += "(417, 400, 'BF006', '우둔', '1', '소(수입)', '', 5), ";
            query += "(418, 400, 'BF007', '설도', '1', '소(수입)', '', 5), ";
            query += "(419, 400, 'BF008', '양지', '1', '소(수입)', '', 5), ";
            query += "(420, 400, 'BF009', '사태', '1', '소(수입)', '', 5), ";
            query += "(421, 400, 'BF010', '갈비', '1', '소(수입)', '', 5), ";
            query += "(422, 400, 'BF011', '기타', '1', '소(수입)', '', 5), ";
            query += "(423, 400, 'BF012', '부산물', '1', '소(수입)', '', 5) ";
            // After explicit codes up to 423, InnoDB moves the AUTO_INCREMENT counter above the
            // highest code, so a later insert without a code gets 424 or more.
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region offices
            query = "";
            // Adds per-office settings for the trace service in a single ALTER, so one column name
            // that already exists makes MySQL reject all of them.
            query += "ALTER TABLE `offices`";
            // The sale category is stored separately for cattle and pig: 0 processing plant, 1
            // shop, per the comments.
            query += " ADD COLUMN `animal_sale_category_cattle`  TINYINT(4) NOT NULL DEFAULT '0' COMMENT '판매 구분 ;  0= 가공장 , 1 = 판매장', ";
            query += " ADD COLUMN `animal_sale_category_pig` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '판매 구분 ;  0= 가공장 , 1 = 판매장 (돼지)' ,";
            // Login ID and password columns exist for each of cattle, pig, chicken/duck and egg.
            // Each is up to 20 characters and defaults to empty.
            query += " ADD COLUMN `animal_trace_id_cattle`  VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디(소)', ";
            query += " ADD COLUMN `animal_trace_id_pig` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디 (돼지)', ";
            query += " ADD COLUMN `animal_trace_id_chicken` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디 (닭오리)', ";
            query += " ADD COLUMN `animal_trace_id_egg` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디 (계란)', ";
            query += " ADD COLUMN `animal_trace_pw_cattle`  VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 비밀번호 (소)', ";
            query += " ADD COLUMN `animal_trace_pw_pig` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 비밀번호(돼지)', ";
            query += " ADD COLUMN `animal_trace_pw_chicken` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 비밀번호(닭오리)', ";
            query += " ADD COLUMN `animal_trace_pw_egg` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 비밀번호(계란)', ";
            // Chicken/duck and egg reporting also keeps the reporter's licence number (11
            // characters) and farm identification number (6 characters).
            query += " ADD COLUMN `animal_auto_no_chicken`  VARCHAR(11) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 신고인 인허가번호 (닭오리)', ";
            query += " ADD COLUMN `animal_auto_no_egg` VARCHAR(11) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 신고인 인허가번호 (계란)', ";
            query += " ADD COLUMN `animal_farm_id_no_chicken` VARCHAR(6) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 신고인 농장식별번호(닭오리)', ";
            query += " ADD COLUMN `animal_farm_id_no_egg` VARCHAR(6) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 신고인 농장식별번호(계란)', ";
            // Office animal_type uses 0 for cattle and pig and 1 for chicken, duck and egg, a
            // two-value scheme unlike the other tables' animal_type.
            query += " ADD COLUMN animal_type TINYINT(4) NOT NULL DEFAULT '0' COMMENT '소 돼지 구분 (축산물 이력관리 소,돼지=0, 닭,오리,계란 = 1)', ";
            // sysid and bplcmanageno hold the system ID and business-site number for imported
            // cattle and imported pig.
            query += " ADD COLUMN `animal_sysid_cattle` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디( 수입 소 )', ";
            query += " ADD COLUMN `animal_bplcmanageno_cattle` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 사업장관리번호 (수입축산물, 소)', ";
            query += " ADD COLUMN `animal_sysid_pig` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 아이디 ( 수입 돼지 ) ', ";
            query += " ADD COLUMN `animal_bplcmanageno_pig` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '축산물 이력관리시스템 사업장관리번호 (수입출산물, 돼지) ' ";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region 이력추적 옵션모음 
            query = "";
            // Generic lookup table for the trace code lists. Rows are grouped by the code column,
            // and each group maps a display name and an ordinal (num1) to the stored value
            // (value1).
            query += "CREATE TABLE `animal_trace_option` ( ";
            query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT, ";
            // In the data below, main_code 0 holds the cattle/pig trace lists, 1 the egg and
            // chicken/duck trade lists, and 2 the return_yn and deal_type lists.
            query += "	`main_code` TINYINT(5) NOT NULL DEFAULT '0' COMMENT '대분류(기본,소,돼지,닭)', ";
            query += "	`code` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '소분류(옵션)' COLLATE 'utf8_general_ci', ";
            query += "	`name` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '옵션명' COLLATE 'utf8_general_ci', ";
            query += "	`num1` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '참조1' COLLATE 'utf8_general_ci', ";
            query += "	`num2` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '참조2' COLLATE 'utf8_general_ci', ";
            query += "	`value1` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '값1' COLLATE 'utf8_general_ci', ";
            // value2 is a second key inside a group. For place_nm and lot_type it separates cattle
            // ('0') from pig ('1'), per its comment, so code plus value2 selects one list.
            query += "	`value2` VARCHAR(10) NULL DEFAULT '' COMMENT '값2  (소 :0 , 돼지 : 1 )' COLLATE 'utf8_general_ci', ";
            query += "	`remark` VARCHAR(20) NULL DEFAULT '' COMMENT '비고' COLLATE 'utf8_general_ci', ";
            query += "	PRIMARY KEY (`midx`) USING BTREE ";
            query += ") ";
            query += "COMMENT='축산물이력제 옵션모음' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            query += ";";
            GVar.Db.ExecuteNonQuerySilent(query);
            query = "";
            // The table is emptied before the insert so the explicit midx values cannot clash with
            // rows left by an earlier run, and the lists always end up exactly as written below.
            query = "TRUNCATE TABLE animal_trace_option; ";
            GVar.Db.ExecuteNonQuerySilent(query);
            query = "";
            // Each group starts with a header row whose num1 is '-1': its name is the group title
            // and remark a group tag. The rows after it carry num1 as a 0-based ordinal and value1
            // as the stored code. Example: code 'grade_cd' with num1 '5' gives name 등외 and value1
            // 'E'.
            query += " INSERT INTO `animal_trace_option` (`midx`, `main_code`, `code`, `name`, `num1`, `num2`, `value1`, `value2`, `remark`)";
            // part_type maps 선택안함 to N, 지육 to T and 정육 to P, the same letters listed in the
            // part_type column comments.
            query += " VALUES(1, 0, 'part_type', '지육/정육 구분', '-1', '', '', '', 'part_type') ";
            query += " ,(2, 0, 'part_type', '(선택안함)', '0', '', 'N', '', '') ";
            query += " ,(3, 0, 'part_type', '지육', '1', '', 'T', '', '') ";
            query += " ,(4, 0, 'part_type', '정육', '2', '', 'P', '', '') ";
            // grade_cd lists six grades with the single-character value1 codes 1 to 5 and E,
            // fitting the VARCHAR(1) grade_cd of the trace detail tables.
            query += " ,(10, 0, 'grade_cd', '등급', '-1', '', '', '', 'grade_cd') ";
            query += " ,(11, 0, 'grade_cd', '1++', '0', '', '1', '', '') ";
            query += " ,(12, 0, 'grade_cd', '2++', '1', '', '2', '', '') ";
            query += " ,(13, 0, 'grade_cd', '2등급', '2', '', '3', '', '') ";
            query += " ,(14, 0, 'grade_cd', '1등급 이상', '3', '', '4', '', '') ";
            query += " ,(15, 0, 'grade_cd', '2등급 이상', '4', '', '5', '', '') ";
            query += " ,(16, 0, 'grade_cd', '등외', '5', '', 'E', '', '') ";
            // There are two Y/N groups for returns. sale_return_yn labels Y 반품입고 and N 일반반출, while
            // return_yn (midx 90–92) labels Y 반품출고 and N 일반매입. The value1 letters are the same and
            // only the labels differ.
            query += " ,(20, 0, 'sale_return_yn', '반품구분', '-1', '', '', '', 'return_yn') ";
            query += " ,(21, 0, 'sale_return_yn', '반품입고', '0', '', 'Y', '', '') ";
            query += " ,(22, 0, 'sale_return_yn', '일반반출', '1', '', 'N', '', '') ";
            // The place_nm list with value2 '1' (pig) maps 도축장, 가공장 and 판매장 to 503010, 503020 and
            // 503030. 선택안함 maps to '0', the trace masters' column default.
            query += " ,(30, 0, 'place_nm', '매입처유형', '-1', '', '', '', 'place_nm') ";
            query += " ,(31, 0, 'place_nm', '(선택안함)', '0', '', '0', '1', '') ";
            query += " ,(32, 0, 'place_nm', '도축장', '1', '', '503010', '1', '') ";
            query += " ,(33, 0, 'place_nm', '가공장', '2', '', '503020', '1', '') ";
            query += " ,(34, 0, 'place_nm', '판매장', '3', '', '503030', '1', '') ";
            query += " ,(40, 0, 'type_nm', '매입구분', '-1', '', '', '', 'type_nm') ";
            query += " ,(41, 0, 'type_nm', '(선택안함)', '0', '', '0', '', '') ";
            query += " ,(42, 0, 'type_nm', '자체매입분', '1', '', '511010', '', '') ";
            query += " ,(43, 0, 'type_nm', '외부매입분', '2', '', '511020', '', '') ";
            // The lot_type list with value2 '0' (cattle) stores C for a trace number and L for a
            // lot.
            query += " ,(50, 0, 'lot_type', '이력/묶음 구분', '-1', '', '', '', 'lot_type') ";
            query += " ,(51, 0, 'lot_type', '(선택안함)', '0', '', '', '0', 'lot_type') ";
            query += " ,(52, 0, 'lot_type', '이력(소)', '1', '', 'C', '0', '') ";
            query += " ,(53, 0, 'lot_type', '묶음', '2', '', 'L', '0', '') ";
            // The cattle place_nm list (value2 '0') has no header row of its own. Example lookup:
            // code place_nm, value2 '0', num1 '2' selects 가공장 with value1 077010, while the same
            // num1 with value2 '1' gives 503020.
            query += " ,(61, 0, 'place_nm', '(선택안함)', '0', '', '0', '0', 'place_nm') ";
            query += " ,(62, 0, 'place_nm', '도축장', '1', '', '077001', '0', '') ";
            query += " ,(63, 0, 'place_nm', '가공장', '2', '', '077010', '0', '') ";
            query += " ,(64, 0, 'place_nm', '판매장', '3', '', '077020', '0', '') ";
            // The pig lot_type list (value2 '1') stores P for a trace number and L for a lot, so L
            // is shared by both species.
            query += " ,(70, 0, 'lot_type', '(선택안함)', '0', '', '', '1', 'lot_type') ";
            query += " ,(71, 0, 'lot_type', '이력(돼지)', '1', '', 'P', '1', '') ";
            query += " ,(72, 0, 'lot_type', '묶음', '2', '', 'L', '1', '') ";
            // send_yn ordinals start at 1 instead of 0: 신고완료 is num1 1 with Y, and 미신고 is num1 2
            // with N.
            query += " ,(80, 0, 'send_yn', '신고여부', '-1', '', '', '', '') ";
            query += " ,(81, 0, 'send_yn', '신고완료', '1', '', 'Y', '', '') ";
            query += " ,(82, 0, 'send_yn', '미신고', '2', '', 'N', '', '') ";
            query += " ,(90, 0, 'return_yn', '반품구분', '-1', '', '', '', 'return_yn') ";
            query += " ,(91, 0, 'return_yn', '반품출고', '0', '', 'Y', '', '') ";
            query += " ,(92, 0, 'return_yn', '일반매입', '1', '', 'N', '', '') ";
            // main_code 1 begins here. Header rows tagged addEggTrade open the egg trade lists
            // (dealtype, farm_yn, cust_type, egg_use, grade, delivery_yn, del_way), and each
            // value1 is a fixed code string.
            query += " ,(93, 1, 'dealtype', '거래구분', '-1', '', '', '', 'addEggTrade') ";
            // The egg dealtype codes 309001–309003 are six characters, well inside the VARCHAR(50)
            // dealtype of the egg trade tables.
            query += " ,(100, 1, 'dealtype', '입고', '0', '', '309001', '', '') ";
            query += " ,(101, 1, 'dealtype', '출고', '1', '', '309002', '', '') ";
            query += " ,(102, 1, 'dealtype', '폐기', '2', '', '309003', '', '') ";
            query += " ,(110, 1, 'farm_yn', '거래처 농장/사업자 여부', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(111, 1, 'farm_yn', '농장', '0', '', '001', '', '') ";
            query += " ,(112, 1, 'farm_yn', '사업자', '1', '', '002', '', '') ";
            query += " ,(120, 1, 'cust_type', '거래처유형', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(121, 1, 'cust_type', '선택안함', '0', '', '0', '', '') ";
            query += " ,(122, 1, 'cust_type', '산란계 농가', '1', '', '260017', '', '') ";
            query += " ,(123, 1, 'cust_type', '판매업체', '2', '', '260002', '', '') ";
            query += " ,(124, 1, 'cust_type', '식용란수집판매업자', '3', '', '260012', '', '') ";
            query += " ,(125, 1, 'cust_type', '식용란선별포장업자', '4', '', '260013', '', '') ";
            query += " ,(126, 1, 'cust_type', '축산물 가공업', '5', '', '260009', '', '') ";
            query += " ,(127, 1, 'cust_type', '축산물 보관업', '6', '', '260010', '', '') ";
            query += " ,(128, 1, 'cust_type', '축산물 유통전문판매업', '7', '', '260004', '', '') ";
            query += " ,(129, 1, 'cust_type', '알가공업', '8', '', '260006', '', '') ";
            query += " ,(130, 1, 'cust_type', '위탁급식영업', '9', '', '260007', '', '') ";
            query += " ,(131, 1, 'cust_type', '제과점영업', '10', '', '260008', '', '') ";
            query += " ,(132, 1, 'cust_type', '식품접객업', '11', '', '260014', '', '') ";
            query += " ,(133, 1, 'cust_type', '집단급식소 운영자', '12', '', '260015', '', '') ";
            query += " ,(134, 1, 'cust_type', '통신판매업자', '13', '', '260016', '', '') ";
            query += " ,(140, 1, 'egg_use', '계란의 용도', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(141, 1, 'egg_use', '가정용', '0', '', '314001', '', '') ";
            query += " ,(142, 1, 'egg_use', '급식용', '1', '', '314002', '', '') ";
            query += " ,(143, 1, 'egg_use', '가공용', '2', '', '314003', '', '') ";
            query += " ,(144, 1, 'egg_use', '기타', '3', '', '314099', '', '') ";
            query += " ,(150, 1, 'grade', '등급', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(151, 1, 'grade', '1+', '0', '', '313001', '', '') ";
            query += " ,(152, 1, 'grade', '1', '1', '', '313002', '', '') ";
            query += " ,(153, 1, 'grade', '2', '2', '', '313003', '', '') ";
            query += " ,(160, 1, 'delivery_yn', '냉동출하여부', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(161, 1, 'delivery_yn', 'Y', '0', '', 'Y', '', '') ";
            query += " ,(162, 1, 'delivery_yn', 'N', '0', '', 'N', '', '') ";
            query += " ,(170, 1, 'del_way', '폐기방법', '-1', '', '', '', 'addEggTrade') ";
            query += " ,(171, 1, 'del_way', '매몰', '0', '', '316001', '', '') ";
            query += " ,(172, 1, 'del_way', '기타', '1', '', '316099', '', '') ";
            // Groups tagged addTrade serve chicken/duck trade. dealtype appears a second time here
            // with other values (261001, 261002), so code and main_code together still match two
            // groups. Only the header remark or the midx range (93–102 against 180–182) tells them
            // apart.
            query += " ,(180, 1, 'dealtype', '거래유형', '-1', '', '', '', 'addTrade') ";
            query += " ,(181, 1, 'dealtype', '입고', '0', '', '261001', '', '') ";
            query += " ,(182, 1, 'dealtype', '출고', '1', '', '261002', '', '') ";
            query += " ,(190, 1, 'type_nm', '처리구분', '-1', '', '', '', 'addTrade') ";
            query += " ,(191, 1, 'type_nm', '선택안함', '0', '', '0', '', '') ";
            query += " ,(192, 1, 'type_nm', '자체매입', '1', '', '262001', '', '') ";
            query += " ,(193, 1, 'type_nm', '외부매입', '2', '', '262002', '', '') ";
            // The chicken business-type group is named place_nm(chicken), so lookups by code never
            // mix it with the cattle/pig place_nm rows. Several of its value1 codes, such as
            // 260002, also occur in cust_type.
            query += " ,(200, 1, 'place_nm(chicken)', '거래업체구분', '-1', '', '', '', 'addTrade') ";
            query += " ,(201, 1, 'place_nm(chicken)', '선택안함', '0', '', '0', '', '') ";
            query += " ,(202, 1, 'place_nm(chicken)', '포장처리업체(식육포장처리업)', '1', '', '260001', '', '') ";
            query += " ,(203, 1, 'place_nm(chicken)', '판매업체', '2', '', '260002', '', '') ";
            query += " ,(204, 1, 'place_nm(chicken)', '도축업체', '3', '', '260003', '', '') ";
            query += " ,(205, 1, 'place_nm(chicken)', '축산물유통전문판매업', '4', '', '260004', '', '') ";
            query += " ,(206, 1, 'place_nm(chicken)', '식육가공업', '5', '', '260005', '', '') ";
            query += " ,(207, 1, 'place_nm(chicken)', '알가공업', '6', '', '260006', '', '') ";
            query += " ,(208, 1, 'place_nm(chicken)', '위탁급식영업', '7', '', '260007', '', '') ";
            query += " ,(209, 1, 'place_nm(chicken)', '제과점영업', '8', '', '260008', '', '') ";
            query += " ,(210, 1, 'place_nm(chicken)', '축산물가공업', '9', '', '260009', '', '') ";
            query += " ,(211, 1, 'place_nm(chicken)', '축산물보관업', '10', '', '260010', '', '') ";
            query += " ,(212, 1, 'place_nm(chicken)', '축산물운반업', '11', '', '260011', '', '') ";
            query += " ,(213, 1, 'place_nm(chicken)', '식용란수집판매업자', '12', '', '260012', '', '') ";
            query += " ,(214, 1, 'place_nm(chicken)', '식용란선별포장업자', '13', '', '260013', '', '') ";
            query += " ,(215, 1, 'place_nm(chicken)', '식품접객업', '14', '', '260014', '', '') ";
            query += " ,(216, 1, 'place_nm(chicken)', '집단급식소운영자', '15', '', '260015', '', '') ";
            query += " ,(217, 1, 'place_nm(chicken)', '통신판매업자', '16', '', '260016', '', '') ";
            // corp_type lists 개인, 개인사업자 and 법인 with six-digit codes, within the 20-character
            // customers.corp_type column.
            query += " ,(220, 1, 'corp_type', '거래처사업자유형', '-1', '', '', '', 'addTrade') ";
            query += " ,(221, 1, 'corp_type', '선택안함', '0', '', '0', '', '') ";
            query += " ,(222, 1, 'corp_type', '개인', '1', '', '018001', '', '') ";
            query += " ,(223, 1, 'corp_type', '개인사업자', '2', '', '018002', '', '') ";
            query += " ,(224, 1, 'corp_type', '법인', '3', '', '018003', '', '') ";
            // Under main_code 2, return_yn codes '1' for normal and '2' for return match the
            // rtngudse comment (1 일반, 2 반품) on the trace detail tables. The name return_yn also
            // exists under main_code 0 with Y/N values, so main_code is needed to pick this list.
            query += " ,(230, 2, 'return_yn', '반품구분', '-1', '', '', '', '') ";
            query += " ,(231, 2, 'return_yn', '정상', '0', '', '1', '', '') ";
            query += " ,(232, 2, 'return_yn', '반품', '1', '', '2', '', '') ";
            query += " ,(240, 2, 'deal_type', '거래구분', '-1', '', '', '', 'deal_type') ";
            query += " ,(241, 2, 'deal_type', '매입', '0', '', '1', '', '')  ";
            query += " ,(242, 2, 'deal_type', '정비', '1', '', '2', '', ''); ";

            // After this insert the highest midx is 242, so an insert without a midx would get
            // 243.
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion





            #region 매출
            query = "";
            // Sale master, built column for column like animal_trace_buy_m but without type_nm and
            // with an INT(4) animal_type. It pairs with animal_trace_sale_d the same way the
            // purchase tables pair.
            query += "CREATE TABLE `animal_trace_sale_m` ( ";
            query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT, ";
            query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드', ";
            query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드', ";
            query += "	`ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처 코드', ";
            query += "	`refno` VARCHAR(50) NOT NULL COMMENT '사업장관리번호' COLLATE 'utf8_general_ci', ";
            query += "	`part_type` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '지육/정육구분' COLLATE 'utf8_general_ci', ";
            query += "	`ymd` VARCHAR(8) NOT NULL COMMENT '매입일자' COLLATE 'utf8_general_ci', ";
            query += "	`return_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '반품여부' COLLATE 'utf8_general_ci', ";
            query += "	`corp_no` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '반출처사업자등록번호' COLLATE 'utf8_general_ci', ";
            query += "	`corp_nm` VARCHAR(200) NOT NULL COMMENT '반출처상호' COLLATE 'utf8_general_ci', ";
            query += "	`corp_owner_nm` VARCHAR(50) NOT NULL COMMENT '반출처대표명' COLLATE 'utf8_general_ci', ";
            query += "	`corp_tel` VARCHAR(50) NOT NULL COMMENT '반출처연락처' COLLATE 'utf8_general_ci', ";
            query += "	`corp_Addr` VARCHAR(200) NOT NULL COMMENT '반출처 주소' COLLATE 'utf8_general_ci', ";
            query += "	`place_nm` VARCHAR(20) NOT NULL DEFAULT '0' COMMENT '반출처유형' COLLATE 'utf8_general_ci', ";
            query += "	`totWeight` DOUBLE NOT NULL DEFAULT '0' COMMENT '총중량', ";
            // animal_type here, per its comment, is 0 cattle, 1 pig, 3 imported cattle and 4
            // imported pig. animal_trace_buy_m uses 2 and 3 for the imported kinds, so a value
            // copied from a purchase row to a sale row needs mapping.
            query += "	`animal_type` INT(4) NOT NULL DEFAULT '0' COMMENT '소/돼지 구분 (소 : 0 돼지 : 1 수입 소 : 3, 수입 돼지 : 4)', ";
            query += "	PRIMARY KEY (`midx`) USING BTREE, ";
            // These index names repeat those of animal_trace_buy_m, which MySQL allows because
            // index names are per table. InnoDB foreign-key constraint names must be unique across
            // the schema, so the constraints below use the animal_trace_sale_m__ prefix instead.
            query += "	INDEX `fk_animal_trace_m__pcode` (`pcode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__ocode` (`ocode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__scode` (`scode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_m__ccode` (`ccode`) USING BTREE, ";
            query += "	CONSTRAINT `animal_trace_sale_m__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `animal_trace_sale_m__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `animal_trace_sale_m__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `animal_trace_sale_m__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            query += "COMMENT='축산물이력 매입정보' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            query += "ROW_FORMAT=COMPACT ";
            // AUTO_INCREMENT=4 sets the counter. Inserting the explicit midx 1 below leaves it
            // where it is, so the first generated sale midx is 4.
            query += "AUTO_INCREMENT=4 ";
            query += ";";
            GVar.Db.ExecuteNonQuerySilent(query);
            // 기초 데이터 삽입
            query = "";
            // Seeds sale master midx 1 under the same four code-1 foreign keys as the purchase
            // seed row.
            query = "INSERT into animal_trace_sale_m (midx, pcode, scode, ocode, ccode) VALUES (1,1,1,1,1)";
            GVar.Db.ExecuteNonQuerySilent(query);

            query = "";
            // Sale detail, matching animal_trace_buy_d column for column plus process_no, with its
            // constraints renamed to the animal_trace_sale_d__ prefix.
            query += "CREATE TABLE `animal_trace_sale_d` ( ";
            query += "	`midx` INT(11) NOT NULL, ";
            query += "	`seq` INT(11) NOT NULL COMMENT '축산이력 처리순번', ";
            query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드', ";
            query += "	`lot_type` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '이력/묶음구분명' COLLATE 'utf8_general_ci', ";
            query += "	`lot_no` VARCHAR(15) NOT NULL COMMENT '묶음번호' COLLATE 'utf8_general_ci', ";
            query += "	`animal_no` VARCHAR(12) NOT NULL COMMENT '이력번호' COLLATE 'utf8_general_ci', ";
            query += "	`but_chery_no` VARCHAR(4) NOT NULL DEFAULT '0' COMMENT '도체번호' COLLATE 'utf8_general_ci', ";
            query += "	`part_cd` VARCHAR(6) NOT NULL COMMENT '부위코드' COLLATE 'utf8_general_ci', ";
            query += "	`part_nm` VARCHAR(50) NOT NULL COMMENT '부위명' COLLATE 'utf8_general_ci', ";
            query += "	`weight` DOUBLE NOT NULL DEFAULT '0' COMMENT '중량', ";
            query += "	`grade_cd` VARCHAR(1) NOT NULL COMMENT '등급' COLLATE 'utf8_general_ci', ";
            query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            query += "	`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            query += "	`del` INT(11) NOT NULL DEFAULT '0' COMMENT '삭제한 자료 ( 0 : 삭제 안함, 1: 삭제함)', ";
            query += "	`send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci', ";
            query += "	`data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시', ";
            query += "	`data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자', ";
            query += "	`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입 3: 재고조정입고, 4:생산입고', ";
            query += "	`slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호', ";
            query += "	`slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번', ";
            // process_no is the one extra sale-side field: up to 30 characters, defaulting to
            // empty.
            query += "	`process_no` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '가공식별번호' COLLATE 'utf8_general_ci', ";
            query += "	`delng_chitno` VARCHAR(6) NOT NULL DEFAULT '' COMMENT '거래전표번호(수입축산물)' COLLATE 'utf8_general_ci', ";
            query += "	`bcnc_manageno` VARCHAR(11) NOT NULL DEFAULT '' COMMENT '거래처관리번호(사업자등록번호 or 인허가번호, 수입축산물)' COLLATE 'utf8_general_ci', ";
            query += "	`rtngudse` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '반품구분(1: 일반 , 2 : 반품, 수입축산물)', ";
            query += "	`sn` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '일련번호 (1로 고정할것 , 수입축산물)', ";
            query += "	`productse` TINYINT(2) NOT NULL DEFAULT '1' COMMENT '부품구분(1: 제품, 2 : 원료육 , 수입축산물)', ";
            query += "	`delng_boxqy` INT(11) NOT NULL DEFAULT '0' COMMENT '거래박스수량 (수입축산물)', ";
            query += "	PRIMARY KEY (`midx`, `seq`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_d__ocode` (`ocode`) USING BTREE, ";
            query += "	INDEX `fk_animal_trace_d__scode` (`scode`) USING BTREE, ";
            query += "	INDEX `slip_midx_slip_seq` (`slip_midx`, `slip_seq`) USING BTREE, ";
            query += "	CONSTRAINT `animal_trace_sale_d__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            // midx must name an existing sale master, and deleting a master that still has details
            // is refused.
            query += "	CONSTRAINT `animal_trace_sale_d__midx` FOREIGN KEY (`midx`) REFERENCES   `animal_trace_sale_m` (`midx`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += "	CONSTRAINT `animal_trace_sale_d__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            query += "COMMENT='축산물이력 부위정보' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            query += "ROW_FORMAT=COMPACT ";
            query += ";";
            GVar.Db.ExecuteNonQuerySilent(query);

            // 기초 데이터 삽입
            query = "";
            // Detail (1, 1) under the seeded sale master. Because of animal_trace_sale_d__midx it
            // must come after the master seed insert.
            query = "INSERT into animal_trace_sale_d (midx,seq, scode, ocode) VALUES (1,1,1,1)";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion


            #endregion
            #region 계란거래신고 입고/출고
            #region 입고
            query = "";
            // Egg receipt report. Unlike the cattle/pig trace tables there is no master/detail
            // split: one row carries the whole report, with egg counts per size class.
            query += "CREATE TABLE `animal_egg_trade_buy` (";
            query += " `midx` INT(11) NOT NULL AUTO_INCREMENT, ";
            query += " `pcode` INT(11) NOT NULL COMMENT '부품코드', ";
            query += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드', ";
            query += " `ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드', ";
            // dealtype allows 50 characters, wider than the six-digit codes the egg dealtype
            // option group supplies.
            query += " `dealtype` VARCHAR(50) NOT NULL COMMENT '거래유형' COLLATE 'utf8_general_ci', ";
            query += " `dealdate` VARCHAR(8) NOT NULL COMMENT '입고/출고일자' COLLATE 'utf8_general_ci', ";
            query += " `animal_no` VARCHAR(15) NOT NULL COMMENT '이력(묶음)번호' COLLATE 'utf8_general_ci', ";
            // egg_use, grade_cd and del_way are INT. The matching option groups (egg_use, grade,
            // del_way) hold all-digit value1 codes, so those codes convert to these columns.
            query += " `egg_use` INT(11) NOT NULL COMMENT '계란용도', ";
            query += " `spawn_date` VARCHAR(8) NOT NULL COMMENT '산란일자' COLLATE 'utf8_general_ci', ";
            // Counts per size class, from 왕란 to 소란 plus 기타, are separate INT columns with no
            // defaults, so every insert must give all six.
            query += " `king_egg` INT(11) NOT NULL COMMENT '왕란', ";
            query += " `special_egg` INT(11) NOT NULL COMMENT '특란', ";
            query += " `big_egg` INT(11) NOT NULL COMMENT '대란', ";
            query += " `middle_egg` INT(11) NOT NULL COMMENT '중란', ";
            query += " `small_egg` INT(11) NOT NULL COMMENT '소란', ";
            query += " `etc` INT(11) NOT NULL COMMENT '기타', ";
            query += " `grade_cd` INT(11) DEFAULT '0'  COMMENT '등급', ";
            // delivery_yn is one character defaulting to N. shelf_life and del_etc are nullable
            // and have no default.
            query += " `delivery_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '냉장출하여부' COLLATE 'utf8_general_ci', ";
            query += " `shelf_life` VARCHAR(8) COMMENT '유통기한' COLLATE 'utf8_general_ci', ";
            query += " `del_way` INT(11) DEFAULT '0' COMMENT '폐기방법', ";
            query += " `del_etc` VARCHAR(1000) COMMENT '폐기기타사유' COLLATE 'utf8_general_ci', ";
            // report_no defaults to empty until a report serial number is stored.
            query += " `report_no` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '신고일련번호', ";
            query += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            query += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            query += " `send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci', ";
            query += " `data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시', ";
            query += " `data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자', ";
            query += " `slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입, 3: 재고조정입고, 4:생산입고)', ";
            query += " `slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호', ";
            query += " `slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번', ";
            // Unlike the trace detail tables, this table has no del flag column.
            query += " PRIMARY KEY (`midx`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_buy__pcode` (`pcode`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_buy__ocode` (`ocode`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_buy__scode` (`scode`) USING BTREE, ";
            query += " INDEX `slip_midx_slip_seq` (`slip_midx`,`slip_seq`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_buy__ccode` (`ccode`) USING BTREE, ";
            query += " CONSTRAINT `fk_animal_egg_trade_buy__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_buy__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_buy__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_buy__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            query += "COMMENT='계란거래신고(입고)' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            GVar.Db.ExecuteNonQuerySilent(query);
            query = "";
            // Chicken/duck packaging receipt report: one row per report holding weight and head
            // count. It has the same report-status, slip-link and foreign-key layout as the egg
            // tables, plus a del flag.
            query += "    CREATE TABLE `animal_trade_buy` (";
            query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT,";
            query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드',";
            query += "	`ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드',";
            // dealtype and type_nm are six characters, the length of the addTrade option codes
            // such as 261001 and 262001.
            query += "	`dealtype` VARCHAR(6) NOT NULL COMMENT '거래유형' COLLATE 'utf8_general_ci',";
            query += "	`type_nm` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '처리구분' COLLATE 'utf8_general_ci',";
            query += "	`animal_no` VARCHAR(15) NOT NULL COMMENT '이력(묶음)번호' COLLATE 'utf8_general_ci',";
            query += "	`dealdate` VARCHAR(8) NOT NULL COMMENT '입고/출고일자' COLLATE 'utf8_general_ci',";
            query += "	`weight` DOUBLE NOT NULL COMMENT '중량',";
            // qty counts animals but is a DOUBLE defaulting to 0, while weight has no default and
            // must be supplied.
            query += "	`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '개체수',";
            query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            query += "	`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            query += "	`del` INT(11) NOT NULL DEFAULT '0' COMMENT '삭제한 자료 ( 0 : 삭제 안함, 1: 삭제함)',";
            query += "	`send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci',";
            query += "	`data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시',";
            query += "	`data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자',";
            query += "	`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입 3: 재고조정입고, 4:생산입고',";
            query += "	`slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호',";
            query += "	`slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번',";
            query += "	PRIMARY KEY(`midx`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_buy__pcode` (`pcode`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_buy__ocode` (`ocode`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_buy__scode` (`scode`) USING BTREE,";
            query += "   INDEX `slip_midx_slip_seq` (`slip_midx`, `slip_seq`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_buy__ccode` (`ccode`) USING BTREE,";
            query += "   CONSTRAINT `fk_animal_trade_buy__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += "  CONSTRAINT `fk_animal_trade_buy__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += " CONSTRAINT `fk_animal_trade_buy__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += "CONSTRAINT `fk_animal_trade_buy__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT )";
            // The C# escapes put a CR LF pair inside the table comment text. The following parts
            // are appended with no separating space; MySQL still splits the tokens, because a
            // closing quote or parenthesis ends each one.
            query += "COMMENT = '닭오리 포장입고신고\r\n'";
            query += "COLLATE = 'utf8_general_ci'";
            query += "ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region 출고
            query = "";
            // Chicken/duck packaging shipment report, with the same columns as animal_trade_buy
            // and its own index and constraint names.
            query += " CREATE TABLE `animal_trade_sale` (";
            query += " `midx` INT(11) NOT NULL AUTO_INCREMENT,";
            query += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            query += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            query += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드',";
            query += " `ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드',";
            query += " `dealtype` VARCHAR(6) NOT NULL COMMENT '거래유형' COLLATE 'utf8_general_ci',";
            query += " `type_nm` VARCHAR(6) NOT NULL DEFAULT '0' COMMENT '처리구분' COLLATE 'utf8_general_ci',";
            query += " `animal_no` VARCHAR(15) NOT NULL COMMENT '이력(묶음)번호' COLLATE 'utf8_general_ci',";
            query += " `dealdate` VARCHAR(8) NOT NULL COMMENT '입고/출고일자' COLLATE 'utf8_general_ci',";
            query += " `weight` DOUBLE NOT NULL COMMENT '중량',";
            query += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '개체수',";
            query += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            query += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            query += " `del` INT(11) NOT NULL DEFAULT '0' COMMENT '삭제한 자료 ( 0 : 삭제 안함, 1: 삭제함)',";
            query += " `send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci',";
            query += " `data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시',";
            query += " `data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자',";
            query += " `slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입 3: 재고조정입고, 4:생산입고',";
            query += " `slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호',";
            query += " `slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번',";
            query += " PRIMARY KEY(`midx`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_sale__pcode` (`pcode`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_sale__ocode` (`ocode`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_sale__scode` (`scode`) USING BTREE,";
            query += "   INDEX `fk_animal_trade_sale__ccode` (`ccode`) USING BTREE,";
            query += "   INDEX `slip_midx_slip_seq` (`slip_midx`, `slip_seq`) USING BTREE,";
            query += "   CONSTRAINT `fk_animal_trade_sale__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += "  CONSTRAINT `fk_animal_trade_sale__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += " CONSTRAINT `fk_animal_trade_sale__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += " CONSTRAINT `fk_animal_trade_sale__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT)";
            query += " COMMENT = '닭오리 포장 출고신고\r\n'";
            query += " COLLATE = 'utf8_general_ci'";
            query += " ENGINE = InnoDB;";
            GVar.Db.ExecuteNonQuerySilent(query);
            query = "";
            // Egg shipment report, with the same columns as animal_egg_trade_buy. Its constraint
            // names use the fk_animal_egg_trade_sale__ prefix so they stay unique in the schema.
            query += "CREATE TABLE `animal_egg_trade_sale` (";
            query += " `midx` INT(11) NOT NULL AUTO_INCREMENT, ";
            query += " `pcode` INT(11) NOT NULL COMMENT '부품코드', ";
            query += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드', ";
            query += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드', ";
            query += " `ccode` INT(11) NOT NULL DEFAULT '1' COMMENT '거래처코드', ";
            query += " `dealtype` VARCHAR(50) NOT NULL COMMENT '거래유형' COLLATE 'utf8_general_ci', ";
            query += " `dealdate` VARCHAR(8) NOT NULL COMMENT '입고/출고일자' COLLATE 'utf8_general_ci', ";
            query += " `animal_no` VARCHAR(15) NOT NULL COMMENT '이력(묶음)번호' COLLATE 'utf8_general_ci', ";
            query += " `egg_use` INT(11) NOT NULL COMMENT '계란용도', ";
            query += " `spawn_date` VARCHAR(8) NOT NULL COMMENT '산란일자' COLLATE 'utf8_general_ci', ";
            query += " `king_egg` INT(11) NOT NULL COMMENT '왕란', ";
            query += " `special_egg` INT(11) NOT NULL COMMENT '특란', ";
            query += " `big_egg` INT(11) NOT NULL COMMENT '대란', ";
            query += " `middle_egg` INT(11) NOT NULL COMMENT '중란', ";
            query += " `small_egg` INT(11) NOT NULL COMMENT '소란', ";
            query += " `etc` INT(11) NOT NULL COMMENT '기타', ";
            query += " `grade_cd` INT(11) DEFAULT '0'  COMMENT '등급', ";
            query += " `delivery_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '냉장출하여부' COLLATE 'utf8_general_ci', ";
            query += " `shelf_life` VARCHAR(8) COMMENT '유통기한' COLLATE 'utf8_general_ci', ";
            query += " `del_way` INT(11) DEFAULT '0' COMMENT '폐기방법', ";
            query += " `del_etc` VARCHAR(1000) COMMENT '폐기기타사유' COLLATE 'utf8_general_ci', ";
            query += " `report_no` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '신고일련번호', ";
            query += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시', ";
            query += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자', ";
            query += " `send_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '제출(신고)여부(Y:신고, N:미신고)' COLLATE 'utf8_general_ci', ";
            query += " `data_sended` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '제출(신고)일시', ";
            query += " `data_sender` INT(11) NOT NULL DEFAULT '0' COMMENT '제출(신고)자', ";
            query += " `slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표 구분(0:임의생성, 1:기초재고, 2 : 매입, 3: 재고조정입고, 4:생산입고)', ";
            query += " `slip_midx` INT(11) NOT NULL COMMENT '전표 마스터번호', ";
            query += " `slip_seq` INT(11) UNSIGNED NOT NULL DEFAULT '0' COMMENT '전표 순번', ";
            query += " PRIMARY KEY (`midx`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_sale__pcode` (`pcode`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_sale__ocode` (`ocode`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_sale__scode` (`scode`) USING BTREE, ";
            query += " INDEX `slip_midx_slip_seq` (`slip_midx`,`slip_seq`) USING BTREE, ";
            query += " INDEX `fk_animal_trade_buy__ccode` (`ccode`) USING BTREE, ";
            query += " CONSTRAINT `fk_animal_egg_trade_sale__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_sale__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_sale__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            query += " CONSTRAINT `fk_animal_egg_trade_sale__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT ";
            query += ") ";
            query += "COMMENT='계란거래신고(출고)' ";
            query += "COLLATE='utf8_general_ci' ";
            query += "ENGINE=InnoDB ";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #endregion
            #region 축산물 재고

            query = "";
            // Per-lot stock ledger: each row is one receipt of a product into an office and
            // storehouse, optionally tied to a trace number, with the quantity first received and
            // the quantity still left. Storehouse moves, sale lines and purchase lines point at
            // its midx.
            query += " CREATE TABLE `animal_stock` ( ";
            query += " 	`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호', ";
            // dealdate is a real DATE here, unlike the eight-character text dates of the trace
            // tables.
            query += " 	`dealdate` DATE NOT NULL COMMENT '입고일자',";
            query += " 	`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            query += " 	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            query += " 	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            // animal_no is nullable, so stock rows can exist without a trace number. It is indexed
            // for lookup by trace number.
            query += " 	`animal_no` VARCHAR(20) NULL DEFAULT NULL COMMENT '축산물이력번호' COLLATE 'utf8_general_ci',";
            // f_qty keeps the quantity at receipt and c_qty the quantity remaining, per the
            // comments. Both default to 0.
            query += " 	`f_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '최초입고수량',";
            query += " 	`c_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '현수량',";
            // in_type marks where the receipt came from: 0 opening stock, 1 purchase, 2 storehouse
            // move, per the comment, whose trailing dots leave room for more kinds.
            query += " 	`in_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입고구분[0:기초, 1:매입, 2:창고이동...]',";
            // link_key_mast and link_key_det hold the text keys of the source record's master and
            // detail, empty where there is none. Both are indexed so the stock row can be found
            // from its source.
            query += " 	`link_key_mast` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_mast(툭정자료는 없음)' COLLATE 'utf8_general_ci',";
            query += " 	`link_key_det` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_det(특정자료는 없음)' COLLATE 'utf8_general_ci',";
            // data_updated is refreshed on every row change through ON UPDATE CURRENT_TIMESTAMP.
            query += " 	`data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            query += " 	PRIMARY KEY(`midx`) USING BTREE,";
            query += "    INDEX `fk_animal_stock__ocode` (`ocode`) USING BTREE,";
            query += "    INDEX `fk_animal_stock__pcode` (`pcode`) USING BTREE,";
            query += "    INDEX `fk_animal_stock__scode` (`scode`) USING BTREE,";
            query += "    INDEX `idx_animal_stock__dealdate` (`dealdate`) USING BTREE,";
            query += "    INDEX `idx_animal_stock__animal_no` (`animal_no`) USING BTREE,";
            query += "    INDEX `idx_animal_stock__link_key_mast` (`link_key_mast`) USING BTREE,";
            query += "    INDEX `idx_animal_stock__link_key_det` (`link_key_det`) USING BTREE,";
            // Constraint names for this table use the fk_animal_stock__ prefix. Code changes in
            // offices, products and storehouses cascade here, and deleting a referenced one is
            // refused.
            query += "    CONSTRAINT `fk_animal_stock__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += "   CONSTRAINT `fk_animal_stock__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            query += "  CONSTRAINT `fk_animal_stock__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            query += " )";
            query += " COMMENT = '[축산물]제품 입고내역'";
            query += " COLLATE = 'utf8_general_ci'";
            query += " ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuerySilent(query);
            #region stock_move_animal
            query = "";
            // Links a storehouse move to the stock lots it draws from: one row per move, product
            // and lot slot.
            query += " CREATE TABLE `stock_move_animal` ( ";
            query += "	`midx` INT(11) NOT NULL COMMENT '재고이동마스터',";
            query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            query += "	`animal_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '이력번호순번',";
            query += "	`animal_no` VARCHAR(20) NULL DEFAULT NULL COMMENT '출산물 이력번호' COLLATE 'utf8_general_ci',";
            query += "	`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            query += "	`animal_midx` INT(11) NULL DEFAULT NULL COMMENT '이력번호 입고KEY',";
            query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            // The primary key (midx, pcode, animal_seq) lets one product in one move hold several
            // rows, one per animal_seq. For example, product 5 in move 10 taken from two lots
            // would be rows (10, 5, 1) and (10, 5, 2).
            query += "	PRIMARY KEY(`midx`, `pcode`, `animal_seq`) USING BTREE,";
            query += "   INDEX `fk_stock_move_animal__pcode` (`pcode`) USING BTREE,";
            query += "   INDEX `fk_stock_move_animal_midx` (`animal_midx`) USING BTREE,";
            // References stock_move.nidx, so a stock_move table with that column must already
            // exist. Deleting the move deletes these rows.
            query += "   CONSTRAINT `fk_stock_move_animal__midx` FOREIGN KEY(`midx`) REFERENCES `stock_move` (`nidx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            query += "  CONSTRAINT `fk_stock_move_animal__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            // animal_midx is nullable. When it is set, deleting the referenced animal_stock row
            // also deletes this link row.
            query += " CONSTRAINT `fk_stock_move_animal_animal_midx` FOREIGN KEY(`animal_midx`) REFERENCES `animal_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            query += ")";
            query += "COMMENT = '[축산물이력제]제품 창고이동내역'";
            query += "COLLATE = 'utf8_general_ci'";
            query += "ENGINE = InnoDB;";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region sale_d_animal
            query = "";
            // Links a sale line to the stock lots it was filled from. It is structured like
            // stock_move_animal but keyed to a sale_d line.
            query += "    CREATE TABLE `sale_d_animal` (";
            query += "	`midx` INT(11) NOT NULL COMMENT '마스터번호',";
            query += "	`seq` INT(11) NOT NULL COMMENT '디테일순번',";
            query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드',";
            query += "	`animal_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '이력번호 순번',";
            query += "	`animal_no` varchar(20) NOT NULL COMMENT '축산물 이력번호',";
            query += "	`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            query += "	`animal_midx` INT(11) NULL DEFAULT NULL COMMENT '이력번호입고KEY',";
            query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            // The primary key (midx, seq, pcode, animal_seq) allows several rows per sale line and
            // product, one per animal_seq.
            query += "	PRIMARY KEY(`midx`, `seq`, `pcode`, `animal_seq`) USING BTREE,";
            query += "   INDEX `fk_sale_d_animal__pcode` (`pcode`) USING BTREE,";
            query += "   INDEX `fk_sale_d_animal__midx` (`animal_midx`) USING BTREE,";
            // Composite foreign key to sale_d (midx, seq): sale_d needs an index starting with
            // those two columns. Deleting a sale line removes its rows here.
            query += "   CONSTRAINT `fk_sale_d_animal__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            query += "  CONSTRAINT `fk_sale_d_animal__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            // Deleting an animal_stock row removes its links here, the same cascade as on
            // stock_move_animal.
            query += " CONSTRAINT `fk_sale_d_animal__animal_midx` FOREIGN KEY(`animal_midx`) REFERENCES `animal_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            query += ")";
            query += "COMMENT = '[축산물이력제]제품 정비내역'";
            query += "COLLATE = 'utf8_general_ci'";
            query += "ENGINE = InnoDB;";
            GVar.Db.ExecuteNonQuerySilent(query);
            #endregion
            #region buy_d, sale_d 중복재고 처리 모듈추가 첨부
            query = "";
            // Adds trace columns to purchase lines: the trace number and a nullable link to the
            // animal_stock row. It must run after animal_stock is created, since its new
            // constraint references that table.
            query += "ALTER TABLE `buy_d`";
            query += "ADD COLUMN `animal_no` VARCHAR(20) NULL DEFAULT NULL COMMENT '축산물이력번호',";
            query += "ADD COLUMN `animal_midx` INT(11) NULL DEFAULT NULL COMMENT '축산물 입고KEY',";
            // ON DELETE RESTRICT here, unlike the CASCADE on the move and sale link tables. An
            // animal_stock row that a purchase line points at cannot be deleted until that line's
            // animal_midx is cleared or the line is removed.
            query += "ADD CONSTRAINT `fk_buy_d__animal_midx` FOREIGN KEY(`animal_midx`) REFERENCES `animal_stock` (`midx`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(query); 

            query = "";
            // sale_d only gains animal_no. Its links to individual stock rows live in
            // sale_d_animal.
            query = "ALTER TABLE `sale_d` ADD COLUMN `animal_no` VARCHAR(20) NULL DEFAULT NULL COMMENT '축산물이력번호'";
            GVar.Db.ExecuteNonQuerySilent(query);

            #endregion

            #endregion
            // Returns true regardless of what happened above, so callers cannot learn from it
            // whether any step was rejected.
            return true;
        }
        #endregion
    }
}
