/*
 * Appends timestamped lines to a text file, filtered by a LogOptions level. LogOptionsConverter
 * maps configuration text to that level, and every public Error and Trace overload funnels into
 * the private Write, which checks the level, takes an instance lock and appends one line. All
 * failures, including bad format strings, are swallowed, so logging never throws to its caller.
 */
namespace ISVLookup
{
    using System;
    using System.IO;

    /// <summary>
    /// Order matters: Write compares these levels numerically, with None as 0, Errors as 1 and All
    /// as 2.
    /// </summary>
    public enum LogOptions { None, Errors, All }

    public class LogOptionsConverter
    {
        public static LogOptions Convert(string value)
        {
            if (value == null)
                return LogOptions.None;

            // Matching is case-insensitive, so "ERRORS" gives Errors, and unrecognised text falls
            // through to None.
            switch (value.ToLower())
            {
                case "all":
                    return LogOptions.All;

                case "errors":
                    return LogOptions.Errors;

                case "none":
                    return LogOptions.None;
            }
            return LogOptions.None;
        }
    }

    public class Log
    {
        private string _path;
        private LogOptions _mode;
        private object writeLock = new System.Object();


        /// <summary>
        /// Creates a new Log instance.
        /// </summary>
        public Log(string path, LogOptions mode)
        {
            _path = path;
            _mode = mode;
        }

        private void Write(LogOptions severity, string message)
        {
            if (_mode == LogOptions.None)
                return;

            // A message passes when its severity is not above the mode: in Errors mode an Error
            // (1) is written but a Trace (All, 2) is dropped.
            if (_mode < severity)
                return;

            // The lock is per instance, so only writes made through this same Log object are
            // serialised.
            lock (writeLock)
            {
                try
                {
                    // The file is opened for each call and created if absent; FileShare.Read lets
                    // others read it while the line is appended.
                    using (System.IO.FileStream fs = new System.IO.FileStream(_path, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read)) 
                    using(StreamWriter writer = new StreamWriter(fs))
                    {                    
                        string timeString = System.DateTime.Now.ToString("s");
                        writer.WriteLine(timeString + " " + message);
                    }
                }
                catch
                {
                    // Unable to log. Ignore.
                }
            }
        }

        public void Error(string message)
        {
            try
            {
                Write(LogOptions.Errors, message);
            }
            catch { }
        }

        public void Error(string format, params object[] args)
        {
            try
            {
                string formattedMessage = String.Format(format, args);
                Error(formattedMessage);
            }
            catch { }
        }

        public void Trace(string message)
        {
            try
            {
                Write(LogOptions.All, message);
            }
            catch { }
        }

        public void Trace(string format, params object[] args)
        {
            try
            {
                string formattedMessage = String.Format(format, args);
                Trace(formattedMessage);
            }
            catch { }
        }
    }
}
