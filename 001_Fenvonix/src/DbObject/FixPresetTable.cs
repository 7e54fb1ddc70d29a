using Fenvonix.BaseClasses;
using ZalneVia.DB;
using System;
using System.Data;
using System.Text;
using System.Windows;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Each job preset is one fix_preset_m row plus one fix_preset_d row per branch in offices,
    /// holding that branch's tax type, labour time and price.
    /// </summary>
    internal class FixPresetTable : TableBase
    {
        // 코드 입력 허용 범위
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 1000000;

        // 마스터 정비항목테이블 속성
        private const string MAST_TABLE_NAME = "fix_preset_m";      // 테이블명
        private const string MAST_TABLE_PK = "code";                // PK(Primary Key)

        // 디테일 정비항목 테이블 속성
        private const string DET_TABLE_NAME = "fix_preset_d";       // 테이블명
        private const string DET_TABLE_PK = "fcode";              // FK(PK) => inner join 

        // 정비분류테이블 속성
        private const string CAT_TABLE_NAME = "fix_category";       // 테이블명
        private const string CAT_TABLE_PK = "code";                 // PK(Primary Key)

        // 항목명 비교주기 중지 유뮤
        public bool IsStopValidCaseUniqName = false;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_db">_db</param>
        public FixPresetTable(Database _db)
            : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
        { }

        /// <summary>
        /// 데이터 입력
        /// </summary>
        /// <param name="_dtRow">Data입력 DataRow</param>
        /// <returns>성공여부</returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                // When the caller passes true, validation is skipped here, so the caller must
                // already have run IsValidInput in ADDNEW mode.
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow)) { return false; }
            }

            // The master row must go in first, because it writes the generated code back into the
            // row and the detail rows read that code. If a detail insert fails, the master row
            // stays in the database.
            if (!InsertFixPresetMastTable(_dtRow)) { return false; }    // MASTER 테이블에 INSERT
            if (!InsertFixPresetDetTable(_dtRow)) { return false; ; }   // DETAIL 테이블에 INSERT

            return true;
        }

        /// <summary>
        /// 정비항목관리 테이블에 데이터 삽입
        /// </summary>
        /// <param name="_dtRow">파라미터 DATAROW</param>
        /// <returns>성공여부</returns>
        private bool InsertFixPresetMastTable(DataRow _dtRow)
        {
            // 쿼리 문자열(변수) 선언 및 초기화
            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            // INSERT info 문자열 생성
            query = "INSERT INTO fix_preset_m ( ";
            query += "fix_cate_code, name, car_origin, ";
            query += "comment, remarks, hidden, ";
            query += "data_created, data_creator, data_updater";
            query += ") VALUES (";

            // INSERT info 삽입문 생성 (StringBuilder 이용)
            m_db.InsertAppendN(sb, _dtRow["fix_cate_code"]);
            // Text columns use the A appends and numeric columns use the N appends; swapping them
            // changes the quoting of the value.
            m_db.InsertAppendA(sb, _dtRow["name"]);
            m_db.InsertAppendN(sb, _dtRow["car_origin"]);
            m_db.InsertAppendA(sb, _dtRow["comment"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);
            m_db.InsertAppendN(sb, _dtRow["hidden"]);
            m_db.InsertAppendN(sb, "NOW()");
            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);
            sb.Append(")");
            query += sb.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0) { return false; }

            // The key comes from the database's last insert id and is not taken from the input, so
            // a code typed in ADDNEW mode is only range- and duplicate-checked and is not stored.
            int CODE = m_db.GetLastInsertID();  // 마지막 INSERT 된 KEY 값 조회
            _dtRow[KeyField] = CODE;            // 현재 행의 KEY 속성에 입력

            return true;
        }

        /// <summary>
        /// 정비항목코드 테이블에 데이터 삽입(추가)
        /// </summary>
        /// <param name="_dtRow">행</param>
        /// <returns></returns>
        private bool InsertFixPresetDetTable(DataRow _dtRow)
        {
            DataTable dtResult;
            string query = string.Empty;
            bool result = false;

            #region < offices 테이블에서 코드 리스트 확인 >

            // Every branch gets a copy of the same tax, time and price. With no branches the
            // insert fails after the master row is already written.
            query = "select code from offices group by code";
            dtResult = m_db.GetDataTable(query, true, false);
            if (dtResult.Rows.Count == 0) { return false; }
            #endregion

            #region < DETAIL 테이블에 INSERT info 삽입 >

            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                DataRow dr = dtResult.Rows[i];

                // 쿼리 문자열(변수) 선언 및 초기화
                string query2 = string.Empty;
                StringBuilder sb = new StringBuilder();

                // INSERT info 문자열 생성
                query2 = "INSERT INTO fix_preset_d (";
                query2 += "fcode, ocode, tax_type, fix_time, price, ";
                query2 += "data_created, data_creator, data_updater";
                query2 += ") VALUES (";

                // INSERT info 삽입문 생성 (StringBuilder 이용)
                m_db.InsertAppendN(sb, _dtRow["code"]);     // => fix_preset_m code값으로 입력 됨
                m_db.InsertAppendN(sb, dr["code"]);         // => offices매장코드 code값으로 입력 됨
                m_db.InsertAppendN(sb, _dtRow["tax_type"]);
                m_db.InsertAppendN(sb, _dtRow["fix_time"]);
                m_db.InsertAppendN(sb, _dtRow["price"]);
                m_db.InsertAppendN(sb, "NOW()");
                m_db.InsertAppendN(sb, _dtRow["data_creator"]);
                m_db.InsertAppendN(sb, _dtRow["data_updater"]);
                sb.Append(")");
                query2 += sb.ToString();

                // The first failed branch stops the loop, and rows already inserted for earlier
                // branches stay.
                if (m_db.ExecuteNonQuery(query2) <= 0)
                {
                    result = false;
                    break;
                }
                else
                {
                    result = true;
                }
            }

            #endregion

            // 결과 반환
            return result;
        }

        /// <summary>
        /// 업데이트
        /// </summary>
        /// <param name="_dtRow">Data입력 DataRow</param>
        /// <returns>성공여부</returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                // The steps run in order and stop at the first failure, with no rollback of
                // earlier steps.
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }
            }

            // 1. 마스터 테이블 업데이트
            if (!UpdateFixPresetMastTable(_dtRow)) { return false; }    // => false 리턴

            // 2. 디테일 테이블 업데이트
            if (!UpdateFixPresetDetTable(_dtRow)) { return false; }     // => false 리턴

            // 3. 정비 공유 테이블 업데이트
            if (!UpdateRelationTable(_dtRow)) { return false; }         // => false 리턴

            return true;
        }

        /// <summary>
        /// 일괄수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool UpdateRow_Mutil(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }
            }

            // 1. 마스터 테이블 업데이트
            if (!UpdateFixPresetMastTable(_dtRow)) { return false; }    // => false 리턴

            // 2. 디테일 테이블 업데이트
            if (!UpdateFixPresetDetTable(_dtRow)) { return false; }     // => false 리턴

            // 3. 공유 테이블 업데이트
            if (!UpdateRelationTable(_dtRow)) { return false; }         // => false 리턴

            return true;
        }

        /// <summary>
        /// 마스터 정비항목테이블 UPDATE
        /// </summary>
        /// <param name="_dtRow">파라미터 DATAROW</param>
        /// <returns>성공여부</returns>
        private bool UpdateFixPresetMastTable(DataRow _dtRow)
        {
            // 쿼리 문자열(변수) 선언 및 초기화
            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            // UPDATE info 문자열 생성
            query = "UPDATE fix_preset_m SET ";

            // UPDATE info 갱신문 생성 (StringBuilder 이용)
            m_db.UpdateAppendN(sb, _dtRow, "fix_cate_code");
            m_db.UpdateAppendA(sb, _dtRow, "name");
            m_db.UpdateAppendN(sb, _dtRow, "car_origin");
            m_db.UpdateAppendA(sb, _dtRow, "comment");
            m_db.UpdateAppendN(sb, _dtRow, "hidden");
            m_db.UpdateAppendA(sb, _dtRow, "remarks");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            // The key value is put into the WHERE clause exactly as it is in the row.
            sb.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);
            query += sb.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0) { return false; }

            return true;
        }

        /// <summary>
        /// 정비항목코드 테이블 UPDATE
        /// </summary>
        /// <param name="_dtRow">파라미터 DATAROW</param>
        /// <returns>성공여부</returns>
        private bool UpdateFixPresetDetTable(DataRow _dtRow)
        {
            // 쿼리 문자열(변수) 선언 및 초기화
            string query1 = string.Empty;
            StringBuilder sb = new StringBuilder();

            // UPDATE info 문자열 생성
            query1 = "UPDATE fix_preset_d SET ";

            // UPDATE info 갱신문 생성 (StringBuilder 이용)
            m_db.UpdateAppendN(sb, _dtRow, "tax_type");
            m_db.UpdateAppendN(sb, _dtRow, "fix_time");
            m_db.UpdateAppendN(sb, _dtRow, "price");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            m_db.UpdateAppendN(sb, "data_updated", "NOW()");

            // DETAIL table에서는 INNER 조인을 시키지 않았기에, fcode를 대신 추가한 것임 (FK == PK)
            sb.AppendFormat(" WHERE {0}={1} and {2}={3}", DET_TABLE_PK, _dtRow["code"], "ocode", _dtRow["ocode"]);
            query1 += sb.ToString();
            if (m_db.ExecuteNonQuery(query1) <= 0) { return false; }

            return true;
        }

        /// <summary>
        /// 정비항목명 변경 시 관련 테이블 UPDATE
        /// </summary>
        /// <param name="_dtRow">파라미터 DATAROW</param>
        /// <returns>성공여부</returns>
        private bool UpdateRelationTable(DataRow _dtRow)
        {
            string query = string.Empty;
            string query2 = string.Empty;
            bool result = false;

            try
            {
                // A row with no original version throws here, and a null original name also ends
                // here; both count as "nothing to rename", so the method returns success.
                if (_dtRow["name", DataRowVersion.Original] == DBNull.Value)
                {
                    return true;
                }
            }
            catch
            {
                return true;
            }

            // 정비항목명 변경 시
            if (_dtRow["name"] != _dtRow["name", DataRowVersion.Original])
            {
                // The loop runs twice: the first pass updates sale_d.fname and the second pass
                // updates reserve_d.fix_name.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        query2 = "sale_d";
                    }
                    else
                    {
                        query2 = "reserve_d";
                    }

                    // 정비항목명 변경
                    if (_dtRow["name"] != _dtRow["name", DataRowVersion.Original])
                    {
                        // Doubling single quotes keeps a name like O'Brien from ending the SQL
                        // string literal early.
                        string name = _dtRow["name"].ToString().Replace("'", "''");
                        query = "UPDATE " + query2 + " SET ";
                        query += (i == 0 ? " fname" : " fix_name") + " = '" + name + "'";
                        // Setting data_updated to itself keeps service records from getting a new
                        // timestamp from the rename.
                        query += " , data_updated = data_updated ";
                        query += " WHERE " + "fcode" + " = " + _dtRow["code"];

                        // Zero rows changed still counts as success here, because a job preset may
                        // not appear in any service record.
                        if (m_db.ExecuteNonQuery(query) < 0)
                        {
                            result = false;
                            break;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 정비항목코드 테이블 일괄수정(매장전체)
        /// </summary>
        /// <param name="_dtRow">파라미터 DATAROW</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public bool UpdateProductDetTable_TotalOffice(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }
            }

            string query = string.Empty;
            bool result = false;

            #region < offices 테이블에서 코드 리스트 확인 >

            query = "select code from offices group by code";
            // The branch list is used only as a guard: with no branches, nothing is updated.
            if (m_db.GetDataTable(query, true, false).Rows.Count == 0) { return false; }

            #endregion

            #region < DETAIL 테이블에 UPDATE info 삽입 >

            // 쿼리 문자열(변수) 선언 및 초기화
            string query2 = string.Empty;
            StringBuilder sb = new StringBuilder();

            // UPDATE info 문자열 생성
            query2 = "UPDATE fix_preset_d SET ";

            // UPDATE info 갱신문 생성 (StringBuilder 이용)
            m_db.UpdateAppendN(sb, _dtRow, "tax_type");
            m_db.UpdateAppendN(sb, _dtRow, "fix_time");
            m_db.UpdateAppendN(sb, _dtRow, "price");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            // 조건식
            sb.AppendFormat(" WHERE {0} = {1} ", DET_TABLE_PK, _dtRow["code"]);
            query2 += sb.ToString();

            if (m_db.ExecuteNonQuery(query2) <= 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            #endregion

            // 결과 반환
            if (result) { return true; }
            else { return false; }
        }

        /// <summary>
        /// 데이터 삭제
        /// </summary>
        /// <param name="_code">자료의 PraimaryKey</param>
        /// <returns>성공여부</returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                if (!IsValidDelete(_code)) { return false; }
            }

            #region < 추가 옵션 리스트 삭제 >
            // Set links and detail rows are removed before the master row, and their results are
            // ignored. Only the master delete decides success, and if it fails the earlier deletes
            // are not undone.
            m_db.ExecuteDeleteN("fix_preset_set", DET_TABLE_PK, _code);
            #endregion

            #region < 디테일 정비항목 테이블 지움 >
            m_db.ExecuteDeleteN(DET_TABLE_NAME, DET_TABLE_PK, _code);
            #endregion

            #region < 마스터 정비항목 테이블 삭제 >
            // 쿼리문 실행
            if (m_db.ExecuteDeleteN(MAST_TABLE_NAME, MAST_TABLE_PK, _code) <= 0)
            {
                //데이터 삭제에 실패하였습니다.
                MessageBox.Show("자료를 삭제 할 수 없습니다." +
                                    "\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;

            #endregion
        }

        /// <summary>
        /// 삭제 가능 여부
        /// </summary>
        /// <returns>삭제 가능 여부</returns>
        public override bool IsValidDelete(string _code)
        {
            // 표준유효성 검증
            if (!base.IsValidDelete(_code))
            {
                return false;
            }

            // Code 1 is the system default entry; it can be edited but never deleted.
            if (_code == "1")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }

            //PK리스트 [TableName, PkName, 화면이름]
            string[,] pkList = {
                                   {"sale_d", DET_TABLE_PK, "정비관리"},
                                   {"reserve_d", DET_TABLE_PK, "정비예약등록"}
                               };

            // Deletion is refused if sale_d or reserve_d still refers to this code through fcode.
            if (!IsOkForeignKeyChecks(_code, pkList, true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 정비항목 행의 데이터가 유효한지의 여부(key 유무, 범위 유무, 중복 유무 조사)
        /// </summary>
        /// <param name="_saveMode"></param>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            if (!IsValidFieldMaxLength(_dtRow)) { return false; }                   // 각 속성 길이 유효성 체크

            if (!IsValidCaseRequired("정비항목명", "name", _dtRow)) { return false; }   // 필수 입력 체크 : 정비항목명

            if (!IsValidCaseRequired("정비분류코드", "fix_cate_code", _dtRow)) { return false; }   // 필수 입력 체크 : 정비분류명

            // Duplicate checks run in order: the code first, then the name unless
            // IsStopValidCaseUniqName is set. COPY mode passes false for the fifth argument,
            // unlike the other modes.
            if (!IsValidCaseUniq("정비항목코드", "code", _dtRow, false, true, _saveMode, "", false, false)) { return false; }   // 중복 체크 : 정비항목코드

            if (!IsStopValidCaseUniqName)
            {
                if (_saveMode == SaveMode.COPY)
                {
                    if (!IsValidCaseUniq("정비항목명", "name", _dtRow, true, false, _saveMode, "", false, false)) { return false; }   // 중복 체크 : 정비항목명
                }
                else
                {
                    if (!IsValidCaseUniq("정비항목명", "name", _dtRow, true, true, _saveMode, "", false, false)) { return false; }   // 중복 체크 : 정비항목명
                }
            }

            // A code typed in by the user must be between 1 and 1000000 and must not already be in
            // use.
            if (_saveMode == SaveMode.ADDNEW && _dtRow[KeyField] != DBNull.Value)
            {
                // 불특정 적용코드가 입력했다면.
                if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) { return false; }  // 범위 체크 : 정비항목코드
                if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false)) { return false; }  // 중복 체크 : 정비항목코드
            }

            return true;
        }

        /// <summary>
        /// 각 속성 길이 유효성 체크
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        private bool IsValidFieldMaxLength(DataRow _dtRow)
        {
            if (!IsValidCaseMaxLength("정비항목명", "name", _dtRow, 100)) { return false; }
            if (!IsValidCaseMaxLength("설명", "comment", _dtRow, 200)) { return false; }
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) { return false; }
            return true;
        }

        /// <summary>
        /// 데이터 행의 기본 값 설정
        /// </summary>
        /// <param name="_dtTable">행을 설정할 테이블</param>
        /// <returns>변경된 행</returns>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        /// <summary>
        /// 코드 입력 시 이름 반환(브라우징 시 사용)
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_db"></param>
        /// <returns></returns>
        public static string GetName(string _code, Database _db)
        {
            // Parsing to long before building the query keeps anything but a number out of the
            // SQL. Input that is not a number returns an empty string.
            if (!long.TryParse(_code, out long code)) { return string.Empty; }

            // 조회 질의문 작성
            string query = string.Format("select name from {0} where code = {1}",
                                            MAST_TABLE_NAME, code);

            // 조회 결과 반환
            return _db.ExecuteScalar(query, false);
        }

        /// <summary>
        /// 테이블 로드
        /// </summary>
        public bool LoadDataTable(out DataTable dataTable, string _code = "-1")
        {
            // The default of "-1" parses correctly, so the query runs and finds no preset, giving
            // an empty table rather than failure.
            if (!long.TryParse(_code, out long code)) { dataTable = null; return false; }

            dataTable = GVar.Db.GetDataTable(GetSelectQuery(code.ToString()), true, false);
            if (dataTable == null) { return false; }

            return true;
        }

        /// <summary>
        /// SELECT문 반환
        /// </summary>
        /// <returns></returns>
        private string GetSelectQuery(string _code)
        {
            string query = string.Empty;

            // SELECT info 문자열 생성
            query = "SELECT a.*, ";
            query += " b.tax_type, b.fix_time, b.price ";
            query += "FROM fix_preset_m as a ";

            // 디테일 테이블 조인 (fix_preset_m + fix_preset_d)
            query += "INNER JOIN fix_preset_d AS b ON (a.code = b.fcode AND b.ocode = 1) ";

            query += string.Format(" WHERE a.code = {0}", _code);

            return query;
        }

        /// <summary>
        /// Despite the class, this queries product_m and product_set. It returns the parents of the
        /// given product, and null for empty or non-numeric input.
        /// </summary>
        public DataTable GetSearchParentResult(string _pcode)
        {
            if (string.IsNullOrEmpty(_pcode)) { return null; }
            if (!long.TryParse(_pcode, out long pcode)) { return null; }

            string query = string.Empty;
            query = " SELECT m.* ";
            query += " FROM (( product_m as m ";
            query += " INNER JOIN product_set AS s ON m.code = s.parent_pcode )";
            query += " INNER JOIN product_m AS m2 ON s.child_pcode = m2.code )";
            query += string.Format(" WHERE m2.code = {0} ", pcode);

            return GVar.Db.GetDataTable(query, true, false);
        }

        /// <summary>
        /// This returns the presets whose set rows have the given code as fcode, and null for empty
        /// or non-numeric input.
        /// </summary>
        public DataTable GetSearchChildResult(string _pcode)
        {
            if (string.IsNullOrEmpty(_pcode)) { return null; }
            if (!long.TryParse(_pcode, out long pcode)) { return null; }

            string query = string.Empty;
            query = " SELECT m.* ";
            query += " FROM (( fix_preset_m as m ";
            query += " INNER JOIN fix_preset_set AS s ON m.code = s.pcode )";
            query += " INNER JOIN fix_preset_m AS m2 ON s.fcode = m2.code )";
            query += string.Format(" WHERE m2.code = {0} ", pcode);

            return GVar.Db.GetDataTable(query, true, false);
        }

        /// <summary>
        /// This changes only the category (a move), not the name, the detail rows or service
        /// records.
        /// </summary>
        public bool UpdateRow_Move(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 유효성 검사 단계인지
            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }
            }

            string query = string.Empty;
            StringBuilder sb = new StringBuilder();
            query = "UPDATE fix_preset_m SET ";
            m_db.UpdateAppendN(sb, _dtRow, "fix_cate_code");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            sb.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);
            query += sb.ToString();
            if (m_db.ExecuteNonQuery(query) <= 0) { return false; }

            return true;
        }

        #region < FIND BOX >

        /// <summary>
        /// FIND BOX
        /// </summary>
        internal class DataFind : IFindBox
        {
            public Window GetFindWindow(object _parms)
            {
                return new FixPresetFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new FixPresetFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[MAST_TABLE_PK].ToString();   // 코드
                // The found row must have an fname column; the master table's own column is name.
                _name = _dtRow["fname"].ToString();         // 이름
            }

            /// <summary>
            /// 코드를 통해 DB에서 검색한 값을 반환
            /// </summary>
            public string GetNameByCode(string _code, Database _db)
            {
                return FixPresetTable.GetName(_code, _db);
            }
        }
        #endregion 
    }
}
