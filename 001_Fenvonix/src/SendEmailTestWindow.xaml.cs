/*
 * Sends one test message with the SMTP settings passed in by the caller to an address typed by the
 * user, and reports whether it went through. Port 465 goes through EmailUtil.CreateCDOClient.
 * Every other port builds an SmtpClient with EmailUtil.CreateSmtp and sends a message made by
 * EmailUtil.CreateMsg. Only a successful send closes the window with DialogResult true. Failures
 * show a message and leave the window open for another try.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MjWpfControls;
using System.Net.Mail;
using ZalneVia;
using ZalneVia.Email;
using MjWpfForms;

namespace Fenvonix
{
    public partial class SendEmailTestWindow : Window
    {
        public readonly string CRYPT_KEY;

        /// <summary>
        /// These hold the server, port, sender address, login ID and password exactly as received.
        /// Nothing in this window edits them.
        /// </summary>
        string m_sSMTP = string.Empty;
        int m_iPORT;
        string m_sMailAddr = string.Empty;
        string m_sMailID = string.Empty;
        string m_sMailPw = string.Empty;

        public SendEmailTestWindow(string _SMTP, int _iPORT, string _sMail, string _sID, string _sPW)
        {
            InitializeComponent();
            this.m_sSMTP = _SMTP;
            this.m_iPORT = _iPORT;
            this.m_sMailAddr = _sMail;
            this.m_sMailID = _sID;
            this.m_sMailPw = _sPW;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitControls();
        }

        private void InitControls()
        {
            // The class name is appended to the XAML title on every load.
            this.Title = this.Title + " : " + this.GetType().Name;

            txtToAddr.Text = string.Empty;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            bool _tmp = false;

            // Only an exactly empty recipient is rejected. Whitespace or a malformed address goes
            // on to the mail helpers.
            if (txtToAddr.Text == String.Empty)
            {
                MsgBox.ShowExclamation("받는 사람은 메일은 공백일 수 없습니다.", "");
                return;
            }

            // The wait cursor is restored on every exit path below, including the early return
            // when the client cannot be created.
            this.Cursor = System.Windows.Input.Cursors.Wait;


            string _sSendMail = "테스트 메일입니다.";
            // The send time in the subject tells repeated tests apart, for example "2024-01-31
            // 09:05:07" in the yyyy-MM-dd HH:mm:ss format.
            string _sSubject = string.Format("[본 메일은 테스트입니다. 보낸시각: {0}]", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // A one-element array with a null entry, passed as the last argument to both send
            // paths.
            string[] _reserved = new string[1];

            try
            {
                
                // Port 465 takes the separate CDO path and passes true as its fourth argument. Any
                // other port uses System.Net.Mail.
                if (m_iPORT == 465)
                {
                    // SSL 처리
                    try
                    {
                        // Errors here are caught by the inner handler, so the outer catch only
                        // sees failures from the non-465 path.
                        _tmp = EmailUtil.CreateCDOClient(m_sSMTP, m_iPORT, true, m_sMailID, m_sMailPw,
                                                                                    m_sMailAddr, txtToAddr.Text, "", _sSubject, _sSendMail, _reserved);
                        if (_tmp)
                        {
                            FloatMsg.Show("메일 전송이 성공하였습니다.", this, false, 1000);
                        }
                        else
                        {
                            FloatMsg.Show("메일 전송이 실패하였습니다.", this, false, 1000);
                        }
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                    catch(Exception ex)
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        MsgBox.ShowError(ex.Message, "");
                    }
                }
                else
                {
                    // A null client is reported and ends the attempt without sending.
                    SmtpClient _mClient = EmailUtil.CreateSmtp(m_sSMTP, m_iPORT, true, m_sMailID, m_sMailPw);
                    if (_mClient == null)
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        MsgBox.ShowError("SMTP 객체가 생성되지 않았습니다.", "");
                        return;
                    }

                    _tmp = EmailUtil.SendMail(EmailUtil.CreateMsg(m_sMailAddr, "", txtToAddr.Text, "", "", "",
                                                                _sSendMail, _sSubject, false, _reserved), _mClient);
                    
                    if (_tmp)
                    {
                        FloatMsg.Show("메일 전송이 성공하였습니다.", this, false, 1000);
                    }
                    else
                    {
                        FloatMsg.Show("메일 전송이 실패하였습니다.", this, false, 1000);
                    }
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            catch (Exception ex)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                MsgBox.ShowError(ex.Message, "");
            }


            // _tmp stays false after any exception or failed send, so the window closes only on a
            // confirmed success.
            if (_tmp)
            {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
