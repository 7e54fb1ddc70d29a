/*
 * Shows a message with two buttons, labelled either latest-version versus existing-version install
 * (mode 0) or retry versus cancel (any other mode). The caller sets m_sMsg before showing the
 * window and reads DialogResult afterwards. It then checks b_MjCloseBtn to tell a button choice
 * from closing the window another way.
 */
using System.ComponentModel;
using System.Windows;

namespace Fenvonix
{
    /// <summary>
    /// DB 업데이트 확인 대화창
    /// 0: [최신버전]설치(true) / [기존버전]설치(false)
    /// 1: 다른 PC 접속중 - [다시 시도](true) / [취소](false)
    /// </summary>
    public partial class DbUpdateCurDialog : Window
    {
        /// <summary>표시할 메시지</summary>
        public string m_sMsg = string.Empty;

        /// <summary>버튼이 아닌 창 닫기 버튼으로 닫혔는가</summary>
        public bool b_MjCloseBtn = false;

        private int m_mode;
        private bool m_isButtonClosed = false;

        public DbUpdateCurDialog(int _mode)
        {
            InitializeComponent();
            m_mode = _mode;
        }

        /// <summary>
        /// Runs after the caller has set m_sMsg, so the text and the mode-dependent button labels
        /// are applied together here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = m_sMsg;

            if (m_mode == 0)
            {
                btnOk.Content = "최신버전 설치";
                btnCancel.Content = "기존버전 설치";
            }
            else
            {
                btnOk.Content = "다시 시도";
                btnCancel.Content = "취소";
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Set before DialogResult, because assigning DialogResult closes a modal window and
            // raises Window_Closing, which reads this flag.
            m_isButtonClosed = true;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_isButtonClosed = true;
            DialogResult = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing without a button leaves the flag false, so b_MjCloseBtn becomes true.
            b_MjCloseBtn = !m_isButtonClosed;
        }
    }
}
