/*
 * Builds and holds the application's runtime settings. Init picks a data folder through a chain of
 * flag files and folder checks, then opens or creates the local database, verifies and maintains
 * it, and fills a shared CInfoToken with paths, language, station mode, proxy, dictionary and
 * cache objects. Load then signs the station in, either from an encoded settings file whose
 * license date is still valid or through a login loop against a web service, and writes the result
 * back with SerializeToFile. Most state lives in Token, which the properties forward to, so Init
 * must run before the properties or Load are used. Smaller helpers store dates in encoded marker
 * files, combine license flags, match SMTP servers and run daily backups.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Drawing;
using System.Text;

using EZCommon;
using EZCommon.Cash_Interface;
using EZMisc;
using EZBrain;
using EZBrain.Cash;
using EZInvoice;
using EZdb;
using EZResMgr;

namespace MidaLia
{
    /// <summary>
    /// One instance carries the token, license data, database wrapper and debug state; it is passed
    /// as 'this' to the login and proxy dialogs and to CSpecialAgent.ClearXsls.
    /// </summary>
    public class CSettings
    {
        /// <summary>
        /// Shared settings object, created fresh by each Init call. Nearly every path, flag,
        /// language value and service object set in this class ends up here, and the Get&amp;Set
        /// properties read and write through it.
        /// </summary>
        public CInfoToken Token;
        /// <summary>
        /// License expiry date, read from the settings file by LoadFromFile or from the web service
        /// in Load. Load treats the station as licensed only while this date is later than
        /// dt.Now(), and SerializeToFile stores it as text.
        /// </summary>
        public DateTime dtLicense;
        public CAgent Agent;
        public CScheduler Scheduler;
        /// <summary>
        /// Database wrapper. Init constructs it several times: for the upgrade probe, after copying
        /// the blank database, and again before reading proxy details. IsFirstRun and Load(bool)
        /// use it directly, so Init must have run first.
        /// </summary>
        public CMdb mdb;
        /// <summary>
        /// Set once in Init from CLogger.GetDefaultDataDir() plus the log file name; every CMdb
        /// built here receives it through sLogFilePath.
        /// </summary>
        private string _sLogFilePath;
        public Form1 Frm;

        /// <summary>
        /// Marked volatile, so each read fetches the current value rather than one cached by
        /// another thread's view.
        /// </summary>
        public volatile bool bSendGreetingMails;

        /// <summary>
        /// Holds CLicense entries (type and expiry). LoadFromFile and both server paths in Load
        /// rebuild it from scratch. CalcLicenseType and SerializeToFile cast every element to
        /// CLicense, so only CLicense objects may be added.
        /// </summary>
        public ArrayList aLicenseLst;            //ArrayList 
        public System.Xml.Xsl.XslCompiledTransform transform;  //Xsl transform
        
        /// <summary>
        /// True when the NoPrint flag file existed at Init; an I/O error leaves the previous value.
        /// </summary>
        public bool bNoPrint;
        /// <summary>
        /// Init sets this to Blue unconditionally.
        /// </summary>
        public eCoatingStyle_t eCoatingStyle; //eCoatingStyle_t

        /********************************************/
        //Debug
        public bool bDebugMode;
        /// <summary>
        /// Start time of the current debug measurement. Init seeds it, so LogDebugEnd has a base
        /// even if LogDebugStart never ran.
        /// </summary>
        private DateTime _dtDebug;
        /// <summary>
        /// Remark passed to the last LogDebugStart in debug mode; Init starts it empty.
        /// </summary>
        private string _sDebug;
        /*******************************************/

        #region Get&Set
        public Int32 iCurrUserId
        {
            // Every property in this region forwards to the same-named member of Token, so reading
            // one before Init has created Token throws NullReferenceException. The getter-only
            // ones are filled through Token directly, by LoadFromFile and by the login path of
            // Load(bool).
            get { return Token.iCurrUserId; }
            set { Token.iCurrUserId = value; }
        }
        public AppMode eAppMode
        {
            get { return Token.eAppMode; }
            set { Token.eAppMode = value; }
        }
        public Int32 iLang
        {
            get { return Token.iLang; }
        }
        public string sUsrName
        {
            get { return Token.sUsrName; }
        }
        public string sPwd
        {
            get { return Token.sPwd; }
            set { Token.sPwd = value; }
        }
        public Int32 iUserId
        {
            get { return Token.iUserId; }
        }
        public string sMdbPath
        {
            get { return Token.sMdbPath; }
        }
        public bool bFirstRun
        {
            get { return Token.bFirstRun; }
            set { Token.bFirstRun = value; }
        }
        public bool bNewVer
        {
            get { return Token.bNewVer; }
            set { Token.bNewVer = value; }
        }
        #endregion

        /// <summary>
        /// Runs start-up in this order: token, flag files, data folder choice, optional folder pick
        /// from a list, EZConfig.xml, log size check, database open or creation, style sheet
        /// refresh, currency symbols, verify/repair, periodic maintenance, language, station mode,
        /// offline flag, dictionary, print settings and cache. Most steps catch and log their own
        /// errors so later steps still run. It returns false when the configured database is
        /// missing after EZConfig.xml, when the blank database cannot be produced, when RunMaint
        /// runs and fails, or when an exception reaches the outer handler.
        /// </summary>
        public bool Init()
        {
            bool bRetVal = true;
            bool bIsFirstTime = false;
            bool bShowMsg = true;
            bool bDevFlag = false;
            // Trail of the branches taken. It is written to the log only by the outer catch, to
            // show how far Init got before failing.
            string sLog = "";
            try
            {
                sLog += "\nBegin";

                // A new token is made on every call, so calling Init again discards everything the
                // previous token held, including the cache and dictionary.
                Token = new CInfoToken();
                Token.Forms = new FormsCollection();
                Token.bReplEnabled = true;                              //just set it in CSettings_Token, so in next machine might ask to change
                Token.ResChangedEvent = new CResChangedEvent();
                Token.DisplayConnectToServer_Event = new CDisplayConnectToServer_Event();
                Token.GeneralEvent = new CGeneralEvent();
                Token.eUserPermission = eUserPermission_t.eNone;

                sLog += "\nBegin 2";

                _dtDebug = dt.Now();
                _sDebug = "";
                sLog += "\nBegin 3";

                eCoatingStyle = eCoatingStyle_t.Blue;
                try
                {
                    // File.Exists returns false instead of throwing on most failures, so in
                    // practice the data folder message box near the end of the log step appears
                    // only when this flag file exists.
                    bShowMsg = File.Exists("C:\\MidaLia\\bShowMsg.txt");
                }
                catch { }
                try
                {
                    // Debug mode depends only on this file's presence; it gates LogDebugStart.
                    bDebugMode = File.Exists("C:\\DebugFlag.txt");
                }
                catch { }
                //'************************************************************************
                //'* Set directories
                //'************************************************************************
                sLog += "\nSet Directories";
                // Declared here but first assigned in the station mode step after the language is
                // loaded.
                eStationMode_t eStationMode;
                try
                {
                    //Printer 
                    try { bNoPrint = File.Exists("C:\\MyFlags\\NoPrint.txt"); }
                    catch { }
                    //Flags
                    try { bDevFlag = File.Exists("C:\\MyFlags\\DevFlag.txt"); }
                    catch { }

                    //============================================================
                    // Opening MidaLia on first time or loading wen DB is Local
                    //Data directory
                    if (bDevFlag)
                    {
                        // Developer layout: data lives in a fixed LocalHost folder on C, or on D
                        // when C lacks it. Images, scripts and queries point into a source tree;
                        // on D the Scripts folder there is probed, and the C tree is used when it
                        // is absent.
                        if (Directory.Exists("C:\\MidaLia_LocalHost\\"))
                        {
                            Token.sDataDir = "C:\\MidaLia_LocalHost\\";
                            Token.sXmlXslDir = Token.sDataDir + "XMLXSL\\";
                            Token.sCssDir = Token.sDataDir + "Css\\";
                            Token.sImagesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Images\\";
                            Token.sScriptsDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                            Token.sQueriesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Queries\\";
                            // The images path is stored with forward slashes, as in the other
                            // branches that set it, so every layout yields the same slash style.
                            Token.sImagesDir = Token.sImagesDir.Replace("\\", "/");
                        }
                        else
                        {
                            Token.sDataDir = "D:\\MidaLia_LocalHost\\";
                            Token.sXmlXslDir = Token.sDataDir + "XMLXSL\\";
                            Token.sCssDir = Token.sDataDir + "Css\\";
                            // sImagesDir briefly holds the D Scripts path only as a probe for
                            // Directory.Exists; both branches below overwrite it.
                            Token.sImagesDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                            if (Directory.Exists(Token.sImagesDir))
                            {
                                Token.sImagesDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Images\\";
                                Token.sScriptsDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                                Token.sQueriesDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Queries\\";
                            }
                            else
                            {
                                Token.sImagesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Images\\";
                                Token.sScriptsDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                                Token.sQueriesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Queries\\";
                            }
                            Token.sImagesDir = Token.sImagesDir.Replace("\\", "/");
                        }
                    }
                    else
                    {
                        // Both stay empty if the special folder cannot be resolved, which makes
                        // the checks below probe paths starting with a backslash, that is,
                        // relative to the current drive's root.
                        string sAppDataFolder_Roaming = "";
                        string sAppDataFolder_Local = "";
                        try { sAppDataFolder_Roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
                        catch { }
                        try { sAppDataFolder_Local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
                        catch { }
                        // Data folder priority for the normal layout: a ForceHere.txt on D, then
                        // one on C, then a marker file under roaming and then under local
                        // application data, then an existing C folder, then an existing D folder.
                        // After those, a folder is created on C or D depending on the drive type,
                        // with roaming application data as the last resort.
                        if (File.Exists("D:\\MidaLia\\ForceHere.txt"))
                        {
                            sLog += "\nD:\\MidaLia";
                            Token.sDataDir = "D:\\MidaLia\\";
                        }
                        else if (File.Exists("C:\\MidaLia\\ForceHere.txt"))
                        {
                            sLog += "\nC:\\MidaLia";
                            Token.sDataDir = "C:\\MidaLia\\";
                        }
                        else if (File.Exists(sAppDataFolder_Roaming + "\\MidaLia\\MidaliaRoaming.txt") || File.Exists(sAppDataFolder_Roaming + "\\MidaLia\\ForceHere.txt"))
                        {
                            sLog += "\nsAppDataFolder_Roaming";
                            Token.sDataDir = sAppDataFolder_Roaming + "\\MidaLia\\";
                        }
                        else if (File.Exists(sAppDataFolder_Local + "\\MidaLia\\MidaliaRoaming.txt") || File.Exists(sAppDataFolder_Local + "\\MidaLia\\ForceHere.txt"))
                        {
                            sLog += "\nsAppDataFolder_Local";
                            Token.sDataDir = sAppDataFolder_Local + "\\MidaLia\\";
                        }
                        else
                        {
                            if (Directory.Exists("C:\\MidaLia"))
                            {
                                sLog += "\nC:\\MidaLia";
                                Token.sDataDir = "C:\\MidaLia\\";
                            }
                            else
                            {
                                try
                                {
                                    bool bDataDir_OK = false;
                                    if (Directory.Exists("D:\\Midalia"))
                                    {
                                        sLog += "\nD:\\MidaLia";
                                        Token.sDataDir = "D:\\MidaLia\\";
                                        bDataDir_OK = true;
                                    }
                                    else
                                    {
                                        sLog += "\nelse";
                                        try
                                        {
                                            // When D: is not reported as a fixed drive, the data
                                            // folder is created on C and seeded from the Program
                                            // Files copy on C. Otherwise it is created on D and
                                            // seeded from the matching path on D.
                                            if (EZMisc.CMisc.GetDriveType("D:") != Convert.ToInt32(EZMisc.CMisc.eDriveType_t.DRIVE_FIXED))
                                            {
                                                sLog += "\n!bDIsRegularDrive";
                                                Token.sDataDir = "C:\\MidaLia\\";

                                                try
                                                {
                                                    Directory.CreateDirectory(Token.sDataDir);
                                                    string sDataDir = "C:\\Program Files\\MidaLia\\";
                                                    string sDataFile = "Calrarex.mdb";
                                                    if (File.Exists(sDataDir + sDataFile))
                                                    {
                                                        // Seed files are copied without overwrite. A copy
                                                        // that throws lands in the catch and leaves
                                                        // bDataDir_OK false, so the roaming fallback below
                                                        // takes over.
                                                        File.Copy(sDataDir + sDataFile, Token.sDataDir + sDataFile, false);
                                                    }
                                                    sDataFile = "Settings.dat";
                                                    if (File.Exists(sDataDir + sDataFile))
                                                    {
                                                        File.Copy(sDataDir + sDataFile, Token.sDataDir + sDataFile, false);
                                                    }
                                                    // bNewVer forces the style sheet refresh (ClearXsls)
                                                    // later in Init, even when Hotel.css already exists.
                                                    bNewVer = true;
                                                    bDataDir_OK = true;
                                                }
                                                catch (Exception e)
                                                {
                                                    CLogger.LogErr("CSettings.Init.CreateDirectory" + Token.sDataDir, e);
                                                }
                                            }
                                            else
                                            {
                                                sLog += "\nToken.sDataDir = D:\\MidaLia";
                                                Token.sDataDir = "D:\\MidaLia\\";
                                                // These steps have no try of their own. A failure
                                                // here is caught by the surrounding handler that
                                                // logs bDataDir_OK, which is still false, so the
                                                // roaming fallback runs.
                                                Directory.CreateDirectory(Token.sDataDir);

                                                string sDataDir = "D:\\Program Files\\MidaLia\\";
                                                string sDataFile = "Calrarex.mdb";
                                                if (File.Exists(sDataDir + sDataFile))
                                                {
                                                    File.Copy(sDataDir + sDataFile, Token.sDataDir + sDataFile, false);
                                                }
                                                sDataFile = "Settings.dat";
                                                if (File.Exists(sDataDir + sDataFile))
                                                {
                                                    File.Copy(sDataDir + sDataFile, Token.sDataDir + sDataFile, false);
                                                }
                                                bNewVer = true;
                                                bDataDir_OK = true;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            CLogger.LogErr("CSettings.Init.CreateDirectory.bDataDir_OK" + bDataDir_OK.ToString(), e);
                                        }
                                        // Reached when neither drive folder was set up. The
                                        // roaming application data folder is used, and a marker
                                        // file is placed there so the roaming check above selects
                                        // this folder directly on the next start.
                                        if (!bDataDir_OK)
                                        {
                                            sLog += "\nNo Permissions on C && D";
                                            Token.sDataDir = sAppDataFolder_Roaming + "\\MidaLia\\";
                                            try
                                            {
                                                if (!Directory.Exists(Token.sDataDir))
                                                {
                                                    Directory.CreateDirectory(Token.sDataDir);
                                                }
                                                try
                                                {
                                                    // Only the marker file's existence is used later;
                                                    // the returned stream is not kept.
                                                    File.Create(Token.sDataDir + "\\MidaliaRoaming.txt");
                                                }
                                                catch (Exception e)
                                                {
                                                    CLogger.LogErr("CSettings.Init.File.Create Failed: " + Token.sDataDir + "\\MidaliaRoaming.txt", e);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                CLogger.LogErr("CSettings.Init.CreateDirectory Failed: " + Token.sDataDir, e);
                                            }
                                        }
                                        //**************** css
                                        try
                                        {
                                            // Seeds the Css folder from the XmlXsl folder under
                                            // the working directory. The second file is copied
                                            // only when the first exists, and since File.Copy does
                                            // not overwrite, existing targets cause an exception
                                            // that is only logged.
                                            Directory.CreateDirectory(Token.sDataDir + "Css");
                                            string sFolderCss = Environment.CurrentDirectory + "\\XmlXsl\\";
                                            if (System.IO.File.Exists(sFolderCss + "hotel.css"))
                                            {
                                                System.IO.File.Copy(sFolderCss + "hotel.css", Token.sDataDir + "Css\\Hotel.css");
                                                System.IO.File.Copy(sFolderCss + "hotel_1.css", Token.sDataDir + "Css\\Hotel_1.css");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            CLogger.LogErr("CSettings.Init.CreateDirectory.Css Failed: " + Token.sDataDir, e);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    CLogger.LogErr("Settings.Init.SetDirectories.Step2", e);
                                    // If anything in this fallback chain throws, the parent of the
                                    // current working directory becomes the data folder.
                                    Token.sDataDir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory) + "\\";
                                }
                            }
                        }
                        // An EZData_2 subfolder means the data folder holds several data sets in
                        // EZData_n folders. The user picks one in a list dialog before anything
                        // else reads from the data folder.
                        if (Directory.Exists(Token.sDataDir + "EZData_2"))
                        {
                            #region List<string> Hotels
                            List<string> Hotels = new List<string>();
                            try
                            {
                                if (File.Exists(Token.sDataDir + "HotelsList.txt"))
                                {
                                    // Display names are read line by line using code page 1255. A
                                    // missing or unreadable file is only logged, and the default
                                    // names below are used.
                                    string[] sLines = System.IO.File.ReadAllLines(Token.sDataDir + "HotelsList.txt", System.Text.Encoding.GetEncoding(1255));
                                    for (int l = 0; l < sLines.Length; l++)
                                    {
                                        Hotels.Add(sLines[l]);
                                    }

                                }
                                else
                                {
                                    CLogger.LogErr("HotelsList.txt Not exists: " + Token.sDataDir + "HotelsList.txt");
                                }
                            }
                            catch (Exception ex)
                            {
                                CLogger.LogErr("Read HotelsList Failed", ex);
                            }
                            // Pads the name list to ten entries named 'Hotel n'. For example, with
                            // three names read, entries 3..9 become 'Hotel 4'..'Hotel 10'; a
                            // longer file keeps all its lines.
                            for (int i = Hotels.Count; i < 10; i++)
                            {
                                Hotels.Add("Hotel " + (i + 1).ToString());
                            }

                            ArrayList Lst = new ArrayList();
                            for (int i = 0; i < Hotels.Count; i++)
                            {
                                // Entry 0 is always offered and stands for the base data folder.
                                // Entry i is offered only if folder EZData_(i+1) exists, so each
                                // key is the list index rather than the folder number.
                                if (i == 0 || Directory.Exists(Token.sDataDir + "EZData_" + (i + 1).ToString()))
                                {
                                    EZMiscForms.CListItemPlusDefValue C = new EZMiscForms.CListItemPlusDefValue();
                                    C.sKey = i.ToString();
                                    C.sText = Hotels[i];
                                    Lst.Add(C);
                                }
                            }
                            #endregion
                            Point tmpPnt = new Point(100, 100);
                            EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList D = new EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList(this.Token, mdb, tmpPnt.X - 5, tmpPnt.Y - 5);
                            D.sCaption = "select Hotel:";
                            D.Lst = Lst;
                            D.bMultiLineSelection = false;
                            D.bIsTouchScreen = false;
                            D.ShowDialog();
                            // Key 0 or a cancelled dialog keeps the base folder. Key k > 0 appends
                            // EZData_(k+1); for example, picking key 2 selects EZData_3.
                            if (D.DialogResult == DialogResult.OK)
                            {
                                int iAdd2Val = 0;
                                iAdd2Val = Convert.ToInt32(D.RetVal.sKey);
                                if (iAdd2Val > 0)
                                {
                                    Token.sDataDir = Token.sDataDir + "EZData_" + (iAdd2Val + 1).ToString() + "\\";
                                }
                            }
                        }
                        // The chosen folder is created if needed. If it still does not exist
                        // afterwards, the parent of the working directory is used instead.
                        try
                        {
                            if (!System.IO.Directory.Exists(Token.sDataDir))
                            {
                                System.IO.Directory.CreateDirectory(Token.sDataDir);
                            }
                        }
                        catch (Exception e)
                        {
                            CLogger.LogErr("Directory.CreateDirectory(sDataDir) " + Token.sDataDir, e);
                        }
                        if (!System.IO.Directory.Exists(Token.sDataDir))
                        {
                            Token.sDataDir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory) + "\\";
                        }
                        // The derived folders always follow the final data folder.
                        // Token.sXmlXsl_Dir uses the eLang the new token holds now, because Init
                        // reads the language from the database only later. Creation errors are
                        // ignored silently.
                        Token.sXmlXslDir = Token.sDataDir + "XmlXsl\\";
                        Token.sCssDir = Token.sDataDir + "Css\\";
                        try
                        {
                            if (!System.IO.Directory.Exists(Token.sXmlXsl_Dir(Token.eLang)))
                            {
                                System.IO.Directory.CreateDirectory(Token.sXmlXsl_Dir(Token.eLang));

                            }

                            if (!System.IO.Directory.Exists(Token.sCssDir))
                            {
                                System.IO.Directory.CreateDirectory(Token.sCssDir);
                            }
                        }
                        catch (Exception)
                        {
                        }


                        //'Pictures
                        if (System.IO.Directory.Exists("D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\") && !System.IO.File.Exists("C:\\LikeUsers.txt"))
                        {
                            // Images, scripts and queries come from a source tree on D, or else on
                            // C, when that tree's Scripts folder exists and C:\\LikeUsers.txt is
                            // absent. That file forces the working directory layout below.
                            Token.sImagesDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Images\\";
                            Token.sScriptsDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                            Token.sQueriesDir = "D:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Queries\\";
                        }
                        else if (System.IO.Directory.Exists("C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\") && !System.IO.File.Exists("C:\\LikeUsers.txt"))
                        {
                            Token.sImagesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Images\\";
                            Token.sScriptsDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Scripts\\";
                            Token.sQueriesDir = "C:\\CALRAREX\\Client\\MIDALIA\\MIDALIA\\CalrarexClient\\Queries\\";
                        }
                        else
                        {
                            Token.sImagesDir = System.Environment.CurrentDirectory + "\\Images\\";
                            // An images path under the working directory that contains '(' is
                            // replaced by an Images folder inside the data directory.
                            if (Token.sImagesDir.IndexOf("(") > -1)
                            {
                                Token.sImagesDir = Token.sDataDir + "Images\\";
                            }

                            Token.sScriptsDir = System.Environment.CurrentDirectory + "\\Scripts\\";
                            Token.sQueriesDir = System.Environment.CurrentDirectory + "\\Queries\\";
                        }
                        Token.sImagesDir = Token.sImagesDir.Replace("\\", "/");
                    }
                    //============================================================ 
                    System.Data.DataSet dsConfig = new System.Data.DataSet();
                    // EZConfig.xml in the data folder is read for every layout, the developer one
                    // included.
                    string sConfig = Token.sDataDir + "EZConfig.xml";
                    if (System.IO.File.Exists(sConfig))
                    {
                        System.IO.FileStream fs = new System.IO.FileStream(sConfig, System.IO.FileMode.Open);
                        try
                        {
                            dsConfig.ReadXml(fs);
                            if (dsConfig.Tables.Count > 0)
                            {
                                string sFileTmp = "";
                                // Only the first row of the first table is read. A missing row or
                                // column throws, is logged, and Init carries on.
                                sFileTmp = dsConfig.Tables[0].Rows[0]["LocalNetwork_DataDir"].ToString();
                                Token.sDataDir_LocalNetwork = sFileTmp;
                                // After the local network folder is set, the database path
                                // reported by Token must exist. Otherwise Init shows the path and
                                // returns false; the finally block still closes the stream.
                                if (!System.IO.File.Exists(Token.sMdbPath))
                                {
                                    MessageBox.Show("File Not Exists " + Token.sMdbPath);
                                    CLogger.LogErr("sDataDir_LocalNetwork.FileNotExists " + Token.sMdbPath);
                                    return false;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            CLogger.LogErr("CSettings.Init.EZConfig.xml", e);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                    /**********************************************************************/
                }
                catch (Exception e)
                {
                    MessageBox.Show("Settings.Init.Directories " + e.Message);
                    CLogger.LogErr("CSettings.Init.Directories", e);
                }
                /**********************************************************************/
                /* Log file */
                _sLogFilePath = CLogger.GetDefaultDataDir() + "ErrLog.txt";
                try
                {
                    // Deletes the log once it is over 20,000,000 bytes and then writes a first
                    // entry; otherwise it records the current size. A missing log also gets a
                    // first entry.
                    if (File.Exists(sLogFilePath))
                    {
                        FileInfo fi = new FileInfo(sLogFilePath);
                        if (fi.Length > 20000000)
                        {
                            File.Delete(sLogFilePath);
                            CLogger.LogErr("Init Log Error");
                        }
                        else
                        {
                            CLogger.LogErr("Log Exists, Length: " + fi.Length.ToString());
                        }
                    }
                    else
                    {
                        CLogger.LogErr("Init Log Error");
                    }
                }
                catch (Exception e)
                {
                    CLogger.LogErr("Error, Check Log File Size", e);
                }
                CLogger.LogErr("Data Directory: " + Token.sDataDir);
                CLogger.LogErr("sImagesDir: " + Token.sImagesDir);
                CLogger.LogErr("sMdbPath: " + Token.sMdbPath);
                if (bShowMsg)
                {
                    MessageBox.Show("Data Directory: " + Token.sDataDir);
                }
                /**********************************************************************/
                if (File.Exists(Token.sMdbPath))
                {
                    // For an existing database, a probe query that returns null or throws marks it
                    // 'Blind', which runs Upgrade4. Every failure in this block is swallowed or
                    // logged so that start-up continues.
                    try       //*************** Upgrade DB.sdf
                    {
                        mdb = new CMdb(Token, sLogFilePath);
                        bool Blind = false;
                        try
                        { Blind = mdb.ds("select * from Items where 1 = 2") == null; }
                        catch
                        { Blind = true; }
                        try
                        {
                            if (Blind)
                            {
                                mdb.Upgrade4();
                            }
                        }
                        catch (Exception e)
                        {
                            CLogger.LogErr("CSettings.Init.Upgrade db", e);
                        }
                    }
                    catch
                    { }
                    try
                    {
                        // A fresh CMdb replaces the one used for the upgrade, and the stored proxy
                        // details are copied into the token.
                        mdb = new CMdb(Token, sLogFilePath);
                        EZMisc.CProxyDetails ProxyDetails = new EZMisc.CProxyDetails();
                        mdb.FillUpProxyDetails(ref ProxyDetails);
                        Token.ProxyDetails = ProxyDetails;
                    }
                    catch (Exception e)
                    {
                        CLogger.LogErr("Copy Blank.mdb to Calrarex.mdb when need", e);
                    }
                }
                else
                {
                    #region Not File.Exists(Token.sMdbPath) - copy the blank database
                    bIsFirstTime = true;
                    try
                    {
                        // No database file yet: the needed folders are created, Blank.sdf is
                        // copied from the working directory to the database path, and Upgrade4
                        // runs on it.
                        if (!System.IO.Directory.Exists(Token.sDataDir))
                        {
                            System.IO.Directory.CreateDirectory(Token.sDataDir);
                        }
                        if (!System.IO.Directory.Exists(Token.sXmlXsl_Dir(Token.eLang)))
                        {
                            System.IO.Directory.CreateDirectory(Token.sXmlXsl_Dir(Token.eLang));
                        }

                        if (!System.IO.Directory.Exists(Token.sCssDir))
                        {
                            System.IO.Directory.CreateDirectory(Token.sCssDir);
                        }

                        try
                        {
                            System.IO.File.Copy(System.Environment.CurrentDirectory + "\\Blank.sdf", Token.sMdbPath);
                            mdb = new CMdb(Token, sLogFilePath);
                            mdb.Upgrade4();  //change DB Values
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Failed Copy " + System.Environment.CurrentDirectory + "\\Blank.sdf to " + Token.sMdbPath + "\n" + e.Message,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // If the first copy fails, the user sees the error and a second copy
                            // is tried from a fixed source-tree path. If that throws too, the
                            // outer catch logs it and Init returns false.
                            System.IO.File.Copy("D:\\CALRAREX\\Client\\Blank.sdf", Token.sMdbPath);
                        }
                        /*****************/
                        if (System.IO.File.Exists(Token.sMdbPath))
                        {
                            // Init continues only if a database file now exists; the style sheets
                            // are then regenerated through CSpecialAgent.ClearXsls.
                            mdb = new CMdb(Token, sLogFilePath);
                            CSpecialAgent.ClearXsls(this, mdb);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        CLogger.LogErr("CSettings.Init", e);
                        return false;
                    }
                    #endregion
                }

                /************************************************/
                /* Copy to local CS */
                try
                {
                    // Regenerates the style sheets when Hotel.css is missing or bNewVer is set.
                    // The step is skipped when no database object exists.
                    if (!System.IO.File.Exists(Token.sCssDir + "Hotel.css") || bNewVer)
                    {
                        if (mdb != null)
                        {
                            CSpecialAgent.ClearXsls(this, mdb);
                        }
                    }
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.init.Hotel.css", e);
                }
                /************************************************/
                /**********************************************************************/
                /* Currency Symbols */

                try
                {
                    System.Globalization.CultureInfo ci;
                    try
                    {
                        // Symbols are stored at fixed indexes 0..3 from four cultures. Only the
                        // first has its own try, so if that culture fails the other three are
                        // still set.
                        ci = new System.Globalization.CultureInfo("he-IL");
                        Token.lstCurrencyInfo.SetCurrencySymbol((short)0, ci.NumberFormat.CurrencySymbol);
                    }
                    catch
                    { }
                    ci = new System.Globalization.CultureInfo("en-US");
                    Token.lstCurrencyInfo.SetCurrencySymbol((short)1, ci.NumberFormat.CurrencySymbol);
                    ci = new System.Globalization.CultureInfo("fr-FR");
                    Token.lstCurrencyInfo.SetCurrencySymbol((short)2, ci.NumberFormat.CurrencySymbol);
                    ci = new System.Globalization.CultureInfo("en-GB");
                    Token.lstCurrencyInfo.SetCurrencySymbol((short)3, ci.NumberFormat.CurrencySymbol);
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.Init.Token.sCurrencySymbol", e);
                }
                /***********************************************************************/
                /* Verify db */
                try
                {
                    // A failed Verify triggers Repair. Either way, bRetVal is reset to true, so a
                    // damaged database only shows in the log and does not stop start-up. A null
                    // mdb throws here and is logged.
                    bRetVal = mdb.Verify();
                    if (!bRetVal)
                    {
                        bRetVal = mdb.Repair();
                        if (!bRetVal)
                        {
                            CLogger.LogErr("CSettings.Init.RunMaint");
                        }
                    }
                    bRetVal = true;
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.Verify+Repair", e);
                }
                /**********************************************************************/
                /* Runmaint */
                try
                {
                    // Maintenance runs when the last shrink was 14 or more whole days ago; an
                    // unreadable date falls back to 2001-01-01. For example, a shrink 13 days and
                    // some hours ago gives Days 13 and is skipped. RunMaint's result stays in
                    // bRetVal, so a failed run makes Init return false, and the date is saved only
                    // on success.
                    DateTime sTmp = System.Convert.ToDateTime("2001-01-01");
                    try { sTmp = mdb.GetdtParam("dtLastShrink"); }
                    catch { }
                    if ((DateTime.Now - sTmp).Days > 13)
                    {
                        bRetVal = mdb.RunMaint();
                        if (bRetVal)
                        {
                            mdb.SetParam("dtLastShrink", DateTime.Now);
                        }
                    }
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.RunMaint", e);
                }
                /****************************************************************************/
                /* Language */
                try
                {
                    int iLang = 0;
                    // A missing or non-numeric iLang falls back to 0. Language 0 sets eDirRight as
                    // the layout direction; any other value sets eDirLeft.
                    try { iLang = System.Convert.ToInt32(mdb.GetParam("iLang")); }
                    catch { iLang = 0; }
                    Token.eLang = (eLang_t)iLang;
                    Token.eLangDir = iLang == 0 ? eDir_t.eDirRight : eDir_t.eDirLeft;

                    // Caches translated button captions in the token. The first four use the
                    // Translate overload with a leading true; 'No' uses the two-argument overload.
                    Token.sTranslation_OK = mdb.Translate(true, "OK", Token.eLang);
                    Token.sTranslation_Cancel = mdb.Translate(true, "Cancel", Token.eLang);
                    Token.sTranslation_TryAgain = mdb.Translate(true, "Retry", Token.eLang);
                    Token.sTranslation_Yes = mdb.Translate(true, "Yes", Token.eLang);
                    Token.sTranslation_No = mdb.Translate("No", Token.eLang);
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.Set Lang", e);
                }


                /***********************************************************************/
                eStationMode = eStationMode_t.eNormal;
                try
                {
                    // A missing or non-numeric value throws, is logged, and leaves eNormal. The
                    // raw text is logged only when Token.iItemId is 6699.
                    string sTmp = mdb.GetParam("eStationMode");
                    if (Token.iItemId == 6699)
                    {
                        CLogger.LogErr(String.Format("eStationMode: [{0}]", sTmp));
                    }
                    eStationMode = (eStationMode_t)Convert.ToInt32(sTmp);
                }
                catch (Exception e)
                {
                    CLogger.LogErr("CSettings.Set Station Mode", e);
                }
                Token.eStationMode = eStationMode;
                // In normal mode, a ThinCashReg.txt file in the data folder switches the station
                // to thin cash register mode.
                if (eStationMode == eStationMode_t.eNormal)
                {
                    if (File.Exists(Token.sDataDir + "ThinCashReg.txt"))
                    {
                        Token.eStationMode = eStationMode_t.eThinCashRegister;
                    }
                }
                /*****************************************************************************/
                /*Off Line*/
                try
                {
                    // Temporary offline is on only when the stored text equals exactly what
                    // true.ToString() produces.
                    Token.bTempOffLine = mdb.GetParam("bForceOffLine") == true.ToString();
                }
                catch { }

                /*Dictionary*/
                try
                {
                    // The dictionary and messages are built for the language set above, so this
                    // step must follow it; failures are ignored silently.
                    Token.Dictionary = new EZResMgr.CDictionary(mdb, Token.eLang);
                    Token.Msgs = new EZResMgr.CMsgs(mdb, Token.eLang);
                    Token.Dictionary.Init();
                }
                catch { }
                /*Cash Ripo*/
                Token.CashRipo = new EZdb.CCashRipo(Token, mdb, Token.eLang);
                /*Print_Settings*/
                Token.PrintSettings = new CPrintSettings();
                // Unlike the earlier steps, the cash repository, print settings, SetNewParams and
                // cache creation are not individually guarded. An exception here goes to the outer
                // catch, which logs sLog and returns false.
                Token.PrintSettings.Init(mdb);

                // SetNewParams reads Token.eLang, so it must run after the language step.
                SetNewParams();

                /*Init Cash*/
                Token.Cash = new CCash(new CDBInterface(mdb));
                // In offline client mode, every cache table is first marked untrusted, then the
                // listed tables are marked trusted again. Reversing the order would leave all of
                // them untrusted.
                if (Token.eAppMode == AppMode.eClientOffLine)
                {
                    foreach (BCCash_Table tbl in Token.Cash.lstCashTables)
                    {
                        tbl.bTrustCash = false;
                    }
                    Token.Cash.Orders.bTrustCash = true;
                    Token.Cash.ResLines.bTrustCash = true;
                    Token.Cash.Adds.bTrustCash = true;
                    Token.Cash.AddsMnged.bTrustCash = true;
                    Token.Cash.Items.bTrustCash = true;
                    Token.Cash.SubItems.bTrustCash = true;
                    Token.Cash.Activities.bTrustCash = true;
                    Token.Cash.Clients.bTrustCash = true;
                    Token.Cash.Dictionary.bTrustCash = true;
                    Token.Cash.ItemExtrasPriceList.bTrustCash = true;
                    Token.Cash.ServiceWorkers.bTrustCash = true;
                    Token.Cash.tblSIRoomsNames.bTrustCash = true;
                    Token.Cash.WorkersScheduler.bTrustCash = true;
                }
            }
            catch (Exception e)
            {
                // The outer handler logs the exception together with the sLog trail and makes Init
                // return false; the safe mode check below still runs.
                CLogger.LogErr("CSettings.init.just in case", e);
                CLogger.LogErr(sLog);
                bRetVal = false;
            }

            try
            {
                // safemode.txt is resolved against the current working directory, not the data
                // folder.
                if (System.IO.File.Exists("safemode.txt"))
                {
                    Token.bSafeMode = true;
                }
                else
                {
                    Token.bSafeMode = false;
                }
            }
            catch
            { }

            CLogger.LogErr("CSettings.Init, End" + bRetVal.ToString());
            return bRetVal;
        }
        /***************************************************************************/
        private void SetNewParams()
        {
            // Stores an iCountryCode of '109' for the current item, but only when none is stored
            // and the language is Hebrew; any error is ignored.
            try
            {
                if (mdb.GetParam(Token.iItemId, "iCountryCode") == null && Token.eLang == eLang_t.Hebrew)
                {
                    mdb.SetParam(Token.iItemId, "iCountryCode", "109");
                }
            }
            catch { }

        }


        /// <summary>
        /// Prepares the Backup folder, renaming a 'Buckup' folder to 'Backup' when only the former
        /// exists, and places the archiver there. It then runs CBk.DailyBackup with the configured
        /// folder and, when no folder is configured, a second time with the My Documents flag.
        /// Folder errors propagate to the caller; otherwise the method returns true.
        /// </summary>
        public bool RunDailyBackup()
        {
            if (Directory.Exists(Token.sDataDir + "Buckup") && !Directory.Exists(Token.sDataDir + "Backup"))
            {
                Directory.Move(Token.sDataDir + "Buckup", Token.sDataDir + "Backup");
            }
            bool bRetVal = true;

            if (!Directory.Exists(Token.sDataDir + "Backup"))
            {
                Directory.CreateDirectory(Token.sDataDir + "Backup");
            }

            #region rar
            try
            {
                if (!File.Exists(Token.sDataDir + "Backup\\rar.exe"))
                {
                    // The archiver is kept in the images folder under a .jpg name and copied into
                    // Backup only when missing; copy errors are ignored.
                    File.Copy(Token.sImagesDir + "rar.exe.jpg", Token.sDataDir + "Backup\\rar.exe", false);
                }
            }
            catch { }
            #endregion

            #region bBackup & sBkupFolder & bBackupToMyDocuments
            bool bBackup;
            try
            {
                // Daily backup defaults to on: a null, empty or unparsable bDailyBackup value all
                // give true.
                string sTmp = mdb.GetParam("bDailyBackup");
                if (sTmp == null || sTmp == "")
                {
                    sTmp = "True";
                }
                bBackup = System.Convert.ToBoolean(sTmp);
            }
            catch
            { bBackup = true; }
            if (bBackup)
            {
                string sBkupFolder;
                try
                {
                    // The backup folder is read per item with GetParamLong; null or any error
                    // yields an empty string.
                    string sTmp = mdb.GetParamLong(Token.iItemId, "sBkupFolder");
                    if (sTmp == null)
                    {
                        sTmp = "";
                    }
                    sBkupFolder = sTmp;
                }
                catch
                { sBkupFolder = ""; }
                CBk.DailyBackup(Token, Token.sDataDir, sBkupFolder);
                /***************************************************/
                if (sBkupFolder.Length == 0)
                {
                    // Only when no folder is configured is the second overload called.
                    // bBackupToMyDocuments defaults to false when missing, empty or unparsable.
                    bool bBackupToMyDocuments;
                    try
                    {
                        string sTmp = mdb.GetParam(Token.iItemId, "bBackupToMyDocuments");
                        if (sTmp == null || sTmp == "")
                        {
                            sTmp = "False";
                        }
                        bBackupToMyDocuments = System.Convert.ToBoolean(sTmp);
                    }
                    catch
                    { bBackupToMyDocuments = false; }
                    CBk.DailyBackup(Token, Token.sDataDir, bBackupToMyDocuments);
                }
            }
            #endregion

            return bRetVal;
        }
        /// <summary>
        /// Returns the path Init built. It is null until Init has run.
        /// </summary>
        public string sLogFilePath
        {
            get { return _sLogFilePath; }
        }

        /// <summary>
        /// Runs the sign-in flow without forcing the login form, then replaces mdb with a new CMdb
        /// built from the token Load(bool) may have updated.
        /// </summary>
        public bool Load()
        {
            bool bRetVal = Load(false);
            mdb = new CMdb(Token, sLogFilePath);
            return bRetVal;
        }

        /// <summary>
        /// Stored credentials are used unless bForceLoginForm is set or IsFirstRun reports an
        /// incomplete database, and an expired stored license is refreshed from the web service.
        /// Otherwise a loop shows the login form, handles proxy settings, checks the service is
        /// reachable, and fetches client details and licenses, saving them with SerializeToFile.
        /// The local time marker is written on every exit.
        /// </summary>
        public bool Load(bool bForceLoginForm)
        {
            bool bRetVal = false;
            bool bContinue = true;

            System.Data.DataSet dsRepl = null;
            CWebService oService = null;

            bool bIsFirstRun = IsFirstRun();
            if (!bForceLoginForm && !bIsFirstRun)
            {
                bRetVal = LoadFromFile();
                if (bRetVal)
                {
                    // An expired license triggers a server refresh. bRetVal is cleared first, so
                    // any failure, exceptions included, falls through to the message and the login
                    // loop.
                    if (dtLicense < dt.Now())
                    {
                        bRetVal = false;
                        try
                        {
                            if (oService == null)
                            {
                                oService = new CWebService(Token);
                            }
                            // Asks the service for the current license row, passing the client
                            // version Token.iVer.
                            dsRepl = oService.dstblRepl("dtLicense", "01/01/2001", Token.iVer);
                            if (dsRepl == null)
                            {
                                //You must update your version!
                                bRetVal = false;
                            }
                            else
                            {
                                DataTable Tbl = dsRepl.Tables[0];
                                if (Tbl.Rows.Count > 0)
                                {
                                    DataRow Row = Tbl.Rows[0];
                                    bool bClientOnLine = Convert.ToBoolean(Row["bClientOnLine"]);
                                    dtLicense = Convert.ToDateTime(Row["dtLicense"]);
                                    /*********************************************************/
                                    Token.eAppMode = bClientOnLine ? AppMode.eClientOnLine : AppMode.eClientOffLine;

                                    /**************** LicenseType ********************/
                                    aLicenseLst = new ArrayList();
                                    // Rebuilds the license list from the ItemLicense rows. Their
                                    // combined flags become Token.iLicenseType, and everything is
                                    // written to the settings file before the new expiry date
                                    // decides the result.
                                    dsRepl = oService.dstblRepl("ItemLicense", "01/01/2001", Token.iVer);
                                    if (dsRepl != null && dsRepl.Tables.Count > 0)
                                    {
                                        for (int j = 0; j < dsRepl.Tables[0].Rows.Count; j++)
                                        {
                                            Row = dsRepl.Tables[0].Rows[j];
                                            CLicense License = new CLicense();
                                            int iLicenseType = Convert.ToInt32(Row["iLicenseType"]);
                                            License.eLicenseType = (eLicenseType_t)iLicenseType;
                                            License.dtLicense = Convert.ToDateTime(Row["dtLicense"]);
                                            aLicenseLst.Add(License);
                                        }
                                    }
                                    Token.iLicenseType = CalcLicenseType();
                                    SerializeToFile();//to SettingsDat file
                                    bRetVal = dtLicense > dt.Now();
                                }
                            }
                        }
                        catch
                        { bRetVal = false; }

                        if (!bRetVal)
                        {
                            // Message 14 is shown when the refresh does not produce a future
                            // license date; bRetVal stays false, so the login loop runs.
                            EZMiscForms.CMsg.Show(Token, mdb.Msg(14, Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            bRetVal = false;
                        }
                    }
                }
            }

            //Login
            if (!bRetVal)
            {
                string eAccessCode = "";
                string sUsrName = "";
                string sUsrPwd = "";
                string sMyMsg = "";
                bool bQuit = false;
                bool bUsingProxy = false;

                // Repeats until a login succeeds, the form reports quit, or the service is
                // unreachable, which also sets bQuit. The non-short-circuit & evaluates all three
                // flags with the same outcome as &&.
                while (!bRetVal & bContinue & !bQuit)
                {
                    EZMisc.CProxyDetails oProxyDetails = new EZMisc.CProxyDetails();
                    // bUsingProxy starts true unless FillUpProxyDetails sets the reference to
                    // null; the login form can then change it.
                    mdb.FillUpProxyDetails(ref oProxyDetails);
                    bUsingProxy = oProxyDetails != null;
                    bContinue = GetUserNmePwd_LoginForm(ref eAccessCode, ref sUsrName, ref sUsrPwd, ref bQuit, ref bUsingProxy);
                    // When a proxy is chosen, the proxy dialog is pre-filled from the stored
                    // values. On OK, any changed field rewrites all four proxy parameters; on
                    // cancel, the stored address is cleared and no proxy is used.
                    if (bUsingProxy && !bQuit)
                    {
                        ProxyDetails frmProxyDetails = new ProxyDetails(this);
                        if (oProxyDetails != null)
                        {
                            frmProxyDetails.sHostAddress = oProxyDetails.sProxyAddress != null ? oProxyDetails.sProxyAddress : "";
                            frmProxyDetails.iPort = oProxyDetails.iProxyPort;
                            frmProxyDetails.sUsrName = oProxyDetails.sProxyUsrName != null ? oProxyDetails.sProxyUsrName : "";
                            frmProxyDetails.sUsrPwd = oProxyDetails.sProxyPwd != null ? oProxyDetails.sProxyPwd : "";
                        }
                        frmProxyDetails.ShowDialog();
                        if (frmProxyDetails.DialogResult == DialogResult.OK)
                        {
                            if (oProxyDetails == null
                                || frmProxyDetails.sHostAddress != oProxyDetails.sProxyAddress || frmProxyDetails.iPort != oProxyDetails.iProxyPort
                                || frmProxyDetails.sUsrName != oProxyDetails.sProxyUsrName || frmProxyDetails.sUsrPwd != oProxyDetails.sProxyPwd)
                            {
                                if (oProxyDetails == null)
                                {
                                    oProxyDetails = new CProxyDetails();
                                }
                                oProxyDetails.sProxyAddress = frmProxyDetails.sHostAddress;
                                oProxyDetails.iProxyPort = frmProxyDetails.iPort;
                                oProxyDetails.sProxyUsrName = frmProxyDetails.sUsrName;
                                oProxyDetails.sProxyPwd = frmProxyDetails.sUsrPwd;
                                mdb.SetParam("sProxyAddress", oProxyDetails.sProxyAddress);
                                mdb.SetParam("iProxyPort", oProxyDetails.iProxyPort.ToString());
                                mdb.SetParam("sProxyUsrName", oProxyDetails.sProxyUsrName);
                                mdb.SetParam("sProxyPwd", oProxyDetails.sProxyPwd);
                            }
                        }
                        else
                        {
                            //Using regular
                            mdb.SetParam("sProxyAddress", "");
                            oProxyDetails = null;
                        }
                        Token.ProxyDetails = oProxyDetails;
                    }
                    else if (!bQuit)
                    {
                        // Without a proxy, the stored address is blanked and the token carries no
                        // proxy.
                        mdb.SetParam("sProxyAddress", "");                    //Using regular
                        Token.ProxyDetails = null;
                    }
                    try
                    {
                        if (!bQuit)
                        {
                            // The service is built after the proxy settings reach the token. An
                            // offline service, or an exception from IsOnLine, sets bQuit, so the
                            // loop ends after message 1.
                            oService = new CWebService(Token);
                            try
                            {
                                if (!oService.IsOnLine)
                                {
                                    bQuit = true;
                                }
                            }
                            catch (Exception e)
                            {
                                CLogger.LogErr("CSettings.Load - Service.IsOnLine", e);
                                bQuit = true;
                            }
                            if (bQuit)
                            {
                                EZMiscForms.CMsg.Show(Token, mdb.Msg(1, Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CLogger.LogErr("CSettings.Load - Service", e);
                        bQuit = true;
                    }

                    if (!bQuit)
                    {
                        // bRetVal is set first, so dsClientDetails is always called. A null or
                        // table-less result shows message 5, and the loop asks for credentials
                        // again.
                        bRetVal = true;
                        if (bRetVal)
                        {
                            dsRepl = oService.dsClientDetails(eAccessCode, sUsrName, sUsrPwd);
                        }
                        if (dsRepl != null && dsRepl.Tables.Count > 0)
                        {
                            try
                            {
                                // Only the first row is used; a missing row or column throws, is
                                // logged and leaves bRetVal false, so the loop repeats. Both
                                // iItemId and iLoginItemId take the row's item id.
                                DataRow Row = dsRepl.Tables[0].Rows[0];
                                Token.sUsrName = sUsrName;
                                Token.sPwd = sUsrPwd;
                                Token.iLoginItemId = Convert.ToInt16(Row["iItemId"]);
                                Token.iItemId = Convert.ToInt16(Row["iItemId"]);
                                Token.iUserId = Convert.ToInt32(Row["iUserId"]);
                                Token.eAppMode = Convert.ToBoolean(Row["bClientOnLine"]) ? AppMode.eClientOnLine : AppMode.eClientOffLine;
                                Token.iLicenseType = Convert.ToInt32(Row["iLicenseType"]);
                                dtLicense = Convert.ToDateTime(Row["dtLicense"]);
                                /*********************************************************/
                                DateTime dtServerTime = Convert.ToDateTime(Row["dtNow"]);
                                CItem Item = new CItem();
                                Item.iItemId = Convert.ToInt16(Row["iItemId"]);
                                Item.iParentItemId = Convert.ToInt16(Row["iParentItemId"]);
                                Item.iChainStatus = Convert.ToInt32(Row["iChainStatus"]);
                                Item.eItemType = Convert.ToBoolean(Row["bHotel"]) ? eItemType_t.eHotel : eItemType_t.eAgent;
                                Token.AddItem(Item);
                                // The server's dtNow is stored in its marker file for
                                // GetLastServerTime.
                                SetLastServerTime(Token, dtServerTime);
                                /**************** LicenseType ********************/
                                dsRepl = oService.dsClientLicense(eAccessCode, sUsrName, sUsrPwd);
                                aLicenseLst = new ArrayList();
                                if (dsRepl != null && dsRepl.Tables.Count > 0)
                                {
                                    for (int j = 0; j < dsRepl.Tables[0].Rows.Count; j++)
                                    {
                                        Row = dsRepl.Tables[0].Rows[j];
                                        CLicense License = new CLicense();
                                        int iLicenseType = Convert.ToInt32(Row["iLicenseType"]);
                                        License.eLicenseType = (eLicenseType_t)iLicenseType;
                                        License.dtLicense = Convert.ToDateTime(Row["dtLicense"]);
                                        aLicenseLst.Add(License);
                                    }
                                }
                                // The license type taken from the client row is replaced by the
                                // combined flags of the unexpired licenses.
                                Token.iLicenseType = CalcLicenseType();
                                SerializeToFile();//to SettingsDat file
                                bRetVal = true;
                            }
                            catch (Exception e)
                            {
                                CLogger.LogErr("CSettings.Load - sClientDetails: " + sMyMsg, e);
                                bRetVal = false;
                            }
                        }
                        else
                        {
                            EZMiscForms.CMsg.Show(Token, mdb.Msg(5, Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            bRetVal = false;
                        }
                    }
                }//while
            }//Login    
            // Runs whether or not sign-in succeeded, so the local marker always holds today's date
            // after Load.
            SetLastLocalTime(Token, dt.Now());//keep users local last time
            return bRetVal;
        }
        /// <summary>
        /// Reads the settings file written by SerializeToFile in the same field order, up to and
        /// including the license list; the item data after it is not read. Any failure, such as a
        /// missing file, a short file or an unparsable date, returns false, so Load falls back to
        /// the login form. Reader and stream are closed in every case.
        /// </summary>
        private bool LoadFromFile()
        {
            string sFile = Token.sSettingsDatPath;
            System.IO.FileStream fs = null;
            System.IO.BinaryReader r = null;
            try
            {
                fs = new FileStream(sFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                r = new BinaryReader(fs);
                // The first field is read as Int16, and the login item id gets the same value.
                Token.iItemId = r.ReadInt16();
                Token.iLoginItemId = Token.iItemId;
                Token.iUserId = r.ReadInt32();

                // Each string is a count followed by that many Int32 values, each a character code
                // plus 777. For example, a count of 2 followed by 842 and 843 decodes to 'AB' (65
                // and 66).
                int m, iSize = r.ReadInt32();
                string sTmp = "";
                for (int i = 0; i < iSize; i++)
                {
                    m = r.ReadInt32();
                    m -= 777;
                    sTmp += System.Convert.ToChar(m);
                }
                Token.sUsrName = sTmp;
                iSize = r.ReadInt32();
                sTmp = "";
                for (int i = 0; i < iSize; i++)
                {
                    m = r.ReadInt32();
                    m -= 777;
                    sTmp += System.Convert.ToChar(m);
                }
                Token.sPwd = sTmp;
                // A stored 0 means offline client; any other value means online.
                Token.eAppMode = r.ReadInt16() == 0 ? AppMode.eClientOffLine : AppMode.eClientOnLine;
                iSize = r.ReadInt32();
                sTmp = "";
                for (int i = 0; i < iSize; i++)
                {
                    m = r.ReadInt32();
                    m -= 777;
                    sTmp += System.Convert.ToChar(m);
                }
                // The date was written with DateTime.ToString under the current culture and is
                // parsed back with Convert.ToDateTime, so the same culture settings must be in
                // effect.
                dtLicense = System.Convert.ToDateTime(sTmp);
                Token.iLicenseType = r.ReadInt32();
                //anLicense
                CLicense tmpLicense;
                aLicenseLst = new ArrayList();
                int iLicenseArrayLen = r.ReadInt32();
                for (int d = 0; d < iLicenseArrayLen; d++)
                {
                    tmpLicense = new CLicense();
                    m = r.ReadInt32();
                    tmpLicense.eLicenseType = (eLicenseType_t)m;
                    iSize = r.ReadInt32();
                    sTmp = "";
                    for (int i = 0; i < iSize; i++)
                    {
                        m = r.ReadInt32();
                        m -= 777;
                        sTmp += System.Convert.ToChar(m);
                    }
                    tmpLicense.dtLicense = System.Convert.ToDateTime(sTmp);
                    aLicenseLst.Add(tmpLicense);
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return true;
        }
        /// <summary>
        /// Overwrites the settings file with a binary record in this order: login item id, user id,
        /// user name and password as encoded strings, mode as Int16, license date as an encoded
        /// string, license type, license list, then item data. Errors are only logged.
        /// </summary>
        public void SerializeToFile()
        {
            try
            {
                FileStream ofs = new FileStream(Token.sSettingsDatPath, System.IO.FileMode.Create);
                BinaryWriter w = new BinaryWriter(ofs);
                w.Write(Token.iLoginItemId);
                w.Write(Token.iUserId);
                int j;
                string sTmp = Token.sUsrName;
                j = sTmp.Length;
                w.Write(j);
                for (int i = 0; i < sTmp.Length; i++)
                {
                    // Each character is written as its code plus 777 in an Int32; for example, 'a'
                    // (97) becomes 874. A null user name or password throws on Length and ends the
                    // write in the catch.
                    j = System.Convert.ToInt32(System.Convert.ToChar(sTmp.Substring(i, 1))) + 777;
                    w.Write(j);
                }
                sTmp = Token.sPwd;
                j = sTmp.Length;
                w.Write(j);
                for (int i = 0; i < sTmp.Length; i++)
                {
                    j = System.Convert.ToInt32(System.Convert.ToChar(sTmp.Substring(i, 1))) + 777;
                    w.Write(j);
                }
                // Written as Int16 (0 offline, 1 online) to match the ReadInt16 in LoadFromFile.
                w.Write(Token.eAppMode == AppMode.eClientOffLine ? System.Convert.ToInt16(0) : System.Convert.ToInt16(1));
                sTmp = dtLicense.ToString();
                j = sTmp.Length;
                w.Write(j);
                for (int i = 0; i < sTmp.Length; i++)
                {
                    j = System.Convert.ToInt32(System.Convert.ToChar(sTmp.Substring(i, 1))) + 777;
                    w.Write(j);
                }
                w.Write(Token.iLicenseType);
                //--
                w.Write(aLicenseLst.Count);
                // Each license is written as its type (Int32) followed by its date in short date
                // form, encoded like the strings above.
                for (int i = 0; i < aLicenseLst.Count; i++)
                {
                    var License = (CLicense)aLicenseLst[i];//array
                    w.Write(System.Convert.ToInt32(License.eLicenseType));
                    sTmp = License.dtLicense.ToShortDateString();
                    j = sTmp.Length;
                    w.Write(j);
                    for (int c = 0; c < sTmp.Length; c++)
                    {
                        j = System.Convert.ToInt32(System.Convert.ToChar(sTmp.Substring(c, 1))) + 777;
                        w.Write(j);
                    }
                }
                //Items Data
                if (Token.lstItems == null)
                {
                    w.Write(0);
                }
                else
                {
                    // Writes the item count, then four Int32 fields of the item at index 0.
                    w.Write(Token.lstItems.Count);
                    int i = 0;
                    CItem Item = (CItem)Token.lstItems[i];//array
                    w.Write(System.Convert.ToInt32(Item.iItemId));
                    w.Write(System.Convert.ToInt32(Item.iRealParentItemId));
                    w.Write(System.Convert.ToInt32(Item.iChainStatus));
                    w.Write(System.Convert.ToInt32(Item.iLicenseType));
                }
                w.Close();
                ofs.Close();
            }
            catch (Exception e)
            {
                CLogger.LogErr("SerializeToFile", e);
            }
        }

        /// <summary>
        /// The data folder holds two marker files, one for the last local date and one for the last
        /// server date. Each setter passes its file name to SerializeDateToFile, and the matching
        /// getter passes the same name to GetDateFromFile.
        /// </summary>
        private void SetLastLocalTime(CInfoToken _Token, DateTime dtDate)
        {
            string sFileName = _Token.sDataDir + "MSLOS.SYS";
            SerializeDateToFile(sFileName, dtDate);
        }

        /// <summary>
        /// Stores the server date in the server marker file read by GetLastServerTime.
        /// </summary>
        public void SetLastServerTime(CInfoToken _Token, DateTime dtDate)
        {
            string sFileName = _Token.sDataDir + "MSNOS.SYS";
            SerializeDateToFile(sFileName, dtDate);
        }

        /// <summary>
        /// Returns the local marker date, or the fallback value from GetDateFromFile when the file
        /// is missing or unreadable.
        /// </summary>
        public DateTime GetLastLocalTime(CInfoToken _Token)
        {
            string sFileName = _Token.sDataDir + "MSLOS.SYS";
            return GetDateFromFile(sFileName);
        }
        /// <summary>
        /// Returns the server marker date, or the same fallback as the local getter.
        /// </summary>
        public DateTime GetLastServerTime(CInfoToken _Token)
        {
            string sFileName = _Token.sDataDir + "MSNOS.SYS";
            return GetDateFromFile(sFileName);
        }

        /// <summary>
        /// Writes the date's short date string as a count plus character codes offset by 777, the
        /// same scheme as the settings file. The time of day is dropped, and errors are logged.
        /// </summary>
        private void SerializeDateToFile(string sFileName, DateTime dtDate)
        {
            FileStream fs = null;
            BinaryWriter w = null;
            try
            {
                fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Create);
                w = new BinaryWriter(fs);
                int j;
                string sTmp = dtDate.ToShortDateString();
                j = sTmp.Length;
                w.Write(j);
                for (int i = 0; i < sTmp.Length; i++)
                {
                    j = System.Convert.ToInt32(System.Convert.ToChar(sTmp.Substring(i, 1))) + 777;
                    w.Write(j);
                }
            }
            catch (Exception e)
            {
                CLogger.LogErr("SerializeDateToFile. sFileName: " + sFileName, e);
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Reverses SerializeDateToFile. A missing or corrupt file returns
        /// EZMisc.CMisc.dt20000101() instead of throwing.
        /// </summary>
        private DateTime GetDateFromFile(string sFileName)
        {
            System.IO.FileStream fs = null;
            BinaryReader r = null;
            try
            {
                fs = new FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                r = new BinaryReader(fs);
                int j;
                int iSize = r.ReadInt32();
                string sTmp = "";
                for (int i = 0; i < iSize; i++)
                {
                    j = r.ReadInt32();
                    j -= 777;
                    sTmp += System.Convert.ToChar(j);
                }
                return (System.Convert.ToDateTime(sTmp));
            }
            catch
            { return (EZMisc.CMisc.dt20000101()); }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Creates a CLogin bound to these settings and gives it the proxy flag. It copies the
        /// form's access code, user name, password, quit flag and proxy flag back through the ref
        /// parameters. The return value is the inverse of the quit flag and ends the login loop in
        /// Load.
        /// </summary>
        private bool GetUserNmePwd_LoginForm(
            ref string a_sAccessCode, ref string a_sUsrName, ref string a_sPwd,
            ref bool a_bQuit, ref bool a_bUsingProxy)
        {
            CLogin frmLogin = new CLogin(this);
            frmLogin.bUsingProxy = a_bUsingProxy;
            a_sUsrName = frmLogin.sUsrName;
            a_sPwd = frmLogin.sUsrPwd;
            a_sAccessCode = frmLogin.sAccessCode;
            a_bQuit = frmLogin.bQuit;
            a_bUsingProxy = frmLogin.bUsingProxy;

            return !a_bQuit;
        }

        /// <summary>
        /// Reports an incomplete setup when there is no item with a positive id, no sub-item with a
        /// positive id, or the FirstTimeSuccess parameter is not true. Any of these forces the
        /// login form in Load; query errors propagate to the caller.
        /// </summary>
        private bool IsFirstRun()
        {
            if (Convert.ToInt32(mdb.ExecuteScaler("SELECT COUNT(iItemId) FROM Items WHERE iItemId > 0")) == 0)
            {
                return true;
            }
            if (Convert.ToInt32(mdb.ExecuteScaler("SELECT COUNT(iSubItemId) FROM SubItems WHERE iSubItemId > 0")) == 0)
            {
                return true;
            }
            if (!Convert.ToBoolean(mdb.GetParam("FirstTimeSuccess")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets this station's stored window sizes to 800,600,0,0, turns off the POS printer flag
        /// and sets cash register number 0, using the parameter overload without an item id.
        /// </summary>
        public void FirstRunOnly_ForThisStation()
        {
            mdb.SetParam("Form1PosSize", "800,600,0,0");
            mdb.SetParam("frmOrderSize", "800,600,0,0");
            mdb.SetParam("frmInvoiceSize", "800,600,0,0");
            mdb.SetParam("frmEdtClientSize", "800,600,0,0");
            mdb.SetParam("bPosPrinter", false.ToString());
            mdb.SetParam("iCashRegistrNo", "0");
        }

        /// *******************************************
        /// * First run only! after tables are created
        /// *******************************************
        public bool FirstRunOnly()
        {
            // Stores first-run defaults: an empty SMTP server for the mail item, window layout and
            // reservation view mode, and the week start for the parent item (1 for Hebrew, 2
            // otherwise). The current item gets daily backup on, working hours 8 to 20 and weekend
            // flags 5 and 6. With a positive item id, greeting flags are then cleared and,
            // offline, a default price level is added.
            mdb.SetParam(Token.iMailItemId, "SMTPServer", "");
            mdb.SetParam("Form1PosSize", "800,600,0,0");
            mdb.SetParam("Form1WindowState", "Normal");
            mdb.SetParam("Mails_Bcc_Bulk", "7");
            mdb.SetParam("frmResMode", System.Convert.ToInt32(FormResMode_t.eRoomsCompact).ToString());
            if (Token.eLang == eLang_t.Hebrew)
            {
                mdb.SetParam(Token.iParentItemId, "FirstDayOfWeek", "1");
            }
            else
            {
                mdb.SetParam(Token.iParentItemId, "FirstDayOfWeek", "2");
            }

            mdb.SetParam(Token.iItemId, "bDailyBackup", true.ToString());
            mdb.SetParam(Token.iItemId, "iResFrmMandatoryFields", "0");
            mdb.SetParam(Token.iItemId, "iWorkingHoursStart", "8");
            mdb.SetParam(Token.iItemId, "iWorkingHoursEnd", "20");
            mdb.SetParam(Token.iItemId, "bWeekend_5", true.ToString());
            mdb.SetParam(Token.iItemId, "bWeekend_6", true.ToString());
            mdb.SetParam("ddlMode_Last", "0");
            mdb.SetParam("eTariffType", "0");
            if (Token.iItemId > 0)
            {
                string sQry;
                // Clears the seven columns bGreet_0..bGreet_6 on every Items row, with one UPDATE
                // per column.
                for (int i = 0; i < 7; i++)
                {
                    sQry = "UPDATE Items set bGreet_" + i.ToString() + " = 0";
                    mdb.ExecuteSQL(sQry);
                }
                /***************************************************************************/
                /* need to update Extras Value */
                if (eAppMode == AppMode.eClientOffLine)
                {
                    // Only in offline mode, and only when the item has no price level row yet, a
                    // level 0 row is inserted with the translated 'general' text as its
                    // description.
                    sQry = "select count(iItemId) from PriceLevels where iItemId = " + Token.iItemId.ToString();
                    if (mdb.ExecuteIntScalar(sQry) == 0)
                    {
                        //insert 
                        sQry = "insert into PriceLevels (iItemId, iPriceLevel, sDesc, bActive, dtRepl) Values(@iItemId, @iPriceLevel, '@sDesc', 1, '@dtRepl')";
                        // Placeholders are replaced as plain text. Single quotes in the
                        // description are doubled so the SQL literal stays valid, and a null
                        // translation becomes an empty string.
                        sQry = sQry.Replace("@iItemId", Token.iItemId.ToString());
                        sQry = sQry.Replace("@iPriceLevel", "0");
                        sQry = sQry.Replace("@sDesc", (mdb.Translate("general", Token.eLang) ?? "").Replace("'", "''"));
                        sQry = sQry.Replace("@dtRepl", dt.Now().ToString("yyyy-MM-dd HH:mm"));
                        mdb.ExecuteSQL(sQry);
                    }
                }
                /********/
            }
            return true;
        }

        /// <summary>
        /// Takes the text between the '@' and the first '.' after it, then walks parameters
        /// SMTPServer_0, SMTPServer_1, ..., each holding 'key~server'. The first key equal to that
        /// text saves its server as SMTPServer for the mail item and returns true; an empty or
        /// missing parameter ends the scan with false. For example, keys 'abc' at 0 and 'host' at 1
        /// match a domain starting 'host.' at index 1. Input lacking '@' or a later '.' throws, is
        /// logged and returns false.
        /// </summary>
        public bool MatchSMTPServer(string sEMail)
        {
            bool bRetVal = false;
            try
            {
                int iIndex = sEMail.IndexOf(System.Convert.ToChar("@"));
                int iDotPosition = sEMail.IndexOf(System.Convert.ToChar("."), iIndex);
                string sTmp = sEMail.Substring(iIndex + 1, iDotPosition - iIndex - 1);
                iIndex = 0;
                string sFullTmp = "";
                //-- Local from software
                sFullTmp = mdb.GetParam("SMTPServer_" + iIndex.ToString());
                while (sFullTmp != null && !bRetVal && sFullTmp.Length > 0)
                {
                    string[] sTbl = sFullTmp.Split(Convert.ToChar("~"));
                    if (sTbl[0] == sTmp)
                    {
                        bRetVal = true;
                        mdb.SetParam(Token.iMailItemId, "SMTPServer", sTbl[1]);
                    }
                    else
                    {
                        iIndex++;
                        sFullTmp = mdb.GetParam("SMTPServer_" + iIndex.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                CLogger.LogErr("MatchSMTPServer Failed", e);
            }
            return bRetVal;
        }

        /******************************************************/
        public int CalcLicenseType()
        {
            /**** LicenseType Array ***/
            CLicense License;
            // ORs the type flags of every license whose date is still after dt.Now(); expired
            // licenses add nothing. For example, unexpired types 1 and 4 plus an expired 2 give 5.
            // An empty list gives 0, and a null list throws.
            int iLicenseType = 0;
            for (int i = 0; i < aLicenseLst.Count; i++)
            {
                License = (CLicense)aLicenseLst[i];
                if (License.dtLicense > dt.Now())
                {
                    iLicenseType |= System.Convert.ToInt32(License.eLicenseType);
                }
            }
            return iLicenseType;
        }

        /**** Debug *************************/
        public void LogDebugStart(string sRemark)
        {
            // Only in debug mode: remembers the remark and the current time, and logs both with
            // milliseconds.
            if (bDebugMode)
            {
                _sDebug = sRemark;
                _dtDebug = dt.Now();
                CLogger.LogErr(" START " + _sDebug + " " + _dtDebug.ToString("yyyy-MM-dd HH:mm:ss") + ":" + _dtDebug.Millisecond.ToString());
            }
        }
        /// <summary>
        /// Logs the remark with the Milliseconds component of the time since the last debug-mode
        /// LogDebugStart, or since Init. It logs even when debug mode is off, in which case the
        /// remark and start time are whatever Init or an earlier call left.
        /// </summary>
        public void LogDebugEnd()
        {
            TimeSpan ts = dt.Now() - _dtDebug;
            CLogger.LogErr(" END ***" + _sDebug + " " + ts.Milliseconds.ToString());
            if (ts.Milliseconds > 1000)
            {
                CLogger.LogErr("********************************");
            }
        }
        /************************************/
    }   
}
