/*
 * Creates the production module's tables and seed rows with MySQL-style DDL. Each statement is
 * built in one reused sql string and handed to GVar.Db.ExecuteNonQuery in a fixed order. The order
 * matters: each lookup table, and the code-0 or default row its dependants point at, comes before
 * any table whose foreign key or column default refers to it. The tables product_m, employees,
 * customers, offices, storehouses and makeline_m are referenced here but not created, so they must
 * already exist. Partway through, an information_schema check for bomlist returns true early and
 * skips the rest; otherwise the method registers ten screen permission entries through
 * UpdateAuthorityItem and returns true.
 */
using System.Windows;
using System.Windows.Controls;

using MjWpfForms.ZipCode;

using ZalneVia;
using ZalneVia.DB;
using ZalneVia.Email;

namespace Fenvonix {
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window {

        // 생산모듈 업데이트
        private bool DBUpdate_Prod() {
            // A single string is rebuilt for every statement. Each block must begin with a plain
            // assignment, either sql = "" or sql = "CREATE ...", before any += appends. Otherwise
            // the previous statement's text would stay in front of the new one and both would be
            // sent as one malformed command.
            string sql = "";

            #region 생산계획 및 생산실적, 대시보드에서 사용하는 테이블들

            // 생산공정카테고리
            sql = "";
            // The process table comes first because equip, prod_order, prod_result, bomlist and
            // bomlist_link all declare foreign keys on its code column. InnoDB rejects a foreign
            // key whose referenced table does not exist yet, unless foreign key checks are
            // switched off.
            sql += " CREATE TABLE `mft_process_m` (";
            // code is AUTO_INCREMENT, but the seed below supplies codes 1 to 4 explicitly. InnoDB
            // then continues from the highest value, so the next row inserted without a code gets
            // 5.
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '공정카테고리명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '숨김여부',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // data_updated is set and refreshed by the server on every row change. data_created is
            // a DATETIME with no default, so inserts must supply it, and the seeds in this method
            // pass NOW(). Every table this method creates carries this same four-column audit set.
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '생산공정카테고리'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            // Nothing is checked after execution here; the next statement runs straight away, and
            // its seed rows depend on this table existing.
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            sql += "INSERT INTO mft_process_m (code, name,data_created,data_creator)";
            // Seeds four process rows in one multi-row insert. Code 2 is the column default for
            // rout_code in equip, prod_order and prod_result, and code 1 is the default for
            // mft_code in bomlist and bomlist_link. Rows that rely on those defaults pass their
            // foreign keys only because these rows exist. data_updater is omitted and falls back
            // to 0, and data_creator is 1 on each row.
            sql += " VALUES ( 1 , '미정',NOW(),1),( 2 , '디핑',NOW(),1) ,( 3 , '컷팅',NOW(),1) ,( 4 , '검사',NOW(),1)";
            GVar.Db.ExecuteNonQuery(sql);

            #region 설비관리 테이블
            // 설비 분류
            sql = "";
            // Unlike the process table, code here is not auto-incremented, so every insert must
            // choose its own code. The seed below fills code 0.
            sql += "CREATE TABLE `equip_category` (";
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '분류명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '설비 분류'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 설비분류 초기레코드
            sql = "INSERT INTO `equip_category` (`code`, `name`, `data_created`, `data_updated`) VALUES('0', '미지정', NOW(), NOW())";
            // Row 0 must exist before the equip seed and before any equipment insert that leaves
            // equip_cate_code at its default of 0. The quoted '0' is converted to an integer by
            // the server.
            GVar.Db.ExecuteNonQuery(sql);

            // 설비 정보 테이블
            sql = "";
            // Created after equip_category and mft_process_m because its foreign keys point at
            // both. It also points at employees, which this method does not create.
            sql += "CREATE TABLE `equip` (";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '코드',";
            // equip_code2 is the text code with a unique index. A second equipment row with the
            // same equip_code2 is rejected as a duplicate, and values are limited to 15
            // characters. The seed row below takes '0'.
            sql += " `equip_code2` VARCHAR(15) NOT NULL COMMENT '설비코드',";
            sql += " `equip_name` VARCHAR(20) NOT NULL COMMENT '설비명',";
            // The default of 0 resolves to the equip_category row seeded just above.
            sql += " `equip_cate_code` INT(11) NOT NULL DEFAULT '0',";
            // The default of 2 resolves to the second process row seeded earlier. An equipment
            // insert that omits rout_code is therefore tied to that process.
            sql += " `rout_code` INT(11) NOT NULL DEFAULT '2' COMMENT '공정코드',";
            sql += " `equip_gbn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '설비구분',";
            sql += " `equip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '설비타입',";
            sql += " `buy_dt` DATETIME NULL DEFAULT NULL COMMENT '구입일자',";
            sql += " `disuse_dt` DATETIME NULL DEFAULT NULL COMMENT '폐기일자',";
            sql += " `equip_model` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '설비모델',";
            sql += " `equip_no` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '제조번호',";
            // equip_man defaults to 0 under a foreign key to employees. A row that leaves it out,
            // such as the seed below, passes the key only if employees holds a row with code 0.
            sql += " `equip_man` INT(11) NOT NULL DEFAULT '0' COMMENT '설비관리자',";
            sql += " `remark` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '입력일',";
            // This table spells the creator column data_creater, while the other tables use
            // data_creator. The seed insert below uses this spelling, and any query on equip must
            // use it too.
            sql += " `data_creater` INT(11) NOT NULL DEFAULT '0' COMMENT '입력자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '수정일',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '수정자',";
            sql += " PRIMARY KEY(`equip_code`),";
            sql += " UNIQUE INDEX `equip_code2` (`equip_code2`),";
            sql += " INDEX `idx_equip__rout_code` (`rout_code`),";
            sql += " INDEX `idx_equip__equip_man` (`equip_man`),";
            sql += " INDEX `fk_equip__equip_cate_code` (`equip_cate_code`),";
            // RESTRICT stops a category, manager or process from being deleted while equipment
            // still uses it. CASCADE on update rewrites equip rows when one of those codes is
            // renumbered.
            sql += " CONSTRAINT `fk_equip__equip_cate_code` FOREIGN KEY(`equip_cate_code`) REFERENCES `equip_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_equip__equip_man` FOREIGN KEY(`equip_man`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_equip__rout_code` FOREIGN KEY(`rout_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '설비 정보 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 설비 정보 초기 데이터
            sql = "";
            // The placeholder equipment row 0 takes category 0, the default process 2 and the
            // default manager 0. It gives later equipment-keyed tables a code-0 row to reference.
            sql += "INSERT INTO `equip` (`equip_code`, `equip_code2`, `equip_name`, `equip_cate_code`, `data_created`, `data_creater`, `data_updater`) ";
            sql += " VALUES(0, '0', '미지정', 0, NOW(), '1', '1')";
            GVar.Db.ExecuteNonQuery(sql);

            // 품목별 생산설비
            sql = "";
            // Links products to the equipment that makes them. It is created after equip and
            // depends on product_m already existing.
            sql += "CREATE TABLE `product_equip` (";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '설비코드',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // With the composite key, a product and equipment pair can be stored only once.
            // Inserting the pair (5, 3) a second time fails with a duplicate key, while (5, 4) is
            // a separate row.
            sql += " PRIMARY KEY(`pcode`, `equip_code`),";
            sql += " INDEX `fk_product_equip__pcode` (`pcode`),";
            sql += " INDEX `fk_product_equip__equip_code` (`equip_code`),";
            // Both foreign keys cascade on delete, so removing either a product or an equipment
            // row also removes its links here.
            sql += " CONSTRAINT `fk_product_equip__equip_code` FOREIGN KEY(`equip_code`) REFERENCES `equip` (`equip_code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_product_equip__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '부품별 생산설비'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            #endregion

            #region 생산계획
            // 생산계획테이블
            sql = "";
            // Holds planned quantities per product (code1) and equipment over a date range from
            // plandate to plandate_end. Start and end times are split into separate two-character
            // hour and minute columns.
            sql += "CREATE TABLE `prodplan_mmdd` (";
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호번호',";
            sql += " `plandate` DATE NOT NULL COMMENT '계획일자',";
            sql += " `plandate_end` DATE NOT NULL COMMENT '계획일자(종료)',";
            sql += " `code1` INT(11) NOT NULL COMMENT '품목코드',";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '설비코드',";
            // day_qty has no default, so every plan insert must give it.
            sql += " `day_qty` INT(10) NOT NULL COMMENT '수량',";
            sql += " `plan_year` VARCHAR(4) NOT NULL COMMENT '생산계획년도',";
            sql += " `plan_month` VARCHAR(2) NOT NULL COMMENT '생산계획월',";
            sql += " `plan_day` VARCHAR(2) NOT NULL COMMENT '생산계획일',";
            sql += " `plan_hour` VARCHAR(2) NOT NULL COMMENT '생산계획시',";
            // Hours and minutes are stored as text, so comparisons and the plan_hour index order
            // them as strings. With a fixed two-digit width the order stays numeric ("09" < "10"),
            // but a one-digit "9" would sort after "10".
            sql += " `plan_hour_end` VARCHAR(2) NOT NULL COMMENT '생산계획종료시간',";
            sql += " `prod_time` INT(5) NOT NULL DEFAULT '0' COMMENT '필요시간',";
            sql += " `day_state` VARCHAR(2) NOT NULL DEFAULT '' COMMENT '상태',";
            // user_id defaults to 0 under a foreign key to employees, so a plan saved without a
            // worker needs an employees row with code 0.
            sql += " `user_id` INT(11) NOT NULL DEFAULT '0' COMMENT '작업자',";
            sql += " `remark` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `plan_time` VARCHAR(12) NOT NULL COLLATE 'utf8_general_ci',";
            // The two colour columns carry defaults but no foreign key, so any integer and any
            // text up to 50 characters are accepted.
            sql += " `color_code` INT(11) NOT NULL DEFAULT '-1' COMMENT '색상코드',";
            sql += " `color_name` VARCHAR(50) NOT NULL DEFAULT '#00FFFFFF' COMMENT '색상RGB코드',";
            // complex_midx may be NULL, which is its default. It is indexed for lookups but has no
            // foreign key.
            sql += " `complex_midx` INT(11) NULL DEFAULT NULL COMMENT '복합번호',";
            // Day or night is encoded as 0 or 1 in a TINYINT here and in prod_order, makepacklist
            // and makeboxpacklist. prod_result instead uses night_yn with 'Y' and 'N' text, so
            // moving the flag between those tables needs a conversion.
            sql += " `nightyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주야간구분(0:주간, 1:야간)',";
            sql += " `plan_minute` VARCHAR(2) NOT NULL COMMENT '생산계획분' ,";
            sql += " `plan_minute_end` VARCHAR(2) NOT NULL COMMENT '생산계획종료 분' , ";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The secondary indexes cover the foreign key columns and the date, hour and plan_time
            // columns used for lookups. Because the key columns already have named indexes, InnoDB
            // does not add its own.
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_prodplan_mmdd__code1` (`code1`),";
            sql += " INDEX `idx_prodplan_mmdd__equip_code` (`equip_code`),";
            sql += " INDEX `idx_prodplan_mmdd__user_id` (`user_id`),";
            sql += " INDEX `idx_prodplan_mmdd_plan_time` (`plan_time`),";
            sql += " INDEX `idx_prodplan_mmdd_complex_midx` (`complex_midx`),";
            sql += " INDEX `idx_prodplan_mmdd_plan_hour` (`plan_hour`),";
            sql += " INDEX `idx_prodplan_mmdd__plandate` (`plandate`),";
            sql += " INDEX `idx_prodplan_mmdd__plandate_end` (`plandate_end`),";
            // All three keys RESTRICT deletes. A product, equipment or employee that still has
            // plans cannot be removed, but renumbering its code cascades into the plans.
            sql += " CONSTRAINT `fk_prodplan_mmdd__code1` FOREIGN KEY(`code1`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prodplan_mmdd__equip_code` FOREIGN KEY(`equip_code`) REFERENCES `equip` (`equip_code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prodplan__user_id` FOREIGN KEY(`user_id`) REFERENCES `employees` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '생산계획테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 작업지시 테이블
            sql = "";
            // Created after prodplan_mmdd because plan_midx references that table's midx.
            sql += "CREATE TABLE `prod_order` (";
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            // order_no has a plain, non-unique index, so several rows can share one order number.
            // They are told apart by midx and by orderseq, which defaults to 1.
            sql += " `order_no` VARCHAR(20) NOT NULL COMMENT '작업지시번호',";
            sql += " `order_num` INT(11) NOT NULL COMMENT '작업지시순번',";
            sql += " `orderseq` INT(11) NOT NULL DEFAULT '1' COMMENT '작업지시LOT_시퀀스',";
            // rout_code defaults to 2 and must match a process row, just as on equip.
            sql += " `rout_code` INT(2) NOT NULL DEFAULT '2' COMMENT '공정코드',";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '설비코드',";
            sql += " `code` INT(11) NOT NULL DEFAULT '0' COMMENT '품목코드',";
            // The declared yyyyMMDDHH layout is 4 + 2 + 2 + 2 = 10 characters, exactly the
            // VARCHAR(10) width. As text, it sorts in time order when every value has full width.
            sql += " `order_dt` VARCHAR(10) NOT NULL COMMENT '지시일자(yyyyMMDDHH)',";
            sql += " `order_qty` INT(11) NOT NULL COMMENT '지시수량',";
            // order_state has no check constraint, so any integer is stored. The comment lists 0,
            // 1 and 2 as the meaningful values.
            sql += " `order_state` INT(1) NOT NULL DEFAULT '0' COMMENT '작업상태( 0= 준비  READY  , 1= 시작 START  , 2= 종료 END )',";
            // confirm_yn, last_yn and remark have no default, so order inserts are expected to
            // provide them.
            sql += " `confirm_yn` VARCHAR(1) NOT NULL COMMENT '확정여부 (Y,N)',";
            sql += " `last_yn` VARCHAR(1) NOT NULL COMMENT '마지막공정여부 (Y,N)',";
            sql += " `remark` VARCHAR(100) NOT NULL COMMENT '비고',";
            // plan_midx is NOT NULL, so every order belongs to exactly one plan row.
            sql += " `plan_midx` INT(11) NOT NULL COMMENT '생산계획고유키',";
            sql += " `plan_hour_s` VARCHAR(2) NOT NULL COMMENT '생산계획시작시간',";
            sql += " `plan_hour_e` VARCHAR(2) NOT NULL COMMENT '생산계획종료시간',";
            sql += " `plan_minute_s` VARCHAR(2) NOT NULL COMMENT '생산계획시작 분' ,";
            sql += " `plan_minute_e` VARCHAR(2) NOT NULL COMMENT '생산계획종료 분' ,";
            sql += " `nightyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주야간구분(0:주간, 1:야간)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '등록시간',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '수정일',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '수정자',";
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_prod_order__order_num` (`order_num`),";
            sql += " INDEX `idx_prod_order__order_dt` (`order_dt`),";
            sql += " INDEX `idx_prod_order__rout_code` (`rout_code`),";
            sql += " INDEX `idx_prod_order__equip_code` (`equip_code`),";
            sql += " INDEX `idx_prod_order__code` (`code`),";
            sql += " INDEX `idx_prod_order__plan_midx` (`plan_midx`),";
            sql += " INDEX `idx_prod_order__order_no` (`order_no`),";
            sql += " INDEX `idx_prod_order__orderseq` (`orderseq`),";
            sql += " CONSTRAINT `fk_prod_order__code` FOREIGN KEY(`code`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prod_order__equip_code` FOREIGN KEY(`equip_code`) REFERENCES `equip` (`equip_code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            // Deleting a plan deletes its orders. Through prod_result's order_midx key and
            // prod_result_poor's midx key, that delete carries on down to results and their defect
            // lines.
            sql += " CONSTRAINT `fk_prod_order__plan_midx` FOREIGN KEY(`plan_midx`) REFERENCES `prodplan_mmdd` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_prod_order__rout_code` FOREIGN KEY(`rout_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '작업지시 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 생산실적 테이블
            sql = "";
            // Created after prod_order because order_midx references it. It also needs the
            // customers table for the optional outsourcing key.
            sql += "CREATE TABLE `prod_result` (";
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `order_no` VARCHAR(20) NOT NULL COMMENT '작업지시번호',";
            sql += " `orderseq` INT(11) NOT NULL COMMENT '작업지시시퀀스',";
            sql += " `rout_code` INT(11) NOT NULL DEFAULT '2' COMMENT '공정코드',";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '설비코드',";
            sql += " `code` INT(11) NOT NULL DEFAULT '0' COMMENT '품목코드',";
            // Unlike the TINYINT day/night flags elsewhere, this one is one character, defaulting
            // to 'N'.
            sql += " `night_yn` VARCHAR(1) NOT NULL DEFAULT 'N' COMMENT '주간야간구분 (Y,N)',";
            sql += " `lot_no` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '생산LOT',";
            // out_ccode may be NULL, and a NULL value skips the foreign key check. Only non-null
            // values must match a row in customers.
            sql += " `out_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처코드',";
            // Each quantity column defaults to 0 independently. No relation between them, such as
            // produced versus defective, is enforced by the schema.
            sql += " `prod_cnt` INT(10) NOT NULL DEFAULT '0' COMMENT '생산수량',";
            sql += " `order_qty` INT(10) NOT NULL DEFAULT '0' COMMENT '지시수량',";
            sql += " `prod_qty` INT(10) NOT NULL DEFAULT '0' COMMENT '실적수량',";
            sql += " `bad_qty` INT(11) NOT NULL DEFAULT '0' COMMENT '불량수량',";
            sql += " `out_qty` INT(11) NOT NULL DEFAULT '0' COMMENT '외주 출고 수량',";
            sql += " `stay_qty` INT(11) NOT NULL DEFAULT '0' COMMENT '대기수량',";
            sql += " `box_qty` INT(11) NOT NULL DEFAULT '0' COMMENT '박스수량',";
            sql += " `los_weight` DOUBLE NOT NULL DEFAULT '0' COMMENT '로스무게',";
            // Start and end are each kept twice: as text in start_dt and end_dt, and as DATETIME
            // in start_dtm and end_dtm. Only the DATETIME columns are indexed, so time-range
            // filters should use them.
            sql += " `start_dt` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '시작일자',";
            sql += " `start_dtm` DATETIME NULL DEFAULT NULL COMMENT '시작일시',";
            sql += " `end_dt` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '종료일자',";
            sql += " `end_dtm` DATETIME NULL DEFAULT NULL COMMENT '종료일시',";
            // work_state is UNSIGNED, so negative values do not fit. As with order_state, 0, 1 and
            // 2 are the listed states, but nothing limits them.
            sql += " `work_state` INT(1) UNSIGNED NOT NULL DEFAULT '0' COMMENT '작업상태 0 = 작업준비 , 1= 작업시작 , 2= 작업종료',";
            sql += " `remark` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '메모',";
            // order_midx is the only key tying a result to its order. The copies in order_no and
            // orderseq have no foreign key, so the database does not keep them in step with
            // prod_order.
            sql += " `order_midx` INT(11) NOT NULL COMMENT '작업지시고유키',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '등록일',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '수정일',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '수정자',";
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_prod_result__order_no` (`order_no`),";
            sql += " INDEX `idx_prod_result__orderseq` (`orderseq`),";
            sql += " INDEX `idx_prod_result__equip_code` (`equip_code`),";
            sql += " INDEX `idx_prod_result__code` (`code`),";
            sql += " INDEX `idx_prod_result__rout_code` (`rout_code`),";
            sql += " INDEX `fk_prod_order__order_midx` (`order_midx`),";
            sql += " INDEX `fk_prod_result__out_ccode` (`out_ccode`),";
            sql += " INDEX `idx_prod_result__start_dtm` (`start_dtm`),";
            sql += " INDEX `idx_prod_result__end_dtm` (`end_dtm`),";
            // The cascade here means that deleting a work order removes every production result
            // recorded against it.
            sql += " CONSTRAINT `fk_prod_order__order_midx` FOREIGN KEY(`order_midx`) REFERENCES `prod_order` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_prod_result__code` FOREIGN KEY(`code`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prod_result__equip_code` FOREIGN KEY(`equip_code`) REFERENCES `equip` (`equip_code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prod_result__out_ccode` FOREIGN KEY(`out_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_prod_result__rout_code` FOREIGN KEY(`rout_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '생산실적 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 생산품 불량 카테고리
            sql = "";
            // Defect categories use manual codes. Code 0 is seeded right after creation so defect
            // lines have a placeholder category.
            sql += "CREATE TABLE `prod_poor_category` (";
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '불량명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '생산품 불량 카테고리'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);
            // Seeds the placeholder defect category 0.
            sql = "INSERT INTO `prod_poor_category` (`code`, `name`, `data_created`, `data_updated`) VALUES('0', '미지정', NOW(), NOW())";
            GVar.Db.ExecuteNonQuery(sql);

            // 생산실적별 불량 테이블
            sql = "";
            // Stores several defect lines per production result, each with a category and a
            // quantity.
            sql += "CREATE TABLE `prod_result_poor` (";
            // midx here is not auto-incremented; it holds the prod_result.midx that the lines
            // belong to.
            sql += " `midx` INT(11) NOT NULL COMMENT '생산실적코드',";
            sql += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            sql += " `poor_code` INT(11) NOT NULL COMMENT '불량코드',";
            sql += " `qty` INT(11) NOT NULL DEFAULT '0' COMMENT '불량수량',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // Example of the composite key: result 7 can have lines (7, 1) and (7, 2) with
            // different defect codes, but inserting (7, 1) again fails as a duplicate.
            sql += " PRIMARY KEY(`midx`, `seq`),";
            sql += " INDEX `fk_prod_result_poor__pcode` (`poor_code`),";
            // Lines are deleted with their production result. A defect category cannot be deleted
            // while any line uses it.
            sql += " CONSTRAINT `fk_prod_result_poor__midx` FOREIGN KEY(`midx`) REFERENCES `prod_result` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_prod_result_poor__pcode` FOREIGN KEY(`poor_code`) REFERENCES `prod_poor_category` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += " )";
            sql += " COMMENT = '생산실적별 불량 테이블'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);


            #region 제조부품 구분
            // 제조부품 구분

            sql = "";
            // Product types must exist, together with their row 0, before the product_m alteration
            // below adds a foreign key to this table.
            sql += " CREATE TABLE `product_type` ( ";
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '구분명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `img` VARCHAR(250) NOT NULL DEFAULT '' COMMENT '이미지(사용안할수도 있음)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '부품구분'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sql);

            // Row 0 has to be present before the ALTER below. When the new prod_type column is
            // added, every existing product_m row receives 0, and adding the foreign key in the
            // same statement checks those values against this table.
            sql = "INSERT INTO `product_type` (`code`, `name`, `remarks`, `img`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            // Adds the production columns to an existing product_m in one statement. Every current
            // product row takes the defaults, for example ptype 0, prod_type 0, cst_cycle_time 55
            // and cst_cycle_rate 95. If product_type had no row 0, the foreign key would fail and
            // the whole ALTER would fail with it.
            sql += "ALTER TABLE `product_m`";
            // ptype is a small code with no foreign key; its comment lists 0, 1 and 2. prod_type
            // is the separate column tied to the product_type table.
            sql += " ADD COLUMN `ptype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '제조부품구분(0:완제품,1:반제품,2:원재료)',";
            sql += " ADD COLUMN `prod_type` INT(11) NOT NULL DEFAULT '0' COMMENT '제조부품타입',";
            sql += " ADD COLUMN `cst_mix` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '대일CST_배합물',";
            sql += " ADD COLUMN `cst_mix_color` INT(11) NOT NULL DEFAULT '-1' COMMENT '대일CST_배합물색상',";
            sql += " ADD COLUMN `cst_min_safe_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_최소안전재고',";
            sql += " ADD COLUMN `cst_max_safe_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_최대안전재고',";
            sql += " ADD COLUMN `cst_angle_norm` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_앵글규격',";
            sql += " ADD COLUMN `cst_angle_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_앵글수량',";
            sql += " ADD COLUMN `cst_angle_per_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_앵글당금형수량',";
            // The three production flags default as follows: produced 1, cut 1, one-shot 0. New
            // and existing products therefore start out as produced and cut in continuous runs.
            sql += " ADD COLUMN `cst_produce_yn` TINYINT(4) NOT NULL DEFAULT '1' COMMENT '대일CST_생산여부(0:생산안함, 1:생산함)',";
            sql += " ADD COLUMN `cst_cutting_yn` TINYINT(4) NOT NULL DEFAULT '1' COMMENT '대일CST_커팅여부(0:커팅안함, 1:커팅함)',";
            sql += " ADD COLUMN `cst_oneshot_yn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '대일CST_단발생산여부(0:계속생산, 1:단발생산)',";
            sql += " ADD COLUMN `cst_pack_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_포장수량',";
            sql += " ADD COLUMN `cst_pack_box_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_포장박스내품',";
            // Defaults of 55 for cycle time and 95 for cycle rate are stored as DOUBLE. Their
            // comments give seconds per cycle and percent utilisation.
            sql += " ADD COLUMN `cst_cycle_time` DOUBLE NOT NULL DEFAULT '55' COMMENT '대일CST_Cycle당 소요시간(기본값 55초)',";
            sql += " ADD COLUMN `cst_cycle_rate` DOUBLE NOT NULL DEFAULT '95' COMMENT '대일CST_Cycle당 생산가동률(기본값 95%)',";
            sql += " ADD COLUMN `cst_dipping_length` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_디핑길이',";
            sql += " ADD COLUMN `cst_thickness` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일_두께',";
            sql += " ADD COLUMN `cst_cutting_length` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일_컷팅길이',";
            // The weight, packing unit and process temperature, time, speed and ratio fields are
            // VARCHAR(100) text. Numeric sorting or arithmetic on them needs an explicit
            // conversion.
            sql += " ADD COLUMN `cst_standard_weight` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_표준중량',";
            sql += " ADD COLUMN `cst_qpp` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_포장단위',";
            sql += " ADD COLUMN `cst_preheat_t` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_예열온도',";
            sql += " ADD COLUMN `cst_preheat_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_예열시간',";
            sql += " ADD COLUMN `cst_dipping_t` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_디핑온도',";
            sql += " ADD COLUMN `cst_dipping_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_디핑시간',";
            sql += " ADD COLUMN `cst_dipping_s` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_디핑속도',";
            sql += " ADD COLUMN `cst_dry_t` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_건조온도',";
            sql += " ADD COLUMN `cst_dry_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_건조시간',";
            sql += " ADD COLUMN `cst_cool_t` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_냉각온도',";
            sql += " ADD COLUMN `cst_cool_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_냉각시간',";
            sql += " ADD COLUMN `cst_release_t` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_이형제온도',";
            sql += " ADD COLUMN `cst_release_c` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_이형제시간',";
            sql += " ADD COLUMN `cst_release_r` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '대일CST_이형제희석비',";
            sql += " ADD COLUMN `cst_division_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '대일CST_분할기준수량',";
            // The index and the foreign key share one name, and the constraint uses that index on
            // prod_type.
            sql += " ADD INDEX `fk_product_m__prod_type` (`prod_type`),";
            sql += " ADD CONSTRAINT `fk_product_m__prod_type` FOREIGN KEY(`prod_type`) REFERENCES `product_type` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuery(sql);

            #endregion

            #endregion

            #region BOM 복합 셋팅관리

            // 기존 DB에 bomlist 가 이미 존재하면 스킵
            string chk_bomlist = "";
            // Counts tables named bomlist in the current schema only, since DATABASE() restricts
            // the search. The result is 0 or 1.
            chk_bomlist = " SELECT COUNT(*) FROM information_schema.`TABLES` WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME ='bomlist' ";
            // COUNT(*) always returns exactly one row, so Rows[0][0] is always present. It is
            // compared as text with "0", and any other value means bomlist exists.
            if (GVar.Db.GetDataTable(chk_bomlist, true, false).Rows[0][0].ToString() != "0") {
                // By this point every statement above has already run. Returning here skips
                // bomlist_seq, bomlist, makelist_m, makelist_d, bomlist_link, the packing tables,
                // the storehouses column and all permission registrations. The value is the same
                // true as a full run, so the caller cannot tell which path was taken.
                return true;
            }

            sql = "";
            // BOM setting codes are chosen manually. Row 0 is seeded next, because bomlist.seq and
            // bomlist_link.seq both default to 0 under foreign keys to this table.
            sql = "CREATE TABLE `bomlist_seq` (";
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '셋팅명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '정BOM 다중셋팅기본테이블'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // Seeds the placeholder setting 0 that the seq defaults in bomlist and bomlist_link
            // resolve to.
            sql = "INSERT INTO `bomlist_seq` (`code`, `name`, `remarks`, `data_created`, `data_creator`, `data_updated`, `data_updater`) VALUES(0, '(미지정)', '', NOW(), 0, NOW(), 0)";
            GVar.Db.ExecuteNonQuery(sql);

            sql = "";
            // The trailing spaces padding each fragment are only whitespace inside the SQL text
            // and do not change the statement.
            sql += " CREATE TABLE `bomlist` (                                                                                                                          ";
            // bomtype selects which list a row belongs to. Per its comment, 0 is the BOM, 1 is the
            // set list and 2 is the box list.
            sql += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',                                                     ";
            // pcode is the parent product and pscode the component. Both reference product_m and
            // cascade on delete, so removing either product removes the BOM rows.
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',                                                                                                      ";
            sql += " `pscode` INT(11) NOT NULL COMMENT '부품코드',                                                                                                     ";
            sql += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',                                                                                                 ";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',                                                                                          ";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',                                                                                 ";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',                                   ";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',                                                                                 ";
            sql += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',                                                                                         ";
            sql += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',                                                                                           ";
            // mft_code defaults to 1, the first process row seeded earlier. Its comment treats 1
            // as assembly and any other code as machining.
            sql += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',                                                                      ";
            // Example of the four-part key: product 10 using component 20 may appear once in
            // setting 0 and once in setting 3 of the same bomtype. A second row with the same four
            // values is rejected.
            sql += " PRIMARY KEY(`bomtype`, `pcode`, `pscode`, `seq`),                                                                                                 ";
            sql += " INDEX `fk_bomlist__pcode` (`pcode`),                                                                                                              ";
            sql += " INDEX `fk_bomlist__pscode` (`pscode`),                                                                                                            ";
            sql += " INDEX `fk_bomlist__seq` (`seq`),                                                                                                                  ";
            sql += " INDEX `fk_bomlist__ccode` (`ord_ccode`),                                                                                                          ";
            sql += " INDEX `fk_bomlist__mft_code` (`mft_code`),                                                                                                        ";
            sql += " CONSTRAINT `fk_bomlist__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,                     ";
            sql += " CONSTRAINT `fk_bomlist__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,               ";
            sql += " CONSTRAINT `fk_bomlist__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,                          ";
            sql += " CONSTRAINT `fk_bomlist__pscode` FOREIGN KEY(`pscode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE                        ";
            // The separating comma sits at the start of this fragment because the previous
            // fragment ends without one. Moving or dropping it breaks the statement.
            sql += " ,CONSTRAINT `fk_bomlist__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_seq` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT                            ";
            sql += " )                                                                                                                                                 ";
            sql += " COMMENT = 'BOM리스트'                                                                                                                             ";
            sql += " CHARSET = utf8                                                                                                                                    ";
            sql += " ENGINE = InnoDB                                                                                                                                   ";
            GVar.Db.ExecuteNonQuery(sql);

            #endregion

            #region 생산 마스터/ 디테일

            // 생산 마스터
            sql = "";
            // Production master rows record one product made on a date, with its quantities,
            // costs, links to work instructions and purchases, and packing data.
            sql += "CREATE TABLE `makelist_m` (";
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += " `dealdate` DATE NOT NULL COMMENT '생산일자',";
            // ocode, scode and line_code default to 1 under foreign keys. Inserts that rely on
            // those defaults need offices, storehouses and makeline_m rows with code 1.
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            sql += " `ccode` INT(11) NULL DEFAULT NULL COMMENT '매입처 코드',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `line_code` INT(11) NOT NULL DEFAULT '1' COMMENT '라인코드',";
            // Box, bowl, piece and total quantities are separate DOUBLE columns. The schema does
            // not derive any of them from the others.
            sql += " `qty_box` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산박스수',";
            sql += " `qty_bowl` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산볼수량',";
            sql += " `qty_ea` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산낱개수',";
            sql += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '생산수량',";
            sql += " `pcucost` DOUBLE NOT NULL DEFAULT '0' COMMENT '가공단가',";
            sql += " `pccost` DOUBLE NOT NULL DEFAULT '0' COMMENT '가공금액',";
            sql += " `badqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량수량',";
            sql += " `recyleqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량재활용',";
            sql += " `price` DOUBLE NOT NULL DEFAULT '0' COMMENT '단위원가',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `maketype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '0:일반, 1:외주',";
            // makeno has a default of 0 but no index, foreign key or comment.
            sql += " `makeno` INT(11) NOT NULL DEFAULT '0',";
            // Both instruction references have no default and must be supplied. They are indexed
            // but not tied to any table by a foreign key.
            sql += " `makeord_midx` INT(11) NOT NULL COMMENT '작업지시서마스터번호',";
            sql += " `makeord_seq` INT(11) NOT NULL COMMENT '작업지시서디테일번호',";
            // makemode distinguishes forward production (0) from reverse production (1), per its
            // comment. Nothing constrains other values.
            sql += " `makemode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생산구분(0:정생산, 1:역생산)',";
            sql += " `buy_midx` INT(11) NOT NULL DEFAULT '0' COMMENT '매입전표 마스터번호',";
            sql += " `buy_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '정비전표의 디테일순번',";
            sql += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            // Four cost snapshots are kept: first-in-first-out and moving average, each with and
            // without VAT.
            sql += " `price_backf` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_선입선출',";
            sql += " `price_backf_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_선입선출',";
            sql += " `price_backa` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_이동평균',";
            sql += " `price_backa_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_이동편균',";
            // bomtype and bomtype_seq mirror the bomlist key parts but have no foreign keys.
            // Deleting a BOM setting does not touch these rows.
            sql += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            sql += " `bomtype_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            sql += " `pack_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '포장수량',";
            sql += " `sum_pack_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '집계포장수량',";
            // packno is nullable and indexed with no foreign key, so it can be NULL or any
            // integer.
            sql += " `packno` INT(11) NULL DEFAULT NULL COMMENT '통합포장코드',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_makelist_m__dealdate` (`dealdate`),";
            sql += " INDEX `idx_makelist_m__makemode` (`makemode`),";
            sql += " INDEX `idx_makelist_m__makeord_midx` (`makeord_midx`),";
            sql += " INDEX `idx_makelist_m__makeord_seq` (`makeord_seq`),";
            sql += " INDEX `fk_makelist_m__ocode` (`ocode`),";
            sql += " INDEX `fk_makelist_m__scode` (`scode`),";
            sql += " INDEX `fk_makelist_m__ccode` (`ccode`),";
            sql += " INDEX `fk_makelist_m__pcode` (`pcode`),";
            sql += " INDEX `fk_makelist_m__line_code` (`line_code`),";
            sql += " INDEX `idx_makelist_m__buy_midx` (`buy_midx`),";
            sql += " INDEX `idx_makelist_m__buy_seq` (`buy_seq`),";
            sql += " INDEX `fk_makelist_m__ord_ccode` (`ord_ccode`),";
            sql += " INDEX `idx_makelist_m__packno` (`packno`),";
            // Customer links RESTRICT deletes. Office, product, storehouse and line links CASCADE,
            // so deleting any of those also deletes the production masters, and through makelist_d
            // and makepacklist their details and packs.
            sql += " CONSTRAINT `fk_makelist_m__ccode` FOREIGN KEY(`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_makelist_m__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_m__ord_ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sql += " CONSTRAINT `fk_makelist_m__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_m__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_m__line_code` FOREIGN KEY(`line_code`) REFERENCES `makeline_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '생산 마스트'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 생산 디테일
            sql = "";
            // Detail rows list the components consumed by one production master, numbered by seq.
            sql += "CREATE TABLE `makelist_d` (";
            sql += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sql += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '순번',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            // unitqty holds the per-unit requirement and qty the consumed amount. The schema
            // stores both and computes neither.
            sql += " `unitqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '단위소요수량',";
            sql += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '소요수량',";
            sql += " `price` DOUBLE NOT NULL DEFAULT '0' COMMENT '소요단가',";
            sql += " `badqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량수량',";
            sql += " `recyleqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '불량재활용',";
            sql += " `price_backf` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_선입선출',";
            sql += " `price_backf_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_선입선출',";
            sql += " `price_backa` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세포함)_이동평균',";
            sql += " `price_backa_novat` DOUBLE NOT NULL DEFAULT '0' COMMENT '실시간 원가계산 데이터(부가세미포함)_이동편균',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The composite key allows one row per master and sequence, for example (12, 1), (12,
            // 2) and so on for master 12.
            sql += " PRIMARY KEY(`midx`, `seq`),";
            sql += " INDEX `fk_makelist_d__midx` (`midx`),";
            sql += " INDEX `fk_makelist_d__pcode` (`pcode`),";
            sql += " INDEX `fk_makelist_d__ocode` (`ocode`),";
            sql += " INDEX `fk_makelist_d__scode` (`scode`),";
            // Deleting a production master deletes all of its detail rows.
            sql += " CONSTRAINT `fk_makelist_d__midx` FOREIGN KEY(`midx`) REFERENCES `makelist_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_d__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_d__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makelist_d__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '생산 디테일'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // Holds per-setting extra data for a product's BOM: one row for each bomtype, product
            // and setting. Unlike bomlist, the customer, process and setting keys here CASCADE on
            // delete, so removing one of those rows deletes the matching link rows instead of
            // being blocked.
            sql = "CREATE TABLE `bomlist_link` (";
            sql += " `bomtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT 'bomtype(0:bomlist, 1:setlist, 2:boxlist)',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `seq` INT(11) NOT NULL DEFAULT '0' COMMENT '다중BOM코드',";
            sql += " `ord_ccode` INT(11) NULL DEFAULT NULL COMMENT '외주처',";
            sql += " `mft_code` INT(11) NOT NULL DEFAULT '1' COMMENT '1:조립공정, 그외 가공공정',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // The key has no component column, so each product, type and setting has a single
            // outsourcing customer and process entry here.
            sql += " PRIMARY KEY(`bomtype`, `pcode`, `seq`),";
            sql += " INDEX `fk_bomlist_link__pcode` (`pcode`),";
            sql += " INDEX `fk_bomlist_link__seq` (`seq`),";
            sql += " INDEX `fk_bomlist_link__ccode` (`ord_ccode`),";
            sql += " INDEX `fk_bomlist_link__mft_code` (`mft_code`),";
            sql += " CONSTRAINT `fk_bomlist_link__ccode` FOREIGN KEY(`ord_ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_bomlist_link__mft_code` FOREIGN KEY(`mft_code`) REFERENCES `mft_process_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_bomlist_link__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_bomlist_link__seq` FOREIGN KEY(`seq`) REFERENCES `bomlist_seq` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = 'BOM리스트 추가정보'";
            sql += " CHARSET = utf8";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);
            #endregion

            #region 포장관리

            // 포장장소
            sql = "CREATE TABLE `makepack_place_category` (";
            // Packing places use manual codes; the seed below fills 0 to 5.
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '장소명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '대일CST_포장장소'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // Six rows, codes 0 to 5, each a single digit. That fits the one-character place slot
            // described in the packing lot layout.
            sql = "INSERT INTO `makepack_place_category` (`code`, `name`, `data_created`, `data_updated`) VALUES";
            sql += " ('0', '미지정', NOW(), NOW()),";
            sql += " ('1', '1번 테이블', NOW(), NOW()),";
            sql += " ('2', '2번 테이블', NOW(), NOW()),";
            sql += " ('3', '1호기 자동포장기', NOW(), NOW()),";
            sql += " ('4', '2호기 자동포장기', NOW(), NOW()),";
            sql += " ('5', '3호기 자동포장기', NOW(), NOW())";
            GVar.Db.ExecuteNonQuery(sql);


            // 포장자
            sql = "CREATE TABLE `makepack_employees_category` (";
            // Packers also use manual codes, seeded below with 0 to 9.
            sql += " `code` INT(11) NOT NULL COMMENT '코드',";
            sql += " `name` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '포장자명',";
            sql += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`code`)";
            sql += " )";
            sql += " COMMENT = '대일CST_포장자'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // Ten rows, codes 0 to 9. Every code is one digit, which fits the one-character packer
            // slot in both lot layouts.
            sql = "INSERT INTO `makepack_employees_category` (`code`, `name`, `data_created`, `data_updated`) VALUES";
            sql += " ('0', '미지정', NOW(), NOW()),";
            sql += " ('1', '포장자01', NOW(), NOW()),";
            sql += " ('2', '포장자02', NOW(), NOW()),";
            sql += " ('3', '포장자03', NOW(), NOW()),";
            sql += " ('4', '포장자04', NOW(), NOW()),";
            sql += " ('5', '포장자05', NOW(), NOW()),";
            sql += " ('6', '포장자06', NOW(), NOW()),";
            sql += " ('7', '포장자07', NOW(), NOW()),";
            sql += " ('8', '포장자08', NOW(), NOW()),";
            sql += " ('9', '포장자09', NOW(), NOW())";
            GVar.Db.ExecuteNonQuery(sql);


            // 생산포장
            sql = "CREATE TABLE `makepacklist` (";
            // Each packing record ties a product and equipment to a lot, an optional production
            // master and an optional box pack.
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += " `packdate` DATE NOT NULL COMMENT '포장일자',";
            sql += " `packseq` INT(11) NOT NULL COMMENT '순번',";
            // The described lot layout adds up to 1 + 2 + 2 + 2 + 2 + 1 + 1 + 4 = 15 characters,
            // well within VARCHAR(30). The column only stores the text; nothing here builds or
            // checks it.
            sql += " `packlot` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '포장LOTNO(생산조(1) + 포장년도(2) + 포장월(2) + 포장일자(2) + 생산라인(2) + 포장장소(1) + 포장자고유번호(1) + 순번(4))',";
            sql += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sql += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `equip_code` INT(11) NOT NULL COMMENT '설비코드',";
            sql += " `packqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '포장수량',";
            // makeno may be NULL for packs not tied to a production master. Non-null values must
            // match makelist_m.midx, and deleting that master deletes the pack.
            sql += " `makeno` INT(11) NULL DEFAULT NULL COMMENT '생산코드',";
            // boxpackno is indexed but has no foreign key to makeboxpacklist, so the database does
            // not check the link.
            sql += " `boxpackno` INT(11) NULL DEFAULT NULL COMMENT '박스포장코드',";
            sql += " `packbox_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '박스포장상태( 0 = 준비 , 1 = 완료)',";
            sql += " `packmode` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '포장모드(0:일반, 1:통합)',";
            // packplace and packemp default to 0 and have no foreign keys to the place and packer
            // tables. Any integer is accepted.
            sql += " `packplace` INT(11) NOT NULL DEFAULT '0' COMMENT '포장장소',";
            sql += " `packemp` INT(11) NOT NULL DEFAULT '0' COMMENT '포장자NO',";
            sql += " `nightyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주야간구분(0:주간, 1:야간)',";
            // packtype and packmode are separate flags; per their comments, 0 means automatic and
            // general packing respectively.
            sql += " `packtype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '포장방식(0:자동포장, 1:수동포장)',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_makepacklist__packdate` (`packdate`),";
            sql += " INDEX `idx_makepacklist__packseq` (`packseq`),";
            sql += " INDEX `idx_makepacklist__packlot` (`packlot`),";
            sql += " INDEX `idx_makepacklist__packbox_state` (`packbox_state`),";
            sql += " INDEX `idx_makepacklist__packmode` (`packmode`),";
            sql += " INDEX `fk_makepacklist__ocode` (`ocode`),";
            sql += " INDEX `fk_makepacklist__scode` (`scode`),";
            sql += " INDEX `fk_makepacklist__pcode` (`pcode`),";
            sql += " INDEX `fk_makepacklist__equip_code` (`equip_code`),";
            sql += " INDEX `fk_makepacklist__makeno` (`makeno`),";
            sql += " INDEX `idx_makepacklist__boxpackno` (`boxpackno`),";
            // Every foreign key on packing rows cascades on delete. Removing the equipment,
            // production master, office, product or storehouse deletes the pack record.
            sql += " CONSTRAINT `fk_makepacklist__equip_code` FOREIGN KEY(`equip_code`) REFERENCES `equip` (`equip_code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makepacklist__makeno` FOREIGN KEY(`makeno`) REFERENCES `makelist_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makepacklist__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makepacklist__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sql += " CONSTRAINT `fk_makepacklist__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '생산포장'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);

            // 생산박스포장
            sql = "CREATE TABLE `makeboxpacklist` (";
            // Box packs group smaller packs for transfer to the warehouse. They use their own
            // date, sequence and lot numbering.
            sql += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sql += " `boxpackdate` DATE NOT NULL COMMENT '포장일자',";
            sql += " `boxpackseq` INT(11) NOT NULL COMMENT '순번',";
            // This layout drops the two-character line part, giving 1 + 2 + 2 + 2 + 1 + 1 + 4 = 13
            // characters.
            sql += " `boxpacklot` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '박스포장LOTNO(생산조(1) + 포장년도(2) + 포장월(2) + 포장일자(2) + 포장장소(1) + 포장자고유번호(1) + 순번(4))',";
            sql += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sql += " `boxpackqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스포장수량',";
            // boxpackbox_state tracks the warehouse move, with 0 for ready and 1 for done per its
            // comment.
            sql += " `boxpackbox_state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '창고이동여부( 0 = 준비 , 1 = 완료)',";
            sql += " `boxpackplace` INT(11) NOT NULL DEFAULT '0' COMMENT '포장장소',";
            sql += " `boxpackemp` INT(11) NOT NULL DEFAULT '0' COMMENT '포장자NO',";
            sql += " `nightyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '주야간구분(0:주간, 1:야간)',";
            // stock_nidx is nullable and indexed with no foreign key, so the database does not
            // check it against any stock table.
            sql += " `stock_nidx` INT(11) NULL DEFAULT NULL COMMENT '창고이동키값',";
            sql += " `packsumqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '소포장수량',";
            sql += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += " PRIMARY KEY(`midx`),";
            sql += " INDEX `idx_makeboxpacklist__packdate` (`boxpackdate`),";
            sql += " INDEX `idx_makeboxpacklist__packseq` (`boxpackseq`),";
            sql += " INDEX `idx_makeboxpacklist__packlot` (`boxpacklot`),";
            sql += " INDEX `idx_makeboxpacklist__packbox_state` (`boxpackbox_state`),";
            sql += " INDEX `fk_makeboxpacklist__pcode` (`pcode`),";
            sql += " INDEX `idx_makeboxpacklist__packno` (`stock_nidx`),";
            // pcode is the only foreign key on this table. Deleting the product deletes its box
            // packs.
            sql += " CONSTRAINT `fk_makeboxpacklist__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = '생산박스포장'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuery(sql);
            #endregion

            // 생산창고여부

            sql = " ALTER TABLE `storehouses` ADD COLUMN `prodmakeyn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '대일CST(생산창고여부)' AFTER `remarks`";
            // Adds a flag column after remarks in the existing storehouses table, so that column
            // must already exist. Every current storehouse gets 0.
            GVar.Db.ExecuteNonQuery(sql);

            #endregion

            #region 생산모듈관련권한추가

            // The ten permission registrations run only when the bomlist check did not return
            // early. Each call passes a screen key, a display label, 90, five flags, an empty
            // string and a final string.
            UpdateAuthorityItem("EquipManageUC", "설비관리", 90, true, true, true, false, false, string.Empty, "");

            // The two editing screens and the equipment screen above pass true for the first three
            // flags.
            UpdateAuthorityItem("ProdPlanUC", "생산계획관리", 90, true, true, true, false, false, string.Empty, "");
            UpdateAuthorityItem("ProdResultEditUC", "생산실적관리", 90, true, true, true, false, false, string.Empty, "");
            // Report-style entries such as this one pass false for all five flags.
            UpdateAuthorityItem("ProdPlanReportUC", "생산계획현황", 90, false, false, false, false, false, string.Empty, "" );
            // The work-instruction entry sets only the first flag.
            UpdateAuthorityItem("ProdOrderReportUC", "작업지시", 90, true, false, false, false, false, string.Empty, "" );
            UpdateAuthorityItem("ProdResultReportUC", "생산공정별 진행현황", 90, false, false, false, false, false, string.Empty, "" );
            UpdateAuthorityItem("ProdMakeListMReportUC", "최종생산현황", 90, false, false, false, false, false, string.Empty, "" );

            // The packing management entry uses the same flag set as the editing screens above.
            UpdateAuthorityItem("MakePackManageUC", "포장관리", 90, true, true, true, false, false, string.Empty, "" );
            UpdateAuthorityItem("MakeDashboardReportUC", "생산대쉬보드", 90, false, false, false, false, false, string.Empty, "" );

            // This is the only entry whose last argument is "ALL_USERS"; every other call passes
            // "".
            UpdateAuthorityItem("BritetiaProdPrintManageUC", "포장라벨출력", 90, true, false, false, false, false, string.Empty, "ALL_USERS" );
                
            #endregion

            // Reached only after the full sequence has run. This true is indistinguishable from
            // the early return when bomlist already exists.
            return true;
        }
    }
}
