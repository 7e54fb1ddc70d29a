/*
 * Keeps a four-row totals grid (voucher, day, month, year) in step with the deal being edited, and
 * saves the voucher master rows behind the detail rows. RefreshSumGridAll compares the focused
 * voucher, customer and dates with the m_oldSum* cache fields, then either requeries a row through
 * RefreshSumGridRow or blanks it with ClearSumGridRow. AddSumGridSale applies the differences from
 * the in-memory detail table to every shown row and to the displayed balance. The cmbHideSumType
 * selection decides which rows are filled. InsertMaster checks permissions and closing dates,
 * creates a master row and links it to a detail row, and UpdateMasterDealdate uses it when a
 * detail row's deal date moves it to another voucher.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Fenvonix.UserControls;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Editors;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// BuySaveUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BuySaveUC : MdiChildCommon
    {
        #region Control Event

        // 담당자 변경시 저장
        private void fbEmployee_AfterFind(object sender, bool succ)
        {
            // Nothing happens when the lookup failed or no customer is chosen, because the update
            // below needs a customer code.
            if (!succ || fbCustomer.Code == string.Empty) return;

            // Answering No leaves the database and the detail row unchanged.
            if (MsgBox.ShowYesNo(string.Format("거래처【{0}】에 대한 주담당자를【{1}】로 변경하시겠습니까?", fbCustomer.Text, fbEmployee.Text), "주담당자 변경", true) == MessageBoxResult.No)
                return;

            // The old employee name is read before the UPDATE so the log row can record both old
            // and new names; after the UPDATE this join would return the new name.
            string sOriEmp = GVar.Db.ExecuteScalar(@"SELECT e.name FROM customers AS c INNER JOIN employees AS e ON c.charge_code = e.code WHERE c.code = " + fbCustomer.GetCodeToInt(), false);

            // The customer's main employee is written to the database here, on its own and outside
            // any voucher save.
            GVar.Db.ExecuteNonQuery("UPDATE customers SET charge_code = {0} WHERE code = {1}", new object[] { fbEmployee.GetCodeToInt(), fbCustomer.GetCodeToInt() });
            // A failed log write only shows a message, and the customer update above stays in
            // effect.
            try
            {
                // 거래처 수정로그 작성
                CustomersTable.WriteUpdatedLogRow("주담당자", sOriEmp, fbEmployee.Text, fbCustomer.Code, "전표등록_주담당자수정");
            }
            catch
            {
                MsgBox.ShowInformation("거래처 수정로그 작성에 실패하였습니다.");
            }
            // Only the last row of m_dtTableDet takes the new employee; other rows keep the charge
            // values they already hold.
            DataRow drSale = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];
            drSale["charge_code"] = fbEmployee.GetCodeToInt();
            drSale["charge_name"] = fbEmployee.Text;

            FloatMsg.Show("주담당자가 변경되었습니다.");
        }

        #region 수치표시 DataGrid

        /// <summary>
        /// 수치 표시용 데이터 그리드 초기화
        /// </summary>
        private void InitSpread2()
        {
            // The grid style is applied first, and the header and number-format changes below are
            // made on top of it.
            dataGridSum.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.WriteVirtualRowPointer, MjDataGrid.CustomSummaryType.NoneMethod, true);
            // Purchase mode changes only the three receipt headers; the column names and the
            // queries that fill them stay the same.
            if (m_bizMode == BizMode.PURCHASE)
            {
                dataGridSum.Columns["sum_recv"].Header = "출금액";
                dataGridSum.Columns["sum_recvdc"].Header = "출금할인";
                dataGridSum.Columns["sum_recvtot"].Header = "총 출금액";
            }

            // Amount columns use the configured amount decimal places, and only sum_qty uses the
            // quantity setting.
            dataGridSum.SetColumnTypeNumber("sum_sup", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_vat", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_dc", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_tot", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_tot2", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_tot3", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_qty", GVar.ConfigDB.OptQtyDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recv", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recvdc", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recvtot", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recv_cash", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recv_card", GVar.ConfigDB.OptAmtDecNum);
            dataGridSum.SetColumnTypeNumber("sum_recv_bankbook", GVar.ConfigDB.OptAmtDecNum);

            // 데이터 테이블 생성
            m_dtTableSum = new DataTable();
            // sum_type must stay column 0, because ClearSumGridRow starts blanking at index 1 and
            // so keeps the label. Every other column is double, which the (double) casts
            // throughout rely on.
            m_dtTableSum.Columns.Add("sum_type", typeof(string));
            m_dtTableSum.Columns.Add("sum_sup", typeof(double));
            m_dtTableSum.Columns.Add("sum_vat", typeof(double));
            m_dtTableSum.Columns.Add("sum_dc", typeof(double));
            m_dtTableSum.Columns.Add("sum_tot", typeof(double));
            m_dtTableSum.Columns.Add("sum_tot2", typeof(double));
            m_dtTableSum.Columns.Add("sum_tot3", typeof(double));
            m_dtTableSum.Columns.Add("sum_qty", typeof(double));
            m_dtTableSum.Columns.Add("sum_recv", typeof(double));
            m_dtTableSum.Columns.Add("sum_recvdc", typeof(double));
            m_dtTableSum.Columns.Add("sum_recvtot", typeof(double));
            m_dtTableSum.Columns.Add("sum_recv_cash", typeof(double));
            m_dtTableSum.Columns.Add("sum_recv_card", typeof(double));
            m_dtTableSum.Columns.Add("sum_recv_bankbook", typeof(double));

            // The row order is fixed: index 0 is the voucher, 1 the day, 2 the month and 3 the
            // year. The value columns start as DBNull, which the code treats as a blank,
            // uncalculated row.
            m_dtTableSum.Rows.Add(new object[] { "건" });
            m_dtTableSum.Rows.Add(new object[] { "일" });
            m_dtTableSum.Rows.Add(new object[] { "월" });
            m_dtTableSum.Rows.Add(new object[] { "년" });

            // The grid is bound to the table, so later writes into m_dtTableSum show up without
            // rebinding.
            dataGridSum.ItemsSource = m_dtTableSum;
        }

        /// <summary>
        /// 화면 표시용 합계정보 DataGrid에 출고 금액 항목 추가
        /// </summary>
        private void AddSumGridSale(int _midx)
        {
            // Index 1 hides all totals, so there is nothing to adjust.
            if (cmbHideSumType.SelectedIndex == 1)
                return;

            // When row 0 already holds another voucher's totals, the differences cannot be applied
            // to it, so only the balance is refreshed and the totals are left as they are.
            if (m_oldSumMidx != 0 && m_oldSumMidx != _midx)
            {
                RefreshBalance();       // 기초잔액 정보 갱신
                return;
            }
            #region 합계 변수

            // The order of sumCols must match dblAddValue indices 0 to 4, and index 3 (sum_tot) is
            // the one that feeds the balance below.
            string[] sumCols = { "sum_sup", "sum_vat", "sum_dc", "sum_tot", "sum_qty" };
            string strColName;
            string strFilterMidx = string.Format("midx = {0}", _midx);
            // Row 0 holds the totals last shown for this voucher, and it is the baseline each new
            // sum is compared with.
            DataRow dr = m_dtTableSum.Rows[0];
            double[] dblAddValue = new double[10];
            #endregion 합계 변수

            // With one detail row or fewer, every new sum stays 0, so each difference below
            // removes the previously shown voucher totals.
            if (m_dtTableDet.Rows.Count > 1)
            {
                // 상세데이터에서 현재 항목에 대한 합계 계산하기
                dblAddValue[0] = m_dtTableDet.Compute("SUM(sup_amt)", strFilterMidx).ConvertDbToDouble();
                dblAddValue[1] = m_dtTableDet.Compute("SUM(vat)", strFilterMidx).ConvertDbToDouble();
                dblAddValue[2] = m_dtTableDet.Compute("SUM(dc)", strFilterMidx).ConvertDbToDouble();
                dblAddValue[3] = m_dtTableDet.Compute("SUM(tot_amt)", strFilterMidx).ConvertDbToDouble();
                dblAddValue[4] = m_dtTableDet.Compute("SUM(qty)", strFilterMidx).ConvertDbToDouble();
            }

            // A blank row 0 means nothing has been summed yet. Zeroing it lets the (double) casts
            // work and makes each difference equal the full sum.
            if (dr["sum_sup"] == DBNull.Value)
            {
                for (int i = 0; i < sumCols.Length; i++)
                    dr[sumCols[i]] = 0;
                dr["sum_tot2"] = 0;
                dr["sum_tot3"] = 0;
            }

            //-- 집계정보라인에 새로운 금액 추가 --//
            double dbAmount = 0;        // 총액일 경우 건수만 갱신할 수 있도록
            bool isColUpdate = false;
            // Each column's difference from row 0 is added to every row, since the day, month and
            // year totals all include this voucher. For example, if row 0 sum_tot is 10000 and the
            // new sum is 12500, the difference of 2500 moves a day total of 30000 to 32500. The
            // inner loop stops at the first blank row, so a blank day row also stops the month and
            // year rows from changing.
            for (int i = 0; i < sumCols.Length; i++)
            {
                strColName = sumCols[i];
                double dblDiff = dblAddValue[i] - (double)dr[strColName];
                if (dblDiff != 0)
                {
                    isColUpdate = true;
                    // Only the total-amount difference is kept, and it shifts the balance further
                    // down.
                    if (i == 3)
                    {
                        dbAmount = dblDiff;
                    }
                    for (int j = 0; j < m_dtTableSum.Rows.Count; j++)
                    {
                        if (m_dtTableSum.Rows[j][strColName] == DBNull.Value)
                            break;
                        m_dtTableSum.Rows[j][strColName] = (double)m_dtTableSum.Rows[j][strColName] + dblDiff;
                    }
                }
            }

            // When no column changed, the method stops here, so calling it again with the same
            // data does not add to the balance twice.
            if (!isColUpdate)
                return;

            // The first call that changes something records which voucher row 0 now shows. Later
            // calls for another midx take the RefreshBalance branch above.
            if (m_oldSumMidx == 0)
                m_oldSumMidx = _midx;

            #region tot2 항목 조정
            // 비과세 합계금액 항목
            dblAddValue[9] = m_dtTableDet.Compute("SUM(tot_amt)", strFilterMidx + " AND tax_type = 0").ConvertDbToDouble();

            // sum_tot3 holds the total of tax_type 0 lines and is moved by its own difference in
            // the same way, stopping at the first blank row.
            double dblDiff2 = dblAddValue[9] - (double)dr["sum_tot3"];
            if (dblDiff2 != 0)
            {
                for (int j = 0; j < m_dtTableSum.Rows.Count; j++)
                {
                    if (m_dtTableSum.Rows[j]["sum_tot3"] == DBNull.Value)
                        break;
                    m_dtTableSum.Rows[j]["sum_tot3"] = (double)m_dtTableSum.Rows[j]["sum_tot3"] + dblDiff2;
                }
            }

            // 과세 합계금액 항목
            dblAddValue[8] = dblAddValue[3] - dblAddValue[9];

            // sum_tot2 is derived rather than queried: it is the voucher total minus the tax_type
            // 0 total. For example, a total of 12500 with 2500 at tax_type 0 gives 10000.
            double dblDiff3 = dblAddValue[8] - (double)dr["sum_tot2"];
            if (dblDiff3 != 0)
            {
                for (int j = 0; j < m_dtTableSum.Rows.Count; j++)
                {
                    if (m_dtTableSum.Rows[j]["sum_tot2"] == DBNull.Value)
                        break;
                    m_dtTableSum.Rows[j]["sum_tot2"] = (double)m_dtTableSum.Rows[j]["sum_tot2"] + dblDiff3;
                }
            }

            // This runs only after at least one total changed, once the tot2 and tot3 columns are
            // also up to date.
            DisplayTotProfit(true);
            #endregion tot2 항목 조정

            // 현재잔액은 기초잔액 항목의 현금잔액 항목에 가산해서 저장함
            double dblBalance = m_dtRowCust["cur_baln"].ConvertDbToDouble() + dbAmount;
            // The cached customer balance plus the total difference is rounded to the amount
            // decimals. For example, 50000 + 2500 gives 52500.
            dblBalance = Math.Round(dblBalance, GVar.ConfigDB.OptAmtDecNum);

            // m_cur_bal moves down by the difference in purchase mode and up otherwise, while
            // dblBalance above always adds it.
            if (m_bizMode == BizMode.PURCHASE)
                m_cur_bal -= dbAmount;
            else
                m_cur_bal += dbAmount;

            // Both figures are shown only for customers whose biztype is "2" and only when the
            // form option is on. The "#,##0.#####" format adds thousand separators and up to five
            // decimals, so 52500 shows as "52,500" and 1234.5 as "1,234.5".
            if (cmbHideSumType.SelectedIndex != 1)
            {
                if (m_dtRowCust["biztype"].ToString() == "2" && m_cfgForm.GetValue("현상계잔액보기", "False") == "True")
                {
                    txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", dblBalance, m_cur_bal);
                }
                else
                {
                    txtBalance.Content = string.Format("{0:#,##0.#####}", dblBalance);
                }
            }
            // Writing the balance back into the customer row makes the next call add to it instead
            // of to the original value.
            m_dtRowCust["cur_baln"] = dblBalance;     // 변수 및 DataRow의 값은 계속 유지해서...
        }

        /// <summary>
        /// 합계 데이터 새로 고침 (전표 데이터 로드 후)
        /// </summary>
        /// <param name="_isForceSum">반드시 다시 가져와야 하는지 여부 true일 경우 읽어 옴</param>
        /// <param name="_bSumSale">기본값 = true, 매출 합계를 갱신할 지 여부</param>
        /// <param name="_bSumRecv">기본값 = true, 입금/출금 합계를 갱신할 지 여부</param>
        public void RefreshSumGridAll(bool _isForceSum, bool _bSumSale, bool _bSumRecv)
        {
            // A customer code of 0 means no customer is selected.
            int customerCode = fbCustomer.GetCodeToInt();
            int projectCode = 0;

            // With no customer and the option at its default "True", all rows are blanked and the
            // cache is reset instead of totalling the whole office.
            if (customerCode == 0 && m_cfgForm.GetValue("전체거래처집계생략", "True") == "True")
            {
                ClearSumGridAll();
                return;
            }

            // A forced refresh resets the cache keys, so every row below sees a change and is
            // requeried or blanked.
            if (_isForceSum)
            {
                ClearSumGridAll();
            }

            #region 데이터 없을 경우의 처리
            DateTime date1, thisDate;
            int midx = 0;

            // date1 drives the month and year rows, and thisDate drives the day row.
            date1 = GetDate1();
            // With no data rows, the day date comes from the date controls. Date kind 0 uses today
            // only when date1 falls in the current month; otherwise it uses MinValue, which blanks
            // the day row below. m_oldSumMonth is reset so the month row is always reconsidered.
            if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
            {
                if (cmbDateKind.SelectedIndex == 0)
                {
                    if (date1.Year == DateTime.Today.Year && date1.Month == DateTime.Today.Month)
                        thisDate = DateTime.Today;
                    else
                        thisDate = DateTime.MinValue;
                }
                else
                {
                    thisDate = dtpDate.DateTime;
                }
                m_oldSumMonth = DateTime.MinValue;
            }
            #endregion
            else
            {
                // When there are data rows, the focused row supplies the date and the voucher. If
                // no row is focused, the method returns and leaves the grid and the cache as they
                // are.
                var row1 = (DataRowView)dataGrid1.GetFocusedRow();
                if (row1 == null)
                    return;

                thisDate = (DateTime)row1["dealdate"];
                if (row1["midx"] != DBNull.Value)
                    midx = (int)row1["midx"];
            }


            // The row numbers follow the order set up in InitSpread2.
            int row = 0;

            // ② 전표 집계정보
            //    - 변경된 경우 재계산, 변경되지 않은 경우(같은 전표내 행이동), [전표있음]이 거짓에서 참으로 변경된 경우 재계산
            if (midx != 0 && midx != m_oldSumMidx)
            {
                // The voucher row is requeried only when the focused voucher differs from the
                // cached one, totals are not hidden and midx is positive; in any other case it is
                // blanked.
                if (cmbHideSumType.SelectedIndex != 1 && midx > 0)
                {
                    RefreshSumGridRow(row, customerCode, projectCode, thisDate, midx, _bSumSale, _bSumRecv);
                    m_oldSumMidx = midx;
                }
                else
                {
                    ClearSumGridRow(row);
                    m_oldSumMidx = 0;
                }
            }
            else
            {
                // When the voucher is unchanged, the row is blanked only if hiding has just been
                // switched on while it was shown, or if no voucher is focused.
                if ((cmbHideSumType.SelectedIndex == 1 && m_oldSumMidx > 0) || midx == 0)
                {
                    ClearSumGridRow(row);
                    m_oldSumMidx = 0;
                }
            }

            row = 1;

            // ③ 일자 집계정보
            if (customerCode != m_oldSumCCode || projectCode != m_oldSumGCode || thisDate != m_oldSumDate)      // 거래처 변경시 합계 정보 모두 갱신
            {
                // The day row is requeried when the customer, the project or the day changes. A
                // MinValue date blanks it instead.
                if (cmbHideSumType.SelectedIndex != 1 && thisDate > DateTime.MinValue)
                {
                    RefreshSumGridRow(row, customerCode, projectCode, thisDate, midx, _bSumSale, _bSumRecv);
                    m_oldSumDate = thisDate;
                }
                else
                {
                    ClearSumGridRow(row);
                    m_oldSumDate = DateTime.MinValue;
                }
            }
            else
            {
                // m_oldSumDate greater than MinValue means the day row is on screen, so switching
                // to hidden clears it once.
                if (cmbHideSumType.SelectedIndex == 1 && m_oldSumDate > DateTime.MinValue)
                {
                    ClearSumGridRow(row);
                    m_oldSumDate = DateTime.MinValue;
                }
            }

            row = 2;
            // ④ 월 집계정보
            if (customerCode != m_oldSumCCode || projectCode != m_oldSumGCode || date1.Year != m_oldSumMonth.Year || date1.Month != m_oldSumMonth.Month)    // 월 변경시 합계정보 갱신
            {
                // The rows shown depend on the combo index. Index 0 shows all four rows, 1 shows
                // none, 2 shows voucher and day, and 3 shows voucher, day and month.
                if (cmbHideSumType.SelectedIndex == 0 || cmbHideSumType.SelectedIndex == 3)
                {
                    RefreshSumGridRow(row, customerCode, projectCode, date1, midx, _bSumSale, _bSumRecv);
                    m_oldSumMonth = date1;
                }
                else
                {
                    ClearSumGridRow(row);
                    m_oldSumMonth = DateTime.MinValue;
                }
            }
            else
            {
                // The month key is unchanged here, but if the new index no longer shows months, a
                // filled month row is cleared once.
                if (cmbHideSumType.SelectedIndex != 0 && cmbHideSumType.SelectedIndex != 3 && m_oldSumMonth > DateTime.MinValue)
                {
                    ClearSumGridRow(row);
                    m_oldSumMonth = DateTime.MinValue;
                }
            }

            row = 3;
            // ⑤ 년 집계정보
            if (customerCode != m_oldSumCCode || projectCode != m_oldSumGCode || date1.Year != m_oldSumYear)    // 년 변경시 합계정보 갱신
            {
                // Only index 0 shows the year row.
                if (cmbHideSumType.SelectedIndex == 0)
                {
                    RefreshSumGridRow(row, customerCode, projectCode, date1, midx, _bSumSale, _bSumRecv);
                    m_oldSumYear = date1.Year;
                }
                else
                {
                    ClearSumGridRow(row);
                    m_oldSumYear = 0;
                }
            }
            else
            {
                if (cmbHideSumType.SelectedIndex != 0 && m_oldSumYear > 0)
                {
                    ClearSumGridRow(row);
                    m_oldSumYear = 0;
                }
            }

            // The customer and project keys are saved last, because rows 1 to 3 above compare
            // against the old values. Saving them earlier would hide a customer change from those
            // rows.
            m_oldSumCCode = customerCode;
            m_oldSumGCode = projectCode;
        }

        /// <summary>
        /// 합계 정보 소계 정보 모두 초기화
        /// </summary>
        private void ClearSumGridAll()
        {
            // Before InitSpread2 has run, the table is null and there is nothing to clear.
            if (m_dtTableSum == null)
                return;

            // Zeroing the cache makes the next refresh treat every row as changed.
            m_oldSumCCode = 0;
            m_oldSumGCode = 0;
            m_oldSumMidx = 0;
            m_oldSumDate = DateTime.MinValue;
            m_oldSumMonth = DateTime.MinValue;
            m_oldSumYear = 0;

            for (int i = 0; i < m_dtTableSum.Rows.Count; i++)
            {
                ClearSumGridRow(i);
            }
        }

        /// <summary>
        /// 합계 정보 소계 정보 중 특정 Row를 미표시 상태로 변경함
        /// </summary>
        /// <param name="_rowidx">행 번호(0: 전표없음, 1: 일자기준 합계, 2: 월기준 합계, 3: 년기준 합계)</param>
        private void ClearSumGridRow(int _rowidx)
        {
            // Blanking starts at column 1 so the label stays. The DBNull values are the blank
            // marker that AddSumGridSale's checks rely on.
            for (int j = 1; j < m_dtTableSum.Columns.Count; j++)
                m_dtTableSum.Rows[_rowidx][j] = DBNull.Value;
        }

        /// <summary>
        /// 합계 정보 소계 정보 중 특정 Row의 데이터를 갱신함
        /// </summary>
        /// <param name="_rowidx">행 번호(0: 전표없음, 1: 일자기준 합계, 2: 월기준 합계, 3: 년기준 합계)</param>
        /// <param name="_customerCode"></param>
        /// <param name="_projectCode"></param>
        /// <param name="_date"></param>
        /// <param name="_bSumSale">기본값 = true, 매출 합계를 갱신할 지 여부</param>
        /// <param name="_bSumRecv">기본값 = true, 입금/출금 합계를 갱신할 지 여부</param>
        private void RefreshSumGridRow(int _rowidx, int _customerCode, int _projectCode, DateTime _date, int _midx, bool _bSumSale, bool _bSumRecv)
        {
            string colName;
            StringBuilder sql = new StringBuilder();

            if (_bSumSale)
            {
                string[] sumCols = { "sum_sup", "sum_vat", "sum_dc", "sum_tot", "sum_qty" };
                // Grouping by tax_type lets one query give both the overall sums, added up across
                // the groups, and the tax_type 0 total.
                sql.Append(@"SELECT tax_type, SUM(d.sup_amt) AS sum_sup, SUM(d.vat) AS sum_vat, SUM(d.dc) AS sum_dc, SUM(d.tot_amt) AS sum_tot");
                sql.Append(", SUM(d.qty) AS sum_qty");
                sql.AppendFormat(" FROM {0} AS m", MST_TABLE_NAME);
                sql.AppendFormat(" INNER JOIN {0} AS d ON m.midx = d.midx", DET_TABLE_NAME);
                // The inner join to product_m keeps only detail lines whose pcode has a matching
                // product row.
                sql.Append(" INNER JOIN product_m AS pm ON d.pcode = pm.code");
                // A selected customer filters by ccode; otherwise the totals cover the login
                // user's whole office.
                if(_customerCode > 0)
                    sql.AppendFormat(" WHERE m.ccode = {0}", _customerCode);
                else
                    sql.AppendFormat(" WHERE m.ocode = {0}", GVar.LoginUser.OfficeCode);
                // The row index picks the range: 0 is one voucher by midx, 1 a single deal date, 2
                // the first to last day of the date's month, and 3 the whole year of the date,
                // where "yyyy-01-01" keeps -01-01 as literal text after the year.
                switch (_rowidx)
                {
                    case 0:
                        sql.AppendFormat(" AND m.midx = {0}", _midx);
                        break;
                    case 1:
                        sql.AppendFormat(" AND m.dealdate = '{0}'", _date.GetDate());
                        break;
                    case 2:
                        sql.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.FirstDayOfMonthToString(), _date.LastDayOfMonthToString());
                        break;
                    case 3:
                        sql.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.ToString("yyyy-01-01"), _date.ToString("yyyy-12-31"));
                        break;
                }
                sql.Append(" GROUP BY tax_type");
                
                DataTable dt = GVar.Db.GetDataTable(sql.ToString(), true, false);

                // 기존 값 초기화
                for (int i = 0; i < sumCols.Length; i++)
                {
                    colName = sumCols[i];
                    m_dtTableSum.Rows[_rowidx][colName] = 0;
                }
                m_dtTableSum.Rows[_rowidx]["sum_tot2"] = 0;
                m_dtTableSum.Rows[_rowidx]["sum_tot3"] = 0;

                foreach (DataRow dr in dt.Rows)
                {
                    for (int i = 0; i < sumCols.Length; i++)
                    {
                        colName = sumCols[i];
                        // NULL sums are skipped so they add nothing instead of failing the
                        // conversion.
                        if (dr[colName] != DBNull.Value)
                            m_dtTableSum.Rows[_rowidx][colName] = (double)m_dtTableSum.Rows[_rowidx][colName] + Convert.ToDouble(dr[colName]);
                    }
                    // Only the tax_type 0 group adds to sum_tot3.
                    if (Convert.ToSByte(dr["tax_type"]) == 0)
                    {
                        if (dr["sum_tot"] != DBNull.Value)
                            m_dtTableSum.Rows[_rowidx]["sum_tot3"] = (double)m_dtTableSum.Rows[_rowidx]["sum_tot3"] + (double)dr["sum_tot"];
                    }
                }
                // After this, sum_tot2 is set to sum_tot minus sum_tot3, the same derivation
                // AddSumGridSale uses; for example, 30000 − 5000 gives 25000.
                dt.Dispose();

                // tot2 항목 조정
                m_dtTableSum.Rows[_rowidx]["sum_tot2"] = (double)m_dtTableSum.Rows[_rowidx]["sum_tot"] - (double)m_dtTableSum.Rows[_rowidx]["sum_tot3"];
            }

            // The receipt totals come from the payment table and are filled independently of the
            // sales part, so either part can be refreshed alone.
            if (_bSumRecv)
            {
                // The builder is reused from the sales query, so it has to be emptied first.
                sql.Clear();
                sql.Append(@"SELECT SUM(m.amount) AS sum_recv, SUM(m.dc) AS sum_recvdc, SUM(m.total) AS sum_recvtot");
                // CASE splits amounts by dealtype 0, 1 and 2 into cash, card and bankbook within
                // one query. Any other dealtype counts only in sum_recv.
                sql.Append(", SUM(CASE WHEN m.dealtype = 0 THEN m.amount ELSE 0 END) AS sum_recv_cash");
                sql.Append(", SUM(CASE WHEN m.dealtype = 1 THEN m.amount ELSE 0 END) AS sum_recv_card");
                sql.Append(", SUM(CASE WHEN m.dealtype = 2 THEN m.amount ELSE 0 END) AS sum_recv_bankbook");
                sql.AppendFormat(" FROM {0} AS m", PAY_TABLE_NAME);
                if (_customerCode > 0)
                    sql.AppendFormat(" WHERE m.ccode = {0}", _customerCode);
                else
                    sql.AppendFormat(" WHERE m.ocode = {0}", GVar.LoginUser.OfficeCode);
                switch (_rowidx)
                {
                    case 0:
                        // In the voucher row, payments are matched through dealidx rather than
                        // midx.
                        sql.AppendFormat(" AND m.dealidx = {0}", _midx);
                        break;
                    case 1:
                        sql.AppendFormat(" AND m.dealdate = '{0}'", _date.GetDate());
                        break;
                    case 2:
                        sql.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.FirstDayOfMonthToString(), _date.LastDayOfMonthToString());
                        break;
                    case 3:
                        sql.AppendFormat(" AND m.dealdate BETWEEN '{0}' AND '{1}'", _date.ToString("yyyy-01-01"), _date.ToString("yyyy-12-31"));
                        break;
                }

                // An aggregate query without GROUP BY returns one row, with NULL sums when nothing
                // matches.
                DataRow dr = GVar.Db.GetDataRow(sql.ToString());
                string[] recCols = { "sum_recv", "sum_recvdc", "sum_recvtot", "sum_recv_cash", "sum_recv_card", "sum_recv_bankbook" };
                foreach (string col in recCols)
                {
                    colName = col;
                    // NULL sums are stored as 0, so the row shows zero rather than blank when
                    // there are no payments.
                    m_dtTableSum.Rows[_rowidx][colName] = dr[colName] == DBNull.Value ? 0 : dr[colName];
                }
            }
        }

        /// <summary>
        /// 집계숨김설정 바뀌면 데이터 갱신
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbHideSumType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When nothing was selected before, the change is ignored, so the setting is not saved
            // and no refresh runs.
            if (e.RemovedItems.Count == 0)
                return;

            // The index is saved in the form configuration so the choice is kept.
            m_cfgForm.SetValue("집계숨김설정Index", cmbHideSumType.SelectedIndex.ToString());
            // The refresh is not forced, so RefreshSumGridAll fills or clears each row by
            // comparing the new index with the cache.
            RefreshSumGridAll(false, true, true);

            // Besides hiding the rows, index 1 also empties both balance labels.
            if (cmbHideSumType.SelectedIndex == 1)      // 합계정보 숨김인 경우는 당일도 집계 안되게 처리
            {
                txtBalance.Content = string.Empty;
                txtPreBala.Content = string.Empty;
            }
            else
            {
                // An empty balance label means totals were hidden before, so the balance is
                // calculated again.
                if (txtBalance.Content.ToString() == string.Empty)      // 잔액이 보여지지 않는 상태라면 잔액 계산
                    RefreshBalance();
            }
        }

        #endregion 수치표시 DataGrid

        #endregion Control Event

        #region 데이터 저장/삭제 함수

        /// <summary>
        /// 마스터 데이터 신규 등록
        /// </summary>
        /// <param name="_dtRowDet"></param>
        /// <returns></returns>
        private DataRow InsertMaster(DataRow _dtRowDet)
        {
            // The closing checks below use the focused row's date, not the date of _dtRowDet. Each
            // failed check returns null, and callers treat null as failure.
            DateTime beforeDate = GetFocusedRowDate();
            if (m_isReadOnlyAuth)
            {
                MsgBox.ShowInformation("읽기전용 권한이므로 입력을 할 수 없습니다.");
                return null;
            }
            // 입력권한 체크
            if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.INPUT))
            {
                return null;
            }
            // Data on a closed date cannot be added until the closing is released.
            if (this.IsClosedDate(beforeDate))
            {
                MsgBox.ShowInformation("마감된 자료는 추가, 수정, 삭제를 할 수 없습니다.\n\n[마감해제] 후 처리가 가능합니다.");
                return null;
            }
            // Editing past-day data needs its own permission, and the message depends on sale or
            // purchase mode.
            if (this.IsClosedPastDay(beforeDate))
            {
                if (m_bizMode == BizMode.SALE)
                    MsgBox.ShowInformation("과거일자 정비 자료를 수정/삭제할 권한이 없습니다.");
                else
                    MsgBox.ShowInformation("과거일자 매입 자료를 수정/삭제할 권한이 없습니다.");
                return null;
            }

            // 행 추가
            DataRow addRow = AddNewMaster();
            // 추가할 행에 사용자별 기본 자료 값 할당
            if (!AssignMasterData(addRow, _dtRowDet))
                return null;

            // 신규 추가하기 전 데이터 유효성 검증
            if (!m_dbMst.IsValidInput(SaveMode.ADDNEW, addRow))
            {
                // The validator's own message is shown when it has one, with a generic message
                // otherwise.
                if (m_dbMst.LastInvalidErrMessage != string.Empty)
                    System.Windows.MessageBox.Show(m_dbMst.LastInvalidErrMessage);
                else
                    System.Windows.MessageBox.Show("알 수 없는 오류 발생!");
                return null;
            }

            // If the insert fails, null is returned. After it succeeds, midx is read from addRow
            // and cast to int, so it must be set by then.
            if (!m_dbMst.InsertRow(addRow, true))
                return null;

            int midx = (int)addRow["midx"];
            // The detail row is pointed at the new master first, and the master columns are then
            // copied into it.
            _dtRowDet["midx"] = midx;
            RefreshMastColumnsInDetRow(_dtRowDet, midx, true);

            return addRow;
        }

        // 거래 마스터 행을 변경했을 때 상세내역행에도 갱신함
        private void RefreshMastColumnsInDetRow(DataRow _dtRowDet, int _midx, bool _isKeepGcode = false)
        {
            // Rows.Find needs a primary key on m_dtTableMst. When no master row matches, the
            // detail row is left unchanged.
            DataRow dr = m_dtTableMst.Rows.Find(_midx);
            if (dr == null)
                return;

            // The voucher number, sequence, receipt state and remarks are copied, with the
            // master's "remarks" going into the detail's "m_remarks".
            _dtRowDet["dealseq"] = dr["dealseq"];
            _dtRowDet["dealnum"] = dr["dealnum"];
            _dtRowDet["receipt_yn"] = dr["receipt_yn"];
            _dtRowDet["receipt_date"] = dr["receipt_date"];
            _dtRowDet["m_remarks"] = dr["remarks"];
            
        }
        /// <summary>
        /// Copies one master column into every detail row of that voucher, so the field name must
        /// exist in both tables.
        /// </summary>
        private void RefreshMastColumnInDetRows(int _midx, string _fieldName)
        {
            DataRow dr = m_dtTableMst.Rows.Find(_midx);
            if (dr == null)
                return;

            string filter = string.Format("midx = {0}", _midx);
            DataRow[] drTo = m_dtTableDet.Select(filter);
            foreach (DataRow drDet in drTo)
            {
                drDet[_fieldName] = dr[_fieldName];
            }
        }

        // 마스터 행을 거의 모든 칼럼의 값을 초기화한 행으로 변화시킴.
        private void ClearMastColumnsInDetRow(DataRow _dtRowDet, bool _keepConstInfo = false)
        {
            // Unlinks the detail row from its voucher and resets the same columns that
            // RefreshMastColumnsInDetRow copies.
            _dtRowDet["midx"] = DBNull.Value;
            _dtRowDet["dealseq"] = 0;
            _dtRowDet["dealnum"] = string.Empty;
            _dtRowDet["receipt_yn"] = false;
            _dtRowDet["receipt_date"] = DBNull.Value;
            _dtRowDet["m_remarks"] = string.Empty;
        }

        /// <summary>
        /// 마스터 행을 신규 추가
        /// </summary>
        /// <returns>추가된 행</returns>
        private DataRow AddNewMaster()
        {
            // A new master row is built with the input path and creator/updater fields preset to
            // the current user.
            DataRow dr = m_dbMst.GetNewRow(m_dtTableMst);

            dr["is_new"] = 1;
            dr["input_type"] = DataInputPath.BASIC;      // 기본 입력
            // 행을 추가하는 사용자는 [입력자, 입력자명, 수정자, 수정자명]의 기본값을 현재 사용자로 함
            dr["data_creator"] = GVar.LoginUser.UserCode;
            dr["data_creator_name"] = GVar.LoginUser.UserName; ;
            dr["data_updater"] = GVar.LoginUser.UserCode;
            dr["data_updater_name"] = GVar.LoginUser.UserName; ;

            // AcceptChanges makes these defaults the row's original values, so later changes are
            // tracked against them.
            dr.AcceptChanges();
            return dr;
        }

        /// <summary>
        /// 마스터 행에 기본 정보 할당
        /// </summary>
        /// <param name="_dtRowMst"></param>
        /// <param name="_dtRowDet"></param>
        /// <returns></returns>
        private bool AssignMasterData(DataRow _dtRowMst, DataRow _dtRowDet)
        {
            // Copies the deal date from the detail row, the customer from the lookup and the
            // office code from the detail row. The remarks go through the detail's m_remarks so
            // both rows get the same text. The method returns true in every case.
            _dtRowMst.ChangedAssign("dealdate", _dtRowDet["dealdate"]);
            _dtRowMst.ChangedAssign("ccode", fbCustomer.GetCodeToInt());

            _dtRowDet.ChangedAssign("m_remarks", txtRemarks.Text);
            _dtRowMst.ChangedAssign("remarks", _dtRowDet["m_remarks"]);

            _dtRowMst.ChangedAssign("ocode", _dtRowDet["ocode"]);

            return true;
        }

        /// <summary>
        /// 거래처 일자변경 시 전표 만들고 이동
        /// </summary>
        /// <param name="_dealdate"></param>
        /// <param name="_dtRowMstFrom"></param>
        /// <param name="_dtRowDet"></param>
        /// <returns></returns>
        public bool UpdateMasterDealdate(DateTime _dealdate, DataRow _dtRowMstFrom, DataRow _dtRowDet)
        {
            // Compare <= 0 also rejects the closing date itself.
            if (DateTime.Compare(_dealdate, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(string.Format("마감일({0:yyyy-MM-dd}) 이전으로 거래일자를 변경할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate));
                return false;
            }

            // Moving data to a past day needs the past-day permission, and the message depends on
            // sale or purchase mode.
            if (IsClosedPastDay(_dealdate))
            {
                if (m_bizMode == BizMode.SALE)
                    MsgBox.ShowInformation("거래일자를 과거일자로 변경할 권한이 없습니다.\n[과거일자 정비전표 수정삭제] 권한 부여시 가능합니다.");
                else
                    MsgBox.ShowInformation("거래일자를 과거일자로 변경할 권한이 없습니다.\n[과거일자 매입전표 수정삭제] 권한 부여시 가능합니다.");
                return false;
            }

            // With this option on, the new date must be earlier than the deal date of voucher
            // m_iReturnMidx. The first call only checks that the voucher has a date.
            if (GVar.ConfigDB.AddonChangeReturnDate)
            {
                string sql = string.Format("SELECT m.dealdate FROM sale_m AS m WHERE m.midx = {0}", m_iReturnMidx);
                if(!string.IsNullOrEmpty(GVar.Db.ExecuteScalar(sql, false)))
                {
                    if(DateTime.Compare(_dealdate,
                            Convert.ToDateTime(GVar.Db.ExecuteScalarObject(sql))) >= 0)
                    {
                        MsgBox.ShowInformation("원 전표건은 반품건 이후 일자로 입력할 수 없습니다");
                        return false;
                    }
                }
            }

            // midx and seq are cast directly, so the detail row must already belong to a voucher.
            int midx = (int)_dtRowDet["midx"];
            int seq = (int)_dtRowDet["seq"];
            // detCount is used below to check whether this line is the only line of its voucher.
            int detCount = GetSeqCount(midx);
            DataRow dr = null;
            int isNewMast = 0;
            int midx2 = 0;
            int newSeq = -1;
            // A target voucher must have the new date and the same office, must not be receipted
            // and must not be the current voucher; in sale mode it must also share gcode.
            string filter = $@"dealdate = '{_dealdate}' 
AND ocode = {_dtRowDet["ocode"]}
AND receipt_yn = 0
AND midx <> {midx}";
            string filterForGcode = m_bizMode == BizMode.PURCHASE ? filter : filter + $" AND gcode = {_dtRowDet["gcode"]}"; 
            // The largest matching midx in the detail table is taken. When none matches,
            // FindEmptyMidx is asked for one.
            object midX = m_dtTableDet.Compute("MAX(midx)", filterForGcode);
            if (midX == DBNull.Value) midX = this.FindEmptyMidx(_dealdate, (int)_dtRowDet["ocode"], midx);
            midx2 = midX == DBNull.Value ? 0 : (int)midX;
            // When no target exists and this is the voucher's only line, the voucher's own date is
            // changed in place (the else branch). Otherwise the line moves, for example one line
            // of a three-line voucher moved to a date with no voucher gets a new master through
            // InsertMaster.
            if (midx2 <= 0 && detCount == 1)
            {
                isNewMast = 1;
            }

            if (isNewMast == 0)
            {
                if (midx2 == 0)
                {
                    // 마스터의 행을 추가해서 MIDX를 얻어냄
                    dr = InsertMaster(_dtRowDet);
                    if (dr == null)
                        return false;
                    midx2 = (int)dr["midx"];
                    // A new master starts at sequence 1. For an existing target newSeq stays −1,
                    // and UpdateMidx returns the sequence it assigned through the ref argument.
                    newSeq = 1;
                }
                else
                {
                    dr = m_dtTableMst.Rows.Find(midx2);
                }

                _dtRowDet["seq"] = -1;      // SEQ 값을 바꾸기 전에 잘못된 값 출력을 방지하기 위해 -1 할당
                _dtRowDet["midx"] = midx2;
                _dtRowDet["data_updater"] = GVar.LoginUser.UserCode;

                // 딜데이트를 드래그했을때 다른 전표로 넘어가는 에러 나는것 해결
                DataTable dtMstDelDate = m_dtTableMst.Clone();
                // The copy carries the target's midx and date to UpdateMidx, and the real master
                // row _dtRowMstFrom is left unchanged.
                dtMstDelDate.ImportRow(_dtRowMstFrom);
                DataRow _dtRowMstDelDate = dtMstDelDate.Rows[0];
                _dtRowMstDelDate["midx"] = dr["midx"];
                _dtRowMstDelDate["dealdate"] = dr["dealdate"];

                // Whether the detail log is skipped follows IsNewMaster for the old voucher, but
                // while IsMdiActiveYn is set the log is kept once and the flag is reset.
                m_dbDet.IsSkipLog = IsNewMaster(midx);
                if (m_dbDet.IsSkipLog && IsMdiActiveYn)
                {
                    m_dbDet.IsSkipLog = false;
                    IsMdiActiveYn = false;
                }
                if (!m_dbDet.UpdateMidx(_dtRowMstDelDate, _dtRowDet, ref newSeq))
                    return false;

                // The linked return line's origin pointers are moved to the new voucher and the
                // sequence returned by UpdateMidx.
                if (GVar.ConfigDB.AddonChangeReturnDate && m_iReturnMidx != 0 && m_iReturnSeq != 0)
                {
                    string sql = $@"UPDATE sale_d SET origin_midx = {midx2}, origin_seq = {newSeq} WHERE midx = {m_iReturnMidx} AND seq = {m_iReturnSeq}";
                    GVar.Db.ExecuteNonQuery(sql);
                }
                // After the master columns are copied, AcceptChanges marks the detail row
                // unchanged, since the database has already been updated.
                RefreshMastColumnsInDetRow(_dtRowDet, midx2, true);

                _dtRowDet.AcceptChanges();
            }
            else
            {
                // A false result from ChangedAssign ends the method with false before anything is
                // saved.
                if (!_dtRowMstFrom.ChangedAssign("dealdate", _dealdate))
                    return false;
                if (!UpdateMaster("dealdate", _dtRowMstFrom))
                    return false;
                // The updater is written only when ChangedAssign reports a change, while
                // UpdateRowUpdated runs every time.
                if (_dtRowDet.ChangedAssign("data_updater", GVar.LoginUser.UserCode))
                    m_dbDet.UpdateRowUpdater(_dtRowDet);
                m_dbDet.UpdateRowUpdated(_dtRowDet);

                // If the table's last row still points at the moved voucher, its master columns
                // are cleared.
                DataRow dr2 = m_dtTableDet.Rows[m_dtTableDet.Rows.Count - 1];
                if (dr2["midx"] != DBNull.Value && (int)dr2["midx"] == midx)
                    ClearMastColumnsInDetRow(dr2);
            }

            return true;
        }

        #endregion 데이터 저장/삭제 함수
    }


}
