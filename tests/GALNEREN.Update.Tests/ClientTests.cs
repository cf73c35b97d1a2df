/*
 * Tests ClientPipe against a server on a fresh pipe name, and the extension methods that run an
 * action on a control's thread, using the shared UiThread control.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GALNEREN.Update.Client;
using Xunit;

namespace GALNEREN.Update.Tests
{
    public class ClientTests
    {
        [Fact]
        public async Task ConnectStartsTheReaderAndEachMessageArrives()
        {
            // A new GUID keeps the name from clashing with the service's pipe or another run.
            string pipeName = "GALNEREN-" + Guid.NewGuid();
            using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName))
            {
                BlockingCollection<string> messages = new BlockingCollection<string>();
                ClientPipe client = new ClientPipe(".", pipeName, pipe => pipe.StartStringReaderAsync());
                client.DataReceived += (sender, e) => messages.Add(e.String);

                // Connect is started on a pool thread so that WaitForConnection can run here at
                // the same time.
                Task connecting = Task.Run(() => client.Connect());
                server.WaitForConnection();
                await connecting;
                // Disposing the writer flushes both lines and closes the server end, so the reader
                // reaches the end of the pipe after the second message.
                using (StreamWriter writer = new StreamWriter(server))
                    writer.Write("1.0.0|1.1.0\n1.1.0|1.1.0\n");

                // Messages are raised on a pool thread, so each TryTake waits up to 10 seconds for
                // one.
                Assert.True(messages.TryTake(out string first, 10000));
                Assert.True(messages.TryTake(out string second, 10000));
                Assert.Equal("1.0.0|1.1.0", first);
                Assert.Equal("1.1.0|1.1.0", second);
            }
        }

        [Fact]
        public void ConnectWithATimeoutAndNoServerThrowsAndStartsNoReader()
        {
            bool started = false;
            ClientPipe client = new ClientPipe(".", "GALNEREN-" + Guid.NewGuid(), pipe => started = true);

            Assert.Throws<TimeoutException>(() => client.Connect(200));
            Assert.False(started);
        }

        [Fact]
        public void InvokeAndBeginInvokeRunTheActionOnTheControlsThread()
        {
            Control control = UiThread.Control;

            Thread invokedOn = null;
            ExtensionMethods.Invoke(control, () => invokedOn = Thread.CurrentThread);
            Assert.Same(UiThread.Thread, invokedOn);

            BlockingCollection<Thread> begunOn = new BlockingCollection<Thread>();
            ExtensionMethods.BeginInvoke(control, () => begunOn.Add(Thread.CurrentThread));
            Assert.True(begunOn.TryTake(out Thread thread, 10000));
            Assert.Same(UiThread.Thread, thread);

            bool ranAtOnce = false;
            ExtensionMethods.Invoke(control, () =>
            {
                // This already runs on the control's thread, so BeginInvoke is expected to run the
                // action at once instead of queueing it.
                ExtensionMethods.BeginInvoke(control, () => ranAtOnce = true);
                Assert.True(ranAtOnce);
            });
        }
    }
}
