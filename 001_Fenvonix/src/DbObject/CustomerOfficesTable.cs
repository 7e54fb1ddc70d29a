/*
 * Maps the customer_offices table to insert, update, delete and validation routines that build SQL
 * text column by column through m_db's append helpers and run it, plus static lookups used by
 * other screens. InsertRow and UpdateRow call IsValidInput first unless the caller says validation
 * already ran, and DeleteRow calls IsValidDelete the same way. All instances share two pieces of
 * static state. The first is the MemoryCache entry "CustomerOfficesTable.Names", a code-to-name
 * dictionary that GetName fills and UpdateRow patches. The second is m_countAll, the row count
 * that GetCountAll refreshes after each successful insert or delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using System.Runtime.Caching;

using ZalneVia;
using ZalneVia.DB;

using Fenvonix;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Summary description for CustomerOfficesTable
    /// </summary>
    class CustomerOfficesTable : TableBase
    {
        #region Constants

        private const string TABLE_NAME         = "customer_offices";
        private const string CODE_FIELD         = "code";
        /// <summary>
        /// Allowed range for a code the user types on insert. IsValidInput enforces it only when
        /// the key field is not null, and CODE_MAX is also passed to GetNewCode in InsertRow.
        /// </summary>
        private const int CODE_MIN              = 1;
        private const int CODE_MAX              = 9999;

        #endregion

        #region Construct, Destruct
        /// <summary>
        /// Registers code as the key field with TableBase, which the other members read back as
        /// KeyField.
        /// </summary>
        public CustomerOfficesTable(Database _db) : base(_db, "customer_offices", CODE_FIELD, true)
        {
        }

        #endregion

        #region IO Methods
        override public bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Skipping the check is only right when the caller has already run IsValidInput with
            // SaveMode.ADDNEW on this same row.
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            // GetNewCode picks the code to store, with CODE_MAX passed in. A result of zero or
            // less aborts the insert before any SQL is built.
            var code    = GetNewCode(_dtRow, CODE_MAX);
            if (code <= 0) return false;

            string strQ;
            StringBuilder strQVals    = new StringBuilder();

            // The column list below and the append calls that follow must stay in the same order,
            // one value per column, because VALUES is matched to the list by position.
            strQ                = "INSERT INTO customer_offices (";
            strQ                += "code, comp_name, ceo_name, comp_sn, sub_comp_sn, zipcode, addr_m, addr_d,";
            strQ                += "biz_status, biz_item, telno1, telno2, faxno, hpno, opendate, hidden, remarks, email, taxptype, tax_charge_name, tax_charge_hpno,";
            strQ                += "tax_charge_email, vattype, data_created, data_creator, data_updater";
            strQ                += ") VALUES (";
            m_db.InsertAppendN(strQVals, code);
            m_db.InsertAppendA(strQVals, _dtRow["comp_name"]);
            m_db.InsertAppendA(strQVals, _dtRow["ceo_name"]);
            m_db.InsertAppendA(strQVals, _dtRow["comp_sn"]);
            m_db.InsertAppendA(strQVals, _dtRow["sub_comp_sn"]);
            m_db.InsertAppendA(strQVals, _dtRow["zipcode"]);
            m_db.InsertAppendA(strQVals, _dtRow["addr_m"]);
            m_db.InsertAppendA(strQVals, _dtRow["addr_d"]);

            m_db.InsertAppendA(strQVals, _dtRow["biz_status"]);
            m_db.InsertAppendA(strQVals, _dtRow["biz_item"]);
            m_db.InsertAppendA(strQVals, _dtRow["telno1"]);
            m_db.InsertAppendA(strQVals, _dtRow["telno2"]);
            m_db.InsertAppendA(strQVals, _dtRow["faxno"]);
            m_db.InsertAppendA(strQVals, _dtRow["hpno"]);
            m_db.InsertAppendD(strQVals, _dtRow["opendate"]);
            m_db.InsertAppendN(strQVals, _dtRow["hidden"]);
            m_db.InsertAppendA(strQVals, _dtRow["remarks"]);
            m_db.InsertAppendA(strQVals, _dtRow["email"]);
            m_db.InsertAppendN(strQVals, _dtRow["taxptype"]);
            m_db.InsertAppendA(strQVals, _dtRow["tax_charge_name"]);
            m_db.InsertAppendA(strQVals, _dtRow["tax_charge_hpno"]);
            m_db.InsertAppendA(strQVals, _dtRow["tax_charge_email"]);
            m_db.InsertAppendN(strQVals, _dtRow["vattype"]);

            // data_created receives the SQL function NOW() instead of a value from _dtRow.
            m_db.InsertAppendN(strQVals, "NOW()");
            m_db.InsertAppendN(strQVals, _dtRow["data_creator"]);
            m_db.InsertAppendN(strQVals, _dtRow["data_updater"]);
            strQVals.Append(")");
            strQ    += strQVals.ToString();

            // Zero affected rows counts as failure. The new code is not written back into _dtRow
            // in either case.
            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;

            // Refreshes the shared static count so that later GetCountAll calls without refresh
            // include the new row.
            GetCountAll(m_db, true);

            return true;
        }

        override public bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.EDIT, _dtRow)) return false;
            // The key must parse as a long and is written as a bare number in the WHERE clause. A
            // row whose key is DBNull or text stops here with false.
            if (!long.TryParse(Convert.ToString(_dtRow[KeyField]), out long keyCode)) return false;

            string strQ;
            StringBuilder strQVals    = new StringBuilder();

            // Among the audit columns only data_updater is set, so data_created and data_creator
            // keep the values they got on insert.
            strQ                = "UPDATE customer_offices SET ";
            m_db.UpdateAppendA(strQVals, _dtRow, "comp_name");
            m_db.UpdateAppendA(strQVals, _dtRow, "ceo_name");
            m_db.UpdateAppendA(strQVals, _dtRow, "comp_sn");
            m_db.UpdateAppendA(strQVals, _dtRow, "sub_comp_sn");
            m_db.UpdateAppendA(strQVals, _dtRow, "zipcode");
            m_db.UpdateAppendA(strQVals, _dtRow, "addr_m");
            m_db.UpdateAppendA(strQVals, _dtRow, "addr_d");

            m_db.UpdateAppendA(strQVals, _dtRow, "biz_status");
            m_db.UpdateAppendA(strQVals, _dtRow, "biz_item");
            m_db.UpdateAppendA(strQVals, _dtRow, "telno1");
            m_db.UpdateAppendA(strQVals, _dtRow, "telno2");
            m_db.UpdateAppendA(strQVals, _dtRow, "faxno");
            m_db.UpdateAppendA(strQVals, _dtRow, "hpno");
            m_db.UpdateAppendD(strQVals, _dtRow, "opendate");
            m_db.UpdateAppendN(strQVals, _dtRow, "hidden");
            m_db.UpdateAppendA(strQVals, _dtRow, "remarks");
            m_db.UpdateAppendA(strQVals, _dtRow, "email");
            m_db.UpdateAppendN(strQVals, _dtRow, "taxptype");
            m_db.UpdateAppendA(strQVals, _dtRow, "tax_charge_name");
            m_db.UpdateAppendA(strQVals, _dtRow, "tax_charge_hpno");
            m_db.UpdateAppendA(strQVals, _dtRow, "tax_charge_email");
            m_db.UpdateAppendN(strQVals, _dtRow, "vattype");
            m_db.UpdateAppendN(strQVals, _dtRow, "data_updater");

            strQVals.AppendFormat(" WHERE {0}={1}", KeyField, keyCode);
            strQ    += strQVals.ToString();

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;

            // Update cache
            ObjectCache cache = MemoryCache.Default;
            // The name cache is patched only if GetName has already built it and it already holds
            // this code. Otherwise nothing is cached here and GetName loads the name when next
            // asked. The cast needs the key column to hold a boxed int.
            if (cache["CustomerOfficesTable.Names"] is Dictionary<int, string> cachedNames &&
                cachedNames.TryGetValue((int)_dtRow[KeyField], out string oldName))
            {
                string newName = _dtRow["comp_name"].ToString();
                if (oldName != newName)
                {
                    // The dictionary is the same object stored in the cache, so this edit is
                    // visible at once. The Set call that follows stores it again with a fresh
                    // ten-minute absolute expiry counted from now.
                    cachedNames[(int)_dtRow[KeyField]] = newName;
                    var policy = new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10) };
                    cache.Set("CustomerOfficesTable.Names", cachedNames, policy);
                }
            }

            return true;
        }

        override public bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            // Runs the base check and the customers reference check unless the caller has already
            // done so.
            if (!_isCheckedValidity && !this.IsValidDelete(_code)) return false;

            // Zero affected rows shows a message box and returns false, and the cached count is
            // left as it was.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            GetCountAll(m_db, true);

            return true;
        }

        override public bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            //=============================================
            // 공통
            //=============================================
            //------------------------------------
            // 공통 체크
            //------------------------------------
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;

            //------------------------------------
            // Not Null 체크
            //------------------------------------
            // 상호명
            if (!this.IsValidCaseRequired    ("상호명", "comp_name", _dtRow))
                return false;

            //------------------------------------
            // Data 형식별 체크
            //------------------------------------
            if (!IsValidCaseMaxLength("상호명", "comp_name", _dtRow, 70)) return false;
            if (!IsValidCaseMaxLength("대표자명", "ceo_name", _dtRow, 30)) return false;
            // The maximum length of comp_sn depends on the OptOverCompSn setting: 14 characters
            // when it is off, 20 when it is on.
            if (!GVar.ConfigDB.OptOverCompSn)
            {
                if (!IsValidCaseMaxLength("사업자번호", "comp_sn", _dtRow, 14)) return false;
            }
            else
            {
                if (!IsValidCaseMaxLength("사업자번호", "comp_sn", _dtRow, 20)) return false;
            }
            if (!IsValidCaseMaxLength("종사업장번호", "sub_comp_sn", _dtRow, 4)) return false;
            if (!IsValidCaseMaxLength("우편번호", "zipcode", _dtRow, 7)) return false;
            if (!IsValidCaseMaxLength("주소동명", "addr_m", _dtRow, 150)) return false;
            if (!IsValidCaseMaxLength("주소번지", "addr_d", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("업태", "biz_status", _dtRow, 40)) return false;
            if (!IsValidCaseMaxLength("종목", "biz_item", _dtRow, 40)) return false;
            if (!IsValidCaseMaxLength("전화번호1", "telno1", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("전화번호2", "telno2", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("팩스번호", "faxno", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("휴대전화", "hpno", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("이메일", "email", _dtRow, 50)) return false;
            if (!IsValidCaseMaxLength("계산서 담당자명", "tax_charge_name", _dtRow, 30)) return false;
            if (!IsValidCaseMaxLength("계산서 담당자 휴대전화", "tax_charge_hpno", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("계산서 담당자 이메일", "tax_charge_email", _dtRow, 50)) return false;

            //------------------------------------
            // Format 형식 체크
            //------------------------------------
            if (!this.IsSkipValidation("comp_sn"))
            {
                // The business-number format check can be switched off for this field through
                // IsSkipValidation. The length check above still applies either way.
                if (!this.IsValidFormat(ZalneVia.DataVerify.IsValidSaUpJuMinNumb, "사업자번호", "comp_sn", _dtRow, true))
                    return false;
            }
            if (!this.IsValidFormatSubCompSn("종사업장번호", "sub_comp_sn", _dtRow)) return false;
            if (!this.IsValidFormat(ZalneVia.DataVerify.IsValidZipCode, "우편번호", "zipcode", _dtRow, true)) return false;
            if (!this.IsValidFormat(ZalneVia.DataVerify.IsValidEmail, "이메일", "email", _dtRow, true)) return false;
            if (!this.IsValidFormat(ZalneVia.DataVerify.IsValidEmail, "계산서 담당자 이메일", "tax_charge_email", _dtRow, true)) return false;

            //------------------------------------
            // 중복 체크.
            //------------------------------------
            if (!this.IsValidCaseUniq("상호명", "comp_name", _dtRow, true, true, _saveMode)) return false;
            // The business number must be unique, as must the company name checked just above. The
            // same helper is used for the code below with both flags set to false.
            if (!this.IsValidCaseUniq("사업자번호", "comp_sn", _dtRow, true, true, _saveMode)) return false;

            //------------------------------------
            // Saving Mode 별 체크.
            //------------------------------------
            // 신규추가
            if (_saveMode == SaveMode.ADDNEW)
            {
                // 코드
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    // On insert, a code the user typed must fall within 1 to 9999 and must not
                    // exist yet. A null code skips both checks, and GetNewCode supplies one in
                    // InsertRow. Edits have no extra checks.
                    if (!this.IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
                    if (!this.IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) return false;
                }
            }
            // 수정
            else
            {
            }

            // 성공
            return true;
        }

        override public bool IsValidDelete(string _code)
        {
			// Each row of lstChilds gives a child table, the column in it that refers to this
			// code, and the label passed to IsOkForeignKeyChecks. An office still referenced by
			// customers.cust_ocode cannot be deleted.
			if (!base.IsValidDelete(_code)) return false;
			//하위 테이블에 대한 참조 체크
			var lstChilds = new string[,]
			{
				{"customers", "cust_ocode", "고객"}
			};
			if (!IsOkForeignKeyChecks(_code, lstChilds))return false;

            return true;
        }

        #endregion

        #region override Etc
        override public DataRow GetNewRow(DataTable _dtTable)
        {
            DataRow drA    = base.GetNewRow(_dtTable);

            // New rows default the open date to today. Every other column keeps what
            // base.GetNewRow sets.
            drA["opendate"]    = DateTime.Today;

            return drA;
        }

        #endregion

        #region Methods
        /// <summary>
        /// IFindBox bridge for find controls. It opens CustomerOfficesFindWindow, reads code and
        /// comp_name from the chosen row, and resolves a typed code to a name through GetName.
        /// </summary>
        internal class DataFind : IFindBox
        {
            #region IFindBox 멤버

            public Window GetFindWindow(dynamic _parms)
            {
                return new CustomerOfficesFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new CustomerOfficesFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code    = _dtRow[CODE_FIELD].ToString();
                _name    = _dtRow["comp_name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }

            #endregion
        }

        /// <summary>
        /// 고객사 코드로 고객사 명을 구한다.
        /// </summary>
        /// <param name="_code">코드</param>
        /// <param name="_db">Database 포인터</param>
        /// <returns></returns>
        public static string GetName(string _code, Database _db)
        {
            string strQ;
            string strName    = string.Empty;

            ObjectCache memCache    = MemoryCache.Default;
            // On a cache miss, every row of the table is loaded through GVar.Db, not through the
            // _db argument, and stored under one key with a ten-minute absolute expiry.
            // MemoryCache.Add leaves an existing entry in place if another caller stored one
            // first.
            if (!(memCache["CustomerOfficesTable.Names"] is Dictionary<int, string> names))
            {
                strQ    = $"SELECT code, comp_name FROM {TABLE_NAME}";

                DataTable dtTbl    = GVar.Db.GetDataTable(strQ);

                // 캐쉬에 데이터 없을때 넣기.
                names    = new Dictionary<int, string>();
                foreach (DataRow dr in dtTbl.Rows)
                {
                    // Dictionary.Add throws on a duplicate code, and the cast needs code to come
                    // back from the query as a boxed int.
                    names.Add((int)dr[CODE_FIELD], dr["comp_name"].ToString());
                }

                // 저장하기.
                CacheItemPolicy policy    = new CacheItemPolicy();
                policy.AbsoluteExpiration    = DateTimeOffset.UtcNow.AddMinutes(10);

                memCache.Add("CustomerOfficesTable.Names", names, policy);

                // _code must parse as an int here and in the branch below. When the code is not in
                // the table, TryGetValue sets strName to null, so the method returns null rather
                // than the initial empty string.
                names.TryGetValue(int.Parse(_code), out strName);
            }
            else
            {
                // When the cached dictionary lacks the code, for example a row inserted after the
                // cache was built, a single-row query fills the gap.
                if (names.TryGetValue(int.Parse(_code), out strName))
                {
                    return strName;
                }

                // 코드 별로 고객사 검색시, DB 쿼리 별도로 실행
                strQ    = $"select comp_name from {TABLE_NAME} where code = {int.Parse(_code)}";

                // A found name is added to the shared dictionary, which is stored again with a new
                // ten-minute expiry. A missing row leaves strName null and adds nothing, so the
                // same query runs again on the next call for that code.
                object strName2    = _db.ExecuteScalarObject(strQ);
                if (strName2 != null)
                {
                    strName    = strName2.ToString();

                    // 캐쉬에 넣기.
                    names.Add(int.Parse(_code), strName);
                    CacheItemPolicy policy        = new CacheItemPolicy();
                    policy.AbsoluteExpiration    = DateTimeOffset.UtcNow.AddMinutes(10);

                    memCache.Set("CustomerOfficesTable.Names", names, policy);
                }
            }

            return strName;
        }

        /// <summary>
        /// FillComboBoxData 반환하기.
        /// </summary>
        /// <param name="_isFillHiddenData"></param>
        /// <param name="_iType">0:전체, 1:담당영업소의 거래처</param>
        /// <returns></returns>
        public static FillComboBoxData GetFillComboBoxData(bool _isFillHiddenData = false, int _iType = 0)
        {
            string strQ    = string.Empty;
            var fcbInfo    = new FillComboBoxData();

            // _iType 0 gives the combo helper the table, field and clause parts. _iType 1 gives it
            // a complete query in FullSql instead. Any other value returns an empty
            // FillComboBoxData.
            if (_iType == 0)
            {
                fcbInfo.TableName    = TABLE_NAME;
                fcbInfo.ValueField    = CODE_FIELD;
                fcbInfo.DisplayField    = "comp_name";

                // The display text joins code and name, so code 12 with name X shows as "[12] X".
                // The value field stays the bare code.
                fcbInfo.SqlSelect    = "CONCAT('[', code, '] ', comp_name) AS comp_name";
                if (!_isFillHiddenData) fcbInfo.SqlWhere    = "hidden = 0";
                fcbInfo.SqlOrderBy    = CODE_FIELD;
            }
            else if (_iType == 1)
            {
                strQ    = "";
                strQ    = "SELECT a.code, CONCAT('[', a.code, '] ', a.comp_name) AS comp_name";
                strQ    += " FROM customer_offices AS a";
                // Lists only offices linked to the logged-in user's office through
                // office_x_office, where ocode is the user's office and sub_ocode is the listed
                // office. Hidden offices are dropped unless _isFillHiddenData is true.
                strQ    += " INNER JOIN office_x_office AS b ON a.code = b.sub_ocode";
                strQ    += " WHERE";
                strQ    += " b.ocode = " + GVar.LoginUser.OfficeCode;
                if (!_isFillHiddenData) strQ    += " AND a.hidden = 0";
                strQ    += " ORDER BY a.code";

                fcbInfo.FullSql    = strQ;
                fcbInfo.ValueField    = CODE_FIELD;
                fcbInfo.DisplayField    = "comp_name";
            }

            return fcbInfo;
        }


        /// <summary>
        /// Static and shared by every instance. -1 means not yet loaded, so the first GetCountAll
        /// call queries the table and later calls reuse that number until a refresh is requested.
        /// </summary>
        static int m_countAll    = -1;
        /// <summary>
        /// 전체 개수.
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_isRefresh"></param>
        /// <returns></returns>
        public static int GetCountAll(Database _db, bool _isRefresh = false)
        {
            if (_isRefresh || m_countAll == -1)
            {
                m_countAll    = _db.GetRowCount(TABLE_NAME);
            }

            return m_countAll;
        }

        /// <summary>
        /// 고객코드에 대한 거래처 정보 조회
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_ccode">고객정보코드</param>
        /// <returns></returns>
        public static DataRow GetDataToCustomer(Database _db, string _ccode)
        {
            // A customer code that does not parse as a long returns null before any query runs.
            // Otherwise the office linked through customers.cust_ocode is fetched, limited to one
            // row.
            if (!long.TryParse(_ccode, out long ccode)) return null;

            string strQ    = "SELECT co.*";
            strQ    += " FROM customer_offices co";
            strQ    += " INNER JOIN customers c ON co.code = c.cust_ocode";
            strQ    += " WHERE c.code = " + ccode;
            strQ    += " LIMIT 1";
            return _db.GetDataRow(strQ);
        }

        /// <summary>
        /// 고객차량코드에 대한 거래처정보 조회
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_car_code"></param>
        /// <returns></returns>
        public static DataRow GetDataToCustomerCar(Database _db, string _car_code)
        {
            // Walks from car to customer to office: customer_car.ccode points at a customer, and
            // that customer's cust_ocode points at the office. A non-numeric car code returns null
            // without a query.
            if (!long.TryParse(_car_code, out long carCode)) return null;

            string strQ     = "SELECT co.*";
            strQ            += " FROM customer_offices co";
            strQ            += " INNER JOIN customers c ON co.code = c.cust_ocode";
            strQ            += " INNER JOIN customer_car cc ON c.code = cc.ccode";
            strQ            += " WHERE cc.code = " + carCode;
            strQ            += " LIMIT 1";
            return _db.GetDataRow(strQ);
        }
        #endregion
    }
}
