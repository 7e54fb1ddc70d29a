/*
 * Edits the deposit/withdrawal slip options for each employee. Three controls are loaded from the
 * config manager passed in, through OptionWindowHelper, and written back only when Save is pressed
 * and something differs. IsChanged compares each control with the value in its Tag, so the Tags
 * must hold the loaded values before it runs. Closing without a save asks before discarding
 * changes.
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
    /// <summary>
    /// 입출금전표관리(RecvPayManageUC) 옵션: 입력창 바로 띄우기, 기본 조회기간.
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class RecvPayManageOptionWindow : Window
    {
        private IConfigManager m_cfgForm;
        private OptionWindowHelper m_helper;

        public RecvPayManageOptionWindow(IConfigManager _cfgForm, BizMode _bizMode)
        {
            InitializeComponent();

            m_cfgForm = _cfgForm;
            m_helper = new OptionWindowHelper(_cfgForm);

            // The title suffix depends on the mode: BUY gets the withdrawal label and every other
            // mode gets the deposit label.
            this.Title += (_bizMode == BizMode.BUY ? "(출금)" : "(입금)") + "(직원별설정)";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is true only after a save, so a saved close skips the prompt. Answering
            // No cancels the close and also skips the common closing step.
            if (this.DialogResult != true && IsChanged() && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        // RecvPayManageUC 가 읽는 키와 기본값
        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkNewSlipOpen, "입출금전표_입력창바로띄움", false);
            m_helper.LoadSettingCheckBox(chkDefaultTerm, "입출금전표_기본조회기간_사용", false);
            m_helper.LoadSettingComboBoxIndex(cmbDefaultTerm, "입출금전표_기본조회기간", "0");
        }

        private bool IsChanged()
        {
            // Casting Tag fails if Tag is null, so this needs LoadSettings to have run. One
            // changed checkbox or index is enough to return true.
            if ((bool)chkNewSlipOpen.Tag != chkNewSlipOpen.IsChecked) return true;
            if ((bool)chkDefaultTerm.Tag != chkDefaultTerm.IsChecked) return true;
            if ((int)cmbDefaultTerm.Tag != cmbDefaultTerm.SelectedIndex) return true;

            return false;
        }

        private void SaveSettings()
        {
            m_helper.SaveSettingCheckBox(chkNewSlipOpen, "입출금전표_입력창바로띄움");
            m_helper.SaveSettingCheckBox(chkDefaultTerm, "입출금전표_기본조회기간_사용");
            m_helper.SaveSettingComboBoxIndex(cmbDefaultTerm, "입출금전표_기본조회기간");
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only F2 with no modifier acts as the save button. Marking the key handled stops it
            // reaching the focused control.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.", "");
                return;
            }

            SaveSettings();

            FloatMsg.Show("자료가 저장되었습니다.", Owner);
            // Setting DialogResult closes the window. Window_Closing then sees true and does not
            // ask.
            this.DialogResult = true;
        }
    }
}
