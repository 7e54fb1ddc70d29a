/*
 * Edits the search options of the credit card lookup form and persists them in the form's
 * IConfigManager through OptionWindowHelper. LoadSettings fills each control. IsChanged compares
 * the controls with the values held in their Tag properties, and btnSave_Click, also reached with
 * F2, saves only when something differs. Closing without a true DialogResult while changes are
 * pending asks for confirmation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MjWpfForms;
using ZalneVia;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// CreditCardFindOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CreditCardFindOptionWindow : Window
    {
        /// <summary>
        /// Holds searchLimitBox's checked state and value as captured right after loading, kept in
        /// its Tag so IsChanged can detect edits.
        /// </summary>
        private class searchLimitBoxTag
        {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
        }

        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;
        public CreditCardFindOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            InitControls();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Checking chkCheckSpace.Tag first keeps IsChanged, which casts every control's Tag,
            // from running when Window_Loaded closed the window before LoadSettings ran.
            if(this.DialogResult != true && chkCheckSpace.Tag != null)
            {
                if(IsChanged())
                {
                    if(MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                Modules.ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            if(!SaveSettings())
            {
                return;
            }

            // The confirmation floats over the owner for 1000 ms because setting DialogResult
            // closes this window right away; with DialogResult true, Window_Closing skips the
            // unsaved-changes prompt.
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            this.DialogResult = true;
        }

        bool InitControls()
        {
            LoadSettings();

            return true;
        }

        private void LoadSettings()
        {
            //필드 커서 위치
            List<KeyValuePair<int, string>> addSearchComboItems = new List<KeyValuePair<int, string>>();

            // The stored 기본커서위치 value, default "0", is an index into this list, whose only entry
            // is the search box.
            addSearchComboItems.Add(new KeyValuePair<int, string>(0, "검색창"));

            cmbAddSearch.ItemsSource = addSearchComboItems;

            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false);
            // The combo box can be used only while the cursor option is checked;
            // chkAddSearch_Click keeps the two matched after loading.
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;

            // 검색건수 제한
            searchLimitBox.Setting(m_cfgForm);
            searchLimitBox.Tag = new searchLimitBoxTag
            {
                bIsChecked = searchLimitBox.IsChecked,
                iValue = searchLimitBox.Value
            };

            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시", false);
        }

        private bool IsChanged()
        {
            if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked)
            {
                return true;
            }

            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex)
            {
                return true;
            }

            searchLimitBoxTag tag = (searchLimitBoxTag)searchLimitBox.Tag;
            if(tag.bIsChecked != searchLimitBox.IsChecked)
            {
                return true;
            }
            if(tag.iValue != searchLimitBox.Value)
            {
                return true;
            }

            if((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked)
            {
                return true;
            }

            return false;
        }

        private bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// IsValid accepts every state, so saving writes the cursor-use flag, the cursor position
        /// index and the ignore-spaces flag under the same keys LoadSettings reads.
        /// </summary>
        private bool SaveSettings()
        {
            if(!IsValid())
            {
                return false;
            }

            m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");

            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시");

            return true;
        }

        private void chkAddSearch_Click(object sender, RoutedEventArgs e)
        {
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
        }
    }
}
