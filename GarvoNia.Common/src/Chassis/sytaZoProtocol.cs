using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GarvoNia.Common;
using GarvoNia.Common.Communication;

namespace GarvoNia.Chassis.Common
{
    /// <summary>
    /// The sytaZo wire protocol, shared by the chassis layer and the simulated gauge.
    ///
    /// A request is [command][slot][arguments...], a reply is [status][data...]. Both travel as
    /// binary frames: 0x10 in the payload is doubled, a run of equal bytes may be sent as
    /// 0x10 0x01 count value, and 0x10 0x03 ends the frame. Slot 0 is the chassis, 1 the lower,
    /// 2 the upper and 3 the BARO module. Settings are addressed by Prop and carry a typed value.
    /// Numbers are little-endian; strings are UTF-8 with a 16-bit length; times are the local
    /// wall-clock time in seconds since 1970.
    /// </summary>
    public static class sytaZoProtocol
    {
        public const byte Escape = 0x10;
        public const byte Terminator = 0x03;
        public const byte RunLength = 0x01;

        /// <summary>
        /// Default TCP port of a simulated gauge; ChassisManager scans it and the next three.
        /// </summary>
        public const int SimulatorPort = 3210;

        /// <summary>
        /// A firmware image holds this text followed by "productId,major,minor" and a zero byte.
        /// </summary>
        public const string FirmwareInfoMarker = "GNFWINFO";

        public enum Command : byte
        {
            Identify = 0x01,        // -> UnitInfo
            Ping = 0x02,            // -> state byte; wakes a sleeping unit
            ReadSettings = 0x03,    // slot -> count, (Prop, value)...
            WriteSetting = 0x04,    // slot, Prop, value
            SetTime = 0x05,         // int time
            ShowMessage = 0x06,     // string title, string text
            Reset = 0x07,
            Text = 0x08,            // string: a raw ASCII command such as "RESET!"
            Reading = 0x09,         // slot, byte quantity -> float value, byte quantity or Unit.Units
            Status = 0x0A,          // -> int RecordRequestResult flags, int runs, bool screen locked, int free memory
            RunHeader = 0x0B,       // int run -> RunInfo
            RunData = 0x0C,         // int run, int channel, int first, int count -> int n, n floats
            StartRecording = 0x0D,  // string run tag -> int RecordRequestResult flags
            StopRecording = 0x0E,   // -> int RecordRequestResult flags
            FirmwareErase = 0x0F,   // slot, int image length: the target's firmware is gone until reset
            FirmwareWrite = 0x10,   // slot, int offset, bytes
            FirmwareSave = 0x11,    // slot: keep the target's calibration data over the update
            FirmwareReset = 0x12,   // slot: restart the target from its image -> int major, int minor
            Bootload = 0x13,        // the unit enters its ROM boot loader and stops answering
        }

        public enum Status : byte
        {
            OK = 0,
            Failed = 1,
            UnknownCommand = 2,
            BadArguments = 3,
        }

        /// <summary>
        /// The condition a unit reports for itself.
        /// </summary>
        public enum UnitState : byte
        {
            Ready = 0,
            BadFirmware = 1,
            GaugeOff = 2,
            Locked = 3,
            Menu = 4,
        }

        #region Framing

        /// <summary>
        /// Escapes payload and appends the terminator. With runLength, runs of four or more equal
        /// bytes are sent as escape, 0x01, count, value; the escape byte itself and a count equal
        /// to it are never used there, so a receiver's frame search cannot be misled.
        /// </summary>
        public static byte[] Frame(byte[] payload, bool runLength)
        {
            List<byte> frame = new List<byte>(payload.Length + 8);
            int i = 0;
            while (i < payload.Length)
            {
                byte value = payload[i];
                int run = 1;
                while (runLength && value != Escape && run < 255 && i + run < payload.Length && payload[i + run] == value)
                    run++;
                if (run == Escape)
                    run--;
                if (run >= 4)
                {
                    frame.Add(Escape);
                    frame.Add(RunLength);
                    frame.Add((byte)run);
                    frame.Add(value);
                    i += run;
                    continue;
                }
                if (value == Escape)
                    frame.Add(Escape);
                frame.Add(value);
                i++;
            }
            frame.Add(Escape);
            frame.Add(Terminator);
            return frame.ToArray();
        }

        /// <summary>
        /// Takes the first complete frame off the front of buffer: its unescaped payload and the
        /// number of bytes it used. False while the terminator has not arrived.
        /// </summary>
        public static bool TryUnframe(byte[] buffer, out byte[] payload, out int consumed)
        {
            List<byte> bytes = new List<byte>();
            payload = null;
            consumed = 0;
            int i = 0;
            while (i < buffer.Length)
            {
                if (buffer[i] != Escape)
                {
                    bytes.Add(buffer[i++]);
                    continue;
                }
                if (i + 1 >= buffer.Length)
                    return false;
                byte code = buffer[i + 1];
                if (code == Terminator)
                {
                    payload = bytes.ToArray();
                    consumed = i + 2;
                    return true;
                }
                if (code == RunLength)
                {
                    if (i + 3 >= buffer.Length)
                        return false;
                    for (int n = 0; n < buffer[i + 2]; n++)
                        bytes.Add(buffer[i + 3]);
                    i += 4;
                    continue;
                }
                if (code == Escape)
                    bytes.Add(Escape);
                i += 2;
            }
            return false;
        }

        #endregion

        #region Requests

        /// <summary>
        /// Sends one request on an open port and returns the reply's data. Throws TimeoutException
        /// when the unit does not answer and sytaZoProtocolException when it refuses.
        /// </summary>
        public static byte[] Request(CommBase port, Command command, byte slot, byte[] arguments)
        {
            byte[] request = new byte[2 + arguments.Length];
            request[0] = (byte)command;
            request[1] = slot;
            Array.Copy(arguments, 0, request, 2, arguments.Length);

            byte[] reply;
            if (!port.BeginTransaction())
                throw new TimeoutException(string.Format("{0} is busy", port.PortName));
            try
            {
                port.Flush();
                port.WriteBytes(Frame(request, false));
                reply = port.ReadBIN(Escape, Terminator);
            }
            finally
            {
                port.EndTransaction();
            }

            if (reply == null || reply.Length == 0)
                throw new TimeoutException(string.Format("{0} did not answer {1}", port.PortName, command));
            if (reply[0] != (byte)Status.OK)
                throw new sytaZoProtocolException(command, (Status)reply[0]);
            byte[] data = new byte[reply.Length - 1];
            Array.Copy(reply, 1, data, 0, data.Length);
            return data;
        }

        public static byte[] Request(CommBase port, Command command, byte slot)
        {
            return Request(port, command, slot, new byte[0]);
        }

        /// <summary>
        /// A reply frame's payload: the status followed by the data.
        /// </summary>
        public static byte[] Reply(Status status, byte[] data)
        {
            byte[] reply = new byte[1 + data.Length];
            reply[0] = (byte)status;
            Array.Copy(data, 0, reply, 1, data.Length);
            return reply;
        }

        #endregion

        #region Values

        /// <summary>
        /// Builds request arguments and reply data.
        /// </summary>
        public class Writer
        {
            readonly MemoryStream _stream = new MemoryStream();
            readonly BinaryWriter _writer;

            public Writer()
            {
                _writer = new BinaryWriter(_stream, Encoding.UTF8);
            }

            public Writer Byte(byte value) { _writer.Write(value); return this; }
            public Writer Bool(bool value) { _writer.Write(value); return this; }
            public Writer Int(int value) { _writer.Write(value); return this; }
            public Writer UInt(uint value) { _writer.Write(value); return this; }
            public Writer Float(float value) { _writer.Write(value); return this; }
            public Writer Long(long value) { _writer.Write(value); return this; }

            public Writer String(string value)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
                _writer.Write((ushort)bytes.Length);
                _writer.Write(bytes);
                return this;
            }

            public Writer Bytes(byte[] value)
            {
                _writer.Write(value.Length);
                _writer.Write(value);
                return this;
            }

            /// <summary>
            /// A setting's value with a type tag, so either side can read it back as it was.
            /// </summary>
            public Writer Value(object value)
            {
                if (value is int) { Byte((byte)'i').Int((int)value); }
                else if (value is uint) { Byte((byte)'u').UInt((uint)value); }
                else if (value is float) { Byte((byte)'f').Float((float)value); }
                else if (value is double) { Byte((byte)'f').Float((float)(double)value); }
                else if (value is bool) { Byte((byte)'b').Bool((bool)value); }
                else if (value is string) { Byte((byte)'s').String((string)value); }
                else if (value is TimeSpan) { Byte((byte)'t').Long(((TimeSpan)value).Ticks); }
                else if (value is DateTime) { Byte((byte)'d').Long(((DateTime)value).Ticks); }
                else if (value is int[])
                {
                    int[] list = (int[])value;
                    Byte((byte)'n').Int(list.Length);
                    foreach (int item in list)
                        Int(item);
                }
                else if (value is string[])
                {
                    string[] list = (string[])value;
                    Byte((byte)'a').Int(list.Length);
                    foreach (string item in list)
                        String(item);
                }
                else
                    throw new ArgumentException(string.Format("No wire form for {0}", value == null ? "null" : value.GetType().Name));
                return this;
            }

            public byte[] ToArray()
            {
                _writer.Flush();
                return _stream.ToArray();
            }
        }

        /// <summary>
        /// Reads what a Writer wrote, in the same order.
        /// </summary>
        public class Reader
        {
            readonly BinaryReader _reader;

            public Reader(byte[] data)
            {
                _reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            }

            public bool AtEnd
            {
                get { return _reader.BaseStream.Position >= _reader.BaseStream.Length; }
            }

            public byte Byte() { return _reader.ReadByte(); }
            public bool Bool() { return _reader.ReadBoolean(); }
            public int Int() { return _reader.ReadInt32(); }
            public uint UInt() { return _reader.ReadUInt32(); }
            public float Float() { return _reader.ReadSingle(); }
            public long Long() { return _reader.ReadInt64(); }

            public string String()
            {
                int length = _reader.ReadUInt16();
                return Encoding.UTF8.GetString(_reader.ReadBytes(length));
            }

            public byte[] Bytes()
            {
                return _reader.ReadBytes(_reader.ReadInt32());
            }

            public object Value()
            {
                char tag = (char)Byte();
                switch (tag)
                {
                    case 'i': return Int();
                    case 'u': return UInt();
                    case 'f': return Float();
                    case 'b': return Bool();
                    case 's': return String();
                    case 't': return new TimeSpan(Long());
                    case 'd': return new DateTime(Long());
                    case 'n':
                        {
                            int[] list = new int[Int()];
                            for (int i = 0; i < list.Length; i++)
                                list[i] = Int();
                            return list;
                        }
                    case 'a':
                        {
                            string[] list = new string[Int()];
                            for (int i = 0; i < list.Length; i++)
                                list[i] = String();
                            return list;
                        }
                }
                throw new InvalidDataException(string.Format("Unknown value tag {0}", tag));
            }
        }

        #endregion

        #region Identity

        /// <summary>
        /// One module as the Identify reply describes it.
        /// </summary>
        public class ModuleInfo
        {
            public byte Slot;
            public int Type;            // Module.ModuleTypes
            public int ProductId;       // ProductIDs
            public string Model = string.Empty;
            public string SerialNumber = string.Empty;
            public int FirmwareMajor;
            public int FirmwareMinor;
            public string FirmwareVersion = string.Empty;
            public bool FirmwareCorrupt;
            public bool Enabled;
            public float FullScale;     // PSI, pressure modules only

            public void Write(Writer w)
            {
                w.Byte(Slot).Int(Type).Int(ProductId).String(Model).String(SerialNumber)
                    .Int(FirmwareMajor).Int(FirmwareMinor).String(FirmwareVersion).Bool(FirmwareCorrupt).Bool(Enabled).Float(FullScale);
            }

            public static ModuleInfo Read(Reader r)
            {
                ModuleInfo m = new ModuleInfo();
                m.Slot = r.Byte();
                m.Type = r.Int();
                m.ProductId = r.Int();
                m.Model = r.String();
                m.SerialNumber = r.String();
                m.FirmwareMajor = r.Int();
                m.FirmwareMinor = r.Int();
                m.FirmwareVersion = r.String();
                m.FirmwareCorrupt = r.Bool();
                m.Enabled = r.Bool();
                m.FullScale = r.Float();
                return m;
            }
        }

        /// <summary>
        /// The Identify reply: the unit's identity, condition and modules.
        /// </summary>
        public class UnitInfo
        {
            public UnitState State;
            public string Model = string.Empty;
            public string SerialNumber = string.Empty;
            public int ProductId;
            public int FirmwareMajor;
            public int FirmwareMinor;
            public string FirmwareVersion = string.Empty;
            public int CPLDVersion;
            public int FreeMemory;      // bytes left for recording
            public int[] AvailableScreens = new int[0];
            public List<ModuleInfo> Modules = new List<ModuleInfo>();

            public byte[] ToArray()
            {
                Writer w = new Writer();
                w.Byte((byte)State).String(Model).String(SerialNumber).Int(ProductId).Int(FirmwareMajor).Int(FirmwareMinor)
                    .String(FirmwareVersion).Int(CPLDVersion).Int(FreeMemory).Value(AvailableScreens).Byte((byte)Modules.Count);
                foreach (ModuleInfo m in Modules)
                    m.Write(w);
                return w.ToArray();
            }

            public static UnitInfo Read(byte[] data)
            {
                Reader r = new Reader(data);
                UnitInfo u = new UnitInfo();
                u.State = (UnitState)r.Byte();
                u.Model = r.String();
                u.SerialNumber = r.String();
                u.ProductId = r.Int();
                u.FirmwareMajor = r.Int();
                u.FirmwareMinor = r.Int();
                u.FirmwareVersion = r.String();
                u.CPLDVersion = r.Int();
                u.FreeMemory = r.Int();
                u.AvailableScreens = (int[])r.Value();
                int count = r.Byte();
                for (int i = 0; i < count; i++)
                    u.Modules.Add(ModuleInfo.Read(r));
                return u;
            }
        }

        #endregion

        #region Runs

        /// <summary>
        /// The channels a run records with these screens enabled: the lower and the upper module,
        /// the differential, an average of each module and the BARO module, each when its screen
        /// is on. Every channel takes four bytes a sample.
        /// </summary>
        public static int RecordedChannelCount(int[] screens)
        {
            int count = 2;
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.Differential) >= 0)
                count++;
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.Average) >= 0)
                count += 2;
            if (Array.IndexOf(screens, (int)ChassissytaZo.ScreenID.BARO) >= 0)
                count++;
            return count;
        }

        /// <summary>
        /// One recorded channel as the run header describes it. Values are in BaseUnit.
        /// </summary>
        public class ChannelInfo
        {
            public int SensorType;      // ChassissytaZo.SensorType
            public int Position;        // 1 lower, 2 upper, 3 BARO, 0 both
            public string Model = string.Empty;
            public string SerialNumber = string.Empty;
            public string FirmwareVersion = string.Empty;
            public string MessageStore = string.Empty;
            public DateTime CalDue;
            public float UserSpan = 1f;
            public float UserOffset;
            public int BaseUnit;        // Unit.Units
            public int DefaultUnit;
            public int[] AvailableUnits = new int[0];
            public float Resolution;    // smallest step in BaseUnit
            public float Tare;
            public float Average;

            public void Write(Writer w)
            {
                w.Int(SensorType).Int(Position).String(Model).String(SerialNumber).String(FirmwareVersion).String(MessageStore)
                    .Long(CalDue.Ticks).Float(UserSpan).Float(UserOffset).Int(BaseUnit).Int(DefaultUnit).Value(AvailableUnits)
                    .Float(Resolution).Float(Tare).Float(Average);
            }

            public static ChannelInfo Read(Reader r)
            {
                ChannelInfo c = new ChannelInfo();
                c.SensorType = r.Int();
                c.Position = r.Int();
                c.Model = r.String();
                c.SerialNumber = r.String();
                c.FirmwareVersion = r.String();
                c.MessageStore = r.String();
                c.CalDue = new DateTime(r.Long());
                c.UserSpan = r.Float();
                c.UserOffset = r.Float();
                c.BaseUnit = r.Int();
                c.DefaultUnit = r.Int();
                c.AvailableUnits = (int[])r.Value();
                c.Resolution = r.Float();
                c.Tare = r.Float();
                c.Average = r.Float();
                return c;
            }
        }

        /// <summary>
        /// The RunHeader reply.
        /// </summary>
        public class RunInfo
        {
            public int StartTime;       // local time, seconds since 1970
            public string Tag = string.Empty;
            public int PeriodMs;
            public int TotalPoints;
            public List<ChannelInfo> Channels = new List<ChannelInfo>();

            public byte[] ToArray()
            {
                Writer w = new Writer();
                w.Int(StartTime).String(Tag).Int(PeriodMs).Int(TotalPoints).Byte((byte)Channels.Count);
                foreach (ChannelInfo c in Channels)
                    c.Write(w);
                return w.ToArray();
            }

            public static RunInfo Read(byte[] data)
            {
                Reader r = new Reader(data);
                RunInfo run = new RunInfo();
                run.StartTime = r.Int();
                run.Tag = r.String();
                run.PeriodMs = r.Int();
                run.TotalPoints = r.Int();
                int count = r.Byte();
                for (int i = 0; i < count; i++)
                    run.Channels.Add(ChannelInfo.Read(r));
                return run;
            }
        }

        #endregion
    }

    /// <summary>
    /// The unit answered a request with a failure status.
    /// </summary>
    public class sytaZoProtocolException : IOException
    {
        public sytaZoProtocolException(sytaZoProtocol.Command command, sytaZoProtocol.Status status)
            : base(string.Format("{0} refused: {1}", command, status))
        {
            Status = status;
        }

        public sytaZoProtocol.Status Status { get; private set; }
    }
}
