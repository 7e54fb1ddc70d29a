/*
 * Issues sales tax invoices from the rows picked in the selection grid, and cancels invoices that
 * were already issued. PrnTaxNO_Single walks the selected rows in order. It opens a sale_tax_m
 * header each time the customer code, deal month or tax_name changes, and writes one sale_tax_d
 * line per row. SalePrn_Check and UpdatePrn_Check then stamp the new header id into sale_d or
 * sale_d_prod. The created ids build up in m_sPrnno, so DeleteTaxNO_Single and
 * UnTempPrnTaxNO_Single can remove them again, and the latter restores the grid from
 * m_dtTable_Select_Back. Cancellation either runs serially through DeleteTax (UnPrnTaxNO_Single)
 * or in thread-pool batches (TaxNoDelMutil), and both remove the matching mkey rows from m_dtTable
 * before SaleDataRefresh.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using DevExpress.Xpf.Grid;

using MjWpfForms;

using Fenvonix.Modules;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;


namespace Fenvonix
{
    /// <summary>
    /// SaleTaxManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /******************************************************************
        * 로컬함수명      : PrnTaxNO_Single                              *
        * 매개변수        :                                              *
        * 개  요          : 계산서를 출력시키기 위하여 발행자료 테이블을 *
        *                   생성하고 파일네임을 return한다.              *
        * 주의사항	          :                                     *
        ******************************************************************/
        /// <summary>
        /// 계산서를 출력시키기 위하여 발행자료 테이블을 생성하고 파일네임을 return한다.
        /// </summary>
        /// <returns>계산서를 출력한 파일경로</returns>
        private bool PrnTaxNO_Single(bool bDelLine = true)
        {
            // Set true after each successful insert and set false only when stamping the sale rows
            // fails; the early-return paths return false directly.
            bool bSuccYn = false;

            // The four "old" values hold the grouping key of the previous row. Starting from empty
            // and -1 makes the first selected row open a header.
            string sOldCode = "";
            int iOldCode = -1;
            string sOldDealdate_YM = "";
            string sOldStax_Name = "";

            string sDealDate_YM = "";
            string sStax_Name = "";
            string sCode = "";
            int iCode;
            double dQty;
            double dPrice;
            double dSup_amt;
            double dVat;
            double dTot_amt;

            // iMidx is the id of the header currently being filled, and iGSeq numbers its lines;
            // iGSeq is reset to 0 whenever a new header opens.
            int iMidx = 0;
            int iGSeq = 0;
            string sChkBook;

            string sQuery = string.Empty;
            // Gathers the mkey of every row fully processed, each with a leading comma (for
            // example ",12,15"), so removal from the grid happens only after the loop.
            string sSelMidx = string.Empty;

            m_dtTable_Select_Back = null;
            // The snapshot is taken before any row is touched, because the loop may overwrite
            // price and qty and the rows are deleted from m_dtTable_Select afterwards.
            // UnTempPrnTaxNO_Single rebuilds the grid from this copy.
            m_dtTable_Select_Back = m_dtTable_Select.Copy();


            sOldCode = "";
            iOldCode = -1;
            sOldDealdate_YM = "";
            sOldStax_Name = "";

            // m_sPrnno collects the header ids created in this run as ",id,id". m_sPrnno_Succ is
            // emptied here, and DeleteTaxNO_Single reads that emptiness as "delete every created
            // header".
            m_sPrnno = string.Empty;
            m_sPrnno_Succ = string.Empty;

            ProgressDialog progWin = new ProgressDialog();
            // The progress maximum is the number of selected rows, and the loop calls Increase
            // once per row.
            progWin.Show(this.Owner, "계산서파일생성중", dataGrid1_Select.SelectedItems.Count);
            string sDealDateTemp = string.Empty;
            int NumDealDateTemp = 0;
            // Shared issue timestamp for this run; TaxNoDelMutil_Det also resets it for batch type
            // 0.
            sIssueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (DataRowView drv in dataGrid1_Select.SelectedItems)
            {
                progWin.Increase();
                Thread.Sleep(1);
                sCode = drv.Row["code"].ToString();

                // In the summary grid, when the PC config flag is on and cnt is 0, the row's price
                // and qty are replaced in place by piceprice and piceqty before they are parsed
                // below.
                if (rdoGrid_Sum.IsChecked == true)
                {
                    if (bool.Parse(GVar.ConfigPC.GetValue("집계발행상품한건수량_단가표기", "False")) && Convert.ToInt32(drv.Row["cnt"].ToString()) == 0)
                    {
                        drv.Row["price"] = drv.Row["piceprice"];
                        drv.Row["qty"] = drv.Row["piceqty"];
                    }
                }

                // int.Parse and DateTime.Parse throw on a non-numeric code or an unparsable
                // dealdate, so every selected row needs both values.
                iCode = int.Parse(drv.Row["code"].ToString());
                // Only the year and month matter for grouping, so two rows with different days in
                // the same month stay under one header.
                sDealDate_YM = DateTime.Parse(drv.Row["dealdate"].ToString()).ToString("yyyyMM");
                sStax_Name = drv.Row["tax_name"].ToString();
                sChkBook = drv.Row["tax_yn"].ToString();

                dQty = double.Parse(drv.Row["qty"].ToString());
                dPrice = double.Parse(drv.Row["price"].ToString());
                dSup_amt = double.Parse(drv.Row["sup_amt"].ToString());
                dVat = double.Parse(drv.Row["vat"].ToString());
                dTot_amt = double.Parse(drv.Row["tot_amt"].ToString());

                // A header is opened whenever any key differs from the previous row, not from
                // every earlier row. Rows must therefore arrive grouped. For example, rows for
                // customers A, B, A in one month create three headers, not two.
                if (sCode != sOldCode || iCode != iOldCode || sDealDate_YM != sOldDealdate_YM || sStax_Name != sOldStax_Name)
                {

                    sDealDateTemp = string.Empty;

                    sOldCode = sCode;
                    iOldCode = iCode;
                    sOldDealdate_YM = sDealDate_YM;
                    sOldStax_Name = sStax_Name;

                    // Lines under each header are numbered from 1.
                    iGSeq = 0;

                    // iOldCode already holds this row's code at this point, so with automatic
                    // serials off, SetStartSerial is skipped only when the code is -1.
                    if (chkAutoSn.IsChecked == false)
                    {
                        if (iOldCode != -1)
                        {
                            SetStartSerial();
                        }
                    }
                    else
                    {
                        SetStartSerial();
                    }

                    long lTaxSn;
                    long lBookNo;
                    long lIsueNo;
                    // The serial values are read from the text boxes after SetStartSerial. A
                    // non-numeric value aborts the run and returns false, and headers already
                    // written stay listed in m_sPrnno.
                    if (!long.TryParse(txtTaxSn.Text, out lTaxSn) || !long.TryParse(txtBookNo.Text, out lBookNo) || !long.TryParse(txtIsueNo.Text, out lIsueNo))
                    {
                        progWin.Close();
                        return false;
                    }

                    // The values below follow this column order: bookno1 gets lBookNo, bookno2
                    // gets lIsueNo, tax_type gets the row's tax_yn, and ccode_o gets the customer
                    // code.
                    sQuery = "INSERT INTO sale_tax_m ( ocode, taxsn, bookno1, bookno2, immd_yn, tax_type, ccode_o, writedate, ";
                    sQuery += "issue_dttime, blank, remarks, recved_yn, card_yn, etax_appv_no, etax_srvc_no, cng_reason, ";
                    sQuery += "data_created, data_creator,data_updater) VALUES (";
                    sQuery += m_sOcode;
                    sQuery += ", " + lTaxSn.ToString();
                    sQuery += ", " + lBookNo.ToString();
                    sQuery += ", " + lIsueNo.ToString();
                    sQuery += ", " + 0.ToString();
                    // tax_yn is inserted without quotes, so it must hold numeric text.
                    sQuery += ", " + sChkBook;
                    sQuery += ", " + iCode.ToString();
                    // writedate is the fixed date when one is set. Otherwise it is today if the
                    // dealdate falls in the current month, and the last day of the dealdate's
                    // month if not; for example, a deal from an earlier February gets that
                    // February's last day. sDealDateTemp keeps the chosen value for the line dates
                    // further down.
                    if (m_bWritedate_yn == true)
                    {
                        sQuery += ", '" + m_dWritedate.ToString("yyyy-MM-dd") + "'";
                        sDealDateTemp = m_dWritedate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        //매출일자가 당월 이월에 해당될때만 확인하는게 아니라 전월 매출인 경우라도 당월 5일후에 확인할때도 필요함
                        if (DateTime.Today.ToString("yyyyMM") == DateTime.Parse(drv.Row["dealdate"].ToString()).ToString("yyyyMM"))
                        {
                            //당월이월인경우                            
                            sDealDateTemp = DateTime.Today.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            //당월이월이 아닌경우  
                            sDealDateTemp = DateTimeUtil.LastDayOfMonthToString(DateTime.Parse(drv.Row["dealdate"].ToString()));
                        }
                        sQuery += ", '" + sDealDateTemp + "'";
                    }
                    // issue_dttime comes from the database clock, not from sIssueTime.
                    sQuery += ", NOW()";
                    sQuery += ", " + 0.ToString();
                    sQuery += ", '" + GMod.CnvSQLData(drv.Row["remarks"].ToString()) + "'";
                    sQuery += ", " + m_iRecveid_yn.ToString();
                    sQuery += ", " + m_iCard_yn.ToString();
                    // etax_appv_no, etax_srvc_no and cng_reason start empty. ChkTaxYn treats a
                    // non-empty etax_srvc_no as already reported, so new invoices can still be
                    // cancelled.
                    sQuery += ", ''";
                    sQuery += ", ''";
                    sQuery += ", ''";
                    sQuery += ", NOW()";
                    sQuery += ", " + GVar.LoginUser.UserCode.ToString();
                    sQuery += ", " + GVar.LoginUser.UserCode.ToString();
                    sQuery += " )";

                    // If no row is inserted, the run stops with false. Earlier headers remain and
                    // are listed in m_sPrnno.
                    if (GVar.Db.ExecuteNonQuery(sQuery) <= 0)
                    {
                        progWin.Close();
                        return false;
                    }

                    // Read right after the header insert. Every detail line and sale stamp for
                    // this group uses this id, and m_sPrnno records it for rollback.
                    iMidx = m_dbObject.GetLastID();
                    m_sPrnno += string.Format(",{0}", iMidx);
                    bSuccYn = true;

                    NumDealDateTemp++;
                }
                else if (iMidx != 0 && drv.Row["remarks"].ToString() != "")
                {

                    sQuery = string.Empty;
                    sQuery = "update sale_tax_m set";
                    sQuery += " remarks = '" + GMod.CnvSQLData(drv.Row["remarks"].ToString()) + "'";
                    sQuery += " where ";
                    sQuery += " midx = " + iMidx.ToString();

                    GVar.Db.ExecuteNonQuery(sQuery);
                }


                // The first line of a header gets seq 1, the next gets 2, and so on.
                iGSeq++;
                sQuery = string.Empty;
                sQuery = "INSERT INTO sale_tax_d ( midx, seq, dealdate, pname, pnorm, unit, ";
                sQuery += "qty, price, sup_amt, vat, remarks, ";
                sQuery += "data_created, data_creator,data_updater) VALUES (";
                sQuery += " " + iMidx.ToString();
                sQuery += ", " + iGSeq.ToString();
                // The line date is the fixed deal date if set. In print-sum mode it follows the
                // month-end/today rule, clamped to the header date. Otherwise it is the row's own
                // dealdate.
                if (m_bDealdate_yn == true)
                {
                    sQuery += ", '" + m_dDealdate.ToString("yyyy-MM-dd") + "'";
                }
                else if (m_bPrnSum == true)
                {
                    string sTemp;
                    if (DateTime.Today.ToString("yyyyMM") == DateTime.Parse(drv.Row["dealdate"].ToString()).ToString("yyyyMM"))
                    {
                        //당월이월인경우
                        sTemp = DateTime.Today.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        //당월이월이 아닌경우
                        sTemp = DateTimeUtil.LastDayOfMonthToString(DateTime.Parse(drv.Row["dealdate"].ToString()));
                    }

                    // If the header date is in the same month as the line date but earlier, the
                    // line takes the header date. For example, a fixed writedate on day 10 and a
                    // month-end line date on day 31 give ts.Days = -21, so the line gets day 10.
                    TimeSpan ts = Convert.ToDateTime(sDealDateTemp) - Convert.ToDateTime(sTemp);
                    DateTime date1 = Convert.ToDateTime(sDealDateTemp);
                    DateTime date2 = Convert.ToDateTime(sTemp);

                    if (date1.Month == date2.Month && ts.Days < 0)
                        sTemp = sDealDateTemp;

                    sQuery += ", '" + sTemp + "'";
                }
                else
                {
                    sQuery += ", '" + DateTime.Parse(drv.Row["dealdate"].ToString()).ToString("yyyy-MM-dd") + "'";
                }
                sQuery += ", '" + GMod.CnvSQLData(drv.Row["pname"].ToString()) + "'";
                sQuery += ", '" + GMod.CnvSQLData(drv.Row["pnorm"].ToString()) + "'";
                sQuery += ", '" + GMod.CnvSQLData(drv.Row["unit"].ToString()) + "'";
                // Quantities and amounts go in unquoted from the parsed doubles; tot_amt is parsed
                // but not stored in the line.
                sQuery += ", " + dQty.ToString();
                sQuery += ", " + dPrice.ToString();
                sQuery += ", " + dSup_amt.ToString();
                sQuery += ", " + dVat.ToString();
                sQuery += ", '" + GMod.CnvSQLData(drv.Row["remarks_det"].ToString()) + "'";
                sQuery += ", NOW()";
                sQuery += ", " + GVar.LoginUser.UserCode.ToString();
                sQuery += ", " + GVar.LoginUser.UserCode.ToString();
                sQuery += " )";

                // A failed line insert stops the run with false. The header stays and remains
                // listed in m_sPrnno.
                if (GVar.Db.ExecuteNonQuery(sQuery) <= 0)
                {
                    progWin.Close();
                    return false;
                }
                bSuccYn = true;

                //Sale 에다가 Taxono 를 찍어준다.
                if (!SalePrn_Check(drv.Row, iMidx))
                {
                    // A failed stamp stops the loop, but unlike the other failures it falls
                    // through. Rows already finished are still removed from the grid, and the
                    // method returns false.
                    bSuccYn = false;
                    break;
                }
                // An mkey is added only after the header, the line and the stamp have all
                // succeeded.
                sSelMidx += string.Format(",{0}", drv.Row["mkey"].ToString());

                bSuccYn = true;
            }
            progWin.Close();

            // 계산서 발행 한 자료 그리드에서 삭제하기.
            if (bDelLine)
                if (sSelMidx != string.Empty)
                {
                    // Substring(1) drops the leading comma. m_bSelectSumViewYn is held false
                    // during each DataRowDelete and restored afterwards.
                    string[] sDDkey_array = sSelMidx.Substring(1).Split(new char[] { ',' });


                    progWin = new ProgressDialog();
                    progWin.Show(this.Owner, "발행된내역 그리드 제거 중..", double.Parse(sDDkey_array.Length.ToString()));
                    for (int iX = 0; iX < sDDkey_array.Length; iX++)
                    {
                        progWin.Increase();
                        m_bSelectSumViewYn = false;
                        GVar.Db.DataRowDelete(m_dtTable_Select, sDDkey_array[iX]);
                        m_bSelectSumViewYn = true;
                    }
                    progWin.Close();
                }
            // True when the last processed row completed; false if the stamp step broke the loop.
            return bSuccYn;
        }

        /// <summary>
        /// In the summary grid, one grid row stands for several detail rows in
        /// m_dtTable_Temp_Select that share its mkey. Each of those is stamped in midx, seq, subseq
        /// order, and the first failure stops the loop. In the detail grid, the row itself is
        /// stamped. If neither option is checked, nothing is stamped and the method returns true.
        /// </summary>
        private bool SalePrn_Check(DataRow _nRow, int _iNewCode)
        {
            bool sFlag = true;

            if (rdoGrid_Sum.IsChecked == true)
            {
                DataRow[] drDet = m_dtTable_Temp_Select.Select("mkey = " + _nRow["mkey"].ToString(), "midx, seq, subseq");


                foreach (DataRow dr in drDet)
                {
                    if (!UpdatePrn_Check(int.Parse(dr["saletaxtype"].ToString()), int.Parse(dr["midx"].ToString()), int.Parse(dr["seq"].ToString()), int.Parse(dr["subseq"].ToString()), _iNewCode))
                    {
                        sFlag = false;
                        break;
                    }
                }

            }
            else if (rdoGrid_Detail.IsChecked == true)
            {
                if (!UpdatePrn_Check(int.Parse(_nRow["saletaxtype"].ToString()), int.Parse(_nRow["midx"].ToString()), int.Parse(_nRow["seq"].ToString()), int.Parse(_nRow["subseq"].ToString()), _iNewCode))
                {
                    sFlag = false;
                }
            }

            return sFlag;
        }

        /// <summary>
        /// saletaxtype 1 targets sale_d, keyed by midx and seq; any other value targets
        /// sale_d_prod, keyed by midx, seq and subseq.
        /// </summary>
        private bool UpdatePrn_Check(int _iSaletype, int _iMidx, int _iSeq, int _iSubSeq, int _iNewCode)
        {
            string sQuery = string.Empty;

            if (_iSaletype == 1)
            {
                sQuery = " update sale_d set";
                sQuery += " taxno = " + _iNewCode.ToString();
                sQuery += " where ";
                sQuery += " midx = " + _iMidx.ToString();
                sQuery += " and seq = " + _iSeq.ToString();
            }
            else
            {
                sQuery = " update sale_d_prod set";
                sQuery += " taxno = " + _iNewCode.ToString();
                sQuery += " where ";
                sQuery += " midx = " + _iMidx.ToString();
                sQuery += " and seq = " + _iSeq.ToString();
                sQuery += " and subseq = " + _iSubSeq.ToString();
            }

            // Only a negative result counts as failure, so an update that matches zero rows still
            // returns true.
            if (GVar.Db.ExecuteNonQuery(sQuery) < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blocks issuing when any selected row has tax_yn "1" with zero VAT and a non-zero total.
        /// For example, a total of 11000 with VAT 0 is rejected, while a row whose total is 0
        /// passes.
        /// </summary>
        private bool InnerPrn_Validate()
        {

            foreach (DataRowView drv in dataGrid1_Select.SelectedItems)
            {
                if (drv.Row["tax_yn"].ToString() == "1" && double.Parse(drv.Row["vat"].ToString()) == 0 && double.Parse(drv.Row["tot_amt"].ToString()) != 0)
                {
                    MessageBox.Show("과세구분이 [과세]인데 부가세가 0인 자료가 있습니다.\n확인후 다시 시도하여 주십시오.\n※부가세 재계산 기능을 사용하셔도 됩니다.", "확인");
                    return false;
                }
            }
            return true;
        }

        #region 계산서 발행후 취소
        /******************************************************************
        * 로컬함수명       : Delete_Selected                             *
        * 매개변수         :                                              *
        * 개  요           : 그리드 뷰에서 선택된 값에 따라 삭제           *
        * 주의사항	          :                                     *
        ******************************************************************/
        /// <summary>
        /// 그리드 뷰에서 선택된 값에 따라 삭제
        /// </summary>
        private void Delete_Selected()
        {
            // Does nothing when no row is selected. Otherwise it joins the selected mkeys without
            // a trailing comma, then removes each one from m_dtTable_Select.
            string sMkey = string.Empty;
            int Num = 0;
            if (dataGrid1_Select.SelectedItems.Count == 0)
            {
                return;
            }

            foreach (DataRowView drv in dataGrid1_Select.SelectedItems)
            {
                Num++;
                if (Num == dataGrid1_Select.SelectedItems.Count)
                {
                    sMkey += string.Format("{0}", drv.Row["mkey"].ToString());
                }
                else
                {
                    sMkey += string.Format("{0},", drv.Row["mkey"].ToString());
                }
            }

            // Keys are gathered first and rows removed afterwards, so the selection is not walked
            // while its rows leave the table.
            string[] key = sMkey.Split(new char[] { ',' });

            for (int i = 0; i < key.Length; i++)
            {
                m_bSelectSumViewYn = false;
                GVar.Db.DataRowDelete(m_dtTable_Select, key[i]);
                m_bSelectSumViewYn = true;
            }
        }

        /******************************************************************
        * 로컬함수명       : UnPrnTaxNO                              *
        * 매개변수         :                                              *
        * 개  요           : 발행된 계산서 취소                           *
        * 주의사항	          :                                     *
        ******************************************************************/
        /// <summary>
        /// 발행된 계산서 취소함수
        /// </summary>
        private void UnPrnTaxNO()
        {
            // Cancellation uses the serial path; the batched UnPrnTaxNO_Mutil is not called from
            // here.
            UnPrnTaxNO_Single();
        }

        private void UnPrnTaxNO_Mutil()
        {
            // The check is on the whole result table m_dtTable, not on the selection.
            if (m_dtTable.Rows.Count == 0)
            {
                return;
            }

            if (rdoBill_Random.IsChecked == true && MessageBox.Show("임의발행내역은 삭제후 재발행되지 않습니다. 삭제를 계속하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // Runs before the final confirmation, so a reported invoice is refused without asking.
            if (ChkTaxYn())
            {
                MessageBox.Show("이미 국세청에 신고된 자료가 있습니다!\n\n[국세청내역]에서 [전송취소]처리후 삭제가 가능합니다", "확인");
                return;
            }

            if (MessageBox.Show("선택된 계산서 발행 자료를 삭제 하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            this.Cursor = Cursors.Wait;
  
            // m_sKey_Mutil and m_iKey_Cnt are filled by TaxNoDelMutil_Det for every batch, so they
            // must be reset before the first batch.
            m_sKey_Mutil = string.Empty;



            string sMidx = string.Empty;
            int iNum = 0;
            m_iKey_Cnt = 0;

            iNum = 0;

            // The mail prompt appears only when the form config flag chkTaxCancelMail is true; its
            // answer is not read here.
            if (bool.Parse(m_cfgForm.GetValue("chkTaxCancelMail", "False")))
            {
                string gbn = string.Empty;
                gbn = "차포스Pro";
                ZalneVia.MsgBox.ShowYesNo("거래처 e메일로 세금계산서 발행취소 안내 메일을 전송 하시겠습니까?", gbn, true);
            }

            // Several grid rows can belong to one invoice, so their prnsn values repeat. For
            // example, 5,5,7 becomes {5,7} after Distinct.
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                iNum++;
                if (iNum == dataGrid1.SelectedItems.Count)
                {
                    sMidx += string.Format("{0}", drv.Row["prnsn"].ToString());
                }
                else
                {
                    sMidx += string.Format("{0},", drv.Row["prnsn"].ToString());
                }
            }

            if (sMidx != string.Empty)
            {
                // Eliminate duplicates by using LINQ's Distinct()
                var result = sMidx.Split(new char[] { ',' }).Distinct().ToArray();

                ProgressDialog progWin = new ProgressDialog();
                progWin.Show(this.Owner, "계산서삭제중", double.Parse(result.Length.ToString()));

                // Type 1 selects cancellation in the worker; the loop after the batches gathers
                // mkeys for every type except 2.
                TaxNoDelMutil(1, result, progWin);

                progWin.Close();
                
            }


            // m_iKey_Cnt counts the workers that reported success. Even one success removes the
            // gathered rows, refreshes and shows the success message.
            if (m_iKey_Cnt > 0)
            {
                if (m_sKey_Mutil != string.Empty)
                {
                    // Substring(1) drops the leading comma added by TaxNoDelMutil_Det.
                    string[] sDDkey_array = m_sKey_Mutil.Substring(1).Split(new char[] { ',' });

                    for (int i = 0; i < sDDkey_array.Length; i++)
                    {
                        GVar.Db.DataRowDelete(m_dtTable, sDDkey_array[i]);
                    }
                }

                SaleDataRefresh();

                FloatMsg.Show("발행취소 되었습니다!", this, false, 1000);
            }
            else
            {
                FloatMsg.Show("발행취소중 오류가 발생하였습니다!", this, false, 1000);
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 발행된 계산서를 삭제합니다.
        /// </summary>
        private void TaxNoDelMutil(int _iType, string[] _sDdkey_array_real, ProgressDialog _progWin = null, bool _bDelLine = false)
        {

            int iNumOne;
            // Batch size comes from the database config and defaults to 3. It must be positive
            // because the key count is divided by it.
            int iCapcity = Convert.ToInt32(GVar.ConfigDB.GetValue("매출세금계산서멀티개수", "3"));
            int iTotCnt;
            int iRow = _sDdkey_array_real.Length;
            // Whole batches plus a remainder. For example, 8 keys with capacity 3 give iNumOne 2
            // and iTotCnt 2, so batches start at 0, 3 and 6 with sizes 3, 3 and 2.
            iNumOne = iRow / iCapcity;
            iTotCnt = iRow % iCapcity;
            int iNumMove = iNumOne;
            if (iTotCnt > 0)
            {
                iNumMove = iNumMove + 1;
            }

            int iTmp = 0;
            if (iNumOne > 0)
            {
                for (int i = 0; i < iNumOne; i++)
                {
                    TaxNoDelMutil_Det(iTmp, iCapcity, _sDdkey_array_real, _iType, _progWin, _bDelLine);
                    iTmp = iTmp + iCapcity;

                }
            }

            if (iTotCnt > 0)
            {
                TaxNoDelMutil_Det(iTmp, iTotCnt, _sDdkey_array_real, _iType, _progWin, _bDelLine);
            }
        }


        private void TaxNoDelMutil_Det(int _iStart, int _iCap, string[] _sDdkey_array_real, int _iType, ProgressDialog _progWin = null, bool _bDelLine = false)
        {
            int iStartPos = _iStart;

            // Row count is captured before the workers run and is used afterwards to scan the grid
            // for matching prnsn.
            int iRow = 0;
            if (m_dtTable != null)
            {
                iRow = m_dtTable.Rows.Count;
            }

            iStartPos = _iStart;
            ManualResetEvent[] doneEvents = new ManualResetEvent[_iCap];
            ModTaxMutilThread[] abcThreads = new ModTaxMutilThread[_iCap];

            // For type 0, the shared ConcurrentBag, the issue time and the log counter are reset
            // at the first batch, or whenever the bag is missing. Later batches keep adding to the
            // same bag.
            if (_iType == 0)
            {
                if (_iStart == 0 || m_MidxBag == null)
                {
                    m_MidxBag = new ConcurrentBag<int>();
                    sIssueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    iLogWritten = 0;
                }
            }

            // One worker and one unsignalled event per key, starting at _iStart. The loop index is
            // passed as the thread-pool state.
            for (int i = 0; i < _iCap; i++)
            {
                doneEvents[i] = new ManualResetEvent(false);

                ModTaxMutilThread abcArr = new ModTaxMutilThread(_iType, _sDdkey_array_real[iStartPos], doneEvents[i]);
                abcThreads[i] = abcArr;

                ThreadPool.QueueUserWorkItem(abcArr.ThreadPoolCallback, i);

                iStartPos++;
            }

            // WaitHandle.WaitAll with several handles is not supported on an STA thread. There the
            // events are awaited one at a time, advancing the progress dialog before each wait.
            // Other threads wait for all events at once without progress.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                foreach (var doneEvent in doneEvents)
                {
                    if (_progWin != null)
                        _progWin.Increase();
                    WaitHandle.WaitAny(new WaitHandle[] { doneEvent });
                }
            }
            else
            {
                WaitHandle[] waitHandles = doneEvents;
                WaitHandle.WaitAll(waitHandles);

            }
            // After every worker in the batch has signalled, each one whose m_bSuccYn is true adds
            // 1 to m_iKey_Cnt. Every grid row whose prnsn equals that worker's m_sKey_Return
            // contributes its mkey to m_sKey_Mutil.
            if (_iType != 2 && abcThreads.Length > 0)
            {
                for (int i = 0; i < abcThreads.Length; i++)
                {
                    if (abcThreads[i].m_bSuccYn == true)
                    {
                        m_iKey_Cnt = m_iKey_Cnt + 1;
                        if (iRow > 0)
                        {
                            for (int j = 0; j < iRow; j++)
                            {
                                // Row handles 0 to iRow-1 are translated to source-list indexes,
                                // so the table row behind each grid row is read.
                                DataRow dr = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(j)];

                                if (dr["prnsn"].ToString() == abcThreads[i].m_sKey_Return)
                                {
                                    m_sKey_Mutil += string.Format(",{0}", dr["mkey"].ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UnPrnTaxNO_Single()
        {

            bool bSuccYn;

            // Returns at once when the result table is empty, before any prompt.
            int iRow = m_dtTable.Rows.Count;
            if (iRow == 0)
            {
                return;
            }

            if (rdoBill_Random.IsChecked == true && MessageBox.Show("임의발행내역은 삭제후 재발행되지 않습니다.삭제를 계속하시겠습니까 ? ", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // Any selected row with an e-tax service number stops the whole cancellation.
            if (ChkTaxYn())
            {
                MessageBox.Show("이미 국세청에 신고된 자료가 있습니다!\n\n[국세청내역]에서 [전송취소]처리후 삭제가 가능합니다", "확인");
                return;
            }

            if (MessageBox.Show("선택된 계산서 발행 자료를 삭제 하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            this.Cursor = Cursors.Wait;

            bSuccYn = false;
            string sMkey = string.Empty;
            string sSelMkey = string.Empty;
            int iNum;

            iNum = 0;

            // Collects the prnsn of each selected row; Distinct below removes repeats from rows
            // sharing one invoice.
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                iNum++;
                if (iNum == dataGrid1.SelectedItems.Count)
                {
                    sSelMkey += string.Format("{0}", drv.Row["prnsn"].ToString());
                }
                else
                {
                    sSelMkey += string.Format("{0},", drv.Row["prnsn"].ToString());
                }
            }

            if (sSelMkey != string.Empty)
            {
                // Eliminate duplicates by using LINQ's Distinct()
                var result = sSelMkey.Split(new char[] { ',' }).Distinct().ToArray();

                ProgressDialog progWin = new ProgressDialog();
                progWin.Show(this.Owner, "계산서삭제중", double.Parse(result.Length.ToString()));

                for (int i = 0; i < result.Length; i++)
                {
                    progWin.Increase();
                    // prnsn must be numeric text. The first failing DeleteTax stops the loop with
                    // bSuccYn false, and mkeys gathered for earlier invoices are still removed
                    // below.
                    if (!DeleteTax(int.Parse(result[i].ToString())))
                    {
                        bSuccYn = false;
                        break;
                    }
                    bSuccYn = true;

                    // Every grid row belonging to the deleted invoice contributes its mkey, with a
                    // leading comma.
                    for (int j = 0; j < iRow; j++)
                    {
                        DataRow dr = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(j)];

                        if (dr["prnsn"].ToString() == result[i].ToString())
                        {
                            sMkey += string.Format(",{0}", dr["mkey"].ToString());
                        }
                    }
                }

                progWin.Close();
            }


            // Rows are removed whether or not a later invoice failed; only the refresh and the
            // message depend on bSuccYn.
            if (sMkey != string.Empty)
            {
                string[] sDDkey_array = sMkey.Substring(1).Split(new char[] { ',' });

                for (int i = 0; i < sDDkey_array.Length; i++)
                {
                    GVar.Db.DataRowDelete(m_dtTable, sDDkey_array[i]);
                }
            }

            if (bSuccYn)
            {
                SaleDataRefresh();

                FloatMsg.Show("발행취소 되었습니다!", this, false, 1000);
            }
            else
            {
                FloatMsg.Show("발행취소중 오류가 발생하였습니다!", this, false, 1000);
            }

            this.Cursor = Cursors.Arrow;
        }

        //계산서 삭제
        private bool DeleteTax(int _iMidx)
        {

            // Deletes the lines first, then the header, then clears the taxno stamps that pointed
            // at this header. Only a negative result from the two deletes counts as failure, so
            // deleting zero rows returns true.
            string sQuery = string.Empty;

            //발행 상세 테이블 삭제
            sQuery = string.Empty;
            sQuery = "delete from sale_tax_d ";
            sQuery += " where midx = " + _iMidx.ToString();

            if (GVar.Db.ExecuteNonQuery(sQuery) < 0)
            {
                return false;
            }

            //발행 테이블 삭제
            sQuery = string.Empty;
            sQuery = "delete from sale_tax_m ";
            sQuery += " where midx = " + _iMidx.ToString();

            if (GVar.Db.ExecuteNonQuery(sQuery) < 0)
            {
                return false;
            }

            //원본 테이블 갱신
            sQuery = string.Empty;
            // data_updated is assigned its own value, so the clearing update names the column
            // explicitly and leaves it as it was.
            sQuery = "update sale_d set taxno = null ";
            sQuery += ", data_updated = data_updated";
            sQuery += " where taxno = " + _iMidx.ToString();

            // The result of the silent calls is not checked, so a failed stamp clear still returns
            // true.
            GVar.Db.ExecuteNonQuerySilent(sQuery);

            sQuery = string.Empty;
            sQuery = "update sale_d_prod set taxno = null ";
            sQuery += ", data_updated = data_updated";
            sQuery += " where taxno = " + _iMidx.ToString();

            GVar.Db.ExecuteNonQuerySilent(sQuery);

            return true;
        }

        //msg 계산서 삭제
        private void DeleteTaxNo(int _iMidx)
        {

            // Removes only the lines and the header. Neither result is checked, and the taxno
            // stamps in sale_d and sale_d_prod are left in place.
            string sQuery = string.Empty;

            //발행 상세 테이블 삭제
            sQuery = "delete from sale_tax_d where midx = " + _iMidx.ToString();
            GVar.Db.ExecuteNonQuery(sQuery);

            //발행 테이블 삭제
            sQuery = "delete from sale_tax_m where midx = " + _iMidx.ToString();
            GVar.Db.ExecuteNonQuery(sQuery);

        }

        private bool ChkTaxYn()
        {

            // True at the first selected row in dataGrid1 whose etax_srvc_no is non-empty; an
            // empty selection gives false.
            bool bTaxYn = false;
            foreach (var dr in dataGrid1.SelectedItems)
            {
                if (((System.Data.DataRowView)(dr)).Row["etax_srvc_no"].ToString() != string.Empty)
                {
                    bTaxYn = true;
                    break;
                }
            }
            return bTaxYn;
        }


        //개별 삭제
        private bool DeleteTaxNO()
        {
            return DeleteTaxNO_Single();
        }

        private bool DeleteTaxNO_Single()
        {
            bool bSuccYn = true;

            bool bSelectYn;
            int iDelRow;
            int i;

            // m_sPrnno must hold at least one ",id" entry, because Substring(1) throws on an empty
            // string. Repeated ids are removed.
            string[] sDDkey_array = m_sPrnno.Substring(1).Split(new char[] { ',' }).Distinct().ToArray();
            //계산서 발행시 오류 발생하여 계산서 발행 기록과 발행된내역의 리스트에 남아 있는 자료에 대해서
            //계산서 삭제 및 발행된내역 리스트에 삭제하기
            if (m_sPrnno_Succ == "")
            {
                // With no success list, every header created in the run is deleted, and the first
                // failure stops the loop.
                for (i = 0; i < sDDkey_array.Length; i++)
                {
                    if (!DeleteTax(int.Parse(sDDkey_array[i].ToString())))
                    {
                        bSuccYn = false;
                        break;
                    }
                    bSuccYn = true;
                }
            }
            else
            {
                string[] sDDkey_arraySucc = m_sPrnno_Succ.Substring(1).Split(new char[] { ',' }).Distinct().ToArray();
                // An id found in the success list is kept: its value is removed from
                // m_dtTable_Select and DeleteTax is skipped. Every other id is deleted. For
                // example, ",10,11,12" with success ",11" deletes 10 and 12 and keeps 11.
                for (i = 0; i < sDDkey_array.Length; i++)
                {
                    bSelectYn = true;
                    //발행완료後 List 가 자동 삭제 되므로 List 의 발행번호가 남아있지 않은 data...
                    for (iDelRow = 0; iDelRow < sDDkey_arraySucc.Length; iDelRow++)
                    {
                        if (sDDkey_array[i].ToString() == sDDkey_arraySucc[iDelRow].ToString())
                        {
                            m_bSelectSumViewYn = false;
                            GVar.Db.DataRowDelete(m_dtTable_Select, sDDkey_arraySucc[iDelRow]);
                            m_bSelectSumViewYn = true;

                            bSelectYn = false;
                            break;
                        }
                    }
                    if (bSelectYn)
                    {
                        if (!DeleteTax(int.Parse(sDDkey_array[i].ToString())))
                        {
                            bSuccYn = false;
                            break;
                        }
                        bSuccYn = true;
                    }
                }
            }
            return bSuccYn;
        }
        #endregion


        #region 계산서 출력후 취소
        /************************************************************
        * 로컬함수명      : UnTempPrnTaxNO                         *
        * 매개변수        :                                         *
        * 개  요          : 임시발행된 오류に대하여 계산서취소 한다	 *
        * 처리내용		    : 					                 *
        ************************************************************/
        /// <summary>
        /// 임시발행된 오류に대하여 계산서취소 한다
        /// </summary>
        private void UnTempPrnTaxNO()
        {
            UnTempPrnTaxNO_Single();
        }

        private void UnTempPrnTaxNO_Single()
        {
            bool bSuccYn = false;

            this.Cursor = Cursors.Wait;

            // When nothing was created, bSuccYn stays false and the error message is shown.
            if (m_sPrnno != string.Empty)
            {
                //Distinct 속성으로 value 가 중첩되는 문제점 때문에 이걸로 변경함.
                string[] src = m_sPrnno.Split(new char[] { ',' });

                // Eliminate duplicates by using LINQ's Distinct()
                var result = src.Distinct().ToArray();

                for (int i = 0; i < result.Length; i++)
                {
                    // The first failed delete stops the loop; bSuccYn is true only when the last
                    // id tried was deleted.
                    if (result[i].ToString() != "")
                    {
                        if (!DeleteTax(int.Parse(result[i].ToString())))
                        {
                            bSuccYn = false;
                            break;
                        }
                        bSuccYn = true;
                    }
                }
            }
            
            if (bSuccYn)
            {
                // Rebinds the grid to a fresh copy of the snapshot taken before issuing, including
                // prices and quantities before any overwrite, and sets mkey as its primary key
                // again. The snapshot is then dropped, so a second restore reloads through the
                // query button instead.
                if (m_dtTable_Select_Back != null)
                {
                    if (m_dtTable_Select != null)
                    {
                        m_dtTable_Select = null;
                    }

                    dataGrid1_Select.ItemsSource = null;
                    dataGrid1_Select.SelectedItems.Clear();

                    m_dtTable_Select = m_dtTable_Select_Back.Copy();
                    GVar.Db.CreateTablePrimaryKey(m_dtTable_Select, "mkey");
                    dataGrid1_Select.ItemsSource = m_dtTable_Select;

                    m_dtTable_Select_Back = null;
                }
                else
                {
                    // Without a snapshot, the query button's Click event is raised to reload the
                    // selection from the database.
                    btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }

            }
            else
            {
                FloatMsg.Show("발행취소중 오류가 발생하였습니다!", this, false, 1000);
            }

            this.Cursor = Cursors.Arrow;
        }
        #endregion
    }
}
