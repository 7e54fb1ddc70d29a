// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.Xpf.Scheduler DayView and MonthView): not served by any registry here.
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    /// <summary>One way of showing a SchedulerControl's appointments.</summary>
    public abstract class SchedulerViewBase
    {
        internal SchedulerControl Control { get; set; }

        public TimeInterval SelectedInterval
        {
            get { return Control != null ? Control.SelectedInterval : null; }
        }

        /// <summary>Selects the interval (the stand-in keeps one resource, so resource only names it).</summary>
        public void SetSelection(TimeInterval interval, Resource resource)
        {
            if (Control != null) Control.SetSelection(interval);
        }
    }

    /// <summary>The selected day, an hour a row.</summary>
    public class DayView : SchedulerViewBase
    {
    }

    /// <summary>Weeks of seven days, Sunday first, from the week of the limit interval's start.</summary>
    public class MonthView : SchedulerViewBase
    {
        private int m_weekCount = 5;

        public int WeekCount
        {
            get { return m_weekCount; }
            set
            {
                m_weekCount = value;
                if (Control != null) Control.Rebuild();
            }
        }
    }
}
