// Stand-in for the sytaZo gauge: a chassis with lower, upper and BARO modules that keeps its
// settings, passwords and clock in memory and answers sytaZoProtocol requests from that state.
using System;
using System.Collections.Generic;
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
            info.AvailableScreens = AvailableScreens();
            foreach (SimulatedModule module in Modules)
                info.Modules.Add(module.Info());
            return info;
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
                        return Refuse(sytaZoProtocol.Status.BadArguments);
                    Resets++;
                    return OK(new byte[0]);
            }
            return Refuse(sytaZoProtocol.Status.UnknownCommand);
        }
    }
}
