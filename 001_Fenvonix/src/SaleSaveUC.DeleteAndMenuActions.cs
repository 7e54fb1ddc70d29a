/*
 * Deletes, validates and edits slip data held in three in-memory tables: a master table keyed by
 * midx, a detail table shown in dataGrid1 and a parts table shown in dataGrid2, with each detail
 * table ending in a blank add row. The delete paths run in a fixed order: TableBase selects the
 * rows, CheckEditable vets each slip, the user confirms, the keys are captured, and rows are then
 * removed one at a time through the db object and DataRowDelete before the sums are refreshed.
 * Field handlers copy an edited value into the master row found through the focused row's midx and
 * persist it with UpdateMaster. Editor handlers decide which tax cells may open, and the molit
 * handlers validate a slip and store the send result on its detail row.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// 작업등록 사용자 컨트롤
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {
        #region ///////////////////// 기본상세 ////////////////////////////////////////

        /// <summary>
        /// 항목을 선택하고 삭제 명령 수행
        /// </summary>
        /// <returns></returns>
        private int DeleteDetail()
        {
            // 선택된 항목에 대해 날짜가 모두 유효한지 먼저 체크 후 삭제 처리
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)         // 1은 빈 행
            {
                // A table holding only the trailing blank add row has nothing to delete, so 0 is
                // returned with no prompt.
                return 0;
            }

            // SelectRowsToDelete sets this flag; if the user answers No below, it decides whether
            // that selection is cleared again.
            bool bSelectMode = false;
            if (Fenvonix.DbObject.TableBase.SelectRowsToDelete(dataGrid1, m_dtTableDet, out bSelectMode, false, m_dbDet.KeyField2) == false)
            {
                return 0;
            }

            // Action type 1 means delete; any selected slip that fails CheckEditable cancels the
            // whole operation before anything is removed.
            if (CheckEditableSelectedRows(1, true, true) == false)
            {
                return 0;
            }
            //
            // 자동차정비가 연동된 자료는 삭제못함
            //
            bool bCarRepairSelected = false;

            // Rows whose molit_upd_code holds any value other than "D" are removed from the
            // selection; btnMolit_Click writes this field after a successful send. For example, if
            // 3 rows are selected and one has such a code, 2 remain and an information message is
            // shown.
            foreach (int hRow in dataGrid1.GetSelectedRowHandles())
            {
                DataRow dr = ((DataRowView)(dataGrid1.GetRow(hRow))).Row;
                // 20211122 ,mlmit_upd_code 이 없을 경우
                if (dr["molit_upd_code"] != DBNull.Value && dr["molit_upd_code"] != null)
                {
                    if (dr["molit_upd_code"].ToString() != "D")// 20211122 지우는 것은 허용
                    {
                        dataGrid1.UnselectItem(hRow);
                        bCarRepairSelected = true;
                    }
                }
            }
            // If the filter above left nothing selected, a message appears only when rows were
            // actually dropped for this reason; otherwise the method returns quietly.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                if (bCarRepairSelected)
                    MsgBox.ShowInformation("국토부신고된 내역이 있어서 삭제할 수 없습니다.");
                return 0;
            }
            if (bCarRepairSelected)
                MsgBox.ShowInformation("국토부신고된 내역은 제외하고 삭제됩니다.");
            //
            // 삭제할 건수가 있을 경우
            //
            var strConfirm = "선택삭제";
            // The count shown is taken after the molit filtering, so it matches the number of rows
            // that will be processed.
            string sMsg = string.Format("{0}\n({1}건 선택됨)", "선택된 자료를 정말로 삭제하시겠습니까?", dataGrid1.SelectedItems.Count);
            if (MsgBox.ShowYesNo(sMsg, strConfirm) == MessageBoxResult.No)
            {
                if (bSelectMode)
                    dataGrid1.UnselectAll();

                return 0;
            }

            // Empty rows are cleared before the keys are captured, so the key arrays below cover
            // only real detail rows.
            m_dbDet.DeleteSelectedEmptyRows(m_dtTableDet, dataGrid1);

            //
            // 선택된 내용을 모두 외부배열에...       ( 선택정보는 재조회시 사라지므로 우선 저장해둬야 함 )
            //
            int[] arrDetailIdxs = new int[dataGrid1.SelectedItems.Count];       // 전표번호 배열
            // midx and seq pairs are copied out first because DataRowDelete alters the table and
            // the grid selection while the loop runs.
            int[] arrSeqs = new int[dataGrid1.SelectedItems.Count];               // 순번 배열
            int nEmptyCount = -1;
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                nEmptyCount++;
                arrDetailIdxs[nEmptyCount] = (int)drv[m_dbDet.KeyField];
                arrSeqs[nEmptyCount] = (int)drv[m_dbDet.KeyField2];
            }

            // 20200114 과정상 삭제하는 동안의 화면 프리징 방지를 위해
            ProgressDialog pDlg = null;
            // A progress dialog appears only for two or more rows; pDlg stays null for a single
            // row, and every later use checks for null.
            if (arrSeqs.Length > 1)
            {
                pDlg = new ProgressDialog();
                pDlg.Show(this.Owner, "삭제중...", arrSeqs.Length);
            }

            int nResult = 0;
            bool bParamRollback = false;
            for (int i = 0; i < arrSeqs.Length; i++)
            {
                // Each row is validated on its own just before it is deleted. The first failure
                // shows the db object's message, or a generic one if that message is empty, and
                // stops the loop; rows deleted earlier stay deleted.
                if (m_dbDet.IsValidDelete(arrDetailIdxs[i].ToString(), arrSeqs[i].ToString(), 0) == false)          // 정비세부(날짜) 삭제가능 여부체크 
                {
                    if (m_dbDet.LastInvalidErrMessage != string.Empty)
                        System.Windows.MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                    else
                        System.Windows.MessageBox.Show("알 수 없는 오류 발생!");

                    bParamRollback = true;
                    break;
                }

                // IsSkipLog is set for each row according to whether its slip is a new master,
                // before DeleteRow uses it.
                m_dbDet.IsSkipLog = IsNewMaster(arrDetailIdxs[i]);        // 20211105 1차등록건은 스킵시킴

                if (m_dbDet.DeleteRow(arrDetailIdxs[i].ToString(), arrSeqs[i].ToString(), true) == false)
                {
                    bParamRollback = true;
                    break;
                }

                nResult++;

                // The detail row and its master row must be found before DataRowDelete removes the
                // detail row, because WriteDeletedLog below needs both.
                var drFind = m_dtTableDet.Rows.Find(new object[] { arrDetailIdxs[i] , arrSeqs[i] });
                var drFindMst = m_dtTableMst.Rows.Find(arrDetailIdxs[i]);

                IsMdiActiveYn = true;                                               // 20211105                         

                // IsMdiActiveYn has just been set to true, so this branch runs exactly when
                // IsNewMaster returned true. It resets both flags before WriteDeletedLog is
                // called.
                if (m_dbDet.IsSkipLog && IsMdiActiveYn)                             // 스킵처리건은 스킵로그 무시하고 삭제로그는 남김
                {
                    m_dbDet.IsSkipLog = false;
                    IsMdiActiveYn = false;
                }

                m_dbDet.WriteDeletedLog(drFindMst, drFind, false, DataInputPath.BASIC);
                GVar.Db.DataRowDelete(m_dtTableDet, new object[] { arrDetailIdxs[i], arrSeqs[i] });

                if (pDlg != null)
                    pDlg.Increase();
            }

            // Sums are refreshed whenever at least one row was deleted, even if the loop stopped
            // early.
            if (nResult > 0)
                Fenvonix.Modules.ControlsUtil.PerformClick(btnRefreshSum);

            if (pDlg != null)
                pDlg.Close();

            // After an early stop, the partial count is returned and the blank-row cleanup below
            // is skipped.
            if (bParamRollback == true)
            {
                return nResult;
            }

            // 남은 행 없으면 KeyField 초기화
            if (m_dtTableDet.Rows.Count == 2)
            {
                // Two rows means one remaining row plus the add row. If that row's KeyField2 value
                // is negative it is a temporary number, and the row is deleted by that value.
                int nMidx = (int)m_dtTableDet.Rows[0][m_dbDet.KeyField2];
                if (nMidx < 0)      // 임시번호이면
                {
                     GVar.Db.DataRowDelete(m_dtTableDet, nMidx);
                }
            }
            return nResult;
        }



        /// <summary>
        /// 항목을 선택하고 수정가능 여부 확인
        /// </summary>
        /// <param name="_actionType">수정시 0, 삭제시 1</param>
        /// <returns></returns>
        bool CheckEditableSelectedRows(int _actionType, bool _changeReceiptState, bool _dbUpdateReceiptState)
        {
            // -1 starts the comparison so that the first selected slip is always checked.
            int nMidxPrev = -1;

            foreach (int hRow in dataGrid1.GetSelectedRowHandles())
            {
                DataRowView drv = (DataRowView)dataGrid1.GetRow(hRow);
                if (drv["midx"] == DBNull.Value)
                    continue;

                int nMidx = (int)drv["midx"];
                // Only changes from the previous row's midx trigger a check, so runs of rows from
                // the same slip are checked once. For example, the midx sequence 5,5,7 calls
                // CheckEditable for 5 and 7; 5,7,5 checks 5 twice.
                if (nMidxPrev != nMidx)
                {

                    DataRow drFind = m_dtTableMst.Rows.Find(nMidx);
                    // A midx that has no master row is skipped without failing, but it is still
                    // remembered as the previous value.
                    if (drFind != null)
                    {
                        if (CheckEditable(drFind, _actionType, _changeReceiptState, _dbUpdateReceiptState) == false)
                            return false;
                    }
                    nMidxPrev = nMidx;     // 이전 전표번호 기억
                }
            }
            return true;
        }

        /// <summary>
        /// 부품행을 선택하고 수정가능 여부 확인
        /// </summary>
        /// <param name="_actionType">수정시 0, 삭제시 1</param>
        /// <returns></returns>
        bool CheckEditableSelectedRows2(int _actionType, bool _changeReceiptState, bool _dbUpdateReceiptState)
        {
            // Same logic as CheckEditableSelectedRows, applied to the parts grid dataGrid2 and
            // still checked against the master table.
            int nMidxPrev = -1;

            foreach (int hRow in dataGrid2.GetSelectedRowHandles())
            {
                DataRowView drv = (DataRowView)dataGrid2.GetRow(hRow);
                if (drv["midx"] == DBNull.Value)
                    continue;

                int nMidx = (int)drv["midx"];
                if (nMidxPrev != nMidx)
                {

                    DataRow drFind = m_dtTableMst.Rows.Find(nMidx);
                    if (drFind != null)
                    {
                        if (CheckEditable(drFind, _actionType, _changeReceiptState, _dbUpdateReceiptState) == false)
                            return false;
                    }
                    nMidxPrev = nMidx;     // 이전 전표번호 기억
                }
            }
            return true;
        }

        /// <summary>
        /// 등록일만 있는 행들의 정비번호를 삭제
        /// </summary>
        private void ClearDealListNo()
        {
            // For each master row whose GetSeqCount is 0, meaning only the registration is saved,
            // ClearDealIdx is called through a new RecvPayTable using m_bizMode.
            if (m_dtTableMst == null)
                return;

            foreach (DataRow dr in m_dtTableMst.Rows)
            {
                // 등록만 저장된 상태
                if (GetSeqCount((int)dr["midx"]) == 0)
                {
                    var dbRecv = new DbObject.RecvPayTable(GVar.Db);
                    dbRecv.ClearDealIdx((int)dr["midx"], m_bizMode);
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region //////////////////////////// 기본상세 : 삭제 버튼 (항목 삭제) /////////////////////////////

        /// <summary>
        /// 내역들이 모두 하나의 midx번호를 갖는지 검사
        /// </summary>
        /// <param name="_changeLastRowMidx">새로 추가된 임시행이 있으면 첫째행과 중복되게 midx를 갱신할지 여부</param>
        /// <returns></returns>
        bool IsOneMidx(bool _changeLastRowMidx)
        {
            // A null detail table counts as not single-slip.
            if (m_dtTableDet == null)
                return false;

            // When _changeLastRowMidx is true the last row, the temporary add row, is left out of
            // the comparison and is aligned afterwards instead.
            int nRowCount = _changeLastRowMidx ? (m_dtTableDet.Rows.Count - 1) : m_dtTableDet.Rows.Count;

            int nRefMidx = -1;
            for (int i = 0; i < nRowCount; i++)
            {
                DataRow drTest = m_dtTableDet.Rows[i];
                int nMidx = 0;  // 기본 트랜색션의 주키는 0이엿는데 int형으로 변경하면서 해당 부분에서 에러가 발생하여 수정함
                // A null key is compared as 0, so a mix of null and non-null keys returns false.
                if (drTest[m_dbDet.KeyField] == DBNull.Value)
                {
                    nMidx = 0;  // 2020.08.12 
                }
                else
                {
                    nMidx = (int)drTest[m_dbDet.KeyField];

                }

                // The first compared row sets the reference midx, and any later row with a
                // different value returns false at once. If no rows are compared, the method
                // returns true without changes.
                if (nRefMidx == -1)
                    nRefMidx = nMidx;
                else if (nRefMidx != nMidx)
                    return false;
            }

            // 20200115 새로 추가된 임시행이 있으면 동일하게 midx를 변경
            if (_changeLastRowMidx && nRefMidx != -1)
            {
                DataRow drRef = m_dtTableDet.Rows[0];
                // 마지막 행이 위의 midx와 동일하지 않으면 같게 만들어주고
                DataRow drLast = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];
                // Example: rows with midx 12, 12 and a temporary row with a null midx. The
                // temporary row gets midx 12 and row 0's dealdate, its master columns are
                // refreshed, and m_iLastRefreshMidx becomes 12.
                if (drLast["midx"] == DBNull.Value || (int)drLast["midx"] != nRefMidx)
                {
                    drLast["midx"] = nRefMidx;
                    drLast["dealdate"] = drRef["dealdate"];   // 이 값은 임시(새로 추가된)행의 값이 0이므로, midx가 동일할때 대신 붙여줌

                    //
                    // 20200606 (이동주갯수) 추가됨에 따라 로우값 설정해줌
                    //
                    RefreshMastColumnsInDetRow(drLast, nRefMidx, false);
                    m_iLastRefreshMidx = nRefMidx;
                }
            }

            return true;
        }

        /// <summary>
        /// 금액 셀의 단추를 클릭한 것과 동일하게 처리
        /// </summary>
        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues Grid2CellButtonClick to run after the current button-click
            // handling finishes, not inside it.
            Dispatcher.BeginInvoke(new Action(Grid2CellButtonClick));
        }

        void Grid2CellButtonClick()
        {
            if (dataGrid2.View.ActiveEditor == null)
                return;

            // An empty value is first set to 1, so the assignment to empty on the next line always
            // differs from the previous value. The editor is then closed and reopened on the same
            // cell.
            if (Convert.ToString(dataGrid2.View.ActiveEditor.EditValue) == string.Empty)
                dataGrid2.View.ActiveEditor.EditValue = 1;

            dataGrid2.View.ActiveEditor.EditValue = string.Empty;
            dataGrid2.View.CloseEditor();
            dataGrid2.View.ShowEditor();
        }

        private void btnFixFilter_Click(object sender, RoutedEventArgs e)
        {
            // The filter needs at least one real detail row besides the add row.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                MsgBox.ShowInformation("정비필터 할 내역이 없습니다.\n먼저 전표입력 후 사용가능합니다.");
                return;
            }

            // The last used search word, stored in the form config, is offered as the default.
            string sWord = InputBox.Show(this.Owner, "내역에서 찾을 정비명을 입력하세요.", m_cfgForm.GetValue("정비필터_TEXT", string.Empty), "정비필터");
         
            if (string.IsNullOrWhiteSpace(sWord) == false)
            {
                m_cfgForm.SetValue("정비필터_TEXT", sWord);
                // Single quotes are doubled for the filter expression; for example, O'Ring becomes
                // [fname] LIKE '%O''Ring%'. The word is saved before the filter is applied.
                dataGrid1.FilterString = $"[fname] LIKE '%{sWord.Replace("'", "''")}%'";
                // If no row matches, the filter is removed again, so the grid never stays empty
                // because of this filter.
                if (dataGrid1.VisibleRowCount == 0)
                {
                    MsgBox.ShowInformation("전표내역에 입력한 정비가 없습니다.\n입력 정비명: " + sWord);
                    dataGrid1.FilterString = string.Empty;
                    return;
                }
            }
            else
            {
                // A blank or cancelled input clears any existing filter.
                dataGrid1.FilterString = string.Empty;
                return;
            }


        }

        #endregion /////////// 기본상세 : 삭제 버튼 (항목 삭제) ////

        bool DetailsDateChange()
        {
            // Always returns true without checking anything.
            return true;
        }


        #endregion ////////////////////////////// 기본상세///////////////////////////////////

        #region ///////////////////////// 명세서 /////////////////////////////////////

        /// <summary>
        /// 항목을 선택되고 수정할 수 있는 상태인지
        /// </summary>
        bool IsValidSelectedEdit(string _title, bool _MdeqTemp = false)
        {
            // Empty rows are removed before the count check, so a table left with only the add row
            // is reported as having no data.
            m_dbDet.DeleteAllEmptyRows(m_dtTableDet);

            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }

            // Action type 0 means edit.
            if (CheckEditableSelectedRows(0, true, true) == false)          // 전표가 귀책처리되었는지?
                return false;

            // This is the grid handle of the last list row, which is the add row; it is computed
            // so the add row can be excluded from the selection.
            int nAddTempRowIdx = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);



            if (dataGrid1.SelectedItems.Count == 0)
            {
                MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }
            // A selection that contains only the add row counts as no selection.
            if (dataGrid1.SelectedItems.Count == 1 && dataGrid1.GetSelectedRowHandles()[0] == nAddTempRowIdx)
            {
                MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }

            // 모두선택은 무조건 추외외
            dataGrid1.UnselectItem(nAddTempRowIdx);
            return true;
        }





        #endregion ///////////////////////// 명세서 /////////////////////////////////////



        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region /////////////////////////// 편집 메뉴 : 붙여넣기 (품목) ///////////////////////////




        /// <summary>
        /// 현재 midx를 갖는 행의 선택된 행 수
        /// </summary>
        /// <param name="_midx"></param>
        /// <returns></returns>
        int GetSelectedItemsCount(int _midx)
        {
            int iCount = 0;
            // Only selected rows with a non-null KeyField equal to _midx are counted; this count
            // sizes the arrays in DeleteDetail2.
            if (dataGrid1.SelectedItems.Count == 0)
                return 0;

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if (drv[m_dbDet.KeyField] != DBNull.Value && (int)drv[m_dbDet.KeyField] == _midx)
                    iCount++;
            }
            return iCount;
        }


        /// <summary>
        /// 붙여넣기시 버퍼에는 전표번호를 갖고있으므로 미리 전표행들을 따로 정리
        /// </summary>
        DataTable CopyMasterRows(int[] _midxs)
        {
            // Clone copies the schema only; each requested slip is then found by its primary key
            // and imported, in the order of _midxs.
            DataTable dtRet = m_dtTableMst.Clone();

            for (int i = 0; i < _midxs.Length; i++)
            {
                dtRet.ImportRow(m_dtTableMst.Rows.Find(_midxs[i]));
            }
            return dtRet;
        }

        /// <summary>
        /// 선택된 detail 내용들을 모두 별도의 배열에
        /// </summary>
        private DataTable CopySelectedRows()
        {
            DataTable dtRet;
            // The index of the last row, which is the add row and is excluded from the copy.
            int nRowCount = m_dtTableDet.Rows.Count - 1;      // 맨 마지막 제외
            bool bIsNullTemp = false;

            // When the selection count equals the number of real rows, the whole table is copied
            // and the add row is removed from the copy. For example, 3 data rows plus the add row
            // with 3 selected takes this path.
            if (dataGrid1.SelectedItems.Count == nRowCount)
            {
                // SqlInt9.Null 값 때문에 Clone()으로는 불가
                // SqlInt9.Null 값은 midx가 아니라 임시행의 midx가 NULL이기 때문
                if (m_dtTableDet.Rows[nRowCount]["midx"] == DBNull.Value)
                {
                    // The add row's null midx is set to 0 only for the duration of Copy, and the
                    // null is restored right after, so the live table keeps its original state.
                    m_dtTableDet.Rows[nRowCount]["midx"] = 0;
                    bIsNullTemp = true;
                }

                dtRet = m_dtTableDet.Copy();
                dtRet.Rows.RemoveAt(nRowCount);

                if (bIsNullTemp)
                    m_dtTableDet.Rows[nRowCount]["midx"] = DBNull.Value;
            }
            else
            {
                // For a partial selection, rows are imported in the grid's sorted selection order,
                // looked up by the KeyField and KeyField2 pair.
                dtRet = m_dtTableDet.Clone();
                // 전표행들을 미리 붙여줘야 값이 채워짐
                foreach (DataRowView drv in dataGrid1.SortedSelectedItems)
                {
                    dtRet.ImportRow(m_dtTableDet.Rows.Find(new object[] { drv[m_dbDet.KeyField], drv[m_dbDet.KeyField2] }));
                }
            }


            return dtRet;
        }


        /// <summary>
        /// 20200217 붙여넣기 행들에 대한 삭제 (midx가 있어야 가능)
        /// </summary>
        int DeleteDetail2(int _midx)
        {
            // 선택된 midx 배열
            int[] iMidx = new int[GetSelectedItemsCount(_midx)];
            // Both arrays hold only the selected rows of slip _midx; rows of other slips are
            // ignored.
            int[] iSeq = new int[iMidx.Length];

            int n = -1;
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if ((int)drv[m_dbDet.KeyField] == _midx)
                {
                    n++;
                    iMidx[n] = (int)drv[m_dbDet.KeyField];
                    iSeq[n] = (int)drv[m_dbDet.KeyField2];
                }
            }
            // 20200114 과정상 삭제하는 동안의 화면 프리징 방지를 위해
            ProgressDialog pDlg = null;
            if (iSeq.Length > 1)
            {
                pDlg = new ProgressDialog();
                pDlg.Show(this.Owner, "처리중...", iSeq.Length);
            }

            // This path does not call IsValidDelete and does not write delete logs. On the first
            // failed DeleteRow it returns the count so far immediately, before the sum refresh
            // below.
            int nResult = 0;
            for (int i = 0; i < iSeq.Length; i++)
            {
                if (m_dbDet.DeleteRow(iMidx[i].ToString(), iSeq[i].ToString(), true) == false)
                {
                    return nResult;
                }
                nResult++;
                GVar.Db.DataRowDelete(m_dtTableDet, new object[] { iMidx[i], iSeq[i] });
                if (pDlg != null)
                    pDlg.Increase();
            }


            if (nResult > 0)
                Fenvonix.Modules.ControlsUtil.PerformClick(btnRefreshSum);


            if (pDlg != null)
                pDlg.Close();

            return nResult;
        }





        #endregion ////////// 편집 메뉴 : 붙여넣기 (품목) ///////////////////////////

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region //////////////////////////// 상세2(부품) : 삭제 버튼 (항목 삭제) /////////////////////////////

        private int DeleteDetailProd()
        {
            // 선택된 항목에 대해 날짜가 모두 유효한지 먼저 체크 후 삭제 처리
            if (m_dtTableDetProd == null || m_dtTableDetProd.Rows.Count <= 1)         // 1은 빈 행
            {
                return 0;
            }

            bool bSelectMode = false;
            // Parts rows are identified by three keys; KeyField3 is passed to SelectRowsToDelete
            // as the row identifier.
            if (Fenvonix.DbObject.TableBase.SelectRowsToDelete(dataGrid2, m_dtTableDetProd, out bSelectMode, false, m_dbDetProd.KeyField3) == false)
            {
                return 0;
            }


            //
            // 삭제할 건수가 있을 경우
            //

            if (CheckEditableSelectedRows2(1, true, true) == false)
            {
                return 0;
            }

            string strConfirm = "선택삭제";

            string sMsg = string.Format("{0}\n({1}건 선택됨)", "선택된 자료를 정말로 삭제하시겠습니까?", dataGrid2.SelectedItems.Count);
            if (MsgBox.ShowYesNo(sMsg, strConfirm) == MessageBoxResult.No)
            {
                if (bSelectMode)
                    dataGrid2.UnselectAll();

                return 0;
            }

            // Empty parts rows are cleared before the keys are captured, as in DeleteDetail.
            m_dbDetProd.DeleteSelectedEmptyRows(m_dtTableDetProd, dataGrid2);

            //
            // 선택된 내용을 모두 외부배열에...       ( 선택정보는 재조회시 사라지므로 우선 저장해둬야 함 )
            //
            int[] arrDetailIdxs = new int[dataGrid2.SelectedItems.Count];       // 전표번호 배열
            int[] arrSeqs = new int[dataGrid2.SelectedItems.Count];               // 순번 배열
            // Third key of each parts row, captured with midx and seq before any row is removed.
            int[] arrSeq2s = new int[dataGrid2.SelectedItems.Count];               // 순번 배열

            int nEmptyCount = -1;
            foreach (DataRowView drv in dataGrid2.SelectedItems)
            {
                nEmptyCount++;
                arrDetailIdxs[nEmptyCount] = (int)drv[m_dbDetProd.KeyField];
                arrSeqs[nEmptyCount] = (int)drv[m_dbDetProd.KeyField2];
                arrSeq2s[nEmptyCount] = (int)drv[m_dbDetProd.KeyField3];
            }

            // 20200114 과정상 삭제하는 동안의 화면 프리징 방지를 위해
            ProgressDialog pDlg = null;
            if (arrSeq2s.Length > 1)
            {
                pDlg = new ProgressDialog();
                pDlg.Show(this.Owner, "삭제중...", arrSeq2s.Length);
            }

            int nResult = 0;
            bool bParamRollback = false;
            for (int i = 0; i < arrSeq2s.Length; i++)
            {
                // Each parts row is validated by all three keys before deletion. A failure stops
                // the loop and leaves earlier deletions in place.
                if (m_dbDetProd.IsValidDelete(arrDetailIdxs[i].ToString(), arrSeqs[i].ToString(), arrSeq2s[i].ToString()) == false)          // 정비세부(날짜) 삭제가능 여부체크 
                {
                    if (m_dbDetProd.LastInvalidErrMessage != string.Empty)
                        System.Windows.MessageBox.Show(m_dbDetProd.LastInvalidErrMessage);
                    else
                        System.Windows.MessageBox.Show("알 수 없는 오류 발생!");

                    bParamRollback = true;
                    break;
                }

                m_dbDetProd.IsSkipLog = IsNewMaster(arrDetailIdxs[i]);        // 20211105 1차등록건은 스킵시킴

                if (m_dbDetProd.DeleteRow(arrDetailIdxs[i].ToString(), arrSeqs[i].ToString(), arrSeq2s[i].ToString(), true) == false)
                {
                    bParamRollback = true;
                    break;
                }

                nResult++;

                // As in DeleteDetail, the branch below runs exactly when IsNewMaster returned
                // true. This path removes the row without writing a delete log.
                IsMdiActiveYn = true;                                               // 20211105                         

                if (m_dbDetProd.IsSkipLog && IsMdiActiveYn)                             // 스킵처리건은 스킵로그 무시하고 삭제로그는 남김
                {
                    m_dbDetProd.IsSkipLog = false;
                    IsMdiActiveYn = false;
                }

                 GVar.Db.DataRowDelete(m_dtTableDetProd, new object[] { arrDetailIdxs[i], arrSeqs[i], arrSeq2s[i] });

                if (pDlg != null)
                    pDlg.Increase();
            }

            if (nResult > 0)
                Fenvonix.Modules.ControlsUtil.PerformClick(btnRefreshSum);

            if (pDlg != null)
                pDlg.Close();

            if (bParamRollback == true)
            {
                return nResult;
            }

            // 남은 행 없으면 KeyField 초기화
            if (m_dtTableDetProd.Rows.Count == 2)
            {
                // With one parts row left plus the add row, a negative KeyField3 value marks a
                // temporary number, and the row is deleted by that value.
                int nMidx = (int)m_dtTableDetProd.Rows[0][m_dbDetProd.KeyField3];
                if (nMidx < 0)      // 임시번호이면
                {
                    GVar.Db.DataRowDelete(m_dtTableDetProd, nMidx);
                }
            }

            return nResult;
        }


        #endregion //////////////////////////// 상세2(부품) : 삭제 버튼 (항목 삭제) /////////////////////////////

        #region //////////////////// 본문 //////////////////////////////////



        /// <summary>
        /// 기본창고 계산
        /// </summary>
        int GetDefaultStoreHouse(out string _storehouseName)
        {
            // The login user's office and storehouse are the defaults; they remain the result for
            // any config value other than "1" or "2".
            int nOffCode = GVar.LoginUser.OfficeCode;
            int nScode = GVar.LoginUser.StoreHouseCode;
            _storehouseName = GVar.LoginUser.StoreHouseName;

            var sYn = m_cfgForm.GetValue("창고기본값", "0");

            switch (sYn)
            {
                case "1":
                    // "1": the first storehouse in the cache for the user's office, with its name
                    // returned through the out parameter.
                    nScode = DbObject.StoreHousesTable.GetFirstDataInCache(GVar.Db, nOffCode, out _storehouseName);
                    break;

                case "2":
                    // 가장최근 매출전표(PDA) 창고 불러오기
                    StringBuilder sbQuery = new StringBuilder();
                    // "2": the storehouse code taken from the parts rows of the highest midx slip
                    // for the selected customer car. The group by returns one row per code, and
                    // ExecuteScalarObject reads the first.
                    sbQuery.AppendFormat("select d.scode from {0} d", "sale_d_prod");
                    sbQuery.AppendFormat(" where d.midx=(select max(midx) from {0} where car_code={1})", MST_TABLE_NAME, GMod.ConvertToInt(fbCustomerCar.Code));
                    sbQuery.Append(" group by d.scode");

                    var objFind = GVar.Db.ExecuteScalarObject(sbQuery.ToString());
                    // If no earlier slip or code is found, the login defaults remain.
                    if (objFind != null)
                    {
                        nScode = (int)objFind;
                        _storehouseName = DbObject.StoreHousesTable.GetName(nScode.ToString(), GVar.Db);
                    }
                    break;
            }
            return nScode;
        }

        #endregion /////////////////// 본문 //////////////////////////////////

        #region ///////////////////// 정비집계 /////////////////////////////


        private void cmbHideSumType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An event with no removed item, such as the initial selection, is ignored, so the
            // config and the sums change only on a real switch.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }



            m_cfgForm.SetValue("집계숨김설정Index", cmbHideSumType.SelectedIndex.ToString());

            RefreshSumGridAll(false, true, true);

            // Index 1 blanks both balance labels; other indexes reload the balance only when the
            // label is empty.
            if (cmbHideSumType.SelectedIndex == 1)
            {
                this.txtBalance.Content = string.Empty;
                this.txtPreBala.Content = string.Empty;
            }
            else
            {
                if (this.txtBalance.Content.ToString() == string.Empty)
                    RefreshBalance();
            }
        }


        #endregion ///////////////////// 정비집계 /////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////


        #region ///////////////// 영수증 발행 //////////////////////////////////////



        /// <summary>
        /// 영수증 발행 처리(PDA)
        /// </summary>
        public void ReceiptPublish(int _midx = -1)
        {
            // 20200110 : 전표행을 클릭할 경우 영수증 행이 아니면 에러발생하는 문제
            // 20200608 : 인덱스에 nMidx가 없을 경우, 영수증(견적) 정보만 있는 행의 midx가 반환되어 버그발생하는 점 수정
            int nMidx = _midx;
            string strMessage = string.Empty;
            DataRowView dr = (DataRowView)dataGrid1.GetFocusedRow();
            // A focused row with a non-null midx and seq above 0 overrides the argument, so a slip
            // row wins over the _midx passed in. With no such row and the default -1, nothing is
            // updated.
            if (dr != null && dr.Row["midx"] != DBNull.Value && (int)dr.Row["seq"] > 0)
                nMidx = (int)dr.Row["midx"];

            if (nMidx != -1)
            {
                this.Cursor = Cursors.Wait;

                strMessage = $"UPDATE {MST_TABLE_NAME} SET receipt_yn = 1, receipt_date = NOW() WHERE midx = {nMidx}";

                // Zero affected rows is reported as an error, for example when the midx no longer
                // exists.
                if (GVar.Db.ExecuteNonQuery(strMessage) <= 0)
                {
                    MsgBox.ShowError("발행 중 오류가 발생하였습니다.");
                    this.Cursor = Cursors.Arrow;
                    return;
                }
            }

            this.Cursor = Cursors.Arrow;
        }
        #endregion ////////////// 발행 처리한다 /////////////////////////////



        private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            var dr = (DataRowView)e.Row;

            // 20200625
            if (e.Column == col_vat)
            {
                bool bCancel = false;

                // Editing vat is blocked under the zero or no-tax calculation types, or when the
                // row's tax_type is not normal tax.
                if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)       // "[0  ]세액없음",    "[3 0]영세",
                {
                    bCancel = true;
                }

                else if (dr["tax_type"] == DBNull.Value || Convert.ToSByte(dr["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX))
                {
                    bCancel = true;
                }


                bool isTabStop = false;
                // The block is applied only when the focused column is vat and vat is listed among
                // the tab stops. With the default list "fname;fcomment;price", isTabStop stays
                // false and the editor opens.
                string[] arrString = m_cfgForm.GetValue("MainGrid_TabStop2", "fname;fcomment;price").Split(';');

                if (tableView1.FocusedColumn.FieldName == "vat")
                {
                    for (int i = 0; i < arrString.Length; i++)
                    {
                        if (arrString[i] == "vat")
                        {
                            isTabStop = true;
                            break;
                        }
                    }
                }

                if (bCancel && isTabStop == true)
                {
                    e.Cancel = true;
                    FloatMsg.Show("[세액없음],[면세],[영세]는 부가세 입력불가!");
                }
            }

            else if (e.Column == col_tax_type)
            {
                // Only rows with fcode 1 may change tax_type. The message is suppressed while
                // m_bShowEditorNo is true, but the edit is still cancelled.
                if (dr["fcode"] == DBNull.Value || (int)dr["fcode"] != 1)           // [1]일경우 임의 수정가능
                {
                    e.Cancel = true;
                    if (m_bShowEditorNo == false)
                        FloatMsg.Show("임의정비만 과세구분 수정가능!");
                }
            }
        }


        private void tableView2_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            var dr = (DataRowView)e.Row;

            if (e.Column == col_vat_p)
            {
                bool bCancel = false;

                if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)       // "[0  ]세액없음",    "[3 0]영세",
                {
                    bCancel = true;
                }

                else if (dr["tax_type"] == DBNull.Value || Convert.ToSByte(dr["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX))
                {
                    bCancel = true;
                }


                bool isTabStop = false;
                // The default tab stop list for the parts grid includes vat, so unless the config
                // is changed, a blocked vat cell is cancelled with the message.
                string[] arrString = m_cfgForm.GetValue("MainGrid_TabStop2_1", "pname;qty;price;sup_amt;vat;dc;tot_amt").Split(';');

                if (tableView2.FocusedColumn.FieldName == "vat")
                {
                    for (int i = 0; i < arrString.Length; i++)
                    {
                        if (arrString[i] == "vat")
                        {
                            isTabStop = true;
                            break;
                        }
                    }
                }

                if (bCancel && isTabStop == true)
                {
                    e.Cancel = true;
                    FloatMsg.Show("[세액없음],[면세],[영세]는 부가세 입력불가!");
                }
            }

            else if (e.Column == col_tax_type_p)
            {
                // Only parts with pcode 1 may change tax_type.
                if (dr["pcode"] == DBNull.Value || (int)dr["pcode"] != 1)           // [1]일경우 임의 수정가능
                {
                    e.Cancel = true;
                    if (m_bShowEditorNo == false)
                        FloatMsg.Show("임의부품만 과세구분 수정가능!");
                }
            }
        }








        #region /////////////////////////// 행 변경 ////////////////////////////


        /// <summary>
        /// 전표행에 출고일자 변경시 반영
        /// </summary>
        private void deDlivydate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Changes are ignored while the master data is being refreshed or cleared, so loading
            // values into the date editor does not write back.
            if (e.NewValue == e.OldValue || m_refreshMstData || m_isClearMstData)
                return;

            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();
            if (drv == null)
                return;

            DataRow drFind = m_dtTableMst.Rows.Find(drv["midx"]);
            if (drFind == null)
                return;

            // Clearing a date that is already null does nothing, which avoids a pointless
            // UpdateMaster call.
            if (drFind["dlivydate"] == DBNull.Value && e.NewValue == null)
                return;

            if (e.NewValue != null)
                drFind["dlivydate"] = this.deDlivydate.DateTime;
            else
                drFind["dlivydate"] = DBNull.Value;

            // The master row is modified in memory first; UpdateMaster is then given the column
            // name and the row.
            UpdateMaster("dlivydate", drFind);
        }

        #endregion ///////////////////////// 행 변경 ////////////////////////////

        #region ////////////////////////// 국토부 전자문서 /////////////////////////

        /// <summary>
        /// 자동차관리법 시행규칙 별지 제152호의 3서식 : 자동차정비작업지시명세서
        /// 자동차정비현황 신고전자문서 작성명세서(정비업)V1.0(2020.08.06).hwp
        /// </summary>
        private void btnMolit_Click(object sender, RoutedEventArgs e)
        {
            // The authority check comes first, before any row is examined.
            if (GVar.Auth.CheckAuth("Sale_Enable_MOLIT", DbObject.AuthorityType.VIEW_OR_USE, false, true, true) == false)
                return;

            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();
            if (drv == null)
                return;

            DataRow drTarget = drv.Row;
            DataRow dr = m_dtTableMst.Rows.Find(drv["midx"]);
            if (dr == null)
                return;

            // Validation runs against the focused detail row, its master row and the whole parts
            // table.
            if (IsValaidMolitSend(dr, drTarget, m_dtTableDetProd) == false)
                return;

            int iMidx = (int)drTarget["midx"];
            int iSeq = (int)drTarget["seq"];

            Fenvonix.View.SendMolitWindow swd = new View.SendMolitWindow(iMidx, iSeq);
            swd.Owner = this.Owner;
            if (swd.ShowDialog() == true)
            {
                // The window's results are written only to the in-memory detail row when the
                // dialog returns true. molit_upd_code set here is what DeleteDetail later checks
                // to refuse deletion.
                drTarget["molit_yn"] = true;
                drTarget["molit_imprmn_no"] = swd.ImprmnNo;
                drTarget["molit_resultcode"] = swd.ResultCode;
                drTarget["molit_resultdetail"] = swd.ResultDetail;
                drTarget["molit_recept_upd_sn"] = swd.ReceptUpdSn;
                drTarget["molit_upd_code"] = swd.UpdCode;
                drTarget["molit_upd_reason"] = swd.UpdReason;
            }

        }

        private bool IsValaidMolitSend(DataRow _mstRow, DataRow _dtRow, DataTable _prodTable)
        {
            // Each check throws with its own message, and the catch shows it and returns false, so
            // only the first failing condition is reported.
            try
            {
                if (_mstRow["dealdate"] == DBNull.Value)
                    throw new Exception("의뢰일자를 입력해주세요.");

                if (_mstRow["dlivydate"] == DBNull.Value)
                    throw new Exception("출고일자를 입력해주세요.");

                if (_mstRow["km"] == DBNull.Value || _mstRow["km"].ToString() == "0")
                    throw new Exception("주행거리를 입력해주세요.");

                // slip_type 1 is required.
                if (Convert.ToSByte(_dtRow["slip_type"]) != 1)      // 정비완료
                    throw new Exception("정비완료 상태로 변경해주세요.");

                if (_dtRow["completedate"] == DBNull.Value)
                    throw new Exception("정비완료일자를 입력해주세요.");

                // A parts table holding only the add row has nothing to report. An empty table
                // passes this check but fails the count below.
                if (_prodTable.Rows.Count == 1)
                    throw new Exception("신고할 정비부품이 없습니다.");

                int iValidCount = 0;

                foreach (DataRow drProd in _prodTable.Rows)
                {
                    // A parts row counts as reportable only when molit_work_id is non-null and
                    // non-empty.
                    if (drProd["molit_work_id"] != DBNull.Value && string.IsNullOrEmpty(drProd["molit_work_id"].ToString()) == false)
                        iValidCount++;
                }

                if (iValidCount == 0)
                    throw new Exception("신고 가능한 정비부품이 없습니다.");


                return true;
            }
            catch(Exception ex)
            {
                MsgBox.ShowInformation(ex.Message);
                return false;
            }
        }

        #endregion ////////////////////// 국토부 전자문서 /////////////////////////

        #region ////////////////// 일괄작업미완료/선택 /////////////////////////


        private void chkAddRepairYn_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();
            if (drv == null)
                return;

            DataRow drFind = m_dtTableMst.Rows.Find(drv["midx"]);
            if (drFind == null)
                return;

            // IsChecked is nullable, and comparing it with true turns null into false.
            drFind["add_repair_yn"] = chkAddRepairYn.IsChecked == true;

            UpdateMaster("add_repair_yn", drFind);
        }


        #endregion ////////////////// 일괄작업미완료/선택 /////////////////////////

        #region ////////////////// 작업자 /////////////////////////


        private void fbMstCharger_AfterFind(object sender, bool succ)
        {
            // The succ argument is not consulted; any find outside a refresh or clear writes the
            // current code to the master row.
            if (m_refreshMstData || m_isClearMstData )
                return;

            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();
            if (drv == null)
                return;

            DataRow drFind = m_dtTableMst.Rows.Find(drv["midx"]);
            if (drFind == null)
                return;

            // The finder's code is converted to an int by GMod.ConvertToInt before it is stored
            // and passed to UpdateMaster.
            drFind["charge_code"] = GMod.ConvertToInt(fbMstCharger.Code);

            UpdateMaster("charge_code", drFind);

        }

        #endregion ////////////////// 작업자 /////////////////////////
    }
}
