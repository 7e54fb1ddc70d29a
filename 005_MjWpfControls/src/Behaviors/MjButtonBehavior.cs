using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace MjWpfControls.Behaviors
{
    /// <summary>
    /// 단추의 종류(SEARCH 조회, OK 확인, CLOSE 닫기)에 맞는 단축키 안내를 풍선 도움말로 붙인다.
    /// 단축키 자체는 창(PreviewKeyDown, IsDefault/IsCancel)이 처리한다.
    /// </summary>
    public class MjButtonBehavior : Behavior<Button>
    {
        public string ButtonType { get; set; }

        /// <summary>종류별 단축키 안내. 모르는 종류면 null.</summary>
        public static string GetShortcutHint(string _buttonType)
        {
            switch ((_buttonType ?? string.Empty).ToUpperInvariant())
            {
                case "SEARCH": return "조회 (F5)";
                case "OK": return "확인 (Enter)";
                case "CLOSE": return "닫기 (Esc)";
                default: return null;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            string hint = GetShortcutHint(ButtonType);
            if (hint != null && AssociatedObject.ToolTip == null)
                AssociatedObject.ToolTip = hint;
        }
    }
}
