/*
 * Turns clicks from the HTML calendar pages into actions. The id string is cleaned and split on
 * ';' and its first part picks a case, with any later parts used as arguments. The toolbar
 * dropdowns and panels live in webBrowser1. The display options and the divResButtons reservation
 * popup live in webBrowser2. Each case toggles a style, saves an option with _mdb.SetParam, moves
 * _dtDate, or reads the popup's attributes and passes them to a dialog, a CResActions call or a
 * GeneralEvent event, and most cases end with LoadCal. The cases share form state (_dtDate,
 * _ePeriodMode, the filter flags, _bNeedUpdate, _InMemoryList), and btPrint calls this method
 * again with "btUpdate" to save pending cleaning edits before it builds its report.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Xml.XPath;
using System.Xml.Xsl;

using EZdb;
using EZResMgr;
using MidaLia.Resources;
using EZMisc;
using EZCommon;
using EZMiscForms;
using EZMiscForms.Forms;
using EZResMgr.MyClasses;

namespace MidaLia
{
    public partial class CalendarRooms : System.Windows.Forms.Form
    {
        /// <summary>
        /// Entry point for every button, checkbox and radio click raised by the calendar pages. The
        /// first ';'-separated part of sId must match a case label exactly, and an id that matches
        /// no label falls into the default branch and does nothing. Because C# switch sections
        /// share one scope, locals declared in an earlier case (divResButtonsGRC, iResLineIdGRC,
        /// iReservationsLineId, sql) are only assigned, not declared again, in the later cases that
        /// reuse them.
        /// </summary>
        public void bt_Click(string sId)
        {
            // The id comes from page markup, so line breaks and outer spaces are removed first;
            // for example " Next\n" becomes "Next" and then matches its case.
            sId = sId.Replace("\n", "").Trim();

            // Runs before the id is looked at, so the token is marked for every click, including
            // ids that match no case.
            _Settings.Token.MarkSystemClicked();

            // These three locals are shared by all the reservation cases. iItemId is a short, so
            // each case parses it with Convert.ToInt16, and text above 32767 or non-numeric text
            // lands in that case's catch, which sets it to 0.
            short iItemId = 0;
            int iOrderId = 0;
            int iSubItemId = 0;

            // The id is split on ';', so "btPeriodMode;2" gives Id "btPeriodMode" and arr[1] "2".
            // btPeriodMode and RemarkKey read arr[1] outside any try, so those ids must always
            // carry an argument or an IndexOutOfRangeException leaves this method; HeaderDay reads
            // it inside a try.
            string[] arr = sId.Split(Convert.ToChar(";"));
            string Id = arr[0];

            switch (Id) 
            {
                // Shows or hides the GDateButtons panel by editing its inline style text. A null
                // style becomes "display:block", a style containing "none" has it replaced by
                // "block", and any other style has "block" replaced by "none", so "display:none"
                // and "display:block" swap on each click.
                case "GDate":
                    HtmlElement GDate = webBrowser1.Document.GetElementById("GDateButtons");
                    if (GDate.Style == null || GDate.Style.Contains("none"))
                    {
                        GDate.Style = (GDate.Style == null) ? "display:block" : GDate.Style.Replace("none", "block");
                    }
                    else
                    {
                        GDate.Style = GDate.Style.Replace("block", "none");
                    }
                    break;
                // Same show/hide toggle as GDate, applied to the ActionBtns panel in webBrowser1.
                case "btMore":
                    HtmlElement ActionBtns = webBrowser1.Document.GetElementById("ActionBtns");
                    if (ActionBtns.Style == null || ActionBtns.Style.Contains("none"))
                    {
                        ActionBtns.Style = (ActionBtns.Style == null) ? "display:block" : ActionBtns.Style.Replace("none", "block");
                    }
                    else
                    {
                        ActionBtns.Style = ActionBtns.Style.Replace("block", "none");
                    }
                    break;
                // Writes the period code from arr[1] into the ddlPeriodMode dropdown, then calls
                // ddl_Change with that element's id, so the button goes through the same path as
                // picking the period in the dropdown by hand.
                case "btPeriodMode":
                    HtmlElement ddlPeriodMode = webBrowser1.Document.GetElementById("ddlPeriodMode");
                    ddlPeriodMode.SetAttribute("value", arr[1]);
                    ddl_Change(ddlPeriodMode.Id);
                    break;
                // Works in two steps. When a rooms group is already selected (value other than
                // "0"), the click clears the group back to "0", refreshes through ddl_Change and
                // leaves the case without opening the finder. Only when no group is selected does
                // the list dialog open.
                case "btFindRoomsGroup":
                    HtmlElement ddlRoomsGroup = webBrowser1.Document.GetElementById("ddlRoomsGroup");
                    if (ddlRoomsGroup.GetAttribute("value") != "0")
                    {
                        ddlRoomsGroup.SetAttribute("value", "0");
                        ddl_Change(ddlRoomsGroup.Id);
                        break;
                    }
                    frmList FndFrm = new frmList(_Settings.Token, _mdb);
                    FndFrm.bHidebtNewClient = true;
                    FndFrm.Title = _mdb.Translate("Find", _Settings.Token.eLang) + " " + _mdb.Translate("RoomsGroup", _Settings.Token.eLang);
                    FndFrm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "List.xsl");
                    // The query text is taken from the named query "ClientList_Like" and its
                    // placeholders are replaced as plain text. The whole text is then split on '~'
                    // and the part at index 14 is kept, so the stored query must have at least
                    // fifteen '~'-separated parts, or the indexing throws.
                    string stSQL = _mdb.SQLQuery("ClientList_Like");
                    stSQL = stSQL.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                    stSQL = stSQL.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                    stSQL = stSQL.Split(Convert.ToChar("~"))[14];
                    string sFindWord = "";
                    string sIdVal = "";

                    FndFrm.sSQL = stSQL;

                    // bAllowZeroLengthFind lets the dialog run with an empty find word. sFindWord
                    // is always empty at this point, and doubling single quotes is how a word
                    // would be embedded in SQL text.
                    FndFrm.bAllowZeroLengthFind = true;
                    
                    FndFrm.sFindWord = sFindWord.Replace("'", "''");
                    FndFrm.ShowDialog();
                    if (FndFrm.DialogResult == DialogResult.OK)
                    {
                        try {
                            // The dialog's return value uses '^' as a separator, which is changed
                            // to ';'. If sRetVal is null, Replace throws and the catch sets "0".
                            // That non-empty value passes the length check below, so the group is
                            // set to "0" and the filter is cleared.
                            sIdVal = (FndFrm.sRetVal).Replace("^", ";");
                        }
                        catch {
                            sIdVal = "0";
                        }
                        // An empty return string leaves the dropdown untouched. Any other string,
                        // including the "0" fallback, is written into ddlRoomsGroup and refreshed
                        // through ddl_Change.
                        if (sIdVal.Length > 0)
                        {
                            ddlRoomsGroup = webBrowser1.Document.GetElementById("ddlRoomsGroup");
                            ddlRoomsGroup.SetAttribute("value", sIdVal);
                            ddl_Change(ddlRoomsGroup.Id);
                        }
                    }
                    break;
                // Builds a pick list of sub items whose iQty is above zero and writes the chosen
                // key into the ddlSubItemId dropdown.
                case "btFindSI":
                    string txt = "";
                    string sVal = "0";
                    
                    HtmlElement ddlSubItemId = webBrowser1.Document.GetElementById("ddlSubItemId");
                    string sql;
                    // Three query shapes follow. A head office lists the sub items of every item,
                    // ordered by item and then name. A token whose branch id is 0 lists only its
                    // own item. Any other branch lists its own item limited to that branch, with
                    // the ids formatted into the SQL text.
                    if (_Token.bHeadOffice)
                        sql = "select iItemId, iSubItemId, sName from SubItems where iQty > 0 Order by iItemId, sName";
                    else if (_Token.Item.ItemBranchs.iItemBranchId == 0)
                        sql = String.Format("select iSubItemId, sName from SubItems where iItemId = {0} and iQty > 0 Order by sName",
                        _Token.iItemId);
                    else
                        sql = String.Format("select iSubItemId, sName from SubItems where iItemId = {0} and iQty > 0 and iItemBranchId = {1} Order by sName",
                        _Token.iItemId,
                        _Token.Item.ItemBranchs.iItemBranchId);
                    DataSet dsSS = _mdb.ds(sql);
                    ArrayList aSS = new ArrayList();
                    DataRow daRow;
                    CListItemPlusDefValue Ssi = new CListItemPlusDefValue();

                    // The first entry always has key "0" and a translated "remove Filter" label,
                    // so picking it writes "0" to the dropdown and removes the sub-item filter.
                    Ssi.sKey = "0";
                    Ssi.sText = _Token.Dictionary.Translate("remove") + " " + _Token.Dictionary.Translate("Filter");
                    aSS.Add(Ssi);

                    for (int i = 0; i < dsSS.Tables[0].Rows.Count; i++)
                    {
                        daRow = dsSS.Tables[0].Rows[i];
                        Ssi = new CListItemPlusDefValue();
                        Ssi.sKey = daRow["iSubItemId"].ToString();
                        // Head-office rows include the item id so that same-named sub items of
                        // different items can be told apart; item 12 with name "Suite" shows as
                        // "12 - Suite", while other tokens show only the name.
                        Ssi.sText = (_Token.bHeadOffice ? (daRow["iItemId"].ToString() + " - ") : "") + daRow["sName"].ToString();
                        aSS.Add(Ssi);
                    }

                    // The selection dialog opens at the mouse position, 5 pixels up and to the
                    // left, so it appears under the cursor that clicked.
                    Point PP = Cursor.Position;

                    DlgTouchScreen_SelectItemFromList dlgSubItems = new DlgTouchScreen_SelectItemFromList(_Token, _mdb, PP.X - 5, PP.Y - 5);
                    dlgSubItems.sCaption = _Token.Dictionary.Translate("select", _Token.eLang) + " " + _Token.Dictionary.Translate("SubItems", _Token.eLang);
                    dlgSubItems.Lst = aSS;
                    dlgSubItems.bMultiLineSelection = false;
                    dlgSubItems.bIsTouchScreen = false;
                    dlgSubItems.ShowDialog();
                    if (dlgSubItems.DialogResult == DialogResult.OK)
                    {
                        // Multi-line selection is off, and each pass assigns txt from the current
                        // entry, so the value that reaches the dropdown is the key of the last
                        // entry in aRetVal. An empty aRetVal leaves txt as "", and "" is written
                        // to the dropdown.
                        for (int i = 0; i < dlgSubItems.aRetVal.Length; i++)
                        {
                            if (i == 0)
                                txt += ";";
                            txt = ((CListItemPlusDefValue)dlgSubItems.aRetVal.GetValue(i)).sKey;
                        }
                        sVal = txt;
                        ddlSubItemId = webBrowser1.Document.GetElementById("ddlSubItemId");
                        ddlSubItemId.SetAttribute("value", sVal);
                        ddl_Change(ddlSubItemId.Id);
                    }

                    break;
                // The checkbox state is read from webBrowser2, stored as the bShowRoomBoard
                // parameter ("True" or "False"), and the calendar is rebuilt with LoadCal.
                case "bShowRoomBoard":
                    bool bEchNameGetColor = false;
                    string chksb = webBrowser2.Document.GetElementById("bShowRoomBoard").GetAttribute("checked");
                    // The checked attribute's text is compared with true.ToString(), which is
                    // "True". Any other text, including an empty string, counts as unchecked.
                    bEchNameGetColor = chksb == true.ToString() ? true : false;
                    _mdb.SetParam("bShowRoomBoard", bEchNameGetColor.ToString());
                    LoadCal();
                    break;
                // Only the first radio, "rdGridLineHeight;0", is examined. When it is checked
                // sHight is "0", otherwise it is "27", and the stored flag is whether sHight is
                // "27". So the first radio saves "False" and any other choice saves "True".
                case "rdGridLineHeight":
                    string chk = webBrowser2.Document.GetElementById("rdGridLineHeight;0").GetAttribute("checked");
                    string sHight;
                    if (chk == true.ToString())
                    {
                        sHight = "0";
                    }
                    else
                    {
                        sHight = "27";
                    }
                    _mdb.SetParam("bRoomBoard_CellDblHeight", (sHight == "27").ToString());
                    LoadCal();
                    break;
                // Hides the reservation popup, reads the reservation's identifiers from attributes
                // stored on the divResButtons element, and raises "GuestRegCard" when a
                // reservations-line id was found.
                case "btGuestRegCard":
                    HtmlElement divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    // The popup must carry an inline style here. A null Style makes Replace throw
                    // before any attribute is read, and that exception is not caught in this case.
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");

                    int iReservationsLineIdGRC = 0;
                    int iResLineIdGRC = 0;
                    // dtResDateGRC keeps dt.Now() when the dtDate attribute is missing or
                    // unparsable, because that catch is empty.
                    DateTime dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        dtResDateGRC = Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        // A res-line id that cannot be parsed as a short becomes -1 rather than 0,
                        // and that -1 changes the third field of the event payload below.
                        iResLineIdGRC = Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                        iResLineIdGRC = -1;
                    }
                    try
                    {
                        iReservationsLineIdGRC = Convert.ToInt32(divResButtonsGRC.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                        iReservationsLineIdGRC = 0;
                    }
                    // A missing or non-positive iReservationsLineId means no event is raised, and
                    // the click only hides the popup.
                    if (iReservationsLineIdGRC > 0)
                    {
                        Cursor = Cursors.WaitCursor;
                        _Token.GeneralEvent.RaiseEvent("GuestRegCard", (iItemId.ToString() + ";" +
                            iOrderId.ToString() + ";" + (iResLineIdGRC == -1 ? -1 : iReservationsLineIdGRC).ToString() + ";" + iReservationsLineIdGRC.ToString()));
                        Cursor = Cursors.Default;
                    }
                    break;
                // Hides the popup, parses the reservation attributes with per-field fallbacks, and
                // raises "btAddExtras" for handlers elsewhere. This case has no Receptionist
                // permission check.
                case "btAddExtras":
                    HtmlElement divResButtonsAE = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsAE.Style = divResButtonsAE.Style.Replace("block", "none");

                    int iReservationsLineIdAE = 0;
                    int iResLineIdAE = 0;
                    short iRoomStatusAE = 0;
                    DateTime dtResDateAE = dt.Now();
                    bool blPaidAE = false;
                    bool blCoupon = false;
                    bool blCouponRecieved = false;

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsAE.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        iReservationsLineIdAE = Convert.ToInt32(divResButtonsAE.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                        iReservationsLineIdAE = 0;
                    }
                    try
                    {
                        iSubItemId = Convert.ToInt32(divResButtonsAE.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsAE.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        dtResDateAE = Convert.ToDateTime(divResButtonsAE.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsAE.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        // An unreadable res-line id becomes -1, and that -1 is passed on as the
                        // fourth field of the payload.
                        iResLineIdAE = Convert.ToInt16(divResButtonsAE.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                        iResLineIdAE = -1;
                    }
                    try
                    {
                        blPaidAE = divResButtonsAE.GetAttribute("bPaid") == "1";
                    }
                    catch
                    {
                    }
                    try
                    {
                        iRoomStatusAE = Convert.ToInt16(divResButtonsAE.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        blCoupon = (divResButtonsAE.GetAttribute("bCoupon") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        blCouponRecieved = (divResButtonsAE.GetAttribute("bCouponRecieved") == "1");
                    }
                    catch
                    {
                    }

                    // The payload is "item;order;bookings;resLine;shortDate;reservationsLine",
                    // with bookings always 0, for example "3;120;0;2;<short date>;845". The date
                    // text follows the current culture's short date format.
                    short iBookings = 0;
                    _Settings.Token.GeneralEvent.RaiseEvent("btAddExtras", 
                        iItemId + ";" + iOrderId + ";" + iBookings + ";" + iResLineIdAE + ";"
                        + dtResDateAE.ToShortDateString() + ";" + iReservationsLineIdAE);
                    break;
                // Raises "btRoomingList" with "item;order;0". Unlike the other popup actions, this
                // case leaves divResButtons visible.
                case "btRoomingList":
                    HtmlElement divResButtonsRoomingList = webBrowser2.Document.GetElementById("divResButtons");

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsRoomingList.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsRoomingList.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }

                    short iEvent = 0;
                    _Settings.Token.GeneralEvent.RaiseEvent("btRoomingList", 
                        iItemId + ";" + iOrderId + ";" + iEvent);
                    break;
                // Saves the persons-count checkbox as the bShowPersonsCount parameter and rebuilds
                // the calendar with LoadCal.
                case "bShowPersonsCount":
                    string chkst = webBrowser2.Document.GetElementById("bShowPersonsCount").GetAttribute("checked");
                    bool bShowPersonsCount = (chkst == true.ToString() ? true : false);
                    _mdb.SetParam("bShowPersonsCount", bShowPersonsCount.ToString());
                    LoadCal();
                    break;
                // Saves whether btToday should open one day early. btToday reads this same
                // parameter name back with _mdb.GetParam.
                case "bOnToday_Show_Yesturday":
                    string Changeck = webBrowser2.Document.GetElementById("bOnToday_Show_Yesturday").GetAttribute("checked");
                    bool bOnToday_Show_Yesturday = (Changeck == true.ToString());
                    _mdb.SetParam("bOnToday_Show_Yesturday", bOnToday_Show_Yesturday.ToString());
                    LoadCal();
                    break;
                // Saves the weekly-start checkbox as a parameter before LoadCal rebuilds the
                // calendar.
                case "bWeeklyAllwaysFromSunday":
                    string ChangeWeekly = webBrowser2.Document.GetElementById("bWeeklyAllwaysFromSunday").GetAttribute("checked");
                    bool bWeeklyAllwaysFromSunday = (ChangeWeekly == true.ToString());
                    _mdb.SetParam("bWeeklyAllwaysFromSunday", bWeeklyAllwaysFromSunday.ToString());
                    LoadCal();
                    break;
                // Unlike the other checkboxes, this option is set directly on
                // _RoomCal.ShowImgOnMonthly instead of being passed to _mdb.SetParam, and then
                // LoadCal runs.
                case "bShowImgOnMonthly":
                    string ChangeMonthly = webBrowser2.Document.GetElementById("bShowImgOnMonthly").GetAttribute("checked");
                    bool bShowImgOnMonthly = (ChangeMonthly == true.ToString());
                    this._RoomCal.ShowImgOnMonthly = bShowImgOnMonthly;
                    LoadCal();
                    break;
                // Hides the popup and raises "btShowResHistory" with
                // "item;order;0;reservationsLine", using 0 for any id that cannot be parsed.
                case "btRoomHistory":
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    // Declared here and only assigned in the btBlockRoom and btCheckOut cases
                    // below, because all switch sections share one scope.
                    int iReservationsLineId = 0;

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        iReservationsLineId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                        iReservationsLineId = 0;
                    }
                    short iEventRH = 0;
                    _Settings.Token.GeneralEvent.RaiseEvent("btShowResHistory", iItemId + ";" + iOrderId + ";" + iEventRH + ";" + iReservationsLineId);
                    break;
                // Receptionists get an "Access denied" message and nothing else happens. For other
                // users the reservation ids are read from the popup and the room is blocked either
                // directly or through an event.
                case "btBlockRoom":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");

                    iOrderId = 0;
                    iReservationsLineId = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        iReservationsLineId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                        iReservationsLineId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        dtResDateGRC = Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iResLineIdGRC = Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                        // As in the other cases, an unreadable res-line id becomes -1. The cast to
                        // short below keeps that value, because it came from ToInt16 or is -1.
                        iResLineIdGRC = -1;
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bCoupon") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bCouponRecieved") == "1");
                    }
                    catch
                    {
                    }
                    short iEventBR = 0;
                    // When an in-memory reservation list exists, the block is done here through
                    // CResActions.btBlockRoom. Otherwise the ids go out in a "btBlockRoom" event
                    // for another handler to process.
                    if (_InMemoryList != null)
                    {
                        short newRoomId = 0;
                        int iIsAdded = 0;
                        if (CResActions.btBlockRoom(_Settings.Token, _mdb, iItemId, iOrderId, (short)iResLineIdGRC, iReservationsLineId
                            , eOrderLineType_t.Res, out newRoomId, out iIsAdded))
                        {
                            // iIsAdded 0 means only the room of an existing line changed, so the
                            // cached line gets newRoomId in place without a reload. Any other
                            // value refills the whole list with Fill(true). The calendar is
                            // redrawn only when btBlockRoom returned true.
                            if (iIsAdded == 0)
                            {
                                CCalendarRooms_InMemoryList_Line row = _InMemoryList.GetLine(iItemId, iReservationsLineId);
                                if (row != null)
                                {
                                    row.i_RoomId = newRoomId;
                                }
                            }
                            else if (_InMemoryList != null)
                            {
                                _InMemoryList.Fill(true);
                            }

                            LoadCal();
                        }
                    }
                    else
                    {
                        // The payload is "item;order;0;resLine;shortDate;reservationsLine", the
                        // same layout btAddExtras sends.
                        _Settings.Token.GeneralEvent.RaiseEvent("btBlockRoom", 
                            iItemId + ";" + iOrderId + ";" + iEventBR + ";" + iResLineIdGRC + ";"
                            + dtResDateGRC.ToShortDateString() + ";" + iReservationsLineId);
                    }
                    break;
                // Opens the remark editor for one day of the calendar header, with Receptionists
                // refused. arr[1] is the day's offset from _RoomCal.dtStart; with an offset of "3"
                // the remark belongs to the fourth day shown. The calendar reloads only when the
                // dialog returns OK.
                case "RemarkKey":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    // The offset is parsed with Convert.ToInt16, so it must be numeric text within
                    // the short range. The resulting date is passed through CMisc.ToInt32 to get
                    // the remark key.
                    int iDate = EZMisc.CMisc.ToInt32(_RoomCal.dtStart.AddDays(Convert.ToInt16(arr[1])));
                    iItemId = _Settings.Token.iItemId;

                    EZResMgr.Forms.Remark RemarkFrm = new EZResMgr.Forms.Remark(_Settings.Token, _mdb, iItemId, etblTextRefType_t.DatesTxts, iDate);
                    RemarkFrm.Name = _mdb.Translate("Day", _Settings.Token.eLang) + " - " + _mdb.Translate("Remark", _Settings.Token.eLang);
                    
                    RemarkFrm.ShowDialog();
                    if (RemarkFrm.DialogResult == DialogResult.OK)
                        LoadCal();

                    break;
                // Works as a toggle. With neither filter active it opens DialogFilter; with either
                // filter active the click turns both off and reloads, leaving the stored dates and
                // _iFilterCategories untouched.
                case "btFilter":
                    if (!_bFilterRoomsByVacancyDates && !_bFilterCategories)
                    {
                        MidaLia.Forms.DialogFilter frmFilter = new MidaLia.Forms.DialogFilter(_Settings.Token, _mdb);
                        frmFilter.ShowDialog();
                        if (frmFilter.DialogResult != DialogResult.OK)
                            break;
                        // A start date after 2001-01-01 turns the vacancy filter on, so an earlier
                        // default date from the dialog means no date filter. The category filter
                        // is on whenever iCategories is above zero.
                        _bFilterRoomsByVacancyDates = (frmFilter.dtStart > Convert.ToDateTime("2001-01-01"));
                        _bFilterCategories = (frmFilter.iCategories > 0);
                        if (_bFilterRoomsByVacancyDates)
                        {
                            _dtFilterVacancyStart = frmFilter.dtStart;
                            // The vacancy end is stored as the dialog end minus one day and is not
                            // allowed to fall before the start. A start on the 10th and an end on
                            // the 12th give 10th to 11th, while equal start and end give 9th,
                            // which is raised back to the 10th.
                            _dtFilterVacancyEnd = frmFilter.dtEnd.AddDays(-1);
                            if (_dtFilterVacancyEnd < _dtFilterVacancyStart)
                                _dtFilterVacancyEnd = _dtFilterVacancyStart;
                            // The calendar date moves to the day before the filter start, so the
                            // first vacancy day is not the first column shown.
                            _dtDate = frmFilter.dtStart.AddDays(-1);
                        }
                        // Assigned even when it is zero; the on/off state is decided by
                        // _bFilterCategories, not by this value.
                        _iFilterCategories = frmFilter.iCategories;
                        LoadCal();
                    }
                    else
                    {
                        _bFilterRoomsByVacancyDates = _bFilterCategories = false;
                        LoadCal();
                    }
                    break;
                // Steps back one period: a month, 7 days, 14 days, or one day in Day mode and any
                // other mode.
                case "Prev":
                    if (_ePeriodMode == ePeriod_t.Month)
                        _dtDate = _dtDate.AddMonths(-1);
                    else if (_ePeriodMode == ePeriod_t.Week)
                        _dtDate = _dtDate.AddDays(-7);
                    else if (_ePeriodMode == ePeriod_t.Biweekly)
                        _dtDate = _dtDate.AddDays(-14);
                    else
                        _dtDate = _dtDate.AddDays(-1);
                    // For Clerks whose parent item has bClerkCanNotSeeBackwards set to "True", a
                    // date more than 8 days in the past snaps to today at midnight. For example,
                    // moving back a week to 12 days ago lands on today. Next has no such check
                    // because it only moves forward.
                    if(_Settings.Token.eUserPermission == eUserPermission_t.Clerk 
                        && _mdb.GetParam(_Settings.Token.iParentItemId, "bClerkCanNotSeeBackwards") == "True")
                        if(_dtDate < DateTime.Now.AddDays(-8))
                            _dtDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());

                    LoadCal();
                    break;
                // Steps forward by the same period sizes Prev uses, with no clerk restriction.
                case "Next":
                    if (_ePeriodMode == ePeriod_t.Month)
                        _dtDate = _dtDate.AddMonths(1);
                    else if (_ePeriodMode == ePeriod_t.Week)
                        _dtDate = _dtDate.AddDays(7);
                    else if (_ePeriodMode == ePeriod_t.Biweekly)
                        _dtDate = _dtDate.AddDays(14);
                    else
                        _dtDate = _dtDate.AddDays(1);
                    LoadCal();
                    break;
                // Jumps to today at midnight. Outside Day mode, when the bOnToday_Show_Yesturday
                // parameter is "True", it starts one day earlier so yesterday stays in view. This
                // parameter is read without an item id, unlike the clerk setting.
                case "btToday":
                    _dtDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());

                    if (_ePeriodMode != ePeriod_t.Day && _mdb.GetParam("bOnToday_Show_Yesturday") == "True")
                        _dtDate = _dtDate.AddDays(-1);

                    LoadCal();
                    break;
                // Opens a date picker near the mouse and moves the calendar to the chosen date.
                case "MoveToDate":
                    int X;
                    int Y;

                    try
                    {
                        this.Cursor = new Cursor(Cursor.Current.Handle);

                        Point pp = Cursor.Position;
                        // The picker opens 20 pixels up and left of the cursor. If reading the
                        // cursor throws, both coordinates fall back to 200.
                        X = pp.X - 20;
                        Y = pp.Y - 20;
                    }
                    catch
                    {
                        Y = X = 200;
                    }
                    
                    frmCalendar1 frmCal = new frmCalendar1(_Settings.Token, _mdb, X, Y);
                    frmCal.dt = _dtDate;
                    // The picker will not go back more than 12 years. A chosen date is then held
                    // to the same clerk limit Prev uses.
                    frmCal.MinDt = EZCommon.dt.Now().AddYears(-12);
                    frmCal.ShowDialog();
                    if (frmCal.DialogResult == DialogResult.OK)
                    {
                        _dtDate = frmCal.dt;

                        if (_Settings.Token.eUserPermission == eUserPermission_t.Clerk
                            && _mdb.GetParam(_Settings.Token.iParentItemId, "bClerkCanNotSeeBackwards") == "True")
                            if (_dtDate < DateTime.Now.AddDays(-8))
                                _dtDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());

                        LoadCal();
                    }
                    break;
                // Clicking a day header zooms into that day. In Month, Week and Biweekly modes
                // arr[1] is parsed as the new _dtDate; a bad date is ignored in Month mode and
                // logged in the weekly modes. In Day mode _dtDate does not change.
                case "HeaderDay":
                    if (_ePeriodMode == ePeriod_t.Month)
                    {
                        try
                        {
                            _dtDate = Convert.ToDateTime(arr[1]);
                        }
                        catch
                        {
                        }
                    }
                    else if (_ePeriodMode == ePeriod_t.Week || _ePeriodMode == ePeriod_t.Biweekly)
                    {
                        try
                        {
                            _dtDate = Convert.ToDateTime(arr[1]);
                        }
                        catch(Exception ex)
                        {
                            CLogger.LogErr("CalendarRomms.bt_Click.HeaderDay1", ex);
                        }
                    }

                    HtmlElement ddlPeriodMode1 = webBrowser1.Document.GetElementById("ddlPeriodMode");
                    // The dropdown is set to the Day period's integer code and ddl_Change runs, so
                    // every header click ends in Day view through the normal dropdown path.
                    ddlPeriodMode1.SetAttribute("value", ((Int32)ePeriod_t.Day).ToString());

                    ddl_Change("ddlPeriodMode");
                    break;
                // Builds the XML for the printable room report, adds day headers and day remarks,
                // and shows it through an XSL transform. Any exception inside the try is logged as
                // "CalendarRooms.btClick0" and no report is shown.
                case "btPrint":
                    int iPreFilter = 0;
                    int iFilterOrderId = 0;
                    // Pending cleaning choices are saved first by running the btUpdate case
                    // recursively, so the printed report includes them.
                    if (_bNeedUpdate)
                        this.bt_Click("btUpdate");
                    if (_ePeriodMode == ePeriod_t.Day)
                    {
                        // Only in Day view of the Calender mode does the rooming-list dialog
                        // appear. Cancelling it ends the print.
                        if (_eRoomCalMode == eRoomCalMode_t.Calender)
                        {
                            MidaLia.Forms.RoomingListPringDlg RLPD = new MidaLia.Forms.RoomingListPringDlg(_Settings);
                            RLPD.dtDate = _dtDate;
                            RLPD.ShowDialog();
                            if (RLPD.DialogResult == DialogResult.OK)
                            {
                                iPreFilter = RLPD.iFilter;
                                // Filter code 2 also takes an order id. If no order was chosen (id
                                // 0), the code falls back to 1.
                                if (iPreFilter == 2)
                                {
                                    iFilterOrderId = RLPD.iFilterOrderId;

                                    if (iFilterOrderId == 0)
                                        iPreFilter = 1;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // dt2 and dt1 start as the shown date. In the non-Day branch below they become
                    // the first and last days of the printed period; in Day mode both stay on
                    // _dtDate.
                    DateTime dt1 = _dtDate;
                    DateTime dt2 = _dtDate;
                    CRoomCalendar roomsRpt = new CRoomCalendar(_Settings,_eRoomCalMode,_lstSubItems);

                    try
                    {
                        roomsRpt._Filter = _Filter;

                        HtmlElement ddlRoomsGroup11 = webBrowser1.Document.GetElementById("ddlRoomsGroup");
                        if (ddlRoomsGroup11 != null)
                        {
                            try
                            {
                                string x = (ddlRoomsGroup11.GetAttribute("value"));
                                int IntVal = Convert.ToInt32(x);
                            }
                            catch
                            {
                            }
                        }

                        // Init must run before Fill. Cleaning rows are added only in Cleanings
                        // mode or in the Calender Day view.
                        roomsRpt.Init(_dtDate,_ePeriodMode,_eRoomCalMode); 

                        roomsRpt.Fill(_dtDate);

                        if (_eRoomCalMode == eRoomCalMode_t.Cleanings || (_eRoomCalMode == eRoomCalMode_t.Calender && _ePeriodMode == ePeriod_t.Day))
                        {
                            roomsRpt.FillCleanings(_mdb, _Settings.Token.iItemId);
                        }

                        string xml = roomsRpt.GetXml(_ePeriodMode);
                        // Extra values are placed by replacing the literal "<NewDataSet>" tag in
                        // GetXml's output. If that exact tag is missing, nothing is inserted.
                        xml = xml.Replace("<NewDataSet>", "<NewDataSet><iPreFilter>" + iPreFilter.ToString() + "</iPreFilter>");

                        // The order id is placed right after the closing iPreFilter tag that was
                        // just inserted. With filter 2 and order 120 the start reads
                        // "<NewDataSet><iPreFilter>2</iPreFilter><iFilterOrderId>120</iFilterOrderId>".
                        if (iPreFilter == 2)
                            xml = xml.Replace("</iPreFilter>", "</iPreFilter><iFilterOrderId>" + iFilterOrderId.ToString()
                                + "</iFilterOrderId>");

                        string DayRpt = "";
                        string sDayRpt = "";

                        // The Day-mode title is the short date, a fixed label, a one-letter mark
                        // for the weekday taken from the switch below, and a closing apostrophe.
                        if (_ePeriodMode == ePeriod_t.Day)
                        {
                            DayRpt = _dtDate.ToShortDateString() + " - יום ";
                            switch (_dtDate.DayOfWeek)
                            {
                                case DayOfWeek.Sunday:
                                    DayRpt += "א";
                                    break;
                                case DayOfWeek.Monday:
                                    DayRpt += "ב";
                                    break;
                                case DayOfWeek.Tuesday:
                                    DayRpt += "ג";
                                    break;
                                case DayOfWeek.Wednesday:
                                    DayRpt += "ד";
                                    break;
                                case DayOfWeek.Thursday:
                                    DayRpt += "ה";
                                    break;
                                case DayOfWeek.Friday:
                                    DayRpt += "ו";
                                    break;
                                case DayOfWeek.Saturday:
                                    DayRpt += "ש";
                                    break;
                            }
                            DayRpt += "'";
                        }
                        else
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            CDateTime dtDayRpt = new CDateTime();

                            // The helper starts from _dtDate. Only Month mode moves it to the
                            // first of the month, so Week and Biweekly ranges begin on _dtDate
                            // itself.
                            dtDayRpt.SetDate(_dtDate);
                            

                            if (_ePeriodMode == ePeriod_t.Month)
                            {
                                
                                dtDayRpt.SetFirstDayOfMonth();
                                dt1 = dtDayRpt.dtDate;
                                // dt1 becomes the first day after the period. The steps below
                                // remove its time and subtract one day, giving the last day of the
                                // period. For a month starting on the 1st with 30 days, dt1 ends
                                // on the 30th.
                                dt1 = dt1.AddMonths(1);

                                DayRpt=_mdb.Translate("RoomingList",_Settings.Token.eLang)
                                    + " - " + _dtDate.Month + "/" + _dtDate.Year;
              
                            }
                            else if (_ePeriodMode == ePeriod_t.Week)
                            {
                                dt1 = dtDayRpt.dtDate;
                                // A week starting on the 10th gives dt1 the 17th, which becomes
                                // the 16th after the one-day step back: seven days in all.
                                dt1 = dt1.AddDays(7);
                            }

                            else 
                            {
                                // Any mode other than Month and Week takes this branch and gets a
                                // 14-day range.
                                dt1 = dtDayRpt.dtDate;
                                dt1 = dt1.AddDays(14);
                            }


                            // dt2 is the first day of the period, and both bounds are reduced to
                            // midnight by round-tripping through short-date text so the day loop
                            // and remark offsets use whole days.
                            dt2 = dtDayRpt.dtDate;
                            dt2 = Convert.ToDateTime(dt2.ToShortDateString());
                            dt1 = Convert.ToDateTime(dt1.ToShortDateString());
                            dt1 = dt1.AddDays(-1);

                            if (_ePeriodMode == ePeriod_t.Week || _ePeriodMode == ePeriod_t.Biweekly)
                            {
                                // The weekly title shows dt1, the last day, followed by dt2, the
                                // first day.
                                DayRpt = _mdb.Translate("RoomingList", _Settings.Token.eLang) + " - "
                                    + dt1.ToShortDateString() + " - " + dt2.ToShortDateString();
                            }
                        

                            int FirstDayOfWeek = 1;
                            try
                            {
                                // The FirstDayOfWeek parameter of the parent item decides which
                                // days are marked as weekend. An unreadable value falls back to 1.
                                FirstDayOfWeek = Convert.ToInt32(_Settings.mdb.GetParam(_Settings.Token.iParentItemId, "FirstDayOfWeek"));
                            }
                            catch
                            {
                                FirstDayOfWeek = 1;
                            }

                            // Adds one <Day> element for each date from dt2 through dt1 inclusive,
                            // so a week yields seven elements and a 30-day month yields thirty.
                            for (DateTime dt = dt2; dt <= dt1; dt = dt.AddDays(1))
                            {
                                sb.Append("<Day>");

                                sb.Append("<D>");
                                // Month mode shows a two-digit day, so the 7th becomes "07". Other
                                // modes show the short date with "/" and the year removed, which
                                // shortens only short-date formats that end in "/year".
                                if (_ePeriodMode == ePeriod_t.Month)
                                    sb.Append(dt.Day.ToString().Length < 2 ? "0" + dt.Day.ToString() : dt.Day.ToString());
                                else
                                    sb.Append(dt.ToShortDateString().Replace("/" + dt.Year.ToString(), ""));
                                sb.Append("</D>");
                                sb.Append("<WD>" + CMisc.sDayOfWeek(Convert.ToInt32(dt.DayOfWeek), _Settings.Token.eLang) + "</WD>");

                                // FirstDayOfWeek 1 marks Thursday and Friday as weekend and 2
                                // marks Friday and Saturday. Any other value marks no day.
                                if ((FirstDayOfWeek == 1 && (dt.DayOfWeek == DayOfWeek.Thursday || dt.DayOfWeek == DayOfWeek.Friday))
                                    || (FirstDayOfWeek == 2 && (dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Friday)))
                                    sb.Append("<bWeekEnd>1</bWeekEnd>");
                                sb.Append("</Day>");
                            }
                            sDayRpt = sb.ToString();
                        }
                        // This second insertion at "<NewDataSet>" places bForPrint, the title and
                        // the day list before the iPreFilter elements added earlier.
                        xml = xml.Replace("<NewDataSet>", "<NewDataSet><bForPrint>1</bForPrint><sRpt>" + DayRpt + "</sRpt>" + sDayRpt);

                        DataSet ds1 = null;

                        System.Text.StringBuilder sbRemark = new System.Text.StringBuilder();

                        Array aRemark = null;
                        try
                        {
                            // Date remarks are keyed by whole days since 2000-01-01. lDt1 is the
                            // key of the first printed day and lDt2 the key of the last, and the
                            // array gets one empty slot per printed day.
                            int lDt1 = (dt2 - Convert.ToDateTime("2000-01-01")).Days;
                            int lDt2 = (dt1 - Convert.ToDateTime("2000-01-01")).Days;

                            aRemark = Array.CreateInstance(typeof(String), lDt2 - lDt1 + 1);
                            for (int i = 0; i < aRemark.Length; i++)
                            {
                                aRemark.SetValue("",i);
                            }

                            sDayRpt = "select iRefId, sRemark from tblRemarks where iItemId = @iItemId and iRefType = @iRefType and iRefId >= @iDtStart and iRefId <= @iDtEnd order by iRefId";
                            
                            // A head-office station reads remarks stored under the parent item;
                            // any other station uses its own item id. The values are substituted
                            // into the SQL as text.
                            sDayRpt = sDayRpt.Replace("@iItemId", (!_Settings.Token.bHeadOfficeStation
                                ? _Settings.Token.iItemId : _Settings.Token.iParentItemId).ToString());
                            sDayRpt = sDayRpt.Replace("@iRefType", ((int)etblTextRefType_t.DatesTxts).ToString());
                            sDayRpt = sDayRpt.Replace("@iDtStart", lDt1.ToString());
                            sDayRpt = sDayRpt.Replace("@iDtEnd", lDt2.ToString());

                            ds1 = _mdb.ds(sDayRpt);
                            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                            {
                                Int32 iint = Convert.ToInt32(ds1.Tables[0].Rows[i]["iRefId"]);
                                DateTime tdt = Convert.ToDateTime("2000-01-01");
                                tdt = tdt.AddDays(iint);
                                string iRemark = ds1.Tables[0].Rows[i]["sRemark"].ToString();
                                // Each remark goes into the slot matching its offset from the
                                // first day; a remark for the third day after dt2 fills slot 3. An
                                // exception anywhere in the try, for example an index outside the
                                // array, is logged and stops the remaining rows, while the slots
                                // already filled stay.
                                int iPos = (int)(tdt - dt2).Days;
                                aRemark.SetValue(iRemark, iPos);
                            }
                        }
                        catch (Exception ex)
                        {
                            CLogger.LogErr("CalendarRooms.DayRemarks", ex);
                        }
                        // The Remarks block is added only when the query returned rows. It then
                        // has one <Day> per printed day, with each '\n'-separated line
                        // XML-escaped, and an empty slot yields one empty RemarkLine. It is
                        // inserted just before the closing tag.
                        if (ds1 != null && ds1.Tables[0].Rows.Count > 0)
                        {
                            sbRemark.Append("<Remarks>");
                            for (int i = 0; i < aRemark.Length; i++)
                            {
                                sbRemark.Append("<Day>");
                                string[] sLines = aRemark.GetValue(i).ToString().Split(Convert.ToChar("\n"));
                                for (int j = 0; j < sLines.Length; j++)
                                {
                                    sbRemark.Append("<Remark><RemarkLine>");
                                    sbRemark.Append(System.Security.SecurityElement.Escape(sLines[j]));
                                    sbRemark.Append("</RemarkLine></Remark>");
                                }
                                sbRemark.Append("</Day>");
                            }
                            sbRemark.Append("</Remarks>");
                            xml = xml.Replace("</NewDataSet>", sbRemark.ToString() + "</NewDataSet>");
                        }


                        frmSimpleHtml Frm = new frmSimpleHtml(_Settings.Token);
                        string sTitle = "CalendarRooms";
                        Frm.sTitle = _mdb.Translate(sTitle, _Settings.Token.eLang);
                        if (_eRoomCalMode == eRoomCalMode_t.Cleanings)
                            Frm.sTitle = this.Text;
                        // The stylesheet is "CalendarRoomsRpt.xsl", or
                        // "CalendarRoomsCleaningsRpt.xsl" in Cleanings mode. Cleanings mode also
                        // uses the form's own caption as the title.
                        Frm.sXslPath = XslFactory.XmlXslPath(_Settings.Token, _mdb, _Settings.Token.eLang, sTitle + (_eRoomCalMode == eRoomCalMode_t.Cleanings ? "Cleanings" : "") + "Rpt.xsl");

                        Frm.sXML = xml;
                        Frm.eType = eSimpleHtml_t.Rpt;
                        Frm.LoadHtml(0, 0, _Settings.mdb);
                        Frm.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("CalendarRooms.btClick0", ex);
                    }
                    break;
                // Finds the client of the selected reservation and opens the client editor, with
                // Receptionists refused.
                case "btFrmClient":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    
                    string sVlNameGRC = divResButtonsGRC.GetAttribute("name");
                    string[] arrNameGRC = sVlNameGRC.Split(Convert.ToChar("_"));
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    int iClientId = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iResLineIdGRC = Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                        iResLineIdGRC = -1;
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }

                    // The client is looked up first on the active reservation line (iLineStatus 1,
                    // iLineType 0) for this order and res line. Only when that gives 0 does the
                    // order's own client get used. A null scalar converts to 0 through
                    // Convert.ToInt32.
                    sql = "select iClientId from Reservations where iLineStatus = 1 and iItemId = @iItemId and iOrderId = "
                        + iOrderId + " and iLineType = 0 and iResLineId = " + iResLineIdGRC;
                    sql = sql.Replace("@iItemId", iItemId.ToString());
                    iClientId = Convert.ToInt32(_mdb.ExecuteScaler(sql));
                    if (iClientId == 0)
                    {
                        sql = "select iClientId from Orders where iItemId = @iItemId and iLineType = 0 and iOrderId = "
                            + iOrderId;
                        sql = sql.Replace("@iItemId", iItemId.ToString());
                        iClientId = Convert.ToInt32(_mdb.ExecuteScaler(sql));
                    }
                    // With no client found the click does nothing more. After the editor returns
                    // OK, OnReplBroughtData(null) runs on the settings form.
                    if (iClientId > 0)
                    {
                        EZResMgr.frmEdtClient frmEdtClient = new EZResMgr.frmEdtClient(iItemId, iClientId, _Settings.Token, _mdb);
                        if (frmEdtClient.ShowDialog() == DialogResult.OK)
                        {
                            _Settings.Frm.OnReplBroughtData(null);
                        }
                    }
                    break;  
                // Raises "ReservationConfirmation" with "item;order;0;reservationsLine" while
                // showing the wait cursor. This case has no Receptionist check.
                case "btReservationFormPrn":
                    this.Cursor = Cursors.WaitCursor;
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");

                    sVlNameGRC = divResButtonsGRC.GetAttribute("name");
                    arrNameGRC = sVlNameGRC.Split(Convert.ToChar("_"));

                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    iReservationsLineIdGRC = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iReservationsLineIdGRC = Convert.ToInt32(divResButtonsGRC.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                        iReservationsLineIdGRC = 0;
                    }
                    _Settings.Token.GeneralEvent.RaiseEvent("ReservationConfirmation", iItemId.ToString() + ";" + iOrderId.ToString() + ";0;" + iReservationsLineIdGRC.ToString());
                    this.Cursor = Cursors.Default;
                    break;
                // Cancels the whole order through CResActions.btCancelReservation, with
                // Receptionists refused. Only on success does it replicate in the background on
                // Mobile, raise "btShowReservationForm", refill the in-memory list and reload.
                case "btCancelOrder":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }
                    EZCommon.eOrderLineType_t iOrderLineType = eOrderLineType_t.Res;
                    bool bRes = CResActions.btCancelReservation(_Settings.Token, _mdb, iItemId, iOrderId, iOrderLineType);

                    if (bRes)
                    {
                        if (_Token.eAppMode == AppMode.Mobile)
                        {
                            CDoRepl.ReplOnDiferentThread(_Token);
                        }
                        // The payload is "item;order;lineType", where lineType is the integer
                        // value of eOrderLineType_t.Res.
                        _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((Int32)iOrderLineType).ToString());
                    }
                    if (bRes)
                    {
                        bool bAlways = true;
                        if (_InMemoryList != null)
                            _InMemoryList.Fill(bAlways);
                        LoadCal();
                    }
                    break;
                // Opens the order form for the selected reservation, with Receptionists refused.
                case "btReservationForm":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }

                    frmOrder frmRes = new frmOrder(iItemId, eOrderLineType_t.Res, iOrderId, _Settings.Token, _mdb);
                    frmRes.Args = new CResChangedEventArgs<bool>(true);
                    // The form is shown modelessly, so this method returns at once and the
                    // calendar is not reloaded here when the form closes.
                    frmRes.bIsNotDialog = true;
                    frmRes.Show();
                    break;
                // Checks out the selected reservation line, with Receptionists refused. The coupon
                // flags default to false and the reservations-line id to 0 when unreadable.
                case "btCheckOut":
                    if (_Settings.Token.eUserPermission == eUserPermission_t.Receptionist)
                    {
                        CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    divResButtonsGRC = webBrowser2.Document.GetElementById("divResButtons");
                    divResButtonsGRC.Style = divResButtonsGRC.Style.Replace("block", "none");
                    iOrderId = 0;
                    iResLineIdGRC = 0;
                    dtResDateGRC = dt.Now();

                    try
                    {
                        iItemId = Convert.ToInt16(divResButtonsGRC.GetAttribute("iItemId"));
                    }
                    catch
                    {
                        iItemId = 0;
                    }
                    try
                    {
                        Convert.ToInt32(divResButtonsGRC.GetAttribute("iSubItemId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        iOrderId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iOrderId"));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }
                    try
                    {
                        Convert.ToDateTime(divResButtonsGRC.GetAttribute("dtDate"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iResLineId"));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToBoolean(divResButtonsGRC.GetAttribute("bPaid") == "1");
                    }
                    catch
                    {
                    }
                    try
                    {
                        Convert.ToInt16(divResButtonsGRC.GetAttribute("iRoomStatus"));
                    }
                    catch
                    {
                    }
                    bool bCoupon = false;
                    try
                    {
                        bCoupon = divResButtonsGRC.GetAttribute("bCoupon") == "1";
                    }
                    catch { bCoupon = false; }
                    bool bCouponRecieved = false;
                    try
                    {
                        bCouponRecieved = divResButtonsGRC.GetAttribute("bCouponRecieved") == "1";
                    }
                    catch { bCouponRecieved = false; }
                    iReservationsLineId = 0;
                    try
                    {
                        iReservationsLineId = Convert.ToInt32(divResButtonsGRC.GetAttribute("iReservationsLineId"));
                    }
                    catch
                    {
                    }

                    // The fifth argument is passed as a literal 0. The in-memory list is refilled
                    // and the calendar reloaded whatever btCheckOut did, because its result is not
                    // read.
                    CResActions.btCheckOut(this, eFlowType_t.interactive, 
                        _Settings.Token, _mdb, iItemId, iOrderId, 0, iReservationsLineId, bCoupon, bCouponRecieved);
                    bool bAlways1 = true;
                    if (_InMemoryList != null)
                        _InMemoryList.Fill(bAlways1);
                    LoadCal();

                    break;
                // Saves changed cleaning dropdowns for every room of the current item. It does
                // nothing unless _bNeedUpdate is set.
                case "btUpdate":
                    if (!_bNeedUpdate)
                        break;
                    this.Cursor = Cursors.WaitCursor;
                    // Room ids come from the rooms of all sub items of the token's item. Each id
                    // selects the matching ddlCleanType_<roomId> element, and rooms without such
                    // an element are skipped.
                    string sRooms = "select iRoomId from tblSIRoomsNames where iSubItemId in (select iSubItemId from SubItems where iItemId = @iItemId)";
                    sRooms = sRooms.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                    DataSet dsRooms = _mdb.ds(sRooms);
                    bool Q = true;
                    CCleaningManual scl = new CCleaningManual();
                    for (int iRoom = 0; iRoom < dsRooms.Tables[0].Rows.Count; iRoom++)
                    {
                        Int16 iRoomId = Convert.ToInt16(dsRooms.Tables[0].Rows[iRoom]["iRoomId"]);
                        HtmlElement ddlCleanType = webBrowser2.Document.GetElementById("ddlCleanType_" + iRoomId.ToString());
                        // Only dropdowns whose bNeedUpdate attribute reads "True" are processed.
                        // The name attribute, parsed as a short and 0 when unreadable, is compared
                        // with the selected value, and a record is written only when they differ.
                        if (ddlCleanType != null && ddlCleanType.GetAttribute("bNeedUpdate") == (true).ToString())
                        {
                            short icl;
                            try
                            {
                                icl = Convert.ToInt16(ddlCleanType.GetAttribute("name"));
                            }
                            catch
                            {
                                icl = 0;
                            }
                            if (ddlCleanType.GetAttribute("bAutoClean") == "1")
                            {
                                scl.iItemId = _Settings.Token.iItemId;
                                scl.iRoomId = iRoomId;
                                // These attributes are converted outside any try, so every flagged
                                // dropdown must carry numeric iOrderId, iResLineId and value
                                // attributes, or the conversion throws out of this method.
                                scl.iOrderId = Convert.ToInt32(ddlCleanType.GetAttribute("iOrderId"));
                                scl.iResLineId = Convert.ToInt16(ddlCleanType.GetAttribute("iResLineId"));
                                scl.iCleaningId = Convert.ToInt16(ddlCleanType.GetAttribute("value"));
                                // The record is dated on the shown day at midnight. The single scl
                                // object is reused for every room, and all of its fields are set
                                // again before each write.
                                scl.dtDate = Convert.ToDateTime(_dtDate.ToShortDateString());
                                // Auto-clean rows are always written as active.
                                scl.bActive = true;

                                if (scl.iCleaningId != icl)
                                {
                                    // Standalone mode writes through _mdb. Other modes write
                                    // through a CWebService that is created on first use and kept
                                    // in _Service for later clicks. Q holds whether the last write
                                    // reported a positive result.
                                    if (_Settings.eAppMode == AppMode.Standalone)
                                        Q = scl.InsUpd(_mdb) > 0;
                                    else
                                    {
                                        if (_Service == null)
                                            _Service = new CWebService(_Settings.Token);
                                        Q = scl.InsUpd(_Service) > 0;
                                    }
                                }
                            }
                            else // manual
                            {
                                short iCleaningId = Convert.ToInt16(ddlCleanType.GetAttribute("value"));

                                int iOrderIdloc = Convert.ToInt32(ddlCleanType.GetAttribute("iOrderId"));
                                short iResLineIdloc = Convert.ToInt16(ddlCleanType.GetAttribute("iResLineId"));
                                scl.iItemId = _Settings.Token.iItemId;
                                scl.iRoomId = iRoomId;
                                scl.iOrderId = Convert.ToInt32(ddlCleanType.GetAttribute("iOrderId"));
                                scl.iResLineId = Convert.ToInt16(ddlCleanType.GetAttribute("iResLineId"));
                                scl.iCleaningId = Convert.ToInt16(ddlCleanType.GetAttribute("value"));
                                scl.dtDate = Convert.ToDateTime(_dtDate.ToShortDateString());
                                // Manual rows are active only when a cleaning id above zero is
                                // chosen, so choosing 0 writes an inactive record instead of
                                // skipping the room.
                                scl.bActive = scl.iCleaningId > 0; 

                                if (scl.iCleaningId != icl)
                                {
                                    if (_Settings.eAppMode == AppMode.Standalone)
                                        Q = scl.InsUpd(_mdb) > 0;
                                    else
                                    {
                                        if (_Service == null)
                                            _Service = new CWebService(_Settings.Token);
                                        Q = scl.InsUpd(_Service) > 0;
                                    }

                                    if (_Settings.Token.iItemId == 2091)
                                    {
                                        CLogger.LogErr("ManualLine.InsUpd return: " + Q);
                                    }

                                }
                            }
                        }
                    }
                    // On Mobile, replication is started after all writes. The flag is then cleared
                    // so a second click or btPrint does not write again, and the calendar is
                    // reloaded.
                    if (_Settings.eAppMode == AppMode.Mobile)
                    {
                        CDoRepl.ReplOnDiferentThread(_Settings.Token);
                    }
                    _bNeedUpdate = false;
                    LoadCal();
                    this.Cursor = Cursors.Default;
                    break;

                // Raises "ReSchedCleanings" with the token's item id, then reloads the calendar.
                case "btReSchedCleanings":
                    _Settings.Token.GeneralEvent.RaiseEvent("ReSchedCleanings", _Settings.Token.iItemId.ToString());
                    LoadCal();
                    break;

                // Both radio ids land here, and only the "_1" radio is read: when it is checked
                // bEchResGetColor is saved as "True", otherwise as "False".
                case "bEchResGetColor_0":
                case "bEchResGetColor_1":
                    string chk1 = webBrowser2.Document.GetElementById("bEchResGetColor_1").GetAttribute("checked");
                    if (chk1 == true.ToString())
                    {
                        _mdb.SetParam("bEchResGetColor", (true).ToString());
                    }
                    else
                    {
                        _mdb.SetParam("bEchResGetColor", (false).ToString());
                    }
                    LoadCal();
                    break;

                // Maps the three radios to one parameter. "_1" checked saves "1", otherwise "_2"
                // checked saves "2", and anything else saves "0".
                case "rdResWithNoLinaLine_0":
                case "rdResWithNoLinaLine_1":
                case "rdResWithNoLinaLine_2":
                    string chk2 = webBrowser2.Document.GetElementById("rdResWithNoLinaLine_1").GetAttribute("checked");
                    if (chk2 == true.ToString())
                    {
                        _mdb.SetParam("iShowResWithNoLinaLine", "1");
                    }
                    else
                    {
                        string chk3 = webBrowser2.Document.GetElementById("rdResWithNoLinaLine_2").GetAttribute("checked");
                        if (chk3 == true.ToString())
                        {
                            _mdb.SetParam("iShowResWithNoLinaLine", "2");
                        }
                        else
                        {
                            _mdb.SetParam("iShowResWithNoLinaLine", "0");
                        }
                    }
                    LoadCal();
                    break;
                case "btDecreaseColWidth":
                    // Narrows the room-name column by 20 but never to 20 or below: a width of 35
                    // saves 15, while a width of 15 or 20 is saved unchanged. The new width is
                    // stored as a parameter and LoadCal runs.
                    _mdb.SetParam("iRoomNameColWidth", _RoomCal.iRoomNameColWidth <= 20 ? _RoomCal.iRoomNameColWidth.ToString() : (_RoomCal.iRoomNameColWidth - 20).ToString());
                    LoadCal();
                    break;
                case "btIncreaseColWidth":
                    // Widens the room-name column by 20 with no upper limit, saves it as a
                    // parameter and reloads.
                    _mdb.SetParam("iRoomNameColWidth", (_RoomCal.iRoomNameColWidth + 20).ToString());
                    LoadCal();
                    break;
                // Ids that match no case are ignored here. The token was already marked as clicked
                // before the dispatch.
                default:
                    break;
            }
        }
    }
}
