/*
 * Writes a message and an optional exception chain as a text entry appended to a log file in the
 * application's base directory, then raises OnException so listeners can react. Errors inside Log
 * are swallowed rather than passed to the caller.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;


namespace CyneNorServer
{
    public static class ExceptionLog
    {
        private const string LogFileFilename = "log.txt";

        /// <summary>
        /// How exceptions are relayed to higher levels.
        /// </summary>
        public delegate void OnExceptionHandler(string msg, Exception ex, bool critical);

        /// <summary>
        /// Callback that can be attached to intercept exception messages.
        /// </summary>
        public static event OnExceptionHandler OnException;

        /// <summary>
        /// Logs the specified system exception.
        /// </summary>
        public static void Log(string message, Exception ex = null, bool critical = false)
        {
            var sb = new StringBuilder();

            try
            {
                // If building this header throws, the outer catch drops the whole entry and the
                // event is not raised.
                sb.AppendLine("-------------------------------" + Environment.MachineName + " " + System.Security.Principal.WindowsIdentity.GetCurrent().Name);
                sb.AppendLine("Exception occurred on " + DateTime.Now.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(message);
                if (ex != null)
                    DumpException(sb, ex);
                // The inner catch keeps a failed file write from skipping the OnException relay.
                try
                {
                    File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + LogFileFilename, sb.ToString());
                }
                catch
                {
                }

                if (OnException != null)
                    OnException(message, ex, critical);
            }
            catch 
            {
            }
        }

    
        /// <summary>
        /// Recursion writes the outermost exception first, then each inner one below an "[Inner
        /// exception]" marker.
        /// </summary>
        private static void DumpException(StringBuilder sb, Exception ex)
        {
            if (ex == null)
                return;
            sb.AppendLine(string.Format("{0} [{1}]", ex.Message, ex.GetType()));
            // An exception that was never thrown has no stack trace, so only its message and type
            // are written.
            if (ex.StackTrace != null)
                sb.AppendLine(ex.StackTrace);
            if (ex.InnerException != null)
            {
                sb.AppendLine("[Inner exception]");
                DumpException(sb, ex.InnerException);
            }
        }
    }
}
