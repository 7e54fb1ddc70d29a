/*
 * Handles the sale-slip screen's toolbar, date pickers and customer-car box, turning each click or
 * value change into a reload of the slip grid (dataGrid1) and the side summaries. Most handlers
 * follow one pattern. They first update shared form state: m_sPrevDate, the selected customer row
 * m_dtRowCust with m_ccode and m_car_code, and m_iDivision. Then they call RefreshSheet or
 * RefreshSheetKeep, and RefreshSumGridAll or RefreshBalance when a customer is involved. Behaviour
 * is switched by string settings read from m_cfgForm, compared against "True", "False" or "1".
 * Print and tax buttons work out a slip number (midx) or a date range from the focused and
 * selected grid rows, then open or reuse another MDI panel or dialog.
 */
namespace Fenvonix
{
    using ZalneVia;
    using ZalneVia.DB;
    using MjWpfControls;
    using MjWpfForms;
    using System;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using Fenvonix.Modules;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// SaleSaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {
        #region 기능: 조회

        // 시트를 새로고침한다. _midx : 포커스 유지할 전표번호. 전표 편집 등에서 사용.
        public void RefreshSheetKeep(Int32 _midx = -1, Boolean bShowWaitDiag = false)
        {
            //포커스 유지
            Int32 seq;
            // The focused row's slip and line are read before the reload, because the grid is
            // rebuilt. The caller's _midx goes first, with the remembered seq and midx after it,
            // so RefreshSheet can choose which row to refocus.
            Int32 midx = GetFocusedRowMidxSeq(out seq);
            // The wait dialog exists only when asked for, and it is closed right after the refresh
            // returns.
            WaitDialog dlg = null;
            if (bShowWaitDiag)
                dlg = new WaitDialog(this.Owner, "조회중...");
            RefreshSheet(_midx, seq, midx, false);
            if (dlg != null)
                dlg.Close();
        }

        /// <summary>포커스된 행의 전표번호를 반환. 없으면 -1, _seq도 -1.</summary>
        public int GetFocusedRowMidxSeq(out int _seq)
        {
            // _seq is set to -1 first, so callers get -1/-1 both when nothing is focused and when
            // the focused row has no slip number.
            _seq = -1;
            var rv = dataGrid1.GetFocusedRow() as System.Data.DataRowView;
            if (rv == null || rv.Row["midx"] == DBNull.Value)
                return -1;
            // seq is cast directly, so any row that has a midx must also carry a non-null integer
            // seq.
            _seq = (int)rv.Row["seq"];
            return (int)rv.Row["midx"];
        }
        #endregion

        #region Button Event
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts a new slip. With the keep-customer setting off, it resets the whole screen and
        /// sends the user back to the customer-car box. With it on, it keeps the customer, clears
        /// the grid and appends a blank entry row focused on its first editable column.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Any value other than the exact string "True" counts as off, including an empty or
            // mistyped setting.
            if (this.m_cfgForm.GetValue("새전표거래처유지2", "True") != "True")
            {
                if (m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True")
                {
                    m_sPrevDate = System.DateTime.Today;
                    ChangeDealdateValue(System.DateTime.Today);
                }

                ClearScreen(false);
                fbCustomerCar.Focus();
                return;
            }

            // Master fields are cleared before the customer check below, so they are already empty
            // even when the method then stops with the message.
            ClearMstData();

            if (this.fbCustomerCar.Text == string.Empty)
            {
                MsgBox.ShowInformation("먼저 고객차량 입력 후 [새전표]가 가능합니다.");
                this.fbCustomerCar.Focus();
                return;
            }

            // A detail table with zero or one row is left as it is, and no new row is added.
            // Together with the later "new row" handling, this treats a single row as the blank
            // entry row alone.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
                return;

            ClearSheet();

            if (m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True")
            {
                m_sPrevDate = System.DateTime.Today;
                ChangeDealdateValue(System.DateTime.Today);
            }
            // The row is appended before grouping is expanded and before the move to the last row,
            // so that the move lands on the new row.
            AddNewRow();

            // 전표일자별표기일 경우, 전체 확장
            if (m_iDivision > 0)
                dataGrid1.ExpandAllGroups();

            // 마지막 행으로 이동
            tableView1.MoveLastRow();

            // 처음 입력 가능한 컬럼으로 이동
            dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
            dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

            dataGrid1.Focus();

            // The cached product-search results are emptied so the new slip does not reuse earlier
            // lookups.
            if (m_prodFindedTable != null)
                m_prodFindedTable.Clear();
        }


        /// <summary>
        /// Opens the slip search. By default it uses a modal dialog whose chosen slip is loaded
        /// here. When the keep-search-window setting is "True", it uses a single modeless window
        /// per business mode instead, and this handler reads no result from it.
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            bool bSaveCust = m_cfgForm.GetValue("전표검색거래처유지", "False") == "True";

            if (m_cfgForm.GetValue("검색창유지", "False") != "True")
            {
                SaleFindWindow win; 

                // The customer-filtered constructor is used only when a car is selected AND the
                // keep-customer-for-search setting is on; otherwise the search starts unfiltered
                // for the login office.
                if (this.fbCustomerCar.Code == string.Empty || bSaveCust == false)
                    win = new SaleFindWindow(m_bizMode, GVar.LoginUser.OfficeCode);
                else
                    win = new SaleFindWindow(m_bizMode, 0, fbCustomerCar.GetCodeToInt(), GVar.LoginUser.OfficeCode);

                win.Owner = this.Owner;
          
                // A dialog result of true with ResultMasterIdx 0 or below is treated as no choice,
                // and the grid is not reloaded.
                if (win.ShowDialog() == true && win.ResultMasterIdx > 0)
                {
                    RefreshDataTable(win.ResultMasterIdx);
                    dataGrid1.Focus();
                }
            }
            else
            {
                // The existing window is looked up by type plus m_bizMode text, so each business
                // mode can have its own search window open at the same time.
                Window exist = ControlsUtil.GetExistWindow(typeof(SaleFindWindow), m_bizMode.ToString());

                if (exist == null)
                {
                    if (this.fbCustomerCar.Code == string.Empty || bSaveCust == false)
                        exist = new SaleFindWindow(m_bizMode, GVar.LoginUser.OfficeCode);
                    else
                        exist = new SaleFindWindow(m_bizMode, 0, fbCustomerCar.GetCodeToInt(), GVar.LoginUser.OfficeCode);

                    exist.Show();
                }
                else
                {
                    // A window that is already open is only re-pointed to the current customer
                    // under the same two conditions used for creating it. Otherwise it keeps its
                    // earlier filter and just gets focus.
                    if (this.fbCustomerCar.Code != string.Empty)
                    {
                        if (bSaveCust == true)
                            ((SaleFindWindow)exist).ChangeCustomer(fbCustomerCar.GetCodeToInt(), fbCustomerCar.Text);
                    }

                    exist.Focus();                    
                }
            }
        }


        /// <summary>
        /// Opens payment entry. If a saved slip line is focused, the payment is linked to that slip
        /// (m_bSaleYn true, code = midx). Otherwise it is a customer-level payment with the car's
        /// customer code, or -1 when no car is entered.
        /// </summary>
        private void btnPay_Click(object sender, RoutedEventArgs e)
        {
            Int32 iMidx = -1;
            System.Data.DataRowView iRow = dataGrid1.GetFocusedRow() as DataRowView;
            
            // seq 0 marks the blank entry row. The optional setting swaps it for the row above it,
            // VisibleRowCount - 2, so the last real deal supplies the date and possibly the slip.
            if (iRow != null && (int)iRow.Row["seq"] == 0)  //마지막행의 midx를 구함
            {
                if (this.m_cfgForm.GetValue("마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행", "False") == "True")
                    iRow = dataGrid1.GetRow(dataGrid1.VisibleRowCount - 2) as DataRowView; // DataView.Item에는 마지막(new)행이 포함되어있고, DataTable에서는 DBNull.Value로 임시로 Add되어있음
            }            

            if (iRow != null && iRow.Row["midx"] != DBNull.Value)
            {
                // On the blank row (seq 0), the slip is linked only when the setting equals "1".
                // Otherwise iMidx stays -1 and the payment is recorded against the customer.
                if ((int)iRow.Row["seq"] > 0 || this.m_cfgForm.GetValue("마지막줄전표번호구하기", "0") == "1")
                    iMidx = (Int32)iRow.Row["midx"];
            }

            // A default DateTime is the year-1 minimum. The string check below uses it to mean "no
            // date" and leaves the dialog's own default date in place.
            DateTime dtDate = new DateTime();
            if (iRow != null)
                dtDate = (DateTime)iRow.Row["dealdate"];

            int ocode = GVar.LoginUser.OfficeCode;
            // With customer sharing enabled, a customer not marked custshare is paid under its own
            // office code (ocode) rather than the login user's office.
            if (GVar.ConfigDB.AddonCustShare && m_dtRowCust != null && !(bool)m_dtRowCust["custshare"])
                ocode = (int)m_dtRowCust["ocode"];

            // 입금등록
            var win = new RecvPaySaveWindow(SaveMode.ADDNEW, m_bizMode, ocode);
            win.Owner = this.Owner;
            win.IsShowContinue = false;

            if (dtDate.ToString("yyyy-MM-dd") != "0001-01-01")
            {
                win.m_bDealdateParam = dtDate;
            }
            if (iMidx == -1)
            {
                win.m_bSaleYn = false;
                if (this.fbCustomerCar.Code != "")
                {
                    win.m_SaleBuyCode = m_ccode;
                    win.m_CarCode = m_car_code;
                }
                else
                    win.m_SaleBuyCode = -1;
            }
            else
            {
                win.m_bSaleYn = true;
                win.m_SaleBuyCode = iMidx;
            }
            
            // Only a confirmed dialog triggers refreshes. Internal receipt publishing takes
            // priority over the plain refresh setting, and the sum grids and balance are reloaded
            // in either case.
            if (win.ShowDialog() == true)
            {
                if (m_cfgForm.GetValue("입금등록시내부발행", false.ToString()) == "True")
                {
                    ReceiptPublish(iMidx);
                    RefreshSheetKeep();
                }
                else if (m_cfgForm.GetValue("새전표새로고침", false.ToString()) == "True")
                {
                    RefreshSheet();
                }

                RefreshSumGridAll(true, true, true);
                RefreshBalance();
            }           
        }        

        /// <summary>
        /// Opens the transaction-statement panel for the current customer, covering the date span
        /// returned by MinMaxDateSelectedRows.
        /// </summary>
        private void btnPrintDeal_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.fbCustomerCar.Code))
            {
                MsgBox.ShowInformation("고객차량을 먼저 선택해주세요.");
                return;
            }
            
            // Unselecting the last list row before reading the selection keeps the blank entry row
            // out of the date range computed below.
            if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 0)
            {
                // 신규행 선택 취소(-_-;) Added가 판매등록으로 넘어가지 않음.
                int handle = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
                dataGrid1.UnselectItem(handle);
            }
            dataGrid1.View.Focus();

            //거래내역서 출력
            int ccode = GMod.ConvertToInt(m_dtRowCust["code"]);
            DateTime min, max;
            this.MinMaxDateSelectedRows(out min, out max);
            var panel = new WorkReceiptListManageUC(ccode, min, max);
            ((MainWindow)Application.Current.MainWindow).MdiChildShow(panel);
        }

        /// <summary>
        /// Computes the date span for printing. With nothing selected, both ends are the focused
        /// row's date. Otherwise it uses only the selected rows flagged receipt_yn, and falls back
        /// to all selected rows when none are flagged. Example: selected days 3, 10 and 7, none
        /// flagged, give min 3 and max 10.
        /// </summary>
        private void MinMaxDateSelectedRows(out DateTime _minDate, out DateTime _maxDate)
        {
            if (dataGrid1.SelectedItems.Count == 0)
            {
                _minDate = this.GetFocusedRowDate();
                _maxDate = _minDate;
                return;
            }

            // Clone copies only the schema, so selectTable starts empty and holds imported copies
            // of the flagged rows. The grid's own rows are not touched.
            DataTable selectTable = ((DataTable)dataGrid1.ItemsSource).Clone();

            foreach (DataRowView row in dataGrid1.SelectedItems)
            {
                if (Convert.ToBoolean(row["receipt_yn"]))
                {
                    selectTable.ImportRow(row.Row);
                }
            }

            if (selectTable == null || selectTable.Rows.Count == 0)
            {
                _minDate = (DateTime)((DataRowView)dataGrid1.SelectedItems[0])["dealdate"];
                _maxDate = _minDate;

                // Starting at index 1 is correct because index 0 already seeded both min and max.
                // Since min never exceeds max, one comparison chain covers each date.
                for (int i = 1; i < dataGrid1.SelectedItems.Count; i++)
                {
                    DateTime t = (DateTime)((DataRowView)dataGrid1.SelectedItems[i])["dealdate"];
                    if (_minDate.CompareTo(t) > 0)
                        _minDate = t;
                    else if (_maxDate.CompareTo(t) < 0)
                        _maxDate = t;
                }
            }
            else
            {
                _minDate = (DateTime)selectTable.Rows[0]["dealdate"];
                _maxDate = _minDate;

                for (int i = 1; i < selectTable.Rows.Count; i++)
                {
                    DateTime t = (DateTime)selectTable.Rows[i]["dealdate"];
                    if (_minDate.CompareTo(t) > 0)
                        _minDate = t;
                    else if (_maxDate.CompareTo(t) < 0)
                        _maxDate = t;
                }
            }
        }

        /// <summary>
        /// Opens or reuses the tax-invoice panel for the customer's business site
        /// (cust_ocode/cust_oname). With zero or one row selected it passes the slip number and
        /// whether that slip already has an invoice. With several rows selected it passes a date
        /// range and slip -1.
        /// </summary>
        private void btnPrintTax_Click(object sender, RoutedEventArgs e)
        {
            if (m_dtRowCust == null)
            {
                MsgBox.ShowInformation("고객차량을 선택해주세요.");
                return;
            }

            if (m_dtRowCust["cust_ocode"] == DBNull.Value)
            {
                MsgBox.ShowInformation("고객사업장을 먼저 등록해주세요.");
                return;
            }

            string ccode = m_dtRowCust["cust_ocode"].ToString();
            string cname = m_dtRowCust["cust_oname"].ToString();

            Int32 iMidx = -1;
            TaxIssuedType taxIssued = TaxIssuedType.NONE;

            string firstDate = string.Empty;
            string lastDate  = string.Empty;

            // With no selection the focused row is used. A single selected row is used the same
            // way. Only these two cases query the issued state.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                System.Data.DataRowView iRow = dataGrid1.GetFocusedRow() as DataRowView;

                if (iRow != null && iRow["midx"] != DBNull.Value)
                {
                    iMidx = (Int32)iRow["midx"];
                    taxIssued = GetTaxIssuedType(iMidx);
                }
            }
            else if (dataGrid1.SelectedItems.Count == 1)
            {
                foreach (DataRowView row in dataGrid1.SelectedItems)
                {
                    if (row != null && row["midx"] != DBNull.Value)
                    {
                        iMidx = (Int32)row["midx"];
                        taxIssued = GetTaxIssuedType(iMidx);
                    }
                }
            }
            else if (dataGrid1.SelectedItems.Count > 1)
            {
                // Multi-select keeps the date of the first selected row that has a slip and the
                // date of the last one, in selection order. iMidx stays -1 and taxIssued stays
                // NONE, so the NONE branch below is always the one taken.
                foreach (DataRowView row in dataGrid1.SelectedItems)
                {
                    if (row != null && row["midx"] != DBNull.Value)
                    {
                        if (firstDate == string.Empty)
                        {
                            DateTime firstDealDate = Convert.ToDateTime(row["dealdate"].ToString());
                            firstDate = firstDealDate.ToString("yyyy-MM-dd");
                        }

                        DateTime lastDealDate = Convert.ToDateTime(row["dealdate"].ToString());
                        lastDate = lastDealDate.ToString("yyyy-MM-dd");
                    }
                }

                if (firstDate != string.Empty && lastDate != string.Empty)
                {
                    // Removing the dashes turns yyyy-MM-dd into a yyyyMMdd number, so a numeric
                    // comparison orders the two dates. When they are reversed, they are swapped so
                    // that firstDate is the earlier one.
                    if (double.Parse(firstDate.Replace("-","")) > double.Parse(lastDate.Replace("-", "")))
                    {
                        string transDate = firstDate;
                        firstDate = lastDate;
                        lastDate = transDate;
                    }
                }
            }
            
            MdiChildCommon tpChild = null;
            // If no invoice exists, the slip number is passed as both arguments to SetResult. The
            // eighth argument is true when an existing SaleTaxManageUC panel is reused and false
            // when a new one is created by reflection and shown first.
            if (taxIssued == TaxIssuedType.NONE)
            {
                tpChild = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleTaxManageUC_", true);
                if (tpChild != null)
                {
                    ((SaleTaxManageUC)tpChild).SetResult(iMidx, iMidx, false, false, true, ccode, cname, true, firstDate, lastDate);
                }
                else
                {
                    tpChild = Activator.CreateInstance(Type.GetType("Fenvonix.SaleTaxManageUC")) as MdiChildCommon;
                    ((MainWindow)Application.Current.MainWindow).MdiChildShow(tpChild);
                    ((SaleTaxManageUC)tpChild).SetResult(iMidx, iMidx, false, false, true, ccode, cname, false, firstDate, lastDate);
                }
            }
            else
            {
                // For an already-issued slip, the focused grid row is mapped to its list index in
                // m_dtTableDet, so the row's taxno can be read.
                int focusedRowIdx = dataGrid1.GetListIndexByRowHandle(tableView1.FocusedRowHandle);                
                if (focusedRowIdx == m_dtTableDet.Rows.Count - 1 && m_dtTableDet.Rows.Count > 1)
                    --focusedRowIdx; // 신규 row 제외

                if (focusedRowIdx >= 0 && focusedRowIdx < m_dtTableDet.Rows.Count)
                {
                    DataRow row = m_dtTableDet.Rows[focusedRowIdx];

                    // A null taxno becomes 0. A nonzero taxno opens that invoice, with the flag
                    // set to true; otherwise the call is the same as in the not-issued case.
                    int taxno = row["taxno"] == DBNull.Value ? 0 : (int)row["taxno"];
                    tpChild = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName("SaleTaxManageUC_", true);

                    if (tpChild != null)
                    {
                        if (taxno != 0)
                            ((SaleTaxManageUC)tpChild).SetResult(iMidx, taxno, true, false, true, ccode, cname, true, "","");
                        else
                            ((SaleTaxManageUC)tpChild).SetResult(iMidx, iMidx, false, false, true, ccode, cname, true, "","");
                    }
                    else
                    {
                        tpChild = Activator.CreateInstance(Type.GetType("Fenvonix.SaleTaxManageUC")) as MdiChildCommon;
                        ((MainWindow)Application.Current.MainWindow).MdiChildShow(tpChild);

                        if (taxno != 0)
                            ((SaleTaxManageUC)tpChild).SetResult(iMidx, taxno, true, false, true, ccode, cname, false,"","");
                        else
                            ((SaleTaxManageUC)tpChild).SetResult(iMidx, iMidx, false, false, true, ccode, cname, false,"","");
                    }
                }
            }
        }
        /// <summary>
        /// Clearing the sort first exports rows in data-source order. The user's sort stays cleared
        /// after the export.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            dataGrid1.SortInfo.ClearSorting(); // 정렬 해제
            GMod.ExportToExcel(dataGrid1);
        }

        /// <summary>
        /// Opens the options dialog. Only a confirmed result reloads the form settings and then
        /// reapplies the grouping, in that order, because SetDateDivision reads the newly saved
        /// value.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            var win = new SaleSaveOptionWindow2(m_cfgForm, m_bizMode);
            win.Owner = this.Owner; //부 윈도우 지정
            
            if (bool.Parse(GVar.ConfigDB.GetValue("수동원가변경", GVar.IsDefaultCostSelfValue.ToString())))
            {
                List<string> settings = new List<string>();
                if (settings.Count > 0)
                    win.SetAddCursorMoveSettingColumn(settings.ToArray());
            }

            // InitFormConfig must run before SetDateDivision, which reads the grouping mode from
            // m_cfgForm.
            if (win.ShowDialog() == true)
            {
                this.InitFormConfig();
                this.SetDateDivision();
            }
        }

        /// <summary>
        /// Applies the grouping setting. 1 groups by dealdate_real, 2 by midx_real, and any other
        /// positive value clears grouping but still expands. 0 or less just removes grouping. Both
        /// branches keep the selected row when its handle is 0 or more, and otherwise move to the
        /// last row.
        /// </summary>
        private void SetDateDivision()
        {
            m_iDivision = GMod.ConvertToInt(m_cfgForm.GetValue("전표일자별표기", "0"));
            if (m_iDivision > 0)
            {
                if (dataGrid1.ItemsSource != null)
                {
                    int handleFocused = -1;

                    // 선택된 행의 핸들 유지
                    if (dataGrid1.SelectedItem != null)
                    {
                        System.Data.DataTable tableT = (System.Data.DataTable)dataGrid1.ItemsSource;
                        System.Data.DataRowView findT = (dataGrid1.SelectedItem as System.Data.DataRowView);
                        Int32 foundIndex = tableT.Rows.IndexOf(findT.Row);
                        handleFocused = dataGrid1.GetRowHandleByListIndex(foundIndex);
                    }

                    // Grouping is cleared before a new GroupIndex is set, so only one group column
                    // is active at a time.
                    dataGrid1.ClearGrouping();   //마스타그리드 그룹필드 삭제
                    switch (m_iDivision)
                    {
                        case 1:
                            dataGrid1.Columns["dealdate_real"].GroupIndex = 0;   //전표일자 그룹화
                            break;
                        case 2:
                            dataGrid1.Columns["midx_real"].GroupIndex = 0;  //전표번호 그룹화
                            break;
                    }
                    dataGrid1.ExpandAllGroups();

                    if (handleFocused >= 0)
                    {
                        tableView1.FocusedRowHandle = handleFocused;
                        dataGrid1.SelectItem(handleFocused);
                    }
                    else
                    {
                        // 마지막 행으로 이동
                        tableView1.MoveLastRow();
                    }

                    // 처음 입력 가능한 컬럼으로 이동
                    dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                }
            }
            else
            {
                // Same row-keeping steps as above, without any new group column.
                if (dataGrid1.ItemsSource != null)
                {
                    int handleFocused = -1;

                    // 선택된 행의 핸들 유지
                    if (dataGrid1.SelectedItem != null)
                    {
                        System.Data.DataTable tableT = (System.Data.DataTable)dataGrid1.ItemsSource;
                        System.Data.DataRowView findT = (dataGrid1.SelectedItem as System.Data.DataRowView);
                        Int32 foundIndex = tableT.Rows.IndexOf(findT.Row);
                        handleFocused = dataGrid1.GetRowHandleByListIndex(foundIndex);
                    }

                    dataGrid1.ClearGrouping();   //마스타그리드 그룹필드 삭제

                    if (handleFocused >= 0)
                    {
                        tableView1.FocusedRowHandle = handleFocused;
                        dataGrid1.SelectItem(handleFocused);
                    }
                    else
                    {
                        // 마지막 행으로 이동
                        tableView1.MoveLastRow();
                    }

                    // 처음 입력 가능한 컬럼으로 이동
                    dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                }
            }
        }

        #endregion

        #region 날짜와 관련된 Event
        /// <summary>
        /// Index 0 shows the month panel and any other index shows the specific-day panel.
        /// </summary>
        private void cmbDateKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbDateKind.SelectedIndex == 0)
            {
                // 이번달
                pnlDateKind0.Visibility = Visibility.Visible;
                pnlDateKind1.Visibility = Visibility.Collapsed;
            }
            else
            {
                // 특정일
                pnlDateKind1.Visibility = Visibility.Visible;
                pnlDateKind0.Visibility = Visibility.Collapsed;
            }

            // An empty RemovedItems means nothing was deselected, as on the first selection when
            // the control loads. The panels are switched but no query runs.
            if (e.RemovedItems.Count == 0)
                return;

            RefreshSheet();
        }

        /// <summary>
        /// Moves one month back for btnMonthPrev and one month forward for any other sender. For
        /// example, January moved by -1 shows December of the previous year as yyyy-MM.
        /// </summary>
        private void btnMonthMove_Click(object sender, RoutedEventArgs e)
        {
            int val = 0;
            if (sender == this.btnMonthPrev)
                val = -1;
            else
                val = 1;

            // GetDate1 is called again after the label is rewritten, so the picker receives
            // whatever it returns at that point.
            this.btnDate.Content = this.GetDate1().AddMonths(val).ToString("yyyy-MM");
            this.dtpDate.DateTime = this.GetDate1();

            this.RefreshSheet();

            // When no customer is entered, the sums are refreshed with the first flag false,
            // unlike the customer-change paths, which pass true for all three.
            if (fbCustomerCar.Text == string.Empty)
            {
                RefreshSumGridAll(false, true, true);
            }
        }

        /// <summary>
        /// Asks for a year and month. The day the user enters is discarded only in the sense that a
        /// date in the same year and month as the current one counts as no change.
        /// </summary>
        private void btnDate_Click(object sender, RoutedEventArgs e)
        {
            DateTime dtCurr = GetDate1();

            DateTime? dtNew = InputBox.ShowDate(this.Owner, "거래년월을 입력하세요. (일자는 무시됩니다.)", dtCurr, "거래년월");

            if (dtNew == null)
            {
                return;
            }
            else
            {
                // Returns on cancel (null) or when the year and month match, so no reload happens
                // for a different day in the same month.
                if (dtCurr.Year == dtNew.Value.Year && dtCurr.Month == dtNew.Value.Month)
                    return;
            }

            this.btnDate.Content = dtNew.Value.ToString("yyyy-MM");
            dtpDate.DateTime = dtNew.Value;
            m_sPrevDate = dtNew.Value;
            RefreshSheet();

            if (fbCustomerCar.Text == string.Empty)
            {
                RefreshSumGridAll(false, true, true);
            }
        }

        /// <summary>
        /// Acts only in specific-day mode (index 1). The month label is updated even when the
        /// reload is suppressed.
        /// </summary>
        private void dtpDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (cmbDateKind.SelectedIndex == 1)
            {
                btnDate.Content = dtpDate.DateTime.ToString("yyyy-MM");
                // The reload is skipped during the first query and whenever the picker's Tag is
                // non-null, so setting Tag suppresses reloads for programmatic date changes.
                if (m_isFirstQuery || ((FrameworkElement)dtpDate).Tag != null)
                    return;

                this.RefreshSheet();
            }
        }
        /// <summary>
        /// In day mode, clicking when the picker already shows today does nothing. In month mode it
        /// always resets to today and reloads.
        /// </summary>
        private void btnToday_Click(object sender, RoutedEventArgs e)
        {
            if (cmbDateKind.SelectedIndex == 1)
            {
                if (dtpDate.DateTime == DateTime.Today)
                    return;
            }

            this.btnDate.Content = System.DateTime.Today.ToString("yyyy-MM");
            this.dtpDate.DateTime = System.DateTime.Today; //전표일자
            m_sPrevDate = System.DateTime.Today;

            RefreshSheet();

            if (fbCustomerCar.Text == string.Empty)
            {
                RefreshSumGridAll(false, true, true);
            }
        }

        /// <summary>
        /// Same as the Today button, but for today plus one day. The yyyy-MM label can move to the
        /// next month on a month's last day.
        /// </summary>
        private void btnTomorrow_Click(object sender, RoutedEventArgs e)
        {
            if (cmbDateKind.SelectedIndex == 1)
            {
                if (dtpDate.DateTime == DateTime.Today.AddDays(1))
                    return;
            }

            this.btnDate.Content = System.DateTime.Today.AddDays(1).ToString("yyyy-MM");
            this.dtpDate.DateTime = System.DateTime.Today.AddDays(1); //전표일자
            m_sPrevDate = System.DateTime.Today.AddDays(1);

            RefreshSheet();

            if (fbCustomerCar.Text == string.Empty)
            {
                RefreshSumGridAll(false, true, true);
            }
        }
        #endregion

        /// <summary>
        /// Opens the customer memo window for m_ccode, titled with comp_name. It requires a loaded
        /// customer row.
        /// </summary>
        private void btnMemo_Click(object sender, RoutedEventArgs e)
        {
            if (m_dtRowCust == null)
            {
                MsgBox.ShowInformation("고객차량을 선택해주세요.");
                return;
            }

            RefreshCustomerMemoWindow(true, m_ccode, m_dtRowCust["comp_name"].ToString());
        }

        private void btnCustCarInfo_Click(object sender, RoutedEventArgs e)
        {
            //차량등록 상세창 띄우기
            if (m_dtRowCust == null)
            {
                MessageBox.Show("고객차량을 선택해주세요.");
                return;
            }

            this.ShowCustomerCarInfoWindow(m_car_code, m_ccode);
        }

        /// <summary>
        /// Runs after the car box lookup. A new or different car (code differs from m_car_code)
        /// reloads customer info and sums. The same car only reopens the memo window when auto-open
        /// is on. The grid reload and trade-stop check run in both cases.
        /// </summary>
        private void fbCustomerCar_AfterFind(object sender, bool succ)
        {
            int carCode = fbCustomerCar.GetCodeToInt();
            bool bAutoCustMemo = bool.Parse(m_cfgForm.GetValue("거래처메모창자동열기", "False"));

            // bool.Parse requires the setting to be "True" or "False" in any letter case. Any
            // other stored text throws before this point.
            if(m_dtRowCust == null || carCode != m_car_code)
            {
                if (m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True")
                {
                    m_sPrevDate = System.DateTime.Today;
                    ChangeDealdateValue(System.DateTime.Today);
                }
                RefreshCustomerInfo(carCode, false, bAutoCustMemo);
                RefreshSumGridAll(true, true, true);
            }
            else if(m_dtRowCust != null)
            {
                RefreshCustomerMemoWindow(bAutoCustMemo, GMod.ConvertToInt(m_dtRowCust["code"]), m_dtRowCust["comp_alias"].ToString());
            }

            RefreshSheet();
            CheckTradeStopCustomer();
        }

        /// <summary>
        /// Reloads everything for the car code entered again, even if it is unchanged. The grid
        /// reload keeps focus and shows a wait dialog.
        /// </summary>
        private void fbCustomerCar_ReTryEnterKeyDown(object sender, int extra1)
        {
            bool bAutoCustMemo = bool.Parse(m_cfgForm.GetValue("거래처메모창자동열기", "False"));
            RefreshCustomerInfo(fbCustomerCar.GetCodeToInt(), false, bAutoCustMemo);
            RefreshSheetKeep(-1, true);
            // Reads m_dtRowCust right after RefreshCustomerInfo, so that call must leave a
            // non-null customer row.
            RefreshCustomerMemoWindow(bAutoCustMemo, GMod.ConvertToInt(m_dtRowCust["code"]), m_dtRowCust["comp_alias"].ToString());
            RefreshBalance();
            RefreshSumGridAll(true, true, true);
            RefreshBalance();

            if (m_prodFindedTable != null)
                m_prodFindedTable.Clear();
        }

        /// <summary>
        /// Looks up the car row by code and returns its ccode column. It returns -1 when no car row
        /// exists, and the int argument is formatted as digits into the SQL.
        /// </summary>
        private int GetCarCodeToCustomerCode(int _carCode)
        {
            string sql = string.Format("SELECT * FROM customer_car WHERE code = {0}", _carCode);
            DataRow row = GVar.Db.GetDataRow(sql);
            if (row == null)
                return -1;
            return GMod.ConvertToInt(row["ccode"]);
        }

        /// <summary>
        /// Sends the service-complete SMS. It requires a selected car and a non-empty phone field.
        /// The recipient label is the name followed by the car text in parentheses.
        /// </summary>
        private void btnSms_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty(this.fbCustomerCar.Code))
            {
                MsgBox.ShowInformation("고객 차량을 먼저 선택해주세요.");
                return;
            }
            if (string.IsNullOrEmpty(txtHpNo.Text))
            {
                MsgBox.ShowInformation("고객 휴대전화 연락처가 없습니다.");
                return;
            }

            string name = this.txtName.Text + "(" + this.fbCustomerCar.Text + ")";
            // The template comes from the shared config, with a built-in default, and is passed to
            // TransSms unchanged, braces placeholders included.
            string msg = GVar.ConfigDB.GetValue("SMS_정비완료_문구", "[정비완료]\n{차번호} 고객님 정비가 완료되었습니다.\n편하신 시간에 방문부탁드립니다.\n- {사업장명} -");
            Fenvonix.BaseClasses.ModSMSLink.TransSms(txtHpNo.Text, name, msg);
        }

        /// <summary>
        /// Writes the remarks box into the master row of the focused slip when the box loses focus,
        /// then saves that single column with UpdateMaster.
        /// </summary>
        private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DataRowView rvDet = dataGrid1.GetFocusedRow() as DataRowView;
            if (rvDet == null)
                return;

            // Rows.Find looks up by primary key, so m_dtTableMst must have midx as its key. A null
            // midx on the blank row finds nothing and returns.
            DataRow rowMst = m_dtTableMst.Rows.Find(rvDet["midx"]); // 마스터 row를 먼저 찾아서
            if (rowMst == null)
                return;
            
            // Only the case where both values are empty is skipped, so an unchanged non-empty
            // remark is still written and saved.
            if(rowMst["remarks"].ToString() == string.Empty && txtRemarks.Text == string.Empty)
                return;

            rowMst["remarks"] = txtRemarks.Text;

            UpdateMaster("remarks", rowMst);
        }

        #region UI 디지안 관련 Event
        /// <summary>
        /// Both expand and collapse store IsExpanded as text first. ExpanderPannel then reads that
        /// stored value back, so the layout follows the saved setting.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
            ExpanderPannel();
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
            ExpanderPannel();
        }

        /// <summary>
        /// Expanded uses widths 744/240 and collapsed uses 544/180 for the master column and side
        /// panel. A missing setting defaults to collapsed.
        /// </summary>
        private void ExpanderPannel()
        {
            if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())) == true)
            {
                gridColMst.Width = new GridLength(744);
                gridColPan1.Width = new GridLength(240);
            }
            else
            {
                gridColMst.Width = new GridLength(544);
                gridColPan1.Width = new GridLength(180);
            }
        }
        #endregion

        private void dataGridSum_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {

        }

        /// <summary>
        /// Deletes the selected detail lines. Then, for each affected saved slip that still has
        /// lines (GetSeqCount &gt; 0), it marks the master as updated. New masters and slips left
        /// with no lines are not touched.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The slip numbers are collected before DeleteDetail, because deleting removes the
            // selected rows they are read from.
            int[] adiMidx = this.GetMidxsSelectedRows();
            if (adiMidx == null)
                return;

            if (this.DeleteDetail() > 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this);

                foreach (int midx in adiMidx)
                {
                    DataRow rowMst = m_dtTableMst.Rows.Find(midx);

                    // IsNewMaster rows are excluded, so only masters already stored are sent to
                    // UpdateMaster.
                    if (rowMst != null && !IsNewMaster(rowMst))
                    {
                        if (GetSeqCount(midx) > 0)
                            UpdateMaster("data_updated", rowMst);
                    }
                }

                this.ClearDealListNo();
            }

            dataGrid1.View.Focus();
        }
    }
}
