using System;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using GALNEREN.Update.Client.Properties;
using GALNEREN.Update.Install;
using Hardcodet.Wpf.TaskbarNotification;

namespace GALNEREN.Update.Client
{
    static class Program
    {
        /// <summary>
        /// The update service's named pipe on this machine.
        /// </summary>
        public const string PipeName = "GALNEREN.Update.Service";

        [STAThread]
        static void Main()
        {
            // Pipe messages are handed to this thread through a WinForms control made on it; reading
            // its Handle creates the window that BeginInvoke posts to.
            System.Windows.Forms.Control uiControl = new System.Windows.Forms.Control();
            _ = uiControl.Handle;

            ToolTip toolTip = new ToolTip();
            TaskbarIcon trayIcon = new TaskbarIcon
            {
                Icon = Resources.WINLSS,
                TrayToolTip = toolTip,
                ContextMenu = new ContextMenus().Create()
            };
            // A tray icon made in code is not loaded into a window, so it is created here.
            trayIcon.ForceCreate(false);

            // Each message is "installed|latest".
            ClientPipe pipe = new ClientPipe(".", PipeName, reader => reader.StartStringReaderAsync());
            pipe.DataReceived += (sender, e) => ExtensionMethods.BeginInvoke(uiControl, () =>
            {
                string[] versions = e.String.Split('|');
                bool updates = versions[0] != versions[1];
                toolTip.SetTooltip(updates, versions[0], versions[1]);
                if (updates)
                    trayIcon.ShowCustomBalloon(new Balloon(new Action(() => new InstallForm().Show())), PopupAnimation.Slide, 10000);
            });
            Task.Run(() => pipe.Connect());

            System.Windows.Forms.Application.Run();
        }
    }
}
