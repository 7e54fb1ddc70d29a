/*
 * Shows a small find box that floats over an MDI child and sends the typed text to whoever
 * subscribes to SearchRequested. After construction, SetCaller must be called. It measures the
 * caller's on-screen rectangle, places the box 10 units inside the caller's lower-right corner,
 * and subscribes to the caller's events. Those events move the box with the caller, hide and show
 * it as its tab is deactivated and activated, and close it when the caller's layout changes or the
 * caller closes. Every subscription is removed on Closed. Manual moves are clamped back inside the
 * last measured rectangle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;

namespace Fenvonix
{
    public partial class SearchLineFindWindow : Window
    {
        /// <summary>
        /// Raised by the Find button, by the F2 key and by Enter in the text box, with the current
        /// text. It is cleared in Window_Closing, so subscribers are released when the window
        /// closes.
        /// </summary>
        public event Action<string> SearchRequested;

        public MdiChildCommon m_Caller { get; private set; }
        IConfigManager m_cfgForm;
        /// <summary>
        /// The caller's area in device-independent units. It stays all zeros until SetCaller or a
        /// caller move updates it, and both positioning and clamping read it.
        /// </summary>
        private Rect _ownerBounds;

        public SearchLineFindWindow(MdiChildCommon mdiChild)
        {
            InitializeComponent();

            this.m_Caller = mdiChild;
            // The box shares the caller's owner, so it stays above that window. The caller itself
            // is a tab inside the owner.
            this.Owner = m_Caller.Owner;
            // The config key combines this class name with the caller's ToString, so each caller
            // kind keeps its own saved settings.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + m_Caller.ToString());

            LocationChanged += Window_LocationChanged;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            txtSearchBox.Focus();
        }

        // Caller가 있으면 polling member들 mount 시키기
        public void SetCaller()
        {
            // Bounds must be measured before positioning, because UpdateFindWindowPosition reads
            // only _ownerBounds.
            UpdateOwnerBounds(m_Caller);
            // Manual startup location stops WPF from overriding the Left and Top computed next.
            WindowStartupLocation = WindowStartupLocation.Manual;
            UpdateFindWindowPosition();

            // Register events
            RegisterEvents();

            // popup 창 close 할 때 등록한 event 해제
            Closed += (s, e) =>
            {
                UnregisterEvents();
            };
        }

        private void RegisterEvents()
        {
            // Register GridControl events
            m_Caller.LayoutChanged += new EventHandler(OnLayoutChanged);

            // Register Window events
            m_Caller.LocationChanged += new EventHandler(OnLocationChanged);

            // Register dxDockingManager events
            m_Caller.MdiTabActivated += new DevExpress.Xpf.Docking.Base.DockItemActivatedEventHandler(OnMdiTabActivated);
            m_Caller.MdiTabDeActivated += new DevExpress.Xpf.Docking.Base.DockItemActivatedEventHandler(OnMdiTabDeActivated);
            m_Caller.Closing += new MdiChildCommon.ClosingEventHandler(OnMdiChildClosing);
        }

        private void UnregisterEvents()
        {
            // A new delegate over the same instance method compares equal to the one added, so
            // this removes the earlier subscription.
            m_Caller.LayoutChanged -= new EventHandler(OnLayoutChanged);

            // Unregister Window events
            m_Caller.LocationChanged -= new EventHandler(OnLocationChanged);

            // Unregister dxDockingManager events
            m_Caller.MdiTabActivated -= new DevExpress.Xpf.Docking.Base.DockItemActivatedEventHandler(OnMdiTabActivated);
            m_Caller.MdiTabDeActivated -= new DevExpress.Xpf.Docking.Base.DockItemActivatedEventHandler(OnMdiTabDeActivated);
            m_Caller.Closing -= new MdiChildCommon.ClosingEventHandler(OnMdiChildClosing);
        }

        private void OnLayoutChanged(object sender, EventArgs e)
        {
            // IsLoaded guards against caller events that arrive before this window has loaded or
            // after it has closed.
            if (this != null && this.IsLoaded)
            {
                Close();
            }
        }

        private void OnLocationChanged(object sender, EventArgs e)
        {
            if (this != null && this.IsLoaded)
            {
                UpdateOwnerBounds(m_Caller);
                UpdateFindWindowPosition();
            }
        }

        private void OnMdiTabActivated(object sender, EventArgs e)
        {
            if (this != null && this.IsLoaded)
            {
                this.Visibility = Visibility.Visible;
            }
        }

        private void OnMdiTabDeActivated(object sender, EventArgs e)
        {
            if (this != null && this.IsLoaded)
            {
                // Hidden, not closed, so the text and position survive a tab switch, and
                // activation shows the box again.
                this.Visibility = Visibility.Hidden;
            }
        }

        private void OnMdiChildClosing(object sender, EventArgs e)
        {
            if (this != null && this.IsLoaded)
            {
                Close();
            }
        }

        private void UpdateOwnerBounds(MdiChildCommon mdiChild)
        {
            // PointToScreen returns device pixels, while Left and Top use device-independent
            // units. At 150% scaling, a screen point of (300, 150) becomes (200, 100) after the
            // transform below.
            Point absolutePosition = mdiChild.PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(mdiChild);
            if (source != null && source.CompositionTarget != null)
            {
                absolutePosition = source.CompositionTarget.TransformFromDevice.Transform(absolutePosition);
            }
            // Width and height are already device-independent. Only the origin needs converting.
            _ownerBounds = new Rect(absolutePosition.X, absolutePosition.Y, mdiChild.ActualWidth, mdiChild.ActualHeight);
        }

        private void UpdateFindWindowPosition()
        {
            // Example: owner Left 100, Width 800 and box Width 300 give Left = 100 + 800 - 300 -
            // 10 = 590.
            Left = _ownerBounds.Left + _ownerBounds.Width - this.Width - 10;  //Owner 창의 오른쪽 아래에서부터 왼쪽으로 10 픽셀 간격
            Top = _ownerBounds.Top + _ownerBounds.Height - this.Height - 10; //아래쪽으로 10 픽셀 간격
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Drops all subscribers before the common closing step saves the window state.
            SearchRequested = null;

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.F2:
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnFind);
                        e.Handled = true;
                    }
                    break;
            }
        }

        //찾기 버튼 이벤트
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            SearchRequested?.Invoke(txtSearchBox.Text);
        }

        //종료 버튼 이벤트
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //텍스트 입력 박스 이벤트
        private void txtSearchBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                SearchRequested?.Invoke(txtSearchBox.Text);
            }
        }

        // Location 변경 이벤트 처리
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The original position is captured first, so each check compares against where the
            // window was moved, not against an earlier correction.
            double x = Left;
            double y = Top;

            // _ownerBounds의 경계를 벗어나면 위치 조정
            if (x < _ownerBounds.Left)
            {
                Left = _ownerBounds.Left;
            }
            if (y < _ownerBounds.Top)
            {
                Top = _ownerBounds.Top;
            }
            // The right edge is checked after the left edge. If the box is wider than the bounds,
            // it ends up aligned to the right edge. Example: bounds 100 to 900, Width 300 and x =
            // 700 overflow, so Left becomes 600.
            if (x + this.Width > _ownerBounds.Right)
            {
                Left = _ownerBounds.Right - this.Width;
            }
            if (y + this.Height > _ownerBounds.Bottom)
            {
                Top = _ownerBounds.Bottom - this.Height;
            }
        }
    }
}
