/*
 * Holds the tax-invoice screen's amount and result helpers. They keep each selected row's supply
 * amount, VAT and total consistent, recalculate VAT across the selection grid by the configured
 * rounding and VAT mode, and show the sums of the selected rows. They also save and restore
 * radio-button choices through m_cfgForm and drive the screen when it is opened from the sales
 * menu by raising the query and print button clicks in order. After a print, they mark the printed
 * masters as issued. ReCalcVat fills the rows and then calls CalcCell and SelectSumView, so totals
 * and sums always follow the final sup_amt and vat values.
 */
using Fenvonix.DbObject;
using Fenvonix.UserControls;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

using Oracle.ManagedDataAccess.Client;

using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    /// <summary>
    /// 대리점 세금계산서 발행관리
    /// </summary>
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// 공급가액/세액 계산
        /// </summary>
        /// <param name="_dtRow">row</param>
        /// <param name="_fieldName">필드 명</param>
        private bool CellValueChanged_Value(DataRow _dtRow, string _fieldName)
        {
            // The direct casts require these columns to hold double values, or the cast throws;
            // _amt is the value of whichever column was just edited.
            double sup_amt = (double)_dtRow["sup_amt"];
            double vat = (double)_dtRow["vat"];
            int tax_yn = 1;
            double tot_amt = (double)_dtRow["tot_amt"];
            double _amt = (double)_dtRow[_fieldName];

            // A tax_yn of 0 or 2 counts as non-taxed, 1 counts as taxed, and any other integer
            // keeps the default of 1; a non-integer value makes int.Parse throw.
            if (int.Parse(_dtRow["tax_yn"].ToString()) == 0)
            {
                tax_yn = 0;
            }
            else if (int.Parse(_dtRow["tax_yn"].ToString()) == 1)
            {
                tax_yn = 1;
            }
            else if (int.Parse(_dtRow["tax_yn"].ToString()) == 2)
            {
                tax_yn = 0;
            }

            // Zero or negative amounts are rejected only for taxed rows and only when the edited
            // column is not tot_amt, so a total may still be set to 0 or less.
            if (_amt <= 0 && tax_yn == 1 && !_fieldName.Equals("tot_amt"))
            {
                MsgBox.ShowExclamation("0 이하는 입력하실수 없습니다.", "");
                return false;
            }

            // For non-taxed rows VAT is forced to 0 and the supply amount and total are made
            // equal, copied from whichever side was edited.
            if (tax_yn == 0)
            {
                if (_fieldName.Equals("tot_amt"))
                {
                    sup_amt = tot_amt;
                    vat = 0;
                }
                else
                {
                    tot_amt = sup_amt;
                    vat = 0;
                }
            }
            else if(_fieldName.Equals("tot_amt"))
            {
                // For a taxed row whose total was edited, FnPrice.CalcVatIncluding supplies the
                // VAT and the supply amount becomes the remainder, so the two always add back to
                // the entered total.
                vat = FnPrice.CalcVatIncluding(tot_amt);
                sup_amt = tot_amt - vat;
            }
            else
            {
                // Editing sup_amt or vat on a taxed row rebuilds the total from both, for example
                // 1000 + 100 gives 1100.
                tot_amt = sup_amt + vat;
            }

            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot_amt;
            // AcceptChanges leaves the row in the Unchanged state, so these recalculated values
            // will not show as pending row changes.
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Select 그리드 합계 표시
        /// </summary>
        private void SelectSumView()
        {
            double sup_amt = 0;
            double vat = 0;
            double amt = 0;

            // The sums stay 0 when m_bSelectSumViewYn is off or nothing is selected, so the boxes
            // then show "0".
            if (m_bSelectSumViewYn && dataGrid1_Select.SelectedItems.Count > 0)
            {
                foreach (DataRowView item in dataGrid1_Select.SelectedItems)
                {
                    sup_amt += Convert.ToDouble(item.Row["sup_amt"]);
                    vat += Convert.ToDouble(item.Row["vat"]);
                    amt += Convert.ToDouble(item.Row["tot_amt"]);
                }
            }

            // The format adds thousands separators and up to five decimals with no trailing zeros,
            // so 1234567.5 shows as "1,234,567.5".
            txt_Sup.Text = string.Format("{0:#,##0.#####}", sup_amt);
            txt_Vat.Text = string.Format("{0:#,##0.#####}", vat);
            txt_Total.Text = string.Format("{0:#,##0.#####}", amt);
        }

        /// <summary>
        /// Saves which grid display radio is checked into m_cfgForm so it can be restored by
        /// SetResult; when neither radio is checked, nothing is written.
        /// </summary>
        private void SetRdoGridNum()
        {
            if (rdoGrid_Sum.IsChecked == true)
            {
                m_cfgForm.SetValue("vattype", bool.TrueString);
                m_cfgForm.SetValue("rdoGrid_Sum", bool.TrueString);
                m_cfgForm.SetValue("rdoGrid_Detail", false.ToString());
            }
            else if (rdoGrid_Detail.IsChecked == true)
            {
                m_cfgForm.SetValue("rdoGrid_Sum", false.ToString());
                m_cfgForm.SetValue("rdoGrid_Detail", bool.TrueString);
            }
        }

        private void SetCfgForm_VatType()
        {
            // Keeps the old mode before overwriting it, so SetVatTypeBefore can undo this change.
            m_vattype_before = m_vattype;

            if (rdoVatType_Empty.IsChecked == true)
            {
                m_vattype = 1;

                // The chosen radio is persisted only when the stored chkVatRemain setting is true;
                // bool.Parse throws if that stored text is not a boolean string.
                if (bool.Parse(m_cfgForm.GetValue("chkVatRemain", false.ToString())))
                {
                    m_cfgForm.SetValue("rdoVatType_Empty", bool.TrueString);
                    m_cfgForm.SetValue("rdoVatType_In", false.ToString());
                    m_cfgForm.SetValue("rdoVatType_Out", false.ToString());
                }
            }
            else if (rdoVatType_In.IsChecked == true)
            {
                m_vattype = 2;

                if (bool.Parse(m_cfgForm.GetValue("chkVatRemain", false.ToString())))
                {
                    m_cfgForm.SetValue("rdoVatType_Empty", false.ToString());
                    m_cfgForm.SetValue("rdoVatType_In", bool.TrueString);
                    m_cfgForm.SetValue("rdoVatType_Out", false.ToString());
                }
            }
            else if (rdoVatType_Out.IsChecked == true)
            {
                m_vattype = 3;

                if (bool.Parse(m_cfgForm.GetValue("chkVatRemain", false.ToString())))
                {
                    m_cfgForm.SetValue("rdoVatType_Empty", false.ToString());
                    m_cfgForm.SetValue("rdoVatType_In", false.ToString());
                    m_cfgForm.SetValue("rdoVatType_Out", bool.TrueString);
                }
            }
        }

        /// <summary>
        /// Restores the VAT mode saved by SetCfgForm_VatType and re-checks the matching radio; an
        /// unknown mode value changes no radio.
        /// </summary>
        private void SetVatTypeBefore()
        {
            m_vattype = m_vattype_before;

            if (m_vattype_before == 1)
            {
                rdoVatType_Empty.IsChecked = true;
            }
            else if (m_vattype_before == 2)
            {
                rdoVatType_In.IsChecked = true;
            }
            else if (m_vattype_before == 3)
            {
                rdoVatType_Out.IsChecked = true;
            }
        }

        /// <summary>
        /// 부가세 재계산
        /// </summary>
        private void ReCalcVat()
        {
            double sup_amt;
            double vat;
            int roundtype = 0;
            int tax_yn;
            double tot_amt;

            // The rounding type 0 truncates, 1 rounds with Math.Round's default to-even rule, and
            // 2 rounds up; any other value leaves both amounts at 0.
            roundtype = GVar.ConfigDB.OptTaxRoundType;

            if (m_dtTable_Select == null)
            {
                return;
            }

            int row_cnt = m_dtTable_Select.Rows.Count;

            if (row_cnt == 0)
            {
                return;
            } 

            for (int rc = 0; rc < row_cnt; rc++)
            {
                // Row handles are visual grid positions, so GetListIndexByRowHandle maps each one
                // to its index in the DataTable, and the rows are walked in the grid's displayed
                // order.
                DataRow _dr = m_dtTable_Select.Rows[dataGrid1_Select.GetListIndexByRowHandle(rc)];

                // Each pass starts again from the backup total, so running the recalculation
                // repeatedly does not compound earlier rounding.
                tot_amt = double.Parse(_dr["tot_amt_back"].ToString());
                tax_yn = int.Parse(_dr["tax_yn"].ToString());

                sup_amt = 0;
                vat = 0;

                if (roundtype == 0)
                {
                    // The inner five-digit round strips floating-point noise before truncating, so
                    // if the division yields 9999.9999999 it becomes 10000 rather than truncating
                    // to 9999.
                    sup_amt = Math.Truncate(Math.Round(tot_amt / GVar.ConfigDB.SUPPLY_C, 5));
                    vat = Math.Truncate(tot_amt * GVar.ConfigDB.VAT_C);
                }
                else if (roundtype == 1)
                {
                    sup_amt = Math.Round(Math.Round(tot_amt / GVar.ConfigDB.SUPPLY_C, 5));
                    vat = Math.Round(tot_amt * GVar.ConfigDB.VAT_C);
                }
                else if (roundtype == 2)
                {
                    sup_amt = Math.Ceiling(Math.Round(tot_amt / GVar.ConfigDB.SUPPLY_C, 5)); //라운딩하고 깠을때 끝에 자리가 안맞는경우가 있음
                    vat = Math.Ceiling(tot_amt * GVar.ConfigDB.VAT_C);
                }

                if (m_vattype == 1)
                { //미계산
                    // Mode 1 restores the backed-up supply and VAT values for every row, taxed or
                    // not.
                    _dr["sup_amt"] = double.Parse(_dr["sup_amt_back"].ToString());
                    _dr["vat"] = double.Parse(_dr["vat_back"].ToString());
                }
                else if (m_vattype == 2)
                { //내포
                    if (tax_yn == 1)
                    {
                        // The amounts are passed to FnPrice.CalcAutoRoundType only when they still
                        // have a fraction; whole numbers are kept as they are.
                        if (sup_amt != Math.Round(sup_amt))
                        {
                            sup_amt = FnPrice.CalcAutoRoundType(sup_amt);
                        }

                        if (tot_amt != Math.Round(tot_amt))
                        {
                            tot_amt = FnPrice.CalcAutoRoundType(tot_amt);
                        }

                        _dr["sup_amt"] = sup_amt;
                        // In mode 2 the VAT is taken as the remainder of the total, so the supply
                        // amount plus the VAT equals the rounded total exactly.
                        _dr["vat"] = tot_amt - sup_amt;
                    }
                }
                else if (m_vattype == 3)
                { //외감
                    // In modes 2 and 3 non-taxed rows keep their current sup_amt and vat, and only
                    // their total is rebuilt by CalcCell.
                    if (tax_yn == 1)
                    {
                        if (vat != Math.Round(vat))
                        {
                            vat = FnPrice.CalcAutoRoundType(vat);
                        }

                        if (tot_amt != Math.Round(tot_amt))
                        {
                            tot_amt = FnPrice.CalcAutoRoundType(tot_amt);
                        }

                        _dr["sup_amt"] = tot_amt;
                        _dr["vat"] = vat;
                    }
                }

                // Recomputes tot_amt from the values just written, so the total column always
                // follows the final supply amount and VAT.
                CalcCell(rc);
            }

            SelectSumView();
        }

        /// <summary>
        /// 셀 값 재계산
        /// </summary>
        /// <param name="_Row">row index</param>
        private void CalcCell(int _Row)
        {
            // Takes a grid row handle, not a table index, and maps it the same way as ReCalcVat
            // does.
            DataRow dataRow1 = m_dtTable_Select.Rows[dataGrid1_Select.GetListIndexByRowHandle(_Row)];

            double sup_amt = double.Parse(dataRow1["sup_amt"].ToString());
            double vat = double.Parse(dataRow1["vat"].ToString());

            dataRow1["tot_amt"] = sup_amt + vat;
        }

        /// <summary>
        /// 선택 거래처가 하나인지 확인
        /// </summary>
        /// <returns>하나면 true, 아니면 false</returns>
        private bool IsSingleCust(MjDataGrid _dataGrid)
        {
            bool bSingleCust = true;
            string sCode = string.Empty;

            // A customer picked in the search box counts as a single customer without looking at
            // the grid selection.
            if (fbCustomerOffices.Code != "" && fbCustomerOffices.Code != null)
            {
                sCode = fbCustomerOffices.Code;
                bSingleCust = true;
            }
            else
            {
                if (_dataGrid == null || _dataGrid.SelectedItems.Count == 0)
                {
                    return false;
                }

                // The first non-empty code becomes the reference and any later different code
                // returns false at once; rows before the first non-empty code set no reference.
                foreach (DataRowView item in _dataGrid.SelectedItems)
                {
                    if (string.IsNullOrEmpty(sCode))
                    {
                        sCode = item["code"].ToString();
                    }
                    else if (sCode != item["code"].ToString())
                    {
                        bSingleCust = false;
                        return false;
                    }
                }
            }
            

            return bSingleCust;
        }

        /// <summary>
        /// 조회용 새로고침
        /// </summary>
        private void SaleDataRefresh()
        {
            MdiChildCommon _rtnMdi = null;

            _rtnMdi = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleImmdTaxManageUC_", false);

            // The refresh runs only when a master number was passed in, meaning it is not -1, and
            // the open panel is showing that same master.
            if (_rtnMdi != null && m_SaleMastNO != -1 && m_SaleMastNO == ((SaleImmdTaxManageUC)_rtnMdi).MasterIndex)
            {
                ((SaleImmdTaxManageUC)_rtnMdi).RefreshDataTable(m_SaleMastNO); //매출을 리플레쉬 하면 조회된 내역으로
            }
        }

        /// <summary>
        /// 한글 문자열 자르기
        /// </summary>
        /// <param name="text">원본 문자열</param>
        /// <param name="length">자르고자 하는 길이</param>
        /// <param name="isLeftPad">정렬/true-왼쪽정렬</param>
        /// <returns>자른 문제열</returns>
        private string KorPad(string text, int length, bool isLeftPad)
        {
            // Produces a string that is exactly length bytes long in code page 949, padded with
            // spaces; a length of 0 returns "" and null text returns all spaces.
            if (length == 0) return "";

            byte[] bytes;
            byte[] spaceBytes = new byte[length];

            for (int i = 0; i < spaceBytes.Length; i++)
            {
                spaceBytes[i] = System.Text.Encoding.GetEncoding(949).GetBytes(" ")[0];
            }

            if (text == null)
            {
                return System.Text.Encoding.GetEncoding(949).GetString(spaceBytes, 0, spaceBytes.Length);
            }

            try
            {
                bytes = System.Text.Encoding.GetEncoding(949).GetBytes(text);
            }
            catch (System.Exception)
            {
                return "";
            }

            if (bytes.Length <= length)
            {
                // Despite the parameter name, true copies the bytes to the end of the buffer, so
                // the spaces come before the text.
                if (isLeftPad)
                {
                    System.Array.Copy(bytes, 0, spaceBytes, (length - bytes.Length), bytes.Length);
                }
                else
                {
                    System.Array.Copy(bytes, 0, spaceBytes, 0, bytes.Length);
                }
            }
            else
            {
                // Counts the unbroken run of bytes with the high bit set that ends at the cut
                // position; an odd count means the last kept byte starts a two-byte character.
                int etcCount = 0;
                for (int i = (length - 1); i >= 0; i--)
                {
                    if ((bytes[i] & 0x80) == 0)
                    {
                        break;
                    }
                    else
                    {
                        etcCount += 1;
                    }
                }
                // Example: one ASCII letter followed by two two-byte characters, cut to 4 bytes,
                // gives a run of 3, so byte 3 becomes a space and no half character is kept.
                if ((etcCount % 2) == 1) // 1/1/2/2/4/4/8/8
                {
                    bytes[length - 1] = System.Text.Encoding.GetEncoding(949).GetBytes(" ")[0];
                }

                System.Array.Copy(bytes, 0, spaceBytes, 0, length);
            }

            try
            {
                return System.Text.Encoding.GetEncoding(949).GetString(spaceBytes, 0, spaceBytes.Length);
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 대리점 - 매출메뉴에서 화면 로딩
        /// </summary>
        public void SetResult(int iSaleMastNO = -1, int iMidx = -1, bool bPrnResult = false, bool bImmdYn = false, bool bPressPrintBtn = true, string sCcode = "", string sCompName = "", bool bPanelYn = false, string _sPaDate = "", string _ePaDate = "")
        {
            // Restores the grid display radio saved earlier by SetRdoGridNum.
            if (m_cfgForm.GetValue("rdoGrid_Sum", false.ToString()) == bool.TrueString)
            {
                rdoGrid_Sum.IsChecked = true;
            }
            else if (m_cfgForm.GetValue("rdoGrid_Detail", false.ToString()) == bool.TrueString)
            {
                rdoGrid_Detail.IsChecked = true;
            }

            m_key_code = iMidx;
            m_SaleMastNO = iSaleMastNO;
            m_SaleMastUpdateNo = m_SaleMastNO;

            if (sCcode != "")
            {
                fbCustomerOffices.SetTextCode(sCcode, sCompName);
            }

            // Without the print flag, the call only records the date range and customer; the query
            // runs now only when bPanelYn is set, otherwise m_bSetResultFirstYn is set instead.
            if (bPrnResult == false)
            {
                m_sPaDate = _sPaDate;
                m_ePaDate = _ePaDate;

                if (m_sPaDate != string.Empty)
                {
                    dtpDate.SelectedDate1 = DateTime.Parse(m_sPaDate);
                    dtpDate.SelectedDate2 = DateTime.Parse(m_ePaDate);
                }

                if (bPanelYn)
                {
                    SetResultNoFirst(bPressPrintBtn);

                    // The stored dates are cleared after use, so a later call without dates does
                    // not reuse them.
                    m_sPaDate = string.Empty;
                    m_ePaDate = string.Empty;
                }
                else
                {
                    m_bSetResultFirstYn = true;
                }

                return;
            }
            else
            {
                // The reprint path selects the Take mode and persists it before Set_Form runs,
                // then sets the bill type from bImmdYn.
                rdoRePrn_Take.IsChecked = true;
                m_cfgForm.SetValue("rdoRePrn_Stand", false.ToString());
                m_cfgForm.SetValue("rdoRePrn_Take", bool.TrueString);

                Set_Form();

                if (bImmdYn == true)
                {
                    rdoBill_Random.IsChecked = true;
                    isImmdYn = true;
                }
                else
                {
                    rdoBill_General.IsChecked = true;
                }

                // RaiseEvent calls the click handlers synchronously, so the query handler runs
                // before the rows are selected and the print is triggered.
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                // BeginSelection and EndSelection group the select-all into one selection change.
                dataGrid1.BeginSelection();
                dataGrid1.SelectAll();
                dataGrid1.EndSelection();

                if (bPressPrintBtn)
                {
                    btnPrint.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }

                Focus();
            }
        }

        /// <summary>
        /// 대리점 - 매출메뉴에서 화면 로딩
        /// </summary>
        private void SetResultNoFirst(bool bPressPrintBtn = true)
        {
            rdoRePrn_Stand.IsChecked = true;
            m_cfgForm.SetValue("rdoRePrn_Stand", bool.TrueString);
            m_cfgForm.SetValue("rdoRePrn_Take", false.ToString());

            Set_Form();

            // With automatic numbering the serial boxes are zeroed; otherwise SetStartSerial fills
            // them.
            if (chkAutoSn.IsChecked == true)
            {
                txtTaxSn.Text = "0";
                txtBookNo.Text = "0";
                txtIsueNo.Text = "0";
            }
            else
            {
                SetStartSerial();
            }
                        
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            dataGrid1.BeginSelection();
            dataGrid1.SelectAll();
            dataGrid1.EndSelection();

            dataGrid1_Select.BeginSelection();
            dataGrid1_Select.SelectAll();
            dataGrid1_Select.EndSelection();

            // This assumes m_dtTable_Select has been set by the query; printing is skipped when
            // the selection table is empty.
            if (bPressPrintBtn && m_dtTable_Select.Rows.Count > 0)
            {
                btnPrint.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            Focus();
        }

        /// <summary>
        /// Issue State update
        /// </summary>
        private bool IssueStateUpdate()
        {
            // Substring(1) drops the first character of m_sPrnno, so an empty string throws.
            // Repeated master numbers are updated only once, for example ",12,15,12" yields 12 and
            // 15.
            string[] midx = m_sPrnno.Substring(1).Split(',').Distinct().ToArray();

            for (int i = 0; i < midx.Length; i++)
            {
                string _sSql_master = string.Empty;
                long _midx;

                // An entry that is not a number, including an empty one from ",,", stops the loop
                // and returns false; updates already sent in this loop are not undone here.
                if (!long.TryParse(midx[i], out _midx))
                {
                    return false;
                }

                _sSql_master = " update sale_tax_m set ";
                _sSql_master += " issue_state = 1";
                _sSql_master += " where ";
                _sSql_master += " midx = " + _midx;

                // Only a negative result counts as a failure, so an update that matches no row
                // still counts as success.
                if (GVar.Db.ExecuteNonQuery(_sSql_master) < 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
