/*
 * Prints scheduler appointments as a plain table report. CreatePages takes appointments from
 * SchedulerAdapter, sorts them by start time and splits them into pages of 40 rows. Each page is a
 * WPF StackPanel with a title, the top and left texts, a three-column grid of time, subject and
 * description, and a footer with the page number, handed to AddPage. Subclasses supply only the
 * title and the time format: date and time for the monthly report, time only for the daily one.
 * The setters must be called before pages are created for their values to appear.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Reporting;

namespace Fenvonix
{
    /// <summary>
    /// 스케줄관리 인쇄물의 공통 부분: 위(가운데)/왼쪽/아래(가운데) 글자와 일정 글자 크기.
    /// 일정은 SchedulerAdapter(인쇄 어댑터)에서 받아 시작 시각 순으로 찍는다.
    /// </summary>
    public abstract class MJScheduleReportBase : XtraSchedulerReport
    {
        /// <summary>
        /// Appointment rows per printed page; it drives both the page count and each page's slice
        /// of the list.
        /// </summary>
        private const int RowsPerPage = 40;

        private string m_topCenterText = string.Empty;
        private string m_leftCenterText = string.Empty;
        private string m_bottomCenterText = string.Empty;
        /// <summary>
        /// Appointment text size in points, default 9, converted to WPF units in AddCell.
        /// </summary>
        private double m_appointmentFontSize = 9;

        public void SetAppointmentFontSize(float _fontSize)
        {
            m_appointmentFontSize = _fontSize;
        }

        public void SetTopCenterText(string _text)
        {
            m_topCenterText = _text;
        }

        public void SetLeftCenterText(string _text)
        {
            m_leftCenterText = _text;
        }

        public void SetBottomCenterText(string _text)
        {
            m_bottomCenterText = _text;
        }

        protected abstract string ReportTitle { get; }

        /// <summary>한 줄에 찍는 일정의 일시</summary>
        protected abstract string FormatTime(Appointment _apt);

        protected override void CreatePages()
        {
            // With no adapter the list is empty, but one page with headers and footer is still
            // printed.
            List<Appointment> appointments = (SchedulerAdapter == null)
                ? new List<Appointment>()
                : SchedulerAdapter.GetAppointments().OrderBy(a => a.Start).ToList();
            // Ceiling division with a minimum of one: 0 or 40 appointments give 1 page, 41 give 2,
            // and 81 give 3.
            int pageCount = System.Math.Max(1, (appointments.Count + RowsPerPage - 1) / RowsPerPage);

            for (int page = 0; page < pageCount; page++)
            {
                StackPanel panel = new StackPanel();
                panel.Children.Add(new TextBlock { Text = ReportTitle, FontSize = 20, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                panel.Children.Add(new TextBlock { Text = m_topCenterText, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 2, 0, 2) });
                panel.Children.Add(new TextBlock { Text = m_leftCenterText, Margin = new Thickness(0, 0, 0, 8) });

                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(180) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(300) });
                int row = 0;
                // Page index 1 takes items 40 to 79, capped at the list end; the grid row counter
                // restarts at 0 on each page.
                for (int i = page * RowsPerPage; i < System.Math.Min(appointments.Count, (page + 1) * RowsPerPage); i++, row++)
                {
                    Appointment apt = appointments[i];
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    AddCell(grid, row, 0, FormatTime(apt));
                    AddCell(grid, row, 1, apt.Subject);
                    AddCell(grid, row, 2, apt.Description);
                }
                panel.Children.Add(grid);

                panel.Children.Add(new TextBlock
                {
                    Text = string.Format("{0}    {1} / {2}", m_bottomCenterText, page + 1, pageCount),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, 8, 0, 0)
                });

                AddPage(panel);
            }
        }

        private void AddCell(Grid _grid, int _row, int _col, string _text)
        {
            // Points become device-independent units by multiplying by 96/72, so 9 pt gives 12.
            // Null text prints as empty, and long text wraps inside its fixed-width column.
            TextBlock tb = new TextBlock { Text = _text ?? string.Empty, FontSize = m_appointmentFontSize * 96 / 72, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2) };
            Grid.SetRow(tb, _row);
            Grid.SetColumn(tb, _col);
            _grid.Children.Add(tb);
        }
    }

    /// <summary>스케줄관리 월별 인쇄</summary>
    public class MJSchedulerReport : MJScheduleReportBase
    {
        protected override string ReportTitle { get { return "월 별 일 정"; } }

        protected override string FormatTime(Appointment _apt)
        {
            // The monthly report needs the date on each line, e.g. "2024-03-05 14:30".
            return _apt.Start.ToString("yyyy-MM-dd HH:mm");
        }
    }

    /// <summary>스케줄관리 일별 인쇄</summary>
    public class MJDaySchedulerReport : MJScheduleReportBase
    {
        protected override string ReportTitle { get { return "일 별 일 정"; } }

        protected override string FormatTime(Appointment _apt)
        {
            // The daily report shows only the time, e.g. "14:30".
            return _apt.Start.ToString("HH:mm");
        }
    }
}
