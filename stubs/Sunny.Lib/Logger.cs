// Stands in for Sunny.Lib, the maker's utility library, which cannot be had.
namespace Sunny.Lib
{
    using System;
    using System.IO;

    public class Logger
    {
        /// <summary>
        /// Appends to log.txt beside the executable.
        /// </summary>
        public static Logger DefaultFileLogger = new Logger(Path.Combine(EnvironmentHelper.CurrentExecuteDir, "log.txt"));

        private readonly object _lockObj = new object();
        private readonly string _filePath;

        public Logger(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Called from many worker threads at once: one entry is written at a time, and a failed
        /// write is dropped rather than thrown into the caller.
        /// </summary>
        public void LogError(string message, string detail)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss:fff} ERROR {1}{2}{3}{2}", DateTime.Now, message, Environment.NewLine, detail);
            lock (_lockObj)
            {
                try
                {
                    File.AppendAllText(_filePath, entry);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
