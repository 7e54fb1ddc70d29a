/*
 * Saves and edits rows of a sale tax master table through the shared Database of TableBase,
 * keeping the DataRow in sync. InsertRow builds an INSERT from the row's columns, stores the
 * generated key back into the row, and stamps the create and update times locally. Single-field
 * edits go through UpdateRow, which writes one chosen column plus data_updater. Validation guards
 * each write, and a helper removes a master row once its detail table has no matching rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

using ZalneVia.DB;

using Fenvonix.Modules;
using Fenvonix.Properties;
using Oracle.ManagedDataAccess.Client;

namespace Fenvonix.DbObject
{
    class SaleTaxMstTable : TableBase
    {
        private const string TABLE_NAME = "sale_tax_m";
        private const string TABLE_DET_NAME = "sale_tax_d";

        private const string CODE_FIELD = "midx";

        public SaleTaxMstTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        /// <summary>
        /// Validation is skipped only when the caller passes true for _isCheckedValidity.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            string sqlPrefix;
            StringBuilder strsql = new StringBuilder();
            sqlPrefix = string.Empty;
            // There are 20 columns. immd_vattype comes last, after the audit columns, and its
            // append call must stay last to line up.
            sqlPrefix = string.Format("INSERT INTO {0} ( ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate, issue_dttime, blank, "
                                                   + "remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason, "
                                                   + "data_created, data_creator,data_updater, immd_vattype) VALUES (", TABLE_NAME);

            #region strsql


            m_db.InsertAppendN(strsql, _dtRow["ocode"]);             //ocode
            m_db.InsertAppendN(strsql, _dtRow["taxsn"]);             //taxsn
            m_db.InsertAppendN(strsql, _dtRow["bookno1"]);           //bookno1
            m_db.InsertAppendN(strsql, _dtRow["bookno2"]);           //bookno2
            m_db.InsertAppendN(strsql, _dtRow["immd_yn"]);           //immd_yn
            m_db.InsertAppendN(strsql, _dtRow["tax_type"]);          //tax_type
            m_db.InsertAppendN(strsql, _dtRow["ccode_o"]);           //ccode_o
            m_db.InsertAppendD(strsql, _dtRow["writedate"]);         //writedate
            m_db.InsertAppendD(strsql, _dtRow["issue_dttime"]);      //issue_dttime
            m_db.InsertAppendN(strsql, _dtRow["blank"]);             //blank
            m_db.InsertAppendA(strsql, _dtRow["remarks"]);           //remarks
            m_db.InsertAppendN(strsql, _dtRow["recved_yn"]);         //recved_yn
            m_db.InsertAppendN(strsql, _dtRow["card_yn"]);           //card_yn
            m_db.InsertAppendA(strsql, _dtRow["etax_appv_no"]);      //etax_appv_no
            m_db.InsertAppendA(strsql, _dtRow["etax_srvc_no"]);      //etax_srvc_no
            m_db.InsertAppendA(strsql, _dtRow["cng_reason"]);        //cng_reason

            // data_created is filled by NOW() in the database, not from the row.
            m_db.InsertAppendN(strsql, "NOW()");
            m_db.InsertAppendN(strsql, _dtRow["data_creator"]);
            m_db.InsertAppendN(strsql, _dtRow["data_updater"]);
            m_db.InsertAppendN(strsql, _dtRow["immd_vattype"]);

            strsql.Append(")");
#endregion strsql
            sqlPrefix += strsql.ToString();

            // If no rows are affected, the method returns false before the key is read, and the
            // row stays unaccepted.
            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
            {
                return false;
            }
            // The new key is written into the row so that later single-field updates target the
            // inserted record.
            int newMidx = m_db.GetLastInsertID();
            _dtRow[KeyField] = newMidx;

            // The client clock is used here. It may differ from the NOW() value stored in the
            // database.
            DateTime now = DateTime.Now;
            _dtRow["data_created"] = now;
            _dtRow["data_updated"] = now;

            _dtRow.AcceptChanges();

            
            return true;
        }

        /// <summary>
        /// Validates the whole row in EDIT mode, then writes only _fieldName and data_updater,
        /// keyed by the row's midx.
        /// </summary>
        public bool UpdateRow(DataRow _dtRow, string _fieldName)
        {
            if (!IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            string sqlPrefix;
            StringBuilder strsql = new StringBuilder();
            sqlPrefix = string.Format("UPDATE {0} SET ", TABLE_NAME);

            switch (_fieldName)
            {


                // writedate and issue_dttime go through the D variant, and the listed flag and
                // number fields go through the N variant.
                case "writedate":          //writedate
                    m_db.UpdateAppendD(strsql, _dtRow, _fieldName);
                    break;

                case "taxsn":              //taxsn
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;
                case "bookno1":            //bookno1
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                case "bookno2":            //bookno2
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                case "tax_type":           //tax_type
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                case "issue_dttime":       //issue_dttime
                    m_db.UpdateAppendD(strsql, _dtRow, _fieldName);
                    break;
                
                case "recved_yn":          //recved_yn
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                case "card_yn":            //card_yn
                    m_db.UpdateAppendN(strsql, _dtRow, _fieldName);
                    break;

                // Stamps the column with the database's NOW(), ignoring the row's value.
                case "data_updated":
                    m_db.UpdateAppendN(strsql, "data_updated", "NOW()");
                    break;
                // Every other column name, such as remarks or etax_appv_no, uses the A variant.
                default:
                    m_db.UpdateAppendA(strsql, _dtRow, _fieldName);
                    break;
            }
            m_db.UpdateAppendN(strsql, _dtRow, "data_updater");

            // The key value is formatted into the WHERE clause, so the row must hold a key set by
            // InsertRow or by loading.
            strsql.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sqlPrefix += strsql.ToString();

            if (m_db.ExecuteNonQuery(sqlPrefix) <= 0)
            {
                return false;
            }

            // Skipped for data_updated, whose stored value came from NOW() rather than the row.
            if (_fieldName != "data_updated")
            {
                _dtRow["data_updated"] = DateTime.Now;
            }

            _dtRow.AcceptChanges();

            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code))
            {
                return false;
            }

            // A user message is shown only when the delete itself affects zero rows.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show(Resources.MSG_DEL_FAIL);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires writedate, ccode_o and ocode, in that order, and limits remarks to 100
        /// characters. It stops at the first failing check.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("작성일자", "writedate", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("거래처", "ccode_o", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("사업장", "ocode", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code))
            {
                return false;
            }


            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            var dr = base.GetNewRow(_dtTable);

            return dr;
        }

        /// <summary>
        /// Removes master _midx only if the detail table has no row with that midx. Nothing is
        /// reported, whether it deletes a row or not.
        /// </summary>
        public void DeleteEmptyMaster(int _midx)
        {
            string sql = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx, TABLE_DET_NAME);
            m_db.ExecuteNonQuery(sql);
        }
    }
}
