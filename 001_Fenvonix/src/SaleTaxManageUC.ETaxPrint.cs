/*
 * Issues electronic tax invoices for the selected sales rows and handles everything after issuing.
 * The steps are: load per-PC print options, validate the supplier and each customer, optionally
 * preview, ask through a dialog whether a tax-kind change applies, then call ETax_Main. After
 * issuing it refreshes the grids, offers a supplier paper copy and offers to open the e-tax
 * management screen. ETaxPrint works from dataGrid1_Select and calls DeleteTaxNO on each stop
 * before a successful issue. ETaxRePrint builds its own list from dataGrid1 rows that have no
 * e-tax service number. The methods share state through fields: m_sPrnno (a comma-prefixed id list
 * that ETax_Validate needs), m_sPrnno_Succ, m_PrnCnt, the one-time question flags and the
 * supplier/customer tables.
 */
namespace Fenvonix {
    using Fenvonix.BaseClasses;
    using DevExpress.Utils;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Core.ConditionalFormatting;
    using DevExpress.Xpf.Docking;
    using DevExpress.Xpf.Grid;
    using ZalneVia;
    using MjWpfControls;
    using MjWpfForms;
    using System;
    using System.Data;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// Copies each invoice print option from the per-PC config into fields, with a default when
        /// the key is absent (false, "0", or "7" for the product font size). The bool, int and
        /// double Parse calls throw if a stored value is not in that format. Both issue paths call
        /// this first, and EtaxPreView calls it again, so the preview always reads the current
        /// values.
        /// </summary>
        private void SetPrnSetting()
        {
            m_bchkSMS = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_SMS발송", false.ToString()));
            m_bchkSeal = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_도장인쇄여부", false.ToString()));
            m_iSealKInd = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_도장종류", "0"));
            m_bchkFreeTaxForm = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_면세양식", false.ToString()));
            m_bchkSkipPreview = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_미리보기생략", false.ToString()));
            m_bchkPrnSerial = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_일련번호인쇄", false.ToString()));
            m_bchkPrnBookNo = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_책번호인쇄", false.ToString()));
            m_bchkZeroTaxForm = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_영세발행", false.ToString()));
            m_bchkCPPrn = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_공급자정보인쇄", false.ToString()));
            m_bchkDamDang = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_담당자인쇄", false.ToString()));
            m_bchkDamDangConfirmation = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_공급받는자확인생략", false.ToString()));
            m_bchk_Phone = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_공급자", false.ToString()));
            m_bchkTaxZero = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_부가세0표시", false.ToString()));
            m_bchkPrintBigo = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_비고표기", false.ToString()));
            m_bchkEtaxType = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_외 몇건으로 표기", false.ToString()));
            m_iPaperStyle = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_용지선택", "0"));
            m_iPaperStyle_Email = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_이메일양식선택", "0"));
            m_dFontSize = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_상품명폰트", "7"));
            m_dUpMargin = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_위쪽여백", "0"));
            m_dLeftMargin = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_왼쪽여백", "0"));
            m_bDetDateExcept = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자표기안함", false.ToString()));
            // The bank account key includes the logged-in user's office code plus "_1", so each
            // office keeps its own stored account; the default is an empty string.
            m_sBankAccount = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode.ToString() + "_1", "");
            m_bchkPrintETaxRemarks = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_전자비고표기", false.ToString()));
            m_ShowSingleProdInfo = bool.Parse(GVar.ConfigPC.GetValue("집계발행상품한건수량_단가표기", false.ToString()));
            m_HiddenZipCode = bool.Parse(GVar.ConfigPC.GetValue("세금계산서_우편번호생략", false.ToString()));

            m_iPrintDateType = 1;
            // The stored value replaces the 1 assigned above; a missing key also yields 1 through
            // the default "1".
            m_iPrintDateType = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_작성일자rdo", "1"));

            m_iDealDateType = 1;
            m_iDealDateType = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자rdo", "1"));
        }


        # region ETax Print
        /// <summary>
        /// Runs a first issue for the rows in dataGrid1_Select. Each stop before a successful issue
        /// (validation, preview, dialog or ETax_Main) removes the internally numbered records
        /// through DeleteTaxNO and warns the user if that deletion fails.
        /// </summary>
        private void ETaxPrint() {
            SetPrnSetting();

            if (!ETax_Validate()) {
                // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");
                return;
            }
            //------------------------------------ 미리보기생략 : false ---
            if (!m_bchkSkipPreview && !EtaxPreView()) {
                // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");
                return;
            }

            // The tax-change fields are cleared first so that values from an earlier run cannot
            // carry into an issue where the dialog reports type 0.
            m_sTaxCngReason = "";
            m_sTaxCngAPPV = "";
            m_sTaxCngDate = "";

            // 과세유형변경_영세율계산서 필요여부 다이얼로그창 출력
            ETaxV3IssueDiag1Window issueDiagForm = new ETaxV3IssueDiag1Window();
            issueDiagForm.Owner = this.Owner;
            // The dialog receives the focused row's comp_sn and tax_yn plus m_PrnCnt, which
            // ETax_Validate has just set to the number of distinct invoice ids.
            issueDiagForm.m_sComNo = dataGrid1_Select.GetFocusedRowCellValue("comp_sn").ToString();
            issueDiagForm.m_iEtaxCnt = m_PrnCnt;

            issueDiagForm.m_sInTaxType = dataGrid1_Select.GetFocusedRowCellValue("tax_yn").ToString();
            // Closing the WPF dialog without accepting it yields false, which cancels the whole
            // issue.
            if (issueDiagForm.ShowDialog() == false) {
                // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");
                return;
            }

            // Type 0 means no tax-kind change; any other value copies the reason, approval and
            // date from the dialog and sets m_bTaxKindChange for the branches after ETax_Main.
            if (issueDiagForm.m_iEtaxType == 0) {
                m_bTaxKindChange = false;
            } else {
                m_sTaxCngReason = issueDiagForm.m_sTaxCngReason;
                m_sTaxCngAPPV = issueDiagForm.m_sTaxCngAPPV;
                m_sTaxCngDate = issueDiagForm.m_sTaxCngDate;
                m_bTaxKindChange = true;
            }

            // Runs once the tax-kind choice is settled and before the actual issue in ETax_Main.
            IssueStateUpdate();

            //------------------------------------ 중단(D포맷 로그인 실패), M포맷 로그인 창 반환 취소 버튼 누른 경우 --- 실제발행(ETax_Main FunctionCall)------
            if (!ETax_Main()) {
                // When m_bETaxLogin is false the login never succeeded, so only the internal
                // records are removed and the grid is not queried again. Otherwise issuing had
                // started, so after the cleanup a message is shown and the grid is reloaded to
                // show any partial result.
                if (!m_bETaxLogin) {// 로그인 실패, 사용자가 로그인 취소버튼 누른 경우 공통


                    // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                    if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");
                } else {// 로그인 실패(혹은 사용자가) 취소한 경우(구동은 했었음) 나머지, 쿼리는 갱신해줌

                    // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                    if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");
                    FloatMsg.Show("발행도중 오류가 발생하였거나 취소를 하셨습니다!", this);
                    // Raising the Click routed event on btnQuery reuses the query button's handler
                    // to reload the grid.
                    btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
                return;
            }

            // 각발행처리에 대한 분기
            // result 후 분기
            if (m_bTaxKindChange) {

                Delete_Selected();

                SaleDataRefresh();
                FloatMsg.Show("발행을 완료하였습니다!", this);

                // The paper-copy question appears only when the form setting chkPaperPrintYN is
                // false (default "False"). m_iUpDown is loaded from the single-side print setting
                // just for this PaperPrint call and then set back to 0.
                if (!Convert.ToBoolean(m_cfgForm.GetValue("chkPaperPrintYN", "False")) && MessageBoxResult.Yes == MessageBox.Show("※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?", "종이 세금계산서 출력", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    m_iUpDown = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_한면만인쇄", "0"));
                    PaperPrint(false, false);
                    m_iUpDown = 0;
                }

                if (MessageBoxResult.Yes == MessageBox.Show("거래처 e메일로 전자세금계산서가 전송되었습니다.\n\n전자계산서 진행상태는 [전자세금계산서관리]에서 조회 가능합니다.\n\n지금 바로 조회 하시겠습니까?", "전자세금계산서관리 이동", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    // Opens the e-tax management screen as an MDI child of the application's main
                    // window.
                    MdiChildCommon form = new ETaxV3ManageUC();
                    ((Fenvonix.MainWindow)Application.Current.MainWindow).
                        MdiChildShow(form);
                }
            }
            else {
                // 전자계산서 생성시 내부 넘버를 강제로 산정하는 저장로직에 대한 반영으로 출력 중단 시 내부 발행계산서를 자동 삭제해줌
                if (!DeleteTaxNO()) MessageBox.Show("내부발행건 삭제시 오류가 발생하였습니다\n\n직접 삭제해 주시길 바랍니다.", "확인");

                // m_sPrnno_Succ stays empty when nothing was issued, so refresh and prompts are
                // skipped; the etax_inner reset below also needs it non-empty.
                if (m_sPrnno_Succ != "") {
                    btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    SaleDataRefresh();

                    if (!Convert.ToBoolean(m_cfgForm.GetValue("chkPaperPrintYN", "False")) && MessageBoxResult.Yes == MessageBox.Show(" ※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?", "종이 세금계산서 출력", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                        m_iUpDown = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_한면만인쇄", "0"));
                        PaperPrint(false, false);
                        m_iUpDown = 0;
                    }

                    if (MessageBoxResult.Yes == MessageBox.Show("거래처 e메일로 전자세금계산서가 전송되었습니다.\n\n전자계산서 진행상태는 [전자세금계산서관리]에서 조회 가능합니다.\n\n지금 바로 조회 하시겠습니까?", "전자세금계산서관리 이동", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                        MdiChildCommon form = new ETaxV3ManageUC();
                        ((Fenvonix.MainWindow)Application.Current.MainWindow).
                            MdiChildShow(form);
                    }
                }
            }

            // When the DB flag's text equals "True", the internal-issue mark is cleared for each
            // issued id. Substring(1) drops the leading comma and Distinct removes repeats, so
            // ",12,15,12" gives 12 and 15 and two UPDATEs. Entries that do not parse as long are
            // skipped, so only a parsed number is placed into the SQL text.
            if (GVar.ConfigDB.GetValue("전자세금계산서_내부발행값구분", false.ToString()) == true.ToString() && !string.IsNullOrEmpty(m_sPrnno_Succ)) {
                var arrSale = m_sPrnno_Succ.Substring(1).Split(',').Distinct().ToArray();
                var sSql = string.Empty;
                for (int i = 0; i < arrSale.Length; i++) {
                    long lMidx;
                    if (!long.TryParse(arrSale[i], out lMidx)) continue;
                    sSql = string.Format("UPDATE sale_tax_m SET etax_inner = 0 WHERE midx = {0}", lMidx);
                    // 내부발행건 체크 해제
                    GVar.Db.ExecuteNonQuerySilent(sSql);
                }
            }
        }
        # endregion

        # region ETax RePrint
        /// <summary>
        /// Issues invoices for rows picked in dataGrid1. Unlike ETaxPrint it resets m_sPrnno and
        /// m_sPrnno_Succ itself, passes no tax_yn to the dialog, and never calls DeleteTaxNO when
        /// it stops.
        /// </summary>
        private void ETaxRePrint() {
            SetPrnSetting();

            m_sPrnno = string.Empty;
            m_sPrnno_Succ = string.Empty;

            foreach (DataRowView drv in dataGrid1.SelectedItems) {
                // Only rows with an empty etax_srvc_no are collected. Each adds ",prnsn", so rows
                // with prnsn 7 and 9 give ",7,9", the comma-prefixed form that ETax_Validate
                // expects.
                if (drv.Row["etax_srvc_no"].ToString() == string.Empty || drv.Row["etax_srvc_no"].ToString() == "")
                {
                    m_sPrnno += string.Format(",{0}", drv.Row["prnsn"].ToString());
                }
            }

            // With no eligible rows the method returns quietly, before validation, preview or any
            // dialog.
            if (string.IsNullOrEmpty(m_sPrnno)) return;

            if (!ETax_Validate()) {
                return;
            }

            if (!m_bchkSkipPreview && !EtaxPreView()) {
                return;
            }            

            m_sTaxCngReason = "";
            m_sTaxCngAPPV = "";
            m_sTaxCngDate = "";
            m_sOriginTaxtype = "";
            // 과세유형변경_영세율계산서 필요여부 다이얼로그창 출력
            ETaxV3IssueDiag1Window issueDiagForm = new ETaxV3IssueDiag1Window();
            issueDiagForm.Owner = this.Owner;
            // Here the focused row comes from dataGrid1, not dataGrid1_Select.
            issueDiagForm.m_sComNo = dataGrid1.GetFocusedRowCellValue("comp_sn").ToString();
            issueDiagForm.m_iEtaxCnt = m_PrnCnt;
            if (issueDiagForm.ShowDialog() == false) return;
            if (issueDiagForm.m_iEtaxType == 0) {
                m_bTaxKindChange = false;
            } else {
                m_sTaxCngReason = issueDiagForm.m_sTaxCngReason;
                m_sTaxCngAPPV = issueDiagForm.m_sTaxCngAPPV;
                m_sTaxCngDate = issueDiagForm.m_sTaxCngDate;
                m_bTaxKindChange = true;
            }

            IssueStateUpdate();
            // After a failed or cancelled issue, the grid is reloaded only if some invoices
            // already succeeded; either way the method ends there.
            if (!ETax_Main()) {
                FloatMsg.Show("발행도중 오류가 발생하였거나 취소를 하셨습니다!", this);
                if (m_sPrnno_Succ != "") {
                    btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    return;
                }
                return;
            }

            // On success with a tax-kind change the data is refreshed, the grid reloaded, and the
            // paper-copy and management prompts follow.
            if (m_bTaxKindChange) {
                SaleDataRefresh();
                FloatMsg.Show("발행을 완료하였습니다!", this);
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                if (!Convert.ToBoolean(m_cfgForm.GetValue("chkPaperPrintYN", "False")) && MessageBoxResult.Yes == MessageBox.Show("※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?", "종이 세금계산서 출력", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    m_iUpDown = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_한면만인쇄", "0"));
                    PaperPrint(false, false);
                    m_iUpDown = 0;
                }

                if (MessageBoxResult.Yes == MessageBox.Show("거래처 e메일로 전자세금계산서가 전송되었습니다.\n\n전자계산서 진행상태는 [전자세금계산서관리]에서 조회 가능합니다.\n\n지금 바로 조회 하시겠습니까?", "전자세금계산서관리 이동", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    MdiChildCommon form = new ETaxV3ManageUC();
                    ((Fenvonix.MainWindow)Application.Current.MainWindow).
                        MdiChildShow(form);
                }
            }
            else {
                // Without a change, nothing further happens unless at least one invoice succeeded;
                // the grid reload then comes after the paper-copy prompt.
                if (m_sPrnno_Succ != "") {
                    SaleDataRefresh();

                    if (!Convert.ToBoolean(m_cfgForm.GetValue("chkPaperPrintYN", "False")) && MessageBoxResult.Yes == MessageBox.Show("※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?", "종이 세금계산서 출력", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                        m_iUpDown = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_한면만인쇄", "0"));
                        PaperPrint(false, false);
                        m_iUpDown = 0;
                    }

                    btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                    if (MessageBoxResult.Yes == MessageBox.Show("거래처 e메일로 전자세금계산서가 전송되었습니다.\n\n전자계산서 진행상태는 [전자세금계산서관리]에서 조회 가능합니다.\n\n지금 바로 조회 하시겠습니까?", " 전자세금계산서관리 이동", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                        MdiChildCommon form = new ETaxV3ManageUC();
                        ((Fenvonix.MainWindow)Application.Current.MainWindow).
                            MdiChildShow(form);
                    }
                }
            }
        }
        # endregion

        # region ETax Validation...
        /// <summary>
        /// Returns false after showing a message at the first failed check. The checks are:
        /// supplier business number present and valid, optional closed-business check, supplier
        /// email, no future write or deal date, then each customer. The supplier is row 0 of
        /// m_dtTable_From. m_PrnCnt counts distinct ids in m_sPrnno, for example ",3,4,3" gives 2.
        /// </summary>
        private bool ETax_Validate() {
            //--[공급자]의 검증
            DataRow drSupplier = m_dtTable_From.Rows[0];
            var arrSale = m_sPrnno.Substring(1).Split(',').Distinct().ToArray();
            m_PrnCnt = arrSale.Length;
            //----[사업자번호]
            if (drSupplier["comp_sn"]
                .ToString() == "") {
                MessageBox.Show("공급자의 사업자 등록번호가 입력되지 않았기 때문에\n\n전자계산서를 발행" +
                    " 할 수 없습니다.\n\n먼저 [기초등록-사업장관리]에서 사업자등록번호를 입력 후" +
                    " 다시 시도바랍니다.", "확인");
                return false;
            }
            else {
                if (!DataVerify.IsValidSaUpNumb(drSupplier["comp_sn"]
                    .ToString(), false)) {
                    MessageBox.Show(string.Format("공급자의 사업자등록번호({0})가 올바른 형식이 아니기 때문에\n\n전자" +
                        "계산서를 발행 할 수 없습니다.", drSupplier["comp_sn"]
                        .ToString()) + "\n\n먼저 [기초등록-사업장관리]에서 사업자등록번호를 입력" +
                        " 후 다시 시도바랍니다.", "확인");
                    return false;
                }
            }

            // The closed-business lookup runs only when the DB setting is "True" and the supplier
            // number, without hyphens, has at most 10 characters.
            if (GVar.ConfigDB.GetValue("전자세금계산서_폐업자유무확인", false.ToString(), true) == bool.TrueString) {
                string sMsg = string.Empty;
                if (drSupplier["comp_sn"].ToString().Replace("-", "").Length <= 10) {
                    GetCrnRequest.m_bCheckCrnYn = true;

                    // 국세청 폐업유무 확인서비스 장애 발생 시, 폐업유무확인 생략하고 발행할 수 있도록 진행합니다.
                    if (!GetCrnRequest.CheckCrnYn_API(drSupplier["comp_sn"].ToString(), out sMsg)) {
                        // A failure message containing "400" is treated as a tax-office service
                        // outage. The user may continue, and m_bCheckCrnYn is then set false. Any
                        // other failure shows the returned business status and blocks the issue.
                        if (sMsg.Contains("400")) {
                            if (MessageBox.Show("국세청 서버문제로 폐업유무 확인이 실패하였습니다. 계속 진행하시겠습니까?", "폐업유무 확인 실패", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) {
                                return false;
                            }
                            GetCrnRequest.m_bCheckCrnYn = false;
                        }
                        else {
                            sMsg = "공급자(" + drSupplier["comp_sn"].ToString() + ") 사업장상태: " + sMsg;
                            MessageBox.Show(sMsg, " 전자계산서 발행시 사업장폐업 유무확인");
                            return false;
                        }
                    }
                }
            }

            //------------------------e메일 정보(필수항목 검증)
            if (drSupplier["tax_charge_email"].ToString() == "") {
                MessageBox.Show(string.Format("공급자의 이메일정보가 없습니다."), "확인");
                return false;
            }

            //----------------------- 미래 일자로 작성여부 검증
            if (m_bWritedate_yn && m_dWritedate > DateTime.Today) {
                MessageBox.Show("국세청 신고 전자발행은 부가세법 규정에\n\n의거 발행일자는 " +
                        "미래일자로 할 수 없습니다.", "확인");
                return false;
            } else if (m_bDealdate_yn && m_dDealdate > DateTime.Today) {
                MessageBox.Show("국세청 신고 전자발행은 부가세법 규정에\n\n의거 거래일자는 " +
                        "미래일자로 할 수 없습니다.", "확인");

                return false;
            }
            //----------------------- e메일 미전송시 대상 중복여부 검증
            int iStore, iCnt;
            iStore = -1;
            // With the mail-select option on, this loop counts changes of customer code between
            // neighbouring selected rows and stops once a second code appears. For example, codes
            // 5, 5, 8 give a count of 2 at the third row.
            if (bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_메일선택", false.ToString()))) {
                iCnt = 0;
                if (rdoRePrn_Stand.IsChecked == true) {
                    foreach (DataRowView drv in dataGrid1_Select.SelectedItems) {
                        if (int.Parse(drv.Row["code"].ToString()) != iStore) {
                            iStore = int.Parse(drv.Row["code"].ToString());
                            iCnt++;
                            if (iCnt > 1) {
                                break;
                            }
                        }

                    }
                } else {
                    foreach (DataRowView drv in dataGrid1.SelectedItems) {
                        if (int.Parse(drv.Row["code"].ToString()) != iStore) {
                            iStore = int.Parse(drv.Row["code"].ToString());
                            iCnt++;
                            if (iCnt > 1) {
                                break;
                            }
                        }
                    }


                }
            }

            //--[공급받는자]의 검증
            iStore = -1;
            m_bSmsQuesion = true;
            m_bNameQuesion = true;
            m_bEmailQuesion = true;
            // The radio button decides which grid supplies the customers. Only a code equal to the
            // previous row's code is skipped, so codes 5, 8, 5 validate customer 5 twice.
            if (rdoRePrn_Stand.IsChecked == true) {
                foreach (DataRowView drv in dataGrid1_Select.SelectedItems) {
                    if (int.Parse(drv.Row["code"].ToString()) != iStore) {
                        if (!ETax_Validate_Cust(int.Parse(drv.Row["code"].ToString()))) {
                            return false;
                        } else {
                            iStore = int.Parse(drv.Row["code"].ToString());
                        }
                    }
                }
            } else {
                foreach (DataRowView drv in dataGrid1.SelectedItems) {
                    if (int.Parse(drv.Row["code"].ToString()) != iStore) {
                        if (!ETax_Validate_Cust(int.Parse(drv.Row["code"].ToString()))) {
                            return false;
                        } else {
                            iStore = int.Parse(drv.Row["code"].ToString());
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Loads the customer_offices row for the given code and checks its registration number and
        /// contact fields. Missing phone, name or email only asks for confirmation, and answering
        /// No returns false. Because the code is an int, only digits enter the SQL text.
        /// </summary>
        private bool ETax_Validate_Cust(int _iCurCcode) {
            string sSql = string.Empty;
            string sStore_Name = string.Empty;
            string sComSn_2 = string.Empty;
            string sCEO_Name = string.Empty;
            string sTaxCharge_Name = string.Empty;
            string sTaxCharge_HpNo = string.Empty;
            string sTaxCharge_Dept = string.Empty;
            string sEMail = string.Empty;

            sSql = @" select * from customer_offices where ";
            sSql += " code = " + _iCurCcode.ToString();

            // Any earlier table is disposed before being replaced, so after validation
            // m_dtTable_To holds the last customer checked.
            if (m_dtTable_To != null) m_dtTable_To.Dispose();
            m_dtTable_To = GVar.Db.GetDataTable(sSql);

            if (m_dtTable_To.Rows.Count > 0) {
                DataRow dr = m_dtTable_To.Rows[0];
                sComSn_2 = dr["comp_sn"].ToString();
                sStore_Name = dr["comp_name"].ToString();
                sTaxCharge_Name = dr["tax_charge_name"].ToString();
                sTaxCharge_HpNo = dr["tax_charge_hpno"].ToString();
                sEMail = dr["tax_charge_email"].ToString();
                sCEO_Name = dr["ceo_name"].ToString();
            } else {
                MessageBox.Show("공급받는자 정보를 구할수 없습니다.", "확인");
                return false;
            }

            //----[사업자번호]
            if (sComSn_2 == "") {
                MessageBox.Show(string.Format("공급받는자의 사업자 등록번호가 입력되지 않아\n\n전자계산서를 " +
                    "발행 할 수 없습니다.\n\n거래처명: {0}", sStore_Name), "확인");
                return false;
            } else {
                string v_Comsn = sComSn_2.Trim().Replace("-", "");
                bool bValidateVoid = true;
                // Without hyphens, 10 characters is checked as a business number and 13 as a
                // resident number; any other length shows a format message and fails.
                switch (v_Comsn.Length) {
                    case 10:
                        if (!DataVerify.IsValidSaUpNumb(sComSn_2)) {
                            bValidateVoid = false;
                        }

                        break;
                    case 13:
                        if (!DataVerify.IsValidJuMinNumb(sComSn_2)) {
                            bValidateVoid = false;
                        }

                        break;
                    default:
                        MessageBox.Show(string.Format("공급받는자의 사업자등록번호(개인=주민등록번호)({0})가 올바른 형식이 아닙니다.", sComSn_2
                           ) + "\n\n상호: " + sStore_Name, "확인");
                        bValidateVoid = false;
                        break;
                }

                if (!bValidateVoid) {
                    return false;
                }


            }

            //----SMS 발송여부
            if (m_bchkSMS && sTaxCharge_HpNo == "" && m_bSmsQuesion) {
                if (MessageBoxResult.No == MessageBox.Show("공급받는자의 휴대전화가 입력되지 않았습니다.\n\n상호: " + sStore_Name + "\n\n" +
                    "그래도, 발행 하시겠습니까?\n\n[해당 메세지는 한번만 표시됩니다.]", "휴대전화 확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    return false;
                }
                m_bSmsQuesion = false;
            }

            //--- [담당자 이름] 검증 ( 생략 가능 )
            if (sTaxCharge_Name == "" && m_bNameQuesion) {
                // When the skip-confirmation setting is on, a missing contact name is accepted
                // without a prompt and the flag is cleared.
                if (m_bchkDamDangConfirmation) {
                    m_bNameQuesion = false;
                } else {
                    if (MessageBoxResult.No == MessageBox.Show("공급받는자의 담당자명이 입력되지 않았습니다.\n\n" +
                        "상호: " + sStore_Name + "\n\n" +
                        "그래도, 발행 하시겠습니까?\n\n [해당 메세지는 한번만 표시됩니다.]" +
                        "\n\n※ 이 메시지를 숨기고 싶을 경우 [환경설정]의\n[전자계산서 발생시 [공급받는자" +
                        " 담당자명] 없는경우 확인메세지 생략]을 체크하세요", "담당자명 확인",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                        return false;
                    }
                    m_bNameQuesion = false;
                }
            }

            // A missing customer email asks once per run in the same way; answering No stops the
            // whole validation.
            if (sEMail == "" && m_bEmailQuesion) {
                if (MessageBoxResult.No == MessageBox.Show("공급받는자의 이메일이 입력되지 않았습니다.\n\n" +
                        "상호: " + sStore_Name + "\n\n" +
                        "그래도, 발행 하시겠습니까?\n\n[해당 메세지는 한번만 표시됩니다.]", "이메일 확인",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    return false;
                }
                m_bEmailQuesion = false;
            }

            return true;
        }
        # endregion

        # region EtaxPreView
        /// <summary>
        /// Fills a preview window and returns true only when the user accepts it. The printer is
        /// the e-tax printer setting when set; otherwise it is the default print queue if
        /// GMod.DrivePrintYn is true, and otherwise empty. If neither radio button is checked no
        /// preview is shown and the result is false.
        /// </summary>
        private bool EtaxPreView() {
            bool bResult = false;
            string sPrnDevice = string.Empty;
            PrintPreviewWindow PreViewForm = new PrintPreviewWindow(true);
            PreViewForm.Owner = this.Owner;
            PreViewForm.m_bEtaxPreviewYn = true;

            if (GMod.DrivePrintYn()) {
                System.Printing.LocalPrintServer print_server = new System.Printing.LocalPrintServer();
                sPrnDevice = print_server.DefaultPrintQueue.FullName;
            }

            if (Fenvonix.Properties.Settings.Default.Printer_ETax == "") {
                PreViewForm.m_PrintName = sPrnDevice;
            }
            else {
                PreViewForm.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
            }

            SetPrnSetting();
            PreViewForm.m_bPreviewSkip = m_bchkSkipPreview;
            // rdoRePrn_Take fills the preview through RePrint and rdoRePrn_Stand through Print.
            // The wait cursor covers only page building and is restored before the modal dialog
            // opens.
            if (rdoRePrn_Take.IsChecked == true) {
                this.Cursor = Cursors.Wait;
                RePrint(PreViewForm, false);
                this.Cursor = Cursors.Arrow;
                if (PreViewForm.ShowDialog() == true) {

                    bResult = true;
                }
            }

            if (rdoRePrn_Stand.IsChecked == true) {
                this.Cursor = Cursors.Wait;
                Print(PreViewForm);
                this.Cursor = Cursors.Arrow;
                if (PreViewForm.ShowDialog() == true) {
                    bResult = true;
                }
            }
            return bResult;
        }
        # endregion
    }
}
