// Stand-in for the logging library of the code's maker, which no registry serves: only the members
// that the rules engine calls, each writing one line to standard error.
using System;

namespace Velneto.RISr2.Lib.LogWriter
{
    /// <summary>
    /// Writes each log entry as one line to standard error: level, category, message and the
    /// exception's message where there is one.
    /// </summary>
    public static class LogManager
    {
        public static void Info (string category, string message)
        {
            Write ("INFO", category, message, null);
        }

        public static void Error (string category, string message)
        {
            Write ("ERROR", category, message, null);
        }

        public static void Error (string category, string message, Exception exception)
        {
            Write ("ERROR", category, message, exception);
        }

        private static void Write (string level, string category, string message, Exception exception)
        {
            string line = string.Format ("{0} [{1}] {2}", level, category, message);
            if (exception != null) {
                line += ": " + exception.Message.Trim ();
            }
            Console.Error.WriteLine (line);
        }
    }
}
