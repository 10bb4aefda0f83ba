/*
 * Runs the chassis manager's background scan against simulated gauges on local TCP ports and
 * checks the order of the scan and chassis events it raises. It covers both gauges being found and
 * a gauge that has stopped answering. Scan subscribes, waits for Complete and unsubscribes again,
 * so each call records the events of one scan only.
 */
using System.Collections.Generic;
using System.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using Xunit;

namespace GarvoNia.Tests
{
    public class ChassisManagerTests
    {
        /// <summary>
        /// Records each non-error status, with its text when there is any, and each chassis event
        /// as one string in arrival order. The list is locked because the handlers run off the test
        /// thread. Fails if Complete takes longer than 20 s or if scanning is still flagged after
        /// it.
        /// </summary>
        static List<string> Scan(ChassisManager manager)
        {
            List<string> events = new List<string>();
            ManualResetEvent complete = new ManualResetEvent(false);
            ChassisManager.ScanStatusEventHandler onScan = (s, e) =>
            {
                if (e.Status != ChassisManager.ScanStatus.Error)
                    lock (events) events.Add(e.Status + (e.Text.Length > 0 ? " " + e.Text : ""));
                if (e.Status == ChassisManager.ScanStatus.Complete)
                    complete.Set();
            };
            ChassisManager.ChassisEventHandler onChassis = (s, e) =>
            {
                ChassissytaZo c = (ChassissytaZo)e.Chassis;
                // Gives strings such as "Added TCP3210 840001 PM 100PSI/PM 100PSI": the event,
                // port name, serial, and the models of the first two modules.
                lock (events) events.Add(string.Format("{0} {1} {2} {3}/{4}", e.Event, c.GetPortName(), c.SerialNumber, c.Modules[0].Model, c.Modules[1].Model));
            };
            manager.ScanEvent += onScan;
            manager.ChassisEvent += onChassis;
            manager.StartBackgroundScan();
            Assert.True(complete.WaitOne(20000), string.Join("; ", events));
            Assert.False(manager.IsScanning);
            manager.ScanEvent -= onScan;
            manager.ChassisEvent -= onChassis;
            return events;
        }

        [Fact]
        public void ScanFindsEachSimulatedGaugeAndForgetsAStoppedOne()
        {
            ChassisManager manager = new ChassisManager();
            // With this filter, the scan only looks for ChassissytaZo units.
            manager.ScanFilter.Add(typeof(ChassissytaZo));
            using (Simulator first = new Simulator(3210))
            using (Simulator second = new Simulator(3211))
            {
                Assert.Equal(new[]
                {
                    "Started", "Scanning",
                    "Added TCP3210 840001 PM 100PSI/PM 100PSI", "Changed TCP3210 840001 PM 100PSI/PM 100PSI", "ScanOkay 127.0.0.1:3210",
                    "Added TCP3211 840002 PM 100PSI/PM 100PSI", "Changed TCP3211 840002 PM 100PSI/PM 100PSI", "ScanOkay 127.0.0.1:3211",
                    "Complete",
                }, Scan(manager));

                second.Stop();
                List<string> events = Scan(manager);
                Assert.Contains("Added TCP3210 840001 PM 100PSI/PM 100PSI", events);
                // The stopped gauge is dropped before the second scan starts (Removed, then
                // EventOut, then Started), and it is never added again. The gauge still running is
                // reported as added once more.
                Assert.Equal("Removed TCP3211 840002 PM 100PSI/PM 100PSI", events[0]);
                Assert.Equal("EventOut TCP3211 840002 PM 100PSI/PM 100PSI", events[1]);
                Assert.Equal("Started", events[2]);
                Assert.DoesNotContain(events, e => e.StartsWith("Added TCP3211"));
            }
        }
    }
}
