/*
 * Shows booking lines for a date range in a DevExpress grid, one row per reserve_d line joined to
 * its reserve_m master, and runs two batch actions on the selected rows. RefreshSheet builds the
 * SQL from the filter controls, stores the result in m_dtTable and binds it to dataGrid1 grouped
 * by midx. Loading, the filter controls and both batch actions call it. ProBatchRcpt moves
 * requested bookings (state 0) to state 1 and, when an option is on, sends an SMS, collecting
 * failures in m_dtTable_Err. btnBatchSale_Click fixes car mappings through GetMappingCust and
 * ApplyMappingResult, then BatchSale turns bookings into sale slips and updates the reserve lines.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fenvonix
{
    /// <summary>
    /// 일자별예약별현황
    /// </summary>
    /// 
    [DesignTimeVisible(false)]
    public partial class ReserveListReportUC : MdiChildCommon
    {
        #region private member...
        /// <summary>
        /// Latest query result bound to dataGrid1; BatchSale takes its schema for a blank row and
        /// ApplyMappingResult edits its rows in place, which the selected DataRowViews also see.
        /// </summary>
        DataTable m_dtTable;
        /// <summary>
        /// Form settings; the grid settings below are looked up by this object's ID, and
        /// RefreshSheet and ProBatchRcpt read their options from it.
        /// </summary>
        ZalneVia.IConfigManager m_cfgForm = null;
        ZalneVia.IConfigManager m_cfgGrid = null;

        /// <summary>
        /// 필드 목록
        /// </summary>
        private const string m_TableName_M = "reserve_m";
        /// <summary>
        /// Detail table name used in the FROM clause built by GetSqlSelect.
        /// </summary>
        private const string m_TableName_D = "reserve_d";
        /// <summary>
        /// Finder settings for fbCustomerCar, created in InitControls with multi-select turned on.
        /// </summary>
        CustomerCarFindWindow.Params m_CustParams = null;

        /// <summary>
        /// Created in the constructor; m_dbDet.FixUpdate writes the sale link back onto each
        /// reserve line in BatchSale.
        /// </summary>
        private ReserveMstTable m_dbMst;
        private ReserveDetTable m_dbDet;

        /// <summary>
        /// True while GroupAllSelection is changing the selection, so dataView1_SelectionChanged
        /// ignores the events that its own changes raise.
        /// </summary>
        bool m_bSelectionChanged = false;
        /// <summary>
        /// Null until InitControls copies the empty error table into it; ProBatchRcpt clears it per
        /// run, SetErrDataTable adds rows and ShowErrDataTable displays it.
        /// </summary>
        DataTable m_dtTable_Err;
        #endregion

        # region construct & destruct... 
        public ReserveListReportUC()
        {
            InitializeComponent();
            // Form settings must be loaded first, because the grid settings are keyed by the ID of
            // the form settings object.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_dbMst = new ReserveMstTable(GVar.Db);
            m_dbDet = new ReserveDetTable(GVar.Db);
            m_dtTable_Err = null;
        }
        #endregion

        #region ================================= event/delegate =================================
        //==================================================================================================
        // 폼로드
        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // InitControls fails only when LoadedCommon rejects the form settings; the screen then
            // closes before any query runs.
            if (!InitControls())
            {
                Close();
            }
        }

        // 폼닫힘
        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // Saves the form settings and the grid layout so column order and widths come back on
            // the next open.
            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        // 핫키...
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Hotkeys act only with no modifier key and go through PerformClick, so they run the
            // same handlers, including the print permission check.
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        ControlsUtil.PerformClick(btnQuery);
                    break;

                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        ControlsUtil.PerformClick(btnPrint);
                    break;

                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        ControlsUtil.PerformClick(btnExcel);
                    break;
            }
        }

        // 인쇄..
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the "(GV)PrintYn" right; without it an information box is shown and
            // nothing is printed.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                ZalneVia.MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent content = new MjWpfControls.MjDataGridPrintContent();
            content.Header.Title = this.Title;
            content.Header.LeftText = GVar.LoginUser.OfficeName;

            string _searchKeyword = string.Empty;
            // Builds the filter summary that is appended to the office name in the page header;
            // each part appears only when its filter is set.
            _searchKeyword = "( 검색기간: " + dtpDate.SelectedDate1.ToShortDateString() + " ~ " + dtpDate.SelectedDate2.ToShortDateString();
            if (fbCustomerCar.Text != string.Empty)
            {
                _searchKeyword += ", 고객차량: " + fbCustomerCar.Text;
            }

            // Index 0 is the top "all" entry added by FillComboBoxUtil, so a category is printed
            // only when a real one is chosen.
            if (cmbFixCategory.SelectedIndex > 0)
            {
                _searchKeyword += ", , 정비분류: " + cmbFixCategory.Text;
            }
            if (fbFixPreset.Text != string.Empty)
            {
                _searchKeyword += ", 정비: " + fbFixPreset.Text;
            }

            _searchKeyword += " )";
            content.Header.LeftText += " " + _searchKeyword;
            content.LeftHeaderOnly = true; //왼쪽 헤더까지만 출력되도록
            content.IsLandscape = true;

            // The grid opens its own print dialog with the landscape header content prepared
            // above.
            dataGrid1.PrintDialog(content);
        }

        //엑셀 
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        // 조회...
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // The grid is emptied before the query, so if RefreshSheet fails and returns early the
            // grid shows no rows instead of rows from the previous query.
            if (dataGrid1.ItemsSource != null)
                dataGrid1.ItemsSource = null;
            RefreshSheet();
        }

        // 끝...
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void searchManageBox_Query(object sender, EventArgs e)
        {
            // The search box query event goes through the query button, so it behaves exactly like
            // F5.
            ControlsUtil.PerformClick(btnQuery);
        }

        #endregion

        #region ================================= inner functions =================================
        /// <summary>
        /// 컨트롤 처리...
        /// </summary>
        private bool InitControls()
        {
            // LoadedCommon applies the form settings; a false result makes the Loaded handler
            // close the screen.
            if (!LoadedCommon(m_cfgForm))
                return false;

            // The category combo gets an "all" top item; RefreshSheet adds the category filter
            // only when the selected value does not parse to -1.
            FillComboBoxUtil.Fill(cmbFixCategory, FixCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);
            this.InitSpread();

            // Multi-select lets the finder return several cars, which RefreshSheet then reads from
            // ResultMutiCode instead of Code.
            m_CustParams = new CustomerCarFindWindow.Params();
            m_CustParams.IsAllowMultiSelect = true;
            fbCustomerCar.Parms = m_CustParams;

            List<KeyValuePair<int, string>> lstData = new List<KeyValuePair<int, string>>();
            lstData.Add(new KeyValuePair<int, string>(0, "정비코드"));
            lstData.Add(new KeyValuePair<int, string>(1, "정비명"));
            lstData.Add(new KeyValuePair<int, string>(2, "정비분류"));

            // Copy gives this screen its own error table, so rows added by SetErrDataTable stay in
            // this instance.
            m_dtTable_Err = GMod.GetErrEmptyTable().Copy();

            return true;
        }

        /// <summary>
        /// 스프레드의 설정처리...
        /// </summary>
        private void InitSpread()
        {
            // Read-only grid with all summaries; gong_amt is shown and summed per group with the
            // office's configured number of decimals.
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.ReadOnlyOption, MjWpfControls.MjDataGrid.CustomSummaryType.All);
            dataGrid1.SetColumnTypeNumber("gong_amt", GVar.ConfigDB.OptAmtDecNum);
            dataGrid1.AddGroupSummary("gong_amt", GVar.ConfigDB.OptAmtDecNum);

            // Lookup source for the route column of the grid.
            cmbColRoute.ItemsSource = GMod.GetCodeDictionary((int)CodeHelpID.RESERV_ROUTE_TYPE_INPUT);

            // Display names for the reserve_state values -1 to 4; ProBatchRcpt accepts only state
            // 0 and sets state 1.
            List<KeyValuePair<sbyte, string>> lst = new List<KeyValuePair<sbyte, string>>();
            lst.Add(new KeyValuePair<sbyte, string>(-1, "전체"));
            lst.Add(new KeyValuePair<sbyte, string>(0, "신청"));
            lst.Add(new KeyValuePair<sbyte, string>(1, "접수"));
            lst.Add(new KeyValuePair<sbyte, string>(2, "정비중"));
            lst.Add(new KeyValuePair<sbyte, string>(3, "정비완료"));
            lst.Add(new KeyValuePair<sbyte, string>(4, "취소"));
            cmbColReserveState.ItemsSource = lst;
        }

        /// <summary>
        /// Rebuilds the whole query from the current filter values, runs it, binds the result and
        /// regroups the grid by booking; on failure or an empty result it returns before the
        /// grouping step.
        /// </summary>
        private void RefreshSheet(bool isSkipMsgBox = false)
        {
            string poststr = string.Empty;
            string SqlPart = string.Empty;

            // Column the date range is applied to in the WHERE clause.
            SqlPart = "m.reserve_date";

            // reserve_date is formatted as text, and prnsnview joins date, start and end time and
            // booking number into one caption for each booking.
            poststr  = " SELECT DATE_FORMAT(m.reserve_date, '%Y-%m-%d') as reserve_date,  m.midx, d.seq, m.route, m.reserve_state, ";
            poststr += " m.reserve_name, m.reserve_time, m.reserve_end_time, m.reserve_hpno, m.reserve_number, ";
            poststr += " m.remarks as master_remarks, d.fcode, p.name AS fname, m.ocode, m.ccode, d.remarks, m.car_code, pd.tax_type,";
            poststr += " d.gong_amt, d.dest_midx, dest_seq";
            poststr += " , CONCAT(DATE_FORMAT(m.reserve_date, '%Y-%m-%d'), ' ' ,  m.reserve_time, ' ~  ', m.reserve_end_time, ' [예약번호:', m.midx, ']' ) AS prnsnview ";
            // reserve_ccode keeps the booking's customer code as loaded, while ApplyMappingResult
            // may later overwrite the ccode column in memory.
            poststr += " , m.ccode AS reserve_ccode ";
            poststr += " FROM";
            // Inner joins keep a line only if its preset has a fix_preset_d row for the login
            // office, a category row and an existing customer; the car join is a left join, so
            // bookings without a customer car still appear.
            poststr += " ((((((reserve_m as m";
            poststr += " INNER JOIN reserve_d as d on (m.midx = d.midx))";
            poststr += " INNER JOIN fix_preset_m as p on (p.code = d.fcode))";
            poststr += " INNER JOIN fix_preset_d as pd on (p.code = pd.fcode AND pd.ocode = " + GVar.LoginUser.OfficeCode.ToString() + "))";
            poststr += " INNER JOIN fix_category AS pc ON (p.fix_cate_code = pc.code))";
            poststr += " INNER JOIN customers as c on (m.ccode = c.code))";
            poststr += " LEFT JOIN customer_car as cc on (m.ccode = cc.ccode AND m.car_code = cc.code))";

            // Shows the login office's bookings, plus other offices' bookings whose customer has
            // custshare = 1.
            poststr += $" WHERE (m.ocode = {GVar.LoginUser.OfficeCode} OR (m.ocode <> {GVar.LoginUser.OfficeCode} AND c.custshare = 1))";
            // BETWEEN includes both the first and the last day of the picker range.
            poststr += $" AND {SqlPart} BETWEEN '{dtpDate.Text1:yyyy-MM-dd}' AND '{dtpDate.Text2:yyyy-MM-dd}'";


            // 고객차량 필터
            if (fbCustomerCar.ResultMutiCode == "" || fbCustomerCar.ResultMutiCode == null)
            {
                // Without a multi-selection, a single chosen car filters by its code; with one,
                // ResultMutiCode is appended right after the column name, so it carries its own
                // operator.
                if (!fbCustomerCar.Code.Equals(string.Empty) && fbCustomerCar.Code != null)
                {
                    poststr += $" AND m.car_code = {fbCustomerCar.Code}";
                }
            }
            else
            {
                poststr += $" AND m.car_code {fbCustomerCar.ResultMutiCode}";
            }

            //정비처리...
            if (fbFixPreset.ResultMutiCode == "" || fbFixPreset.ResultMutiCode == null)
            {
                // A positive preset code filters by exact fcode; otherwise any typed name is
                // matched with LIKE after doubling backslashes and single quotes, so it matches
                // the whole name unless the text holds % or _.
                if (fbFixPreset.Code != string.Empty && int.Parse(fbFixPreset.Code) > 0)
                {
                    poststr += " AND d.fcode = " + fbFixPreset.Code;
                }
                else if (fbFixPreset.Text != string.Empty)
                {
                    poststr += " AND p.name LIKE '" + fbFixPreset.Text.Replace("\\", "\\\\").Replace("'", "''") + "'";
                }
            }
            else
            {
                // As with the car filter, ResultMutiCode supplies both the operator and the value
                // list for d.fcode.
                poststr += $" AND d.fcode  {fbFixPreset.ResultMutiCode} ";
            }

            // Form option, false by default, that drops lines whose fcode is 1; it is set through
            // ReserveListOptionWindow.
            if (bool.Parse(m_cfgForm.GetValue("일자별예약별현황_임의정비제외", false.ToString())))
            {
                poststr += " AND d.fcode <> 1 ";
            }

            // Prefix match on pc.code2, so choosing a category also includes every category whose
            // code2 starts with it: a value of 01 matches 01 and 0102.
            if (int.Parse(cmbFixCategory.SelectedValue.ToString()) != -1)
                poststr += " AND pc.code2 like  '" + cmbFixCategory.SelectedValue?.ToString() + "%' ";

            // Index 0 means all states; any other index n filters state n - 1, so index 2 shows
            // state 1.
            if (cmbReserveState.SelectedIndex > 0)
            {
                poststr += $" AND m.reserve_state = {cmbReserveState.SelectedIndex - 1}";
            }

            // Keeps the lines of one booking together and in seq order, matching the grouping by
            // midx applied below.
            poststr += " ORDER BY m.midx, d.seq ";

            //정보 조회...
            try
            {
                // On an exception the error is reported and the method returns, leaving m_dtTable
                // as it was before.
                m_dtTable = GVar.Db.GetDataTable(poststr);
                dataGrid1.ItemsSource = m_dtTable;
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return;
            }

            //결과가 없을 때...
            if (m_dtTable.Rows.Count == 0)
            {
                // An empty result shows a short floating message and skips the grouping step.
                MjWpfForms.FloatMsg.Show("조회 결과가 한건도 없습니다.", false, 1000);
                return;
            }

            // Grouping by midx makes each booking a group row; GroupAllSelection relies on this to
            // find a line's sibling lines through its parent group.
            dataGrid1.ClearGrouping();
            dataGrid1.Columns["midx"].GroupIndex = 0;
            dataGrid1.ExpandAllGroups();

            dataGrid1.View.Focus();
        }
        #endregion  
     
        /// <summary>
        /// No removed items means nothing was deselected, as on the first selection after the combo
        /// is filled, so only real user changes trigger a requery.
        /// </summary>
        private void cmbFixCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            RefreshSheet();
        }

        /// <summary>
        /// Same guard as the category combo: a requery runs only when a previous item was
        /// deselected.
        /// </summary>
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            RefreshSheet();
        }

        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs here, after rendering and only if the user has view rights for
            // this screen; without them the screen closes.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                this.Close();
                return;
            }

            RefreshSheet();
        }

        private void btnFix_Click(object sender, RoutedEventArgs e)
        {
            // Category search popup; on OK the combo is set to the chosen code2 value and the grid
            // is queried again.
            FixCategoryPopUpWindow popup = new FixCategoryPopUpWindow(FixCategoryPopUpWindow.FixType.SEARCH);
            popup.Owner = this.Owner;
            bool? result = popup.ShowDialog();

            if (result == true)
            {
                cmbFixCategory.SelectedValue = popup.Code2_Sub_Result;
                RefreshSheet();
            }
        }

        private void cmbDateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Clears the grid after a preset search so rows from the old filter are not shown until
        /// the next query.
        /// </summary>
        private void fbFix_AfterFind(object sender, bool succ)
        {
            dataGrid1.ItemsSource = null;
        }

        private void chkFixSum_Click(object sender, RoutedEventArgs e)
        {
            // Requery when the option check box is clicked.
            RefreshSheet();
        }

        private void fbFix_GotFocus(object sender, RoutedEventArgs e)
        {
            // Fresh multi-select finder settings are assigned each time the preset box gets focus.
            FixPresetFindWindow.Params param = new FixPresetFindWindow.Params();
            param.IsAllowMultiSelect = true;
            fbFixPreset.Parms = param;
        }


        private void btnBatchRcpt_Click(object sender, RoutedEventArgs e)
        {
            // Starts batch reception for the rows selected in the grid.
            ProBatchRcpt(true);
        }

        /// <summary>
        /// 일괄접수 처리하기
        /// </summary>
        private void ProBatchRcpt(bool _bQust, bool _PrintYN = false)
        {
            // Errors from a previous run are dropped so the error dialog lists only this run's SMS
            // failures.
            m_dtTable_Err.Clear();

            // Nothing is updated unless at least one row is selected and every selected row is
            // still in state 0; the first row in another state aborts the run and names its
            // booking number.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                ZalneVia.MsgBox.ShowInformation("처리할 항목을 먼저 선택해주세요.");
                return;
            }

            foreach (DataRowView item in dataGrid1.SelectedItems)
            {
                if (item.Row["reserve_state"].ToString() != "0")
                {
                    string _sMidx = item.Row["midx"].ToString();
                    ZalneVia.MsgBox.ShowInformation("신청 상태가 아닌 항목이 포함되어 있습니다.\n(예약번호: " + _sMidx + ")\n\n예약 상태가 신청인 건만 선택하여 다시 시도해주세요.");
                    return;
                }
            }

            // Answering No stops the run before any row is changed.
            if (ZalneVia.MsgBox.ShowYesNo("정말로 접수 처리를 하시겠습니까?") == MessageBoxResult.No)
                return;

            string post = string.Empty;
            // The selection is copied to a list before any update, so the loop works on a fixed
            // set of rows.
            List<DataRowView> selectedList = dataGrid1.SelectedItems.Cast<DataRowView>().ToList();
            double nProgMax = selectedList.Count;

            MjWpfForms.ProgressDialog dlg = new MjWpfForms.ProgressDialog();
            try
            {
                dlg.Show(this.Owner, "접수 처리중...", nProgMax);

                // Holds the bookings already updated; the grid has one row per detail line, so
                // three selected lines of booking 12 give one UPDATE and one SMS once the first
                // UPDATE succeeds.
                HashSet<string> successMidxSet = new HashSet<string>();
                int nSmsSuccessCnt = 0;

                foreach (DataRowView editingRowView in selectedList)
                {
                    if (editingRowView.Row["reserve_state"].ToString().Equals("0") && !successMidxSet.Contains(editingRowView.Row["midx"].ToString()))
                    {
                        post = string.Empty;

                        post = $"UPDATE reserve_m SET reserve_state = 1 WHERE midx = {editingRowView.Row["midx"]?.ToString()}";
                        // Only an UPDATE that changes at least one row marks the booking as done.
                        int nRowAffected = GVar.Db.ExecuteNonQuery(post);

                        if (nRowAffected > 0)
                            successMidxSet.Add(editingRowView.Row["midx"].ToString());

                        // With the SMS option on, a failed send is stored with its booking number
                        // and the text returned by SendSms.
                        if (m_cfgForm.GetValue("예약접수시SMS알림", "False") == "True")
                        {
                            string _msg = string.Empty;
                            if (SendSms(editingRowView.Row, out _msg))
                            {
                                nSmsSuccessCnt++;
                            }
                            else
                            {
                                SetErrDataTable(editingRowView.Row, _msg);
                            }
                        }


                        dlg.Increase();
                    }
                }
                // The progress dialog closes before the requery so the refreshed grid can be seen.
                dlg.Close();

                // 현황 갈아엎기
                RefreshSheet();

                // Summary: with 3 bookings updated and 2 messages sent it reads "3건 중 2건 성공"; if
                // failures exist the error dialog shows them, otherwise a floating message does.
                // With the SMS option off no summary is shown.
                if (m_cfgForm.GetValue("예약접수시SMS알림", "False") == "True")
                {
                    if (m_dtTable_Err != null)
                    {
                        if (m_dtTable_Err.Rows.Count > 0)
                        {
                            var sTotalResult = "※ 처리대상 " + successMidxSet.Count + "건 중 " + nSmsSuccessCnt.ToString() + "건 성공";
                            ShowErrDataTable(sTotalResult);
                        }
                        else
                        {
                            var sTotalResult = "※ 처리대상 " + successMidxSet.Count + "건 중 " + nSmsSuccessCnt.ToString() + "건 성공";
                            MjWpfForms.FloatMsg.Show(sTotalResult, this, false, 1000);
                        }
                    }
                    else
                    {
                        MjWpfForms.FloatMsg.Show("접수 처리되었습니다. ", false, 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and the progress dialog closed; rows already updated
                // are not reset here.
                GMod.ExceptionCommon(ex);
                dlg.Close();
            }
        }

        

        private void btnBatchSale_Click(object sender, RoutedEventArgs e)
        {
            // Completed bookings are not collected here; after confirmation BatchSale does the
            // work.
            HashSet<string> successMidxSet = new HashSet<string>();

            if (dataGrid1.SelectedItems.Count <= 0)
            {
                MessageBox.Show("선택된 내역이 없습니다.");
                return;
            }

            List<DataRowView> selectedList = dataGrid1.SelectedItems
                    .Cast<object>()
                    .SelectMany(item =>
                    {
                        if (item is DataRowView dataRowView)
                        {
                            return new[] { dataRowView };
                        }
                        else if (item is System.Windows.Data.CollectionViewGroup group)
                        {
                            return group.Items.OfType<DataRowView>();
                        }
                        else
                        {
                            return Enumerable.Empty<DataRowView>();
                        }
                    }).GroupBy(dv => dv.Row["midx"].ToString()).Select(g => g.First()).ToList();

            if (selectedList.Count == 0)
            {
                MessageBox.Show("예약내역중 정비 처리할 자료가 없습니다.");
                return;
            }



            // 매핑 점검
                DataTable dtUnMapped = GetMappingCust(selectedList);
            // The mapping popup opens only when some booking has no car or its car number differs
            // from the booked number.
            if(dtUnMapped.Rows.Count > 0)
            {
                CustomerCarMappingWindow popup = new CustomerCarMappingWindow();
                // ApplyMappingResult reads the same table object after the dialog closes, so the
                // popup's choices reach it through this table.
                popup.m_dtTable = dtUnMapped;
                popup.Owner = this.Owner;


                bool? result = popup.ShowDialog();

                // Closing the popup without OK cancels the whole batch.
                if (result != true)
                {
                    return;
                }
                else
                {
                    this.ApplyMappingResult(dtUnMapped);

                    // 미매칭 모델은 일괄정비 대상에서 제외
                    HashSet<string> unmappedMidxSet = dtUnMapped.AsEnumerable().Where(r => string.IsNullOrEmpty(r["car_code"].ToString())).Select(r => r["midx"].ToString()).ToHashSet();
                    // Bookings still without a car code after the popup are dropped from the
                    // batch.
                    selectedList = selectedList.Where(dv => !unmappedMidxSet.Contains(dv.Row["midx"].ToString())).ToList();

                    if (selectedList.Count == 0)
                    {
                        ZalneVia.MsgBox.ShowInformation("정비처리할 내역이 없습니다.");
                        return;
                    }
                }
            }

            // Confirms with the number of bookings that remain after mapping.
            if (ZalneVia.MsgBox.ShowYesNo($"접수상태인 선택된 모든 내역을 한꺼번에 정비처리 하시겠습니까?\r\n차량번호가 매핑되지 않은 예약내역은 정비처리되지 않습니다.\r\n정비처리할 건수 : {selectedList.Count} 건") == MessageBoxResult.No)
            {
                return;
            }

            // False means the dialog was cancelled, the date check was declined or a slip or line
            // failed; on success the selection is cleared and the grid requeried.
            if (!BatchSale(selectedList))
            {
                MessageBox.Show("일괄 정비 처리중 취소를 하였거나 오류가 발생하였습니다.");
            }
            else
            {
                // 그리드 내 모든 항목 선택 해제
                dataGrid1.UnselectAll();
                RefreshSheet();
            }
        }

        
        /// <summary>
        /// 일괄 정비처리
        /// </summary>
        private bool BatchSale(List<DataRowView> _selectedList)
        {
            // Asks for the sale settings, drops bookings dated after the sale date, then for each
            // booking reloads its detail lines, optionally writes a sale master and detail lines,
            // and links every reserve line to the sale slip.
            bool bResult = false;
            bool exportToSale = false;
            bool bindSale = false;
            bool jumpToSale = false;
            bool insertProd = false;
            int nEmpCode = -1;
            int nSaleMid = -1; //정비 Key
            int nSaleMidOut = -1;
            // Blank row from the grid's schema carrying the first non-empty booking date and the
            // login office, used as defaults by the dialog.
            DataRow dr = m_dtTable.NewRow();

            foreach (DataRowView row in _selectedList)
                if (!string.IsNullOrEmpty(row.Row["reserve_date"].ToString()))
                {
                    dr["reserve_date"] = row.Row["reserve_date"];
                    break;
                }

            dr["ocode"] = GVar.LoginUser.OfficeCode;

            // IsDateEqual is true when the list covers more than one midx; only in the
            // single-booking case is the new slip number kept in nSaleMidOut.
            bool IsDateEqual = _selectedList.GroupBy(dv => dv.Row["midx"].ToString()).Count() > 1;

            // The dialog returns the sale date, whether to export to sales, whether to merge a
            // customer's bookings, the employee, whether to jump to the sale screen and the
            // insert-product flag.
            ReserveSaveFixAllDialog popup = new ReserveSaveFixAllDialog(dr, true);
            popup.Owner = this.Owner;
            bool? result = popup.ShowDialog();

            if (result != true)
                return bResult;

            DateTime destDate = popup.ResultDate;
            exportToSale = popup.ResultIsExportSale;
            bindSale = popup.ResultIsBindSale;
            nEmpCode = popup.ResultEmp;
            jumpToSale = popup.ResultJumpToSale;
            nSaleMid = -1;
            nSaleMidOut = -1;
            insertProd = popup.ResultInsertProd;

            // -----------------------------------------------
            // 선택 항목 중 납기일자보다 늦은 예약 날짜 검증
            // -----------------------------------------------
            List<DataRowView> filteredList = new List<DataRowView>();
            List<string> dateSkipList = new List<string>();

            foreach (DataRowView row in _selectedList)
            {
                // A booking dated after the sale date is skipped: one on day 12 with a sale date
                // of day 10 is listed and left out.
                DateTime reserveDate = Convert.ToDateTime(row.Row["reserve_date"]);
                if (reserveDate.Date > destDate.Date)
                {
                    dateSkipList.Add(row.Row["reserve_number"].ToString() + "(" + reserveDate.ToString("yyyy-MM-dd") + ")");
                }
                else
                {
                    filteredList.Add(row);
                }
            }

            // Declining the skip returns false, so the caller shows its cancel-or-error message.
            if (dateSkipList.Count > 0)
            {
                if (ZalneVia.MsgBox.ShowYesNo($"선택된 내역 중 처리 일자({destDate:yyyy-MM-dd})보다 \n예약 날짜가 늦은 내역이 [{dateSkipList.Count}건] 존재합니다.\n\n해당 데이터를 제외하고 진행하시겠습니까?") == MessageBoxResult.No)
                {
                    return false;
                }
            }

            if (filteredList.Count == 0)
            {
                MessageBox.Show("처리 가능한 날짜의 예약 내역이 없습니다.");
                // Returning true here lets the caller clear the selection and requery although
                // nothing was processed.
                return true;
            }

            MjWpfForms.ProgressDialog dlg = new MjWpfForms.ProgressDialog();

            dlg.Show(this.Owner, "일괄 정비완료 처리중...", filteredList.Count);

            // lastMidx and strMidx hold customer codes (ccode), not booking numbers; together with
            // drLastMst and nBindSeq they carry merge state from one booking to the next.
            string lastMidx = "";
            string strMidx = "";
            DataRow drLastMst = null;
            int nBindSeq = 0;

            try
            {
                // filteredList 중 reserve master
                Dictionary<string, DataRowView> dicMidxMst = new Dictionary<string, DataRowView>();
                // Keeps the first row of each midx; a booking is merged only into the booking
                // processed just before it, so two bookings of one customer merge only when they
                // are next to each other in this order.
                foreach (DataRowView row in filteredList)
                {
                    string sMidx = row.Row["midx"].ToString();
                    if (!dicMidxMst.ContainsKey(sMidx))
                    {
                        dicMidxMst.Add(sMidx, row);
                    }
                }
                foreach (DataRowView row in dicMidxMst.Values)
                {
                    strMidx = row.Row["ccode"].ToString();

                    DataRow drMst = null;

                    // When merging is on and the previous booking had the same customer and a
                    // slip, that slip's master row is reused; otherwise a new sale master is
                    // written.
                    if (exportToSale)
                    {
                        if (nSaleMid != -1 && strMidx.Equals(lastMidx) && bindSale)
                        {
                            drMst = drLastMst;
                        }
                        else
                        {
                            //정비관리에 정보 추가
                            TableBase dbMst = new SaleMstTable(GVar.Db, BizMode.SALE);
                            DataTable dtMst = GVar.Db.GetEmptyDataTable(dbMst.TableName);
                            drMst = dbMst.GetNewRow(dtMst);
                            // ExportToSaleMaster returns the new slip's midx, or -1 after showing
                            // why validation or insert failed.
                            nSaleMid = ExportToSaleMaster(dbMst, drMst,
                                destDate,
                                GMod.ConvertToInt(row.Row["ccode"]),
                                GMod.ConvertToInt(row.Row["car_code"]),
                                GMod.ConvertToInt(row.Row["ocode"]),
                                row.Row["remarks"].ToString());
                            if (!IsDateEqual && nSaleMid != -1)
                            {
                                nSaleMidOut = nSaleMid;
                            }
                        }

                        //iDBMst가 -1 => 작업실패
                        if (nSaleMid == -1)
                        {
                            // A failed master stops the batch and returns false.
                            dlg.Close();
                            return false;
                        }
                    }

                    //정비관리에 정비상세 정보 추가
                    TableBase dbSaleDet = null;
                    DataTable dtSaleDet = null;
                    // Sale detail objects exist only when exporting; otherwise the loop only links
                    // the reserve lines, with nSaleMid still -1.
                    if (exportToSale)
                    {
                        dbSaleDet = new SaleDetTable(GVar.Db, BizMode.SALE);
                        dtSaleDet = GVar.Db.GetEmptyDataTable(dbSaleDet.TableName);
                    }

                    // All lines of the booking are reloaded with their tax type and preset
                    // comment, so every line is processed even when only one line was selected in
                    // the grid.
                    string sWhere = row.Row["midx"].ToString();

                    StringBuilder strSelect = new StringBuilder();
                    strSelect.Append(GetSqlSelect());
                    strSelect.AppendFormat(" where a.midx={0} ", sWhere);
                    strSelect.Append(" order by a.seq");

                    DataTable dtDet = GVar.Db.GetDataTable(strSelect.ToString());

                    // Sale line numbering restarts for each booking that gets its own slip.
                    int saleSeq = 0;

                    foreach (DataRow dr2 in dtDet.Rows)
                    {
                        // 정비관리에 정보 추가
                        if (exportToSale)
                        {
                            saleSeq++;

                            // Booking A of customer 5 with two lines gets seq 1 and 2, leaving
                            // nBindSeq at 2; a merged booking B of the same customer with three
                            // lines continues with 3, 4 and 5.
                            int nSeq = saleSeq;

                            if (nSaleMid != -1 && strMidx.Equals(lastMidx) && bindSale)
                            {
                                // nBindSeq moves on with each merged line, so a third booking of the same customer
                                // follows the second one's lines instead of reusing their seq
                                nSeq = ++nBindSeq;
                            }
                            else
                            {
                                nBindSeq = saleSeq;
                            }

                            // New sale detail row from the empty sale detail table, filled by
                            // ExportToSaleDetail.
                            DataRow drSaleDet = dbSaleDet.GetNewRow(dtSaleDet);

                            // A failed sale line stops the batch and returns false.
                            if (!ExportToSaleDetail(nSeq, dr2, drSaleDet, drMst, dbSaleDet, nEmpCode, insertProd))
                            {
                                dlg.Close();
                                return false;
                            }
                        }
                        //reserve PO -> detail pO 업데이트...
                        // nBindSeq holds the seq of the sale line just written, also when bookings merge
                        if (!m_dbDet.FixUpdate(dr2, nSaleMid, nBindSeq, 2))
                        {
                            dlg.Close();
                            return false;
                        }

                        // Progress advances once per detail line.
                        dlg.Increase();
                    }

                    // Stores this booking's customer for the merge check of the next booking.
                    if (!strMidx.Equals(lastMidx))
                    {
                        lastMidx = row.Row["ccode"].ToString();
                    }

                    // With merging on and a slip written, the master row is kept for the next
                    // booking of the same customer; otherwise nSaleMid is reset so the next
                    // booking starts a new slip.
                    if (nSaleMid != -1 && strMidx.Equals(lastMidx) && bindSale)
                    {
                        drLastMst = drMst;
                    }
                    else
                    {
                        nSaleMid = -1;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is reported, then execution continues to the completion message
                // below.
                dlg.Close();
                GMod.ExceptionCommon(ex);
            }

            dlg.Close();

            MjWpfForms.FloatMsg.Show("처리가 완료되었습니다.", this, false, 1000);

            // Jumping to the sale screen needs both the export and the jump option.
            if (exportToSale & jumpToSale)
            {
                // 정비등록화면으로 이동...
                // Without merging the loop sets nSaleMid back to -1, so the slip made for a single booking is taken from nSaleMidOut
                MdiChildCommon frm = new SaleSaveUC(BizMode.SALE, nSaleMid != -1 ? nSaleMid : nSaleMidOut);
                // When MdiChildShow returns a form other than the one passed in, a sale screen was
                // already open and is refreshed instead.
                MdiChildCommon retFrm = ((MainWindow)Application.Current.MainWindow).MdiChildShow(frm);

                // 이미 열려 있는 상태였을 때
                if (retFrm != null && retFrm != frm)
                {
                    ((SaleSaveUC)retFrm).RefreshDataTable(nSaleMidOut);
                }
            }

            bResult = true;
            return bResult;
        }



        private int ExportToSaleMaster(TableBase _dbMst, DataRow _dtRowMst, DateTime _destDate, int _ccode, int _car_code, int _ocode, string _remarks)
        {
            // Fills the sale master from the dialog date and the booking's customer, car and
            // office; the car number is looked up from the car code.
            _dtRowMst["dealdate"] = _destDate;
            _dtRowMst["ccode"] = _ccode;
            _dtRowMst["car_code"] = _car_code;
            _dtRowMst["ocode"] = _ocode;
            _dtRowMst["input_type"] = DataInputPath.ORDER_EXPORT;
            _dtRowMst["remarks"] = _remarks;
            _dtRowMst["data_creator"] = GVar.LoginUser.UserCode;
            _dtRowMst["data_updater"] = GVar.LoginUser.UserCode;
            _dtRowMst["car_number"] = CustomerCarTable.GetName(_car_code.ToString(), GVar.Db);

            // 유효성 검사
            if (!_dbMst.IsValidInput(SaveMode.ADDNEW, _dtRowMst))
            {
                // Shows the table's own validation message, or a generic one if it is empty, then
                // returns -1.
                if (_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");

                return -1;
            }

            // DB 추가
            if (!_dbMst.InsertRow(_dtRowMst))
            {
                return -1;
            }
            // The midx is read back from the row after InsertRow, which is where the new slip key
            // is taken from.
            return (int)_dtRowMst["midx"];
        }

        private bool ExportToSaleDetail(int _saleSeq, DataRow _dtRowSourceDet, DataRow _dtRowSaleDet,
                                        DataRow _dtRowSaleMst, TableBase _dbSaleDet, int _charge_code = 0, bool _insertProd = false)
        {
            // 고객과세구분 체크
            TaxCalculateType custTaxType = (TaxCalculateType)Convert.ToSByte(GVar.Db.ExecuteScalar($"SELECT vattype FROM customers WHERE code = {_dtRowSaleMst["ccode"]?.ToString()}"));
            // The customer's vattype decides the line's tax: a zero-tax customer turns a
            // normal-tax line into zero tax; every other combination keeps the preset's tax type.
            TaxType srcTaxType = (TaxType)Convert.ToSByte(_dtRowSourceDet["tax_type"]);
            TaxType targetTaxType;

            if (custTaxType == TaxCalculateType.ZERO_TAX && srcTaxType == TaxType.NORMAL_TAX)
            {
                targetTaxType = TaxType.ZERO_TAX;
            }
            else
            {
                targetTaxType = srcTaxType;
            }

            // 부가세 계산
            double dblSupAmt = 0d, dblVat = 0d, dblDC = 0d, dblTotAmt = 0d;
            double dblPriceSrc = (double)_dtRowSourceDet["gong_amt"];
            // Supply amount, VAT and total are computed from gong_amt with a discount of 0, from
            // the source tax type and the customer tax type.
            FnPrice.GetAmtVatTot(dblPriceSrc, srcTaxType, custTaxType, out dblSupAmt, out dblVat, out dblTotAmt, dblDC, BizMode.SALE);

            _dtRowSaleDet["midx"] = _dtRowSaleMst["midx"];
            _dtRowSaleDet["seq"] = _saleSeq;
            _dtRowSaleDet["tax_type"] = targetTaxType;
            _dtRowSaleDet["fcode"] = _dtRowSourceDet["fcode"];
            _dtRowSaleDet["fname"] = _dtRowSourceDet["fix_name"];
            _dtRowSaleDet["fcomment"] = _dtRowSourceDet["fcomment"];
            _dtRowSaleDet["price"] = dblPriceSrc;
            _dtRowSaleDet["sup_amt"] = dblSupAmt;
            _dtRowSaleDet["vat"] = dblVat;
            _dtRowSaleDet["dc"] = dblDC;
            _dtRowSaleDet["tot_amt"] = dblTotAmt;
            // A charge code of 0 falls back to the logged-in user.
            _dtRowSaleDet["charge_code"] = (_charge_code == 0 ? GVar.LoginUser.UserCode : _charge_code);
            _dtRowSaleDet["input_type"] = DataInputPath.ORDER_EXPORT;
            _dtRowSaleDet["data_creator"] = GVar.LoginUser.UserCode;
            _dtRowSaleDet["data_updater"] = GVar.LoginUser.UserCode;

            // 유효성 검사
            if (!_dbSaleDet.IsValidInput(SaveMode.ADDNEW, _dtRowSaleDet))
            {
                if (_dbSaleDet.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(_dbSaleDet.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");

                return false;
            }

            // InsertRow also receives the sale master row and the insert-product flag.
            if (!_dbSaleDet.InsertRow(_dtRowSaleDet, new object[] { _dtRowSaleMst,  _insertProd }))
            {
                return false;
            }

            return true;
        }


        private string GetSqlSelect()
        {
            // Selects every reserve_d column plus the login office's tax type and the preset
            // comment; callers append their own WHERE and ORDER BY.
            StringBuilder sql = new StringBuilder();
            sql.Append("select a.*");
            sql.Append(", pd.tax_type, pm.comment AS fcomment "); //상용 코멘트
            sql.AppendFormat(" from {0} a", m_TableName_D);
            sql.Append($" inner join fix_preset_m pm on a.fcode = pm.code");
            sql.Append($" inner join fix_preset_d pd on a.fcode = pd.fcode AND pd.ocode = {GVar.LoginUser.OfficeCode}");
            return sql.ToString();
        }

        private void fbCustomerCar_AfterFind(object sender, bool succ)
        {
            // A successful car search runs the query at once.
            if (succ)
                ControlsUtil.PerformClick(btnQuery);
        }

        private void cmbOrdState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard as the other combos: only a real change triggers the query.
            if (e.RemovedItems.Count == 0)
                return;

            ControlsUtil.PerformClick(btnQuery);
        }


        #region ================================= 정비내역 그룹화 관련 =================================
        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Left double-click opens the focused row's booking in the booking editor, or loads it
            // into an already open editor found by its tag.
            if (e.ChangedButton != MouseButton.Left)
                return;

            //정비내역 호출....
            DataRowView drv = dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as DataRowView;

            if (drv == null)
                return;

            if (drv["midx"].ToString() == string.Empty)
                return;

            string sTag = "ReserveSaveUC_";

            //예약일래...
            if (drv != null)
            {
                ReserveSaveUC frm = null;
                frm = ((MainWindow)Application.Current.MainWindow).GetPanelByTagName(sTag) as ReserveSaveUC;

                // 없을 때... 
                if (frm == null)
                {
                    frm = new ReserveSaveUC(int.Parse(drv["midx"].ToString()));
                    ((MainWindow)Application.Current.MainWindow).MdiChildShow(frm);
                }
                // 있을 때...
                else
                {
                    frm.RefreshDataTable(int.Parse(drv["midx"].ToString()), false);
                }
            }
        }


        private void GroupAllSelection()
        {
            // Mirrors the focused line's selection state onto every line with the same midx in its
            // group, so a booking is selected or cleared as a whole.
            int childRowHandle = dataGrid1.View.FocusedRowHandle;
            int groupRowHandle = dataGrid1.GetParentRowHandle(childRowHandle);
            string strMidx = dataGrid1.GetCellValue(childRowHandle, "midx").ToString();
            // Disable the SelectionChanged event handler.
            m_bSelectionChanged = true;
            // Determine whether all child rows are unselected.
            bool clear_all_flag = true;

            for (int i = 0; i < dataGrid1.GetChildRowCount(groupRowHandle); i++)
            {
                int rHandle = dataGrid1.GetChildRowHandle(groupRowHandle, i);

                if (strMidx != dataGrid1.GetCellValue(rHandle, "midx").ToString())
                    continue;

                if (dataGrid1.View.IsRowSelected(childRowHandle))
                {
                    if (!dataGrid1.View.IsRowSelected(rHandle))
                    {
                        dataGrid1.SelectItem(rHandle);
                    }
                }
                else
                {
                    if (dataGrid1.View.IsRowSelected(rHandle))
                    {
                        dataGrid1.UnselectItem(rHandle);
                    }
                    if (clear_all_flag)
                    {
                        clear_all_flag = false;
                    }
                }
            }
            // Enable the SelectionChanged event handler.
            m_bSelectionChanged = false;
        }

        private void dataView1_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            // Negative controller rows are ignored, and the mirroring is queued at Render priority
            // so the grid finishes its own selection change first.
            if (e.ControllerRow < 0 || m_bSelectionChanged)
                return;

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,new Action(GroupAllSelection));
        }

        #endregion

        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            // Passes current-row changes to the grid's own selection handling.
            dataGrid1.RowChangedSelection(e);
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // Option dialog editing m_cfgForm; changes take effect on the next query or reception
            // run.
            ReserveListOptionWindow frm = new ReserveListOptionWindow(m_cfgForm);
            frm.Owner = Window.GetWindow(this);
            frm.ShowDialog();
        }

        // 예약시 SMS 전송하기...
        private bool SendSms(DataRow dr, out string result)
        {
            // The reservation message is built from the office name, the car number looked up from
            // car_code, and the booking date and time; it is sent to reserve_hpno and the send
            // result text comes back in result.
            string sMsg = ModSMSLink.GetSMSMessage((int)SMS_SEND_MESSAGE_TYPE.RESERVATION, GVar.LoginUser.OfficeName,
                CustomerCarTable.GetName(dr["car_code"].ToString(), GVar.Db), dr["reserve_date"].ToString(), dr["reserve_time"].ToString());

            return ModSMSLink.SendAutoSms(this.Owner, dr["reserve_hpno"].ToString(), sMsg, out result);
        }

        /// <summary>
        /// 400바이트를 넘어서는 SMS 발신등록 오류 목록 확인으로 몰아넣기...
        /// </summary>
        private void ShowErrDataTable(string _sMsg)
        {
            // Error dialog showing m_dtTable_Err with the summary line on top.
            SLinkerErrDialog slinkerErrDialog = new SLinkerErrDialog((int)SLinkerErrDialog.TableType.RESERVEOVERHEADER);
            slinkerErrDialog.m_dtTable = m_dtTable_Err;
            slinkerErrDialog.m_TotalMsg = _sMsg;
            slinkerErrDialog.Owner = this.Owner;
            slinkerErrDialog.ShowDialog();
        }
        /// <summary>
        /// 400바이트를 넘어서는 SMS 발신등록 오류 목록...
        /// </summary>
        private void SetErrDataTable(DataRow _nRow, string _sMsg)
        {
            // One error row per failed send, keyed by booking number.
            DataRow dr = m_dtTable_Err.NewRow();
            dr["midx"] = _nRow["midx"].ToString();
            dr["msg"] = _sMsg;
            m_dtTable_Err.Rows.Add(dr);
        }

        /// <summary>
        /// 정비차량번호매핑팝업의 데이터 테이블 만들기
        /// </summary>
        private DataTable GetMappingCust(List<DataRowView> selectedList)
        {
            // Rows for the mapping popup: booking fields are copied and the customer and car
            // fields are left blank for the popup to fill.
            DataTable dt = new DataTable();
            dt.Columns.Add("midx");
            dt.Columns.Add("reserve_date");
            dt.Columns.Add("reserve_time");

            dt.Columns.Add("reserve_ccode");
            dt.Columns.Add("reserve_name");
            dt.Columns.Add("reserve_hpno");
            dt.Columns.Add("reserve_number");
            dt.Columns.Add("master_remarks");

            dt.Columns.Add("ccode");
            dt.Columns.Add("code1");
            dt.Columns.Add("comp_name");
            dt.Columns.Add("car_number");
            dt.Columns.Add("car_code");

            HashSet<string> _sMidxSet = new HashSet<string>();

            foreach (DataRowView row in selectedList)
            {
                string _sMidx = row.Row["midx"].ToString();
                string _sCarCode = row.Row["car_code"].ToString();

                // One row per booking at most, listed when car_code is empty or 0, or when the
                // car's stored number differs from reserve_number ignoring case.
                if (!_sMidxSet.Contains(_sMidx))
                {
                    // 예약내역 한개는 한행 대상인데, 그 예약에 차량번호가 없음
                    if (string.IsNullOrEmpty(_sCarCode) || _sCarCode == "0")
                    {
                        DataRow dr = dt.NewRow();

                        dr["midx"] = row.Row["midx"];
                        dr["reserve_date"] = row.Row["reserve_date"];
                        dr["reserve_ccode"] = row.Row["reserve_ccode"];
                        dr["reserve_time"] = row.Row["reserve_time"];

                        dr["reserve_name"] = row.Row["reserve_name"];
                        dr["reserve_hpno"] = row.Row["reserve_hpno"];
                        dr["reserve_number"] = row.Row["reserve_number"];
                        dr["master_remarks"] = row.Row["master_remarks"];

                        dr["ccode"] = "";
                        dr["code1"] = "";
                        dr["comp_name"] = "";
                        dr["car_number"] ="";
                        dr["car_code"] = "";

                        dt.Rows.Add(dr);
                        _sMidxSet.Add(_sMidx);
                    }
                    // 예약내역 한개는 한행 대상인데, 그 예약에 차량번호가 있지만 고객차랑 차량번호와 예약번호가 다를 경우
                    else
                    {
                        // 예약내역 차량번호
                        string _sReserveNumber = row.Row["reserve_number"].ToString(); 

                        // 고객차량 차량번호
                        string post = $"SELECT number FROM customer_car WHERE code = {_sCarCode}"; 
                        // A car code with no customer_car row gives an empty number, which differs
                        // from any non-empty booked number.
                        string _sCarNumber = GVar.Db.ExecuteScalar(post)?.ToString() ?? ""; 

                        if (!_sCarNumber.Equals(_sReserveNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            DataRow dr = dt.NewRow();

                            dr["midx"] = row.Row["midx"];
                            dr["reserve_date"] = row.Row["reserve_date"];
                            dr["reserve_ccode"] = row.Row["reserve_ccode"];
                            dr["reserve_time"] = row.Row["reserve_time"];

                            dr["reserve_name"] = row.Row["reserve_name"];
                            dr["reserve_hpno"] = row.Row["reserve_hpno"];
                            dr["reserve_number"] = row.Row["reserve_number"];
                            dr["master_remarks"] = row.Row["master_remarks"];

                            dr["ccode"] = "";
                            dr["code1"] = "";
                            dr["comp_name"] = "";
                            dr["car_number"] = "";
                            dr["car_code"] = "";

                            dt.Rows.Add(dr);
                            _sMidxSet.Add(_sMidx);
                        }
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// 정비차량번호매핑 팝업 정보로 예약내역 데이터 업데이트
        /// </summary>
        private void ApplyMappingResult(DataTable dtMapped)
        {
            // Only rows given both a customer and a car are written to reserve_m and to the
            // matching rows in m_dtTable; BatchSale then reads the new codes through the selected
            // rows.
            foreach (DataRow dr in dtMapped.Rows)
            {
                string _sMidx = dr["midx"].ToString();
                string _sCcode = dr["ccode"].ToString();
                string _sCarCode = dr["car_code"].ToString();

                if (!string.IsNullOrEmpty(_sCcode) && !string.IsNullOrEmpty(_sCarCode))
                {
                    string post = $"UPDATE reserve_m SET ccode = {_sCcode}, car_code = {_sCarCode} WHERE midx = {_sMidx}";
                    GVar.Db.ExecuteNonQuery(post);

                    // DataTable.Select finds every loaded line of the booking, so all its grid
                    // rows get the new codes.
                    foreach (DataRow targetRow in m_dtTable.Select("midx = " + _sMidx))
                    {
                        targetRow["ccode"] = _sCcode;
                        targetRow["car_code"] = _sCarCode;
                    }
                }
            }
        }
    }
}
