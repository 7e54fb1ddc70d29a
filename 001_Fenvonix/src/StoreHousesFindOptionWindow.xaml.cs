/*
 * Lets the user edit the storehouse find window's saved search options and write them back to the
 * config it was given. On load, each control is filled from that config, and the search limit
 * box's loaded state is snapshotted into its Tag. IsChanged compares every control with the value
 * held in its Tag. Saving, by the Save button or F2, runs only when something differs, and it ends
 * by setting DialogResult to true. Closing any other way with changes asks the user first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using DevExpress.Xpf.Core;

namespace Fenvonix
{
    /// <summary>
    /// StoreHousesFindOptionWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StoreHousesFindOptionWindow :Window
    {
        /// <summary>
        /// Built over the same config as m_cfgForm, so the load and save calls below act on the
        /// settings that the find window reads.
        /// </summary>
        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;

        public StoreHousesFindOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();
            this.m_helper = new OptionWindowHelper(_cfgForm);
            this.m_cfgForm = _cfgForm;
        }

        #region form events
        //==========================================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //윈도우뜨기전 공통공가
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                // The common load step failed, so the window closes before any control is filled;
                // Window_Closing still runs but skips the change check while the Tags are unset.
                this.Close();
                return;
            }

            //----------------------------------------
            //창갱신
            //----------------------------------------
            if (InitControls() == false)
                return;
        }
        //--------------------------------------------------------
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A successful save sets DialogResult to true before the window closes, so no prompt
            // follows a save.
            if (this.DialogResult != true && searchLimitBox.Tag != null && IsChanged())
            {
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                {
                    // Answering No cancels the close and returns before the common closing step,
                    // so that step runs only once the window really closes.
                    e.Cancel = true;
                    return;
                }
            }

            //나갈때 하는 공통으로 실행
            GMod.WindowClosingCommon(this, m_cfgForm);
        }
        //--------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //F2: 저장
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // F2 without modifier keys is handed to btnSave and marked handled, so it passes
                // the same checks as a click.
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //변경된 내용이 없으면 알림
            if (IsChanged() == false)
            {
                // Nothing differs from the loaded values, so the window stays open and nothing is
                // written.
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }

            //자료 저장
            if (SaveSettings() == false)
                return;

            // The message is shown on the owner because setting DialogResult next closes this
            // dialog.
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);

            // Setting DialogResult on a window shown with ShowDialog closes it, and the caller
            // sees true and reapplies its search limit.
            this.DialogResult = true;
        }
        #endregion
        
        #region private methods
        //==========================================================
        /// <summary>
        /// controls의 초기값을 세팅한다.
        /// </summary>
        private bool InitControls()
        {
            //마지막 검색 조건 호출
            LoadSettings();
            return true;
        }
        /// <summary>
        /// 마지막 검색조건 호출
        /// </summary>
        private void LoadSettings()
        {
            //추가시 커서 찾기
            var lstData = new List<KeyValuePair<int, string>>();
            // The combo has a single entry with key 0. The find window moves focus to its search
            // box only when the stored position is 0.
            lstData.Add(new KeyValuePair<int, string>(0, "검색창"));
            cmbAddSearch.ItemsSource = lstData;
            m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            //추가 검색 사용여부
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부");
            // The position combo is usable only while its check box is ticked, and
            // chkAddSearch_Click keeps this in step afterwards.
            this.cmbAddSearch.IsEnabled = this.chkAddSearch.IsChecked.Value;

            //마지막검색갯수
            searchLimitBox.Setting(this.m_cfgForm);
            // The limit box is set up from the config directly, so its checked state and value
            // right after loading are kept here for IsChanged.
            searchLimitBox.Tag = new searchLimitBoxTag()
            {
                bIsChecked = searchLimitBox.IsChecked,
                iValue = searchLimitBox.Value,
            };

            //검색시공백무시
            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시");
        }
        /// <summary>
        /// 변경여부 확인
        /// </summary>
        /// <returns></returns>
        private bool IsChanged()
        {
            // Each Tag must already hold the loaded bool or int or the cast throws. Checking stops
            // at the first difference.
            var bIsChecked = (bool)chkAddSearch.Tag;
            if (bIsChecked != chkAddSearch.IsChecked)
                return true;
            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex)
                return true;

            // Both the checked state and the numeric value of the limit box are compared with the
            // snapshot from LoadSettings.
            var oInfoOfV = (searchLimitBoxTag)searchLimitBox.Tag;
            if (oInfoOfV.bIsChecked != searchLimitBox.IsChecked)
                return true;
            if (oInfoOfV.iValue != searchLimitBox.Value)
                return true;

            bIsChecked = (bool)chkCheckSpace.Tag;
            if (bIsChecked != chkCheckSpace.IsChecked)
                return true;

            return false;
        }
        /// <summary>
        /// 유효성 체크
        /// </summary>
        /// <returns></returns>
        private bool IsValid()
        {
            return true;
        }
        /// <summary>
        /// 검색 조건 저장
        /// </summary>
        /// <returns></returns>
        private bool SaveSettings()
        {
            //유효성 체크
            if (IsValid() == false)
                return false;

            //추가검색 사용여부
            m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");

            //추가검색 커서 찾기
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

            //검색시공백무시
            m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시");

            return true;
        }
        #endregion

        private void chkAddSearch_Click(object sender, RoutedEventArgs e)
        {
            this.cmbAddSearch.IsEnabled = this.chkAddSearch.IsChecked.Value;
        }
        private class searchLimitBoxTag
        {
            public bool bIsChecked { get; set; }
            public decimal iValue { get; set; }
        }
    }
}
