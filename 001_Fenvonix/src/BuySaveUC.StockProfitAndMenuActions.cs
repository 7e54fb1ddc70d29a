/*
 * Drives the detail grid of a buy or sale slip screen, along with the side panels and menu actions
 * that work on it. Enter-key navigation and the ShowingEditor check decide which cells the cursor
 * stops at and which may be edited; both depend on the slip's tax mode (cmbVattype), each row's
 * tax_type and sup_amt, and the sale type category. Stock and profit panels are filled from the
 * focused row or slip, and the profit panel caches the last midx it showed in its Tag. The split,
 * date-change and customer-change actions share one order: validate the selection through
 * IsValidSelectedEdit, confirm, copy the rows into standalone DataTables for a dialog, then remove
 * moved details from the old slip and refresh. Throughout, the last row of m_dtTableDet is the ADD
 * (new entry) row and is kept out of copies and edits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;

using ZalneVia;
using MjWpfForms;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;

namespace Fenvonix
{
    /// <summary>
    /// BuySaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BuySaveUC : MdiChildCommon
    {
        #region 상세내역 이벤트 처리

        /// <summary>
        /// Acts only on column changes caused by Enter (key held or the grid's flag) or by the
        /// first grid focus. There are three branches. A null new column with the name column
        /// hidden reveals and focuses that column. A pending m_bMoveLastRow jumps to the last row
        /// to start the next entry. Otherwise a column that is not a tab stop is passed over with
        /// MoveNextCell, and the editor is opened unless quick product entry is on.
        /// </summary>
        private void dataGrid1_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            //디자이너모드이거나 로딩중에는 수행하지마시오.
            if (!IsInitialized)
                return;

            // 처음에만 등록 또는 수정 대상 입력 -> 엔터로 들어온 경우만
            if (m_bFirstGridFocus == false
                && System.Windows.Input.Keyboard.IsKeyDown(Key.Enter) == false
                && dataGrid1.IsEnterKeyPressed == false)
                return;

            // Without this, Enter could leave no current column when the name column is hidden;
            // showing col_pname gives the cursor a place to land.
            if (e.NewColumn == null
                && col_pname.Visible == false)
            {
                col_pname.Visible = true;
                dataGrid1.CurrentColumn = col_pname;
            }
            else if (this.m_bMoveLastRow)
            {
                // 신규입력 후 마지막 입력 열에서 엔터 처리: ADD 행으로 이동?
                this.m_bMoveLastRow = false;
                // The flag is cleared before moving, so the column change caused by the move falls
                // into the last branch instead of jumping again.
                tableView1.MoveLastRow();

                // IsTabStopColumn is the predicate here, so the row starts at its first column
                // that passes the same tab-stop rules used for Enter navigation.
                dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                dataGrid1.UnselectAll();
                // Selection is reduced to the focused row only, so selection-based actions that
                // follow do not include earlier rows.
                dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

                //2014-11-05 기존 에디터 상태를 확인하여 닫혀있으면 새로 열어준다.
                var tempTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                tempTimer.Start();
                // The timer runs its tick once: it stops itself first, then opens the editor only
                // if none is active after the row move, which is not finished until a later
                // dispatcher pass.
                tempTimer.Tick += (sender2, args) =>
                {
                    tempTimer.Stop();
                    if (tableView1.ActiveEditor == null)
                        tableView1.ShowEditor(true);
                };
            }
            else
            {
                // F2(연속) 입력 또는 행 전체 선택에서 엔터입력(상세내역 수정) 처리
                if (e.NewColumn == null)
                    return;

                // mIsEnter records that this move was a skip made by Enter navigation; it is reset
                // once a tab-stop column is reached.
                if (IsTabStopColumn(e.NewColumn.FieldName) == false)
                {
                    mIsEnter = true;
                    tableView1.MoveNextCell();
                }
                else
                    mIsEnter = false;

                if (m_bQuickProdYn == false)
                    tableView1.ShowEditor(true);
            }
        }

        /// <summary>
        /// Returns whether Enter navigation may stop at a field. With no m_gridTabStops list, every
        /// field qualifies; otherwise the field must be in the list. "vat" is also refused when the
        /// slip is zero-tax or no-tax, or when the focused row's tax_type is null or not
        /// NORMAL_TAX, or its sup_amt is null or 0. Example: with tab stops "pname;qty;vat" and a
        /// normal-tax row whose sup_amt is 0, vat is skipped.
        /// </summary>
        private bool IsTabStopColumn(string _fieldName)
        {
            if (m_gridTabStops == null)
                return true;

            bool isTab = m_gridTabStops.Contains(_fieldName);
            if (isTab && _fieldName == "vat")
            {
                //[ 세액없음 ], [ 면세 ], [ 영세] 이면 부가세 포커스 이동 불가
                if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)
                {
                    isTab = false;
                }
                else
                {
                    // The focused row is tested rather than a row passed in, because navigation
                    // always happens on the focused row; a null sup_amt counts as 0.
                    DataRowView dRow = (DataRowView)(dataGrid1.GetFocusedRow());
                    double m_sup_amt = ((dRow["sup_amt"] == DBNull.Value) ? 0 : (double)dRow["sup_amt"]);

                    if ((dRow["tax_type"] == DBNull.Value) || (Convert.ToSByte(dRow["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX)) || m_sup_amt == 0)
                    {
                        isTab = false;
                    }
                }
            }
            return isTab;
        }

        /// <summary>
        /// Cancels editing of cells that must not change. The vat cell is blocked by the same tax
        /// rules as IsTabStopColumn, but only when vat is focused and listed in the
        /// MainGrid_TabStop2 setting. tax_type is editable only when pcode is 1. For slip types in
        /// FreeCategory, the price, dc, sup_amt, vat and tot_amt columns are locked and a short
        /// message is shown.
        /// </summary>
        private void tableView1_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            DataRowView dRow = (DataRowView)e.Row;

            // 명세의 부가세 셀은 셀택스[세액없음], [면세], [영세] 이면 에디팅금지
            if (e.Column == col_vat)
            {
                bool isCancel = false;
                if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)
                {
                    isCancel = true;
                }
                else
                {
                    if (dRow["tax_type"] == DBNull.Value || Convert.ToSByte(dRow["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX))
                    {
                        isCancel = true;
                    }
                }

                //2014-06-19 부가세 탭에서만 체크하도록 추가
                var tabStopList2 = m_cfgForm.GetValue("MainGrid_TabStop2", "pname;qty;price").Split(';');
                bool IsApplyFcus = false;
                if ((tableView1.FocusedColumn as GridColumn).FieldName == "vat")
                {
                    for (var i = 0; i < tabStopList2.Length; i++)
                    {
                        if (tabStopList2[i] == "vat")
                        {
                            IsApplyFcus = true;
                            break;
                        }
                    }
                }

                // Both must hold: a blocked tax state, and vat being a configured stop that
                // currently has focus.
                if (isCancel & IsApplyFcus)
                {
                    e.Cancel = true;
                    FloatMsg.Show("[세액없음],[면세],[영세]는 부가세 입력불가!", false, 1000);
                }
            }
            else if (e.Column == col_tax_type)
            {
                // A null pcode, or any value other than 1, cancels; GetRowStock likewise treats
                // pcode 1 and below as having no stock.
                if (dRow["pcode"] == DBNull.Value || (int)dRow["pcode"] != 1)
                {
                    e.Cancel = true;
                }
            }

            // Returning here keeps an already cancelled edit from also showing the free-category
            // message below.
            if (e.Cancel)
                return;

            //단가, 할인율, 공급가액, 부가세, 금액 에디팅금지
            if (GMod.GetSaleTypesCategory((SaleType)(Convert.ToSByte(dRow["slip_type"]))) == SaleTypesCategory.FreeCategory)
            {
                if (e.Column == col_price || e.Column == col_dc || e.Column == col_sup_amt || e.Column == col_vat || e.Column == col_tot_amt)
                {
                    e.Cancel = true;
                    // The message uses the slip type text as displayed in the row and the header
                    // of the blocked column.
                    FloatMsg.Show(String.Format("{0}은 {1} 입력이 불가합니다.", dataGrid1.GetCellDisplayText(e.RowHandle, col_slip_type), e.Column.Header.ToString()), false, 1000);
                    return;
                }
            }
        }

        #endregion

        #region 명세 > 수량 언트 컨트롤 이벤트 처리

        /// <summary>
        /// BeginInvoke defers CellButtonClick until after the click has been handled, so it works
        /// on the editor's state once the button event is over.
        /// </summary>
        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(CellButtonClick));
        }

        private void CellButtonClick()
        {
            if (dataGrid1.View.ActiveEditor == null)
                return;

            // 버튼을 누르면 1로 셋팅 후 클리어 처리
            if (dataGrid1.View.ActiveEditor.EditValue.ToString() == string.Empty)
                dataGrid1.View.ActiveEditor.EditValue = 1;  // 현재행이 바뀌고 있어서, SetColumnsValuesFR 에서 정상처리안됨
            dataGrid1.View.ActiveEditor.EditValue = string.Empty;
            dataGrid1.View.CloseEditor();
            dataGrid1.View.ShowEditor();
        }
        #endregion

        #region 재고 표시용

        /// <summary> 재고 지우기 </summary>
        private void ClearStock()
        {
            txtStock.Text = string.Empty;
        }

        /// <summary> 재고 표시 </summary>
        private void DisplayStock()
        {
            // Returns early while the stock panel is hidden, so hidden panels do no stock lookups.
            if (this.pnlStock.Visibility != Visibility.Visible)
                return;

            ClearStock();
            // A negative handle means no data row is focused; the text stays cleared.
            if (dataGrid1.View.FocusedRowHandle < 0)
                return;

            DataRowView row = (DataRowView)dataGrid1.GetFocusedRow();
            if (row == null)
                return;

            // A row with pcode 1 or below returns null and leaves the text blank, even before
            // stock_mng_yn is looked at.
            double? stock = GetRowStock(row.Row);
            if (stock == null)
                return;

            if ((bool)row["stock_mng_yn"] == false)
            {
                txtStock.Text = "비재고";
            }
            else
            {
                // Up to five decimals, with grouping and no trailing zeros: 1234.5 shows as
                // "1,234.5" and 0 shows as "0".
                txtStock.Text = string.Format("{0:#,##0.#####}", stock);
            }
        }

        /// <summary> 자료의 재고 수량 갱신: 그리드의 jqty 컬럼의, 컬럼은 보이지 않는 상태일수 있으므로 체크후 업데이트 합니다 </summary>
        /// <param name="_dtRow">명세 자료</param>
        private void RefreshRowStock(DataRow _dtRow)
        {
            // 안보이면 업데이트 하지 않습니다
            if (col_jqty.Visible == false)
                return;

            // Rows that have no product, or are not stock-managed, get DBNull so the jqty cell
            // shows empty.
            double? stock = GetRowStock(_dtRow);
            if (stock == null || (bool)_dtRow["stock_mng_yn"] == false)
                _dtRow["jqty"] = DBNull.Value;
            else
                _dtRow["jqty"] = stock;
            // AcceptChanges puts the row back to Unchanged, so the stock value is not treated as a
            // user edit; it also accepts any other pending change in that row.
            _dtRow.AcceptChanges();
        }

        /// <summary> 비고 문자열 반환 </summary>
        private string GetRowRemarks(DataRow _dtRow)
        {
            // A direct cast: a DBNull m_remarks throws InvalidCastException rather than returning
            // an empty string.
            return (string)_dtRow["m_remarks"];
        }

        /// <summary> 해당 제품 재고 반환 </summary>
        /// <param name="_dtRow">명세 자료</param>
        private double? GetRowStock(DataRow _dtRow)
        {
            // 제품아니면 재고는 없는것
            int pcode = (int)_dtRow["pcode"];
            // pcode values of 1 and below are not products, so null is returned and the caller
            // shows no stock.
            if (pcode <= 1)
                return null;

            // With OptUseStockShare on, ocode 0 replaces the row's ocode, so the lookup uses the
            // shared stock key instead of the row's own.
            int ocode = GVar.ConfigDB.OptUseStockShare ? 0 : (int)_dtRow["ocode"];    // 공통재고검사
            int scode = (int)_dtRow["scode"];
            return StockCurrentTable.GetQtyInCache(GVar.Db, pcode, ocode, scode);
        }

        #endregion

        #region 수익 표시용

        /// <summary> 수익 지우기 </summary>
        private void ClearTotProfit()
        {
            // A null Tag makes the next DisplayTotProfit call recompute even if the midx has not
            // changed.
            txtTotProfitAmt.Text = "";
            // Shows a zero rate with two decimals, which is also what remains when a rate cannot
            // be computed.
            txtTotProfitRate.Text = String.Format("({0:P2})", 0);
            pnlTotProfit.Tag = null;
        }

        /// <summary>
        /// 선택된 전표의 수익 표시
        /// </summary>
        private void DisplayTotProfit(bool _isChangedData)
        {
            // 발주일 경우 수익이 없습니다
            if (m_bizMode == BizMode.BUY)
                return;

            #region 수익 Visible체크

            if (this.pnlTotProfit.Visibility != Visibility.Visible)
                return;

            // 바이어 매출이익 표시권한체크
            if (GVar.Auth.IsShowBuyPrice == false)
                return;

            #endregion

            #region 수익 싱크체크

            // pnlTotProfit.Tag holds the midx last shown; when the data has not changed and the
            // focused slip is the same, the panel is left as it is.
            int midx = GetFocusedRowMidx();
            int curMidx = pnlTotProfit.Tag == null ? -1 : (int)pnlTotProfit.Tag;
            if (_isChangedData == false
                && curMidx == midx)
                return;

            ClearTotProfit();
            // The new midx is stored before the early returns below, so a slip that has no details
            // is not recalculated on every focus change.
            this.pnlTotProfit.Tag = midx;

            #endregion

            #region 수익 계산

            // A table holding one row or none has only the ADD row at most, so there is nothing to
            // total.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
                return;

            if (midx == -1)
                return;

            double sum_tot = 0D;
            double cost = 0D;

            // Only detail rows of the focused slip with seq above 0 are summed.
            DataRow[] rowsDt = m_dtTableDet.Select(string.Format("midx = {0} AND seq > 0", midx)); // seq 0는 계산에서 제외 (조개 및 종료행)
            // 매출이익 계산: 단가 기준 여부
            if (m_cfgForm.GetValue("이익률단가기준", "False") == "True")
            {
                foreach (DataRow item in rowsDt)
                {
                    if (item["buyprice"] != DBNull.Value
                        && item["qty"] != DBNull.Value)
                    {
                        cost += (double)item["buyprice"] * (double)item["qty"];
                    }
                    if (item["price"] != DBNull.Value
                        && item["qty"] != DBNull.Value)
                    {
                        sum_tot += (double)item["price"] * (double)item["qty"];   // 매출이익계산은 세액을 포함하지 않은 매출액
                    }
                }
            }
            else
            {
                if (m_dtTableSum.Rows[0]["sum_tot"] == DBNull.Value)
                    return;

                sum_tot = (double)m_dtTableSum.Rows[0]["sum_tot"];
                foreach (DataRow item in rowsDt)
                {
                    if (item["buyprice"] != DBNull.Value
                        && item["qty"] != DBNull.Value)
                    {
                        cost += (double)item["buyprice"] * (double)item["qty"];
                    }
                }

            }

            object rate = null;
            // Example: one row with price 1000, buyprice 700 and qty 3 gives sum_tot 3000 and cost
            // 2100. Type 0 gives 900/3000 = 30.00%, type 1 gives 900/2100 ≈ 42.86%, type 2 gives
            // 3000/2100 ≈ 142.86%, type 3 gives 2100/3000 = 70.00%. A zero denominator or any
            // other type leaves rate null.
            switch (GVar.ConfigDB.OptProfitFormulaType)
            {
                case 0:
                    if (sum_tot != 0) rate = (sum_tot - cost) / sum_tot;
                    break;
                case 1:
                    if (cost != 0) rate = (sum_tot - cost) / cost;
                    break;
                case 2:
                    if (cost != 0) rate = sum_tot / cost;
                    break;
                case 3:
                    if (sum_tot != 0) rate = cost / sum_tot;
                    break;
            }
            // When rate is null, the zero rate from ClearTotProfit stays, while the amount below
            // is always written.
            if (rate != null) txtTotProfitRate.Text = string.Format("({0:P2})", rate);
            // In the example above this shows "900".
            txtTotProfitAmt.Text = string.Format("{0:#,##0.#####}", (sum_tot - cost));  // 매출이익은 11.09.01일 이후로 기준이 변경 되었습니다. (단가 - 구입단가) * 수량

            #endregion
        }

        #endregion

        #region 오늘의 판매내역

        /// <summary> 오늘의 판매내역 표시 제거 </summary>
        private void ClearTodayLog()
        {
        }

        /// <summary> 오늘의 판매내역 표시 갱신 </summary>
        private void DisplayTodayLog()
        {
            string sqlDate = DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
            string sqlEnd = DateTime.Now.ToString("yyyy-MM-dd 23:59:59");
            // Counts sale_log rows per part, for parts 0 and 2, whose data_created falls within
            // the current local day, from 00:00:00 through 23:59:59.
            string sql = String.Format("SELECT `part`, COUNT(*) FROM sale_log WHERE data_created BETWEEN '{0}' AND '{1}' AND `part` IN (0,2) GROUP BY `part`", sqlDate, sqlEnd);
            DataTable dt = GVar.Db.GetDataTable(sql, true, false);
            // A failed query (null) or a day with no rows ends the refresh at once.
            if (dt == null || dt.Rows.Count == 0)
                return;

            foreach (DataRow row in dt.Rows)
            {
                Convert.ToSByte(row["part"]);
                Convert.ToInt64(row[1]);
            }
        }

        private void btnRefreshTodayLog_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the query; setting Cursor to null afterwards returns the
            // control to its inherited cursor.
            this.Cursor = Cursors.Wait;
            ClearTodayLog();
            DisplayTodayLog();
            this.Cursor = null;
        }
        #endregion
        #region 거래처 열고 거래처 메모창

        ///<summary> 거래처 메모창 갱신</summary>
        private void RefreshCustomerMemoWindow(bool _isShowWindow, int _ccode, string _cname)
        {
            // Only one memo window exists at a time. If none is open, a new one is created only
            // when _isShowWindow is true. If one is already open, it is switched to the given
            // customer and focused, whatever the flag says.
            var window = Modules.ControlsUtil.GetExistWindow(typeof(CustomerMemoWindow));
            if (window == null)
            {
                if (_isShowWindow)
                {
                    window = new CustomerMemoWindow(_ccode, _cname);
                    window.Owner = this.Owner;
                    window.Show();
                }
            }
            else
            {
                ((CustomerMemoWindow)window).ChangeCustomer(_ccode, _cname);
                window.Focus();
            }
        }

        /// <summary>
        /// 거래처 메모를 버튼에 표시합니다
        /// </summary>
        /// <param name="_isExistMemo">true면 있음</param>
        private void SetIndicateCustMemo(bool _isExistMemo)
        {
            // Bold blue text on btnMemo marks a customer who has a memo; normal black text means
            // none.
            if (_isExistMemo)
            {
                btnMemo.FontWeight = FontWeights.Bold;
                btnMemo.Foreground = Brushes.Blue;
            }
            else
            {
                btnMemo.FontWeight = FontWeights.Normal;
                btnMemo.Foreground = Brushes.Black;
            }
        }

        private void ShowCustomerInfoWindow(int _ccode)
        {
            // A ccode of 0 means no customer is entered, so an information box is shown instead of
            // the editor.
            if (_ccode == 0)
            {
                ZalneVia.MsgBox.ShowInformation("거래처가 입력되지 않았습니다.", "");
                return;
            }

            // Opens the customer editor in EDIT mode for the given code, modally, so the caller
            // waits until it is closed.
            Fenvonix.CustomersSaveWindow window = new Fenvonix.CustomersSaveWindow(this.m_bizMode, SaveMode.EDIT, false);
            window.Code = _ccode.ToString();
            window.Owner = this.Owner;
            window.ShowDialog();
        }
        #endregion

        #region 공통 메서드 > 명세 삭제

        /// <summary>
        /// 선택된 행들을 복사한 DataTable을 반환합니다.
        /// </summary>
        private DataTable CopySelectedRows()
        {
            // Builds a standalone copy of the selected detail rows for the move dialogs;
            // m_dtTableDet itself is left as it was.
            DataTable dt;

            //편집행 포함일경우 편집행 제거 속도를 높인다.
            int addRowIndex = m_dtTableDet.Rows.Count - 1;
            bool isMidxExist = false;

            // 명세가 모두 선택됨, 명세 변경 다이얼로그에서 현재 전표 삭제 처리를 하지 않습니다
            if (dataGrid1.SelectedItems.Count == addRowIndex)
            {
                //2011-11-30 임시 대책 ADD rowh에 midx가 값이 들어가는 버그 발생으로 인해 
                if (m_dtTableDet.Rows[addRowIndex]["midx"] == DBNull.Value)
                {
                    // The ADD row's midx is set to 0 only while the copy is made, and is put back
                    // to DBNull right after, so the ADD row ends unchanged.
                    m_dtTableDet.Rows[addRowIndex]["midx"] = 0;
                    isMidxExist = true;
                }

                dt = m_dtTableDet.Copy();
                dt.Rows.RemoveAt(addRowIndex);

                if (isMidxExist == true)
                {
                    m_dtTableDet.Rows[addRowIndex]["midx"] = DBNull.Value;
                }
            }
            else
            {
                // Otherwise the schema is cloned and each selected row is looked up by its
                // two-part primary key, then imported in the grid's sorted selection order.
                dt = m_dtTableDet.Clone();
                foreach (DataRowView row in dataGrid1.SortedSelectedItems)
                {
                    dt.ImportRow(m_dtTableDet.Rows.Find(new object[] { row[m_dbDet.KeyField], row[m_dbDet.KeyField2] }));
                }
            }
            return dt;
        }

        /// <summary>
        /// 선택된 거래번호들을 복사한 DataTable을 반환합니다.
        /// </summary>
        /// <param name="_midxs">선택된 행들의 midx 배열</param>
        private DataTable CopyMasterRows(int[] _midxs)
        {
            // The clone carries the schema and primary key; each midx is looked up by that key and
            // its master row imported.
            DataTable dt = m_dtTableMst.Clone();
            for (int i = 0; i < _midxs.Length; i++)
            {
                dt.ImportRow(m_dtTableMst.Rows.Find(_midxs[i]));
            }
            return dt;
        }

        /// <summary>
        /// 선택된 명세 행을 변경하기 위해 전표가 유효한지 체크합니다.
        /// </summary>
        /// <param name="_title">일자변경|거래처변경</param>
        /// <returns>유효하면 true 아니면 false</returns>
        private bool IsValidSelectedEdit(string _title, bool _MdeqTemp = false)
        {
            // 스페이스바 때문에 상태 빈 행이 존재할 수 있으니 검사 전에 지우고 검사해 줍니다
            m_dbDet.DeleteAllEmptyRows(m_dtTableDet);

            // 선택된 행 수 체크
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                // Only the ADD row is left, so there is nothing to edit.
                ZalneVia.MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }
            // 편집이 가능한 상태인지 체크
            if (CheckEditableSelectedRows(0, true, true) == false)
                return false;

            // The grid handle of the table's last row, which is the ADD row; it is used to tell
            // that row apart from real selections.
            int newRowHandle = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
            if (dataGrid1.SelectedItems.Count == 0)
            {
                ZalneVia.MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }

            // A selection holding only the ADD row is treated as no selection.
            if (dataGrid1.SelectedItems.Count == 1
                && dataGrid1.GetSelectedRowHandles()[0] == newRowHandle)
            {
                ZalneVia.MsgBox.ShowInformation("자료를 먼저 선택해주세요.", _title);
                return false;
            }

            // 편집 대상에서 ADD 행 제외
            dataGrid1.UnselectItem(newRowHandle);
            return true;
        }
        #endregion

        #region 메뉴 동작 함수

        /// <summary>
        /// 명세 분할 처리: 같은 번호 내에서 명세를 분할 합니다
        /// </summary>
        private bool DetailsSplit()
        {
            // Moves the selected details of one slip into a newly created slip. The steps are:
            // validate, require a single midx, refuse when the whole slip is selected, confirm,
            // create the new master from the first selected row, then re-point each selected
            // detail to it.
            string title = "전표분할";
            if (IsValidSelectedEdit(title, true) == false)
            {
                return false;
            }

            // 선택된 행들이 모두 동일 거래번호인지 체크
            if (IsOneMidxSelectedRows() == false)
            {
                ZalneVia.MsgBox.ShowInformation("같은 거래번호의 자료들만 선택해 주세요.", "");
                return false;
            }

            // 선택된 행들의 midx 검사
            int[] midxs = dataGrid1.GetSelectedRowHandles();
            if (midxs == null || midxs.Length == 0)
            {
                return false;
            }

            int midxOld = GetRowMidx(midxs[0]);
            int seqCount = GetSeqCount(midxOld);
            // Example: a slip with 5 detail rows, all 5 selected, is refused, since at least one
            // row must stay behind. Selecting 2 moves those 2 and leaves 3.
            if (dataGrid1.SelectedItems.Count == seqCount)
            {
                ZalneVia.MsgBox.ShowInformation("같은 거래번호의 내역 전체가 선택되었습니다.", "");
                return false;
            }

            if (ZalneVia.MsgBox.ShowYesNo(
                string.Format("선택된 자료를 정말로 {0}하시겠습니까?\n({1}건 선택됨)", title, dataGrid1.SelectedItems.Count)
                , title, false) == MessageBoxResult.No)
            {
                return false;
            }

            DataRowView dRow = (DataRowView)dataGrid1.SelectedItems[0];

            // 전표 신규 저장
            DataRow dtRow = InsertMaster(dRow.Row);
            if (dtRow == null)
            {
                return false;
            }
            int midxNew = (int)dtRow["midx"];

            // 명세 저장
            m_dbDet.IsSkipLog = IsNewMaster(midxOld);      // (전표 신규 저장) 또는 (이전 전표에 자료가 없는 경우) 이전 전표의 LOG 처리 안함
            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                DataRow update = item.Row;
                update["midx"] = midxNew;

                int seq = (int)update["seq"];
                // seq is passed by reference, so UpdateMidx may change it. Rows updated before a
                // failure keep their new midx, and the sheet is refreshed either way.
                if (m_dbDet.UpdateMidx(null, update, ref seq, DataInputPath.NONE) == false)
                {
                    break;
                }
            }

            // 갱신 후 첫 행으로 이동
            RefreshSheetKeep(-1, false);
            return true;
        }

        /// <summary>
        /// 명세 일자변경 처리
        /// </summary>
        private bool DetailsDateChange()
        {
            // Moves the selected details to another date through SaleMoveDialog. The dialog gets
            // copies of the affected masters and details; afterwards the moved details are deleted
            // from every old slip except the one the dialog returns.
            string title = "일자변경";
            if (IsValidSelectedEdit(title, false) == false)
            {
                return false;
            }

            // 수정자에 대한 권한 체크
            if (GVar.Auth.CheckAuth("BuySaveUC", m_bizMode.ToString(), AuthorityType.DEL, false, true, true) == false)
                return false;

            // 선택된 행들의 midx 검사
            int[] midxs = GetMidxsSelectedRows();
            if (midxs == null)
            {
                return false;
            }

            for (int i = 0; i < midxs.Length; i++)
            {
                // Any slip that fails the delete check stops the whole action before the user is
                // asked.
                if (m_dbDet.IsValidDeleteSelectedRows(this.dataGrid1, midxs[i], 1) == false)
                {
                    return false;
                }
            }

            // 선택된 행이 기존 전표에 저장된 모든 명세인지 체크: 주의) midxs.Length > 1 인 경우 무시
            bool allowUnifyMaster = (midxs.Length == 1 && GetSelectedItemsCount(midxs[0]) == GetSeqCount(midxs[0]));

            if (ZalneVia.MsgBox.ShowYesNo(
                string.Format("선택된 자료를 정말로 {0}하시겠습니까?\n({1}건 선택됨)", title, dataGrid1.SelectedItems.Count)
                , title, false) == MessageBoxResult.No)
            {
                return false;
            }

            DataTable dtMaster = CopyMasterRows(midxs);
            DataTable dtDetail = CopySelectedRows();

            var window = new SaleMoveDialog(m_bizMode, dtMaster, dtDetail, allowUnifyMaster, this);
            window.Owner = this.Owner;
            if (window.ShowDialog() != true)
            {
                return false;
            }
            int newMasterIndex = window.NewMasterIndex;

            // 수정 모드이고 새전표 열기가 아니면
            for (int i = 0; i < midxs.Length; i++)
            {
                // The slip the dialog returns as NewMasterIndex keeps its rows. Each other slip
                // loses the moved details, and its master's data_updated is refreshed only when
                // something was deleted and the master is not new.
                if (midxs[i] != newMasterIndex)
                {
                    if (DeleteDetail2(midxs[i]) > 0)
                    {
                        DataRow row = m_dtTableMst.Rows.Find(midxs[i]);
                        if (IsNewMaster(row) == false)
                            UpdateMaster("data_updated", row);
                    }
                }
            }

            // Yes loads the slip the rows moved to; No keeps the current view and returns to the
            // first row.
            if (ZalneVia.MsgBox.ShowYesNo("일자변경된 자료로 이동하시겠습니까?", "일자변경 완료", true) == MessageBoxResult.Yes)
            {
                RefreshDataTable(newMasterIndex, -1, -1);
            }
            else
            {
                RefreshSheetKeep(-1, false);
            }

            return true;
        }

        /// <summary>
        /// 명세 거래처변경 처리
        /// </summary>
        private bool DetailsCutomerChange()
        {
            //************************    2017-02-28 무의선택해제
            int midx = -1;
            // Before validation, the selection may be widened. When the per-slip setting is off,
            // every visible detail row of the first selected row's slip (seq above 0) is selected,
            // so the customer change covers the whole slip.
            int[] tempArray = dataGrid1.GetSelectedRowHandles();
            bool isShare = Convert.ToBoolean(m_cfgForm.GetValue("거래처변경시개별전표선택", "False"));
            if (tempArray != null && tempArray.Length > 0)
            {
                //선택된 행들이 모두 동일 거래번호인지 체크
                if (IsOneMidxSelectedRows() == false)
                {
                    ZalneVia.MsgBox.ShowInformation("같은 거래번호의 자료들만 선택해 주세요.", "");
                    return false;
                }

                // With date grouping enabled, the first non-negative handle in the selection is
                // used, falling back to 0, so the midx comes from a data row.
                if (GMod.ConvertToInt(m_cfgForm.GetValue("전표일자별표기", "0")) > 0)
                {
                    int rowFirst = -1;
                    for(int i = 0;i< tempArray.Length; i++)
                    {
                        rowFirst = tempArray[i];
                        if (rowFirst >= 0)
                            break;
                    }
                    if (rowFirst < 0)
                        rowFirst = 0;

                    midx = GetRowMidx(rowFirst);
                }
                else
                    midx = GetRowMidx(tempArray[0]);

                if (!isShare)
                {
                    //선택된 midx전표에 대한 모든 행 선택 : (개별)거래처 선택시 같은 전표이름의 명세 행만 선택되도록 수정
                    for (int i = 0; i < dataGrid1.VisibleRowCount; ++i)
                    {
                        DataRowView tempRowView = (DataRowView)(dataGrid1.GetRow(i));
                        if (tempRowView == null)
                            continue;
                        if (tempRowView["midx"] != DBNull.Value && (int)tempRowView["midx"] == midx && (int)tempRowView["seq"] > 0)
                            dataGrid1.SelectItem(i);
                    }
                }
            }
            //**************************************************
            string title = "거래처변경";
            if (IsValidSelectedEdit(title, false) == false)
            {
                return false;
            }

            // 선택 행이 화면에 보이는 모든 행인지 여부
            if (dataGrid1.SelectedItems.Count == 0)
                return false;

            // 필터 검사
            if (m_dtTableDet.Rows.Count != dataGrid1.VisibleRowCount && dataGrid1.FilterString != "")
            {
                ZalneVia.MsgBox.ShowInformation("부품필터 된 경우 거래처변경을 할 수 없습니다.", "");
                return false;
            }

            // 반품/폐기 포함 여부 검사
            if (IsValidSlipType() == false)
            {
                ZalneVia.MsgBox.ShowInformation("반품/폐기 자료는 거래처 변경할 수 없습니다.", "");
                return false;
            }

            int length = GetSeqCount(midx);
            // Moving the whole slip needs neither the DEL authority nor the linked-slip check;
            // only a partial move removes rows from the old slip.
            bool isAllSelected = (dataGrid1.SelectedItems.Count == length);
            if (isAllSelected == false)
            {
                // 수정자에 대한 권한 체크
                if (GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.DEL, false, true, true) == false)
                    return false;

                // 연계전표 검사
                if (m_dbDet.IsValidDeleteSelectedRows(this.dataGrid1, midx, 0) == false)
                {
                    return false;
                }
            }

            if (ZalneVia.MsgBox.ShowYesNo(
                string.Format("선택된 자료를 정말로 {0}하시겠습니까?\n({1}건 선택됨)", title, dataGrid1.SelectedItems.Count)
                , title, false) == MessageBoxResult.No)
            {
                return false;
            }

            DataTable dtDetail = CopySelectedRows();

            DataRowView dRow = (DataRowView)dataGrid1.SelectedItems[0];
            // The master row is found through the first selected row's midx; it is the source the
            // dialog changes the customer from.
            DataRow dtRow = m_dtTableMst.Rows.Find(dRow["midx"]);
            var window = new SaleCustChangeDialog(m_bizMode, dtRow, dtDetail, isAllSelected);
            window.Owner = this.Owner;

            if (window.ShowDialog() != true)
            {
                return false;
            }

            int newMasterIndex = window.NewMasterIndex;

            // 수정 모드이고 전체 이동이 아니면 기존 전표 자료를 삭제해줍니다
            if (isAllSelected == false)
            {
                // After a partial move, the moved details are deleted from the old slip, and its
                // data_updated is refreshed only when rows were deleted and the master is not new.
                if (DeleteDetail2(midx) > 0 && IsNewMaster(dtRow) == false)
                    UpdateMaster("data_updated", dtRow);
            }
            RefreshSheet(newMasterIndex, -1, -1, false);
            return true;
        }
        #endregion

        #region 날짜 버튼으로 통합 컨트롤 처리

        /// <summary>
        /// 선택 날짜를 변경합니다: 이벤트 있을 경우 두번 실행될 수 있음
        /// </summary>
        private void ChangeDealdateValue(DateTime _dealDate)
        {
            // The button shows only the year and month, which GetDate1 and GetDate2 read back when
            // month mode is selected.
            btnDate.Content = _dealDate.ToString("yyyy-MM");

            // Tag is set to "R" around the assignment and cleared after it, so a change handler
            // that checks Tag can tell this programmatic set from user input.
            dtpDate.Tag = "R";  // 무시
            dtpDate.DateTime = _dealDate;
            dtpDate.Tag = null;
        }

        /// <summary> 행의 날짜 가져옴 </summary>
        private DateTime GetRowDate(int _rowHandle)
        {
            // A negative handle, or a row that is not a DataRowView, falls back to today's date.
            if (_rowHandle < 0)
                return DateTime.Today;

            DataRowView row = dataGrid1.GetRow(_rowHandle) as DataRowView;
            if (row == null)
                return DateTime.Today;

            // A direct cast: a DBNull dealdate throws.
            return (DateTime)row.Row["dealdate"];
        }

        /// <summary> 현재 행의 날짜 가져옴 </summary>
        private DateTime GetFocusedRowDate()
        {
            DataRowView row = (DataRowView)dataGrid1.GetFocusedRow();
            if (row == null)
                return DateTime.Today;

            return (DateTime)row["dealdate"];
        }

        /// <summary> 선택된 행들의 날짜중 최소값을 가져옴 </summary>
        private DateTime MinDateSelectedRows()
        {
            // 선택된게 없으면 현재 행의 날짜를 반환
            if (dataGrid1.SelectedItems.Count == 0)
                return GetFocusedRowDate();

            // The seed is MaxValue, so the first selected date always replaces it. Example: dates
            // on days 9, 3 and 6 of one month give day 3.
            DateTime result = DateTime.MaxValue;
            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                DateTime date = (DateTime)item["dealdate"];
                if (result.CompareTo(date) > 0)
                    result = date;
            }
            return result;
        }

        /// <summary> 선택된 행들의 날짜중 최대값을 가져옴 </summary>
        private DateTime MaxDateSelectedRows()
        {
            // 선택된게 없으면 현재 행의 날짜를 반환
            if (dataGrid1.SelectedItems.Count == 0)
                return GetFocusedRowDate();

            // The seed is MinValue, so the first selected date always replaces it; the same
            // example gives day 9.
            DateTime result = DateTime.MinValue;
            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                DateTime date = (DateTime)item["dealdate"];
                if (result.CompareTo(date) < 0)
                    result = date;
            }
            return result;
        }
        /// <summary> 선택된 행들의 날짜중 최소/최대값을 가져옴: 2013-12-27 #오픈:입금요청포함된 명세 삭제 방지 일자변경값 적용</summary>
        private void MinMaxDateSelectedRows(out DateTime _minDate, out DateTime _maxDate)
        {
            // 선택된게 없으면 현재 행의 날짜를 반환
            if (dataGrid1.SelectedItems.Count == 0)
            {
                _minDate = GetFocusedRowDate();
                _maxDate = _minDate;
                return;
            }

            // Selected rows with receipt_yn true are gathered into a clone of the grid's table.
            // When any exist, the range is taken over those rows only; otherwise it is taken over
            // all selected rows. Example: days 1, 5 and 9 selected, with only 5 and 9 flagged,
            // give 5 and 9.
            DataTable dt = ((DataTable)dataGrid1.ItemsSource).Clone();
            foreach (DataRowView selectRow in dataGrid1.SelectedItems)
            {
                if (Convert.ToBoolean(selectRow["receipt_yn"]))
                    dt.ImportRow(selectRow.Row);
            }
            //입금이 선택된 명세가 없을 경우
            if (dt == null || dt.Rows.Count == 0)
            {
                _minDate = (DateTime)((DataRowView)dataGrid1.SelectedItems[0])["dealdate"];
                _maxDate = _minDate;
                // The first date seeds both bounds, so the else-if is enough: a date below the
                // minimum cannot also be above the maximum.
                for (int i = 1; i < dataGrid1.SelectedItems.Count; i++) //2건 이상 선택되었을 경우
                {
                    DateTime dateTime = (DateTime)((DataRowView)dataGrid1.SelectedItems[i])["dealdate"];

                    // 최소 일자 검사
                    if (_minDate.CompareTo(dateTime) > 0)
                    {
                        _minDate = dateTime;
                    }
                    // 최대 일자 검사
                    else if (_maxDate.CompareTo(dateTime) < 0)
                    {
                        _maxDate = dateTime;
                    }
                }
                return;
            }

            _minDate = (DateTime)dt.Rows[0]["dealdate"];
            _maxDate = _minDate;
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                DateTime dateTime = (DateTime)dt.Rows[i]["dealdate"];

                // 최소 일자 검사
                if (_minDate.CompareTo(dateTime) > 0)
                {
                    _minDate = dateTime;
                }
                // 최대 일자 검사
                else if (_maxDate.CompareTo(dateTime) < 0)
                {
                    _maxDate = dateTime;
                }
            }
        }

        /// <summary> 매입일자=거래일자 텍스트 반환 </summary>
        private string GetDateText1()
        {
            // In month mode (index 0), the button text in yyyy-MM form gets "-01" appended, which
            // gives the first day of that month; in other modes, the picker's text is used.
            if (cmbDateKind.SelectedIndex == 0)
                return btnDate.Content.ToString() + "-01";
            else
                return dtpDate.DateText;
        }

        /// <summary> 매입일자=거래일자 반환 </summary>
        private DateTime GetDate1()
        {
            // The same rule as GetDateText1, parsed to a DateTime with DateTime.Parse.
            if (cmbDateKind.SelectedIndex == 0)
                return DateTime.Parse(btnDate.Content.ToString() + "-01");
            else
                return dtpDate.DateTime;
        }

        /// <summary> 예상입금일 텍스트 반환 </summary>
        private string GetDateText2()
        {
            // In month mode, this returns the last day of the button's month, formatted
            // yyyy-MM-dd; in other modes, both date helpers return the same picker value.
            if (cmbDateKind.SelectedIndex == 0)
                return DateTimeUtil.LastDayOfMonth(DateTime.Parse(btnDate.Content.ToString() + "-01")).ToString("yyyy-MM-dd");
            else
                return dtpDate.DateText;
        }

        /// <summary> 예상입금일 반환 </summary>
        private DateTime GetDate2()
        {
            if (cmbDateKind.SelectedIndex == 0)
                return DateTimeUtil.LastDayOfMonth(DateTime.Parse(btnDate.Content.ToString() + "-01"));
            else
                return dtpDate.DateTime;
        }

        /// <summary> 마감일 이전 날짜 확인 </summary>
        private bool IsClosedDate(DateTime _date)
        {
            // Dates on or before LastClosingDate count as closed. The comparison includes the time
            // of day, so a time later than the closing date's own time on the same day counts as
            // open.
            if (System.DateTime.Compare(_date, GVar.ConfigDB.LastClosingDate) <= 0)
                return true;
            else
                return false;
        }

        #endregion
    }
}
