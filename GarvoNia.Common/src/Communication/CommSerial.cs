/*
 * Wraps a System.IO.Ports.SerialPort as a CommBase channel whose received bytes all pass through
 * one shared queue, _receiveQ. The port's DataReceived event, and ReadBIN's own polling, call
 * ReadChars, which appends whatever the driver holds to the queue. When a MessageReceived handler
 * is registered, ReadChars also cuts off a NewLine-terminated message and raises it. Without a
 * handler, callers pull from the same queue with ReadByte, ReadBytes, Read or ReadBIN, each
 * polling with short sleeps until its condition holds or the port's ReadTimeout passes. Line
 * settings live in fields until Open creates the SerialPort, and setters also push a change to a
 * port that already exists.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;
using GarvoNia.Common.Util;
using System.Diagnostics;

namespace GarvoNia.Common.Communication
{
    /// <summary>
    /// _port is created lazily by Open and cleared by Close or by its own Disposed event, so code
    /// touching _port after construction has to allow for it being null.
    /// </summary>
    public class CommSerial : CommBase
    {
        /// <summary>
        /// Defaults used by the shorter constructors: 9600 baud, no parity, 8 data bits, one stop
        /// bit, no handshake.
        /// </summary>
        private const int kdefaultBaud = 9600;
        private const System.IO.Ports.Parity kdefaultParity = System.IO.Ports.Parity.None;
        private const int kdefaultDataBits = 8;
        private const System.IO.Ports.StopBits kdefaultStopBits = System.IO.Ports.StopBits.One;
        private const System.IO.Ports.Handshake kdefaultHandshake = System.IO.Ports.Handshake.None;
        /// <summary>
        /// Null until Open builds it, and again after Close or disposal; clearing it is done under
        /// lock(this).
        /// </summary>
        private SerialPort _port;
        private string _portName = string.Empty;
        private int _baudRate = kdefaultBaud;
        private System.IO.Ports.Parity _parity;
        private int _databits = kdefaultDataBits;
        private System.IO.Ports.StopBits _stopBits = kdefaultStopBits;
        private System.IO.Ports.Handshake _handshake = kdefaultHandshake;
        /// <summary>
        /// Timeouts in milliseconds; Open copies them to the port, and the read loops compare their
        /// stopwatch against _port.ReadTimeout rather than this field.
        /// </summary>
        private int _readTimeout = 250;
        private int _writeTimeout = 250;
        private bool _rtsEnable = false;
        private bool _dtrEnable = false;
        /// <summary>
        /// Shared receive buffer: ReadChars appends at the end, the read methods and Flush consume
        /// from the front. Every change is made inside lock(_receiveQ) because appends run on the
        /// SerialPort's DataReceived thread.
        /// </summary>
        private List<byte> _receiveQ = new List<byte>(1024);
        private String _leftoverChars = String.Empty;

        /// <summary>
        /// Both shorter constructors chain to the full one, filling the missing settings with the
        /// defaults above.
        /// </summary>
        public CommSerial(string portName) : this(portName, kdefaultBaud, kdefaultParity, kdefaultDataBits, kdefaultStopBits, kdefaultHandshake) { }
        public CommSerial(string portName, int baudRate) : this(portName, baudRate, kdefaultParity, kdefaultDataBits, kdefaultStopBits, kdefaultHandshake) { }

        /// <summary>
        /// Assigns through the public setters; with _port still null each setter only stores its
        /// value, so no hardware is touched until Open. An exception is traced and leaves whatever
        /// settings were stored before it.
        /// </summary>
        public CommSerial(string portName, int baudRate, System.IO.Ports.Parity parity, int dataBits, System.IO.Ports.StopBits stopBits, System.IO.Ports.Handshake handShake)
        {
            try
            {
                this.CommPort = portName;
                this.BaudRate = baudRate;
                this.Parity = parity;
                this.DataBits = dataBits;
                this.StopBits = stopBits;
                this.Handshake = handShake;
            }
            catch (Exception except)
            {
                Trace.TraceError(except.Message);
            }
        }

        /// <summary>
        /// Raised when the SerialPort is disposed, including from Close; lock(this) is re-entrant,
        /// so when this runs on the thread already inside Close's lock it does not block.
        /// </summary>
        private void _port_Disposed(object sender, EventArgs e)
        {
            lock (this)
            {
                _port = null;
            }
        }

        /// <summary>
        /// Stores the flag and applies it at once to a port that exists; Open copies the stored
        /// value to a newly created port.
        /// </summary>
        public override bool RTS
        {
            get
            {
                return _rtsEnable;
            }
            set
            {
                _rtsEnable = value;
                if (_port != null)
                {
                    _port.RtsEnable = value;
                }
            }
        }

        public override bool DTR
        {
            get
            {
                return _dtrEnable;
            }
            set
            {
                _dtrEnable = value;
                if (_port != null)
                {
                    _port.DtrEnable = value;
                }
            }
        }

        /// <summary>
        /// True only when a SerialPort exists and reports itself open.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return ((_port != null) && (_port.IsOpen));
            }
        }

        /// <summary>
        /// Returns true only if the port is open when it finishes; the listed exception types are
        /// traced and give false instead of propagating.
        /// </summary>
        public override bool Open()
        {
            bool success = false;
            try
            {
                // A port whose name differs from PortName is closed and dropped, so the block
                // below builds a new one with the current settings.
                if ((_port != null) && (_port.PortName != this.PortName)) // existing port on wrong COM
                {
                    _port.Close();
                    _port = null;
                    Trace.TraceError("PortName != _port.PortName");
                }
                // Settings are copied to the SerialPort only when it is created here; an existing
                // port is reopened with the values it already holds.
                if (_port == null)
                {
                    _port = new SerialPort();
                    // Disposed clears _port; DataReceived feeds the receive queue through
                    // ReadChars.
                    _port.Disposed += new EventHandler(this._port_Disposed);
                    _port.DataReceived += new SerialDataReceivedEventHandler(_port_DataReceived);
                    _port.PortName = this.PortName;
                    _port.BaudRate = this.BaudRate;
                    _port.Parity = this.Parity;
                    _port.DataBits = this.DataBits;
                    _port.StopBits = this.StopBits;
                    _port.Handshake = this.Handshake;
                    _port.ReadTimeout = this.ReadTimeout;
                    _port.WriteTimeout = this.WriteTimeout;
                    _port.RtsEnable = this.RTS;
                    _port.DtrEnable = this.DTR;
                    _port.NewLine = this.NewLine;
                }

                if (_port != null)
                {
                    // Opening an already open SerialPort throws InvalidOperationException, so that
                    // call is skipped and success is still reported.
                    if (!_port.IsOpen)
                    {
                        _port.Open();
                    }
                    success = _port.IsOpen;
                }
            }
            catch (InvalidOperationException except)
            {
                Trace.TraceError(except.Message);
            }
            catch (ArgumentOutOfRangeException except)
            {
                Trace.TraceError(except.Message);
            }
            catch (ArgumentException except)
            {
                Trace.TraceError(except.Message);
            }
            catch (System.IO.IOException except)
            {
                Trace.TraceError(except.Message);
            }
            catch (UnauthorizedAccessException except)
            {
                Trace.TraceError(except.Message);
            }
            catch (NullReferenceException except)
            {
                Trace.TraceError(except.Message);
            }
            return success;
        }

        /// <summary>
        /// Only SerialData.Chars starts a read; an Eof notification triggers nothing here.
        /// </summary>
        private void _port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            switch (e.EventType)
            {
                case SerialData.Chars:
                    ReadChars();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Drains everything the driver has buffered into _receiveQ and, with a MessageReceived
        /// handler registered, hands off at most one NewLine-terminated message per call. It runs
        /// both on the DataReceived thread and directly from ReadBIN, so all work is inside
        /// lock(_receiveQ), and the handler is notified while that lock is held. Exceptions,
        /// including one from a null _port, are traced and swallowed.
        /// </summary>
        private void ReadChars()
        {
            try
            {
                lock (_receiveQ)
                {
                    // Stamped on every call, even when BytesToRead is zero.
                    LastReadDataTime = DateTime.Now;

                    // BytesToRead is sampled once; bytes arriving after this wait for the next
                    // call.
                    int numBytes = _port.BytesToRead;
                    byte[] bytes = new byte[numBytes];

                    _port.Read(bytes, 0, numBytes);

                    _receiveQ.AddRange(bytes);

                    string debugString = string.Format("{0} {1}:{2}.{3} DataReceived - ", this.PortName, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        debugString += bytes[i].ToString("X2");
                    }

                    if (this.IsMessageReceivedHandler)
                    {
                        // Only the newly read bytes are tested for any single byte of NewLine, a
                        // cheap check before decoding the whole queue. A NewLine split across two
                        // reads is still found, because once any of its bytes shows up the full
                        // queue is searched.
                        byte[] newlineBytes = Encoding.ASCII.GetBytes(NewLine);

                        bool containsNewlineByte = false;

                        // The break leaves only the inner loop; once the flag is set, later passes
                        // cannot clear it.
                        for (int i = newlineBytes.Length - 1; i >= 0; --i)
                        {
                            // loop through all the newly received data, to see if it has any newline chars in it
                            for (int j = bytes.Length - 1; j >= 0; --j)
                            {
                                if (newlineBytes[i] == bytes[j])
                                {
                                    containsNewlineByte = true;
                                    break;
                                }
                            }
                        }

                        if (containsNewlineByte)
                        {
                            // go through the receive queue to convert it back to a string and check if it contains a new line
                            string receiveQString = Encoding.ASCII.GetString(_receiveQ.ToArray());

                            // Example with NewLine "\r\n" and queued bytes for "OK\r\nAB": index
                            // is 2, received is "OK\r\n", four bytes are removed and "AB" stays
                            // queued. A second complete message already in the queue is not raised
                            // until more data arrives.
                            int index = receiveQString.IndexOf(NewLine);

                            if (index >= 0)
                            {
                                // Notify
                                string received = receiveQString.Substring(0, index + NewLine.Length);

                                // remove the bytes
                                _receiveQ.RemoveRange(0, Encoding.ASCII.GetByteCount(received));

                                NotifyMessageReceivedHandler(new MessageReceivedEventArgs(received));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Unhooks DataReceived before closing so no further reads reach ReadChars, then disposes
        /// the port and nulls _port in the finally, so a later Open builds a fresh SerialPort.
        /// IOException from Close and any exception from Dispose are swallowed, and _receiveQ is
        /// left as it is.
        /// </summary>
        public override void Close()
        {
            lock (this)
            {
                try
                {
                    if (_port != null)
                    {
                        _port.DataReceived -= new SerialDataReceivedEventHandler(_port_DataReceived);

                        _port.Close();
                    }
                }
                catch (System.IO.IOException) { }
                finally
                {
                    try
                    {
                        if (_port != null)
                        {
                            _port.Dispose();
                        }
                        _port = null;
                    }
                    catch (NullReferenceException)
                    {
                        // Do Nothing.  Because .NET 2.0 got its feelings hurt
                    }
                    catch (Exception)
                    {
                        // Do Nothing.  Because .NET 2.0 STILL got its feelings hurt
                    }
                }
            }
        }

        public override string PortName
        {
            get
            {
                return _portName;
            }
        }

        /// <summary>
        /// Write-only companion to PortName; it renames an existing port without reopening it, and
        /// SerialPort throws InvalidOperationException when renamed while open, which is not caught
        /// here.
        /// </summary>
        public string CommPort
        {
            set
            {
                _portName = value;
                if (_port != null)
                {
                    _port.PortName = value;
                }
            }
        }

        /// <summary>
        /// Clears only the software queue; the driver buffers are kept.
        /// </summary>
        public override void Flush()
        {
            Flush(false, false);
        }

        /// <summary>
        /// Does nothing unless the port is open and BeginTransaction returns true, and
        /// EndTransaction always follows in the finally. The queue is emptied first, then the
        /// driver's input and output buffers are discarded on request; any exception is swallowed.
        /// </summary>
        public override void Flush(bool inBuffers, bool outBuffers)
        {
            if (this.IsOpen)
            {
                if (BeginTransaction())
                {
                    try
                    {
                        lock (_receiveQ)
                        {
                            // read waiting bytes
                            if (_receiveQ.Count > 0)
                            {
                                string debugString = string.Format("{0} Flushing - {1} bytes : ", PortName, _receiveQ.Count);

                                for (int i = 0; i < _receiveQ.Count; i++)
                                {
                                    debugString += _receiveQ[i].ToString("X2");
                                }
                                _receiveQ.Clear();
                            }
                        }
                        if (inBuffers)
                        {
                            _port.DiscardInBuffer();
                        }
                        if (outBuffers)
                        {
                            _port.DiscardOutBuffer();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        EndTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// Returns exactly numBytes from the front of the queue, or an empty array if they have not
        /// all arrived within _port.ReadTimeout; on timeout nothing is removed, so a partial
        /// message stays queued. Example: with ReadTimeout 250 and 2 of 4 bytes queued, it sleeps
        /// in 10 ms steps for about 250 ms and returns new byte[0]. numBytes of 0 returns the empty
        /// array at once. A created _port is needed because the timeout is read from it.
        /// </summary>
        public override byte[] ReadBytes(int numBytes)
        {
            byte[] bytesRead = new byte[0];

            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();

            bool done = false;

            while (!done)
            {
                // Count is read without the lock, as in ReadByte; the range is taken under it.
                if (_receiveQ.Count >= numBytes)
                {
                    lock (_receiveQ)
                    {
                        bytesRead = _receiveQ.GetRange(0, numBytes).ToArray();

                        _receiveQ.RemoveRange(0, numBytes);
                    }

                    done = true;
                }
                else if (sw.ElapsedMilliseconds > _port.ReadTimeout)
                {
                    done = true;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
            return bytesRead;
        }

        /// <summary>
        /// Polls every millisecond for one byte; unlike ReadBytes it throws TimeoutException when
        /// _port.ReadTimeout passes with the queue still empty.
        /// </summary>
        public override byte ReadByte()
        {
            bool done = false;

            byte byteRead = 0;

            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();

            while (!done)
            {
                if (_receiveQ.Count > 0)
                {
                    // read waiting bytes
                    lock (_receiveQ)
                    {
                        byteRead = _receiveQ[0];

                        _receiveQ.RemoveAt(0);
                    }

                    done = true;
                }
                else
                {
                    if (sw.ElapsedMilliseconds > _port.ReadTimeout)
                    {
                        sw.Stop();
                        // timeout stale char buffer
                        throw new TimeoutException();
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            }
            return byteRead;
        }

        /// <summary>
        /// Both overloads end in Read(minChars, maxChars) with no length cap, so they finish only
        /// on NewLine or timeout.
        /// </summary>
        public override string Read()
        {
            return Read(0);
        }

        public override string Read(int minChars)
        {
            return Read(minChars, int.MaxValue);
        }
      
        /// <summary>
        /// Collects a binary frame ending in escapeByte followed by terminatorByte, then undoes the
        /// escaping. It throws InvalidOperationException when a MessageReceived handler is
        /// registered, and reads only inside BeginTransaction and EndTransaction; if
        /// BeginTransaction returns false an empty array comes back. On timeout the queued bytes
        /// stay in place; on any exception the result is empty.
        /// </summary>
        public override byte[] ReadBIN(byte escapeByte, byte terminatorByte)
        {
            bool done = false;
            
            byte[] ret = new byte[0];
            int num_attempts = 1;
            if (this.IsMessageReceivedHandler)
            {
                throw new InvalidOperationException("Cannot call read with a MessageReceived handler");
            }

            if (BeginTransaction())
            {
                try
                {
                    // Frame body, filled only once a complete frame has been found in _receiveQ.
                    List<byte> receiveQ = new List<byte>();              

                    bool firstIter = true;

                    // Start a timer
                    LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();

                    while (!done)
                    {
                        // if there's data, look for an escape byte followed by the terminator byte
                        if (_receiveQ.Count > 0)
                        {
                            lock (_receiveQ)
                            {
                                // find index of first escape byte
                                int index = _receiveQ.IndexOf(escapeByte);

                                bool foundTerminator = false;

                                while (!foundTerminator && -1 != index)
                                {
                                    // check if there's an escape sequence
                                    if (index < _receiveQ.Count - 1)
                                    {
                                        if (_receiveQ[index + 1] == terminatorByte)
                                        {
                                            foundTerminator = true;
                                            break;
                                        }
                                        else if (index < _receiveQ.Count - 2)
                                        {
                                            index = _receiveQ.IndexOf(escapeByte, index + 2);
                                        }
                                        else
                                        {
                                            index = -1;
                                        }
                                    }
                                    else
                                    {
                                        index = -1;
                                    }
                                }

                                if (foundTerminator)
                                {
                                    // Second pass finds the terminating escape again for cutting:
                                    // an escape-escape pair is skipped by two, an escape with any
                                    // other code by one.
                                    int max = _receiveQ.Count - 2;

                                    index = _receiveQ.IndexOf(escapeByte);

                                    while (-1 != index && index < max)
                                    {
                                        if (num_attempts > 10)
                                        {
                                            if (firstIter)
                                            {
                                                firstIter = false;
                                                string debugString = string.Format("{0} ReadBIN _receiveQ = ", PortName);
                                                for (int i = 0; i < _receiveQ.Count; i++)
                                                {
                                                    debugString += _receiveQ[i].ToString("X2");
                                                }
                                            }
                                        }
                                        byte nextByte = _receiveQ[index + 1];

                                        if (nextByte == terminatorByte)
                                        {
                                            break;
                                        }
                                        else if (nextByte == escapeByte)
                                        {
                                            index = _receiveQ.IndexOf(escapeByte, index + 2);
                                        }
                                        else
                                        {
                                            index = _receiveQ.IndexOf(escapeByte, index + 1);
                                        }
                                    }

                                    if (-1 != index)
                                    {
                                        // Example with escape 0x10 and terminator 0x03, queue 41
                                        // 10 10 42 10 03 55: both passes stop at index 4, body 41
                                        // 10 10 42 is copied, six bytes through the terminator are
                                        // removed and 55 stays queued.
                                        receiveQ = _receiveQ.GetRange(0, index);

                                        _receiveQ.RemoveRange(0, index + 2);

                                        done = true;
                                    }
                                }
                            }
                        }

                        if (!done)
                        {
                            // Timeout is measured from the start of the call against
                            // _port.ReadTimeout.
                            long elapsed_ms = sw.ElapsedMilliseconds;
                            // if the read timeout has elapsed, fall out
                            if (elapsed_ms >= _port.ReadTimeout)
                            {
                                Trace.TraceError(string.Format("{0} ReadBIN timeout! ({1} bytes) - {2}", PortName, ret.Length, AsciiHex.AsASCIIHex(ret, false)));
                                done = true;
                            }
                            else
                            {
                                // Sleeps, then pulls bytes straight from the driver instead of
                                // waiting for the DataReceived event.
                                Thread.Sleep(50);

                                ReadChars();
                            }
                            ++num_attempts;
                        }
                    }

                    List<byte> retBuffer = new List<byte>();

                    if (receiveQ.Count > 0)
                    {
                        // okay, we have all the bytes, now unescape them
                        while (receiveQ.Count > 0)
                        {
                            int index = receiveQ.IndexOf(escapeByte);

                            if (-1 == index)
                            {
                                retBuffer.AddRange(receiveQ.GetRange(0, receiveQ.Count));

                                receiveQ.Clear();
                            }
                            else
                            {
                                if (index > 0)
                                {
                                    // copy up to escape
                                    retBuffer.AddRange(receiveQ.GetRange(0, index));

                                    receiveQ.RemoveRange(0, index);
                                }

                                // The byte after the escape selects the action; the escape byte
                                // itself is never copied to the output.
                                byte followingByte = receiveQ[1];

                                switch (followingByte)
                                {
                                    // With RLESupported, code 1 is a run: the next two bytes are
                                    // count and value, a count of 0 meaning 256, so escape 01 05
                                    // AA yields five 0xAA bytes and consumes four. Without RLE the
                                    // code byte 1 itself is output.
                                    case 1:
                                        if (RLESupported)
                                        {
                                            Int32 rleAmount = Convert.ToInt32(receiveQ[2]);

                                            if (rleAmount == 0)
                                            {
                                                rleAmount = 256;
                                            }

                                            byte rleByte = receiveQ[3];

                                            for (int rleIndex = 0; rleIndex < rleAmount; rleIndex++)
                                            {
                                                retBuffer.Add(rleByte);
                                            }
                                            receiveQ.RemoveRange(0, 4);
                                        }
                                        else
                                        {
                                            retBuffer.Add(followingByte);
                                            receiveQ.RemoveRange(0, 2);
                                        }
                                        break;

                                    // Code 2 drops the pair and writes nothing.
                                    case 2:
                                        // Not escaped, it's a extraneous XON passed by accident
                                        receiveQ.RemoveRange(0, 2);
                                        continue;

                                    // Code 3 discards the rest of the body, which ends the
                                    // unescape loop.
                                    case 3:
                                        // unexpected
                                        receiveQ.Clear();
                                        break;

                                    case 16:
                                        // write 10 back
                                        retBuffer.Add(16);
                                        receiveQ.RemoveRange(0, 2);
                                        break;
                                    // An escaped escapeByte lands here too unless its value is 1,
                                    // 2, 3 or 16.
                                    default:
                                        // something's wrong: the escape and its code are dropped
                                        receiveQ.RemoveRange(0, 2);
                                        break;
                                }
                            }
                        }

                        ret = retBuffer.ToArray();
                    }
                }
                catch (Exception except)
                {
                    Trace.TraceError(string.Format("{0} ReadBIN exception! {1}", PortName, except.Message));
                }
                finally
                {
                    // Runs even after a timeout or exception, and each call is traced with the
                    // bytes returned.
                    EndTransaction();

                    Trace.TraceInformation(string.Format("{0} ReadBIN ({1} bytes) - {2}", PortName, ret.Length, AsciiHex.AsASCIIHex(ret, false)));
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds text from the queue until it ends with NewLine or reaches maxChars. If neither
        /// happens within _port.ReadTimeout, one last drain is made and whatever was gathered is
        /// returned, possibly empty or without NewLine.
        /// </summary>
        public override string Read(int minChars, int maxChars)
        {
            bool done = false;

            string text = string.Empty;

            // get a Timer going
            LANMEREXStopwatch sw = LANMEREXStopwatch.StartNew();

            while (!done)
            {
                ReadReceiveQueue(ref text, minChars, maxChars, ref done);

                long elapsed_ms = sw.ElapsedMilliseconds;
                    
                if (!done && elapsed_ms > this._port.ReadTimeout)
                {
                    if (_receiveQ.Count > 0)
                    {
                        // got to end of timer, read what we can
                        ReadReceiveQueue(ref text, minChars, maxChars, ref done);
                    }
                    done = true;
                }
                else if (!done)
                {
                    Thread.Sleep(5);
                }
            }
            return text;
        }

        /// <summary>
        /// Consumes queue bytes one at a time, turning each into the char with the same code, and
        /// sets done on a NewLine ending or maxChars. Control characters are dropped while text is
        /// still empty, so a line feed left over from the previous line does not end this one.
        /// Example with NewLine "\r\n": bytes 0A 4F 4B 0D 0A give "OK\r\n" and done, and later
        /// bytes stay queued.
        /// </summary>
        private void ReadReceiveQueue(ref string text, int minChars, int maxChars, ref bool done)
        {
            // check if all required data has been received
            if (_receiveQ.Count > 0)
            {
                // read waiting bytes
                lock (_receiveQ)
                {
                    while (_receiveQ.Count > 0 && !done)
                    {
                        char c = Convert.ToChar(_receiveQ[0]);

                        _receiveQ.RemoveAt(0);

                        if (!((text.Length == 0) && (Char.IsControl(c))))
                        {
                            text += c;

                            if (text.EndsWith(NewLine))
                            {
                                done = true;
                            }
                            else if (text.Length >= maxChars)
                            {
                                done = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the port is not open; SerialPort.Write can throw
        /// TimeoutException once WriteTimeout passes.
        /// </summary>
        public override void WriteBytes(byte[] bytes)
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("Port is not open");
            }
            _port.Write(bytes, 0, bytes.Length);

            string sentBytes = "WriteBytes - ";
            foreach (byte theByte in bytes)
            {
                sentBytes += theByte.ToString("X2");
            }
        }

        /// <summary>
        /// An empty string sends nothing; the open check comes first, so a closed port throws even
        /// for empty text.
        /// </summary>
        public override void Write(string text)
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("Port is not open");
            }
            if (text.Length > 0)
            {
                _port.Write(text);
            }
        }

        /// <summary>
        /// Stored value is pushed to an existing port; the read loops use the port's copy.
        /// </summary>
        public override int ReadTimeout
        {
            get
            {
                return _readTimeout;
            }
            set
            {
                _readTimeout = value;
                if (_port != null)
                {
                    _port.ReadTimeout = value;
                }
            }
        }

        public override int WriteTimeout
        {
            get
            {
                return _writeTimeout;
            }
            set
            {
                _writeTimeout = value;
                if (_port != null)
                {
                    _port.WriteTimeout = value;
                }
            }
        }

        /// <summary>
        /// Once a port exists, the finally resets _baudRate to the rate the SerialPort reports, so
        /// the field mirrors the port. On a closed port an out-of-range value makes SerialPort
        /// throw ArgumentOutOfRangeException, which is swallowed, and the field reverts to the
        /// previous rate. On an open port the setter closes it and calls Open, which reuses the
        /// existing SerialPort.
        /// </summary>
        public override int BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                _baudRate = value;
                if (_port != null)
                {
                    try
                    {
                        if (_port.IsOpen)
                        {
                            _port.Close();
                            Open();
                        }
                        else
                        {
                            _port.BaudRate = value;
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    finally
                    {
                        _baudRate = _port.BaudRate;
                    }
                }
            }
        }

        /// <summary>
        /// Like the other line settings below, the value is stored and pushed to an existing port;
        /// an exception from SerialPort for a bad value is not caught here.
        /// </summary>
        public override System.IO.Ports.Parity Parity
        {
            get
            {
                return _parity;
            }
            set
            {
                _parity = value;
                if (_port != null)
                {
                    _port.Parity = value;
                }
            }
        }

        public override int DataBits
        {
            get
            {
                return _databits;
            }
            set
            {
                _databits = value;
                if (_port != null)
                {
                    _port.DataBits = value;
                }
            }
        }

        public override System.IO.Ports.StopBits StopBits
        {
            get
            {
                return _stopBits;
            }
            set
            {
                _stopBits = value;
                if (_port != null)
                {
                    _port.StopBits = value;
                }
            }
        }

        public override Handshake Handshake
        {
            get
            {
                return _handshake;
            }
            set
            {
                _handshake = value;
                if (_port != null)
                {
                    _port.Handshake = value;
                }
            }
        }
    }
}
