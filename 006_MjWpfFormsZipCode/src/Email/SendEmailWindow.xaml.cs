using System;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;
using ZalneVia;
using ZalneVia.Email;

namespace MjWpfForms.Email
{
    /// <summary>
    /// 첨부파일(세금계산서 PDF 등)을 거래처에 메일로 보내는 창.
    /// 보내는 메일 계정(SMTP)은 메일 설정(cfgEmail)에서 읽는다. 비밀번호는 암호화되어 저장된다.
    /// 메일을 보내면 true, 보내지 않고 닫으면 false로 닫힌다.
    /// </summary>
    public partial class SendEmailWindow : Window
    {
        public long m_nCurPoint;
        public bool m_bFixedPoint;
        public string m_sExprieDate = string.Empty;
        public string m_sPtUserID = string.Empty;
        public string m_sPtUserName = string.Empty;

        private readonly IConfigManager m_cfgEmail;
        private readonly IConfigManager m_cfgGrid;
        private readonly string m_officeName;
        private readonly string m_attachPath;
        private readonly string m_cryptKey;
        private readonly bool m_isAttach;
        private readonly DataTable m_contacts;
        private readonly int m_mailCapMB;

        /// <param name="cfgEmail">메일 설정 (mail_from, mail_host, mail_port, mail_user_id, mail_user_pass)</param>
        /// <param name="officeName">보내는 사업장명 (보내는 사람 이름)</param>
        /// <param name="compName">받는 거래처명</param>
        /// <param name="toEmail">받는 메일주소</param>
        /// <param name="attachPath">첨부파일</param>
        /// <param name="cryptKey">저장된 메일 비밀번호의 암호화 키</param>
        /// <param name="authKind">인증 방식 (0 = 보내는 메일 계정으로 SMTP 인증)</param>
        /// <param name="subject">제목</param>
        /// <param name="isAttach">첨부파일을 붙이는가</param>
        /// <param name="body">본문</param>
        /// <param name="contacts">거래처 담당자 (name, dept_nm, duty, email, tax_email)</param>
        /// <param name="cfgGrid">담당자 그리드 설정</param>
        /// <param name="mailCapMB">첨부파일 용량 제한 (MB)</param>
        public SendEmailWindow(IConfigManager cfgEmail, string officeName, string compName, string toEmail, string attachPath,
                               string cryptKey, int authKind, string subject, bool isAttach, string body,
                               DataTable contacts, IConfigManager cfgGrid, int mailCapMB)
        {
            InitializeComponent();
            m_cfgEmail = cfgEmail;
            m_cfgGrid = cfgGrid;
            m_officeName = officeName;
            m_attachPath = attachPath;
            m_cryptKey = cryptKey;
            m_isAttach = isAttach;
            m_contacts = contacts;
            m_mailCapMB = mailCapMB;

            Title = string.Format("메일 보내기 - {0}", compName);
            txtTo.Text = toEmail;
            txtSubject.Text = subject;
            txtBody.Text = body;
            txtAttach.Text = isAttach && !string.IsNullOrEmpty(attachPath) ? Path.GetFileName(attachPath) : string.Empty;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);
            dataGrid1.ItemsSource = m_contacts == null ? null : m_contacts.DefaultView;
            txtPoint.Text = m_bFixedPoint ? string.Format("정액 사용자 (만기일: {0})", m_sExprieDate)
                                          : string.Format("잔여포인트: {0:#,##0}", m_nCurPoint);
            txtTo.Focus();
        }

        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataRowView drv = dataGrid1.SelectedItem as DataRowView;
            if (drv == null)
                return;
            string mail = drv.Row.Table.Columns.Contains("tax_email") ? Convert.ToString(drv["tax_email"]) : string.Empty;
            if (mail == string.Empty && drv.Row.Table.Columns.Contains("email"))
                mail = Convert.ToString(drv["email"]);
            if (mail == string.Empty)
                return;
            txtTo.Text = txtTo.Text.Trim() == string.Empty ? mail : txtTo.Text.Trim().TrimEnd(',') + "," + mail;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            if (txtTo.Text.Trim() == string.Empty)
            {
                MsgBox.ShowExclamation(this, "받는 사람 메일주소를 입력하세요.", Title);
                return;
            }

            string host = m_cfgEmail.GetValue("mail_host", string.Empty);
            string from = m_cfgEmail.GetValue("mail_from", string.Empty);
            if (host == string.Empty || from == string.Empty)
            {
                MsgBox.ShowExclamation(this, "메일 전송 설정(보내는 메일주소, 메일서버)을 먼저 해주세요.", Title);
                return;
            }
            int port;
            if (!int.TryParse(m_cfgEmail.GetValue("mail_port", "587"), out port))
                port = 587;
            string userId = m_cfgEmail.GetValue("mail_user_id", string.Empty);
            string userPw = m_cfgEmail.GetValue("mail_user_pass", string.Empty);
            if (userPw != string.Empty)
                userPw = Crypto.DecryptAES128(userPw, m_cryptKey);

            string[] attach = new string[] { m_isAttach ? m_attachPath : null };
            if (m_isAttach && !string.IsNullOrEmpty(m_attachPath))
            {
                if (!File.Exists(m_attachPath))
                {
                    MsgBox.ShowExclamation(this, "첨부파일이 없습니다.\n" + m_attachPath, Title);
                    return;
                }
                if (m_mailCapMB > 0 && new FileInfo(m_attachPath).Length > (long)m_mailCapMB * 1024 * 1024)
                {
                    MsgBox.ShowExclamation(this, string.Format("첨부파일 용량이 {0}MB를 넘어 보낼 수 없습니다.", m_mailCapMB), Title);
                    return;
                }
            }

            Cursor = Cursors.Wait;
            try
            {
                bool sent;
                // 465 포트는 접속하자마자 SSL로 연결하는 서버이다.
                if (port == 465)
                    sent = EmailUtil.CreateCDOClient(host, port, true, userId, userPw, from, txtTo.Text.Trim(), txtCc.Text.Trim(),
                                                     txtSubject.Text, txtBody.Text, attach);
                else
                {
                    SmtpClient client = EmailUtil.CreateSmtp(host, port, true, userId, userPw);
                    sent = EmailUtil.SendMail(EmailUtil.CreateMsg(from, m_officeName, txtTo.Text.Trim(), "", txtCc.Text.Trim(), "",
                                                                  txtBody.Text, txtSubject.Text, false, attach), client);
                }
                Cursor = Cursors.Arrow;
                if (!sent)
                {
                    MsgBox.ShowError("메일 전송이 실패하였습니다.", Title);
                    return;
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Arrow;
                MsgBox.ShowError("메일 전송이 실패하였습니다.\n" + ex.Message, Title);
                return;
            }
            FloatMsg.Show("메일을 보냈습니다.", Owner, false, 1000);
            DialogResult = true;
        }
    }
}
