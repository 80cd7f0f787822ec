/*
 * Static in-memory logger with four levels. Each level method raises its own event, then LogMsg
 * raises OnAnyMessage and appends a "Category: message" entry to Messages. Messages keeps at most
 * the newest 500 entries, each up to 25000 characters. Warning, Info and Debug do nothing while
 * LoggingEnabled is false, but Error is always recorded. The format and object overloads funnel
 * into the string overloads, and LogList builds a multi-line message logged at Debug level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tech.General
{
    public static class Log
    {
        /// <summary>
        /// Sort of dangerous, if you can set this based on multiple threads, sometimes it'll load slower than others and overwrite the correct one
        /// </summary>
        public static bool LoggingEnabled { get => _loggingEnabled; set => _loggingEnabled = value; }

        /// <summary>
        /// The enum name, not its number, becomes the stored prefix, as in "Warning: ...".
        /// </summary>
        private enum LogCategory
        {
            Info = 0,
            Debug = 1,
            Warning = 2,
            Error = 3
        }

        /// <summary>
        /// Current logged messages
        /// </summary>
        public static List<string> Messages = new List<string>();

        private static bool _loggingEnabled = true;

        public static event Action<string> OnErrorMessage;
        public static event Action<string> OnWarningMessage;
        public static event Action<string> OnDebugMessage;
        public static event Action<string> OnInfoMessage;
        /// <summary>
        /// This is a plain delegate field rather than an event, so any code can replace or invoke
        /// it. It is raised for every level, including Error while logging is disabled.
        /// </summary>
        public static Action<string> OnAnyMessage;

        #region Error stuff

        /// <summary>
        /// A null object is logged as "(Null)", whereas Debug(object) uses "NULL".
        /// </summary>
        public static void Error(object obj)
        {
            if (obj == null)
            {
                Error("(Null)");
                return;
            }
            Error(obj.ToString());
        }

        public static void Error(string msg, params object[] args)
        {
            Error(string.Format(msg, args));
        }

        /// <summary>
        /// There is no LoggingEnabled check here, so errors reach OnErrorMessage and Messages even
        /// when logging is off.
        /// </summary>
        public static void Error(string msg)
        {
            OnErrorMessage?.Invoke(msg);
            LogMsg(msg, LogCategory.Error);
        }

        /// <summary>
        /// Log the list of messages, one on each line. Includes a header with the name of the list and the length.
        /// If there are any objects with .ToString() that return multiple lines, then it can be a little
        /// strange since newlines aren't recognized in the log - so they'll just be squished together.
        /// </summary>
        public static void LogList<T>(string header, IEnumerable<T> list, Func<T, string> func)
        {
            // The sequence is enumerated twice: once for the count in the header and once for the
            // lines.
            var sb = new StringBuilder().AppendLine(header + " - Count: " + list.Count());
            list.ForEach(o => sb.AppendLine(func(o)));
            Debug(sb.ToString());
        }

        public static void LogList(string header, IEnumerable list, Func<object, string> func)
        {
            // Unlike the generic overload, the header here carries no count.
            var sb = new StringBuilder().AppendLine(header);
            foreach (var o in list)
            {
                sb.AppendLine(func(o));
            }
            Debug(sb.ToString());
        }

        public static void LogList(string header, IEnumerable list)
        {
            var sb = new StringBuilder().AppendLine(header);
            foreach (var o in list)
            {
                // A null element throws here, since ToString is called on it directly.
                sb.AppendLine(o.ToString());
            }
            Debug(sb.ToString());
        }

        #endregion

        #region Warning stuff

        public static void Warning(string msg, params object[] args)
        {
            Warning(string.Format(msg, args));
        }

        public static void Warning(string msg)
        {
            // When logging is disabled, neither the event nor the stored entry happens.
            if (!LoggingEnabled)
            {
                return;
            }

            OnWarningMessage?.Invoke(msg);
            LogMsg(msg, LogCategory.Warning);
        }

        #endregion

        #region Info stuff

        public static void Info(string msg, params object[] arguments)
        {
            Info(string.Format(msg, arguments));
        }

        public static void Info(string msg)
        {
            if (!LoggingEnabled)
            {
                return;
            }

            OnInfoMessage?.Invoke(msg);
            LogMsg(msg, LogCategory.Info);
        }

        #endregion

        #region Debug stuff

        public static void Debug(object obj)
        {
            Debug(obj == null ? "NULL" : obj.ToString());
        }

        public static void Debug(string msg, params object[] args)
        {
            Debug(string.Format(msg, args));
        }

        public static void Debug(string msg)
        {
            if (!LoggingEnabled)
            {
                return;
            }

            OnDebugMessage?.Invoke(msg);
            LogMsg(msg, LogCategory.Debug);
        }

        #endregion

        private static void LogMsg(string msg, LogCategory category)
        {
            // Listeners get the full text; only the stored copy is truncated below.
            OnAnyMessage?.Invoke(msg);

            // Messages of 25000 characters or more are cut to their first 25000.
            if (msg.Length >= 25000)
            {
                msg = msg.Substring(0, 25000);
            }

            Messages.Add(category + ": " + msg);

            // Entries are added one at a time, so dropping the oldest once keeps the list at 500.
            if (Messages.Count > 500)
            {
                Messages.RemoveAt(0);
            }
        }
    }
}
