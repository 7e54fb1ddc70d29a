/*
 * Reads and writes receipt rows in the receive table and payment rows in the payment table, and
 * carries each change on to the customer's balance and point total. The public write methods first
 * set m_bizMode (SALE means receive, BUY means payment). Unless the caller says the row is already
 * validated, they run IsValidInput. They then write the row through InsertTable, UpdateTable or
 * UpdateTable_OffSet, and finally adjust the customers table. For edits, UpdateRow_Biz stores the
 * row's old points and customer in instance fields before writing, and UpdateTable_Customers_Point
 * reads them afterwards. The remaining methods handle log copies, slip numbers, POS closing fields
 * and card settlement entries in cashbook, all through SQL text built here.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Text;
using System.Windows.Automation;

using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Passes the receive table and its nidx key to TableBase. Payment rows are reached only by
    /// naming the payment table inside the SQL built below.
    /// </summary>
    class RecvPayTable : TableBase
    {
        /// <summary>
        /// Bounds for a caller-supplied key on a new row. IsValidInput checks them only when the
        /// key column is already filled in.
        /// </summary>
        private const int CODE_MIN = 1;
        private const int CODE_MAX = 1000000;

        private const string RECEIVE_TABLE_NAME = "receive";
        private const string RECEIVE_TABLE_PK = "nidx";

        private const string PAYMENT_TABLE_NAME = "payment";
        /// <summary>
        /// Both tables are keyed on nidx. UpdateTable and UpdateTable_OffSet put RECEIVE_TABLE_PK
        /// into payment statements as well, so the two constants must keep the same value.
        /// </summary>
        private const string PAYMENT_TABLE_PK = "nidx";

        /// <summary>
        /// Used as the key column of customers in the balance and point updates, and as the value
        /// column of the code_dictionary lookup.
        /// </summary>
        private const string CODE_TABLE_PK = "code";
        private const string CUSTOMERS_TABLE_NAME = "customers";

        /// <summary>
        /// Old net points (usepoint minus savepoint) of the row being edited, set by GetOldPoint.
        /// It stays 0 when the stored row no longer has the same ccode as the edited row.
        /// </summary>
        private double m_dOldPoint_Save;
        /// <summary>
        /// Customer code the edited row had before saving. UpdateTable_Customers_Point compares it
        /// with the new ccode to decide whether the previous customer's points must be reversed.
        /// </summary>
        private int m_iOldCcode;
        /// <summary>
        /// Office code of the stored row, captured together with the other old values in
        /// GetOldCustAndPoint.
        /// </summary>
        private int m_iOldOcode;
        /// <summary>
        /// Old net points of the edited row, read by nidx alone. It therefore holds the old value
        /// even when the customer changes, and it is the amount added back to the previous customer
        /// in that case.
        /// </summary>
        private double m_dOldPoint_BeforeCust;
        /// <summary>
        /// Selects receive (SALE) or payment (BUY) handling. Every public write method sets it
        /// first, because IsValidInput and UpdateTable_OffSet read this field instead of taking the
        /// mode as a parameter.
        /// </summary>
        public BizMode m_bizMode;

        /// <summary>
        /// RecvPayTable 기본생성자
        /// </summary>
        /// <param name="_db"></param>
        public RecvPayTable(Database _db)
            : base(_db, RECEIVE_TABLE_NAME, RECEIVE_TABLE_PK, true)
        {
            // Zero means no edit snapshot has been taken. The insert paths call the point update
            // with SaveMode.ADDNEW, which never reads these fields.
            m_dOldPoint_Save = 0;
            m_iOldCcode = 0;
            m_dOldPoint_BeforeCust = 0;
            m_iOldOcode = 0;
        }

        /// <summary>
        /// SQL 문자열 값 이스케이프
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private static string EscapeSql(string _value)
        {
            // A null value becomes an empty string, so callers get back '' rather than an error or
            // the word null.
            if (_value == null)
            {
                return string.Empty;
            }

            // Doubles each backslash and then each single quote, so the text can sit between
            // single quotes in the SQL built here. For example, a\b'c becomes a\\b''c.
            return _value.Replace("\\", "\\\\").Replace("'", "''");
        }

        // 테이블 입력/수정/삭제 ------------------------------------------------
        #region 테이블 입력/수정/삭제
        /// <summary>
        /// 테이블의 새로운 행 추가
        /// </summary>
        /// <param name="_dtRow">입력정보가 설정된 행</param>
        /// <param name="_isCheckedValidity">입력값 유효성 체크했으면 true, 기본값은 false</param>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {


            return true;
        }

        /// <summary>
        /// 테이블의 기존 행 수정
        /// </summary>
        /// <param name="_dtRow">수정정보가 설정된 행</param>
        /// <param name="_isCheckedValidity">입력값 유효성 체크했으면 true, 기본값은 false</param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {

            return true;
        }

        /// <summary>
        /// 테이블의 행 삭제
        /// </summary>
        /// <param name="_code">삭제할 자료 해당 코드</param>
        /// <param name="_isCheckedValidity">입력값 유효성 체크했으면 true, 기본값은 false</param>
        /// <returns></returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {


            return true;
        }

        /// <summary>
        /// 미수입금 행 추가
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool InsertRow_OffSet(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Forced to SALE so that validation labels ccode as a customer, even though the same
            // row is then written to both tables.
            m_bizMode = BizMode.SALE;

            // Passing true skips IsValidInput entirely, so the caller then takes over the
            // required-field, range and length checks.
            if (_isCheckedValidity == false)
            {
                // 입력값 유효성 체크
                if (IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
                {
                    return false;
                }
            }

            // The row goes into receive first, and InsertTable stores the new receive nidx in the
            // row's key column.
            if (InsertTable(_dtRow, BizMode.SALE) == false)
            {
                return false;
            }

            // The second insert writes the same row into payment and overwrites the key column, so
            // on success the row holds the payment nidx. After both inserts, the customer is
            // updated twice: cur_recvbl in SALE mode and cur_arrear in BUY mode, both read from
            // this row. Points are not touched on this path.
            if (InsertTable(_dtRow, BizMode.BUY) == false)
            {
                return false;
            }

            // 고객 미수금 수정
            if (UpdateTable_Customers(_dtRow, BizMode.SALE) == false)
            {
                return false;
            }

            // 고객 미수금 수정
            if (UpdateTable_Customers(_dtRow, BizMode.BUY) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 매입/매출 행 추가
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool InsertRow_Biz(DataRow _dtRow, bool _isCheckedValidity = false, BizMode _bizMode = BizMode.BOTH, bool bB_logcode = false)
        {
            // The mode chosen here drives the target table, the validation label for ccode and
            // which customer balance column is written.
            m_bizMode = _bizMode;

            if (_isCheckedValidity == false)
            {
                // 입력값 유효성 체크
                if (IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
                {
                    return false;
                }
            }

            // Steps run in order: write the row (which fills its key), then set the customer's
            // balance from the row, then move the customer's points by savepoint minus usepoint.
            // Any step that reports no affected rows ends the method with false.
            if (InsertTable(_dtRow, _bizMode, bB_logcode) == false)
            {
                return false;
            }

            // 고객 미수금 수정
            if (UpdateTable_Customers(_dtRow, _bizMode) == false)
            {
                return false;
            }

            // 고객 포인트 수정
            if (UpdateTable_Customers_Point(_dtRow, SaveMode.ADDNEW) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 테이블에 신규입력
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        private bool InsertTable(DataRow _dtRow, BizMode _bizMode, bool bB_logcode = false)
        {
            // Recorded again because InsertRow_OffSet reaches this method once with SALE and once
            // with BUY.
            m_bizMode = _bizMode;
            string sql = string.Empty;
            StringBuilder sbp = new StringBuilder();
            DateTime datetime;

            string dealdate = string.Empty;
            string expiredate = string.Empty;
            string sLog = string.Empty;
            // The extra b_logcode column goes into the column list through {1}, and its value is
            // added further down, in the same position.
            if (bB_logcode)
            {
                sLog = ", b_logcode";
            }

            // The SALE column list has three more columns than BUY (changemoney, car_code,
            // depositor_name). The value calls below follow this order exactly, including
            // b_logcode coming before depositor_name, so adding a column needs a value call at the
            // matching position.
            if (_bizMode == BizMode.SALE)
            {
                sql = string.Format("INSERT INTO {0} (ocode, dealdate, ccode, dealtype, amount," +
                                                      "dc, total, fee, savepoint, usepoint, subcode, submemo, " +
                                                      "card_code, bankbook_code, expiredate, charge_code, " +
                                                      "remarks, dealidx, dealidx2, input_type, userstype,"
                                                      + " changemoney, car_code," +
                                                      "data_created, data_creator, data_updater {1}, depositor_name) VALUES (", RECEIVE_TABLE_NAME, sLog);
            }
            else if (_bizMode == BizMode.BUY)
            {
                // The statement prefix is set only for SALE and BUY. The BUY list ends at
                // data_updater plus the optional b_logcode.
                sql = string.Format("INSERT INTO {0} (ocode, dealdate, ccode, dealtype, amount," +
                                                       "dc, total, fee, savepoint, usepoint, subcode, submemo, " +
                                                       "card_code, bankbook_code, expiredate, charge_code, " +
                                                       "remarks, dealidx, dealidx2, input_type, userstype, " +
                                                       "data_created, data_creator, data_updater {1}) VALUES (", PAYMENT_TABLE_NAME, sLog);
            }

            // ocode
            m_db.InsertAppendN(sbp, _dtRow["ocode"]);
            
            // 거래일자
            if (_dtRow["dealdate"].ToString() != string.Empty)
            {
                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(_dtRow["dealdate"]);
                // A MinValue result is treated as unparsable. In that case dealdate stays an empty
                // string and '' is written rather than NULL. NULL is written only when the column
                // itself is empty.
                if (datetime != DateTime.MinValue)
                {
                    // Normalises any accepted input to yyyy-MM-dd before it goes into the
                    // statement.
                    dealdate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.InsertAppendA(sbp, dealdate);
            }
            else
            {
                m_db.InsertAppendA(sbp, null);
            }

            // 거래처
            m_db.InsertAppendN(sbp, _dtRow["ccode"]);

            // 거래구분
            m_db.InsertAppendN(sbp, _dtRow["dealtype"]);

            // 거래금액
            m_db.InsertAppendN(sbp, _dtRow["amount"]);
            // 할인금액
            m_db.InsertAppendN(sbp, _dtRow["dc"]);
            // 합계
            m_db.InsertAppendN(sbp, _dtRow["total"]);
            // 수수료
            m_db.InsertAppendN(sbp, _dtRow["fee"]);
            // 적립포인트
            m_db.InsertAppendN(sbp, _dtRow["savepoint"]);
            // 사용포인트
            m_db.InsertAppendN(sbp, _dtRow["usepoint"]);
            // 결제방법 세부항목
            m_db.InsertAppendA(sbp, _dtRow["subcode"]);
            // (내부용)신용카드명등의 결제정보를 저장한다
            m_db.InsertAppendA(sbp, _dtRow["submemo"]);

            // 카드ID
            if (_dtRow["card_code"].ToString() != string.Empty)
            {
                // DBNull and an empty string both give an empty ToString, so either one writes
                // null here. The same holds for bankbook_code below.
                m_db.InsertAppendN(sbp, _dtRow["card_code"]);
            }
            else
            {
                m_db.InsertAppendN(sbp, null);
            }

            // 통장ID
            if (_dtRow["bankbook_code"].ToString() != string.Empty)
            {
                m_db.InsertAppendN(sbp, _dtRow["bankbook_code"]);
            }
            else
            {
                m_db.InsertAppendN(sbp, null);
            }

            // 유효기간
            if (_dtRow["expiredate"].ToString() != string.Empty)
            {
                // Unlike dealdate, an unparsable expiry keeps its raw text, which is then passed
                // on unchanged.
                expiredate = _dtRow["expiredate"].ToString();

                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(expiredate);
                if (datetime != DateTime.MinValue)
                {
                    expiredate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.InsertAppendD(sbp, expiredate);
            }
            else
            {
                m_db.InsertAppendD(sbp, null);
            }

            // 지출코드
            m_db.InsertAppendN(sbp, _dtRow["charge_code"]);

            // 비고
            m_db.InsertAppendA(sbp, _dtRow["remarks"]);

            // 미수잔액
            if (_dtRow["dealidx"].ToString() != string.Empty)
            {
                // The same dealidx value fills both dealidx and dealidx2. When it is empty,
                // dealidx is written as null and dealidx2 as 0.
                m_db.InsertAppendN(sbp, _dtRow["dealidx"]);
                m_db.InsertAppendN(sbp, _dtRow["dealidx"]);
            }
            else
            {
                m_db.InsertAppendN(sbp, null);
                m_db.InsertAppendN(sbp, 0);
            }

            // 입력구분
            m_db.InsertAppendN(sbp, _dtRow["input_type"]);

            // 처리내역구분
            m_db.InsertAppendA(sbp, _dtRow["userstype"]);

            // These two values belong to the SALE-only columns that follow userstype in the SALE
            // column list.
            if (_bizMode == BizMode.SALE)
            {
                // 잔돈
                m_db.InsertAppendN(sbp, _dtRow["changemoney"]);

                // 차량 코드 자동 매핑
                if (string.IsNullOrEmpty(_dtRow["car_code"].ToString()) == true)
                {
                    // An empty car_code is stored as null rather than as an empty or zero value.
                    m_db.InsertAppendN(sbp, DBNull.Value);
                }
                else
                {
                    m_db.InsertAppendN(sbp, _dtRow["car_code"]);
                }
            }

            // 데이터 입력일자
            m_db.InsertAppendN(sbp, "NOW()");

            //  데이터 입력자
            m_db.InsertAppendN(sbp, _dtRow["data_creator"]);

            //  데이터 수정자
            m_db.InsertAppendN(sbp, _dtRow["data_updater"]);

            // Appended after data_updater, which is where {1} places b_logcode in both column
            // lists.
            if (bB_logcode)
            {
                //  전표번호
                m_db.InsertAppendN(sbp, _dtRow["b_logcode"]);
            }

            if (_bizMode == BizMode.SALE)
            {
                // 입금자명 추가되어서 검사하도록 넣음
                if (_dtRow.Table.Columns.Contains("depositor_name") == true)
                {
                    m_db.InsertAppendA(sbp, _dtRow["depositor_name"]);
                }
                else
                {
                    m_db.InsertAppendA(sbp, "");
                }
            }

            // Closes the VALUES list that the column list left open with "(".
            sbp.Append(")");
            sql += sbp.ToString();

            // 자료입력
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                // A statement that affects no rows counts as failure, and the row's key column is
                // then left unchanged.
                return false;
            }

            // 마지막에 자동 부여된 ID값 저장
            int id = m_db.GetLastInsertID();
            // Writes the generated id back into the row, so later code can address the new record
            // by its key.
            _dtRow[KeyField] = id;

            return true;
        }

        /// <summary>
        /// 수정전 거래 포인트를 구한다
        /// (저장하지 않은 상태에서 호출함)
        /// </summary>
        /// <param name="_dtRow"></param>
        private void GetOldPoint(DataRow _dtRow)
        {
            string sql = string.Empty;
            string oldpoint = string.Empty;

            // Net points are usepoint minus savepoint, read from receive. The query filters on
            // both nidx and the row's current ccode, so when an edit moves the row to another
            // customer no row matches and the snapshot is 0.
            sql = " select usepoint - `savepoint` as oldpoint, ccode from receive";
            sql += " WHERE nidx = " + _dtRow["nidx"].ToString();
            sql += " and ccode = " + _dtRow["ccode"].ToString();

            oldpoint = GVar.Db.ExecuteScalar(sql);
            // No matching row gives an empty result, which is stored as 0.
            if (oldpoint == "")
            {
                m_dOldPoint_Save = 0;
                return;
            }

            // double.Parse throws if the scalar is not a number, for example when either point
            // column is NULL.
            m_dOldPoint_Save = double.Parse(oldpoint);
        }

        /// <summary>
        /// 수정전 고객과 포인트
        /// </summary>
        /// <param name="_dtRow"></param>
        private void GetOldCustAndPoint(DataRow _dtRow, BizMode _bizMode = BizMode.BOTH)
        {
            string sql = string.Empty;

            // The same net-points expression as GetOldPoint, but without a ccode filter, so it
            // also returns the old customer and office.
            sql = " select usepoint - `savepoint` as oldpoint, ccode, ocode from";
            
            if (_bizMode == BizMode.SALE)
            {
                sql += " receive";
            }
            else if (_bizMode == BizMode.BUY)
            {
                sql += " payment";
            }

            // Only SALE and BUY add a table name after "from".
            sql += " WHERE nidx = " + _dtRow["nidx"].ToString();

            DataRow dr = GVar.Db.GetDataRow(sql);
            // A missing row resets all three snapshot fields to 0, so a later edit behaves like
            // one with no old points and no old customer.
            if (dr == null)
            {
                m_dOldPoint_BeforeCust = 0;
                m_iOldCcode = 0;
                m_iOldOcode = 0;
                return;
            }

            // The int.Parse and double.Parse calls throw if the stored ccode or point columns are
            // not numeric. The ocode conversion goes through GMod.ConvertToInt instead.
            m_dOldPoint_BeforeCust = double.Parse(dr["oldpoint"].ToString());
            m_iOldCcode = int.Parse(dr["ccode"].ToString());
            m_iOldOcode = GMod.ConvertToInt(dr["ocode"]);
        }

        /// <summary>
        /// 고객 미수금/미지급금 갱신
        /// </summary>
        /// <param name="_dtRow">수정정보가 설정된 행</param>
        /// <returns></returns>
        private bool UpdateTable_Customers(DataRow _dtRow, BizMode _bizMode)
        {
            // Each caller passes the mode explicitly, and InsertRow_OffSet calls this once per
            // mode.
            m_bizMode = _bizMode;

            // 해당 사업자의 고객 잔액을 고유사업자 모드일경우 등록해줌....
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
            {
                // Runs only when the office customer balance add-on is on. The returned row is not
                // used.
                m_db.GetDataRow(CUSTOMERS_TABLE_NAME, CODE_TABLE_PK, _dtRow["ccode"].ToString(), true);
            }

            string sql = string.Empty;
            StringBuilder sbp = new StringBuilder();


            // The new balance comes from the row itself, so the caller must have set cur_recvbl
            // (SALE) or cur_arrear (BUY) in it before calling.
            sql = "UPDATE customers SET ";
            if (_bizMode == BizMode.SALE)
            {
                m_db.UpdateAppendN(sbp, _dtRow, "cur_recvbl");
            }
            else if (_bizMode == BizMode.BUY)
            {
                m_db.UpdateAppendN(sbp, _dtRow, "cur_arrear");
            }
            // Also sets data_updated on the customer; the argument pair is passed as shown.
            m_db.UpdateAppendN(sbp, "data_updated", "data_updated");

            // ccode is put into the WHERE clause as it stands, so it must hold a numeric customer
            // code.
            sbp.AppendFormat(" WHERE {0} = {1}", CODE_TABLE_PK, _dtRow["ccode"]);
            sql += sbp.ToString();

            // 자료갱신
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                // If no customer matches ccode, no rows are affected and the whole save reports
                // failure.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 포인트 강신
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_SaveMode"></param>
        /// <returns></returns>
        private bool UpdateTable_Customers_Point(DataRow _dtRow, SaveMode _SaveMode)
        {
            // Moves the customer's cur_pt by the change in the row's net points and, on an edit
            // that changes customer, returns the old points to the previous customer.
            string sql = string.Empty;
            double dBfpoint = 0;
            double dAfpoint = 0;
            int iCcode_before = 0;
            double dPoint_before = 0;

            // 남은 포인트
            double dAfpoint_before = 0;
            // 현재 사용포인트
            double dUsePoint = double.Parse(_dtRow["usepoint"].ToString());
            // 현재 적립포인트
            dAfpoint = double.Parse(_dtRow["savepoint"].ToString());

            // On ADDNEW every snapshot value stays 0, so only the row's own points count. On EDIT
            // the snapshot taken before the row was saved is used.
            if (_SaveMode == SaveMode.EDIT)
            {
                // 수정전 Old 현재적립 포인트
                dBfpoint = m_dOldPoint_Save;
                // 수정전 고객
                iCcode_before = m_iOldCcode;
                // 수정전 Old 잔여포인트
                dAfpoint_before = m_dOldPoint_BeforeCust;
            }

            // 잔여포인트 구함, 고객포인트 수정
            dPoint_before = dUsePoint - dAfpoint - dBfpoint;

            // 수정갱신
            StringBuilder sbp = new StringBuilder();
            sql = string.Empty;
            sql = "UPDATE customers SET ";
            // Adds the negated value of usepoint minus savepoint minus the old net. New row with
            // savepoint 500 and usepoint 200: 200 - 500 - 0 = -300, so cur_pt grows by 300. Edit
            // from savepoint 500 to 300, same customer, usepoint 0: old net is -500, so -300 -
            // (-500) = 200 and cur_pt drops by 200.
            sql += " cur_pt = cur_pt + " + (-dPoint_before).ToString();
            sql += ", ";
            m_db.UpdateAppendN(sbp, "data_updated", "data_updated");

            sbp.AppendFormat(" WHERE {0} = {1}", CODE_TABLE_PK, _dtRow["ccode"]);
            sql += sbp.ToString();
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            if (_SaveMode == SaveMode.EDIT)
            {
                // Customer changed. GetOldPoint found no row for the new ccode, so the new
                // customer received the full new net above. This second update adds the old net to
                // the previous customer. For a row that saved 500 points this adds -500, taking
                // those points back.
                if (m_iOldCcode.ToString().Equals(_dtRow["ccode"].ToString()) == false)
                {
                    sql = string.Empty;
                    sbp = new StringBuilder();
                    sql = "UPDATE customers SET ";
                    sql += " cur_pt = cur_pt + " + dAfpoint_before.ToString();
                    sql += ", ";
                    m_db.UpdateAppendN(sbp, "data_updated", "data_updated");

                    sbp.AppendFormat(" WHERE {0} = {1}", CODE_TABLE_PK, iCcode_before);
                    sql += sbp.ToString();
                    if (m_db.ExecuteNonQuery(sql) <= 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 미수입금 행 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool UpdateRow_OffSet(DataRow _dtRow, string _sNidx, bool _isCheckedValidity = false, BizMode _bizMode = BizMode.BOTH)
        {
            // NOTE !!!!! 미수입금 수정은 거래구분이 설정되지 않아서 다른함수를 사용한다 2018.07.03 초기세팅값을 기본값으로 설정

            m_bizMode = _bizMode;

            // The NOTE above explains why this path differs from UpdateRow_Biz. Here only the row
            // and the customer balance are written, and points are left as they are.
            if (_isCheckedValidity == false)
            {
                // 입력값 유효성 체크
                if (IsValidInput(SaveMode.EDIT, _dtRow) == false)
                {
                    return false;
                }
            }

            // _sNidx names the row to change and must parse as an int, or UpdateTable_OffSet
            // throws.
            if (UpdateTable_OffSet(_dtRow, _bizMode, _sNidx) == false)
            {
                return false;
            }

            // 고객 미수금 수정
            if (UpdateTable_Customers(_dtRow, _bizMode) == false)
            {
                return false;
            }
                        
            return true;
        }

        /// <summary>
        /// 테이블에 기존행 수정
        /// </summary>
        /// <param name="_dtRow">수정정보가 설정된 행</param>
        /// <returns></returns>
        private bool UpdateTable_OffSet(DataRow _dtRow, BizMode _bizMode, string _sNidx)
        {
            // NOTE !!!!! 미수입금 수정은 거래구분이 설정되지 않아서 다른함수를 사용한다 2018.07.03 초기세팅값을 기본값으로 설정

            m_bizMode = _bizMode;
            // Builds an UPDATE with the same columns as UpdateTable, except that it sets gcode,
            // leaves out userstype, dealidx2 and depositor_name, and selects the row by the passed
            // nidx.
            string sql = string.Empty;
            StringBuilder sbp = new StringBuilder();
            DateTime datetime;

            string dealdate = string.Empty;
            string expiredate = string.Empty;

            // Only SALE and BUY start the statement with a table name.
            if (_bizMode == BizMode.SALE)
            {
                sql = "UPDATE receive SET ";
            }
            else if (_bizMode == BizMode.BUY)
            {
                sql = "UPDATE payment SET ";
            }

            // ocode
            m_db.UpdateAppendN(sbp, _dtRow, "ocode");

            // 거래일자
            if (_dtRow["dealdate"].ToString() != string.Empty)
            {
                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(_dtRow["dealdate"]);
                // As in InsertTable, text that cannot be parsed is written as an empty date string
                // and an empty column as null.
                if (datetime != DateTime.MinValue)
                {
                    dealdate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.UpdateAppendA(sbp, "dealdate", dealdate);
            }
            else
            {
                m_db.UpdateAppendA(sbp, "dealdate", null);
            }

            // 거래처
            m_db.UpdateAppendN(sbp, _dtRow, "ccode");

            // 거래구분
            m_db.UpdateAppendN(sbp, _dtRow, "dealtype");

            // 거래금액
            m_db.UpdateAppendN(sbp, _dtRow, "amount");
            // 할인금액
            m_db.UpdateAppendN(sbp, _dtRow, "dc");
            // 합계
            m_db.UpdateAppendN(sbp, _dtRow, "total");
            // 수수료
            m_db.UpdateAppendN(sbp, _dtRow, "fee");
            // 적립포인트
            m_db.UpdateAppendN(sbp, _dtRow, "savepoint");
            // 사용포인트
            m_db.UpdateAppendN(sbp, _dtRow, "usepoint");

            // 결제방법 세부항목
            m_db.UpdateAppendA(sbp, _dtRow, "subcode");

            // (내부용)신용카드명등의 결제정보를 저장한다
            m_db.UpdateAppendA(sbp, _dtRow, "submemo");

            // 카드ID
            if (_dtRow["card_code"] != DBNull.Value)
            {
                // Here only DBNull counts as missing, while the insert also treats an empty string
                // as missing.
                m_db.UpdateAppendN(sbp, _dtRow, "card_code");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "card_code", null);
            }


            // 통장ID
            if (_dtRow["bankbook_code"] != DBNull.Value)
            {
                m_db.UpdateAppendN(sbp, _dtRow, "bankbook_code");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "bankbook_code", null);
            }

            // 유효기간
            if (_dtRow["expiredate"].ToString() != string.Empty)
            {
                expiredate = _dtRow["expiredate"].ToString();

                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(expiredate);
                if (datetime != DateTime.MinValue)
                {
                    expiredate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.UpdateAppendA(sbp, "expiredate", expiredate);
            }
            else
            {
                m_db.UpdateAppendA(sbp, "expiredate", null);
            }

            // 지출코드
            m_db.UpdateAppendN(sbp, _dtRow, "charge_code");

            // 비고
            m_db.UpdateAppendA(sbp, _dtRow, "remarks");

            // 미수잔액
            if (_dtRow["dealidx"] != DBNull.Value)
            {
                // A DBNull dealidx is cleared to null in the stored row.
                m_db.UpdateAppendN(sbp, _dtRow, "dealidx");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "dealidx", null);
            }

            // gcode is written only on this path. UpdateTable never sets it.
            m_db.UpdateAppendN(sbp, _dtRow, "gcode");

            // 입력구분
            m_db.UpdateAppendN(sbp, _dtRow, "input_type");

            // Reads the field set at the top of this method, so car_code is updated only for
            // receive rows.
            if (m_bizMode == BizMode.SALE)
            {
                // 차량 코드 자동 매핑
                m_db.UpdateAppendN(sbp, _dtRow, "car_code");
            }

            //  데이터 수정자
            m_db.UpdateAppendN(sbp, _dtRow, "data_updater");

            // int.Parse throws a FormatException when _sNidx is not numeric, before any SQL runs.
            sbp.AppendFormat(" WHERE {0} = {1}", RECEIVE_TABLE_PK, int.Parse(_sNidx));
            sql += sbp.ToString();

            // 자료갱신
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 매입/매출 행 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool UpdateRow_Biz(DataRow _dtRow, bool _isCheckedValidity = false, BizMode _bizMode = BizMode.BOTH)
        {
            // The mode is stored before validation because IsValidInput picks the customer or
            // supplier label from m_bizMode.
            m_bizMode = _bizMode;

            if (_isCheckedValidity == false)
            {
                // 입력값 유효성 체크
                if (IsValidInput(SaveMode.EDIT, _dtRow) == false)
                {
                    return false;
                }
            }

            // 원본 미리 포인트 조회
            GetOldPoint(_dtRow);

            // 원본 포인트와 고객 구함
            GetOldCustAndPoint(_dtRow, _bizMode);




            // Both snapshot reads above must stay before this call: they read the stored row, and
            // after UpdateTable the old points and customer are gone. The point update at the end
            // relies on those values. The steps are: rewrite the row, then set the balance from
            // the row, then move points by the difference.
            if (UpdateTable(_dtRow, _bizMode) == false)
            {
                return false;
            }

            // 고객 미수금 수정
            if (UpdateTable_Customers(_dtRow, _bizMode) == false)
            {
                return false;
            }

            // 고객 포인트 수정
            if (UpdateTable_Customers_Point(_dtRow, SaveMode.EDIT) == false)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// 테이블에 기존행 수정
        /// </summary>
        /// <param name="_dtRow">수정정보가 설정된 행</param>
        /// <returns></returns>
        private bool UpdateTable(DataRow _dtRow, BizMode _bizMode)
        {

            // Same field order as UpdateTable_OffSet, but the row is selected by its own key
            // column and userstype, dealidx2 and depositor_name are included.
            m_bizMode = _bizMode;

            string sql = string.Empty;
            StringBuilder sbp = new StringBuilder();
            DateTime datetime;

            string dealdate = string.Empty;
            string expiredate = string.Empty;

            // Only SALE and BUY give the statement a table name.
            if (_bizMode == BizMode.SALE)
            {
                sql = "UPDATE receive SET ";
            }
            else if (_bizMode == BizMode.BUY)
            {
                sql = "UPDATE payment SET ";
            }

            // ocode
            m_db.UpdateAppendN(sbp, _dtRow, "ocode");

            // 거래일자
            if (_dtRow["dealdate"].ToString() != string.Empty)
            {
                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(_dtRow["dealdate"]);
                if (datetime != DateTime.MinValue)
                {
                    dealdate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.UpdateAppendA(sbp, "dealdate", dealdate);
            }
            else
            {
                m_db.UpdateAppendA(sbp, "dealdate", null);
            }

            // 거래처
            m_db.UpdateAppendN(sbp, _dtRow, "ccode");

            // 거래구분
            m_db.UpdateAppendN(sbp, _dtRow, "dealtype");

            // 거래금액
            m_db.UpdateAppendN(sbp, _dtRow, "amount");
            // 할인금액
            m_db.UpdateAppendN(sbp, _dtRow, "dc");
            // 합계
            m_db.UpdateAppendN(sbp, _dtRow, "total");
            // 수수료
            m_db.UpdateAppendN(sbp, _dtRow, "fee");
            // 적립포인트
            m_db.UpdateAppendN(sbp, _dtRow, "savepoint");
            // 사용포인트
            m_db.UpdateAppendN(sbp, _dtRow, "usepoint");

            // 결제방법 세부항목
            m_db.UpdateAppendA(sbp, _dtRow, "subcode");

            // (내부용)신용카드명등의 결제정보를 저장한다
            m_db.UpdateAppendA(sbp, _dtRow, "submemo");

            // 카드ID
            if (_dtRow["card_code"] != DBNull.Value)
            {
                // A DBNull card or bankbook code is written as null.
                m_db.UpdateAppendN(sbp, _dtRow, "card_code");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "card_code", null);
            }

            // 통장ID
            if (_dtRow["bankbook_code"] != DBNull.Value)
            {
                m_db.UpdateAppendN(sbp, _dtRow, "bankbook_code");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "bankbook_code", null);
            }

            // 유효기간
            if (_dtRow["expiredate"].ToString() != string.Empty)
            {
                expiredate = _dtRow["expiredate"].ToString();

                // 포맷 맞는지 검사, 마우스 넣고 빼면 그럼..
                datetime = GMod.ConvertToDateTimeAfterFilter(expiredate);
                if (datetime != DateTime.MinValue)
                {
                    expiredate = datetime.ToString("yyyy-MM-dd");
                }
                m_db.UpdateAppendA(sbp, "expiredate", expiredate);
            }
            else
            {
                m_db.UpdateAppendA(sbp, "expiredate", null);
            }

            // 지출코드
            m_db.UpdateAppendN(sbp, _dtRow, "charge_code");

            // 비고
            m_db.UpdateAppendA(sbp, _dtRow, "remarks");
            // 기사구분
            m_db.UpdateAppendA(sbp, _dtRow, "userstype");

            // 미수잔액
            if (_dtRow["dealidx"] != DBNull.Value)
            {
                // dealidx2 takes the same value as dealidx. When dealidx is DBNull, only dealidx
                // is cleared and dealidx2 keeps its stored value, whereas an insert would write 0.
                m_db.UpdateAppendN(sbp, _dtRow, "dealidx");
                m_db.UpdateAppendN(sbp, _dtRow, "dealidx2", "dealidx");
            }
            else
            {
                m_db.UpdateAppendN(sbp, "dealidx", null);
            }

            // 입력구분
            m_db.UpdateAppendN(sbp, _dtRow, "input_type");

            //  데이터 수정자
            m_db.UpdateAppendN(sbp, _dtRow, "data_updater");

            // The depositor name is updated only when the column exists in the row's table. If it
            // does not, the stored name is left alone.
            if (_bizMode == BizMode.SALE)
            {
                // 입금자명 추가되어서 검사하도록 넣음
                if (_dtRow.Table.Columns.Contains("depositor_name") == true)
                {
                    m_db.UpdateAppendA(sbp, _dtRow, "depositor_name");
                }

                // 차량 코드 자동 매핑
                m_db.UpdateAppendN(sbp, _dtRow, "car_code");
            }

            // The key comes from the row's own key column, so the row must already carry its nidx.
            sbp.AppendFormat(" WHERE {0} = {1}", RECEIVE_TABLE_PK, _dtRow[KeyField]);
            sql += sbp.ToString();

            // 자료갱신
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 테이블의 행 삭제
        /// </summary>
        /// <param name="_code">삭제할 자료 해당 코드</param>
        /// <param name="_isCheckedValidity">입력값 유효성 체크했으면 true, 기본값은 false</param>
        /// <returns></returns>
        public bool DeleteRow_Biz(string _code, bool _isCheckedValidity = false, BizMode _bizMode = BizMode.BOTH, bool _bAccountYn = true, int _b_logcode = 0)
        {
            // _code is the nidx of the receive or payment row to remove.
            m_bizMode = _bizMode;
            if (_isCheckedValidity == false)
            {
                // 입력값 유효성 체크
                if (IsValidDelete(_code) == false)
                {
                    return false;
                }
            }

            // With any mode other than SALE or BUY neither branch runs and the method returns
            // true.
            if (_bizMode == BizMode.SALE)
            {
                // 자료 삭제
                if (m_db.ExecuteDeleteN(RECEIVE_TABLE_NAME, RECEIVE_TABLE_PK, _code) <= 0)
                {
                    // Failure is reported to the user here, so callers get only false and need not
                    // show their own message.
                    MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                    return false;
                }
            }
            else if (_bizMode == BizMode.BUY)
            {
                // 자료 삭제
                if (m_db.ExecuteDeleteN(PAYMENT_TABLE_NAME, PAYMENT_TABLE_PK, _code) <= 0)
                {
                    MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                    return false;
                }
            }

            return true;
        }

        #endregion
        // ---------------------------------------------------------------------


        // 입력값 유효성 확인 ------------------------------------------------
        #region 입력값의 유효성 확인


        /// <summary>
        /// 선택된 자료의 삭제가능여부 확인
        /// </summary>
        /// <param name="_code">삭제할 자료 해당 코드</param>
        /// <returns></returns>
        public override bool IsValidDelete(string _code)
        {
            // The base checks run first, and their result ends the method on failure.
            if (base.IsValidDelete(_code) == false)
            {
                return false;
            }

            // An empty two-dimensional array lists no referencing tables, so only the checks
            // inside IsOkForeignKeyChecks itself apply.
            string[,] foreignKeys = new string[0, 0];
            if (IsOkForeignKeyChecks(_code, foreignKeys, true) == false)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 입력값 유효성 확인
        /// </summary>
        /// <param name="_saveMode">신규입력이면 SaveMode.ADDNEW 값으로 설정, 자료수정이면 SaveMode.EDIT값으로 설정</param>
        /// <param name="_dtRow">입력/수정정보가 설정된 행</param>
        /// <returns></returns>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // 부모 클래스 기본 입력 검증
            if (base.IsValidInput(_saveMode, _dtRow) == false)
            {
                return false;
            }

            // 각 필드 최대 길이 검증
            if (IsValidFieldMaxLength(_dtRow) == false)
            {
                return false;
            }

            // 사업자코드
            if (IsValidCaseRequired("사업자코드", "ocode", _dtRow) == false)
            {
                return false;
            }

            // 거래일자
            if (IsValidCaseRequired("거래일자", "dealdate", _dtRow) == false)
            {
                return false;
            }

            // 처리자
            if (IsValidCaseRequired("처리자", "data_creator", _dtRow) == false)
            {
                return false;
            }

            // The mode set by the calling write method decides whether ccode is reported as a
            // customer or a supplier. The amount and point columns below must each lie between
            // -999,999,999,999 and 999,999,999,999.
            if (m_bizMode == BizMode.SALE)
            {
                // 고객
                if (IsValidCaseRequired("고객", "ccode", _dtRow) == false)
                {
                    return false;
                }
            }
            else
            {
                // 거래처
                if (IsValidCaseRequired("거래처", "ccode", _dtRow) == false)
                {
                    return false;
                }
            }

            // 거래금액
            if (IsValidCaseRange("결제금액", "amount", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 할인금액
            if (IsValidCaseRange("할인액", "dc", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 합계
            if (IsValidCaseRange("합계금액", "total", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 수수료
            if (IsValidCaseRange("수수료", "fee", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 적립
            if (IsValidCaseRange("적립포인트", "savepoint", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 사용
            if (IsValidCaseRange("사용포인트", "usepoint", _dtRow, -999999999999, 999999999999) == false)
            {
                return false;
            }

            // 코드
            if (_saveMode == SaveMode.ADDNEW)
            {
                // 자료신규입력 시 코드의 유효성 검증
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    // A new row usually has a DBNull key and gets its nidx from the database. Only
                    // a key filled in beforehand must lie between 1 and 1,000,000 and must not
                    // already be in use.
                    if (IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX) == false)
                    {
                        return false;
                    }

                    if (IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", true) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Length limits: 30 characters for submemo and 100 for remarks. Longer text fails
        /// validation before any SQL runs.
        /// </summary>
        private bool IsValidFieldMaxLength(DataRow _dtRow)
        {

            // 결제정보상세 검사
            if (IsValidCaseMaxLength("(내부용)신용카드명등의 결제정보를 저장", "submemo", _dtRow, 30) == false)
            {
                return false;
            }

            // 비고
            if (IsValidCaseMaxLength("비고", "remarks", _dtRow, 100) == false)
            {
                return false;
            }

            return true;
        }
        #endregion
        // ---------------------------------------------------------------------

        /// <summary>
        /// 빈항목하나 받아오기
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <returns></returns>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // New rows default to the signed-in office, and card, bankbook and dealidx start as
            // DBNull. The update paths test these with DBNull, so the defaults make them write
            // null.
            DataRow dr = base.GetNewRow(_dtTable);

            dr["ocode"] = GVar.LoginUser.OfficeCode;

            // 카드ID
            dr["card_code"] = DBNull.Value;

            // 통장ID
            dr["bankbook_code"] = DBNull.Value;

            // 미수액
            dr["dealidx"] = DBNull.Value;


            return dr;
        }

        /// <summary>
        /// 코드 콤보박스 채우기 정보 구성 함수
        /// </summary>
        /// <returns></returns>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            // Describes a code_dictionary lookup whose values come from the code column and whose
            // display text comes from name.
            Modules.FillComboBoxUtil.FillComboBoxData data = new Modules.FillComboBoxUtil.FillComboBoxData();

            // The table name goes through GMod.GetTransTable, and GMod.GetTransWhr appends its own
            // condition to the WHERE text.
            data.TableName = GMod.GetTransTable("code_dictionary");
            // 쿼리문으로 입력해줌 ID값 저장
            data.ValueField = CODE_TABLE_PK;

            // 명으로 입력해줌 Name값 저장
            data.DisplayField = "name";

            // Restricted to category 6 and codes 0, 1 and 2, with hidden entries excluded.
            data.SqlWhere = "cate_code = 6 and code IN (0,1, 2)"
            + GMod.GetTransWhr();

            data.SqlWhere += " AND hidden = 0";
            // Ordered by code, so the combo shows the entries in code order.
            data.SqlOrderBy = CODE_TABLE_PK;

            return data;
        }

        // 해당 일자, 고객의 미수입금 전표 번호를 구하는 함수
        public static int GetSetOffCode(DateTime _date, int _ccode, BizMode _bizmode)
        {
            string sql = string.Empty;
            // Any mode other than SALE reads payment.
            string sTableName = _bizmode == BizMode.SALE ? RECEIVE_TABLE_NAME : PAYMENT_TABLE_NAME;

            sql = " SELECT nidx FROM " + sTableName;
            // The date is matched as yyyy-MM-dd text, and the office is always the signed-in one.
            sql += " WHERE dealdate = " + "'" + _date.ToString("yyyy-MM-dd") + "'";
            sql += " AND ccode = " + _ccode.ToString();
            sql += " AND ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sql += " AND dealtype = " + 4.ToString();   // 미수입금

            // Runs the same scalar query twice. An empty result gives 0, meaning no such row for
            // that day and customer.
            return int.Parse(string.IsNullOrEmpty(GVar.Db.ExecuteScalar(sql))? "0" : GVar.Db.ExecuteScalar(sql));
        }

        // 로그 테이블
        public bool WriteLog(DataTable _dTable, BizMode _bizMode, int _iMode = 0, int _iNidx = -1, int _iRowCount = 0, DataInputPath _dataInputPath = DataInputPath.BASIC)
        {
            // Chooses both the source table and its log table from the mode.
            string sTableName = _bizMode == BizMode.SALE ? RECEIVE_TABLE_NAME : PAYMENT_TABLE_NAME;
            string sLogTable = _bizMode == BizMode.SALE ? "receive_log" : "payment_log";

            string sql;
            int iNidx;
            int newlogno;
            string IP = string.Empty;
            string MAC = string.Empty;
            string comname = string.Empty;
            DataRow dr = null;

            // _iMode 0 takes the nidx from the table's first row. Other modes use _iNidx. A
            // positive _iRowCount then replaces both the row and the nidx with that row of the
            // table.
            if (_iMode == 0)
            {
                dr = _dTable.Rows[0];
                iNidx = int.Parse(dr["nidx"].ToString());
            }
            else
            {
                iNidx = _iNidx;
            }

            if (_iRowCount > 0)
            {
                dr = _dTable.Rows[_iRowCount];
                iNidx = int.Parse(dr["nidx"].ToString());
            }

            // The stored row must still exist, because the first log entry is copied from the
            // database, not from the DataTable.
            if (GVar.Db.ExecuteScalar("SELECT nidx FROM " + sTableName + " WHERE nidx = " + iNidx.ToString()) == "")
            {
                MessageBox.Show("이전자료를 찾을수 없어 로그가 기록되지 않습니다.", "확인");
                return false;
            }

            // 외부 IP, 실행전산명
            comname = GVar.MyPC.MyComputerName;
            MAC = GVar.MyPC.MacAddress;

            // The machine name, MAC and external address are saved with each log entry.
            IP = MyPC.GetExternalIPAddress();

            sql = string.Empty;
            // First entry: an INSERT ... SELECT copies the row as stored now, with part set to
            // _iMode.
            sql = "INSERT INTO " + sLogTable;
            sql += " (part, nidx, ";
            sql += " ocode, dealdate, ccode, dealtype, amount, dc, total, fee,  ";
            sql += " savepoint, usepoint, subcode, submemo,  ";
            sql += " card_code, bankbook_code, expiredate, charge_code, remarks,  ";
            sql += " dealidx, input_type,  ";
            if (_bizMode == BizMode.SALE)
            {
                sql += "car_code, ";
            }
            sql += " pc_mac, pc_ip, pc_name, app_ver, app_code,  ";
            sql += " data_created, data_creator, slip_data_created, slip_data_creator) ";
            sql += " SELECT ";
            sql += _iMode.ToString() + ", ";
            sql += " nidx, ocode, dealdate, ccode, dealtype, amount, dc, total, fee,  ";
            sql += " savepoint, usepoint, subcode, submemo,  ";
            sql += " card_code, bankbook_code, expiredate, charge_code, remarks,  ";
            sql += " dealidx ";
            // This value fills the input_type log column, so the log records the data input path
            // rather than the row's own input_type.
            sql += ", " + ((int)_dataInputPath).ToString();
            if (_bizMode == BizMode.SALE)
            {
                sql += ", car_code";
            }
            sql += ", '" + EscapeSql(MAC) + "'";
            sql += ", '" + EscapeSql(IP) + "'";
            sql += ", '" + EscapeSql(comname) + "'";
            sql += ", '" + GVar.AppVer + "'";
            sql += ", " + 20.ToString();   // 프로그램 코드
            sql += ", now() ";
            sql += ", " + GVar.LoginUser.UserCode.ToString();
            // The original creation time and creator of the slip are kept in their own columns,
            // while data_created and data_creator record this log write.
            sql += ", data_created AS slip_data_created";
            sql += ", data_creator AS slip_data_creator";
            sql += " FROM " + sTableName;
            sql += " where ";
            sql += " nidx = " + iNidx.ToString();

            // Zero inserted rows shows a message and returns false, and no second entry is
            // written.
            if (GVar.Db.ExecuteNonQuery(sql) <= 0)
            {
                MessageBox.Show("로그기록시 오류가 발생하여 로그는 저장되지 않습니다.", "확인");
                return false;
            }

            // 이전자료일 경우 종료
            if (_iMode == 2)
            {
                // Mode 2 logs only the stored state and stops after the first entry.
                return true;
            }



            // The new log number is reused below, so both entries of one change share a logno.
            newlogno = GVar.Db.GetLastInsertID();

            // If neither _iMode 0 nor a row count picked a row, the first row of the table is used
            // for the second entry.
            if (dr == null)
            {
                dr = _dTable.Rows[0];
            }

            // Second entry: the values come from the DataTable row, that is the edited state, with
            // part set to _iMode + 1. For example, mode 0 writes parts 0 and 1, and mode 1 writes
            // parts 1 and 2.
            sql = "INSERT INTO " + sLogTable;
            sql += " (logno, part, nidx, ";
            sql += " ocode, dealdate, ccode, dealtype, amount, dc, total, fee,  ";
            sql += " savepoint, usepoint, subcode, submemo,  ";
            sql += " card_code, bankbook_code, expiredate, charge_code, remarks,  ";
            sql += " dealidx, input_type,  ";
            if (_bizMode == BizMode.SALE)
            {
                sql += "car_code, ";
            }
            sql += " pc_mac, pc_ip, pc_name, app_ver, app_code,  ";
            sql += " data_created, data_creator, slip_data_created, slip_data_creator) VALUES (";
            sql += newlogno.ToString();
            sql += ", " + (_iMode + 1).ToString();
            sql += ", " + dr["nidx"].ToString();
            sql += ", " + dr["ocode"].ToString();
            if (dr["dealdate"].ToString() != string.Empty)
            {
                string dealdate = "";
                DateTime datetime = GMod.ConvertToDateTimeAfterFilter(dr["dealdate"]);
                if (datetime != DateTime.MinValue)
                {
                    dealdate = datetime.ToString("yyyy-MM-dd");
                }
                // Same date handling as InsertTable: text that cannot be parsed becomes '' and an
                // empty column becomes null.
                sql += ", '" + dealdate + "'";
            }
            else
            {
                sql += ", null";
            }
            sql += ", " + dr["ccode"].ToString();
            sql += ", " + dr["dealtype"].ToString();
            sql += ", " + dr["amount"].ToString();
            sql += ", " + dr["dc"].ToString();
            sql += ", " + dr["total"].ToString();
            sql += ", " + dr["fee"].ToString();
            sql += ", " + dr["savepoint"].ToString();
            sql += ", " + dr["usepoint"].ToString();
            sql += ", '" + EscapeSql(dr["subcode"].ToString()) + "'";
            sql += ", '" + EscapeSql(dr["submemo"].ToString()) + "'";
            if (dr["card_code"].ToString() != string.Empty)
            {
                sql += ", " + dr["card_code"].ToString();
            }
            else
            {
                sql += ", null";
            }
            if (dr["bankbook_code"].ToString() != string.Empty)
            {
                sql += ", " + dr["bankbook_code"].ToString();
            }
            else
            {
                sql += ", null";
            }
            if (dr["expiredate"].ToString() != string.Empty)
            {
                string expiredate = dr["expiredate"].ToString();
                DateTime datetime = GMod.ConvertToDateTimeAfterFilter(expiredate);
                if (datetime != DateTime.MinValue)
                {
                    expiredate = datetime.ToString("yyyy-MM-dd");
                }
                // Unparsable expiry text is stored as is, escaped.
                sql += ", '" + EscapeSql(expiredate) + "'";
            }
            else
            {
                sql += ", null";
            }
            sql += ", " + dr["charge_code"].ToString();
            sql += ", '" + EscapeSql(dr["remarks"].ToString()) + "'";
            if (dr["dealidx"].ToString() != string.Empty)
            {
                sql += ", " + dr["dealidx"].ToString();
            }
            else
            {
                sql += ", null";
            }
            sql += ", " + ((int)_dataInputPath).ToString();
            if (_bizMode == BizMode.SALE)
            {
                sql += ", ";
                if (dr["car_code"] == DBNull.Value)
                {
                    sql += "NULL";
                }
                else
                {
                    sql += dr["car_code"].ToString();
                }
            }
            sql += ", '" + EscapeSql(MAC) + "'";
            sql += ", '" + EscapeSql(IP) + "'";
            sql += ", '" + EscapeSql(comname) + "'";
            sql += ", '" + GVar.AppVer + "'";
            sql += ", " + 20.ToString();   // 프로그램 코드
            sql += ", now() ";
            sql += ", " + GVar.LoginUser.UserCode.ToString();
            // The cast needs data_created to hold a DateTime. DBNull or another type throws before
            // the insert runs.
            sql += ", '" + ((DateTime)dr["data_created"]).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += ", '" + EscapeSql(dr["data_creator"].ToString()) + "'";
            sql += " )";

            if (GVar.Db.ExecuteNonQuery(sql) <= 0)
            {
                MessageBox.Show("로그기록시 오류가 발생하여 로그는 저장되지 않습니다.", "확인");
                return false;
            }


            return true;
        }

        /// <summary>
        /// 포스KEY 업데이트
        /// </summary>
        /// <param name="_Key"></param>
        /// <param name="_db"></param>
        public void PosCloseKeyUpdate(int _Key, Database _db = null)
        {
            string sql = string.Empty;

            // Without a database argument the shared GVar.Db connection is used.
            if (_db == null)
            {
                _db = GVar.Db;
            }

            sql = "";
            // Takes the highest workshift code of the signed-in user in the signed-in office.
            // IFNULL turns "no shift" into 0.
            sql += " select ifnull(max(code),0) as closekey from workshift";
            sql += " where ";
            sql += " regucode = " + GVar.LoginUser.UserCode.ToString();
            sql += " and ocode = " + GVar.LoginUser.OfficeCode.ToString();

            int iMaxKey = int.Parse(_db.ExecuteScalar(sql).ToString());

            // With no shift found, the receipt is left unchanged.
            if (iMaxKey == 0)
            {
                return;
            }

            sql = string.Empty;
            // Ties the receipt to that shift through pos_close_key. GetPosSiJeTotal later groups
            // receipts by this value.
            sql = " update receive set ";
            sql += " pos_close_key = " + iMaxKey.ToString();
            sql += " where ";
            sql += " nidx = " + _Key.ToString();

            _db.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// PK = dealidx 로 취소표시 
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_Key"></param>
        /// <returns></returns>
        public static bool PosUpdateCancel(Database _db, int _Key)
        {
            string sql = string.Empty;

            // Marks cancel_flag 3 only on receipts that point at the given dealidx, have zero
            // amount, discount and used points, and are not yet flagged.
            sql = " update receive set ";
            sql += " cancel_flag = 3  ";
            sql += " where ";
            sql += " dealidx = " + _Key.ToString();
            sql += " and amount = 0 ";
            sql += " and dc = 0 ";
            sql += " and usepoint = 0  ";
            sql += " and cancel_flag = 0 ";

            // Runs on GVar.Db and returns true when at least one row was marked.
            if (GVar.Db.ExecuteNonQuery(sql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 거래일자 별 전표번호를 구함
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_dtRow"></param>
        /// <param name="_bizMode"></param>
        /// <returns></returns>
        public string GetDealNum(Database _db, DataRow _dtRow, BizMode _bizMode)
        {
            string sql = string.Empty;
            int seq = 0;

            // The casts need dealdate to be a DateTime and ocode to be an int in the row. Other
            // types throw InvalidCastException.
            DateTime dealdate = (DateTime)_dtRow["dealdate"];
            int ocode = (int)_dtRow["ocode"];

            sql = "";
            // The next sequence number is the highest existing one plus 1, or 1 when the day has
            // no numbers yet.
            sql += " select ifnull(max(a.complexnum) + 1,1) as maxseq from ";
            // MySQL substring is 1-based, so characters 7 to 10 are the four-digit sequence that
            // follows the six-character yyMMdd prefix.
            sql += " (select substring(a.complexnum,7,4) as complexnum from ";
            if (_bizMode == BizMode.SALE)
            {
                sql += "receive as a ";
            }
            else
            {
                sql += "payment as a ";
            }
            sql += " where ";
            sql += " a.complexnum like '" + dealdate.ToString("yyMMdd") + "%'";
            sql += " and a.ocode = " + ocode.ToString();

            sql += " ) as a";
            

            // Numbers are counted per office and per day prefix, in receive for SALE and in
            // payment otherwise.
            DataTable dt = _db.GetDataTable(sql);
            if (dt == null)
            {
                seq = 1;
            }
            else
            {
                seq = int.Parse(dt.Rows[0]["maxseq"].ToString());
            }

            // Builds yyMMdd, then the sequence padded to four digits, then the creator padded to
            // two digits. With sequence 12 and creator 7 the tail is 001207. The D2 format needs
            // an integer creator value.
            return dealdate.ToString("yyMMdd") + seq.ToString("D4") + string.Format("{0:D2}", _dtRow["data_creator"]);
        }

        /// <summary>
        /// 하나의 DataRow에 대해서 전표 번호 발행
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="_dtRow"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_dealnum"></param>
        /// <returns></returns>
        public bool UpdateDealNum(Database _db, DataRow _dtRow, BizMode _bizMode, string _dealnum)
        {
            string sql = string.Empty;

            sql = "";

            if (_bizMode == BizMode.SALE)
            {
                sql = " update receive set ";
            }
            else
            {
                sql = " update payment set ";
            }
            // The slip number is quoted and escaped, and the statement runs on GVar.Db.
            sql += " complexnum = '" + EscapeSql(_dealnum) + "'";
            sql += " where ";
            sql += " nidx = " + _dtRow["nidx"].ToString();

            // Returns false when no row has that nidx.
            if (GVar.Db.ExecuteNonQuery(sql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// DataRow의 기본키만 받아서 업데이트 실행
        /// </summary>
        /// <param name="_db"></param>
        /// <param name="iNidx"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_dealnum"></param>
        /// <returns></returns>
        public bool UpdateDealNum(Database _db, int iNidx, BizMode _bizMode, string _dealnum)
        {
            string sql = string.Empty;

            sql = "";

            if (_bizMode == BizMode.SALE)
            {
                sql = " update receive set ";
            }
            else
            {
                sql = " update payment set ";
            }
            sql += " complexnum = '" + EscapeSql(_dealnum) + "'";
            sql += " where ";
            sql += " nidx = " + iNidx.ToString();

            if (GVar.Db.ExecuteNonQuery(sql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 명칭 얻기
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_db"></param>
        /// <returns></returns>
        public static string GetName(string _code, Database _db)
        {
            return "";
        }

        /// <summary>
        /// 대리기사 코드 콤보박스 채우기 위한 정보
        /// </summary>
        /// <returns></returns>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataUsersType(BizMode _bizMode)
        {
            Modules.FillComboBoxUtil.FillComboBoxData data = new Modules.FillComboBoxUtil.FillComboBoxData();

            string sql = string.Empty;
            string tableName = string.Empty;
            
            if (_bizMode == BizMode.SALE)
            {
                tableName = RECEIVE_TABLE_NAME;
            }
            else
            {
                tableName = PAYMENT_TABLE_NAME;
            }

            // One entry per distinct userstype value, used as both the value and the display text.
            sql = "SELECT userstype AS uservalue, userstype AS userdisplay";
            sql += " FROM " + tableName;
            sql += " GROUP BY userstype";

            data.FullSql = sql;

            // 쿼리문으로 입력해줌 ID값 저장
            data.ValueField = "uservalue";

            // 명으로 입력해줌 Name값 저장
            data.DisplayField = "userdisplay";

            return data;
        }

        /// <summary>
        /// 포스 전일채권
        /// 변경시 dealidk(미수액)도 같이 변경해줘야됨.
        /// </summary>
        /// <param name="_Key"></param>
        /// <param name="_db"></param>
        public void PosBfRecvblUpdate(int _Key, Database _db = null)
        {
            string sql = string.Empty;
            string bf_recvbl = string.Empty;

            if (_db == null)
            {
                _db = GVar.Db;
            }

            sql = "";
            sql += "SELECT";
            // Previous balance is the customer's current balance plus this receipt's total, minus
            // the sum of the sale lines linked through dealidx. For example, 50,000 + 20,000 -
            // 30,000 = 40,000.
            sql += " (c.cur_recvbl + a.total) - IFNULL(SUM(d.tot_amt),0) AS bf_recvbl";
            sql += " FROM ((receive AS a";
            sql += " INNER JOIN customers AS c ON a.ccode = c.code)";
            sql += " LEFT JOIN sale_d AS d ON a.dealidx = d.midx)";
            sql += " WHERE";
            sql += " a.nidx = " + _Key.ToString();
            sql += " GROUP BY a.total, c.cur_recvbl";

            bf_recvbl = _db.ExecuteScalar(sql).ToString();

            // -1 stands for "not computed". UpdateDeatype skips that value, and GetPosBfRecvbl
            // returns it when nothing is stored.
            if (bf_recvbl == "")
            {
                bf_recvbl = "-1";
            }

            sql = string.Empty;
            sql = " update receive set ";
            // Parsed and reprinted through double before being stored.
            sql += " bf_recvbl_back = " + double.Parse(bf_recvbl).ToString();
            sql += " where ";
            sql += " nidx = " + _Key.ToString();

            _db.ExecuteNonQuery(sql);


            // 만약 고유사업자 잔액을 관리하는 경우 수정해줌
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
            {
                // 4-4. 만약 만든 고유사업자 고객 잔액이 있는 경우 해당 데이터를 가지고 처리함
                sql = string.Empty;
                // Same calculation against the per-office balance table, matched on both customer
                // and office, and stored in bf_recvbl_back_office.
                sql += "SELECT";
                sql += " (c.cur_recvbl + a.total) - IFNULL(SUM(d.tot_amt),0) AS bf_recvbl";
                sql += " FROM ((receive AS a";
                sql += " INNER JOIN office_x_customer_current_balance AS c ON a.ccode = c.ccode AND a.ocode = c.ocode)";
                sql += " LEFT JOIN sale_d AS d ON a.dealidx = d.midx)";
                sql += " WHERE";
                sql += " a.nidx = " + _Key.ToString();
                sql += " GROUP BY a.total, c.cur_recvbl";

                bf_recvbl = _db.ExecuteScalar(sql).ToString();

                if (bf_recvbl == "")
                {
                    bf_recvbl = "-1";
                }

                sql = string.Empty;
                sql = " update receive set ";
                sql += " bf_recvbl_back_office = " + double.Parse(bf_recvbl).ToString();
                sql += " where ";
                sql += " nidx = " + _Key.ToString();

                _db.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 포스 전일채권 가져오기
        /// </summary>
        /// <returns>true / false</returns>
        public static double GetPosBfRecvbl(int _Key, bool _bMisuYn)
        {
            // Stays -1 when no stored value is found.
            double recvbl = -1;
            string sql = string.Empty;
            string value = string.Empty;

            sql = "SELECT a.bf_recvbl_back";
            sql += " FROM receive AS a";
            sql += " WHERE";
            // false looks receipts up by the dealidx they reference, true by their own nidx.
            // Results are ordered by nidx.
            if(_bMisuYn == false)
            {
                sql += " a.dealidx = " + _Key.ToString();
            }
            else
            {
                sql += " a.nidx = " + _Key.ToString();
            }
            sql += " ORDER BY a.nidx";

            value = GVar.Db.ExecuteScalar(sql).ToString();
            if (value != "")
            {
                recvbl = double.Parse(value);
            }

            return recvbl;
        }

        /// <summary>
        /// 포스 시제 현금입금 Total
        /// </summary>
        /// <param name="_iPosKey"></param>
        /// <returns>double</returns>
        public static double GetPosSiJeTotal(int _iPosKey)
        {
            string sql;

            sql = "";
            // Sums amount over all receipts on any date that has a receipt with this POS close
            // key, not only the receipts carrying the key.
            sql = "SELECT IFNULL(SUM(amount),0) AS cashamount";
            sql += " FROM receive AS a";
            sql += " INNER JOIN";
            sql += " (";
            sql += " SELECT a.dealdate";
            sql += " FROM receive AS a";
            sql += " WHERE";
            sql += " a.pos_close_key = " + _iPosKey.ToString();
            sql += " GROUP BY a.dealdate) AS b ON a.dealdate = b.dealdate";
            sql += " WHERE";
            // 현금거래
            sql += " a.dealtype = 0 ";
            // Keeps dealtype 0, which the existing comment marks as cash, and leaves out input
            // types 10 and 11.
            sql += " AND a.input_type NOT IN(" +
                    10.ToString() + "," +
                    11.ToString() +
                    ")";

            return GMod.ConvertToDouble(GVar.Db.ExecuteScalar(sql));
        }

        /// <summary>
        /// 신용카드 자동계산 
        /// </summary>
        /// <returns></returns>
        public void AutoCRCardRecvAddNew(int nRecvCode, DateTime sInDate, double fTotmoney, double fFee, string sCardCode, string sCardname)
        {
            // Records a card receipt in cashbook: the amount after fees is added to one deposit
            // entry per day and card name, and the fee to one payout entry per day and card. Each
            // entry is linked to the receipt in recv_cashbook. It returns early when the
            // per-office setting or the add-on is off.
            string sql;
            string sCode = "0";

            // 자동정산 신용카드 사용여부
            // 신용카드 사용매출 환경설정에서 설정
            // false 면 자동처리 사용안함
            if (GVar.ConfigDB.GetValue("신용카드자동정산사용_" + GVar.LoginUser.OfficeCodeStr, "False") == "False" || GVar.ConfigDB.AddonAutoCRCardRecv == false)
            {
                return;
            }

            // All three auto-settlement settings must be set. If any is missing, the user is told
            // and nothing is written.
            if (GVar.ConfigDB.GetValue("자동정산_은행", "") == ""
                || GVar.ConfigDB.GetValue("자동정산_입금계정과목", "") == ""
                || GVar.ConfigDB.GetValue("자동정산_수수료계정과목", "") == "")
            {
                MsgBox.ShowError("경비등록화면의 환경설정에서 계정과목을 선택하세요.");
                return;
            }

            long lCardCode;
            // If the code does not parse, lCardCode is 0, so sCardNidx is "0", and the fee part
            // further down is skipped.
            bool bIsCardCode = long.TryParse(sCardCode, out lCardCode);
            string sCardNidx = lCardCode.ToString();

            // A missing card name is looked up from credit_card only when the card code parsed.
            if(sCardname == "" && bIsCardCode == true)
            {
                sql = "SELECT name FROM credit_card WHERE nidx = ";
                sql += sCardNidx;

                sCardname = m_db.ExecuteScalar(sql);
            }

            // The deposit entry for the day is found by date, office, detail equal to the card
            // name, and input1_type 1.
            sql = "SELECT code FROM cashbook";
            sql += " WHERE sdate = '" + sInDate.ToString("yyyy-MM-dd") + "'";
            sql += " AND ocode = " + GVar.LoginUser.OfficeCodeStr;
            sql += " AND detail = '" + EscapeSql(sCardname) + "'";
            sql += " AND input1_type = 1";       // 입금          

            if (m_db.ExecuteScalar(sql) != "")
            {
                sCode = m_db.ExecuteScalar(sql);
            }

            // An existing entry gets the net amount added. For a total of 100,000 with a fee of
            // 2,500, income grows by 97,500.
            if (int.Parse(sCode) > 0)     // 업데이트
            {
                sql = "UPDATE cashbook SET";
                sql += " income = income + " + (fTotmoney - fFee).ToString();
                sql += " WHERE code = " + sCode;

                m_db.ExecuteNonQuery(sql);
            }
            else
            {
                // 경비입력
                sql = "INSERT INTO cashbook";
                // A new deposit entry takes the bank setting as subcode and the deposit account
                // setting as acntcode. Its code is then read back with the same lookup.
                sql += " (ocode, sdate, ctype, subcode, acntcode, detail, income, input1_type, data_created, data_creator";
                sql += ")";
                sql += " VALUES";
                sql += " (";
                sql += GVar.LoginUser.OfficeCodeStr;
                sql += ", '" + sInDate.ToString("yyyy-MM-dd") + "'";
                sql += ", " + 2.ToString();
                sql += ", " + GVar.ConfigDB.GetValue("자동정산_은행", "");
                sql += ", '" + EscapeSql(GVar.ConfigDB.GetValue("자동정산_입금계정과목", "")) + "'";
                sql += ", '" + EscapeSql(sCardname) + "'";
                sql += ", " + (fTotmoney - fFee).ToString();
                sql += ", " + 1.ToString();
                sql += ", NOW()";
                sql += ", " + GVar.LoginUser.UserCode.ToString();
                sql += ")";
                if (m_db.ExecuteNonQuery(sql) > 0)
                {
                    sql = "SELECT code FROM cashbook";
                    sql += " WHERE sdate = '" + sInDate.ToString("yyyy-MM-dd") + "'";
                    sql += " AND ocode = " + GVar.LoginUser.OfficeCodeStr;
                    sql += " AND detail = '" + EscapeSql(sCardname) + "'";
                    sql += " AND input1_type = 1";       // 입금 
                    sCode = m_db.ExecuteScalar(sql);
                }
            }

            // Links the receipt to the deposit entry with input2_type 1. AutoCRCardRecvDel uses
            // this value to know it must subtract from income.
            if (int.Parse(sCode) > 0)
            {
                sql = "INSERT INTO recv_cashbook";
                sql += " (rcode, rpart, cbcode, input2_type, data_created, data_creator)";
                sql += " VALUES (";
                sql += nRecvCode.ToString();
                sql += ", 1";
                sql += ", " + sCode;
                sql += ", 1";
                sql += ", NOW()";
                sql += ", " + GVar.LoginUser.UserCode.ToString();
                sql += ")";

                m_db.ExecuteNonQuery(sql);
            }


            // Without a numeric card code there is no fee entry to key on, so only the deposit
            // part is done.
            if (bIsCardCode == false)
            {
                return;
            }

            sCode = "0";

            // The fee entry is keyed by date, office, the card's nidx as subcode, and input1_type
            // 2.
            sql = "SELECT code FROM cashbook";
            sql += " WHERE sdate = '" + sInDate.ToString("yyyy-MM-dd") + "'";
            sql += " AND ocode = " + GVar.LoginUser.OfficeCodeStr;
            sql += " AND subcode = " + sCardNidx;
            sql += " AND input1_type = 2";       // 출금   

            if (m_db.ExecuteScalar(sql) != "")
            {
                sCode = m_db.ExecuteScalar(sql);
            }

            // An existing fee entry gets the fee added to outlay. A new one uses the fee account
            // setting and an empty detail.
            if (int.Parse(sCode) > 0)
            {
                sql = "UPDATE cashbook SET";
                sql += " outlay = outlay + " + fFee.ToString();
                sql += " WHERE code = " + sCode;

                m_db.ExecuteNonQuery(sql);
            }
            else
            {
                // 경비입력
                sql = "INSERT INTO cashbook";
                sql += " (ocode, sdate, ctype, subcode, acntcode, detail, outlay, input1_type, data_created, data_creator";
                sql += ")";
                sql += " VALUES";
                sql += " (";
                sql += GVar.LoginUser.OfficeCodeStr;
                sql += ", '" + sInDate.ToString("yyyy-MM-dd") + "'";
                sql += ", " + 1.ToString();
                sql += ", " + sCardNidx;
                sql += ", '" + EscapeSql(GVar.ConfigDB.GetValue("자동정산_수수료계정과목", "")) + "'";
                sql += ", ''";
                sql += ", " + fFee.ToString();
                sql += ", " + 2.ToString();
                sql += ", NOW()";
                sql += ", " + GVar.LoginUser.UserCode.ToString();
                sql += ")";

                if (m_db.ExecuteNonQuery(sql) > 0)
                {
                    sql = "SELECT code FROM cashbook";
                    sql += " WHERE sdate = '" + sInDate.ToString("yyyy-MM-dd") + "'";
                    sql += " AND ocode = " + GVar.LoginUser.OfficeCodeStr;
                    sql += " AND subcode = " + sCardNidx;
                    sql += " AND input1_type = 2";       // 출금   

                    sCode = m_db.ExecuteScalar(sql);
                }
            }


            // Links the fee entry with input2_type 2, so the delete path subtracts from outlay.
            if (int.Parse(sCode) > 0)
            {
                sql = "INSERT INTO recv_cashbook";
                sql += " (rcode, rpart, cbcode, input2_type, data_created, data_creator)";
                sql += " VALUES (";
                sql += nRecvCode.ToString();
                sql += ", 1";
                sql += ", " + sCode;
                sql += ", 2";
                sql += ", NOW()";
                sql += ", " + GVar.LoginUser.UserCode.ToString();
                sql += ")";

                m_db.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 신용카드 자동계산 
        /// </summary>
        /// <returns></returns>
        public void AutoCRCardRecvDel(int nRecvCode, double fTotMoney, double fFee)
        {
            string sql;

            // 자동정산 신용카드 사용여부
            // true 면 자동차감 사용
            if (GVar.ConfigDB.GetValue("신용카드자동정산사용_" + GVar.LoginUser.OfficeCodeStr, "False") == "False" || GVar.ConfigDB.AddonAutoCRCardRecv == false)
            {
                return;
            }

            // Reads every cashbook entry linked to this receipt by AutoCRCardRecvAddNew.
            sql = "SELECT cbcode, input2_type FROM recv_cashbook";
            sql += " WHERE rcode = " + nRecvCode.ToString();
            sql += " AND rpart = 1";

            DataTable dt = m_db.GetDataTable(sql);
            if (dt == null)
            {
                return;
            }

            foreach (DataRow dr in dt.Rows)
            {
                // Type 1 is the deposit link. Any other value is treated as the fee link.
                if (dr["input2_type"].ToString() == "1") // 입금
                {
                    sql = "DELETE FROM cashbook";
                    sql += " WHERE code = " + dr["cbcode"].ToString();
                    // OLD 전부차감
                    sql += " AND income <= " + (fTotMoney - fFee).ToString();

                    // If the entry holds no more than this receipt's net amount it is deleted.
                    // Otherwise the net is subtracted. For example, income 150,000 minus net
                    // 97,500 leaves 52,500. The totals passed in must match those used when the
                    // entry was added.
                    if (m_db.ExecuteNonQuery(sql) == 0)
                    {
                        sql = "UPDATE cashbook SET";
                        sql += " income = income - " + (fTotMoney - fFee).ToString();
                        sql += " WHERE code = " + dr["cbcode"].ToString();

                        m_db.ExecuteNonQuery(sql);
                    }
                }
                else
                {
                    sql = "DELETE FROM cashbook";
                    sql += " WHERE code = " + dr["cbcode"].ToString();
                    // OLD 전부차감
                    sql += " AND outlay <= " + fFee.ToString();

                    if (m_db.ExecuteNonQuery(sql) == 0)
                    {
                        sql = "UPDATE cashbook SET";
                        sql += " outlay = outlay - " + fFee.ToString();
                        sql += " WHERE code = " + dr["cbcode"].ToString();

                        m_db.ExecuteNonQuery(sql);
                    }
                }
            }

            // The links are removed after the entries are adjusted.
            sql = "DELETE from recv_cashbook";
            sql += " WHERE rcode = " + nRecvCode.ToString();
            sql += " AND rpart = 1";

            m_db.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 전표번호, 취소, 전일채권, 시재 정보 갱신
        /// </summary>
        /// <returns></returns>
        public void UpdateDeatype(DataRow _dtrow, BizMode _bizmode)
        {
            string sql = string.Empty;
            bool bCheck = false;

            // Each SET part is added only when the row holds a non-default value, and bCheck
            // tracks whether a comma is needed before the next part.
            sql = "UPDATE " + (_bizmode == BizMode.SALE ? RECEIVE_TABLE_NAME : PAYMENT_TABLE_NAME) + " recice SET ";

            // 판매전표 번호
            if (_dtrow["dealnum_recv"] != DBNull.Value)
            {
                // The slip number is quoted and escaped.
                sql += string.Format(" dealnum_recv = '{0}'", EscapeSql(_dtrow["dealnum_recv"].ToString()));
                bCheck = true;
            }

            if (_bizmode == BizMode.SALE)
            {
                // 포스 취소체크
                if (_dtrow["cancel_flag"].ToString() != "0")
                {
                    // The cancel flag, previous balance and close key apply only to receive rows.
                    // They are compared as text against their defaults "0", "-1" and "0".
                    if (bCheck == true)
                    {
                        sql += ", ";
                    }
                    sql += string.Format(" cancel_flag = {0}", _dtrow["cancel_flag"]);
                    bCheck = true;
                }

                // 포스 전일 채권
                if (_dtrow["bf_recvbl_back"].ToString() != "-1")
                {
                    if (bCheck == true)
                    {
                        sql += ", ";
                    }
                    sql += string.Format(" bf_recvbl_back = {0}", _dtrow["bf_recvbl_back"]);
                    bCheck = true;
                }

                // 포스 시재
                if (_dtrow["pos_close_key"].ToString() != "0")
                {
                    if (bCheck == true)
                    {
                        sql += ", ";
                    }
                    sql += string.Format(" pos_close_key = {0}", _dtrow["pos_close_key"]);
                    bCheck = true;
                }
            }

            sql += " WHERE ";
            sql += " nidx = " + (_dtrow["nidx"]).ToString();


            // If no field was added, no statement runs.
            if (bCheck == true)
            {
                m_db.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 매입매출의 해당 전표를 미수액 참조하지 않는 상태로 초기화 한다.
        /// 예) 판매기준의 전표된 항목중이 삭제될 때.
        /// 삭제되므로 다른곳에서 참조하고 있던 dealidx(미수액)에 대해서 null처리 한다
        /// </summary>
        /// <param name="_midx"></param>
        /// <param name="_bizMode"></param>
        /// <returns></returns>
        public bool ClearDealIdx(int _midx, BizMode _bizMode)
        {
            string sql = string.Empty;

            StringBuilder sbp = new StringBuilder();

            if (_bizMode == BizMode.SALE)
            {
                sql = "UPDATE receive SET ";
            }
            else if (_bizMode == BizMode.BUY)
            {
                sql = "UPDATE payment SET ";
            }

            // Sets dealidx to null on every row that references _midx, not on a single row.
            m_db.UpdateAppendN(sbp, "dealidx", null);

            sbp.AppendFormat(" WHERE {0} = {1}", "dealidx", _midx);
            sql += sbp.ToString();

            // 자료갱신
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                // Returns false when no row referenced _midx, as well as when the update fails.
                return false;
            }


            return true;
        }


        /// <summary>
        /// 포스 전일채권 가져오기
        /// </summary>
        /// <returns>true / false</returns>
        public static double GetPosBfRecvbl_Office(int _Key, bool _bMisuYn)
        {
            // 고유사업자 고객 잔액 관리 모드가 아니면 -1
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == false)
            {
                // Without the per-office balance add-on, there is no stored value to read.
                return -1;
            }

            double recvbl = -1;
            string sql = string.Empty;
            string value = string.Empty;

            // Same lookup as GetPosBfRecvbl, reading the per-office column filled by
            // PosBfRecvblUpdate.
            sql = "SELECT a.bf_recvbl_back_office";
            sql += " FROM receive AS a";
            sql += " WHERE";
            if (_bMisuYn == false)
            {
                sql += " a.dealidx = " + _Key.ToString();
            }
            else
            {
                sql += " a.nidx = " + _Key.ToString();
            }
            sql += " ORDER BY a.nidx";

            value = GVar.Db.ExecuteScalar(sql).ToString();
            if (value != "")
            {
                recvbl = double.Parse(value);
            }

            return recvbl;
        }

        #region 조회창

        /// <summary>
        /// 찾기 창 연결 정보
        /// </summary>
        internal class DataFind : Fenvonix.BaseClasses.IFindBox
        {
            /// <summary>
            /// 매개변수를 이용하여 찾기 창을 생성한 후 Window형식으로 반환합니다.
            /// </summary>
            /// <param name="_parms"></param>
            /// <returns>찾기 창 인스턴스</returns>
            public System.Windows.Window GetFindWindow(object _parms)
            {
                // The parameters are passed on unchanged to RecvPaySlipFindWindow.
                return new RecvPaySlipFindWindow(_parms);
            }

            /// <summary>
            /// 찾기 창 호출에 사용할 매개변수를 얻습니다.
            /// </summary>
            /// <returns></returns>
            public BaseClasses.FindWindowParamsBase GetFindParams()
            {
                // Starts the find window with an empty search string.
                return new RecvPaySlipFindWindow.Params(string.Empty);
            }

            /// <summary>
            /// 찾은 자료의 코드와 명칭 정보가 담긴 행에서 코드와 명칭을 얻습니다.
            /// </summary>
            /// <param name="_code">찾은 코드가 반환될 변수</param>
            /// <param name="_name">찾은 명칭이 반환될 변수</param>
            /// <param name="_dtRow">찾은 자료에서 코드와 명칭을 얻어올 행</param>
            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = "";
                _name = "";
            }

            /// <summary>
            /// 전달받은 코드에 해당하는 자료의 명칭
            /// </summary>
            /// <param name="_code"></param>
            /// <param name="_db"></param>
            /// <returns>처리결과 true, false</returns>
            public string GetNameByCode(string _code, Database _db)
            {
                return RecvPayTable.GetName(_code, _db);
            }
        }
        #endregion
    }
}
