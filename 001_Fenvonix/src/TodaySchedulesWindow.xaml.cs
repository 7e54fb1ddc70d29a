using System;
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace Fenvonix
{
    /// <summary>
    /// 로그인 후 오늘 해당하는 일정을 보여준다. m_SchedulesTable 은 MainWindow.CheckSchedules 가 넣는다.
    /// </summary>
    public partial class TodaySchedulesWindow : Window
    {
        /// <summary>schedules 행들 (오늘 일자 행과 반복 행)</summary>
        public DataTable m_SchedulesTable = null;

        public TodaySchedulesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 반복 일정 중 오늘 해당하지 않는 행을 빼고, 남은 행이 있으면 true.
        /// 반복주기(cycle): 0 없음, 1 매주, 2 매월, 3 매년, 4 N개월마다(조회시 이미 걸러짐), 5 매일
        /// </summary>
        public bool GetIsNeedShow()
        {
            if (m_SchedulesTable == null) return false;

            DateTime today = DateTime.Today;
            for (int i = m_SchedulesTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = m_SchedulesTable.Rows[i];
                DateTime start = Convert.ToDateTime(dr["start_date"]).Date;
                bool isToday;
                switch (GMod.ConvertToInt(dr["cycle"].ToString()))
                {
                    case 0: isToday = (start == today); break;
                    case 1: isToday = (start <= today && start.DayOfWeek == today.DayOfWeek); break;
                    case 2: isToday = (start <= today && start.Day == today.Day); break;
                    case 3: isToday = (start <= today && start.Month == today.Month && start.Day == today.Day); break;
                    case 5: isToday = (start <= today); break;
                    default: isToday = true; break;
                }
                if (!isToday)
                    m_SchedulesTable.Rows.RemoveAt(i);
            }

            return m_SchedulesTable.Rows.Count > 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this))
            {
                Close();
                return;
            }
            dataGrid1.ItemsSource = m_SchedulesTable.DefaultView;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this);
        }
    }
}
