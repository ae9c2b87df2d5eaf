using System;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// The library's log: lines go to the console and/or a writer.
    /// </summary>
    public static class Logger
    {
        private static readonly object s_lock = new object();
        private static TextWriter s_twLogOutput = null;

        /// <summary>
        /// Whether lines also go to the console.
        /// </summary>
        public static bool WriteToConsole { get; set; } = true;

        /// <summary>
        /// Sends the log to a writer (null: none).
        /// </summary>
        public static void SetLogOutput(TextWriter twLogOutput)
        {
            lock (s_lock)
            {
                s_twLogOutput = twLogOutput;
            }
        }

        /// <summary>
        /// Writes a line to the log.
        /// </summary>
        public static void WriteLine(string strLine)
        {
            lock (s_lock)
            {
                if (WriteToConsole)
                {
                    Console.WriteLine(strLine);
                }
                if (s_twLogOutput != null)
                {
                    s_twLogOutput.WriteLine(strLine);
                    s_twLogOutput.Flush();
                }
            }
        }
    }
}
