/*
 * Writes a plain-text run log to a new file named after the run's start time. Dashed banners mark
 * open and start, and sensor lines are prefixed with elapsed time since the run began.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace GarvoNia.Common.Util
{
    public class RunLogWriter
    {
        private StreamWriter _runLog = null;
        private DateTime _dtStartRun;

        public RunLogWriter(string strPath)
        {
            _dtStartRun = DateTime.Now;
            // The file goes in the folder strPath.
            _runLog = new StreamWriter(Path.Combine(strPath, @"Run_" + _dtStartRun.ToString("yyyy-MM-dd-HH-mm-ss") + ".rl1"), false);
            // Every write goes straight to the file, so the log stays current if the process
            // stops.
            _runLog.AutoFlush = true;
            // Elapsed times are measured from here; Start prints this same time, not the moment
            // Start is called.
            _dtStartRun = DateTime.Now;
            WriteChar('-', 79);
            WriteDateTime(_dtStartRun, false);
            _runLog.WriteLine(" - OPEN");
            WriteChar('-', 79);
        }

        public void Start()
        {
            WriteChar('-', 79);
            WriteDateTime(_dtStartRun, false);
            _runLog.WriteLine(" - START");
            WriteChar('-', 79);
        }

        public void Close()
        {
            _runLog.Flush();
            _runLog.Close();
            _runLog = null;
        }

        public void WriteChar(char c, int repeat)
        {
            WriteChar(c, repeat, true);
        }

        public void WriteChar(char c, int repeat, bool addNewline)
        {
            string str = string.Empty;
            // Builds a line of repeat copies of c; a repeat of 0 or less writes nothing but still
            // ends the line by default.
            for (int i = 0; i < repeat; i++)
                str += c;
            _runLog.Write(str);
            if (addNewline)
                _runLog.WriteLine();
        }

        private void WriteElapsed()
        {
            WriteElapsed(false);
        }
        private void WriteElapsed(bool addNewline)
        {
            try
            {
                TimeSpan curElapsedTime = DateTime.Now - _dtStartRun;
                // Example: an elapsed 1 h 2 min 3.045 s prints "01:02:03.045"; whole days are not
                // shown, so the hours wrap after 24.
                string str = string.Format("{0}:{1}:{2}{3}", curElapsedTime.Hours.ToString("00"), curElapsedTime.Minutes.ToString("00"), curElapsedTime.Seconds.ToString("00"), (curElapsedTime.Milliseconds / 1000.0).ToString(".000"));
                _runLog.Write(str);
                if (addNewline)
                    _runLog.WriteLine();
            }
            catch (FormatException )
            {
            }
        }

        public void WriteDateTime(DateTime dateTime, bool addNewline)
        {
            // Day, upper-case month abbreviation, four-digit year, then "@" and the 24-hour time.
            string str = dateTime.ToString("ddMMMyyyy@HH:mm:ss").ToUpper();
            _runLog.Write(str);
            if (addNewline)
                _runLog.WriteLine();
        }

        public void WriteSensor(byte unitNum, byte sensorNum)
        {
            WriteElapsed();
            _runLog.WriteLine(string.Format("  U{0:D2}:S{1:D2}", unitNum, sensorNum));
        }

        public void WriteSensor(byte unitNum, byte sensorNum, uint readingCounts, uint tCounts, float reading, byte precision)
        {
            WriteElapsed();
            // Example: reading 1.5 with precision 2 gives "1.50"; line ends "U03:S12 Pr=… Tr=…
            // Pd=1.50" after the elapsed time.
            string readingStr = reading.ToString("f" + precision);
            _runLog.WriteLine( string.Format( "  U{0:D2}:S{1:D2} Pr={2} Tr={3} Pd={4}", unitNum, sensorNum, readingCounts, tCounts, readingStr));
        }
    }
}
