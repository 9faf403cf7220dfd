/*
 * Appends error lines to ErrLog.txt in a per-user data folder. The overloads join a message with
 * its detail or exception text before writing. A lock serializes writers inside the process, and
 * any failure while writing is swallowed.
 */
using System;
using System.IO;

namespace EZMisc
{
    /// <summary>
    /// The error log of the program: one line a call, with the time, in ErrLog.txt of the data directory.
    /// </summary>
    public class CLogger
    {
        private static readonly object _oLock = new object();

        public static string GetDefaultDataDir()
        {
            // If the folder can't be created, the error is ignored. The path still ends with a
            // separator so callers can append a file name.
            string sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MidaLia");
            try { Directory.CreateDirectory(sDir); }
            catch { }
            return sDir + Path.DirectorySeparatorChar;
        }

        public static void LogErr(string sMsg)
        {
            try
            {
                lock (_oLock)
                {
                    // Each line starts with a 24-hour timestamp and a space, then the message.
                    File.AppendAllText(GetDefaultDataDir() + "ErrLog.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMsg + Environment.NewLine);
                }
            }
            catch { }
        }

        public static void LogErr(string sMsg, string sDetail)
        {
            LogErr(sMsg + ": " + sDetail);
        }

        public static void LogErr(string sMsg, Exception ex)
        {
            LogErr(sMsg + ": " + (ex == null ? "" : ex.ToString()));
        }
    }
}
