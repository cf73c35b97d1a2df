using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace GALNEREN.Update.Client
{
    public abstract class BasePipe
    {
        protected PipeStream pipeStream;
        protected Action<BasePipe> asyncReaderStart;

        /// <summary>
        /// Raised on a pool thread for each message, one line of text, that the string reader reads.
        /// </summary>
        public event Action<BasePipe, PipeEventArgs> DataReceived;

        /// <summary>
        /// Reads the pipe's messages asynchronously until the pipe closes.
        /// </summary>
        public void StartStringReaderAsync()
        {
            StreamReader reader = new StreamReader(pipeStream);
            Task.Run(async () =>
            {
                string message;
                while ((message = await reader.ReadLineAsync()) != null)
                    DataReceived?.Invoke(this, new PipeEventArgs(message));
            });
        }
    }
}
