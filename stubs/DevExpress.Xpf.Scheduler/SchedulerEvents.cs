// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.Xpf.Scheduler event args): not served by any registry here.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    /// <summary>The scheduler's menu is about to open; handlers may change its items.</summary>
    public class SchedulerMenuEventArgs : EventArgs
    {
        public SchedulerMenuEventArgs(ContextMenu menu)
        {
            Menu = menu;
        }

        public ContextMenu Menu { get; private set; }
    }

    public delegate void SchedulerMenuEventHandler(object sender, SchedulerMenuEventArgs e);

    /// <summary>
    /// The scheduler is about to open the edit form (Form) for Appointment; Cancel stops it, so
    /// a handler can show its own window.
    /// </summary>
    public class EditAppointmentFormEventArgs : CancelEventArgs
    {
        public EditAppointmentFormEventArgs(Appointment appointment)
        {
            Appointment = appointment;
        }

        public Appointment Appointment { get; private set; }
        public Window Form { get; set; }
    }

    public delegate void EditAppointmentFormEventHandler(object sender, EditAppointmentFormEventArgs e);

    /// <summary>An appointment is being resized with the mouse; Allow = false refuses the new size.</summary>
    public class AppointmentResizeEventArgs : EventArgs
    {
        public AppointmentResizeEventArgs()
        {
            Allow = true;
        }

        public bool Handled { get; set; }
        public bool Allow { get; set; }
    }

    public delegate void AppointmentResizeEventHandler(object sender, AppointmentResizeEventArgs e);
}
