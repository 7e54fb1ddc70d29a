/*
 * Handles the detail grid of a buy/sale slip screen. It saves the slip remarks, moves selected
 * detail rows through m_dbDet and checks permissions before label printing. It also starts a new
 * slip for a given customer and fills category names into detail rows. A custom sort keeps the
 * trailing row at the bottom, and a find window cycles through matches in the pname column.
 * m_dtTableMst and m_dtTableDet, the m_cfgForm settings, the m_bIsRihtClick flag and
 * _lastFoundRowIndex are shared between the handlers below.
 */
using ZalneVia;
using MjWpfControls;
using DevExpress.Xpf.Grid;
using ICSharpCode.SharpZipLib.Core;
using System;
using System.ComponentModel;
using System.Data;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Microsoft.Win32;
using System.Management;
using System.Linq;
using System.CodeDom;

namespace Fenvonix
{
  /// <summary>
  /// BuySaveUC.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class BuySaveUC : MdiChildCommon
  {
    /// <summary>
    /// Enter in the remarks box copies its text into the master row of the focused row's slip,
    /// saves it through UpdateMaster and refreshes the sheet. Rows.Find looks up midx by primary
    /// key, so m_dtTableMst needs one or Find throws.
    /// </summary>
    private void txtRemarks_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Return)
        return;

      DataRowView dr = (DataRowView)dataGrid1.GetFocusedRow();
      if (dr == null)
        return;

      DataRow drMst = m_dtTableMst.Rows.Find(dr["midx"]); 
      if (drMst == null)
        return;

      // Only the case where the stored and typed remarks are both empty is skipped; identical
      // non-empty text is still saved.
      if (drMst["remarks"].ToString() == string.Empty && txtRemarks.Text == string.Empty)
        return;

      drMst["remarks"] = txtRemarks.Text;

      UpdateMaster("remarks", drMst);
      RefreshSheetKeep(-1, true);
    }

    /// <summary>
    /// Validates the selection, asks for confirmation, then calls DetUpdateUp for each selected row
    /// and counts the calls that return true.
    /// </summary>
    private void DetailsUpdateChange()
    {
      int iUpdated = 0;
      string sMsgType = "정렬변경";

      if (IsValidSelectedEdit(sMsgType) == false)
        return;

      // 다중 전표 포함여부 점검
      int[] arMidxs = GetMidxsSelectedRows();
      if (arMidxs == null)
        return;

      // True only when all selected rows share one midx and the selected count for it equals its
      // sequence count, e.g. slip 7 with 3 detail rows and all 3 selected.
      bool bIncludeMultiSlip = (arMidxs.Length == 1 && GetSelectedItemsCount(arMidxs[0]) == GetSeqCount(arMidxs[0]));

      // The message shows the action name and the number of selected items; answering No stops
      // before any database call.
      if (ZalneVia.MsgBox.ShowYesNo(string.Format("선택된 자료를 정말로 {0}하시겠습니까?\n({1}건 선택됨)", sMsgType, dataGrid1.SelectedItems.Count), sMsgType, true) == MessageBoxResult.No)
        return;
      
      foreach (DataRowView drv in dataGrid1.SelectedItems)
      {
        if (m_dbDet.DetUpdateUp(drv.Row))
          iUpdated++;
      }
      // The sheet is reloaded for m_iLastRefreshMidx only when at least one row changed and the
      // detail table holds more than one row.
      if (iUpdated > 0 && m_dtTableDet != null && m_dtTableDet.Rows.Count > 1)
      {
        RefreshSheet(m_iLastRefreshMidx);
      }
    }

    /// <summary>
    /// In BUY mode, a user without buy-price view rights is stopped here before any grid or panel
    /// changes.
    /// </summary>
    private void btnPrintLabel_Click(object sender, RoutedEventArgs e)
    {
      if (m_bizMode == BizMode.BUY && !GVar.Auth.IsShowBuyPrice)
      {
        ZalneVia.MsgBox.ShowInformation("[매입가 보기] 권한이 없기 때문에 해당 기능을 사용할 수 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
        return;
      }

      if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 0)
      {
        //마지막 행 선택 해제
        int _targetRowHandle = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
        // Deselects the row at the last list index, so that row is not part of the selection used
        // below.
        dataGrid1.UnselectItem(_targetRowHandle);
      }

      //data focus
      this.dataGrid1.View.Focus();

      var iMemberCode = fbCustomer.Code;

      // 마지막 명세표 저장 일자 검사
      DateTime dtFirst, dtLast;
      // Gets the earliest and latest dates of the selected rows; only dtFirst feeds the past-day
      // permission check.
      MinMaxDateSelectedRows(out dtFirst, out dtLast);

      string sCustomerText = fbCustomer.Text;

      // Both conditions must hold to block: the user lacks the past-day permission and the
      // earliest selected date counts as past.
      if (!GVar.Auth.GetValue("ReceiptManageUC_PastDay_SALE", AuthorityType.VIEW_OR_USE)
        && GMod.GetPastDayYN(dtFirst))
      {
        ZalneVia.MsgBox.ShowInformation("[과거일자 정비전표 발행(명세표)] 권한이 없기 때문에 해당 기능을 사용할 수 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
        return;
      }

      if (IsOneMidxSelectedRows())
      {
        DataRowView dr = dataGrid1.SelectedItem as DataRowView;
        if (dr != null)
        {
          int iMidx = dr["midx"] == DBNull.Value ? 0 : (int)dr["midx"];
          bool bReceiptYN = Convert.ToBoolean(dr["receipt_yn"]);
        }
      }
      else if (dataGrid1.SelectedItems.Count > 0)
      {
        bool isCaret = Convert.ToBoolean((dataGrid1.SelectedItems[0] as DataRowView)["receipt_yn"]);
      }
      else if (dataGrid1.GetFocusedRow() != null && dataGrid1.VisibleRowCount > 1) //선택된 건이 없을시 포커스된 마지막행의 날짜로 프린트메시지 표현하게 변경
      {
        int _lastIndex = 0;
        // With the setting on, the index is the second-to-last table row; otherwise it is the last
        // visible row. For example, 10 table rows give 8, and 10 visible rows give 9.
        if (m_cfgForm.GetValue("마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행", "False") == "True")
        {
          _lastIndex = m_dtTableDet.Rows.Count - 2;
        }
        else
        {
          _lastIndex = dataGrid1.VisibleRowCount - 1;
        }

        if (dataGrid1.GetCellValue(_lastIndex, "midx") != null && dataGrid1.GetCellValue(_lastIndex, "midx").ToString() != "")
        {
          int iMidx = (int)dataGrid1.GetCellValue(_lastIndex, "midx");
        }
        if (dataGrid1.GetCellValue(_lastIndex, "midx") != null)
        {
          bool isCaret = Convert.ToBoolean(dataGrid1.GetCellValue(_lastIndex, "receipt_yn"));
          // The dates are taken from that row after the permission check, so the check above used
          // the selection's range, not this row.
          dtFirst = (DateTime)dataGrid1.GetCellValue(_lastIndex, "dealdate");
          dtLast = (DateTime)dataGrid1.GetCellValue(_lastIndex, "dealdate");
        }
      }

      string strPrintYN = "ReceiptManageUC_" + m_bizMode.ToString();

      // Any open panel tagged with the same mode, e.g. ReceiptManageUC_SALE, is closed.
      MdiChildCommon panel = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName(strPrintYN);
      if (panel != null)
      {
        panel.Close();
      }

      if (m_bizMode == BizMode.SALE)
      {
        // Only for these two database users in SALE mode: if the selected row's print count isn't
        // "0", a prompt with the count is shown and the method returns.
        if (GVar.Db.DbUser == "sampleuser1" || GVar.Db.DbUser == "sampleuser2")
        {
          DataRowView slctRow = dataGrid1.SelectedItem as DataRowView;
          if (slctRow != null)
          {
            if (slctRow["receipt_print_cnt"].ToString() != "0")
            {
              MsgBox.ShowYesNo("이미 발행된 거래명세표가 있습니다. \n그래도 수정하시겠습니까? \n 인쇄횟수: " + slctRow["receipt_print_cnt"].ToString() + "회",
                                         "명세표 발행", false);
              return;
            }
          }
        }
      }
      
    }
    
    /// <summary>
    /// When the 전표일자별표기 setting is above 0, a click opens the editor of the current column at once,
    /// unless that column is read-only.
    /// </summary>
    private void tableView1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (GMod.ConvertToInt(m_cfgForm.GetValue("전표일자별표기", "0")) > 0)
      {
        if (dataGrid1.CurrentColumn.ReadOnly == false)
        {
          dataGrid1.CurrentColumn.View.ShowEditor();
        }
      }
    }

    /// <summary>
    /// Without buy-price edit rights, a message is shown, the grid's change-event flag is set and
    /// the editor is closed.
    /// </summary>
    private void col_buyprice_Validate(object sender, GridCellValidationEventArgs e)
    {
      if (!GVar.Auth.IsEditBuyPrice)
      { 
        System.Windows.MessageBox.Show("매입가 수정권한이 없습니다.");
        dataGrid1.isCellValueChangedNotEvent = true;
        dataGrid1.View.HideEditor();
      }
    }

    private void tableView1_ColumnHeaderClick(object sender, ColumnHeaderClickEventArgs e)
    {
      // Makes a clicked header's column current, so later code that reads CurrentColumn acts on
      // it.
      dataGrid1.CurrentColumn = e.Column;
    }

    /// <summary>
    /// Fills the three category name columns of one row from m_dtCategory, which InitCategory must
    /// have loaded first. The code goes unquoted into the filter, so it is compared as a number and
    /// must be non-empty.
    /// </summary>
    private void LoadCategory(DataRow _dr)
    {
      DataRow[] drCategory = m_dtCategory.Select(" code = " + _dr["prod_cate_code"].ToString());
      if (drCategory.Length != 0)
      {
        _dr["pclassnm1"] = drCategory[0]["pclassnm1"];
        _dr["pclassnm2"] = drCategory[0]["pclassnm2"];
        _dr["pclassnm3"] = drCategory[0]["pclassnm3"];
      }
    }

    private void InitCategory()
    {
      string strSql = string.Empty;

      // Names are placed by level: level 0 puts its name first, level 1 puts cate1_name then its
      // name, and level 2 gives cate1_name, cate2_name, name. Unused levels become ''.
      strSql = " SELECT CASE lv WHEN 0 THEN name WHEN 1 THEN cate1_name WHEN 2 THEN cate1_name END AS pclassnm1, CASE lv WHEN 0 THEN '' WHEN 1 THEN name WHEN 2 THEN cate2_name END AS pclassnm2, CASE lv WHEN 0 THEN '' WHEN 1 THEN '' WHEN 2 THEN name END AS pclassnm3, code";
      strSql += " FROM product_category";

      m_dtCategory = GVar.Db.GetDataTable(strSql, true, false);
    }

    /// <summary>
    /// Runs the same category query into a local table on each call and fills every detail row that
    /// has a category code.
    /// </summary>
    private void LoadCategory()
    {
      DataTable dtCategory = new DataTable();

      string strSql = " SELECT CASE lv WHEN 0 THEN name WHEN 1 THEN cate1_name WHEN 2 THEN cate1_name END AS pclassnm1, CASE lv WHEN 0 THEN '' WHEN 1 THEN name WHEN 2 THEN cate2_name END AS pclassnm2, CASE lv WHEN 0 THEN '' WHEN 1 THEN '' WHEN 2 THEN name END AS pclassnm3, code";
       strSql += " FROM product_category";

      dtCategory = GVar.Db.GetDataTable(strSql, true, false);

      foreach (DataRow dr in m_dtTableDet.Rows)
      {
        if (dr["prod_cate_code"].ToString() == string.Empty)
          continue;
        DataRow[] drCategory = dtCategory.Select(" code = " + dr["prod_cate_code"].ToString());

        if (drCategory.Length != 0)
        {
          dr["pclassnm1"] = drCategory[0]["pclassnm1"];
          dr["pclassnm2"] = drCategory[0]["pclassnm2"];
          dr["pclassnm3"] = drCategory[0]["pclassnm3"];
          // Sets the filled row back to Unchanged; this also accepts any other pending edits in
          // that row.
          dr.AcceptChanges();
        }
      }
    }



    /// <summary>
    /// Returns false as soon as any selected row is a return or discard slip. With no selected rows
    /// it returns true. slip_type must fit an sbyte.
    /// </summary>
    private bool IsValidSlipType()
    {
      int[] ar = dataGrid1.GetSelectedRowHandles();
      foreach (int iRec in ar)
      {
        DataRowView drView = (DataRowView)dataGrid1.GetRow(iRec);
        SaleType iSlipType = (SaleType)Convert.ToSByte(drView["slip_type"]);

        if (iSlipType == SaleType.Return)
          return false;   // 반품 전표는 결제화면으로 넘어가지 않도록 함.
        else if (iSlipType == SaleType.Discard)
          return false;   // 폐기 전표는 결제화면으로 넘어가지 않도록 함.
      }
      return true;
    }
    #region 새거래
    /// <summary>
    /// Sets read-only mode from the INPUT permission, clears the screen (passing m_isFirstQuery)
    /// and sets first focus; it always returns true.
    /// </summary>
    private bool DoNewSlip(bool _isKeepCustomer)
    {
      SetReadOnlyAuth(!GVar.Auth.GetValue("SaleSaveUC", m_bizMode.ToString(), AuthorityType.INPUT));

      string strCustomer = string.Empty;

      if (_isKeepCustomer)
      {
        int iCustomerCode = fbCustomer.GetCodeToInt();
        strCustomer = fbCustomer.Text;
      }

      ClearScreen(m_isFirstQuery);
      DoFirstFocus();

      return true;
    }
    /// <summary>
    /// Clears the screen for a new slip, then applies the caller's customer through NewSlipArgs.
    /// </summary>
    public bool DoNewSlip(int _customerCode, string _customerName)
    {
        if (!DoNewSlip(false)) return false;
        return this.NewSlipArgs(_customerCode, _customerName);
    }
    /// <summary>
    /// caller 에서 값을 받아 새거래를 맵핑
    /// </summary>
    bool NewSlipArgs(int _customerCode, string _customerName)
    {
      // A code of 0 or below does nothing more and returns true, leaving only the cleared screen.
      if (_customerCode > 0)
      {
        // Read-only mode is recomputed from the EDIT permission, replacing the INPUT-based value
        // set in DoNewSlip.
        SetReadOnlyAuth(!GVar.Auth.GetValue("SaleSaveUC", m_bizMode.ToString(), AuthorityType.EDIT));
        fbCustomer.SetTextCode(_customerCode, _customerName);

        // If the customer box is still empty after setting it, the user is told to enter a
        // customer first and false is returned.
        if (fbCustomer.Text == string.Empty)
        {
          MsgBox.ShowInformation(string.Format("먼저 거래처 입력 후 [{0}]가 가능합니다.", "새전표"));
          fbCustomer.Focus();
          return false;
        }

        // With no detail table or at most one row, the data is reloaded with RefreshDataTable(-1)
        // and the customer is set again afterwards.
        if (m_dtTableDet == null || m_dtTableDet.Rows.Count <= 1)
        {
          m_isFirstQuery = true;
          RefreshDataTable(-1);
          fbCustomer.SetTextCode(_customerCode, _customerName);
        }

        ClearSheet();

        // With this setting "True", today's date becomes both m_sPrevDate and the deal date.
        if(m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True")
        {
          m_sPrevDate = System.DateTime.Today;
          ChangeDealdateValue(System.DateTime.Today);
        }
        // Adds an entry row, moves to it, puts the cursor in the first tab-stop column and selects
        // the focused row.
        AddNewRow();
        tableView1.MoveLastRow();
        dataGrid1.CurrentColumn = (DevExpress.Xpf.Grid.ColumnBase)dataGrid1.GetFirstTabColumn(IsTabStopColumn);
        dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);
        dataGrid1.Focus();


        if (m_prodFindedTable != null)
        {
          m_prodFindedTable.Clear();
        }
      }
      return true;
    }
    #endregion 새거래



    private void expander1_Collapsed(object sender, RoutedEventArgs e)
    {
      // Saves the expanded state as "True" or "False" and applies the matching widths; the
      // Expanded handler does the same.
      m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
      ExpanderPannel();
    }

    /// <summary>
    /// Sets panel widths from the saved state: expanded gives 744 and 240, collapsed gives 544 and
    /// 180. A missing setting counts as collapsed.
    /// </summary>
    private void ExpanderPannel()
    {
      //확장접기 체크박스 True 확장
      if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())))
      {
        gridColMst.Width = new GridLength(744);
        gridColPan1.Width = new GridLength(240);
      }
      //접기 체크박스 False 접기
      else
      {
        gridColMst.Width = new GridLength(544);
        gridColPan1.Width = new GridLength(180);
      }

    }
    private void expander1_Expanded(object sender, RoutedEventArgs e)
    {
      m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
      ExpanderPannel();
    }

    /// <summary>
    /// Sets every column to custom sort mode, which routes sorting through
    /// DataGrid1_CustomColumnSort.
    /// </summary>
    private void DataGridSorting()
    {
      for (int i = 0; i < dataGrid1.Columns.Count; i++)
      {
        dataGrid1.Columns[i].AllowSorting = DevExpress.Utils.DefaultBoolean.True;
        dataGrid1.Columns[i].SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
      }
    }

    /// <summary>
    /// Keeps the row whose list index equals VisibleRowCount - 1 last in either direction.
    /// Ascending ranks it greater; descending ranks it smaller, which the reversed order also puts
    /// last. With 5 visible rows, index 4 stays at the bottom. Other pairs get the default
    /// comparison.
    /// </summary>
    private void DataGrid1_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
    {
      if (e.ListSourceRowIndex1 == dataGrid1.VisibleRowCount - 1)
      {
        e.Result = e.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? 1 : -1;
        e.Handled = true;
        return;
      }
      if (e.ListSourceRowIndex2 == dataGrid1.VisibleRowCount - 1)
      {
        e.Result = e.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? -1 : 1;
        e.Handled = true;
        return;
      }
    }

    /// <summary>
    /// Keeps one find window: a visible window is activated; otherwise a new one is made and its
    /// search requests go to the pname column.
    /// </summary>
    private void ShowFindWindow()
    {
      if (_SearchLineFindWindow == null || !_SearchLineFindWindow.IsVisible)
      {
        _SearchLineFindWindow = new SearchLineFindWindow(this);
        _SearchLineFindWindow.SetCaller();
        _SearchLineFindWindow.SearchRequested += (text) => FindAndFocusRow(text, "pname");
        _SearchLineFindWindow.Show();
      }
      else
      {
        _SearchLineFindWindow.Activate();
      }
    }

    /// <summary>
    /// Wraps around from the row after the last match. With the last match at 3 and 10 rows, rows 4
    /// to 9 are checked, then 0 to 3, so a single match can be found again.
    /// </summary>
    private void FindAndFocusRow(string searchText, string columnName)
    {
      int startIndex = _lastFoundRowIndex + 1;
      for (int i = startIndex; i < dataGrid1.VisibleRowCount; i++)
      {
        if (FindRowAndFocus(i, searchText, columnName))
          return;
      }

      // 처음부터 다시 검색
      for (int i = 0; i < startIndex; i++)
      {
        if (FindRowAndFocus(i, searchText, columnName))
          return;
      }
    }

    private bool FindRowAndFocus(int rowIndex, string searchText, string columnName)
    {
      var value = dataGrid1.GetCellValue(dataGrid1.GetRowHandleByVisibleIndex(rowIndex), columnName);
      // string.Contains is ordinal and case-sensitive, so "ab" does not match "AB".
      if (value != null && value.ToString().Contains(searchText))
      {
        // On a match, the selection is cleared and the index stored for the next search; the row
        // is then focused and scrolled into view, and the searched column made current.
        dataGrid1.SelectedItems.Clear();
        _lastFoundRowIndex = rowIndex;
        dataGrid1.View.FocusedRowHandle = dataGrid1.GetRowHandleByVisibleIndex(rowIndex);
        dataGrid1.View.ScrollIntoView(dataGrid1.View.FocusedRowHandle);
        dataGrid1.CurrentColumn = dataGrid1.Columns[columnName];
        return true;
      }
      return false;
    }

    private void chkSortByDatacreated_Click(object sender, RoutedEventArgs e)
    {
      // Saves the check state; while it is checked the sort combo is disabled.
      m_cfgForm.SetValue("장부식_처리시간순정렬", chkSortByDatacreated.IsChecked.ToString());

      if (chkSortByDatacreated.IsChecked == true)
      {
        cmbSort.IsEnabled = false;
      }
      else
      {
        cmbSort.IsEnabled = true;
      }
    }

    /// <summary>
    /// Saves the remarks when the box loses focus, like the Enter handler but passing false to
    /// RefreshSheetKeep. Focus loss right after a right-click is skipped once, and the flag is
    /// reset.
    /// </summary>
    private void txtRemarks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      if (m_bIsRihtClick == true)
      {
        m_bIsRihtClick = false;
        return;
      }

      DataRowView dr = (DataRowView)dataGrid1.GetFocusedRow();
      if (dr == null)
        return;

      DataRow drMst = m_dtTableMst.Rows.Find(dr["midx"]);
      if (drMst == null)
        return;

      if (drMst["remarks"].ToString() == string.Empty && txtRemarks.Text == string.Empty)
        return;

      drMst["remarks"] = txtRemarks.Text;

      UpdateMaster("remarks", drMst);
      RefreshSheetKeep(-1, false);
    }

    private void txtRemarks_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Sets the flag that makes the next focus-loss save skip once.
      m_bIsRihtClick = true;
    }
  }
}
