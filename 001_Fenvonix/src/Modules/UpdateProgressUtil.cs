/*
 * Lets worker threads set a ProgressBar's Value or Maximum by marshalling the change onto the
 * bar's dispatcher thread through one shared delegate. Each call blocks until the UI thread
 * applies the change at Background priority, then sleeps 10 ms.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Fenvonix.Modules
{
    internal static class UpdateProgressUtil
    {
        /// <summary>
        /// Shared by SetValue and SetMaximum, with the target property passed as the first
        /// argument.
        /// </summary>
        private delegate void UpdateProgressDelegate(DependencyProperty dp, ProgressBar sender, int value);
        private static UpdateProgressDelegate UpdateProgress = new UpdateProgressDelegate(UpdateProgressSafe);

        private static void UpdateProgressSafe(DependencyProperty dp, ProgressBar bar, int value)
        {
            // Any property other than ValueProperty sets Maximum.
            if (dp == ProgressBar.ValueProperty)
                bar.Value = value;
            else
                bar.Maximum = value;
        }

        /// <summary>
        /// Worker가 실행될때, 진행 상황을 확인하는 용도로 활용
        /// </summary>
        /// <param name="sender">진행 상황을 보여줄 ProgressBar</param>
        /// <param name="value">진행도</param>
        public static void SetValue(object sender, int value)
        {
            // Null senders and senders that are not a ProgressBar are ignored silently.
            if (sender == null) { return; }
            ProgressBar bar = sender as ProgressBar;
            if (bar == null) { return; }

            bar.Dispatcher.Invoke(
                UpdateProgress, System.Windows.Threading.DispatcherPriority.Background, ProgressBar.ValueProperty, bar, value);
            // The pause throttles callers: 500 updates add at least 5 seconds to the worker.
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Worker가 실행될때, 진행 상황을 확인하는 용도로 활용
        /// </summary>
        /// <param name="sender">진행 상황을 보여줄 ProgressBar</param>
        /// <param name="value">최대값</param>
        public static void SetMaximum(object sender, int value)
        {
            if (sender == null) { return; }
            ProgressBar bar = sender as ProgressBar;
            if (bar == null) { return; }

            bar.Dispatcher.Invoke(
                UpdateProgress, System.Windows.Threading.DispatcherPriority.Background, ProgressBar.MaximumProperty, bar, value);
            System.Threading.Thread.Sleep(10);
        }
    }
}
