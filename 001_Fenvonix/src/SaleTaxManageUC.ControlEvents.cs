/*
 * Runs the controls of a sales tax invoice screen. Unmodified function keys are forwarded to
 * buttons. The query button reloads either the issued-history grid (dataGrid1) or the pending grid
 * (dataGrid1_Select), depending on which mode radio is checked. The print button opens a
 * SaleTaxPrintWindow dialog and dispatches on its M_iResult to the paper, electronic,
 * internal-issue or cancel routines. Most option controls first save their state with
 * m_cfgForm.SetValue and then raise btnQuery's Click event, so the grid reloads under the new
 * setting. Fields such as m_dtTable_From, m_sOcode, m_iCard_yn and the date fields are set here
 * just before the issuing calls are made.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ZalneVia;
using System.Data.SqlClient;
using FluentFTP;

using System.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Fenvonix.DbObject;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        #region 단축키
        /// <summary>
        /// Acts only when no modifier is held, so Shift+F5 or Ctrl+F7 pass through untouched. F5,
        /// F7, F8 and F9 click the query, print, Excel and print-setup buttons through
        /// ControlsUtil.PerformClick and mark the key handled, so the focused control never
        /// receives it.
        /// </summary>
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == 0)
                    {
                        Fenvonix.Modules.ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == 0)
                    {
                        Fenvonix.Modules.ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == 0)
                    {
                        Fenvonix.Modules.ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;
                case Key.F9:
                    if (e.KeyboardDevice.Modifiers == 0)
                    {
                        Fenvonix.Modules.ControlsUtil.PerformClick(btnSetupPrint);
                        e.Handled = true;
                    }
                    break;
                // Escape clicks the close button but leaves e.Handled false, so the key keeps
                // routing after the close is requested.
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == 0)
                    {
                        Fenvonix.Modules.ControlsUtil.PerformClick(btnClose);
                    }
                    break;
            }
        }
        #endregion

        #region 조회
        /// <summary>
        /// Reloads the grid that belongs to the checked mode radio. When neither rdoRePrn_Take nor
        /// rdoRePrn_Stand is checked, only the account-notation flag below is refreshed.
        /// </summary>
        private void btnQuery_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The PC setting is read again on every query, with "False" as its default. bool.Parse
            // accepts only True or False text, ignoring case; any other stored text makes it
            // throw.
            m_bBigoBankbookYn = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_계좌표기", false.ToString()));

            if (this.rdoRePrn_Take.IsChecked == true)
            {
                #region 발행내역

                // The table reference, the grid binding and the selection are all cleared before
                // reloading. Until the table is set again, btnPrint_Click and btnDel_Click see a
                // null m_dtTable and stop at their guards.
                if (m_dtTable != null) m_dtTable = null;

                dataGrid1.ItemsSource = null;
                dataGrid1.SelectedItems.Clear();

                m_sSel_Take = string.Empty;
                // Builds the type filter from each selected item's text: the part before the first
                // comma, with "[" removed. For example, items "[01, Normal]" and "[02, Zero]" give
                // "01,02,".
                for (int i = 0; i < cmbTaxptype_Take.SelectedItems.Count; i++)
                {
                    m_sSel_Take += cmbTaxptype_Take.SelectedItems[i].ToString().Split(',')[0].Replace("[", "") + ",";
                }
                // Drops the trailing comma, so "01,02," becomes "01,02". With no selection the
                // filter stays empty.
                m_sSel_Take = m_sSel_Take == string.Empty ? "" : m_sSel_Take.Substring(0, m_sSel_Take.Length - 1);

                // Saves the joined codes under the history-filter key, separately from the pending
                // filter saved below.
                m_cfgForm.SetValue("계산서형태_내역", m_sSel_Take.ToString());

                this.Cursor = Cursors.Wait;
                RefreshSheet_Take(false);
                this.Cursor = Cursors.Arrow;

                #endregion
            }
            else if (this.rdoRePrn_Stand.IsChecked == true)
            {
                #region 발행대기

                ((GridControl)dataGrid1_Select).ClearGrouping();

                // Same reset as in the history branch, applied to the pending table and grid.
                if (m_dtTable_Select != null) m_dtTable_Select = null;

                dataGrid1_Select.ItemsSource = null;
                dataGrid1_Select.SelectedItems.Clear();


                m_sSel_Stand = string.Empty;
                // Same code extraction as for the history combo. For example, "[03, Free]"
                // contributes "03".
                for (int i = 0; i < cmbTaxptype_Stand.SelectedItems.Count; i++)
                {
                    m_sSel_Stand += cmbTaxptype_Stand.SelectedItems[i].ToString().Split(',')[0].Replace("[", "") + ",";
                }
                m_sSel_Stand = m_sSel_Stand == string.Empty ? "" : m_sSel_Stand.Substring(0, m_sSel_Stand.Length - 1);

                m_cfgForm.SetValue("계산서형태_대기", m_sSel_Stand.ToString());

                this.Cursor = Cursors.Wait;
                // The Sum and Detail radios choose which loader runs. If neither is checked, no
                // reload happens, but ReCalcVat still runs on whatever m_dtTable_Select holds.
                if (rdoGrid_Sum.IsChecked == true) RefreshSheet_Sum();

                if (rdoGrid_Detail.IsChecked == true) RefreshSheet_Detail();

                // Runs after the reload so that VAT is recalculated on the freshly loaded pending
                // rows.
                ReCalcVat();

                this.Cursor = Cursors.Arrow;

                #endregion
            }


        }
        #endregion

        #region 닫기
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 인쇄/발행
        /// <summary>
        /// Checks the selected rows of the current mode, then opens SaleTaxPrintWindow in a mode
        /// chosen by m_Ismail and by the mode radio. Once the dialog is accepted, the result code
        /// picks the issuing routine. In the history mode the supplier office is taken from the
        /// loaded data; in the pending mode it comes from the PC setting.
        /// </summary>
        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string sCmd = string.Empty;
            Boolean bEditYN = true;
            Boolean bSingleCust = false;

            PrintServer ps = new PrintServer();

            if (this.rdoRePrn_Take.IsChecked == true)
            {
                #region 발행 할 데이터 체크

                // The history list must have been queried and at least one row selected before the
                // dialog opens.
                if (m_dtTable == null)
                {
                    System.Windows.MessageBox.Show("발행내역이 조회되지 않았습니다!", "확인");
                    return;
                }

                if (dataGrid1.SelectedItems.Count == 0)
                {
                    System.Windows.MessageBox.Show(" 발행취소할 혹은 재발행할 자료가 선택되지 않았습니다!", "확인");
                    return;
                }
                // 전자 발행시 발행취소는 skip
                if (ChkTaxYn())
                {
                    // Electronically issued rows in the selection do not abort the action. bEditYN
                    // becomes false, and further down this hides the dialog's NTS and email
                    // buttons, so only the other choices remain.
                    System.Windows.MessageBox.Show("선택된 자료중에 이미 전자발행된 건이 있습니다.\n\n 해당건을 선택 취소 후 처리바랍니다.", "확인");
                    bEditYN = false;
                }
                #endregion
                #region 발행,발행취소 등록 창 띄우기

                // The supplier office is the ocode of the first loaded history row. If the table
                // is empty, it falls back to the office combo's value, or to the login user's
                // office when the combo has no value.
                if (m_dtTable.Rows.Count > 0)
                {
                    m_sOcode = m_dtTable.Rows[0]["ocode"].ToString();
                }
                else
                {
                    if (cmbOffice.SelectedValue == null)
                    {
                        m_sOcode = GVar.LoginUser.OfficeCode.ToString();
                    }
                    else
                    {
                        m_sOcode = this.cmbOffice.SelectedValue.ToString();
                    }
                }

                // The flag is turned off while the combo is synced to m_sOcode so that
                // cmbOffice_SelectionChanged does not raise a query. A query would clear dataGrid1
                // and its selection in the middle of printing.
                m_ChangeOcodeSearchYn = false;
                cmbOffice.SelectedValue = m_sOcode;
                m_ChangeOcodeSearchYn = true;

                // Builds the supplier lookup by appending the code, for example " select * from
                // offices where  code = 12" when m_sOcode is "12".
                sCmd = " select * from offices where ";
                sCmd += " code = " + m_sOcode;

                // Disposes the previous supplier table before replacing it with the new lookup.
                if (m_dtTable_From != null) m_dtTable_From.Dispose();
                m_dtTable_From = GVar.Db.GetDataTable(sCmd, true, false);

                // Stops before showing the dialog if no office row matches the code.
                if (m_dtTable_From.Rows.Count == 0)
                {
                    System.Windows.MessageBox.Show("공급자정보를 구할수 없습니다.", "확인");
                    return;
                }

                SaleTaxPrintWindow SaleTaxPrintWindow = null;

                // With m_Ismail set, the dialog opens in email mode and isPublished is true,
                // because these rows are already issued. Otherwise it opens in cancel mode.
                if (m_Ismail)
                {
                    SaleTaxPrintWindow = new SaleTaxPrintWindow(PublishMode.SEND_EMAIL);
                    SaleTaxPrintWindow.isPublished = true;


                }
                else
                {
                    SaleTaxPrintWindow = new SaleTaxPrintWindow(PublishMode.CANCEL);
                }
                SaleTaxPrintWindow.Owner = Owner;

                if (bEditYN == false)
                {
                    SaleTaxPrintWindow.btnNtsPrint.Visibility = System.Windows.Visibility.Collapsed;
                    SaleTaxPrintWindow.btnEmailPrint.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Passes the general or immediate bill type, which is set by rdoBill_General_Click
                // and rdoBill_Random_Click.
                SaleTaxPrintWindow.isImmdYn = isImmdYn;

                // Checks whether the supplier or the receiver is a sub-business, and tells the
                // dialog.
                bSingleCust = IsSingleCust(dataGrid1);
                SaleTaxPrintWindow.m_bSingleCust = bSingleCust;

                // A dialog result of false or null (closed without confirming) ends the action
                // here.
                if (SaleTaxPrintWindow.ShowDialog() != true) return;

                // The sub-business settings are read only after the dialog is accepted. The apply
                // flag defaults to "True" and the code defaults to empty.
                if (bSingleCust == true)
                {
                    m_bSingleCust_yn = System.Convert.ToBoolean(GVar.ConfigPC.GetValue("세금계산서_종사업장적용", "True"));

                    if (m_bSingleCust_yn)
                    {
                        s_SubComp = (string)GVar.ConfigPC.GetValue("세금계산서_종사업장코드", "");
                    }
                }


                #endregion
                // Result 2 prints on paper with no internal registration, 3 resends to the tax
                // service, 4 prints on paper and emails, and 5 cancels the issue. Any other value
                // does nothing in this branch.
                switch (SaleTaxPrintWindow.M_iResult)
                {
                    case 2:
                        #region [종이발행] : (내부등록 없음. 그냥 바로 인쇄가능 하도록)
                        PaperPrint(false, false);
                        #endregion
                        break;
                    case 3:
                        #region [전자발행:국세청 재발행]
                        ETaxRePrint();
                        #endregion
                        break;
                    case 4:
                        #region [종이 + 이메일 발행 : (국세청 발행 X)]
                        PaperPrint(false, true);
                        #endregion
                        break;
                    case 5:
                        #region [발행 취소 ]
                        UnPrnTaxNO();
                        #endregion
                        break;
                }
            }
            else
            {
                #region 발행 할 데이터 체크

                // The pending branch also needs a queried table and at least one selected row.
                if (m_dtTable_Select == null)
                {
                    System.Windows.MessageBox.Show("발행할 데이터가 조회되지 않았습니다!", "확인");
                    return;
                }

                if (dataGrid1_Select.SelectedItems.Count == 0)
                {
                    System.Windows.MessageBox.Show("발행할 데이터가 선택되지 않았습니다!", "확인");
                    return;
                }
                #endregion
                #region 발행,발행취소 등록 창 띄우기

                SaleTaxPrintWindow SaleTaxPrintWindow = null;

                // In email mode isPublished is false here, because the pending rows are not yet
                // issued. Otherwise the dialog opens in publish mode.
                if (m_Ismail)
                {
                    SaleTaxPrintWindow = new SaleTaxPrintWindow(PublishMode.SEND_EMAIL);
                    SaleTaxPrintWindow.isPublished = false;
                }
                else
                {
                    SaleTaxPrintWindow = new SaleTaxPrintWindow(PublishMode.PUBLISH);
                }

                SaleTaxPrintWindow.Owner = Owner;

                // Tells the dialog that the grid is in Sum view. In Detail view the flag is left
                // as the dialog sets it.
                if (this.rdoGrid_Sum.IsChecked == true) SaleTaxPrintWindow.m_bSumYN = true;


                //공급자 또는 공급받는자가 종사업장인지 구해서 호출
                bSingleCust = IsSingleCust(dataGrid1_Select);
                SaleTaxPrintWindow.m_bSingleCust = bSingleCust;

                // The dialog result is kept in a variable so the printer names can be copied from
                // the window whether or not it was confirmed.
                bool? bDialogResult = SaleTaxPrintWindow.ShowDialog();
                m_sPname_TaxY = SaleTaxPrintWindow.sPname_TaxY;
                m_sPname_TaxN = SaleTaxPrintWindow.sPname_TaxN;

                #endregion

                if (bDialogResult == true)
                {

                    // The supplier office comes from the PC setting, which defaults to the login
                    // user's office. It is not taken from the grid data as in the history branch.
                    m_sOcode = GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString());
                    if (bSingleCust == true)
                    {
                        m_bSingleCust_yn = System.Convert.ToBoolean(GVar.ConfigPC.GetValue("세금계산서_종사업장적용", "True"));

                        if (m_bSingleCust_yn)
                        {
                            s_SubComp = (string)GVar.ConfigPC.GetValue("세금계산서_종사업장코드", "");
                        }
                    }

                    sCmd = " select * from offices where ";
                    sCmd += " code = " + m_sOcode;

                    if (m_dtTable_From != null) m_dtTable_From.Dispose();
                    m_dtTable_From = GVar.Db.GetDataTable(sCmd, true, false);

                    if (m_dtTable_From.Rows.Count == 0)
                    {
                        System.Windows.MessageBox.Show("공급자정보를 구할수 없습니다.", "확인");
                        return;
                    }

                    // Card takes priority over cash when both boxes are checked: 1 means card, 2
                    // means cash, 0 means neither.
                    if (SaleTaxPrintWindow.chkCard.IsChecked == true) m_iCard_yn = 1;
                    else if (SaleTaxPrintWindow.chkCash.IsChecked == true) m_iCard_yn = 2;
                    else m_iCard_yn = 0;

                    // 0 means charge and 1 means receipt. If neither radio is checked,
                    // m_iRecveid_yn keeps its previous value.
                    if (SaleTaxPrintWindow.rdoBillType_Charge.IsChecked == true) m_iRecveid_yn = 0;
                    else if (SaleTaxPrintWindow.rdoBillType_Receipt.IsChecked == true) m_iRecveid_yn = 1;

                    // m_dWritedate and m_dDealdate change only when their custom-date box is
                    // checked; otherwise they keep the value from an earlier print.
                    m_bWritedate_yn = (bool)SaleTaxPrintWindow.chkPrnDateCust.IsChecked;
                    if (m_bWritedate_yn) m_dWritedate = SaleTaxPrintWindow.dtpPrndate.DateTime;

                    m_bDealdate_yn = (bool)SaleTaxPrintWindow.chkDealDateCust.IsChecked;
                    if (m_bDealdate_yn) m_dDealdate = SaleTaxPrintWindow.dtpDealdate.DateTime;


                    // Result 1 registers the issue internally only. When the DB setting is "1", a
                    // Yes/No prompt first shows the selected count, the issuer code and name, and
                    // the start time. Answering No stops the action.
                    if (SaleTaxPrintWindow.M_iResult == 1)
                    {
                        #region [내부발행]
                        if (GVar.ConfigDB.GetValue("계산서내부발행시_안내메세지", "0") == "1")
                        {
                            if (System.Windows.MessageBox.Show(string.Format("현재 선택한 {0}건에 대하여 내부발행 진행하시겠습니까? "+ "\r\n\r\n발행자 : [{1}]{2}\r\n발행시작 시간 : {3}\r\n\r\n발행건에 대한 로그 데이터가 남습니다.", dataGrid1_Select.SelectedItems.Count, GVar.LoginUser.UserCode, GVar.LoginUser.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == System.Windows.MessageBoxResult.No) return;
                        }
                        // The result of InnerPrn is not used here, since nothing follows it.
                        InnerPrn(true);
                        #endregion
                    }
                    else if (SaleTaxPrintWindow.M_iResult == 2)
                    {
                        #region [내부발행 + 종이발행]
                        // Paper printing runs only when the internal registration returns true.
                        if (InnerPrn(true))
                        {
                            PaperPrint(true, false);
                        }
                        #endregion
                    }
                    else if (SaleTaxPrintWindow.M_iResult == 3)
                    {
                        #region [내부발행 + 전자발행]
                        // Shown before validation, so the warning appears even if the steps below
                        // stop early.
                        System.Windows.MessageBox.Show("전자세금계산서 발행 후 반드시 전자계산서 관리번호 생성여부를 확인하세요.(미생성시 비정상발행임)", "확인");

                        // The electronic path does not call InnerPrn. It validates, then runs
                        // PrnTaxNO(false), then ETaxPrint, and each step runs only when the
                        // previous one returned true.
                        if (InnerPrn_Validate())
                        {
                            if (PrnTaxNO(false))
                            {
                                ETaxPrint();
                            }
                        }
                        #endregion
                    }
                    else if (SaleTaxPrintWindow.M_iResult == 4)
                    {
                        #region [내부발행 + 전자발행 + 종이발행]
                        // Same order as result 2, but PaperPrint gets true as its second argument,
                        // as with result 4 in the history branch.
                        if (InnerPrn(true))
                        {
                            PaperPrint(true, true);
                        }
                        #endregion
                    }
                }
            }
        }

        #endregion

        #region 설정
        /// <summary>
        /// Opens the dialog in setup mode with the current bill type and Sum view flag. The dialog
        /// result is not checked.
        /// </summary>
        private void btnSetupPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SaleTaxPrintWindow SaleTaxPrintWindow = new SaleTaxPrintWindow(PublishMode.SETUP);

            SaleTaxPrintWindow.Owner = Owner;
            SaleTaxPrintWindow.isImmdYn = isImmdYn;
            if (rdoGrid_Sum.IsChecked == true) SaleTaxPrintWindow.m_bSumYN = true;
            SaleTaxPrintWindow.ShowDialog();
        }
        #endregion

        #region 선택삭제
        private void btnDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The delete permission is checked before anything else, then the table and the
            // selection are checked.
            if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL, false, true, true)) return;

            // Does nothing, with no message, when the history list has not been queried.
            if (m_dtTable == null) return; ;

            if (dataGrid1.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show("삭제할 발행자료를 선택하여 주십시오!");
                return;
            }

            this.Cursor = Cursors.Wait;
            // Deletes through the same UnPrnTaxNO routine that result 5 of the print dialog uses.
            UnPrnTaxNO();
            this.Cursor = Cursors.Arrow;
        }
        #endregion

        #region 엑셀변환
        /// <summary>
        /// Exports whichever grid the current mode shows, passing false to ExportToExcel.
        /// </summary>
        private void btnExcel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.rdoRePrn_Take.IsChecked == true)
            {
                GMod.ExportToExcel(dataGrid1, false);
            }
            else
            {
                GMod.ExportToExcel(dataGrid1_Select, false);
            }
        }
        #endregion

        #region 전자세금계산서 관리 클릭

        private void btnETaxManage_Nts_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Delegates the electronic tax invoice management button to
            // ModETax_OpenNet.OPNET_LogIn with the owner window.
            ModETax_OpenNet.OPNET_LogIn(Owner, false);
        }

        #endregion

        #region [발행일/발행대기 선택]

        /// <summary>
        /// Saves both mode radios as opposite values, so the stored settings never mark both modes
        /// as checked. Set_Form then runs before the query, and the query then loads the grid of
        /// the new mode.
        /// </summary>
        private void rdoRePrn_Stand_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoRePrn_Stand", this.rdoRePrn_Stand.IsChecked.ToString());

            if (this.rdoRePrn_Stand.IsChecked == true)
            {
                m_cfgForm.SetValue("rdoRePrn_Take", "False");
            }
            else
            {
                m_cfgForm.SetValue("rdoRePrn_Take", "True");
            }
            Set_Form();

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Mirror of rdoRePrn_Stand_Click with the roles of the two radios swapped.
        /// </summary>
        private void rdoRePrn_Take_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoRePrn_Take", this.rdoRePrn_Take.IsChecked.ToString());

            if (this.rdoRePrn_Take.IsChecked == true)
            {
                m_cfgForm.SetValue("rdoRePrn_Stand", "False");
            }
            else
            {
                m_cfgForm.SetValue("rdoRePrn_Stand", "True");
            }
            Set_Form();
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #endregion

        /// <summary>
        /// isImmdYn is set before the query and is later passed to the print and setup dialogs;
        /// false marks the general bill type.
        /// </summary>
        private void rdoBill_General_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoBill_General", this.rdoBill_General.IsChecked.ToString());
            isImmdYn = false;
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// true marks the other bill type for the dialogs opened later.
        /// </summary>
        private void rdoBill_Random_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoBill_Random", this.rdoBill_Random.IsChecked.ToString());
            isImmdYn = true;
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// RemovedItems is empty when the first item is selected while nothing was selected before,
        /// so loading the combo does not trigger a query. btnPrint_Click turns
        /// m_ChangeOcodeSearchYn off while it syncs this combo.
        /// </summary>
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            if (this.cmbOffice.Items.Count == 0) return;

            if (m_ChangeOcodeSearchYn) this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #region  계산서 종류 선택

        /// <summary>
        /// Each invoice-kind radio saves its own state under its own key and then requeries.
        /// </summary>
        private void rdoVat_Total_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoVat_Total", this.rdoVat_Total.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void rdoVat_Tax_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoVat_Tax", this.rdoVat_Tax.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void rdoVat_Free_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoVat_Free", this.rdoVat_Free.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void rdoVat_Zero_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoVat_Zero", this.rdoVat_Zero.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #endregion

        #region 자동일련번호 발급

        /// <summary>
        /// When automatic numbering is on, the three serial boxes are disabled and set to "0". When
        /// it is off, they are enabled and SetStartSerial fills them.
        /// </summary>
        private void chkAutoSn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkAutoSn", this.chkAutoSn.IsChecked.ToString());

            this.txtTaxSn.IsEnabled = !(bool)this.chkAutoSn.IsChecked;
            this.txtBookNo.IsEnabled = !(bool)this.chkAutoSn.IsChecked;
            this.txtIsueNo.IsEnabled = !(bool)this.chkAutoSn.IsChecked;

            if (this.chkAutoSn.IsChecked == true)
            {
                this.txtTaxSn.Text = "0";
                this.txtBookNo.Text = "0";
                this.txtIsueNo.Text = "0";
            }
            else
            {
                SetStartSerial();
            }
        }
        #endregion

        #region expander expand collapsed Event

        /// <summary>
        /// The collapsed and expanded handlers both store the current IsExpanded value under the
        /// same key.
        /// </summary>
        private void expander1_Collapsed(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        private void expander1_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        #endregion

        #region [거래처 검정후]

        /// <summary>
        /// Requeries after a customer lookup whether or not the lookup succeeded.
        /// </summary>
        private void fbCustomerOffices_AfterFind(object sender, bool succ)
        {
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }
        #endregion 

        /// <summary>
        /// Skips the initial selection and an empty list, then saves the selected index and
        /// requeries.
        /// </summary>
        private void cmb0Skip_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            if (this.cmb0Skip.Items.Count == 0) return;

            m_cfgForm.SetValue("cmb0Skip", cmb0Skip.SelectedIndex.ToString());

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }
        #region 거래명세서용

        /// <summary>
        /// Saves the Sum print-type choice and requeries; the Detail handler below does the same
        /// for its own key.
        /// </summary>
        private void rdoPrnType_Sum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoPrnType_Sum", this.rdoPrnType_Sum.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void rdoPrnType_Detail_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("rdoPrnType_Detail", this.rdoPrnType_Detail.IsChecked.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Like the other filter combos, it ignores a selection with no removed item, saves the
        /// selected index under its own key and requeries. Unlike cmb0Skip, it does not check for
        /// an empty item list.
        /// </summary>
        private void cmbCardType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("결제구분", cmbCardType.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbPublishType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("발행구분", cmbPublishType.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbOrderType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("정렬구분", cmbOrderType.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbOrderIng_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("정렬차순", cmbOrderIng.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #region p
        /// <summary>
        /// Same save-and-requery pattern for the sort type and order combos, saved under separate
        /// "_P" keys.
        /// </summary>
        private void cmbOrderType_p_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("정렬구분_P", cmbOrderType_p.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbOrderIng_p_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            m_cfgForm.SetValue("정렬차순_P", cmbOrderIng_p.SelectedIndex.ToString());
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #endregion
        #endregion

        #region 합계매출 데이터Grid 표시구분
        /// <summary>
        /// SetRdoGridNum runs before the query, and btnQuery_Click then picks RefreshSheet_Sum or
        /// RefreshSheet_Detail from these radios.
        /// </summary>
        private void rdoGrid_Sum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetRdoGridNum();

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        private void rdoGrid_Detail_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetRdoGridNum();

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }
        #endregion

        #region 부가세 계산방식
        #region 발행대기
        /// <summary>
        /// The new VAT method is saved before asking. If pending rows are loaded, Yes recalculates
        /// them with ReCalcVat and No calls SetVatTypeBefore. With no table or no rows, nothing
        /// else happens.
        /// </summary>
        private void rdoVatType_Empty_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCfgForm_VatType();

            if (m_dtTable_Select == null) return;
            if (m_dtTable_Select.Rows.Count == 0) return;

            // 현재 선택건이 있으면 적용할지 물어본다.
            if (System.Windows.MessageBox.Show("출력된 자료들의 부가세를 [전표대로 재계산]으로 다시 계산하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                ReCalcVat();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                SetVatTypeBefore();
            }
        }

        /// <summary>
        /// Same flow as rdoVatType_Empty_Click for the included-VAT method.
        /// </summary>
        private void rdoVatType_In_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCfgForm_VatType();

            if (m_dtTable_Select == null) return;
            if (m_dtTable_Select.Rows.Count == 0) return;

            // 현재 선택건이 있으면 적용할지 물어본다.
            if (System.Windows.MessageBox.Show("출력된 자료들의 부가세를 [포함으로 재계산]으로 다시 계산하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                ReCalcVat();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                SetVatTypeBefore();
            }
        }

        /// <summary>
        /// Same flow for the separate-VAT method.
        /// </summary>
        private void rdoVatType_Out_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCfgForm_VatType();

            if (m_dtTable_Select == null) return;
            if (m_dtTable_Select.Rows.Count == 0) return;

            // 현재 선택건이 있으면 적용할지 물어본다.
            if (System.Windows.MessageBox.Show("출력된 자료들의 부가세를 [별도로 재계산]으로 다시 계산하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                ReCalcVat();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                SetVatTypeBefore();
            }
        }
        #endregion
        #endregion

        #region // 사업자등록번호 빈공란인 세금계산서 숨기기 //
        /// <summary>
        /// Saves the hide-rows-without-business-number option and requeries.
        /// </summary>
        private void chkNoCompNo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkNoCompNo", this.chkNoCompNo.IsChecked.ToString());

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }
        #endregion

        #region // 영세율 변경요건 발행 없음  //
        /// <summary>
        /// The two change options exclude each other. Setting IsChecked in code does not raise
        /// Click, so the other handler does not run; its saved value is updated here instead,
        /// before this box's own value is saved.
        /// </summary>
        private void chkNoTaxChangeYn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (chkZeroTaxChangeYn.IsChecked == true)
            {
                chkZeroTaxChangeYn.IsChecked = false;
                m_cfgForm.SetValue("chkZeroTaxChangeYn", this.chkZeroTaxChangeYn.IsChecked.ToString());
            }

            m_cfgForm.SetValue("chkNoTaxChangeYn", this.chkNoTaxChangeYn.IsChecked.ToString());

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Mirror of chkNoTaxChangeYn_Click: clears and saves the other box first, then saves this
        /// one and requeries.
        /// </summary>
        private void chkZeroTaxChangeYn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (chkNoTaxChangeYn.IsChecked == true)
            {
                chkNoTaxChangeYn.IsChecked = false;
                m_cfgForm.SetValue("chkNoTaxChangeYn", this.chkNoTaxChangeYn.IsChecked.ToString());
            }

            m_cfgForm.SetValue("chkZeroTaxChangeYn", this.chkZeroTaxChangeYn.IsChecked.ToString());

            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(Button.ClickEvent));
        }

        #endregion
    }


}
