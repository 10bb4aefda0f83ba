// Stand-in for the sytaZo gauge: a chassis with lower, upper and BARO modules that keeps its
// settings, passwords, clock, recorded runs and firmware images in memory and answers
// sytaZoProtocol requests from that state. It starts with a few runs whose samples follow a rule,
// records new ones from its modules at the logging interval, and takes its firmware versions from
// the images written to it.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using GarvoNia.Chassis;
using GarvoNia.Chassis.Common;
using GarvoNia.Common;
using GarvoNia.Common.Util;
using GarvoNia.Modules;

namespace GarvoNia.Simulator
{
    public class SimulatedChassis
    {
        private readonly object _sync = new object();

        /// <summary>
        /// Bytes of recording memory; every sample of a channel takes four.
        /// </summary>
        public const int MemorySize = 2 * 1024 * 1024;

        private Timer _recordTimer;

        /// <summary>
        /// A unit whose serial number follows from its port, so units on different ports differ.
        /// </summary>
        public SimulatedChassis(int port)
            : this(port, GarvoNia.Modules.Module.ModuleTypes.PressureModule, GarvoNia.Modules.Module.ModuleTypes.PressureModule)
        {
        }

        public SimulatedChassis(int port, GarvoNia.Modules.Module.ModuleTypes lower, GarvoNia.Modules.Module.ModuleTypes upper)
        {
            int unit = port - sytaZoProtocol.SimulatorPort;
            State = sytaZoProtocol.UnitState.Ready;
            Model = "NV";
            SerialNumber = (840001 + unit).ToString();
            FirmwareMajor = 14;
            FirmwareMinor = 2;
            CPLDVersion = 6;
            Modules = new SimulatedModule[]
            {
                new SimulatedModule(1, lower, (861001 + unit).ToString()),
                new SimulatedModule(2, upper, (862001 + unit).ToString()),
                new SimulatedModule(3, GarvoNia.Modules.Module.ModuleTypes.BARO, (863001 + unit).ToString()),
            };

            Settings[Prop.MessageStore] = string.Empty;
            Settings[Prop.AdminPassword] = 0u;
            Settings[Prop.ScreenLockPassword] = 0u;
            Settings[Prop.AutoshutoffTimeout] = TimeSpan.FromMinutes(30);
            Settings[Prop.BacklightTimeout] = TimeSpan.FromMinutes(2);
            Settings[Prop.LoggingInterval] = TimeSpan.FromSeconds(1);
            Settings[Prop.ScreensEnabled] = AvailableScreens();
            Settings[Prop.ScreenOrder] = AvailableScreens();
            Settings[Prop.ShowScreenNumber] = false;
            Settings[Prop.ShowCustomStartupScreen] = false;
            Settings[Prop.RunTagsEnabled] = false;
            Settings[Prop.RunTagListEnabled] = false;
            Settings[Prop.RunTagList] = new string[] { "Test A", "Test B", "", "", "", "", "", "", "", "" };

            Runs = new List<SimulatedRun>();
            DateTime now = DateTime.Now;
            AddRun(now.AddDays(-2), "Leak test", 1000, 120);
            AddRun(now.AddDays(-1), string.Empty, 500, 600);
            AddRun(now.AddHours(-2), "Calibration check", 100, 1500);
        }

        /// <summary>
        /// A finished run of points samples: the lower module follows a sine, the upper a cosine
        /// and the BARO module drifts slowly.
        /// </summary>
        private void AddRun(DateTime start, string tag, int periodMs, int points)
        {
            SimulatedRun run = new SimulatedRun(start, tag, periodMs, RunChannels());
            for (int i = 0; i < points; i++)
                run.Record(Sample(Modules[0], 50 + 10 * Math.Sin(i / 8.0), i), Sample(Modules[1], 40 + 10 * Math.Cos(i / 8.0), i),
                    (float)(14.6959 + 0.01 * Math.Sin(i / 50.0)));
            Runs.Add(run);
        }

        private static float Sample(SimulatedModule module, double pressure, int i)
        {
            switch (module.Type)
            {
                case GarvoNia.Modules.Module.ModuleTypes.RTDModule:
                    return (float)(20 + pressure / 10);
                case GarvoNia.Modules.Module.ModuleTypes.MA20TCModule:
                case GarvoNia.Modules.Module.ModuleTypes.TCModule:
                    return (i / 20) % 2;
            }
            return (float)pressure;
        }

        public sytaZoProtocol.UnitState State { get; set; }
        public string Model { get; private set; }
        public string SerialNumber { get; private set; }
        public int FirmwareMajor { get; set; }
        public int FirmwareMinor { get; set; }
        public int CPLDVersion { get; private set; }

        /// <summary>
        /// Slots 1 (lower), 2 (upper) and 3 (BARO).
        /// </summary>
        public SimulatedModule[] Modules { get; private set; }

        /// <summary>
        /// The chassis' settings as the unit stores them.
        /// </summary>
        public readonly Dictionary<Prop, object> Settings = new Dictionary<Prop, object>();

        /// <summary>
        /// The unit's clock runs this far from the computer's.
        /// </summary>
        public TimeSpan ClockOffset { get; private set; }

        /// <summary>
        /// The firmware image last written to each target (0 the chassis, else a slot).
        /// </summary>
        public readonly Dictionary<int, byte[]> Images = new Dictionary<int, byte[]>();

        /// <summary>
        /// In its ROM boot loader the unit answers nothing but a "RESET!" text command.
        /// </summary>
        public bool InBootLoader { get; private set; }

        /// <summary>
        /// The recorded runs, oldest first.
        /// </summary>
        public List<SimulatedRun> Runs { get; private set; }

        public bool Recording
        {
            get { return _recordTimer != null; }
        }

        public int FreeMemory
        {
            get
            {
                long used = 0;
                foreach (SimulatedRun run in Runs)
                    used += 4L * run.Points * run.Channels.Count;
                return (int)Math.Max(0, MemorySize - used);
            }
        }

        public string MessageTitle { get; private set; }
        public string MessageText { get; private set; }
        public int Resets { get; private set; }

        public DateTime Now
        {
            get { return DateTime.Now + ClockOffset; }
        }

        public SimulatedModule Module(int slot)
        {
            return Array.Find(Modules, m => m.Slot == slot);
        }

        /// <summary>
        /// The screens the display can show with the modules fitted.
        /// </summary>
        public int[] AvailableScreens()
        {
            List<int> screens = new List<int>();
            screens.Add((int)ChassissytaZo.ScreenID.Upper);
            screens.Add((int)ChassissytaZo.ScreenID.Lower);
            screens.Add((int)ChassissytaZo.ScreenID.UpperAndLower);
            if (Module(1).Type == GarvoNia.Modules.Module.ModuleTypes.PressureModule && Module(2).Type == GarvoNia.Modules.Module.ModuleTypes.PressureModule)
            {
                screens.Add((int)ChassissytaZo.ScreenID.Differential);
                screens.Add((int)ChassissytaZo.ScreenID.Average);
            }
            if (Module(3).Type == GarvoNia.Modules.Module.ModuleTypes.BARO && Module(3).Enabled)
                screens.Add((int)ChassissytaZo.ScreenID.BARO);
            return screens.ToArray();
        }

        public sytaZoProtocol.UnitInfo Info()
        {
            sytaZoProtocol.UnitInfo info = new sytaZoProtocol.UnitInfo();
            info.State = State;
            info.Model = Model;
            info.SerialNumber = SerialNumber;
            info.ProductId = (int)ProductIDs.sytaZo;
            info.FirmwareMajor = FirmwareMajor;
            info.FirmwareMinor = FirmwareMinor;
            info.FirmwareVersion = string.Format("R08000{0}.{1:D2}", FirmwareMajor, FirmwareMinor);
            info.CPLDVersion = CPLDVersion;
            info.FreeMemory = FreeMemory;
            info.AvailableScreens = AvailableScreens();
            foreach (SimulatedModule module in Modules)
                info.Modules.Add(module.Info());
            return info;
        }

        /// <summary>
        /// The channels a new run records: the two modules, then those of the enabled screens.
        /// </summary>
        private List<sytaZoProtocol.ChannelInfo> RunChannels()
        {
            int[] screens = (int[])Settings[Prop.ScreensEnabled];
            List<sytaZoProtocol.ChannelInfo> channels = new List<sytaZoProtocol.ChannelInfo>();
            channels.Add(ModuleChannel(Modules[0], 1));
            channels.Add(ModuleChannel(Modules[1], 2));
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.Differential) >= 0)
            {
                sytaZoProtocol.ChannelInfo differential = ModuleChannel(Modules[0], 0);
                differential.SensorType = (int)ChassissytaZo.SensorType.Differential;
                channels.Add(differential);
            }
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.Average) >= 0)
            {
                for (int position = 1; position <= 2; position++)
                {
                    sytaZoProtocol.ChannelInfo average = ModuleChannel(Modules[position - 1], position);
                    average.SensorType = (int)ChassissytaZo.SensorType.Average;
                    channels.Add(average);
                }
            }
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.BARO) >= 0)
                channels.Add(ModuleChannel(Modules[2], 3));
            return channels;
        }

        private static sytaZoProtocol.ChannelInfo ModuleChannel(SimulatedModule module, int position)
        {
            sytaZoProtocol.ChannelInfo channel = new sytaZoProtocol.ChannelInfo();
            channel.Position = position;
            channel.Model = module.Model;
            channel.SerialNumber = module.SerialNumber;
            channel.FirmwareVersion = module.Info().FirmwareVersion;
            channel.MessageStore = (string)module.Settings[Prop.MessageStore];
            channel.CalDue = (DateTime)module.Settings[Prop.CalDueDate];
            Unit.Units[] units;
            switch (module.Type)
            {
                case GarvoNia.Modules.Module.ModuleTypes.RTDModule:
                    channel.SensorType = (int)ChassissytaZo.SensorType.Temperature;
                    channel.BaseUnit = (int)Unit.Units.C;
                    channel.Resolution = 0.01f;
                    units = new[] { Unit.Units.C, Unit.Units.F, Unit.Units.K };
                    break;
                case GarvoNia.Modules.Module.ModuleTypes.MA20TCModule:
                case GarvoNia.Modules.Module.ModuleTypes.TCModule:
                    channel.SensorType = (int)ChassissytaZo.SensorType.OnOff;
                    channel.BaseUnit = (int)Unit.Units.OnOff;
                    channel.Resolution = 1f;
                    units = new[] { Unit.Units.OnOff };
                    break;
                case GarvoNia.Modules.Module.ModuleTypes.BARO:
                    channel.SensorType = (int)ChassissytaZo.SensorType.BarometricPressure;
                    channel.BaseUnit = (int)Unit.Units.psia;
                    channel.Resolution = module.FullScale / 100000f;
                    units = new[] { Unit.Units.psia, Unit.Units.hPa, Unit.Units.mbar, Unit.Units.inHg, Unit.Units.mmHg, Unit.Units.kPa };
                    break;
                default:
                    channel.SensorType = (int)ChassissytaZo.SensorType.GLD_1001;
                    channel.BaseUnit = (int)Unit.Units.PSI;
                    channel.Resolution = module.FullScale / 100000f;
                    units = new[] { Unit.Units.PSI, Unit.Units.inH2O_4C, Unit.Units.kPa, Unit.Units.bar, Unit.Units.mbar, Unit.Units.inHg, Unit.Units.mmHg };
                    break;
            }
            object value;
            if (module.Settings.TryGetValue(Prop.UserSpan, out value))
                channel.UserSpan = (float)value;
            if (module.Settings.TryGetValue(Prop.UserOffset, out value))
                channel.UserOffset = (float)value;
            channel.AvailableUnits = Array.ConvertAll(units, u => (int)u);
            int unit = (int)module.Settings[Prop.DefaultUnit];
            channel.DefaultUnit = Array.IndexOf(channel.AvailableUnits, unit) >= 0 ? unit : channel.AvailableUnits[0];
            return channel;
        }

        /// <summary>
        /// A module's reading as its channel records it.
        /// </summary>
        private static float ChannelReading(SimulatedModule module)
        {
            byte unit;
            if (module.Type == GarvoNia.Modules.Module.ModuleTypes.MA20TCModule || module.Type == GarvoNia.Modules.Module.ModuleTypes.TCModule)
                return module.SwitchClosed ? 0f : 1f;
            return module.Read(0, out unit);
        }

        private ChassissytaZo.RecordRequestResult RecordingStatus()
        {
            if (Recording)
                return ChassissytaZo.RecordRequestResult.IsRecording | ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo;
            if (FreeMemory < 4 * sytaZoProtocol.RecordedChannelCount((int[])Settings[Prop.ScreensEnabled]))
                return ChassissytaZo.RecordRequestResult.MemoryFull;
            return ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo;
        }

        /// <summary>
        /// Starts a run recording the modules every logging interval.
        /// </summary>
        public ChassissytaZo.RecordRequestResult StartRecording(string tag)
        {
            lock (_sync)
            {
                ChassissytaZo.RecordRequestResult status = RecordingStatus();
                if (State != sytaZoProtocol.UnitState.Ready)
                    return ChassissytaZo.RecordRequestResult.Unknown;
                if (status != ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo)
                    return status & ~ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo;
                int period = (int)((TimeSpan)Settings[Prop.LoggingInterval]).TotalMilliseconds;
                SimulatedRun run = new SimulatedRun(Now, tag, period, RunChannels());
                Runs.Add(run);
                _recordTimer = new Timer(state => RecordSample(run), null, 0, period);
                return ChassissytaZo.RecordRequestResult.IsRecording | ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo;
            }
        }

        public ChassissytaZo.RecordRequestResult StopRecording()
        {
            lock (_sync)
            {
                if (!Recording)
                    return 0;
                _recordTimer.Dispose();
                _recordTimer = null;
                return ChassissytaZo.RecordRequestResult.IsRecordingAvailableToDo;
            }
        }

        private void RecordSample(SimulatedRun run)
        {
            lock (_sync)
            {
                if (!Recording || Runs[Runs.Count - 1] != run)
                    return;
                if (FreeMemory < 4 * run.Channels.Count)
                {
                    StopRecording();
                    return;
                }
                run.Record(ChannelReading(Modules[0]), ChannelReading(Modules[1]), ChannelReading(Modules[2]));
            }
        }

        /// <summary>
        /// Restarts a target from its image: it runs again when the image names the target's
        /// product, and reports the image's version.
        /// </summary>
        private bool ResetTarget(int slot)
        {
            byte[] image;
            if (!Images.TryGetValue(slot, out image))
                return false;
            string text = Encoding.ASCII.GetString(image);
            int marker = text.IndexOf(sytaZoProtocol.FirmwareInfoMarker, StringComparison.Ordinal);
            if (marker < 0)
                return false;
            int start = marker + sytaZoProtocol.FirmwareInfoMarker.Length;
            int end = text.IndexOf('\0', start);
            string[] fields = text.Substring(start, (end < 0 ? text.Length : end) - start).Split(',');
            int product, major, minor;
            if (fields.Length != 3 || !int.TryParse(fields[0], out product) || !int.TryParse(fields[1], out major) || !int.TryParse(fields[2], out minor))
                return false;
            if (slot == 0)
            {
                if (product != (int)ProductIDs.sytaZo)
                    return false;
                FirmwareMajor = major;
                FirmwareMinor = minor;
                State = sytaZoProtocol.UnitState.Ready;
                return true;
            }
            SimulatedModule module = Module(slot);
            ProductIDs expected = module.ProductId == ProductIDs.DEFAULT_MODULE_BARO ? ProductIDs.BARO : module.ProductId;
            if (product != (int)expected)
                return false;
            module.FirmwareMajor = major;
            module.FirmwareMinor = minor;
            module.FirmwareCorrupt = false;
            return true;
        }

        private Dictionary<Prop, object> SettingsOf(int slot)
        {
            if (slot == 0)
                return Settings;
            SimulatedModule module = Module(slot);
            return module != null && module.Type != GarvoNia.Modules.Module.ModuleTypes.Empty ? module.Settings : null;
        }

        private static byte[] OK(byte[] data)
        {
            return sytaZoProtocol.Reply(sytaZoProtocol.Status.OK, data);
        }

        private static byte[] Refuse(sytaZoProtocol.Status status)
        {
            return sytaZoProtocol.Reply(status, new byte[0]);
        }

        /// <summary>
        /// Answers one request payload with a reply payload.
        /// </summary>
        public byte[] Handle(byte[] request)
        {
            if (request.Length < 2)
                return Refuse(sytaZoProtocol.Status.BadArguments);
            sytaZoProtocol.Command command = (sytaZoProtocol.Command)request[0];
            if (InBootLoader && command != sytaZoProtocol.Command.Text)
                return null;
            int slot = request[1];
            byte[] arguments = new byte[request.Length - 2];
            Array.Copy(request, 2, arguments, 0, arguments.Length);
            sytaZoProtocol.Reader reader = new sytaZoProtocol.Reader(arguments);
            try
            {
                lock (_sync)
                    return Handle(command, slot, reader);
            }
            catch (Exception)
            {
                return Refuse(sytaZoProtocol.Status.BadArguments);
            }
        }

        private byte[] Handle(sytaZoProtocol.Command command, int slot, sytaZoProtocol.Reader reader)
        {
            sytaZoProtocol.Writer writer = new sytaZoProtocol.Writer();
            switch (command)
            {
                case sytaZoProtocol.Command.Identify:
                    return OK(Info().ToArray());

                case sytaZoProtocol.Command.Ping:
                    if (State == sytaZoProtocol.UnitState.GaugeOff)
                        State = sytaZoProtocol.UnitState.Ready;
                    return OK(writer.Byte((byte)State).ToArray());

                case sytaZoProtocol.Command.ReadSettings:
                    {
                        Dictionary<Prop, object> settings = SettingsOf(slot);
                        if (State != sytaZoProtocol.UnitState.Ready)
                            return Refuse(sytaZoProtocol.Status.Failed);
                        if (settings == null)
                            return Refuse(sytaZoProtocol.Status.BadArguments);
                        writer.Int(settings.Count);
                        foreach (KeyValuePair<Prop, object> setting in settings)
                            writer.Int((int)setting.Key).Value(setting.Value);
                        return OK(writer.ToArray());
                    }

                case sytaZoProtocol.Command.WriteSetting:
                    {
                        Dictionary<Prop, object> settings = SettingsOf(slot);
                        Prop prop = (Prop)reader.Int();
                        object value = reader.Value();
                        if (State != sytaZoProtocol.UnitState.Ready)
                            return Refuse(sytaZoProtocol.Status.Failed);
                        if (settings == null || !settings.ContainsKey(prop) || settings[prop].GetType() != value.GetType())
                            return Refuse(sytaZoProtocol.Status.BadArguments);
                        settings[prop] = value;
                        if (slot != 0 && prop == Prop.ModuleEnabled)
                            Module(slot).Enabled = (bool)value;
                        return OK(new byte[0]);
                    }

                case sytaZoProtocol.Command.Reading:
                    {
                        SimulatedModule module = Module(slot);
                        if (State != sytaZoProtocol.UnitState.Ready || module == null)
                            return Refuse(sytaZoProtocol.Status.BadArguments);
                        byte unit;
                        float value = module.Read(reader.Byte(), out unit);
                        return OK(writer.Float(value).Byte(unit).ToArray());
                    }

                case sytaZoProtocol.Command.Status:
                    return OK(writer.Int((int)RecordingStatus()).Int(Runs.Count).Bool((uint)Settings[Prop.ScreenLockPassword] != 0).Int(FreeMemory).ToArray());

                case sytaZoProtocol.Command.RunHeader:
                    return OK(Runs[reader.Int()].Header().ToArray());

                case sytaZoProtocol.Command.RunData:
                    {
                        SimulatedRun run = Runs[reader.Int()];
                        List<float> samples = run.Samples[reader.Int()];
                        int first = reader.Int();
                        int count = Math.Max(0, Math.Min(reader.Int(), run.Points - first));
                        writer.Int(count);
                        for (int i = 0; i < count; i++)
                            writer.Float(samples[first + i]);
                        return OK(writer.ToArray());
                    }

                case sytaZoProtocol.Command.StartRecording:
                    return OK(writer.Int((int)StartRecording(reader.String())).ToArray());

                case sytaZoProtocol.Command.StopRecording:
                    return OK(writer.Int((int)StopRecording()).ToArray());

                case sytaZoProtocol.Command.SetTime:
                    ClockOffset = Helpers.ToDateTime(reader.Int()) - DateTime.Now;
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.ShowMessage:
                    MessageTitle = reader.String();
                    MessageText = reader.String();
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.Reset:
                    Resets++;
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.Text:
                    if (reader.String() != "RESET!")
                        return InBootLoader ? null : Refuse(sytaZoProtocol.Status.BadArguments);
                    InBootLoader = false;
                    Resets++;
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.Bootload:
                    InBootLoader = true;
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.FirmwareErase:
                    if (slot != 0 && Module(slot) == null)
                        return Refuse(sytaZoProtocol.Status.BadArguments);
                    Images[slot] = new byte[reader.Int()];
                    for (int i = 0; i < Images[slot].Length; i++)
                        Images[slot][i] = 0xFF;
                    if (slot == 0)
                        State = sytaZoProtocol.UnitState.BadFirmware;
                    else
                        Module(slot).FirmwareCorrupt = true;
                    return OK(new byte[0]);

                case sytaZoProtocol.Command.FirmwareWrite:
                    {
                        int offset = reader.Int();
                        byte[] data = reader.Bytes();
                        Array.Copy(data, 0, Images[slot], offset, data.Length);
                        return OK(new byte[0]);
                    }

                case sytaZoProtocol.Command.FirmwareSave:
                    return Images.ContainsKey(slot) ? OK(new byte[0]) : Refuse(sytaZoProtocol.Status.Failed);

                case sytaZoProtocol.Command.FirmwareReset:
                    return ResetTarget(slot) ? OK(writer.Int(slot == 0 ? FirmwareMajor : Module(slot).FirmwareMajor).Int(slot == 0 ? FirmwareMinor : Module(slot).FirmwareMinor).ToArray())
                        : Refuse(sytaZoProtocol.Status.Failed);
            }
            return Refuse(sytaZoProtocol.Status.UnknownCommand);
        }
    }
}
