/*
 * A date range picker built from two DatePickers separated by "~", with both ends set to today on
 * construction. SelectedDate1/SelectedDate2 read the pickers and store only the date part, and
 * Text1/Text2 format them through DateRules. ToDay and ThisMonth set both ends together. Keyboard
 * focus that lands on the control itself is passed on to the start picker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MjWpfControls
{
    /// <summary>
    /// 기간(시작일 ~ 종료일)을 고르는 상자. 처음에는 두 날짜 모두 오늘이다.
    /// Text1/Text2는 SQL의 BETWEEN에 쓰는 "yyyy-MM-dd" 글자다.
    /// </summary>
    public class MjDateTerm : UserControl
    {
        private readonly DatePicker m_dtp1 = new DatePicker();
        private readonly DatePicker m_dtp2 = new DatePicker();

        public MjDateTerm()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_dtp1);
            panel.Children.Add(new TextBlock { Text = "~", Margin = new Thickness(3, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(m_dtp2);
            Content = panel;
            // Focus()로는 받되 Tab 순서에는 들지 않는다(받은 포커스는 시작일로 넘긴다).
            Focusable = true;
            IsTabStop = false;

            ToDay();
        }

        public DateTime SelectedDate1
        {
            // A cleared picker reads as today rather than null, so callers always get a date.
            get { return m_dtp1.SelectedDate ?? DateTime.Today; }
            // .Date drops the time of day, so 14:30 on a day is stored as midnight of that day.
            set { m_dtp1.SelectedDate = value.Date; }
        }

        public DateTime SelectedDate2
        {
            get { return m_dtp2.SelectedDate ?? DateTime.Today; }
            set { m_dtp2.SelectedDate = value.Date; }
        }

        public string Text1
        {
            get { return DateRules.ToText(SelectedDate1); }
        }

        public string Text2
        {
            get { return DateRules.ToText(SelectedDate2); }
        }

        /// <summary>시작일과 종료일을 모두 오늘로.</summary>
        public void ToDay()
        {
            SelectedDate1 = DateTime.Today;
            SelectedDate2 = DateTime.Today;
        }

        /// <summary>이번 달 1일부터 말일까지.</summary>
        public void ThisMonth()
        {
            DateTime first, last;
            // DateRules fills both ends from today's month, and they are then assigned start
            // first.
            DateRules.ThisMonth(DateTime.Today, out first, out last);
            SelectedDate1 = first;
            SelectedDate2 = last;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // 상자 자체에 포커스가 오면 시작일로 넘긴다.
            if (e.NewFocus == this)
                m_dtp1.Focus();
        }
    }
}
