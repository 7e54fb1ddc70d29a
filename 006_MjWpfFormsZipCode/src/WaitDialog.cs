using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MjWpfForms
{
    /// <summary>
    /// 오래 걸리는 작업 동안 "잠시만 기다려주세요" 문구를 띄워 두는 창.
    /// 만들면 바로 보이고, 작업이 끝나면 호출한 쪽이 Close()로 닫는다.
    /// </summary>
    public class WaitDialog : Window
    {
        public WaitDialog(Window owner, string message)
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Title = "잠시만 기다려주세요";
            Content = new TextBlock { Text = message, Margin = new Thickness(30, 20, 30, 20), MinWidth = 200 };

            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Show();
            // 호출한 쪽이 곧바로 UI 스레드에서 작업을 하므로, 그 전에 한 번 그려 둔다.
            Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}
