/*
 * Stores customer vehicles across three tables: the main customer_car row, an option list kept as
 * comma-separated codes in the row and written as one customer_car_options row per code, and one
 * customer_car_insurance row keyed by the car code. Inserts run car, then options, then insurance,
 * because the later steps read the key that the car insert writes back into the DataRow. Updates
 * rewrite the car row, delete and re-insert the options, then update the insurance row. A
 * MemoryCache entry maps car codes to their number column for name lookups and is patched in place
 * on update, while a static count is refreshed after inserts and deletes. Loading joins car and
 * insurance rows and then fills the options column row by row.
 */
using ZalneVia.DB;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.Common;

namespace Fenvonix.DbObject
{
    ////////////////////////////////////////////////////////////
    /////////////////고객차량/////////////////////////////////
    internal class CustomerCarTable : TableBase
    {
        private const string TABLE_NAME = "customer_car";
        private const string CODE_FIELD = "code";
        /// <summary>
        /// Range applied on insert only, and only when the caller supplies its own code; for
        /// example 0 or 10000 fail the IsValidCaseRange check in IsValidInput.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 9999;
        /// <summary>
        /// Static, so one count is shared by every instance; -1 means it has not been read yet, and
        /// GetCountAll loads it on first use.
        /// </summary>
        private static int m_countAll = -1;

        public CustomerCarTable(Database _db)
        : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        /// <summary>
        /// 신규 레코드(자료) 삽입
        /// </summary>
        /// <param name="_dtRow">신규 레코드(자료)</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            //유효성 검사
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
                return false;

            // The order is required: InsertCustomerCar stores the generated key in the row, and
            // the options and insurance inserts read that key for their car_code column.
            if (!InsertCustomerCar(_dtRow))
                return false;
            if (!InsertCustomerCarOptions(_dtRow))
                return false;
            if (!InsertCustomerCarInsurance(_dtRow))
                return false;

            // Forces a fresh row count so the shared count includes the new car.
            GetCountAll(m_db, true);

            return true;
        }

        private bool InsertCustomerCar(DataRow _dtRow)
        {
            string sql;
            // sb collects only the VALUES list; it is appended to sql after all values are added.
            var sb = new System.Text.StringBuilder();

            //쿼리를 생성
            sql = "INSERT INTO customer_car (ccode, dealdate, car_cate_code, car_origin, name, number, number2, cc, year, gear, color_code, color_name, remarks";
            sql += ", data_created, data_creator, data_updater";
            sql += ", hidden ";
            sql += ") VALUES (";
            // Each append call matches one column in the list above, in the same order, so adding
            // or removing a column means changing both places.
            m_db.InsertAppendN(sb, _dtRow["ccode"]);
            m_db.InsertAppendD(sb, _dtRow["dealdate"]);
            m_db.InsertAppendN(sb, _dtRow["car_cate_code"]);
            m_db.InsertAppendN(sb, _dtRow["car_origin"]);
            m_db.InsertAppendA(sb, _dtRow["name"]);
            m_db.InsertAppendA(sb, _dtRow["number"]);
            m_db.InsertAppendA(sb, _dtRow["number2"]);
            m_db.InsertAppendN(sb, _dtRow["cc"]);
            m_db.InsertAppendN(sb, _dtRow["year"]);
            m_db.InsertAppendN(sb, _dtRow["gear"]);
            m_db.InsertAppendN(sb, _dtRow["color_code"]);
            m_db.InsertAppendA(sb, _dtRow["color_name"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);
            // data_created gets the text NOW(), passed through the same helper used for the
            // numeric fields, while creator and updater come from the row.
            m_db.InsertAppendN(sb, "NOW()");
            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);
            m_db.InsertAppendN(sb, _dtRow["hidden"]);
            sb.Append(")");
            // A statement that affects zero rows counts as failure. On success the new id from
            // GetLastInsertID is written into the row's code field, which the next insert steps
            // read.
            sql += sb.ToString();

            //sql문을 실행해서 결과값을 가져온다
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            //생성된 신규 코드와 관련된 필드가 있다면 해당 필드에 신규코드를 할당
            _dtRow[CODE_FIELD] = m_db.GetLastInsertID();

            return true;
        }

        /// <summary>
        /// Example: options "3,7,,12" splits into four pieces; the empty one is skipped, so three
        /// rows are inserted. With "3,x", the row for 3 is inserted and then the method returns
        /// false at x.
        /// </summary>
        private bool InsertCustomerCarOptions(DataRow _dtRow)
        {
            // A row without an options column has nothing to store, which counts as success.
            if (!_dtRow.Table.Columns.Contains("options"))
                return true;

            if (String.IsNullOrEmpty(_dtRow["options"].ToString()))
                return true;

            if (_dtRow["options"] == DBNull.Value)
                return true;

            var option_codes = _dtRow["options"].ToString().Split(',');
            if (option_codes.Length == 0)
                return true;

            string sql;
            var sb = new System.Text.StringBuilder();

            for (int i = 0; i < option_codes.Length; i++)
            {
                // Empty pieces come from doubled, leading or trailing commas and are ignored.
                if (!String.IsNullOrEmpty(option_codes[i]))
                {
                    int opt_code;
                    // A piece that is not an integer stops the loop with false; rows inserted
                    // earlier in the loop stay in the table.
                    if (!int.TryParse(option_codes[i], out opt_code))
                        return false;

                    //쿼리를 생성
                    sql = string.Empty;
                    // Both builders are reset on every pass so each option code gets its own
                    // INSERT statement.
                    sb.Clear();
                    sql += "INSERT INTO customer_car_options (car_code, opt_code, data_created, data_creator";
                    sql += ") VALUES (";
                    // On insert this is the key just set by InsertCustomerCar; on update it is the
                    // existing key of the edited car.
                    m_db.InsertAppendN(sb, _dtRow[KeyField]);
                    m_db.InsertAppendN(sb, opt_code);
                    m_db.InsertAppendN(sb, "NOW()");
                    m_db.InsertAppendN(sb, _dtRow["data_creator"]);
                    sb.Append(")");
                    sql += sb.ToString();

                    //sql문을 실행해서 결과값을 가져온다
                    if (m_db.ExecuteNonQuery(sql) <= 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes exactly one insurance row tied to both the customer (ccode) and the car
        /// (car_code), using the same column-and-value ordering rule as the car insert.
        /// </summary>
        private bool InsertCustomerCarInsurance(DataRow _dtRow)
        {
            string sql;
            var sb = new System.Text.StringBuilder();

            //쿼리를 생성
            sql = "INSERT INTO customer_car_insurance (ccode, car_code, inc_code, check_lastday, insu_payment_amount, insu_payment_method, insu_amount";
            sql += ", liabinsuday, insulastday, age_agree, driver_agree, must, jacha, notinsu, dain, jason, daemul";
            sql += ", data_created, data_creator, data_updater";
            sql += ") VALUES (";
            m_db.InsertAppendN(sb, _dtRow["ccode"]);
            // Reads the generated car code, so this must run after InsertCustomerCar.
            m_db.InsertAppendN(sb, _dtRow[CODE_FIELD]);
            m_db.InsertAppendN(sb, _dtRow["inc_code"]);
            m_db.InsertAppendD(sb, _dtRow["check_lastday"]); 
            m_db.InsertAppendN(sb, _dtRow["insu_payment_amount"]);
            m_db.InsertAppendA(sb, _dtRow["insu_payment_method"]);
            m_db.InsertAppendN(sb, _dtRow["insu_amount"]);
            m_db.InsertAppendD(sb, _dtRow["liabinsuday"]);
            m_db.InsertAppendD(sb, _dtRow["insulastday"]);
            m_db.InsertAppendN(sb, _dtRow["age_agree"]);
            m_db.InsertAppendN(sb, _dtRow["driver_agree"]);
            m_db.InsertAppendN(sb, _dtRow["must"]);
            m_db.InsertAppendN(sb, _dtRow["jacha"]);
            m_db.InsertAppendN(sb, _dtRow["notinsu"]);
            m_db.InsertAppendN(sb, _dtRow["dain"]);
            m_db.InsertAppendN(sb, _dtRow["jason"]);
            m_db.InsertAppendN(sb, _dtRow["daemul"]);
            m_db.InsertAppendN(sb, "NOW()");
            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);
            sb.Append(")");
            sql += sb.ToString();

            //sql문을 실행해서 결과값을 가져온다
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// 기존 레코드(자료)에 대해 일부 또는 전체를 수정
        /// </summary>
        /// <param name="_dtRow">수정된 레코드(자료)</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            //유효성 검사
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
                return false;


            // Stops at the first failing step. UpdateCustomerCarOptions replaces the option rows
            // entirely, so the options column must hold the full set, not only changes.
            if (!UpdateCustomerCar(_dtRow))
                return false;
            if (!UpdateCustomerCarOptions(_dtRow))
                return false;
            if (!UpdateCustomerCarInsurancse(_dtRow))
                return false;

            //기존 캐시 획득, 캐시가 없으면 다시 만든다
            var cache = System.Runtime.Caching.MemoryCache.Default;
            // The cache is patched only when the entry exists and already holds this car's code;
            // otherwise it is left for GetName to fill later. Example: cached {5:"A-100"}, row 5
            // saved with number "B-200", so entry 5 becomes "B-200".
            var customerNames = cache["CustomerCarTable.Names"] as Dictionary<Int32, String>;
            string name;
            // The (Int32) cast requires the key column to hold a boxed Int32; any other type
            // throws InvalidCastException.
            if (customerNames != null && customerNames.TryGetValue((Int32)_dtRow[KeyField], out name))
            {
                var newname = _dtRow["number"].ToString();
                if (name != newname)
                {
                    customerNames[(Int32)_dtRow[KeyField]] = newname;

                    // Set renews the absolute expiration to ten minutes from now, the same
                    // lifetime GetName uses.
                    System.Runtime.Caching.CacheItemPolicy policy = new System.Runtime.Caching.CacheItemPolicy();
                    policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);
                    cache.Set("CustomerCarTable.Names", customerNames, policy);
                }
            }

            return true;
        }

        /// <summary>
        /// data_created and data_creator are not in the SET list, so the creation details of a car
        /// never change on edit.
        /// </summary>
        private bool UpdateCustomerCar(DataRow _dtRow)
        {
            string sql;
            var sb = new System.Text.StringBuilder();

            //쿼리를 생성
            sql = "UPDATE customer_car SET ";
            m_db.UpdateAppendN(sb, _dtRow, "ccode");
            m_db.UpdateAppendD(sb, _dtRow, "dealdate");
            m_db.UpdateAppendN(sb, _dtRow, "car_cate_code");
            m_db.UpdateAppendN(sb, _dtRow, "car_origin");
            m_db.UpdateAppendA(sb, _dtRow, "name");
            m_db.UpdateAppendA(sb, _dtRow, "number");
            m_db.UpdateAppendA(sb, _dtRow, "number2");
            m_db.UpdateAppendN(sb, _dtRow, "cc");
            m_db.UpdateAppendN(sb, _dtRow, "year");
            m_db.UpdateAppendN(sb, _dtRow, "gear");
            m_db.UpdateAppendN(sb, _dtRow, "color_code");
            m_db.UpdateAppendA(sb, _dtRow, "color_name");
            m_db.UpdateAppendA(sb, _dtRow, "remarks");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            m_db.UpdateAppendN(sb, _dtRow, "hidden");
            // The key value is formatted straight into the statement so that only the edited car
            // is changed.
            sb.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]); //기본키로 수정할 레코드(자료)만 지정
            sql += sb.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }

        private bool UpdateCustomerCarOptions(DataRow _dtRow)
        {
            // The delete count is not checked, so a car that had no option rows still goes on to
            // the re-insert. If the options column is now empty, the car ends up with no option
            // rows.
            m_db.ExecuteDeleteN("customer_car_options", "car_code", _dtRow[KeyField]);

            if (!InsertCustomerCarOptions(_dtRow))
                return false;

            return true;
        }

        /// <summary>
        /// Updates the insurance row of the car code, its ccode following the car's customer. If no
        /// such row exists, zero rows are affected and the whole update returns false after the car and options were
        /// already saved.
        /// </summary>
        private bool UpdateCustomerCarInsurancse(DataRow _dtRow)
        {
            string sql;
            var sb = new System.Text.StringBuilder();

            //쿼리를 생성
            sql = "UPDATE customer_car_insurance SET ";
            m_db.UpdateAppendN(sb, _dtRow, "inc_code");
            m_db.UpdateAppendD(sb, _dtRow, "check_lastday");
            m_db.UpdateAppendN(sb, _dtRow, "insu_payment_amount");
            m_db.UpdateAppendA(sb, _dtRow, "insu_payment_method");
            m_db.UpdateAppendN(sb, _dtRow, "insu_amount");
            m_db.UpdateAppendD(sb, _dtRow, "liabinsuday");
            m_db.UpdateAppendD(sb, _dtRow, "insulastday");
            m_db.UpdateAppendN(sb, _dtRow, "age_agree");
            m_db.UpdateAppendN(sb, _dtRow, "driver_agree");
            m_db.UpdateAppendN(sb, _dtRow, "must");
            m_db.UpdateAppendN(sb, _dtRow, "jacha");
            m_db.UpdateAppendN(sb, _dtRow, "notinsu");
            m_db.UpdateAppendN(sb, _dtRow, "dain");
            m_db.UpdateAppendN(sb, _dtRow, "jason");
            m_db.UpdateAppendN(sb, _dtRow, "daemul");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            m_db.UpdateAppendN(sb, _dtRow, "ccode");
            // Rows are matched by car_code alone.
            sb.AppendFormat(" WHERE {0}={1}", "car_code", _dtRow[CODE_FIELD]); //수정할 레코드(자료)만 지정
            sql += sb.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }
        /// <summary>
        /// 기존 레코드(자료) 삭제
        /// </summary>
        /// <param name="_code">해당 코드</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            //유효성 검사
            if (!_isCheckedValidity && !IsValidDelete(_code))
                return false;

            // Option and insurance rows are removed before the car row, and their counts are
            // ignored, so a car without them can still be deleted.
            m_db.ExecuteDeleteN("customer_car_options", "car_code", _code);
            m_db.ExecuteDeleteN("customer_car_insurance", "car_code", _code);

            //해당 코드로 기존 레코드(자료)를 삭제
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                // The message box is shown from this data class itself, and the caller only
                // receives false.
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            // Refreshes the shared count after a successful delete.
            GetCountAll(m_db, true);

            return true;
        }

        /// <summary>
        /// 입력 자료의 유효성 검사
        /// </summary>
        /// <param name="_saveMode">저장 모드</param>
        /// <param name="_dtRow">레코드</param>
        /// <returns>성공여부</returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // The base signature always enforces the customer-required check.
            return IsValidInput(_saveMode, _dtRow, false);
        }

        /// <summary>
        /// _isPassCheck true skips only the required-customer check; the car number stays required
        /// and must still be unique.
        /// </summary>
        public bool IsValidInput(SaveMode _saveMode, DataRow _dtRow, bool _isPassCheck)
        {
            //NULL허용 여부만 체크, 필수항목인데 입력되지 않았을 경우
            if (!base.IsValidInput(_saveMode, _dtRow))
                return false;

            //필수 항목
            if (!_isPassCheck && !IsValidCaseRequired("고객", "ccode", _dtRow))
                return false;
            if (!IsValidCaseRequired("차량번호", "number", _dtRow))
                return false;

            //문자열 길이 체크
            if (!IsValidCaseMaxLength("차량명", "name", _dtRow, 50))
                return false;
            if (!IsValidCaseMaxLength("차량번호", "number", _dtRow, 50))
                return false;
            if (!IsValidCaseMaxLength("차대번호", "number2", _dtRow, 50))
                return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
                return false;

            //숫자가 범위에서 초과하는지 체크
            if (!IsValidCaseRange("자료숨김", "hidden", _dtRow, 0, 1))
                return false;

            //고유값 체크
            if (!IsValidCaseUniq("차량번호", "number", _dtRow, true, true, _saveMode))
                return false;

            // Runs only on insert when the caller set a code. A DBNull code is left for the
            // database to generate; a given code must lie in 1..9999 and must not already be used,
            // so 12000 fails the range check.
            if (_saveMode == SaveMode.ADDNEW)
            {
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    //코드 - 범위 체크
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX))
                        return false;
                    //코드 - 고유값 체크
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode))
                        return false;
                }
            }

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            //유효성 검사
            if (!base.IsValidDelete(_code))
                return false;

            // This is a plain string comparison, so only the exact text "1" is refused.
            if (_code == "1")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }

            // 다른 테이블(또는 같은 테이블)에 해당 코드가 참조되는지 체크
            string[,] fKey = new string[,] {{ "car_estimate_m", "car_code", "견적서" },
                                            { "car_workord_m", "car_code", "작업지시서" }, 
                                            { "receive", "car_code", "입금" },
                                            { "sale_m", "car_code", "정비" },
                                            { "reserve_m", "car_code", "예약정비" },
            };
            // Each fKey row gives a table, its car_code column and a label. A false result from
            // IsOkForeignKeyChecks stops the delete.
            var successflag = IsOkForeignKeyChecks(_code, fKey, true);
            if (successflag == false)
                return false;


            return true;
        }

        /// <summary>
        /// 신규 레코드(자료)를 생성
        /// </summary>
        /// <param name="_dtTable">null일 경우 자료에 신규코드가 없다</param>
        /// <returns>신규 레코드(자료)</returns>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // Adds no car-specific defaults and only delegates to the base.
            return base.GetNewRow(_dtTable);
        }

        ///////////////////////////////////public methods//////////////////////////////////////
        public static string GetName(string _code, Database _db)
        {
            string sql;
            string name = string.Empty;

            //캐시에서 이름을 얻어보고 없으면 다시 쿼리해서 얻는다
            var cache = System.Runtime.Caching.MemoryCache.Default;
            var customerNames = cache["CustomerCarTable.Names"] as Dictionary<Int32, String>;
            // On a cache miss, every code and number is loaded in one query and cached for ten
            // minutes. This path reads through GVar.Db rather than the _db argument.
            if (customerNames == null)
            {
                sql = string.Format("SELECT code, number FROM {0}", TABLE_NAME);
                var dt = GVar.Db.GetDataTable(sql, true);
                customerNames = new Dictionary<Int32, String>();

                foreach (DataRow dr in dt.Rows)
                {
                    // The code column must come back as Int32 for this cast; a duplicate code
                    // would make Add throw.
                    customerNames.Add((Int32)dr[CODE_FIELD], dr["number"].ToString());
                }

                System.Runtime.Caching.CacheItemPolicy policy = new System.Runtime.Caching.CacheItemPolicy();
                policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);
                // MemoryCache.Add does not replace an entry that already exists, but the lookup
                // below still uses the dictionary built here.
                cache.Add("CustomerCarTable.Names", customerNames, policy);

                // Int32.Parse throws FormatException on non-numeric text. An unknown code leaves
                // name null, because TryGetValue resets the out value.
                customerNames.TryGetValue(Int32.Parse(_code), out name); 
            }
            else
            {
                //캐시에서 찾지 못하면 데이터베이스에서 이름을 획득
                if (customerNames.TryGetValue(Int32.Parse(_code), out name))
                    return name;

                // A code missing from the cached dictionary is looked up alone; if no row is
                // found, name stays null from the failed TryGetValue.
                sql = string.Format("select number from {0} where code = {1}", TABLE_NAME, Int32.Parse(_code));
                var result = _db.ExecuteScalarObject(sql);
                //값을 찾았으면 그것을 캐시에 추가하고 결과를 리턴
                if (result != null)
                {
                    name = result.ToString();
                    // The cached dictionary object itself is extended, and Set then renews its
                    // ten-minute lifetime.
                    customerNames.Add(Int32.Parse(_code), name);

                    System.Runtime.Caching.CacheItemPolicy policy = new System.Runtime.Caching.CacheItemPolicy();
                    policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);
                    cache.Set("CustomerCarTable.Names", customerNames, policy);
                }
            }
            return name;
        }

        /// <summary> 
        /// 콤보박스에 삽입할 자료 요청
        /// </summary>
        /// <param name="_isFillHiddenData">숨김 항목 포함 여부</param>
        /// <param name="_iType">0:코드만, 1:코드+명칭</param> 
        /// <returns></returns>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData(bool _isFillHiddenData = false, int _iType = 0)
        {
            string equalChar = string.Empty;
            var fillData = new Modules.FillComboBoxUtil.FillComboBoxData();

            fillData.TableName = TABLE_NAME;
            fillData.ValueField = CODE_FIELD;
            fillData.DisplayField = "number";

            // The list text is built as "[code] number", for example "[12] A-100".
            fillData.SqlSelect = "CONCAT(\'[\', code, \'] \', number) AS name";
            // Hidden cars are left out unless the caller asks for them.
            if (!_isFillHiddenData)
                fillData.SqlWhere = "hidden = 0";
            fillData.SqlOrderBy = CODE_FIELD;

            return fillData;
        }

        /// <summary>
        /// 콤보박스 항목 개수 얻기
        /// </summary>
        /// <param name="_isRefresh">DB에서 재검색 요청</param>
        /// <returns></returns>
        public static int GetCountAll(Database _db, bool _isRefresh = false)
        {
            // Reads from the database on first use or when forced; insert and delete pass true so
            // the shared value stays current.
            if (_isRefresh || m_countAll == -1)
            {
                m_countAll = _db.GetRowCount(TABLE_NAME);
                return m_countAll;
            }

            return m_countAll;
        }

        /// <summary>
        /// _type 0 loads one car by its code and 1 loads all cars of a customer code. A null table
        /// from the query returns false before any options are filled.
        /// </summary>
        public bool LoadDataTable(out DataTable _dataTable, int _type = 0, int _code = -1)
        {
            _dataTable = m_db.GetDataTable(GetSelectQuery(_type, _code), true);
            if (_dataTable == null)
                return false;

            SetCarOptions(_dataTable);

            return true;
        }

        public string GetSelectQuery(int _type, int _code)
        {
            string sql = "SELECT a.*, b.inc_code, b.check_lastday, b.insu_payment_amount, b.insu_payment_method, b.insu_amount, b.liabinsuday, b.insulastday";
            sql += ", b.age_agree, b.driver_agree, b.must, b.jacha, b.notinsu, b.dain, b.jason, b.daemul";
            // Empty placeholder column that SetCarOptions fills after loading.
            sql += ", '' AS options";
            sql += ", e1.name AS data_updater_name, e2.name AS data_creator_name ";
            sql += " FROM customer_car a";
            // LEFT JOIN keeps cars without insurance, with their insurance columns null; a match
            // needs both the customer code and the car code to agree.
            sql += " LEFT JOIN customer_car_insurance b ON (a.ccode = b.ccode AND a.code = b.car_code)";
            // INNER JOINs leave out any car whose creator or updater code has no employees row.
            sql += " INNER JOIN employees e1 ON a.data_updater = e1.code ";
            sql += " INNER JOIN employees e2 ON a.data_creator = e2.code ";
            sql += " WHERE ";
            // 0 filters by car code and 1 by customer code.
            switch (_type)
            {
                case 0:
                    sql += "a.code = ";
                    break;
                case 1:
                    sql += "a.ccode = ";
                    break;
                default:
                    break;
            }
            sql += _code.ToString();
            return sql;
        }

        public void SetCarOptions(DataTable _dataTable)
        {
            string sql = string.Empty;
            // Runs one query per loaded row. For option rows 3 and 7 the column becomes "3,7", the
            // format InsertCustomerCarOptions splits; a car with no options keeps the empty
            // placeholder.
            foreach (DataRow dr in _dataTable.Rows)
            {
                sql = "SELECT o.opt_code";
                sql += " FROM customer_car_options o";
                sql += string.Format(" WHERE o.car_code = {0}", dr[CODE_FIELD]);

                DataTable table = m_db.GetDataTable(sql, true);
                if (table != null)
                {
                    var option_codes = new List<int>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        option_codes.Add(GMod.ConvertToInt(table.Rows[i]["opt_code"]));
                    }
                    if (option_codes.Count > 0)
                        dr["options"] = string.Join(",", option_codes);
                }
            }
        }

        /// <summary> 
        /// 코드를 ccode 가져오기
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_db"></param>
        /// <returns></returns>
        public static string GetCcode(string _code, Database _db)
        {
            string sql = string.Empty;
            int iCode;
            // Text that is not an integer returns an empty string without a query.
            if (!int.TryParse(_code, out iCode))
                return string.Empty;
            sql = "SELECT ccode ";
            sql += string.Format(" FROM {0}", TABLE_NAME);
            sql += string.Format(" WHERE {0} = {1} ", CODE_FIELD, iCode);
            return _db.ExecuteScalar(sql);
        }

        /// <summary>
        /// Connects the generic find box to this table: it opens CustomerCarFindWindow, takes the
        /// code and number from the chosen row, and resolves names through the cached GetName.
        /// </summary>
        internal class DataFind : Fenvonix.BaseClasses.IFindBox
        {
            public Window GetFindWindow(object _parms)
            {
                return new CustomerCarFindWindow(_parms);
            }

            public Fenvonix.BaseClasses.FindWindowParamsBase GetFindParams()
            {
                return new CustomerCarFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["number"].ToString();
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return CustomerCarTable.GetName(_code, _db);
            }
        }
    }
}
