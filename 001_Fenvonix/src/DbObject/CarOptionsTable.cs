/*
 * Keeps the option category list in car_option_category, keyed by a numeric code. Inserts take a
 * code from GetNewCode, edits rewrite name and remarks, and deletes go through ExecuteDeleteN,
 * each after validation unless the caller has done it. The row with code 0 is a system record:
 * edits are refused through the LastInvalidErr fields and deletes with a message box. Static
 * helpers return a name by code and combo box settings.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;

using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 옵션 분류
    /// </summary>
    class CarOptionsTable : TableBase
    {
        private const string TABLE_NAME = "car_option_category";
        private const string CODE_FIELD = "code";

        /// <summary>
        /// These are the range for a typed code on a new row and the ceiling for GetNewCode.
        /// Because the minimum is 1, a new row can't be given code 0, the system record's code.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;


        public CarOptionsTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        { }

   #region INSERT, UPDATE, DELETE

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            // Zero or less from GetNewCode stops the insert; the code used is not copied back into
            // _dtRow.
            int code = GetNewCode(_dtRow, CODE_MAX);
            if (code <= 0)
            {
                return false;
            }

            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            // Six columns and six values, in the same order; code is the one from GetNewCode, not
            // the row's own field.
            strSql = "INSERT INTO car_option_category (code, name, remarks, data_created, data_creator, data_updater) VALUES (";
            m_db.InsertAppendN(sbWhere, code);
            m_db.InsertAppendA(sbWhere, _dtRow["name"]);
            m_db.InsertAppendA(sbWhere, _dtRow["remarks"]);
            m_db.InsertAppendN(sbWhere, "NOW()");
            m_db.InsertAppendN(sbWhere, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbWhere, _dtRow["data_updater"]);

            sbWhere.Append(")");

            strSql += sbWhere.ToString();
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }


            string strSql;
            StringBuilder sbWhere = new StringBuilder();

            strSql = "UPDATE car_option_category SET ";

            // Only name, remarks and data_updater change; the row is found by its code.
            m_db.UpdateAppendA(sbWhere, _dtRow, "name");
            m_db.UpdateAppendA(sbWhere, _dtRow, "remarks");
            m_db.UpdateAppendN(sbWhere, _dtRow, "data_updater");


            sbWhere.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            strSql += sbWhere.ToString();

            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            return true;

        }


        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code))
            {
                return false;
            }

            // Zero or fewer deleted rows show a message that referencing data exists or the delete
            // failed.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }
        #endregion 트랜잭션(Insert, Update, Delete) -------------------------------------------------------------------------








   #region 유효성(Validity) --------------------------------------------------------------
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            // The name must be present and at most 50 characters, remarks at most 100, and the
            // name unique; the first failure stops the checks.
            if (!IsValidCaseRequired("옵션명", "name", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("분류명", "name", _dtRow, 50))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }

            if (!IsValidCaseUniq("분류명", "name", _dtRow, false, true))
            {
                return false;
            }

            if (_saveMode == SaveMode.ADDNEW)
            {
                // A DBNull code is left to GetNewCode, so range and uniqueness apply only to a
                // typed code; 0 and 10000 both fail the range.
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
            else if (_saveMode == SaveMode.EDIT)
            {
                // The key is compared as text with "0", so the system row is caught whether its
                // value is stored as a number or as a string.
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    // This path reports through LastInvalidErrCode, LastInvalidErrMessage and
                    // LastInvalidErrField and shows nothing itself, unlike IsValidDelete, which
                    // shows its own message box.
                    LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
                    LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
                    LastInvalidErrField = KeyField;
                    return false;
                }

            }

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code))
            {
                return false;
            }


            //최상위 레벨은 시스템기본 자료이므로 수정만 가능
            if (_code == "0")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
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
            // Parsing as long first means a non-numeric code returns an empty string without a
            // query.
            if (!long.TryParse(_code, out code))
            {
                return string.Empty;
            }

            string strSql = string.Format("SELECT name FROM {0} WHERE code = {1}", TABLE_NAME, code);
            return _db.ExecuteScalar(strSql, false);
        }




        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            // No FullSql is set here; the settings name the table, use code as value and sort
            // order, and show name.
            return new Modules.FillComboBoxUtil.FillComboBoxData
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlOrderBy = CODE_FIELD
            };
        }


    }




}
