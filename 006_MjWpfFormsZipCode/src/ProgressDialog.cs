/*
 * A modeless window shows a caption, a progress bar and a "done / total" count. Show sets the
 * total and displays the window, Increase advances one step, and the caller closes it. Because the
 * work runs on the UI thread, each step pumps the dispatcher so the window can repaint between
 * items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MjWpfForms
{
    /// <summary>
    /// 진행률 창: Show(owner, 제목, 전체 건수)로 띄우고, 한 건마다 Increase(), 끝나면 Close().
    /// </summary>
    public class ProgressDialog : Window
    {
        private readonly TextBlock m_text = new TextBlock { Margin = new Thickness(0, 0, 0, 6) };
        private readonly ProgressBar m_bar = new ProgressBar { Height = 18, Width = 320, Minimum = 0 };
        private readonly TextBlock m_count = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };

        public ProgressDialog()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(m_text);
            panel.Children.Add(m_bar);
            panel.Children.Add(m_count);
            Content = panel;
        }

        public void Show(Window owner, string title, double maximum)
        {
            Title = title;
            m_text.Text = title;
            // Maximum is set before Value is reset, so a reused dialog starts again from zero of
            // the new total.
            m_bar.Maximum = maximum;
            m_bar.Value = 0;
            UpdateCount();
            // A hidden owner is not used. The window is then centred on the screen instead.
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Show();
            Refresh();
        }

        /// <summary>
        /// 한 건 진행
        /// </summary>
        public void Increase()
        {
            // Capped at Maximum, so extra calls keep showing, for example, 5 / 5.
            if (m_bar.Value < m_bar.Maximum)
                m_bar.Value += 1;
            UpdateCount();
            Refresh();
        }

        private void UpdateCount()
        {
            // Group separators follow the current culture. In en-US, 1234 of 5000 reads "1,234 /
            // 5,000".
            m_count.Text = string.Format("{0:#,##0} / {1:#,##0}", m_bar.Value, m_bar.Maximum);
        }

        // 작업이 UI 스레드에서 돌므로 진행 상태를 바로 그린다.
        private void Refresh()
        {
            // Invoking an empty delegate at Background priority first lets the queued
            // higher-priority layout and render work run, so the new values are drawn before the
            // work continues.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }
}
