/*
 * Shows a stock alert message beside the system exclamation icon. For users with input authority
 * on "OptionsWindow_DB", it also offers checkboxes that toggle the stored stock-alert option. The
 * caller sets alert and alertMsg before showing the window. On load, the common load helper runs
 * first, then InitControls and LoadSettings fill the controls from GVar.ConfigDB. Each checkbox
 * click rebuilds a bitmask and writes it back to the configuration. The title-bar system menu is
 * removed, so the OK button or Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ZalneVia;
using Fenvonix.DbObject;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Fenvonix
{
    /// <summary>
    /// StockAlertWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StockAlertWindow : Window
    {
        /// <summary>
        /// User configuration keyed by this class's name, passed to the common load and closing
        /// helpers so both use the same entry.
        /// </summary>
        private IConfigManager m_cfgForm;
        
        public enum AlertType
        {
            NONE = 0,
            OPTIMUM_ALERT,
            STOCK_ALERT,
            UDI_STOCK_ALERT
        }
       
        /// <summary>
        /// Both public fields are read only in LoadSettings during Loaded, so setting them after
        /// the window is shown has no effect.
        /// </summary>
        public AlertType alert;
        public string alertMsg = string.Empty;

        public StockAlertWindow()
        {
            InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
        }

        private bool InitControls()
        {

            Title = GMod.GetApplicationProductName();
            BitmapSource bs = null;

            // Converts the exclamation icon handle from System.Drawing into a WPF BitmapSource the
            // Image control can display.
            bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Exclamation.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            imgSystem.Source = bs;

            LoadSettings();

            return true;
        }

        private void LoadSettings()
        {
            // An empty message leaves the label with whatever content the XAML gives it.
            if (alertMsg != string.Empty)
            {
                lblContent.Content = alertMsg;
            }

            bool isUserRight = false;

            if (GVar.Auth.GetValue("OptionsWindow_DB", Fenvonix.DbObject.AuthorityType.INPUT, false, true))
            {
                isUserRight = true;
            }

            // The UDI checkbox and its label start collapsed and become visible only in the
            // UDI_STOCK_ALERT branch below.
            chkUdiStockAlert.Visibility = Visibility.Collapsed;
            lblStockAlert3.Visibility = Visibility.Collapsed;

            // OptStockAlert is a bitmask where 1 is chkStockAlert1 and 2 is chkStockAlert2, so 3
            // checks both. Any other value leaves the checkboxes as the XAML set them.
            switch (GVar.ConfigDB.OptStockAlert)
            {
                case 0:
                    chkStockAlert1.IsChecked = false;
                    chkStockAlert2.IsChecked = false;
                    break;
                case 1:
                    chkStockAlert1.IsChecked = true;
                    chkStockAlert2.IsChecked = false;
                    break;
                case 2:
                    chkStockAlert1.IsChecked = false;
                    chkStockAlert2.IsChecked = true;
                    break;
                case 3:
                    chkStockAlert1.IsChecked = true;
                    chkStockAlert2.IsChecked = true;
                    break;
            }

            // Snapshots the loaded state in Tag so the click handler can tell whether anything
            // changed.
            chkStockAlert1.Tag = chkStockAlert1.IsChecked;
            chkStockAlert2.Tag = chkStockAlert2.IsChecked;

            // Without the right, the whole group is hidden and the alert type is never consulted.
            if (isUserRight == false)
            {
                gbStockAlert.Visibility = Visibility.Collapsed;
                
                chkStockAlert1.Visibility = Visibility.Collapsed;
                lblStockAlert1.Visibility = Visibility.Collapsed;

                chkStockAlert2.Visibility = Visibility.Collapsed;
                lblStockAlert2.Visibility = Visibility.Collapsed;

                return;
            }

            // Leaves visible only the checkbox matching this alert. NONE falls through all
            // branches and keeps both visible.
            if (alert == AlertType.OPTIMUM_ALERT)
            {
                chkStockAlert2.Visibility = Visibility.Collapsed;
                lblStockAlert2.Visibility = Visibility.Collapsed;
            }
            else if (alert == AlertType.STOCK_ALERT)
            {
                chkStockAlert1.Visibility = Visibility.Collapsed;
                lblStockAlert1.Visibility = Visibility.Collapsed;
            }
            else if(alert == AlertType.UDI_STOCK_ALERT)
            {
                chkStockAlert1.Visibility = Visibility.Collapsed;
                lblStockAlert1.Visibility = Visibility.Collapsed;

                chkStockAlert2.Visibility = Visibility.Collapsed;
                lblStockAlert2.Visibility = Visibility.Collapsed;

                chkUdiStockAlert.Visibility = Visibility.Visible;
                lblStockAlert3.Visibility = Visibility.Visible;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before any control is initialised.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }
            if (!InitControls())
            {
                Close();
                return;
            }
            // Keyboard focus starts on the OK button.
            btnOk.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void chkStockAlert_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the state last loaded or saved to the setting, so the value is written only
            // when a box differs from it.
            if ((bool)chkStockAlert1.Tag != chkStockAlert1.IsChecked || (bool)chkStockAlert2.Tag != chkStockAlert2.IsChecked)
            {
                // Rebuilds the same bitmask LoadSettings reads. For example, only box 2 checked
                // gives 0 + 2 = 2.
                int optValue = 0;
                if (chkStockAlert1.IsChecked.Value)
                {
                    optValue += 1;
                }
                if(chkStockAlert2.IsChecked.Value)
                {
                    optValue += 2;
                }

                // The in-memory option and the Tag snapshots change only when SetValue reports
                // success. After a failed write, Tag still differs from the boxes, so the next
                // click tries the write again.
                if (GVar.ConfigDB.SetValue("적정재고부족알림", optValue.ToString()))
                {
                    GVar.ConfigDB.OptStockAlert = optValue;
                    chkStockAlert1.Tag = chkStockAlert1.IsChecked;
                    chkStockAlert2.Tag = chkStockAlert2.IsChecked;
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region 시스템메뉴 숨기기 (X 버튼만 숨김)

        protected override void OnSourceInitialized(EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clears the WS_SYSMENU style bit, removing the title-bar system menu and its close
            // button. This runs in OnSourceInitialized because the native window handle exists
            // only from this point.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Win32 index of the window style value and the style bit for the system menu, used with
        /// the two user32 imports below.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        #endregion

        /// <summary>
        /// Escape closes the window, which still runs Window_Closing and its common closing helper.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                return;
            }
        }
    }
}
