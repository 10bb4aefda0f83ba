using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Common.Communication;
using GarvoNia.Common.Util;

namespace GarvoNia.Chassis
{
    /// <summary>
    /// Recorded runs and recording. While MonitorChassis is on, each monitoring round asks the
    /// unit for its recording status and run count, then downloads run headers and samples a
    /// chunk at a time, raising UploadEvent; the Run* accessors only read what has arrived.
    /// </summary>
    public partial class ChassissytaZo
    {
        /// <summary>
        /// What a recorded channel measures. The graph and the exports name the switch, average
        /// and differential channels differently: each pair is one kind.
        /// </summary>
        public enum SensorType
        {
            OnOff = 0,
            LinearVDCAverage = 1,
            LinearVDCDifferential = 2,
            BarometricPressure = 3,
            ACCEL = 4,
            GLD_1001 = 5,
            GLD_2000 = 6,
            GLD_500 = 7,
            Temperature = 8,
            BOOL = OnOff,
            Average = LinearVDCAverage,
            Differential = LinearVDCDifferential,
        }

        /// <summary>
        /// The unit's answer to a recording request or status query.
        /// </summary>
        [Flags]
        public enum RecordRequestResult
        {
            Unknown = 1,
            IsRecording = 2,
            IsRecordingAvailableToDo = 4,
            MemoryFull = 8,
            LowBattery = 16,
            IsErasingInProgress = 32,
            IsCompleteOperationalMode = 64,
            IsPreparingRecording = 128,
        }

        public class UploadRunsEvent : EventArgs
        {
            public enum UploadStatus
            {
                Started,
                Downloading,
                Completed,
            }

            public UploadRunsEvent(UploadStatus status, int value)
            {
                Status = status;
                Value = value;
            }

            public UploadStatus Status { get; private set; }

            /// <summary>
            /// The run whose data arrived, for Downloading.
            /// </summary>
            public int Value { get; private set; }
        }

        public delegate void UploadRunsEventHandler(object sender, UploadRunsEvent e);

        /// <summary>
        /// Raised on the monitoring thread.
        /// </summary>
        public event UploadRunsEventHandler UploadEvent;

        private const int kChunkPoints = 256;
        private const int kChunksPerRound = 16;

        /// <summary>
        /// One run as far as it has been downloaded.
        /// </summary>
        private class Run
        {
            public sytaZoProtocol.RunInfo Header;
            public bool HeaderStale;
            public bool Enabled = true;
            public List<List<float>> Samples = new List<List<float>>();
        }

        private readonly List<Run> _runs = new List<Run>();
        private bool _isRecording;
        private bool _isScreenLocked;
        private int _freeMemory = -1;
        private volatile bool _suspendDownloads;
        private volatile bool _downloadPending;
        private bool _downloading;

        private void ResetRuns(sytaZoProtocol.UnitInfo info)
        {
            lock (_sync)
            {
                _runs.Clear();
                _downloading = false;
                _freeMemory = info.FreeMemory;
            }
        }

        #region Status and recording

        public bool IsRecording
        {
            get { return _isRecording; }
        }

        public bool IsScreenLocked
        {
            get { return _isScreenLocked; }
        }

        public int NumRuns
        {
            get
            {
                lock (_sync)
                    return _runs.Count;
            }
        }

        /// <summary>
        /// Takes a Status reply: the recording state, the runs on the unit and the free memory.
        /// </summary>
        private RecordRequestResult ApplyStatus(byte[] status)
        {
            sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(status);
            RecordRequestResult flags = (RecordRequestResult)reader.Int();
            int runs = reader.Int();
            bool locked = reader.Bool();
            int free = reader.Int();
            bool recording = flags.HasFlag(RecordRequestResult.IsRecording);
            bool changed;
            lock (_sync)
            {
                changed = recording != _isRecording;
                _isRecording = recording;
                _isScreenLocked = locked;
                _freeMemory = free;
                if (_runs.Count > runs)
                    _runs.RemoveRange(runs, _runs.Count - runs);
                while (_runs.Count < runs)
                    _runs.Add(new Run());
                // The run being recorded keeps growing.
                if (recording && runs > 0)
                    _runs[runs - 1].HeaderStale = true;
            }
            if (changed)
                OnPropertyChanged("IsRecording");
            return flags;
        }

        private RecordRequestResult RecordingRequest(sytaZoProtocol.Command command, byte[] arguments)
        {
            try
            {
                RecordRequestResult result = RecordingFlags(Request(command, kSlotChassis, arguments));
                ApplyStatus(Request(sytaZoProtocol.Command.Status, kSlotChassis, new byte[0]));
                return result;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} {1}: {2}", _portName, command, ex.Message));
                return RecordRequestResult.Unknown;
            }
        }

        private static RecordRequestResult RecordingFlags(byte[] reply)
        {
            return (RecordRequestResult)new sytaZoProtocol.Reader(reply).Int();
        }

        /// <summary>
        /// Whether the unit records and can start or stop; Unknown when it cannot be asked.
        /// </summary>
        public RecordRequestResult GetRecordingStatus()
        {
            try
            {
                return ApplyStatus(Request(sytaZoProtocol.Command.Status, kSlotChassis, new byte[0]));
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} recording status: {1}", _portName, ex.Message));
                return RecordRequestResult.Unknown;
            }
        }

        /// <summary>
        /// Starts a run tagged runTag (null for none); IsRecordingAvailableToDo when accepted.
        /// </summary>
        public RecordRequestResult StartRecording(string runTag)
        {
            return RecordingRequest(sytaZoProtocol.Command.StartRecording, new sytaZoProtocol.Writer().String(runTag).ToArray());
        }

        public RecordRequestResult StopRecording()
        {
            return RecordingRequest(sytaZoProtocol.Command.StopRecording, new byte[0]);
        }

        /// <summary>
        /// The longest run that fits in the unit's free memory with these screens at the current
        /// logging interval, as format fills it; notAvailableText when nothing fits and "" when the
        /// free memory is not known.
        /// </summary>
        public string CalculateRecordingTime(List<ScreenID> screens, string recordingTimeFormat, string notAvailableText)
        {
            int free;
            lock (_sync)
                free = _freeMemory;
            if (free < 0)
                return string.Empty;
            long points = free / (4L * sytaZoProtocol.RecordedChannelCount(ToNumbers(screens)));
            if (points == 0)
                return notAvailableText;
            TimeSpan time = TimeSpan.FromTicks(points * LoggingInterval.Ticks);
            string text = time.Days > 0 ? string.Format("{0}d {1:hh\\:mm\\:ss}", time.Days, time) : time.ToString("hh\\:mm\\:ss");
            return string.Format(recordingTimeFormat, text);
        }

        #endregion

        #region Downloading

        /// <summary>
        /// One monitoring round: the status, then a share of the downloads. False when the unit
        /// did not answer.
        /// </summary>
        private bool Poll(CommBase port)
        {
            try
            {
                ApplyStatus(sytaZoProtocol.Request(port, sytaZoProtocol.Command.Status, kSlotChassis));
                if (!_suspendDownloads)
                    DownloadRuns(port);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0} monitor: {1}", _portName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// True pauses the background download, false resumes it.
        /// </summary>
        public bool SuspendDownloads
        {
            set { _suspendDownloads = value; }
        }

        public void RunDownloadEnable(int run, bool enable)
        {
            lock (_sync)
                _runs[run].Enabled = enable;
        }

        private bool NeedsData(Run run)
        {
            if (!run.Enabled)
                return false;
            if (run.Header == null || run.HeaderStale)
                return true;
            return run.Samples.Exists(s => s.Count < run.Header.TotalPoints);
        }

        /// <summary>
        /// Fetches up to kChunksPerRound pieces of what is missing; UploadEvent tells Started when
        /// there is something to fetch, Downloading for each run that got data and Completed once
        /// all is in.
        /// </summary>
        private void DownloadRuns(CommBase port)
        {
            List<int> todo = new List<int>();
            bool started = false;
            bool completed = false;
            lock (_sync)
            {
                for (int i = 0; i < _runs.Count; i++)
                    if (NeedsData(_runs[i]))
                        todo.Add(i);
                if (todo.Count == 0 && _downloading)
                    completed = true;
                else if (todo.Count > 0 && !_downloading)
                    started = true;
                _downloading = todo.Count > 0;
            }
            _downloadPending = todo.Count > 0;
            if (started)
                OnUploadEvent(UploadRunsEvent.UploadStatus.Started, 0);
            if (completed)
                OnUploadEvent(UploadRunsEvent.UploadStatus.Completed, 0);

            int budget = kChunksPerRound;
            foreach (int run in todo)
            {
                if (budget <= 0 || _suspendDownloads)
                    break;
                Run data;
                lock (_sync)
                {
                    if (run >= _runs.Count)
                        break;
                    data = _runs[run];
                }
                if (data.Header == null || data.HeaderStale)
                {
                    sytaZoProtocol.RunInfo header = sytaZoProtocol.RunInfo.Read(sytaZoProtocol.Request(port, sytaZoProtocol.Command.RunHeader, kSlotChassis,
                        new sytaZoProtocol.Writer().Int(run).ToArray()));
                    lock (_sync)
                    {
                        data.Header = header;
                        data.HeaderStale = false;
                        while (data.Samples.Count < header.Channels.Count)
                            data.Samples.Add(new List<float>());
                    }
                    budget--;
                }
                for (int channel = 0; channel < data.Samples.Count && budget > 0; channel++)
                {
                    int have;
                    lock (_sync)
                        have = data.Samples[channel].Count;
                    int count = Math.Min(kChunkPoints, data.Header.TotalPoints - have);
                    if (count <= 0)
                        continue;
                    sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(sytaZoProtocol.Request(port, sytaZoProtocol.Command.RunData, kSlotChassis,
                        new sytaZoProtocol.Writer().Int(run).Int(channel).Int(have).Int(count).ToArray()));
                    int n = reader.Int();
                    float[] samples = new float[n];
                    for (int i = 0; i < n; i++)
                        samples[i] = reader.Float();
                    lock (_sync)
                    {
                        if (data.Samples[channel].Count == have)
                            data.Samples[channel].AddRange(samples);
                    }
                    budget--;
                }
                OnUploadEvent(UploadRunsEvent.UploadStatus.Downloading, run);
            }
        }

        private void OnUploadEvent(UploadRunsEvent.UploadStatus status, int run)
        {
            UploadRunsEventHandler handler = UploadEvent;
            if (handler != null)
                handler(this, new UploadRunsEvent(status, run));
        }

        #endregion

        #region Run accessors

        private sytaZoProtocol.RunInfo Header(int run)
        {
            lock (_sync)
                return _runs[run].Header;
        }

        private sytaZoProtocol.ChannelInfo Channel(int run, int channel)
        {
            return Header(run).Channels[channel];
        }

        /// <summary>
        /// DateTime.MaxValue until the run's header has arrived.
        /// </summary>
        public DateTime RunStartTime(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            return header == null ? DateTime.MaxValue : Helpers.ToDateTime(header.StartTime);
        }

        public string RunTag(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            return header == null ? string.Empty : header.Tag;
        }

        /// <summary>
        /// The time between two samples of the run, in milliseconds.
        /// </summary>
        public int RunSampleFrequency(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            return header == null ? 0 : header.PeriodMs;
        }

        public int RunNumTotalPoints(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            return header == null ? 0 : header.TotalPoints;
        }

        /// <summary>
        /// The samples of each channel downloaded so far.
        /// </summary>
        public int RunNumDownloadedPoints(int run)
        {
            lock (_sync)
            {
                Run data = _runs[run];
                int points = data.Header == null || data.Samples.Count == 0 ? 0 : int.MaxValue;
                foreach (List<float> samples in data.Samples)
                    points = Math.Min(points, samples.Count);
                return points;
            }
        }

        public string RunDuration(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            if (header == null)
                return string.Empty;
            TimeSpan duration = TimeSpan.FromMilliseconds((double)header.TotalPoints * header.PeriodMs);
            return TimeSpan.FromSeconds(Math.Round(duration.TotalSeconds)).ToString();
        }

        /// <summary>
        /// The channels of the run: 0 the lower module, 1 the upper, then the computed and BARO
        /// channels.
        /// </summary>
        public int RunNumModules(int run)
        {
            sytaZoProtocol.RunInfo header = Header(run);
            return header == null ? 0 : header.Channels.Count;
        }

        public SensorType RunModuleType(int run, int module)
        {
            return (SensorType)Channel(run, module).SensorType;
        }

        /// <summary>
        /// 1 lower, 2 upper, 3 BARO; 0 for a channel of both modules.
        /// </summary>
        public int RunModulePosition(int run, int module)
        {
            return Channel(run, module).Position;
        }

        public string RunModuleModel(int run, int module)
        {
            return Channel(run, module).Model;
        }

        public string RunModuleSerialNumber(int run, int module)
        {
            return Channel(run, module).SerialNumber;
        }

        public string RunModuleFirmwareVersion(int run, int module)
        {
            return Channel(run, module).FirmwareVersion;
        }

        public string RunModuleMessageStore(int run, int module)
        {
            return Channel(run, module).MessageStore;
        }

        public DateTime RunModuleCalDue(int run, int module)
        {
            return Channel(run, module).CalDue;
        }

        public float RunModuleUserspan(int run, int module)
        {
            return Channel(run, module).UserSpan;
        }

        /// <summary>
        /// In the channel's base unit.
        /// </summary>
        public float RunModuleUseroffset(int run, int module)
        {
            return Channel(run, module).UserOffset;
        }

        /// <summary>
        /// A copy of the channel's samples downloaded so far, in its base unit.
        /// </summary>
        public List<float> RunSamples(int run, int module)
        {
            lock (_sync)
                return new List<float>(_runs[run].Samples[module]);
        }

        public Unit RunBaseUnit(int run, int module)
        {
            return new Unit((Unit.Units)Channel(run, module).BaseUnit);
        }

        /// <summary>
        /// The unit the channel was shown in on the unit; one of RunAvailableUnits.
        /// </summary>
        public Unit RunDefaultUnit(int run, int module)
        {
            return new Unit((Unit.Units)Channel(run, module).DefaultUnit);
        }

        public Unit RunExportUnit(int run, int module)
        {
            return RunDefaultUnit(run, module);
        }

        public List<Unit> RunAvailableUnits(int run, int module)
        {
            return new List<Unit>(Array.ConvertAll(Channel(run, module).AvailableUnits, u => new Unit((Unit.Units)u)));
        }

        /// <summary>
        /// Decimal places of the channel in unit (its base unit when null): the channel's
        /// resolution expressed in that unit.
        /// </summary>
        public int RunModulePrecision(int run, int module, Unit unit)
        {
            sytaZoProtocol.ChannelInfo channel = Channel(run, module);
            if (unit is UserUnit)
                return ((UserUnit)unit).Resolution;
            double resolution = channel.Resolution;
            if (unit != null && unit.UnitType == Unit.TYPE.Pressure)
                resolution = Unit.Convert(resolution, (Unit.Units)channel.BaseUnit, unit.Value);
            return Helpers.CalculatePrecision(resolution, 5);
        }

        /// <summary>
        /// The zero a differential channel subtracts, in its base unit.
        /// </summary>
        public float RunTare(int run, int module)
        {
            return Channel(run, module).Tare;
        }

        /// <summary>
        /// The mean of an average channel over the run, in its base unit.
        /// </summary>
        public float RunAverage(int run, int module)
        {
            return Channel(run, module).Average;
        }

        #endregion
    }
}
