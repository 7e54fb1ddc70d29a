/*
 * Handles product entry, slip combining, receipt marking, stock checks and date grouping for the
 * slip entry grid. A product search popup hands its chosen rows to ReturnProdDataTable. That
 * method fills the target grid row, marks it as new and passes it to ProdCellValueChanged.
 * ProdCellValueChanged attaches the line to a master slip, checks stock and inserts the first and
 * every further chosen product row by row. DetailsCombine deletes the lines of the other selected
 * slips and re-creates them under one target slip through DataMoveDetail inside a transaction.
 * Fields such as m_prodFindedTable, m_InsertedSeq1, m_InsertedSeq2 and several focus flags carry
 * state between these methods and later grid events.
 */
namespace Fenvonix {
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Windows;
	using System.Windows.Input;
	using DevExpress.Xpf.Bars;
	using System.Text;
	using Fenvonix.DbObject;
	using MjWpfControls;
	using ZalneVia;
	using MjWpfForms;
	using DevExpress.Xpf.Grid;

	/// <summary>
	/// 매입전표입력 UserControl입니다.
	/// </summary>
	public partial class BuySaveUC : MdiChildCommon {
		#region 상품검색팝업창에서 ReturnProdDataTable
		/// <summary>
		/// Receives the rows picked in the product search popup. The uuid must match m_sProdUuid,
		/// or the call is treated as a stale result and ignored. Clearing m_sProdUuid right after
		/// the check lets each search be answered only once. _iIndex is the grid row to fill, and
		/// _isUpdateMode tells whether that row is being edited rather than newly added.
		/// </summary>
		public void ReturnProdDataTable(DataTable _dtTable, int _iIndex, bool _isUpdateMode, string sUuid) {
			if (m_sProdUuid != sUuid) {
				return;
			}
			m_sProdUuid = string.Empty;
			bool dis = false;

			// 2011-08-10 상품검색 F2로 다시하기
			if (_iIndex < 0) {
				if (dataGrid1.View.FocusedRowHandle > -1) {
					_iIndex = dataGrid1.View.FocusedRowHandle;
				}
			}

			// 행 헤드
			DataViewBase viewBase = tableView1 as DataViewBase;
			dataGrid1.GetRow(_iIndex);

			// 2011-06-10 검색 분기
			if (_dtTable != null && _dtTable.Rows.Count > 0) {
				m_prodFindedTable = null;
				// Working on a copy leaves the popup's table without the extra pricetype column.
				// ProdCellValueChanged later walks this copy to insert every chosen product.
				m_prodFindedTable = _dtTable.Copy();
				DataColumn dcPriceType = new DataColumn("pricetype", typeof(string));
				m_prodFindedTable.Columns.Add(dcPriceType);
				// 2012-11-30 미등록상품 처리시 상품검색으로 넘어갈 수 있도록 수정
				if (!InputProduct(_iIndex, m_prodFindedTable.Rows[0], true)) {
					m_bForceCellValueChanged = false;
					dataGrid1.View.HideEditor();
					dataGrid1.CurrentColumn = dataGrid1.Columns["pname"];
					tableView1.FocusedRowHandle = _iIndex;
					if (tableView1.ActiveEditor == null) {
						tableView1.ShowEditor();
					}
					m_iFocusProd = -1;
					return;
				}
				// An edited row just ends its edit. A new row is first accepted, because
				// DataRow.SetAdded only works on an Unchanged row. It is then marked Added, so
				// ProdCellValueChanged takes its insert branch instead of the update branch.
				if (_isUpdateMode) {
					m_dtTableDet.Rows[_iIndex].EndEdit();
				} else {
					m_dtTableDet.Rows[_iIndex].AcceptChanges();
					m_dtTableDet.Rows[_iIndex].SetAdded();
				}
				ProdCellValueChanged(_iIndex, m_dtTableDet.Rows[_iIndex], m_prodFindedTable);

				// dis picks how focus moves afterwards. Update mode keeps tab-stop navigation. A
				// new row with no tab stops or a single one jumps to the last row's first tab
				// column instead.
				if (_isUpdateMode) {
					dis = false;
				} else if (m_gridTabStops == null) {
					dis = true;
				} else if (m_gridTabStops.Length == 1) {
					dis = true;
				}

				int findNo = 0;
				int k = 0;
				if (!dis) {
					// m_bTabCheck is raised only while focus is moved programmatically here and is
					// cleared right after.
					m_bTabCheck = true;
					// 2012-06-07 탭후 이동키로 인하여 탭이동이 되는 것 방지
					// 2012-08-16 다른컬럼에서 탭이동으로 넘어왔을시 그리드턭제어 작동되도록 수정
					if (IsTabStopColumn(dataGrid1.CurrentColumn.FieldName)) {
						dataGrid1.Focus();
						dataGrid1.View.FocusedRowHandle = dataGrid1.View.FocusedRowHandle;
						dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
						if (tableView1.ActiveEditor == null) {
							tableView1.CloseEditor();
							tableView1.ShowEditor(true);
						}
					} else {
						k = 0;
						// Looks for the current column among the tab stops. There is no break, so
						// the last match wins, and findNo stays 0 when no stop matches.
						for (; k < m_gridTabStops.Length; k++) {
							if (m_gridTabStops[k] == dataGrid1.CurrentColumn.FieldName) {
								findNo = k;
							}
						}
						// Moves to the following tab stop; for example, with three stops and
						// findNo 1 the editor opens on stop 2. When findNo is already the last
						// stop, the view moves to the next cell and returns to the first tab
						// column.
						if (findNo + 1 < m_gridTabStops.Length) {
							dataGrid1.Focus();
							dataGrid1.View.FocusedRowHandle = dataGrid1.View.FocusedRowHandle;
							dataGrid1.CurrentColumn = dataGrid1.Columns[m_gridTabStops[findNo + 1]];
							if (tableView1.ActiveEditor == null) {
								tableView1.ShowEditor();
							}
						} else {
							viewBase.MoveNextCell();
							dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
							dataGrid1.View.FocusedRowHandle = dataGrid1.View.FocusedRowHandle;
							if (tableView1.ActiveEditor == null) {
								tableView1.ShowEditor();
							}
							dataGrid1.Focus();
						}
					}
					m_bTabCheck = false;

					// 2012-01-24 신규전표 후 품목 포커싱 이동
					if (m_bMoveLastRow) {
						TriggerCurrentColumnChanged();
					}
				} else {
					dataGrid1.Focus();
					viewBase.MoveLastRow();
					dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
					dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
					if (tableView1.ActiveEditor == null) {
						tableView1.ShowEditor();
					}
				}
				// m_iFocusProd is -1 after a product was entered and 0 when the search returned
				// nothing.
				m_iFocusProd = -1;

			} else {
				// 2012-10-13 상품을 검색하지 않았다면 상품명 컬럼으로 이동
				dataGrid1.View.HideEditor();
				// An empty or null result leaves the row unchanged and reopens the product name
				// editor on it.
				dataGrid1.CurrentColumn = dataGrid1.Columns["pname"];
				tableView1.FocusedRowHandle = _iIndex;
				if (dataGrid1.View.ActiveEditor == null) {
					dataGrid1.View.ShowEditor();
				}
				m_iFocusProd = 0;
			}
		}
		#endregion

		#region 필요함수
		/// <summary>
		/// Calls the current-column-changed handler directly, with arguments built from the current
		/// column and a null column. m_bFirstGridFocus is raised only for the duration of that
		/// call, so the handler's focus logic runs without a real column change.
		/// </summary>
		private void TriggerCurrentColumnChanged() {
			ColumnBase oldColumn = dataGrid1.CurrentColumn;
			GridColumnBase oldColumn2 = null;
			CurrentColumnChangedEventArgs arg = new CurrentColumnChangedEventArgs(dataGrid1, oldColumn2, oldColumn);
			m_bFirstGridFocus = true;
			dataGrid1_CurrentColumnChanged(dataGrid1, arg);
			m_bFirstGridFocus = false;
		}
		#endregion

		#region 셀값이 변했을 때 (ProdCellValueChanged)
		// 그리드에서 셀값이 변경되었을때
		private void ProdCellValueChanged(int _iIndex, DataRow _nRow, DataTable _dtTable) {
			DataRow dr = _nRow;

			bool bAddedRow = false;	// 행 추가(AddedRow)시에는 마스터 업데이트가 두번 일어나지 않도록

			// 마스터 행 조회 후 수정가능 여부 체크
			DataRow drMast = null;
			if (dr["midx"] != DBNull.Value) {
				drMast = m_dtTableMst.Rows.Find(dr["midx"]);
			}

			if (!CheckEditable(drMast, 0, true, true)) {
				RowRejectChanges(dr, _iIndex);
				return;
			}

			// 2010-09-29 상세거래원장 새로운 거래원장인 경우 입력된 거래원장, 원장코드 할당하기. (from sale_det_roworder)
			int idx_in_view = 0;
			// idx_in_view is the list index of the row handle, or 0 when the handle is invalid;
			// the insert loop indexes m_dtTableDet with it.
			if (dataGrid1.IsValidRowHandle(_iIndex)) {
				idx_in_view = dataGrid1.GetListIndexByRowHandle(_iIndex);
			}

			// 신규 행인 경우
			if (dr.RowState == DataRowState.Added) {
				// 마스터 거래원장이 선택되지 않았다면..
				if (dr["midx"] == DBNull.Value) {
					// 같은 날짜 + 같은 거래처의 미수신 전표 찾기
					string filter = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0", dr["dealdate"], dr["ocode"]);
					int qxIgnoreMidx = 0;
					if (dr["midx"] != DBNull.Value) {
						qxIgnoreMidx = (int)dr["midx"];
						filter    += string.Format(" AND midx <> {0}", dr["midx"]);	// 마스터 전표
					}
					string filter2 = m_bizMode == BizMode.Buy ? filter : filter + string.Format(" AND gcode = {0}", dr["gcode"]);
					Object oMidx = m_dtTableDet.Compute("MAX(midx)", filter2);
					if (oMidx == DBNull.Value) {
						oMidx = FindEmptyMidx((DateTime)dr["dealdate"], (int)dr["ocode"], qxIgnoreMidx);
					}
					if (oMidx != DBNull.Value) {
						dr["midx"] = oMidx;
						RefreshMastColumnsInDetRow(dr, (int)oMidx, false);
						drMast = m_dtTableMst.Rows.Find(oMidx);
					} else {
						ClearMastColumnsInDetRow(dr, true);
					}
				}
				StringBuilder strQuery = new StringBuilder();
				// Non-admin users without the SaleSaveNotRegisterForNoStock right cannot add a
				// line that has no stock. For a set product, each component from product_set is
				// checked, and the first component without stock is named in the message.
				// Otherwise the product itself is checked. In Buy mode ChecKCurrentQty always
				// passes.
				if (!GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock", AuthorityType.VIEW_OR_USE) && !GVar.LoginUser.IsAdmin) {
					strQuery.Append("SELECT pm.code, pm.name FROM product_m AS pm ");
					strQuery.Append(" INNER JOIN (");
					strQuery.Append(" SELECT p.child_pcode FROM product_set AS p");
					strQuery.Append(" WHERE");
					strQuery.AppendFormat(" p.parent_pcode = {0}", GMod.ConvertToInt(dr["pcode"].ToString()));
					strQuery.Append(" ) AS pp ON pm.code = pp.child_pcode");

					DataTable dtCombinePCode = GVar.Db.GetDataTable(strQuery.ToString(), true);
					if (dtCombinePCode.Rows.Count > 0) {
						for (int i = 0; i < dtCombinePCode.Rows.Count; i++) {
							// 구성 상품 콤보 상품의 재고 리턴
							if (!ChecKCurrentQty(GMod.ConvertToInt(dtCombinePCode.Rows[i]["code"].ToString()), GMod.ConvertToInt(dr["scode"].ToString()), GMod.ConvertToInt(dr["ocode"].ToString()), 0, 0)) {
								MsgBox.ShowInformation(dtCombinePCode.Rows[i]["name"].ToString() + "\n재고가 없어서 등록하실 수 없습니다.");
								RowRejectChanges(dr, dataGrid1.View.FocusedRowHandle);
								return;
							}
						}
					} else {
						// 재고가 없으면 등록하지 못하도록
						if (!ChecKCurrentQty(GMod.ConvertToInt(dr["pcode"].ToString()), GMod.ConvertToInt(dr["scode"].ToString()), GMod.ConvertToInt(dr["ocode"].ToString()), 0, 0)) {
							MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
							RowRejectChanges(dr, dataGrid1.View.FocusedRowHandle);
							return;
						}
					}
				}
				// A GetRowMidx result of -1 means the row has no saved master yet, so InsertMaster
				// creates one. A null result from InsertMaster deletes the row and adds a blank
				// one.
				if (GetRowMidx(_iIndex) == -1) {
					drMast = InsertMaster(dr);
					if (drMast == null) {	// 사용자 취소
						dr.Delete();						// 행을 삭제해 버린다.
						AddNewRow(-1);
						return;
					}
				}

				ProgressDialog pgDialog = null;
				// The progress dialog appears only when more than one product was chosen.
				if (m_prodFindedTable != null) {
					if (m_prodFindedTable.Rows.Count > 1) {
						pgDialog = new ProgressDialog();
						pgDialog.Show(Owner, "저장중...", m_prodFindedTable.Rows.Count);
					}
				}
				int nResult = 0;
				int j = 0;
				int lastInsertedIndex = idx_in_view;

				DataRow drNewDetailSale = dr;

				if (dr != null) {
					// Each pass validates and inserts the current row. While chosen products
					// remain, it then moves to the next list row and fills it with the next
					// product through InputProduct. A blank row is appended when the inserted row
					// is the table's last; otherwise a row is inserted right after it for the next
					// product. Any validation, insert or InputProduct failure ends the loop and
					// leaves earlier inserts in place.
					while (true) {
						if (!m_dbDet.IsValidInput(SaveMode.ADDNEW, dr)) {
							if (m_dbDet.LastInvalidErrMessage != string.Empty) {
								MessageBox.Show(m_dbDet.LastInvalidErrMessage);
							} else {
								MessageBox.Show("알 수 없는 오류 발생!");
							}
							dr.CancelEdit();
							break;
						}
						if (m_dbDet.InsertRow(dr, drMast, true) == false) {
							break;
						}
						RefreshRowStock(dr);
						nResult++;
						// nResult and lastInsertedIndex together mark the run of inserted rows;
						// for example, nResult 3 with lastInsertedIndex 10 means rows 8 to 10.
						lastInsertedIndex = idx_in_view;
						// 2012-07-06 테이블 신규출력문제 해결을 위해 포커싱 이동 작성
						if (idx_in_view == m_dtTableDet.Rows.Count - 1) {
							// 2019-08-09 multiple 1개일 경우 새줄 모드로 풀리는 문제가 생겨 수정
							// 2019-08-12 InputProduct에서 m_bIsCheckMultiSelectProduct 변수를 사용하는 것으로 수정
							if (m_prodFindedTable.Rows.Count > 1) {
								m_bIsCheckMultiSelectProduct = true;
							} else {
								m_bIsCheckMultiSelectProduct = false;
							}
							AddNewRow(-1);
						}
						else if (j < m_prodFindedTable.Rows.Count - 1) {
							AddNewRow(idx_in_view + 1);
						}
						AddSumGridSale((int)_nRow["midx"]);
						j++;	// 2012-05-24
						// 2012-05-24 다중 상품 선택하여 신규 상품 추가시 1행의 추가가 끝난 경우 해당 변수 null 된 상태로 재호출되지 않도록 처리
						if (m_prodFindedTable != null) {
							if (j < m_prodFindedTable.Rows.Count) {
								idx_in_view++;
								dr = m_dtTableDet.Rows[idx_in_view];
								drNewDetailSale = dr;
								int hIndex = dataGrid1.GetRowHandleByListIndex(idx_in_view);
								if (!InputProduct(idx_in_view, m_prodFindedTable.Rows[j], false)) {	// 다음 상품으로 등록
									break;
								}
								if (pgDialog != null) {
									pgDialog.Increase();
								}
							} else {
								break;
							}
						} else {
							break;
						}
					}
				}

				// m_dbDet.m_bChkNewRow decides how the method ends. When it is false, the sheet is
				// fully reloaded. When it is true, the inserted key range is recorded and either
				// focus or the stock display is updated.
				if (!m_dbDet.m_bChkNewRow) {
					RefreshSheet(-1, -1, -1, false);	// 2012-09-08 신규행 추가시 그냥 행만 추가하면 되는데.. RefreshSheet에서 넘어오면서.. parameter 넘어오면서.. 버그 발생 (중복 추가됨..)
					return;
				} else {
					m_bIsCheckMultiSelectProduct = false;
					if (pgDialog != null) {
						pgDialog.Close();
					}
					// m_InsertedSeq1 to m_InsertedSeq2 hold the KeyField2 values of the first and
					// last lines just inserted. Editing a line whose key falls in this range skips
					// the confirmation prompt in the update branch.
					if (nResult == 1) {
						m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
						m_InsertedSeq2 = m_InsertedSeq1;
					} else if (nResult > 1) {
						m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex - nResult + 1][m_dbDet.KeyField2];
						m_InsertedSeq2 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
					}
					// With the option 다중등록후새줄포커스 on and more than one line inserted,
					// m_bMoveLastRow is set for ReturnProdDataTable to act on; otherwise the stock
					// display is refreshed.
					if (nResult > 1 && m_cfgForm.GetValue("다중등록후새줄포커스", "False") == "True") {
						// 2019-08-12 탭제어로 인하여 로직 변경
						m_bMoveLastRow = true;
					} else {
						DisplayStock();
					}
				}
			} else {
				// 기존 거래원장에 bind된 row 수정지 (변경후 조회)
				int seq = (int)m_dtTableDet.Rows[idx_in_view][m_dbDet.KeyField2];
				// Unless the option 전표수정묻지않기 is on, editing a saved line outside the just-inserted
				// key range asks for confirmation, and No rolls the row back.
				if (m_cfgForm.GetValue("전표수정묻지않기", "False") == "False") {
					if (seq < m_InsertedSeq1 || seq > m_InsertedSeq2) {
						var result = MsgBox.ShowYesNo("정말 수정하시겠습니까?\n(※ 현재창 [설정]에서 [전표 수정시 묻지 않고 바로 수정]에 체크하면, 이 메시지가 생략됩니다.)", "", true);
						if (result == MessageBoxResult.No) {
							RowRejectChanges(dr, _iIndex);
							return;
						}
					}
				}
				// A row that is still Unchanged but holds a Proposed version is mid-edit. EndEdit
				// commits the edit so UpdateDetail sees the new values.
				if (dr.RowState == DataRowState.Unchanged) {
					if (dr.HasVersion(DataRowVersion.Proposed) == true) {
						dr.EndEdit();
					}
				}
				// 2012-11-27 상품코드도 업데이트 되도록 수정
				if (!UpdateDetail(dr, "pname", idx_in_view)) {
					dr.RejectChanges();
				}
			}

			// The master's update stamp is refreshed only when the master already exists.
			if (!IsNewMaster(drMast)) {
				if (!bAddedRow) {	// 행 추가(AddedRow)시에는 마스터 업데이트가 두번 일어나지 않도록
					UpdateMaster("data_updated", drMast);
				}
			}
		}

		#endregion

		#region 전표처리(수신)
		/// <summary>
		/// Marks a slip as receipted. The focused row's midx is used when that row has a saved line
		/// (seq above 0); otherwise _midx is used, and -1 means there is nothing to do.
		/// receipt_date takes the database's NOW(), and zero affected rows is reported as an error.
		/// </summary>
		public void ReceiptPublish(int _midx = -1) {
			int midx = _midx;
			String strQuery = String.Empty;

			System.Data.DataRowView nRow = (System.Data.DataRowView)dataGrid1.GetFocusedRow();
			if (nRow != null) {
				if (nRow["midx"] != DBNull.Value && (int)nRow["seq"] > 0) {
					midx = (int)nRow["midx"];
				}
			}


			if (midx != -1) {
				Cursor = Cursors.Wait;	// 2015_07_10 B/S 화면 Cursor 모양 wait으로 수정
				// 전표처리 쿼리 생성
				strQuery = string.Format("UPDATE {0} SET receipt_yn = 1, receipt_date = NOW() WHERE midx = {1}", MST_TABLE_NAME, midx);

				// 전표처리 쿼리 실행 및 결과 리턴
				if (GVar.Db.ExecuteNonQuery(strQuery) <= 0) {
					MsgBox.ShowError("발행 중 오류가 발생하였습니다.", "");
					Cursor = Cursors.Arrow;
					return;
				}
			}
			Cursor = Cursors.Arrow;
		}
		#endregion

		#region 리본 [편집:전표통합] 버튼 - btnCombine 버튼 이벤트
		// 2012-11-07 [전표통합] 버튼 정의
		private void btnCombine_Click(object sender, RoutedEventArgs e) {
			DetailsCombine();
		}
		#endregion

		#region 선택한 행(리스트)의 전표를 다른 전표에 통합 bool DetailsCombine()
		/// <summary>
		/// 선택한 행(리스트)의 전표를 다른 전표에 통합 bool DetailsCombine()
		/// </summary>
		private bool DetailsCombine() {
			// Merges the slips of the selected lines into one. The first selected line's slip is
			// the target; the lines of every other selected slip are deleted and re-created under
			// it. Returns false when validation, the user or the move stops the merge.
			string strAction = "전표통합";
			if (!IsValidSelectedEdit(strAction, true)) {
				return false;
			}

			#region 통합작업 가능여부 검사, 불가일 시 통합 취소
			// At least two distinct midx values are needed; a null result and a single slip show
			// the same message.
			int[] nMasterIndexes = GetMidxsSelectedRows();
			if (nMasterIndexes == null) {
				MessageBox.Show("최소 전표코드가 다른 자료 2건 이상은 선택하셔야 합니다.", "확인");
				return false;
			} else {
				if (nMasterIndexes.Length <= 1) {
					MessageBox.Show("최소 전표코드가 다른 자료 2건 이상은 선택하셔야 합니다.", "확인");
					return false;
				}
			}
			#endregion

			// dtRowsDetMove holds the master rows of the selected slips and goes to DataMoveDetail
			// as its master table. dtSelected holds the selected lines, and its first row decides
			// the target.
			DataTable dtRowsDetMove = CopyMasterRows(nMasterIndexes);
			DataTable dtSelected = CopySelectedRows();		// '선택된 행들'의 전표를 '다른 전표에 통합'하기 위한 '선택된 행들' 테이블 저장


			// 2012-07-13 전표 날짜가 하나가 아닌 경우 경고 메시지 출력
			bool bAlertChngMast = false;
			string strWorkName = string.Empty;
			string strDealDate = string.Empty;
			// Compares each master's deal date as text with the first one. Any difference switches
			// the prompt to the text about changing dates.
			foreach (DataRow r in dtRowsDetMove.Rows) {
				if (strDealDate == "") {
					strDealDate = r["dealdate"].ToString();
				} else {
					if (strDealDate != r["dealdate"].ToString()) {
						bAlertChngMast = true;
						break;
					}
				}
			}

			DataRow drTarget = dtSelected.Rows[0];
			int targetMidx = (int)drTarget["midx"];
			string targetDealnum = drTarget["dealnum"].ToString();

			#region 전표통합 확인 안내 (전표일자가 다른 거래일 경우 경고 처리)
			if (bAlertChngMast) {
				strWorkName = string.Format("통합하려는 전표일자가 달라 빠른일자로 일괄 변경됩니다.\n그래도 선택된 자료를 [{0}] 하시겠습니까?\n({1}건 선택됨)\n\n통합할 거래번호 :" + targetDealnum, strAction, dataGrid1.SelectedItems.Count);
			} else {
				strWorkName = string.Format("선택된 자료를 정말로 {0}하시겠습니까?\n({1}건 선택됨)\n\n통합할 거래번호 :" + targetDealnum, strAction, dataGrid1.SelectedItems.Count);
			}
			if (MsgBox.ShowYesNo(strWorkName, strAction) == MessageBoxResult.No) {
					return false;
			}
			#endregion

			// 전표 불러오기
			DataRow drMastMove			= new SaleMstTable(GVar.Db, m_bizMode).GetDataTable(targetMidx.ToString()).Rows[0];	// 이동 거래원장
			var dbMastMove				= new SaleDetTable(GVar.Db, m_bizMode);

			// The source lines are deleted before they are moved, so the deletes and the move run in
			// one transaction: a move that fails rolls the deletes back and no line is lost.
			using (DbTransaction t = GVar.Db.BeginTransaction()) {
				// 통합 대상이 아닌 전표의 상세는 삭제
				for (int i = 0; i < nMasterIndexes.Length; i++) {
					// Only the non-target slips lose their details. When DeleteDetail2 removes
					// any, that master's update stamp is refreshed unless the master is new.
					if (nMasterIndexes[i] != targetMidx) {
						if (DeleteDetail2(nMasterIndexes[i]) > 0) {
							// 전표건수 변경 처리
							DataRow mDr = m_dtTableMst.Rows.Find(nMasterIndexes[i]);
							if (!IsNewMaster(mDr)) {
								UpdateMaster("data_updated", mDr);
							}
						}
					}
				}

				if (!DataMoveDetail(targetMidx, drMastMove, dbMastMove, dtRowsDetMove, dtSelected)) {
					t.Rollback();
					// The screen dropped the deleted lines; reload it so it shows them again.
					RefreshSheetKeep();
					return false;
				}
				t.Commit();
			}

			// Yes reloads the grid on the target slip, and No keeps the current view. The balance
			// is refreshed either way.
			if (MsgBox.ShowYesNo("전표통합된 자료로 이동하시겠습니까?", "전표통합 완료", true) == MessageBoxResult.Yes) {
				RefreshDataTable(targetMidx);
			} else {
				RefreshSheetKeep(); // 2012-08-13
			}
			RefreshBalance();
			return true;
		}
		#endregion

		#region 2012-12-18 DataMoveDetail(int _mastIndex, DataRow _dtRowMst, TableBase _dbDet, DataTable _dtMastTable, DataTable _dtDetTable) 데이터 이동
		/// <summary>
		/// 2012-12-18 DataMoveDetail(int _mastIndex, DataRow _dtRowMst, TableBase _dbDet, DataTable _dtMastTable, DataTable _dtDetTable) 데이터 이동
		/// </summary>
		/// <param name="_mastIndex">전표번호(midx)</param>
		/// <param name="_dtRowMst">통합 대상 마스터데이터 행</param>
		/// <param name="_dbDet">디테일 행 처리 Table기능(ex. SaleDetTable)</param>
		/// <param name="_dtMastTable">마스터데이터 Table</param>
		/// <param name="_dtDetTable">이동할 디테일데이터 Table</param>
		/// <returns>성공 여부</returns>
		private bool DataMoveDetail(int _mastIndex, DataRow _dtRowMst, TableBase _dbDet, DataTable _dtMastTable, DataTable _dtDetTable) {
			// 신규 생성 detail 테이블
			DataTable dt = GVar.Db.GetEmptyDataTable(_dbDet.TableName);
			String[] cols = new String[]{ "pcode", "pname", "pnorm", "qty", "price",
                "sup_amt","vat","dc","tot_amt","tax_type","scode","charge_code","remarks","taxno" };
			if (m_bizMode == BizMode.Buy) {
				// Buy mode drops the last entry, taxno, so that column is not copied.
				Array.Resize(ref cols, cols.Length - 1);
			}

			// dtM holds one copy of a source line's master, with midx and dealdate replaced by the
			// target's, and is passed to WriteUpdatedLog. It is rebuilt only when midx changes
			// between consecutive lines. A single-row master table is used directly without Find.
			DataTable dtM = _dtMastTable.Clone();
			DataRow drM = null;
			ProgressDialog progressDialog = new ProgressDialog();
			progressDialog.Show(this.Owner, "전표통합 진행중...", _dtDetTable.Rows.Count);
			// 전표.seq 를 신규생성하여 줌으로써 통합되는 거래내역건이 unique를 보장하도록해준다.
			int nLastSeq = GVar.Db.GetNextSeq(_dbDet.TableName, _dbDet.KeyField2, string.Format("{0} = {1}", _dbDet.KeyField, _mastIndex), -1);
			int subSeq = -1;
			int oldMidx = -1;
			for (int i = 0; i < _dtDetTable.Rows.Count; i++) {
				int midx = (int)_dtDetTable.Rows[i][_dbDet.KeyField];
				if (midx == _mastIndex) {
					progressDialog.Increase();
					continue;
				}

				if (oldMidx != midx) {
					oldMidx = midx;
					dtM.Clear();
					if (_dtMastTable.Rows.Count > 1) {
						dtM.ImportRow((DataRow)_dtMastTable.Rows.Find(midx));
					} else {
						dtM.ImportRow(_dtMastTable.Rows[0]);
					}
					drM = dtM.Rows[0];
					drM["midx"] = _dtRowMst["midx"];
					drM["dealdate"] = _dtRowMst["dealdate"];
				}
				subSeq++;
				DataRow dr = _dbDet.GetNewRow(dt);
				for (int j = 0; j < cols.Length; j++) {
					dr[cols[j]] = _dtDetTable.Rows[i][cols[j]];
				}
				dr["midx"] = _mastIndex;
				dr["seq"] = subSeq + nLastSeq;
				dr["input_type"] = DataInputPath.BASIC_MOVE;
				dr["data_created"] = _dtDetTable.Rows[i]["data_created"];
				dr["data_creator"] = GVar.LoginUser.UserCode;
				dr["data_updater"] = GVar.LoginUser.UserCode;

				if (!_dbDet.IsValidInput(SaveMode.ADDNEW, dr)) {
					if (_dbDet.LastInvalidErrMessage != string.Empty) {
						MessageBox.Show(_dbDet.LastInvalidErrMessage);
					} else {
						MessageBox.Show("알 수 없는 오류 발생!");
					}
					progressDialog.Close();
					return false;
				}
				if (_dbDet.InsertRow(dr, _dtRowMst, true, true) == false) {
					progressDialog.Close();
					return false;
				}
				// The new data_updated value is copied back to the source line before the log is
				// written.
				_dtDetTable.Rows[i]["data_updated"] = dr["data_updated"];
				// 수정일때 로그 처리
				((SaleDetTable)_dbDet).WriteUpdatedLog(drM, _dtDetTable.Rows[i], (int)dr["seq"], DataInputPath.BASIC_COMBINE);
				progressDialog.Increase();
			}
			progressDialog.Close();
			FloatMsg.Show("처리가 완료되었습니다.", this);
			return true;
		}
		#endregion

		/// <summary>
		/// 재고 체크 함수
		/// </summary>
		/// <param name="pcode"></param>
		/// <param name="scode"></param>
		/// <param name="ocode"></param>
		/// <param name="oldqty"></param>
		/// <param name="newqty"></param>
		/// <returns></returns>
		private bool ChecKCurrentQty(int pcode, int scode, int ocode, double oldqty = 0d, double newqty = 0d) {
			bool result = true;

			StringBuilder strQuery = new StringBuilder();
			// With shared stock, the quantity is summed over all of the product's ocode entries
			// for warehouse scode, and ocode is not filtered. Without shared stock, only the given
			// ocode's row is read.
			if (GVar.ConfigDB.OptUseStockShare) {
				// 재고 공유
				strQuery.Append("SELECT SUM(s.qty) AS cur_qty");
				strQuery.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
				strQuery.Append(", pl.min_optimum_qty, pl.max_optimum_qty");
				strQuery.Append(" FROM product_m AS m");
				strQuery.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
				strQuery.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", scode);
				strQuery.AppendFormat(" LEFT JOIN product_loadplace AS pl ON (d.pcode = pl.pcode AND pl.scode = {0})", scode);
				strQuery.AppendFormat(" WHERE m.code = {0} AND d.ocode = s.ocode", pcode);
				strQuery.Append(" GROUP BY m.name, m.stock_mng_yn, m.code1, m.code2, pl.min_optimum_qty, pl.max_optimum_qty");
			} else {
				// 재고 미공유
				strQuery.Append("SELECT s.qty as cur_qty");
				strQuery.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
				strQuery.Append(", pl.min_optimum_qty, pl.max_optimum_qty");
				strQuery.Append(" FROM product_m AS m");
				strQuery.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
				strQuery.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", scode);
				strQuery.AppendFormat(" LEFT JOIN product_loadplace AS pl ON (d.pcode = pl.pcode AND d.ocode = pl.ocode AND pl.scode = {0})", scode);
				strQuery.AppendFormat(" WHERE m.code = {0}", pcode);
				strQuery.AppendFormat(" AND d.ocode = {0}", ocode);
			}
			DataTable dt = GVar.Db.GetDataTable(strQuery.ToString(), true);
			if (dt != null && dt.Rows.Count > 0) {
				//재고가 새로운 값보다 수량이많다면 return true
				//재고가 새로운 값보다 수량이 적다면 return false
				double currQty = GMod.ConvertToDouble(dt.Rows[0]["cur_qty"].ToString());
				if (newqty > currQty + oldqty || currQty + oldqty == 0)
					result = false;
			} else {
				result = false;
			}
			if (m_bizMode == BizMode.Buy) {
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 그리드 셀이 변경되었을때
		/// </summary>
		private void tableView1_CellValueChanging(object sender, CellValueChangedEventArgs e) {
			if (e.Column.FieldName == "udi" && e.OldValue != e.Value) {	// 2013-01-17 변경된 행으로 포커싱
				tableView1.FocusedRowHandle = e.RowHandle;
			}
			// 2013-02-03 IME를 영문 입력으로 전환
			if (e.Column.FieldName == "pname" && e.Value != null) {
				if (e.Value.Equals("(01)") || e.Value.Equals("01")) {
					System.Windows.Input.InputMethod.Current.ImeConversionMode = System.Windows.Input.ImeConversionModeValues.Alphanumeric;
				}
			}
		}

		private void GridColumn_qty_Validate(object sender, GridCellValidationEventArgs e) {
		}


		// 전표일자별 그룹 표기 설정
		private void SetDateDivision() {
			m_iDivision = GMod.ConvertToInt(m_cfgForm.GetValue("전표일자별표기", "0"));
			if (m_iDivision > 0) { // 전표일자 표시
				if (dataGrid1.ItemsSource != null) {
					// 선택된 행 저장
					int rowHandle = -1;
					if (dataGrid1.SelectedItem != null) {
						DataTable dt = (DataTable)dataGrid1.ItemsSource;
						DataRowView dr = dataGrid1.SelectedItem as DataRowView;
						int i = dt.Rows.IndexOf(dr.Row);
						rowHandle = dataGrid1.GetRowHandleByListIndex(i);
					}
					dataGrid1.ClearGrouping();
					switch (m_iDivision) {
					case 1:
						dataGrid1.Columns["dealdate_real"].GroupIndex = 0;
						break;
					case 2:
						dataGrid1.Columns["midx_real"].GroupIndex = 0;
						break;
					}
					dataGrid1.ExpandAllGroups();
					// 이전 선택된 행으로 가기
					if (rowHandle >= 0) {
						tableView1.FocusedRowHandle = rowHandle;
						dataGrid1.SelectItem(rowHandle);
					} else {
						tableView1.MoveLastRow();
					}
					// 첫째칸으로 가기
					dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
				}
			} else { // 전표일자 미표시
				if (dataGrid1.ItemsSource != null) {
					// 선택된 행 저장
					int rowHandle = -1;
					if (dataGrid1.SelectedItem != null) {
						DataTable dt = (DataTable)dataGrid1.ItemsSource;
						DataRowView dr = dataGrid1.SelectedItem as DataRowView;
						int i = dt.Rows.IndexOf(dr.Row);
						rowHandle = dataGrid1.GetRowHandleByListIndex(i);
					}
					dataGrid1.ClearGrouping();
					// 이전 선택된 행으로 가기
					if (rowHandle >= 0) {
						tableView1.FocusedRowHandle = rowHandle;
						dataGrid1.SelectItem(rowHandle);
					} else {
						tableView1.MoveLastRow();
					}
					// 첫째칸으로 가기
					dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
				}
			}
		}
	}
}
