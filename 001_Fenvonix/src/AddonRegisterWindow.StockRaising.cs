/*
 * Creates the database tables behind a stock record: a master table `stock_raising_m` holding a
 * running quantity per row, and a detail table `stock_raising_d` holding the individual movements
 * linked to a master row. Each CREATE TABLE statement is assembled by string concatenation and run
 * through `GVar.Db.ExecuteNonQuerySilent`. The master must be created first, because the detail
 * table's foreign key refers to it.
 */
using ZalneVia;
using ZalneVia.DB;
using ZalneVia.Email;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
	/// <summary>
	/// AddonRegisterWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class AddonRegisterWindow : Window
	{
		#region #01. 초기화
		/// <summary>
		/// Returns true unconditionally; the outcome of the two executions is never inspected, so
		/// callers cannot tell from this value whether the tables exist.
		/// </summary>
		private bool DbUpdate_Stockraising()
		{
			string query = "";
			query = "CREATE TABLE `stock_raising_m` (";
			query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT,";
			query += "	`pcode` INT(11) NOT NULL COMMENT '부품코드',";
			// The defaults of 1 for `scode` and `ocode` satisfy the foreign keys only if code 1
			// exists in `storehouses` and `offices`.
			query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
			query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장 코드',";
			query += "	`total` DOUBLE NOT NULL DEFAULT '0' COMMENT '현재 수량',";
			query += "	`stockno` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '이력번호' COLLATE 'utf8_general_ci',";
			query += "	PRIMARY KEY (`midx`) USING BTREE,";
			query += "	INDEX `idx_stockraising_m__stockno` (`stockno`) USING BTREE,";
			query += "	INDEX `fk_stockraising_m__pcode` (`pcode`) USING BTREE,";
			query += "	INDEX `fk_stockraising_m__ocode` (`ocode`) USING BTREE,";
			query += "	INDEX `fk_stockraising_m__scode` (`scode`) USING BTREE,";
			// RESTRICT blocks deleting an office, product or storehouse still referenced here,
			// while CASCADE propagates code changes into these rows.
			query += "	CONSTRAINT `fk_stockraising_m__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
			query += "	CONSTRAINT `fk_stockraising_m__pcode` FOREIGN KEY (`pcode`) REFERENCES `product_m` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
			query += "	CONSTRAINT `fk_stockraising_m__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
			query += ")";
			query += " COLLATE='utf8_general_ci'";
			query += " ENGINE=InnoDB";
			// Runs before the detail statement, since `fk_stock_raising_d__midx` cannot be created
			// until `stock_raising_m` exists.
			GVar.Db.ExecuteNonQuerySilent(query);
			query = " CREATE TABLE `stock_raising_d` (";
			query += "	`midx` INT(11) NOT NULL AUTO_INCREMENT,";
			query += "	`seq` INT(11) NOT NULL COMMENT '축산이력 처리순번',";
			query += "	`scode` INT(11) NOT NULL DEFAULT '1' COMMENT '창고코드',";
			query += "	`ocode` INT(11) NOT NULL DEFAULT '1' COMMENT '사업장코드',";
			query += "	`qnt` DOUBLE NOT NULL DEFAULT '0' COMMENT '수량',";
			query += "	`ccode` INT(11) NOT NULL DEFAULT '-1' COMMENT '거래처코드',";
			query += "	`type` INT(11) NOT NULL DEFAULT '1' COMMENT '0:입고, 1:출고',";
			query += "	`stype` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '생성화면 구분',";
			query += "	`slip_type` TINYINT(4) NOT NULL DEFAULT '0' COMMENT '전표구분{0:임의생성, 1:기초재고, 2:매입, 3:재고조정입고, 4:생산입고, 5:정비반품, 12:정비, 13:재고조정출고, 14:생산출고, 15:매입반품, 16:폐기(추후예정), 20:창고이동, 21:A/S}',";
			query += "	`slip_midx` INT(11) NOT NULL COMMENT '전표마스터번호',";
			query += "	`slip_seq` INT(11) NOT NULL DEFAULT '0' COMMENT '전표순번',";
			query += "	`dealdate` DATE NOT NULL COMMENT '거래일자',";
			query += "	`data_created` DATETIME NOT NULL COMMENT '자료등록일시',";
			query += "	`data_creator` INT(11) NOT NULL DEFAULT '0' COMMENT '자료등록자',";
			query += "	`del` INT(11) NOT NULL DEFAULT '0' COMMENT '삭제한 자료 ( 0 : 삭제 안함, 1: 삭제함)',";
			// Several detail rows share one `midx` and are distinguished by `seq`, making the key
			// composite.
			query += "	PRIMARY KEY (`midx`, `seq`) USING BTREE,";
			query += "	INDEX `idx_stock_raising_d__slip_midx` (`slip_midx`) USING BTREE,";
			query += "	INDEX `idx_stock_raising_d__slip_seq` (`slip_seq`) USING BTREE,";
			query += "	INDEX `fk_stock_raising_d__ocode` (`ocode`) USING BTREE,";
			query += "	INDEX `fk_stock_raising_d__scode` (`scode`) USING BTREE,";
			// ON DELETE CASCADE removes all of a master row's detail rows when that master row is
			// deleted.
			query += "	CONSTRAINT `fk_stock_raising_d__midx` FOREIGN KEY (`midx`) REFERENCES `stock_raising_m` (`midx`) ON UPDATE CASCADE ON DELETE CASCADE,";
			query += "	CONSTRAINT `fk_stock_raising_d__ocode` FOREIGN KEY (`ocode`) REFERENCES `offices` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT,";
			query += "	CONSTRAINT `fk_stock_raising_d__scode` FOREIGN KEY (`scode`) REFERENCES `storehouses` (`code`) ON UPDATE CASCADE ON DELETE RESTRICT";
			query += " )";
			query += " COLLATE='utf8_general_ci'";
			query += " ENGINE=InnoDB";
			GVar.Db.ExecuteNonQuerySilent(query);
			// Reached even if either statement did not create its table.
			return true;
		}
		#endregion
	}
}
