using System;
using System.Diagnostics;
using System.IO;
using System.Windows; 

namespace CyneNor
{
    /// <summary>
    /// Helper class to set up and manage application logging.
    /// </summary>
    public static class LogUtil
    {
        // Define the maximum size for the log file (e.g., 5 MB)
        private const long MaxLogSizeBytes = 5 * 1024 * 1024;

        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string LogPath = Path.Combine(BaseDir, "debug_log.txt");
        private static readonly string OldLogPath = Path.Combine(BaseDir, "debug_log_OLD.txt");

        /// <summary>
        /// Sets up the logging mechanism for the application.
        /// </summary>
        public static void SetupLogging()
        {
            try
            {
                ArchiveOrTruncateLog();

                Trace.Listeners.Clear();
                Trace.Listeners.Add(new TimestampedTextWriterTraceListener(LogPath));
                Trace.Listeners.Add(new DefaultTraceListener());
                Debug.AutoFlush = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to setup debug logging: {ex.Message}", "Logging Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void ArchiveOrTruncateLog()
        {
            if (!File.Exists(LogPath))
                return;

            try
            {
                FileInfo logFileInfo = new FileInfo(LogPath);

                if (logFileInfo.Length > MaxLogSizeBytes)
                {
                    using (var _ = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        _.Close();

                        // steals the lock from previous instance of program
                        // Delete the old backup file if it exists
                        if (File.Exists(OldLogPath))
                            File.Delete(OldLogPath);

                        // Move the current log to the backup location
                        File.Move(LogPath, OldLogPath);
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// a TraceListener that writes to a file and prepends a timestamp to each line.
    /// </summary>
    public class TimestampedTextWriterTraceListener : TextWriterTraceListener
    {
        public TimestampedTextWriterTraceListener(string filePath)
            : base(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
        {
        }

        public override void WriteLine(string message)
        {
            base.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
            base.Flush();
        }

        public override void Write(string message)
        {
            base.Write($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
        }
    }
}
