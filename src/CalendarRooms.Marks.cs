/*
 * Reacts to dropdown changes in the form's embedded browser pages, closes the form, and marks
 * calendar cells for day use, waiting lists, quotations and filter dates. ddl_Change picks its
 * action from the text before the first underscore of an element id. A room status change reads
 * the selected reservation from attributes on the divResButtons element and writes the status for
 * that line or for every matching line of the order. It copies the new status into _InMemoryList
 * and then redraws through LoadCal. MarkDayUse and MarkWaitingList fill the per-day info of the
 * rooms in _RoomCal.Rooms, indexed by days from dtStart, and read their rows from _InMemoryList
 * when it exists or from SQL otherwise. SetCellStyle edits inline style strings and stores the
 * chosen style code in an eStyle attribute, which GetCellStyle reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace MidaLia
{
    public partial class CalendarRooms : Form
    {
        /// <summary>
        /// sId is split on '_', and the first part selects the action; for example
        /// "ddlCleanType_12" gives ["ddlCleanType","12"], and only the clean-type branch reads the
        /// second part as a room id. An id whose prefix matches no case returns without doing
        /// anything.
        /// </summary>
        public void ddl_Change(string sId)
        {
            Int16 iItemId=0;
            // Holds the raw value of the room status dropdown.
            string sBookmark = "";
            bool bStatus = false;
            string[] sa = sId.Split(Convert.ToChar("_"));
            switch (sa[0])
            {
                default:     
                    return;
                // A room group or sub item change only redraws the calendar.
                case "ddlRoomsGroup":
                    LoadCal(false,false);
                    return;
                case "ddlSubItemId":
                    LoadCal(false,false);
                    return;
                case "ddliRoomStatus":
                    // Read-only users are stopped before any element is read or any status is
                    // written.
                    if (_Settings.Token.eUserPermission == EZCommon.eUserPermission_t.ReadOnly)
                    {
                        EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    // The new status comes from the dropdown value; Convert.ToInt16 is not inside
                    // a try here, so a value that isn't numeric throws out of ddl_Change.
                    sBookmark = webBrowser2.Document.GetElementById("ddliRoomStatus").GetAttribute("value");
                    Int16 iNewRoomStatus = Convert.ToInt16(sBookmark);
                    // Hides the reservation button panel by swapping every "block" substring in
                    // its inline style for "none".
                    HtmlElement el_divReadButtons = webBrowser2.Document.GetElementById("divResButtons");
                    el_divReadButtons.Style = el_divReadButtons.Style.Replace("block", "none");
                    int iOrderId = 0;
                    int iLineId = 0;
                    Int16 iResLineId = 0;
                    Int16 iRoomStatus = 0;
                    DateTime dtNow = EZCommon.dt.Now();

                    // The button panel carries the selected reservation's context as attributes;
                    // each parse below keeps the program running when an attribute is missing or
                    // not numeric, falling back to a default.
                    try { iItemId = Convert.ToInt16(el_divReadButtons.GetAttribute("iItemId")); }
                    catch { iItemId = 0; }

                    try { Convert.ToInt32(el_divReadButtons.GetAttribute("iSubItemId")); }
                    catch { }

                    try { iOrderId = Convert.ToInt32(el_divReadButtons.GetAttribute("iOrderId")); }
                    catch { iOrderId = 0; }

                    try { Convert.ToDateTime(el_divReadButtons.GetAttribute("dtDate")); }
                    catch { }

                    try { Convert.ToInt16(el_divReadButtons.GetAttribute("iRoomId")); }
                    catch { }

                    // Unlike the other fields, a missing line id falls back to -1, not 0.
                    try { iResLineId = Convert.ToInt16(el_divReadButtons.GetAttribute("iResLineId")); }
                    catch { iResLineId = -1; }

                    try { 
                        bool bPaid = (el_divReadButtons.GetAttribute("bPaid") == "1"); 
                    }
                    catch { }

                    // The line's current status; 0 when the attribute is absent, so any nonzero
                    // new status counts as a change.
                    try { iRoomStatus = Convert.ToInt16(el_divReadButtons.GetAttribute("iRoomStatus")); }
                    catch { iRoomStatus = 0; }

                    try { iLineId = Convert.ToInt32(el_divReadButtons.GetAttribute("iReservationsLineId")); }
                    catch { iLineId = 0; }

                    // When the chosen status equals the current one, nothing is written and only
                    // the redraw at the end runs.
                    if (iRoomStatus != iNewRoomStatus)
                    {
                        iRoomStatus = iNewRoomStatus;

                        bool bYesToAll = false;
                        // Counts the active room lines of the same order whose status differs from
                        // the new one. The prompt appears only when more than one exists. For
                        // example, an order with three lines all in status 2, set to 3, gives a
                        // count of 3 and prompts; a single-line order gives 1 and updates
                        // silently.
                        string sql = "select count(*) from Reservations where iItemId = " + iItemId.ToString() + " and iOrderId = " + iOrderId.ToString() + " and iLineType = 0 and iStatus = 1 and iLineStatus = 1 and iRoomStatus <>" + iRoomStatus.ToString();
                        if (Convert.ToInt32(_mdb.ExecuteScaler(sql)) > 1)
                        {
                            // A result of 0 leaves the method before the redraw, so nothing is
                            // changed. A result of 2 applies the status to all lines. Any other
                            // result updates only the selected line.
                            switch (EZMiscForms.CMsg.ShowOptions(this, _Token, _mdb.Msg(142, _Token.eLang), _mdb.Msg(1973, _Token.eLang)))
                            {
                                case 0:
                                    return;
                                case 2:
                                    bYesToAll = true;
                                    break;
                            }
                        }

                        if (!bYesToAll)
                        {
                            // Single-line path: the status is written for the selected line only,
                            // and a failure shows the message for the returned error code.
                            EZCommon.GeneralResponse ger = EZResMgr.CData.SetRoomStatus(_Settings.Token, _mdb, _Service, iItemId, EZCommon.eOrderLineType_t.Reservation, iOrderId, iResLineId,iLineId, iRoomStatus);
                            bStatus = ger.bStatus;
                            if (!ger.bStatus)
                                EZMiscForms.CMsg.Show(_Token, _mdb.Msg(ger.iErr, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Error);

                            // Keeps the cached line, found by item and line id, in step with the
                            // database; a line missing from the cache is skipped.
                            if (bStatus && _InMemoryList != null)
                            {
                                EZResMgr.MyClasses.CCalendarRooms_InMemoryList_Line l_lInMemroy = _InMemoryList.GetLine(iItemId, iLineId);
                                if (l_lInMemroy != null)
                                    l_lInMemroy.iRoomStatus = iRoomStatus;
                            }
                        }
                        else
                        {
                            // Selects the same rows the count query counted, now with their ids,
                            // so every line still holding another status is updated.
                            sql = "select iResLineId, iLineId from Reservations where iItemId = " + iItemId.ToString() + " and iOrderId = " + iOrderId.ToString() + " and iLineType = 0 and iStatus = 1 and iLineStatus = 1 and iRoomStatus <>" + iRoomStatus.ToString();
                            DataSet l_ds = (DataSet)_mdb.ds(sql);
                            bStatus = true;
                            // The loop stops at the first failed update; lines updated before it
                            // keep the new status, and this path shows no error message.
                            for (int i = 0; bStatus && (i < l_ds.Tables[0].Rows.Count); i++)
                            {
                                bStatus = EZResMgr.CData.SetRoomStatus(_Settings.Token, _mdb, _Service, iItemId, EZCommon.eOrderLineType_t.Reservation, iOrderId, Convert.ToInt16(l_ds.Tables[0].Rows[i]["iResLineId"]), Convert.ToInt32(l_ds.Tables[0].Rows[i]["iLineId"]), iRoomStatus).bStatus;
                                if (bStatus && _InMemoryList != null)
                                {
                                    int i_el_iLineId = Convert.ToInt32(l_ds.Tables[0].Rows[i]["iLineId"]);
                                    EZResMgr.MyClasses.CCalendarRooms_InMemoryList_Line l_lInMemroy = _InMemoryList.GetLine(iItemId, i_el_iLineId);
                                    if (l_lInMemroy != null)
                                        l_lInMemroy.iRoomStatus = iRoomStatus;
                                }
                            }

                            // -1 records that all lines were updated; the GuestRegCard payload
                            // below sends -1 in its third field in that case.
                            iResLineId = -1;
                        }


                        if (bStatus)
                        {
                            if (iRoomStatus == (int)EZCommon.eRoomStatus_t.CheckedOut_Incomplete && iLineId > 0)
                            {
                                this.Cursor = Cursors.WaitCursor;
                                _Token.GeneralEvent.RaiseEvent("GuestRegCard", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + (iResLineId == -1 ? -1 : iLineId).ToString() + ";" + iLineId.ToString());
                                this.Cursor = Cursors.Default;
                            }

                            // Runs after any successful update, single or bulk.
                            MidaLia.MyClasses.CMisc.ShowMsg_After_StatusChanged(_Settings.Token, _mdb, iItemId, iOrderId, EZCommon.eOrderLineType_t.Reservation, iRoomStatus);
                        }
                    }

                    // The calendar is redrawn whether or not the status changed or the update
                    // succeeded.
                    LoadCal(false, false);
                    return;
                case "ddlCleanType":
                    if (_Settings.Token.eUserPermission == EZCommon.eUserPermission_t.ReadOnly)
                    {
                        EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    Int16 iiRoomId = 0;
                    // The room id is the id suffix; an id with no underscore has no sa[1] and
                    // throws IndexOutOfRangeException.
                    iiRoomId = Convert.ToInt16(sa[1]);

                    HtmlElement el_chkActiveClean = webBrowser2.Document.GetElementById("chkActiveClean_" + iiRoomId.ToString());

                    HtmlElement el_ddlCleanType = webBrowser2.Document.GetElementById("ddlCleanType_" + iiRoomId.ToString());
                    // The clean type is the dropdown's numeric value.
                    Int16 iCleanType = Convert.ToInt16(el_ddlCleanType.GetAttribute("value"));

                    // Returns 0 unless both the clean type and the room id are positive and a time
                    // row can be read.
                    double dCleanTime = GetCleanTime(iiRoomId, iCleanType);

                    // update form
                    HtmlElement el = webBrowser2.Document.GetElementById("lbldCleanTime_" + iiRoomId.ToString());
                    // A zero time clears the label; any other time shows with two decimals, for
                    // example 1.5 as "1.50". The label text is what Calc_Sum_dCleanType later
                    // parses.
                    if (el != null)
                        el.InnerHtml = (dCleanTime == 0 ? "" : dCleanTime.ToString("N2"));

                    // Marks the form as having unsaved clean edits, which
                    // CalendarRooms_FormClosing checks. The dropdown also gets a "True"
                    // bNeedUpdate attribute for per-room tracking.
                    _bNeedUpdate = true;
                    el = webBrowser2.Document.GetElementById("ddlCleanType_" + iiRoomId.ToString());
                    el.SetAttribute("bNeedUpdate", true.ToString());

                    Calc_Sum_dCleanType();
                    return;
                case "ddlPeriodMode":
                    // The period mode lives on the page in webBrowser1, not the calendar grid in
                    // webBrowser2.
                    string sValue = webBrowser1.Document.GetElementById("ddlPeriodMode").GetAttribute("value");
                    bool bError = false;

                    // Mode "0" is refused for clerks when the parent item's
                    // bClerkCanNotSeeBackwards parameter has the stored text "True".
                    if (sValue == "0")
                    {
                        if (_Settings.Token.eUserPermission == EZCommon.eUserPermission_t.Clerk)
                        {
                            if (_Settings.mdb.GetParam(_Settings.Token.iParentItemId, "bClerkCanNotSeeBackwards") == true.ToString())
                            {
                                bError = true;
                                EZMiscForms.CMsg.Show(_Settings.Token, _Settings.Token.Dictionary.Translate("Access denied"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }

                    // Only an allowed mode is saved as Last_ePeriodMode and applied to
                    // _ePeriodMode; the calendar is redrawn either way.
                    if (!bError)
                    {
                        _mdb.SetParam("Last_ePeriodMode", sValue);
                        _ePeriodMode = (EZCommon.ePeriod_t)Convert.ToInt32(sValue);
                    }
                    LoadCal(false, false);
                    return;
            }
        }
        /// <summary>
        /// When clean edits are pending, asks the user and may run the btUpdate handler. Each
        /// closing step has its own try, so a failure is logged and the remaining steps still run.
        /// </summary>
        private void CalendarRooms_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_bNeedUpdate && EZMiscForms.CMsg.Show(_Settings.Token,_mdb.Msg(129, _Settings.Token.eLang), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    bt_Click("btUpdate");
                }
                catch (Exception err)
                {
                    EZMisc.CLogger.LogErr(string.Format("CalendarRooms_FormClosing btUpdate failed: {0}", err.Message));
                }
            }
            try
            {
                // Writes the window state under "<form name>_WindowState" only when it differs
                // from the stored value.
                if (_mdb.GetParam(this.Name + "_WindowState") != this.WindowState.ToString())
                    _mdb.SetParam(this.Name + "_WindowState", this.WindowState.ToString());
            }
            catch (Exception err)
            {
                EZMisc.CLogger.LogErr(string.Format("CalendarRooms_FormClosing SetParam failed: {0}", err.Message));
            }

            try
            {
                // Takes this form off the token's list of open forms.
                _Settings.Token.Forms.Remove(this);
            }
            catch (Exception err)
            {
                EZMisc.CLogger.LogErr(string.Format("CalendarRooms_FormClosing Remove failed: {0}", err.Message));
            }

            try
            {
                _View.Collect();
            }
            catch (Exception err)
            {
                EZMisc.CLogger.LogErr(string.Format("CalendarRooms_FormClosing Collect failed: {0}", err.Message));
            }
        }
        /// <summary>
        /// Converts the element's position to page coordinates and subtracts the scroll offset. It
        /// returns true if any of the element's four corners lies inside the form's client
        /// rectangle. For example, a cell at page y 900 with a scroll of 800 is tested at y 100.
        /// </summary>
        private bool CellVisible(HtmlElement Html, int ScrollTopOffset)
        {
            int xOffset = getXoffset(Html);
            int yOffset = getYoffset(Html) - ScrollTopOffset;
            if (this.ClientRectangle.Contains(xOffset, yOffset))
                return true;

            if (this.ClientRectangle.Contains(xOffset + Html.ClientRectangle.Width, yOffset))
                return true;

            if (this.ClientRectangle.Contains(xOffset, yOffset + Html.ClientRectangle.Height))
                return true;

            if (this.ClientRectangle.Contains(xOffset + Html.ClientRectangle.Width, yOffset + Html.ClientRectangle.Height))
                return true;

            return false;
        }
        /// <summary>
        /// Builds the element's page x position by adding OffsetRectangle.Left for the element and
        /// for each ancestor up the offsetParent chain. For example, 10 inside a table at 40 inside
        /// a div at 5 gives 55.
        /// </summary>
        private int getXoffset(HtmlElement el)
        {
            int xPos = el.OffsetRectangle.Left;
            HtmlElement tempEl = el.OffsetParent;
            while (tempEl != null)
            {
                xPos += tempEl.OffsetRectangle.Left;
                tempEl = tempEl.OffsetParent;
            }
            return xPos;
        }
        /// <summary>
        /// Same walk as getXoffset, adding OffsetRectangle.Top to get the page y position.
        /// </summary>
        private int getYoffset(HtmlElement el)
        {
            int yPos = el.OffsetRectangle.Top;
            HtmlElement tempEl = el.OffsetParent;
            while (tempEl != null)
            {
                yPos += tempEl.OffsetRectangle.Top;
                tempEl = tempEl.OffsetParent;
            }
            return yPos;
        }
        private void CalendarRooms_Resize(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Returns the first MDI child of the main frame whose Name matches, or null when none
        /// does.
        /// </summary>
        private System.Windows.Forms.Form IsFormOpen(string a_sFormName)
        {
            foreach (System.Windows.Forms.Form frm in _Settings.Frm.MdiChildren)
            {
                if (frm.Name == a_sFormName)
                    return frm;
            }
            return null;
        }
        /// <summary>
        /// Totals the clean-time labels of every room under the current item's sub items and writes
        /// the total with two decimals to lblSumCleanTime. A blank label counts as 0. A missing
        /// label or text that won't parse is skipped by the catch. For example, "1.50" and "2.25"
        /// give "3.75".
        /// </summary>
        private void Calc_Sum_dCleanType()
        {
            HtmlElement el;
            Int16 iRoomId;

            double iSum = 0;
            string sql;

            // The item id is put into the SQL by text replacement, not as a parameter.
            sql = "select iRoomId from tblSIRoomsNames where iSubItemId in (select iSubItemId from SubItems where iItemId = @iItemId)";
            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
            DataSet l_ds = (DataSet)_mdb.ds(sql);
            for (int i = 0; i < l_ds.Tables[0].Rows.Count; i++)
            {
                iRoomId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iRoomId"]);
                el = webBrowser2.Document.GetElementById("lbldCleanTime_" + iRoomId.ToString());
                try
                {
                    iSum += (el.InnerHtml == "" ? 0 : Convert.ToDouble(el.InnerHtml));
                }
                catch { }
            }
            el = webBrowser2.Document.GetElementById("lblSumCleanTime");
            el.InnerHtml = iSum.ToString("N2");
        }
        /// <summary>
        /// Looks up the stored time for a room and clean type under the current item. It returns 0
        /// when either id is not positive or when the lookup result cannot be converted.
        /// </summary>
        private double GetCleanTime(Int16 iRoomId, Int16 iCleanType)
        {
            double dCleanTime = 0;
            if (iCleanType > 0 && iRoomId > 0)
            {
                string sql;
                sql = "select dTime from RoomsCleanTime where iItemId = @iItemId and iRoomId = @iRoomId and iCleanId = @iCleanId";
                sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                sql = sql.Replace("@iRoomId", iRoomId.ToString());
                sql = sql.Replace("@iCleanId", iCleanType.ToString());
                try
                { dCleanTime = Convert.ToDouble(_mdb.ExecuteScaler(sql)); }
                catch { }
            }
            return dCleanTime;
        }
        /// <summary>
        /// For every room, of all items for a head-office user or of the current item otherwise,
        /// and for each day from dtStart through dtEnd inclusive, finds the cell whose id is
        /// "item_room_&lt;short date&gt;" and paints it with the filter style. Days with no cell on
        /// the page are skipped.
        /// </summary>
        public void MarkSelectedFilterDates(DateTime dtStart, DateTime dtEnd)
        {
            HtmlElement el;
            DateTime dt;
            // SQL AND binds tighter than OR, so a value of 1 matches all items and a value of 0
            // matches only the current item.
            string sql = "select iItemId, iRoomId from tblSIRoomsNames where (@bHeadOffice = 1 or @bHeadOffice = 0 and iItemId = @iItemId)";
            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
            sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
            DataSet l_ds = (DataSet)_mdb.ds(sql);
            for (int i = 0; i < l_ds.Tables[0].Rows.Count; i++)
            {
                Int16 l_iItemId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iItemId"]);
                Int16 l_iRoomId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iRoomId"]);
                for (dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                {
                    el = webBrowser2.Document.GetElementById(l_iItemId.ToString() + "_" + l_iRoomId.ToString() + "_" + dt.ToShortDateString());
                    if (el != null)
                    {
                        SetCellStyle(el, eCellStyle_t.SelectedFilterVacancyDates);
                    }
                }
            }
        }
        /// <summary>
        /// Sets RoomStatus on the day info of each day-use row. The connection is kept open for the
        /// run and released in finally, even on failure.
        /// </summary>
        private void MarkDayUse(DateTime dtStart, DateTime dtEnd)
        {
            try
            {
                _mdb.bKeepConnOpen = true; 
                string sql;
                Int16 iItemId, iRoomId, iRoomStatus;
                DateTime dt;

                DataView l_dv;

                if (_InMemoryList != null)
                {
                    dt = dtStart;
                    l_dv = _InMemoryList.dvDayUse(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, dt, dtEnd);
                }
                else
                {
                    sql = "select O.iItemId, R.iRoomId, R.dtStart, R.iRoomStatus from Orders as O inner join Reservations as R on O.iItemId = R.iItemId and O.iOrderId = R.iOrderId and O.iLineType = R.iLineType";
                    // The condition dtEnd < dtStart selects the rows this method treats as day
                    // use, with a start date inside the range.
                    sql = sql + " where (@bHeadOffice = 1 or @bHeadOffice = 0 and O.iItemId = @iItemId) and O.iStatus = 1 and O.iLineType = 0 and R.dtEnd < R.dtStart";
                    sql = sql + " and '@dtStart' <= R.dtStart and R.dtStart <= '@dtEnd'";
                    sql = sql + " and R.iLineStatus = 1 and R.iRoomId > 0";
                    // Rows are ordered by status descending, so when one room and date has several
                    // rows the last assignment in the loop, the lowest status, is the one kept.
                    sql = sql + " GROUP BY O.iItemId, R.iRoomId, R.dtStart, R.iRoomStatus";
                    sql = sql + " ORDER BY O.iItemId, R.iRoomId, R.dtStart, R.iRoomStatus desc";

                    sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                    sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
                    // Dates go into the quoted SQL literals in yyyy-MM-dd form.
                    sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    sql = sql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                    l_dv = ((DataSet)_mdb.ds(sql)).Tables[0].DefaultView;
                }

                for (int i = 0; i < l_dv.Count; i++)
                {
                    iItemId = Convert.ToInt16(l_dv[i]["iItemId"]);
                    iRoomId = Convert.ToInt16(l_dv[i]["iRoomId"]);
                    dt = Convert.ToDateTime(l_dv[i]["dtStart"]);
                    iRoomStatus = Convert.ToInt16(l_dv[i]["iRoomStatus"]);
                    try
                    {
                        RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                        CRoom l_Room = _RoomCal.Rooms[l_RoomKey];
                        // The array index is the day count from dtStart. A row for an unknown
                        // room, or an index outside the room's day array, throws, and the inner
                        // catch skips just that row.
                        int iIndex = (dt - dtStart).Days;
                        CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);
                        l_DayInfo.RoomStatus = iRoomStatus;
                    }
                    catch { }
                }
            }
            catch (Exception err)
            {
                EZMisc.CLogger.LogErr("MarkDayUse", err);
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }
        }
        /// <summary>
        /// Marks waiting-list and quotation flags on room days for each day from dtStart up to but
        /// not including dtEnd. In each day, rows with an assigned room flag that room. Rows with
        /// no room then claim one free room of the same sub item. The in-memory path is used when
        /// _InMemoryList exists; otherwise the rows are queried per day.
        /// </summary>
        private void MarkWaitingList(DateTime dtStart, DateTime dtEnd)
        {
            DateTime dt;
            string sql;
            Int16 iItemId, iRoomId, iLineType;

            Int32 iSubItemId;
            DataView l_dv;
            DataRowView l_row;
            DataSet l_dsAvailableRooms = null;

            if (_InMemoryList != null)
            {
                DataView l_dvWaitingListAndQuotation = _InMemoryList.dvWaitingListOrQuotation(_Settings.Token.bHeadOffice, _Settings.Token.iItemId, dtStart, dtEnd);

                for (dt = dtStart; dt < dtEnd; dt = dt.AddDays(1))
                {
                    for (int i = 0; i < l_dvWaitingListAndQuotation.Count; i++)
                    {
                        l_row = l_dvWaitingListAndQuotation[i];
                        // The first pass handles only rows with an assigned room; the second pass
                        // below handles rows whose room is 0.
                        if (Convert.ToInt16(l_row["iRoomId"]) <= 0)
                            continue;

                        // A row covers dt when its start is on or before dt and dt is before the
                        // day after its end, so the end day is included; a row from day 1 to day 3
                        // covers days 1, 2 and 3.
                        if (Convert.ToDateTime(l_row["dtStart"]) > dt)
                            continue;

                        if (dt >= Convert.ToDateTime(l_row["dtEnd"]).AddDays(1))
                            continue;

                        iItemId = Convert.ToInt16(l_row["iItemId"]);
                        iRoomId = Convert.ToInt16(l_row["iRoomId"]);

                        RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                        CRoom l_Room = null;
                        try
                        {
                            l_Room = _RoomCal.Rooms[l_RoomKey];
                        }
                        catch { }

                        if (l_Room == null)
                            continue;

                        int iIndex = (dt - dtStart).Days;
                        CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                        iLineType = Convert.ToInt16(l_row["iLineType"]);
                        // A waiting list wins: a quotation flag is set only when the day is not
                        // already flagged as waiting list.
                        if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                        {
                            l_DayInfo.WaitList = true;
                        }
                        else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation && !l_DayInfo.WaitList)
                            l_DayInfo.Quotation = true;
                    }

                    // Rows with the larger line type value come first in the second pass. The sort
                    // stays on the view, so from the second day on the first pass also runs in
                    // this order.
                    l_dvWaitingListAndQuotation.Sort = "iLineType DESC";
                    for (int i = 0; i < l_dvWaitingListAndQuotation.Count; i++)
                    {
                        l_row = l_dvWaitingListAndQuotation[i];
                        if (Convert.ToInt16(l_row["iRoomId"]) != 0)
                            continue;

                        if (Convert.ToDateTime(l_row["dtStart"]) > dt)
                            continue;

                        if (dt >= Convert.ToDateTime(l_row["dtEnd"]).AddDays(1))
                            continue;

                        // The room list is loaded once per call, only when the first unassigned
                        // row is met.
                        if (l_dsAvailableRooms == null)
                        {
                            sql = "select iSubItemId, iRoomId from tblSIRoomsNames where (@bHeadOffice = 1 or @bHeadOffice = 0 and iItemId = @iItemId)";
                            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                            sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
                            l_dsAvailableRooms = (DataSet)_mdb.ds(sql);
                        }

                        iItemId = Convert.ToInt16(l_row["iItemId"]);
                        iSubItemId = Convert.ToInt32(l_row["iSubItemId"]);

                        l_dv = l_dsAvailableRooms.Tables[0].DefaultView;
                        // The shared view is refiltered to the rooms of this row's sub item,
                        // replacing the previous row's filter.
                        l_dv.RowFilter = "iSubItemId = " + iSubItemId.ToString();
                        bool bMarkedElements = false;
                        bool bQuotation = false;

                        // First attempt: the first room whose day has no flag and no order
                        // (iOrderId 0) gets the flag. At most one room is marked for each
                        // unassigned row per day.
                        for (int j = 0; (!bMarkedElements) && (!bQuotation) && (j < l_dv.Count); j++)
                        {
                            iRoomId = Convert.ToInt16(l_dv[j]["iRoomId"]);

                            RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                            CRoom l_Room = null;
                            try
                            {
                                l_Room = _RoomCal.Rooms[l_RoomKey];
                            }
                            catch { }

                            if (l_Room == null)
                                continue;

                            int iIndex = (dt - dtStart).Days;
                            CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                            iLineType = Convert.ToInt16(l_row["iLineType"]);
                            if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                            {
                                if (!l_DayInfo.WaitList && !l_DayInfo.Quotation && l_DayInfo.iOrderId == 0)
                                {
                                    l_DayInfo.WaitList = true;
                                    bMarkedElements = true;
                                }
                            }
                            else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation)
                            {
                                if (!l_DayInfo.WaitList && !l_DayInfo.Quotation && l_DayInfo.iOrderId == 0)
                                {
                                    l_DayInfo.Quotation = true;
                                    bMarkedElements = true;
                                    bQuotation = true;
                                }
                            }
                        }
                        // Fallback when no empty room exists: the first room with no flag is taken
                        // even if it holds an order. When every room is already flagged, the row
                        // marks nothing.
                        if (!bMarkedElements && !bQuotation)
                        {
                            for (int j = 0; (!bMarkedElements) && (!bQuotation) && (j < l_dv.Count); j++)
                            {
                                iRoomId = Convert.ToInt16(l_dv[j]["iRoomId"]);

                                RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                                CRoom l_Room = null;
                                try
                                {
                                    l_Room = _RoomCal.Rooms[l_RoomKey];
                                }
                                catch { }

                                if (l_Room == null)
                                    continue;

                                int iIndex = (dt - dtStart).Days;
                                CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                                iLineType = Convert.ToInt16(l_row["iLineType"]);
                                if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                                {
                                    if (!l_DayInfo.WaitList && !l_DayInfo.Quotation)
                                    {
                                        l_DayInfo.WaitList = true;
                                        bMarkedElements = true;
                                    }
                                }
                                else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation)
                                {
                                    if (!l_DayInfo.WaitList && !l_DayInfo.Quotation)
                                    {
                                        l_DayInfo.Quotation = true;
                                        bMarkedElements = true;
                                        bQuotation = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The query path runs two queries per day. Any error for a day is logged and the
                // loop continues with the next day.
                for (dt = dtStart; dt < dtEnd; dt = dt.AddDays(1))
                {
                    try
                    {
                        sql = "select O.iItemId, R.iRoomId, O.iLineType from Orders as O inner join Reservations as R on O.iItemId = R.iItemId and O.iOrderId = R.iOrderId and O.iLineType = R.iLineType";
                        // Line types 1 and 2 with an assigned room, where the day lies between
                        // start and end, both inclusive.
                        sql = sql + " where (@bHeadOffice = 1 or @bHeadOffice = 0 and O.iItemId = @iItemId) and O.iStatus = 1 and (O.iLineType = 2 or O.iLineType = 1) and R.dtStart <= '@dtDate' and '@dtDate' <= R.dtEnd";
                        sql = sql + " and R.iLineStatus = 1 and R.iRoomId > 0";
                        sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                        sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
                        sql = sql.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                        DataSet l_ds = (DataSet)_mdb.ds(sql);
                        for (int i = 0; i < l_ds.Tables[0].Rows.Count; i++)
                        {
                            iItemId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iItemId"]);
                            iRoomId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iRoomId"]);

                            RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                            CRoom l_Room = null;
                            try
                            {
                                l_Room = _RoomCal.Rooms[l_RoomKey];
                            }
                            catch { }

                            if (l_Room == null)
                                continue;

                            int iIndex = (dt - dtStart).Days;
                            CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                            iLineType = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iLineType"]);
                            // Unlike the in-memory path, here a quotation is flagged even if the
                            // day is already flagged as waiting list.
                            if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                            {
                                l_DayInfo.WaitList = true;
                            }
                            else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation)
                                l_DayInfo.Quotation = true;
                        }

                        sql = "select O.iItemId, R.iSubItemId, R.iRoomId, O.iLineType from Orders as O inner join Reservations as R on O.iItemId = R.iItemId and O.iOrderId = R.iOrderId and O.iLineType = R.iLineType";
                        sql = sql + " where (@bHeadOffice = 1 or @bHeadOffice = 0 and O.iItemId = @iItemId) and O.iStatus = 1 and (O.iLineType = 2 or O.iLineType = 1) and R.dtStart <= '@dtDate' and '@dtDate' <= R.dtEnd";
                        // Unassigned rows are ordered by line type descending, matching the
                        // in-memory sort.
                        sql = sql + " and R.iLineStatus = 1 and R.iRoomId = 0 Order by O.iLineType DESC";
                        sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                        sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
                        sql = sql.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                        l_ds = (DataSet)_mdb.ds(sql);
                        // The room list is reloaded only on days that have unassigned rows; when
                        // there are none, the loop below does not run and the list is not needed.
                        if (l_ds.Tables[0].Rows.Count > 0)
                        {
                            sql = "select iSubItemId, iRoomId from tblSIRoomsNames where (@bHeadOffice = 1 or @bHeadOffice = 0 and iItemId = @iItemId)";
                            sql = sql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                            sql = sql.Replace("@bHeadOffice", (_Settings.Token.bHeadOffice ? "1" : "0"));
                            l_dsAvailableRooms = (DataSet)_mdb.ds(sql);
                        }
                        for (int i = 0; i < l_ds.Tables[0].Rows.Count; i++)
                        {
                            iItemId = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iItemId"]);
                            iSubItemId = Convert.ToInt32(l_ds.Tables[0].Rows[i]["iSubItemId"]);
                            iLineType = Convert.ToInt16(l_ds.Tables[0].Rows[i]["iLineType"]);

                            l_dv = l_dsAvailableRooms.Tables[0].DefaultView;
                            l_dv.RowFilter = "iSubItemId = " + iSubItemId.ToString();
                            bool bMarkedElements = false;
                            bool bQuotation = false;

                            for (int j = 0; (!bMarkedElements) && (!bQuotation) && (j < l_dv.Count); j++)
                            {
                                iRoomId = Convert.ToInt16(l_dv[j]["iRoomId"]);

                                RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                                CRoom l_Room = null;
                                try
                                {
                                    l_Room = _RoomCal.Rooms[l_RoomKey];
                                }
                                catch { }

                                if (l_Room == null)
                                    continue;

                                int iIndex = (dt - dtStart).Days;
                                CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                                // In the first attempt a waiting list still needs a day with no
                                // order, but a quotation takes any unflagged day.
                                if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                                {
                                    if (!l_DayInfo.WaitList && !l_DayInfo.Quotation && l_DayInfo.iOrderId == 0)
                                    {
                                        l_DayInfo.WaitList = true;
                                        bMarkedElements = true;
                                    }
                                }
                                else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation)
                                {
                                    if (!l_DayInfo.WaitList && !l_DayInfo.Quotation)
                                    {
                                        l_DayInfo.Quotation = true;
                                        bMarkedElements = true;
                                        bQuotation = true;
                                    }
                                }
                            }
                            if (!bMarkedElements && !bQuotation)
                            {
                                for (int j = 0; (!bMarkedElements) && (!bQuotation) && (j < l_dv.Count); j++)
                                {
                                    iRoomId = Convert.ToInt16(l_dv[j]["iRoomId"]);

                                    RoomKey l_RoomKey = new RoomKey(iItemId, iRoomId);
                                    CRoom l_Room = null;
                                    try
                                    {
                                        l_Room = _RoomCal.Rooms[l_RoomKey];
                                    }
                                    catch { }

                                    if (l_Room == null)
                                        continue;

                                    int iIndex = (dt - dtStart).Days;
                                    CRoom_DayInfo l_DayInfo = (CRoom_DayInfo)l_Room.aDayInfo.GetValue(iIndex);

                                    if (iLineType == (short)EZCommon.eOrderLineType_t.Wait_List)
                                    {
                                        if (!l_DayInfo.WaitList && !l_DayInfo.Quotation)
                                        {
                                            l_DayInfo.WaitList = true;
                                            bMarkedElements = true;
                                        }
                                    }
                                    else if (iLineType == (short)EZCommon.eOrderLineType_t.Quotation)
                                    {
                                        if (!l_DayInfo.WaitList && !l_DayInfo.Quotation)
                                        {
                                            l_DayInfo.Quotation = true;
                                            bMarkedElements = true;
                                            bQuotation = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        EZMisc.CLogger.LogErr("MarkWaitingList", err);
                    }
                }
            }
        }
        /// <summary>
        /// Edits the cell's inline style string for the given style and records the style's numeric
        /// code in the eStyle attribute. A null element or an unhandled style returns with no
        /// change.
        /// </summary>
        private void SetCellStyle(HtmlElement el, eCellStyle_t eCellStyle)
        {
            if (el == null)
                return;

            string sStyle = el.Style;
            switch (eCellStyle)
            {
                default: return;
                case eCellStyle_t.WaitingList:
                    if (sStyle == null)
                    {
                        // Appending to a null string starts from empty, so the style becomes
                        // ";border:orange 2px solid".
                        sStyle += ";border:orange 2px solid";
                    }
                    else
                    {
                        // The orange border replaces the default black border, or a quotation
                        // border already present, so a waiting list shows over a quotation;
                        // otherwise it is appended.
                        if (sStyle.IndexOf("black 1px solid") > -1)
                            sStyle = sStyle.Replace("black 1px solid", "orange 2px solid");
                        else if (sStyle.IndexOf("rgb(102,136,49) 2px solid") > -1)
                            sStyle = sStyle.Replace("rgb(102,136,49) 2px solid", "orange 2px solid");
                        else
                            sStyle += ";border:orange 2px solid";
                    }

                    el.Style = sStyle;
                    el.SetAttribute("eStyle", ((int)eCellStyle).ToString());

                    return;
                case eCellStyle_t.Quotation:
                    if (sStyle == null)
                    {
                        sStyle += ";border:rgb(102,136,49) 2px solid";
                    }
                    else
                    {
                        // When an orange border is present and no black one, the style text is
                        // left as is, but eStyle is still set to Quotation.
                        if (sStyle.IndexOf("black 1px solid") > -1)
                            sStyle = sStyle.Replace("black 1px solid", "rgb(102,136,49) 2px solid");
                        else if (sStyle.IndexOf("orange 2px solid") == -1)
                            sStyle += ";border:rgb(102,136,49) 2px solid";
                    }

                    el.Style = sStyle;
                    el.SetAttribute("eStyle", ((int)eCellStyle).ToString());

                    return;
                case eCellStyle_t.SelectedFilterVacancyDates:
                    if (sStyle == null)
                    {
                        sStyle += ";background-color:#FFFF00";
                    }
                    else
                    {
                        // The search is case-sensitive for the upper-case form; Replace swaps
                        // every "transparent" in the string, not only the background one.
                        if (sStyle.IndexOf("BACKGROUND-COLOR: transparent") > -1)
                            sStyle = sStyle.Replace("transparent", "#FFFF00");
                        else
                            sStyle += ";background-color:#FFFF00";
                    }

                    el.Style = sStyle;
                    el.SetAttribute("eStyle", ((int)eCellStyle).ToString());

                    return;
                case eCellStyle_t.bHasDayUse:
                    // Day use gets a solid purple 3px border, replacing the default black border
                    // when present and appended otherwise.
                    if (sStyle != null && sStyle.IndexOf("black 1px solid") > -1)
                        sStyle = sStyle.Replace("black 1px solid", "#7D32FF 3px solid");
                    else
                        sStyle += ";border:#7D32FF 3px solid";

                    el.Style = sStyle;
                    el.SetAttribute("eStyle", ((int)eCellStyle).ToString());
                    return;
                case eCellStyle_t.bHasDayUse_CheckedOut:
                    // A checked-out day use gets the same purple border, dashed instead of solid.
                    if (sStyle != null && sStyle.IndexOf("black 1px solid") > -1)
                        sStyle = sStyle.Replace("black 1px solid", "#7D32FF 3px dashed");
                    else
                        sStyle += ";border:#7D32FF 3px dashed";

                    el.Style = sStyle;
                    el.SetAttribute("eStyle", ((int)eCellStyle).ToString());
                    return;
            }
        }
        /// <summary>
        /// Reads back the code SetCellStyle stored; a missing or non-numeric eStyle attribute gives
        /// 0, cast to eCellStyle_t.
        /// </summary>
        private eCellStyle_t GetCellStyle(HtmlElement el)
        {
            int iStyle = 0;
            try
            {
                iStyle = Convert.ToInt32(el.GetAttribute("eStyle"));
            }
            catch
            {
                iStyle = 0;
            }

            return (eCellStyle_t)iStyle;
        }
    }
}
