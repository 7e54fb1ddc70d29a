/*
 * Drives amended e-tax invoice issuance and paper reprinting for the rows selected in dataGrid1.
 * CheckPgm_Validation and ChangeETax_Validation gate the work: they warn when rows came from
 * another program, reject the secondary DB, and require exactly one row. ETax2_Change checks the
 * point balance, fetches the original bill, builds display and send tables, shows confirmation
 * dialogs, and issues the amendment through ModETax_OpenNet. It then optionally prints and saves
 * internal copies before refreshing the grid. RePrint groups selected rows by midx into pages and
 * calls Print_SQL for each page; Print_SQL replaces the shared m_dtTable that the Print_* drawing
 * methods then read.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using MjWpfForms.PhpBridge;
using System.Data.SqlClient;

using System.Web;
using System.IO.Compression;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using ZalneVia;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// 전자세금계산서
    /// </summary>
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        /// <summary>
        /// Single mode uses the selected row's app_code. An empty code, or any code other than
        /// sNowPGM, produces a Yes/No question, and answering No returns false. Multi mode never
        /// prompts and always returns true; it only fills _sOutMsg with a warning when at least one
        /// row is foreign, and otherwise leaves it empty.
        /// </summary>
        private bool CheckPgm_Validation(bool _bMutilYn, out string _sOutMsg)
        {
            // sNowPGM is the app_code this program compares against. Rows carrying any other
            // value, or none, count as issued elsewhere.
            string sNowPGM = "20", sText = "", sSelApp_code = "", sSelApp_Name = "", sMsg = "";
            bool bWarningYN = false;

            _sOutMsg = "";
            if (_bMutilYn == false)
            {
                // The loop overwrites both values on each pass, so only the last selected row is
                // kept. With nothing selected both stay empty, and the empty-code question is
                // still shown.
                foreach (DataRowView dr in dataGrid1.SelectedItems)
                {
                    sSelApp_code = dr.Row["app_code"].ToString();
                    sSelApp_Name = dr.Row["app_name"].ToString();
                }

                // An empty app_code gives a message without a program name. A different code gives
                // the same message plus the original program's app_name.
                if (sSelApp_code == "")
                    sText = "선택된 전자세금계산서는 해당 프로그램에서 발행된 자료가\n\n" +
                        "아닙니다.\n" + "\n" + "그래도 수정세금계산서를 발행하시겠습니까?\n" + "\n" + "※ 최초 발행한 프로그램에서 문제가 발생 될 가능성이 있습니다.";
                else if (sNowPGM != sSelApp_code)
                    sText = "선택된 전자세금계산서는 해당 프로그램에서 발행된 자료가\n\n" +
                        "아닙니다.\n" + "\n" + "그래도 수정세금계산서를 발행하시겠습니까?\n" + "\n" + "최초 발행한 프로그램: " + sSelApp_Name + "\n" + "\n" + "※ 최초 발행한 프로그램에서 문제가 발생 될 가능성이 있습니다.";

            }
            else  //다건 처리시 메세지 표기
            {
                _sOutMsg = "";

                // One empty or foreign row is enough to set bWarningYN. The flag is never cleared,
                // so the order of rows does not matter.
                foreach (DataRowView dr in dataGrid1.SelectedItems)
                {
                    sSelApp_code = dr.Row["app_code"].ToString();
                    sSelApp_Name = dr.Row["app_name"].ToString();

                    if (sSelApp_code == "")
                        bWarningYN = true;
                    else if (sNowPGM != sSelApp_code)
                        bWarningYN = true;
                }

                if (bWarningYN == true)
                {
                    sMsg = "[선택된 전자세금계산서 중 해당 프로그램에서\n" +
                        "발행된 자료가 아닌 건이 존재합니다.\n" +
                        "최초 발행한 프로그램에서 문제가 발생 될 가능성이 있습니다.]" + "\n" + "\n";

                    _sOutMsg = sMsg;
                }

                // Multi mode returns here, before the prompt below, so the caller gets true plus
                // an optional message text.
                return true;
            }

            //전본자료 수정 전 문구           
            if (sText != "")
            {
                // Yes is the default button, so pressing Enter continues with the amendment.
                MessageBoxResult ret = MessageBox.Show(sText, "확인",
                   MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

                if (ret == MessageBoxResult.No) return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects cmbDBtype index 1, whose message says the past DB is not supported. It then
        /// requires exactly one selected row, with separate messages for zero and for more than
        /// one. It returns true only when all checks pass.
        /// </summary>
        private bool ChangeETax_Validation()
        {
            if (cmbDBtype.SelectedIndex == 1) { MessageBox.Show("과거DB는 지원하지 않는 기능입니다."); return false; }

            if (dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("먼저 수정계산서를 발행할 대상 자료를 선택하세요\n\n수정계산서는 한번에 한건씩 처리가능합니다", "확인"); return false;
            }
            else if (dataGrid1.SelectedItems.Count > 1)
            {
                MessageBox.Show("수정계산서는 한번에 한건씩 처리가능합니다.\n\n선택칸의 체크를 모두 해제해 주십시오", "확인"); return false;
            }

            return true;
        }

        //수정세금계산서 발행
        private void ETax2_Change(string sETaxType)
        {
            // srcTable holds the original bill from the service. dtTable1 is the change table
            // built from it, and dtTable2 and dtTable3 are display forms of srcTable and dtTable1.
            // dtTable4 is the send table produced after a dialog.
            DataTable srcTable = null;
            DataTable dtTable1 = null;//당초자료
            DataTable dtTable2 = null;//수정된자료
            DataTable dtTable3 = null;//발행자료
            DataTable dtTable4 = null;
            bool bOK = false;
            bool bSuccessYn = false;

            //수정계산서 발행 사유
            switch (sETaxType)
            {
                // Reason "01" is the only one that issues two invoices: an automatic negative copy
                // of the original and a user-edited replacement.
                case "01"://기재사항 착오정정                                              
                    if (MessageBox.Show("선택건에 대하여 정말 [수정세금계산서-기재사항 착오정정]발행을\n" +
                            "하시겠습니까?\n\n" +
                            "처리시 당초 취소분(마이너스) 1장(자동발급)과 수정분(직접입력) 1장해서 총 2장이 발행됩니다.\n\n" +
                            "공급받는자 정보등의 일부만 수정가능하며, 거래내역등의 수정은 매출전표를 통해서 수정발행 가능합니다.",
                            "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    else
                        bOK = true;
                    break;
                case "02"://공급가액 변동
                    if (MessageBox.Show("선택건에 대하여 정말 [수정세금계산서-공급가액변동]발행을\n" +
                            "하시겠습니까?\n\n" +
                            "증감시킬 금액에 대해 정(+) 또는 부(-)의 수정분(직접입력)이\n" +
                            "발행됩니다.",
                            "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    else
                        bOK = true;
                    break;
                case "03":// 재화환입
                    if (MessageBox.Show("선택건에 대하여 정말 [수정세금계산서-환입]발행을\n" +
                            "하시겠습니까?\n\n" +
                            "반품된 금액만큼만 부(-)의 수정분(직접입력)이 발행됩니다.",
                            "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    else
                        bOK = true;
                    break;
                case "04":// 계약의 해제
                    if (MessageBox.Show("선택건에 대하여 정말 [수정세금계산서-계약의 해제]발행을\n" + "하시겠습니까?\n\n" +
                            "처리시 해당건에 대한 마이너스 수정계산서가 발행됩니다.",
                            "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    else
                        bOK = true;
                    break;
                case "06":
                    if (MessageBox.Show("선택건에 대하여 정말 [수정세금계산서-이중발행 정정]발행을\n" + "하시겠습니까?\n\n" + "처리시 해당건에 대한 마이너스 수정계산서가 발행됩니다.",
                            "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                    else
                        bOK = true;
                    break;
            }

            // This stops unknown reason codes, which never set bOK in the switch above.
            if (!bOK)
                return;

            //수정세금계산서 
            ModETax_OpenNet.m_sExprieDate = "";
            ModETax_OpenNet.m_lCurTotalPoint = 0;

            if (!PhpBridgeDialog.GetExpireDate(Owner, ModETax_OpenNet.OPNET_GetUserID(), out ModETax_OpenNet.m_sExprieDate, false))
            {
                MessageBox.Show("통합포인트 만기일자 조회중에 오류가 발생하여, 전자계산서를 발행 할 수 없습니다.\n\n확인후 다시 시도하여 주십시오", "확인"); return;
            }

            if (!PhpBridgeDialog.GetCurTotalPoint(Owner, ModETax_OpenNet.OPNET_GetUserID(), out ModETax_OpenNet.m_lCurTotalPoint, false))
            {
                MessageBox.Show("잔여 포인트 조회중에 오류가 발생하여, 전자계산서를 발행 할 수 없습니다.\n\n확인후 다시 시도하여 주십시오", "확인"); return;
            }

            //선택된집합별
            foreach (DataRowView dr in dataGrid1.SelectedItems)
            {
                // Only rows whose nts_tx is the transmission-success status can be amended. Any
                // other row stops processing with a message.
                if (dr.Row["nts_tx"].ToString() != "전송성공")
                { MessageBox.Show("[전송성공]건에 대해서만 [수정계산서발행]이 가능합니다.", "확인"); return; }

                // Goods return ("03") and contract cancellation ("04") require a non-negative
                // original total. double.Parse throws if tot_amt is empty or not numeric.
                if (sETaxType == "03" || sETaxType == "04")
                {
                    if (double.Parse(dr.Row["tot_amt"].ToString()) < 0)
                    { MessageBox.Show("수정사유가 [재화환입], [계약의해제]인 경우 플러스(+) 금액만 가능합니다.", "확인"); return; }
                }

                if (m_sTaxCngReason != "")
                    m_sTaxCngReason = "";

                if (m_sTaxCngAPPV != "")
                    m_sTaxCngAPPV = "";

                if (m_sTaxCngDate != "")
                    m_sTaxCngDate = "";

                // The three m_sTaxCng fields are class-level state set from the selected row
                // before the tables are built. The print branches below overwrite them again with
                // the newly issued bill's values.
                m_sTaxCngReason = sETaxType;//수정세금계산서 사유
                m_sTaxCngAPPV = dr.Row["etaxbil_appv_no"].ToString();
                // Convert.ToDateTime throws on an unparsable write_dt. A parsed value is reduced
                // to an eight-digit yyyyMMdd string.
                m_sTaxCngDate = Convert.ToDateTime(dr.Row["write_dt"].ToString()).ToString("yyyyMMdd");

                // A null result aborts. Only the first row is used as srcRow, so an empty table
                // would throw at Rows[0].
                srcTable = ModETax_OpenNet.OPNET_GetBillData(m_sTaxCngAPPV);

                if (srcTable == null)
                { MessageBox.Show("당초 전자세금계산서 자료를 가져오지 못했습니다!", "확인"); return; }

                DataRow srcRow = srcTable.Rows[0];

                // Runs with the original bill's pubcode before any tables are built from srcTable.
                CheckAutoMinusTax(srcRow["pubcode"].ToString());

                dtTable2 = GetEtaxChangeDisPlayTable(srcTable).Copy();

                dtTable1 = GetEtaxChangeTable(srcTable).Copy();

                // remarks_m is copied by row index from dtTable1 into dtTable2. Both tables must
                // keep the same row order, and dtTable2 needs at least as many rows as dtTable1.
                for (int i = 0; i < dtTable1.Rows.Count; i++)
                {
                    ModETax_OpenNet.GetChangeEtaxBigo(dtTable1.Rows[i]);
                    dtTable2.Rows[i]["remarks_m"] = dtTable1.Rows[i]["remarks_m"];
                }
                // Marks the copied remarks as unchanged before dtTable2 is handed to the dialogs
                // and to their backup copies.
                dtTable2.AcceptChanges();

                // dtTable3 is the display form of the change table, not of the original bill.
                // Reasons "01" and "06" use it as the preview, and "03" and "04" use it as the
                // editable source.
                dtTable3 = GetEtaxChangeDisPlayTable(dtTable1).Copy();
                
                // Diag4 previews the negative copy, then Diag5 works on dtTable2 with a backup
                // copy. Only a result of false cancels; a null dialog result does not equal false,
                // so it continues.
                if (sETaxType == "01")
                {
                    //확인창 디스플레이
                    bool? ret = new ETaxV3IssueDiag4Window(dtTable3, false) { Owner = Owner }.ShowDialog();
                    if (ret == false) return;

                    //확인창
                    ret = new ETaxV3IssueDiag5Window(dtTable2, sETaxType) { Owner = Owner, m_dtTable_Back = dtTable2.Copy() }.ShowDialog();
                    if (ret == false) return;

                    // The send table is built from dtTable2 only after Diag5 has closed.
                    dtTable4 = GetEtaxChangeSendTable(dtTable2).Copy();

                    //(-)발행
                    if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable1, Owner))
                    {
                        MessageBox.Show("기재사항 착오 (-)세금계산서 발급시 오류가 발행 하였습니다!", "확인"); return;
                    }
                    else
                    {
                        bSuccessYn = true;
                    }

                    if (bSuccessYn)
                    {
                        //수정분 발행
                        if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable4, Owner))
                        {
                            MessageBox.Show("기재사항 착오 수정분 세금계산서 발급시 오류가 발행 하였습니다!", "확인");
                            bSuccessYn = false;
                        }
                        else
                        {
                            // Printing fetches both newly issued bills again by their sappvno. The
                            // negative bill comes from dtTable1 row 0 and the replacement from
                            // dtTable4 row 0. Each is converted to display form and prepared, and
                            // both go to one PaperPrint_Double call.
                            MessageBoxResult OKCancel = MessageBox.Show("수정세금계산서 접수를 완료하였습니다.\n\n" +
                                "발행내역은 재조회시 나타납니다.\n\n" +
                                "※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (OKCancel == MessageBoxResult.Yes)
                            {
                                DataTable m_dtTable = null;
                                DataRow selectedrow = dtTable1.Rows[0];
                                m_sTaxCngAPPV = selectedrow["sappvno"].ToString();
                                m_sTaxCngDate = selectedrow["writedate"].ToString();

                                m_dtTable = ModETax_OpenNet.OPNET_GetBillData(selectedrow["sappvno"].ToString());
                                m_dtTable = GetEtaxChangeDisPlayTable(m_dtTable).Copy();
                                SetEtaxPrintTable(m_dtTable);

                                DataTable m_dtTable1 = null;
                                DataRow selectedrow1 = dtTable4.Rows[0];
                                m_sTaxCngAPPV = selectedrow1["sappvno"].ToString();
                                m_sTaxCngDate = selectedrow1["writedate"].ToString();

                                m_dtTable1 = ModETax_OpenNet.OPNET_GetBillData(selectedrow1["sappvno"].ToString());
                                m_dtTable1 = GetEtaxChangeDisPlayTable(m_dtTable1).Copy();
                                SetEtaxPrintTable(m_dtTable1);

                                //출력
                                PaperPrint_Double(m_dtTable, m_dtTable1);
                            }

                            //내부용 세금계산서 생성 라우틴 추가 20210909
                            if (MessageBox.Show("프로그램 내부용 세금계산서를 생성하시겠습니까?" + "\n\n" +
                                "※ 세금계산서 합계표에 취합하기 위해선 국세청용 외에 내부용 계산서도 필요합니다.",
                                "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                // Internal copies follow the two issuances: a negative record from
                                // dtTable1 and a new record from dtTable4.
                                SaveAutoMinusTax(dtTable1);
                                SaveAutoNewTax(dtTable4);
                            }

                            bSuccessYn = true;
                        }
                    }
                }
                else if (sETaxType == "02")
                {
                    //확인창
                    bool? ret = new ETaxV3IssueDiag5Window(dtTable2, sETaxType)
                    {
                        Owner = Owner,
                        m_dtTable_Back = dtTable2.Copy()
                    }.ShowDialog();

                    if (ret == false) return;

                    dtTable4 = GetEtaxChangeSendTable(dtTable2).Copy();

                    //수정분 발행
                    if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable4, Owner))
                    {
                        MessageBox.Show("공급가액변동 수정분 세금계산서 발급시 오류가 발행 하였습니다!", "확인"); return;
                    }
                    else
                    {
                        bSuccessYn = true;
                    }

                    MessageBoxResult OKCancel = MessageBox.Show("수정세금계산서 접수를 완료하였습니다.\n\n" +
                        "발행내역은 재조회시 나타납니다.\n\n" +
                        "※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (OKCancel == MessageBoxResult.Yes)
                    {
                        DataTable m_dtTable = null;
                        DataRow selectedrow = dtTable4.Rows[0];
                        m_sTaxCngAPPV = selectedrow["sappvno"].ToString();
                        m_sTaxCngDate = selectedrow["writedate"].ToString();

                        m_dtTable = ModETax_OpenNet.OPNET_GetBillData(selectedrow["sappvno"].ToString());
                        m_dtTable = GetEtaxChangeDisPlayTable(m_dtTable).Copy();
                        SetEtaxPrintTable(m_dtTable);

                        //출력
                        PaperPrint(m_dtTable);
                    }
                    //내부용 세금계산서 생성 라우틴 추가 20210909
                    if (MessageBox.Show("프로그램 내부용 세금계산서를 생성하시겠습니까?" + "\n\n" +
                        "※ 세금계산서 합계표에 취합하기 위해선 국세청용 외에 내부용 계산서도 필요합니다.",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The second argument true is passed here for "02" and "03". The "01"
                        // branch uses the one-argument call instead.
                        SaveAutoNewTax(dtTable4, true);
                    }
                }
                else if (sETaxType == "03")
                {
                    //확인창
                    bool? ret = new ETaxV3IssueDiag5Window(dtTable3, sETaxType)
                    {
                        Owner = Owner,
                        m_dtTable_Back = dtTable3.Copy()
                    }.ShowDialog();

                    if (ret == false) return;

                    dtTable4 = GetEtaxChangeSendTable(dtTable3).Copy();

                    //수정분 발행
                    if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable4, Owner))
                    {
                        MessageBox.Show("재화환입 수정분 세금계산서 발급시 오류가 발행 하였습니다!", "확인"); return;
                    }
                    else
                    {
                        bSuccessYn = true;
                    }

                    MessageBoxResult OKCancel = MessageBox.Show("수정세금계산서 접수를 완료하였습니다.\n\n" +
                        "발행내역은 재조회시 나타납니다.\n\n" +
                        "※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (OKCancel == MessageBoxResult.Yes)
                    {
                        DataTable m_dtTable = null;
                        DataRow selectedrow = dtTable4.Rows[0];
                        m_sTaxCngAPPV = selectedrow["sappvno"].ToString();
                        m_sTaxCngDate = selectedrow["writedate"].ToString();

                        m_dtTable = ModETax_OpenNet.OPNET_GetBillData(selectedrow["sappvno"].ToString());
                        m_dtTable = GetEtaxChangeDisPlayTable(m_dtTable).Copy();
                        SetEtaxPrintTable(m_dtTable);

                        //출력
                        PaperPrint(m_dtTable);
                    }
                    //내부용 세금계산서 생성 라우틴 추가 20210909
                    if (MessageBox.Show("프로그램 내부용 세금계산서를 생성하시겠습니까?" + "\n\n" +
                        "※ 세금계산서 합계표에 취합하기 위해선 국세청용 외에 내부용 계산서도 필요합니다.",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SaveAutoNewTax(dtTable4, true);
                    }
                }
                else if (sETaxType == "04")
                {
                    //확인창
                    bool? ret = new ETaxV3IssueDiag5Window(dtTable3, sETaxType)
                    {
                        Owner = Owner,
                        m_dtTable_Back = dtTable3.Copy()
                    }.ShowDialog();

                    if (ret == false) return;

                    dtTable4 = GetEtaxChangeSendTable(dtTable3).Copy();

                    //수정분 발행
                    if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable4, Owner))
                    {
                        MessageBox.Show("계약의 해제시 오류가 발생하였습니다!", "확인"); return;
                    }
                    else
                    {
                        bSuccessYn = true;
                    }

                    MessageBoxResult OKCancel = MessageBox.Show("수정세금계산서 접수를 완료하였습니다.\n\n" +
                        "발행내역은 재조회시 나타납니다.\n\n" +
                        "※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (OKCancel == MessageBoxResult.Yes)
                    {
                        DataTable m_dtTable = null;
                        DataRow selectedrow = dtTable4.Rows[0];
                        m_sTaxCngAPPV = selectedrow["sappvno"].ToString();
                        m_sTaxCngDate = selectedrow["writedate"].ToString();

                        m_dtTable = ModETax_OpenNet.OPNET_GetBillData(selectedrow["sappvno"].ToString());
                        m_dtTable = GetEtaxChangeDisPlayTable(m_dtTable).Copy();
                        SetEtaxPrintTable(m_dtTable);

                        //출력
                        PaperPrint(m_dtTable);
                    }
                    //내부용 세금계산서 생성 라우틴 추가 20210909
                    if (MessageBox.Show("프로그램 내부용 세금계산서를 생성하시겠습니까?" + "\n\n" +
                        "※ 세금계산서 합계표에 취합하기 위해선 국세청용 외에 내부용 계산서도 필요합니다.",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SaveAutoMinusTax(dtTable4);
                    }
                }
                else if (sETaxType == "06")
                {
                    int nDupCnt;

                    string sComp_sn = string.Empty, sWrite_Date = string.Empty; double dSup_Amt = 0, dVat = 0;
                    DataRow dtRow = dtTable2.Rows[0];

                    sComp_sn = dtRow["c_comp_sn"].ToString();
                    // The write date is normalised to yyyyMMdd for the duplicate lookup. sup_amt
                    // and vat must parse as doubles, or double.Parse throws.
                    sWrite_Date = Convert.ToDateTime(dtRow["writedate"].ToString()).ToString("yyyyMMdd");
                    dSup_Amt = double.Parse(dtRow["sup_amt"].ToString());
                    dVat = double.Parse(dtRow["vat"].ToString());

                    nDupCnt = 0;

                    // && binds tighter than ||. The method returns if the lookup fails, or if the
                    // count is 1 or less and the user answers No. For example, a count of 2
                    // proceeds silently, while a count of 1 asks first. The question is never
                    // shown when the lookup itself failed.
                    if (!ModETax_OpenNet.OPNET_GetIsDupBill(sComp_sn, sWrite_Date, dSup_Amt, dVat, out nDupCnt) ||
                        nDupCnt <= 1 && MessageBox.Show("선택된 자료는 이중발행건이 아닙니다.\n\n그래도, [이중발행 정정]으로 처리하시겠습니까?",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                    //확인창                                                
                    bool? ret = new ETaxV3IssueDiag4Window(dtTable3, false)
                    {
                        Owner = Owner,
                        lab1 = { Visibility = Visibility.Collapsed },
                        lab2 = { Visibility = Visibility.Collapsed },
                        Title = "이중발행 수정분 확인(수정전자세금계산서)"
                    }.ShowDialog();

                    if (ret == false) return;

                    //수정분 발행                    
                    if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(dtTable1, Owner))
                    {
                        MessageBox.Show("이중발행 정정시 오류가 발생하였습니다!", "확인"); return;
                    }
                    else
                    {
                        bSuccessYn = true;
                    }

                    MessageBoxResult OKCancel = MessageBox.Show("수정세금계산서 접수를 완료하였습니다.\n\n" +
                        "발행내역은 재조회시 나타납니다.\n\n" +
                        "※ 공급자 보관용 종이 세금계산서를 출력하시겠습니까?",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (OKCancel == MessageBoxResult.Yes)
                    {
                        DataTable m_dtTable = null;
                        DataRow selectedrow = dtTable1.Rows[0];
                        m_sTaxCngAPPV = selectedrow["sappvno"].ToString();
                        m_sTaxCngDate = selectedrow["writedate"].ToString();

                        m_dtTable = ModETax_OpenNet.OPNET_GetBillData(selectedrow["sappvno"].ToString());
                        m_dtTable = GetEtaxChangeDisPlayTable(m_dtTable).Copy();
                        SetEtaxPrintTable(m_dtTable);

                        //출력
                        PaperPrint(m_dtTable);
                    }

                    //내부용 세금계산서 생성 라우틴 추가 20210909
                    if (MessageBox.Show("프로그램 내부용 세금계산서를 생성하시겠습니까?" + "\n\n" +
                        "※ 세금계산서 합계표에 취합하기 위해선 국세청용 외에 내부용 계산서도 필요합니다.",
                        "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SaveAutoMinusTax(dtTable1);
                    }
                }
            }

            // bSuccessYn is true only when the last processed issuance succeeded. The balance is
            // then reread; a failed lookup displays 0, and 12345 points display as "12,345".
            if (bSuccessYn)
            {
                MessageBox.Show("수정세금계산서 접수를 완료하였습니다.", "확인");
                long nPoint = 0;

                if (!PhpBridgeDialog.GetCurTotalPoint(Owner, ModETax_OpenNet.OPNET_GetUserID(), out nPoint, false))
                    nPoint = 0;

                txtPoint.Text = nPoint.ToString("#,##0");
            }

            // Reached after the loop finishes normally, including when the "01" replacement
            // issuance fails. Early returns skip it.
            RefreshSheet();
        }

        /// <summary>
        /// Does nothing for an empty number. Otherwise, when m_nBIZNO_ID is 0, it logs in first; a
        /// failed login closes this view and stops. It then reloads the basic data, queries the
        /// grid for _sEtax_no, and selects every returned row.
        /// </summary>
        public void SetResult(string _sEtax_no = "")
        {
            if (_sEtax_no != "")
            {
                if (m_nBIZNO_ID == 0)
                {
                    if (ModETax_OpenNet.OPNET_LogIn(Owner, false) == false) { Close(); return; }
                    Refresh_BasicDate();
                }
                RefreshSheet( _sEtax_no);

                dataGrid1.SelectAll();
            }
        }

        private void cmbDBtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change with no removed item is skipped, so the initial selection does not run a
            // query. Later changes simulate a click on btnQuery to reload the grid for the chosen
            // DB.
            if (e.RemovedItems.Count == 0)
                return;
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Looks up sale_tax_m/sale_tax_d rows for each selected row's service number, then gives
        /// each distinct midx one page. Each page's seq list starts with -1. For example, rows
        /// (midx 7, seq 1), (7, 2) and (9, 1) give pages "7" with "-1,1,2" and "9" with "-1,1".
        /// </summary>
        private void RePrint(PrintPreviewWindow _wnd)
        {
            DataTable dtTemp = null; int nCheckCnt = 0;
            DataTable dtAll = new DataTable();
            string sMidx = string.Empty, sSeq = string.Empty; string sSQL = string.Empty;

            nCheckCnt = 0;

            foreach (DataRowView drTax in dataGrid1.SelectedItems)
            {
                nCheckCnt += 1;

                sSQL = " select a.midx, b.seq from sale_tax_m as a ";
                sSQL += " inner join sale_tax_d as b on a.midx=b.midx ";
                // Backslashes are doubled and single quotes doubled so the value can sit inside
                // the quoted literal.
                sSQL += string.Format(" where a.etax_srvc_no='{0}'", drTax.Row["srvc_busn_mgmt_no"].ToString().Replace("\\", "\\\\").Replace("'", "''"));

                dtTemp = GVar.Db.GetDataTable(sSQL);
                // dtAll accumulates every midx/seq pair from all selected rows, so the seq lists
                // can be rebuilt after deduplication.
                dtAll.Merge(dtTemp);

                foreach (DataRow dr in dtTemp.Rows)
                {
                    sMidx += string.Format("{0},", dr["midx"].ToString());
                }
            }

            // The trailing comma is dropped before splitting. With no matching rows sMidx stays
            // empty, and Split returns one empty element, so one page is still requested.
            if (sMidx.EndsWith(",")) sMidx = sMidx.Substring(0, sMidx.Length - 1);

            string[] strArrMidx = sMidx.Split(',');

            string[] strArrMidxNew = strArrMidx.Distinct().ToArray();
            // strArrSeq only borrows the length of the distinct array; every element is
            // overwritten in the loop below.
            string[] strArrSeq = strArrMidx.Distinct().ToArray();

            for (int i = 0; i < strArrMidxNew.Length; i++)
            {
                strArrSeq[i] = string.Empty;
                // The -1 seed gives the IN list a first element, so each seq can be appended with
                // a leading comma.
                strArrSeq[i] = string.Format("{0}", "-1");

                foreach (DataRow dr in dtAll.Rows)
                {
                    if (strArrMidxNew[i].ToString() == dr["midx"].ToString())
                    {
                        strArrSeq[i] += string.Format(",{0}", dr["seq"].ToString());
                    }
                }

            }

            // The page count must be set before InitializeDocument, which sets up the document for
            // that many pages.
            _wnd.m_PageCount = strArrMidxNew.Length;
            _wnd.InitializeDocument();

            for (int i = 0; i < _wnd.m_PageCount; i++)
                _wnd.pageSpinner.Text = (_wnd.Document.CurrentPageIndex + 1).ToString();

            // For each page the canvas is cleared and the page index moved. Print_SQL replaces
            // m_dtTable, and the page is drawn only when that table has rows, so an empty result
            // leaves the page undrawn.
            for (int nPage = 0; nPage < _wnd.m_PageCount; nPage++)
            {
                _wnd.pageCanvas.Children.Clear();
                _wnd.Document.CurrentPageIndex = nPage;
                // The property is read only for its getter's effect; the value is discarded.
                _ = _wnd.Document.CurrentPage;

                // The page's midx and seq list feed Print_SQL. The Print_* drawing calls below
                // then read the m_dtTable it leaves behind.
                Print_SQL(GMod.ConvertToInt(strArrMidxNew[nPage]), strArrSeq[nPage]);

                if (m_dtTable != null)
                {
                    if (m_dtTable.Rows.Count != 0)
                    {
                        Print_Background(_wnd);
                        Print_Header_Data(_wnd);
                        Print_Product_Data(_wnd);

                        _wnd.DrawPage();
                    }
                }
            }

        }

        /// <summary>
        /// Builds one query over sale_tax_m, sale_tax_d, customer_offices, a per-midx totals
        /// subquery and offices. With _print_type false, both the totals and the detail lines are
        /// limited to the _seq list, so the printed totals match the printed lines. With true,
        /// every seq of the midx is used.
        /// </summary>
        private void Print_SQL(int _midx, string _seq = "", bool _print_type = false)
        {
            // The setting defaults to false. bool.Parse throws on any stored value other than true
            // or false text.
            bool bNoZipCode = bool.Parse(GVar.ConfigPC.GetValue("세금계산서_우편번호생략", false.ToString()));
            string sSQL = string.Empty;

            sSQL = " select ";
            sSQL += " a.midx, a.ocode, a.ccode_o as ccode, a.blank, ";
            // Serial and book numbers are zero-padded. For example, a taxsn of 42 becomes "000042"
            // and a bookno1 of 5 becomes "005".
            sSQL += " lpad(a.taxsn,6,0) as taxsn, ";
            sSQL += " lpad(a.bookno1,3,0) as bookno1, ";
            sSQL += " lpad(a.bookno2,3,0) as bookno2, ";
            // recved_yn 0 maps to the claim wording and any other value to the receipt wording.
            sSQL += " case a.recved_yn when 0 then '청구' else '영수' end as recved_name, ";
            sSQL += " a.remarks, ";
            // The write date is split into separate year, month and day columns for the printed
            // form.
            sSQL += " date_format(a.writedate,'%Y') AS writeyear,  ";
            sSQL += " date_format(a.writedate,'%m') AS writemonth, ";
            sSQL += " date_format(a.writedate,'%d') AS writeyday, ";
            sSQL += " date_format(b.dealdate,'%m/%d') as dealdate, ";
            sSQL += " date_format(b.dealdate,'%m') as dealmonth, ";
            sSQL += " b.pname, b.pnorm, b.unit, b.qty, b.price, b.sup_amt, b.vat, ";
            // Totals are rounded and space-padded to 11 and 10 characters. total adds the rounded
            // parts, so 1000.4 and 100.4 give 1100.
            sSQL += " lpad(round(e.total_sup), 11,' ') as total_sup, ";
            sSQL += " lpad(round(e.total_vat), 10,' ') as total_vat, ";
            sSQL += " round(e.total_sup) + round(e.total_vat) as total, ";
            sSQL += " c.comp_sn, c.comp_name, c.ceo_name, ";
            // Both address expressions follow the config flag. Customer fields come from
            // customer_offices, and office fields from offices with an o prefix.
            if (bNoZipCode == true)
                sSQL += " CONCAT(c.addr_m, c.addr_d) as addr, ";
            else
                sSQL += " CONCAT(c.zipcode, c.addr_m, c.addr_d) as addr, ";
            sSQL += " c.biz_status, c.biz_item, ";
            sSQL += " c.telno1 as telno, c.hpno, c.faxno, c.email, ";
            sSQL += " f.comp_sn as ocomp_sn, f.comp_name as ocomp_name, f.ceo_name as oceo_name,  ";
            if (bNoZipCode == true)
                sSQL += " CONCAT(f.addr_m, f.addr_d) as oaddr, ";
            else
                sSQL += " CONCAT(f.zipcode, f.addr_m, f.addr_d) as oaddr, ";
            sSQL += " f.biz_status as obiz_status, f.biz_item as obiz_item, ";
            sSQL += " f.telno1 as otelno1, f.telno2 as otelno2, f.faxno as ofaxno, f.hpno as ohpno, f.tax_charge_name, f.tax_charge_hpno, f.tax_charge_email, ";
            sSQL += " a.etax_appv_no, a.cng_reason, a.tax_type";

            sSQL += " from ((((sale_tax_m as a ";
            sSQL += " inner join sale_tax_d as b on a.midx = b.midx) ";
            sSQL += " inner join customer_offices as c on a.ccode_o = c.code) ";
            sSQL += " inner join (select midx, sum(sup_amt) as total_sup, sum(vat) as total_vat from sale_tax_d ";

            sSQL += " where ";
            // The totals subquery gets the same filter as the outer query, so that the grouped
            // sums cover exactly the rows selected.
            if (!_print_type)
            {
                sSQL += " midx = " + _midx + " and seq in (" + _seq + ")";

                sSQL += " group by midx) as e on a.midx = e.midx) ";
                sSQL += " inner join offices as f on a.ocode = f.code) ";

                sSQL += " where ";
                sSQL += " a.midx = " + _midx + " and b.seq in (" + _seq + ")";
            }
            else
            {
                sSQL += " midx = " + _midx;

                sSQL += " group by midx) as e on a.midx = e.midx) ";
                sSQL += " inner join offices as f on a.ocode = f.code) ";

                sSQL += " where ";
                sSQL += " a.midx  = " + _midx;
            }

            // The previous result is disposed before the field is replaced, because each page
            // reuses this shared field.
            if (m_dtTable != null)
                m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(sSQL);

        }

    }
}
