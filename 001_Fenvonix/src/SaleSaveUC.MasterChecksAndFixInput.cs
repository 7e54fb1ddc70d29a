/*
 * Decides whether a sale or buy slip may be changed, keeps the running summary rows and customer
 * balance in step with detail amounts, and fills or recalculates service-item detail rows when a
 * grid cell changes. CheckEditable runs a fixed chain of gates: permission, read-only, closing
 * date, past day, other office, issued tax invoice, issued receipt and date prompts. Each gate
 * shows a message and returns false at the first refusal. InputFix and UpdateDetail write amounts
 * into rows of m_dtTableDet, and UpdateDetail then validates and saves through m_dbDet.
 * AddSumGridSale pushes amount differences into m_dtTableSum and m_dtRowCust. State shared across
 * calls includes the m_isAsked prompt flags, m_oldSumMidx and m_cur_bal.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;

using ZalneVia;
using DevExpress.Xpf.Core;
using MjWpfControls;

namespace Fenvonix
{
    /// <summary>
    /// SaleSaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {
        /// <summary>
        /// Returns true only if every gate passes. _actionType 1 is checked as a delete and 2 skips
        /// the issued-tax-invoice gate; any other value is checked as an edit. With a null
        /// _dtRowMst, the deal date comes from the focused grid row and the slip is treated as new
        /// with midx -1. Some gates ask a yes/no question and then set an m_isAsked flag, so the
        /// question is not repeated while that flag stays true.
        /// </summary>
        private Boolean CheckEditable(DataRow _dtRowMst, Int32 _actionType, Boolean _changeReceiptState, bool _dbUpdateReceiptState)
        {
            Int32 myOfficeCode = GVar.LoginUser.OfficeCode;
            String actionStr;

            DateTime dealdate;
            bool isNewMaster;
            Int32 midx;

            if (_dtRowMst != null)
            {
                dealdate = (DateTime)_dtRowMst["dealdate"];
                isNewMaster = IsNewMaster(_dtRowMst);
                // A missing midx becomes -1. GetTaxIssuedType then returns NONE for it, and the
                // date prompts further down treat the row as unsaved (midx <= 0).
                midx = (_dtRowMst["midx"] == DBNull.Value) ? -1 : (Int32)_dtRowMst["midx"];
                
            }
            else
            {
                // Without a master row, the deal date is read from the focused grid row. That row
                // must be a DataRowView whose dealdate is not DBNull, or the cast throws.
                dealdate = (DateTime)((DataRowView)dataGrid1.GetFocusedRow())["dealdate"];
                isNewMaster = true;
                midx = -1;
            }
            
            // New masters need INPUT permission. Saved masters need DEL permission for a delete
            // and EDIT permission otherwise. actionStr only fills in the wording of later
            // messages.
            if (isNewMaster)
            {
                actionStr = "수정";
                if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.INPUT, false, true, true))
                {
                    return false;
                }
            }
            else
            {
                if (_actionType == 1)
                {
                    actionStr = "삭제";
                    if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.DEL, false, true, true))
                    {
                        return false;
                    }
                }
                else
                {
                    actionStr = "수정";
                    if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.EDIT, false, true, true))
                    {
                        return false;
                    }
                }
            }

            // The read-only check runs after the permission check, so a user lacking the
            // permission gets the CheckAuth refusal, not this message.
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation(String.Format("읽기전용 권한이므로 {0}을 할 수 없습니다.", actionStr), "");
                return false;
            }

            // IsClosedData returns false for a null row, so the no-row path never stops at the
            // closing-date gate.
            if (IsClosedData(_dtRowMst))
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.", "");
                return false;
            }

            // A deal date before today is refused unless the user holds the past-day permission.
            // Only the message text differs between SALE mode and the other modes.
            if (IsClosedPastDay(dealdate))
            {
                if (m_bizMode == BizMode.SALE)
                {
                    MsgBox.ShowInformation("과거일자 정비 자료를 수정/삭제할 권한이 없습니다.\n[과거일자 정비전표 수정삭제] 권한 부여시 가능합니다.", "");
                }
                else
                {
                    MsgBox.ShowInformation("과거일자 매입 자료를 수정/삭제할 권한이 없습니다.\n[과거일자 매입전표 수정삭제] 권한 부여시 가능합니다.", "");
                }

                return false;
            }

            // isNewMaster can only be false when _dtRowMst was given, so the ocode read below
            // always has a row. Non-admins are refused for another office's slip. Admins are asked
            // once, and a Yes sets m_isAsked[0].
            if (!isNewMaster)
            {
                // 타지점 작업이면 차단(옵션에 의해)
                if (((int)_dtRowMst["ocode"] != myOfficeCode))
                {
                    if (GVar.LoginUser.IsAdmin)
                    {
                        if (!m_isAsked[0])
                        {
                            if (MsgBox.ShowYesNo(String.Format("타사업장에서 처리한 내역입니다. 정말로 {0} 하시겠습니까?", actionStr), "", false) == MessageBoxResult.No)
                            {
                                return false;
                            }
                            m_isAsked[0] = true;
                        }
                    }
                    else
                    {
                        MsgBox.ShowInformation(String.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", actionStr), "");
                        return false;
                    }
                }
            }
            //portal 발행 된 마스터 라면 수정, 삭제 잠금
            TaxIssuedType ti = GetTaxIssuedType(midx);
            // Both partly and fully issued slips are blocked unless _actionType is 2. The config
            // lock is tested first, then the permission. For a delete, the user must also confirm
            // that only the slip, not the invoice, is removed.
            if (ti != TaxIssuedType.NONE && _actionType != 2)
            {
                if (GVar.ConfigDB.OptLockTaxedSale)
                {
                    MsgBox.ShowInformation("환경설정에 의해 (세금)계산서가 발행된 자료는 수정/삭제할 수 없습니다.\n(환경설정: [3-1. 전표]탭에 \"(세금)계산서 발행된 매입/정비자료의 수정/삭제 차단\" 설정)\"", "");
                                      
                    return false;
                }

                if (!GVar.Auth.GetValue("SaleSaveUC_TAXED_EDIT_SALE", AuthorityType.VIEW_OR_USE, false, true))
                {
                    MsgBox.ShowInformation("(세금)계산서 발행된 자료를 수정/삭제할 권한이 없습니다.", "");
                    return false;
                }

                if (_actionType == 1 && MsgBox.ShowYesNo("(세금)계산서가 발행 된 전표자료입니다.\n(세금)계산서는 따로 삭제 하셔야 됩니다.\n전표만 삭제하시겠습니까?", "", false) == MessageBoxResult.No)
                {

                    return false;
                }
            }

            //발행 마감 된 자료
            if (_dtRowMst != null && (bool)_dtRowMst["receipt_yn"] && m_bizMode == BizMode.SALE)
            {
                // For SALE slips whose receipt flag is set, the receipt-edit permission is
                // required even when _changeReceiptState is false.
                if (!GVar.Auth.GetValue("SaleSaveUC_CLOSED_EDIT", AuthorityType.VIEW_OR_USE, false, true))
                {
                    MsgBox.ShowInformation("명세서 발행 된 자료를 수정/삭제할 권한이 없습니다.", "");
                    return false;
                }

                // The config value defaults to "True" and is read with bool.Parse. When it is set
                // and the caller allows the change, the user confirms, and the row's receipt flag
                // and date are then cleared.
                if (_changeReceiptState && bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", "True")))
                {
                    if (MsgBox.ShowYesNo("명세서 발행 된 자료를 수정/삭제하면 [미발행]상태로 변경됩니다.\n정말 변경하시겠습니까?", "명세서 발행분 수정/삭제", true) == MessageBoxResult.No)
                        return false;

                    // dataRow에 바로 상태를 넣어주는 것이 아니라 GVar.Db에 바로 업데이트를 해주는 방식으로 상태를 업데이트 한다.
                    TableBase.ChangedAssign(_dtRowMst, "receipt_yn", false);
                    // receipt_date is cleared together with receipt_yn, so the row never keeps a
                    // receipt date while flagged as not issued.
                    TableBase.ChangedAssign(_dtRowMst, "receipt_date", DBNull.Value);

                    // With _dbUpdateReceiptState, receipt_yn is also written to the database at
                    // once through m_dbMst.UpdateField. A failed write aborts the check, but the
                    // row values set just above stay changed.
                    if (_dbUpdateReceiptState && !m_dbMst.UpdateField(_dtRowMst, "receipt_yn", true, false))
                    {
                        return false;
                    }

                    // Copies the master's receipt_yn into the detail rows with the same midx. For
                    // midx -1, no master row is found and nothing changes.
                    RefreshMastColumnInDetRows(midx, "receipt_yn");
                }
            }

            //자료등록 전 확인 2개 Default=False
            if (dealdate.Month != DateTime.Today.Month && m_cfgForm.GetValue("이번달자료등록확인", "False") == "True")
            {
                // Only the month number is compared, so a deal date in the current month of
                // another year passes without a question. The prompt appears for every unsaved row
                // (midx <= 0). For saved existing masters it appears only until m_isAsked[1] is
                // set. A master flagged new that has a positive midx gets no prompt.
                bool askEditingMonth = false;
                if (midx <= 0)
                {
                    askEditingMonth = true;
                }
                else if (!isNewMaster && !m_isAsked[1])
                {
                    askEditingMonth = true;
                }

                if (askEditingMonth)
                {
                    if (MsgBox.ShowYesNo("이번 달 자료가 아닙니다. 그래도, 등록하시겠습니까?", "", false) == MessageBoxResult.No)
                    {
                        return false;
                    }
                    m_isAsked[1] = true;
                }
            }

            // The whole DateTime value is compared with today's midnight. This prompt shares
            // m_isAsked[1] with the month prompt, so a Yes to either one suppresses both for saved
            // masters.
            if (dealdate != DateTime.Today && m_cfgForm.GetValue("오늘자료등록확인", "False") == "True")
            {
                bool askEditingToday = false;
                if (midx <= 0)
                {
                    askEditingToday = true;
                }
                else if (!isNewMaster && !m_isAsked[1])
                {
                    askEditingToday = true;
                }

                if (askEditingToday)
                {
                    if (MsgBox.ShowYesNo("오늘 자료가 아닙니다. 그래도, 등록하시겠습니까?", "", false) == MessageBoxResult.No)
                    {
                        return false;
                    }
                    m_isAsked[1] = true;
                }
            }

            return true;
        }

        #region 마스터 체크 관련 메서드
        /// <summary>
        /// A null row counts as new. Otherwise the is_new column is converted to Int64 and only the
        /// value 1 means new.
        /// </summary>
        private bool IsNewMaster(DataRow _dtRowMst)
        {
            if (_dtRowMst == null) return true;
            return Convert.ToInt64(_dtRowMst["is_new"])==1;
        }
        /// <summary>
        /// Looks up the master by primary key in m_dtTableMst. An empty table or a missing key
        /// returns false (not new), the opposite of the null case in the row overload. UpdateDetail
        /// uses this to decide whether detail logging is skipped.
        /// </summary>
        private bool IsNewMaster(int _midx)
        {
            if (m_dtTableMst == null || m_dtTableMst.Rows.Count == 0)
                return false;
            var dr = m_dtTableMst.Rows.Find(_midx);
            if (dr == null) return false;
            return Convert.ToInt64(dr["is_new"])==1;
        }
        /// <summary>
        /// Copies one column from the master row into every detail row with the same midx. If no
        /// master row is found, nothing changes.
        /// </summary>
        private void RefreshMastColumnInDetRows(int _midx, string _fieldName)
        {
            var drMst = m_dtTableMst.Rows.Find(_midx);
            if (drMst == null) return;
            foreach (DataRow dr in m_dtTableDet.Select(string.Format("midx = {0}", _midx)))
            {
                dr[_fieldName] = drMst[_fieldName];
            }
        }
        /// <summary>
        /// Classifies a saved slip by comparing how many of its detail lines carry a tax number
        /// with GetSeqCount. Product lines are queried from sale_d_prod on every call. With product
        /// lines, ALL_ISSUED needs both counts complete, NONE needs both counts zero, and anything
        /// else is PART_ISSUED. Example: 3 of 3 detail lines issued but 1 of 2 product lines issued
        /// gives PART_ISSUED.
        /// </summary>
        private TaxIssuedType GetTaxIssuedType(int _midx)
        {
            if (_midx <= 0) return TaxIssuedType.NONE;

            int seqCount = GetSeqCount(_midx);
            if (seqCount == 0) return TaxIssuedType.NONE;

            // Only detail rows of this midx with seq above 0 are counted. midx is an int, so the
            // filter text is just digits.
            int issuedCount = (int)m_dtTableDet.Compute("COUNT(taxno)", "midx = " + _midx.ToString() + " AND seq > 0");

            // 부품인지 검사해서
            DataTable dtProd = GVar.Db.GetDataTable(String.Format("SELECT * FROM sale_d_prod WHERE midx = {0}", _midx), true, false);
            if (dtProd != null && dtProd.Rows.Count > 0)
            {
                int prodCount = dtProd.Rows.Count;

                int prodIssuedCount = (int)dtProd.Compute("COUNT(taxno)", "midx = " + _midx.ToString() + " AND seq > 0 AND subseq > 0");
                if (prodCount == prodIssuedCount && issuedCount == seqCount)
                {
                    return TaxIssuedType.ALL_ISSUED;
                }
                else if (prodIssuedCount == 0 && issuedCount == 0)
                {
                    return TaxIssuedType.NONE;
                }
                else
                {
                    return TaxIssuedType.PART_ISSUED;
                }
            }
            else
            {
                // Without product lines the detail counts decide alone. For example, with seqCount
                // 3, an issuedCount of 3 gives ALL_ISSUED, 1 gives PART_ISSUED and 0 gives NONE.
                if (issuedCount == seqCount)
                {
                    return TaxIssuedType.ALL_ISSUED;
                }
                else if (issuedCount > 0)
                {
                    return TaxIssuedType.PART_ISSUED;
                }
                else
                {
                    return TaxIssuedType.NONE;
                }
            }
        }
        /// <summary>
        /// Only users without the past-day permission are restricted. Today is taken from
        /// DateTimeUtil.GetNetworkTimeSafe rather than the local clock. Any deal date earlier than
        /// that day's midnight counts as past, so every time of day on today still passes.
        /// </summary>
        private Boolean IsClosedPastDay(DateTime _dealdate)
        {
            if (!GVar.Auth.CheckAuth("SaleSaveUC_PastDay", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, false))
            {
                DateTime today = DateTimeUtil.GetNetworkTimeSafe(true).Date;

                if (DateTime.Compare(_dealdate, today) < 0) // 과거일자
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// A deal date on or before GVar.ConfigDB.LastClosingDate counts as closed, including an
        /// exact match. A null row is never closed.
        /// </summary>
        private Boolean IsClosedData(DataRow _dtRowMst)
        {
            if (_dtRowMst == null) return false;

            if (DateTime.Compare(((DateTime)_dtRowMst["dealdate"]), GVar.ConfigDB.LastClosingDate) <= 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// For an Added row, RejectChanges removes the row from the table. The grid list index is
        /// therefore read first, and a blank row is added back at that position, or at the end (-1)
        /// when the removed row was the last one. Rows in any other state just return to their
        /// original values.
        /// </summary>
        private void RowRejectChanges(DataRow dtRow, Int32 _rowHandle)
        {
            if (dtRow.RowState == DataRowState.Added)
            {
                int index = dataGrid1.GetListIndexByRowHandle(_rowHandle);
                if (index == m_dtTableDet.Rows.Count - 1) // 새로 추가된 Row
                {
                    index = -1;
                }

                dtRow.RejectChanges();

                dataGrid1.UnselectAll();
                AddNewRow(index);
                // After re-adding, focus moves forward when the row went to the end and backward
                // when it was inserted at its old position.
                if (index == -1)
                {
                    tableView1.MoveNextRow();
                }
                else
                {
                    tableView1.MovePrevRow();
                }
            }
            else
            {
                dtRow.RejectChanges();
            }
        }
        /// <summary>
        /// Updates the summary incrementally instead of recomputing it. The differences between
        /// freshly computed sums for this midx and the first summary row are added to every summary
        /// row and to the customer balance. When a different midx was summed before, it calls
        /// RefreshBalance and returns without touching the rows.
        /// </summary>
        private void AddSumGridSale(int _midx)
        {
            if (cmbHideSumType.SelectedIndex == 1) return; // 합계보기 숨김

            if (m_oldSumMidx != 0 && m_oldSumMidx != _midx) // 고객이 변경 되었을 경우 refresh
            {
                RefreshBalance();
                return;
            }

            string[] fields = new string[] { "sum_sup", "sum_vat", "sum_dc", "sum_tot", };

            double tmp;
            string field;

            string filter = string.Format("midx = {0}", _midx);

            var drSum = m_dtTableSum.Rows[0];

            // Slots 0 to 3 follow the order of fields. Slot 9 holds the total of tax_type 0 lines
            // and slot 8 holds the rest of the total.
            double[] savAmt = new double[fields.Length + 6];

            // Detail sums are taken only when m_dtTableDet has more than one row. Otherwise slots
            // 0 to 3 stay 0 before the product sums are added.
            if (m_dtTableDet.Rows.Count > 1)
            {
                savAmt[0] = GMod.ConvertDbToDouble(m_dtTableDet.Compute("SUM(sup_amt)", filter));
                savAmt[1] = GMod.ConvertDbToDouble(m_dtTableDet.Compute("SUM(vat)", filter));
                savAmt[2] = GMod.ConvertDbToDouble(m_dtTableDet.Compute("SUM(dc)", filter));
                savAmt[3] = GMod.ConvertDbToDouble(m_dtTableDet.Compute("SUM(tot_amt)", filter));
            }
            if (m_dtTableDetProd != null && m_dtTableDetProd.Rows.Count > 1)
            {
                savAmt[0] += GMod.ConvertDbToDouble(m_dtTableDetProd.Compute("SUM(sup_amt)", filter));
                savAmt[1] += GMod.ConvertDbToDouble(m_dtTableDetProd.Compute("SUM(vat)", filter));
                savAmt[2] += GMod.ConvertDbToDouble(m_dtTableDetProd.Compute("SUM(dc)", filter));
                savAmt[3] += GMod.ConvertDbToDouble(m_dtTableDetProd.Compute("SUM(tot_amt)", filter));
            }

            #region 최초 호출시에 drRow의 컬럼이 DbNull 이면, 0 으로 초기화 하는 부분

            // The first call finds the summary columns DBNull. Zeroing them lets the (double)
            // casts below succeed and makes the first difference equal the whole sum.
            if (drSum["sum_sup"] == DBNull.Value)
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    drSum[fields[i]] = 0;
                }

                drSum["sum_tot2"] = 0;
                drSum["sum_tot3"] = 0;
            }

            #endregion

            #region fields에 정의된 필드들을 돌며 합계값의 변동을 drSum에 대입하는 부분
            // drSum값을 (Det에서 계산값 - dr이 가지고 있던 값) 만큼 변동시킴. tmp의 양수가 지출증가, 음수가 수입증가.
            // 하여 마지막에 balncDbVal 만큼 잔액에도 더해 준다.
            double balncDbVal = 0;
            bool isChgOccur = false;
            for (int i = 0; i < fields.Length; i++)
            {
                field = fields[i];

                // Example: the summary row holds sum_tot 50000 and the details now sum to 62000.
                // tmp is then 12000, which is added to every summary row's sum_tot and kept as the
                // balance change.
                tmp = savAmt[i] - (double)drSum[field];
                if (tmp != 0)
                {
                    isChgOccur = true;
                    if (i == 3) // sum_tot // 잔액 변동량
                    {
                        balncDbVal = tmp;
                    }

                    for (int k = 0; k < m_dtTableSum.Rows.Count; k++)
                    {
                        // The loop stops at the first summary row whose field is DBNull, so that
                        // row and all rows after it are left unchanged.
                        if (m_dtTableSum.Rows[k][field] == DBNull.Value) break;
                        m_dtTableSum.Rows[k][field] = (double)(m_dtTableSum.Rows[k][field]) + tmp;
                    }
                }
            }
            // If none of the four main sums moved, the method returns here. The tot2 and tot3
            // rows, the balance and m_oldSumMidx are then left untouched.
            if (isChgOccur == false) return;
            #endregion

            // Remembers the first midx that produced a change. A later call with another midx
            // takes the RefreshBalance path at the top.
            if (m_oldSumMidx == 0)
            {
                m_oldSumMidx = _midx;
            }

            #region SUM_TOT3들  ==== 부가세 별도 합계
            // Only lines with tax_type 0 count toward sum_tot3. Product lines are added when their
            // table has any rows, not more than one.
            savAmt[9] = GMod.ConvertDbToDouble(m_dtTableDet.Compute("SUM(tot_amt)", filter + " AND tax_type = 0"));

            if (m_dtTableDetProd != null && m_dtTableDetProd.Rows.Count > 0)
                savAmt[9] += GMod.ConvertDbToDouble(m_dtTableDetProd.Compute("SUM(tot_amt)", filter + " AND tax_type = 0"));

            tmp = savAmt[9] - (double)drSum["sum_tot3"];
            if (tmp != 0)
            {
                for (int k = 0; k < m_dtTableSum.Rows.Count; k++)
                {
                    if (m_dtTableSum.Rows[k]["sum_tot3"] == DBNull.Value) break;
                    m_dtTableSum.Rows[k]["sum_tot3"] = (double)(m_dtTableSum.Rows[k]["sum_tot3"]) + tmp;
                }
            }
            #endregion

            #region SUM_TOT2들 ==== 부가세 내표 합계
            // sum_tot2 is derived, not summed. For example, a total of 62000 with 40000 in
            // tax_type 0 lines gives 22000.
            savAmt[8] = savAmt[3] - savAmt[9];

            tmp = savAmt[8] - (double)drSum["sum_tot2"];
            if (tmp != 0)
            {
                for (int k = 0; k < m_dtTableSum.Rows.Count; k++)
                {
                    if (m_dtTableSum.Rows[k]["sum_tot2"] == DBNull.Value) break;
                    m_dtTableSum.Rows[k]["sum_tot2"] = (double)(m_dtTableSum.Rows[k]["sum_tot2"]) + tmp;
                }
            }
            #endregion

            #region 잔액계산
            double newBalance;

            // The new balance is the stored cur_baln plus the sum_tot change. Math.Round with a
            // digit count uses banker's rounding, unlike the AwayFromZero rounding applied to
            // prices elsewhere.
            newBalance = GMod.ConvertDbToDouble(m_dtRowCust["cur_baln"]) + balncDbVal;
            newBalance = Math.Round(newBalance, GVar.ConfigDB.OptAmtDecNum);

            // Buy mode lowers m_cur_bal and the other modes raise it, so the sign follows the
            // business direction.
            if (m_bizMode == BizMode.BUY)
                m_cur_bal -= balncDbVal;
            else
                m_cur_bal += balncDbVal;

            if (cmbHideSumType.SelectedIndex != 1)
            {
                // For biztype "2" with the config on, both values are shown, for example
                // 112,000(3,500). Otherwise only the new balance is shown.
                if (m_dtRowCust["biztype"].ToString() == "2" && m_cfgForm.GetValue("현상계잔액보기", "False") == "True")
                {
                    txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", newBalance, m_cur_bal);
                }
                else
                {
                    txtBalance.Content = string.Format("{0:#,##0.#####}", newBalance);
                }
            }


            // Writing the balance back makes the next call add its change onto this value rather
            // than onto the old one.
            m_dtRowCust["cur_baln"] = newBalance;
            #endregion
        }

        #region Dosaving 관련 메서드
        #region 정비 관련 메서드
        /// <summary>
        /// Fills detail row _listindex (an index into m_dtTableDet.Rows, not a grid handle) from a
        /// service-item lookup row. It sets price, amounts, tax type, name and category, and clears
        /// completion and government-report fields. It may show notices but returns true in every
        /// case. Only MAIN_FIX and UNRELATED_FIX lines take the lookup price; other slip types keep
        /// price and all amounts at 0.
        /// </summary>
        bool InputFix(int _listindex, DataRow _fixFindedRow, bool _isActiveEditor)
        {
            DataRow drDet = m_dtTableDet.Rows[_listindex];

            // 매출 재고 전표코드
            int slipcode = (int)drDet[m_dbDet.KeyField2];

            // 전표일자와 운영점코드를 구한다.
            var dealdate = (DateTime)drDet["dealdate"];
            var ocode = (int)drDet["ocode"];

            // 거래처코드
            int ccode = GMod.ConvertToInt(m_dtRowCust["code"]);

            // 차량코드
            int carcode = fbCustomerCar.GetCodeToInt();

            // 부품코드
            int fcode = (int)_fixFindedRow["fcode"];

            // 단가
            double price = 0;

            // 단가
            FixSaleType slip_type = (FixSaleType)System.Convert.ToSByte(drDet["slip_type"]);
            if (slip_type == FixSaleType.MAIN_FIX || slip_type == FixSaleType.UNRELATED_FIX)
            {
                price = (double)_fixFindedRow["price"];
            }

            // 공급가(금액)
            double sup_amt = 0;

            // 부가세(금액)
            double vat = 0;

            // 전체 금액
            double tot_amt = 0;

            // 할인액
            double dc = 0;

            TaxType tax_type = (TaxType)System.Convert.ToSByte(_fixFindedRow["tax_type"]);
            TaxCalculateType taxToCalType = (TaxCalculateType)cmbVattype.SelectedIndex;

            if (price != 0)
            {

                // The price is rounded to OptAmtDecNum digits with midpoints away from zero. With
                // 0 digits, for example, 1250.5 becomes 1251.
                FnPrice.GetAmtVatTot(Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);

                bool isAuto;
                double allDiscount = FnPrice.GetFixAllDiscount(GVar.Db, m_bizMode, dealdate, ccode, fcode, Convert.ToDouble(txtDcRate.Text), price, tot_amt, out isAuto);
                // When the discount lookup reports isAuto, its result replaces the price and
                // amounts are recomputed with dc still 0. Otherwise the result is kept as a
                // discount amount and amounts are recomputed only when it is non-zero.
                if (isAuto)
                {
                    price = allDiscount;
                    FnPrice.GetAmtVatTot(Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                }
                else
                {
                    dc = allDiscount;
                    if (dc != 0)
                    {
                        FnPrice.GetAmtVatTot(Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                    }
                }
            }

            // The final price, possibly reduced by an automatic discount, is compared with the
            // lookup price. For slip types that take no price, price is 0, so any positive lookup
            // price triggers the notice.
            if (GVar.ConfigDB.OptLowPriceAlarm && m_bizMode == BizMode.SALE)
            {
                if (price < (double)_fixFindedRow["price"])
                {
                    MsgBox.ShowInformation(String.Format("입력하신 정비의 단가는 [{0}]보다 낮습니다.", "기본정비가"), "");
                }
            }

            /////////////////
            // 데이터 대입 부분
            drDet["fcode"] = fcode;

            drDet["fix_cate_code"] = _fixFindedRow["fix_cate_code"];

            // With an editor open, the name goes into the editor value instead of the row.
            if (_isActiveEditor)
            {
                dataGrid1.View.ActiveEditor.EditValue = _fixFindedRow["fname"];
            }
            else
            {
                drDet["fname"] = _fixFindedRow["fname"]; // 정비명(바꾼다고 되는 것은 아님)
            }

            drDet["fcomment"] = _fixFindedRow["fcomment"];

            // 비과세일 경우에는 (세금)계산서 부가세 계산 방법영향을 받지 않도록 함
            if (taxToCalType == TaxCalculateType.ZERO_TAX && tax_type == TaxType.NORMAL_TAX)
            {
                // When the slip-wide calculation type is ZERO_TAX, a NORMAL_TAX item is stored as
                // ZERO_TAX. All other combinations keep the item's own tax type.
                drDet["tax_type"] = TaxType.ZERO_TAX;
            }
            else
            {
                drDet["tax_type"] = _fixFindedRow["tax_type"];
            }

            drDet["price"] = price;
            drDet["sup_amt"] = sup_amt;
            drDet["vat"] = vat;
            drDet["dc"] = dc;
            drDet["tot_amt"] = tot_amt;

            // 거래처로 변경될 수 있으므로, 값 초기화
            drDet["completedate"] = DBNull.Value;
            // Completion date and the related flag are cleared because a newly chosen item starts
            // uncompleted.
            drDet["acdntat"] = false;

            // 국토부 건
            drDet["molit_yn"] = false;
            
            drDet["molit_imprmn_no"] = DBNull.Value;
            drDet["molit_resultcode"] = DBNull.Value;
            drDet["molit_resultdetail"] = DBNull.Value;
            drDet["molit_recept_upd_sn"] = DBNull.Value;
            drDet["molit_upd_code"] = DBNull.Value;
            drDet["molit_upd_reason"] = DBNull.Value;


            // The first-sale notice needs SALE mode, a non-zero fcode, the PC-level option, and a
            // positive result from m_dbDet.IsFirstSalesFix.
            if (m_bizMode == BizMode.SALE && fcode != 0 && GVar.ConfigPC.GetValue("정비시첫거래정비알림", "False") == "True"
                && m_dbDet.IsFirstSalesFix(ccode, fcode)
                )
            {
                MsgBox.ShowInformation("해당 거래처에 처음 거래되는 정비입니다.\n"
                    + String.Format("정비명: {0}\n\n", _fixFindedRow["fcomment"])
                    + String.Format("※ 이 메시지를 숨기고 싶을 경우 [기초등록]-[환경설정]의 [{0}]탭에 있는 [{1}]의 체크를 해제하세요.", "3-1. 전표", "정비등록시 첫거래 정비일 경우 알림"), "");

            }
            //same_fix_check
            if (m_cfgForm.GetValue("정비중복알림", "False") == "True" && m_dtTableDet.Rows.Count >= 2 && fcode > 0)
            {
                // The duplicate check runs only for rows that already have a midx. It looks for
                // another row of the same slip (different seq) with the same fcode.
                if (drDet["midx"] != DBNull.Value)
                {
                    int _midx = (int)drDet["midx"];
                    if (m_dtTableDet.Select(String.Format("fcode = {0} AND midx = {1} and seq <> {2}", fcode, _midx, drDet["seq"])).Length >= 1)
                    {
                        MsgBox.ShowInformation(String.Format("중복된 정비이 있습니다.\n중복정비: {0}", _fixFindedRow["name"]), "");
                    }
                }
            }
            // The option defaults to "True", so category names are filled unless the option is
            // switched off.
            if (m_cfgForm.GetValue("전표분류명표기", "True") == "True")
            {
                LoadFixCategory(drDet);
            }
            return true;
        }

        /// <summary>
        /// Copies the three category name columns from the first m_dtFixCategory row whose code
        /// matches. With no match, the row keeps its old names.
        /// </summary>
        private void LoadFixCategory(DataRow _dr)
        {
            DataRow[] cateRows = m_dtFixCategory.Select(" code = " + _dr["fix_cate_code"].ToString());

            if (cateRows.Length == 0) return;

            _dr["fclassnm1"] = cateRows[0]["fclassnm1"];
            _dr["fclassnm2"] = cateRows[0]["fclassnm2"];
            _dr["fclassnm3"] = cateRows[0]["fclassnm3"];
        }
        #endregion
        /// <summary>
        /// Saves one edited detail row after a cell change. It checks EDIT permission, recalculates
        /// according to the changed column, validates and writes through m_dbDet. When the total or
        /// supply amount moved, it clicks the sum refresh button. It returns false on any refusal,
        /// in which case the edited value stays in the row unsaved.
        /// </summary>
        bool UpdateDetail(DataRow _dtRow, string _fieldName)
        {
            if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.EDIT, false, true, true))
            {
                return false;
            }

            DataRow newMstRow = null;
            if (_dtRow["midx"] != DBNull.Value)
            {
                newMstRow = m_dtTableMst.Rows.Find(_dtRow["midx"]);

                // Logging is skipped for details of a master still flagged new. Detail rows
                // without a midx also skip logging.
                m_dbDet.IsSkipLog = IsNewMaster((int)_dtRow["midx"]);
            }
            else
            {
                m_dbDet.IsSkipLog = true;
            }

            // IsMdiActiveYn is a one-shot override: it forces logging for this save and is cleared
            // at once.
            if (m_dbDet.IsSkipLog && IsMdiActiveYn)
            {
                m_dbDet.IsSkipLog = false;
                IsMdiActiveYn = false;
            }

            // The Original version is read here, so the row must have one. A row that is still
            // Added has no Original version and this read throws.
            int fcodeOrigin = (int)_dtRow["fcode", DataRowVersion.Original];
            var amtOrigin = (double)_dtRow["tot_amt", DataRowVersion.Original];
            var amtOriginSup = (double)_dtRow["sup_amt", DataRowVersion.Original];

            _dtRow["data_updater"] = GVar.LoginUser.UserCode; // 최종 수정인

            if (_fieldName != null)
            {
                #region 상태
                // A null _fieldName skips all recalculation and goes straight to validation and
                // save.
                switch (_fieldName)
                {
                    // Slip type and completion date are linked. Choosing UNRELATED_FIX stamps the
                    // local current time as the completion date, and entering a completion date
                    // forces UNRELATED_FIX.
                    case "slip_type":
                        {
                            // 현금가는 완납일자 잠김처리
                            if (Convert.ToSByte(_dtRow["slip_type"]) == (sbyte)FixSaleType.UNRELATED_FIX)
                            {
                                _dtRow["completedate"] = DateTime.Now;
                            }
                            break;
                        }
                    case "completedate":
                        {
                            if (_dtRow["completedate"] != DBNull.Value)
                            {
                                _dtRow["slip_type"] = (sbyte)FixSaleType.UNRELATED_FIX;
                            }
                            break;
                        }
                    // A price edit and a calculation-type change share one path. The tax type is
                    // first aligned with the slip-wide calculation type: NORMAL becomes ZERO under
                    // ZERO_TAX, and a ZERO set that way goes back to tax_type_origin otherwise.
                    // Then all amounts are recomputed from the price.
                    case "price":
                    case "c.vattype":
                        {
                            TaxType tax_type = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                            TaxType tax_type_ORIGIN = (TaxType)Convert.ToSByte(_dtRow["tax_type_origin"]);


                            if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX)
                            {
                                if (tax_type == TaxType.NORMAL_TAX)
                                {
                                    _dtRow["tax_type"] = TaxType.ZERO_TAX;
                                }
                            }
                            else if (tax_type == TaxType.ZERO_TAX && tax_type_ORIGIN != TaxType.ZERO_TAX)
                            {
                                _dtRow["tax_type"] = tax_type_ORIGIN;
                            }

                            FixCellValueChanged_Price(_dtRow, _fieldName);
                            break;
                        }
                    // Amounts are recomputed when the previous raw tax type was 1 or the new one
                    // is NORMAL_TAX. Other changes keep the current amounts.
                    case "tax_type":
                        {
                            sbyte taxTypeBefore = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                            TaxType tax_type = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                            bool needRecalc = false;

                            if (taxTypeBefore == 1)
                            {
                                needRecalc = true;
                            }
                            else if (tax_type == TaxType.NORMAL_TAX)
                            {
                                needRecalc = true;
                            }

                            if (needRecalc)
                            {
                                FixCellValueChanged_Price(_dtRow, _fieldName);
                            }
                            break;
                        }
                    // A refusal from the amount, VAT or total handlers returns before validation
                    // and save.
                    case "sup_amt":
                        {
                            if (!FixCellValueChanged_Amount(_dtRow)) return false;
                            break;
                        }
                    case "vat":
                        {
                            if (!CellValueChanged_Vat(_dtRow)) return false;
                            break;
                        }
                    case "dc":
                        {
                            FixCellValueChanged_DC(_dtRow);
                            break;
                        }
                    case "tot_amt":
                        {
                            if (!FixCellValueChanged_Total(_dtRow)) return false;
                            break;
                        }
                }
                #endregion
            }
            // Both differences are taken after the handlers ran, against the Original values read
            // before them.
            var diff = (double)_dtRow["tot_amt"] - amtOrigin;
            var diffSup = (double)_dtRow["sup_amt"] - amtOriginSup;
            var balanc = (double)m_dtRowCust["cur_baln"];

            // Shows the validator's own message when it gives one, otherwise a generic error text.
            if (!m_dbDet.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (m_dbDet.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!"); // 미 처리 예외
                }
                return false;
            }

            // newMstRow stays null when the detail has no midx.
            if (!m_dbDet.UpdateRow(_dtRow, newMstRow, true, DataInputPath.BASIC))
            {
                return false;
            }
            // Example: tot_amt changing from 11000 to 13200 gives diff 2200, so the refresh
            // button's click handler runs. An edit that leaves both amounts unchanged does not
            // refresh.
            if (diff != 0 || diffSup != 0)
            {
                ControlsUtil.PerformClick(btnRefreshSum);
            }
            return true;
        }
        #endregion

        #region 그리드 셀 값 변경시 동작

        #region 정비명 
        /// <summary>
        /// Loads m_fixFindedTable with the preset codes that match _fcode and have at least one
        /// detail row. It returns true when one or more rows come back; otherwise it shows an error
        /// with the code.
        /// </summary>
        bool GetFixFindWindowResult(DataRow _dtRow, int _fcode)
        {
            var dealdate = (DateTime)_dtRow["dealdate"];

            string query;
            query = "SELECT m.code";
            query += " FROM fix_preset_m m";
            query += " INNER JOIN fix_preset_d d ON m.code = d.fcode";
            query += string.Format(" WHERE m.code = {0}", _fcode);

            m_fixFindedTable = GVar.Db.GetDataTable(query, true, false);

            if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                MsgBox.ShowInformation(String.Format("부품 정보를 구하는 도중에 오류가 발생했습니다. (부품코드:{0})", _fcode), "");
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Recomputes supply, VAT, discount and total from the row's price. A zero price sets all
        /// four amounts to 0. It returns true in every case.
        /// </summary>
        bool FixCellValueChanged_Price(DataRow _dtRow, string _columnName)
        {
            var ocode = GVar.LoginUser.OfficeCode;

            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;
            double dc = 0;

            var dealdate = (DateTime)_dtRow["dealdate"];
            double price = (double)_dtRow["price"];

            if (price != 0)
            {
                int iCcode = m_ccode;
                int fcode = (int)_dtRow["fcode"];
                double priceForCal = 0;
                
                priceForCal = Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);

                TaxType tax_type = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxToCalType = (TaxCalculateType)cmbVattype.SelectedIndex;

                FnPrice.GetAmtVatTot(priceForCal, tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);
                bool isAuto;
                double allDiscount = FnPrice.GetFixAllDiscount(GVar.Db, m_bizMode, dealdate, iCcode, fcode, Convert.ToDouble(txtDcRate.Text), price, tot_amt, out isAuto);
                // An automatic discount is applied only when the price column itself was edited,
                // the discount is above 0 and the user agrees. The new price is then written to
                // the row and amounts are recomputed with BizMode.BOTH.
                if (isAuto)
                {
                    string str = "할인금액이 존재합니다. 할인 적용하시겠습니까?";
                    if (_columnName == "price")
                    {
                        if (allDiscount > 0 && MsgBox.ShowYesNo(str, "할인적용", false) == MessageBoxResult.Yes)
                        {
                            price = allDiscount;
                            priceForCal = Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                            FnPrice.GetAmtVatTot(priceForCal, tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, 0, BizMode.BOTH);
                            _dtRow["price"] = price;
                        }
                    }
                }
                else
                {
                    // A non-automatic result is taken as a discount amount. When it is 0, the
                    // amounts from the first calculation stand.
                    dc = allDiscount;
                    if (dc != 0)
                    {
                        FnPrice.GetAmtVatTot(priceForCal, tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                    }
                }
            }
            // If an automatic discount was declined or not offered, the amounts from the first
            // calculation, with dc 0, are written.
            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["dc"] = dc;
            _dtRow["tot_amt"] = tot_amt;

            return true;
        }

        #region 공급가 ,부가세 , 합계 셀 값 변경시 동작
        /// <summary>
        /// 공급가금액이 변경될 경우 호출되는 메서드
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        bool FixCellValueChanged_Amount(DataRow _dtRow)
        {
            // The form option blocks supply edits for everyone, including admins.
            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;

            // 부품
            if (m_cfgForm.GetValue("부가세_공급가액잠금", "False") == "True")
            {
                MsgBox.ShowInformation("공급가액은 직접 수정할 수 없습니다.", "");
                return false;
            }

            // 부품에서 price가 0이면 변경하는 공급가에 맞춰서 부가세를 재계산
            if ((double)_dtRow["price"] == 0)
            {
                // With a zero price, the typed supply amount becomes the price and the amounts are
                // rebuilt from it. For example, typing 10000 sets price 10000, and GetAmtVatTot
                // then derives supply, VAT and total under the current tax settings.
                TaxType tax_type = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxToCalType = (TaxCalculateType)cmbVattype.SelectedIndex;

                double _sup = (double)_dtRow["sup_amt"];
                FnPrice.GetAmtVatTot(_sup, tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);

                _dtRow["price"] = _sup;
                _dtRow["sup_amt"] = sup_amt;
                _dtRow["vat"] = vat;
                _dtRow["tot_amt"] = tot_amt;
            }
            else
            {
                // The global amount lock applies only in this non-zero-price branch, only in SALE
                // mode and only to non-admins.
                if (m_bizMode == BizMode.SALE && GVar.ConfigDB.OptLockAmount && GVar.LoginUser.IsAdmin==false)
                {
                    MsgBox.ShowInformation("공급가액, 부가세는 직접 입력할 수 없습니다.\n※ 환경설정 > 3-1. 전표 > 공통 설정 > [공급가액, 부가세 직접 입력 차단]에서 설정가능합니다.", "");
                    return false;
                }

                sup_amt = (double)_dtRow["sup_amt"];
                vat = (double)_dtRow["vat"];
                // Only the total is derived here; the VAT stays as entered. For example, supply
                // 10000 with VAT 1000 gives 11000.
                tot_amt = sup_amt + vat;

                _dtRow["tot_amt"] = tot_amt;
            }

            return true;
        }

        /// <summary>
        /// 부가세가 변경될 경우 호출되는 메서드
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        bool CellValueChanged_Vat(DataRow _dtRow)
        {
            // The global lock for non-admin SALE users is checked first, then the form option that
            // blocks everyone.
            if (m_bizMode == BizMode.SALE && GVar.ConfigDB.OptLockAmount && GVar.LoginUser.IsAdmin==false)
            {
                MsgBox.ShowInformation("공급가액, 부가세는 직접 입력할 수 없습니다.\n※ 환경설정 > 3-1. 전표 > 공통 설정 > [공급가액, 부가세 직접 입력 차단]에서 설정가능합니다.", "");
                return false;
            }

            if (m_cfgForm.GetValue("부가세_공급가액잠금", "False") == "True")
            {
                MsgBox.ShowInformation("부가세는 직접 수정할 수 없습니다.", "");
                return false;
            }

            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;

            sup_amt = (double)_dtRow["sup_amt"];
            vat = (double)_dtRow["vat"];
            // The total is rebuilt from the kept supply amount and the new VAT. For example,
            // supply 10000 with VAT 1200 gives 11200.
            tot_amt = sup_amt + vat;

            _dtRow["tot_amt"] = tot_amt;

            return true;
        }

        /// <summary>
        /// Recomputes supply, VAT and total from the rounded price and the entered discount, and
        /// leaves the discount itself as typed. It returns true in every case, and UpdateDetail
        /// ignores the result.
        /// </summary>
        bool FixCellValueChanged_DC(DataRow _dtRow)
        {
            TaxType tax_type = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType taxToCalType = (TaxCalculateType)cmbVattype.SelectedIndex;

            double price = (double)_dtRow["price"];
            double dc = (double)_dtRow["dc"];

            double sup_amt, vat, tot_amt;
            FnPrice.GetAmtVatTot(Math.Round(price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), tax_type, taxToCalType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);

            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot_amt;

            return true;
        }
        #endregion
        #endregion
    }
}
