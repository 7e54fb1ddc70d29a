/*
 * Moves and reorders car_category nodes in a three-level tree encoded in code2, a nine-character
 * code. Its first 3, 6 and 9 characters identify the level-0, level-1 and level-2 ancestry.
 * UpdateRow calls Insert_text, which computes the next free code2 and the parent names into
 * instance fields. The UPDATE that follows reads those fields at once, so the two calls must not
 * be separated or interleaved. SwapCategoryHierarchyDirect swaps the code2 prefixes of two
 * same-level nodes together with everything below them, inside one transaction. Insert and delete
 * do nothing and report success.
 */
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Data;
using Fenvonix.BaseClasses;
using System.Data.Common;


namespace Fenvonix.DbObject {
    using BaseClasses;
    
    /// <summary>
    /// 카테고리 트리 이동을 하는 테이블
    /// </summary>
    class CarCategoryMoveTable : TableBase {
        const string MAST_TABLE_NAME = "car_category";		//상품카테고리
        const string MAST_TABLE_PK = "code";				//상품카테고리 PK

        /// <summary>
        /// Set by Insert_text and read right after by UpdateProductCategoryItemTable. They are
        /// shared state for one move only.
        /// </summary>
        private string Code2;                              //새 코드
        private string Cate1_name = String.Empty;          //카테고리1 명칭
        private string Cate2_name = String.Empty;          //카테고리2 명칭

        public CarCategoryMoveTable(Database _db) : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true) {
        }

        /// <summary>
        /// Both are no-ops that return true, so callers see success without any database change.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false) {
            return true;
        }

        /// <summary>자료 중 1건 변경함</summary>
        /// <param name="_dtRow">변경할 정보</param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            if (!this.UpdateProductCategoryItemTable(_dtRow)) return false;

            return true;
        }

        bool UpdateProductCategoryItemTable(DataRow _dtRow) {
            // Int32.Parse throws on empty or non-numeric values. lv_before chooses which code
            // shape to generate, and code_after is the code of the new parent.
            Insert_text(Int32.Parse(_dtRow["lv_before"].ToString()), Int32.Parse(_dtRow["code_after"].ToString()));
            // An empty code means no code could be computed, for example on an empty table or a
            // missing parent. The move is then abandoned without any update.
            if (string.IsNullOrEmpty(this.Code2)) return false;

            string sql = string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sql = "UPDATE car_category SET ";
            sb.AppendFormat(" parent_code = {0}, ", _dtRow["code_after"]);
            // Code2 is never empty here; the move stops above when no code was found.
            sb.AppendFormat(" code2 = '{0}', ", this.Code2);
            sb.AppendFormat(" cate1_name = '{0}', ", EscapeSqlText(this.Cate1_name));
            sb.AppendFormat(" cate2_name = '{0}' ", EscapeSqlText(this.Cate2_name));
            // Only the moved row is matched, by its code before the move.
            sb.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow["code_before"]);
            sql += sb.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0) return false;

            return true;
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the text can sit inside a quoted SQL literal.
        /// For example, "O'Neil" becomes "O''Neil" and "a\b" becomes "a\\b". Null or empty text is
        /// returned as is.
        /// </summary>
        static string EscapeSqlText(string _text) {
            if (string.IsNullOrEmpty(_text)) return _text;
            return _text.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Resets the three fields, then fills them for level 0, 1 or 2. Any other level leaves
        /// them empty. It returns true in every case.
        /// </summary>
        private bool Insert_text(int _lv, int _code) {
          DbDataReader dr = null;
          string sql;

            Code2 = string.Empty;
            Cate1_name = String.Empty;
            Cate2_name = String.Empty;

            if (_lv == 0) {
                // Takes the highest top-level three-character prefix, adds one, and pads the rest
                // with zeros. For example, prefixes 001 to 004 give "005000000". _code is not used
                // here.
                sql = " select concat(lpad(max(a.code2) + 1,3,0),'000000') as new_code2 from (";
                sql += " select left(code2,3) as code2 from car_category";
                sql += " group by left(code2,3)) as a";
                if (GVar.Db.ExecuteReader(sql, out dr, true)) {
                    if (dr.Read()) {
                        Code2 = dr["new_code2"] == DBNull.Value ? string.Empty : dr["new_code2"].ToString();
                    }
                    dr.Close();
                }
            }
            else if (_lv == 1) {
                // Works inside the parent's three-character group and increments the highest
                // middle three characters. For example, parent "002000000" with child "002001000"
                // gives "002002000". With no children, the parent's own "000" gives "002001000".
                sql = " select concat(MAX(left(code2,3)), lpad(max(mid(code2,4,3)) + 1,3,0),'000') as new_code2 from car_category";
                sql += " where ";
                sql += " code2 like concat((select ";
                sql += " left(code2,3) from car_category ";
                sql += " where ";
                sql += " code = " + _code.ToString();
                sql += "),'%') ";
                sql += " group by left(code2,3) ";

                // The parent's name becomes cate1_name.
                string sql1 = " select name from car_category";
                sql1 += " where ";
                sql1 += " code = " + _code.ToString();
                if (GVar.Db.ExecuteReader(sql, out dr, true)) {
                    if (dr.Read()) {
                        Code2 = dr["new_code2"] == DBNull.Value ? string.Empty : dr["new_code2"].ToString();
                    }
                    dr.Close();
                }

                if (GVar.Db.ExecuteReader(sql1, out dr, true)) {
                    if (dr.Read()) {
                        Cate1_name = dr["name"] == DBNull.Value ? string.Empty : dr["name"].ToString();
                    }
                    dr.Close();
                }
            }
            else if (_lv == 2) {
                // Works inside the parent's six-character group and increments the last three
                // characters. For example, parent "002003000" with no children gives "002003001".
                sql = " select concat(MAX(left(code2,6)), lpad(max(right(code2,3)) + 1,3,0)) as new_code2 from car_category";
                sql += " where ";
                sql += " code2 like concat((select ";
                sql += " left(code2,6) from car_category ";
                sql += " where ";
                sql += " code = " + _code.ToString();
                sql += "),'%') ";
                sql += " group by left(code2,6) ";


                // name1 is the name of the parent's own parent and name2 is the parent's name.
                // These fill cate1_name and cate2_name.
                string sql1 = " select a.name as name1, b.name2 as name2 from car_category a,";
                sql1 += " (select name as name2, parent_code from car_category where ";
                sql1 += " code = " + _code.ToString();
                sql1 += ") b ";
                sql1 += " where a.code = b.parent_code";

                if (GVar.Db.ExecuteReader(sql, out dr, true)) {
                    if (dr.Read()) {
                        Code2 = dr["new_code2"] == DBNull.Value ? string.Empty : dr["new_code2"].ToString();
                    }
                    dr.Close();
                }

                if (GVar.Db.ExecuteReader(sql1, out dr, true)) {
                    if (dr.Read()) {
                        Cate1_name = dr["name1"] == DBNull.Value ? string.Empty : dr["name1"].ToString();
                        Cate2_name = dr["name2"] == DBNull.Value ? string.Empty : dr["name2"].ToString();
                    }
                    dr.Close();
                }
            }
            
            if (dr != null) {
                dr.Close();
            }
            return true;
        }

        /// <summary>
        ///   A와 B 카테고리 교체 (상하위 포함)
        /// </summary>
        public bool SwapCategoryHierarchyDirect(DataRow rowA, DataRow rowB) {
            int lvA = Convert.ToInt32(rowA["lv"]);
            int lvB = Convert.ToInt32(rowB["lv"]);

            // Only nodes on the same level can swap, and both codes must be non-empty and
            // different.
            if (lvA != lvB) return false; // 레벨이 다르면 취소

            string codeA = rowA["code2"].ToString();
            string codeB = rowB["code2"].ToString();

            if (string.IsNullOrEmpty(codeA) || string.IsNullOrEmpty(codeB) || codeA == codeB)
                return false;

            // The prefix length is 3 for level 0, 6 for level 1, and 9 for any other level.
            // Substring throws if a code2 is shorter than the prefix, and that happens before the
            // try block.
            int prefixLength = (lvA == 0) ? 3 : (lvA == 1 ? 6 : 9);
            string prefixA = codeA.Substring(0, prefixLength);
            string prefixB = codeB.Substring(0, prefixLength);

            // An all-nines prefix serves as temporary storage. SUBSTRING is 1-based, so for a
            // prefix length of 3 the start of 4 keeps everything after the prefix.
            string tempPrefix = new string('9', prefixLength);
            int startIndex = prefixLength + 1;

            using (DbTransaction transaction = GVar.Db.BeginTransaction()) {
                try {
                    string sql = string.Empty;

                    // A → 임시 (9xx...)
                    sql = $"UPDATE {MAST_TABLE_NAME} SET code2 = CONCAT('{tempPrefix}', SUBSTRING(code2, {startIndex})) WHERE code2 LIKE '{prefixA}%'";
                    // Each step must change at least one row. Otherwise everything is rolled back
                    // and false is returned.
                    if (GVar.Db.ExecuteNonQuery(sql, transaction) <= 0) { transaction.Rollback(); return false; }

                    // B → A
                    sql = $"UPDATE {MAST_TABLE_NAME}  SET code2 = CONCAT('{prefixA}', SUBSTRING(code2, {startIndex})) WHERE code2 LIKE '{prefixB}%'";
                    if (GVar.Db.ExecuteNonQuery(sql, transaction) <= 0) { transaction.Rollback(); return false; }

                    // 임시(9xx) → B
                    sql = $"UPDATE {MAST_TABLE_NAME} SET code2 = CONCAT('{prefixB}', SUBSTRING(code2, {startIndex})) WHERE code2 LIKE '{tempPrefix}%'";
                    if (GVar.Db.ExecuteNonQuery(sql, transaction) <= 0) { transaction.Rollback(); return false; }

                    transaction.Commit();
                    return true;
                } catch {
                    transaction.Rollback();
                    return false;
                }
            }
        }
    }
}
