/*
 * Shows rows of the schedules table in a scheduler control, either as a month bounded by
 * LimitInterval or as a single day, and lets the user filter, add, edit, delete and print them.
 * RefreshSheet and RefreshSheet_Day build one shared SQL filter from the charge, type, hidden and
 * search controls, run a base query plus extra queries for repeating cycles, and expand those rows
 * into one m_dtTable row per occurrence before binding the table as the appointment source. View
 * switches go through a short BackgroundWorker whose completion swaps the field mappings and
 * reloads. Edits open ScheduleSaveWindow and reload when it returns true; deletes and day printing
 * reuse the same filter rules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Fenvonix.DbObject;
using Fenvonix.UserControls;
using Fenvonix.Modules;

using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Scheduler;
using DevExpress.Xpf.Scheduler.Reporting;
using DevExpress.XtraScheduler;
using DevExpress.Xpf.Docking.Base;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Grid;


namespace Fenvonix
{
    /// <summary>
    /// ScheduleManage.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class ScheduleManageUC : MdiChildCommon
    {
        /// <summary>
        /// Rebuilt on every month or day reload and bound as the appointment data source. Rows from
        /// several queries are appended by ItemArray, so every query feeding it must return the
        /// same column list in the same order.
        /// </summary>
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;          // 폼의 형상설정 클래스
        private SchedulesTable m_dbObject;
        /// <summary>
        /// Reused by every month or day print; its ReportInstance and adapter are replaced on each
        /// print.
        /// </summary>
        private SchedulerPrintingSettings printingSettings = new SchedulerPrintingSettings();
        /// <summary>
        /// Font sizes read by InitFormConfig; the monthly one is applied in RefreshSheet and the
        /// daily one in RefreshSheet_Day.
        /// </summary>
        private int m_iDailyFont;
        private int m_iMonthlyFont;

        private DataTable m_dtTable_list;
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// Filled by PrintSetting, which clears it first so the Add calls never meet an existing
        /// key.
        /// </summary>
        private Dictionary<string, object> m_Items = new Dictionary<string, object>();

        /// <summary>
        /// The date shown in the day view. It is set when the view switches to Day and moved by the
        /// day branch of the prev/next buttons. The month view reopens on its month.
        /// </summary>
        DateTime lastDate;
        /// <summary>
        /// Set only by month-view selection inside LimitInterval; DataDelete uses it for the bulk
        /// delete and the confirmation caption.
        /// </summary>
        DateTime seletedDate;

        /// <summary>
        /// Recreated by ActiveViewChange on every view change; the previous instance is disposed
        /// first.
        /// </summary>
        private BackgroundWorker thread;

        public ScheduleManageUC()
            : base()
        {
            this.InitializeComponent();

            // The grid config below is looked up by this form config's ID, so the form config must
            // be loaded first.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #region << 화면 공통 이벤트 Part >>

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed init closes the form before ContentRendered runs any query.
            if (!InitControls()) { Close(); return; }
        }

        //2017-06-29 화면이 로드되고 한번 실행됨 주의
        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // The view/use permission check runs before the first load, so a user without rights
            // never triggers a query.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true))
            { Close(); return; }

            // The first load is always the month view for the interval set in InitControls.
            RefreshSheet();
        }

        private void MdiChildCommon_Closing(object sender, ItemCancelEventArgs e)
        {
            // Lets the shared closing code persist this form's config.
            ClosingCommon(m_cfgForm);
        }

        /// <summary>
        /// Prepares the month interval, week count, combo sources and saved settings. It returns
        /// false only when the shared load step fails, and then the form is closed by the Loaded
        /// handler.
        /// </summary>
        private bool InitControls()
        {
            if (!LoadedCommon(m_cfgForm)) return false;  // 공통 Loaded 이벤트 처리

            dtpDate.ToDay();
            // Reformatting today as the first of its month and parsing it back gives midnight on
            // day 1. The limit runs from there to the first of the next month, with End one day
            // past the month's last day.
            DateTime fristOfMonth = DateTime.Parse(DateTime.Today.ToString("yyyy-MM-01"));
            DateTime firstOfNextMonth = fristOfMonth.AddMonths(1);
            dataScheduler1.LimitInterval = new TimeInterval(fristOfMonth, firstOfNextMonth);

            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                DateTime monthStart = new DateTime(fristOfMonth.Year, fristOfMonth.Month, 1);
                int days = DateTime.DaysInMonth(fristOfMonth.Year, fristOfMonth.Month);
                // Leading blanks before day 1 are the DayOfWeek value (Sunday = 0) and are added
                // to the day count, then rounded up to whole weeks. A 31-day month starting on a
                // Friday gives (5 + 31) / 7 = 5.14, so 6 rows. A 28-day month starting on a Sunday
                // gives exactly 4.
                int weekCount = (int)Math.Ceiling((double)((int)monthStart.DayOfWeek + days) / (int)7);
                dataScheduler1.MonthView.WeekCount = weekCount;    // 달력을 month view로 보여줌
            }

            // The keys 0, 1 and 2 equal the list positions. The query switches read SelectedIndex,
            // not the key, so reordering these entries would change which filter each label
            // applies.
            List<KeyValuePair<int, string>> chargeList = new List<KeyValuePair<int, string>>();
            chargeList.Add(new KeyValuePair<int, string>(0, "전체공용"));
            chargeList.Add(new KeyValuePair<int, string>(1, "사업장용"));
            chargeList.Add(new KeyValuePair<int, string>(2, "개인용"));
            cmbCharge.ItemsSource = chargeList;
            cmbCharge.DisplayMemberPath = "Value";
            // With Key as the value path, the SelectedValue assignments below pick an entry by its
            // integer key. When the default-use flag is on, that is the fixed default; otherwise
            // it is the last choice saved by cmbCharge_SelectionChanged.
            cmbCharge.SelectedValuePath = "Key";

            // 기본용도구분 설정
            if (Boolean.Parse(m_cfgForm.GetValue("스케줄관리_기본용도구분사용", false.ToString())))
                cmbCharge.SelectedValue = GMod.ConvertToInt(m_cfgForm.GetValue("스케줄관리_기본용도구분", "0"));
            else
                cmbCharge.SelectedValue = GMod.ConvertToInt(m_cfgForm.GetValue("스케줄관리_용도구분", "0"));
            
            // 콤보박스 항목 추가
            // cmbType, DB 필드명 : type
            FillComboBoxUtil.Fill(cmbType, SchedulesTable.GetFillComboBoxDataType(), FillComboBoxUtil.TopItemType.ALL);
            // The hide-closed choice is stored in the form config, while the start-up notice
            // choice is stored in the per-PC config and written back by chkShowStart_Click.
            chkHidden.IsChecked = Boolean.Parse(m_cfgForm.GetValue("스케줄관리_종결숨김", false.ToString()));
            chkShowStart.IsChecked = Boolean.Parse(GVar.ConfigPC.GetValue("스케줄관리_시작시알림", true.ToString()));

            dtpDate.ToDay();

            // Puts a zero-length selection at the current moment under the created resource. The
            // navigation buttons repeat this pattern with other dates.
            Resource resource = dataScheduler1.Storage.CreateResource(101);
            dataScheduler1.ActiveView.SetSelection(new TimeInterval(DateTime.Now, new TimeSpan(0, 0, 0)), resource);
            dataScheduler1.GroupType = SchedulerGroupType.Resource;

            // Defaults the employee box to the logged-in user, so personal mode shows the user's
            // own schedules until another employee is chosen.
            fbEmployee.SetTextCode(GVar.LoginUser.UserCode, GVar.LoginUser.UserName);

            // The positions 0 to 2 match the search switches in the refresh and print methods:
            // both columns, subject only, note only.
            List<KeyValuePair<int, string>> searchList = new List<KeyValuePair<int, string>>();
            searchList.Add(new KeyValuePair<int, string>(0, "[전체]"));
            searchList.Add(new KeyValuePair<int, string>(1, "제목"));
            searchList.Add(new KeyValuePair<int, string>(2, "내용"));
            cmbSearchType.ItemsSource = searchList;
            cmbSearchType.SelectedIndex = 0;

            // 폼의 초기화
            InitFormConfig();
            // The grid is set up once here and later bound only while PrintSchedules prints.
            dataGridPrint.SetMjStyle(m_cfgGrid, this,
                                     MjDataGrid.MjDataGridStyle.READONLY_ROWSTYLE_SAMEHEIGHT,
                                     MjDataGrid.CustomSummaryType.단순횟수만);

            return true;
        }

        /// <summary>
        /// int.Parse throws on a non-numeric stored value. The defaults apply only when the key is
        /// missing. It runs at init and again after the option dialog is accepted.
        /// </summary>
        private void InitFormConfig()
        {
            m_iDailyFont = int.Parse(m_cfgForm.GetValue("일별조회폰트크기", "12"));
            m_iMonthlyFont = int.Parse(m_cfgForm.GetValue("월별조회폰트크기", "12"));
        }

        /// <summary>
        /// Each F-key presses the matching button only when no modifier is held, so combinations
        /// such as Ctrl+F4 pass through untouched.
        /// </summary>
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) ControlsUtil.PerformClick(btnDel);
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) ControlsUtil.PerformClick(btnQuery);
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) ControlsUtil.PerformClick(btnPrint);
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) ControlsUtil.PerformClick(btnSelectDayPrint);
                    break;
                case Key.F9:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None) ControlsUtil.PerformClick(btnPrintOption);
                    break;
            }
        }

        #endregion

        #region << 버튼 이벤트 Part >>

        /// <summary>
        /// Prints the month report in the month view; any other view is first forced to Day and
        /// printed with the day report. In both cases the printed interval is the current
        /// LimitInterval.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
                {
                    // float.Parse reads the stored font size in the current culture; a parse
                    // failure lands in the catch below as an error box.
                    float fontSize = float.Parse(m_cfgForm.GetValue("스케줄관리_인쇄_월별_스케줄폰트크기", "9.75"));
                    MJSchedulerReport report = new MJSchedulerReport();

                    printAdapter.SchedulerControl = dataScheduler1;
                    // The adapter prints only LimitInterval: the whole month in the month view, or
                    // the day set by day navigation.
                    printAdapter.TimeInterval = dataScheduler1.LimitInterval;
                    report.SetAppointmentFontSize(fontSize);
                    report.CreateDocument(true);

                    // The header reads like "( yyyy-MM, charge label, employee )". The employee
                    // part is added only when the box is enabled, which happens only in personal
                    // mode, and has a code.
                    string month = "( " + dataScheduler1.LimitInterval.Start.ToString("yyyy-MM");
                    month = month + ", " + cmbCharge.Text;
                    if (fbEmployee.IsEnabled && fbEmployee.Code != string.Empty)
                        month = month + ", " + fbEmployee.Text;
                    month += " )";

                    report.SetTopCenterText(month);
                    report.SetLeftCenterText(GVar.LoginUser.OfficeName);
                    report.SetBottomCenterText("출력일: " + DateTime.Now.ToString("yyyy-MM-dd"));

                    printingSettings.ReportInstance = report;
                    printingSettings.SchedulerPrintAdapter = printAdapter;
                    // The configurator runs after the report and adapter are assigned, so the
                    // settings hold the current report.
                    new SchedulerReportConfigurator().Configure(printingSettings);
                    PrintHelper.ShowPrintPreview(this, printingSettings.ReportInstance, "인쇄 미리보기");
                }
                else
                {
                    float fontSize = float.Parse(m_cfgForm.GetValue("스케줄관리_인쇄_일별_스케줄폰트크기", "9"));
                    dataScheduler1.ActiveViewType = SchedulerViewType.Day;
                    MJDaySchedulerReport report = new MJDaySchedulerReport();

                    printAdapter.SchedulerControl = dataScheduler1;
                    printAdapter.TimeInterval = dataScheduler1.LimitInterval;
                    report.SetAppointmentFontSize(fontSize);
                    report.CreateDocument(true);

                    string day = "( " + dataScheduler1.LimitInterval.Start.ToString("yyyy-MM-dd");
                    day = day + ", " + cmbCharge.Text;
                    if (fbEmployee.IsEnabled && fbEmployee.Code != string.Empty)
                        day = day + ", " + fbEmployee.Text;
                    day += " )";

                    report.SetTopCenterText(day);
                    report.SetLeftCenterText(GVar.LoginUser.OfficeName);
                    report.SetBottomCenterText("출력일: " + DateTime.Now.ToString("yyyy-MM-dd"));

                    printingSettings.ReportInstance = report;
                    printingSettings.SchedulerPrintAdapter = printAdapter;
                    new SchedulerReportConfigurator().Configure(printingSettings);
                    PrintHelper.ShowPrintPreview(this, printingSettings.ReportInstance, "인쇄 미리보기");
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or previewing the report is shown as a message and
                // not rethrown.
                MsgBox.ShowError(ex.Message.ToString(), "");
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Reloads only the active view: the day query for the picked date, or otherwise the
            // month query.
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Day)
                RefreshSheet_Day(dtpDate.DateTime);
            else
                RefreshSheet();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void searchManageBox_Query(object sender, EventArgs e)
        {
            // Routes the search box's query request through the query button so both take the same
            // view-dependent reload path.
            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Builds the month's table. One query gets one-off rows inside the month and most
        /// repeating rows. Cycles 1, 5 and 4 are fetched separately and copied once per occurrence.
        /// A final pass rewrites every row's date into the shown month and leaves scheduleTime,
        /// which the mapping uses, pointing at the date to show.
        /// </summary>
        private void RefreshSheet(bool isSkipMsgBox = false)
        {
            // Unbinds first. The new table is bound only at the end, so when a query throws, the
            // scheduler is left empty.
            dataScheduler1.Storage.AppointmentStorage.DataSource = null;
            dataScheduler1.FontSize = m_iMonthlyFont;
            int i, j;
            string sql = String.Empty;
            TimeInterval limit = dataScheduler1.LimitInterval;

            // realDiv starts empty. It stays empty on rows shown at their own date and is set to
            // the original start date on generated copies, which makes the edit handler refuse
            // them. scheduleTime joins date and time and becomes the appointment start.
            sql = " SELECT *, '' AS realDiv, CONCAT(start_date, ' ', start_time) AS scheduleTime";
            sql += " FROM schedules";
            sql += string.Format(" WHERE(start_date BETWEEN '{0:yyyy-MM-dd}' AND '{1:yyyy-MM-dd}'", limit.Start.ToString("yyyy-MM-dd"),
                                                                                                limit.End.ToString("yyyy-MM-dd"));
            // One-off rows are bounded by the month, while repeating rows are fetched when they
            // start before the month ends. Cycles 1, 4 and 5 are then removed here because each is expanded
            // by its own query below. Any other cycle value is shifted onto this month in the
            // final loop.
            sql += string.Format(" OR cycle > 0) AND (cycle = 0 OR start_date < '{0}') ", limit.End.ToString("yyyy-MM-dd"));
            sql += " AND cycle <> 1 ";
            sql += " AND cycle <> 4 ";
            sql += " AND cycle <> 5";

            // One filter string is appended to the base query and to each cycle query, so every
            // part of the month uses the same hidden, charge, type and search rules.
            string condition = string.Empty;

            // 종결된 스케줄 숨기기
            if (chkHidden.IsChecked == true)
            {
                condition += " AND hidden = 0";
            }

            // Index 2 filters by the employee box only while it is enabled and holds a code;
            // otherwise it uses the logged-in user's code.
            switch (cmbCharge.SelectedIndex)
            {
                case 0:     // 전체 공용
                    condition += " AND ocode = 0 AND charge_code = 0";
                    break;
                case 1:     // 사업장 용
                    condition = condition + " AND ocode = " + GVar.LoginUser.OfficeCode.ToString() + " AND charge_code = 0";
                    break;
                case 2:     // 개인 용
                    if (fbEmployee.Code != string.Empty && fbEmployee.IsEnabled)
                        condition = condition + " AND charge_code = " + fbEmployee.Code;
                    else
                        condition = condition + " AND charge_code = " + GVar.LoginUser.UserCode.ToString();
                    break;
            }

            // 구분줌건 추가
            if (cmbType.SelectedIndex > 0)
                condition = condition + " AND type = '" + EscapeSql(cmbType.SelectedValue?.ToString()) + "'";

            // 검색줌건 추가
            if (!string.IsNullOrEmpty(txtSearchterms.Text))
            {
                // The search text is quoted through EscapeSql before it goes inside the LIKE
                // pattern.
                switch (cmbSearchType.SelectedIndex)
                {
                    case 0:     // [전체]
                        condition += string.Format(" AND (note LIKE '%{0}%' OR subject LIKE '%{1}%')", EscapeSql(txtSearchterms.Text), EscapeSql(txtSearchterms.Text));
                        break;
                    case 1:     // 제목
                        condition += string.Format(" AND subject LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    case 2:     // 내용
                        condition += string.Format(" AND note LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    default:
                        break;
                }
            }

            try
            {
                sql += condition;
                // Base rows fill m_dtTable first; the cycle queries below append to this same
                // table.
                m_dtTable = GVar.Db.GetDataTable(sql);

                // cycle = 매주
                sql = " SELECT *, '' AS realDiv, CONCAT(start_date, ' ', start_time) AS scheduleTime";
                // Weekly rows are fetched when they start before the month ends, and their
                // occurrences are generated in code.
                sql += " FROM schedules WHERE cycle = 1 ";
                sql += string.Format(" AND start_date < '{0:yyyy-MM-dd}'", limit.End.ToString("yyyy-MM-dd"));
                sql += condition;

                DataTable dtTable_cycle1 = GVar.Db.GetDataTable(sql);
                if (dtTable_cycle1.Rows.Count > 0)
                {
                    // From each weekly row's start date the loop steps 7 days at a time. The first
                    // pass (j = 0) keeps the row unchanged only if it starts inside the month.
                    // Later dates inside [Start, End) are added as copies with realDiv set to the
                    // original start. The loop stops once a date passes End. Example: a row
                    // starting 10 days before the month gives 3 days before (skipped), then day 5
                    // of the month, day 12 and so on.
                    for (i = 0; i < dtTable_cycle1.Rows.Count; i++)
                    {
                        DateTime dt = DateTime.Parse(dtTable_cycle1.Rows[i]["start_date"].ToString());

                        DateTime fromDate = dt;
                        bool isEnd = false;
                        j = 0;
                        while (!isEnd)
                        {
                            if (j == 0)
                            {
                                if (dt.CompareTo(limit.Start) >= 0)
                                    m_dtTable.Rows.Add(dtTable_cycle1.Rows[i].ItemArray);
                            }
                            else
                            {
                                dt = dt.AddDays(7);

                                if (dt.CompareTo(limit.Start) >= 0 && dt.CompareTo(limit.End) < 0)
                                {
                                    // The source row is overwritten and its ItemArray is copied at
                                    // once, so each added row keeps its own date. scheduleTime is
                                    // still stale here and is rebuilt by the final loop.
                                    dtTable_cycle1.Rows[i]["start_date"] = dt;
                                    dtTable_cycle1.Rows[i]["realDiv"] = fromDate.ToString("yyyy-MM-dd");
                                    m_dtTable.Rows.Add(dtTable_cycle1.Rows[i].ItemArray);
                                }
                                else if (dt.CompareTo(limit.End) > 0)
                                    isEnd = true;
                            }
                            j++;
                        }
                    }
                }

                sql = " SELECT *, '' AS realDiv, CONCAT(start_date, ' ', start_time) AS scheduleTime";
                // Rows of cycle 5 are expanded into one copy per day from their start date onward.
                // Each copy gets realDiv and scheduleTime set to that day.
                sql += " FROM schedules WHERE cycle = 5 ";
                sql += string.Format(" AND start_date < '{0:yyyy-MM-dd}'", limit.End.ToString("yyyy-MM-dd"));
                sql += condition;

                DataTable dtTableHoliday = GVar.Db.GetDataTable(sql);
                if (dtTableHoliday.Rows.Count > 0)
                {
                    for (i = 0; i < dtTableHoliday.Rows.Count; i++)
                    {
                        DateTime dt = DateTime.Parse(dtTableHoliday.Rows[i]["start_date"].ToString());

                        bool isEnd = false;
                        while (!isEnd)
                        {
                            // End is included here, so the day after the month's last day is also
                            // added. The final loop blanks that copy's scheduleTime because its
                            // month differs.
                            if (dt.CompareTo(limit.Start) >= 0 && dt.CompareTo(limit.End) <= 0)
                            {
                                dtTableHoliday.Rows[i]["start_date"] = dt;
                                dtTableHoliday.Rows[i]["realDiv"] = dt.ToString("yyyy-MM-dd");
                                dtTableHoliday.Rows[i]["scheduleTime"] = string.Format("{0} {1}",
                                                      dt.ToString("yyyy-MM-dd"),
                                                      dtTableHoliday.Rows[i]["start_time"].ToString());
                                m_dtTable.Rows.Add(dtTableHoliday.Rows[i].ItemArray);
                            }
                            else if (dt.CompareTo(limit.End) > 0)
                                isEnd = true;
                            // The date always advances by one day, even before the month starts.
                            // The loop ends only once the date passes End.
                            dt = dt.AddDays(1);
                        }
                    }
                }

                sql = " SELECT *, '' AS realDiv, CONCAT(start_date, ' ', start_time) AS scheduleTime";
                // Cycle 4 rows repeat every 'period' months from their start date. Rows starting
                // on or before End are fetched.
                sql += " FROM schedules WHERE cycle = 4 ";
                sql += string.Format(" AND start_date <= '{0:yyyy-MM-dd}'", limit.End.ToString("yyyy-MM-dd"));
                sql += condition;

                DataTable dtTableWeek = GVar.Db.GetDataTable(sql);
                if (dtTableWeek.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtTableWeek.Rows)
                    {
                        DateTime start_date = DateTime.Parse(dr["start_date"].ToString());

                        // 시작일이 포함될 경우
                        if (start_date >= limit.Start && start_date < limit.End)
                        {
                            dr["start_date"] = start_date;
                            m_dtTable.Rows.Add(dr.ItemArray);
                        }

                        // 다음 주기 부터 표시되어야 할 경우
                        DateTime end_date = limit.End;
                        // End is the first day of the next month, so subtracting 1 gives the month
                        // distance from the start month to the shown month. A row starting 3
                        // months earlier gives 4 - 1 = 3. With period 3, 3 % 3 is 0, so a copy is
                        // added.
                        Int32 months = (end_date.Year - start_date.Year) * 12 + ( end_date.Month - start_date.Month);
                        months -= 1;
                        int period = int.Parse(dr["period"].ToString());
                        
                        // months > 0 excludes the start month and earlier months, and period != 0
                        // keeps the modulo from dividing by zero.
                        if (months > 0 && period != 0 && months % period == 0) {
                            // AddMonths keeps the day where possible and otherwise clamps it. A
                            // row on the 31st lands on the 30th of a 30-day month.
                            DateTime newStartDate = start_date.AddMonths(months);
                            dr["start_date"] = newStartDate;
                            dr["realDiv"] = start_date.ToString("yyyy-MM-dd");

                            m_dtTable.Rows.Add(dr.ItemArray);
                        }
                    }
                }

                // Closed rows are marked in the subject only when they are shown. The Contains
                // check avoids adding the tag twice. The (Boolean) cast requires the hidden column
                // to be a non-null boolean.
                if (chkHidden.IsChecked == false)       // 종결 숨기지 않기
                {
                    for (i = 0; i < m_dtTable.Rows.Count; i++)
                    {
                        if ((Boolean)m_dtTable.Rows[i]["hidden"] == true &&
                            !m_dtTable.Rows[i]["subject"].ToString().Contains("[종결]"))
                            m_dtTable.Rows[i]["subject"] = "[종결] " + m_dtTable.Rows[i]["subject"]?.ToString();
                    }
                }

                string desTime = string.Empty;
                // Moves each row's date into the shown month by cycle and rebuilds scheduleTime.
                // Cycle 0 keeps its own date. Cycle 3 is moved only if its month matches the shown
                // month; otherwise 'continue' leaves its old date. Cycle 5 keeps its day, and
                // out-of-month copies get an empty scheduleTime. Every other cycle keeps its day
                // of month in the shown month.
                for (i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    switch (int.Parse(m_dtTable.Rows[i]["cycle"].ToString()))
                    {
                        case 0:
                            break;
                        case 3:
                            int start_month = dataScheduler1.LimitInterval.Start.Month;
                            int end_month = DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).Month;
                            // A yearly row from another month keeps its original scheduleTime,
                            // which places it outside the shown month.
                            if (start_month != end_month) continue;
                            desTime = dataScheduler1.LimitInterval.Start.ToString("yyyy-MM-") + DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).ToString("dd");
                            m_dtTable.Rows[i]["start_date"] = desTime;
                            m_dtTable.Rows[i]["scheduleTime"] = string.Format("{0} {1}", desTime, m_dtTable.Rows[i]["start_time"].ToString());
                            break;
                        case 5:
                            int start_month2 = dataScheduler1.LimitInterval.Start.Month;
                            int end_month2 = DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).Month;
                            if (start_month2 == end_month2)
                            {
                                desTime = dataScheduler1.LimitInterval.Start.ToString("yyyy-MM-") + DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).ToString("dd");
                                m_dtTable.Rows[i]["start_date"] = desTime;
                                m_dtTable.Rows[i]["scheduleTime"] = string.Format("{0} {1}", desTime, m_dtTable.Rows[i]["start_time"].ToString());
                            }
                            else
                            {
                                m_dtTable.Rows[i]["scheduleTime"] = "";  // 편집불가
                            }
                            break;

                        default:
                            // Cycles 1, 2, 4 and any unlisted value take this branch. Weekly and
                            // cycle 4 copies already fall inside the month, so keeping their day
                            // of month keeps their date.
                            string start_date = DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).ToString("dd");

                            desTime = dataScheduler1.LimitInterval.Start.ToString("yyyy-MM-") + start_date;

                            // desTime이 유효하지 않을 경우
                            if (!IsDate(desTime) && int.Parse(start_date) >= 29)
                            {
                                desTime = dataScheduler1.LimitInterval.Start.ToString("yyyy-MM-") + 
                                    DateTime.DaysInMonth(dataScheduler1.LimitInterval.Start.Year, dataScheduler1.LimitInterval.Start.Month).ToString();
                            }
                            m_dtTable.Rows[i]["start_date"] = desTime;
                            m_dtTable.Rows[i]["scheduleTime"] = string.Format("{0} {1}", desTime, m_dtTable.Rows[i]["start_time"].ToString());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any query or conversion error the shared handler is called and the scheduler
                // stays unbound.
                GMod.ExceptionCommon(ex);
                return;
            }

            dataScheduler1.Storage.AppointmentStorage.DataSource = m_dtTable;
            dataScheduler1.ActiveViewType = SchedulerViewType.Month;
            // Start and End both use scheduleTime, so each appointment is a zero-length entry at
            // that moment. This mapping replaces the one set by the view-change worker.
            thisMapping.Start = "scheduleTime";
            thisMapping.End = "scheduleTime";
            thisMapping.Subject = "subject";
            thisMapping.Description = "note";
        }

        /// <summary>
        /// Builds the table for one date. Matches are one-off rows on the date and weekly, monthly
        /// and yearly rows that started before it. Cycle 5 and cycle 4 rows are then added by
        /// separate queries. Finally start_time is rewritten to a full date-time on the shown day,
        /// which the day-view mapping reads.
        /// </summary>
        private void RefreshSheet_Day(DateTime dt)
        {
            dataScheduler1.Storage.AppointmentStorage.DataSource = null;
            dataScheduler1.FontSize = m_iDailyFont;
            string sql = string.Empty;
            string condition = string.Empty;

            sql += " SELECT * ";
            sql += " FROM schedules";

            sql += string.Format(" WHERE (start_date = '{0:yyyy-MM-dd}'", dt.ToString("yyyy-MM-dd"));
            // start_date is compared as text: characters 9-10 are the day of a yyyy-MM-dd value,
            // and characters 6-10 below are MM-dd. Monthly rows match by day and yearly rows by
            // month and day.
            sql += string.Format("  OR (SUBSTRING(start_date, 9,2) = '{0}' AND cycle = 2 AND start_date < '{1}' )",
                                                                    dt.ToString("dd"), dt.ToString("yyyy-MM-dd"));
            // WEEKDAY counts Monday as 0 while DayOfWeek counts Sunday as 0, so (d + 6) % 7
            // converts: Sunday 0 becomes 6, Monday 1 becomes 0.
            sql += string.Format("  OR (WEEKDAY(start_date) = {0} AND cycle = 1 AND start_date < '{1}') ", (((int)dt.DayOfWeek + 6) % 7), dt.ToString("yyyy-MM-dd"));
            sql += string.Format("  OR (SUBSTRING(start_date, 6,5) = '{0}' AND cycle = 3 AND start_date < '{1}')",
                                                                    dt.ToString("MM-dd"), dt.ToString("yyyy-MM-dd"));
            sql += ")";

            sql += " AND cycle <> 4";
            sql += " AND cycle <> 5";

            // 종결된 스케줄 숨기기
            if (chkHidden.IsChecked == true)
            {
                // Uses assignment, not +=, which is the same here because the filter is still
                // empty.
                condition = " AND hidden = 0";
            }

            switch (cmbCharge.SelectedIndex)
            {
                case 0:     // 전체 공용
                    condition += " AND ocode = 0 AND charge_code = 0";
                    break;
                case 1:     // 사업장 용
                    condition = condition + " AND ocode = " + GVar.LoginUser.OfficeCode.ToString() + " AND charge_code = 0";
                    break;
                case 2:     // 개인 용
                    if (fbEmployee.Code != string.Empty && fbEmployee.IsEnabled)
                        condition = condition + " AND charge_code = " + fbEmployee.Code;
                    else
                        condition = condition + " AND charge_code = " + GVar.LoginUser.UserCode.ToString();
                    break;
            }

            if (cmbType.SelectedIndex > 0)
                condition = condition + " AND type = '" + EscapeSql(cmbType.SelectedValue?.ToString()) + "'";

            if (!string.IsNullOrEmpty(txtSearchterms.Text))
            {
                switch (cmbSearchType.SelectedIndex)
                {
                    case 0:     // [전체]
                        condition += string.Format(" AND (note LIKE '%{0}%' OR subject LIKE '%{1}%')", EscapeSql(txtSearchterms.Text), EscapeSql(txtSearchterms.Text));
                        break;
                    case 1:     // 제목
                        condition += string.Format(" AND subject LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    case 2:     // 내용
                        condition += string.Format(" AND note LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    default:
                        break;
                }
            }

            sql += condition;

            try
            {
                // The day query selects plain columns with no realDiv or scheduleTime, so all rows
                // appended below must also be SELECT * from schedules.
                m_dtTable = GVar.Db.GetDataTable(sql);

                sql = "SELECT * FROM schedules AS s";
                sql += " WHERE";
                // This query uses only hidden = 0 and not the shared filter. Every unhidden cycle
                // 5 row that starts on or before the date is added.
                sql += " s.cycle = 5 AND s.hidden = 0";
                DataTable dtTableHoliday = GVar.Db.GetDataTable(sql);
                if (dtTableHoliday != null)
                {
                    for (var i = 0; i < dtTableHoliday.Rows.Count; i++)
                    {
                        DateTime startTime = DateTime.Parse(dtTableHoliday.Rows[i]["start_date"].ToString());
                        // The picked date is cut to midnight before comparing, so a row starting
                        // that day counts.
                        if (DateTime.Parse(dt.ToString("yyyy-MM-dd")).CompareTo(startTime) >= 0)
                        {
                            m_dtTable.Rows.Add(dtTableHoliday.Rows[i].ItemArray);
                        }
                    }
                }

                if (m_dtTable != null)
                {
                    sql = " SELECT *";
                    sql += " FROM schedules WHERE cycle = 4 ";
                    sql += string.Format(" AND start_date <= '{0:yyyy-MM-dd}'", dt.ToString("yyyy-MM-dd"));
                    sql += condition;

                    DataTable dtTableWeek = GVar.Db.GetDataTable(sql);

                    if (dtTableWeek.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtTableWeek.Rows)
                        {
                            DateTime start_date = DateTime.Parse(dr["start_date"].ToString());

                            // Dates are compared as short-date strings in the current culture,
                            // which ignores time of day. A row starting on the date is added as
                            // is.
                            if (start_date.Date.ToShortDateString() == dt.ToShortDateString())
                            {
                                dr["start_date"] = start_date;
                                m_dtTable.Rows.Add(dr.ItemArray);
                            }
                            else {
                                DateTime typeDay = dt;
                                // The month distance from the start to the picked date must be a
                                // positive multiple of period, and the start date moved by that
                                // many months must equal the picked date. A start on the 15th with
                                // period 2 matches the 15th two months later but not the 14th.
                                Int32 differy = (typeDay.Year - start_date.Year) * 12 + (typeDay.Month - start_date.Month);
                                int months = int.Parse(dr["period"].ToString());
                                if (differy > 0 && months != 0 && differy % months == 0)
                                {
                                    DateTime startDateType = start_date.AddMonths(differy);
                                    if (startDateType.Date.ToShortDateString() == dt.ToShortDateString())
                                    {
                                        dr["start_date"] = startDateType;
                                        m_dtTable.Rows.Add(dr.ItemArray);
                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike the month view, there is no check for an existing tag, so every closed
                // row shown gets the prefix.
                if (chkHidden.IsChecked == false)       // 종결 숨기지 않기
                {
                    for (var i = 0; i < m_dtTable.Rows.Count; i++)
                    {
                        if ((Boolean)m_dtTable.Rows[i]["hidden"] == true)
                            m_dtTable.Rows[i]["subject"] = "[종결] " + m_dtTable.Rows[i]["subject"]?.ToString();
                    }
                }

                string start, desTime;
                // Repeating rows get the picked date and one-off rows keep their own. An empty
                // start_time becomes midnight, so "yyyy-MM-dd 09:00" or "yyyy-MM-dd 00:00" is
                // written back into start_time.
                for (var i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    if (GMod.ConvertToInt(m_dtTable.Rows[i]["cycle"].ToString()) > 0)
                    {
                        start = dt.ToString("yyyy-MM-dd");
                        desTime = m_dtTable.Rows[i]["start_time"].ToString();
                    }
                    else
                    {
                        start = DateTime.Parse(m_dtTable.Rows[i]["start_date"].ToString()).ToString("yyyy-MM-dd");
                        desTime = m_dtTable.Rows[i]["start_time"].ToString();
                    }

                    if (desTime == string.Empty) desTime = start + " 00:00";
                    else desTime = start + " " + desTime;

                    m_dtTable.Rows[i]["start_time"] = desTime;
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return;
            }

            dataScheduler1.Storage.AppointmentStorage.DataSource = m_dtTable;
        }

        /// <summary>
        /// Parses with the current culture. RefreshSheet uses it to spot day numbers that do not
        /// exist in the shown month.
        /// </summary>
        protected bool IsDate(string date)
        {
            DateTime d;
            if (DateTime.TryParse(date, out d)) { return true; }
            else { return false; }
        }

        // SQL 문자열 리터럴에 넣을 값의 역슬래시와 따옴표를 이스케이프
        private static string EscapeSql(string value)
        {
            if (value == null) return null;
            // Backslashes are doubled before quotes, so O'Neil becomes O''Neil and a trailing
            // backslash cannot swallow the closing quote. A null value stays null, and
            // concatenation then yields an empty literal.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion

        #region << 인쇄관련  이벤트 Part >>

        /// <summary>
        /// Rebuilds the list-print row height and font size from config, with defaults 26 and 9.
        /// </summary>
        private void PrintSetting()
        {
            m_Items.Clear();
            m_Items.Add("스케줄관리_목록조회인쇄줄높이", m_cfgForm.GetValue("스케줄관리_목록조회인쇄줄높이", "26"));
            m_Items.Add("스케줄관리_목록조회인쇄폰트크기", m_cfgForm.GetValue("스케줄관리_목록조회인쇄폰트크기", "9"));
        }

        private void btnPrevMonth_Click(object sender, RoutedEventArgs e)
        {
            // In the month view, Start moves back one month and End is set one month after the new
            // Start, so the interval always covers exactly one month. The picker and selection
            // follow, and the month is reloaded.
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                TimeInterval limit = dataScheduler1.LimitInterval;
                limit.Start = limit.Start.AddMonths(-1);
                limit.End = limit.Start.AddMonths(1);
                dtpDate.DateTime = dtpDate.DateTime.AddMonths(-1);
                dataScheduler1.LimitInterval = limit;
                Resource resource = dataScheduler1.Storage.CreateResource(101);
                dataScheduler1.ActiveView.SetSelection(new TimeInterval(dtpDate.DateTime, new TimeSpan(0, 0, 0)), resource);
                btnMonthView.Content = "일별로 보기";
                RefreshSheet();
            }
            else
            {
                // In the day view, Start and End are both set to the day before lastDate. lastDate
                // then follows the picker, so repeated clicks keep stepping back one day.
                TimeInterval limit = dataScheduler1.LimitInterval;
                limit.Start = lastDate.AddDays(-1);
                limit.End = lastDate.AddDays(-1);
                dtpDate.DateTime = limit.Start;
                dataScheduler1.LimitInterval = limit;
                lastDate = dtpDate.DateTime;
                RefreshSheet_Day(dtpDate.DateTime);
            }
        }

        private void btnNextMonth_Click(object sender, RoutedEventArgs e)
        {
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                // Same as the previous-month step, one month forward.
                TimeInterval limit = dataScheduler1.LimitInterval;
                limit.Start = limit.Start.AddMonths(1);
                limit.End = limit.Start.AddMonths(1);
                dtpDate.DateTime = dtpDate.DateTime.AddMonths(1);
                dataScheduler1.LimitInterval = limit;
                Resource resource = dataScheduler1.Storage.CreateResource(101);
                dataScheduler1.ActiveView.SetSelection(new TimeInterval(dtpDate.DateTime, new TimeSpan(0, 0, 0)), resource);
                btnMonthView.Content = "일별로 보기";
                RefreshSheet();
            }
            else
            {
                // Steps lastDate forward one day and reloads that day.
                TimeInterval limit = dataScheduler1.LimitInterval;
                limit.Start = lastDate.AddDays(1);
                limit.End = lastDate.AddDays(1);
                dtpDate.DateTime = limit.Start;
                dataScheduler1.LimitInterval = limit;
                lastDate = dtpDate.DateTime;
                RefreshSheet_Day(dtpDate.DateTime);
            }
        }

        /// <summary>
        /// Toggles between views. Going to Month uses lastDate's month as the limit, selects
        /// lastDate and reloads. Going to Day selects the picker's date and records it in lastDate.
        /// The button label names the view the next click will show.
        /// </summary>
        private void btnMonthView_Click(object sender, RoutedEventArgs e)
        {
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Day)
            {
                DateTime fristOfMonth = DateTime.Parse(lastDate.ToString("yyyy-MM-01"));
                DateTime firstOfNextMonth = fristOfMonth.AddMonths(1);
                dataScheduler1.LimitInterval = new TimeInterval(fristOfMonth, firstOfNextMonth);
                if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
                {
                    DateTime monthStart = new DateTime(fristOfMonth.Year, fristOfMonth.Month, 1);
                    int days = DateTime.DaysInMonth(fristOfMonth.Year, fristOfMonth.Month);
                    int weekCount = (int)Math.Ceiling((double)((int)monthStart.DayOfWeek + days) / (int)7);
                    dataScheduler1.MonthView.WeekCount = weekCount;    // 달력을 month view로 보여줌
                }

                // Changing ActiveViewType can raise the view-changed handler, which schedules the
                // worker that swaps mappings and reloads.
                dataScheduler1.ActiveViewType = SchedulerViewType.Month;
                Resource resource = dataScheduler1.Storage.CreateResource(101);
                dataScheduler1.ActiveView.SetSelection(new TimeInterval(lastDate, new TimeSpan(0, 0, 0)), resource);

                btnMonthView.Content = "일별로 보기";
                RefreshSheet();
            }
            else
            {
                dataScheduler1.ActiveViewType = SchedulerViewType.Day;
                Resource resource = dataScheduler1.Storage.CreateResource(101);
                dataScheduler1.ActiveView.SetSelection(new TimeInterval(dtpDate.DateTime, new TimeSpan(0, 0, 0)), resource);

                // lastDate is read from the new selection, so the day-view navigation starts from
                // the picker's date.
                lastDate = dataScheduler1.ActiveView.SelectedInterval.Start;
                btnMonthView.Content = "월별로 보기";
            }
        }

        #endregion
        private void fbEmployee_AfterFind(object sender, bool succ)
        {
            // Reloads after every employee lookup, whether it succeeded or not.
            ControlsUtil.PerformClick(btnQuery);
        }

        private void cmbCharge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change with nothing removed is the first selection made during init. It neither
            // reloads nor overwrites the saved value.
            if (e.RemovedItems.Count == 0) return;

            // The employee box is usable only in personal mode (index 2), and the filters read it
            // only while it is enabled.
            fbEmployee.IsEnabled = (cmbCharge.SelectedIndex == 2);

            if (dataScheduler1.ActiveViewType == SchedulerViewType.Day)
                RefreshSheet_Day(dtpDate.DateTime);
            else
                RefreshSheet();

            // Saved after the reload as the last-used value, which InitControls restores when the
            // default-use flag is off.
            m_cfgForm.SetValue("스케줄관리_용도구분", cmbCharge.SelectedValue.ToString());
        }

        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the initial fill so the combo setup does not trigger a query.
            if (e.RemovedItems.Count == 0) return;

            if (dataScheduler1.ActiveViewType == SchedulerViewType.Day)
                RefreshSheet_Day(dtpDate.DateTime);
            else
                RefreshSheet();
        }

        private void txtSearchterms_Enter(object sender, KeyEventArgs e)
        {
            // Only Return runs the search; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                if (dataScheduler1.ActiveViewType == SchedulerViewType.Day)
                    RefreshSheet_Day(dtpDate.DateTime);
                else
                    RefreshSheet();
            }
        }

        private void chkShowStart_Click(object sender, RoutedEventArgs e)
        {
            // Only stored; the checkbox is read back at the next init.
            GVar.ConfigPC.SetValue("스케줄관리_시작시알림", chkShowStart.IsChecked.ToString());
        }

        private void btnToday_Click(object sender, RoutedEventArgs e)
        {
            bool isSame = true;
            // Compares month and year with today, since a date in the same month is already
            // loaded.
            if (dtpDate.DateTime.Month != DateTime.Now.Month || dtpDate.DateTime.Year != DateTime.Now.Year)
                isSame = false;

            dtpDate.ToDay();
            Resource resource = dataScheduler1.Storage.CreateResource(101);
            dataScheduler1.ActiveView.SetSelection(new TimeInterval(DateTime.Now, new TimeSpan(0, 0, 0)), resource);

            // A new month needs a reload. RefreshSheet also switches to the month view.
            if (!isSame) RefreshSheet();
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            DataDelete();
        }

        /// <summary>
        /// Deletes either the first selected appointment by its nidx or, with nothing selected, all
        /// one-off, weekly, monthly and yearly rows for seletedDate under the current charge
        /// filter. Rows with other cycle values are not collected. After the user confirms, it
        /// deletes through SchedulesTable and reloads the month.
        /// </summary>
        private void DataDelete()
        {
            string subSql = string.Empty;
            string message = string.Empty;
            Appointment apt = null;

            // In personal mode, schedules of an employee other than the logged-in user are refused
            // before anything is queried.
            if (cmbCharge.SelectedIndex == 2 && fbEmployee.GetCodeToInt(0) != GVar.LoginUser.UserCode)
            {
                MsgBox.ShowInformation("다른사람의 스케줄은 삭제할 수 없습니다.");
                return;
            }

            List<int> nidxList = new List<int>();

            if (dataScheduler1.SelectedAppointments.Count > 0)
            {
                apt = dataScheduler1.SelectedAppointments[0];
                // Generated copies carry the source row's nidx, so deleting a copy removes the
                // whole repeating schedule.
                string nidx = ((System.Object)apt.CustomFields["nidx"]).ToString();

                if (nidx == string.Empty)
                {
                    MsgBox.ShowInformation("스케줄을 삭제할 수 없습니다.");
                    return;
                }

                // subSql holds only the id condition here; no charge filter is added for a
                // selected appointment.
                subSql = " AND nidx = " + nidx;
                message = string.Format("[{0}]를 삭제하시겠습니까?", ((System.Object)apt.CustomFields["subject"]).ToString());
            }
            else
            {
                // 반복 항목을 포함한 스케줄 리스트를 가져옴
                string sql = string.Empty;
                sql = " SELECT nidx FROM schedules";
                // One-off rows match the exact date; monthly rows match day characters 9-10 and
                // yearly rows match MM-dd characters 6-10 of start_date.
                sql += string.Format(" WHERE ((start_date = '{0:yyyy-MM-dd}'", seletedDate.ToString("yyyy-MM-dd"));
                sql += " AND cycle = 0  ) ";
                sql += " OR (cycle = 2 AND SUBSTRING(start_date, 9, 2) = '" + seletedDate.ToString("dd") + "' ) ";
                sql += " OR (cycle = 3 AND SUBSTRING(start_date, 6, 5) = '" + seletedDate.ToString("MM-dd") + "' )) ";

                switch (cmbCharge.SelectedIndex)
                {
                    case 0:     // 전체 공용
                        subSql += " AND ocode = 0 AND charge_code = 0";
                        break;
                    case 1:     // 사업장 용
                        subSql = subSql + " AND ocode = " + GVar.LoginUser.OfficeCode.ToString() + " AND charge_code = 0";
                        break;
                    case 2:     // 개인 용
                        if (fbEmployee.Code != string.Empty && fbEmployee.IsEnabled)
                            subSql = subSql + " AND charge_code = " + fbEmployee.Code;
                        else
                            subSql = subSql + " AND charge_code = " + GVar.LoginUser.UserCode.ToString();
                        break;
                }

                // subSql holds the charge filter at this point and is reused for the weekly query
                // before being replaced by the id list.
                sql += subSql;

                DataTable dt_schedules = GVar.Db.GetDataTable(sql);
                if (dt_schedules.Rows.Count > 0)
                {
                    nidxList = dt_schedules.AsEnumerable().Select(r => GMod.ConvertToInt(r[0].ToString())).ToList<int>();
                }

                TimeInterval limit = dataScheduler1.LimitInterval;

                sql = " SELECT nidx, ";
                // WEEKDAY + 1 gives Monday = 1 to Sunday = 7.
                sql += " WEEKDAY(start_date) + 1 AS dayofweek FROM schedules WHERE cycle = 1 ";
                sql += string.Format(" AND start_date < '{0:yyyy-MM-dd}'", limit.End.ToString("yyyy-MM-dd"));
                sql += subSql;

                DataTable dtTable_cycle1 = GVar.Db.GetDataTable(sql);
                if (dtTable_cycle1.Rows.Count > 0)
                {
                    // DayOfWeek is converted to the same 1-7 scale. Sunday 0 gives (0 + 6) % 7 + 1
                    // = 7, matching WEEKDAY's 6 + 1.
                    DataRow[] rows = dtTable_cycle1.Select(" dayofweek = " + (((int)seletedDate.DayOfWeek + 6) % 7 + 1));
                    if (rows.Length > 0)
                    {
                        List<int> nidxList_cycle1 = rows.AsEnumerable().Select(r => GMod.ConvertToInt(r[0].ToString())).ToList<int>();
                        nidxList = nidxList.Concat(nidxList_cycle1).ToList<int>();
                    }
                }

                // When ids were found, the filter becomes only the id list. With none, the check
                // below returns before any delete.
                if (nidxList.Count > 0)
                {
                   subSql = " AND nidx in ( " + string.Join(", ", nidxList.ToArray()) + " ) ";
                }

                message = "모든스케줄을 삭제하시겠습니까";
            }
            
            // Stops when there is neither a selected appointment nor a collected id, so the delete
            // never runs with only the charge filter.
            if (dataScheduler1.SelectedAppointments.Count == 0 && nidxList.Count == 0)
            {
                MessageBox.Show(Properties.Resources.MSG_DEL_SELECT);
                return;
            }

            // seletedDate is the caption in both cases, even when a single appointment is being
            // deleted.
            if (MsgBox.ShowYesNo(message, seletedDate.ToString("yyyy년 MM월 dd일")) == MessageBoxResult.No) return;
            m_dbObject = new SchedulesTable(GVar.Db);
            // DeleteDate receives the condition fragment; a false result shows the failure message
            // and skips the reload.
            if (!m_dbObject.DeleteDate(subSql))
            {
                FloatMsg.Show(Properties.Resources.MSG_DEL_FAIL);
                return;
            }

            FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, Owner: Owner);
            // Always reloads the month, even from the day view.
            RefreshSheet();
        }

        private void dataScheduler1_PopupMenuShowing(object sender, SchedulerMenuEventArgs e)
        {
            // Clears the built-in context menu so no menu items are shown.
            e.Menu.Items.Clear();
        }

        /// <summary>
        /// Cancels the built-in form and opens ScheduleSaveWindow instead. It edits the first
        /// selected appointment or adds a new one at the selected interval's start. Generated
        /// copies, marked by a non-empty realDiv, are refused with their original date shown.
        /// </summary>
        private void dataScheduler1_EditAppointmentFormShowing(object sender, EditAppointmentFormEventArgs e)
        {
            e.Form = null;
            e.Cancel = true;
            ScheduleSaveWindow scheduleSaveWindow = null;
            Appointment apt = null;

            if (dataScheduler1.SelectedAppointments.Count > 0) 
            {
                scheduleSaveWindow = new ScheduleSaveWindow(SaveMode.EDIT);
                scheduleSaveWindow.m_SelectedDate = dataScheduler1.SelectedInterval.Start;

                apt = dataScheduler1.SelectedAppointments[0];
                
                if (((System.Object)apt.CustomFields["realDiv"]).ToString() != "")
                {
                    MsgBox.ShowExclamation("이날의 스케줄이 아닙니다. \n스케줄 날짜:" + ((System.Object)apt.CustomFields["realDiv"]).ToString());
                    return;
                }
            }   
            else
            {
                scheduleSaveWindow = new ScheduleSaveWindow(SaveMode.ADDNEW);
                scheduleSaveWindow.m_SelectedDate = dataScheduler1.SelectedInterval.Start;
                apt = e.Appointment;
            }
            
            scheduleSaveWindow.m_SchedulerViewType = dataScheduler1.ActiveViewType;
            scheduleSaveWindow.m_apt = apt;
            scheduleSaveWindow.Owner = Window.GetWindow(this);
            scheduleSaveWindow.ShowDialog();

            // Only a true dialog result reloads, and it reloads the month view whichever view is
            // active.
            if (scheduleSaveWindow.DialogResult == true)
                RefreshSheet();
        }

        // 종결 숨기기 체크박스
        private void chkHidden_Click(object sender, RoutedEventArgs e)
        {
            // Saves the choice, then reloads the month.
            m_cfgForm.SetValue("스케줄관리_종결숨김", chkHidden.IsChecked.ToString());
           RefreshSheet();
        }

        private void dtpDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // In the month view a new date only resets the month limit and week count and does not
            // reload; the day view narrows the limit to that day and reloads it.
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
                ChangeWeekCount();
            else {
                TimeInterval timeInterval = dataScheduler1.LimitInterval;
                timeInterval.Start = dtpDate.DateTime;
                timeInterval.End = dtpDate.DateTime;
                dataScheduler1.LimitInterval = timeInterval;
                RefreshSheet_Day(dtpDate.DateTime);
            }
        }

        /// <summary>
        /// Opens ScheduleSaveWindow to add a new appointment when nothing is selected, or to edit
        /// the first selected one. There is no realDiv check here. After a true result it reloads
        /// the month, or the day held in lastDate.
        /// </summary>
        private void dataScheduler1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ScheduleSaveWindow scheduleSaveWindow = null;
            Appointment apt = null;

            if (dataScheduler1.SelectedAppointments.Count == 0)
            {
                scheduleSaveWindow = new ScheduleSaveWindow(SaveMode.ADDNEW);
                scheduleSaveWindow.m_SelectedDate = dataScheduler1.SelectedInterval.Start;

                // A fresh appointment from the scheduler's storage is passed to the window, unlike
                // the edit-form path, which passes the event's appointment.
                apt = dataScheduler1.Storage.CreateAppointment(AppointmentType.Normal);
            }
            else
            {
                scheduleSaveWindow = new ScheduleSaveWindow(SaveMode.EDIT);
                scheduleSaveWindow.m_SelectedDate = dataScheduler1.SelectedInterval.Start;

                apt = dataScheduler1.SelectedAppointments[0];
            }

            scheduleSaveWindow.m_SchedulerViewType = dataScheduler1.ActiveViewType;
            scheduleSaveWindow.m_apt = apt;
            scheduleSaveWindow.Owner = Window.GetWindow(this);
            scheduleSaveWindow.ShowDialog();

            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                if (scheduleSaveWindow.DialogResult == true)
                    RefreshSheet();
            }
            else
            {
                if (scheduleSaveWindow.DialogResult == true)
                    RefreshSheet_Day(lastDate);
            }
        }

        private void dataScheduler1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                // Only selections inside [Start, End) are recorded. Clicks on the neighbouring
                // months' days shown around the grid leave seletedDate and the picker unchanged.
                if (dataScheduler1.LimitInterval.Start.CompareTo(dataScheduler1.ActiveView.SelectedInterval.Start) <= 0)
                {
                    if (dataScheduler1.LimitInterval.End.CompareTo(dataScheduler1.ActiveView.SelectedInterval.Start) > 0)
                    {
                        seletedDate = dataScheduler1.ActiveView.SelectedInterval.Start;
                        dtpDate.DateTime = seletedDate;
                    }
                }
            }
        }

        private void dataScheduler1_AppointmentResizing(object sender, AppointmentResizeEventArgs e)
        {
            // Marks resizing as handled and disallowed, so appointments cannot be resized by
            // dragging.
            e.Handled = true;
            e.Allow = false;
        }

        private void dataScheduler1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows every key inside the scheduler. Preview events tunnel from the root, so the
            // control's own F-key handler still runs first.
            e.Handled = true;
        }

        // 선택된 년월에 따라 월별보기의 WeekCount를 조정한다.
        private void ChangeWeekCount()
        {
            // Same limit and week-count rule as InitControls, but based on the picker's month
            // instead of today.
            DateTime fristOfMonth = DateTime.Parse(dtpDate.DateTime.ToString("yyyy-MM-01"));
            DateTime firstOfNextMonth = fristOfMonth.AddMonths(1);
            dataScheduler1.LimitInterval = new TimeInterval(fristOfMonth, firstOfNextMonth);
            
            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                DateTime monthStart = new DateTime(fristOfMonth.Year, fristOfMonth.Month, 1);
                int days = DateTime.DaysInMonth(fristOfMonth.Year, fristOfMonth.Month);
                int weekCount = (int)Math.Ceiling((double)((int)monthStart.DayOfWeek + days) / (int)7);
                dataScheduler1.MonthView.WeekCount = weekCount;    // 달력을 month view로 보여줌
            }
        }

        private void thread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Waits 50 ms on a worker thread. The completion handler then runs back on the thread
            // that started the worker, after the view-change event has returned.
            System.Threading.Thread.Sleep(50);
        }

        /// <summary>
        /// Sets the field mappings for the now-active view and reloads it. The month branch maps
        /// start_date, but RefreshSheet then remaps to scheduleTime. The day branch takes lastDate
        /// and the picker from the selection and maps start_time and end_time, which
        /// RefreshSheet_Day fills.
        /// </summary>
        private void thread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Returns quietly if the mapping object does not exist yet.
            if (thisMapping == null) return;

            if (dataScheduler1.ActiveViewType == SchedulerViewType.Month)
            {
                dataScheduler1.ActiveViewType = SchedulerViewType.Month;
                thisMapping.Start = "start_date";
                thisMapping.End = "start_date";
                thisMapping.Subject = "subject";
                thisMapping.Description = "note";

                RefreshSheet();
            }
            else
            {
                lastDate = dataScheduler1.ActiveView.SelectedInterval.Start;
                dtpDate.DateTime = lastDate;
                btnMonthView.Content = "월별로 보기";
                dataScheduler1.ActiveViewType = SchedulerViewType.Day;

                thisMapping.Start = "start_time";
                thisMapping.End = "end_time";
                thisMapping.Subject = "subject";
                thisMapping.Description = "note";

                RefreshSheet_Day(dataScheduler1.SelectedInterval.Start);
            }

            // Disposes the worker once its reload is done; ActiveViewChange creates a new one next
            // time.
            thread.Dispose();
        }


        private void ActiveViewChange()
        {
            // Disposes any previous worker before a new one is started for this change.
            if (thread != null)
            {
                thread.Dispose();
                thread = null;
            }

            thread = new BackgroundWorker();
            thread.DoWork += new DoWorkEventHandler(thread_DoWork);
            thread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(thread_RunWorkerCompleted);
            thread.RunWorkerAsync();
        }


        private void dataScheduler1_ActiveViewChanged(object sender, EventArgs e)
        {
            // Skips view changes raised before the mapping object exists.
            if (thisMapping == null) return;

            ActiveViewChange();
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            ScheduleOptionWindow optWin = new ScheduleOptionWindow(m_cfgForm);
            optWin.Owner = Owner;
            bool? result = optWin.ShowDialog();

            // Only an accepted dialog rereads the font sizes. They take effect at the next reload.
            if (result != true) return;
            else InitFormConfig();
        }

        // 인쇄설정
        private void btnPrintOption_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits m_cfgForm directly; nothing is reloaded afterwards.
            new ScheduleManagePrintSettingDialog(m_cfgForm) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        

        private void btnSelectDayPrint_Click(object sender, RoutedEventArgs e)
        {
            // Day printing needs the print permission, checked separately from the view
            // permission.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }
            PrintSchedules(dtpDate.DateTime);
        }

        /// <summary>
        /// Prints the schedules of one date as a landscape grid. A query gets one-off rows on the
        /// date and all repeating rows except cycle 4 under the screen filters. Cycle 4 occurrences
        /// are added as in the day view. Repeating rows are then kept only when their weekday, day
        /// or month-day matches, and the rest are sorted by start time.
        /// </summary>
        private void PrintSchedules(DateTime _date)
        {
            string subSql = string.Empty;
            string message = string.Empty;
            DataTable dtTable = null;
            string sql = string.Empty;

            sql = "SELECT *";
            sql += " FROM schedules";
            sql += string.Format(" WHERE ((start_date = '{0:yyyy-MM-dd}'", _date.ToString("yyyy-MM-dd"));
            // Every repeating row passes the SQL regardless of date; the loop further down decides
            // which of them belong to the date.
            sql += " OR cycle > 0)";
            sql += string.Format(" OR (start_date = '{0:yyyy-MM-dd}' AND cycle = 0 ))", _date.ToString("yyyy-MM-dd"));
            sql += " AND cycle <> 4";

            // 종결된 스케줄 숨기기
            if (chkHidden.IsChecked == true)
            {
                subSql += " AND hidden = 0";
            }

            switch (cmbCharge.SelectedIndex)
            {
                case 0:     // 전체 공용
                    subSql += " AND ocode = 0 AND charge_code = 0";
                    break;
                case 1:     // 사업장 용
                    subSql = subSql + " AND ocode = " + GVar.LoginUser.OfficeCode.ToString() + " AND charge_code = 0";
                    break;
                case 2:     // 개인 용
                    if (fbEmployee.Code != string.Empty && fbEmployee.IsEnabled)
                        subSql = subSql + " AND charge_code = " + fbEmployee.Code;
                    else
                        subSql = subSql + " AND charge_code = " + GVar.LoginUser.UserCode.ToString();
                    break;
            }

            // 구분줌건 추가
            if (cmbType.SelectedIndex > 0)
                subSql = subSql + " AND type = '" + EscapeSql(cmbType.SelectedValue?.ToString()) + "'";

            // 검색줌건 추가
            if (!string.IsNullOrEmpty(txtSearchterms.Text))
            {
                switch (cmbSearchType.SelectedIndex)
                {
                    case 0:     // [전체]
                        subSql += string.Format(" AND (note LIKE '%{0}%' OR subject LIKE '%{1}%')", EscapeSql(txtSearchterms.Text), EscapeSql(txtSearchterms.Text));
                        break;
                    case 1:     // 제목
                        subSql += string.Format(" AND subject LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    case 2:     // 내용
                        subSql += string.Format(" AND note LIKE '%{0}%'", EscapeSql(txtSearchterms.Text));
                        break;
                    default:
                        break;
                }
            }

            sql += subSql;
            // The result is re-sorted by start_time later, so this order matters only for rows
            // with equal times.
            sql += " ORDER BY ocode, charge_code, start_date, start_time";

            try 
            {
                dtTable = GVar.Db.GetDataTable(sql);

                if (dtTable != null)
                {
                    sql = " SELECT *";
                    sql += " FROM schedules WHERE cycle = 4 ";
                    sql += string.Format(" AND start_date <= '{0:yyyy-MM-dd}'", _date.ToString("yyyy-MM-dd"));
                    sql += subSql;

                    DataTable dtTableWeek = GVar.Db.GetDataTable(sql);

                    if (dtTableWeek.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtTableWeek.Rows)
                        {
                            DateTime start_date = DateTime.Parse(dr["start_date"].ToString());

                            if (start_date.Date.ToShortDateString() == _date.ToShortDateString())
                            {
                                dr["start_date"] = start_date;
                                dtTable.Rows.Add(dr.ItemArray);
                            }
                            else
                            {
                                DateTime typeDay = _date;
                                // Same rule as the day view: a positive month distance that is a
                                // multiple of period, and the moved date must equal the printed
                                // date.
                                Int32 differy = (typeDay.Year - start_date.Year) * 12 + (typeDay.Month - start_date.Month);
                                int months = int.Parse(dr["period"].ToString());

                                if (differy > 0 && months != 0 && differy % months == 0)
                                {
                                    DateTime startDateType = start_date.AddMonths(differy);
                                    if (startDateType.Date.ToShortDateString() == _date.ToShortDateString())
                                    {
                                        dr["start_date"] = startDateType;
                                        dtTable.Rows.Add(dr.ItemArray);
                                    }
                                }
                            }
                        }
                        dtTableWeek.Dispose();
                        dtTableWeek = null;
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return;
            }

            // Nothing matched in SQL, so the user is asked to pick a date that has schedules.
            if (dtTable.Rows.Count == 0)
            {
                MsgBox.ShowInformation("스케줄이 있는 날짜를 선택해주세요.");
                return;
            }

            // Clone copies only the schema, so the kept rows go into an empty table with the same
            // columns.
            DataTable newdtTable = dtTable.Clone();
 
            for (int index = 0; index < dtTable.Rows.Count; index++)
            {
                // Despite its name, bDelete set to true means the row is kept. Cycle 0 and any
                // cycle not listed keep the default and are always kept.
                bool bDelete = true;

                // The cast requires start_date to come back as a DateTime, including the copies
                // added above.
                DateTime day = (DateTime)dtTable.Rows[index]["start_date"];

                switch (int.Parse(dtTable.Rows[index]["cycle"].ToString()))
                {
                    case 1:       // 매주
                        // Weekly rows are kept only when their weekday equals the printed date's
                        // weekday.
                        if (day.DayOfWeek != _date.DayOfWeek)
                            bDelete = false;
                        break;
                    case 2:       // 매달
                        if (day.Day != _date.Day)
                            bDelete = false;
                        break;
                    case 3:       // 매년
                        // Yearly rows need both month and day to match.
                        if (day.Month == _date.Month && day.Day == _date.Day)
                            bDelete = true;
                        else
                            bDelete = false;
                        break;
                    case 0:     // 반복 없음
                        break;
                }

                if (bDelete)
                {
                    DataRow workRow = newdtTable.NewRow();
                    workRow.ItemArray = dtTable.Rows[index].ItemArray;
                    // Notes are trimmed so leading or trailing whitespace does not widen the
                    // printed cells.
                    workRow["note"] = workRow["note"].ToString().Trim();
                    newdtTable.Rows.Add(workRow);
                }
            }

            // 메모리 해제
            dtTable.Dispose();
            dtTable = null;

            // Every repeating row may be dropped by the match rules above, so the empty check is
            // repeated.
            if (newdtTable.Rows.Count == 0)
            {
                MsgBox.ShowInformation("스케줄이 있는 날짜를 선택해주세요.");
                return;
            }

            // Sorts by start_time through a view and materialises the order into a new table.
            newdtTable = new DataView(newdtTable) { Sort = "start_time ASC" }.ToTable();

            this.dataGridPrint.ItemsSource = newdtTable;

            MjDataGridPrintContent content = new MjDataGridPrintContent();
            // The day name comes from the current culture's "dddd" format.
            content.Header.Title = _date.ToString("yyyy-MM-dd") + string.Format("( {0} ) 일정", _date.ToString("dddd"));
            content.Header.LeftText = GVar.LoginUser.OfficeName;
            content.IsLandscape = true;

            ((TableView)dataGridPrint.View).BestFitColumns();

            #region << 인쇄 >>
            // Uses the same daily font setting as the day-view report.
            dataGridPrint.mjdatagridprintoption.PrintTextFont = double.Parse(m_cfgForm.GetValue("스케줄관리_인쇄_일별_스케줄폰트크기", "9"));
            dataGridPrint.PrintDialog(content, false, null, true, true, false, false, false, false, false, false);
            #endregion
            // Unbinds and disposes the table after the dialog, so the grid holds no data between
            // prints.
            this.dataGridPrint.ItemsSource = null;
            newdtTable.Dispose();
            newdtTable = null;
        }

        /// <summary>
        /// Replaces the charge code column's text with its use group. Both codes 0 means shared by
        /// all; ocode set with charge_code 0 means office use; any other pair means personal. These
        /// are the same three rules the query filters use.
        /// </summary>
        private void dataGridPrint_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName != "charge_code") return;

            DataRowView dataItem = e.Row as DataRowView;
            
            if(dataItem["ocode"].ToString() == "0" && dataItem["charge_code"].ToString() == "0")
            {
                e.DisplayText = "전체공용";
            }
            else if (dataItem["ocode"].ToString() != "0" && dataItem["charge_code"].ToString() == "0")
            {
                e.DisplayText = "사업장용";
            }
            else
            {
                e.DisplayText = "개인용";
            }
        }
    }
}
