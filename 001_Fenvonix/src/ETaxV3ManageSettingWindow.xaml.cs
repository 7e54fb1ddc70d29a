/*
 * Edits a single option, whether to turn off automatic lookup at login, through a helper built on
 * the caller's form config. On load, the window first passes the common load check, then reads the
 * option into the checkbox. Saving, by button or by F2, is refused when nothing changed. Otherwise
 * the helper writes the checkbox value and the window closes with a true DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using ZalneVia;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using Fenvonix.Properties;

using Newtonsoft.Json.Linq;


namespace Fenvonix
{
    /// <summary>
    /// 전자세금계산서관리 -> 설정 창
    /// </summary>
    public partial class ETaxV3ManageSettingWindow : Window
    {
        private OptionWindowHelper m_helper;
        private IConfigManager m_cfgForm;

        public ETaxV3ManageSettingWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);

            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            LoadSettings();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only when no modifier is held. Marking the key handled stops it from
            // reaching other controls.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open when nothing changed or the save fails. Only a successful save
            // shows the message on the owner and closes the dialog.
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            if (!SaveSettings())
                return;

            FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, this.Owner); //  저장되었습니다.
            this.DialogResult = true;
        }

        #region 로드 및 저장

        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkLoginDisableQuery, ConfigConst.국세청_전자세금계산서_로그인_자동조회_사용안함);
        }

        private bool IsChanged()
        {
            // This expects Tag to hold the loaded value as a bool, or the cast throws. A null
            // IsChecked from a three-state box differs from either bool, so it counts as changed.
            if ((bool)chkLoginDisableQuery.Tag != chkLoginDisableQuery.IsChecked)
                return true;

            return false;

        }

        private bool IsValid()
        {
            // Returns true without any checks, so SaveSettings always goes on to write.
            return true;
        }

        private bool SaveSettings()
        {
            if (!IsValid())
                return false;

            m_helper.SaveSettingCheckBox(chkLoginDisableQuery, ConfigConst.국세청_전자세금계산서_로그인_자동조회_사용안함);

            return true;
        }

        #endregion



    }
}
