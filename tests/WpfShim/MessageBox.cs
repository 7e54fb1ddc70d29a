// Test-only stand-in for System.Windows.MessageBox (WPF, PresentationFramework), which cannot load on Linux.
// No window is shown: each call is recorded in Shown and answers the given default (else None).
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Hand = 16, Error = 16, Stop = 16, Question = 32, Exclamation = 48, Warning = 48, Asterisk = 64, Information = 64 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        /// <summary>Texts of the message boxes "shown" so far (message, then caption after a tab).</summary>
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, string.Empty);
        public static MessageBoxResult Show(string messageBoxText, string caption) => Show(messageBoxText, caption, MessageBoxButton.OK);
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) => Show(messageBoxText, caption, button, MessageBoxImage.None);
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => Show(messageBoxText, caption, button, icon, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            lock (Shown)
            {
                Shown.Add(messageBoxText + "\t" + caption);
            }
            return defaultResult;
        }
    }
}
