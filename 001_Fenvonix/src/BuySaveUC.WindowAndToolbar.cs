/*
 * This partial class configures a slip-entry MDI document from the m_cfgForm settings and handles
 * its window events, shortcut keys, toolbar buttons and date navigation. InitFormConfig runs once
 * with true on first load and again with false after the options dialog. Window_Closing writes
 * back the detail-panel tab index and row heights that the next first-load InitFormConfig
 * restores. Most button handlers open a dialog and, on OK, reload the sheet, the summary grid and
 * the balance. The date controls (cmbDateKind, dtpDate, btnDate) each end in RefreshSheet.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix {
  /// <summary>
  /// MDI를 위한 자식 UC입니다.
  /// </summary>
  public partial class BuySaveUC : MdiChildCommon {


    #region 정의부

    /// <summary>각 그리드의 TabStop 되어있는 컬럼명을 갖고 있는 배열.</summary>
    string[] m_gridTabStops = null;

    #endregion

    // 전표 화면 UI 설정 초기화
    private void InitFormConfig(bool _isFirst) {
      // Settings are stored as text: only the exact string "True" counts as on, and any other
      // stored value counts as off.
      cmbVattype.IsTabStop = m_cfgForm.GetValue("TabStop_세액구분", "False") == "True";

      // Splitting on ';' gives the field names of the grid's tab-stop columns; the default gives
      // three names, and an empty stored value gives a single empty entry.
      m_gridTabStops = m_cfgForm.GetValue("MainGrid_TabStop2", "pname;qty;price").Split(';');

      pnlStock.Visibility = m_cfgForm.GetValue("재고표시", "True") == "True" ? Visibility.Visible : Visibility.Collapsed;
      // Whenever the stock panel is hidden, ClearStock is called, including when a later options
      // change turns the panel off.
      if (pnlStock.Visibility != Visibility.Visible) ClearStock();

      pnlTotProfit.Visibility = m_cfgForm.GetValue("전표이익률표시", "False") == "True" ? Visibility.Visible : Visibility.Collapsed;
      // Only sale mode toggles buyprice editability; in buy mode the column is left as designed.
      // The current ReadOnly value is checked first so that repeated calls after the options
      // dialog do not reapply styles.
      if (m_bizMode == BizMode.SALE) {
        if (m_cfgForm.GetValue("매입가바로적용", "False") == "True") {
          if (dataGrid1.Columns["buyprice"].ReadOnly) {
            dataGrid1.Columns["buyprice"].ReadOnly = false;

            // An editable buyprice borrows the price column's cell style so it looks like other
            // input cells.
            dataGrid1.Columns["buyprice"].CellStyle = dataGrid1.Columns["price"].CellStyle;
          }
        } else {
          if (dataGrid1.Columns["buyprice"].ReadOnly == false) {
            dataGrid1.Columns["buyprice"].ReadOnly = true;
            // FindResource throws if the application has no MjDataGrid_DisabledCellStyle resource.
            dataGrid1.Columns["buyprice"].CellStyle = System.Windows.Application.Current.FindResource("MjDataGrid_DisabledCellStyle") as Style;
          }
        }
      }

      // When on, the three class-name columns are only offered in the column chooser and are not
      // forced visible; when off, they are hidden.
      if (m_cfgForm.GetValue("전표분류명표기", "True") == "True") {
        dataGrid1.Columns.GetColumnByFieldName("pclassnm1").ShowInColumnChooser = true;
        dataGrid1.Columns.GetColumnByFieldName("pclassnm2").ShowInColumnChooser = true;
        dataGrid1.Columns.GetColumnByFieldName("pclassnm3").ShowInColumnChooser = true;
      } else {
        dataGrid1.SetColumnHidden("pclassnm1", true);
        dataGrid1.SetColumnHidden("pclassnm2", true);
        dataGrid1.SetColumnHidden("pclassnm3", true);
      }

      // false.ToString() and true.ToString() give "False" and "True", the same text format as the
      // other keys.
      if (m_cfgForm.GetValue("집계총수량내품재계산", false.ToString()) == true.ToString()) {
        this.col_sum_qty.Visible = false;
      } else {
        this.col_sum_qty.Visible = true;
      }

      // On the first call the saved layout is restored. On later calls (after the options dialog)
      // the sheet is reloaded in place and the current slip is kept.
      if (_isFirst == true) {
        #region "세부입력폼" 멤버 값 읽어서 설정
        int iLastSelectedTabIndex;
        // Row heights are restored only when a numeric tab index other than -1 was saved;
        // Window_Closing stores -1 whenever the detail panel was hidden.
        if (Int32.TryParse(m_cfgForm.GetValue("detailPanelTabIndex", "-1"), out iLastSelectedTabIndex) && iLastSelectedTabIndex != -1) {
          // 마이크로 관련 Grid의 높이 및 표시위치 Layout 버전 관리용
          string sLayoutVer = m_cfgForm.GetValue("grid1.LayoutVer", "");

          // With no layout version stored, the version is set to "1" and the stored heights are
          // not applied on this load.
          if (sLayoutVer == string.Empty) {
            m_cfgForm.SetValue("grid1.LayoutVer", "1");
          } else if (sLayoutVer == "1") {
            // Rows 0 and 2 are restored as star heights and row 1 is skipped; for example, a
            // stored "2" becomes GridLength(2, Star), while "-1" or non-numeric text leaves the
            // row unchanged.
            for (int i = 0; i < 3; i++) {
              if (i == 1) continue;   // 현금적요 행은 통과

              double val;
              if (double.TryParse(m_cfgForm.GetValue(string.Format("grid1.Row[{0}].Height", i), "-1"), out val) && val > 0) {
                grid1.RowDefinitions[i].Height = new GridLength(val, GridUnitType.Star);
              }
            }

            // Records rowDef1's height in m_oldGridLen after the restored heights are applied.
            m_oldGridLen = rowDef1.Height;
          }
        }
        #endregion
      } else {
        RefreshSheetKeep(-1, false); //전표번호 바뀌지 않은 상태에서 새로고침
      }

      // Boolean.Parse throws FormatException for anything other than true/false (in any case), so
      // these settings must hold one of those words.
      var isCust = Boolean.Parse(m_cfgForm.GetValue("거래처메모창자동열기", "False")); // 정보창 자동 열기 체크
      if (isCust == true) {
        isCust = Boolean.Parse(m_cfgForm.GetValue("거래처메모창커서위치이동", true.ToString())); // 정보창 커서 위치 체크
      }

      // isCust is true only when both the memo auto-open and cursor-move settings are on, and then
      // Enter in the customer box does not move to the next control.
      fbCustomer.EnterMoveNextControl = !isCust;
    }

    private void Window_ContentRendered(object sender, EventArgs e) {
      // The view-or-use right is checked under "SaleSaveUC" with the current mode; without it the
      // document closes before anything is loaded or focused.
      if (!GVar.Auth.CheckAuth("SaleSaveUC", m_bizMode.ToString(), AuthorityType.VIEW_OR_USE)) {
        this.Close();
        return;
      }

      // 집계그리드 새로고침      
      RefreshSumGridAll(false, true, true);

      // 최초로 포커스를 설정
      DoFirstFocus();

      // 인자를 이용해서 전표번호를 읽었다면
      if (m_initParm.MasterIdx > 0) {
        // A master index passed in at open moves focus from the customer box (set by DoFirstFocus)
        // to the grid, and the balance refresh is skipped.
        dataGrid1.Focus();
      } else {
        RefreshBalance();  // 전회잔액, 계, 미수잔액 새로고침
      }

      // When the open arguments carry "custcode", a new slip is started for that customer, and
      // "custname" is read from the same arguments.
      if (m_args != null) {
        if (m_args.ContainsKey("custcode")) {
          NewSlipArgs (GMod.ConvertToInt (m_args["custcode"]), m_args["custname"].ToString ());
        }
      }
    }


    /// <summary>
    /// A pending refresh request reloads the last refreshed master. Otherwise IsMdiActiveYn is set
    /// only when both tables have rows: false when the detail table has exactly one row, true when
    /// it has more.
    /// </summary>
    private void Window_MdiTabActivated(object sender, DockItemActivatedEventArgs ea) {
      if (NeedRefreshState > 0) {
        // UC 문서가 다시 Active 되었을 때 새로고침 필요함을 감지함
        RefreshSheetKeep(m_iLastRefreshMidx, false);
      } else {
        if ((m_dtTableMst != null && m_dtTableMst.Rows.Count > 0)
          && (m_dtTableDet != null && m_dtTableDet.Rows.Count > 0)) {
          // 전표상세에 recordsummary가 하나 조회 될 경우가 있어서
          // 기존 조건에 count == 2로 도입부 부터 처리한다.
          if (m_dtTableDet.Rows.Count == 1) {
            IsMdiActiveYn = false;
          } else {
            IsMdiActiveYn = true;
          }
        }
      }

      // Cleared on every activation, so one request causes at most one reload.
      NeedRefreshState = 0;      
    }

    /// <summary>
    /// 조건절에 의해서 입력 가능여부를 설정한다.
    /// </summary>
    private void SetReadOnlyAuth(bool _isReadOnly) {
      // Returns early when the state is unchanged, so SetInputEnabled runs only on an actual
      // switch.
      if (m_isReadOnlyAuth == _isReadOnly) return;

      m_isReadOnlyAuth = _isReadOnly;
      SetInputEnabled(!_isReadOnly);
    }

    #region 포커스 관련

    private void DoFirstFocus() {
      // 거래처
      fbCustomer.Focus();
    }

    private void Window_Closing(object sender, ItemCancelEventArgs e) {
      // The closing handler saves the settings that InitFormConfig reads on the next first load.
      m_cfgForm.SetValue("cmbDateKind.SelectedIndex", cmbDateKind.SelectedIndex.ToString());

      // Always writing version "1" makes the next first load apply the saved heights rather than
      // take the empty-version branch.
      m_cfgForm.SetValue("grid1.LayoutVer", "1");
      // Heights for rows 0 and 2 are saved only while the detail panel is visible; otherwise -1
      // values are written, which InitFormConfig ignores because it requires a tab index other
      // than -1 and heights above 0.
      if (pnlProdDetail.Visibility == Visibility.Visible) {
        m_cfgForm.SetValue("detailPanelTabIndex", m_detailPanelTabIndex.ToString());
        // 마이크로 관련 Grid의 높이 및 표시위치 Layout 버전 관리용
        m_cfgForm.SetValue("grid1.Row[0].Height", grid1.RowDefinitions[0].Height.Value.ToString());
        m_cfgForm.SetValue("grid1.Row[2].Height", grid1.RowDefinitions[2].Height.Value.ToString());
      } else {
        m_cfgForm.SetValue("detailPanelTabIndex", "-1");
        m_cfgForm.SetValue("grid1.Row[0].Height", "-1");
        m_cfgForm.SetValue("grid1.Row[2].Height", "-1");
      }

      // 빈 전표 삭제
      DeleteEmptyMasters();
      // 조회 조건
      ClosingCommon(m_cfgForm);
      // Grid Layout Save
      dataGrid1.MjSaveLayout();
      // Empty slips are deleted before the search conditions and both grid layouts are saved.
      dataGridSum.MjSaveLayout();
    }
    #endregion

    #region 키와 버튼(권한있을 때만 사용가능)

    /// <summary>
    /// 윈도우에서 사용되는 단축키와 특수효과를 구현합니다.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
      // [전표 조회]
      if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
        // Ctrl+F is tested before the switch and returns right away, so it never reaches the
        // per-key cases.
        ShowFindWindow();
        return;
      }

      // Each case acts only on its exact modifier combination; any other combination falls through
      // with Handled left false, so other controls still receive the key.
      switch (e.Key) {
        case Key.F2: // [새전표]
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            break;

          ControlsUtil.PerformClick(btnNew);
          e.Handled = true;
          break;

        // Plain F3 moves focus to the customer box without marking the key handled; Ctrl+F3 clicks
        // the find button.
        case Key.F3: // [거래처로 이동] [전표조회]
          if (e.KeyboardDevice.Modifiers == ModifierKeys.None) { // [거래처로 이동] 
            fbCustomer.Focus();
          } else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control) { // [전표조회]
            ControlsUtil.PerformClick(btnFind);
            e.Handled = true;
          }
          break;

        case Key.F4:  // [삭제]
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            break;

          ControlsUtil.PerformClick(btnDel);
          e.Handled = true;
          break;

        case Key.F5:  // [입금]
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            break;

          ControlsUtil.PerformClick(btnPay);
          e.Handled = true;
          break;

        case Key.System: // [명세서 발행]
          if (e.SystemKey == Key.F10) {
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
              break;

            ControlsUtil.PerformClick(btnPrintDeal);
            e.Handled = true;
          }
          // [거래처원장]
          else if (e.SystemKey == Key.I) {
            if (e.KeyboardDevice.Modifiers != ModifierKeys.Alt)
              break;

            ShowCustomerInfoWindow(fbCustomer.GetCodeToInt(0));
            e.Handled = true;
          }
          break;

        case Key.F11: // [세금계산서 발행]
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            break;

          ControlsUtil.PerformClick(btnPrintTax);
          e.Handled = true;
          break;

        case Key.Escape: // [닫기]
          // While a grid cell editor is open, Escape is left to the editor and the window does not
          // close.
          if (dataGrid1.View.ActiveEditor != null)
            return;

          if (e.KeyboardDevice.Modifiers == ModifierKeys.None) {
            ControlsUtil.PerformClick(btnClose);
            e.Handled = true;
          }
          break;
      }
    }
    #endregion

    #region 상단 컨트롤 관련

    private void btnNew_Click(object sender, RoutedEventArgs e) {
      // When the new-slip keep-customer setting is not "True", the screen is cleared via
      // ClearScreen(false), today's date is optionally applied, focus returns to the customer box,
      // and the rest of the method is skipped.
      if (m_cfgForm.GetValue("새전표거래처유지2", "True") != "True") {
        if (m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True") {
          m_sPrevDate = System.DateTime.Today;
          ChangeDealdateValue(DateTime.Today);
        }

        //거래처를 제외한 정보들 지우기
        ClearScreen(false);

        fbCustomer.Focus();
        return;
      }

      if (fbCustomer.Text != string.Empty) {
        // A new slip is started only when the detail table has more than one row; with zero or one
        // row, nothing happens.
        if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 1) {

          //Clear Sheet
          ClearSheet();

          // [전표일자 오늘 자동입력]
          if (m_cfgForm.GetValue("전표오늘일자자동입력", "False") == "True") {
            m_sPrevDate = System.DateTime.Today;
            ChangeDealdateValue(DateTime.Today);
          }

          // Adds the input row, then moves to the last row, picks the first tab-stop column and
          // selects the focused row so typing starts there.
          AddNewRow(-1);

          // 일자별로 분류를 que면 전체 행을 펼쳐주도록 수정 (2017-03-20)
          if (m_iDivision > 0) {
            dataGrid1.ExpandAllGroups();
          }

          tableView1.MoveLastRow();
          dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
          dataGrid1.SelectItem(dataGrid1.View.FocusedRowHandle);

          // 최초 헤더 설정 후 포커스 설정
          dataGrid1.Focus();

          // Clears the cached product search results so they do not carry over to the new slip.
          if (m_prodFindedTable != null) m_prodFindedTable.Clear();
        }
      } else {
        MsgBox.ShowInformation(string.Format("먼저 거래처 입력 후 [{0}]가 가능합니다.", "새전표"), "");

        fbCustomer.Focus();
      }
    }

    private void btnFind_Click(object sender, RoutedEventArgs e) {
      // When the keep-search-window setting is on, an existing modeless SaleFindWindow for this
      // mode is reused, and it is switched to the current customer if keepCustomer is on.
      // Otherwise a modal search opens, and on OK a positive ResultMasterIdx loads that slip.
      bool keepCustomer = m_cfgForm.GetValue("전표검색거래처유지", "False") == "True";
      if (m_cfgForm.GetValue("검색창유지", "False") == "True") {
        //=======================================이미 열려 있는지 확인 하는 방법
        Window winManage = ControlsUtil.GetExistWindow(typeof(SaleFindWindow), m_bizMode.ToString());

        if (winManage == null) {
          // The customer-filtered constructor is used only when a customer code exists and
          // keepCustomer is on.
          if (fbCustomer.Code == string.Empty || !keepCustomer) winManage = new SaleFindWindow(m_bizMode, GVar.LoginUser.OfficeCode);
          else winManage = new SaleFindWindow(m_bizMode, fbCustomer.GetCodeToInt(0), GVar.LoginUser.OfficeCode);
          winManage.Show();
        } else {
          if (fbCustomer.Code != string.Empty) {
            if (keepCustomer) (winManage as SaleFindWindow).ChangeCustomer(fbCustomer.GetCodeToInt(0), fbCustomer.Text, -1);
          }
          winManage.Focus();
        }
      } else {
        // 거래처 이미 입력된 상태라면 유지 할 수 있도록 추가
        SaleFindWindow win;

        if (fbCustomer.Code == string.Empty || !keepCustomer) win = new SaleFindWindow(m_bizMode, GVar.LoginUser.OfficeCode) { Owner = this.Owner };
        else win = new SaleFindWindow(m_bizMode, fbCustomer.GetCodeToInt(0), GVar.LoginUser.OfficeCode) { Owner = this.Owner };

        bool? ok = win.ShowDialog();
        if (ok == true) {
          if (win.ResultMasterIdx > 0) {
            RefreshDataTable(win.ResultMasterIdx);

            dataGrid1.Focus();
          }
        }
      }
    }

    private void btnLinkWin_Click(object sender, RoutedEventArgs e) {
      var btn = sender as Button;

      // Opens the button's context menu directly below the button on a left click.
      btn.ContextMenu.IsEnabled = true;
      btn.ContextMenu.PlacementTarget = btn;
      btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
      btn.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Any open instance of newUC is closed first, so the linked document opens fresh rather than
    /// reusing an old one.
    /// </summary>
    private void ShowLinkWindow(MdiChildCommon newUC) {
      var win = (MainWindow)System.Windows.Application.Current.MainWindow;
      win.MdiChildClose(newUC);
      var uc = win.MdiChildShow(newUC, true, true);
      uc.ContentRendered += LinkWin_ContentRendered;
    }

    private void LinkWin_ContentRendered(object sender, EventArgs e) {
      var uc = sender as MdiChildCommon;
      // The handler stays subscribed until a render happens while the document is visible, and
      // only then unsubscribes itself.
      if (!uc.IsVisible) {
        return;
      }
      uc.ContentRendered -= LinkWin_ContentRendered;
    }

    private void btnDel_Click(object sender, RoutedEventArgs e) {
      // A null result means no slip rows are selected, and nothing is deleted.
      int[] ints = GetMidxsSelectedRows();

      if (ints == null) return;

      int rowAffected = DeleteDetail();

      if (rowAffected > 0) {
        MjWpfForms.FloatMsg.Show(string.Format("자료가 삭제되었습니다."), this);

        foreach (int i in ints) {
          // Rows.Find looks up by the master table's primary key. Only masters that still exist,
          // are not new and still have detail rows are marked "data_updated".
          DataRow dr = m_dtTableMst.Rows.Find(i);
          if (dr != null && !IsNewMaster(dr) && GetSeqCount(i) > 0) {  // 빈 전표가 아닐 때
            UpdateMaster("data_updated", dr);
          }
        }

        ClearDealListNo();
      }

      // 그리드에 포커스 설정
      dataGrid1.View.Focus();
    }

    private void btnPay_Click(object sender, RoutedEventArgs e) {
      // 전표가 있으면
      int midx = -1;
      // A focused row with seq 0 is the blank last row. With the setting on, the row above it is
      // used instead; for example, with 5 visible rows, handle 3 is read.
      DataRowView drv = dataGrid1.GetFocusedRow() as DataRowView;

      if (drv != null && (int)drv["seq"] == 0) {
        if (m_cfgForm.GetValue("마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행", "False") == "True") {
          drv = dataGrid1.GetRow(dataGrid1.VisibleRowCount - 2) as DataRowView;
        }
      }

      if (drv != null) {
        if (drv["midx"] != DBNull.Value) {
          // The slip index is taken only from a row with seq above 0, or from any row when the
          // last-line slip-number setting is "1"; otherwise midx stays -1.
          if (((int)drv.Row["seq"]) > 0 || m_cfgForm.GetValue("마지막줄전표번호구하기", "0") == "1") {
            midx = (int)drv["midx"];
          }
        }
      }

      // new DateTime() is 0001-01-01. The date is passed to the receipt window only when a row
      // supplied a real date, which the string check tests.
      DateTime saledate = new DateTime();
      if (drv != null) saledate = (DateTime)drv["dealdate"];

      // The office code is the login user's, except that with customer sharing on and an unshared
      // customer, the customer's own office code is used.
      int ocode = GVar.LoginUser.OfficeCode;
      if (GVar.ConfigDB.AddonCustShare && m_dtRowCust != null && (bool)m_dtRowCust["custshare"] == false)
        ocode = (int)m_dtRowCust["ocode"];

      RecvPaySaveWindow winReceiptManage = new RecvPaySaveWindow(SaveMode.ADDNEW, m_bizMode, ocode);
      winReceiptManage.Owner = this.Owner;
      winReceiptManage.IsShowContinue = false;

      if (saledate.ToString("yyyy-MM-dd") != "0001-01-01") {
        winReceiptManage.m_bDealdateParam = saledate; //거래일자
      }

      // With no slip index, the receipt is tied to the customer code (-1 if the box is empty);
      // otherwise it is tied to the slip index and m_bSaleYn is set.
      if (midx == -1) {
        winReceiptManage.m_bSaleYn = false;
        if (fbCustomer.Code != "") winReceiptManage.m_SaleBuyCode = Int32.Parse(fbCustomer.Code);
        else winReceiptManage.m_SaleBuyCode = -1;
      } else {
        winReceiptManage.m_bSaleYn = true;
        winReceiptManage.m_SaleBuyCode = midx;
      }

      bool? ok = winReceiptManage.ShowDialog();

      if (ok == true) {
        // After OK, the sheet is either printed internally and reloaded in place, or reloaded only
        // if the new-slip refresh setting is on; the summary grid and balance are refreshed in
        // both cases.
        if (m_cfgForm.GetValue("입금등록시내부발행", false.ToString()) == true.ToString()) {
          // 내부 명세서 출력(전표view 상단에 있는 명세서와 양식 다름
          this.ReceiptPublish(midx);

          // 전표 페이지에 새로고침
          this.RefreshSheetKeep(-1, false);
        } else {
          // 전표 페이지에 새로고침
          if (m_cfgForm.GetValue("새전표새로고침", false.ToString()) == true.ToString()) {
            this.RefreshSheet();
          }
        }

        // 집계정보 새로고침
        this.RefreshSumGridAll(true, true, true);

        // 전회잔액, 계, 미수잔액 새로고침
        RefreshBalance();
      }
    }

    private void btnPrintDeal_Click(object sender, RoutedEventArgs e) {
      DateTime minDate, maxDate;

      // 마지막줄 체크 해제
      if (m_dtTableDet != null && m_dtTableDet.Rows.Count > 0) {
        // The list index is converted to a row handle because grouping or sorting can reorder
        // rows. Unselecting the last (blank) row keeps it out of the selection read below.
        int row_handle = dataGrid1.GetRowHandleByListIndex(m_dtTableDet.Rows.Count - 1);
        dataGrid1.UnselectItem(row_handle);
      }
      
      // 그리드에 포커스 설정
      dataGrid1.View.Focus();

      string code = fbCustomer.Code;
      string name = fbCustomer.Text;
      // The earliest selected date is checked against the past-date right, and the method stops
      // with a message when that right is missing.
      MinMaxDateSelectedRows(out minDate, out maxDate);

      // 권한 체크 : 출력할 전표에 과거 일자의 전표가 선택 된 경우
      if (GVar.Auth.GetValue("ReceiptManageUC_PastDay_SALE", AuthorityType.VIEW_OR_USE) == false && GMod.GetPastDayYN(minDate) == true) {
        ZalneVia.MsgBox.ShowInformation("[과거일자 정비전표 발행(명세표)] 권한이 없기 때문에 해당 기능을 사용할 수 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
        return;
      }

      // Reads the slip index and receipt flag from the one selected slip, from the first of
      // several selected rows, or from a last row when nothing is selected.
      if (IsOneMidxSelectedRows()) {
        DataRowView drv = dataGrid1.SelectedItem as DataRowView;
        if (drv != null) {
          int midx = drv["midx"] == DBNull.Value ? -1 : (int)drv["midx"];
          bool receiptyn = Convert.ToBoolean(drv["receipt_yn"]);
        }
      } else if (dataGrid1.SelectedItems.Count > 0) {
        DataRowView drv = dataGrid1.SelectedItems[0] as DataRowView;
        bool? receipt_yn = Convert.ToBoolean(drv["receipt_yn"]);
      } else {
        if (dataGrid1.GetFocusedRow() != null && dataGrid1.VisibleRowCount > 1) {
          int lastRowNum = 0;
          // With the setting on, the row before the blank input row is used (6 detail rows give
          // index 4); otherwise the last visible row is used.
          if (m_cfgForm.GetValue("마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행", "False") == "True") {
            lastRowNum = m_dtTableDet.Rows.Count - 2;
          } else {
            lastRowNum = dataGrid1.VisibleRowCount - 1;
          }

          // A null or empty midx cell becomes 0.
          int midx = dataGrid1.GetCellValue(lastRowNum, "midx") == null || dataGrid1.GetCellValue(lastRowNum, "midx").ToString() == "" ? 0 : (int)dataGrid1.GetCellValue(lastRowNum, "midx");
          if (dataGrid1.GetCellValue(lastRowNum, "midx") != null) {
            bool? receipt_yn = Convert.ToBoolean(dataGrid1.GetCellValue(lastRowNum, "receipt_yn"));
            DateTime dtime1 = (DateTime)dataGrid1.GetCellValue(lastRowNum, "dealdate");
            DateTime dtime2 = (DateTime)dataGrid1.GetCellValue(lastRowNum, "dealdate");
          }
        }
      }

      // 방식 1
      // 기존 복수 그리드 창을 닫는다.
      string className = "ReceiptManageUC_" + m_bizMode.ToString();
      // Closes any open receipt-management panel for this mode, found by the tag name
      // "ReceiptManageUC_" plus the mode.
      MdiChildCommon panel = (System.Windows.Application.Current.MainWindow as MainWindow).GetPanelByTagName(className, true);
      if (panel != null) {
        panel.Close();
      }

      if (m_cfgForm.GetValue("명세서발행창유지", "True") == "False") {
      }
    }

    private void btnPrintTax_Click(object sender, RoutedEventArgs e) {
      // 세금계산서 발행 전 매입가 권한 체크
      if (m_bizMode == BizMode.BUY && !GVar.Auth.IsShowBuyPrice) {
        ZalneVia.MsgBox.ShowInformation("[매입가 보기] 권한이 없기 때문에 해당 기능을 사용할 수 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
        return;
      }

      string code = fbCustomer.Code; // 거래처 코드, 거래처 번호
      string name = fbCustomer.Text; // 거래처명

      int midx = -1;
      string sStartDate = string.Empty;
      string sEndDate = string.Empty;
      // With no selection, the focused row's slip is used; with one selected row, that row's slip
      // is used. GetTaxIssuedType is called for the chosen slip index.
      if (dataGrid1.SelectedItems.Count == 0) {
        DataRowView drv = dataGrid1.GetFocusedRow() as DataRowView;

        if (drv != null) {
          if (drv["midx"] != DBNull.Value) {
            midx = (int)drv["midx"];

            GetTaxIssuedType(midx);
          }
        }
      } else if (dataGrid1.SelectedItems.Count == 1) {
        foreach (DataRowView drv in dataGrid1.SelectedItems) {
          if (drv != null) {
            if (drv["midx"] != DBNull.Value) {
              midx = (int)drv["midx"];

              GetTaxIssuedType(midx);
            }
          }
        }
      } else if (dataGrid1.SelectedItems.Count > 1) {
        // With several rows selected, the first slip date in selection order becomes the start and
        // the last becomes the end, both as yyyy-MM-dd.
        foreach (DataRowView drv in dataGrid1.SelectedItems) {
          if (drv != null) {
            if (drv["midx"] != DBNull.Value) {
              if (sStartDate == string.Empty) {
                sStartDate = Convert.ToDateTime(drv["dealdate"].ToString()).ToString("yyyy-MM-dd");
              }

              sEndDate = Convert.ToDateTime(drv["dealdate"].ToString()).ToString("yyyy-MM-dd");
            }
          }
        }

        // Removing the dashes turns each date into an eight-digit yyyyMMdd number, which sorts in
        // date order, so a start later than the end is swapped.
        if (sStartDate != string.Empty && sEndDate != string.Empty && double.Parse(sStartDate.Replace("-","")) > double.Parse(sEndDate.Replace("-",""))) {
          string sTemp = sStartDate;
          sStartDate = sEndDate;
          sEndDate = sTemp;
        }
      }
    }

    private void btnExcel_Click(object sender, RoutedEventArgs e) {
      // 컬럼 정렬 초기화
      dataGrid1.SortInfo.ClearSorting();
      // Sorting is cleared on the grid itself before export, so the user's column sort is lost
      // after exporting.
      GMod.ExportToExcel(dataGrid1, false, "");
    }

    private void btnOption_Click(object sender, RoutedEventArgs e) {
      // The options dialog edits m_cfgForm directly. On OK the settings are reapplied through the
      // non-first path, and the date grouping is rebuilt.
      SaleSaveOptionWindow2 win = new SaleSaveOptionWindow2(m_cfgForm, m_bizMode);
      win.Owner = this.Owner;
      var ok = win.ShowDialog();

      if (ok == true) {
        InitFormConfig(false);

        //일자별 조회시 그룹사이 빈 줄 추가 되는 오류 수정 
        SetDateDivision();
      }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e) {
      Close();
    }

    private void cmbDateKind_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Index 0 shows the first date panel; any other index shows the month panel.
      if (cmbDateKind.SelectedIndex == 0) {
        pnlDateKind0.Visibility = Visibility.Visible;
        pnlDateKind1.Visibility = Visibility.Collapsed;
      } else {
        pnlDateKind1.Visibility = Visibility.Visible;
        pnlDateKind0.Visibility = Visibility.Collapsed;
      }

      // RemovedItems is empty for the initial selection, so no reload happens while the form
      // loads.
      if (e.RemovedItems.Count > 0) RefreshSheet();
    }

    private void dtpDate_EditValueChanged(object sender, EditValueChangedEventArgs e) {
      // Only month mode (index 1) keeps the btnDate label in sync. The reload is skipped during
      // the first query and while dtpDate.Tag holds any value.
      if (cmbDateKind.SelectedIndex == 1) {
        btnDate.Content = dtpDate.DateTime.ToString("yyyy-MM");
        if (m_isFirstQuery == false && dtpDate.Tag == null) RefreshSheet();
      }
    }

    private void btnDate_Click(object sender, RoutedEventArgs e) {
      // The day part of the entered date is ignored. Cancel (null) or the same year and month as
      // the current value returns without a reload.
      DateTime old = GetDate1();
      DateTime? dt = InputBox.ShowDate(this.Owner, "거래년월을 입력하세요. (일자는 무시됩니다.)", old, "거래년월");

      if (dt == null) return;
      if (old.Year == dt.Value.Year && old.Month == dt.Value.Month) return;

      btnDate.Content = dt.Value.ToString("yyyy-MM");
      dtpDate.DateTime = (DateTime)dt;
      m_sPrevDate = dt.Value;

      RefreshSheet();

      // 거래처가 없는 경우 상단 거래처 집계 스크롤 정확도 재설정
      if (fbCustomer.Text == string.Empty) RefreshSumGridAll(false, true, true);
    }

    private void btnMonthMove_Click(object sender, RoutedEventArgs e) {
      int add;
      // The previous button goes back one month, and any other sender goes forward; AddMonths
      // rolls the year, so December plus one becomes January of the next year.
      if (sender == btnMonthPrev) add = -1;
      else add = 1;

      btnDate.Content = GetDate1().AddMonths(add).ToString("yyyy-MM");
      dtpDate.DateTime = GetDate1();

      RefreshSheet();

      // 거래처가 없는 경우 상단 거래처 집계 스크롤 정확도 재설정
      if (fbCustomer.Text == string.Empty) RefreshSumGridAll(false, true, true);
    }

    /// <summary>
    /// The memo window is modeless, and 0 is passed as the GetCodeToInt fallback when there is no
    /// customer code.
    /// </summary>
    private void btnMemo_Click(object sender, RoutedEventArgs e) {
      // Dialog가 아니고 유지가 되어야 하기 때문에 Owner를 지정하지 않는다.
      RefreshCustomerMemoWindow(true, fbCustomer.GetCodeToInt(0), fbCustomer.Text);
    }

    private void btnRefreshSum_Click(object sender, RoutedEventArgs e) {
      // The wait cursor covers both the summary refresh and the balance refresh.
      this.Cursor = Cursors.Wait;

      RefreshSumGridAll(true, true, true);
      RefreshBalance();

      this.Cursor = Cursors.Arrow;
    }

    private void btnSms_Click(object sender, RoutedEventArgs e) {
      // Sends the SMS to the phone box text, with the customer name attached.
      ModSMSLink.TransSms(txtHpNo.Text, fbCustomer.Text, "");
    }

    private void btnToday_Click(object sender, RoutedEventArgs e) {
      // In month mode, a date already equal to today (midnight) returns early to avoid a reload.
      if (cmbDateKind.SelectedIndex == 1 && dtpDate.DateTime == DateTime.Today) return;

      btnDate.Content = DateTime.Today.ToString("yyyy-MM");
      dtpDate.DateTime = DateTime.Today;

      //쿼리변수에 전일 날짜 저장
      m_sPrevDate = DateTime.Today;

      RefreshSheet();

      // 거래처가 없는 경우 상단 거래처 집계 스크롤 정확도 재설정
      if (fbCustomer.Text == string.Empty) RefreshSumGridAll(false, true, true);
    }

    private void btnTomorrow_Click(object sender, RoutedEventArgs e) {
      // Works like the today button, but for tomorrow; the label shows tomorrow's month, which can
      // be the next month at month end.
      if (cmbDateKind.SelectedIndex == 1 && dtpDate.DateTime == DateTime.Today.AddDays(1)) return;

      btnDate.Content = DateTime.Today.AddDays(1).ToString("yyyy-MM");
      dtpDate.DateTime = DateTime.Today.AddDays(1);

      //쿼리변수에 전일 날짜 저장
      m_sPrevDate = DateTime.Today.AddDays(1);

      RefreshSheet();

      // 거래처가 없는 경우 상단 거래처 집계 스크롤 정확도 재설정
      if (fbCustomer.Text == string.Empty) RefreshSumGridAll(false, true, true);
    }
    #endregion
  }
}
