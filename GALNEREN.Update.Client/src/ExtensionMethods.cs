/*
 * Runs an action on a WinForms control's UI thread, marshalling it only when called from another
 * thread.
 */
using System;
using System.Windows.Forms;

namespace GALNEREN.Update.Client
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// On the UI thread the action runs at once and synchronously, not queued.
        /// </summary>
        public static void BeginInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else action();
        }

        public static void Invoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else action();
        }
    }
}
