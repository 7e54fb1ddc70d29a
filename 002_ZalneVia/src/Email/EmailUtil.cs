using System;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace ZalneVia.Email
{
    /// <summary>
    /// SMTP 메일 발송 함수모음
    /// </summary>
    public static class EmailUtil
    {
        /// <summary>
        /// SMTP 클라이언트 생성 (SSL 사용시 STARTTLS)
        /// </summary>
        /// <param name="_host">SMTP 서버</param>
        /// <param name="_port">포트</param>
        /// <param name="_enableSsl">SSL 사용여부</param>
        /// <param name="_userId">메일계정 ID</param>
        /// <param name="_userPw">메일계정 비밀번호</param>
        public static SmtpClient CreateSmtp(string _host, int _port, bool _enableSsl, string _userId, string _userPw)
        {
            SmtpClient _client = new SmtpClient(_host, _port);
            _client.EnableSsl = _enableSsl;
            _client.DeliveryMethod = SmtpDeliveryMethod.Network;
            _client.UseDefaultCredentials = false;
            _client.Credentials = new NetworkCredential(_userId, _userPw);
            return _client;
        }

        /// <summary>
        /// 메일 메시지 생성
        /// </summary>
        /// <param name="_fromAddr">보내는 사람 메일주소</param>
        /// <param name="_fromName">보내는 사람 이름 (공백 가능)</param>
        /// <param name="_toAddr">받는 사람 메일주소 (여러명은 ',' 로 구분)</param>
        /// <param name="_toName">받는 사람 이름 (공백 가능, 받는 사람이 한명일때)</param>
        /// <param name="_ccAddr">참조 메일주소 (공백 가능)</param>
        /// <param name="_bccAddr">숨은참조 메일주소 (공백 가능)</param>
        /// <param name="_body">본문</param>
        /// <param name="_subject">제목</param>
        /// <param name="_isBodyHtml">본문이 HTML 인가</param>
        /// <param name="_attachFiles">첨부파일 경로 (비어있는 칸은 건너뜀)</param>
        public static MailMessage CreateMsg(string _fromAddr, string _fromName, string _toAddr, string _toName,
            string _ccAddr, string _bccAddr, string _body, string _subject, bool _isBodyHtml, string[] _attachFiles)
        {
            MailMessage _msg = new MailMessage();

            _msg.From = string.IsNullOrEmpty(_fromName) ? new MailAddress(_fromAddr) : new MailAddress(_fromAddr, _fromName, Encoding.UTF8);

            if (string.IsNullOrEmpty(_toName))
                _msg.To.Add(_toAddr);
            else
                _msg.To.Add(new MailAddress(_toAddr, _toName, Encoding.UTF8));

            if (!string.IsNullOrEmpty(_ccAddr)) _msg.CC.Add(_ccAddr);
            if (!string.IsNullOrEmpty(_bccAddr)) _msg.Bcc.Add(_bccAddr);

            _msg.Subject = _subject;
            _msg.SubjectEncoding = Encoding.UTF8;
            _msg.Body = _body;
            _msg.BodyEncoding = Encoding.UTF8;
            _msg.IsBodyHtml = _isBodyHtml;

            if (_attachFiles != null)
            {
                foreach (string _file in _attachFiles)
                {
                    if (!string.IsNullOrEmpty(_file))
                        _msg.Attachments.Add(new Attachment(_file));
                }
            }

            return _msg;
        }

        /// <summary>
        /// 메일 발송. 발송 중 오류는 호출한 곳으로 전달된다.
        /// </summary>
        /// <returns>메시지나 클라이언트가 없으면 false</returns>
        public static bool SendMail(MailMessage _msg, SmtpClient _client)
        {
            if (_msg == null || _client == null)
                return false;

            using (_msg)
            {
                _client.Send(_msg);
            }
            return true;
        }

        /// <summary>
        /// 접속하자마자 SSL 로 연결하는(implicit SSL, 465 포트) SMTP 서버로 메일 발송.
        /// SmtpClient 는 STARTTLS 만 지원하므로 MailKit 으로 보낸다.
        /// </summary>
        /// <returns>발송 성공여부</returns>
        public static bool CreateCDOClient(string _host, int _port, bool _enableSsl, string _userId, string _userPw,
            string _fromAddr, string _toAddr, string _ccAddr, string _subject, string _body, string[] _attachFiles)
        {
            using (MailMessage _msg = CreateMsg(_fromAddr, "", _toAddr, "", _ccAddr, "", _body, _subject, false, _attachFiles))
            using (MimeKit.MimeMessage _mime = MimeKit.MimeMessage.CreateFromMailMessage(_msg))
            using (MailKit.Net.Smtp.SmtpClient _client = new MailKit.Net.Smtp.SmtpClient())
            {
                _client.Connect(_host, _port, _enableSsl ? MailKit.Security.SecureSocketOptions.SslOnConnect
                                                         : MailKit.Security.SecureSocketOptions.None);
                _client.Authenticate(_userId, _userPw);
                _client.Send(_mime);
                _client.Disconnect(true);
            }
            return true;
        }
    }
}
