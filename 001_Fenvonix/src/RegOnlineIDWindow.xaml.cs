/*
 * Signs a user in against a web login service and, on success, leaves the entered ID in m_sLogId
 * and sets DialogResult to true. btnLogin_Click checks the form with isValid, then calls
 * IsLoginOk, which relies on GetRegistrationInfo to post the ID and password and map the reply to
 * a success flag and an error number. A wrong ID or password leaves the window open and counts
 * toward a limit of three attempts held in m_iTryLoginCount. Any other failed reply closes the
 * window at once. Escape also closes it.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;

using Fenvonix.Modules;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;

namespace Fenvonix
{
    public partial class RegOnlineIDWindow : Window
    {
        /// <summary>
        /// Empty until a login succeeds; a caller should read it only after ShowDialog returns
        /// true.
        /// </summary>
        public string m_sLogId
        {
            get;
            set;
        }

        /// <summary>
        /// Counts failed logins for this window instance; it starts at zero and nothing in this
        /// class resets it.
        /// </summary>
        private int m_iTryLoginCount;

        public RegOnlineIDWindow()
        {
            InitializeComponent();

            m_sLogId = "";
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Converts the ARGB hex string to a brush, and Freeze makes that brush read-only
            // before it is assigned.
            System.Windows.Media.BrushConverter conv = new System.Windows.Media.BrushConverter();
            System.Windows.Media.Brush b = (System.Windows.Media.Brush)(conv.ConvertFrom("#FF0E998E"));
            b.Freeze();
            this.grdSetNet.Background = b;
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Focus goes to the ID box when it is empty, otherwise straight to the password.
            if (txtUserID.Text == string.Empty)
                txtUserID.Focus();
            else
                txtPassword.Focus();
        }

        private void btnLinkURL_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.vendor.example/html/millennium/join.php") { UseShellExecute = true });
        }

        private void btnFindIDPwd_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.vendor.example//html/millennium/findidpw.php") { UseShellExecute = true });
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter raises Click on btnLogin so the same login path runs as for a mouse click.
                btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
                return;
            }
            GMod.CheckCapsLock(this.txtPassword);
        }

        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.txtPassword.SelectAll();
        }

        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
        }

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ControlsUtil.MyMoveFocus(sender, e, false);
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string sUid = txtUserID.Text.Trim();
            // Both values are trimmed, so spaces around the password are dropped before it is
            // sent.
            string sPwd = txtPassword.Password.Trim();

            if (!isValid(sUid, sPwd))
                return;

            if (!IsLoginOk(sUid, sPwd))
            {
                // The third failed attempt in a row ends the dialog with a message.
                m_iTryLoginCount++;

                if (m_iTryLoginCount >= 3)
                {
                    ZalneVia.MsgBox.ShowInformation("제한된 암호 입력횟수(3번)를 초과하여 인증작업을 종료합니다.", "");
                    Close();
                    return;
                }

                if (txtPassword.IsEnabled)
                    txtPassword.Focus();
                else
                    txtUserID.Focus();

                return;
            }

            // Stored before DialogResult is set, because setting DialogResult closes a dialog
            // window.
            m_sLogId = sUid;

            DialogResult = true;
        }

        private bool isValid(string uid, string pwd)
        {
            if (uid == string.Empty)
            {
                ZalneVia.MsgBox.ShowInformation("아이디를 입력해 주십시요.", "아이디 확인");
                txtUserID.Focus();
                return false;
            }

            // The empty check above guarantees Substring(0, 1) has a character to take; an ID
            // starting with a digit is refused.
            if (DataVerify.IsNumeric(uid.Substring(0, 1)))
            {
                ZalneVia.MsgBox.ShowInformation("아이디의 첫글자는 반드시 영문이어야 합니다.", "아이디 확인");
                txtUserID.Focus();
                return false;
            }

            // Exact, case-sensitive match, so only these lowercase spellings are refused.
            switch (uid)
            {
                case "root":
                case "admin":
                case "system":
                    ZalneVia.MsgBox.ShowInformation(uid + "은(는) 사용할 수 없는 아이디입니다.", "아이디 확인");
                    txtUserID.Focus();
                    return false;
            }

            if (pwd == string.Empty)
            {
                ZalneVia.MsgBox.ShowInformation("비밀번호를 입력해 주십시요.", "비밀번호 확인");
                txtPassword.Focus();
                return false;
            }

            return true;
        }

        private bool IsLoginOk(string uid, string upwd)
        {
            int nCsAppCode = 20;
            string sResult;
            int iErrNo;

            if (!GetRegistrationInfo(uid, upwd, nCsAppCode, out sResult, out iErrNo))
            {
                // errno 1 marks a wrong ID or password; any other failure, such as a failed
                // connection, closes the window.
                if (iErrNo != 1)
                    Close();

                return false;
            }

            return true;
        }

        private bool GetRegistrationInfo(string uid, string upwd, int csAppCode, out string result, out int errno)
        {
            bool loginok = false;
            result = string.Empty;
            errno = 0;

            string sUrl = "http://" + GVar.RALNETIA_URL + "/html/loginProcessCS.php";
            // The values go into the form body as given, and the request and reply both use UTF-8.
            string strParam = string.Format("&id={0}&pwd={1}", uid, upwd);

            // The post runs synchronously, so the wait cursor and WaitDialog stay up until the
            // reply arrives and are then restored.
            this.Cursor = System.Windows.Input.Cursors.Wait;

            WaitDialog waitDialog = new WaitDialog(this, "회원등록여부를 확인중입니다. 잠시만 기다려주세요...");

            result = NetUtil.GetWebPostResult(sUrl, strParam, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8);

            waitDialog.Close();
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            string sMsg = string.Empty;
            // "111" means success, "001" a wrong ID, "000" a wrong password; any other reply,
            // including an empty one, is treated as a connection failure with errno left at 0.
            if (result == "111")
            {
                loginok = true;
            }
            else if (result == "001")
            {
                errno = 1;
                sMsg = "아이디가 틀렸습니다.";
            }
            else if (result == "000")
            {
                errno = 1;
                sMsg = "비밀번호가 틀렸습니다.";
            }
            else
            {
                // 통신 에러
                sMsg = "웹서버 접속실패!";
            }

            // A message appears for every failure, and success is silent.
            if (sMsg != "")
                MsgBox.ShowInformation(sMsg, "확인");

            return loginok;
        }

        private void btnSetNet_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the background only when the culture maps to a different image root; the pack
        /// URI loads DB인증.png from that folder in the application's resources.
        /// </summary>
        void ChangeCultureImage(string cultureName)
        {
            string newImageRoot = GMod.GetCultureImagePath(cultureName);
            if (m_imageRoot == newImageRoot)
                return;

            m_imageRoot = newImageRoot;

            Background = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,," + newImageRoot + "DB인증.png")));
        }

        /// <summary>
        /// Starts at "/Images/", so a culture mapping to that root leaves the background unchanged.
        /// </summary>
        private string m_imageRoot = "/Images/";
    }
}
