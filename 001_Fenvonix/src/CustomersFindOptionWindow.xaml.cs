/*
 * Shows and saves the customer-search options: whether and where the cursor starts, a result-limit
 * box, ignoring spaces, and excluding customers without transactions over a chosen period.
 * LoadSettings fills the controls through OptionWindowHelper, and IsChanged expects each control's
 * Tag to then hold its loaded value, comparing current values against those Tags. Saving, by
 * button or F2, writes the settings back and closes the window with DialogResult true. Closing any
 * other way with pending changes asks for confirmation first.
 */
using ZalneVia;
using ZalneVia.DB;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix {
    public partial class CustomersFindOptionWindow : Window {

        private BaseClasses.OptionWindowHelper m_helper;
        private IConfigManager m_cfgForm;

        public CustomersFindOptionWindow(IConfigManager _cfgForm) {
            InitializeComponent();
            m_helper = new BaseClasses.OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        #region Window이벤트
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // If the common load step fails, the window closes before InitControls runs, so the
            // controls' Tags are never filled.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { Close(); return; }
            InitControls();
        }

            

        private void Window_Closing(object sender, CancelEventArgs e) {
            // The null Tag check skips the prompt when loading never ran, because IsChanged casts
            // Tags that would then be null. A successful save sets DialogResult true and skips the
            // prompt as well.
            if (DialogResult != true && cmbSearchExcept.Tag != null) {
                if (IsChanged()) {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No) {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // This runs on every close that is not cancelled above.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            // F2 without modifiers acts as a click on the save button.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {
                Modules.ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }
        #endregion

        #region 이벤트 처리
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            // With nothing changed, the save is refused with a message instead of rewriting equal
            // values.
            if (!IsChanged()) {
                MsgBox.ShowInformation("수정된 내용이 없습니다."); return;
            }
            if (!SaveSettings()) return;

            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false);
            // Setting DialogResult closes the dialog, and Window_Closing then skips its
            // unsaved-changes prompt.
            DialogResult = true;
        }
        #endregion

        #region InitControls
        private bool InitControls() {
            pnlSearchExcept.Visibility = Visibility.Collapsed;   // 무거래업체제외검색
            LoadSettings();
            return true;
        }

        private void LoadSettings() {
            // The list holds a single entry, so index 0 is the only cursor position that can be
            // chosen.
            List<KeyValuePair<int, string>> list_cb = new List<KeyValuePair<int, string>>();
            list_cb.Add(new KeyValuePair<int, string>(0, "검색창"));
            cmbAddSearch.ItemsSource = list_cb;
            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부");
            // The position combo is usable only while its checkbox is ticked; chkAddSearch_Click
            // keeps the two in step afterwards.
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;

            searchLimitBox.Setting(m_cfgForm);
            // The limit box gets a snapshot Tag built here so that IsChanged can compare both its
            // checked state and its value against the loaded ones.
            searchLimitBox.Tag = new searchLimitBoxTag() {
                                                    bIsChecked = searchLimitBox.IsChecked,
                                                    iValue = searchLimitBox.Value
                                                  };

            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시");
            m_helper.LoadSettingCheckBox(chkSearchExcept, "무거래업체검색제외");
            m_helper.LoadSettingComboBoxIndex(cmbSearchExcept, "무거래업체검색제외_기간", "0");

            pnlUseCustCateCode.Visibility = Visibility.Collapsed;   // 업체구분으로 검색
        }
        #endregion

        #region IsChanged
        private bool IsChanged() {
            // Any single difference from the loaded Tag values counts as a change; checks stop at
            // the first one found.
            if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked) return true;
            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex) return true;

            searchLimitBoxTag t = (searchLimitBoxTag)searchLimitBox.Tag;
            if (t.bIsChecked != searchLimitBox.IsChecked) return true;
            if (t.iValue != searchLimitBox.Value) return true;

            if ((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked) return true;
            if ((bool)chkSearchExcept.Tag != chkSearchExcept.IsChecked) return true;
            if ((int)cmbSearchExcept.Tag != cmbSearchExcept.SelectedIndex) return true;

            return false;
        }

        /// <summary>
        /// Holds the limit box's loaded checked state and value for IsChanged.
        /// </summary>
        private class searchLimitBoxTag {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
        }
        #endregion

        #region IsValid
        private bool IsValid() {
            // Always returns true, so SaveSettings never stops at validation.
            return true;
        }
        #endregion

        #region SaveSettings
        private bool SaveSettings() {
            if (!IsValid()) return false;

            m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시");
            m_helper.SaveSettingCheckBox(chkSearchExcept, "무거래업체검색제외");
            m_helper.SaveSettingComboBoxIndex(cmbSearchExcept, "무거래업체검색제외_기간");

            return true;
        }
        #endregion

        private void chkAddSearch_Click(object sender, RoutedEventArgs e) {
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
        }
    }
}
