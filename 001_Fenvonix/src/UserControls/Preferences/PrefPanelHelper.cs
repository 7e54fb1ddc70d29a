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
}
