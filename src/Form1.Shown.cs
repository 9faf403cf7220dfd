/*
 * Runs the main window's startup sequence once the form is first shown. It closes the preliminary
 * form and runs database maintenance and image copying after a first run or version change. It
 * then either does first-run setup, registration and replication, or, on later starts, checks for
 * a newer published version and refreshes system tables. After that it shows license and backup
 * notices, first-run setup forms, an integrity check, the item and branch pickers, currencies, the
 * scheduler thread and an optional login. Steps share state through _Settings, its Token and named
 * parameters in _mdb, and several failures call Close and return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Net.NetworkInformation;
using System.IO;
using System.Globalization;

using System.ServiceModel;

using EZCommon;
using MidaLia.Forms;
using MidaLia.MyClasses;
using EZResMgr.Windows;

using EZdb;
using EZMisc;
using EZMiscForms;
using System.Linq;
using EZResMgr;
using System.Diagnostics.Eventing.Reader;

namespace MidaLia
{
    public partial class Form1 : System.Windows.Forms.Form , EZCommon.IUiForm
    {
        /// <summary>
        /// The whole body sits in one try block, so a step runs only if every earlier step finished
        /// without an unhandled exception. An escaping exception is logged with the last iLogStep
        /// value and ends the sequence with timer1 still disabled. Each early exit calls Close and
        /// then returns, so nothing after it runs on a closing form.
        /// </summary>
        private void Form1_Shown(Object sender, EventArgs e)
        {
            // Filled by GetPublishedVer through its ref argument. When it is true after a newer
            // version is found, the install is presented as mandatory instead of offered.
            bool bCheckSoftwareUpdate = false;
            CLogger.LogErr("*** Form1_Shown");
            string sql;
            // Created lazily and reused by the first-run mode check, the registration step, the
            // version check and the ResTerms conversion, so a later step may receive it still
            // null.
            CWebService ws = null;
            // Progress marker raised in steps of ten as the sequence advances. The outer catch
            // logs it, so a logged value of 80, for example, places the failure in the license
            // warnings.
            Int32 iLogStep = 0;
            try
            {
                var bRetVal = true;
                try
                {
                    // The preliminary form is closed and disposed here, and any error from it is
                    // ignored so startup continues.
                    this._frmPre.Close();
                    this._frmPre.Dispose();
                }
                catch { }
                var bDebug = false;
                try
                {
                    // This flag file only turns on extra log lines about maintenance. A failed
                    // check leaves debug mode off.
                    bDebug = System.IO.File.Exists(@"C:\DebugFlag.txt");
                }
                catch { }
                if(bDebug)
                {
                    EZMisc.CLogger.LogErr("bDebugMode = true");
                }
                
                try
                {
                    this.ResizeRedraw = true;
                }
                catch { }
                iLogStep = 10;

                // Stored in _Settings because the maintenance, replication, registration and
                // first-run form steps below all branch on it.
                _Settings.bFirstRun = this.IsFirstRun();
                var bRunMaintenanceSuccess = false;
                try
                {
                    // Reads the success marker written by the previous maintenance run. A missing
                    // parameter or a read error leaves it false, which forces maintenance to run
                    // again.
                    bRunMaintenanceSuccess = (this._mdb.GetParam("bRunMaintenanceSuccess") == bool.TrueString);
                }
                catch { }
                
                CLogger.LogErr("*** " + this._Settings.Token.iItemId.ToString() + " - " + this._Settings.Token.iVer.ToString());
                try
                {
                    this.SetClock(DateTime.Now);
                }
                catch
                {
                }
                // Maintenance runs on a first run, after a version change, or whenever the last
                // run was not recorded as successful. The marker is written false before AddCol
                // and true only after AddCol returns true, so an interrupted or failed run is
                // repeated on the next start.
                if (_Settings.bFirstRun || _Settings.bNewVer || !bRunMaintenanceSuccess)
                {
                    try
                    {
                        this._mdb.SetParam("bRunMaintenanceSuccess", false.ToString());
                        _Settings.LogDebugStart("Run Maintenance when Ver Changed");
                        CMaintenance m = new CMaintenance(this._mdb, this._Settings);
                        // The result of AddCol decides whether startup continues, since false
                        // leads to message 32 and Close below.
                        bRetVal = m.AddCol(this._Settings.Token.iVer.ToString(), this);
                        if (bRetVal)
                        {
                            this._mdb.SetParam("bRunMaintenanceSuccess", true.ToString());
                        }
                        if (bDebug)
                        {
                            EZMisc.CLogger.LogErr("Run Maintenance: " + bRetVal.ToString());
                        }
                        _Settings.LogDebugEnd();

                        //Copy From Dir Images to Folder C:/MidaLia/Images/

                        string sCd = System.Environment.CurrentDirectory;
                        // Image copying runs only when the working directory path contains an
                        // opening parenthesis or sImagesDir equals the fixed default path. Files
                        // from the Images folder under the working directory, and from its three
                        // named subfolders, are copied into sImagesDir with overwrite. Names are
                        // appended directly to sImagesDir, so it is expected to end with a
                        // separator.
                        if (System.Environment.CurrentDirectory.IndexOf("(") > -1
                            || this._Settings.Token.sImagesDir == "C:/MidaLia/Images/")
                        {
                            var dir = Environment.CurrentDirectory + "\\Images\\";
                            if (!Directory.Exists(this._Settings.Token.sImagesDir))
                            {
                                Directory.CreateDirectory(this._Settings.Token.sImagesDir);
                            }
                            DirectoryInfo d = new DirectoryInfo(dir);
                            // GetFiles lists only the top level of the folder, so each subfolder
                            // is handled by its own block below. If a source folder does not
                            // exist, GetFiles throws, the catch below sets bRetVal to false and
                            // startup ends with the error message.
                            var files = d.GetFiles("*.*");
                            foreach (var i in files)
                            {
                                // A single file that cannot be copied is skipped without stopping
                                // the remaining copies.
                                try
                                {
                                    System.IO.File.Copy(dir + i.Name, this._Settings.Token.sImagesDir + i.Name, overwrite: true);
                                }
                                catch
                                {
                                }
                            }
                            // d1 keeps the base Images path, so each subfolder path is built from
                            // it rather than from the previous subfolder.
                            var d1 = dir;
                            dir = dir + "Dana\\";
                            if (!Directory.Exists(this._Settings.Token.sImagesDir + "Dana/"))
                            {
                                Directory.CreateDirectory(this._Settings.Token.sImagesDir + "Dana/");
                            }
                            d = new DirectoryInfo(dir);
                            files = d.GetFiles("*.*");
                            foreach (var i in files)
                            {
                                try
                                {
                                    System.IO.File.Copy(dir + i.Name, this._Settings.Token.sImagesDir + "Dana/" + i.Name, overwrite: true);
                                }
                                catch
                                {
                                }
                            }
                            dir = d1;
                            dir = dir + "Yoni\\";
                            if (!Directory.Exists(this._Settings.Token.sImagesDir + "Yoni/"))
                            {
                                Directory.CreateDirectory(this._Settings.Token.sImagesDir + "Yoni/");
                            }
                            d = new DirectoryInfo(dir);
                            files = d.GetFiles("*.*");
                            foreach (var i in files)
                            {
                                try
                                {
                                    System.IO.File.Copy(dir + i.Name, this._Settings.Token.sImagesDir + "Yoni/" + i.Name, overwrite: true);
                                }
                                catch
                                {
                                }
                            }
                            dir = d1;
                            dir = dir + "Agents\\";
                            if (!Directory.Exists(this._Settings.Token.sImagesDir + "Agents/"))
                            {
                                Directory.CreateDirectory(this._Settings.Token.sImagesDir + "Agents/");
                            }
                            d = new DirectoryInfo(dir);
                            files = d.GetFiles("*.*");
                            foreach (var i in files)
                            {
                                try
                                {
                                    System.IO.File.Copy(dir + i.Name, this._Settings.Token.sImagesDir + "Agents/" + i.Name, overwrite: true);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch (Exception newVerException)
                    {
                        // Any exception in maintenance or image copying is treated like a failed
                        // AddCol: it is logged and startup is stopped below.
                        bRetVal = false;
                        CLogger.LogErr("Form1_Shown.New Ver", newVerException);

                    }
                }
                CLogger.LogErr("ImagesDir: " + this._Settings.Token.sImagesDir);
                // The Close in finally runs even if fetching or showing message 32 throws. The
                // return keeps the remaining steps from running.
                if (bRetVal == false)
                {
                    try
                    {
                       try
                       {
                        CMsg.Show(this._Settings.Token, this._mdb.Msg(32, this._Settings.Token.eLang) , MessageBoxButtons.OK, MessageBoxIcon.Error);
                        CLogger.LogErr("Form1_Shown " + this._mdb.Msg(32, this._Settings.Token.eLang));
                       }
                       catch { }
                    }
                    finally
                    {
                        this.Close();
                    }
                    return;
                }


                try
                {
                    // The currency parameter is read for the invoice item when iInvoiceItemId is
                    // positive, otherwise for the item itself. A missing or non-numeric value
                    // falls back to 0, and the value is read again after the currency table is
                    // loaded further down.
                    this._Settings.Token.iCountryCurrency = Convert.ToInt16(this._mdb.GetParam(this._Token.iInvoiceItemId > 0 ? this._Token.iInvoiceItemId : this._Token.iItemId, "iCountryCurrency"));
                }
                catch
                {
                    this._Settings.Token.iCountryCurrency = 0;
                }

                iLogStep = 20;
                try
                {
                    // A failure here is only logged and leaves Agent as it was. Later steps call
                    // Agent members directly, so an exception there would reach the outer handler
                    // and end startup.
                    this._Settings.Agent = new CAgent(this, this._Settings);
                }
                catch(Exception ex)
                {
                    CLogger.LogErr("_Settings.Agent = new CAgent(this, _Settings); FAILED", ex);
                }
                // Both status indicators start cleared and hidden, and only the forced offline
                // branch shows them.
                this.toolStripStatusLabel3.Text = "";
                this.lblTempOffLine.Visible = false;
                var bUserAbortNow = false;
                // Forced offline flow, taken when the parameter holds exactly the text of true.
                // bUserAbortNow makes the first-run replication loop stop before calling Repl.
                // eAppMode becomes OffLine, so the later online-only steps are skipped.
                if (_mdb.GetParam("bForceOffLine") == true.ToString())
                {
                    //***************************************************
                    //*** Off Line Flow
                    //***************************************************
                    string sMsg1 = "";
                    bUserAbortNow = true;
                    sMsg1 = this._mdb.Msg(191, this._Settings.Token.eLang);
                    // A message shorter than ten characters is treated as missing and replaced
                    // with a built-in Hebrew text.
                    if (sMsg1.Length < 10)
                    {
                        sMsg1 = "לידיעתך! התחנה במצב עבודה לא מקוון, אין לעבוד בתחנה נוספת.  \nמצב לעבודה שוטפת בלבד";
                    }
                    CMsg.Show(this._Settings.Token, sMsg1, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this._Settings.eAppMode = AppMode.OffLine;
                    this.toolStripStatusLabel3.Text = this._Token.Dictionary.Translate("tempOffLine", this._Settings.Token.eLang);
                    this.lblTempOffLine.Visible = true;
                    if (this._mdb.GetParam("bForceOffLine") == true.ToString())
                    {
                        var dtForceOffLine = this._mdb.GetdtParam("dtForceOffLine");
                        // After more than fourteen days in forced offline mode, the license must
                        // be refreshed from the server. If the first license-only replication
                        // fails, settings are reloaded and a new agent is built for one more
                        // attempt. Startup then closes unless that attempt succeeded and dtLicense
                        // is at least one day past dt.Now().
                        if (dtForceOffLine < dt.Now().AddDays(-14))
                        {
                            var bOk = this._Settings.Agent.ReplicateLicenseOnly();
                            if (!bOk)
                            {
                                this._Settings.Load(true);
                                this._Settings.Agent = new CAgent(this, this._Settings);
                                bOk = this._Settings.Agent.ReplicateLicenseOnly();
                            }
                            if (!(bOk && this._Settings.dtLicense >= dt.Now().AddDays(1)))
                            {
                                this.Close();
                                return;
                            }
                        }
                    }
                }

                iLogStep = 30;
                
                // First run or new version: the station is set up, replicated and, when needed,
                // registered, in a loop the user can retry. On other starts the else branch checks
                // for newer software and refreshes system tables instead.
                if (this._Settings.bFirstRun || this._Settings.bNewVer)
                {
                    if (this._Settings.bFirstRun)
                    {
                        // FirstTimeSuccess is written false before the work starts and set from
                        // bRetVal only after replication succeeds, so an interrupted first run
                        // stays marked unsuccessful.
                        this._mdb.SetParam("FirstTimeSuccess", false.ToString());
                    }
                    var bReplDone = false;
                    // Each pass tries the station setup and a full replication. A pass that
                    // reaches replication success, or fails while an internet connection is
                    // reported, leaves through break. Otherwise message 1 is shown with Retry and
                    // Cancel, and only Retry starts another pass.
                    do
                    {
                        // Errors from station setup, the web service call or the mode picker are
                        // swallowed, so replication is still attempted in the same pass.
                        try
                        {
                            if (this._Settings.bFirstRun)
                            {
                                // On an online station, after the station-only setup, the web
                                // service is asked whether the invoice item uses a cash register.
                                // Only a result of 1 shows the station mode picker.
                                this._Settings.FirstRunOnly_ForThisStation();
                                if (this._Settings.Token.eAppMode == AppMode.OnLine)
                                {
                                    if (ws == null)
                                    {
                                        ws = new CWebService(this._Settings.Token);
                                    }
                                    if (ws.GeneralCheck(this._Settings.Token.iInvoiceItemId, "IsUseCashReg", "", "") == 1)
                                    {
                                        // Four choices are offered with keys 1, 4, 2 and 3, shown
                                        // in that order. When the language is Hebrew and a
                                        // translation comes back equal to its key, a built-in
                                        // Hebrew text is used instead.
                                        var lstModes = new ArrayList();
                                        var cMode = new CListItem();
                                        cMode.sKey = "1";
                                        cMode.sText = this._Token.Dictionary.Translate("Standard", this._Token.eLang);
                                        lstModes.Add(cMode);
                                        if (this._Token.eLang == eLang_t.Hebrew && cMode.sText == "Standard")
                                        {
                                            cMode.sText = "סטנדרטי";
                                        }
                                        var sSmartCashReg = this._Token.Dictionary.Translate("Smart_CashReg", this._Token.eLang);
                                        if (this._Token.eLang == eLang_t.Hebrew && sSmartCashReg == "Smart_CashReg")
                                        {
                                            sSmartCashReg = "קופה חכמה";
                                        }
                                        cMode = new CListItem();
                                        cMode.sKey = "4";
                                        cMode.sText = sSmartCashReg;
                                        lstModes.Add(cMode);
                                        var sThinCashReg = this._Token.Dictionary.Translate("Thin_CashReg", this._Token.eLang);
                                        if (this._Token.eLang == eLang_t.Hebrew && sThinCashReg == "Thin_CashReg")
                                        {
                                            sThinCashReg = "קופה רזה";
                                        }
                                        cMode = new CListItem();
                                        cMode.sKey = "2";
                                        // This choice joins three translated words with single
                                        // spaces: the thin register text, the word for plus and
                                        // the word for clients.
                                        cMode.sText = sThinCashReg + " " + this._Token.Dictionary.Translate("Plus", this._Token.eLang) + " " + this._Token.Dictionary.Translate("Clients", this._Token.eLang);
                                        lstModes.Add(cMode);
                                        cMode = new CListItem();
                                        cMode.sKey = "3";
                                        cMode.sText = sThinCashReg;
                                        lstModes.Add(cMode);
                                        var pCursor = System.Windows.Forms.Cursor.Position;
                                        // The picker opens five pixels above and to the left of
                                        // the mouse cursor.
                                        var dlgMode = new EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList(this._Token, this._mdb, pCursor.X - 5, pCursor.Y - 5);
                                        var sCaption = this._Token.Dictionary.Translate("Station Mode", this._Token.eLang);
                                        if (this._Token.eLang == eLang_t.Hebrew && sCaption == "Station Mode")
                                        {
                                            sCaption = "סוג תחנת עבודה";
                                        }
                                        dlgMode.sCaption = sCaption;
                                        dlgMode.Lst = lstModes;
                                        dlgMode.ShowDialog(this);
                                        var iMode = 0;
                                        if (dlgMode.DialogResult == DialogResult.OK)
                                        {
                                            try
                                            {
                                                // A key that cannot be converted counts as 1, the
                                                // standard mode, which leaves the station mode
                                                // unchanged.
                                                iMode = Convert.ToInt32(((CListItem)dlgMode.RetVal).sKey);
                                            }
                                            catch
                                            {
                                                iMode = 1;
                                            }
                                            // Keys map as 2 to AccountList_15 stored as 15, 3 to
                                            // AccountList_20 stored as 20, and 4 to CashReg_10
                                            // stored as 10. The stored eStationMode parameter
                                            // keeps the choice for later starts.
                                            if (iMode == 2)
                                            {
                                                this._Token.eStationMode = eStationMode_t.AccountList_15;
                                                this._mdb.SetParam("eStationMode", "15");
                                            }
                                            else if (iMode == 3)
                                            {
                                                this._Token.eStationMode = eStationMode_t.AccountList_20;
                                                this._mdb.SetParam("eStationMode", "20");
                                            }
                                            else if (iMode == 4)
                                            {
                                                this._Token.eStationMode = eStationMode_t.CashReg_10;
                                                this._mdb.SetParam("eStationMode", "10");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        iLogStep = 40;
                        // In forced offline mode the loop ends before any replication and the pass
                        // counts as done, so the online-only close check after the loop does not
                        // apply.
                        if (bUserAbortNow)
                        {
                            bReplDone = true;
                            break;
                        }
                        // Full replication. Status then decides between the data check and the
                        // failure message.
                        this._Settings.Agent.Repl(true);
                        if (this._Settings.Agent.Status)
                        {
                            var iItemsCount = 0;
                            var iSubItemsCount = 0;
                            try
                            {
                                // Items named ItemName and sub-items with zero quantity are not
                                // counted. When no sub-item has a quantity, the count of
                                // ActivitiesTypes rows is used instead. Any query error sets both
                                // counts to 0, which leads to registration.
                                iItemsCount = Convert.ToInt32(this._Settings.mdb.ExecuteScaler("SELECT COUNT(iItemId) FROM Items WHERE iItemId > 0 AND sName <> 'ItemName'"));
                                iSubItemsCount = Convert.ToInt32(this._Settings.mdb.ExecuteScaler("SELECT COUNT(iSubItemId) FROM SubItems WHERE iSubItemId > 0 and iQty > 0"));
                                if (iSubItemsCount == 0)
                                {
                                    iSubItemsCount = Convert.ToInt32(this._Settings.mdb.ExecuteScaler("SELECT COUNT(iItemId) FROM ActivitiesTypes"));
                                }
                            }
                            catch
                            {
                                iItemsCount = 0;
                                iSubItemsCount = 0;
                            }
                            // With no real items or no sub-items the station is treated as
                            // unregistered: the progress form is closed and the registration form
                            // is shown. Cancelling it closes the main form.
                            if (iItemsCount == 0 || iSubItemsCount == 0)
                            {
                                if (this._fMsg != null)
                                {
                                    try
                                    {
                                        this._fMsg.Close();
                                    }
                                    catch
                                    {
                                    }
                                }
                                var bNeedOpenActivitiesSettings = false;
                                var sSubItemsNames = "";
                                var sSubItemsQty = "";
                                frmRegistration frmReg = new frmRegistration(this._Settings);
                                frmReg.ShowDialog();
                                if (frmReg.DialogResult == DialogResult.OK)
                                {
                                    bNeedOpenActivitiesSettings = frmReg.bNeedOpenActivitiesSettings;
                                    var bRoomsInserted = frmReg.bRoomsInserted;
                                    var gItemInfo = frmReg.ItemInfo1;
                                    // Sub-item names and quantities are joined with semicolons in
                                    // matching order. For example, sub-items A with 2 and B with 5
                                    // give A;B and 2;5.
                                    for (Int32 i = 0; i < gItemInfo.SubItemsList.Count; i++)
                                    {
                                        var gSubItem = (SubItemInfo)gItemInfo.SubItemsList[i];
                                        if (i > 0)
                                        {
                                            sSubItemsNames += ";";
                                            sSubItemsQty += ";";
                                        }
                                        sSubItemsNames += gSubItem.sName;
                                        sSubItemsQty += gSubItem.iQty.ToString();
                                    }
                                    var bRegFailed = false;
                                    try
                                    {
                                        // A new web service object replaces any earlier one. When
                                        // it reports not online, LoopConnect is tried, and its
                                        // failure marks the registration as failed.
                                        ws = new CWebService(this._Settings.Token);
                                        if (!ws.IsOnLine)
                                        {
                                            bRegFailed = !ws.LoopConnect();
                                        }
                                        // A positive result from ItemRegistration counts as
                                        // success. The station is then replicated again and
                                        // first-run setup runs. The beginners activity settings
                                        // form opens only when the registration form asked for it
                                        // and no rooms were inserted.
                                        if (ws.ItemRegistration(gItemInfo.sName, gItemInfo.sCityName, gItemInfo.sTel1, gItemInfo.sTel2, gItemInfo.sFax, sSubItemsNames, sSubItemsQty) > 0)
                                        {
                                            this._Settings.Agent.Repl(true);
                                            this._Settings.FirstRunOnly();
                                            if (bNeedOpenActivitiesSettings && !bRoomsInserted)
                                            {
                                                COpenForms.OpenFrm(this, this._Settings, "ActivitySettings_Beginners");
                                            }
                                        }
                                        else
                                        {
                                            CLogger.LogErr("ItemRegistration Failed " + gItemInfo.sName + " " + gItemInfo.sCityName + " " + gItemInfo.sTel1 + " " + gItemInfo.sTel2 + " " + gItemInfo.sFax, sSubItemsNames + " " + sSubItemsQty);
                                            bRegFailed = true;
                                        }
                                    }
                                    catch (Exception exReg)
                                    {
                                        CLogger.LogErr("CSettings.Load - Service", exReg);
                                        bRegFailed = true;
                                    }
                                    // Any registration failure, logged above, ends startup with
                                    // Close.
                                    if (bRegFailed)
                                    {
                                        this.Close();
                                        return;
                                    }
                                }
                                else
                                {
                                    this.Close();
                                    return;
                                }
                            }
                            // Reached after a successful replication whether or not registration
                            // ran, and FirstTimeSuccess takes the current bRetVal.
                            if (this._Settings.bFirstRun)
                            {
                                if (bRetVal)
                                {
                                    this._Settings.FirstRunOnly();
                                }
                            }
                            this._mdb.SetParam("FirstTimeSuccess", bRetVal.ToString());
                            bReplDone = true;
                            break;
                        }
                        // Replication failed. When the agent reports an internet connection, no
                        // retry is offered: message 78 is shown, with an English fallback when it
                        // is empty, and the loop ends as if done.
                        CLogger.LogErr("Form1_Shown Replication With sysTables - FAILED");
                        if (this._Settings.Agent.bIsConnectedToInternet)
                        {
                            var sMsgFailed = this._mdb.Msg(78, this._Settings.Token.eLang);
                            if (sMsgFailed.Length == 0)
                            {
                                sMsgFailed = "Update Software Failed!";
                            }
                            CMsg.Show(this._Settings.Token, sMsgFailed, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            bReplDone = true;
                            break;
                        }
                    } while (CMsg.Show(this._Settings.Token, this._mdb.Msg(1, this._Settings.Token.eLang), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry);
                    // Leaving the loop through Cancel without success closes an online station. An
                    // offline station continues starting up.
                    if (!bReplDone && this._Settings.eAppMode == AppMode.OnLine)
                    {
                        this.Close();
                        return;
                    }

                iLogStep = 50;
                    

                // One-time table initialisations, each triggered by a parameter holding the text
                // of true. The statistics flag is read for the current item.
                var sNeed_Init_tblStatistics = this._mdb.GetParam(this._Settings.Token.iItemId, "tblStatistics_NeedInit");
                if (sNeed_Init_tblStatistics == true.ToString())
                {
                    this.Init_tblStatistics();
                }

                var sNeed_Init_tblResLines_Paid = this._mdb.GetParam("Need_Drop_tblResLines_Paid");
                if (sNeed_Init_tblResLines_Paid == true.ToString())
                {
                    this.Init_tblResLines_Paid();
                }

                // ClearXsls runs on every first run or version change. On other starts it runs
                // only after a regional format change.
                CSpecialAgent.ClearXsls(this._Settings, this._Settings.mdb);

                // An empty text with false clears the progress message.
                this.DisplaySimpleProgressMsg("", false);
                }
                else
                {
                    iLogStep = 60;
                    // The stored currency symbol and short date pattern are compared with the
                    // current culture. ClearXsls therefore runs once after either setting changes,
                    // and the new values are then saved.
                    if (CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol != this._mdb.GetParam("sLastSysCurrencySymbols")
                        || CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToString() != this._mdb.GetParam("sLastDateFormat")
                        )
                    {
                        CSpecialAgent.ClearXsls(this._Settings, this._Settings.mdb);
                        this._mdb.SetParam("sLastSysCurrencySymbols", CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol);
                        this._mdb.SetParam("sLastDateFormat", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToString());
                    }


                    // The version check runs only when the agent reports the service online, and
                    // any error in it is logged while startup continues.
                    if (this._Settings.Agent.bServiceOnLine)
                    {
                        try
                        {
                            if (ws == null)
                            {
                                ws = new CWebService(this._Settings.Token);
                            }
                            // GetPublishedVer returns the published version number and sets
                            // bCheckSoftwareUpdate. Only a version above Token.iVer leads to an
                            // install prompt.
                            if (ws.GetPublishedVer(Convert.ToInt16(this._Settings.iLang)
                                , this._Settings.Token.iVer, ref bCheckSoftwareUpdate) > this._Settings.Token.iVer)
                            {
                                if (bCheckSoftwareUpdate == false)
                                {
                                // Optional update: message 115 asks the user. The installer
                                // location is read from sMsiLocation for Hebrew and from
                                // sMsiLocation_1 for other languages, started with Process.Start,
                                // and the form closes. An empty or missing location lets startup
                                // continue.
                                if (CMsg.Show(this._Settings.Token, this._mdb.Msg(115, this._Settings.Token.eLang), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.OK)
                                {
                                    string sOpenWith = "";
                                    if (this._Settings.Token.eLang == eLang_t.Hebrew)
                                    {
                                        sOpenWith = this._mdb.GetParam("sMsiLocation");
                                    }
                                    else
                                    {
                                        sOpenWith = this._mdb.GetParam("sMsiLocation_1");
                                    }

                                    if (sOpenWith != null && sOpenWith.Length > 0)
                                    {
                                        System.Diagnostics.Process.Start(sOpenWith);
                                        this.Close();
                                        return;
                                    }
                                }
                                }
                                else
                                {
                                    // Mandatory update: the message adds the translated
                                    // installation and mandatory words, with is between them only
                                    // for left-to-right languages. The installer is then started
                                    // the same way as in the optional case.
                                    CMsg.Show(this._Settings.Token, this._mdb.Msg(115, this._Settings.Token.eLang) + "\n" + this._Token.Dictionary.Translate("Installation") + " " + (this._Settings.Token.eLangDir == eDir_t.RightToLeft ? "" : "is ") + this._Token.Dictionary.Translate("Mandatory"), MessageBoxButtons.OK, MessageBoxIcon.Question);

                                    string sOpenWith = "";
                                    if (this._Settings.Token.eLang == eLang_t.Hebrew)
                                    {
                                        sOpenWith = this._mdb.GetParam("sMsiLocation");
                                    }
                                    else
                                    {
                                        sOpenWith = this._mdb.GetParam("sMsiLocation_1");
                                    }

                                    if (sOpenWith != null && sOpenWith.Length > 0)
                                    {
                                        System.Diagnostics.Process.Start(sOpenWith);
                                        this.Close();
                                        return;
                                    }
                                }

                            }


                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("Check if has new Version on the server", ex);
                    }
                }
                // The token's item list is refreshed here and again before the integrity check.
                this._mdb.RefreshTokenItemsList(this._Settings.Token);
                // Online stations refresh system tables on every later start. lNeed asks for the
                // full form when the last recorded replication is more than seven days before
                // dt.Now(). A missing or unreadable date falls back to a fixed early date.
                if (this._Settings.eAppMode == AppMode.OnLine)
                    {
                    DateTime dt1;
                    try
                    {
                        dt1 = this._mdb.GetdtParam("dtLastSysTblsRepl");
                    }
                    catch
                    {
                        dt1 = Convert.ToDateTime("01/01/2000");
                    }
                    var lNeed = dt1.AddDays(7) < dt.Now();
                        // If Repl fails while the service is online, a license-only replication is
                        // tried. If that also fails, settings are reloaded and a new agent is
                        // built, and message 4 appears when the license then succeeds but Repl
                        // still fails. When the service is not online, message 4 is shown together
                        // with message 444.
                        if (!this._Settings.Agent.Repl(lNeed))
                        {
                            if (this._Settings.Agent.bServiceOnLine)
                            {
                        if (!this._Settings.Agent.ReplicateLicenseOnly())
                        {
                            this._Settings.Load(true);
                            this._Settings.Agent = new CAgent(this, this._Settings);
                            if (this._Settings.Agent.ReplicateLicenseOnly() && !this._Settings.Agent.Repl(lNeed))
                            {
                                CMsg.Show(this._Settings.Token, this._mdb.Msg(4, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    else
                    {
                            CMsg.Show(this._Settings.Token, this._mdb.Msg(4, this._Settings.Token.eLang) + "\n\n" + this._mdb.Msg(444, this._Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                        }
                }
                }
                // The progress form is closed and cleared, so it is not closed again later.
                iLogStep = 70;
                if (this._fMsg != null)
                {
                    try
                    {
                        this._fMsg.Close();
                        this._fMsg = null;
                    }
                    catch
                    {
                    }
                }
                var bShowOpeningPage = this._mdb.GetParam("bShowOpeningPage");
                // The opening page is shown maximized inside this MDI parent unless the parameter
                // is false, and a missing parameter counts as show. A value that is not boolean
                // text makes Convert.ToBoolean throw into the outer handler.
                if (bShowOpeningPage == null || Convert.ToBoolean(bShowOpeningPage) == true)
                {
                    frmOpeningPage fopen = new frmOpeningPage(this._Settings, this._mdb);
                    fopen.MdiParent = this;
                    fopen.Show();
                    fopen.WindowState = FormWindowState.Maximized;
                }
                    try
                    {
                        // With less than a month left on dtLicense, a license-only replication
                        // refreshes it before the warnings below read it. Errors here are only
                        // logged.
                        if (this._Settings.dtLicense < dt.Now().AddMonths(1))
                        {
                            this._Settings.Agent.ReplicateLicenseOnly();
                        }
                    }
                    catch (Exception exL)
                    {
                        CLogger.LogErr("Check License Date - Show a Message", exL);
                    }
                iLogStep = 80;
                // License warnings run only when bForceOffLine holds exactly the text of false, so
                // a missing parameter skips them. The date side is compared at day precision by
                // converting dt.Now() through its short date text.
                if (this._mdb.GetParam("bForceOffLine") == false.ToString())
                {
                        if (this._Settings.dtLicense < Convert.ToDateTime(dt.Now().ToShortDateString()).AddDays(14))
                        {
                            var spanLicense = this._Settings.dtLicense - Convert.ToDateTime(dt.Now().ToShortDateString());
                            // Days is negative once dtLicense is before that date. For example,
                            // three days past expiry gives -3, shown through message 14, after
                            // which the form closes. Otherwise message 13 shows the days left,
                            // such as 10 when dtLicense is ten days ahead.
                            if (spanLicense.Days < 0)
                            {
                                var sMsg = this._mdb.Msg(14, this._Settings.Token.eLang);
                                sMsg = sMsg.Replace("@x", spanLicense.Days.ToString());
                                // The text is turned into HTML for frmMsg: newlines become BR
                                // tags, the upper-case product name token is wrapped in bold
                                // italic, and the site placeholder text becomes a login link
                                // labelled with message 68.
                                sMsg = sMsg.Replace("\n", "<BR />");
                                sMsg = sMsg.Replace("MIDALIA", "<font class='b'><i>MidaLia</i></font>");
                                sMsg = sMsg.Replace("www.vendor.example", "<a href='https://service.vendor.example/Login.aspx' target='_blank'>" + this._mdb.Msg(68, this._Settings.Token.eLang) + "</a>");
                                frmMsg frm = new frmMsg(this._Settings, "MidaLia", sMsg, System.Windows.Forms.MessageBoxButtons.OK);
                                frm.ShowDialog();
                                if (this._Settings.dtLicense > DateTime.Now.AddDays(-10))
                                {
                                    this.Close();
                                }
                                else
                                {
                                    this.Close();
                                }
                            }
                            else
                            {
                                var sMsg = this._mdb.Msg(13, this._Settings.Token.eLang);
                                sMsg = sMsg.Replace("@x", spanLicense.Days.ToString());
                                sMsg = sMsg.Replace("\n", "<BR />");
                                sMsg = sMsg.Replace("MIDALIA", "<font class='b'><i>MidaLia</i></font>");
                                sMsg = sMsg.Replace("www.vendor.example", "<a href='https://service.vendor.example/Login.aspx' target='_blank'>" + this._mdb.Msg(68, this._Settings.Token.eLang) + "</a>");
                                frmMsg frm = new frmMsg(this._Settings, "MidaLia", sMsg, System.Windows.Forms.MessageBoxButtons.OK);
                                frm.ShowDialog();
                                frm.Dispose();
                            }
                        }

                        iLogStep = 90;
                        for (Int32 i = 0; i < this._Settings.aLicenseLst.Count; i++)
                        {
                            var cLicense = (CLicense)this._Settings.aLicenseLst[i];
                            // Each tourism license that ends within the next fourteen days but has
                            // not yet ended gets its own message 86 with the remaining days.
                            if (cLicense.eLicenseType == eLicenseType_t.Turism)
                            {
                                if (cLicense.dtLicense < dt.Now().AddDays(14) && cLicense.dtLicense > dt.Now())
                                {
                                    var sMsg = this._mdb.Msg(86, this._Settings.Token.eLang);
                                    var span = cLicense.dtLicense - Convert.ToDateTime(dt.Now().ToShortDateString());
                                    sMsg = sMsg.Replace("@x", span.Days.ToString());
                                    sMsg = sMsg.Replace("\n", "<BR />");
                                    sMsg = sMsg.Replace("MIDALIA", "<font class='b'><i>MidaLia</i></font>");
                                    sMsg = sMsg.Replace("www.vendor.example", "<a href='https://service.vendor.example/Login.aspx' target='_blank'>" + this._mdb.Msg(68, this._Settings.Token.eLang) + "</a>");
                                    frmMsg frm = new frmMsg(this._Settings, "MidaLia", sMsg, System.Windows.Forms.MessageBoxButtons.OK);
                                    frm.ShowDialog();
                                    frm.Dispose();
                                }
                            }
                        }
                }
                iLogStep = 100;
                // The backup reminder is considered in the first month of each quarter and at most
                // once per calendar month, judged by the year and month of the stored reminder
                // date. An unreadable date falls back to a fixed early date, so the reminder is
                // due.
                switch (dt.Now().Month)
                {
                    case 1:
                    case 4:
                    case 7:
                    case 10:
                        DateTime dtL;
                        try
                        {
                            dtL = Convert.ToDateTime(this._mdb.GetParam("_dtLastBackupReminder"));
                        }
                        catch
                        {
                            dtL = Convert.ToDateTime("01/01/2000");
                        }
                        if (dtL.Year != dt.Now().Year || dtL.Month != dt.Now().Month)
                        {
                            // Only Hebrew sessions see a reminder: a license with the tourism bit
                            // set gets message 46 only when offline, and other licenses get
                            // message 87. The reminder date is saved in every language, so the
                            // month is marked either way.
                            if (this._Settings.Token.eLang == eLang_t.Hebrew)
                            {
                                if ((this._Settings.Token.iLicenseType & (int)eLicenseType_t.Turism) > 0)
                                {
                                    if (this._Settings.Token.eAppMode == AppMode.OffLine)
                                    {
                                        CMsg.Show(this._Settings.Token, this._Settings.mdb.Msg(46, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                }
                                else
                                {
                                    CMsg.Show(this._Settings.Token, this._Settings.mdb.Msg(87, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            this._mdb.SetParam("_dtLastBackupReminder", dt.Now().ToShortDateString());
                        }
                        break;
                    default:
                        break;
                }


                iLogStep = 110;
                // First-run setup forms apply only to stations that are not head offices. Room
                // names are asked for when none exist and the sub-items have a positive total
                // quantity, and reservation form settings when the stored term lines are missing
                // or empty.
                if (this._Settings.bFirstRun)
                {
                    if (!this._Settings.Token.bHeadOffice)
                    {
                        sql = "SELECT Count(iLineId) FROM tblSIRoomsNames where iItemId = @iItemId";
                        sql = sql.Replace("@iItemId", this._Settings.Token.iItemId.ToString());
                        // The item id is inserted into the SQL text by string replacement.
                        if (Convert.ToInt32(this._mdb.ExecuteScaler(sql)) == 0)
                        {
                            sql = "select sum(iQty) from SubItems where iItemId = @iItemId";
                            sql = sql.Replace("@iItemId", this._Settings.Token.iItemId.ToString());
                            if (Convert.ToInt32(this._mdb.ExecuteScaler(sql)) > 0)
                            {
                                frmSIRoomsNames frm = new frmSIRoomsNames(this._Settings);
                                frm.ShowDialog();
                                frm.Dispose();
                            }
                        }
                    }
                    if (!this._Settings.Token.bHeadOffice)
                    {
                        object ResForm_sTermLines;
                        // A null parameter becomes an empty string, so the length test treats
                        // missing and empty alike.
                        ResForm_sTermLines = this._mdb.GetParamLong(this._Settings.Token.iItemId, "ResForm_sTermLines_0");
                        if (ResForm_sTermLines == null)
                        {
                            ResForm_sTermLines = "";
                        }
                        if (ResForm_sTermLines.ToString().Length == 0)
                        {
                            frmReservationForm_Settings frm = new frmReservationForm_Settings(this._Settings, false);
                            frm.ShowDialog();
                            frm.Dispose();
                        }
                    }
                }
                else
                {
                    if (!this._Settings.Token.bHeadOffice)
                    {
                        // On later starts, a station with no item prices gets message 67 with 102,
                        // unless the user earlier ticked the checkbox. That choice is stored as
                        // bDoNotShow_67 equal to 1, only when the dialog closes with OK.
                        sql = "SELECT Count(iLineId) FROM ItemPrice where iItemId = @iItemId";
                        sql = sql.Replace("@iItemId", this._Settings.Token.iItemId.ToString());
                        if (Convert.ToInt32(this._mdb.ExecuteScaler(sql)) == 0)
                        {
                            if (!(this._Settings.mdb.GetParam("bDoNotShow_67") == "1"))
                            {
                                frmSimpleMsg frm = new EZMiscForms.frmSimpleMsg(this._Settings.Token, this._Settings.mdb.Msg(67, this._Settings.Token.eLang) + "\n" + this._Settings.mdb.Msg(102, this._Settings.Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question);
                                frm.sChkBoxText = this._Settings.mdb.Msg(65, this._Settings.Token.eLang);
                                frm.bChecked = false;
                                frm.ShowDialog();
                                if (frm.DialogResult == DialogResult.OK && frm.bChecked)
                                {
                                    this._Settings.mdb.SetParam("bDoNotShow_67", "1");
                                }
                            }

                        }
                    }
                }
                iLogStep = 120;



                this._mdb.RefreshTokenItemsList(this._Settings.Token);
                // The integrity check runs only on an online station in Station mode whose agent
                // reports success, and at most once every 23 hours. dtLastIntegrityCheck is
                // updated only when the check passes, so a failed check repeats on the next start.
                if (this._Settings.Token.eAppMode == AppMode.OnLine && this._Settings.Agent.Status && this._Token.eStationMode == eStationMode_t.Station)
                {
                    DateTime dtLastIntegrityCheck = this._mdb.GetdtParam("dtLastIntegrityCheck");
                    if (dtLastIntegrityCheck < dt.Now().AddHours(- 23))
                    {
                        CIntegrityCheck _IC = new CIntegrityCheck(this._Token, this._mdb, this._Token.Item);
                        if (!_IC.Check())
                        {
                            if (CMsg.Show(this._Settings.Token, this._mdb.Msg(195, this._Settings.Token.eLang) + "\n" + this._mdb.Msg(442, this._Settings.Token.eLang), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                this.Cursor = Cursors.WaitCursor;
                                // TryFix runs under a wait cursor. On success the check is run
                                // again, and message 203 or 45 reports whether the data now
                                // passes.
                                bRetVal = _IC.TryFix();
                                this.Cursor = Cursors.Default;
                                if (bRetVal)
                                {
                                    if (_IC.Check())
                                    {
                                        CMsg.Show(this._Settings.Token, this._mdb.Msg(203, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    else
                                    {
                                        CMsg.Show(this._Settings.Token, this._mdb.Msg(45, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                }
                                else
                                {
                                    CMsg.Show(this._Token, this._mdb.Msg(45, this._Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                        }
                        else
                        {
                            this._mdb.SetParam("dtLastIntegrityCheck", dt.Now());
                        }
                    }
                }

                // Items
                this.ddlItems.Visible = this._Settings.Token.bHeadOffice;
                // Head offices get the item picker, with the first entry selected. The first entry
                // shows only the item name, and the others show the id, a dash and the name.
                if (this._Settings.Token.bHeadOffice)
                {
                    
                    for (Int32 i = 0; i < this._Settings.Token.lstItems.Count; i++)
                    {
                        var gItem = (CItem)this._Settings.Token.lstItems[i];
                        if (i == 0)
                        {
                            ddlItems.Items.Add(this._mdb.ItemName(gItem.iItemId));
                        }
                        else
                        {
                            ddlItems.Items.Add(gItem.iItemId + " - " + this._mdb.ItemName(gItem.iItemId));
                        }
                    }
                    ddlItems.SelectedIndex = 0;
                }
                //Items_Branches
                if (this._Token.Item != null && this._Token.Item.ItemBranchs != null
                    && this._Token.Item.ItemBranchs.iCount > 0)
                {
                    // The branch picker appears only when the item has branches, and key 0 is
                    // shown as the translated all-branches text. Selecting index 0 is mirrored
                    // into iItemBranches_Index, so the picker and the token start in step.
                    ddlItemBranches.Visible = true;
                    ddlItemBranches.Items.Clear();
                    
                    foreach (var gItemBranches in this._Token.Item.ItemBranchs._lstItemBranches)
                    {
                        if (gItemBranches.Value.iKey == 0)
                        {
                            ddlItemBranches.Items.Add(_Token.Dictionary.Translate("All") + " " + _Token.Dictionary.Translate("ItemBranches"));
                        }
                        else
                        {
                            ddlItemBranches.Items.Add(gItemBranches.Value.sDesc);
                        }
                    }
                    ddlItemBranches.SelectedIndex = 0;
                    this._Token.Item.ItemBranchs.iItemBranches_Index = 0;
                }
                
                iLogStep = 130;
                // Translation and the toolbar are loaded after the station mode and item pickers
                // are settled.
                this.Translate();
                this.LoadMainToolBar();

                // The currency table is loaded for the invoice item, and iCountryCurrency is read
                // again for it; a read failure keeps the earlier value. InitToken_Currencies then
                // works from both.
                this._Settings.Token.dsCurrency = this._mdb.ds("select iCurrencyId, sShortDesc, sCurrencySymbol from Currencies where iItemId = @iItemId".Replace("@iItemId", this._Settings.Token.iInvoiceItemId.ToString()));
                try
                {
                    this._Settings.Token.iCountryCurrency = Convert.ToInt16(this._mdb.GetParam(this._Settings.Token.iInvoiceItemId, "iCountryCurrency"));
                }
                catch
                {
                }
                this.InitToken_Currencies();

                iLogStep = 140;
                
                // The scheduler loop runs on its own named thread except in the two account list
                // modes. A Thread created this way is a foreground thread by default, and a start
                // failure is only logged.
                if (this._Token.eStationMode != eStationMode_t.AccountList_20 
                    && this._Token.eStationMode != eStationMode_t.AccountList_15)
                {
                    try
                    {
                        this._Settings.Scheduler = new CScheduler(this, this._Settings);
                        this._Settings.Scheduler.SchedulerThread = new Thread(new ThreadStart(this._Settings.Scheduler.RunLoop));
                        this._Settings.Scheduler.SchedulerThread.Name = "SchedulerThread";
                        this._Settings.Scheduler.SchedulerThread.Start();
                    }
                    catch (Exception exS)
                    {
                        CLogger.LogErr("Run Scedular FAILD!", exS);
                    }
                }
                else
                {
                    CLogger.LogErr("No Run Scheduler Mode");
                }
                // After a version change with an empty ResTerms table, that table is replicated
                // from a fixed early date. If it is still empty, it is filled by conversion and
                // replicated again.
                if (this._Settings.bNewVer && this._mdb.ExecuteIntScalar("Select count(*) from ResTerms") < 1)
                {
                    CDoRepl.ReplOneTbl_OnDiferentThread(this._Settings.Token, "ResTerms", Convert.ToDateTime("2000-01-01"));
                    if (this._mdb.ExecuteIntScalar("Select count(*) from ResTerms") < 1)
                    {
                        bRetVal = CProcs.Old_Way_To_New_Way_Fill_tblResTerms(this._Settings.Token, this._mdb, ws);
                        CDoRepl.ReplOneTbl_OnDiferentThread(this._Settings.Token, "ResTerms", Convert.ToDateTime("2000-01-01"));
                    }
                }

                iLogStep = 150;
                try
                {
                    // This flag file sets bDevFlag, which lets an empty user name log in as
                    // administrator below.
                    this._Token.bDevFlag = System.IO.File.Exists(@"C:\MyFlags\MyStation.txt");
                }
                catch { }
                this.toolStripStatusLabel_Clerk.Text = "";
                // Login is required when the parameter for the real parent item holds the text of
                // true. The dialog repeats until a login succeeds or the user cancels, and any
                // failed check goes back to it. A cancelled login closes the form.
                if (this._mdb.GetParam(this._Settings.Token.iRealParentItemId, "bUserMustLogin") == true.ToString())
                {
                    LoginUser frmLogin = new LoginUser(this._Settings);
                    var bLoggedIn = false;
                    while (true)
                    {
                        frmLogin.ShowDialog();
                        if (frmLogin.DialogResult == DialogResult.OK)
                        {
                            string sUserName = frmLogin.sUserName;
                            string sPwd = frmLogin.sPwd;
                            string sAdminUserName = this._mdb.GetParam(this._Settings.Token.iRealParentItemId, "sAdminUserName");
                            // Missing admin name or password parameters fall back to fixed
                            // defaults.
                            if (sAdminUserName == null)
                            {
                                sAdminUserName = "admin";
                            }
                            string sAdminPassword = this._mdb.GetParam(this._Settings.Token.iRealParentItemId, "sAdminPassword");
                            if (sAdminPassword == null)
                            {
                                sAdminPassword = "admin";
                            }
                            if (this._Token.bDevFlag && sUserName.Length == 0)
                            {
                                this._Settings.iCurrUserId = 0;
                                this._Settings.Token.eUserPermission = eUserPermission_t.Administrator;
                                this.SetPermissions();
                                this.toolStripStatusLabel_Clerk.Text = this._mdb.Translate("Admin", this._Settings.Token.eLang);
                                bLoggedIn = true;
                                break;
                            }
                            if (sUserName == sAdminUserName && sPwd == sAdminPassword)
                            {
                                this._Settings.iCurrUserId = 0;
                                this._Settings.Token.eUserPermission = eUserPermission_t.Administrator;
                                this.SetPermissions();
                                this.toolStripStatusLabel_Clerk.Text = this._mdb.Translate("Admin", this._Settings.Token.eLang);
                                bLoggedIn = true;
                                break;
                            }
                            Int16 iUserId = 0;
                            // Single quotes in the user name are doubled before it goes into the
                            // SQL text. Only active users of the real parent item with a
                            // permission below 150 are found, and a missing row converts to 0 and
                            // returns the user to the dialog.
                            var sSafeUserName = (sUserName ?? "").Replace("'", "''");
                            sql = "select iUserId from Users where iPermission < " + ((Int16)150).ToString()
                                + " and iItemId = " + this._Settings.Token.iRealParentItemId.ToString()
                                + " AND bActive = 1 and sUserName = '" + sSafeUserName + "'";
                            try
                            {
                                iUserId = Convert.ToInt16(this._mdb.ExecuteScaler(sql));
                            }
                            catch { }
                            if (iUserId <= 0)
                            {
                                continue;
                            }
                            // The password is compared with the parameter named UsrPwd followed by
                            // the user id, for example UsrPwd7 for user 7.
                            if (!(sPwd == this._mdb.GetParam(this._Settings.Token.iRealParentItemId, "UsrPwd" + iUserId.ToString())))
                            {
                                continue;
                            }
                            this._Settings.iCurrUserId = iUserId;
                            // A stored permission of 0 is read as 5 before it is cast to
                            // eUserPermission_t.
                            sql = "select case when iPermission = 0 then 5 else iPermission end as iPermission from Users where iItemId = " + this._Settings.Token.iRealParentItemId.ToString()
                                + " AND sUserName = '" + sSafeUserName + "'";
                            this._Settings.Token.eUserPermission = (eUserPermission_t)Convert.ToInt32(this._mdb.ExecuteScaler(sql));
                            this.SetPermissions();
                            this.toolStripStatusLabel_Clerk.Text = this._mdb.sClerkName2(this._Settings.Token.GetItem(this._Token.iItemId), iUserId);
                            bLoggedIn = true;
                            break;
                        }
                        if (frmLogin.DialogResult == DialogResult.Cancel)
                        {
                            break;
                        }
                    }
                    if (!bLoggedIn)
                    {
                        this.Close();
                        return;
                    }
                    // ChngPwd runs only after a successful login.
                    this.ChngPwd();
                }

                try
                {
                    // Exchange rates are filled on the token, and a failure here is ignored.
                    new EZResMgr.MyClasses.CExchangeRates().FillToken(this._Token, this._mdb, this._Token.Item);
                }
                catch { }
                if (this._Settings.bFirstRun)
                {
                    try
                    {
                        sql = "select count(*) from Orders";
                        // On a first run with no orders yet, message 239 is shown.
                        if (this._mdb.ExecuteIntScalar(sql) == 0)
                        {
                            CMsg.Show(this._Settings.Token, this._mdb.Msg(239, this._Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    catch { }
                }
                // timer1 starts only after every earlier step has finished, so any early return or
                // unhandled exception leaves it off.
                timer1.Enabled = true;
            }
            catch (Exception exO)
            {
                // The log line carries iLogStep, which tells which group of steps failed.
                CLogger.LogErr("Form1_Shown iLogStep: " + iLogStep.ToString(),exO);
            }
        }
    }
}
