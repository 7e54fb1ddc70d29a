/*
 * Inserts, updates and deletes rows of the product_category2 group table and caches code/name
 * lists for grid combo boxes. Each write runs IsValidInput or IsValidDelete first unless the
 * caller passes _isCheckedValidity as true. A successful insert or update sets a static flag that
 * makes the next GetGridComboBoxItemsName call drop and reload the cache. The cache and flag are
 * static, so every instance shares them, and code 0 cannot be edited or deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Text;
using ZalneVia.DB;
using Fenvonix.DbObject;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
	internal class ProductCategoryGroupTable : TableBase
	{
		#region Private Constants
		private const string TABLE_NAME = "product_category2";
		private const string CODE_FIELD = "code";
		private const int CODE_MIN = 1;
		private const int CODE_MAX = 9999;
        /// <summary>
        /// Cached tables keyed by the _type argument of GetGridComboBoxItemsName: 0 for
        /// product_category2, 1 for product_category3.
        /// </summary>
        private static Dictionary<int, DataTable> m_dtGridComboBoxItems = new Dictionary<int, DataTable>();
        private static bool m_bComboItemsChanged = false;
        #endregion

        public ProductCategoryGroupTable(Database _db)
			: base(_db, TABLE_NAME, CODE_FIELD, true)
		{
		}

		public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
			{
				if (!IsValidInput(SaveMode.ADDNEW, _dtRow))
					return false;
			}

			// GetNewCode receives CODE_MAX as the upper limit; a result of zero or less means no
			// code was produced and nothing is inserted.
			int newCode = GetNewCode(_dtRow, CODE_MAX);
			if (newCode <= 0)
				return false;

			StringBuilder valStr = new StringBuilder();
			// Column order must match the append calls below; data_created takes NOW() instead of
			// a value from the row.
			string query = string.Format("INSERT INTO {0} (code, name, remarks, data_created, data_creator, data_updater) VALUES (", TableName);

			m_db.InsertAppendN(valStr, newCode);
			m_db.InsertAppendA(valStr, _dtRow["name"]);
			m_db.InsertAppendA(valStr, _dtRow["remarks"]);
			m_db.InsertAppendN(valStr, "NOW()");
			m_db.InsertAppendN(valStr, _dtRow["data_creator"]);
			m_db.InsertAppendN(valStr, _dtRow["data_updater"]);
			valStr.Append(")");

			query += valStr.ToString();
			
			if (m_db.ExecuteNonQuery(query) <= 0)
				return false;

			m_bComboItemsChanged = true;
			return true;
		}

		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
			{
				if (!IsValidInput(SaveMode.EDIT, _dtRow) )
					return false;
			}
			StringBuilder valStr = new StringBuilder();
			string query = string.Format("UPDATE {0} SET ", TableName);

			m_db.UpdateAppendA(valStr, _dtRow, "name");
			m_db.UpdateAppendA(valStr, _dtRow, "remarks");
			m_db.UpdateAppendN(valStr, _dtRow, "data_updater");
			valStr.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
			query += valStr.ToString();

			if (m_db.ExecuteNonQuery(query) <= 0)
				return false;

			m_bComboItemsChanged = true;
			return true;
		}

		public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
			{
				if (!IsValidDelete(_code))
					return false;
			}
            // Rows of product_m that use this code are deleted first, through prod_cate_code2 or
            // prod_cate_code3 depending on TableName, and that count is not checked. Only the
            // delete of the group row itself decides success.
            if (TableName.ToString() == TABLE_NAME)
            {
                m_db.ExecuteDeleteN("product_m", "prod_cate_code2", _code);
            }
            else if (TableName.ToString() == "product_category3")
            {
                m_db.ExecuteDeleteN("product_m", "prod_cate_code3", _code);
            }

            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

			return true;
		}

		public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
		{
			if (!base.IsValidInput(_saveMode, _dtRow)) return false;

			if (!IsValidCaseRequired("그룹명", "name", _dtRow)) return false;
			if (!IsValidCaseMaxLength("그룹명", "name", _dtRow, 50)) return false;

			if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

			if (!IsValidCaseUniq("그룹명", "name", _dtRow, false, true, _saveMode, "", false, false)) return false;

			if (_saveMode == SaveMode.ADDNEW)
			{
				// On a new row, a code is checked only when one was entered: it must lie in 1 to
				// 9999 and be unused. An empty code is left for GetNewCode.
				if (_dtRow[KeyField] != DBNull.Value)
				{
					if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
					if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", true, false)) return false;
				}
			}
			else if (_saveMode == SaveMode.EDIT)
			{
				// The key is compared as text, so code 0 is refused and the reason is left in the
				// LastInvalidErr fields for the caller.
				if (Convert.ToString(_dtRow[KeyField]) == "0")
				{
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
			if (!base.IsValidDelete(_code)) return false;

			if (_code == "0")
			{
				MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
				return false;
			}

            // The foreign key check uses the product_m column that matches TableName, the same
            // pairing DeleteRow uses.
            if (TableName.ToString()== TABLE_NAME)
            {
                string[,] relatedDB = new string[,] {
				    { "product_m", "prod_cate_code2", "부품" },
			    };

                if (!IsOkForeignKeyChecks(_code, relatedDB, true)) return false;
            }else if (TableName.ToString() == "product_category3")
            {
                string[,] relatedDB = new string[,] {
				    { "product_m", "prod_cate_code3", "부품" },
			    };

                if (!IsOkForeignKeyChecks(_code, relatedDB, true)) return false;
            }
			return true;
		}

		public override DataRow GetNewRow(DataTable _dtTable)
		{
			return (base.GetNewRow(_dtTable));
		}

		#region Static Function
		public static FillComboBoxData GetFillComboBoxData(string _tableName)
		{
			// The list shows each code in brackets before its name, so code 12 named Bolt appears
			// as "[12] Bolt", while the selected value stays the bare code.
			return new FillComboBoxData
			{
				TableName = _tableName,
				ValueField = CODE_FIELD,
				DisplayField = "name",
				SqlSelect = "CONCAT('[', code, '] ', name) AS name",
				SqlOrderBy = CODE_FIELD
			};
		}

        public static DataTable GetGridComboBoxItemsName(Database _db, int _type = 0)
        {
            // _type indexes this array, so only 0 and 1 are valid; any other value throws
            // IndexOutOfRangeException.
            string[] tblNames = new string[2] { TABLE_NAME, "product_category3" };

            // A flagged change disposes and clears the tables of both types, not only the
            // requested one. Only this _type is then reloaded; the other type reloads on its next
            // request.
            if (!m_dtGridComboBoxItems.ContainsKey(_type) || m_bComboItemsChanged)
            {
                if (m_bComboItemsChanged)
                {
                    foreach (DataTable dt in m_dtGridComboBoxItems.Values)
                    {
                        dt?.Dispose();
                    }
                    m_dtGridComboBoxItems.Clear();
                    m_bComboItemsChanged = false;
                }

                StringBuilder query = new StringBuilder();
                query.AppendFormat("SELECT code, name FROM {0}", tblNames[_type]);
                query.Append(" ORDER BY code");
                // The GetDataTable result is stored here and returned by every later call for this
                // _type until the flag is set again.
                m_dtGridComboBoxItems[_type] = _db.GetDataTable(query.ToString(), true);
            }
            
            return m_dtGridComboBoxItems[_type];
        }
        #endregion
    }
}
