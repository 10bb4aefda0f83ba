/*
 * Downloads the simulator's runs once and checks what the data viewer builds from them: progress
 * rows, tags filled into export templates, CSV and XLS files, and sample time formats.
 * DownloadedRuns is a class fixture, so all tests share one connected chassis whose runs have
 * finished uploading. Exported values are compared with the simulator's recorded samples,
 * converted with Unit.Convert. The progress row tests also read the static list of rows still
 * being polled. Tests that need WPF types use WpfFact or WpfTheory and are skipped where the WPF
 * assembly cannot be loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.sytaZo.DataViewerPlugin;
using GarvoNia.sytaZo.DataViewerPlugin.Export;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using GraphModule = GarvoNia.sytaZo.DataViewerPlugin.DownloadChassisRunsForm.GraphModule;

namespace GarvoNia.Tests
{
    /// <summary>
    /// The simulator's runs, downloaded once through the chassis layer for all the export tests.
    /// </summary>
    public sealed class DownloadedRuns : IDisposable
    {
        /// <summary>
        /// The simulator is kept so tests can compare exports with the samples it recorded.
        /// </summary>
        internal readonly Simulator Sim = new Simulator();
        public readonly ChassissytaZo Chassis;

        public DownloadedRuns()
        {
            // Run 2's differential (channel 2) and lower average (channel 3) were shown in kPa on
            // the unit, and the differential was tared at 1.5 PSI.
            Sim.Chassis.Runs[2].Channels[2].DefaultUnit = (int)Unit.Units.kPa;
            Sim.Chassis.Runs[2].Channels[2].Tare = 1.5f;
            Sim.Chassis.Runs[2].Channels[3].DefaultUnit = (int)Unit.Units.kPa;
            // The run settings above are changed before connecting, so the download picks them up.
            Chassis = Sim.Connect();
            ManualResetEvent completed = new ManualResetEvent(false);
            // The handler is attached before monitoring starts, so the completion event cannot be
            // missed.
            Chassis.UploadEvent += (s, e) =>
            {
                if (e.Status == ChassissytaZo.UploadRunsEvent.UploadStatus.Completed)
                    completed.Set();
            };
            // Monitoring brings in the uploads. The constructor waits up to 20 seconds for
            // completion and fails otherwise.
            Chassis.MonitorChassis = true;
            Assert.True(completed.WaitOne(20000));
        }

        public void Dispose()
        {
            // Monitoring is turned off before the simulator is disposed, the reverse of the
            // constructor's order.
            Chassis.MonitorChassis = false;
            Sim.Dispose();
        }
    }

    /// <summary>
    /// Mono has no WPF and so cannot load DownloadChassisRunsForm, whose RecordDialog and
    /// ExportWaitDialog fields are WPF windows, nor CrystalControl's App, where the update download
    /// finds its folders. The tests that need those types run only where WPF is.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            // Type.GetType returns null rather than throwing when the assembly-qualified name
            // cannot be resolved. A non-null Skip makes xUnit skip the test.
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "Needs WPF, which Mono lacks";
        }
    }

    public sealed class WpfTheoryAttribute : TheoryAttribute
    {
        public WpfTheoryAttribute()
        {
            // The theory borrows the check from a new WpfFactAttribute, so both attributes skip
            // under the same condition.
            Skip = new WpfFactAttribute().Skip;
        }
    }

    public class DataViewerExportTests : IClassFixture<DownloadedRuns>
    {
        // The run "Calibration check": 1500 points 100 ms apart. The lower module (channel 0)
        // goes on the left in mbar, the differential (channel 2) on the right in its PSI.
        const int Run = 2;
        static readonly GraphModule Lower = new GraphModule(GraphModule.Module.Lower, "", 1, 0);
        static readonly GraphModule Differential = new GraphModule(GraphModule.Module.Differential, "", 0, 2);
        static readonly Unit Mbar = new Unit(Unit.Units.mbar);
        static readonly Unit Psi = new Unit(Unit.Units.PSI);

        readonly DownloadedRuns _runs;

        public DataViewerExportTests(DownloadedRuns runs)
        {
            _runs = runs;
        }

        T Export<T>(DataTimeFormat.DataFormat format, string path) where T : ExportBase
        {
            ChassissytaZo chassis = _runs.Chassis;
            // Every export subclass is built through Activator with the same fifteen arguments, so
            // T needs a public constructor that takes them. The lower module and mbar go on the
            // left and the differential and PSI on the right, with the chosen time format and the
            // run's start time.
            T export = (T)Activator.CreateInstance(typeof(T), Run, chassis, Lower, Differential, null, Mbar, Psi, null,
                true, true, false, new DataTimeFormat(format), chassis.RunStartTime(Run), null, null);
            // The destination is set after construction, and Export writes there.
            export.DestinationFullPath = path;
            return export;
        }

        /// <summary>
        /// A sample as the simulator recorded it, in unit.
        /// </summary>
        double Sample(int channel, int point, Unit unit)
        {
            // The simulator holds samples in PSI, so each is converted from Psi into the requested
            // unit. For example, Sample(0, 10, Mbar) is point 11 of the lower module in mbar.
            return Unit.Convert(_runs.Sim.Chassis.Runs[Run].Samples[channel][point], Psi, unit);
        }

        [Fact]
        public void RunRowNamesTheRunAndReportsItsDownload()
        {
            ChassissytaZo chassis = _runs.Chassis;
            using (DataViewerRunProgress row = new DataViewerRunProgress(chassis, Run))
            {
                // The row's check text is the run's tag.
                Assert.Equal("Calibration check", row.CheckText);
                // Simulator.WaitFor polls until the row reports its download complete.
                Assert.True(Simulator.WaitFor(() => row.Complete));
                // The progress text starts with the run's start time as day-month-year and ends
                // with the number of points downloaded, all 1500.
                Assert.Equal("Run Create Time: " + chassis.RunStartTime(Run).ToString("dd-MMM-yy HH:mm:ss") + "  Downloaded 1500 points from chassis", row.ProgressText);
            }
        }

        static List<DataViewerRunProgress> PolledRows()
        {
            // Reads the private static _controls list of rows still being polled, so tests can
            // check that a removed row has left it.
            return (List<DataViewerRunProgress>)typeof(DataViewerRunProgress).GetField("_controls", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void ARowDisposedThroughTheInterfaceGoesAndTheOthersKeepBeingPolled()
        {
            // Run 0 keeps this row apart from the Run rows that other tests create.
            DataViewerRunProgress disposed = new DataViewerRunProgress(_runs.Chassis, 0);
            Assert.True(Simulator.WaitFor(() => disposed.Complete));
            ((IDisposable)disposed).Dispose();
            Assert.True(disposed.IsDisposed);
            Assert.DoesNotContain(disposed, PolledRows());

            // A new row still completes after the removal, so polling carries on for the other
            // rows.
            using (DataViewerRunProgress row = new DataViewerRunProgress(_runs.Chassis, Run))
                Assert.True(Simulator.WaitFor(() => row.Complete));
        }

        [Fact]
        public void ARowWhoseChassisDisconnectsGoesAndTheOthersKeepBeingPolled()
        {
            // A second simulator gives a chassis that can be dropped without disturbing the shared
            // fixture.
            using (Simulator other = new Simulator(3211))
            {
                ChassissytaZo lostChassis = other.Connect();
                lostChassis.MonitorChassis = true;
                // Monitoring must bring in at least one run before a row for run 0 is made.
                Assert.True(Simulator.WaitFor(() => lostChassis.NumRuns > 0));
                Panel runsPanel = new Panel();
                DataViewerRunProgress lost = new DataViewerRunProgress(lostChassis, 0);
                // The row is parented to a panel so the test can see it removed from its parent
                // when the chassis disconnects.
                runsPanel.Controls.Add(lost);
                Assert.True(Simulator.WaitFor(() => lost.Complete));
                lostChassis.MonitorChassis = false;
                lostChassis.Disconnect();
                Assert.Null(lost.Parent);
                Assert.DoesNotContain(lost, PolledRows());
            }

            using (DataViewerRunProgress row = new DataViewerRunProgress(_runs.Chassis, Run))
                Assert.True(Simulator.WaitFor(() => row.Complete));
        }

        [Fact]
        public void InfoOnlyTareAndAverageAreShownInTheModulesDefaultUnit()
        {
            // Traces on the differential and the average channel bring those channels in as
            // info-only modules, whose tare and average are shown in their default unit, kPa.
            ChassissytaZo chassis = _runs.Chassis;
            // Both scales are set to PSI, so the kPa values in the tags can only come from the
            // channels' default unit.
            ExportBase export = new ExportBase(Run, chassis, new GraphModule(GraphModule.Module.Lower, "", 1, 2), new GraphModule(GraphModule.Module.Lower, "", 1, 3),
                null, Psi, Psi, null, true, true, false, new DataTimeFormat(DataTimeFormat.DataFormat.ElapsedRunTimeMin), chassis.RunStartTime(Run), null, null);
            // The tags are built directly, with no export to a file, so this plain Fact needs no
            // WPF.
            export.BuildTags();

            Unit kPa = new Unit(Unit.Units.kPa);
            // The 1.5 PSI tare set in the fixture shows as about 10.34 kPa, checked to 0.01.
            Assert.Equal(Unit.Convert(1.5, Psi, kPa), double.Parse((string)export.DictTags["[LowerModuleTare]"].Value), 0.01);
            // The average is compared with chassis.RunAverage for channel 3, converted the same
            // way.
            Assert.Equal(Unit.Convert(chassis.RunAverage(Run, 3), Psi, kPa), double.Parse((string)export.DictTags["[LowerModuleAverage]"].Value), 0.01);
        }

        [WpfFact]
        public void CsvExportFillsTheTemplateAndWritesEverySampleInTheChosenUnits()
        {
            // Path.GetTempFileName creates an empty file, which the export writes to and the
            // finally block deletes.
            string path = Path.GetTempFileName();
            try
            {
                Export<ExportCSV>(DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds, path).Export();
                string[] lines = File.ReadAllLines(path);

                // Each filled tag line is the tag name, a comma and the value. Some values are
                // quoted and some are not.
                Assert.Contains("ChassisSerialNumber," + _runs.Sim.Chassis.SerialNumber, lines);
                Assert.Contains("RunTag,\"Calibration check\"", lines);
                Assert.Contains("RunStartTime," + _runs.Chassis.RunStartTime(Run).ToString("dd-MMM-yy HH:mm:ss"), lines);
                Assert.Contains("LoggingInterval,\"0.1\"", lines);
                Assert.Contains("LeftScaleUnits,\"" + Mbar + "\"", lines);
                Assert.Contains(string.Format("RightScaleSerialNumber,{0} / {1}", _runs.Sim.Chassis.Modules[0].SerialNumber, _runs.Sim.Chassis.Modules[1].SerialNumber), lines);
                // The BARO was not exported: its lines are gone with every other unfilled tag.
                Assert.DoesNotContain(lines, line => line.Contains("[") || line.StartsWith("BAROExport"));

                // One sample line per point follows this heading line.
                int heading = Array.IndexOf(lines, "Point#,Time,LeftScaleReading,RightScaleReading");
                Assert.Equal(1500, lines.Length - heading - 1);
                // Line heading + 11 is point 11, sample index 10, which is 10 × 100 ms = 1.0 s
                // into the run. The left value has two decimals in mbar and the right value three
                // in PSI.
                Assert.Equal(string.Format("11,1.0,\"{0:f2}\",\"{1:f3}\"", Sample(0, 10, Mbar), Sample(2, 10, Psi)), lines[heading + 11]);
                // The last point, 1500, is 1499 × 0.1 = 149.9 s in.
                Assert.StartsWith("1500,149.9,", lines[lines.Length - 1]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [WpfFact]
        public void XlsExportWritesTheRunIntoTheShippedTemplatesDataSheet()
        {
            string path = Path.GetTempFileName() + ".xls";
            try
            {
                ExportXLS export = Export<ExportXLS>(DataTimeFormat.DataFormat.ElapsedRunTimeMin, path);
                // The export fills the template shipped in a Templates folder beside the test
                // binaries.
                export.TemplateFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "sytaZoDataView.xlt");
                export.Export();

                HSSFWorkbook book;
                using (FileStream file = File.OpenRead(path))
                    book = new HSSFWorkbook(file);
                ISheet data = book.GetSheet("Data");
                // Every cell of every existing row of the Data sheet is flattened into one array,
                // so labels can be found anywhere on the sheet.
                ICell[] cells = Enumerable.Range(0, data.LastRowNum + 1).Select(data.GetRow).Where(r => r != null).SelectMany(r => r.Cells).ToArray();
                // labelled finds the one string cell holding a label and fails if there is none or
                // more than one. right steps n columns to the right on the same row.
                Func<string, ICell> labelled = label => cells.Single(c => c.CellType == CellType.String && c.StringCellValue == label);
                Func<ICell, int, ICell> right = (c, n) => data.GetRow(c.RowIndex).GetCell(c.ColumnIndex + n);

                Assert.Equal(_runs.Sim.Chassis.SerialNumber, right(labelled("Chassis serial number"), 1).StringCellValue);
                Assert.Equal("Calibration check", right(labelled("Run tag"), 1).StringCellValue);
                Assert.Equal("0.1", right(labelled("Logging interval (s)"), 1).StringCellValue);
                // Both data type rows, of the left scale and of the lower module behind it.
                Assert.All(cells.Where(c => c.CellType == CellType.String && c.StringCellValue == "Data type"), c => Assert.Equal("Lwr", right(c, 1).StringCellValue));
                // No bracketed placeholder is left in any string cell.
                Assert.DoesNotContain(cells, c => c.CellType == CellType.String && c.StringCellValue.Contains("["));

                // The samples start under the heading: point number, time in minutes, left, right.
                ICell heading = labelled("Point#");
                // The row 11 below the heading is point 11, 1.0 s in, written as 1.0 / 60 = 0.0167
                // min rounded to 0.017.
                IRow row = data.GetRow(heading.RowIndex + 11);
                Assert.Equal(11, row.GetCell(0).NumericCellValue);
                Assert.Equal(0.017, row.GetCell(1).NumericCellValue);
                Assert.Equal(Math.Round(Sample(0, 10, Mbar), 2), row.GetCell(2).NumericCellValue);
                Assert.Equal(Math.Round(Sample(2, 10, Psi), 3), row.GetCell(3).NumericCellValue);
                // Point 1500 is on the last row, and no row follows it.
                Assert.Equal(1500, data.GetRow(heading.RowIndex + 1500).GetCell(0).NumericCellValue);
                Assert.Null(data.GetRow(heading.RowIndex + 1501));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [WpfTheory]
        [InlineData(DataTimeFormat.DataFormat.ElapsedRunTimeMilliseconds, "93784.5")]
        [InlineData(DataTimeFormat.DataFormat.ElapsedRunTimeMin, "1563.075")]
        [InlineData(DataTimeFormat.DataFormat.ElapsedRunTimeHour, "26.05125")]
        [InlineData(DataTimeFormat.DataFormat.ElapsedRunTimeDayHourMinuteSecond, "1d 02:03:04.5")]
        [InlineData(DataTimeFormat.DataFormat.DateTimeDayMonth, "06-03-24 16:03:04.5")]
        [InlineData(DataTimeFormat.DataFormat.DateTimeMonthDay, "03-06-24 16:03:04.5")]
        public void EachTimeFormatShowsASampleTime(DataTimeFormat.DataFormat format, string expected)
        {
            // The sample falls 1 day 2 h 3 min 4.5 s after the start, which is 86400 + 7200 + 180
            // + 4.5 = 93784.5 s. That is 1563.075 min or 26.05125 h. The two date formats differ
            // only in the order of day and month.
            DateTime start = new DateTime(2024, 3, 5, 14, 0, 0);
            DateTime sample = start + new TimeSpan(1, 2, 3, 4, 500);
            // FormatRunDataTime is a static member of DownloadChassisRunsForm, which is why this
            // theory needs WPF.
            Assert.Equal(expected, DownloadChassisRunsForm.FormatRunDataTime(new DataTimeFormat(format), sample, start));
        }
    }
}
