/*
 * Lets the user edit one scheduling setting: a checkbox that switches the option on or off, and a
 * combo box with three keyed choices that is enabled only while the box is checked. On load, both
 * controls are filled from stored settings through OptionWindowHelper. Save, by button or F2,
 * writes them back only when IsChanged finds a difference. Closing without saving asks for
 * confirmation while changes are pending.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using Fenvonix.Properties;

namespace Fenvonix {
    public partial class ScheduleOptionWindow : Window {

        /// <summary>
        /// Built from the same config manager and used to read and write each control under its
        /// setting key.
        /// </summary>
        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;

        public ScheduleOptionWindow(IConfigManager _cfgForm) {
            InitializeComponent();
            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // If the shared load check fails, the window closes before any control is set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
                this.Close();
                return;
            }

            InitControls();

            this.Title += "(직원별설정)";
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            // A true DialogResult means a save has just finished, so the unsaved-changes prompt is
            // skipped; answering No keeps the window open.
            if (this.DialogResult != true && IsChanged()) {
                if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE) == MessageBoxResult.No) {
                    e.Cancel = true;
                    return;
                }
            }
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Only a bare F2 triggers Save; F2 with Ctrl, Shift or Alt held passes through.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (!IsChanged()) {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }
            if (!SaveSettings()) {
                return;
            }
            FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, this.Owner, false);
            // On a window shown as a modal dialog, setting DialogResult closes it, and
            // Window_Closing then skips the prompt.
            this.DialogResult = true;
        }

        private bool InitControls() {
            // Key is the value that is stored (0, 1 or 2); Value is the text shown in the list.
            var dcItemSource = new List<KeyValuePair<int, String>>();
            dcItemSource.Add(new KeyValuePair<int, String>(0, "전체공용"));
            dcItemSource.Add(new KeyValuePair<int, String>(1, "사업장용"));
            dcItemSource.Add(new KeyValuePair<int, String>(2, "개인용"));
            cmbDefaultCharge.ItemsSource = dcItemSource;
            cmbDefaultCharge.DisplayMemberPath = "Value";
            cmbDefaultCharge.SelectedValuePath = "Key";

            LoadSettings();
            return true;
        }

        private void LoadSettings() {
            m_helper.LoadSettingCheckBox(chkEnableDefaultCharge, "스케줄관리_기본용도구분사용");
            // Passes "0" as the default for this key.
            m_helper.LoadSettingComboBox(cmbDefaultCharge, "스케줄관리_기본용도구분", "0");

            // Matches the combo's enabled state to the loaded checkbox, so an unchecked option
            // starts with a disabled combo.
            cmbDefaultCharge.IsEnabled = (chkEnableDefaultCharge.IsChecked == true);
        }

        private bool IsChanged() {
            // A null Tag leaves no baseline to compare with, so nothing is reported as changed.
            if (this.chkEnableDefaultCharge.Tag == null) {
                return false;
            }
            if ((bool)this.chkEnableDefaultCharge.Tag != this.chkEnableDefaultCharge.IsChecked) {
                return true;
            }
            if (this.cmbDefaultCharge.Tag != this.cmbDefaultCharge.SelectedValue) {
                return true;
            }
            return false;
        }

        private bool SaveSettings() {
            m_helper.SaveSettingCheckBox(chkEnableDefaultCharge, "스케줄관리_기본용도구분사용");
            m_helper.SaveSettingComboBox(cmbDefaultCharge, "스케줄관리_기본용도구분");

            return true;
        }

        /// <summary>
        /// Applies the same enable rule as LoadSettings on every click.
        /// </summary>
        private void chkEnableDefaultCharge_Click(object sender, RoutedEventArgs e) {
            cmbDefaultCharge.IsEnabled = (chkEnableDefaultCharge.IsChecked == true);
        }
    }
}
