/*
 * Opens the client end of a named pipe for asynchronous two-way I/O and, once connected, passes
 * itself to a caller-supplied callback that starts communication.
 */
using System;
using System.IO.Pipes;

namespace GALNEREN.Update.Client
{
    public class ClientPipe : BasePipe
    {
        protected NamedPipeClientStream clientPipeStream;

        public ClientPipe(string serverName, string pipeName, Action<BasePipe> asyncReaderStart)
            : base()
        {
            this.asyncReaderStart = asyncReaderStart;
            clientPipeStream = new NamedPipeClientStream(serverName, pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            pipeStream = clientPipeStream;
        }

        public void Connect(int timeout = 0)
        {
            // A timeout of 0 waits with no limit; any other value is in milliseconds, and
            // Connect(timeout) throws TimeoutException if no server appears in time.
            if (timeout == 0)
                clientPipeStream.Connect();
            else
                clientPipeStream.Connect(timeout);

            // Invoke the passed in callback that will start communication with the pipe client
            if (clientPipeStream.IsConnected)
                asyncReaderStart(this);
        }

        public bool IsConnected { get { return clientPipeStream.IsConnected; } }
    }
}
