/*
 * Writes error, information and warning messages to System.Diagnostics.Trace, each prefixed with a
 * local time stamp down to milliseconds.
 */
using System;

namespace SolriTor.Utils
{
    public static class TraceMgr
    {
        public static void TraceError(string log)
        {
            // The '/' and ':' in the format are culture separators, so the stamp's punctuation
            // follows the current culture.
            string timestamp = DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceError(string.Format("{0} {1}", timestamp, log));
        }

        public static void TraceInformation(string log)
        {
            string timestamp = DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceInformation(string.Format("{0} {1}", timestamp, log));
        }

        public static void TraceWarning(string log)
        {
            string timestamp = DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceWarning(string.Format("{0} {1}", timestamp, log));
        }
    }
}
