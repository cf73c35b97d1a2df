using System.Threading;
using System.Windows.Forms;

namespace GALNEREN.Update.Tests
{
    /// <summary>
    /// One thread with a WinForms message loop for every test that makes controls: under Mono,
    /// WinForms posts to the first thread that ran a loop, so a later one never gets its messages.
    /// </summary>
    static class UiThread
    {
        public static Thread Thread { get; private set; }
        public static Control Control { get; } = Start();

        private static Control Start()
        {
            Control control = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread = new Thread(() =>
            {
                control = new Control();
                _ = control.Handle;
                ready.Set();
                Application.Run();
            });
            Thread.IsBackground = true;
            Thread.Start();
            ready.Wait();
            return control;
        }
    }
}
