/*
 * Runs the main window of a WPF desktop app: feature screens open as document tabs in a DevExpress
 * dock manager, and the main menu is mirrored into a tree view and a user-customizable toolbar.
 * Menu click handlers build a user control and pass it to MdiChildShow, which reactivates an
 * existing tab with the same "<TypeName>_<Name>" key or adds a new DocumentPanel to the active
 * group. Window_Loaded runs DoWindowLoaded, which hides menus by authority before the tree view
 * and toolbar are copied from the menu, so that order matters. ContentRendered then checks today's
 * schedules, opens configured start screens and arms the idle auto-logout timer. Every close goes
 * through DoWindowClosing, which closes tabs and child windows, saves layout values into the
 * per-user config m_cfgForm and backs up settings; m_isForceExit lets code-driven closes skip the
 * confirmation prompts.
 */
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using Microsoft.Win32;
using System.Net;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;

namespace Fenvonix
{
    public partial class MainWindow : Window
    {
        Options m_configDB = null;
        /// <summary>
        /// Every two minutes this timer checks the process's private memory and forces a full
        /// collection above 700 MB; Window_Closing stops it and removes its handler.
        /// </summary>
        private DispatcherTimer m_gcTimer = null;
        /// <summary>
        /// The background brush's image as it was before any change, captured on the first
        /// MainImageChange(true) call so the default picture can be restored when no custom file is
        /// set or found.
        /// </summary>
        private ImageSource mainImageSource;

        /// <summary>
        /// Per-user config store for this window, keyed by the class name. It holds window bounds,
        /// tree node expansion, hidden tree items, the toolbar item list and the logo path, and is
        /// read before Loaded so Window_SizeChanged can use it.
        /// </summary>
        private IConfigManager m_cfgForm = null;
        /// <summary>
        /// Created in CreateSettingsBackManager during load and backed up at the end of
        /// DoWindowClosing.
        /// </summary>
        public SettingsBackupManager mainSettingsBackupManager;
        /// <summary>
        /// When true, DoWindowClosing skips the backup dialog and the exit confirmation and just
        /// closes everything. It is set before code-driven Close calls (auto-logout, update,
        /// re-login), and mnuOptions_Click resets it and checks it again after the options dialog
        /// returns.
        /// </summary>
        public bool m_isForceExit = false;
        /// <summary>
        /// Set only after DoWindowLoaded finishes. Until then, tree node expand and collapse events
        /// are not written back to config, and an empty hidden-item list is not applied.
        /// </summary>
        private bool m_isFinishLoadedEvent = false;
        /// <summary>
        /// Shared across instances; when set, it is closed before a screen opens and before the app
        /// exits.
        /// </summary>
        public static WaitDialog LoadingDialog;


        DispatcherTimer m_tmr = null;

        /// <summary>
        /// Both flags start true in the constructor so the first resize into Normal state restores
        /// the saved bounds once (see Window_SizeChanged).
        /// </summary>
        bool isMaximized = false, isStarted = false;
        /// <summary>
        /// Time of the last mouse-down or key-down seen by the class handlers in UserInputEvents;
        /// timerLogout_Elapsed measures idle time from it.
        /// </summary>
        private DateTime m_lastInputTime = DateTime.Now;
        // 윈도우 화면 분할 팝업 출력 여부 중복 방지//
        private bool _mdiShowPending = false;
        /// <summary>
        /// Default light gray background for the dock area, used in tile mode and by the
        /// normal-color menu command.
        /// </summary>
        private SolidColorBrush nomalDockPanelColor = new SolidColorBrush(Color.FromRgb(238, 238, 238));
        /// <summary>
        /// Background image size in pixels, used to center the image when it is not tiled.
        /// MainImageChange puts back 341 x 208 when no custom file is used, or the custom file's
        /// pixel size when one is.
        /// </summary>
        private double dImgBrushWidth = 341;
        private double dImgBrushHeight = 208;
        /// <summary>
        /// Maps a leaf menu name to a short toolbar caption. LoadToolbarMenuAlias fills it once, on
        /// the first LoadToolbarMenu, and it is passed to MainToolbarCustomWindow.
        /// </summary>
        private Dictionary<string, string> menuItemsALias = new Dictionary<string, string>();
        private long m_lSgfCnt = -1;

        /// <summary>
        /// Blocks re-entrant license seat checks while Db_DbOpend is already running one after a
        /// reconnect.
        /// </summary>
        private bool isCheckingLicenseUserCount;


        #region Constructor..Load,Init,Destroy
        /// <summary>
        /// Builds the window, registers a class-wide access-key handler, loads this window's
        /// per-user config and starts the memory-check timer.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            m_configDB = GVar.ConfigDB;
            // 시스템키 동작 금지
            EventManager.RegisterClassHandler(typeof(UIElement), AccessKeyManager.AccessKeyPressedEvent, new AccessKeyPressedEventHandler(OnAccessKeyPressed));

            // Loaded here, not in Loaded, because SizeChanged can fire before Loaded and reads
            // saved bounds from this store.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            
            // Marks the window as starting maximized, so the first switch to Normal state applies
            // the saved size and position instead of WPF's restore bounds.
            isMaximized = true;
            isStarted = true;

            // Runs on the UI dispatcher, so gcTimer_Tick needs no marshalling.
            m_gcTimer = new DispatcherTimer();
            m_gcTimer.Interval = TimeSpan.FromMinutes(2);
            m_gcTimer.Tick += gcTimer_Tick;
            m_gcTimer.Start();
        }
        /// <summary>
        /// Registered for every UIElement. It swallows access-key presses that have no scope and no
        /// target unless Alt is held, so a bare letter key does not fire underscore-marked menu
        /// accelerators; with Alt held, normal handling goes on.
        /// </summary>
        private static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!e.Handled && e.Scope == null && e.Target == null && ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt))
            {
                e.Target = null;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Closes the splash screen first so it does not cover later dialogs. It then makes this
        /// instance the application's main window, because re-login creates a new MainWindow while
        /// the old one closes. It builds the UI, marks loading as finished and writes a login log
        /// entry with the PC name.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Spash 닫기
            if (DXSplashScreen.IsActive)
                DXSplashScreen.Close();

            Application.Current.MainWindow = this;
            // Must come before the flag below, so tree expansion restored during loading is not
            // saved back to config.
            DoWindowLoaded();
            m_isFinishLoadedEvent = true;

            GMod.WriteUserLog("◈로그인(PC:" + GVar.MyPC.MyComputerName + ")");
        }
        /// <summary>
        /// Runs after first render, so dialogs opened here (schedules, start screens) appear over a
        /// drawn main window.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            DoWindowContentRendered();

            // Auto-logout is armed only when the PC option is "True" and the minutes value is
            // above zero. bool.Parse accepts only true or false text (case-insensitive) and throws
            // on anything else.
            if (bool.Parse(GVar.ConfigPC.GetValue("미사용시자동로그아웃", "False")) && GMod.ConvertToInt(GVar.ConfigPC.GetValue("미사용시자동로그아웃_시간", "10")) > 0)
            {
                UserInputEvents();
                AutoLogOut();
            }
        }
        /// <summary>
        /// Cancels the close whenever DoWindowClosing returns false, for example when the user
        /// cancels or a tab refuses to close. Otherwise it tears down the memory timer.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)// 종료 시.
        {
            if (!DoWindowClosing())
            {
                e.Cancel = true;
                return;
            }
            if (null != m_gcTimer)
            {
                m_gcTimer.Stop();
                m_gcTimer.Tick -= gcTimer_Tick;
                m_gcTimer = null;
            }
        }
        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void CheckGlobalizationMenuVisibility()
        {
        }

        /// <summary>
        /// mnuLoginFree shows when its Tag is "ForceVisible", or when the user is an admin and the
        /// DB option is "1". &amp;&amp; binds tighter than ||, so those are the two alternatives.
        /// The Tag is set on the replacement window created by mnuLoginFree_Click, so the menu
        /// stays reachable after switching.
        /// </summary>
        private void CheckOptionMenuVisibility()// 간편로그인 가능 여부: 관리자계정인 경우만 가능 & 기능제한에서 설정사용여부
        {
            if (this.mnuLoginFree.Tag != null && this.mnuLoginFree.Tag.ToString() == "ForceVisible" || (GVar.LoginUser.IsAdmin && GVar.ConfigDB.GetValue("기능제한_간편로그인", "0") == "1"))
            {
                mnuLoginFree.Visibility = Visibility.Visible;
            }
            else
            {
                mnuLoginFree.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Starts a repeating one-minute System.Timers.Timer. Its Elapsed runs on a thread-pool
        /// thread, and the timer is stopped and disposed when the window closes or when logout
        /// fires.
        /// </summary>
        public void AutoLogOut()//일정 시간 이벤트가 발생하지 않으면 자동 종료
        {
            System.Timers.Timer timer = new System.Timers.Timer
            {
                AutoReset = true,
                Interval = 60000, //1분(60000ms)마다 체크
            };
            timer.Elapsed += timerLogout_Elapsed;
            this.Closed += (s, e) => { timer.Stop(); timer.Dispose(); };

            timer.Start();
        }
        /// <summary>
        /// Re-reads the idle limit on every tick, so a changed setting applies without a restart.
        /// With the setting "10" the limit is 600 seconds; at 601 seconds since the last input, the
        /// timer is stopped and the window closes itself. At 599 seconds nothing happens until the
        /// next minute.
        /// </summary>
        private void timerLogout_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            int iLogoutMinutes = (GMod.ConvertToInt(GVar.ConfigPC.GetValue("미사용시자동로그아웃_시간", "10"))) * 60;
            // 지금시간에서 마지막으로 사용 시간을 뺀 시간. 
            double timeSpan = (DateTime.Now - m_lastInputTime).TotalSeconds;

            if (timeSpan >= iLogoutMinutes)
            {
                timer.Stop();
                timer.Dispose();
                // Elapsed runs off the UI thread, so the message box and the close are queued onto
                // the window's dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MsgBox.ShowInformation("일정 시간 동안 사용하지 않아 프로그램을 종료합니다.");
                    // Forced exit so the following closes skip the backup dialog and the
                    // confirmation question.
                    m_isForceExit = true;
                    DoWindowClosing();
                    Close();
                }));
            }
        }
        /// <summary>
        /// Class handlers on the Window type fire for every window of the app, dialogs included, so
        /// input anywhere resets the idle clock. The lambdas capture this instance, and
        /// registration uses the default that ignores already-handled events.
        /// </summary>
        private void UserInputEvents()
        {
            // 마우스 클릭 이벤트 핸들러 할당
            EventManager.RegisterClassHandler(typeof(Window), PreviewMouseDownEvent, new RoutedEventHandler((s, e) => { m_lastInputTime = DateTime.Now; }));

            // 키보드 입력 이벤트 핸들러 할당
            EventManager.RegisterClassHandler(typeof(Window), PreviewKeyDownEvent, new RoutedEventHandler((s, e) => { m_lastInputTime = DateTime.Now; }));
        }
        /// <summary>
        /// Posts _postData, encoded with _writeEncode, as form-urlencoded data to a fixed base
        /// address plus _url, and returns the response body decoded with _readEncode. Any exception
        /// is caught and its ToString text is returned in place of the body.
        /// </summary>
        private string GetWebPostResultSt(string _url, string _postData, Encoding _writeEncode, Encoding _readEncode)
        {
            string responseFromServer = string.Empty;
            try
            {
                byte[] byteArray = _writeEncode.GetBytes(_postData);

                WebRequest request = WebRequest.Create("http://psms.vendor.example/api/" + _url);
                request.Method = "POST";

                request.ContentType = "application/x-www-form-urlencoded";

                // ContentLength must equal the encoded byte count, not the string length, because
                // multibyte encodings produce more bytes than characters.
                request.ContentLength = byteArray.Length;

                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();

                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, _readEncode);

                responseFromServer = reader.ReadToEnd();

                reader.Close();
                stream.Close();
                response.Close();
            }
            catch (Exception exp)
            {
                return exp.ToString();
            }

            return responseFromServer;
        }


        /// <summary>
        /// Drops a closed document panel's content so the hosted user control is no longer
        /// referenced by that panel.
        /// </summary>
        private void dockManager_DockItemClosed(object sender, DevExpress.Xpf.Docking.Base.DockItemClosedEventArgs e)
        {
            DevExpress.Xpf.Docking.DocumentPanel pnl = e.Item as DevExpress.Xpf.Docking.DocumentPanel;
            if (pnl != null)
            {
                pnl.Content = null;
            }
        }
        #endregion

        #region 메뉴:코드/원장/운영설정

        

        /// <summary>
        /// Opens the expense entry screen as a tab; the default MdiChildShow overload reactivates
        /// an already open one.
        /// </summary>
        private void mnuCashBookSave_Click(object sender, RoutedEventArgs e) //경비입력
        {
            MdiChildCommon newUC = new CashBookSaveUC();
            MdiChildShow(newUC);
        }

        /// <summary>
        /// The SMS window is modeless and single-instance: an open one is brought forward instead
        /// of creating another. The new window's Owner is this window's own Owner, not this window.
        /// </summary>
        private void mnuSendMessage_Click(object sender, RoutedEventArgs e) //문자보내기
        {
            Window existWin = ControlsUtil.GetExistWindow(typeof(SmsSendWindow));
            if (existWin == null)
            {
                SmsSendWindow smsWin = new SmsSendWindow { Owner = Owner };
                smsWin.Show();
                smsWin.Activate();
                return;
            }
            existWin.Activate();
        }

        private void mnuSchedules_Click(object sender, RoutedEventArgs e) //스케줄
        {
            MdiChildCommon newUC = new ScheduleManageUC();
            MdiChildShow(newUC);
        }

        #endregion
        
        #region 메뉴:자료처리

        /// <summary>
        /// Every tab and child window must close first; if any tab refuses, the repair dialog is
        /// not shown.
        /// </summary>
        private void mnuDataRepair_Click(object sender, RoutedEventArgs e)
        {
            if (!CloseAllWindows()) return;
            new DataRepairWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        /// <summary>
        /// Asks first because CloseAllWindows closes every open tab; "No" leaves everything open.
        /// </summary>
        private void mnuDataBackUp_Clcik(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo(this, "안전한 백업을 위하여 현재 열려진 모든 창을 닫아야 합니다.\n\n지금 모든 창을 닫으시겠습니까?", GMod.GetApplicationProductName(), false) == MessageBoxResult.No)
                return;
            if (!CloseAllWindows()) return;
            new DataBackUpWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        
        private void mnuDataRestore_Clcik(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only shows a "preparing" message box.
        /// </summary>
        private void mnuAsFileUpload_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("준비중입니다.", "확인");
        }

        #endregion

        #region 메뉴:등록/업데이트/원격지원

        /// <summary>
        /// Needs all windows closed before updating. When ShowUpdateWindow returns false the app
        /// keeps running; when it returns true the app exits with the force flag, skipping the
        /// backup dialog.
        /// </summary>
        private void mnuNewVerUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (ZalneVia.MsgBox.ShowYesNo("최신버전 업데이트를 하기전에 현재 열려진 모든 창을 닫아야 합니다.\n지금 모든 창을 닫으시겠습니까?", "최신버전 업데이트", true) == MessageBoxResult.No)
                return;

            if (!CloseAllWindows()) return;

            AppUpdate auForm = new AppUpdate();
            if (!auForm.ShowUpdateWindow(this, false))
                return;
            m_isForceExit = true;
            Close();
        }

        /// <summary>
        /// The window is disabled while the login-free dialog is open. On success a fresh
        /// MainWindow is built with the "ForceVisible" tag and, if this one is in Normal state, the
        /// same bounds; it is shown before this one force-closes. A cancelled dialog only
        /// re-enables the window.
        /// </summary>
        private void mnuLoginFree_Click(object sender, RoutedEventArgs e)
        {
            if (!CloseAllWindows()) return;
            this.IsEnabled = false;
            if (new LoginFreeWindow { Owner = this }.ShowDialog() != true)
            {
                this.IsEnabled = true;
                return;
            }
            MainWindow mnfrm = new MainWindow();
            mnfrm.mnuLoginFree.Tag = "ForceVisible";
            if (WindowState == System.Windows.WindowState.Normal)
            {
                mnfrm.WindowState = this.WindowState;
                mnfrm.Left = Left;
                mnfrm.Top = Top;
                mnfrm.Width = Width;
                mnfrm.Height = Height;
            }
            mnfrm.Show();
            m_isForceExit = true;
            this.Close();

        }
        /// <summary>
        /// After a successful network registration, the network setup dialog follows only when the
        /// DB value "ulimit" is above 1. int.Parse throws if that value is not an integer.
        /// </summary>
        private void mnuRegNetWorkWindow_Click(object sender, RoutedEventArgs e)
        {
            if (new RegManageWindow(RegManageWindow.RegMode.NETWORK) { Owner = this }.ShowDialog() == true)
            {
                if (int.Parse(GVar.ConfigDB.GetValue("ulimit", "1")) > 1)
                {
                    new ToolNtSetupWindow { Owner = this }.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens the network setup dialog directly, without registration.
        /// </summary>
        private void mnuRegNetWorkManageWindow_Click(object sender, RoutedEventArgs e)
        {
            new ToolNtSetupWindow { Owner = this }.ShowDialog();
        }

        private void mnuRemote_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to a helper in the shared library; nothing else happens here.
            ZalneVia.ElvevanFunc.GoRemoteAS();
        }

        /// <summary>
        /// After confirmation, opens the request page in the default browser with the DB user name
        /// as a query value. UseShellExecute is required on newer .NET for a URL to open in a
        /// browser.
        /// </summary>
        private void mnuRequest_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo(this, "웹페이지를 열어 의견 접수를 하시겠습니까?", "웹페이지 연결", true) == MessageBoxResult.No)
                return;
            Process.Start(new ProcessStartInfo("http://www.vendor.example/html/millennium/cs3_request.php?id=" + GVar.Db.DbUser) { UseShellExecute = true });
        }
        /// <summary>
        /// Same confirm-then-browse pattern as mnuRequest_Click, with no user data in the address.
        /// </summary>
        private void mnumnuUseAfter_Click(object sender, RoutedEventArgs e)//사용후기
        {
            if (MsgBox.ShowYesNo(this, "웹페이지를 열어 사용후기 등록을 하시겠습니까?", "웹페이지 연결", true) == MessageBoxResult.No)
                return;
            Process.Start(new ProcessStartInfo("http://www.vendor.example/html/millennium/use_after.php") { UseShellExecute = true });
        }
        /// <summary>
        /// Same confirm-then-browse pattern; opens the product home page.
        /// </summary>
        private void mnuHomepage_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo(this, "홈페이지에 접속하시겠습니까?", "웹페이지 연결", true) == MessageBoxResult.No)
                return;
            Process.Start(new ProcessStartInfo("http://www.vendor.example/") { UseShellExecute = true });
        }
        #endregion
        /// <summary>
        /// Ctrl+F12 with no other modifier starts other-ID login; Ctrl+Shift+F12 does not match.
        /// The handler is called with null arguments, which it does not read.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.F12)
            {
                mnuLoginOtherID_Click(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stores the picked file path and sets MainWindowBackgroundImgClear to true. In this code,
        /// true means a background image is shown and false means none. MainImageChange then
        /// applies the new file.
        /// </summary>
        private void mnuImageChange_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".jpg",
                Filter = "Pictures (*.png;*.bmp;*.jpg;*.gif;)|*.png;*.bmp;*.jpg;*.gif"
            };

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == false || result == null) return;
            // Checked even after the dialog, so a file that vanished in the meantime gives a
            // message instead of a failed load.
            if (!File.Exists(dlg.FileName))
            {
                MsgBox.ShowInformation("파일을 찾을 수 없습니다.");
                return;
            }

            Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear = true;
            Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg = dlg.FileName;
            Fenvonix.Properties.Settings.Default.Save();
            MainImageChange();

        }
        /// <summary>
        /// Removes the image immediately and stores false, so MainImageChange also shows no image
        /// on the next start.
        /// </summary>
        private void mnuImageClear_Click(object sender, RoutedEventArgs e)
        {
            imgBrush.ImageSource = null;

            Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear = false;
            Fenvonix.Properties.Settings.Default.Save();
        }
        /// <summary>
        /// An empty path with the flag true makes MainImageChange fall back to the image captured
        /// in mainImageSource.
        /// </summary>
        private void mnuImageNomal_Click(object sender, RoutedEventArgs e)
        {
            Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear = true;
            Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg = string.Empty;
            Fenvonix.Properties.Settings.Default.Save();
            MainImageChange();
        }

        /// <summary>
        /// Looks only at the first item from GetItems: if it is active, the image context menu
        /// opens at the mouse; otherwise the menu is disabled and hidden. The loop breaks on the
        /// second pass at the latest, and an empty layout leaves bActive false.
        /// </summary>
        private void dockManager_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var items = DockLayoutManagerExtension.GetItems(dockManager);
                int iItems = 0;
                bool bActive = false;
                foreach (var item in items)
                {
                    if (iItems == 0 && item.IsActive)
                    {
                        bActive = true;
                        break;
                    }
                    else if (iItems > 0)
                    {
                        break;
                    }
                    iItems++;
                }

                if (bActive)
                {
                    dockManager.ContextMenu.IsEnabled = true;
                    dockManager.ContextMenu.PlacementTarget = this.dockManager;
                    dockManager.ContextMenu.Placement = PlacementMode.MousePoint;
                    dockManager.ContextMenu.IsOpen = true;
                    dockManager.ContextMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    dockManager.ContextMenu.IsEnabled = false;
                    dockManager.ContextMenu.IsOpen = false;
                    dockManager.ContextMenu.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }
        }
        /// <summary>
        /// A left click anywhere in the dock area dismisses an open image context menu.
        /// </summary>
        private void dockManager_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (dockManager.ContextMenu.IsOpen)
            {
                dockManager.ContextMenu.IsEnabled = false;
                dockManager.ContextMenu.IsOpen = false;
                dockManager.ContextMenu.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same dismissal as a left click, triggered from the menu's own close entry.
        /// </summary>
        private void mnuImageMenuClose_Click(object sender, RoutedEventArgs e)
        {
            dockManager.ContextMenu.IsEnabled = false;
            dockManager.ContextMenu.IsOpen = false;
            dockManager.ContextMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Makes the Tile and None items act like radio buttons. If the click toggled Tile on, None
        /// is unchecked; if it toggled Tile off, Tile is checked again. Either way the mode is
        /// saved as Tile and reapplied.
        /// </summary>
        private void mnuImageTile_Click(object sender, RoutedEventArgs e)
        {
            if (mnuImageTile.IsChecked)
            {
                mnuImageNone.IsChecked = false;
            }
            else
            {
                mnuImageTile.IsChecked = true;
            }
            Fenvonix.Properties.Settings.Default.MainWindowBackgroundTileMode = (int)TileMode.Tile;
            Fenvonix.Properties.Settings.Default.Save();
            MainImageChange();
        }

        /// <summary>
        /// Mirror of mnuImageTile_Click for centered, untiled mode.
        /// </summary>
        private void mnuImageNone_Click(object sender, RoutedEventArgs e)
        {
            if (mnuImageNone.IsChecked)
            {
                mnuImageTile.IsChecked = false;
            }
            else
            {
                mnuImageNone.IsChecked = true;
            }
            Fenvonix.Properties.Settings.Default.MainWindowBackgroundTileMode = (int)TileMode.None;
            Fenvonix.Properties.Settings.Default.Save();
            MainImageChange();
        }

        /// <summary>
        /// In untiled mode the image viewport is re-centered on every resize. With a 1000 x 600
        /// dock area and a 341 x 208 image, the rectangle is (329.5, 196, 341, 208). The second
        /// block applies the saved bounds once, the first time the window goes from the starting
        /// maximized state to Normal.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (imgBrush.TileMode == TileMode.None)
            {
                imgBrush.Viewport = new Rect((dockManager.ActualWidth - dImgBrushWidth) / 2, (dockManager.ActualHeight - dImgBrushHeight) / 2, dImgBrushWidth, dImgBrushHeight);
            }
            if (this.WindowState == System.Windows.WindowState.Normal && isMaximized && isStarted)
            {
                // double.Parse uses the current culture, matching how DoWindowClosing wrote these
                // values with ToString. The Left and Top defaults are the current position.
                this.Height = double.Parse(m_cfgForm.GetValue("WindowHeight", "700"));
                this.Width = double.Parse(m_cfgForm.GetValue("WindowWidth", "1024"));
                Left = double.Parse(m_cfgForm.GetValue("WindowLeft", Left.ToString()));
                Top = double.Parse(m_cfgForm.GetValue("WindowTop", Top.ToString()));
                isMaximized = false;
                isStarted = false;
            }
            else if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                // Remembers maximized state, but the restore branch above also needs isStarted,
                // which is cleared after the first restore.
                isMaximized = true;
            }

        }//Window_SizeChanged

        /// <summary>
        /// WinForms Color.Name returns either a known color name or the ARGB hex digits for unnamed
        /// colors. Prefixing "#" to the latter makes the saved string readable by BrushConverter in
        /// MainImageChange. The color is always saved, but applied now only when the image is not a
        /// tiled logo.
        /// </summary>
        private void mnuImageColorChange_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.ColorDialog cDig = new System.Windows.Forms.ColorDialog();
                if (cDig.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (cDig.Color.IsNamedColor)
                    {
                        Fenvonix.Properties.Settings.Default.MainWindowBackgroundColor = cDig.Color.Name.ToString();
                    }
                    else
                    {
                        Fenvonix.Properties.Settings.Default.MainWindowBackgroundColor = "#" + cDig.Color.Name.ToString();
                    }

                    Fenvonix.Properties.Settings.Default.Save();
                    // Tile mode with an image shown paints the gray background in MainImageChange,
                    // so a custom color would be overridden; the user is told instead.
                    if (imgBrush.TileMode == TileMode.Tile && Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear == true)
                    {
                        MsgBox.ShowInformation("로고가 타일형으로 배치되어 있으면 배경색이 적용되지 않습니다.\n가운데 배치 또는 로고를 없앨 경우만 적용됩니다.");
                    }
                    else
                    { dockPanel.Background = new SolidColorBrush(Color.FromArgb(cDig.Color.A, cDig.Color.R, cDig.Color.G, cDig.Color.B)); }
                    
                }//end of if
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }
        }//end of method

        /// <summary>
        /// Saves the default gray as its string form ("#FFEEEEEE") so MainImageChange can parse it
        /// back, and applies it now unless a tiled image is shown.
        /// </summary>
        private void mnuImageNomalColor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Fenvonix.Properties.Settings.Default.MainWindowBackgroundColor = nomalDockPanelColor.ToString();

                Fenvonix.Properties.Settings.Default.Save();
                if (imgBrush.TileMode == TileMode.Tile && Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear == true)
                {
                    MsgBox.ShowInformation("로고가 타일형으로 배치되어 있으면 배경색이 적용되지 않습니다.\n가운데 배치 또는 로고를 없앨 경우만 적용됩니다.");
                }
                else
                {
                    var TConverter = new System.Windows.Media.BrushConverter();
                    dockPanel.Background = nomalDockPanelColor;
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }
        }//end of method

        /// <summary>
        /// Applies the saved background settings to imgBrush and dockPanel. The first call
        /// (bFirstImageChange) captures the XAML image and syncs the Tile and None checks. If no
        /// image is enabled, the brush is cleared. A custom file that exists is loaded and
        /// measured; otherwise the default size and the captured image are used. Tile mode paints
        /// gray and tiles from the origin; untiled mode applies the saved color and centers the
        /// image.
        /// </summary>
        private void MainImageChange(bool bFirstImageChange = false)
        {
            try
            {
                if (bFirstImageChange)
                {
                    // Must happen before any branch below changes ImageSource; later calls rely on
                    // this captured default.
                    mainImageSource = imgBrush.ImageSource;
                    if (Fenvonix.Properties.Settings.Default.MainWindowBackgroundTileMode == (int)TileMode.None)
                    {
                        mnuImageNone.IsChecked = true;
                        mnuImageTile.IsChecked = false;
                    }
                    // 최초 시작 설정
                }

                bool bInitImage = false;
                bool img_exist = false;
                string img_path = string.Empty;

                if (!Fenvonix.Properties.Settings.Default.MainWindowBackgroundImgClear)
                {
                    imgBrush.ImageSource = null;
                    return;
                }
                // At startup with tiling and no custom file, the XAML brush is already what should
                // show, so nothing is touched.
                if (bFirstImageChange && Fenvonix.Properties.Settings.Default.MainWindowBackgroundTileMode == (int)TileMode.Tile && Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg == string.Empty)
                {
                    return;
                }
                if (Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg != string.Empty && File.Exists(Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg))
                {
                    bInitImage = true;
                    img_path = Fenvonix.Properties.Settings.Default.MainWindowBackgroundImg;
                }

                // img_path stays empty unless the custom file passed the check above, and
                // File.Exists on an empty string is false, so img_exist follows bInitImage.
                if (File.Exists(img_path))
                {
                    img_exist = true;
                }

                BitmapImage bmp = new BitmapImage();
                if (img_exist)
                {
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(img_path, UriKind.RelativeOrAbsolute);
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // after loading and can be replaced or deleted.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }

                imgBrush.Stretch = Stretch.Fill;
                imgBrush.TileMode = (TileMode)Fenvonix.Properties.Settings.Default.MainWindowBackgroundTileMode;
                imgBrush.ViewportUnits = BrushMappingMode.Absolute;

                if (bInitImage)
                {
                    // DelayCreation reads only the header needed for PixelWidth and PixelHeight,
                    // which size the viewport in absolute units.
                    BitmapFrame bitmap = BitmapFrame.Create(new Uri(img_path), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    dImgBrushWidth = GMod.ConvertToDouble(bitmap.PixelWidth.ToString());
                    dImgBrushHeight = GMod.ConvertToDouble(bitmap.PixelHeight.ToString());
                }
                else
                {
                    dImgBrushWidth = 341;
                    dImgBrushHeight = 208;
                }

                if (imgBrush.TileMode == TileMode.Tile)
                {
                    dockPanel.Background = nomalDockPanelColor;
                    // Tiles start at the top-left corner, each one the image's pixel size.
                    imgBrush.Viewport = new Rect(0, 0, dImgBrushWidth, dImgBrushHeight);
                }
                else
                {
                    if (Fenvonix.Properties.Settings.Default.MainWindowBackgroundColor != string.Empty)
                    {
                        // The saved string comes from the two color commands, either a color name
                        // or "#AARRGGBB", both of which BrushConverter turns into a
                        // SolidColorBrush.
                        SolidColorBrush color = (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString(Fenvonix.Properties.Settings.Default.MainWindowBackgroundColor);
                        dockPanel.Background = color;
                    }
                    // Same centering formula as Window_SizeChanged, using the size chosen above.
                    imgBrush.Viewport = new Rect((dockManager.ActualWidth - dImgBrushWidth) / 2, (dockManager.ActualHeight - dImgBrushHeight) / 2, dImgBrushWidth, dImgBrushHeight);
                }

                if (img_exist)
                {
                    imgBrush.ImageSource = bmp;
                }
                else
                {
                    imgBrush.ImageSource = mainImageSource;
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }
        }//end of method

        /// <summary>
        /// Confirm-then-browse, opening the paper purchase page.
        /// </summary>
        private void mnuBuyPaper_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo(this, "용지 구매 화면으로 이동하시겠습니까?", "용지구매", true) == MessageBoxResult.No)
                return;

            Process.Start(new ProcessStartInfo("https://www.vendor.example/html/millennium/buypaper.php") { UseShellExecute = true });
        }
         
        /// <summary>
        /// Asks the database to compute SHA1(MD5(user)) for the DB user name, doubling backslashes
        /// and single quotes so the name stays inside the SQL string literal. The resulting hash,
        /// not the raw name, is passed to the point-charge page.
        /// </summary>
        private void mnuPointCharge_Click(object sender, RoutedEventArgs e)
        {
            string sQuery = string.Empty;
            string sConvertUserID = string.Empty;

            if (MsgBox.ShowYesNo(this, "웹페이지를 열어 포인트 충전을 하시겠습니까?", "웹페이지 연결", true) == MessageBoxResult.No)
                return;

            sQuery = string.Format("SELECT SHA1(MD5('{0}')) FROM DUAL", (GVar.Db.DbUser ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''"));
            sConvertUserID = GVar.Db.ExecuteScalar(sQuery);
            Process.Start(new ProcessStartInfo("https://www.vendor.example/html/millennium/pointbuynow_sub.php?fromcs3=Y&fromcs3_id=" + sConvertUserID) { UseShellExecute = true });
        }
 
        private void gcTimer_Tick(object sender, EventArgs e)
        {
            // Private bytes are divided down to whole megabytes: 750 MB passes the 700 check, and
            // 700 MB or less skips it. The second Collect reclaims objects whose finalizers ran in
            // between.
            if ((Process.GetCurrentProcess().PrivateMemorySize64 / 1024 / 1024) > 700)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        private void mnuClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Requires the other-ID login permission and that every tab closes. On success it replaces
        /// this window with a new MainWindow that keeps Normal-state bounds, then force-closes this
        /// one.
        /// </summary>
        private void mnuLoginOtherID_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth("Other_ID_Login", AuthorityType.VIEW_OR_USE, false)) return;
            if (!CloseAllWindows()) return;
            this.IsEnabled = false;
            if (new LoginOtherIdWindow { Owner = this }.ShowDialog() != true)
            {
                this.IsEnabled = true;
                return;
            }
            MainWindow mnfrm = new MainWindow();
            if (WindowState == System.Windows.WindowState.Normal)
            {
                mnfrm.WindowState = this.WindowState;
                mnfrm.Left = Left;
                mnfrm.Top = Top;
                mnfrm.Width = Width;
                mnfrm.Height = Height;
            }
            mnfrm.Show();
            m_isForceExit = true;
            this.Close();
        }
         
        /// <summary>
        /// Collects today's schedules for the logged-in user and shows them in
        /// TodaySchedulesWindow. The first query takes rows dated today or with a repeat cycle,
        /// excluding cycle 4, limited to the user's own rows or unassigned rows of the user's
        /// office or of every office, and not hidden. Cycle 4 rows are then checked in code for a
        /// month-period match on today.
        /// </summary>
        private void CheckSchedules()
        {
            string sQuery = string.Empty;
            string sQuery2 = string.Empty;
            DataTable dt = null;

            //반복주기=0(하루)인 것으로 일자가 오늘인 것
            //반복주기>0(매주,매월,매년)인 것
            //아무 반복도 없지만 해당일
            sQuery = "SELECT *";
            sQuery += " FROM schedules";
            sQuery += string.Format(" WHERE ((start_date = '{0:yyyy-MM-dd}'", DateTime.Today.ToString("yyyy-MM-dd"));
            sQuery += " OR cycle > 0)";
            sQuery += string.Format(" OR (start_date = '{0:yyyy-MM-dd}' AND cycle = 0 ))", DateTime.Today.ToString("yyyy-MM-dd"));
            //반복없는 경우에 그냥 지나가는 날이 잡혔을 경우 공란처리
            sQuery += " AND cycle <> 4";
            // This owner and visibility filter is kept separately so the cycle-4 query below
            // applies the same conditions.
            sQuery2 += " AND (charge_code = " + GVar.LoginUser.UserCode.ToString() + " OR ( charge_code = 0 AND (ocode = " + GVar.LoginUser.OfficeCode.ToString() + " OR ocode = 0)))";
            sQuery2 += " AND hidden = 0";
            sQuery += sQuery2;
            sQuery += " ORDER BY ocode, charge_code, start_date, start_time";

            try
            {
                dt = GVar.Db.GetDataTable(sQuery);
                if (dt != null)
                {
                    //매달 x일 이후 체크부분 확인
                    sQuery = " SELECT *";
                    // Only cycle-4 rows already started by today can fall due, hence the
                    // start_date upper bound.
                    sQuery += " FROM schedules WHERE cycle = 4 ";
                    sQuery += string.Format(" AND start_date <= '{0:yyyy-MM-dd}'", DateTime.Today.ToString("yyyy-MM-dd"));
                    sQuery += sQuery2;
                    DataTable dr = GVar.Db.GetDataTable(sQuery);

                    if (dr.Rows.Count > 0)
                    {
                        foreach (DataRow drMonRe in dr.Rows)
                        {
                            // Each cycle-4 row is added to dt when today is its start day, or a
                            // whole number of periods of months after it.
                            DateTime dtStartDate = DateTime.Parse(drMonRe["start_date"].ToString());

                            if (dtStartDate.Date.ToShortDateString() == DateTime.Today.ToShortDateString())
                            {
                                drMonRe["start_date"] = dtStartDate;
                                // ItemArray copies the values as a new row of dt; both queries use
                                // SELECT * on the same table, so the column layouts match.
                                dt.Rows.Add(drMonRe.ItemArray);
                            }
                            else
                            {
                                DateTime dtToday = DateTime.Today;
                                int iyear = dtToday.Year - dtStartDate.Year;
                                // Counts whole calendar months between the start month and today.
                                // If the start is in month 3 and today is in month 9 of the next
                                // year, imonth is 1*12 + 9 - 3 = 18.
                                int imonth = iyear * 12 + dtToday.Month - dtStartDate.Month;
                                int iPeriod = int.Parse(drMonRe["period"].ToString());
                                // With period 3, 18 % 3 is 0, so the start date is moved 18 months
                                // ahead. It is added only if that lands exactly on today.
                                // AddMonths clamps to the month's last day, so a start on the 31st
                                // in a 30-day month falls on the 30th. A period of 0 is skipped to
                                // avoid dividing by zero.
                                if (imonth > 0 && iPeriod != 0 && imonth % iPeriod == 0)
                                {
                                    DateTime newDate = dtStartDate.AddMonths(imonth);
                                    if (newDate.Date.ToShortDateString() == DateTime.Today.ToShortDateString())
                                    {
                                        drMonRe["start_date"] = newDate;
                                        dt.Rows.Add(drMonRe.ItemArray);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any query failure the error is reported and no schedule window appears.
                GMod.ExceptionCommon(ex);
                return;
            }

            // The window itself decides, through GetIsNeedShow, whether anything needs showing;
            // only then is it opened as a modal dialog.
            if (dt != null && dt.Rows.Count > 0)
            {
                TodaySchedulesWindow win = new TodaySchedulesWindow();
                win.m_SchedulesTable = dt;
                if (win.GetIsNeedShow())
                {
                    win.Owner = Window.GetWindow(this); win.ShowDialog();
                }
            }
        }//end of CheckSchedules

        /// <summary>
        /// Runs the home-tax permission check, whose result is ignored here, for add-on or demo
        /// users. It applies the saved background for the first time and warns when the system
        /// short date format differs from yyyy-MM-dd.
        /// </summary>
        private void CheckTotalMenu()
        {
            if (GVar.ConfigDB.AddonHomeTax || GVar.License.IsDemoUser)
            {
                GVar.Auth.CheckAuth("HomeTaxReportUC", AuthorityType.VIEW_OR_USE, false);
            }

            MainImageChange(true);

            if (DateTime.Now.ToShortDateString() != DateTime.Now.ToString("yyyy-MM-dd"))
            {
                MessageBox.Show(string.Format("시스템 기본 날짜 형식 중 [간단한 날짜]를 기본값(예:{0})으로 변경해주시기 바랍니다.", DateTime.Now.ToString("yyyy-MM-dd")), "Windows System Date");
            }
        }

        /// <summary>
        /// Restores the left panel's expanded state and rebuilds the tree from the menu as it is
        /// now. It must run after SetAuthority, because collapsed menu items are not copied.
        /// </summary>
        private void LoadTreeViewMenu()
        {
            expLeftMenu.IsExpanded = (m_cfgForm.GetValue("expLeftMenu.IsExpanded", "True") == "True");

            CopyMenuToTreeView(mainMenu.Items, null);
            SetTreeViewItemsCustomHidden();
        }
        #region 트리뷰 관련로직
        /// <summary>
        /// Only leaf nodes act on click. The node's Tag holds the source menu name, which is looked
        /// up and sent a Click so the menu's own handler runs.
        /// </summary>
        private void treeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;
            if (null == treeViewItem) return;

            if (treeViewItem.HasItems) return; // 트리 아이템..

            MenuItem menu = this.FindName(treeViewItem.Tag.ToString()) as MenuItem;
            if (null == menu) return; // 메뉴를 찾을 수 없음..

            menu.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));

        }
        
        /// <summary>
        /// Recursively copies visible MenuItems into trvMenu, skipping separators, collapsed items
        /// and the close item. A submenu node left with no children after filtering is removed
        /// again. Expansion is restored from the "trv&lt;menu name&gt;_IsExpanded_" key, and only
        /// leaves get the click handler.
        /// </summary>
        private void CopyMenuToTreeView(ItemCollection _items, TreeViewItem _parentTrvItem)
        {
            MenuItem menu;

            foreach (Control item in _items)
            {
                menu = item as MenuItem;
                if (menu == null || item.Visibility != Visibility.Visible || menu.Name == "mnuClose") continue;

                TreeViewItem trvItem = this.CreateTreeViewItem(menu);
                if (null == _parentTrvItem)
                {
                    this.trvMenu.Items.Add(trvItem);
                }
                else
                {
                    _parentTrvItem.Items.Add(trvItem);
                }

                if (menu.HasItems)
                {
                    this.CopyMenuToTreeView(menu.Items, trvItem);
                    if (!trvItem.HasItems)
                    {
                        if (null == _parentTrvItem)
                        {
                            this.trvMenu.Items.Remove(trvItem);
                        }
                        else
                        {
                            _parentTrvItem.Items.Remove(trvItem);
                        }
                        continue;
                    }
                    // Expansion is restored before the handlers are attached, so restoring it does
                    // not trigger a save.
                    trvItem.IsExpanded = (m_cfgForm.GetValue(trvItem.Name + "_IsExpanded_", "False") == "True");
                    trvItem.Expanded += treeViewItem_Expanded;
                    trvItem.Collapsed += treeViewItem_Collapsed;
                }
                else
                {
                    trvItem.MouseLeftButtonUp += treeViewItem_MouseLeftButtonUp;
                }
            }
        }
        /// <summary>
        /// Builds a tree node named "trv" + menu name with a 16-pixel icon and the menu header.
        /// Submenus get a folder icon; leaves without an icon get a default one, or the
        /// remote-support icon for that header. Otherwise the URI is taken from the menu icon,
        /// which must be an Image with a BitmapFrame source. Tag keeps the menu name for the click
        /// lookup.
        /// </summary>
        private TreeViewItem CreateTreeViewItem(MenuItem _menu)
        {
            TreeViewItem item = new TreeViewItem() { Name = "trv" + _menu.Name };

            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            Image img = null;
            Uri uri = null;
            if (_menu.HasItems)
            {
                uri = new Uri("/Images/폴더_닫힘_16.png", UriKind.Relative);
            }
            else if (_menu.Icon == null)
            {
                //// 특정 메뉴명에 따라 아이콘을 설정하려면(옵션 : picture.xml 설정누락 건에 대한 임시방편)
                if (_menu.Header.ToString() == "★원격지원")
                    uri = new Uri("/Images/원격지원_16.png", UriKind.Relative);
                else
                    uri = new Uri("/Images/메뉴1_16.png", UriKind.Relative);  // 메뉴에 관련된 이미지가 없으면 이걸로 보여준다..
            }
            else
            {
                uri = new Uri(((BitmapFrame)((Image)_menu.Icon).Source).Decoder.ToString());
            }

            if (uri != null)
            {
                img = new Image();
                img.Source = new BitmapImage(uri);
                img.Width = img.Height = 16;
            }

            Label lbl = new Label();
            object content = _menu.Header;
            lbl.Content = content;

            if (null != img) sp.Children.Add(img);
            sp.Children.Add(lbl);
            item.Header = sp;
            item.Tag = _menu.Name;

            return item;
        }

        //// 트리뷰 메뉴에테 특정 메뉴만 감쳐주기
        private void SetTreeViewItemsCustomHidden()
        {
            // The hidden list is comma-separated tree node names. During loading an empty list is
            // skipped, because every freshly built node is already visible and uncolored. After
            // loading the list is applied even when empty, so nodes hidden before are reset;
            // splitting an empty string yields one empty name, which matches no node.
            string itemStrings = m_cfgForm.GetValue("TreeViewMenu_HiddenItems", string.Empty);
            if (itemStrings == string.Empty && m_isFinishLoadedEvent == false)
                return;

            string[] hiddenItems = itemStrings.Split(',');
            this.SetTreeViewItemsCustomHidden(this.trvMenu.Items, hiddenItems);
        }

        /// <summary>
        /// Visits children before their parent, so every node at every depth is marked hidden or
        /// restored.
        /// </summary>
        private void SetTreeViewItemsCustomHidden(ItemCollection _parentItems, string[] _hiddenItems)
        {
            foreach (TreeViewItem item in _parentItems)
            {
                if (item.HasItems) this.SetTreeViewItemsCustomHidden(item.Items, _hiddenItems);

                if (_hiddenItems.Contains(item.Name))
                {
                    SetTreeViewItemHidden(item, true);
                }
                else
                {
                    SetTreeViewItemHidden(item, false);
                }
            }
        }

        /// <summary>
        /// Hidden nodes get a red label and Tag "D", and stay visible only while the "show hidden"
        /// checkbox is checked, so the user can still see and manage them. Unhidden nodes get back
        /// their inherited label color and are shown.
        /// </summary>
        private void SetTreeViewItemHidden(TreeViewItem _item, bool _isHidden)
        {
            StackPanel spHeader = _item.Header as StackPanel;
            if (null == spHeader) return;
            Label lbl = spHeader.Children.OfType<Label>().FirstOrDefault();
            if (null == lbl) return;

            if (_isHidden)
            {
                lbl.Foreground = Brushes.Red;
                lbl.Tag = "D";
                if (chkHiddenMenuView.IsChecked == true)
                {
                    _item.Visibility = Visibility.Visible;
                }
                else
                {
                    _item.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                lbl.ClearValue(Label.ForegroundProperty);
                lbl.Tag = null;
                _item.Visibility = Visibility.Visible;
            }
        }

        private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            this.SaveTreeViewItemExpanded(sender as TreeViewItem);
        }

        private void treeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            this.SaveTreeViewItemExpanded(sender as TreeViewItem);
        }

        /// <summary>
        /// Writes the expanded state under the same key CopyMenuToTreeView reads, but only after
        /// loading finished.
        /// </summary>
        private void SaveTreeViewItemExpanded(TreeViewItem item)
        {
            if (null == item) return;
            if (!m_isFinishLoadedEvent) return;
            m_cfgForm.SetValue(item.Name + "_IsExpanded_", item.IsExpanded.ToString());
        }

        /// <summary>
        /// The option window edits the hidden list in m_cfgForm; after OK the list is re-read and
        /// applied.
        /// </summary>
        private void btnMenuOption_Click(object sender, RoutedEventArgs e)
        {
            var result = new MainTreeViewOptionWindow(m_cfgForm, this.trvMenu)
            {
                Owner = this
            }.ShowDialog();

            if (result != true) return;

            SetTreeViewItemsCustomHidden();
        }

        private void chkHiddenMenuView_Click(object sender, RoutedEventArgs e)
        {
            SetTreeViewItemsCustomHidden();
        }

        #endregion

        /// <summary>
        /// Right-clicking the toolbar opens the customizer with the menu, the current toolbar items
        /// and the alias map; after OK the toolbar is rebuilt from the saved list.
        /// </summary>
        private void mainToolBar_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var result = new MainToolbarCustomWindow(m_cfgForm, this.mainMenu.Items, this.mainToolBar.Items, this.menuItemsALias)
            {
                Owner = this,
                CallerHandler = SaveWindowHandler
            }.ShowDialog();

            if (result == true)
            {
                LoadToolbarMenu();
                mainToolBar.Items.Refresh();

            }
        }

        /// <summary>
        /// A plain right-click resets the logo to the default after confirmation, saying so when no
        /// custom path is stored. Ctrl+right-click opens the add-on registration dialog instead.
        /// </summary>
        private void DockPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                if (MsgBox.ShowYesNo("기본 아이콘으로 변경하시겠습니까?") == MessageBoxResult.No)
                    return;

                if (m_cfgForm.GetValue("메인창_아이콘경로", string.Empty) == string.Empty)
                {
                    MsgBox.ShowInformation("이미 기본 아이콘입니다.");
                    return;
                }

                m_cfgForm.SetValue("메인창_아이콘경로", string.Empty);

                LoadUserLogoImage();
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                new AddonRegisterWindow
                {
                    Owner = this
                }.ShowDialog();
            }
        }
        /// <summary>
        /// Stores the picked image path as the logo path; LoadUserLogoImage loads it or falls back
        /// to the built-in image.
        /// </summary>
        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MsgBox.ShowYesNo("아이콘을 변경하시겠습니까?\n\n- 권장 아이콘: 32 x 32 픽셀 png파일\n- 마우스 우클릭 시 기본 아이콘으로 변경할 수 있습니다.") == MessageBoxResult.No)
                return;

            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.DefaultExt = ".png";
            openFileDlg.Filter = "Images |*.jpg; *.gif; *.bmp; *.png;|JPEG |*.jpg|GIF |*.gif|BMP |*.bmp|PNG |*.png|All files|*.*";

            if (openFileDlg.ShowDialog(this) == true)
            {
                m_cfgForm.SetValue("메인창_아이콘경로", openFileDlg.FileName);
                LoadUserLogoImage();
            }
        }

        // 툴바 수정 윈도우 쪽에서 변경사항 저장 성공 시
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Called back by the toolbar customizer after each successful save; the code and mode
            // arguments are ignored and the toolbar is rebuilt.
            LoadToolbarMenu();
            mainToolBar.Items.Refresh();
        }

        /// <summary>
        /// Toolbar buttons are named "btn" + menu name, so removing the first three characters
        /// gives the menu to click.
        /// </summary>
        private void MainToolBarItem_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;

            MenuItem mnu = this.FindName(btn.Name.Remove(0, 3)) as MenuItem;
            if (mnu == null) return;

            mnu.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }

        /// <summary>
        /// Pulls the window back inside the desktop work area. Left and top are fixed first, then
        /// the right and bottom edges, using the edges computed before any change. With a 0..1920
        /// work area, a window at Left 1500 and Width 800 ends at 2300, so Left becomes 1120. A
        /// window wider than the area ends flush right.
        /// </summary>
        private void AdjustWindowPosition(Window win)
        {
            Rect desktopWorkingArea = System.Windows.SystemParameters.WorkArea;
            double right = win.Left + win.Width;
            double bottom = win.Top + win.Height;
            if (win.Left < desktopWorkingArea.Left)
                win.Left = desktopWorkingArea.Left;
            if (win.Top < desktopWorkingArea.Top)
                win.Top = desktopWorkingArea.Top;
            if (right > desktopWorkingArea.Right)
                win.Left = desktopWorkingArea.Right - win.Width;

            if (bottom > desktopWorkingArea.Bottom)
                win.Top = desktopWorkingArea.Bottom - win.Height;
        }
        #region Load/Close Window

        /// <summary>
        /// If this screen's config says to close the previous window when opening a new one, any
        /// open tab with the same key is closed first, so a fresh screen opens instead of the old
        /// one being reactivated.
        /// </summary>
        private void mnuSaleSave_Click(object sender, RoutedEventArgs e) //정비등록
        {
            string ucName = "SaleSaveUC_" + BizMode.SALE.ToString();
            MdiChildCommon newUC = new SaleSaveUC(BizMode.SALE);
            if (GMod.GetUserConfig(ucName, 1).GetValue("새창열때이전창닫기") == "True")
                MdiChildClose(newUC);
            MdiChildShow(newUC);

        }

        private void mnuOfficesManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new OfficesManageUC();
            MdiChildShow(newUC);
        }


        private void mnuEmployeesManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new EmployeesManageUC();
            MdiChildShow(newUC);
        }

        private void mnuStoreHouseManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new StoreHouseManageUC();
            MdiChildShow(newUC);
        }

        private void mnuAuthoritySetManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new AuthoritySetManageUC();
            MdiChildShow(newUC);
        }

        /// <summary>
        /// Two menu items share this handler: a Tag containing "_SALE" opens the sales-side
        /// customer screen, and any other Tag opens the purchase side.
        /// </summary>
        private void mnuCustomerManage_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = sender as MenuItem;
            BizMode bizMode = mnu.Tag.ToString().Contains("_SALE") ? BizMode.SALE : BizMode.BUY;
            MdiChildCommon newUC = new CustomersManageUC(bizMode);
            MdiChildShow(newUC);
        }

        private void mnuCustomerCarManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new CustomerCarManageUC();
            MdiChildShow(newUC);
        }

        private void mnuCustomerOfficesManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new CustomerOfficesManageUC();
            MdiChildShow(newUC);
        }
        

        private void mnuProdManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new ProductManageUC();
            MdiChildShow(newUC);
        }

        private void mnuFixSetting_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new FixSettingManageUC();
            MdiChildShow(newUC);
        }

        private void mnuFixPresetManage_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new FixPresetManageUC();
            MdiChildShow(newUC);
        }

        private void mnuRecvSave_Click(object sender, RoutedEventArgs e) //입금등록
        {
            MdiChildCommon newUC = new RecvPayManageUC(BizMode.SALE);
            MdiChildShow(newUC);
        }
        
        private void mnuReserveList_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new ReserveListReportUC();
            MdiChildShow(newUC);
        }

        private void mnuReserveSave_Click(object sender, RoutedEventArgs e)
        {
            MdiChildCommon newUC = new ReserveSaveUC();
            MdiChildShow(newUC);
        }

        /// <summary>
        /// Uses the "SaleSaveUC_BUY" config key for the close-previous option, while the tab key
        /// comes from BuySaveUC and its Name.
        /// </summary>
        private void mnuBuySave_Click(object sender, RoutedEventArgs e) //매입등록
        {
            string ucName = "SaleSaveUC_" + BizMode.BUY.ToString();
            MdiChildCommon newUC =  new BuySaveUC(BizMode.BUY);
            if (GMod.GetUserConfig(ucName, 1).GetValue("새창열때이전창닫기") == "True")
                MdiChildClose(newUC);
            MdiChildShow(newUC);
        }

        private void mnuPaySave_Click(object sender, RoutedEventArgs e) //출금등록
        {
            MdiChildCommon newUC = new RecvPayManageUC(BizMode.BUY);
            MdiChildShow(newUC);
        }

        /// <summary>
        /// m_isForceExit is cleared before the dialog and checked after OK. If it was set while the
        /// dialog was open, the app closes all windows and exits, skipping the backup and exit
        /// prompts.
        /// </summary>
        private void mnuOptions_Click(object sender, RoutedEventArgs e)
        {
            m_isForceExit = false;
            var result = new OptionsWindow
            {
                Owner = this
            }.ShowDialog();

            if (result == true)
            {
                if (m_isForceExit == true)
                {
                    MsgBox.ShowInformation("올바른 설정을 위해 프로그램이 강제 종료됩니다.");
                    if (!CloseAllWindows()) return;
                    Close();
                }
            }
        }
               
        private void mnuSaleTaxManage_Click(object sender, RoutedEventArgs e) //세금계산서
        {
            MdiChildCommon newUC = new SaleTaxManageUC();
            MdiChildShow(newUC);
        }

        private void mnuSaleImmdTaxManage_Click(object sender, RoutedEventArgs e) //임의발행
        {
            MdiChildCommon newUC = new SaleImmdTaxManageUC();
            MdiChildShow(newUC);
        }

        private void mnuETaxV3Manage_Click(object sender, RoutedEventArgs e) // 국세청 발행 내역
        {
            MdiChildCommon newUC = new ETaxV3ManageUC();
            MdiChildShow(newUC);
        }

        private void mnuReceiptCarManage_Click(object sender, RoutedEventArgs e) // 명세표
        {
            MessageBox.Show("준비중입니다.", "확인");
        }
        
        private void mnuWorkReceiptListManage_Click(object sender, RoutedEventArgs e) // 입고명세서
        {
            MdiChildCommon newUC = new WorkReceiptListManageUC();
            MdiChildShow(newUC);
        }

        private void mnuCarWorkOrdManage_Click(object sender, RoutedEventArgs e) // 작업지시서
        {
            MdiChildCommon newUC = new CarWorkOrdManageUC();
            MdiChildShow(newUC);
        }
        
        private void mnuCarEstimateManage_Click(object sender, RoutedEventArgs e) // 견적서관리
        {
            MdiChildCommon newUC = new CarEstimateManageUC();
            MdiChildShow(newUC);
        }
        
        private void mnuStockCheck_Click(object sender, RoutedEventArgs e) // 재고실사
        {
            MdiChildCommon newUC = new StockCheckManageUC();
            MdiChildShow(newUC);
        }

        private void mnuSaleManage_Click(object sender, RoutedEventArgs e) // 정비관리
        {
            MdiChildCommon newUC = new SaleManageUC();
            MdiChildShow(newUC);
        }

        

        /// <summary>
        /// Same customizer flow as a right-click on the toolbar.
        /// </summary>
        private void mnuFavorites_Click(object sender, RoutedEventArgs e)
        {
            var result = new MainToolbarCustomWindow(m_cfgForm, this.mainMenu.Items, this.mainToolBar.Items, this.menuItemsALias)
            {
                Owner = this,
                CallerHandler = SaveWindowHandler
            }.ShowDialog();

            if (result == true)
            {
                LoadToolbarMenu();
                mainToolBar.Items.Refresh();
            }
        }
        #endregion


        #region Window Load/Close

        /// <summary>
        /// Order matters: InitAppMenu and SetAuthority collapse menu items before LoadTreeViewMenu
        /// and LoadToolbarMenu copy only visible ones, and CheckTotalMenu applies the first
        /// background. The DB reconnect handler is attached last.
        /// </summary>
        private void DoWindowLoaded()
        {
            SetTitle();
            RefreshStatus();
            InitAppMenu();
            RefreshRegistedDesign();
            SetAuthority();
            
            CheckOptionMenuVisibility();
            CheckGlobalizationMenuVisibility();
            CheckTotalMenu();
            LoadTreeViewMenu();
            LoadToolbarMenu();
            LoadUserLogoImage();
            LoadOfficeLogoColor();
            CustomDockLayoutManager();
            CreateSettingsBackManager();
            GVar.Db.DbOpend += Db_DbOpend;
        }
        /// <summary>
        /// On the app's first run the saved settings are restored before the observer starts.
        /// </summary>
        private void CreateSettingsBackManager()
        {
            mainSettingsBackupManager = new SettingsBackupManager(GVar.Db);
            if (GVar.IsFirstRunThisApp)
            {
                mainSettingsBackupManager.Restore(true);// 최초 실행 시 복원합니다.
            }
            mainSettingsBackupManager.StartObserver();
        }
        /// <summary>
        /// Runs when the DB connection is reopened. A positive old connection id means a reconnect:
        /// the old server connection is killed, the new one registered and the license seat count
        /// checked. The guard flag is cleared only after the check returns true.
        /// </summary>
        private void Db_DbOpend(object sender, Database.DbOpendEventArgs e)
        {
            if (e.OldConnectionID > 0)
            {
                GVar.ConnectMng.KillConnection(e.OldConnectionID);
                GVar.ConnectMng.InsertConnectionList();

                if (isCheckingLicenseUserCount) return;
                isCheckingLicenseUserCount = true;
                if (!GVar.ConnectMng.CheckLicenseUserCount(this)) return;
                isCheckingLicenseUserCount = false;
            }
        }
        /// <summary>
        /// Hides the registration, restore and file-upload menus and their separator; the null
        /// checks cover names that are not in the XAML.
        /// </summary>
        private void InitAppMenu()
        {
            if (mnuRegRoot != null) mnuRegRoot.Visibility = Visibility.Collapsed;
            if (mnuDataRestore != null) mnuDataRestore.Visibility = Visibility.Collapsed;
            if (mnuAsFileUpload != null) mnuAsFileUpload.Visibility = Visibility.Collapsed;
            if (sep_AsFileUpload != null) sep_AsFileUpload.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Removes the "MenuItemPinTab" entry from the dock manager's context menus.
        /// </summary>
        private void CustomDockLayoutManager()
        {
            // 도킹창 일반 모드, 탭 모드 변경 메뉴 삭제 
            BarManagerActionCollection actions = dockManager.ContextMenuCustomizations;
            RemoveBarItemAndLinkAction removeAction = new RemoveBarItemAndLinkAction();
            removeAction.ItemName = "MenuItemPinTab";
            actions.Add(removeAction);
        }

        /// <summary>
        /// imgLogo.Tag caches the last configured path, so an unchanged path skips reloading. On
        /// the first call both are empty, so the XAML logo stays. A missing or empty path loads the
        /// built-in image. If decoding fails, a message is shown and the built-in image is used;
        /// Freeze makes each bitmap read-only.
        /// </summary>
        private void LoadUserLogoImage()
        {
            string img_path = m_cfgForm.GetValue("메인창_아이콘경로", string.Empty);
            string imgLogo_path = imgLogo.Tag == null ? string.Empty : imgLogo.Tag.ToString();
            if (img_path == imgLogo_path)
            {
                return;
            }
            imgLogo.Tag = img_path;
            if (img_path == string.Empty || !File.Exists(img_path))
            {
                img_path = "/Images/galbelio_로고_32.png";
            }

            BitmapImage bmp = new BitmapImage();
            try
            {
                bmp.BeginInit();
                bmp.UriSource = new Uri(img_path, UriKind.RelativeOrAbsolute);
                bmp.EndInit();
                bmp.Freeze();
                imgLogo.Source = bmp;
            }
            catch (Exception)
            {
                MessageBox.Show("등록하신 메인창 아이콘 이미지 파일을 확인하십시오.");

                bmp = null;

                bmp = new BitmapImage();
                img_path = "/Images/galbelio_로고_32.png";
                bmp.BeginInit();
                bmp.UriSource = new Uri(img_path, UriKind.RelativeOrAbsolute);
                bmp.EndInit();
                bmp.Freeze();
                imgLogo.Source = bmp;
            }
        }
        /// <summary>
        /// Builds the title from product name, version, PDA license count and OS name. A PDA
        /// license count of 3 adds "[PDA3인]", and a 64-bit OS adds a suffix to the OS name.
        /// </summary>
        private void SetTitle()
        {
            string sAppVer = GVar.AppVer;
            string sProductName = GMod.GetApplicationProductName();
            
            string sAddMsg = string.Empty;
            if (GVar.License.PdaLicenseNum > 0)
                sAddMsg += string.Format("[PDA{0}인]", GVar.License.PdaLicenseNum);

            string OS_name = MyPC.GetOSName(GVar.MyPC.OS);//return 문자열
            if(GVar.MyPC.Is64bitOS)
                OS_name =  OS_name + "- 64비트";

            Title = string.Format("엠제이Soft {0}  Ver.{1}  {2}[OS: {3}]   http://www.vendor.example", sProductName, sAppVer,sAddMsg,OS_name);
        }

        /// <summary>
        /// Admins and office admins keep every menu; others have menus collapsed by authority.
        /// </summary>
        private void SetAuthority()
        {
            if (GVar.LoginUser.IsAdminOrOfficeAdmin) return;
            SetMenuItemsAuth(mainMenu.Items, mainMenu);
        }
        /// <summary>
        /// Sets the logo area color from the office's color_code, which must be an int.
        /// BitConverter yields bytes in machine order (little-endian on x86/x64): 0x11223344 gives
        /// A=0x44, R=0x33, G=0x22, B=0x11. A code of 0, opaque white, or no office row falls back
        /// to light sky blue.
        /// </summary>
        private void LoadOfficeLogoColor()
        {
            string sQuery;
            sQuery = " SELECT color_code ";
            sQuery += " FROM offices ";
            sQuery += string.Format(" WHERE code = {0} ", GVar.LoginUser.OfficeCode);

            DataTable dt = GVar.Db.GetDataTable(sQuery);


            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["color_code"].ToString() == "0")
                {
                    spLogo.Background = Brushes.LightSkyBlue;
                    return;
                }

                byte[] xRGB = BitConverter.GetBytes((int)dt.Rows[0]["color_code"]);
                Color c = new Color();
                c.A = xRGB[0];
                c.R = xRGB[1];
                c.G = xRGB[2];
                c.B = xRGB[3];

                if(c.ToString() == "#FFFFFFFF")
                {
                    spLogo.Background = Brushes.LightSkyBlue;
                    return;
                }

                Brush rgb = new SolidColorBrush(c);
                spLogo.Background = rgb;
                return;
            }
            else
            {
                spLogo.Background = Brushes.LightSkyBlue;
                return;
            }
        }
        #region 툴바관련로직

        /// <summary>
        /// Rebuilds the toolbar from the semicolon-separated "ToolbarMenu_ShowItems" list. If none
        /// is saved, the default list is built and stored. The alias map is filled once, and
        /// buttons and separators are added in list order. ShowToolbarButton then hides those the
        /// user may not use.
        /// </summary>
        private void LoadToolbarMenu()
        {
            string itemStrings = m_cfgForm.GetValue("ToolbarMenu_ShowItems", string.Empty);

            if (menuItemsALias.Count <= 0)
                LoadToolbarMenuAlias(this.mainMenu.Items);

            if (itemStrings.Length <= 0)
            {
                itemStrings = MakeDefaultShowItemList();
                // Drops one trailing ";" when present: "a;b;" becomes "a;b". The joined default
                // list has none, so it is unchanged.
                itemStrings = itemStrings.Substring(0, itemStrings.Length - 1) + itemStrings.Substring((itemStrings.Length - 1), 1).Replace(";", "");
                m_cfgForm.SetValue("ToolbarMenu_ShowItems", itemStrings);
            }

            // RemoveEmptyEntries keeps ";;" or a trailing ";" from producing an empty name.
            string[] showItems = itemStrings.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (mainToolBar.Items.Count > 0)
                mainToolBar.Items.Clear(); // 생성된 툴바 항목 지우기


            for (int i = 0; i < showItems.Length; i++)
            {
                MakeToolbarButton(this.mainMenu.Items, showItems[i]);
            }

            ShowToolbarButton(showItems);
        }

        /// <summary>
        /// The default list is toolbar names ("btn" + menu name), with "separator" entries between
        /// groups, joined with ";".
        /// </summary>
        public string MakeDefaultShowItemList()
        {
            List<string> itemList = new List<string>();
            itemList.Add("btn" + this.mnuCustomerManage_SALE.Name);
            itemList.Add("btn" + this.mnuCustomerCarManage.Name);
            itemList.Add("btn" + this.mnuFixPresetManage.Name);
            itemList.Add("separator");
            itemList.Add("btn" + this.mnuSaleSave.Name);
            itemList.Add("btn" + this.mnuRecvSave.Name);
            itemList.Add("separator");
            itemList.Add("btn" + this.mnuReserveSave.Name);
            itemList.Add("btn" + this.mnuReserveList.Name);
            itemList.Add("separator");
            itemList.Add("btn" + this.mnuSaleTaxManage.Name);
            itemList.Add("separator");
            itemList.Add("btn" + this.mnuSchedules.Name);
            itemList.Add("separator");
            itemList.Add("btn" + this.mnuClose.Name);

            return string.Join(";", itemList);
        }

        /// <summary>
        /// "separator" adds a thin gray separator directly. Any other name is searched for
        /// depth-first among visible menus, and each leaf whose "btn" + Name equals it gets a
        /// button. A name with no visible match adds nothing, so menus collapsed by authority never
        /// get buttons here.
        /// </summary>
        private void MakeToolbarButton(ItemCollection _items, string _btnName)
        {
            MenuItem mnu = null;

            if (_btnName == "separator")
            {
                Separator sep = new Separator();
                sep.Background = new SolidColorBrush(Color.FromRgb(112, 112, 112));
                sep.Width = 1;
                sep.Height = mainToolBar.Height;
                mainToolBar.Items.Add(sep);
                return;
            }

            foreach (Control item in _items)
            {
                mnu = item as MenuItem;
                if (mnu == null || item.Visibility != Visibility.Visible) continue;
                if (mnu.HasItems)
                {
                    this.MakeToolbarButton(mnu.Items, _btnName);
                }
                else
                {
                    if ("btn" + mnu.Name == _btnName)
                    {

                        Button btn = this.CreateToolbarButton(mnu);
                        mainToolBar.Items.Add(btn);
                        btn.Click += new RoutedEventHandler(MainToolBarItem_Click);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a 32-pixel toolbar button from a menu item. The icon file name is taken from the
        /// menu icon's source with "16" replaced by "32" (so ".../Images/Sub/x_16.png" becomes
        /// "/Images/Sub/x_32.png"), keeping any folder below Images. Items without an icon get a
        /// default picture, and the close and remote items get fixed ones. The button's Tag copies
        /// the menu's authority key.
        /// </summary>
        private Button CreateToolbarButton(MenuItem _item)
        {
            Button btn = new Button();
            btn.Name = "btn" + _item.Name;
            btn.Tag = _item.Tag;

            StackPanel sp = new StackPanel();

            string icon = string.Empty;
            string siconfolder = string.Empty;
            if (_item.Icon != null)
            {
                string[] si = ((Image)_item.Icon).Source.ToString().Split('/');
                icon = si[si.Length - 1];
                if (si[si.Length - 2] != "Images")
                {
                    siconfolder = si[si.Length - 2];
                }
            }

            if (icon != string.Empty)
            {
                icon = icon.Replace("16", "32");
            }

            Image img = null;
            Uri uri = null;
            if (icon != string.Empty)
            {
                if (siconfolder != string.Empty)
                {
                    siconfolder = @"/Images/" + siconfolder + @"/";
                    uri = new Uri(siconfolder + icon, UriKind.Relative);
                }
                else
                    uri = new Uri(@"/Images/" + icon, UriKind.Relative);
                
            }

            img = new Image();
            if (uri != null)
                img.Source = new BitmapImage(uri);
            else
                img.Source = new BitmapImage(new Uri(@"/Images/메뉴1_32.png", UriKind.Relative));

            if (_item.Name == this.mnuClose.Name)
                img.Source = new BitmapImage(new Uri(@"/Images/종료_32.png", UriKind.Relative));
            if (_item.Name == this.mnuRemote.Name)
                img.Source = new BitmapImage(new Uri(@"/Images/원격지원_32.png", UriKind.Relative));
            
            img.VerticalAlignment = VerticalAlignment.Center;
            img.Width = 32;
            img.Height = 32;

            string sItemName = string.Empty;
            string sItemName2 = string.Empty;

            TextBlock lbl = new TextBlock();
            lbl.HorizontalAlignment = HorizontalAlignment.Center;
            TextBlock lbl2 = new TextBlock();
            lbl2.HorizontalAlignment = HorizontalAlignment.Center;

            // Caption choice: a fixed name from GetTolBarItemName wins and may hold line breaks.
            // Otherwise the alias is used, or the header if there is no alias. The first word goes
            // on line one, and the remaining words are joined without spaces on line two, so "A B
            // C" gives "A" and "BC".
            sItemName = GetTolBarItemName(_item.Name);
            if (sItemName == string.Empty)
            {
                if (menuItemsALias.ContainsKey(_item.Name) && menuItemsALias[_item.Name] != string.Empty)
                {//참조하려는 키가 지정해둔 키를 가지고 있으면.. 해당 단어를 가져옴.
                    sItemName = menuItemsALias[_item.Name];
                }
                else
                { // 키가 없을 때는 그냥 메뉴 내 글자 쓰자.
                    sItemName = _item.Header.ToString();
                }


                string[] itemTextSplits = sItemName.Split(' ');
                for (int ii = 0; ii < itemTextSplits.Length; ii++)
                {
                    if (ii == 0)
                    { //첫 단어
                        if (itemTextSplits.Length == 1)
                            sItemName = itemTextSplits[ii];
                        else
                            sItemName = itemTextSplits[ii];
                    }
                    else
                    {//ii가 1이상이면.. 다음 단어들
                        sItemName2 += itemTextSplits[ii];
                    }
                }//for(value..
            }
            else
            {
                // Fixed names are split at CR or LF, and the first two non-empty parts become the
                // two lines.
                string[] splits = sItemName.Split(new char[] { '\r', '\n' });
                sItemName = string.Empty;
                for (int i = 0; i < splits.Length; i++)
                {
                    if (splits[i].ToString() != string.Empty)
                    {
                        if (sItemName == string.Empty)
                            sItemName = splits[i];
                        else if (sItemName2 == string.Empty)
                            sItemName2 = splits[i];
                    }
                }
            }

            lbl.Text = sItemName;
            lbl2.Text = sItemName2;

            sp.Children.Add(img);
            sp.Children.Add(lbl);
            if (sItemName2 != string.Empty)
                sp.Children.Add(lbl2);
            btn.Content = sp;
            return btn;
        }
        /// <summary>
        /// Toolbar Item Name...
        /// </summary>
        /// <param name="_sItem"></param>
        /// <returns></returns>
        private string GetTolBarItemName(string _sItem)
        {
            // Any name not listed returns empty, which makes CreateToolbarButton use the alias or
            // header.
            string sName = string.Empty;
            switch (_sItem)
            {
                case ("mnuOfficesManage"):
                    sName = "사업장";
                    break;
                case ("mnuEmployeesManage"):
                    sName = "직원등록";
                    break;
                case ("mnuStoreHouseManage"):
                    sName = "창고등록";
                    break;
                
                default:
                    break;
            }

            return sName;
        }
        /// <summary>
        /// Collapses buttons whose Tag names a permission the user lacks, unless the user is admin,
        /// and buttons whose name is not in the list. Separators are left as they are.
        /// </summary>
        private void ShowToolbarButton(string[] _showItemList)
        {
            foreach (object toolbarItem in mainToolBar.Items)
            {
                Button btn = toolbarItem as Button;
                if (btn == null) continue;


                if (btn.Tag != null && !GVar.Auth.CheckAuth(btn.Tag.ToString(), AuthorityType.VIEW_OR_USE, false) && !GVar.Auth.IsAdmin)
                {
                    btn.Visibility = Visibility.Collapsed;
                    continue;
                }

                if (!_showItemList.Contains(btn.Name.ToString()))
                {
                    btn.Visibility = Visibility.Collapsed;
                    continue;
                }
            }
        }

        /// <summary>
        /// Walks the visible leaf menus and maps each name to its short caption. Names without a
        /// case get an empty string, which CreateToolbarButton treats as no alias. Dictionary.Add
        /// throws on a repeated key, so this runs only while the map is empty.
        /// </summary>
        private void LoadToolbarMenuAlias(ItemCollection _items)
        {
            MenuItem mnu = null;
            foreach (Control item in _items)
            {
                mnu = item as MenuItem;
                if (mnu == null || item.Visibility != Visibility.Visible) continue;

                if (mnu.HasItems)
                {
                    this.LoadToolbarMenuAlias(mnu.Items);
                }
                else
                {
                    string itemAlias = string.Empty;
                    switch (mnu.Name)
                    {
                        case "mnuOfficesManage":
                            itemAlias = "사업장"; break;
                        case "mnuEmployeesManage":
                            itemAlias = "직원등록"; break;
                        case "mnuStoreHouseManage":
                            itemAlias = "창고등록"; break;
                        case "mnuCustomerManage_BUY":
                            itemAlias = "매입처관리"; break;
                        case "mnuCustomerManage_SALE":
                            itemAlias = "고객관리"; break;
                        case "mnuFixPresetManage":
                            itemAlias = "정비항목"; break;
                        case "mnuProdManage":
                            itemAlias = "부품관리"; break;
                        case "mnuFixSetting":
                            itemAlias = "예약관리"; break;
                        case "mnuCustomerCarManage":
                            itemAlias = "고객차량"; break;
                        case "mnuCustomerOfficesManage":
                            itemAlias = "고객사업장"; break;
                        case "mnuStockBeginManage":
                            itemAlias = "기초재고"; break;
                        case "mnuAuthoritySetManage":
                            itemAlias = "권한설정"; break;
                        case "mnuBankbookManage":
                            itemAlias = "은행계좌"; break;
                        case "mnuCreditCardManage":
                            itemAlias = "신용카드"; break;
                        case "mnuLoginPasswdChangeWindow":
                            itemAlias = "비밀번호 변경"; break;
                        case "mnuEstimateSave":
                            itemAlias = "견적서"; break;
                        case "mnuSaleManage":
                            itemAlias = "정비관리"; break;
                        case "mnuSaleSave":
                            itemAlias = "정비등록"; break;
                        case "mnuRecvSave":
                            itemAlias = "입금등록"; break;
                        case "mnuReserveSave":
                            itemAlias = "예약등록"; break;
                        case "mnuReserveList":
                            itemAlias = "예약현황"; break;
                        case "mnuBuySave":
                            itemAlias = "매입등록"; break;
                        case "mnuPaySave":
                            itemAlias = "출금등록"; break;
                        case "mnuSaleTaxManage":
                            itemAlias = "세금계산서"; break;
                        case "mnuSaleImmdTaxManage":
                            itemAlias = "임의계산서"; break;
                        case "mnuETaxV3Manage":
                            itemAlias = "국세청내역"; break;
                        case "mnuReceiptCarManage":
                            itemAlias = "명세표"; break;
                        case "mnuWorkReceiptListManage":
                            itemAlias = "영수증"; break;
                        case "mnuCarWorkOrdManage":
                            itemAlias = "지시서"; break;
                        case "mnuCarEstimateManage":
                            itemAlias = "견적서관리"; break;
                        case "mnuStockCheck":
                            itemAlias = "재고실사"; break;
                        case "mnuCashBookSave":
                            itemAlias = "경비관리"; break;
                        case "mnuSchedules":
                            itemAlias = "스케줄"; break;
                        case "mnuDataRepair":
                            itemAlias = "점검복구"; break;
                        case "mnuClose":
                            itemAlias = "종료"; break;
                    }
                    this.menuItemsALias.Add(mnu.Name, itemAlias);
                }
            }
        }

        /// <summary>
        /// Depth-first. A leaf whose Tag is a non-empty permission key without view or use rights
        /// is collapsed, except the "OptionsWindow" Tag. Then, within each submenu, a separator
        /// right after another separator or with only collapsed items between them is collapsed,
        /// and a submenu left with no visible item is collapsed as well.
        /// </summary>
        private void SetMenuItemsAuth(ItemCollection _items, object _parentItem)
        {
            MenuItem mnu;
            foreach (Control item in _items)
            {
                mnu = item as MenuItem;
                if (mnu == null) continue;

                if (mnu.HasItems)
                {
                    this.SetMenuItemsAuth(mnu.Items, mnu);
                }
                else
                {
                    if (mnu.Tag == null) continue;
                    switch (mnu.Tag)
                    {
                        case "OptionsWindow":
                            break;
                        default:
                            if (mnu.Tag.ToString() != string.Empty && !GVar.Auth.GetValue(mnu.Tag.ToString(), AuthorityType.VIEW_OR_USE))
                            {
                                mnu.Visibility = Visibility.Collapsed;
                            }
                            break;
                    }
                }
            }
            // Only submenus are collapsed when empty; the top-level menu bar is never hidden.
            if (_parentItem is MenuItem)
            {
                bool bValidItems = false;
                Control beforeItem = null;
                foreach (Control item in _items)
                {
                    if (item is Separator)
                    {
                        // beforeItem skips collapsed menu items, so [separator, hidden item,
                        // separator] counts as two adjacent separators and the second is hidden.
                        // Leading and trailing separators stay.
                        if (beforeItem != null && beforeItem is Separator && item is Separator)
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            beforeItem = item;
                        }
                        continue;
                    }
                    mnu = item as MenuItem;
                    if (mnu == null || mnu.Visibility != Visibility.Visible) continue;

                    bValidItems = true;
                    beforeItem = item;
                }

                if (!bValidItems)
                {
                    ((MenuItem)_parentItem).Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// The status bar shows only the text after the host's last dot, so a host written as
        /// w.x.y.z shows z, and a host without a dot shows whole. It also shows the process
        /// bitness, DB user, license seat count and login user.
        /// </summary>
        private void RefreshStatus()
        {
            GVar.is64Bit = System.Environment.Is64BitProcess;
            int iDot = GVar.Db.DbHost.LastIndexOf('.');
            string sIp = GVar.Db.DbHost;
            if (iDot >= 0)
                sIp = sIp.Substring(iDot + 1);
            if(GVar.is64Bit)
            {
                this.txtHost.Text = string.Format("MJ DB {0} v:{1}", sIp, 4) + " [64비트]";
            }
            else
            {
                this.txtHost.Text = string.Format("MJ DB {0} v:{1}", sIp, 4) + " [32비트]";
            }
            this.txtDbUser.Text = GVar.Db.DbUser;
            
            //ulimit
            txtLicenseNum.Visibility = Visibility.Visible;
            
            this.txtLicenseNum.Text = GVar.License.UserLicenseNum.ToString() + "인용";
            
            // Other ID Login
            this.txtLoginID.Text = string.Format("[{0}] {1}", GVar.LoginUser.UserCode, GVar.LoginUser.UserID);
            this.txtLoginName.Text = GVar.LoginUser.UserName;
        }

        /// <summary>
        /// Demo users get a prefix on the office name; an empty office name for registered users
        /// falls back to a fixed label.
        /// </summary>
        public void RefreshRegistedDesign()
        {
            if (GVar.License.IsDemoUser)
            {
                this.txtCompanyName.Text = "[체험판]" + GVar.LoginUser.OfficeName;
                return;
            }
            this.txtCompanyName.Text = GVar.LoginUser.OfficeName;
            if (this.txtCompanyName.Text == string.Empty) this.txtCompanyName.Text = "정품";
        }

        /// <summary>
        /// Starts the helper program next to the executable with "/inst;p=&lt;id&gt;;e=&lt;exe file
        /// name&gt;", then shows the registration dialog. If the helper is missing, only a message
        /// is shown and no dialog opens.
        /// </summary>
        private void ShowRegistrationWindow(int _appID)
        {
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe"))
            {
                // AppInstall 모드를 실행하여 등록창을 띄움.
                string args = string.Format("/inst;p={0};e={1}", _appID, System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName));

                Process.Start(AppDomain.CurrentDomain.BaseDirectory + "AppAssistNet.exe", args);
            }
            else
            {
                MessageBox.Show("AppAssistNet.exe 파일을 찾을 수 없습니다.\n정품등록을 위한 필수 파일입니다.", "확인");
                return;
            }
            new RegistrationWindow {
                m_iAppid = _appID,
                Owner = this
            }.ShowDialog();
        }

        /// <summary>
        /// Optionally checks today's schedules, then opens each start screen named in the
        /// semicolon-separated PC option. The first opens at once if the dock is empty. Every later
        /// one is opened by its own one-shot 100 ms dispatcher timer, so each waits until the
        /// earlier layout work is done; empty names are skipped.
        /// </summary>
        private void DoWindowContentRendered()
        {
            if (GVar.ConfigPC.GetValue("스케줄관리_시작시알림", true.ToString()) == true.ToString())
            {
                CheckSchedules();
            }

            // 프로그램 시작 화면 설정값 읽기
            string[] menuTag = GVar.ConfigPC.GetValue("프로그램시작화면", "").Split(new char[] { ';' });

            for (int i = 0; i < menuTag.Length; i++)
            {
                if (menuTag[i] == string.Empty || menuTag[i] == "")
                    continue;

                if (!dockManager.LayoutRoot.HasVisibleItems)
                    this.MenuClickByName(menuTag[i]);
                else
                {// 인터벌을 주어 메뉴를 실행한다.
                    // Copied into a local so each timer's lambda opens its own menu, not the last
                    // one in the loop.
                    string startMenuName = menuTag[i];
                    System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(100);
                    timer.Start();
                    timer.Tick += (sender2, args) =>
                    {
                        timer.Stop();
                        MenuClickByName(startMenuName);
                    };
                }
            }
        }

        /// <summary>
        /// Returns false to keep the app open. With the quit prompt enabled and no forced exit, the
        /// backup dialog decides: EXIT closes all windows, CANCEL aborts, and other choices go on
        /// without closing them here. A forced exit closes everything directly. With the prompt
        /// skipped, a yes/no question is asked unless forced. On success, the left panel state,
        /// non-maximized bounds and a settings backup are saved.
        /// </summary>
        public bool DoWindowClosing()
        {
            if (!Fenvonix.Properties.Settings.Default.AppQuitSkip)
            {
                if (m_isForceExit == false)
                {
                    MsgBackupWindow win = new MsgBackupWindow();
                    win.Owner = this;
                    win.CloseAllWindows += new MsgBackupWindow.CLOSEALLWINDOWS(CloseWindowsFromBackupWindow);
                    win.ShowDialog();
                    if (win.m_SelectedButton == RetunBackupType.EXIT)
                    {
                        if (LoadingDialog != null)
                            LoadingDialog.Close();
                        if (!CloseAllWindows()) return false;
                    }
                    else if (win.m_SelectedButton == RetunBackupType.CANCEL)
                    {
                        return false;
                    }
                }
                else
                {
                    if (LoadingDialog != null)
                        LoadingDialog.Close();
                    if (!CloseAllWindows()) return false;
                }
            }
            else
            {
                if (m_isForceExit == false && MsgBox.ShowYesNo("정말 프로그램을 종료하시겠습니까?", "종료", true) == MessageBoxResult.No) return false;
                if (LoadingDialog != null)
                    LoadingDialog.Close();
                if (!CloseAllWindows()) return false;
            }

            // Saved only after the windows closed successfully, so a cancelled exit writes
            // nothing.
            m_cfgForm.SetValue("expLeftMenu.IsExpanded", expLeftMenu.IsExpanded.ToString());
            // 윈도우 사이즈와 위치 저장
            if (this.WindowState != WindowState.Maximized)
            {
                // Bounds are saved only outside the maximized state, so Window_SizeChanged later
                // restores the normal-size bounds.
                m_cfgForm.SetValue("WindowHeight", this.ActualHeight.ToString());
                m_cfgForm.SetValue("WindowWidth", this.ActualWidth.ToString());
                m_cfgForm.SetValue("WindowLeft", this.Left.ToString());
                m_cfgForm.SetValue("WindowTop", this.Top.ToString());
            }
            mainSettingsBackupManager.Backup();
            return true;
        }
        /// <summary>
        /// Event target for the backup dialog's close-all request; the result is ignored.
        /// </summary>
        private void CloseWindowsFromBackupWindow()
        {
            CloseAllWindows();
        }
        /// <summary>
        /// Asks the dock controller to close each document panel, and stops with false at the first
        /// one that refuses; panels closed before that stay closed. Other application windows are
        /// then closed, skipping every MainWindow instance and windows whose Tag is
        /// "MsgBackupWindow".
        /// </summary>
        private bool CloseAllWindows()
        {
            var items = DockLayoutManagerExtension.GetItems(dockManager);

            foreach (var item in items)
            {
                DocumentPanel pnl = item as DocumentPanel;
                if (pnl != null && !dockManager.DockController.Close(pnl))
                {
                    return false;
                }
            }

            foreach (Window win in Application.Current.Windows)
            {
                if (win.GetType() == this.GetType()) continue;
                if (win.Tag == null)
                    win.Close();
                if (win.Tag == null || win.Tag.ToString() != "MsgBackupWindow")
                {
                    win.Close();
                }
            }
            return true;
        }

        private void ShowLoadingDialog()
        {
            return;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Marked obsolete in favor of ControlsUtil.PerformClick, which MenuClickByName uses.
        /// </summary>
        [Obsolete("사용 중단 되었으니, ControlsUtil.PerformClick()을 사용해주세요.")]
        private void PerformClick(MenuItem _mnu)
        {
            _mnu.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }
        /// <summary>
        /// Both short overloads close any loading dialog and forward with single-instance,
        /// append-at-end defaults.
        /// </summary>
        public MdiChildCommon MdiChildShow(MdiChildCommon _control)
        {
            if (LoadingDialog != null)
                LoadingDialog.Close();
            ShowLoadingDialog();
            return MdiChildShow(_control, false, false);
        }

        public MdiChildCommon MdiChildShow(MdiChildCommon _control, Boolean _allowMultiInstance)
        {
            if (LoadingDialog != null)
                LoadingDialog.Close();
            ShowLoadingDialog();
            return MdiChildShow(_control, _allowMultiInstance, false);
        }
        /// <summary>
        /// Shows a screen as a tab keyed "&lt;TypeName&gt;_&lt;Name&gt;". The target group is the
        /// active item's group, or "BaseDocumentGroup" when nothing is active or the parent cast
        /// fails. If no group exists, one is created with all tab contents cached. In
        /// single-instance mode an existing tab is activated and its content returned, and the
        /// passed control is not used. On any failure the error is reported and the passed control
        /// returned.
        /// </summary>
        public MdiChildCommon MdiChildShow(MdiChildCommon _control, Boolean _allowMultiInstance, Boolean _isInsertTab)
        {

            try
            {
                DocumentGroup parent = null;

                string sControlKeyName = string.Format("{0}_{1}", _control.GetType().Name, _control.Name);
                // Clears the panels the dock manager keeps after they close, releasing their
                // references.
                if (dockManager.DecomposedItems.Count > 0) dockManager.DecomposedItems.Clear();
                if (dockManager.LayoutRoot.HasVisibleItems)
                {
                    try
                    {
                        if (dockManager.DockController.ActiveItem == null)
                        {
                            parent = DockLayoutManagerExtension.GetItem(dockManager, "BaseDocumentGroup") as DocumentGroup;
                        }
                        else
                        {
                            parent = (DocumentGroup)dockManager.DockController.ActiveItem.Parent;
                        }
                    }
                    catch
                    {
                        parent = DockLayoutManagerExtension.GetItem(dockManager, "BaseDocumentGroup") as DocumentGroup;
                    }
                }

                if (parent == null)
                {
                    parent = new DocumentGroup();
                    parent.Name = "BaseDocumentGroup";
                    parent.TabContentCacheMode = DevExpress.Xpf.Core.TabContentCacheMode.CacheAllTabs;
                    parent.ClosePageButtonShowMode = ClosePageButtonShowMode.InAllTabPageHeaders;
                    dockManager.LayoutRoot.Add(parent);
                    
                }

                if (_allowMultiInstance == false)
                {
                    DocumentPanel _dpanel = DockLayoutManagerExtension.GetItem(dockManager, sControlKeyName) as DocumentPanel;
                    if (_dpanel != null)
                    {
                        dockManager.DockController.Activate(_dpanel);
                        if (LoadingDialog != null)
                            LoadingDialog.Close();
                        return _dpanel.Content as MdiChildCommon;
                    }
                }

                DocumentPanel newPanelControl = new DocumentPanel();
                newPanelControl.Content = _control;
                newPanelControl.Name = sControlKeyName;
                newPanelControl.Caption = _control.Title;
                if (!_isInsertTab)
                {
                    parent.Add(newPanelControl);
                }
                else
                {
                    // Insert mode places the new tab right after the selected one instead of at
                    // the end.
                    parent.Insert(parent.SelectedTabIndex + 1, newPanelControl);
                }
                // Links the control to its panel and this window; the control is then activated as
                // the current tab.
                _control.SetPanel(newPanelControl, this);
                dockManager.DockController.Activate( newPanelControl);
            }
            catch (Exception e)
            {
                GMod.ExceptionCommon(e);
            }

            return _control;
        }

        /// <summary>
        /// Finds a menu by its XAML name and clicks it. An unknown name shows a message, and a
        /// collapsed menu (for example one hidden by SetMenuItemsAuth) is silently ignored, so
        /// start screens respect permissions.
        /// </summary>
        public void MenuClickByName(string _menuName)
        {
            MenuItem mnu = this.FindName(_menuName) as MenuItem;
            if (null == mnu)
            {
                MsgBox.ShowInformation("해당 메뉴를 찾을 수 없습니다." + "\n" + _menuName);
                return;
            }

            if (mnu.Visibility != Visibility.Visible) return;

            ControlsUtil.PerformClick(mnu);
        }
        /// <summary>
        /// Builds the same "&lt;TypeName&gt;_&lt;Name&gt;" key as MdiChildShow and looks that tab
        /// up.
        /// </summary>
        public MdiChildCommon GetPanelByTagName(MdiChildCommon _newUC, bool _bAct = true)
        {
            return this.GetPanelByTagName(string.Format("{0}_{1}", _newUC.GetType().Name, _newUC.Name), _bAct);
        }
        /// <summary>
        /// Returns the hosted control of the tab with this key, activating the tab unless _bAct is
        /// false, or null when no such tab exists.
        /// </summary>
        public MdiChildCommon GetPanelByTagName(string _sControlKeyName, bool _bAct = true)
        {
            MdiChildCommon retuForm = null;
            DocumentPanel _pnl = DockLayoutManagerExtension.GetItem(dockManager, _sControlKeyName) as DocumentPanel;
            if (_pnl != null)
            {
                if (_bAct)
                    dockManager.DockController.Activate(_pnl);

                retuForm = (MdiChildCommon)_pnl.Control;
            }
            else
                retuForm = null;
            return retuForm;
        }
        /// <summary>
        /// Closes the open tab whose key matches the given control's type and name; the given
        /// instance itself is only used for the key.
        /// </summary>
        public void MdiChildClose(MdiChildCommon _newUC)
        {
            this.MdiChildClose(string.Format("{0}_{1}", _newUC.GetType().Name, _newUC.Name));
        }
        public void MdiChildClose(string _ucKeyName)
        {
            // Looked up without activating, so closing a background tab does not bring it to the
            // front first.
            MdiChildCommon form = this.GetPanelByTagName(_ucKeyName, false); // 이미 여시는 화면이 있으면 해당 DockerPanel을 닫습니다
            if (form != null)
            {
                form.Close();
            }
        }


        #endregion
            
    }
}
