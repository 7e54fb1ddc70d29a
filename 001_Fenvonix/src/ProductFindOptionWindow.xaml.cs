/*
 * Edits the part-search options in a dialog backed by a configuration store. The constructor wraps
 * the form's config, and optionally a parent config, in helpers. On load, the helpers fill the
 * combo boxes and check boxes from saved values. IsChanged compares each control with the value
 * held in its Tag, and that comparison drives both the save button and the unsaved-changes prompt
 * on closing. Saving writes each control back through the helpers and sets DialogResult, which
 * ends the dialog.
 */
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class ProductFindOptionWindow : Window
    {
        BaseClasses.OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;

        /// <summary>
        /// Stays null when no parent config is passed. Every use below is behind a null check on
        /// m_cfgForm_Parent.
        /// </summary>
        BaseClasses.OptionWindowHelper m_helper_Parent;
        IConfigManager m_cfgForm_Parent;

        /// <summary>
        /// The parent config is optional. When given, it becomes the store for the zero-stock
        /// option only; every other option still uses the form's own config.
        /// </summary>
        public ProductFindOptionWindow(IConfigManager _cfgForm, IConfigManager _cfgForm_Parent = null)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);

            m_cfgForm = _cfgForm;

            m_cfgForm_Parent = _cfgForm_Parent;

            if (m_cfgForm_Parent != null)
            {
                m_helper_Parent = new OptionWindowHelper(m_cfgForm_Parent);
            }
        }

        // ------------------------------------------------------------------------------------------
        #region ...Each Event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before InitControls runs, so
            // searchLimitBox.Tag is never set.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();

                return;
            }

            InitControls();
        }

        /// <summary>
        /// 창이 닫힐 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A DialogResult of true means the save already succeeded, so no prompt appears. A
            // null searchLimitBox.Tag means settings were never loaded, and the short-circuit
            // keeps IsChanged from casting null Tags. Answering No cancels the close and also
            // skips storing the window position.
            if (DialogResult != true && searchLimitBox.Tag != null && IsChanged() == true && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            // 현재 창의 위치와 크기를 설정에 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// 키 다운 이벤트 발생 시
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 counts, so Shift+F2 or Ctrl+F2 pass through. PerformClick goes
            // through btnSave_Click, so the no-change and save checks still apply.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 저장 버튼을 클릭할 경우
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving with nothing changed just informs the user and leaves the window open.
            if (IsChanged() == false)
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            if (SaveSettings() == false)
            {
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", Owner, false, 1000);

            // Setting DialogResult closes the dialog, and Window_Closing then skips the
            // unsaved-changes prompt.
            DialogResult = true;
        }

        #endregion

        // ------------------------------------------------------------------------------------------
        #region ...User Function

        /// <summary>
        /// 화면의 각종 컨트롤들을 초기화합니다.
        /// </summary>
        private bool InitControls()
        {
            LoadSettings();

            return true;
        }

        /// <summary>
        /// 저장된 검색 옵션을 불러옵니다.
        /// </summary>
        private void LoadSettings()
        {
            // -------------------
            // # 2차 검색 종류
            {
                // The key of each pair matches its position, so the index stored for the combo box
                // is also the item's key.
                List<KeyValuePair<int, string>> data = new List<KeyValuePair<int, string>>();
                data.Add(new KeyValuePair<int, string>(0, "부품명"));
                data.Add(new KeyValuePair<int, string>(1, "규격"));
                data.Add(new KeyValuePair<int, string>(2, "비고"));
                data.Add(new KeyValuePair<int, string>(3, "적재위치"));
                data.Add(new KeyValuePair<int, string>(4, "수량필드"));
                data.Add(new KeyValuePair<int, string>(5, "부품분류명"));
                cmbAddSearch.ItemsSource = data;

                // The stored value is an index into the list above. The default "0" selects the
                // first entry when nothing is saved yet.
                m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "2차검색종류", "0");
                m_helper.LoadSettingCheckBox(chkAddSearch, "2차검색여부", false);
                // The search-type box is usable only while the second-search check box is ticked;
                // chkAddSearch_Click keeps this in sync afterwards.
                cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;

                searchLimitBox.Setting(m_cfgForm);
                // Snapshots the limit box right after it loads. IsChanged compares both fields
                // against this, and Window_Closing uses its presence to tell that loading
                // finished.
                searchLimitBox.Tag = new searchLimitBoxTag { bIsChecked = searchLimitBox.IsChecked, iValue = searchLimitBox.Value };
            }
            // --------------------
            // # 재고 0인 경우 제외
            {
                bool bValue;
                // With a parent config, the form's own stored value (false if absent) becomes the
                // default passed to the parent helper. For example, own value "True" with no
                // parent entry loads the box checked.
                if (m_cfgForm_Parent != null)
                {
                    bValue = bool.Parse(m_cfgForm.GetValue("재고0제외", false.ToString()));
                    m_helper_Parent.LoadSettingCheckBox(chkViewZero, "재고0제외", bValue);
                }
                else
                {
                    m_helper.LoadSettingCheckBox(chkViewZero, "재고0제외", false);
                }
            }
            // -------------
            // # ♥. 동일 거래속성 내 정렬

            List<KeyValuePair<int, string>> dataZ = new List<KeyValuePair<int, string>>();
            dataZ.Add(new KeyValuePair<int, string>(0, "처리시간순"));
            dataZ.Add(new KeyValuePair<int, string>(1, "처리시간역순"));
            cmbinnertradesort2.ItemsSource = dataZ;
            m_helper.LoadSettingComboBoxIndex(cmbinnertradesort2, "그리드_동일내거래정렬순서", "0");

            // -------------
            // # 부품검색결과정렬순서
            {
                List<KeyValuePair<int, string>> data = new List<KeyValuePair<int, string>>();
                data.Add(new KeyValuePair<int, string>(0, "체크 순서순"));
                data.Add(new KeyValuePair<int, string>(1, "코드순"));
                data.Add(new KeyValuePair<int, string>(2, "부품명순"));
                cmbSearchSort.ItemsSource = data;
                m_helper.LoadSettingComboBoxIndex(cmbSearchSort, "부품등록순서", "0");
            }

            // ------------
            // # 부품검색시공백무시
            m_helper.LoadSettingCheckBox(chkCheckSpace, "부품검색시공백무시", false);

            // ------------
            // # 엔터시 다음행 이동
            m_helper.LoadSettingCheckBox(chkNextRow, "엔터입력시다음행이동", false);
        }

        /// <summary>
        /// Holds the loaded check state and value of the limit box, since one Tag must carry both.
        /// </summary>
        private class searchLimitBoxTag
        {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
        }

        /// <summary>
        /// 설정이 변경되었는지 확인합니다.
        /// </summary>
        /// <returns></returns>
        private bool IsChanged()
        {
            // 2차 검색사용여부
            if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked) return true;
            // 2차 검색종류
            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex) return true;
            // 부품검색조회순서
            if ((int)cmbSearchSort.Tag != cmbSearchSort.SelectedIndex) return true;
            // 2차 검색 상한
            {
                // IsChanged only runs from Window_Closing (after the null check) or from
                // btnSave_Click, which runs only when the window is open and loaded.
                searchLimitBoxTag bc = (searchLimitBoxTag)searchLimitBox.Tag;
                if (bc.bIsChecked != searchLimitBox.IsChecked) return true;
                if (bc.iValue != searchLimitBox.Value) return true;
            }
            // 재고0 제외
            if ((bool)chkViewZero.Tag != chkViewZero.IsChecked) return true;
            // 부품검색시공백무시
            if ((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked) return true;
            // ♥. 동일 거래내역 속성 2차정렬방식
            if ((int)cmbinnertradesort2.Tag != cmbinnertradesort2.SelectedIndex) return true;
            // 엔터시 다음행 이동
            if ((bool)chkNextRow.Tag != chkNextRow.IsChecked) return true;

            return false;
        }

        /// <summary>
        /// SaveSettings aborts without writing anything when this returns false.
        /// </summary>
        private bool IsValid()
        {
            return true;
        }

        private bool SaveSettings()
        {
            if (IsValid() == false)
            {
                return false;
            }

            // 2차 검색사용여부
            m_helper.SaveSettingCheckBox(chkAddSearch, "2차검색여부");
            // 2차 검색종류
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "2차검색종류");

            // 재고0 제외
            if (m_cfgForm_Parent != null)
            {
                // With a parent config, the zero-stock option is written only there. This matches
                // where LoadSettings reads it from first.
                m_helper_Parent.SaveSettingCheckBox(chkViewZero, "재고0제외");
            }
            else
            {
                m_helper.SaveSettingCheckBox(chkViewZero, "재고0제외");
            }

            // 부품검색조회순서
            m_helper.SaveSettingComboBoxIndex(cmbSearchSort, "부품등록순서");

            // 부품검색시공백무시
            m_helper.SaveSettingCheckBox(chkCheckSpace, "부품검색시공백무시");

            // ♥. 동일 거래내역 속성 2차정렬방식
            m_helper.SaveSettingComboBoxIndex(cmbinnertradesort2, "그리드_동일내거래정렬순서");

            // 엔터시 다음행 이동
            m_helper.SaveSettingCheckBox(chkNextRow, "엔터입력시다음행이동");

            // Reaching here lets btnSave_Click show the saved message and set DialogResult.
            return true;
        }

        #endregion




        #region ...Each Event

        /// <summary>
        /// Runs on user clicks, so the enabled state follows the check box after the initial load.
        /// </summary>
        private void chkAddSearch_Click(object sender, RoutedEventArgs e)
        {
            cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
        }

        /// <summary>
        /// Shows a fixed help text about matching all space-separated search words.
        /// </summary>
        private void btnBizMode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("띄어쓰기로 구분된 검색어가 모두 포함된 검색결과를 보여주는 기능입니다.", "확인");
        }

        /// <summary>
        /// Shows a fixed help text about which parts are listed regardless of the
        /// representative-part setting.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("쇼핑몰 관리안함 부품의 경우, 대표부품 여부와 관계없이 조회됩니다.", "");
        }

        private void btnNextRow_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute hands the address to the system's default handler, normally the
            // browser, instead of starting it as an executable.
            Process.Start(new ProcessStartInfo("http://guide.example/manage/guide_view.php?code=81") { UseShellExecute = true });
        }


        #endregion


    }
}
