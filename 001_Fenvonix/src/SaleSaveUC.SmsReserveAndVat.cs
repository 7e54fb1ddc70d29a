/*
 * Runs three actions on the sale slip screen: sending a text message to the customer, marking the
 * linked reservation as complete, and changing the VAT type with a recalculation of the selected
 * detail rows. The detail grid always ends with an entry row at the last index of m_dtTableDet, so
 * each action removes it from the selection or skips it before working on selected rows. A VAT
 * change in the combo box updates the customer's vattype, writes a log entry, then calls
 * reCalcVat, which saves each selected detail and its product rows and then the masters.
 * SelectionChanged and DropDownClosed share m_bHandleCmbVattype so that a choice made in the open
 * list is not recalculated again when the list closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Grid;
using Fenvonix;
using Fenvonix.DbObject;
using Fenvonix.UserControls;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    public partial class SaleSaveUC : MdiChildCommon
    {
		private void btnSendSMS_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(fbCustomerCar.Code))
			{
				MsgBox.ShowInformation("고객 차량을 먼저 선택해주세요.");
				return;
			}

			if (string.IsNullOrEmpty(txtHpNo.Text))
			{
				MsgBox.ShowInformation("고객 휴대전화 연락처가 없습니다.");
				return;
			}

			// Handle of the trailing entry row, which must never be part of the message check.
			int seq = dataGrid1.GetRowHandleByListIndex(this.m_dtTableDet.Rows.Count - 1);
			if (dataGrid1.SelectedItems.Count == 0)
			{
				dataGrid1.SelectAll();
			}
			else if (dataGrid1.SelectedItems.Count == 1)
			{
				// A selection holding only the entry row counts as no selection, so every row is
				// checked instead.
				if (dataGrid1.GetSelectedRowHandles()[0] == seq)
				{
					dataGrid1.SelectAll();
				}
			}
			// The entry row is removed from the selection in every case, including after
			// SelectAll.
			dataGrid1.UnselectItem(seq);

			foreach (DataRowView drv in dataGrid1.SelectedItems)
			{
				// One row with slip_type "0" blocks sending. Focus moves to that row and the
				// selection shrinks to it, so the user can see which row blocked it.
				if (drv["slip_type"].ToString() == "0")
				{
					int listIndex = this.m_dtTableDet.Rows.IndexOf(drv.Row);
					tableView1.FocusedRowHandle = dataGrid1.GetRowHandleByListIndex(listIndex);


					ZalneVia.MsgBox.ShowInformation("정비 완료 되지 않은 내역이 있어 문자 전송할 수 없습니다.");
					dataGrid1.UnselectAll();
					dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
					return;
				}
			}

			string retMessage;
            // The car name comes from m_car_code, not from fbCustomerCar.Code, which is only
            // checked for being non-empty.
            string insertCarNo = CustomerCarTable.GetName(m_car_code.ToString(), GVar.Db);			//차량번호로 변경

			string smsMessage  = ModSMSLink.GetSMSMessage(
				1,
				GVar.LoginUser.OfficeName, 
				insertCarNo,
                dtpDate.EditValue.ToString(),
                "");															//예약, 출고 메세지 생성(출고확인문의메세지);

			// retMessage is shown whatever the outcome, so the user sees the result the send
			// reports.
			ModSMSLink.SendAutoSms(this.Owner, txtHpNo.Text, smsMessage, out retMessage);
			MsgBox.ShowInformation(retMessage);

		}

		//예약정비인 경우는 예약정비정보를 완료로 변경()
		private void btnReserveComplete_Click(object sender, RoutedEventArgs e)
		{
            // Works only on the focused row, not on the selection. The order is fixed: look up the
            // reservation, validate it, then update it.
            int handle = tableView1.FocusedRowHandle;
            DataRowView drv = dataGrid1.GetRow(handle) as DataRowView;
            if (drv == null) return;

            // 정비내역이 한 줄도 입력되지 않은 상태이면
            if (handle == m_dtTableDet.Rows.Count - 1)
            {
                MsgBox.ShowInformation("정비내역을 선택해주세요.");
                return;
            }

            DataRow saleRow = drv.Row;

            // 예약정비정보 조회
            DataRow reserveMst = GetReserveMst(saleRow);

            // 예약정비정보 완료처리 유효성 체크
            if (!IsValidReserveComplete(saleRow, reserveMst))
                return;

            // 예약정비정보 완료처리
            if (!UpdateReserveComplete(reserveMst))
            {
                MsgBox.ShowInformation("예약정비 정보를 수정할 수 없습니다.");
                return;
            }

            FloatMsg.Show("예약정비를 정비완료로 변경하였습니다.", false, 1000);
		}

        /// <summary>
        /// Fails with a message when there is no reservation, when its state is 3 (the value
        /// UpdateReserveComplete writes) or 4, or when any detail of the same slip is not yet
        /// slip_type 1.
        /// </summary>
        private bool IsValidReserveComplete(DataRow _saleRow, DataRow _reserveMstRow)
        {
            if (_reserveMstRow == null)
            {
                MsgBox.ShowInformation("예약정비 정보가 없습니다.");
                return false;
            }

            // Equals with a boxed sbyte matches only when the column holds sbyte, so the same
            // number stored as another integer type would pass this check.
            if (_reserveMstRow["reserve_state"].Equals((sbyte)3))
            {
                MsgBox.ShowInformation("이미 완료된 예약정비입니다.");
                return false;
            }

            if (_reserveMstRow["reserve_state"].Equals((sbyte)4))
            {
                MsgBox.ShowInformation("취소된 예약정비입니다.");
                return false;
            }

            int midx = GMod.ConvertToInt(_saleRow["midx"]);

            // Only details of the same midx with seq > 0 are counted. For example, 3 such rows
            // with 2 at slip_type 1 give cnt 2 ≠ 3, so the check fails.
            DataRow[] rows = m_dtTableDet.Select(string.Format("midx = {0} and seq > 0", midx));

            if (rows != null && rows.Count() > 0)
            {
                int cnt = 0;

                foreach (DataRow anyRow in rows)
                {
                    if (Convert.ToSByte(anyRow["slip_type"]) == 1)
                        ++cnt;
                }

                if (rows.Count() != cnt)
                {
                    MsgBox.ShowInformation("정비내역을 모두 정비완료 처리해주세요.");
                    return false;
                }
            }
            else
            {
                // A slip with no matching detail rows is also rejected.
                MsgBox.ShowInformation("정비내역을 찾을 수 없습니다.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the reservation whose reserve_d row points at this sale through dest_midx. A null
        /// result is reported by IsValidReserveComplete as no reservation.
        /// </summary>
        private DataRow GetReserveMst(DataRow _row)
        {
            string sql = "SELECT m.midx, m.reserve_state";
            sql += " FROM reserve_m m";
            sql += " INNER JOIN reserve_d d ON m.midx = d.midx";
            sql += string.Format(" WHERE d.dest_midx = {0}", _row["midx"]);

            return GVar.Db.GetDataRow(sql);
        }

        /// <summary>
        /// Sets state 3 and records the login user. It counts as success only if at least one row
        /// was affected.
        /// </summary>
        private bool UpdateReserveComplete(DataRow _reserveRow)
        {
            string sql = "UPDATE reserve_m SET";
            sql += " reserve_state = 3";
            sql += string.Format(", data_updater = {0}", GVar.LoginUser.UserCode);
            sql += string.Format(" WHERE midx = {0}", _reserveRow["midx"]);

            return GVar.Db.ExecuteNonQuery(sql) > 0;
        }

		private void cmbVattype_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// 입력폼에 특수 동작이 끼어 들었습니다.
			// 아래 함수는 ComboBox에서 무조건 MouseUp, MouseDown, KeyDown 동작에 대해
			// SelectionChanged 가 특수 영역에서 발생합니다.
			// 결과적으로 자료를 읽어오지 않은 상황에서도 아래 함수가 실행되게 됩니다.
			// 이 경우 자료가 변경되어 함수로 들어 오는것이 이상한 부분은 아니지만
			// 전표의 마스터 자료가 입력된 상태이기 때문에 저장을 시도 하는 경우가 있어 이것을 제어하기 위해
			// 별도의 제어가 필요합니다.
			// 제어 방법은 변경후에 기존의 단순히 RemovedItems에서 AddItems로 변경되서 들어 오는지가 아니라,
			// Combobox에 들어 있는 마우스 이벤트나 키 이벤트에 대한 처리후에 실행 되야 하는데
			// 아래와 같이 마우스나 키 이벤트가 진행중인지를 체크하는 방법으로 해결합니다.
			var cmb = sender as ComboBox;
			// The flag is false when the change happened inside the open list. DropDownClosed
			// reads it to skip a second recalculation.
			m_bHandleCmbVattype = !cmb.IsDropDownOpen;

			//입력폼에 특수동작이 끼어 들었습니다.
			//변경된 값이 없는데 SelectionsChanged로 dtmaster 가 warning으로 준비되던 것이 있으나
			//- 선택 변경이 없는데 실행되는 옆 방해공작입니다.
			if (e.RemovedItems.Count == 0 || e.AddedItems.Count == 0)
				return;

            // Without a selected car or a loaded customer row there is nothing to update.
            if (fbCustomerCar.Code == string.Empty || m_dtRowCust == null)
                return;

			// Answering No restores the previous item. The handler is detached while doing so, so
			// the restore does not raise this prompt again.
			if (MsgBox.ShowYesNo(
				string.Format("정말 부가세 구분을 [{0}]로 변경하시겠습니까?\n" +
						"변경시 선택된 자료들의 공급가, 부가세가 다시 계산됩니다.\n" +
						"그리고, 고객의 기초정보의 부가세 구분도 변경됩니다.",
						((ComboBoxItem)e.AddedItems[0]).Content.ToString()),
                "세액구분 변경", false) == MessageBoxResult.No)
			{
				// cmbVattype values 변경에 의해 메세지가 발생하기때문에 이벤트 제거 후 다시 등록
				cmbVattype.SelectionChanged -= new SelectionChangedEventHandler(cmbVattype_SelectionChanged);
				cmbVattype.SelectedItem = e.RemovedItems[0];
				cmbVattype.SelectionChanged += new SelectionChangedEventHandler(cmbVattype_SelectionChanged);
				return;
			}

            string customerCode = m_dtRowCust["code"].ToString();
            // vattype is stored as the combo's SelectedIndex, so the order of the items must match
            // the stored codes.
            GVar.Db.ExecuteNonQuery("UPDATE customers SET vattype = {0} WHERE code = {1}",
                new object[] { cmbVattype.SelectedIndex, customerCode }
            );

            try
			{
                // ComboBoxItem.ToString returns the type name, a colon and the content, so the
                // text after ':' is the item's label.
                CustomersTable.WriteUpdatedLogRow("부가세구분",
					e.RemovedItems[0].ToString().Split(':')[1].Trim(),
					((ComboBoxItem)cmbVattype.SelectedItem).ToString().Split(':')[1].Trim(),
                    customerCode, "전표등록_콤보박스수정"
					);
			}
			catch (Exception)
			{
                // A logging failure only shows a message. The customer update has already run and
                // the recalculation still follows.
                MsgBox.ShowInformation("고객 수정로그 작성에 실패하였습니다.");
			}
			// No second prompt is needed, because the user already confirmed the change above.
			reCalcVat(false);
		}

		private void cmbVattype_DropDownClosed(object sender, EventArgs e)
		{
			// After a change made in the list, SelectionChanged already recalculated. Resetting
			// the flag here lets the next close act normally.
			if (m_bHandleCmbVattype == false)
			{
				m_bHandleCmbVattype = true;
				return;
			}

            if (fbCustomerCar.Code == string.Empty) return;
		
			// Reached when the list closes without a selection change in it, so the user is asked
			// before recalculating with the current type.
			reCalcVat(true);
		}

        /// <summary>
        /// 부가세 재계산
        /// </summary>
        /// <param name="_isAsk">True : 재계산에 대해서 질의함</param>
		private void reCalcVat(bool _isAsk)
		{
            // Needs at least one real row besides the trailing entry row.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1) return;

			// 새로운 라인(하지만 Freeze Row)에 Focus가 가있으므로 마지막 Row 선택일 때는 해제한다.
			int lastHandle = dataGrid1.GetRowHandleByListIndex(this.m_dtTableDet.Rows.Count - 1);
			dataGrid1.UnselectItem(lastHandle);

            // 새로운 라인에 InvoiceNo/Date가 들어가있지 않을 때는 선택해제한다. (이곳에 걸리는 경우는 없다.)
            m_dbDet.UnSelectEmptyRows(m_dtTableDet, dataGrid1);

            if (dataGrid1.SelectedItems.Count == 0) return;

            if (_isAsk)
            {
                // 재계산여부 질의
                if (MsgBox.ShowYesNo(
                     string.Format(
                            "선택된 자료들의 부가세를 [{0}]으로 다시 계산하시겠습니까?"
                        , ((ComboBoxItem)cmbVattype.SelectedItem).Content.ToString())
                        , "부가세 재계산", false) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // 재계산 Start
            if (!CheckEditableSelectedRows(0, true, true)) return;

            // Selected rows that share a slip add their midx more than once. For example, 12, 12
            // and 15 give "IN (12,12,15)", which SQL treats as one set.
            List<int> lstMidx = new List<int>();
            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                lstMidx.Add(GMod.ConvertToInt(drv.Row["midx"]));
            }

            string sql = GetSqlProd();
            sql += " WHERE dp.midx IN (" + string.Join(",", lstMidx) + ")";
            sql += " ORDER BY dp.midx, dp.seq, dp.subseq";

            // Product rows for all selected slips are loaded once. They are passed to
            // UpdateDetailProd and later copied to the screen.
            DataTable dTable = GVar.Db.GetDataTable(sql, true, false);

            foreach (DataRowView drv in dataGrid1.SelectedItems)
            {
                // 원본 Detail data를 다시 획득
                int listIndex = this.m_dtTableDet.Rows.IndexOf(drv.Row);

                int midx = GMod.ConvertToInt(drv.Row["midx"]),
                    seq = GMod.ConvertToInt(drv.Row["seq"]);
                
                if (! UpdateDetail(drv.Row, "c.vattype"))
                {
                    // On failure, this row's edits are rejected and the loop stops. Rows saved
                    // earlier in the loop stay saved.
                    this.m_dtTableDet.Rows[listIndex].RejectChanges();
                    return;
                }

                // 입고상품에 대하 부가세 수정
                DataRow[] dr = dTable.Select(string.Format("midx = {0}  AND seq = {1}", midx, seq));

                if (dr != null && dr.Length > 0)
                {
                    foreach (DataRow drprod in dr)
                    {
                        // A product row that fails stops the whole recalculation here, before the
                        // masters are updated.
                        if (!UpdateDetailProd(drprod, "c.vattype", -1))
                        {
                            return;
                        }
                    }
                }
            }

            // With a null value, UpdateMasterSelectedRows only calls UpdateMaster and assigns no
            // field.
            UpdateMasterSelectedRows("data_updated", null);

			dataGrid1.UnselectAll();
			dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

            //부가세 수정시 입고상품테이블은 테이블 내부에서 자동 업데이트되므로 화면상으로만 데이터 업데이트 필요함
            if (m_dtTableDetProd != null && m_dtTableDetProd.Rows.Count > 1)
            {
                // The last product row is the entry row and is skipped.
                for (int rowIndex = 0; rowIndex < m_dtTableDetProd.Rows.Count - 1; rowIndex++)
                {
                    DataRow anyRow = m_dtTableDetProd.Rows[rowIndex];
                    DataRow[] dr = dTable.Select(
                        string.Format("midx = {0}  AND seq = {1} AND subseq = {2}",
                            anyRow["midx"], anyRow["seq"], anyRow["subseq"]));
                    // Only an exact single match is copied. AcceptChanges keeps the copied values
                    // from counting as unsaved edits.
                    if (dr != null && dr.Length == 1)
                    {
                        anyRow["price"] = dr[0]["price"];
                        anyRow["sup_amt"] = dr[0]["sup_amt"];
                        anyRow["vat"] = dr[0]["vat"];
                        anyRow["dc"] = dr[0]["dc"];
                        anyRow["tot_amt"] = dr[0]["tot_amt"];                     

                        anyRow.AcceptChanges();
                    }
                }
            }
            
            System.Windows.MessageBox.Show("부가세 재계산을 완료하였습니다.");

            dataGrid1.View.Focus();
		}

		/// <summary>
		/// Returns false only when no slip numbers are found. Masters that are missing, have no
		/// detail rows, or are new are skipped, and the result of UpdateMaster does not change the
		/// return value.
		/// </summary>
		private bool UpdateMasterSelectedRows(string _fieldName, object _value)
		{
            int[] midxs = GetMidxsSelectedRows();
            if (midxs == null) return false;

            for (int i = 0; i < midxs.Length; i++)
			{
                DataRow master = m_dtTableMst.Rows.Find(midxs[i]);
                if (master == null || GetSeqCount(midxs[i]) == 0)
					continue;

				// bTotalVisible 에 대하여 저장하지 않아야 합니다.
                if (_value != null)
                    TableBase.ChangedAssign(master, _fieldName, _value);

				// 신규 자료인지 체크해서 분기처리 해야 합니다.
				if (IsNewMaster(master) || ! UpdateMaster(_fieldName, master))
				    continue;
			}

			return true;
		}
    }
}
