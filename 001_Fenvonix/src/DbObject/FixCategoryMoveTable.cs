/*
 * Moves one fix_category row under a new parent and swaps the code2 prefixes of two same-level
 * rows. UpdateRow validates the row. UpdateProductCategoryItemTable then clears the shared fields
 * Code2, Cate1_name and Cate2_name, lets Insert_text fill them from the database, and writes them
 * back with the new parent_code in a single UPDATE. code2 is handled as three 3-character
 * segments, one per level, so a prefix match selects a row together with every row beneath it.
 * SwapCategoryHierarchyDirect relies on that to exchange whole subtrees in one transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Text;
using ZalneVia.DB;
using Fenvonix.DbObject;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
    internal class FixCategoryMoveTable : TableBase
    {
        private const string MAST_TABLE_NAME = "fix_category";

        private const string MAST_TABLE_PK = "code";

        /// <summary>
        /// Scratch results of Insert_text, read right after it by UpdateProductCategoryItemTable;
        /// Code2 has no initializer, so it starts null.
        /// </summary>
        string Code2;

        string Cate1_name = string.Empty;

        string Cate2_name = string.Empty;

        public FixCategoryMoveTable(Database _db)
            : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
        { }

        /// <summary>
        /// Reports success without running any SQL, and DeleteRow below does the same, so this
        /// class only changes existing rows.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return (true);
        }

        #region DB처리 Function

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
           return (true);
        }

        /// <summary>
        /// Passing _isCheckedValidity as true skips IsValidInput when the caller has already
        /// validated the row.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                // 입력 검증
                if (!IsValidInput(SaveMode.EDIT, _dtRow))
                    return false;
            }

            // fix_category에 새로운 위치로 update.
            if (!UpdateProductCategoryItemTable(_dtRow))
                return false;

            return true;
        }
        /// <summary>
        /// Reads lv_before, code_after and code_before from _dtRow through int.Parse, which throws
        /// FormatException when a value is empty or not a number.
        /// </summary>
        private bool UpdateProductCategoryItemTable(DataRow _dtRow)
        {
            // Cleared first so nothing from an earlier move leaks into this UPDATE. An empty Code2
            // afterwards means Insert_text found no new position, for example when lv_before is
            // not 0, 1 or 2 or the code2 query returned NULL.
            Code2 = string.Empty;
            Cate1_name = string.Empty;
            Cate2_name = string.Empty;
            Insert_text(int.Parse(_dtRow["lv_before"].ToString()),int.Parse(_dtRow["code_after"].ToString()));
            if (string.IsNullOrEmpty(Code2))
                return false;

            string query = string.Empty;
            StringBuilder valStr = new StringBuilder();
            query = "UPDATE fix_category SET ";
            valStr.AppendFormat(" parent_code = {0}, ", int.Parse(_dtRow["code_after"].ToString()));
            valStr.AppendFormat(" code2 = '{0}', ", (Code2 ?? string.Empty).Replace("'", "''"));
            valStr.AppendFormat(" cate1_name = '{0}', ", Cate1_name.Replace("'", "''"));
            valStr.AppendFormat(" cate2_name = '{0}' ", Cate2_name.Replace("'", "''"));
            // Only the row whose code equals code_before is rewritten, and rows beneath it keep
            // their old code2 values; zero affected rows counts as failure.
            valStr.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, int.Parse(_dtRow["code_before"].ToString()));
            query += valStr.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0)
                return false;


            return true;
        }

        // 새 위치의 code2 값과 상위 카테고리명을 구한다.
        private bool Insert_text(int _lv, int _code)
        {
            // _lv selects how many leading code2 segments come from the new parent, whose code is
            // _code, and level 0 ignores _code. The method always returns true and reports its
            // results through the three fields.
            DbDataReader reader = null;
            string strQuery;

            // 1depth
            if (_lv == 0)
            {
                // Level 0 takes the largest 3-character prefix over all rows, adds one, pads it to
                // three digits and appends six zeros: prefixes 001 and 002 give 003000000.
                strQuery = " select concat(lpad(max(a.code2) + 1,3,0),'000000') as new_code2 from (";
                strQuery += " select left(code2,3) as code2 from fix_category";
                strQuery += " group by left(code2,3)) as a";
                if (GVar.Db.ExecuteReader(strQuery, out reader))
                {
                    if (reader.Read())
                    {
                        Code2 = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                    }
                    reader.Close();
                }
            }
            else
            {
                string strQuery1;
                if (_lv == 1)   // 2depth
                {
                    // Level 1 keeps the parent's first three characters and raises the largest
                    // middle segment among rows sharing them: parent 003000000 with children
                    // 003001000 and 003002000 gives 003003000.
                    strQuery = " select concat(MAX(left(code2,3)), lpad(max(mid(code2,4,3)) + 1,3,0),'000') as new_code2 from fix_category";
                    strQuery += " where ";
                    strQuery += " code2 like concat((select ";
                    strQuery += " left(code2,3) from fix_category ";
                    strQuery += " where ";
                    strQuery += " code = " + _code.ToString();
                    strQuery += "),'%') ";
                    strQuery += " group by left(code2,3) ";

                    strQuery1 = " select name from fix_category";
                    strQuery1 += " where ";
                    strQuery1 += " code = " + _code.ToString();
                    if (GVar.Db.ExecuteReader(strQuery, out reader))
                    {
                        if (reader.Read())
                        {
                            Code2 = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                        }
                        reader.Close();
                    }
                    if (GVar.Db.ExecuteReader(strQuery1, out reader))
                    {
                        if (reader.Read())
                        {
                            Cate1_name = (reader["name"] == DBNull.Value) ? string.Empty : reader["name"].ToString();
                        }
                        reader.Close();
                    }

                }
                else if (_lv == 2)    // 3depth
                {
                    // Level 2 works the same way on the first six characters and the last segment:
                    // parent 003002000 with child 003002001 gives 003002002.
                    strQuery = " select concat(MAX(left(code2,6)), lpad(max(right(code2,3)) + 1,3,0)) as new_code2 from fix_category";
                    strQuery += " where ";
                    strQuery += " code2 like concat((select ";
                    strQuery += " left(code2,6) from fix_category ";
                    strQuery += " where ";
                    strQuery += " code = " + _code.ToString();
                    strQuery += "),'%') ";
                    strQuery += " group by left(code2,6) ";

                    // Joins the new parent (b) to its own parent (a), so Cate1_name takes the
                    // grandparent's name and Cate2_name the parent's; with no grandparent row both
                    // stay empty.
                    strQuery1 = " select a.name as name1, b.name2 as name2 from fix_category a,";
                    strQuery1 += " (select name as name2, parent_code from fix_category where ";
                    strQuery1 += " code = " + _code.ToString();
                    strQuery1 += ") b ";
                    strQuery1 += " where a.code = b.parent_code";

                    if (GVar.Db.ExecuteReader(strQuery, out reader))
                    {
                        if (reader.Read())
                        {
                            Code2 = (reader["new_code2"] == DBNull.Value) ? string.Empty : reader["new_code2"].ToString();
                        }
                        reader.Close();
                    }
                    if (GVar.Db.ExecuteReader(strQuery1, out reader))
                    {
                        if (reader.Read())
                        {
                            Cate1_name = (reader["name1"] == DBNull.Value) ? string.Empty : reader["name1"].ToString();
                            Cate2_name = (reader["name2"] == DBNull.Value) ? string.Empty : reader["name2"].ToString();
                        }
                        reader.Close();
                    }

                }
            }

            // reader is still null when _lv is outside 0 to 2, because no query ran.
            if (reader != null)
            {
                reader.Close();
            }
            return true;
        }
        #endregion
        #region ;  Swap Functions
        /// <summary>
        /// 전/후행에 관계없이, 하이라키의 형제 노드간 Code2 값을 DB 트랜잭션으로 직접 교환합니다.
        /// </summary>
        /// <param name="rowA">첫 번째 그리드에서 선택된 행</param>
        /// <param name="rowB">두 번째 그리드에서 선택된 행</param>
        /// <returns>성공 시 true, 실패 시 false</returns>
        public bool SwapCategoryHierarchyDirect(DataRow rowA, DataRow rowB)
        {
                // 1. 계층 검증
                int lvA = Convert.ToInt32(rowA["lv"]);
                int lvB = Convert.ToInt32(rowB["lv"]);

                if (lvA != lvB) return false; // 레벨이 다름

                string codeA = rowA["code2"].ToString();
                string codeB = rowB["code2"].ToString();
                if (string.IsNullOrEmpty(codeA) || string.IsNullOrEmpty(codeB) || codeA == codeB) return false;

                // 2. 레벨별 키 길이 결정
                int keyLength = (lvA == 0) ? 3 : (lvA == 1) ? 6 : 9;
                // keyLength is 3 at level 0, 6 at level 1 and 9 at any other level. Substring
                // throws ArgumentOutOfRangeException when a code2 is shorter than that, before any
                // transaction opens.
                string keyA = codeA.Substring(0, keyLength).Replace("'", "''");
                string keyB = codeB.Substring(0, keyLength).Replace("'", "''");
                string tempKey = new string('9', keyLength);
                // SQL SUBSTRING counts from 1, so a start of keyLength + 1 keeps everything after
                // the key: SUBSTRING(code2, 4) drops a 3-character prefix.
                int subCode2StartIndex = keyLength + 1;

                // 3. DB 트랜잭션 생성
                using (DbTransaction t = GVar.Db.BeginTransaction())
                {
                    try // 트랜잭션을 위한 내부 TRY-CATCH
                    {
                        string temp = string.Empty;

                        // 4. 수동 Code2 스와핑 (3개 UPDATE 쿼리)

                        // 4-1. A를 임시 키로 이동
                        temp = string.Format(
                            "UPDATE {0} SET code2 = CONCAT('{1}', SUBSTRING(code2, {2})) WHERE code2 LIKE '{3}%'",
                            MAST_TABLE_NAME, tempKey, subCode2StartIndex, keyA);
                        // The three steps park A's rows under tempKey (keyLength nines), move B's
                        // rows to keyA, then move the parked rows to keyB. Example at level 0 with
                        // keyA 001 and keyB 002: 001005000 becomes 999005000, 002007000 becomes
                        // 001007000, and 999005000 becomes 002005000. Without parking, both groups
                        // would share prefix 001 after the second step. A step that updates
                        // nothing rolls back every earlier step.
                        if (GVar.Db.ExecuteNonQuery(temp, t) <= 0) { t.Rollback(); return false; }

                        // 4-2. B -> A 키로 이동
                        temp = string.Format(
                            "UPDATE {0}  SET code2 = CONCAT('{1}', SUBSTRING(code2, {2})) WHERE code2 LIKE '{3}%'",
                            MAST_TABLE_NAME, keyA, subCode2StartIndex, keyB);
                        if (GVar.Db.ExecuteNonQuery(temp, t) <= 0) { t.Rollback(); return false; }

                        // 4-3.  tempKey(A) -> B 키로 이동
                        temp = string.Format(
                            "UPDATE {0} SET code2 = CONCAT('{1}', SUBSTRING(code2, {2})) WHERE code2 LIKE '{3}%'",
                            MAST_TABLE_NAME, keyB, subCode2StartIndex, tempKey);
                        if (GVar.Db.ExecuteNonQuery(temp, t) <= 0) { t.Rollback(); return false; }

                        // 5. 커밋
                        t.Commit();

                        return true;
                    }
                    catch
                    {
                        // 6. 실패 시 롤백
                        t.Rollback();
                        return false;
                    }
                }
        }
        #endregion
    }
}
