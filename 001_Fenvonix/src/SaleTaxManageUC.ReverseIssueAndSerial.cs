/*
 * Creates negative sales tax invoices from a DataTable of e-tax invoice rows. When the first row
 * has no midx, the header and detail lines are inserted from the row values; otherwise the
 * existing sale_tax_m/sale_tax_d record is copied with its quantities and amounts negated, and
 * with _bInsSale a matching negative sale slip is also written. GetETaxStartSerial runs before any
 * SQL is built: it resolves m_sOcode_Hide and m_sCcode_Hide and fills m_sTaxSn, m_sBookNo and
 * m_sIsueNo, which the inserts read. CheckAutoMinusTax sets m_midx_change, which
 * GetEtaxChangeTable writes into every row while flipping receipt and charge codes and negating
 * amounts; GetEtaxChangeDisPlayTable then copies the rows into a display-shaped table.
 * SetStartSerial applies the same numbering rules to the form's text boxes, Set_Form switches the
 * controls between the two print modes, and IsTabStopColumn and CellValueChange drive grid
 * editing.
 */
using System;
using System.Web;
using System.Management;
using System.Linq;
using System.Windows.Forms;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.ComponentModel;

using System.Data;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.Xpf.Core;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using ZalneVia.DB;
using ZalneVia.Email;

namespace Fenvonix
{
	/// <summary>
	/// SaleTaxManageUC.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class SaleTaxManageUC : MdiChildCommon
	{
        //20170823 e세로 기능 추가
        #region e세로 관련 요청

        /// <summary>
        /// e세로
        /// 자동 역발행 매출세금계산서
        /// </summary>
        /// <param name="_dTable"></param>
        /// <param name="_bInsSale"></param>
        private void SaveAutoMinusTax(System.Data.DataTable _dTable, bool _bInsSale = false)
        {
            // Only the first row supplies header values (midx, pubcode, approval number, change
            // reason), so an empty table throws here.
            DataRow firstRow = _dTable.Rows[0];
            //20171113 e세로 역발행 예외처리
            string sql = string.Empty;

            string sMidx = firstRow["midx"].ToString();
            string sPubcode = firstRow["pubcode"].ToString();
            string sApprNo = firstRow["sappvno"].ToString();
            string sChangeReason = firstRow["changereason"].ToString();

            // This must run before any SQL is built. It fills the office and customer codes and
            // the serial members that both INSERT branches below read. If an office or customer
            // lookup fails, it leaves the codes empty, and the new-record branch checks for that.
            GetETaxStartSerial(firstRow);

            // Only in sale mode is a separate MySQL connection opened with the decrypted
            // ModETax_OpenNet settings. If the connection fails to open, it is closed and the
            // whole save is abandoned before anything is written.
            if (_bInsSale == true)
            {
                //매출 INS 전용
                Database dbSaleTax = new DbMySQL();
                if (!dbSaleTax.OpenDB(ModETax_OpenNet.EBILL_DB_HOST, Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_NAME, GVar.CRYPT_KEY), Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY), ";allow user variables=true;"))
                {
                    dbSaleTax.CloseDB();
                    return;
                }

                // The lookup is filtered by the approval number from the first row, and the
                // connection is closed right after it.
                dbSaleTax.GetMaxData("tn_eaaa_mjdata", "APP_CODE", "ETAXBIL_APPV_NO = '" + GMod.CnvSQLData(sApprNo) + "'", false);
                dbSaleTax.CloseDB();            
            }

            // sIssueTime is a class member, so this timestamp stays visible to other code in the
            // class after the method returns.
            sIssueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            #region 신규 생성
            // An empty midx means the invoice is not yet in sale_tax_m, so the header and details
            // are built from the row values. Any other midx takes the copy-and-negate path further
            // down.
            if (sMidx == "")
            {
                // Either code being empty means GetETaxStartSerial could not match a business
                // number. It has already shown a message, so this returns silently without
                // inserting anything.
                if (m_sOcode_Hide == "" || m_sCcode_Hide == "")
                {
                    return;
                }

                sql = " INSERT INTO sale_tax_m ( ";
                sql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
                sql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
                sql += " data_created, data_creator, data_updater)";
                sql += " VALUES ( ";
                sql += " " + m_sOcode_Hide;
                // int.Parse drops the zero padding of the serial strings, for example "007" is
                // written as 7. An empty or non-numeric value throws.
                sql += " , " + int.Parse(m_sTaxSn).ToString();
                sql += " , " + int.Parse(m_sBookNo).ToString();
                sql += " , " + int.Parse(m_sIsueNo).ToString();
                // immd_yn is always 1 for invoices created in this branch.
                sql += " , 1";
                // Maps tax_type_real to the stored tax_type: "00" (taxed) to 0, "01" (exempt) to
                // 1, "02" (zero-rated) to 2. Any other code appends no value for this column.
                if (firstRow["tax_type_real"].ToString() == "00")      //세금
                {
                    sql += " , 0";
                }
                else if (firstRow["tax_type_real"].ToString() == "01") //면세
                {
                    sql += " , 1";
                }
                else if (firstRow["tax_type_real"].ToString() == "02") //영세
                {
                    sql += " , 2";
                }

                sql = sql + " , " + m_sCcode_Hide;
                // writedate arrives as "yyyyMMdd" and is rewritten as "yyyy-MM-dd" for MySQL.
                // ParseExact throws on any other shape, including an empty string.
                string strWritedateTmp = DateTime.ParseExact(firstRow["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                sql = sql + " , '" + strWritedateTmp + "'";
                // issue_dttime reuses the write date at midnight rather than the current time held
                // in sIssueTime.
                sql = sql + " , '" + strWritedateTmp + " 00:00:00'";
                sql += " , 0";
                sql += " , ''";

                // recved_yn "01" (receipt) is stored as 1; every other value (charge) is stored as
                // 0.
                if (firstRow["recved_yn"].ToString() == "01")   //영수
                {
                    sql += " , 1";
                }
                else                                            //청구
                {
                    sql += " , 0";
                }
                // card_yn is always 0 here.
                sql += " , 0";
                sql = sql + ", '" + GMod.CnvSQLData(sApprNo) + "'";
                sql = sql + ", '" + GMod.CnvSQLData(sPubcode) + "'";
                sql = sql + ", '" + GMod.CnvSQLData(sChangeReason) + "'";
                sql += ", NOW()";
                // data_creator and data_updater both get the logged-in user's code.
                sql = sql + ", " + GVar.LoginUser.UserCode.ToString();
                sql = sql + ", " + GVar.LoginUser.UserCode.ToString();
                sql += " )";

                // Zero affected rows counts as failure. The header is the first write, so there is
                // nothing to roll back at this point.
                if (GVar.Db.ExecuteNonQuery(sql) <= 0)
                {
                    System.Windows.MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                    return;
                }
                // The new header's midx is read right after its insert and becomes the foreign key
                // for every detail line.
                int iTaxNo = m_dbObject.GetLastID();
                // Each row of _dTable becomes one sale_tax_d line, with seq numbered from 1 in
                // table order.
                for (int i = 0; i < _dTable.Rows.Count; i++)
                {
                    DataRow detRow = _dTable.Rows[i];

                    strWritedateTmp = "";
                    // A line without its own dealdate falls back to the header's write date.
                    if (detRow["dealdate"].ToString() == "")
                    {
                        strWritedateTmp = DateTime.ParseExact(firstRow["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        strWritedateTmp = DateTime.ParseExact(detRow["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    }
                    sql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
                    sql += " qty, price, sup_amt, vat, remarks, ";
                    sql += " data_created, data_creator, data_updater) ";
                    sql += " VALUES ( ";
                    sql = sql + " " + iTaxNo.ToString();
                    sql = sql + ", " + (i + 1).ToString();
                    sql = sql + " ,'" + strWritedateTmp + "'";
                    sql = sql + " ,'" + GMod.CnvSQLData(detRow["pname"].ToString()) + "'";
                    sql = sql + " ,'" + GMod.CnvSQLData(detRow["pnorm"].ToString()) + "'";
                    sql = sql + " ,'" + GMod.CnvSQLData(detRow["unit"].ToString()) + "'";
                    // In this branch the quantity and amounts are inserted with the sign they
                    // arrive with; no negation is applied.
                    sql = sql + " ," + double.Parse(detRow["qty"].ToString()).ToString();
                    sql = sql + " ," + double.Parse(detRow["price"].ToString()).ToString();
                    sql = sql + " ," + double.Parse(detRow["sup_amt"].ToString()).ToString();
                    sql = sql + " ," + double.Parse(detRow["vat"].ToString()).ToString();
                    sql += " , ''";
                    sql += " , NOW()";
                    sql = sql + " , " + GVar.LoginUser.UserCode.ToString();
                    sql = sql + " , " + GVar.LoginUser.UserCode.ToString();
                    sql += " )";

                    // A failed line insert calls DeleteTaxNo with the new header number before the
                    // message and return.
                    if (GVar.Db.ExecuteNonQuery(sql) <= 0)
                    {
                        DeleteTaxNo(iTaxNo);
                        System.Windows.MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }
                // The new-record branch ends here, so the copy path and the sale-slip insert below
                // never run for it.
                return;
            }
            #endregion
            //신규 생성과정이 아니면서 ETAXBIL_MIDX 가 넘어왔다면 역발행 계산서
            #region 역발행 계산서 생성

            sql = " INSERT INTO sale_tax_m ( ";
            // The new header copies the original selected by sMidx. It takes fresh
            // taxsn/bookno1/bookno2 values and the incoming approval number, service code and
            // change reason in place of the originals.
            sql += " ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate,";
            sql += " issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason,";
            sql += " data_created, data_creator, data_updater)";
            sql += " SELECT a.ocode ";
            sql = sql + " , " + int.Parse(m_sTaxSn).ToString();
            sql = sql + " , " + int.Parse(m_sBookNo).ToString();
            sql = sql + " , " + int.Parse(m_sIsueNo).ToString();
            //20170927 e세로 자동세금에서 넘어오는 역발행계산서일 경우 역발행처리가 1로 들어감. 예외처리
            if (_bInsSale == true)
            {
                // In sale mode immd_yn is written as 0, otherwise as 1. The remaining header
                // columns come straight from the original row.
                sql += " , 0, a.tax_type, a.ccode_o, a.writedate,";
            }
            else
            {
                sql += " , 1, a.tax_type, a.ccode_o, a.writedate,";
            }
            sql += " a.issue_dttime, a.blank, a.remarks, a.recved_yn, a.card_yn ";
            sql = sql + ", " + "'" + GMod.CnvSQLData(sApprNo) + "'";
            sql = sql + ", " + "'" + GMod.CnvSQLData(sPubcode) + "'";
            sql = sql + ", " + "'" + GMod.CnvSQLData(sChangeReason) + "'";
            sql += ", NOW()";
            sql = sql + ", " + GVar.LoginUser.UserCode.ToString();
            sql = sql + ", " + GVar.LoginUser.UserCode.ToString();
            // int.Parse throws if midx is not numeric, before any SQL runs.
            sql = sql + " from sale_tax_m as a where a.midx =" + int.Parse(sMidx).ToString();


            // Failure here means nothing has been written yet.
            if (GVar.Db.ExecuteNonQuery(sql) <= 0)
            {
                System.Windows.MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                return;
            }
            // miTaxNo is the new negative header and becomes midx for the copied detail lines.
            int miTaxNo = m_dbObject.GetLastID();
            sql = string.Empty;

            sql = " INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
            sql += " qty, price, sup_amt, vat, remarks, ";
            sql += " data_created, data_creator, data_updater) ";
            sql += " SELECT ";
            sql = sql + miTaxNo.ToString();
            sql += " , seq, dealdate, pname, pnorm, unit ";
            // Quantity, supply amount and VAT are negated while price keeps its sign. For example,
            // qty 3, price 1000, sup_amt 3000, vat 300 becomes -3, 1000, -3000, -300. seq,
            // dealdate and the text columns are copied unchanged.
            sql += " , -qty, price, -sup_amt, -vat, remarks ";
            sql += " , NOW()";
            sql = sql + " , " + GVar.LoginUser.UserCode.ToString();
            sql = sql + " , " + GVar.LoginUser.UserCode.ToString();
            sql = sql + " from sale_tax_d as a where a.midx = " + int.Parse(sMidx).ToString();

            // Zero affected rows, which also happens when the original has no detail lines, leads
            // to DeleteTaxNo on the new header and an abort.
            if (GVar.Db.ExecuteNonQuery(sql) <= 0)
            {
                DeleteTaxNo(miTaxNo);
                System.Windows.MessageBox.Show("(-)세금계산서 임의등록시 오류가 발생하였습니다!", "확인");
                return;
            }

            // Only in sale mode is a negative sale slip also written: one master row through
            // SaleMstTable and detail rows through SaleDetTable.
            if (_bInsSale == true)
            {
                //계산서를 발행했으므로 매출 insert도 발생
                TableBase mTableSM = new SaleMstTable(GVar.Db, BizMode.SALE);

                TableBase mTableSD = new SaleDetTable(GVar.Db, BizMode.SALE);
                DataTable mDTableSM;
                DataRow mNewDRow;   //매출전표 DataRow
                DataRow txDRow;     //계산서 DataRow
                mDTableSM = GVar.Db.GetEmptyDataTable(mTableSM.TableName);

                sql = string.Empty;
                // The slip's date, customer and office are read from the original invoice (sMidx),
                // not from the new negative one.
                sql = " SELECT ccode_o as ccode, ocode, writedate FROM sale_tax_m WHERE midx = " + int.Parse(sMidx).ToString();
                txDRow = GVar.Db.GetDataRow(sql);

                // The new row is built from the empty table's schema. Only the columns assigned
                // below are set explicitly.
                mNewDRow = mTableSM.GetNewRow(mDTableSM);
                mNewDRow["dealdate"] = txDRow["writedate"];
                mNewDRow["ccode"] = txDRow["ccode"];
                mNewDRow["ocode"] = txDRow["ocode"];
                mNewDRow["input_type"] = DataInputPath.TAX_AUTO_SALE;
                mNewDRow["data_creator"] = GVar.LoginUser.UserCode;
                mNewDRow["data_updater"] = GVar.LoginUser.UserCode;

                // Each detail line below reads mNewDRow["midx"] after this insert and uses it as
                // the new slip's key.
                if (mTableSM.InsertRow(mNewDRow, true) == false)
                {
                    System.Windows.MessageBox.Show("(-)매출내역 등록시 오류가 발생하였습니다!", "확인");
                    return;
                }


                // Sale lines linked to the original invoice through taxno are loaded and reused as
                // templates for the negative slip's lines.
                sql = "SELECT * FROM sale_d WHERE taxno = " + int.Parse(sMidx).ToString();
                DataTable sdt = GVar.Db.GetDataTable(sql);

                int dSeq = 0;
                foreach (DataRow mDrow in sdt.Rows)
                {
                    int i = GMod.ConvertToInt(mNewDRow["midx"]);

                    mDrow["midx"] = i;
                    mDrow["seq"] = ++dSeq;
                    // Quantities and every amount column, including tot_amt, box_qty and pce_qty,
                    // are multiplied by -1. For example, tot_amt 3300 becomes -3300, while price
                    // and other columns keep the values they had on the original line.
                    mDrow["qty"] = GMod.ConvertToDouble(mDrow["qty"]) * -1;
                    mDrow["sup_amt"] = GMod.ConvertToDouble(mDrow["sup_amt"]) * -1;
                    mDrow["vat"] = GMod.ConvertToDouble(mDrow["vat"]) * -1;
                    mDrow["tot_amt"] = GMod.ConvertToDouble(mDrow["tot_amt"]) * -1;
                    mDrow["box_qty"] = GMod.ConvertToDouble(mDrow["box_qty"]) * -1;
                    mDrow["pce_qty"] = GMod.ConvertToDouble(mDrow["pce_qty"]) * -1;
                    mDrow["data_creator"] = GVar.LoginUser.UserCode;
                    mDrow["data_updater"] = GVar.LoginUser.UserCode;

                    //임의 INSERT이므로 구분을 정한다
                    mDrow["input_type"] = DataInputPath.TAX_AUTO_SALE;

                    // The new master row is passed with the detail so the line is inserted under
                    // that slip.
                    if (mTableSD.InsertRow(mDrow, mNewDRow, true, false) == false)
                    {
                        System.Windows.MessageBox.Show("(-)매출내역 등록시 오류가 발생하였습니다!", "확인");
                        return;
                    }

                    //생성된 매출내역 중 taxno 컬럼을 역발행계산서에 맵핑한다
                    sql = "";
                    // The line just inserted is located by its (midx, seq) pair and pointed at the
                    // negative invoice miTaxNo, so the slip and the invoice reference each other.
                    sql = "UPDATE sale_d SET taxno = " + miTaxNo.ToString() + " WHERE midx = " + mDrow["midx"].ToString() + " and seq = " + mDrow["seq"].ToString();

                    // A failure here stops the loop; lines inserted in earlier iterations keep
                    // their new taxno.
                    if (GVar.Db.ExecuteNonQuery(sql) <= 0)
                    {
                        System.Windows.MessageBox.Show("(-)매출내역 등록시 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 기존 계산서의 경우 시작번호를 가져온다
        /// </summary>
        /// <param name="_dRow"></param>
        private void GetETaxStartSerial(System.Data.DataRow _dRow)
        {
            string strSql;
            string strSearchData;
            int iOffice;
            string strWritedate;
            // The midx in the row decides the source of the numbering scope. Empty means look up
            // the codes by business number and take the year from writedate; otherwise read the
            // office and year from the stored header.
            string strMidx = _dRow["midx"].ToString();
            DataTable dTable;
            if (strMidx == "")
            {
                //전표의 midx가 '' 이라면 신규 생성(역발행 신규생성)
                string writedatetmp = _dRow["writedate"].ToString();

                string strOoffice_comp_sn = _dRow["o_comp_sn"].ToString();
                string strCoffice_comp_sn = _dRow["c_comp_sn"].ToString();

                // Both codes are cleared first, so every early return below leaves them empty for
                // SaveAutoMinusTax to test.
                m_sOcode_Hide = string.Empty;
                m_sCcode_Hide = string.Empty;


                // A 10-digit office number is reformatted as 3-2-5 with hyphens to match
                // offices.comp_sn, for example "1234567890" becomes "123-45-67890". Other lengths
                // are searched as given.
                if (strOoffice_comp_sn.Length == 10)
                {
                    strOoffice_comp_sn = strOoffice_comp_sn.Substring(0, 3) + "-" + strOoffice_comp_sn.Substring(3, 2) + "-" + strOoffice_comp_sn.Substring(5, 5);
                }
                strSql = "";
                strSql = "select code from offices as a where a.comp_sn = '" + GMod.CnvSQLData(strOoffice_comp_sn) + "' and a.hidden = 0";
                dTable = GVar.Db.GetDataTable(strSql);
                // When no visible office matches, the method returns before the serial members are
                // reset, so they keep whatever values they held.
                if (dTable.Rows.Count == 0)
                {
                    System.Windows.MessageBox.Show("사업장 코드를 알 수 없어 프로그램 DB에 계산서를 생성하지 못했습니다.", "확인");
                    return;
                }
                m_sOcode_Hide = dTable.Rows[0]["code"].ToString();

                // int.Parse throws if the office code is not numeric.
                iOffice = int.Parse(m_sOcode_Hide);

                // The customer number gets the same 3-2-5 format when it has 10 digits. With 13
                // digits it becomes 6-7, for example "1234561234567" becomes "123456-1234567".
                if (strCoffice_comp_sn.Length == 10)
                {
                    strCoffice_comp_sn = strCoffice_comp_sn.Substring(0, 3) + "-" + strCoffice_comp_sn.Substring(3, 2) + "-" + strCoffice_comp_sn.Substring(5, 5);
                }
                else if (strCoffice_comp_sn.Length == 13)
                {
                    strCoffice_comp_sn = strCoffice_comp_sn.Substring(0, 6) + "-" + strCoffice_comp_sn.Substring(6, 7);
                }
                strSql = "";
                strSql = "select code, comp_name from customer_offices as a where a.comp_sn = '" + GMod.CnvSQLData(strCoffice_comp_sn) + "' and a.hidden = 0 order by code";

                dTable = GVar.Db.GetDataTable(strSql);
                // No match shows a message and aborts. Several matches show a warning and take the
                // first row, which is the lowest code because of the order by code.
                if (dTable.Rows.Count == 0)
                {
                    System.Windows.MessageBox.Show(string.Format("사업자번호({0})에 해당하는 거래처가 등록되어 있지 않아 프로그램DB에 계산서를 생성하지 못했습니다.", strCoffice_comp_sn), "확인");
                    return;
                }
                else if (dTable.Rows.Count > 1)
                {

                    System.Windows.MessageBox.Show(string.Format("동일 사업자 번호({0})를 가진 거래처가 여러건 발견되었습니다.", strCoffice_comp_sn) + "\n\n[" + dTable.Rows[0]["code"].ToString() + "] " + dTable.Rows[0]["comp_name"].ToString() + "거래처로 임의처리합니다.", "확인");
                }

                m_sCcode_Hide = dTable.Rows[0]["code"].ToString();
                // Only the first four characters of writedate, the year, define the numbering
                // scope.
                strWritedate = writedatetmp.Substring(0, 4);
            }
            else
            {
                //전표의 midx가 있다 
                //자동 세금계산서에서 넘어온 정상 발행 계산서
                strSql = "";
                strSql = "select ocode, date_format(writedate,'%Y') as writedate from sale_tax_m where midx = " + int.Parse(strMidx).ToString();

                dTable = GVar.Db.GetDataTable(strSql);
                // When the stored header is missing, the login user's office and the current year
                // are used instead.
                if (dTable.Rows.Count == 0)
                {
                    iOffice = GVar.LoginUser.OfficeCode;
                    strWritedate = DateTime.Now.ToString("yyyy");//db에 없을경우 현재연도로 한다
                }
                else
                {
                    DataRow dRow = dTable.Rows[0];
                    iOffice = int.Parse(dRow["ocode"].ToString());
                    strWritedate = dRow["writedate"].ToString();
                }
            }

            // The three serial members are reset here, so a failed lookup earlier leaves the
            // previous values in place.
            m_sTaxSn = string.Empty;    //자동 발행번호
            m_sBookNo = string.Empty;   //책번호
            m_sIsueNo = string.Empty;   //일련번호

            // Numbering is scoped to one office and one calendar year, matched with writedate LIKE
            // 'YYYY%'.
            strSearchData = " ocode = " + iOffice.ToString();
            strSearchData = strSearchData + " and writedate like '" + strWritedate + "%'";
            // The next taxsn in that scope is requested with width 6.
            m_sTaxSn = m_dbObject.GetNextCode(strSearchData, "taxsn", 6).ToString();

            // The book number is the highest bookno1 in scope. A result of 0, meaning no book
            // exists yet, starts the first book as "001".
            string iBookNo = m_dbObject.GetMaxCode(strSearchData, "bookno1", 3).ToString();
            if (int.Parse(iBookNo) == 0)
            {
                m_sBookNo = "001";
            }
            else
            {
                m_sBookNo = iBookNo;
            }
            // Issue numbers are counted within the chosen book only.
            strSearchData = strSearchData + " and bookno1 = " + int.Parse(m_sBookNo).ToString();

            string strMaxIsueNo = m_dbObject.GetNextCode(strSearchData, "bookno2", 3).ToString();
            // A next issue number longer than three characters means the book has run past 999.
            // For example, a result of "1000" moves the book from "004" to "005" and restarts the
            // issue at "001".
            if (strMaxIsueNo.Length > 3)
            {
                m_sBookNo = (int.Parse(m_sBookNo) + 1).ToString().PadLeft(3, '0');
                strMaxIsueNo = "001";
            }
            m_sIsueNo = strMaxIsueNo;
        }
        private void CheckAutoMinusTax(string _sPubcode)
        {
            // Cleared first, so a null or empty code, no matching header or a header without
            // details all leave it as "".
            m_midx_change = "";

            if (_sPubcode == "" || _sPubcode == null)
            {
                return;
            }

            //거래처의 국세청 승인번호(PubcodeUK가 있는지 체크하여 역발행세금계산서로 등록시 필요)
            string strSql = string.Empty;

            strSql = "";
            strSql += "select midx from sale_tax_m";
            // Looks up an existing header whose etax_srvc_no equals the given code.
            strSql = strSql + " where etax_srvc_no = '" + GMod.CnvSQLData(_sPubcode) + "'";

            DataTable dtTable = GVar.Db.GetDataTable(strSql);
            if (dtTable.Rows.Count == 0)
            {
                //거래처 새로등록
                return;
            }

            // When several headers share the code, only the first returned row is used.
            DataRow dRow = dtTable.Rows[0];

            strSql = "";
            strSql += "select seq from sale_tax_d";
            strSql = strSql + " where midx = " + dRow["midx"].ToString();

            // A header with no sale_tax_d lines is treated as not found.
            if (GVar.Db.GetDataTable(strSql).Rows.Count == 0)
            {
                //세금계산서상세는 없음
                return;
            }

            //기존거래처 등록이미 있는경우
            m_midx_change = dRow["midx"].ToString();
        }
        /// <summary>
        /// 역발행계산서 작성시 원본계산서와 반대되는 역발행 계산서대로 작성
        /// </summary>
        /// <param name="_mDtTable"></param>
        /// <returns></returns>
        private DataTable GetEtaxChangeTable(DataTable _mDtTable)
        {
            // dtMirror refers to the same DataTable instance, so every change below edits the
            // argument in place, and the returned table is the argument itself.
            DataTable dtMirror = _mDtTable;//Oracle에서 올리기 위해 전송

            for (int i = 0; i < _mDtTable.Rows.Count; i++)
            {
                DataRow dRow = _mDtTable.Rows[i];

                DataRow dtRow = dtMirror.Rows[i];

                // Every row gets m_midx_change (set by CheckAutoMinusTax), plus the change reason,
                // approval and date held in class members.
                dtRow["midx"] = m_midx_change;
                dtRow["changereason"] = m_sTaxCngReason;
                dtRow["changebillappv"] = m_sTaxCngAPPV;
                dtRow["changebilldate"] = m_sTaxCngDate;

                // After the loop, m_sOriginTaxtype holds the first two characters of the last
                // processed row's tax_type. Substring throws on values shorter than two
                // characters.
                m_sOriginTaxtype = dRow["tax_type"].ToString().Substring(0, 2);
                // Codes "01"/"02" become "02" and "03"/"04" become "04", while characters 3–4 are
                // kept; for example, "0301" becomes "0401". This requires at least four
                // characters.
                if (dRow["tax_type"].ToString().Substring(0, 2) == "01" || dRow["tax_type"].ToString().Substring(0, 2) == "02")    //선불영수나 수금 영수이면 02 영수
                {
                    dtRow["tax_type"] = "02" + dRow["tax_type"].ToString().Substring(2, 2);
                }
                else if (dRow["tax_type"].ToString().Substring(0, 2) == "03" || dRow["tax_type"].ToString().Substring(0, 2) == "04")  //외상청구나 외상수금 청구이면 04 청구
                {
                    dtRow["tax_type"] = "04" + dRow["tax_type"].ToString().Substring(2, 2);
                }
                else
                {
                    // Any other prefix returns null. Rows processed before it keep their changes,
                    // because the table is edited in place.
                    System.Windows.MessageBox.Show("예기치 않은 코드가 발견되었습니다.\n\ntax_type = " + dRow["tax_type"].ToString().Substring(0, 2), "확인");
                    return null;
                }

                // Header totals, quantity and line amounts are negated here. Price stays positive,
                // as in the SQL copy.
                dtRow["sup_amt_sum"] = (-double.Parse(dtRow["sup_amt_sum"].ToString())).ToString();
                dtRow["vat_sum"] = (-double.Parse(dtRow["vat_sum"].ToString())).ToString();

                dtRow["qty"] = (-double.Parse(dtRow["qty"].ToString())).ToString();
                dtRow["price"] = (double.Parse(dtRow["price"].ToString())).ToString();
                dtRow["sup_amt"] = (-double.Parse(dtRow["sup_amt"].ToString())).ToString();
                dtRow["vat"] = (-double.Parse(dtRow["vat"].ToString())).ToString();
            }

            return dtMirror;
        }
        private DataTable GetEtaxChangeDisPlayTable(DataTable _mDtTable)
        {
            DataTable dtEtaxNew;//화면에 표시하기위해 신규 양식으로 전환
            string strSql = string.Empty;
            // The column layout comes from the SQL returned by ModETax_OpenNet.Get_EtaxDisPlaySql.
            strSql = ModETax_OpenNet.Get_EtaxDisPlaySql();

            dtEtaxNew = GVar.Db.GetDataTable(strSql);

            if (dtEtaxNew != null)
            {
                // writedate and dealdate are added as DateTime columns so the parsed dates below
                // can be stored in them.
                DataColumn writedatecol = new DataColumn("writedate", typeof(System.DateTime));
                dtEtaxNew.Columns.Add(writedatecol);
                DataColumn dealdatecol = new DataColumn("dealdate", typeof(System.DateTime));
                dtEtaxNew.Columns.Add(dealdatecol);
            }

            // The first row returned by the query is removed, so the table holds only the rows
            // added in the loop.
            dtEtaxNew.Rows.RemoveAt(0);

            for (int i = 0; i < _mDtTable.Rows.Count; i++)
            {
                DataRow dRow = _mDtTable.Rows[i];
                DataRow dtRow = dtEtaxNew.NewRow();

                // This runs on the source row before any column is read, so any change it makes to
                // dRow is reflected in the copy.
                ModETax_OpenNet.GetChangeEtaxBigo(dRow);

                dtRow["midx"] = dRow["midx"].ToString();
                dtRow["pubcode"] = dRow["pubcode"].ToString();
                // writedate is parsed from "yyyyMMdd" into a DateTime; other formats throw.
                dtRow["writedate"] = DateTime.ParseExact(dRow["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                dtRow["tax_type"] = dRow["tax_type"].ToString();
                dtRow["recved_yn"] = dRow["recved_yn"].ToString();
                dtRow["remarks_m"] = dRow["remarks_m"].ToString();
                // Amounts are parsed to double with their signs kept, so values negated by
                // GetEtaxChangeTable stay negative for display.
                dtRow["sup_amt_sum"] = (double.Parse(dRow["sup_amt_sum"].ToString()));
                dtRow["vat_sum"] = (double.Parse(dRow["vat_sum"].ToString()));
                dtRow["apptaxcode"] = dRow["apptaxcode"];
                dtRow["changereason"] = dRow["changereason"].ToString();
                dtRow["o_comp_sn"] = dRow["o_comp_sn"].ToString();
                dtRow["o_sub_comp_sn"] = dRow["o_sub_comp_sn"].ToString();
                dtRow["o_ceo_name"] = dRow["o_ceo_name"].ToString();
                dtRow["o_comp_name"] = dRow["o_comp_name"].ToString();
                dtRow["o_biz_status"] = dRow["o_biz_status"].ToString();
                dtRow["o_biz_item"] = dRow["o_biz_item"].ToString();
                dtRow["o_addr"] = dRow["o_addr"].ToString();
                dtRow["o_tax_charge_name"] = dRow["o_tax_charge_name"].ToString();
                dtRow["o_tax_charge_hpno"] = dRow["o_tax_charge_hpno"].ToString();
                dtRow["o_tax_charge_email"] = dRow["o_tax_charge_email"].ToString();
                dtRow["c_comp_sn"] = dRow["c_comp_sn"].ToString();

                // With m_bSingleCust_yn true, every row gets s_SubComp instead of its own
                // c_sub_comp.
                if (m_bSingleCust_yn == true)
                {
                    dtRow["c_sub_comp"] = s_SubComp;
                }
                else
                {
                    dtRow["c_sub_comp"] = dRow["c_sub_comp"].ToString();
                }
                dtRow["c_ceo_name"] = dRow["c_ceo_name"].ToString();
                dtRow["c_comp_name"] = dRow["c_comp_name"].ToString();
                dtRow["c_biz_status"] = dRow["c_biz_status"].ToString();
                dtRow["c_biz_item"] = dRow["c_biz_item"].ToString();
                dtRow["c_addr"] = dRow["c_addr"].ToString();
                dtRow["c_tax_charge_name"] = dRow["c_tax_charge_name"].ToString();
                dtRow["c_tax_charge_hpno"] = dRow["c_tax_charge_hpno"].ToString();
                dtRow["c_tax_charge_email"] = dRow["c_tax_charge_email"].ToString();
                dtRow["c_tax_charge_name2"] = dRow["c_tax_charge_name2"].ToString();
                dtRow["c_tax_charge_hpno2"] = dRow["c_tax_charge_hpno2"].ToString();
                dtRow["c_tax_charge_email2"] = dRow["c_tax_charge_email2"].ToString();
                dtRow["seq"] = dRow["seq"].ToString();
                // An empty dealdate leaves the column DBNull instead of throwing.
                if (dRow["dealdate"].ToString() != "")
                {
                    dtRow["dealdate"] = DateTime.ParseExact(dRow["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                dtRow["pname"] = dRow["pname"].ToString();
                dtRow["pnorm"] = dRow["pnorm"].ToString();
                dtRow["unit"] = dRow["unit"].ToString();
                dtRow["qty"] = double.Parse(dRow["qty"].ToString());
                dtRow["price"] = double.Parse(dRow["price"].ToString());
                dtRow["sup_amt"] = double.Parse(dRow["sup_amt"].ToString());
                dtRow["vat"] = double.Parse(dRow["vat"].ToString());
                dtRow["remarks_d"] = dRow["remarks_d"].ToString();

                dtEtaxNew.Rows.Add(dtRow);
            }

            return dtEtaxNew;
        }
        #endregion


        /// <summary>
        /// 시작일련번호 조회
        /// </summary>
        private void SetStartSerial()
        {
            string strSearchData; //일자 / Office 일때
            // With no office selected, the login user's office is used.
            if (cmbOffice.SelectedValue == null)
            {
                strSearchData = " ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }
            else
            {
                strSearchData = " ocode = " + cmbOffice.SelectedValue?.ToString();
            }
            // The year comes from dtpDate.SelectedDate2, giving the same office-and-year scope as
            // GetETaxStartSerial.
            strSearchData = strSearchData + " and writedate like '" + dtpDate.SelectedDate2.Year + "%'";
            // The results are written to the text boxes rather than to the serial members used by
            // the automatic inserts.
            txtTaxSn.Text = m_dbObject.GetNextCode(strSearchData, "taxsn", 6).ToString();

            string strMaxiacBookNo = m_dbObject.GetMaxCode(strSearchData, "bookno1", 3).ToString();
            // A maximum of 0 means no book exists yet, so the first book is "001".
            if (int.Parse(strMaxiacBookNo) == 0)
            {
                txtBookNo.Text = "001";
            }
            else
            {
                txtBookNo.Text = strMaxiacBookNo;
            }


            strSearchData = strSearchData + " and bookno1 = " + int.Parse(txtBookNo.Text).ToString();
            string strMaxisueNo = m_dbObject.GetNextCode(strSearchData, "bookno2", 3).ToString();

            // The same rollover applies here: an issue number past three digits advances the book
            // by one, padded to three digits, and restarts the issue at "001".
            if (strMaxisueNo.Length > 3)
            {
                txtBookNo.Text = (int.Parse(txtBookNo.Text) + 1).ToString().PadLeft(3, '0');
                strMaxisueNo = "001";
            }
            txtIsueNo.Text = strMaxisueNo;
        }

        //화면의 컨트롤 상태를 변경
        private void Set_Form()
        {
            GridLengthConverter gridLengthCVT = new GridLengthConverter();
            // Take mode shows the first row area, applies the purchase background, enables the
            // bill type, card and publish controls, and disables the serial boxes.
            if (rdoRePrn_Take.IsChecked == true)
                {
                    rdf_1.Height = (GridLength)gridLengthCVT.ConvertFromString("1*");
                    rdf_2.Height = (GridLength)gridLengthCVT.ConvertFromString("0");

                    ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY, true);
                    rdoBill_General.Foreground = rdoRePrn_Take.Foreground;
                    rdoBill_Random.Foreground = rdoRePrn_Take.Foreground;
                    rdoVat_Total.Foreground = rdoRePrn_Take.Foreground;
                    rdoVat_Tax.Foreground = rdoRePrn_Take.Foreground;
                    rdoVat_Free.Foreground = rdoRePrn_Take.Foreground;
                    rdoVat_Zero.Foreground = rdoRePrn_Take.Foreground;
                    rdoPrnType_Sum.Foreground = rdoRePrn_Take.Foreground;
                    rdoPrnType_Detail.Foreground = rdoRePrn_Take.Foreground;

                    rdoBill_General.IsEnabled = true;
                    rdoBill_Random.IsEnabled = true;
                    cmbCardType.IsEnabled = true;
                    cmbPublishType.IsEnabled = true;
                    cmb0Skip.IsEnabled = false;
                    rdoPrnType_Sum.IsEnabled = false;
                    rdoPrnType_Detail.IsEnabled = false;

                    // In this mode the serial numbers cannot be edited, and the automatic
                    // numbering checkbox is hidden.
                    chkAutoSn.Visibility = Visibility.Collapsed;
                    txtTaxSn.IsEnabled = false;
                    txtBookNo.IsEnabled = false;
                    txtIsueNo.IsEnabled = false;

                    btnDel.IsEnabled = true;
                    cmbOffice.IsEnabled = true;

                    dck_SOrder.Visibility = Visibility.Collapsed;
                    dck_POrder.Visibility = Visibility.Visible;
                    dck_Taxptype_Take.Visibility = Visibility.Visible;
                    dck_Taxptype_Stand.Visibility = Visibility.Collapsed;
                }
            // Both modes are checked independently. Stand mode resets the office to the login
            // office and locks the combo afterwards.
            if (rdoRePrn_Stand.IsChecked == true)
            {
                // m_ChangeOcodeSearchYn is held false only while cmbOffice.SelectedValue is
                // assigned, then set back to true.
                m_ChangeOcodeSearchYn = false;
                cmbOffice.SelectedValue = GVar.LoginUser.OfficeCode;
                m_ChangeOcodeSearchYn = true;
                // The saved chkAutoSn setting defaults to "False". When it is off, the serial
                // boxes are filled now by SetStartSerial; when it is on, SetStartSerial is not
                // called here.
                if (m_cfgForm.GetValue("chkAutoSn", false.ToString()) == false.ToString())
                {
                    chkAutoSn.IsChecked = false;
                    SetStartSerial();
                }
                else
                {
                    chkAutoSn.IsChecked = true;
                }
                // The serial boxes are editable only when automatic numbering is unchecked. The
                // same assignments are repeated after the layout changes below.
                txtTaxSn.IsEnabled = !(bool)chkAutoSn.IsChecked;
                txtBookNo.IsEnabled = !(bool)chkAutoSn.IsChecked;
                txtIsueNo.IsEnabled = !(bool)chkAutoSn.IsChecked;

                rdf_1.Height = (GridLength)gridLengthCVT.ConvertFromString("0");
                rdf_2.Height = (GridLength)gridLengthCVT.ConvertFromString("1*");

                // Stand mode applies the sale background and gives the option controls the stand
                // radio button's foreground.
                ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE, true);
                rdoBill_General.Foreground = rdoRePrn_Stand.Foreground;
                rdoBill_Random.Foreground = rdoRePrn_Stand.Foreground;
                rdoVat_Total.Foreground = rdoRePrn_Stand.Foreground;
                rdoVat_Tax.Foreground = rdoRePrn_Stand.Foreground;
                rdoVat_Free.Foreground = rdoRePrn_Stand.Foreground;
                rdoVat_Zero.Foreground = rdoRePrn_Stand.Foreground;
                rdoPrnType_Sum.Foreground = rdoRePrn_Stand.Foreground;
                rdoPrnType_Detail.Foreground = rdoRePrn_Stand.Foreground;

                rdoBill_General.IsEnabled = false;
                rdoBill_Random.IsEnabled = false;
                cmbCardType.IsEnabled = false;
                cmbPublishType.IsEnabled = false;
                cmb0Skip.IsEnabled = true;
                rdoPrnType_Sum.IsEnabled = true;
                rdoPrnType_Detail.IsEnabled = true;

                chkAutoSn.Visibility = Visibility.Visible;
                txtTaxSn.IsEnabled = !(bool)chkAutoSn.IsChecked;
                txtBookNo.IsEnabled = !(bool)chkAutoSn.IsChecked;
                txtIsueNo.IsEnabled = !(bool)chkAutoSn.IsChecked;

                btnDel.IsEnabled = false;
                cmbOffice.IsEnabled = false;

                dck_SOrder.Visibility = Visibility.Visible;
                dck_POrder.Visibility = Visibility.Collapsed;
                dck_Taxptype_Take.Visibility = Visibility.Collapsed;
                dck_Taxptype_Stand.Visibility = Visibility.Visible;
            }
        }

        //지정셀 이동대상 컬럼확인 로직
        private bool IsTabStopColumn(string _fieldName)
        {
            bool rtnBool = true;

            // A column missing from the grid is never a tab stop. A column whose AllowEditing is
            // DefaultBoolean.False is skipped, while True or Default counts as a stop.
            if (dataGrid1_Select.Columns[_fieldName] == null)
            {
                return false;
            }

            if ((DevExpress.Utils.DefaultBoolean)dataGrid1_Select.Columns[_fieldName].GetValue(ColumnBase.AllowEditingProperty) == DevExpress.Utils.DefaultBoolean.False)
            {
                rtnBool = false;
            }

            return rtnBool;
        }

        //컬럼 이벤트 로직
        private bool CellValueChange(DataRow _dtRow, string _fieldName, int _listindex)
        {
            // Text columns accept the row's changes at once and return true. tot_amt, sup_amt and
            // vat defer to CellValueChanged_Value and return its result. Any other field returns
            // true without doing anything.
            switch (_fieldName)
            {
                case "remarks":
                    //비고
                    _dtRow.AcceptChanges();
                    break;
                case "remarks_det":
                    //비고
                    _dtRow.AcceptChanges();
                    break;
                case "pname":
                    //품목
                    _dtRow.AcceptChanges();
                    break;
                case "pnorm":
                    //규격
                    _dtRow.AcceptChanges();
                    break;
                case "unit":
                    //단위
                    _dtRow.AcceptChanges();
                    break;
                case "tot_amt":
                    //급액
                    return CellValueChanged_Value(_dtRow, _fieldName);
                case "sup_amt":
                    //급액
                    return CellValueChanged_Value(_dtRow, _fieldName);
                case "vat":
                    //세액
                    return CellValueChanged_Value(_dtRow, _fieldName);
            }

            return true;
        }

    }
}
