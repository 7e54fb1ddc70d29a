/*
 * Fills, edits, inserts and deletes the product detail rows of a sale or buy slip grid, keeping
 * each row's price, supply amount, VAT, discount and total consistent. InputProduct copies a found
 * product into a detail row, working out quantity, price, discount and amounts, and checks stock
 * and the credit limit before writing. UpdateDetailProd runs after a cell edit, sends the edited
 * column to a CellValueChanged_* helper, measures the change against the row's Original values,
 * then validates and saves through m_dbDetProd. A pnorm edit can swap the product by having
 * GetProductFindWindowResult load m_prodFindedTable and then calling InputProduct on its first
 * row. IsMdiActiveYn, set false by InputProduct for new rows, is read by UpdateDetailProd when it
 * decides m_dbDetProd.IsSkipLog.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Newtonsoft.Json;
using System.Net.Http;

namespace Fenvonix
{
    /// <summary>
    /// SaleSaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {
        /// <summary>
        /// Returns false without writing any column when the stock or credit-limit check fails;
        /// otherwise fills the detail row at _listindex from _prodFindedRow and returns true. When
        /// _isActiveEditor is true, the product name goes into the grid's open editor instead of
        /// the row, so the edit in progress takes the new text.
        /// </summary>
        private bool InputProduct(int _listindex, DataRow _prodFindedRow, bool _isActiveEditor)
        {
            DataRow rowDetProd = this.m_dtTableDetProd.Rows[_listindex];
            // A row counts as already saved when its subseq is positive; new rows have subseq 0 or
            // less.
            bool isExistingProduct = (int)rowDetProd["subseq"] > 0;

            // Deal date, office code and customer code are always read from the first master row
            // (index 0).
            DataRow rowMst = this.m_dtTableMst.Rows[0];
            DateTime dealdate = (DateTime)rowMst["dealdate"];
            int ocode = (int)rowMst["ocode"];
            int _ccode = (int)rowMst["ccode"];
            int _pcode = (int)_prodFindedRow["code"];

            double qty = 0;
            if (isExistingProduct)
            {
                qty = GVar.ConfigPC.GetValue("기본수량0_수정", "False") == "True" ? 0 : (double)rowDetProd["qty"];
            }
            else
            {
                // New rows start from the found row's qty; if that is 0 and the m_ConfigKey1
                // setting is on, m_dbDet.GetLastQty for this customer and product supplies it.
                qty = Convert.ToDouble(_prodFindedRow["qty"]);
                if (qty == 0 && GVar.ConfigPC.GetValue(m_ConfigKey1, "False") == "True")
                    qty = m_dbDet.GetLastQty(_ccode, _pcode);
                // Clearing IsMdiActiveYn here means the next UpdateDetailProd will not re-enable
                // logging through that flag.
                this.IsMdiActiveYn = false;
            }

            //재고가 있는지 확인후 부품등록
            if (GVar.Auth.CheckAuth("SaleSaveNotRegisterForNoStock", AuthorityType.VIEW_OR_USE, false, true, false) == false && GVar.LoginUser.IsAdmin == false && !ChecKCurrentQty(_pcode, GMod.ConvertToInt(rowDetProd["scode"].ToString()), GMod.ConvertToInt(rowDetProd["ocode"].ToString()), 0, qty))
            {
                // The stock check is skipped for admins and for users holding
                // SaleSaveNotRegisterForNoStock; otherwise ChecKCurrentQty tests qty against the
                // row's scode and ocode, and failure returns before any column is written.
                MsgBox.ShowInformation("재고가 없어서 등록하실 수 없습니다.");
                return false;
            }

            
            //매출단가와 부가세 처리
            double price = 0;
            {
                // Unit price comes from FnPrice.GetCustPrice for this customer, office and deal
                // date, given the product's buy, sale and base prices.
                price = FnPrice.GetCustPrice(GVar.Db, _pcode, _ccode, m_bizMode, ocode, dealdate, 0, (double)_prodFindedRow["buyprice"], (double)_prodFindedRow["saleprice"], (double)_prodFindedRow["baseprice"], false, false);

            }
            
            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;
            double dc = 0;
            double buyprice = 0;

            // The buyprice stored on the row comes from ProductTable.GetPrice for the office, not
            // from the found row's buyprice used in the price lookup and alarm.
            buyprice = ProductTable.GetPrice(GVar.Db, _pcode, ocode, 0);

            TaxType _productTax = (TaxType)Convert.ToSByte(_prodFindedRow["tax_yn"]);
            // The combo's SelectedIndex is cast straight to TaxCalculateType, so the combo items
            // must stay in the enum's order.
            TaxCalculateType taxType = (TaxCalculateType)cmbVattype.SelectedIndex;
            // With a zero price, supply, VAT, discount and total all stay 0 and no discount is
            // looked up.
            if (price != 0)
            {
                // The base is qty × price rounded to OptAmtDecNum decimals with midpoints away
                // from zero: qty 2.5 × price 101 = 252.5 becomes 253 at 0 decimals, where banker's
                // rounding would give 252.
                FnPrice.GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero), _productTax, taxType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);

                bool dcYn;
                // As the branches below use it, dc1 is a discounted unit price when dcYn is true
                // and a discount amount when dcYn is false.
                double dc1 = FnPrice.GetAllDiscount(GVar.Db, m_bizMode,
                     dealdate, _ccode, _pcode,
                    Convert.ToDouble(this.txtDcRate.Text),
                    qty, price, false, tot_amt, out dcYn, false);

                if (dcYn == true)
                {
                    // The discounted price replaces price and the amounts are recomputed; dc is
                    // still 0 here, so no separate discount is recorded.
                    price = dc1;
                    FnPrice.GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                        _productTax, taxType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                }
                else
                {
                    // A nonzero discount amount is passed to GetAmtVatTot and stored in dc; a zero
                    // keeps the first computation.
                    dc = dc1;
                    if (dc != 0)
                    {
                        FnPrice.GetAmtVatTot(Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero),
                            _productTax, taxType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                    }
                }
            }


            double _prevTotal = (rowDetProd["tot_amt"] == DBNull.Value ? 0 : (double)rowDetProd["tot_amt"]);
            // The credit check only sees the increase: an existing row going from 10000 to 12000
            // adds 2000, while a new row adds its whole total. A DBNull total counts as 0.
            double _addTotal = (isExistingProduct ? tot_amt - _prevTotal : tot_amt);
            if (m_bizMode == BizMode.SALE && CustomersTable.IsOverCreditLimit(m_dtRowCust, (double)m_dtRowCust["cur_baln"], _addTotal) == true)
                return false;

            // These three alarms only inform and never stop input; each compares the final price,
            // after any discounted price, against saleprice, buyprice (only when buy prices may be
            // shown) or baseprice.
            if ((GVar.ConfigDB.OptLowPriceAlarm && m_bizMode == BizMode.SALE) && price < (double)_prodFindedRow["saleprice"])
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본정비가"));
            }

            if ((GVar.ConfigDB.OptLowPriceAlarmBuy && GVar.Auth.IsShowBuyPrice && m_bizMode == BizMode.SALE) && price < (double)_prodFindedRow["buyprice"])
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기본매입가"));
            }

            if ((GVar.ConfigDB.OptLowPriceAlarmBase && m_bizMode == BizMode.SALE) && price < (double)_prodFindedRow["baseprice"])
            {
                MsgBox.ShowInformation(string.Format("입력하신 부품의 단가는 [{0}]보다 낮습니다.", "기준단가"));
            }

            // Every check that can reject has passed by this point, so the row is only modified
            // once input is accepted.
            rowDetProd["pcode"] = _pcode;
            rowDetProd["pcode1"] = _prodFindedRow["code1"];

            if (_isActiveEditor)
                dataGrid2.View.ActiveEditor.EditValue = _prodFindedRow["name"];
            else
                rowDetProd["pname"] = _prodFindedRow["name"];

            rowDetProd["pnorm"] = _prodFindedRow["norm"];
            rowDetProd["tax_yn"] = _prodFindedRow["tax_yn"];

            // A zero-tax slip turns a normal-tax product into a ZERO_TAX row; in every other case
            // the row's tax_type copies the product's tax_yn.
            if (taxType == TaxCalculateType.ZERO_TAX && _productTax == TaxType.NORMAL_TAX)
                rowDetProd["tax_type"] = TaxType.ZERO_TAX;
            else
                rowDetProd["tax_type"] = _prodFindedRow["tax_yn"];
            rowDetProd["pnorm"] = _prodFindedRow["norm"];
            rowDetProd["punit"] = _prodFindedRow["unit"];
            if (!isExistingProduct || GVar.ConfigPC.GetValue("기본수량0_수정", "False") == "True")
                rowDetProd["qty"] = qty;
            rowDetProd["stock_mng_yn"] = _prodFindedRow["stock_mng_yn"];
            rowDetProd["price"] = price;
            rowDetProd["sup_amt"] = sup_amt;
            rowDetProd["vat"] = vat;
            rowDetProd["dc"] = dc;
            rowDetProd["tot_amt"] = tot_amt;
            rowDetProd["buyprice"] = buyprice;

            // A negative quantity moves the row to the configured return storehouse when that
            // option is on and the row is elsewhere. With OptReturnStoreHouseUseNoMsg false the
            // move happens at once; with it true a Yes/No prompt decides.
            if (qty < 0 && GVar.ConfigDB.OptReturnStoreHouseUse && GVar.ConfigDB.OptReturnStoreHouseCode != (int)rowDetProd["scode"])
            {
                if (GVar.ConfigDB.OptReturnStoreHouseUseNoMsg == false ||
                    MsgBox.ShowYesNo("수량이 음수인 자료를 반품창고로 변경하시겠습니까?", "반품창고", true) == MessageBoxResult.Yes)
                {
                    rowDetProd["scode"] = GVar.ConfigDB.OptReturnStoreHouseCode;
                    rowDetProd["sname"] = StoreHousesTable.GetName(GVar.ConfigDB.OptReturnStoreHouseCode.ToString(), GVar.Db);
                }
            }
            rowDetProd["saleprice"] = _prodFindedRow["saleprice"];
            rowDetProd["baseprice"] = _prodFindedRow["baseprice"];
            rowDetProd["molit_work_id"] = _prodFindedRow["molit_work_id"];
            rowDetProd["molit_work_id_name"] = _prodFindedRow["molit_work_id_name"];

            // The first-trade notice needs SALE mode, a nonzero pcode, the '정비시첫거래부품알림' PC setting
            // and m_dbDet.IsFirstSalesProduct to be true.
            if (m_bizMode == BizMode.SALE && _pcode != 0 && GVar.ConfigPC.GetValue("정비시첫거래부품알림", "False") == "True" && m_dbDet.IsFirstSalesProduct(_ccode, _pcode))
            {
                MsgBox.ShowInformation(
                    string.Format("해당 거래처에 처음 거래되는 부품입니다.\n부품명: {0}", _prodFindedRow["name"])
                    + string.Format("※ 이 메시지를 숨기고 싶을 경우 [기초등록]-[환경설정]의 [{0}]탭에 있는 [{1}]의 체크를 해제하세요.", "3-1. 전표", "정비등록시 첫거래 부품일 경우 알림"));
            }

            if (m_cfgForm.GetValue("부품중복알림", "False") == "True")
            {
                if (m_dtTableDetProd.Rows.Count >= 2 && _pcode > 1 && rowDetProd["midx"] != DBNull.Value)
                {
                    int _midx = (int)rowDetProd["midx"];

                    // The select scans the whole detail table and includes this row, so two or
                    // more matches mean at least one other row already has the same pcode.
                    DataRow[] chkRows = m_dtTableDetProd.Select(string.Format("pcode = {0}", _pcode));

                    if (chkRows.Length >= 2)
                    {
                        MsgBox.ShowInformation(string.Format("중복된 부품이 있습니다.\n중복부품: [{0}] {1} {2}",
                            _prodFindedRow["code1"], _prodFindedRow["name"], _prodFindedRow["norm"]));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Called after a detail cell changes, with _fieldName as the edited column. Returns false
        /// when the edit is refused or saving fails, true after a successful save. Reads
        /// DataRowVersion.Original, so the row must hold an Original version, as a row in the Added
        /// state throws on that read.
        /// </summary>
        private bool UpdateDetailProd(DataRow _dtRow, string _fieldName, int _listindex)
        {
            if (!GVar.Auth.CheckAuth("SaleSaveUC", this.m_bizMode.ToString(), AuthorityType.EDIT, false, true, true))
                return false;

            DataRow rowMst = null;

            // Logging is skipped for rows without midx and for rows whose master IsNewMaster
            // reports as new.
            if (_dtRow["midx"] != DBNull.Value)
            {
                rowMst = m_dtTableMst.Rows.Find(_dtRow["midx"]);
                m_dbDetProd.IsSkipLog = this.IsNewMaster((int)_dtRow["midx"]);
            }
            else
            {
                m_dbDetProd.IsSkipLog = true;
            }

            //메시지 박스 관련 여부 뷰 삭제
            if (m_dbDetProd.IsSkipLog && this.IsMdiActiveYn == true)
            {
                // When both flags are set, logging is turned back on and IsMdiActiveYn is cleared,
                // so this applies only to this one update.
                m_dbDetProd.IsSkipLog = false;
                this.IsMdiActiveYn = false;
            }

            // Rows with a taxno value cannot be edited at all.
            if (_dtRow["taxno"] != DBNull.Value)
            {
                MsgBox.ShowInformation("(세금)계산서가 발행된 건은 수정을 할 수 없습니다.");
                return false;
            }

            int pcodeOrignial = (int)_dtRow["pcode", DataRowVersion.Original];
            double totAmtOrignial = (double)_dtRow["tot_amt", DataRowVersion.Original];
            double supAmtOrignial = (double)_dtRow["sup_amt", DataRowVersion.Original];
            double qtyOrignial = (double)_dtRow["qty", DataRowVersion.Original];
            double qty = (double)_dtRow["qty"];
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;

            switch (_fieldName)
            {
                case "qty":
                    this.m_ListLimitQtyCheckResult.Clear();
                    // IsCheckQtyInputLimit returns a list whose item 0 parses as a boolean result
                    // and item 1 holds the message shown on failure.
                    this.m_ListLimitQtyCheckResult = GMod.IsCheckQtyInputLimit(qty);
                    if (!(Boolean.Parse(this.m_ListLimitQtyCheckResult[0])))
                    {
                        MsgBox.ShowError(this.m_ListLimitQtyCheckResult[1]);
                        return false;
                    }
                    CellValueChanged_QtyOrPrice(_dtRow, _fieldName);

                    break;

                case "price":
                // With a zero-tax slip, normal-tax rows become ZERO_TAX; otherwise a ZERO_TAX row
                // goes back to the product's tax_yn unless the product itself is zero-tax. Amounts
                // are then recomputed with the new tax type.
                case "c.vattype":
                    {
                        TaxType rowTaxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                        TaxType productTaxType = (TaxType)Convert.ToSByte(_dtRow["tax_yn"]);
                        if (cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX)
                        {
                            if (rowTaxType == TaxType.NORMAL_TAX)  // 기본
                                _dtRow["tax_type"] = TaxType.ZERO_TAX;
                        }
                        else
                        {
                            if (rowTaxType == TaxType.ZERO_TAX && productTaxType != TaxType.ZERO_TAX)
                                _dtRow["tax_type"] = productTaxType;
                        }
                        CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                        break;
                    }
                // Amounts are recomputed only when the old value was ZERO_TAX or the new one is
                // NORMAL_TAX; any other change keeps the current amounts.
                case "tax_type":
                    {
                        //과세설정에 대해 기본<->영세 체크해서 금액 재계산하도록
                        sbyte taxTypeOriginal = Convert.ToSByte(_dtRow["tax_type", DataRowVersion.Original]);
                        TaxType taxType = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                        bool isCellValueChanged = false;
                        if (taxTypeOriginal == (int)TaxType.ZERO_TAX)
                            isCellValueChanged = true;
                        else if (taxType == TaxType.NORMAL_TAX)
                            isCellValueChanged = true;

                        if (isCellValueChanged == false)
                            break;

                        CellValueChanged_QtyOrPrice(_dtRow, _fieldName);
                        break;
                    }
                // A false from a handler returns before saving; the row still holds the user's
                // typed value at that point.
                case "sup_amt":
                    if (CellValueChanged_Amount(_dtRow) == false)
                        return false;

                    break;

                case "vat":
                    if (CellValueChanged_Vat(_dtRow) == false)
                        return false;

                    break;

                case "dc":
                    if (this.CellValueChanged_DC(_dtRow) == false)
                        return false;
                    break;
                case "tot_amt":
                    if (CellValueChanged_Total(_dtRow) == false)
                        return false;
                    break;
                case "pnorm":
                    // This may replace the product on the row through InputProduct; the returned
                    // value is ignored.
                    this.CellValueChanged_Norm(_dtRow, _listindex);
                    break;
            }

            // Deltas are measured against the Original values: a tot_amt going from 5000 to 5500
            // gives addTotalAmt 500, which is what the credit check sees.
            double addTotalAmt = (double)_dtRow["tot_amt"] - totAmtOrignial;
            double addSupAmt = (double)_dtRow["sup_amt"] - supAmtOrignial;
            double addQty = qty - qtyOrignial;

            double qtyUnPaid = (double)m_dtRowCust["cur_baln"];
            // Name edits skip the credit check; other fields check it only in SALE mode.
            if (_fieldName != "pname" && m_bizMode == BizMode.SALE && CustomersTable.IsOverCreditLimit(m_dtRowCust, qtyUnPaid, addTotalAmt) == true)
                return false;

            if (addQty != 0) // 수량 변경
            {

                // This repeats the return storehouse rule from InputProduct, here only in SALE
                // mode and only when the quantity changed and is negative.
                if (m_bizMode == BizMode.SALE && qty != qtyOrignial && qty < 0 &&
                    GVar.ConfigDB.OptReturnStoreHouseUse &&
                    GVar.ConfigDB.OptReturnStoreHouseCode != (int)_dtRow["scode"])
                {
                    if (GVar.ConfigDB.OptReturnStoreHouseUseNoMsg == false ||
                        MsgBox.ShowYesNo("수량이 음수인 자료를 반품창고로 변경하시겠습니까?", "반품창고", true) == MessageBoxResult.Yes)
                    {
                        _dtRow["scode"] = GVar.ConfigDB.OptReturnStoreHouseCode;
                        _dtRow["sname"] = StoreHousesTable.GetName(GVar.ConfigDB.OptReturnStoreHouseCode.ToString(), GVar.Db);
                    }
                }
            }

            // The validator's own message is shown when present, with a generic text as fallback.
            if (m_dbDetProd.IsValidInput(SaveMode.EDIT, _dtRow) == false)
            {
                if (m_dbDetProd.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbDetProd.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return false;
            }

            // rowMst is null when the row has no midx.
            if (m_dbDetProd.UpdateRow(_dtRow, rowMst, true, DataInputPath.BASIC) == false)
                return false;

            // Slip sums are refreshed by clicking btnRefreshSum, and only when total, supply
            // amount or quantity actually changed.
            if (addTotalAmt != 0 || addSupAmt != 0 || addQty != 0)
                ControlsUtil.PerformClick(this.btnRefreshSum);

            return true;
        }

        /// <summary>
        /// switch문으로 해결 불가해서 따로 메서드 생성
        /// </summary>
        private bool CellValueChanged_QtyOrPrice(DataRow _dtRow, String _columnName)
        {
            // Recomputes sup_amt, vat, dc and tot_amt from the row's qty, price and tax_type and
            // always returns true. A zero price writes zeros to all four. The customer code comes
            // from m_dtRowCust, not from the master row.
            int ocode = GVar.LoginUser.OfficeCode;
            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;
            double dc = 0;
            DateTime dealdate = (DateTime)m_dtTableMst.Rows[0]["dealdate"];
            double price = (double)_dtRow["price"];

            if (price != 0)
            {
                int _ccode = (int)m_dtRowCust["code"];
                int _pcode = (int)_dtRow["pcode"];
                double _qty = (double)_dtRow["qty"];
                double temp_sup_amt = 0;
                // Same rounding as InputProduct: qty × price rounded to OptAmtDecNum decimals,
                // midpoints away from zero.
                temp_sup_amt = Math.Round(_qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                TaxType _rowTax = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxType = (TaxCalculateType)cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot(temp_sup_amt, _rowTax, taxType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);

                // 할인금액 계산
                bool dcYn;
                double dc1 = FnPrice.GetAllDiscount(GVar.Db, m_bizMode,
                    dealdate, _ccode, _pcode,
                    Convert.ToDouble(this.txtDcRate.Text),
                    _qty, price, false, tot_amt, out dcYn, false);

                if (dcYn == true)
                {
                    string _strMsg = "할인금액이 존재합니다. 할인 적용하시겠습니까?";

                    // A discounted unit price is applied only when price was edited, it is
                    // positive and the user answers Yes; for quantity or tax edits it is ignored
                    // and the typed price stands.
                    if (_columnName == "price")
                    {
                        if (dc1 > 0)
                        {
                            if (MsgBox.ShowYesNo(_strMsg, "할인적용", false) == MessageBoxResult.Yes)
                            {
                                price = dc1;
                                temp_sup_amt = Math.Round(_qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
                                // The recalculation after accepting the discount passes
                                // BizMode.BOTH rather than m_bizMode.
                                FnPrice.GetAmtVatTot(temp_sup_amt, _rowTax, taxType, out sup_amt, out vat, out tot_amt, 0, BizMode.BOTH);
                                _dtRow["price"] = price;
                            }
                        }
                    }
                }
                else
                {
                    // A discount amount is stored in dc and passed into the recalculation.
                    dc = dc1;
                    if (dc != 0)
                    {
                        FnPrice.GetAmtVatTot(temp_sup_amt, _rowTax, taxType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);
                    }
                }
            }

            // All four columns are written even when price is 0, which resets them to 0.
            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["dc"] = dc;
            _dtRow["tot_amt"] = tot_amt;

            return true;
        }

        /// <summary>
        /// Handles a direct supply-amount edit; refused when the form's '부가세_공급가액잠금' setting is on.
        /// With a zero price, the typed amount is the base from which VAT and total are derived.
        /// With a nonzero price, the typed supply and current VAT are kept and summed, e.g. 10000 +
        /// 1000 gives 11000.
        /// </summary>
        private bool CellValueChanged_Amount(DataRow _dtRow)
        {
            double sup_amt = 0;
            double vat = 0;
            double tot_amt = 0;

            if (m_cfgForm.GetValue("부가세_공급가액잠금", "False") == "True")
            {
                MsgBox.ShowInformation("공급가액은 직접 수정할 수 없습니다.");
                return false;
            }

            if ((double)_dtRow["price"] == 0)
            {
                TaxType _rowTax = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
                TaxCalculateType taxType = (TaxCalculateType)cmbVattype.SelectedIndex;
                FnPrice.GetAmtVatTot((double)_dtRow["sup_amt"], _rowTax, taxType, out sup_amt, out vat, out tot_amt, 0, m_bizMode);

                _dtRow["sup_amt"] = sup_amt;
                _dtRow["vat"] = vat;
                _dtRow["tot_amt"] = tot_amt;
            }
            else
            {
                // In SALE mode, OptLockAmount blocks direct entry for non-admin users.
                if (m_bizMode == BizMode.SALE && GVar.ConfigDB.OptLockAmount && GVar.LoginUser.IsAdmin == false)
                {
                    MsgBox.ShowInformation("공급가액, 부가세는 직접 입력할 수 없습니다.\n※ 환경설정 > 3-1. 전표 > 공통 설정 > [공급가액, 부가세 직접 입력 차단]에서 설정가능합니다.");
                    return false;
                }

                sup_amt = (double)_dtRow["sup_amt"];
                vat = (double)_dtRow["vat"];
                tot_amt = sup_amt + vat;
                _dtRow["tot_amt"] = tot_amt;
            }

            return true;
        }

        /// <summary>
        /// Handles a discount edit by recomputing amounts from qty × price with the typed dc; the
        /// dc column itself is kept. A zero quantity is refused.
        /// </summary>
        private bool CellValueChanged_DC(DataRow _dtRow)
        {
            TaxType taxTypeBefore = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType taxType = (TaxCalculateType)cmbVattype.SelectedIndex;
            double qty = (double)_dtRow["qty"];
            double price = (double)_dtRow["price"];
            double dc = (double)_dtRow["dc"];

            if (qty == 0)
            {
                MsgBox.ShowInformation("수량이 0인 경우 할인액을 입력할 수 없습니다.");
                return false;
            }

            double sup_amt, vat, tot_amt;

            // Same rounding rule as the other recalculations, so a discount edit and a price edit
            // give matching bases.
            double temp_sup_amt = Math.Round(qty * price, GVar.ConfigDB.OptAmtDecNum, MidpointRounding.AwayFromZero);
            FnPrice.GetAmtVatTot(temp_sup_amt, taxTypeBefore, taxType, out sup_amt, out vat, out tot_amt, dc, m_bizMode);

            _dtRow["sup_amt"] = sup_amt;
            _dtRow["vat"] = vat;
            _dtRow["tot_amt"] = tot_amt;
            return true;
        }

        /// <summary>
        /// Handles a total edit by working price, supply and VAT back from the typed total and
        /// quantity. Refused when the '합계입력잠금' form setting is on or the quantity is 0, since the
        /// price is derived per unit.
        /// </summary>
        private bool CellValueChanged_Total(DataRow _dtRow)
        {
            double qty = (double)_dtRow["qty"];
            double price = 0;
            double supAmt = 0, vatAmt = 0;
            double tot_amt = (double)_dtRow["tot_amt"];
            int pcode = (int)_dtRow["pcode"];

            if (m_cfgForm.GetValue("합계입력잠금", "False") == "True")
            {
                MsgBox.ShowInformation("합계금액은 직접 수정할 수 없습니다.");
                return false;
            }

            if (qty == 0)
            {
                MsgBox.ShowInformation("수량이 0인 경우 합계금액을 입력할 수 없습니다.");
                return false;
            }


            // 할인금액 초기화
            if ((double)_dtRow["dc"] != 0)
                _dtRow["dc"] = 0;


            // Any discount was cleared above, so the typed total is treated as undiscounted.
            TaxType taxTypeBefore = (TaxType)Convert.ToSByte(_dtRow["tax_type"]);
            TaxCalculateType taxType = (TaxCalculateType)cmbVattype.SelectedIndex;

            FnPrice.GetPriceAmtVatByTotal(tot_amt, qty, taxTypeBefore, taxType, out price, out supAmt, out vatAmt);

            _dtRow["price"] = price;
            _dtRow["sup_amt"] = supAmt;
            _dtRow["vat"] = vatAmt;

            // The derived price can become the product's base price, only for pcode above 1, a
            // positive price and the SALE or BUY option that allows it.
            if (pcode > 1 && price > 0)
            {
                if ((m_bizMode == BizMode.SALE && GVar.ConfigDB.OptCngBasicUnit_Sale) || (m_bizMode == BizMode.BUY && GVar.ConfigDB.OptCngBasicUnit_Buy))
                    ProductTable.SaveBasePrice(GVar.Db, price, pcode, m_bizMode);
            }

            return true;
        }

        /// <summary>
        /// Replaces the product when the edited norm together with the row's name resolves to
        /// another pcode. It returns early for pcode 1, blank norm, or a lookup giving 1 or the
        /// same code. Always returns true; InputProduct's result is ignored.
        /// </summary>
        private bool CellValueChanged_Norm(DataRow _dtRow, int _listindex)
        {
            if ((int)_dtRow["pcode"] == 1)
                return true;

            if (String.IsNullOrWhiteSpace(_dtRow["pnorm"].ToString()))
                return true;

            int pcode = ProductTable.GetPCodeByName(_dtRow["pname"].ToString(), _dtRow["pnorm"].ToString(), GVar.Db);
            if (pcode == 1 || pcode == (int)_dtRow["pcode"])
                return true;

            if (this.GetProductFindWindowResult(_dtRow, pcode))
            {
                // The product is re-entered with _isActiveEditor false, so the name is written to
                // the row rather than to the editor.
                InputProduct(_listindex, m_prodFindedTable.Rows[0], false);
            }
            return true;
        }

        private bool GetProductFindWindowResult(DataRow _dtRow, int _pcode)
        {
            // Deal date, office and storehouse are taken from the detail row itself, and the
            // customer from m_dtRowCust.
            DateTime dealdate = (DateTime)_dtRow["dealdate"];
            ProductFindWindow.Params param = new ProductFindWindow.Params(string.Empty)
            {
                Ccode = (int)this.m_dtRowCust["code"],
                BizMode = this.m_bizMode,
                Ocode = (int)_dtRow["ocode"],
                Scode = (int)_dtRow["scode"],
                DealDate = dealdate
            };

            // The window is built only to obtain its select statement and is closed immediately
            // without being shown.
            ProductFindWindow window = new ProductFindWindow(param);
            string sql = window.GetSqlSelect();
            window.Close();

            sql += string.Format(" WHERE a.code = {0}", _pcode);

            // m_prodFindedTable is replaced even when the query returns nothing.
            this.m_prodFindedTable = GVar.Db.GetDataTable(sql, true, false);
            if (m_prodFindedTable != null && m_prodFindedTable.Rows.Count > 0)
            {
                // A qty column defaulting to 0 is added because InputProduct reads qty from the
                // found row; with 0 it may fall back to the last quantity.
                DataColumn _col = new DataColumn("qty", typeof(double));
                _col.DefaultValue = 0;
                m_prodFindedTable.Columns.Add(_col);
                return true;
            }

            MsgBox.ShowInformation(string.Format("부품 정보를 구하는 도중에 오류가 발생했습니다. (부품코드:{0})", _pcode));
            return false;
        }
        private void col_sname_Validate(object sender, GridCellValidationEventArgs e)
        {
            // 입력값이 수정될때마다 실행됨, 이벤트 함수
            StoreHousesFindWindow.Params param = new StoreHousesFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            // The storehouse find window opens with the typed text; a chosen row sets scode and
            // shows the name in the editor.
            DataRow row = TableBase.ShowFindWindow(new StoreHousesTable.DataFind(), param, Window.GetWindow(this));
            if (row != null)
            {
                ((DataRowView)e.Row).Row["scode"] = row["code"];
                dataGrid2.View.ActiveEditor.EditValue = row["name"];
            }
            else
            {
                // On cancel the editor closes, and after an Enter key the focus stays on the same
                // cell.
                this.dataGrid2.View.HideEditor();
                if (this.dataGrid2.IsEnterKeyPressed) dataGrid2.StayCurrentCell(e);
            }
        }

        private void btnDelProd_Click(object sender, RoutedEventArgs e)
        {
            // Master indexes are collected before deletion because the selection no longer holds
            // them afterwards.
            int[] midxes = this.GetMidxsSelectedRows();
            if (midxes == null)
                return;

            if (this.DeleteDetailProd() > 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this, false, 1000);

                foreach (int _midx in midxes)
                {
                    DataRow mstRow = m_dtTableMst.Rows.Find(_midx);
                    // A master that is not new and still has detail lines gets its data_updated
                    // field refreshed; new or missing masters are skipped.
                    if (mstRow != null && IsNewMaster(mstRow) == false)
                    {
                        if (this.GetSeqCount(_midx) > 0)
                        {
                            this.UpdateMaster("data_updated", mstRow);
                        }
                    }
                }
                this.ClearDealListNo();
            }
            // Focus returns to the master grid whether or not anything was deleted.
            this.dataGrid1.View.Focus();
        }

        private void btnRowInsertProd_Click(object sender, RoutedEventArgs e)
        {
            int ocode = GVar.LoginUser.OfficeCode;
            // Row insertion is allowed only when the sort combo is on its first entry.
            if (cmbSort.SelectedIndex != 0)
            {
                MsgBox.ShowInformation(string.Format("정렬 기준이 [{0}]인 경우만 [{1}]이 가능합니다.", "순번", "행삽입"));
                cmbSort.Focus();
                return;
            }
            int listIndex = m_dbDetProd.GetListIndexValidInsertRow(m_dtTableDetProd, dataGrid2, this.tableView2.FocusedRowHandle);
            if (listIndex < 0)
                return;

            DataRow dataRow = ((DataRowView)dataGrid2.GetFocusedRow()).Row;
            if (dataRow["midx"] == DBNull.Value)
                return;

            int midx = (int)dataRow["midx"];
            int seq = (int)dataRow["seq"];
            int subseq = (int)dataRow["subseq"];
            // When IsOneMidx(true) is false the insert position is looked up again; a negative
            // result cancels.
            if (!this.IsOneMidx(true))
            {
                listIndex = m_dbDetProd.GetListIndexValidInsertRow(m_dtTableDetProd, dataGrid2, this.tableView2.FocusedRowHandle);
                if (listIndex < 0)
                    return;
            }


            DataRow rowMst = m_dtTableMst.Rows.Find(midx);
            // The master row must pass CheckEditable before an empty row is inserted.
            if (CheckEditable(rowMst, 0, true, true) == false)
                return;

            if (m_dbDetProd.InsertEmptyRow(midx, seq, listIndex, dataGrid2, new AddNewRowHandler2(this.AddNewRow_Prod), new MjWpfControls.MjDataGrid.IsTabStopColumnDelegate(IsTabStopColumn2)))
            {
                // Both inserted-sequence counters are reset after a successful insert.
                m_InsertedSeq1 = 0;
                m_InsertedSeq2 = 0;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected; otherwise the distinct keys of the selected
        /// master rows.
        /// </summary>
        private int[] GetMidxsSelectedRows()
        {
            if (this.dataGrid1.SelectedItems.Count == 0)
                return null;

            int[] midxes = new int[this.dataGrid1.SelectedItems.Count];
            // Rows with a DBNull key are skipped but the array keeps its full size, so unused
            // slots stay 0: keys 5, null, 5 give [5, 5, 0] and Distinct returns [5, 0].
            int j = -1;
            foreach (DataRowView row in this.dataGrid1.SelectedItems)
            {
                if (row[this.m_dbDet.KeyField] != DBNull.Value)
                {
                    j++;
                    midxes[j] = (int)row[this.m_dbDet.KeyField];
                }
            }
            return midxes.Distinct<int>().ToArray<int>();
        }
    }
}
