using System.Collections.Generic;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;

namespace GarvoNia.Chassis
{
    /// <summary>
    /// Firmware queued for the chassis and its modules, written by UpdateGauge.
    /// </summary>
    public partial class ChassissytaZo
    {
        /// <summary>
        /// Queued firmware by target: 0 the chassis, else a module slot number.
        /// </summary>
        private readonly Dictionary<int, FirmwareManager.FirmwareFileInfo> _firmware = new Dictionary<int, FirmwareManager.FirmwareFileInfo>();

        public event FirmwareUpdateEventHandler FirmwareUpdateProgress;

        /// <summary>
        /// Queues firmware for the target its ModuleNumber names, replacing an earlier choice.
        /// </summary>
        public void AddFirmware(FirmwareManager.FirmwareFileInfo firmware)
        {
            if (firmware == null)
                return;
            lock (_sync)
                _firmware[firmware.ModuleNumber] = new FirmwareManager.FirmwareFileInfo(firmware);
            OnPropertyChanged("HasChanges");
        }

        public void RemoveFirmware(int moduleNumber)
        {
            bool removed;
            lock (_sync)
                removed = _firmware.Remove(moduleNumber);
            if (removed)
                OnPropertyChanged("HasChanges");
        }

        public override bool HasFirmwareUpdateChanges()
        {
            lock (_sync)
                return _firmware.Count > 0;
        }

        private void ClearFirmware()
        {
            _firmware.Clear();
        }

        private bool WriteFirmware()
        {
            return !HasFirmwareUpdateChanges();
        }
    }
}
