using CyneNor.Server;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Text;

namespace CyneNor.Server
{
    public static class ExceptionLog
    {
        #region Fields

        private const string LogFileFilename = "log.txt";

        public delegate void OnExceptionHandler(string msg, Exception ex, bool critical);

        public static event OnExceptionHandler OnException;

        #endregion Fields

        #region Methods

        public static void Log(string message, Exception ex = null, bool critical = false)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendLine("------------------------------- " + Environment.MachineName + " " + WindowsIdentity.GetCurrent().Name); //separator
                sb.AppendLine("EXCEPTION OCCURED ON:   " + DateTime.Now.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(">>> " + message);

                if (ex != null)
                {
                    DumpException(sb, ex);
                }
                try
                {
                    File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + LogFileFilename, sb.ToString());
                }
                catch
                {
                }
                OnException?.Invoke(message, ex, critical);
            }
            catch
            {
            }
        }

        private static void DumpException(StringBuilder sb, Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            sb.AppendLine(String.Format("{0} [{1}]", ex.Message, ex.GetType()));
            if (ex.StackTrace != null)
            {
                sb.AppendLine(ex.StackTrace);
            }

            if (ex.InnerException == null)
            {
                return;
            }

            sb.AppendLine("[INNER EXCEPTION]");
            DumpException(sb, ex.InnerException);
        }

        #endregion Methods
    }
}
