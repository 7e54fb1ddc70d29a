/*
 * Maintains credit cards in the credit_card table and keeps a matching customer row in
 * account_cust for each card, linked through card_code. Insert writes the card, takes its
 * generated nidx, then inserts the customer row whose code is derived from that nidx; update and
 * delete touch both tables in the same way. When GVar.ConfigDB.AddonCardBuyReport is set, insert
 * and update also carry an extra set of card-report columns. Validation checks lengths, required
 * fields and a unique card number, and blocks deletion while payment or receive rows point at the
 * card. The nested DataFind class lets a find box search cards and turn a code into a name.
 */
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZalneVia.DB;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Key column nidx is passed to TableBase with the true flag, the same way as the cash-book
    /// table.
    /// </summary>
    class CreditCardTable : TableBase
    {
        #region 테이블 정보
        /// <summary>
        /// 카드번호 허용 범위
        /// </summary>
        public const int CODE_MIN = 1;
        /// <summary>
        /// CODE_MIN and CODE_MAX give the allowed card-number range.
        /// </summary>
        public const int CODE_MAX = 9999;

        /// <summary>
        /// 원본 테이블.
        /// </summary>
        public const string BASE_TABLE = "credit_card";

        /// <summary>
        /// 원본 테이블 일련번호 필드명.
        /// </summary>
        public const string BASE_TABLE_PK = "nidx";
        #endregion

        public CreditCardTable(Database _db)
            : base(_db, BASE_TABLE, BASE_TABLE_PK, true)
        {
        }

        /// <summary>
        /// Inserts the card, stores the generated key in the row, then adds its account_cust row.
        /// If that second insert fails, the card row stays inserted and the method returns false.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
                if(!IsValidInput(SaveMode.ADDNEW, _dtRow))
                    return false;

            string sql = string.Empty;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = string.Format("INSERT INTO {0} (ocode, biztype, name, cardnumber, hidden, remarks, fee, setday, data_created, data_creator, data_updater", BASE_TABLE);
            // The same flag is checked again when values are appended, so the column list and the
            // value list stay the same length.
            if (GVar.ConfigDB.AddonCardBuyReport)
                sql += ", aType, loginType, abCert, abCertPass, abID, abPwd, uIDNum, sToMemo, drive, sbType, resultType, edate, cardcode";
            sql += ") VALUES (";

            // Values follow the column order above, ending with data_created, data_creator and
            // data_updater.
            m_db.InsertAppendN( sqlValue, _dtRow["ocode"] );
            m_db.InsertAppendN( sqlValue, _dtRow["biztype"] );
            m_db.InsertAppendA( sqlValue, _dtRow["name"] );
            m_db.InsertAppendA( sqlValue, _dtRow["cardnumber"] );
            m_db.InsertAppendN( sqlValue, _dtRow["hidden"] );
            m_db.InsertAppendA( sqlValue, _dtRow["remarks"] );
            m_db.InsertAppendN( sqlValue, _dtRow["fee"] );
            m_db.InsertAppendN( sqlValue, _dtRow["setday"] );
            // data_created is set by the database with NOW(), not from the row.
            m_db.InsertAppendN(sqlValue, "NOW()");
            m_db.InsertAppendN( sqlValue, _dtRow["data_creator"] );
            m_db.InsertAppendN( sqlValue, _dtRow["data_updater"] );

            if (GVar.ConfigDB.AddonCardBuyReport)
            {
                m_db.InsertAppendN(sqlValue, _dtRow["aType"]);
                m_db.InsertAppendN(sqlValue, _dtRow["loginType"]);
                m_db.InsertAppendA(sqlValue, _dtRow["abCert"]);
                m_db.InsertAppendA(sqlValue, _dtRow["abCertPass"]);
                m_db.InsertAppendA(sqlValue, _dtRow["abID"]);
                m_db.InsertAppendA(sqlValue, _dtRow["abPwd"]);
                m_db.InsertAppendA(sqlValue, _dtRow["uIDNum"]);
                m_db.InsertAppendA(sqlValue, _dtRow["sToMemo"]);
                m_db.InsertAppendA(sqlValue, _dtRow["drive"]);
                m_db.InsertAppendN(sqlValue, _dtRow["sbType"]);
                m_db.InsertAppendA(sqlValue, _dtRow["resultType"]);
                m_db.InsertAppendA(sqlValue, _dtRow["edate"]);
                m_db.InsertAppendN(sqlValue, _dtRow["cardcode"]);
            }
            sqlValue.Append(")");
            sql += sqlValue.ToString();


            // 쿼리실행
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;


            // INSERT 후 정보 리로드
            int keyValue = m_db.GetLastInsertID();
            // The key must be in the row before InsertAccountCustomerTable runs, because the
            // customer code and card_code are built from it.
            _dtRow[KeyField] = keyValue;

            if(!InsertAccountCustomerTable(_dtRow))
                return false;

            return true;
        }


        /// <summary>
        /// Creates the customer row that stands for the card: the card name becomes co_name, the
        /// card number comp_sn, and ccode_type marks it as a credit card.
        /// </summary>
        private bool InsertAccountCustomerTable(DataRow _dtRow)
        {
            string sql = string.Empty;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = "INSERT INTO account_cust (code, ocode, co_name, comp_sn, biztype, hidden, ccode_type, card_code) VALUES (";

            // The code is XC plus nidx padded to at least four digits, for example nidx 37 gives
            // XC0037 and nidx 12345 gives XC12345.
            m_db.InsertAppendA(sqlValue, string.Format("XC{0:D4}", _dtRow[BASE_TABLE_PK]));
            m_db.InsertAppendN(sqlValue, _dtRow["ocode"]);
            m_db.InsertAppendA(sqlValue, _dtRow["name"]);
            m_db.InsertAppendA(sqlValue, _dtRow["cardnumber"]);
            
            m_db.InsertAppendN(sqlValue, _dtRow["biztype"]);
            m_db.InsertAppendN(sqlValue, _dtRow["hidden"]);
            m_db.InsertAppendN(sqlValue, (int)CustomerCcodeTypeType.CREDIT_CARD);
            m_db.InsertAppendN(sqlValue, _dtRow[BASE_TABLE_PK]);

            sqlValue.Append(")");
            sql += sqlValue.ToString();


            // 쿼리실행
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }


        /// <summary>
        /// Updates the card and then its customer row. It returns true once the card update affects
        /// a row, whatever the account_cust update returns.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
                if (!IsValidInput(SaveMode.EDIT, _dtRow))
                    return false;

            string sql = string.Empty;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = string.Format("UPDATE {0} SET ", BASE_TABLE);

            // 수정전 필드
            m_db.UpdateAppendN( sqlValue, _dtRow, "ocode" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "biztype" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "name" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "cardnumber" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "fee" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "setday" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "hidden" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "remarks" );
            // Only data_updater is written among the audit fields; creation data is never changed
            // here.
            m_db.UpdateAppendN( sqlValue, _dtRow, "data_updater" );

            if (GVar.ConfigDB.AddonCardBuyReport)
            {
                m_db.UpdateAppendN( sqlValue, _dtRow, "aType" );
                m_db.UpdateAppendN( sqlValue, _dtRow, "loginType" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "abCert" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "abCertPass" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "abID" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "abPwd" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "uIDNum" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "sToMemo" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "drive" );
                m_db.UpdateAppendN( sqlValue, _dtRow, "sbType" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "resultType" );
                m_db.UpdateAppendA( sqlValue, _dtRow, "edate" );
                m_db.UpdateAppendN( sqlValue, _dtRow, "cardcode" );
            }

            // Rows are matched on nidx, so the DataRow must already hold the key assigned at
            // insert.
            sqlValue.AppendFormat(" WHERE {0}={1}", BASE_TABLE_PK, _dtRow[BASE_TABLE_PK]);
            sql += sqlValue.ToString();


            // 쿼리실행
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            UpdateAccountCustomerTable(_dtRow);

            return true;
        }


        /// <summary>
        /// Copies the fields the customer row mirrors, renaming name to co_name and cardnumber to
        /// comp_sn, and finds that row by card_code rather than by its own code.
        /// </summary>
        private bool UpdateAccountCustomerTable(DataRow _dtRow)
        {
            string sql = string.Empty;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = "UPDATE account_cust SET ";

            m_db.UpdateAppendN(sqlValue, _dtRow, "ocode");
            m_db.UpdateAppendA(sqlValue, "co_name", _dtRow["name"]);
            m_db.UpdateAppendA(sqlValue, "comp_sn", _dtRow["cardnumber"]);
            m_db.UpdateAppendN(sqlValue, _dtRow, "biztype");
            m_db.UpdateAppendN(sqlValue, _dtRow, "hidden");

            sqlValue.AppendFormat(" WHERE card_code={0}", _dtRow[BASE_TABLE_PK]);
            sql += sqlValue.ToString();


            // 쿼리실행
            if (m_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }


        /// <summary>
        /// The account_cust row is deleted first and its result ignored; a failure is reported only
        /// when the credit_card delete removes no row.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
                if (!IsValidDelete(_code))
                    return false;

            m_db.ExecuteDeleteN("account_cust", "card_code", _code);

            // 삭제
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Checks run in order and stop at the first failure: maximum lengths, then required
        /// biztype and name, then a unique card number checked with the current save mode.
        /// </summary>
        public override bool IsValidInput( SaveMode _saveMode, DataRow _dtRow )
        {
            if( !base.IsValidInput( _saveMode, _dtRow ) )
                return false;

            if( !IsValidCaseMaxLength( "카드명", "name", _dtRow, 50 ) )
                return false;

            if (!IsValidCaseMaxLength("카드번호", "cardnumber", _dtRow, 30))
                return false;

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
                return false;

            if (!IsValidCaseRequired("카드구분", "biztype", _dtRow))
                return false;

            if( !IsValidCaseRequired( "카드명", "name", _dtRow ) )
                return false;

            if (!IsValidCaseUniq("카드번호", "cardnumber", _dtRow, true, true, _saveMode, "", false, false))
                return false;

            return true;
        }


        public override bool IsValidDelete( string _code )
        {
            if( !base.IsValidDelete( _code ) )
                return false;

            // A null code means nothing was selected in the list, so the user is told to choose a
            // row first.
            if (_code == null)
            {
                System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            // Each entry names a table, its column holding the card key, and a display label; a
            // card still referenced by payment or receive rows cannot be deleted.
            string[,] exceptTypeInfo = new string[,]
            {
                {"payment", "card_code", "출금관리"},
                {"receive", "card_code", "입금관리"}
            };

            if (!IsOkForeignKeyChecks(_code, exceptTypeInfo, true))
                return false;

            return true;
        }


        public override DataRow GetNewRow( DataTable _dtTable )
        {
            DataRow dtRow = base.GetNewRow( _dtTable );

            // New cards default to the logged-in user's office.
            dtRow["ocode"] = GVar.LoginUser.OfficeCode;

            return dtRow;
        }

        #region Static 함수들
        /// <summary>
        /// Returns an empty string for a code that is not an integer, without querying; otherwise
        /// reads the card name by nidx.
        /// </summary>
        public static string GetName(string _code, Database _db)
        {
            int code;
            if (!int.TryParse(_code, out code))
                return string.Empty;

            string sql = string.Format("SELECT name FROM {0} WHERE nidx = {1}", BASE_TABLE, code);
            return  _db.ExecuteScalar(sql, false);
        }

        /// <summary>
        /// Combo boxes list cards by name, store nidx as the value and order by nidx.
        /// </summary>
        public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            return new Modules.FillComboBoxUtil.FillComboBoxData()
            {
                TableName = BASE_TABLE,
                ValueField = BASE_TABLE_PK,
                DisplayField = "name",
                SqlOrderBy = BASE_TABLE_PK
            };
        }

        #endregion

        #region 검색창
        /// <summary>
        /// 검색 클래스.
        /// </summary>
        internal class DataFind : BaseClasses.IFindBox
        {
            /// <summary>
            /// Opens the card search window with whatever parameters the find box passes.
            /// </summary>
            public Window GetFindWindow(object _parms)
            {
                return new CreditCardFindWindow(_parms);
            }
            public BaseClasses.FindWindowParamsBase GetFindParams()
            {
                return new CreditCardFindWindow.Params("");
            }
            /// <summary>
            /// Returns the chosen row's nidx as the code and its name as the display text.
            /// </summary>
            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[BASE_TABLE_PK].ToString();
                _name = _dtRow["name"].ToString();
            }
            public string GetNameByCode(string _code, Database _db)
            {
                // Uses the same lookup as GetName, so a non-numeric code yields an empty name.
                return GetName(_code, _db);
            }
        }
        #endregion
    }
}
