/*
 * Dialog that collects a sender number and a receiving fax number for a web fax. The caller fills
 * the public point fields before showing it, because Window_Loaded reads them to build the user
 * line. On send, both numbers are trimmed and required, the sender number is saved in the config
 * under the same key the constructor reads, and the dialog closes with true.
 */
using System.Windows;
using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// 웹팩스 발송: 발신번호와 수신 팩스번호를 받는다. 확인하면 m_FromTel, m_ToTel 에 담아 true로 닫힌다.
    /// 포인트 정보(m_ 필드)는 호출하는 쪽이 로그인 결과로 채운다.
    /// </summary>
    public partial class BizMoashotWindow : Window
    {
        /// <summary>
        /// These fields must be set before the window loads. Setting them later does not refresh
        /// the text already shown.
        /// </summary>
        public long m_nCurPoint;
        public bool m_bFixedPoint;
        public string m_sExprieDate = string.Empty;
        public string m_sPtUserID = string.Empty;
        public string m_sPtUserName = string.Empty;

        public string m_FromTel = string.Empty;
        public string m_ToTel = string.Empty;

        private readonly IConfigManager m_cfg;

        public BizMoashotWindow(IConfigManager _cfg, string _sFromTel, string _sToTel, string _sTitle, int _iKind)
        {
            InitializeComponent();
            m_cfg = _cfg;
            // 발신번호가 넘어오지 않으면 지난번 발신번호를 쓴다.
            txtFromTel.Text = _sFromTel != string.Empty ? _sFromTel : m_cfg.GetValue("웹팩스_발신번호", string.Empty);
            txtToTel.Text = _sToTel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A fixed-rate user sees an expiry date. Others see their remaining points, for
            // example 12345 shown as "12,345".
            txtUserInfo.Text = m_bFixedPoint
                ? string.Format("{0} (정액, 만기일 {1})", m_sPtUserName, m_sExprieDate)
                : string.Format("{0} (잔여포인트 {1:#,##0})", m_sPtUserName, m_nCurPoint);
            txtToTel.Focus();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only entries count as empty. The dialog stays open and DialogResult is
            // left unset.
            if (txtFromTel.Text.Trim() == string.Empty || txtToTel.Text.Trim() == string.Empty)
            {
                MessageBox.Show(this, "발신번호와 수신 팩스번호를 입력하세요.", Title);
                return;
            }

            m_FromTel = txtFromTel.Text.Trim();
            m_ToTel = txtToTel.Text.Trim();
            // Stores the trimmed number, so the next dialog opened without a sender number shows
            // it.
            m_cfg.SetValue("웹팩스_발신번호", m_FromTel);
            DialogResult = true;
        }
    }
}
