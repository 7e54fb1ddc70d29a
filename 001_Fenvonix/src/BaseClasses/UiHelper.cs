/*
 * Pumps the current thread's dispatcher queue until all work above Background priority has run.
 * DoEvents posts ExitFrames at Background priority, then pushes a nested frame that processes
 * messages until that callback stops it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Fenvonix.BaseClasses
{
    public static class UiHelper
    {
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();

            var exitOperation =
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                        new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
    }
}
