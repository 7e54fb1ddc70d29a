// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.Xpf.Scheduler.Reporting and DevExpress.XtraScheduler.Reporting): not served by any registry here.
using System.Collections.Generic;
using System.Windows;
using DevExpress.XtraReports.UI;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Reporting;

namespace DevExpress.Xpf.Scheduler.Reporting
{
    /// <summary>Hands a scheduler report the appointments of SchedulerControl that fall in TimeInterval.</summary>
    public class DXSchedulerControlPrintAdapter : FrameworkElement
    {
        public SchedulerControl SchedulerControl { get; set; }

        public TimeInterval TimeInterval { get; set; }

        public List<Appointment> GetAppointments()
        {
            List<Appointment> result = new List<Appointment>();
            if (SchedulerControl == null) return result;
            foreach (Appointment apt in SchedulerControl.Appointments)
            {
                if (TimeInterval == null || (apt.Start >= TimeInterval.Start && apt.Start < TimeInterval.End)
                    || apt.Start.Date == TimeInterval.Start.Date)
                    result.Add(apt);
            }
            return result;
        }
    }

    /// <summary>A scheduler report and the adapter it prints from.</summary>
    public class SchedulerPrintingSettings
    {
        public XtraReport ReportInstance { get; set; }

        public DXSchedulerControlPrintAdapter SchedulerPrintAdapter { get; set; }
    }

    public class SchedulerReportConfigurator
    {
        /// <summary>Gives the settings' scheduler report its print adapter.</summary>
        public void Configure(SchedulerPrintingSettings settings)
        {
            XtraSchedulerReport report = settings.ReportInstance as XtraSchedulerReport;
            if (report != null) report.SchedulerAdapter = settings.SchedulerPrintAdapter;
        }
    }
}

namespace DevExpress.XtraScheduler.Reporting
{
    /// <summary>A report that draws appointments; it reads them from SchedulerAdapter.</summary>
    public class XtraSchedulerReport : XtraReport
    {
        public DevExpress.Xpf.Scheduler.Reporting.DXSchedulerControlPrintAdapter SchedulerAdapter { get; set; }
    }
}
