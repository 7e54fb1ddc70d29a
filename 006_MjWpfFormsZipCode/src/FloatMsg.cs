using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MjWpfForms
{
    /// <summary>
    /// 잠깐 떠 있다가 스스로 사라지는 알림 메시지 ("자료가 저장되었습니다." 등)
    /// </summary>
    public static class FloatMsg
    {
        /// <param name="message">표시할 문구</param>
        /// <param name="Owner">메시지를 띄울 창(또는 그 안의 컨트롤). 없으면 주 창 가운데</param>
        /// <param name="isWait">true이면 메시지가 사라질 때까지 기다렸다 돌아온다</param>
        /// <param name="showMs">표시 시간(밀리초)</param>
        public static void Show(string message, DependencyObject Owner = null, bool isWait = false, int showMs = 1000)
        {
            Window owner = Owner == null ? null : (Owner as Window ?? Window.GetWindow(Owner));
            if (owner == null && Application.Current != null)
                owner = Application.Current.MainWindow;

            Window wnd = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Topmost = true,
                ShowActivated = false,
                Background = Brushes.LightYellow,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Content = new TextBlock { Text = message, Margin = new Thickness(20, 12, 20, 12), FontSize = 14 }
            };
            if (owner != null && owner.IsVisible)
            {
                wnd.Owner = owner;
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(showMs > 0 ? showMs : 1000) };
            timer.Tick += delegate { timer.Stop(); wnd.Close(); };
            timer.Start();

            if (isWait)
                wnd.ShowDialog();
            else
                wnd.Show();
        }

        public static void Show(string message, bool isWait, int showMs = 1000)
        {
            Show(message, null, isWait, showMs);
        }
    }
}
