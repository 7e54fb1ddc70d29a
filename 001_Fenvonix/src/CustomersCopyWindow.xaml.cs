/*
 * A dialog where the user picks an office. On save the chosen office code is kept in m_iOcode and
 * DialogResult is set to true, so the caller reads the choice after the dialog closes. Window
 * settings are loaded and saved through GMod, and F2 also triggers save.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CustomersCopyWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomersCopyWindow : Window
    {
        OptionWindowHelper m_helper;
        IConfigManager m_cfgForm;
        /// <summary>
        /// Set only by btnSave_Click. It holds the office code selected in cmbOffice.
        /// </summary>
        public int m_iOcode;
        public CustomersCopyWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 화면 설정 정보 불러오기
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 화면 설정 정보 저장하기
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && (int)e.KeyboardDevice.Modifiers == 0)
            {
                this.btnSave.PerformClick();
                e.Handled = true;
            }
        }
        #region 버튼 이벤트
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The cast expects an int in SelectedValue, and the combo box is filled with offices
            // and preselected in InitControls.
            m_iOcode = (int)cmbOffice.SelectedValue;
            
            DialogResult = true;
        }
        #endregion
        bool InitControls()
        {            
            // 사업장
            FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);

            // Only an administrator whose user ID is "admin", ignoring case, may choose another
            // office. Everyone else keeps their own.
            if (GVar.LoginUser.IsAdmin && GVar.LoginUser.UserID.ToLower() == "admin")
                cmbOffice.IsEnabled = true;
            else
                cmbOffice.IsEnabled = false;


            return true;
        }

        bool IsValid()
        {
            return true;
        }
    }
}
