using System;
using System.Diagnostics;

namespace Utils
{
    /// <summary>
    /// Writes errors to the trace log.
    /// </summary>
    public static class LogUtil
    {
        /// <summary>
        /// Writes the message, when there is one, and the whole exception with its stack trace.
        /// </summary>
        public static void Log(Exception ex, string message = "")
        {
            Trace.TraceError("{0}{1}", string.IsNullOrEmpty(message) ? "" : message + ": ", ex);
        }
    }
}
