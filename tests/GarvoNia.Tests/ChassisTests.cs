/*
 * Connects to a simulated sytaZo unit and checks that connect reads the unit, its modules and its
 * settings. Edits stay local until UpdateGauge sends them or ClearChanges drops them, and a
 * refused write stays pending. Also checks that monitoring notices an unplugged unit, and that the
 * firmware catalogue picks hex files out of a folder and watches it for new ones.
 */
using System;
using System.Linq;
using System.IO;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Modules.sytaZoModules;
using Xunit;

namespace GarvoNia.Tests
{
    public class ChassisTests
    {
        [Fact]
        public void ConnectReadsTheUnitItsModulesAndSettings()
        {
            using (Simulator sim = new Simulator())
            {
                // Set in the simulator before Connect, so the value can only have come from
                // reading the unit.
                sim.Chassis.Settings[Prop.MessageStore] = "Bench 4";
                ChassissytaZo chassis = sim.Connect();
                Assert.Equal(ChassisBase.ChassisState.Connected, chassis.State);
                Assert.Equal("840001", chassis.SerialNumber);
                Assert.Equal("R0800014.02", chassis.FirmwareVersion);
                Assert.Equal(14, chassis.FirmwareVersionMajor);
                Assert.Equal(ProductIDs.sytaZo, chassis.ProductID);
                Assert.Equal("127.0.0.1:3210", chassis.PortName);
                Assert.Equal(3, chassis.Modules.Count);
                Assert.NotNull(chassis.Image);
                ModulesytaZo upper = chassis.GetModule(ModulesytaZo.ModulePosition.Upper);
                Assert.Equal(2, upper.SlotNumber);
                Assert.Equal("862001", upper.SerialNumber);
                Assert.IsType<ModuleBARO>(chassis.GetModule(ModulesytaZo.ModulePosition.Bottom));
                Assert.Equal("Bench 4", chassis.MessageStore);
                Assert.Equal(TimeSpan.FromSeconds(1), chassis.LoggingInterval);
                Assert.Contains(ChassissytaZo.ScreenID.BARO, chassis.AvailableScreenList);
                Assert.False(chassis.HasChanges);
                chassis.Disconnect();
            }
        }

        [Fact]
        public void ChangesAreWrittenByUpdateGaugeOrDropped()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                chassis.MessageStore = "Line 1\nLine 2";
                chassis.LoggingInterval = TimeSpan.FromMilliseconds(500);
                chassis.RunTags = new[] { "A", "B", "C", "", "", "", "", "", "", "" };
                Assert.True(chassis.HasChanges);
                // Until UpdateGauge runs, the edits live only in the chassis object, and the
                // simulator still holds its empty message.
                Assert.Equal(string.Empty, sim.Chassis.Settings[Prop.MessageStore]);

                Assert.True(chassis.UpdateGauge());
                Assert.False(chassis.HasChanges);
                Assert.Equal("Line 1\nLine 2", sim.Chassis.Settings[Prop.MessageStore]);
                chassis.Disconnect();

                // A fresh connection reads the written values back, which shows they reached the
                // unit rather than staying cached.
                ChassissytaZo again = sim.Connect();
                Assert.Equal("Line 1\nLine 2", again.MessageStore);
                Assert.Equal(TimeSpan.FromMilliseconds(500), again.LoggingInterval);
                Assert.Equal("C", again.RunTags[2]);

                again.MessageStore = "Not sent";
                // ClearChanges drops the pending edit and puts back the value last read from the
                // unit.
                again.ClearChanges();
                Assert.False(again.HasChanges);
                Assert.Equal("Line 1\nLine 2", again.MessageStore);

                // Setting the unit's own value back is no change.
                again.LoggingInterval = TimeSpan.FromSeconds(2);
                again.LoggingInterval = TimeSpan.FromMilliseconds(500);
                Assert.False(again.HasChanges);
                again.Disconnect();
            }
        }

        [Fact]
        public void PasswordsAreSetAndRemovedThroughTheUnit()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                chassis.AdminPassword = 0x31323334;
                chassis.ScreenLockPassword = 0x35363738;
                // The last-written screen-lock code stays 0 until UpdateGauge actually sends it.
                Assert.Equal(0u, chassis.ScreenLockPasswordLastWritten);
                Assert.True(chassis.UpdateGauge());
                Assert.Equal(0x31323334u, sim.Chassis.Settings[Prop.AdminPassword]);
                Assert.Equal(0x35363738u, chassis.ScreenLockPasswordLastWritten);

                // Removing the admin code and setting the screen-lock code to 0 both leave 0 on
                // the unit.
                chassis.RemoveAdminPassword();
                chassis.ScreenLockPassword = 0;
                Assert.True(chassis.UpdateGauge());
                Assert.Equal(0u, sim.Chassis.Settings[Prop.AdminPassword]);
                Assert.Equal(0u, sim.Chassis.Settings[Prop.ScreenLockPassword]);
                chassis.Disconnect();
            }
        }

        [Fact]
        public void AWriteTheUnitRefusesStaysPending()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                // With this setting missing from the simulator, the unit refuses the write.
                // UpdateGauge then returns false and HasChanges stays true, yet the message store
                // edit in the same update is still written.
                sim.Chassis.Settings.Remove(Prop.ShowScreenNumber);
                chassis.ShowScreenNumber = true;
                chassis.MessageStore = "Taken";
                Assert.False(chassis.UpdateGauge());
                Assert.True(chassis.HasChanges);
                Assert.Equal("Taken", sim.Chassis.Settings[Prop.MessageStore]);
                chassis.Disconnect();
            }
        }

        [Fact]
        public void UnpluggingAMonitoredUnitRaisesDisconnected()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                ConnectionState? seen = null;
                chassis.ConnectionChanged += e => seen = e.Property;
                chassis.MonitorChassis = true;
                // While the unit answers, monitoring raises nothing for over a second.
                System.Threading.Thread.Sleep(1200);
                Assert.Null(seen);
                Assert.True(chassis.Connected);

                sim.Stop();
                // Stopping the simulator while monitoring is on must raise ConnectionChanged with
                // Disconnected. After that, Connected and Ping are both false.
                Assert.True(Simulator.WaitFor(() => seen.HasValue));
                Assert.Equal(ConnectionState.Disconnected, seen);
                Assert.False(chassis.Connected);
                Assert.False(chassis.Ping());
            }
        }

        [Fact]
        public void FirmwareCatalogueListsHexFilesByProductAndVersion()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Firmware written for PM3333 is listed under ProductIDs.PM. The text file in the
                // same folder lists under no product.
                IntelHex.WriteFirmware(Path.Combine(folder, "pm_3_06.hex"), ProductIDs.PM3333, 3, 6);
                IntelHex.WriteFirmware(Path.Combine(folder, "pm_3_04.hex"), ProductIDs.PM3333, 3, 4);
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "not firmware");
                FirmwareManager manager = new FirmwareManager();
                int refreshed = 0;
                manager.FirmwareChanged += (s, e) => { if (e.Event == FirmwareManager.FirmwareEventArgs.FirmwareEvent.Refreshed) refreshed++; };
                manager.Add(folder);
                manager.StartScan();
                Assert.True(Simulator.WaitFor(() => refreshed > 0));

                // By default only the newest version is listed. AllowAllFirmwareUpdates lists
                // every version in ascending order. An update exists for 3.5 because 3.06 is
                // newer, but not for 3.6, which equals it.
                Assert.Equal("3.06", manager.GetFirmwareList(ProductIDs.PM).Single().ToString());
                manager.AllowAllFirmwareUpdates = true;
                Assert.Equal(new[] { "3.04", "3.06" }, manager.GetFirmwareList(ProductIDs.PM).Select(f => f.ToString()));
                Assert.Empty(manager.GetFirmwareList(ProductIDs.RTD100));
                Assert.True(manager.UpdateAvailable(ProductIDs.PM, 3, 5));
                Assert.False(manager.UpdateAvailable(ProductIDs.PM, 3, 6));
                Assert.False(manager.FirmwareAvailable(ProductIDs.BARO));

                // A file added later is found by the folder watch.
                IntelHex.WriteFirmware(Path.Combine(folder, "baro.hex"), ProductIDs.BARO, 2, 0);
                Assert.True(Simulator.WaitFor(() => manager.FirmwareAvailable(ProductIDs.BARO)));
            }
            finally
            {
                // Removes the temporary folder and its files even when an assertion has failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
