/*
 * Defines measurement units for pressure, current, voltage, temperature and other quantities, and
 * converts readings between them. Unit wraps one Units value together with a TYPE, a bitmask, an
 * absolute/gauge flag and a display mode, and its constructors look up the type (and sometimes the
 * bitmask) in the static _Units table. Convert finds both units in that table and checks that they
 * share a TYPE. It then converts pressure through per-PSI factors, temperature through Celsius and
 * current through milliamps. Display names come from the switch-based ToString and LongNameString,
 * and FromString parses a name back. UserUnit is always a Units.User unit whose values are a
 * linear Slope*x+Offset map from a base unit, and whose name replaces every display string.
 */
using System;
using System.Runtime.InteropServices;

namespace GarvoNia.Common
{
	public class Unit
	{

		/// <summary>
		/// Marks a unit with no selectable bit. The table gives it to units such as Counts,
		/// cmH2O_4C and all derived units, and UNITBIT_A and UNITBIT_mV carry the same value.
		/// </summary>
		public const UInt32	UNITBIT_Unknown	= 0xFFFFFFFF;

		/// <summary>
		/// Bit values are reused between groups: 0x1 is PSI, mA and C at once, so a bit only
		/// identifies a unit together with its TYPE. Within the pressure group each bit is a
		/// distinct power of two.
		/// </summary>
		public const UInt32	UNITBIT_PSI		= 0x00000001;
		public const UInt32	UNITBIT_inH2O_4C	= 0x00000002;
		public const UInt32	UNITBIT_inH2O_60F	= 0x00000004;
		public const UInt32	UNITBIT_inH2O_68F	= 0x00000008;
		public const UInt32	UNITBIT_mmH2O_4C	= 0x00000010;
		public const UInt32	UNITBIT_inHg		= 0x00000020;
		public const UInt32	UNITBIT_mmHg		= 0x00000040;
		public const UInt32	UNITBIT_kPa		= 0x00000080;
		public const UInt32	UNITBIT_MPa		= 0x00000100;
		public const UInt32	UNITBIT_bar		= 0x00000200;
		public const UInt32	UNITBIT_mbar		= 0x00000400;
		public const UInt32	UNITBIT_kgfcm2	= 0x00000800;

		public const UInt32	UNITBIT_mA			= 0x00000001;
		public const UInt32	UNITBIT_mA4_20Percent	= 0x00000002;
		public const UInt32	UNITBIT_VDC			= 0x00000004;
		public const UInt32	UNITBIT_Switch_Test	= 0x00000008;

		public const UInt32	UNITBIT_uA				= 0x00000040;
		public const UInt32	UNITBIT_A				= 0xFFFFFFFF;
		public const UInt32	UNITBIT_mA10_50Percent	= 0x00000010;

		public const UInt32	UNITBIT_mV			= 0xFFFFFFFF;

		/// <summary>
		/// Temperature and resistance bits share one group, with Ohm and kOhm taking 0x10 and 0x20
		/// after the four temperature scales.
		/// </summary>
		public const UInt32	UNITBIT_C			= 0x00000001;
		public const UInt32	UNITBIT_K			= 0x00000002;
		public const UInt32	UNITBIT_F			= 0x00000004;
		public const UInt32	UNITBIT_Rankine	= 0x00000008;

		public const UInt32	UNITBIT_Ohm		= 0x00000010;
		public const UInt32	UNITBIT_kOhm		= 0x00000020;

		/// <summary>
		/// User bits count down from the top bit, away from the low bits the built-in groups use;
		/// the table assigns only UNITBIT_User1, to Units.User.
		/// </summary>
		public const UInt32	UNITBIT_User1	=	0x80000000;
		public const UInt32	UNITBIT_User2	=	0x40000000;
		public const UInt32	UNITBIT_User3	=	0x20000000;
		public const UInt32	UNITBIT_User4	=	0x10000000;
		public const UInt32	UNITBIT_User5	=	0x08000000;

		public enum TYPE {
			Undefined=0,
			Pressure,
			Current,
			Voltage,
			Temperature,
			Raw,
			Distance,
			Density,
			Other
		};

		public enum ToStringMode {
			Short=1,	// "SHORT" -> "PSI", "kPa", etc
			Long,		// "LONG"  -> "Pounds per Square Inch Gauge..."
			ShortLong,	// "SHORT LONG" ->  "PSI Pounds per Square Inch Gauge..."
			LongShort,	// "LONG SHORT" ->  "Pounds per Square Inch Gauge... PSI"
			ShortWithSuffix,	// "SHORT" -> "PSI G ", "kPa A", etc
			LongWithSuffix,		// "LONG"  -> "Pounds per Square Inch Gauge G..."
			ShortLongWithSuffix,	// "SHORT LONG" ->  "PSI Pounds per Square Inch Gauge...G"
			LongShortWithSuffix,		// "LONG SHORT" ->  "Pounds per Square Inch Gauge... PSI G"
			UnitNameOnly		// "PSI", "°C", etc, never a suffix
		};

		/// <summary>
		/// Stored as a byte. Every value up to 54 has a row in _Units, but PredefinedUnitsEnd has
		/// none, so GetUnitEntry returns null for it and Convert falls back to the first table row.
		/// </summary>
		public enum Units : byte
		{
		 	Undefined		= 0,
			Default		= 1,
			Invalid		= 2,
			Counts		= 3,
			PSI			= 4,
			inH2O_4C		= 5,
			inH2O_60F		= 6,
			inH2O_68F		= 7,
			mmH2O_4C		= 8,
			cmH2O_4C		= 9,
			kgfcm2		= 10,
			inHg			= 11,
			mmHg			= 12,
			kPa			= 13,
			MPa			= 14,
			bar			= 15,
			mbar			= 16,
			A				= 17,
			mA			= 18,
			mA4_20Percent	= 19,
			mA10_50Percent	= 20,
			VDC			= 21,
			mV			= 22,
			F				= 23,
			C				= 24,
			K				= 25,
			User			= 26,
			Unavailable	= 27,
			//
			// Derived units go here
			//
			mH2O_4C		= 28,
			ftH2O_4C     = 29,
			ftH2O_60F    = 30,
			ftH2O_68F    = 31,
			inch         = 32,
			feet         = 33,
			centimeter   = 34,
			meter        = 35,
			kgm3         = 36,
			ozin3        = 37,
			lbin3        = 38,
			lbft3        = 39,
			lbyd3        = 40,
			lbgal_imp    = 41,
			lbgal_us     = 42,
			lbbu         = 43,
			slugft3      = 44,
			percent      = 45,
			Ohm          = 46,
			kOhm         = 47,
			uA           = 48,
			Rankine      = 49,
			Switch_Test  = 50,
			PSIG         = 51,
			psia         = 52,
			hPa          = 53,
			OnOff        = 54,
			/// <summary>
			/// An alias with the value 54, so Boolean and OnOff resolve to the same table row and
			/// the same names.
			/// </summary>
			Boolean      = OnOff,
			// Non-predefined types
			PredefinedUnitsEnd=55
		};

		// In order to sort through these better, the entry list has an extra parameter which is the mask bit.
		// That way, it is easy to sort based on the unit type.  This is just to make it easier to maintain the information in one location.
        private class UnitEntry
        {
            public UnitEntry(double dConversion, string szName, Unit.Units unitID, TYPE type, Boolean active, UInt32 bitMaskValue)
            {
                m_dConversion = dConversion;
                m_szName = szName;
                m_nUnitID = unitID;
                m_nType = type;
                m_bActive = active;
                m_bitMaskValue = bitMaskValue;
            }

			/// <summary>
			/// For pressure rows this is the amount of that unit in one PSI (PSI is 1.0, kPa
			/// 6.8948); Convert reads it only for TYPE.Pressure.
			/// </summary>
			public double	m_dConversion;
			public string	m_szName;
			public Unit.Units	m_nUnitID;
			/// <summary>
			/// Decides which conversion Convert applies; two units convert only when these match.
			/// </summary>
			public TYPE	m_nType;
			public bool	m_bActive;
			/// <summary>
			/// Copied into Unit._bitmaskValue only by the single-argument Unit constructor.
			/// </summary>
			public UInt32	m_bitMaskValue;
		}

		/// <summary>
		/// Holds one row per Units value, with each ID appearing once, so the first-match search in
		/// GetUnitEntry and the full scan in Convert land on the same row and row order does not
		/// affect lookups.
		/// </summary>
		static private UnitEntry[]	_Units = new UnitEntry[] { 
			//	Conversion			Name				#UnitID			TYPE			 Active		bitMaskValue
			new UnitEntry(1.0,		"",				Units.Undefined,	TYPE.Undefined,	false,	UNITBIT_Unknown ),
			new UnitEntry(1.0,		"",				Units.Default,	TYPE.Undefined,	false,	UNITBIT_Unknown ),
			new UnitEntry(0.0,		"INVALID",			Units.Invalid, TYPE.Undefined,	false,	UNITBIT_Unknown ),
			new UnitEntry(1.0,		"Cnts",			Units.Counts, TYPE.Raw,		true,	UNITBIT_Unknown ),
			new UnitEntry(1.0,		"PSI",				Units.PSI,		 TYPE.Pressure,	true,	UNITBIT_PSI	),
			new UnitEntry(27.6805996894836,   "inH2O",	        Units.inH2O_4C,	 TYPE.Pressure,	true,	UNITBIT_inH2O_4C ),
			new UnitEntry(27.7069985866547,   "inH2O",	        Units.inH2O_60F,	 TYPE.Pressure,	true,	UNITBIT_inH2O_60F ),
			new UnitEntry(27.7292013168335,   "inH2O",	        Units.inH2O_68F,	 TYPE.Pressure,	true,	UNITBIT_inH2O_68F ),
			new UnitEntry(703.087,	"mmH2O",			Units.mmH2O_4C,	 TYPE.Pressure,	true,	UNITBIT_mmH2O_4C ),
			new UnitEntry(70.3087,    "cmH2O",			Units.cmH2O_4C,	 TYPE.Pressure,	true,	UNITBIT_Unknown ),
			new UnitEntry(0.0703070,  "kg/cm²",			Units.kgfcm2, TYPE.Pressure,	true,	UNITBIT_kgfcm2 ),
			new UnitEntry(2.03602,    "inHg",			Units.inHg,	 TYPE.Pressure,	true,	UNITBIT_inHg ),
			new UnitEntry(51.7149,	"mmHg",			Units.mmHg,	 TYPE.Pressure,	true,	UNITBIT_mmHg ),
			new UnitEntry(6.8948,		"kPa",			Units.kPa,		 TYPE.Pressure,	true,	UNITBIT_kPa ),
			new UnitEntry(0.0068948,	"MPa",			Units.MPa,		 TYPE.Pressure,	true,	UNITBIT_MPa ),
			new UnitEntry(0.068948,   "bar",			Units.bar,	 TYPE.Pressure,	true,	UNITBIT_bar ),
			new UnitEntry(68.948,	      "mbar",			Units.mbar,	 TYPE.Pressure,	true,	UNITBIT_mbar ),
			new UnitEntry(1.0,		"A",				Units.A,		 TYPE.Current,	true,	UNITBIT_A	),
			new UnitEntry(0.001,		"mA",				Units.mA,		 TYPE.Current,	true,	UNITBIT_mA	),
			new UnitEntry(1.0,		"% 4-20mA",		Units.mA4_20Percent, TYPE.Current,true,	UNITBIT_mA4_20Percent ),
			new UnitEntry(1.0,		"% 10-50mA",		Units.mA10_50Percent,TYPE.Current,true,	UNITBIT_mA10_50Percent ),
			new UnitEntry(1.0,		"V",				Units.VDC,	 TYPE.Voltage,	true,	UNITBIT_VDC ),
			new UnitEntry(0.001,		"mV",				Units.mV,		 TYPE.Voltage,	true,	UNITBIT_mV ),
			new UnitEntry(1.0,		"Switch",			Units.Switch_Test, TYPE.Voltage,true,	UNITBIT_Unknown ),
			new UnitEntry(1.0,		"°F",				Units.F,		 TYPE.Temperature,true,	UNITBIT_F ),
			new UnitEntry(1.0,		"°C",				Units.C,		 TYPE.Temperature,true,	UNITBIT_C ),
			new UnitEntry(1.0,		"K",				Units.K,		 TYPE.Temperature,true,	UNITBIT_K ),
			new UnitEntry(1.0,      "user",			Units.User,	 TYPE.Pressure,	true, UNITBIT_User1 ),
			new UnitEntry(1.0,		"",				Units.Unavailable,TYPE.Undefined,false,UNITBIT_Unknown ),
// Derived Units
			new UnitEntry(0.703087,	"mH2O",		       Units.mH2O_4C,	TYPE.Pressure,	true,	UNITBIT_Unknown ),
			new UnitEntry(2.3067166407903,  "ftH2O/4°C",      Units.ftH2O_4C,  TYPE.Pressure,     true, UNITBIT_Unknown ),
			new UnitEntry(2.308916548887892, "ftH2O/60°F",	    Units.ftH2O_60F, TYPE.Pressure,     true, UNITBIT_Unknown ),
			new UnitEntry(2.310766776402792, "ftH2O/68°F",	    Units.ftH2O_68F, TYPE.Pressure,     true, UNITBIT_Unknown ),
			new UnitEntry(39.3700787,   "in",                 Units.inch,	       TYPE.Distance,     true, UNITBIT_Unknown ),
			new UnitEntry(3.2808399,   "ft",                 Units.feet,      TYPE.Distance,     true, UNITBIT_Unknown ),	
			new UnitEntry(1.0/0.01,	    "cm",                 Units.centimeter,TYPE.Distance,     true, UNITBIT_Unknown ),
			new UnitEntry(1.0,		    "m",                  Units.meter,     TYPE.Distance,     true, UNITBIT_Unknown ),
			new UnitEntry(1.0 / 1.0,	    "kg/m³",               Units.kgm3,      TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(1730.0,      "oz/in³",             Units.ozin3,     TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(27680.0,       "lb/in³",             Units.lbin3,     TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(16.02,      "lb/ft³",             Units.lbft3,     TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(0.593, "lb/yd³",             Units.lbyd3,     TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(99.78,    "lb/gal (Imperial)",  Units.lbgal_imp, TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(119.8,    "lb/gal (US)",        Units.lbgal_us,  TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(12.87,      "lb/bu",              Units.lbbu,      TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(0.00194, "slug/ft³",    Units.slugft3,   TYPE.Density,      true, UNITBIT_Unknown ),
			new UnitEntry(1.0 / 0.01,	   "%",                   Units.percent,   TYPE.Other,       false, UNITBIT_Unknown ),
			new UnitEntry(1.0,		           "\u0086",                  Units.Ohm,       TYPE.Other,       false, UNITBIT_Ohm ),
			new UnitEntry(0.0001,     "k\u0086",                 Units.kOhm,      TYPE.Other,       false, UNITBIT_Unknown ),
            new UnitEntry(1.0 / 1000000.0,  "uA",                 Units.uA,        TYPE.Other,       false, UNITBIT_uA ),
            new UnitEntry(1.0,              "R",                  Units.Rankine,   TYPE.Temperature, false, UNITBIT_Rankine ),
            new UnitEntry(1.0,              "PSIG",               Units.PSIG,      TYPE.Pressure,    false, UNITBIT_Unknown ),
            new UnitEntry(1.0,              "psia",               Units.psia,      TYPE.Pressure,    false, UNITBIT_Unknown ),
            new UnitEntry(68.948,           "hPa",                Units.hPa,       TYPE.Pressure,    false, UNITBIT_Unknown ),
            new UnitEntry(1.0,              "On/Off",             Units.OnOff,     TYPE.Other,       false, UNITBIT_Unknown )
};

        /// <summary>
        /// Equal when the argument is exactly a Unit (not a subclass) with the same Units value;
        /// bitmask, absolute flag and display mode are ignored. A null argument makes GetType
        /// throw, which the catch turns into false.
        /// </summary>
        override public bool Equals(object obj)
        {
            bool bResult = false;

            try
            {
                bResult = (obj.GetType() == typeof(Unit) && ((Unit)obj)._units == this._units);
            }
            catch (System.Exception)
            {
            }

            return bResult;
        }

        /// <summary>
        /// Hashes only _units, matching Equals, so units differing only in bitmask, flag or mode
        /// share a hash.
        /// </summary>
        override public int GetHashCode()
        {
            return this._units.GetHashCode();
        }

		// Protected data

        private ToStringMode _toStringMode = ToStringMode.Short;   // What does ToString return?
		protected	Units	_units;
		protected	UInt32	_bitmaskValue;      // no restrictions; don't have to be powers of 2. 
		/// <summary>
		/// Read only by ToString, which appends A when true and G when false in the suffix modes.
		/// </summary>
		protected	bool	_absolute;          // is unit type absolute or not?
		/// <summary>
		/// Stays TYPE.Other when a constructor finds no table row for the unit.
		/// </summary>
		protected TYPE	_type = TYPE.Other;

		// Constructor

        public Unit(Unit unit)
        {
            // Copies all five fields, unlike the Units constructors, which leave the display mode
            // at its Short default.
            this._units = unit._units;
            this._bitmaskValue = unit._bitmaskValue;
            this._toStringMode = unit._toStringMode;
            this._absolute = unit._absolute;
            this._type = unit._type;
        }

		/// <summary>
		/// Takes both the type and the bitmask from the unit's table row; with no row the bitmask
		/// stays 0 and the type stays TYPE.Other.
		/// </summary>
		public Unit (Units units)
		{
			_units = units;
			UnitEntry unitEntry = GetUnitEntry(units);
			// A Units value cast from a byte with no table row returns null here, so the fields
			// keep their defaults.
			if (unitEntry != null)
			{
				_type = unitEntry.m_nType;
				_bitmaskValue = unitEntry.m_bitMaskValue;
			}
		}

		/// <summary>
		/// Linear search returning the first row whose ID matches, or null when none does, as for
		/// PredefinedUnitsEnd.
		/// </summary>
		static private UnitEntry GetUnitEntry(Units units)
		{
			UnitEntry unitEntry = null;
			for (int n=0; n<_Units.Length; n++)
			{
				if (_Units[n].m_nUnitID == units)
				{
					unitEntry = _Units[n];
					break;
				}
			}
			return unitEntry;
		}

		/// <summary>
		/// The caller's bitmask replaces the table's, so a unit can carry a bit other than its
		/// row's; only the type comes from the table, and absolute stays false.
		/// </summary>
		public Unit (Units units, UInt32 bitMaskValue)
		{
			_units = units;
			_bitmaskValue = bitMaskValue;
			UnitEntry unitEntry = GetUnitEntry(units);
			if (unitEntry != null)
			{
				_type = unitEntry.m_nType;
			}
		}

		/// <summary>
		/// Same as the two-argument constructor, plus the absolute flag that picks the A or G
		/// suffix.
		/// </summary>
		public Unit (Units units, UInt32 bitMaskValue, bool absolute)
		{
			_units = units;
			_bitmaskValue = bitMaskValue;
			_absolute = absolute;
			UnitEntry unitEntry = GetUnitEntry(units);
			if (unitEntry != null)
			{
				_type = unitEntry.m_nType;
			}
		}

		// Access Functions

		public Units Value
		{
			get
			{ 
				return _units; 
			}
		}

		public UInt32 BitmaskValue
		{
			get
			{
				return _bitmaskValue;
			}
			set
			{
				_bitmaskValue = value;
			}
		}

		public TYPE UnitType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Returns the index of the highest set bit by shifting right until at most 1 remains. 0x80
		/// (kPa) shifts 7 times and gives 7, 0x1 gives 0, and 0 also gives 0, so 0 and 1 cannot be
		/// told apart; UNITBIT_Unknown gives 31.
		/// </summary>
		public byte ShiftValue
		{
			get
			{

				UInt32 bitMaskValue = _bitmaskValue;
				byte nShift=0;

				while (bitMaskValue > 1)
				{
					bitMaskValue >>= 1;
					nShift++;
				}

				return nShift;
			}
		}

		public bool Absolute
		{
			get
			{ 
				return _absolute; 
			}
			set
			{
				_absolute = value;
			}
		}
 	
		public ToStringMode StringMode
		{
			get
			{
				return _toStringMode;
			}
			set
			{
				_toStringMode = value;
			}
		}

		// Public Functions

		// Switch based on the string mode, using the virtual
		// ShortName and LongName properties of derived classes.
		public override string ToString()
		{
			string unitName = string.Empty;

			switch (_toStringMode)
			{
				case ToStringMode.Short:
				case ToStringMode.ShortWithSuffix:
				case ToStringMode.UnitNameOnly:
					unitName = this.ShortName;
					break;

				case ToStringMode.Long:
				case ToStringMode.LongWithSuffix:
					unitName = this.LongName;
					break;

				case ToStringMode.ShortLong:
				case ToStringMode.ShortLongWithSuffix:
					unitName = this.ShortName + " " + this.LongName;
					break;

				case ToStringMode.LongShort:
				case ToStringMode.LongShortWithSuffix:
					unitName = this.LongName + " " + this.ShortName;
					break;
			}

			// Suffix modes append A for absolute or G for gauge after the name, e.g. "bar A".
			// UnitNameOnly shares the Short branch above but is left out of this test, so it never
			// gets a suffix.
			if ((_toStringMode == ToStringMode.ShortWithSuffix) ||
				(_toStringMode == ToStringMode.LongWithSuffix) ||
				(_toStringMode == ToStringMode.ShortLongWithSuffix) ||
				(_toStringMode == ToStringMode.LongShortWithSuffix))
			{
				if (_absolute)
				{
					unitName += " A";
				}
				else
				{
					unitName += " G";
				}
			}
			return unitName;
		}


		/// <summary>
		/// Calls the static ToString(Units) overload, not the instance ToString, so there is no
		/// loop with the mode switch. Units without a case there, such as Counts or A, give an
		/// empty short name.
		/// </summary>
		public virtual string ShortName
		{
			get
			{
				return ToString(this._units);
			}
		}

		/// <summary>
		/// Matches case-insensitively by lowering the input, so "KPA" and "kPa" both give kPa. A
		/// null input throws from ToLowerInvariant, and an unlisted name throws
		/// IndexOutOfRangeException, so Undefined is never returned.
		/// </summary>
		static public Unit.Units FromString(string strUnitName)
		{
			Unit.Units unitEnum = Unit.Units.Undefined;

			switch (strUnitName.ToLowerInvariant())
			{
				case "psi":
					unitEnum = Unit.Units.PSI;
					break;

				case "kg/cm²":
				case "kg/cm2":
					unitEnum = Unit.Units.kgfcm2;
					break;

				case "inhg":
					unitEnum = Unit.Units.inHg;
					break;

				// Accepts both the letter O and the digit 0, and maps the plain name to the 4 °C
				// variant because the name carries no reference temperature.
				case "inh20":
				case "inh2o":
					unitEnum = Unit.Units.inH2O_4C;
					break;

				case "mmhg":
					unitEnum = Unit.Units.mmHg;
					break;

				case "mmh20":
				case "mmh2o":
					unitEnum = Unit.Units.mmH2O_4C;
					break;

				case "kpa":
					unitEnum = Unit.Units.kPa;
					break;

				case "bar":
					unitEnum = Unit.Units.bar;
					break;

				case "mbar":
					unitEnum = Unit.Units.mbar;
					break;

				case "mpa":
					unitEnum = Unit.Units.MPa;
					break;

				case "°f":
				case "f":
					unitEnum = Unit.Units.F;
					break;

				case "°c":
				case "c":
					unitEnum = Unit.Units.C;
					break;

				case "k":
					unitEnum = Unit.Units.K;
					break;

				case "r":
					unitEnum = Unit.Units.Rankine;
					break;

				// Lowercase omega is what ToLowerInvariant makes of the Ω that ToString(Units)
				// emits, so that name parses back.
				case "ω":
					unitEnum = Unit.Units.Ohm;
					break;

				case "ma":
					unitEnum = Unit.Units.mA;
					break;

				case "% 4-20ma":
				case "4-20ma":
				case "4-20":
					unitEnum = Unit.Units.mA4_20Percent;
					break;

				case "% 10-50ma":
					unitEnum = Unit.Units.mA10_50Percent;
					break;

				case "vdc":
					unitEnum = Unit.Units.VDC;
					break;

				case "switch test":
				case "switch":
					unitEnum = Unit.Units.Switch_Test;
					break;

				// Several names that ToString(Units) produces, such as PSIG, psia, hPa and On/Off,
				// land here and throw.
				default:
					throw new IndexOutOfRangeException(String.Format("Unhandled unit string {0}",strUnitName));
			}
			return unitEnum;
		}

		/// <summary>
		/// Builds the short display name from a switch rather than from the table's name column, so
		/// the two can differ (VDC here, V in the table). Units without a case return an empty
		/// string.
		/// </summary>
		static public string ToString(Unit.Units unit)
		{
			string strUnitName = string.Empty;

            switch (unit)
            {
                case Units.PSI:
                    strUnitName = "PSI";
                    break;

                case Units.kgfcm2:
                    strUnitName = "kg/cm²";
                    break;

                case Units.inHg:
                    strUnitName = "inHg";
                    break;

                // All three water-column references share one name, so FromString maps the name
                // back to the 4 °C variant only.
                case Units.inH2O_4C:
                case Units.inH2O_60F:
                case Units.inH2O_68F:
                    strUnitName = "inH2O";
                    break;

                case Units.mmHg:
                    strUnitName = "mmHg";
                    break;

                case Units.mmH2O_4C:
                    strUnitName = "mmH2O";
                    break;

                case Units.kPa:
                    strUnitName = "kPa";
                    break;

                case Units.bar:
                    strUnitName = "bar";
                    break;

                case Units.mbar:
                    strUnitName = "mbar";
                    break;

                case Units.MPa:
                    strUnitName = "MPa";
                    break;

                case Units.F:
                    strUnitName = "°F";
                    break;

                case Units.C:
                    strUnitName = "°C";
                    break;

                case Units.K:
                    strUnitName = "K";
                    break;

                case Units.Rankine:
                    strUnitName = "R";
                    break;

                case Units.Ohm:
                    strUnitName = "Ω";
                    break;

                case Units.mA:
                    strUnitName = "mA";
                    break;

                case Units.mA4_20Percent:
                    strUnitName = "% 4-20mA";
                    break;

                case Units.mA10_50Percent:
                    strUnitName = "% 10-50mA";
                    break;

                case Units.VDC:
                    strUnitName = "VDC";
                    break;

                case Units.Switch_Test:
                    strUnitName = "Switch Test";
                    break;

                case Units.PSIG:
                    strUnitName = "PSIG";
                    break;

                case Units.psia:
                    strUnitName = "psia";
                    break;

                case Units.hPa:
                    strUnitName = "hPa";
                    break;

                case Units.OnOff:
                    strUnitName = "On/Off";
                    break;

                default:
                    break;
            }

			return strUnitName;
		}

		public virtual string LongName
		{
			get
			{
				return LongNameString(_units);
			}
		}

		/// <summary>
		/// Gives full names only for the temperature scales and Ohm and falls back to the short
		/// name for everything else, so for PSI the Long and Short modes print the same text.
		/// </summary>
		static public string LongNameString(Units unit)
		{
			string strUnitName = string.Empty;

			switch(unit)
			{
				case Units.C:
					strUnitName = "Centigrade";
					break;
				case Units.F:
					strUnitName = "Fahrenheit";
					break;
				case Units.K:
					strUnitName = "Kelvin";
					break;
                case Units.Rankine:
                    strUnitName = "Rankine";
                    break;
                case Units.Ohm:
                    strUnitName = "Ohms";
                    break;
                default:
                    strUnitName = ToString(unit);
                    break;
            }

			return strUnitName;
		}

		/// <summary>
		/// Applies a linear map only when converting into a UserUnit whose BaseUnit equals the
		/// source unit. Converting from a UserUnit, or into one based on another unit, returns the
		/// value unchanged. The float slope and offset are widened to double.
		/// </summary>
		public static double Convert(double value, Unit fromUnit, Unit toUnit)
		{
			if (fromUnit is UserUnit || toUnit is UserUnit)
			{
				if ((toUnit is UserUnit) && (((UserUnit)toUnit).BaseUnit == fromUnit.Value))
				{	
					// Slope 2 and offset 1 turn 10 into 2*10+1 = 21.
					value = ((UserUnit)toUnit).Slope*value + ((UserUnit)toUnit).Offset;
				}
			}
			else
			{
				// Neither side is a UserUnit, so the enum overload does the work; a null unit
				// throws here when its Value is read, since this overload has no catch.
				value = Convert(value, fromUnit.Value, toUnit.Value);
			}
			return value;
		}

		/// <summary>
		/// Returns the input unchanged when the units are equal, when their types differ, when the
		/// shared type is not Pressure, Temperature or Current, or when a helper throws, since the
		/// catch swallows every exception.
		/// </summary>
		static public double Convert (double value, Units fromUnit, Units toUnit)
		{
			double returnValue = value;

			try
			{
				if (fromUnit != toUnit)
				{
					// find the enum entry that we are switching to, and that unit's conversion factor.
					// Strategy: Convert to base units first, and then convert to target unit from base unit.

					UnitEntry fromEntry = _Units[0];
					// Both sides start at the first row, so a unit missing from the table is
					// treated as Undefined, which has no case in the switch below and therefore
					// never converts.
					UnitEntry toEntry = _Units[0];

					// Scans every row without stopping; because each ID occurs once, the one match
					// per side is what is kept.
					foreach (UnitEntry unitEntry in _Units)
					{
						if (fromUnit == unitEntry.m_nUnitID)
						{
							fromEntry = unitEntry;
						}

						if (toUnit == unitEntry.m_nUnitID)
						{
							toEntry = unitEntry;
						}
					}

					// Comparing types first keeps pressure factors from being applied to a
					// current. It also sends Distance, Density and Voltage pairs, which have no
					// case below, back unchanged.
					if (fromEntry.m_nType == toEntry.m_nType)
					{
						switch (fromEntry.m_nType)
						{
							case TYPE.Pressure:
								// Factors are units per PSI, so dividing by the source factor goes
								// to PSI and multiplying by the target factor goes out. 10 PSI to
								// kPa is 10*6.8948/1.0 = 68.948, and 100 kPa to bar is
								// 100*0.068948/6.8948 = 1.0. PSI, PSIG and psia all have factor
								// 1.0, so the number stays the same between them.
								returnValue = value * toEntry.m_dConversion / fromEntry.m_dConversion;
								break;

							case TYPE.Temperature:
								returnValue = Unit.ConvertTemperature(value, fromUnit, toUnit);
								break;

							case TYPE.Current:
								returnValue = Unit.ConvertCurrent(value, fromUnit, toUnit);
								break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return returnValue;
		}


		/// <summary>
		/// Routes every source through milliamps: percentages and amps become mA first, then the
		/// inner switch maps mA to the target. Any other source or target throws
		/// NotSupportedException, which Convert catches.
		/// </summary>
		private static double ConvertCurrent(double value, Unit.Units fromUnit, Unit.Units toUnit)
		{
			double returnValue = value;

			if (fromUnit != toUnit)
			{
				switch (fromUnit)
				{
					case Unit.Units.mA4_20Percent:
						// Maps 0–100% onto 4–20 mA, so 50% gives 50/100*16+4 = 12 mA; goto case
						// then reuses the mA branch to reach the target.
						returnValue = (value/100.0)*16.0 + 4.0;
						goto case Unit.Units.mA;
					case Unit.Units.mA10_50Percent:
						returnValue = (value/100.0)*40.0 + 10.0;
						goto case Unit.Units.mA;
					case Unit.Units.A:
						// 0.02 A becomes 20 mA, which the 4–20 target then turns into 100%.
						returnValue = value * 1000.0;
						goto case Unit.Units.mA;
					case Unit.Units.mA:
						switch (toUnit)
						{
							case Unit.Units.mA:
								break;
							case Unit.Units.A:
								returnValue /= 1000.0;	// convert mA to A
								break;
							case Unit.Units.mA4_20Percent:
								// Inverse of the 4–20 mapping: 12 mA gives (12-4)/16*100 = 50%.
								// Currents outside 4–20 mA give percentages below 0 or above 100,
								// with no clamping.
								returnValue = (returnValue -4.0)/16.0*100.0;
								break;
							case Unit.Units.mA10_50Percent:
								// 12 mA gives (12-10)/40*100 = 5% of the 10–50 range.
								returnValue = (returnValue -10.0)/40.0*100.0;;
								break;
							default:
								throw new NotSupportedException();
						}
						break;
					default:
						throw new NotSupportedException();
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Goes through Celsius in two steps, so each scale needs only a to-Celsius and a
		/// from-Celsius formula. 212 °F gives (212-32)*5/9 = 100 °C, then 373.15 K. Units without a
		/// case pass through either step unchanged.
		/// </summary>
		private static double ConvertTemperature(double value, Unit.Units fromUnit, Unit.Units toUnit)
		{
			//Convert to Celsius
			if (fromUnit != Unit.Units.C)
			{
				switch (fromUnit)
				{
					case Unit.Units.C:
						// Doing nothing for Celsius. code duplicated for readability
						break;
					case Unit.Units.F:
						value = (value - 32.0) * 5.0 / 9.0;
						break;
					case Unit.Units.K:
						value -= 273.15;
						break;
                    case Unit.Units.Rankine:
                        // 491.67 R gives 0 °C, and 0 R gives (0-491.67)*5/9 = -273.15 °C.
                        value = (value - 491.67) * 5.0 / 9.0;
                        break;
                    default:
						break;
				}
			}

			//Now convert to desired units
			if (toUnit != Unit.Units.C)
			{
				switch (toUnit)
				{
					case Unit.Units.C:
						break;
					case Unit.Units.F:
						value = value * 9.0 / 5.0 + 32.0;
						break;
					case Unit.Units.K:
						value += 273.15;
						break;
                    case Unit.Units.Rankine:
                        value = value * 9.0 / 5.0 + 491.67;
                        break;
                    default:
						break;
				}
			}

			return value;
		}

	}

	/// <summary>
	/// Always built as Units.User with the caller's bitmask, so Value is User and the type comes
	/// from the User table row, which is Pressure.
	/// </summary>
	public class UserUnit : Unit
	{
		/// <summary>
		/// Assigns the name and resolution fields directly, so the 11-character cut in Name and the
		/// 0–5 clamp in Resolution apply only to later property writes.
		/// </summary>
		public UserUnit(UInt32 uBitmaskValue, string strName, Units baseUnit, float fSlope, float fOffset, int resolution) :
			base(Units.User, uBitmaskValue)
		{
			_baseUnit = baseUnit;
			_name = strName;
			_slope = fSlope;
			_offset = fOffset;
			_resolution = resolution;
		}

		Units _baseUnit;
		/// <summary>
		/// Unit.Convert compares this with the source unit to decide whether the linear map
		/// applies.
		/// </summary>
		public Units BaseUnit
		{
			get
			{
				return _baseUnit;
			}
		}

		string _name = "User";
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				// A 15-character name is stored as its first 11 characters.
				if (value.Length > 11)
				{
					_name = value.Substring(0, 11);
				}
			}
		}

		float _slope;
		public float Slope
		{
			get
			{
				return _slope;
			}
			set
			{
				_slope = value;
			}
		}

		float _offset;
		public float Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				_offset = value;
			}
		}

		int _resolution;
		public int Resolution
		{
			get
			{
				return _resolution;
			}
			set
			{
				// Clamped to 0..5: 7 is stored as 5 and -2 as 0.
				_resolution = Math.Min(5, value);
				_resolution = Math.Max(0, _resolution);
			}
		}

        /// <summary>
        /// Equal only to an exact UserUnit with the same name, offset, slope and resolution.
        /// BaseUnit and bitmask are not compared, and the float fields are compared exactly.
        /// </summary>
        override public bool Equals(object obj)
        {
            bool bResult = false;

            try
            {
                if (obj.GetType() == typeof(UserUnit))
                {
                    bResult = 
                        ((UserUnit)obj).Name == this.Name &&
                        ((UserUnit)obj).Offset == this.Offset &&
                        ((UserUnit)obj).Slope == this.Slope &&
                        ((UserUnit)obj).Resolution == this.Resolution;
                }
            }
            catch (System.Exception)
            {
            }

            return bResult;
        }

        override public int GetHashCode()
        {
            // The base term hashes _units, which is User for every instance, so it adds the same
            // amount each time; the other terms cover the fields Equals compares.
            return base.GetHashCode() + _name.GetHashCode() + _offset.GetHashCode() + _slope.GetHashCode() + _resolution.GetHashCode();
        }

		/// <summary>
		/// Both names return ToString, so StringMode and the absolute suffix have no effect on how
		/// a user unit is displayed.
		/// </summary>
		public override string ShortName
		{
			get
			{
				return this.ToString();
			}
		}

		public override string LongName
		{
			get
			{
				return this.ToString();
			}
		}

		public override string ToString()
		{
			// An empty name shows the resource default instead, so the display never goes blank;
			// the field starts as "User".
			return ((_name.Length == 0) ? Properties.Resources.UserUnitDefaultName : _name);
		}

	}
}
