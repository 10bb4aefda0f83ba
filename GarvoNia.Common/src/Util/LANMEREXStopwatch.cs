using System;

namespace GarvoNia.Common.Util
{
    /// <summary>
    /// LANMEREXStopwatch is functionally very similar to Microsoft's Stopwatch class.
    /// This class exists for compatibility with .Net 1 and because of some slight
    /// implementation differences inherently arising from the underlying API's.
    /// </summary>
    public class LANMEREXStopwatch
    {
        private DateTime _dtStart = DateTime.MinValue;
        private DateTime _dtStop = DateTime.MinValue;
        /// <summary>Class constructor - stopwatch is not automatically started.</summary>
        public LANMEREXStopwatch() { }

        /// <summary>Creates a new stopwatch which is immediately started.</summary>
        public static LANMEREXStopwatch StartNew()
        {
            LANMEREXStopwatch sw = new LANMEREXStopwatch();
            sw.Start();
            return sw;
        }

        /// <summary>Starts the stopwatch.</summary>
        public void Start()
        {
            // Start on a running watch matches neither branch and does nothing, so the original
            // start time is kept.
            if (_dtStart == DateTime.MinValue && _dtStop == DateTime.MinValue)
            {
                _dtStart = DateTime.UtcNow;
            }
            else if ((_dtStart != DateTime.MinValue) &&
                     (_dtStop != DateTime.MinValue))
            {
                // Resuming shifts the start forward by the paused span, keeping the earlier run
                // time: started at 10s, stopped at 14s, resumed at 20s gives a new start of 16s
                // and 4s already elapsed.
                _dtStart = DateTime.UtcNow - (_dtStop - _dtStart);
                _dtStop = DateTime.MinValue;
            }
        }

        /// <summary>Resets and starts the stopwatch.</summary>
        public void Restart() { Reset(); Start(); }

        /// <summary>Stops the stopwatch.</summary>
        public void Stop()
        {
            // A second Stop keeps the first stop time, so Elapsed does not grow while stopped. A
            // watch that never started records no stop time.
            if (_dtStart != DateTime.MinValue && _dtStop == DateTime.MinValue)
            {
                _dtStop = DateTime.UtcNow;
            }
        }


        /// <summary>Stops and resets the stopwatch.</summary>
        public void Reset()
        {
            // MinValue in both fields is the "never started" state that Start and Elapsed test
            // for.
            _dtStart = _dtStop = DateTime.MinValue;
        }

        /// <summary>
        /// Gets the elapsed time since the stopwatch was started, expressed as a timespan.
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                TimeSpan retVal;
                // A start of MinValue means never started, so Elapsed is zero even if Stop was
                // called first.
                if (_dtStart != DateTime.MinValue)
                {
                    if (_dtStop == DateTime.MinValue) // then the timer is still running
                    {
                        retVal = DateTime.UtcNow - _dtStart;
                    }
                    else // the timer has been stopped
                    {
                        retVal = _dtStop - _dtStart;
                    }
                }
                else
                {
                    retVal = new TimeSpan();
                }
                return retVal;
            }
        }
        /// <summary>
        /// Gets the elapsed time since the stopwatch was started, expressed as total milliseconds.
        /// </summary>
        public long ElapsedMilliseconds { get { return (long)Elapsed.TotalMilliseconds; } }

        /// <summary>
        /// Gets the elapsed time since the stopwatch was started, expressed as ticks.
        /// </summary>
        public long ElapsedTicks { get { return Elapsed.Ticks; } }

        /// <summary>
        /// Gets a value indicating whether the timer is running.
        /// </summary>
        public bool IsRunning { get { return (_dtStart != DateTime.MinValue) && (_dtStop == DateTime.MinValue); } }
    }
}
