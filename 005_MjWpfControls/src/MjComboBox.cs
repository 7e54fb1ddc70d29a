using System.Windows.Controls;

namespace MjWpfControls
{
    /// <summary>
    /// 콤보 상자. 값은 WPF ComboBox 그대로 SelectedValue(SelectedValuePath로 고른 항목의 값)이고,
    /// 항목은 호출하는 쪽(FillComboBoxUtil 등)이 ItemsSource/Items로 채운다.
    /// </summary>
    public class MjComboBox : ComboBox
    {
    }
}
