using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;

namespace GarvoNia.Common.Util
{
    /// <summary>
    /// This is a helper class which will allow for logging information in a background thread
    /// in order to reduce the load on the main application thread(s).
    /// </summary>
    public class EventLogger
    {
        #region public interface
        /// <summary>
        /// The only public/static interface to this class, used to log/add events to
        /// the log queue.
        /// </summary>
        /// <param name="source">The source application for the event log.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="type">The type of log entry.</param>
        /// <param name="id">The ID of the event being logged.</param>
        /// <param name="category">The category of event being logged.</param>
        public static void LogEvent(string source, string message, EventLogEntryType type, int id, Int16 category)
        {
            // The constructor stores itself in _logger, so the new instance is not assigned here.
            // Two threads arriving at once can each create a logger and worker; the last one
            // stored wins.
            if (_logger == null)
                new EventLogger(source);
            if (_logger != null)
                _logger.LogEvent(message, type, id, category);
        }
        /// <summary>
        /// Stops the logging thread.
        /// </summary>
        public static void Stop()
        {
            if (_logger != null)
            {
                // This only requests cancellation; the worker notices it after the current write
                // or within the 5-second wait.
                _logger._worker.CancelAsync();
            }
        }
        #endregion

        #region internals
        private class EventLogParams
        {
            private string _message;
            private EventLogEntryType _type;
            private int _id;
            private Int16 _category;
            public string Message { get { return _message; } set { _message = value; } }
            public EventLogEntryType Type { get { return _type; } set { _type = value; } }
            public int ID { get { return _id; } set { _id = value; } }
            public Int16 Category { get { return _category; } set { _category = value; } }
            public EventLogParams() 
            {
                _message = string.Empty;
                _type = EventLogEntryType.Error;
                _id = 0;
                _category = 0;
            }
            public EventLogParams(string message, EventLogEntryType type, int id, Int16 category)
            {
                _message = message;
                _type = type;
                _id = id;
                _category = category;
            }
        }

        private static EventLogger _logger = null;
        private BackgroundWorker _worker = new BackgroundWorker();
        private Queue<EventLogParams> _eventsToLog = new Queue<EventLogParams>();
        private Queue<EventLogParams> _freeParams = new Queue<EventLogParams>();
        private ManualResetEventSlim _logEventsAvailable = new ManualResetEventSlim(false);
        private EventLog _eventLog = new System.Diagnostics.EventLog();

        private EventLogger(string eventLogSource)
        {
            // Set first so the static entry point sees the instance.
            _logger = this;
            _eventLog.Source = eventLogSource;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.RunWorkerAsync();
        }
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            EventLogParams item;
            try
            {
                while (true)
                {
                    // The 5-second timeout lets the loop notice a cancellation request even when
                    // nothing is being logged.
                    if (_logEventsAvailable.Wait(5000))
                    {
                        // Reset happens before the queue is drained, so a Set from a producer
                        // during the drain is not lost and wakes the next pass.
                        _logEventsAvailable.Reset();
                        // The queue lock is held across each WriteEntry, so callers block while
                        // entries are written.
                        lock (_eventsToLog)
                        {
                            while (_eventsToLog.Count > 0)
                            {
                                item = _eventsToLog.Dequeue();
                                // An entry that cannot be written is reported, and the worker
                                // goes on with the next one.
                                try
                                {
                                    _eventLog.WriteEntry(item.Message, item.Type, item.ID, item.Category);
                                }
                                catch (Exception except)
                                {
                                    Trace.TraceError(except.Message);
                                }
                                // Used entries go back to the free queue so later calls reuse them
                                // instead of allocating.
                                lock (_freeParams)
                                {
                                    _freeParams.Enqueue(item);
                                }
                                // Cancellation is checked after each write, so entries still
                                // queued at that point are dropped.
                                if (e.Cancel || _worker.CancellationPending)
                                    throw new OperationCanceledException();
                            }
                        }
                    }
                    else
                    {
                        if (e.Cancel || _worker.CancellationPending)
                            break;
                    }
                }
                // Leaving the loop means cancellation was requested; it goes through the same
                // catch as the mid-drain exit.
                throw new OperationCanceledException();
            }
            catch (OperationCanceledException)
            {
                /*do nothing - gets out of try block and completes normally.*/
            }
            catch (Exception)
            {
            }
        }
        private void LogEvent(string message, EventLogEntryType type, int id, Int16 category)
        {
            EventLogParams item;
            lock (_freeParams)
            {
                if (_freeParams.Count > 0)
                {
                    // Only the worker returns items to the free queue, after writing them, so an
                    // item taken here is no longer in the log queue.
                    item = _freeParams.Dequeue();
                }
                else
                {
                    item = new EventLogParams();
                }
            }
            item.Message = message;
            item.Type = type;
            item.ID = id;
            item.Category = category;
            lock (_eventsToLog)
            {
                _eventsToLog.Enqueue(item);
            }
            // Signalled outside the lock; the worker also drains anything queued since its last
            // reset.
            _logEventsAvailable.Set();
        }
        #endregion
    }
}
