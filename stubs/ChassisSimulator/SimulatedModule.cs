// Stand-in for a module plugged into the simulated sytaZo gauge: its identity and settings.
using System.Collections.Generic;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Modules;

namespace GarvoNia.Simulator
{
    public class SimulatedModule
    {
        public SimulatedModule(byte slot, Module.ModuleTypes type, string serialNumber)
        {
            Slot = slot;
            Type = type;
            SerialNumber = serialNumber;
            FirmwareMajor = 3;
            FirmwareMinor = 5;
            Enabled = true;
            switch (type)
            {
                case Module.ModuleTypes.PressureModule:
                    ProductId = ProductIDs.PM;
                    Model = "PM 100PSI";
                    break;
                case Module.ModuleTypes.BARO:
                    ProductId = ProductIDs.BARO;
                    Model = "BARO";
                    break;
                case Module.ModuleTypes.RTDModule:
                    ProductId = ProductIDs.RTD100;
                    Model = "RTD100";
                    break;
                case Module.ModuleTypes.MA20TCModule:
                case Module.ModuleTypes.TCModule:
                    ProductId = ProductIDs.MA20;
                    Model = "MA20";
                    break;
                case Module.ModuleTypes.BrokenModule:
                    ProductId = ProductIDs.DEFAULT_MODULE_BARO;
                    Model = "Unknown";
                    FirmwareCorrupt = true;
                    break;
                default:
                    ProductId = ProductIDs.Unknown;
                    Model = "Empty";
                    SerialNumber = string.Empty;
                    Enabled = false;
                    break;
            }
        }

        public byte Slot { get; private set; }
        public Module.ModuleTypes Type { get; private set; }
        public ProductIDs ProductId { get; private set; }
        public string Model { get; private set; }
        public string SerialNumber { get; private set; }
        public int FirmwareMajor { get; set; }
        public int FirmwareMinor { get; set; }
        public bool FirmwareCorrupt { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// The module's settings as the unit stores them.
        /// </summary>
        public readonly Dictionary<Prop, object> Settings = new Dictionary<Prop, object>();

        public sytaZoProtocol.ModuleInfo Info()
        {
            sytaZoProtocol.ModuleInfo info = new sytaZoProtocol.ModuleInfo();
            info.Slot = Slot;
            info.Type = (int)Type;
            info.ProductId = (int)ProductId;
            info.Model = Model;
            info.SerialNumber = SerialNumber;
            info.FirmwareMajor = FirmwareMajor;
            info.FirmwareMinor = FirmwareMinor;
            info.FirmwareVersion = Type == Module.ModuleTypes.Empty ? string.Empty : string.Format("{0}.{1:D2}", FirmwareMajor, FirmwareMinor);
            info.FirmwareCorrupt = FirmwareCorrupt;
            info.Enabled = Enabled;
            return info;
        }
    }
}
