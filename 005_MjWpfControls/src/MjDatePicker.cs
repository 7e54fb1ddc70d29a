using System.Windows.Controls;

namespace MjWpfControls
{
    /// <summary>날짜 선택 상자(WPF DatePicker; Text는 고른 날짜의 글자).</summary>
    public class MjDatePicker : DatePicker
    {
    }
}
