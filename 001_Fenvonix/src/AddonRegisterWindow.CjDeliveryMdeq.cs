/*
 * Brings a MySQL schema up to date for two add-ons by running fixed DDL strings through GVar.Db.
 * DbUpdate_CjDelivery creates the CJ parcel tables (an invoice-number range per office and the
 * invoice rows) and adds invoice columns to the sale_ord_d and buy_ord_d detail tables.
 * DbUpdate_MdeqStdCdInfoService creates udi_stock and two tables that reference it, then adds
 * medical-device columns to customers, offices and product_m. Each statement is sent with
 * ExecuteNonQuerySilent and its result is never read, so both methods return true whatever the
 * database does. Statements run strictly in order because later tables hold foreign keys to
 * earlier ones.
 */
using ZalneVia;
using MjWpfControls;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow
    {
        #region DbUpdate

        /// <summary>
        /// Returns true unconditionally once every statement has been sent; a caller cannot tell
        /// from the result whether any table or column was actually created.
        /// </summary>
        private bool DbUpdate_CjDelivery()
        {
            var sql = string.Empty;

            // Builds the CREATE TABLE by concatenation, so each fragment starts with a space to
            // keep tokens apart; there is no IF NOT EXISTS, so the outcome on a database that
            // already has the table is left to ExecuteNonQuerySilent.
            sql = "CREATE TABLE `cj_invoice_key` (";
            sql += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sql += " `ocode` INT(11) NULL DEFAULT NULL COMMENT '사업장코드',";
            sql += " `custid` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'cj택배고객id',";
            sql += " `custname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT 'cj택배계정id',";
            // The range bounds are DOUBLE, which stores whole numbers exactly only up to 2^53
            // (about 9.0e15), so invoice numbers of up to 15 digits keep every unit exact.
            sql += " `invoicest` DOUBLE NOT NULL DEFAULT '0' COMMENT 'cj운송장대역시작번호',";
            sql += " `invoiceend` DOUBLE NOT NULL DEFAULT '0' COMMENT 'cj운송장대역종료번호',";
            sql += " PRIMARY KEY(`code`),";
            sql += " INDEX `fk_cj_invoice_key__ocode` (`ocode`),";
            // ocode is nullable, so a key row may exist without an office; when an office row is
            // deleted, its key rows are deleted with it through ON DELETE CASCADE, and a change to
            // offices.code is carried over through ON UPDATE CASCADE.
            sql += " CONSTRAINT `fk_cj_invoice_key__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sql += " )";
            sql += " COMMENT = 'CJ택배 기본정보 관리'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";

            // offices must already exist for the foreign key above to be accepted.
            GVar.Db.ExecuteNonQuerySilent(sql);

            var columnCheckSql = "";
            // SHOW COLUMNS with LIKE returns one row per matching column, so a count of zero means
            // the column is absent; this guard makes re-running the update skip a column that is
            // already there.
            columnCheckSql = "SHOW COLUMNS FROM sale_ord_d LIKE 'invoiceno_det_moto'";
            // The two extra arguments to GetDataTable are passed as they stand; only the row count
            // of the result is used.
            if (GVar.Db.GetDataTable(columnCheckSql, true, false).Rows.Count == 0)
            {
                sql = "ALTER TABLE `sale_ord_d`";
                sql += " ADD COLUMN `invoiceno_det_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '송장번호'";
                GVar.Db.ExecuteNonQuerySilent(sql);
            }
            // Same check and ALTER as for sale_ord_d, repeated for the purchase-side detail table
            // so both tables end up with the same column.
            columnCheckSql = "SHOW COLUMNS FROM buy_ord_d LIKE 'invoiceno_det_moto'";
            if (GVar.Db.GetDataTable(columnCheckSql, true, false).Rows.Count == 0)
            {
                sql = "ALTER TABLE `buy_ord_d`";
                sql += " ADD COLUMN `invoiceno_det_moto` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '송장번호'";
                GVar.Db.ExecuteNonQuerySilent(sql);
            }

            //cj 송장번호 테이블
            sql = "CREATE TABLE `cj_invoice` (";
            // cust_id and invc_no are NOT NULL with no DEFAULT, because together they form the
            // primary key declared below.
            sql += " `cust_id` VARCHAR(20) NOT NULL COMMENT '고객ID',";
            sql += " `invc_no` VARCHAR(20) NOT NULL COMMENT '운송장번호',";
            sql += " `p_clsfcd` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[도착지서브]',";            //주소정제 API
            sql += " `p_subclsfcd` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[도착지서브코드]',";     //주소정제 API
            sql += " `p_clsfaddr` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[주소약칭]',";             //주소정제 API
            sql += " `p_clldlcbranshortnm` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[배송대리점명]',"; //주소정제 API
            sql += " `p_clldlvempnm` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[배송sm명]',";          //주소정제 API
            sql += " `p_clldlvempnicknm` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[sm뷴류코드]',";    //주소정제 API
            sql += " `p_rspsdiv` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[권역구분]',";               //주소정제 API
            sql += " `p_p2pcd` VARCHAR(400) NOT NULL DEFAULT '' COMMENT '주소정제API[P2P코드]',";                 //주소정제 API
            sql += " `goodsNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '부품명',";
            sql += " `takeDt` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '접수일자',";
            sql += " `goodscnt` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '부품수량',";
            sql += " `shipcharge` DOUBLE NOT NULL DEFAULT '0' COMMENT '배송비',";
            sql += " `freightcode` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '운임구분',";
            sql += " `boxtypecd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '박스타입',";
            sql += " `boxqty` DOUBLE NOT NULL DEFAULT '0' COMMENT '박스수량',";
            sql += " `remarks` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '비고또는배송메시지',";
            sql += " `sndCustNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송화인명',";
            sql += " `sndTelNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)연락처',";
            sql += " `sndHandNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)휴대폰',";
            sql += " `sndZipCd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)우편번호',";
            sql += " `sndZipSeq` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)우편일련변호',";
            sql += " `sndCustAddr1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)주소1',";
            sql += " `sndCustAddr2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '송)주소2',";
            sql += " `rcvCustNm` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수하인명',";
            sql += " `rcvTelNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)전화',";
            sql += " `rcvHandNo` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)휴대폰',";
            sql += " `rcvZipCd` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)우편번호',";
            sql += " `rcvZipSeq` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)우편일련번호',";
            sql += " `rcvCustAddr1` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)주소1',";
            sql += " `rcvCustAddr2` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)주소2',";
            // The _Real columns sit beside the masked receiver fields; the column comments
            // describe them as the same values with asterisks removed, so both forms can be kept
            // per invoice.
            sql += " `rcvCustNm_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수하인명(별표제거)',";
            sql += " `rcvTelNo_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)전화(별표제거)',";
            sql += " `rcvHandNo_Real` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '수)휴대폰(별표제거)',";
            // state is a small integer whose meaning is given only by the column comment: 0 not
            // sent, 1 sent, 2 cancelled, with new rows starting at 0.
            sql += " `state` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '상태(0:미전송, 1:전송완료, 2:취소완료)',";
            sql += " `custuseno` VARCHAR(50) NOT NULL DEFAULT '0' COMMENT 'EDI 출력 시 메인키값',";
            // The composite key allows the same invoice number under two different customer IDs,
            // but a second row with both the same cust_id and invc_no is rejected.
            sql += " PRIMARY KEY(`cust_id`, `invc_no`)";
            sql += " )";
            sql += " COMMENT = 'cj택배 송장번호'";
            sql += " COLLATE = 'utf8_general_ci'";
            sql += " ENGINE = INNODB";

            // cj_invoice has no foreign keys, so it does not depend on the tables created before
            // it.
            GVar.Db.ExecuteNonQuerySilent(sql);

            //cj 주문내역 -> 운임, 박스타입 컬럼 추가
            sql = "ALTER TABLE `sale_ord_d`";
            // Both columns go into one ALTER, which MySQL applies as a unit: if either column
            // already exists the whole statement fails and neither is added; unlike
            // invoiceno_det_moto there is no SHOW COLUMNS guard before it. The defaults, 3 for the
            // freight code and 2 for the box type, are what existing order rows receive.
            sql += " ADD COLUMN `invoiceno_frt_dv_cd` INT(11) NOT NULL DEFAULT '3' COMMENT 'cj택배 운임구분[1:선불,2:착불,3:신용]',";
            sql += " ADD COLUMN `invoiceno_box_type_cd` INT(11) NOT NULL DEFAULT '2' COMMENT 'cj택배 박스타입[1:극소,2:소,3:중,4:대,5:특대]'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Mirrors the sale_ord_d change on buy_ord_d so purchase and sale detail rows carry
            // the same freight and box-type codes.
            sql = "ALTER TABLE `buy_ord_d`";
            sql += " ADD COLUMN `invoiceno_frt_dv_cd` INT(11) NOT NULL DEFAULT '3' COMMENT 'cj택배 운임구분[1:선불,2:착불,3:신용]',";
            sql += " ADD COLUMN `invoiceno_box_type_cd` INT(11) NOT NULL DEFAULT '2' COMMENT 'cj택배 박스타입[1:극소,2:소,3:중,4:대,5:특대]'";
            GVar.Db.ExecuteNonQuerySilent(sql);
            // Reached after all statements have been sent; no result is checked.
            return true;
        }

        /// <summary>
        /// 의료기기 연동 추가
        /// </summary>
        /// <returns></returns>
        private bool DbUpdate_MdeqStdCdInfoService()
        {
            var sql = "";
            // udi_stock has to be created first in this method, because sale_d_udi and
            // stock_move_udi both declare foreign keys to udi_stock.midx.
            sql = "CREATE TABLE `udi_stock` (";
            sql += "`midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',\t";
            sql += "`dealdate` DATE NOT NULL COMMENT '입고일자',\t";
            sql += "`pcode` INT(11) NOT NULL COMMENT '부품코드',\t";
            sql += "`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',\t";
            sql += "`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',\t";
            sql += "`udi` VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'udi코드' COLLATE 'utf8_general_ci',\t";
            // f_qty holds the quantity at receipt and c_qty the quantity now, so goods issued from
            // a receipt are seen as the gap between the two.
            sql += "`f_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '최초입고수량',\t";
            sql += "`c_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '현수량',\t";
            sql += "`in_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입고구분[0:기초, 1:매입, 2:창고이동...]',\t";
            sql += "`link_key_mast` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_mast(툭정자료는 없음)' COLLATE 'utf8_general_ci',\t";
            sql += "`link_key_det` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_det(특정자료는 없음)' COLLATE 'utf8_general_ci',";
            sql += "`lotno` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '로트번호' COLLATE 'utf8_general_ci', ";
            sql += "`manufym` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '제조년월' COLLATE 'utf8_general_ci',";
            sql += "`timelimit` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '사용기한' COLLATE 'utf8_general_ci',";
            sql += "`itemseq` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '품목 일련번호' COLLATE 'utf8_general_ci',";
            // cur_qty_created is a 0/1 flag whose meaning comes from the column comment
            // (unconfirmed or confirmed).
            sql += "`cur_qty_created` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '확정여부(0:미확정, 1:확정)',";
            // data_updated is maintained by MySQL itself: it is set on insert and refreshed
            // whenever the row is updated, with no need for the application to write it.
            sql += "`data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',\t";
            sql += "PRIMARY KEY (`midx`) USING BTREE,\t";
            sql += "INDEX `fk_udi_stock__ocode` (`ocode`) USING BTREE,\t";
            sql += "INDEX `fk_udi_stock__scode` (`scode`) USING BTREE,\t";
            sql += "INDEX `idx_udi_stock__dealdate` (`dealdate`) USING BTREE,\t";
            sql += "INDEX `idx_udi_stock__udi` (`udi`) USING BTREE,\t";
            sql += "INDEX `idx_udi_stock__link_key_mast` (`link_key_mast`) USING BTREE,\t";
            sql += "INDEX `idx_udi_stock__link_key_det` (`link_key_det`) USING BTREE,\t";
            sql += "INDEX `fk_udi_stock__pcode` (`pcode`) USING BTREE,\t";
            // RESTRICT on all three references means an office, storehouse or product cannot be
            // deleted while any udi_stock row points at it, while a change to their code values
            // cascades into this table.
            sql += "CONSTRAINT `fk_udi_stock__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,\t";
            sql += "CONSTRAINT `fk_udi_stock__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT, ";
            sql += "CONSTRAINT `fk_udi_stock__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sql += ")";
            sql += "COMMENT='의료기기udi 입고내역'";
            sql += "COLLATE='utf8_general_ci'";
            sql += "ENGINE=InnoDB;";
            // The trailing semicolon and the tab characters are part of the statement text; MySQL
            // treats the tabs as whitespace.
            GVar.Db.ExecuteNonQuerySilent(sql);

            //정비 udi 출고내역
            sql = "CREATE TABLE `sale_d_udi` (\t\t";
            // Each sale_d_udi row ties one sale detail line (midx, seq) to a product and to a UDI
            // stock receipt.
            sql += "`midx` INT(11) NOT NULL COMMENT '마스터번호',\t";
            sql += "`seq` INT(11) NOT NULL COMMENT '디테일순번',\t";
            sql += "`pcode` INT(11) NOT NULL COMMENT '부품코드',\t";
            sql += "`udi_seq` INT(11) NOT NULL DEFAULT '0' COMMENT 'UDI 순번',\t";
            sql += "`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',\t";
            sql += "`udi` VARCHAR(100) NOT NULL DEFAULT '' COMMENT 'udi코드' COLLATE 'utf8_general_ci',";
            // udi_midx is nullable, and MySQL does not check a foreign key on a NULL value, so an
            // issue row may exist with no linked udi_stock receipt.
            sql += "`udi_midx` INT(11) NULL COMMENT 'UDI입고KEY',\t";
            sql += "`data_created` DATETIME NOT NULL COMMENT '자료등록일시',\t";
            // Widths match the formats in the column comments: 6 characters for a year plus month,
            // 8 for a full year-month-day in suplydate.
            sql += "`suplycontstdmt` VARCHAR(6) NOT NULL DEFAULT '' COMMENT '공급내역 보고 기준 월 YYYYMM' COLLATE 'utf8_general_ci',";
            sql += "`suplyflagcode` VARCHAR(5) NOT NULL DEFAULT '' COMMENT '공급 구분 코드( 1:출고 2:반품 3:페기 4:임대 5:회수)' COLLATE 'utf8_general_ci',";
            sql += "`suplytypecode` VARCHAR(5) NOT NULL DEFAULT '' COMMENT '공급 형태 코드( 1:제조수입판매 2:의료기관 3:약국개설자또는의약품도매상 4:견본품, 기부용, 군납용' COLLATE 'utf8_general_ci',";
            sql += "`bcnccode` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '거래처 코드(출고/반품은 필수)' COLLATE 'utf8_general_ci',";
            sql += "`isdiffdvyfg` VARCHAR(1) NOT NULL DEFAULT '0' COMMENT '납품장소 다름 여부(출고/반품/회수은 필수)' COLLATE 'utf8_general_ci',";
            sql += "`dvyfgplacebcnccode` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '납품장소 업체 거래처코드(출고, 납품장소 다름여부가 1이면 필수)' COLLATE 'utf8_general_ci',";
            sql += "`suplydate` VARCHAR(8) NOT NULL DEFAULT '' COMMENT '출고/반품/폐기/임대/회수 일자형식YYYYMMDD' COLLATE 'utf8_general_ci',";
            // The quantity and amount columns are nullable with NULL defaults, so an unfilled
            // value stays distinguishable from zero.
            sql += "`suplyqty` DOUBLE NULL DEFAULT NULL COMMENT '출고/반품/폐기/임대/회수 수량(회수는 suplyQty , indvdlzSuplyQty 둘 중하나는 필수)',";
            sql += "`indvdlzsuplyqty` DOUBLE NULL DEFAULT NULL COMMENT '포장내수량중 낱개 회수수량(회수는 suplyQty , indvdlzSuplyQty 둘 중하나는 필수)',";
            sql += "`suplyuntpc` DOUBLE NULL DEFAULT NULL COMMENT '공급단가(VAT포함, 원) (출고, 거래처가 요양기관은 필수) 콤마 제외',";
            sql += "`suplyamt` DOUBLE NULL DEFAULT NULL COMMENT '공급금액(VAT포함, 원) (출고, 거래처가 요양기관은 필수) 콤마 제외',";
            sql += "`remark` VARCHAR(650) NULL DEFAULT NULL COMMENT '비고' COLLATE 'utf8_general_ci',";
            sql += "`transfer_yn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전송여부',";
            // suplycontseq is declared NOT NULL without a DEFAULT, unlike the columns around it,
            // so inserts are expected to supply it.
            sql += "\t`suplycontseq` INT(11) NOT NULL COMMENT '공급내역 보고자료 일련번호',";
            // udi_seq is part of the key, so one sale line and product can hold several UDI rows,
            // numbered by udi_seq.
            sql += "PRIMARY KEY (`midx`, `seq`, `pcode`, `udi_seq`) USING BTREE,\t";
            sql += "INDEX `fk_sale_d_udi__pcode` (`pcode`) USING BTREE,\t";
            sql += "INDEX `fk_sale_d_udi__udi_midx` (`udi_midx`) USING BTREE,\t";
            // Deleting or re-keying a sale_d line removes or re-keys its UDI rows through the
            // cascade.
            sql += "CONSTRAINT `fk_sale_d_udi__midx_seq` FOREIGN KEY (`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,\t";
            sql += "CONSTRAINT `fk_sale_d_udi__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,\t";
            // Deleting a udi_stock receipt also deletes every issue row that refers to it.
            sql += "CONSTRAINT `fk_sale_d_udi__udi_midx` FOREIGN KEY (`udi_midx`) REFERENCES `udi_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE\t";
            sql += ")\t\t";
            sql += "COMMENT='정비 udi 출고내역'\t\t";
            sql += "COLLATE='utf8_general_ci'\t\t";
            sql += "ENGINE=InnoDB;\t\t";
            // sale_d and product_m must already exist for this table's foreign keys to be
            // accepted.
            GVar.Db.ExecuteNonQuerySilent(sql);

            //창고이동 udi 출고내역
            sql = "CREATE TABLE `stock_move_udi` (\t\t";
            // stock_move_udi follows the same pattern as sale_d_udi for warehouse moves, keyed by
            // move, product and UDI sequence with no detail-line number.
            sql += "`midx` INT(11) NOT NULL COMMENT '재고이동마스터',\t";
            sql += "`pcode` INT(11) NOT NULL COMMENT '부품코드',\t";
            sql += "`udi_seq` INT(11) NOT NULL DEFAULT '0' COMMENT 'UDI 순번',\t";
            sql += "`qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',\t";
            sql += "`udi_midx` INT(11) NULL COMMENT 'UDI입고KEY',\t";
            sql += "`data_created` DATETIME NOT NULL COMMENT '자료등록일시',\t";
            // Without a seq column, one move can hold a given product and udi_seq only once.
            sql += "PRIMARY KEY (`midx`, `pcode`, `udi_seq`) USING BTREE,\t";
            sql += "INDEX `fk_stock_move_udi__pcode` (`pcode`) USING BTREE,\t";
            sql += "INDEX `fk_stock_move_udi__udi_midx` (`udi_midx`) USING BTREE,\t";
            // The move reference targets stock_move.nidx, and deleting a move cascades to its UDI
            // rows.
            sql += "CONSTRAINT `fk_stock_move_udi__midx` FOREIGN KEY (`midx`) REFERENCES `stock_move` (`nidx`) ON UPDATE CASCADE ON DELETE CASCADE,\t";
            sql += "CONSTRAINT `fk_stock_move_udi__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,\t";
            sql += "CONSTRAINT `fk_stock_move_udi__udi_midx` FOREIGN KEY (`udi_midx`) REFERENCES `udi_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE\t";
            sql += ")\t\t";
            sql += "COMMENT='창고이동 udi 출고내역'\t\t";
            sql += "COLLATE='utf8_general_ci'\t\t";
            sql += "ENGINE=InnoDB;\t\t";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // The three customer columns are added in one ALTER and suplytypecode in a separate
            // one, so a failure of this statement, for example because one column exists, does not
            // stop the next ALTER from running.
            sql = "ALTER TABLE `customers`";
            sql += " ADD COLUMN `bcnccode` VARCHAR(30) NOT NULL DEFAULT '' COMMENT '의료기기 공급내역 보고 통합정보시스템 거래처코드',";
            sql += " ADD COLUMN `bcnccobdetailname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '의료기기 공급내역 거래처 업종 상세명',";
            sql += " ADD COLUMN `bcnccobflagcodenm` VARCHAR(1000) NOT NULL DEFAULT '' COMMENT '의료기기 공급내역 거래처 업종 코드'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // Existing customers get supply type '1' as the default value.
            sql = "ALTER TABLE `customers`";
            sql += " ADD COLUMN `suplytypecode` VARCHAR(5) NOT NULL DEFAULT '1' COMMENT '공급 형태 코드( 1:제조수입판매 2:의료기관 3:약국개설자또는의약품도매상 4:견본품, 기부용, 군납용'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // The login columns are plain VARCHAR(20), so values longer than 20 characters do not
            // fit.
            sql = "ALTER TABLE `offices`";
            sql += " ADD COLUMN `mdeq_id` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '의료기기 통합정보시스템 아이디',";
            sql += " ADD COLUMN `mdeq_pw` VARCHAR(20) NOT NULL DEFAULT '' COMMENT '의료기기 통합정보시스템 비밀번호'";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // All product_m columns are added in a single ALTER, so they are created together or,
            // if any one already exists, not at all.
            sql = "ALTER TABLE `product_m`";
            sql += " ADD COLUMN `udi_di` VARCHAR(60) NOT NULL DEFAULT '' COMMENT '의료기기 UDI-DI',";
            sql += " ADD COLUMN `meddevitemseq` INT(11) NULL DEFAULT NULL COMMENT '의료기기 품목 일련번호',";
            sql += " ADD COLUMN `seq` INT(11) NULL DEFAULT NULL COMMENT '모델명 일련번호',";
            sql += " ADD COLUMN `udidiseq` INT(11) NULL DEFAULT NULL COMMENT 'UDI-DI 일련번호',";
            sql += " ADD COLUMN `entpname` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '업체명',";
            sql += " ADD COLUMN `cobtypename` VARCHAR(1000) NOT NULL DEFAULT '' COMMENT '업체영업형태',";
            sql += " ADD COLUMN `itemname` VARCHAR(500) NOT NULL DEFAULT '' COMMENT '품목명',";
            sql += " ADD COLUMN `typename` VARCHAR(4000) NOT NULL DEFAULT '' COMMENT '모델명',";
            sql += " ADD COLUMN `brandname` VARCHAR(3000) NOT NULL DEFAULT '' COMMENT '제품명',";
            sql += " ADD COLUMN `permitno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '품목 허가번호',";
            sql += " ADD COLUMN `meaclassno` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '품목 분류번호',";
            sql += " ADD COLUMN `grade` VARCHAR(1) NOT NULL DEFAULT '' COMMENT '품목 등급',";
            sql += " ADD COLUMN `uselotno` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '로트번호 사용여부',";
            sql += " ADD COLUMN `useitemseq` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '일련번호 사용여부',";
            sql += " ADD COLUMN `usemanufym` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '제조연월 사용여부',";
            sql += " ADD COLUMN `usetimelimit` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '사용기한 사용여부',";
            // packquantity is nullable, so an unknown pack size stays NULL rather than 0.
            sql += " ADD COLUMN `packquantity` INT(11) NULL DEFAULT NULL COMMENT '포장내 수량',";
            sql += " ADD COLUMN `usersterilizationyn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '사용자멸균 정형용품 여부',";
            sql += " ADD COLUMN `kityn` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '세트화 구성 여부',";
            sql += " ADD COLUMN `rcpersalarycode` VARCHAR(60) NOT NULL DEFAULT '' COMMENT '보험코드(요양급여코드)'";

            GVar.Db.ExecuteNonQuerySilent(sql);

            // Returns true without inspecting any earlier statement, matching DbUpdate_CjDelivery.
            return true;
        }
        #endregion
    }
}
