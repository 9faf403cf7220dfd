/*
 * Handles the main form's item selector and most of its menu commands. Choosing an item records
 * the index on the shared settings token, rebuilds the branch dropdown from the current item's
 * branches, re-centres both dropdowns and refreshes the active statistics or CRM child window.
 * Most menu handlers pass a form key to COpenForms.OpenFrm; others build a dialog, report or
 * export object directly. The offline/online commands and the data refresh share the
 * "bForceOffLine" parameter in _mdb as their common offline flag. The tax-file commands call
 * CheckChainStruct and check the business name and HP number before handing work to CMofGovTaxes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using EZCommon;
using System.Linq;
namespace MidaLia
{
    public partial class Form1 : System.Windows.Forms.Form, EZCommon.IUiForm
    {
        #region ddlItems select and select item

        /// <summary>
        /// Runs when the user picks an item: it stores the new index on the token, rebuilds the
        /// branch list, lays out the dropdowns and refreshes dependent views, showing a wait cursor
        /// until done.
        /// </summary>
        private void ddlItems_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Shows the wait cursor for the whole update; the finally block puts the default
                // cursor back even when an exception is logged.
                Cursor = Cursors.WaitCursor;

                // The index goes onto the shared settings token before anything reads _Token.Item,
                // so the branch check below works on the item the user just selected.
                _Settings.Token.iCurrItem_Index = ddlItems.SelectedIndex;
                // Saves the index so the selection can be put back if a later refresh call moves
                // it.
                int iLastSelectedIndex = ddlItems.SelectedIndex;
                // The branch dropdown is shown only when the current item has a branch collection
                // with at least one entry; a null item or null collection hides it.
                ddlItemBranches.Visible = (_Token.Item != null && _Token.Item.ItemBranchs != null && _Token.Item.ItemBranchs.iCount > 0);
                if (ddlItemBranches.Visible && _Token.Item.ItemBranchs.iCount > 0)
                {
                    // Cleared before refilling so entries from the previously selected item do not
                    // remain.
                    ddlItemBranches.Items.Clear();

                    // Entries are added in the dictionary's enumeration order, so a dropdown
                    // position matches the position of the pair in _lstItemBranches.
                    foreach (KeyValuePair<int, EZCommon.CKeyDesc> pair in _Token.Item.ItemBranchs._lstItemBranches)
                    {
                        // A branch whose key is 0 is shown as the translated "All" followed by the
                        // translated "ItemBranches" label instead of its own description.
                        if (pair.Value.iKey == 0)
                        {
                            ddlItemBranches.Items.Add(_Token.Dictionary.Translate("All") + " " + _Token.Dictionary.Translate("ItemBranches"));
                        }
                        else
                        {
                            ddlItemBranches.Items.Add(pair.Value.sDesc);
                        }
                    }
                    // Both the dropdown and the token's branch index reset to 0, so a new item
                    // always starts on the first branch entry.
                    ddlItemBranches.SelectedIndex = 0;
                    _Token.Item.ItemBranchs.iItemBranches_Index = 0;
                }
                // Layout runs after the visibility change above, because branch placement depends
                // on the dropdowns' current state.
                SetddlItemLocation();
                // Refreshes the form's data views for the new item with no replication payload.
                OnReplBroughtData(null);
                // The child window is matched by its Name and then cast to the concrete type, so
                // the cast holds only while that form's Name stays "frmStatistics" (or "frmCRM"
                // below).
                if (ActiveMdiChild != null && ActiveMdiChild.Name == "frmStatistics")
                {
                    ((frmStatistics)ActiveMdiChild).RefreshDisplay();
                }
                else
                {
                    // The CRM window is refreshed only when the statistics window is not the
                    // active child.
                    if (ActiveMdiChild != null && ActiveMdiChild.Name == "frmCRM")
                    {
                        ((frmCRM)ActiveMdiChild).RefreshLists(true);
                    }
                }

                #region sWorkingItems
                // Enables or disables the item-dependent menu entries for the newly selected item.
                Chain_Item_EnableDisable_MenuItems();
                try
                {
                    // If a refresh above changed the selection, it is restored; setting
                    // SelectedIndex raises this event again with the restored index, and any
                    // failure there is ignored.
                    if (ddlItems.SelectedIndex != iLastSelectedIndex)
                    {
                        ddlItems.SelectedIndex = iLastSelectedIndex;
                    }
                }
                catch { }
                #endregion 


            }
            catch (System.Exception ex)
            {
                // Errors are logged, not shown, so a failed refresh leaves the previous display in
                // place.
                EZMisc.CLogger.LogErr("form1.ddlItems_SelectedIndexChanged", ex);
            }
            finally
            {
                // Always restores the normal cursor, whether or not the update succeeded.
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Set description control item and Branches
        /// </summary>
        private void SetddlItemLocation()
        {
            // Layout errors are swallowed, so a failure leaves the dropdowns where they were.
            try
            {
                // Fixed widths: 200 for the item list and 177 for the branch list.
                ddlItems.Width = 200;
                ddlItemBranches.Width = 160 + 17;
                // Right-to-left layouts put the branch list to the left of the centred item list,
                // and left-to-right layouts put it to the right.
                if (_Token.eLangDir == eDir_t.RightToLeft)
                {
                    // Centres the item list in the top bar; for a top bar 800 wide this gives 400
                    // - 100 = 300.
                    ddlItems.Left = (webBrowserTopBar.Width / 2) - (ddlItems.Width / 2);
                    if (ddlItems.Visible)
                    {
                        // With the item list at 300, the branch list starts at 300 - 177 - 20 =
                        // 103, so its right edge sits 20 pixels left of the item list.
                        ddlItemBranches.Left = ddlItems.Left - ddlItemBranches.Width - 20;
                    }
                    else
                    {
                        // With the item list hidden, the branch list takes its centred place.
                        ddlItemBranches.Left = ddlItems.Left;
                    }

                }
                else
                {
                    ddlItems.Left = 6;
                    // Centres the item list in the same way as the right-to-left branch.
                    ddlItems.Left = (webBrowserTopBar.Width / 2) - (ddlItems.Width / 2);
                    if (ddlItems.Visible)
                    {
                        // With the item list at 300, the branch list starts at 300 + 5 + 200 =
                        // 505, leaving a 5-pixel gap after the item list.
                        ddlItemBranches.Left = ddlItems.Left + (5) + ddlItems.Width;
                    }
                    else
                    {
                        // With the item list hidden, the branch list moves to the centred position
                        // instead.
                        ddlItemBranches.Left = ddlItems.Left;
                    }
                }

            }
            catch
            {
            }
        }
        #endregion


        #region Utilities menu

        private void clientStatusTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "ClientStatusTypes"; the handlers below that
            // call OpenFrm differ only in the key they pass.
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ClientStatusTypes");
        }
        private void roomsToolStripMenuItem_Click(object sender, System.EventArgs e)
        { }

        private void fileToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void actionsToolStripMenuItem_Click_1(object sender, System.EventArgs e)
        {
        }

        private void reportsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void mealsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void statisticsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void openFrmtToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void peletHazutiToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void actionsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// A double-click on the picture counts only inside a small hot spot (X 338–345, Y 46–59,
        /// bounds exclusive), where it opens the language chooser.
        /// </summary>
        private void pictureBox1_DoubleClick_1(object sender, System.EventArgs e)
        {
            // The event arguments are cast to MouseEventArgs to read the click position.
            if (((MouseEventArgs)e).X > 337 && ((MouseEventArgs)e).X < 346 && ((MouseEventArgs)e).Y > 45 && ((MouseEventArgs)e).Y < 60)
            {
                // The language dialog is modal and owned by this form, so the code below runs only
                // after it closes.
                Language_Select _Lang = new Language_Select(_Settings);
                _Lang.ShowDialog(this);

                if (_Lang.DialogResult == DialogResult.OK)
                {
                    try
                    {
                        // Reads the stored "iLang" parameter back as a language enum value.
                        _Settings.Token.eLang = (eLang_t)Convert.ToInt32(_Settings.mdb.GetParam("iLang"));
                    }
                    catch
                    {
                        // If the parameter is missing or not numeric, the token falls back to
                        // English.
                        _Settings.Token.eLang = eLang_t.English;
                    }
                    // Reuses the replicate menu handler with the same sender and arguments once
                    // the language is applied.
                    replicateToolStripMenuItem_Click(sender, e);

                }

            }
        }

        private void advertisersToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "Advertisers".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "Advertisers");
        }
        private void myCouponTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "MyCouponTypes".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "MyCouponTypes");
        }

        private void couponsCreateSeriesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "CouponsCreateSeries".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "CouponsCreateSeries");
        }

        private void operativesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Switches the station into forced offline mode: the flag and its start time are stored in
        /// _mdb, the token is set to offline and the status bar and label show the state.
        /// </summary>
        private void tempOffLineToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The flag is compared as the text form of true, so any other stored value counts as
            // not forced offline.
            if (_mdb.GetParam("bForceOffLine") != true.ToString()
                && EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(193, _Settings.Token.eLang)
                      , MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                // Persists the forced-offline flag; offlineToOnlineToolStripMenuItem_Click and
                // refreshDataToolStripMenuItem_Click read this same parameter.
                _mdb.SetParam("bForceOffLine", true.ToString());
                // Stores the time offline mode began as the "dtForceOffLine" parameter.
                _mdb.SetParam("dtForceOffLine", dt.Now());

                _Settings.Token.eAppMode = EZCommon.AppMode.OffLine;

                // Marks the token as temporarily offline; the return to online clears this flag.
                _Settings.Token.bTempOffLine = true;
                // Re-translates the UI before the status text below is set.
                Translate();
                toolStripStatusLabel3.Text = _mdb.Translate("tempOffLine", _Settings.Token.eLang);
                lblTempOffLine.Visible = true;
                // The menu entry stays enabled only while the settings report online mode.
                tempOffLineToolStripMenuItem.Enabled = _Settings.eAppMode == AppMode.OnLine;

                string sMsg = "";
                sMsg += _Token.Dictionary.Translate("tempOffLine");
                EZMiscForms.CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

        }
        /// <summary>
        /// Brings the station back online. Without the forced-offline flag it re-checks the license
        /// and replicates local data; with the flag it runs integrity checks and then the staged
        /// upload of changes made while offline.
        /// </summary>
        private void offlineToOnlineToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Starts as true, so each stage below runs only while every earlier stage has
            // succeeded.
            bool bRetVal = true;
            DateTime dtMax, dtIn1, dtIn2, dtt;
            // Case one: no forced-offline flag is stored, so the handler acts only if the token is
            // in ordinary offline mode.
            if (_mdb.GetParam("bForceOffLine") != true.ToString())
            {

                #region first case offline state without forced offline
                if (_Settings.Token.eAppMode == AppMode.OffLine)
                {

                    // If the license-only replication fails, settings are reloaded and a new agent
                    // is built before the license replication is tried a second time.
                    if (!_Settings.Agent.ReplicateLicenseOnly())
                    {
                        _Settings.Load(true);
                        _Settings.Agent = new CAgent(this, _Settings);
                        _Settings.Agent.ReplicateLicenseOnly();
                    }
                    // Continues only if the token reports online mode after the license check.
                    if (_Settings.Token.eAppMode == AppMode.OnLine)
                    {
                        dtMax = System.Convert.ToDateTime("2001-02-02");
                        dtIn1 = System.Convert.ToDateTime("2001-02-02");
                        if (dtIn1 > dtMax) dtMax = dtIn1;
                        // The upper bound of the replication window is two years from now, taken
                        // from dt.Now().
                        dtt = dt.Now();
                        dtIn2 = dtt.AddYears(2);

                        // Replicates local data for the date window; other tables are transferred
                        // only when this returns true.
                        bRetVal = CReplByLocal.ReplByLocal(_Settings.Token, _Settings.mdb, dtMax, dtIn2);
                        if (bRetVal)
                        {
                            _Settings.Agent.TransferOffLineToOnLine_OtherTables(dtMax);
                        }

                        // The message keyed 6 is shown on success and the message keyed 45 on
                        // failure.
                        if (bRetVal)
                        {
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(6, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }

                    }
                    else
                    {
                        // If the token did not reach online mode, the failure message keyed 45 is
                        // shown.
                        EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                }
                #endregion

            }
            #region second case offline state
            else
            {

                // Case two: the forced-offline flag is stored; this path runs the dialog-driven
                // return to online.
                if (_mdb.GetParam("bForceOffLine") == true.ToString()
                && EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(233, _Settings.Token.eLang)
                    + "\n" + _mdb.Msg(235, _Settings.Token.eLang)
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    string sMasg = "";
                    // The dialog supplies the offline start time used as the starting point of
                    // every replication stage below.
                    MidaLia.Forms.Dlg_OffLine_To_OnLine _Dlg_OffLine_To_OnLine = new MidaLia.Forms.Dlg_OffLine_To_OnLine(_Settings.Token, _mdb);
                    _Dlg_OffLine_To_OnLine.ShowDialog(this);
                    if (_Dlg_OffLine_To_OnLine.DialogResult == DialogResult.OK)
                    {

                        try
                        {
                            // The token is switched to online only for the integrity checks, and
                            // the finally block switches it back to offline whatever the outcome.
                            _Token.eAppMode = AppMode.OnLine;
                            EZdb.CWebService webserv = null;
                            webserv = new EZdb.CWebService(_Token);
                            // The second integrity check (invoice item) runs only if the first
                            // (item) passes; any exception counts as failure.
                            bRetVal = EZResMgr.CMisc.bResIntegrityOk(webserv, _mdb, _Token.iItemId);
                            if (bRetVal)
                                bRetVal = EZResMgr.CMisc.bInvIntegrityOk(webserv, _mdb, _Token.iInvoiceItemId);
                        }
                        catch
                        {
                            bRetVal = false;
                        }
                        finally
                        {
                            _Token.eAppMode = AppMode.OffLine;
                        }

                        if (bRetVal)
                        {

                            // Changes are replicated from this moment on, so records created
                            // before offline mode began are not sent again.
                            DateTime dtOffLineCreated = _Dlg_OffLine_To_OnLine.dtForceOffLine;

                            CReplByLocal2 _CReplByLocal = new CReplByLocal2(_Token, _mdb, dtOffLineCreated);
                            // Orders are sent first, then the remaining tables, then the other
                            // tables; each stage runs only if the previous one returned true.
                            bRetVal = _CReplByLocal.ReplByLocal_Create_Upd_Orders();

                            if (bRetVal)
                            {
                                bRetVal = _CReplByLocal.ReplByLocal_More_Tables();
                            }
                            if (bRetVal)
                            {
                                bRetVal = CReplByLocal.ReplByLocal_OtherTables(_Settings.Token, _mdb, dtOffLineCreated);
                            }
                        }

                        // On success the offline label and status text are cleared, the stored
                        // flag is reset to false and the token's temporary-offline flag is
                        // cleared.
                        if (bRetVal)
                        {
                            toolStripStatusLabel3.Text = "";
                            lblTempOffLine.Visible = false;
                            _mdb.SetParam("bForceOffLine", false.ToString());
                            _Settings.Token.bTempOffLine = false;
                            if (bRetVal)
                            {
                                // Starts a replication run on a separate thread so the UI is not
                                // blocked.
                                EZdb.CDoRepl.ReplOnDiferentThread(_Token);
                            }
                            sMasg = _mdb.Msg(192, _Settings.Token.eLang);
                            // Translated messages shorter than 10 characters are treated as
                            // missing and replaced with a built-in Hebrew text; the same rule
                            // applies in the failure branch.
                            if (sMasg.Length < 10)
                            {
                                sMasg = "התחנה חזרה למצב עבודה אונליין.";
                            }
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(6, _Settings.Token.eLang) + "\n" + sMasg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            Translate();

                            // Opens the offline-to-online report for today; both dates go through
                            // ToShortDateString, which drops the time, so the range runs from
                            // midnight today to midnight tomorrow.
                            MidaLia.MyClasses.COpenRpts.OpenRpt(_Token, _mdb, "RptOffLineToOnLine", System.Convert.ToDateTime(DateTime.Now.ToShortDateString()), System.Convert.ToDateTime(DateTime.Now.AddDays(1).ToShortDateString()));


                        }
                        else
                        {
                            // On failure the station stays offline: two messages are shown and the
                            // settings' app mode is set back to offline.
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            sMasg = _mdb.Msg(191, _Settings.Token.eLang);
                            if (sMasg.Length < 10)
                            {
                                sMasg = "לידיעתך! התחנה במצב עבודה לא מקוון, אין לעבוד בתחנה נוספת.  \nמצב לעבודה שוטפת בלבד";
                            }
                            EZMiscForms.CMsg.Show(_Settings.Token, sMasg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            _Settings.eAppMode = AppMode.OffLine;
                        }
                    }
                }
            }
            #endregion
        }

        private void deptsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "frmDepts".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "frmDepts");
        }

        private void activitesJoinExtrasToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void actvTreatTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void serviceWorkersToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        private void activitiesTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "Operatives".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "Operatives");
        }

        private void activitesJoinExtrasToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "frmActivityJoinExtras".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "frmActivityJoinExtras");
        }

        private void actvTreatTypesToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "ActvTreatTypes".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ActvTreatTypes");
        }

        private void serviceWorkersToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "ServiceWorkers".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ServiceWorkers");
        }

        private void actSetCenterToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "ActivitySettings_Beginners".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ActivitySettings_Beginners");
        }

        private void marketingToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "Marketing".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "Marketing");
        }

        private void planningBoardToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "PlanningBoard".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "PlanningBoard");
        }

        private void usToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Stores English as the language and closes the main form; the "gb" entry below stores
            // the same value.
            SetLang(((int)eLang_t.English).ToString());
            this.Close();
        }

        private void gbToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            SetLang(((int)eLang_t.English).ToString());
            this.Close();
        }

        private void hebToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Stores Hebrew as the language and closes the main form.
            SetLang(((int)eLang_t.Hebrew).ToString());
            this.Close();
        }

        /// <summary>
        /// Writes the given language string to the "iLang" parameter, which the double-click
        /// handler above reads back as an enum value.
        /// </summary>
        private void SetLang(string sLang)
        {
            try
            {
                int iLang = Convert.ToInt32(sLang);

            }
            catch { }
            // The string is stored exactly as passed, whether or not it parsed as an integer.
            _Settings.mdb.SetParam("iLang", sLang);
        }




        private void activityInfoToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "ActivityInfo".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ActivityInfo");


        }

        private void roomGroupsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the generic status-table editor for the "RoomsGroup" table, with a translated
            // title and scoped to the current item, as a modal dialog.
            EZMiscForms.tblStatus f = new EZMiscForms.tblStatus(_Settings.Token.iItemId, _Settings.Token, _mdb, "RoomsGroup", _mdb.Translate("RoomsGroup", _Settings.Token.eLang));
            f.ShowDialog();

        }

        private void priceLevelsBetweenDatesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "PriceLevelsBetweenDates".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "PriceLevelsBetweenDates");
        }

        private void salesSegmentToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens the form registered under the key "SalesSegment".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "SalesSegment");
        }

        /// <summary>
        /// Lets the user pick a client from a list and then opens that client for editing.
        /// </summary>
        private void findClientToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            EZResMgr.frmList f = new EZResMgr.frmList(_Settings.Token, _mdb);
            f.Title = _mdb.Translate("ClientsList", _Settings.Token.eLang);
            f.sXslPath = EZMiscForms.XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "List.xsl");
            // The query text comes from _mdb by name; the item id is substituted as text into
            // "@iItemId".
            string sql = _mdb.SQLQuery("ClientList_Like");

            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
            // Only the part of the query text before the first '~' is used.
            sql = sql.Split('~')[0];
            int iClientId = 0;
            f.sSQL = sql;
            f.sFindWord = "";
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                try
                {
                    // The list returns its selection as text; a missing or non-numeric value
                    // becomes 0, and no client form opens.
                    iClientId = Convert.ToInt32(f.sRetVal);
                }
                catch
                {
                    iClientId = 0;
                }

            }
            if (iClientId > 0)
            {
                // The client editor is opened under the parent item id, not the current item id.
                EZResMgr.frmEdtClient f1 = new EZResMgr.frmEdtClient(_Settings.Token.iParentItemId, iClientId, _Settings.Token, _mdb);
                f1.ShowDialog();

            }
        }

        /// <summary>
        /// Opens the workers scheduler board if the user's permission level reaches the configured
        /// minimum.
        /// </summary>
        private void workereSchedulerBoardToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Front-desk users are refused outright, whatever the configured minimum is.
            if (_Settings.Token.eUserPermission == eUserPermission_t.Front_Desk)
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                int iTmp = 0;
                try
                {
                    // A missing or non-numeric minimum leaves iTmp at 0, so every remaining user
                    // is let through.
                    iTmp = System.Convert.ToInt32(_mdb.GetParam(_Settings.Token.iItemId, "iMinUserPermission_WorkersScheduler"));
                }
                catch
                {
                }


                // Compares the enum's numeric value with the minimum; for example, a minimum of 3
                // refuses a user whose permission value is 2.
                if (iTmp <= System.Convert.ToInt32(_Settings.Token.eUserPermission))
                {
                    WorkersSchedulerBoard f = new WorkersSchedulerBoard(_Settings, _mdb);

                    // The board opens modeless, so several boards can be open at once.
                    f.Show();
                }
                else
                {
                    EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private void checkInOutBoardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "CheckInOutBoard".
            MidaLia.MyClasses.COpenForms.OpenFrm(this, _Settings, "CheckInOutBoard");
        }

        private void menuStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {

        }

        private void showMoveInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Builds the move-in display helper for the current token and database and runs it.
            CShowMoveIn _CShowMoveIn = new CShowMoveIn(_Settings.Token, _mdb);
            
            _CShowMoveIn.Run();


        }
        private void itemsListToolStripMenuItem_Click(object sender, EventArgs e)
        {
           
            // Opens the form registered under the key "ItemsList".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ItemsList");
        }
        private void dynamicCouponSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "dynamicCouponSettings".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "dynamicCouponSettings");
        }

        private void priceListHotelsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "PriceList_Hotels".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "PriceList_Hotels");
        }
        /// <summary>
        /// Creates the OpenFrmt files after checking that the invoice item has a business name and
        /// an HP number.
        /// </summary>
        private void openFrmtToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // CheckChainStruct only shows a message and returns nothing, so the handler goes on to
            // the checks below whatever it finds.
            CheckChainStruct(_Settings.Token);
            // A null or empty "InvoiceBusinessName" shows the message keyed 55 and stops.
            string sBusinessName = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName");

            if (sBusinessName == null || sBusinessName == "")
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _Settings.mdb.Msg(55, _Settings.Token.eLang),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                return;
            }
            string sItemHp = "";
            try
            {
                // The HP number is read for the invoice item id; a query error or a null result
                // (Trim then throws) leaves it empty.
                sItemHp = _Settings.mdb.ExecuteScaler("select sHPNumber from Items WHERE iItemId = " + _Settings.Token.iInvoiceItemId.ToString());
                sItemHp = sItemHp.Trim();
            }
            catch
            {
                sItemHp = "";
            }
            // An empty HP number shows the message keyed 39 and stops before any files are
            // created.
            if (sItemHp == null || sItemHp == "")
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _Settings.mdb.Msg(39, _Settings.Token.eLang),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);

            // Runs only once both the business name and the HP number are present.
            _CMofGovTaxes.CreateOpenFrmtFiles();
        }

        /// <summary>
        /// Runs the line-id continuity check with the same business-name and HP-number checks as
        /// the OpenFrmt export.
        /// </summary>
        private void checkLineIdContinuityToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            CheckChainStruct(_Settings.Token);
            string sBusinessName = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "InvoiceBusinessName");

            if (sBusinessName == null || sBusinessName == "")
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _Settings.mdb.Msg(55, _Settings.Token.eLang),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                return;
            }
            string sItemHp = "";
            try
            {
                // Unlike the OpenFrmt handler, this query reads the HP number for the current item
                // id, not the invoice item id.
                sItemHp = _Settings.mdb.ExecuteScaler("select sHPNumber from Items WHERE iItemId = " + _Settings.Token.iItemId.ToString());
                sItemHp = sItemHp.Trim();
            }
            catch
            {
                sItemHp = "";
            }
            if (sItemHp == null || sItemHp == "")
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _Settings.mdb.Msg(39, _Settings.Token.eLang),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);

            // Runs only once both checks above have passed.
            _CMofGovTaxes.ContinuityLineIdCheck();
        }

        private void peletDocsTotalToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Shows the chain-structure warning when it applies, then computes document totals
            // without the business-name or HP checks.
            CheckChainStruct(_Settings.Token);
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            _CMofGovTaxes.DataPeletDocsTotal();
        }
        /// <summary>
        /// Warns with the message keyed 1137 when the token is a head office or when its item id
        /// differs from its invoice item id; it does not stop the caller.
        /// </summary>
        public void CheckChainStruct(EZMisc.CInfoToken Token)
        {
            bool bWithError = false;
            // A head office always gets the warning, whatever its item ids are.
            if (Token.bHeadOffice)
            {
                bWithError = true;

            }
            else
            {
                // A non-head-office token is accepted only when it issues its own invoices, that
                // is when both ids are equal.
                if (Token.iItemId != Token.iInvoiceItemId)
                {
                    bWithError = true;

                }
            }
            if (bWithError)
            {
                // The message uses the form's own _Token, not the Token parameter, for its
                // language and display.
                EZMiscForms.CMsg.Show(_Token, _mdb.Msg(1137, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }

        }

        private void invoiceDocHeaderToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Each of the next handlers passes a different TablesToPelet_t value, cast to int, to
            // the same DataPelet call; this one selects the invoice document header.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.InvoiceDocHeader);
        }

        private void invoiceDocLinesToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Selects the invoice document lines.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.invoiceDocLines);
        }

        private void invoiceTenderLinesToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Selects the invoice tender lines.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.invoiceTenderLines);

        }

        private void ordersPeletToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Selects the orders table.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.orders);
        }

        private void orderLinesPeletToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Selects the order lines.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.orderLines);
        }

        private void ordersAddsToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CMofGovTaxes _CMofGovTaxes = new CMofGovTaxes(_Settings);
            // Selects the order additions.
            _CMofGovTaxes.DataPelet((int)CMofGovTaxes.TablesToPelet_t.ordersAdds);

        }







        private void exportExcelToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The export dialog opens only for items not flagged as foreign; foreign items get an
            // access-denied message.
            if (_Settings.Token.Item.bForeignItem == false)
            {
                frmExport _frmExport = new frmExport(_Settings);
                _frmExport.ShowDialog(this);
            }
            else
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void exportHashavshevetToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The bookkeeping export is refused unless the current item is also the invoice item.
            if (_Settings.Token.iInvoiceItemId != _Settings.Token.iItemId)
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                if (_Settings.Token.bHeadOffice)
                {
                    // Head offices of type HO_OF are stopped with the message keyed 155 before any
                    // files are made.
                    if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.HO_OF)
                    {
                        EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(155, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                try
                {
                    CBookKeepingExport _CBookKeepingExport = new CBookKeepingExport(_Settings);


                    // The target directory comes from "sHashExportDir"; null or empty falls back
                    // to the data directory followed by "Hash", joined with no separator.
                    string sDir = _mdb.GetParam(_Settings.Token.iInvoiceItemId, "sHashExportDir");
                    if (sDir == null)
                    {
                        sDir = "";
                    }
                    if (sDir.Length == 0)
                    {
                        sDir = _Settings.Token.sDataDir + "Hash";
                    }

                    Cursor = Cursors.WaitCursor;
                    _CBookKeepingExport.MakeFiles(sDir);
                }
                catch (System.Exception ex)
                {
                    EZMisc.CLogger.LogErr("exportHashavshevetToolStripMenuItem_Click", ex);
                }
                // No finally block is used here, so the cursor is reset after the catch; an
                // exception is logged and the cursor is still restored.
                Cursor = Cursors.Default;
            }

        }

        private void russianToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stores Russian as the language and closes the main form.
            SetLang(((int)eLang_t.Russian).ToString());
            this.Close();
        }

        private void dictionaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dictionary and system-message windows open modeless.
            MidaLia.Forms.Dictionary _Dictionary = new MidaLia.Forms.Dictionary(this._Settings, _Settings.Token, _mdb);
            _Dictionary.Show();
        }

        private void dayUsePriceListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "frmDayUsePriceList");
        }

        private void sysMsgsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MidaLia.Forms.SysMsgs _SysMsgs = new MidaLia.Forms.SysMsgs(this._Settings, _Settings.Token, _mdb);
            _SysMsgs.Show();
        }

        private void importExtrasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the extras-import form modeless.
            MidaLia.Forms.frmImportElectrictyFile _frmImportElectrictyFile = new MidaLia.Forms.frmImportElectrictyFile(_Settings.Token, _mdb);
            _frmImportElectrictyFile.Show();
        }

        private void extrasAndDeptsMngToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Opens the form registered under the key "frmExtrasAndDeptsMng".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "frmExtrasAndDeptsMng");
        }

        private void waitersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raises the shared general event with the name "ServiceWorkersList" and the argument
            // "3" instead of opening a form here.
            _Settings.Token.GeneralEvent.RaiseEvent("ServiceWorkersList", "3");
        }

        private void tableSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the restaurant table settings as a modal dialog owned by this form.
            EZResMgr.Forms.Restaurant_TableSettings _Restaurant_TableSettings = new EZResMgr.Forms.Restaurant_TableSettings(_Settings.Token, _Settings.mdb);
            _Restaurant_TableSettings.ShowDialog(this);
        }

        private void restaurantToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void accClientToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "frmHashExport_AccClient".
            MidaLia.MyClasses.COpenForms.OpenFrm(this, _Settings, "frmHashExport_AccClient");

        }

        private void cashRegRibbonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the "CashRegRibbon" report through the settings object.
            MidaLia.MyClasses.COpenRpts.OpenRpt(_Settings, "CashRegRibbon");

        }

        /// <summary>
        /// Re-replicates data on demand and rebuilds the item list, but only while the service is
        /// online and forced offline mode is not set.
        /// </summary>
        private void refreshDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Token.MarkSystemClicked();

            // Reads the same stored flag as the offline/online handlers.
            bool bTempOffLine = _mdb.GetParam("bForceOffLine") == true.ToString();

            if (_Settings.Agent.bServiceOnLine && !bTempOffLine)
            {

                try
                {
                    // Background replication is disabled first, and any running replication thread
                    // is joined so it finishes before the database object is disposed.
                    _Settings.Token.bReplEnabled = false;
                    if (_Settings.Token.ReplThread != null && _Settings.Token.ReplThread.IsAlive) _Settings.Token.ReplThread.Join();
                    _mdb.Dispose();
                    try
                    {

                        // Runs a replication through the agent with the argument false.
                        _Settings.Agent.Repl(false);
                        try
                        {
                            // The item list is rebuilt only when it is visible; errors in the
                            // rebuild are ignored.
                            if (ddlItems.Visible)
                            {
                                _mdb.RefreshTokenItemsList(_Settings.Token);
                                ddlItems.Items.Clear();
                                for (int i = 0; i < _Settings.Token.lstItems.Count; i++)
                                {
                                    CItem Item = (CItem)_Settings.Token.lstItems[i];

                                    // The first item shows its name only; later items show "id -
                                    // name", for example item 12 named "Spa" becomes "12 - Spa".
                                    if (i == 0)
                                    {
                                        ddlItems.Items.Add(_mdb.ItemName(Item.iItemId));
                                    }
                                    else
                                    {
                                        ddlItems.Items.Add(Item.iItemId.ToString() + " - " + _mdb.ItemName(Item.iItemId));
                                    }
                                }
                                // Selecting index 0 raises SelectedIndexChanged, which rebuilds
                                // branches and refreshes views for the first item.
                                ddlItems.SelectedIndex = 0;
                            }
                        }
                        catch
                        {
                        }
                        // A false agent status after replication shows the message keyed 45.
                        if (!_Settings.Agent.Status)
                        {
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        OnReplBroughtData(null);
                    }
                    catch
                    {
                    }

                }
                catch
                {
                }
                finally
                {

                    // Background replication is re-enabled in finally, so a failure above does not
                    // leave it switched off.
                    _Settings.Token.bReplEnabled = true;

                }
            }
        }

        private void aptMngToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the "AptMng" report through the settings object.
            MidaLia.MyClasses.COpenRpts.OpenRpt(_Settings, "AptMng");
        }

        private void sMSSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "SMSSettings".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "SMSSettings");
        }

        private void voucherTypesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "VoucherTypes".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "VoucherTypes");
        }

        private void profitCentersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "ProfitCenters".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "ProfitCenters");
        }

        private void cashRegNamesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "CashRegNames".
            MidaLia.MyClasses.COpenForms.OpenFrm(this,_Settings, "CashRegNames");
        }

        private void checkManuyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If a "CheckManuy" form is already open it is brought to the front instead of a
            // second one being opened.
            Form _CheckManuyForm = IsFormOpen("CheckManuy");
            if (_CheckManuyForm == null)
            {
                MidaLia.MyClasses.COpenForms.OpenFrm(this, _Settings, "CheckManuy");
            }
            else
            {
                _CheckManuyForm.Activate();
            }
        }

        private void activityResourcesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the form registered under the key "ActivityResources".
            MidaLia.MyClasses.COpenForms.OpenFrm(this, _Settings, "ActivityResources");
        }
    }
}
