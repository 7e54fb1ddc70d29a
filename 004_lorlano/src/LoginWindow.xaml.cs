/*
 * Runs the program's login window, which signs a user in and then hands over to the main window.
 * The constructor refuses to run a second copy of the process. Window_Loaded restores the checkbox
 * states, and Window_ContentRendered then refreshes server settings, fills in the saved ID and
 * password, and can trigger login on its own. A login posts a signed request, reads the JSON reply
 * and checks the service window; success opens MainWindow and closes this one. Window_Closing
 * saves settings only after a successful login, with the password stored through per-user data
 * protection.
 */
using ZalneVia;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Navigation;

namespace lorlano
{
    /// <summary>
    /// LoginWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Copied from the text boxes in Window_Closing, and only after a successful login, so
        /// other code can read the credentials after this window closes.
        /// </summary>
        public static string loginId = "";
        public static string loginPw = "";
        /// <summary>
        /// Default host, which UpdateServerURL replaces when the loaded server data has a usable
        /// entry.
        /// </summary>
        public static string SMS_URL { get; set; } = "psms.ralnetia.co";
        
        public static ServerDataInfo ServerData { get; set; }

        private WebRequestProc webRequestProc = new WebRequestProc();

        /// <summary>
        /// Counts failed server checks and is never reset; the third failure closes the window.
        /// </summary>
        int m_iCntClick = 0;

        /// <summary>
        /// Set only after the server accepts the login, and it gates saving settings in
        /// Window_Closing.
        /// </summary>
        public bool b_loginYn = false;
        public LoginWindow()
        {
            InitializeComponent();

            // 같은 이름의 프로세스가 두개 이상 실행되는가?
            if (Process.GetProcessesByName("lorlano").Length > 1)
            {
                MessageBox.Show("문자 전송프로그램이 이미 실행중입니다.");
                this.Close();
                return;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            web1.Navigate(new Uri("http://ralnetia.co/sms/sms_notice.php"));

            // ServerData must be loaded before UpdateServerURL runs, because that method
            // dereferences it.
            ServerAddressUtil.UpdateSettingFile("");
            ServerData = ServerAddressUtil.LoadServerData();
            UpdateServerURL();


            // Reads the checkbox states that Window_Loaded set from the saved settings; WPF raises
            // Loaded before ContentRendered.
            if (chkSaveId.IsChecked == true) txtUserId.Text = Properties.Settings.Default.LoginId;
            if (chkSavePwd.IsChecked == true) txtPassword.Password = UnprotectPassword(Properties.Settings.Default.LoginPw);
            if (chkAutoLogin.IsChecked == true)
            {
                // 로그인 자동 실행
                btnLogin.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// Load 완료시 Navigate Script 실행(iframe 스크롤바 숨김)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void web1_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Runs through the browser's execScript once each page load completes.
            string _script = "document.body.style.overflow ='hidden'";
            (sender as System.Windows.Controls.WebBrowser).InvokeScript("execScript", new Object[] { _script, "JavaScript" });
        }

        /// <summary>
        /// 폼로딩 Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 환경설정값 설정
            chkSaveId.IsChecked = Properties.Settings.Default.LoginIdSave;
            chkSavePwd.IsChecked = Properties.Settings.Default.LoginPwSave;
            chkAutoLogin.IsChecked = Properties.Settings.Default.AutoLogin;
        }

        /// <summary>
        /// Form 닫기전
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (b_loginYn == true)
            {
                // 환경설정값 저장
                Properties.Settings.Default.LoginId = txtUserId.Text;
                // The password is saved in protected form on every successful login, even when
                // chkSavePwd is off; the checkbox only decides whether it is restored.
                Properties.Settings.Default.LoginPw = ProtectPassword(txtPassword.Password);
                // A null (indeterminate) checkbox state is saved as false.
                Properties.Settings.Default.LoginIdSave = (chkSaveId.IsChecked == true ? true : false);
                Properties.Settings.Default.LoginPwSave = (chkSavePwd.IsChecked == true ? true : false);
                Properties.Settings.Default.AutoLogin = (chkAutoLogin.IsChecked == true ? true : false);
                // 변경된 환경설정값 기록
                Properties.Settings.Default.Save();
                loginId = txtUserId.Text;
                loginPw = txtPassword.Password;
            }
        }

        /// <summary>
        /// 로그인 Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Input that is empty or only whitespace is rejected, but the untrimmed text is what
            // gets sent.
            if (txtUserId.Text.Trim().Equals(""))
            {
                MessageBox.Show("아이디를 입력하세요.");
                return;
            }
            if (txtPassword.Password.Trim().Equals(""))
            {
                MessageBox.Show("비밀번호를 입력하세요.");
                return;
            }

            if (!IsLoginOk(txtUserId.Text, txtPassword.Password))
            {
                txtUserId.Focus();
                return;
            }
           
            
            // This must be set before Close below, because Close raises Window_Closing, which
            // reads it to decide whether to save.
            b_loginYn = true;

            var mainWindow = new MainWindow();
            mainWindow.Show();
            this.Close();
        }

        /// <summary>
        /// 닫기 Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnPrice_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://ralnetia.co/html/millennium/programbanner/sms_price.html") { UseShellExecute = true });
        }

        /// <summary>
        /// 발신번호 사전등록제 Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MsgBox.ShowYesNo("[발신번호 사전 등록 동의서]를 다운로드 하시겠습니까?", "MJ SMS"))
            {
                Process.Start(new ProcessStartInfo("IEXPLORE.EXE", "http://www.ralnetia.co/download/agree_sms.pdf") { UseShellExecute = true });
            }
        }

        /// <summary>
        /// 로그인(서버인증) 가능? - (웹서버로 접속하여 확인)
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="upwd"></param>
        private bool IsLoginOk(string uid, string upwd)
        {
            var sResult = "";
            var iErrno = 0;

            // Any false result counts as a failure, including a rejected login and the
            // maintenance-window case. Example: the first and second failures leave the count at 1
            // and 2, and the third shows the message and closes.
            if (!GetRegistrationInfo(uid, upwd, out sResult, out iErrno, "060"))
            {
                m_iCntClick++;
                if (m_iCntClick == 3)
                {
                    MessageBox.Show("3회이상 일치하지 않아 프로그램이 종료됩니다.");
                    this.Close();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 웹서버로 업체정보 요청(로그인)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="result"></param>
        /// <param name="errno"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        private bool GetRegistrationInfo(string id, string pwd, out string result, out int errno, string appId = "000")
        {
            JObject jobj = null;

            result = string.Empty;
            errno = 0;

            // A 14-digit local timestamp; the same value goes into the signature and the request,
            // so they match.
            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
            string usign = "";
            // Only this signature and the timestamp go to the server; the password itself is not
            // in the request body.
            usign = webRequestProc.getUserSign(pwd, ctime);

            string _url = "login.php";
            string _recv = string.Format("&uid={0}&usign={1}&ctime={2}", id, usign, ctime);

            // The raw reply is also returned through result.
            result = webRequestProc.GetWebPostResultSt(_url, _recv, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8);
            // Expects a JSON object with a "cd" code and a "msg" text; "0" means accepted, and any
            // other code shows the server's message and fails.
            jobj = JObject.Parse(result);

            if (jobj.GetValue("cd").ToString() != "0")
            {
                MsgBox.ShowInformation(jobj.GetValue("msg").ToString(), "MJ SMS");
                return false;
            }

            // Checked only after the server accepts the credentials; a false result shows the
            // maintenance notice and closes the window.
            if(!webRequestProc.isServerCheckTime(false,false))
            {
                MsgBox.ShowInformation("죄송합니다. 지금은 서버점검 시간입니다.\n" +
                                       "매일 오전 04시 ~ 05시(1시간)은\n" +
                                       "문자전송 서비스의 정기점검 시간입니다.\n" +
                                       "잠시후 이용 바랍니다.", "MJ SMS");
                this.Close();
                return false;
            }

            return true;
        }

        private static string ProtectPassword(string plain)
        {
            // Null or empty is returned unchanged, so an empty saved password stays empty rather
            // than becoming an encrypted blob.
            if (string.IsNullOrEmpty(plain)) return plain;
            // Encrypts with the Windows data protection API in CurrentUser scope, so only the same
            // user account can decrypt it, then Base64-encodes it for the settings file.
            byte[] data = ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(plain), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses ProtectPassword. If the stored text is not valid Base64 or cannot be decrypted
        /// for this user, it is returned as is.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored)) return stored;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return System.Text.Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        public static void UpdateServerURL()
        {
            // Keeps the default SMS_URL when there is no entry with this name or its host is null
            // or empty.
            ServerInfo server = ServerData.GetServerByName("psms.ralnetia.co");
            if (server != null && !string.IsNullOrEmpty(server.host))
            {
                SMS_URL = server.host;
            }
        }
    }
}
