using System;
using System.Windows;

namespace Fenvonix
{
    /// <summary>
    /// 로그인시 사용기한 만료/만료예정 안내창 (LoginFirstWindow.ViewAppNotice)
    /// </summary>
    public partial class AppNoticeWindow : Window
    {
        /// <summary>
        /// 1: 입력란에 입력한 글을 돌려받는 안내 (만료확인), 2: 확인만 하는 안내
        /// </summary>
        private int m_iType;

        /// <summary>
        /// [확인]을 눌렀을 때 입력란의 글. 호출한 쪽이 그 글을 확인한다.
        /// </summary>
        public string ResultMsg { get; private set; } = string.Empty;

        public AppNoticeWindow(int _iType, string _sMainMsg, string _sLoginId)
        {
            InitializeComponent();

            m_iType = _iType;
            txtMainMsg.Text = _sMainMsg;
            lblLoginId.Content = "회원 id: " + _sLoginId;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_iType == 1)
            {
                txtResultMsg.Visibility = Visibility.Visible;
                txtResultMsg.Focus();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ResultMsg = m_iType == 1 ? txtResultMsg.Text : string.Empty;
            DialogResult = true;
        }
    }
}
