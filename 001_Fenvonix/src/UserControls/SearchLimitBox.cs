/*
 * Limit control made of a checkbox and a number box side by side. Its checked state and its
 * positive whole-number value tell a query how many rows to return. Setting links a config store
 * and loads both values. After that, each checkbox click and each time the number box loses focus,
 * Save writes both keys back. Before Setting is called, or if it is given null, edits change only
 * the control.
 */
using System.Windows;
using System.Windows.Controls;
using ZalneVia;

namespace Fenvonix.UserControls
{
    /// <summary>
    /// 조회 건수 제한: 체크하면 조회 결과를 Value 건으로 제한한다.
    /// Setting 으로 화면 설정을 연결하면 값을 읽어 오고, 바뀔 때마다 저장한다.
    /// </summary>
    public class SearchLimitBox : UserControl
    {
        public const string KEY_USE = "조회건수제한사용";
        public const string KEY_VALUE = "조회건수제한";
        public const decimal DEFAULT_VALUE = 1000;

        private readonly CheckBox m_chk;
        private readonly TextBox m_txt;
        private IConfigManager m_cfg;
        /// <summary>
        /// Last accepted limit. The text box only displays it, and invalid input is replaced by
        /// this value when focus leaves.
        /// </summary>
        private decimal m_value = DEFAULT_VALUE;

        public SearchLimitBox()
        {
            m_chk = new CheckBox { Content = "제한", IsChecked = true, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
            m_txt = new TextBox { Text = DEFAULT_VALUE.ToString(), MinWidth = 40, TextAlignment = TextAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center };

            var panel = new DockPanel();
            DockPanel.SetDock(m_chk, Dock.Left);
            panel.Children.Add(m_chk);
            panel.Children.Add(m_txt);
            Content = panel;

            m_chk.Click += (s, e) => Save();
            m_txt.LostFocus += (s, e) =>
            {
                decimal v;
                // Only numbers above zero are accepted, and any fraction is dropped: 12.7 is
                // stored as 12. Input of -5, 0 or letters keeps the previous value, and the next
                // line writes that value back into the box.
                if (decimal.TryParse(m_txt.Text, out v) && v > 0) m_value = decimal.Truncate(v);
                m_txt.Text = m_value.ToString();
                Save();
            };
        }

        /// <summary>
        /// 제한 사용 여부
        /// </summary>
        public bool IsChecked
        {
            get { return m_chk.IsChecked == true; }
            set { m_chk.IsChecked = value; }
        }

        /// <summary>
        /// 제한 건수
        /// </summary>
        public decimal Value
        {
            get { return m_value; }
            set { m_value = value; m_txt.Text = value.ToString(); }
        }

        public int GetIntValue()
        {
            return (int)m_value;
        }

        /// <summary>
        /// 화면 설정을 연결하고 저장된 값을 읽어 온다.
        /// </summary>
        public void Setting(IConfigManager _cfg)
        {
            m_cfg = _cfg;
            // With no store, the control keeps its current values and Save stays inactive.
            if (m_cfg == null) return;

            bool use;
            // A missing setting, or text that is not a boolean, leaves the box checked.
            IsChecked = bool.TryParse(m_cfg.GetValue(KEY_USE, "True"), out use) ? use : true;

            decimal v;
            // The Value setter also refreshes the text box. A stored value that does not parse, or
            // is not above zero, becomes 1000. A stored fraction is kept as it is here, unlike
            // typed input.
            Value = (decimal.TryParse(m_cfg.GetValue(KEY_VALUE, DEFAULT_VALUE.ToString()), out v) && v > 0) ? v : DEFAULT_VALUE;
        }

        private void Save()
        {
            if (m_cfg == null) return;
            // Both keys are written on every call, even if only one of them changed.
            m_cfg.SetValue(KEY_USE, IsChecked.ToString());
            m_cfg.SetValue(KEY_VALUE, m_value.ToString());
        }
    }
}
