using System;
using System.IO;

namespace PelroLia
{
    /// <summary>
    /// Program log: timestamped lines appended to a file in the settings folder and to the debug
    /// output. Writing never throws, so it can be called from any catch block and any thread.
    /// </summary>
    public static class Log
    {
        static readonly object _lock = new object();

        public static void Add(Exception ex)
        {
            if (ex != null) Add(ex.ToString());
        }

        public static void Add(string message)
        {
            if (message == null) return;
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}";
            System.Diagnostics.Debug.WriteLine(line);
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(PathManager.LogFile, line + Environment.NewLine);
                }
            }
            catch
            {
                // The log is a help, not a duty: a full disk or a locked file loses the line.
            }
        }
    }
}
