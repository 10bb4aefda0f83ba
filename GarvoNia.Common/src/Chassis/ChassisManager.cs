using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

namespace GarvoNia.Chassis.Common
{
    /// <summary>
    /// Finds chassis on the serial ports and simulated ones on TCP ports 3210 to 3213 of this
    /// machine, on a background thread, and keeps one object per unit. A scan pass first asks the
    /// units of the last pass again and reports Removed and EventOut for each that no longer
    /// answers, then Started and Scanning, then for each unit found Added, Changed and ScanOkay,
    /// Error for each other port where none answered, and Complete; a pass stopped early ends
    /// with Initialized instead. Events come from the scanning thread.
    /// </summary>
    public class ChassisManager
    {
        public enum ScanStatus
        {
            Initialized,
            Started,
            Scanning,
            ScanOkay,
            Error,
            Complete,
        }

        public class ScanStatusEventArgs : EventArgs
        {
            public ScanStatusEventArgs(ScanStatus status, string text)
            {
                Status = status;
                Text = text;
            }

            public ScanStatus Status { get; private set; }

            /// <summary>
            /// The port (ChassisBase.PortName) for ScanOkay and Error.
            /// </summary>
            public string Text { get; private set; }
        }

        public delegate void ScanStatusEventHandler(object sender, ScanStatusEventArgs e);

        public class ChassisEventArgs : EventArgs
        {
            public enum ChassisEvent
            {
                Added,
                Changed,
                Removed,
                EventOut,
            }

            public ChassisEventArgs(ChassisEvent chassisEvent, ChassisBase chassis)
            {
                Event = chassisEvent;
                Chassis = chassis;
            }

            public ChassisEvent Event { get; private set; }

            public ChassisBase Chassis { get; private set; }
        }

        public delegate void ChassisEventHandler(object sender, ChassisEventArgs e);

        public event ScanStatusEventHandler ScanEvent;
        public event ChassisEventHandler ChassisEvent;

        private const int kTcpPortCount = 4;

        private readonly object _sync = new object();
        private readonly List<Type> _scanFilter = new List<Type>();
        private readonly List<ChassisBase> _units = new List<ChassisBase>();
        private Thread _scanThread;
        private volatile bool _stop;
        private volatile bool _restart;
        private volatile bool _scanning;

        public ChassisManager()
        {
        }

        /// <summary>
        /// The chassis classes a scan tries on each port; each takes the port name ("COMn" or
        /// "TCPn") in its constructor.
        /// </summary>
        public List<Type> ScanFilter
        {
            get { return _scanFilter; }
        }

        public bool IsScanning
        {
            get { return _scanning; }
        }

        /// <summary>
        /// Starts a scan pass, or restarts the one running; returns at once.
        /// </summary>
        public void StartBackgroundScan()
        {
            lock (_sync)
            {
                _scanning = true;
                if (_scanThread != null)
                {
                    _restart = true;
                    _stop = true;
                    return;
                }
                _scanThread = new Thread(ScanThread);
                _scanThread.IsBackground = true;
                _scanThread.Name = "Chassis scan";
                _scanThread.Start();
            }
        }

        /// <summary>
        /// Asks the running pass to stop after the port it is on; does not wait for it.
        /// </summary>
        public void StopBackgroundScan()
        {
            lock (_sync)
            {
                _restart = false;
                _stop = true;
            }
        }

        /// <summary>
        /// Runs passes until no restart is asked for, also while the last pass' end is reported.
        /// </summary>
        private void ScanThread()
        {
            while (true)
            {
                lock (_sync)
                {
                    _stop = false;
                    _restart = false;
                }
                bool completed = ScanPass();
                lock (_sync)
                {
                    if (_restart)
                        continue;
                    _scanning = false;
                }
                OnScanEvent(completed ? ScanStatus.Complete : ScanStatus.Initialized, string.Empty);
                lock (_sync)
                {
                    if (!_restart)
                    {
                        _scanThread = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// "COMn" serial ports in number order, then the simulator's TCP ports.
        /// </summary>
        private static List<string> PortNames()
        {
            List<int> serial = new List<int>();
            foreach (string name in SerialPort.GetPortNames())
            {
                Match match = Regex.Match(name, @"^COM(\d+)$", RegexOptions.IgnoreCase);
                if (match.Success)
                    serial.Add(int.Parse(match.Groups[1].Value));
            }
            serial.Sort();
            List<string> names = serial.ConvertAll(n => "COM" + n);
            for (int i = 0; i < kTcpPortCount; i++)
                names.Add("TCP" + (sytaZoProtocol.SimulatorPort + i));
            return names;
        }

        /// <summary>
        /// One pass over the ports; false when it was stopped.
        /// </summary>
        private bool ScanPass()
        {
            // Units gone since the last pass leave the list before it is rebuilt.
            ChassisBase[] lastFound;
            lock (_sync)
                lastFound = _units.ToArray();
            foreach (ChassisBase unit in lastFound)
            {
                if (_stop)
                    return false;
                if (!unit.Identify())
                {
                    lock (_sync)
                        _units.Remove(unit);
                    OnChassisEvent(ChassisEventArgs.ChassisEvent.Removed, unit);
                    OnChassisEvent(ChassisEventArgs.ChassisEvent.EventOut, unit);
                }
            }

            OnScanEvent(ScanStatus.Started, string.Empty);
            OnScanEvent(ScanStatus.Scanning, string.Empty);
            foreach (string portName in PortNames())
            {
                if (_stop)
                    return false;
                // A unit kept from the last pass answered just above; other ports are probed.
                ChassisBase found;
                lock (_sync)
                    found = _units.Find(c => c.GetPortName() == portName);
                if (found == null)
                {
                    foreach (Type type in _scanFilter.ToArray())
                    {
                        ChassisBase candidate = (ChassisBase)Activator.CreateInstance(type, portName);
                        if (candidate.Identify())
                        {
                            found = candidate;
                            break;
                        }
                    }
                    if (found == null)
                    {
                        OnScanEvent(ScanStatus.Error, portName);
                        continue;
                    }
                    lock (_sync)
                        _units.Add(found);
                }
                OnChassisEvent(ChassisEventArgs.ChassisEvent.Added, found);
                OnChassisEvent(ChassisEventArgs.ChassisEvent.Changed, found);
                OnScanEvent(ScanStatus.ScanOkay, found.PortName);
            }
            return true;
        }

        private void OnScanEvent(ScanStatus status, string text)
        {
            ScanStatusEventHandler handler = ScanEvent;
            if (handler == null)
                return;
            try
            {
                handler(this, new ScanStatusEventArgs(status, text));
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("Scan event handler: {0}", ex.Message));
            }
        }

        private void OnChassisEvent(ChassisEventArgs.ChassisEvent chassisEvent, ChassisBase chassis)
        {
            ChassisEventHandler handler = ChassisEvent;
            if (handler == null)
                return;
            try
            {
                handler(this, new ChassisEventArgs(chassisEvent, chassis));
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("Chassis event handler: {0}", ex.Message));
            }
        }
    }
}
