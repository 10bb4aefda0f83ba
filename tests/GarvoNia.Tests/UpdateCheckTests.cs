/*
 * Tests the update check against a local UpdateService, which serves the contents of a temp
 * releases folder. A second temp folder holds the installed firmware that FirmwareManager scans.
 * The constructor writes the release files and an RTF notes file beside one of them, starts the
 * service, and through reflection points the application settings at it with automatic checks off.
 * Dispose stops the service and deletes both folders. Each test scans the installed folder first,
 * because BackgroundUpdateCheck compares the served releases with what the manager lists.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.CrystalControl;
using GarvoNia.UpdateServer;
using Xunit;

namespace GarvoNia.Tests
{
    public class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// The address written into the settings below must use this same port.
        /// </summary>
        const int Port = 8731;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own pair of folders.
        /// </summary>
        readonly string _releases = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly string _firmware = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly UpdateService _service;

        public UpdateCheckTests()
        {
            Directory.CreateDirectory(_releases);
            Directory.CreateDirectory(_firmware);
            // Released: PM 3.09 with notes and BARO 2.01. Installed: PM 3.05 only.
            IntelHex.WriteFirmware(Path.Combine(_releases, "PM_3_09.hex"), ProductIDs.PM, 3, 9);
            // The notes file takes the firmware file's name with ".rtf" appended.
            File.WriteAllText(Path.Combine(_releases, "PM_3_09.hex.rtf"), @"{\rtf1 Faster zero tracking.}");
            IntelHex.WriteFirmware(Path.Combine(_releases, "BARO_2_01.hex"), ProductIDs.BARO, 2, 1);
            IntelHex.WriteFirmware(Path.Combine(_firmware, "PM_3_05.hex"), ProductIDs.PM, 3, 5);
            _service = new UpdateService(_releases, Port);
            _service.Start();

            // The program's update service address, pointed at the stand-in.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(BackgroundUpdateCheck).Assembly
                .GetType("GarvoNia.CrystalControl.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["UpdateServiceAddress"] = string.Format("http://127.0.0.1:{0}/", Port);
            settings["AutoCheckForUpdates"] = false;
        }

        public void Dispose()
        {
            _service.Stop();
            Directory.Delete(_releases, true);
            Directory.Delete(_firmware, true);
        }

        static FirmwareManager Scan(string folder)
        {
            FirmwareManager manager = new FirmwareManager();
            // The handler is attached before StartScan, so a scan that finishes quickly still
            // signals.
            ManualResetEvent refreshed = new ManualResetEvent(false);
            manager.FirmwareChanged += (s, e) => refreshed.Set();
            manager.Add(folder);
            manager.StartScan();
            Assert.True(refreshed.WaitOne(10000));
            return manager;
        }

        [Fact]
        public void NewerFirmwareReleasesAreListedWithTheirNotesUntilPresent()
        {
            BackgroundUpdateCheck check = new BackgroundUpdateCheck(Scan(_firmware));
            check.Add("PM");
            check.Add("BARO");
            check.CheckForUpdates();
            // PM is listed because 3.09 is newer than 3.05, and BARO because none is installed.
            Assert.Equal(2, check.FirmwareUpdateList.Count);
            Assert.Single(check.FirmwareUpdateList, r => r.productID == ProductIDs.BARO);
            BackgroundUpdateCheck.UpdateInfo release = Assert.Single(check.FirmwareUpdateList, r => r.productID == ProductIDs.PM);
            Assert.Equal(3, release.MajorVersion);
            Assert.Equal(9, release.MinorVersion);
            Assert.Contains("Faster zero tracking", release.ReleaseNotesRTF);
            // Downloads are served under /files/ with the release file's name.
            Assert.EndsWith("/files/PM_3_09.hex", release.DownloadURL);
            Assert.Empty(check.SoftwareUpdateList);

            // Once 3.09 is installed too, only BARO remains to be updated.
            File.Copy(Path.Combine(_releases, "PM_3_09.hex"), Path.Combine(_firmware, "PM_3_09.hex"));
            BackgroundUpdateCheck again = new BackgroundUpdateCheck(Scan(_firmware));
            again.Add("PM");
            again.Add("BARO");
            again.CheckForUpdates();
            Assert.Equal(ProductIDs.BARO, Assert.Single(again.FirmwareUpdateList).productID);
        }

        /// <summary>
        /// Runs each task on the thread that starts it, so a task ends before it is handed back.
        /// </summary>
        class InlineScheduler : TaskScheduler
        {
            /// <summary>
            /// Queued tasks run at once on the calling thread.
            /// </summary>
            protected override void QueueTask(Task task) { TryExecuteTask(task); }
            protected override bool TryExecuteTaskInline(Task task, bool queued) { return TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }
        }

        [Fact]
        public void ACheckOrDownloadThatEndsAtOnceIsNotLeftInProgress()
        {
            BackgroundUpdateCheck check = new BackgroundUpdateCheck(Scan(_firmware));
            int completed = 0;
            check.DownloadComplete += (s, e) => completed++;
            // Task.Factory.StartNew inside the outer task uses the current scheduler. Any work the
            // async methods start that way therefore ends before they return, and the flags must
            // still read false afterwards. No product is added, so the download has nothing to
            // fetch, yet DownloadComplete must fire exactly once.
            Task.Factory.StartNew(() => { check.CheckForUpdatesAsync(); check.DownloadAllAsync(); },
                CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Wait();
            Assert.False(check.CheckForUpdatesInProgress);
            Assert.False(check.DownloadInProgress);
            Assert.Equal(1, completed);
        }

        [WpfFact]
        public void AResumedDownloadIsCheckedAndThenListedByTheFirmwareManager()
        {
            // Points the program's private FirmwarePath at the installed folder, with a trailing
            // separator, so the download lands there.
            typeof(BackgroundUpdateCheck).Assembly.GetType("GarvoNia.CrystalControl.App")
                .GetField("FirmwarePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _firmware + Path.DirectorySeparatorChar);
            byte[] release = File.ReadAllBytes(Path.Combine(_releases, "PM_3_09.hex"));
            // Half of the release, saved as a .tmp file, plays a partial download that must be
            // resumed.
            File.WriteAllBytes(Path.Combine(_firmware, "PM_3_09.hex.tmp"), release.Take(release.Length / 2).ToArray());
            FirmwareManager manager = Scan(_firmware);
            BackgroundUpdateCheck check = new BackgroundUpdateCheck(manager);
            check.Add("PM");
            check.CheckForUpdates();
            ManualResetEvent done = new ManualResetEvent(false);
            check.DownloadComplete += (s, e) => done.Set();
            check.DownloadAllAsync();

            Assert.True(done.WaitOne(20000));
            // The finished file must match the release byte for byte.
            Assert.Equal(release, File.ReadAllBytes(Path.Combine(_firmware, "PM_3_09.hex")));
            // The manager picks up the new file on its own, so the test polls until 3.09 is last
            // in the PM list.
            Assert.True(Simulator.WaitFor(() => manager.GetFirmwareList(ProductIDs.PM).Last().ToString() == "3.09"));
        }
    }
}
