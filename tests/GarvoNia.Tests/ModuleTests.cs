/*
 * Exercises module objects of a chassis connected to an in-process Simulator. Each test changes
 * settings through a module and pushes them with UpdateGauge. Where values are read back, the test
 * disconnects and calls Connect again, so they come from the simulated unit and not from the
 * cached object. Pressure and baro tests use the default simulator. The MA20 and RTD tests build a
 * SimulatedChassis with chosen module types on port 3210, and reach into its Modules list to flip
 * the switch or read stored settings.
 */
using System.Collections.Generic;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.sytaZo.Units;
using GarvoNia.Modules;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.Simulator;
using Xunit;

namespace GarvoNia.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void PressureUserspanAndEnabledUnitsAreWrittenAndReadBack()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                ModulePressure lower = (ModulePressure)chassis.GetModule(ModulesytaZo.ModulePosition.Lower);
                Assert.Equal(100f, lower.MaxRange);
                Assert.Equal(Unit.Units.PSI, lower.DefaultUnit.Value);
                Assert.Contains(lower.DefaultUnit, lower.AvailableUnits);
                List<Prop> changed = new List<Prop>();
                // Collects the order in which properties report a change.
                lower.LANMEREX_PropertyChanged += e => changed.Add(e.Property);

                lower.UserSpan = 1.0125f;
                lower.EnabledUnits = new List<Unit> { new Unit(Unit.Units.PSI, Unit.UNITBIT_PSI), new Unit(Unit.Units.mbar, Unit.UNITBIT_mbar) };
                // Each setter raises exactly one event, in the order the properties were set.
                Assert.Equal(new[] { Prop.UserSpan, Prop.EnabledUnits }, changed.ToArray());
                // Changes stay pending on the chassis object until UpdateGauge sends them.
                Assert.True(chassis.HasChanges);
                Assert.True(chassis.UpdateGauge());
                // The Lower module of the default unit is the first entry in the simulator's
                // Modules list.
                Assert.Equal(1.0125f, sim.Chassis.Modules[0].Settings[Prop.UserSpan]);
                chassis.Disconnect();

                // A new chassis object reads every setting from the unit, so this proves the write
                // reached it.
                ModulePressure again = (ModulePressure)sim.Connect().GetModule(ModulesytaZo.ModulePosition.Lower);
                Assert.Equal(1.0125f, again.UserSpan);
                Assert.Equal(new[] { Unit.Units.PSI, Unit.Units.mbar }, again.EnabledUnits.ConvertAll(u => u.Value).ToArray());
                // The precision is checked in the unit reported first in EnabledUnits.
                Assert.Equal(3, again.GetPrecision(Unit.Units.PSI));
            }
        }

        [Fact]
        public void BaroReadingsAgreeAcrossUnitsAndFollowTheOffset()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                ModuleBARO baro = (ModuleBARO)chassis.GetModule(ModulesytaZo.ModulePosition.Baro);
                double hPa = baro.GetReading(Unit.Units.hPa);
                double psi = baro.GetReading(Unit.Units.PSI);
                // The simulated pressure sits near a standard atmosphere of 1013.25 hPa.
                Assert.InRange(hPa, 1012.0, 1014.5);
                // Both readings come from the same value, so converting the PSI reading must match
                // to two decimals.
                Assert.Equal(hPa, Unit.Convert(psi, Unit.Units.PSI, Unit.Units.hPa), 2);

                // The offset is only pending here; the psia reading stays unchanged until
                // UpdateGauge, then moves by exactly 0.1.
                baro.UserOffset = 0.1f;
                Assert.Equal(psi, baro.GetReading(Unit.Units.psia), 4);
                Assert.True(chassis.UpdateGauge());
                Assert.Equal(psi + 0.1, baro.GetReading(Unit.Units.psia), 4);
            }
        }

        [Fact]
        public void MA20SwitchReadingFollowsTheSwitch()
        {
            // Module types are listed Lower first, so the MA20 is unit.Modules[0] and the Lower
            // module of the chassis.
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.MA20TCModule, Module.ModuleTypes.PressureModule);
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ModuleMA20 ma20 = (ModuleMA20)sim.Connect().GetModule(ModulesytaZo.ModulePosition.Lower);
                double reading;
                Units quantity;
                ma20.ReadingUnit = Units.Voltage;
                ma20.GetReading(out reading, out quantity);
                Assert.Equal(Units.Voltage, quantity);
                double open = reading;

                // Changing the simulated unit is enough; the next GetReading sees the closed
                // switch.
                unit.Modules[0].SwitchClosed = true;
                ma20.GetReading(out reading, out quantity);
                // Closing the switch drops the voltage by more than 4.
                Assert.True(open - reading > 4.0);

                ma20.ReadingUnit = Units.Resistance;
                ma20.GetReading(out reading, out quantity);
                Assert.Equal(Units.Resistance, quantity);
                // A closed switch reads below one in resistance.
                Assert.True(reading < 1.0);

                // A pending switch calibration does not change what the module applies yet.
                ma20.SwitchOffset = -0.02f;
                // Unmodified stays at what the module applied (0), while the property returns the
                // pending value.
                Assert.Equal(0f, ma20.SwitchOffsetUnmodified);
                Assert.Equal(-0.02f, ma20.SwitchOffset);
            }
        }

        [Fact]
        public void RTDLeadTypeAndCurveAreWrittenAndReadBack()
        {
            SimulatedChassis unit = new SimulatedChassis(3210, Module.ModuleTypes.PressureModule, Module.ModuleTypes.RTDModule);
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ChassissytaZo chassis = sim.Connect();
                ModuleRTD100 rtd = (ModuleRTD100)chassis.GetModule(ModulesytaZo.ModulePosition.Upper);
                // Until changed, the lead type is four-wire.
                Assert.Equal(new ModuleRTD100.LeadType(ModuleRTD100.LeadType.Lead.Four), rtd.Lead);
                rtd.Lead = new ModuleRTD100.LeadType(ModuleRTD100.LeadType.Lead.Three);
                rtd.RTDCoeffA = 3.9848E-3f;
                rtd.RTDCoeffB = -5.87E-7f;
                rtd.RTDCoeffC = -4.0E-12f;
                rtd.RTDIcepoint = 100.25f;
                Assert.True(chassis.UpdateGauge());
                chassis.Disconnect();

                ModuleRTD100 again = (ModuleRTD100)sim.Connect().GetModule(ModulesytaZo.ModulePosition.Upper);
                // LeadType's ToString gives just the wire count.
                Assert.Equal("3", again.Lead.ToString());
                Assert.Equal(3.9848E-3f, again.RTDCoeffA);
                Assert.Equal(-5.87E-7f, again.RTDCoeffB);
                Assert.Equal(-4.0E-12f, again.RTDCoeffC);
                Assert.Equal(100.25f, again.RTDIcepoint);
            }
        }
    }
}
