/*
 * Manages the car_category tree. In it each row's parent_code points at its parent, lv gives its
 * depth (0, 1 or 2), and cate1_name and cate2_name hold copies of its ancestors' names. Inserts,
 * edits and deletes validate first unless the caller passes _isCheckedValidity as true, then build
 * SQL text by hand and run it through m_db. An edit rewrites the row itself and then copies its
 * name into the matching name field of its descendants. Static helpers read names, build combo box
 * queries that indent rows by level from segments of code2, and link categories to offices.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;

using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    class CarCategoryTable : TableBase
    {
        /// <summary>
        /// These are the bounds for a code the user types on a new row, checked in IsValidInput.
        /// CODE_MAX is also the ceiling handed to GetNewCode. Nine digits stay inside int range.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 999999999;

        private const string MAST_TABLE_NAME = "car_category";
        private const string MAST_TABLE_PK = "code";
        


        public CarCategoryTable(Database _db)
            : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
        { }


   #region INSERT, UPDATE, DELETE

        /// <summary>
        /// A caller that has already run IsValidInput passes true to skip a second round of checks;
        /// otherwise an invalid row stops here before any code is requested.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            // GetNewCode gets the row and CODE_MAX as ceiling; a result of zero or less means no
            // code was found and nothing is written. The code used is not copied back into _dtRow
            // here.
            int code = GetNewCode(_dtRow, CODE_MAX);
            if (code <= 0)
            { 
                return false; 
            }

            if (!InsertCategoryTable(_dtRow, code))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 차량분류 테이블에 저장
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_code"></param>
        /// <returns></returns>
        bool InsertCategoryTable(DataRow _dtRow, int _code)
        {
            string strSql = string.Empty;
            StringBuilder sbWhere = new StringBuilder();

            // The column list here and the appends below must stay in the same order: twelve
            // columns, twelve values.
            strSql = "INSERT INTO car_category (";

            strSql += " code, parent_code, code2, name, lv, cate1_name, cate2_name, remarks";
            strSql += " , data_created, data_creator, data_updater";
            strSql += " , sort";
            strSql += " ) VALUES (";

            // sbWhere collects the VALUES list, not a WHERE clause; its first value is the code
            // from GetNewCode, and the row's own code field is never read.
            m_db.InsertAppendN(sbWhere, _code);

            int parentCode = 0;
            // A missing or non-integer parent_code is written as null: "12" gives 12, while DBNull
            // or "abc" give null.
            if ((_dtRow["parent_code"] == DBNull.Value) || !int.TryParse(_dtRow["parent_code"].ToString(), out parentCode))
            {
                m_db.InsertAppendN(sbWhere, "null");
            }
            else
            {
                m_db.InsertAppendN(sbWhere, parentCode);
            }

            m_db.InsertAppendA(sbWhere, _dtRow["code2"]);
            m_db.InsertAppendA(sbWhere, _dtRow["name"]);
            m_db.InsertAppendN(sbWhere, _dtRow["lv"]);
            m_db.InsertAppendA(sbWhere, _dtRow["cate1_name"]);
            m_db.InsertAppendA(sbWhere, _dtRow["cate2_name"]);
            m_db.InsertAppendA(sbWhere, _dtRow["remarks"]);

            // data_created takes the database clock through NOW(); data_updated is not in the
            // column list.
            m_db.InsertAppendN(sbWhere, "NOW()");
            m_db.InsertAppendN(sbWhere, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbWhere, _dtRow["data_updater"]);

            // sort goes in as text; the combo box queries cast it to a number and treat an empty
            // sort as 999.
            m_db.InsertAppendA(sbWhere, _dtRow["sort"]);

            sbWhere.Append(")");

            strSql += sbWhere.ToString();
            // Zero affected rows counts as failure, the same as a negative result.
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// 데이터 수정후 저장 (차량분류마스터 list에서 수정)
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // The steps run in order: validate, update this row, then update the descendants'
            // copies of its name. If the first UPDATE fails, the descendants are left alone. If
            // the second fails, the first has already been executed and false is returned.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            if (!UpdateCategoryTable(_dtRow))
            {
                return false;
            }

            if (!UpdateCategoryItemTable(_dtRow))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 차량분류 테이블 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        bool UpdateCategoryTable(DataRow _dtRow)
        {
            string strSql = string.Empty;
            StringBuilder sbWhere = new StringBuilder();

            strSql = "UPDATE car_category SET ";

            // Only name, cate1_name, cate2_name, remarks, data_updater and sort are written; code,
            // parent_code, code2 and lv keep their stored values.
            m_db.UpdateAppendA(sbWhere, _dtRow, "name");
            m_db.UpdateAppendA(sbWhere, _dtRow, "cate1_name");
            m_db.UpdateAppendA(sbWhere, _dtRow, "cate2_name");
            m_db.UpdateAppendA(sbWhere, _dtRow, "remarks");
            m_db.UpdateAppendN(sbWhere, _dtRow, "data_updater");

            m_db.UpdateAppendA(sbWhere, _dtRow, "sort");

            // The row is matched on its own code value, put into the text as it stands.
            sbWhere.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);
            strSql += sbWhere.ToString();

            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// 하위 차량분류의 상위분류명 수정
        /// 분류명을 수정하는 경우 하위 분류와 매칭이 깨질 수 있으므로 연동하여 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        bool UpdateCategoryItemTable(DataRow _dtRow)
        {
            // lv에 따라 cate1_name 또는 cate2_name 수정
            string strlv = _dtRow["lv"].ToString();
            // Backslashes and single quotes are each doubled so the name can sit inside the quoted
            // literal below; for example a'b becomes a''b and a\b becomes a\\b.
            string safeName = _dtRow["name"].ToString().Replace("\\", "\\\\").Replace("'", "''");

            // lv is compared as text. A level 0 row's name goes into cate1_name of its children
            // and grandchildren, and a level 1 row's name goes into cate2_name of its direct
            // children. Any other level runs no SQL and returns true.
            if (strlv == "0")
            {
                string strSql = string.Empty;
                string strWhere = string.Empty;
                StringBuilder sbWhere = new StringBuilder();

                strSql = "UPDATE car_category SET ";

                // The WHERE takes grandchildren (parent_code among this row's children) UNION ALL
                // children (parent_code equal to this code). Both are wrapped in derived table a
                // because MySQL won't let an UPDATE read its own table in a plain subquery. With
                // root 1, children 10 and 11, and 100 under 10, the set is 100, 10, 11.
                strWhere = "  where ";
                strWhere += " code in ( ";
                strWhere += " select a.code from ( ";
                strWhere += " select code from car_category ";
                strWhere += " where ";
                strWhere += " parent_code in ( ";
                strWhere += " select code from car_category ";
                strWhere += " where  ";
                strWhere += " code in (select code from car_category ";
                strWhere += " where ";
                strWhere += " parent_code = {0})) ";
                strWhere += " union all ";
                strWhere += " select code from car_category ";
                strWhere += " where ";
                strWhere += " code in (select code from car_category ";
                strWhere += " where ";
                strWhere += " parent_code = {0})) a) ";



                // The SET clause is appended first; the WHERE text follows with both {0} filled by
                // this row's code.
                sbWhere.AppendFormat(" {0} = '{1}'", "cate1_name", safeName);

                sbWhere.AppendFormat(strWhere, _dtRow[MAST_TABLE_PK]);
                strSql += sbWhere.ToString();

                // Only a negative result counts as failure here, because a category with no
                // descendants updates zero rows.
                if (m_db.ExecuteNonQuery(strSql) < 0)
                {
                    return false;
                }
            }
            else if (strlv == "1")
            {
                string strSql = string.Empty;
                StringBuilder sbWhere = new StringBuilder();

                strSql = "UPDATE car_category SET ";

                sbWhere.AppendFormat(" {0} = '{1}'", "cate2_name", safeName);

                // Only rows whose parent_code equals this row's code are changed.
                sbWhere.AppendFormat(" WHERE {0}={1}", "parent_code", _dtRow[MAST_TABLE_PK]);
                strSql += sbWhere.ToString();

                if (m_db.ExecuteNonQuery(strSql) < 0)
                {
                    return false;
                }
            }



            return true;

        }

        /// <summary>
        /// 삭제
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code))
            {
                return false;
            }

            // A result of zero or less shows a message that referencing data exists or the delete
            // failed.
            if (m_db.ExecuteDeleteN(MAST_TABLE_NAME, MAST_TABLE_PK, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }


        #endregion 트랜잭션(Insert, Update, Delete) ---------------------------------------------------------------------






   #region 유효성(Validity) --------------------------------------------------------------

        public override bool IsValidDelete(string _code)
        {
            // base.IsValidDelete runs first, then code "1" is refused, then references are
            // checked; the first refusal ends the method.
            if (!base.IsValidDelete(_code))
            {
                return false;
            }
            

            //최상위 레벨은 시스템기본 자료이므로 수정만 가능
            if (_code == "1")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;

            }

            // Each row gives a table, the column in it that holds a category code, and the label
            // used when a reference is found. The second row blocks deleting a category that still
            // has children pointing at it through parent_code.
            string[,] fkCheckList = new string[,]
            {
                { "customer_car", "car_cate_code", "고객차량" },
                { MAST_TABLE_NAME, "parent_code", "차량분류" }
            };


            if (!IsOkForeignKeyChecks(_code, fkCheckList, false))
            {
                return false;
            }


            return true;
        }



        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // Checks stop at the first failure, in this order: base checks, field lengths,
            // required name, unique name, and, for new rows only, a typed code.
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            if (!IsValidFieldMaxLength(_dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("차량분류명", "name", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseUniq("차량분류명", "name", _dtRow))
            {
                return false;
            }


            if (_saveMode == SaveMode.ADDNEW)
            {
                // A DBNull code is left to GetNewCode, so range and uniqueness apply only to a
                // typed code; 0 or 1000000000 fail the range of 1 to 999999999.
                if (_dtRow[KeyField] != System.DBNull.Value)
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX))
                    {
                        return false;
                    }

                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false))
                    {
                        return false;
                    }
                }

            }

            return true;
        }


        private bool IsValidFieldMaxLength(DataRow _dtRow)
        {
            if (!IsValidCaseMaxLength("분류명", "name", _dtRow, 50))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }

            // sort is capped at three characters, so its largest value is 999, the same number an
            // empty sort gets in the combo box ordering.
            if (!IsValidCaseMaxLength("정렬순서", "sort", _dtRow, 3))
            {
                return false;
            }

            return true;
        }


        #endregion ------------------  유효성(Validity)




        public override DataRow GetNewRow(DataTable _dtTable)
        {
            DataRow dr = base.GetNewRow(_dtTable);

            return dr;
        }



        public static string GetName(string _code, Database _db)
        {
            long code;
            // The code is parsed as a long first, so a non-numeric argument returns an empty
            // string without a query and only a number reaches the SQL text.
            if (!long.TryParse(_code, out code))
            {
                return string.Empty;
            }

            string strSql = string.Format("select name from {0} where code = {1}", MAST_TABLE_NAME, code);

            return _db.ExecuteScalar(strSql, false);
        }




        /// <summary>
        /// code2 is read in three-character segments: characters 1 to 3 for level 0, 4 to 6 for
        /// level 1, 7 to 9 for level 2. The value is the prefix up to the row's own level. The text
        /// is the row's own segment indented two spaces per level, so a level 2 row with code2
        /// 001002003 shows four spaces, 003 and its name. Rows sharing the first six characters
        /// sort by lv, then by sort as a number (empty counts as 999), then by code2 from character
        /// 7.
        /// </summary>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            Modules.FillComboBoxUtil.FillComboBoxData data = new Modules.FillComboBoxUtil.FillComboBoxData();

            string strSql = "";
            strSql = " select ";
            strSql += " case lv ";
            strSql += " when 0 then left(code2,3) ";
            strSql += " when 1 then left(code2,6) ";
            strSql += " when 2 then code2 ";
            strSql += " else ";
            strSql += " code2 ";
            strSql += " end as code2_sub, ";
            strSql += " case lv  ";
            strSql += " when 0 then concat(left(code2,3),' ',name) ";
            strSql += " when 1 then concat('  ',mid(code2,4,3),' ',name) ";
            strSql += " when 2 then concat('    ',right(code2,3),' ',name)  ";
            strSql += " else  ";
            strSql += " name ";
            strSql += " end as name ";
            strSql += " from car_category ";
            strSql += " ORDER BY substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

            data.FullSql = strSql;

            data.ValueField = "code2_sub";
            data.DisplayField = "name";

            return data;
        }
        /// <summary>
        /// 레벨별 차량 분류 콤보박스에 보여줄 리스트
        /// </summary>
        /// <returns></returns>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData(int _lv)
        {
            Modules.FillComboBoxUtil.FillComboBoxData data = new Modules.FillComboBoxUtil.FillComboBoxData();

            string strSql = " SELECT * ";
            strSql += "FROM ";
            strSql += "car_category AS a ";
            strSql += "WHERE lv = " + _lv.ToString();

            data.FullSql = strSql;
            data.ValueField = "code2";
            data.DisplayField = "name";
            data.SqlOrderBy = "code2";
            return data;
        }

        /// <summary>
        /// 사업장별 신규차량분류가 있는지 없는지 체크
        /// </summary>
        /// <param name="_iOcode"></param>
        /// <returns></returns>
        public static bool GetOfficeXCateogry(int _iOcode = -1)
        {
            string strSql = string.Empty;
            int ocode = 0;
            DataTable dt = null;

            // The default -1 means the logged-in user's office. The result is true only when
            // office_x_car_category has a row for that office; a null table or no rows give false.
            if (_iOcode == -1)
            {
                ocode = GVar.LoginUser.OfficeCode;
            }
            else
            {
                ocode = _iOcode;
            }

            strSql = "select * from office_x_car_category where ocode = " + ocode.ToString();
            dt = GVar.Db.GetDataTable(strSql, true, false);

            if (dt == null)
            {
                return false;
            }

            if (dt.Rows.Count == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 사업장별 분류 목록이 있는 모든 사업장에 신규차량분류 추가
        /// </summary>
        /// <param name="_dtRow"></param>
        private static void SaveOfficeXCategory(DataRow _dtRow)
        {
            string strSql = string.Empty;
            DataTable dt = null;

            // ocode is aliased as code so the loop below can read it through MAST_TABLE_PK.
            strSql = " SELECT ocode AS code FROM office_x_car_category";
            strSql += " GROUP BY ocode";
            strSql += " HAVING COUNT(ocode) > 0";

            dt = GVar.Db.GetDataTable(strSql, true, false);

            // Each office that already has category links gets a link for this category's code
            // unless one exists, so a second run adds nothing. With offices 3 and 5 where only 3
            // already holds the code, one row is inserted, for 5. The count from ExecuteScalar is
            // read with int.Parse.
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                strSql = "select count(*) from office_x_car_category";
                strSql += " where";
                strSql += " ocode = " + dt.Rows[i][MAST_TABLE_PK].ToString();
                strSql += " and car_cate_code = " + _dtRow[MAST_TABLE_PK].ToString();

                if (int.Parse(GVar.Db.ExecuteScalar(strSql, false)) == 0)
                {
                    strSql = "";
                    strSql = " INSERT INTO office_x_car_category ";
                    strSql += "  (ocode, car_cate_code, data_created, data_creator) ";
                    strSql += "  VALUES ( ";
                    strSql += dt.Rows[i][MAST_TABLE_PK].ToString();
                    strSql += ", " + _dtRow[MAST_TABLE_PK].ToString();
                    strSql += ", NOW()";
                    strSql += ", " + GVar.LoginUser.UserCode.ToString();
                    strSql += ")";

                    GVar.Db.ExecuteNonQuery(strSql);
                }
            }
        }
        /// <summary>
        /// 레벨 2 차량 분류 코드의 최소값
        /// </summary>
        /// <returns></returns>
        public static string GetCategoryMinValue()
        {
            // Returns the smallest code among level 2 rows as text. It gives "-1" when there are
            // none (through ifnull) or when no table comes back; level 2 codes 120 and 35 give
            // "35".
            string strSql = string.Empty;
            string retStr = "-1";

            DataTable dt = null;

            strSql = "";
            strSql += " select ";
            strSql += " ifnull(min(code),-1) as ret ";
            strSql += " from car_category ";
            strSql += " where ";
            strSql += " lv = 2 ";

            dt = GVar.Db.GetDataTable(strSql, true, false);

            if (dt == null)
            {
                return retStr;
            }

            if (dt.Rows.Count == 1)
            {
                retStr = dt.Rows[0]["ret"].ToString();
            }

            return retStr;
        }
        /// <summary>
        /// 현재 저장되어 있는 모든 차량 분류 리스트
        /// </summary>
        /// <returns></returns>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData_AllCategory()
        {
            // Same display text and ordering as GetFillComboBoxData(), but the value is the
            // numeric code instead of a code2 prefix.
            Modules.FillComboBoxUtil.FillComboBoxData data = new Modules.FillComboBoxUtil.FillComboBoxData();

            string strSql = "";
            strSql = " select code";
            strSql += " , case lv  ";
            strSql += " when 0 then concat(left(code2,3),' ',name) ";
            strSql += " when 1 then concat('  ',mid(code2,4,3),' ',name) ";
            strSql += " when 2 then concat('    ',right(code2,3),' ',name)  ";
            strSql += " else  ";
            strSql += " name ";
            strSql += " end as name ";
            strSql += " from car_category ";
            strSql += " ORDER BY substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

            data.FullSql = strSql;

            data.ValueField = MAST_TABLE_PK;
            data.DisplayField = "name";

            return data;
        }
        //차량분류찾기 팝업창 호출
        internal class DataFind : BaseClasses.IFindBox
        {
            /// <summary>
            /// Find box support: opens CategoryFindWindow with the given parameters, starts a name
            /// search from an empty string, copies code and name from the chosen row, and looks
            /// names up through GetName.
            /// </summary>
            public Window GetFindWindow(object _parms)
            {

                return new CategoryFindWindow(_parms);
            }


            /// <summary>
            /// 이름으로 찾기 파라메타 리턴
            /// </summary>
            /// <returns></returns>
            public BaseClasses.FindWindowParamsBase GetFindParams()
            {
                return new CategoryFindWindow.Params("");
            }


            /// <summary>
            /// 검색 결과를 화면에 표시 할 데이터 리턴
            /// </summary>
            /// <param name="_code"></param>
            /// <param name="_name"></param>
            /// <param name="_dtRow"></param>
            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[MAST_TABLE_PK].ToString();
                _name = _dtRow["name"].ToString();
            }



            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }
        }

    }



}
