using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix
{
    public partial class SaleFindOptionWindow : Window
    {
        private OptionWindowHelper m_helper;
        private IConfigManager m_cfgForm;
        private BizMode m_bizMode;
        /// <summary>
        /// Takes the config manager and the business mode. BUY replaces the window title, and SALE
        /// keeps the title set in XAML. Any other mode shows a developer message, but construction
        /// still continues.
        /// </summary>
        public SaleFindOptionWindow(IConfigManager _cfgForm, BizMode _bizMode)
        {
            InitializeComponent();
            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
            m_bizMode = _bizMode;

            switch (m_bizMode)
            {
                case BizMode.BUY: this.Title = "매입전표 검색 환경설정"; break;
                case BizMode.SALE: break;
                default: MessageBox.Show("[개발자] 거래구분 인수가 잘못되었습니다."); break;
            }
        }

        private Boolean InitControls()
        {
            // The combo's items must be set before LoadSettings, which selects a stored value from
            // them.
            cmbTermDefault1.ItemsSource = GVar.TermSettingItems;

            LoadSettings();
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before InitControls runs, so the
            // settings are never loaded.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close(); return;
            }

            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The null check on chkAddSearch.Tag skips the unsaved-changes prompt when closing
            // before LoadSettings ran (for example from Window_Loaded). Otherwise the casts in
            // IsChanged would be applied to null. A DialogResult of true means a save just
            // succeeded, so no prompt is needed.
            if (this.DialogResult != true && chkAddSearch.Tag != null && IsChanged())
            {
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                {
                    e.Cancel = true; return;
                }
            }
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Plain F2 with no modifiers goes through the Save button's click, so the keyboard
            // path and the button path run the same check-and-save logic.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true; return;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다."); return;
            }
            if (!SaveSettings())
            {
                return;
            }
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // Setting DialogResult to true lets Window_Closing skip the unsaved-changes prompt.
            this.DialogResult = true;
        }

        #region Method
        private void LoadSettings()
        {
            m_helper.LoadSettingComboBox(cmbTermDefault1, "기본검색기간1", TermSettingType.TODAY.ToString("D"));
            m_helper.LoadSettingCheckBox(chkKeepLastDate, "최종검색일유지", false);
            m_helper.LoadSettingComboBoxIndex(cmbOrderBY, "정렬", "1");
            // The selected index is stored, not the text. The order of these entries therefore
            // fixes what each saved index means: index 3 is the fourth entry. Reordering them
            // would change the meaning of indexes that are already saved.
            List<KeyValuePair<Int32, String>> vendor = new List<KeyValuePair<int, string>>();
            vendor.Add(new KeyValuePair<Int32, String>(0, "거래처"));
            vendor.Add(new KeyValuePair<Int32, String>(1, "전표비고"));
            vendor.Add(new KeyValuePair<Int32, String>(2, "내역비고"));
            vendor.Add(new KeyValuePair<Int32, String>(3, "거래번호"));
            vendor.Add(new KeyValuePair<Int32, String>(4, "주담당자"));
            cmbAddSearch.ItemsSource = vendor;
            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false);
            // The combo is enabled only while the checkbox is ticked. chkAddSearch_Click keeps the
            // two in step after loading.
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
        }

        /// <summary>
        /// 수정된 내용이 있는지 검사
        /// </summary>
        private Boolean IsChanged()
        {
            // Each Tag holds the baseline value, and the current selection is compared against it.
            // Any single difference counts as a change.
            if (cmbTermDefault1.Tag != cmbTermDefault1.SelectedValue) return true;
            if ((Boolean)chkKeepLastDate.Tag != chkKeepLastDate.IsChecked) return true;
            if ((int)cmbOrderBY.Tag != cmbOrderBY.SelectedIndex) return true;
            if ((Boolean)chkAddSearch.Tag != chkAddSearch.IsChecked) return true;
            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex) return true;

            return false;
        }

        private Boolean IsValid()
        {
            return true;
        }

        private Boolean SaveSettings()
        {
            if (!IsValid()) return false;

            // Each key must match the key used for the same control in LoadSettings, or a saved
            // value would not be read back.
            m_helper.SaveSettingComboBox(cmbTermDefault1, "기본검색기간1");
            m_helper.SaveSettingCheckBox(chkKeepLastDate, "최종검색일유지");
            m_helper.SaveSettingComboBoxIndex(cmbOrderBY, "정렬");
            m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            return true;
        }
        #endregion

        private void chkAddSearch_Click(object sender, RoutedEventArgs e)
        {
            // The Click handler re-syncs the combo's enabled state every time the user toggles the
            // checkbox.
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
        }
    }
}
