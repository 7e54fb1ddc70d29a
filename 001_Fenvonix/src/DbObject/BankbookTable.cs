/*
 * Keeps bank account (bankbook) records in step across three tables: the bankbook row, an
 * opening-balance row in bankbook_begin keyed by year-month and account key, and a matching
 * account_cust row. InsertRow and UpdateRow validate first unless the caller says the row was
 * already checked, then run their per-table steps in a fixed order. The bankbook insert writes the
 * generated key back into the DataRow, and the two later inserts read that key. License flags
 * decide whether credential columns and automation columns take part in the SQL. Static helpers
 * read names and descriptions by key and supply combo box and find-window settings.
 */
using Fenvonix.Modules;
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows;
using Fenvonix.BaseClasses;

namespace Fenvonix.DbObject {
  using BaseClasses;
  using static Fenvonix.Modules.FillComboBoxUtil;

  class BankbookTable : TableBase {

    public const int CODE_MIN = 1;
    public const int CODE_MAX = 9999;

    public const string BASE_TABLE = "bankbook";
    public const string BASE_TABLE_PK = "nidx";
    /// <summary>
    /// The opening-balance table has a two-part key: the year-month plus the bankbook key, stored
    /// there under bankbook_code.
    /// </summary>
    const string BEGIN_TABLE_NAME = "bankbook_begin";
    const string BEGIN_TABLE_PK1 = "yyyymm";
    const string BEGIN_TABLE_PK2 = "bankbook_code";

    public BankbookTable(Database _db) : base(_db, BASE_TABLE, BASE_TABLE_PK, true) { }

    /// <summary>
    /// The steps stop at the first one that returns false. The bankbook insert must come first
    /// because the other two inserts depend on the key it produces.
    /// </summary>
    public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false) {
      if (!_isCheckedValidity && !this.IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

      if (!this.InsertBankBookTable(_dtRow)) return false;
      if (!this.InsertBankBookBeginTable(_dtRow)) return false;
      if (!this.InsertAccountCustomerTable(_dtRow)) return false;

      return true;
    }

    bool InsertBankBookTable(DataRow _dtRow) {
      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      // The column list here and the values appended below must stay in the same order, and both
      // must test the same license flags, or the column and value counts will differ.
      sql = "INSERT INTO bankbook (ocode, bankcode, name, acntnumber, accountholder, hidden, remarks";
      sql += ", data_created, data_creator, data_updater";

      // Credential columns are written only when the license has at least one online bank.
      if (GVar.License.OnlineBankLicenseNum > 0) {
        sql += ", pwd, bid, bpwd, idnum, ipwd";
      }
      sql += ", buse, part";
      sql += ", acnt_code"; //계정과목 추가
      sql += ", shopyn"; //매장통장
      sql += ", fixyn"; //고정통장

      if (GVar.License.IsCmsAutoYn) {
        sql += ", autoyn, automsg";
      }
      sql += ", line";
      sql += ") VALUES (";

      m_db.InsertAppendN(sb, _dtRow["ocode"]);
      m_db.InsertAppendA(sb, _dtRow["bankcode"]);
      m_db.InsertAppendA(sb, _dtRow["name"]);
      m_db.InsertAppendA(sb, _dtRow["acntnumber"]);
      m_db.InsertAppendA(sb, _dtRow["accountholder"]);
      m_db.InsertAppendN(sb, _dtRow["hidden"]);
      m_db.InsertAppendA(sb, _dtRow["remarks"]);
      m_db.InsertAppendN(sb, "NOW()");
      m_db.InsertAppendN(sb, _dtRow["data_creator"]);
      m_db.InsertAppendN(sb, _dtRow["data_updater"]);

      if (GVar.License.OnlineBankLicenseNum > 0) {
        // The four secret fields are encrypted in place, so after this call the DataRow holds the
        // encrypted text, not what was entered. bid is stored as given.
        _dtRow["pwd"] = Crypto.EncryptAES128(_dtRow["pwd"].ToString(), GVar.CRYPT_KEY);
        _dtRow["bpwd"] = Crypto.EncryptAES128(_dtRow["bpwd"].ToString(), GVar.CRYPT_KEY);
        _dtRow["idnum"] = Crypto.EncryptAES128(_dtRow["idnum"].ToString(), GVar.CRYPT_KEY);
        _dtRow["ipwd"] = Crypto.EncryptAES128(_dtRow["ipwd"].ToString(), GVar.CRYPT_KEY);

        m_db.InsertAppendA(sb, _dtRow["pwd"]);
        m_db.InsertAppendA(sb, _dtRow["bid"]);
        m_db.InsertAppendA(sb, _dtRow["bpwd"]);
        m_db.InsertAppendA(sb, _dtRow["idnum"]);
        m_db.InsertAppendA(sb, _dtRow["ipwd"]);
      }
      m_db.InsertAppendN(sb, _dtRow["buse"]);
      m_db.InsertAppendN(sb, _dtRow["part"]);
      m_db.InsertAppendA(sb, _dtRow["acnt_code"]);    //계정과목 추가
      m_db.InsertAppendN(sb, _dtRow["shopyn"]);
      m_db.InsertAppendN(sb, _dtRow["fixyn"]);

      if (GVar.License.IsCmsAutoYn) {
        m_db.InsertAppendN(sb, _dtRow["autoyn"]);
        m_db.InsertAppendA(sb, _dtRow["automsg"]);
      }
      m_db.InsertAppendN(sb, _dtRow["line"]);
      sb.Append(")");
      sql += sb.ToString();

      // An affected-row count of zero or less counts as failure, and no key is read back.
      if (m_db.ExecuteNonQuery(sql) <= 0) return false;

      // The new key goes into the row's key field (nidx). The begin and account_cust inserts read
      // it from there, and so does the caller.
      int lastInsertID = m_db.GetLastInsertID();
      _dtRow[this.KeyField] = lastInsertID;

      // When the account is marked fixed, InitFixYn clears the flag on the office's other
      // accounts. The cast needs a bool in fixyn, and DBNull here would throw.
      if ((bool)_dtRow["fixyn"]) {
         this.InitFixYn(lastInsertID, (int)_dtRow["ocode"]);
      }
      return true;
    }

    bool InsertBankBookBeginTable(DataRow _dtRow) {
      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      // The begin row is keyed by the row's yyyymm and the nidx just assigned by
      // InsertBankBookTable.
      sql = string.Format("INSERT INTO {0} (yyyymm, bankbook_code, begin_amount, data_created, data_creator, data_updater) VALUES (", BEGIN_TABLE_NAME);
      m_db.InsertAppendN(sb, _dtRow[BEGIN_TABLE_PK1]);
      m_db.InsertAppendN(sb, _dtRow[BASE_TABLE_PK]);
      m_db.InsertAppendN(sb, _dtRow["begin_amount"]);
      m_db.InsertAppendN(sb, "NOW()");
      m_db.InsertAppendN(sb, _dtRow["data_creator"]);
      m_db.InsertAppendN(sb, _dtRow["data_updater"]);
      sb.Append(")");
      sql += sb.ToString();

      if (m_db.ExecuteNonQuery(sql) <= 0) return false;

      return true;
    }

    bool InsertAccountCustomerTable(DataRow _dtRow) {
      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      sql = "INSERT INTO account_cust (code, ocode, co_name, comp_sn, hidden, ccode_type, bankbook_code) VALUES (";
      // The code is "XB" plus the key padded to four digits. For example, key 7 gives "XB0007",
      // while key 12345 gives "XB12345" with no truncation.
      m_db.InsertAppendA(sb, string.Format("XB{0:D4}", _dtRow[BASE_TABLE_PK]));
      m_db.InsertAppendN(sb, _dtRow["ocode"]);
      m_db.InsertAppendA(sb, this.GetAccountCustName(_dtRow));
      m_db.InsertAppendA(sb, _dtRow["acntnumber"]);
      m_db.InsertAppendN(sb, _dtRow["hidden"]);
      m_db.InsertAppendN(sb, 2);
      m_db.InsertAppendN(sb, _dtRow[BASE_TABLE_PK]);
      sb.Append(")");
      sql += sb.ToString();

      if (m_db.ExecuteNonQuery(sql) <= 0) return false;
      return true;
    }

    string GetAccountCustName(DataRow _dtRow) {
      // Joins the bank's name from BankTable and the account name. The Trim removes the leading
      // space when no bank name is found: an empty bank name and "Main" give "Main".
      return string.Format("{0} {1}", BankTable.GetName(_dtRow["bankcode"].ToString(), m_db), _dtRow["name"]).Trim();
    }

    /// <summary>
    /// Same order as insert, but the account_cust result is ignored. If no account_cust row matches
    /// the key, the update still succeeds.
    /// </summary>
    public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false) {
      if (!_isCheckedValidity && !this.IsValidInput(SaveMode.EDIT, _dtRow)) return false;

      if (!this.UpdateBankBookTable(_dtRow)) return false;
      if (!this.UpdateBankBookBeginTable(_dtRow)) return false;
      this.UpdateAccountCustomerTable(_dtRow);

      return true;
    }

    bool UpdateBankBookTable(DataRow _dtRow) {

      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      sql = string.Format("UPDATE {0} SET ", BASE_TABLE);

      m_db.UpdateAppendN(sb, _dtRow, "ocode");
      m_db.UpdateAppendA(sb, _dtRow, "bankcode");
      m_db.UpdateAppendA(sb, _dtRow, "name");
      m_db.UpdateAppendA(sb, _dtRow, "acntnumber");
      m_db.UpdateAppendA(sb, _dtRow, "accountholder");
      m_db.UpdateAppendN(sb, _dtRow, "hidden");
      m_db.UpdateAppendA(sb, _dtRow, "remarks");
      m_db.UpdateAppendN(sb, _dtRow, "data_updater");

      if (GVar.License.OnlineBankLicenseNum > 0) {
        _dtRow["pwd"] = Crypto.EncryptAES128(_dtRow["pwd"].ToString(), GVar.CRYPT_KEY);

        _dtRow["bpwd"] = Crypto.EncryptAES128(_dtRow["bpwd"].ToString(), GVar.CRYPT_KEY);
        _dtRow["idnum"] = Crypto.EncryptAES128(_dtRow["idnum"].ToString(), GVar.CRYPT_KEY);
        _dtRow["ipwd"] = Crypto.EncryptAES128(_dtRow["ipwd"].ToString(), GVar.CRYPT_KEY);

        m_db.UpdateAppendA(sb, _dtRow, "pwd");
        m_db.UpdateAppendA(sb, _dtRow, "bid");
        m_db.UpdateAppendA(sb, _dtRow, "bpwd");
        m_db.UpdateAppendA(sb, _dtRow, "idnum");
        m_db.UpdateAppendA(sb, _dtRow, "ipwd");
      }
      m_db.UpdateAppendN(sb, _dtRow, "buse");
      m_db.UpdateAppendN(sb, _dtRow, "part");
      m_db.UpdateAppendA(sb, _dtRow, "acnt_code");	//계정과목 추가
      m_db.UpdateAppendN(sb, _dtRow, "shopyn");
      m_db.UpdateAppendN(sb, _dtRow, "fixyn");
      
      if (GVar.License.IsCmsAutoYn) {
        m_db.UpdateAppendN(sb, _dtRow, "autoyn");
        m_db.UpdateAppendA(sb, _dtRow, "automsg");
      }
      m_db.UpdateAppendN(sb, _dtRow, "line");
      // Only the row whose nidx equals the DataRow's key is changed.
      sb.AppendFormat(" WHERE {0}={1}", BASE_TABLE_PK, _dtRow[BASE_TABLE_PK]);
      sql += sb.ToString();

      if (m_db.ExecuteNonQuery(sql) <= 0) return false;

      //고정계좌 설정
      if ((bool)_dtRow["fixyn"]) {
        this.InitFixYn((int)_dtRow[BASE_TABLE_PK], (int)_dtRow["ocode"]);
      }

      return true;
    }

    /// <summary>
    /// Clears fixyn on every other account of the given office and leaves the given account
    /// untouched. For example, with office accounts 5, 8 and 9 and a call for 8, accounts 5 and 9
    /// are cleared. The affected-row count is not checked, so zero matches is fine.
    /// </summary>
    void InitFixYn(int _iNidx, int _iOcode) {
      /* 사업장별 고정계좌 설정 */
      string sql = string.Empty;

      sql = "";
      sql = "UPDATE bankbook SET";
      sql += " fixyn = 0";
      sql += " WHERE";
      sql += " ocode = " + _iOcode.ToString();
      sql += " AND nidx <> " + _iNidx.ToString();

      m_db.ExecuteNonQuery(sql);
    }

    bool UpdateBankBookBeginTable(DataRow _dtRow) {
      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      sql = string.Format("UPDATE {0} SET ", BEGIN_TABLE_NAME);
      m_db.UpdateAppendN(sb, _dtRow, BEGIN_TABLE_PK1);
      m_db.UpdateAppendN(sb, _dtRow, "begin_amount");
      m_db.UpdateAppendN(sb, _dtRow, "data_updater");
      // Matches the begin row by the DataRow's yyyymm and bankbook key. If no row matches, the
      // method returns false, which makes UpdateRow fail after the bankbook row has already been
      // updated.
      sb.AppendFormat(" WHERE {0}={1} and {2} = {3}", BEGIN_TABLE_PK1, _dtRow[BEGIN_TABLE_PK1], BEGIN_TABLE_PK2, _dtRow[BASE_TABLE_PK]);
      sql += sb.ToString();

      if (m_db.ExecuteNonQuery(sql) <= 0) return false;

      return true;
    }

    bool UpdateAccountCustomerTable(DataRow _dtRow) {
      string sql = string.Empty;
      StringBuilder sb = new StringBuilder();

      sql = "UPDATE account_cust SET ";
      m_db.UpdateAppendN(sb, _dtRow, "ocode");
      // co_name is rebuilt on every update, so it follows changes to the bank or the account name.
      m_db.UpdateAppendA(sb, "co_name", this.GetAccountCustName(_dtRow));
      m_db.UpdateAppendA(sb, "comp_sn", _dtRow["acntnumber"]);
      m_db.UpdateAppendN(sb, _dtRow, "hidden");
      sb.AppendFormat(" WHERE bankbook_code = {0}", _dtRow[BASE_TABLE_PK]);
      sql += sb.ToString();

      if (m_db.ExecuteNonQuery(sql) <= 0) return false;

      return true;
    }

    public override bool DeleteRow(string _code, bool _isCheckedValidity = false) {
      if (!_isCheckedValidity && !this.IsValidDelete(_code)) return false;

      // Opening-balance rows are deleted first. Their count is not checked, because an account
      // with no begin rows must still be deletable.
      this.m_db.ExecuteDeleteN(BEGIN_TABLE_NAME, BEGIN_TABLE_PK2, _code);

      // Zero deleted bankbook rows means the delete failed. The user is shown a message and false
      // is returned.
      if (this.m_db.ExecuteDeleteN(this.TableName, this.KeyField, _code) <= 0) {
        MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
        return false;
      }
      return true;
    }

    #region 자료 체크 관련
    /// <summary>입력된 자료 체크</summary>
    /// <param name="_saveMode"></param>
    /// <param name="_dtRow"></param>
    /// <returns></returns>
    public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow) {

      // Length limits are checked before required fields. Checks run in order and the first
      // failure stops validation.
      if (!base.IsValidInput(_saveMode, _dtRow)) return false;

      if (!this.IsValidCaseMaxLength("계좌번호", "acntnumber", _dtRow, 20)) return false;
      if (!this.IsValidCaseMaxLength("계좌명", "name", _dtRow, 50)) return false;
      if (!this.IsValidCaseMaxLength("예금주", "accountholder", _dtRow, 100)) return false;
      if (!this.IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

      if (!this.IsValidCaseRequired("은행명", "bankcode", _dtRow)) return false;
      if (!this.IsValidCaseRequired("계좌번호", "acntnumber", _dtRow)) return false;
      if (!this.IsValidCaseRequired("계좌명", "name", _dtRow)) return false;
      if (!this.IsValidCaseRequired("기초년월", BEGIN_TABLE_PK1, _dtRow)) return false;
      if (!this.IsValidCaseRequired("기초잔액", "begin_amount", _dtRow)) return false;
      // The sort priority must be between 1 and 999. GetNewRow starts it at 1.
      if (!this.IsValidCaseRange("정렬우선순위", "line", _dtRow, 1, 999)) return false;
      if (!this.IsValidCaseUniq("계좌번호", "acntnumber", _dtRow, true, true, _saveMode)) return false;

      return true;
    }

    public override bool IsValidDelete(string _code) {
      if (!base.IsValidDelete(_code)) return false; // 기본 검사

      if (_code == null) { MessageBox.Show("삭제할 자료를 먼저 선택해주세요."); return false; }

      // 원장를 사용하는 테이블 체크
      string[,] records = {
        { "customers", "bankbook_code_sale", "거래처 관리" }
        ,{ "customers", "bankbook_code_buy", "거래처 관리" }
        ,{ "payment", BEGIN_TABLE_PK2, "출금관리" }
        ,{ "receive", BEGIN_TABLE_PK2, "입금관리" }
      };

      // 원장를 사용하는 테이블 체크
      string[,] ctypeRecords = {
        { "cashbook", "ctype", "subcode","경비관리" }
      };

      if (!IsOkForeignKeyChecks(_code, records)) return false;
      // The cashbook entry has an extra column, ctype. It goes through the overload that also
      // takes the value "2" along with the key.
      if (!IsOkForeignKeyChecks("2",_code, ctypeRecords)) return false;
      
      return true;
    }
    #endregion

    public override DataRow GetNewRow(DataTable _dtTable) {

      // New rows default to the logged-in user's office, yyyymm 0 and sort priority 1.
      DataRow dr = base.GetNewRow(_dtTable);
      dr["ocode"] = GVar.LoginUser.OfficeCode;
      dr[BEGIN_TABLE_PK1] = 0;
      dr["line"] = 1;
      return dr;
    }

    /// <summary>
    /// The code is trimmed and parsed as a whole number, and a null or non-numeric code returns an
    /// empty string without querying. For example, " 12 " looks up nidx 12. sName is placed in the
    /// SELECT as given.
    /// </summary>
    public static string GetName(string _code, ZalneVia.DB.Database _db, string sName = "name") {
      long nidx;
      if (_code == null || !long.TryParse(_code.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nidx)) return string.Empty;
      string sql = string.Format("SELECT "+sName+" FROM {0} WHERE nidx = {1}", BASE_TABLE, nidx.ToString(CultureInfo.InvariantCulture));

      return _db.ExecuteScalar(sql, false);
    }

    /// <summary>
    /// Every comma-separated part must parse as an integer, and each is rewritten in invariant
    /// form. For example, " 3, 07" gives "3,7", while "3," fails because of the empty part, and the
    /// caller then returns an empty string.
    /// </summary>
    static bool TryFormatCodeList(string _code, out string _list) {
      _list = null;
      if (_code == null) return false;
      string[] parts = _code.Split(',');
      for (int i = 0; i < parts.Length; i++) {
        long value;
        if (!long.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return false;
        parts[i] = value.ToString(CultureInfo.InvariantCulture);
      }
      _list = string.Join(",", parts);
      return true;
    }

    /// <summary>
    /// Builds a description for each account: bank alias, account number, and holder. A single key
    /// returns one scalar. Several keys return the descriptions joined with commas, in the order
    /// the query returns them.
    /// </summary>
    public static string GetFullData(string _code, ZalneVia.DB.Database _db) {
      string codeList;
      if (!TryFormatCodeList(_code, out codeList)) return string.Empty;
      string sql = string.Empty;
      // The IF adds the space before the holder only when a holder is present, so an account with
      // no holder has no trailing space.
      sql += string.Format("SELECT CONCAT(b.bankalias, ' ', a.acntnumber, IF(a.accountholder = '', '', ' '), a.accountholder) as book_data FROM {0} as a ", BASE_TABLE);
      sql += " INNER JOIN bank as b ON b.code = a.bankcode ";

      if ( _code.Contains(",") )
      {
          string scode = string.Empty;
          sql += string.Format("WHERE nidx in ({0})", codeList);
          // The multi-key path reads through GVar.Db, while the single-key path below uses the _db
          // argument.
          DataTable dt = GVar.Db.GetDataTable(sql, true);
          for (int i = 0; i < dt.Rows.Count; i++ )
          {
            scode = scode + dt.Rows[i]["book_data"].ToString() + ",";
          }

          // Removes the trailing comma; if no row matches, scode is empty and is returned as is.
          return scode.Length == 0 ? scode : scode.Substring(0, scode.Length-1);
      }
      else
      {
        sql += string.Format("WHERE nidx = {0}", codeList);
      }
      

      return _db.ExecuteScalar(sql, false);
    }

    /// <summary>은행명 ComboBox 채우기</summary>
    public static FillComboBoxData GetFillComboBoxData() {
      // Values are nidx, the text shown is name, rows are sorted by nidx, and no filter is set
      // here.
      FillComboBoxData data = new FillComboBoxData();
      data.TableName = BASE_TABLE;
      data.ValueField = BASE_TABLE_PK;
      data.DisplayField = "name";
      data.SqlOrderBy = BASE_TABLE_PK;
      return data;
    }

    /// <summary>
    /// Lists the visible (hidden = 0) accounts of the logged-in office. The text shown is bank
    /// alias, account name and account number.
    /// </summary>
    public static FillComboBoxData GetFillComboBoxData_Detail(bool _isUseMoney = true) {
        FillComboBoxData fdata = new FillComboBoxData();
        string sql = string.Empty;

        if (_isUseMoney) {
            // When _isUseMoney is true, a fixed row with nidx 0 is placed ahead of the accounts
            // through UNION ALL.
            sql = " select 0 as nidx, '현금' as name from dual union all ";
        }
        // The trailing ORDER BY sorts the combined union result by nidx.
        sql = sql + " select nidx, concat(b.bankalias,' ',a.name, ' ', a.acntnumber) as name from bankbook as a " +
                    "   inner join bank as b on a.bankcode = b.code   where   a.ocode = " + GVar.LoginUser.OfficeCode.ToString() + " and a.hidden = 0 order by nidx ";

        fdata.FullSql = sql;

        fdata.ValueField = BASE_TABLE_PK;
        fdata.DisplayField = "name";
        return fdata;
    }

    #region FIND BOX 관련
    /// <summary>FIND 창 연결</summary>
    internal class DataFind : IFindBox {
      /// <summary>FIND 창</summary>
      /// <param name="_parms"></param>
      /// <returns></returns>
      public Window GetFindWindow(object _parms) {
        return new BankbookFindWindow(_parms);
      }

      /// <summary>찾기 정보</summary>
      /// <returns></returns>
      public FindWindowParamsBase GetFindParams() {
        // The find window opens with an empty parameter string.
        return new BankbookFindWindow.Params("");
      }

      /// <summary>선택자료 받기</summary>
      /// <param name="_code"></param>
      /// <param name="_name"></param>
      /// <param name="_dtRow"></param>
      public void SetFindedData(out string _code, out string _name, DataRow _dtRow) {
        _code = _dtRow[BASE_TABLE_PK].ToString();
        _name = _dtRow["name"].ToString();
      }

      /// <summary>코드명 읽기</summary>
      /// <param name="_code"></param>
      /// <param name="_db"></param>
      /// <returns></returns>
      public string GetNameByCode(string _code, Database _db) {
        return BankbookTable.GetName(_code, _db);
      }
    }
    #endregion
  }
}
