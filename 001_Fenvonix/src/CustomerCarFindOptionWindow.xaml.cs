/*
 * Edits the search options that the customer-car find window reads from the given config manager:
 * whether the default cursor is used and where it goes, the search limit, and whether spaces are
 * ignored when searching. When the window loads, LoadSettings fills the controls and records each
 * starting value in that control's Tag. IsChanged compares the current values with those Tags, and
 * both the save button and the unsaved-changes prompt on closing depend on it. A successful save
 * closes the dialog with DialogResult true, which tells the caller to reapply the settings.
 */
using ZalneVia;
using MjWpfForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MjWpfControls;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// CustomerCarFindOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerCarFindOptionWindow : Window
    {
        /// <summary>
        /// Built over the same config manager that is kept in m_cfgForm.
        /// </summary>
        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;

        //본 폼의 member변수와 method를 모두 사용할 수 있다.
        public CustomerCarFindOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();
            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //창관리 자료 읽기(창크기,최대/최소)
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                // When loading the shared window state fails, the window closes before any control
                // is filled, so every Tag is still null.
                Close();
                return;
            }
            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // chkCheckSpace.Tag is set last in LoadSettings, so a null Tag means loading never
            // finished and IsChanged, which casts the Tags, must not run. A DialogResult of true
            // means the data has already been saved.
            if (DialogResult != true && chkCheckSpace.Tag != null) //IsChanged()를 먼저 체크하면 취소버튼 클릭해도 체크한다.
            {
                //수정된 내용이 있으면
                if (IsChanged())
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            //창관리 자료 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // F2 with no modifier keys acts as the save button.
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

            if (!SaveSettings())
            {
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            // Setting DialogResult closes the dialog, and Window_Closing then skips the
            // unsaved-changes prompt.
            DialogResult = true;
        }

        //-----------------------------------------------------
        // 일반 메소드
        //-----------------------------------------------------

        //컨트롤을 초기화한다
        private bool InitControls()
        {
            LoadSettings();
            return true;
        }

        //자료를 설정으로 부터 읽는다
        private void LoadSettings()
        {
            //콤보박스를 채우고 설정자료를 표시한다
            List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();
            // There is only one cursor target, index 0, the search box. The find window puts focus
            // there only when the option is on and this index is stored.
            items.Add(new KeyValuePair<int, string>(0, "검색창"));
            cmbAddSearch.ItemsSource = items;

            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false);

            // The position combo can be used only while the default-cursor option is checked;
            // chkAddSearch_Click keeps the two in step.
            cmbAddSearch.IsEnabled = (bool)chkAddSearch.IsChecked;

            //searchLimitBox
            searchLimitBox.Setting(m_cfgForm);
            // The search limit box loads its own settings, so its starting checked state and value
            // are saved here for IsChanged to compare.
            searchLimitBoxTag x = new searchLimitBoxTag();
            x.bIsChecked = searchLimitBox.IsChecked;
            x.iValue = searchLimitBox.Value;
            searchLimitBox.Tag = x;

            //검색시 공백 무시
            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시", false);
        }

        //자료가 수정되었는지 체크
        private bool IsChanged()
        {
            //기본커서사용여부
            if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked)
                return true;

            //기본 커서 위치
            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex)
                return true;

            //searchLimit
            searchLimitBoxTag x = (searchLimitBoxTag)searchLimitBox.Tag;
            // A change to either field of the snapshot counts as a change.
            if (x.bIsChecked != searchLimitBox.IsChecked)
                return true;

            if (x.iValue != searchLimitBox.Value)
                return true;

            //검색시 공백 무시
            if ((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked)
                return true;

            // This point is reached only when every control still matches its starting value.
            return false;
        }

        private bool IsValid()
        {
            return true;
        }

        //화면 자료를 변수에 저장한다
        private bool SaveSettings()
        {
            if (!IsValid())
                return false;

            m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            //검색시 공백 무시
            m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시");

            return true;
        }

        //-----------------------------------------------------
        // 이벤트 처리
        //-----------------------------------------------------
        private void chkAddSearch_Click(object sender, RoutedEventArgs e)
        {
            cmbAddSearch.IsEnabled = (bool)chkAddSearch.IsChecked;
        }

        /// <summary>
        /// Stores the search limit box's values at load time. iValue is a decimal so that it
        /// compares directly with the box's Value.
        /// </summary>
        private class searchLimitBoxTag
        {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
        }
    }
}
