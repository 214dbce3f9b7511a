using System;
using System.Diagnostics;

namespace CyneNor.Server
{
    public static class Logger
    {
        public static void Log(string message, Exception ex = null, bool critical = false)
        {
            ExceptionLog.Log(message, ex, critical);
        }

        // goes to the trace listeners that LogUtil.SetupLogging points at debug_log.txt
        public static void DebugLog(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
