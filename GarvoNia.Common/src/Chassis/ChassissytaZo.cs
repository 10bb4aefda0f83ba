using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Common.Communication;
using GarvoNia.Common.Util;
using GarvoNia.Modules;
using GarvoNia.Modules.sytaZoModules;

namespace GarvoNia.Chassis
{
    /// <summary>
    /// The sytaZo chassis, reached over sytaZoProtocol on a serial port ("COMn") or, for the
    /// simulated gauge, on TCP port n of this machine ("TCPn").
    ///
    /// Settings are read from the unit at Connect and cached per slot (0 the chassis, then the
    /// module slots). Setters only record a pending change: HasChanges turns true, the getters
    /// return the new value and the ...LastWritten getters the unit's. UpdateGauge writes the
    /// pending changes and ClearChanges drops them. While MonitorChassis is on, a background
    /// thread polls the unit, downloads its recorded runs and raises ConnectionChanged(Disconnected)
    /// when it stops answering.
    /// </summary>
    public partial class ChassissytaZo : ChassisBase, IChassisModular
    {
        /// <summary>
        /// Firmware update targets: the chassis itself and the module slot numbers.
        /// </summary>
        public enum ModulePosition
        {
            Chassis = 0,
            Lower = 1,
            Upper = 2,
            Baro = 3,
        }

        /// <summary>
        /// The screens the unit's display can show. The unit sends them by number.
        /// </summary>
        public enum ScreenID
        {
            Upper = 0,
            Lower = 1,
            UpperAndLower = 2,
            Differential = 3,
            Average = 4,
            BARO = 5,
        }

        private const int kSlotChassis = 0;
        private const int kProbeBaudRate = 9600;
        private const int kReadTimeout = 1000;          // ms
        private const int kMonitorPeriod = 500;         // ms
        private const int kMonitorFailures = 2;

        private readonly object _sync = new object();
        private readonly string _transportName;
        private CommBase _port;
        private bool _connected;
        private sytaZoProtocol.UnitInfo _info = new sytaZoProtocol.UnitInfo();
        private readonly Dictionary<int, Dictionary<Prop, object>> _written = new Dictionary<int, Dictionary<Prop, object>>();
        private readonly Dictionary<int, Dictionary<Prop, object>> _pending = new Dictionary<int, Dictionary<Prop, object>>();
        private int _maxBaud;
        private volatile bool _monitor;
        private Thread _monitorThread;

        public ChassissytaZo(string portName)
            : base(portName)
        {
            _transportName = IsTcp ? string.Format("{0}:{1}", IPAddress.Loopback, TcpPort) : portName;
        }

        #region Link

        private bool IsTcp
        {
            get { return _portName.StartsWith("TCP", StringComparison.OrdinalIgnoreCase); }
        }

        private int TcpPort
        {
            get { return int.Parse(_portName.Substring(3)); }
        }

        public override string PortName
        {
            get { return _transportName; }
        }

        /// <summary>
        /// The serial baud rate Connect opens the port at; 0 keeps the default.
        /// </summary>
        public int MaxBaud
        {
            set { _maxBaud = value; }
        }

        /// <summary>
        /// The link is open and the unit answered.
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (_sync)
                    return _connected && _port != null && _port.IsOpen;
            }
        }

        private CommBase OpenPort(int baudRate)
        {
            CommBase port;
            if (IsTcp)
            {
                CommTCP tcp = new CommTCP(IPAddress.Loopback, TcpPort);
                tcp.Reconnect = false;
                port = tcp;
            }
            else
                port = new CommSerial(_portName, baudRate);
            port.ReadTimeout = kReadTimeout;
            port.RLESupported = true;
            try
            {
                if (port.Open())
                    return port;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0}: {1}", _portName, ex.Message));
            }
            ClosePort(port);
            return null;
        }

        private static void ClosePort(CommBase port)
        {
            try
            {
                if (port != null)
                    port.Close();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Runs request on the connected link, or on a link opened for it alone.
        /// </summary>
        private T WithPort<T>(Func<CommBase, T> request)
        {
            CommBase port;
            lock (_sync)
                port = _port;
            if (port != null && port.IsOpen)
                return request(port);

            port = OpenPort(kProbeBaudRate);
            if (port == null)
                throw new IOException(string.Format("{0} cannot be opened", _portName));
            try
            {
                return request(port);
            }
            finally
            {
                ClosePort(port);
            }
        }

        internal byte[] Request(sytaZoProtocol.Command command, int slot, byte[] arguments)
        {
            return WithPort(port => sytaZoProtocol.Request(port, command, (byte)slot, arguments));
        }

        /// <summary>
        /// Sends a command whose failure the caller cannot act on; the failure is traced.
        /// </summary>
        private void Send(sytaZoProtocol.Command command, byte[] arguments)
        {
            try
            {
                Request(command, kSlotChassis, arguments);
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} {1}: {2}", _portName, command, ex.Message));
            }
        }

        internal override bool Identify()
        {
            try
            {
                Apply(sytaZoProtocol.UnitInfo.Read(Request(sytaZoProtocol.Command.Identify, kSlotChassis, new byte[0])));
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} Identify: {1}", _portName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Takes the unit's identity and modules; module objects that describe the same module
        /// are kept.
        /// </summary>
        private void Apply(sytaZoProtocol.UnitInfo info)
        {
            lock (_sync)
            {
                _info = info;
                _serialNumber = info.SerialNumber;
                _firmwareVersionMajor = info.FirmwareMajor;
                _firmwareVersionMinor = info.FirmwareMinor;

                List<ModuleBase> modules = new List<ModuleBase>();
                foreach (sytaZoProtocol.ModuleInfo m in info.Modules)
                {
                    ModulesytaZo module = _modules.Find(x => ((ModulesytaZo)x).IsSameModule(m)) as ModulesytaZo;
                    if (module != null)
                        module.Update(m);
                    else
                        module = ModulesytaZo.Create(this, m);
                    modules.Add(module);
                }
                modules.Sort((a, b) => ((ModulesytaZo)a).SlotNumber.CompareTo(((ModulesytaZo)b).SlotNumber));
                _modules.Clear();
                _modules.AddRange(modules);
            }
            // A unit being updated keeps InUse until the update ends.
            if (State != ChassisState.InUse)
                State = ToChassisState(info.State);
        }

        private static ChassisState ToChassisState(sytaZoProtocol.UnitState state)
        {
            switch (state)
            {
                case sytaZoProtocol.UnitState.BadFirmware:
                    return ChassisState.BadFirmware;
                case sytaZoProtocol.UnitState.GaugeOff:
                    return ChassisState.GaugeOff;
                case sytaZoProtocol.UnitState.Locked:
                    return ChassisState.Locked;
                case sytaZoProtocol.UnitState.Menu:
                    return ChassisState.Menu;
            }
            return ChassisState.Ready;
        }

        public override bool Connect(bool readSettings, bool readModuleSettings)
        {
            try
            {
                lock (_sync)
                {
                    if (_port == null || !_port.IsOpen)
                    {
                        ClosePort(_port);
                        _port = OpenPort(_maxBaud > 0 ? _maxBaud : kProbeBaudRate);
                        if (_port == null)
                            return false;
                    }
                }
                if (!Identify() || (State == ChassisState.GaugeOff && !Ping()))
                {
                    CloseLink();
                    return false;
                }
                ResetRuns(_info);
                if (readSettings)
                    lock (_sync)
                        ClearFirmware();
                if (State == ChassisState.Connected)
                {
                    if (readSettings)
                        ReadSettings(kSlotChassis);
                    if (readModuleSettings)
                        foreach (ModuleBase module in Modules)
                            if (((ModulesytaZo)module).Type != Module.ModuleTypes.Empty)
                                ReadSettings(((ModulesytaZo)module).SlotNumber);
                }
                lock (_sync)
                    _connected = true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} Connect: {1}", _portName, ex.Message));
                CloseLink();
                return false;
            }
            OnPropertyChanged("HasChanges");
            OnConnectionChanged(ConnectionState.Connected);
            return true;
        }

        public override void Disconnect()
        {
            _monitor = false;
            if (CloseLink())
                OnConnectionChanged(ConnectionState.Disconnected);
        }

        /// <summary>
        /// Closes the port; true when the unit was connected.
        /// </summary>
        private bool CloseLink()
        {
            lock (_sync)
            {
                bool wasConnected = _connected;
                _connected = false;
                ClosePort(_port);
                _port = null;
                return wasConnected;
            }
        }

        public override bool Ping()
        {
            try
            {
                Request(sytaZoProtocol.Command.Ping, kSlotChassis, new byte[0]);
                return Identify();
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} Ping: {1}", _portName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Sets the unit's clock to this computer's.
        /// </summary>
        public override void SyncTime()
        {
            Send(sytaZoProtocol.Command.SetTime, new sytaZoProtocol.Writer().Int(Helpers.ToUnixTimeLocal(DateTime.Now)).ToArray());
        }

        /// <summary>
        /// Shows a message box on the unit's display.
        /// </summary>
        public void ShowMessage(string title, string message)
        {
            Send(sytaZoProtocol.Command.ShowMessage, new sytaZoProtocol.Writer().String(title).String(message).ToArray());
        }

        /// <summary>
        /// Sends a raw text command such as "RESET!".
        /// </summary>
        public void WriteString(string text)
        {
            Send(sytaZoProtocol.Command.Text, new sytaZoProtocol.Writer().String(text).ToArray());
        }

        public void Reset()
        {
            Send(sytaZoProtocol.Command.Reset, new byte[0]);
        }

        /// <summary>
        /// While true a background thread polls the unit; when it stops answering the link is
        /// closed and ConnectionChanged(Disconnected) raised.
        /// </summary>
        public bool MonitorChassis
        {
            get { return _monitor; }
            set
            {
                lock (_sync)
                {
                    _monitor = value;
                    if (value && (_monitorThread == null || !_monitorThread.IsAlive))
                    {
                        _monitorThread = new Thread(MonitorLoop);
                        _monitorThread.IsBackground = true;
                        _monitorThread.Name = "sytaZo monitor " + _portName;
                        _monitorThread.Start();
                    }
                }
            }
        }

        private void MonitorLoop()
        {
            int failures = 0;
            while (_monitor)
            {
                if (!_downloadPending)
                    Thread.Sleep(kMonitorPeriod);
                CommBase port;
                lock (_sync)
                    port = _port;
                if (!_monitor || port == null)
                    break;
                if (Poll(port))
                    failures = 0;
                else if (++failures >= kMonitorFailures)
                {
                    _monitor = false;
                    if (CloseLink())
                        OnConnectionChanged(ConnectionState.Disconnected);
                }
            }
        }

        #endregion

        #region Identity

        public string Model
        {
            get { return _info.Model; }
        }

        public string FirmwareVersion
        {
            get { return _info.FirmwareVersion; }
        }

        public ProductIDs ProductID
        {
            get { return (ProductIDs)_info.ProductId; }
        }

        public int CPLDVersion
        {
            get { return _info.CPLDVersion; }
        }

        public override Image Image
        {
            get { return GarvoNia.Common.Properties.Resources.sytaZoChassis; }
        }

        /// <summary>
        /// The module at a position, or null when the chassis has no slot there.
        /// </summary>
        public ModulesytaZo GetModule(ModulesytaZo.ModulePosition position)
        {
            lock (_sync)
                return _modules.Find(m => ((ModulesytaZo)m).Position == position) as ModulesytaZo;
        }

        public override string ToString()
        {
            return string.Format("sytaZo SN: {0}", _serialNumber);
        }

        #endregion

        #region Settings

        private void ReadSettings(int slot)
        {
            sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(Request(sytaZoProtocol.Command.ReadSettings, slot, new byte[0]));
            Dictionary<Prop, object> values = new Dictionary<Prop, object>();
            int count = reader.Int();
            for (int i = 0; i < count; i++)
            {
                Prop prop = (Prop)reader.Int();
                values[prop] = reader.Value();
            }
            lock (_sync)
            {
                _written[slot] = values;
                _pending.Remove(slot);
            }
        }

        private static bool TryGet(Dictionary<int, Dictionary<Prop, object>> store, int slot, Prop prop, out object value)
        {
            Dictionary<Prop, object> values;
            value = null;
            return store.TryGetValue(slot, out values) && values.TryGetValue(prop, out value);
        }

        /// <summary>
        /// The pending value of a setting, else the unit's. A setting the unit did not report is
        /// not supported by its firmware.
        /// </summary>
        internal T GetSetting<T>(int slot, Prop prop)
        {
            object value;
            lock (_sync)
            {
                if (TryGet(_pending, slot, prop, out value) || TryGet(_written, slot, prop, out value))
                    return (T)value;
            }
            throw new NotSupportedException(string.Format("The unit does not report {0}", prop));
        }

        /// <summary>
        /// The value on the unit, ignoring pending changes.
        /// </summary>
        internal T GetWrittenSetting<T>(int slot, Prop prop)
        {
            object value;
            lock (_sync)
            {
                if (TryGet(_written, slot, prop, out value))
                    return (T)value;
            }
            throw new NotSupportedException(string.Format("The unit does not report {0}", prop));
        }

        /// <summary>
        /// Records a change to be written by UpdateGauge; setting the unit's own value back drops
        /// the change. True when the pending changes changed.
        /// </summary>
        internal bool SetSetting(int slot, Prop prop, object value)
        {
            bool changed;
            lock (_sync)
            {
                Dictionary<Prop, object> pending;
                if (!_pending.TryGetValue(slot, out pending))
                    _pending[slot] = pending = new Dictionary<Prop, object>();
                object old;
                if (TryGet(_written, slot, prop, out old) && SameValue(old, value))
                    changed = pending.Remove(prop);
                else
                {
                    changed = !(pending.TryGetValue(prop, out old) && SameValue(old, value));
                    pending[prop] = value;
                }
                if (pending.Count == 0)
                    _pending.Remove(slot);
            }
            if (changed)
            {
                OnPropertyChanged(prop.ToString());
                OnPropertyChanged("HasChanges");
            }
            return changed;
        }

        private static bool SameValue(object a, object b)
        {
            Array first = a as Array;
            Array second = b as Array;
            if (first == null || second == null)
                return Equals(a, b);
            if (first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
                if (!Equals(first.GetValue(i), second.GetValue(i)))
                    return false;
            return true;
        }

        public override bool HasChanges
        {
            get
            {
                lock (_sync)
                    return _pending.Count > 0 || HasFirmwareUpdateChanges();
            }
        }

        public override void ClearChanges()
        {
            lock (_sync)
            {
                _pending.Clear();
                ClearFirmware();
            }
            OnPropertyChanged("HasChanges");
        }

        /// <summary>
        /// Writes every pending setting to the unit, then the queued firmware. A setting the unit
        /// refuses stays pending. True when everything was written.
        /// </summary>
        public override bool UpdateGauge()
        {
            List<KeyValuePair<int, KeyValuePair<Prop, object>>> writes = new List<KeyValuePair<int, KeyValuePair<Prop, object>>>();
            lock (_sync)
            {
                foreach (KeyValuePair<int, Dictionary<Prop, object>> slot in _pending)
                    foreach (KeyValuePair<Prop, object> setting in slot.Value)
                        writes.Add(new KeyValuePair<int, KeyValuePair<Prop, object>>(slot.Key, setting));
            }

            bool success = true;
            foreach (KeyValuePair<int, KeyValuePair<Prop, object>> write in writes)
            {
                int slot = write.Key;
                Prop prop = write.Value.Key;
                object value = write.Value.Value;
                try
                {
                    Request(sytaZoProtocol.Command.WriteSetting, slot, new sytaZoProtocol.Writer().Int((int)prop).Value(value).ToArray());
                    lock (_sync)
                    {
                        Dictionary<Prop, object> values;
                        if (!_written.TryGetValue(slot, out values))
                            _written[slot] = values = new Dictionary<Prop, object>();
                        values[prop] = value;
                        object pendingValue;
                        if (TryGet(_pending, slot, prop, out pendingValue) && SameValue(pendingValue, value))
                        {
                            _pending[slot].Remove(prop);
                            if (_pending[slot].Count == 0)
                                _pending.Remove(slot);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(string.Format("{0} writing {1}: {2}", _portName, prop, ex.Message));
                    success = false;
                }
            }
            if (writes.Count > 0)
                Identify();
            success &= WriteFirmware();
            OnPropertyChanged("HasChanges");
            return success;
        }

        public string MessageStore
        {
            get { return GetSetting<string>(kSlotChassis, Prop.MessageStore); }
            set { SetSetting(kSlotChassis, Prop.MessageStore, value); }
        }

        /// <summary>
        /// Four ASCII digits packed into a number, "1234" as 0x31323334; 0 is no password.
        /// </summary>
        public uint AdminPassword
        {
            get { return GetSetting<uint>(kSlotChassis, Prop.AdminPassword); }
            set { SetSetting(kSlotChassis, Prop.AdminPassword, value); }
        }

        /// <summary>
        /// Clears the admin password with the next UpdateGauge, without the old one.
        /// </summary>
        public void RemoveAdminPassword()
        {
            SetSetting(kSlotChassis, Prop.AdminPassword, 0u);
        }

        public uint ScreenLockPassword
        {
            get { return GetSetting<uint>(kSlotChassis, Prop.ScreenLockPassword); }
            set { SetSetting(kSlotChassis, Prop.ScreenLockPassword, value); }
        }

        public uint ScreenLockPasswordLastWritten
        {
            get { return GetWrittenSetting<uint>(kSlotChassis, Prop.ScreenLockPassword); }
        }

        /// <summary>
        /// Zero keeps the unit always on.
        /// </summary>
        public TimeSpan AutoshutoffTimeout
        {
            get { return GetSetting<TimeSpan>(kSlotChassis, Prop.AutoshutoffTimeout); }
            set { SetSetting(kSlotChassis, Prop.AutoshutoffTimeout, value); }
        }

        /// <summary>
        /// Zero keeps the backlight always on, minus one second always off.
        /// </summary>
        public TimeSpan BacklightTimeout
        {
            get { return GetSetting<TimeSpan>(kSlotChassis, Prop.BacklightTimeout); }
            set { SetSetting(kSlotChassis, Prop.BacklightTimeout, value); }
        }

        /// <summary>
        /// The time between two recorded samples.
        /// </summary>
        public TimeSpan LoggingInterval
        {
            get { return GetSetting<TimeSpan>(kSlotChassis, Prop.LoggingInterval); }
            set { SetSetting(kSlotChassis, Prop.LoggingInterval, value); }
        }

        private static List<ScreenID> ToScreens(int[] numbers)
        {
            return new List<ScreenID>(Array.ConvertAll(numbers, n => (ScreenID)n));
        }

        private static int[] ToNumbers(List<ScreenID> screens)
        {
            return screens.ConvertAll(s => (int)s).ToArray();
        }

        /// <summary>
        /// The screens the unit can show with its modules; NotSupportedException on firmware
        /// without configurable screens.
        /// </summary>
        public List<ScreenID> AvailableScreenList
        {
            get
            {
                if (_info.AvailableScreens.Length == 0)
                    throw new NotSupportedException("The unit has no configurable screens");
                return ToScreens(_info.AvailableScreens);
            }
        }

        public List<ScreenID> ScreensEnabled
        {
            get { return ToScreens(GetSetting<int[]>(kSlotChassis, Prop.ScreensEnabled)); }
            set { SetSetting(kSlotChassis, Prop.ScreensEnabled, ToNumbers(value)); }
        }

        public List<ScreenID> ScreenOrder
        {
            get { return ToScreens(GetSetting<int[]>(kSlotChassis, Prop.ScreenOrder)); }
            set { SetSetting(kSlotChassis, Prop.ScreenOrder, ToNumbers(value)); }
        }

        public bool ShowScreenNumber
        {
            get { return GetSetting<bool>(kSlotChassis, Prop.ShowScreenNumber); }
            set { SetSetting(kSlotChassis, Prop.ShowScreenNumber, value); }
        }

        public bool ShowCustomStartupScreen
        {
            get { return GetSetting<bool>(kSlotChassis, Prop.ShowCustomStartupScreen); }
            set { SetSetting(kSlotChassis, Prop.ShowCustomStartupScreen, value); }
        }

        /// <summary>
        /// The unit asks for a run tag when recording starts.
        /// </summary>
        public bool RunTagsEnabled
        {
            get { return GetSetting<bool>(kSlotChassis, Prop.RunTagsEnabled); }
            set { SetSetting(kSlotChassis, Prop.RunTagsEnabled, value); }
        }

        public bool RunTagsEnabledLastWritten
        {
            get { return GetWrittenSetting<bool>(kSlotChassis, Prop.RunTagsEnabled); }
        }

        /// <summary>
        /// The unit offers the RunTags list when it asks for a run tag.
        /// </summary>
        public bool RunTagListEnabled
        {
            get { return GetSetting<bool>(kSlotChassis, Prop.RunTagListEnabled); }
            set { SetSetting(kSlotChassis, Prop.RunTagListEnabled, value); }
        }

        public bool RunTagListEnabledLastWritten
        {
            get { return GetWrittenSetting<bool>(kSlotChassis, Prop.RunTagListEnabled); }
        }

        /// <summary>
        /// The predefined run tags; a copy, so it is set back as a whole.
        /// </summary>
        public string[] RunTags
        {
            get { return (string[])GetSetting<string[]>(kSlotChassis, Prop.RunTagList).Clone(); }
            set { SetSetting(kSlotChassis, Prop.RunTagList, (string[])value.Clone()); }
        }

        #endregion
    }
}
