/*
 * Maps purchase and sale voucher masters onto buy_m or sale_m. The BizMode given to the
 * constructor picks the master table, its detail table and its payment table. Inserts first
 * reserve a per-day, per-office sequence and build the voucher number, then write the row and read
 * back the generated midx. Single-field updates rewrite companion columns when the date, receipt
 * flag or customer changes. A customer change then moves the voucher's detail total between the
 * two customers' balances, and either reassigns or unlinks the matching payment rows. Query
 * helpers sum detail amounts, find a day's latest voucher and read a voucher's office code.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ZalneVia.DB;
using MjWpfControls;
using System.Data;

namespace Fenvonix.DbObject
{
    class SaleMstTable : TableBase
    {
        /// <summary>
        /// Assigned once in the constructor from the arrays below; readonly, so an instance never
        /// switches tables.
        /// </summary>
        private readonly string TABLE_NAME = null;
        private readonly string TABLE_DET_NAME = null;
        private readonly string TABLE_PAY_NAME = null;
        private const string CODE_FIELD = "midx";
        /// <summary>
        /// Static because the base constructor call cannot use instance fields, so only a static
        /// array can supply the table name there. In all three arrays index 0 holds the buy names
        /// and index 1 the sale names.
        /// </summary>
        private static string[] TABLE_NAMES = new string[2] { "buy_m", "sale_m" };
        private string[] TABLE_DET_NAMES = new string[2] { "buy_d", "sale_d" };
        private string[] TABLE_PAY_NAMES = new string[2] { "payment", "receive" };
        /// <summary>
        /// Chooses the SALE-only columns and checks throughout; this initializer is always
        /// overwritten by the constructor.
        /// </summary>
        private BizMode m_bizMode = BizMode.SALE;

        /// <summary>
        /// 필드명
        /// </summary>
        public static class Fields
        {
            /// <summary>
            /// Uses CODE_FIELD so the exposed key name cannot drift from the one given to the base.
            /// </summary>
            public const string midx = CODE_FIELD;
            public const string dealdate = "dealdate";
            public const string ccode = "ccode";
            public const string ocode = "ocode";
            public const string input_type = "input_type";
            public const string remarks = "remarks";
            public const string data_creator = "data_creator";
            public const string data_updater = "data_updater";
            public const string data_updater_name = "data_updater_name";
        }

        /// <summary>
        /// 전표(_midx) 한 건을 담은 DataTable
        /// </summary>
        public DataTable GetDataTable(string _midx)
        {
            // Fetches the one voucher row by key and returns its owning table, or null when
            // GetDataRow returns null.
            return m_db.GetDataRow(TableName, KeyField, _midx, false)?.Table;
        }

        /// <summary>
        /// (int)_bizMode must be 0 or 1, otherwise the array lookups throw
        /// IndexOutOfRangeException.
        /// </summary>
        public SaleMstTable(Database _db, BizMode _bizMode) : base(_db, TABLE_NAMES[(int)_bizMode], CODE_FIELD, true)
        {
            this.m_bizMode = _bizMode;
            // The same index selects all three names, keeping master, detail and payment tables in
            // the same mode.
            this.TABLE_NAME = TABLE_NAMES[(int)this.m_bizMode];
            this.TABLE_DET_NAME = this.TABLE_DET_NAMES[(int)this.m_bizMode];
            this.TABLE_PAY_NAME = this.TABLE_PAY_NAMES[(int)this.m_bizMode];

        }

        #region 기본함수

        /// <summary>
        /// 새로운 행을정의한 DataTable 행을 돌려줍니다.
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <returns></returns>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            // Adds nothing to the base behaviour.
            return base.GetNewRow(_dtTable);
        }

        /// <summary>
        /// 새로운 행에 넣기전 확인을 합니다.
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // On any failure the method returns false and the row is not accepted; if the INSERT
            // itself fails, AssignDealNum has already written dealseq and dealnum into the row.
            if (_isCheckedValidity == false)
            {
                if (IsValidInput(SaveMode.ADDNEW, _dtRow) == false)
                {
                    return false;
                }
            }

            // Must run before the values are appended, because dealseq and dealnum are read from
            // the row below.
            AssignDealNum(_dtRow);

            //-----------------------------------------------
            // insert 문 생성
            //-----------------------------------------------
            string strSql;
            StringBuilder sbValues = new StringBuilder();
            strSql = "INSERT INTO " + TABLE_NAME + " (dealdate, dealseq, dealnum, ccode, ocode";
            if (m_bizMode == BizMode.SALE)
            {
                // SALE adds five vehicle and charge columns here and car_number at the end. The
                // value list branches on the same mode at the same positions, so buy inserts 12
                // columns and sale inserts 18.
                strSql += ", car_code, km, dlivydate, add_repair_yn, charge_code";
            }
            strSql += ", input_type, receipt_yn, receipt_date, remarks, data_created, data_creator, data_updater";
            if (m_bizMode == BizMode.SALE)
            {
                strSql += ", car_number ";
            }
            strSql += ") VALUES (";
            m_db.InsertAppendD(sbValues, _dtRow["dealdate"]);
            m_db.InsertAppendN(sbValues, _dtRow["dealseq"]);
            m_db.InsertAppendA(sbValues, _dtRow["dealnum"]);
            m_db.InsertAppendN(sbValues, _dtRow["ccode"]);
            m_db.InsertAppendN(sbValues, _dtRow["ocode"]);
            if (m_bizMode == BizMode.SALE)
            {
                m_db.InsertAppendN(sbValues, _dtRow["car_code"]);
                m_db.InsertAppendN(sbValues, _dtRow["km"]);
                m_db.InsertAppendD(sbValues, _dtRow["dlivydate"]);
                m_db.InsertAppendN(sbValues, _dtRow["add_repair_yn"]);
                m_db.InsertAppendN(sbValues, _dtRow["charge_code"]);
            }
            m_db.InsertAppendN(sbValues, _dtRow["input_type"]);
            m_db.InsertAppendN(sbValues, _dtRow["receipt_yn"]);
            m_db.InsertAppendD(sbValues, _dtRow["receipt_date"]);
            m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
            // data_created gets the server's NOW(), while the local row further down gets the
            // client time, so the two can differ slightly.
            m_db.InsertAppendN(sbValues, "NOW()");
            m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);
            if (m_bizMode == BizMode.SALE)
            {
                m_db.InsertAppendA(sbValues, _dtRow["car_number"]);
            }
            sbValues.Append(")");
            strSql += sbValues.ToString();

            //-----------------------------------------------
            // insert 실행행
            //-----------------------------------------------
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            //-----------------------------------------------
            // LastInsertID를 구한다.
            //-----------------------------------------------
            int nLastInsertID = m_db.GetLastInsertID();
            // The generated midx becomes the key that UpdateField captures for its WHERE clause.
            _dtRow[KeyField] = nLastInsertID;

            DateTime nowDateTime = DateTime.Now;
            _dtRow["data_created"] = nowDateTime;
            _dtRow["data_updated"] = nowDateTime;
            _dtRow.AcceptChanges();

            return true;
        }

        // 번호를 생성함
        private void AssignDealNum(DataRow _dtRow)
        {
            // Requires dealdate to hold a DateTime and ocode an int; a DBNull in either makes the
            // casts throw InvalidCastException.
            int dealseq = 0;
            string dealnum = string.Empty;
            DateTime dealdate = (DateTime)_dtRow["dealdate"];
            int nOcode = (int)_dtRow["ocode"];
            string strWhere;
            // GetNextSeq is given this day-and-office filter on dealseq, so the sequence is scoped
            // to one dealdate and one ocode.
            strWhere = string.Format("dealdate = '{0}'", dealdate.ToString("yyyy-MM-dd"));
            strWhere += string.Format(" AND ocode = {0}", nOcode);
            dealseq = m_db.GetNextSeq(TABLE_NAME, "dealseq", strWhere, -1);
            _dtRow["dealseq"] = dealseq;

            // 거래번호 생성 - 등록되는 일자+seq+등록자
            dealnum = dealdate.ToString("yyMMdd") + dealseq.ToString("D4") + string.Format("{0:D2}", _dtRow["data_creator"]);
            // Example: dealseq 7 and data_creator 3 give the six yyMMdd digits, then 0007, then
            // 03, twelve characters in all. D4 and D2 pad but never truncate, so a sequence of
            // 10000 or more lengthens the number.
            _dtRow["dealnum"] = dealnum;
        }

        /// <summary>
        /// Writes one field plus data_updater. Any field name without a case still reaches the SET
        /// clause through the default branch.
        /// </summary>
        public bool UpdateField(DataRow _dtRow, string _fieldName, bool _isCheckedValidity = false, bool _isChangePayCustomer = false)
        {
            if (_isCheckedValidity == false)
            {
                if (IsValidInput(SaveMode.EDIT, _dtRow) == false)
                {
                    return false;
                }
            }

            // Captured before the SET clause is built, so the WHERE clause and UpdateCCodeAfter
            // use the same key.
            int nkey = (int)_dtRow[KeyField];
            int oldCcode = 0;
            // Set for dealdate, receipt_yn and ccode; it makes receipt_yn and receipt_date be
            // rewritten from the row along with the changed field.
            bool useUpdDateQut = false;

            //-----------------------------------------------
            // update 문 생성
            //-----------------------------------------------
            string strSql;
            StringBuilder sbSet = new StringBuilder();
            strSql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            switch (_fieldName)
            {
                case "dealdate":
                    useUpdDateQut = true;
                    m_db.UpdateAppendD(sbSet, _dtRow, _fieldName);

                    // A new date takes a fresh sequence within the new date and office and
                    // rebuilds dealnum. The trailing digits still come from the row's
                    // data_creator, not the current user.
                    AssignDealNum(_dtRow);
                    m_db.UpdateAppendN(sbSet, _dtRow, "dealseq");
                    m_db.UpdateAppendA(sbSet, _dtRow, "dealnum");

                    break;

                case "receipt_yn":
                    useUpdDateQut = true;
                    // receipt_yn adds nothing here; it is written only through the useUpdDateQut
                    // block below, together with receipt_date.
                    break;

                case "ccode":
                    useUpdDateQut = true;
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    // Must be read before AcceptChanges replaces the Original version with the new
                    // value; afterwards the old customer could not be recovered from the row.
                    oldCcode = (int)_dtRow[_fieldName, DataRowVersion.Original];
                    break;

                case "data_updated":
                    m_db.UpdateAppendN(sbSet, "data_updated", "NOW()");
                    break;

                case "ocode":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                case "car_code":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                case "km":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                case "dlivydate":
                    m_db.UpdateAppendD(sbSet, _dtRow, _fieldName);
                    break;

                case "add_repair_yn":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                case "charge_code":
                    m_db.UpdateAppendN(sbSet, _dtRow, _fieldName);
                    break;

                default:
                    // Any other name, such as remarks, dealnum or receipt_date, is written through
                    // UpdateAppendA.
                    m_db.UpdateAppendA(sbSet, _dtRow, _fieldName);
                    break;
            }
            if (useUpdDateQut)
            {
                m_db.UpdateAppendN(sbSet, _dtRow, "receipt_yn");
                m_db.UpdateAppendD(sbSet, _dtRow, "receipt_date");
            }
            m_db.UpdateAppendN(sbSet, _dtRow, "data_updater");
            // Uses nkey as captured above rather than rereading the row.
            sbSet.AppendFormat(" WHERE {0}={1}", KeyField, nkey);
            strSql += sbSet.ToString();

            //-----------------------------------------------
            // update 실행행
            //-----------------------------------------------
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }



            // For data_updated the server wrote NOW(); any other field stamps the local row with
            // the client clock.
            if (_fieldName != "data_updated")
            {
                _dtRow["data_updated"] = DateTime.Now;
            }
            _dtRow.AcceptChanges();

            // 거래처 수정 후 처리
            if (_fieldName == "ccode")
            {
                // Runs only after the voucher row is saved and accepted; its result is not
                // checked, so UpdateField still returns true.
                UpdateCCodeAfter(nkey, oldCcode, (int)_dtRow["ccode"], _isChangePayCustomer);
            }
            
            return true;
        }

        // 거래처 수정 후 처리
        private bool UpdateCCodeAfter(int _midx, int _oldCcode, int _newCcode, bool _isChangePayCustomer)
        {
            // An unchanged customer needs no balance or payment work.
            if (_oldCcode == _newCcode)
            {
                return true;
            }

            // Example: with detail lines totalling 50000, the old customer's balance call gets
            // -50000 and the new customer's gets 50000. Both calls pass 0 as the fifth argument
            // and the voucher's own office code.
            double total = GetTotal(_midx);
            int ocode = GetOcode(_midx);
            CustomersTable.UpdateCurrentBalance(m_db, _oldCcode, total * -1, m_bizMode, 0, ocode);
            CustomersTable.UpdateCurrentBalance(m_db, _newCcode, total, m_bizMode, 0, ocode);

            // Only SALE vouchers with the caller's flag set keep their payments, moved to the new
            // customer; every other case detaches the old customer's payments from this voucher.
            if (_isChangePayCustomer && m_bizMode == BizMode.SALE)
            {
                this.ChangePayCustomer(_midx, _oldCcode, _newCcode);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("UPDATE {0} SET", TABLE_PAY_NAME);
                // dealidx is cleared to null while dealidx2 is reset to 0. data_updated is
                // assigned to itself, so its stored value is kept.
                sb.Append(" dealidx = null");
                sb.Append(", dealidx2 = 0");
                sb.Append(", data_updated = data_updated");
                sb.AppendFormat(" WHERE dealidx = {0}", _midx);
                sb.AppendFormat(" AND ccode = {0}", _oldCcode);
                // Runs on GVar.Db rather than m_db, as ChangePayCustomer also does.
                GVar.Db.ExecuteNonQuery(sb.ToString());
            }

            return true;
        }

        /// <summary>
        /// 거래처 변경시 결제정보의 거래처를 변경함
        /// </summary>
        private int ChangePayCustomer(int _saleMidx, int _oldCcode, int _newCcode)
        {
            string sQuery;

            double payAmtTot = 0;
            double payPointTot = 0;

            // A zero voucher key returns 0 without querying.
            if (_saleMidx == 0)
            {
                return 0;
            }

            // 조회
            sQuery = "select SUM(a.total) AS total, SUM(a.savepoint) AS savepoint";
            // Sums are grouped per accountbook_code and then added up in the loop below. The
            // result is one overall amount and savepoint total for the old customer's payments on
            // this voucher.
            sQuery += string.Format(" from {0} as a", TABLE_PAY_NAME);
            sQuery += string.Format(" where a.dealidx = {0}", _saleMidx);
            sQuery += string.Format(" and a.ccode = {0}", _oldCcode);
            sQuery += " GROUP BY a.accountbook_code";
            DataTable dtTable = GVar.Db.GetDataTable(sQuery, true, false);

            // 존재하지 않으면 처리하지 않음
            if (dtTable == null || dtTable.Rows.Count == 0)
            {
                // With no matching payments, balances and payment rows stay unchanged and 0 is
                // returned.
                return 0;
            }

            // 합계 구함
            for (int i = 0; i < dtTable.Rows.Count; i++)
            {
                DataRow dtRow = dtTable.Rows[i];
                payAmtTot += (double)dtRow["total"];
                payPointTot += (double)dtRow["savepoint"];
            }
            dtTable.Dispose();

            // 결제정보 거래처 수정(연결 돈받은 것은 연결 풀어줌)
            sQuery = string.Format("update {0} set", TABLE_PAY_NAME);
            // dealidx is left as is, so the payments stay on this voucher but move to the new
            // customer; any dealidx2 link is reset to 0.
            sQuery += " ccode = " + _newCcode;
            sQuery += ", dealidx2 = 0";
            sQuery += ", data_updater = " + GVar.LoginUser.UserCode;
            sQuery += string.Format(" where dealidx = {0}", _saleMidx);
            sQuery += string.Format(" and ccode = {0}", _oldCcode);
            int nRet = GVar.Db.ExecuteNonQuery(sQuery);

            // 잔액 업데이트
            if (payAmtTot != 0)
            {
                // Example: payments of 30000 with 300 points give the old customer +30000 and -300
                // points, and the new customer -30000 with 0 points. This is the opposite sign of
                // the voucher total moved in UpdateCCodeAfter. The whole block is skipped when the
                // amount total is 0, even if points were found.
                int ocode = this.GetOcode(_saleMidx);
                CustomersTable.UpdateCurrentBalance(GVar.Db, _oldCcode, payAmtTot, m_bizMode, payPointTot * -1, ocode);
                CustomersTable.UpdateCurrentBalance(GVar.Db, _newCcode, payAmtTot * -1, m_bizMode, 0, ocode);
            }

            // Returns the number of payment rows updated, not a success flag; UpdateCCodeAfter
            // ignores it.
            return nRet;
        }

        /// <summary>
        /// 레코드 업데이트 시간만 변경
        /// </summary>
        public bool UpdateDataTimeOnly(int _midx, int _updateUser)
        {
            // Stamps data_updated with the server's NOW() and records the given user, touching no
            // other column; returns false when ExecuteNonQuery reports no row.
            string strSql;
            StringBuilder sbSet = new StringBuilder();
            strSql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendN(sbSet, "data_updated", "NOW()");
            m_db.UpdateAppendN(sbSet, "data_updater", _updateUser);
            sbSet.AppendFormat(" WHERE {0}={1}", KeyField, _midx);
            strSql += sbSet.ToString();

            //-----------------------------------------------
            // update 실행행
            //-----------------------------------------------
            if (m_db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 행의 자료를 삭제하기전 확인을 합니다.
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            // Deletes the master by key whatever its details hold and issues no payment update,
            // unlike DeleteEmptyMaster. A count of zero or less shows a message box and returns
            // false.
            if (_isCheckedValidity == false)
            {
                if (IsValidDelete(_code) == false) return false;
            }

            //-----------------------------------------------
            // delete 문 생성
            //-----------------------------------------------
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // Base checks run first, then each check stops at its first failure. Both modes
            // require dealdate, ccode and ocode, and SALE also requires car_code. On insert,
            // dealnum is only filled in by AssignDealNum after this validation, so its
            // 30-character limit applies to what the row held before numbering.
            if (base.IsValidInput(_saveMode, _dtRow) == false) return false;

            // 거래일자
            if (IsValidCaseRequired("거래일자", "dealdate", _dtRow) == false) return false;

            if (this.m_bizMode == BizMode.SALE)
            {
                // 판매시
                if (IsValidCaseRequired("고객", "ccode", _dtRow) == false) return false;
                if (IsValidCaseRequired("차량", "car_code", _dtRow) == false) return false;
            }
            else
            {
                // 구매시

                if (IsValidCaseRequired("거래처", "ccode", _dtRow) == false) return false;
            }

            // 사업장
            if (IsValidCaseRequired("사업장", "ocode", _dtRow) == false) return false;
            // 거래번호
            if (IsValidCaseMaxLength("거래번호(영수증번호)", "dealnum", _dtRow, 30) == false) return false;
            // 비고
            if (IsValidCaseMaxLength("전표비고", "remarks", _dtRow, 500) == false) return false;

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (base.IsValidDelete(_code) == false) return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Master 삭제시 Detail에 자료가 하나도 없으면 Master도 삭제 후 결제정보의 연결삭제
        /// </summary>
        /// <param name="_midx"></param>
        public bool DeleteEmptyMaster(int _midx)
        {
            // 디테일 0건 일때 마스터 삭제
            string strWhere = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx,
                                            this.TABLE_DET_NAME);
            // Zero affected rows means detail rows still exist or the key is absent. In that case
            // the method returns false and leaves payment rows untouched.
            if (m_db.ExecuteNonQuery(strWhere) <= 0)
            {
                return false;
            }

            // 결제정보 거래번호 NULL설정
            StringBuilder sb = new StringBuilder();
            // Payments whose dealidx pointed at the deleted voucher lose that link; the affected
            // count is ignored.
            sb.AppendFormat("UPDATE {0}", TABLE_PAY_NAME);
            sb.Append(" SET dealidx = NULL");
            sb.AppendFormat(" WHERE dealidx = {0}", _midx);
            m_db.ExecuteNonQuery(sb.ToString());

            // 결제정보 연결된 거래번호 0설정
            sb.Clear();
            // A second pass resets dealidx2 references to the same voucher to 0, not NULL.
            sb.AppendFormat("UPDATE {0}", TABLE_PAY_NAME);
            sb.Append(" SET dealidx2 = 0");
            sb.AppendFormat(" WHERE dealidx2 = {0}", _midx);
            m_db.ExecuteNonQuery(sb.ToString());

            return true;
        }

        /// <summary>
        /// POS마감키 업데이트
        /// </summary>
        public void PosCloseKeyUpdate(int _Key)        
        {
            // 마감 키 구해옴
            string sQuery = string.Empty;
            // ifnull turns an empty result into 0, so the scalar always parses; 0 means the
            // logged-in user has no workshift row at this office, and nothing is written.
            sQuery = "select ifnull(max(code),0) as closekey from workshift";
            sQuery += " where ";
            sQuery += " regucode = " + GVar.LoginUser.UserCode;
            sQuery += " and ocode = " + GVar.LoginUser.OfficeCode;

            int EndKey = int.Parse(GVar.Db.ExecuteScalar(sQuery, false).ToString());
            if (EndKey == 0)
            {
                return;
            }

            // 마감 키 업데이트
            sQuery = string.Empty;
            // The table is written as sale_m whatever this instance's BizMode, and _Key is used as
            // a sale_m midx.
            sQuery = " update sale_m set ";
            sQuery += " pos_close_key = " + EndKey;
            sQuery += " where ";
            sQuery += " midx = " + _Key;

            GVar.Db.ExecuteNonQuery(sQuery);
        }

        /// <summary>
        /// 총합계-공급가액+세액 합계
        /// </summary>
        /// <param name="_midx"></param>
        /// <returns></returns>
        public double GetTotalAmount(int _midx)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendFormat("SELECT SUM(tot_amt) FROM {0}", TABLE_DET_NAME);
            sbQuery.AppendFormat(" WHERE midx={0}", _midx);

            // SUM over no detail rows yields NULL, so 0 is returned; otherwise the result is cast
            // to double, so the column must come back as a double.
            object result = m_db.ExecuteScalarObject(sbQuery.ToString());
            if (result == null || result == DBNull.Value)
            {
                return 0;
            }

            return (double)result;
        }

        /// <summary>
        /// 총합계-포인트 합계
        /// </summary>
        /// <param name="_midx"></param>
        /// <returns></returns>
        public double GetTotalPoint(int _midx)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendFormat("SELECT SUM(savepoint) FROM {0}", TABLE_DET_NAME);
            sbQuery.AppendFormat(" WHERE midx={0}", _midx);

            // Same pattern as GetTotalAmount, applied to savepoint.
            object result = m_db.ExecuteScalarObject(sbQuery.ToString());
            if (result == null || result == DBNull.Value)
            {
                return 0;
            }

            return (double)result;
        }

        /// <summary>
        /// 총합계
        /// </summary>
        /// <param name="_midx"></param>
        /// <returns></returns>
        public double GetTotal(int _midx)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendFormat("SELECT SUM(tot_amt) FROM {0}", TABLE_DET_NAME);
            sbQuery.AppendFormat(" WHERE midx={0}", _midx);

            // Same sum as GetTotalAmount, read through GetDataRow instead of a scalar;
            // UpdateCCodeAfter uses it as the amount moved between customers.
            DataRow dtRow = m_db.GetDataRow(sbQuery.ToString());
            if (dtRow == null || dtRow[0] == DBNull.Value)
            {
                return 0;
            }

            return (double)dtRow[0];
        }

        /// <summary>
        /// 당일 DB의 거래번호를 구함
        /// </summary>
        /// <param name="_dealDate"></param>
        /// <returns></returns>
        public int GetDayMidx(DateTime _dealDate, int _ccode, int _ocode)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendFormat("SELECT MAX(midx) FROM {0}", TABLE_NAME);
            sbQuery.AppendFormat(" WHERE dealdate = '{0}'", _dealDate.ToString("yyyy-MM-dd"));
            sbQuery.AppendFormat(" AND ccode = {0}", _ccode);
            sbQuery.AppendFormat(" AND ocode = {0}", _ocode);

            // The highest midx for this date, customer and office is returned, with the date
            // matched as yyyy-MM-dd text; 0 when no voucher exists.
            object result = m_db.ExecuteScalarObject(sbQuery.ToString());
            if (result == null || result == DBNull.Value)
            {
                return 0;
            }

            return (int)result;
        }

        /// <summary>
        /// 전표의 사업장 가져옴
        /// </summary>
        /// <param name="_midx"></param>
        /// <returns></returns>
        public int GetOcode(int _midx)
        {
            // -1 is returned when no master row has this midx.
            int rtnOcode = -1;

            string queryStr = "SELECT *";
            queryStr += " FROM " + TABLE_NAME;
            queryStr += string.Format(" WHERE midx = {0}", _midx);
            DataRow sRow = m_db.GetDataRow(queryStr);
            if (sRow != null)
            {
                rtnOcode = GMod.ConvertToInt(sRow["ocode"]);
            }

            return rtnOcode;
        }

        /// <summary>
        /// Static counterpart for callers without an instance. It indexes the static TABLE_NAMES,
        /// so _bizMode must again cast to 0 or 1.
        /// </summary>
        public static int GetOcode(Database _db, BizMode _bizMode, int _midx)
        {
            int rtnOcode = -1;

            string queryStr = "SELECT *";
            queryStr += " FROM " + SaleMstTable.TABLE_NAMES[(int)_bizMode];
            queryStr += string.Format(" WHERE midx = {0}", _midx);
            DataRow sRow = _db.GetDataRow(queryStr);
            if (sRow != null)
            {
                rtnOcode = GMod.ConvertToInt(sRow["ocode"]);
            }

            return rtnOcode;
        }
    }
}
