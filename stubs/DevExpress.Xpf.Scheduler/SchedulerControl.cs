// Stand-in for DevExpress WPF 15.2 scheduler (DevExpress.Xpf.Scheduler.SchedulerControl): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler
{
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// Shows the appointments of its Storage as a month calendar or as one day, keeps the selected
    /// time and appointment, and asks for the edit form on double click or from its menu.
    /// </summary>
    public class SchedulerControl : ContentControl
    {
        public static readonly DependencyProperty ActiveViewTypeProperty =
            DependencyProperty.Register("ActiveViewType", typeof(SchedulerViewType), typeof(SchedulerControl),
                new PropertyMetadata(SchedulerViewType.Day, OnActiveViewTypeChanged));

        private static readonly Brush SelectedBrush = Brushes.LightSkyBlue;

        private DayView m_dayView;
        private SchedulerStorage m_storage;
        private TimeInterval m_limitInterval = new TimeInterval(DateTime.MinValue, DateTime.MaxValue);
        private TimeInterval m_selectedInterval = new TimeInterval(DateTime.Today, TimeSpan.FromDays(1));
        private readonly List<Appointment> m_selectedAppointments = new List<Appointment>();
        private List<Appointment> m_appointments = new List<Appointment>();
        private readonly Dictionary<DateTime, Border> m_slots = new Dictionary<DateTime, Border>();
        private readonly Dictionary<Appointment, Border> m_items = new Dictionary<Appointment, Border>();
        private DateTime m_shownDay;

        public SchedulerControl()
        {
            MonthView = new MonthView { Control = this };
            DayView = new DayView();
            Storage = new SchedulerStorage();
            Focusable = true;
        }

        public event SchedulerMenuEventHandler PopupMenuShowing;
        public event EditAppointmentFormEventHandler EditAppointmentFormShowing;
        public event EventHandler ActiveViewChanged;
        public event EventHandler SelectionChanged;

        /// <summary>Raised while an appointment is resized with the mouse. The stand-in's appointments are not resized by mouse.</summary>
        public event AppointmentResizeEventHandler AppointmentResizing;

        public SchedulerViewType ActiveViewType
        {
            get { return (SchedulerViewType)GetValue(ActiveViewTypeProperty); }
            set { SetValue(ActiveViewTypeProperty, value); }
        }

        public DayView DayView
        {
            get { return m_dayView; }
            set
            {
                if (m_dayView != null) m_dayView.Control = null;
                m_dayView = value;
                if (m_dayView != null) m_dayView.Control = this;
            }
        }

        public MonthView MonthView { get; private set; }

        public SchedulerViewBase ActiveView
        {
            get { return ActiveViewType == SchedulerViewType.Month ? (SchedulerViewBase)MonthView : DayView; }
        }

        public SchedulerStorage Storage
        {
            get { return m_storage; }
            set
            {
                if (m_storage != null) m_storage.Changed -= OnStorageChanged;
                m_storage = value;
                if (m_storage != null) m_storage.Changed += OnStorageChanged;
                OnStorageChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// In this stub the value is only stored and never read. In the library's control,
        /// GroupType groups the views by date or by resource.
        /// </summary>
        public SchedulerGroupType GroupType { get; set; }

        /// <summary>
        /// The dates the control may show and select. The month view starts at the week of its
        /// Start; a selection outside it moves to its Start.
        /// </summary>
        public TimeInterval LimitInterval
        {
            get { return m_limitInterval; }
            set
            {
                m_limitInterval = value;
                if (!IsInLimit(m_selectedInterval.Start))
                {
                    m_selectedInterval = new TimeInterval(value.Start, TimeSpan.FromDays(1));
                    m_selectedAppointments.Clear();
                }
                Rebuild();
            }
        }

        public TimeInterval SelectedInterval
        {
            get { return m_selectedInterval; }
        }

        public ReadOnlyCollection<Appointment> SelectedAppointments
        {
            get { return m_selectedAppointments.AsReadOnly(); }
        }

        internal void SetSelection(TimeInterval interval)
        {
            SetSelection(interval, null);
        }

        private void SetSelection(TimeInterval interval, Appointment appointment)
        {
            m_selectedInterval = new TimeInterval(interval.Start, interval.End);
            m_selectedAppointments.Clear();
            if (appointment != null) m_selectedAppointments.Add(appointment);
            if (ActiveViewType == SchedulerViewType.Day && interval.Start.Date != m_shownDay)
                Rebuild();
            else
                ShowSelection();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool IsInLimit(DateTime date)
        {
            // A limit of one day has Start == End; otherwise End is the first moment after it.
            return date.Date == m_limitInterval.Start.Date || (date >= m_limitInterval.Start && date < m_limitInterval.End);
        }

        private static void OnActiveViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SchedulerControl control = (SchedulerControl)d;
            control.Rebuild();
            control.ActiveViewChanged?.Invoke(control, EventArgs.Empty);
        }

        private void OnStorageChanged(object sender, EventArgs e)
        {
            m_appointments = m_storage != null && m_storage.AppointmentStorage != null
                ? m_storage.AppointmentStorage.GetAppointments()
                : new List<Appointment>();
            // Appointments are made afresh from the rows, so the selection of one is dropped.
            m_selectedAppointments.Clear();
            Rebuild();
        }

        /// <summary>The appointments made from the storage's rows.</summary>
        internal IList<Appointment> Appointments
        {
            get { return m_appointments; }
        }

        internal void Rebuild()
        {
            m_slots.Clear();
            m_items.Clear();
            Content = ActiveViewType == SchedulerViewType.Month ? BuildMonth() : BuildDay();
            ShowSelection();
        }

        /// <summary>
        /// This stub lists each appointment only on its start day. The library's month view draws
        /// an appointment that spans several days across each of them.
        /// </summary>
        private UIElement BuildMonth()
        {
            DateTime first = m_limitInterval.Start != DateTime.MinValue
                ? m_limitInterval.Start.Date
                : new DateTime(m_selectedInterval.Start.Year, m_selectedInterval.Start.Month, 1);
            DateTime month = first;
            first = first.AddDays(-(int)first.DayOfWeek);

            UniformGrid header = new UniformGrid { Columns = 7, Rows = 1 };
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            for (int d = 0; d < 7; d++)
            {
                header.Children.Add(new TextBlock { Text = format.GetAbbreviatedDayName((DayOfWeek)d), TextAlignment = TextAlignment.Center });
            }
            UniformGrid days = new UniformGrid { Columns = 7, Rows = Math.Max(1, MonthView.WeekCount) };
            for (int i = 0; i < days.Rows * 7; i++)
            {
                DateTime day = first.AddDays(i);
                StackPanel cell = new StackPanel();
                cell.Children.Add(new TextBlock
                {
                    Text = day.Day.ToString(CultureInfo.InvariantCulture),
                    Foreground = day.Month == month.Month ? Brushes.Black : Brushes.Gray,
                    Margin = new Thickness(2, 0, 2, 0)
                });
                foreach (Appointment apt in m_appointments)
                {
                    if (apt.Start.Date == day) cell.Children.Add(BuildItem(apt, apt.Subject));
                }
                days.Children.Add(BuildSlot(day, TimeSpan.FromDays(1), cell));
            }
            DockPanel root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);
            root.Children.Add(days);
            return root;
        }

        private UIElement BuildDay()
        {
            m_shownDay = m_selectedInterval.Start.Date;
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int hour = 0; hour < 24; hour++)
            {
                DateTime time = m_shownDay.AddHours(hour);
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto, MinHeight = 24 });
                TextBlock label = new TextBlock { Text = time.ToString("HH:mm"), Margin = new Thickness(4, 2, 4, 2) };
                Grid.SetRow(label, hour);
                grid.Children.Add(label);
                StackPanel row = new StackPanel();
                foreach (Appointment apt in m_appointments)
                {
                    if (apt.Start.Date == m_shownDay && apt.Start.Hour == hour)
                        row.Children.Add(BuildItem(apt, apt.Start.ToString("HH:mm") + " " + apt.Subject));
                }
                Border slot = BuildSlot(time, TimeSpan.FromHours(1), row);
                Grid.SetRow(slot, hour);
                Grid.SetColumn(slot, 1);
                grid.Children.Add(slot);
            }
            DockPanel root = new DockPanel();
            TextBlock title = new TextBlock { Text = m_shownDay.ToString("D"), Margin = new Thickness(4) };
            DockPanel.SetDock(title, Dock.Top);
            root.Children.Add(title);
            root.Children.Add(new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            return root;
        }

        private Border BuildSlot(DateTime start, TimeSpan length, UIElement content)
        {
            Border slot = new Border
            {
                Child = content,
                Background = Brushes.White,
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(0.5)
            };
            slot.MouseLeftButtonDown += (s, e) => SetSelection(new TimeInterval(start, length), null);
            m_slots[start] = slot;
            return slot;
        }

        private Border BuildItem(Appointment apt, string text)
        {
            Border item = new Border
            {
                Child = new TextBlock { Text = text, TextTrimming = TextTrimming.CharacterEllipsis, ToolTip = apt.Description },
                Background = Brushes.Transparent,
                Margin = new Thickness(1),
                Padding = new Thickness(2, 0, 2, 0)
            };
            item.MouseLeftButtonDown += (s, e) =>
            {
                TimeSpan length = ActiveViewType == SchedulerViewType.Month ? TimeSpan.FromDays(1) : TimeSpan.FromHours(1);
                DateTime slotStart = ActiveViewType == SchedulerViewType.Month ? apt.Start.Date : apt.Start.Date.AddHours(apt.Start.Hour);
                SetSelection(new TimeInterval(slotStart, length), apt);
                // The slot under the appointment would select the bare time again.
                e.Handled = true;
            };
            m_items[apt] = item;
            return item;
        }

        private void ShowSelection()
        {
            foreach (KeyValuePair<DateTime, Border> slot in m_slots)
            {
                bool selected = slot.Key <= m_selectedInterval.Start
                    && m_selectedInterval.Start < slot.Key + (ActiveViewType == SchedulerViewType.Month ? TimeSpan.FromDays(1) : TimeSpan.FromHours(1));
                slot.Value.Background = selected ? SelectedBrush : Brushes.White;
            }
            foreach (KeyValuePair<Appointment, Border> item in m_items)
            {
                item.Value.Background = m_selectedAppointments.Contains(item.Key) ? Brushes.Orange : Brushes.Transparent;
            }
        }

        /// <summary>A double click not handled elsewhere asks for the edit form of the selected or a new appointment.</summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Handled) return;
            // Here a new appointment comes from CreateAppointment without taking the selected
            // interval. The library's control gives a new appointment the start and end of the
            // selected time cells.
            ShowEditForm(m_selectedAppointments.Count > 0 ? m_selectedAppointments[0] : Storage.CreateAppointment(AppointmentType.Normal));
        }

        /// <summary>The right button opens the scheduler menu, after PopupMenuShowing handlers had their say.</summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (e.Handled) return;
            // The menu in this stub starts with a single "New Appointment" item. The library's
            // default scheduler menu offers more commands, such as a new all-day event and
            // switching views.
            ContextMenu menu = new ContextMenu();
            MenuItem newItem = new MenuItem { Header = "New Appointment" };
            newItem.Click += (s, a) => ShowEditForm(Storage.CreateAppointment(AppointmentType.Normal));
            menu.Items.Add(newItem);
            PopupMenuShowing?.Invoke(this, new SchedulerMenuEventArgs(menu));
            if (menu.Items.Count == 0) return;
            menu.PlacementTarget = this;
            menu.IsOpen = true;
            e.Handled = true;
        }

        private void ShowEditForm(Appointment apt)
        {
            EditAppointmentFormEventArgs args = new EditAppointmentFormEventArgs(apt);
            EditAppointmentFormShowing?.Invoke(this, args);
            if (args.Cancel || args.Form == null) return;
            args.Form.Owner = Window.GetWindow(this);
            args.Form.ShowDialog();
        }
    }
}
