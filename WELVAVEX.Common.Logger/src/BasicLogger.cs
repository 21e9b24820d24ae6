/*
 * Collects log messages and named statistics for one run, and sends each message to a shared
 * store, to screen subscribers, or to both. One lazily created logger works with the single
 * MessagesAndStatistics store. All logging, output and disposal methods take the same instance
 * lock, so a report is built from a consistent snapshot. Stored data is written as XML by Save, or
 * as a plain text report by GetAsText and SaveAsText. After Dispose, the output methods do not run
 * and instead raise a critical screen message.
 */
using WELVAVEX.Common.Logger.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WELVAVEX.Common.Logger
{
    public class BasicLogger : ILogger, IDisposable
    {
        private static BasicLogger _instance;
        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Subscribers run on the logging thread while the logger's lock is held, so a slow handler
        /// delays every other logging call.
        /// </summary>
        public event EventHandler<LoggerEventArgs> ScreenMessages;
        private readonly object _lock = new object();
        private readonly MessagesAndStatistics _mas;
        /// <summary>
        /// Started in the constructor, so TimeTaken measures from the first access to Instance.
        /// </summary>
        private readonly Stopwatch _stopWatch;
        private bool disposedValue;

        public TimeSpan TimeTaken => StopWatch_GetElapsed();

        /// <summary>
        /// The date and time statistics are recorded here, so they are always the first statistics
        /// in the report.
        /// </summary>
        private BasicLogger()
        {
            _stopWatch = new Stopwatch();
            _stopWatch.Start();

            _mas = MessagesAndStatistics.Instance;
            _mas.AddStatistic("Date Run", DateTime.Now.ToShortDateString());
            _mas.AddStatistic("Time Run", DateTime.Now.ToShortTimeString());
   }

        public static ILogger Instance
        {
            get
            {
                // Makes sure concurrent first callers get one logger and the run date and time are
                // recorded once.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new BasicLogger();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Tabs and line breaks are stripped before storing, so "A\r\nB" is kept as "AB" and each
        /// report line stays single.
        /// </summary>
        void ILogger.LogMessage(LogTo logTo, MessageLevel level, string source, string message)
        {
            // Remove extended characters
            message = RemoveExtendedCharacters(message);

            // We want to handle logging in a thread safe way.
            lock (_lock)
            {
                // LogTo.Both matches this test and the screen test below, so the message is stored
                // and raised.
                if (logTo == LogTo.File || logTo == LogTo.Both)
                {
                    _mas.AddMessage(level, source, message);
                }
                if (logTo == LogTo.Screen || logTo == LogTo.Both)
                {
                    LogToScreen(level, source, message);
                }
            }
        }

        public void LogMessage(LogTo logTo, MessageLevel level, string source, Exception exception)
        {
            // Only the innermost exception's message is logged, so a wrapper around an IOException
            // records just the IOException text, with no stack trace.
            Exception exBase = exception.GetBaseException();
            string message = RemoveExtendedCharacters(exBase.Message);

            // We want to handle logging in a thread safe way.
            lock (_lock)
            {
                if (logTo == LogTo.File || logTo == LogTo.Both)
                {
                    _mas.AddMessage(level, source, message);
                }
                if (logTo == LogTo.Screen || logTo == LogTo.Both)
                {
                    LogToScreen(level, source, message);
                }
            }
        }

        /// <summary>
        /// Stamps the event with the current time, which can differ from the time recorded by the
        /// stored copy.
        /// </summary>
        private void LogToScreen(MessageLevel level, string source, string message)
        {
            LoggerEventArgs loggerEventArgs = new LoggerEventArgs
            {
                Level = level,
                Source = source,
                Message = message,
                Time = DateTime.Now
            };
            LogToScreen(loggerEventArgs);
        }

        /// <summary>
        /// Names are stored as given; only the value has tabs and line breaks removed.
        /// </summary>
        void ILogger.LogStatistic(string name, string value)
        {
            // Remove extended characters
            value = RemoveExtendedCharacters(value);

            lock (_lock)
            {
                _mas.AddStatistic(name, value);
            }
        }

        void ILogger.Save(string fileName)
        {
            lock (_lock)
            {
                if (_mas == null || disposedValue == true)
                {
                    LogToScreen(MessageLevel.Critical, "BasicLogger.Save", "Error: Logger is in the process of being disposed.");
                    return;
                }
                // Writes the whole shared store as XML to the given path.
                _mas.Serialize(fileName);
            }
        }

        protected virtual void LogToScreen(LoggerEventArgs e)
        {
            ScreenMessages?.Invoke(this, e);
        }

        string ILogger.GetAsText()
        {
            lock (_lock)
            {
                if (_mas == null || disposedValue == true)
                {
                    LogToScreen(MessageLevel.Critical, "BasicLogger.GetAsText", "Error: Logger is in the process of being disposed.");
                    return string.Empty;
                }
                try
                {
                    StringBuilder sb = new StringBuilder();
                    if (_mas.Statistics != null && _mas.Statistics.Any() == true)
                    {
                        // Width example: the longest name is "Time Run" with 8 characters, so the
                        // width is max(10, 9) = 10. A 60-character name is capped to a width of
                        // 40.
                        int longeststat = _mas.Statistics.Max(s => s.Name.Length);
                        int length = Math.Max(10, (longeststat + 1));
                        if (length > 40) length = 40;

                        sb.AppendLine("Statistics");
                        foreach (Statistic s in _mas.Statistics)
                        {
                            // PadRight never shortens a name, so names longer than the width push
                            // their values out of alignment.
                            sb.AppendLine(s.Name.PadRight(length,' ') + " : " + s.Value);
                        }
                        sb.AppendLine();
                    }

                    if (_mas.Messages != null && _mas.Messages.Any() == true)
                    {
                        sb.AppendLine("Messages");
                        foreach (Message m in _mas.Messages)
                        {
                            sb.AppendLine(m.Time.ToString() + " : " + m.Source + " : " + m.Level.ToString() + " : " + m.MessageText);
                        }
                        sb.AppendLine();
                    }
                    // Elapsed time is read when the text is built, not when the last message was
                    // logged.
                    sb.AppendLine("Total Time Taken : " + TimeTaken.ToString());

                    return sb.ToString();
                }
                catch (Exception ex)
                {
                    // The lock is re-entrant for the same thread, so logging through Instance here
                    // does not block. The method then returns an empty string.
                    Instance.LogMessage(LogTo.Both, MessageLevel.Critical, "BasicLogger.GetAsText", "Error: 3:" + ex.Message);
                }
            }
            return string.Empty;
        }

        void ILogger.SaveAsText(string fileName)
        {
            lock (_lock)
            {
                if (_mas == null || disposedValue == true)
                {
                    LogToScreen(MessageLevel.Critical, "BasicLogger.GetAsText", "Error: Logger is in the process of being disposed.");
                    return;
                }
                // If GetAsText fails, it returns an empty string, so an empty file is written.
                File.WriteAllText(fileName, ((ILogger)this).GetAsText());
            }
        }

        /// <summary>
        /// Returns a zero TimeSpan if the stopwatch is null.
        /// </summary>
        private TimeSpan StopWatch_GetElapsed()
        {
            if (_stopWatch != null)
            {
                return _stopWatch.Elapsed;
            }
            return new TimeSpan();
        }

        /// <summary>
        /// Only tab, line feed and carriage return are removed, and all other characters are kept.
        /// Regex.Replace throws on a null value.
        /// </summary>
        private string RemoveExtendedCharacters(string value)
        {
            value = Regex.Replace(value, @"\t|\n|\r", "");
            return value;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the shared store in place, so anything else holding these lists sees them empty.
        /// LogMessage and LogStatistic do not check the flag, so new entries can still be added
        /// after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_lock)
            {
                disposedValue = true;
                _mas.Messages.Clear();
                _mas.Statistics.Clear();
            }
        }

        // This code added to correctly implement the disposable pattern.
        ~BasicLogger()
        {
            // Runs the same clearing from the finalizer if Dispose was never called.
            Dispose(false);
        }
        #endregion IDisposable Support
    }
}
