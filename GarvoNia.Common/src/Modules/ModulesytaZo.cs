using System;
using System.Collections.Generic;
using System.Drawing;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A module in a sytaZo chassis slot, as the chassis reported it. An empty slot is a module of
    /// type Empty. Its settings live in the chassis, addressed by the module's slot number, so
    /// they are read at Connect and written with the chassis' other changes.
    /// </summary>
    public class ModulesytaZo : ModuleBase
    {
        /// <summary>
        /// The configuration pages name the slots Front, Rear and BARO_Module; the firmware pages
        /// Upper, Lower and Baro or Bottom. The numbers are the slot numbers.
        /// </summary>
        public enum ModulePosition
        {
            Unknown = 0,
            Rear = 1,
            Front = 2,
            BARO_Module = 3,
            Lower = Rear,
            Upper = Front,
            Baro = BARO_Module,
            Bottom = BARO_Module,
        }

        protected readonly ChassissytaZo _chassis;
        protected ModuleTypes _type;
        protected int _slotNumber;
        protected string _serialNumber = string.Empty;
        protected string _firmwareVersion = string.Empty;
        protected int _firmwareVersionMajor;
        protected int _firmwareVersionMinor;
        protected bool _firmwareCorrupt;
        protected bool _enabled;
        protected float _fullScale;
        private List<Unit> _availableUnits;

        internal ModulesytaZo(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
        {
            _chassis = chassis;
            Update(info);
        }

        /// <summary>
        /// The module class for what the unit reports in a slot.
        /// </summary>
        internal static ModulesytaZo Create(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
        {
            switch ((ModuleTypes)info.Type)
            {
                case ModuleTypes.PressureModule:
                    return new ModulePressure(chassis, info);
                case ModuleTypes.BARO:
                    return new ModuleBARO(chassis, info);
                case ModuleTypes.RTDModule:
                    return new ModuleRTD100(chassis, info);
                case ModuleTypes.TCModule:
                case ModuleTypes.MA20TCModule:
                    return new ModuleMA20(chassis, info);
                case ModuleTypes.BrokenModule:
                    return new ModuleUnknown(chassis, info);
            }
            return new ModulesytaZo(chassis, info);
        }

        /// <summary>
        /// True when info describes this same module, so the object can be kept.
        /// </summary>
        internal bool IsSameModule(sytaZoProtocol.ModuleInfo info)
        {
            return info.Slot == _slotNumber && (ModuleTypes)info.Type == _type && info.SerialNumber == _serialNumber;
        }

        internal void Update(sytaZoProtocol.ModuleInfo info)
        {
            _slotNumber = info.Slot;
            _type = (ModuleTypes)info.Type;
            _productID = (ProductIDs)info.ProductId;
            _model = info.Model;
            _serialNumber = info.SerialNumber;
            _firmwareVersion = info.FirmwareVersion;
            _firmwareVersionMajor = info.FirmwareMajor;
            _firmwareVersionMinor = info.FirmwareMinor;
            _firmwareCorrupt = info.FirmwareCorrupt;
            _enabled = info.Enabled;
            _fullScale = info.FullScale;
        }

        public ChassissytaZo Chassis
        {
            get { return _chassis; }
        }

        public ModuleTypes Type
        {
            get { return _type; }
        }

        public ModulePosition Position
        {
            get { return (ModulePosition)_slotNumber; }
        }

        /// <summary>
        /// 1 lower, 2 upper, 3 BARO: the number firmware updates address the module by.
        /// </summary>
        public int SlotNumber
        {
            get { return _slotNumber; }
        }

        /// <summary>
        /// Whether the chassis uses the module; a module without the setting reports it with its
        /// identity.
        /// </summary>
        public bool Enabled
        {
            get
            {
                try
                {
                    return Setting<bool>(Prop.ModuleEnabled);
                }
                catch (NotSupportedException)
                {
                    return _enabled;
                }
            }
            set { Set(Prop.ModuleEnabled, value); }
        }

        public Image Image
        {
            get { return GarvoNia.Common.Properties.Resources.sytaZoModule; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        public int FirmwareVersionMajor
        {
            get { return _firmwareVersionMajor; }
        }

        public int FirmwareVersionMinor
        {
            get { return _firmwareVersionMinor; }
        }

        public ModuleFirmwareState FirmwareState
        {
            get { return _firmwareCorrupt ? ModuleFirmwareState.Corrupt : ModuleFirmwareState.Valid; }
        }

        #region Settings

        /// <summary>
        /// The module's pending or written value of a setting.
        /// </summary>
        protected T Setting<T>(Prop prop)
        {
            return _chassis.GetSetting<T>(_slotNumber, prop);
        }

        /// <summary>
        /// The value the module works with now, ignoring pending changes.
        /// </summary>
        protected T WrittenSetting<T>(Prop prop)
        {
            return _chassis.GetWrittenSetting<T>(_slotNumber, prop);
        }

        /// <summary>
        /// Records a change for the chassis' next UpdateGauge and tells the listeners.
        /// </summary>
        protected void Set(Prop prop, object value)
        {
            if (_chassis.SetSetting(_slotNumber, prop, value))
                OnLANMEREX_PropertyChanged(prop, value);
        }

        public string MessageStore
        {
            get { return Setting<string>(Prop.MessageStore); }
            set { Set(Prop.MessageStore, value); }
        }

        public DateTime CalibrationDate
        {
            get { return Setting<DateTime>(Prop.CalDate); }
            set { Set(Prop.CalDate, value); }
        }

        public DateTime CalibrationDueDate
        {
            get { return Setting<DateTime>(Prop.CalDueDate); }
            set { Set(Prop.CalDueDate, value); }
        }

        /// <summary>
        /// The units the module can show, each with its bit in the module's enabled-units mask.
        /// </summary>
        protected virtual Unit[] UnitChoices()
        {
            return new Unit[0];
        }

        /// <summary>
        /// The units the module can show. The same objects are returned every time, and
        /// DefaultUnit and EnabledUnits hand out these objects too.
        /// </summary>
        public List<Unit> AvailableUnits
        {
            get
            {
                if (_availableUnits == null)
                    _availableUnits = new List<Unit>(UnitChoices());
                return _availableUnits;
            }
        }

        /// <summary>
        /// The available units the module is set to offer.
        /// </summary>
        public List<Unit> EnabledUnits
        {
            get
            {
                uint mask = Setting<uint>(Prop.EnabledUnits);
                return AvailableUnits.FindAll(u => (u.BitmaskValue & mask) != 0);
            }
            set
            {
                uint mask = 0;
                foreach (Unit unit in value)
                    mask |= unit.BitmaskValue;
                Set(Prop.EnabledUnits, mask);
            }
        }

        /// <summary>
        /// The unit the module shows first.
        /// </summary>
        public Unit DefaultUnit
        {
            get
            {
                Unit.Units units = (Unit.Units)Setting<int>(Prop.DefaultUnit);
                return AvailableUnits.Find(u => u.Value == units) ?? new Unit(units);
            }
            set { Set(Prop.DefaultUnit, (int)value.Value); }
        }

        /// <summary>
        /// Decimal places of the module's readings in a unit.
        /// </summary>
        public virtual int GetPrecision(Unit.Units unit)
        {
            return 2;
        }

        #endregion
    }
}
