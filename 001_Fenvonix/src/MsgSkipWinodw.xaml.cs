using System.Windows;

namespace Fenvonix
{
    /// <summary>
    /// 예/아니오 확인 메시지. [이 메시지 다시 보지 않기]를 고르면 그 종류의 PC 설정(…MSGSKIP)에 저장하여
    /// 다음부터 메시지를 생략한다.
    /// </summary>
    public partial class MsgSkipWinodw : Window
    {
        public enum SkipType
        {
            SPECIAL_PRICE
        }

        /// <summary>표시할 메시지</summary>
        public string m_SkipMsg = string.Empty;

        private SkipType m_skipType;

        public MsgSkipWinodw(SkipType _skipType)
        {
            InitializeComponent();
            m_skipType = _skipType;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = m_SkipMsg;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            SaveSkip();
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            SaveSkip();
            DialogResult = false;
        }

        private void SaveSkip()
        {
            if (chkSkip.IsChecked != true) return;

            switch (m_skipType)
            {
                case SkipType.SPECIAL_PRICE:
                    // FnPrice 가 읽는 PC 설정
                    GVar.ConfigPC.SetValue("특별단가MSGSKIP", "True");
                    break;
            }
        }
    }
}
