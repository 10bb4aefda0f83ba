using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Common.sytaZo.Units;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// An mA, VDC and switch-test module (MA20, also the TC kinds). Each input has its own user
    /// span and offset; the switch input reads (raw + SwitchOffset) * SwitchUserspan.
    /// </summary>
    public class ModuleMA20 : ModulesytaZo
    {
        private Units _readingUnit = Units.Voltage;

        internal ModuleMA20(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }

        protected override Unit[] UnitChoices()
        {
            return new Unit[]
            {
                new Unit(Unit.Units.mA, Unit.UNITBIT_mA),
                new Unit(Unit.Units.mA4_20Percent, Unit.UNITBIT_mA4_20Percent),
                new Unit(Unit.Units.mA10_50Percent, Unit.UNITBIT_mA10_50Percent),
                new Unit(Unit.Units.VDC, Unit.UNITBIT_VDC),
                new Unit(Unit.Units.Switch_Test, Unit.UNITBIT_Switch_Test),
            };
        }

        /// <summary>
        /// Thousandths of a milliamp or volt, hundredths of a percent.
        /// </summary>
        public override int GetPrecision(Unit.Units unit)
        {
            return (unit == Unit.Units.mA || unit == Unit.Units.VDC) ? 3 : 2;
        }

        public float mAUserspan
        {
            get { return Setting<float>(Prop.mAUserspan); }
            set { Set(Prop.mAUserspan, value); }
        }

        public float mAOffset
        {
            get { return Setting<float>(Prop.mAOffset); }
            set { Set(Prop.mAOffset, value); }
        }

        public float VDCUserspan
        {
            get { return Setting<float>(Prop.VDCUserspan); }
            set { Set(Prop.VDCUserspan, value); }
        }

        public float VDCOffset
        {
            get { return Setting<float>(Prop.VDCOffset); }
            set { Set(Prop.VDCOffset, value); }
        }

        public float SwitchOffset
        {
            get { return Setting<float>(Prop.SwitchOffset); }
            set { Set(Prop.SwitchOffset, value); }
        }

        public float SwitchUserspan
        {
            get { return Setting<float>(Prop.SwitchUserspan); }
            set { Set(Prop.SwitchUserspan, value); }
        }

        /// <summary>
        /// The switch offset the module applies to its readings now, before pending changes.
        /// </summary>
        public float SwitchOffsetUnmodified
        {
            get { return WrittenSetting<float>(Prop.SwitchOffset); }
        }

        public float SwitchUserspanUnmodified
        {
            get { return WrittenSetting<float>(Prop.SwitchUserspan); }
        }

        /// <summary>
        /// What GetReading measures on the switch input.
        /// </summary>
        public Units ReadingUnit
        {
            set { _readingUnit = value; }
        }

        /// <summary>
        /// The live reading of the switch input and what it is in.
        /// </summary>
        public void GetReading(out double reading, out Units unit)
        {
            sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(_chassis.Request(sytaZoProtocol.Command.Reading, _slotNumber, new byte[] { (byte)_readingUnit }));
            reading = reader.Float();
            unit = (Units)reader.Byte();
        }
    }
}
