/*
 * Checks firmware updates of a simulated chassis and its modules. Files are queued with
 * AddFirmware, and UpdateGauge writes them while progress events report each step. The tests check
 * the order of the steps, the versions that result and when the queue is dropped. Each test has
 * its own temporary folder for the hex files, created in the constructor and deleted with its
 * contents in Dispose. The last test finds a unit with corrupt firmware through a background scan
 * and brings it up with a chassis update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Modules.sytaZoModules;
using GarvoNia.Simulator;
using Xunit;

namespace GarvoNia.Tests
{
    public class FirmwareTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, named by a
        /// fresh GUID.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FirmwareTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        FirmwareManager.FirmwareFileInfo Firmware(ProductIDs product, int major, int minor, int target, string moduleSerial = "")
        {
            // The file name comes from the product and version, so two calls with the same product
            // and version write the same file.
            string path = Path.Combine(_folder, string.Format("{0}_{1}_{2}.hex", product, major, minor));
            IntelHex.WriteFirmware(path, product, major, minor);
            // The info read from the file is copied into a new FirmwareFileInfo. target is the
            // module number the file is for, and these tests use 0 for the chassis.
            FirmwareManager.FirmwareFileInfo info = new FirmwareManager.FirmwareFileInfo(FirmwareManager.FirmwareFileInfo.FromFile(path));
            info.ModuleNumber = target;
            // The serial ties the file to one particular module, and a mismatch gets the update
            // refused. It stays empty for chassis firmware.
            info.ModuleSerialNumber = moduleSerial;
            return info;
        }

        /// <summary>
        /// The form's names for the states and operations that have two.
        /// </summary>
        static string Describe(FirmwareUpdateEventArgs e)
        {
            string state = e.State == FirmwareUpdateEventArgs.FirmwareUpdateState.Starting ? "Starting"
                : e.State == FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateComplete ? "UpdateComplete" : e.State.ToString();
            string operation = e.Operation == FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write ? "Write"
                : e.Operation == FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save ? "Save" : e.Operation.ToString();
            // For example, "UpdateModule Write 1".
            return string.Format("{0} {1} {2}", state, operation, e.ModuleNumber);
        }

        [Fact]
        public void QueuedChassisAndModuleFirmwareIsWrittenInOrder()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                List<string> steps = new List<string>();
                List<ChassisBase.ChassisState> states = new List<ChassisBase.ChassisState>();
                float lastWrite = 0;
                chassis.FirmwareUpdateProgress += e =>
                {
                    if (e.Operation == FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write)
                    {
                        Assert.True(e.PercentComplete >= lastWrite || e.PercentComplete < 100);
                        // The last write percentage is kept so the test can check that the final
                        // write reached 100.
                        lastWrite = e.PercentComplete;
                    }
                    // Consecutive events with the same description, such as repeated Write
                    // progress, are recorded once.
                    if (steps.Count == 0 || steps[steps.Count - 1] != Describe(e))
                        steps.Add(Describe(e));
                    // The chassis state is recorded with every event, so the test can see it was
                    // InUse during the update.
                    states.Add(chassis.State);
                };

                // Chassis firmware for target 0 is queued before module firmware for target 1, yet
                // the expected steps update the module first.
                chassis.AddFirmware(Firmware(ProductIDs.sytaZo, 14, 5, 0));
                chassis.AddFirmware(Firmware(ProductIDs.PM, 3, 7, 1, "861001"));
                Assert.True(chassis.HasFirmwareUpdateChanges());
                Assert.True(chassis.HasChanges);

                Assert.True(chassis.UpdateGauge());
                // Module 1 is erased, written, saved and reset before the chassis goes through the
                // same steps, and a single UpdateComplete ends the run.
                Assert.Equal(new[]
                {
                    "Starting Erase 0",
                    "UpdateModule Erase 1", "UpdateModule Write 1", "UpdateModule Save 1", "Rebooting Reset 1", "UpdateModule Reset 1",
                    "UpdateChassis Erase 0", "UpdateChassis Write 0", "UpdateChassis Save 0", "Rebooting Reset 0", "UpdateChassis Reset 0",
                    "UpdateComplete Reset 0",
                }, steps.ToArray());
                Assert.Equal(100f, lastWrite);
                // states[1] is the state at the second event, the first after Starting.
                Assert.Equal(ChassisBase.ChassisState.InUse, states[1]);
                Assert.Equal(ChassisBase.ChassisState.Connected, chassis.State);
                // After a successful update nothing is left pending.
                Assert.False(chassis.HasChanges);

                Assert.Equal(14, chassis.FirmwareVersionMajor);
                Assert.Equal(5, chassis.FirmwareVersionMinor);
                // The module's version reads back as "3.07" from major 3 and minor 7, and the
                // simulator's module also holds major 3.
                Assert.Equal("3.07", chassis.GetModule(ModulesytaZo.ModulePosition.Lower).FirmwareVersion);
                Assert.Equal(3, sim.Chassis.Modules[0].FirmwareMajor);
            }
        }

        [Fact]
        public void FirmwareForASwappedModuleIsRefused()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                FirmwareUpdateEventArgs.FirmwareUpdateState last = FirmwareUpdateEventArgs.FirmwareUpdateState.Starting;
                chassis.FirmwareUpdateProgress += e => last = e.State;
                // The serial does not match the module at target 2, so the update is cancelled.
                chassis.AddFirmware(Firmware(ProductIDs.PM, 3, 7, 2, "999999"));
                Assert.False(chassis.UpdateGauge());
                Assert.Equal(FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateCancelled, last);
                // The module's minor version on the simulator is still 5.
                Assert.Equal(5, sim.Chassis.Modules[1].FirmwareMinor);
                // The refused file is also taken off the queue.
                Assert.False(chassis.HasFirmwareUpdateChanges());
            }
        }

        [Fact]
        public void QueuedFirmwareIsDroppedByANewConnection()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                chassis.AddFirmware(Firmware(ProductIDs.sytaZo, 14, 5, 0));
                chassis.Disconnect();
                // Connecting again with both flags after a disconnect clears the queued firmware.
                Assert.True(chassis.Connect(true, true));
                Assert.False(chassis.HasFirmwareUpdateChanges());
                Assert.False(chassis.HasChanges);
            }
        }

        [Fact]
        public void AUnitWithCorruptFirmwareIsFoundAsBootstrapAndComesUpAfterAnUpdate()
        {
            SimulatedChassis unit = new SimulatedChassis(3210);
            // The unit reports bad firmware, so it is found only in bootstrap state.
            unit.State = sytaZoProtocol.UnitState.BadFirmware;
            using (Simulator sim = new Simulator(unit, 3210))
            {
                ChassisManager manager = new ChassisManager();
                // The scan is limited to ChassissytaZo, and only the chassis on port "TCP3210" is
                // kept from the chassis events.
                manager.ScanFilter.Add(typeof(ChassissytaZo));
                ChassisBase found = null;
                ManualResetEvent complete = new ManualResetEvent(false);
                manager.ChassisEvent += (s, e) => { if (e.Chassis.GetPortName() == "TCP3210") found = e.Chassis; };
                manager.ScanEvent += (s, e) => { if (e.Status == ChassisManager.ScanStatus.Complete) complete.Set(); };
                manager.StartBackgroundScan();
                // Waits up to 20 seconds for the scan to finish.
                Assert.True(complete.WaitOne(20000));
                Assert.Equal(ChassisBase.ChassisState.Bootstrap, found.State);

                ChassissytaZo chassis = (ChassissytaZo)found;
                chassis.AddFirmware(Firmware(ProductIDs.sytaZo, 14, 6, 0));
                // Chassis firmware written to a unit in bootstrap brings it to Connected.
                Assert.True(chassis.UpdateGauge());
                Assert.Equal(ChassisBase.ChassisState.Connected, chassis.State);
                // Connecting again reads the new version, 14.6, back from the unit.
                Assert.True(chassis.Connect(true, true));
                Assert.Equal(14, chassis.FirmwareVersionMajor);
                Assert.Equal(6, chassis.FirmwareVersionMinor);
                Assert.Equal(string.Empty, chassis.MessageStore);
            }
        }
    }
}
