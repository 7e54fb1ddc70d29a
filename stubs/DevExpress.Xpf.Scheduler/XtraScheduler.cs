// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.XtraScheduler appointment types): not served by any registry here.
// Plain classes, free of WPF, so that code storing appointments runs without the WPF assemblies.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraScheduler
{
    /// <summary>A span of time from Start to End.</summary>
    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public TimeInterval(DateTime start, TimeSpan duration)
            : this(start, start + duration)
        {
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public enum AppointmentType
    {
        Normal
    }

    public enum SchedulerViewType
    {
        Day,
        Month
    }

    public enum SchedulerGroupType
    {
        None,
        Resource
    }

    /// <summary>A resource (person, room ...) that appointments may be grouped by.</summary>
    public class Resource
    {
        public Resource(object id)
        {
            Id = id;
        }

        public object Id { get; private set; }
    }

    /// <summary>Values kept with an appointment by name; a name never set reads as null.</summary>
    public class CustomFieldCollection
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public object this[string name]
        {
            get
            {
                object value;
                return m_values.TryGetValue(name, out value) ? value : null;
            }
            set { m_values[name] = value; }
        }
    }

    public interface IPersistentObject
    {
        CustomFieldCollection CustomFields { get; }
    }

    /// <summary>One entry of a schedule.</summary>
    public class Appointment : IPersistentObject
    {
        public Appointment(AppointmentType type)
        {
            Type = type;
            CustomFields = new CustomFieldCollection();
            Subject = string.Empty;
            Description = string.Empty;
        }

        public AppointmentType Type { get; private set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public CustomFieldCollection CustomFields { get; private set; }
    }
}
