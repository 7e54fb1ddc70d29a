/*
 * Drives the row buttons of a slip-detail grid (dataGrid1 over m_dtTableDet) and the helper
 * queries over the master table m_dtTableMst that those buttons and the reload path rely on.
 * Insert and move handlers pass through the same gates in order: the sort combo must be at index
 * 0, the rows must share one midx and belong to the logged-in office, and IsOneMidx may reload the
 * sheet around the current row before an editability check. The actual row change is delegated to
 * m_dbDet, and a success resets m_InsertedSeq1 and m_InsertedSeq2 to 0. LoadMaster rebuilds
 * m_dtTableMst from SQL and keys it on m_dbMst.KeyField, so the Rows.Find calls elsewhere depend
 * on it having run. RefreshDataTable ties the reload together: it clears the screen, reloads the
 * sheet, checks for a trade-stopped customer and may switch the screen to read-only.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.DbObject;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// 매입장
    /// </summary>
    public partial class BuySaveUC : MdiChildCommon
    {
        #region ===============================
        /// <summary>
        /// 전표삽입용 빈 행 추가 클릭이벤트
        /// </summary>
        private void btnRowInsert_Click(object sender, RoutedEventArgs e)
        {
            // Read once here and compared later with the focused row's ocode, so rows saved by
            // another office are refused.
            int officeCode = GVar.LoginUser.OfficeCode;

            // 정렬기준이 입력순서일 경우만 가능
            if (cmbSort.SelectedIndex != 0)
            {
                // The message names the sort option and the action, and focus moves to the combo
                // so the user can switch the sort before retrying.
                MsgBox.ShowInformation(string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다."
                    , "순번", "행삽입"), "");
                cmbSort.Focus();
                return;
            }

            // focus row idx
            int curRowIndex = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, dataGrid1, tableView1.FocusedRowHandle);

            // A negative index means the focused row handle has no valid insert position, and the
            // handler exits without a message of its own.
            if (curRowIndex < 0)
            {
                return;
            }

            // A row whose midx is null is not yet tied to a master slip, so there is nothing to
            // insert into.
            DataRow curRowDet = (dataGrid1.GetFocusedRow() as DataRowView).Row;
            if (curRowDet["midx"] == DBNull.Value)
            {
                return;
            }

            // curMidx and curSeq are kept so that RefreshSheet can put focus back on this row if
            // the sheet has to be reloaded below.
            int curMidx = Convert.ToInt32(curRowDet["midx"]);
            int curSeq = Convert.ToInt32(curRowDet["seq"]);

            // Only the office that owns a row may change it; ocode must be non-null here or the
            // conversion throws.
            if (Convert.ToInt32(curRowDet["ocode"]) != officeCode)
            {
                MsgBox.ShowInformation(string.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", "행삽입"), "");
                return;
            }

            //  TWT_DETAILS에서 midx로 필터하여 보여줄 때, 그 내역에 있는 midx 가 아닌 다른 midx로 된 행이 끼어 있는지 
            if (IsOneMidx(true) == false)
            {
                // When the detail table holds rows of more than one midx, the sheet is reloaded
                // around this row, and the insert index is recomputed because the old row handles
                // no longer apply.
                RefreshSheet(curMidx, curSeq, -1, false);
                curRowIndex = m_dbDet.GetListIndexValidInsertRow(m_dtTableDet, dataGrid1, tableView1.FocusedRowHandle);
                if (curRowIndex < 0)
                {
                    return;
                }
            }

            // Find uses the primary key set by LoadMaster and returns null when the midx is not in
            // the master table; CheckEditable receives that row as it is.
            DataRow curRowMst = m_dtTableMst.Rows.Find(curMidx);

            // check editable
            if (CheckEditable(curRowMst, 0, true, true) == false)
            {
                return;
            }

            // insert empty row
            bool insertOk = m_dbDet.InsertEmptyRow(curRowIndex, dataGrid1, AddNewRow, IsTabStopColumn);

            // The two inserted-seq markers are cleared only when the insert succeeds, so a failed
            // insert leaves them as they were.
            if (insertOk)
            {
                m_InsertedSeq1 = 0;
                m_InsertedSeq2 = 0;
            }
        }

        /// <summary>
        /// 하나의 전표내역에서 행이동 처리
        /// </summary>
        private void btnRowUp_Click(object sender, RoutedEventArgs e)
        {
            int officeCode = GVar.LoginUser.OfficeCode;

            // 정렬기준이 입력순서일 경우만 가능
            if (cmbSort.SelectedIndex != 0)
            {
                MsgBox.ShowInformation(string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다."
                    , "순번", "행이동"), "");
                cmbSort.Focus();
                return;
            }

            // Rows with a null midx are ignored by this check, while an empty selection fails it.
            if (IsOneMidxSelectedRows() == false)
            {
                MsgBox.ShowInformation("같은 거래번호의 자료들만 선택해 주세요.", "");
                return;
            }

            // This runs before SelectedItems[0] is read below, so an invalid selection never
            // reaches the indexing.
            if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
            {
                return;
            }

            // Because all selected rows share one midx, the first selected row stands for the
            // whole group in the office and editability checks.
            DataRow curRowDet = (DataRow)((DataRowView)dataGrid1.SelectedItems[0]).Row;

            if (curRowDet["midx"] == DBNull.Value)
            {
                return;
            }

            int curMidx = Convert.ToInt32(curRowDet["midx"]);
            int curSeq = Convert.ToInt32(curRowDet["seq"]);

            if (Convert.ToInt32(curRowDet["ocode"]) != officeCode)
            {
                MsgBox.ShowInformation(string.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", "행이동"), "");
                return;
            }

            if (IsOneMidx(true) == false)
            {
                // Unlike the insert path, the reload here passes true, and the move validity is
                // checked again because the reload can change the selection.
                RefreshSheet(curMidx, curSeq, -1, true);

                if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
                {
                    return;
                }
            }

            // check editable
            if (CheckEditableSelectedRows(0, true, true) == false)
            {
                return;
            }

            int nextMidx;
            // Move handlers differ only in this direction value; the gating sequence is the same
            // as in the down and direct handlers.
            TableBase.MoveRowDirection direction = TableBase.MoveRowDirection.UP;

            // IsValidMoveRows2 supplies nextMidx through its out parameter, and MoveRows needs
            // that value to perform the move.
            if (m_dbDet.IsValidMoveRows2(m_dtTableDet, dataGrid1, direction, out nextMidx))
            {
                if (m_dbDet.MoveRows(m_dtTableDet, dataGrid1, direction, nextMidx))
                {
                    m_InsertedSeq1 = 0;
                    m_InsertedSeq2 = 0;
                }
            }
        }

        /// <summary>
        /// 하나의 전표내역에서 행이동 처리
        /// </summary>
        private void btnRowDown_Click(object sender, RoutedEventArgs e)
        {
            int officeCode = GVar.LoginUser.OfficeCode;

            // 정렬기준이 입력순서일 경우만 가능
            if (cmbSort.SelectedIndex != 0)
            {
                MsgBox.ShowInformation(string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다."
                    , "순번", "행이동"), "");
                cmbSort.Focus();
                return;
            }

            // 같은 거래번호의 자료들만 선택해 주세요
            if (IsOneMidxSelectedRows() == false)
            {
                MsgBox.ShowInformation("같은 거래번호의 자료들만 선택해 주세요.", "");
                return;
            }

            if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
            {
                return;
            }

            DataRow curRowDet = ((DataRowView)dataGrid1.SelectedItems[0]).Row;
            if (curRowDet["midx"] == DBNull.Value)
            {
                return;
            }

            int curMidx = Convert.ToInt32(curRowDet["midx"]);
            int curSeq = Convert.ToInt32(curRowDet["seq"]);

            if (Convert.ToInt32(curRowDet["ocode"]) != officeCode)
            {
                MsgBox.ShowInformation(string.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", "행이동"), "");
                return;
            }

            if (IsOneMidx(true) == false)
            {
                RefreshSheet(curMidx, curSeq, -1, true);

                if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
                {
                    return;
                }
            }

            // check editable
            if (CheckEditableSelectedRows(0, true, true) == false)
            {
                return;
            }

            int nextMidx;
            // The same gates as the up handler, with DOWN passed through IsValidMoveRows2 and
            // MoveRows.
            TableBase.MoveRowDirection direction = TableBase.MoveRowDirection.DOWN;

            if (m_dbDet.IsValidMoveRows2(m_dtTableDet, dataGrid1, direction, out nextMidx))
            {
                if (m_dbDet.MoveRows(m_dtTableDet, dataGrid1, direction, nextMidx))
                {
                    m_InsertedSeq1 = 0;
                    m_InsertedSeq2 = 0;
                }
            }
        }

        /// <summary>
        /// 하나의 전표내역에서 행이동 처리
        /// </summary>
        private void btnRowMove_Click(object sender, RoutedEventArgs e)
        {
            int officeCode = GVar.LoginUser.OfficeCode;

            // 정렬기준이 입력순서일 경우만 가능
            if (cmbSort.SelectedIndex != 0)
            {
                MsgBox.ShowInformation(string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다."
                    , "순번", "행이동"), "");
                cmbSort.Focus();
                return;
            }

            if (IsOneMidxSelectedRows() == false)
            {
                MsgBox.ShowInformation("같은 거래번호의 자료들만 선택해 주세요.", "");
                return;
            }

            if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
            {
                return;
            }

            DataRow curRowDet = ((DataRowView)dataGrid1.SelectedItems[0]).Row;
            if (curRowDet["midx"] == DBNull.Value)
            {
                return;
            }

            int curMidx = Convert.ToInt32(curRowDet["midx"]);
            int curSeq = Convert.ToInt32(curRowDet["seq"]);

            if (Convert.ToInt32(curRowDet["ocode"]) != officeCode)
            {
                MsgBox.ShowInformation(string.Format("타사업장에서 처리한 내역은 {0} 할 수 없습니다!", "행이동"), "");
                return;
            }

            if (IsOneMidx(true) == false)
            {
                RefreshSheet(curMidx, curSeq, -1, true);

                if (m_dbDet.IsValidMoveRows1(m_dtTableDet, dataGrid1) == false)
                {
                    return;
                }
            }

            // check editable
            if (CheckEditableSelectedRows(0, true, true) == false)
            {
                return;
            }

            int nextMidx;
            // DIRECT follows the same validation and move path as UP and DOWN.
            TableBase.MoveRowDirection direction = TableBase.MoveRowDirection.DIRECT;

            if (m_dbDet.IsValidMoveRows2(m_dtTableDet, dataGrid1, direction, out nextMidx))
            {
                if (m_dbDet.MoveRows(m_dtTableDet, dataGrid1, direction, nextMidx))
                {
                    m_InsertedSeq1 = 0;
                    m_InsertedSeq2 = 0;
                }
            }
        }

        private void btnMultiEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            DetailsSplit();
        }

        private void btnDateChange_Click(object sender, RoutedEventArgs e)
        {
            DetailsDateChange();
        }

        private void btnCustChange_Click(object sender, RoutedEventArgs e)
        {
            // When the customer change reports failure, the selection is cleared so no rows stay
            // selected for a later action.
            if (DetailsCutomerChange() == false)
            {
                dataGrid1.UnselectAll();
            }
        }

        private void btnProdFilter_Click(object sender, RoutedEventArgs e)
        {
            // A table with at most one row counts as having no entered details, matching the
            // single trailing row that IsOneMidx handles separately.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                MsgBox.ShowInformation("부품필터 할 내역이 없습니다.\n먼저 전표입력 후 사용가능합니다.", "");
                return;
            }

            // The prompt is pre-filled with the last text saved under 부품필터_TEXT, and the text is
            // saved back only when it is not blank.
            string savedText = InputBox.Show(Owner, "내역에서 찾을 부품명을 입력하세요.", m_cfgForm.GetValue("부품필터_TEXT", string.Empty), "부품필터");
            if (!string.IsNullOrWhiteSpace(savedText))
            {
                m_cfgForm.SetValue("부품필터_TEXT", savedText);

                // Single quotes are doubled so the input stays inside the LIKE literal, and the %
                // on each side matches any substring; input O'ring becomes '%O''ring%'.
                dataGrid1.FilterString = "[pname] LIKE '%" + savedText.Replace("'", "''") + "%'";

                // When no row passes the filter, the filter is removed again so the grid is not
                // left empty.
                if (dataGrid1.VisibleRowCount == 0)
                {
                    MsgBox.ShowInformation("전표내역에 입력한 부품이 없습니다.\n" + "입력 부품명: " + savedText, "");
                    dataGrid1.FilterString = string.Empty;
                    return;
                }
            }
            else
            {
                // Blank or cancelled input clears any existing product filter.
                dataGrid1.FilterString = string.Empty;
                return;
            }
        }

        private void btnProdInfo_Click(object sender, RoutedEventArgs e)
        {
            // GetRowProductCode shows its own message and returns -1 or 0 for an unusable row, and
            // pcode <= 0 catches both cases.
            int pcode = GetRowProductCode(tableView1.FocusedRowHandle);
            if (pcode <= 0)
            {
                return;
            }

            // The product editor opens modally in EDIT mode for the focused row's product code.
            ProductSaveWindow savewin = new ProductSaveWindow(SaveMode.EDIT)
            {
                Owner = Owner,
                Code = pcode.ToString()
            };

            bool? t1 = savewin.ShowDialog();
            if (t1 != null)
            {
                if (t1 == true)
                {
                }
            }
        }

        private void btnCustInfo_Click(object sender, RoutedEventArgs e)
        {
            // An empty customer code means no customer is chosen, so the info window is not
            // opened.
            if (fbCustomer.Code == string.Empty)
            {
                MessageBox.Show("거래처를 선택해주세요.");
                return;
            }

            ShowCustomerInfoWindow(fbCustomer.GetCodeToInt(0));
        }
        #endregion

        #region ===============================
        private void cmbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing in RemovedItems means no earlier selection was replaced, as when the combo
            // first gets its value, so nothing is saved or reloaded.
            if (e.RemovedItems.Count == 0 || cmbSort.Items.Count == 0)
            {
                return;
            }

            // The index is saved as a string in the form settings.
            m_cfgForm.SetValue("cmbSort", cmbSort.SelectedIndex.ToString());

            if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 1)
            {
                // The sheet is reloaded around the last refreshed midx with no active row when
                // there are details to reorder.
                RefreshSheet(m_iLastRefreshMidx, -1, -1, false);
            }
        }

        /// <summary>
        /// 지정 행의 midx 획득
        /// </summary>
        private int GetRowKey(int _rowHandle, out int _midx)
        {
            // Returns the seq (KeyField2) and gives the midx through _midx; a negative handle
            // gives -1 for both.
            _midx = -1;

            if (_rowHandle < 0)
            {
                return -1;
            }

            DataRowView drv = dataGrid1.GetRow(_rowHandle) as DataRowView;
            _midx = Convert.ToInt32(drv.Row[m_dbDet.KeyField]);

            return Convert.ToInt32(drv.Row[m_dbDet.KeyField2]);
        }

        /// <summary>
        /// Returns -1 for a negative handle, a missing row view or a null key, so callers can treat
        /// any negative result as no master.
        /// </summary>
        private int GetRowMidx(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return -1;
            }

            DataRowView drv = dataGrid1.GetRow(_rowHandle) as DataRowView;

            if (drv == null || drv.Row[m_dbDet.KeyField] == DBNull.Value)
            {
                return -1;
            }

            return Convert.ToInt32(drv.Row[m_dbDet.KeyField]);
        }

        public int GetFocusedRowMidxSeq(out int _seq)
        {
            // Both outputs stay -1 when there is no focused row or its midx is null.
            _seq = -1;

            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();

            if (drv == null || drv.Row["midx"] == DBNull.Value)
            {
                return -1;
            }

            _seq = Convert.ToInt32(drv.Row["seq"]);

            return Convert.ToInt32(drv.Row["midx"]);
        }

        public int GetFocusedRowMidx()
        {
            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();

            if (drv == null || drv.Row["midx"] == DBNull.Value)
            {
                return -1;
            }

            return Convert.ToInt32(drv.Row["midx"]);
        }

        /// <summary>
        /// Sheet에서 선택한 행(들) 같은 값인지
        /// </summary>
        private bool IsSameValueSelectedRows(string _fieldName)
        {
            // An empty selection is false, null values are skipped, and the first non-null value
            // becomes the reference: 5, null, 5 gives true and 5, 7 gives false.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                return false;
            }

            int midx = -1;

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if (drv[_fieldName] != DBNull.Value)
                {
                    if (midx == -1)
                    {
                        midx = Convert.ToInt32(drv[_fieldName]);
                    }
                    else if (midx != Convert.ToInt32(drv[_fieldName]))
                    {
                        return false;
                    }
                }
            }

            // A selection whose values are all null also reaches here and counts as the same
            // value.
            return true;
        }

        /// <summary>
        /// Sheet에서 선택한 행(들) 같은 전표번호인지
        /// </summary>
        private bool IsOneMidxSelectedRows()
        {
            return IsSameValueSelectedRows(m_dbDet.KeyField);
        }

        /// <summary>
        /// TWT_DETAILS에서 midx로 필터하여 보여줄 때, 그 내역에 있는 midx 가 아닌 다른 midx로 된 행이 끼어 있는지 
        /// </summary>
        private bool IsOneMidx(bool _changeLastRowMidx)
        {
            // Compares every detail row's midx and, when asked, attaches the trailing row to the
            // single midx found; a null table counts as mixed.
            if (m_dtTableDet == null)
            {
                return false;
            }

            // With _changeLastRowMidx the last row is left out of the comparison; with 4 rows only
            // rows 0 to 2 are checked.
            int iCount = _changeLastRowMidx ? m_dtTableDet.Rows.Count - 1 : m_dtTableDet.Rows.Count;

            int midx = -1;
            int midx2;
            for (int row = 0; row < iCount; row++)
            {
                DataRow dr = m_dtTableDet.Rows[row];
                if (dr[m_dbDet.KeyField] == DBNull.Value)
                {
                    // A null midx counts as 0, so one null row among rows with midx 7 makes the
                    // result false.
                    midx2 = 0;
                }
                else
                {
                    midx2 = Convert.ToInt32(dr[m_dbDet.KeyField]);
                }

                if (midx == -1)
                {
                    midx = midx2;
                }
                else if (midx != midx2)
                {
                    return false;
                }
            }

            // When the table has no checked rows, midx stays -1 and the trailing row is left as it
            // is.
            if (_changeLastRowMidx && midx != -1)
            {
                DataRow firstDr = m_dtTableDet.Rows[0];
                DataRow lastDr = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];
                // The trailing row takes the shared midx and the first row's dealdate, its master
                // columns are refilled, and m_iLastRefreshMidx follows so a later re-sort reloads
                // this slip.
                if (lastDr["midx"] == DBNull.Value || Convert.ToInt32(lastDr["midx"]) != midx)
                {
                    lastDr["midx"] = midx;
                    lastDr["dealdate"] = firstDr["dealdate"];
                    RefreshMastColumnsInDetRow(lastDr, midx, false);
                    m_iLastRefreshMidx = midx;
                }
            }

            return true;
        }

        /// <summary>
        /// Sheet에서 선택한 행(들)의 midx 값들(중복없음)
        /// </summary>
        private int[] GetMidxsSelectedRows()
        {
            // Returns the distinct midx values of the selected rows, or null for an empty
            // selection.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                return null;
            }

            // The array is sized for the whole selection, so slots for rows with a null midx keep
            // 0 and a 0 then appears among the distinct results.
            int[] midxs = new int[dataGrid1.SelectedItems.Count];
            int index = -1;

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if (drv[m_dbDet.KeyField] != DBNull.Value)
                {
                    index++;
                    midxs[index] = Convert.ToInt32(drv[m_dbDet.KeyField]);
                }
            }

            return midxs.Distinct().ToArray();
        }

        /// <summary>
        /// <Midx> Sheet에서 선택한 행의 개수(no check)
        /// </summary>
        private int GetSelectedItemsCount(int _midx)
        {
            // Counts selected rows whose midx equals _midx; rows with a null midx never match.
            int selectCount = 0;

            if (dataGrid1.SelectedItems.Count == 0)
            {
                return 0;
            }

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                if (drv[m_dbDet.KeyField] != DBNull.Value)
                {
                    if (Convert.ToInt32(drv[m_dbDet.KeyField]) == _midx)
                    {
                        selectCount++;
                    }
                }
            }

            return selectCount;
        }

        /// <summary>
        /// 해당 midx 값들(중복없음)
        /// </summary>
        private int[] GetMidxs()
        {
            // Works like GetMidxsSelectedRows but over every detail row, with the same trailing-0
            // behaviour when some midx values are null.
            if (m_dtTableDet == null)
            {
                return null;
            }

            int[] midxs = new int[m_dtTableDet.Rows.Count];
            int index = -1;

            foreach (DataRow dr in m_dtTableDet.Rows)
            {
                if (dr[m_dbDet.KeyField] != DBNull.Value)
                {
                    index++;
                    midxs[index] = Convert.ToInt32(dr[m_dbDet.KeyField]);
                }
            }

            return midxs.Distinct().ToArray();
        }

        /// <summary>
        /// TWT_MASTER에서 2000년정도에 임시 midx 레코드(빈껍데기)가 남는 경우 재사용하기 위한 코드
        /// 예: SS220217001-190
        /// </summary>
        private object FindEmptyMidx(DateTime _dealdate, int _ocode, int curMidx)
        {
            // Looks for a master row on the same date and office, other than curMidx, that has no
            // detail rows, and returns its midx or DBNull when none is found.
            object emptyMidx = DBNull.Value;

            string filter = string.Format("dealdate = '{0}' AND ocode = {1} AND midx <> {2}", _dealdate, _ocode, curMidx);
            // Candidates are ordered by descending midx, so the highest unused one wins: with
            // masters 105 and 104 where only 105 has details, 104 is returned.
            DataRow[] drMidxs = m_dtTableMst.Select(filter, "midx desc");

            if (drMidxs.Length == 0)
            {
                return emptyMidx;
            }

            // The same filter is applied to the detail table, so a master counts as used only when
            // its details match that date and office.
            int[] usedMidx = m_dtTableDet.Select(filter)
                .Select(r => GMod.ConvertToInt(r["midx"].ToString()))
                .Distinct()
                .ToArray();

            foreach (DataRow row in drMidxs)
            {
                if (usedMidx.Length == 0 || usedMidx.Contains((int)row["midx"]) == false)
                {
                    emptyMidx = (int)row["midx"];
                    break;
                }
            }

            return emptyMidx;
        }

        /// <summary>
        /// Sheet에서 선택한 행(들)의 seq 값들(중복없음)
        /// 선택된 행들 중에서 새로 추가하는 행(seq=-1)은 제외
        /// </summary>
        private int[,] GetSelectedSeqs()
        {
            // Returns pairs of midx and seq for the selected rows, leaving out rows whose seq is
            // not positive.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                return null;
            }

            // Rows are sized for the whole selection, so when rows are skipped the trailing pairs
            // stay 0, 0.
            int[,] result = new int[dataGrid1.SelectedItems.Count, 2];
            int iCount = -1;

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                int seq = (int)drv[m_dbDet.KeyField2];
                if (seq > 0)
                {
                    iCount++;
                    result[iCount, 0] = (int)drv[m_dbDet.KeyField];
                    result[iCount, 1] = (int)drv[m_dbDet.KeyField2];
                }
            }

            return result;
        }

        /// <summary>
        /// 지정한 midx에 대한 totalacct data 행 수
        /// </summary>
        private int GetSeqCount(int _midx)
        {
            // DataTable.Compute counts the non-null seq values among rows with this midx and a
            // positive seq.
            return (int)m_dtTableDet.Compute("COUNT(seq)", "midx = " + _midx + " AND seq > 0");
        }

        private bool IsNewMaster(int _midx)
        {
            // This overload returns false for a missing table or row, while the DataRow overload
            // treats a null row as new.
            if (m_dtTableMst == null || m_dtTableMst.Rows.Count == 0)
            {
                return false;
            }

            DataRow row = m_dtTableMst.Rows.Find(_midx);
            if (row == null)
            {
                return false;
            }

            // LoadMaster selects 0 AS is_new for each row it loads, so a master counts as new only
            // if its flag was later set to 1.
            return Convert.ToInt64(row["is_new"]) == 1;
        }

        private bool IsNewMaster(DataRow _dtRowMst)
        {
            if (_dtRowMst == null)
            {
                return true;
            }

            return Convert.ToInt64(_dtRowMst["is_new"]) == 1;
        }

        private bool IsNewMasterSelectedRows()
        {
            // True only when every distinct selected midx is in the master table with a non-zero
            // is_new, and false for an empty selection.
            int[] midxs = GetMidxsSelectedRows();

            if (midxs == null)
            {
                return false;
            }

            foreach (int midx in midxs)
            {
                DataRow row = m_dtTableMst.Rows.Find(midx);
                if (row == null)
                {
                    return false;
                }

                if (Convert.ToInt64(row["is_new"]) == 0)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsClosedData(DataRow _dtRowMst)
        {
            if (_dtRowMst == null)
            {
                return false;
            }

            // A slip dated on or before the last closing date is closed; with closing on the 31st,
            // the 31st itself is closed and the 1st is not.
            if (DateTime.Compare((DateTime)_dtRowMst["dealdate"], GVar.ConfigDB.LastClosingDate) <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 과거 전표 조회는 관리자만
        /// </summary>
        private bool IsClosedPastDay(DateTime _dealdate)
        {
            // Users who pass this authority check are never blocked; the others are compared with
            // the network date.
            if (GVar.Auth.CheckAuth("SaleSaveUC_PastDay"
                , m_bizMode.ToString()
                , AuthorityType.VIEW_OR_USE, false, true, false) == false)
            {
                DateTime now = Modules.DateTimeUtil.GetNetworkTimeSafe(true).Date;

                // Only dates strictly before today count as past, so today's slips stay open.
                if (DateTime.Compare(_dealdate, now) < 0)
                {
                    return true;
                }
            }

            return false;
        }

        private int GetRowProductCode(int _rowhandle)
        {
            // The same message covers a missing table, a table with at most one row and a negative
            // handle.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1 || _rowhandle < 0)
            {
                MsgBox.ShowInformation("먼저 부품이 입력된 라인에 커서를 두세요.", "");
                return -1;
            }

            int pcode = (int)((DataRowView)dataGrid1.GetRow(_rowhandle)).Row["pcode"];

            // A product code of 0 shows the message but is still returned, and callers treat it as
            // no product.
            if (pcode == 0)
            {
                MsgBox.ShowInformation("먼저 부품이 입력된 라인에 커서를 두세요.", "");
            }

            return pcode;
        }

        private BuySaveUC.TaxIssuedType GetTaxIssuedType(int _midx)
        {
            // Returns NONE for a non-positive midx or a slip with no saved rows, so only slips
            // with saved rows can be classed as issued.
            if (_midx <= 0)
            {
                return TaxIssuedType.NONE;
            }

            int seqCount = GetSeqCount(_midx);

            if (seqCount == 0)
            {
                return TaxIssuedType.NONE;
            }

            // COUNT(taxno) counts the rows whose taxno is non-null; with 3 saved rows, 3 gives
            // ALL_ISSUED, 1 gives PART_ISSUED and 0 gives NONE.
            int issuedCount = (int)m_dtTableDet.Compute("COUNT(taxno)", "midx = " + _midx + " AND seq > 0");

            if (issuedCount == seqCount)
            {
                return TaxIssuedType.ALL_ISSUED;
            }
            else if (issuedCount > 0)
            {
                return TaxIssuedType.PART_ISSUED;
            }

            return TaxIssuedType.NONE;
        }

        /// <summary>
        /// DataTable 갱신
        /// </summary>
        /// <param name="_midx">-1은 전체 갱신</param>
        /// <param name="_activeSeq"></param>
        /// <param name="_activeMidx"></param>
        public bool RefreshDataTable(int _midx, int _activeSeq = -1, int _activeMidx = -1)
        {
            // The read-only state is reset from the EDIT authority only when a specific midx is
            // loaded.
            if (_midx != -1)
            {
                SetReadOnlyAuth(!GVar.Auth.GetValue("SaleSaveUC", m_bizMode.ToString(), AuthorityType.EDIT, false, true));
            }

            ClearScreen(m_isFirstQuery);

            // A failed sheet reload stops here before the customer checks.
            if (RefreshSheet(_midx, _activeSeq, _activeMidx, false) == false)
            {
                return false;
            }

            if (CheckTradeStopCustomer() == false)
            {
                return false;
            }

            // Admin, 타업체거래가능 외에는 타사업장내역 수정 불가능
            if (m_dtRowCust != null && GVar.LoginUser.UserID.ToLower() != "admin")
            {
                // For users other than admin (compared in lower case), a customer from another
                // office without custshare makes the screen read-only.
                if (m_dtRowCust != null && GVar.LoginUser.OfficeCode != Convert.ToInt32(m_dtRowCust["ocode"])
                    && Convert.ToBoolean(m_dtRowCust["custshare"]) == false)
                {
                    SetReadOnlyAuth(true);
                }
            }

            return true;
        }

        /// <summary>
        /// 거래중지된 거래처 선택시 초기화면으로 이동
        /// 0001	판매중지	Y	N
        /// 0002	매입중지	N	Y
        /// 0003	판매매입 중지	Y	Y
        /// </summary>
        /// <returns></returns>
        private bool CheckTradeStopCustomer()
        {
            // No customer row, or tradestop_yn being false, lets the load continue.
            if (m_dtRowCust == null || !(bool)m_dtRowCust["tradestop_yn"])
            {
                return true;
            }

            if (CustomersTable.IsSaleStopYn(fbCustomer.Text, true))
            {
                // When the stop applies, the screen is cleared and focus is queued back to the
                // customer box with BeginInvoke, so it runs after the current work finishes.
                ClearScreen(false);
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    fbCustomer.Focus();
                }));

                return false;
            }

            return true;
        }

        /// <summary>
        /// 마스터 전표 로딩
        /// <midx>0 신규 midx
        /// </summary>
        private bool LoadMaster(int _midx)
        {
            // The previous master table is disposed and dropped first, so when the query fails
            // m_dtTableMst stays null.
            if (m_dtTableMst != null)
            {
                m_dtTableMst.Dispose();
                m_dtTableMst = null;
            }

            StringBuilder sb = new StringBuilder();
            // Every loaded row gets is_new 0, and the inner joins to employees leave out masters
            // whose creator or updater code has no employee row.
            sb.Append("select m.*, 0 AS is_new");
            sb.Append(", e1.name AS data_updater_name, e2.name AS data_creator_name");
            sb.AppendFormat(" from {0} m", MST_TABLE_NAME);
            sb.Append(" inner join employees e1 on m.data_updater=e1.code");
            sb.Append(" inner join employees e2 on m.data_creator=e2.code");

            // A positive midx loads that one slip; otherwise slips are listed by date and
            // customer.
            if (_midx > 0)
            {
                sb.AppendFormat(" WHERE m.midx = {0}", _midx);
            }
            else
            {
                // On the first query, a 10-character DealYearMonth selects a single deal date;
                // otherwise the range from GetDateText1 to GetDateText2 is used.
                if (m_isFirstQuery && m_initParm.DealYearMonth.Length == 10)
                {
                    sb.AppendFormat(" WHERE m.dealdate = '{0}'", m_initParm.DealYearMonth.Replace("'", "''"));
                }
                else
                {
                    sb.AppendFormat(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", GetDateText1(), GetDateText2());
                }

                sb.AppendFormat(" AND m.ccode = {0}", fbCustomer.GetCodeToInt(0));
            }

            // When the customer is not shared, only the logged-in office's slips are loaded,
            // whichever WHERE branch was taken.
            if (m_dtRowCust != null && (bool)m_dtRowCust["custshare"] == false)
            {
                sb.AppendFormat(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);
            }

            string sSql = sb.ToString();

            if (m_dtTableMst != null)
            {
                m_dtTableMst.Dispose();
            }

            // A null result means the query failed, and the load reports failure.
            m_dtTableMst = GVar.Db.GetDataTable(sSql, true, false);

            if (m_dtTableMst == null)
            {
                return false;
            }

            // PrimaryKey
            GVar.Db.CreateTablePrimaryKey(m_dtTableMst, new string[] { m_dbMst.KeyField });

            // 신규 midx 값 setting을 위해서 해제
            m_dtTableMst.Columns[m_dbMst.KeyField].AllowDBNull = true;

            // A specific midx that returns no rows is reported to the user with its number and
            // counts as a failed load.
            if (_midx > 0 && m_dtTableMst.Rows.Count == 0)
            {
                MessageBox.Show(string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})", _midx));
                return false;
            }

            return true;
        }
        #endregion
    }
}
