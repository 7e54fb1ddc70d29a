// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Core.DXSplashScreen): not served by any registry here.
using System;
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>Shows one splash window at a time and closes it when the program is ready.</summary>
    public static class DXSplashScreen
    {
        private static Window s_window;

        public static bool IsActive
        {
            get { return s_window != null; }
        }

        public static void Show<T>() where T : Window, new()
        {
            if (s_window != null) return;
            s_window = new T();
            s_window.Show();
        }

        public static void Close()
        {
            if (s_window == null) return;
            Window window = s_window;
            s_window = null;
            window.Close();
        }
    }
}
