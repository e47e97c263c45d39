/*
 * Appends time-stamped debug lines to huella_debug.log in the temp folder, and any write failure
 * is ignored.
 */
using System;
using System.IO;

namespace Acceso.uAreu
{
    internal static class HuellaLog
    {
        public static void Write(string msg)
        {
            try
            {
                // Each line starts with local time to milliseconds, for example "14:05:09.123 |
                // msg".
                File.AppendAllText(LogFile, DateTime.Now.ToString("HH:mm:ss.fff") + " | " + msg + Environment.NewLine);
            }
            catch { /* log is best-effort */ }
        }

        static readonly string LogFile = Path.Combine(Path.GetTempPath(), "huella_debug.log");
    }
}
