/*
 * Tests the run side of a chassis, meaning runs recorded in the unit, against the default
 * simulator. Setting MonitorChassis starts a background download of every run. ConnectAndDownload
 * waits for UploadEvent's Completed status before the tests query run headers, module descriptions
 * and samples by run index and channel. Downloaded values are compared with the SimulatedRun
 * objects the simulator holds, so a field lost or shifted in transfer shows up as a mismatch. The
 * recording tests start and stop a run and check that it appears and downloads, or that requests
 * are refused when nothing is recording or memory is full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Simulator;
using Xunit;

namespace GarvoNia.Tests
{
    public class RunTests
    {
        /// <summary>
        /// Connects with monitoring on and waits until every run has downloaded.
        /// </summary>
        static ChassissytaZo ConnectAndDownload(Simulator sim, List<string> uploads = null)
        {
            ChassissytaZo chassis = sim.Connect();
            // Set from the download thread and waited on by the test thread.
            ManualResetEvent completed = new ManualResetEvent(false);
            // The handler is attached before MonitorChassis is set, so the first status, Started,
            // is not missed.
            chassis.UploadEvent += (s, e) =>
            {
                // The handler runs off the test thread, so additions to the list are locked.
                if (uploads != null)
                    lock (uploads) uploads.Add(e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Downloading ? "Downloading " + e.Value : e.Status.ToString());
                if (e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Completed)
                    completed.Set();
            };
            chassis.MonitorChassis = true;
            // A download that never completes fails the test after 20 seconds rather than hanging
            // it.
            Assert.True(completed.WaitOne(20000));
            return chassis;
        }

        [Fact]
        public void RunsDownloadWithTheirHeadersAndSamples()
        {
            using (Simulator sim = new Simulator())
            {
                List<string> uploads = new List<string>();
                ChassissytaZo chassis = ConnectAndDownload(sim, uploads);
                Assert.Equal("Started", uploads[0]);
                Assert.Contains("Downloading 2", uploads);
                Assert.Equal("Completed", uploads[uploads.Count - 1]);

                // The default simulator holds three runs, so index 2 is the last.
                Assert.Equal(3, chassis.NumRuns);
                SimulatedRun recorded = sim.Chassis.Runs[2];
                Assert.Equal("Calibration check", chassis.RunTag(2));
                Assert.Equal(recorded.StartTime.ToString("s"), chassis.RunStartTime(2).ToString("s"));
                Assert.Equal(100, chassis.RunSampleFrequency(2));
                Assert.Equal(1500, chassis.RunNumTotalPoints(2));
                Assert.Equal(1500, chassis.RunNumDownloadedPoints(2));
                Assert.Equal("00:02:30", chassis.RunDuration(2));
                // The six modules match the six sample channels compared below.
                Assert.Equal(6, chassis.RunNumModules(2));
                Assert.Equal(new[]
                {
                    ChassissytaZo.SensorType.GLD_1001, ChassissytaZo.SensorType.GLD_1001, ChassissytaZo.SensorType.Differential,
                    ChassissytaZo.SensorType.Average, ChassissytaZo.SensorType.Average, ChassissytaZo.SensorType.BarometricPressure,
                }, new[] { 0, 1, 2, 3, 4, 5 }.Select(m => chassis.RunModuleType(2, m)).ToArray());
                // The barometric module (index 5) sits at position 3.
                Assert.Equal(3, chassis.RunModulePosition(2, 5));
                Assert.Equal("861001", chassis.RunModuleSerialNumber(2, 0));
                for (int channel = 0; channel < 6; channel++)
                    Assert.Equal(recorded.Samples[channel], chassis.RunSamples(2, channel));
                Assert.Equal(recorded.Channels[2].Tare, chassis.RunTare(2, 2));
                Assert.Equal(Unit.Units.psia, chassis.RunBaseUnit(2, 5).Value);
                Assert.Contains(chassis.RunDefaultUnit(2, 5), chassis.RunAvailableUnits(2, 5));
                // Precision depends on the unit asked for: three decimals in PSI and two in mbar
                // for the same module.
                Assert.Equal(3, chassis.RunModulePrecision(2, 0, new Unit(Unit.Units.PSI)));
                Assert.Equal(2, chassis.RunModulePrecision(2, 0, new Unit(Unit.Units.mbar)));
            }
        }

        [Fact]
        public void RecordingMakesANewRunWithItsTag()
        {
            using (Simulator sim = new Simulator())
            {
                // The interval is set before connecting, so the run recorded below logs every 100
                // ms.
                sim.Chassis.Settings[Prop.LoggingInterval] = TimeSpan.FromMilliseconds(100);
                ChassissytaZo chassis = ConnectAndDownload(sim);
                List<string> changes = new List<string>();
                // PropertyChanged can fire off the test thread, so additions are locked.
                chassis.PropertyChanged += (s, e) => { lock (changes) changes.Add(e.PropertyName); };
                Assert.Equal(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo, chassis.GetRecordingStatus());

                ChassissytaZo.RecordRequestResult started = chassis.StartRecording("Bench 7");
                Assert.True(started.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo));
                Assert.True(chassis.IsRecording);
                Assert.Contains("IsRecording", changes);
                // 600 ms at a 100 ms interval gives roughly six samples; the range 3 to 10 checked
                // below allows for timing.
                Thread.Sleep(600);
                Assert.True(chassis.StopRecording().HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo));
                Assert.False(chassis.IsRecording);

                // The new run follows the three existing ones and gets index 3.
                Assert.Equal(4, chassis.NumRuns);
                // The new run downloads in the background, so the test polls until both point
                // counts match the simulator's run.
                Assert.True(Simulator.WaitFor(() => chassis.RunNumDownloadedPoints(3) == sim.Chassis.Runs[3].Points && chassis.RunNumTotalPoints(3) == sim.Chassis.Runs[3].Points));
                Assert.Equal("Bench 7", chassis.RunTag(3));
                Assert.InRange(chassis.RunNumDownloadedPoints(3), 3, 10);
                Assert.Equal(sim.Chassis.Runs[3].Samples[5], chassis.RunSamples(3, 5));
            }
        }

        [Fact]
        public void RecordingRequestsAreRefusedWhereTheUnitsStateSaysSo()
        {
            using (Simulator sim = new Simulator())
            {
                ChassissytaZo chassis = sim.Connect();
                // Stopping when nothing is recording sets neither flag.
                ChassissytaZo.RecordRequestResult stopped = chassis.StopRecording();
                Assert.False(stopped.HasFlag(ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo));
                Assert.False(stopped.HasFlag(ChassissytaZo.RecordRequestResult.IsRecording));

                // Six channels at one second: the free memory holds free / 24 seconds.
                int free = sim.Chassis.FreeMemory;
                // Each sample takes four bytes, so six channels use 24 bytes a second. For
                // example, 2400 free bytes give "Time 00:01:40".
                Assert.Equal(string.Format("Time {0}", TimeSpan.FromSeconds(free / 24)), chassis.CalculateRecordingTime(chassis.ScreensEnabled, "Time {0}", "n/a"));

                // Fill the memory with one long run.
                SimulatedRun filler = new SimulatedRun(DateTime.Now, "fill", 1000, new List<sytaZoProtocol.ChannelInfo> { new sytaZoProtocol.ChannelInfo() });
                // At four bytes a sample, free / 4 samples on one channel use up all the free
                // memory.
                for (int i = 0; i < free / 4; i++)
                    filler.Record(0, 0, 0);
                sim.Chassis.Runs.Add(filler);
                // With no memory left, the request returns MemoryFull alone and recording does not
                // start.
                Assert.Equal(ChassissytaZo.RecordRequestResult.MemoryFull, chassis.StartRecording(null));
                Assert.Equal("n/a", chassis.CalculateRecordingTime(chassis.ScreensEnabled, "Time {0}", "n/a"));
                Assert.False(chassis.IsRecording);
            }
        }
    }
}
