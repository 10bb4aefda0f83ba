using System;

namespace GarvoNia.Common.Communication
{
    /// <summary>
    /// One complete line taken off a port by its MessageReceived handling.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
