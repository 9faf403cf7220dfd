/*
 * Drives the room calendar grid shown in the embedded browser webBrowser2: LoadCells fills a range
 * of calendar cells, and two click handlers react when a cell in the page is clicked. A click
 * arrives as an underscore-separated id. Some id prefixes open a one-day report. Otherwise, in
 * client mode, the handler works out item, room, date and order from _RoomCal cell data or from
 * attributes stored on the HTML cell. When an order exists, it copies the booking data onto the
 * cell, runs page scripts and builds an HTML tooltip from Orders, Clients and Agents queries. When
 * there is no order, guests are refused and other users get a frmOrder window to create one. The
 * handlers share the browser document, _mdb, _Settings.Token and _RoomCal, so the page must
 * already be loaded with the scripts and element ids they call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using EZBrain;
using EZCommon;
using EZdb;
using MidaLia.MyClasses;
using EZMisc;
using EZMiscForms;
using EZResMgr;

namespace MidaLia
{
    public partial class CalendarRooms : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fills the calendar cells whose range comes from FromTo, then in client mode (except day
        /// view) asks the page to set up its containers. Any exception inside ends the method
        /// silently, so a failed fill also skips the InitContainers call.
        /// </summary>
        public void LoadCells(string FromTo, string Highlight, string Repl)
        {
            try
            {
                // FromTo must hold at least two comma-separated integers; for example "3,10" gives
                // iFrom 3 and iTo 10.
                string[] mid = FromTo.Split(new char[] { ',' });
                int iFrom = Convert.ToInt32(mid[0]);
                int iTo = Convert.ToInt32(mid[1]);
                // Each flag is true only when the stored parameter text equals bool.TrueString
                // ("True") exactly; any other value, such as "true" or an empty string, reads as
                // false.
                bool bEchResGetColor = _mdb.GetParam("bEchResGetColor") == true.ToString();
                bool bShowRoomBoard =  _mdb.GetParam("bShowRoomBoard") == true.ToString();
                bool bRoomBoard_CellDblHeight = _mdb.GetParam("bRoomBoard_CellDblHeight") == true.ToString();
                bool bShowPersonsCount = _mdb.GetParam("bShowPersonsCount") == true.ToString();

                DateTime dtp = DateTime.Now;

                // Highlight and Repl are matched case-insensitively against "true", so "True" and
                // "TRUE" both count, while anything else means false.
                TryFillCalCells(Highlight.ToLower() == "true", Repl.ToLower() == "true", iFrom, iTo, bEchResGetColor,
                bShowRoomBoard, bRoomBoard_CellDblHeight, bShowPersonsCount, _RoomCal.ShowImgOnMonthly
                );

                DateTime dt = DateTime.Now;
                // Logs the fill time as seconds times 1000 plus the millisecond part; for example,
                // 1.25 seconds of work is written as "TryFillCalCells: 1250".
                CLogger.LogErr("TryFillCalCells: " + ((dt - dtp).Seconds * 1000 + (dt - dtp).Milliseconds).ToString());

                // InitContainers is only run after a successful fill, in client mode, and when the
                // period is anything other than a single day.
                if (_eRoomCalMode == eRoomCalMode_t.Client && _ePeriodMode != ePeriod_t.Day)
                {
                    webBrowser2.Document.InvokeScript("InitContainers");
                }
            }
            catch
            {
            }
        }
        public void FillRows(string FromTo)
        {
        }

        /// <summary>
        /// Handles a click on a cell outside the room rows. The id is either
        /// "iOccupancy_&lt;date&gt;", which opens a report, or
        /// "&lt;item&gt;_&lt;room&gt;_&lt;date&gt;", which shows the booking in that cell or starts
        /// a new order. Only client mode does anything beyond the report case.
        /// </summary>
        public void NonRoomCell_Click(string sId)
        {
            _Settings.Token.MarkSystemClicked();
            // Splits on '_' so that id[0] is the prefix or item id, id[1] the date or room id, and
            // id[2] the date in the three-part form.
            string[] id = sId.Split(new char[] { Convert.ToChar("_") });
            string sql;

            // Opens the waiting-list-only report for the single day in id[1]: the range runs from
            // that date to the same date plus one day.
            if (id[0] == "iOccupancy")
            {
                DateTime d = Convert.ToDateTime(id[1]);
                DateTime d1 = Convert.ToDateTime(id[1]);
                string ReportName = "OrdersByDtStart_WaitingListOnly";
                COpenRpts.OpenRpt(_Settings, ReportName, d, d1.AddDays(1.0));
                return;
            }

            if (_eRoomCalMode == eRoomCalMode_t.Client)
            {
                short iItemId;
                int iSubItemId = 0;
                int iOrderId = 0;
                short iRoomId = 0;
                bool bCoupon = false;
                bool bCouponRecieved = false;
                DateTime dtDate;

                // The HTML cell is fetched by the full click id. It is read for fallback
                // attributes and later receives the booking attributes.
                HtmlElement cell = webBrowser2.Document.GetElementById(sId);
                iItemId = Convert.ToInt16(id[0]);
                iRoomId = Convert.ToInt16(id[1]);
                dtDate = Convert.ToDateTime(id[2]);

                iSubItemId = 0;

                // The sub item is fixed at 0 here, so the calendar lookup is keyed on room and
                // date only. When it finds data, that data wins over anything stored on the HTML
                // cell.
                CRoom_DayInfo c = _RoomCal.GetCellInfo(iSubItemId, iRoomId, dtDate);
                if (c != null)
                {
                    iOrderId = c.iOrderId;
                }
                else
                {
                    // Without calendar data, order id and coupon flags come from the cell's own
                    // attributes. A missing or non-numeric attribute leaves the default of 0 or
                    // false.
                    try { iOrderId = Convert.ToInt32(cell.GetAttribute("iOrderId")); }catch { }
                    try { bCoupon = Convert.ToInt32(cell.GetAttribute("bCoupon")) == 1; } catch { }
                    try { bCouponRecieved = Convert.ToInt32(cell.GetAttribute("bCouponRecieved")) == 1; } catch { }
                }

                // A negative order id ends the click with no action; 0 means the cell has no order
                // and leads to the new-order branch below.
                if (iOrderId < 0)
                    return;

                if (iOrderId != 0 )
                {
                    // Fills the ddliRoomStatus drop-down through the page's AddOption script,
                    // passing element id, label and value. First come four fixed entries with
                    // values 0, 5, 8 and 9 under the labels reserved, confirmed, CheckedIn and
                    // CheckedOut. Then comes one entry per RoomStatus row of the parent item. This
                    // happens only on a head-office station whose current item is not marked
                    // bSlave.
                    if (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                    {
                        HtmlElement ec = webBrowser2.Document.GetElementById("ddliRoomStatus");
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("Status", _Settings.Token.eLang) + " - " + _mdb.Translate("reserved", _Settings.Token.eLang), 0.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("confirmed", _Settings.Token.eLang), 5.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("CheckedIn", _Settings.Token.eLang), 8.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("CheckedOut", _Settings.Token.eLang), 9.ToString() });

                        // The status rows are read for the token's parent item, not for the
                        // clicked item.
                        sql = "select iStatusId, sDesc from RoomStatus where iItemId = " + _Settings.Token.iParentItemId;
                        DataSet ds = _mdb.ds(sql);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), ds.Tables[0].Rows[i]["sDesc"].ToString(), ds.Tables[0].Rows[i]["iStatusId"].ToString() });
                        }
                    }

                    string sMInfo = "";

                    CInfoToken token = _Settings.Token;
                    int iClientId = 0;
                    string sClientName = "";
                    string sClientRemark = "";
                    string sRemark = "";
                    string sPrivateRemark = "";
                    string sTel = "";
                    short iAgentId = 0;
                    bool bVIP = false;
                    try
                    {
                        // Loads the order's header line (iLineType 0) for client id, remarks and
                        // agent. If the query fails or returns no row, client id stays 0 and the
                        // remarks stay empty. A null or non-numeric agent leaves iAgentId at 0
                        // without losing the other fields.
                        sql = "select iClientId, sRemark, sPrivateRemark, iAgentId from Orders where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0"; 
                        sql = sql.Replace("@iItemId", iItemId.ToString());
                        sql = sql.Replace("@iOrderId", iOrderId.ToString());
                        DataSet ds = _mdb.ds(sql);

                        iClientId = Convert.ToInt32(ds.Tables[0].Rows[0]["iClientId"]);
                        sRemark = ds.Tables[0].Rows[0]["sRemark"].ToString();
                        sPrivateRemark = ds.Tables[0].Rows[0]["sPrivateRemark"].ToString();
                        try { iAgentId = Convert.ToInt16(ds.Tables[0].Rows[0]["iAgentId"]); } catch  { }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Looks the client up through the clicked item's parent item. Any failure,
                        // including no matching row, leaves name, phone, VIP flag and client
                        // remark at their empty defaults.
                        sql = "SELECT C.sFullName, C.sTel1, C.bVIP, C.sRemark FROM Clients as C inner Join Items as I on I.iParentItemId = C.iItemId WHERE I.iItemId = " + iItemId + " and iClientId = " + iClientId;
                        DataSet ds = _mdb.ds(sql);
                        sClientName = ds.Tables[0].Rows[0]["sFullName"].ToString();
                        // Spaces in the phone number become dashes; for example, "12 34" is shown
                        // as "12-34".
                        sTel = ds.Tables[0].Rows[0]["sTel1"].ToString().Replace(" ", "-");
                        bVIP = Convert.ToBoolean(ds.Tables[0].Rows[0]["bVIP"]);
                        sClientRemark = ds.Tables[0].Rows[0]["sRemark"].ToString();
                    }
                    catch
                    {
                    }

                    // Stores the click's key values on the HTML cell for the page scripts. The
                    // coupon flags written here are the attribute values read above, or false when
                    // calendar data exists; the calendar branch below then overwrites them.
                    cell.SetAttribute("iItemId", iItemId.ToString());
                    cell.SetAttribute("iOrderId", iOrderId.ToString());
                    cell.SetAttribute("iSubItemId", iSubItemId.ToString());
                    cell.SetAttribute("dtDate", dtDate.ToString());
                    cell.SetAttribute("iRoomId", iRoomId.ToString());
                    cell.SetAttribute("bCoupon", bCoupon ? "1" : "0");
                    cell.SetAttribute("bCouponRecieved", bCouponRecieved ? "1" : "0");

                    // With calendar data, the cell gets the reservation line, room status, paid
                    // flag, package, board base, client name and reservation mode from that data.
                    // Without it, only the client name from the Clients query is stored.
                    if (c != null)
                    {
                        cell.SetAttribute("iResLineId", c.iResLineId.ToString());
                        cell.SetAttribute("iRoomStatus", c.MoreData.iRoomStatus.ToString());
                        cell.SetAttribute("bPaid", c.bPaid ? "1" : "0");
                        cell.SetAttribute("bCoupon", c.MoreData.bCoupon ? "1" : "0");
                        cell.SetAttribute("iPackageId", c.MoreData.iPackageId.ToString());
                        cell.SetAttribute("bCouponRecieved", c.MoreData.bCouponRecieved ? "1" : "0");
                        cell.SetAttribute("iReservationsLineId", c.MoreData.iReservationsLineId.ToString());
                        cell.SetAttribute("iboardbase", c.MoreData.iBoardBase.ToString());
                        cell.SetAttribute("sClientName", c.MoreData.sClientName.ToString());
                        cell.SetAttribute("iResMode", c.MoreData.iResMode.ToString());
                    }
                    else
                    {
                        cell.SetAttribute("sClientName", sClientName);
                    }

                    // The page's click script runs once here, before the tooltip values are reset
                    // and rebuilt. It runs again at the end, so that second run sees the new
                    // tooltip values.
                    webBrowser2.Document.InvokeScript("Cell1_Click1_OnScript", new object[] { sId });
                    
                    // Tool tip data
                    webBrowser2.Document.InvokeScript("SetbMoreInfo", new string[] { 0.ToString() });
                    webBrowser2.Document.InvokeScript("SetsMoreInfo", new string[] { "" });


                    // Builds the tooltip as HTML. Labels come from translations, and every value
                    // that came from the database is HTML-encoded. The reservation number and
                    // client name lines are always present, and the client name line carries a red
                    // V.I.P marker when bVIP is set.
                    sMInfo += "<b>" + _mdb.Translate("ReservationNo", token.eLang) + ":</b> " + iOrderId.ToString();
                    sMInfo += "<br />";
                    sMInfo += "<b>" + _mdb.Translate("Client", token.eLang) + (bVIP ? " <span style=color:red>" + _mdb.Translate("V.I.P", token.eLang) + "</span>" : "") + ":</b> " + WebUtility.HtmlEncode(sClientName);
                    sMInfo += "<br />";

                    if (sTel != null && sTel.Length > 0)
                    {
                        sMInfo += "<b>" + _mdb.Translate("tel", token.eLang) + ":</b> " + WebUtility.HtmlEncode(sTel);
                        sMInfo += "<br />";
                    }

                    // The agent line appears only for a positive agent id. The name falls back to
                    // the numeric id, and it is replaced by the client name linked to the agent in
                    // the parent item's Agents table when that lookup returns a positive client
                    // id.
                    if (iAgentId > 0)
                    {
                        CItem i = token.GetItem(iItemId);
                        string sAgentName = iAgentId.ToString();
                        try
                        {
                            sql = string.Format("select iClientId from Agents where iItemId = {0} and iAgentId = {1}", i.iParentItemId, iAgentId);
                            int iAgentClientId = 0;
                            iAgentClientId = _mdb.ExecuteIntScalar(sql);

                            if (iAgentClientId > 0)
                            {
                                sAgentName = _mdb.sClientName(i.iParentItemId, iAgentClientId);
                            }
                        }
                        catch { }

                        sMInfo += "<b>" + token.Dictionary.Translate("Agent", token.eLang) + ":</b> " + WebUtility.HtmlEncode(sAgentName);
                        sMInfo += "<br />";
                    }


                    // The Remarks heading is added once if any of the three remarks is non-empty.
                    // After it, each non-empty remark goes on its own line, in the order: order
                    // remark, private remark, client remark.
                    if (sRemark.Length > 0 || sPrivateRemark.Length > 0 || sClientRemark.Length > 0)
                    {
                        sMInfo += "<b>" + token.Dictionary.Translate("Remarks", token.eLang) + ":</b> ";
                        sMInfo += "<br />";
                    }
                    if (sRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sRemark);
                        sMInfo += "<br />";
                    }
                    if (sPrivateRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sPrivateRemark);
                        sMInfo += "<br />";
                    }
                    if (sClientRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sClientRemark);
                        sMInfo += "<br />";
                    }

                    // At this point sMInfo always holds at least the reservation and client lines,
                    // so the tooltip is switched on and filled whenever an order is shown.
                    if (sMInfo.Length > 0)
                    {
                        webBrowser2.Document.InvokeScript("SetbMoreInfo", new string[] { 1.ToString() });
                        webBrowser2.Document.InvokeScript("SetsMoreInfo", new string[] { sMInfo });
                    }

                    webBrowser2.Document.InvokeScript("Cell1_Click1_OnScript", new object[] { sId });
                }
                else
                {
                    // An empty cell (order id 0) is where a new order would be made, so guest
                    // users get an Access denied message and nothing more.
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Guest)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    if (iOrderId == 0)
                    {
                        // If the cell date plus one day is earlier than dt1, the user is shown
                        // message 0x10 with OK and Cancel, and Cancel stops here. For a cell whose
                        // next day is still later than dt1, no question is asked.
                        DateTime dt1 = dt.Now();
                        if ((Convert.ToDateTime(id[2]).AddDays(1.0) < dt1) && (CMsg.Show(_Settings.Token, _Settings.mdb.Msg(0x10, _Settings.Token.eLang), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel))
                        {
                            return;
                        }

                        // For a real room (positive id other than 999), the order form opens for
                        // that room. A zero sub item is first looked up from the item and room.
                        // Otherwise the form opens without a room. In both cases the form is shown
                        // without blocking.
                        if (iRoomId > 0 && iRoomId != 999)
                        {
                            if (iSubItemId == 0)
                            {
                                iSubItemId = _mdb.iSubItemId(iItemId, iRoomId);
                            }

                            frmOrder f = new frmOrder(iItemId, iSubItemId, iRoomId, dtDate, _Settings.Token, _mdb);
                            f.bIsNotDialog = true;
                            f.Show();
                        }
                        else
                        {
                            frmOrder f = new frmOrder(iItemId, iSubItemId, dtDate, _Settings.Token, _mdb);
                            f.bIsNotDialog = true;
                            f.Show();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on a room cell. Report prefixes open a one-day report. In client mode,
        /// every other id is rewritten into a seven-part key: item, room, date, order, sub item,
        /// HTML cell id and client name. The rest of the handler then follows the same show-booking
        /// or new-order flow as NonRoomCell_Click, with a reservation-level phone number and a
        /// combined client name added.
        /// </summary>
        public void Cell_Click(string sId)
        {
            _Settings.Token.MarkSystemClicked();

            string[] id = sId.Split(new char[] { Convert.ToChar("_") });
            string sql;
            // The three prefixes WaingList, Quotation and iNoRooms each open their own report
            // (waiting list, quotations, or orders without rooms) for the day in id[1] through the
            // next day.
            if (id[0] == "WaingList")
            {
                DateTime d = Convert.ToDateTime(id[1]);
                DateTime d1 = Convert.ToDateTime(id[1]);
                string ReportName = "OrdersByDtStart_WaitingListOnly";
                COpenRpts.OpenRpt(_Settings, ReportName, d, d1.AddDays(1.0));
                return;
            }

            if (id[0] == "Quotation")
            {
                DateTime d = Convert.ToDateTime(id[1]);
                DateTime d1 = Convert.ToDateTime(id[1]);
                string ReportName = "OrdersByDtStart_QuotationOnly";
                COpenRpts.OpenRpt(_Settings, ReportName, d, d1.AddDays(1.0));
                return;
            }

            if (id[0] == "iNoRooms")
            {
                DateTime d = Convert.ToDateTime(id[1]);
                DateTime d1 = Convert.ToDateTime(id[1]);
                string ReportName = "OrdersByDtStart_NoRoomsOnly";
                COpenRpts.OpenRpt(_Settings, ReportName, d, d1.AddDays(1.0));
                return;
            }

            if (_eRoomCalMode == eRoomCalMode_t.Client)
            {
                // An "iNoRoomAdd" id already carries six fields after the prefix. They are kept as
                // they are, and an empty seventh field is added, so no name suffix is applied
                // later.
                if (id[0]== "iNoRoomAdd")
                {
                    sId = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", 
                        id[1],
                        id[2],
                        id[3],
                        id[4],
                        id[5],
                        id[6],
                        string.Empty);
                }
                else
                {
                    // Any other id is resolved through CellFromId into the grid cell. The original
                    // id goes into the sixth field so the HTML element can still be found after
                    // the rewrite, and a null client name becomes an empty string.
                    EzCell c = CellFromId(sId);

                    sId = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}",
                        c.ItemId,
                        c.RoomId,
                        c.Date.ToShortDateString(),
                        c.RoomDay.iOrderId,
                        c.SubItemId,
                        sId,
                        c.RoomDay.sClientName == null ? string.Empty : c.RoomDay.sClientName);
                }

                // Splitting again gives fixed positions: id[0] item, id[1] room, id[2] date, id[4]
                // sub item, id[5] HTML cell id, id[6] client name. A client name that contains '_'
                // splits into extra parts, and only its first piece reaches id[6].
                id = sId.Split(new char[] { Convert.ToChar("_") });

                short iItemId;
                int iSubItemId = 0;
                int iOrderId = 0;
                short iRoomId = 0;
                DateTime dtDate;

                iSubItemId = 0;
                iOrderId = 0;
                iRoomId = 0;

                // The element is looked up by the original cell id in id[5], not by the rewritten
                // key.
                HtmlElement cell = webBrowser2.Document.GetElementById(id[5]);

                iItemId = Convert.ToInt16(id[0]);
                iRoomId = Convert.ToInt16(id[1]);
                dtDate = Convert.ToDateTime(id[2]);
                iSubItemId = Convert.ToInt32(id[4]);

                // Unlike NonRoomCell_Click, the calendar lookup uses the sub item carried in the
                // id. Only the order id falls back to the cell attribute when no calendar data is
                // found.
                CRoom_DayInfo c1 = _RoomCal.GetCellInfo(iSubItemId, iRoomId, dtDate);

                if (c1 != null)
                {
                    iOrderId = c1.iOrderId;
                }
                else
                {
                    try { iOrderId = Convert.ToInt32(cell.GetAttribute("iOrderId")); }catch { }
                }

                if (iOrderId < 0)
                    return;

                if (iOrderId != 0)
                {
                    if (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                    {
                        HtmlElement ec = webBrowser2.Document.GetElementById("ddliRoomStatus");
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("Status", _Settings.Token.eLang) + " - " + _mdb.Translate("reserved", _Settings.Token.eLang), 0.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("confirmed", _Settings.Token.eLang), 5.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("CheckedIn", _Settings.Token.eLang), 8.ToString() });
                        webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), _mdb.Translate("CheckedOut", _Settings.Token.eLang), 9.ToString() });

                        sql = "select iStatusId, sDesc from RoomStatus where iItemId = " + _Settings.Token.iParentItemId;
                        DataSet ds = _mdb.ds(sql);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            webBrowser2.Document.InvokeScript("AddOption", new string[] { ec.Id.ToString(), ds.Tables[0].Rows[i]["sDesc"].ToString(), ds.Tables[0].Rows[i]["iStatusId"].ToString() });
                        }
                    }

                    string sMInfo = "";

                    CInfoToken token = _Settings.Token;
                    int iClientId = 0;
                    int iReservationsClientId = 0;
                    string sClientName = "";
                    string sClientRemark = "";
                    string sRemark = "";
                    string sPrivateRemark = "";
                    string sTel = "";
                    short iAgentId = 0;
                    bool bVIP = false;
                    try
                    {
                        sql = "select iClientId, sRemark, sPrivateRemark, iAgentId from Orders where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0";
                        sql = sql.Replace("@iItemId", iItemId.ToString());
                        sql = sql.Replace("@iOrderId", iOrderId.ToString());
                        DataSet ds = _mdb.ds(sql);

                        iClientId = Convert.ToInt32(ds.Tables[0].Rows[0]["iClientId"]);
                        sRemark = ds.Tables[0].Rows[0]["sRemark"].ToString();
                        sPrivateRemark = ds.Tables[0].Rows[0]["sPrivateRemark"].ToString();
                        try { iAgentId = Convert.ToInt16(ds.Tables[0].Rows[0]["iAgentId"]); }
                        catch { }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Reads the client tied to the reservation line from the calendar data.
                        // When c1 is null, or the query fails, the exception is caught and
                        // iReservationsClientId stays 0.
                        sql = string.Format("select iClientId from Reservations where iItemId = {0} and iLineId = {1}", iItemId, c1.MoreData.iReservationsLineId);
                        iReservationsClientId = _mdb.ExecuteIntScalar(sql);
                    }
                    catch { }

                    CClientLight cMain = null;
                    // A positive reservation client gives a CClientLight for the parent item and
                    // that client id. When it exists, its phone number is shown instead of the
                    // order client's phone.
                    if (iReservationsClientId > 0)
                    {
                        cMain = new CClientLight(token.GetItem(iItemId).iParentItemId, new CDBInterface(_mdb));
                        cMain.iClientId = iReservationsClientId;
                    }

                    try
                    {
                        token.Cash.Clients.Get(token.GetItem(iItemId).iParentItemId, iClientId);
                            sql = "SELECT C.sFullName, C.sTel1, C.bVIP, C.sRemark FROM Clients as C inner Join Items as I on I.iParentItemId = C.iItemId WHERE I.iItemId = " + iItemId + " and iClientId = " + iClientId;
                        DataSet ds = _mdb.ds(sql);
                        sClientName = ds.Tables[0].Rows[0]["sFullName"].ToString();
                        sTel = ds.Tables[0].Rows[0]["sTel1"].ToString().Replace(" ", "-");
                        bVIP = Convert.ToBoolean(ds.Tables[0].Rows[0]["bVIP"]);
                        sClientRemark = ds.Tables[0].Rows[0]["sRemark"].ToString();

                        // When the cell carries a client name that differs from the database name,
                        // both are shown; for example, database name "A" and cell name "B" give
                        // "A/B". This runs only if the client query succeeded.
                        if (!string.IsNullOrEmpty(id[6]) && id[6] != sClientName)
                        {
                            sClientName = string.Format("{0}/{1}", sClientName, id[6]);
                        }
                    }
                    catch
                    {
                    }


                    cell.SetAttribute("iItemId", iItemId.ToString());
                    cell.SetAttribute("iOrderId", iOrderId.ToString());
                    cell.SetAttribute("iSubItemId", iSubItemId.ToString());
                    cell.SetAttribute("dtDate", dtDate.ToString());
                    cell.SetAttribute("iRoomId", iRoomId.ToString());

                    if (c1 != null)
                    {
                        cell.SetAttribute("iResLineId", c1.iResLineId.ToString());
                        cell.SetAttribute("iRoomStatus", c1.MoreData.iRoomStatus.ToString());
                        // The paid flag is set when the calendar entry is paid or when its iOTH_HU
                        // value is 1. NonRoomCell_Click looks only at bPaid.
                        cell.SetAttribute("bPaid", (c1.bPaid || c1.MoreData.iOTH_HU == 1) ? "1" : "0");
                        cell.SetAttribute("bCoupon", c1.MoreData.bCoupon ? "1" : "0");
                        cell.SetAttribute("iPackageId", c1.MoreData.iPackageId.ToString());
                        cell.SetAttribute("bCouponRecieved", c1.MoreData.bCouponRecieved ? "1" : "0");
                        cell.SetAttribute("iReservationsLineId", c1.MoreData.iReservationsLineId.ToString());
                        cell.SetAttribute("iboardbase", c1.MoreData.iBoardBase.ToString());
                        cell.SetAttribute("sClientName", c1.MoreData.sClientName.ToString());
                        cell.SetAttribute("iResMode", c1.MoreData.iResMode.ToString());
                    }
                    else
                    {
                        cell.SetAttribute("sClientName", sClientName);
                    }

                    // As in NonRoomCell_Click, the page script runs before and after the tooltip
                    // is rebuilt. Here it is given the original HTML cell id.
                    webBrowser2.Document.InvokeScript("Cell1_Click1_OnScript", new object[] { id[5] });

                    // Tool tip data
                    webBrowser2.Document.InvokeScript("SetbMoreInfo", new string[] { 0.ToString() });
                    webBrowser2.Document.InvokeScript("SetsMoreInfo", new string[] { "" });


                    sMInfo += "<b>" + _mdb.Translate("ReservationNo", token.eLang) + ":</b> " + iOrderId.ToString();
                    sMInfo += "<br />";
                    sMInfo += "<b>" + _mdb.Translate("Client", token.eLang) + (bVIP ? " <span style=color:red>" + _mdb.Translate("V.I.P", token.eLang) + "</span>" : "") + ":</b> " + WebUtility.HtmlEncode(sClientName);
                    sMInfo += "<br />";

                    // With a reservation client, the phone line comes only from cMain.sTel1 and is
                    // left out when that is empty. Without one, the order client's dash-formatted
                    // phone is used.
                    if (cMain != null)
                    {
                        if (!string.IsNullOrEmpty(cMain.sTel1))
                        {
                            sMInfo += "<b>" + token.Dictionary.Translate("tel", token.eLang) + ":</b> " + WebUtility.HtmlEncode(cMain.sTel1);
                            sMInfo += "<br />";
                        }
                    }
                    else
                        if (sTel != null && sTel.Length > 0)
                        {
                            sMInfo += "<b>" + _mdb.Translate("tel", token.eLang) + ":</b> " + WebUtility.HtmlEncode(sTel);
                            sMInfo += "<br />";
                        }

                    if (iAgentId > 0)
                    {
                        CItem i = token.GetItem(iItemId);
                        string sAgentName = iAgentId.ToString();
                        try
                        {
                            sql = string.Format("select iClientId from Agents where iItemId = {0} and iAgentId = {1}", i.iParentItemId, iAgentId);
                            int iAgentClientId = 0;
                            iAgentClientId = _mdb.ExecuteIntScalar(sql);

                            if (iAgentClientId > 0)
                            {
                                sAgentName = _mdb.sClientName(i.iParentItemId, iAgentClientId);
                            }
                        }
                        catch { }

                        sMInfo += "<b>" + token.Dictionary.Translate("Agent", token.eLang) + ":</b> " + WebUtility.HtmlEncode(sAgentName);
                        sMInfo += "<br />";
                    }


                    if (sRemark.Length > 0 || sPrivateRemark.Length > 0 || sClientRemark.Length > 0)
                    {
                        sMInfo += "<b>" + token.Dictionary.Translate("Remarks", token.eLang) + ":</b> ";
                        sMInfo += "<br />";
                    }
                    if (sRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sRemark);
                        sMInfo += "<br />";
                    }
                    if (sPrivateRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sPrivateRemark);
                        sMInfo += "<br />";
                    }
                    if (sClientRemark.Length > 0)
                    {
                        sMInfo += WebUtility.HtmlEncode(sClientRemark);
                        sMInfo += "<br />";
                    }

                    // sMInfo always holds at least the reservation and client lines here, so the
                    // tooltip is always enabled for a booked cell.
                    if (sMInfo.Length > 0)
                    {
                        webBrowser2.Document.InvokeScript("SetbMoreInfo", new string[] { 1.ToString() });
                        webBrowser2.Document.InvokeScript("SetsMoreInfo", new string[] { sMInfo });
                    }

                    webBrowser2.Document.InvokeScript("Cell1_Click1_OnScript", new object[] { id[5] });
                }
                else
                {
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Guest)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    if (iOrderId == 0)
                    {
                        // Same rule as NonRoomCell_Click: if the cell date plus one day is before
                        // dt1, the user must confirm message 0x10 before a new order is started.
                        DateTime dt1 = dt.Now();
                        if ((Convert.ToDateTime(id[2]).AddDays(1.0) < dt1) && (CMsg.Show(_Settings.Token, _Settings.mdb.Msg(0x10, _Settings.Token.eLang), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel))
                        {
                            return;
                        }

                        if (iRoomId > 0 && iRoomId != 999)
                        {
                            if (iSubItemId == 0)
                            {
                                iSubItemId = _mdb.iSubItemId(iItemId, iRoomId);
                            }
                            
                            frmOrder f = new frmOrder(iItemId, iSubItemId, iRoomId, dtDate, _Settings.Token, _mdb);
                            // Unlike NonRoomCell_Click, both order forms opened from here get Args
                            // set to a CResChangedEventArgs<bool> built with true before they are
                            // shown.
                            f.Args = new CResChangedEventArgs<bool>(true);
                            f.bIsNotDialog = true;
                            f.Show();
                        }
                        else
                        {
                            frmOrder f = new frmOrder(iItemId, iSubItemId, dtDate, _Settings.Token, _mdb);
                            f.Args = new CResChangedEventArgs<bool>(true);
                            f.bIsNotDialog = true;
                            f.Show();
                        }
                    }
                }
            }
        }
        
    }
}
