// Stand-in for a module plugged into the simulated sytaZo gauge: its identity, its settings and
// the readings its sensor gives, computed from the state the tests can change.
using System;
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
            Pressure = 0.0;
            Temperature = 23.5;
            SwitchOpenVoltage = 4.98;
            if (type != Module.ModuleTypes.Empty)
            {
                Settings[Prop.MessageStore] = string.Empty;
                Settings[Prop.CalDate] = new DateTime(2026, 1, 15);
                Settings[Prop.CalDueDate] = new DateTime(2027, 1, 15);
            }
            switch (type)
            {
                case Module.ModuleTypes.PressureModule:
                    ProductId = ProductIDs.PM;
                    Model = "PM 100PSI";
                    FullScale = 100f;
                    Settings[Prop.DefaultUnit] = (int)Unit.Units.PSI;
                    Settings[Prop.EnabledUnits] = Unit.UNITBIT_PSI | Unit.UNITBIT_kPa | Unit.UNITBIT_bar | Unit.UNITBIT_inH2O_4C;
                    Settings[Prop.UserSpan] = 1f;
                    Settings[Prop.UserOffset] = 0f;
                    break;
                case Module.ModuleTypes.BARO:
                    ProductId = ProductIDs.BARO;
                    Model = "BARO";
                    FullScale = 17f;
                    Pressure = 14.6959;
                    Settings[Prop.DefaultUnit] = (int)Unit.Units.mbar;
                    Settings[Prop.EnabledUnits] = Unit.UNITBIT_mbar | Unit.UNITBIT_inHg | Unit.UNITBIT_mmHg | Unit.UNITBIT_kPa | Unit.UNITBIT_PSI;
                    Settings[Prop.UserSpan] = 1f;
                    Settings[Prop.UserOffset] = 0f;
                    Settings[Prop.ModuleEnabled] = true;
                    break;
                case Module.ModuleTypes.RTDModule:
                    ProductId = ProductIDs.RTD100;
                    Model = "RTD100";
                    Settings[Prop.DefaultUnit] = (int)Unit.Units.C;
                    Settings[Prop.EnabledUnits] = Unit.UNITBIT_C | Unit.UNITBIT_F;
                    Settings[Prop.UserSpan] = 1f;
                    Settings[Prop.RTDLeadType] = 4;
                    Settings[Prop.RTDIcePoint] = 100f;
                    Settings[Prop.RTDCoeffA] = 3.9083E-3f;
                    Settings[Prop.RTDCoeffB] = -5.775E-7f;
                    Settings[Prop.RTDCoeffC] = -4.183E-12f;
                    Settings[Prop.RRef] = 500f;
                    break;
                case Module.ModuleTypes.MA20TCModule:
                case Module.ModuleTypes.TCModule:
                    ProductId = ProductIDs.MA20;
                    Model = "MA20";
                    Settings[Prop.DefaultUnit] = (int)Unit.Units.mA;
                    Settings[Prop.EnabledUnits] = Unit.UNITBIT_mA | Unit.UNITBIT_mA4_20Percent | Unit.UNITBIT_VDC | Unit.UNITBIT_Switch_Test;
                    foreach (Prop prop in new[] { Prop.mAUserspan, Prop.VDCUserspan, Prop.SwitchUserspan })
                        Settings[prop] = 1f;
                    foreach (Prop prop in new[] { Prop.mAOffset, Prop.VDCOffset, Prop.SwitchOffset })
                        Settings[prop] = 0f;
                    break;
                case Module.ModuleTypes.BrokenModule:
                    ProductId = ProductIDs.DEFAULT_MODULE_BARO;
                    Model = "Unknown";
                    FirmwareCorrupt = true;
                    Settings[Prop.DefaultUnit] = (int)Unit.Units.PSI;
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
        public float FullScale { get; private set; }

        /// <summary>
        /// The pressure on the sensor: PSI gauge, or psia for the BARO module.
        /// </summary>
        public double Pressure { get; set; }

        /// <summary>
        /// The temperature of the RTD sensor, °C.
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// The MA20 switch input is closed (connected to ground).
        /// </summary>
        public bool SwitchClosed { get; set; }

        /// <summary>
        /// What the MA20 switch input reads while open, volts.
        /// </summary>
        public double SwitchOpenVoltage { get; set; }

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
            info.FullScale = FullScale;
            return info;
        }

        private float Setting(Prop prop)
        {
            return (float)Settings[prop];
        }

        /// <summary>
        /// What the sensor reads now with the module's calibration, and in what. For the MA20
        /// quantity is the switch input's (0 voltage, 1 resistance); otherwise it is ignored and
        /// the unit is a Unit.Units value.
        /// </summary>
        public float Read(byte quantity, out byte unit)
        {
            switch (Type)
            {
                case Module.ModuleTypes.PressureModule:
                case Module.ModuleTypes.BARO:
                    unit = (byte)(Type == Module.ModuleTypes.BARO ? Unit.Units.psia : Unit.Units.PSI);
                    return (float)(Pressure * Setting(Prop.UserSpan) + Setting(Prop.UserOffset));
                case Module.ModuleTypes.RTDModule:
                    unit = (byte)Unit.Units.C;
                    return (float)(Temperature * Setting(Prop.UserSpan));
                case Module.ModuleTypes.MA20TCModule:
                case Module.ModuleTypes.TCModule:
                    unit = quantity;
                    if (quantity == 1)
                        return SwitchClosed ? 0.4f : 1.0e6f;
                    return (float)(((SwitchClosed ? 0.02 : SwitchOpenVoltage) + Setting(Prop.SwitchOffset)) * Setting(Prop.SwitchUserspan));
            }
            throw new InvalidOperationException(string.Format("Slot {0} has no sensor", Slot));
        }
    }
}
