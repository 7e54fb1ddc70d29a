/*
 * Handles editing of a slip grid that joins master rows in m_dtTableMst, keyed by midx, with
 * detail rows in m_dtTableDet, keyed by midx and seq. Field changes go from UpdateMasterRows or
 * UpdateMasterSelectedRows into UpdateMaster, which first runs CheckEditable's chain of
 * permission, closing, office, tax-invoice and receipt checks, then saves the single field through
 * m_dbMst and logs a dealdate change once per detail row. DeleteDetail checks each selected
 * master, deletes detail rows one at a time in the database and the local table, writes delete
 * logs, and refreshes master timestamps and sums. AddNewRow takes its date, midx, office and
 * warehouse from the neighbouring row and the form settings. The grid cell handlers keep dealdate
 * edits inside the cell's month and resolve warehouse names through a find window.
 */
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class BuySaveUC : MdiChildCommon
    {
        /// <summary>
        /// Applies one field value to each listed master. A midx with no master row, or whose
        /// master has no detail seqs, is skipped. A null _value leaves the row's data as it is, but
        /// an existing master is still passed to UpdateMaster. New masters only get the in-memory
        /// change. It returns false only when the array itself is null, so a refusal from
        /// UpdateMaster for one row does not stop the loop or change the result.
        /// </summary>
        private bool UpdateMasterRows(int[] _midxs, string _fieldName, object _value)
        {
            if (_midxs == null)
                return false;

            for (int i = 0; i < _midxs.Length; i++)
            {
                DataRow dtRowMst = m_dtTableMst.Rows.Find(_midxs[i]);

                if (dtRowMst == null || GetSeqCount(_midxs[i]) == 0)
                    continue;

                if (_value != null)
                    DbObject.TableBase.ChangedAssign(dtRowMst, _fieldName, _value);

                if (IsNewMaster(dtRowMst) == false)
                    UpdateMaster(_fieldName, dtRowMst);
            }

            return true;
        }

        /// <summary>
        /// Does the same work as UpdateMasterRows, but takes its midx list from
        /// GetMidxsSelectedRows. It returns false only when that call yields null.
        /// </summary>
        private bool UpdateMasterSelectedRows(string _fieldName, object _value)
        {
            int[] midxs = GetMidxsSelectedRows();

            if (midxs == null)
                return false;

            for (int i = 0; i < midxs.Length; i++)
            {
                DataRow dtRowMst = m_dtTableMst.Rows.Find(midxs[i]);

                if (dtRowMst == null || GetSeqCount(midxs[i]) == 0)
                    continue;

                if (_value != null)
                    DbObject.TableBase.ChangedAssign(dtRowMst, _fieldName, _value);

                if (IsNewMaster(dtRowMst) == false)
                    UpdateMaster(_fieldName, dtRowMst);
            }

            return true;
        }

        /// <summary>
        /// Rows.Find looks the midx up through the table's primary key. The method returns false
        /// while no master table is loaded.
        /// </summary>
        public bool IsExistMidx(int _midx)
        {
            if (m_dtTableMst == null)
                return false;

            return m_dtTableMst.Rows.Find(_midx) != null;
        }

        /// <summary>
        /// Saves one master field, and the order of steps matters. The edit gate runs first, except
        /// for a timestamp-only update. Updater stamps come next, then validation in EDIT mode, a
        /// dealdate snapshot, the field save, an optional reset of the receipt state, and finally
        /// the dealdate change logs. Any false return stops the remaining steps. Fields that were
        /// already saved stay saved.
        /// </summary>
        private bool UpdateMaster(string _fieldName, DataRow _dtRowMst)
        {
            // 자동입력된 작업시간은 수정불가
            // 통계표에서 작업시간을 수정한경우 수정불가
            // -> 작업시간뿐 아니라 자동입력필드는 모두 수정불가처리
            if (_fieldName != "data_updated" && CheckEditable(_dtRowMst, 0, true, false) == false)
                return false;

            // The updater code and name are set before validation and before UpdateField, so the
            // saved row carries the current login user.
            DbObject.TableBase.ChangedAssign(_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            DbObject.TableBase.ChangedAssign(_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            // 작업시간이 수정될 경우 -> ChangedAssign가 true면 Update
            // 작업시간이 수정되지 않을 경우(이미 같은 시간) : false를 반환하니 바로 리턴
            if (_fieldName == "data_updated" && (DbObject.TableBase.ChangedAssign(_dtRowMst, "data_updated", DateTime.Now) == false))
                return true;

            // If validation fails, the table's last error text is shown, or a generic message when
            // that text is empty, and nothing is written.
            if (m_dbMst.IsValidInput(SaveMode.EDIT, _dtRowMst) == false)
            {
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");

                return false;
            }

            // isDealdateChanged stays false unless the edited field is dealdate. In that case
            // dtTableMstDummy holds a one-row copy of the master that the log loop further down
            // reads.
            bool isDealdateChanged = false;
            DataTable dtTableMstDummy = null;

            // The snapshot is taken for masters that already exist, or for those whose receipt has
            // been issued, and only when dealdate is the field being edited.
            if (IsNewMaster(_dtRowMst) == false || (bool)_dtRowMst["receipt_yn"])
            {
                if (_fieldName == "dealdate")
                {
                    isDealdateChanged = true;
                    // Clone copies only the schema. ImportRow then copies this row, including its
                    // row state and value versions, before UpdateField runs, so the copy reflects
                    // the row as it was before the save.
                    dtTableMstDummy = m_dtTableMst.Clone();
                    dtTableMstDummy.ImportRow(_dtRowMst);
                }
            }

            // Only the one named field is written here. A failure returns false before the receipt
            // reset and before any logging.
            if (m_dbMst.UpdateField(_dtRowMst, _fieldName) == false)
                return false;

            // The config key 발행건수정시미발행 defaults to "True". While it is on, any save other than a
            // timestamp-only one puts the master back to unissued: receipt_yn becomes false,
            // receipt_date is cleared, and receipt_yn is saved separately.
            if (bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", "True")) && _fieldName != "data_updated")
            {
                DbObject.TableBase.ChangedAssign(_dtRowMst, "receipt_yn", false);
                DbObject.TableBase.ChangedAssign(_dtRowMst, "receipt_date", DBNull.Value);

                if (m_dbMst.UpdateField(_dtRowMst, "receipt_yn") == false)
                    return false;

                RefreshMastColumnInDetRows((int)_dtRowMst["midx"], "receipt_yn");
            }

            // inoutcomes_real로그 수정
            if (isDealdateChanged)
            {
                // Only detail rows of this midx with seq greater than 0 get an update log. The
                // Select filter is built by formatting the midx value into the expression text.
                if (m_dtTableDet.Rows.Count > 0)
                {
                    DataRow[] rowsDet = m_dtTableDet.Select(string.Format("midx = {0} AND seq > 0", _dtRowMst["midx"]));
                    ProgressDialog progressDialog = null;

                    if (rowsDet.Length > 0)
                    {
                        // A progress dialog is shown only when there is at least one row to log.
                        // It advances once per row and closes after the loop.
                        progressDialog = new ProgressDialog();
                        progressDialog.Show(Owner, "수정 로그 기록중...", rowsDet.Length);
                    }

                    // Each log call receives the snapshot row taken before the save, together with
                    // the detail row. dtTableMstDummy is always set on this path, because
                    // isDealdateChanged is true only where the snapshot was made.
                    for (int i = 0; i < rowsDet.Length; i++)
                    {
                        //[2012-05-11] 로그 midx 수정시 midx 추가 
                        m_dbDet.WriteUpdatedLog(dtTableMstDummy.Rows[0], rowsDet[i], -1, DataInputPath.BASIC);
                        if (progressDialog != null)
                            progressDialog.Increase();
                    }

                    if (progressDialog != null)
                        progressDialog.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Runs CheckEditable for the masters behind the selected grid rows and returns false at
        /// the first refusal. Rows without a midx are skipped. midxSelected remembers only the
        /// previous midx, so a selection with midx 5, 5, 7, 5 checks 5, then 7, then 5 again. The
        /// m_isAsked flags keep most confirmations from being asked twice.
        /// </summary>
        private bool CheckEditableSelectedRows(int _actionType, bool _changeReceiptState, bool _dbUpdateReceiptState)
        {
            var midxSelected = -1;

            foreach (var handle in dataGrid1.GetSelectedRowHandles())
            {
                var row = (DataRowView)dataGrid1.GetRow(handle);

                if (row["midx"] == DBNull.Value)
                    continue;

                var thisMidx = (int)row["midx"];

                if (midxSelected != thisMidx)
                {
                    var dtRowMst = m_dtTableMst.Rows.Find(thisMidx);
                    if (dtRowMst != null && CheckEditable(dtRowMst, _actionType, _changeReceiptState, _dbUpdateReceiptState) == false)
                        return false;

                    midxSelected = thisMidx;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the gates in a fixed order, and each one either returns false after a message or
        /// passes: authority, read-only, closed data, closed past day, other office, tax invoice,
        /// issued receipt, month check, day check. _actionType 1 means delete and changes the
        /// wording. 2 skips the tax-invoice block. UpdateMaster passes 0.
        /// </summary>
        private bool CheckEditable(DataRow _dtRowMst, int _actionType, bool _changeReceiptState, bool _dbUpdateReceiptState)
        {
            int office = GVar.LoginUser.OfficeCode;
            string act = "수정";

            bool isNewMst;
            DateTime dealdate;
            int midx;

            // With a master row, the date, new-master state and midx come from it, and midx is -1
            // when empty. Without one, dealdate comes from the grid's focused row, the slip is
            // treated as new, and midx is -1.
            if (_dtRowMst != null)
            {
                dealdate = (DateTime)_dtRowMst["dealdate"];

                if (m_bizMode == BizMode.SALE)
                {
                    if (GVar.Db.DbUser == "demo_admin" || GVar.Db.DbUser == "demo_user")
                    {
                        int printCnt = int.Parse(_dtRowMst["receipt_print_cnt"].ToString());
                    }
                }
                isNewMst = IsNewMaster(_dtRowMst);
                midx = (_dtRowMst["midx"] == DBNull.Value) ? -1 : (int)_dtRowMst["midx"];
            }
            else
            {
                DataRowView dtRowView = (DataRowView)dataGrid1.GetFocusedRow();

                if (_dtRowMst != null && m_bizMode == BizMode.SALE)
                {
                    if (GVar.Db.DbUser == "demo_admin" || GVar.Db.DbUser == "demo_user")
                    {
                        int printCnt = int.Parse(_dtRowMst["receipt_print_cnt"].ToString());
                    }
                }
                dealdate = (DateTime)dtRowView["dealdate"];
                isNewMst = true;
                midx = -1;
            }

            // The authority type follows the case. A new master needs INPUT, action 1 needs DEL,
            // and anything else needs EDIT. Each check uses the "SaleSaveUC" form key with the biz
            // mode name.
            if (isNewMst)
            {
                if (GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), DbObject.AuthorityType.INPUT, false, true) == false)
                    return false;
            }
            else if (_actionType == 1)
            {
                if (GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), DbObject.AuthorityType.DEL, false, true) == false)
                    return false;
                act = "삭제";
            }
            else
            {
                if (GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), DbObject.AuthorityType.EDIT, false, true) == false)
                    return false;
            }

            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation($"읽기전용 권한이므로 {act}을 할 수 없습니다.");
                return false;
            }

            // IsClosedData receives _dtRowMst as given, which is null on the focused-row path.
            if (IsClosedData(_dtRowMst))
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.");
                return false;
            }

            // The refusal text differs by biz mode: SALE mode names maintenance slips, and the
            // other mode names purchase slips.
            if (IsClosedPastDay(dealdate))
            {
                if (m_bizMode == BizMode.SALE)
                    MsgBox.ShowInformation("과거일자 정비 자료를 수정/삭제할 권한이 없습니다.\n[과거일자 정비전표 수정삭제] 권한 부여시 가능합니다.");
                else
                    MsgBox.ShowInformation("과거일자 매입 자료를 수정/삭제할 권한이 없습니다.\n[과거일자 매입전표 수정삭제] 권한 부여시 가능합니다.");

                return false;
            }

            // A master saved by another office needs confirmation from an admin, and is refused
            // outright for other users. Once an admin answers Yes, m_isAsked[0] stays set on this
            // form, so later calls skip the prompt.
            if (isNewMst == false && (int)_dtRowMst["ocode"] != office)
            {
                if (GVar.LoginUser.IsAdmin)
                {
                    if (m_isAsked[0] == false)
                    {
                        if (MsgBox.ShowYesNo(string.Format("타사업장에서 처리한 내역입니다. 정말로 {0} 하시겠습니까?", act), "", false) == MessageBoxResult.No)
                            return false;

                        m_isAsked[0] = true;
                    }
                }
                else
                {
                    MsgBox.ShowInformation($"타사업장에서 처리한 내역은 {act} 할 수 없습니다!");
                    return false;
                }
            }

            //세금계산서 수정 및 삭제 불가
            if (GetTaxIssuedType(midx) != 0)
            {
                // 영업권한 설정(발행된)
                if (_actionType != 2)
                {
                    // config Exclusive FORM setting
                    if (GVar.ConfigDB.OptLockTaxedSale)
                    {
                        // When OptLockTaxedSale is on, rows with an issued tax invoice are refused
                        // for every action except 2, whatever rights the user holds.
                        MsgBox.ShowInformation("환경설정에 의해 (세금)계산서가 발행된 자료는 수정/삭제할 수 없습니다.\n(환경설정: [3-1. 전표]탭에 \"(세금)계산서 발행된 매입/정비자료의 수정/삭제 차단\" 설정)\"");
                        return false;
                    }
                    else
                    {
                        // Without the lock, the user needs the SaleSaveUC_TAXED_EDIT_SALE right. A
                        // delete also asks for confirmation, because only the slip is removed and
                        // the invoice must be deleted separately.
                        if (GVar.Auth.GetValue("SaleSaveUC_TAXED_EDIT_SALE", DbObject.AuthorityType.VIEW_OR_USE) == false)
                        {
                            MsgBox.ShowInformation("(세금)계산서 발행된 자료를 수정/삭제할 권한이 없습니다.");
                            return false;
                        }

                        if (_actionType == 1)
                        {
                            if (MsgBox.ShowYesNo("(세금)계산서가 발행 된 전표자료입니다.\n(세금)계산서는 따로 삭제 하셔야 됩니다.\n전표만 삭제하시겠습니까?", "", false) == MessageBoxResult.No)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Receipt checks apply only in SALE mode to a master whose receipt_yn is true. The
            // user first needs the SaleSaveUC_CLOSED_EDIT right.
            if (_dtRowMst != null && (bool)_dtRowMst["receipt_yn"] && m_bizMode == BizMode.SALE)
            {
                if (GVar.Auth.GetValue("SaleSaveUC_CLOSED_EDIT", DbObject.AuthorityType.VIEW_OR_USE) == false)
                {
                    MsgBox.ShowInformation("명세서 발행 된 자료를 수정/삭제할 권한이 없습니다.");
                    return false;
                }

                // When the caller allows it and 발행건수정시미발행 is on, the user confirms, and the master
                // is then set back to unissued in memory.
                if (_changeReceiptState && bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", "True")))
                {
                    if (MsgBox.ShowYesNo("명세서 발행 된 자료를 수정/삭제하면 [미발행]상태로 변경됩니다.\n정말 변경하시겠습니까?", "명세서 발행분 수정/삭제", true) == MessageBoxResult.No)
                        return false;

                    DbObject.TableBase.ChangedAssign(_dtRowMst, "receipt_yn", false);
                    DbObject.TableBase.ChangedAssign(_dtRowMst, "receipt_date", DBNull.Value);

                    // The short-circuit means UpdateField runs only when _dbUpdateReceiptState is
                    // true. Otherwise the change stays in the DataRow for a later save.
                    if (_dbUpdateReceiptState && m_dbMst.UpdateField(_dtRowMst, "receipt_yn") == false)
                        return false;

                    RefreshMastColumnInDetRows(midx, "receipt_yn");
                }
            }

            // This check applies when dealdate falls in a different month or year from today and
            // the form key 이번달자료등록확인 is "True". New masters (midx <= 0) are asked every time.
            // Existing ones are asked only until m_isAsked[1] is set.
            if (dealdate.Month != DateTime.Today.Month || dealdate.Year != DateTime.Today.Year)
            {
                if (m_cfgForm.GetValue("이번달자료등록확인", "False") == "True")
                {
                    bool isNeedCheck = false;

                    if (midx <= 0)
                        isNeedCheck = true;
                    else if (isNewMst == false && m_isAsked[1] == false)
                        isNeedCheck = true;

                    if (isNeedCheck)
                    {
                        if (MsgBox.ShowYesNo("이번 달 자료가 아닙니다. 그래도, 등록하시겠습니까?", "", false) == MessageBoxResult.No)
                            return false;

                        m_isAsked[1] = true;
                    }
                }
            }

            // The today check shares m_isAsked[1] with the month check. An existing master dated
            // last month, with both options on, is asked the month question, and a Yes sets the
            // flag, so it skips this one. Rows with midx <= 0 get both prompts.
            if (dealdate != DateTime.Today)
            {
                if (m_cfgForm.GetValue("오늘자료등록확인", "False") == "True")
                {
                    bool isNeedCheck = false;

                    if (midx <= 0)
                        isNeedCheck = true;
                    else if (isNewMst == false && m_isAsked[1] == false)
                        isNeedCheck = true;

                    if (isNeedCheck)
                    {
                        if (MsgBox.ShowYesNo("오늘 자료가 아닙니다. 그래도, 등록하시겠습니까?", "", false) == MessageBoxResult.No)
                            return false;

                        m_isAsked[1] = true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Masters are collected first and removed after the loop, because removing rows from the
        /// collection being enumerated would throw. A master is removed locally only when it has no
        /// seqs and DeleteEmptyMaster reports success.
        /// </summary>
        private void DeleteEmptyMasters()
        {
            if (m_dtTableMst == null)
                return;

            List<DataRow> rowDel = new List<DataRow>();

            foreach (DataRow dtRow in m_dtTableMst.Rows)
            {
                if (GetSeqCount((int)dtRow["midx"]) == 0 && m_dbMst.DeleteEmptyMaster((int)dtRow["midx"]))
                    rowDel.Add(dtRow);
            }

            for (int i = 0; i < rowDel.Count; i++)
            {
                m_dtTableMst.Rows.Remove(rowDel[i]);
            }
        }

        /// <summary>
        /// For each master left with no detail seqs, a new RecvPayTable is created and clears the
        /// deal index stored for that midx under the current biz mode.
        /// </summary>
        private void ClearDealListNo()
        {
            if (m_dtTableMst == null)
                return;

            foreach (DataRow dtRow in m_dtTableMst.Rows)
            {
                if (GetSeqCount((int)dtRow["midx"]) == 0)
                {
                    DbObject.RecvPayTable dbRecvPay = new DbObject.RecvPayTable(GVar.Db);
                    dbRecvPay.ClearDealIdx((int)dtRow["midx"], m_bizMode);
                }
            }
        }

        /// <summary>
        /// Deletes the selected detail rows and returns how many were deleted. It returns 0 when
        /// the table is missing or holds at most one row, when row selection fails, when the edit
        /// gate refuses, or when the user cancels.
        /// </summary>
        private int DeleteDetail()
        {
            // 컨베이어 최상단의 자료 또는 비어있는 자료를 삭제할 수 없음
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
                return 0;

            // selectFirstRow reports whether SelectRowsToDelete had to select the first row
            // itself. On cancel, that selection is undone.
            if (DbObject.TableBase.SelectRowsToDelete(dataGrid1, m_dtTableDet, out bool selectFirstRow, false, m_dbDet.KeyField2) == false)
                return 0;

            // Action 1 is delete. The receipt state is allowed to change and is saved to the
            // database straight away.
            if (CheckEditableSelectedRows(1, true, true) == false)
                return 0;

            var delMsg = $"{"선택된 자료를 정말로 삭제하시겠습니까?"}\n({((GridControl)dataGrid1).SelectedItems.Count}건 선택됨)";
            if ((MsgBox.ShowYesNo(delMsg, "선택삭제", false) == MessageBoxResult.No))
            {
                if (selectFirstRow)
                    dataGrid1.UnselectAll();

                return 0;
            }

            // Empty rows are removed before the arrays are sized, so midxs and seqs are built from
            // what remains selected.
            m_dbDet.DeleteSelectedEmptyRows(m_dtTableDet, dataGrid1);

            // The two arrays run in parallel, one entry per selected item. index starts at -1 and
            // is increased before each write.
            int[] midxs = new int[dataGrid1.SelectedItems.Count];
            int[] seqs = new int[dataGrid1.SelectedItems.Count];
            int index = -1;

            foreach (DataRowView sItem in dataGrid1.SelectedItems)
            {
                index += 1;
                midxs[index] = (int)sItem[m_dbDet.KeyField];
                seqs[index] = (int)sItem[m_dbDet.KeyField2];
            }

            ProgressDialog dlg = null;

            // The progress dialog appears only when more than one row is being deleted.
            if (seqs.Length > 1)
            {
                dlg = new ProgressDialog();
                dlg.Show(Owner, "삭제중...", seqs.Length);
            }

            int cntDeleted = 0;
            bool isError = false;
            // The loop stops at the first failed validation or delete. Rows deleted before that
            // point stay deleted, and cntDeleted counts them.
            for (int i = 0; i < seqs.Length; i++)
            {
                if (m_dbDet.IsValidDelete(midxs[i].ToString(), seqs[i].ToString(), 0) == false)
                {
                    if (m_dbDet.LastInvalidErrMessage != string.Empty)
                        MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                    else
                        MessageBox.Show("알 수 없는 오류 발생!");

                    isError = true;
                    break;
                }

                //insert일 때 delete로그 건너뛰기
                m_dbDet.IsSkipLog = IsNewMaster(midxs[i]);

                if (m_dbDet.DeleteRow(midxs[i].ToString(), seqs[i].ToString(), true) == false)
                {
                    isError = true;
                    break;
                }

                cntDeleted += 1;

                // The detail and master rows are fetched before DataRowDelete removes the detail
                // row, so WriteDeletedLog still receives its contents.
                DataRow dtRowDet = m_dtTableDet.Rows.Find(new object[] { midxs[i], seqs[i] });
                DataRow dtRowMst = m_dtTableMst.Rows.Find(midxs[i]);

                IsMdiActiveYn = true;
                if (m_dbDet.IsSkipLog && IsMdiActiveYn)
                {
                    m_dbDet.IsSkipLog = false;
                    IsMdiActiveYn = false;
                }

                //[2012-10-29] 로그 적용
                m_dbDet.WriteDeletedLog(dtRowMst, dtRowDet, false, DataInputPath.BASIC);

                int slipType = Convert.ToInt32(dtRowDet["slip_type"]);

                // The row is removed from the local table only after the database delete has
                // succeeded.
                GVar.Db.DataRowDelete(m_dtTableDet, new object[] { midxs[i], seqs[i] });

                if (dlg != null)
                    dlg.Increase();
            }

            // Each midx touched is handled once. For example, midxs 3, 3, 8 become 3 and 8. A
            // master that still has detail rows gets its update time and user refreshed, and
            // AddSumGridSale runs for every one of them.
            if (cntDeleted > 0)
            {
                int[] arrmidxDist = midxs.Distinct().ToArray();
                for (int i = 0; i < arrmidxDist.Length; i++)
                {
                    // inseq가 하나도 없으면 btx_inout_main.dealdate_real을 NULL로 비움
                    if ((int)m_dtTableDet.Compute("COUNT(midx)", "midx=" + arrmidxDist[i].ToString()) > 0)
                        m_dbMst.UpdateDataTimeOnly(arrmidxDist[i], GVar.LoginUser.UserCode);

                    AddSumGridSale(arrmidxDist[i]);
                }
            }

            if (dlg != null)
                dlg.Close();

            // After an error, the count is returned without the two-row cleanup below. The
            // progress dialog has already been closed.
            if (isError)
                return cntDeleted;

            // When exactly two rows remain and the first has a negative seq, that row is removed
            // by passing its key value to DataRowDelete.
            if (m_dtTableDet.Rows.Count == 2)
            {
                int value = (int)m_dtTableDet.Rows[0][m_dbDet.KeyField2];
                if (value < 0)
                    GVar.Db.DataRowDelete(m_dtTableDet, value);
            }

            return cntDeleted;
        }

        /// <summary>
        /// Deletes only the selected rows that belong to _midx, with no edit gate, confirmation or
        /// delete log. At the first failed database delete it returns the count reached so far.
        /// </summary>
        private int DeleteDetail2(int _midx)
        {
            // The array is sized by GetSelectedItemsCount(_midx). That count must equal the number
            // of selected items carrying this midx, or the loop below writes past the end.
            int[] midxs = new int[GetSelectedItemsCount(_midx)];
            int[] seqs = new int[midxs.Length];
            int index = -1;

            foreach (DataRowView sItem in dataGrid1.SelectedItems)
            {
                if ((int)sItem[m_dbDet.KeyField] == _midx)
                {
                    index += 1;
                    midxs[index] = (int)sItem[m_dbDet.KeyField];
                    seqs[index] = (int)sItem[m_dbDet.KeyField2];
                }
            }

            ProgressDialog dlg = null;

            if (seqs.Length > 1)
            {
                dlg = new ProgressDialog();
                dlg.Show(Owner, "처리중...", seqs.Length);
            }

            int cntDeleted = 0;

            for (int i = 0; i < seqs.Length; i++)
            {
                if (m_dbDet.DeleteRow(midxs[i].ToString(), seqs[i].ToString(), true) == false)
                    return cntDeleted;

                cntDeleted += 1;
                GVar.Db.DataRowDelete(m_dtTableDet, new object[] { midxs[i], seqs[i] });

                if (dlg != null)
                    dlg.Increase();
            }

            if (cntDeleted > 0)
            {
                int[] arrmidxDist = midxs.Distinct().ToArray();
                for (int i = 0; i < arrmidxDist.Length; i++)
                {
                    // inseq가 하나도 없으면 btx_inout_main.dealdate_real을 NULL로 비움
                    if ((int)m_dtTableDet.Compute("COUNT(midx)", "midx=" + arrmidxDist[i].ToString()) > 0)
                        m_dbMst.UpdateDataTimeOnly(arrmidxDist[i], GVar.LoginUser.UserCode);

                    AddSumGridSale(arrmidxDist[i]);
                }
            }

            if (dlg != null)
                dlg.Close();

            return cntDeleted;
        }

        /// <summary>
        /// Inserts a detail row at _insertPos and fills it in. Most values are taken from a
        /// neighbouring row, which is the row just above, or the row below when the new row is
        /// first.
        /// </summary>
        private DataRow AddNewRow(int _insertPos = -1)
        {
            // The neighbour is chosen by position in m_dtTableDet.Rows. Sorting is cleared first,
            // before the new row is placed.
            dataGrid1.SortInfo.ClearSorting();

            DataRow dtRowNew = m_dbDet.GetNewRow(m_dtTableDet, _insertPos);
            int newPos = m_dtTableDet.Rows.IndexOf(dtRowNew);

            DataRow dtRowLast;
            // When the table holds only the new row there is no neighbour, and every rule below
            // that depends on one uses its fallback instead.
            if (m_dtTableDet.Rows.Count <= 1)
            {
                dtRowLast = null;
            }
            else
            {
                if (newPos == 0)
                    dtRowLast = m_dtTableDet.Rows[newPos + 1];
                else
                    dtRowLast = m_dtTableDet.Rows[newPos - 1];
            }

            dtRowNew["ccode"] = fbCustomer.GetCodeToInt();

            // 일자 지정
            var tempDate = GetDate1();
            DateTime dealdateToSet;

            // Date kind 0 uses, in order: the neighbour's date if it belongs to
            // m_iLastRefreshMidx; m_sPrevDate if it is in GetDate1's month; otherwise
            // m_sPrevDate's day moved into that month, capped at the month's last day. For
            // example, a previous day of 31 in a 30-day month becomes day 30.
            if (cmbDateKind.SelectedIndex == 0)
            {
                if (m_iLastRefreshMidx > 0 && dtRowLast != null && (int)dtRowLast["midx"] == m_iLastRefreshMidx)
                {
                    dealdateToSet = (DateTime)dtRowLast["dealdate"];
                }
                else if (tempDate.Year == m_sPrevDate.Year && tempDate.Month == m_sPrevDate.Month)
                {
                    dealdateToSet = m_sPrevDate;
                }
                else
                {
                    int lastDay = DateTimeUtil.LastDayOfMonth(tempDate).Day;
                    if (m_sPrevDate.Day <= lastDay)
                        dealdateToSet = new DateTime(tempDate.Year, tempDate.Month, m_sPrevDate.Day);
                    else
                        dealdateToSet = new DateTime(tempDate.Year, tempDate.Month, lastDay);
                }
            }
            else
            {
                dealdateToSet = tempDate;
            }

            // 선택한 출고일에서 추가할때 
            if (m_bIsCheckMultiSelectProduct == true && cmbDateKind.SelectedIndex == 1 && dtRowLast != null)
            {
                // Only year, month and day are compared. If they differ, the neighbour's full
                // DateTime replaces the date chosen above.
                DateTime dLast = (DateTime)dtRowLast["dealdate"];
                if (dLast.Year != dealdateToSet.Year || dLast.Month != dealdateToSet.Month || dLast.Day != dealdateToSet.Day)
                    dealdateToSet = dLast;
            }

            dtRowNew["dealdate"] = dealdateToSet;
            // The two _real columns receive a fixed marker text for a row that has not been saved
            // yet.
            dtRowNew["dealdate_real"] = "_신규등록";
            dtRowNew["midx_real"] = "_신규등록";

            // With no neighbour, the login office is used when no customer is set or the customer
            // is shared. Otherwise the customer's own ocode is used.
            if (dtRowLast == null)
            {
                if (m_dtRowCust == null || (bool)m_dtRowCust["custshare"])
                    dtRowNew["ocode"] = GVar.LoginUser.OfficeCode;
                else
                    dtRowNew["ocode"] = (int)m_dtRowCust["ocode"];
            }
            else
            {
                dtRowNew["ocode"] = GVar.LoginUser.OfficeCode;

                // A neighbour's slip number may be reused when its receipt is not issued, or when
                // the form key 명세서발행후전표번호유지 is "True".
                bool condition =
                    !((bool)dtRowLast["receipt_yn"]) || m_cfgForm.GetValue("명세서발행후전표번호유지", "False") == "True";

                // The neighbour's midx is reused when the date and office match and the rule above
                // allows it. Otherwise the largest midx of an unissued row with the same date and
                // office is looked up, with a matching gcode required outside BUY mode. The detail
                // rows are searched first, then the masters.
                if (DateTime.Equals((DateTime)dtRowNew["dealdate"], (DateTime)dtRowLast["dealdate"]) && (int)dtRowNew["ocode"] == (int)dtRowLast["ocode"] && condition)
                {
                    dtRowNew["midx"] = dtRowLast["midx"];
                }
                else
                {
                    string sqlFind = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0", dtRowNew["dealdate"], dtRowNew["ocode"]);
                    string sqlFind2 = m_bizMode == BizMode.BUY ? sqlFind : sqlFind + string.Format(" AND gcode = {0}", dtRowNew["gcode"]);

                    object objDetDealdateMax = m_dtTableDet.Compute("MAX(midx)", sqlFind2);

                    if (objDetDealdateMax == DBNull.Value)
                        objDetDealdateMax = m_dtTableMst.Compute("MAX(midx)", sqlFind);

                    dtRowNew["midx"] = objDetDealdateMax;
                }

                // midx stays DBNull when no match exists. The master columns are copied in only
                // when a midx was found.
                if (dtRowNew["midx"] != DBNull.Value)
                    RefreshMastColumnsInDetRow(dtRowNew, (int)dtRowNew["midx"], false);
            }

            dtRowNew["qty"] = DBNull.Value;
            dtRowNew["price"] = DBNull.Value;
            dtRowNew["sup_amt"] = DBNull.Value;
            dtRowNew["vat"] = DBNull.Value;
            dtRowNew["dc"] = DBNull.Value;
            dtRowNew["tot_amt"] = DBNull.Value;
            dtRowNew["jqty"] = DBNull.Value;

            dtRowNew["input_type"] = DataInputPath.BASIC;

            // When 실적담당에처리자입력 is "True", the login user is recorded as the person in charge.
            // Otherwise the employee picker's code and text are used.
            if (m_cfgForm.GetValue("실적담당에처리자입력", "False") == "True")
            {
                dtRowNew["charge_code"] = GVar.LoginUser.UserCode;
                dtRowNew["charge_name"] = GVar.LoginUser.UserName;
            }
            else
            {
                dtRowNew["charge_code"] = fbEmployee.GetCodeToInt();
                dtRowNew["charge_name"] = fbEmployee.Text;
            }

            dtRowNew["data_creator"] = GVar.LoginUser.UserCode;
            dtRowNew["data_updater"] = GVar.LoginUser.UserCode;

            // Admins and office admins are held to the user's own warehouse only when
            // OptFixUserStore is on and OptFixUserStoreAdmin is off. All other users simply follow
            // OptFixUserStore.
            bool optFixUserStore = false;

            if (GVar.LoginUser.IsAdmin || GVar.LoginUser.IsAdminOrOfficeAdmin)
            {
                if (GVar.ConfigDB.OptFixUserStore && !GVar.ConfigDB.OptFixUserStoreAdmin)
                    optFixUserStore = true;
            }
            else
            {
                optFixUserStore = GVar.ConfigDB.OptFixUserStore;
            }

            if (optFixUserStore)
            {
                dtRowNew["scode"] = GVar.LoginUser.StoreHouseCode;
                dtRowNew["sname"] = GVar.LoginUser.StoreHouseName;
            }
            else
            {
                int storeCode = -1;

                if (dtRowLast != null)
                {
                    // In SALE mode, when the neighbour is a negative-quantity row in the
                    // configured return warehouse, the search walks upward from newPos - 2. That
                    // skips the neighbour and finds the nearest row with a positive scode outside
                    // the return warehouse. When newPos is 0 the loop starts at -2 and does not
                    // run.
                    if (m_bizMode == BizMode.SALE && dtRowLast["qty"] != DBNull.Value && (double)dtRowLast["qty"] < 0 && GVar.ConfigDB.OptReturnStoreHouseUse && GVar.ConfigDB.OptReturnStoreHouseCode == (int)dtRowLast["scode"])
                    {
                        for (int i = newPos - 2; i >= 0; i += -1)
                        {
                            int storeCodeTemp = (int)m_dtTableDet.Rows[i]["scode"];
                            if (storeCodeTemp > 0 && storeCodeTemp != GVar.ConfigDB.OptReturnStoreHouseCode)
                            {
                                storeCode = storeCodeTemp;
                                dtRowNew["scode"] = storeCodeTemp;
                                dtRowNew["sname"] = m_dtTableDet.Rows[i]["sname"];
                                break;
                            }
                        }
                    }
                    else
                    {
                        storeCode = (int)dtRowLast["scode"];
                        dtRowNew["scode"] = dtRowLast["scode"];
                        dtRowNew["sname"] = dtRowLast["sname"];
                    }
                }

                // storeCode is still -1 when there was no neighbour or the upward search found
                // nothing. GetDefaultStoreHouse then supplies both the code and the name.
                if (storeCode == -1)
                {
                    storeCode = GetDefaultStoreHouse(out string storehouseName);
                    dtRowNew["scode"] = storeCode;
                    dtRowNew["sname"] = storehouseName;
                }
            }

            // 송장합산등록시 구분설정 초기화
            if (dtRowLast != null)
            {
                // The form key 전표등록시구분값유지 defaults to "True", which carries the neighbour's
                // slip_type over. Otherwise the row is set to NONE. Without a neighbour, slip_type
                // is left as GetNewRow created it.
                if (m_cfgForm.GetValue("전표등록시구분값유지", "True") == "True")
                    dtRowNew["slip_type"] = dtRowLast["slip_type"];
                else
                    dtRowNew["slip_type"] = (byte)SaleSlipType.NONE;
            }

            return dtRowNew;
        }

        /// <summary>
        /// Picks a warehouse according to the form key 창고기본값. "1" takes the first cached warehouse
        /// of the login office. "2" takes the warehouse used in the customer's most recent master.
        /// Any other value, or a query that returns nothing, keeps the login user's warehouse code
        /// and name.
        /// </summary>
        private int GetDefaultStoreHouse(out string _storehouseName)
        {
            int office = GVar.LoginUser.OfficeCode;
            int storeHouse = GVar.LoginUser.StoreHouseCode;

            _storehouseName = GVar.LoginUser.StoreHouseName;

            switch (m_cfgForm.GetValue("창고기본값", "0"))
            {
                case "1":
                    storeHouse = DbObject.StoreHousesTable.GetFirstDataInCache(GVar.Db, office, out _storehouseName);
                    break;
                case "2":
                    {
                        // The subquery finds the customer's highest midx. Grouping by scode gives
                        // one row per distinct warehouse among that master's detail rows.
                        var sql = "select d.scode from " + DET_TABLE_NAME + " d";
                        sql += " where d.midx=(select max(midx)" +
                            " from " + MST_TABLE_NAME + " where ccode=" + fbCustomer.GetCodeToInt() + ")";
                        sql += " group by d.scode";

                        object obj = GVar.Db.ExecuteScalarObject(sql);

                        if (obj != null)
                        {
                            storeHouse = (int)obj;
                            _storehouseName = DbObject.StoreHousesTable.GetName(storeHouse.ToString(), GVar.Db);
                        }

                        break;
                    }
            }

            return storeHouse;
        }

        /// <summary>
        /// Acts only on Enter, while an editor is open, in the pname, sname or charge_name columns.
        /// It compares the stored cell value with the editor's current value.
        /// </summary>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            if (dataGrid1.View.ActiveEditor == null)
                return;

            string[] fieldNames = { "pname", "sname", "charge_name" };

            if (fieldNames.Contains(dataGrid1.CurrentColumn.FieldName) == false)
                return;

            string preValue = string.Empty;
            string curValue = string.Empty;

            if (dataGrid1.GetFocusedValue() != null)
                preValue = dataGrid1.GetFocusedValue().ToString();

            if (dataGrid1.View.ActiveEditor != null && dataGrid1.View.ActiveEditor.EditValue != null)
                curValue = dataGrid1.View.ActiveEditor.EditValue.ToString();

            // When both values are empty, the editor value is set to 1 and then back to empty, so
            // the last assignment differs from the value just before it.
            if (preValue == string.Empty && curValue == string.Empty)
            {
                dataGrid1.View.ActiveEditor.EditValue = 1; //임시로 처리
                dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        /// <summary>
        /// Keeps a dealdate edit inside the cell's existing month. Within the same year and month
        /// the edit passes unchanged. Otherwise only the typed day is kept: day 15 of another month
        /// becomes day 15 of the cell's month. A day past that month's end closes the editor, and
        /// on Enter the focus stays on the cell.
        /// </summary>
        private void GridColumn_Dealdate_Validate(object sender, GridCellValidationEventArgs e)
        {
            DateTime editValue = (DateTime)e.Value;
            DateTime cellValue = (DateTime)e.CellValue;

            if (editValue.Year == cellValue.Year && editValue.Month == cellValue.Month)
                return;

            if (editValue.Day > DateTimeUtil.LastDayOfMonth(cellValue).Day)
            {
                dataGrid1.View.HideEditor();

                if (dataGrid1.IsEnterKeyPressed)
                    dataGrid1.StayCurrentCell(e);
            }
            else
            {
                dataGrid1.View.ActiveEditor.EditValue = new DateTime(cellValue.Year, cellValue.Month, editValue.Day);
            }
        }

        /// <summary>
        /// Opens the warehouse find window with the typed text. On a match it sets scode on the row
        /// and shows the warehouse name in the editor. With no match it closes the editor and, on
        /// Enter, keeps the focus on the cell.
        /// </summary>
        private void GridColumn_Sname_Validate(object sender, GridCellValidationEventArgs e)
        {
            DbObject.StoreHousesTable.DataFind findData = new DbObject.StoreHousesTable.DataFind();
            StoreHousesFindWindow.Params param = new StoreHousesFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());

            DataRow dtRow = DbObject.TableBase.ShowFindWindow(findData, param, Window.GetWindow(this));

            // 찾은 데이터가 있으면
            if (dtRow != null)
            {
                DataRow dtRowTarget = ((DataRowView)e.Row).Row;

                dtRowTarget["scode"] = dtRow["code"];

                dataGrid1.View.ActiveEditor.EditValue = dtRow["name"];

                // 환경설정에서 [창고별 출고장소 사용] 설정되어 있으면
                if (GVar.ConfigDB.OptLoadplaceByStore)
                {
                    // With per-warehouse load places enabled, a product whose pcode is not "0"
                    // gets its loadplace looked up by the chosen scode and pcode. The scalar
                    // result is stored on the row as returned.
                    if (dtRowTarget["pcode"].ToString() != "0")
                    {
                        string sql = $"SELECT loadplace FROM product_loadplace WHERE scode = {dtRow["code"]} AND pcode = {dtRowTarget["pcode"]}";
                        dtRowTarget["loadplace"] = GVar.Db.ExecuteScalar(sql);
                    }
                }
            }
            else
            {
                dataGrid1.View.HideEditor();

                if (dataGrid1.IsEnterKeyPressed)
                    dataGrid1.StayCurrentCell(e);
            }
        }
    }
}
