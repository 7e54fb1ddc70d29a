/*
 * Edits the monthly and daily schedule print font sizes held in the config manager given to the
 * constructor. On load the boxes are filled from config, and Save (or F2) checks both, writes the
 * text back and ends the dialog with a true result.
 */
using ZalneVia;
using Fenvonix.Modules;
using System.Windows;
using MjWpfControls;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class ScheduleManagePrintSettingDialog : Window
    {
        IConfigManager m_cfgForm;

        public ScheduleManagePrintSettingDialog(IConfigManager _cfgForm)
        {
            InitializeComponent();
            m_cfgForm = _cfgForm;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before the boxes are filled, and
            // Window_Closing still runs.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            if (InitControls() == false)
            {
                Close();
                return;
            }
        }
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 triggers Save, so Ctrl, Shift or Alt with F2 passes through.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (IsSaveValid() == false)
            {
                return;
            }
            // The box text is stored as typed, not the parsed Value that was checked.
            m_cfgForm.SetValue("스케줄관리_인쇄_월별_스케줄폰트크기", txtMonthPrintFontSize.Text);
            m_cfgForm.SetValue("스케줄관리_인쇄_일별_스케줄폰트크기", txtDayPrintFontSize.Text);

            // Setting DialogResult closes a window shown with ShowDialog and reports success to
            // the caller.
            this.DialogResult = true;
        }

        bool InitControls()
        {
            // Missing keys fall back to 9.75 for the monthly size and 9 for the daily size.
            txtMonthPrintFontSize.Text = m_cfgForm.GetValue("스케줄관리_인쇄_월별_스케줄폰트크기", "9.75");
            txtDayPrintFontSize.Text = m_cfgForm.GetValue("스케줄관리_인쇄_일별_스케줄폰트크기", "9");
            return true;
        }

        bool IsSaveValid()
        {
            // Zero or negative sizes stop the save, and the first bad box gets focus.
            if (txtMonthPrintFontSize.Value <= 0)
            {
                MsgBox.ShowInformation($"폰트 크기는 {1} 이상으로 설정해주세요.", "");
                GMod.RenderedFocus(this, txtMonthPrintFontSize);
                return false;
            }

            if (txtDayPrintFontSize.Value <= 0)
            {
                MsgBox.ShowInformation($"폰트 크기는 {1} 이상으로 설정해주세요.", "");
                GMod.RenderedFocus(this, txtDayPrintFontSize);
                return false;
            }
            return true;
        }
    }
}
