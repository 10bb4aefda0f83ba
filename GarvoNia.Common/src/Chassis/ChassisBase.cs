using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GarvoNia.Common;
using GarvoNia.Modules;

namespace GarvoNia.Chassis
{
    /// <summary>
    /// A gauge chassis found on a port: its identity, condition and modules, the link to it and
    /// the settings edited on it. ChassisManager keeps one object per unit, so the same object is
    /// reported by every scan and connected later.
    /// </summary>
    public abstract class ChassisBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The gauge list names a unit's condition Ready or BadFirmware where the main window says
        /// Connected or Bootstrap, and the firmware panel says ConnectedUpdating where the main
        /// window says InUse: each pair is one state.
        /// </summary>
        public enum ChassisState
        {
            Connected,
            Bootstrap,
            InUse,
            GaugeOff,
            Locked,
            Menu,
            Ready = Connected,
            BadFirmware = Bootstrap,
            ConnectedUpdating = InUse,
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event ConnectionChangedEventHandler ConnectionChanged;

        private ChassisState _state = ChassisState.GaugeOff;
        protected readonly string _portName;
        protected string _serialNumber = string.Empty;
        protected int _firmwareVersionMajor;
        protected int _firmwareVersionMinor;
        protected readonly List<ModuleBase> _modules = new List<ModuleBase>();

        /// <summary>
        /// portName is "COMn" or "TCPn".
        /// </summary>
        protected ChassisBase(string portName)
        {
            _portName = portName;
        }

        public ChassisState State
        {
            get { return _state; }
            protected set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public int FirmwareVersionMajor
        {
            get { return _firmwareVersionMajor; }
        }

        public int FirmwareVersionMinor
        {
            get { return _firmwareVersionMinor; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
        }

        /// <summary>
        /// The transport's own name for the port: "COM3", or "127.0.0.1:3210" for TCP.
        /// </summary>
        public abstract string PortName { get; }

        /// <summary>
        /// "COMn" for a serial unit, "TCPn" for a simulated one.
        /// </summary>
        public string GetPortName()
        {
            return _portName;
        }

        public abstract Image Image { get; }

        /// <summary>
        /// The lower module first, then the upper, then the BARO slot when the unit has one. An
        /// empty slot holds a module of type Empty.
        /// </summary>
        public List<ModuleBase> Modules
        {
            get { return _modules; }
        }

        /// <summary>
        /// Asks the unit who it is and what it holds, on the open link or briefly opening one.
        /// False when nothing answers.
        /// </summary>
        internal abstract bool Identify();

        /// <summary>
        /// Opens the link and reads the unit: its settings with readSettings, its modules'
        /// settings with readModuleSettings. True on success; raises ConnectionChanged(Connected).
        /// </summary>
        public abstract bool Connect(bool readSettings, bool readModuleSettings);

        /// <summary>
        /// Closes the link; safe to call on a closed unit.
        /// </summary>
        public abstract void Disconnect();

        public abstract void SyncTime();

        /// <summary>
        /// Wakes the unit and refreshes State; true when it answered.
        /// </summary>
        public abstract bool Ping();

        public abstract bool HasChanges { get; }

        /// <summary>
        /// Drops the edits not yet written to the unit.
        /// </summary>
        public abstract void ClearChanges();

        /// <summary>
        /// Writes the pending edits to the unit; true when all were taken.
        /// </summary>
        public abstract bool UpdateGauge();

        public abstract bool HasFirmwareUpdateChanges();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnConnectionChanged(ConnectionState state)
        {
            ConnectionChangedEventHandler handler = ConnectionChanged;
            if (handler != null)
                handler(new ConnectionChangedEventArgs(this, state, null));
        }

        /// <summary>
        /// The same unit: same kind, port and serial number.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChassisBase other = obj as ChassisBase;
            return other != null && other.GetType() == GetType() && other._portName == _portName && other._serialNumber == _serialNumber;
        }

        public override int GetHashCode()
        {
            return _portName.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("SN: {0}", _serialNumber);
        }
    }
}
