/*
 * Reads and writes detail rows of either buy_d or sale_d, chosen by the BizMode given to the
 * constructor, and keeps the tables that depend on each row in step. Each write enters through the
 * InsertRow, UpdateRow or DeleteRow override, which hands off to a sale or a buy variant. That
 * variant builds SQL text with the Database append helpers and runs it. It then moves the ccode
 * balance through CustomersTable and, for buy rows, stock through StockCurrentTable, by the row's
 * full amount or by its change. In sale mode each detail row also owns preset part rows in
 * sale_d_prod, which are expanded from fix_preset_set on insert or when fcode changes, and
 * reversed on delete. Updates write a before/after pair into the mode's log table, and buy mode
 * keeps the origin_midx/origin_seq links of other rows pointing at the right seq when rows are
 * inserted mid-list or reordered.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using ZalneVia.DB;
using MjWpfControls;

namespace Fenvonix.DbObject {
    /// <summary>
    /// Each instance is bound to one BizMode for its whole life, and every table name it touches is
    /// fixed in the constructor. midx and seq are handed to the base class as the two key columns.
    /// The base's KeyField and KeyField2 are used alongside the MAST_CODE and DET_SEQ constants
    /// throughout.
    /// </summary>
    internal class SaleDetTable : TableBase {
        /// <summary>
        /// When true, WriteDeletedLog and WriteUpdatedLog return true at once without writing a log
        /// row. The constructor starts it as false.
        /// </summary>
        public bool IsSkipLog { get; set; }
        /// <summary>
        /// Same value as TABLE_NAMES[(int)mode]. The SQL built here uses both this field and the
        /// base TableName for the detail table.
        /// </summary>
        private readonly string TABLE_NAME;
        private readonly string MST_TABLE_NAME;
        private readonly string LOG_TABLE_NAME;
        /// <summary>
        /// Buy mode leaves this empty. The sale_d_prod joins and inserts that read it are only
        /// meaningful for a sale-mode instance.
        /// </summary>
        private readonly string PSET_TABLE_NAME;
        /// <summary>
        /// The constructor indexes this array with (int)BizMode. A mode value outside 0..1 throws
        /// IndexOutOfRangeException before any field is set.
        /// </summary>
        private static string[] TABLE_NAMES = {"buy_d", "sale_d"};
        private const string MAST_CODE = "midx";
        private const string DET_SEQ = "seq";
        /// <summary>
        /// Drives every sale/buy branch in this class. It never changes after construction.
        /// </summary>
        private BizMode m_bizMode;
        /// <summary>
        /// Set to false when an insert finds that its master midx no longer exists, and to true
        /// when the master is found. This lets a caller tell that failure apart from other false
        /// results of InsertRow_Sale and InsertRow_Buy.
        /// </summary>
        public bool m_bChkNewRow = true;

        /// <summary>
        /// 필드명
        /// </summary>
        public static class Fields
        {
            /// <summary>
            /// midx and seq reuse the private key constants, so Fields and DetColumn cannot drift
            /// from the names used as keys.
            /// </summary>
            public const string midx = MAST_CODE;
            public const string seq = DET_SEQ;
            public const string pcode = "pcode";
            public const string pname = "pname";
            public const string pnorm = "pnorm";
            public const string qty = "qty";
            public const string price = "price";
            public const string sup_amt = "sup_amt";
            public const string vat = "vat";
            public const string dc = "dc";
            public const string tot_amt = "tot_amt";
            public const string tax_type = "tax_type";
            public const string scode = "scode";
            public const string charge_code = "charge_code";
            public const string remarks = "remarks";
            public const string taxno = "taxno";
            public const string slip_type = "slip_type";
            public const string input_type = "input_type";
            public const string data_created = "data_created";
            public const string data_creator = "data_creator";
            public const string data_updated = "data_updated";
            public const string data_updater = "data_updater";
        }

        /// <summary>
        /// 저장된 행들 사이에 끼워 넣고 아직 저장하지 않은 빈 행(행삽입 중)이 있는지
        /// </summary>
        public bool IsExistEmptyRow(DataTable _dtTable)
        {
            // Deleted and Detached rows are filtered out before IsMidInsertedRow sees them,
            // because the current values of a Deleted row cannot be read. An empty table gives
            // false.
            return _dtTable.Rows.Cast<DataRow>().Any(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && IsMidInsertedRow(r));
        }

        /// <summary>
        /// 저장된 행들 사이에 끼워 넣고 아직 저장하지 않은 빈 행을 모두 지운다 (끝의 입력 행은 남는다)
        /// </summary>
        public void DeleteAllEmptyRows(DataTable _dtTable)
        {
            // ToList fixes the matches first, because removing rows while enumerating the Rows
            // collection would throw. Rows.Remove drops a row outright instead of marking it
            // Deleted, so no DELETE is ever issued for these rows.
            foreach (DataRow row in _dtTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && IsMidInsertedRow(r)).ToList())
                _dtTable.Rows.Remove(row);
        }

        /// <summary>
        /// The master, log and preset table names are derived from the mode, not passed in. A new
        /// BizMode value would need a branch here and in TABLE_NAMES.
        /// </summary>
        public SaleDetTable(Database _db, BizMode _bizMode)
            : base(_db, TABLE_NAMES[(int) _bizMode], MAST_CODE, true, DET_SEQ, true) {
            this.m_bizMode = _bizMode;
            this.TABLE_NAME = TABLE_NAMES[(int) this.m_bizMode];
            this.MST_TABLE_NAME = (this.m_bizMode == BizMode.BUY) ? "buy_m" : "sale_m";
            this.LOG_TABLE_NAME = (this.m_bizMode == BizMode.BUY) ? "buy_log" : "sale_log";
            // Only sale mode has preset part rows, so buy mode gets no preset table.
            this.PSET_TABLE_NAME = (this.m_bizMode == BizMode.BUY) ? "" : "sale_d_prod";
            this.IsSkipLog = false;
        }

        #region event
        public event EventHandler<DataRowEvent> DataEvent;
        #endregion

        #region Event args
        public class DataRowEvent : EventArgs {
            public DataRowEvent() {
            }
        }
        #endregion

        #region Subroutine
        /// <summary>
        /// Runs the side effects of an insert after the detail row has been saved and accepted. It
        /// adds tot_amt to the ccode balance unless bTableInsert is set. For buy it adds qty to
        /// stock; for sale it expands the fcode's presets into sale_d_prod. mstRow must be non-null
        /// and carry int midx, ccode and ocode, and dtrow's seq is the value the caller just
        /// stored.
        /// </summary>
        private void InsertRow(DataRow dtrow, DataRow mstRow, bool bPointUse, bool bTableInsert = false, bool _bAfterYn = false, bool _bInsertProd = true) {
            var midx = (int) mstRow[MAST_CODE];
            var ccode = (int) mstRow["ccode"];
            var seq = (int) dtrow[DET_SEQ];
            var ocode = (int) mstRow["ocode"];
            var storehouse_code_to = -1;
            var storehouse_code_from = -1;

            // 거래처 잔액 업데이트
            if (!bTableInsert) {
                // The full tot_amt is applied as a positive change. DeleteRow_Sale and
                // DeleteRow_BUY apply tot_amt * -1 to undo it, so insert and delete cancel out.
                CustomersTable.UpdateCurrentBalance(this.m_db, ccode, (double) dtrow["tot_amt"], this.m_bizMode, 0, ocode);
            }

            // 재고 업데이트
            bool bIsBusiUnM = false;

            if (this.m_bizMode == BizMode.BUY) {
                var pcode = (int) dtrow["pcode"];
                var storehouse_code = (int) dtrow["scode"];
                var qty = (double) dtrow["qty"];
                // The stored qty is passed as the stock change, so a return row, whose qty
                // validation forces negative, lowers stock by that amount. Example: qty 5 adds 5
                // at scode; qty -2 removes 2.
                StockCurrentTable.UpdateQty(this.m_db, pcode, qty, storehouse_code, ocode, bIsBusiUnM, _bAfterYn, storehouse_code_to, storehouse_code_from, -1);
            } else {
                var fcode = (int) dtrow["fcode"];
                // Sale rows carry no scode column in InsertRow_Sale, so preset parts are booked
                // against the logged-in user's storehouse instead.
                var storehouse_code = GVar.LoginUser.StoreHouseCode;
                // InsertRow_Sale passes false here when the public InsertRow received { master,
                // false }. The detail row is then saved with no preset parts and no matching stock
                // or balance changes for them.
                if (_bInsertProd) {
					InsertFixProd(midx, seq, fcode, ocode, storehouse_code, GVar.Db, bIsBusiUnM);
				}
            }

            RepairInsert(mstRow, dtrow, this.m_db);
        }

        /// <summary>
        /// _parm is either the master DataRow itself or an object[] holding { master row, bool
        /// insertProd }. With the array form and a false flag, the preset part expansion is
        /// skipped. It returns the result of the sale or buy insert.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false) {
            DataRow dtRowMaster = null;
            bool _bInsertProd = true;
            var _dtRowArray = _parm as object[];
            if (_dtRowArray != null && _dtRowArray.Length >= 2) {
                dtRowMaster = _dtRowArray[0] as DataRow;
                // Unboxing throws InvalidCastException if the second element is not a bool.
                _bInsertProd = (bool) _dtRowArray[1];
            } else {
                var row = _parm as DataRow;
                if (row != null) dtRowMaster = row;
            }

            if (this.m_bizMode == BizMode.SALE) {
                // Only the sale path takes the insertProd flag, because only sale rows expand
                // presets.
                return this.InsertRow_Sale(_dtRow, dtRowMaster, _isCheckedValidity, _isCreatedTime, _bInsertProd);
            } else {
                return this.InsertRow_Buy(_dtRow, dtRowMaster, _isCheckedValidity, _isCreatedTime);
            }
        }

        /// <summary>
        /// Steps are: validate, pick seq, adjust for a mid-list insert, build the INSERT, confirm
        /// the master still exists, run it, write the new seq and timestamps back to the row, then
        /// apply side effects. Any false return before the ExecuteNonQuery leaves the database
        /// unchanged by this method, apart from the InsertMidRow step.
        /// </summary>
        public bool InsertRow_Sale(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false, bool _isInsertProd = true) {
            // Callers that have already validated pass true to skip a second IsValidInput pass.
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            // The public InsertRow has already unpacked the array form, so only a DataRow is
            // expected here.
            var dtRowMaster = _parm as DataRow;
            var sbCommand = new StringBuilder();

            // midx키 컬럼 추가여부
            bool isMid = this.IsMidInsertedRow(_dtRow);

            // 신규 입력 순번 구하기
            var seqNew = this.GetNewDtlSeq(_dtRow,"","");
            // A non-positive seq from GetNewDtlSeq stops the insert before anything is written.
            if (seqNew <= 0) return false;

            // buy_d, sale_d 테이블에 입력
            bool bPointUse = false;

            // 관련 자료 입력
            if (isMid) {
                // Runs only for a row flagged by IsMidInsertedRow, and before this row's INSERT.
                // Whatever it changes around seqNew is therefore in place when the row is written.
                this.InsertMidRow(seqNew, _dtRow, 1);
            }

            // 자료 입력
            sbCommand.Clear();
            // The column list is built in the same order as the values appended to sbCommand
            // below. Any column added or removed has to change in both places. Sale rows store
            // fcode/fname/fcomment, completedate and acdntat, and no pcode, qty or scode.
            var strSql = string.Format("INSERT INTO {0} ", this.TABLE_NAME);
            strSql += "(";
            strSql += "midx, seq, slip_type, input_type";
            strSql += ", fcode, fname, fcomment";
            strSql += ", tax_type, price, sup_amt, vat, dc, tot_amt, charge_code";
            strSql += ", remarks";
            // taxno is listed only when it is non-null and above zero, and the value append below
            // uses the same test so the counts match. Example: DBNull or 0 omits both; 7 adds
            // both. The (int) cast needs an int column.
            if (_dtRow["taxno"] != DBNull.Value && (int)_dtRow["taxno"] > 0)
                strSql += ", taxno";
            strSql += ", completedate, acdntat";
            strSql += ", data_created, data_creator, data_updater";
            strSql += ") VALUES (";

            // Values are appended one per column in exactly the column-list order, with seqNew in
            // place of the row's own seq.
            this.m_db.InsertAppendN(sbCommand, _dtRow[MAST_CODE]);
            this.m_db.InsertAppendN(sbCommand, seqNew);
            this.m_db.InsertAppendN(sbCommand, _dtRow["slip_type"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["input_type"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["fcode"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["fname"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["fcomment"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["tax_type"]);

            this.m_db.InsertAppendN(sbCommand, _dtRow["price"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["sup_amt"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["vat"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["dc"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["tot_amt"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["charge_code"]);

            this.m_db.InsertAppendA(sbCommand, _dtRow["remarks"]);
            if (_dtRow["taxno"] != DBNull.Value && (int)_dtRow["taxno"] > 0)
                this.m_db.InsertAppendN(sbCommand, _dtRow["taxno"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["completedate"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["acdntat"]);

            // With _isCreatedTime the row's own data_created is kept and reformatted to yyyy-MM-dd
            // HH:mm:ss. Otherwise the literal text NOW() goes through the N append so the server
            // supplies the time.
            if (_isCreatedTime)
                this.m_db.InsertAppendA(sbCommand, Convert.ToDateTime(_dtRow["data_created"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
            else
                this.m_db.InsertAppendN(sbCommand, "NOW()");
            this.m_db.InsertAppendN(sbCommand, _dtRow["data_creator"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["data_updater"]);
            sbCommand.Append(")");
            strSql += sbCommand.ToString();

            string sTable = string.Empty;
            sTable = "sale_m";

            // Checks the master on GVar.Db just before running the INSERT. A count of 0 shows a
            // message, clears m_bChkNewRow and returns false without inserting.
            var iMidxCheck = Convert.ToInt32(GVar.Db.ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE midx = {1}", sTable, _dtRow[MAST_CODE]), false));
            if (iMidxCheck <= 0)
            {
                MessageBox.Show("이미 삭제된 전표번호입니다.");
                m_bChkNewRow = false;
                return false;
            }
            else
                m_bChkNewRow = true;

            // Zero affected rows returns false before the row is changed locally and before any
            // balance, stock or preset updates.
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            // The row takes the seq actually used, which can differ from what it held. The side
            // effects below read it back.
            _dtRow[KeyField2] = seqNew;
            // The local timestamps come from the client clock, while the stored data_created may
            // be server NOW() or the row's own value. The two can differ slightly.
            DateTime dTimeNow = DateTime.Now;
            _dtRow["data_created"] = dTimeNow;
            _dtRow["data_updated"] = dTimeNow;
            // After AcceptChanges the saved values become the Original version. UpdateRow_Sale and
            // UpdateRow_Buy later compare against that version for deltas and logging.
            _dtRow.AcceptChanges();
            
            // bTableInsert is false, so the ccode balance is always adjusted on this path.
            this.InsertRow(_dtRow, dtRowMaster, bPointUse, false, false, _isInsertProd);

            return true;
        }
        
        /// <summary>
        /// Same sequence as InsertRow_Sale, with buy columns, and a shift of origin links when the
        /// row is inserted mid-list.
        /// </summary>
        public bool InsertRow_Buy(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            var dtRowMaster = _parm as DataRow;

            var sbCommand = new StringBuilder();
            string strSql;
            bool bPointUse = false;

            // midx키 컬럼 추가여부
            bool isMid = this.IsMidInsertedRow(_dtRow);

            // 신규 입력 순번 구하기
            var seqNew = this.GetNewDtlSeq(_dtRow,"","");
            if (seqNew <= 0) return false;

            // 관련 자료 입력
            if (isMid) {
                this.InsertMidRow(seqNew, _dtRow, 1);

                // 원거래 순번 업데이트(순번 재배열에 의한 순번변경에 대응)
                sbCommand.Clear();
                // Rows of this table that point at this midx through origin_midx, with origin_seq
                // at or above seqNew, get origin_seq + 1. They keep pointing at the same source
                // rows. Example: seqNew 3 turns origin_seq 3 and 5 into 4 and 6 and leaves 2
                // alone.
                strSql = string.Format("UPDATE {0} SET ", this.TableName);
                this.m_db.UpdateAppendN(sbCommand, "origin_seq", "origin_seq + 1");
                sbCommand.AppendFormat(" WHERE {0}={1} AND {2}>={3}", "origin_midx", (int) _dtRow[KeyField], "origin_seq", seqNew);
                strSql += sbCommand.ToString();
                // Only a negative result is a failure; zero rows affected just means nothing
                // points at this master.
                if (this.m_db.ExecuteNonQuery(strSql) < 0) return false;
            }

            // 자료 입력
            sbCommand.Clear();
            // Buy rows store pcode/pname/pnorm/punit, qty, scode and the origin_midx/origin_seq
            // link. The values below follow this order.
            strSql = string.Format("INSERT INTO {0} ", this.TABLE_NAME);
            strSql += "(";
            strSql += "midx, seq, slip_type, input_type";
            strSql += ", pcode, pname, pnorm, punit, qty, scode";
            strSql += ", tax_type, price, sup_amt, vat, dc, tot_amt, charge_code";
            strSql += ", remarks, origin_midx, origin_seq";
            if (_dtRow["taxno"] != DBNull.Value && (int)_dtRow["taxno"] > 0)
                strSql += ", taxno";
            strSql += ", data_created, data_creator, data_updater";
            strSql += ") VALUES (";

            this.m_db.InsertAppendN(sbCommand, _dtRow[MAST_CODE]);
            this.m_db.InsertAppendN(sbCommand, seqNew);
            this.m_db.InsertAppendN(sbCommand, _dtRow["slip_type"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["input_type"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["pcode"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["pname"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["pnorm"]);
            this.m_db.InsertAppendA(sbCommand, _dtRow["punit"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["qty"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["scode"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["tax_type"]);

            this.m_db.InsertAppendN(sbCommand, _dtRow["price"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["sup_amt"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["vat"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["dc"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["tot_amt"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["charge_code"]);

            this.m_db.InsertAppendA(sbCommand, _dtRow["remarks"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["origin_midx"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["origin_seq"]);
            if (_dtRow["taxno"] != DBNull.Value && (int)_dtRow["taxno"] > 0)
                this.m_db.InsertAppendN(sbCommand, _dtRow["taxno"]);

            if (_isCreatedTime)
                this.m_db.InsertAppendA(sbCommand, Convert.ToDateTime(_dtRow["data_created"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
            else
                this.m_db.InsertAppendN(sbCommand, "NOW()");
            this.m_db.InsertAppendN(sbCommand, _dtRow["data_creator"]);
            this.m_db.InsertAppendN(sbCommand, _dtRow["data_updater"]);
            sbCommand.Append(")");
            strSql += sbCommand.ToString();

            string sTable = string.Empty;
            sTable = "buy_m";

            // Same master existence check as the sale path, against buy_m.
            var iMidxCheck = Convert.ToInt32(GVar.Db.ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE midx = {1}", sTable, _dtRow[MAST_CODE]), false));
            if (iMidxCheck <= 0)
            {
                MessageBox.Show("이미 삭제된 전표번호입니다.");
                m_bChkNewRow = false;
                return false;
            }
            else
                m_bChkNewRow = true;

            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRow[KeyField2] = seqNew;
            DateTime dTimeNow = DateTime.Now;
            _dtRow["data_created"] = dTimeNow;
            _dtRow["data_updated"] = dTimeNow;
            _dtRow.AcceptChanges();

            // Buy mode does not pass the preset flag; the buy branch of the private InsertRow
            // updates stock directly instead.
            this.InsertRow(_dtRow, dtRowMaster, bPointUse, false, false);
 
            return true;
        }

        /// <summary>
        /// It returns the result of the sale or buy update.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE) {
            if (this.m_bizMode == BizMode.SALE) {
                return this.UpdateRow_Sale(_dtRow, _parm, _isCheckedValidity, _dataInputPath);
            } else {
                return this.UpdateRow_Buy(_dtRow, _parm, _isCheckedValidity, _dataInputPath);
            }
        }

        /// <summary>
        /// Needs a row with an Original version, that is a row loaded or accepted earlier. Reading
        /// Original on a freshly added row throws VersionNotFoundException. Original fcode and
        /// tot_amt are captured before AcceptChanges wipes them.
        /// </summary>
        public bool UpdateRow_Sale(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE) {
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            var dtRowMaster = _parm as DataRow;
            var fcode_old = (int) _dtRow["fcode", DataRowVersion.Original];
            var tot_amt_old = (double) _dtRow["tot_amt", DataRowVersion.Original];
            var tot_vat_old = (double) _dtRow["vat", DataRowVersion.Original];
            var slip_type_old = Convert.ToSByte(_dtRow["slip_type", DataRowVersion.Original]);
            // Keys come from current values, and the WHERE matches on them. Moving a row to
            // another midx has to go through UpdateMidx.
            var midx = (int) _dtRow[KeyField];
            var seq = (int) _dtRow[KeyField2];

            string DetTableName = this.TABLE_NAME;

            string strSql;
            var sbCommand = new StringBuilder();

            // 수정
            strSql = string.Format("UPDATE {0} SET ", DetTableName);
            // Each UpdateAppend call takes the column's current value from _dtRow. Key columns,
            // data_created and data_creator are not rewritten.
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "slip_type");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "fcode");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "fname");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "fcomment");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "price");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "sup_amt");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "vat");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "dc");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "tot_amt");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "tax_type");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "charge_code");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "remarks");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "completedate");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "acdntat");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "data_updater");
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, midx, KeyField2, _dtRow[KeyField2]);
            strSql += sbCommand.ToString();
            // If no row matched, this returns before logging, balance or preset changes.
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRow["data_updated"] = DateTime.Now;
            // Logging has to run before AcceptChanges. WriteUpdatedLog finds changes by comparing
            // the Current and Original versions, which are equal once changes are accepted.
            this.WriteUpdatedLog(dtRowMaster, _dtRow, -1, _dataInputPath);
            _dtRow.AcceptChanges();

            // 재고 업데이트
            var ccode = (int) dtRowMaster["ccode"];
            var fcode = (int) _dtRow["fcode"];
            var ocode = (int) dtRowMaster["ocode"];
            var vat_new = (double) _dtRow["vat"];
            var slip_type_new = Convert.ToSByte(_dtRow["slip_type"]);
            // Only the difference reaches the balance. Example: tot_amt 10000 edited to 12000 adds
            // 2000; edited to 7000 adds -3000.
            var tot_amt_delta = (double) _dtRow["tot_amt"] - tot_amt_old;
            CustomersTable.UpdateCurrentBalance(this.m_db, ccode, tot_amt_delta, this.m_bizMode, 0, ocode);

            // 다른품목으로 전환시 고정자료의 폐기 및 재생성처리
            if (fcode_old != fcode) {
                ChangedFixProd(midx, seq, fcode, this.m_db, true);
            }
            RepairInsert(dtRowMaster, _dtRow, this.m_db);

            return true;
        }

        /// <summary>
        /// Same flow as UpdateRow_Sale, plus stock moves, which depend on whether pcode or scode
        /// changed. Original pcode, scode and qty have to be read before AcceptChanges.
        /// </summary>
        public bool UpdateRow_Buy(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE) {
            if (!_isCheckedValidity && !this.IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            var dtRowMaster = _parm as DataRow;
            var pcode_old = (int) _dtRow["pcode", DataRowVersion.Original];
            var scode_old = (int) _dtRow["scode", DataRowVersion.Original];
            var qty_old = (double) _dtRow["qty", DataRowVersion.Original];
            var tot_amt_old = (double) _dtRow["tot_amt", DataRowVersion.Original];
            var tot_vat_old = (double) _dtRow["vat", DataRowVersion.Original];
            var slip_type_old = (SaleType) Convert.ToSByte(_dtRow["slip_type", DataRowVersion.Original]);
            var midx = (int)_dtRow[KeyField];

            string DetTableName = this.TABLE_NAME;

            string strSql;
            var sbCommand = new StringBuilder();

            // 수정
            strSql = string.Format("UPDATE {0} SET ", DetTableName);
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "slip_type");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "pcode");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "pname");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "pnorm");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "punit");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "qty");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "price");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "sup_amt");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "vat");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "dc");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "tot_amt");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "tax_type");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "scode");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "charge_code");
            this.m_db.UpdateAppendA(sbCommand, _dtRow, "remarks");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "origin_midx");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "origin_seq");
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "data_updater");
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, midx, KeyField2, _dtRow[KeyField2]);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRow["data_updated"] = DateTime.Now;
            this.WriteUpdatedLog(dtRowMaster, _dtRow, -1, _dataInputPath);
            _dtRow.AcceptChanges();

            // 재고 업데이트
            var ccode = (int) dtRowMaster["ccode"];
            var pcode = (int) _dtRow["pcode"];
            var scode = (int) _dtRow["scode"];
            var ocode = (int) dtRowMaster["ocode"];
            var qty = (double) _dtRow["qty"];
            // Example: qty 5 edited to 8 gives qty_delta 3; 5 edited to 2 gives -3.
            var qty_delta = qty - qty_old;
            var vat_new = (double) _dtRow["vat"];
            var slip_type_new = (SaleType) Convert.ToSByte(_dtRow["slip_type"]);
            var tot_amt_delta = (double) _dtRow["tot_amt"] - tot_amt_old;
            CustomersTable.UpdateCurrentBalance(this.m_db, ccode, tot_amt_delta, this.m_bizMode, 0, ocode);
            // When part and storehouse are unchanged, every slip-type branch applies qty_delta to
            // that same pcode/scode pair. Example: Discard row -2 edited to -5 applies -3.
            if (pcode == pcode_old && scode == scode_old) {
                if (slip_type_old != SaleType.Discard && slip_type_new != SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty_delta, scode, ocode, false);
                }
                else if (slip_type_old == SaleType.Discard && slip_type_new != SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty_delta, scode, ocode, false);
                } else if (slip_type_old != SaleType.Discard && slip_type_new == SaleType.Discard) {
                    // A row becoming Discard applies the quantity delta like the other types, as
                    // its stock follows the stored qty (negative for a discard).
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_delta, scode_old, ocode, false);
                } else {
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_delta, scode_old, ocode, false);
                }
            }
            else {
                // When part or storehouse changed, each branch takes the whole old qty off the old
                // pair and books the whole new qty on the new pair. Example: pcode A qty 5 in
                // store 1 changed to pcode B qty 4 in store 2 gives A/1 -5 and B/2 +4.
                if (slip_type_old != SaleType.Discard && slip_type_new != SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_old * -1d, scode_old, ocode, false);
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty, scode, ocode, false);
                }
                else if (slip_type_old == SaleType.Discard && slip_type_new != SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_old * -1d, scode_old, ocode, false);
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty, scode, ocode, false);
                }
                else if (slip_type_old != SaleType.Discard && slip_type_new == SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_old * -1d, scode_old, ocode, false);
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty, scode, ocode, false);
                }
                else if (slip_type_old == SaleType.Discard && slip_type_new == SaleType.Discard) {
                    StockCurrentTable.UpdateQty(this.m_db, pcode_old, qty_old * -1d, scode_old, ocode, false);
                    StockCurrentTable.UpdateQty(this.m_db, pcode, qty, scode, ocode, false);
                }
            }
            // Runs last, after the stock and balance moves.
            RepairInsert(dtRowMaster, _dtRow, this.m_db);

            return true;
        }

        // 전표변경처리
        public bool UpdateMidx(DataRow _dtRowMstlog, DataRow _dtRowDet, ref int _toSeq, DataInputPath _dataInputPath = DataInputPath.NONE) {
            var oldMidx = (int) _dtRowDet[MAST_CODE, DataRowVersion.Original];
            var oldDetSeq = (int) _dtRowDet[DET_SEQ, DataRowVersion.Original];
            var toMidx = (int) _dtRowDet[MAST_CODE];
            bool bNewSeq = false;

            string strSql;
            var sbCommand = new StringBuilder();

            // 신규 순번 구하기
            if (_toSeq <= 0) {
                var whereClause = string.Format("{0} = {1}", KeyField, toMidx);
                // The seq is computed against the target midx, not the old one, so it cannot clash
                // with rows already under the destination.
                _toSeq = this.m_db.GetNextSeq(this.TableName, KeyField2, whereClause, -1); // +
                bNewSeq = true;
            }

            // 수정
            sbCommand = new StringBuilder();
            strSql = string.Format("UPDATE {0} SET ", this.TABLE_NAME);
            this.m_db.UpdateAppendN(sbCommand, MAST_CODE, toMidx);
            this.m_db.UpdateAppendN(sbCommand, DET_SEQ, _toSeq);
            this.m_db.UpdateAppendN(sbCommand, _dtRowDet, "data_updater");
            // The WHERE uses the old keys, because the stored row still has them when this UPDATE
            // runs.
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, oldMidx, KeyField2, oldDetSeq);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRowDet["data_updated"] = DateTime.Now;
            // The row picks up the seq actually written, so it matches the database.
            if (bNewSeq || (int) _dtRowDet[DET_SEQ] != _toSeq) _dtRowDet[DET_SEQ] = _toSeq;
            // Logging is optional and runs before AcceptChanges. _toSeq is passed as the
            // after-image seq so the log records the new position.
            if (_dtRowMstlog != null)
                this.WriteUpdatedLog(_dtRowMstlog, _dtRowDet, _toSeq, _dataInputPath);
            _dtRowDet.AcceptChanges();

            return true;
        }

        // 전체품목 수정을 위한 품목 업데이트
        public bool UpdateAllRows(int midx, string fieldName, DataRow _dtRow) {
            string strSql;
            var sbCommand = new StringBuilder();

            // 수정
            strSql = string.Format("UPDATE {0} SET ", this.TABLE_NAME);
            this.m_db.UpdateAppendA(sbCommand, _dtRow, fieldName);
            this.m_db.UpdateAppendN(sbCommand, _dtRow, "data_updater");
            sbCommand.AppendFormat(" WHERE {0}={1}", KeyField, midx);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRow["data_updated"] = DateTime.Now;

            return true;
        }

        // 수정자만 업데이트
        public bool UpdateRowUpdater(DataRow _dtRowDet) {
            string strSql;
            var sbCommand = new StringBuilder();

            // 수정
            strSql = string.Format("UPDATE {0} SET ", this.TABLE_NAME);
            this.m_db.UpdateAppendN(sbCommand, _dtRowDet, "data_updater");
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, _dtRowDet[KeyField], KeyField2,
                _dtRowDet[KeyField2]);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRowDet["data_updated"] = DateTime.Now;
            _dtRowDet.AcceptChanges();

            return true;
        }

        /// <summary>
        /// The server sets data_updated with NOW(), while the local row takes the client clock. The
        /// two values can differ.
        /// </summary>
        public bool UpdateRowUpdated(DataRow _dtRowDet) {
            string strSql;
            var sbCommand = new StringBuilder();

            // 수정
            strSql = string.Format("UPDATE {0} SET ", this.TABLE_NAME);
            this.m_db.UpdateAppendN(sbCommand, "data_updated", "NOW()");
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, _dtRowDet[KeyField], KeyField2,
                _dtRowDet[KeyField2]);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRowDet["data_updated"] = DateTime.Now;
            _dtRowDet.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Returns false as soon as the chosen variant fails.
        /// </summary>
        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            if (this.m_bizMode == BizMode.SALE)
            {
                if (!this.DeleteRow_Sale(_mastCode, _detSeq, _isCheckedValidity)) return false;
            }
            else
            {
                if (!this.DeleteRow_BUY(_mastCode, _detSeq, _isCheckedValidity)) return false;
            }

            return true;
        }

        /// <summary>
        /// Reads ccode, ocode and tot_amt before deleting, because they cannot be read once the row
        /// is gone. If the join finds no row, they stay 0 and the balance call at the end passes
        /// ccode 0 and an amount of 0.
        /// </summary>
        public bool DeleteRow_Sale(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            // Two arguments bind to the two-parameter IsValidDelete overload, since C# prefers a
            // candidate that needs no default arguments.
            if (!_isCheckedValidity && !this.IsValidDelete(_mastCode, _detSeq)) return false;

            var ccode = 0;
            var ocode = 0; 
            var tot_amt_old = 0d;

            // 수정여부 확인 및 기존데이터 수집
            var sbCommand = new StringBuilder();
            sbCommand.Append("SELECT m.ccode, m.ocode");
            sbCommand.Append(", d.fcode, d.tot_amt");
            sbCommand.AppendFormat(" FROM {0} m", this.MST_TABLE_NAME);
            sbCommand.AppendFormat(" INNER JOIN {0} d ON m.{1} = d.{1}", this.TABLE_NAME, KeyField);
            sbCommand.AppendFormat(" WHERE d.{0} = {1} AND d.{2} = {3}", KeyField, GMod.ConvertToInt(_mastCode), KeyField2, GMod.ConvertToInt(_detSeq));

            var row = this.m_db.GetDataRow(sbCommand.ToString());
            if (row != null) {
                ccode = (int) row["ccode"];
                ocode = (int) row["ocode"];
                tot_amt_old = (double) row["tot_amt"];
            }

            var iMidx = GMod.ConvertToInt(_mastCode);
            var iDetSeq = GMod.ConvertToInt(_detSeq);

            // Runs before the detail row is deleted. DeleteFixProd checks that the detail row
            // exists and joins through sale_d, so after the delete it would return false and leave
            // the parts and their stock untouched.
            DeleteFixProd(iMidx, iDetSeq, this.m_db, _isCheckedValidity);

            // 자료 삭제
            if (this.m_db.ExecuteDeleteN(this.TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0) {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
            // The negated tot_amt undoes the positive amount added when the row was inserted.
            CustomersTable.UpdateCurrentBalance(this.m_db, ccode, tot_amt_old * -1, this.m_bizMode, 0, ocode);

            return true;
        }

        /// <summary>
        /// Same shape as DeleteRow_Sale, with stock reversal instead of preset removal. The join
        /// requires a product_m row for pcode; without one, nothing is found and all values stay at
        /// their 0 defaults.
        /// </summary>
        public bool DeleteRow_BUY(string _mastCode, string _detSeq, bool _isCheckedValidity = false) {
            if (!_isCheckedValidity && !this.IsValidDelete(_mastCode, _detSeq)) return false;

            var ccode = 0;
            var ocode = 0;
            var pcode = 0;
            var qty_old = 0d;
            var tot_amt_old = 0d;
            var scode = 0;
            int iLuNo = -1;
            int iSeq = -1;

            // 수정여부 확인 및 기존데이터 수집
            var sbCommand = new StringBuilder();
            sbCommand.Append("SELECT m.ccode, m.ocode");
            sbCommand.Append(", d.slip_type, d.pcode, d.qty, d.tot_amt, d.scode");
            sbCommand.AppendFormat(" FROM {0} m", this.MST_TABLE_NAME);
            sbCommand.AppendFormat(" INNER JOIN {0} d ON m.{1} = d.{1}", this.TABLE_NAME, KeyField);
            sbCommand.AppendFormat(" INNER JOIN product_m p ON d.pcode = p.code", this.TABLE_NAME, KeyField);
            sbCommand.AppendFormat(" WHERE d.{0} = {1} AND d.{2} = {3}", KeyField, GMod.ConvertToInt(_mastCode), KeyField2, GMod.ConvertToInt(_detSeq));

            var row = this.m_db.GetDataRow(sbCommand.ToString());
            if (row != null) {
                ccode = (int) row["ccode"];
                ocode = (int) row["ocode"];
                pcode = (int) row["pcode"];
                qty_old = (double) row["qty"];
                tot_amt_old = (double) row["tot_amt"];
                scode = (int) row["scode"];
                iLuNo = -1;
                iSeq = -1;
                var slipType = Convert.ToSByte(row["slip_type"]);
            }

            // 자료 삭제
            if (this.m_db.ExecuteDeleteN(this.TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0) {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            CustomersTable.UpdateCurrentBalance(this.m_db, ccode, tot_amt_old * -1, this.m_bizMode, 0, ocode);
            // The negated stored qty reverses the insert. Example: qty 5 removes 5 from scode; a
            // return row with qty -2 adds 2 back.
            StockCurrentTable.UpdateQty(this.m_db, pcode, qty_old * -1, scode, ocode, false, false, iLuNo, iSeq, -1);

            return true;
        }
        #endregion

        #region Mutil DataRow CUD Event
        public class DataRowEvent_Mutil : EventArgs {
            public int m_Key { get; set; }
            public DataRowEvent_Mutil(int _Key) 
            {
                this.m_Key = _Key;
            }
            
        }
        public event EventHandler<DataRowEvent_Mutil> DataEvent_Mutil;

        #endregion
        #region Mutil subroutin
        /// <summary>
        /// Reverses only the stock effect of one detail row; it does not delete or change any table
        /// row. dtrow must carry ccode, ocode, pcode, qty, tot_amt, scode, set_yn, slip_type and
        /// acnt_stat, plus savepoint when this instance is in sale mode.
        /// </summary>
        public void DeleteRow_Mutil(Database _db, DataRow dtrow, BizMode _BizMode)
        {
            var ccode = 0;
            var ocode = 0;
            var pcode = 0;
            var qty_old = 0d;
            var tot_amt_old = 0d;
            var scode = 0;
            var savepoint = 0d;
            var bIsSet = false;
            SaleType slipType = SaleType.Normal;
            int iSaleMidx = -1; 
            int iSaleSeq = -1;

            ccode = (int)dtrow["ccode"];
            ocode = (int)dtrow["ocode"];
            pcode = (int)dtrow["pcode"];
            qty_old = (double)dtrow["qty"];
            tot_amt_old = (double)dtrow["tot_amt"];
            scode = (int)dtrow["scode"];
            if (m_bizMode == BizMode.SALE) { savepoint = (double)dtrow["savepoint"]; };
            // A non-zero set_yn marks the row as a set, and no stock is moved for it.
            if (Convert.ToSByte(dtrow["set_yn"]) != 0)
            {
                bIsSet = true;
            }
            else
            {
                bIsSet = false;
            }
            slipType = (SaleType)Convert.ToSByte(dtrow["slip_type"]);
            var acntStat = Convert.ToSByte(dtrow["acnt_stat"]);

            if (!bIsSet)
            {
                if (_BizMode == BizMode.BUY)
                {
                    // Buy reversal takes the qty off, matching the +qty booked when the row was
                    // inserted.
                    StockCurrentTable.UpdateQty(_db, pcode, qty_old * -1, scode, ocode, true, false, iSaleMidx, iSaleSeq, -1);
                }
                else
                {
                    // Sale reversal adds qty back, except for Discard rows, which are skipped.
                    // Example: qty 3 adds 3 at scode.
                    if (slipType != SaleType.Discard )
                    {
                        StockCurrentTable.UpdateQty(_db, pcode, qty_old, scode, ocode, true, false, iSaleMidx, iSaleSeq, -1);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Base checks run first; IsValidInputBase applies the detail rules only if they pass.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow) {
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;
            return IsValidInputBase(_saveMode, _dtRow);
        }
        /// <summary>
        /// Failures from the IsValidCase helpers and from the business rules here return false. The
        /// business rules also set LastInvalidErrCode and LastInvalidErrMessage.
        /// </summary>
        public bool IsValidInputBase(SaveMode _saveMode, DataRow _dtRow) {
            // 코드 필드 값의 적합성
            if (this.m_bizMode == BizMode.SALE) {
                // Sale rows require fcode and buy rows require pcode. Only one of the two is
                // checked per mode.
                if (!this.IsValidCaseRequired("정비코드", "fcode", _dtRow)) return false;
            }
            else {
                if (!this.IsValidCaseRequired("부품코드", "pcode", _dtRow)) return false;
            }

            // 문자 길이
            if (this.m_bizMode == BizMode.SALE) {
                // Limits are 100 and 200 for sale names and comments, 100 each for buy pname and
                // pnorm, and 500 for remarks in both modes.
                if (!this.IsValidCaseMaxLength("정비명", "fname", _dtRow, 100)) return false;
                if (!this.IsValidCaseMaxLength("정비내용", "fcomment", _dtRow, 200)) return false;
            }
            else {
                if (!this.IsValidCaseMaxLength("부품명", "pname", _dtRow, 100)) return false;
                if (!this.IsValidCaseMaxLength("부품규격", "pnorm", _dtRow, 100)) return false;
            }
            if (!this.IsValidCaseMaxLength("비고", "remarks", _dtRow, 500)) return false;

            // 숫자 범위
            // 매입, 매출 0원이 될 수 있으므로 0원 범위로 검사하지 않음.
            if (this.m_bizMode != BizMode.SALE)
                if (!this.IsValidCaseRange("수량", "qty", _dtRow, -999999999, 999999999)) return false;
            // Ranges are symmetric around zero, so negative price and tot_amt are allowed. qty is
            // range-checked only in buy mode.
            if (!this.IsValidCaseRange("단가", "price", _dtRow, -999999999999, 999999999999)) return false;
            if (!this.IsValidCaseRange("합계금액", "tot_amt", _dtRow, -999999999999, 999999999999)) return false;

            // 업무 규칙
            if (this.m_bizMode != BizMode.SALE) {
                // In buy mode a row whose slip_type falls in ReturnCategory must have negative
                // qty. Example: -3 passes, while 0 and 2 fail.
                var slTypeCategory = GMod.GetSaleTypesCategory((SaleType) Convert.ToSByte(_dtRow["slip_type"]));
                var qty = (double) _dtRow["qty"];
                if (slTypeCategory == SaleTypesCategory.ReturnCategory && qty >= 0) {
                    this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                    this.LastInvalidErrMessage = string.Format("반품/폐기 자료의 수량은 음수(-)만 가능합니다.");
                    return false;
                }
            }
            // Adding a row has no rules beyond those above; the EDIT rules need Original values.
            if (_saveMode == SaveMode.ADDNEW) {
            } else if (_saveMode == SaveMode.EDIT) {
                if (this.m_bizMode != BizMode.SALE) {
                    var slTypeCategory = GMod.GetSaleTypesCategory((SaleType) Convert.ToSByte(_dtRow["slip_type"]));
                    var qty = (double) _dtRow["qty"];
                    // Original pcode and qty are read here, so this branch needs a row with an
                    // Original version.
                    var origPcode = (int) _dtRow["pcode", DataRowVersion.Original];
                    var origQty = (double) _dtRow["qty", DataRowVersion.Original];
                    // When pcode changes, it is refused if the row is a return, or if any row of
                    // this table links to it through origin_midx/origin_seq.
                    if ((int) _dtRow["pcode"] != origPcode) {
                        if (slTypeCategory == SaleTypesCategory.ReturnCategory) {
                            this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                            this.LastInvalidErrMessage = string.Format("반품/폐기 자료는 원전표와 연결되어 있기 때문에 부품을 변경할 수 없습니다.");
                            return false;
                        }
                        var dr = this.m_db.GetDataRow(string.Format("SELECT midx, seq FROM {0} WHERE origin_midx = {1} AND origin_seq = {2}", this.TABLE_NAME, _dtRow[MAST_CODE], _dtRow[DET_SEQ]));
                        if (dr != null) {
                            this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                            this.LastInvalidErrMessage = string.Format("반품/폐기와 연결된 자료이므로 삭제 또는 수정을 할 수 없습니다.\n(반품 전표번호:{0} 순번:{1})", dr[MAST_CODE], dr[DET_SEQ]);
                            return false;
                        }
                    }

                    if (origQty != qty) {
                        // A return row being made more negative must not exceed what the source
                        // row still has. ret_qty is the negated sum of every return linked to the
                        // source, this row's old qty included. The new remainder is qty(source) -
                        // ret_qty + (qty - origQty). Example: source 10, returns -2 and -5 give
                        // ret_qty 7; editing -2 to -6 gives 10 - 7 - 4 = -1, which is rejected.
                        if (slTypeCategory == SaleTypesCategory.ReturnCategory && origQty > qty) {
                            var sbCommand = new StringBuilder();
                            sbCommand.Append("SELECT d.qty, SUM(d2.qty) * -1 AS ret_qty");
                            sbCommand.AppendFormat(" FROM {0} d", this.TABLE_NAME);
                            sbCommand.AppendFormat(" INNER JOIN {0} d2 ON d.midx = d2.origin_midx AND d.seq = d2.origin_seq", this.TABLE_NAME);
                            sbCommand.AppendFormat(" WHERE d.midx = {0} AND d.seq = {1}", _dtRow["origin_midx"], _dtRow["origin_seq"]);
                            sbCommand.AppendFormat(" GROUP BY d.qty");
                            var retRow = GVar.Db.GetDataRow(sbCommand.ToString());
                            if (retRow != null) {
                                if (((double) retRow["qty"]) - (double) retRow["ret_qty"] + (qty - origQty) < 0) {
                                    this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                                    this.LastInvalidErrMessage = string.Format("반품수량이 원정비건의 정비수량을 초과하였습니다.\n(한 정비건에 대해 여러건의 반품이 있을 수 있습니다.)\n원정비 수량: {0}\n반품 총수량: {1}", (double) retRow["qty"], (double) retRow["ret_qty"] + ((qty - origQty) * -1));
                                    // The table behind the DataRow from GetDataRow is disposed on
                                    // both the reject path and the pass path.
                                    retRow.Table.Dispose();
                                    return false;
                                }
                                retRow.Table.Dispose();
                            }
                        } else if (slTypeCategory == SaleTypesCategory.PurchaseCategory && origQty > qty && origQty >= 0) {
                            var sbCommand = new StringBuilder();
                            sbCommand.Append("SELECT SUM(d.qty) * -1 AS ret_qty");
                            sbCommand.AppendFormat(" FROM {0} d", this.TABLE_NAME);
                            sbCommand.AppendFormat(" WHERE d.origin_midx = {0} AND d.origin_seq = {1}", _dtRow[MAST_CODE], _dtRow[DET_SEQ]);
                            var retVal = GVar.Db.ExecuteScalarObject(sbCommand.ToString());
                            if (retVal != null && retVal != DBNull.Value && (qty - (double) retVal < 0)) {
                                this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                                this.LastInvalidErrMessage = string.Format("정비수량이 반품수량보다 적습니다.\n먼저 연결된 반품건을 수정해야 됩니다.\n정비 수량: {0}\n반품 수량: {1}", qty, (double) retVal);
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Checks the master through the base class, then, in buy mode, refuses deletion of a row
        /// that any other row links to through origin_midx/origin_seq. The exception is when
        /// ConfigDB.AddonChangeReturnDate is on.
        /// </summary>
        public override bool IsValidDelete(string _mastCode, string _detCode) {
            if (!base.IsValidDelete(_mastCode)) return false;
            if (this.m_bizMode == BizMode.BUY) {
                var dr = this.m_db.GetDataRow(string.Format("SELECT midx, seq FROM {0} WHERE origin_midx = {1} AND origin_seq = {2}", this.TABLE_NAME, GMod.ConvertToInt(_mastCode), GMod.ConvertToInt(_detCode)));
                if (dr != null && !GVar.ConfigDB.AddonChangeReturnDate) {
                    this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                    this.LastInvalidErrMessage = string.Format("취소와 연결된 자료이므로 삭제 또는 수정을 할 수 없습니다.\n(취소 전표번호:{0} 순번:{1})", dr[MAST_CODE], dr[DET_SEQ]);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Like the two-argument overload, except that updateMode 0 refuses a linked row even when
        /// AddonChangeReturnDate is on. A non-zero updateMode allows it only when the flag is on.
        /// </summary>
        public override bool IsValidDelete(string _mastCode, string _detCode, int updateMode = 0) {
            if (!base.IsValidDelete(_mastCode)) return false;
            if (this.m_bizMode == BizMode.BUY) {
                var dr = this.m_db.GetDataRow(string.Format("SELECT midx, seq FROM {0} WHERE origin_midx = {1} AND origin_seq = {2}", this.TABLE_NAME, GMod.ConvertToInt(_mastCode), GMod.ConvertToInt(_detCode)));
                if (dr != null) {
                    if (updateMode == 0 || !GVar.ConfigDB.AddonChangeReturnDate) {
                        this.LastInvalidErrCode = InvalidErrorType.BUSINESS_RULE_ERR;
                        this.LastInvalidErrMessage = string.Format("취소와 연결된 자료이므로 삭제 또는 수정을 할 수 없습니다.\n(취소 전표번호:{0} 순번:{1})", dr[MAST_CODE], dr[DET_SEQ]);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// -1 is passed as the insert position to the positional overload.
        /// </summary>
        public override DataRow GetNewRow(DataTable _dtTable) {
            return GetNewRow(_dtTable, -1);
        }
        public override DataRow GetNewRow(DataTable _dtTable, int _insertPos) {
            var newRow = base.GetNewRow(_dtTable, _insertPos);
            // slip_type is boxed as sbyte to match the column. taxno and tax_type start as DBNull,
            // so an untouched row skips the taxno column in both INSERTs.
            newRow["slip_type"] = (sbyte) 0;
            newRow["taxno"] = DBNull.Value;
            newRow["tax_type"] = DBNull.Value;
            return newRow;
        }
        /// <summary>
        /// Writes one row to the mode's log table with part 2, against the 0 and 1 used by
        /// WriteUpdatedLog's before/after pair. _bAutoYn is stored in autodelyn as 1 or 0. The
        /// master must have a non-null data_created, because it is cast to DateTime.
        /// </summary>
        public bool WriteDeletedLog(DataRow _dtRowMst, DataRow _dtRowDet, bool _bAutoYn = false, DataInputPath _dataInputPath = DataInputPath.NONE) {
            if (this.IsSkipLog) return true;

            var iLogAuto = 0;
            if (_bAutoYn) {
                iLogAuto = 1;
            }

            // 원장 로그 입력
            string strSql;
            var sbCommand = new StringBuilder();
            strSql = string.Format("INSERT INTO {0} (part, midx, seq, dealdate, ocode, ccode", this.LOG_TABLE_NAME);
            // The column list and the values below branch on mode in the same way. Sale logs
            // car_code and fcode, buy logs scode, pcode, pnorm and qty.
            if (this.m_bizMode == BizMode.SALE) {
                strSql += ", car_code, fcode";
            }
            else {
                strSql += ", scode, pcode, pnorm, qty";
            }
            strSql += ", price, sup_amt, vat, dc, tot_amt, pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator, autodelyn, slip_data_created, slip_data_creator, remarks, input_type";
            strSql += ") VALUES (";
            this.m_db.InsertAppendN(sbCommand, 2);
            this.m_db.InsertAppendN(sbCommand, _dtRowMst[MAST_CODE]);
            this.m_db.InsertAppendN(sbCommand, _dtRowDet[DET_SEQ]);
            this.m_db.InsertAppendD(sbCommand, _dtRowMst["dealdate"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowMst["ocode"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowMst["ccode"]);
            if (this.m_bizMode == BizMode.SALE) {
                this.m_db.InsertAppendN(sbCommand, _dtRowMst["car_code"]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["fcode"]);
            }
            else {
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["scode"]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["pcode"]);
                this.m_db.InsertAppendA(sbCommand, _dtRowDet["pnorm"]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["qty"]);
            }
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["price"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["sup_amt"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["vat"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["dc"]);
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["tot_amt"]);
            // Machine details come from GVar.MyPC and the login user from GVar.LoginUser, not from
            // the row.
            this.m_db.InsertAppendA(sbCommand, GVar.MyPC.MacAddress);
            this.m_db.InsertAppendA(sbCommand, GVar.MyPC.ExternalIPAddress);
            this.m_db.InsertAppendA(sbCommand, GVar.MyPC.MyComputerName);
            this.m_db.InsertAppendA(sbCommand, GVar.AppVer);
            this.m_db.InsertAppendN(sbCommand, 20);
            this.m_db.InsertAppendN(sbCommand, "NOW()");
            this.m_db.InsertAppendN(sbCommand, GVar.LoginUser.UserCode);
            this.m_db.InsertAppendN(sbCommand, iLogAuto);
            this.m_db.InsertAppendA(sbCommand, ((DateTime) _dtRowMst["data_created"]).ToString("yyyy-MM-dd HH:mm:ss"));
            this.m_db.InsertAppendN(sbCommand, _dtRowDet["data_creator"]);
            this.m_db.InsertAppendA(sbCommand, _dtRowDet["remarks"]);
            // The DataInputPath enum is stored as its integer value.
            this.m_db.InsertAppendN(sbCommand, System.Convert.ToInt32(_dataInputPath));
            sbCommand.Append(")");
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;

            return true;
        }
        /// <summary>
        /// Writes nothing unless a tracked column differs between the Current and Original
        /// versions. Master columns midx, dealdate, ocode and ccode are checked only when the
        /// master row is Modified. The mode's detail columns are checked only when the detail row
        /// is Modified. Changes only to other columns, such as slip_type, tax_type or charge_code,
        /// return true with no log. The master must not be an Added row, because its Original
        /// version is read.
        /// </summary>
        public bool WriteUpdatedLog(DataRow _dtRowMst, DataRow _dtRowDet, int _newSeq = -1, DataInputPath _dataInputPath = DataInputPath.NONE) {
            if (this.IsSkipLog) return true;

            bool bChgExists = false;
            // 원장로그 확인
            if (_dtRowMst.RowState == DataRowState.Modified) {
                var mstColName = new string[] {MAST_CODE, "dealdate", "ocode", "ccode"};
                for (var i = 0; i < mstColName.Length; i++) {
                    // Equals compares the boxed values, so DBNull against DBNull counts as equal
                    // and DBNull against a value counts as a change.
                    if (!_dtRowMst[mstColName[i], DataRowVersion.Current].Equals(_dtRowMst[mstColName[i], DataRowVersion.Original])) {
                        bChgExists = true;
                        break;
                    }
                }
            }
            if (!bChgExists && _dtRowDet.RowState == DataRowState.Modified) {
                var detColName = (m_bizMode == BizMode.SALE) ? new string[] {"fcode", "price", "sup_amt", "vat", "dc", "tot_amt", "remarks", "fcomment"} : new string[] {"scode", "pcode", "qty", "price", "sup_amt", "vat", "dc", "tot_amt", "remarks", "pnorm"};
                for (var i = 0; i < detColName.Length; i++) {
                    if (!_dtRowDet[detColName[i], DataRowVersion.Current].Equals(_dtRowDet[detColName[i], DataRowVersion.Original])) {
                        bChgExists = true;
                        break;
                    }
                }
            }
            if (!bChgExists) return true;

            // 원장 로그 입력
            var sbCommand = new StringBuilder();
            string strSql;
            var iPartIdx = 0;

            // Two log rows are written. Part 0 carries the Original values with blank machine
            // fields and no logno. Part 1 carries the Current values, machine details, and a logno
            // pointing at part 0's id.
            for (var iPart = 0; iPart < 2; iPart++) {
                DataRowVersion iRowVersion;
                string col_logno;
                int col_seq;
                if (iPart == 0) {
                    iRowVersion = DataRowVersion.Original;
                    col_logno = string.Empty;
                    // Part 0 takes seq from the detail row's current value, not its Original.
                    col_seq = GMod.ConvertToInt(_dtRowDet[DET_SEQ]);
                }
                else {
                    iRowVersion = DataRowVersion.Current;
                    col_logno = "logno, ";
                    // UpdateMidx passes the seq it moved the row to; every other caller leaves -1
                    // so the row's current seq is used.
                    if (_newSeq == -1) {
                        col_seq = GMod.ConvertToInt(_dtRowDet[DET_SEQ]);
                    }
                    else {
                        col_seq = _newSeq;
                    }
                }

                strSql = "INSERT INTO " + this.LOG_TABLE_NAME + "(" + col_logno + "part, midx, seq, dealdate, ocode, ccode";
                if (this.m_bizMode == BizMode.SALE) {
                    strSql += ", car_code, fcode";
                }
                else {
                    strSql += ", scode, pcode, pnorm, qty";
                }
                strSql += ", price, sup_amt, vat, dc, tot_amt, pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator";
                strSql += ", slip_data_created";
                strSql += ", slip_data_creator";
                strSql += ", remarks";
                strSql += ", input_type";
                strSql += " ) VALUES(";

                if (iPart == 1) // 변경 전 로그번호 연결
                {
                    this.m_db.InsertAppendN(sbCommand, iPartIdx);
                }
                this.m_db.InsertAppendN(sbCommand, iPart);
                this.m_db.InsertAppendN(sbCommand, _dtRowMst[MAST_CODE, iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, col_seq);
                this.m_db.InsertAppendD(sbCommand, _dtRowMst["dealdate", iRowVersion]);
                // ocode is read from the master's current value in both parts, while the other
                // master columns follow iRowVersion.
                this.m_db.InsertAppendN(sbCommand, _dtRowMst["ocode"]);
                this.m_db.InsertAppendN(sbCommand, _dtRowMst["ccode", iRowVersion]);
                if (this.m_bizMode == BizMode.SALE) {
                    this.m_db.InsertAppendN(sbCommand, _dtRowMst["car_code", iRowVersion]);
                    this.m_db.InsertAppendA(sbCommand, _dtRowDet["fcode", iRowVersion]);
                }
                else {
                    this.m_db.InsertAppendN(sbCommand, _dtRowDet["scode", iRowVersion]);
                    this.m_db.InsertAppendN(sbCommand, _dtRowDet["pcode", iRowVersion]);
                    this.m_db.InsertAppendA(sbCommand, _dtRowDet["pnorm", iRowVersion]);
                    this.m_db.InsertAppendN(sbCommand, _dtRowDet["qty", iRowVersion]);
                }
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["price", iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["sup_amt", iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["vat", iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["dc", iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["tot_amt", iRowVersion]);
                if (iPart == 0) {
                    this.m_db.InsertAppendA(sbCommand, "");
                    this.m_db.InsertAppendA(sbCommand, "");
                    this.m_db.InsertAppendA(sbCommand, "");
                    this.m_db.InsertAppendA(sbCommand, "");
                }
                else {
                    this.m_db.InsertAppendA(sbCommand, GVar.MyPC.MacAddress);
                    this.m_db.InsertAppendA(sbCommand, GVar.MyPC.ExternalIPAddress);
                    this.m_db.InsertAppendA(sbCommand, GVar.MyPC.MyComputerName);
                    this.m_db.InsertAppendA(sbCommand, GVar.AppVer);
                }
                this.m_db.InsertAppendN(sbCommand, 20);
                this.m_db.InsertAppendN(sbCommand, "NOW()");
                this.m_db.InsertAppendN(sbCommand, GVar.LoginUser.UserCode);
                this.m_db.InsertAppendA(sbCommand, ((DateTime) _dtRowMst["data_created"]).ToString("yyyy-MM-dd HH:mm:ss"));
                this.m_db.InsertAppendN(sbCommand, _dtRowDet["data_creator"]);
                this.m_db.InsertAppendA(sbCommand, _dtRowDet["remarks", iRowVersion]);
                this.m_db.InsertAppendN(sbCommand, Convert.ToInt32(_dataInputPath));
                sbCommand.Append(")");
                strSql += sbCommand.ToString();
                if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
                // The id is read right after part 0's insert on the same connection, before any
                // other insert, so part 1 links to the right row.
                if (iPart == 0) iPartIdx = this.m_db.GetLastInsertID();
                // Clearing stops part 0's values from being carried into part 1's VALUES list.
                sbCommand.Clear();
            }

            return true;
        }

        /// <summary>
        /// Rewrites savepoint and data_updater for one detail row. midx is taken from the master
        /// row and seq from the detail row; the row is then stamped and accepted locally.
        /// </summary>
        private bool UpdateRowPoint(DataRow _dtRowMst, DataRow _dtRowDet) {
            string strSql;
            var sbCommand = new StringBuilder();

            strSql = string.Format("UPDATE {0} SET ", this.TABLE_NAME);
            this.m_db.UpdateAppendN(sbCommand, _dtRowDet, "savepoint");
            this.m_db.UpdateAppendN(sbCommand, _dtRowDet, "data_updater");
            sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, _dtRowMst[KeyField], KeyField2,
                _dtRowDet[KeyField2]);
            strSql += sbCommand.ToString();
            if (this.m_db.ExecuteNonQuery(strSql) <= 0) return false;
            _dtRowDet["data_updated"] = DateTime.Now;
            _dtRowDet.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Reorders the rows through MoveRowsBase, and in buy mode rewrites the origin_seq of rows
        /// linking to this master so they follow their source rows to the new seqs. _dtTable must
        /// hold at least one row, because midx is read from row 0, and all its rows are taken to
        /// share that midx.
        /// </summary>
        public bool MoveRows(DataTable _dtTable, MjDataGrid _dataGrid, MoveRowDirection _moveDir, int _destRowIndex) {
            var sbCommand = new StringBuilder();
            string strSql;
            var iMidx = (int) _dtTable.Rows[0][KeyField];
            var bLowMove = false;
            DataTable dtOldseq = null;
            if (this.m_bizMode == BizMode.BUY) {
                strSql = string.Format("SELECT DISTINCT origin_seq FROM {0} WHERE origin_midx = {1}", this.TableName, iMidx);
                dtOldseq = this.m_db.GetDataTable(strSql);
                if (dtOldseq != null && dtOldseq.Rows.Count > 0) {
                    // old_seq is added only once and only when links exist. Each row's seq before
                    // the move is copied into it so the row can be found again after MoveRowsBase
                    // renumbers.
                    if (!_dtTable.Columns.Contains("old_seq")) {
                        var dc = new DataColumn("old_seq", typeof (int));
                        dc.DefaultValue = 0;
                        _dtTable.Columns.Add(dc);
                    }
                    for (var i = 0; i < _dtTable.Rows.Count; i++) {
                        _dtTable.Rows[i]["old_seq"] = (int) _dtTable.Rows[i][KeyField2];
                    }
                }
            }
            if (!this.MoveRowsBase(_dtTable, _dataGrid, _moveDir, _destRowIndex)) return false;
            if (this.m_bizMode == BizMode.BUY && dtOldseq != null && dtOldseq.Rows.Count > 0) {
                foreach (DataRow dr in dtOldseq.Rows) {
                    var drs = _dtTable.Select(string.Format("old_seq = {0}", (int) dr["origin_seq"]));
                    if (drs.Length == 0) continue;
                    if (((int) drs[0]["old_seq"]) != ((int) drs[0][KeyField2])) {
                        sbCommand.Clear();
                        strSql = string.Format("UPDATE {0} SET ", this.TableName);
                        // Links are first set to the negated new seq. A link already moved cannot
                        // then be matched by a later origin_seq in the same pass. Example: rows 1
                        // and 2 swap; links 1 and 2 become -2 and -1, then 2 and 1, instead of
                        // both ending at the same value.
                        this.m_db.UpdateAppendN(sbCommand, "origin_seq", (int) drs[0][KeyField2] * -1);
                        sbCommand.AppendFormat(" WHERE {0}={1} AND {2}={3}", "origin_midx", iMidx, "origin_seq", (int) dr["origin_seq"]);
                        strSql += sbCommand.ToString();
                        var iRet = this.m_db.ExecuteNonQuery(strSql);
                        if (iRet < 0) return false;
                        // The flip-back step runs only when at least one link was actually
                        // rewritten.
                        if (iRet > 0) bLowMove = true;
                    }
                }
                if (bLowMove) {
                    sbCommand.Clear();
                    strSql = string.Format("UPDATE {0} SET ", this.TableName);
                    this.m_db.UpdateAppendN(sbCommand, "origin_seq", "origin_seq * -1");
                    // Every negative origin_seq under this midx is turned back to positive, which
                    // completes the swap started above.
                    sbCommand.AppendFormat(" WHERE {0}={1} AND origin_seq < 0", "origin_midx", iMidx);
                    strSql += sbCommand.ToString();
                    if (this.m_db.ExecuteNonQuery(strSql) < 0) return false;
                }
            }

            return true;
        }

        #region RepairInsert
        private void RepairInsert(DataRow _dtRowMst, DataRow _dtRowDet, Database _db) {
            if (this.m_bizMode == BizMode.BUY) {
                var pcode = (int) _dtRowDet["pcode"];
                var dealdate = ((DateTime) _dtRowMst["dealdate"]).ToString("yyyy-MM-dd");
            }
        }
        #endregion

        #region IsFirstSales
        // 최초 정비등록 판단
        public bool IsFirstSalesProduct(int _ccode, int _pcode) {
            var sbCommand = new StringBuilder();
            sbCommand.AppendFormat("SELECT MAX(m.midx) FROM {0} m", this.MST_TABLE_NAME);
            sbCommand.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx", this.TABLE_NAME);
            if (this.m_bizMode == BizMode.SALE)
                sbCommand.AppendFormat(" INNER JOIN {0} ds ON d.midx = ds.midx AND d.seq = ds.seq", this.PSET_TABLE_NAME);
            sbCommand.AppendFormat(" WHERE m.ccode = {0}", _ccode);
            if (this.m_bizMode == BizMode.SALE)
                sbCommand.AppendFormat(" AND ds.pcode = {0}", _pcode);
            else
                sbCommand.AppendFormat(" AND d.pcode = {0}", _pcode);
            var retVal = this.m_db.ExecuteScalarObject(sbCommand.ToString());
            if (retVal == null || retVal == DBNull.Value) return true;
            else return false;
        }
        /// <summary>
        /// Same MAX test as IsFirstSalesProduct, matching fcode directly on the detail table with
        /// no preset join.
        /// </summary>
        public bool IsFirstSalesFix(int _ccode, int _fcode) {
            var sbCommand = new StringBuilder();
            sbCommand.AppendFormat("SELECT MAX(m.midx) FROM {0} m", this.MST_TABLE_NAME);
            sbCommand.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx", this.TABLE_NAME);
            sbCommand.AppendFormat(" WHERE m.ccode = {0}", _ccode);
            sbCommand.AppendFormat(" AND d.fcode = {0}", _fcode);
            var retVal = this.m_db.ExecuteScalarObject(sbCommand.ToString());
            if (retVal == null || retVal == DBNull.Value) return true;
            else return false;
        }

        /// <summary>
        /// Returns the most recent positive qty of _pcode for _ccode, ordered by dealdate and then
        /// midx, newest first. No match returns 0. _pcode 1 or _ccode 0 returns 0 without querying.
        /// </summary>
        public double GetLastQty(int _ccode, int _pcode) {
            if (_pcode == 1 || _ccode == 0)
                return 0;

            var sbCommand = new StringBuilder();
            
            sbCommand.AppendFormat("SELECT d.qty FROM {0} m", this.MST_TABLE_NAME);
            sbCommand.AppendFormat(" INNER JOIN {0} d ON m.midx = d.midx", this.TABLE_NAME);
            sbCommand.AppendFormat(" WHERE m.ccode = {0}", _ccode);
            sbCommand.AppendFormat(" AND d.pcode = {0}", _pcode);
            sbCommand.Append(" AND d.qty > 0");
            sbCommand.Append(" ORDER BY m.dealdate DESC, m.midx DESC");

            var sSql = sbCommand.ToString();
            // MakeSqlLimit trims the query to one row, so the scalar is the newest qty.
            sSql = GVar.Db.MakeSqlLimit(sSql, 1);
            
            var retVal = this.m_db.ExecuteScalarObject(sSql);

            if (retVal == null || retVal == DBNull.Value) return 0;
            else return (double)retVal;
        }

        public double selectBuyprice(int pcode, int ocode)
        {
            string query = string.Empty;

            query = "SELECT buyprice FROM product_d AS d WHERE d.pcode = " + pcode.ToString() + " AND d.ocode = " + ocode.ToString();

            return Convert.ToDouble(GVar.Db.ExecuteScalarObject(query));
        }

        /// <summary>
        /// Convert.ToString turns a null or DBNull result into an empty string rather than null.
        /// </summary>
        public string chkMdeq(int pcode)
        {
            string query = string.Empty;

            query = "SELECT udi_di FROM product_m WHERE code =" + pcode.ToString() + " limit 1";

            return Convert.ToString(GVar.Db.ExecuteScalarObject(query));
        }

        #endregion

        /// <summary>
        /// Gives the chosen row a seq_line one below the lowest seq_line under its midx, so it
        /// sorts first. Example: lowest 1 gives 0, lowest -2 gives -3, and no rows gives 0 through
        /// IFNULL. int.Parse throws if the scalar text is not an integer.
        /// </summary>
        public bool DetUpdateUp(DataRow _nRow)
        {
            int linemax = 0;
            string strSql = string.Empty;

            // 가장 작은 line_seq값 조회
            strSql = "SELECT IFNULL(MIN(a.seq_line) - 1 , 0) AS maxline FROM " + TABLE_NAME + " AS a";
            strSql += " WHERE";
            strSql = strSql + " a.midx = " + _nRow[MAST_CODE].ToString();
            linemax = int.Parse(GVar.Db.ExecuteScalar(strSql, true));

            // 선택한 seq에 line_seq업데이트
            strSql = "UPDATE " + TABLE_NAME + " AS a SET";
            strSql = strSql + " a.seq_line = " + linemax.ToString();
            strSql += " , a.data_updated = a.data_updated";
            strSql += " WHERE";
            strSql = strSql + " a.midx = " + _nRow[MAST_CODE].ToString();
            strSql = strSql + " AND a.seq = " + _nRow[DET_SEQ].ToString();
            if (GVar.Db.ExecuteNonQuery(strSql) < 0) return false;

            return true;
        }

        // 신규 자료 추가 시 고정자료 추가하기
        public bool InsertFixProd(int _midx, int _seq, int _fcode, int _ocode, int _scode, Database _db, bool _isStockAlertOff = false)
        {
            if (!_db.IsExistRow(TABLE_NAME, "midx = " + _midx.ToString() + " AND seq = " + _seq.ToString())) return false;

            string strSql = "SELECT s.pcode, s.qty, p.name as pname, p.norm as pnorm, p.unit as punit, pd.saleprice, pd.baseprice, p.tax_yn as tax_type";
            strSql += " FROM fix_preset_set s";
            // Only parts with a product_d row for _ocode are included; an INNER JOIN drops the
            // rest.
            strSql += string.Format(" INNER JOIN product_d pd ON (s.pcode = pd.pcode AND pd.ocode = {0})", _ocode);
            strSql += " INNER JOIN product_m p ON pd.pcode = p.code";
            strSql += string.Format(" WHERE s.fcode = {0}", _fcode);
            strSql += " ORDER BY s.seq";
            var dtMaster = _db.GetDataTable(strSql);
            if (dtMaster == null || dtMaster.Rows.Count == 0) return true;

            strSql = "SELECT m.ccode, m.dealdate, c.sale_dcrate, c.vattype";
            strSql += " FROM sale_m m";
            strSql += " INNER JOIN customers c ON m.ccode = c.code";
            strSql += string.Format(" WHERE m.midx = {0}", _midx);
            DataRow drMst = _db.GetDataRow(strSql);
            if (drMst == null) return true;
            var dtDeal = GMod.ConvertToDateTimeAfterFilter(drMst["dealdate"]);
            var ccode = GMod.ConvertToInt(drMst["ccode"]);
            var sale_dcrate = GMod.ConvertToDouble(drMst["sale_dcrate"]);
            // The vattype of the master's customers row sets how each part's amount is split into
            // supply, VAT and total.
            var vatType = (TaxCalculateType)GMod.ConvertToInt(drMst["vattype"]);

            var sbCommand = new StringBuilder();
            var iSubSeq = -1;
            var iPcode = -1;
            var iQty = 1.0;
            var fSprice = 0.0;
            var fOriginSupAmt = 0.0;
            var fSupAmt = 0.0;
            var fVat = 0.0;
            var fTotAmt = 0.0;
            var fDc = 0.0;
            TaxType eTax = TaxType.NORMAL_TAX;
            var totAmt = 0.0;
            var bIsbaseprice = false;
            foreach (DataRow drChk in dtMaster.Rows) {
                iPcode = GMod.ConvertToInt(drChk["pcode"]);
                iQty = GMod.ConvertToDouble(drChk["qty"]);
                fSprice = GMod.ConvertToDouble(drChk["saleprice"]); //공급가액이 표시될 단가
                eTax = (TaxType)GMod.ConvertToInt(drChk["tax_type"]);
                // The supply amount is rounded to ConfigDB.OptAmtDecNum places, away from zero.
                // Example: with 0 places, price 1234.5 and qty 1 give 1235.
                fOriginSupAmt = Math.Round((fSprice * iQty), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);

                FnPrice.GetAmtVatTot(fOriginSupAmt, eTax, vatType, out fSupAmt, out fVat, out fTotAmt, 0, BizMode.SALE);

                bool _isChanged;
                var fDc2 = FnPrice.GetFixAllDiscount(GVar.Db, this.m_bizMode, dtDeal, ccode, _fcode, sale_dcrate,
                    fSprice, fTotAmt, out _isChanged);
                // When GetFixAllDiscount reports _isChanged, its result becomes the new unit price
                // and the amounts are recomputed from it. Otherwise the result is treated as a
                // discount and, when non-zero, applied to the split amounts.
                if (_isChanged) {
                    fSprice = fDc2; //할인된 단가로
                    fOriginSupAmt = Math.Round((fSprice * iQty), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero); //공급가액 재계산
                    FnPrice.GetAmtVatTot(fOriginSupAmt, eTax, vatType, out fSupAmt, out fVat, out fTotAmt, 0, BizMode.BOTH); //공급가액, 부가세, 합계금액 재계산					
                }
                else {
                    fDc = fDc2;
                    if (fDc != 0)
                        FnPrice.GetAmtVatTot(fOriginSupAmt, eTax, vatType, out fSupAmt, out fVat, out fTotAmt, fDc, m_bizMode);
                }

                // Each part takes the next subseq under its midx/seq pair, so the parts of one
                // detail row number 1, 2, 3 in fix_preset_set order.
                iSubSeq = _db.GetNextSeq(PSET_TABLE_NAME, "subseq", "midx = " + _midx.ToString() + " AND seq = " + _seq.ToString(), -1);
                strSql = "INSERT INTO " + PSET_TABLE_NAME + " (midx, seq, subseq, pcode";
                strSql += ", scode, pname, pnorm, punit, pstate, tax_type, qty, price, sup_amt, vat, dc, tot_amt";
                strSql += ", data_created, data_creator, data_updater";
                strSql += ") VALUES (";
                _db.InsertAppendN(sbCommand, _midx);
                _db.InsertAppendN(sbCommand, _seq);
                _db.InsertAppendN(sbCommand, iSubSeq);
                _db.InsertAppendN(sbCommand, iPcode);
                _db.InsertAppendN(sbCommand, _scode);
                _db.InsertAppendA(sbCommand, drChk["pname"]);
                _db.InsertAppendA(sbCommand, drChk["pnorm"]);
                _db.InsertAppendA(sbCommand, drChk["punit"]);
                // pstate is written as the constant 1 for every preset part.
                _db.InsertAppendN(sbCommand, (sbyte)1);
                _db.InsertAppendN(sbCommand, (int)eTax);
                _db.InsertAppendN(sbCommand, iQty);
                _db.InsertAppendN(sbCommand, fSprice);
                _db.InsertAppendN(sbCommand, fSupAmt);
                _db.InsertAppendN(sbCommand, fVat);
                _db.InsertAppendN(sbCommand, fDc);
                _db.InsertAppendN(sbCommand, fTotAmt);
                _db.InsertAppendN(sbCommand, "NOW()");
                _db.InsertAppendN(sbCommand, GVar.LoginUser.UserCode);
                _db.InsertAppendN(sbCommand, GVar.LoginUser.UserCode);
                sbCommand.Append(")");
                strSql += sbCommand.ToString();
                sbCommand.Clear();
                // A failed insert returns false at once. Parts already inserted and their stock
                // changes stay, and the balance call after the loop is skipped.
                if (_db.ExecuteNonQuerySilent(strSql) <= 0) return false;

                // 재고
                totAmt += fTotAmt;
                // Each part takes its qty out of stock at _scode as soon as its row is inserted.
                StockCurrentTable.UpdateQty(_db, iPcode, iQty * -1, _scode, _ocode, _isStockAlertOff, bIsbaseprice);

            }

            // The balance is raised once by the sum of all the parts' tot_amt, not once per part.
            CustomersTable.UpdateCurrentBalance(this.m_db, ccode, totAmt, BizMode.SALE, 0, _ocode);

            return true;
        }

        // 고정자료 교체
        private bool ChangedFixProd(int _midx, int _seq, int _fcode_new, Database _db, bool _isStockAlertOff = false) {
            if (!_db.IsExistRow(TABLE_NAME, "midx = " + _midx.ToString() + " AND seq = " + _seq.ToString())) return false;

            string strSql = string.Empty;
            strSql = "SELECT m.ccode, m.ocode, c.sale_dcrate, c.vattype";
            strSql += " FROM sale_m m";
            strSql += " INNER JOIN customers c ON m.ccode = c.code";
            strSql += string.Format(" WHERE m.midx = {0}", _midx);
            var drMst = _db.GetDataRow(strSql);
            if (drMst == null) return true;
            var ccode = (int)drMst["ccode"];
            var ocode = (int)drMst["ocode"];

            if (!this.DeleteFixProd(_midx, _seq, _db, _isStockAlertOff)) return false;
            if (!this.InsertFixProd(_midx, _seq, _fcode_new, ocode, GVar.LoginUser.StoreHouseCode, _db, _isStockAlertOff)) return false;

            return true;
        }

        // 고정자료 삭제
        private bool DeleteFixProd(int _midx, int _seq, Database _db, bool _isStockAlertOff = false) {
            if (!_db.IsExistRow(TABLE_NAME, "midx = " + _midx.ToString() + " AND seq = " + _seq.ToString())) return false;

            string strSql = string.Empty;
            strSql = "SELECT m.ccode, m.ocode, c.sale_dcrate, c.vattype";
            strSql += " FROM sale_m m";
            strSql += " INNER JOIN customers c ON m.ccode = c.code";
            strSql += string.Format(" WHERE m.midx = {0}", _midx);
            var drMst = _db.GetDataRow(strSql);
            if (drMst == null) return true;
            var ccode = (int)drMst["ccode"];
            var ocode = (int)drMst["ocode"];

            // 고정자료 정보 가져오기
            strSql = "SELECT m.ccode, m.ocode, dp.*";
            strSql += " FROM sale_d_prod dp";
            strSql += " INNER JOIN sale_d d ON dp.midx = d.midx AND dp.seq = d.seq";
            strSql += " INNER JOIN sale_m m ON d.midx = m.midx";
            strSql += string.Format(" WHERE d.midx = {0} AND d.seq = {1}", _midx, _seq);
            var dtDet = _db.GetDataTable(strSql);
            if (dtDet != null) {
                if (dtDet.Rows.Count > 0) {
                    // The delete runs before any stock or balance change. If it affects no rows,
                    // false is returned with stock and balance left as they were.
                    if (_db.ExecuteDeleteN("sale_d_prod", MAST_CODE, _midx, DET_SEQ, _seq) <= 0) return false;
                    var pcode = 0;
                    var qty = 0.0;
                    var scode = 0;
                    var totAmt = 0.0;
                    foreach (DataRow drDet in dtDet.Rows) {
                        pcode = (int) drDet["pcode"];
                        qty = (double) drDet["qty"];
                        scode = (int) drDet["scode"];
                        totAmt = totAmt + (double) drDet["tot_amt"];
                        StockCurrentTable.UpdateQty(this.m_db, pcode, qty, scode, ocode, true);
                    }
                    CustomersTable.UpdateCurrentBalance(this.m_db, ccode, totAmt * -1, BizMode.SALE, 0, ocode);
                }
            }

            return true;
        }
        #region 분피결과값 UPDATE
        /// <summary>
        /// Writes the six molit_* text columns of one sale_d row, whatever this instance's mode.
        /// Zero rows affected still returns true; only a negative result is false.
        /// </summary>
        public bool UpdateMolitResult(int _midx, int _seq, string _imprmn_no, string _resultCode, string _resultdetail, string _recept_upd_sn, string _upd_code, string _upd_reason)
        {
            var sbCommand = new StringBuilder();

            m_db.UpdateAppendA(sbCommand, "molit_imprmn_no", _imprmn_no);
            m_db.UpdateAppendA(sbCommand, "molit_resultcode", _resultCode);
            m_db.UpdateAppendA(sbCommand, "molit_resultdetail", _resultdetail);
            m_db.UpdateAppendA(sbCommand, "molit_recept_upd_sn", _recept_upd_sn);
            m_db.UpdateAppendA(sbCommand, "molit_upd_code", _upd_code);
            m_db.UpdateAppendA(sbCommand, "molit_upd_reason", _upd_reason);
            sbCommand.AppendFormat(" WHERE midx = {0} AND seq = {1}", _midx, _seq);

            string str = "UPDATE sale_d SET " + sbCommand.ToString();

            if (m_db.ExecuteNonQuery(str) < 0) return false;

            return true;

        }

        #endregion
    }

    /// <summary>
    /// 명세(sale_d/buy_d) 필드명
    /// </summary>
    internal static class DetColumn
    {
        /// <summary>
        /// Aliases SaleDetTable.Fields so the key and timestamp names can be used without naming
        /// the table class.
        /// </summary>
        public const string MIDX = SaleDetTable.Fields.midx;
        public const string SEQ = SaleDetTable.Fields.seq;
        public const string DATA_CREATED = SaleDetTable.Fields.data_created;
    }
}
