/*
 * Handles cell edits in the detail grid and the saving of the master rows they belong to, for both
 * the sale and the purchase mode chosen by m_bizMode. Detail rows in m_dtTableDet point to master
 * rows in m_dtTableMst through midx. tableView1_CellValueChanged is the entry point. For a row not
 * yet saved, it attaches the row to a master with the same date and office, or creates one through
 * InsertMaster, and then saves one or more part rows. For a saved row, it checks rights and asks
 * for confirmation, then sends a dealdate change to UpdateMasterDealdate and any other column to
 * UpdateDetail. m_InsertedSeq1 and m_InsertedSeq2 hold the seq range saved most recently, so later
 * edits inside that range skip the confirmation prompt.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Clipboard = System.Windows.Clipboard;
using DataGrid = System.Windows.Controls.DataGrid;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;

namespace Fenvonix
{
    public partial class SaleSaveUC : MdiChildCommon
    {
        #region rowInsert, rowMove, rowUp, rowDown

        /// <summary>
        /// 행삽입
        /// </summary>
        private void btnRowInsert_Click(object sender, RoutedEventArgs e)
        {
            // Rows whose ocode differs from the logged-in user's office cannot receive an inserted
            // row.
            int iOffice = GVar.LoginUser.OfficeCode;
            // 삽입기능 못쓰는 정렬 사용시는 중지
            if (cmbSort.SelectedIndex != 0)
            {
                // Insertion needs the grid in sequence order; with any other sort, the position of
                // the new row would not match its seq.
                MsgBox.ShowInformation(
                    string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다.", "순번", "행삽입"), "");
                cmbSort.Focus();
                return;
            }
            // 삽입할 그리드row index, -1이면 행삽입 불가
            int iIdx = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, dataGrid1, tableView1.FocusedRowHandle);
            if (iIdx < 0)
            {
                return;
            }
            // The focused row gives the master key; a blank row with no midx yet has no master to
            // insert into, so nothing happens.
            DataRow drgrid = ((DataRowView)dataGrid1.GetFocusedRow()).Row;
            if (drgrid["midx"] == DBNull.Value)
            {
                return;
            }
            // midx and seq are kept so RefreshSheet can reload just this master and return focus
            // to the same line.
            int midx = (int)drgrid["midx"];
            int seq = (int)drgrid["seq"];
            // 타사업장 내역 행삽입 방지
            if ((int)drgrid["ocode"] != iOffice)
            {
                MsgBox.ShowInformation(string.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", "행삽입"), "");
                return;
            }
            // midx가 여러 개 출력된 상태라면 해당 midx만 다시 조회한 후 삽입위치를 다시 찾는다.
            if (IsOneMidx(true) == false)
            {
                // After RefreshSheet reloads only this midx, the grid layout has changed, so the
                // index found earlier is stale and must be computed again.
                RefreshSheet(midx, seq, -1, false);
                iIdx = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, dataGrid1, tableView1.FocusedRowHandle);
                if (iIdx < 0)
                {
                    return;
                }
            }
            // Rows.Find looks the master up by the primary key of m_dtTableMst, which is midx.
            DataRow dtrow = m_dtTableMst.Rows.Find(midx);
            // 부모 테이블 row의 수정가능 여부도 체크한다.
            if (CheckEditable(dtrow, 0, true, true) == false)
            {
                return;
            }
            // Clearing both saved seqs to 0 empties the just-inserted range. For example, a later
            // edit on seq 5 gives 5 > 0, so the confirmation prompt in CellValueChanged appears
            // again.
            if (m_dbDet.InsertEmptyRow(iIdx, dataGrid1, AddNewRow, IsTabStopColumn))
            {
                m_InsertedSeq1 = 0;
                m_InsertedSeq2 = 0;
            }
        }

        private void btnRowMove_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRowUp_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRowDown_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region btnDateChange_Click

        private void btnDateChange_Click(object sender, RoutedEventArgs e)
        {
            DetailsDateChange();
        }

        #endregion

        #region btnProdFilter_Click

        private void btnProdFilter_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        private void cmbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty on the first selection, for example while the saved index is
            // applied at load, so nothing is stored or reloaded in that case.
            if (e.RemovedItems.Count == 0 || cmbSort.Items.Count == 0)
            {
                return;
            }
            // The index is persisted as a string in the form config, so the same sort is restored
            // next time.
            m_cfgForm.SetValue(nameof(cmbSort), cmbSort.SelectedIndex.ToString());
            // A table with one row or none is not reloaded; otherwise the reload uses the same
            // master scope as the last refresh (m_iLastRefreshMidx).
            if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 1)
            {
                RefreshSheet(m_iLastRefreshMidx, -1, -1, false);
            }
        }

        private void btnRefreshSum_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the full recomputation of all sum grids and the balance.
            this.Cursor = Cursors.Wait;
            RefreshSumGridAll(true, true, true);
            RefreshBalance();
            this.Cursor = Cursors.Arrow;
        }

        private void col_charge_name_Validate(object sender, GridCellValidationEventArgs e)
        {
            // 담당자 검색창을 보여준다.
            EmployeesFindWindow.Params param = new EmployeesFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            // The typed cell text is the initial search term; ShowFindWindow gives the chosen
            // employee row, or null when nothing is chosen.
            DataRow dr = TableBase.ShowFindWindow(new EmployeesTable.DataFind(), param, Window.GetWindow(this));
            // 선택하기했으면
            if (dr != null)
            {
                ((DataRowView)e.Row).Row["charge_code"] = dr["code"];
                // The code goes into charge_code, and the editor shows the name, so the cell
                // displays the name while the key is stored separately.
                dataGrid1.View.ActiveEditor.EditValue = dr["name"];
                return;
            }
            // With no choice made, the editor is closed.
            dataGrid1.View.HideEditor();

            // 엔터키 이벤트에 의해 이벤트 발생했다면, 현재셀을 유지시킨다
            if (dataGrid1.IsEnterKeyPressed)
            {
                // When Enter caused the validation, focus stays on this cell rather than moving
                // on.
                dataGrid1.StayCurrentCell(e);
            }
        }

        #region tableView1_CellValueChanged()

        /// <summary>
        /// On a cell edit, it fills in defaults and drops edits with no real change. It then checks
        /// master edit rights and takes one of two paths: the added-row path, which finds or
        /// creates a master and saves part rows, or the existing-row path, which checks
        /// permissions, asks for confirmation and saves. Finally it stamps the master's update
        /// time.
        /// </summary>
        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // While the grid's isCellValueChangedNotEvent flag is set, edits are ignored entirely.
            if (dataGrid1.isCellValueChangedNotEvent)
            {
                return;
            }
            object valueNew = e.Value;
            
            DataRow dtRow = ((DataRowView)e.Row).Row;
            string fieldName = e.Column.FieldName;
            bool isMstUpdate = false;
            DataRow dtRowMst = null;
            // For a new row that has no midx yet, dtRowMst stays null.
            if (dtRow["midx"] != DBNull.Value)
            {
                dtRowMst = m_dtTableMst.Rows.Find(dtRow["midx"]);
            }

            // 빈값입력시 NOT NULL 타입의 기본값을 대입합니다.
            if (valueNew == DBNull.Value)
            {
                // A cleared cell gets the type's NOT NULL default, and this value is written back,
                // so the column never keeps DBNull.
                valueNew = GVar.Db.GetDbNotNullValue(m_dtTableDet.Columns[e.Column.FieldName].DataType);
                dtRow[e.Column.FieldName] = valueNew;
            }

            // Reference equality first, then Equals, so two boxed copies of the same value, such
            // as 3.0 and 3.0, count as no change and nothing is saved.
            if (e.OldValue == valueNew || e.OldValue.Equals(valueNew))
            {
                return;
            }
            // 강제입력 리셋
            m_bForceCellValueChanged = false;

            // 마스터 수정권한 설정
            if (fieldName != "remarks")
            {
                // Only remarks may be edited when the master is not editable; any other column is
                // rolled back to its previous value.
                if (CheckEditable(dtRowMst, 0, true, true) == false)
                {
                    RowRejectChanges(dtRow, e.RowHandle);
                    return;
                }
            }
            // idx is used below as a position in m_dtTableDet.Rows, both to read seq and to step
            // to the next part row.
            int idx = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            switch (fieldName)
            {
                case "dealdate":
                    // 행삽입중이면 일자 수정을 막는다
                    if (m_dbDet.IsExistEmptyRow(m_dtTableDet))
                    {
                        // A pending blank inserted row blocks date edits, because a date change
                        // can move the row to another master.
                        MsgBox.ShowInformation("행삽입 중에는 일자를 수정 할 수 없습니다.", "");
                        RowRejectChanges(dtRow, e.RowHandle);
                        return;
                    }
                    if (dtRow.RowState == DataRowState.Added)
                    {
                        // Remembers the date typed on a new row in m_sPrevDate.
                        m_sPrevDate = (DateTime)valueNew;
                    }
                    break;
            }

            // Added means the detail row has not been saved yet, so this branch links it to a
            // master and saves it.
            if (dtRow.RowState == DataRowState.Added)
            {
                // midx가 없거나 일자가 변경되었으면 같은 일자의 기존 마스터midx를 찾는다.
                if (dtRow["midx"] == DBNull.Value || e.Column.FieldName == "dealdate")
                {
                    // DataTable filter for detail rows of the same date and office whose master
                    // has receipt_yn = 0; for example, ocode 3 adds "AND ocode = 3".
                    string condition = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0"
                        , dtRow["dealdate"], dtRow["ocode"]
                    );
                    int cur_midx = 0;
                    if (dtRow["midx"] != DBNull.Value)
                    {
                        cur_midx = (int)dtRow["midx"];
                        // When the row already has a midx, that master is excluded, so a date
                        // change finds a different master.
                        condition += string.Format(" AND midx <> {0}", dtRow["midx"]);
                    }
                    // MAX(midx) picks the highest master among matching detail rows; Compute gives
                    // DBNull when no row matches.
                    object midx_max = m_dtTableDet.Compute("MAX(midx)", condition);
                    if (midx_max == DBNull.Value)
                    {
                        // 상세가 없는 마스터midx를 찾는다.
                        midx_max = FindEmptyMidx((DateTime)dtRow["dealdate"], (int)dtRow["ocode"], cur_midx);
                    }
                    // 기존 마스터midx 찾았으면
                    if (midx_max != DBNull.Value)
                    {
                        // The row joins the found master, and that master's columns are copied
                        // into it; the third argument is true only when const_name was edited.
                        dtRow["midx"] = midx_max;
                        RefreshMastColumnsInDetRow(dtRow, (int)midx_max, e.Column.FieldName == "const_name");
                        dtRowMst = m_dtTableMst.Rows.Find(midx_max);
                    }
                    else // 없으면 초기화해준다
                    {
                        // With no master for this date and office, the link is cleared, so the
                        // fname entry below creates a new master.
                        ClearMastColumnsInDetRow(dtRow, true);
                    }
                }
                
                // 부품명(fname) 입력시에만 행삽입
                if (fieldName != "fname")
                {
                    // Only fname triggers a save; edits to other columns on an added row stay in
                    // memory until a part name is entered.
                    return;
                }

                // 마스터 행삽입 제일 먼저
                if (GetRowMidx(e.RowHandle) == -1)
                {
                    // GetRowMidx gives -1 when the row has no midx. InsertMaster saves a master
                    // and writes its midx into dtRow; if it fails, the row is deleted and a fresh
                    // blank row is appended.
                    dtRowMst = InsertMaster(dtRow);
                    if (dtRowMst == null)
                    {
                        dtRow.Delete();
                        AddNewRow(-1);
                        return;
                    }
                }

                ProgressDialog d = null;
                
                // 가져온 부품수가 2개 이상이라면 프로그래스바 만들어준다.
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 1)
                {
                    // The progress dialog is shown only when more than one found part row exists.
                    d = new ProgressDialog();
                    d.Show(Owner,"저장중...", m_prodFindedTable.Rows.Count);
                }

                #region 부품행추가

                // iInsertCount counts saved rows, and iFixRows indexes the next entry of
                // m_fixFindedTable to write.
                int iInsertCount = 0; int iFixRows = 0;
                int lastInsertedIndex = idx;
                DataRow dtRowMain = dtRow; // 반복될 때마다 저장할 행
                // Example with 3 entries in m_fixFindedTable, starting at idx 10 (not the last
                // row): rows 10, 11 and 12 are saved; blank rows are added at 11 and 12; iFixRows
                // reaches 3 and ends the loop, with iInsertCount 3 and lastInsertedIndex 12.
                while (true)
                {
                    // DataRow에 유효하지 않은 데이터 input시 중지.
                    if (!m_dbDet.IsValidInput(SaveMode.ADDNEW, dtRowMain))
                    {
                        if (m_dbDet.LastInvalidErrMessage != string.Empty)
                        {
                            MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                        }
                        else
                        {
                            MessageBox.Show("알 수 없는 오류 발생!");
                        }
                        // On invalid input, the edited column gets its old value back and no row
                        // is saved.
                        dtRowMain[e.Column.FieldName] = e.OldValue;
                        break;
                    }

                    // A failed insert stops the loop and keeps the rows already saved.
                    if (!m_dbDet.InsertRow(dtRowMain, dtRowMst, true, false))
                    {
                        break;
                    }

                    iInsertCount++;
                    lastInsertedIndex = idx;
                    // When the saved row is the table's last row, a blank row is appended at the
                    // end for the next entry.
                    if (idx == m_dtTableDet.Rows.Count - 1)
                    {
                        AddNewRow(-1);
                    }
                    else if (m_fixFindedTable != null && iFixRows < m_fixFindedTable.Rows.Count - 1)
                    {
                        AddNewRow(idx + 1);
                    }
                    iFixRows++;
                    // A null m_fixFindedTable means a single part row, so the loop ends after the
                    // first save.
                    if (m_fixFindedTable == null || iFixRows >= m_fixFindedTable.Rows.Count)
                    {
                        break;
                    }

                    idx = idx + 1;

                    // The next part row is the one just added below, filled by InputFix with the
                    // next found entry.
                    dtRowMain = m_dtTableDet.Rows[idx];
                    int curRowHandle = dataGrid1.GetRowHandleByListIndex(idx);
                    // 다음 선택 부품을 다음 행에 입력
                    if (!InputFix(idx, m_fixFindedTable.Rows[iFixRows], false))
                    {
                        break;
                    }

                    // 프로그래스 바 카운터
                    d?.Increase();
                }
                // Clicking btnRefreshSum in code runs its handler, which recomputes the sum grids
                // and the balance.
                ControlsUtil.PerformClick(btnRefreshSum);
                d?.Close();
                // 행 삽입 단일행
                if (iInsertCount == 1)
                {
                    // For one saved row, both bounds hold its seq (the KeyField2 column), so
                    // editing that row right away needs no confirmation.
                    m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
                    m_InsertedSeq2 = m_InsertedSeq1;
                }
                else if (iInsertCount > 1) // 여러개 개별행삽입
                {
                    // The first saved row lies iInsertCount - 1 positions above the last; for
                    // example, 3 rows ending at index 12 start at index 10.
                    m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex - iInsertCount + 1][m_dbDet.KeyField2];
                    m_InsertedSeq2 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
                }
                #endregion

                // 마지막 행이 아니면 부품 목록을 다시 불러온다.
                if (lastInsertedIndex != m_dtTableDet.Rows.Count - 1)
                {
                    // When the last saved row is not at the end of the table, the part list for
                    // that row is loaded again and a new part row is added.
                    DataRow oneRow = m_dtTableDet.Rows[lastInsertedIndex];
                    
                    int midx = (int)oneRow["midx"];
                    int seq = (int)oneRow["seq"];
                    LoadDetailProd(midx, seq);
                    AddNewRow_Prod(midx, seq, -1);
                }
            }
            else
            {
                #region 기존행 수정

                // 금액 관련 칼럼 수정 권한 체크
                if (m_bizMode == BizMode.SALE)
                {
                    // In SALE mode, edits to price, tot_amt, sup_amt or vat are rolled back when
                    // the user's price-update limit applies.
                    if (e.Column.FieldName == "price" || e.Column.FieldName == "tot_amt"
                        || e.Column.FieldName == "sup_amt" || e.Column.FieldName == "vat")
                    {
                        if (GVar.Auth.IsSalePriceUpdateLimit)
                        {
                            GVar.Auth.AuthLimitMsgShow("(GV)SalePriceUpdateLimit", AuthorityType.VIEW_OR_USE);
                            RowRejectChanges(dtRow, e.RowHandle);
                            return;
                        }
                    }
                }

                // The edited row's seq is compared with the just-inserted range, to decide whether
                // to ask for confirmation.
                int iLastSeq = (int)m_dtTableDet.Rows[idx][m_dbDet.KeyField2];
                
                #region 수정전 주의 문구, 수정/취소 결정
                // The form setting stored under this key defaults to "False", so the prompt is
                // shown unless the user has turned it off.
                if (m_cfgForm.GetValue("전표수정묻지않기", "False") == "False")
                {
                    if (iLastSeq < m_InsertedSeq1 || iLastSeq > m_InsertedSeq2)
                    {
                        // A DateTime old value is shown as a date only; any other value is shown
                        // as it is.
                        if (MsgBox.ShowYesNo($"정말 수정하시겠습니까?\n(※ 현재창 [설정]에서 [전표 수정시 묻지 않고 바로 수정]에 체크하면, 이 메시지가 생략됩니다.)\n이전 데이터: { (e.OldValue.GetType() == typeof(DateTime) ? (object)DateTimeUtil.GetDate(e.OldValue) : e.OldValue)}", "", true)
                            == MessageBoxResult.No)
                        {
                            RowRejectChanges(dtRow, e.RowHandle);
                            return;
                        }
                    }
                }
                #endregion

                // A row still holding a Proposed version is committed with EndEdit before saving.
                if (dtRow.RowState == DataRowState.Unchanged && dtRow.HasVersion(DataRowVersion.Proposed))
                {
                    dtRow.EndEdit();
                }

                // fcode greater than 0 means the row has a part code, and only then is the base
                // price compared.
                int fcode = (int)dtRow["fcode"];
                fbCustomerCar.GetCodeToInt(0);
                switch (fieldName)
                {
                    case "dealdate":
                        isMstUpdate = true;
                        break;
                    case "price":
                        // 기준단가보다 낮은 경우 알림
                        if (fcode > 0)
                        {
                            // Despite its name, _prevPrice holds the newly entered price.
                            var _prevPrice = (double)valueNew;
                            // The alarm is only a notice: the low price is still saved.
                            if (GVar.ConfigDB.OptLowPriceAlarmBase && m_bizMode == BizMode.SALE && _prevPrice < (double)dtRow["baseprice"])
                            {
                                MsgBox.ShowInformation($"입력하신 부품의 단가는 [{"기준단가"}]보다 낮습니다.", "");
                            }
                        }
                        break;
                    case "dc":
                        // 특별DC값 입력시 비율계산
                        if (GVar.ConfigDB.OptSpecialDcInputType == 1)
                        {
                            // With input type 1, the entered DC is read as a percentage unless the
                            // user chooses otherwise.
                            var _dcValue = (double)valueNew;
                            bool _isCalc = true;
                            if (_dcValue >= 100)
                            {
                                // A value of 100 or more is suspicious as a percentage, so the
                                // user chooses between treating it as an amount (Yes) or as a
                                // percent (No).
                                if (MsgBox.ShowYesNo($"특별DC값이 [{_dcValue}]입니다.\n입력한 값을 %로 계산하지 않고 금액으로 처리할까요?\n[   예   ] : 입력값 그대로 금액으로 처리\n[아니오] : %로 계산", "DC입력방법 선택", true) == MessageBoxResult.Yes)
                                {
                                    _isCalc = false;
                                }
                            }
                            if (_isCalc)
                            {
                                // The base is sup_amt + vat + the original dc, so the percentage
                                // applies to the amount before the old discount. For example,
                                // 10000 + 1000 + 0 at 10 gives 1100, rounded to OptAmtDecNum
                                // decimals away from zero.
                                _dcValue = Math.Round(((double)dtRow["sup_amt"] + (double)dtRow["vat"] + (double)dtRow["dc", DataRowVersion.Original]) * (_dcValue / 100.0), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                                if (m_bizMode == BizMode.SALE)
                                {
                                    // In SALE mode, the computed discount is rounded further by
                                    // FnPrice.DiscountRoundUpDown.
                                    _dcValue = FnPrice.DiscountRoundUpDown(_dcValue);
                                }
                                // dtrow에 특별DC계산 값을 대입함.
                                dtRow["dc"] = _dcValue;
                            }
                        }
                        break;
                }

                bool rst = false;
                if (isMstUpdate)
                {
                    if (e.Column.FieldName == "dealdate")
                    {
                        // A date change may move the row to another master, so it goes through
                        // UpdateMasterDealdate instead of a plain field update.
                        rst = UpdateMasterDealdate((DateTime)valueNew, dtRowMst, dtRow);
                    }
                    else
                    {
                        TableBase.ChangedAssign(dtRowMst, fieldName, valueNew);
                        rst = UpdateMaster(fieldName, dtRowMst);
                    }
                    if (rst)
                    {
                        // The master save already covers this row, so its pending changes are
                        // accepted.
                        dtRow.AcceptChanges();
                        if (e.Column.FieldName == "dealdate")
                        {
                            // After a date change, the sum grids are refreshed with the flags
                            // false, true, false.
                            RefreshSumGridAll(false, true, false);
                        }
                        else // 같은 midx의 다른 행에도 반영
                        {
                            // Other detail rows of the same master get the new value; rows with
                            // seq 0 keep their change pending rather than accepted.
                            foreach (DataRow _detRow in m_dtTableDet.Select($"midx = {dtRow["midx"]} AND seq <> {dtRow["seq"]}"))
                            {
                                _detRow[e.Column.FieldName] = valueNew;
                                if ((int)_detRow["seq"] != 0)
                                {
                                    _detRow.AcceptChanges();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed master save rolls back both the master row and the detail row.
                        dtRowMst.RejectChanges();
                        dtRow.RejectChanges();
                    }
                }
                else
                {
                    // A column that lives only on the detail row is saved by UpdateDetail; on
                    // failure the row goes back to its previous values.
                    if (!UpdateDetail(dtRow, e.Column.FieldName))
                    {
                        dtRow.RejectChanges();
                    }
                }
                #endregion
            }
            // The master's update time is stamped unless the master is new or was just saved
            // through isMstUpdate.
            if (IsNewMaster(dtRowMst) == false)
            {
                if (!isMstUpdate)
                {
                    // 마스터의 수정일시를 업데이트
                    UpdateMaster("data_updated", dtRowMst);
                }
            }
        }
        #endregion

        #region UpdateMasterDealdate()

        /// <summary>
        /// 상세행의 거래일자 변경
        /// </summary>
        public bool UpdateMasterDealdate(DateTime _dealdate, DataRow _dtRowMstFrom, DataRow _dtRowDet)
        {
            // 마감체크
            if (DateTime.Compare(_dealdate, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                // Compare <= 0 means the new date is on or before the last closing date, which is
                // refused.
                MsgBox.ShowInformation($"마감일({GVar.ConfigDB.LastClosingDate:yyyy-MM-dd}) 이전으로 거래일자를 변경할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", "");
                return false;
            }
            // 과거일자 권한
            if (IsClosedPastDay(_dealdate))
            {
                // Only the wording differs between SALE and purchase mode.
                if (m_bizMode == BizMode.SALE)
                {
                    MsgBox.ShowInformation("거래일자를 과거일자로 변경할 권한이 없습니다.\n[과거일자 정비전표 수정삭제] 권한 부여시 가능합니다.", "");
                }
                else
                {
                    MsgBox.ShowInformation("거래일자를 과거일자로 변경할 권한이 없습니다.\n[과거일자 매입전표 수정삭제] 권한 부여시 가능합니다.", "");
                }
                return false;
            }

            int iMidx = (int)_dtRowDet["midx"];
            // iSeqCount is the number of detail lines of the current master; it decides whether
            // the whole master can change date.
            int iSeqCount = GetSeqCount(iMidx);
            DataRow dtRowMstTo = null;
            bool isOnlyMasterDateChange = false;
            int dateExistMidx;
            int iRowState = -1;
            // 변경할 일자에 이미 있는 midx를 찾는다. 타사업장 내역은 제외
            string condition = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0 AND midx <> {2}"
                                            , _dealdate, _dtRowDet["ocode"], iMidx);
            // The target master is looked up as in CellValueChanged: first among detail rows on
            // the new date, then among masters without any detail.
            object oTemp = m_dtTableDet.Compute("MAX(midx)", condition);
            if (oTemp == DBNull.Value)
            {
                oTemp = FindEmptyMidx(_dealdate, (int)_dtRowDet["ocode"], iMidx);
            }

            if (oTemp == DBNull.Value)
            {
                // A dateExistMidx of 0 means no master exists on the new date.
                dateExistMidx = 0;
            }
            else
            {
                dateExistMidx = (int)oTemp;
            }

            // 변경할 일자에 midx가 없고 현재 midx의 상세가 1건뿐이면 마스터의 일자만 변경한다.
            if (dateExistMidx <= 0 && iSeqCount == 1)
            {
                // Three cases follow. No target master and a single line: only the master's date
                // changes. A target exists: the line moves into it. No target and several lines: a
                // new master is created and the line moves into it.
                isOnlyMasterDateChange = true;
            }

            if (isOnlyMasterDateChange == false)
            {
                if (dateExistMidx == 0)
                {
                    // 새 마스터 행삽입
                    dtRowMstTo = InsertMaster(_dtRowDet);
                    // InsertMaster takes the master date from the detail row, which already holds
                    // the new date; its permission checks use the focused row's date.
                    if (dtRowMstTo == null)
                    {
                        return false;
                    }
                    dateExistMidx = (int)dtRowMstTo["midx"];
                    // iRowState goes to UpdateMidx by reference: 1 when a new master was just
                    // created, otherwise -1.
                    iRowState = 1;
                }
                else
                {
                    dtRowMstTo = m_dtTableMst.Rows.Find(dateExistMidx);
                }
                _dtRowDet["seq"] = -1;
                _dtRowDet["midx"] = dateExistMidx;
                _dtRowDet["data_updater"] = GVar.LoginUser.UserCode;

                // 로그용 마스터 행: 이전 마스터 정보에 변경될 midx, 일자를 대입
                DataTable dtTableMstLog = m_dtTableMst.Clone();
                // The log row is a copy of the old master in a cloned table, with the target midx
                // and date, so m_dtTableMst itself is not changed.
                dtTableMstLog.ImportRow(_dtRowMstFrom);
                DataRow dtRowMstLog = dtTableMstLog.Rows[0];
                dtRowMstLog["midx"] = dtRowMstTo["midx"];
                dtRowMstLog["dealdate"] = dtRowMstTo["dealdate"];

                // Logging is skipped when the source master is new. IsMdiActiveYn switches logging
                // back on once, and is then reset.
                m_dbDet.IsSkipLog = IsNewMaster(iMidx);
                if (m_dbDet.IsSkipLog && IsMdiActiveYn)
                {
                    m_dbDet.IsSkipLog = false;
                    IsMdiActiveYn = false;
                }
                if (!m_dbDet.UpdateMidx(dtRowMstLog, _dtRowDet, ref iRowState, DataInputPath.NONE))
                {
                    return false;
                }
                // After the move, the row takes the target master's columns and its changes are
                // accepted.
                RefreshMastColumnsInDetRow(_dtRowDet, dateExistMidx, true);
                _dtRowDet.AcceptChanges();
            }
            else
            {
                // When ChangedAssign gives false, the master is not updated and the method returns
                // false.
                if (!TableBase.ChangedAssign(_dtRowMstFrom, "dealdate", _dealdate))
                {
                    return false;
                }
                if (!UpdateMaster("dealdate", _dtRowMstFrom))
                {
                    return false;
                }
                // data_updater is saved only when it changed, while the update time is saved every
                // time.
                if (TableBase.ChangedAssign(_dtRowDet, "data_updater", GVar.LoginUser.UserCode))
                {
                    m_dbDet.UpdateRowUpdater(_dtRowDet);
                }
                m_dbDet.UpdateRowUpdated(_dtRowDet);

                // 마지막 빈 행이 같은 midx를 참조하고 있으면 초기화
                DataRow lastRow = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];
                if (lastRow["midx"] != DBNull.Value && (int)lastRow["midx"] == iMidx)
                {
                    ClearMastColumnsInDetRow(lastRow, false);
                }
            }
            return true;
        }

        #endregion

        #region UpdateMaster()

        /// <summary>
        /// Mst 테이블 수정
        /// </summary>
        /// <param name="_fieldName"></param>
        /// <param name="_dtRowMst"></param>
        private bool UpdateMaster(string _fieldName, DataRow _dtRowMst)
        {
            // Stamping data_updated skips the edit-rights check, so the timestamp can be written
            // on any master.
            if (_fieldName != "data_updated")
            {
                if (CheckEditable(_dtRowMst, 0, true, false) == false)
                {
                    return false;
                }
            }

            // The updater code and name are set on every call, before validation.
            TableBase.ChangedAssign(_dtRowMst, "data_updater", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(_dtRowMst, "data_updater_name", GVar.LoginUser.UserName);

            if (_fieldName == "data_updated")
            {
                // If the timestamp value is unchanged, nothing is written and true is returned, so
                // callers do not treat it as a failure.
                if (TableBase.ChangedAssign(_dtRowMst, "data_updated", DateTime.Now) == false)
                {
                    return true; // 강제로 true를 돌려줍니다.
                }
            }

            if (!m_dbMst.IsValidInput(SaveMode.EDIT, _dtRowMst))
            {
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }
                return false;
            }

            // 일자 수정시 로그를 남기기 위해 수정 전 마스터를 클론에 보관한다.
            bool isMidxEditMode = false;
            DataTable dtTableMidxClone = null;
            // A pre-edit copy is kept only for a dealdate change on a master that is saved or has
            // receipt_yn set; it feeds the per-line logs below.
            if (IsNewMaster(_dtRowMst) == false || (bool)_dtRowMst["receipt_yn"])
            {
                if (_fieldName == "dealdate")
                {
                    isMidxEditMode = true;
                    dtTableMidxClone = m_dtTableMst.Clone();
                    dtTableMidxClone.ImportRow(_dtRowMst);
                }
            }

            // UpdateField writes only the named column of the master row.
            if (!m_dbMst.UpdateField(_dtRowMst, _fieldName, true, false))
            {
                return false;
            }

            // 발행건 수정시 미발행 [On/Off] 설정: 해당 내역이 발행건이면 수정시 미발행건으로 변경된다.
            if (bool.Parse(GVar.ConfigDB.GetValue("발행건수정시미발행", "True")) && _fieldName != "data_updated")
            {
                // With the setting on (default "True"), any edit other than the timestamp clears
                // receipt_yn and receipt_date, saves the flag, and copies it into that master's
                // detail rows.
                TableBase.ChangedAssign(_dtRowMst, "receipt_yn", false);
                TableBase.ChangedAssign(_dtRowMst, "receipt_date", DBNull.Value);
                if (!m_dbMst.UpdateField(_dtRowMst, "receipt_yn", true, false))
                {
                    return false;
                }
                RefreshMastColumnInDetRows((int)_dtRowMst["midx"], "receipt_yn");
            }
            
            if (isMidxEditMode && m_dtTableDet.Rows.Count > 0)
            {
                // Only detail rows with seq > 0 are logged, each against the pre-edit master copy.
                DataRow[] arDetMidxSeq = m_dtTableDet.Select($"midx = {_dtRowMst["midx"]} AND seq > 0");
                ProgressDialog d = null;
                if (arDetMidxSeq.Length > 0)
                {
                    d = new ProgressDialog();
                    d.Show(Owner, "수정 로그 기록중...", arDetMidxSeq.Length);
                }
                for (int i = 0; i < arDetMidxSeq.Length; i++)
                {
                    m_dbDet.WriteUpdatedLog(dtTableMidxClone.Rows[0], arDetMidxSeq[i], -1, DataInputPath.BASIC);
                    d?.Increase();
                }
                d?.Close();
            }
            return true;
        }

        #endregion

        #region InsertMaster()

        /// <summary>
        /// 마스터 행삽입
        /// </summary>
        /// <param name="_dtRowDet"></param>
        private DataRow InsertMaster(DataRow _dtRowDet)
        {
            // The permission checks use the focused row's date, or today when no row is focused.
            DateTime dateDealDate = GetFocusedRowDate();
            
            // 읽기전용 권한인지 체크
            if (m_isReadOnlyAuth)
            {
                // Read-only users cannot create a master; null tells the caller to drop the new
                // row.
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.", "");
                return null;
            }

            // 입력권한 체크
            if (!GVar.Auth.CheckAuth(nameof(SaleSaveUC), m_bizMode.ToString(), AuthorityType.INPUT, false, true, true))
            {
                // CheckAuth handles the message itself, so this exit only returns null.
                return null;
            }

            // 마감된 자료인지 체크
            if (IsClosedDate(dateDealDate))
            {
                // A closed date blocks creating the master.
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.", "");
                return null;
            }

            // 과거일자 수정권한 체크
            if (IsClosedPastDay(dateDealDate))
            {
                // As in UpdateMasterDealdate, only the wording differs by mode.
                if (m_bizMode == BizMode.SALE)
                {
                    MsgBox.ShowInformation("과거일자 정비 자료를 수정/삭제할 권한이 없습니다.", "");
                }
                else
                {
                    MsgBox.ShowInformation("과거일자 매입 자료를 수정/삭제할 권한이 없습니다.", "");
                }

                return null;
            }

            // tableMst에 새로운 row 끼워넣기
            DataRow dtRowMst = AddNewMaster();

            // 데이터 대입
            if (!AssignMasterData(dtRowMst, _dtRowDet))
            {
                // Header values from the screen are copied into the new master before validation.
                return null;
            }

            if (!m_dbMst.IsValidInput(SaveMode.ADDNEW, dtRowMst))
            {
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }
                return null;
            }

            // 새 행추가(midx)
            if (!m_dbMst.InsertRow(dtRowMst, true))
            {
                // If InsertRow fails, null is returned; the detached master row is not used
                // further.
                return null;
            }

            // midx is read after InsertRow succeeds and becomes the detail row's link.
            int midx = (int)dtRowMst["midx"];
            // 저장된 마스터의 midx를 상세행에 대입
            _dtRowDet["midx"] = midx;
            // The detail row takes the new master's columns, with the third flag true.
            RefreshMastColumnsInDetRow(_dtRowDet, midx, true);
            return dtRowMst;
        }

        /// <summary>
        /// 화면 입력값을 마스터 행에 대입
        /// </summary>
        /// <param name="_dtRowMst"></param>
        /// <param name="_dtRowDet"></param>
        /// <returns></returns>
        private bool AssignMasterData(DataRow _dtRowMst, DataRow _dtRowDet)
        {
            // The master gets the detail row's date and office; the other values come from the
            // header controls: customer, car, km, remarks, extra-repair check, charger and
            // delivery date.
            TableBase.ChangedAssign(_dtRowMst, "dealdate", _dtRowDet["dealdate"]);
            TableBase.ChangedAssign(_dtRowMst, "ccode", m_dtRowCust["code"]);
            // An empty car code is stored as DBNull rather than as a number.
            TableBase.ChangedAssign(_dtRowMst, "car_code", string.IsNullOrEmpty(fbCustomerCar.Code) ? (object)DBNull.Value : fbCustomerCar.GetCodeToInt());
            TableBase.ChangedAssign(_dtRowMst, "km", GMod.ConvertToDouble(txtKm.Text));
            TableBase.ChangedAssign(_dtRowMst, "remarks", txtRemarks.Text);
            TableBase.ChangedAssign(_dtRowMst, "add_repair_yn", chkAddRepairYn.IsChecked);
            TableBase.ChangedAssign(_dtRowMst, "charge_code", GMod.ConvertToInt(fbMstCharger.Code));
            TableBase.ChangedAssign(_dtRowMst, "ocode", _dtRowDet["ocode"]);
            // 출고예정일은 값유무로 체크
            if (deDlivydate.EditValue != null)
            {
                // An empty delivery-date editor leaves dlivydate as DBNull.
                TableBase.ChangedAssign(_dtRowMst, "dlivydate", deDlivydate.DateTime);
            }
            else
            {
                TableBase.ChangedAssign(_dtRowMst, "dlivydate", DBNull.Value);
            }
            TableBase.ChangedAssign(_dtRowMst, "car_number", fbCustomerCar.Text);
            return true;
        }

        #endregion

        #region 마스터행 조정 관련

        //=====================================================
        // AddNewMaster()
        //=====================================================
        /// <summary>
        /// 마스터 신규행 생성
        /// </summary>
        /// <returns></returns>
        private DataRow AddNewMaster()
        {
            // The new row gets is_new = 1 and creator and updater stamps.
            var rowMst = m_dbMst.GetNewRow(m_dtTableMst);
            rowMst["is_new"] = 1;
            rowMst["input_type"] = DataInputPath.BASIC;
            rowMst["data_creator"] = GVar.LoginUser.UserCode;
            rowMst["data_creator_name"] = GVar.LoginUser.UserName;
            rowMst["data_updater"] = GVar.LoginUser.UserCode;
            rowMst["data_updater_name"] = GVar.LoginUser.UserName;
            // AcceptChanges makes these values the row's original state, so only the later
            // ChangedAssign calls count as edits.
            rowMst.AcceptChanges();

            return rowMst;
        }

        /// <summary>
        /// 현재 포커스된 row의 dealdate를 구해옴. 포커스된 row가 없으면 오늘 날짜 반환
        /// </summary>
        /// <returns></returns>
        private DateTime GetFocusedRowDate()
        {
            // Returns the focused row's dealdate, or today when no row is focused.
            var dtRowView = (DataRowView)dataGrid1.GetFocusedRow();
            if (dtRowView == null)
            {
                return DateTime.Today;
            }

            return (DateTime)dtRowView["dealdate"];
        }

        /// <summary>
        /// 그리드 row에서 midx 얻기
        /// </summary>
        /// <param name="_rowHandle"></param>
        /// <returns></returns>
        private int GetRowMidx(int _rowHandle)
        {
            // Negative handles do not map to a data row, so -1 is returned, as it is for a row
            // with no key.
            if (_rowHandle < 0)
            {
                return -1;
            }
            // Reads the KeyField column of dataGrid1's row.
            var dtRowView = dataGrid1.GetRow(_rowHandle) as DataRowView;
            if (dtRowView == null || dtRowView.Row[m_dbDet.KeyField] == DBNull.Value)
            {
                return -1;
            }

            return (int)dtRowView.Row[m_dbDet.KeyField]; // midx(마스터 key)
        }

        /// <summary>
        /// 부품 그리드 row에서 seq 얻기
        /// </summary>
        /// <param name="_rowHandle"></param>
        /// <returns></returns>
        private int GetRowMidxSeq(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return -1;
            }
            // Reads the KeyField2 column from dataGrid2, the part grid.
            var dtRowView = dataGrid2.GetRow(_rowHandle) as DataRowView;
            if (dtRowView == null || dtRowView.Row[m_dbDet.KeyField2] == DBNull.Value)
            {
                return -1;
            }

            return (int)dtRowView.Row[m_dbDet.KeyField2]; // seq(상세 key)
        }
        
        /// <summary>
        /// 상세가 없는 Mst 테이블의 midx값을 가져온다. 없으면 DBNull 반환
        /// </summary>
        /// <param name="_dealdate"></param>
        /// <param name="_ocode"></param>
        /// <returns></returns>
        private object FindEmptyMidx(DateTime _dealdate, int _ocode, int curMidx)
        {
            // Returns the highest midx among masters on the date and office (other than curMidx)
            // that no detail row references. For example, masters 12, 9 and 7 with detail rows on
            // 12 and 9 give 7.
            object oMidx = DBNull.Value;

            // Mst Rows에서 내림차순 midx 검색결과를 한 줄씩 뒤져보며 Det Rows에 midx값이 속해있는지 체크함.
            // 속하지 않았으면 이 값으로 반환
            string condition = $"dealdate = '{_dealdate}' AND ocode = {_ocode} AND midx <> {curMidx}";
            // Masters are scanned in descending midx order, so the newest empty master is found
            // first.
            DataRow[] masterRows = m_dtTableMst.Select(condition, "midx desc");
            if (masterRows.Length == 0)
            {
                return oMidx;
            }
            // The same filter runs on the detail table to collect the distinct midx values that
            // are already in use.
            int[] 
            detailRows = (from r in m_dtTableDet.Select(condition)
                select GMod.ConvertToInt(r["midx"].ToString())).Distinct().ToArray();
            foreach (DataRow r in masterRows)
            {
                if (detailRows.Length == 0 || detailRows.Contains((int)r["midx"]) == false)
                {
                    oMidx = (int)r["midx"];
                    break;
                }
            }

            return oMidx;
        }

        /// <summary>
        /// 마스터를 참조하는 Det Table의 칼럼 초기화
        /// </summary>
        private void ClearMastColumnsInDetRow(DataRow _dtRowDet, bool _keepConstInfo = false)
        {
            // Breaks the link to the master and resets the copied master fields, so the row can be
            // attached again later.
            _dtRowDet["midx"] = DBNull.Value;
            _dtRowDet["dealseq"] = 0;
            _dtRowDet["dealnum"] = string.Empty;
            _dtRowDet["receipt_yn"] = false;
            _dtRowDet["receipt_date"] = DBNull.Value;
        }

        #endregion
    }
}
