/*
 * Computes and stores cash-book entries: each saved row becomes one row of the cashbook table,
 * built as SQL text from a DataRow's columns, and a static helper works out an opening balance for
 * a date. InsertRow, UpdateRow and DeleteRow each run their validation hook first unless the
 * caller says it has already done so. After an insert or update they write the new key and
 * timestamps back into the DataRow and accept its changes. GetBeginningBalance adds up to three
 * partial sums: payment/receive totals, bank opening amounts and earlier cash-book net amounts.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZalneVia.DB;
using Fenvonix.Modules;
using DevExpress.Xpf.Editors;
using DevExpress.XtraPrinting;

namespace Fenvonix.DbObject
{
    // 수납/지불
    class CashBookTable : TableBase
    {
        /// <summary>
        /// Table and key column names handed to TableBase; KeyField and TableName used below
        /// resolve to these.
        /// </summary>
        const string TABLE_NAME = "cashbook";
        const string CODE_FIELD = "code";

        public CashBookTable( Database _db )
            : base( _db, TABLE_NAME, CODE_FIELD, true ) // 일련번호필드 수정불가
        {
        }

        /// <summary>
        /// Builds one INSERT from the row, runs it, then copies the generated key and timestamps
        /// back into the same DataRow so the grid shows the saved state without a reload.
        /// </summary>
        public override bool InsertRow( DataRow _dtRow, bool _isCheckedValidity = false )
        {
            // Callers that already ran IsValidInput pass true to avoid validating, and possibly
            // showing messages, twice.
            if (!_isCheckedValidity)
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow))
                    return false;

            string sql;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = "INSERT INTO cashbook (ocode, sdate, ctype, subcode, acntcode, detail, income, outlay, uname, cname, transfer, input1_type, b_logcode, data_created, data_creator, data_updater) VALUES (";

            // Values are appended in the same order as the column list above; adding or moving a
            // column means changing both places in step.
            m_db.InsertAppendN( sqlValue, _dtRow["ocode"] );
            m_db.InsertAppendD( sqlValue, _dtRow["sdate"] );
            m_db.InsertAppendN( sqlValue, _dtRow["ctype"] );
            m_db.InsertAppendN( sqlValue, _dtRow["subcode"] );
            m_db.InsertAppendN( sqlValue, _dtRow["acntcode"] );
            m_db.InsertAppendA( sqlValue, _dtRow["detail"] );
            m_db.InsertAppendN( sqlValue, _dtRow["income"] );
            m_db.InsertAppendN( sqlValue, _dtRow["outlay"] );
            m_db.InsertAppendA( sqlValue, _dtRow["uname"] );
            m_db.InsertAppendA( sqlValue, _dtRow["cname"] );
            m_db.InsertAppendN( sqlValue, _dtRow["transfer"] );
            m_db.InsertAppendN( sqlValue, _dtRow["input1_type"] );
            m_db.InsertAppendN( sqlValue, _dtRow["b_logcode"] );
            // data_created is filled from the string NOW() rather than from the row, so the
            // database's clock sets the stored creation time.
            m_db.InsertAppendN(sqlValue, "NOW()");
            m_db.InsertAppendN( sqlValue, _dtRow["data_creator"] );
            m_db.InsertAppendN( sqlValue, _dtRow["data_updater"] );

            sqlValue.Append( ")" );
            sql += sqlValue.ToString();


            // 쿼리실행
            if ( m_db.ExecuteNonQuery( sql ) <= 0 )
                return false;


            // INSERT 후 정보 리로드
            int code = m_db.GetLastInsertID();
            // The value from GetLastInsertID becomes the row's key; later UpdateRow and DeleteRow
            // calls for this row rely on it.
            _dtRow[KeyField] = code;
            // The local copies of the timestamps use the client clock, so they can differ slightly
            // from the data_created value the server stored.
            DateTime now = DateTime.Now;
            _dtRow["data_created"] = now;
            _dtRow["data_updated"] = now;

            // Marks the row Unchanged so a later save does not treat it as a pending insert.
            _dtRow.AcceptChanges();
            return true;
        }


        /// <summary>
        /// Writes the row back with an UPDATE keyed on its code; data_created is never part of the
        /// SET list, so the creation stamp is preserved.
        /// </summary>
        public override bool UpdateRow( DataRow _dtRow, bool _isCheckedValidity = false )
        {
            if (!_isCheckedValidity)
                if (!IsValidInput(SaveMode.EDIT, _dtRow))
                    return false;

            string sql;
            StringBuilder sqlValue = new StringBuilder();

            // sql 생성
            sql = "UPDATE cashbook SET ";

            m_db.UpdateAppendN( sqlValue, _dtRow, "ocode" );
            m_db.UpdateAppendD( sqlValue, _dtRow, "sdate" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "ctype" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "subcode" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "acntcode" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "detail" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "income" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "outlay" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "uname" );
            m_db.UpdateAppendA( sqlValue, _dtRow, "cname" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "transfer" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "input1_type" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "b_logcode" );
            m_db.UpdateAppendN( sqlValue, _dtRow, "data_updater" );

            // The WHERE clause uses the row's current key value, so the row must already carry the
            // code assigned at insert.
            sqlValue.AppendFormat( " WHERE {0}={1}", KeyField, _dtRow[KeyField] );
            sql += sqlValue.ToString();


            // 쿼리실행
            if ( m_db.ExecuteNonQuery( sql ) <= 0 )
                return false;


            // UPDATE 후 정보 리로드
            _dtRow["data_updated"] = DateTime.Now;

            // Accepting changes makes the edited values the row's new original values.
            _dtRow.AcceptChanges();
            return true;
        }


        /// <summary>
        /// Deletes by key; a result of zero rows, for example a code that no longer exists, counts
        /// as failure and shows the delete-failed message.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
                if (!IsValidDelete(_code))
                    return false;

            // 삭제
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show(Properties.Resources.MSG_DEL_FAIL);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only the base checks apply; the mode-specific block adds no rule.
        /// </summary>
        public override bool IsValidInput( SaveMode _saveMode, DataRow _dtRow )
        {
            if( !base.IsValidInput( _saveMode, _dtRow ) )
                return false;

            if( _saveMode != SaveMode.ADDNEW )
            {
            }

            return true;
        }


        /// <summary>
        /// Cash-book rows have no delete guard here, so every code passes.
        /// </summary>
        public override bool IsValidDelete( string _code )
        {
            return true;
        }


        /// <summary>
        /// Clears income and outlay so a new entry starts with both amount cells empty, whatever
        /// the base row set them to.
        /// </summary>
        public override DataRow GetNewRow( DataTable _dtTable )
        {
            DataRow dtRow = base.GetNewRow( _dtTable );

            dtRow["income"] = DBNull.Value;
            dtRow["outlay"] = DBNull.Value;

            return dtRow;
        }


        // 시재 관련 적용 억지로 넣었으므로 다른곳에 적용하고자 하시면
        // false를 default로 하여주세요.
        public static double GetBeginningBalance(Database _db, DateTime _date, sbyte _cashType, int _subcode, int _acntCode, int _ocode, bool _isIncludeSale, ComboBoxEdit _cmb = null, bool _isIncludeFee = false, bool _isCardExclude = false, string _acntCodes = "")
        {
            // 기초 잔액
            double result = 0;

            // Result = (receive total minus payment total before _date, when _isIncludeSale) +
            // (bank opening amounts, for bank-deposit or all types) + (cash-book income minus
            // outlay before _date). Example: payments 300, receipts 500, bank openings 1000,
            // cash-book income 800 and outlay 100 gives -300+500+1000+700 = 1900.
            DataTable dtTable;
            object obj;
            StringBuilder sbQuery = new StringBuilder();
            string addon = string.Empty;

            // addon is the combo box's filter text and is appended straight after a column name,
            // so it must be a complete SQL condition; with no combo it stays empty.
            if (_cmb != null)
                addon = FillComboBoxUtil.GetComboBoxEditString(_cmb);

            // Payment and receive amounts are combined in one UNION ALL query; payments are
            // negated so they reduce the balance.
            if (_isIncludeSale)
            {
                string[] sTable = { "payment", "receive" };

                sbQuery.Clear();
                for (int i = 0; i < sTable.Length; i++)
                {
                    if (i > 0) sbQuery.Append(" UNION ALL ");

                    // With fees, a payment costs amount plus fee and a receipt yields amount minus
                    // fee, and rows are grouped by dealtype, so several rows can come back per
                    // table.
                    if (_isIncludeFee)
                    {
                        if (i == 0) sbQuery.Append("SELECT if(a.dealtype in (1, 2), SUM(a.amount + a.fee) * -1, SUM(a.amount + a.fee) * -1)");
                        else sbQuery.Append("SELECT if(a.dealtype in (1, 2), SUM(a.amount - a.fee), SUM(a.amount - a.fee))");
                    }
                    else
                    {
                        sbQuery.Append("SELECT SUM(a.amount)");

                        if (i == 0) sbQuery.Append(" * -1");
                    }

                    sbQuery.AppendFormat(" FROM {0} a", sTable[i]);
                    // The cutoff is strict: deals dated on _date itself belong to that day, not to
                    // the opening balance.
                    sbQuery.AppendFormat(" WHERE a.dealdate < '{0:yyyy-MM-dd}'", _date);

                    // All types (-1), or a combo choice holding the cash, bank and card codes,
                    // uses the combo filter or, without one, every dealtype except ALL and
                    // REQUisITION_PAPER. Other card selections use the combo filter. Anything else
                    // falls to the last branch.
                    if (_cashType == -1 || (addon.Contains(((sbyte)CashType.CASH).ToString()) && addon.Contains(((sbyte)CashType.BANK_DEPOSIT).ToString()) && addon.Contains(((sbyte)CashType.CARD).ToString())))
                    {
                        if (addon != string.Empty)
                            sbQuery.AppendFormat(" AND a.dealtype {0}", addon);
                        else
                            sbQuery.AppendFormat(" AND a.dealtype not in ({0}, {1})", (sbyte)CashType.ALL, (sbyte)CashType.REQUisITION_PAPER);

                        if (_isCardExclude)
                            sbQuery.AppendFormat(" AND a.dealtype <> {0}", (sbyte)CashType.CARD);
                    }
                    else if (addon.Contains(((sbyte)CashType.CARD).ToString()))
                    {
                        sbQuery.AppendFormat(" AND a.dealtype {0}", addon);

                        if (_isCardExclude)
                            sbQuery.AppendFormat(" AND a.dealtype <> {0}", (sbyte)CashType.CARD);
                    }
                    else
                    {
                        // Without a combo, any _cashType other than -1 that reaches here filters
                        // on the cash dealtype, whatever _cashType is.
                        if (_cmb == null)
                            sbQuery.AppendFormat(" AND a.dealtype = {0}", (int)CashType.CASH);
                        else
                            sbQuery.AppendFormat(" AND a.dealtype {0}", addon);
                    }

                    // _subcode picks a bankbook or a card only for the matching cash type; for
                    // other types it does not filter these tables.
                    if ((_subcode > 0) && (_cashType == (sbyte)CashType.BANK_DEPOSIT))
                        sbQuery.AppendFormat(" AND a.bankbook_code = {0}", _subcode);
                    else if ((_subcode > 0) && (_cashType == (sbyte)CashType.CARD))
                        sbQuery.AppendFormat(" AND a.card_code = {0}", _subcode);
                    if (_ocode > 0)
                        sbQuery.AppendFormat(" AND a.ocode = {0}", _ocode);

                    if(_isIncludeFee)
                        sbQuery.Append(" GROUP BY a.dealtype");
                }

                // Each returned row is one partial sum; NULL sums, from tables with no matching
                // deals, are skipped rather than added.
                dtTable = _db.GetDataTable(sbQuery.ToString(), true);
                if (dtTable != null)
                    foreach (DataRow row in dtTable.Rows)
                        if (row[0] != DBNull.Value)
                            result += (double)row[0];

                // The table is disposed only when GetDataTable returned one.
                if (dtTable != null)
                    dtTable.Dispose();
            }

            // Bank opening amounts come from bankbook_begin rows with yyyymm 0 and are not limited
            // by _date.
            if ((_cashType == -1) || (_cashType == (int)CashType.BANK_DEPOSIT) || (addon.Contains(((sbyte)CashType.BANK_DEPOSIT).ToString())))
            {
                // 예금 잔액
                sbQuery.Clear();
                sbQuery.Append("SELECT SUM(b.begin_amount)");
                sbQuery.Append(" FROM bankbook a");
                sbQuery.Append(" INNER JOIN bankbook_begin b ON a.nidx = b.bankbook_code");
                sbQuery.AppendFormat(" WHERE b.yyyymm = {0}", 0);

                // A specific bankbook overrides the office filter; the office filter applies only
                // when no single bankbook is chosen.
                if (_cashType == (int)CashType.BANK_DEPOSIT && _subcode > 0)
                    sbQuery.AppendFormat(" AND b.bankbook_code = {0}", _subcode);
                else if (_ocode > 0)
                    sbQuery.AppendFormat(" AND a.ocode = {0}", _ocode);

                // Hidden bankbooks contribute no opening amount.
                sbQuery.AppendFormat(" AND a.hidden = 0");

                // 잔액 조회
                obj = _db.ExecuteScalarObject(sbQuery.ToString());
                // SUM over no rows gives DBNull, which adds nothing.
                if (obj == null || obj == DBNull.Value)
                    result += 0;
                else
                    result += Convert.ToDouble(obj);
            }

            // 현금 및 잔액
            sbQuery.Clear();
            // IFNULL turns empty sums into 0, so the scalar is a number even when no cash-book
            // rows match.
            sbQuery.Append("SELECT IFNULL(SUM(c.income), 0) - IFNULL(SUM(c.outlay), 0) AS sum1");
            sbQuery.Append(" FROM cashbook c");
            sbQuery.Append(" LEFT JOIN bankbook b ON c.subcode = b.nidx ");
            sbQuery.AppendFormat(" WHERE c.sdate < '{0:yyyy-MM-dd}'", _date);

            // Type -1 applies no ctype filter; otherwise the combo's condition wins over the
            // single _cashType.
            if (_cashType >= 0 && _cmb != null)
                sbQuery.AppendFormat(" AND c.ctype {0}", FillComboBoxUtil.GetComboBoxEditString(_cmb));
            else if (_cashType >= 0)
                sbQuery.AppendFormat(" AND c.ctype = {0}", (sbyte)_cashType);
            // Under SQL NULL logic, a ctype 2 row whose subcode matches no bankbook also drops
            // out, because b.hidden is NULL and the NOT yields NULL.
            sbQuery.AppendFormat(" AND NOT (c.ctype = 2 AND b.hidden = 1) ");
            if (_subcode > 0)
                sbQuery.AppendFormat(" AND c.subcode = {0}", _subcode);
            // _acntCodes is the account box's multi-pick list (" in (3,7)"), which then replaces the single code.
            if (!string.IsNullOrEmpty(_acntCodes))
                sbQuery.AppendFormat(" AND c.acntcode {0}", _acntCodes);
            else if (_acntCode > 0)
                sbQuery.AppendFormat(" AND c.acntcode = {0}", _acntCode);
            if (_ocode > 0)
                sbQuery.AppendFormat(" AND c.ocode = {0}", _ocode);
            // When sales are excluded, cash-book rows with acntcode 2 are left out of the net
            // amount.
            if (!_isIncludeSale)
                sbQuery.AppendFormat(" AND acntcode <> 2 ");

            // 잔액 조회
            obj = _db.ExecuteScalarObject(sbQuery.ToString());
            // Adds the cash-book net to the sums gathered above; only a null scalar is treated as
            // zero here.
            if (obj == null)
                result += 0;
            else
                result += Convert.ToDouble(obj);

            return result;
        }
    }
}
