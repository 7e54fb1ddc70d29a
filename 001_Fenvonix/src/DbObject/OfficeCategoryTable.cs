/*
 * Stores office categories (code, name, remarks and audit columns) using SQL text built through
 * the TableBase database helper. Inserts and updates first validate unless the caller opts out,
 * generate or check the code, and then run a single INSERT or UPDATE that must affect at least one
 * row. Category 0 is a system row that can be neither edited nor deleted. Deleting a category
 * first removes the offices whose office_cate_code points to it and then the category row.
 * IsValidDelete also runs a foreign-key check against those same offices.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;

using ZalneVia;
using ZalneVia.DB;

using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
    internal class OfficeCategoryTable : TableBase
    {

        private const string TABLE_NAME = "office_category";
        private const string CODE_FIELD = "code";

        /// <summary>
        /// These bounds apply only to a code the user types in on ADDNEW. CODE_MAX is also the
        /// limit passed to GetNewCode.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;




        public OfficeCategoryTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {

        }


        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // With _isCheckedValidity true, none of the ADDNEW rules run here.
            if (_isCheckedValidity == false && this.IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
            {
                return false;
            }

            // The key inserted is the generated value, not the row's own field; zero or less
            // aborts before SQL is built.
            int nCode = GetNewCode(_dtRow, CODE_MAX);
            if (nCode <= 0)
            {
                return false;
            }


            string strInsertSql = "INSERT INTO " + TABLE_NAME + " (";
            strInsertSql += CODE_FIELD + ", ";
            strInsertSql += "name, remarks, ";
            strInsertSql += "data_created, data_creator, data_updater";
            strInsertSql += ") VALUES (";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            m_db.InsertAppendN(sb, nCode);
            m_db.InsertAppendA(sb, _dtRow["name"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);

            // NOW() goes through the numeric append call, so the database clock fills
            // data_created.
            m_db.InsertAppendN(sb, "NOW()");

            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);

            sb.Append(")");
            strInsertSql += sb.ToString();

            //디비에 레코드추가
            if (m_db.ExecuteNonQuery(strInsertSql) <= 0)
            {
                return false;
            }

            return true;
        }


        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (_isCheckedValidity == false && this.IsValidInput(SaveMode.EDIT, _dtRow) == false)
            {
                return false;
            }


            #region update query를 만들고 실행한다.
            string strUpdateSql = "UPDATE " + TABLE_NAME + " SET ";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            m_db.UpdateAppendA(sb, _dtRow, "name");
            m_db.UpdateAppendA(sb, _dtRow, "remarks");

            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            // Only name, remarks and data_updater change. The key is matched from the row and is
            // never rewritten.
            sb.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            strUpdateSql += sb.ToString();

            //디비에 레코드 업데이트
            if (m_db.ExecuteNonQuery(strUpdateSql) <= 0)
            {
                return false;
            }

            #endregion


            return true;
        }





        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            #region 유효체크
            if (_isCheckedValidity == false && this.IsValidDelete(_code) == false)
            {
                return false;
            }
            #endregion



            #region 해당 분류코드를 참조하는 사업장 자료를 삭제한다.

            // The result of this delete is ignored, so a category with no offices still goes
            // ahead. Offices are removed before the category, so if the category delete then
            // fails, those offices stay deleted.
            m_db.ExecuteDeleteN("offices", "office_cate_code", _code);

            #endregion


            #region delete 실행

            // Zero or fewer affected rows shows the message box and returns false.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
            #endregion



            return true;
        }



        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            #region 해당 모듈의 고유 로직
            if (base.IsValidInput(_saveMode, _dtRow) == false)
            {
                return false;
            }


            // name is required and limited to 50 characters, and remarks to 100. The first failing
            // rule ends the check.
            if (IsValidCaseRequired("분류명", "name", _dtRow) == false)
            {
                return false;
            }
            if (IsValidCaseMaxLength("분류명", "name", _dtRow, 50) == false)
            {
                return false;
            }
            if (IsValidCaseMaxLength("비고", "remarks", _dtRow, 100) == false)
            {
                return false;
            }

            // Uniqueness of name is checked with the save mode passed along.
            if (IsValidCaseUniq("분류명", "name", _dtRow, false, true, _saveMode) == false)
            {
                return false;
            }



            if (_saveMode == SaveMode.ADDNEW)
            {//완전 새로 추가하는 경우 && 복사해서 신규등록의 경우 추가조건이 필요

                // DBNull leaves the choice to GetNewCode. A typed code must be in 1..9999 and not
                // already used, so a typed 0 is rejected.
                if (_dtRow[KeyField] != System.DBNull.Value)
                {//입력자가 서버에 저장될 코드를 직접 지정했다면 유효성을 검사해야한다.
                    if (IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX) == false)
                    {
                        return false;
                    }

                    if (IsValidCaseUniq("코드", KeyField, _dtRow, false) == false)
                    {
                        return false;
                    }
                }

            }
            else if (_saveMode == SaveMode.EDIT)
            {
                // Compares the key's text form with "0", so it matches whatever the key's stored type.
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    // The reason is returned through these fields, because this path shows no
                    // message itself.
                    LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
                    LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
                    LastInvalidErrField = KeyField;
                    return false;
                }
            }

            #endregion

            return true;
        }



        public override bool IsValidDelete(string _code)
        {
            if (base.IsValidDelete(_code) == false)
            {
                return false;
            }

            // Only the exact text "0" is blocked, and this branch shows its own message box.
            if (_code == "0")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }

            // Each row lists a referencing table, its column and a display label; here that is
            // offices.office_cate_code.
            string[,] arrKeyCheck = 
            { 
                {"offices", "office_cate_code",     "사업장"}
            };
            
            if (IsOkForeignKeyChecks(_code, arrKeyCheck, true) == false)
            {
                return false;
            }


            return true;
        }



        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);

        }




        //기타 필요 메서드
        static public string GetName(string _code, Database _db)
        {
            // A non-numeric code returns an empty string without any query.
            int nCode;
            if (int.TryParse(_code, out nCode) == false)
            {
                return string.Empty;
            }

            string strSql = string.Format("SELECT name FROM {0} WHERE code = {1}", TABLE_NAME, nCode);
            return _db.ExecuteScalar(strSql);
        }



        static public FillComboBoxData GetFillComboBoxData()
        {
            // The combo box stores code as the value, shows name as the text, and orders rows by
            // code.
            return new FillComboBoxData()
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlOrderBy = CODE_FIELD
            };

        }








    }


}
