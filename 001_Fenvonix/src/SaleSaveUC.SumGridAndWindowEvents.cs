/*
 * Builds new detail rows, decides which grid columns take Tab stops, keeps the four-row totals
 * grid current, and handles the window's focus, key, render, close and tab-activation events for
 * the sale and purchase entry screen. AddNewRow takes the date, office code and midx for a new
 * detail row from a neighbouring row, then RefreshMastColumnsInDetRow copies that master's fields
 * into it. RefreshSumGridAll compares the focused row's midx, date, month and year with the
 * m_oldSum* cache fields and calls RefreshSumGridRow, which queries the database, only for totals
 * rows whose key has changed. When the detail grid's focused row changes, the master panel, the
 * totals and the parts sub-grid are refreshed in that order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;
using Fenvonix.Modules;

using Fenvonix.DbObject;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace Fenvonix
{
    /// <summary>
    /// 전표등록창 (판매 및 구매등록)
    /// </summary>
    public partial class SaleSaveUC : MdiChildCommon
    {

        #region [ 주요 함수 ]



        /// <summary>
        /// Keeps at most one CustomerMemoWindow alive. When none exists, one is created only if
        /// _isShowWindow is true. When one already exists, it is switched to the given customer and
        /// focused whatever _isShowWindow says.
        /// </summary>
        private void RefreshCustomerMemoWindow(bool _isShowWindow, int _ccode, string _cname)
        {
            var existWnd = ControlsUtil.GetExistWindow(typeof(CustomerMemoWindow));
            if (existWnd == null)
            {
                if (_isShowWindow)
                {
                    existWnd = new CustomerMemoWindow(_ccode, _cname);
                    // The memo window is owned by this screen's owner, so WPF closes it with that
                    // window and keeps it above it.
                    existWnd.Owner = this.Owner;
                    existWnd.Show();
                }

                // When no memo window exists and showing was not requested, the call does nothing.
                return;
            }

            // 이미 메모창이 있는 경우, 거래처 변경 후 다시 읽기
            ((CustomerMemoWindow)existWnd).ChangeCustomer(_ccode, _cname);
            existWnd.Focus();
        }



        /// <summary>
        /// Keeps the month button caption and the date picker in step. For example, 2024-03-15
        /// shows as "2024-03".
        /// </summary>
        private void ChangeDealdateValue(DateTime _dealDate)
        {
            this.btnDate.Content = _dealDate.ToString("yyyy-MM");
            // Tag holds "R" only while DateTime is being assigned and is reset to null afterwards,
            // so code that reads the Tag during the change can tell this assignment apart from
            // user input.
            this.dtpDate.Tag = "R";
            this.dtpDate.DateTime = _dealDate;
            this.dtpDate.Tag = null;
        }



        /// <summary>
        /// Returns a detail row placed at _insertPos, or wherever GetNewRow puts it for the default
        /// -1. Most of its fields are copied from a neighbouring row so the new line joins that
        /// row's slip where possible. Sorting is cleared first, so the row stays at the position
        /// where it was inserted.
        /// </summary>
        private DataRow AddNewRow(int _insertPos = -1)
        {
            // 날짜 칼럼 정렬 끄기 (정렬되면 신규 등록시에 위치가 바뀜)
            this.dataGrid1.SortInfo.ClearSorting();

            // 신규 거래내역 생성
            var newRow = m_dbDet.GetNewRow(m_dtTableDet, _insertPos);
            // The position found after insertion decides which neighbour is used as the copy
            // source.
            int newRowIndex = m_dtTableDet.Rows.IndexOf(newRow);   // 새로 만들어진 행의 위치

            // 신규 거래내역의 날짜, 마스터코드, 거래처코드 잡기
            DataRow copyDataRow;
            // The table holding only the new row means there is nothing to copy. A new row at
            // index 0 copies the row below it, and any other new row copies the row above. For
            // example, a new row at index 3 copies row 2.
            if (m_dtTableDet.Rows.Count <= 1)
                copyDataRow = null;
            else if (newRowIndex == 0)
                copyDataRow = m_dtTableDet.Rows[newRowIndex + 1];
            else
                copyDataRow = m_dtTableDet.Rows[newRowIndex - 1];

            // The customer code always comes from the screen's current m_ccode, and the car code
            // is filled only in SALE mode.
            newRow["ccode"] = m_ccode;
            if (m_bizMode == BizMode.SALE)
                newRow["car_code"] = this.fbCustomerCar.GetCodeToInt();

            DateTime newDate;
            DateTime date1 = GetDate1();
            // For date kind 0, the date comes from the neighbour or from m_sPrevDate. Any other
            // kind uses date1 as it is.
            if (this.cmbDateKind.SelectedIndex == 0)
            {
                // When the neighbour belongs to the master last refreshed (m_iLastRefreshMidx),
                // the new row takes that neighbour's exact dealdate.
                if (m_iLastRefreshMidx > 0 && copyDataRow != null && copyDataRow["midx"] != DBNull.Value && (int)copyDataRow["midx"] == m_iLastRefreshMidx)
                // 명시적으로 새로 만든 거래명세서 바깥에 있는 경우, 이전 거래의 날짜를 복사
                {
                    newDate = (DateTime)copyDataRow["dealdate"];
                }
                else if (date1.Year == m_sPrevDate.Year && date1.Month == m_sPrevDate.Month)
                // 이전 거래의 날짜와 같은 월인 경우, 이전 날짜 그대로 사용
                {
                    newDate = m_sPrevDate;
                }
                else
                {
                    // 이전 거래의 날짜의 일자를 유지하고, 월은 현재 날짜쪽 월을 사용
                    int lastDayOfMonth = DateTimeUtil.LastDayOfMonth(date1).Day;
                    // The day of m_sPrevDate is kept but clamped to the length of date1's month.
                    // For example, a previous date of Jan 31 with date1 in February 2023 gives
                    // 2023-02-28, and Jan 15 gives 2023-02-15.
                    if (m_sPrevDate.Day <= lastDayOfMonth)
                        newDate = new DateTime(date1.Year, date1.Month, m_sPrevDate.Day);
                    else
                        newDate = new DateTime(date1.Year, date1.Month, lastDayOfMonth);
                }
            }
            else
            {
                newDate = date1;
            }
            // With multi-product selection on and date kind 1, the neighbour's dealdate replaces
            // newDate whenever the calendar day differs. Only year, month and day are compared, so
            // a difference in time alone keeps newDate.
            if (m_bIsCheckMultiSelectProduct && this.cmbDateKind.SelectedIndex == 1)
            {
                if (copyDataRow != null)
                {
                    DateTime sTemp = (DateTime)copyDataRow["dealdate"];
                    if (sTemp.Year != newDate.Year || sTemp.Month != newDate.Month || sTemp.Day != newDate.Day)
                        newDate = sTemp;
                }
            }

            // The "_신규등록" text in the two *_real columns marks the row as newly entered.
            newRow["dealdate"] = newDate;
            newRow["dealdate_real"] = "_신규등록";
            newRow["midx_real"] = "_신규등록";
            // With no neighbour, ocode is the login office unless a customer row exists with
            // custshare false, in which case the customer's own ocode is used.
            if (copyDataRow == null)
            {
                if (m_dtRowCust == null || (bool)m_dtRowCust["custshare"])
                {
                    newRow["ocode"] = GVar.LoginUser.OfficeCode;
                }
                else
                {
                    newRow["ocode"] = (int)m_dtRowCust["ocode"];
                }
            }
            else
            {
                // 마스터 관련 여러가지 컬럼 잡아주기
                {
                    // With a neighbour, ocode is always the login user's office.
                    newRow["ocode"] = GVar.LoginUser.OfficeCode;
                    // A neighbour whose receipt_yn is set forces a different midx unless the form
                    // setting "명세서발행후전표번호유지" is exactly "True".
                    bool hasToMakeNewMidx = (bool)copyDataRow["receipt_yn"] && m_cfgForm.GetValue("명세서발행후전표번호유지", "False") != "True";
                    // DateTime.Equals compares full ticks, so the new row shares the neighbour's
                    // midx only when date and time match, the ocode is the same and no new midx is
                    // forced.
                    if (DateTime.Equals((DateTime)newRow["dealdate"], (DateTime)copyDataRow["dealdate"])
                        && (int)newRow["ocode"] == (int)copyDataRow["ocode"] && !hasToMakeNewMidx)   // 이전행과 같은 전표에 들어가는 경우
                    {
                        newRow["midx"] = copyDataRow["midx"];
                    }
                    else                                                                    // 이전행과 같은 전표에 들어가지 않는 경우
                    {
                        // 해당 날짜, 거래처에 없는 midx 생성
                        // 현재 전표에 있는 midx는 기억하지 않아도 공유하니까 괜찮음
                        var filter = string.Format("dealdate = '{0}' AND ocode = {1} AND receipt_yn = 0",
                            newRow["dealdate"], newRow["ocode"]);
                        // Takes the highest midx among open rows (receipt_yn 0) with the same date
                        // and ocode, looking first in the detail table and then in the master
                        // table. For example, matching detail rows with midx 12 and 15 give 15. If
                        // neither table has a match, midx stays DBNull.
                        var maxMidx = m_dtTableDet.Compute("MAX(midx)", filter);
                        if (maxMidx == DBNull.Value)
                            maxMidx = m_dtTableMst.Compute("MAX(midx)", filter);
                        newRow["midx"] = maxMidx;
                    }
                    // Master-side columns are copied only when a midx was assigned, because
                    // RefreshMastColumnsInDetRow needs a key to look up.
                    if (newRow["midx"] != DBNull.Value)
                        RefreshMastColumnsInDetRow(newRow, (int)newRow["midx"]);
                }
            }
            // Amounts start as DBNull rather than 0, so an untouched row carries no values.
            newRow["price"] = DBNull.Value;
            newRow["sup_amt"] = DBNull.Value;
            newRow["vat"] = DBNull.Value;
            newRow["dc"] = DBNull.Value;
            newRow["tot_amt"] = DBNull.Value;
            newRow["input_type"] = DataInputPath.BASIC;

            // The person in charge, creator and updater all start as the logged-in user.
            newRow["charge_code"] = GVar.LoginUser.UserCode;
            newRow["charge_name"] = GVar.LoginUser.UserName;
            newRow["data_creator"] = GVar.LoginUser.UserCode;
            newRow["data_updater"] = GVar.LoginUser.UserCode;

            // slip_type is copied from the neighbour when the form setting "전표등록시구분값유지" is "True"
            // (the default), and set to byte 0 otherwise. With no neighbour, it keeps whatever
            // GetNewRow gave it.
            if (copyDataRow != null)
            {
                if (m_cfgForm.GetValue("전표등록시구분값유지", "True") == "True")
                    newRow["slip_type"] = copyDataRow["slip_type"];
                else
                    newRow["slip_type"] = (byte)0;
            }

            return newRow;
        }



        /// <summary>
        /// Det행의 Mst측 컬럼 갱신 (midx을 지정되어 있어야 함)
        /// </summary>
        private void RefreshMastColumnsInDetRow(DataRow _dtRowDet, int _midx, bool _isKeepGcode = false)
        {
            // Looks up the master by primary key in m_dtTableMst. If it is not there, the detail
            // row is left unchanged.
            var dtRowMast = m_dtTableMst.Rows.Find(_midx);
            if (dtRowMast == null)
                return;

            _dtRowDet["dealseq"] = dtRowMast["dealseq"];
            _dtRowDet["dealnum"] = dtRowMast["dealnum"];
            _dtRowDet["receipt_yn"] = dtRowMast["receipt_yn"];
            _dtRowDet["receipt_date"] = dtRowMast["receipt_date"];
        }



        /// <summary>
        /// Tab-stop rule for the main detail grid. With no m_gridTabStops list every column is a
        /// stop, and otherwise only listed columns are. When the setting "(구)정비검색창사용" is true or
        /// m_bTabCheck is set, "vat" is also skipped for a zero-tax or no-tax VAT type, or when the
        /// focused row has no tax_type, a tax_type other than NORMAL_TAX, or a null or zero
        /// sup_amt.
        /// </summary>
        private bool IsTabStopColumn(string _fieldName)
        {
            if (m_gridTabStops == null)
                return true;

            bool ret = m_gridTabStops.Contains(_fieldName);

            if (ret)
            {
                // 차명세부품검색창 사용 로직 추가
                if (bool.Parse(GVar.ConfigPC.GetValue("(구)정비검색창사용", "False")) || m_bTabCheck == true)
                {
                    if (_fieldName == "vat")
                    {
                        if (this.cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || this.cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)
                        {
                            ret = false;
                        }
                        else
                        {
                            var _drv = (DataRowView)dataGrid1.GetFocusedRow();
                            // A null sup_amt counts as 0 here, so it also removes the vat stop.
                            double _sup_amt = (_drv["sup_amt"] == DBNull.Value) ? 0 : (double)_drv["sup_amt"];

                            if(_drv["tax_type"] == DBNull.Value ||
                                Convert.ToSByte(_drv["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX) || _sup_amt == 0)
                                ret = false;
                        }
                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// Same rules as IsTabStopColumn, but it uses the m_gridTabStops2 list and the setting
        /// "(구)부품검색창사용". It still reads tax_type and sup_amt from the focused row of dataGrid1.
        /// </summary>
        private bool IsTabStopColumn2(string _fieldName)
        {
            if (m_gridTabStops2 == null)
                return true;

            bool ret = m_gridTabStops2.Contains(_fieldName);

            if (ret)
            {
                // 차명세부품검색창 사용 로직 추가
                if (bool.Parse(GVar.ConfigPC.GetValue("(구)부품검색창사용", "False")) || m_bTabCheck == true)
                {
                    if (_fieldName == "vat")
                    {
                        if (this.cmbVattype.SelectedIndex == (int)TaxCalculateType.ZERO_TAX || this.cmbVattype.SelectedIndex == (int)TaxCalculateType.NO_TAX)
                        {
                            ret = false;
                        }
                        else
                        {
                            var _drv = (DataRowView)dataGrid1.GetFocusedRow();
                            double _sup_amt = (_drv["sup_amt"] == DBNull.Value) ? 0 : (double)_drv["sup_amt"];

                            if (_drv["tax_type"] == DBNull.Value ||
                                Convert.ToSByte(_drv["tax_type"]) != Convert.ToSByte(TaxType.NORMAL_TAX) || _sup_amt == 0)
                                ret = false;
                        }
                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// 합계 그리드 변경
        /// </summary>
        private int m_oldSumCCode;
        /// <summary>
        /// Together with m_oldSumCCode, these cache the keys each totals row was last filled for
        /// (slip midx, day, month, year). A row is queried again only when its key or the customer
        /// differs. Clearing a row resets its key to 0 or MinValue so the next match reloads it.
        /// </summary>
        private int m_oldSumMidx;
        private DateTime m_oldSumDate;
        private DateTime m_oldSumMonth;
        private int m_oldSumYear;

        /// <summary>
        /// Updates the four totals rows (0 slip, 1 day, 2 month, 3 year) for the current customer.
        /// It skips every row whose cached key still matches unless _isForceSum first clears them
        /// all. With no customer (m_ccode 0) and "전체거래처집계생략" set to "True" (the default), all rows
        /// are cleared instead.
        /// </summary>
        public void RefreshSumGridAll(bool _isForceSum, bool _bSumSale, bool _bSumRecv)
        {
            int sumCCode = m_ccode;
            if (sumCCode == 0 && m_cfgForm.GetValue("전체거래처집계생략", "True") == "True")
            {
                ClearSumGridAll();
                return;
            }

            if (_isForceSum == true)
            {
                ClearSumGridAll();
            }

            // Visibility by cmbHideSumType index: index 0 shows all four rows, 3 shows slip, day
            // and month, 2 shows slip and day, and 1 hides every row.
            var hsum = this.cmbHideSumType;
            DateTime date1;
            DateTime date2;
            int sumMidx = 0;

            // date2 comes from the period selector and drives the month and year rows. date1
            // drives the day row.
            date2 = GetDate1();
            // Before rows are loaded, or with just one row, date kind 0 uses today only when the
            // selected month is the current month, and MinValue otherwise, which leaves the day
            // row cleared. Other kinds use the picker's date. Resetting m_oldSumMonth forces the
            // month row to reload.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                // 그리드 조회 전 또는 판매입력기본창인 경우 기본 날짜 잡기
                if (cmbDateKind.SelectedIndex == 0)
                {
                    if (date2.Year == DateTime.Today.Year
                     && date2.Month == DateTime.Today.Month)
                    {
                        date1 = DateTime.Today;
                    }
                    else
                    {
                        date1 = DateTime.MinValue;
                    }
                }
                else
                {
                    date1 = dtpDate.DateTime;
                }
                m_oldSumMonth = DateTime.MinValue;
            }
            else
            {
                // 선택행 기준으로 날짜 잡기
                var dtRowView = (DataRowView)dataGrid1.GetFocusedRow();
                // Without a focused row, the method returns without touching any totals row or
                // cache.
                if (dtRowView == null)
                    return;
                // 집계잡기
                date1 = (DateTime)dtRowView["dealdate"];
                if (dtRowView["midx"] != DBNull.Value)
                    sumMidx = (int)dtRowView["midx"];
            }

            // #0 : midx 집계
            var rowSeq = 0;
            // The slip row reloads when the focused midx is set and differs from the cache. A
            // hidden slip row or a negative midx clears it instead.
            if (sumMidx != 0 && (sumMidx != this.m_oldSumMidx))
            {
                if (hsum.SelectedIndex != 1 && sumMidx > 0)
                {
                    RefreshSumGridRow(rowSeq, sumCCode, date1, sumMidx, _bSumSale, _bSumRecv);
                    this.m_oldSumMidx = (int)sumMidx;
                }
                else
                {
                    ClearSumGridRow(rowSeq);
                    this.m_oldSumMidx = 0;
                }
            }
            else if ((hsum.SelectedIndex == 1) && (m_oldSumMidx > 0) || sumMidx == 0)
            {
                ClearSumGridRow(rowSeq);
                this.m_oldSumMidx = 0;
            }

            // #1 : 일 단위 집계
            rowSeq++;
            // m_oldSumCCode is updated only at the end of the method, so a customer change reloads
            // all four rows in one call.
            if ((sumCCode != m_oldSumCCode) || (date1 != m_oldSumDate))
            {
                // A MinValue date1 (month not current) clears the day row even when it is not
                // hidden.
                if (hsum.SelectedIndex != 1 && date1 > DateTime.MinValue)
                {
                    RefreshSumGridRow(rowSeq, sumCCode, date1, sumMidx, _bSumSale, _bSumRecv);
                    this.m_oldSumDate = date1;
                }
                else
                {
                    ClearSumGridRow(rowSeq);
                    this.m_oldSumDate = DateTime.MinValue;
                }
            }
            else if ((hsum.SelectedIndex == 1) && (m_oldSumDate > DateTime.MinValue))
            {
                ClearSumGridRow(rowSeq);
                this.m_oldSumDate = DateTime.MinValue;
            }

            // #2 : 월 단위 집계
            rowSeq++;
            // Only year and month are compared, so moving to another day of the same month keeps
            // the month row.
            if ((sumCCode != m_oldSumCCode)
                || (date2.Year != m_oldSumMonth.Year) || (date2.Month != m_oldSumMonth.Month))
            {
                if ((hsum.SelectedIndex == 0) || (hsum.SelectedIndex == 3))
                {
                    RefreshSumGridRow(rowSeq, sumCCode, date2, sumMidx, _bSumSale, _bSumRecv);
                    this.m_oldSumMonth = date2;
                }
                else
                {
                    ClearSumGridRow(rowSeq);
                    this.m_oldSumMonth = DateTime.MinValue;
                }
            }
            else if ((hsum.SelectedIndex != 0 && hsum.SelectedIndex != 3) && (m_oldSumMonth > DateTime.MinValue))
            {
                ClearSumGridRow(rowSeq);
                this.m_oldSumMonth = DateTime.MinValue;
            }

            // #3 : 년 단위 집계
            rowSeq++;
            if ((sumCCode != m_oldSumCCode)
                || (date2.Year != this.m_oldSumYear))
            {
                if (hsum.SelectedIndex == 0)
                {
                    RefreshSumGridRow(rowSeq, sumCCode, date2, sumMidx, _bSumSale, _bSumRecv);
                    this.m_oldSumYear = date2.Year;
                }
                else
                {
                    ClearSumGridRow(rowSeq);
                    m_oldSumYear = 0;
                }
            }
            else if ((hsum.SelectedIndex != 0) && (m_oldSumYear > 0))
            {
                ClearSumGridRow(rowSeq);
                this.m_oldSumYear = 0;
            }

            // Stored last, after every row has compared against the previous customer.
            m_oldSumCCode = m_ccode;
        }


        /// <summary>
        /// 거래합계 특정행의 값을 조회해서 그리드에 채움
        /// </summary>
        /// <param name="_rowidx">0:해당 전표의 합계, 1:해당 일의 합계, 2:해당 월의 합계, 3:해당 년의 합계</param>
        private void RefreshSumGridRow(int _rowidx, int _customerCode, DateTime _date, int _midx, bool _bSumSale, bool _bSumRecv)
        {
            // Fills one row of m_dtTableSum. Sale totals add up two grouped queries: detail lines
            // joined to fix_preset_m, and the same lines joined to sale_d_prod. Receipt totals
            // come from a single aggregate over PAY_TABLE_NAME. Each part runs only when its flag
            // is set and leaves the other part's columns unchanged.
            string field;
            DataRow dtRow;
            System.Text.StringBuilder strQry = new System.Text.StringBuilder();

            if (_bSumSale)
            {
                string[] targetColumns = { "sum_sup", "sum_vat", "sum_dc", "sum_tot" };
                strQry.Append("SELECT tax_type, SUM(d.sup_amt) AS sum_sup, SUM(d.vat) AS sum_vat, SUM(d.dc) AS sum_dc, SUM(d.tot_amt) AS sum_tot");
                strQry.AppendFormat(" FROM {0} AS m", MST_TABLE_NAME);
                strQry.AppendFormat(" INNER JOIN {0} AS d ON m.midx = d.midx", DET_TABLE_NAME);
                strQry.Append(" INNER JOIN fix_preset_m AS fm ON d.fcode = fm.code");
                // A positive customer code limits the query to that customer, and anything else
                // limits it to the login office.
                if (_customerCode > 0) // 특정 거래처기준 조회
                    strQry.AppendFormat(" WHERE m.ccode = {0}", _customerCode);
                else
                    strQry.AppendFormat(" WHERE m.ocode = {0}", GVar.LoginUser.OfficeCode);
                // Period filter per row. Row 3 uses literal month and day text, so 2024-06-15
                // gives 2024-01-01 to 2024-12-31. An index outside 0 to 3 adds no period filter.
                switch (_rowidx)
                {
                    case 0: strQry.AppendFormat(" AND m.midx = {0}", _midx); break;
                    case 1: strQry.AppendFormat(" AND m.dealdate = '{0}'", DateTimeUtil.GetDate(_date)); break;
                    case 2: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", DateTimeUtil.FirstDayOfMonthToString(_date), DateTimeUtil.LastDayOfMonthToString(_date)); break;
                    case 3: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.ToString("yyyy-01-01"), _date.ToString("yyyy-12-31")); break;
                }
                strQry.Append(" GROUP BY tax_type");

                // 정비품목의 판매집계
                DataTable dtRes1 = GVar.Db.GetDataTable(strQry.ToString());

                // sale_d_prod 포함 조회
                strQry.Clear();
                strQry.Append("SELECT dp.tax_type, SUM(dp.sup_amt) AS sum_sup, SUM(dp.vat) AS sum_vat, SUM(dp.dc) AS sum_dc, SUM(dp.tot_amt) AS sum_tot");
                strQry.AppendFormat(" FROM {0} AS m", MST_TABLE_NAME);
                strQry.AppendFormat(" INNER JOIN {0} AS d ON m.midx = d.midx", DET_TABLE_NAME);
                strQry.Append(" INNER JOIN sale_d_prod AS dp ON d.midx = dp.midx AND d.seq = dp.seq");
                strQry.Append(" INNER JOIN fix_preset_m AS fm ON d.fcode = fm.code");
                if (_customerCode > 0) // 특정 거래처기준 조회
                    strQry.AppendFormat(" WHERE m.ccode = {0}", _customerCode);
                else
                    strQry.AppendFormat(" WHERE m.ocode = {0}", GVar.LoginUser.OfficeCode);
                switch (_rowidx)
                {
                    case 0: strQry.AppendFormat(" AND m.midx = {0}", _midx); break;
                    case 1: strQry.AppendFormat(" AND m.dealdate = '{0}'", DateTimeUtil.GetDate(_date)); break;
                    case 2: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", DateTimeUtil.FirstDayOfMonthToString(_date), DateTimeUtil.LastDayOfMonthToString(_date)); break;
                    case 3: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.ToString("yyyy-01-01"), _date.ToString("yyyy-12-31")); break;
                }
                strQry.Append(" GROUP BY dp.tax_type");
                DataTable dtRes2 = GVar.Db.GetDataTable(strQry.ToString());

                // 합계 그리드 행 클리어
                for (int c = 0; c < targetColumns.Length; c++)
                {
                    field = targetColumns[c];
                    // The row is zeroed before both result sets are added, so rerunning it does
                    // not double the values.
                    m_dtTableSum.Rows[_rowidx][field] = 0;
                }
                m_dtTableSum.Rows[_rowidx]["sum_tot2"] = 0;
                m_dtTableSum.Rows[_rowidx]["sum_tot3"] = 0;
                // 합계 그리드 행 누적

                // 정비,부품 합계행 더하기
                foreach (DataRow dtItemRow in dtRes1.Rows)
                {
                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        field = targetColumns[i];
                        if (dtItemRow[field] != DBNull.Value)
                            m_dtTableSum.Rows[_rowidx][field] = (double)m_dtTableSum.Rows[_rowidx][field] + Convert.ToDouble(dtItemRow[field]);
                    }
                    // sum_tot3 collects the totals of tax_type 0 groups from both queries, while
                    // the DBNull sums are skipped above.
                    if (Convert.ToSByte(dtItemRow["tax_type"]) == 0)
                    {
                        if (dtItemRow["sum_tot"] != DBNull.Value) m_dtTableSum.Rows[_rowidx]["sum_tot3"] = (double)m_dtTableSum.Rows[_rowidx]["sum_tot3"] + (double)dtItemRow["sum_tot"];
                    }
                }
                dtRes1.Dispose();
                foreach (DataRow dtItemRow in dtRes2.Rows)
                {
                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        field = targetColumns[i];
                        if (dtItemRow[field] != DBNull.Value)
                            m_dtTableSum.Rows[_rowidx][field] = (double)m_dtTableSum.Rows[_rowidx][field] + Convert.ToDouble(dtItemRow[field]);
                    }
                    if (Convert.ToSByte(dtItemRow["tax_type"]) == 0)
                    {
                        if (dtItemRow["sum_tot"] != DBNull.Value) m_dtTableSum.Rows[_rowidx]["sum_tot3"] = (double)m_dtTableSum.Rows[_rowidx]["sum_tot3"] + (double)dtItemRow["sum_tot"];
                    }
                }
                dtRes2.Dispose();

                // 0원 매출건 합계
                m_dtTableSum.Rows[_rowidx]["sum_tot2"] = (double)m_dtTableSum.Rows[_rowidx]["sum_tot"] - (double)m_dtTableSum.Rows[_rowidx]["sum_tot3"];
            }

            if (_bSumRecv)
            {
                strQry.Clear();
                strQry.Append("SELECT SUM(m.amount) AS sum_recv, SUM(m.dc) AS sum_recvdc, SUM(m.total) AS sum_recvtot");
                strQry.Append(", SUM(CASE WHEN m.dealtype = 0 THEN m.amount ELSE 0 END) AS sum_recv_cash");
                strQry.Append(", SUM(CASE WHEN m.dealtype = 1 THEN m.amount ELSE 0 END) AS sum_recv_card");
                strQry.Append(", SUM(CASE WHEN m.dealtype = 2 THEN m.amount ELSE 0 END) AS sum_recv_bankbook");
                strQry.Append(", SUM(CASE WHEN m.dealtype = 3 THEN m.amount ELSE 0 END) AS sum_recv_draft");
                strQry.AppendFormat(" FROM {0} AS m", PAY_TABLE_NAME);
                if (_customerCode > 0) // 특정 거래처기준 조회
                    strQry.AppendFormat(" WHERE m.ccode = {0}", _customerCode);
                else
                    strQry.AppendFormat(" WHERE m.ocode = {0}", GVar.LoginUser.OfficeCode);
                switch (_rowidx)
                {
                    // For the slip row, receipts match on dealidx against the same midx used for
                    // sales.
                    case 0: strQry.AppendFormat(" AND m.dealidx = {0}", _midx); break;
                    case 1: strQry.AppendFormat(" AND m.dealdate = '{0}'", DateTimeUtil.GetDate(_date)); break;
                    case 2: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", DateTimeUtil.FirstDayOfMonthToString(_date), DateTimeUtil.LastDayOfMonthToString(_date)); break;
                    case 3: strQry.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.ToString("yyyy-01-01"), _date.ToString("yyyy-12-31")); break;
                }
                dtRow = GVar.Db.GetDataRow(strQry.ToString());

                string[] targetColumns = { "sum_recv", "sum_recvdc", "sum_recvtot", "sum_recv_cash", "sum_recv_card", "sum_recv_bankbook" };
                for (int c = 0; c < targetColumns.Length; c++)
                {
                    field = targetColumns[c];
                    // An aggregate over no rows returns NULL, which is written as 0.
                    m_dtTableSum.Rows[_rowidx][field] = dtRow[field] == DBNull.Value ? 0 : dtRow[field];
                }
            }
        }


        /// <summary>
        /// 전잔액
        /// </summary>
        private void DisplayPreBalance(DateTime _dealdate)
        {
            // Shows the balance as of the day before _dealdate, rounded to the configured number
            // of amount decimals. The format adds thousands separators and keeps up to five
            // decimals, so 1234567.5 shows as "1,234,567.5".
            var checkDate = _dealdate.AddDays(-1);
            double preBala = CustomersTable.GetCurnBalance(GVar.Db, m_ccode, m_bizMode, checkDate, false);
            preBala = Math.Round(preBala, GVar.ConfigDB.OptAmtDecNum);
            this.txtPreBala.Content = string.Format("{0:#,##0.#####}", preBala);
        }

        /// <summary>
        /// Only when focus leaves an existing item are the master panel and totals refreshed, in
        /// that order. Reaching the last row with the Down key moves to its first tab-stop column.
        /// An existing row then loads its parts and adds a blank parts line, while the last row or
        /// no row disposes the parts table and unbinds dataGrid2.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            // 행 위치 변경
            dataGrid1.RowChangedSelection(e);
            // 현재 전표 체크
            if (e.OldItem != null)
            {
                //마스터 관련 정보 input
                MasterPanneltxtInfo();
                RefreshSumGridAll(false, true, true);
                // 신규 전표일 때 아래키를 눌러서 이동한 경우 위치를 조정
                if (e.NewItem == dataGrid1.GetRowByListIndex(m_dtTableDet.Rows.Count - 1)
                    && System.Windows.Input.Keyboard.IsKeyDown(Key.Down))
                {
                    var firstColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
                    if (dataGrid1.CurrentColumn != firstColumn)
                        dataGrid1.CurrentColumn = firstColumn;
                }

            }
            // 신규행이 아닌 경우에만 부품입력창이 나타나도록 함
            if ((e.NewItem != null) && (e.NewItem != dataGrid1.GetRowByListIndex(m_dtTableDet.Rows.Count - 1)))
            {
                var dtRow = (e.NewItem as DataRowView).Row;
                int midx = GMod.ConvertToInt(dtRow["midx"]);
                int seq = GMod.ConvertToInt(dtRow["seq"]);

                LoadDetailProd(midx, seq);
                AddNewRow_Prod(midx, seq);
            }
            else  // 신규행의 경우에는 프로부품 데이터를 완전히 숨김
            {
                if (m_dtTableDetProd != null)
                    m_dtTableDetProd.Dispose();
                dataGrid2.ItemsSource = null;
            }
        }

        /// <summary>
        /// Fills the remarks, km, delivery date, add-repair check and person-in-charge controls
        /// from the focused row's master. Nothing happens when there is no focused row, no master
        /// is found, or the midx equals m_lastMidx. m_refreshMstData is true only while the
        /// controls are being assigned.
        /// </summary>
        private void MasterPanneltxtInfo()
        {
            if (tableView1.FocusedRowHandle < 0) // 예외처리 추가
                return;

            DataRowView drv = (DataRowView)dataGrid1.GetFocusedRow();
            
            if (drv == null)
                return;

            int midx = GMod.ConvertToInt(drv.Row["midx"]);
            DataRow dtRowMast = m_dtTableMst.Rows.Find(midx);

            if (dtRowMast == null)
                return;

            if (m_lastMidx == midx)
                return;
            // m_lastMidx is updated before the controls are filled, so moving within the same slip
            // does no further work.
            m_lastMidx = midx;

            m_refreshMstData = true;

            txtRemarks.Text = dtRowMast["remarks"].ToString();
            txtKm.Text = dtRowMast["km"].ToString();
                
            if(dtRowMast["dlivydate"] == DBNull.Value)
                deDlivydate.EditValue = null;
            else
                deDlivydate.EditValue = GMod.ConvertToDateTimeAfterFilter(dtRowMast["dlivydate"]);

            chkAddRepairYn.IsChecked = bool.Parse(dtRowMast["add_repair_yn"].ToString());

            fbMstCharger.FindNameByCode(dtRowMast["charge_code"].ToString(), GVar.Db);
            
            m_refreshMstData = false;
        }



        #endregion


        #region [ 이벤트 처리 ]



        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+F is checked before the switch, so it opens the find window whatever other
            // modifiers are held.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                ShowFindWindow();
                return;
            }
            switch (e.Key)
            {
                case Key.F2: // 신규 전표
                    // Most shortcuts act only with no modifier, and they fire the button's click,
                    // so the same handlers run as for a mouse click.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnNew);
                        e.Handled = true;
                    }
                    break;
                case Key.F3: // 차량번호검색
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // A plain F3 focuses the car box but does not mark the key handled, so the
                        // key keeps routing.
                        fbCustomerCar.Focus();
                    }
                    else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        ControlsUtil.PerformClick(btnFind);
                        e.Handled = true;
                    }
                    break;
                case Key.F4: // 현 전표 지우기
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F5: // 입금 검색&등록
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPay);
                        e.Handled = true;
                    }
                    break;
                // WPF reports F10 and Alt-combinations as Key.System, so the real key is read from
                // SystemKey.
                case Key.System: // 거래명세표 인쇄
                    if (e.SystemKey == Key.F10)
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            ControlsUtil.PerformClick(btnPrintDeal);
                            e.Handled = true;
                        }
                    }
                    else if (e.SystemKey == Key.I && e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
                    {
                        ShowCustomerCarInfoWindow(m_car_code, m_ccode);
                        e.Handled = true;
                    }
                    break;
                case Key.F11:		//전자세금계산서 발행
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrintTax);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape: // 창 닫기(창닫기 버튼과 동일) (스크롤 중에는 창을 닫지 않음)
                    // While either grid has an open editor, Escape is left to the editor and the
                    // window stays open.
                    if (dataGrid1.View.ActiveEditor != null || dataGrid2.View.ActiveEditor != null)
                        break;
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }



        private void ShowCustomerCarInfoWindow(int _car_code, int _ccode)
        {
            // Both the car code and the customer code must be positive, otherwise a message is
            // shown and no window opens.
            if (_car_code <= 0 || _ccode <= 0)
            {
                MsgBox.ShowInformation("고객 차량이 입력되지 않았습니다.");
                return;
            }

            CustomerCarSaveWindow wnd = new CustomerCarSaveWindow(SaveMode.EDIT)
            {
                Code = _car_code.ToString(),
                Owner = this.Owner
            };
            // The car editor opens modally on the car code; the customer code is used only for the
            // check above.
            wnd.ShowDialog();
        }



        /// <summary>
        /// 상세내역 명 검색 창
        /// </summary>
        private void ShowFindWindow()
        {
            // 팝업 창이 이미 열려 있는지 확인하고, 열려 있지 않다면 새로 생성
            if (_SearchLineFindWindow == null || !_SearchLineFindWindow.IsVisible)
            {
                // A new finder is created whenever the previous one is null or hidden, and the new
                // instance gets the handler that searches the "fname" column.
                _SearchLineFindWindow = new SearchLineFindWindow(this);
                _SearchLineFindWindow.SetCaller();
                _SearchLineFindWindow.SearchRequested += (searchText) => FindAndFocusRow(searchText, "fname");
                _SearchLineFindWindow.Show();
            }
            else
            {
                _SearchLineFindWindow.Activate(); // 이미 창이 열려 있으면 그 창을 활성화
            }
        }


        private void FindAndFocusRow(string searchText, string columnName)
        {
            // Wrap-around search starting just after the last hit. With 10 visible rows and a last
            // hit at 7, rows 8 and 9 are checked, then 0 through 7, so the same row is found again
            // only when it is the only match.
            int start = _lastFoundRowIndex + 1;
            // 현재 위치부터 시작하여 아래로 검색
            for (int i = start; i < dataGrid1.VisibleRowCount; i++)
            {
                if (FindRowAndFocus(i, searchText, columnName))
                    return;
            }
            // 맨 위부터 시작하여 현재 위치까지 검색
            for (int i = 0; i < start; i++)
            {
                if (FindRowAndFocus(i, searchText, columnName))
                    return;
            }
        }

        private bool FindRowAndFocus(int rowIndex, string searchText, string columnName)
        {
            // Indexes are visible positions, so the search covers only rows currently visible in
            // the grid, in their displayed order.
            var value = dataGrid1.GetCellValue(dataGrid1.GetRowHandleByVisibleIndex(rowIndex), columnName);
            // string.Contains is ordinal and case-sensitive, and null cells never match.
            if (value != null && value.ToString().Contains(searchText))
            {
                dataGrid1.SelectedItems.Clear();
                // The hit is stored before focusing, so the next search continues from this row.
                _lastFoundRowIndex = rowIndex;
                dataGrid1.View.FocusedRowHandle = dataGrid1.GetRowHandleByVisibleIndex(rowIndex);
                dataGrid1.View.ScrollIntoView(dataGrid1.View.FocusedRowHandle);
                dataGrid1.CurrentColumn = dataGrid1.Columns[columnName];
                return true;
            }
            return false;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Without view or use permission, the window closes before any totals or focus work is
            // done.
            if (GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, true) == false)
            {
                this.Close();
                return;
            }

            this.RefreshSumGridAll(false, true, true);

            this.DoFirstFocus();




            // When opened with a master index, focus moves from the car box to the grid. Otherwise
            // the balance is refreshed.
            if (m_initParm.MasterIdx > 0)
                dataGrid1.Focus();
            else
                this.RefreshBalance();
        }



        /// <summary>
        /// OPEN시 처음 포커스
        /// </summary>
        private void DoFirstFocus()
        {
            fbCustomerCar.Focus();
        }



        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // The date kind choice is saved first so it is kept for the next time the screen
            // opens.
            m_cfgForm.SetValue("cmbDateKind.SelectedIndex", cmbDateKind.SelectedIndex.ToString());
            DeleteEmptyMasters();
            ClosingCommon(m_cfgForm);

            // "코드 서식 변경"은 이전 값으로 반영되도록 함
            this.dataGrid1.MjSaveLayout();
            this.dataGrid2.MjSaveLayout();
            // All three grids save their layouts after the common closing step.
            this.dataGridSum.MjSaveLayout();
        }


        private void Window_MdiTabActivated(object sender, DevExpress.Xpf.Docking.Base.DockItemActivatedEventArgs ea)
        {
            // A pending refresh reloads the sheet and keeps the last refreshed midx. Otherwise,
            // with data loaded, IsMdiActiveYn is true only when the detail table has more than one
            // row.
            if (this.NeedRefreshState > 0)
                RefreshSheetKeep(this.m_iLastRefreshMidx);
            else if (m_dtTableMst != null && m_dtTableMst.Rows.Count > 0
                && m_dtTableDet != null && m_dtTableDet.Rows.Count > 0)
            {
                if (m_dtTableDet.Rows.Count == 1)
                    this.IsMdiActiveYn = false;
                else
                    this.IsMdiActiveYn = true;
            }
            // The refresh flag is cleared on every activation, so a pending refresh runs only
            // once.
            this.NeedRefreshState = 0;
        }
        #endregion

    }
}
