/*
 * Lists sale service lines for a date range in a master grid grouped by deal number, shows the
 * parts of the current line in a detail grid, and prints receipts and service statements for the
 * selected lines. The constructor loads the per-user form, grid and search-setup configs.
 * Window_Loaded fills the filters, and ContentRendered checks the view right and, when the screen
 * was opened with a customer code, runs one query. The query button builds SQL from the filters
 * into m_dtMast, and moving the current row loads that line's parts into m_dtDet. Selecting a row
 * gives every row of the same midx in its group the same selection state. Each print path turns
 * that selection into DataTables, renders one report per group or midx, merges the pages and opens
 * a preview while the default printer is temporarily switched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.BaseClasses.Report;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix
{
    // ======================================================================
    /// <summary>
    /// 작업영수증관리(조회판매) UI 클래스
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class WorkReceiptListManageUC : MdiChildCommon
    {
        #region --- Member variables ---

        /// <summary>
        /// 마스터 그리드 데이터 테이블
        /// </summary>
        private DataTable m_dtMast = null;

        /// <summary>
        /// 상세 그리드 데이터 테이블
        /// </summary>
        private DataTable m_dtDet = null;

        /// <summary>
        /// 화면 인자 접근자
        /// </summary>
        private IConfigManager m_cfgForm = null;

        /// <summary>
        /// 그리드 인자 접근자
        /// </summary>
        private IConfigManager m_cfgGrid = null;

        /// <summary>
        /// 세부 설정 되돌모 윈도우
        /// </summary>
        private FindSetupWindow m_FindSetupWindow = null;
        #endregion

        /// <summary>
        /// 외부에서 불릴 플래그
        /// </summary>
        private int m_ccode = -1;

        /// <summary>
        /// Re-entrancy guard for row selection. GroupAllSelection sets it while it calls SelectItem
        /// and UnselectItem, so dataView1_SelectionChanged ignores the selection events those calls
        /// raise instead of scheduling another GroupAllSelection.
        /// </summary>
        private bool m_bSelectionChanged = false;

        /// <summary>
        /// Period given to the parameterized constructor. Window_Loaded copies it into termDate
        /// only when m_ccode is not -1; otherwise these fields are never read.
        /// </summary>
        private DateTime m_tradeDateFrom;
        private DateTime m_tradeDateTo;

        #region --- Construct ---

        /// <summary>
        /// 윈도우 생성자
        /// </summary>
        public WorkReceiptListManageUC(int _ccode, DateTime _tradeDateFrom, DateTime _tradeDateTo) : this()
        {
            // A code other than -1 marks an external open. Window_Loaded fills the customer finder
            // and dates from these values, and Window_ContentRendered resets the code to -1 and
            // runs the query once.
            this.m_ccode = _ccode;
            this.m_tradeDateFrom = _tradeDateFrom;
            this.m_tradeDateTo = _tradeDateTo;
        }

        /// <summary>
        /// The parameterized constructor chains to this one, so the components and the three config
        /// objects exist on both construction paths before any event handler runs.
        /// </summary>
        public WorkReceiptListManageUC()
        {
            this.InitializeComponent();

            // The grid config and the find-setup config are keyed from the form config's ID, so
            // m_cfgForm must be created first. Both keys follow from this type's name, so every
            // instance of the screen shares the same stored layout.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
            // The find-setup window gets its own config key, the form ID plus "_FindSetup". Its
            // selected search fields are therefore restored and saved apart from the form values
            // such as the row heights.
            this.m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(this.m_cfgForm.GetID() + "_FindSetup", 1));
        }
        #endregion

        #region --- Windows event ---

        /// <summary>
        /// 윈도우가 로드됐을 때
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the common load step fails, the screen closes before any combo, grid or search
            // field is set up.
            if (!this.LoadedCommon(this.m_cfgForm))
            {
                this.Close();
                return;
            }

            // 폼 전체 초기화
            FillComboBoxUtil.Fill(cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);

            // Fill preselects the logged-in user's office. Only an admin gets the combo enabled to
            // switch offices or pick the All item; everyone else stays on their own office.
            if (GVar.LoginUser.IsAdmin == true)
            {
                this.cmbOfficeCategory.IsEnabled = true;
            }

            // The finder parameters are built once, from the office selected at load time. A later
            // change of the office combo does not update fp.Ocode in this class. Multi-select is
            // on, and RefreshData_Mast reads the result through ResultMutiCode.
            CustomersFindWindow.Params fp = new CustomersFindWindow.Params("");
            // int.Parse throws when the selected value is not integer text, so this line depends
            // on Fill having selected an item with a numeric value.
            fp.Ocode = int.Parse(this.cmbOfficeCategory.SelectedValue.ToString());
            fp.BizMode = BizMode.SALE;
            fp.IsAllowMultiSelect = true;
            this.fbCustomers.Parms = fp;

            // Sets the default period. For an external open, the dates below overwrite it.
            this.termDate.ToDay();

            // 그리드 초기화
            this.InitSpread();

            // Registers the column expressions and labels that the free-text search can target.
            // LoadRecentSetting then restores which of them are ticked. SelCount and GetSQL in
            // RefreshData_Mast work on this set, so the expressions must stay valid against the
            // aliases in that query (c for customers, cc for customer_car).
            this.m_FindSetupWindow.AddN("cc.number", "차량번호", FindSetupWindow.OperatorType.AUTO, true);
            this.m_FindSetupWindow.AddA("cc.name", "차종", FindSetupWindow.OperatorType.AUTO, true);
            this.m_FindSetupWindow.AddA("c.comp_sn", "주민번호", FindSetupWindow.OperatorType.AUTO, true);
            this.m_FindSetupWindow.AddA("c.hpno", "휴대폰", FindSetupWindow.OperatorType.AUTO, true);
            this.m_FindSetupWindow.LoadRecentSetting();
            // The search-setup window gets the same owner as this screen, so it is shown relative
            // to that owner.
            this.m_FindSetupWindow.Owner = this.Owner;

            // Only presets the customer and the period here. The query itself waits for
            // Window_ContentRendered, after the view-right check has passed.
            if (m_ccode != -1)
            {
                fbCustomers.FindNameByCode(m_ccode.ToString(), GVar.Db);
                termDate.SelectedDate1 = m_tradeDateFrom;
                termDate.SelectedDate2 = m_tradeDateTo;
            }
        }

        /// <summary>
        /// 그리드 초기화
        /// </summary>
        private void InitSpread()
        {
            // Both grids are styled before the saved row heights are applied.
            this.InitSpread1();
            this.InitSpread2();

            // Heights are saved in SaveColumnDefinition as ActualHeight pixels and read back as
            // star weights, so the ratio between the rows is kept even if the window size differs.
            // For example, saved values 300 and 150 become 300* and 150*, a 2:1 split. A missing
            // or zero value keeps the height defined in the XAML.
            double dblRow1Height = GMod.ConvertToDouble(this.m_cfgForm.GetValue("gridrow1Height", "0"));
            double dblRow2Height = GMod.ConvertToDouble(this.m_cfgForm.GetValue("gridrow2Height", "0"));

            if (dblRow1Height != 0)
            {
                this.gridrow1.Height = new GridLength(dblRow1Height, GridUnitType.Star);
            }

            if (dblRow2Height != 0)
            {
                this.gridrow2.Height = new GridLength(dblRow2Height, GridUnitType.Star);
            }
        }

        /// <summary>
        /// 그리드1 설정
        /// </summary>
        private void InitSpread1()
        {
            // The master grid is read-only. Each numeric column gets its decimal places from the
            // DB config: quantity columns use the quantity digits, price uses the price digits,
            // and the amount columns use the amount digits. Price is formatted but is not given
            // any summary.
            this.dataGrid1.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY);

            this.dataGrid1.SetColumnTypeNumber("p_sum_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.SetColumnTypeNumber("p_sum_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("p_sum_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("p_sum_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("p_sum_tot", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("amt_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("vat_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("dc_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("tot_amt_total", GVar.ConfigDB.OptAmtDecNum);


            // Group summaries appear under each deal-number group that RefreshData_Mast creates.
            // The total summaries that follow appear once for all loaded rows.
            this.dataGrid1.AddGroupSummary("p_sum_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.AddGroupSummary("p_sum_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("p_sum_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("p_sum_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("p_sum_tot", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("amt_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("vat_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("dc_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddGroupSummary("tot_amt_total", GVar.ConfigDB.OptAmtDecNum);

            this.dataGrid1.AddTotalSummary("p_sum_qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid1.AddTotalSummary("p_sum_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("p_sum_vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("p_sum_dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("p_sum_tot", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("amt_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("vat_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("dc_total", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.AddTotalSummary("tot_amt_total", GVar.ConfigDB.OptAmtDecNum);
        }

        private void InitSpread2()
        {
            // The detail grid shows one row per part of the current master line. It only formats
            // numbers and has no summaries.
            this.dataGrid2.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY_SIMPLE);

            this.dataGrid2.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);
            this.dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            this.dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
        }

        /// <summary>
        /// 윈도우가 실제로 그려진 직후 (창이 보여진 상태)
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //  0:보기, 1:수정, 2:작성, 3:삭제, 4:인쇄, 5:엑셀~
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true))
            {
                this.Close();
                return;
            }

            // m_ccode is reset before the click, so the preset customer and period are queried
            // only this one time. A later Loaded event will also not re-apply them.
            if (m_ccode != -1)
            {
                m_ccode = -1;
                ControlsUtil.PerformClick(this.btnQuery);
            }
        }

        /// <summary>
        /// 윈도우가 닫힐 때
        /// </summary>
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // The search-setup window is closed together with the screen. The common closing step
            // runs before the grid layouts and row heights are written.
            this.m_FindSetupWindow.Close();

            this.ClosingCommon(this.m_cfgForm);

            this.dataGrid1.MjSaveLayout();
            this.dataGrid2.MjSaveLayout();

            // Stores the current row heights into the form config; InitSpread reads them back on
            // the next open.
            this.SaveColumnDefinition();
        }


        private void SaveColumnDefinition()
        {
            // ActualHeight is stored as text in pixels, and GMod.ConvertToDouble parses it back in
            // InitSpread.
            this.m_cfgForm.SetValue("gridrow1Height", this.gridrow1.ActualHeight.ToString());
            this.m_cfgForm.SetValue("gridrow2Height", this.gridrow2.ActualHeight.ToString());
        }

        /// <summary>
        /// 윈도우 키 이벤트
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A function key acts only when no modifier is held; otherwise the key is left
            // unhandled for other handlers. F5 queries, F7 prints the grid, F8 exports to Excel,
            // F9 prints receipts, F10 prints service statements, F11 opens the print options and
            // Esc closes. PerformClick runs the same click handler as the mouse.
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnQuery);

                    e.Handled = true;
                    break;

                case Key.F7:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnPrint);

                    e.Handled = true;
                    break;

                case Key.F8:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnExcel);

                    e.Handled = true;
                    break;

                case Key.F9:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnReceiptPrint);

                    e.Handled = true;
                    break;

                case Key.F10:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnServicePrint);

                    e.Handled = true;
                    break;

                case Key.F11:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnPrintSettings);

                    e.Handled = true;
                    break;

                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    ControlsUtil.PerformClick(this.btnClose);

                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// 인쇄 버튼 클릭
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // This right gates only the grid printout started by btnPrint or F7.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE)) //권한 확인
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다." + "\n" + "프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            // Prints the master grid as it is currently laid out, including the deal-number
            // grouping and summaries, in landscape. The header carries the screen title and the
            // user's office name.
            MjDataGridPrintContent dgpc = new MjDataGridPrintContent();
            dgpc.Header.Title = this.Title;
            dgpc.Header.LeftText = GVar.LoginUser.OfficeName;
            dgpc.IsLandscape = true;

            this.dataGrid1.PrintDialog(dgpc);
        }

        /// <summary>
        /// 엑셀 출력 버튼 클릭
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the master grid in its current view.
            GMod.ExportToExcel(this.dataGrid1);
        }

        /// <summary>
        /// 닫기 버튼 클릭
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 조회 버튼 클릭
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshData_Mast();
        }

        /// <summary>
        /// 정비전표 프린트 설정 버튼 클릭
        /// </summary>
        private void btnPrintSettings_Click(object sender, RoutedEventArgs e)
        {
            // Opens the print options in SERVICE mode. The dialog gets the form config and is
            // modal to the window that hosts this control.
            var dialog = new CarPrintOptionDialog(this.m_cfgForm, PrintDialogMode.SERVICE);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// 작업 영수증 프린트 버튼 클릭
        /// </summary>
        private void btnReceiptPrint_Click(object sender, RoutedEventArgs e)
        {
            // Shows the wait cursor for the whole print run, which includes the preview dialog.
            // The cursor returns to the arrow after the preview closes.
            this.Cursor = Cursors.Wait;

            this.PrintReceiptReport();

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 정비 명세서 프린트 버튼 클릭
        /// </summary>
        private void btnServicePrint_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            this.PrintServiceReport();

            this.Cursor = Cursors.Arrow;
        }

        #endregion

        #region --- Private methods ---

        /// <summary>
        /// 마스터 그리드 데이터 갱신
        /// </summary>
        private void RefreshData_Mast()
        {
            // Builds one result row per sale_d line (a.midx, b.seq), joined to its deal header,
            // customer and car. The line's parts from sale_d_prod are summed into the p_sum_
            // columns.
            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append("SELECT");
            sbQuery.Append(" a.midx, b.seq, a.dealdate, a.ccode,");
            sbQuery.Append(" c.comp_name AS comp_name, cc.number,");
            sbQuery.Append(" a.car_code, a.dealnum,");
            sbQuery.Append(" b.fcode, b.fname, b.fcomment,");
            sbQuery.Append(" b.price, b.vat, b.sup_amt, b.dc, b.tot_amt,");
            // The LEFT JOIN leaves the dp columns NULL for a line without parts. IFNULL turns
            // those sums into 0, so such a line still appears with zero part totals.
            sbQuery.Append(" IFNULL(SUM(dp.qty), 0) AS p_sum_qty,");
            sbQuery.Append(" IFNULL(SUM(dp.sup_amt), 0) AS p_sum_amt,");
            sbQuery.Append(" IFNULL(SUM(dp.vat), 0) AS p_sum_vat,");
            sbQuery.Append(" IFNULL(SUM(dp.dc), 0) AS p_sum_dc,");
            sbQuery.Append(" IFNULL(SUM(dp.tot_amt), 0) AS p_sum_tot,");
            // Each *_total column is the line's own amount plus its parts' amount. For example, a
            // line with sup_amt 50000 and two parts with sup_amt 10000 and 5000 gives p_sum_amt
            // 15000 and amt_total 65000.
            sbQuery.Append(" b.sup_amt + IFNULL(SUM(dp.sup_amt), 0) AS amt_total,");
            sbQuery.Append(" b.vat + IFNULL(SUM(dp.vat), 0) AS vat_total,");
            sbQuery.Append(" b.dc + IFNULL(SUM(dp.dc), 0) AS dc_total,");
            sbQuery.Append(" b.tot_amt + IFNULL(SUM(dp.tot_amt), 0) AS tot_amt_total");
            sbQuery.Append(" FROM sale_m AS a");
            sbQuery.Append(" INNER JOIN customers AS c ON a.ccode = c.code");
            // The car must belong to the deal's customer and match the deal's car_code. Deals
            // whose customer or car row does not match are not listed, because these are inner
            // joins.
            sbQuery.Append(" INNER JOIN customer_car AS cc ON c.code = cc.ccode AND a.car_code = cc.code");
            sbQuery.Append(" INNER JOIN sale_d AS b ON a.midx = b.midx");
            sbQuery.Append(" LEFT JOIN sale_d_prod AS dp ON b.midx = dp.midx AND b.seq = dp.seq");
            // The period comes from the text of the two date boxes and is inclusive at both ends
            // because of BETWEEN.
            sbQuery.AppendFormat(" WHERE a.dealdate BETWEEN '{0}' AND '{1}'", this.termDate.Text1, this.termDate.Text2);
            // Index 0 is the All item, so no office condition is added for it.
            if (cmbOfficeCategory.SelectedIndex > 0)   // 0: 전체
                sbQuery.AppendFormat(" AND a.ocode = {0}", cmbOfficeCategory.SelectedValue);
            // When the finder returned a multi-selection, ResultMutiCode is appended right after
            // "a.ccode" with nothing in between. It must therefore carry the comparison as well as
            // the codes. Otherwise a single non-empty Code adds an equality condition, and an
            // empty one adds no customer filter.
            if (fbCustomers.ResultMutiCode == "" || fbCustomers.ResultMutiCode == null)
            {
                if (!this.fbCustomers.Code.Equals(string.Empty) && this.fbCustomers.Code != null)
                {
                    sbQuery.AppendFormat(" AND a.ccode = {0}", this.fbCustomers.Code);
                }
            }
            else
            {
                sbQuery.AppendFormat(" AND a.ccode {0}", fbCustomers.ResultMutiCode);
            }
            // Free-text search applies only when the box has text and at least one search field is
            // ticked. GetSQL's condition is wrapped in parentheses so that it combines with the
            // preceding ANDs as a single term.
            if (this.txtFind.Text != string.Empty && this.m_FindSetupWindow.SelCount() > 0)
            {
                sbQuery.Append(" AND (" + this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false, false) + ")");
            }
            // GROUP BY lists every non-aggregated selected column, so the SUMs are taken per
            // sale_d line.
            sbQuery.Append(" GROUP BY");
            sbQuery.Append(" a.midx, b.seq, a.dealdate, a.ccode, a.car_code,");
            sbQuery.Append(" c.comp_name, cc.number,");
            sbQuery.Append(" a.dealnum,");
            sbQuery.Append(" b.fcode, b.fname, b.fcomment,");
            sbQuery.Append(" b.price, b.vat, b.sup_amt, b.dc, b.tot_amt");
            // This order keeps the lines of one deal together and in seq order. That is the order
            // the rows have within each deal-number group.
            sbQuery.Append(" ORDER BY a.dealdate, a.dealnum, a.midx, b.seq");

            string strQuery = sbQuery.ToString();

            // The previous master table is disposed before it is replaced, and the grid is then
            // rebound to the new one.
            if (this.m_dtMast != null)
            {
                this.m_dtMast.Dispose();
            }
            this.m_dtMast = GVar.Db.GetDataTable(strQuery);
            // A key on midx plus seq matches the GROUP BY granularity, so each row is unique under
            // it.
            GVar.Db.CreateTablePrimaryKey(this.m_dtMast, new string[] { "midx", "seq" });
            this.dataGrid1.ItemsSource = m_dtMast;

            // On an empty result the grid is already bound to the empty table. A floating message
            // shows for 1000 ms, and the grouping below is skipped.
            if (this.m_dtMast.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_FIND_FAIL, false, 1000);
                return;
            }

            // Grouping by dealnum is reset and applied on every successful query. This is what
            // makes the group summaries from InitSpread1 appear per deal, and the parent row
            // handles used by GroupAllSelection are these dealnum groups. Every group is expanded
            // so the line rows are visible at once.
            this.dataGrid1.ClearGrouping();
            this.dataGrid1.Columns["dealnum"].GroupIndex = 0;
            this.dataGrid1.ExpandAllGroups();
            this.dataGrid1.View.Focus();
        }

        /// <summary>
        /// 상세 그리드 데이터 갱신
        /// </summary>
        private void RefreshData_Det(System.Data.DataRowView _rowv)
        {
            // The detail table is cleared first, so a null row leaves the detail grid empty
            // instead of showing the previous line's parts.
            ClearDetailGrids();

            if (_rowv == null) return;

            // These direct casts unbox the values, so midx and seq must come back from the
            // database as Int32.
            int Midx = (int)_rowv["midx"];       // 전표번호
            int Seq = (int)_rowv["seq"];

            this.RefreshData_Det_Sub(Midx, Seq);
        }

        /// <summary>
        /// 상세 관련 그리드 내용 초기화
        /// </summary>
        private void ClearDetailGrids()
        {
            // Clear keeps the table bound to dataGrid2 with its columns and only removes the rows.
            // The null-conditional covers the time before the first detail load.
            this.m_dtDet?.Clear();
        }

        /// <summary>
        /// Loads the parts of one sale_d line. The inner join to product_m leaves out a part whose
        /// product code has no product row.
        /// </summary>
        private void RefreshData_Det_Sub(int _midx, int _seq)
        {
            string strQuery = string.Empty;

            strQuery = "SELECT";
            strQuery += " dp.midx, dp.seq,";
            strQuery += " dp.pcode,";
            strQuery += " p.name AS pname, p.norm AS pnorm,";
            strQuery += " dp.qty, dp.price, dp.sup_amt, dp.vat, dp.dc, dp.tot_amt";
            strQuery += " FROM sale_d_prod AS dp";
            strQuery += " INNER JOIN product_m AS p ON dp.pcode = p.code";
            strQuery += " WHERE dp.midx = " + _midx.ToString();
            strQuery += " AND dp.seq = " + _seq.ToString();
            strQuery += " ORDER BY dp.midx, dp.seq";

            // The previous detail table is disposed and replaced by a new one on every current-row
            // change.
            if (this.m_dtDet != null)
            {
                this.m_dtDet.Dispose();
            }
            this.m_dtDet = GVar.Db.GetDataTable(strQuery);
            this.dataGrid2.ItemsSource = this.m_dtDet;
        }

        private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // The grid's own selection handling runs before the detail reload, whether or not the
            // new item is null.
            this.dataGrid1.RowChangedSelection(e);
            // A null new item empties the detail grid instead of loading it.
            if (e.NewItem == null)
            {
                this.ClearDetailGrids();
                return;
            }

            this.RefreshData_Det(e.NewItem as DataRowView);
        }

        #endregion

        #region --- Form event ---

        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the combo is filled, RemovedItems is empty, so the initial selection does not
            // trigger a query. Every later change by the user queries again at once.
            if (e.RemovedItems.Count == 0) return;

            this.btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query; other keys pass through unhandled.
            if (e.Key != Key.Return) return;

            ControlsUtil.PerformClick(this.btnQuery);

            e.Handled = true;
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The search-setup window opens anchored to the button, centered horizontally.
            this.m_FindSetupWindow.ShowDialog(this.btnFindSetup, System.Windows.HorizontalAlignment.Center);
        }

        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            // The query runs after every finder result, whether or not the search succeeded,
            // because the succ flag is not checked.
            ControlsUtil.PerformClick(this.btnQuery);
        }

        #endregion

        private void dataView1_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // A negative ControllerRow is a DevExpress group row, which has no midx to match.
            // While m_bSelectionChanged is set, the event comes from GroupAllSelection's own
            // changes. BeginInvoke defers the work until the grid has finished its own selection
            // handling, so the focused row and its selected state are already final.
            if (e.ControllerRow < 0 || m_bSelectionChanged) return;

            Dispatcher.BeginInvoke(new Action(GroupAllSelection));
        }

        private void GroupAllSelection()
        {
            // Gives every row in the focused row's dealnum group that has the same midx the same
            // selected state as the focused row. For example, in a group holding midx 10 seq 1,
            // midx 10 seq 2 and midx 11 seq 1, selecting the first row also selects the second but
            // leaves the third alone. Deselecting the first row deselects the second.
            int focusedRowHandle = this.dataGrid1.View.FocusedRowHandle;
            int parentRowHandle = this.dataGrid1.GetParentRowHandle(focusedRowHandle);
            // midx values are compared as strings, which keeps the comparison independent of the
            // boxed numeric type the grid returns.
            string mast_value = dataGrid1.GetCellValue(focusedRowHandle, "midx").ToString();
            // The flag stays set from here until the end of the loop, so the selection changes
            // made below do not re-enter this method through dataView1_SelectionChanged.
            m_bSelectionChanged = true;
            bool bAllDeselect = true;
            // GetChildRowCount is read again on each pass; the loop only changes selection, not
            // the group's rows.
            for (int i = 0; i < this.dataGrid1.GetChildRowCount(parentRowHandle); i++)
            {
                int childRowHandle = this.dataGrid1.GetChildRowHandle(parentRowHandle, i);
                // Rows of another deal (a different midx) in the same dealnum group keep their own
                // selection.
                if (mast_value != dataGrid1.GetCellValue(childRowHandle, "midx").ToString())
                {
                    continue;
                }
                // 선택한 row가 selected 상태인 경우 그룹내 모두 선택
                if (this.dataGrid1.View.IsRowSelected(focusedRowHandle))
                {
                    // A row that is already selected is skipped, so SelectItem is called only for
                    // rows that still need it.
                    if (this.dataGrid1.View.IsRowSelected(childRowHandle))
                    {
                        continue;
                    }

                    this.dataGrid1.SelectItem(childRowHandle);
                }
                else
                {
                    // The focused row is not selected, so any selected row of the same midx is
                    // deselected to match.
                    if (this.dataGrid1.View.IsRowSelected(childRowHandle))
                    {
                        this.dataGrid1.UnselectItem(childRowHandle);
                    }
                    if (bAllDeselect)
                    {
                        bAllDeselect = false;
                    }
                }
            }

            // Cleared only after all children are handled, so selection events that were queued
            // during the loop are still ignored.
            m_bSelectionChanged = false;
        }

        /// <summary>
        /// Key for one receipt: a customer and car pair, with the distinct deal midx values
        /// selected for that pair.
        /// </summary>
        private class ReceiptGroupKey
        {
            public int Ccode { get; set; }
            public int Car_code { get; set; }
            public List<int> MidxList { get; set; }
        }

        /// <summary>
        /// 영수증 리포트 생성 및 출력
        /// </summary>
        void PrintReceiptReport()
        {
            // Builds one receipt per customer and car pair in the selection. The first phase
            // queries the data for all groups behind a progress dialog. The second phase renders
            // each group into its own report, appends its pages to one master report and shows a
            // modal preview.
            var i_TotalPrintCount = 0; //전체 인쇄 장수
            var i_PrintCount = 0;      //인쇄된 장 수

            #region "유효성 검사"

            //인쇄 장에 대한 유효성 검사
            if (PrintValid() == false) return;

            #endregion

            #region "프린팅 준비"

            string drivePrinter_Name = string.Empty;
            // Printer choice: with drive print on, the default queue's full name is used. A
            // non-empty Printer_WorkReceipt setting overrides it. When neither applies, the name
            // stays empty.
            if (GMod.DrivePrintYn() == true)
            {
                //----------드라이브 프린트로 출력---------
                LocalPrintServer printServer = new LocalPrintServer();
                drivePrinter_Name = printServer.DefaultPrintQueue.FullName;
            }
            if (Properties.Settings.Default.Printer_WorkReceipt != "")
            {
                //----지정된 프린터로 프린트 요청시
                drivePrinter_Name = Properties.Settings.Default.Printer_WorkReceipt;
            }

            // int.Parse throws when a margin setting is not integer text. A negative value is
            // clamped to 0. The value is added to the report's own left and top margins below.
            int iLeft_Margin = int.Parse(Properties.Settings.Default.Printer_WorkReceipt_LeftMargin);
            int iUp_Margin = int.Parse(Properties.Settings.Default.Printer_WorkReceipt_UpMargin);

            if (iUp_Margin < 0)
                iUp_Margin = 0; //값이 없을 경우 기본으로 설정

            if (iLeft_Margin < 0)
                iLeft_Margin = 0;


            #endregion

            #region 영수증 추출 종류 구분 로직
            // Each selected master row is reduced to its midx, customer and car. The rows are
            // grouped by customer and car, and the midx values are made distinct because one deal
            // has a row per line. For example, rows of midx 10 (seq 1 and 2) and midx 12 for
            // customer 5 with car 7, plus midx 15 for customer 5 with car 8, give two groups: {5,
            // 7, [10, 12]} and {5, 8, [15]}. Field<int> requires Int32 columns.
            List<ReceiptGroupKey> groupKeyList = this.dataGrid1.SelectedItems
                .Cast<DataRowView>()
                .Select((rowv) => new
                {
                    Midx = rowv.Row.Field<int>("midx"),
                    Ccode = rowv.Row.Field<int>("ccode"),
                    Car_code = rowv.Row.Field<int>("car_code"),
                })
                .GroupBy((x) => new
                {
                    x.Ccode,
                    x.Car_code,
                })
                .Select(
                    (g) =>
                        new ReceiptGroupKey()
                        {
                            Ccode = g.Key.Ccode,
                            Car_code = g.Key.Car_code,
                            MidxList = g.Select(x => x.Midx).Distinct().ToList(),
                        }
                ).ToList();
            #endregion

            // One receipt per group. Both arrays are sized to match and are filled by index in the
            // same order as groupKeyList.
            i_TotalPrintCount = groupKeyList.Count; ;

            DataTable[] dtTableM = new DataTable[i_TotalPrintCount];
            DataTable[] dtTableD = new DataTable[i_TotalPrintCount];

            #region  자료 추출 dataset 준비

            // The progress dialog steps once per group while the data is being queried.
            ProgressDialog pdg = new ProgressDialog();
            pdg.Show(this.Owner, "영수증 자료 생성중..", (double)i_TotalPrintCount);
            foreach (var groupKey in groupKeyList)
            {
                // The comma-joined midx list becomes the IN lists of the detail query. The first
                // midx of the group alone selects the receipt header.
                var curSaleMidxT = string.Join(",", groupKey.MidxList); //어떻게든 추출
                var curSaleMidx = groupKey.MidxList.First();

                // Print Report Document Contents
                ReceiptReportData(curSaleMidx, curSaleMidxT, groupKey.Ccode, groupKey.Car_code, out dtTableM[i_PrintCount], out dtTableD[i_PrintCount]);
                i_PrintCount++;

                pdg.Increase();
            }
            pdg.Close();

            #endregion

            // Each group's report is rendered on its own and its pages are copied into
            // masterReport, so the preview and the print come out as one document.
            XtraReport masterReport = new XtraReport();           // 최종적으로 출력될 문서
            var subReports = new XtraReport[i_TotalPrintCount];   // 각 row 별로 생성된 sub 문서
            // The current default printer name is read before switching, so the finally block can
            // restore it even when rendering or the preview throws.
            string defaultPrinterName = new System.Drawing.Printing.PrinterSettings().PrinterName;
            try
            {
                // The default printer is switched to the chosen printer for the time of rendering
                // and the preview.
                GMod.SetDefaultPrinter(drivePrinter_Name);
                ProgressDialog pdg2 = new ProgressDialog();
                pdg2.Show(this.Owner, "영수증 출력중..", (double)i_TotalPrintCount);
                for (i_PrintCount = 0; i_PrintCount < i_TotalPrintCount; i_PrintCount++)
                {
                    // A header table can be empty and its detail table null when ReceiptReportData
                    // found no header row. Both are passed to the report as they are.
                    subReports[i_PrintCount] = new WorkReceiptReport(dtTableM[i_PrintCount], dtTableD[i_PrintCount]);

                    subReports[i_PrintCount].PrintingSystem.ContinuousPageNumbering = true;

                    subReports[i_PrintCount].PaperKind = System.Drawing.Printing.PaperKind.A4;
                    // The Margins constructor takes left, right, top, bottom. Right and bottom are
                    // set to 0, and left and top are the report's defaults plus the user offsets.
                    // For example, a left default of 50 with setting 20 gives 70.
                    subReports[i_PrintCount].Margins = new System.Drawing.Printing.Margins(
                        subReports[i_PrintCount].Margins.Left + iLeft_Margin
                        , 0
                        , subReports[i_PrintCount].Margins.Top + iUp_Margin
                        , 0);

                    // The document is created before its pages are copied, and the source tables
                    // are disposed only after that.
                    subReports[i_PrintCount].CreateDocument();

                    masterReport.Pages.AddRange(subReports[i_PrintCount].Pages);

                    dtTableM[i_PrintCount]?.Dispose();
                    dtTableD[i_PrintCount]?.Dispose();

                    pdg2.Increase();
                }
                pdg2.Close();

                // The merged report's page numbering is switched off; the sub-reports had it on
                // while they were rendered.
                masterReport.PrintingSystem.ContinuousPageNumbering = false;

                //인쇄 미리 보기
                var window = new DevExpress.Xpf.Printing.DocumentPreviewWindow();
                // A modal, maximized preview owned by the host window. The open, save,
                // document-map and send buttons are hidden, and the preview stays open until the
                // user closes it.
                window.Owner = Window.GetWindow(this);
                window.WindowState = WindowState.Maximized;

                var model = new MjXtraReportPreviewModel(masterReport, window);
                model.IsOpenButtonVisible = false;
                model.IsSaveButtonVisible = false;
                model.IsDocumentMapVisible = false;
                model.IsSendVisible = false;

                window.Model = model;
                window.ShowDialog();
            }
            finally
            {
                GMod.SetDefaultPrinter(defaultPrinterName);
            }
        }

        #region -- 영수증 리포트 데이터 생성
        /// <summary>
        /// Builds the header and detail tables for one receipt. The header comes from _iMidx alone,
        /// and the details come from every midx in _sMidxT for the given customer and car. Without
        /// a header row, the method returns with _dtTableD still null.
        /// </summary>
        void ReceiptReportData(int _iMidx, string _sMidxT, int _iCCode, int _iCar_code, out DataTable _dtTableM, out DataTable _dtTableD)
        {
            string strQuery = string.Empty;
            DataTable dtTableDetailDD = null;
            //결과 Output
            double dbPtotal = 0;     //부품 합계금액
            double dbFtotal = 0;     //공임 합계금액
            double dbDctotal = 0;    //할인 합계금액
            double dbRtotal = 0;     //수금 합계금액

            _dtTableM = null;
            _dtTableD = null;

            #region ========== Header DataTable 가져오기 =======
            // The header joins office, customer, car and employee by inner joins, so a deal
            // missing any of them gives no header row.
            strQuery = "SELECT";
            strQuery += " m.midx, m.ocode,";
            strQuery += " cc.number AS car_number,";
            strQuery += " c.comp_name AS cname,";
            strQuery += " cc.number2 AS car_number2,";
            strQuery += " o.comp_sn, o.imprmn_entnum, o.comp_name AS oname, o.ceo_name,";
            strQuery += " o.zipcode AS o_zipcode, o.addr_m AS o_addr_m, o.addr_d AS o_addr_d, o.telno1 AS o_telno1,";
            strQuery += " m.dealdate, m.dlivydate, m.add_repair_yn, e.name AS chargename,";
            strQuery += " cc.dealdate AS cardate,";
            strQuery += " o.biz_status, o.biz_item,";
            strQuery += " c.zipcode AS c_zipcode, c.addr_m AS c_addr_m, c.addr_d AS c_addr_d, c.telno AS c_telno";
            strQuery += " FROM sale_m AS m";
            strQuery += " INNER JOIN offices AS o ON m.ocode = o.code";
            strQuery += " INNER JOIN customers AS c ON m.ccode = c.code";
            strQuery += " INNER JOIN customer_car AS cc ON m.car_code = cc.code";
            strQuery += " INNER JOIN employees AS e ON m.charge_code = e.code";
            strQuery += " WHERE";
            strQuery += " m.midx = " + _iMidx.ToString();

            _dtTableM = GVar.Db.GetDataTable(strQuery, true, true);

            // Total columns are added as strings defaulting to 0, so a value left unset reads as
            // 0. They are filled at the end of the method.
            if (_dtTableM != null && _dtTableM.Rows.Count > 0)
            {
                // 그리드 출력을 위하여 필드 생성
                DataColumn newCol1 = new DataColumn("sum_ptotal", typeof(string));
                newCol1.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol1);

                DataColumn newCol2 = new DataColumn("sum_ftotal", typeof(string));
                newCol2.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol2);

                DataColumn newCol3 = new DataColumn("sum_dctotal", typeof(string));
                newCol3.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol3);

                DataColumn newCol4 = new DataColumn("sum_rtotal", typeof(string));
                newCol4.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol4);

                DataColumn newCol5 = new DataColumn("sum_total", typeof(string));
                newCol5.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol5);

                DataColumn newCol6 = new DataColumn("beforerecvbl", typeof(string));
                newCol6.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol6);

                DataColumn newCol7 = new DataColumn("afrecvbl", typeof(string));
                newCol7.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol7);
            }
            else
            {
                return;
            }
            #endregion

            #region ========= Detail DataTable 가져오기 ========
            // Detail rows come from three sources. Type 1 rows are work lines with the labor
            // amount in ftotal. Type 2 rows are parts with their amount in ptotal. Type 3 rows are
            // payments from receive with the amount in rtotal. Each source is filtered by the midx
            // list and by the same customer and car.
            strQuery = "SELECT * FROM(";
            strQuery += " SELECT";
            strQuery += " 1 AS v_type, a.midx, a.seq, 1 subseq, DATE_FORMAT(b.dealdate, '%Y-%m-%d') AS dealdate,";
            strQuery += " concat(a.fname, a.fcomment) AS fname,";
            strQuery += " NULL AS ptotal, a.dc, a.tot_amt AS ftotal, NULL AS rtotal";
            strQuery += " FROM sale_d AS a";
            strQuery += " INNER JOIN sale_m AS b ON a.midx = b.midx";
            strQuery += " WHERE";
            strQuery += " a.midx IN (" + _sMidxT + ")";
            strQuery += " AND b.ccode = " + _iCCode.ToString();
            strQuery += " AND b.car_code = " + _iCar_code.ToString();
            strQuery += " UNION all";
            strQuery += " SELECT";
            strQuery += " 2 AS v_type, a.midx, a.seq, a.subseq, DATE_FORMAT(b.dealdate, '%Y-%m-%d') AS dealdate,";
            strQuery += " concat('[부품] - ', a.pname, a.pnorm) AS fname,";
            strQuery += " a.tot_amt AS ptotal, a.dc, NULL ftotal, NULL AS rtotal";
            strQuery += " FROM sale_d_prod AS a";
            strQuery += " INNER JOIN sale_m AS b ON a.midx = b.midx";
            strQuery += " WHERE";
            strQuery += " a.midx IN (" + _sMidxT + ")";
            strQuery += " AND b.ccode = " + _iCCode.ToString();
            strQuery += " AND b.car_code = " + _iCar_code.ToString();
            strQuery += " UNION ALL";
            strQuery += " SELECT";
            // A payment uses dealidx as its midx and 9999 for seq and subseq. Under the ORDER BY,
            // its rows therefore come after every line and part of the same deal, provided real
            // seq values stay below 9999.
            strQuery += " 3 AS v_type, a.dealidx AS midx, 9999 as seq, 9999 as subseq, DATE_FORMAT(a.dealdate, '%Y-%m-%d') AS dealdate,";
            strQuery += " '[입금액]' AS fname,";
            strQuery += " NULL AS ptotal, a.dc, null AS ftotal, a.amount AS rtotal";
            strQuery += " FROM receive AS a";
            strQuery += " WHERE";
            strQuery += " a.dealidx IN (" + _sMidxT + ")";
            strQuery += " AND a.ccode = " + _iCCode.ToString();
            strQuery += " AND a.car_code = " + _iCar_code.ToString();
            strQuery += " ) AS a";
            // Sorting by midx, seq, v_type and subseq puts each work line first, then its parts,
            // then the deal's payments. MakeGroupReceiptSumTable relies on this order when it
            // groups.
            strQuery += " ORDER BY a.midx, a.seq, a.v_type, a.subseq";

            dtTableDetailDD = GVar.Db.GetDataTable(strQuery, true, true);

            if (dtTableDetailDD != null)
            {
                int iCount1 = dtTableDetailDD.AsEnumerable().Count(row => Convert.ToInt64(row["v_type"]) == 1);

                // The header also gets an empty total column.
                DataColumn newCol1 = new DataColumn("total", typeof(string));
                newCol1.DefaultValue = DBNull.Value;
                _dtTableM.Columns.Add(newCol1);

                // The report's detail table is a copy with subtotal rows added. The header totals
                // below are summed from the raw rows, so the subtotals are not counted twice.
                _dtTableD = MakeGroupReceiptSumTable(dtTableDetailDD);

                foreach (DataRow row in dtTableDetailDD.Rows)
                {
                    // An empty string means the field is DBNull, so it is skipped. Values are
                    // parsed with double.Parse, which uses the current culture. Note that dc is
                    // summed over all three row types, including the payments.
                    if (row["ptotal"].ToString() != "")
                        dbPtotal += double.Parse(row["ptotal"].ToString());
                    if (row["ftotal"].ToString() != "")
                        dbFtotal += double.Parse(row["ftotal"].ToString());
                    if (row["dc"].ToString() != "")
                        dbDctotal += double.Parse(row["dc"].ToString());
                    if (row["rtotal"].ToString() != "")
                        dbRtotal += double.Parse(row["rtotal"].ToString());
                }

                // The previous balance is taken as of the day before the latest detail date. A row
                // whose date does not parse counts as MinValue, and with no detail rows MinValue
                // itself is used.
                DateTime? ldealdate;
                ldealdate = DateTime.MinValue;
                if (dtTableDetailDD != null && dtTableDetailDD.Rows.Count > 0)
                {
                    // 1. DataTable 내의 'dealdate' 컬럼을 가져와서 최대값 계산
                    ldealdate = dtTableDetailDD.AsEnumerable()
                        .Select(row =>
                        {
                            if (DateTime.TryParse(row["dealdate"].ToString(), out DateTime parsedDate))
                                return parsedDate;
                            else
                                return DateTime.MinValue;
                        })
                        .Max()
                        .AddDays(-1);
                }

                // Balance before these deals, as of ldealdate.
                var nLastRecvbl = CustomersTable.GetCurnBalance(GVar.Db, _iCCode, BizMode.SALE, ldealdate ?? DateTime.MinValue);
                
                _dtTableM.Rows[0]["beforerecvbl"] = nLastRecvbl.ToString();
                // The balance afterwards comes from GetBalance, which reads the customer's current
                // receivable.
                _dtTableM.Rows[0]["afrecvbl"] = this.GetBalance(_iCCode);
                _dtTableM.Rows[0]["sum_ptotal"] = dbPtotal;
                _dtTableM.Rows[0]["sum_ftotal"] = dbFtotal;
                _dtTableM.Rows[0]["sum_dctotal"] = dbDctotal;
                _dtTableM.Rows[0]["sum_rtotal"] = dbRtotal;
                // The grand total is parts plus labor. Discounts and payments are reported in
                // their own columns and are not subtracted here.
                _dtTableM.Rows[0]["sum_total"] = dbPtotal + dbFtotal;
            }

            #endregion
        }

        /// <summary>
        /// Copies the receipt detail rows and appends a subtotal row after each (midx, seq) group.
        /// GroupBy keeps the order in which keys first appear, which is the query's ORDER BY, so
        /// each subtotal follows its own line and parts. A payment group (seq 9999) has no type 1
        /// or type 2 rows, so its subtotal row carries zeros.
        /// </summary>
        DataTable MakeGroupReceiptSumTable(DataTable dtSource)
        {
            // Step 1: 원본 dtSource의 구조를 기반으로 dtResult 생성
            DataTable dtResult = dtSource.Clone();
            // Step 2: 추가로 합계 컬럼 구조 보완
            dtResult.Columns.Add("total", typeof(decimal)); // 또는 원하는 타입

            // Step 3: 그룹핑하여 원본 + 소계 row 구성
            var groupedRows = dtSource
                .AsEnumerable()
                .GroupBy(r => new {
                    midx = r["midx"].ToString(),
                    seq = r["seq"].ToString()
                });

            foreach (var group in groupedRows)
            {
                // ① 원본 데이터 먼저 추가
                foreach (var origRow in group)
                {
                    // Each copied row gets DBNull for the extra total column. This depends on
                    // total being the last column, which it is because it is added after Clone.
                    DataRow newRow = dtResult.NewRow();
                    newRow.ItemArray = origRow.ItemArray.Concat(new object[] { DBNull.Value }).ToArray(); // total은 null
                    dtResult.Rows.Add(newRow);
                }

                decimal ptotalSum = 0;
                decimal dcSum = 0;
                decimal ftotalSum = 0;

                // Type 2 rows are the parts of this line.
                var detailRows = group.Where(r => r["v_type"].ToString() == "2").ToList();

                // Both branches sum the labor and discount of the type 1 row; the parts branch
                // also adds the parts' ptotal and dc. For example, a line with ftotal 30000 and
                // parts of 10000 and 5000 with a dc of 1000 gives ptotal 15000, ftotal 30000, dc
                // 1000 and total 45000.
                if (detailRows.Count == 0)
                {
                    // Step 4-1: 상세 없는 경우 → 전표 전체에서 v_type=1 row의 ftotal / dc만 합산
                    foreach (var row in group.Where(r => r["v_type"].ToString() == "1"))
                    {
                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);

                        if (row["dc"] != DBNull.Value)
                            dcSum += Convert.ToDecimal(row["dc"]);
                    }
                }
                else
                {
                    foreach (var row in group.Where(r => r["v_type"].ToString() == "1"))
                    {
                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);

                        if (row["dc"] != DBNull.Value)
                            dcSum += Convert.ToDecimal(row["dc"]);
                    }

                    // 상세 있는 경우 → 상세 row 합산
                    foreach (var row in detailRows)
                    {
                        if (row["ptotal"] != DBNull.Value)
                            ptotalSum += Convert.ToDecimal(row["ptotal"]);

                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);

                        if (row["dc"] != DBNull.Value)
                            dcSum += Convert.ToDecimal(row["dc"]);
                    }
                }

                // Step 4-3: ② 소계 row 추가
                DataRow subRow = dtResult.NewRow();
                // Type 4 marks subtotal rows for the report. No query source produces 4, so
                // subtotals cannot be mistaken for data rows.
                subRow["v_type"] = "4";
                subRow["midx"] = group.Key.midx;
                subRow["seq"] = group.Key.seq;

                // The subtotal takes the last part's subseq, or 0 when the line has no parts.
                if (detailRows.Count == 0)
                {
                    subRow["subseq"] = 0;
                }
                else
                {
                    subRow["subseq"] = detailRows.Last()["subseq"];
                }
                subRow["dealdate"] = DBNull.Value;
                subRow["fname"] = DBNull.Value;
                subRow["ptotal"] = ptotalSum;
                subRow["dc"] = dcSum;
                subRow["ftotal"] = ftotalSum;
                subRow["rtotal"] = DBNull.Value;
                // The subtotal's total is parts plus labor; the discount is shown in its own
                // column and not subtracted.
                subRow["total"] = ptotalSum + ftotalSum;
                dtResult.Rows.Add(subRow);
            }

            return dtResult;
        }

        /// <summary>
        /// 정비명세서 리포트 생성 및 출력
        /// </summary>
        void PrintServiceReport()
        {
            // Builds one service statement per distinct selected midx, not per customer and car.
            // It uses the same printer choice and margin settings as the receipts
            // (Printer_WorkReceipt), and the same two phases: query the data, then render, merge
            // and preview.
            var i_TotalPrintCount = 0; //전체 인쇄 장수
            var i_PrintCount = 0;      //인쇄된 장 수

            #region "유효성 검사"

            //인쇄 장에 대한 유효성 검사
            if (PrintValid() == false) return;

            #endregion

            #region "프린팅 준비"

            string drivePrinter_Name = string.Empty;
            if (GMod.DrivePrintYn() == true)
            {
                //----------드라이브 프린트로 출력---------
                LocalPrintServer printServer = new LocalPrintServer();
                drivePrinter_Name = printServer.DefaultPrintQueue.FullName;
            }
            // An explicitly set work-receipt printer overrides the drive-print default here as
            // well.
            if (Properties.Settings.Default.Printer_WorkReceipt != "")
            {
                //----지정된 프린터로 프린트 요청시
                drivePrinter_Name = Properties.Settings.Default.Printer_WorkReceipt;
            }

            int iLeft_Margin = int.Parse(Properties.Settings.Default.Printer_WorkReceipt_LeftMargin);
            int iUp_Margin = int.Parse(Properties.Settings.Default.Printer_WorkReceipt_UpMargin);

            if (iUp_Margin < 0)
                iUp_Margin = 0; //값이 없을 경우 기본으로 설정

            if (iLeft_Margin < 0)
                iLeft_Margin = 0;

            #endregion

            // Several selected lines of one deal give one statement, because the midx values are
            // made distinct. Their order follows the selection order.
            List<int> midxList = this.dataGrid1.SelectedItems
                .Cast<DataRowView>()
                .Select(rowv => rowv.Row.Field<int>("midx"))
                .Distinct()
                .ToList();

            // Both table arrays are indexed in the same order as midxList.
            i_TotalPrintCount = midxList.Count;

            DataTable[] dtTableM = new DataTable[i_TotalPrintCount];
            DataTable[] dtTableD = new DataTable[i_TotalPrintCount];

            #region  자료 추출 dataset 준비

            ProgressDialog pdg = new ProgressDialog();
            pdg.Show(this.Owner, "정비명세서 자료 생성중..", (double)i_TotalPrintCount);
            foreach (int i_Midx in midxList)
            {
                //-- 정비 명세서 데이타 추출
                this.ServiceReportData(i_Midx, out dtTableM[i_PrintCount], out dtTableD[i_PrintCount]);
                i_PrintCount++;

                pdg.Increase();
            }
            pdg.Close();

            #endregion

            XtraReport masterReport = new XtraReport();           // 최종적으로 출력될 문서
            var subReports = new XtraReport[i_TotalPrintCount];   // 각 row 별로 생성된 sub 문서
            string defaultPrinterName = new System.Drawing.Printing.PrinterSettings().PrinterName;
            try
            {
                GMod.SetDefaultPrinter(drivePrinter_Name);
                ProgressDialog pdg2 = new ProgressDialog();
                pdg2.Show(this.Owner, "정비명세서 출력중..", (double)i_TotalPrintCount);
                for (i_PrintCount = 0; i_PrintCount < i_TotalPrintCount; i_PrintCount++)
                {
                    // Same rendering as the receipts, except that WorkServiceReport is built from
                    // each midx's tables.
                    subReports[i_PrintCount] = new WorkServiceReport(dtTableM[i_PrintCount], dtTableD[i_PrintCount]);

                    subReports[i_PrintCount].PrintingSystem.ContinuousPageNumbering = true;

                    subReports[i_PrintCount].PaperKind = System.Drawing.Printing.PaperKind.A4;
                    subReports[i_PrintCount].Margins = new System.Drawing.Printing.Margins(
                        subReports[i_PrintCount].Margins.Left + iLeft_Margin
                        , 0
                        , subReports[i_PrintCount].Margins.Top + iUp_Margin
                        , 0);

                    subReports[i_PrintCount].CreateDocument();

                    masterReport.Pages.AddRange(subReports[i_PrintCount].Pages);

                    dtTableM[i_PrintCount]?.Dispose();
                    dtTableD[i_PrintCount]?.Dispose();

                    pdg2.Increase();
                }
                pdg2.Close();

                masterReport.PrintingSystem.ContinuousPageNumbering = false;

                //인쇄 미리 보기
                var window = new DevExpress.Xpf.Printing.DocumentPreviewWindow();
                window.Owner = Window.GetWindow(this);
                window.WindowState = WindowState.Maximized;

                var model = new MjXtraReportPreviewModel(masterReport, window);
                model.IsOpenButtonVisible = false;
                model.IsSaveButtonVisible = false;
                model.IsDocumentMapVisible = false;
                model.IsSendVisible = false;

                window.Model = model;
                window.ShowDialog();
            }
            finally
            {
                GMod.SetDefaultPrinter(defaultPrinterName);
            }
        }

        #region -- 정비명세서 리포트 데이터 생성
        /// <summary>
        /// Builds the header and detail tables for one deal's service statement. Without a header
        /// row, the method returns with _dtTableD still null.
        /// </summary>
        void ServiceReportData(int _iMidx, out DataTable _dtTableM, out DataTable _dtTableD)
        {
            string strQuery = string.Empty;
            DataTable dtTableDetailDD = null;
            //결과 Output
            double dbPtotal = 0;	//부품 합계금액
            double dbFtotal = 0;	//공임 합계금액
            double dbSup_amt = 0;    //공급가 합계금액
            double dbVat = 0;    //부가세 합계금액
            // Holds the summary work-line text: the first work line's name, with a count of the
            // other work lines added when there are any.
            string dbFix = string.Empty;

            _dtTableM = null;
            _dtTableD = null;

            #region ========== Header DataTable 가져오기 =======
            strQuery = "SELECT";
            strQuery += " m.midx,";
            strQuery += " cc.number AS car_number, cc.name AS cname,";
            strQuery += " cc.number2 AS car_number2,";
            strQuery += " o.comp_sn, o.imprmn_entnum, o.comp_name, o.ceo_name,";
            strQuery += " o.zipcode, o.addr_m, o.addr_d, o.telno1,";
            strQuery += " o.seal_img1, o.seal_img1_type, m.km, m.dealdate, m.dlivydate,";
            strQuery += " m.add_repair_yn, e.name AS chargename, cc.dealdate as cardate,";
            strQuery += " m.ocode";
            strQuery += " FROM sale_m AS m";
            strQuery += " INNER JOIN offices AS o ON m.ocode = o.code";
            strQuery += " INNER JOIN customers AS c ON m.ccode = c.code";
            strQuery += " INNER JOIN customer_car AS cc ON m.car_code = cc.code";
            strQuery += " INNER JOIN employees AS e ON m.charge_code = e.code";
            strQuery += " WHERE";
            strQuery += " m.midx = " + _iMidx.ToString();

            _dtTableM = GVar.Db.GetDataTable(strQuery, true, true);

            // Besides the amount totals, the header gets completedate as a DateTime defaulting to
            // DBNull and fixtotal as an empty string. A deal without work lines therefore shows no
            // completion date and no summary text.
            if (_dtTableM != null && _dtTableM.Rows.Count > 0)
            {
                // 그리드 출력을 위하여 필드 생성
                DataColumn newCol1 = new DataColumn("sum_ptotal", typeof(string));
                newCol1.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol1);

                DataColumn newCol2 = new DataColumn("sum_ftotal", typeof(string));
                newCol2.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol2);

                DataColumn newCol3 = new DataColumn("sum_total", typeof(string));
                newCol3.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol3);

                DataColumn newCol4 = new DataColumn("sum_sup_amt", typeof(string));
                newCol4.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol4);

                DataColumn newCol5 = new DataColumn("sum_vat", typeof(string));
                newCol5.DefaultValue = 0;
                _dtTableM.Columns.Add(newCol5);

                DataColumn newCol6 = new DataColumn("completedate", typeof(DateTime));
                newCol6.DefaultValue = DBNull.Value;
                _dtTableM.Columns.Add(newCol6);

                DataColumn newCol7 = new DataColumn("fixtotal", typeof(string));
                newCol7.DefaultValue = string.Empty;
                _dtTableM.Columns.Add(newCol7);
            }
            else
            {
                return;
            }
            #endregion

            #region ========= Detail DataTable 가져오기 ========

            // Type 1 rows are work lines with completion date, VAT, supply amount and labor
            // amount. Type 2 rows are parts with quantity, price, amount and a state letter. There
            // are no payment rows here.
            strQuery = "SELECT * FROM (";
            strQuery += " SELECT";
            strQuery += " 1 AS v_type, a.midx, a.seq, 1 subseq,";
            strQuery += " concat(a.fname, a.fcomment) AS fname,";
            strQuery += " a.completedate,";
            strQuery += " null pstate,";
            strQuery += " null AS qty, null as price, NULL AS ptotal, a.vat, a.sup_amt, a.tot_amt AS ftotal";
            strQuery += " FROM sale_d AS a";
            strQuery += " WHERE";
            strQuery += " a.midx = " + _iMidx.ToString();

            strQuery += " UNION all";
            strQuery += " SELECT";
            strQuery += " 2 AS v_type, a.midx, a.seq, a.subseq,";
            strQuery += " concat('[부품] - ',a.pname, a.pnorm) AS fname,";
            strQuery += " NULL AS completedate,";
            // The CASE maps pstate 1, 2, 3 and 4 to the letters A, B, C and F, and any other value
            // to an empty string.
            strQuery += " CASE WHEN a.pstate = 1 THEN 'A' WHEN a.pstate = 2 THEN 'B' WHEN a.pstate = 3 THEN 'C' WHEN a.pstate = 4 THEN 'F' ELSE '' END AS pstate,";
            strQuery += " a.qty, a.price, a.tot_amt AS ptotal, a.vat, a.sup_amt, NULL ftotal";
            strQuery += " FROM sale_d_prod AS a";
            strQuery += " WHERE";
            strQuery += " a.midx = " + _iMidx.ToString();

            strQuery += " ) AS a";
            strQuery += " ORDER BY a.midx, a.seq, a.v_type, a.subseq";

            // Rows are ordered so that each work line is followed by its parts, which is what
            // MakeGroupSumTable relies on.
            dtTableDetailDD = GVar.Db.GetDataTable(strQuery, true, true);

            if (dtTableDetailDD != null)
            {
                // v_type == 1 인 row 개수 계산
                int i_v1Count = dtTableDetailDD.AsEnumerable()
                    .Count(row => Convert.ToInt64(row["v_type"]) == 1);

                // The header also gets an empty total column.
                DataColumn newCol1 = new DataColumn("total", typeof(string));
                newCol1.DefaultValue = DBNull.Value;
                _dtTableM.Columns.Add(newCol1);

                // The report's detail table gets the subtotal rows, while the header totals below
                // are summed from the raw rows.
                _dtTableD = MakeGroupSumTable(dtTableDetailDD);

                foreach (DataRow row in dtTableDetailDD.Rows)
                {
                    if (row["ptotal"].ToString() != "")
                        dbPtotal += double.Parse(row["ptotal"].ToString());
                    if (row["ftotal"].ToString() != "")
                        dbFtotal += double.Parse(row["ftotal"].ToString());
                    if (row["vat"].ToString() != "")
                        dbVat += double.Parse(row["vat"].ToString());
                    if (row["sup_amt"].ToString() != "")
                        dbSup_amt += double.Parse(row["sup_amt"].ToString());
                    // Only the first work line's name is kept, so dbFix is set once.
                    if (row["v_type"].ToString() == "1" && dbFix == "")
                        dbFix = row["fname"].ToString();
                }

                // With three work lines, for example, the text becomes the first name followed by
                // " 외2건".
                if (dbFix != "" && i_v1Count > 1)
                    dbFix = dbFix + " 외" + (i_v1Count - 1).ToString() + "건";

                _dtTableM.Rows[0]["fixtotal"] = dbFix;

                // v_type == 1인 row에서 completedate 컬럼을 추출 후 최대값 계산
                List<DateTime> comdateList = dtTableDetailDD.AsEnumerable()
                    .Where(row => Convert.ToInt64(row["v_type"]) == 1 && !row.IsNull("completedate"))
                    .Select(row => row.Field<DateTime>("completedate"))
                    .ToList();

                DateTime? icomdate;
                // completedate is the latest completion date among the work lines. When no work
                // line has one, the header keeps its DBNull default.
                if (comdateList.Any() == true)
                {
                    icomdate = comdateList.Max();
                }
                else
                {
                    icomdate = null;
                }

                if (icomdate.HasValue)
                {
                    _dtTableM.Rows[0]["completedate"] = icomdate;
                }
                _dtTableM.Rows[0]["sum_ptotal"] = dbPtotal;
                _dtTableM.Rows[0]["sum_ftotal"] = dbFtotal;
                // VAT and supply amount are summed over both row types, and sum_total is parts
                // plus labor.
                _dtTableM.Rows[0]["sum_total"] = dbPtotal + dbFtotal;
                _dtTableM.Rows[0]["sum_vat"] = dbVat;
                _dtTableM.Rows[0]["sum_sup_amt"] = dbSup_amt;
            }
            #endregion
        }


        /// <summary>
        /// Same scheme as MakeGroupReceiptSumTable, for the statement layout: a subtotal of type 3
        /// after each (midx, seq) group. The statement query has only types 1 and 2, so 3 is free.
        /// The subtotal sums the parts' quantity and amount and the line's labor.
        /// </summary>
        DataTable MakeGroupSumTable(DataTable dtSource)
        {
            // Step 1: 원본 dtSource의 구조를 기반으로 dtResult 생성
            DataTable dtResult = dtSource.Clone();
            // Step 2: 추가로 합계 컬럼 구조 보완
            dtResult.Columns.Add("total", typeof(decimal));
            // Step 3: 그룹핑하여 원본 + 소계 row 구성
            var groupedRows = dtSource
                .AsEnumerable()
                .GroupBy(r => new {
                    midx = r["midx"].ToString(),
                    seq = r["seq"].ToString()
                });

            foreach (var group in groupedRows)
            {
                // ① 원본 데이터 먼저 추가
                foreach (var origRow in group)
                {
                    DataRow newRow = dtResult.NewRow();
                    // A null total is appended as the last column of each copied row, matching the
                    // column added after Clone.
                    newRow.ItemArray = origRow.ItemArray.Concat(new object[] { DBNull.Value }).ToArray(); // total은 null
                    dtResult.Rows.Add(newRow);
                }

                // ② 계산: qty, ptotal, ftotal
                int qtySum = 0;
                decimal ptotalSum = 0;
                decimal ftotalSum = 0;

                // Type 2 rows are the parts of this line.
                var detailRows = group.Where(r => r["v_type"].ToString() == "2").ToList();

                if (detailRows.Count == 0)
                {
                    // Step 4-1: 상세 없는 경우 → 전표 전체에서 v_type=1 row의 ftotal만 합산
                    foreach (var row in group.Where(r => r["v_type"].ToString() == "1"))
                    {
                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);
                    }
                }
                else
                {
                    foreach (var row in group.Where(r => r["v_type"].ToString() == "1"))
                    {
                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);
                    }

                    // 상세 있는 경우 → 상세 row 합산
                    foreach (var row in detailRows)
                    {
                        // Convert.ToInt32 rounds a fractional quantity to a whole number before
                        // adding, so the quantity sum is an integer. For example, quantities 2 and
                        // 1 give 3.
                        if (row["qty"] != DBNull.Value)
                            qtySum += Convert.ToInt32(row["qty"]);
                        if (row["ptotal"] != DBNull.Value)
                            ptotalSum += Convert.ToDecimal(row["ptotal"]);
                        if (row["ftotal"] != DBNull.Value)
                            ftotalSum += Convert.ToDecimal(row["ftotal"]);
                    }
                }

                // Step 4-3: ② 소계 row 추가
                DataRow subRow = dtResult.NewRow();
                subRow["v_type"] = "3";
                subRow["midx"] = group.Key.midx;
                subRow["seq"] = group.Key.seq;

                if (detailRows.Count == 0)
                {
                    subRow["subseq"] = 0;
                }
                else
                {
                    // The subtotal takes the last part's subseq, or 0 when the line has no parts.
                    subRow["subseq"] = detailRows.Last()["subseq"];
                }

                // ③ 소계 row: 나머지 컬럼은 null
                subRow["fname"] = DBNull.Value;
                subRow["completedate"] = DBNull.Value;
                subRow["pstate"] = DBNull.Value;
                // Quantity, parts amount, labor amount and total are filled. Price and VAT are set
                // to DBNull, and supply amount keeps NewRow's default.
                subRow["qty"] = qtySum;
                subRow["price"] = DBNull.Value;
                subRow["ptotal"] = ptotalSum;
                subRow["ftotal"] = ftotalSum;
                subRow["vat"] = DBNull.Value;
                subRow["total"] = ptotalSum + ftotalSum;
                dtResult.Rows.Add(subRow);
            }

            return dtResult;
        }


        #endregion
        #endregion


        #region [인쇄 첨부물 선행 작업]

        /// <summary>
        /// 인쇄 가능 조건인지 확인
        /// </summary>
        private bool PrintValid()
        {
            //인쇄기 존재 확인
            PrintServer ps = new PrintServer();
            // Fails, with a message box, when no print queue exists, when no query has run yet
            // (m_dtMast is null), or when no master row is selected. The checks run in that order.
            if (ps.GetPrintQueues().Count() == 0)
            {
                MessageBox.Show("내 컴퓨터에 설치된 프린터를 찾을 수 없습니다.", "확인");
                return false;
            }

            if (this.m_dtMast == null)
            {
                MessageBox.Show("검색된 전표자룍가 없습니다.", "확인");
                return false;
            }

            if (dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("인쇄할 정비전표가 선택되지 않았습니다.", "확인");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the customer's receivable as text. When the customers query yields null or
        /// DBNull, it returns "0" before looking at any option. Otherwise OptRealBalanceYn chooses
        /// between RepairListTable.LastValue and the stored cur_recvbl.
        /// </summary>
        private string GetBalance(int _iCCode)
        {
            string Balance = "0";
            double nBalance = 0;
            #region ========== 고객 미수잔액, 차량 미수잔액 ==========

            StringBuilder cmd4 = new StringBuilder();
            cmd4.Append("SELECT");
            cmd4.Append(" SUM(c.cur_recvbl) AS cur_baln");
            cmd4.Append(" FROM customers c");
            cmd4.AppendFormat(" WHERE c.code = {0}", _iCCode);

            string sSqlbalance = cmd4.ToString();

            // The query sums cur_recvbl over the customer's rows. A customer code with no row
            // gives a NULL sum, which is handled below.
            object objBalance = GVar.Db.ExecuteScalarObject(sSqlbalance);

            if (objBalance == null || objBalance == DBNull.Value)
            {
                return Balance;
            }

            // The (double) cast unboxes the scalar, so the cur_recvbl sum must come back as a
            // double.
            if (GVar.ConfigDB.OptRealBalanceYn)
                nBalance = RepairListTable.LastValue(_iCCode, BizMode.SALE);
            else
                nBalance = (double)objBalance;

            Balance = nBalance.ToString();
            #endregion
            return Balance;
        }
        #endregion
    }
}
