using System;
using System.Windows;
using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// 로그인시 공지사항 창 (LoginFirstWindow). [다시 보지 않기]는 이 창의 사용자 설정
    /// SKIP_{공지번호}에 남고, LoginFirstWindow가 그 값을 읽어 다음부터 띄우지 않는다.
    /// </summary>
    public partial class NoticeWindow : Window
    {
        /// <summary>
        /// 공지번호 (notice_no)
        /// </summary>
        public string m_uid;
        /// <summary>
        /// "1"이면 강제로 보여주는 공지: 다시 보지 않기를 고를 수 없다.
        /// </summary>
        public string force_show;

        IConfigManager m_cfgForm = null;

        public NoticeWindow()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblNoticeNo.Content = "공지번호: " + m_uid;
            chkSkip.IsEnabled = force_show != "1";
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (chkSkip.IsEnabled && chkSkip.IsChecked == true)
            {
                m_cfgForm.SetValue(string.Format("SKIP_{0}", m_uid), true.ToString());
            }
        }
    }
}
