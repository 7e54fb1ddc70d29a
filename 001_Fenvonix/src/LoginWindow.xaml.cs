/*
 * Runs the second login step of a WPF app. Window_Loaded restores the saved ID, password and check
 * boxes from user settings and shows version, license holder and days to expiry. It also loads a
 * banner notice and the five newest notices from a remote MySQL database into two fields.
 * Window_ContentRendered then shows capacity and OS warnings, fills the notice controls from those
 * fields, sets focus and may auto-click login, so the loading must finish first. A login is
 * accepted after a credential query, a user-info load and license and security checks, and then
 * MainWindow opens. Window_Closing writes the field values back to settings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.IO;
using Fenvonix.Modules;
using ZalneVia;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using System.Text;
using Fenvonix.BaseClasses;
using MjWpfControls;
using System.Diagnostics;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using System.Windows.Media.Imaging;
using MjWpfForms;

using ZalneVia.DB;
using System.Data.Common;

namespace Fenvonix
{
    /// <summary>
    /// LoginWindow.xaml 에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Current pack-resource folder for culture images. ChangeCultureImage compares against it
        /// and skips reloading the background when the folder is unchanged.
        /// </summary>
        private string m_imageRoot = "/Images/";

        /// <summary>
        /// Set by the constructor. When true, IsLoginOk leaves out the password condition, and the
        /// password and save-password box are neither restored on load nor saved on close.
        /// </summary>
        private bool m_RegLoginYn;

        /// <summary>
        /// Set just before Close on the login path, so Window_Closing can tell a hand-off to
        /// MainWindow from a plain dismissal.
        /// </summary>
        private bool m_isLoginSucc = false;
        /// <summary>
        /// Set just before Close on the back path, so Window_Closing leaves the splash screen
        /// alone.
        /// </summary>
        private bool m_isMoveBack = false;
        /// <summary>
        /// Days from today until the license expiration, filled in Window_Loaded.
        /// </summary>
        private TimeSpan m_tsExpire;

        /// <summary>
        /// Host for the notice database. SetWebNotice may replace it with a configured server's
        /// host before LoadNotice connects.
        /// </summary>
        private string MJ_WEB_DB_HOST = "203.0.113.10";
        private string m_sNotice;       //*환경 공지사항 상단 상시 공지
        private DataTable m_dtNotice;   //*환경 공지사항 하단 공지사항 리스트

        public LoginWindow(bool _bRegLoginYn = false)
        {
            InitializeComponent();

            // The flag is only stored here. It takes effect in IsLoginOk, Window_Loaded and
            // Window_Closing.
            m_RegLoginYn = _bRegLoginYn;
        }

        #region << 버튼 컨트롤 >>

        // [이전] 버튼
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Close below, because Close raises Window_Closing, which reads
            // this flag.
            m_isMoveBack = true;

            (System.Windows.Application.Current as App).AppDbClose();
            GVar.License = new LicenseInfo();

            LoginFirstWindow win = new LoginFirstWindow(true);
            win.Show();

            this.Close();
        }

        // [확인] 버튼
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The text box itself is trimmed, so the trimmed ID is what gets queried, added to the
            // recent list and saved to settings on close.
            cmbUserID.Text = cmbUserID.Text.Trim();

            if (cmbUserID.Text == string.Empty)
            {
                MessageBox.Show("아이디를 입력해 주십시요.");
                cmbUserID.Focus();
                return;
            }

            // IsLoginOk checks the credentials and also loads the login user through
            // GMod.LoadLoginUserInfo. A false covers a wrong ID or password, a hidden employee or
            // office, a failed query, or a failed user load.
            if (!IsLoginOk())
            {
                MessageBox.Show("아이디와 암호가 일치하지 않거나, 사용중단 된 아이디 또는 사업장입니다.\n\n※ 최초 접속인 경우, 아이디는 ADMIN 이며 암호는 비우고 엔터키를 치세요.", "로그인 실패");
                txtPassword.Focus();
                return;
            }

            // Runs only after a successful credential check. The user-count and security checks
            // that follow can each stop the login and leave this window open.
            GVar.ConnectMng.UpdateLoginInfo();

            if (!GVar.ConnectMng.CheckLicenseUserCount(this))
            {
                return;
            }

            if (!GMod.CheckSecurityAll(GVar.LoginUser.UserCode))
            {
                return;
            }

            // Set before Close so Window_Closing keeps the splash screen open for MainWindow.
            m_isLoginSucc = true;

            // Adds the ID to the list bound to the combo box. Window_Closing serializes that same
            // list back into settings.
            ZalneVia.RecentListUtil.Insert(cmbUserID.ItemsSource as List<string>, cmbUserID.Text);

            // Starts a helper executable, except for demo users or when the config value checked
            // in MjDataRepairHideStartYn is "1".
            MjDataRepairHideStart();

            MainWindow win = new MainWindow();
            win.Show();
            this.Close();
        }
        #endregion

        #region << 메서드 >>

        /// <summary>
        /// Builds a query for the code of an employee with a matching login_id, where both the
        /// employee and its office have hidden=0. Only the first row is read, and the reader is
        /// closed on both paths. The result is whatever GMod.LoadLoginUserInfo returns for that
        /// code.
        /// </summary>
        private bool IsLoginOk()
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.Append("SELECT e.code FROM employees e");
            sbSql.Append(" INNER JOIN offices o ON e.ocode = o.code");
            sbSql.Append(" WHERE e.hidden=0");
            sbSql.Append(" AND o.hidden=0");
            // The ID goes through GVar.Db.AddSlashes before it is placed inside the quoted
            // literal.
            sbSql.AppendFormat(" AND e.login_id = '{0}'", GVar.Db.AddSlashes(cmbUserID.Text));
            if (!m_RegLoginYn)
            {
                // The stored value is compared with the SHA-256 hash of the typed password. An
                // empty password is hashed too, which matches the blank ADMIN password named in
                // the failure message.
                sbSql.AppendFormat(" AND e.login_passwd = '{0}'", Crypto.GetSHA256Hash(txtPassword.Password));
            }

            string sSql = sbSql.ToString();
            // A failed query is treated the same as no matching row.
            if (!GVar.Db.ExecuteReader(sSql, out DbDataReader dr, true))
            {
                return false;
            }

            if (!dr.Read())
            {
                dr.Close();
                return false;
            }

            // The code column is unboxed as int before the reader closes.
            int iUserCode = (int)dr["code"];
            dr.Close();

            return GMod.LoadLoginUserInfo(iUserCode);
        }

        #region << 폼 이벤트 >>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the product name in front of the title set in XAML.
            this.Title = string.Format("{0} {1}", GMod.GetApplicationProductName(), this.Title);

            ControlsUtil.CenterWindowOnPrimaryScreen(this);           

            SetTotalImage();

            lblVer.Content = "Ver." + GVar.AppVer;
            lblCompInfo.Content = string.Format("상호[ID] : {0}[{1}]", GVar.License.RegisterName, GVar.License.RegisterID);

            // If ExpirationDate is 7 days after today, Days is 7 and the text turns red below. A
            // gap of 10 or more keeps the default colour, and a past date gives a negative count.
            m_tsExpire = GVar.License.ExpirationDate - DateTime.Today;
            txtExpDate.Text = string.Format("사용기한: {0:yyyy-MM-dd} ({1}일)", GVar.License.ExpirationDate, m_tsExpire.Days);
            if (m_tsExpire.Days < 10)
            {
                txtExpDate.Foreground = Brushes.Red;
            }

            btnDown.Visibility = Visibility.Hidden;


            // The editable text box inside the combo box template is found by its part name so
            // typed IDs are upper-cased. This depends on the template already being applied when
            // Loaded runs.
            TextBox tbkeyin = cmbUserID.Template.FindName("PART_EditableTextBox", cmbUserID) as TextBox;
            tbkeyin.CharacterCasing = CharacterCasing.Upper;

            cmbUserID.Text = Settings.Default.Login2ID;
            if (m_RegLoginYn == false)
            {
                // Decrypted with GVar.CRYPT_KEY, the same key Window_Closing uses to encrypt it.
                txtPassword.Password = Crypto.DecryptAES128(Settings.Default.Login2Passwd, GVar.CRYPT_KEY);
                chkSavePwd.IsChecked = Settings.Default.Login2PasswdSaved;
            }
            chkAutoLogin.IsChecked = Settings.Default.Login2Auto;

            // Rebuilds the recent-ID list from the string that RecentListUtil.GetString writes on
            // close.
            cmbUserID.ItemsSource = ZalneVia.RecentListUtil.LoadList(Settings.Default.Login2IdRecent);

            // Runs synchronously, so m_sNotice and m_dtNotice are set before ContentRendered reads
            // them. If loading throws, the exception is swallowed and both stay null.
            SetWebNotice();           
        }

        private void SetTotalImage()
        {
        }

        private void ChangeCultureImage(string cultureName)
        {
            string sImageRoot = GMod.GetCultureImagePath(cultureName);
            if (m_imageRoot == sImageRoot)
            {
                return;
            }

            m_imageRoot = sImageRoot;

            // The file name is appended to the culture folder to form a pack URI for the window
            // background.
            Background = new ImageBrush(new BitmapImage(new Uri($"pack://application:,,,{m_imageRoot}로그인창배경.png")));
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // A MaxDbSize of 0 or less skips the warning. For example, with MaxDbSize 30720 and
            // CurDbSize 25000, 5720 is left, which is under 10240, so the warning shows.
            if(GVar.License.MaxDbSize > 0 && GVar.License.MaxDbSize - GVar.License.CurDbSize < 10240)
			{
                ZalneVia.MsgBox.ShowInformation("현재 사용 가능한 DB용량이 얼마남지 않았습니다.\n용량이 초과되면 제품사용이 불가능하므로 미리 용량을 증설 신청하시기 바랍니다.\n\n용량은 20MB단위로 증설가능하며, 20MB당 매월 4,400원입니다.\n(단, 금액은 변동될 수 있으니, 정확한 금액은 문의바랍니다.)\n\n입금계좌: 농협 000-00-000000 홍길동(예시소프트)\n문의: 0000-0000", "DB용량 확인!");
            }

            // The OS enum is compared by its underlying integer value.
            if((int)GVar.MyPC.OS < 80)
			{
                ZalneVia.MsgBox.ShowInformation("※천년경영3 윈도우XP 업데이트 지원 중단 안내.\n\n천년경영3에 사용 중인 MicroSoft용 모듈에서 더 이상 윈도우XP를 지원하지 않아, 2020년 4월 1일 이후로 배포되는 버전은 윈도우XP에 설치가 불가능합니다.\n\n계속적인 천년경영3 업데이트를 위해 윈도우7이상(윈도우10 권장)으로 업그레이드하셔야 합니다.", "윈도우XP 지원 중단 안내");
            }

            // Runs synchronously and only copies the notice data loaded during Window_Loaded into
            // the controls.
            ViewNoticeAsync();

            // ID, 패스워드에 포커스 주기
            if (cmbUserID.Text == string.Empty)
            {
                cmbUserID.Focus();
            }
            else
            {
                txtPassword.Focus();
            }

            // 자동로그인
            if (chkAutoLogin.IsChecked == true)
            {
                // Raises the full btnLogin_Click path after focus is set. A failing auto-login
                // shows its message and leaves the window open.
                btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A blank ID does not overwrite the last saved one.
            if (cmbUserID.Text.Trim() != string.Empty)
            {
                Settings.Default.Login2ID = cmbUserID.Text;
            }

            Settings.Default.Login2IdRecent = ZalneVia.RecentListUtil.GetString(cmbUserID.ItemsSource as List<string>);
            if (m_RegLoginYn == false)
            {
                // The password is kept, encrypted, only when save-password is checked. Otherwise
                // the stored value is cleared.
                Settings.Default.Login2Passwd = chkSavePwd.IsChecked == true ? Crypto.EncryptAES128(txtPassword.Password, GVar.CRYPT_KEY) : string.Empty;
                Settings.Default.Login2PasswdSaved = chkSavePwd.IsChecked == true;
            }
            Settings.Default.Login2Auto = chkAutoLogin.IsChecked == true;
            Settings.Default.Save();

            // Reached when the window closes without a login or back navigation, for example by
            // Escape. Any error from closing the splash screen is ignored.
            if (!m_isLoginSucc && !m_isMoveBack)
            {
                try
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }
                catch (Exception)
                { }
            }

            // 한글을 CAPITAL로 바로 입력되는 문제 해결
            InputMethod.Current.ImeConversionMode = ImeConversionModeValues.Native;
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box logs in directly, and Handled stops further processing
                // of the key.
                btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }
            else
            {
                // Every other key updates the caps-lock check for the password box.
                GMod.CheckCapsLock(txtPassword);
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // ESC키 누르면 창 닫음
                this.Close();
            }
        }

        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selects the whole password on focus so typing replaces it.
            txtPassword.SelectAll();
        }

        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
        }

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ControlsUtil.MyMoveFocus(sender, e, false);
        }
        #endregion

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppUpdate appUpdate = new AppUpdate();
            // The login window closes only when the update window reports true.
            if (!appUpdate.ShowUpdateWindow(this, true))
            {
                return;
            }

            Close();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
        }

        #region << 기타 이벤트 및 함수들 >>
        private void GetRegistrationInfo()
        {
            // Close is requested when PrevCheck fails, and then the default license options are
            // applied.
            if (PrevCheck() == false)
            {
                this.Close();
            }

            // 기본 사용자
            GVar.License.SetLicenseOptions_MDB();
        }


        /// <summary>
        /// An empty stored serial sends the check to ChkDemoEnd. Otherwise the stored serial must
        /// equal GetSerialNumber for the fixed key. On a mismatch the user may open registration,
        /// and the check fails if the license is still demo afterwards. A match marks the license
        /// as non-demo.
        /// </summary>
        private bool PrevCheck()
        {
            string sDate = string.Empty;

            sDate = Settings.Default.Serialnum;
            if (sDate == "")
              return  ChkDemoEnd();

            if (GetSerialNumber(6786700) != sDate)
            {
                if (MsgBox.ShowYesNo("제품버전과 인증번호가 일치하지 않습니다!\n\n제품버전에 맞는 인증번호를 입력하시겠습니까?", "제품등록 관리자", false) == MessageBoxResult.No)
                    return false;

                RegManageWindow win = new RegManageWindow(RegManageWindow.RegMode.BASIC, false);
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.ShowDialog();

                if (GVar.License.IsDemoUser)
                    return false;
            }
            else
            {
                GVar.License.IsDemoUser = false;
            }

            return true;
        }

        private bool ChkDemoEnd()
        {
            // Checks the demo first-use date, which is kept both in ConfigDB "UseDay" and in
            // Settings.UseDay. It then limits demo use by elapsed days and by the number of sale_d
            // plus buy_d rows.
            string tmpDate = string.Empty;
            string sDate = string.Empty;
            string newUse = string.Empty;
            string tSql = string.Empty;
            double totCnt = 0;

            DateTime saveDate;
            DateTime curDate = DateTime.Today;
            TimeSpan DeptDate;
            DateTime tmpParsed;
            DateTime sParsed;
            int resultData;

            do
            {
                tmpDate = GVar.ConfigDB.GetValue("UseDay", "");
                sDate = Settings.Default.UseDay;
                // When the two copies differ, an empty or unparsable side takes the other side's
                // value. If both parse, the earlier date is copied to the other side. Example: a
                // config date 10 days before the settings date is copied into settings.
                if (tmpDate != sDate)
                {
                    if (tmpDate == string.Empty || !DateTime.TryParse(tmpDate, out tmpParsed))
                    {
                        newUse = sDate;
                        GVar.ConfigDB.SetValue("UseDay", newUse);
                    }
                    else if (sDate == string.Empty || !DateTime.TryParse(sDate, out sParsed))
                    {
                        newUse = tmpDate;
                        Settings.Default.UseDay = newUse;
                        Settings.Default.Save();
                    }
                    else if (tmpParsed.CompareTo(sParsed) < 0)
                    {
                        newUse = tmpDate;
                        Settings.Default.UseDay = newUse;
                        Settings.Default.Save();
                    }
                    else
                    {
                        newUse = sDate;
                        GVar.ConfigDB.SetValue("UseDay", newUse);
                    }
                }
                else
                {
                    newUse = tmpDate;
                }

                // If neither copy holds a date, today is written to both.
                if (newUse == "")
                {
                    curDate = DateTime.Today;
                    newUse = curDate.ToString("yyyy-MM-dd");
                    GVar.ConfigDB.SetValue("UseDay", newUse);
                    Settings.Default.UseDay = newUse;
                    Settings.Default.Save();
                }

                saveDate = Convert.ToDateTime(newUse); //'사용날짜 Convert.Todate로 바꾸어 변수에 담아 놓습니다.
                DeptDate = curDate - saveDate;

                // Math.Abs means a saved date more than 60 days in the future also triggers the
                // prompt. A gap of 61 days prompts, and a gap of 60 passes.
                if (!(Math.Abs(DeptDate.TotalDays) > 60))
                    break;

                // Defaults to 1, so a dialog closed without confirming counts as a refusal and the
                // check fails.
                resultData = 1;
                CheckDemoWinodw win = new CheckDemoWinodw(0);
                win.Owner = this.Owner;

                if (win.ShowDialog() == true)
                {
                    resultData = win.m_iCheckType;
                }

                // A result of 0 opens registration and continues only if the license is no longer
                // demo. A result of 2 repeats the loop, which re-reads the dates and may prompt
                // again.
                if (resultData == 0)
                {
                    RegManageWindow win2 = new RegManageWindow(RegManageWindow.RegMode.BASIC, false);
                    win2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    win2.ShowDialog();

                    if (!GVar.License.IsDemoUser)
                        break;

                    return false;
                }
                else if (resultData == 1)
                {
                    return false;
                }
            } while (resultData == 2);

            tSql = "select count(*) as cnt from sale_d";
            // The row counts are read as strings and parsed as doubles, then summed across both
            // tables.
            totCnt = double.Parse(GVar.Db.ExecuteScalar(tSql, false));

            tSql = "select count(*) as cnt from buy_d";
            totCnt += double.Parse(GVar.Db.ExecuteScalar(tSql, false));

            // A total of 3000 or more needs registration to continue. A total between 2001 and
            // 2999 only shows how many rows exist. For example, 2500 shows the count and returns
            // true.
            if (totCnt >= 3000)
            {
                if (MsgBox.ShowYesNo("등록된 매입,정비자료수가 3000건이 넘어 데모버전 사용이 만료되었습니다!\n\n정품등록을 하시겠습니까?", "제품등록 관리자", false) == MessageBoxResult.No)
                {
                    return false;
                }

                RegManageWindow win = new RegManageWindow(RegManageWindow.RegMode.BASIC, false);
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.ShowDialog();

                if (GVar.License.IsDemoUser)
                {
                    return false;
                }
            }
            else if (totCnt > 2000)
            {
                string msgText = string.Format("현재 등록된 매입,정비자료수는 {0}건 입니다.", totCnt.ToString());
                msgText += "\n\n등록건수가 3000건이상이 되면 데모버전 사용이 만료됩니다.";
                MessageBox.Show(msgText, "확인");
            }

            return true;
        }

        private string GetSerialNumber(object _fKey)
        {
            string sResult = string.Empty;
            string _fYear = string.Empty;
            string _fDate = string.Empty;

            try
            {
                string[] Check = GVar.AppVer.Split('.');
                _fYear = Check[0];
                _fDate = Check[1].PadLeft(2, '0');
                // The result is key times (major + 0.minor), rounded. The minor part is padded to
                // two digits. Example: key 1000 with AppVer "3.5" gives 1000*0.05 + 1000*3 = 3050.
                // A minor of "12" would use 0.12 instead.
                sResult = Math.Round(double.Parse((double.Parse((double.Parse(_fKey.ToString()) * double.Parse((double.Parse("0." + _fDate)).ToString())).ToString()) + double.Parse(_fKey.ToString()) * double.Parse(_fYear)).ToString())).ToString();
            }
            catch (Exception er)
            {
                // An AppVer without a '.' or a non-numeric part ends up here, and an empty string
                // is returned. An empty string never equals a non-empty stored serial.
                MessageBox.Show(er.Message, "Reg Receive Error!");
                return sResult;
            }

            return sResult;
        }

        /// <summary>
        /// Runs an online certificate check using the stored member ID and cert key, where an empty
        /// key counts as 0. It keeps a countdown in ConfigDB "cntstop", which defaults to 20.
        /// Results -1, 0 and 4, and result 3 with no internet and no USB lock, each use up one run
        /// and warn. Result 1 refreshes the stored values, result 2 fails, and result 3 with
        /// internet passes.
        /// </summary>
        private bool DBConfirm()
        {
            string _dbso = string.Empty;
            string _dbsn = string.Empty;
            string _reout = string.Empty;
            int _reout_int;

            _dbso = GVar.ConfigDB.GetValue("mjmemberid", "").ToString();

            int _gkey;

            if (GVar.ConfigDB.GetValue("certkey", "0").ToString() == "")
                _gkey = 0;
            else
                _gkey = int.Parse(GVar.ConfigDB.GetValue("certkey", "0").ToString());

            _dbsn = _dbso;
            int certkey_gkey = _gkey;
            int Sendkey;
            int UseCnt;
            Sendkey = ModDBKey.CheckOnlineCert(20, _dbso, _gkey, out _reout, out _reout_int);
            if (Sendkey == -1 || Sendkey == 0)
            {
                UseCnt = int.Parse(GVar.ConfigDB.GetValue("cntstop", 20.ToString()).ToString());
                // Example: with a counter of 1, this run drops it to 0, warns that 0 runs remain
                // and succeeds. The next run sees 0, clears the member ID and fails.
                if (UseCnt <= 0)
                {
                    GVar.ConfigDB.SetValue("mjmemberid", "");
                    _dbso = "";
                    System.Windows.MessageBox.Show("정상적인 인증을 거치지 않아 차단되었습니다.", "확인");
                    return false;
                }
                UseCnt -= 1;
                GVar.ConfigDB.SetValue("cntstop", UseCnt.ToString());
                System.Windows.MessageBox.Show("데이터베이스 인증 확인이 필요합니다.(ID:" + _reout + ")\n\n"
                    + "본 소프트웨어는 구매한 제품수 만큼 사용가능합니다.\n\n"
                    + "프로그램을 신규 구매거나, 키락없이 인터넷이 안되는 환경에서 사용할 때도 본 인증확인 메시지가 팝업됩니다.\n\n"
                    + string.Format("앞으로 {0}회 실행 후 프로그램이 실행되지 않습니다.", UseCnt.ToString())
                    + "\n\n중단되기 전에 당사로 연락하여 인증을 확인하세요.\n\n"
                    + "문의: 0000-0000", "확인");

                // The ID returned by the check is stored even though authentication was not
                // confirmed.
                GVar.ConfigDB.SetValue("mjmemberid", _reout);
            }
            else if (Sendkey == 1)
            {
                // On success the returned ID and key replace the local ones. They are written back
                // at the end of the method if they changed.
                _dbso = _reout;
                _gkey = _reout_int;

                UseCnt = int.Parse(GVar.ConfigDB.GetValue("cntstop", 20.ToString()).ToString());
                // A successful check restores the counter to 20 if it had been lowered.
                if (UseCnt < 20)
                    GVar.ConfigDB.SetValue("cntstop", 20.ToString());

                if (_dbsn != _dbso)
                {
                    if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"AppAssistNet.exe"))
                    {
                        // A changed member ID is passed to the helper executable. If the helper is
                        // missing, the check fails.
                        Process.Start(System.AppDomain.CurrentDomain.BaseDirectory + @"AppAssistNet.exe", "/rgs2;p=" + 20.ToString() + ";i=" + _dbso.ToString());
                    }
                    else
                    {
                        MessageBox.Show("AppAssistNet.exe 파일을 찾을 수 없습니다.\n데이터베이스 인증을 위한 필수 파일입니다.", "확인");
                        return false;
                    }
                }
            }
            else if (Sendkey == 2)
            {
                return false;
            }
            else if (Sendkey == 3)
            {
                if (!IsInternetAvailable())
                {
                    // USB LOCK 확인..
                    if (ModDBKey.CheckUsbLockYn(20))
                    {
                        //메시지 띄울 필요없이 그냥 지나가기.
                        GVar.License.IsUsbKeyLogin = true;
                        return true;
                    }
                    else
                    {
                        GVar.License.IsUsbKeyLogin = false;

                        UseCnt = int.Parse(GVar.ConfigDB.GetValue("cntstop", 20.ToString()).ToString());
                        if (UseCnt <= 0)
                        {
                            GVar.ConfigDB.SetValue("mjmemberid", "");
                            _dbso = "";
                            System.Windows.MessageBox.Show("정상적인 인증을 거치지 않아 차단되었습니다.", "확인");
                            return false;
                        }
                        UseCnt -= 1;
                        GVar.ConfigDB.SetValue("cntstop", UseCnt.ToString());
                        System.Windows.MessageBox.Show("데이터베이스 인증 확인이 필요합니다.(ID:" + _reout + ")\n\n"
                            + "본 소프트웨어는 구매한 제품수 만큼 사용가능합니다.\n\n"
                            + "프로그램을 신규 구매거나, 키락없이 인터넷이 안되는 환경에서 사용할 때도 본 인증확인 메시지가 팝업됩니다.\n\n"
                            + string.Format("앞으로 {0}회 실행 후 프로그램이 실행되지 않습니다.", UseCnt.ToString())
                            + "\n\n중단되기 전에 당사로 연락하여 인증을 확인하세요.\n\n"
                            + "문의: 0000-0000", "확인");

                        GVar.ConfigDB.SetValue("mjmemberid", _reout);
                    }
                }
            }
            else if (Sendkey == 4)
            {
                UseCnt = int.Parse(GVar.ConfigDB.GetValue("cntstop", 20.ToString()).ToString());
                if (UseCnt <= 0)
                {
                    GVar.ConfigDB.SetValue("mjmemberid", "");
                    _dbso = "";
                    System.Windows.MessageBox.Show("정상적인 인증을 거치지 않아 차단되었습니다.", "확인");
                    return false;
                }
                UseCnt -= 1;
                GVar.ConfigDB.SetValue("cntstop", UseCnt.ToString());
                System.Windows.MessageBox.Show("데이터베이스 인증 확인이 필요합니다.(ID:" + _reout + ")\n\n"
                    + "본 소프트웨어는 구매한 제품수 만큼 사용가능합니다.\n\n"
                    + "프로그램을 신규 구매거나, 키락없이 인터넷이 안되는 환경에서 사용할 때도 본 인증확인 메시지가 팝업됩니다.\n\n"
                    + string.Format("앞으로 {0}회 실행 후 프로그램이 실행되지 않습니다.", UseCnt.ToString())
                    + "\n\n중단되기 전에 당사로 연락하여 인증을 확인하세요.\n\n"
                    + "문의: 0000-0000", "확인");

                GVar.ConfigDB.SetValue("mjmemberid", _reout);
            }
            // Persists only what changed. In the blocking branches _dbso was set to "", so the
            // member ID is cleared again here.
            if (_dbsn != _dbso)
            {
                GVar.ConfigDB.SetValue("mjmemberid", _dbso);
            }

            if (certkey_gkey != _gkey)
            {
                GVar.ConfigDB.SetValue("certkey", _gkey.ToString());
                // The new key is stored both under "certkey" and under a name with the suffix 20.
                GVar.ConfigDB.SetValue("certkey_" + 20.ToString(), _gkey.ToString());
            }
            return true;
        }

        private bool IsInternetAvailable()
        {
            try
            {
                // Any successful DNS resolution of a public host counts as online. Only a
                // SocketException is turned into false, and other exceptions propagate.
                Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private void cmbUserID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the ID box moves to the password box instead of logging in.
                txtPassword.Focus();
                e.Handled = true;
            }
        }
        #endregion
        #endregion

        private void btnClearIds_Click(object sender, RoutedEventArgs e)
        {
            var items = cmbUserID.Items;
            // A list whose first item is empty is treated as empty.
            if (items.Count == 0 || items[0].ToString() == string.Empty)
            {
                ZalneVia.MsgBox.ShowInformation("최근 로그인 한 ID 리스트가 없습니다.", "ID초기화");
                return;
            }

            if (ZalneVia.MsgBox.ShowYesNo("최근 로그인 한 ID 리스트를 모두 삭제하시겠습니까?", "ID초기화", false) == MessageBoxResult.No)
            {
                return;
            }

            var items1 = cmbUserID.ItemsSource as List<string>;
            if (items1 == null)
            {
                MsgBox.ShowInformation("알 수 없는 오류가 발생하였습니다.", "ID초기화");
                return;
            }
            else
            {
                // The list is reset to ADMIN alone. Window_Closing then saves this shortened list
                // to settings.
                items1.Clear();
                items1.Add("ADMIN");

                // List<string> raises no change notifications, so ItemsSource is cleared and set
                // again to make the combo box show the new contents.
                cmbUserID.ItemsSource = null;
                cmbUserID.ItemsSource = items1;
            }

            var strMessage = "ID초기화를 완료하였습니다.";
            FloatMsg.Show(strMessage, this, false, 1000);
            // Disabled after one use, so the list cannot be cleared again in the same window.
            btnClearIds.IsEnabled = false;
        }

        private void MjDataRepairHideStart()
        {
            if (!MjDataRepairHideStartYn())
            {
                return;
            }

            string sLogFile = String.Empty;
            string sServerIp = String.Empty;
            string connsID = String.Empty;

            // The executable is looked up in the app base directory and started through the shell
            // with its working directory set to the current directory. If the file is missing,
            // nothing happens.
            connsID = "MJDataRepairHide_j3CS.exe";
            sLogFile = 20.ToString();
            sServerIp = GVar.Db.DbHost;

            if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + connsID))
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + connsID;
                startInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                // Arguments are space-separated in the order: the value 20, database host,
                // database user, database name.
                startInfo.Arguments = sLogFile + " " + sServerIp + " " + GVar.Db.DbUser + " " + GVar.Db.DbName;

                Process.Start(startInfo);
            }
        }

        private bool MjDataRepairHideStartYn()
        {
            if(GVar.License.IsDemoUser)
            {
                return false;
            }

            // Config value "1" turns off the helper launch. The default "0" allows it.
            if (GVar.ConfigDB.GetValue("실시간점검사용안함", "0") == "1")
            {
                return false;
            }

            return true;
        }

        private bool UseMjDataRepairHide()
        {
            // True when at least one process with this name is running.
            if (System.Diagnostics.Process.GetProcessesByName("MJDataRepairHide_j3MDB").Length < 1)
            {
                return false;
            }

            return true;
        }

        private void btnSmartLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the page in the default browser through shell execution.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/html/millennium/smart_main.php") { UseShellExecute = true });
        }

        private void btnPdaLink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/html/millennium/order_main.php") { UseShellExecute = true });
        }

        private void btnPosLink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.shop.example/") { UseShellExecute = true });
        }

        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || e.AddedItems.Count == 0)
            {
                return;
            }
        }

        private void visibleSetOfOfflineMode()
        {
            // Collapsed, unlike Hidden, also frees the layout space these controls use.
            btnDown.Visibility = Visibility.Collapsed;
            btnUpdate.Visibility = Visibility.Collapsed;
            btnClearIds.Visibility = Visibility.Collapsed;
            txtExpDate.Visibility = Visibility.Collapsed;
        }

        private void btnResearch_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor.example/html/millennium/customer_satisfaction.php") { UseShellExecute = true });
        }

        private void MjPl6960HideStart()
        {
            if (!MjPl6960HideStartYn())
            {
                return;
            }

            string sLogFile = String.Empty;
            string sServerIp = String.Empty;
            string connsID = String.Empty;

            // Follows the same launch pattern and arguments as MjDataRepairHideStart, with a
            // different executable.
            connsID = "Pl6960HideMake.exe";
            sLogFile = 20.ToString();
            sServerIp = GVar.Db.DbHost;

            if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + connsID))
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + connsID;
                startInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                startInfo.Arguments = sLogFile + " " + sServerIp + " " + GVar.Db.DbUser + " " + GVar.Db.DbName;

                Process.Start(startInfo);
            }
        }

        private bool MjPl6960HideStartYn()
        {
            return true;
        }

        private void SetWebNotice()
        {
            //*웹공지 디비정보 보정
            ServerInfo mqItem = null;
            // A named server entry with a non-empty host overrides the default notice host.
            // Otherwise the default is kept.
            mqItem = GVar.ServerData.GetServerByName("엠제이소프트_웹_로그인");

            if (mqItem != null && !string.IsNullOrEmpty(mqItem.host))
            {
                MJ_WEB_DB_HOST = mqItem.host;
            }

            LoadNoticeDbDataAsync();
        }

        private void LoadNoticeDbDataAsync()
        {
            // Every exception from LoadNotice is dropped so a notice failure cannot block login.
            // The notice fields keep their earlier values, which are null on the first load.
            try
            {
                LoadNotice();
            }
            catch
            {
            }
        }

        private void LoadNotice()
        {
            string selQuery = string.Empty;
            string strdecodestr;
            string strdecodeID;
            string strdecodePW;

            // The database name, user and password are stored encrypted and decrypted with
            // GVar.CRYPT_KEY when the connection opens.
            strdecodestr = "ENCRYPTED_DB_NAME_PLACEHOLDER";
            strdecodeID = "ENCRYPTED_DB_USER_PLACEHOLDER";
            strdecodePW = "ENCRYPTED_DB_PASSWORD_PLACEHOLDER";

            Database nDb = new DbMySQL();
            if (nDb.OpenDB(MJ_WEB_DB_HOST, Crypto.DecryptAES128(strdecodestr, GVar.CRYPT_KEY), Crypto.DecryptAES128(strdecodeID, GVar.CRYPT_KEY), Crypto.DecryptAES128(strdecodePW, GVar.CRYPT_KEY), true, ";allow user variables=true;") == false)
            {
                nDb.CloseDB(true);
            }

            // Takes the upgrade memo with the highest uid for programCode '96' as the banner text.
            selQuery = "SELECT a.up_info_memo";
            selQuery += " FROM upgrade AS a WHERE a.programCode = '96'";
            selQuery += " ORDER BY a.uid";
            selQuery += " DESC LIMIT 1";
            m_sNotice = nDb.ExecuteScalar(selQuery, true);

            // Takes the five newest notices by uid. reg_date is converted from Unix time by the
            // database.
            selQuery = "SELECT a.uid, a.subject, FROM_UNIXTIME(a.reg_date) AS reg_date";
            selQuery += " FROM mBoard_notice AS a";
            selQuery += " ORDER BY a.uid DESC";
            selQuery += " LIMIT 5";
            m_dtNotice = nDb.GetDataTable(selQuery, true, true);

            nDb.CloseDB(true);
        }

        private void ViewNoticeAsync()
        {
            // Any value other than an empty string is assigned, including null when loading
            // failed.
            if (m_sNotice != "")
            {
                txtNotice.Text = m_sNotice;
            }

            if (m_dtNotice != null && m_dtNotice.Rows.Count > 0)
            {
                List<NoticeItem> items = new List<NoticeItem>();

                foreach (DataRow dr in m_dtNotice.Rows)
                {
                    // Each row becomes a display item with the date formatted as yyyy-MM-dd and a
                    // link built from its uid.
                    items.Add(new NoticeItem
                    {
                        Title = dr["subject"].ToString(),
                        RegDate = Convert.ToDateTime(dr["reg_date"]).ToString("yyyy-MM-dd"),
                        Link = "https://www.vendor.example/html/millennium/customernotice.php?nuid=" + dr["uid"].ToString()
                    });
                }

                NoticeList.ItemsSource = items;
            }
        }

        private void NoticeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoticeItem notice = (NoticeList.SelectedItem as NoticeItem);

            if (notice != null)
            {
                // The selection is cleared after the link opens, so the same notice can be clicked
                // again. Clearing raises this handler again with no item, and the null check skips
                // it.
                Process.Start(new ProcessStartInfo(notice.Link) { UseShellExecute = true });
                NoticeList.SelectedItem = null;
            }
        }

        private void btnUpdateLink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/html/millennium/customerupgrade.php?site=cs3") { UseShellExecute = true });
        }

        /// <summary>
        /// Rows bound to NoticeList. Link is opened when a row is selected.
        /// </summary>
        class NoticeItem
        {
            public string Title { get; set; }
            public string RegDate { get; set; }
            public string Link { get; set; }
        }
    }
}
