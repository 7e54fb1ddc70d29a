/*
 * A dialog for viewing and changing two on/off options held by an IConfigManager. On load it runs
 * GMod's shared load step, closing at once if that fails, and otherwise fills each check box from
 * its stored setting through OptionWindowHelper. The Save button, or F2, compares each box with
 * its Tag, writes both settings when either differs, and sets DialogResult to true. Closing
 * without a save asks for confirmation while changes are pending.
 */
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System.Windows;
using System.Windows.Input;
using Fenvonix.BaseClasses;
using Fenvonix.Properties;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// StockCheckOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StockCheckOptionWindow : Window
    {
        private OptionWindowHelper m_helper;
        private IConfigManager m_cfgForm;

        //-----------------------------------------------------------
        public StockCheckOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            // The helper and this window use the same config manager, so loading and saving go to
            // one store.
            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        //-----------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }
            InitControls();
        }

        //-----------------------------------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A null Tag means the settings were never loaded, for example after a failed load
            // step. Skipping IsChanged then avoids casting null to bool. After a save,
            // DialogResult is true, so no prompt is shown.
            if (DialogResult != true && chkSaveDiffAll.Tag != null)
            {
                if (IsChanged())
                    if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE) == MessageBoxResult.No)
                    {
                        // Cancelling keeps the window open and also skips WindowClosingCommon.
                        e.Cancel = true;
                        return;
                    }
            }
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        //-----------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 triggers a save; Shift+F2, Ctrl+F2 and similar keys pass through.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        //-----------------------------------------------------------
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            if (!SaveSettings()) return;

            FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, this.Owner);
            // On a window shown with ShowDialog, setting DialogResult closes it, and
            // Window_Closing then skips the unsaved-changes prompt.
            DialogResult = true;
        }

        //-----------------------------------------------------------
        private bool InitControls()
        {
            LoadSettings();

            return true;
        }

        //-----------------------------------------------------------
        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkBuyPriceView, "실사재고_최종매입가_보기", false, m_cfgForm);
            m_helper.LoadSettingCheckBox(chkSaveDiffAll, "실사재고_오차맞춤_전체선택", false, m_cfgForm);
        }

        //-----------------------------------------------------------
        private bool IsChanged()
        {
            // Tag is treated as the loaded value. A null IsChecked counts as unchecked.
            if ((bool)chkBuyPriceView.Tag != (chkBuyPriceView.IsChecked == true)) return true;
            if ((bool)chkSaveDiffAll.Tag != (chkSaveDiffAll.IsChecked == true)) return true;

            return false;
        }

        //-----------------------------------------------------------
        private bool IsValid()
        {
            return true;
        }

        //-----------------------------------------------------------
        private bool SaveSettings()
        {
            if (!IsValid()) return false;

            // These keys must match the ones in LoadSettings, or saved values will not be read
            // back.
            m_helper.SaveSettingCheckBox(chkBuyPriceView, "실사재고_최종매입가_보기", m_cfgForm);
            m_helper.SaveSettingCheckBox(chkSaveDiffAll, "실사재고_오차맞춤_전체선택", m_cfgForm);

            return true;
        }

        private void chkSaveDiffAll_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#21446");
        }
    }
}
