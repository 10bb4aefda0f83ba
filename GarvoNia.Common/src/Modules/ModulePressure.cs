using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Common.Util;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// A pressure module. Its user calibration is reading = raw * UserSpan + UserOffset, the
    /// offset in PSI.
    /// </summary>
    public class ModulePressure : ModulesytaZo
    {
        internal ModulePressure(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }

        protected override Unit[] UnitChoices()
        {
            return new Unit[]
            {
                new Unit(Unit.Units.PSI, Unit.UNITBIT_PSI),
                new Unit(Unit.Units.inH2O_4C, Unit.UNITBIT_inH2O_4C),
                new Unit(Unit.Units.inH2O_60F, Unit.UNITBIT_inH2O_60F),
                new Unit(Unit.Units.inH2O_68F, Unit.UNITBIT_inH2O_68F),
                new Unit(Unit.Units.mmH2O_4C, Unit.UNITBIT_mmH2O_4C),
                new Unit(Unit.Units.inHg, Unit.UNITBIT_inHg),
                new Unit(Unit.Units.mmHg, Unit.UNITBIT_mmHg),
                new Unit(Unit.Units.kPa, Unit.UNITBIT_kPa),
                new Unit(Unit.Units.MPa, Unit.UNITBIT_MPa),
                new Unit(Unit.Units.bar, Unit.UNITBIT_bar),
                new Unit(Unit.Units.mbar, Unit.UNITBIT_mbar),
                new Unit(Unit.Units.kgfcm2, Unit.UNITBIT_kgfcm2),
            };
        }

        /// <summary>
        /// Full scale in PSI.
        /// </summary>
        public float MaxRange
        {
            get { return _fullScale; }
        }

        public float UserSpan
        {
            get { return Setting<float>(Prop.UserSpan); }
            set { Set(Prop.UserSpan, value); }
        }

        /// <summary>
        /// In PSI.
        /// </summary>
        public float UserOffset
        {
            get { return Setting<float>(Prop.UserOffset); }
            set { Set(Prop.UserOffset, value); }
        }

        /// <summary>
        /// Five digits of full scale, shown in the unit.
        /// </summary>
        public override int GetPrecision(Unit.Units unit)
        {
            return Helpers.CalculatePrecision(Unit.Convert(MaxRange / 100000.0, Unit.Units.PSI, unit), 5);
        }

        /// <summary>
        /// The live reading, with the unit's calibration applied, in the unit asked for.
        /// </summary>
        public double GetReading(Unit.Units unit)
        {
            sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(_chassis.Request(sytaZoProtocol.Command.Reading, _slotNumber, new byte[] { 0 }));
            float value = reader.Float();
            return Unit.Convert(value, (Unit.Units)reader.Byte(), unit);
        }
    }
}
