/*
 * Maintains employee records: inserts, updates and deletes with validation, name lookups by code,
 * and data for combo boxes and the find window. InsertRow and UpdateRow run IsValidInput unless
 * told it already ran, then set the static m_bComboItemsChanged flag so the cached grid combo
 * table reloads on its next request. DeleteRow relies on IsValidDelete, which checks charge_code
 * links and then scans many tables for rows this employee created or updated. Passwords are stored
 * as SHA-256 hashes, and GetSelectQuery blanks login_passwd, so a loaded row saved without a new
 * password keeps its stored hash.
 */
using Fenvonix.BaseClasses;
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Caching;
using System.Text;
using System.Windows;

/// <summary>
/// 사원 테이블 처리 클래스
/// </summary>
namespace Fenvonix.DbObject {
    internal class EmployeesTable : TableBase {
        #region 멤버필드
        private const string TABLE_NAME = "employees";    // 테이블명
        private const string CODE_FIELD = "code";         // 코드 필드명

        /// <summary>
        /// Public, unlike DepartTable's pair, so code outside this class can read the 1..9999 range
        /// for new employee codes.
        /// </summary>
        public const int CODE_MIN = 1;    // 신규 입력으로 허용되는 코드의 최소값
        public const int CODE_MAX = 9999; // 신규 입력으로 허용되는 코드의 최대값
        #endregion

        #region 생성자
        public EmployeesTable(Database _db) : base(_db, "employees", "code") {
        }
        #endregion

        #region 테이블 처리 메서드
        /// <summary>
        /// 자료를 추가합니다
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) {
                return false;
            }

            // 신규로 부여될 코드 값을 가져옵니다 (0 : 에러, 0> : 코드)
            int newCode = GetNewCode(_dtRow, CODE_MAX);
            // As in DepartTable, the code written is always newCode from GetNewCode, bounded by
            // CODE_MAX. Any result below 1 stops the insert before SQL is built.
            if (newCode < 1) return false;

            string sSql = string.Empty;
            StringBuilder sbValues = new StringBuilder();
            
            // The 24 columns listed here line up in order with the 24 values appended below, so
            // adding a column means adding its append call at the same position. data_updated is
            // not set on insert.
            sSql  = "INSERT INTO employees (code, name, empl_no, ocode, scode, deptcode, ssn, joindate, rejoindate, leavedate, ";
            sSql += " zipcode, addr_m, addr_d, telno, hpno, hidden, remarks, email, login_id, login_passwd, auth_group_code, ";
            sSql += " data_created, data_creator, data_updater";
            sSql += " ) VALUES (";

            m_db.InsertAppendN(sbValues, newCode);
            m_db.InsertAppendA(sbValues, _dtRow["name"]);
            m_db.InsertAppendA(sbValues, _dtRow["empl_no"]);
            m_db.InsertAppendN(sbValues, _dtRow["ocode"]);
            m_db.InsertAppendN(sbValues, _dtRow["scode"]);
            m_db.InsertAppendN(sbValues, _dtRow["deptcode"]);
            m_db.InsertAppendA(sbValues, _dtRow["ssn"]);
            // The three date columns go through the D variant rather than the text or numeric
            // helpers.
            m_db.InsertAppendD(sbValues, _dtRow["joindate"]);
            m_db.InsertAppendD(sbValues, _dtRow["rejoindate"]);
            m_db.InsertAppendD(sbValues, _dtRow["leavedate"]);
            m_db.InsertAppendA(sbValues, _dtRow["zipcode"]);
            m_db.InsertAppendA(sbValues, _dtRow["addr_m"]);
            m_db.InsertAppendA(sbValues, _dtRow["addr_d"]);
            m_db.InsertAppendA(sbValues, _dtRow["telno"]);
            m_db.InsertAppendA(sbValues, _dtRow["hpno"]);
            m_db.InsertAppendN(sbValues, _dtRow["hidden"]);
            m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
            m_db.InsertAppendA(sbValues, _dtRow["email"]);
            m_db.InsertAppendA(sbValues, _dtRow["login_id"]);
            // Without a login ID no password is kept, and the column is set to NULL. With an ID,
            // the typed password is stored as its SHA-256 hash, quoted by hand because
            // InsertAppendN adds its argument as raw SQL, in the same way NULL and NOW() are
            // passed.
            if (string.IsNullOrEmpty(_dtRow["login_id"].ToString()) == true) {
                m_db.InsertAppendN(sbValues, "NULL");
            } else {
                m_db.InsertAppendN(sbValues, string.Format("'{0}'", Crypto.GetSHA256Hash(_dtRow["login_passwd"].ToString())));
            }
            m_db.InsertAppendN(sbValues, _dtRow["auth_group_code"]);
            m_db.InsertAppendN(sbValues, "NOW()");
            m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
            sbValues.Append(")");

            sSql += sbValues.ToString();
            if (m_db.ExecuteNonQuery(sSql) <= 0) {
                return false;
            }

            // Marks the cached grid combo table as stale. The flag is static, so every instance
            // and both grid combo methods see the change.
            m_bComboItemsChanged = true;
            return true;
        }

        /// <summary>
        /// 자료를 수정합니다.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) {
                return false;
            }

            string sSql = string.Empty;
            StringBuilder sbValues = new StringBuilder();

            sSql = "UPDATE employees SET ";
            m_db.UpdateAppendA(sbValues, _dtRow, "name");
            m_db.UpdateAppendA(sbValues, _dtRow, "empl_no");
            m_db.UpdateAppendN(sbValues, _dtRow, "ocode");
            m_db.UpdateAppendN(sbValues, _dtRow, "scode");
            m_db.UpdateAppendN(sbValues, _dtRow, "deptcode");
            m_db.UpdateAppendA(sbValues, _dtRow, "ssn");
            m_db.UpdateAppendD(sbValues, _dtRow, "joindate");
            m_db.UpdateAppendD(sbValues, _dtRow, "rejoindate");
            m_db.UpdateAppendD(sbValues, _dtRow, "leavedate");
            m_db.UpdateAppendA(sbValues, _dtRow, "zipcode");
            m_db.UpdateAppendA(sbValues, _dtRow, "addr_m");
            m_db.UpdateAppendA(sbValues, _dtRow, "addr_d");
            m_db.UpdateAppendA(sbValues, _dtRow, "telno");
            m_db.UpdateAppendA(sbValues, _dtRow, "hpno");
            m_db.UpdateAppendN(sbValues, _dtRow, "hidden");
            m_db.UpdateAppendA(sbValues, _dtRow, "remarks");
            m_db.UpdateAppendA(sbValues, _dtRow, "email");
            m_db.UpdateAppendN(sbValues, _dtRow, "data_updater");
            m_db.UpdateAppendN(sbValues, _dtRow, "auth_group_code");

            m_db.UpdateAppendA(sbValues, _dtRow, "login_id");
            // There are three cases. With no login ID, the password is set to NULL. With an ID and
            // a typed password, the new SHA-256 hash is stored. With an ID and a blank password,
            // the column is left as is, which is what happens when a row loaded through
            // GetSelectQuery (login_passwd read as '') is saved unchanged.
            if (string.IsNullOrEmpty(_dtRow["login_id"].ToString()) == true) {
                m_db.UpdateAppendN(sbValues, "login_passwd", "NULL");
            } else {
                if (!string.IsNullOrEmpty(_dtRow["login_id"].ToString()) && 
                    !string.IsNullOrEmpty(_dtRow["login_passwd"].ToString())
                   ) {
                    // The leading comma continues the SET list built by the UpdateAppend calls
                    // above. The hash is quoted here because it bypasses those helpers.
                    sbValues.AppendFormat(", login_passwd = '{0}'", Crypto.GetSHA256Hash(_dtRow["login_passwd"].ToString()));
                }
            }
            // For example, code 12 gives " WHERE code = 12"; the row's code must be the existing
            // key.
            sbValues.AppendFormat(" WHERE code = {0}", _dtRow[CODE_FIELD]);

            sSql += sbValues.ToString();
            if (m_db.ExecuteNonQuery(sSql) <= 0) {
                return false;
            }
            
            // Same static flag as in InsertRow, so an edited name shows in the grid combo on its
            // next request.
            m_bComboItemsChanged = true;
            return true;
        }

        /// <summary>
        /// 코드 단위로 자료를 삭제합니다.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !IsValidDelete(_code)) {
                return false;
            }

            // 스케줄 캘린더 중 담당직원 부분은 외래키 설정을 하지 않았으므로
            // 이 사원이 담당자로 연결되어 있는 스케줄 캘린더 자료를
            // 먼저 삭제합니다.
            m_db.ExecuteDeleteN("schedules", "charge_code", _code);

            // A result of 0 or less covers both a missing row and a refusal caused by referencing
            // rows; both get the same message.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0) {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }
        #endregion

        #region 자료의 유효성 검사 관련 메서드
        /// <summary>
        /// 입력받은 자료의 유효성을 테이블의 상태에 맞게 검사합니다.
        /// </summary>
        /// <returns>true : 유효한 입력값, false : 무효한 입력값</returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow) {
            // Length limits run before the required-field and format checks, so an over-long value
            // is reported first. The 40-character limit on login_passwd applies to the typed text,
            // before InsertRow or UpdateRow hashes it.
            if (!base.IsValidInput(_saveMode, _dtRow)) {
                return false;
            }
            
            // 이름의 최대 길이
            if (!IsValidCaseMaxLength("사원명", "name", _dtRow, 30)) {
                return false;
            }
            // 사원번호의 최대 길이
            if (!IsValidCaseMaxLength("사원번호", "empl_no", _dtRow, 20)) {
                return false;
            }
            // 주민등록번호의 최대 길이
            if (!IsValidCaseMaxLength("주민등록번호", "ssn", _dtRow, 14)) {
                return false;
            }
            // 우편번호의 최대 길이
            if (!IsValidCaseMaxLength("우편번호", "zipcode", _dtRow, 7)) {
                return false;
            }
            // 주소동명의 최대 길이
            if (!IsValidCaseMaxLength("주소동명", "addr_m", _dtRow, 150)) {
                return false;
            }
            // 주소번지의 최대 길이
            if (!IsValidCaseMaxLength("주소번지", "addr_d", _dtRow, 100)) {
                return false;
            }
            // 전화번호의 최대 길이
            if (!IsValidCaseMaxLength("전화번호", "telno", _dtRow, 20)) {
                return false;
            }
            // 휴대전화의 최대 길이
            if (!IsValidCaseMaxLength("휴대전화", "hpno", _dtRow, 20)) {
                return false;
            }
            // 비고의 최대 길이
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) {
                return false;
            }
            if (!IsValidCaseMaxLength("이메일", "email", _dtRow, 50)) {
                return false;
            }
            if (!IsValidCaseMaxLength("로그인ID", "login_id", _dtRow, 20)) {
                return false;
            }
            // 로그인 비밀번호 최장 길이
            if (!IsValidCaseMaxLength("로그인 비밀번호", "login_passwd", _dtRow, 40)) {
                return false;
            }

            // 이름은 반드시 입력해야 합니다.
            if (!IsValidCaseRequired("성명", "name", _dtRow)) {
                return false;
            }
            // 사업장은 반드시 선택해야 합니다.
            if (!IsValidCaseRequired("사업장", "ocode", _dtRow)) {
                return false;
            }
            // 창고는 반드시 선택해야 합니다.
            if (!IsValidCaseRequired("창고", "scode", _dtRow)) {
                return false;
            }
            // 부서는 반드시 선택해야 합니다.
            if (!IsValidCaseRequired("부서", "deptcode", _dtRow)) {
                return false;
            }

            // The resident-number format check can be switched off through
            // IsSkipValidation("ssn"), while the email and zip code format checks below run
            // whenever they are reached.
            if (!IsSkipValidation("ssn")) {
                if (!IsValidFormat(DataVerify.IsValidJuMinNumb, "주민등록번호", "ssn", _dtRow)) {
                    return false;
                }
            }

            if (!IsValidFormat(DataVerify.IsValidEmail, "이메일", "email", _dtRow)) {
                return false;
            }

            if (!IsValidFormat(DataVerify.IsValidZipCode, "우편번호", "zipcode", _dtRow)) {
                return false;
            }

            // 숨김은 0과 1값으로 가능합니다.
            if (!IsValidCaseRange("자료숨김", "hidden", _dtRow, 0, 1)) {
                return false;
            }

            // 사원번호는 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("사원번호", "empl_no", _dtRow, true, true, _saveMode)) {
                return false;
            }
            // 주민등록번호는 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("주민등록번호", "ssn", _dtRow, true, true, _saveMode)) {
                return false;
            }
            // 이메일은 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("이메일", "email", _dtRow, true, true, _saveMode)) {
                return false;
            }
            // 전화번호는 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("전화번호", "telno", _dtRow, true, true, _saveMode)) {
                return false;
            }
            // 휴대전화는 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("휴대전화", "hpno", _dtRow, true, true, _saveMode)) {
                return false;
            }
            // 로그인ID는 중복되어서는 안됩니다.
            if (!IsValidCaseUniq("로그인ID", "login_id", _dtRow, false, true, _saveMode)) {
                return false;
            }

            // A typed code must lie in 1..9999 and be unused. A DBNull code skips both checks and
            // is left to GetNewCode in InsertRow.
            if (_saveMode == SaveMode.ADDNEW) {
                // 신규자료 입력시만 수행되는 체크
                // 코드 : 신규입력시에는 입력받은 코드를 체크합니다.
                if (_dtRow[KeyField] != System.DBNull.Value) {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) {
                        return false;
                    }
                    // 코드는 중복되어서는 안됩니다.
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) {
                        return false;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// 사원테이블 자료(사원코드 기준)를 삭제하기전에 다른 테이블에서 등록되어 있는 자료가 있는지 
        /// 체크하는 함수
        /// </summary>
        /// <param name="_code">사원코드</param>
        /// <returns></returns>
        public bool DataRegisterCheck(string _code) {
            /////////////////////////////////////////////////////////
            //기초코드, 부품등록, 재고관리, 전표등록 체크
            if (!DataRegisterErrorMessage("office_category", "사업장 분류", _code)) { return false; }
            // Tables are checked in the order listed. The first table that holds a row created or
            // updated by this code shows its message and ends the scan with false.
            if (!DataRegisterErrorMessage("offices", "사업장", _code)) { return false; }
            if (!DataRegisterErrorMessage("storehouses", "창고", _code)) { return false; }
            if (!DataRegisterErrorMessage("depart", "부서관리", _code)) { return false; }
            // The list includes employees itself, so an employee recorded as creator or updater of
            // any employee row, its own row included, is reported here.
            if (!DataRegisterErrorMessage(TABLE_NAME, "사원", _code)) { return false; }

            if (!DataRegisterErrorMessage("customer_category", "거래처 분류1", _code)) { return false; }
            if (!DataRegisterErrorMessage("customer_category2", "거래처 분류2", _code)) { return false; }
            if (!DataRegisterErrorMessage("customer_category3", "거래처 분류3", _code)) { return false; }
            if (!DataRegisterErrorMessage("customers", "거래처", _code)) { return false; }
            if (!DataRegisterErrorMessage("customer_begin_balance", "거래처 기초 잔액", _code)) { return false; }
            if (!DataRegisterErrorMessage("customer_contact", "거래처 연락처", _code)) { return false; }

            if (!DataRegisterErrorMessage("product_maker", "부품메이커", _code)) { return false; }
            if (!DataRegisterErrorMessage("product_category", "부품 분류1", _code)) { return false; }
            if (!DataRegisterErrorMessage("product_category2", "부품 분류2", _code)) { return false; }
            if (!DataRegisterErrorMessage("product_category3", "부품 분류3", _code)) { return false; }
            if (!DataRegisterErrorMessage("product_m", "부품 마스터", _code)) { return false; }
            // product_d passes _bCreator as false, so only its data_updater column is searched.
            if (!DataRegisterErrorMessage("product_d", "부품 디테일", _code, false)) { return false; }
            if (!DataRegisterErrorMessage("stock_begin", "기초재고", _code)) { return false; }

            if (!DataRegisterErrorMessage("bankbook", "계좌", _code)) { return false; }
            if (!DataRegisterErrorMessage("bankbook_begin", "계좌 기초 잔액", _code)) { return false; }

            if (!DataRegisterErrorMessage("credit_card", "회사 법인카드(신용카드)", _code)) { return false; }

            if (!DataRegisterErrorMessage("sale_m", "정비 마스터", _code)) { return false; }
            if (!DataRegisterErrorMessage("sale_d", "정비 디테일", _code)) { return false; }

            if (!DataRegisterErrorMessage("buy_m", "매입 마스터", _code)) { return false; }
            if (!DataRegisterErrorMessage("buy_d", "매입 디테일", _code)) { return false; }

            if (!DataRegisterErrorMessage("receive", "입금", _code)) { return false; }
            if (!DataRegisterErrorMessage("payment", "출금", _code)) { return false; }

            if (!DataRegisterErrorMessage("stock_edit", "재고조정", _code)) { return false; }
            if (!DataRegisterErrorMessage("stock_check", "재고실사", _code)) { return false; }

            if (!DataRegisterErrorMessage("sale_tax_m", "정비 계산서 마스터", _code)) { return false; }
            if (!DataRegisterErrorMessage("sale_tax_d", "정비 계산서 디테일", _code)) { return false; }

            if (!DataRegisterErrorMessage("schedules", "스케줄 관리", _code)) { return false; }

            if (!DataRegisterErrorMessage("point_edit", "포인트조정", _code)) { return false; }
            if (!DataRegisterErrorMessage("cashbook_accounts", "경비관리 계정", _code)) { return false; }
            if (!DataRegisterErrorMessage("cashbook", "경비관리", _code)) { return false; }

            return true;
        }
        /// <summary>
        /// Counts the rows in _tableName whose data_creator or data_updater equals the code; for
        /// example, "12" gives " data_creator = 12 OR data_updater = 12". A non-numeric code passes
        /// without a query, and a count above 0 shows _title in a message box and returns false.
        /// </summary>
        private bool DataRegisterErrorMessage(string _tableName, string _title, string _code, bool _bCreator = true, bool _bUpdater = true) {
            string sWhere = string.Empty;
            long codeValue;
            if (!long.TryParse(_code, out codeValue)) {
                return true;
            }

            sWhere = "";
            sWhere = string.Format(" data_creator = {0} OR data_updater = {0}", codeValue);
            if (_bCreator == false) {
                // Each false flag replaces the combined condition with a single-column test on the
                // other audit column.
                sWhere = string.Format(" data_updater = {0}", codeValue);
            }
            if (_bUpdater == false) {
                sWhere = string.Format(" data_creator = {0}", codeValue);
            }

            // Uses the global GVar.Db rather than this instance's m_db.
            if (GVar.Db.GetRowCount(_tableName, sWhere) > 0) {
                MessageBox.Show(string.Format("해당 데이터가 「{0}」에서 등록 및 삭제 내역이 있어서 삭제할 수 없습니다.", _title));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 코드에 해당하는 자료가 삭제 가능한 유효한 자료인지 검사합니다.
        /// </summary>
        /// <param name="_code">삭제하려는 자료의 코드</param>
        /// <returns>true : 유효한 자료, false : 무효한 자료</returns>
        public override bool IsValidDelete(string _code) {
            if (!base.IsValidDelete(_code)) {
                return false;
            }

            // 조인되어 존재하는 테이블과 컬럼명
            string[,] foraignKeyCheckArray = new string[,]  {
                {"customers", "charge_code", "거래처 담당자"},
                {"sale_m", "charge_code", "정비전표"},
                {"sale_d", "charge_code", "정비전표"},
                {"buy_d", "charge_code", "매입전표"},
                {"receive", "charge_code", "입금전표"},
                {"payment", "charge_code", "출금전표"},
            };

            if (!IsOkForeignKeyChecks(_code, foraignKeyCheckArray, true)) {
                return false;
            }

            // 다른테이블에 등록되어 있는 정보인지 체크
            if (!DataRegisterCheck(_code)) {
                return false;
            }

            if (_code == null) {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            return true;
        }
        #endregion

        #region 조회 관련 메서드
        /// <summary>
        /// 코드에 해당하는 자료를 데이터베이스로 부터 검색해서 
        /// 반환하는 메서드
        /// 
        /// 자료가 없을 경우에는 null 반환
        /// </summary>
        /// <param name="_code">코드값</param>
        /// <returns>코드에 해당하는 자료 반환 없으면 null 반환</returns>
        public bool LoadDataTable(out DataTable dataTable, string _code = "-1") {
            // A non-numeric code gives false and a null table. Otherwise only the parsed integer
            // is written into the query. The default "-1" lies outside CODE_MIN..CODE_MAX.
            int codeValue;
            if (!int.TryParse(_code, out codeValue)) {
                dataTable = null;
                return false;
            }
            dataTable = GVar.Db.GetDataTable(GetSelectQuery(codeValue.ToString()));
            // A null result from GetDataTable is reported as failure, and dataTable stays null.
            if (dataTable == null) {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 쿼리문을 생성해서 반환합니다.
        /// </summary>
        /// <param name="_code"></param>
        /// <returns>SELECT 쿼리문</returns>
        private string GetSelectQuery(string _code) {
            string sSql = string.Empty;

            // Joins employees to itself twice (as b and c) to show the creator and updater names.
            // LEFT JOIN keeps the row when either code is empty or has no match.
            sSql +=  " SELECT "
                + " a.code, a.name, a.empl_no, a.ocode, a.scode, a.deptcode, a.ssn, a.joindate, a.rejoindate, a.leavedate, a.zipcode, a.addr_m, a.addr_d, a.telno, a.hpno, a.hidden, a.remarks, a.email, a.data_created, a.data_creator, a.data_updated, a.data_updater "
                + ", a.login_id, a.auth_group_code "
                + ", '' AS login_passwd "           // 암호를 없앰 (DB로부터 읽을 수 없게 처리)
                + ", a.login_passwd AS chkpasswd "      // 비밀번호 체크를 위한 칼럼 추가
                + ", b.name AS data_creator_name "
                + ", c.name AS data_updater_name "
                + " FROM employees AS a "
                + " LEFT JOIN employees AS b ON a.data_creator = b.code "
                + " LEFT JOIN employees AS c ON a.data_updater = c.code "
                + string.Format(" WHERE a.code = {0}", _code);

            return sSql;
        }
        /// <summary>
        /// 신규로 추가할 자료를 반환합니다.
        /// </summary>
        public override DataRow GetNewRow(DataTable _dtTable) {
            // ocode and scode are required by IsValidInput, so presetting them from the logged-in
            // user lets a new row pass those checks without picking them.
            DataRow row = base.GetNewRow(_dtTable);
            
            row["ocode"] = GVar.LoginUser.OfficeCode;
            row["scode"] = GVar.LoginUser.StoreHouseCode;
            return row;
        }
        #endregion
        
        #region Static 메서드
        /// <summary>
        /// 해당 코드의 이름을 반환합니다.
        /// </summary>
        public static string GetName(string _code, Database _db) {
            string sTemp = string.Empty;
            string sSql;
            object objTemp;
            ObjectCache cache = MemoryCache.Default;
            Dictionary<int, string> codeName;

            // All names are kept in one Dictionary under the MemoryCache key
            // "EmployeesTable.Names". When that entry is absent, every code is loaded at once and
            // cached for 10 minutes from the time of loading.
            codeName = cache["EmployeesTable.Names"] as Dictionary<int, string>;
            if (codeName == null) {
                sSql = string.Format("SELECT code, name FROM {0}", TABLE_NAME);
                DataTable dtTemp = GVar.Db.GetDataTable(sSql);
                
                codeName = new Dictionary<int, string>();
                foreach (DataRow dr in dtTemp.Rows) {
                    // The cast needs the code column to come back as a boxed int.
                    codeName.Add((int)dr[CODE_FIELD], dr["name"].ToString());
                }

                CacheItemPolicy ciPolicy = new CacheItemPolicy();
                ciPolicy.AbsoluteExpiration = DateTime.Now.AddMinutes(10);

                cache.Add("EmployeesTable.Names", codeName, ciPolicy);

                // On this path, a code absent from the table leaves sTemp null, which is
                // TryGetValue's default, and null is returned. _code must parse as an int, because
                // int.Parse throws otherwise.
                codeName.TryGetValue(int.Parse(_code), out sTemp);
            } else {
                if (codeName.TryGetValue(int.Parse(_code), out sTemp)) {
                    return sTemp;
                }

                // A code missing from the cached dictionary, such as one added after loading, is
                // fetched on its own. A found name is added to the same dictionary, and Set renews
                // its expiry to 10 minutes from now. When nothing is found, sTemp stays null from
                // the failed TryGetValue.
                sSql = string.Format("select name from {0} where code = {1}", TABLE_NAME, _code);
                
                objTemp = _db.ExecuteScalarObject(sSql);
                if (objTemp != null) {
                    sTemp = objTemp.ToString();

                    codeName.Add(int.Parse(_code), sTemp);
                    CacheItemPolicy ciPolicy = new CacheItemPolicy();
                    ciPolicy.AbsoluteExpiration = DateTime.Now.AddMinutes(10);

                    cache.Set("EmployeesTable.Names", codeName, ciPolicy);
                }
            }

            return sTemp;
        }

        //13.01.18 grid combobox items
        // 그리드에서 ComboBox로 사원이름 보여주기에 필요한 데이타테이블 구하기 
        private static DataTable m_dtGridComboBoxItems;
        private static bool m_bComboItemsChanged = false;
        /// <summary>
        /// Returns a cached table of each code with "name (code)" as its display text, for example
        /// "Name (7)". The table is rebuilt when absent or when InsertRow or UpdateRow has set
        /// m_bComboItemsChanged, and the old table is disposed first.
        /// </summary>
        public static DataTable GetGridComboBoxItems(Database _db) {
            if (m_dtGridComboBoxItems == null || m_bComboItemsChanged) {
                if (m_bComboItemsChanged) {
                    if (m_dtGridComboBoxItems != null) {
                        m_dtGridComboBoxItems.Dispose();
                    }
                    m_bComboItemsChanged = false;
                }

                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("SELECT code, CONCAT(name, ' (', code, ')') AS name FROM employees");
                sbSql.Append(" ORDER BY code");

                m_dtGridComboBoxItems = _db.GetDataTable(sbSql.ToString());
            }
            return m_dtGridComboBoxItems;
        }

        /// <summary>
        /// ComboBox를 채울 정보를 반환합니다. (한 줄짜리 ComboBox일 경우)
        /// </summary>
        public static FillComboBoxData GetFillComboBoxData(string _where = "") {
            // Returns query pieces rather than full SQL. The display text is "[code] name", and
            // _where is passed through unchanged as the filter.
            return new FillComboBoxData {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlSelect = "CONCAT('[', code, '] ', name) AS name",
                SqlOrderBy = CODE_FIELD,
                SqlWhere = _where 
            };
        }


        /// <summary>
        /// Fills the same static table and flag as GetGridComboBoxItems, but with plain names.
        /// Whichever of the two runs first after the flag is cleared decides the display text both
        /// return until InsertRow or UpdateRow sets the flag again.
        /// </summary>
        public static DataTable GetGridComboBoxItemsName(Database _db) {
            if (m_dtGridComboBoxItems == null || m_bComboItemsChanged) {
                if (m_bComboItemsChanged) {
                    if (m_dtGridComboBoxItems != null) {
                        m_dtGridComboBoxItems.Dispose();
                    }
                    m_bComboItemsChanged = false;
                }

                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("SELECT code, name FROM employees");
                sbSql.Append(" ORDER BY code");

                m_dtGridComboBoxItems = _db.GetDataTable(sbSql.ToString());
            }
            return m_dtGridComboBoxItems;
        }
        #endregion
        
        /// <summary>
        /// Adapter for the generic find box: it opens EmployeesFindWindow, copies the code and name
        /// from the chosen row, and resolves a typed code through the cached GetName.
        /// </summary>
        internal class DataFind : IFindBox {
            public Window GetFindWindow(object _parms) {
                return new EmployeesFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams() {
                return new EmployeesFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow) {
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db) {
                return EmployeesTable.GetName(_code, _db);
            }
        }
    }
}
