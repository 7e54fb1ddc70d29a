/*
 * Starts the WPF application and opens its shared MySQL database. Application_Startup registers
 * code-page encodings and runs Application_Startup_Common, which recovers or upgrades user
 * settings, takes a single-instance mutex, loads server addresses, asks the server whether this
 * version is blocked and attaches crash-log handlers; if all of that passes, it shows the login
 * window. AppInit and OpenMainDb then open the database into GVar.Db, register the connection,
 * start pinging, set up the SQL log writer, load options, check the system-block flag and run the
 * schema patch in AppDbPatch. AppDbClose undoes the registration and closes GVar.Db, and both
 * OnExit and ReOpenMainDb call it. A false return at any step means startup stops.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;

using FluentFTP;

using ZalneVia;
using ZalneVia.DB;
using ZalneVia.Email;
namespace Fenvonix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// 응용프로그램별 중복체크용 Mutex
        /// </summary>
        private System.Threading.Mutex _mtx;
        /// <summary>
        /// 동일DB재실행시 중복체크용 Mutex
        /// </summary>
        private System.Threading.Mutex _mtx2;
        /// <summary>
        /// 현재 쓰레드에서 FirstChanceException 로그 작성중 여부
        /// </summary>
        [ThreadStatic]
        private static bool _isWritingFirstChanceLog;

        /// <summary>
        /// Returns false whenever startup must stop. In each such path the process is killed or
        /// Shutdown has been requested, so the caller only has to return without showing the login
        /// window.
        /// </summary>
        private bool Application_Startup_Common(object sender, StartupEventArgs e)
        {
            // Upgrade접속시 설정파일 정상작동처리
            bool isUpgradeRequired = true;
            // Reading the first setting loads the user config file. If that file is corrupt, the
            // read throws ConfigurationErrorsException, and its inner exception carries the file's
            // path.
            try
            {
                isUpgradeRequired = Fenvonix.Properties.Settings.Default.UpgradeRequired;
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // ConfigurationErrorsException 예외처리 XML파일삭제처리(설정파일처리 에러발생)
                System.IO.File.Delete(((System.Configuration.ConfigurationErrorsException)ex.InnerException).Filename);
                // The corrupt user config is deleted so the next launch starts from defaults. The
                // user is told to restart, and the process is killed rather than shut down
                // normally.
                MsgBox.ShowError("프로그램 설정파일을 읽어오는 중 오류가 발견되어 자동복구되었습니다. 프로그램을 다시 시작바랍니다.");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return false;
            }

            try
            {
                // When the flag is set, ApplicationSettingsBase.Upgrade copies values from the
                // previous version's settings. The flag is then cleared and saved, so the copy
                // happens once per version.
                if (isUpgradeRequired) //ApplicationSettings를 업그레이드해야 하는 경우
                {
                    Fenvonix.Properties.Settings.Default.Upgrade();
                    Fenvonix.Properties.Settings.Default.UpgradeRequired = false;
                    Fenvonix.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                // A failed upgrade is reported through GMod.ExceptionCommon but does not stop
                // startup.
                GMod.ExceptionCommon(ex, true);
            }

            if (!Fenvonix.Properties.Settings.Default.IsAllowMultipleInstances) //프로그램중복 허용하지 않는다면
            {
                // The name is the assembly name plus AppKinds.CS plus a suffix. Creating the mutex
                // with initiallyOwned true sets IsLock to false when another process already owns
                // it. Storing the mutex in _mtx keeps it referenced for the life of the
                // application.
                string strMutex = System.Windows.Application.Current.GetType().Assembly.GetName().Name + AppKinds.CS.ToString() + "_MutaxCheck";
                bool IsLock;
                _mtx = new System.Threading.Mutex(true, strMutex, out IsLock);
                if (!IsLock)
                {
                    MsgBox.ShowInformation("이미 프로그램이 실행중입니다.", GMod.GetApplicationProductName());  // 이미 프로그램이 실행중이면 프로그램 종료
                    Shutdown();
                    return false;
                }
            }

            // True only while LastRunDate still equals this fixed date. AppInit overwrites
            // LastRunDate on the first run in a new month, except for user "mj", and after that
            // this stays false.
            GVar.IsFirstRunThisApp = Fenvonix.Properties.Settings.Default.LastRunDate == new DateTime(2014, 2, 6);

            Modules.ServerAddressUtil.UpdateSettingFile("");

            // Server data is loaded and the server URLs updated before BugVerCheck, which builds
            // its request URL from GVar.WAS_RALNETIA_URL.
            GVar.ServerData = Modules.ServerAddressUtil.LoadServerData();
            GVar.UpdateServerURL();

            #region ■서버 버전체크

            // If the server flags this version, the user may start the updater. Whatever the
            // answer, the application then shuts down.
            if (BugVerCheck())
            {
                var ret = MsgBox.ShowYesNo("현재버전: " + GVar.AppVer.ToString() + "\n\n서버안정화 작업으로 해당 버전 사용자는 최신버전으로 업데이트 후 사용 가능 합니다.\n최신버전으로 업데이트하시겠습니까?", "재설치안내", false);
                if (ret == MessageBoxResult.Yes)
                {
                    // 자동 업데이트 모듈을 이용하여 강제 업그레이드 시키기
                    var appUpdate = new Modules.AppUpdate();
                    appUpdate.ShowUpdateWindow(null, false);
                }
                Shutdown();
                return false;
            }
            
            #endregion

            //심각한 오류 로그남기기
            #region ■심각한 오류 로그남기기

            string errStoragePath = AppDomain.CurrentDomain.BaseDirectory + "UnHandledException";

            //폴더 확인 후 없으면 폴더 생성
            if (!Directory.Exists(errStoragePath))
            {
                // 폴더가 없으면 생성
                Directory.CreateDirectory(errStoragePath);
            }


            //FirstChanceException
            AppDomain.CurrentDomain.FirstChanceException += (senders, error) =>
            {
                // A per-thread guard against recursion. Any exception thrown while this handler
                // writes its log raises FirstChanceException again on the same thread, and the
                // ThreadStatic flag makes that nested call return at once. Other threads have
                // their own flag and still log.
                if (_isWritingFirstChanceLog) return;
                _isWritingFirstChanceLog = true;
                try
                {
                    // 로그 파일 이름 설정 (날짜와 시간 + 쓰레드 아이디 포함)
                    string logFileName = System.IO.Path.Combine(errStoragePath, DateTime.Now.ToString("yyyyMMdd_HHmmss(") + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + ")_logFile.txt");

                    // 로그 작성
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    // The file name holds the time to the second and the thread id, so exceptions
                    // from one thread within the same second are appended to one file.
                    sb.AppendLine("=============== FirstChanceException ===============");
                    sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    sb.AppendFormat("Thread ID: {0}\n", System.Threading.Thread.CurrentThread.ManagedThreadId);

                    Exception ex = error.Exception; //예외객체 -> error.Exception
                    if (ex != null)
                    {
                        sb.AppendLine("Exception Type: " + ex.GetType().FullName);
                        sb.AppendLine("Message: " + (ex.Message ?? "(No Message)"));
                        if (ex.InnerException != null)
                        {
                            sb.AppendLine("InnerException: " + ex.InnerException.Message);
                        }
                        sb.AppendLine("--------------------------------------------------");
                        sb.AppendLine(ex.StackTrace ?? "(No StackTrace available)");
                        sb.AppendLine("--------------------------------------------------");
                    }

                    sb.AppendLine("Handler Location StackTrace:");
                    // Records the stack where the handler itself was invoked, with file and line
                    // details when symbols are available, in addition to the exception's own trace
                    // above.
                    sb.AppendLine(new System.Diagnostics.StackTrace(true).ToString());
                    sb.AppendLine("==================================================");
                    sb.AppendLine(); // 구분선 추가 (선택 사항)

                    // 파일에 로그 추가(로그 작성)
                    System.IO.File.AppendAllText(logFileName, sb.ToString());
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs even when the write fails, so later exceptions on this thread are
                    // logged again.
                    _isWritingFirstChanceLog = false;
                }
            };

            //UnhandledException
            AppDomain.CurrentDomain.UnhandledException += (senders, error) =>
            {
                // Writes the IsTerminating flag to a file named the same way as the first-chance
                // logs. Any write error is swallowed, so this handler never throws.
                try
                {
                    // 로그 파일 이름 설정 (날짜와 시간 + 쓰레드 아이디 포함)
                    string logFileName = System.IO.Path.Combine(errStoragePath, DateTime.Now.ToString("yyyyMMdd_HHmmss(") + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + ")_logFile.txt");

                    // 예외 객체 가져오기
                    System.Exception ex = error.ExceptionObject as System.Exception;

                    // 로그 작성
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    sb.AppendLine(string.Format("IsTerminating(프로그램 종료여부): {0}", error.IsTerminating));
                    sb.AppendLine("==================================================");
                    sb.AppendLine(); // 구분선 추가 (선택 사항)

                    // 파일에 로그 추가(로그 작성)
                    System.IO.File.AppendAllText(logFileName, sb.ToString());
                }
                catch (Exception)
                {
                }
            };

            #endregion

            // The log handlers are attached only after every early exit above has been passed.
            return true;
        }

        /// <summary>
        /// 중복 로그인 체크
        /// </summary>
        /// <param name="_dbID"></param>
        /// <returns></returns>
        public bool CheckMultipleInstances2(string _dbID)
        {
            // Unlike the startup check, this runs only when multiple instances are allowed. The
            // database id is added to the mutex name, so several instances may run, but only one
            // per id; for id "A" the name ends in "_MutaxCheck_A".
            if (Fenvonix.Properties.Settings.Default.IsAllowMultipleInstances) //프로그램중복 허용한다면
            {
                string strMutex = System.Windows.Application.Current.GetType().Assembly.GetName().Name + AppKinds.CS.ToString() + "_MutaxCheck" + "_" + _dbID;
                bool IsLock;
                _mtx2 = new System.Threading.Mutex(true, strMutex, out IsLock);
                if (!IsLock)
                {
                    MsgBox.ShowInformation("(" + _dbID +") 이미 프로그램이 실행중입니다.", GMod.GetApplicationProductName());  // 이미 프로그램이 실행중이면 프로그램 종료
                    // Shutdown is only requested here, so the caller must stop on a false return.
                    Shutdown();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 프로그램 종료시
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // The splash screen may still be up if exit happens during startup.
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.Close();
            }

            // The logout is logged before AppDbClose releases GVar.Db.
            GMod.WriteUserLog("로그아웃");

            AppDbClose();
        }

        public void AppDbClose()
        {
            // GVar.Db is null when no database was ever opened, for example when the user exits
            // from the login window.
            if (GVar.Db == null) return;

            // The row this connection added to the connection list is deleted only while the
            // connection is still open.
            if (GVar.Db.IsOpenedDB)
            {
                GVar.ConnectMng.DeleteConnectionList(GVar.Db.GetConnectionID());
            }

            GVar.Db.CloseDB(true);

            // Counterpart of SaveConnectionInfo in OpenMainDb.
            Modules.DeadConnectionManager.RemoveConnectionInfo();
        }

        /// <summary>
        /// 처음 프로그램이 실행이 되었을때 호출
        /// </summary>
        /// <param name="_dbIP"></param>
        /// <param name="_dbName"></param>
        /// <param name="_dbUserID"></param>
        /// <param name="_isReadOnly"></param>
        /// <returns></returns>
        public bool AppInit(string _dbIP, string _dbName, string _dbUserID, bool _isReadOnly = false)
        {
            FileDir.CreateDirectoryIfNotExist(AppDomain.CurrentDomain.BaseDirectory + "DBS");

            // Runs on the first start in a new calendar month. Both year and month are compared,
            // so the same month a year later also counts. User "mj" is excluded, so its logins
            // neither advance LastRunDate nor launch the helper program, which receives the
            // AppKinds.CS number.
            if (Fenvonix.Properties.Settings.Default.LastRunDate.Year != DateTime.Today.Year || Fenvonix.Properties.Settings.Default.LastRunDate.Month != DateTime.Today.Month)
            {
                if (_dbUserID != "mj")
                {
                    Fenvonix.Properties.Settings.Default.LastRunDate = DateTime.Today; //DateTime.Now로 할 경우 시분초가 포함된다.
                    Fenvonix.Properties.Settings.Default.Save();

                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe"))
                    {
                        System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe", "/exec;p=" + ((int)AppKinds.CS).ToString());
                    }
                }
            }

            // The database is opened before the localizers are set, so a failed open returns
            // without them.
            if (OpenMainDb(_dbIP, _dbName, _dbUserID, _isReadOnly) == false)
            {
                return false;
            }

            // DXGrid한글화 - DX2013VOL2
            DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Grid.GridControlStringId>
                .Active = new MjWpfControls.CustomDXGridLocalizer();
            // Replaces the built-in grid, docking and printing UI strings with the custom
            // localizers.
            DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Docking.Base.DockingStringId>
                .Active = new MjWpfControls.CustomDockingLocalizer();
            DevExpress.Utils.Localization.XtraLocalizer<DevExpress.Xpf.Printing.PrintingStringId>
                .Active = new MjWpfControls.CustomPrintingLocalizer();

            return true;
        }

        public bool OpenMainDb(string _dbIP, string _dbName, string _dbUserID, bool _isReadOnly)
        {
            // Each call replaces GVar.Db with a new instance. ReOpenMainDb closes the previous one
            // first.
            GVar.Db = new DbMySQL();


            var pwd = Fenvonix.Properties.Settings.Default.DB_PASSWD;
            // An empty stored password falls back to the built-in encrypted value. Either value is
            // decrypted with GVar.CRYPT_KEY before use.
            if (pwd == string.Empty)
            {
                pwd = "ENCRYPTED_DEFAULT_DB_PASSWORD";
            }
            pwd = Crypto.DecryptAES128(pwd, GVar.CRYPT_KEY);

            // Enables user variables and utf8, and sets a default command timeout of 0, which the
            // MySQL connector treats as no limit.
            if (GVar.Db.OpenDB(_dbIP, _dbName, _dbUserID, pwd, ";allow user variables=true;CharSet=utf8;default command timeout=0;") == false)
            {
                return false;
            }


            ((DbMySQL)GVar.Db).ExcludeRalnetiaIP = GVar.MJ_CONNECT_EXCLUDE;
            ((DbMySQL)GVar.Db).RalnetiaIPs.AddRange(new[] { GVar.DAEGU_OFFICE, GVar.SEOUL_OFFICE });
            // Built only after the open succeeds. InsertConnectionList registers this connection,
            // and AppDbClose removes it through DeleteConnectionList.
            GVar.ConnectMng = new Modules.ConnectManager(GVar.License, GVar.Db, GVar.MJ_CONNECT_EXCLUDE);
            GVar.ConnectMng.InsertConnectionList();

            Modules.DeadConnectionManager.SaveConnectionInfo();

            GVar.Db.StartAutoDbPing(TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(30));

            if (!AppInitDb())
                return false;

            return true;
        }

        public bool ReOpenMainDb(string _dbIP, string _dbName, string _dbUserID, bool _isReadOnly)
        {
            // An empty host reuses the current host, which is read from GVar.Db before AppDbClose.
            if (_dbIP == string.Empty)
                _dbIP = GVar.Db.DbHost;
            AppDbClose();
            return OpenMainDb(_dbIP, _dbName, _dbUserID, _isReadOnly);
        }

        private bool AppInitDb()
        {
            int iWriteBufferSec;
            ZalneVia.DB.SqlLogWriteType tdbWhat;

            iWriteBufferSec = 3;
            tdbWhat = ZalneVia.DB.SqlLogWriteType.SqlLogWriteDb;

            bool bInstant = true;

            // The LogWriteType option, when present, is converted to an int and cast to
            // SqlLogWriteType. When it is empty, SqlLogWriteDb is used. Either way the buffer is 3
            // seconds with instant writing on.
            var sSqlLogWriteType = GVar.Db.ExecuteScalar("SELECT optvalue FROM options WHERE optname = 'LogWriteType'", false);
            if (sSqlLogWriteType != string.Empty)
            {
                var tSqlLog = (ZalneVia.DB.SqlLogWriteType)GMod.ConvertToInt(sSqlLogWriteType);
                GVar.Db.InitLogWriter(tSqlLog, iWriteBufferSec, bInstant);
            }
            else
            {
                GVar.Db.InitLogWriter(tdbWhat, iWriteBufferSec, bInstant);
            }

            GVar.ConfigDB = new DbObject.Options(GVar.Db);

            // Options must be loaded before AppBlockYn, because it reads its values from
            // GVar.ConfigDB.
            if (!GVar.ConfigDB.LoadAllOptions()) return false;

            if (AppBlockYn())
                return false;

            // The schema patch runs last, once logging, options and the block check are all in
            // place.
            var patchMng = new AppDbPatch();
            if (!patchMng.CheckDBpatch(GVar.Db))
                return false;

            return true;
        }

        /// <summary>
        /// 시스템 작업중 확인. True 이면 작업중이므로 외부에서 들어오는 것을 차단
        /// </summary>
        /// <returns></returns>
        private bool AppBlockYn()
        {
            bool bBlockYn = false;
            string sBlockCode = string.Empty;
            string sBlockMsg = string.Empty;
            string sBlockPc = string.Empty;
            string sBlockDate = string.Empty;

            // A block code of 0 means no block. Codes 1 to 3 name a long task that another PC has
            // started.
            sBlockCode = GVar.ConfigDB.GetValue("시스템차단사유", "0");
            if (int.Parse(sBlockCode) != 0)
            {
                sBlockPc = GVar.ConfigDB.GetValue("시스템차단자리", "");
                // The comparison ignores case. When this PC is the one that set the block, the
                // earlier task stopped midway: a message names the task, SystemLock(0) is called,
                // and login continues.
                if (MyPC.GetMyComputerName().ToString().ToLower() == sBlockPc.ToLower())
                {
                    switch (int.Parse(sBlockCode))
                    {
                        case 1:
                            System.Windows.MessageBox.Show("[DB업데이트] 중 비정상적으로 종료되었습니다.", GMod.GetApplicationProductName());
                            GMod.SystemLock(0);
                            break;
                        case 2:
                            System.Windows.MessageBox.Show("[작업전표 부분삭제] 중 비정상적으로 종료되었습니다.", GMod.GetApplicationProductName());
                            GMod.SystemLock(0);
                            break;
                        case 3:
                            System.Windows.MessageBox.Show("[전표마감] 중 비정상적으로 종료되었습니다.", GMod.GetApplicationProductName());
                            GMod.SystemLock(0);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // On any other PC, login is refused. The message names the task, the owning PC
                    // and the start time. For example, code 2 gives the partial-deletion text and
                    // a true result. An unknown code such as 4 still blocks, but shows only the
                    // generic lines.
                    sBlockDate = GVar.ConfigDB.GetValue("시스템차단시간", "");
                    switch (int.Parse(sBlockCode))
                    {
                        case 1:
                            sBlockMsg = "DB업데이트 중입니다.(통상 1~5분정도 소요됩니다.)";
                            break;
                        case 2:
                            sBlockMsg = "작업전표 부분삭제 중 입니다.(통상 5~30분정도 소요됩니다.)";
                            break;
                        case 3:
                            sBlockMsg = "전표마감 중 입니다.(통상 1~10분정도 소요됩니다.)";
                            break;
                        default:
                            break;
                    }

                    sBlockMsg = sBlockMsg + "\n" + "잠시 후 접속바랍니다." + "\n\n" + "처리자 컴퓨터명: " + sBlockPc + "\n" + "처리    시작일시: " + sBlockDate + "\n\n" + "※ 처리도중 비정상적인 종료를 한 경우엔 위 [처리자 컴퓨터]로 로그인 하시면 차단이 해제됩니다.";
                    System.Windows.MessageBox.Show(sBlockMsg, GMod.GetApplicationProductName());
                    bBlockYn = true;
                }
            }

            return bBlockYn;
        }

        /// <summary>
        /// 심각한 버그 있는 버전인지 확인하는 메서드
        /// </summary>
        /// <returns></returns>
        private bool BugVerCheck()
        {
            // Asks the server whether this version must be replaced.
            string sURL = "http://" + GVar.WAS_RALNETIA_URL + "/api/get_bug_ver_check.php";
            bool rtnBugVerYn = false;
            string dbResult = string.Empty;
            string sAppCode = string.Empty;
            string sAppVer = string.Empty;
            string sPostData = string.Empty;

            try
            {
                sAppCode = ((int)AppKinds.CS).ToString();
                // The app kind is padded to three digits, so 7 is sent as "007".
                sAppCode = sAppCode.PadLeft(3, '0');
                sAppVer = GVar.AppVer.ToString();
                sPostData = $"&appcode={sAppCode}&appver={sAppVer}";

                dbResult = Modules.NetUtil.GetWebPostResult(sURL, sPostData, Encoding.UTF8, Encoding.UTF8);

                // Only a response of exactly "1" flags the version. Any exception, such as a
                // network failure, leaves the result false, so startup continues.
                if (dbResult.ToString() == "1")
                {
                    rtnBugVerYn = true;
                }
            }
            catch (Exception)
            {
                //예외처리없음
            }

            return rtnBugVerYn;
        }

        #region ■ 프로그램 실행 시점
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // This is wired to the Startup event in App.xaml.
            // euc-kr (51949), 949
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Stops without showing the login window when the common startup steps fail.
            if (Application_Startup_Common(sender, e) == false) return;

            LoginFirstWindow wndLogin = new LoginFirstWindow();
            wndLogin.Show();
        }
        #endregion
    }
}
