/*
 * Maps customer contacts onto the customer_contact table, keyed by customer code ccode plus seq.
 * Inserts take seq from GetNewDtlSeq and write it back into the row before building the SQL.
 * Updates and deletes address a row by both keys. Before writes, validation checks lengths, email
 * format and uniqueness of email and phone numbers, unless the caller has already done so. Read
 * queries pass every key through ToSqlNumber so that only integer text reaches the SQL, and they
 * use GVar.Db instead of the instance database. A nested DataFind class gives a FindBox the seq
 * and name from a selected row.
 */
using System.Data;
using System.Text;
using System.Windows;
using Fenvonix.BaseClasses;
using static Fenvonix.Modules.FillComboBoxUtil;
using Fenvonix.UserControls;
using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
  /// <summary>
  /// 고객연락처 테이블
  /// </summary>
  internal class CustomerContactTable : TableBase
  {
    private const string TABLE_NAME = "customer_contact";
    private const string KEY_FIELD_1 = "seq";
    private const string KEY_FIELD_2 = "ccode";
    public const int SEQ_MIN = 1;
    public const int SEQ_MAX = 9999;

    /// <summary>
    /// KeyField is seq and KeyField2 is ccode, and DeleteRow relies on this order when it passes
    /// the two values.
    /// </summary>
    public CustomerContactTable(Database _db)
      : base(_db, TABLE_NAME, KEY_FIELD_1, true, KEY_FIELD_2, true)
    {

    }

    /// <summary>
    /// 추가
    /// </summary>
    /// <param name="_dtRow"></param>
    /// <param name="_isCheckedValidity"></param>
    /// <returns></returns>
    public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
    {
      if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

      // seq is requested for the row's ccode; a value below 1 means no number was given, and
      // nothing is inserted.
      int iNewSeq = GetNewDtlSeq(_dtRow, KEY_FIELD_2, KEY_FIELD_1);
      if (iNewSeq < 1) return false;

      // Writing seq back lets the caller see the key that was used, and the insert below reads it
      // from the row.
      _dtRow[KEY_FIELD_1] = iNewSeq;

      string sSql = string.Empty;
      StringBuilder sb = new StringBuilder();

      // The column list and the append calls below must keep the same order and count, because
      // values are matched to columns by position.
      sSql = "INSERT INTO customer_contact (ccode, seq, dept_nm, name, title, duty, telno, hpno, faxno, email, remarks, tax_hpno, tax_email, data_created, data_creator, data_updater) VALUES (";
      m_db.InsertAppendN(sb, _dtRow[KEY_FIELD_2]);
      m_db.InsertAppendN(sb, _dtRow[KEY_FIELD_1]);
      m_db.InsertAppendA(sb, _dtRow["dept_nm"]);
      m_db.InsertAppendA(sb, _dtRow["name"]);
      m_db.InsertAppendA(sb, _dtRow["title"]);
      m_db.InsertAppendA(sb, _dtRow["duty"]);
      m_db.InsertAppendA(sb, _dtRow["telno"]);
      m_db.InsertAppendA(sb, _dtRow["hpno"]);
      m_db.InsertAppendA(sb, _dtRow["faxno"]);
      m_db.InsertAppendA(sb, _dtRow["email"]);
      m_db.InsertAppendA(sb, _dtRow["remarks"]);
      m_db.InsertAppendA(sb, _dtRow["tax_hpno"]);
      m_db.InsertAppendA(sb, _dtRow["tax_email"]);
      // The creation time comes from the database clock, while the creator and updater come from
      // the row.
      m_db.InsertAppendN(sb, "NOW()");
      m_db.InsertAppendN(sb, _dtRow["data_creator"]);
      m_db.InsertAppendN(sb, _dtRow["data_updater"]);
      sb.Append(")");
      sSql += sb.ToString();

      int iAffectedRow = m_db.ExecuteNonQuery(sSql);
      // An insert that affects no row is reported as failure.
      if (iAffectedRow <= 0) return false;

      return true;
    }

    /// <summary>
    /// 수정
    /// </summary>
    /// <param name="_dtRow"></param>
    /// <param name="_isCheckedValidity"></param>
    /// <returns></returns>
    public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
    {
      if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

      string sSql = string.Empty;
      StringBuilder sb = new StringBuilder();

      sSql = "UPDATE customer_contact SET ";
      m_db.UpdateAppendA(sb, _dtRow, "dept_nm");
      m_db.UpdateAppendA(sb, _dtRow, "name");
      m_db.UpdateAppendA(sb, _dtRow, "title");
      m_db.UpdateAppendA(sb, _dtRow, "duty");
      m_db.UpdateAppendA(sb, _dtRow, "telno");
      m_db.UpdateAppendA(sb, _dtRow, "hpno");
      m_db.UpdateAppendA(sb, _dtRow, "faxno");
      m_db.UpdateAppendA(sb, _dtRow, "email");
      m_db.UpdateAppendA(sb, _dtRow, "remarks");
      m_db.UpdateAppendA(sb, _dtRow, "tax_hpno");
      m_db.UpdateAppendA(sb, _dtRow, "tax_email");
      m_db.UpdateAppendN(sb, _dtRow, "data_updater");
      // Both key values are written directly from the row, so the row must hold the ccode and seq
      // of an existing contact.
      sb.AppendFormat(" WHERE ccode = {0} AND seq = {1} ", _dtRow[KEY_FIELD_2], _dtRow[KEY_FIELD_1]);
      sSql += sb.ToString();

      int iAffectedRow = m_db.ExecuteNonQuery(sSql);
      if (iAffectedRow <= 0) return false;

      return true;
    }

    /// <summary>
    /// 삭제
    /// </summary>
    /// <param name="_ccode"></param>
    /// <param name="_seq"></param>
    /// <param name="_isCheckedValidity"></param>
    /// <returns></returns>
    public override bool DeleteRow(string _ccode, string _seq, bool _isCheckedValidity = false)
    {
      if (!_isCheckedValidity && !IsValidDelete(_ccode, _seq)) return false;

      // Arguments follow the constructor's key order: seq for KeyField, then ccode for KeyField2.
      int iAffectedRow = m_db.ExecuteDeleteN(TableName, KeyField, _seq, KeyField2, _ccode);
      if (iAffectedRow <= 0)
      {
        System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// 자료 입력 유효성 체크
    /// </summary>
    /// <param name="_saveMode"></param>
    /// <param name="_dtRow"></param>
    /// <returns></returns>
    public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
    {
      // Checks stop at the first failure: name is required, each text column has its own length
      // limit, both email columns must pass IsValidEmail, and email, phone and mobile numbers must
      // be unique.
      if (!base.IsValidInput(_saveMode, _dtRow)) return false;
      if (!IsValidCaseRequired("성명", "name", _dtRow)) return false;
      if (!IsValidCaseMaxLength("부서명", "dept_nm", _dtRow, 40)) return false;
      if (!IsValidCaseMaxLength("성명", "name", _dtRow, 30)) return false;
      if (!IsValidCaseMaxLength("직함", "title", _dtRow, 50)) return false;
      if (!IsValidCaseMaxLength("담당업무", "duty", _dtRow, 50)) return false;
      if (!IsValidCaseMaxLength("전화번호", "telno", _dtRow, 20)) return false;
      if (!IsValidCaseMaxLength("휴대전화번호", "hpno", _dtRow, 20)) return false;
      if (!IsValidCaseMaxLength("팩스번호", "faxno", _dtRow, 20)) return false;
      if (!IsValidCaseMaxLength("이메일", "email", _dtRow, 50)) return false;
      if (!IsValidCaseMaxLength("(계산서)휴대전화번호", "tax_hpno", _dtRow, 20)) return false;
      if (!IsValidCaseMaxLength("(계산서)이메일", "tax_email", _dtRow, 50)) return false;
      if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
      if (!IsValidFormat(DataVerify.IsValidEmail, "이메일", "email", _dtRow, true)) return false;
      if (!IsValidFormat(DataVerify.IsValidEmail, "(계산서)이메일", "tax_email", _dtRow, true)) return false;
      if (!IsValidCaseUniq("이메일", "email", _dtRow, true, true, _saveMode)) return false;
      if (!IsValidCaseUniq("전화번호", "telno", _dtRow, true, true, _saveMode)) return false;
      if (!IsValidCaseUniq("휴대전화", "hpno", _dtRow, true, true, _saveMode)) return false;

      return true;
    }

    public override bool IsValidDelete(string _ccode, string _seq)
    {
      if (!base.IsValidDelete(_ccode, _seq)) return false;

      // These null checks run only after base.IsValidDelete has passed; a null ccode or seq then
      // shows a message asking the user to select a record.
      if (_ccode == null)
      {
        MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
        return false;
      }
      if (_seq == null)
      {
        MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// With the defaults of "-1" the query asks for ccode -1 and seq -1. False is returned only
    /// when GetDataTable gives null, so a table with no rows still counts as success.
    /// </summary>
    public bool LoadDataTable(out DataTable dataTable, string _ccode = "-1", string _seq = "-1")
    {
      dataTable = GVar.Db.GetDataTable(GetSelectQuery(_ccode, _seq), true);

      if (dataTable == null) return false;

      return true;
    }

    private string GetSelectQuery(string _ccode, string _seq)
    {
      string sSql = string.Empty;
      // sSql is empty at this point, so the result is just the query text. The left joins keep a
      // contact whose creator or updater has no matching employee, and leave that name column
      // null.
      sSql += sSql + " SELECT a.*, "
          + " b.name AS data_creator_name, "
          + " c.name AS data_updater_name "
          + " FROM customer_contact AS a "
          + " LEFT JOIN employees AS b ON a.data_creator = b.code "
          + " LEFT JOIN employees AS c ON a.data_updater = c.code "
          + string.Format(" WHERE a.ccode = {0} AND a.seq = {1} ", ToSqlNumber(_ccode), ToSqlNumber(_seq));
      return sSql;
    }

    /// <summary>
    /// 숫자 형식의 값만 SQL에 사용하고, 그 외에는 -1로 대체
    /// </summary>
    /// <param name="_value"></param>
    /// <returns></returns>
    private static string ToSqlNumber(string _value)
    {
      long lValue;
      // long.TryParse accepts an optional sign and surrounding white space: "12" gives "12", " 7 "
      // gives "7", and null, "" or "abc" give "-1".
      return long.TryParse(_value, out lValue) ? lValue.ToString() : "-1";
    }

    /// <summary>
    /// 기본값이 설정된 행 가져오기
    /// </summary>
    /// <param name="_dtTable"></param>
    /// <returns></returns>
    public override DataRow GetNewRow(DataTable _dtTable)
    {
      return base.GetNewRow(_dtTable);
    }

    /// <summary>
    ///FindBox에서 코드를 클릭 했을 때 or 코드를 입력 후 엔터키를 쳤을 때 데이터를 만들기 위해서 검색을 했을 때 행 가져오기.
    /// </summary>
    /// <param name="_code"></param>
    /// <param name="_seq"></param>
    /// <param name="_db"></param>
    /// <returns></returns>
    public static string GetName(string _code, string _seq, Database _db)
    {
      // Both keys are normalised by ToSqlNumber, and the name is returned exactly as ExecuteScalar
      // gives it, with no extra handling for a missing row.
      string sSql = string.Format("SELECT name FROM customer_contact WHERE ccode = {0} AND seq = {1}", ToSqlNumber(_code), ToSqlNumber(_seq));
      return _db.ExecuteScalar(sSql);
    }

    /// <summary>
    /// FindBox용 검색 클래스
    /// </summary>
    internal class DataFind : IFindBox
    {
      /// <summary>
      /// GetFindWindow, GetFindParams and GetNameByCode return null, null and an empty string, so
      /// SetFindedData is the only member here that yields data.
      /// </summary>
      public Window GetFindWindow(object _parms)
      {
        return null;
      }
      public FindWindowParamsBase GetFindParams()
      {
        return null;
      }
      public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
      {
        // The code handed back is the contact's seq, not the customer's ccode.
        _code = _dtRow[KEY_FIELD_1].ToString();
        _name = _dtRow["name"].ToString();
      }
      public string GetNameByCode(string _code, Database _db)
      {
        return "";
      }
    }
    public static DataTable GetDataTableWithCustomerCode(string _ccode)
    {
      string sSql = string.Empty;
      // Null or empty becomes "-1", and ToSqlNumber turns any other non-integer text into -1 too,
      // so the query always gets a numeric ccode; it has no ORDER BY, so the row order is not
      // fixed.
      if (string.IsNullOrEmpty(_ccode)) _ccode = "-1";
      sSql += "SELECT *";
      sSql += " FROM customer_contact";
      sSql += " WHERE ccode = " + ToSqlNumber(_ccode);
      return GVar.Db.GetDataTable(sSql, true);
    }
  }
}
