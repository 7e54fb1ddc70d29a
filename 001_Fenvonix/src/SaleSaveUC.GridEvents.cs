/*
 * Handles the edit events of two grids on a sale or purchase entry form. dataGrid1 holds work
 * rows. dataGrid2 holds part rows, each linked to a work row by midx and seq. Typing in a name
 * cell opens a multi-select find window, and InputFix or InputProduct writes the picked row into
 * the grid. tableView2_CellValueChanged then either inserts new part rows, walking through every
 * product picked, or checks rights, stock and a confirmation before updating a saved row. Fields
 * such as m_prodFindedTable, m_bForceCellValueChanged and m_InsertedSeq1/2 carry state from the
 * validate handlers to the change handler.
 */
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;


namespace Fenvonix
{
    public partial class SaleSaveUC : MdiChildCommon
    {
        /// <summary>
        /// Rebuilds price, sup_amt and vat from a typed total and returns true. If the form's
        /// total-input lock is set, it returns false before touching the row. Any discount is
        /// zeroed first, so the new figures come from the total alone. The tax type comes from the
        /// row's tax_type. The calculation method comes from cmbVattype's selected index, so the
        /// combo's item order must match TaxCalculateType.
        /// </summary>
        private bool FixCellValueChanged_Total(DataRow _dtRow)
        {
            double price = 0;

            double supamt = 0;
            double surtax = 0;
            // The unboxing casts need tot_amt and dc to hold doubles; a DBNull value would throw
            // InvalidCastException.
            double dTotal = (double)_dtRow["tot_amt"];    // 합계 컬럼만 수정
            int fCode = (int)_dtRow["fcode"];

            // 합계금액 입력잠금인 경우 메시지 출력
            if (m_cfgForm.GetValue("합계입력잠금", "False") == "True")
            {
                MsgBox.ShowInformation("합계금액은 직접 수정할 수 없습니다.");
                // False tells the caller the edit was refused; nothing on the row has been written
                // yet at this point.
                return false;
            }


            // DC금액이 0이 아니면 0으로 돌림
            if ((double)_dtRow["dc"] != 0) _dtRow["dc"] = 0;


            // 합계금액을 수정하면 단가를 계산한다.
            TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            // SelectedIndex is cast straight to the enum, so with no selection the value becomes
            // -1.
            TaxCalculateType taxCalType = (TaxCalculateType)cmbVattype.SelectedIndex;
            // The total is split with a fixed count of 1, and the three out values are copied onto
            // the row below.
            FnPrice.GetPriceAmtVatByTotal(dTotal, 1, taxType, taxCalType, out price, out supamt, out surtax);

            _dtRow["price"] = price;
            _dtRow["sup_amt"] = supamt;
            _dtRow["vat"] = surtax;

            return true;
        }

        #region Grid Event

        #region dataGrid1
        /// <summary>
        /// Runs when the fname cell of dataGrid1 is validated. The text typed so far seeds a preset
        /// find window. If the user picks at least one row, the first one is written through
        /// InputFix. If InputFix fails or nothing is picked, the editor closes, and after an Enter
        /// press the focus stays on the cell.
        /// </summary>
        private void col_fname_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRowView rView = (DataRowView)e.Row;
            int listindex = dataGrid1.GetListIndexByRowHandle(e.RowHandle);

            // A positive KeyField2 means the row is already stored. Such a row may only be
            // replaced by a single preset, so multi-select is allowed only for unsaved rows.
            bool IsAlreadySaved = (int)rView[m_dbDet.KeyField2] > 0;        // 이미 저장된 디테일 로우는 false가 넘어온다.

            string editorStr = e.Value == null ? string.Empty : e.Value.ToString();          // editor에 입력한(지금까지 입력) string값!
            bool bShow = false;                                                               // editor에 입력했고 focused row가 마지막 로우일 경우 label에 값이 남지 않게 하기 위해

            Convert.ToSByte(rView["slip_type"]);

            FixPresetFindWindow.Params bp = new FixPresetFindWindow.Params(editorStr);
            bp.IsAllowMultiSelect = !IsAlreadySaved;
            bp.IsAllowProdAddNew = true;
            // The office code comes from the customer row, and the cast needs it to be a non-null
            // int.
            bp.Ocode = (int)m_dtRowCust["ocode"];
            bp.ParentName = m_cfgForm.GetID();
            bp.UseParentConfig = true;
            Fenvonix.DbObject.FixPresetTable.DataFind df = new Fenvonix.DbObject.FixPresetTable.DataFind();

            // The result is kept in a field rather than a local, so it is still available after
            // this handler returns.
            m_fixFindedTable = Fenvonix.DbObject.FixPresetTable.ShowMuitiFindWindow(df, bp, Window.GetWindow(this));
            if (m_fixFindedTable != null && m_fixFindedTable.Rows.Count > 0)
            {
                // Only the first picked row is written here.
                if (!this.InputFix(listindex, m_fixFindedTable.Rows[0], true))
                {
                    // The force flag is cleared so that a failed input does not push a later,
                    // unchanged value through the change handler.
                    m_bForceCellValueChanged = false;
                    dataGrid1.View.HideEditor();
                    if (dataGrid1.IsEnterKeyPressed == true)
                        dataGrid1.StayCurrentCell(e);
                }

            }
            else
            {
                // When the search is cancelled or returns no rows, only the editor is closed.
                dataGrid1.View.HideEditor();
                if (bShow && dataGrid1.IsEnterKeyPressed == true)
                    dataGrid1.StayCurrentCell(e);
            }
        }
        #endregion

        #region tableView1

        /// <summary>
        /// On Enter in an open fname or charge_name editor where both the cell and the editor are
        /// empty, the editor value is set to 1 and then back to empty. The editor then sees an edit
        /// even though the text stays blank, so the cell validation and its find window can still
        /// run.
        /// </summary>
        private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (dataGrid1.View.ActiveEditor != null)
                {
                    string[] setFieldNames = { "fname", "charge_name" };
                    if (setFieldNames.Contains(dataGrid1.CurrentColumn.FieldName))
                    {
                        string cellValue = string.Empty;
                        if (dataGrid1.GetFocusedValue() != null)
                            cellValue = dataGrid1.GetFocusedValue().ToString();
                        string editValue = string.Empty;
                        if (dataGrid1.View.ActiveEditor != null && dataGrid1.View.ActiveEditor.EditValue != null)
                            editValue = dataGrid1.View.ActiveEditor.EditValue.ToString();
                        if (cellValue == string.Empty && editValue == string.Empty)
                        {
                            dataGrid1.View.ActiveEditor.EditValue = 1;
                            dataGrid1.View.ActiveEditor.EditValue = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the work table holds exactly one row and no editor is open, the grid opens the
        /// editor on the current cell. m_bShowEditorNo is true only for the length of that
        /// ShowEditor call, which lets other handlers tell this opening apart from a user action.
        /// </summary>
        private void tableView1_GotFocus(object sender, RoutedEventArgs e)
        {
            // Details에 자료가 1건이고 비어 있는 신규 Row일 때 첫번째 Cell에 커서를 이동시킨다.
            if (m_dtTableDet != null)
            {
                if (m_dtTableDet.Rows.Count == 1)
                {
                    if (dataGrid1.View.ActiveEditor == null)
                    {
                        m_bShowEditorNo = true;
                        this.dataGrid1.View.ShowEditor(true);
                        m_bShowEditorNo = false;
                    }
                }
            }

            // Cleared on every focus, whether or not the editor was opened.
            m_bFirstGridFocus = false;
        }


        /// <summary>
        /// Copies the km text box into the master row that matches the focused work row's midx,
        /// then saves it through UpdateMaster. It returns early when there is no focused row, no
        /// matching master row, or nothing to write. DBNull.ToString() gives an empty string, so a
        /// DBNull km with an empty box counts as no change.
        /// </summary>
        private void txtKm_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DataRowView focusedRowView = (DataRowView)dataGrid1.GetFocusedRow();

            if (focusedRowView == null)
                return;

            // Rows.Find needs m_dtTableMst to have a primary key on midx.
            DataRow foundRow = m_dtTableMst.Rows.Find(focusedRowView["midx"]);
            if (foundRow == null)
                return;

            if (foundRow["km"].ToString() == string.Empty && (txtKm as TextBox).Text == string.Empty)
                return;

            foundRow["km"] = (txtKm as TextBox).Text;
            UpdateMaster("km", foundRow);
        }

        #endregion

        #region dataGrid2
        /// <summary>
        /// Runs after a part cell in dataGrid2 is committed. It does nothing while
        /// dataGrid2.isCellValueChangedNotEvent is set. It finds the row's master and work rows,
        /// replaces null with a type default, and stops on an unchanged value unless forced. An
        /// added row is inserted only when pname is committed. A saved row passes rights, stock and
        /// confirmation checks, then column-specific handling, and finally UpdateDetailProd.
        /// </summary>
        private void tableView2_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (dataGrid2.isCellValueChangedNotEvent == true)
                return;
            object oEditValue = e.Value;
            DataRow rowProd = ((DataRowView)e.Row).Row;
            DataRow rowMst = null;
            DataRow rowDet = null;

            // Deleting되면 Deleted 된다.
            if (rowProd["midx"] != DBNull.Value)
                rowMst = m_dtTableMst.Rows.Find(rowProd["midx"]);

            // The work row is found by its two-part key read from the part row. It stays null when
            // midx or seq is DBNull.
            if (rowProd["midx"] != DBNull.Value && rowProd["seq"] != DBNull.Value)
                rowDet = m_dtTableDet.Rows.Find(new object[] { rowProd[m_dbDet.KeyField], rowProd[m_dbDet.KeyField2] });

            // null 값이 입력 되었으면 컬럼 타입의 기본값으로 채운다.
            if (oEditValue == null || oEditValue == DBNull.Value)
            {
                // The default is written back into the row, so this column does not keep DBNull
                // after the edit.
                oEditValue = Fenvonix.GVar.Db.GetDbNotNullValue(m_dtTableDetProd.Columns[e.Column.FieldName].DataType);
                rowProd[e.Column.FieldName] = oEditValue;
            }

            // Both tests are needed because boxed values differ by reference. Two boxed 3.0 values
            // are not ==, but Equals returns true. An unchanged value returns here unless
            // col_pname_p_Validate set the force flag for a saved row.
            if (e.OldValue == oEditValue || e.OldValue.Equals(oEditValue))
                if (!m_bForceCellValueChanged)
                    return;

            int intMidx = GMod.ConvertToInt(rowProd["midx"]);
            int seq = GMod.ConvertToInt(rowProd["seq"]);
            int subseq = GMod.ConvertToInt(rowProd["subseq"]);
            // The force flag is used up here, so it applies to exactly one change event.
            m_bForceCellValueChanged = false;

            // 비고 외의 컬럼은 수정 가능 여부를 확인한다.
            if (e.Column.FieldName != "remarks")
            {
                // remarks can always be edited. Every other column needs CheckEditable to pass on
                // the master row, or RowRejectChanges restores the row.
                if (!CheckEditable(rowMst, 0, true, true))
                {
                    RowRejectChanges(rowProd, e.RowHandle);
                    return;
                }
            }

            int listindex = dataGrid2.GetListIndexByRowHandle(e.RowHandle);
            // An added part row is not in the database yet. Only a pname commit inserts it; edits
            // to other columns of a new row stop here.
            if (rowProd.RowState == DataRowState.Added)
            {
                if (e.Column.FieldName != "pname")
                    return;

                // A part row needs a stored parent work row. A zero midx or seq means the parent
                // is not saved yet.
                if (intMidx == 0 || seq == 0)
                {
                    MsgBox.ShowInformation("정비내역를 먼저 등록해주세요.");
                    return;
                }

                // 한번에 리스트로 등록할 경우를 대비
                ProgressDialog progressForm = null;
                // The progress dialog appears only when more than one product was picked.
                if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 1)
                {
                    progressForm = new ProgressDialog();
                    progressForm.Show(this.Owner, "저장중...", m_prodFindedTable.Rows.Count);
                }

                int insertedCount = 0;
                int lastInsertedIndex = listindex;
                int math = 0;
                // Each pass validates and inserts rowProd, makes sure a blank row follows, then
                // fills the next row from the next picked product. Example: three products picked
                // and the blank row at index 5 is last. Row 5 is inserted and a row is appended.
                // Row 6 is filled and then inserted, then row 7 is filled and inserted. math
                // reaches 3 and the loop ends with insertedCount 3 and lastInsertedIndex 7.
                while (true)
                {
                    // ISValidInput() --> 디테일의 Field 값 검사
                    if (!m_dbDetProd.IsValidInput(SaveMode.ADDNEW, rowProd))
                    {
                        if (m_dbDetProd.LastInvalidErrMessage != string.Empty)
                            MessageBox.Show(m_dbDetProd.LastInvalidErrMessage);
                        else
                            MessageBox.Show("알 수 없는 오류 발생!");

                        // An invalid row gets the edited column's old value back and the loop
                        // stops. Rows inserted in earlier passes stay in place.
                        rowProd[e.Column.FieldName] = e.OldValue;

                        break;
                    }
                    // 디테일 Insert
                    if (!m_dbDetProd.InsertRow(rowProd, rowMst, true, false))
                        break;

                    insertedCount++;
                    lastInsertedIndex = listindex;

                    // If the inserted row is the last one, a blank row is appended. Otherwise,
                    // while more products remain, a blank row is inserted right after it, so the
                    // next product does not overwrite an existing row.
                    if (listindex == m_dtTableDetProd.Rows.Count - 1)
                        AddNewRow_Prod(intMidx, seq);
                    else if (math < m_prodFindedTable.Rows.Count - 1)
                        AddNewRow_Prod(intMidx, seq, listindex + 1);

                    math++;

                    // With a single pick, or no stored find result, the loop stops after one
                    // insert.
                    if (m_prodFindedTable == null || math >= m_prodFindedTable.Rows.Count)
                        break;

                    listindex++;
                    rowProd = m_dtTableDetProd.Rows[listindex];
                    int rowHandle2 = dataGrid2.GetRowHandleByListIndex(listindex);
                    // The next product is written into the new row here, and the insert happens on
                    // the next pass. A failure ends the loop, leaving that row uninserted.
                    if (!InputProduct(listindex, m_prodFindedTable.Rows[math], false))
                        break;

                    // Advances once for each extra product that was filled in.
                    if (!(progressForm == null))
                        progressForm.Increase();
                }

                // Table합계금액 Recalc
                ControlsUtil.PerformClick(btnRefreshSum);


                if (progressForm != null)
                    progressForm.Close();

                // InsertedSeq 지정 ~ 다른 키를 눌러 포커스가 벗어날 때 그리드 합계를 Refresh되지 않도록.
                if (insertedCount == 1)
                {
                    // m_InsertedSeq1 and m_InsertedSeq2 bracket the KeyField3 values of the rows
                    // just inserted. Quantity edits to those rows later skip the "really edit?"
                    // prompt.
                    m_InsertedSeq1 = (int)m_dtTableDetProd.Rows[lastInsertedIndex][m_dbDetProd.KeyField3];
                    m_InsertedSeq2 = m_InsertedSeq1;
                }
                else if (insertedCount > 1)
                {
                    // The first inserted row is insertedCount-1 positions above the last
                    // inserted row, because the inserted rows are contiguous.
                    m_InsertedSeq1 = (int)m_dtTableDetProd.Rows[lastInsertedIndex - insertedCount + 1][m_dbDetProd.KeyField3];
                    m_InsertedSeq2 = (int)m_dtTableDetProd.Rows[lastInsertedIndex][m_dbDetProd.KeyField3];       // InsertedCount > 0
                }

                // Set only after a multi-row insert with the matching form setting turned on.
                if (insertedCount > 1 && m_cfgForm.GetValue("다중등록후새줄포커스", "False") == "True" )
                    m_bMoveLastRow = true;
            }

            else
            {
                // In sale mode, users with the price-update limit cannot change price, total,
                // supply amount or VAT, and the edit is rolled back.
                if (m_bizMode == BizMode.SALE)
                {
                    if (e.Column.FieldName == "price" || e.Column.FieldName == "tot_amt" || e.Column.FieldName == "sup_amt" || e.Column.FieldName == "vat")
                    {
                        if (GVar.Auth.IsSalePriceUpdateLimit == true)
                        {
                            GVar.Auth.AuthLimitMsgShow("(GV)SalePriceUpdateLimit", Fenvonix.DbObject.AuthorityType.VIEW_OR_USE);
                            RowRejectChanges(rowProd, e.RowHandle);
                            return;
                        }
                    }
                }


                // seqProd is checked below against the just-inserted range to decide whether the
                // confirmation prompt is skipped.
                int seqProd = (int)m_dtTableDetProd.Rows[listindex][m_dbDet.KeyField2];

                // The stock check applies only to users without the permission who are not admins,
                // on a work row whose slip_type is "0", and only for qty edits. rowDet must be
                // non-null at this point.
                if (!GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock", Fenvonix.DbObject.AuthorityType.VIEW_OR_USE, false, true, false))
                {
                    if (!GVar.LoginUser.IsAdmin)
                    {
                        if (rowDet["slip_type"].ToString() == "0")
                        {
                            if (e.Column.FieldName == "qty")
                            {
                                // The old quantity counts as available again. Example: stock 2,
                                // old qty 3, new qty 5 gives 5 > 5, which is false, so the edit is
                                // allowed.
                                if (!ChecKCurrentQty(GMod.ConvertToInt(rowProd["pcode"].ToString()), GMod.ConvertToInt(rowProd["scode"].ToString()), GMod.ConvertToInt(rowProd["ocode"].ToString()), GMod.ConvertToDouble(e.OldValue), GMod.ConvertToDouble(e.Value)))
                                {
                                    MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
                                    RowRejectChanges(rowProd, this.dataGrid1.View.FocusedRowHandle);
                                    return;
                                }
                            }
                        }
                    }
                }

                // 전표수정묻지않기이고, COl_QTY보다 
                // Qty 를 제외한 나머지 컬럼은 전표 수정 체크 루틴 무시
                if (m_cfgForm.GetValue("전표수정묻지않기", "False") == "False" || e.Column.FieldName == "serialno")
                {
                    // 신규 입력한 그리드에 대해서는 SumQty 묻지 않도록 개선
                    if (seqProd < m_InsertedSeq1 || seqProd > m_InsertedSeq2 || !m_qtyColumns.Contains(e.Column))
                    {
                        // The prompt appears unless the form's no-ask setting is on, and it always
                        // appears for serialno. It is skipped for qty columns of just-inserted
                        // rows. A DateTime old value is shown as a date. Answering No rolls the
                        // row back.
                        if (MsgBox.ShowYesNo(string.Format("정말 수정하시겠습니까?\n(※ 현재창 [설정]에서 [전표 수정시 묻지 않고 바로 수정]에 체크하면, 이 메시지가 생략됩니다.)\n이전 데이터: {0}", (e.OldValue.GetType() == typeof(DateTime) ? DateTimeUtil.GetDate(e.OldValue) : e.OldValue)), "", true) == MessageBoxResult.No)
                        {
                            RowRejectChanges(rowProd, e.RowHandle);
                            return;
                        }
                    }
                }

                // An Unchanged row that still has a Proposed version is in an open edit. EndEdit
                // commits it before the column handling and the save below.
                if (rowProd.RowState == DataRowState.Unchanged && rowProd.HasVersion(DataRowVersion.Proposed))
                    rowProd.EndEdit();

                int pCode = (int)rowProd["pcode"];
                int ccode = (int)m_dtRowCust["code"];

                // ptable is only used by the buyprice branch.
                ProductTable ptable = new ProductTable(Fenvonix.GVar.Db);

                switch (e.Column.FieldName)
                {
                    // For pcode above 1, a lower sale price raises up to three separate alerts in
                    // sale mode, each behind its own option. The buy-price alert also needs
                    // IsShowBuyPrice. The alerts do not block the edit. A positive price is saved
                    // as the base price when the option for the current mode is on and its special
                    // option is off.
                    case "price":
                        {
                            // The cast needs the edit value to be a boxed double.
                            double dPrice = (double)oEditValue;

                            if (pCode > 1)
                            {
                                if (GVar.ConfigDB.OptLowPriceAlarm && m_bizMode == BizMode.SALE)
                                {
                                    if (dPrice < (double)rowProd["saleprice"])
                                    {

                                        MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본정비가"));
                                    }
                                }

                                if (GVar.ConfigDB.OptLowPriceAlarmBuy && GVar.Auth.IsShowBuyPrice == true && m_bizMode == BizMode.SALE)
                                {
                                    if (dPrice < (double)rowProd["buyprice"])
                                    {
                                        MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본매입가"));
                                    }
                                }

                                if (GVar.ConfigDB.OptLowPriceAlarmBase && m_bizMode == BizMode.SALE)
                                {
                                    if (dPrice < (double)rowProd["baseprice"])
                                    {
                                        MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기준단가"));
                                    }
                                }
                                if (dPrice > 0 && ((m_bizMode == BizMode.SALE && GVar.ConfigDB.OptCngBasicUnit_Sale && !GVar.ConfigDB.OptCngBasicUnit_Special_SaleExt)
                                    || ((m_bizMode == BizMode.BUY) && GVar.ConfigDB.OptCngBasicUnit_Buy && !GVar.ConfigDB.OptCngBasicUnit_Special_BuyExt)))
                                {
                                    ProductTable.SaveBasePrice(GVar.Db, dPrice, pCode, m_bizMode);
                                }
                            }
                        } break;

                    // With OptSpecialDcInputType 1, the typed value is a percentage. A value of
                    // 100 or more asks first; Yes keeps it as an amount and commits it unchanged.
                    // Otherwise it becomes an amount. Example: sup_amt 9000, vat 900, original dc
                    // 100 and 10 typed give 10000 × 0.1 = 1000. The result is rounded to
                    // OptAmtDecNum places away from zero, then passed through DiscountRoundUpDown
                    // in sale mode.
                    case "dc":
                        {
                            double dDcValue = (double)oEditValue;

                            if (GVar.ConfigDB.OptSpecialDcInputType == 1)                   // 입력한 값이 %이다.(1: %, 0 : 금액)
                            {
                                // 금액으로 처리하는 경우...
                                bool bCaptionCrossover = true;

                                if (dDcValue >= 100)
                                {
                                    if (MsgBox.ShowYesNo(string.Format("특별DC값이 [{0}]입니다.\n입력한 값을 %로 계산하지 않고 금액으로 처리할까요?\n[   예   ] : 입력값 그대로 금액으로 처리\n[아니오] : %로 계산", dDcValue), "DC입력방법 선택", true) == MessageBoxResult.Yes)
                                        bCaptionCrossover = false;
                                }

                                // 금액으로 처리하는 경우, 아무런 계산 없이 바로 커밋한다.
                                if (!bCaptionCrossover)
                                    break;

                                // DC값을 금액으로 계산해서 보여준다.
                                dDcValue = Math.Round(((double)rowProd["sup_amt"] + (double)rowProd["vat"] + (double)rowProd["dc", DataRowVersion.Original]) * (dDcValue / 100), GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);


                                // SaleSaveUC인 경우에만 DC금액을 절삭처리
                                if (m_bizMode == BizMode.SALE)
                                    dDcValue = FnPrice.DiscountRoundUpDown(dDcValue);

                                rowProd["dc"] = dDcValue;
                            }

                        } break;
                    // Writes the new buy price straight to product_d for this part and office. The
                    // number is formatted with the invariant culture so the SQL uses a dot as the
                    // decimal separator. Snapshots taken before and after are compared, and each
                    // difference is written as a log row.
                    case "buyprice":
                        #region 매입가 Update
                        DataTable dtBefore = ProductTable.GetUpdateQueryResult("product_d", int.Parse(rowProd["pcode"].ToString()), 0, 0);
                        DataTable dtAfter = null;
                        DataTable dtLog = null;

                        string query = string.Concat("UPDATE product_d SET buyprice = ", oEditValue == null ? null : Convert.ToDouble(oEditValue).ToString(CultureInfo.InvariantCulture), " WHERE pcode =", GMod.ConvertToInt(rowProd["pcode"]).ToString(CultureInfo.InvariantCulture), " AND ocode =", GMod.ConvertToInt(rowProd["ocode"]).ToString(CultureInfo.InvariantCulture));

                        Fenvonix.GVar.Db.ExecuteNonQuery(query);

                        // Marks the row unchanged once the database already holds the new buy
                        // price.
                        rowProd.AcceptChanges();
                        dtAfter = ProductTable.GetUpdateQueryResult("product_d", int.Parse(rowProd["pcode"].ToString()), 0, 0);

                        if (dtBefore != null && dtBefore.Rows.Count > 0 && dtAfter != null && dtAfter.Rows.Count > 0)
                            dtLog = ProductTable.CompareBeforeAfter(dtBefore, dtAfter, int.Parse(rowProd["pcode"].ToString()), 0, false, "", 0);
                        if (dtLog != null && dtLog.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtLog.Rows.Count; i++)
                            {
                                ProductTable.WriteUpdatedLog(dtLog.Rows[i], "product_d", ProductTable.window_name, ProductTable.remarks, true);
                            }
                        }
                        ProductTable.window_name = this.GetType().Name;
                        // When the setting to apply parts to all offices is on, the buy price is
                        // also pushed to the other offices through ptable.
                        if (GVar.ConfigDB.GetValue("부품모든사업장적용(일반)", false.ToString()) == true.ToString())
                        {
                            ptable.UpdateProductDetTable_Muti_TotalOffice(rowProd);
                        }
                        #endregion
                        break;
                }

                // Final save of the part row for the edited column. A false result rolls the row
                // back with RejectChanges.
                if (!UpdateDetailProd(rowProd, e.Column.FieldName, listindex))
                    rowProd.RejectChanges();
            }
        }

        /// <summary>
        /// Same Enter handling as tableView1_PreviewKeyDown, applied to the pname and sname editors
        /// of dataGrid2.
        /// </summary>
        private void tableView2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (dataGrid2.View.ActiveEditor != null)
                {
                    string[] setFieldNames = { "pname", "sname" };
                    if (setFieldNames.Contains(dataGrid2.CurrentColumn.FieldName))
                    {
                        string cellValue = string.Empty;
                        if (dataGrid2.GetFocusedValue() != null)
                            cellValue = dataGrid2.GetFocusedValue().ToString();
                        string editValue = string.Empty;
                        if (dataGrid2.View.ActiveEditor != null && dataGrid2.View.ActiveEditor.EditValue != null)
                            editValue = dataGrid2.View.ActiveEditor.EditValue.ToString();
                        if (cellValue == string.Empty && editValue == string.Empty)
                        {
                            dataGrid2.View.ActiveEditor.EditValue = 1;
                            dataGrid2.View.ActiveEditor.EditValue = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same single-row auto-edit as tableView1_GotFocus, for the part table, but it leaves
        /// m_bFirstGridFocus alone.
        /// </summary>
        private void tableView2_GotFocus(object sender, RoutedEventArgs e)
        {
            // Details에 자료가 1건이고 비어 있는 신규 Row일 때 첫번째 Cell에 커서를 이동시킨다.
            if (m_dtTableDetProd != null)
            {
                if (m_dtTableDetProd.Rows.Count == 1)
                {
                    if (dataGrid2.View.ActiveEditor == null)
                    {
                        m_bShowEditorNo = true;
                        this.dataGrid2.View.ShowEditor(true);
                        m_bShowEditorNo = false;
                    }
                }
            }
        }

        #region validation rule
        /// <summary>
        /// Creates a blank part row at _insertPos, or at the end when it is -1. Sorting is cleared
        /// first so the list index matches the row's place in the grid. Keys come from the
        /// arguments, and customer, office and car codes from the first master row. Product and
        /// amount columns are set to DBNull, and the creator and updater are set to the current
        /// user.
        /// </summary>
        private DataRow AddNewRow_Prod(int _midx, int _seq, int _insertPos = -1)
        {
            // 기존 소팅되어 있는 상태를 초기화 시킴 (추가되는 신규 로우는 맨 마지막 로우에 추가된다)
            this.dataGrid2.SortInfo.ClearSorting();


            // currentIndex is taken from the table after insertion and is used to pick the
            // neighbouring row below.
            DataRow newRowProd = m_dbDetProd.GetNewRow(m_dtTableDetProd, _insertPos);
            int currentIndex = m_dtTableDetProd.Rows.IndexOf(newRowProd);

            // 마스터와 Join에 사용될 컬럼
            DataRow rowMst = m_dtTableMst.Rows[0];

            // 차량번호와 단수코드를 공유하기 위해..
            DataRow rowSource = (m_dtTableDetProd.Rows.Count > 1) ? (currentIndex == 0 ? m_dtTableDetProd.Rows[currentIndex + 1] : m_dtTableDetProd.Rows[currentIndex - 1]) : null;

            // The storehouse is copied from the next row when the new row is first, otherwise from
            // the previous row. When the table has only the new row, the default storehouse is
            // used.
            newRowProd["midx"] = _midx;          // midx는 마스터의 키중 하나, seq는 디테일 키
            newRowProd["seq"] = _seq;
            newRowProd["ccode"] = rowMst["ccode"];
            newRowProd["ocode"] = rowMst["ocode"];
            newRowProd["car_code"] = rowMst["car_code"];
            if (rowSource != null)
            {
                newRowProd["scode"] = rowSource["scode"];
                newRowProd["sname"] = rowSource["sname"];
            }
            else
            {
                int shCode = Fenvonix.GVar.LoginUser.StoreHouseCode;
                string shName = Fenvonix.GVar.LoginUser.StoreHouseName;


                // GetDefaultStoreHouse supplies both the storehouse code and its name.
                shCode = GetDefaultStoreHouse(out shName);


                newRowProd["scode"] = shCode;
                newRowProd["sname"] = shName;
            }
            newRowProd["pstate"] = (sbyte)1;
            newRowProd["pcode"] = DBNull.Value;
            newRowProd["pname"] = DBNull.Value;
            newRowProd["pnorm"] = DBNull.Value;
            newRowProd["punit"] = DBNull.Value;
            newRowProd["qty"] = DBNull.Value;
            newRowProd["price"] = DBNull.Value;
            newRowProd["sup_amt"] = DBNull.Value;
            newRowProd["vat"] = DBNull.Value;
            newRowProd["dc"] = DBNull.Value;
            newRowProd["tot_amt"] = DBNull.Value;
            newRowProd["molit_work_id"] = DBNull.Value;
            newRowProd["molit_work_id_name"] = DBNull.Value;
            newRowProd["data_creator"] = GVar.LoginUser.UserCode;
            newRowProd["data_updater"] = GVar.LoginUser.UserCode;

            return newRowProd;
        }

        /// <summary>
        /// Runs when the pname cell of dataGrid2 is validated. A product find window opens, seeded
        /// with the typed text and the row's customer, office and storehouse. Multi-select is
        /// allowed only for unsaved rows. The first picked product is stock-checked and written
        /// through InputProduct. Any further picks stay in m_prodFindedTable for the insert loop in
        /// tableView2_CellValueChanged.
        /// </summary>
        private void col_pname_p_Validate(object sender, GridCellValidationEventArgs e)
        {
            DataRowView rView = (DataRowView)e.Row;
            int listIndex = dataGrid2.GetListIndexByRowHandle(e.RowHandle);

            bool IsAlreadySaved = (int)rView[m_dbDetProd.KeyField3] > 0;        // 이미 저장된 디테일 로우는 false가 넘어온다.

            string editorStr = e.Value == null ? string.Empty : e.Value.ToString();          // editor에 입력한(지금까지 입력) string값!
            // The row's current qty is read before the product is set, and it is used as the new
            // quantity in the stock check.
            double orQty = GMod.ConvertToDouble(rView["qty"]);
            ProductFindWindow.Params bp = new ProductFindWindow.Params(editorStr);
            bp.IsAllowMultiSelect = !IsAlreadySaved;
            bp.IsAllowProdAddNew = true;
            bp.Ccode = GMod.ConvertToInt(m_dtRowCust["code"]);
            bp.BizMode = m_bizMode;
            bp.Ocode = (int)rView["ocode"];
            bp.Scode = (int)rView["scode"];
            // Either the PC-wide setting or the setting under m_ConfigKey1 makes the find window
            // default quantities to zero.
            if (GVar.ConfigPC.GetValue("기본수량0", "False") == "True" || GVar.ConfigPC.GetValue(m_ConfigKey1, "False") == "True")
                bp.IsQtyDefaultZero = true;

            bp.ParentName = m_cfgForm.GetID();
            bp.UseParentConfig = true;
            ProductTable.DataFind df = new ProductTable.DataFind();

            m_prodFindedTable = ProductTable.ShowMuitiFindWindow(df, bp, Window.GetWindow(this));

            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
            {
                if (!GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock", Fenvonix.DbObject.AuthorityType.VIEW_OR_USE, false, true, false))
                {
                    if (!GVar.LoginUser.IsAdmin)
                    {
                        // The stock check is skipped when the picked row's code is 1, as well as
                        // for admins and users with the permission.
                        if (GMod.ConvertToInt(m_prodFindedTable.Rows[0]["code"].ToString()) != 1)
                        {
                            // The old quantity is passed as 0, so the whole row quantity must be
                            // in stock. Example: qty 2 with stock 1 fails.
                            if (!ChecKCurrentQty(GMod.ConvertToInt(m_prodFindedTable.Rows[0]["pcode"].ToString()), GMod.ConvertToInt(rView["scode"]), (int)rView["ocode"], 0, orQty))
                            {
                                MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
                                dataGrid2.View.HideEditor();

                                if (dataGrid2.IsEnterKeyPressed == true)
                                    dataGrid2.StayCurrentCell(e);

                                return;
                            }
                        }
                    }
                }

                if (IsAlreadySaved)
                {
                    // A saved row may be given the same product again. The force flag makes the
                    // change handler run even when pname does not change.
                    m_bForceCellValueChanged = true;
                }

                if (!InputProduct(listIndex, m_prodFindedTable.Rows[0], true))
                {
                    m_bForceCellValueChanged = false;
                    dataGrid2.View.HideEditor();

                    if (dataGrid2.IsEnterKeyPressed == true)
                        dataGrid2.StayCurrentCell(e);

                    return;
                }
            }
            else
            {
                dataGrid2.View.HideEditor();
                if (dataGrid2.IsEnterKeyPressed == true)
                    dataGrid2.StayCurrentCell(e);
            }
        }

        /// <summary>
        /// Reads the current stock of one part in one storehouse and reports whether newqty fits.
        /// In purchase mode the query still runs, but the result is always true. With shared stock,
        /// quantities are summed over every office row of the part for that storehouse, and ocode
        /// is not used. Without it, only the given office's row is read.
        /// </summary>
        private bool ChecKCurrentQty(int pcode, int scode, int ocode, double oldqty = 0, double newqty = 0)
        {
            bool result = true;

            StringBuilder strQuery = new StringBuilder();
            if (GVar.ConfigDB.OptUseStockShare)
            {
                strQuery.Append("SELECT SUM(s.qty) AS cur_qty");
                strQuery.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
                strQuery.Append(" FROM product_m AS m");
                strQuery.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
                // In the shared-stock query, the WHERE test on s.ocode drops parts that have no
                // stock row, so such a part returns no rows and the check fails.
                strQuery.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", scode);
                strQuery.AppendFormat(" WHERE m.code = {0} AND d.ocode = s.ocode", pcode);
                strQuery.Append(" GROUP BY m.name, m.stock_mng_yn, m.code1, m.code2");
            }
            else
            {
                strQuery.Append("SELECT s.qty as cur_qty");
                strQuery.Append(", m.name, m.stock_mng_yn, m.code1, m.code2");
                strQuery.Append(" FROM product_m AS m");
                strQuery.Append(" INNER JOIN product_d AS d ON m.code = d.pcode");
                strQuery.AppendFormat(" LEFT JOIN stock_current AS s ON (d.pcode = s.pcode AND d.ocode = s.ocode AND s.scode = {0})", scode);
                strQuery.AppendFormat(" WHERE m.code = {0}", pcode);
                strQuery.AppendFormat(" AND d.ocode = {0}", ocode);
            }

            DataTable tableCurrentStock = GVar.Db.GetDataTable(strQuery.ToString(), true, false);
            if (tableCurrentStock != null && tableCurrentStock.Rows.Count > 0)
            {
                double dCurQty = GMod.ConvertToDouble(tableCurrentStock.Rows[0]["cur_qty"].ToString());

                // Example: stock 3, old 0, new 4 fails. Stock 0 with old 0 also fails even for a
                // new qty of 0, because nothing is available.
                if (newqty > dCurQty + oldqty || dCurQty + oldqty == 0)
                {
                    result = false;
                }

            }
            else
            {
                // No stock row counts as out of stock.
                result = false;
            }

            // Purchases are never blocked by stock.
            if (m_bizMode == BizMode.BUY)
                result = true;

            return result;
        }



        #endregion
        #endregion

        #endregion



    }
}
