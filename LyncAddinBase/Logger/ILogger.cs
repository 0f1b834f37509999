using System;
using System.Diagnostics;

namespace Galdevia.UCA.Logger
{
    public interface ILogger
    {
        LogFormatter LogFormatter { get; set; }

        /// <summary>
        /// The most detailed entry type that is written; Verbose writes everything.
        /// </summary>
        TraceEventType LogLevel { get; set; }

        /// <summary>
        /// Starts a new log file, keeping the last one.
        /// </summary>
        void RollLog();

        void Write(TraceEventType eventType, string message);
        void Write(TraceEventType eventType, Exception exception, string message);
    }

    /// <summary>
    /// Formats one log line: time, entry type, message and, when given, the exception.
    /// </summary>
    public class LogFormatter
    {
        public virtual string Format(TraceEventType eventType, string message, Exception exception)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + eventType + "] " + message;
            return exception == null ? line : line + " " + exception;
        }
    }
}
