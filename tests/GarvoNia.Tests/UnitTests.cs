/*
 * Checks Unit.Convert on known pressure and temperature values, compared to the given number of
 * decimals, and checks the names units give.
 */
using GarvoNia.Common;
using Xunit;

namespace GarvoNia.Tests
{
    public class UnitTests
    {
        [Fact]
        public void ConvertsPressureAndTemperatureBetweenUnits()
        {
            Assert.Equal(68.948, Unit.Convert(10.0, Unit.Units.PSI, Unit.Units.kPa), 6);
            Assert.Equal(1.0, Unit.Convert(100.0, Unit.Units.kPa, Unit.Units.bar), 6);
            // A round trip from hPa through psia to mbar must come back to 1013.25 to six
            // decimals, so the conversions in and out of psia must undo each other.
            Assert.Equal(1013.25, Unit.Convert(Unit.Convert(1013.25, Unit.Units.hPa, Unit.Units.psia), Unit.Units.psia, Unit.Units.mbar), 6);
            Assert.Equal(100.0, Unit.Convert(212.0, Unit.Units.F, Unit.Units.C), 9);
            Assert.Equal(373.15, Unit.Convert(100.0, Unit.Units.C, Unit.Units.K), 9);
            // Units of different kinds are not converted.
            Assert.Equal(5.0, Unit.Convert(5.0, Unit.Units.PSI, Unit.Units.C));
        }

        [Fact]
        public void UnitNamesIncludeTheGaugeAndSwitchUnits()
        {
            Assert.Equal("PSIG", new Unit(Unit.Units.PSIG).ShortName);
            Assert.Equal("hPa", Unit.ToString(Unit.Units.hPa));
            // Name-only mode on the Boolean unit, with Absolute set, must give the switch label.
            Unit onOff = new Unit(Unit.Units.Boolean) { StringMode = Unit.ToStringMode.UnitNameOnly, Absolute = true };
            Assert.Equal("On/Off", onOff.ToString());
        }
    }
}
