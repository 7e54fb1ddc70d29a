/*
 * Builds printable pages of sales tax invoices in a PrintPreviewWindow and, depending on the
 * flags, follows the preview with an e-mail step or with finishing or rolling back an issue.
 * PaperPrint sets the window's printer and preview options, then picks a path by radio button:
 * RePrint builds pages from the grid's selected detail lines, while Print builds whole invoices
 * from the serial list in m_sPrnno_Succ or m_sPrnno. Both call Print_SQL once per page, which
 * reloads the shared m_dtTable_Print before the background, header and product drawing calls and
 * DrawPage. After the modal preview, a confirmed dialog can open SendEmailWindow with the first
 * saved PDF path. When issuing, the code then either deletes the selected rows and refreshes, or
 * calls UnTempPrnTaxNO.
 */
namespace Fenvonix
{
#region USING
using System;
using System.Data;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Microsoft.Win32;
using ZalneVia;
#endregion

// ReSharper disable once CheckNamespace

    public partial class SaleTaxManageUC : MdiChildCommon
    {
        #region [1] 사용자 정의 함수 영역
        /// <summary>
        /// 용지 출력,  bTempYn=true 일때 발행하기
        /// </summary>
        private void PaperPrint(bool bTempYn = false, bool bMail = false)
        {
            //기기에 설치된 프린터 정보 가져오기
            string sDefPrinter = string.Empty;

            // One preview window carries every setting for both paths; its printer name, mail flag
            // and skip-preview flag must be set before the pages are built and the window is
            // shown.
            PrintPreviewWindow wndPrint = new PrintPreviewWindow(true);
            wndPrint.Owner = this.Owner;
            wndPrint.m_bTaxSendMail = bMail;

            // sDefPrinter stays empty unless GMod.DrivePrintYn() allows reading the local default
            // print queue.
            if (GMod.DrivePrintYn())
            {
                LocalPrintServer oPrint = new LocalPrintServer();

                sDefPrinter = oPrint.DefaultPrintQueue.FullName;
            }

            // A stored e-tax printer name takes priority; only when that setting is empty does the
            // default queue name (possibly empty) go to the window.
            if (Fenvonix.Properties.Settings.Default.Printer_ETax == "")
            {
                wndPrint.m_PrintName = sDefPrinter;
            }
            else
            {
                wndPrint.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
            }

            // SetPrnSetting runs before the mail override, so in mail mode m_iPaperStyle_Email
            // replaces whatever paper style it set; Print and RePrint read m_iPaperStyle to choose
            // m_bPrintBack.
            SetPrnSetting();

            if (bMail)            
                m_iPaperStyle = m_iPaperStyle_Email;
            
            wndPrint.m_bPreviewSkip = m_bchkSkipPreview;

            if (bMail)
            {
                wndPrint.m_sendMail = true;
            }

            // Reprint path: pages come from the selected grid lines, and there is no issue or
            // rollback step afterwards.
            if (rdoRePrn_Take.IsChecked == true)
            {
                // The recipient name shown in the preview comes from the first row of m_dtTable,
                // not from the grid selection.
                if (bMail)
                    wndPrint.m_sEmail_CustNames = new string[1] { m_dtTable.Rows[0]["comp_name"].ToString() };

                this.Cursor = System.Windows.Input.Cursors.Wait;
                // RePrint is called without its mail flag, so m_dtTable_Print_email is not
                // refilled on this path.
                RePrint(wndPrint);
                this.Cursor = System.Windows.Input.Cursors.Arrow;

                if (wndPrint.ShowDialog() == true)
                {
                    if (bMail == true)
                    {
                        int iPtSendType = 0;
                        string[] sSavePath = null;
                        wndPrint.Owner = Owner;
                        wndPrint.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
                        wndPrint.m_sendMail = true;
                        // Only the first PDF path is attached (sSavePath[0]), even when the
                        // preview produced several pages or files.
                        sSavePath = wndPrint.m_sEmailPdfPaths;
                        string sEmail = string.Empty;
                        string compName = string.Empty;
                        string sCode = string.Empty;
                        // Each selected row that has an e-mail overwrites the previous one, so the
                        // last such row in selection order gives the address, company name and
                        // customer code; if none has one, all three stay empty.
                        foreach (DataRowView findItem in dataGrid1.SelectedItems)
                        {
                            if (findItem["email"].ToString() != string.Empty)
                            {
                                sEmail = Convert.ToString(findItem["email"]);
                                compName = Convert.ToString(findItem["comp_name"]);
                                sCode = findItem.Row["ccode"].ToString();
                            }
                        }

                        // Contacts are loaded for the chosen customer code, so the mail window can
                        // offer other addresses of the same customer.
                        DataTable dtContacts = CustomerContactTable.GetDataTableWithCustomerCode(sCode);
                        MjWpfForms.Email.SendEmailWindow wndEmail = 
                            new MjWpfForms.Email.SendEmailWindow(GVar.ConfigEmail, GVar.LoginUser.OfficeName, compName, sEmail, sSavePath[0], 
                            GVar.CRYPT_KEY, iPtSendType, 
                        string.Format("[{0}]세금계산서", GVar.LoginUser.OfficeName), true, "", dtContacts, m_cfgGridMail,
                                                GVar.ConfigDB.OptMailCap);
                                wndEmail.Owner = Window.GetWindow(this);

                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        // The point balance, fixed-point flag, expiry and user data that the
                        // preview window holds are copied over, so the mail window does not look
                        // them up again.
                        wndEmail.m_nCurPoint = wndPrint.m_nCurPoint;
                        wndEmail.m_bFixedPoint = wndPrint.m_bFixedPoint;
                        wndEmail.m_sExprieDate = wndPrint.m_sExprieDate;
                        wndEmail.m_sPtUserID = wndPrint.m_sPtUserID;
                        wndEmail.m_sPtUserName = wndPrint.m_sPtUserName;
                        wndEmail.ShowDialog();                        
                    }
                }
            }
            // Standard path: whole invoices are printed by serial number; with bTempYn this is the
            // issuing step that commits or rolls back temporary numbers.
            if (rdoRePrn_Stand.IsChecked == true)
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                Print(wndPrint);
                // Set after Print, so m_dtTable_Print holds the invoice of the last page built,
                // and its first row gives the name.
                if (bMail)
                    wndPrint.m_sEmail_CustNames = new string[1] { m_dtTable_Print.Rows[0]["comp_name"].ToString() };
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                // The result is kept because the issue decision below depends on whether the
                // preview was confirmed.
                bool? bPrintResult = wndPrint.ShowDialog();
                if (bTempYn == true)
                {
                    if (bPrintResult == true)
                    {
                        if (bMail == true)
                        {
                            int iPtSendType = 0;
                            string[] sSavePath = null;
                            wndPrint.Owner = Owner;
                            wndPrint.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
                            wndPrint.m_sendMail = true;
                            sSavePath = wndPrint.m_sEmailPdfPaths;
                            string sEmail = string.Empty;
                            string compName = string.Empty;
                            string sCode = string.Empty;
                            // Unlike the reprint path, the recipient comes from
                            // m_dtTable_Select_Back and its "code" column; again the last row with
                            // an e-mail wins.
                            foreach(DataRow findItem in m_dtTable_Select_Back.Rows)
                            {
                                if (findItem["email"].ToString() != string.Empty)
                                {
                                    sEmail = Convert.ToString(findItem["email"]);
                                    compName = Convert.ToString(findItem["comp_name"]);
                                    sCode = findItem["code"].ToString();
                                }
                            }

                            DataTable dtContacts = CustomerContactTable.GetDataTableWithCustomerCode(sCode);
                            MjWpfForms.Email.SendEmailWindow wndEmail =
                                new MjWpfForms.Email.SendEmailWindow(GVar.ConfigEmail, GVar.LoginUser.OfficeName, compName, sEmail, sSavePath[0],
                                    GVar.CRYPT_KEY, iPtSendType,
                                string.Format("[{0}]세금계산서", GVar.LoginUser.OfficeName), 
                                                        true, "", 
                                                        dtContacts, m_cfgGridMail,
                                                        GVar.ConfigDB.OptMailCap);
                            wndEmail.Owner = Window.GetWindow(this);

                            this.Cursor = System.Windows.Input.Cursors.Arrow;
                            wndEmail.m_nCurPoint = wndPrint.m_nCurPoint;
                            wndEmail.m_bFixedPoint = wndPrint.m_bFixedPoint;
                            wndEmail.m_sExprieDate = wndPrint.m_sExprieDate;
                            wndEmail.m_sPtUserID = wndPrint.m_sPtUserID;
                            wndEmail.m_sPtUserName = wndPrint.m_sPtUserName;
                            // Cancelling the mail window undoes the temporary numbering and
                            // returns before Delete_Selected, so nothing counts as issued.
                            if (wndEmail.ShowDialog() == false)
                            {
                                this.Cursor = System.Windows.Input.Cursors.Wait;
                                UnTempPrnTaxNO();
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                                return;
                            }
                        }

                        // Reached when the preview is confirmed and either no mail was requested
                        // or the mail window returned true; the issued rows leave the selection
                        // and the sales list is reloaded.
                        Delete_Selected();
                        SaleDataRefresh();

                        MjWpfForms.FloatMsg.Show(" 발행을 완료하였습니다!", this, false, 1000);
                        return;
                    }

                    // A preview that is closed without confirming (false or null) also rolls back
                    // the temporary numbering.
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    UnTempPrnTaxNO();
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }
        /// <summary>
        /// 출력 처리
        /// </summary>
        /// <param name="_wnd">프린트 화면</param>
        private void Print(PrintPreviewWindow _wnd)
        {
            // Each list starts with one character that Substring(1) drops; e.g. ",12,15,12"
            // becomes "12,15,12" and Distinct gives {12,15}, so two pages. m_sPrnno_Succ wins
            // whenever it is non-empty.
            string[] prn_sn;
            if (m_sPrnno_Succ == "")
            {
                prn_sn = m_sPrnno.Substring(1).Split(',').Distinct().ToArray();
            }
            else
            {
                prn_sn = m_sPrnno_Succ.Substring(1).Split(',').Distinct().ToArray();
            }

            //출력페이지 카운터
            _wnd.m_PageCount = prn_sn.Length;
            //화면에 출력할 페이지수 만들기
            _wnd.InitializeDocument();

            //1면 인쇄면지 or 백지
            if (m_iPaperStyle == 1)
            {
                // Style 1 sets m_bPrintBack; every other style, including the e-mail style unless
                // it equals 1, clears it.
                _wnd.m_bPrintBack = true;
            }
            else
            {
                _wnd.m_bPrintBack = false;
            }

            // One page per distinct serial. Print_SQL runs with _print_type true, so each page
            // holds every line of that invoice, and m_dtTable_Print is replaced before that page's
            // drawing calls.
            for (int i = 0; i < _wnd.m_PageCount; i++)
            {
                // The canvas is cleared each time because the same canvas is drawn into for every
                // page.
                _wnd.pageCanvas.Children.Clear();
                //화면에 출력할 페이지수 인덱스 값
                _wnd.Document.CurrentPageIndex = i;
                //화면에 출력할 페이지수
                var page = _wnd.Document.CurrentPage;
                //Sql 설정
                Print_SQL(int.Parse(prn_sn[i]), "", true);

                //전표 배경 그리기
                Print_Background(_wnd);
                //전표 제목 데이터 그리기
                Print_Header_Data(_wnd);
                //전표 리스트 데이터 그리기
                Print_Product_Data(_wnd);

                //Draw page
                _wnd.DrawPage();
            }
        }
        /// <summary>
        /// 다시 출력
        /// </summary>
        private void RePrint(PrintPreviewWindow _wnd, bool _bMail = false)
        {
            int iCnt;
            string sSNO = string.Empty;
            iCnt = 0;
            // Joins the prnsn of every selected row with commas and no trailing comma; e.g. rows
            // with prnsn 7, 7, 9 give "7,7,9".
            foreach (DataRowView findItem in this.dataGrid1.SelectedItems)
            {
                iCnt++;
                if (iCnt == this.dataGrid1.SelectedItems.Count)
                {
                    sSNO = sSNO + string.Format("{0}", findItem.Row["prnsn"].ToString());
                }
                else
                {
                    sSNO = sSNO + string.Format("{0},", findItem.Row["prnsn"].ToString());
                }
            }

            // With nothing selected, sSNO stays empty, Split yields one empty string, and
            // int.Parse on it later throws.
            string[] nsn = sSNO.Split(',');

            //중복 제외
            string[] bsn = nsn.Distinct().ToArray();
            // csn is only a second array of the same length as bsn; each slot is rebuilt below.
            string[] csn = nsn.Distinct().ToArray();

            for (int i = 0; i < bsn.Length; i++)
            {
                csn[i] = string.Empty;
                // "-1" leads each seq list, so every seq can be appended with a leading comma and
                // the IN clause is never empty. E.g. rows (7, seq 1), (7, seq 3), (9, seq 2) give
                // bsn ["7","9"] and csn ["-1,1,3","-1,2"].
                csn[i] = string.Format("{0}", "-1");

                foreach (DataRowView findItem in this.dataGrid1.SelectedItems)
                {
                    if (bsn[i].ToString() == findItem.Row["prnsn"].ToString())
                    {
                        csn[i] = csn[i] + string.Format(",{0}", findItem.Row["seq"].ToString());
                    }
                }
            }

            //출력페이지 카운터
            _wnd.m_PageCount = bsn.Length;
            //화면에 출력할 페이지수 만들기
            _wnd.InitializeDocument();

            //1면 인쇄면지 or 백지
            if (m_iPaperStyle == 1)
            {
                _wnd.m_bPrintBack = true;
            }
            else
            {
                _wnd.m_bPrintBack = false;
            }

            // This array is sized by nsn, which counts duplicate serials, so it has at least as
            // many slots as there are pages; Print_SQL fills slot i for page i.
            if (_bMail)
            {
                m_dtTable_Print_email = null;

                m_dtTable_Print_email = new DataTable[nsn.Length];
            }

            // Print_SQL runs with _print_type false, so each page shows only the selected lines of
            // its invoice, and its totals cover only those lines.
            for (int i = 0; i < _wnd.m_PageCount; i++)
            {
                _wnd.pageCanvas.Children.Clear();
                //화면에 출력할 페이지수 인덱스 값
                _wnd.Document.CurrentPageIndex = i;
                //화면에 출력할 페이지수
                var page = _wnd.Document.CurrentPage;

                //Sql 설정
                Print_SQL(int.Parse(bsn[i]), csn[i], false, _bMail, i);

                //전표 배경 그리기
                Print_Background(_wnd);
                //전표 제목 데이터 그리기
                Print_Header_Data(_wnd);
                //전표 리스트 데이터 그리기
                Print_Product_Data(_wnd);

                //Draw page
                _wnd.DrawPage();
            }

            
        }

        /// <summary>
        /// Loads one invoice (_midx) with header, lines, totals, buyer and seller into
        /// m_dtTable_Print. _seq must be a comma list usable in an SQL IN clause when _print_type
        /// is false; it is ignored when _print_type is true.
        /// </summary>
        private void Print_SQL(int _midx, string _seq = "", bool _print_type = false, bool _bMail = false, int _iMail_Index = 0)
        {
            string tmp = string.Empty;
            //출력자료를 검색한다.

            tmp = " select ";
            tmp = tmp + " a.midx, a.ocode, a.ccode_o as ccode, a.blank, ";
            // Left pads with zeros to fixed widths; e.g. taxsn 42 becomes "000042" and bookno1 5
            // becomes "005".
            tmp = tmp + " lpad(a.taxsn,6,0) as taxsn, ";
            tmp = tmp + " lpad(a.bookno1,3,0) as bookno1, ";
            tmp = tmp + " lpad(a.bookno2,3,0) as bookno2, ";
            // recved_yn 0 maps to the 청구 label; any other value maps to 영수.
            tmp = tmp + " case a.recved_yn when 0 then '청구' else '영수' end as recved_name, ";
            tmp = tmp + " a.remarks, ";
            tmp = tmp + " b.remarks AS remarks2, ";
            tmp = tmp + " date_format(a.writedate,'%Y') AS writeyear, ";
            tmp = tmp + " date_format(a.writedate,'%m') AS writemonth, ";
            tmp = tmp + " date_format(a.writedate,'%d') AS writeyday, ";
            tmp = tmp + " date_format(b.dealdate,'%m/%d') as dealdate, ";
            tmp = tmp + " date_format(b.dealdate,'%m') as dealmonth, ";
            tmp = tmp + " b.pname, b.pnorm, b.unit, b.qty, b.price, b.sup_amt, b.vat, ";
            // The rounded totals are left padded with spaces to 11 and 10 characters, so they line
            // up as text; total adds the two rounded values, e.g. 1000.4 and 100.4 give 1100.
            tmp = tmp + " lpad(round(e.total_sup), 11,' ') as total_sup, ";
            tmp = tmp + " lpad(round(e.total_vat), 10,' ') as total_vat, ";
            tmp = tmp + " round(e.total_sup) + round(e.total_vat) as total, ";
            tmp = tmp + " c.comp_sn, c.sub_comp_sn, c.comp_name, c.ceo_name, ";
            // m_HiddenZipCode drops the zip code from the buyer address here and from the seller
            // address below.
            tmp = tmp + (m_HiddenZipCode ? " CONCAT(c.addr_m, c.addr_d) as addr, " : " CONCAT(c.zipcode, c.addr_m, c.addr_d) as addr, ");
            tmp = tmp + " c.biz_status, c.biz_item, ";
            tmp = tmp + " c.taxptype, ";
            tmp = tmp + " c.telno1 as telno, c.hpno, c.faxno, c.email, ";
            tmp = tmp + " f.comp_sn as ocomp_sn, f.sub_comp_sn as sub_ocomp_sn, f.comp_name as ocomp_name, f.ceo_name as oceo_name, ";
            tmp = tmp + (m_HiddenZipCode ? " CONCAT(f.addr_m, f.addr_d) as oaddr, " : " CONCAT(f.zipcode, f.addr_m, f.addr_d) as oaddr, ");
            tmp = tmp + " f.biz_status as obiz_status, f.biz_item as obiz_item,";
            tmp = tmp + " f.telno1 as otelno1, f.telno2 as otelno2, f.faxno as ofaxno, f.hpno as ohpno, f.tax_charge_name, f.tax_charge_hpno, f.tax_charge_email, ";
            tmp = tmp + " a.etax_appv_no, a.cng_reason, a.tax_type";
            tmp = tmp + " from ((((sale_tax_m as a ";
            tmp = tmp + " inner join sale_tax_d as b on a.midx = b.midx) ";
            tmp = tmp + " inner join customer_offices as c on a.ccode_o = c.code) ";
            // Subquery e sums supply amount and VAT per invoice; it takes the same seq filter as
            // the outer query, so the totals match the lines printed.
            tmp = tmp + " inner join (select midx, sum(sup_amt) as total_sup, sum(vat) as total_vat from sale_tax_d ";
            tmp = tmp + " where ";
            if (_print_type == false)
            {
                tmp = tmp + " midx = " + _midx.ToString() + " and seq in (" + _seq + ")";
                tmp = tmp + " group by midx) as e on a.midx = e.midx) ";
                tmp = tmp + " inner join offices as f on a.ocode = f.code) ";
                tmp = tmp + " where ";
                tmp = tmp + " a.midx = " + _midx.ToString() + " and b.seq in (" + _seq + ")";
            }
            else
            {
                tmp = tmp + " midx = " + _midx.ToString();
                tmp = tmp + " group by midx) as e on a.midx = e.midx) ";
                tmp = tmp + " inner join offices as f on a.ocode = f.code) ";
                tmp = tmp + " where ";
                tmp = tmp + " a.midx  = " + _midx.ToString();
            }

            // The previous page's table is disposed before replacement, so callers must copy any
            // data they need to keep between pages.
            if (m_dtTable_Print != null)
                m_dtTable_Print.Dispose();

            m_dtTable_Print = GVar.Db.GetDataTable(tmp, true, false);

            // Only runs when the array exists and the mail flag is set; a copy is stored because
            // m_dtTable_Print is disposed and replaced on the next call.
            if (m_dtTable_Print.Rows.Count > 0 && m_dtTable_Print_email != null)
            {
                if (_bMail)
                {
                    m_dtTable_Print_email[_iMail_Index] = m_dtTable_Print.Copy();
                }
            }
        }
        #endregion
    }
}
