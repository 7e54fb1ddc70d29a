/*
 * Installs the database objects that one add-on feature needs by running fixed DDL and DML
 * statements one after another through GVar.Db. The first method builds the code dictionary and
 * the mapping and sync tables for ShopLinker, and adds a managed-code column to product_m. The
 * second method adds indexes on point columns in sale_d and receive. The third method adds an
 * office type column and a table for office hierarchy, then fills that table from the offices it
 * reads back. Each step depends on the tables that earlier steps or the existing schema provide,
 * so the statements must run in the order written.
 */
using DevExpress.Xpf.Core.Native;
using System.Data;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// AddonRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddonRegisterWindow : Window
    {
        /// <summary>
        /// Creates the ShopLinker tables and seeds the code dictionary in a fixed order. The insert
        /// runs after its CREATE TABLE, and the tables with foreign keys need customers, product_m,
        /// sale_ord_d and sale_d to exist already. It returns true once the last statement has run,
        /// and it has no failure branch of its own.
        /// </summary>
        private bool DbUpdate_ShopLinker()
        {
            string sq = string.Empty;

            #region -- DDL/DML INSTALL CONTANTS --
            // The dictionary is keyed by (cate_code, code), so the same code string such as '001'
            // can appear once in each category.
            sq = " CREATE TABLE `slinker_code` (";
            sq += " `cate_code` INT(11) NOT NULL COMMENT '카테고리 코드',";
            sq += " `code` VARCHAR(20) NOT NULL COMMENT '코드',";
            sq += " `name` VARCHAR(100) NOT NULL COMMENT '코드명',";
            sq += " `remarks` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '비고',";
            sq += " PRIMARY KEY (`cate_code`, `code`)";
            sq += " )";
            sq += " COMMENT='샵링커 코드사전'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // All dictionary rows go in as a single multi-row INSERT. That means one
            // ExecuteNonQuery call, and any duplicate (cate_code, code) pair would fail the whole
            // statement.
            sq = " INSERT INTO `slinker_code` (`cate_code`, `code`, `name`, `remarks`) ";
            sq += " VALUES ";
            // Category 0 holds the product sale-status codes '001' to '006', which the sale_status
            // column of slinker_prod is sized to hold.
            sq += " (0, '001', '판매중', '샵링커부품판매상태'),";
            sq += " (0, '002', '대기중', '샵링커부품판매상태'),";
            sq += " (0, '003', '판매중지', '샵링커부품판매상태'),";
            sq += " (0, '004', '품절', '샵링커부품판매상태'),";
            sq += " (0, '005', '삭제', '샵링커부품판매상태'),";
            sq += " (0, '006', '판매종료', '샵링커부품판매상태'),";
            // Category 1 holds the delivery-charge types '001' to '012', matching the
            // delivery_charge_type column of slinker_prod.
            sq += " (1, '001', '무료', '샵링커배송비형태'),";
            sq += " (1, '002', '착불', '샵링커배송비형태'),";
            sq += " (1, '003', '착불 선결제', '샵링커배송비형태'),";
            sq += " (1, '004', '3만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '005', '5만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '006', '7만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '007', '10만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '008', '4만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '009', '9800원이상무료', '샵링커배송비형태'),";
            sq += " (1, '010', '2만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '011', '6만원이상무료', '샵링커배송비형태'),";
            sq += " (1, '012', '수도권 무료배송', '샵링커배송비형태'),";
            // Category 2 holds the tax classification codes '001' to '005', matching the tax_yn
            // column of slinker_prod.
            sq += " (2, '001', '과세', '샵링커과면세구분'),";
            sq += " (2, '002', '면세', '샵링커과면세구분'),";
            sq += " (2, '003', '영수증여부', '샵링커과면세구분'),";
            sq += " (2, '004', '비과세', '샵링커과면세구분'),";
            sq += " (2, '005', '영세', '샵링커과면세구분'),";
            // Category 3 holds courier codes in the 'delvNNNN' form. Several entries share the
            // same display name under different codes, which the key allows because only
            // (cate_code, code) must be unique.
            sq += " (3, 'delv0001', 'HTH(삼성택배)', '샵링커택배사'),";
            sq += " (3, 'delv0002', '우체국택배', '샵링커택배사'),";
            sq += " (3, 'delv0003', '훼미리택배', '샵링커택배사'),";
            sq += " (3, 'delv0004', 'CJGLS택배', '샵링커택배사'),";
            sq += " (3, 'delv0005', 'KGB택배', '샵링커택배사'),";
            sq += " (3, 'delv0006', '로젠택배', '샵링커택배사'),";
            sq += " (3, 'delv0007', '트라넷', '샵링커택배사'),";
            sq += " (3, 'delv0008', '롯데택배', '샵링커택배사'),";
            sq += " (3, 'delv0009', 'KGB특급택배', '샵링커택배사'),";
            sq += " (3, 'delv0010', '한진택배', '샵링커택배사'),";
            sq += " (3, 'delv0011', '아주택배', '샵링커택배사'),";
            sq += " (3, 'delv0012', '옐로우캡', '샵링커택배사'),";
            sq += " (3, 'delv0013', 'KT로지스', '샵링커택배사'),";
            sq += " (3, 'delv0014', '대한통운', '샵링커택배사'),";
            sq += " (3, 'delv0015', '이클라인택배', '샵링커택배사'),";
            sq += " (3, 'delv0016', '편의점택배', '샵링커택배사'),";
            sq += " (3, 'delv0017', '에버런택배', '샵링커택배사'),";
            sq += " (3, 'delv0018', '건영택배', '샵링커택배사'),";
            sq += " (3, 'delv0019', '벨익스프레스', '샵링커택배사'),";
            sq += " (3, 'delv0020', '양양택배', '샵링커택배사'),";
            sq += " (3, 'delv0021', '일양택배', '샵링커택배사'),";
            sq += " (3, 'delv0023', '고려택배', '샵링커택배사'),";
            sq += " (3, 'delv0024', '사가와익스프레스', '샵링커택배사'),";
            sq += " (3, 'delv0025', '오렌지택배', '샵링커택배사'),";
            sq += " (3, 'delv0026', '경동택배', '샵링커택배사'),";
            sq += " (3, 'delv0027', '동서택배', '샵링커택배사'),";
            sq += " (3, 'delv0028', '한국택배', '샵링커택배사'),";
            sq += " (3, 'delv0029', '천일택배', '샵링커택배사'),";
            sq += " (3, 'delv0030', '중앙택배', '샵링커택배사'),";
            sq += " (3, 'delv0031', '대신택배', '샵링커택배사'),";
            sq += " (3, 'delv0032', '국제특송', '샵링커택배사'),";
            sq += " (3, 'delv0033', '삼조택배', '샵링커택배사'),";
            sq += " (3, 'delv0034', '쥬코택배', '샵링커택배사'),";
            sq += " (3, 'delv0035', '호남택배', '샵링커택배사'),";
            sq += " (3, 'delv0036', '현신택배', '샵링커택배사'),";
            sq += " (3, 'delv0037', '해동청', '샵링커택배사'),";
            sq += " (3, 'delv0038', '신세계', '샵링커택배사'),";
            sq += " (3, 'delv0039', '용운통운', '샵링커택배사'),";
            sq += " (3, 'delv0040', '인로스', '샵링커택배사'),";
            sq += " (3, 'delv0041', '삼성택배(HTH)', '샵링커택배사'),";
            sq += " (3, 'delv0042', '신세계택배(SEDEX)', '샵링커택배사'),";
            sq += " (3, 'delv0043', '사가와택배', '샵링커택배사'),";
            sq += " (3, 'delv0044', '벨익스프레스', '샵링커택배사'),";
            sq += " (3, 'delv0045', 'WPX택배', '샵링커택배사'),";
            sq += " (3, 'delv0046', '우체국택배', '샵링커택배사'),";
            sq += " (3, 'delv0047', 'CJGLS', '샵링커택배사'),";
            sq += " (3, 'delv0048', '삼영택배', '샵링커택배사'),";
            sq += " (3, 'delv0049', '업체직송', '샵링커택배사'),";
            sq += " (3, 'delv0050', '뉴한국택배물류', '샵링커택배사'),";
            sq += " (3, 'delv0051', '이클라인', '샵링커택배사'),";
            sq += " (3, 'delv0052', '우편등기', '샵링커택배사'),";
            sq += " (3, 'delv0053', '주코택배', '샵링커택배사'),";
            sq += " (3, 'delv0054', 'KGB', '샵링커택배사'),";
            sq += " (3, 'delv0055', '후다닥(퀵)', '샵링커택배사'),";
            sq += " (3, 'delv0056', '제니엘택배', '샵링커택배사'),";
            sq += " (3, 'delv0057', '코덱스택배', '샵링커택배사'),";
            sq += " (3, 'delv0058', '스마일택배', '샵링커택배사'),";
            sq += " (3, 'delv0059', '대신화물택배', '샵링커택배사'),";
            sq += " (3, 'delv0060', 'KT로직스택배', '샵링커택배사'),";
            sq += " (3, 'delv0061', '꼬모택배', '샵링커택배사'),";
            sq += " (3, 'delv0062', '리브로배송', '샵링커택배사'),";
            sq += " (3, 'delv0063', 'CJGLS', '샵링커택배사'),";
            sq += " (3, 'delv0064', '쎄덱스택배', '샵링커택배사'),";
            sq += " (3, 'delv0065', 'wpx택배', '샵링커택배사'),";
            sq += " (3, 'delv0066', '하나로택배', '샵링커택배사'),";
            sq += " (3, 'delv0067', '동부익스프레스', '샵링커택배사'),";
            sq += " (3, 'delv0068', '정안씨엘에스', '샵링커택배사'),";
            sq += " (3, 'delv0069', '일반우편', '샵링커택배사'),";
            sq += " (3, 'delv0070', '로엑스택배', '샵링커택배사'),";
            sq += " (3, 'delv0071', '비즈메카', '샵링커택배사'),";
            sq += " (3, 'delv0072', '평강물류', '샵링커택배사'),";
            sq += " (3, 'delv0073', '부경물류', '샵링커택배사'),";
            sq += " (3, 'delv0074', '밀양화물', '샵링커택배사'),";
            sq += " (3, 'delv0075', '에이스물류', '샵링커택배사'),";
            sq += " (3, 'delv0076', '호남화물', '샵링커택배사'),";
            sq += " (3, 'delv0077', '성훈물류', '샵링커택배사'),";
            sq += " (3, 'delv0078', '네덱스', '샵링커택배사'),";
            sq += " (3, 'delv0079', '이노지스택배', '샵링커택배사'),";
            sq += " (3, 'delv0080', '동원택배', '샵링커택배사'),";
            sq += " (3, 'delv0081', '한의사랑', '샵링커택배사'),";
            sq += " (3, 'delv0082', '선경물류', '샵링커택배사'),";
            sq += " (3, 'delv0083', '백산물류', '샵링커택배사'),";
            sq += " (3, 'delv0084', '영진물류', '샵링커택배사'),";
            sq += " (3, 'delv0085', 'EMS', '샵링커택배사'),";
            sq += " (3, 'delv0086', 'sc로지스', '샵링커택배사'),";
            sq += " (3, 'delv0087', '지산물류', '샵링커택배사'),";
            sq += " (3, 'delv0088', '방문수령', '샵링커택배사'),";
            sq += " (3, 'delv0089', '퀵배송(퀵서비스)', '샵링커택배사'),";
            sq += " (3, 'delv0090', '화물(가구직배송)', '샵링커택배사'),";
            sq += " (3, 'delv0091', 'GTX택배', '샵링커택배사'),";
            sq += " (3, 'delv0092', '한진정기화물', '샵링커택배사'),";
            sq += " (3, 'delv0093', '한덱스', '샵링커택배사'),";
            sq += " (3, 'delv0094', 'CJ대한통운', '샵링커택배사'),";
            sq += " (3, 'delv0095', '굿모닝택배', '샵링커택배사'),";
            sq += " (3, 'delv0096', '국제등기', '샵링커택배사'),";
            sq += " (3, 'delv0097', 'ACI', '샵링커택배사'),";
            sq += " (3, 'delv0098', 'TNT', '샵링커택배사'),";
            sq += " (3, 'delv0099', '익스델', '샵링커택배사'),";
            sq += " (3, 'delv0100', 'UPS', '샵링커택배사'),";
            sq += " (3, 'delv0101', '합동택배', '샵링커택배사'),";
            sq += " (3, 'delv0102', '지하철택배', '샵링커택배사'),";
            sq += " (3, 'delv0103', '드림택배(구:KG로지스택배)', '샵링커택배사'),";
            sq += " (3, 'delv0104', '드림택배(구:KG로지스)', '샵링커택배사'),";
            sq += " (3, 'delv0105', '용마로지스', '샵링커택배사'),";
            sq += " (3, 'delv0106', 'GSI Express', '샵링커택배사'),";
            sq += " (3, 'delv0107', 'CJ KOREA (Global)', '샵링커택배사'),";
            sq += " (3, 'delv0108', '페덱스(FEDEX)', '샵링커택배사'),";
            sq += " (3, 'delv0109', 'CJ GLS(HTH통합)', '샵링커택배사'),";
            sq += " (3, 'delv0110', 'GTX로지스', '샵링커택배사'),";
            sq += " (3, 'delv0111', '배송없음', '샵링커택배사'),";
            sq += " (3, 'delv0112', 'CJ대한통운(국제특송)', '샵링커택배사'),";
            sq += " (3, 'delv0113', '현대로지스틱스(국제특송)', '샵링커택배사'),";
            sq += " (3, 'delv0114', '동부대우전자', '샵링커택배사'),";
            sq += " (3, 'delv0115', '.', '샵링커택배사'),";
            sq += " (3, 'delv0116', '우체국 EMS', '샵링커택배사'),";
            sq += " (3, 'delv0117', '범한판토스', '샵링커택배사'),";
            sq += " (3, 'delv0118', '세방택배', '샵링커택배사'),";
            sq += " (3, 'delv0119', '농협택배', '샵링커택배사'),";
            sq += " (3, 'delv0120', 'SLX택배', '샵링커택배사'),";
            sq += " (3, 'delv0121', '성원글로벌', '샵링커택배사'),";
            sq += " (3, 'delv0122', 'HI택배', '샵링커택배사'),";
            // This is the last VALUES tuple, so it has no trailing comma. Any row added after it
            // must move the comma, or the SQL will not parse.
            sq += " (3, 'delv9999', '기타', '샵링커택배사')";
            GVar.Db.ExecuteNonQuery(sq);

            // Maps ShopLinker customer names to local customers. The AUTO_INCREMENT key lets one
            // ccode appear with several custname values, and the index on custname supports lookup
            // by name.
            sq = " CREATE TABLE `slinker_cust` (";
            sq += " `code` INT(11) NOT NULL AUTO_INCREMENT COMMENT '고유번호',";
            sq += " `ccode` INT(11) NOT NULL COMMENT '거래처코드',";
            sq += " `custname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '샵링커거래처명',";
            sq += " PRIMARY KEY (`code`),";
            sq += " INDEX `idx_slinker_cust__ccode` (`ccode`),";
            sq += " INDEX `idx_slinker_cust__custname` (`custname`),";
            // Cascading on update and delete keeps each mapping tied to its customers row.
            // Deleting a customer removes its mappings.
            sq += " CONSTRAINT `fk_slinker_cust__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT='샵링커 거래처 매핑 테이블'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // Maps each mall_id to exactly one local customer, since mall_id alone is the primary
            // key. A second mapping for the same mall would fail rather than be added.
            sq = " CREATE TABLE `slinker_mall` (";
            sq += " `mall_id` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '쇼핑몰ID',";
            sq += " `mall_name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '쇼핑몰명',";
            sq += " `ccode` INT(11) NOT NULL COMMENT '거래처코드',";
            sq += " PRIMARY KEY (`mall_id`),";
            sq += " INDEX `fk_slinker_mall__ccode` (`ccode`),";
            sq += " CONSTRAINT `fk_slinker_mall__ccode` FOREIGN KEY (`ccode`) REFERENCES `customers` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT='샵링커 쇼핑몰 매핑 테이블'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // Holds the mapping of local parts to ShopLinker products along with their sale
            // attributes. The code-valued columns are sized VARCHAR(10), which holds the
            // dictionary codes seeded above.
            sq = " CREATE TABLE `slinker_prod` (";
            // According to the column comment, 1 means the mapping uses the part code and 2 means
            // it uses a designated code. The default is 1.
            sq += " `synctype` TINYINT(4) NOT NULL DEFAULT '1' COMMENT '매핑구분(1:부품코드, 2:지정코드)',";
            sq += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sq += " `product_id` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '샵링커부품코드',";
            sq += " `product_name` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '샵링커부품명',";
            sq += " `keyword` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '샵링커부품약어',";
            sq += " `sale_status` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '샵링커판매상태',";
            sq += " `sale_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '샵링커쇼핑몰판매가',";
            sq += " `supply_price` DOUBLE NOT NULL DEFAULT '0' COMMENT '샵링커쇼핑몰공급가',";
            sq += " `delivery_charge_type` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '샵링커배송형태',";
            sq += " `tax_yn` VARCHAR(10) NOT NULL DEFAULT '' COMMENT '샵링커과면세구분',";
            // data_created has no default, so every insert must supply it. data_updated, by
            // contrast, is filled and refreshed by MySQL itself.
            sq += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sq += " `data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
            sq += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sq += " `data_updater` INT(11) NOT NULL DEFAULT '0' COMMENT '자료수정자',";
            // Because the key spans synctype, pcode and product_id, one part can map to several
            // ShopLinker products. It can also map to the same product under both sync types.
            sq += " PRIMARY KEY (`synctype`, `pcode`, `product_id`),";
            sq += " CONSTRAINT `fk_slinker_prod__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT='샵링커 부품 매핑 테이블'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // Links an order detail line, identified by (midx, seq) in sale_ord_d, to ShopLinker
            // and mall order numbers. Both numbers are part of the key, so one line can carry
            // several number pairs.
            sq = " CREATE TABLE `slinker_ord_d` (";
            sq += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sq += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            sq += " `shoplinkerid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '샵링커주문번호',";
            sq += " `mallid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '쇼핑몰주문번호',";
            sq += " PRIMARY KEY (`midx`, `seq`, `shoplinkerid`, `mallid`),";
            sq += " CONSTRAINT `fk_slinker_ord_d__midx_seq` FOREIGN KEY (`midx`, `seq`) REFERENCES `sale_ord_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT='주문 샵링커 동기화'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // Has the same shape as slinker_ord_d but hangs off sale_d. Its cascades follow sale_d
            // rows instead of order rows.
            sq = " CREATE TABLE `slinker_sale_d` (";
            sq += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sq += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            sq += " `shoplinkerid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '샵링커주문번호',";
            sq += " `mallid` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '쇼핑몰주문번호',";
            sq += " PRIMARY KEY (`midx`, `seq`, `shoplinkerid`, `mallid`),";
            sq += " CONSTRAINT `fk_slinker_sale_d__midx_seq` FOREIGN KEY (`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT='정비 샵링커 동기화'";
            sq += " CHARSET = utf8";
            sq += " ENGINE=InnoDB";
            GVar.Db.ExecuteNonQuery(sq);

            // Adds a nullable managed code with a unique index to product_m. In InnoDB many rows
            // may stay NULL, but any two non-NULL values must differ, so assigning a duplicate
            // code fails.
            sq = " ALTER TABLE `product_m`";
            sq += " ADD COLUMN `slinkercode` VARCHAR(50) NULL DEFAULT NULL COMMENT '샵링커 관리코드',";
            sq += " ADD UNIQUE INDEX `uniq_product_m__slinkercode` (`slinkercode`)";
            GVar.Db.ExecuteNonQuery(sq);

            // Maps a part to the name and option-name pair used in the non-SKU mode of ShopLinker.
            sq = " CREATE TABLE `slinker_prod_nosku` (";
            sq += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sq += " `pname` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '부품명',";
            sq += " `pname_op` VARCHAR(200) NOT NULL DEFAULT '' COMMENT '옵션명',";
            // Because the key is (pcode, pname, pname_op), one part can map to many name and
            // option pairs. Pairs left at the '' defaults still count as distinct key values.
            sq += " PRIMARY KEY(`pcode`, `pname`, `pname_op`),";
            sq += " CONSTRAINT `fk_slinker_prod_nosku__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE CASCADE";
            sq += " )";
            sq += " COMMENT = '샵링커 부품 매핑 테이블(일반방식 NO_SKU방식)'";
            sq += " CHARSET = utf8";
            sq += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuery(sq);
            #endregion

            // The result is constant. A caller learns of a failed statement only through whatever
            // ExecuteNonQuery itself does.
            return true;
        }

        /// <summary>
        /// Adds lookup indexes on point columns. It assumes sale_d.savepoint, receive.savepoint and
        /// receive.usepoint already exist.
        /// </summary>
        private bool DbUpdate_PointIndex()
        {
            string sq = string.Empty;

            #region -- DDL/DML INSTALL CONTANTS --
            sq = "ALTER TABLE `sale_d` ADD INDEX `idx_sale_d__savepoint` (`savepoint`)";
            GVar.Db.ExecuteNonQuery(sq);

            // Both indexes on receive are added in one ALTER, so the table is altered in a single
            // statement.
            sq = "ALTER TABLE `receive` ADD INDEX `idx_receive__savepoint` (`savepoint`), ADD INDEX `idx_receive__usepoint` (`usepoint`)";
            GVar.Db.ExecuteNonQuery(sq);
            #endregion

            return true;
        }

        /// <summary>
        /// Adds the office type, creates the parent-to-child office link table, marks office code 1
        /// as type 0, and then seeds links from the offices it reads. The UPDATE must run before
        /// the SELECT, because only rows already set to type 0 get links to every office.
        /// </summary>
        private bool DbUpdate_OfficesDirector()
        {
            string sq = string.Empty;
            DataTable dt1 = null;
            DataTable dt2 = null;
            int i;
            int j;

            #region -- DDL/DML INSTALL CONTANTS --
            sq = "";
            sq = "ALTER TABLE `offices`";
            // Every existing office starts with the default 2, which the comment defines as a
            // branch. 0 means head office and 1 means distributor.
            sq += " ADD COLUMN `officestype` TINYINT(4) NOT NULL DEFAULT '2' COMMENT '0:본사, 1:총판, 2:지점'";
            GVar.Db.ExecuteNonQuery(sq);

            sq = "";
            // Each row links a parent office (ocode) to a child office (sub_ocode). The key allows
            // each pair only once.
            sq = "CREATE TABLE `office_x_office` (";
            sq += " `ocode` INT(11) NOT NULL DEFAULT '0' COMMENT '상위사업장코드',";
            sq += " `sub_ocode` INT(11) NOT NULL DEFAULT '0' COMMENT '하위사업장코드',";
            sq += " `maintype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '연결구분(0 : 기본, 1:지정연결)',";
            sq += " PRIMARY KEY (`ocode`, `sub_ocode`),";
            sq += " INDEX `fk_office_x_office__scode` (`sub_ocode`),";
            // The foreign keys cascade only on update and declare no ON DELETE action. InnoDB
            // therefore refuses to delete an office while any link row still references it.
            sq += " CONSTRAINT `fk_office_x_office__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE,";
            sq += " CONSTRAINT `fk_office_x_office__scode` FOREIGN KEY (`sub_ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE";
            sq += " ) ENGINE=InnoDB CHARSET=utf8 COMMENT='사업장별 하위사업장지정'";
            GVar.Db.ExecuteNonQuery(sq);

            #region -- OFFICE DATA UPDATE(OfficesType = 0) --
            // Only the office with code 1 becomes type 0. If no such row exists, no office gets
            // links to others, and every office only gets the self-link below.
            sq = "UPDATE `offices` SET `officestype` = 0 WHERE `code` = 1";
            GVar.Db.ExecuteNonQuery(sq);
            #endregion

            #region -- OFFICE_X_OFFICE DATA INSERT --
            // Rows are read in ascending code order, after the type change above, so the loop sees
            // the new officestype values.
            sq = "SELECT a.code, a.officestype FROM offices AS a ORDER BY a.code ASC";
            dt1 = GVar.Db.GetDataTable(sq, true, false);
            // The inner loop walks this copy, so it visits every office row, the type-0 office
            // itself included.
            dt2 = dt1.Copy();
            for (i = 0; i < dt1.Rows.Count; i++)
            {
                DataRow dr1 = dt1.Rows[i];
                // officestype is NOT NULL and numeric, so parsing its text form yields the stored
                // value. For example, offices 1, 2 and 3, with only 1 at type 0, produce (1,1),
                // (1,2), (1,3), (2,2) and (3,3).
                if (int.Parse(dr1["officestype"].ToString()) == 0)
                {
                    for (j = 0; j < dt2.Rows.Count; j++)
                    {
                        DataRow dr2 = dt2.Rows[j];
                        sq = "";
                        sq += "INSERT INTO `office_x_office` (`ocode`, `sub_ocode`, `maintype`)";
                        sq += "VALUES (";
                        // Codes come from the table just read and are written as bare integers.
                        // maintype is 0, which the column comment calls the default link rather
                        // than a designated one.
                        sq += " " + dr1["code"].ToString();  // ocode
                        sq += ", " + dr2["code"].ToString(); // sub_ocode
                        sq += ", 0)"; // maintype
                        GVar.Db.ExecuteNonQuerySilent(sq);
                    }
                }
                else
                {
                    // Offices that are not type 0 each get a single link to themselves.
                    sq = "";
                    sq += "INSERT INTO `office_x_office` (`ocode`, `sub_ocode`, `maintype`)";
                    sq += "VALUES (";
                    sq += " " + dr1["code"].ToString();  // ocode
                    sq += ", " + dr1["code"].ToString(); // sub_ocode
                    sq += ", 0)"; // maintype
                    GVar.Db.ExecuteNonQuerySilent(sq);
                }
            }
            #endregion
            #endregion
            
            // Returns true after the loop, whatever each silent insert did.
            return true;
        }
    }
}
