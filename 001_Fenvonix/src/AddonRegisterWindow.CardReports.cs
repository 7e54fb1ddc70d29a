/*
 * Each method here changes the database schema for the card reporting and order-check add-ons by
 * building one SQL string and sending it through GVar.Db. Two methods create the card purchase and
 * card sale log tables, two create and fill the card company lookup table, one extends
 * credit_card, and one adds an inspection-quantity column to the sale and purchase detail tables.
 * DbUpdate_CardType must run before DBAlter_CreditCard, because the foreign key added there
 * references cardtype. Every method returns true whatever the database call does, so callers
 * cannot learn from the return value whether a step took effect.
 */
using FluentFTP;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        // 매입 레포트
        private bool DbUpdate_CardBuyReport()
        {
            // Builds the card_buy_log CREATE TABLE statement piece by piece, then runs it once.
            // The result is always true.
            string sql = string.Empty;

            // Most columns are NOT NULL with an empty or zero default. An insert must still supply
            // usedate, usetime and data_created, because those have no default and code comes from
            // AUTO_INCREMENT.
            sql = "CREATE TABLE `card_buy_log` (";
            sql += "    `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '코드',";
            sql += "\t`usedate` DATE NOT NULL COMMENT '승인일자',";
            sql += "\t`usetime` TIME NOT NULL COMMENT '승인시간',";
            sql += "\t`usedis` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '이용구분',";
            sql += "\t`instrmmon` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '할부기간',";
            sql += "\t`useamt` DOUBLE NOT NULL DEFAULT '0' COMMENT '원화금액',";
            sql += "\t`franname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '가맹점명',";
            sql += "\t`regnum` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '가맹점사업자번호',";
            sql += "\t`tip` DOUBLE NOT NULL DEFAULT '0' COMMENT '봉사료',";
            sql += "\t`fxuse` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '국내/국외 구분',";
            sql += "\t`purdis` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '매입구분',";
            sql += "\t`reqdate` DATE NOT NULL DEFAULT '1900-01-01' COMMENT '청구일자',";
            sql += "\t`regno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '가맹점번호',";
            sql += "\t`surtax` DOUBLE NOT NULL DEFAULT '0' COMMENT '부가세',";
            sql += "\t`fxamt` DOUBLE NOT NULL DEFAULT '0' COMMENT '현지금액',";
            sql += "\t`fxkoramt` DOUBLE NOT NULL DEFAULT '0' COMMENT '해외사용금액',";
            sql += "\t`workkind` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '가맹점업종',";
            sql += "\t`regnum2` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '가맹점사업자번호2',";
            sql += "\t`addr1` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '주소1',";
            sql += "\t`addr2` VARCHAR(100) NULL DEFAULT NULL COMMENT '주소2',";
            sql += "\t`tel` VARCHAR(30) NULL DEFAULT NULL COMMENT '전화번호',";
            sql += "\t`fxname` VARCHAR(50) NULL DEFAULT NULL COMMENT '거래국가명',";
            sql += "\t`workcode` INT(11) NOT NULL DEFAULT '0' COMMENT '가맹점업종코드',";
            sql += "\t`prename` VARCHAR(50) NULL DEFAULT NULL COMMENT '대표자명',";
            sql += "\t`fxcode` INT(11) NOT NULL DEFAULT '0' COMMENT '현지화폐코드',";
            sql += "\t`fxdate` VARCHAR(50) NULL DEFAULT NULL COMMENT '거래일자환율',";
            sql += "\t`appnum` VARCHAR(30) NULL DEFAULT NULL COMMENT '승인번호',";
            sql += "\t`cardnum` VARCHAR(30) NULL DEFAULT NULL COMMENT '입력받은 카드번호',";
            sql += "\t`instrmnm` INT(11) NOT NULL DEFAULT '0' COMMENT '할부기간(해외)',";
            sql += "\t`credit_card_code` INT(11) NOT NULL DEFAULT '0' COMMENT '카드코드',";
            sql += "\t`linkcode` INT(11) NOT NULL DEFAULT '0' COMMENT '연결된 전표코드',";
            sql += "\t`linktype` TINYINT(4) NULL DEFAULT NULL COMMENT '연결된 전표type',";
            sql += "\t`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += "\t`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            // MySQL sets data_updated to the current time on insert and refreshes it on every row
            // update. data_created is a DATETIME with no default, so the inserting code must set
            // it.
            sql += "\t`data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += "\t`data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += "    PRIMARY KEY(`code`)";
            sql += ")";
            sql += "COMMENT = '카드매입내역LOG'";
            sql += "COLLATE = 'utf8_general_ci'";
            sql += "ENGINE = InnoDB";

            // The statement is a plain CREATE TABLE without IF NOT EXISTS, so a second run meets
            // an existing table.
            GVar.Db.ExecuteNonQuerySilent(sql);

            return true;
        }

        // 매출 레포트
        private bool DbUpdate_CardSaleReport()
        {
            // Builds and runs the card_sale_log table, which has the same audit columns and link
            // columns as card_buy_log.
            string sql = string.Empty;

            sql = "CREATE TABLE `card_sale_log` (";
            sql += "\t`code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '코드',";
            sql += "\t`pymdate` DATE NOT NULL COMMENT '입금일자',";
            sql += "\t`cardco` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '카드사',";
            sql += "\t`merno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '가맹점번호',";
            sql += "\t`stlbankcd` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '결제은행',";
            sql += "\t`stlacctno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '결제계좌',";
            sql += "\t`pcacnt` INT(11) NOT NULL DEFAULT '0' COMMENT '정비건수',";
            // The amount columns pcaamt, rsvamt, etcamt and rcpscdamt are VARCHAR with an
            // empty-string default, unlike the DOUBLE amounts in card_buy_log. Code that reads
            // them gets text, not numbers.
            sql += "\t`pcaamt` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '정비금액',";
            sql += "\t`rsvamt` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '보류금액',";
            sql += "\t`etcamt` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '기타입금',";
            sql += "\t`rcpscdamt` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '실입금',";
            sql += "\t`linkcode` INT(11) NOT NULL DEFAULT '0' COMMENT '연결된 전표코드',";
            sql += "\t`linktype` TINYINT(4) NULL DEFAULT NULL COMMENT '연결된 전표 type',";
            sql += "\t`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sql += "\t`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sql += "\t`data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sql += "\t`data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            sql += "    PRIMARY KEY(`code`)";
            sql += ")";
            sql += "COMMENT = '카드입금내역'";
            sql += "COLLATE = 'utf8_general_ci'";
            sql += "ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuerySilent(sql);

            return true;
        }

        /// <summary>
        /// Creates the cardtype lookup table. nidx is the auto-increment primary key that
        /// credit_card.cardcode later references. code is a separate column with no uniqueness
        /// constraint.
        /// </summary>
        private bool DbUpdate_CardType()
        {
            string sql = string.Empty;

            sql = "CREATE TABLE `cardtype` (";
            sql += "\t`nidx` INT(11) NOT NULL AUTO_INCREMENT,";
            sql += "\t`code` INT(11) NOT NULL COMMENT '코드',";
            sql += "\t`creditcomp` VARCHAR(50) NOT NULL COMMENT '카드사명',";
            sql += "\t`hidden` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '숨김여부',";
            sql += "\tPRIMARY KEY (`nidx`)";
            sql += ")";
            sql += "COMMENT='신용카드'";
            sql += "COLLATE='utf8_general_ci'";
            sql += "ENGINE = InnoDB";

            GVar.Db.ExecuteNonQuerySilent(sql);

            return true;
        }

        /// <summary>
        /// Seeds cardtype with 14 rows, sent as one string of semicolon-separated INSERT
        /// statements. The code values are not contiguous: 507, 513 and 516 are absent. When the
        /// table is fresh, nidx takes 1 through 14 in this order, so the first row (code 501) gets
        /// nidx 1.
        /// </summary>
        private bool DbInsert_CardType()
        {
            string sql = string.Empty;

            sql =  "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (501, '시티카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (502, '국민카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (503, 'BC카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (504, '삼성카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (505, '현대카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (506, '신한카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (508, '롯데카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (509, '하나카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (510, '수협카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (511, '우리카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (512, '광주카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (514, '농협카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (515, '제주카드', 0);";
            sql += "INSERT INTO cardtype(code, creditcomp, hidden) VALUES (517, '전북카드', 0);";

            // Nothing here checks for existing rows. Running this again adds a second set with new
            // nidx values and repeated code values.
            GVar.Db.ExecuteNonQuerySilent(sql);

            return true;
        }

        /// <summary>
        /// Adds login, certificate and query-state columns to credit_card, then links credit_card
        /// to cardtype with a foreign key. cardtype must already exist when this runs.
        /// </summary>
        private bool DBAlter_CreditCard()
        {
            string sql = string.Empty;

            sql  = "";
            sql += "ALTER TABLE `credit_card`";
            // aType, loginType and sbType are NOT NULL with no DEFAULT, so later inserts into
            // credit_card must supply them.
            sql += " ADD COLUMN `aType` TINYINT(4) NOT NULL COMMENT '고객구분',";
            sql += " ADD COLUMN `loginType` TINYINT(4) NOT NULL COMMENT '로그인구분',";
            sql += " ADD COLUMN `abCert` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '인증서명',";
            sql += " ADD COLUMN `abCertPass` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '인증서 암호',";
            sql += " ADD COLUMN `abID` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '로그인 아이디',";
            sql += " ADD COLUMN `abPwd` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '로그인 비밀번호',";
            sql += " ADD COLUMN `uIDNum` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '주민/사업자번호',";
            sql += " ADD COLUMN `sToMemo` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '롯데카드 법인 전용',";
            sql += " ADD COLUMN `drive` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '인증서 위치',";
            sql += " ADD COLUMN `sbType` TINYINT(4) NOT NULL COMMENT '롯데카드 법인 로그인 타입',";
            sql += " ADD COLUMN `resultType` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '결과내역 구분',";
            sql += " ADD COLUMN `edate` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '카드 최종 조회일',";
            // cardcode is nullable, so existing credit_card rows get NULL. That lets the foreign
            // key below be added even when rows are already present.
            sql += " ADD COLUMN `cardcode` INT(11) NULL COMMENT '카드코드'";
            GVar.Db.ExecuteNonQuery(sql);

            // The key points at cardtype.nidx, not cardtype.code. A credit_card row stores the
            // lookup row's nidx (1 for the first seeded row), not a value such as 501. ON DELETE
            // CASCADE removes credit_card rows when their cardtype row is deleted, and ON UPDATE
            // CASCADE carries nidx changes into cardcode.
            sql = "ALTER TABLE `credit_card` ADD CONSTRAINT `fk_credit_card__cardcode` FOREIGN KEY (`cardcode`) REFERENCES `cardtype` (`nidx`) ON UPDATE CASCADE ON DELETE CASCADE";
            GVar.Db.ExecuteNonQuery(sql);

            return true;
        }

        // 판매/발주 검수
        private bool DbUpdate_OrdCheck()
        {
            // Adds the same checkqty column to two detail tables, each through its own ALTER
            // statement, and returns true regardless of the outcome.
            string sql = "";

            sql = "ALTER TABLE `sale_d`";
            // Existing sale_d rows get checkqty 0 from the DEFAULT, so each row starts with
            // nothing inspected.
            sql += " ADD COLUMN `checkqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수 수량'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // buy_d gets an identical definition, so inspection quantity reads the same way for
            // sales and purchase orders.
            sql = "ALTER TABLE `buy_d`";
            sql += " ADD COLUMN `checkqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '검수 수량'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            return true;
        }
    }
}
