/*
 * Extends an existing MySQL schema with shelf-life tracking for parts; this partial-class piece of
 * the add-on registration window holds one method. It sends five DDL statements in order through
 * GVar.Db.ExecuteNonQuerySilent: flag columns on product_m, a per-receipt lot table, expiry
 * columns on buy_d and sale_d, and two tables that split sales and stock moves across lots. The
 * order matters because buy_d and both later tables hold foreign keys to expriation_stock, which
 * must already exist. It returns true once all five calls have run and does not look at their
 * results.
 */
using System.Security.Cryptography;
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
        /// <summary>
        /// 230925 소비기한관리기능 추가
        /// </summary>
        private bool DbUpdate_Expriation()
        {
            // One string is reused for every statement; each block starts with a plain assignment
            // so no text from the previous statement carries over.
            string sQuery = string.Empty;
            sQuery = "ALTER TABLE `product_m`";
            // expriation_yn turns tracking on per part, and expriation_type says whether the
            // stored lot date is an expiry date (0) or a manufacture date (1).
            sQuery += " ADD COLUMN `expriation_yn` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '소비기한관리부품여부(0:관리안함, 1:관리함)',";
            sQuery += " ADD COLUMN `expriation_type` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '소비기한타입(0:소비기한, 1:제조일자)',";
            // All three columns go in one ALTER, so they are added together or not at all.
            sQuery += " ADD COLUMN `expriation_day` DOUBLE NOT NULL DEFAULT '0' COMMENT '소비기한적정기한'";
            GVar.Db.ExecuteNonQuerySilent(sQuery);
            

            // Each row is one received lot of a part at an office and storehouse; f_qty keeps the
            // quantity first received and c_qty the quantity still on hand. midx is the key the
            // other new tables point at.
            sQuery = "CREATE TABLE `expriation_stock` (";
            sQuery += " `midx` INT(11) NOT NULL AUTO_INCREMENT COMMENT '마스터번호',";
            sQuery += " `dealdate` DATE NOT NULL COMMENT '입고일자',";
            sQuery += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sQuery += " `ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
            sQuery += " `scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
            // Nullable, and read as an expiry or a manufacture date according to the part's
            // expriation_type.
            sQuery += " `expriation_date` DATE NULL DEFAULT NULL COMMENT '소비기한/제조일자',";            
            sQuery += " `f_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '최초입고수량',";
            sQuery += " `c_qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '현수량',";
            sQuery += " `in_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '입고구분[0:기초, 1:매입, 2:창고이동...]',";
            // The link keys default to an empty string rather than NULL, so rows with no source
            // document still satisfy NOT NULL.
            sQuery += " `link_key_mast` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_mast(툭정자료는 없음)',";
            sQuery += " `link_key_det` VARCHAR(100) NOT NULL DEFAULT '' COMMENT '입고key_det(특정자료는 없음)',";
            // MySQL refreshes data_updated on every change to the row, with no value needed from
            // the application.
            sQuery += " `data_updated` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP COMMENT '자료수정일시',";
            sQuery += " PRIMARY KEY(`midx`),";
            sQuery += " INDEX `fk_expriation_stock__ocode` (`ocode`),";
            sQuery += " INDEX `fk_expriation_stock__pcode` (`pcode`),";
            sQuery += " INDEX `fk_expriation_stock__scode` (`scode`),";
            sQuery += " INDEX `idx_expriation_stock__dealdate` (`dealdate`),";
            sQuery += " INDEX `idx_expriation_stock__expriation_date` (`expriation_date`),";
            sQuery += " INDEX `idx_expriation_stock__link_key_mast` (`link_key_mast`),";
            sQuery += " INDEX `idx_expriation_stock__link_key_det` (`link_key_det`),";
            // ON DELETE RESTRICT blocks deleting an office, part or storehouse while lots refer to
            // it; code changes cascade into the lots.
            sQuery += " CONSTRAINT `fk_expriation_stock__ocode` FOREIGN KEY(`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sQuery += " CONSTRAINT `fk_expriation_stock__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sQuery += " CONSTRAINT `fk_expriation_stock__scode` FOREIGN KEY(`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
            sQuery += " )";
            sQuery += " COMMENT = '[소비기한]제품 입고내역'";
            sQuery += " COLLATE = 'utf8_general_ci'";
            sQuery += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuerySilent(sQuery);


            // Needs expriation_stock from the step above; with RESTRICT, a lot that purchase lines
            // point at cannot be deleted.
            sQuery = "ALTER TABLE `buy_d`";
            sQuery += " ADD COLUMN `expriation_date` DATE NULL DEFAULT NULL COMMENT '소비기한',";
            sQuery += " ADD COLUMN `expriation_midx` INT(11) NULL DEFAULT NULL COMMENT '소비기한입고KEY',";
            sQuery += " ADD CONSTRAINT `fk_buy_d__expriation_midx` FOREIGN KEY(`expriation_midx`) REFERENCES `expriation_stock` (`midx`) ON UPDATE CASCADE ON DELETE RESTRICT";
            GVar.Db.ExecuteNonQuerySilent(sQuery);

            // sale_d only gets a date column here; the links from sales to lots live in
            // sale_d_expriation.
            sQuery = "ALTER TABLE `sale_d` ADD COLUMN `expriation_date` DATE NULL DEFAULT NULL COMMENT '소비기한'";
            GVar.Db.ExecuteNonQuerySilent(sQuery);

            // Splits one sale line across lots: a line of 10 drawn from lots holding 6 and 4
            // becomes two rows that differ only in expriation_seq, with qty 6 and 4.
            sQuery = "CREATE TABLE `sale_d_expriation` (";
            sQuery += " `midx` INT(11) NOT NULL COMMENT '마스터번호',";
            sQuery += " `seq` INT(11) NOT NULL COMMENT '디테일순번',";
            sQuery += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sQuery += " `expriation_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '소비기한 순번',";
            sQuery += " `expriation_date` DATE NULL DEFAULT NULL COMMENT '소비기한/제조일자',";
            sQuery += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            sQuery += " `expriation_midx` INT(11) NULL DEFAULT NULL COMMENT '소비기한입고KEY',";
            sQuery += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sQuery += " PRIMARY KEY(`midx`, `seq`, `pcode`, `expriation_seq`),";
            sQuery += " INDEX `fk_sale_d_expriation__pcode` (`pcode`),";
            sQuery += " INDEX `fk_sale_d_expriation__udi_midx` (`expriation_midx`),";
            // Deleting a sale line, or the lot it drew from, removes these rows by cascade.
            sQuery += " CONSTRAINT `fk_sale_d_expriation__midx_seq` FOREIGN KEY(`midx`, `seq`) REFERENCES `sale_d` (`midx`, `seq`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sQuery += " CONSTRAINT `fk_sale_d_expriation__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sQuery += " CONSTRAINT `fk_sale_d_expriation__expriation_midx` FOREIGN KEY(`expriation_midx`) REFERENCES `expriation_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sQuery += " )";
            sQuery += " COMMENT = '[소비기한]제품 정비내역'";
            sQuery += " COLLATE = 'utf8_general_ci'";
            sQuery += " ENGINE = INNODB";
            GVar.Db.ExecuteNonQuerySilent(sQuery);
            

            // Same split for stock moves, keyed by the move and part instead of a sale line, and
            // linked to stock_move by its nidx column.
            sQuery = "CREATE TABLE `stock_move_expriation` (";
            sQuery += " `midx` INT(11) NOT NULL COMMENT '재고이동마스터',";
            sQuery += " `pcode` INT(11) NOT NULL COMMENT '부품코드',";
            sQuery += " `expriation_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '소비기한순번',";
            sQuery += " `expriation_date` DATE NULL DEFAULT NULL COMMENT '소비기한/제조일자',";
            sQuery += " `qty` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
            sQuery += " `expriation_midx` INT(11) NULL DEFAULT NULL COMMENT '소비기한입고KEY',";
            sQuery += " `data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
            sQuery += " PRIMARY KEY(`midx`, `pcode`, `expriation_seq`),";
            sQuery += " INDEX `fk_stock_move_expriation__pcode` (`pcode`),";
            sQuery += " INDEX `fk_stock_move_expriation_midx` (`expriation_midx`),";
            sQuery += " CONSTRAINT `fk_stock_move_expriation__midx` FOREIGN KEY(`midx`) REFERENCES `stock_move` (`nidx`) ON UPDATE CASCADE ON DELETE CASCADE,";
            sQuery += " CONSTRAINT `fk_stock_move_expriation__pcode` FOREIGN KEY(`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
            sQuery += " CONSTRAINT `fk_stock_move_expriation__expriation_midx` FOREIGN KEY(`expriation_midx`) REFERENCES `expriation_stock` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE";
            sQuery += " )";
            sQuery += " COMMENT = '[소비기한]제품 창고이동내역'";
            sQuery += " COLLATE = 'utf8_general_ci'";
            sQuery += " ENGINE = InnoDB";
            GVar.Db.ExecuteNonQuerySilent(sQuery);
            // Reached after all five calls have run.
            return true;
        }
    }
}
