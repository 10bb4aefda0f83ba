using System;
using System.IO.Ports;
using System.Threading;

namespace GarvoNia.Common.Communication
{
    /// <summary>
    /// Common contract of the serial and TCP transports. Holds the line terminator, the time of the
    /// last receive, the RLE switch, the line-message event and a re-entrant per-port transaction
    /// lock that Flush and ReadBIN take, and that a caller may hold around a write and its reply.
    /// </summary>
    public abstract class CommBase
    {
        private readonly object _transactionLock = new object();
        private bool _rleSupported = false;

        /// <summary>
        /// Longest wait for another thread's transaction before BeginTransaction gives up.
        /// </summary>
        public int TransactionTimeout = 10000; // ms

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        protected CommBase()
        {
            NewLine = "\r\n";
            LastReadDataTime = DateTime.MinValue;
        }

        public string NewLine { get; set; }

        public DateTime LastReadDataTime { get; protected set; }

        public virtual bool RLESupported
        {
            get { return _rleSupported; }
            set { _rleSupported = value; }
        }

        /// <summary>
        /// Takes the port for the calling thread; the same thread may take it again. Returns false
        /// when another thread keeps it past TransactionTimeout; only a true result is paired with
        /// EndTransaction.
        /// </summary>
        public bool BeginTransaction()
        {
            return Monitor.TryEnter(_transactionLock, TransactionTimeout);
        }

        public void EndTransaction()
        {
            Monitor.Exit(_transactionLock);
        }

        protected bool IsMessageReceivedHandler
        {
            get { return MessageReceived != null; }
        }

        protected void NotifyMessageReceivedHandler(MessageReceivedEventArgs e)
        {
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            if (handler != null)
                handler(this, e);
        }

        public abstract bool RTS { get; set; }
        public abstract bool DTR { get; set; }
        public abstract bool IsOpen { get; }
        public abstract bool Open();
        public abstract void Close();
        public abstract string PortName { get; }
        public abstract void Flush();
        public abstract void Flush(bool inBuffers, bool outBuffers);
        public abstract byte[] ReadBytes(int numBytes);
        public abstract byte ReadByte();
        public abstract string Read();
        public abstract string Read(int minChars);
        public abstract string Read(int minChars, int maxChars);
        public abstract byte[] ReadBIN(byte escapeByte, byte terminatorByte);
        public abstract void WriteBytes(byte[] bytes);
        public abstract void Write(string text);
        public abstract int ReadTimeout { get; set; }
        public abstract int WriteTimeout { get; set; }
        public abstract int BaudRate { get; set; }
        public abstract Parity Parity { get; set; }
        public abstract int DataBits { get; set; }
        public abstract StopBits StopBits { get; set; }
        public abstract Handshake Handshake { get; set; }
    }
}
