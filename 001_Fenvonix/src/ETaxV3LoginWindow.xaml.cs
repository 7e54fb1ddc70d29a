/*
 * Runs the tax invoice login dialog. On load it restores the saved ID and password choices from
 * the per-window user config and shows a notice page. The login button checks the input, in
 * test-server mode replaces the password with one read from a web database, and hands the
 * credentials to ModETax_OpenNet.ETAX_V3_Init. Checkbox states are saved as soon as they are
 * clicked, the ID on each login attempt and the password only after a successful init. The other
 * buttons open help pages in ETaxV3HelpWindow, start a certificate registration tool, or open
 * pages in the default browser.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfControls;
using Fenvonix;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;


namespace Fenvonix
{
    public partial class ETaxV3LoginWindow : Window
    {
        /// <summary>
        /// 프로그램 설정 
        /// </summary>
        IConfigManager m_cfgForm;

        /// <summary>
        /// Host for the web login database; the constructor replaces this default when the server
        /// list has a matching entry with a non-empty host.
        /// </summary>
        private string WEB_DB_HOST = "203.0.113.10";
        

        /// <summary>
        /// 생성자
        /// </summary>
        public ETaxV3LoginWindow()
        {
            InitializeComponent();

            // The settings are keyed by this class's name, and this same object is given to the
            // shared load and closing helpers.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            ServerInfo serverInfo = GVar.ServerData.GetServerByName("telvavo_웹_로그인");
            if (serverInfo != null && string.IsNullOrEmpty(serverInfo.host) == false)
            {
                WEB_DB_HOST = serverInfo.host;
            }
        }

        /// <summary>
        /// Window Loaded
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the shared load routine reports failure, the window closes before any saved
            // value is read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            
            // 안내 
            this.wb1.Navigate(new System.Uri("https://vendor.example/html/millennium/programbanner/etaxnotice_new.php"));

            // 천문 ID 저장
            if (this.m_cfgForm.GetValue("chkSaveId", false.ToString()) == false.ToString())
            {
                // Values are stored as bool.ToString text, so only "False" or a missing entry
                // leaves the box unchecked; any other stored text takes the else branch.
                chkSaveId.IsChecked = false;
            }
            else
            {
                chkSaveId.IsChecked = true;
                this.txtUserID.Text = this.m_cfgForm.GetValue("txtUserID", "");
            }

            // 공인인증서 암호 저장
            if (this.m_cfgForm.GetValue("chkSavePwd", false.ToString()) == false.ToString())
            {
                chkSavePwd.IsChecked = false;
            }
            else
            {
                chkSavePwd.IsChecked = true;
                // This entry is written by btnLogin_Click, and only after a successful init.
                this.txtPassword.Password = this.m_cfgForm.GetValue("txtPassword", "");
            }

            // txtUserID
            txtUserID.Focus();

            // 테스트서버 사용 표시
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                this.Title += "_Test Server";
            }
        }

        /// <summary>
        /// Window Closing
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// Window KeyDown
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Window Window_ContentRendered
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // An empty ID always stops the login, but an empty password stops it only when the
            // test-server flag is "0", because in test mode the password is looked up below.
            if (txtUserID.Text == "")
            {
                MessageBox.Show("아이디를 입력해 주세요");
                txtUserID.Focus();
                return;
            }
            if (txtPassword.Password == "" && GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "0")
            {
                MessageBox.Show("비밀번호를 입력해 주세요");
                txtPassword.Focus();
                return;
            }

            string strUserId = txtUserID.Text;
            string strUserPwd = txtPassword.Password;

            // In test-server mode the typed password is thrown away and the stored Mpassword for
            // this ID is used instead; if the connection fails, the method returns without a
            // message.
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                // 4. 웹DB 연결후 비밀번호 가져오기
                DbMySQL webDb = new DbMySQL();
                // The three connection arguments after the host are kept encrypted and are
                // decrypted with GVar.CRYPT_KEY at call time.
                if (webDb.OpenDB(WEB_DB_HOST, Crypto.DecryptAES128("723EDE230B7534011758A5E4873A908D", GVar.CRYPT_KEY), Crypto.DecryptAES128("F91D33B6F3B2AF8BF5D7D114FE73118B", GVar.CRYPT_KEY), Crypto.DecryptAES128("936B2B849CFC9AB57B4794CD928B1D0A", GVar.CRYPT_KEY), ";allow user variables=true;") == false)
                {
                    webDb.CloseDB();
                    return;
                }
                string sql = "SELECT Mpassword FROM member";
                // Backslashes and single quotes are doubled before the ID goes inside the quoted
                // literal, so O'Neil becomes O''Neil.
                sql = sql + " WHERE Mid = '" + strUserId.Replace("\\", "\\\\").Replace("'", "''") + "'";
                strUserPwd = webDb.ExecuteScalar(sql);
                webDb.CloseDB();
            }

            // ID는 체크가 클릭됐을 때에만 저장
            if (chkSaveId.IsChecked == true)
            {
                // This runs before init, so a checked box saves the ID even if the login then
                // fails.
                m_cfgForm.SetValue("txtUserID", strUserId);
            }

            // Only a true result saves the password and sets DialogResult, which closes the dialog
            // when it was opened modally; on failure the dialog stays open.
            if (ModETax_OpenNet.ETAX_V3_Init(strUserId, strUserPwd, this.Owner))
            {// 로그인 성공
                // 공인인증서 암호 저장
                if (chkSavePwd.IsChecked == true)
                {
                    // In test mode this saves the password read from the web database, not the
                    // typed one.
                    m_cfgForm.SetValue("txtPassword", strUserPwd);
                }

                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 도움말버튼
        /// </summary>
        private void btnHelpPage_Click(object sender, RoutedEventArgs e)
        {
            ETaxV3LoginWindow.ProcessUrl("https://vendor.example/html/millennium/programbanner/etaxinfo_new.php", 650, 640, "사용절차 안내");
        }


        // 요금안내
        private void btnCharge_Click(object sender, RoutedEventArgs e)
        {
            ETaxV3LoginWindow.ProcessUrl("https://vendor.example/html/millennium/programbanner/etaxprice.php", 650, 616, "이용 요금 안내");
        }

        /// <summary>
        /// Tries two fixed install paths in order and starts the first executable found, with bErr
        /// true once one is started; only when neither exists does it open the applet page on
        /// ModETax_OpenNet.EBILL_DB_HOST port 7000.
        /// </summary>
        private void btnCertRgst_Click(object sender, RoutedEventArgs e)
        {
            // 1. 설치한 32비트 인증서 등록 툴이 있는지 확인. 
            bool bErr = false;
            string sFilePath = string.Empty;
            sFilePath = @"C:\Program Files\RalneTia\MJ인증서등록툴_신규\eprovider2_New.exe";
            if (System.IO.File.Exists(sFilePath) == true)
            {
                bErr = true;
                System.Diagnostics.Process.Start(sFilePath);
                return;
            }
            bErr = false;

            if (bErr == false)
            {
                sFilePath = @"C:\Program Files (x86)\MJsoft\MJ인증서등록툴_신규\eprovider2_New.exe";
                if (System.IO.File.Exists(sFilePath) == true)
                {
                    bErr = true;
                    System.Diagnostics.Process.Start(sFilePath);
                    return;
                }
                bErr = false;
            }

            // 2. MJ인증서 등록 툴이 설치되어있지 않아서 웹다운로드 받도록 
            if (bErr == false)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://" + ModETax_OpenNet.EBILL_DB_HOST + ":7000/applet.jsp") { UseShellExecute = true });
            }
        }

        private static void ProcessUrl(string _url, double _width, double _height, string _title)
        {
            ETaxV3HelpWindow w = new ETaxV3HelpWindow(_url, _width, _height, _title);
            w.ShowDialog();
        }

        // chkSaveId_Click
        private void chkSaveId_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox is saved at once as bool text, which Window_Loaded compares with
            // "False" the next time the window opens.
            this.m_cfgForm.SetValue("chkSaveId", chkSaveId.IsChecked.ToString());
        }

        // chkSavePwd_Click
        private void chkSavePwd_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue("chkSavePwd", chkSavePwd.IsChecked.ToString());
        }

        private void rdoTaxKind_Mj_Click(object sender, RoutedEventArgs e)
        {
        }

        private void rdoTaxKind_Tr_Click(object sender, RoutedEventArgs e)
        {
        }
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts as a click on the login button and is marked handled; every other key
            // re-runs the Caps Lock check.
            if (e.Key == Key.Return)
            {
                btnLogin.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                e.Handled = true;
            }
            else
            {
                GMod.CheckCapsLock(txtPassword);
            }
        }

        private void btnFindIDPwd_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/html/millennium/findidpw.php") { UseShellExecute = true });
        }

        private void Label_Mousemove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#22362");
        }

    }
}
