/*
 * Maps customer categories onto the customer_category table. Inserts and updates build SQL text
 * from a DataRow through the m_db append helpers, after running IsValidInput unless the caller
 * says validation is already done. Deletes first pass IsValidDelete or IsValidDeleteRow, which
 * refuse code "0" and check references in customers. They then call ExecuteDeleteN on customers
 * for that code before deleting the category row. Successful inserts and updates set a static flag
 * that makes GetGridComboBoxItemsName drop every cached grid list on its next call. Static helpers
 * also describe combo box sources for this table and a related one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
  /// <summary>
  /// 고객분류 테이블
  /// </summary>
  internal class CustomerCategoryTable : TableBase
  {
    private const string TABLE_NAME = "customer_category";
    private const string CODE_FIELD = "code";
    /// <summary>
    /// Codes outside 1 to 9999 fail the range check when a row supplies its own code, and 9999 is
    /// also the ceiling handed to GetNewCode.
    /// </summary>
    private const int CODE_MIN = 1;
    private const int CODE_MAX = 9999;

    public CustomerCategoryTable(Database _db)
      : base(_db, TABLE_NAME, CODE_FIELD, true)
    {

    }

    public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
    {
      // Validation is skipped only when the caller passes true, having run IsValidInput itself.
      if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

      // The key stored is the value from GetNewCode, not a code typed into the row; a result of
      // zero or below ends the insert before any SQL runs.
      int iNewCode = GetNewCode(_dtRow, CODE_MAX);
      if (iNewCode <= 0) return false;

      StringBuilder sb = new StringBuilder();
      // The column list here and the append calls below must keep the same order and count,
      // because values are matched to columns by position.
      string sSql = string.Format("INSERT INTO {0} ({1}, name, remarks, data_created, data_creator, data_updater) VALUES (", TableName, CODE_FIELD);

      m_db.InsertAppendN(sb, iNewCode);
      m_db.InsertAppendA(sb, _dtRow["name"]);
      m_db.InsertAppendA(sb, _dtRow["remarks"]);
      // The creation time comes from the database clock through NOW(), while the creator and
      // updater come from the row.
      m_db.InsertAppendN(sb, "NOW()");
      m_db.InsertAppendN(sb, _dtRow["data_creator"]);
      m_db.InsertAppendN(sb, _dtRow["data_updater"]);

      sb.Append(")");
      sSql += sb.ToString();

      // A statement that affects no row counts as failure, and the combo cache flag is left as it
      // was.
      if (m_db.ExecuteNonQuery(sSql) <= 0) return false;

      // The flag is static, so an insert through any instance marks the shared grid combo cache as
      // stale.
      m_bComboItemsChanged = true;

      return true;
    }

    public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
    {
      if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

      StringBuilder sb = new StringBuilder();
      string sSql = string.Format("UPDATE {0} SET ", TableName);

      m_db.UpdateAppendA(sb, _dtRow, "name");
      m_db.UpdateAppendA(sb, _dtRow, "remarks");
      m_db.UpdateAppendN(sb, _dtRow, "data_updater");

      // The row's key value is written straight into the WHERE clause, so the row must already
      // hold the code of the record to change.
      sb.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
      sSql += sb.ToString();

      if (m_db.ExecuteNonQuery(sSql) <= 0) return false;

      m_bComboItemsChanged = true;

      return true;
    }

    public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
    {
      if (!_isCheckedValidity && !IsValidDelete(_code)) return false;

      // Customers rows with this code in cust_cate_code go through ExecuteDeleteN first; its
      // result is not checked, and only the category delete below decides success.
      m_db.ExecuteDeleteN("customers", "cust_cate_code", _code);

      if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
      {
        System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Works like DeleteRow, but position picks the customers column that holds the reference: 0 is
    /// cust_cate_code, 1 is cust_cate2_code and 2 is cust_cate3_code. For example, position 1 with
    /// code "4" checks and clears customers rows whose cust_cate2_code is 4, then deletes code 4
    /// from this table.
    /// </summary>
    public bool DeleteRows(string _code, int position, bool _isCheckedValidity = false)
    {
      string fieldName = "";
      switch (position)
      {
        case 0:
          fieldName = "cust_cate_code";
          break;
        case 1:
          fieldName = "cust_cate2_code";
          break;
        case 2:
          fieldName = "cust_cate3_code";
          break;
        default:
          break;
      }

      if (!_isCheckedValidity && !IsValidDeleteRow(_code, fieldName)) return false;

      m_db.ExecuteDeleteN("customers", fieldName, _code);

      if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
      {
        System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
        return false;
      }

      return true;
    }

    public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
    {
      // Checks run in order and stop at the first failure: the name must be present, at most 50
      // characters and unique, and remarks may be at most 100 characters.
      if (!base.IsValidInput(_saveMode, _dtRow)) return false;
      if (!IsValidCaseRequired("분류명", "name", _dtRow)) return false;
      if (!IsValidCaseMaxLength("분류명", "name", _dtRow, 50)) return false;
      if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
      if (!IsValidCaseUniq("분류명", "name", _dtRow, false, true, _saveMode)) return false;

      if (_saveMode == SaveMode.ADDNEW)
      {
        // A code is checked only when the row already carries one; a DBNull code is not checked
        // here, and InsertRow takes its key from GetNewCode.
        if (_dtRow[KeyField] != DBNull.Value)
        {
          if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
          // The same uniqueness helper is used for the code, with different flags than the name
          // check.
          if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", true)) return false;
        }
      }
      else if (_saveMode == SaveMode.EDIT)
      {
        // Code "0" is the system default category and can't be edited. The key is compared by its
        // string form, so a numeric 0 in the row also matches here.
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

      //시스템 기본 자료 체크(0번 자료는 삭제할 수 없다)
      if (_code == "0")
      {
        MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
        return false;
      }

      //참조 체크
      string[,] referenceItems = new string[1, 3]
        {
            {"customers", "cust_cate_code", "거래처"},
        };
      // Each reference entry holds a table, a column and a display label; a false result from
      // IsOkForeignKeyChecks stops the delete.
      if (!IsOkForeignKeyChecks(_code, referenceItems, true)) return false;

      return true;
    }

    /// <summary>
    /// Runs the same checks as IsValidDelete, but the customers column comes from the caller;
    /// DeleteRows passes the column it chose by position.
    /// </summary>
    public bool IsValidDeleteRow(string _code, string fieldName)
    {
      if (!base.IsValidDelete(_code)) return false;

      //시스템 기본 자료 체크(0번 자료는 삭제할 수 없다)
      if (_code == "0")
      {
        MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
        return false;
      }

      //참조 체크
      string[,] referenceItems = new string[1, 3]
        {
            {"customers", fieldName, "거래처"},
        };
      if (!IsOkForeignKeyChecks(_code, referenceItems, true)) return false;

      return true;
    }

    public override DataRow GetNewRow(DataTable _dtTable)
    {
      return base.GetNewRow(_dtTable);
    }

    public static FillComboBoxData GetFillComboBoxData(string _tableName)
    {
      FillComboBoxData fcbData = new FillComboBoxData();
      fcbData.TableName = _tableName;
      fcbData.ValueField = CODE_FIELD;
      fcbData.DisplayField = "cate_name";
      // The label puts the code in brackets before the name, so code 3 named "Retail" shows as
      // "[3] Retail". The caller's table must have code and name columns.
      fcbData.SqlSelect = "CONCAT('[', code, '] ', name) AS cate_name";
      fcbData.SqlOrderBy = CODE_FIELD;
      return fcbData;
    }

    public static FillComboBoxData GetFillComboBoxData_ValsaLin()
    {
      FillComboBoxData fc = new FillComboBoxData();
      // A full query replaces the table-and-select pair. When hidden is 1, " [사용안함]" is appended,
      // so code 5 named "A" shows as "[5] A [사용안함]". Any other hidden value appends nothing.
      string sSql = " SELECT a.code, CONCAT('[', a.code, '] ', a.name, a.hidden_name) AS cate_name";
      sSql += " FROM ";
      sSql += " (SELECT code, name, CAST(CASE hidden WHEN 1 THEN ' [사용안함]' ELSE '' END AS CHAR) AS hidden_name";
      sSql += " FROM customer_category_valsalin) AS a";
      fc.FullSql = sSql;
      fc.ValueField = CODE_FIELD;
      fc.DisplayField = "cate_name";
      fc.SqlOrderBy = CODE_FIELD;
      return fc;
    }

    /// <summary>
    /// Shared by all instances: the key is the _type index and the value is the last code/name
    /// table loaded for it.
    /// </summary>
    private static Dictionary<int, DataTable> m_dtGridComboBoxItems = new Dictionary<int, DataTable>();
    private static bool m_bComboItemsChanged = false;
    /// <summary>
    /// DataGrid의 FillComboBox 셀용
    /// </summary>
    /// <returns></returns>
    public static DataTable GetGridComboBoxItemsName(Database _db, int _type = 0)
    {
      string[] sTableName = { TABLE_NAME, "customer_category2", "customer_category3" };
      // _type indexes this array, so only 0, 1 and 2 work; any other value throws
      // IndexOutOfRangeException before the cache is read.
      string sTable = sTableName[_type];
      if (!m_dtGridComboBoxItems.ContainsKey(_type) || m_bComboItemsChanged)
      {
        // When the flag is set, every cached table is disposed and removed, not only the requested
        // one, and the flag is cleared. Example: with types 0 and 1 cached, an insert sets the
        // flag; a call for type 1 then reloads type 1 only, and type 0 is reloaded on its own next
        // call.
        if (m_bComboItemsChanged)
        {
          foreach (DataTable dt in m_dtGridComboBoxItems.Values)
          {
            dt?.Dispose();
          }
          m_dtGridComboBoxItems.Clear();
          m_bComboItemsChanged = false;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("SELECT code, name FROM {0}", sTable);
        sb.Append(" ORDER BY code");
        m_dtGridComboBoxItems[_type] = _db.GetDataTable(sb.ToString(), true);
      }
      // Callers get the cached table itself, which later calls share and a later reload disposes.
      return m_dtGridComboBoxItems[_type];
    }
  }
}
