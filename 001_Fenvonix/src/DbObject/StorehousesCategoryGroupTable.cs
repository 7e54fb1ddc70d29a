/*
 * Manages the storehouses_category table: it validates, inserts, updates and deletes category rows
 * through SQL text built with the Database append helpers, and it supplies combo box data.
 * InsertRow and UpdateRow call IsValidInput unless the caller says the row was already checked,
 * and DeleteRow calls IsValidDelete in the same way. Code 0 is refused by both edit and delete
 * checks as system data. A static cache holds the grid combo box lists and is shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

using ZalneVia.DB;

using Fenvonix.Modules;
using Fenvonix.Properties;
using Oracle.ManagedDataAccess.Client;

namespace Fenvonix.DbObject
{
    class StorehousesCategoryGroupTable : TableBase
    {
        private const string TABLE_NAME = "storehouses_category";       //테이블명

        private const string CODE_FIELD = "code";               //코드 필드명 
        /// <summary>
        /// Codes entered for new rows must fall within 1 to 9999, so 0 cannot be entered.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;

        public StorehousesCategoryGroupTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            // A code is generated with CODE_MAX as its limit; a result of zero or less counts as
            // failure, and nothing is inserted.
            int newCode = GetNewCode(_dtRow, CODE_MAX, "");
            if (newCode <= 0)
            {
                return false;
            }

            StringBuilder strsql = new StringBuilder();
            // The column list must follow the order of the six append calls below; data_created is
            // given NOW() rather than a value from the row.
            string sqlPrefix = string.Format("INSERT INTO {0} (code, name, remarks, data_created, data_creator, data_updater) VALUES (", TableName);

            m_db.InsertAppendN(strsql, newCode);
            m_db.InsertAppendA(strsql, _dtRow["name"]);
            m_db.InsertAppendA(strsql, _dtRow["remarks"]);
            m_db.InsertAppendN(strsql, "NOW()");
            m_db.InsertAppendN(strsql, _dtRow["data_creator"]);
            m_db.InsertAppendN(strsql, _dtRow["data_updater"]);

            strsql.Append(")");

            sqlPrefix += strsql.ToString();

            // Zero affected rows counts as failure.
            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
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

            StringBuilder strsql = new StringBuilder();
            string sqlPrefix = string.Format("UPDATE {0} SET ", TableName);

            // Only name, remarks and data_updater are written; the code and creation fields keep
            // their stored values.
            m_db.UpdateAppendA(strsql, _dtRow, "name");
            m_db.UpdateAppendA(strsql, _dtRow, "remarks");

            m_db.UpdateAppendN(strsql, _dtRow, "data_updater");

            // The key value is formatted straight into the text, so code 12 yields WHERE code=12
            // and limits the update to that row.
            strsql.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sqlPrefix += strsql.ToString();

            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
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

            // Storehouse rows that point to this category through store_cate_code are deleted
            // first; that call's result is ignored, and only the category delete below decides
            // success.
            if (TableName.ToString() == TABLE_NAME )
            {
                m_db.ExecuteDeleteN("storehouses", "store_cate_code", _code);
            }

            // If no category row was removed, a message box tells the user the data is referenced
            // or an error occurred, and false is returned.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }


            return true;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            // The name is required and may be at most 50 long, remarks at most 100, and the name
            // must pass the uniqueness check.
            if (!IsValidCaseRequired("그룹명", "name", _dtRow))
            {
                return false;
            }
            if (!IsValidCaseMaxLength("그룹명", "name", _dtRow, 50))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }

            if (!IsValidCaseUniq("그룹명", "name", _dtRow, false, true, _saveMode))
            {
                return false;
            }

            if (_saveMode == SaveMode.ADDNEW)
            {
                // A code is checked only when the new row carries one; a DBNull code is left to
                // GetNewCode in InsertRow. For example, 10000 fails the 1 to 9999 range check.
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX))
                    {
                        return false;
                    }

                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", true))
                    {
                        return false;
                    }
                }
            }
            else if (_saveMode == SaveMode.EDIT)
            {

                // 수정화면에서 모두 품목으로 옮기는 작업을 수행한 경우 시스템자료인 모두를 삭제하는 기능을 제한하기 위함
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    // Editing the code 0 row is refused; the error type, message and field are
                    // recorded for the caller instead of being shown here.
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

            // Code 0 is refused with a message box, whereas IsValidInput only records its error.
            if (_code == "0")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }
            if (TableName.ToString() == TABLE_NAME)
            {
                // Each row gives a referencing table, its column and a label; only storehouses is
                // listed.
                string[,] CheckForeignKeys = new string[,] {
                    {"storehouses", "store_cate_code", "창고"},
                    
                };

                if (!IsOkForeignKeyChecks(_code, CheckForeignKeys, true))
                {
                    return false;
                }
            }
            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            var dr = base.GetNewRow(_dtTable);

            return dr;
        }

        /// <summary>
        /// The value is the code, and the displayed text is built in SQL as [code] name, so code 3
        /// named Main shows [3] Main, ordered by code.
        /// </summary>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            return new Modules.FillComboBoxUtil.FillComboBoxData()
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlSelect = "CONCAT('[', code, '] ', name) AS name",
                SqlOrderBy = CODE_FIELD,
            };
        }

        /// <summary>
        /// Holds code/name tables keyed by the type index; the field is static, so every instance
        /// shares it.
        /// </summary>
        private static Dictionary<int, DataTable> m_dtGridComboBoxItems = new Dictionary<int, DataTable>();
        /// <summary>
        /// When the flag is set, the next call disposes and clears every cached table before it
        /// reloads, then resets the flag.
        /// </summary>
        private static bool m_bComboItemsChanged = false;
        public static DataTable GetGridComboBoxItemsName(Database _db, int _type = 0)
        {
            // The type indexes a one-element array, so only 0 is valid; any other value throws
            // IndexOutOfRangeException.
            string sqlFrom = (new string[] { TABLE_NAME })[_type];

            // The query runs only when the type is not cached yet or the flag is set; otherwise
            // the cached table is returned, whatever _db is passed.
            if (!m_dtGridComboBoxItems.ContainsKey(_type) || m_bComboItemsChanged)
            {
                if (m_bComboItemsChanged)
                {
                    foreach (DataTable dt in m_dtGridComboBoxItems.Values)
                    {
                        if (dt != null)
                        {
                            dt.Dispose();
                        }
                    }

                    m_dtGridComboBoxItems.Clear();
                    m_bComboItemsChanged = false;
                }

                StringBuilder strsql = new StringBuilder();

                strsql.AppendFormat("SELECT code, name FROM {0}", sqlFrom);


                strsql.Append(" ORDER BY code");

                m_dtGridComboBoxItems[_type] = _db.GetDataTable(strsql.ToString(), true);
            }

            // Callers receive the cached instance itself, which a later reload may dispose.
            return m_dtGridComboBoxItems[_type];
        }
    }
}
