/*
 * Provides small shared helpers and a daily database backup. CMisc maps weekday numbers to short
 * Hebrew or English labels, switches the keyboard input language, and packs a four-part version
 * string into one comparable integer. CBk copies the database file into a Backup folder under the
 * data directory, archives it with a bundled rar.exe under a day-and-month name, optionally copies
 * the archive elsewhere, and then prunes old files. The two DailyBackup overloads differ only in
 * where the extra copy goes and share one private worker. CLicense and CBooleanErrMsg are plain
 * field holders.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using EZMisc;
using EZdb;
using EZCommon;


namespace MidaLia
{
    public static partial class CMisc
    {
        /// <summary>
        /// Index 0 is Sunday through 6 for Saturday, so a DayOfWeek value cast to int fits. Hebrew
        /// gives one letter and any other language a two-letter English abbreviation. Anything
        /// outside 0..6, such as 7 or -1, yields "0" rather than throwing.
        /// </summary>
        public static string sDayOfWeek(int iWD, eLang_t eLang)
        {
            string sNm = "";
            if (eLang == eLang_t.Heb)
            {
                switch (iWD)
                {
                    case 0:
                        sNm = "א";
                        break;
                    case 1:
                        sNm = "ב";
                        break;
                    case 2:
                        sNm = "ג";
                        break;
                    case 3:
                        sNm = "ד";
                        break;
                    case 4:
                        sNm = "ה";
                        break;
                    case 5:
                        sNm = "ו";
                        break;
                    case 6:
                        sNm = "ש";
                        break;
                    default:
                        sNm = "0";
                        break;
                }
            }
            else
            {
                switch (iWD)
                {
                    case 0:
                        sNm = "Su";
                        break;
                    case 1:
                        sNm = "Mo";
                        break;
                    case 2:
                        sNm = "Tu";
                        break;
                    case 3:
                        sNm = "We";
                        break;
                    case 4:
                        sNm = "Th";
                        break;
                    case 5:
                        sNm = "Fr";
                        break;
                    case 6:
                        sNm = "Sa";
                        break;
                    default:
                        sNm = "0";
                        break;
                }
            }
            return sNm;
        }

        /// <summary>
        /// Any failure, such as no layout for the culture, is swallowed and leaves the current
        /// input language unchanged.
        /// </summary>
        public static void InputLangHeb()
        {
            try
            {
                InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(new CultureInfo("he", false));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same as InputLangHeb but for English; errors are ignored the same way.
        /// </summary>
        public static void InputLangESH()
        {
            try
            {
                InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(new CultureInfo("en", false));
            }
            catch
            {
            }
        }

        public static int VerToInt(string sVer) {
            try
            {
                string ssMajor;
                string ssMinor;
                string ssBuil;
                string ssRevi;
                string[] sArr = sVer.Split('.');
                ssMajor = sArr[0];
                while (ssMajor.Length < 3)
                {
                    ssMajor = "0" + ssMajor;
                }
                ssMinor = sArr[1];
                while (ssMinor.Length < 2)
                {
                    ssMinor = "0" + ssMinor;
                }
                ssBuil = sArr[2];
                while (ssBuil.Length < 2)
                {
                    ssBuil = "0" + ssBuil;
                }
                ssRevi = sArr[3];
                while (ssRevi.Length < 3)
                {
                    ssRevi = "0" + ssRevi;
                }
                return Convert.ToInt32(ssMajor + ssMinor + ssBuil + ssRevi);
            }
            catch(Exception ex)
            {
                CLogger.LogErr("VerToInt", ex);
                return 0;
            }
        }
    }

    public static class CBk
    {
        /// <summary>
        /// Adds an extra copy under My Documents\MidaLia_Backup when the flag is set; never
        /// overwrites an archive that already exists for today.
        /// </summary>
        public static bool DailyBackup(CInfoToken _Token, string sDataDir, bool bBackupToMyDocuments)
        {
            return _DailyBackup(_Token, sDataDir, bBackupToMyDocuments, false, "");
        }
        /// <summary>
        /// Adds an extra copy into a caller-chosen folder instead of My Documents; an empty string
        /// skips that copy.
        /// </summary>
        public static bool DailyBackup(CInfoToken _Token, string sDataDir, string sUserBkupFolder)
        {
            return _DailyBackup(_Token, sDataDir, false, false, sUserBkupFolder);
        }
        /// <summary>
        /// sDataDir must end with a path separator, because "Backup\\..." is appended directly.
        /// Returns true when today's archive already exists or was created, and false if the
        /// database copy or the rar run failed. Failures of the extra copies are only logged and do
        /// not change the result.
        /// </summary>
        private static bool _DailyBackup(CInfoToken _Token, string sDataDir, bool bBackupToMyDocuments, bool bOvewrite, string sUserBkupFolder)
        {
            bool bRitz = true;
            string sRarPath = sDataDir + "Backup\\rar.exe";
            string MyDocuments = "";
            if (bBackupToMyDocuments)
            {
                try
                {
                    MyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!System.IO.Directory.Exists(MyDocuments + "\\MidaLia_Backup"))
                    {
                        System.IO.Directory.CreateDirectory(MyDocuments + "\\MidaLia_Backup");
                    }
                }
                catch
                {
                    // If the folder cannot be found or created, the later My Documents copy and
                    // pruning are skipped rather than failing the backup.
                    bBackupToMyDocuments = false;
                }
            }

            string sDay;
            string sMonth;
            sDay = dt.Now().Day.ToString();
            // Day and month are padded to two digits, so 5 March gives "05" and "03" and the
            // archive Zim0503.rar. The name has no year, so it repeats yearly.
            while (sDay.Length < 2)
            {
                sDay = "0" + sDay;
            }
            sMonth = dt.Now().Month.ToString();
            while (sMonth.Length < 2)
            {
                sMonth = "0" + sMonth;
            }
            string sZimPath = sDataDir + "Backup\\Zim" + sDay + sMonth + ".rar";
            // If today's archive already exists, nothing is copied, archived or pruned, and the
            // method returns true.
            if (bOvewrite || !System.IO.File.Exists(sZimPath))
            {
                try
                {
                    // The archive is built from this copy rather than from sMdbPath itself; on
                    // failure no archive is attempted.
                    System.IO.File.Copy(_Token.sMdbPath, sDataDir + "Backup\\EZData.sdf", true);
                }
                catch
                {
                    bRitz = false;
                }
                string sEZdataPath = sDataDir + "Backup\\EZData.sdf";
                if (bRitz)
                {
                    // "a" adds the file to the archive. Paths are passed unquoted and split on
                    // spaces, so "Program Files" is swapped for its short name "Progra~1" to keep
                    // each path as one argument.
                    string Args = "a " + sZimPath.Replace("Program Files", "Progra~1") + " " + sEZdataPath.Replace("Program Files", "Progra~1");
                    try
                    {
                        // Waiting for rar to exit ensures the archive is complete before it is
                        // copied below.
                        System.Diagnostics.Process.Start(sRarPath.Replace("Program Files", "Progra~1"), Args).WaitForExit();
                        if (bBackupToMyDocuments)
                        {
                            try
                            {
                                System.IO.File.Copy(sZimPath, MyDocuments + "\\MidaLia_Backup\\Zim" + sDay + sMonth + ".rar", true);
                            }
                            catch (Exception e3)
                            {
                                CLogger.LogErr("Backup to My Documents", e3);
                            }
                        }
                        if (sUserBkupFolder.Length > 0)
                        {
                            //Wait 0.5 sec before File coppy
                            System.Threading.Thread.Sleep(500);
                            try
                            {
                                System.IO.File.Copy(sZimPath, sUserBkupFolder + "\\Zim" + sDay + sMonth + ".rar", true);
                            }
                            catch (Exception e3)
                            {
                                CLogger.LogErr("Backup to My sUserBkupFolder:" + sUserBkupFolder, e3);
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // This branch runs when rar cannot be started or waited on; it then tries
                        // to keep Backup\Zim.mdb under a dated name instead.
                        CLogger.LogErr("CBk.DailyBuckup " + sRarPath + ";" + sEZdataPath, e1);
                        try
                        {
                            if (!System.IO.File.Exists(sDataDir + "Backup\\Zim" + sDay + sMonth + ".mdb"))
                            {
                                System.IO.File.Move(sDataDir + "Backup\\Zim.mdb", sDataDir + "Backup\\Zim" + sDay + sMonth + ".mdb");
                                if (bBackupToMyDocuments)
                                {
                                    System.IO.File.Copy(sDataDir + "Backup\\Zim" + sDay + sMonth + ".mdb", MyDocuments + "\\MidaLia_Backup\\Zim" + sDay + sMonth + ".mdb", true);
                                }
                            }
                        }
                        catch
                        {

                        }
                        // Even if the .mdb fallback succeeds, the result stays false and pruning
                        // is skipped.
                        bRitz = false;
                    }
                }

                //Del backup 2 weeks back
                if (bRitz)
                {
                    try
                    {
                        // Removes every file whose creation time is more than 14 days old, keeping
                        // rar.exe. This includes old archives and the EZData.sdf working copy.
                        // Paths are collected first and deleted afterwards, and any error stops
                        // the rest of the pruning silently.
                        System.IO.DirectoryInfo oDir = new System.IO.DirectoryInfo(sDataDir + "\\Backup");
                        System.IO.FileInfo[] oFiles = oDir.GetFiles();
                        DateTime oDate;
                        System.Collections.ArrayList oList = new System.Collections.ArrayList();
                        foreach (System.IO.FileInfo File in oFiles)
                        {
                            oDate = File.CreationTime;
                            if (oDate.AddDays(14) < dt.Now() && File.Name != "rar.exe")
                            {
                                oList.Add(File.FullName);
                            }
                        }
                        for (int t = 0; t < oList.Count; t++)
                        {
                            System.IO.File.Delete(oList[t].ToString());
                        }
                    }
                    catch
                    {

                    }
                    if (bBackupToMyDocuments)
                    {
                        try
                        {
                            // Applies the same 14-day pruning to the My Documents backup folder. A
                            // user-chosen folder is never pruned.
                            System.IO.DirectoryInfo oDir = new System.IO.DirectoryInfo(MyDocuments + "\\MidaLia_Backup");
                            System.IO.FileInfo[] oFiles = oDir.GetFiles();
                            DateTime oDate;
                            System.Collections.ArrayList oList = new System.Collections.ArrayList();
                            foreach (System.IO.FileInfo File in oFiles)
                            {
                                oDate = File.CreationTime;
                                if (oDate.AddDays(14) < dt.Now() && File.Name != "rar.exe")
                                {
                                    oList.Add(File.FullName);
                                }
                            }
                            for (int t = 0; t < oList.Count; t++)
                            {
                                System.IO.File.Delete(oList[t].ToString());
                            }

                        }
                        catch
                        {

                        }
                    }

                }
            }
            return bRitz;
        }
        
    }

    /// <summary>
    /// Holds a license type and its date; no logic is attached.
    /// </summary>
    public class CLicense
    {
        public eLicenseType_t eLicenseType;
        public DateTime dtLicense;
        public CLicense() { }
    }
    /// <summary>
    /// Carries a success flag and a message. It starts as success with an empty message until the
    /// fields are set.
    /// </summary>
    public class CBooleanErrMsg
    {
        public bool bStatus = true;
        public string sErrMsg = "";
        public CBooleanErrMsg() { }
    }
}
