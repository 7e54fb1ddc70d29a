/*
 * Handles edits to the detail (line) rows of a slip grid and loads products or return lines into
 * those rows. UpdateDetail is the central path: it sends the edited field to the matching
 * CellValueChanged_ helper to recompute price, supply amount, VAT, discount and total. It then
 * applies credit-limit and return-storehouse rules, validates, saves through m_dbDet, and
 * refreshes the sum grid and the stock display. InputProduct and InputReturnSlip fill a row from a
 * lookup row. GetProductFindWindowResult loads one product into the shared m_prodFindedTable, and
 * its first row is then handed to InputProduct, so the two must be called in that order. The grid
 * event handlers at the end keep the editor, the stock panel, the remarks box and the sums in step
 * with the focused row.
 */
namespace Fenvonix
{
    using Fenvonix.DbObject;
    using Fenvonix.UserControls;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Printing;
    using ZalneVia;
    using MjWpfControls;
    using MjWpfForms;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public partial class BuySaveUC : MdiChildCommon
    {
        /// <summary>
        /// Returns false as soon as any check or helper rejects the edit, and true only after the
        /// row has been saved. A null _fieldName skips the per-field recalculation but still runs
        /// the credit, storehouse, validation and save steps.
        /// </summary>
        private bool UpdateDetail(DataRow _dtRow, string _fieldName, int _listindex)
        {
            // Without edit authority nothing is read or written and the edit is refused.
            if (!GVar.Auth.CheckAuth("SaleSaveUC", this.m_bizMode.ToString(), AuthorityType.EDIT, false, true, true))
            {
                return false;
            }
            DataRow row = null;
            // midx links the detail row to its master row. When it is set, the master row found
            // here is passed to UpdateRow later; when it is DBNull, row stays null and logging is
            // skipped.
            if (_dtRow["midx"] != DBNull.Value)
            {
                row = this.m_dtTableMst.Rows.Find(_dtRow["midx"]);
                this.m_dbDet.IsSkipLog = this.IsNewMaster((int) _dtRow["midx"]);
            }
            else
            {
                this.m_dbDet.IsSkipLog = true;
            }
            // IsMdiActiveYn works as a one-shot flag: while it is set, logging is forced back on
            // once for a row that would otherwise skip it, and the flag is cleared. InputProduct
            // also clears it when it fills a new row.
            if (this.m_dbDet.IsSkipLog && this.IsMdiActiveYn)
            {
                this.m_dbDet.IsSkipLog = false;
                this.IsMdiActiveYn = false;
            }
            this.dataGrid1.GetRowHandleByListIndex(_listindex);
            // The Original versions are captured before any helper rewrites the row, so the
            // differences computed further down measure only this edit. DataRow throws when asked
            // for the Original version of a row that has none, so the row must already carry an
            // accepted version.
            int pcodeOrigin = (int) _dtRow["pcode", DataRowVersion.Original];
            double totAmtOrigin = (double) _dtRow["tot_amt", DataRowVersion.Original];
            double supAmtOrigin = (double) _dtRow["sup_amt", DataRowVersion.Original];
            double qtyOrigin = (double) _dtRow["qty", DataRowVersion.Original];
            // This is the current quantity as typed. It feeds the input-limit check, the
            // return-storehouse rule and qtyDiff.
            double qty = (double) _dtRow["qty"];
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;
            if (_fieldName != null)
            {
                // A slip_type edit goes to the else branch. Every other field is dispatched by
                // name, and a field that matches no branch, such as pname, gets no recalculation
                // but is still validated and saved.
                if (!(_fieldName == "slip_type"))
                {
                    if (_fieldName == "qty")
                    {
                        // The check result replaces the list. Element 0 holds a bool as text and
                        // element 1 holds the message shown when that bool is false.
                        this.m_ListLimitQtyCheckResult.Clear();
                        this.m_ListLimitQtyCheckResult = GMod.IsCheckQtyInputLimit(qty);
                        if (!bool.Parse(this.m_ListLimitQtyCheckResult[0]))
                        {
                            MsgBox.ShowError(this.m_ListLimitQtyCheckResult[1], "");
                            return false;
                        }
                        this.CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                    }
                    else if ((_fieldName == "price") || (_fieldName == "c.vattype"))
                    {
                        // Tax type is adjusted before repricing. With the zero-tax calculation
                        // selected, a normal-tax line becomes zero-tax. Otherwise, a line left at
                        // zero-tax returns to its product's tax_yn, unless the product itself is
                        // zero-tax. For example, with the combo not on zero-tax, tax_type ZERO_TAX
                        // and tax_yn NORMAL_TAX, tax_type becomes NORMAL_TAX before amounts are
                        // recomputed.
                        TaxType taxType = (TaxType) Convert.ToSByte(_dtRow["tax_type"]);
                        TaxType taxYn = (TaxType) Convert.ToSByte(_dtRow["tax_yn"]);
                        // The combo's SelectedIndex is compared with, and elsewhere cast to,
                        // TaxCalculateType, so the item order must match that enum.
                        if (this.cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX)
                        {
                            if (taxType == TaxType.NORMAL_TAX)
                            {
                                _dtRow["tax_type"] = TaxType.ZERO_TAX;
                            }
                        }
                        else if ((taxType == TaxType.ZERO_TAX) && (taxYn != TaxType.ZERO_TAX))
                        {
                            _dtRow["tax_type"] = taxYn;
                        }
                        this.CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                    }
                    else if (_fieldName == "tax_type")
                    {
                        // Amounts are recomputed only when the original tax type was 1 or the new
                        // type is NORMAL_TAX; in any other case the existing amounts are kept.
                        sbyte originTaxType = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                        TaxType taxType = (TaxType) Convert.ToSByte(_dtRow["tax_type"]);
                        if ((originTaxType == 1) || (taxType == TaxType.NORMAL_TAX))
                        {
                            this.CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                        }
                    }
                    else if (_fieldName == "sup_amt")
                    {
                        // The amount, VAT, discount and total helpers return false when a lock or
                        // a zero quantity forbids the edit. That aborts the update before
                        // validation and save.
                        if (!this.CellValueChanged_Amount(_dtRow))
                        {
                            return false;
                        }
                    }
                    else if (_fieldName == "vat")
                    {
                        if (!this.CellValueChanged_Vat(_dtRow))
                        {
                            return false;
                        }
                    }
                    else if (_fieldName == "dc")
                    {
                        if (!this.CellValueChanged_DC(_dtRow))
                        {
                            return false;
                        }
                    }
                    else if (_fieldName == "tot_amt")
                    {
                        if (!this.CellValueChanged_Total(_dtRow))
                        {
                            return false;
                        }
                    }
                    else if (_fieldName == "pnorm")
                    {
                        // The result of the norm lookup is ignored, so a spec edit always goes on
                        // to validation and save.
                        this.CellValueChanged_Norm(_dtRow, _listindex);
                    }
                }
                else
                {
                    // A slip type change is allowed when the old and new types share a category.
                    // From the free to the normal category, the product is reloaded and repriced.
                    // From the normal to the free category, the price is zeroed and the amounts
                    // are recomputed. Any other cross-category change is refused with a message
                    // asking the user to delete the line and enter it again.
                    bool isChangeAllowed = false;
                    SaleType oldValue = (SaleType) Convert.ToSByte(_dtRow["slip_type", DataRowVersion.Original]);
                    SaleType applySaleType = (SaleType) Convert.ToSByte(_dtRow["slip_type"]);
                    SaleTypesCategory saleTypesCategory = GMod.GetSaleTypesCategory(oldValue);
                    SaleTypesCategory category2 = GMod.GetSaleTypesCategory(applySaleType);
                    if (saleTypesCategory == category2)
                    {
                        isChangeAllowed = true;
                    }
                    else
                    {
                        switch (category2)
                        {
                            case SaleTypesCategory.NormalCategory:
                                if (saleTypesCategory == SaleTypesCategory.FreeCategory)
                                {
                                    // GetProductFindWindowResult must succeed first, because
                                    // InputProduct reads the first row of the m_prodFindedTable
                                    // that it has just filled.
                                    if (!this.GetProductFindWindowResult(_dtRow, (int) _dtRow["pcode"]))
                                    {
                                        return false;
                                    }
                                    this.InputProduct(_listindex, this.m_prodFindedTable.Rows[0], false);
                                    isChangeAllowed = true;
                                }
                                break;
                            case SaleTypesCategory.FreeCategory:
                                if (saleTypesCategory == SaleTypesCategory.NormalCategory)
                                {
                                    _dtRow["price"] = 0;
                                    this.CellValueChanged_QtyOrPrice(_dtRow, "price");
                                    isChangeAllowed = true;
                                }
                                break;
                        }
                    }
                    if (!isChangeAllowed)
                    {
                        MsgBox.ShowInformation("해당 구분으로 수정을 할 수 없습니다. 한줄 삭제 후 재등록바랍니다.", "");
                        return false;
                    }
                    // origin_slip_type keeps the type that was last accepted for this row.
                    _dtRow["origin_slip_type"] = _dtRow["slip_type"];
                }
            }
            double totAmtDiff = ((double) _dtRow["tot_amt"]) - totAmtOrigin;
            double supAmtDiff = ((double)_dtRow["sup_amt"]) - supAmtOrigin;
            double qtyDiff = qty - qtyOrigin;
            // Edits to pname skip the credit check; any other edit in sale mode that pushes the
            // customer past the limit stops here, before validation.
            double dAmt = (double) this.m_dtRowCust["cur_baln"];
            // Sale mode only; totAmtDiff is the change in total, so raising a 10,000 line to 12,000
            // checks the balance against +2,000 rather than against the full 12,000.
            if (((_fieldName != "pname") && (this.m_bizMode == BizMode.SALE)) && CustomersTable.IsOverCreditLimit(this.m_dtRowCust, dAmt, totAmtDiff))
            {
                return false;
            }
            // This runs only in sale mode, when the quantity actually changed to a negative value
            // and the line is not already in the return storehouse. When
            // OptReturnStoreHouseUseNoMsg is false the storehouse is switched without a prompt;
            // only when it is true is the user asked first.
            if ((this.m_bizMode == BizMode.SALE) && (qty != qtyOrigin) && (qty < 0.0) && GVar.ConfigDB.OptReturnStoreHouseUse && (GVar.ConfigDB.OptReturnStoreHouseCode != ((int) _dtRow["scode"])))
            {
                if (!GVar.ConfigDB.OptReturnStoreHouseUseNoMsg || (MsgBox.ShowYesNo("수량이 음수인 자료를 반품창고로 변경하시겠습니까?", "반품창고", true) == MessageBoxResult.Yes))
                {
                    _dtRow["scode"] = GVar.ConfigDB.OptReturnStoreHouseCode;
                    _dtRow["sname"] = StoreHousesTable.GetName(GVar.ConfigDB.OptReturnStoreHouseCode.ToString(), GVar.Db);
                }
            }
            // A failed validation shows the validator's message, or a generic error when that
            // message is empty, and the row is not saved.
            if (!this.m_dbDet.IsValidInput(SaveMode.EDIT, _dtRow))
            {
                if (this.m_dbDet.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(this.m_dbDet.LastInvalidErrMessage);
                }
                else
                {
                    MessageBox.Show("알 수 없는 오류 발생!");
                }
                return false;
            }
            // row is the master row found above, or null when the detail has no midx.
            if (!this.m_dbDet.UpdateRow(_dtRow, row, true, DataInputPath.BASIC))
            {
                return false;
            }
            // The master's sum line is refreshed only when total, supply amount or quantity moved
            // and the row belongs to a master. For example, a price edit that takes tot_amt from
            // 10,000 to 12,000 gives totAmtDiff 2,000 and triggers the refresh.
            if (((totAmtDiff != 0.0) || (supAmtDiff != 0.0) || (qtyDiff != 0.0)) && (_dtRow["midx"] != DBNull.Value))
            {
                this.AddSumGridSale((int) _dtRow["midx"]);
            }
            int pcodeAfter = (int) _dtRow["pcode"];
            double qtyAfter = (double) _dtRow["qty"];
            // Stock figures are reloaded only when the product or the quantity differs from the
            // Original version.
            if ((pcodeOrigin != pcodeAfter) || (qtyOrigin != qtyAfter))
            {
                this.RefreshRowStock(_dtRow);
                this.DisplayStock();
            }
            return true;
        }

        /// <summary>
        /// Fills the detail row at _listindex from a product lookup row: it picks a quantity,
        /// checks stock, prices the line, checks credit, warns about low prices and then writes the
        /// product and amount columns. It returns false only when the stock or credit check rejects
        /// the product, and the product columns are written only after both checks pass.
        /// </summary>
        private bool InputProduct(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor)
        {
            SaleType type;
            DataRow row = this.m_dtTableDet.Rows[_listindex];
            // A row counts as saved when its KeyField2 value is positive.
            bool isSavedRow = ((int) row[this.m_dbDet.KeyField2]) > 0;
            DateTime dealDate = (DateTime) row["dealdate"];
            int ocode = (int) row["ocode"];
            int ccode = this.fbCustomer.GetCodeToInt(0);
            int pcode = (int) _prodFindedRow["code"];
            double qty = 0.0;
            if (isSavedRow)
            {
                // For a saved row the existing quantity is kept unless this PC flag is set, in
                // which case the quantity becomes 0.
                qty = GVar.ConfigPC.GetValue("기본수량0_수정", "False") == "True" ? 0.0 : ((double) row["qty"]);
            }
            else
            {
                // For a new row the quantity comes from the lookup row. When that is 0 and the
                // m_ConfigKey1 flag is on, the last quantity sold to this customer for this
                // product is used instead.
                qty = Convert.ToDouble(_prodFindedRow["qty"]);
                if ((qty == 0.0) && (GVar.ConfigPC.GetValue(this.m_ConfigKey1, "False") == "True"))
                {
                    qty = this.m_dbDet.GetLastQty(ccode, pcode);
                }
                this.IsMdiActiveYn = false;
            }
            // The line is blocked only when the user lacks the no-stock authority, is not an admin
            // and the stock check fails; holding either right skips the check.
            if (!GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock", AuthorityType.VIEW_OR_USE, false, true, false) && (!GVar.LoginUser.IsAdmin && !this.ChecKCurrentQty(pcode, GMod.ConvertToInt(row["scode"].ToString()), GMod.ConvertToInt(row["ocode"].ToString()), 0.0, qty)))
            {
                MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.", "");
                return false;
            }
            double contPrice = 0.0;
            bool applyAllDcSpecial = false;
            bool isMultiPrice = false;
            // Only NORMAL_SALE, FIX_SALE and FIX_RETURN lines get a customer price, and their
            // product code is appended to intermediate_list, with m_iTmpPcode taking an array
            // snapshot of it. Every other slip type is priced at 0.
            if ((((type = (SaleType) Convert.ToSByte(row["slip_type"])) == SaleType.NORMAL_SALE) || (type == SaleType.FIX_SALE)) || (type == SaleType.FIX_RETURN))
            {
                contPrice = FnPrice.GetCustPrice(GVar.Db, pcode, ccode, this.m_bizMode, ocode, dealDate, 0, (double) _prodFindedRow["buyprice"], (double) _prodFindedRow["saleprice"], (double) _prodFindedRow["baseprice"], false, false);
                this.intermediate_list.Add(pcode);
                this.m_iTmpPcode = this.intermediate_list.ToArray();
            }
            else
            {
                contPrice = 0.0;
                applyAllDcSpecial = false;
            }

            double sup_amt = 0.0;
            double vat = 0.0;
            double tot_amt = 0.0;
            double dc = 0.0;
            double buyPrice = 0.0;

            // Pricing logic
            buyPrice = ProductTable.GetPrice(GVar.Db, pcode, ocode, 0);
            TaxType taxYn = (TaxType) Convert.ToSByte(_prodFindedRow["tax_yn"]);
            TaxCalculateType taxCalcType = (TaxCalculateType) cmbVattype.SelectedIndex;

            // With a zero price this block is skipped, so sup_amt, vat, tot_amt and dc all stay 0.
            if (contPrice != 0.0)
            {
                // qty × price is rounded away from zero to OptAmtDecNum digits before the split
                // into supply amount and VAT. For example, 2.5 × 1,001 = 2,502.5 becomes 2,503
                // with 0 digits.
                FnPrice.GetAmtVatTot(Math.Round(qty * contPrice, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), taxYn, taxCalcType, out sup_amt, out vat, out tot_amt, 0.0, this.m_bizMode);
                bool isApplySpecialPrice;
                double allDiscount = FnPrice.GetAllDiscount(GVar.Db, this.m_bizMode, dealDate, ccode, pcode, Convert.ToDouble(txtDcRate.Text), qty, contPrice, applyAllDcSpecial, tot_amt, out isApplySpecialPrice, isMultiPrice);

                if (isApplySpecialPrice)
                {
                    // A special price replaces the unit price and the amounts are rebuilt from it,
                    // while dc stays 0.
                    contPrice = allDiscount;
                    FnPrice.GetAmtVatTot(Math.Round(qty * contPrice, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), taxYn, taxCalcType, out sup_amt, out vat, out tot_amt, dc, this.m_bizMode);
                    ProductTable.inputPriceType(row, 5, "", 0, BizMode.BOTH);
                }
                else
                {
                    // Otherwise the result is the line discount, and the amounts are rebuilt with
                    // it only when it is nonzero.
                    dc = allDiscount;
                    if (dc != 0.0)
                    {
                        FnPrice.GetAmtVatTot(Math.Round(qty * contPrice, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), taxYn, taxCalcType, out sup_amt, out vat, out tot_amt, dc, this.m_bizMode);
                    }
                }
            }

            double totAmtOrigin = (row["tot_amt"] == DBNull.Value) ? 0.0 : ((double)row["tot_amt"]);
            // A new row is checked against its full total, and a saved row only against the
            // change. For example, a saved line going from 10,000 to 12,000 is checked against
            // 2,000.
            double dtAmt = !isSavedRow ? tot_amt : (tot_amt - totAmtOrigin);
            if ((this.m_bizMode == BizMode.SALE) && CustomersTable.IsOverCreditLimit(this.m_dtRowCust, (double)this.m_dtRowCust["cur_baln"], dtAmt))
            {
                return false;
            }
            // These alerts are informational and never stop the input. Since contPrice is 0 for
            // slip types without a customer price, any positive reference price will trigger an
            // enabled alert. The buy-price alert also needs the user to be allowed to see buy
            // prices.
            if (GVar.ConfigDB.OptLowPriceAlarm && (this.m_bizMode == BizMode.SALE && (contPrice < (double) _prodFindedRow["saleprice"])))
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본정비가"), "");
            }
            if (GVar.ConfigDB.OptLowPriceAlarmBuy && ((GVar.Auth.IsShowBuyPrice && (this.m_bizMode == BizMode.SALE)) && (contPrice < (double) _prodFindedRow["buyprice"])))
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본매입가"), "");
            }
            if (GVar.ConfigDB.OptLowPriceAlarmBase && ((this.m_bizMode == BizMode.SALE) && (contPrice < (double) _prodFindedRow["baseprice"])))
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기준단가"), "");
            }
            row["pcode"] = pcode;
            row["pcode1"] = _prodFindedRow["code1"];
            row["pcode2"] = _prodFindedRow["code2"];
            row["prod_cate_code"] = _prodFindedRow["prod_cate_code"];
            // When the grid editor is open, the name is set through the editor value instead of
            // directly on the row.
            if (_isActiveEditor)
            {
                this.dataGrid1.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            }
            else
            {
                row["pname"] = _prodFindedRow["name"];
            }
            row["pnorm"] = _prodFindedRow["norm"];
            row["punit"] = _prodFindedRow["unit"];
            row["tax_yn"] = _prodFindedRow["tax_yn"];
            // A normal-tax product on a zero-tax slip is stored as zero-tax; otherwise the
            // product's own tax_yn is used.
            if ((taxCalcType == TaxCalculateType.ZERO_TAX) && (taxYn == TaxType.NORMAL_TAX))
            {
                row["tax_type"] = TaxType.ZERO_TAX;
            }
            else
            {
                row["tax_type"] = _prodFindedRow["tax_yn"];
            }
            row["maker_name"] = _prodFindedRow["maker_code_name"];

            // The quantity is written for new rows, or for saved rows when the zero-quantity PC
            // flag made it 0; otherwise the saved quantity is left alone.
            if ((!isSavedRow) || (GVar.ConfigPC.GetValue("기본수량0_수정", "False") == "True"))
            {
                row["qty"] = qty;
            }

            row["stock_mng_yn"] = _prodFindedRow["stock_mng_yn"];
            row["price"] = contPrice;
            row["sup_amt"] = sup_amt;
            row["vat"] = vat;
            row["dc"] = dc;
            row["tot_amt"] = tot_amt;
            row["buyprice"] = buyPrice;
            row["prod_remarks"] = _prodFindedRow["remarks"];
            // The same return-storehouse rule as in UpdateDetail applies here, but without the
            // sale-mode and changed-quantity conditions.
            if ((qty < 0.0) && (GVar.ConfigDB.OptReturnStoreHouseUse && (GVar.ConfigDB.OptReturnStoreHouseCode != ((int)row["scode"]))) && (!GVar.ConfigDB.OptReturnStoreHouseUseNoMsg || (MsgBox.ShowYesNo("수량이 음수인 자료를 반품창고로 변경하시겠습니까?", "반품창고", true) == MessageBoxResult.Yes)))
            {
                row["scode"] = GVar.ConfigDB.OptReturnStoreHouseCode;
                row["sname"] = StoreHousesTable.GetName(GVar.ConfigDB.OptReturnStoreHouseCode.ToString(), GVar.Db);
            }
            row["saleprice"] = _prodFindedRow["saleprice"];
            row["baseprice"] = _prodFindedRow["baseprice"];
            // The first-sale alert needs sale mode, a nonzero product code and the PC flag, and
            // the product must not have been sold to this customer before.
            if ((this.m_bizMode == BizMode.SALE) && ((pcode != 0) && ((GVar.ConfigPC.GetValue("정비시첫거래부품알림", "False") == "True") && this.m_dbDet.IsFirstSalesProduct(ccode, pcode))))
            {
                MsgBox.ShowInformation(string.Format("해당 거래처에 처음 거래되는 부품입니다.\n부품명: {0}", _prodFindedRow["name"]) + string.Format("※ 이 메시지를 숨기고 싶을 경우 [기초등록]-[환경설정]의 [{0}]탭에 있는 [{1}]의 체크를 해제하세요.", "3-1. 전표", "정비등록시 첫거래 부품일 경우 알림"), "");
            }
            // A duplicate is another row of the same master with the same product code and a
            // different seq. The check needs at least two rows, a product code above 1 and a
            // master link.
            if (((this.m_cfgForm.GetValue("부품중복알림", "False") == "True") && (this.m_dtTableDet.Rows.Count >= 2)) && ((pcode > 1) && (row["midx"] != DBNull.Value)))
            {
                int midx = (int) row["midx"];
                if (this.m_dtTableDet.Select(string.Format("pcode = {0} AND midx = {1} and seq <> {2}", pcode, midx, row["seq"])).Length >= 1)
                {
                    MsgBox.ShowInformation(string.Format("중복된 부품이 있습니다.\n중복부품: [{0}] {1} {2}", _prodFindedRow["code1"], _prodFindedRow["name"], _prodFindedRow["norm"]), "");
                }
            }
            row["cust_buy_name"] = _prodFindedRow["cust_buy_name"];
            // Category lookup runs unless the form setting is turned off; its default is on.
            if (this.m_cfgForm.GetValue("전표분류명표기", "True") == "True")
            {
                this.LoadCategory(row);
            }
            return true;
        }

        /// <summary>
        /// Fills a row as a return of an earlier slip line, linking it through origin_midx and
        /// origin_seq and copying product, tax and price columns. When the original quantity equals
        /// input_qty, quantity and all amounts are copied negated. Otherwise only -input_qty is set
        /// and the amounts are recomputed from the copied price. For example, original qty 5 with
        /// input_qty 2 gives qty -2 and amounts for 2 units at that price. Always returns true.
        /// </summary>
        private bool InputReturnSlip(int _listindex, DataRow _returnFindedRow, bool _isActiveEditor)
        {
            DataRow row = this.m_dtTableDet.Rows[_listindex];
            if (_isActiveEditor)
            {
                this.dataGrid1.View.ActiveEditor.EditValue = _returnFindedRow["pname"];
            }
            else
            {
                row["pname"] = _returnFindedRow["pname"];
            }
            row["origin_midx"] = _returnFindedRow["midx"];
            row["origin_seq"] = _returnFindedRow["seq"];
            string[] strArray = new string[] { "pcode", "pcode1", "pcode2", "pnorm", "tax_type", "maker_name", "stock_mng_yn", "price", "buyprice", "baseprice", "prod_remarks" };
            for (int i = 0; i < strArray.Length; i++)
            {
                row[strArray[i]] = _returnFindedRow[strArray[i]];
            }
            // tax_yn mirrors the copied tax_type, because no product lookup row is available here.
            row["tax_yn"] = row["tax_type"];
            if (((double) _returnFindedRow["qty"]) == ((double) _returnFindedRow["input_qty"]))
            {
                string[] strArray2 = new string[] { "qty", "sup_amt", "vat", "dc", "tot_amt" };
                for (int j = 0; j < strArray2.Length; j++)
                {
                    row[strArray2[j]] = ((double) _returnFindedRow[strArray2[j]]) * -1.0;
                }
            }
            else
            {
                row["qty"] = ((double) _returnFindedRow["input_qty"]) * -1.0;
                this.CellValueChanged_QtyOrPrice(row, "qty");
            }
            return true;
        }

        /// <summary>
        /// Loads a single product into m_prodFindedTable, reusing the find window's SELECT with a
        /// filter on the product code. On success the table has at least one row and an extra qty
        /// column. With no result, a message naming the product code is shown and false is
        /// returned.
        /// </summary>
        private bool GetProductFindWindowResult(DataRow _dtRow, int _pcode)
        {
            DateTime dealDate = (DateTime)_dtRow["dealdate"];
            ProductFindWindow findWindow = new ProductFindWindow(new ProductFindWindow.Params(string.Empty)
            {
                Ccode = this.fbCustomer.GetCodeToInt(0),
                BizMode = this.m_bizMode,
                Ocode = (int)_dtRow["ocode"],
                Scode = (int)_dtRow["scode"],
                DealDate = dealDate
            });
            string sqlSelect = findWindow.GetSqlSelect();
            // The window is built only to produce its SQL; it is closed without being shown.
            findWindow.Close();
            // _pcode is an int, so the appended filter is always a plain number.
            sqlSelect += $" WHERE a.code = {_pcode}";
            this.m_prodFindedTable = GVar.Db.GetDataTable(sqlSelect, true, false);
            if ((this.m_prodFindedTable != null) && (this.m_prodFindedTable.Rows.Count > 0))
            {
                // InputProduct reads _prodFindedRow["qty"], so the column is added with default 0.
                // For a new row, that zero lets InputProduct fall back to the last-quantity
                // setting.
                DataColumn column = new DataColumn("qty", typeof(double))
                {
                    DefaultValue = 0
                };
                this.m_prodFindedTable.Columns.Add(column);
                return true;
            }
            MsgBox.ShowInformation(string.Format("부품 정보를 구하는 도중에 오류가 발생했습니다. (부품코드:{0})", _pcode), "");
            return false;
        }

        /// <summary>
        /// Recomputes sup_amt, vat, dc and tot_amt from qty × price, and a zero price leaves all
        /// four at 0. When a special price exists, it is applied only for a price edit with a
        /// positive offer that the user confirms: the price is replaced, the amounts are rebuilt
        /// with BizMode.BOTH and bNewSpecialPriceYN is cleared. When the offer is declined, the
        /// first-pass amounts with dc 0 stand. Always returns true.
        /// </summary>
        private bool CellValueChanged_QtyOrPrice(DataRow _dtRow, string _columnName)
        {
            double supAmt = 0.0;
            double vat = 0.0;
            double totAmt = 0.0;
            double dc = 0.0;
            DateTime dealDate = (DateTime)_dtRow["dealdate"];
            double price = (double)_dtRow["price"];
            if (price != 0.0)
            {
                int ccode = this.fbCustomer.GetCodeToInt(0);
                int pcode = (int)_dtRow["pcode"];
                double qty = (double)_dtRow["qty"];
                // Rounded away from zero to OptAmtDecNum digits, the same way InputProduct rounds.
                double amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxCalcType = (TaxCalculateType)cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(amt, taxType, taxCalcType, out supAmt, out vat, out totAmt, 0.0, this.m_bizMode);
                bool ApplyAllDcSpecial;
                // txtDcRate.Text must parse as a number here as well.
                double allDiscount = FnPrice.GetAllDiscount(GVar.Db, this.m_bizMode, dealDate, ccode, pcode, Convert.ToDouble(txtDcRate.Text), qty, price, false, totAmt, out ApplyAllDcSpecial, false);
                if (ApplyAllDcSpecial)
                {
                    string message = "할인금액이 존재합니다. 할인 적용하시겠습니까?";
                    if ((_columnName == "price") && (allDiscount > 0.0) && (MsgBox.ShowYesNo(message, "할인적용", false) == MessageBoxResult.Yes))
                    {
                        price = allDiscount;
                        amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                        FnPrice.GetAmtVatTot(amt, taxType, taxCalcType, out supAmt, out vat, out totAmt, 0.0, BizMode.BOTH);
                        _dtRow["price"] = price;
                        bNewSpecialPriceYN = false;
                    }
                }
                else
                {
                    dc = allDiscount;
                    if (dc != 0.0)
                    {
                        FnPrice.GetAmtVatTot(amt, taxType, taxCalcType, out supAmt, out vat, out totAmt, dc, this.m_bizMode);
                    }
                }
            }

            _dtRow["sup_amt"] = supAmt;
            _dtRow["vat"] = vat;
            _dtRow["dc"] = dc;
            _dtRow["tot_amt"] = totAmt;
            return true;
        }

        /// <summary>
        /// Handles a typed supply amount. The form lock refuses it outright. With a zero price, the
        /// typed value is split into supply amount and VAT, and a price is derived when the item
        /// has pack quantities. With a nonzero price, the sale-mode amount lock applies to
        /// non-admins; otherwise the typed supply amount is kept and the total becomes supply
        /// amount plus VAT.
        /// </summary>
        private bool CellValueChanged_Amount(DataRow _dtRow)
        {
            double supAmt = 0.0;
            double vat = 0.0;
            double totAmt = 0.0;
            if (this.m_cfgForm.GetValue("부가세_공급가액잠금", "False") == "True")
            {
                MsgBox.ShowInformation("공급가액은 직접 수정할 수 없습니다.", "");
                return false;
            }
            if (((double) _dtRow["price"]) == 0.0)
            {
                TaxType taxYn = (TaxType) Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxCalcType = (TaxCalculateType)cmbVattype.SelectedIndex;
                double amt = (double) _dtRow["sup_amt"];
                FnPrice.GetAmtVatTot(amt, taxYn, taxCalcType, out supAmt, out vat, out totAmt, 0.0, this.m_bizMode);
                double qty = (double) _dtRow["qty"];
                // The price is derived only for packed items with a positive quantity. For
                // example, 10,000 ÷ 3 with OptPriceDecNum 2 gives 3,333.33.
                if ((((int) _dtRow["packqty"]) > 0) || (((int) _dtRow["bowlpackqty"]) > 0))
                {
                    if (qty > 0.0)
                    {
                        _dtRow["price"] = Math.Round(amt / qty, GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                    }
                }
                _dtRow["sup_amt"] = supAmt;
                _dtRow["vat"] = vat;
                _dtRow["tot_amt"] = totAmt;
                return true;
            }
            if (((this.m_bizMode == BizMode.SALE) && GVar.ConfigDB.OptLockAmount) && !GVar.LoginUser.IsAdmin)
            {
                MsgBox.ShowInformation("공급가액, 부가세는 직접 입력할 수 없습니다.\n※ 환경설정 > 3-1. 전표 > 공통 설정 > [공급가액, 부가세 직접 입력 차단]에서 설정가능합니다.", "");
                return false;
            }
            supAmt = (double) _dtRow["sup_amt"];
            vat = (double) _dtRow["vat"];
            totAmt = supAmt + vat;
            _dtRow["tot_amt"] = totAmt;
            return true;
        }

        /// <summary>
        /// Refuses a typed VAT under the sale-mode amount lock for non-admins, then under the form
        /// lock. Otherwise it keeps the VAT and sets the total to supply amount plus VAT, so 10,000
        /// plus 1,000 gives 11,000.
        /// </summary>
        private bool CellValueChanged_Vat(DataRow _dtRow)
        {
            if (((this.m_bizMode == BizMode.SALE) && GVar.ConfigDB.OptLockAmount) && !GVar.LoginUser.IsAdmin)
            {
                MsgBox.ShowInformation("공급가액, 부가세는 직접 입력할 수 없습니다.\n※ 환경설정 > 3-1. 전표 > 공통 설정 > [공급가액, 부가세 직접 입력 차단]에서 설정가능합니다.", "");
                return false;
            }
            if (this.m_cfgForm.GetValue("부가세_공급가액잠금", "False") == "True")
            {
                MsgBox.ShowInformation("부가세는 직접 수정할 수 없습니다.", "");
                return false;
            }
            double supAmt = (double) _dtRow["sup_amt"];
            double vat = (double) _dtRow["vat"];
            _dtRow["tot_amt"] = supAmt + vat;
            return true;
        }

        /// <summary>
        /// Applies a typed discount by rebuilding the amounts from the rounded qty × price with
        /// that dc. A zero quantity is refused before anything is written.
        /// </summary>
        private bool CellValueChanged_DC(DataRow _dtRow)
        {
            double supAmt;
            double vat;
            double tot;
            TaxType taxType = (TaxType) Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType taxCalcType = (TaxCalculateType) cmbVattype.SelectedIndex;
            double qty = (double) _dtRow["qty"];
            double price = (double) _dtRow["price"];
            double dc = (double) _dtRow["dc"];
            if (qty == 0.0)
            {
                MsgBox.ShowInformation("수량이 0인 경우 할인액을 입력할 수 없습니다.", "");
                return false;
            }
            double amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
            FnPrice.GetAmtVatTot(amt, taxType, taxCalcType, out supAmt, out vat, out tot, dc, this.m_bizMode);
            _dtRow["sup_amt"] = supAmt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot;
            return true;
        }

        /// <summary>
        /// Back-solves price, supply amount and VAT from a typed total. The form lock or a zero
        /// quantity refuses the edit, and any discount is reset to 0 first so the total alone
        /// decides the split. tot_amt itself is not rewritten.
        /// </summary>
        private bool CellValueChanged_Total(DataRow _dtRow)
        {
            double dtPrice_ = 0.0;
            double dtAmt_ = 0.0;
            double dtVat_ = 0.0;
            double qty = (double) _dtRow["qty"];
            double totAmt = (double) _dtRow["tot_amt"];
            int pcode = (int) _dtRow["pcode"];
            if (this.m_cfgForm.GetValue("합계입력잠금", "False") == "True")
            {
                MsgBox.ShowInformation("합계금액은 직접 수정할 수 없습니다.", "");
                return false;
            }
            if (qty == 0.0)
            {
                MsgBox.ShowInformation("수량이 0인 경우 합계금액을 입력할 수 없습니다.", "");
                return false;
            }
            if (((double) _dtRow["dc"]) != 0.0)
            {
                _dtRow["dc"] = 0;
            }
            TaxType taxType = (TaxType) Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType taxCalcType = (TaxCalculateType) cmbVattype.SelectedIndex;
            FnPrice.GetPriceAmtVatByTotal(totAmt, qty, taxType, taxCalcType, out dtPrice_, out dtAmt_, out dtVat_);
            _dtRow["price"] = dtPrice_;
            _dtRow["sup_amt"] = dtAmt_;
            _dtRow["vat"] = dtVat_;
            // The derived price is saved as the product's base price only for a real product code
            // above 1 with a positive price, and only when the option for the current mode (sale
            // or buy) is on.
            if (((pcode > 1) && (dtPrice_ > 0.0)) && (((this.m_bizMode == BizMode.SALE) && GVar.ConfigDB.OptCngBasicUnit_Sale) || ((this.m_bizMode == BizMode.BUY) && GVar.ConfigDB.OptCngBasicUnit_Buy)))
            {
                ProductTable.SaveBasePrice(GVar.Db, dtPrice_, pcode, this.m_bizMode);
            }
            return true;
        }

        /// <summary>
        /// Re-resolves the product after a spec edit by looking up the name and spec pair. Product
        /// code 1 is left alone. A lookup that returns 1 or the current code changes nothing, and
        /// any other code reloads and reprices the row through InputProduct. Always returns true.
        /// </summary>
        private bool CellValueChanged_Norm(DataRow _dtRow, int _listindex)
        {
            if (((int) _dtRow["pcode"]) == 1)
            {
                return true;
            }
            if (!string.IsNullOrWhiteSpace(_dtRow["pnorm"].ToString()))
            {
                int pCodeByName = ProductTable.GetPCodeByName(_dtRow["pname"].ToString(), _dtRow["pnorm"].ToString(), GVar.Db);
                if ((pCodeByName == 1) || (pCodeByName == ((int) _dtRow["pcode"])))
                {
                    return true;
                }
                if (this.GetProductFindWindowResult(_dtRow, pCodeByName))
                {
                    this.InputProduct(_listindex, this.m_prodFindedTable.Rows[0], false);
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the cell editor when the grid gains focus with rows present and no editor active.
        /// m_bFirstGridFocus is cleared in every case.
        /// </summary>
        private void tableView1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (((this.m_dtTableDet != null) && (this.m_dtTableDet.Rows.Count >= 1)) && (this.tableView1.ActiveEditor == null))
            {
                this.tableView1.ShowEditor(true);
            }
            this.m_bFirstGridFocus = false;
        }

        /// <summary>
        /// Losing the current row clears the stock panel. Moving from one row to another refreshes
        /// stock, remarks, sums and profit; the first selection, with no old row, does none of
        /// this.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            this.dataGrid1.RowChangedSelection(e);
            if (e.NewItem == null)
            {
                this.ClearStock();
            }
            else
            {
                if (e.OldItem != null) // 존재하는 행에서 있는 행으로 이동
                {
                    this.DisplayStock();
                    this.MasterPanneltxtRemarks();
                    this.RefreshSumGridAll(false, true, true);
                    this.DisplayTotProfit(false);
                    // Arriving on the last row with the Down key held moves the current column
                    // back to the first tab-stop column.
                    if (((e.NewItem == this.dataGrid1.GetRowByListIndex(this.m_dtTableDet.Rows.Count - 1)) && Keyboard.IsKeyDown(Key.Down)) && (this.dataGrid1.CurrentColumn != this.dataGrid1.GetFirstTabColumn(new MjDataGrid.IsTabStopColumnDelegate(this.IsTabStopColumn))))
                    {
                        this.dataGrid1.CurrentColumn = this.dataGrid1.GetFirstTabColumn(new MjDataGrid.IsTabStopColumnDelegate(this.IsTabStopColumn));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the focused row's remarks into txtRemarks. Negative row handles and a null
        /// focused row are skipped.
        /// </summary>
        private void MasterPanneltxtRemarks()
        {
            if (this.tableView1.FocusedRowHandle >= 0)
            {
                DataRowView focusedRow = (DataRowView)this.dataGrid1.GetFocusedRow();
                if (focusedRow != null)
                {
                    string rowRemarks = this.GetRowRemarks(focusedRow.Row);
                    this.txtRemarks.Text = rowRemarks;
                }
            }
        }

        /// <summary>
        /// Supplies unbound values only when reading and only for saved rows with a positive
        /// KeyField2. The receipt column shows one label for "0" and the other label for any other
        /// value. When the table has no receipt_d_yn column, it shows the same label as for "0".
        /// </summary>
        private void dataGrid1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (!e.IsSetData && ((e.GetListSourceFieldValue(this.m_dbDet.KeyField2) != null) && ((int) e.GetListSourceFieldValue(this.m_dbDet.KeyField2)) > 0))
            {
                if (e.Column == this.col_receipt_d_yn_text)
                {
                    DataRowView rowView = this.dataGrid1.GetRowByListIndex(e.ListSourceRowIndex) as DataRowView;
                    if (rowView != null)
                    {
                        DataRow row = rowView.Row;
                        if (row.Table.Columns.Contains("receipt_d_yn"))
                        {
                            e.Value = (row["receipt_d_yn"].ToString() == "0") ? "미발행" : "발행";
                        }
                        else
                        {
                            e.Value = "미발행";
                        }
                    }
                }
                // m_iFocusProd moves from -1 to 0 the first time any saved row is read here.
                if (this.m_iFocusProd == -1)
                {
                    this.m_iFocusProd = 0;
                }
            }
        }

        /// <summary>
        /// Subscribed handler with an empty body, so the sum grid's unbound columns get no values
        /// from it.
        /// </summary>
        private void dataGridSum_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
        }
    }
}
