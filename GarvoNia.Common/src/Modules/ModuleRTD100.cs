using System.Collections.Generic;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;

namespace GarvoNia.Modules.sytaZoModules
{
    /// <summary>
    /// An RTD (Pt100) temperature module: its wiring, its Callendar-Van Dusen curve (ice-point
    /// resistance and coefficients A, B, C) and its user span.
    /// </summary>
    public class ModuleRTD100 : ModulesytaZo
    {
        /// <summary>
        /// The number of lead wires of the sensor; equal when the count is.
        /// </summary>
        public class LeadType
        {
            public enum Lead
            {
                Two = 2,
                Three = 3,
                Four = 4,
            }

            public LeadType(Lead lead)
            {
                Value = lead;
            }

            public Lead Value { get; private set; }

            public override bool Equals(object obj)
            {
                LeadType other = obj as LeadType;
                return other != null && other.Value == Value;
            }

            public override int GetHashCode()
            {
                return Value.GetHashCode();
            }

            public override string ToString()
            {
                return ((int)Value).ToString();
            }
        }

        internal ModuleRTD100(ChassissytaZo chassis, sytaZoProtocol.ModuleInfo info)
            : base(chassis, info)
        {
        }

        protected override Unit[] UnitChoices()
        {
            return new Unit[]
            {
                new Unit(Unit.Units.C, Unit.UNITBIT_C),
                new Unit(Unit.Units.F, Unit.UNITBIT_F),
                new Unit(Unit.Units.K, Unit.UNITBIT_K),
                new Unit(Unit.Units.Rankine, Unit.UNITBIT_Rankine),
                new Unit(Unit.Units.Ohm, Unit.UNITBIT_Ohm),
            };
        }

        /// <summary>
        /// Hundredths of a degree, thousandths of an ohm.
        /// </summary>
        public override int GetPrecision(Unit.Units unit)
        {
            return unit == Unit.Units.Ohm ? 3 : 2;
        }

        public LeadType Lead
        {
            get { return new LeadType((LeadType.Lead)Setting<int>(Prop.RTDLeadType)); }
            set { Set(Prop.RTDLeadType, (int)value.Value); }
        }

        public float UserSpan
        {
            get { return Setting<float>(Prop.UserSpan); }
            set { Set(Prop.UserSpan, value); }
        }

        /// <summary>
        /// The sensor's resistance at 0 °C (R0), in ohms.
        /// </summary>
        public float RTDIcepoint
        {
            get { return Setting<float>(Prop.RTDIcePoint); }
            set { Set(Prop.RTDIcePoint, value); }
        }

        public float RTDCoeffA
        {
            get { return Setting<float>(Prop.RTDCoeffA); }
            set { Set(Prop.RTDCoeffA, value); }
        }

        public float RTDCoeffB
        {
            get { return Setting<float>(Prop.RTDCoeffB); }
            set { Set(Prop.RTDCoeffB, value); }
        }

        public float RTDCoeffC
        {
            get { return Setting<float>(Prop.RTDCoeffC); }
            set { Set(Prop.RTDCoeffC, value); }
        }

        /// <summary>
        /// The module's reference resistor, in ohms.
        /// </summary>
        public float RRef
        {
            get { return Setting<float>(Prop.RRef); }
            set { Set(Prop.RRef, value); }
        }
    }
}
