using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EZMisc;

namespace EZCommon
{
    /// <summary>Helpers of the system around the program.</summary>
    public static class CMisc2
    {
        [DllImport("winspool.drv", EntryPoint = "SetDefaultPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WinSetDefaultPrinter(string sName);

        /// <summary>
        /// Makes sPrinterName the user's default printer: through the spooler on Windows, through CUPS (lpoptions -d)
        /// elsewhere; false where the system refuses it.
        /// </summary>
        public static bool SetDefaultPrinter(string sPrinterName)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    return WinSetDefaultPrinter(sPrinterName);
                ProcessStartInfo psi = new ProcessStartInfo("lpoptions", "-d \"" + sPrinterName.Replace("\"", "") + "\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    p.WaitForExit(10000);
                    return p.HasExited && p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMisc2.SetDefaultPrinter " + sPrinterName, ex);
                return false;
            }
        }
    }
}
