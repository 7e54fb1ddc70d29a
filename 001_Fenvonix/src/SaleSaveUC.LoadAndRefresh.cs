/*
 * Loads the sale-entry screen's data from the database into DataTables bound to the grids: slip
 * masters, detail lines, product sub-lines, and the chosen customer's info and balance.
 * RefreshSheet is the main path. It clears the sheet, runs LoadMaster and then LoadDetail with
 * matching filters, optionally fills category names, reloads customer info, and then restores
 * grouping, focus, selection and sums. State is shared through fields: the master, detail, product
 * and sum tables, the cached customer row m_dtRowCust with m_ccode and m_car_code, and
 * m_isFirstQuery, which LoadDetail clears so both loads of the first refresh use the initial
 * single-date filter.
 */
using System;
using System.Data;
using System.Linq;

namespace Fenvonix {
    public partial class SaleSaveUC : MdiChildCommon {

        #region Member Functions

        /// <summary>
        /// Removes master rows whose slip has no detail line with a positive seq. A row is dropped
        /// from m_dtTableMst only after DeleteEmptyMaster reports success, so a failed database
        /// delete keeps its row on screen.
        /// </summary>
        private void DeleteEmptyMasters() {
            if (m_dtTableMst == null) {
                return;
            }
            // Rows are collected first and removed after the loop, because removing from Rows
            // while enumerating it throws.
            System.Collections.Generic.List<System.Data.DataRow> delList = new System.Collections.Generic.List<System.Data.DataRow>();
            foreach (System.Data.DataRow rowMaster in m_dtTableMst.Rows) {
                if (GetSeqCount((int)rowMaster["midx"]) == 0) {
                    if (m_dbMst.DeleteEmptyMaster((int)rowMaster["midx"])) {
                        delList.Add(rowMaster);
                    }
                }
            }
            for (int delListCount = 0; delListCount < delList.Count; delListCount++) {
                m_dtTableMst.Rows.Remove(delList[delListCount]);
            }
        }

        /// <summary>
        /// Counts the detail rows of one slip through DataTable.Compute. Rows with seq 0 or below
        /// are excluded, so a slip holding only such rows counts as empty. The cast assumes COUNT
        /// returns an int.
        /// </summary>
        private int GetSeqCount(int _midx) {
            return (int)m_dtTableDet.Compute("COUNT(seq)", "midx = " + _midx.ToString() + " AND seq > 0");
        }

        /// <summary>
        /// Resets the customer fields, the balance labels and all sum grids. The detail table is
        /// emptied only when _isClearDetail is true and the table exists.
        /// </summary>
        private void ClearCustomerInfo(bool _isClearDetail) {
            // With false, every branch of EnabledCustomerCarInfo leaves the VAT type combo
            // disabled.
            EnabledCustomerCarInfo(false);

            m_dtRowCust = null;
            txtName.Text = string.Empty;
            txtTelNo1.Text = string.Empty;
            txtHpNo.Text = string.Empty;
            txtCarNumber2.Text = string.Empty;
            txtCarYear.Text = string.Empty;
            txtCarOrigin.Text = string.Empty;

            this.SetIndicateCustMemo(false);
            
            cmbVattype.SelectedIndex = -1;
            txtDcRate.Text = "0";
            txtBalance.Content = string.Empty;
            txtPreBala.Content = string.Empty;
            ClearSumGridAll();
            if (_isClearDetail && m_dtTableDet != null) {
                m_dtTableDet.Clear();
            }

            // Business number and address stay hidden until RefreshCustomerInfo loads a customer,
            // which shows the address again.
            txtBusinessNo.Visibility = System.Windows.Visibility.Collapsed;
            txtCustAddr.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the slip header inputs and forgets the last master index (-1).
        /// </summary>
        private void ClearMstData() {
            // The flag is true only while the header controls below are being reset.
            m_isClearMstData = true;

            m_lastMidx = -1;
            deDlivydate.EditValue = null;
            txtRemarks.Text = string.Empty;
            txtKm.Text = string.Empty;
            chkAddRepairYn.IsChecked = false;
            fbMstCharger.ClearTextAndCode();

            m_isClearMstData = false;
        }

        /// <summary>
        /// Sets whether the VAT type combo can be edited. It is locked when the user lacks input
        /// rights on customer management, or when the fixed-VAT setting is "1". Otherwise it
        /// follows _isEnabled.
        /// </summary>
        private void EnabledCustomerCarInfo(bool _isEnabled){
            if (!GVar.Auth.GetValue("CustomersManageUC", 
                Fenvonix.DbObject.AuthorityType.INPUT, false, true)){
                this.cmbVattype.IsEnabled = false;

                return;
            }
            if (GVar.ConfigDB.GetValue("부가세구분고정", "0").ToString() == "1") {
                this.cmbVattype.IsEnabled = false;
                return;
            }
            else {
                this.cmbVattype.IsEnabled = _isEnabled;
            }
        }

        /// <summary>
        /// Shows whether the customer has a memo by drawing the memo button bold and blue; without
        /// a memo it is normal and black.
        /// </summary>
        private void SetIndicateCustMemo(bool _isExistMemo) {
            if (_isExistMemo) {
                this.btnMemo.FontWeight = System.Windows.FontWeights.Bold;
                this.btnMemo.Foreground = System.Windows.Media.Brushes.Blue;
            }
            else {
                this.btnMemo.FontWeight = System.Windows.FontWeights.Normal;
                this.btnMemo.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Does nothing until the sum table exists. Otherwise it resets the remembered sum keys and
        /// blanks every sum row.
        /// </summary>
        private void ClearSumGridAll() {
            if (m_dtTableSum == null) {
                return;
            }

            // The remembered customer, slip, date, month and year are reset to zero or
            // DateTime.MinValue, so no earlier sum key survives a clear.
            m_oldSumCCode = 0;
            m_oldSumMidx = 0;
            m_oldSumDate = DateTime.MinValue;
            m_oldSumMonth = DateTime.MinValue;
            m_oldSumYear = 0;

            for (int r = 0; r < m_dtTableSum.Rows.Count; r++) {
                ClearSumGridRow(r);
            }
        }

        private void ClearSumGridRow(int _rowidx) {
            // Column 0 is skipped, so each row keeps its first cell and only the value cells
            // become DBNull.
            for (int c = 1; c < m_dtTableSum.Columns.Count; c++) {
                m_dtTableSum.Rows[_rowidx][c] = DBNull.Value;
            }
        }



        /// <summary>
        /// Reloads the whole sheet and returns false if the master or detail query fails or the
        /// requested slip is missing. With _midx &gt; 0 only that slip is loaded; with -1 the date
        /// range and current car are used. _activeDetailSeq, with _activeMidx or else _midx, picks
        /// the row to focus. _keepSelectedItems reselects the earlier (midx, seq) pairs after the
        /// reload.
        /// </summary>
        private bool RefreshSheet(int _midx = -1, int _activeDetailSeq = -1, int _activeMidx = -1, bool _keepSelectedItems = false) {
            // Selection is read before ClearSheet, because the grid's selected items are gone
            // after the reload.
            int[,] selectedSeqs = null;
            if (_keepSelectedItems) {
                selectedSeqs = this.GetSelectedSeqs();
            }

            ClearSheet();

            // With no car chosen and no slip number there is nothing to query, so the sheet stays
            // empty and this counts as success.
            if (fbCustomerCar.Text == string.Empty && _midx == -1) {
                return true;
            }
            // LoadMaster must run before LoadDetail. LoadDetail clears m_isFirstQuery, which both
            // queries read.
            if (!LoadMaster(_midx)) return false;
            if (!LoadDetail(_midx)) return false;
            // Category names are filled only when the form setting is "True"; the default is
            // "True".
            if (m_cfgForm.GetValue("전표분류명표기", "True") == "True") {
                LoadFixCategory();
            }

            // When one slip is opened, its car code comes from the loaded master row. The car box,
            // customer info and deal date then follow that slip instead of the current selection.
            if (_midx > 0) {
                m_car_code = GMod.ConvertToInt(m_dtTableMst.Rows[0]["car_code"]);
                fbCustomerCar.FindNameByCode(m_dtTableMst.Rows[0]["car_code"].ToString(), GVar.Db);
                RefreshCustomerInfo(m_car_code, false, false);
                ChangeDealdateValue((DateTime)m_dtTableMst.Rows[0]["dealdate"]);
            }
            else if (m_dtRowCust == null) {
                RefreshCustomerInfo(m_car_code, false, false);
            }
            m_iLastRefreshMidx = _midx;

            this.AddNewRow(-1);

            // Division 1 groups the grid by deal date and division 2 by slip. Those columns carry
            // a "_" prefix added in LoadDetail's SQL.
            if (m_iDivision > 0) {
                dataGrid1.ClearGrouping();
                switch (m_iDivision) {
                    case 1: dataGrid1.Columns["dealdate_real"].GroupIndex = 0; break;
                    case 2: dataGrid1.Columns["midx_real"].GroupIndex = 0; break;
                }

                dataGrid1.ExpandAllGroups();
            }

            bool isFocused = false;
            int tempMidx = (_activeMidx == -1 ? _midx : _activeMidx);
            if (tempMidx > 0 && _activeDetailSeq > 0) {
                // The key values must be given in the same order as the primary key built in
                // LoadDetail: midx, then seq.
                System.Data.DataRow row = m_dtTableDet.Rows.Find(new object[] { tempMidx, _activeDetailSeq });
                if (row != null) {
                    int index = m_dtTableDet.Rows.IndexOf(row);
                    tableView1.FocusedRowHandle = dataGrid1.GetRowHandleByListIndex(index);
                    // For row handle 0 the current-item handler is called directly, with the
                    // focused row as both the new and the old item.
                    if (tableView1.FocusedRowHandle == 0) {
                        object focusedRow = tableView1.Grid.GetRow(tableView1.FocusedRowHandle);
                        dataGrid1_CurrentItemChanged(tableView1,
                            new DevExpress.Xpf.Grid.CurrentItemChangedEventArgs(null, focusedRow, focusedRow));
                    }
                    isFocused = true;
                }
            }
            // If no row was focused, the last row is focused.
            if (isFocused == false) {
                tableView1.MoveLastRow();
            }
            // The current column becomes the first column that IsTabStopColumn accepts. If none
            // qualifies, no scroll or editor timer is set up.
            dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(this.IsTabStopColumn);
            if (dataGrid1.CurrentColumn != null) {
                dataGrid1.View.ScrollIntoView(dataGrid1.View.FocusedRowHandle);
                // A 100 ms one-shot timer opens the cell editor after the grid finishes loading.
                // The first tick stops the timer, so it fires once.
                System.Windows.Threading.DispatcherTimer timerShowEditor = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                timerShowEditor.Tick += (s, e) => {
                    timerShowEditor.Stop();

                    // bool.Parse accepts only "True" or "False" in any letter case, so the form
                    // setting must hold one of these.
                    bool isMemoWindowOpen = bool.Parse(m_cfgForm.GetValue("거래처메모창자동열기", "False"));
                    System.Windows.Window existMemoWindow = Fenvonix.Modules.ControlsUtil.GetExistWindow(typeof(CustomerMemoWindow));
                    // The editor is skipped only when memo auto-open is on and a memo window
                    // already exists; otherwise it opens if no editor is active.
                    if (!isMemoWindowOpen || existMemoWindow == null) {
                        if (tableView1.ActiveEditor == null) {
                            tableView1.ShowEditor(true);
                        }
                    }
                };
                timerShowEditor.Start();
            }

            if (_keepSelectedItems) {
                // GetSelectedSeqs returns null when nothing was selected, and that counts as zero
                // pairs.
                int selectedCount = selectedSeqs == null ? 0 : selectedSeqs.GetLength(0);
                for (int i = 0; i <= (selectedCount - 1); i++) {
                    System.Data.DataRow row = m_dtTableDet.Rows.Find(new object[] { selectedSeqs[i, 0], selectedSeqs[i, 1] });
                    if (row != null) {
                        int index = m_dtTableDet.Rows.IndexOf(row);
                        if (index >= 0) {
                            int handleIndex = dataGrid1.GetRowHandleByListIndex(index);
                            if (handleIndex >= 0) {
                                dataGrid1.SelectItem(handleIndex);
                            }
                        }
                    }
                }
            }
            else {
                dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
            }

            // When the detail table ends up with exactly one row, all sum grids are recomputed.
            if (m_dtTableDet.Rows.Count == 1) {
                this.RefreshSumGridAll(true, true, true);
            }

            // The previous balance is computed from the start of the period, the first day of the
            // month in month mode.
            DisplayPreBalance(GetDate1());

            return true;
        }

        /// <summary>
        /// Returns the selected rows as (KeyField, KeyField2) pairs, or null if nothing is
        /// selected. Rows whose second key is 0 or less are skipped without shrinking the array.
        /// Example: three selected rows, one with seq 0, fill rows 0 and 1, and row 2 stays (0, 0).
        /// </summary>
        private int[,] GetSelectedSeqs() {
            if (dataGrid1.SelectedItems.Count == 0) {
                return null;
            }
            int[,] retValue = new int[dataGrid1.SelectedItems.Count, 2];
            int index = -1;
            foreach (System.Data.DataRowView rowView in dataGrid1.SelectedItems) {
                // index advances only for kept rows, so the filled pairs are packed at the front
                // of the array.
                if ((int)rowView[m_dbDet.KeyField2] > 0) {
                    index++;
                    retValue[index, 0] = (int)rowView[m_dbDet.KeyField];
                    retValue[index, 1] = (int)rowView[m_dbDet.KeyField2];
                }
            }

            return retValue;
        }

        /// <summary>
        /// Replaces m_dtTableMst with the master rows for one slip or for the period and car. It
        /// returns false if the query yields no table, or if a requested slip number is not found,
        /// in which case the user is also shown a message.
        /// </summary>
        private bool LoadMaster(int _midx) {
            if (m_dtTableMst != null) {
                m_dtTableMst.Dispose();
                m_dtTableMst = null;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // is_new is added as a constant 0 column on every loaded master row. The inner joins
            // to employees keep only masters whose creator and updater codes match an employee.
            sb.Append("select m.*, 0 AS is_new");
            sb.Append(", e1.name AS data_updater_name, e2.name AS data_creator_name");
            sb.AppendFormat(" from {0} m", MST_TABLE_NAME);
            sb.Append(" inner join employees e1 on m.data_updater=e1.code");
            sb.Append(" inner join employees e2 on m.data_creator=e2.code");
            if (_midx > 0) {
                sb.AppendFormat(" WHERE m.midx = {0}", _midx);
            }
            else {
                // On the first query, a DealYearMonth of exactly 10 characters is used as one deal
                // date. After that the date controls give the range.
                if (m_isFirstQuery && m_initParm.DealYearMonth.Length == 10) {
                    sb.AppendFormat(" WHERE m.dealdate = '{0}'", m_initParm.DealYearMonth);
                }
                else {
                    sb.AppendFormat(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", GetDateText1(), GetDateText2());
                }

                sb.AppendFormat(" AND m.car_code = {0}", fbCustomerCar.GetCodeToInt(0));
            }

            // When the cached customer is not shared across offices, only slips of the logged-in
            // user's office are loaded.
            if (m_dtRowCust!=null && !(bool)m_dtRowCust["custshare"]) {
                sb.AppendFormat(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);
            }
            
            string sql = sb.ToString();
            if (m_dtTableMst != null) {
                m_dtTableMst.Dispose();
            }
            m_dtTableMst = GVar.Db.GetDataTable(sql, true, false);
            if (m_dtTableMst == null) return false;
            // The primary key lets rows be looked up by master index. The key column then accepts
            // null again.
            GVar.Db.CreateTablePrimaryKey(m_dtTableMst, new string[] { m_dbMst.KeyField });
            m_dtTableMst.Columns[m_dbMst.KeyField].AllowDBNull = true;
            if (_midx > 0 && m_dtTableMst.Rows.Count == 0) {
                System.Windows.MessageBox.Show(string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})", _midx));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rebuilds m_dtTableDet from detail lines joined with their master, fix preset, office
        /// price and employee, using the same filters as LoadMaster. In sale mode it fills
        /// issue_dttime from tax invoices. It then sets a (midx, seq) primary key and binds the
        /// table to dataGrid1.
        /// </summary>
        private bool LoadDetail(int _midx = -1) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Clear();
            sb.Append("select m.dealdate, m.dealseq, m.dealnum, m.receipt_yn, m.receipt_date, m.ocode, m.ccode, m.car_code");
            sb.Append(", d.midx, d.seq, d.slip_type, d.input_type, d.fcode, d.fname, d.fcomment, d.tax_type, d.tax_type as tax_type_origin, d.price, d.sup_amt, d.vat, d.dc, d.tot_amt, d.charge_code");
            sb.Append(", d.remarks, d.taxno, d.data_created, d.data_creator, d.data_updated, d.data_updater, d.completedate, d.acdntat");
            sb.Append(", f.fix_cate_code, e.name AS charge_name, fd.price as baseprice");
            // issue_dttime and the fclassnm columns start empty and are filled after the query:
            // issue_dttime below in sale mode, the fclassnm columns by LoadFixCategory.
            sb.Append(", '' AS issue_dttime");
            sb.Append(", CONCAT('_', m.dealdate) as dealdate_real");
            sb.Append(", CONCAT('_', m.midx) as midx_real");
            sb.Append(",'' AS fclassnm1, '' AS fclassnm2, '' AS fclassnm3");
            if (m_bizMode == BizMode.SALE && m_cfgForm.GetValue("세금계산서작성일자조회", "False") == "True"){
                sb.Append(" ,stm.writedate");
            }
            // molit_yn is true when a result code is present.
            sb.Append(", (d.molit_resultcode IS NOT NULL) as molit_yn");
            sb.Append(", d.molit_imprmn_no, d.molit_resultcode, d.molit_resultdetail");
            sb.Append(", d.molit_recept_upd_sn, d.molit_upd_code, d.molit_upd_reason");

            sb.AppendFormat(" from {0} m", MST_TABLE_NAME);
            sb.AppendFormat(" inner join {0} d on m.midx = d.midx", DET_TABLE_NAME);
            sb.Append(" inner join fix_preset_m f on d.fcode = f.code");
            sb.AppendFormat(" inner join fix_preset_d fd on (f.code = fd.fcode and fd.ocode = {0})", GVar.LoginUser.OfficeCode);
            sb.Append(" inner join employees e on d.charge_code = e.code");
            if (m_bizMode == BizMode.SALE && m_cfgForm.GetValue("세금계산서작성일자조회", "False") == "True") {
                sb.Append(" LEFT JOIN sale_tax_m AS stm ON d.taxno = stm.midx");
            }

            if (_midx > 0) {
                sb.AppendFormat(" WHERE m.midx = {0}", _midx);
            }
            else {
                if (m_isFirstQuery && m_initParm.DealYearMonth.Length == 10) {
                    sb.AppendFormat(" WHERE m.dealdate = '{0}'", m_initParm.DealYearMonth);
                } else {
                    sb.AppendFormat(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", GetDateText1(), GetDateText2());
                }

                sb.AppendFormat(" AND m.car_code = {0}", fbCustomerCar.GetCodeToInt(0));
            }
            if (m_dtRowCust != null && !(bool)m_dtRowCust["custshare"]) {
                sb.AppendFormat(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);
            }

            // Lines are ordered by date and slip first. Sort option 1 then orders by name and
            // option 2 by remarks, with seq as the last key in every option.
            sb.AppendFormat(" order by m.dealdate, m.midx");
            switch (this.cmbSort.SelectedIndex) {
                case 1: sb.AppendFormat(", d.fname, d.seq"); break;
                case 2: sb.AppendFormat(", d.remarks, d.seq"); break;
                default: sb.AppendFormat(", d.seq"); break;
            }

            string sql = sb.ToString();
            if (m_dtTableDet != null) {
                m_dtTableDet.Dispose();
            }

            m_dtTableDet = GVar.Db.GetDataTable(sql, true, false);
            // Cleared here and not in LoadMaster, so the master and detail queries of the same
            // refresh see the same first-query filter.
            m_isFirstQuery = false;
            if (m_dtTableDet == null) return false;
            // In sale mode the issue time of each referenced tax invoice is fetched in one query.
            // Example: taxnos 12 and 15 build "m.midx IN (12, 15)" limited to the login office.
            if (m_bizMode == BizMode.SALE) {

                var rowsWithTaxno = m_dtTableDet.AsEnumerable().Where(row => {
                    var taxnoValue = row.Field<object>("taxno");
                    return taxnoValue != null && taxnoValue != DBNull.Value;
                }).ToList();




                if (rowsWithTaxno.Count > 0) {
                    string value = string.Empty;
                    string selectSql = string.Empty;
                    selectSql = "SELECT m.midx ,m.issue_dttime FROM sale_tax_m as m";
                    selectSql += " where ";

                    // A row whose taxno cannot be read as an int ends the loop.
                    value += "(";
                    for (int i = 0; i <= rowsWithTaxno.Count - 1; i++) {
                        var taxnoValue = rowsWithTaxno[i].Field<int?>("taxno");
                        if (taxnoValue.HasValue == false) {
                            break;
                        }
                        value += rowsWithTaxno[i].Field<int>("taxno");
                        if (i < rowsWithTaxno.Count - 1) {
                            value += ", ";
                        }
                    }
                    value += ")";
                    selectSql += string.Format(" m.midx IN {0}", value);
                    selectSql += string.Format(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);

                    // If this query returns no table, issue_dttime stays empty. Each row with a
                    // taxno takes the issue time of the first matching invoice.
                    DataTable dtWriteDateInfo = GVar.Db.GetDataTable(selectSql, true, false);
                    if (dtWriteDateInfo != null)
                    {
                        for (int i = 0; i < m_dtTableDet.Rows.Count; i++) {
                            if (m_dtTableDet.Rows[i]["taxno"] != DBNull.Value) {
                                int taxnoKey = Convert.ToInt32(m_dtTableDet.Rows[i]["taxno"]);
                                var matchedRows = dtWriteDateInfo.Select(string.Format("midx = {0}", taxnoKey)).ToList();
                                if (matchedRows != null && matchedRows.Count > 0) {
                                    m_dtTableDet.Rows[i]["issue_dttime"] = matchedRows[0]["issue_dttime"].ToString();
                                }
                            }
                        }
                        // AcceptChanges returns the filled rows to Unchanged, so these
                        // display-only values are not pending changes.
                        m_dtTableDet.AcceptChanges();
                    }
                }
            }

            // The key is set after all filling. Its column order (KeyField, then KeyField2) must
            // match the Find calls in RefreshSheet.
            GVar.Db.CreateTablePrimaryKey(m_dtTableDet, new string[] { m_dbDet.KeyField, m_dbDet.KeyField2 });
            m_dtTableDet.Columns[m_dbDet.KeyField].AllowDBNull = true;
            dataGrid1.ItemsSource = m_dtTableDet;
            return true;
        }
        /// <summary>
        /// Loads the product lines of one detail line into dataGrid2. A negative master index or a
        /// seq of 0 or less just unbinds the grid and returns true without a query.
        /// </summary>
        private bool LoadDetailProd(int _midx, int _seq) {
            if (_midx < 0 || _seq <= 0) {
                dataGrid2.ItemsSource = null;
                return true;
            }

            string sql = GetSqlProd();
            sql += string.Format(" WHERE dp.midx = {0} AND dp.seq = {1}", _midx, _seq);
            sql += " ORDER BY dp.subseq";
            if (m_dtTableDetProd != null) {
                m_dtTableDetProd.Dispose();
            }
            m_dtTableDetProd = GVar.Db.GetDataTable(sql, true, false);
            // Product rows are keyed by three fields, and the first two key columns accept null
            // again after the key is set.
            GVar.Db.CreateTablePrimaryKey(m_dtTableDetProd, new string[] { m_dbDetProd.KeyField, m_dbDetProd.KeyField2, m_dbDetProd.KeyField3 });
            m_dtTableDetProd.Columns[m_dbDetProd.KeyField].AllowDBNull = true;
            m_dtTableDetProd.Columns[m_dbDetProd.KeyField2].AllowDBNull = true;
            dataGrid2.ItemsSource = m_dtTableDetProd;
            return true;
        }

        /// <summary>
        /// Builds the product-line SELECT without a WHERE clause so callers can append their own
        /// filter. Inner joins drop lines without a matching product, office price row or
        /// storehouse. The LEFT JOIN keeps products that have no work id.
        /// </summary>
        private string GetSqlProd() {
            string sql = "SELECT dp.midx, dp.seq, dp.subseq, dp.pcode, dp.scode, dp.pname, dp.pnorm, dp.punit,"
                + " dp.pstate, dp.tax_type, dp.qty, dp.price, dp.sup_amt, dp.vat, dp.dc, dp.tot_amt, dp.remarks, dp.taxno"
                + ", p.tax_yn, pd.buyprice, pd.saleprice, pd.baseprice, p.code1 as pcode1, sh.name AS sname, m.ocode, m.ccode, m.car_code"
                + ", p.stock_mng_yn, p.remarks as prod_remarks, mwi.work_id as molit_work_id, mwi.name as molit_work_id_name"
                + ", dp.data_created, dp.data_creator, dp.data_updated, dp.data_updater"
                + " FROM " + PROD_TABLE_NAME + " dp"
                + " INNER JOIN " + DET_TABLE_NAME + " d ON (dp.midx = d.midx AND dp.seq = d.seq)"
                + " INNER JOIN " + MST_TABLE_NAME + " m ON d.midx = m.midx"
                + " INNER JOIN product_m p ON dp.pcode = p.code"
                + " INNER JOIN product_d pd ON (p.code = pd.pcode AND m.ocode = pd.ocode)"
                + " INNER JOIN storehouses sh ON dp.scode = sh.code"
                + " LEFT JOIN molit_work_id mwi ON mwi.code = p.molit_work_id_code";

            return sql;
        }
        /// <summary>
        /// In month mode (index 0), appending "-01" to the year-month text gives the first day. In
        /// day mode both range ends are the chosen day, so the range covers that one day.
        /// </summary>
        private string GetDateText1() {
            if (cmbDateKind.SelectedIndex == 0) {
                return btnDate.Content + "-01";
            }
            else {
                return dtpDate.DateText;
            }
        }
        /// <summary>
        /// The DateTime form of the range start, parsed the same way as GetDateText1.
        /// </summary>
        private DateTime GetDate1() {
            if (cmbDateKind.SelectedIndex == 0) {
                return DateTime.Parse(btnDate.Content + "-01");
            }
            else {
                return dtpDate.DateTime;
            }
        }

        /// <summary>
        /// In month mode this is the month's last day as yyyy-MM-dd; in day mode it is the same day
        /// as the start.
        /// </summary>
        private string GetDateText2() {
            if (cmbDateKind.SelectedIndex == 0) {
                return Fenvonix.Modules.DateTimeUtil.LastDayOfMonth(DateTime.Parse(btnDate.Content + "-01")).ToString("yyyy-MM-dd");
            }
            else {
                return dtpDate.DateText;
            }
        }

        /// <summary>
        /// The DateTime form of the range end, matching GetDateText2.
        /// </summary>
        private DateTime GetDate2() {
            if (cmbDateKind.SelectedIndex == 0) {
                return Fenvonix.Modules.DateTimeUtil.LastDayOfMonth(DateTime.Parse(btnDate.Content + "-01"));
            }
            else {
                return dtpDate.DateTime;
            }
        }
        /// <summary>
        /// A date on the last closing date itself also counts as closed.
        /// </summary>
        private bool IsClosedDate(DateTime _date) {
            if (DateTime.Compare(_date, GVar.ConfigDB.LastClosingDate) <= 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the three category names of each detail line's fix category from m_dtFixCategory.
        /// The category table is built first if it is missing or empty. Lines with no matching
        /// category keep empty names.
        /// </summary>
        private void LoadFixCategory() {
            if (m_dtFixCategory == null || m_dtFixCategory.Rows.Count == 0) {
                InitFixCategory();
            }
            foreach (System.Data.DataRow _rowDet in m_dtTableDet.Rows) {
                System.Data.DataRow[] rows = m_dtFixCategory.Select(" code = " + _rowDet["fix_cate_code"].ToString());
                if (rows.Length == 0) {
                    continue;
                }
                _rowDet["fclassnm1"] = rows[0]["fclassnm1"];
                _rowDet["fclassnm2"] = rows[0]["fclassnm2"];
                _rowDet["fclassnm3"] = rows[0]["fclassnm3"];
                // Each filled row is accepted so the names do not appear as edits.
                _rowDet.AcceptChanges();
            }
        }

        /// <summary>
        /// Clears the customer and header fields, then loads the customer and car for _carCode and
        /// shows names, phones, car data, VAT type, discount and balance. Being async void,
        /// everything up to the SyncData await runs before control returns, so RefreshSheet
        /// continues with the fields already filled. Callers cannot wait for the sync itself.
        /// </summary>
        private async void RefreshCustomerInfo(int _carCode, bool _isClearDetail, bool _isShowWin = false) {
            this.ClearCustomerInfo(_isClearDetail);
            this.ClearMstData();

            // With no car only the balance is refreshed.
            if (_carCode <= 0) {
                RefreshBalance();
                return;
            }

            m_car_code = _carCode;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("select c.code, c.cust_ocode, co.comp_name as cust_oname, c.comp_name, c.comp_alias, c.telno, c.hpno, c.faxno, c.tradestop_yn, c.vattype, LEFT(c.memo, 1) AS `memo`");
            // Sale and buy read opposite balances. In sale mode cur_baln is receivables and
            // cur_bal is receivables minus arrears; in buy mode they are swapped. Business details
            // come from the customer office in sale mode and from the customer record in buy mode.
            switch (m_bizMode) {
                case BizMode.SALE:
                    sb.Append(", c.sale_dcrate AS dcrate, c.cur_recvbl AS cur_baln");
                    sb.Append(", c.cur_recvbl - c.cur_arrear AS cur_bal ");
                    sb.Append(", co.ceo_name, co.biz_status, co.biz_item, co.comp_sn");
                    break;
                case BizMode.BUY:
                    sb.Append(", c.buy_dcrate AS dcrate, c.cur_arrear AS cur_baln");
                    sb.Append(", c.cur_arrear - c.cur_recvbl AS cur_bal ");
                    sb.Append(", c.ceo_name, c.biz_status, c.biz_item, c.comp_sn");
                    break;
            }
            sb.Append(", c.biztype ");
            sb.Append(", c.addr_m, c.addr_d");
            sb.Append(", c.ocode, c.custshare");
            sb.Append(", cc.number AS car_number, cc.car_origin, cc.name as car_name, cc.number2 AS car_number2, cc.year AS car_year, cc.cc AS car_cc");
            sb.Append(" from customers c");
            sb.Append(" INNER JOIN customer_car cc ON c.code = cc.ccode");
            sb.Append(" LEFT JOIN customer_offices co ON c.cust_ocode = co.code");
            sb.AppendFormat(" where cc.code = {0}", _carCode);

            string sql = sb.ToString();
            System.Data.DataTable dt = GVar.Db.GetDataTable(sql, true, false);
            if (dt == null) {
                return;
            }

            // Only the first row is used; a car code is expected to match one customer row.
            m_dtRowCust = dt.Rows[0];
            m_ccode = (int)m_dtRowCust["code"];
            switch (m_bizMode) {
                case BizMode.BUY:
                    txtName.Text = m_dtRowCust["ceo_name"].ToString();
                    break;
                case BizMode.SALE:
                    txtName.Text = m_dtRowCust["comp_name"].ToString();
                    break;
            }
            txtTelNo1.Text = m_dtRowCust["telno"].ToString();
            txtHpNo.Text = m_dtRowCust["hpno"].ToString();
            txtCarNumber2.Text = m_dtRowCust["car_number2"].ToString();
            txtCarYear.Text = m_dtRowCust["car_year"].ToString();
            // Car origin 0 selects the first label and any other value the second; a DBNull value
            // is passed to GMod.ConvertToInt.
            txtCarOrigin.Text = GMod.ConvertToInt(m_dtRowCust["car_origin"]) == 0 ? "국산차" : "외제차";
            // The stored VAT type is used directly as the combo index.
            cmbVattype.SelectedIndex = Convert.ToInt32(m_dtRowCust["vattype"]);
            txtDcRate.Text = m_dtRowCust["dcrate"].ToString();
            txtCustAddr.Visibility = System.Windows.Visibility.Visible;
            txtCustAddr.Content = string.Format("주소 : {0}", m_dtRowCust["addr_m"].ToString() + " " + m_dtRowCust["addr_d"].ToString());
            EnabledCustomerInfo(true);
            if (m_bizMode == BizMode.BUY) {
                lblBalanceCaption.Content = "미불금";
            }
            else {
                lblBalanceCaption.Content = "미수금:";
            }

            // Balance is skipped when the hide-sum option is 1. With the real-balance option it is
            // taken from RepairListTable.LastValue instead of the stored column, then rounded to
            // the configured number of decimals.
            if (cmbHideSumType.SelectedIndex != 1) {
                double cur_baln = GVar.ConfigDB.OptRealBalanceYn ? DbObject.RepairListTable.LastValue(m_ccode,
                    m_bizMode, -1) : (double)m_dtRowCust["cur_baln"];
                cur_baln = System.Math.Round(cur_baln, GVar.ConfigDB.OptAmtDecNum);
                m_cur_bal = (double)m_dtRowCust["cur_bal"];
                // For biztype "2", when the matching form setting is on, both balances are shown.
                // Example: 1500 and 1200.5 display as "1,500(1,200.5)".
                if (m_dtRowCust["biztype"].ToString() == "2" && m_cfgForm.GetValue("현상계잔액보기", "False") == "True") {
                    txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", cur_baln, m_cur_bal);
                }
                else {
                    txtBalance.Content = string.Format("{0:#,##0.#####}", cur_baln);
                }
            }

            // The query fetches only the first character of the memo, enough to tell whether a
            // memo exists.
            this.SetIndicateCustMemo(m_dtRowCust["memo"].ToString() != string.Empty);
            this.RefreshCustomerMemoWindow(_isShowWin, m_ccode, m_dtRowCust["comp_alias"].ToString());

            // The customer code is synced with the check server after the screen is updated.
            var client = new Modules.CustomerCheckServer();
            await client.SyncData(m_ccode.ToString(), "", "", "1", "");
        }

        /// <summary>
        /// Shows the balance of the current customer, or of the whole office when m_ccode is -1. It
        /// returns early when sums are hidden, or when no car is chosen and skipping all-customer
        /// totals is on (the default). A NULL sum leaves the label unchanged.
        /// </summary>
        public void RefreshBalance() {
            if (cmbHideSumType.SelectedIndex == 1) {
                return;
            }

            if (fbCustomerCar.Code == string.Empty && m_cfgForm.GetValue("전체거래처집계생략", "True") == "True") {
                return;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("SELECT");
            if (m_bizMode == BizMode.BUY) {
                sb.Append(" SUM(c.cur_arrear) AS cur_baln");
            }
            else {
                sb.Append(" SUM(c.cur_recvbl) AS cur_baln");
            }
            sb.Append(" FROM customers c");
            // m_ccode -1 means no customer, and the sum then covers the login office.
            if (m_ccode != -1) {
                sb.AppendFormat(" WHERE c.code = {0}", m_ccode);
            }
            else {
                sb.AppendFormat(" WHERE c.ocode = {0}", GVar.LoginUser.OfficeCode);
            }

            string sql = sb.ToString();
            object ret = GVar.Db.ExecuteScalarObject(sql);
            if (ret == null || ret == DBNull.Value) {
                return;
            }
            double cur_baln = 0;
            // The per-customer path applies the real-balance option and the two-balance format
            // used in RefreshCustomerInfo.
            if (m_ccode != -1) {
                cur_baln = GVar.ConfigDB.OptRealBalanceYn ? DbObject.RepairListTable.LastValue(m_ccode, m_bizMode, -1) : (double)ret;
                cur_baln = System.Math.Round(cur_baln, GVar.ConfigDB.OptAmtDecNum);
                if (m_dtRowCust != null && m_dtRowCust["biztype"].ToString() == "2" && m_cfgForm.GetValue("현상계잔액보기", "False") == "True") {
                    txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", cur_baln, m_cur_bal);
                }
                else { 
                    txtBalance.Content = string.Format("{0:#,##0.#####}", cur_baln);
                }
                if (m_dtRowCust != null) {
                    // The cached row is updated so it holds the balance just shown.
                    m_dtRowCust["cur_baln"] = cur_baln;
                }
            }
            else {
                cur_baln = System.Math.Round((double)ret, GVar.ConfigDB.OptAmtDecNum);
                txtBalance.Content = string.Format("{0:#,##0.#####}", cur_baln);
            }
        }

        /// <summary>
        /// Applies the same rules as EnabledCustomerCarInfo: the VAT combo stays locked without
        /// customer-management input rights or when the fixed-VAT setting is "1".
        /// </summary>
        private void EnabledCustomerInfo(bool _isEnabled)
        {
            if (!GVar.Auth.GetValue("CustomersManageUC",
                DbObject.AuthorityType.INPUT, false, true))
            {
                this.cmbVattype.IsEnabled = false;

                return;
            }
            if (GVar.ConfigDB.GetValue("부가세구분고정", "0").ToString() == "1")
            {
                this.cmbVattype.IsEnabled = false;
                return;
            }
            else
            {
                this.cmbVattype.IsEnabled = _isEnabled;
            }
        }
        #endregion
    }
}
