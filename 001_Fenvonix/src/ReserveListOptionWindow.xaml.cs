/*
 * Shows a per-staff option dialog with one check box for an SMS alert on reservation receipt, read
 * and written under one config key through an OptionWindowHelper built over the passed config
 * manager. The box is loaded when the window loads. Saving runs from the Save button or F2, and
 * only when the box differs from its loaded value. Closing with unsaved changes asks for
 * confirmation first.
 */
using MjWpfForms;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ZalneVia;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class ReserveListOptionWindow : Window
    {
        private IConfigManager m_cfgForm;
        private OptionWindowHelper m_helper;
        
        public ReserveListOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_cfgForm = _cfgForm;
            m_helper = new OptionWindowHelper(_cfgForm);

            // Appends a suffix to the title set in XAML, so this window is marked as the per-staff
            // variant.
            this.Title += "(직원별설정)";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult true means a save is closing the window, so the prompt is skipped;
            // otherwise answering No cancels the close and also skips the common closing step.
            if (this.DialogResult != true && IsChanged() && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkReserveSMS, "예약접수시SMS알림", false);
        }

        private bool IsChanged()
        {
            // The cast relies on Tag holding the loaded value as a bool, so a null Tag would
            // throw; IsChecked is nullable, so an indeterminate box also counts as changed.
            if ((bool)chkReserveSMS.Tag != chkReserveSMS.IsChecked) return true;

            return false;
        }

        private bool SaveSettings()
        {
            if (!IsValid()) return false;

            m_helper.SaveSettingCheckBox(chkReserveSMS, "예약접수시SMS알림");

            return true;
        }

        private bool IsValid()
        {
            return true;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 counts. Going through PerformClick keeps the same no-change and save
            // checks, and Handled stops the key reaching the focused control.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
                return;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.", "");
                return;
            }

            if (!SaveSettings()) return;

            FloatMsg.Show("자료가 저장되었습니다.", Owner);

            // Setting DialogResult closes the modal dialog, and Window_Closing then sees true and
            // skips the unsaved-changes prompt.
            this.DialogResult = true;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("해당 기능은 접수처리 버튼 클릭 시 \r\n예약접수 문자를 고객에게 자동 전송하는 기능입니다. \r\n문자 선충전 후 사용 가능합니다.", "");
        }
    }
}
