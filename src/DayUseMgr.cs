/*
 * Builds a day-use room board for one date as XML strings: rows are rooms, columns are fixed time
 * slots, and reservations fill the slots they cover. sXml first rebuilds an empty grid of
 * CDayUseLineHeader rows, each holding CDayUseCell slots, from the first part of the DayUseMgr
 * query. It then places each reservation from the second part into a row, merging consecutive
 * slots of the same order into one cell with a column span and flagging clashes. sXmlHeader emits
 * the date, the interval and the column headers without touching the grid. Both rely on dtDate
 * being set first, since the board window _dtStart to _dtEnd is derived from it.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using EZMisc;
using EZMiscForms;



namespace MidaLia
{
    /// <summary>
    /// One board row: a room identified by item, sub-item and room id, with its description, its
    /// stripe and clean flags, and its list of CDayUseCell slots in time order.
    /// </summary>
    internal class CDayUseLineHeader
    {
        public short iItemId;
        public int iSubItemId;
        public short iRoomId;
        public string sDesc;
        public bool bIsEven;
        public bool bClean;
        /// <summary>
        /// Holds one CDayUseCell per interval from the board start to its end; FillDataStruct_Empty
        /// creates them, and the reservation pass reaches them by column position.
        /// </summary>
        public ArrayList lstLineCells;

        /// <summary>
        /// Lookup key stored in _lstBoardRoomsIndex; the reservation pass builds the same string
        /// from a reservation's ids, e.g. item 3, sub-item 12, room 7 gives "3;12;7".
        /// </summary>
        public string sKey
        {
            get
            {
                return ((int)iItemId).ToString() + ";" + iSubItemId.ToString() + ";" + ((int)iRoomId).ToString();
            }
        }
    }

    /// <summary>
    /// One time slot in a room row, starting at iHour:iMinutes; the reservation fields keep their
    /// defaults while the slot is free.
    /// </summary>
    internal class CDayUseCell
    {
        /// <summary>
        /// Set when this slot was merged into an earlier visible slot's iColspan, so sXml writes
        /// nothing for it.
        /// </summary>
        public bool   bSkipThisCellOnXmlCreate;
        public int    iHour;
        public int    iMinutes;
        public short  iItemId;
        public int    iOrderId;
        /// <summary>
        /// Non-zero once a reservation fills the slot; bIsEmpty is derived from this field alone.
        /// </summary>
        public int    iReservationLineId;
        public short  iRealRoomId;
        public short  iRoomStatus;
        public short  iResLineId;
        /// <summary>
        /// dtStart and dtEnd hold the reservation times after optional rounding to half hours;
        /// dtRealStart and dtRealEnd keep them before rounding and feed the day-use title text.
        /// </summary>
        public DateTime dtStart;
        public DateTime dtEnd;
        public DateTime dtRealStart;
        public DateTime dtRealEnd;
        public int    iClientId;
        public string sClientName;
        public bool   bCoupon;
        public bool   bCouponRecieved;
        public bool   bPaid;
        public bool   bDayUse;
        /// <summary>
        /// Set when another reservation reached this slot while it was already taken.
        /// </summary>
        public bool   bOverBooking;
        public bool   bIsEmpty { get { return iReservationLineId == 0; } }
        /// <summary>
        /// Number of slot columns this visible cell covers; it grows by one for each following slot
        /// merged into it.
        /// </summary>
        public short  iColspan = 1;
    }

	/// <summary>
	/// Holds the board settings and the room grid and renders them to XML; the date, start hour and
	/// duration setters recompute the time window, so set them before calling sXml or sXmlHeader.
	/// </summary>
	internal class CDayUseBoard
	{
        private CInfoToken      _Token;
        private EZdb.CMdb       _mdb;
        /// <summary>
        /// _dtDate is kept at midnight; _dtStart and _dtEnd bound the board window and stay equal
        /// at the default value until a setter runs SetdtStart_dtEnd, in which case every hour and
        /// cell loop runs zero times.
        /// </summary>
        private DateTime        _dtDate               = default(DateTime);
        private DateTime        _dtStart              = default(DateTime);
        private DateTime        _dtEnd                = default(DateTime);
        /// <summary>
        /// Board start hour, slot length in minutes and board length in hours; with these defaults
        /// the board runs from 10:00 to 20:00 in ten 60-minute slots.
        /// </summary>
        private int             _iDayUseHoursStart    = 10;
        /// <summary>
        /// Recomputed by SetdtStart_dtEnd as the end hour, using 24 instead of 0 when the board
        /// ends at midnight.
        /// </summary>
        private int             _iDayUseHoursEnd      = 20;
        private int             _iDayUseInterval      = 60;
        private int             _iDayDuration         = 10;
        /// <summary>
        /// Parallel lists: position i of _lstBoardRoomsIndex holds the sKey of the row at position
        /// i of _lstBoardRooms, so IndexOf on the keys gives the row index.
        /// </summary>
        private ArrayList       _lstBoardRooms;
        private ArrayList       _lstBoardRoomsIndex;
        /// <summary>
        /// Fallback check-in and check-out times, replaced in the constructor by the defaults for
        /// the token's item; used when a reservation row has no time of its own.
        /// </summary>
        private string          _sDefault_CheckInTime  = "15:00";
        private string          _sDefault_CheckOutTime = "11:00";


        /// <summary>
        /// Reads the item's default check-in and check-out times once; later changes to those
        /// defaults are not seen by this instance.
        /// </summary>
        public CDayUseBoard(CInfoToken a_Token, EZdb.CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb   = a_mdb;

            _sDefault_CheckInTime  = _mdb.sCheckInTime_Default(_Token.iItemId);
            _sDefault_CheckOutTime = _mdb.sCheckOutTime_Default(_Token.iItemId);
        }

        /// <summary>
        /// Write-only; the time of day is stripped and the board window recomputed, so this must be
        /// set before generating XML.
        /// </summary>
        public DateTime dtDate 
        { 
            set 
            { 
                _dtDate = value;
                SetdtStart_dtEnd();
            } 
        }

        /// <summary>
        /// Sets the board's first hour, not a count of hours, and recomputes the window; for
        /// example 8 with a 10-hour duration gives 08:00 to 18:00.
        /// </summary>
        public int iDayUseWorkingHours
        { 
            set 
            { 
                _iDayUseHoursStart = value;
                SetdtStart_dtEnd();
            } 
        }

        /// <summary>
        /// Board length in hours counted from the start hour; setting it recomputes the window.
        /// </summary>
        public int iDayDuration 
        { 
            set 
            { 
                _iDayDuration = value;
                SetdtStart_dtEnd();
            } 
        }

        /// <summary>
        /// Slot length in minutes; no recompute is needed because only the loops stepping through
        /// the window read it. If it does not divide the board length, the last slot starts before
        /// _dtEnd and runs past it, e.g. 45 minutes over 10 hours gives 14 slots, the last at
        /// 19:45.
        /// </summary>
        public int iDayUseInterval
        { 
            set 
            { 
                _iDayUseInterval = value;
            } 
        }

        /// <summary>
        /// Two cells count as one span when item and order match; reservation line ids are not
        /// compared, so consecutive lines of one order in a row merge into one span.
        /// </summary>
        private bool IsSameCell(CDayUseCell Cell1, CDayUseCell Cell2)
        {
            return   Cell1.iItemId == Cell2.iItemId
                  && Cell1.iOrderId == Cell2.iOrderId;
        }

        /// <summary>
        /// Derives the board window from _dtDate, the start hour and the duration; e.g. start 14
        /// with duration 10 gives 14:00 to 00:00 the next day, so the end hour is stored as 24.
        /// </summary>
        private void SetdtStart_dtEnd()
        {
            // The round trip through a date-only string drops any time of day.
            _dtDate  = Convert.ToDateTime(_dtDate.ToString("yyyy-MM-dd"));
            _dtStart = Convert.ToDateTime(_dtDate.ToString("yyyy-MM-dd") + " " + _iDayUseHoursStart.ToString() + ":00");
            _dtEnd   = _dtStart.AddHours(_iDayDuration);

            _iDayUseHoursEnd = _dtEnd.Hour;

            if (_iDayUseHoursEnd == 0)
                _iDayUseHoursEnd = 24;
        }

        /// <summary>
        /// Rebuilds the grid, then writes settings, the hour header and one Table per room with its
        /// visible cells; the two fill steps must run in this order because reservations are placed
        /// into the cells the first step creates.
        /// </summary>
        public string sXml()
        {
            FillDataStruct_Empty();
            FillDataStruct_SchedReservations();

            // Labels for the title text, translated once outside the loops.
            string sString = _mdb.Translate("ReservationNo", _Token.eLang);
            string sClientName = _mdb.Translate("ClientName", _Token.eLang);

            // The current slot is only marked when the board's date is today; otherwise iNowHour
            // and iNowMinute stay -1 and match no cell.
            bool bIsToday = _dtStart.Date == DateTime.Now.Date;
            int iNowMinute = -1;
            int iNowHour   = -1;
            int iCellIndex = 0;
            if (bIsToday)
            {
                iNowHour = System.DateTime.Now.Hour;
                iNowMinute = System.DateTime.Now.Minute;
                // Rounds the minute down to the half hour, e.g. 14:47 becomes 14:30; a cell is
                // marked only when its start equals that exactly, so with 60-minute slots a time
                // past the half hour marks no cell.
                while (iNowMinute != 0 && iNowMinute != 30)
                    iNowMinute -= 1;
            }

            XmlDocument XmlDoc = new XmlDocument();
            XmlDeclaration XmlDec = XmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);

            // Root Element 
            XmlElement elRoot = XmlDoc.CreateElement("root");
            // DocumentElement is still null here, so the declaration goes in first and the root is
            // appended after it.
            XmlDoc.InsertBefore(XmlDec, XmlDoc.DocumentElement);
            XmlDoc.AppendChild(elRoot);

            // iRoomNameColWidth
            int iWidth = 169;
            // The name column is 220 pixels wide on a primary screen at least 1024 wide, else 169;
            // any error reading the screen keeps 169.
            try
            {
                iWidth = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width >= 1024) ? 220 : 169;
            }
            catch { }

            XmlElement elFirstCol = XmlDoc.CreateElement("iRoomNameColWidth");
            XmlText txtFirstCol = XmlDoc.CreateTextNode(iWidth.ToString());
            elFirstCol.AppendChild(txtFirstCol);
            elRoot.AppendChild(elFirstCol);

            // bDayUse_Auto_Extent_CheckOut
            bool bDayUse_Auto_Extent_CheckOut = _mdb.GetParam("bDayUse_Auto_Extent_CheckOut") == true.ToString();

            // Parameters are compared against "True", the string form of true; any other stored
            // value counts as off and is written as 0.
            elFirstCol = XmlDoc.CreateElement("bDayUse_Auto_Extent_CheckOut");
            txtFirstCol = XmlDoc.CreateTextNode(bDayUse_Auto_Extent_CheckOut ? "1" : "0");
            elFirstCol.AppendChild(txtFirstCol);
            elRoot.AppendChild(elFirstCol);

            XmlElement elHours;

            XmlElement elTemp;
            XmlText    txtTemp;

            // Header row: one Hour element per slot from _dtStart, stepping by the interval, the
            // same sequence FillDataStruct_Empty uses for each room's cells.
            DateTime dtTemp = _dtStart;
            // The first row - Hours
            while (dtTemp < _dtEnd)
            {
                elHours = XmlDoc.CreateElement("Hour");
                elRoot.AppendChild(elHours);

                elTemp = XmlDoc.CreateElement("iHour");
                txtTemp = XmlDoc.CreateTextNode(dtTemp.Hour.ToString());
                elTemp.AppendChild(txtTemp);
                elHours.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("iMinutes");
                txtTemp = XmlDoc.CreateTextNode(dtTemp.Minute.ToString());
                elTemp.AppendChild(txtTemp);
                elHours.AppendChild(elTemp);

                dtTemp = dtTemp.AddMinutes(_iDayUseInterval);
            }

            // Mark Clean Rooms
            bool bMarkCleanRooms = _mdb.GetParam(_Token.iItemId, "bMarkCleanRooms") == true.ToString();

            elTemp = XmlDoc.CreateElement("bMarkCleanRooms");
            txtTemp = XmlDoc.CreateTextNode(bMarkCleanRooms ? "1" : "0");
            elTemp.AppendChild(txtTemp);
            elRoot.AppendChild(elTemp);

            // The second part - Room Rows
            XmlElement elBoardRow;
            // Rooms are written in the order the room query returned them.
            for (int iStructRoom = 0; iStructRoom < _lstBoardRooms.Count; ++iStructRoom)
            {
                CDayUseLineHeader stStructRoom = (CDayUseLineHeader)_lstBoardRooms[iStructRoom];

                elBoardRow = XmlDoc.CreateElement("Table");
                elRoot.AppendChild(elBoardRow);

                elTemp = XmlDoc.CreateElement("iItemId");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.iItemId.ToString());
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("iSubItemId");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.iSubItemId.ToString());
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("iRoomId");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.iRoomId.ToString());
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("sDesc");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.sDesc.ToString());
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("bIsEven");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.bIsEven ? "1" : "0");
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                elTemp = XmlDoc.CreateElement("bClean");
                txtTemp = XmlDoc.CreateTextNode(stStructRoom.bClean ? "1" : "0");
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                // bToday carries the same value on every row.
                elTemp = XmlDoc.CreateElement("bToday");
                txtTemp = XmlDoc.CreateTextNode(bIsToday ? "1" : "0");
                elTemp.AppendChild(txtTemp);
                elBoardRow.AppendChild(elTemp);

                // The cells
                for (int iRoomCells = 0; iRoomCells < stStructRoom.lstLineCells.Count; ++iRoomCells)
                {
                    CDayUseCell stRoomCell = (CDayUseCell)stStructRoom.lstLineCells[iRoomCells];

                    // Slots merged into an earlier cell's colspan are left out, so in each row the
                    // visible cells' iColspan values add up to the row's slot count.
                    if (stRoomCell.bSkipThisCellOnXmlCreate)
                        continue;
                    elHours = XmlDoc.CreateElement("Hour");
                    elBoardRow.AppendChild(elHours);

                        elTemp = XmlDoc.CreateElement("iCellIndex");
                        // iCellIndex is declared outside the room loop, so it numbers visible
                        // cells across the whole board, not per row.
                        txtTemp = XmlDoc.CreateTextNode((iCellIndex++).ToString());
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        elTemp = XmlDoc.CreateElement("iHour");
                        txtTemp = XmlDoc.CreateTextNode(stRoomCell.iHour.ToString());
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        elTemp = XmlDoc.CreateElement("iMinutes");
                        txtTemp = XmlDoc.CreateTextNode(stRoomCell.iMinutes.ToString());
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        elTemp = XmlDoc.CreateElement("bIsEmpty");
                        txtTemp = XmlDoc.CreateTextNode(stRoomCell.bIsEmpty ? "1" : "0");
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        elTemp = XmlDoc.CreateElement("iColspan");
                        txtTemp = XmlDoc.CreateTextNode(stRoomCell.iColspan.ToString());
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        elTemp = XmlDoc.CreateElement("bIsNow");
                        txtTemp = XmlDoc.CreateTextNode((stRoomCell.iHour == iNowHour && stRoomCell.iMinutes == iNowMinute) ? "1" : "0");
                        elTemp.AppendChild(txtTemp);
                        elHours.AppendChild(elTemp);

                        // If This is a reservation
                        if (!stRoomCell.bIsEmpty)
                        {
                            // Reservation details are written only for filled cells; empty cells
                            // carry just the slot fields above.
                            elTemp  = XmlDoc.CreateElement("iItemId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iItemId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iSubItemId");
                            // Sub-item and room come from the row, while iRealRoomId comes from
                            // the reservation; they differ when the reservation was placed on
                            // another free row of the same sub-item.
                            txtTemp = XmlDoc.CreateTextNode(stStructRoom.iSubItemId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iRoomId");
                            txtTemp = XmlDoc.CreateTextNode(stStructRoom.iRoomId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iRealRoomId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iRealRoomId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iOrderId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iOrderId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iReservationsLineId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iReservationLineId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("dtStart");
                            // Dates use the current culture's short date and short time patterns.
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.dtStart.ToShortDateString() + " " + stRoomCell.dtStart.ToShortTimeString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("dtEnd");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.dtEnd.ToShortDateString() + " " + stRoomCell.dtEnd.ToShortTimeString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("bCoupon");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.bCoupon ? "1" : "0");
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("bCouponRecieved");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.bCouponRecieved? "1" : "0");
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);


                            
                            // A positive order id gets the reservation number, the client and, for
                            // day use, the real times; a zero or negative order id gets the
                            // translated OOO label.
                            string sTitle = "";
                            if (stRoomCell.iOrderId > 0)
                            {
                                sTitle = sString + ": " + stRoomCell.iOrderId.ToString();
                                sTitle = sTitle + "\n" + sClientName + ": " + stRoomCell.sClientName;
                                if (stRoomCell.bDayUse)
                                {
                                    // When eLangDir is HR the range reads start - end; otherwise
                                    // the two times are swapped to end - start.
                                    sTitle = sTitle + "\n" + (_Token.eLangDir == EZCommon.eDir_t.HR ? stRoomCell.dtRealStart.ToShortTimeString() : stRoomCell.dtRealEnd.ToShortTimeString())
                                                    + " - " + (_Token.eLangDir == EZCommon.eDir_t.HR ? stRoomCell.dtRealEnd.ToShortTimeString() : stRoomCell.dtRealStart.ToShortTimeString());
                                }
                            }
                            else
                            {
                                sTitle = _mdb.Translate("OOO", _Token.eLang);
                            }
                            elTemp  = XmlDoc.CreateElement("sTitle");
                            txtTemp = XmlDoc.CreateTextNode(sTitle);
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iClientId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iClientId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("sClientName");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.sClientName);
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iRoomStatus");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iRoomStatus.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("iResLineId");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.iResLineId.ToString());
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            elTemp  = XmlDoc.CreateElement("bDayUse");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.bDayUse ? "1" : "0");
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);

                            #region OverBooking
                            elTemp = XmlDoc.CreateElement("bOverBooking");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.bOverBooking ? "1" : "0");
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);
                            #endregion

                            #region Paid
                            elTemp = XmlDoc.CreateElement("bPaid");
                            txtTemp = XmlDoc.CreateTextNode(stRoomCell.bPaid ? "1" : "0");
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);
                            #endregion

                            #region Color
                            int iMod;
                            // The colour code is the order id modulo 50, padded to two digits:
                            // order 1234 gives "34", order 1203 gives "03" and order 0 gives "00".
                            Math.DivRem(stRoomCell.iOrderId, 50, out iMod);

                            string sMod = iMod.ToString();

                            if (sMod.Length == 1)
                                sMod = "0" + sMod;

                            elTemp = XmlDoc.CreateElement("sColor");
                            txtTemp = XmlDoc.CreateTextNode(sMod);
                            elTemp.AppendChild(txtTemp);
                            elHours.AppendChild(elTemp);
                            #endregion
                        }
                }
            }

            return XmlDoc.InnerXml;
        }

        /// <summary>
        /// Clears and rebuilds the room rows from the first ~-separated statement of the DayUseMgr
        /// query, giving each row one empty cell per slot; returns false if any step throws,
        /// keeping the rows read so far.
        /// </summary>
        private bool FillDataStruct_Empty()
        {
            // Lists are created on first use and cleared afterwards, so cells from a previous date
            // never carry over.
            if (_lstBoardRooms == null)
            {
                _lstBoardRooms       = new ArrayList();
                _lstBoardRoomsIndex  = new ArrayList();
            }
            else
            {
                _lstBoardRooms.Clear();
                _lstBoardRoomsIndex.Clear();
            }

            string sSQLCommand;
            DataSet dsRoomTypes;
            DataRow dr;

            bool bReturn = true;

            bool bMarkCleanRooms = _mdb.GetParam(_Token.iItemId, "bMarkCleanRooms") == true.ToString();

            sSQLCommand = _mdb.SQLQuery("DayUseMgr");
            // Placeholders are replaced as text before splitting; the part before the first ~
            // lists the rooms.
            sSQLCommand = sSQLCommand.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sSQLCommand = sSQLCommand.Replace("@iItemId", _Token.iItemId.ToString());
            sSQLCommand = sSQLCommand.Split(Convert.ToChar("~"))[0];
            dsRoomTypes = _mdb.ds(sSQLCommand);
            bool bEven;

            try
            {
                dsRoomTypes = _mdb.ds(sSQLCommand);

                for (int i = 0; i < dsRoomTypes.Tables[0].Rows.Count; ++i)
                {
                    dr = dsRoomTypes.Tables[0].Rows[i];

                    int iMod;
                    // Rows alternate by query position: rows 0, 2 and 4 are even.
                    Math.DivRem(i, 2, out iMod);
                    bEven = (iMod == 0);

                    // Room
                    CDayUseLineHeader stLineHeader   = new CDayUseLineHeader();
                    stLineHeader.lstLineCells        = new ArrayList();
                    stLineHeader.iItemId             = Convert.ToInt16(dr["iItemId"]);
                    stLineHeader.iSubItemId          = Convert.ToInt32(dr["iSubItemId"]);
                    stLineHeader.iRoomId             = Convert.ToInt16(dr["iRoomId"]);
                    stLineHeader.sDesc               = dr["sSubItemName"].ToString() + " - " + dr["sRoomName"].ToString();
                    stLineHeader.bIsEven             = bEven;

                    // A missing, null or non-boolean bClean value falls back to not clean instead
                    // of aborting the load.
                    try
                    {
                        stLineHeader.bClean = Convert.ToBoolean(dr["bClean"]);
                    }
                    catch { stLineHeader.bClean = false; }

                    // Row and key are added together so the two lists stay aligned by position.
                    _lstBoardRooms.Add(stLineHeader);
                    _lstBoardRoomsIndex.Add(stLineHeader.sKey);

                    // Cells start at _dtStart and step by the interval while before _dtEnd: 10
                    // hours at 60 minutes gives 10 cells, at 30 minutes 20.
                    DateTime dtTemp = _dtStart;
                    // Cells
                    while (dtTemp < _dtEnd)
                    {
                        CDayUseCell stCell = new CDayUseCell();
                        stLineHeader.lstLineCells.Add(stCell);
                        stCell.iHour    = dtTemp.Hour;
                        stCell.iMinutes = dtTemp.Minute;
                        dtTemp          = dtTemp.AddMinutes(_iDayUseInterval);
                    }
                }
            }
            catch
            {
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Places each reservation of the date into the grid: it picks a row, normalises the times,
        /// fills the covered slots and merges them into spans, reporting clashes and unplaceable
        /// orders in error dialogs. Returns false if anything throws, which also stops the
        /// remaining reservations.
        /// </summary>
        private bool FillDataStruct_SchedReservations()
        {
            string sSQLCommand;
            bool bReturn = true;
            // Last dialog text shown during this call; an identical message is not shown twice in
            // a row, so a clash spanning several slots raises one dialog.
            string sLastMsg = "";

            #region SQL Command
            sSQLCommand = _mdb.SQLQuery("DayUseMgr");
            sSQLCommand = sSQLCommand.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sSQLCommand = sSQLCommand.Replace("@iItemId", _Token.iItemId.ToString());
            // The query text must contain at least one ~, because saCmd[1] is read outside the try
            // block; the second part is the reservations query.
            string[] saCmd = sSQLCommand.Split(Convert.ToChar("~"));

            bool bDayUse_DynamicCheckOut = _mdb.GetParam(_Token.iItemId, "bDayUse_DynamicCheckOut") == true.ToString();

            sSQLCommand = saCmd[1];
            // The date goes in as yyyy-MM-dd from the midnight board date.
            sSQLCommand = sSQLCommand.Replace("@dtDate", _dtDate.ToString("yyyy-MM-dd"));
            #endregion

            try
            {
                DataView dvReservations = _mdb.ds(sSQLCommand).Tables[0].DefaultView;
                    // Sorted by room id descending, then iDatediff; this order decides which
                    // reservation claims a slot first when two overlap.
                    dvReservations.Sort = "iRoomId desc, iDatediff";
                    for (int i = 0; i < dvReservations.Count; ++i)
                    {
                        #region Variables & Assignment
                        DataRowView dr;
                        dr = dvReservations[i];

                        int iCheckInStayOut  = Convert.ToInt16(dr["iCheckInStayOut"]);
                        short iItemId        = Convert.ToInt16(dr["iItemId"]);
                        int   iSubItemId     = Convert.ToInt32(dr["iSubItemId"]);
                        short iRoomId = Convert.ToInt16(dr["iRoomId"]);
                        // iRealRoomId keeps the reservation's own room, even if it ends up on
                        // another row.
                        short iRealRoomId    = iRoomId;
                        int iOrderId         = Convert.ToInt32(dr["iOrderId"]);
                        int iReservationLineId     = Convert.ToInt32(dr["iReservationLineId"]);
                        DateTime dtStart     = Convert.ToDateTime(dr["dtStart"]);
                        DateTime dtEnd       = Convert.ToDateTime(dr["dtCheckOut"]);
                        int iClientId        = Convert.ToInt32(dr["iClientId"]);
                        string sClientName   = dr["sClientName"].ToString();
                        // Empty times fall back to the item defaults read in the constructor.
                        string sCheckInTime  = dr["sCheckInTime"].ToString();
                            if (sCheckInTime == "")
                                sCheckInTime = _sDefault_CheckInTime;
                        string sCheckOutTime = dr["sCheckOutTime"].ToString();
                            if (sCheckOutTime == "")
                                sCheckOutTime = _sDefault_CheckOutTime;
                        bool   bDayUse       = Convert.ToBoolean(dr["bDayUse"]);
                        bool   bPaid         = Convert.ToBoolean(dr["bPaid"]);
                        bool   bCoupon       = Convert.ToBoolean(dr["bCoupon"]);
                        bool   bCouponRecieved = Convert.ToBoolean(dr["bCouponRecieved"]);

                        try
                        {  
                            // Combines the date part with the check-in time; if that text does not
                            // parse, the hour taken from the first two characters of the default
                            // is added to the stored date instead, e.g. "15:00" adds 15 hours.
                            dtStart = Convert.ToDateTime(dtStart.ToShortDateString() + " " + sCheckInTime);
                        }
                        catch
                        {
                            dtStart = dtStart.AddHours(Convert.ToInt32(_sDefault_CheckInTime.Substring(0, 2)));
                        }

                        try
                        {
                            // Same for check-out: on a parse failure a default of "11:00" adds 11
                            // hours.
                            dtEnd = Convert.ToDateTime(dtEnd.ToShortDateString() + " " + sCheckOutTime);
                        }
                        catch
                        {
                            dtEnd = dtEnd.AddHours(Convert.ToInt32(_sDefault_CheckOutTime.Substring(0, 2)));
                        }

                        // An end before the start, or less than 30 minutes after it, becomes start
                        // plus one hour: 14:00 to 14:20 becomes 14:00 to 15:00.
                        if (dtEnd < dtStart)
                        {
                            dtEnd = dtStart.AddHours(1);
                        }
                        else if (dtEnd < dtStart.AddMinutes(30))
                        {
                            dtEnd = dtStart.AddHours(1);
                        }
                        



                        short iRoomStatus    = Convert.ToInt16(dr["iRoomStatus"]);
                        short iResLineId     = Convert.ToInt16(dr["iResLineId"]);

                        DateTime dtRealStart;
                        DateTime dtRealEnd;
                        // The real times keep the values before the half-hour rounding below; the
                        // title text shows these.
                        dtRealStart          = dtStart;
                        dtRealEnd            = dtEnd;
                        #endregion

                        #region Reservation Checkout DT
                        #region Dynamic Duration
                        // Dynamic check-out snaps the start up and the end down to :00 or :30,
                        // e.g. 14:10 to 16:50 becomes 14:30 to 16:30; if both meet, as with 14:10
                        // to 14:40, the end moves out 30 minutes to 15:00.
                        if (bDayUse_DynamicCheckOut)
                        {
                            while (!(dtStart.Minute == 0 || dtStart.Minute == 30))
                                dtStart = dtStart.AddMinutes(1);
                            while (!(dtEnd.Minute == 0 || dtEnd.Minute == 30))
                                dtEnd = dtEnd.AddMinutes(-1);

                            if (dtStart == dtEnd)
                                dtEnd = dtEnd.AddMinutes(30);
                        }
                        #endregion
                        #endregion

                        // Same instant as _dtStart, rebuilt from _dtDate and the start hour.
                        DateTime dtBoardStart = _dtDate.AddHours(_iDayUseHoursStart);

                        CDayUseLineHeader stRoom = null;
                        CDayUseCell stRoomCell;
                        #region Loop to find the empty room.
                        bool bOverBooking = true;
                        // An exact match on item, sub-item and room is used even if its slots are
                        // already taken; that case is reported as overbooking below.
                        int iRoomRowIndex = _lstBoardRoomsIndex.IndexOf(iItemId.ToString() + ";" + iSubItemId.ToString() + ";" + iRoomId.ToString());
                        if (iRoomRowIndex >= 0)
                        {
                            #region Found the line by item Id X SubItem ID X RoomId
                            stRoom = (CDayUseLineHeader)_lstBoardRooms[iRoomRowIndex];
                            #endregion
                        }

                        #region If there is no room -> find the next row for the same Id with NO overbooking
                        // Without an exact row, the first row of the same sub-item whose slots in
                        // the clipped range are all free is chosen; item and room are not compared
                        // here.
                        if (stRoom == null)
                        {
                            for (int iCounter = 0; stRoom == null && iCounter < _lstBoardRooms.Count; ++iCounter)
                            {
                                CDayUseLineHeader stTempRoom = (CDayUseLineHeader)_lstBoardRooms[iCounter];
                                if (stTempRoom.iSubItemId == iSubItemId)
                                {
                                    bool bRoomIsEmpty = true;

                                    // The range is clipped to the board window: from the later of
                                    // board start and reservation start to the earlier of
                                    // reservation end and board end.
                                    DateTime dtTemp = dtBoardStart < dtStart ? dtStart : dtBoardStart;
                                    DateTime dtEndTemp = (dtEnd < _dtEnd ? dtEnd : _dtEnd);
                                    while (bRoomIsEmpty && dtTemp < dtEndTemp)
                                    {
                                        // Column is the minutes since board start divided by the
                                        // interval, rounded down: with a 10:00 start and 30-minute
                                        // slots, 13:30 is 210 minutes, column 7; an unaligned
                                        // 14:10 with 60-minute slots is 250 minutes, column 4.
                                        TimeSpan ts = dtTemp - _dtDate.AddHours(_iDayUseHoursStart);
                                        int iCol = ((ts.Hours * 60) + ts.Minutes) / _iDayUseInterval;
                                        stRoomCell = (CDayUseCell)stTempRoom.lstLineCells[iCol];
                                        bRoomIsEmpty = stRoomCell.bIsEmpty;

                                        dtTemp = dtTemp.AddMinutes(_iDayUseInterval);
                                    }

                                    if (bRoomIsEmpty)
                                        stRoom = stTempRoom;
                                }
                            }
                        }
                        #endregion
                        #endregion
                        #region Continue filling the empty room
                        if (stRoom != null)
                        {
                            DateTime dtTemp = dtBoardStart < dtStart ? dtStart : dtBoardStart;
                            DateTime dtEndTemp = (dtEnd < _dtEnd ? dtEnd : _dtEnd);
                            // Each slot in the clipped range is filled if free; a slot already
                            // taken keeps its first reservation and triggers the clash message.
                            while (dtTemp < dtEndTemp)
                            {
                                TimeSpan ts = dtTemp - _dtDate.AddHours(_iDayUseHoursStart);
                                int iCol = ((ts.Hours * 60) + ts.Minutes) / _iDayUseInterval;
                                stRoomCell = (CDayUseCell)stRoom.lstLineCells[iCol];
                                bOverBooking = stRoomCell.bIsEmpty == false;

                                // True only when the slot already held a reservation; the earlier
                                // occupant's data stays in the cell.
                                stRoomCell.bOverBooking = !stRoomCell.bIsEmpty;

                                if (!bOverBooking)
                                {
                                    #region Fill
                                    stRoomCell.iItemId            = iItemId;
                                    stRoomCell.iOrderId = iOrderId;
                                    stRoomCell.iReservationLineId      = iReservationLineId;
                                    stRoomCell.dtStart            = dtStart;
                                    stRoomCell.dtEnd              = dtEnd;
                                    stRoomCell.dtRealStart        = dtRealStart;
                                    stRoomCell.dtRealEnd          = dtRealEnd;
                                    stRoomCell.iClientId          = iClientId;
                                    stRoomCell.sClientName        = sClientName;
                                    stRoomCell.iRoomStatus        = iRoomStatus;
                                    stRoomCell.iResLineId         = iResLineId;
                                    stRoomCell.bDayUse            = bDayUse;
                                    stRoomCell.iRealRoomId        = iRealRoomId;
                                    stRoomCell.bPaid              = bPaid;
                                    stRoomCell.bCoupon            = bCoupon;
                                    stRoomCell.bCouponRecieved    = bCouponRecieved;
                                    #endregion

                                    #region Prev
                                    // Walks left from the current column to the nearest earlier
                                    // cell that will be written, passing over cells already
                                    // merged.
                                    CDayUseCell stRoomCellTemp = null;
                                    for (int iLoopLastCell = iCol; iLoopLastCell > 0 && stRoomCellTemp == null; --iLoopLastCell)
                                    {
                                        if (!((CDayUseCell)stRoom.lstLineCells[iLoopLastCell - 1]).bSkipThisCellOnXmlCreate)
                                            // This is the last cell that we write on the XML
                                            stRoomCellTemp = (CDayUseCell)stRoom.lstLineCells[iLoopLastCell - 1];
                                    }
                                    #endregion

                                    // Merge example: an order covering columns 3 to 5 leaves
                                    // column 3 visible with iColspan 3 and columns 4 and 5
                                    // skipped, because each later slot finds column 3 as its
                                    // nearest visible cell.
                                    if (stRoomCellTemp != null && IsSameCell(stRoomCell, stRoomCellTemp))
                                    {
                                        // Merge the duplicated rows into a colspan
                                        ++stRoomCellTemp.iColspan;
                                        stRoomCell.bSkipThisCellOnXmlCreate = true;
                                    }

                                }
                                
                                if (bOverBooking)
                                {
                                    // Message 83 names the incoming order and the order already in
                                    // the slot, followed by the room name.
                                    string sMsg = _mdb.Msg(83, _Token.eLang);
                                    sMsg = sMsg.Replace("@iOrderId1", iOrderId.ToString());
                                    sMsg = sMsg.Replace("@iOrderId2", stRoomCell.iOrderId.ToString());
                                    sMsg = sMsg + "\n" + _mdb.Translate("RoomNoName", _Token.eLang) + ": " + _mdb.RoomName(iItemId, iRoomId, _Token.eLang);

                                    if (sMsg != sLastMsg)
                                    {
                                        sLastMsg = sMsg;
                                        EZMiscForms.CMsg.Show(_Token,
                                                              sMsg,
                                                              System.Windows.Forms.MessageBoxButtons.OK,
                                                              System.Windows.Forms.MessageBoxIcon.Error);
                                    }
                                }

                                dtTemp = dtTemp.AddMinutes(_iDayUseInterval);
                            }
                        }
                        else
                        {
                            // Message 271 reports an order for which no row was found, neither by
                            // exact key nor as a free row of its sub-item.
                            string sMsg = _mdb.Msg(271, _Token.eLang);
                            sMsg = sMsg.Replace("@iOrderId", iOrderId.ToString());

                            if (sMsg != sLastMsg)
                            {
                                sLastMsg = sMsg;
                                EZMiscForms.CMsg.Show(_Token, 
                                                      sMsg,
                                                      System.Windows.Forms.MessageBoxButtons.OK,
                                                      System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                        #endregion
                    }
            }
            catch (Exception)
            {
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Builds the header XML from the date and the settings only; it does not read the grid, so
        /// it works without sXml but needs dtDate set.
        /// </summary>
        public string sXmlHeader()
        {
            XmlDocument XmlDoc = new XmlDocument();
            XmlDeclaration XmlDec = XmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);

            // Root Element 
            XmlElement elRoot = XmlDoc.CreateElement("root");
            XmlDoc.InsertBefore(XmlDec, XmlDoc.DocumentElement);
            XmlDoc.AppendChild(elRoot);

            XmlElement  xmlElmentMain;
            XmlText     xmlTextMain;

            xmlElmentMain = XmlDoc.CreateElement("dtDate");
            xmlTextMain   = XmlDoc.CreateTextNode(_dtDate.ToShortDateString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            xmlElmentMain = XmlDoc.CreateElement("iYear");
            xmlTextMain   = XmlDoc.CreateTextNode(_dtDate.Year.ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            xmlElmentMain = XmlDoc.CreateElement("iMonth");
            xmlTextMain   = XmlDoc.CreateTextNode(_dtDate.Month.ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            xmlElmentMain = XmlDoc.CreateElement("iDay");
            xmlTextMain   = XmlDoc.CreateTextNode(_dtDate.Day.ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            xmlElmentMain = XmlDoc.CreateElement("wd");
            // wd and WeekDay both carry DayOfWeek as a number, with Sunday as 0.
            xmlTextMain   = XmlDoc.CreateTextNode(((int)_dtDate.DayOfWeek).ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            xmlElmentMain = XmlDoc.CreateElement("iLang");
            xmlTextMain = XmlDoc.CreateTextNode(((int)_Token.eLang).ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            // iWeekDay
            xmlElmentMain = XmlDoc.CreateElement("WeekDay");
            xmlTextMain = XmlDoc.CreateTextNode(((int)_dtDate.DayOfWeek).ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            // iDayUseInterval
            xmlElmentMain = XmlDoc.CreateElement("iDayUseInterval");
            xmlTextMain = XmlDoc.CreateTextNode(_iDayUseInterval.ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            // iRoomNameColWidth
            int iWidth = 169;
            try
            {
                iWidth = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width >= 1024) ? 220 : 169;
            }
            catch { }

            xmlElmentMain = XmlDoc.CreateElement("iRoomNameColWidth");
            xmlTextMain = XmlDoc.CreateTextNode(iWidth.ToString());
            xmlElmentMain.AppendChild(xmlTextMain);
            elRoot.AppendChild(xmlElmentMain);

            #region Is Holiday
            // Holiday elements appear only when a non-empty name is returned; otherwise both are
            // absent rather than written as 0.
            string sHolidayName = _mdb.HolidayName(_Token.bHeadOffice, _Token.iParentItemId, _dtDate);
            if (sHolidayName != null && sHolidayName.Length > 0)
            {
                xmlElmentMain = XmlDoc.CreateElement("bHoliday");
                xmlTextMain   = XmlDoc.CreateTextNode("1");
                xmlElmentMain.AppendChild(xmlTextMain);
                elRoot.AppendChild(xmlElmentMain);

                xmlElmentMain = XmlDoc.CreateElement("sHoliday");
                xmlTextMain   = XmlDoc.CreateTextNode(sHolidayName);
                xmlElmentMain.AppendChild(xmlTextMain);
                elRoot.AppendChild(xmlElmentMain);

            }
            #endregion

            XmlElement  elHours;

            #region First part - Hours
            // Slot header row, built the same way as in sXml.
            DateTime dtTemp = _dtStart;
            while (dtTemp < _dtEnd)
            {
                elHours = XmlDoc.CreateElement("Hour");
                elRoot.AppendChild(elHours);

                #region iHour & iMinutes
                xmlElmentMain = XmlDoc.CreateElement("iHour");
                xmlTextMain = XmlDoc.CreateTextNode(dtTemp.Hour.ToString());
                xmlElmentMain.AppendChild(xmlTextMain);
                elHours.AppendChild(xmlElmentMain);

                xmlElmentMain = XmlDoc.CreateElement("iMinutes");
                xmlTextMain = XmlDoc.CreateTextNode(dtTemp.Minute.ToString());
                xmlElmentMain.AppendChild(xmlTextMain);
                elHours.AppendChild(xmlElmentMain);
                #endregion

                dtTemp = dtTemp.AddMinutes(_iDayUseInterval);
            }
            #endregion

            #region 2nd part - Full Hour Table
            // One FullHour per whole hour of the window regardless of the slot interval: a 10-hour
            // board gives 10 elements.
            for (DateTime dtTemp1 = _dtStart; dtTemp1 < _dtEnd; dtTemp1 = dtTemp1.AddHours(1))
            {
                elHours = XmlDoc.CreateElement("FullHour");
                elRoot.AppendChild(elHours);
                
                #region iHour
                xmlElmentMain = XmlDoc.CreateElement("iHour");
                xmlTextMain   = XmlDoc.CreateTextNode(dtTemp1.Hour.ToString());
                xmlElmentMain.AppendChild(xmlTextMain);
                elHours.AppendChild(xmlElmentMain);
                #endregion
            }
            #endregion

            return XmlDoc.OuterXml;
        }
	}

}
