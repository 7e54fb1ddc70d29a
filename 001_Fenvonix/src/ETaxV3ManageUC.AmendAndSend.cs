/*
 * Creates amended and minus sales tax invoice records in the local sale_tax_m/sale_tax_d tables,
 * and sends selected electronic invoices to the tax office in one batch. Each save method first
 * calls GetETaxStartSerial, which fills the shared fields m_sOcode_Hide, m_sCcode_Hide, m_sTaxSn,
 * m_sBookNo and m_sIsueNo that its INSERT statements read, so that call must come before any SQL
 * is built. CheckAutoMinusTax sets m_midx_change, and GetEtaxChangeTable writes that value into
 * every row's midx. That midx decides whether the save methods insert fresh VALUES or copy from an
 * existing master with INSERT ... SELECT. Each save writes one master row, takes its new id from
 * GetLastID, then writes the detail rows; if a detail insert fails, DeleteTaxNo removes both.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using DevExpress.Xpf.Grid;
using ZalneVia.DB;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using MjWpfControls;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace Fenvonix
{
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal by doubling backslashes and
        /// single quotes; null becomes an empty string. For example, a\b'c becomes a\\b''c. Every
        /// free-text value in the statements below passes through here, while numeric parts go
        /// through int.Parse or double.Parse instead.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Saves an amended invoice built from _dTable: row 0 supplies the master fields and every
        /// row becomes one detail line. An empty midx means there is no stored original, so the
        /// master values come from the codes GetETaxStartSerial resolved. Otherwise the new master
        /// copies office, customer and card flag from the stored master with that midx. _bMsg is
        /// only passed on to GetETaxStartSerial to silence its lookup messages. Errors are reported
        /// in a message box and the method returns without throwing.
        /// </summary>
        private void SaveAutoNewTax(DataTable _dTable, bool _bMsg = true)
        {
            DataRow row = _dTable.Rows[0];
            string sSql = string.Empty;
            string midx = row["midx"].ToString();
            string pubcode = row["pubcode"].ToString();
            string sappvno = row["sappvno"].ToString();
            string changereason = row["changereason"].ToString();

            // 사업장코드 및 거래처 코드 determine
            GetETaxStartSerial(row, _bMsg);

            // The serial fields read below were filled by the GetETaxStartSerial call just above,
            // so that call has to stay ahead of the SQL building.
            sIssueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // With an empty midx, GetETaxStartSerial leaves m_sOcode_Hide or m_sCcode_Hide empty
            // when the office or customer lookup fails. That is the signal to stop here without
            // inserting anything; its message, if enabled, has already been shown.
            if (midx == "")
            {
                string sDateWrite = string.Empty;
                if (m_sOcode_Hide == "" || m_sCcode_Hide == "")
                    return;

                sSql = " INSERT INTO sale_tax_m ( ";
                sSql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
                sSql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
                sSql += " data_created, data_creator, data_updater)";
                sSql += " VALUES ( ";
                sSql += " " + m_sOcode_Hide;
                // The three serials are strings such as "001"; int.Parse turns them into plain
                // numbers, so "001" is written as 1.
                sSql += " , " + int.Parse(m_sTaxSn).ToString();
                sSql += " , " + int.Parse(m_sBookNo).ToString();
                sSql += " , " + int.Parse(m_sIsueNo).ToString();
                sSql += " , 1";
                // tax_type_real "00", "01" and "02" map to tax_type 0, 1 and 2.
                if (row["tax_type_real"].ToString() == "00")
                {
                    sSql += " , 0";
                }
                else if (row["tax_type_real"].ToString() == "01")
                {
                    sSql += " , 1";
                }
                else if (row["tax_type_real"].ToString() == "02")
                {
                    sSql += " , 2";
                }

                sSql += " , " + m_sCcode_Hide;
                // writedate arrives as yyyyMMdd and is reformatted to yyyy-MM-dd. In this branch
                // the same date at 00:00:00 is used as issue_dttime. Any value not in that exact
                // form makes ParseExact throw.
                sDateWrite = DateTime.ParseExact(row["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                sSql += " , '" + sDateWrite + "'";
                sSql += " , '" + sDateWrite + " 00:00:00'";
                sSql += " , 0";
                sSql += " , ''";

                // recved_yn "01" is stored as 1 and every other value as 0.
                if (row["recved_yn"].ToString() == "01")
                {
                    sSql += " , 1";
                } else {
                    sSql += " , 0";
                }
                sSql += " , 0";
                // sappvno, pubcode and changereason go to etax_appv_no, etax_srvc_no and
                // cng_reason. etax_srvc_no is the column CheckAutoMinusTax searches when it looks
                // up a stored invoice by service number.
                sSql += ", '" + EscapeSql(sappvno) + "'";
                sSql += ", '" + EscapeSql(pubcode) + "'";
                sSql += ", '" + EscapeSql(changereason) + "'";
                sSql += ", NOW()";
                sSql += ", " + GVar.LoginUser.UserCode.ToString();
                sSql += ", " + GVar.LoginUser.UserCode.ToString();
                sSql += " )";


                // A result of zero or less counts as failure; no master row exists yet, so nothing
                // has to be undone.
                if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                {
                    MessageBox.Show("수정세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                    return;
                }


                // GetLastID is read right after the master insert so the detail lines can point at
                // the new master's midx.
                int lastcode = m_dbObject.GetLastID();

                sSql = string.Empty;

                // Each row becomes detail line seq i + 1, so seq runs 1, 2, 3 in table order.
                for (int i = 0; i < _dTable.Rows.Count; i++)
                {
                    DataRow arow = _dTable.Rows[i];
                    sSql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
                    sSql += " qty, price, sup_amt, vat, remarks, ";
                    sSql += " data_created, data_creator, data_updater) VALUES (";
                    sSql += " " + lastcode.ToString();
                    sSql += ", " + (i + 1).ToString();

                    // An empty dealdate falls back to the master writedate, so every detail line
                    // gets a date.
                    if (arow["dealdate"].ToString() == "")
                    { // 마스터에서 가져오기
                        sSql += ", '" + DateTime.ParseExact(row["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd") + "'";
                    }
                    else
                    {
                        sSql += ", '" + DateTime.ParseExact(arow["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd") + "'";
                    }


                    sSql += ", '" + EscapeSql(arow["pname"].ToString()) + "'";
                    sSql += ", '" + EscapeSql(arow["pnorm"].ToString()) + "'";
                    sSql += ", '" + EscapeSql(arow["unit"].ToString()) + "'";
                    // Numbers are parsed from the row text with double.Parse and appended using
                    // the current culture's number formatting; an empty or non-numeric cell throws
                    // here.
                    sSql += ", " + double.Parse(arow["qty"].ToString());
                    sSql += ", " + double.Parse(arow["price"].ToString());
                    sSql += ", " + double.Parse(arow["sup_amt"].ToString());
                    sSql += ", " + double.Parse(arow["vat"].ToString());
                    sSql += ", '" + EscapeSql(arow["remarks_d"].ToString()) + "'";
                    sSql += " , NOW()";
                    sSql += " , " + GVar.LoginUser.UserCode.ToString();
                    sSql += " , " + GVar.LoginUser.UserCode.ToString();
                    sSql += " )";

                    //detail exec query
                    if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                    {
                        // DeleteTaxNo removes the new master and any detail lines already written
                        // for it, so a failed line leaves no partial invoice behind.
                        DeleteTaxNo(lastcode);
                        MessageBox.Show("수정세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }

                return;
            }

            // original is the same row 0 as row; it supplies writedate, remarks_m and recved_yn.
            DataRow original = _dTable.Rows[0];
            sSql = " INSERT INTO sale_tax_m ( ";
            sSql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
            sSql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
            sSql += " data_created, data_creator, data_updater)";
            // INSERT ... SELECT takes ocode, ccode_o and card_yn from the stored master with this
            // midx; everything else comes from the row and the new serials. If no master has that
            // midx, no row is inserted, and the zero count is reported as an error below.
            sSql += " SELECT a.ocode ";
            sSql += " , " + int.Parse(m_sTaxSn).ToString();
            sSql += " , " + int.Parse(m_sBookNo).ToString();
            sSql += " , " + int.Parse(m_sIsueNo).ToString();
            sSql += " , 1 ";

            if (original["tax_type_real"].ToString() == "00")
            {
                sSql += " , 0";
            }
            else if (original["tax_type_real"].ToString() == "01")
            {
                sSql += " , 1";
            }
            else if (original["tax_type_real"].ToString() == "02")
            {
                sSql += " , 2";
            }
            sSql += ", a.ccode_o";
            sSql += ", '" + DateTime.ParseExact(original["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd") + "'";
            // Here issue_dttime is the current server time, unlike the VALUES branch, which uses
            // the writedate at midnight.
            sSql += ", NOW()";
            sSql += ", " + 0;
            sSql += ", '" + EscapeSql(original["remarks_m"].ToString()) + "'";
            // recved_yn is parsed as a number, so "01" becomes 1 and "00" becomes 0; a non-numeric
            // value throws.
            sSql += ", " + int.Parse(original["recved_yn"].ToString());
            sSql += ", a.card_yn ";
            sSql += ", '" + EscapeSql(sappvno) + "'";
            sSql += ", '" + EscapeSql(pubcode) + "'";
            sSql += ", '" + EscapeSql(changereason) + "'";
            sSql += ", NOW()";
            sSql += ", " + GVar.LoginUser.UserCode.ToString();
            sSql += ", " + GVar.LoginUser.UserCode.ToString();
            sSql += " from sale_tax_m as a where a.midx = " + midx;


            //insert 실행
            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
            {
                MessageBox.Show("수정세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                return;
            }


            // chk_midx is the new master's id; apart from this id, the detail loop below matches
            // the one in the VALUES branch.
            int chk_midx = m_dbObject.GetLastID();

            sSql = string.Empty;

            for (int i = 0; i < _dTable.Rows.Count; i++)
            {
                DataRow arow = _dTable.Rows[i];
                sSql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
                sSql += " qty, price, sup_amt, vat, remarks, ";
                sSql += " data_created, data_creator, data_updater) VALUES (";
                sSql += " " + chk_midx.ToString();
                sSql += ", " + (i + 1).ToString();
                if (arow["dealdate"].ToString() == "")
                {
                    sSql += ", '" + DateTime.ParseExact(original["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd") + "'";
                }
                else
                {
                    sSql += ", '" + DateTime.ParseExact(arow["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd") + "'";
                }
                sSql += ", '" + EscapeSql(arow["pname"].ToString()) + "'";
                sSql += ", '" + EscapeSql(arow["pnorm"].ToString()) + "'";
                sSql += ", '" + EscapeSql(arow["unit"].ToString()) + "'";
                sSql += ", " + double.Parse(arow["qty"].ToString());
                sSql += ", " + double.Parse(arow["price"].ToString());
                sSql += ", " + double.Parse(arow["sup_amt"].ToString());
                sSql += ", " + double.Parse(arow["vat"].ToString());
                sSql += ", '" + EscapeSql(arow["remarks_d"].ToString()) + "'";
                sSql += " , NOW()";
                sSql += " , " + GVar.LoginUser.UserCode.ToString();
                sSql += " , " + GVar.LoginUser.UserCode.ToString();
                sSql += " )";

                //detail exec query
                if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                {
                    DeleteTaxNo(chk_midx);
                    MessageBox.Show("수정세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                    return;
                }
            }
        }

        /// <summary>
        /// Saves a minus invoice. With an empty midx it inserts a master and details from _dTable
        /// as SaveAutoNewTax does, except that detail remarks are always empty and lookup messages
        /// always show. With a midx it copies the stored master, except for the serials, approval
        /// number, service number and reason. It also copies that master's detail lines with qty,
        /// sup_amt and vat negated. Errors are shown in a message box and the method returns
        /// without throwing.
        /// </summary>
        private void SaveAutoMinusTax(DataTable _dTable)
        {
            DataRow row = _dTable.Rows[0];
            string sSql = string.Empty;
            string midx = row["midx"].ToString();
            string pubcode = row["pubcode"].ToString();
            string sappvno = row["sappvno"].ToString();
            string changereason = row["changereason"].ToString();

            GetETaxStartSerial(row);

            sIssueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


            // Same VALUES path as in SaveAutoNewTax; it stops without a message of its own when
            // the office or customer code could not be resolved.
            if (midx == "")
            {
                string sDateWrite = string.Empty;
                if (m_sOcode_Hide == "" || m_sCcode_Hide == "")
                    return;

                sSql = " INSERT INTO sale_tax_m ( ";
                sSql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
                sSql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
                sSql += " data_created, data_creator, data_updater)";
                sSql += " VALUES ( ";
                sSql += " " + m_sOcode_Hide;
                sSql += " , " + int.Parse(m_sTaxSn).ToString();
                sSql += " , " + int.Parse(m_sBookNo).ToString();
                sSql += " , " + int.Parse(m_sIsueNo).ToString();
                sSql += " , 1";

                if (row["tax_type_real"].ToString() == "00")
                {
                    sSql += " , 0";
                }
                else if (row["tax_type_real"].ToString() == "01")
                {
                    sSql += " , 1";
                }
                else if (row["tax_type_real"].ToString() == "02")
                {
                    sSql += " , 2";
                }
                sSql += " , " + m_sCcode_Hide;
                sDateWrite = DateTime.ParseExact(row["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                sSql += " , '" + sDateWrite + "'";
                sSql += " , '" + sDateWrite + " 00:00:00'";
                sSql += " , 0";
                sSql += " , ''";

                if (row["recved_yn"].ToString() == "01")
                {
                    sSql += " , 1";
                } else {
                    sSql += " , 0";
                }
                sSql += " , 0";
                sSql += ", '" + EscapeSql(sappvno) + "'";
                sSql += ", '" + EscapeSql(pubcode) + "'";
                sSql += ", '" + EscapeSql(changereason) + "'";
                sSql += ", NOW()";
                sSql += ", " + GVar.LoginUser.UserCode.ToString();
                sSql += ", " + GVar.LoginUser.UserCode.ToString();
                sSql += " )";


                if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                {
                    MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");

                    return;
                }

                // lastidx is the new master's midx, used by every detail line below.
                int lastidx = m_dbObject.GetLastID();

                for (int i = 0; i < _dTable.Rows.Count; i++)
                {
                    DataRow arow = _dTable.Rows[i];
                    sDateWrite = "";


                    // The date is resolved before the statement is built; an empty dealdate takes
                    // the master writedate.
                    if (arow["dealdate"].ToString() == "")
                    { // 마스터에서 가져오기
                        sDateWrite = DateTime.ParseExact(row["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        sDateWrite = DateTime.ParseExact(arow["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    }

                    sSql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
                    sSql += " qty, price, sup_amt, vat, remarks, ";
                    sSql += " data_created, data_creator, data_updater) ";
                    sSql += " VALUES ( ";
                    sSql += " " + lastidx.ToString();
                    sSql += ", " + (i + 1).ToString();
                    sSql += " ,'" + sDateWrite + "'";
                    sSql += " ,'" + EscapeSql(arow["pname"].ToString()) + "'";
                    sSql += " ,'" + EscapeSql(arow["pnorm"].ToString()) + "'";
                    sSql += " ,'" + EscapeSql(arow["unit"].ToString()) + "'";
                    sSql += " ," + double.Parse(arow["qty"].ToString());
                    sSql += " ," + double.Parse(arow["price"].ToString());
                    sSql += " ," + double.Parse(arow["sup_amt"].ToString());
                    sSql += " ," + double.Parse(arow["vat"].ToString());
                    // Detail remarks are written empty in this branch; remarks_d from the row is
                    // not read.
                    sSql += " , ''";
                    sSql += " , NOW()";
                    sSql += " , " + GVar.LoginUser.UserCode.ToString();
                    sSql += " , " + GVar.LoginUser.UserCode.ToString();
                    sSql += " )";


                    //detail exec query
                    if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                    {
                        // Removes the new master and any earlier lines when a line fails.
                        DeleteTaxNo(lastidx);
                        MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }

                return;
            }


            // Copies every master column except the serials, etax_appv_no, etax_srvc_no and
            // cng_reason from the stored master. tax_type, writedate and remarks therefore stay as
            // on the original, and the row's values for them are ignored.
            sSql = " INSERT INTO sale_tax_m ( ";
            sSql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
            sSql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
            sSql += " data_created, data_creator, data_updater)";
            sSql += " SELECT a.ocode ";
            sSql += " , " + int.Parse(m_sTaxSn).ToString();
            sSql += " , " + int.Parse(m_sBookNo).ToString();
            sSql += " , " + int.Parse(m_sIsueNo).ToString();
            sSql += " , 1, a.tax_type, a.ccode_o, a.writedate,";
            sSql += " a.issue_dttime, a.blank, a.remarks, a.recved_yn, a.card_yn ";
            sSql += ", '" + EscapeSql(sappvno) + "'";
            sSql += ", '" + EscapeSql(pubcode) + "'";
            sSql += ", '" + EscapeSql(changereason) + "'";
            sSql += ", NOW()";
            sSql += ", " + GVar.LoginUser.UserCode.ToString();
            sSql += ", " + GVar.LoginUser.UserCode.ToString();
            sSql += " from sale_tax_m as a where a.midx = " + midx;


            //insert 실행
            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
            {
                MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                return;
            }

            // chk_midx is the new master id the copied lines attach to.
            int chk_midx = m_dbObject.GetLastID();
            sSql = string.Empty;
            sSql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
            sSql += " qty, price, sup_amt, vat, remarks, ";
            sSql += " data_created, data_creator, data_updater) ";
            sSql += " SELECT ";
            sSql += chk_midx.ToString();
            sSql += " , seq, dealdate, pname, pnorm, unit ";
            // Quantity and both amounts flip sign while unit price stays positive. For example, a
            // line with qty 3, price 1000, sup_amt 3000 and vat 300 becomes -3, 1000, -3000, -300.
            // seq and dealdate are copied unchanged.
            sSql += " , -qty, price, -sup_amt, -vat, remarks ";
            sSql += " , NOW()";
            sSql += " , " + GVar.LoginUser.UserCode.ToString();
            sSql += " , " + GVar.LoginUser.UserCode.ToString();
            sSql += " from sale_tax_d as a where a.midx = " + midx;

            // One statement copies all lines at once. If the original has no detail lines the
            // count is 0, which is treated as a failure and the new master is removed.
            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
            {
                DeleteTaxNo(chk_midx);
                MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                return;
            }
        }

        /// <summary>
        /// Deletes the detail lines first, then the master. The results are not checked, so a
        /// delete that matches nothing passes without notice.
        /// </summary>
        private void DeleteTaxNo(int _iMidx)
        {
            string sSql = string.Empty;

            sSql = "delete from sale_tax_d where midx = " + _iMidx.ToString();
            GVar.Db.ExecuteNonQuery(sSql);

            sSql = "delete from sale_tax_m where midx = " + _iMidx.ToString();
            GVar.Db.ExecuteNonQuery(sSql);
        }

        /// <summary>
        /// Looks up a stored invoice by service number and leaves its midx in m_midx_change. It
        /// leaves an empty string instead when the number is null or empty, no master has that
        /// etax_srvc_no, or that master has no detail lines. GetEtaxChangeTable copies this value
        /// into each row's midx, which decides between the INSERT ... SELECT and VALUES paths in
        /// the save methods.
        /// </summary>
        private void CheckAutoMinusTax(string _sPubcode)
        {
            // Resetting first means every early return leaves the empty value rather than one from
            // an earlier call.
            m_midx_change = "";

            if (_sPubcode == "" || _sPubcode == null)
                return;


            DataTable dt;
            string sSql = string.Empty;

            sSql = "";
            sSql += "select midx from sale_tax_m";
            sSql = sSql + " where etax_srvc_no = '" + EscapeSql(_sPubcode) + "'";
            dt = GVar.Db.GetDataTable(sSql);

            if (dt.Rows.Count == 0)
                return;

            // If several masters match, only the first returned row is used.
            DataRow row = dt.Rows[0];

            sSql = "";
            sSql += "select seq from sale_tax_d";
            sSql = sSql + " where midx = " + row["midx"].ToString();
            dt = GVar.Db.GetDataTable(sSql);

            // A master without detail lines counts as not found.
            if (dt.Rows.Count == 0)
                return;

            m_midx_change = row["midx"].ToString();
        }

        /// <summary>
        /// Turns invoice rows into a change table. tblEtaxChange refers to the same DataTable as
        /// _mDtTable, so rows are edited in place and the returned table is the input itself; row_o
        /// and newRow are the same row. Each row gets its midx from m_midx_change, and the change
        /// reason, approval number and date from the shared fields.
        /// </summary>
        private DataTable GetEtaxChangeTable(DataTable _mDtTable)
        {
            DataTable tblEtaxChange = _mDtTable;
            for (int i = 0; i < _mDtTable.Rows.Count; i++)
            {
                DataRow row_o = _mDtTable.Rows[i];
                DataRow newRow = tblEtaxChange.Rows[i];

                newRow["midx"] = m_midx_change;
                newRow["changereason"] = m_sTaxCngReason;
                newRow["changebillappv"] = m_sTaxCngAPPV;
                newRow["changebilldate"] = m_sTaxCngDate;
                // tax_type needs at least four characters: the first two pick the class and the
                // last two are kept. For example, "0101" becomes "0201" and "0305" becomes "0405";
                // "02xx" and "04xx" keep their class.
                if (row_o["tax_type"].ToString().Substring(0, 2) == "01" || row_o["tax_type"].ToString().Substring(0, 2) == "02")
                {
                    newRow["tax_type"] = "02" + row_o["tax_type"].ToString().Substring(2, 2);
                }
                else if (row_o["tax_type"].ToString().Substring(0, 2) == "03" || row_o["tax_type"].ToString().Substring(0, 2) == "04")
                {
                    newRow["tax_type"] = "04" + row_o["tax_type"].ToString().Substring(2, 2);
                }
                else
                {
                    // Any other prefix shows a message and returns null; rows before this one have
                    // already been changed in place.
                    MessageBox.Show("예기치 않은 코드가 발견되었습니다.\n\ntax_type = " + row_o["tax_type"].ToString().Substring(0, 2), "확인");
                    return null;
                }

                // Sums and line values are negated and stored back as text, so sup_amt "5000"
                // becomes "-5000". Unlike the SQL copy in SaveAutoMinusTax, price is negated here
                // too.
                newRow["sup_amt_sum"] = (-double.Parse(newRow["sup_amt_sum"].ToString())).ToString();
                newRow["vat_sum"] = (-double.Parse(newRow["vat_sum"].ToString())).ToString();
                newRow["qty"] = (-double.Parse(newRow["qty"].ToString())).ToString();
                newRow["price"] = (-double.Parse(newRow["price"].ToString())).ToString();
                newRow["sup_amt"] = (-double.Parse(newRow["sup_amt"].ToString())).ToString();
                newRow["vat"] = (-double.Parse(newRow["vat"].ToString())).ToString();
            }

            return tblEtaxChange;
        }

        /// <summary>
        /// Resolves the office code, the year and the next serials for a new master, leaving them
        /// in m_sOcode_Hide, m_sCcode_Hide, m_sTaxSn, m_sBookNo and m_sIsueNo. With an empty midx
        /// the codes come from the business numbers on _dRow; with a midx, the office and year come
        /// from the stored master. The serial queries count only rows of that office and that
        /// writedate year.
        /// </summary>
        private void GetETaxStartSerial(DataRow _dRow, bool _bMsg = true)
        {
            string sSql;
            DataTable dt;
            int chk_midx;

            string sYear;

            string midx = _dRow["midx"].ToString();

            if (midx == "")
            {

                string CompSn_My = _dRow["o_comp_sn"].ToString();
                string CompSn_Cust = _dRow["c_comp_sn"].ToString();

                // Both codes are cleared first, so a failed lookup leaves them empty, which the
                // save methods check before inserting.
                m_sOcode_Hide = string.Empty;
                m_sCcode_Hide = string.Empty;

                // 사업장 코드 추출
                if (CompSn_My == txtOCompSn.Text.Replace("-", ""))
                {
                    // When the number matches the office field shown on screen, with hyphens
                    // removed, the logged-in user's office code is used without a query.
                    chk_midx = GVar.LoginUser.OfficeCode;
                    m_sOcode_Hide = chk_midx.ToString();
                }
                else
                {
                    // A 10-digit number is rewritten in 3-2-5 hyphen form, so 1234567890 becomes
                    // 123-45-67890, to match the stored comp_sn.
                    if (CompSn_My.Length == 10)
                        CompSn_My = CompSn_My.Substring(0, 3) + "-" + CompSn_My.Substring(3, 2) + "-" + CompSn_My.Substring(5, 5);

                    sSql = "";
                    sSql = "select code from offices as a where a.comp_sn = '" + EscapeSql(CompSn_My) + "' and a.hidden = 0";
                    dt = GVar.Db.GetDataTable(sSql);
                    // If no visible office has that number, the method stops with both codes empty
                    // and the serial fields untouched.
                    if (dt.Rows.Count == 0)
                    {
                        if (_bMsg)
                            MessageBox.Show("사업장 코드를 알 수 없어 프로그램 DB에 계산서를 생성하지 못했습니다.", "확인");

                        return;
                    }
                    m_sOcode_Hide = dt.Rows[0]["code"].ToString();
                    chk_midx = Int32.Parse(m_sOcode_Hide);
                }



                // 거래처 코드 추출
                if (CompSn_Cust.Length == 10)
                    CompSn_Cust = CompSn_Cust.Substring(0, 3) + "-" + CompSn_Cust.Substring(3, 2) + "-" + CompSn_Cust.Substring(5, 5);
                else if (CompSn_Cust.Length == 13)
                    CompSn_Cust = CompSn_Cust.Substring(0, 6) + "-" + CompSn_Cust.Substring(6, 7);


                // The customer number was reformatted just above: 10 digits as 3-2-5, 13 digits as
                // 6-7, and other lengths unchanged.
                sSql = "";
                // Ordering by code puts the lowest code first when several customers share the
                // number.
                sSql = "select code, comp_name from customer_offices as a where a.comp_sn = '" + EscapeSql(CompSn_Cust) + "' and a.hidden = 0 order by code";
                dt = GVar.Db.GetDataTable(sSql);
                if (dt.Rows.Count == 0)
                {
                    if (_bMsg)
                        MessageBox.Show(string.Format("사업자번호({0})에 해당하는 거래처가 등록되어 있지 않아 프로그램DB에 계산서를 생성하지 못했습니다.", CompSn_Cust), "확인");
                    return;
                }

                // If several customers match, the one with the lowest code is used, and the
                // message says which one.
                if (dt.Rows.Count > 1)
                {
                    if (_bMsg)
                        MessageBox.Show(string.Format("동일 사업자 번호({0})를 가진 거래처가 여러건 발견되었습니다.", CompSn_Cust) + "\n\n[" + dt.Rows[0]["code"].ToString() + "] " + dt.Rows[0]["comp_name"].ToString() + "거래처로 임의처리합니다.", "확인");
                }

                m_sCcode_Hide = dt.Rows[0]["code"].ToString();

                // 계산서번호 추출
                sYear = _dRow["writedate"].ToString().Substring(0, 4);
                
            }
            else
            {
                // For an existing master, office and year come from that master. If the midx is
                // not found, the logged-in office and the current year are used instead. A
                // non-numeric midx makes Int32.Parse throw.
                sSql = "";
                sSql = "select ocode, date_format(writedate,'%Y') as writedate from sale_tax_m where midx = " + Int32.Parse(midx).ToString();
                dt = GVar.Db.GetDataTable(sSql);
                if (dt.Rows.Count == 0)
                {
                    chk_midx = GVar.LoginUser.OfficeCode;
                    sYear = DateTime.Now.ToString("yyyy");
                }
                else
                {
                    DataRow row = dt.Rows[0];
                    chk_midx = Int32.Parse(row["ocode"].ToString());
                    sYear = row["writedate"].ToString();
                }
            }


            // From here on, chk_midx holds the office code, not an invoice id.
            m_sTaxSn = string.Empty;
            m_sBookNo = string.Empty;
            m_sIsueNo = string.Empty;

            // This filter is shared by all three serial queries: same office, and a writedate
            // beginning with the year.
            sSql = " ocode = " + chk_midx.ToString();
            sSql = sSql + " and writedate like '" + sYear + "%'";
            // taxsn is the next code among those rows, with width 6 passed to GetNextCode.
            m_sTaxSn = m_dbObject.GetNextCode(sSql, "taxsn", 6).ToString();

            string sBookNo1;
            string sBookNo2;

            sBookNo1 = m_dbObject.GetMaxCode(sSql, "bookno1", 3).ToString();

            // A maximum of 0 means no book exists yet, so numbering starts at book 001.
            if (Int32.Parse(sBookNo1) == 0)
                sBookNo1 = "001";

            m_sBookNo = sBookNo1;

            // bookno2 is the next issue number within the highest book.
            sSql = sSql + " and bookno1 = " + int.Parse(m_sBookNo).ToString();
            sBookNo2 = m_dbObject.GetNextCode(sSql, "bookno2", 3).ToString();

            // A result longer than three characters, such as 1000, moves to the next book and
            // restarts the issue number at 001. For example, book 007 becomes book 008 with issue
            // 001.
            if (sBookNo2.Length > 3)
            {
                m_sBookNo = (Int32.Parse(m_sBookNo) + 1).ToString().PadLeft(3, '0');
                sBookNo2 = "001";
            }
           
            m_sIsueNo = sBookNo2;
        }


        private void btnNtsSend_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true, true))
                {
                return;
            }

            // cmbDBtype index 1 is refused.
            if (cmbDBtype.SelectedIndex == 1)
            {
                MessageBox.Show("과거DB는 지원하지 않는 기능입니다.");
                return;
            }

            if (!ModETax_OpenNet.OPNET_LogIn(this.Owner, false))
            {
                return;
            }

            string _sPubcode = string.Empty;
            string _sPubcodeList = string.Empty;
            bool chk_exist;
            DataTable dt;
            string sSql;

            _sPubcode = string.Empty;
            _sPubcodeList = string.Empty;
            int SndCount = 0;
            string sndstatus;

            foreach (DataRowView arow in dataGrid1.SelectedItems)
            {

                if (arow.Row["snd_status_cd"].ToString() != "I")
                    continue;

                // 2021-02-20 수정 계산서 한쪽만 전송 되지 않도록 처리
                if (arow.Row["snd_status_cd"].ToString() == "I" && arow.Row["etaxbil_rvs_cs_cd"].ToString() == "01")
                {
                    chk_exist = false;
                    int iPairIndex = GetPairRow(arow);
                    if (iPairIndex != -1)
                    {
                        DataRow pairedRow = m_dtTable.Rows[iPairIndex];
                        foreach (DataRowView arow2 in dataGrid1.SelectedItems)
                        {
                            if (pairedRow["srvc_busn_mgmt_no"].ToString() == arow2.Row["srvc_busn_mgmt_no"].ToString())
                            {
                                chk_exist = true;
                                break;
                            }
                        }
                        if(!chk_exist)
                        {
                            MessageBox.Show("수정계산서 [기재사항 착오 정정]은 2장 모두 한번에 전송을 해야 합니다.\n\n1장만 전송은 불가합니다.\n\n줄번호:" + (iPairIndex + 1).ToString(), "확인");
                            return;
                        }
                    }
                }


                // Classes 03 and 04 with an isu_date before the date in this check are refused,
                // and the whole send stops.
                if (arow.Row["etaxbil_cl_cd"].ToString() == "03" || arow.Row["etaxbil_cl_cd"].ToString() == "04")
                {
                    if (Convert.ToDateTime(arow.Row["isu_date"].ToString()) < Convert.ToDateTime("2013-04-01"))
                    {
                        MessageBox.Show("소득세법에 의거해 2013-04-01일 거래분부터 면세계산서 전송이 가능합니다.");
                        return;
                    }
                }

                sSql = string.Empty;
                sSql = "select snd_status_cd";
                sSql += " from tn_eaaa";
                sSql = sSql + " where srvc_busn_mgmt_no = '" + EscapeSql(arow.Row["srvc_busn_mgmt_no"].ToString()) + "'";

                // The remote connection is opened and closed for each row, with its connection
                // settings decrypted by GVar.CRYPT_KEY each time.
                if (!EtaxDb.OpenDB(ModETax_OpenNet.EBILL_DB_HOST,
                    ZalneVia.Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_NAME, GVar.CRYPT_KEY),
                    ZalneVia.Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY),
                    ZalneVia.Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY),
                    ";allow user variables=true;"))
                {
                    EtaxDb.CloseDB(true);
                    MessageBox.Show("전자세금계산서 서버접속중 오류가 발생하였습니다.\n\n잠시후 다시 시도하여 주십시오,", "확인");
                    return;
                }

                dt = EtaxDb.GetDataTable(sSql);
                EtaxDb.CloseDB(true);
                // If the remote side has no row for the number, this is reported as a server error
                // and the send is aborted.
                if (dt.Rows.Count == 0)
                {
                    MessageBox.Show("전자세금계산서 서버접속중 오류가 발생하였습니다.\n\n잠시후 다시 시도하여 주십시오,", "확인");
                    return;
                }

                sndstatus = dt.Rows[0]["snd_status_cd"].ToString();

                if (sndstatus == "I")
                {
                    _sPubcode = _sPubcode + arow.Row["srvc_busn_mgmt_no"].ToString() + "|";
                    _sPubcodeList = _sPubcodeList + ", '" + arow.Row["srvc_busn_mgmt_no"].ToString() + "'";
                    SndCount++;
                }
                else
                {
                    string sNts_tx = "";
                    switch (sndstatus)
                    {
                        case "E":
                            sNts_tx = "접수중";
                            break;
                        case "S":
                            sNts_tx = "전송요청";
                            break;
                        case "I":
                            sNts_tx = "미전송";
                            break;
                        case "D":
                            sNts_tx = "전송취소";
                            break;
                    }

                    // A status outside the listed codes leaves nts_tx empty.
                    arow.Row["nts_tx"] = sNts_tx;
                    arow.Row["snd_status_cd"] = sndstatus;
                }


            }

            // SndCount counts only the queued rows.
            if (SndCount == 0)
            {
                MessageBox.Show("국세청 전송 가능한 내역이 없습니다. 전송할 자료를 선택해주십시요.\n\n국세청 전송상태가 [미전송]인 자료만 [국세청전송]이 가능합니다.", "확인");
                return;
            }

            if (MessageBox.Show("선택된 계산서를 국세청 서버로 전송하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            // Drops the trailing pipe, so "A|B|" becomes "A|B"; the list drops its leading comma.
            // SndCount being above zero guarantees there is a character to remove.
            _sPubcode = _sPubcode.Substring(0, _sPubcode.Length - 1);        //공급거래목록 구분키 (각 세금계산서마다 다르게 생성되며 원본을 구분하는 식별자 역할을 합니다)
            _sPubcodeList = _sPubcodeList.Substring(1, _sPubcodeList.Length - 1);

            // Sends command code "02" with the pipe-joined numbers. Any reply other than the
            // success text shows an error, and the grid is refreshed either way.
            if (ModETax_OpenNet.OPNET_Command(_sPubcode, "02") != "정상처리")
            {
                MessageBox.Show("전송중 오류가 발생하였습니다", "확인");
            }

            RefreshSheet("");
        }

        /// <summary>
        /// The e-mail button only delegates to ReEamilSend.
        /// </summary>
        private void btnEMailSend_Click(object sender, RoutedEventArgs e)
        {
            ReEamilSend();
        }
    }
}
