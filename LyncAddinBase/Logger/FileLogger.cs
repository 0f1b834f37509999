/*
 * Appends formatted log lines to one file and rolls that file to a single kept copy. One lock
 * covers both, so a roll never runs in the middle of a write.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Galdevia.UCA.Logger
{
    /// <summary>
    /// Writes the add-in's log to one file; RollLog moves it aside as "*.old" and starts anew.
    /// </summary>
    public class FileLogger : ILogger
    {
        private readonly object fileLock = new object();

        public FileLogger(string logFilePath)
        {
            LogFilePath = logFilePath;
            LogFormatter = new LogFormatter();
            LogLevel = TraceEventType.Verbose;
        }

        public string LogFilePath { get; private set; }

        public LogFormatter LogFormatter { get; set; }

        public TraceEventType LogLevel { get; set; }

        public void RollLog()
        {
            lock (fileLock)
            {
                if (File.Exists(LogFilePath))
                {
                    string lastLog = LogFilePath + ".old";
                    // File.Delete does nothing when the old copy is absent. It runs first because
                    // File.Move refuses an existing target, so only the latest roll survives.
                    File.Delete(lastLog);
                    File.Move(LogFilePath, lastLog);
                }
            }
        }

        public void Write(TraceEventType eventType, string message)
        {
            Write(eventType, null, message);
        }

        public void Write(TraceEventType eventType, Exception exception, string message)
        {
            // TraceEventType grows with detail (Critical 1, Error 2, Warning 4, Information 8,
            // Verbose 16). With LogLevel Information, a Verbose entry (16 > 8) is dropped and an
            // Error (2) is written.
            if (eventType > LogLevel)
            {
                return;
            }
            lock (fileLock)
            {
                File.AppendAllText(LogFilePath, LogFormatter.Format(eventType, message, exception) + Environment.NewLine);
            }
        }
    }
}
