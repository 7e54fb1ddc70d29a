/*
 * Handles validation and value-change events for cells of the slip detail grid in a buy/sale entry
 * control. The two Validate handlers open lookup windows (employees, returnable sale lines or
 * products) when a charge-person or product-name cell is committed. They leave their results in
 * shared fields such as m_prodFindedTable, m_bForceCellValueChanged and m_bMoveLastRow.
 * tableView1_CellValueChanged reads that state: for an added row it picks or creates a master slip
 * and inserts one detail row per chosen product, and for a saved row it checks permissions, stock
 * and confirmation before saving the detail or master field. RowRejectChanges undoes a refused
 * edit and puts a blank entry row back.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix
{
    partial class BuySaveUC
    {
        /// <summary>
        /// Uses the typed text as the search term for the employee lookup. A pick writes the
        /// employee code into the row and the name into the open editor. A cancel hides the editor
        /// and, if Enter was pressed, keeps the cursor on the cell.
        /// </summary>
        private void GridColumn_ChargeName_Validate(object sender, GridCellValidationEventArgs e)
        {
            // 담당자 선택
            EmployeesFindWindow.Params param = new EmployeesFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());

           // ShowFindWindow returns the chosen row, or null when nothing was picked; the hosting
           // window is passed as the lookup's owner.
           DataRow row = TableBase.ShowFindWindow(new EmployeesTable.DataFind() { },
                                        param,
                                        System.Windows.Window.GetWindow(this));

            if (row != null)
            {
                ((DataRowView)e.Row).Row["charge_code"] = row[EmployeesTable.C.code];
                dataGrid1.View.ActiveEditor.EditValue = row[EmployeesTable.C.name];
            }
            else
            {
                dataGrid1.View.HideEditor();
                if (dataGrid1.IsEnterKeyPressed)
                {
                    // Passing the event args with Enter pressed keeps focus on this unresolved
                    // cell instead of letting Enter carry on to the next one.
                    dataGrid1.StayCurrentCell(e);
                }
            }
        }

        private void GridColumn_Pname_Validate(object sender, GridCellValidationEventArgs e)
        {
            // Resets the focused-product index before every lookup so that no index from an
            // earlier search survives.
            m_iFocusProd = 0;

            bool blnUseQuickFind = false;
            bool blnUseCCode = false;
            // A missing PC setting counts as false, so the quick-find path is the default; each
            // quick-find lookup also gets a fresh GUID in m_sProdUuid.
            if (bool.Parse(GVar.ConfigPC.GetValue("(구)부품검색창사용", false.ToString())) == false)
            {
                blnUseQuickFind = true;
                m_sProdUuid = Guid.NewGuid().ToString();
            }
            else
            {
                blnUseQuickFind = false;
            }

            // Records which search style was used in m_bQuickProdYn, so code outside this handler
            // can see the choice made for this lookup.
            m_bQuickProdYn = blnUseQuickFind;

            DataRowView curRow = (DataRowView)e.Row;
            // 신규 행일 경우 마스터 정보 조회
            if (curRow[TableBase.C.midx] != DBNull.Value)
            {
                m_dtTableMst.Rows.Find(curRow[TableBase.C.midx]);
            }

            DateTime curDate = GetFocusedRowDate();
            int rowIdx = dataGrid1.GetListIndexByRowHandle(e.RowHandle);
            // A saved detail line has a positive key in KeyField2; a row still being typed has
            // zero or less. For example, seq 3 means an edit of an existing line, which disables
            // multi-select below.
            bool isUpdate = ((int)curRow[m_dbDet.KeyField2] > 0);  // 수정인지 입력인지 체크
            string findText = (e.Value == null) ? string.Empty : e.Value.ToString();
            // The row's current quantity is read here so that the stock check further down can
            // compare it against the available stock.
            double inputQty = GMod.ConvertToDouble(curRow[DET.qty]);

            // 반품 전표일 경우는 입고 데이터만 보여준다.
            if (GMod.GetSaleTypesCategory((SaleType)Convert.ToSByte(curRow[DET.slip_type])) == SaleTypesCategory.ReturnCategory)
            {
                // Emptying the earlier product result matters because the value-changed handler
                // loops over m_prodFindedTable. With zero rows, that loop inserts only the current
                // row and does not replay an older product search.
                if (m_prodFindedTable != null)
                {
                    m_prodFindedTable.Clear();
                }
                // MastIndex is -1 when the grid row is not yet tied to a master slip.
                SaleFind2Window.Params param = new SaleFind2Window.Params()
                {
                    OfficeCode = (int)curRow[DET.ocode],
                    CustCode = fbCustomer.GetCodeToInt(0),
                    CustName = fbCustomer.Text,
                    MastIndex = (curRow.Row[DET.midx] == DBNull.Value) ? -1 : (int)curRow.Row[DET.midx],
                    Dealdate = (DateTime)curRow.Row[DET.dealdate],
                    FindText = findText,
                    IsMultiSelect = true
                };
                SaleFind2Window wnd = new SaleFind2Window(m_bizMode, param);
                wnd.Owner = this.Owner;
                // Either a cancelled dialog or an empty selection aborts the edit in the same way
                // as a cancelled employee lookup.
                if (wnd.ShowDialog() != true || wnd.ResultDataRow == null)
                {
                    dataGrid1.View.HideEditor();
                    if (dataGrid1.IsEnterKeyPressed)
                    {
                        dataGrid1.StayCurrentCell(e);
                    }
                    return;
                }

                ProgressDialog dlgProgress = null;
                DataTable dtTemp = wnd.GetSelectedDataTable();

                // The progress dialog appears only for two or more selected lines; a single line
                // is written without one.
                if (dtTemp.Rows.Count > 1)
                {
                    dlgProgress = new ProgressDialog();
                    dlgProgress.Show(this.Owner, "저장중...", dtTemp.Rows.Count);
                }
                // Selected sale lines fill consecutive grid rows starting at the edited one. For
                // example, three lines picked at list index 5 fill rows 5, 6 and 7. For each row,
                // the force flag makes the value-changed handler act on pname even when the name
                // is unchanged.
                foreach (DataRow row in dtTemp.Rows)
                {
                    InputReturnSlip(rowIdx, row, true);
                    m_bForceCellValueChanged = true;
                    dataGrid1.SetCellValue(rowIdx, col_pname, row["pname"]);
                    rowIdx++;

                    if (dlgProgress != null)
                        dlgProgress.Increase();
                }
                if (dlgProgress != null) dlgProgress.Close();

                dataGrid1.View.HideEditor();
                // m_bMoveLastRow asks other code in the class to move focus to the last row once
                // the inserts are done.
                m_bMoveLastRow = true;
            }
            else
            {
                ProductFindWindow.Params param = new ProductFindWindow.Params(findText);
                // Only a new row may take several products at once; an existing line can be
                // replaced by exactly one product.
                param.IsAllowMultiSelect = !isUpdate;
                param.IsAllowProdAddNew = true;
                param.Ccode = fbCustomer.GetCodeToInt(0);
                param.BizMode = m_bizMode;
                param.Ocode = (int)curRow[DET.ocode];
                param.Scode = (int)curRow[DET.scode];
                param.DealDate = curDate;
                // Either the PC-wide setting or this form's m_ConfigKey1 setting turns on zero
                // default quantities. Both are compared as the exact string "True".
                if (GVar.ConfigPC.GetValue("기본수량0", bool.FalseString) == bool.TrueString || GVar.ConfigPC.GetValue(m_ConfigKey1, false.ToString()) == true.ToString())
                    param.IsQtyDefaultZero = true;

                // Passing the form's configuration ID lets the product window use this form's
                // settings.
                param.ParentName = m_cfgForm.GetID();   // 구성정보
                param.UseParentConfig = true;

                IFindBox findBox = new ProductTable.DataFind();
                m_prodFindedTable = TableBase.ShowMuitiFindWindow(findBox, param, System.Windows.Window.GetWindow(this));
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
                {
                    // The stock check applies only to users who lack the
                    // SaleSaveNotRegisterForNoStock right and are not admins. It is skipped for
                    // product code 1, which is always allowed per the comment, and it looks only
                    // at the first found product, with an old quantity of 0.
                    if (GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock") == false)
                        if ((GVar.LoginUser.IsAdmin == false) && (GMod.ConvertToInt(m_prodFindedTable.Rows[0][ProductTable.C.code].ToString()) != 1)) // 현장판매 코드:1은 무조건 허용
                            if (ChecKCurrentQty(GMod.ConvertToInt(m_prodFindedTable.Rows[0]["pcode"].ToString()), GMod.ConvertToInt(curRow[DET.scode]), GMod.ConvertToInt(curRow[DET.ocode]), 0, inputQty) == false)
                            {
                                MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
                                dataGrid1.View.HideEditor();
                                if (dataGrid1.IsEnterKeyPressed)
                                {
                                    dataGrid1.StayCurrentCell(e);
                                }
                                return;
                            }

                    if (isUpdate)
                    {
                        // For a saved line, forcing the change event makes the update path run
                        // even if the same product name is chosen again.
                        m_bForceCellValueChanged = true;
                    }
                    // Only the first found product is written here; the other rows of
                    // m_prodFindedTable are placed by the insert loop in
                    // tableView1_CellValueChanged.
                    if (InputProduct(rowIdx, m_prodFindedTable.Rows[0], true) == false)
                    {
                        // Clearing the one-shot flag on failure stops it from letting a later,
                        // unrelated unchanged edit through.
                        m_bForceCellValueChanged = false;
                        dataGrid1.View.HideEditor();
                        if (dataGrid1.IsEnterKeyPressed)
                        {
                            dataGrid1.StayCurrentCell(e);
                        }
                    }
                }
                else
                {
                    // An empty search result leaves the cell as it was; with the older search
                    // window, Enter keeps the cursor on the cell.
                    dataGrid1.View.HideEditor();

                    if (!blnUseQuickFind)
                    {
                        if (dataGrid1.IsEnterKeyPressed)
                        {
                            dataGrid1.StayCurrentCell(e);
                        }
                    }
                    else
                    {
                        if (blnUseCCode && dataGrid1.IsEnterKeyPressed)
                        {
                            dataGrid1.StayCurrentCell(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves a committed grid cell. Added rows are bound to a master slip and, on a
        /// product-name change, inserted into the database, one row per found product. Saved rows
        /// go through permission, stock and confirmation checks, then column-specific side effects,
        /// and are finally written by UpdateDetail or, for master fields, UpdateMaster.
        /// </summary>
        private void tableView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // This flag lets other code set grid cells without this handler running again.
            if (dataGrid1.isCellValueChangedNotEvent == true) return;
            object newValue = e.Value;
            DataRow curRow = ((DataRowView)e.Row).Row;
            string fieldName = e.Column.FieldName;
            bool isMasterField = false; // 전표 마스터 정보를 수정하는 항목인지 여부
            DataRow dtRowMaster = null;
            bool isAdminUpdate = false;

            // 신규 행일 경우 마스터 정보 조회
            if (curRow[TableBase.C.midx] != DBNull.Value)
            {
                // The master row is looked up by its midx key and stays null for rows that are not
                // yet tied to a slip.
                dtRowMaster = m_dtTableMst.Rows.Find(curRow[TableBase.C.midx]);
            }

            // 입력값이 DBNull이면 입력된 dataType에 따른 defaultValue로 채워준다.
            if (newValue == DBNull.Value)
            {
                // A DBNull value is swapped for the type's default value and written back, so the
                // edited column never keeps DBNull.
                newValue = GVar.Db.GetDbNotNullValue(m_dtTableDet.Columns[e.Column.FieldName].DataType);
                curRow[e.Column.FieldName] = newValue;
            }

            // 입력값이 변경이 없다면 무시
            if (e.OldValue == newValue || e.OldValue.Equals(newValue))
            {
                // Values arrive boxed, so == compares references; Equals catches equal values such
                // as two boxed 5.0 doubles. An unchanged value is dropped unless a Validate
                // handler set m_bForceCellValueChanged.
                if (m_bForceCellValueChanged == false)
                {
                    return;
                }
            }
            // The force flag is used up by this one event, so later edits are compared normally
            // again.
            m_bForceCellValueChanged = false; 

            // 내용 grid값이 변경됐을 경우는 수정 권한 확인 후 수정
            if (e.Column.FieldName != "remarks")
            {
                // Remarks may be edited without the editable check; any other column is reverted
                // when CheckEditable refuses the master (which may still be null here).
                if (CheckEditable(dtRowMaster, 0, true, true) == false)
                {
                    RowRejectChanges(curRow, e.RowHandle);
                    return;
                }
            }

            int rowIdx = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            #region [일자] - 일자는 마스터 정보
            if (e.Column.FieldName == "dealdate")
            {
                // The date is master data, so it cannot change while an empty insert row is open
                // in the detail table.
                if (m_dbDet.IsExistEmptyRow(m_dtTableDet))
                {
                    MsgBox.ShowInformation("행삽입 중에는 일자를 수정 할 수 없습니다.");
                    RowRejectChanges(curRow, e.RowHandle);
                    return;
                }
                // For a new row, the typed date is kept in m_sPrevDate.
                if (curRow.RowState == DataRowState.Added) m_sPrevDate = (DateTime)newValue;

                // 반품과 연결된 자료인지 확인
                if (curRow[TableBase.C.midx].ToString() != "" && Convert.ToSByte(curRow["slip_type"]) != (int)SaleType.BuyReturn)
                {
                    // Looks for any detail line whose origin_midx and origin_seq point at this
                    // line, which is how a return made from it is linked. Buy-return lines
                    // themselves skip this check.
                    DataRow row = GVar.Db.GetDataRow(string.Format(@"SELECT {0}, {1} FROM {2} WHERE origin_midx = {3} AND origin_seq = {4}", DET.midx, DET.seq, DET_TABLE_NAME, curRow[TableBase.C.midx].ToString(), curRow[TableBase.C.seq].ToString()));
                    if (row != null)
                    {
                        // Depending on the DB setting, a linked line either blocks the date change
                        // or records the return's midx and seq for the later date update.
                        if (GVar.ConfigDB.AddonChangeReturnDate == false)
                        {
                            MsgBox.ShowInformation(string.Format("반품과 연결된 자료이므로 삭제 또는 수정을 할 수 없습니다.\n(반품 전표번호:{0} 순번:{1})", row[DET.midx], row[DET.seq]));
                            RowRejectChanges(curRow, e.RowHandle);
                            return;
                        }
                        else
                        {
                            m_iReturnMidx = Convert.ToInt32(row[DET.midx]);
                            m_iReturnSeq = Convert.ToInt32(row[DET.seq]);
                        }
                    }
                }
            }
            #endregion [일자]

            if (curRow.RowState == DataRowState.Added)
            {
                // 같은 일자, 사업장의 전표 번호 찾기
                if (curRow[TableBase.C.midx] == DBNull.Value || e.Column.FieldName == "dealdate")
                {
                    // Reuses the highest master number already loaded for the same date and office
                    // with receipt_yn 0. When re-dating, the row's own midx is excluded. For
                    // example, loaded masters 10 and 12 on that date and office give 12.
                    string filter = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0", curRow[DET.dealdate], curRow[DET.ocode]);
                    int exceptMidx = 0;
                    if (curRow[TableBase.C.midx] != DBNull.Value)
                    {
                        exceptMidx = (int)curRow[TableBase.C.midx];
                        filter += string.Format(" AND midx <> {0}", curRow[TableBase.C.midx]);
                    }
                    // Compute returns DBNull when no loaded row matches, which triggers the
                    // FindEmptyMidx fallback.
                    object midx = m_dtTableDet.Compute("MAX(midx)", filter);
                    if (midx == DBNull.Value)
                    {
                        midx = FindEmptyMidx((DateTime)curRow[DET.dealdate], (int)curRow[DET.ocode], exceptMidx);
                    }
                    if (midx != DBNull.Value)
                    {
                        curRow[TableBase.C.midx] = midx;
                        RefreshMastColumnsInDetRow(curRow, (int)midx, false);
                        dtRowMaster = m_dtTableMst.Rows.Find(midx);
                    }
                    else
                    {
                        // When no master is found, the master columns are cleared, so GetRowMidx
                        // gives -1 and InsertMaster creates a new slip below.
                        ClearMastColumnsInDetRow(curRow, true);
                    }
                }

                // For an added row, only a product-name change inserts anything into the database;
                // edits to other columns stop after the master assignment above.
                if (e.Column.FieldName != "pname") return;

                #region [부품명] - 행 추가
                // 현재 마스터가 신규등록중이면 마스터부터 정보 insert
                if (GetRowMidx(e.RowHandle) == -1)
                {
                    // If the master cannot be saved, the half-entered row is deleted and a fresh
                    // entry row is added at the end.
                    dtRowMaster = InsertMaster(curRow);
                    if (dtRowMaster == null)
                    {
                        curRow.Delete();
                        AddNewRow(-1);
                        return;
                    }
                }

                // 행삽입 
                ProgressDialog dlgProgress = null;
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 1)
                {
                    dlgProgress = new ProgressDialog();
                    dlgProgress.Show(this.Owner, "저장중...", m_prodFindedTable.Rows.Count);
                }

                // addCount counts inserted rows, idxCount walks m_prodFindedTable, and
                // lastInsertedIndex keeps the list index of the latest insert.
                int addCount = 0;
                int idxCount = 0;
                int lastInsertedIndex = rowIdx;
                DataRow dtRow = curRow;
                // Each pass validates and inserts dtRow, refreshes its stock, makes sure a blank
                // row follows it, and loads the next found product into that row. For example,
                // three products entered on the last row give inserts at indexes n, n+1 and n+2,
                // with a new blank row appended after each one.
                while (true)
                {
                    if (m_dbDet.IsValidInput(SaveMode.ADDNEW, dtRow) == false)
                    {
                        if (m_dbDet.LastInvalidErrMessage != string.Empty)
                        {
                            System.Windows.MessageBox.Show(m_dbDet.LastInvalidErrMessage);
                        }
                        else
                            System.Windows.MessageBox.Show("알 수 없는 오류 발생!");
                        // 편집창 값 원래대로 돌림
                        dtRow[e.Column.FieldName] = e.OldValue;
                        // On invalid input the edited cell gets its old value back, and the
                        // remaining products are not inserted.
                        break;
                    }

                    if (m_dbDet.InsertRow(
                        dtRow,
                        dtRowMaster,
                        true,
                        false) == false)
                    {
                        // A failed database insert stops the loop; rows inserted earlier in this
                        // loop stay saved.
                        break;
                    }
                    RefreshRowStock(dtRow);

                    addCount++;
                    lastInsertedIndex = rowIdx;
                    // On the last row, a blank entry row is appended. In the middle of the list, a
                    // blank row is inserted after this one only while products remain, which
                    // pushes the later rows down.
                    if (rowIdx == m_dtTableDet.Rows.Count - 1)
                    {
                        AddNewRow(-1);
                    }
                    else
                    {
                        if (m_prodFindedTable != null && idxCount < m_prodFindedTable.Rows.Count - 1)
                        {
                            AddNewRow(rowIdx + 1);
                        }
                    }

                    // 그리드 정보(총합 ...) 갱신
                    AddSumGridSale((int)curRow[TableBase.C.midx]);

                    idxCount++;
                    // With no product table, or an emptied one as left by the return-slip path,
                    // the loop ends after one insert.
                    if (m_prodFindedTable == null || idxCount >= m_prodFindedTable.Rows.Count)
                    {
                        break;
                    }

                    rowIdx++;
                    dtRow = m_dtTableDet.Rows[rowIdx];
                    int rowHandle = dataGrid1.GetRowHandleByListIndex(rowIdx);
                    // A product that cannot be placed into the next row ends the loop early.
                    if (InputProduct(rowIdx, m_prodFindedTable.Rows[idxCount], false) == false)
                    {
                        break;
                    }

                    if (dlgProgress != null) dlgProgress.Increase();
                }
                if (dlgProgress != null) dlgProgress.Close();
                // The seq range of the rows just inserted is stored. For example, addCount 3 with
                // lastInsertedIndex 7 takes the range from rows 5 and 7. Quantity edits inside
                // this range skip the confirmation prompt below.
                if (addCount == 1)
                {
                    m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
                    m_InsertedSeq2 = m_InsertedSeq1;
                }
                else if (addCount > 1)
                {
                    m_InsertedSeq1 = (int)m_dtTableDet.Rows[lastInsertedIndex - addCount + 1][m_dbDet.KeyField2];
                    m_InsertedSeq2 = (int)m_dtTableDet.Rows[lastInsertedIndex][m_dbDet.KeyField2];
                }
                // 재고 재조회                                    
                if (addCount > 1 && m_cfgForm.GetValue("다중등록후새줄포커스", false.ToString()) == true.ToString())
                {
                    // After several inserts, a form setting can move focus to the new last row
                    // instead of refreshing the stock display.
                    m_bMoveLastRow = true;
                }
                else
                {
                    DisplayStock();
                }
                #endregion [부품명] - 행 추가
            }
            else
            {
                if (m_bizMode == BizMode.SALE)
                {
                    if (e.Column.FieldName == "price" ||
                        e.Column.FieldName == "tot_amt" ||
                        e.Column.FieldName == "sup_amt" ||
                        e.Column.FieldName == "vat")
                    {
                        // In sale mode, users with the sale-price limit cannot edit the price or
                        // any of the amount columns.
                        if (GVar.Auth.IsSalePriceUpdateLimit)
                        {
                            GVar.Auth.AuthLimitMsgShow("(GV)SalePriceUpdateLimit", AuthorityType.VIEW_OR_USE);
                            RowRejectChanges(curRow, e.RowHandle);
                            return;
                        }
                    }
                }

                int seq = (int)m_dtTableDet.Rows[rowIdx][m_dbDet.KeyField2];

                // 추가 그리드는 수정 못하게
                if (m_AddonColumns.Contains(e.Column))
                {
                    // Addon columns are display-only, so any edit to them is reverted.
                    RowRejectChanges(curRow, e.RowHandle);
                    return;
                }

                // 재고 체크 
                if (GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock") == false)
                    if ((GVar.LoginUser.IsAdmin == false)
                            && (curRow["slip_type"].ToString() == ((int)SaleType.Sales).ToString())
                            && (e.Column.FieldName == "qty")
                            && (ChecKCurrentQty(GMod.ConvertToInt(curRow["pcode"].ToString()), GMod.ConvertToInt(curRow["scode"].ToString()), GMod.ConvertToInt(curRow["ocode"].ToString()), GMod.ConvertToDouble(e.OldValue), GMod.ConvertToDouble(e.Value)) == false))
                    {
                        // Reached for a non-admin without the no-stock right who changes the
                        // quantity on a Sales line whose stock check from old to new quantity
                        // fails. The revert uses the focused row handle.
                        MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
                        this.RowRejectChanges(curRow, dataGrid1.View.FocusedRowHandle);
                        return;
                    }

                // With the form setting off, every edit asks for confirmation, except
                // quantity-column edits on rows in the just-inserted seq range. For example, seq 8
                // against a range of 5 to 7 still asks.
                if (m_cfgForm.GetValue("전표수정묻지않기", false.ToString()) == false.ToString())
                {
                    if ((seq >= m_InsertedSeq1 && seq <= m_InsertedSeq2) == false ||
                        m_qtyColumns.Contains(e.Column) == false)
                    {
                        // A DateTime old value is shown as a date only in the prompt.
                        string strPrevValue = e.OldValue.GetType() == typeof(DateTime) ? DateTimeUtil.GetDate(e.OldValue) : e.OldValue.ToString();
                        if (MsgBox.ShowYesNo(string.Format("정말 수정하시겠습니까?\n(※ 현재창 [설정]에서 [전표 수정시 묻지 않고 바로 수정]에 체크하면, 이 메시지가 생략됩니다.)\n이전 데이터: {0}", strPrevValue), "", true) == System.Windows.MessageBoxResult.No)
                        {
                            RowRejectChanges(curRow, e.RowHandle);
                            return;
                        }
                        else
                        {
                            // 단가, DC, 공급가액, 부가세, 합계가 수정됐을 경우 단가 유형 저장
                            if (e.Column.FieldName == DET.price ||
                                e.Column.FieldName == DET.dc ||
                                e.Column.FieldName == DET.sup_amt ||
                                e.Column.FieldName == DET.vat ||
                                e.Column.FieldName == DET.tot_amt)
                            {
                                // Once an amount-type column (price, DC, supply, VAT or total) is
                                // confirmed, the price type is stored for the row.
                                ProductTable.inputPriceType(curRow, 0, "", 0, BizMode.BOTH); // 단가, 부가세, 합계... 단가 유형 저장
                            }
                        }
                    }
                }
                else
                {
                    // When the form skips confirmation, the price type is stored for the same five
                    // columns without asking.
                    if (m_cfgForm.GetValue("전표수정묻지않기", false.ToString()) == true.ToString())
                    {
                        if (e.Column.FieldName == DET.price ||
                            e.Column.FieldName == DET.dc ||
                            e.Column.FieldName == DET.sup_amt ||
                            e.Column.FieldName == DET.vat ||
                            e.Column.FieldName == DET.tot_amt)
                        {
                            ProductTable.inputPriceType(curRow, 0, "", 0, BizMode.BOTH); // 단가, 부가세, 합계... 단가 유형 저장
                        }
                    }
                }

                // 최근 수정 상태로 저장
                if (curRow.RowState == DataRowState.Unchanged &&
                    curRow.HasVersion(DataRowVersion.Proposed))
                {
                    // A pending proposed version on an unchanged row is committed, so the row
                    // state matches the edit before it is saved.
                    curRow.EndEdit();
                }

                // The product code is read before the switch; the price checks below skip codes 1
                // and lower.
                int iPcodeTemp = (int)curRow["pcode"];
                ProductTable productTable = new ProductTable(GVar.Db);

                switch (e.Column.FieldName)
                {
                    case "dealdate":
                        isMasterField = true;
                        break;

                    case "m_remarks":
                        // The master remarks column appears in the grid as m_remarks but is saved
                        // under the master's remarks field.
                        fieldName = "remarks";
                        isMasterField = true;
                        break;

                    case DET.unit_det:
                        // The unit text is written straight to the detail table with single quotes
                        // doubled, and the row is then accepted locally.
                        GVar.Db.ExecuteNonQuery(string.Format("UPDATE {0} SET unit_det = '{1}' WHERE midx = {2} AND seq = {3}", DET_TABLE_NAME, newValue == null ? null : newValue.ToString().Replace("'", "''"), curRow[DET.midx], seq));
                        curRow[DET.unit_det] = newValue;
                        curRow.AcceptChanges();
                        break;

                    case DET.cost_self: // 사업장별 자가비가 개별로 갱신돼야하므로 저장데이터 accept를 해준다
                        // Self cost is only accepted locally, and the handler returns without
                        // UpdateDetail or the data_updated master touch.
                        curRow.AcceptChanges();
                        return;

                    case DET.price:
                        double dPrice = (double)newValue;

                        // 기본부품은 제외
                        if (iPcodeTemp > 1)
                        {
                            #region 정비가 체크
                            // The three low-price alerts (maintenance price, buy price when the
                            // user may see buy prices, and base price) apply only in sale mode.
                            // They only inform the user; the edit still goes ahead.
                            if (GVar.ConfigDB.OptLowPriceAlarm)
                            {
                                if (m_bizMode == BizMode.SALE && dPrice < (double)curRow["saleprice"])
                                {
                                    MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본정비가"));
                                }
                            }
                            #endregion 정비가 체크
                            #region 매입가 체크
                            if (GVar.ConfigDB.OptLowPriceAlarmBuy && GVar.Auth.IsShowBuyPrice )
                            {
                                if (m_bizMode == BizMode.SALE && dPrice < (double)curRow["buyprice"])
                                {
                                    MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본매입가"));
                                }
                            }
                            #endregion 매입가 체크
                            #region 기준단가 체크
                            if (GVar.ConfigDB.OptLowPriceAlarmBase)
                            {
                                if (m_bizMode == BizMode.SALE && dPrice < (double)curRow["baseprice"])
                                {
                                    MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기준단가"));
                                }
                            }
                            #endregion 기준단가 체크
                            // A positive price becomes the product's base price when the mode's
                            // option is on. When the special-price extension option is also on,
                            // the base price is not changed if a new special price was applied.
                            if ((dPrice > 0) &&
                                ((m_bizMode == BizMode.SALE && GVar.ConfigDB.OptCngBasicUnit_Sale == true &&
                                  (GVar.ConfigDB.OptCngBasicUnit_Special_SaleExt == false || bNewSpecialPriceYN == false)) ||  // 특별할인단가적용 시 출고기준단가 변경안함
                                  (m_bizMode == BizMode.BUY && GVar.ConfigDB.OptCngBasicUnit_Buy == true &&
                                   (GVar.ConfigDB.OptCngBasicUnit_Special_BuyExt == false || bNewSpecialPriceYN == false)) // 특별할인단가적용 시 입고기준단가 변경안함
                                ))
                            {
                                ProductTable.SaveBasePrice(GVar.Db, dPrice, iPcodeTemp, m_bizMode);
                            }
                        }
                        break;

                    case DET.dc:
                        double dDc = (double)newValue;
                        if (GVar.ConfigDB.OptSpecialDcInputType == 1) // % 입력모드
                        {
                            bool isCalculate = true;
                            // In percent mode, 100 or more is ambiguous, so the user chooses
                            // whether to treat it as a plain amount.
                            if (dDc >= 100)
                            {
                                if (MsgBox.ShowYesNo(string.Format("특별DC값이 [{0}]입니다.\n입력한 값을 %로 계산하지 않고 금액으로 처리할까요?\n[   예   ] : 입력값 그대로 금액으로 처리\n[아니오] : %로 계산", dDc), "DC입력방법 선택", true) == System.Windows.MessageBoxResult.Yes)
                                    isCalculate = false;
                            }

                            if (isCalculate)
                            {
                                // The percent is applied to supply plus VAT plus the DC before
                                // this edit, which is the pre-discount total. For example, 9000 +
                                // 900 + 100 at 10 percent gives 1000, rounded to OptAmtDecNum
                                // places away from zero.
                                dDc = Math.Round(((double)curRow[DET.sup_amt] + (double)curRow[DET.vat] + (double)curRow[DET.dc, DataRowVersion.Original]) * (dDc / 100),
                                                GVar.ConfigDB.OptAmtDecNum,
                                                MidpointRounding.AwayFromZero);
                                // In sale mode the discount is further rounded to the discount
                                // cut-off unit before being written back.
                                if (m_bizMode == BizMode.SALE)
                                    dDc = FnPrice.DiscountRoundUpDown(dDc); // 할인금액 합계의 절사단위로 할인금액 반올림
                                curRow[DET.dc] = dDc;
                            }
                        }
                        break;
                    case DET.buyprice: // 매입단가 수정시 이력 작업      
                        // A before and after snapshot of the product detail table surround a
                        // direct buy-price update for this product and office. Each differing row
                        // between the snapshots is written to the update log.
                        DataTable dtBefore = ProductTable.GetUpdateQueryResult(ProductTable.T.TABLE_NAME_d, int.Parse(curRow["pcode"].ToString()), 0, 0);
                        DataTable dtAfter = null;
                        DataTable dtDif = null;

                        GVar.Db.ExecuteNonQuery("UPDATE " + ProductTable.T.TABLE_NAME_d + " SET buyprice = " + newValue + " WHERE pcode =" + curRow["pcode"].ToString() + " AND ocode =" + curRow["ocode"].ToString());
                        curRow.AcceptChanges();

                        dtAfter = ProductTable.GetUpdateQueryResult(ProductTable.T.TABLE_NAME_d, int.Parse(curRow["pcode"].ToString()), 0, 0);

                        if (dtBefore != null && dtBefore.Rows.Count > 0
                            && dtAfter != null && dtAfter.Rows.Count > 0)
                        {
                            dtDif = ProductTable.CompareBeforeAfter(dtBefore, dtAfter, int.Parse(curRow["pcode"].ToString()), 0, false, "", 0);
                        }
                        if (dtDif != null && dtDif.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtDif.Rows.Count; i++)
                            {
                                ProductTable.WriteUpdatedLog(dtDif.Rows[i], ProductTable.T.TABLE_NAME_d, ProductTable.window_name, ProductTable.remarks);
                            }
                        }
                
                        ProductTable.window_name = this.GetType().Name;
                        // When the DB setting applies products to all offices, the new buy price
                        // is also pushed to every office.
                        if(GVar.ConfigDB.GetValue("부품모든사업장적용(일반)", false.ToString()) == true.ToString())
                        {
                             // 전체 사업장 매입 재반영
                            productTable.UpdateProductDetTable_Muti_TotalOffice(curRow);
                        }
                        break;
                }

                bool isSuccess = false;
                if (isMasterField == true)
                {
                    if (e.Column.FieldName == "dealdate")
                    {
                        // A date change goes through UpdateMasterDealdate; other master fields are
                        // marked on the master row and saved by name.
                        isSuccess = UpdateMasterDealdate((DateTime)newValue, dtRowMaster, curRow);
                    }
                    else
                    {
                        TableBase.ChangedAssign(dtRowMaster, fieldName, newValue);
                        isSuccess = UpdateMaster(fieldName, dtRowMaster);
                    }
                    // On success, a date change refreshes all sum grids. Any other master field is
                    // copied to the other lines of the same slip, and every copied line except seq
                    // 0 is accepted.
                    if (isSuccess == true)
                    {
                        curRow.AcceptChanges();

                        if (e.Column.FieldName == "dealdate")
                        {
                            RefreshSumGridAll(false, true, false);
                        }
                        else
                        {
                            // For example, master 12 edited on seq 3 updates the loaded lines with
                            // midx 12 and seq other than 3.
                            foreach (DataRow row in m_dtTableDet.Select(string.Format("{0} = {1} AND {2} <> {3}", DET.midx, curRow[DET.midx], DET.seq, curRow[DET.seq])))
                            {
                                row[e.Column.FieldName] = newValue;
                                // 전표반영을 모든 행에 해주기때문에 모두 accpetChanges해주는 것도 무리가 있음. 따라서 저장되는 데이터 행만 accpetChanges해도 문제 없음.
                                if ((int)row[DET.seq] != 0) row.AcceptChanges();
                            }
                        }
                    }
                    else
                    {
                        // A failed master save reverts both the master row and the edited detail
                        // row.
                        dtRowMaster.RejectChanges();
                        curRow.RejectChanges();
                    }
                }
                else
                {
                    // 상세내용 업데이트
                    if (isAdminUpdate == false)
                    {
                        // A failed detail save reverts the edited row to its original values.
                        if (UpdateDetail(curRow, e.Column.FieldName, rowIdx) == false)
                            curRow.RejectChanges();
                    }
                    // The special-price flag applies to one edit only and is cleared here after
                    // the detail save, because the base-price test above reads it.
                    this.bNewSpecialPriceYN = false;
                }
            }

            // For detail edits on a saved master, the master's data_updated field is also saved.
            if (IsNewMaster(dtRowMaster) == false &&
                (!isMasterField))
            {
                UpdateMaster("data_updated", dtRowMaster);
            }
        }

        /// <summary>
        /// Returns the buy price in buy mode and the sale price in every other mode, read from the
        /// product columns of the given row.
        /// </summary>
        double GetCurRowBasicPrice(DataRow dtRow)
        {
            if (this.m_bizMode == BizMode.BUY) return (double)dtRow[ProductTable.C.buyprice]; // 입고는 항상 구매가임.
            else return (double)dtRow[ProductTable.C.saleprice];
        }


        /// <summary>
        /// Rejecting an added DataRow removes it from the table, so a new entry row is added in its
        /// place and focus is moved. A saved row simply returns to its original values.
        /// </summary>
        void RowRejectChanges(DataRow dtRow, int _rowHandle)
        {
            if (dtRow.RowState == DataRowState.Added)
            {
                int rowIdx = dataGrid1.GetListIndexByRowHandle(_rowHandle);
                // If the rejected row was the last one, the new entry row is appended and focus
                // moves to the next row. Otherwise it is inserted at the old index and focus moves
                // to the previous row.
                if (rowIdx == m_dtTableDet.Rows.Count - 1) rowIdx = -1; // 신규 입력 행 위에 새행이 추가되는 경우는 바로 다시 입력하게
                dtRow.RejectChanges();
                this.dataGrid1.UnselectAll();
                AddNewRow(rowIdx);

                if (rowIdx == -1)
                    this.tableView1.MoveNextRow();
                else
                    this.tableView1.MovePrevRow();
            }
            else
            {
                dtRow.RejectChanges();
            }
        }
    }
}
