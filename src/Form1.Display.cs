/*
 * Handles the main window's toolbar commands and the updates that background code pushes onto the
 * screen. bt_Click splits a command id and makes a first pass that handles toolbar-only actions or
 * rewrites the id. It then checks access and either brings an already open MDI child forward or
 * builds and shows a new one, remembering the id in sPrevSId for the next call. SetFalseAtarm and
 * UnSetFalseAtarm raise and lower the bFalseAlarm flag on known child forms around activation and
 * showing. Every Display method re-calls itself through Invoke when reached off the UI thread. The
 * progress and mail monitor windows are kept in fields between calls and closed when all their
 * texts arrive empty.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;

using System.ServiceModel;
using System.ServiceModel.Description;

using MidaLia.MyClasses;
using EZdb;
using EZCommon;
using EZMisc;
using MidaLia.CWCF.EZPosServiceReference;


namespace MidaLia
{
    public partial class Form1 : Form, IUiForm
    {
        public void bt_Click(string sId)
        {
            // The click is recorded on the token before anything else, including commands that
            // return early such as btNarrow.
            _Settings.Token.MarkSystemClicked();

            // Splits the id on ';' so a command can carry an argument; for example "btFontSize;2"
            // gives aId[0] = "btFontSize" and aId[1] = "2".
            string[] aId = sId.Split(Convert.ToChar(";"));

            try
            {
                // Picks up a pending licence change stored as a parameter, clears it, and raises
                // ItemLicense_Changed only when the value parses to a positive number that differs
                // from the current licence type. Any failure here is swallowed so the click still
                // goes on.
                string sPrm = _mdb.GetParam("iItemLicense_Changed"); if (sPrm == null) sPrm = "";
                if (sPrm.Length > 0)
                {
                    int iLicType = 0;
                    // A non-numeric value leaves iLicType at 0, so the parameter is still cleared
                    // but no event is raised.
                    try { iLicType = Convert.ToInt32(sPrm); }
                    catch { }

                    _mdb.SetParam("iItemLicense_Changed", "");
                    if (iLicType > 0 && iLicType != _Settings.Token.iLicenseType)
                    {
                        _Settings.Token.GeneralEvent.RaiseEvent("ItemLicense_Changed", iLicType.ToString());
                    }
                }
            }
            catch { }


            // First pass: handles toolbar actions that open no form, or rewrites aId[0] (and
            // sometimes sId) before the access check and the form lookup below.
            switch (aId[0])
            {
                case "Exit":
                    SetFalseAtarm("frmReservations");
                    SetFalseAtarm("frmCRM");
                    SetFalseAtarm("frmStatistics");
                    SetFalseAtarm("Reception");
                    Close(); break;


                case "btGroupReservations":
                    {
                        // With a wide toolbar the button only expands or collapses the group
                        // reservations block in the embedded page. With a narrow toolbar it is
                        // turned into the last reservation display saved in LastResDisplay.
                        if (_eToolBarWidth == eToolBarWidth_t.WIDE)
                        {
                            HtmlDocument hd = this.webBrowser1.Document;
                            HtmlElement head = hd.GetElementById("divGroupReservations");
                            // A style without "block" is read as collapsed, so the script Show is
                            // run and the arrow image's src is switched from Down to Up; the other
                            // branch does the reverse.
                            if (head.Style.IndexOf("block") == -1)
                            {
                                this.webBrowser1.Document.InvokeScript("Show", new string[] { head.Id });
                                head = this.webBrowser1.Document.GetElementById("BroupRes_Arrow_Down");
                                head.SetAttribute("src", head.GetAttribute("src").Replace("Down", "Up"));
                                // The toolbar width is applied again after expanding, using the
                                // current width.
                                SetToolBarWidth(_eToolBarWidth);
                                break;
                            }
                            else
                            {
                                this.webBrowser1.Document.InvokeScript("Hide", new string[] { head.Id });
                                head = this.webBrowser1.Document.GetElementById("BroupRes_Arrow_Down");
                                head.SetAttribute("src", head.GetAttribute("src").Replace("Up", "Down"));
                                break;
                            }
                        }
                        else
                        {
                            try
                            {
                                aId[0] = _mdb.GetParam("LastResDisplay");
                                // Without a saved value, or if reading it fails, the calendar form
                                // frmReservations is used.
                                if (aId[0] == null) aId[0] = "frmReservations";
                            }
                            catch
                            {
                                aId[0] = "frmReservations";
                            }
                        }
                    } break;

                // Toggles between wide and narrow and saves the choice in LastToolBarWidth.
                case "btNarrow":
                    {
                        if (_eToolBarWidth == eToolBarWidth_t.WIDE)
                        {
                            SetToolBarWidth(eToolBarWidth_t.NARROW);
                            _mdb.SetParam("LastToolBarWidth", "Narrow");
                        }
                        else
                        {
                            SetToolBarWidth(eToolBarWidth_t.WIDE);
                            _mdb.SetParam("LastToolBarWidth", "Wide");
                        }
                        // Returns here, so no access check runs, no form opens, and sPrevSId stays
                        // unchanged.
                        return;
                    }


                case "frmReservations":
                case "frmOccupancy":
                case "DayUseBoard": 
                case "Reception":                   
                    {
                        // Stores the whole sId as LastResDisplay; a later btGroupReservations
                        // click on a narrow toolbar reopens this display.
                        _mdb.SetParam("LastResDisplay", sId); 
                    }break;

                case "btFontSize":
                    {
                        // Needs a size after the semicolon; without one aId[1] is out of range and
                        // the exception is not caught here. The main toolbar is rebuilt so the new
                        // size shows.
                        ChangeFontSize(Convert.ToInt32(aId[1]));
                        LoadMainToolBar();
                    } 
                    break;

                // Both sId and aId[0] are rewritten because later steps test sId as well as
                // aId[0].
                case "Logo":
                    sId = "frmOpeningPage";
                    aId[0] = "frmOpeningPage";
                    break;
            }

            // Only frmStatistics is restricted: it needs eAdmin or higher, or exactly eManager.
            // The other listed ids, and any unlisted id, pass.
            bool bAccessPassed = true;
            switch (aId[0])
            {
                case "frmStatistics":
                    bAccessPassed = _Settings.Token.eUserPermission >= eUserPermission_t.eAdmin ||
                                    _Settings.Token.eUserPermission == eUserPermission_t.eManager; ;                               
                    break;
                case "frmReports":
                case "frmInvoices":
                case "frmCRM":
                case "frmReservations":
                case "Help":
                case "ContactUs":
                case "Reception":
                case "PlanningBoard":
                case "Marketing":
                case "Restaurant":
                case "Inquiries":
                    break;
            }

            if (!bAccessPassed)
            {
                EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            Form fActive = null;
            try { fActive = ActiveMdiChild; }
            catch (Exception ex) { CLogger.LogErr("Form1.btClick.fActive", ex); }

            // Reuses an already open child form with this id instead of creating a second one.
            Form frm = IsFormOpen(aId[0]);
            if (frm != null)
            {
                // The flags on the previous and the target form are set before Activate and
                // cleared afterwards, in reverse order.
                SetFalseAtarm(sPrevSId);
                SetFalseAtarm(aId[0]);

                frm.Activate();
        
                UnSetFalseAtarm(aId[0]);
                UnSetFalseAtarm(sPrevSId);

                frm.WindowState = FormWindowState.Maximized;
                switch (aId[0])
                {
                    case "Reception": ((Reception)frm).RefreshLists(); break;
                    case "Restaurant": ((EZResMgr.Forms.Restaurant)frm).RefreshLists(); break;
                    case "frmCRM": ((frmCRM)frm).RefreshLists(true); break;
                    case "frmStatistics": ((frmStatistics)frm).RefreshDisplay(); break;
                    case "CashRegister":
                        ((EZResMgr.Forms.CashRegister)frm).MyActivate();
                        break;
                    // The opening page is closed and rebuilt rather than reused, so it always
                    // starts fresh and maximized.
                    case "frmOpeningPage":
                        frm.Close();
                        frmOpeningPage fop = new frmOpeningPage(_Settings, _mdb);
                        fop.MdiParent = this;
                        fop.Show();
                        fop.WindowState = FormWindowState.Maximized;
                        break;
                }
            }
            else
            {
                // Only the previous form is flagged here, because the target does not exist yet.
                SetFalseAtarm(sPrevSId);

                switch (aId[0])
                {
                    case "Reception":
                        frm = new Reception(_Settings);
                        frm.Text = _mdb.Translate("Reception", _Settings.Token.eLang);
                        break;
                    case "Restaurant":
                        frm = new EZResMgr.Forms.Restaurant(_Settings.Token, _Settings.mdb, _Settings.Token.iItemId);
                        frm.Text = _mdb.Translate("Restaurant", _Settings.Token.eLang);
                        frm.Name = "Restaurant";
                        break;
                    case "frmReservations":
                        frm = new frmReservations(_Settings);
                        frm.Text = _mdb.Translate("Calendar", _Settings.Token.eLang);
                        break;
                    case "frmOccupation":
                    case "frmOccupancy":
                   
                        // Takes the fifth '~'-separated query of the "Misc" group and fills in the
                        // head office flag (as 1 or 0) and the item id. If that query returns any
                        // rows, message 72 is shown and SIRoomsNames is opened instead; frm stays
                        // null, so no occupancy board is shown.
                        string sQry = _mdb.SQLQuery("Misc");
                        string[] aQry = sQry.Split(Convert.ToChar("~"));
                        sQry = aQry[4];
                        sQry = sQry.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                        sQry = sQry.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                        DataSet ds1 = _mdb.ds(sQry);
                        
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(72, _Settings.Token.eLang) , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            COpenForms.OpenFrm(this, _Settings, "SIRoomsNames");
                            break;
                        }
                                        
                        
                        frm = new CalendarRooms(_Settings, eRoomCalMode_t.eOcp);
                        frm.Text = _mdb.Translate("board", _Settings.Token.eLang);
                        frm.Name = "frmOccupancy";
                        break;                    

                    case "frmCRM":
                        frm = new frmCRM(_Settings); break;
                    case "frmStatistics":
                        frm = new frmStatistics(_Settings);
                        ((frmStatistics)frm).RefreshDisplay();
                        frm.Text = _mdb.Translate("Statistics", _Settings.Token.eLang);
                        break;
                    case "frmInvoices":
                        frm = new EZInvoice.frmInvoiceBooks(_Settings.Token, _mdb);
                        frm.Name = "frmInvoices";
                        break;
                    case "frmReports":
                        frm = new frmReports(_Settings);                       
                        frm.Text = _mdb.Translate("Reports", _Settings.Token.eLang);
                        break;
                    case "ActivitiesBoard":
                        frm = new ActivitiesBoard(_Settings, _mdb, this);
                        frm.Text = _mdb.Translate("activities", _Settings.Token.eLang);
                        frm.Name = "ActivitiesBoard";
                        break;
                    case "AttractionsBoard":
                        frm = new AttractionsBoard(_Settings, _Settings.Token , _mdb);
                        frm.Text = _mdb.Translate("Attractions", _Settings.Token.eLang);
                        frm.Name = "AttractionsBoard";
                        break;
                    case "DayUseBoard":
                        frm = new DayUseBoard(_Settings, _mdb);
                        frm.Text = _mdb.Translate("DayUse", _Settings.Token.eLang);
                        frm.Name = "DayUseBoard";
                        break;
                    // Help and ContactUs leave frm null; ContactUs runs as a modal dialog and
                    // returns here only after it closes.
                    case "Help":
                        helpToolStripMenuItem_Click(this, new EventArgs());
                        break;

                    case "ContactUs":
                        var fCntctUs = new frmConnectUs(_Settings);
                        fCntctUs.ShowDialog();
                        break;
                    case "PlanningBoard":
                        frm = new Forms.PlanningBoard(_Settings.Token, _mdb);
                        break;
                    case "Marketing":
                        // The Marketing item id is iCallCntrItemId for a foreign item and
                        // iParentItemId otherwise; Inquiries below chooses its id the same way.
                        frm = new EZResMgr.Forms.Marketing(_Settings.Token,
                                                     _mdb,
                                                     _Settings.Token.Item.bForeignItem ? _Settings.Token.Item.iCallCntrItemId : _Settings.Token.Item.iParentItemId);
                        break;
                    
                    case "CashRegister":
                        frm = new EZResMgr.Forms.CashRegister(_Settings.Token,
                                                        _Settings.Token.iItemId,
                                                        _mdb, 
                                                        EZResMgr.Forms.eCashRegisterForm_t.eSingleOpInitial);
                        // iCashRegistr_TopLevelDept is applied only when it parses to a positive
                        // Int16. A missing, invalid or non-positive value leaves the register's
                        // own setting alone.
                        short iTopLevelDept = -1;
                        try {iTopLevelDept = Convert.ToInt16(_mdb.GetParam("iCashRegistr_TopLevelDept"));} catch {}

                        if (iTopLevelDept <= 0) break;
                        ((EZResMgr.Forms.CashRegister)frm).iTopLevelDept = iTopLevelDept;
                        break;
                    case "ActvAirPortBoard":
                        frm = new Forms.ActvAirPortBoard(_Settings.Token, _mdb);
                        break;
                    case "Inquiries":
                        {
                            // Inquiries opens only when the parent item's licence has the
                            // eInquiries bit; otherwise frm stays null and nothing is shown.
                            if ((_Token.GetItem(_Token.iParentItemId).iLicenseType & (int)eLicenseSet.eInquiries) > 0)
                                frm = new EZResMgr.Forms.Inquiries(_mdb, _Settings.Token, _Settings.Token.Item.bForeignItem ? _Settings.Token.Item.iCallCntrItemId : _Settings.Token.Item.iParentItemId);

                        } break;
                }

                if (frm != null)
                {
                    bool bCashRegSaparateWindow = false;
                    // The parameter must equal true.ToString(), which is "True"; the comparison is
                    // case-sensitive. When set, the cash register gets no MDI parent and opens in
                    // its own window.
                    if (sId == "CashRegister") bCashRegSaparateWindow = _mdb.GetParam("bCashRegSaparateWindow") == true.ToString();

                    if (!bCashRegSaparateWindow)
                        frm.MdiParent = this;

                    // bFalseAlarm is held true on statistics and cash register forms while they
                    // are shown and maximized, then cleared. The test uses sId, not aId[0].
                    if (sId == "frmStatistics") ((frmStatistics)frm).bFalseAlarm = true;
                    else if (sId == "CashRegister") ((EZResMgr.Forms.CashRegister)frm).bFalseAlarm = true;

                    frm.Show();
                    frm.WindowState = FormWindowState.Maximized;

                    if (sId == "frmStatistics") ((frmStatistics)frm).bFalseAlarm = false;
                    else if (sId == "CashRegister") ((EZResMgr.Forms.CashRegister)frm).bFalseAlarm = false;
                }

                UnSetFalseAtarm(sPrevSId);
            }

            // When no form was opened, as with Help, ContactUs or a refused Inquiries, frm is
            // null; the resulting exception is caught and H1 becomes empty.
            try { H1 = frm.Text == null ? "" : frm.Text; }
            catch { H1 = ""; }

            // Stored so the next call can flag this form while another one is brought forward.
            sPrevSId = aId[0];
        }

        /// <summary>
        /// Sets bFalseAlarm on the open form for frmReservations, frmCRM, Reception or
        /// frmStatistics. Other ids, and ids with no open form, are ignored. The cast needs the
        /// open form to be of the matching type.
        /// </summary>
        private void SetFalseAtarm(string sId)
        {
            Form fOpen = IsFormOpen(sId);
            if (fOpen != null) 
            {
                switch (sId)
                {
                    case "frmReservations":
                        ((frmReservations)fOpen).bFalseAlarm = true;
                        break;
                    case "frmCRM":
                        ((frmCRM)fOpen).bFalseAlarm = true;
                        break;
                    case "Reception":
                        ((Reception)fOpen).bFalseAlarm = true;
                        break;
                    case "frmStatistics":
                        ((frmStatistics)fOpen).bFalseAlarm = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the flag for frmReservations, frmCRM and frmStatistics. "Reception" has no case
        /// here, so a flag set on it by SetFalseAtarm is left as it is.
        /// </summary>
        private void UnSetFalseAtarm(string sId)
        {
            Form fOpen = IsFormOpen(sId);
            if (fOpen != null)
            {
                switch (sId)
                {
                    case "frmReservations":
                        ((frmReservations)fOpen).bFalseAlarm = false;
                        break;
                    case "frmCRM":
                        ((frmCRM)fOpen).bFalseAlarm = false;
                        break;
                    case "frmStatistics":
                        ((frmStatistics)fOpen).bFalseAlarm = false;
                        break;
                }
            }
        }


        /// <summary>
        /// Each thread-safe method in this file follows this pattern: off the UI thread it calls
        /// itself again through Invoke and swallows any exception from Invoke, otherwise it does
        /// the work directly.
        /// </summary>
        public void Refresh_ThreadSafe()
        {
            if (this.InvokeRequired)
            {
                Refresh_ThreadSafeCallback _delg = new Refresh_ThreadSafeCallback(this.Refresh_ThreadSafe);
                try { this.Invoke(_delg); }
                catch { }
            }
            else this.Refresh();

        }

        public void TranslateMenu_ThreadSafe()
        {
            if (this.InvokeRequired)
            {
                TranslateMenuCallback _delg = new TranslateMenuCallback(this.TranslateMenu_ThreadSafe);
                try { this.Invoke(_delg); }
                catch { }
            }
            else this.Translate();
        }

        /// <summary>
        /// Checks InvokeRequired on progressBar1 rather than on the form.
        /// </summary>
        public void DisplayConnectToServer(Boolean bShow, Boolean bError)
        {
            if (this.progressBar1.InvokeRequired)
            {
                DisplayConnectToServerCallback d = new DisplayConnectToServerCallback(this.DisplayConnectToServer);
                try { this.Invoke(d, new object[] { bShow, bError }); }
                catch { }
            }
            else
            {
                // The bar value is a rolling counter that moves one step per call and wraps to 0
                // once it passes Maximum. With Maximum 10, repeated shows give 1 through 10, then
                // 0, then 1. A hide resets the count, so the next show starts at 1.
                if (!bShow) _iProgressBarValue = 0;
                _iProgressBarValue++;
                if (_iProgressBarValue > progressBar1.Maximum) _iProgressBarValue = 0;
                progressBar1.Value = _iProgressBarValue;
                progressBar1.Visible = bShow;
                // While showing, the status text is message 50, and it is emptied on hide. An
                // error always shows NoConnection, whatever bShow is.
                if (!bError) 
                    toolStripStatusLabel1.Text = bShow ? _mdb.Msg(50, _Settings.Token.eLang) : "";
                else 
                    toolStripStatusLabel1.Text = _mdb.Translate("NoConnection", _Settings.Token.eLang);
            }
        }

        /// <summary>
        /// Unlike the void helpers above, this method returns right after Invoke so the switch
        /// never runs on the calling thread.
        /// </summary>
        public void DisplayReminder(CScheduler.eRemindType RemindType)
        {
            if (this.InvokeRequired)
            {
                DisplayReminderCallback d = new DisplayReminderCallback(this.DisplayReminder);
                try { this.Invoke(d, new object[] { RemindType }); }
                catch { }
                return;
            }


            switch (RemindType)
            {
                case CScheduler.eRemindType.SysTblRepl:
                    if (EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(10, _Settings.Token.eLang), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                   {
                       replicateToolStripMenuItem_Click(this, new EventArgs());
                       // After replication the reminder time is stored as today at 08:00, built by
                       // parsing a date string with the current culture.
                       DateTime dt1 = Convert.ToDateTime(dt.Now().ToShortDateString() + " 08:00");
                       _mdb.SetParam("dtLastSysTblReplReminder", dt1);

                   }
                   else
                   {                    
                       // On Cancel the stored time is moved back by the interval less one day.
                       // With SysTblReplInterval_Days = 7 it becomes six days ago at 08:00, one
                       // day short of a full interval. A missing or non-numeric parameter throws
                       // from Convert.ToInt32.
                       int iDay = Convert.ToInt32(_mdb.GetParam("SysTblReplInterval_Days"));
                       DateTime dt2 = dt.Now().AddDays(-1*iDay + 1);
                       dt2 = Convert.ToDateTime(dt2.ToShortDateString() + " 08:00");
                       _mdb.SetParam("dtLastSysTblReplReminder", dt2);
                   } break;

                case CScheduler.eRemindType.SendMails:
                    if (EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(11, _Settings.Token.eLang), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        bool bContinue = true;

                        // When greeting flags are set, a second question (message 52) is asked,
                        // and Cancel there stops the mailing. Only OK on both questions builds the
                        // list and sets bSendGreetingMails.
                        if (_mdb.IsSomeGreetingFlagsOf() &&
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(52, _Settings.Token.eLang), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                        {
                            bContinue = false;
                        }

                        if (!bContinue)
                            break;
                        
                        CGreetings aGreetings = new CGreetings(null, _mdb, _Settings);
                        aGreetings.CreateMailingList(_Settings.Token.bHeadOfficeStation, _Settings.Token.iItemId);
                        _Settings.bSendGreetingMails = true;          
                        
                    } break;

                case CScheduler.eRemindType.SysMessages:
                    {
                        // Shows system messages one at a time, starting from 0. Each pass feeds
                        // the shown id back into MinSysMessagesId, and the loop ends only when
                        // that call returns zero or less.
                        int iSysMsgId = _mdb.MinSysMessagesId(0);
                        while (iSysMsgId > 0)
                        {
                            var f = new EZMiscForms.frmSimpleMsg(_Settings.Token, _mdb.SysMsg(iSysMsgId), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            f.sChkBoxText = _Settings.mdb.Msg(65, _Settings.Token.eLang);
                            f.ShowDialog();
                            // On OK, a checked box marks the message read and an unchecked box
                            // only records when it was last shown. Closing any other way records
                            // neither.
                            if (f.DialogResult == DialogResult.OK)
                            {
                                if (f.bChecked)
                                    _mdb.SetSysMsgRead(iSysMsgId);
                                else
                                    _mdb.SetSysMsg_dtLastShow(iSysMsgId);
                            }

                            iSysMsgId = _mdb.MinSysMessagesId(iSysMsgId);
                        }
                    }break;
            }

        }

        public void DisplayMsg(string sMsg, MessageBoxButtons a_MessageBoxButtons, MessageBoxIcon a_MessageBoxIcon)
        {
            if (this.InvokeRequired)
            {
                DisplayMsgCallback d = new DisplayMsgCallback(this.DisplayMsg);
                try { this.Invoke(d, new object[] { sMsg, a_MessageBoxButtons, a_MessageBoxIcon }); }
                catch { }
                return;
            }

            EZMiscForms.CMsg.Show(_Settings.Token, sMsg, a_MessageBoxButtons, a_MessageBoxIcon);
        }

        /// <summary>
        /// After the message is closed, the station is marked as clicked and its suspended flag is
        /// cleared.
        /// </summary>
        public void DisplaySuspendMsg(string sMsg) 
        {
            if (this.InvokeRequired)
            {
                DisplaySuspendMsgCallback d = new DisplaySuspendMsgCallback(this.DisplaySuspendMsg);
                try { this.Invoke(d, new object[] { sMsg }); }
                catch { }
                return;
            }

            EZMiscForms.CMsg.Show(_Settings.Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            _Settings.Token.MarkSystemClicked();
            _Settings.Token.bStationIsSuspended = false;
        }

        public void Display_lblRelpStop()
        {
            if (this.InvokeRequired)
            {
                Display_lblRelpStopCallback d = new Display_lblRelpStopCallback(this.Display_lblRelpStop);
                try { this.Invoke(d); }
                catch { }
            }
            else
            {
                // The replication-stop label shows while replication is suspended or a cash
                // register or restaurant is open. The sleep label shows only when suspension is
                // needed and the airport board is not open. A shown label is brought to the front.
                lblRelpStop.Visible = _Token.bSuspendRepl || _Token.bCashRegOpen || _Token.bRestaurantOpen;
                if (lblRelpStop.Visible) lblRelpStop.BringToFront();

                lblStationSleep.Visible = _Token.bNeedSuspendStation && !_Token.bAirPortBoardOpen;
                if (lblStationSleep.Visible) lblStationSleep.BringToFront();
            }
        }

        public void BlinkStaff(bool bLastState)
        {
            if (this.InvokeRequired)
            {
                BlinkStaff_Callback d = new BlinkStaff_Callback(this.BlinkStaff);
                try { this.Invoke(d, new object[] { bLastState }); }
                catch { }
            }
            else
            {
                // Each call swaps the button between its normal look and a black background with
                // the second image; passing true forces the normal look. The images are read from
                // disk under sImagesDir on every call.
                if (btContactUs.BackColor == System.Drawing.Color.Black || bLastState)
                {
                    btContactUs.BackColor = System.Drawing.Color.Transparent;
                    btContactUs.Image = System.Drawing.Image.FromFile(_Token.sImagesDir + "Staff/ContactUs.png");
                }
                else
                {
                    btContactUs.BackColor = System.Drawing.Color.Black;
                    btContactUs.Image = System.Drawing.Image.FromFile(_Token.sImagesDir + "Staff/ContactUs_2.png");
                }

                // The balloon tooltip is created and shown for 5 seconds only on the first call,
                // since the field then stays set.
                if (_ttContactUs == null)
                {
                    _ttContactUs = new ToolTip();
                    _ttContactUs.IsBalloon = true;
                    _ttContactUs.Show(_Token.Dictionary.Translate("ContactUs"), btContactUs, 5000);
                }

                this.Refresh();

            }
        }

        public void Display_SchedularLoop(DateTime dtNextRepl_LocalTime)
        {
            if (this.InvokeRequired)
            {
                Display_SchedularLoop_Callback d = new Display_SchedularLoop_Callback(this.Display_SchedularLoop);
                try { this.Invoke(d, new object[] { dtNextRepl_LocalTime }); }
                catch { }
            }
            else
            {
                lblSchedLoop.Visible = !lblSchedLoop.Visible;
                Form frmActAir = null;
                try { frmActAir = _Settings.Token.Forms.IsFormOpen("ActvAirPortBoard"); }
                catch { }

                // The countdown label is visible only while the ActvAirPortBoard form is open; if
                // that lookup fails, the label is hidden.
                lblSchedLoop.Visible = frmActAir != null;
                if (lblSchedLoop.Visible)
                {
                    lblSchedLoop.BackColor = Color.Transparent;
                    lblSchedLoop.TextAlign = ContentAlignment.MiddleCenter;

                    // Seconds until the next replication, built from only the Minutes and Seconds
                    // parts of the difference. For example, 2 min 30 s ahead gives 150, and 1 h 2
                    // min 5 s ahead gives 125.
                    int iSec = (dtNextRepl_LocalTime - DateTime.Now).Minutes * 60 + (dtNextRepl_LocalTime - DateTime.Now).Seconds;

                    lblSchedLoop.Text = Math.Abs(iSec).ToString();
                    lblSchedLoop.Width = 26;
                    // Below -5 it shows STOP in pink; from -5 to 0 it shows an empty green box;
                    // above 0 it shows the count in yellow, for example 150.
                    if (iSec < -5)
                    {
                        lblSchedLoop.Text = "STOP";
                        lblSchedLoop.ForeColor = Color.Pink;
                    }
                    else if (iSec <= 0)
                    {
                        lblSchedLoop.Text = "";
                        lblSchedLoop.BackColor = Color.Green;
                    }
                    else
                    {
                        lblSchedLoop.Text = iSec.ToString();
                        lblSchedLoop.ForeColor = Color.Yellow;
                    }


                    Refresh_ThreadSafe();
                    lblSchedLoop.BringToFront();
                }
            }
        }

        public void DisplayJumpingNotice(short iItemId, int iNoticeId, string sMsg, int iOrderId, eOrderLineType_t eOrderType, int iClientId)
        {
            if (this.InvokeRequired)
            {
                DisplayJumpingNoticeCallback d = new DisplayJumpingNoticeCallback(this.DisplayJumpingNotice);
                try { this.Invoke(d, new object[] { iItemId, iNoticeId, sMsg, iOrderId, eOrderType, iClientId }); }
                catch { }
            }
            else
            {
                EZMiscForms.CMsg.ShowJumpingNotice(_Settings.Token, iItemId, iNoticeId, sMsg, MessageBoxIcon.Exclamation, iOrderId, eOrderType, iClientId);
            }

        }

        public void DisplayProgressMsg(string sMessage, string sSubMessage, string sSubMessage2)
        {
            if (this.InvokeRequired)
            {
                DisplayProgressMsgCallback d = new DisplayProgressMsgCallback(this.DisplayProgressMsg);
                try { this.Invoke(d, new object[] { sMessage, sSubMessage, sSubMessage2 }); }
                catch { }
            }
            else
            {
                // All three texts empty closes the window and clears the field, which is the only
                // way to end it. The arguments must not be null because their Length is read.
                if (sMessage.Length == 0 && sSubMessage.Length == 0 && sSubMessage2.Length == 0)
                {
                    _fMsg?.Close();
                    _fMsg = null;
                    return;
                }

                if (_fMsg == null)
                {
                    // The first call creates the window with the message and sub-message;
                    // sSubMessage2 is applied only on later calls.
                    _fMsg = new EZMiscForms.frmSimpleMsg(sMessage, _Settings.Token.eLang);
                    _fMsg.sSubMessage = sSubMessage;
                    _fMsg.Show();
                }
                else
                {
                    // On updates, an empty message or sub-message keeps the old text, but
                    // sSubMessage2 is always overwritten, even with an empty string.
                    if (sMessage.Length > 0) _fMsg.sMessage = sMessage;
                    if (sSubMessage.Length > 0) _fMsg.sSubMessage = sSubMessage;
                    _fMsg.sSubMessage2 = sSubMessage2;
                    _fMsg.Refresh();                
                }
            }
        }

        public void DisplaySimpleProgressMsg(string sMessage, bool bStep)
        {
            if (this.InvokeRequired)
            {
                DisplaySimpleProgressMsgCallback d = new DisplaySimpleProgressMsgCallback(this.DisplaySimpleProgressMsg);
                try { this.Invoke(d, new object[] { sMessage, bStep }); }
                catch { }
            }
            else
            {
                // An empty message with no step closes the window. An empty message with a step
                // advances the bar and keeps the old text.
                if (sMessage.Length == 0 && !bStep)
                {
                    if (_fProgMsg != null) _fProgMsg.Close();
                    _fProgMsg = null;
                    return;
                }
                
                if (_fProgMsg == null)
                {
                    // Creating the window does not step; only later calls advance it.
                    _fProgMsg = new frmSimpleProgressMsg(sMessage, _Settings);
                    _fProgMsg.Show();
                }
                else
                {
                    if (sMessage.Length > 0) _fProgMsg.sMessage = sMessage;
                    _fProgMsg.Step();
                    _fProgMsg.Refresh();
                }
            }
        }

        public void DisplaySendMailMonitor(string sMessage, string sSubMessage, string sSubMessage2, eMailType_t eMailType)
        {
            if (this.InvokeRequired)
            {
                DisplaySendMailMonitorCallback d = new DisplaySendMailMonitorCallback(this.DisplaySendMailMonitor);
                try { this.Invoke(d, new object[] { sMessage, sSubMessage, sSubMessage2, eMailType }); }
                catch { }
            }
            else
            {
                // All three texts empty closes the monitor; otherwise the first call creates it as
                // a minimizable window that is not topmost.
                if (sMessage.Length == 0 && sSubMessage.Length == 0 && sSubMessage2.Length == 0)
                {
                    if (_fSendMailMonitor != null) _fSendMailMonitor.Close();
                    _fSendMailMonitor = null;
                    return;
                }

                if (_fSendMailMonitor == null)
                {
                    _fSendMailMonitor = new frmSendGreetingsMonitor(_Settings, sMessage);
                    _fSendMailMonitor.sSubMessage = sSubMessage;
                    _fSendMailMonitor.TopMost = false;
                    _fSendMailMonitor.MinimizeBox = true;
                    _fSendMailMonitor.Show();
                }
                else
                {
                    // On updates, empty texts keep the old ones. An open CRM form also refreshes
                    // its greetings for the given mail type, which does not happen on the first,
                    // creating call.
                    if (sMessage.Length > 0) _fSendMailMonitor.sMessage = sMessage;
                    if (sSubMessage.Length > 0) _fSendMailMonitor.sSubMessage = sSubMessage;
                    if (sSubMessage2.Length > 0) _fSendMailMonitor.sSubMessage2 = sSubMessage2;
                    _fSendMailMonitor.Refresh();
                    Form fCRM = IsFormOpen("frmCRM");
                    if(fCRM != null) ((frmCRM)fCRM).RefreshGreetings(eMailType);
                }
            }
        }

    }//class Form1

}//namespace
