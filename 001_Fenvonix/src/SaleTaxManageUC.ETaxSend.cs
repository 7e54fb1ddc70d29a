/*
 * Issues electronic tax invoices for the record ids in m_sPrnno and records the outcome on
 * sale_tax_m. ETax_Main logs in through ETax_LogIn, loads the point expiry date and balance, and
 * then takes one of two paths. In the amendment path (m_bTaxKindChange), each record is validated
 * against the original invoice and sent one at a time; reasons "01" and "05" first send a
 * cancellation copy through ETaxChange_Send. In the normal path, every record is loaded and
 * checked first, the user confirms or drops flagged ones, and the rest are sent. Both paths build
 * their rows with GetEtaxSql and GetEtaxTable, send through ETax_Send, and add each success to
 * m_sPrnno_Succ.
 */
using System;
using System.Linq;

using MjWpfForms;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Fenvonix.Properties;
using DevExpress.Xpf.Editors;
using MjWpfForms.PhpBridge;
using Fenvonix.BaseClasses;
namespace Fenvonix
{
    // <summary>
    // SaleTaxManageUC.xaml에 대한 상호 작용 논리
    // </summary>
    public partial class SaleTaxManageUC :  MdiChildCommon
    {
        #region 전자세금계산서

        /// <summary>
        /// 전자세금계산서 발행
        /// </summary>
        /// <returns></returns>
        private bool ETax_Main()
        {
            // l_dtTable holds the joined rows for one record and l_dtETaxTable the reshaped issue
            // rows. l_dtBillHistTable holds the original invoice fetched by approval number, and
            // l_dtBillHistDTable the change table built from it.
            DataTable l_dtTable = null;
            DataTable l_dtETaxTable = null;
            DataTable l_dtBillHistDTable = null;
            DataTable l_dtBillHistTable = null;
            string l_sSql;
            // The total and success counters are only set in the normal branch. In the amendment
            // branch both stay 0 and the closing summary is skipped.
            long l_iTotalCount = 0;
            long l_iCount = 0;

            // 로그인 처리
            if (!ETax_LogIn(1))
            {
                return false;
            }

            // 만기일자 조회
            ModETax_OpenNet.m_sExprieDate = "";
            // Both values are static fields on ModETax_OpenNet, filled by the out parameters
            // below. A failure in either lookup stops issuance before the progress dialog opens.
            ModETax_OpenNet.m_lCurTotalPoint = 0;
            if (!PhpBridgeDialog.GetExpireDate(this.Owner, ModETax_OpenNet.OPNET_GetUserID(), out ModETax_OpenNet.m_sExprieDate))
            {
                MessageBox.Show("통합포인트 만기일자 조회중에 오류가 발생하여, 전자계산서를 발행 할 수 없습니다.\n\n" + " 확인후 다시 시도하여 주십시오", "확인");
                return false;
            }


            // 잔여포인트 조회
            if (!PhpBridgeDialog.GetCurTotalPoint(this.Owner, ModETax_OpenNet.OPNET_GetUserID(), out ModETax_OpenNet.m_lCurTotalPoint))
            {
                MessageBox.Show("잔여 포인트 조회중에 오류가 발생하여, 전자계산서를 발행 할 수 없습니다.\n\n" + "확인후 다시 시도하여 주십시오", "확인");
                return false;
            }

            // 참조번호에서 문자열 추출
            string[] sreArray = m_sPrnno.Substring(1).Split(',').Distinct().ToArray();

            // 프로그레스 대화상자 보여주기
            ProgressDialog mProgressDialog = new ProgressDialog();
            // The progress maximum is the number of distinct ids, and each branch increments it
            // once per id.
            mProgressDialog.Show(this.Owner, "전자세금계산서 발행", sreArray.Length);

            // 수정세금계산서 발행
            if (m_bTaxKindChange == true)
            {
                // 내부 발행 코드 가져오기 수정세금계산서만 가져옴
                for (int ii = 0; ii < sreArray.Length; ii++)
                {
                    l_sSql = string.Empty;
                    l_sSql = GetEtaxSql();
                    // The ORDER BY keeps detail lines in seq order, which GetEtaxTable relies on
                    // when it places items by position.
                    l_sSql = l_sSql + " WHERE m.midx  =  " + sreArray[ii];
                    l_sSql = l_sSql + " ORDER BY m.midx, d.seq";
                    if (l_dtTable != null) { l_dtTable.Dispose(); }
                    l_dtTable = GVar.Db.GetDataTable(l_sSql);
                    // A record with no joined rows aborts without a message. This covers a missing
                    // detail, customer office or office row, because the query uses inner joins.
                    if (l_dtTable.Rows.Count == 0)
                    {
                        mProgressDialog.Close();
                        return false;
                    }



                    // 상품건수가 많은지 체크
                    if (l_dtTable.Rows.Count >= 99)
                    {
                        MessageBox.Show("내역의 상품건수가 너무 많습니다. 최대 99건까지 가능합니다.", "확인");
                        mProgressDialog.Close();
                        return false;
                    }

                    
                    // The original invoice is looked up by m_sTaxCngAPPV, which is the same on
                    // every iteration, so every id in this branch is checked against the same
                    // original. A null result aborts.
                    l_dtBillHistTable = ModETax_OpenNet.OPNET_GetBillData(m_sTaxCngAPPV);
                    if (l_dtBillHistTable == null)
                    {
                        mProgressDialog.Close();
                        return false;
                    }

                    // Reasons "01" and "05" need a cancellation copy. The original's pubcode from
                    // its first row is passed to CheckAutoMinusTax before the change table is
                    // built and shown for confirmation.
                    if (m_sTaxCngReason == "01" || m_sTaxCngReason == "05")
                    {
                        DataRow listRow = l_dtBillHistTable.Rows[0];
                        CheckAutoMinusTax(listRow["pubcode"].ToString());

                        l_dtBillHistDTable = GetEtaxChangeTable(l_dtBillHistTable);
                        ETaxV3IssueDiag4Window iWindow = new ETaxV3IssueDiag4Window(GetEtaxChangeDisPlayTable(l_dtBillHistDTable));
                        iWindow.Owner = this.Owner;
                        // Only an explicit false cancels; a null dialog result lets issuance
                        // continue.
                        bool? retResult = iWindow.ShowDialog();
                        if (retResult == false)
                        {
                            mProgressDialog.Close();
                            return false;
                        }
                    }



                    l_dtETaxTable = GetEtaxTable(l_dtTable);

                    // Validation compares the newly built issue rows with the original invoice
                    // data, so it needs both tables filled first.
                    if (!ModETax_OpenNet.ETAX_V3_Data2_Validation(l_dtETaxTable, l_dtBillHistTable))
                    {
                        mProgressDialog.Close();
                        return false;
                    }


                    if (m_sTaxCngReason == "01" || m_sTaxCngReason == "05")
                    {
                        // The cancellation copy is sent before the amended invoice. If ETax_Send
                        // fails afterwards, the method returns false with the cancellation already
                        // issued.
                        if (!ETaxChange_Send(l_dtBillHistDTable))
                        {
                            MessageBox.Show("당초 취소분 1장(자동발급) 발급중 오류가 발생하였습니다!");
                            mProgressDialog.Close();
                            return false;
                        }
                    }


                    // 프로그레스 증가 시키기
                    mProgressDialog.Increase();
                    System.Threading.Thread.Sleep(1); // 잠시 유예시간을 두어 프로그래스가 깜빡 거려도 보여지게 한다.
                    if (!ETax_Send(l_dtETaxTable))
                    {
                        mProgressDialog.Close();
                        return false;
                    }
                    // Successes are appended with a leading comma, e.g. ids 12 and 15 give
                    // ",12,15".
                    m_sPrnno_Succ += string.Format(",{0}", sreArray[ii].ToString());
                   
                }
            }
            // 일반 전자세금계산서
            else
            {
                // 발행 전 체크
                bool pubNotallYn;
                // This check runs once for the whole batch before any record is loaded. A failure
                // closes the progress dialog without a message from this method.
                if (!ModETax_OpenNet.ETAX_Base_Validation(out pubNotallYn))
                {                   
                    mProgressDialog.Close();
                    return false;
                }

                // 건수 구하기
                l_iTotalCount = sreArray.Length;
                // The array is parallel to sreArray and later to the rows of l_dtBillDTable. Index
                // ii in all three refers to the same record id.
                System.Data.DataTable[] l_dtETaxTableArray = new System.Data.DataTable[sreArray.Length];


                // 내부 발행 코드 가져오기
                for (int ii = 0; ii < sreArray.Length; ii++)
                {
                    l_sSql = string.Empty;
                    l_sSql = GetEtaxSql();
                    l_sSql = l_sSql + " WHERE m.midx  =  " + sreArray[ii];
                    l_sSql = l_sSql + " ORDER BY m.midx, d.seq";
                    if (l_dtTable != null) { l_dtTable.Dispose(); }
                    l_dtTable = GVar.Db.GetDataTable(l_sSql);
                    if (l_dtTable.Rows.Count != 0)
                    {
                        l_dtETaxTable = GetEtaxTable(l_dtTable);
                        // Each slot gets its own copy, so entries do not share the working tables
                        // reused on the next iteration.
                        l_dtETaxTableArray[ii] = l_dtETaxTable.Copy();
                    }
                    else
                    {
                        // An empty copy keeps the index aligned with sreArray; the loop below
                        // marks that slot as having no internal data.
                        l_dtETaxTableArray[ii] = l_dtTable.Copy();
                    }
                }


                // 테이블 생성
                DataTable l_dtBillDTable = null;
                // A one-row SELECT of literals gives a table with columns num, msg, question and
                // pubyn; removing the row leaves an empty table with that schema to fill below.
                l_sSql = "select 0 as num, '' as msg, 0 as question,  0 as pubyn";
                l_dtBillDTable = GVar.Db.GetDataTable(l_sSql);
                l_dtBillDTable.Rows.RemoveAt(0);


                // 자료 셋팅
                for (int ii = 0; ii < l_dtETaxTableArray.Length; ii++)
                {
                    // Every row starts with pubyn 0, question 0 and an empty msg. Empty or
                    // oversized records never reach ETAX_Detail_Validation, so they stay pubyn 0
                    // and are never sent.
                    DataRow l_ddRow = l_dtBillDTable.NewRow();
                    l_ddRow["num"] = ii;
                    l_ddRow["msg"] = string.Empty;
                    l_ddRow["question"] = 0;
                    l_ddRow["pubyn"] = 0;
                    l_dtBillDTable.Rows.Add(l_ddRow);



                    if (l_dtETaxTableArray[ii].Rows.Count == 0)
                    {
                        l_dtBillDTable.Rows[ii]["msg"] = "내부발행 내역이 없습니다.";
                    }
                    else if (l_dtETaxTableArray[ii].Rows.Count >= 99)
                    {
                        l_dtBillDTable.Rows[ii]["msg"] = "내역의 상품건수가 너무 많습니다. 최대 99건까지 가능합니다.";
                    }
                    else
                    {
                        // The validator writes its verdict into the passed row, setting msg,
                        // question and pubyn in place.
                        ModETax_OpenNet.ETAX_Detail_Validation(l_dtETaxTableArray[ii], l_dtBillDTable.Rows[ii]);
                    }
                }

                DataRow l_ddBillRow = null;
                bool redBillExist = false;
                long redBillCount = 0;
                bool noBillExist = false;
                long noBillCount = 0;


                bool NominusBillExist = false;
                long NominusBillCount = 0;
                bool SaleBillExist = false;
                long SaleBillCount = 0;


                // A row with pubyn 0 counts as not issuable. A row with pubyn 1 and question 1, 2
                // or 3 counts as issuable with a warning, and the prompts below describe these as
                // past the 10th of the next month, more than two months old, and tax at least
                // equal to the supply amount.
                for (int ii = 0; ii < l_dtBillDTable.Rows.Count; ii++)
                {
                    l_ddBillRow = l_dtBillDTable.Rows[ii];
                    if (int.Parse(l_ddBillRow["pubyn"].ToString()) == 0)
                    {
                        redBillCount++;
                        redBillExist = true;
                    }
                    if (int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 1)
                    {
                        noBillCount++;
                        noBillExist = true;
                    }
                    if (int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 2)
                    {
                        NominusBillCount++;
                        NominusBillExist = true;
                    }
                    if (int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 3)
                    {
                        SaleBillCount++;
                        SaleBillExist = true;
                    }
                }


                // 혹시 모를 익월 10일 누락 알림
                if (noBillExist == true)
                {
                    // Answering No sets pubyn to 0 on every row with question 1, so those records
                    // are skipped by the send loop. The other warning prompts follow the same
                    // pattern.
                    if (MessageBox.Show(string.Format("발행일자가 익월 10일을 경과한 자료가[{0}] 건이 존재합니다.",noBillCount.ToString())
                        + "\n\n해당 자료는 가산세 대상이 될 수도 있습니다.\n\n"
                        + " 그래도, 해당 자료를 발행하시겠습니까?", "가산세 대상 확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        for (int ii = 0; ii < l_dtBillDTable.Rows.Count; ii++)
                        {
                            l_ddBillRow = l_dtBillDTable.Rows[ii];
                            if ((int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 1))
                            {
                                l_ddBillRow["pubyn"] = 0;
                            }

                        }
                    }
                }




                // 혹시 모를 마이너스 세금알림
                if (NominusBillExist == true)
                {
                    if (MessageBox.Show(string.Format("발행일자가 2달이상 경과한 자료가[{0}] 건이 존재합니다.", NominusBillCount.ToString())
                       + "\n\n해당 자료는 가산세 대상이 될 수도 있습니다.\n\n"
                       + "연도를 잘못 기입한 경우 일수도 있으니\n\n확인이 필요할 수도 있습니다.\n\n"
                       + "그래도, 해당 자료를 발행하시겠습니까?", "가산세 대상 확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        for (int ii = 0; ii < l_dtBillDTable.Rows.Count; ii++)
                        {
                            l_ddBillRow = l_dtBillDTable.Rows[ii];
                            if ((int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 2))
                            {
                                l_ddBillRow["pubyn"] = 0;
                            }

                        }
                    }
                }



                // 혹시 모를 세금 공급가 넘음 알림
                if (SaleBillExist == true)
                {
                    if (MessageBox.Show(string.Format("세액이 공급가액보다 크거나 같은 자료가[{0}] 건이 존재합니다.", SaleBillCount.ToString())
                       + "\n\n"
                       + "그래도, 해당 자료를 발행하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        for (int ii = 0; ii < l_dtBillDTable.Rows.Count; ii++)
                        {
                            l_ddBillRow = l_dtBillDTable.Rows[ii];
                            if ((int.Parse(l_ddBillRow["pubyn"].ToString()) == 1 && int.Parse(l_ddBillRow["question"].ToString()) == 3))
                            {
                                l_ddBillRow["pubyn"] = 0;
                            }

                        }
                    }
                }

                // 여기에서 자료 검증한 상태로 보기 호출
                if (redBillExist == true)
                {
                    // The review window opens only when some row was pubyn 0 at tally time; rows
                    // demoted by a No answer do not open it on their own. The send loop reads
                    // pubyn after the window closes, so the table's state then decides what is
                    // sent.
                    ETaxV3IssueDiag6Window iWindow = new ETaxV3IssueDiag6Window(l_dtETaxTableArray, l_dtBillDTable);
                    iWindow.Owner = this.Owner;
                    iWindow.ShowDialog();
                }



                // 선택한 건수만 발행
                for (int ii = 0; ii < l_dtBillDTable.Rows.Count; ii++)
                {
                    // The progress bar advances for every row, including rows that are skipped.
                    mProgressDialog.Increase();
                    l_ddBillRow = l_dtBillDTable.Rows[ii];
                    if (int.Parse(l_ddBillRow["pubyn"].ToString()) == 1)
                    {
                        // ETax_Send is called with the multi flag set, and the record id comes
                        // from sreArray at the same index.
                        if (ETax_Send(l_dtETaxTableArray[ii], true))
                        {
                            l_iCount++;
                            m_sPrnno_Succ += string.Format(",{0}", sreArray[ii].ToString());
                        }
                        else
                        {
                            mProgressDialog.Close();                           
                            // The first failed send stops the batch. A partial-success summary
                            // appears only if at least one record was sent before the failure.
                            if (l_iCount > 0) { MessageBox.Show(string.Format("총[{0}]건 중[{1}]건 발행 성공하였습니다.", l_iTotalCount.ToString(), l_iCount.ToString()), "확인"); }
                            return false;
                        }
                    }
                }


            }

            mProgressDialog.Close();

            // The summary counts sent rows against all distinct ids, e.g. 5 ids with 3 sent shows
            // 총[5]건 중[3]건. The method still returns true when rows were skipped, as long as no
            // send failed.
            if (m_bTaxKindChange == false) 
            {
                MessageBox.Show(string.Format("총[{0}]건 중[{1}]건 발행 성공하였습니다.", l_iTotalCount.ToString(), l_iCount.ToString()), "확인");
            }
            
            return true;
        }




        /// <summary>
        /// 이카운트엑스(OpenNet) 로그인
        /// </summary>
        /// <param name="inCertFlag">공인인증서 로그인시 1</param>
        /// <returns></returns>
        private bool ETax_LogIn(int inCertFlag, bool bReLogin = false)
        {
            // m_bETaxLogin is set before the attempt and cleared only when OPNET_LogIn fails, so
            // it stays true after a successful login.
            m_bETaxLogin = true;
            if (!ModETax_OpenNet.OPNET_LogIn(this.Owner))
            {
                m_bETaxLogin = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 전자세금 계산서 전송
        /// </summary>
        /// <param name="_mDtTable"></param>
        /// <param name="_bMutilYn"></param>
        /// <returns></returns>
        private bool ETax_Send(DataTable _mDtTable, bool _bMutilYn = false)
        {
            // Publishing comes first; the database is only touched when it succeeds.
            if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(_mDtTable, Owner, _bMutilYn))
            {
                return false;
            }

            string l_sSql = string.Empty;
            // All header values are read from the first row, because GetEtaxTable repeats the same
            // header on every row. pubcode and sappvno are read after the publish call, so they
            // must be present in the table by then.
            DataRow l_ddRow = _mDtTable.Rows[0];

            // Each value is quoted through SqlText. midx is inserted as is, since it comes from
            // the record's own key column.
            l_sSql = " update sale_tax_m set ";
            l_sSql = l_sSql + " etax_srvc_no = '" + SqlText(l_ddRow["pubcode"]) + "'";
            l_sSql = l_sSql + " , etax_appv_no = '" + SqlText(l_ddRow["sappvno"]) + "'";
            l_sSql = l_sSql + " , cng_reason = '" + SqlText(l_ddRow["changereason"]) + "'" ;
            l_sSql = l_sSql + " where ";
            l_sSql = l_sSql + " midx = " + l_ddRow["midx"];
            // Only a negative result counts as failure; an update that matches zero rows still
            // passes.
            if (GVar.Db.ExecuteNonQuery(l_sSql) < 0) 
            {
                return false;
            }



            // issue_state is set in a separate statement after the codes are stored. If this
            // second update fails, the codes written by the first one remain.
            l_sSql = " update sale_tax_m set ";

            l_sSql = l_sSql + " issue_state = 2";

            l_sSql = l_sSql + " where ";
            l_sSql = l_sSql + " midx = " + l_ddRow["midx"];
            if (GVar.Db.ExecuteNonQuery(l_sSql) < 0) 
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// SQL 문자열 값의 작은따옴표 처리
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // null becomes an empty string and each single quote is doubled, e.g. O'Neil becomes
            // O''Neil, so the value can sit inside a quoted SQL literal.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 전자세금계산서 양식 Sql
        /// </summary>
        /// <returns></returns>
        private string GetEtaxSql()
        {
            string l_sSql = string.Empty;
            // The query stops after the joins. Callers append their own WHERE on m.midx and the
            // ORDER BY on m.midx and d.seq.
            l_sSql = " select ";
            l_sSql = l_sSql + " m.midx, m.writedate, ";
            // LPAD pads the codes to two characters, e.g. 1 becomes "01". That is the form passed
            // on to GetTaxTypeCode and stored in tax_type_real.
            l_sSql = l_sSql + " LPAD(m.tax_type,2,'0') AS tax_type, ";
            l_sSql = l_sSql + " LPAD(m.recved_yn,2,'0') as recved_yn, ";
            l_sSql = l_sSql + " m.remarks as remarks_m, ";            
            // Hyphens are stripped from registration numbers and phone numbers, e.g. "12-34"
            // becomes "1234".
            l_sSql = l_sSql + " replace(o.comp_sn,'-','') as o_comp_sn, ";
            l_sSql = l_sSql + " o.sub_comp_sn as o_sub_comp_sn, ";
            l_sSql = l_sSql + " o.ceo_name as o_ceo_name, o.comp_name as o_comp_name, ";
            l_sSql = l_sSql + " o.biz_status as o_biz_status, o.biz_item as o_biz_item, ";
            l_sSql = l_sSql + " concat(o.addr_m,' ',o.addr_d) as o_addr, ";
            l_sSql = l_sSql + " o.tax_charge_name as o_tax_charge_name, ";
            l_sSql = l_sSql + " replace(o.tax_charge_hpno,'-','') as o_tax_charge_hpno, ";
            l_sSql = l_sSql + " o.tax_charge_email as o_tax_charge_email, ";
            l_sSql = l_sSql + " replace(c.comp_sn,'-','') as c_comp_sn, ";
            l_sSql = l_sSql + " c.sub_comp_sn as c_sub_comp, ";
            l_sSql = l_sSql + " c.ceo_name as c_ceo_name, ";
            l_sSql = l_sSql + " c.comp_name as c_comp_name, ";
            l_sSql = l_sSql + " c.biz_status as c_biz_status, c.biz_item as c_biz_item, ";
            l_sSql = l_sSql + " c.taxptype, ";
            l_sSql = l_sSql + " concat(c.addr_m,' ',c.addr_d) as c_addr, ";
            l_sSql = l_sSql + " c.tax_charge_name as c_tax_charge_name, ";
            l_sSql = l_sSql + " replace(c.tax_charge_hpno,'-','') as c_tax_charge_hpno, ";
            // The secondary contact columns are empty literals, so the result carries every column
            // GetEtaxTable copies without any table supplying them.
            l_sSql = l_sSql + " '' as c_tax_charge_name2, ";
            l_sSql = l_sSql + " '' as c_tax_charge_hpno2, ";
            l_sSql = l_sSql + " c.tax_charge_email AS c_tax_charge_email,";
            l_sSql = l_sSql + " '' AS c_tax_charge_email2,";
            l_sSql = l_sSql + " d.seq, d.dealdate, d.pname, ";
            l_sSql = l_sSql + " d.pname_trans, ";
            l_sSql = l_sSql + " d.pnorm, d.unit, d.qty, d.price, d.sup_amt, d.vat, d.remarks as remarks_d ";
            l_sSql = l_sSql + " from sale_tax_m as m ";
            // All three joins are inner joins, so a master row missing its details, customer
            // office or office returns no rows at all.
            l_sSql = l_sSql + " inner join sale_tax_d as d on m.midx = d.midx ";
            l_sSql = l_sSql + " inner join customer_offices as c on m.ccode_o = c.code ";
            l_sSql = l_sSql + " inner join offices as o on m.ocode = o.code ";
            return l_sSql;
        }


        /// <summary>
        /// 전자세금계산서 Table
        /// </summary>
        /// <param name="_mDtTable"></param>
        /// <returns></returns>
        private DataTable GetEtaxTable(DataTable _mDtTable)
        {
            string l_sSql = string.Empty;
            int i;
            string m_Appv = string.Empty;
            string pr_sDT = string.Empty;
            string pr_sIT = string.Empty;
            string pr_sST = string.Empty;
            string pr_sRef = string.Empty;
            string pr_tax_qty = "0";
            string pr_tax_price = "0";
            string pr_tax_amt = "0";
            string pr_tax_vat = "0";


            string remarksD = string.Empty;
            string sup_amt_sum = string.Empty;
            string vat_sum = string.Empty;

            string outComp = string.Empty;

            DataTable l_dtETaxtable = null;


            // The target schema comes from ModETax_OpenNet.Get_EtaxSql. The first row that query
            // returns is removed, leaving an empty table with the columns filled below.
            l_sSql = ModETax_OpenNet.Get_EtaxSql();


            if (l_dtETaxtable != null) { l_dtETaxtable.Dispose(); }
            l_dtETaxtable = GVar.Db.GetDataTable(l_sSql);

            l_dtETaxtable.Rows.RemoveAt(0);
            int nCnt = _mDtTable.Rows.Count;


            // 지면계산서 인 경우 상품정보 제한
            if (m_bchkEtaxType == true)
            {
                // 4건 이상이면 쉬트의 셀을 무조건 4건만 채운다.
                // 홈텍스 기능제한 
                if (nCnt < 4)
                {
                    nCnt = _mDtTable.Rows.Count;
                }
                else
                {
                    nCnt = 4;
                }
            }

            // 공급가액 구하기
            sup_amt_sum = _mDtTable.Compute("sum(sup_amt)", "").ToString();
            vat_sum = _mDtTable.Compute("sum(vat)", "").ToString();
            // The customer name from the first detail row is used on every output row.
            outComp = _mDtTable.Rows[0]["c_comp_name"].ToString();


            for (i = 0; i < nCnt; i++)
            {
                DataRow l_dr = _mDtTable.Rows[i];

                DataRow l_drETable = l_dtETaxtable.NewRow();

                l_drETable["midx"] = l_dr["midx"].ToString();
                l_drETable["pubcode"] = "";
                // writedate is parsed from its string form and reformatted as yyyyMMdd, e.g. 2
                // March becomes yyyy0302.
                l_drETable["writedate"] = Convert.ToDateTime(l_dr["writedate"].ToString()).ToString("yyyyMMdd");
     
                // 수정세금계산서 인 경우 기재사항만 표시
                if (m_bTaxKindChange == true)
                {
                    // Reason "05" takes the tax type from m_sOriginTaxtype instead of the record's
                    // own column. Every other case uses the row's value for both the code and
                    // tax_type_real.
                    if (m_sTaxCngReason == "05")
                    {
                        // 하나의 프로그램에서 한번에 분할 발행 계속하면 문제가 있을 수 있어서
                        l_drETable["tax_type"] = ModETax_OpenNet.GetTaxTypeCode(m_sOriginTaxtype, m_bTaxKindChange);
                        l_drETable["tax_type_real"] = m_sOriginTaxtype;
                    }
                    else
                    {
                        l_drETable["tax_type"] = ModETax_OpenNet.GetTaxTypeCode(l_dr["tax_type"].ToString(), m_bTaxKindChange);
                        l_drETable["tax_type_real"] = l_dr["tax_type"].ToString();
                    }
                }
                else
                {
                    l_drETable["tax_type"] = ModETax_OpenNet.GetTaxTypeCode(l_dr["tax_type"].ToString(), m_bTaxKindChange);
                    l_drETable["tax_type_real"] = l_dr["tax_type"].ToString();
                }



                l_drETable["recved_yn"] = l_dr["recved_yn"].ToString();

                // In the amendment case this choice is overridden further down, where remarks_m is
                // always copied.
                if (m_bchkPrintETaxRemarks == true)
                {
                    l_drETable["remarks_m"] = l_dr["remarks_m"].ToString();
                }
                else
                {
                    l_drETable["remarks_m"] = "";
                }
                l_drETable["sup_amt_sum"] = sup_amt_sum;
                l_drETable["vat_sum"] = vat_sum;

                // 이메일 발송 유무 (T:보냄/F:안보냄)
                if (m_bchkSMS == true)
                {
                    l_drETable["apptaxcode"] = l_dr["midx"].ToString() + "T";
                }
                else
                {
                    l_drETable["apptaxcode"] = l_dr["midx"].ToString() + "F";
                }



                l_drETable["o_comp_sn"] = l_dr["o_comp_sn"].ToString();
                l_drETable["o_sub_comp_sn"] = l_dr["o_sub_comp_sn"].ToString();
                l_drETable["o_ceo_name"] = l_dr["o_ceo_name"].ToString();
                l_drETable["o_comp_name"] = l_dr["o_comp_name"].ToString();
                l_drETable["o_biz_status"] = l_dr["o_biz_status"].ToString();
                l_drETable["o_biz_item"] = l_dr["o_biz_item"].ToString();
                l_drETable["o_addr"] = l_dr["o_addr"].ToString();
                l_drETable["o_tax_charge_name"] = l_dr["o_tax_charge_name"].ToString();
                l_drETable["o_tax_charge_hpno"] = l_dr["o_tax_charge_hpno"].ToString();
                l_drETable["o_tax_charge_email"] = l_dr["o_tax_charge_email"].ToString();



                l_drETable["c_comp_sn"] = l_dr["c_comp_sn"].ToString();

                // With m_bSingleCust_yn set, the sub-branch number comes from s_SubComp instead of
                // the record's customer office.
                if (m_bSingleCust_yn == true)
                {
                    l_drETable["c_sub_comp"] = s_SubComp;
                }
                else
                {
                    l_drETable["c_sub_comp"] = l_dr["c_sub_comp"].ToString();
                }

                l_drETable["c_ceo_name"] = l_dr["c_ceo_name"].ToString();
                l_drETable["c_comp_name"] = outComp;
                l_drETable["c_biz_status"] = l_dr["c_biz_status"].ToString();
                l_drETable["c_biz_item"] = l_dr["c_biz_item"].ToString();
                l_drETable["c_addr"] = l_dr["c_addr"].ToString();
                l_drETable["c_tax_charge_name"] = l_dr["c_tax_charge_name"].ToString();
                l_drETable["c_tax_charge_hpno"] = l_dr["c_tax_charge_hpno"].ToString();
                l_drETable["c_tax_charge_email"] = l_dr["c_tax_charge_email"].ToString();
                l_drETable["c_tax_charge_name2"] = l_dr["c_tax_charge_name2"].ToString();
                l_drETable["c_tax_charge_hpno2"] = l_dr["c_tax_charge_hpno2"].ToString();
                l_drETable["c_tax_charge_email2"] = l_dr["c_tax_charge_email2"].ToString();

           

                // 수정세금계산서 인 경우 기재사항만 표시
                if (m_bTaxKindChange == true)
                {
                    // Amendments carry the reason, date and original approval number from the
                    // m_sTaxCng fields, and copy the master remarks whatever
                    // m_bchkPrintETaxRemarks says.
                    l_drETable["changereason"] = m_sTaxCngReason;
                    l_drETable["changebilldate"] = m_sTaxCngDate;
                    l_drETable["changebillappv"] = m_sTaxCngAPPV;
                    l_drETable["remarks_m"] = l_dr["remarks_m"].ToString();
                }
                else
                {
                    l_drETable["changereason"] = "";
                    l_drETable["changebilldate"] = "";
                    l_drETable["changebillappv"] = "";
                }

                l_dtETaxtable.Rows.Add(l_drETable);
            }

            remarksD = string.Empty;
            // The second pass fills the item columns of the rows created above, by position.
            // pname_trans is used as the item name when it is not empty, otherwise pname.
            for (i = 0; i < _mDtTable.Rows.Count; i++)
            {
                DataRow r = _mDtTable.Rows[i];
                remarksD = string.Empty;

                // 지면 계산서 인증서 인 경우 상품 한정자로 처리
                if (m_bchkEtaxType == true)
                {
                    // The first three detail lines map one to one onto output rows 0 to 2.
                    if (i < 3)
                    {
                        DataRow l_dr = l_dtETaxtable.Rows[i];

                        if (r["pname_trans"].ToString() == "")
                        {
                            remarksD = r["pname"].ToString();
                        }
                        else
                        {
                            remarksD = r["pname_trans"].ToString();
                        }

                        l_dr["seq"] = r["seq"].ToString();
                        l_dr["dealdate"] = Convert.ToDateTime(r["dealdate"].ToString()).ToString("yyyyMMdd");
                        l_dr["pname"] = remarksD;
                        l_dr["pnorm"] = r["pnorm"].ToString();
                        l_dr["unit"] = r["unit"].ToString();
                        l_dr["qty"] = r["qty"].ToString();
                        l_dr["price"] = r["price"].ToString();
                        l_dr["sup_amt"] = r["sup_amt"].ToString();
                        l_dr["vat"] = r["vat"].ToString();

                        l_dr["remarks_d"] = r["remarks_d"].ToString();
                    }
                    else
                    {

                        if(_mDtTable.Rows.Count < 4)
                        {
                            DataRow l_dr = l_dtETaxtable.Rows[i];

                            if (r["pname_trans"].ToString() == "")
                            {
                                remarksD = r["pname"].ToString();
                            }
                            else
                            {
                                remarksD = r["pname_trans"].ToString();
                            }

                            l_dr["seq"] = r["seq"].ToString();
                            l_dr["dealdate"] = Convert.ToDateTime(r["dealdate"].ToString()).ToString("yyyyMMdd");
                            l_dr["pname"] = remarksD;
                            l_dr["pnorm"] = r["pnorm"].ToString();
                            l_dr["unit"] = r["unit"].ToString();
                            l_dr["qty"] = r["qty"].ToString();
                            l_dr["price"] = r["price"].ToString();
                            l_dr["sup_amt"] = r["sup_amt"].ToString();
                            l_dr["vat"] = r["vat"].ToString();

                            l_dr["remarks_d"] = r["remarks_d"].ToString();
                        }
                        else if (i == 3)
                        {
                            // 초기 값
                            pr_sDT = Convert.ToDateTime(r["dealdate"].ToString()).ToString("yyyyMMdd");

                            if (r["pname_trans"].ToString() == "")
                            {
                                remarksD = r["pname"].ToString();
                            }
                            else
                            {
                                remarksD = r["pname_trans"].ToString();
                            }

                            pr_sIT = remarksD;
                            pr_tax_qty = r["qty"].ToString();
                            // Spec, price, unit and remarks are kept only when exactly four lines
                            // exist. Otherwise they are blanked and price becomes 0, because the
                            // row then stands for several items.
                            if (_mDtTable.Rows.Count == 4)
                            {
                                pr_sST = r["pnorm"].ToString();
                                pr_tax_price = r["price"].ToString();
                                pr_sRef = r["unit"].ToString();
                                // 비고 기본적으로 "비고"표시건은 자료의 비고아카운트 시 적재
                                remarksD = r["remarks_d"].ToString();
                            }
                            else
                            {
                                pr_sST = "";
                                pr_sRef = "";
                                pr_tax_price = "0";
                                remarksD = "";
                            }

                            pr_tax_amt = r["sup_amt"].ToString();
                            pr_tax_vat = r["vat"].ToString();
                        }
                        else
                        {
                            // Lines after the fourth add their quantity, supply amount and tax to
                            // the running totals, parsed as double and stored back as strings.
                            pr_tax_qty = (double.Parse(pr_tax_qty) + double.Parse(r["qty"].ToString())).ToString();
                            pr_tax_amt = (double.Parse(pr_tax_amt) + double.Parse(r["sup_amt"].ToString())).ToString();
                            pr_tax_vat = (double.Parse(pr_tax_vat) + double.Parse(r["vat"].ToString())).ToString();
                        }

                        // The aggregate is written into output row 3 once the last input line is
                        // reached, with seq fixed at "4".
                        if (i == _mDtTable.Rows.Count - 1)
                        {
                            DataRow l_dr = l_dtETaxtable.Rows[3];
                            l_dr["seq"] = "4";
                            l_dr["dealdate"] = pr_sDT;

                            if (_mDtTable.Rows.Count -4 == 0)
                            {
                                l_dr["pname"] = pr_sIT;
                            }
                            else
                            {
                                l_dr["pname"] = string.Format("{0} 외 {1} 건", pr_sIT, (_mDtTable.Rows.Count - 4).ToString());                                
                            }
                            
                        
                            l_dr["pnorm"] = pr_sST;
                            l_dr["unit"] = pr_sRef;
                            l_dr["qty"] = pr_tax_qty;
                            l_dr["price"] = pr_tax_price;
                            l_dr["sup_amt"] = pr_tax_amt;
                            l_dr["vat"] = pr_tax_vat;

                            l_dr["remarks_d"] = remarksD;
                        }
                    }
                }
                // 일반 전자세금 계산서 인 경우 제한 없음
                else
                {
                    // Without the paper limit, each detail line fills the output row at the same
                    // index.
                    DataRow l_dr = l_dtETaxtable.Rows[i];

                    if (r["pname_trans"].ToString() == "")
                    {
                        remarksD = r["pname"].ToString();
                    }
                    else
                    {
                        remarksD = r["pname_trans"].ToString();
                    }

                    l_dr["seq"] = r["seq"].ToString();
                    l_dr["dealdate"] = Convert.ToDateTime(r["dealdate"].ToString()).ToString("yyyyMMdd");
                    l_dr["pname"] = remarksD;
                    l_dr["pnorm"] = r["pnorm"].ToString();
                    l_dr["unit"] = r["unit"].ToString();
                    l_dr["qty"] = r["qty"].ToString();
                    l_dr["price"] = r["price"].ToString();
                    l_dr["sup_amt"] = r["sup_amt"].ToString();
                    l_dr["vat"] = r["vat"].ToString();

                    l_dr["remarks_d"] = r["remarks_d"].ToString();
                }
            }

            return l_dtETaxtable;

        }


        /// <summary>
        /// 전자세금계산서 수정 발행
        /// </summary>
        /// <returns></returns>
        private bool ETaxChange_Send(DataTable _mDtTable)
        {
            // The change table is published without the multi flag. Only after it succeeds is the
            // automatic cancellation record saved through SaveAutoMinusTax.
            if (!ModETax_OpenNet.OPNET_PubLargeEbill_Case(_mDtTable, Owner))
            {
                return false;
            }


            if (m_sTaxCngReason == "01")
            {
                // For reason "01", the PC setting is compared with the string "True" and defaults
                // to "False". Only that exact value passes true to SaveAutoMinusTax; every other
                // reason passes false.
                if (GVar.ConfigPC.GetValue("세금계산서인쇄_기재사항정정매출등록", false.ToString()) == true.ToString())
                {
                    SaveAutoMinusTax(_mDtTable, Convert.ToBoolean(true));
                }
                else
                {
                    SaveAutoMinusTax(_mDtTable, Convert.ToBoolean(false));
                }
            }
            else
            {
                SaveAutoMinusTax(_mDtTable, Convert.ToBoolean(false));
            }

            return true;
        }

        #endregion

    }
}
