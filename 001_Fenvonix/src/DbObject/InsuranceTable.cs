/*
 * Stores and reads rows of the insurance table (code, name, remarks and audit columns) by building
 * SQL text and running it through the database helper held by TableBase. InsertRow and UpdateRow
 * run IsValidInput first unless the caller says validation is already done. Each then builds a
 * single INSERT or UPDATE and reports success only when the statement affects at least one row.
 * Code 0 is a system row: IsValidInput refuses to edit it and IsValidDelete refuses to delete it.
 * Static helpers and the nested DataFind class let lookups, combo boxes and the find window turn a
 * code into its name without an instance.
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
    internal class InsuranceTable : TableBase
    {

        private const string TABLE_NAME = "insurance";
        private const string CODE_FIELD = "code";

        /// <summary>
        /// These bounds apply to a code the user types in on ADDNEW. CODE_MAX is also the limit
        /// passed to GetNewCode when the insert picks the key.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;




        public InsuranceTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {

        }


        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Passing _isCheckedValidity as true skips every ADDNEW check, so the caller becomes
            // responsible for the name and code rules.
            if (_isCheckedValidity == false && this.IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
            {
                return false;
            }

            // The key written to the table is the value GetNewCode returns, not the raw value in
            // the row. A result of zero or less aborts before any SQL is built.
            int nCode = GetNewCode(_dtRow, CODE_MAX);
            if (nCode <= 0)
            {
                return false;
            }


            // The column list must stay in the same order as the append calls below: code, name,
            // remarks, data_created, data_creator, data_updater.
            string strInsertSql = "INSERT INTO " + TABLE_NAME + " (";
            strInsertSql += CODE_FIELD + ", ";
            strInsertSql += "name, remarks, ";
            strInsertSql += "data_created, data_creator, data_updater";
            strInsertSql += ") VALUES (";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            m_db.InsertAppendN(sb, nCode);
            m_db.InsertAppendA(sb, _dtRow["name"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);

            // data_created gets the SQL function NOW(), passed through the same append call used
            // for numeric values, so the database sets the creation time. data_updater is filled
            // on insert as well.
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

            // Only name, remarks and data_updater are in the SET list. The row is matched on the
            // key value read from the DataRow, so this update never changes the key itself.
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



            #region delete 실행

            // A count of zero or less shows the message box and returns false.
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
            // The base checks run first. Each later rule returns at its first failure, so at most
            // one failing rule decides the result.
            if (base.IsValidInput(_saveMode, _dtRow) == false)
            {
                return false;
            }

            if (IsValidCaseRequired("옵션명", "name", _dtRow) == false)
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

            // Uniqueness of name is the last field rule checked, and the save mode is passed along
            // with the row.
            if (IsValidCaseUniq("분류명", "name", _dtRow, false, true, _saveMode) == false)
            {
                return false;
            }



            if (_saveMode == SaveMode.ADDNEW)
            {//완전 새로 추가하는 경우 && 복사해서 신규등록의 경우 추가조건이 필요

                // DBNull means no code was typed, and GetNewCode chooses one at insert time. A
                // typed code must lie in 1..9999 and must not exist yet. For example, a typed 0
                // fails the range check, so the system row cannot be created by hand.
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
                // The key is compared as text with "0", so the system row is caught whether its
                // value is stored as a number or as a string.
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    // This path returns false without showing anything itself, so these three
                    // fields are how the reason reaches the caller.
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

            // This is an exact text comparison, so only the string "0" is blocked. Unlike the edit
            // check, this branch shows its own message box.
            if (_code == "0")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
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
            // A code that does not parse as an integer returns an empty string without querying.
            // Otherwise the name comes from ExecuteScalar on the matching code.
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







        //기타 클래스
        internal class DataFind : IFindBox
        {

            #region 여기는 기본 정의 공통, 외부에서 호출하는 방식이 동일하다.
            public System.Windows.Window GetFindWindow(object _parms)
            {

                // Each call builds a new InsuranceFindWindow from the parameters it is given.
                return new InsuranceFindWindow(_parms);
            }


            public FindWindowParamsBase GetFindParams()
            {
                return new InsuranceFindWindow.Params("");
            }


            /// <summary>
            /// Reads code and name from the row picked in the find window and returns both as text
            /// through ToString.
            /// </summary>
            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["name"].ToString();
            }

            #endregion 여기는 기본 정의 공통, 외부에서 호출하는 방식이 동일하다.


            /// <summary>
            /// Runs the same lookup as the static GetName, exposed through the IFindBox instance.
            /// </summary>
            public string GetNameByCode(string _code, Database _db)
            {
                return InsuranceTable.GetName(_code, _db);
            }


        }



    }


}
