// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.Xpf.Scheduler storage and mappings): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    /// <summary>The data columns that give an appointment's start, end, subject and description.</summary>
    public class AppointmentMapping
    {
        private string m_start, m_end, m_subject, m_description;

        internal event EventHandler Changed;

        public string Start { get { return m_start; } set { m_start = value; OnChanged(); } }
        public string End { get { return m_end; } set { m_end = value; OnChanged(); } }
        public string Subject { get { return m_subject; } set { m_subject = value; OnChanged(); } }
        public string Description { get { return m_description; } set { m_description = value; OnChanged(); } }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Copies the data column Member into the appointments' custom field Name.</summary>
    public class SchedulerCustomFieldMapping
    {
        public string Name { get; set; }
        public string Member { get; set; }
    }

    public class SchedulerCustomFieldMappingCollection : Collection<SchedulerCustomFieldMapping>
    {
    }

    /// <summary>Makes the appointments from the rows of its DataSource (a DataTable or DataView) through its mappings.</summary>
    public class AppointmentStorage
    {
        private object m_dataSource;
        private AppointmentMapping m_mappings;

        public AppointmentStorage()
        {
            CustomFieldMappings = new SchedulerCustomFieldMappingCollection();
            Mappings = new AppointmentMapping();
        }

        internal event EventHandler Changed;

        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; OnChanged(this, EventArgs.Empty); }
        }

        public AppointmentMapping Mappings
        {
            get { return m_mappings; }
            set
            {
                if (m_mappings != null) m_mappings.Changed -= OnChanged;
                m_mappings = value;
                if (m_mappings != null) m_mappings.Changed += OnChanged;
                OnChanged(this, EventArgs.Empty);
            }
        }

        public SchedulerCustomFieldMappingCollection CustomFieldMappings { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>One appointment per data row whose start column holds a date.</summary>
        internal List<Appointment> GetAppointments()
        {
            List<Appointment> result = new List<Appointment>();
            // Only a DataTable or DataView gives appointments in this stub. Any other source, such
            // as a list of objects that DevExpress can bind to, gives an empty list.
            DataView view = m_dataSource as DataView;
            DataTable table = view != null ? view.Table : m_dataSource as DataTable;
            if (table == null || m_mappings == null) return result;
            IEnumerable<DataRow> rows = view != null ? RowsOf(view) : RowsOf(table);
            foreach (DataRow row in rows)
            {
                DateTime? start = ReadDate(row, m_mappings.Start);
                if (start == null) continue;
                Appointment apt = new Appointment(AppointmentType.Normal);
                apt.Start = start.Value;
                apt.End = ReadDate(row, m_mappings.End) ?? start.Value;
                apt.Subject = ReadText(row, m_mappings.Subject);
                apt.Description = ReadText(row, m_mappings.Description);
                foreach (SchedulerCustomFieldMapping mapping in CustomFieldMappings)
                {
                    if (mapping.Member != null && row.Table.Columns.Contains(mapping.Member))
                        apt.CustomFields[mapping.Name] = row[mapping.Member];
                }
                result.Add(apt);
            }
            return result;
        }

        private static IEnumerable<DataRow> RowsOf(DataView view)
        {
            foreach (DataRowView rowView in view) yield return rowView.Row;
        }

        private static IEnumerable<DataRow> RowsOf(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState != DataRowState.Deleted) yield return row;
            }
        }

        private static DateTime? ReadDate(DataRow row, string column)
        {
            if (string.IsNullOrEmpty(column) || !row.Table.Columns.Contains(column)) return null;
            object value = row[column];
            if (value is DateTime) return (DateTime)value;
            DateTime date;
            if (value != null && value != DBNull.Value && DateTime.TryParse(value.ToString(), out date)) return date;
            return null;
        }

        private static string ReadText(DataRow row, string column)
        {
            if (string.IsNullOrEmpty(column) || !row.Table.Columns.Contains(column)) return string.Empty;
            return Convert.ToString(row[column]);
        }
    }

    /// <summary>Where a SchedulerControl gets its appointments.</summary>
    public class SchedulerStorage
    {
        private AppointmentStorage m_appointmentStorage;

        public SchedulerStorage()
        {
            AppointmentStorage = new AppointmentStorage();
        }

        internal event EventHandler Changed;

        public AppointmentStorage AppointmentStorage
        {
            get { return m_appointmentStorage; }
            set
            {
                if (m_appointmentStorage != null) m_appointmentStorage.Changed -= OnChanged;
                m_appointmentStorage = value;
                if (m_appointmentStorage != null) m_appointmentStorage.Changed += OnChanged;
                OnChanged(this, EventArgs.Empty);
            }
        }

        public Resource CreateResource(object resourceId)
        {
            return new Resource(resourceId);
        }

        /// <summary>A new appointment, not yet in the data source.</summary>
        public Appointment CreateAppointment(AppointmentType type)
        {
            return new Appointment(type);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
