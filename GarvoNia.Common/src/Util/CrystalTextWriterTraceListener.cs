/*
 * Writes trace output to a text file, shortens that file when the listener is created, and filters
 * message events by level. The constructor creates a TraceSwitch named after the listener. If the
 * file exceeds 1,000,000 bytes, the constructor keeps only about its last 500,000 bytes. The
 * message-only TraceEvent overload checks that switch. The plain-string Write and WriteLine
 * overloads prefix a timestamp when DateTime is among the TraceOutputOptions. The remaining
 * overrides forward to the base class unchanged.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace GarvoNia.Common.Util
{
    public class CrystalTextWriterTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// The field is static, so every instance shares one switch: each constructor replaces it,
        /// and the switch of the most recently created listener governs filtering for all of them.
        /// </summary>
        private static TraceSwitch _traceSwitch;

#region constructors

        public CrystalTextWriterTraceListener(string fileName, string name)
            : base(fileName, name)
        {
            // The switch takes the listener's name, so its level comes from the configured switch
            // of that same name.
            _traceSwitch = new TraceSwitch(name, "Switch in config file");

            //Open the file for read, truncate it to 500K, recreate the file and write the file back out.
            FileInfo fi = new FileInfo(fileName);
            if (fi.Exists && fi.Length > 1000000)
            {
                string tname = fileName + ".new";
                StreamWriter tw = new StreamWriter(tname);
                StreamReader sr = new StreamReader(fileName);

                // Seeks 500,000 bytes before the end and discards the partial line found there, so
                // the copy starts on a whole line; for a 1,200,000-byte file, copying begins after
                // the first line break following byte 700,000.
                sr.BaseStream.Seek(-500000, SeekOrigin.End);
                sr.ReadLine();
                while (!sr.EndOfStream)
                {
                    tw.WriteLine(sr.ReadLine());
                }
                sr.Close();
                tw.Flush();
                tw.Close();
                
                // The original is renamed aside before the trimmed copy takes its name, because
                // File.Move fails if the destination already exists; the aside copy is then
                // deleted.
                File.Move(fileName, fileName + ".save");
                File.Move(tname, fileName);
                File.Delete(fileName + ".save");

            }
        }
#endregion
        private void WriteDateTime ()
        {
            // Milliseconds use D2, which pads to at least two digits: 5 prints as 05 and 123 as
            // 123, so the stamp's width varies; the trailing space separates the stamp from the
            // message.
            if ((TraceOutputOptions & TraceOptions.DateTime) != 0)
            {
                DateTime t = DateTime.Now;
                base.Write (String.Format("{0:D4}{1:D2}{2:D2}-{3:D2}:{4:D2}:{5:D2}.{6:D2} ", t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond));
            }
        }

        public override void TraceData (TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            base.TraceData (eventCache, source, eventType, id, data);
        }

        public override void TraceData (TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            base.TraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            base.TraceEvent(eventCache, source, eventType, id);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            base.TraceEvent(eventCache, source, eventType, id, format, args);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Critical and Error share the TraceError check; any other type, such as Start or
            // Stop, is written whenever the switch level is not Off.
            switch (eventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    if (_traceSwitch.TraceError)
                    {
                        base.TraceEvent(eventCache, source, eventType, id, message);
                    }
                    break;
                case TraceEventType.Warning:
                    if (_traceSwitch.TraceWarning)
                    {
                        base.TraceEvent(eventCache, source, eventType, id, message);
                    }
                    break;
                case TraceEventType.Verbose:
                    if (_traceSwitch.TraceVerbose)
                    {
                        base.TraceEvent(eventCache, source, eventType, id, message);
                    }
                    break;
                case TraceEventType.Information:
                    if (_traceSwitch.TraceInfo)
                    {
                        base.TraceEvent(eventCache, source, eventType, id, message);
                    }
                    break;
                default:
                    if (_traceSwitch.Level != TraceLevel.Off)
                    {
                        base.TraceEvent(eventCache, source, eventType, id, message);
                    }
                    break;
            }
        }

        public override void Write(Object o)
        {
            base.Write(o);
        }

        public override void Write(Object o, String category)
        {
            base.Write(o, category);
        }

        public override void Write(String message)
        {
            WriteDateTime();
            base.Write(message);
        }

        public override void Write(String message, String category)
        {
            base.Write(message, category);
        }

        public override void WriteLine(Object o)
        {
            base.WriteLine(o);
        }

        public override void WriteLine(Object o, String category)
        {
            base.WriteLine(o, category);
        }

        public override void WriteLine(String message)
        {
            // Only the plain-string Write and WriteLine add a timestamp; the overloads that take a
            // category do not.
            WriteDateTime();
            base.WriteLine(message);
        }

        public override void WriteLine(String message, String category)
        {
            base.WriteLine(message, category);
        }
    }
}
