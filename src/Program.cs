/*
 * Starts a Windows Forms application. It first registers handlers that log unhandled exceptions
 * from the UI thread and from other threads. It then shows a borderless splash form, initializes
 * the settings object and runs a fixed series of startup steps: copying bundled images, acting on
 * marker files under C:\Temp, first-run language selection, choosing how to load settings from
 * stored times, and an offline fallback. Most steps sit in their own try/catch, so a failure is
 * logged and later steps still run. The bInitOK flag carries the outcome forward and decides
 * whether the main form runs with the shared settings and a fresh splash.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using MidaLia;
using MidaLia.MyDB;
using Microsoft.Win32;
using System.IO;
using EZ_Brain;
using EZMisc;
using EZMiscForms;
using EZResMgr;
using CLogger = EZMisc.CLogger;

namespace MidaLia
{
    /// <summary>
    /// All members are static and share no fields; Main passes state between steps only through the
    /// local settings object, splash form and bInitOK.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main() method
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += new ThreadExceptionEventHandler(UIThreadException);

            // Set the unhandled exception mode to force all Windows Forms errors to go through
            // our handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);


            // Runs the application.
            Application.EnableVisualStyles();
            // This must run before any window exists, which is why it comes before the splash form
            // is created below; calling it later throws InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);

            System.Threading.Thread.CurrentThread.Name = "MainThread";
            
            // Constructed here but only initialized by Init below; its Token and mdb are read by
            // every later step, and Init may fail and leave them partly set.
            CSettings  oSettings = new CSettings();

            frmPre oPre1 = new frmPre(oSettings);
            oPre1.FormBorderStyle = FormBorderStyle.None;

            oPre1.Show();
            // No message loop runs until Application.Run, so Refresh forces the splash to paint
            // now instead of appearing blank during the slow startup work.
            oPre1.Refresh();            

            // Stays false if Init fails; later steps check it and may set it again, and its final
            // value decides whether the application runs at all.
            bool bInitOK = false;
            //////////////////////////////////////////
            //Check if we have writing permissions or put RoamingFlag
            MyClasses.CMisc.SetRoamind_Flag_By_Checking_WritingPermmissions();
            try
            {
                bInitOK = oSettings.Init();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Program.Settings.Init Failed!");
            }
            try
            {
                // The copy runs only when the working directory contains "(" (for example a path
                // with "(x86)" in it) and the target images directory does not exist yet, so once
                // created it is not refreshed on later starts.
                if ((System.Environment.CurrentDirectory.IndexOf("(") > -1) && (!System.IO.Directory.Exists(oSettings.Token.sImagesDir)))
                {
                    System.IO.Directory.CreateDirectory(oSettings.Token.sImagesDir);
                    // Target paths are built by appending file names directly to sImagesDir, so
                    // that setting must end with a path separator.
                    string sSourceDir = System.Environment.CurrentDirectory + "\\Images\\";

                    // Create a DirectoryInfo object representing the specified directory.
                    DirectoryInfo srcDirInfo = new DirectoryInfo(sSourceDir);

                    // Get the FileInfo objects for every file in the directory.
                    foreach (FileInfo fi in srcDirInfo.GetFiles("*.*"))
                    {
                        // Each copy overwrites and swallows its own error, so one locked or
                        // unreadable file does not stop the remaining files from copying.
                        try
                        {
                            System.IO.File.Copy(sSourceDir + fi.Name, oSettings.Token.sImagesDir + fi.Name, true);
                        }
                        catch
                        { }
                    }

                    // Keeps the base Images path so each subfolder can be rebuilt from it; without
                    // the reset further down, the Agents folder would be looked up inside Maya.
                    string sImagesDir = sSourceDir;
                    sSourceDir += "Maya\\";

                    // If the source Maya folder is missing, GetFiles below throws
                    // DirectoryNotFoundException, the outer catch logs "Copy Pics 1", and the
                    // Agents copy is skipped.
                    if (!System.IO.Directory.Exists(oSettings.Token.sImagesDir + "Maya/"))
                    {
                        System.IO.Directory.CreateDirectory(oSettings.Token.sImagesDir + "Maya/");
                    }

                    // Create a DirectoryInfo object representing the specified directory.
                    DirectoryInfo MayaDirInfo = new DirectoryInfo(sSourceDir);

                    // Get the FileInfo objects for every file in the directory.
                    foreach (FileInfo fi in MayaDirInfo.GetFiles("*.*"))
                    {
                        try
                        {
                            System.IO.File.Copy(sSourceDir + fi.Name, oSettings.Token.sImagesDir + "Maya/" + fi.Name, true);
                        }
                        catch
                        { }
                    }

                    sSourceDir = sImagesDir;
                    sSourceDir += "Agents\\";

                    if (!System.IO.Directory.Exists(oSettings.Token.sImagesDir + "Agents/"))
                    {
                        System.IO.Directory.CreateDirectory(oSettings.Token.sImagesDir + "Agents/");
                    }

                    // Create a DirectoryInfo object representing the specified directory.
                    DirectoryInfo AgentsDirInfo = new DirectoryInfo(sSourceDir);

                    // Get the FileInfo objects for every file in the directory.
                    foreach (FileInfo fi in AgentsDirInfo.GetFiles("*.*"))
                    {
                        try
                        {
                            System.IO.File.Copy(sSourceDir + fi.Name, oSettings.Token.sImagesDir + "Agents/" + fi.Name, true);
                        }
                        catch
                        { }
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Copy Pics 1", ex);
            }

            try
            {
                // The marker file is deleted whatever the user answers, so the delete prompt
                // appears only once per marker.
                if (System.IO.File.Exists(@"C:\Temp\bDelZim.txt"))
                {
                    if (EZMiscForms.CMsg.Show(oSettings.Token, "delete " + oSettings.sMdbPath, MessageBoxButtons.OKCancel,MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        System.IO.File.Delete(oSettings.sMdbPath);
                    }
                    System.IO.File.Delete(@"C:\Temp\bDelZim.txt");
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("on vista I can not find Zim.mdb - Need a way to delete it", ex);
            }


            try
            {
                if (System.IO.File.Exists(@"C:\Temp\bCopyZim.txt"))
                {
                    string sPath = @"C:\Midalia";

                    if (EZMiscForms.CMsg.Show(oSettings.Token, "Copy " + oSettings.sMdbPath + " To " + sPath + @"\Zim.mdb", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        if (!System.IO.Directory.Exists(sPath))
                        {
                            System.IO.Directory.CreateDirectory(sPath);
                        }

                        // File.Copy without overwrite throws if Zim.mdb already exists there; the
                        // catch then logs it, the marker stays, and the prompt returns on the next
                        // start.
                        System.IO.File.Copy(oSettings.sMdbPath, sPath +@"\Zim.mdb");
                        System.IO.File.Delete(@"C:\Temp\bCopyZim.txt");
                        // After a confirmed copy Main exits without running the application; on
                        // Cancel the marker stays and startup continues normally.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("on vista I can not find Zim.mdb - Need a way to Copy it 2", ex);
            }

            ////////////////////////////////////////

            try
            {
                if (bInitOK)
                {
                    if (IsFirstRun(oSettings))
                    {
                        // The language dialog appears only when the first-run test holds and no
                        // items exist; a first run that already has items skips it and
                        // FirstRunOnly.
                        if (oSettings.mdb.CountItems() == 0)
                        {
                            //runs just 1 time
                            //Load Language for items only for the first time!
                            oPre1.Close();
                            ///////////////////////////////////////////////
                            Language_Select frmLanguage = new Language_Select(oSettings);
                            // The splash was closed just before, so the modal dialog is the only
                            // window; the chosen language is stored as its integer enum value
                            // under "iLang".
                            frmLanguage.ShowDialog();
                            oSettings.Token.eLang = frmLanguage.eLang;
                            oSettings.mdb.SetParam("iLang", Convert.ToInt32(oSettings.Token.eLang).ToString());
                            frmLanguage.Dispose();
                            ///////////////////////////////////////////////
                            oSettings.FirstRunOnly();
                        }
                    }
                    else
                    {
                        //else if is not first run and language not selected
                        if ((oSettings.mdb.GetParam("iLang") == null) || (oSettings.mdb.GetParam("iLang").Length == 0))
                        {
                            // A null or empty "iLang" on a later run falls back to English, stored
                            // as its integer value.
                            oSettings.mdb.SetParam("iLang", Convert.ToInt32(EZCommon.eLang_t.English).ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Registration Form", ex);

            }

            try
            {
                if (bInitOK)
                {
                    bool bLoadSettings = true;
                    // The names are crossed: oLastServerTime receives the last local time and
                    // oLasLocalTime the last server time, and the checks below use them as
                    // assigned.
                    System.DateTime oLastServerTime = oSettings.GetLastLocalTime(oSettings.Token);
                    System.DateTime oLasLocalTime = oSettings.GetLastServerTime(oSettings.Token);
                    // When both stored times equal the dt20000101 value, settings load normally.
                    if ((oLasLocalTime == EZMisc.CMisc.dt20000101()) && (oLastServerTime == EZMisc.CMisc.dt20000101()))
                    {
                        bLoadSettings = true;
                    }
                    else
                    {
                        // A current time earlier than the stored local time, for example after the
                        // clock was set back, forces the settings file to be rebuilt.
                        if (dt.Now() < oLastServerTime)
                        {
                            bLoadSettings = false;
                        }
                        //Also check from the server
                        if ((oLasLocalTime > Convert.ToDateTime("01/01/01")) && (dt.Now() > oLasLocalTime.AddDays(-1)) == false)
                        {
                            bLoadSettings = false;
                        }
                    }

                    if (!bLoadSettings)
                    {
                        // File.Delete does nothing when Settings.dat is missing, so this is safe
                        // to call before Load(true) whether or not the file exists.
                        File.Delete(oSettings.Token.sDataDir + "Settings.dat");
                        bInitOK = oSettings.Load(true);
                    }
                    else
                    {
                        bInitOK = oSettings.Load();
                    }

                    if(bInitOK)
                    {
                        // The daily backup runs only after a successful load.
                        oSettings.RunDailyBackup();
                    }
                }

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("Program.Settings.Load",ex);
                // Any failure here counts as a failed start, which makes the offline fallback
                // below the only way to continue.
                bInitOK = false;
            }

            try
            {
                ////////////////////////////////////////////////////
                if (!bInitOK && oSettings.mdb != null)
                {

                    // true.ToString() is "True", so the stored flag must match that text exactly,
                    // case included. The fallback applies only when no item id is set yet.
                    if (oSettings.mdb.GetParam("bForceOffLine") == true.ToString() &&
                        oSettings.Token.iItemId == 0)
                    {
                        //use this profile number because we are working with local mdb!!!!
                        string sSQLStatement = "select min(iItemId) from Items where iItemId = iParentItemId";
                        try
                        {
                            // The query returns the smallest item that is its own parent.
                            // Convert.ToInt16 throws for values above 32767, and the empty catch
                            // then leaves bInitOK false. A result of zero or less also keeps it
                            // false.
                            oSettings.Token.iItemId = Convert.ToInt16(oSettings.mdb.ExecuteIntScalar(sSQLStatement));
                            bInitOK = oSettings.Token.iItemId > 0;//if we have profile then it's ok to continue
                        }
                        catch 
                        { }
                    }
                }
                ////////////////////////////////////////////////////

                if (bInitOK)
                {
                    //Dispose the pre form that was created before
                    if (oPre1 != null)
                    {
                        try
                        {
                            // The first-run branch may already have closed this form; the empty
                            // catch covers that case so a fresh splash can still be created.
                            oPre1.Close();
                            oPre1.Dispose();
                        }
                        catch { }
                    }

                    try
                    {
                        oPre1 = new frmPre(oSettings);
                        oPre1.FormBorderStyle = FormBorderStyle.None;
                        oPre1.Show();
                    }
                    catch (Exception ex) 
                    {
                        EZMisc.CLogger.LogErr("Program.Main.Show Pre Failed!", ex);
                    }
                    try
                    {
                        // Run blocks until the main form closes. Form1 receives the new splash,
                        // not the one shown at the start.
                        Application.Run(new Form1(oSettings, oPre1));
                    }
                    catch (Exception ex)
                    {
                        EZMisc.CLogger.LogErr("Midalia Execution Failed!",ex);

                        EZMisc.CLogger.LogErr("Please Run Windows Update!");
                    }
                }
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("Program.Main.Last Step Failed!", ex);
            }


        }

        /// <summary>
        /// Handle UI Exceptions - log the error message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="t"></param>
        private static void UIThreadException(object sender, ThreadExceptionEventArgs t)
        {
            // Starts as Cancel so the Abort check at the end exits only when the user actually
            // chose Abort; Retry and Ignore let the application continue.
            DialogResult oDlgRslt = DialogResult.Cancel;
            try
            {
                CLogger.LogErr(string.Format("An application error occurred with the following information:\n\n{0}\n\nStack Trace:\n{1}", t.Exception.Message, t.Exception.StackTrace));

                oDlgRslt = ShowThreadExceptionDialog("Windows Forms Error");
            }
            catch
            {
                // Exit the application
                try
                {
                    // The user's answer here is ignored; finally always calls Application.Exit
                    // once even logging or the first dialog has failed.
                    MessageBox.Show("Fatal Windows Forms Error",
                        "Fatal Windows Forms Error",
                        MessageBoxButtons.AbortRetryIgnore,
                        MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }

            if (oDlgRslt == DialogResult.Abort)
                Application.Exit();
        }

        /// <summary>
        /// Handle Other Exceptions - log the error message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        

            try
            {
                // If the thrown object is not an Exception, this cast throws InvalidCastException
                // and the catch shows its message instead.
                Exception exOther = (Exception)e.ExceptionObject;
                string errorMsg = string.Format("An application error occurred with the following information:\n\n{0}\n\nStack Trace:\n{1}", exOther.Message, exOther.StackTrace);
                CLogger.LogErr(errorMsg);
            }
            catch (Exception exc)
            {
                    // MessageBox.Show takes the text first and the caption second, so the failure
                    // reason appears in the title bar.
                    MessageBox.Show("Fatal Non-UI Error","Fatal Non-UI Error. Could not write the error to the event log. Reason: " + exc.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Stop);
            }
            finally
            {
                // Runs on every path, so any exception that reaches this handler ends the
                // application.
                Application.Exit();
            }
        }

        private static DialogResult ShowThreadExceptionDialog(string title)
        {
            return MessageBox.Show("An application error occurred. Please contact the MidaLia",
                title,
                MessageBoxButtons.AbortRetryIgnore,
                MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Reports a first run when there are no items with a positive id, or no such subitems, or
        /// when "FirstTimeSuccess" does not convert to true. Convert.ToBoolean of a null string
        /// gives false, so a missing flag means first run. Any exception, including a
        /// FormatException for non-boolean text, is logged and also returns true.
        /// </summary>
        private static bool IsFirstRun(CSettings _Settings)
        {
            try
            {
                EZdb.CMdb oMdb = _Settings.mdb;
                if (Convert.ToInt32(oMdb.ExecuteScaler("SELECT COUNT(iItemId) FROM Items WHERE iItemId > 0")) == 0)
                    return true;
                if (Convert.ToInt32(oMdb.ExecuteScaler("SELECT COUNT(iSubItemId) FROM SubItems WHERE iSubItemId > 0")) == 0)
                    return true;
                return Convert.ToBoolean(oMdb.GetParam("FirstTimeSuccess")) == false;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("IsFirstRun",ex);
            }
            return true;
        }

        private static void LogDebug(string sInfo)
        {
            // Appends to a fixed file at the drive root, so writing needs permission there. Each
            // call adds a blank line, a date and time line, the indented text and a dashed
            // separator.
            using (var tw = System.IO.File.AppendText(@"C:\Debug.txt"))
            {
                tw.Write("\r\n");
                tw.WriteLine("{0} {1}", dt.Now().ToShortDateString(), dt.Now().ToLongTimeString());
                tw.WriteLine("  {0}", sInfo);
                tw.WriteLine("--------------------------------------------------------------");
                tw.Flush();
                tw.Close();
            }
        }
    }//MidaLia Progclass
}//MidaLia namespace
