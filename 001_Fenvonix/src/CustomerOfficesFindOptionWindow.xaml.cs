/*
 * Edits the options of the customer-office find window and writes them to the IConfigManager that
 * the find window also reads. LoadSettings fills the controls from that store and keeps a loaded
 * value in each control's Tag, with a searchLimitBoxTag snapshot for searchLimitBox. IsChanged
 * compares those Tags with the current values, and both the save button and the closing prompt
 * depend on it. Saving sets DialogResult to true, which closes the window and tells the caller to
 * reapply the settings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace Fenvonix
{
    /// <summary>
    /// CustomerOfficesFindOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerOfficesFindOptionWindow : Window
    {
        private Fenvonix.BaseClasses.OptionWindowHelper m_helper;
        private ZalneVia.IConfigManager m_cfgForm;

        /// <summary>
        /// The same config store goes to the helper and is kept in m_cfgForm, so the helper's loads
        /// and saves and the common load and close handling all work on one store.
        /// </summary>
        public CustomerOfficesFindOptionWindow(ZalneVia.IConfigManager _cfgForm)
        {
            this.InitializeComponent();
            m_helper = new BaseClasses.OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if ( GMod.WindowLoadedCommon(this, m_cfgForm) == false )
            {
                this.Close();
                return;
            }
            InitControls();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // chkCheckSpace is the last control LoadSettings fills, so a non-null Tag there means
            // loading finished and IsChanged can cast every Tag. A save sets DialogResult to true
            // first, so closing after a save asks nothing.
            if ( DialogResult != true && chkCheckSpace.Tag != null && IsChanged() )
            {
                if ( ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No )
                {
                    e.Cancel = true;
                    return;
                }
            }
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only a bare F2 saves. PerformClick goes through btnSave, so the same IsChanged and
            // SaveSettings path runs as for a mouse click.
            if (e.Key == System.Windows.Input.Key.F2 && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
            {
                Modules.ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 저장 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if ( IsChanged() == false )
            {
                ZalneVia.MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }
            if ( SaveSettings() == false )
            {
                return;
            }

            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // Setting DialogResult closes the dialog and makes ShowDialog return true to the find
            // window.
            DialogResult = true;
        }

        private bool InitControls()
        {
            LoadSettings();

            return true;
        }

        private void LoadSettings()
        {
            // The only choice, index 0, is the one for which the find window puts the cursor in
            // its search box.
            var items = new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>( 0, "검색창" ),
            };
            this.cmbAddSearch.ItemsSource = items;

            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false);
            // The combo box is usable only while the default-cursor check box is ticked, and
            // chkAddSearch_Click keeps this in step afterwards.
            this.cmbAddSearch.IsEnabled = this.chkAddSearch.IsChecked.Value;

            searchLimitBox.Setting(m_cfgForm);
            // Snapshot of the limit box right after Setting applies the stored values, so
            // IsChanged can tell later edits apart.
            searchLimitBox.Tag = new searchLimitBoxTag() { bIsChecked = searchLimitBox.IsChecked, iValue = searchLimitBox.Value };
            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시", false);
        }

        class searchLimitBoxTag
        {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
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
            if (tag.bIsChecked != searchLimitBox.IsChecked)
            {
                return true;
            }
            if (tag.iValue != searchLimitBox.Value)
            {
                return true;
            }

            if ( (bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 입력된 값이 올바른지 검사한다
        /// </summary>
        /// <returns>true=올바름, false=올바르지 않음</returns>
        private bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// 입력된 값을 저장한다
        /// </summary>
        /// <returns>true=성공, false=실패</returns>
        private bool SaveSettings()
        {
            if (IsValid() == false)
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
            this.cmbAddSearch.IsEnabled = this.chkAddSearch.IsChecked.Value;
        }
    }
}
