/*
 * Loads a customer's slips into a master table and a detail grid, and keeps the customer panel,
 * balances and VAT type in step with the chosen customer. RefreshSheet is the central path: it
 * clears the sheet, calls LoadMaster and LoadDetail for either one slip (midx) or the customer's
 * date range, adds a row, applies grouping, then restores focus and selection and updates totals
 * and the prior-day balance. Choosing a customer runs RefreshCustomerInfo first, which sets
 * m_dtRowCust; LoadDetail and RefreshBalance then read it. Changing the VAT combo writes the
 * customer's vattype and recomputes the selected detail rows through reCalcVat.
 */
using Fenvonix.DbObject;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Fenvonix
{
  public partial class BuySaveUC : MdiChildCommon
  {
    /// <summary>
    /// Builds one SELECT that joins master, detail, product, the login office's product data,
    /// employee, storehouse and maker, then fills extra columns in memory. The empty-string columns
    /// (cust_buy_name, pclassnm1-3) only reserve places for values written later. Returns false
    /// only when the main query yields no table; the second lookup failing just leaves
    /// cust_buy_name empty.
    /// </summary>
    private bool LoadDetail(int _midx = -1)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Clear();
      stringBuilder.Append("select m.dealdate, m.dealseq, m.dealnum, m.ocode, m.ccode, m.remarks AS m_remarks, m.receipt_yn, m.receipt_date");
      stringBuilder.Append(", d.midx,d.seq,d.slip_type,d.pcode,d.pname,d.pnorm, d.punit,d.qty,d.price,d.sup_amt,d.vat,d.dc,d.tot_amt,d.tax_type,d.scode,d.charge_code");
      stringBuilder.Append(",d.remarks,d.input_type,d.taxno,d.origin_midx,d.origin_seq,d.data_created, d.pricetype");
      stringBuilder.Append(", d.data_creator,d.data_updated,d.data_updater");
      stringBuilder.Append(", p.code1 AS pcode1, p.code2 AS pcode2, p.tax_yn, k.name AS maker_name, p.stock_mng_yn");
      stringBuilder.Append(", p.remarks AS prod_remarks, pd.buyprice, pd.baseprice");
      stringBuilder.Append(", e.name AS charge_name");
      stringBuilder.Append(", s.name AS sname");
      stringBuilder.Append(", pd.saleprice");
      stringBuilder.Append(" ,'' AS cust_buy_name");
      // Text copies of the deal date and slip number prefixed with '_' (slip 57 becomes "_57");
      // RefreshSheet groups on these columns when m_iDivision is 1 or 2.
      stringBuilder.Append(", CONCAT('_', m.dealdate) as dealdate_real");
      stringBuilder.Append(", CONCAT('_', m.midx) as midx_real");
      stringBuilder.Append(",p.prod_cate_code, '' AS pclassnm1, '' AS pclassnm2, '' AS pclassnm3");
      stringBuilder.AppendFormat(" from {0} m", this.MST_TABLE_NAME);
      stringBuilder.AppendFormat(" inner join {0} d on m.midx=d.midx", this.DET_TABLE_NAME);
      stringBuilder.Append(" inner join product_m p on d.pcode=p.code");
      // The per-office columns (buyprice, baseprice, saleprice) come from the product_d row of the
      // login user's office.
      stringBuilder.AppendFormat(" inner join product_d pd on (p.code=pd.pcode and pd.ocode={0})", GVar.LoginUser.OfficeCode);
      stringBuilder.Append(" inner join employees e on d.charge_code=e.code");
      stringBuilder.Append(" inner join storehouses s on d.scode=s.code");
      stringBuilder.Append(" inner join product_maker k on p.maker_code=k.code");
      // A positive _midx loads that single slip whatever the customer or date controls say;
      // otherwise rows are filtered by date and by the selected customer code.
      if (_midx > 0)
      {
        stringBuilder.AppendFormat(" WHERE m.midx = {0}", _midx);
      }
      else
      {
        // Only on the first query, and only when the initial parameter is a 10-character full day,
        // is a single day loaded; m_isFirstQuery is cleared after the query, so later refreshes
        // always use the two date controls.
        if (this.m_isFirstQuery && this.m_initParm.DealYearMonth.Length == 10)
          stringBuilder.AppendFormat(" WHERE m.dealdate = '{0}'", this.m_initParm.DealYearMonth);
        else
          stringBuilder.AppendFormat(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", this.GetDateText1(), this.GetDateText2());
        stringBuilder.AppendFormat(" AND m.ccode = {0}", this.fbCustomer.GetCodeToInt(0));
      }
      // When the customer row says the customer is not shared, slips are limited to the login
      // office; with no customer row loaded, no office filter is added.
      if (this.m_dtRowCust != null && !(bool) this.m_dtRowCust["custshare"])
        stringBuilder.AppendFormat(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);
      bool? isChecked = this.chkSortByDatacreated.IsChecked;
      // The checkbox sorts by entry time; otherwise rows go by date and slip, then by the cmbSort
      // index: 1 name and spec, 2 spec, 3 code1, 4 code2, 5 product remarks, 6 seq_line
      // descending. Index 0 or any other value falls back to seq only.
      if (isChecked.GetValueOrDefault() == true & isChecked.HasValue)
      {
        stringBuilder.Append(" order by d.data_created, d.midx, d.seq");
      }
      else
      {
        stringBuilder.Append(" order by m.dealdate, m.midx");
        switch (this.cmbSort.SelectedIndex)
        {
          case 1:
            stringBuilder.Append(", d.pname, d.pnorm, d.seq");
            break;
          case 2:
            stringBuilder.Append(", d.pnorm, d.seq");
            break;
          case 3:
            stringBuilder.Append(", p.code1, d.seq");
            break;
          case 4:
            stringBuilder.Append(", p.code2, d.seq");
            break;
          case 5:
            stringBuilder.Append(", p.remarks, d.seq");
            break;
          case 6:
            stringBuilder.Append(", d.seq_line DESC, d.seq");
            break;
          default:
            stringBuilder.Append(", d.seq");
            break;
        }
      }
      string sql = stringBuilder.ToString();
      // The previous table is disposed before being replaced; the grid is rebound to the new one
      // further down.
      if (this.m_dtTableDet != null)
        this.m_dtTableDet.Dispose();
      this.m_dtTableDet = GVar.Db.GetDataTable(sql, true, false);
      this.m_isFirstQuery = false;
      if (this.m_dtTableDet == null)
        return false;
      // Collects distinct product codes. List.Find returns 0 when nothing matches, so a code
      // already in the list is skipped: rows with pcodes 5, 7, 5 give [5, 7].
      List<int> intList = new List<int>();
      for (int index = 0; index < this.m_dtTableDet.Rows.Count; ++index)
      {
        if (intList.Find((Predicate<int>) (t => t == GMod.ConvertToInt(this.m_dtTableDet.Rows[index]["pcode"]))) == 0)
          intList.Add(GMod.ConvertToInt(this.m_dtTableDet.Rows[index]["pcode"]));
      }
      if (intList.Count > 0)
      {
        // Second query fetches each product's buying-customer alias for the login office; LEFT
        // JOIN with IFNULL yields '' when the product has no such customer.
        string selectSql = "SELECT p.code, IFNULL(cc.comp_name, '') AS comp_name, IFNULL(cc.comp_alias, '') AS comp_alias";
        selectSql += " FROM product_m AS p";
        selectSql += " INNER JOIN product_d AS pd ON p.code = pd.pcode";
        selectSql += " LEFT JOIN customers AS cc ON pd.cust_buy_code_d = cc.code";
        selectSql += " WHERE";
        // Turns the codes into an IN list, e.g. [5, 7] becomes "(5, 7)".
        string codeList = "(";
        for (int index = 0; index < intList.Count; ++index)
        {
          codeList += intList[index].ToString();
          if (index < intList.Count - 1)
            codeList += ", ";
        }
        codeList += ")";
        string sql1 = ((selectSql + string.Format(" p.code IN {0}", codeList)) + string.Format(" AND pd.ocode = {0}", GVar.LoginUser.OfficeCode));
        DataTable dataTable = GVar.Db.GetDataTable(sql1, true, false);
        if (dataTable != null)
        {
          // Each detail row takes comp_alias from the first matching product row; AcceptChanges
          // then returns the rows to Unchanged, so this fill carries no Modified state.
          for (int index = 0; index < this.m_dtTableDet.Rows.Count; ++index)
          {
            int pcode = Convert.ToInt32(this.m_dtTableDet.Rows[index]["pcode"]);
            List<DataRow> list = dataTable.Select(string.Format("code = {0}", pcode)).ToList<DataRow>();
            if (list != null && list.Count > 0)
              this.m_dtTableDet.Rows[index]["cust_buy_name"] = list[0]["comp_alias"].ToString();
          }
          this.m_dtTableDet.AcceptChanges();
        }
      }
      // Keys the table on the two key fields; Rows.Find is later called with {midx, seq} pairs in
      // RefreshSheet and RefreshSheetStock, which depends on this key.
      GVar.Db.CreateTablePrimaryKey(this.m_dtTableDet, new string[2]
      {
        this.m_dbDet.KeyField,
        this.m_dbDet.KeyField2
      });
      // After the key is set, the first key column is made to accept DBNull, so rows can exist in
      // the table without a value there.
      this.m_dtTableDet.Columns[this.m_dbDet.KeyField].AllowDBNull = true;
      this.dataGrid1.ItemsSource = this.m_dtTableDet;
      // The stock column jqty is added only once per table; it is filled by RefreshSheetStock only
      // while col_jqty is visible.
      if (this.m_dtTableDet.Columns.IndexOf("jqty") == -1)
      {
        DataColumn column = new DataColumn("jqty", typeof (double));
        this.m_dtTableDet.Columns.Add(column);
      }
      if (this.col_jqty.Visible)
        this.RefreshSheetStock();
      // Appends every row's pcode to intermediate_list and snapshots the list into m_iTmpPcode;
      // the list is appended to, not reset, here.
      for (int index = 0; index < this.m_dtTableDet.Rows.Count; ++index)
        this.intermediate_list.Add(int.Parse(this.m_dtTableDet.Rows[index]["pcode"].ToString()));
      this.m_iTmpPcode = this.intermediate_list.ToArray();
      return true;
    }

    /// <summary>
    /// Reloads the sheet and restores UI state. _activeMidx and _activeDetailSeq choose the row to
    /// focus, and _keepSelectedItems re-selects the previously selected (midx, seq) pairs. Returns
    /// true when there is nothing to load, false when a load fails.
    /// </summary>
    private bool RefreshSheet(int _midx = -1, int _activeDetailSeq = -1, int _activeMidx = -1, bool _keepSelectedItems = false)
    {
      // Selection is captured before ClearSheet empties the tables, since the pairs cannot be read
      // afterwards.
      int[,] selectedSeqs = null;
      if (_keepSelectedItems)
        selectedSeqs = this.GetSelectedSeqs();
      this.ClearSheet();
      // With no customer typed and no slip given, the sheet stays empty and the call still counts
      // as success.
      if (this.fbCustomer.Text == string.Empty && _midx == -1)
        return true;
      // Short-circuit order: LoadDetail is not run when LoadMaster fails.
      if (!this.LoadMaster(_midx) || !this.LoadDetail(_midx))
        return false;
      // This form setting defaults to "True", so categories load unless the setting is explicitly
      // changed.
      if (this.m_cfgForm.GetValue("전표분류명표기", "True") == "True")
        this.LoadCategory();
      // For a single slip, the customer box, customer panel and deal date are taken from the first
      // master row, so the header matches the loaded slip; this reads Rows[0] and needs the master
      // load to have returned a row.
      if (_midx > 0)
      {
        this.fbCustomer.FindNameByCode(this.m_dtTableMst.Rows[0]["ccode"].ToString(), GVar.Db);
        this.RefreshCustomerInfo(this.fbCustomer.GetCodeToInt(0), false, false);
        this.ChangeDealdateValue((DateTime) this.m_dtTableMst.Rows[0]["dealdate"]);
      }
      else if (this.m_dtRowCust == null)
        this.RefreshCustomerInfo(this.fbCustomer.GetCodeToInt(0), false, false);
      // Records which slip this refresh loaded; ClearSheet resets it to -1.
      this.m_iLastRefreshMidx = _midx;
      this.AddNewRow(-1);
      // m_iDivision 1 groups by day and 2 by slip; other positive values only clear grouping.
      // ExpandAllGroups keeps every row visible.
      if (this.m_iDivision > 0)
      {
        this.dataGrid1.ClearGrouping();
        switch (this.m_iDivision)
        {
          case 1:
            this.dataGrid1.Columns["dealdate_real"].GroupIndex = 0;
            break;
          case 2:
            this.dataGrid1.Columns["midx_real"].GroupIndex = 0;
            break;
        }
        this.dataGrid1.ExpandAllGroups();
      }
      // With _activeMidx left at -1 the focus slip is _midx; RefreshSheetKeep passes the focused
      // row's slip here.
      int focusMidx = _activeMidx == -1 ? _midx : _activeMidx;
      bool isFocused = false;
      // The row is found by key, then its list index is mapped to a grid row handle, because
      // sorting and grouping make handles differ from list indices.
      if (focusMidx > 0 && _activeDetailSeq > 0)
      {
        DataRow row = this.m_dtTableDet.Rows.Find(new object[2]
        {
          focusMidx,
          _activeDetailSeq
        });
        if (row != null)
        {
          int listIndex = this.m_dtTableDet.Rows.IndexOf(row);
          this.tableView1.FocusedRowHandle = this.dataGrid1.GetRowHandleByListIndex(listIndex);
          // When the target handle is 0, the current-item handler is called directly, with the
          // focused row passed as both old and new item.
          if (this.tableView1.FocusedRowHandle == 0)
          {
            object row1 = ((DataControlBase) ((GridViewBase) this.tableView1).Grid).GetRow(((DataViewBase) this.tableView1).FocusedRowHandle);
            this.dataGrid1_CurrentItemChanged(this.tableView1, new CurrentItemChangedEventArgs((DataControlBase) null, row1, row1));
          }
          isFocused = true;
        }
      }
      // Appends every row's pcode to intermediate_list again, on top of what LoadDetail added.
      for (int index = 0; index < this.m_dtTableDet.Rows.Count; ++index)
        this.intermediate_list.Add(int.Parse(this.m_dtTableDet.Rows[index]["pcode"].ToString()));
      // With no row found to focus, focus goes to the last row.
      if (!isFocused)
        this.tableView1.MoveLastRow();
      // Focus starts in the first column that IsTabStopColumn accepts; nothing below runs when no
      // column qualifies.
      this.dataGrid1.CurrentColumn = (ColumnBase) this.dataGrid1.GetFirstTabColumn(new MjWpfControls.MjDataGrid.IsTabStopColumnDelegate(this.IsTabStopColumn));
      if (this.dataGrid1.CurrentColumn != null)
      {
        this.dataGrid1.View.ScrollIntoView(this.dataGrid1.View.FocusedRowHandle);
        // A one-shot 100 ms timer (it stops itself first) opens the cell editor after the grid
        // settles. Trace: with memo auto-open off, moveToMemo is false and the editor opens if
        // none is active. With both memo settings on and the memo window open, the editor stays
        // closed so the cursor can stay in the memo window.
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(100.0);
        timer.Tick += (EventHandler) ((s, e) =>
        {
          timer.Stop();
          bool moveToMemo = bool.Parse(this.m_cfgForm.GetValue("거래처메모창자동열기", "False"));
          if (moveToMemo)
            moveToMemo = bool.Parse(this.m_cfgForm.GetValue("거래처메모창커서위치이동", true.ToString()));
          Window existWindow = Fenvonix.Modules.ControlsUtil.GetExistWindow(typeof (CustomerMemoWindow));
          if (!moveToMemo || existWindow == null)
          {
            if (this.tableView1.ActiveEditor == null)
              this.tableView1.ShowEditor(true);
          }
        });
        timer.Start();
      }
      // Without keep, only the focused row is selected. With keep, each saved pair is looked up
      // again, and a pair that no longer exists or has no valid handle is skipped.
      if (!_keepSelectedItems)
      {
        this.dataGrid1.SelectItem(this.dataGrid1.View.FocusedRowHandle);
      }
      else
      {
        for (int index1 = 0; index1 < selectedSeqs.GetLength(0); ++index1)
        {
          DataRow row = this.m_dtTableDet.Rows.Find(new object[2]
          {
            selectedSeqs[index1, 0],
            selectedSeqs[index1, 1]
          });
          if (row != null)
          {
            int index2 = this.m_dtTableDet.Rows.IndexOf(row);
            if (index2 >= 0)
            {
              int rowHandleByListIndex = this.dataGrid1.GetRowHandleByListIndex(index2);
              if (rowHandleByListIndex >= 0)
                this.dataGrid1.SelectItem(rowHandleByListIndex);
            }
          }
        }
      }
      // Sums are recomputed here only when the table holds exactly one row.
      if (this.m_dtTableDet.Rows.Count == 1)
        this.RefreshSumGridAll(true, true, true);
      this.DisplayTotProfit(true);
      // Shows the customer's balance as of the day before the first date control.
      this.DisplayPreBalance(this.GetDate1());
      return true;
    }

    /// <summary>
    /// Reads current stock for the detail rows of the slips from GetMidxs and writes it into jqty.
    /// With shared stock, quantities are summed across offices per (midx, seq); otherwise only
    /// stock for the first detail row's office is joined. Slips {3, 9} give the list "3,9".
    /// </summary>
    private void RefreshSheetStock()
    {
      int[] midxs = this.GetMidxs();
      if (midxs == null || midxs.Length == 0)
        return;
      string str = string.Join<int>(",", (IEnumerable<int>) midxs);
      StringBuilder stringBuilder = new StringBuilder();
      if (GVar.ConfigDB.OptUseStockShare)
      {
        stringBuilder.Append("select d.midx, d.seq, SUM(s.qty) AS qty");
        stringBuilder.AppendFormat(" from {0} d", this.DET_TABLE_NAME);
        stringBuilder.AppendFormat(" left join stock_current s on s.pcode=d.pcode and s.scode=d.scode", Array.Empty<object>());
        stringBuilder.AppendFormat(" where d.midx IN ({0})", str);
        stringBuilder.Append(" group by d.midx, d.seq");
      }
      else
      {
        stringBuilder.Append("select d.midx, d.seq, s.qty");
        stringBuilder.AppendFormat(" from {0} d", this.DET_TABLE_NAME);
        // The office code comes from the first detail row and is applied to every slip in the
        // list.
        stringBuilder.AppendFormat(" left join stock_current s on (s.pcode=d.pcode and s.ocode={0} and s.scode=d.scode)", (int) this.m_dtTableDet.Rows[0]["ocode"]);
        stringBuilder.AppendFormat(" where d.midx IN ({0})", str);
      }
      DataTable dataTable = GVar.Db.GetDataTable(stringBuilder.ToString(), true, false);
      if (dataTable == null)
        return;
      // Only rows found by key and flagged stock_mng_yn receive a quantity; other rows keep
      // whatever jqty they had. AcceptChanges keeps this fill from marking rows Modified.
      foreach (DataRow row1 in dataTable.Rows)
      {
        DataRow row2 = this.m_dtTableDet.Rows.Find(new object[2]
        {
          row1["midx"],
          row1["seq"]
        });
        if (row2 != null && (bool) row2["stock_mng_yn"])
          row2["jqty"] = row1["qty"];
      }
      this.m_dtTableDet.AcceptChanges();
      dataTable.Dispose();
    }

    /// <summary>
    /// Reloads while keeping focus: the focused row's slip and seq are read first and passed back
    /// to RefreshSheet, without keeping the multi-row selection. The wait dialog, if shown, is
    /// closed once the refresh returns.
    /// </summary>
    public void RefreshSheetKeep(int _midx = -1, bool bShowWaitDiag = false)
    {
      int _activeDetailSeq;
      int focusedRowMidxSeq = this.GetFocusedRowMidxSeq(out _activeDetailSeq);
      MjWpfForms.WaitDialog waitDialog = (MjWpfForms.WaitDialog) null;
      if (bShowWaitDiag)
        waitDialog = new MjWpfForms.WaitDialog(this.Owner, "조회중...");
      this.RefreshSheet(_midx, _activeDetailSeq, focusedRowMidxSeq);
      if (waitDialog == null)
        return;
      waitDialog.Close();
    }

    /// <summary>
    /// Locks or unlocks the header panel and grid editing together.
    /// </summary>
    private void SetInputEnabled(bool _isEnabled)
    {
      this.panelMaster.IsEnabled = _isEnabled;
      ((DataViewBase) this.tableView1).AllowEditing = _isEnabled;
    }

    /// <summary>
    /// Resets per-load state. DeleteEmptyMasters runs first, while the tables still hold their
    /// rows; the tables are cleared rather than disposed, so the grid binding stays valid.
    /// </summary>
    private void ClearSheet()
    {
      this.DeleteEmptyMasters();
      if (this.m_dtTableMst != null)
        this.m_dtTableMst.Clear();
      if (this.m_dtTableDet != null)
        this.m_dtTableDet.Clear();
      this.dataGrid1.FilterString = string.Empty;
      // Sets every element of m_isAsked back to its default value for the new load.
      Array.Clear((Array) this.m_isAsked, 0, this.m_isAsked.Length);
      this.m_InsertedSeq1 = 0;
      this.m_InsertedSeq2 = 0;
      this.m_isRefreshEmptyChecker = false;
      this.m_bMoveLastRow = false;
      this.m_bFirstGridFocus = true;
      this.m_iLastRefreshMidx = -1;
      txtPreBala.Content = string.Empty;
    }

    /// <summary>
    /// Clears the sheet and remarks; the customer box and panel are cleared only when
    /// _isKeepCustomer is false.
    /// </summary>
    private void ClearScreen(bool _isKeepCustomer)
    {
      this.ClearSheet();
      if (!_isKeepCustomer)
      {
        this.fbCustomer.ClearTextAndCode();
        this.ClearCustomerInfo(true);
      }
      this.txtRemarks.Text = string.Empty;
    }

    /// <summary>
    /// On a successful customer lookup, a different customer than the loaded m_dtRowCust can set
    /// today's date (per setting), reloads the panel and sums. The same customer only refreshes the
    /// memo window. The sheet reload comes after RefreshCustomerInfo, so LoadDetail sees the new
    /// customer row's custshare value.
    /// </summary>
    private void fbCustomer_AfterFind(object sender, bool succ)
    {
      if (!succ)
        return;
      bool flag = bool.Parse(this.m_cfgForm.GetValue("거래처메모창자동열기", "False"));
      if (this.m_dtRowCust == null || (int) this.m_dtRowCust["code"] != this.fbCustomer.GetCodeToInt(0))
      {
        if (this.m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True")
        {
          this.m_sPrevDate = DateTime.Today;
          this.ChangeDealdateValue(DateTime.Today);
        }
        this.RefreshCustomerInfo(this.fbCustomer.GetCodeToInt(0), false, flag);
        this.RefreshSumGridAll(true, true, true);
      }
      else if (this.m_dtRowCust != null && (int) this.m_dtRowCust["code"] == this.fbCustomer.GetCodeToInt(0))
        this.RefreshCustomerMemoWindow(flag, GMod.ConvertToInt(this.m_dtRowCust["code"]), this.m_dtRowCust["comp_alias"].ToString());
      this.RefreshSheet();
      this.CheckTradeStopCustomer();
    }

    /// <summary>
    /// Re-entering the same customer reloads with a wait dialog and keeps focus. It reads
    /// m_dtRowCust directly, so a customer row must already be loaded. The balance is refreshed
    /// both before and after the sums, and any cached product search result is emptied.
    /// </summary>
    private void fbCustomer_ReTryEnterKeyDown(object sender, int extra1)
    {
      this.RefreshSheetKeep(-1, true);
      bool flag = bool.Parse(this.m_cfgForm.GetValue("거래처메모창자동열기", "False"));
      this.RefreshCustomerMemoWindow(flag, GMod.ConvertToInt(this.m_dtRowCust["code"]), this.m_dtRowCust["comp_alias"].ToString());
      this.RefreshBalance();
      this.RefreshSumGridAll(true, true, true);
      this.RefreshBalance();
      if (this.m_prodFindedTable == null)
        return;
      this.m_prodFindedTable.Clear();
    }

    /// <summary>
    /// Clears the panel, then loads one customer. A code of 0 or less only refreshes the balance
    /// and leaves m_dtRowCust null. BUY mode reads the buy discount and cur_arrear; SALE mode reads
    /// the sale discount and cur_recvbl.
    /// </summary>
    private void RefreshCustomerInfo(int _customerCode, bool _isClearDetail, bool _isShowWin = false)
    {
      this.ClearCustomerInfo(_isClearDetail);
      if (_customerCode <= 0)
      {
        this.RefreshBalance();
      }
      else
      {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("select c.code, c.comp_alias, c.charge_code, c.ceo_name, c.comp_sn, c.telno, c.hpno, c.faxno, c.tradestop_yn, c.vattype, LEFT(c.memo, 1) AS `memo`");
        if (this.m_bizMode == BizMode.BUY)
          stringBuilder.Append(", c.buy_dcrate AS dcrate, c.cur_arrear AS cur_baln");
        else
          stringBuilder.Append(", c.sale_dcrate AS dcrate, c.cur_recvbl AS cur_baln");
        // Net balance from this side: with receivable 500 and arrears 200, SALE gives 300 and BUY
        // gives -300.
        if (this.m_bizMode == BizMode.SALE)
          stringBuilder.Append(", c.cur_recvbl - c.cur_arrear AS cur_bal ");
        else
          stringBuilder.Append(", c.cur_arrear - c.cur_recvbl AS cur_bal ");
        stringBuilder.Append(", c.biztype ");
        stringBuilder.Append(", c.addr_m, c.addr_d, c.biz_status, c.biz_item, c.comp_name");
        stringBuilder.Append(", e1.name AS charge_name");
        stringBuilder.Append(", c.ocode, c.custshare");
        stringBuilder.Append(" from customers c");
        stringBuilder.Append(" inner join employees e1 on c.charge_code = e1.code");
        stringBuilder.AppendFormat(" where c.code = {0}", _customerCode);
        DataTable dataTable = GVar.Db.GetDataTable(stringBuilder.ToString(), true, false);
        // A null table leaves the panel cleared; otherwise Rows[0] needs the code to exist, since
        // the inner join on employees drops customers without a matching charge employee.
        if (dataTable == null)
          return;
        this.m_dtRowCust = dataTable.Rows[0];
        this.txtCeoName.Text = this.m_dtRowCust["ceo_name"].ToString();
        this.txtTelNo1.Text = this.m_dtRowCust["telno"].ToString();
        this.txtHpNo.Text = this.m_dtRowCust["hpno"].ToString();
        this.txtFaxNo.Text = this.m_dtRowCust["faxno"].ToString();
        this.cmbVattype.SelectedIndex = Convert.ToInt32(this.m_dtRowCust["vattype"]);
        this.fbEmployee.SetTextCode(this.m_dtRowCust["charge_code"], this.m_dtRowCust["charge_name"]);
        this.txtDcRate.Text = this.m_dtRowCust["dcrate"].ToString();
        this.txtBusinessNo.Visibility = Visibility.Visible;
        this.txtBusinessNo.Content = string.Format("사업자번호 : {0}", this.m_dtRowCust["comp_sn"].ToString());
        this.txtCustAddr.Visibility = Visibility.Visible;
        this.txtCustAddr.Content = string.Format("주소 : {0}", (this.m_dtRowCust["addr_m"].ToString() + " " + this.m_dtRowCust["addr_d"].ToString()));
        this.EnabledCustomerInfo(true);
        // The parenthesised caption appears only for biztype "2" with the setting on;
        // RefreshBalance applies the same rule when it reformats.
        if (this.m_dtRowCust["biztype"].ToString() == "2" && this.m_cfgForm.GetValue("현상계잔액보기", "False") == "True")
        {
          if (this.m_bizMode == BizMode.BUY)
            this.lblBalanceCaption.Content = "미불금(현상계잔액)";
          else
            this.lblBalanceCaption.Content = "미수금(현상계잔액):";
        }
        else if (this.m_bizMode == BizMode.BUY)
          this.lblBalanceCaption.Content = "미불금";
        else
          this.lblBalanceCaption.Content = "미수금:";
        // Index 1 of cmbHideSumType hides balances; RefreshBalance checks the same index.
        if (this.cmbHideSumType.SelectedIndex != 1)
        {
          // Balance comes from RepairListTable.LastValue when real balance is enabled, otherwise
          // from the stored column. Rounding to OptAmtDecNum places with 2 turns 1234.567 into
          // 1234.57, shown as "1,234.57"; the format allows up to five decimals with no trailing
          // zeros.
          double balance = GVar.ConfigDB.OptRealBalanceYn ? RepairListTable.LastValue(_customerCode, this.m_bizMode, -1) : (double) this.m_dtRowCust["cur_baln"];
          double roundedBalance = Math.Round(balance, GVar.ConfigDB.OptAmtDecNum);
          this.m_cur_bal = (double) this.m_dtRowCust["cur_bal"];
          if (this.m_dtRowCust["biztype"].ToString() == "2" && this.m_cfgForm.GetValue("현상계잔액보기", "False") == "True")
            this.txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", roundedBalance, this.m_cur_bal);
          else
            this.txtBalance.Content = string.Format("{0:#,##0.#####}", roundedBalance);
        }
        // memo holds only the first character, so this tests only whether a memo exists.
        this.SetIndicateCustMemo(this.m_dtRowCust["memo"].ToString() != string.Empty);
        this.RefreshCustomerMemoWindow(_isShowWin, _customerCode, this.m_dtRowCust["comp_alias"].ToString());
      }
    }

    /// <summary>
    /// Recomputes the balance label. With a customer code it uses that customer; with none it sums
    /// every customer of the login office, unless the setting (default "True") skips the overall
    /// total. Returns early while balances are hidden.
    /// </summary>
    public void RefreshBalance()
    {
      if (this.cmbHideSumType.SelectedIndex == 1)
        return;
      if (this.fbCustomer.Code == string.Empty && this.m_cfgForm.GetValue("전체거래처집계생략", "True") == "True")
        return;
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("SELECT");
      if (this.m_bizMode == BizMode.BUY)
        stringBuilder.Append(" SUM(c.cur_arrear) AS cur_baln");
      else
        stringBuilder.Append(" SUM(c.cur_recvbl) AS cur_baln");
      stringBuilder.Append(" FROM customers c");
      if (this.fbCustomer.Code != string.Empty)
        stringBuilder.AppendFormat(" WHERE c.code = {0}", this.fbCustomer.GetCodeToInt(0));
      else
        stringBuilder.AppendFormat(" WHERE c.ocode = {0}", GVar.LoginUser.OfficeCode);
      // A null or DBNull result, such as SUM over no rows, leaves the label unchanged.
      object obj = GVar.Db.ExecuteScalarObject(stringBuilder.ToString());
      if (obj == null || obj == DBNull.Value)
        return;
      if (this.fbCustomer.Code != string.Empty)
      {
        double balance = GVar.ConfigDB.OptRealBalanceYn ? RepairListTable.LastValue(this.fbCustomer.GetCodeToInt(0), this.m_bizMode, -1) : (double) obj;
        double roundedBalance = Math.Round(balance, GVar.ConfigDB.OptAmtDecNum);
        // The shown balance depends on m_dtRowCust; without it the plain balance is shown.
        if (this.m_dtRowCust != null && this.m_dtRowCust["biztype"].ToString() == "2" && this.m_cfgForm.GetValue("현상계잔액보기", "False") == "True")
          this.txtBalance.Content = string.Format("{0:#,##0.#####}({1:#,##0.#####})", roundedBalance, this.m_cur_bal);
        else
          this.txtBalance.Content = string.Format("{0:#,##0.#####}", roundedBalance);
        // The rounded balance is written back into the loaded customer row, so later reads of
        // cur_baln use it.
        if (this.m_dtRowCust == null)
          return;
        this.m_dtRowCust["cur_baln"] = roundedBalance;
      }
      else
      {
        double roundedBalance = Math.Round((double) obj, GVar.ConfigDB.OptAmtDecNum);
        this.txtBalance.Content = string.Format("{0:#,##0.#####}", roundedBalance);
      }
    }

    /// <summary>
    /// Balance up to the day before the deal date: a deal on day 10 shows the balance as of day 9.
    /// </summary>
    private void DisplayPreBalance(DateTime _dealdate)
    {
      DateTime _targetDate = _dealdate.AddDays(-1.0);
      double val = CustomersTable.GetCurnBalance(GVar.Db, this.fbCustomer.GetCodeToInt(0), this.m_bizMode, _targetDate, false);
      this.txtPreBala.Content = string.Format("{0:#,##0.#####}", Math.Round(val, GVar.ConfigDB.OptAmtDecNum));
    }

    /// <summary>
    /// Setting m_dtRowCust to null also removes the office filter in LoadDetail and makes
    /// RefreshBalance use plain formatting. Detail rows are cleared only when _isClearDetail is
    /// true.
    /// </summary>
    private void ClearCustomerInfo(bool _isClearDetail)
    {
      this.EnabledCustomerInfo(false);
      this.m_dtRowCust = (DataRow) null;
      this.txtCeoName.Text = string.Empty;
      this.txtTelNo1.Text = string.Empty;
      this.txtHpNo.Text = string.Empty;
      this.txtFaxNo.Text = string.Empty;
      this.SetIndicateCustMemo(false);
      this.cmbVattype.SelectedIndex = -1;
      this.fbEmployee.Text = string.Empty;
      this.txtDcRate.Text = "0";
      txtBalance.Content = string.Empty;
      txtPreBala.Content = string.Empty;
      this.ClearSumGridAll();
      this.ClearTotProfit();
      if (_isClearDetail && this.m_dtTableDet != null)
        this.m_dtTableDet.Clear();
      this.txtBusinessNo.Visibility = Visibility.Collapsed;
      this.txtCustAddr.Visibility = Visibility.Collapsed;
      this.txtRemarks.Text = string.Empty;
    }

    /// <summary>
    /// The VAT combo stays disabled without INPUT rights on customer management or when the config
    /// value "부가세구분고정" is "1"; only otherwise does it follow _isEnabled. The employee box always
    /// follows it.
    /// </summary>
    private void EnabledCustomerInfo(bool _isEnabled)
    {
      if (!GVar.Auth.GetValue("CustomersManageUC", AuthorityType.INPUT, false, true))
        this.cmbVattype.IsEnabled = false;
      else if (GVar.ConfigDB.GetValue("부가세구분고정", "0").ToString() == "1")
        this.cmbVattype.IsEnabled = false;
      else
        this.cmbVattype.IsEnabled = _isEnabled;
      this.fbEmployee.IsEnabled = _isEnabled;
    }

    /// <summary>
    /// m_bHandleCmbVattype records whether the change happened with the drop-down closed;
    /// DropDownClosed reads it. Changes with no old or new item, or with no customer selected, are
    /// ignored.
    /// </summary>
    private void cmbVattype_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ComboBox comboBox = sender as ComboBox;
      this.m_bHandleCmbVattype = !comboBox.IsDropDownOpen;
      if (e.RemovedItems.Count == 0 || e.AddedItems.Count == 0 || this.fbCustomer.Code == string.Empty)
        return;
      if (ZalneVia.MsgBox.ShowYesNo(string.Format("정말 부가세 구분을 [{0}]로 변경하시겠습니까?\n변경시 선택된 자료들의 공급가, 부가세가 다시 계산됩니다.\n그리고, 거래처 기초정보의 부가세 구분도 변경됩니다.", ((ContentControl) e.AddedItems[0]).Content.ToString()), "세액구분 변경", false) == System.Windows.MessageBoxResult.No)
      {
        // The handler is detached while the old item is restored, so the restore does not prompt
        // again.
        this.cmbVattype.SelectionChanged -= new SelectionChangedEventHandler(this.cmbVattype_SelectionChanged);
        this.cmbVattype.SelectedItem = e.RemovedItems[0];
        this.cmbVattype.SelectionChanged += new SelectionChangedEventHandler(this.cmbVattype_SelectionChanged);
      }
      else
      {
        // On Yes the customer record's vattype becomes the combo index, a change log entry is
        // written with the old and new item text after ':', and a log failure only shows a message
        // before recalculating.
        GVar.Db.ExecuteNonQuery("UPDATE customers SET vattype = {0} WHERE code = {1}", this.cmbVattype.SelectedIndex, this.fbCustomer.GetCodeToInt(0));
        try
        {
          CustomersTable.WriteUpdatedLogRow("부가세구분", e.RemovedItems[0].ToString().Split(':')[1].Trim(), this.cmbVattype.SelectedItem.ToString().Split(':')[1].Trim(), this.fbCustomer.Code, "전표등록_콤보박스수정");
        }
        catch (Exception)
        {
          ZalneVia.MsgBox.ShowInformation("거래처 수정로그 작성에 실패하였습니다.", "");
        }
        this.reCalcVat(false);
      }
    }

    /// <summary>
    /// If the last selection change happened with the drop-down open, the flag is false and closing
    /// only resets it to true. Otherwise closing, with a customer selected, recalculates VAT after
    /// asking.
    /// </summary>
    private void cmbVattype_DropDownClosed(object sender, EventArgs e)
    {
      if (!this.m_bHandleCmbVattype)
      {
        this.m_bHandleCmbVattype = true;
      }
      else
      {
        if (this.fbCustomer.Code == string.Empty)
          return;
        this.reCalcVat(true);
      }
    }

    /// <summary>
    /// Recomputes VAT for the selected detail rows. It needs more than one row, unselects the last
    /// list row and empty rows, then stops when nothing remains selected, the user declines, or the
    /// editability check fails. Rows are updated one by one; the first failure rolls back that row
    /// and stops, leaving earlier rows updated.
    /// </summary>
    private void reCalcVat(bool _isAsk)
    {
      if (this.m_dtTableDet == null || this.m_dtTableDet.Rows.Count <= 1)
        return;
      int rowHandleByListIndex = this.dataGrid1.GetRowHandleByListIndex(this.m_dtTableDet.Rows.Count - 1);
      this.dataGrid1.UnselectItem(rowHandleByListIndex);
      this.m_dbDet.UnSelectEmptyRows(this.m_dtTableDet, this.dataGrid1);
      if (this.dataGrid1.SelectedItems.Count == 0 || _isAsk && ZalneVia.MsgBox.ShowYesNo(string.Format("선택된 자료들의 부가세를 [{0}]으로 다시 계산하시겠습니까?", ((ContentControl) this.cmbVattype.SelectedItem).Content.ToString()), "부가세 재계산", false) == System.Windows.MessageBoxResult.No || !this.CheckEditableSelectedRows(0, true, true))
        return;
      foreach (DataRowView selectedItem in (IEnumerable) this.dataGrid1.SelectedItems)
      {
        int index = this.m_dtTableDet.Rows.IndexOf(selectedItem.Row);
        if (!this.UpdateDetail(selectedItem.Row, "c.vattype", index))
        {
          this.m_dtTableDet.Rows[index].RejectChanges();
          return;
        }
      }
      // Once every row succeeds, masters of the selected rows get data_updated stamped, and the
      // selection shrinks back to the focused row.
      this.UpdateMasterSelectedRows("data_updated", null);
      this.dataGrid1.UnselectAll();
      this.dataGrid1.SelectItem(this.dataGrid1.View.FocusedRowHandle);
      System.Windows.MessageBox.Show("부가세 재계산을 완료하였습니다.");
      this.dataGrid1.View.Focus();
    }
  }
}
