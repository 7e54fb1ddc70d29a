/*
 * Writes master rows to sale_tax_m and detail rows to sale_tax_d through InsertRow_Mast and
 * InsertRow_Det. Each builds an INSERT from the DataRow and reads the last insert ID back into
 * KeyField. IsValidInput and IsValidDelete add key rules on top of the base checks. GetNextCode
 * and GetMaxCode read the current maximum of a caller-named column of sale_tax_m under a
 * caller-supplied condition and return it zero-padded.
 */
using System;
using System.Data;
using System.Windows;
using System.Text;

using ZalneVia.DB;
using ZalneVia;
using Fenvonix.Properties;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 세금계산서 마스터
    /// </summary>
    internal class SaleTaxTable : TableBase
    {
        /// <summary>
        /// These are the bounds passed to IsValidCaseRange when a new master row arrives with an
        /// explicit key.
        /// </summary>
        const int CODE_MIN = 1;
        const int CODE_MAX = 1000000;
        const string MAST_TABLE_NAME = "sale_tax_m";
        const string MAST_TABLE_PK = "midx";

        const string DET_TABLE_NAME = "sale_tax_d";
        const string DET_TABLE_PK1 = "midx";
        const string DET_TABLE_PK2 = "seq";

        public SaleTaxTable(Database _db)
            : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
        {
        }

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            return true;
        }

        /// <summary>
        /// 마스터 테이블에 레코드를 추가한다
        /// </summary>
        public bool InsertRow_Mast(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            string sqlCmd = string.Empty;
            StringBuilder appendCmd = new StringBuilder();

            // There are 19 columns, matched one-to-one by the appends below. writedate and
            // issue_dttime go through InsertAppendA rather than the D helper.
            sqlCmd = string.Format("INSERT INTO {0} ( ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate, issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason, data_created, data_creator,data_updater) VALUES (",
                MAST_TABLE_NAME);

            m_db.InsertAppendN(appendCmd, _dtRow["ocode"]);
            m_db.InsertAppendN(appendCmd, _dtRow["taxsn"]);
            m_db.InsertAppendN(appendCmd, _dtRow["bookno1"]);
            m_db.InsertAppendN(appendCmd, _dtRow["bookno2"]);
            m_db.InsertAppendN(appendCmd, _dtRow["immd_yn"]);
            m_db.InsertAppendN(appendCmd, _dtRow["tax_type"]);
            m_db.InsertAppendN(appendCmd, _dtRow["ccode_o"]);
            m_db.InsertAppendA(appendCmd, _dtRow["writedate"]);
            m_db.InsertAppendA(appendCmd, _dtRow["issue_dttime"]);
            m_db.InsertAppendN(appendCmd, _dtRow["blank"]);
            m_db.InsertAppendA(appendCmd, _dtRow["remarks"]);
            m_db.InsertAppendN(appendCmd, _dtRow["recved_yn"]);
            m_db.InsertAppendN(appendCmd, _dtRow["card_yn"]);
            m_db.InsertAppendA(appendCmd, _dtRow["etax_appv_no"]);
            m_db.InsertAppendA(appendCmd, _dtRow["etax_srvc_no"]);
            m_db.InsertAppendA(appendCmd, _dtRow["cng_reason"]);
            // data_created comes from the database NOW(), and no local timestamps are written back
            // afterwards.
            m_db.InsertAppendN(appendCmd, "NOW()");
            m_db.InsertAppendN(appendCmd, _dtRow["data_creator"]);
            m_db.InsertAppendN(appendCmd, _dtRow["data_updater"]);

            appendCmd.Append(")");

            // insert into table: reg
            sqlCmd += appendCmd.ToString();
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            // update KeyField
            int lastID = m_db.GetLastInsertID();
            // Only the new key is copied into the row. AcceptChanges is not called, so the row
            // stays marked as added for the caller to handle.
            _dtRow[KeyField] = lastID;

            return true;
        }

        /// <summary>
        /// 서브 테이블에 신규 레코드를 추가한다.
        /// </summary>
        public bool InsertRow_Det(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidFieldMaxLength(_dtRow)) return false;

            string sqlCmd = string.Empty;
            StringBuilder appendCmd = new StringBuilder();

            // seq is taken from the row as given; nothing here allocates one, so the caller must
            // assign it before calling.
            sqlCmd = string.Format("INSERT INTO {0} ( midx, seq, dealdate, pname, pnorm, unit,  qty, price, sup_amt, vat, remarks, data_created, data_creator,data_updater) VALUES (",
                DET_TABLE_NAME);

            // midx must already hold the master's key, for example the value that InsertRow_Mast
            // wrote back.
            m_db.InsertAppendN(appendCmd, _dtRow["midx"]);
            m_db.InsertAppendN(appendCmd, _dtRow[DET_TABLE_PK2]);
            m_db.InsertAppendA(appendCmd, _dtRow["dealdate"]);
            m_db.InsertAppendA(appendCmd, _dtRow["pname"]);
            m_db.InsertAppendA(appendCmd, _dtRow["pnorm"]);
            m_db.InsertAppendA(appendCmd, _dtRow["unit"]);
            m_db.InsertAppendN(appendCmd, _dtRow["qty"]);
            m_db.InsertAppendN(appendCmd, _dtRow["price"]);
            m_db.InsertAppendN(appendCmd, _dtRow["sup_amt"]);
            m_db.InsertAppendN(appendCmd, _dtRow["vat"]);
            m_db.InsertAppendA(appendCmd, _dtRow["remarks"]);
            m_db.InsertAppendN(appendCmd, "NOW()");
            m_db.InsertAppendN(appendCmd, _dtRow["data_creator"]);
            m_db.InsertAppendN(appendCmd, _dtRow["data_updater"]);

            appendCmd.Append(")");

            // insert into table: reg
            sqlCmd += appendCmd.ToString();
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            // update KeyField
            int lastID = m_db.GetLastInsertID();
            _dtRow[KeyField] = lastID;


            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) return false;

            // The code "1" is refused outright with a message before the foreign-key check runs.
            if (_code == "1")
            {
                MessageBox.Show(Resources.MSG_DONT_DEL_DEF_DATA);
                return false;
            }

            string[,] arrTabFK = new string[0, 0];
            if (!IsOkForeignKeyChecks(_code, arrTabFK, true)) return false;

            return true;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;
            if (!IsValidFieldMaxLength(_dtRow)) return false;

            if (_saveMode == SaveMode.ADDNEW)
            {
                // A row with no key skips both checks. A key that is present must pass
                // IsValidCaseRange with CODE_MIN..CODE_MAX and then IsValidCaseUniq.
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false)) return false;
                }
            }

            return true;
        }

        private bool IsValidFieldMaxLength(DataRow _dtRow)
        {

            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        /// <summary>
        /// 가장 큰 번호에 한개를 증가한 번호 반환
        /// </summary>
        /// <param name="_sSQL">SQL </param>
        /// <param name="_sField">필드명 </param>
        /// <param name="_sCipher">자릿수 </param>
        public string GetNextCode(string _sSQL, string _sField, int _sCipher)
        {
            string rtnSeq = string.Empty;

            // The caller's text becomes the whole WHERE condition, so it must be a non-empty
            // predicate on sale_tax_m.
            rtnSeq = " select ifnull(max(" + _sField + "),0) as maxnum";
            rtnSeq += " from sale_tax_m where ";
            rtnSeq += _sSQL;

            // ifnull turns an empty match into 0, so the first code is 1. For example, a maximum
            // of 41 with _sCipher 5 gives 42 and then "00042". PadLeft never truncates, so a
            // longer value comes back unchanged.
            return (GMod.ConvertToInt(m_db.GetDataTable(rtnSeq, true, false).Rows[0]["maxnum"]) + 1).ToString().PadLeft(_sCipher, '0');

        }
        /// <summary>
        /// 가장 큰 번호 반환
        /// </summary>
        /// <param name="_sSQL">SQL </param>
        /// <param name="_sField">필드명 </param>
        /// <param name="_sCipher">자릿수 </param>
        public string GetMaxCode(string _sSQL, string _sField, int _sCipher)
        {
            string rtnSeq = string.Empty;

            rtnSeq = " select ifnull(max(" + _sField + "),0) as maxnum";
            rtnSeq += " from sale_tax_m where ";
            rtnSeq += _sSQL;

            // Returns the current maximum itself, padded the same way; with no match it is 0, so
            // _sCipher 5 gives "00000".
            return m_db.GetDataTable(rtnSeq, true, false).Rows[0]["maxnum"].ToString().PadLeft(_sCipher, '0');
        }

        /// <summary>
        /// 마지막 INSERT id값
        /// </summary>
        public int GetLastID()
        {
            // Reads the last insert ID from the shared Database object, so it reflects whichever
            // INSERT ran last through it.
            return m_db.GetLastInsertID();
        }
    }
}
