// Stand-in for the TaskbarIcon of the Hardcodet.Wpf.TaskbarNotification library, which is not to be
// had here. H.NotifyIcon.Wpf does the tray icon's work, and maps the XAML namespace
// http://www.hardcodet.net/taskbar to its own TaskbarIcon; this class adds only what Balloon calls
// that the base lacks or types otherwise.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        private readonly DispatcherTimer balloonCloseTimer = new DispatcherTimer();

        public TaskbarIcon()
        {
            balloonCloseTimer.Tick += (sender, e) =>
            {
                balloonCloseTimer.Stop();
                CloseBalloon();
            };
        }

        public static new TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return (TaskbarIcon)H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(element);
        }

        /// <summary>
        /// (Re)starts a timer that closes the balloon after that many milliseconds.
        /// </summary>
        public void SetBalloonCloseTimer(int milliseconds)
        {
            ResetBalloonCloseTimer();
            balloonCloseTimer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            balloonCloseTimer.Start();
        }

        /// <summary>
        /// Stops both the base's close timer and the one SetBalloonCloseTimer starts.
        /// </summary>
        public new void ResetBalloonCloseTimer()
        {
            base.ResetBalloonCloseTimer();
            balloonCloseTimer.Stop();
        }
    }
}
