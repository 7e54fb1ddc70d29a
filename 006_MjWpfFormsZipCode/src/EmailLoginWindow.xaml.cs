using System;
using System.Globalization;
using System.Windows;
using ZalneVia;
using MjWpfForms.PhpBridge;

namespace MjWpfForms
{
    /// <summary>
    /// 통합포인트 서비스(메일, 팩스 발송) 로그인. 로그인하면 사용자 이름, 잔여포인트, 정액 여부와
    /// 만기일을 m_ 필드에 담아 true로 닫힌다.
    /// </summary>
    public partial class EmailLoginWindow : Window
    {
        /// <summary>true이면 정액 사용자가 아니면서 포인트가 없는 계정은 로그인을 받지 않는다.</summary>
        public bool m_bChkLogin;
        /// <summary>팩스 발송용 로그인인가</summary>
        public bool m_bFax;

        public long m_nCurPoint;
        public bool m_bFixedPoint;
        public string m_sExprieDate = "1900-01-01";
        public string m_sPtUserID = string.Empty;
        public string m_sPtUserName = string.Empty;

        private readonly XmlConfig m_cfg;

        public EmailLoginWindow()
        {
            InitializeComponent();
            string sPath = AppDomain.CurrentDomain.BaseDirectory + "\\DBS\\FormIni";
            FileDir.CreateDirectoryIfNotExist(sPath);
            m_cfg = new XmlConfig(sPath + "\\EmailLoginWindow.xml");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_cfg.GetValue("아이디저장", "0") == "1")
            {
                chkAutoLogin.IsChecked = true;
                txtID.Text = m_cfg.GetValue("아이디", string.Empty);
                txtPW.Focus();
            }
            else
                txtID.Focus();
        }

        /// <summary>
        /// 1년 정액 만기일. 정액 사용자가 아니거나 알 수 없으면 1900-01-01
        /// </summary>
        public DateTime MJCash_GetExpireDate(string userId)
        {
            string s;
            DateTime dt;
            if (PhpBridgeDialog.GetExpireDate(null, userId, out s, false) &&
                DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return new DateTime(1900, 1, 1);
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (txtID.Text.Trim() == string.Empty || txtPW.Password == string.Empty)
            {
                MsgBox.ShowInformation(this, "아이디와 비밀번호를 입력하세요.", Title);
                return;
            }

            string name, expire;
            long point;
            bool isFixed;
            if (!PhpBridgeDialog.Login(this, txtID.Text.Trim(), txtPW.Password, out name, out point, out isFixed, out expire))
                return;

            if (m_bChkLogin && !isFixed && point <= 0)
            {
                MsgBox.ShowInformation(this, string.Format("잔여포인트가 없어 {0} 발송 서비스를 이용할 수 없습니다.\n포인트 충전 후 이용 바랍니다.",
                                                           m_bFax ? "팩스" : "메일"), Title);
                return;
            }

            m_sPtUserID = txtID.Text.Trim();
            m_sPtUserName = name;
            m_nCurPoint = point;
            m_bFixedPoint = isFixed;
            m_sExprieDate = expire;

            m_cfg.SetValue("아이디저장", chkAutoLogin.IsChecked == true ? "1" : "0");
            m_cfg.SetValue("아이디", chkAutoLogin.IsChecked == true ? m_sPtUserID : string.Empty);
            DialogResult = true;
        }
    }
}
