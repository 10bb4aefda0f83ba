/*
 * Wraps a TcpClient as a CommBase port, so callers get the same read and write calls as on a
 * serial port. Open connects and starts an asynchronous receive loop. ReceiveCallback copies each
 * chunk, with telnet negotiation stripped when MaskTelnet is set, into the shared byte queue
 * _readQ. From there it either raises message events for complete lines or leaves the bytes for
 * ReadByte, Read, ReadBytes and ReadBIN to dequeue. A one-shot timer, re-armed every 500 ms, runs
 * CheckConnection; it detects a closed peer and, while Reconnect is set, retries every
 * ReconnectDelay before raising Disconnected. Close stops the timer and drops the client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Diagnostics;
using GarvoNia.Common.Util;

namespace GarvoNia.Common.Communication
{
    public class CommTCP : CommBase
    {
        TcpClient _tcpClient;
        /// <summary>
        /// One-shot timer (period Infinite) that CheckConnection re-arms in its finally block; it
        /// also serves as the lock object for its own Change calls, and null means the port was
        /// closed, which stops further checks.
        /// </summary>
        Timer _timerCheckConnection;
        /// <summary>
        /// Reconnect attempts still allowed; refilled to ReconnectTries on every successful connect
        /// or detected socket error and decremented once per attempt.
        /// </summary>
        int _retriesLeft;
        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<EventArgs> Connected;
        /// <summary>
        /// Used only by ReceiveCallback to turn queued bytes into text for MessageReceived; Read
        /// and Write always use ASCII.
        /// </summary>
        public Encoding Encoding = Encoding.ASCII;

        /// <summary>
        /// Loopback default, kept only by the constructor that takes just a port.
        /// </summary>
        IPAddress _ipAddress = new IPAddress(new byte[] { 127, 0, 0, 1 });
        int _portNumber = 3210;
        /// <summary>
        /// Both values are copied into each new TcpClient as socket timeouts and also bound the
        /// queue-polling loops in ReadByte, Read and ReadBytes.
        /// </summary>
        int _ReadTimeout = 350;     // ms
        int _WriteTimeout = 350;    // ms

        /// <summary>
        /// Filled by the receive callback and drained by the read methods, which lock on the queue
        /// while dequeuing from it.
        /// </summary>
        Queue<byte> _readQ = new Queue<byte>();
        byte _kNewLine = Convert.ToByte('\n');  // Need the NewLine char as Byte to evaluate messages
        byte _kCarriageReturn = Convert.ToByte('\r');

        /// <summary>
        /// With these defaults a lost connection gets up to 10 attempts, each at least 5 s after
        /// the previous one, before Disconnected is raised.
        /// </summary>
        public bool Reconnect = true;
        public int ReconnectTries = 10;
        public TimeSpan ReconnectDelay = new TimeSpan(0, 0, 5); // seconds
        /// <summary>
        /// Measures time since the reconnect cycle began or since the last attempt; not running
        /// means the cycle has not started yet.
        /// </summary>
        LANMEREXStopwatch _swTimeSinceLastRetry = new LANMEREXStopwatch();

        /// <summary>
        /// Connects to loopback on the given port; the Port setter applies its range check.
        /// </summary>
        public CommTCP(int port) : base()
        {
            Port = port;
        }

        public CommTCP(IPAddress ipAddress, int port)
            : base()
        {
            _ipAddress = ipAddress;
            Port = port;
        }

        /// <summary>
        /// The endpoint's port goes through the Port setter, so the same range check applies as for
        /// the other constructors.
        /// </summary>
        public CommTCP(IPEndPoint endPoint)
            : base()
        {
            _ipAddress         = endPoint.Address;
            Port                    = endPoint.Port;
        }
        #region Properties

        /// <summary>
        /// TcpClient.Connected reflects the state as of the last socket operation, so a peer that
        /// vanished silently can still read as open until a receive, send or CheckConnection
        /// notices.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                bool isOpen = false;
                try
                {
                    isOpen = (_tcpClient != null && _tcpClient.Connected);
                }
                catch
                {
                    isOpen = false;
                }
                return isOpen; 
            }
        }

        public IPAddress IPAddress
        {
            get { return _ipAddress; }
        }

        public override string PortName
        {
            get { return String.Format("{0}:{1}", _ipAddress.ToString(), _portNumber); }
        }

        public IPEndPoint RemoteEndpoint
        {
            get { return new IPEndPoint(_ipAddress, _portNumber); }
        }

        bool _maskTelnet;
        /// <summary>
        /// Enabling MaskTelnet causes the port to mask out the telnet negotiation bytes (0xFF so on) when reading and to
        /// add them when sending.
        /// </summary>
        public bool MaskTelnet
        {
            get { return _maskTelnet; }
            set { _maskTelnet = value; }
        }

        #endregion

        #region Open/Close

        /// <summary>
        /// Returns false without reconnecting when already open. Otherwise it connects
        /// synchronously, clears the queue, starts the connection timer, refills the retry count,
        /// starts the receive loop and raises Connected. Socket errors are traced and rethrown; any
        /// other exception is traced and Open returns false.
        /// </summary>
        public override bool Open()
        {
            bool isOpen = false;
            if (!IsOpen)
            {
                try
                {
                    // A client that exists but is no longer connected is closed first so its
                    // socket is not left behind; errors while closing are ignored.
                    if (_tcpClient != null)
                    {
                        try
                        {
                            _tcpClient.Client.Close();
                            _tcpClient.Close();
                        }
                        catch { }
                    }

                    _tcpClient = new TcpClient();
                    _tcpClient.ReceiveTimeout = this.ReadTimeout;
                    _tcpClient.SendTimeout = this.WriteTimeout;
                    _tcpClient.Connect(_ipAddress, _portNumber);
                    // Drops bytes from a previous connection so reads never see stale data; this
                    // must happen before BeginReceive or freshly received bytes could be wiped.
                    _readQ.Clear();
                    // Fires once after 500 ms; CheckConnection re-arms it after each run.
                    _timerCheckConnection = new Timer(CheckConnection, this, 500, Timeout.Infinite);
                    _retriesLeft = ReconnectTries;
                    _tcpClient.Client.BeginReceive(_receiveBuf, 0, _receiveBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), this);
                    isOpen = _tcpClient.Connected;
                    if (Connected != null)
                        Connected(this, new EventArgs());
                }
                catch (SocketException SockEx)
                {
                    Trace.TraceError("SocketException at CommTCP:101");
                    Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));

                    Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));
                    // Rethrown so the caller sees a refused or unreachable connection rather than
                    // a plain false.
                    throw;
                }
                catch (Exception ex)
                {
                    Trace.TraceError(String.Format("CommTCP::Open - {0}", ex.Message));
                }
            }
            
            return isOpen; 
        }

        /// <summary>
        /// Runs on a timer thread. It first stops the timer so runs cannot overlap, and its finally
        /// block re-arms it for another 500 ms. When connected, it only probes for a closed peer.
        /// When not connected, the first tick starts the stopwatch and each tick after
        /// ReconnectDelay makes one reconnect attempt. Once attempts run out, the stopwatch is left
        /// running, so every later tick decrements again and raises Disconnected.
        /// </summary>
        private void CheckConnection(object state)
        {
            try
            {
                // Close sets the timer to null, so a tick that was already queued returns here,
                // and the finally block does not re-arm it.
                if (_timerCheckConnection == null)
                    return;
                lock (_timerCheckConnection)
                {
                    _timerCheckConnection.Change(Timeout.Infinite, Timeout.Infinite);
                }
                if (_tcpClient != null && _tcpClient.Connected)
                {
                    byte[] buf = null;
                    try
                    {
                        // A read-ready poll means either data is waiting or the peer closed;
                        // peeking one byte tells them apart without consuming data the receive
                        // loop still needs, and zero bytes means the peer closed.
                        if (_tcpClient.Client.Poll(0, SelectMode.SelectRead))
                        {
                            buf = new byte[1];
                            if (_tcpClient.Client.Receive(buf, SocketFlags.Peek) == 0)
                            {
                                // Raised as a SocketException so the catch below starts the
                                // reconnect timing.
                                throw new SocketException(10054);
                            }
                        }
                    }
                    catch (SocketException sockEx)
                    {
                        Trace.TraceError("SocketException at CommTCP:130");
                        Trace.TraceError(String.Format("SocketException = {0}", sockEx.Message));

                        Trace.TraceError(String.Format("SocketException = {0}", sockEx.Message));
                        // A real error starts a fresh cycle: retries refilled and the stopwatch
                        // restarted from zero, so the first attempt waits a full ReconnectDelay.
                        if (sockEx.SocketErrorCode != SocketError.Success)
                        {
                            // If we got a real error, then start the reconnect process
                            _retriesLeft = ReconnectTries;
                            _swTimeSinceLastRetry.Reset();
                            _swTimeSinceLastRetry.Start();
                        }
                    }
                }
                else
                {
                    // The first tick after the loss only starts the timing, so the first attempt
                    // comes ReconnectDelay later, not at once.
                    if (Reconnect && !_swTimeSinceLastRetry.IsRunning)
                    {
                        _swTimeSinceLastRetry.Reset();
                        _swTimeSinceLastRetry.Start();
                    }
                    else if (Reconnect && _swTimeSinceLastRetry.Elapsed >= ReconnectDelay)
                    {
                        // With ReconnectTries 10, attempts run while the count goes 9 down to 0,
                        // which makes ten attempts; the next due tick makes it -1 and raises
                        // Disconnected instead.
                        _retriesLeft--;
                        if (_retriesLeft >= 0)
                        {
                            // The next attempt waits ReconnectDelay from this one.
                            _swTimeSinceLastRetry.Restart();
                            _tcpClient = new TcpClient();
                            _tcpClient.ReceiveTimeout = this.ReadTimeout;
                            _tcpClient.SendTimeout = this.WriteTimeout;
                            // Connect blocks this timer thread. A refusal throws to the outer
                            // catch; because Restart already ran, the re-armed timer waits another
                            // ReconnectDelay before the next attempt.
                            _tcpClient.Connect(_ipAddress, _portNumber);
                            if (_tcpClient.Connected)
                            {
                                _retriesLeft = ReconnectTries;
                                _readQ.Clear();
                                // Restarts the receive loop on the new socket with the same shared
                                // buffer.
                                _tcpClient.Client.BeginReceive(_receiveBuf, 0, _receiveBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), this);
                                if (Connected != null)
                                    Connected(this, new EventArgs());
                            }
                            else
                            {
                                // Clean-up, if needed
                                _tcpClient.Client.Close();
                                _tcpClient.Close();
                            }
                        }
                        else if (Disconnected != null)
                        {
                            Disconnected(this, new EventArgs());
                        }
                    }
                }
            }
            catch (SocketException SockEx)
            {
                Trace.TraceError("SocketException at CommTCP:174");
                Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));

                Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));
            }
            catch (NullReferenceException )
            {
                // Reset the _tcpClient
                _tcpClient = new TcpClient();
            }
            finally
            {
                // Re-armed only while the port has not been closed.
                if (_timerCheckConnection != null)
                {
                    lock (_timerCheckConnection)
                    {
                        _timerCheckConnection.Change(500, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by every BeginReceive; the callback starts the next receive only after the
        /// current chunk has been copied into the queue.
        /// </summary>
        byte[] _receiveBuf = new byte[256];
        /// <summary>
        /// Completes one receive, queues the bytes, optionally raises MessageReceived for each
        /// complete line, then starts the next receive. A confirmed close or any socket error skips
        /// that restart and closes the client, ending the loop until CheckConnection reconnects.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (_tcpClient != null)
                {
                    int bytesRead = this._tcpClient.Client.EndReceive(ar);

                    // Now check to see if the TCP is closed or not
                    if (bytesRead == 0 && _tcpClient.Client.Poll(0, SelectMode.SelectRead))
                    {
                        byte[] buff = new byte[1];
                        if (_tcpClient.Client.Receive(buff, SocketFlags.Peek) == 0)
                        {
                            // Connection is closed, handle low level connection
                            throw new SocketException(10053);

                        }
                    } 

                    // Collects a trailing incomplete telnet sequence that StripTelnetBytes cannot
                    // finish within this chunk.
                    List<byte> leftover = new List<byte>();
                    byte[] bytesReceived;
                    if (MaskTelnet)
                    {
                        bytesReceived = StripTelnetBytes(_receiveBuf, bytesRead, ref leftover);
                        // After stripping, the count must match the shorter array so the copy loop
                        // below stays in range.
                        bytesRead = bytesReceived.Length;
                    }
                    else
                        bytesReceived = _receiveBuf;

                    lock (_readQ)
                    {
                        // Copies only the bytes this receive delivered; the rest of the buffer
                        // still holds older data.
                        for (int i = 0; i != bytesRead; i++)
                            _readQ.Enqueue(bytesReceived[i]);

                        // if we are using Asynch MessageReceived then parse the Q and see if there is a message available
                        if (IsMessageReceivedHandler)
                        {
                            try
                            {
                                // The whole queue is decoded on each pass. Example, if NewLine is
                                // "\n" and the queue holds "OK\nVAL 5\nPAR": events for "OK" and
                                // "VAL 5" are raised, and "PAR" stays queued until its terminator
                                // arrives.
                                string strData = this.Encoding.GetString(_readQ.ToArray());
                                int idx = strData.IndexOf(NewLine);

                                while (idx >= 0)
                                {
                                    string strMessage = strData.Substring(0, idx);
                                    string strTrimmed = strMessage.Trim();
                                    // Blank or whitespace-only lines are consumed without raising
                                    // an event.
                                    if (strTrimmed.Length > 0)
                                        NotifyMessageReceivedHandler(new MessageReceivedEventArgs(strTrimmed));
                                    // Removes the message plus its terminator, counted in bytes of
                                    // the same Encoding; with ASCII that is one byte per
                                    // character.
                                    for (int i = 0; i < Encoding.GetByteCount(strMessage + NewLine); i++)
                                        _readQ.Dequeue();

                                    strData = this.Encoding.GetString(_readQ.ToArray());
                                    idx = strData.IndexOf(NewLine);
                                }
                            }
                            catch { }
                        }
                    }
                    // Reached only when no exception occurred; this keeps exactly one receive
                    // outstanding.
                    this._tcpClient.Client.BeginReceive(this._receiveBuf, 0, this._receiveBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), this);
                }
            }
            catch (SocketException SockEx)
            {
                Trace.TraceError("SocketException at CommTCP:229");
                Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));

                // Closing makes IsOpen false, so CheckConnection's reconnect branch takes over.
                if (_tcpClient != null)
                {
                    try
                    {
                        _tcpClient.Close();
                    }
                    catch { }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Removes telnet commands from the first numBytes bytes and returns only the data.
        /// Example: 41 FF FB 01 0D 00 42 gives 41 0D 42, since FF FB 01 is a WILL with its option
        /// and the NUL after CR is dropped. FF FF yields one FF. A lone FF at the end goes to
        /// leftover.
        /// </summary>
        public static byte[] StripTelnetBytes(byte[] readBytes, int numBytes, ref List<byte> leftover)
        {
            List<byte> outList = new List<byte>();
            for (int i = 0; i < numBytes; i++)
            {
                // Pass through all the non-special bytes
                byte b = readBytes[i];
                if (readBytes[i] != 0xff)
                {
                    outList.Add(b);
                    // CR NUL is telnet's bare carriage return, so the NUL is skipped; the index
                    // test keeps i+1 inside the data.
                    if (b == 0x0d && i <= numBytes - 2 && readBytes[i + 1] == 0x00)
                        i++;
                    continue;
                }

                // An IAC that is the last byte cannot be interpreted yet, so it goes to leftover
                // instead of the output.
                if (i == numBytes - 1)
                {
                    leftover.Add(b);    // Incomplete telnet command!
                    continue;
                }

                i++;            // Skip the 0xFF
                b = readBytes[i];   // Get the command/data byte

                switch (b)
                {
                    case 0xfb:  //. IAC WILL
                    case 0xfc:  //. IAC WONT
                    case 0xfd:  //. IAC DO
                    case 0xfe:  //. IAC DONT
                        // WILL, WONT, DO and DONT carry one option byte; if that byte lies past
                        // the data, the command byte goes to leftover.
                        if (i == numBytes - 1)
                        {
                            leftover.Add(b);  // Incomplete telnet command!
                        }
                        else
                        {
                            i++;
                            continue;           // Skip the configuration parameter
                        }
                        break;

                    // A doubled IAC is an escaped literal 0xFF data byte.
                    case 0xff:  //. IAC IAC
                        outList.Add(b);
                        break;
                    // Any other command is two bytes long and both are dropped.
                    default:
                        // Ignore other two-byte telnet commands
                        continue;
                }
            }
            return outList.ToArray();
        }
        /// <summary>
        /// Builds a new array and leaves the input unchanged. Each 0xFF is doubled, and a CR not
        /// followed by LF gets a NUL after it. Example: 41 FF 0D 42 0D gives 41 FF FF 0D 00 42 0D
        /// 00, while a CR LF pair passes unchanged.
        /// </summary>
        public static byte[] AddTelnetBytes(byte[] writeBytes)
        {
            List<byte> newWriteBytes = new List<byte>(writeBytes.Length);
            for (int i = 0; i < writeBytes.Length; i++)
            {
                byte b = writeBytes[i];
                newWriteBytes.Add(b);
                if (b == 0xff)
                    newWriteBytes.Add(0xff);
                else if ((b == 0x0d && i < writeBytes.Length - 1 && writeBytes[i + 1] != 0x0a) || (b == 0x0d && i == writeBytes.Length - 1))
                    newWriteBytes.Add(0x00);
            }
            return newWriteBytes.ToArray();
        }

        /// <summary>
        /// Closes the client if connected, then always drops the client and stops and discards the
        /// timer, so no reconnect follows. Disconnected is not raised here.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (IsOpen)
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                }
            }
            catch (Exception Ex)
            {
                Trace.TraceError(Ex.Message);
            }
            finally
            {
                _tcpClient = null;
                if (_timerCheckConnection != null)
                {
                    lock (_timerCheckConnection)
                    {
                        _timerCheckConnection.Change(Timeout.Infinite, Timeout.Infinite);
                        _timerCheckConnection = null;
                    }
                }
            }
        }

        #endregion

        #region Common port operations

        public override void Flush()
        {
            Flush(false, false);
        }

        /// <summary>
        /// Clears the queue and flushes the stream. With inBuffers set, it also reads and discards
        /// bytes the socket already holds, for at most ReadTimeout ms. With no client, lock on null
        /// throws, and the catch turns the call into a no-op.
        /// </summary>
        public override void Flush(bool inBuffers, bool outBuffers)
        {
            try
            {
                lock (_tcpClient)       // 8/21/13 Bug 010
                {
                    lock (_readQ)
                    {
                        _readQ.Clear();
                    }
                    _tcpClient.GetStream().Flush();
                    if (inBuffers)
                    {
                        LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();
                        // Available counts bytes received by the socket but not yet read.
                        while (_tcpClient.Available > 0 && sw.ElapsedMilliseconds < this.ReadTimeout)
                        {
                            _tcpClient.GetStream().ReadByte();
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Throws TimeoutException when no byte arrives within ReadTimeout, as the serial port does.
        /// </summary>
        public override byte ReadByte()
        {
            // Checks the queue every 5 ms; with ReadTimeout 350 that is about 70 checks before the
            // timeout exception.
            byte result = 0;
            bool foundOne = false;
            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();
            while (!foundOne && sw.ElapsedMilliseconds < ReadTimeout)
            {
                lock (_readQ)
                {
                    if (_readQ.Count > 0)
                    {
                        result = _readQ.Dequeue();
                        foundOne = true;
                    }
                }
                if (!foundOne)
                    System.Threading.Thread.Sleep(5);
            }
            if (!foundOne)
                throw new TimeoutException(String.Format("{0} ReadByte timeout", PortName));
            return result;
        }

        public override string Read()
        {
            return Read(1);
        }

        public override string Read(int minChars)
        {
            // Caps the result at Int16.MaxValue, 32767 bytes.
            return Read(minChars, Int16.MaxValue);
        }

        /// <summary>
        /// Skips leading whitespace, then waits until minChars bytes are queued and reads up to the
        /// first CR or LF, which is included in the result. The timeout restarts whenever more bytes
        /// are queued, so a steady trickle keeps the read waiting.
        /// </summary>
        public override string Read(int minChars, int maxChars)
        {
            // The queue may only have one consumer: with a MessageReceived handler, the receive
            // callback drains complete lines itself.
            if (!IsOpen) throw new InvalidOperationException(String.Format("{0} Port is not open", PortName));
            if (IsMessageReceivedHandler) throw new InvalidOperationException("Cannot call read with a MessageReceived handler");
            string resultString = string.Empty;
            List<byte> resultBytes = new List<byte>();

            lock (_readQ)
            {
                // Drops leftover whitespace, such as the LF after a previous line's CR, so a CR LF
                // reply does not give an empty next read.
                while (_readQ.Count > 0 && Char.IsWhiteSpace(Convert.ToChar(_readQ.Peek())))
                    _readQ.Dequeue();
            }

            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();
            bool hasNewLine = false;
            int queuedCount = _readQ.Count;
            do
            {
                // minChars counts queued bytes, not result bytes. Example, minChars 1 and queue
                // "OK\r\n": the result is "OK\r", and the "\n" stays queued for the next call to
                // skip.
                if (_readQ.Count >= minChars)
                {
                    lock (_readQ)
                    {
                        while (_readQ.Count > 0
                               && resultBytes.Count < maxChars
                               && !hasNewLine)
                        {
                            var valRead = _readQ.Dequeue();
                            if (valRead == _kCarriageReturn || valRead == _kNewLine)
                                hasNewLine = true;
                            resultBytes.Add(valRead);
                        }
                        queuedCount = _readQ.Count;
                    }
                }
                else
                {
                    // While fewer than minChars bytes are queued, any growth of the queue restarts
                    // the timeout.
                    System.Threading.Thread.Sleep(10);
                    if (_readQ.Count > queuedCount)
                    {
                        queuedCount = _readQ.Count;
                        sw.Restart();
                    }
                }
                // A timeout ends the loop with whatever was collected, possibly nothing, and does
                // not throw, unlike ReadByte.
                if (ReadTimeout < sw.ElapsedMilliseconds)
                {
                    sw.Stop();
                    break;
                }
            } while (resultBytes.Count < maxChars && !hasNewLine);
            if (resultBytes.Count > 0)
                resultString = ASCIIEncoding.ASCII.GetString(resultBytes.ToArray());
            return resultString;
        }

        /// <summary>
        /// Sends the text as ASCII, where characters outside ASCII become '?'; it throws when the
        /// port is not open.
        /// </summary>
        public override void Write(string text)
        {
            if (!IsOpen) throw new InvalidOperationException("Port is not open");
            if (text.Length > 0)
                Trace.TraceInformation(String.Format("{0} Write - {1}", PortName, text));

            WriteBytes(ASCIIEncoding.ASCII.GetBytes(text));
            Thread.Sleep(1);  // A character time
        }

        /// <summary>
        /// Accepts 23 (telnet) or 1024 to 65535; any other value, such as 80, throws and leaves the
        /// port unchanged.
        /// </summary>
        public int Port
        {
            get { return _portNumber; }
            set
            {
                if (value != 23 && (value < 1024 || value > 65535))
                    throw new ArgumentOutOfRangeException("Port must be between >= 1024 and <= 65535");

                _portNumber = value;
            }
        }
        #endregion

        #region Not used (or implemented) for TCP?

        /// <summary>
        /// Setting either timeout also updates the live client, so it takes effect without
        /// reopening.
        /// </summary>
        public override int ReadTimeout { get { return _ReadTimeout; } set { _ReadTimeout = value; if (_tcpClient != null) _tcpClient.ReceiveTimeout = value; } }
        public override int WriteTimeout { get { return _WriteTimeout; } set { _WriteTimeout = value; if (_tcpClient != null) _tcpClient.SendTimeout = value; } }
        /// <summary>
        /// Serial-port settings that are only stored; nothing in this class reads them.
        /// </summary>
        public override bool RTS { get; set; }
        public override bool DTR { get; set; }
        public override int BaudRate { get; set; }
        public override Parity Parity { get; set; }
        public override int DataBits { get; set; }
        public override StopBits StopBits { get; set; }
        public override Handshake Handshake { get; set; }

        /// <summary>
        /// Reads one frame ended by escapeByte then terminatorByte. After an escape, 0x01 len val
        /// expands to len copies of val, 0x10 adds a literal 0x10, and any other code is dropped.
        /// Example, with escape 10 and terminator 03: 41 10 01 04 7F 10 10 10 03 gives 41 7F 7F 7F
        /// 7F 10. It returns an empty array if BeginTransaction fails or a byte times out.
        /// </summary>
        public override byte[] ReadBIN(byte escapeByte, byte terminatorByte)
        {
            List<byte> bytes = new List<byte>();
            bool gotTerminator = false;

            if (BeginTransaction())
            {
                try
                {
                    // Runs until the escape and terminator bytes arrive; a silent peer ends it
                    // through ReadByte's TimeoutException.
                    while (!gotTerminator)
                    {
                        byte aByte = ReadByte();
                        if (aByte == escapeByte)
                        {
                            byte nextByte = ReadByte();
                            if (nextByte == terminatorByte)
                                gotTerminator = true;
                            else
                            {
                                switch (nextByte)
                                {
                                    // A length of 0 adds nothing; len is one byte, so at most 255
                                    // copies.
                                    case 0x01: // run length encoded (i.e., not as one byte!!)
                                        byte len = ReadByte();
                                        byte val = ReadByte();
                                        for (int i = 0; i < len; i++)
                                            bytes.Add(val);
                                        break;
                                    case 0x10:
                                        bytes.Add(0x10);
                                        break;
                                }
                            }
                        }
                        else
                            bytes.Add(aByte);
                    }
                    Trace.TraceInformation(String.Format("{0} ReadBIN ({1} bytes) - {2}", PortName, bytes.Count, AsciiHex.AsASCIIHex(bytes.ToArray(), false)));
                }
                catch (TimeoutException )
                {
                    // An incomplete frame is no frame, as on the serial port.
                    bytes.Clear();
                }
                finally
                {
                    EndTransaction();
                }
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Locking on the client serializes sends with Flush. Most send errors are swallowed; a
        /// SocketException closes the client so CheckConnection can reconnect.
        /// </summary>
        public override void WriteBytes(byte[] bytes)
        {
            lock(_tcpClient)
            {
                if (MaskTelnet)     // No recursion
                    bytes = AddTelnetBytes(bytes);      // Note how this shows up in the trace
                try
                {
                    _tcpClient.Client.Send(bytes, bytes.Length, SocketFlags.None);
                }
                catch (ObjectDisposedException ) { }
                catch (ArgumentOutOfRangeException ) { }
                catch (ArgumentNullException ) { }
                catch (SocketException SockEx)
                {
                    Trace.TraceError("SocketException at CommTCP:597");
                    Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));

                    Trace.TraceError(String.Format("SocketException = {0}", SockEx.Message));
                    _tcpClient.Close();
                }
            }
        }

        /// <summary>
        /// Waits up to ReadTimeout for the first queued byte, then dequeues up to numBytes. If the
        /// queue runs dry first, Dequeue throws, and the empty catch still returns the bytes taken
        /// so far.
        /// </summary>
        public override byte[] ReadBytes(int numBytes)
        {
            List<byte> inBytes = new List<byte>();
            bool foundOne = false;
            bool isTimeout = false;
            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();
            try
            {
                while (!foundOne && sw.ElapsedMilliseconds < ReadTimeout)
                {
                    lock (_readQ)
                    {
                        if (_readQ.Count > 0)
                        {
                            while (inBytes.Count < numBytes && sw.ElapsedMilliseconds < ReadTimeout)
                            {
                                byte val = _readQ.Dequeue();
                                inBytes.Add(val);
                                if (ReadTimeout < sw.ElapsedMilliseconds)
                                {
                                    sw.Stop();
                                    isTimeout = true;
                                    Trace.TraceError(String.Format("{0} Read Timeout after {1}", PortName, sw.ElapsedMilliseconds));
                                    break;
                                }
                            }
                            foundOne = true;
                        }
                    }
                    // exit if ReadBytes timeout, after doing an actual read attempt that may have taken some time
                    if (!isTimeout && ReadTimeout < sw.ElapsedMilliseconds)
                    {
                        sw.Stop();
                        isTimeout = true;
                        Trace.TraceError(String.Format("{0} Read Timeout after {1}", PortName, sw.ElapsedMilliseconds));
                        break;
                    }
                }
                Trace.TraceInformation(String.Format("{0} ReadBytes ({1} bytes - {2}) ", PortName, inBytes.Count, 
                                                                                          AsciiHex.AsASCIIHex(inBytes.ToArray(), true), false));
            }
            catch
            {
            }
            return inBytes.ToArray();
        }

        /// <summary>
        /// Reports true regardless of what was set; the setter only passes the value to the base
        /// class.
        /// </summary>
        public override bool RLESupported
        {
            get
            {
                return true;
            }
            set
            {
                base.RLESupported = value;
            }
        }
        #endregion
    }
}
