/*
 * Signs a member in against a web login service, copies the key/value fields of its reply into
 * GVar.License, shows expiry and payment notices, and then hands over to LoginWindow.
 * Window_Loaded fills the ID and password, either from a one-time registry hand-off (GetReg) or
 * from saved settings, and ContentRendered may then press the login button by itself.
 * btnLogin_Click runs isValid, then IsLoginOk, which calls GetRegistrationInfo, the parse helpers
 * and, for new users, CreateNewDB. It then calls App.AppInit with the m_dbIP and m_dbName that
 * IsLoginOk stored, checks for other instances, and shows any pending notice from an admin MySQL
 * database before opening LoginWindow. Window_Closing runs on every close and saves the ID, the
 * recent-ID list, the password and the checkbox states, and m_isLoginSucc decides there whether
 * the splash screen is closed.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using DevExpress.Xpf.Core;

using ZalneVia;
using MjWpfForms;
using DevExpress.Xpf.Docking.Base;
using System.Diagnostics;

namespace Fenvonix
{
    public partial class LoginFirstWindow : Window
    {
        /// <summary>
        /// The parameterless constructor allows auto-login; only the bool overload can turn it off.
        /// </summary>
        public LoginFirstWindow() : this(false) { } 

        /// <summary>
        /// Application code sent as "appcode" to the web login, as the second field of the
        /// CreateNewDB request, and used in the registry value names I_20 and P_20 that GetReg
        /// reads.
        /// </summary>
        const int CS_APP_CODE = 20;

        /// <summary>
        /// Last image folder applied by ChangeCultureImage, kept so that asking again for the same
        /// folder skips reloading the background.
        /// </summary>
        string m_imageRoot = "/Images/";

        /// <summary>
        /// IsLoginOk clears these and then fills them from the "dbip", "db" and "uname" reply
        /// fields; btnLogin_Click passes the IP and name to AppInit.
        /// </summary>
        string m_dbIP = string.Empty;
        string m_dbName = string.Empty;
        string m_UserName = string.Empty;

        /// <summary>
        /// True when the reply field "isnew" is "1"; it makes IsLoginOk create the database and
        /// skip every expiry check.
        /// </summary>
        bool m_isNewUser;
        /// <summary>
        /// Failed IsLoginOk calls in this window's lifetime; it is never reset, so the limit counts
        /// all attempts together, not consecutive ones.
        /// </summary>
        int m_iTryLoginCount;
        /// <summary>
        /// Set once authentication passes and cleared again if the instance check fails;
        /// Window_Closing closes an active splash screen only while this is false.
        /// </summary>
        bool m_isLoginSucc;
        /// <summary>
        /// Set by GetReg only when registry credentials were used, and passed on to LoginWindow.
        /// </summary>
        bool m_RegLoginYn;
        /// <summary>
        /// When true, Window_ContentRendered does not raise the login click even if chkAutoLogin is
        /// checked.
        /// </summary>
        bool m_bDisableAutoLogin;

        /// <summary>
        /// DB서버 접속정보 - HOST
        /// </summary>
        private string DB_HOST = "203.0.113.10";
        /// <summary>
        /// DB서버 접속정보 - USER
        /// </summary>
        private string DB_USER = "48AF15249AC5884DD7C4AC9B350A0BBD";
        /// <summary>
        /// DB서버 접속정보 - PWD
        /// </summary>
        private string DB_PWD = "6B143302588496258F3C7D972C924861";
        /// <summary>
        /// DB서버 접속정보 - 공지사항 DB 이름
        /// </summary>
        private string DB_NAME = "98FC62241A119F4DFD3974157287C742";
        /// <summary>
        /// 만료예정 공지를 확인할DB
        /// </summary>
        private ZalneVia.DB.Database m_AdminDb;

        /// <summary>
        /// Builds the window, then replaces DB_HOST with the host of the server entry looked up by
        /// name, if that entry exists and has a non-empty host; otherwise the built-in host is
        /// kept.
        /// </summary>
        public LoginFirstWindow(bool _bDisableAutoLogin)
        {
            InitializeComponent();

            m_bDisableAutoLogin = _bDisableAutoLogin;

            // 외부망 IP 저장
            Fenvonix.Modules.ServerInfo _entity = GVar.ServerData.GetServerByName("서버점검및긴급공지");
            if (_entity != null && string.IsNullOrEmpty(_entity.host) == false)
            {
                DB_HOST = _entity.host;
            }
        }

        /// <summary>
        /// Runs the whole login sequence; on success this window is replaced by LoginWindow, on
        /// failure it stays open for another try unless a step closes it or shuts the app down.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string uid, passwd;

            // The demo button and a typed ID of "mj" both lead to the shared demo account with
            // fixed credentials. Because the ID box lower-cases input, typing "MJ" also lands
            // here.
            if (sender == btnDemoLogin || cmbUserID.Text.Trim() == "mj")
            {
                // This can only be true when the demo button was pressed with some other ID typed
                // in, so the user is told to clear the ID and nothing else happens.
                if (cmbUserID.Text.Trim() != string.Empty && cmbUserID.Text.Trim() != "mj")
                {
                    MsgBox.ShowInformation("[공용ERP 로그인]은 회원 id를 삭제 후 클릭하세요. 회원 id를 입력한 경우 [로그인]을 클릭해 주세요.", "");
                    return;
                }
                uid = "mj";
                passwd = "1111";
            }
            else
            {
                uid = cmbUserID.Text.Trim();
                passwd = txtPassword.Password.Trim();
            }

            // isValid shows its own message and moves focus, so the handler simply stops here.
            if (isValid(uid, passwd) == false)
            {
                return;
            }

            if (IsLoginOk(uid, passwd) == false)
            {
                m_iTryLoginCount++;
                // The third failure shows the limit message and closes the window, unless
                // chkCustomDB is checked, in which case attempts go on without limit. Example: the
                // first two failures only refocus, and the third ends the program.
                if (m_iTryLoginCount >= 3)
                {
                    if (chkCustomDB.IsChecked != true)
                    {
                        MsgBox.ShowInformation("제한된 암호 입력횟수(3번)를 초과하여 프로그램을 종료합니다.", "");
                        Close();
                        return;
                    }
                }
                // Focus returns to the password box when it is usable, otherwise to the ID box.
                if (txtPassword.IsEnabled == true)
                {
                    txtPassword.Focus();
                }
                else
                {
                    cmbUserID.Focus();
                }
                return;
            }

            // From here on, closing this window no longer closes an active splash screen.
            m_isLoginSucc = true;

            // 최근 로그인 ID 리스트
            if (uid != "mj")
            {
                RecentListUtil.Insert(cmbUserID.ItemsSource as List<string>, uid);
            }

            // AppInit gets the database address and name that IsLoginOk stored. If it fails and an
            // upgrade is in progress, the update window is shown first; either way the whole
            // application shuts down.
            if (((App)Application.Current).AppInit(m_dbIP, m_dbName, uid, false) == false)
            {
                if (AppDbPatch.IsAppUpgrading == true)
                {
                    Modules.AppUpdate appUpdate = new Modules.AppUpdate();
                    appUpdate.ShowUpdateWindow(this, false);
                }
                Application.Current.Shutdown();
                return;
            }

            // A failed instance check keeps the window open and clears the success flag, so a
            // later close will close the splash screen.
            if (((App)Application.Current).CheckMultipleInstances2(uid) == false)
            {
                m_isLoginSucc = false;
                return;
            }

            // Pending notice check against the admin database. Every branch, including errors,
            // ends in CloseDb, and login goes on whatever happens here.
            if (OpenDB() == true)
            {
                try
                {
                    string query = "";
                    //기존 공지테이블
                    query = string.Format("CALL GetNotices('{0}')", (GVar.License.RegisterDbIp ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''"));
                    
                    System.Data.DataTable dtMsg = m_AdminDb.GetDataTable(query, true, false);

                    if (dtMsg != null)
                    {
                        if (dtMsg.Rows.Count > 0)
                        {
                            // Only the first returned row is used; notice_no and force_show are
                            // read from it.
                            var configMng = GMod.GetUserConfig("NoticeWindow", 1);
                            var noticeNum = dtMsg.Rows[0]["notice_no"].ToString();
                            var forceShowNotice = dtMsg.Rows[0]["force_show"].ToString();

                            var ConfigKey = string.Format("SKIP_{0}", noticeNum);
                            // The skip flag is stored per notice under "SKIP_<notice_no>" in the
                            // "NoticeWindow" user config and defaults to "False", so a notice not
                            // seen before is shown. Example: notice 42 looks up SKIP_42. A stored
                            // value that bool.Parse rejects throws, and the catch below closes the
                            // database and carries on.
                            var ConfigKeyVal = configMng.GetValue(ConfigKey, false.ToString());
                            var SkipShowNotice = bool.Parse(ConfigKeyVal);

                            // force_show "1" shows the notice even when the user chose to skip it.
                            if(forceShowNotice.Equals("1"))
                            {
                                SkipShowNotice = false;
                            }

                            if (SkipShowNotice == false)
                            {
                                // The dialog receives the notice number and the force flag; its
                                // result does not change what follows, since both branches only
                                // close the database.
                                NoticeWindow noticeWindowDlg = new NoticeWindow();
                                noticeWindowDlg.m_uid = noticeNum;
                                noticeWindowDlg.force_show = forceShowNotice;
                                var _result = noticeWindowDlg.ShowDialog();

                                if (_result == true)
                                {
                                    CloseDb();
                                }
                                else
                                {
                                    CloseDb();
                                }
                            }
                            else
                            {
                                CloseDb();
                            }
                        }
                        else
                        {
                            CloseDb();
                        }
                    }
                    else
                    {
                        CloseDb();
                    }

                }
                catch (Exception ex)
                {
                    CloseDb();
                }
            }
            else
            {
                try
                {
                    CloseDb();
                }
                catch (Exception ex)
                {
                }
            }
            // LoginWindow is told whether the registry hand-off was used. Closing this window
            // afterwards triggers Window_Closing, which saves the login settings.
            LoginWindow login = new LoginWindow(m_RegLoginYn);
            login.Show();
            Close();
        }

        /// <summary>
        /// Checks run in this order: empty ID, numeric first character, demo confirmation, reserved
        /// names, then empty password. uid arrives already trimmed.
        /// </summary>
        private bool isValid(string uid, string pwd)
        {
            if (uid == string.Empty)
            {
                MsgBox.ShowInformation("회원 id를 입력하세요.\r\n\r\n체험판 사용자는 [공용ERP 로그인]을 누르세요!", "아이디 확인");
                this.cmbUserID.Focus();
                return false;
            }

            // Safe to take the first character because the empty case has already returned.
            // Example: "1abc" is rejected and "a1bc" is accepted.
            if (DataVerify.IsNumeric(uid.Substring(0, 1)) == true)
            {
                MsgBox.ShowInformation("아이디의 첫글자는 반드시 영문이어야 합니다.", "아이디 확인");
                this.cmbUserID.Focus();
                return false;
            }

            // The demo account needs a Yes to the confirmation prompt and no password; No returns
            // focus to the ID box.
            if (uid == "mj")
            {
                if (MsgBox.ShowYesNo("체험판은 공용 데이터를 사용하여 로그인 합니다.\r\n\r\n개별 데이터로 테스트를 원하시면 [회원 id] 입력 후\r\n\r\n[로그인]을 누르세요.", "체험판 로그인", true) == MessageBoxResult.No)
                {
                    this.cmbUserID.Focus();
                    return false;
                }
            }
            else
            {
                // root, admin and system are refused as IDs; any other ID must come with a
                // non-empty password.
                switch (uid)
                {
                    case "root":
                    case "admin":
                    case "system":
                        MsgBox.ShowInformation(uid + "은(는) 사용할 수 없는 아이디입니다.", "아이디 확인");
                        this.cmbUserID.Focus();
                        return false;
                    default:
                        if (pwd == string.Empty)
                        {
                            MsgBox.ShowInformation("비밀번호를 입력해 주십시요.", "비밀번호 확인");
                            this.txtPassword.Focus();
                            return false;
                        }
                        break;
                }

            }
            return true;
        }

        /// <summary>
        /// Authenticates through GetRegistrationInfo and then fills GVar.License from the reply. It
        /// returns false when authentication fails, a required field does not parse, database
        /// creation fails, the account is blocked, or the expiry confirmation is not typed. The
        /// fields are cleared first so a failed attempt cannot leave the previous attempt's
        /// database settings behind.
        /// </summary>
        private bool IsLoginOk(string uid, string upwd)
        {
            //초기화
            m_dbIP = string.Empty;
            m_dbName = string.Empty;
            m_UserName = string.Empty;
            m_isNewUser = false;

            string result;
            int errno;
            int csAppCode = CS_APP_CODE;
            string temp = string.Empty;

            int iExpireDate_IsDemo = 0;

            int iUseMonthlyFees;    //월사용요금

            // Error code 1 keeps the window open for a retry. Any other code, including 0 from a
            // reply that is not "[err]" or from an exception, closes the window before returning.
            if (GetRegistrationInfo(uid, upwd, csAppCode, out result, out errno) == false)
            {
                if (errno != 1)
                {
                    Close();
                }
                return false;
            }

            // WEB서비스에서 결과를 정상으로 보낸 경우 전체 데이터 문자열 파싱하여 DB IP와 DB Name을 추출한다.
            m_dbIP = Modules.NetUtil.WebResultParseData(result, "dbip");
            m_dbName = Modules.NetUtil.WebResultParseData(result, "db");
            // int.Parse has no fallback here, so a missing or non-numeric "is_expire" throws out
            // of this method.
            iExpireDate_IsDemo = int.Parse(Modules.NetUtil.WebResultParseData(result, "is_expire"));

            // RegisterDbIp is later sent to the GetNotices call in btnLogin_Click.
            GVar.License.RegisterDbIp = m_dbIP;
            GVar.License.RegisterDbName = m_dbName;

            // What is kept is Crypto.GetSHA1Hash applied to Crypto.GetMD5Hash of the typed
            // password, not the password itself.
            GVar.License.sLoginPass = Crypto.GetSHA1Hash(Crypto.GetMD5Hash(upwd));

            m_UserName = Modules.NetUtil.WebResultParseData(result, "uname");
            m_isNewUser = Modules.NetUtil.WebResultParseData(result, "isnew") == "1";

            GVar.License.IsDemoUser = Modules.NetUtil.WebResultParseData(result, "demo") == "1";
            GVar.License.RegisterID = uid;
            GVar.License.RegisterName = Modules.NetUtil.WebResultParseData(result, "uname");

            int validData;
            // These six fields are required, in the order regusr, tm_out, dbmax, dbcur, edate,
            // fee. The first one that fails to parse has its helper show the raw value and close
            // the window, and login stops; fields parsed before it stay set in GVar.License.
            if (WebResultParseDataToInt(result, "regusr", "유저수", out validData))
                GVar.License.UserLicenseNum = validData;
            else return false;
            if (WebResultParseDataToInt(result, "tm_out", "SleepTimeOut", out validData))
                GVar.License.DbSleepTimeOut = validData;
            else return false;
            if (WebResultParseDataToInt(result, "dbmax", "DB허용량", out validData))
                GVar.License.MaxDbSize = validData;
            else return false;
            if (WebResultParseDataToInt(result, "dbcur", "DB사용량", out validData))
                GVar.License.CurDbSize = validData;
            else return false;
            DateTime dt;
            if (WebResultParseDataToDate(result, "edate", "만료일자", out dt))
                GVar.License.ExpirationDate = dt;
            else return false;
            if (WebResultParseDataToInt(result, "fee", "사용요금", out validData))
                iUseMonthlyFees = validData;
            else return false;

            // hide_exp only hides the five-day warning below; the blocked and grace-period notices
            // are still shown.
            bool hide_exp = Modules.NetUtil.WebResultParseData(result, "hide_exp") == "1";

            bool cms_auto = Modules.NetUtil.WebResultParseData(result, "cms_auto") == "1";
            GVar.License.IsCmsAutoYn = cms_auto;

            // The raw "opt" string is handed to SetLicenseOptions without checking.
            GVar.License.SetLicenseOptions(Modules.NetUtil.WebResultParseData(result, "opt"));

            // As with is_expire, int.Parse throws when "img_sz" is missing or non-numeric.
            GVar.License.MaxImageSize = int.Parse(Modules.NetUtil.WebResultParseData(result, "img_sz").ToString());
            GVar.License.ImageFtpServerIP = Modules.NetUtil.WebResultParseData(result, "img_ip").ToString();
            GVar.License.ImageFtpUserID = Modules.NetUtil.WebResultParseData(result, "img_id").ToString();
            GVar.License.ImageFtpPassword = Modules.NetUtil.WebResultParseData(result, "img_pw").ToString();
            GVar.License.ImageFtpPort = Modules.NetUtil.WebResultParseData(result, "img_po").ToString();
            GVar.License.ImageFtpRemot = Modules.NetUtil.WebResultParseData(result, "img_re").ToString();
            GVar.License.RegisterID_Image = GVar.License.RegisterID;
            

            // The agency flag is set only when grp_id equals that exact value; any other non-empty
            // group leaves it unchanged.
            if (Modules.NetUtil.WebResultParseData(result, "grp_id").ToString() != "")
            {
                temp = string.Empty;

                if (Modules.NetUtil.WebResultParseData(result, "grp_id").ToString() == "hillstest")
                {
                    GVar.License.bHillsAgencyYn = true;
                }
            }

            // Non-demo users see the contact-collection dialog before any expiry notice.
            if (GVar.License.IsDemoUser == false)
            {
                CallCollectHpOrMail(uid);
            }

            // New users get the welcome message and then a database created through CreateNewDB on
            // port 10085. No expiry checks run for them.
            if (m_isNewUser)
            {
                MsgBox.ShowInformation(String.Format("{0}님 본 소프트웨어를 사용하여 주셔서 감사합니다.", m_UserName) + "\n" +
                    "고객님께서 사용할 데이터베이스를 자동으로 생성 및 준비합니다.\n생성시 " +
                    "데모버전(체험판)으로 등록되며,【60일】 동안 무료사용 가능합니다.\n\n" +
                    "- 데모 사용기한이 지나면 자동으로 접속이 차단됩니다.\n" +
                    "- 데모 사용기한이 지나도 자료는 최종접속일 + 15일까지 보관되었다가, 자동 삭제 됩니다.\n- 기간내 정식 사용자로 등록시 자료를 계속해서 사용 가능합니다.\n\n" +
                    "※ 동시 접속 제한수는【2명】입니다.\n\n" +
                    "기타 문의사항은【1500-0000】으로 전화주세요."
                    , ""
                );
                if (CreateNewDB(m_dbIP, 10085, uid, upwd) == false) { return false; }
            }
            else
            {
                // An "is_expire" value of 1 blocks login after showing the payment notice. Only
                // non-demo users get the monthly-fee line.
                if (iExpireDate_IsDemo == 1)
                {
                    string msg = string.Empty;
                    msg = "사용기간이 경과하여 접속이 중지 되었습니다.\n\n";
                    msg += "계속 사용을 원하시면 아래 계좌로 구독료를 입금해 주세요.\n\n";
                    msg += "구독료 만료일자: " + GVar.License.ExpirationDate.ToString("yyyy-MM-dd") + "\n\n";
                    msg += "입금계좌: 농협 000-00-000000 (예시상사)\n\n";
                    msg += "미사용 기간에 대한 데이터 관리비가 청구됩니다.\n\n";

                    if(!GVar.License.IsDemoUser)
                    {
                        msg += string.Format("구독료 비용 =  [월비용 {0:#,##0}원] + [미사용 기간 데이터 보관료]\n\n", iUseMonthlyFees);
                    }

                    ViewAppNotice(2, msg, uid);

                    return false;
                }
                // The warning covers expiry dates from today up to five days ahead. Example: an
                // expiry three days after today shows 3 remaining days, and expiry today shows 0.
                if (GVar.License.ExpirationDate >= DateTime.Today)
                {
                    if (GVar.License.ExpirationDate <= DateTime.Today.AddDays(5) && hide_exp == false)
                    {
                        int iExpireDate_Chk = 0;
                        TimeSpan ts_Expiration;

                        ts_Expiration = GVar.License.ExpirationDate - DateTime.Today;
                        iExpireDate_Chk = ts_Expiration.Days;

                        string msgHead = "사용기한이 얼마남지 않았습니다.\n\n";
                        msgHead += string.Format("{0:yyyy-MM-dd (dddd)}" + "24:00에 사용기한이 만료됩니다.", GVar.License.ExpirationDate) + "\n\n" + "남은일수: " + iExpireDate_Chk.ToString() + "일" + "\n\n";
                         
                        string msg = msgHead;
                        msg += "-----------------------------------------------\n\n"; ;
                        msg += "만료일까지 제품 이용료가 납부되지 않을 경우 만료일 5일 후 사용이 중지 됩니다.\n\n(데모 사용자는 만료일 바로 중지)\n\n제품 이용료를 만료일전에 꼭 납부해주세요.\n\n";
                        msg += "-----------------------------------------------\n\n";

                        if (!GVar.License.IsDemoUser)
                        {
                            string UseFeeChk = string.Format("사용요금: 매월 {0:#,##0}원" + "\n\n", iUseMonthlyFees);
                            msg += UseFeeChk + "입금계좌" + ": 농협 000-00-000000 (예시상사)" + "\n\n";
                        }

                        ViewAppNotice(2, msg, uid);
                    }
                }

                // Non-demo accounts past their expiry date on a non-holiday day must confirm the
                // grace period. The result of the is_holiday parse is ignored: a failed parse
                // leaves isHoliday at 0, but the helper has still shown its message and closed the
                // window.
                if (!GVar.License.IsDemoUser)
				{
						int isHoliday = 0;
						WebResultParseDataToInt(result, "is_holiday", "휴일여부", out isHoliday);
						if (isHoliday == 0 && GVar.License.ExpirationDate < DateTime.Today)
                {
                    // "hdate" is the stop date and is required; the day count in the message is
                    // the stop date minus today.
                    DateTime sDate; if (WebResultParseDataToDate(result, "hdate", "만료 연장일자", out dt)) sDate = dt;
                    else return false;

                    TimeSpan ts_Expiration = sDate - DateTime.Today;

                    string msg = "서버이용료 사용기한이 만료되었습니다.\n" +
                    "구독료 만료일자: " + GVar.License.ExpirationDate.ToString("yyyy-MM-dd") + "\n\n" +
                    ts_Expiration.Days.ToString() + "일 후 사용이 중지 될 예정입니다." +
                    "(중지일자: " + sDate.ToString("yyyy-MM-dd") + ")\n" +
                    "사용 중지일까지 꼭 납부해주세요." +
                    "\n\n-----------------------------------------------\n\n" +
                    string.Format("사용요금: 매월 {0:#,##0}원\n\n", iUseMonthlyFees) +
                    "입금계좌: 농협 000-00-000000 (예시상사)\n\n" +
                    "-----------------------------------------------\n\n" +
                    "고객님의 확인을 위해 아래 입력란에 만료확인 을 입력후 [확인]버튼을 누르면 실행됩니다.";
                    // The user must type exactly the confirmation phrase given in the message
                    // (surrounding spaces trimmed). Cancelling gives an empty string, and any
                    // other text refuses login.
                    if (ViewAppNotice(1, msg, uid).Trim() != "만료확인")
                    {
                        return false;
                    }
                }

                    
				}
            }
            return true;
        }

        /// <summary>
        /// Posts the login form and reports success only when the reply starts with "[ok]". An
        /// "[err]" reply with a "msg" field shows that message and sets errno from "cd". An "[err]"
        /// reply without "msg", or any other reply, shows the whole reply with errno 0. Exceptions
        /// are logged and also give errno 0.
        /// </summary>
        private bool GetRegistrationInfo(string uid, string upwd, int csAppCode, out string result, out int errno)
        {
            try
            {
                result = string.Empty;
                errno = 0;

                // Screen size as reported by WPF, for example "1920x1080".
                string resol = string.Format("{0}x{1}",
                    SystemParameters.PrimaryScreenWidth,
                    SystemParameters.PrimaryScreenHeight);

                // The version is sent as the application version followed by "/4".
                string appVer = string.Format("{0}/{1}", GVar.AppVer, 4);

                string somOut = "http://" + GVar.WAS_RALNETIA_URL + "/login/cs_login_v3.php";

                // ID, password and PC name are URL-encoded because they go into a form-encoded
                // body; the local IP and the numeric OS value are sent as they are.
                string enUid = Uri.EscapeDataString(uid);//인코딩
                string enPwd = Uri.EscapeDataString(upwd);//인코딩
                string enPcName = Uri.EscapeDataString(GVar.MyPC.MyComputerName);

                string postData = string.Format(
                    "&appcode={0}&uid={1}&passwd={2}&pcname={3}&pvip={4}&appver={5}&os={6}&scr={7}",
                    csAppCode, enUid, enPwd, enPcName, GVar.MyPC.LocalIPAddress, appVer, (int)GVar.MyPC.OS, resol);

                this.Cursor = Cursors.Wait;
                WaitDialog waitCtrl = new WaitDialog(this, "회원등록여부를 확인중입니다. 잠시만 기다려주세요...");

                result = Modules.NetUtil.GetWebPostResult(somOut, postData, Encoding.UTF8, Encoding.UTF8, false, Uri.EscapeDataString(uid));

                waitCtrl.Close();
                this.Cursor = Cursors.Arrow;

                if (!result.StartsWith("[ok]"))
                {
                    string errmsg;
                    if (result.StartsWith("[err]"))
                    {
                        errmsg = Modules.NetUtil.WebResultParseData(result, "msg");
                        if (errmsg == string.Empty)
                        {
                            errmsg = result;
                        }
                        else
                        {
                            Int32.TryParse(Modules.NetUtil.WebResultParseData(result, "cd"), out errno);
                        }
                    }
                    else
                    {
                        errmsg = result;
                    }

                    if (errmsg != string.Empty)
                    {
                        // A message containing "'keeping_" is shown after a fixed explanation that
                        // the ID cannot be used.
                        if (errmsg.Contains("'keeping_"))
                        {
                            MsgBox.ShowInformation("사용이 불가능한 회원id입니다.\n\n" + "메시지 원문:" + errmsg, "");
                        }
                        else
                        {
                            MsgBox.ShowInformation(errmsg, "");
                        }
                    }
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex, "");
                result = string.Empty;
                errno = 0;
                return false;
            }
        }

        /// <summary>
        /// Reads one reply field as an int. On failure it shows the title and the raw value, closes
        /// the window and returns false with iVal set to 0, but the caller still runs after this
        /// returns.
        /// </summary>
        private bool WebResultParseDataToInt(string resultAllText, string skey, string title, out int iVal)
        {
            string sVal = Modules.NetUtil.WebResultParseData(resultAllText, skey);
            if (!Int32.TryParse(sVal, out iVal))
            {
                MsgBox.ShowExclamation(string.Format("{0} 형식 오류!\n{0}: {1}", title, sVal), "");
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the int helper but uses DateTime.TryParse, which follows the current culture; on
        /// failure _date is DateTime.MinValue.
        /// </summary>
        private bool WebResultParseDataToDate(string resultAllText, string skey, string title, out DateTime _date)
        {
            string sVal = Modules.NetUtil.WebResultParseData(resultAllText, skey);
            if (!DateTime.TryParse(sVal, out _date))
            {
                MsgBox.ShowExclamation(string.Format("{0} 형식 오류!\n{0}: {1}", title, sVal), "");
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the given server over TCP to create the new user's database. It sends the ASCII
        /// text "/1;20;&lt;uid&gt;;&lt;passwd&gt;", does one read of up to 256 bytes, and succeeds
        /// only when the reply is exactly "1". Any other reply, such as "0" or "1\n", shows an
        /// error and closes the window.
        /// </summary>
        private bool CreateNewDB(string server, int port, string uid, string passwd)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                TcpClient client = new TcpClient(server, port);

                // ASCII encoding turns any non-ASCII character in the ID or password into '?'.
                String query = String.Format("/1;{0};{1};{2}", CS_APP_CODE, uid, passwd);

                Byte[] data = System.Text.Encoding.ASCII.GetBytes(query);
                // Get a client stream for reading and writing. 
                NetworkStream stream = client.GetStream();

                stream.Write(data, 0, data.Length);

                data = new Byte[256];
                String responseData = string.Empty;
                WaitDialog waitCtrl = new WaitDialog(this, "신규 DB 생성중입니다. 잠시만 기다려 주십시요.");

                Int32 bytes = stream.Read(data, 0, data.Length);
                responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);

                waitCtrl.Close();
                stream.Close();
                client.Close();

                if (responseData != "1")
                {
                    MsgBox.ShowError("데이터베이스 생성을 실패하였습니다.\n당사 고객센터로 문의바랍니다.(☏1500-0000)", "");
                    Close();
                    return false;
                }
            }
            catch (SocketException sEx)
            {
                GMod.ExceptionCommon(sEx, "신규유저 DB생성 실패!(소켓오류:" + sEx.ErrorCode.ToString() + ")");
                return false;
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex, "신규유저 DB생성 실패!");
                return false;
            }
            finally
            {
                // The cursor is reset on every path, including the early return after a failed
                // reply.
                this.Cursor = Cursors.Arrow;
            }

            return true;
        }

        /// <summary>
        /// Centres the window, shows the version and lower-cases ID input. It then fills the ID and
        /// password, using saved settings only when GetReg did not already take credentials from
        /// the registry. Checkbox states and the recent-ID list come from settings either way.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Modules.ControlsUtil.CenterWindowOnPrimaryScreen(this);
            this.lblVer.Content = " Ver." + GVar.AppVer;

            //콤보박스 입력창 참조, 대문자 자동변환을 소문자로
            (cmbUserID.Template.FindName("PART_EditableTextBox", cmbUserID) as TextBox).CharacterCasing = System.Windows.Controls.CharacterCasing.Lower;

            if (GetReg() == false)
            {
                if (Properties.Settings.Default.Login1ID != "mj")
                {
                    cmbUserID.Text = Properties.Settings.Default.Login1ID;
                }

                // A saved "mj" ID is never restored, so no password is restored with it either;
                // otherwise the saved password is decrypted with GVar.CRYPT_KEY.
                if (cmbUserID.Text != "mj" && string.IsNullOrWhiteSpace(cmbUserID.Text) == false)
                {
                    txtPassword.Password = Crypto.DecryptAES128(Properties.Settings.Default.Login1Passwd, GVar.CRYPT_KEY);
                }
            }
            this.chkSavePwd.IsChecked = Properties.Settings.Default.Login1PasswdSaved;
            this.chkAutoLogin.IsChecked = Properties.Settings.Default.Login1Auto;
            cmbUserID.ItemsSource = RecentListUtil.LoadList(Properties.Settings.Default.Login1IdRecent);
        }

        /// <summary>
        /// Runs once the window is drawn. It clears dead connections, focuses the ID box when it is
        /// empty or the password box otherwise, and may start auto-login.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Fenvonix.Modules.DeadConnectionManager.KillDeadConnection();

            if (this.cmbUserID.Text == string.Empty)
            {
                this.cmbUserID.Focus();
            }
            else
            {
                this.txtPassword.Focus();
            }
            // Auto-login raises the login button's click, so it goes through the same path as a
            // manual click.
            if (this.chkAutoLogin.IsChecked == true && m_bDisableAutoLogin == false)
            {
                this.btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }
        /// <summary>
        /// Runs on every close, whether after a successful login, after the failure limit, or on
        /// Escape, and saves the login state each time.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An empty ID does not overwrite the saved ID.
            if (this.cmbUserID.Text.Trim() != string.Empty)
            {
                Properties.Settings.Default.Login1ID = this.cmbUserID.Text;
            }
            Properties.Settings.Default.Login1IdRecent = RecentListUtil.GetString(cmbUserID.ItemsSource as List<string>);
            // The password is saved, encrypted with GVar.CRYPT_KEY, only while chkSavePwd is
            // checked; otherwise the saved value is cleared.
            Properties.Settings.Default.Login1Passwd = this.chkSavePwd.IsChecked == true ? Crypto.EncryptAES128(this.txtPassword.Password, GVar.CRYPT_KEY) : string.Empty;
            Properties.Settings.Default.Login1PasswdSaved = this.chkSavePwd.IsChecked == true;
            Properties.Settings.Default.Login1Auto = this.chkAutoLogin.IsChecked == true;

            Properties.Settings.Default.Save();

            try
            {
                // The splash screen is closed only when login did not succeed; any error from it
                // is ignored.
                if (DXSplashScreen.IsActive && m_isLoginSucc == false)
                {
                    DXSplashScreen.Close();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Enter starts login; any other key updates the caps-lock check for the password box.
        /// </summary>
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }
            else GMod.CheckCapsLock(txtPassword);
        }
        #region *** common click evnet 처리 ***

        /// <summary>
        /// Escape closes the window, which still saves settings through Window_Closing.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtPassword.SelectAll();
        }
        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Modules.ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
        }
        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Modules.ControlsUtil.MyMoveFocus(sender, e, false);
        }

        #endregion

        /// <summary>
        /// Opens the join page in the default browser through the shell.
        /// </summary>
        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/html/millennium/join_terms.php") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the find-ID/password page in the default browser.
        /// </summary>
        private void btnFindIdPw_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/html/millennium/findidpw2.php") { UseShellExecute = true });
        }

        /// <summary>
        /// ShowUpdateWindow returning true means an update finished, so this window closes.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            Modules.AppUpdate appUpdate = new Modules.AppUpdate();
            if (appUpdate.ShowUpdateWindow(this, true) == false)
            {
                return;
            }
            // true 반환시 업데이트 완료이므로 앱을 종료해야 한다.
            Close();
        }

        /// <summary>
        /// The prompt text is hidden once the user types anything into the ID box.
        /// </summary>
        private void cmbUserID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtPromptID.Visibility == Visibility.Visible)
            {
                this.txtPromptID.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Takes a one-time ID and password hand-off from HKCU. The key is opened writable so both
        /// values can be deleted after reading. It returns true only when both I_20 and P_20 are
        /// non-empty and have been copied into the fields. A missing key or value, an exception, or
        /// empty values return false; empty values are also deleted.
        /// </summary>
        private bool GetReg()
        {
            string pathname = @"SOFTWARE\VB and VBA Program Settings\belneVex 접속관리자\Options";

            string sregid = "";
            string sregpasswd = "";

            //레지스트리에서 컨피그값을 가져온다.
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(pathname, true);

                if (key == null)
                {
                    return false;
                }

                //ID값, Password 값이 저장되어 있는지 체크함.
                if (key.GetValue("I_" + CS_APP_CODE.ToString()) == null)
                {
                    return false;

                }
                if (key.GetValue("P_" + CS_APP_CODE.ToString()) == null)
                {
                    return false;

                }

                sregid = key.GetValue("I_" + CS_APP_CODE.ToString()).ToString();
                sregpasswd = key.GetValue("P_" + CS_APP_CODE.ToString()).ToString();

                if (sregid != "" && sregpasswd != "")
                {
                    cmbUserID.Text = sregid;
                    this.txtPassword.Password = sregpasswd;

                    key.DeleteValue("I_" + CS_APP_CODE.ToString(), true);
                    key.DeleteValue("P_" + CS_APP_CODE.ToString(), true);

                    // m_RegLoginYn becomes true only when GMod.IsRalnetiaOffice() returns true.
                    if (GMod.IsRalnetiaOffice())
                    {
                        m_RegLoginYn = true;
                    }
                    else
                    {
                        m_RegLoginYn = false;
                    }
                }
                else
                {

                    key.DeleteValue("I_" + CS_APP_CODE.ToString(), true);
                    key.DeleteValue("P_" + CS_APP_CODE.ToString(), true);
                    m_RegLoginYn = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Enter in the ID box moves focus to the password box instead of starting login.
        /// </summary>
        private void cmbUserID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.txtPassword.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the recent-ID list. A list whose first item is empty counts as already empty,
        /// which matches the single empty entry this method leaves behind.
        /// </summary>
        private void btnClearIds_Click(object sender, RoutedEventArgs e)
        {
            if (cmbUserID.Items.Count == 0 || cmbUserID.Items[0].ToString() == string.Empty)
            {
                MsgBox.ShowInformation("최근 로그인 한 ID 리스트가 없습니다.", "ID초기화");
                return;
            }
            if (MsgBox.ShowYesNo("최근 로그인 한 ID 리스트를 모두 삭제하시겠습니까?", "ID초기화", false) == MessageBoxResult.No)
            {
                return;
            }
            var list = cmbUserID.ItemsSource as List<string>;
            if (list == null)
            {
                MsgBox.ShowInformation("알 수 없는 오류가 발생하였습니다.", "ID초기화");
                return;
            }
            list.Clear();
            list.Add(string.Empty);
            // Setting ItemsSource to null and back makes the combo box reload the list it already
            // holds.
            cmbUserID.ItemsSource = null;
            cmbUserID.ItemsSource = list;

            FloatMsg.Show("ID초기화를 완료하였습니다.", this, false, 1000);
            btnClearIds.IsEnabled = false;
        }

        /// <summary>
        /// Appends fixed discount and auto-transfer text and shows the notice. Its owner is this
        /// window's owner, not this window. It returns the dialog's ResultMsg when the dialog
        /// returns true and an empty string otherwise; type 1 is the one whose result callers
        /// check.
        /// </summary>
        private string ViewAppNotice(int _iType, string _sMainMsg, string _sLoginId)
        {
            string _sResMsg = string.Empty;

            _sMainMsg += "구독료 1년 선납시 5% 할인해 드립니다.\n\n편리한 납부를 위해 은행 뱅킹에서 자동이체 신청이 가능합니다.\n\n문의: 1500-0000";

            AppNoticeWindow form = new AppNoticeWindow(_iType, _sMainMsg, _sLoginId);

            form.Owner = this.Owner;

            if (form.ShowDialog() == true)
            {
                _sResMsg = form.ResultMsg;
            }

            return _sResMsg;
        }

        private void chkCustomDB_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when the culture folder matches the current one; otherwise it loads the
        /// login background image from that folder as a pack URI resource.
        /// </summary>
        private void ChangeCultureImage(string cultureName)
        {
            string tPath = GMod.GetCultureImagePath(cultureName);

            if (m_imageRoot == tPath)
            {
                return;
            }
            m_imageRoot = tPath;

            this.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + tPath + "로그인회원창배경.png")));
        }

        /// <summary>
        /// Modal dialog owned by this window's owner, blocking the login until it is closed.
        /// </summary>
        private void CallCollectHpOrMail(string _sUid)
        {
            CollectHpOrMailWindow cmWindow = new CollectHpOrMailWindow(_sUid);
            cmWindow.Owner = this.Owner;
            cmWindow.ShowDialog();
        }
        

        private void btnResearch_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/html/millennium/customer_satisfaction.php") { UseShellExecute = true });
        }

        private void txtPromptID_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cmbUserID.Focus();
        }

        /// <summary>
        /// Connects to the admin MySQL database on DB_HOST, which the constructor may have
        /// replaced. Name, user and password are decrypted with GVar.CRYPT_KEY first, and user
        /// variables are enabled in the connection options. A failed open closes the connection and
        /// returns false, and an exception also returns false.
        /// </summary>
        private bool OpenDB()
        {
            try
            {
                m_AdminDb = new ZalneVia.DB.DbMySQL();
                if (m_AdminDb.OpenDB(DB_HOST, Crypto.DecryptAES128(DB_NAME, GVar.CRYPT_KEY), Crypto.DecryptAES128(DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(DB_PWD, GVar.CRYPT_KEY), true, ";allow user variables=true;") == false)
                {
                    m_AdminDb.CloseDB(true);
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The null check covers the case where the DbMySQL constructor threw before m_AdminDb was
        /// assigned.
        /// </summary>
        private void CloseDb()
        {
            if (m_AdminDb != null)
            {
                m_AdminDb.CloseDB(true);
            }
        }
    }
}
