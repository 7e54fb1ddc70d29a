using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 패널(PrefPanel_*) 공용 함수
    /// </summary>
    public static class PrefPanelHelper
    {
        /// <summary>
        /// 체크박스, 라디오버튼의 기본값을 툴팁으로 보여준다.
        /// </summary>
        public static void DisplayDefaultIndicator(ToggleButton _ctrl, bool _defaultValue)
        {
            _ctrl.ToolTip = "기본값: " + (_defaultValue ? "선택" : "선택 안 함");
        }

        /// <summary>
        /// 콤보박스의 기본 항목(순번)을 툴팁으로 보여준다.
        /// </summary>
        public static void DisplayDefaultIndicator(ComboBox _ctrl, int _defaultIndex)
        {
            if (_defaultIndex < 0 || _defaultIndex >= _ctrl.Items.Count) return;

            object item = _ctrl.Items[_defaultIndex];
            ContentControl content = item as ContentControl;
            _ctrl.ToolTip = "기본값: " + (content != null ? content.Content : item);
        }

        /// <summary>
        /// 콤보박스의 기본값(입력 글자)을 툴팁으로 보여준다. _isText 가 true 이면 글자 그대로 보여준다.
        /// </summary>
        public static void DisplayDefaultIndicator(ComboBox _ctrl, string _defaultText, bool _isText)
        {
            _ctrl.ToolTip = "기본값: " + _defaultText;
        }

        /// <summary>
        /// 글자를 숫자로 바꾼다 (GMod.ConvertToDouble: 숫자가 아니면 0).
        /// </summary>
        public static double ConvertToDouble(this string _value)
        {
            return GMod.ConvertToDouble(_value);
        }
    }

    /// <summary>
    /// 설정키 하나를 읽고 쓰는 체크박스. 켬/끔 값은 그 키를 읽는 코드가 비교하는 값이다 (기본: True/False, 없으면 끔).
    /// </summary>
    public class PrefCheckBox : CheckBox
    {
        private string m_key, m_on, m_off;

        public PrefCheckBox(string _key, string _text, string _on = "True", string _off = "False")
        {
            m_key = _key;
            m_on = _on;
            m_off = _off;
            Content = _text;
            Margin = new Thickness(0, 3, 0, 3);
        }

        public bool IsChanged(ZalneVia.IConfigManager _config)
        {
            return IsChecked != (_config.GetValue(m_key, m_off) == m_on);
        }

        public void Save(ZalneVia.IConfigManager _config)
        {
            if (IsChanged(_config))
            {
                _config.SetValue(m_key, IsChecked == true ? m_on : m_off);
            }
        }

        public void LoadSettings(ZalneVia.IConfigManager _config)
        {
            IsChecked = _config.GetValue(m_key, m_off) == m_on;
            PrefPanelHelper.DisplayDefaultIndicator(this, false);
        }

        /// <summary>
        /// 체크박스들을 세로로 놓은 패널
        /// </summary>
        public static StackPanel MakePanel(PrefCheckBox[] _checks)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (PrefCheckBox c in _checks)
            {
                panel.Children.Add(c);
            }
            return panel;
        }
    }
}
