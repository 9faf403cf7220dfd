/*
 * Builds a room-by-day occupancy board for one item and turns it into XML for display. Init reads
 * the sub-items and their rooms into _lstRooms and fixes the date window in _dtStart, _dtEnd and
 * _iDaysCount. Fill then writes reservation and maintenance lines into each room's day cells
 * through FillLine, warning on clashes and recording dates it could not place; FillMeals and
 * FillCleanings can then attach meal counters and per-day cleaning entries to the same rooms.
 * GetXml_Header and GetXml only read that state, so the call order is constructor, filter
 * settings, Init, Fill, the optional fill passes, then the output methods. Most queries are named
 * SQL templates split on '~' whose @-placeholders are filled by plain text replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZBrain;
using EZMisc;
using System.Collections;
using System.Xml;
using EZMiscForms;
using EZResMgr;
using EZResMgr.MyClasses;

namespace MidaLia
{
    /// <summary>
    /// One instance holds one board at a time. Every fill and output method reads the window and
    /// room set that the last Init left behind, and Init adds to _lstRooms without clearing it.
    /// Reuse an instance only with that in mind.
    /// </summary>
    public class CRoomCalendar
    {
        /// <summary>
        /// Database access used by every query in the class. Init and Fill set its bKeepConnOpen
        /// for the length of their work and clear it again in their finally blocks.
        /// </summary>
        private CMdb _mdb;
        /// <summary>
        /// Session token. It supplies the item id, head-office flags, language, app mode, licence
        /// type and the per-item cache read for cleaning colours and descriptions.
        /// </summary>
        private CInfoToken _Token;
        /// <summary>
        /// Inclusive first date of the window, set only by Set_dtStart_dtEnd_iDaysCount. Day cell j
        /// of every room stands for _dtStart.AddDays(j), and GetCellInfo, FillLine and GetXml all
        /// index cells that way.
        /// </summary>
        private DateTime _dtStart;
        /// <summary>
        /// Inclusive last date of the window. Daily periods and the kitchen and meal passes treat
        /// it as the day being shown, because a daily window runs from the day before that date up
        /// to it.
        /// </summary>
        private DateTime _dtEnd;
        /// <summary>
        /// Period stored by the last Init. Fill and GetXml_Header branch on this stored value.
        /// GetXml mostly branches on its own ePeriod argument, so callers keep the two equal.
        /// </summary>
        private ePeriod_t _ePeriod;
        /// <summary>
        /// One more than the number of dates in the window; a weekly window of 7 dates gives 8.
        /// Init passes it to every CRoom it creates, and FillCleanings uses it as the length of
        /// each room's cleaning array.
        /// </summary>
        private int _iDaysCount;
        /// <summary>
        /// Rooms keyed by item id and room id. Writes use the indexer, so a later room with the
        /// same item and room id replaces the earlier entry. GetRoom, GetRoomIndex, FillLine and
        /// the package step walk this dictionary by position with ElementAt, and they treat the
        /// enumeration position as stable between calls.
        /// </summary>
        public Dictionary<RoomKey, CRoom> _lstRooms;
        /// <summary>
        /// Count of hidden or statistics-excluded entries, computed near the end of Init. GetXml
        /// subtracts it from the entry count in each day's available-room figure.
        /// </summary>
        private int _NumberOfExcStatRooms;
        /// <summary>
        /// Mode given to the constructor. Set_dtStart_dtEnd_iDaysCount, Fill, GetXml_Header and
        /// GetXml read this field. Init receives its own mode argument and uses that one for its
        /// manual-cleaning and kitchen branches.
        /// </summary>
        private eRoomCalMode_t _eRoomCalMode;
        /// <summary>
        /// Filter for sub-item, branch and rooms group. Its sub-item and branch ids are spliced
        /// into the queries of Init and Fill, and GetXml hides rooms outside its rooms group. Set
        /// it before Init so the room list and the reservation lines agree.
        /// </summary>
        public CRoomsBoardFilter _Filter = new CRoomsBoardFilter();
        /// <summary>
        /// When true, Set_dtStart_dtEnd_iDaysCount builds the window around the two vacancy dates
        /// instead of the requested date. FillLine then hides every room that receives a line
        /// overlapping those dates.
        /// </summary>
        private bool _bFilterByVacancyDates;
        private DateTime _dtFilterVacancyStart;
        private DateTime _dtFilterVacancyEnd;
        /// <summary>
        /// Category bitmask. GetXml hides a room unless every bit set here is also set in the
        /// room's iCategories. With filter 5, a room with 7 shows (7 &amp; 5 = 5) and a room with 4
        /// hides (4 &amp; 5 = 4).
        /// </summary>
        private int _iFilterCategories;
        /// <summary>
        /// Bit i (2 to the power i, for i from 1 to 7) is set when the item parameter bWeekend_i is
        /// true. GetXml_Header numbers Sunday 1 through Saturday 7 when it tests the mask, so bit 1
        /// never comes into play for i = 0.
        /// </summary>
        private int _iFlag_WeekEndDays;
        /// <summary>
        /// Sub-item list from the settings constructor. Fill hands it to the in-memory reservation
        /// list; the token-and-database constructor leaves it null.
        /// </summary>
        private CSubItemList _lstSubItems;
        /// <summary>
        /// Room total that Init adds up. A dorm sub-item adds 1 however many beds it has, any other
        /// sub-item adds its iQty, and hidden or excluded sub-items add nothing. Init never resets
        /// it, so a second Init on the same instance adds to the earlier total.
        /// </summary>
        private int _NumberOfRooms;
        /// <summary>
        /// Dates on which Fill could not place a line even one day at a time. It stays null until
        /// the first such date, so anyone reading lstOverBookingDates must handle null.
        /// </summary>
        private ArrayList _lstOverBookingDates;

        /// <summary>
        /// Order ids of the last clash FillLine warned about: first the incoming line's order, then
        /// the occupying order. While the same pair keeps clashing on later nights no new message
        /// appears. Fill resets both to 0 at its start.
        /// </summary>
        private int _iLastCollisionOrderId1;
        private int _iLastCollisionOrderId2;
        /// <summary>
        /// Item parameter read once at construction. GetXml_Header writes it out, and only when it
        /// is true does it add the list of rooms groups.
        /// </summary>
        private bool _bPropertyManagement;

        #region Properties
        /// <summary>
        /// Read by Set_dtStart_dtEnd_iDaysCount during Init and by FillLine during Fill. To move
        /// the window, set this flag and both vacancy dates before Init; changing them later only
        /// affects which rooms get hidden.
        /// </summary>
        public bool bFilterRoomsByVacancyDates
        {
            get { return _bFilterByVacancyDates; }
            set { _bFilterByVacancyDates = value; }
        }
        public DateTime dtFilterVacancyStart
        {
            get { return _dtFilterVacancyStart; }
            set { _dtFilterVacancyStart = value; }
        }
        public DateTime dtFilterVacancyEnd
        {
            get { return _dtFilterVacancyEnd; }
            set { _dtFilterVacancyEnd = value; }
        }
        /// <summary>
        /// Used only by GetXml when it decides whether each room row is hidden. See
        /// _iFilterCategories for the bit rule.
        /// </summary>
        public int iFilterCategories
        {
            get { return _iFilterCategories; }
            set { _iFilterCategories = value; }
        }  
        /// <summary>
        /// Value of _iDaysCount, which is 0 until Init sets the window.
        /// </summary>
        public int Days
        { get { return _iDaysCount; } }
        public DateTime dtStart
        { get { return _dtStart; } }
        public DateTime dtEnd
        { get { return _dtEnd; } }
        /// <summary>
        /// Null until Fill meets a day it cannot place. After that it holds every such date, in the
        /// order found, including repeats from different lines.
        /// </summary>
        public ArrayList lstOverBookingDates
        {
            get
            {
                return _lstOverBookingDates;
            }
        }
        /// <summary>
        /// Room total from Init (see _NumberOfRooms). It excludes dorm beds beyond one per dorm,
        /// hidden sub-items and excluded sub-items.
        /// </summary>
        public int NumberOfRooms
        {
            get { return _NumberOfRooms; }
        }
        /// <summary>
        /// Created by the first Fill that takes the in-memory path and filled again on every such
        /// Fill. It stays null when Fill reads from the RoomsBoard query instead.
        /// </summary>
        public CCalendarRooms_InMemoryList _InMemoryList;
        #endregion

        #region private var
        /// <summary>
        /// Sorted copy built on the first read of RoomList and kept afterwards. Rooms added or
        /// replaced later are not reflected in it.
        /// </summary>
        private List<CRoom> _RoomsList;
        /// <summary>
        /// Holds the NoticesLst template after GetNotices loads it the first time, so later cells
        /// reuse it without another template read.
        /// </summary>
        private string sSQLNotices = "";
        /// <summary>
        /// Holds the CleaningLst template after GetCleaning loads it the first time.
        /// </summary>
        private string sSQLCleaning = "";
        /// <summary>
        /// GetXml writes the clean-type drop-down entries only while this string is empty.
        /// </summary>
        private string _sXmlCleaningList = "";
        #endregion

        /// <summary>
        /// Takes the token and database from the settings, starts an empty room dictionary and
        /// decodes the per-item flags. It also keeps the sub-item list that Fill later hands to the
        /// in-memory list.
        /// </summary>
        public CRoomCalendar(CSettings a_Settings, eRoomCalMode_t a_eRoomCalMode, CSubItemList a_lstSubItems)
        {
            _Token = a_Settings.Token;
            _mdb = a_Settings.mdb;
            _lstRooms = new Dictionary<RoomKey, CRoom>();
            _eRoomCalMode = a_eRoomCalMode;
            _lstSubItems = a_lstSubItems;

            // GetParam returns text, so a flag counts as set only when the text equals
            // true.ToString(). Any other value, a missing parameter included, counts as false.
            _bPropertyManagement = _mdb.GetParam(_Token.iItemId, "bPropertyManagement") == true.ToString();

            // Builds the weekend mask from the seven item parameters. With bWeekend_6 and
            // bWeekend_7 both true the mask is 64 + 128 = 192, and GetXml_Header then marks Friday
            // (bit 6) and Saturday (bit 7).
            for (int i = 1; i < 8; i++)
            {
                if (_mdb.GetParam(_Token.iItemId, "bWeekend_" + i) == true.ToString())
                {
                    _iFlag_WeekEndDays += System.Convert.ToInt32(Math.Pow(2, i));
                }
            }
        }
        /// <summary>
        /// Same setup as the settings overload, but _lstSubItems stays null, and Fill passes that
        /// null on to the in-memory list when it creates one.
        /// </summary>
        public CRoomCalendar(CInfoToken a_Token, CMdb a_mdb, eRoomCalMode_t a_eRoomCalMode)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _lstRooms = new Dictionary<RoomKey, CRoom>();
            _eRoomCalMode = a_eRoomCalMode;

            _bPropertyManagement = _mdb.GetParam(_Token.iItemId, "bPropertyManagement") == true.ToString();

            for (int i = 1; i < 8; i++)
            {
                if (_mdb.GetParam(_Token.iItemId, "bWeekend_" + i) == true.ToString())
                {
                    _iFlag_WeekEndDays += System.Convert.ToInt32(Math.Pow(2, i));
                }
            }
        }
        /// <summary>
        /// Returns the cell for one room on one date, indexed by whole days from _dtStart. It
        /// returns null when no room has that sub-item and room id. A date before _dtStart gives a
        /// negative index, and Array.GetValue then throws IndexOutOfRangeException.
        /// </summary>
        public CRoom_DayInfo GetCellInfo(int iSubItemId, short iRoomId, DateTime dt)
        {
            CRoom Room = GetRoom(iSubItemId, iRoomId);
            if (Room != null)
            {
                int iIndex = (dt - _dtStart).Days;
                return (CRoom_DayInfo)Room.aDayInfo.GetValue(iIndex);
            }
            return null;
        }
        /// <summary>
        /// Linear scan of _lstRooms that matches both sub-item and room id. The first match in
        /// enumeration order wins, and null means no match.
        /// </summary>
        private CRoom GetRoom(int iSubItemId, short iRoomId)
        {
            CRoom Room = null;
            for (int i = 0; i < _lstRooms.Count; i++)
            {
                Room = _lstRooms.ElementAt(i).Value;
                if (Room.iSubItemId == iSubItemId && Room.iRoomId == iRoomId)
                { 
                    return Room;
                }
            }
            Room = null;
            return Room;
        }
        /// <summary>
        /// Finds a room's position in _lstRooms. With iRoomId 0 it returns the first room of the
        /// sub-item; otherwise it returns the room with that id within the sub-item. It returns -1
        /// when nothing matches. FillLine and the DailyEx lookup start from this position and step
        /// forward, so rooms of one sub-item must sit next to each other in enumeration order.
        /// </summary>
        private int GetRoomIndex(int iSubItemId, short iRoomId)
        {
            CRoom Room = null;
            for (int i = 0; i < _lstRooms.Count; i++)
            {
                Room = _lstRooms.ElementAt(i).Value;
                if (Room.iSubItemId == iSubItemId)
                {
                    if ((iRoomId > 0 && Room.iRoomId == iRoomId) ||
                        iRoomId == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Finds the room that holds a given reservation line. With a room id it is a plain lookup.
        /// In DailyEx with room id 0 it starts at the sub-item's first room and scans forward for a
        /// day cell carrying that order and line, since FillLine put unassigned lines on whichever
        /// room it found free. Every other period returns null.
        /// </summary>
        private CRoom GetRoom(ePeriod_t ePeriod, int iSubItemId, short iRoomId, int iOrderId, short iResLineId)
        {
            CRoom Room = null;
            if (iRoomId > 0)
            {
                return GetRoom(iSubItemId, iRoomId);
            }
            if (ePeriod == ePeriod_t.DailyEx)
            {
                // A position of -1 makes Room null and skips the loop below. The method then
                // returns null.
                int iNewIndex = GetRoomIndex(iSubItemId, 0);
                Room = iNewIndex >= 0 ? _lstRooms.ElementAt(iNewIndex).Value : null;
                bool bFound = false;
                // The scan runs on past the sub-item's own rooms. The sub-item test inside it
                // makes sure only cells of the right sub-item can match, and the first matching
                // cell ends both loops.
                for (int i = iNewIndex; !bFound && i >= 0 && i < _lstRooms.Count; i++)
                {
                    Room = _lstRooms.ElementAt(i).Value;
                    for (int y = 0; !bFound && y < Room.aDayInfo.Length; y++)
                    {
                        CRoom_DayInfo DayInfo = (CRoom_DayInfo)Room.aDayInfo.GetValue(y);
                        bFound =  (Room.iSubItemId == iSubItemId && 
                            DayInfo.iOrderId == iOrderId && DayInfo.iResLineId == iResLineId);
                    }
                }
                if (!bFound)
                {
                    Room = null;
                }
            }
            else
            {
                Room = null;
            }
            return Room;
        }
        #region Init,Fill
        /// <summary>
        /// Calls the main Init with a day count of 0, so the period alone decides how long the
        /// window is.
        /// </summary>
        public void Init(DateTime dtDate, ePeriod_t ePeriod, eRoomCalMode_t eRoomCalMode)
        {
            Init(dtDate, ePeriod, eRoomCalMode, 0);
        }
        /// <summary>
        /// Rebuilds the room list for a window. It sets the dates and reads each sub-item that
        /// passes the filter. Each sub-item's room rows become CRoom entries; DailyEx uses
        /// CRoom_WithManualCleanings so the day's manual cleaning can be attached. Dorm sub-items
        /// are resized to the beds in use, kitchen order rows are added in KitchenOrders mode,
        /// hidden entries are counted, and package rooms are linked. An error is logged and stops
        /// the build, leaving whatever was already added.
        /// </summary>
        public void Init(DateTime dtDate, ePeriod_t ePeriod, eRoomCalMode_t eRoomCalMode, int iDays)
        {
            // Get/Set local data            
            int iSubItemId = 0;
            int iQty;
            string sSubItemName;
            short iItemId = _Token.iItemId;
            bool bHide;
            string sSIColor = "";
            bool bExcStat;

            string sSQL = "";
            string s = "";

            bool bHasResForItem;
            bool bIsDormSubItem;
            DataSet ds;
            DataSet dsRooms;
            ArrayList lstRoomsId = new ArrayList();
            _NumberOfExcStatRooms = 0;
            try
            {
                // Keeps one connection open across the many queries that follow. The finally block
                // at the end always clears the flag, whether Init succeeds or fails.
                _mdb.bKeepConnOpen = true;
                // An iDays of 0 means the period's default length is used. A positive value
                // matters only for the CleaningSchedule weekly window; see
                // Set_dtStart_dtEnd_iDaysCount.
                if (iDays == 0)
                {
                    Set_dtStart_dtEnd_iDaysCount(dtDate, ePeriod);
                }
                else
                {
                    Set_dtStart_dtEnd_iDaysCount(dtDate, ePeriod, iDays);
                }
                // Counts dorm sub-items that pass the sub-item and branch filters. A count above
                // zero turns on the per-day bed count for dorm sub-items inside the loop.
                s = "select count(iSubItemId) from SubItems where bDorm = 1";
                if (_Filter.iSubItemId > 0)
                {
                    s += " and iSubItemId = " + _Filter.iSubItemId.ToString();
                }
                if (_Filter.iItemBranchId > 0)
                {
                    s += " and iItemBranchId = " + _Filter.iItemBranchId.ToString();
                }
                bHasResForItem = System.Convert.ToInt32(_mdb.ExecuteScaler(s)) > 0;
                // A station that isn't head office gets a fixed item sort of 0 and the plain
                // sub-item name. A head-office station sorts by the parent item's iSort, using 999
                // when it is null, and prefixes each name with its item id. In both cases null
                // bExcStat, bHide and sColor become 0, 0 and an empty string, so the Convert calls
                // below never see DBNull.
                if (!_Token.bHeadOfficeStation)
                {
                    s = "SELECT 0 as iItemsSort, SI.iItemId, SI.iSubItemId, SI.iQty, SI.sName, SI.bDorm,"
                    + " case when SI.bExcStat is null then 0 else SI.bExcStat end as bExcStat, case when SI.bHide is null then 0 else SI.bHide end as bHide,"
                    + " case when SI.sColor is null then '' else SI.sColor end as sColor FROM SubItems as SI ";
                }
                else
                {
                    s = "SELECT case when I.iSort is null then 999 else I.iSort end as iItemsSort, SI.iItemId, SI.iSubItemId, SI.iQty,"
                    + " convert(nvarchar(10), I.iItemId) + ' - ' + SI.sName as sName, SI.bDorm,"
                    + " case when SI.bExcStat is null then 0 else SI.bExcStat end as bExcStat, case when SI.bHide is null then 0 else SI.bHide end as bHide,"
                    + " case when SI.sColor is null then '' else SI.sColor end as sColor"
                    + " FROM SubItems as SI inner join Items as I on SI.iItemId = I.iItemId ";
                }

                // A user outside head office sees only the token's own item. Head office sees
                // every item, and WHERE 1 = 1 lets each filter clause that follows start with
                // "and".
                if (!_Token.bHeadOffice)
                {
                    // *** Not Head Office ***
                    s = s + " WHERE SI.iItemId = @iItemId";
                }
                else
                {
                    s = s + " WHERE 1 = 1";
                }
                if (_Filter.iSubItemId > 0)
                {
                    s += " and SI.iSubItemId = " + _Filter.iSubItemId.ToString();
                }
                if (_Filter.iItemBranchId > 0)
                {
                    s += " and SI.iItemBranchId = " + _Filter.iItemBranchId.ToString();
                }
                s += " ORDER BY SI.iSort, SI.iSubItemId";
                // @iItemId is replaced only after the filters have been appended. The placeholder
                // in the item clause above is therefore still present when the replacement runs.
                s = s.Replace("@iItemId", _Token.iItemId.ToString());
                ds = _mdb.ds(s);
                // The RoomsBoard template holds several queries separated by '~'. Segment 3 is the
                // room list read for each sub-item in the loop below; Fill uses segment 0 and
                // XmlParkingRooms uses segment 4.
                sSQL = _mdb.SQLQuery("RoomsBoard");
                string[] sSQLs;
                sSQLs = sSQL.Split(Convert.ToChar("~"));

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    // Each row overwrites iItemId. After the loop it holds the item of the last
                    // sub-item read, and the kitchen rows further down use that value.
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    short iItemsSort = Convert.ToInt16(dr["iItemsSort"]);
                    iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                    iQty = System.Convert.ToInt32(dr["iQty"]);
                    sSubItemName = dr["sName"].ToString();
                    sSIColor = dr["sColor"].ToString();
                    bHide = System.Convert.ToBoolean(dr["bHide"]);
                    bExcStat = Convert.ToBoolean(dr["bExcStat"]);
                    bIsDormSubItem = System.Convert.ToBoolean(dr["bDorm"]);
                    // Hidden or excluded sub-items add nothing to the room total. A dorm adds 1 in
                    // place of its bed count.
                    if (!bHide && !bExcStat)
                    {
                        _NumberOfRooms += bIsDormSubItem ? 1 : iQty;
                    }
                    // For a dorm, the bed count becomes the highest number of active lines on any
                    // single day of the window, with a floor of 1. Daily counts of 0, 3 and 2 give
                    // 3, and counts that are all 0 give 1.
                    if (bHasResForItem && bIsDormSubItem)
                    {
                        int iMax = 0;
                        // One count query per day of the window. Each counts the lines of this
                        // sub-item whose start and end range covers that date.
                        for (DateTime dt = _dtStart; dt <= _dtEnd; dt = dt.AddDays(1))
                        {
                            s = "select count(iLineId) from Reservations where iStatus = 1 and iLineType = 0 and iLineStatus = 1 and iSubItemId = "
                                + iSubItemId.ToString() + " and '@dtDate' between dtStart and dtEnd";
                            s = s.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                            int iTemp = System.Convert.ToInt32(_mdb.ExecuteScaler(s));
                            if (iTemp > iMax)
                            {
                                iMax =  iTemp;
                            }
                        }
                        // Even an unused dorm keeps one bed row, so it still appears on the board.
                        if (iMax == 0)
                        {
                            iMax++;
                        }
                        iQty = iMax;
                    }
                    // Room rows for this sub-item. @dtNow and @dtToday take the current time and
                    // date from EZCommon.dt, not from the window.
                    s = sSQLs[3];
                    s = s.Replace("@iSubItemId", iSubItemId.ToString());
                    s = s.Replace("@dtNow", EZCommon.dt.Now().ToString("yyyy-MM-dd HH:mm:ss"));
                    s = s.Replace("@dtToday", EZCommon.dt.Now().ToString("yyyy-MM-dd"));
                    dsRooms = _mdb.ds(s);
                    // A non-dorm sub-item takes every room row. A dorm takes at most iQty rows,
                    // and when fewer rows come back, the loop at the end of this body adds
                    // numbered beds.
                    for (int j = 0; j < dsRooms.Tables[0].Rows.Count && (!bIsDormSubItem || (bIsDormSubItem && (j < iQty))); j++)
                    {
                        CRoom Room =null;
                        // DailyEx needs the manual-cleaning fields of CRoom_WithManualCleanings;
                        // other periods use a plain CRoom. Both kinds are given _iDaysCount as
                        // their size argument.
                        if (ePeriod == ePeriod_t.DailyEx)
                        {
                            Room = new CRoom_WithManualCleanings(_iDaysCount);
                        }
                        else
                        {
                            Room = new CRoom(_iDaysCount);
                        }
                        Room.bDorm = bIsDormSubItem;
                        Room.iItemId = iItemId;
                        Room.iItemsSort = iItemsSort;
                        Room.iSubItemId = iSubItemId;
                        Room.iRoomsGroup = System.Convert.ToInt32(dsRooms.Tables[0].Rows[j]["iRoomsGroup"]);
                        Room.sSubItemName = sSubItemName;
                        Room.sSIColor = sSIColor;
                        Room.bHide = bHide;
                        Room.bExcStat = bExcStat;
                        Room.iRoomId = System.Convert.ToInt16(dsRooms.Tables[0].Rows[j]["iRoomId"]);
                        // Every fetched dorm row is named 1. The extra beds added below are named
                        // by their position instead.
                        Room.sRoomName = bIsDormSubItem ? "1" : dsRooms.Tables[0].Rows[j]["sRoomName"].ToString();
                        Room.iCategories = System.Convert.ToInt32(dsRooms.Tables[0].Rows[j]["iCategories"]);
                        Room.sToolTip = dsRooms.Tables[0].Rows[j]["sCategories"].ToString();
                        Room.iSort = System.Convert.ToInt16(dsRooms.Tables[0].Rows[j]["iSort"]);
                        Room.bClean = System.Convert.ToBoolean(dsRooms.Tables[0].Rows[j]["bClean"]);
                        Room.iCleanId = System.Convert.ToInt16(dsRooms.Tables[0].Rows[j]["iCleanId"]);
                        // The cleaning colour and description come from the token's per-item
                        // cache. A lookup that fails is swallowed and leaves the field as it was,
                        // which GetXml later shows as the colour red and an empty description.
                        if (Room.iCleanId > 0)
                        {
                            try
                            {
                                Room.sCleanColor = ((CItemCashRepo)_Token.CashRipo[Room.iItemId]).lstCleanings[Room.iCleanId].sShortDesc;
                            }
                            catch { }
                            try
                            {
                                Room.sCleanDesc = ((CItemCashRepo)_Token.CashRipo[Room.iItemId]).lstCleanings[Room.iCleanId].sDesc;
                            }
                            catch { }
                        }
                        Room.bOOO = System.Convert.ToBoolean(dsRooms.Tables[0].Rows[j]["bOOO"]);
                        Room.bClientInRoom = System.Convert.ToBoolean(dsRooms.Tables[0].Rows[j]["bClientInRoom"]);
                        Room.iSonRoomId = System.Convert.ToInt16(dsRooms.Tables[0].Rows[j]["iSonRoomId"]);

                        DataSet dsTemp;
                        DataSet dsQty;
                        // In DailyEx only, looks up the manual cleaning booked for this room on
                        // dtDate, that is from dtDate up to but not including the next day, among
                        // active orders of the token's item.
                        if (ePeriod == ePeriod_t.DailyEx)
                        {
                            sSQL = "SELECT CL.iCleaningId";
                            sSQL += " FROM Orders as O inner join CleaningsManual as CL on O.iItemId = CL.iItemId and O.iOrderId = CL.iOrderId";
                            sSQL += " WHERE O.iStatus = 1 and O.iLineType = 0 and CL.dtDate >= '@dtStart' and CL.dtDate < '@dtEnd' and CL.bActive = 1";
                            sSQL += " and O.iItemId = @iItemId and CL.iRoomId = @iRoomId";
                            sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                            sSQL = sSQL.Replace("@iRoomId", Room.iRoomId.ToString());
                            sSQL = sSQL.Replace("@dtStart", dtDate.ToString("yyyy-MM-dd"));
                            sSQL = sSQL.Replace("@dtEnd", dtDate.AddDays(1).ToString("yyyy-MM-dd"));
                            // A null scalar turns into clean id 0. bManualCleaning is then set for
                            // any id of 0 or more, so it is also true for that 0.
                            string sTemp = _mdb.ExecuteScaler(sSQL);
                            ((CRoom_WithManualCleanings)Room).iManualCleaningId = sTemp == null ? System.Convert.ToInt16(0) : System.Convert.ToInt16(sTemp);
                            ((CRoom_WithManualCleanings)Room).bManualCleaning = ((CRoom_WithManualCleanings)Room).iManualCleaningId >= 0;

                            // The clean-type query joins description and short description with
                            // ';', and the split that follows separates them again into the two
                            // fields.
                            if (((CRoom_WithManualCleanings)Room).iManualCleaningId > 0)
                            {
                                // - Manuel Cleanings
                                sSQL = "select sDesc + ';' + sShortDesc from CleanTypes where iItemId = " + _Token.iItemId.ToString()
                                    + " and iCleanId = " + ((CRoom_WithManualCleanings)Room).iManualCleaningId.ToString();
                                sTemp = _mdb.ExecuteScaler(sSQL);
                                string[] aTemp = sTemp.Split(Convert.ToChar(";"));
                                ((CRoom_WithManualCleanings)Room).sManualCleaningDesc = aTemp[0];
                                ((CRoom_WithManualCleanings)Room).sManualCleaningShortDesc = aTemp[1];
                            }
                            // Night-cleaning mode also needs the room's time for that cleaning
                            // type. A missing or unreadable value becomes 0.
                            if (eRoomCalMode == eRoomCalMode_t.NightCleaning && ((CRoom_WithManualCleanings)Room).iManualCleaningId > 0)
                            {
                                sSQL = "select dTime from RoomsCleanTime where iItemId = " + _Token.iItemId.ToString()
                                    + " and iCleanId = " + ((CRoom_WithManualCleanings)Room).iManualCleaningId.ToString()
                                    + " and iRoomId = " + Room.iRoomId.ToString();
                                decimal dTemp;
                                try
                                {
                                    dTemp = System.Convert.ToDecimal(_mdb.ExecuteScaler(sSQL));
                                }
                                catch
                                {
                                    dTemp = 0;
                                }
                                ((CRoom_WithManualCleanings)Room).dManualCleanTime = dTemp;
                            }
                        }
                        // Add Room
                        _lstRooms[new RoomKey(Room.iItemId, Room.iRoomId)] = Room;
                        // Records room ids in the order the fetched rooms were added; extra dorm
                        // beds and kitchen rows are left out. The package step further down treats
                        // a position in this list as the same position in _lstRooms.
                        lstRoomsId.Add(Room.iRoomId);
                        // Cleared so that the dorm loop below reloads its lookups for this room
                        // row.
                        dsQty = null;
                        dsTemp = null;

                        // Adds the dorm beds from h = number of fetched rows up to iQty - 1.
                        // Because this loop sits inside the row loop, it runs once for each
                        // fetched row. It writes the same keys each time, so later runs replace
                        // earlier ones. When no room rows come back at all, the outer loop never
                        // runs and no beds are added.
                        for (int h = dsRooms.Tables[0].Rows.Count; bIsDormSubItem && h < iQty; h++)
                        {
                            CRoom Room2;
                            if (ePeriod == ePeriod_t.DailyEx)
                            {
                                Room2 = new CRoom_WithManualCleanings(_iDaysCount);
                            }
                            else
                            {
                                Room2 = new CRoom(_iDaysCount);
                            }
                            Room2.bDorm = bIsDormSubItem;
                            Room2.iItemId = iItemId;
                            Room2.iSubItemId = iSubItemId;
                            Room2.sSubItemName = sSubItemName;
                            Room2.bHide = bHide;
                            Room2.bExcStat = bExcStat;
                            // dsQty lists the item's dorm sub-items ordered by id, and the bed-id
                            // arithmetic below walks it. dsTemp holds this sub-item's named room
                            // ids.
                            if (dsQty == null)
                            {
                                sSQL = string.Format("select iSubItemId, iQty from SubItems where iItemId = {0} and bDorm = 1 order by iSubItemId", iItemId);
                                dsQty = _mdb.ds(sSQL);
                                sSQL = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and iSubItemId = {1} order by iRoomId", iItemId, iSubItemId);
                                dsTemp = _mdb.ds(sSQL);
                            }
                            try
                            {
                                // Counts the dorm sub-items that come before this one (iQtyAgg)
                                // and adds up their quantities (iQtyPos), stopping at this
                                // sub-item's own row.
                                int iQtyAgg = 0;
                                int iQtyPos = 0;
                                foreach (DataRow dr2 in dsQty.Tables[0].Rows)
                                {
                                    if (System.Convert.ToInt32(dr2["iSubItemId"]) == iSubItemId)
                                        break;
                                    else
                                    {
                                        iQtyAgg++;
                                        iQtyPos += System.Convert.ToInt32(dr2["iQty"]);
                                    }
                                }
                                // Bed id is iQtyAgg * iQtyPos + 999 + h. For the second dorm,
                                // after one with qty 4, bed h = 2 gets 1 * 4 + 999 + 2 = 1005; the
                                // first dorm gives 999 + h.
                                int iFin = iQtyAgg * iQtyPos + 999 + h;
                                Room2.iRoomId = System.Convert.ToInt16(iFin);
                            }
                            catch
                            {
                                // Any failure in the arithmetic or in the conversion to short,
                                // including a sum above 32767, gives the bed room id 0.
                                Room2.iRoomId = 0;
                            }
                            // Beds are named by their 1-based position, so the bed with h = 2
                            // shows as 3.
                            Room2.sRoomName = (h + 1).ToString();
                            
                            _lstRooms[new RoomKey(Room2.iItemId, Room2.iRoomId)] = Room2;
                        }
                    }
                }
                // Add merge mode rows
                if (eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                {
                    // In KitchenOrders mode, one board row is added for each order from segment 5
                    // of KitchenRpt on _dtEnd. Each row gets sub-item id 100000 plus the order id
                    // and room id 1, and Fill and FillMeals find it again by those values. Its
                    // dictionary key uses room id -1 - i so that every row gets its own key.
                    s = _mdb.SQLQuery("KitchenRpt");
                    s = _mdb.RemoveRemarks(s);
                    s = s.Split(Convert.ToChar("~"))[5];
                    s = s.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                    s = s.Replace("@iItemId", _Token.iItemId.ToString());
                    s = s.Replace("@dtDate", _dtEnd.ToString("yyyy-MM-dd"));
                    DataSet dsLines = _mdb.ds(s);
                    for (int i = 0; i < dsLines.Tables[0].Rows.Count; i++)
                    {
                        CRoom Room;
                        if (ePeriod == ePeriod_t.DailyEx)
                        {
                            Room = new CRoom_WithManualCleanings(_iDaysCount);
                        }
                        else
                        {
                            Room = new CRoom(_iDaysCount);
                        }
                        Room.bDorm = false;
                        // iItemId holds the item of the last sub-item read, or the token's item id
                        // when no sub-item was read.
                        Room.iItemId = iItemId;
                        Room.iSubItemId = 100000 + System.Convert.ToInt32(dsLines.Tables[0].Rows[i]["iOrderId"]);
                        // Fixed display label for all order rows; sRoomName beside it carries the
                        // order number.
                        Room.sSubItemName = "הזמנה";
                        Room.iRoomId = 1;
                        Room.sRoomName = System.Convert.ToInt32(dsLines.Tables[0].Rows[i]["iOrderId"]).ToString();
                        // Sorts after everything already present. With 40 entries in _lstRooms,
                        // row i = 0 gets sort 140.
                        Room.iSort = System.Convert.ToInt16(_lstRooms.Count + 100 + i);
                        _lstRooms[new RoomKey(Room.iItemId, System.Convert.ToInt16(-1 - i))] = Room;
                    }
                }
                // Counts hidden or excluded entries among everything added so far, dorm beds and
                // kitchen rows included.
                _NumberOfExcStatRooms = _lstRooms.Values.Count(r => r.bHide || r.bExcStat);
                // Packages
                for (int i = 0; i < _lstRooms.Count; i++) 
                {
                    // Package linking. A room naming a son room id takes the son's name, and the
                    // son takes the parent's id and name. The son is found by its position in
                    // lstRoomsId and read at that same position in _lstRooms, so the two must keep
                    // the same order.
                    CRoom Room = _lstRooms.ElementAt(i).Value;
                    if (Room.iSonRoomId > 0) 
                    {
                        int iIndex = lstRoomsId.IndexOf(Room.iSonRoomId);
                        if (iIndex >= 0) 
                        {
                            Room.sSonRoomName = _lstRooms.ElementAt(iIndex).Value.sRoomName;
                            _lstRooms.ElementAt(iIndex).Value.iParentRoomId = Room.iRoomId;
                            _lstRooms.ElementAt(iIndex).Value.sParentRoomName = Room.sRoomName;
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // Any failure ends Init here without rethrowing, and the rooms added so far stay
                // in _lstRooms.
                CLogger.LogErr("CRoomCalendar.Init", Exc);
                return;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }
        }
        /// <summary>
        /// Places reservation lines on the board in two passes, plus a third in kitchen mode. Pass
        /// one places each row once with FillLine. Pass two does the same, but when a whole stay
        /// cannot be placed it retries one day at a time, records days that still fail and may
        /// warn. Rows come from the in-memory list for windows starting this month or later in edit
        /// mode with licence bit 1 set; otherwise they come from the RoomsBoard query. Init must
        /// have set the window and rooms first.
        /// </summary>
        public void Fill(DateTime dtDate)
        {
            string sSQL;
            StringBuilder sbSQL;
            DataView dv = null;
            DataRowView drv;
            int iSubItemId;
            int iOrderId;
            short iRoomId = 0;
            short iResLineId;
            short iAgentId;
            DateTime dtStart;
            DateTime dtEnd;
            string sClientName;
            CRoomInfo RoomInfo = new CRoomInfo();
            // Clearing the last clash pair makes the first clash of this fill always show its
            // warning.
            _iLastCollisionOrderId2 = _iLastCollisionOrderId1 = 0;
            // First day of the current month, built from DateTime.Now through a date string.
            // Windows starting on or after it may use the in-memory list.
            DateTime dtFirstDayOfThisMonth = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-01");
            bool bRoomIdExist = false;
            try
            {
                _mdb.bKeepConnOpen = true;
                // Checks whether any named rooms exist for the item, within the sub-item filter
                // when set. When none exist, every row is treated as room id 0, so FillLine places
                // it on the first free room of its sub-item.
                sSQL = "SELECT COUNT(iRoomId) FROM tblSIRoomsNames";
                if (!_Token.bHeadOffice)
                {
                    sSQL = sSQL + " WHERE iItemId = " + _Token.iItemId.ToString();
                }
                // Outside head office a WHERE clause already exists, so the sub-item filter is
                // appended with "and". For head office the filter starts the WHERE clause itself.
                if (!_Token.bHeadOffice && _Filter.iSubItemId > 0)
                {
                    sSQL += " and iSubItemId = " + _Filter.iSubItemId.ToString();
                }
                // *** Head office Only ***
                else if (_Token.bHeadOffice && _Filter.iSubItemId > 0)
                {
                    sSQL += " WHERE iSubItemId = " + _Filter.iSubItemId.ToString();
                }
                bRoomIdExist = System.Convert.ToInt32(_mdb.ExecuteScaler(sSQL)) > 0;
                // The in-memory path requires three things: the window starts on or after the
                // first of this month, the app is in edit mode, and bit 1 of the item's licence
                // type is set. Pass two repeats the same test so both passes read from the same
                // source.
                if (_dtStart >= dtFirstDayOfThisMonth && _Token.eAppMode == AppMode.Edit && (_Token.Item.iLicenseType & 1) > 0)
                {
                    if (_InMemoryList == null)
                    {
                        // Created only once per instance. Fill() reloads it each time so it
                        // reflects the current reservations.
                        _InMemoryList = new CCalendarRooms_InMemoryList(_Token, _mdb, _lstSubItems);
                    }
                    _InMemoryList.Fill();
                    // The last argument false selects the pass-one rows; pass two calls the same
                    // view with true.
                    dv = _InMemoryList.dv(_Token.bHeadOffice, _Token.iItemId, _dtStart, _dtEnd, dtDate, _Filter, false);
                }
                else
                {
                    // Query path. It takes segment 0 of RoomsBoard and opens the Weekly or Daily
                    // block by deleting its comment markers. It then opens the RoomId_bt_0 block
                    // the same way, and RemoveRemarks strips whatever remains commented.
                    sSQL = _mdb.SQLQuery("RoomsBoard");
                    sSQL = sSQL.Split(Convert.ToChar("~"))[0];
                    if (_ePeriod == ePeriod_t.Weekly)
                    {
                        sSQL = sSQL.Replace(@"/*Weekly", "");
                        sSQL = sSQL.Replace(@"Weekly*/", "");
                    }
                    else if (_ePeriod == ePeriod_t.DailyEx)
                    {
                        sSQL = sSQL.Replace(@"/*Daily", "");
                        sSQL = sSQL.Replace(@"Daily*/", "");
                    }
                    sbSQL = new StringBuilder();
                    sbSQL.Append(_mdb.RemoveRemarks(sSQL.Replace(@"/*RoomId_bt_0", "").Replace(@"RoomId_bt_0*/", "")));
                    // Placeholders are replaced as plain text. The dates use the yyyy-MM-dd form,
                    // and the filter ids go in as 0 when no filter is set.
                    sbSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                    sbSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    sbSQL.Replace("@iSubItemId", _Filter.iSubItemId.ToString());
                    sbSQL.Replace("@iItemBranchId", _Filter.iItemBranchId.ToString());
                    sbSQL.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
                    sbSQL.Replace("@dtEnd", _dtEnd.ToString("yyyy-MM-dd"));
                    dv = _mdb.ds(sbSQL.ToString()).Tables[0].DefaultView;
                }
                // Pass one. Each row is copied into the shared RoomInfo, cleared first so no value
                // carries over from the previous row, and placed with FillLine. A failed placement
                // in this pass is not retried or recorded.
                for (int i = 0; i < dv.Count; i++)
                {
                    drv = dv[i];

                    RoomInfo.Clear();

                    iSubItemId = System.Convert.ToInt32(drv["iSubItemId"]);
                    RoomInfo.iSubItemId = iSubItemId;
                    // Without named rooms the row's own room id is ignored, and FillLine goes on
                    // to search for a free room.
                    if (bRoomIdExist)
                    {
                        iRoomId = System.Convert.ToInt16(drv["i_RoomId"]);
                    }
                    else
                    {
                        iRoomId = 0;
                    }
                    RoomInfo.iRoomId = iRoomId;
                    string ddd = drv["dt_Start"].ToString();
                    dtStart = System.Convert.ToDateTime(drv["dt_Start"]);
                    RoomInfo.dtStart = dtStart;
                    dtEnd = System.Convert.ToDateTime(drv["dt_End"]);
                    RoomInfo.dtEnd = dtEnd;
                    iOrderId = System.Convert.ToInt32(drv["iOrderId"]);
                    RoomInfo.iOrderId = iOrderId;
                    // A missing or non-numeric line id becomes 0. That 0 is the value FillMeals
                    // and FillCleanings later match on.
                    try
                    {
                        iResLineId = System.Convert.ToInt16(drv["iResLineId"]);
                    }
                    catch
                    {
                        iResLineId = 0;
                    }
                    RoomInfo.iResLineId = iResLineId;
                    bool bPaid = System.Convert.ToInt32(drv["bPaid"]) == 1;
                    RoomInfo.bPaid = bPaid;
                    bool bRoomBlock = System.Convert.ToInt32(drv["bRoomBlock"]) == 1;
                    RoomInfo.bRoomBlock = bRoomBlock;
                    bool bInternetRes = System.Convert.ToInt32(drv["bInternetRes"]) == 1;
                    RoomInfo.bInternetRes = bInternetRes;
                    iAgentId = System.Convert.ToInt16(drv["iAgentId"]);
                    RoomInfo.iAgentId = iAgentId;
                    int iFlag = System.Convert.ToInt32(drv["iFlag"]);
                    RoomInfo.iFlag = iFlag;
                    short iBoardBase;
                    try
                    {
                        iBoardBase = System.Convert.ToInt16(drv["iBoardBase"]);
                    }
                    catch
                    {
                        iBoardBase = 0;
                    }
                    RoomInfo.iBoardBase = iBoardBase;
                    // asDailyBoardBase holds one comma-separated board code per day. Any parse
                    // failure is swallowed and leaves aiDailyBoardBase unset by this row, for
                    // example with "1,2,3" giving three entries.
                    try
                    {
                        if (drv["asDailyBoardBase"].ToString().Length > 0)
                        {
                            string[] asDailyBoardBase = drv["asDailyBoardBase"].ToString().Split(Convert.ToChar(","));
                            RoomInfo.aiDailyBoardBase = (short[])System.Array.CreateInstance(typeof(short), asDailyBoardBase.Length);
                            for (int j = 0; j < asDailyBoardBase.Length; j++)
                            { RoomInfo.aiDailyBoardBase.SetValue(Convert.ToInt16(asDailyBoardBase[j]), j); }
                        }
                    }
                    catch { }
                    short iOTH_HU;
                    // Negative order ids are maintenance blocks. Their label comes from
                    // sMainenanceDesc, and iOTH_HU is 0 for them.
                    if (iOrderId < 0)
                    {
                        iOTH_HU = 0;
                        sClientName = drv["sMainenanceDesc"].ToString();
                    }
                    else
                    {
                        iOTH_HU = System.Convert.ToInt16(drv["iOTH_HU"]);
                        sClientName = drv["sClientName"].ToString().Replace("&amp;", "&");
                    }
                    RoomInfo.sClientName = sClientName;
                    RoomInfo.iAdults = System.Convert.ToInt16(drv["iAdults"]);
                    RoomInfo.iChilds = System.Convert.ToInt16(drv["iChilds"]);
                    RoomInfo.iInfants = System.Convert.ToInt16(drv["iInfants"]);
                    RoomInfo.iRoomStatus = System.Convert.ToInt16(drv["iRoomStatus"]);
                    RoomInfo.bCoupon = System.Convert.ToBoolean(drv["bCoupon"]);
                    RoomInfo.bCouponRecieved = System.Convert.ToBoolean(drv["bCouponRecieved"]);
                    RoomInfo.iReservationsLineId = System.Convert.ToInt32(drv["iReservationsLineId"]);
                    RoomInfo.iNights = System.Convert.ToInt16(drv["iNights"]);
                    RoomInfo.sCheckInTime = drv["sCheckInTime"].ToString();
                    RoomInfo.sCheckOutTime = drv["sCheckOutTime"].ToString();
                    RoomInfo.iPackageId = System.Convert.ToInt16(drv["iPackageId"]);
                    RoomInfo.iResMode = System.Convert.ToInt16(drv["iResMode"]);
                    RoomInfo.iOTH_HU = iOTH_HU;
                    RoomInfo.sOperationRemark = drv["sOperationRemark"].ToString();
                    // DailyEx rows carry the order remark and the night number within the stay.
                    // The order remark falls back to an empty string when the column is missing.
                    // Other periods use the line remark.
                    if (_ePeriod == ePeriod_t.DailyEx)
                    {
                        string sOrderTempRemark = "";
                        try
                        {
                            sOrderTempRemark = drv["sRemark"].ToString();
                        }
                        catch { }
                        RoomInfo.sRemark = sOrderTempRemark;

                        RoomInfo.iNight = System.Convert.ToInt16(drv["iNight"]);
                    }
                    else
                    {
                        RoomInfo.sRemark = drv["sLineRemark"].ToString();
                    }
                    // Placement uses the row's full dates, and FillLine clips them to the window.
                    FillLine(RoomInfo.dtStart, RoomInfo.dtEnd, RoomInfo);
                }
                // Pass two reads from the same source as pass one: either the in-memory view with
                // true, or the RoomsBoard query with the RoomId_eq_0 block opened. The query text
                // reuses sSQL from pass one, which still holds segment 0 with its period block
                // opened.
                if (_dtStart >= dtFirstDayOfThisMonth && _Token.eAppMode == AppMode.Edit && (_Token.Item.iLicenseType & 1) > 0)
                {
                    dv = _InMemoryList.dv(_Token.bHeadOffice, _Token.iItemId, _dtStart, _dtEnd, dtDate, _Filter, true);
                }
                else
                {
                    sbSQL = new StringBuilder();
                    sbSQL.Append(sSQL.Replace(@"/*RoomId_eq_0", "").Replace(@"RoomId_eq_0*/", ""));
                    sbSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                    sbSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    sbSQL.Replace("@iSubItemId", _Filter.iSubItemId.ToString());
                    sbSQL.Replace("@iItemBranchId", _Filter.iItemBranchId.ToString());
                    sbSQL.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
                    sbSQL.Replace("@dtEnd", _dtEnd.ToString("yyyy-MM-dd"));
                    dv = _mdb.ds(sbSQL.ToString()).Tables[0].DefaultView;
                }
                // Pass two repeats the row-to-RoomInfo copy of pass one, with an extra fallback to
                // 0 for agent ids that fail to convert. It also adds the day-by-day retry.
                for (int i = 0; i < dv.Count; i++)
                {
                    drv = dv[i];
                    RoomInfo.Clear();
                    iSubItemId = System.Convert.ToInt32(drv["iSubItemId"]);
                    RoomInfo.iSubItemId = iSubItemId;
                    if (bRoomIdExist)
                    {
                        iRoomId = System.Convert.ToInt16(drv["i_RoomId"]);
                    }
                    else
                    {
                        iRoomId = 0;
                    }
                    RoomInfo.iRoomId = iRoomId;
                    string ddd = drv["dt_Start"].ToString();
                    dtStart = System.Convert.ToDateTime(drv["dt_Start"]);
                    RoomInfo.dtStart = dtStart;
                    dtEnd = System.Convert.ToDateTime(drv["dt_End"]);
                    RoomInfo.dtEnd = dtEnd;
                    iOrderId = System.Convert.ToInt32(drv["iOrderId"]);
                    RoomInfo.iOrderId = iOrderId;
                    try
                    {
                        iResLineId = System.Convert.ToInt16(drv["iResLineId"]);
                    }
                    catch
                    {
                        iResLineId = 0;
                    }
                    RoomInfo.iResLineId = iResLineId;
                    bool bPaid = System.Convert.ToInt32(drv["bPaid"]) == 1;
                    RoomInfo.bPaid = bPaid;
                    bool bRoomBlock = System.Convert.ToInt32(drv["bRoomBlock"]) == 1;
                    RoomInfo.bRoomBlock = bRoomBlock;
                    bool bInternetRes = System.Convert.ToInt32(drv["bInternetRes"]) == 1;
                    RoomInfo.bInternetRes = bInternetRes;
                    try
                    {
                        iAgentId = System.Convert.ToInt16(drv["iAgentId"]);
                    }
                    catch
                    {
                        iAgentId = 0;
                    }
                    RoomInfo.iAgentId = iAgentId;
                    int iFlag = System.Convert.ToInt32(drv["iFlag"]);
                    RoomInfo.iFlag = iFlag;

                    short iBoardBase;
                    try
                    {
                        iBoardBase = System.Convert.ToInt16(drv["iBoardBase"]);
                    }
                    catch
                    {
                        iBoardBase = 0;
                    }
                    RoomInfo.iBoardBase = iBoardBase;
                    try
                    {
                        if (drv["asDailyBoardBase"].ToString().Length > 0)
                        {
                            string[] asDailyBoardBase = drv["asDailyBoardBase"].ToString().Split(Convert.ToChar(","));
                            RoomInfo.aiDailyBoardBase = (short[])System.Array.CreateInstance(typeof(short), asDailyBoardBase.Length);
                            for (int j = 0; j < asDailyBoardBase.Length; j++)
                            { RoomInfo.aiDailyBoardBase.SetValue(Convert.ToInt16(asDailyBoardBase[j]), j); }
                        }
                    }
                    catch { }
                    short iOTH_HU;
                    if (iOrderId < 0)
                    {
                        iOTH_HU = 0;
                        sClientName = drv["sMainenanceDesc"].ToString();
                    }
                    else
                    {
                        iOTH_HU = System.Convert.ToInt16(drv["iOTH_HU"]);
                        sClientName = drv["sClientName"].ToString();
                    }
                    // Escaped ampersands are turned back into plain ones after the name source has
                    // been chosen, so maintenance labels are unescaped too in this pass.
                    RoomInfo.sClientName = sClientName.Replace("&amp;", "&");
                    RoomInfo.iAdults = System.Convert.ToInt16(drv["iAdults"]);
                    RoomInfo.iChilds = System.Convert.ToInt16(drv["iChilds"]);
                    RoomInfo.iInfants = System.Convert.ToInt16(drv["iInfants"]);
                    RoomInfo.iRoomStatus = System.Convert.ToInt16(drv["iRoomStatus"]);
                    RoomInfo.bCoupon = System.Convert.ToBoolean(drv["bCoupon"]);
                    RoomInfo.bCouponRecieved = System.Convert.ToBoolean(drv["bCouponRecieved"]);
                    RoomInfo.iReservationsLineId = System.Convert.ToInt32(drv["iReservationsLineId"]);
                    RoomInfo.iNights = System.Convert.ToInt16(drv["iNights"]);
                    RoomInfo.sCheckInTime = drv["sCheckInTime"].ToString();
                    RoomInfo.sCheckOutTime = drv["sCheckOutTime"].ToString();
                    RoomInfo.iPackageId = System.Convert.ToInt16(drv["iPackageId"]);
                    RoomInfo.iResMode = System.Convert.ToInt16(drv["iResMode"]);
                    RoomInfo.iOTH_HU = iOTH_HU;
                    RoomInfo.sOperationRemark = drv["sOperationRemark"].ToString();
                    if (_ePeriod == ePeriod_t.DailyEx)
                    {
                        string sOrderTempRemark = "";
                        try
                        {
                            sOrderTempRemark = drv["sRemark"].ToString();
                        }
                        catch { }
                        RoomInfo.sRemark = sOrderTempRemark;

                        RoomInfo.iNight = System.Convert.ToInt16(drv["iNight"]);
                    }
                    else
                    {
                        RoomInfo.sRemark = drv["sLineRemark"].ToString();
                    }
                    try
                    {
                        // When the whole stay does not fit in one room, each day is tried on its
                        // own with dt as both bounds. That may spread the stay over several rooms.
                        // Days that still fail are added to _lstOverBookingDates, which is created
                        // on first use.
                        if (!FillLine(RoomInfo.dtStart, RoomInfo.dtEnd, RoomInfo))
                        {
                            bool bMore = false;
                            for (DateTime dt = dtStart; dt < dtEnd.AddDays(1); dt = dt.AddDays(1))
                            {
                                if (!FillLine(dt, dt, RoomInfo))
                                {
                                    bMore = true;
                                    if (_lstOverBookingDates == null)
                                    {
                                        _lstOverBookingDates = new ArrayList();
                                    }
                                    _lstOverBookingDates.Add(dt);
                                }
                            }
                            // When every day fitted on its own, message 82 is shown with @iOrderId
                            // and @dt filled. It is skipped when the stay ended before this time
                            // yesterday, or when the sub-item has bMngByBed set.
                            if (!bMore)
                            {
                                string sMsg = _mdb.Msg(82, _Token.eLang);
                                sMsg = sMsg.Replace("@iOrderId", iOrderId.ToString());
                                sMsg = sMsg.Replace("@dt", dtStart.ToString("yyyy-MM-dd"));
                                if (dtEnd > DateTime.Now.AddDays(-1))
                                {
                                    bool bMngByBed = false;
                                    try
                                    {
                                        // A null bMngByBed reads as 0. A failed read leaves false,
                                        // so the warning is still shown.
                                        bMngByBed = System.Convert.ToBoolean(_mdb.ExecuteIntScalar(string.Format("select case when bMngByBed is null then 0 else bMngByBed end from SubItems where iSubItemId = {0}", iSubItemId)));
                                    }
                                    catch { }
                                    if (!bMngByBed)
                                    {
                                        CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception Exc)
                    {
                        // A failure for one row is logged, and the loop goes on with the next row.
                        CLogger.LogErr("CRoomCalendar.Before.FillLine", Exc);
                    }
                }

                // **************************************************
                // 3. Fill merged rooms board (only in kitchen mode)
                // **************************************************
                if (_eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                {
                    // Kitchen pass. Each order from segment 5 of KitchenRpt goes onto its own row,
                    // found by sub-item 100000 plus the order id and room 1 as Init created it,
                    // for _dtEnd only. Here @bHeadOffice is replaced before the split, so it is
                    // filled in every segment.
                    sSQL = _mdb.SQLQuery("KitchenRpt");
                    sSQL = _mdb.RemoveRemarks(sSQL);
                    sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                    sSQL = sSQL.Split(Convert.ToChar("~"))[5];
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    sSQL = sSQL.Replace("@dtDate", _dtEnd.ToString("yyyy-MM-dd"));
                    dv = _mdb.ds(sSQL).Tables[0].DefaultView;
                    for (int i = 0; i < dv.Count; i++)
                    {
                        drv = dv[i];
                        iSubItemId = 100000 + System.Convert.ToInt32(drv["iOrderId"]);
                        iRoomId = 1;
                        dtStart = _dtEnd;
                        dtEnd = _dtEnd;
                        iOrderId = System.Convert.ToInt32(drv["iOrderId"]);
                        try
                        {
                            iResLineId = System.Convert.ToInt16(drv["iResLineId"]);
                        }
                        catch
                        {
                            iResLineId = 0;
                        }
                        bool bPaid = false;
                        // Client names are shown only for Weekly and DailyEx windows; other
                        // periods leave them empty.
                        if (_ePeriod == ePeriod_t.Weekly || _ePeriod == ePeriod_t.DailyEx)
                        {
                            sClientName = drv["sClientName"].ToString();
                        }
                        else
                        {
                            sClientName = "";
                        }
                        RoomInfo.Clear();
                        RoomInfo.iSubItemId = iSubItemId;
                        RoomInfo.iRoomId = iRoomId;
                        RoomInfo.dtStart = dtStart;
                        RoomInfo.dtEnd = dtEnd;
                        RoomInfo.iOrderId = iOrderId;
                        RoomInfo.iResLineId = iResLineId;
                        RoomInfo.bPaid = bPaid;
                        RoomInfo.sClientName = sClientName;
                        try
                        {
                            // Unlike pass two, the warning comes first and the day-by-day retry
                            // follows. The range is a single day here, so the retry repeats the
                            // same single-day placement.
                            if (!FillLine(dtStart, dtEnd, RoomInfo))
                            {
                                string sMsg = _mdb.Msg(82, _Token.eLang);
                                sMsg = sMsg.Replace("@iOrderId", iOrderId.ToString());
                                sMsg = sMsg.Replace("@dt", dtStart.ToString("yyyy-MM-dd"));
                                CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                for (DateTime dt = dtStart; dt < dtEnd.AddDays(1); dt = dt.AddDays(1))
                                {
                                    FillLine(dt, dt, RoomInfo);
                                }
                            }
                        }
                        catch (Exception Exc)
                        {
                            CLogger.LogErr("CRoomCalendar.Before.FillLine", Exc);
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // An error outside the per-row handlers ends Fill without rethrowing; lines placed
                // so far stay in place.
                CLogger.LogErr("CRoomCalendar.Fill", Exc);
                return;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }
        }
        /// <summary>
        /// Places one line on a room from dtStart to dtEnd, both inclusive, and returns whether it
        /// was placed. A bVacancy of true marks a day as taken. With a room id that matches a room,
        /// every free day in range is filled, and a day already taken raises a clash warning
        /// instead; the result is true even when days clashed. Otherwise it searches from the
        /// sub-item's first room onward for a room free on every day, and returns false when none
        /// is found.
        /// </summary>
        private bool FillLine(DateTime dtStart, DateTime dtEnd, CRoomInfo RoomInfo)
        {
            int iStart, iEnd, iNewIndex;
            CRoom Room;
            bool bSuccessFill;
            bool bHideRoomRow = false;
            // The stay dates stored in each cell keep the line's own start and the caller's end
            // from before clipping, so a cell shows the real stay. In a day-by-day retry, the end
            // is that single day.
            DateTime dtNewStart = RoomInfo.dtStart;
            DateTime dtNewEnd = dtEnd;
            // Vacancy filter: a room that receives a line overlapping the requested dates gets
            // hidden. The four tests cover the filter start inside the stay, the filter end inside
            // it, the filter range inside the stay, and the stay inside the filter range. A filter
            // from day 5 to day 7 and a stay from day 6 to day 9 match the second test.
            if (_bFilterByVacancyDates)
            {
                if (dtStart <= _dtFilterVacancyStart && _dtFilterVacancyStart <= dtEnd ||
                    dtStart <= _dtFilterVacancyEnd && _dtFilterVacancyEnd <= dtEnd ||
                    dtStart <= _dtFilterVacancyStart && _dtFilterVacancyEnd <= dtEnd ||
                    _dtFilterVacancyStart <= dtStart && dtEnd <= _dtFilterVacancyEnd)
                {
                    bHideRoomRow = true;
                }
            }
            // Clips the line to the window and turns the dates into cell indexes. With a window
            // starting on day 10 and a line from day 8 to day 12, iStart is 0 and iEnd is 2. A
            // line that ends before the window leaves iEnd below iStart, so nothing is written and
            // the search branch accepts the first room without checking any day.
            if (dtStart < _dtStart)
            {
                dtStart = _dtStart;
            }
            if (dtEnd > _dtEnd)
            {
                dtEnd = _dtEnd;
            }
            iStart = (dtStart - _dtStart).Days;
            iEnd = iStart + (dtEnd - dtStart).Days;
            if (RoomInfo.iRoomId > 0)
            {
                Room = GetRoom(RoomInfo.iSubItemId, RoomInfo.iRoomId);
            }
            else
            {
                Room = null;
            }
            if (RoomInfo.iRoomId > 0 && Room != null)
            {
                Room = GetRoom(RoomInfo.iSubItemId, RoomInfo.iRoomId);
                // Fills each free day in range. A taken day keeps its occupant and leads to the
                // clash check in the else branch.
                for (int i = iStart; i <= iEnd; i++)
                {
                    if (!((CRoom_DayInfo)Room.aDayInfo.GetValue(i)).bVacancy)
                    {
                        CRoom_DayInfo dayInfo = ((CRoom_DayInfo)Room.aDayInfo.GetValue(i));
                        dayInfo.bVacancy = true;
                        dayInfo.iOrderId = RoomInfo.iOrderId;
                        dayInfo.iResLineId = RoomInfo.iResLineId;
                        dayInfo.bPaid = RoomInfo.bPaid;
                        dayInfo.dtStart = dtNewStart;
                        dayInfo.dtEnd = dtNewEnd;
                        dayInfo.sClientName = RoomInfo.sClientName;
                        // Copy info
                        int iInd = (_dtStart - dtNewStart).Days + i;
                        // iInd is the day's position counted from the line's own start. For a line
                        // starting two days before the window, window cell 0 is position 2.
                        // RoomInfo.Dup receives that position.
                        dayInfo.MoreData = RoomInfo.Dup(iInd);
                    }
                    else
                    {
                        // Warns only when the pair of order ids differs from the last pair warned
                        // about, so a clash spanning several nights shows a single message. A
                        // negative incoming order id is shown with the translated OOO prefix.
                        if (_iLastCollisionOrderId1 != RoomInfo.iOrderId || 
                            _iLastCollisionOrderId2 != ((CRoom_DayInfo)Room.aDayInfo.GetValue(i)).iOrderId)
                        {
                            String sMsg = _mdb.Msg(83, _Token.eLang);
                            if (RoomInfo.iOrderId > 0)
                            {
                                sMsg = sMsg.Replace("@iOrderId1", RoomInfo.iOrderId.ToString());
                            }
                            else
                            {
                                sMsg = sMsg.Replace("@iOrderId1", _mdb.Translate("OOO", _Token.eLang) + " " + RoomInfo.iOrderId.ToString());
                            }
                            sMsg = sMsg.Replace("@iOrderId2", ((CRoom_DayInfo)Room.aDayInfo.GetValue(i)).iOrderId.ToString());
                            CMsg.Show(_Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            _iLastCollisionOrderId1 = RoomInfo.iOrderId;
                            try
                            {
                                _iLastCollisionOrderId2 = ((CRoom_DayInfo)Room.aDayInfo.GetValue(i)).iOrderId;
                            }
                            catch
                            {
                                _iLastCollisionOrderId2 = 0;
                            }
                        }
                    }
                }
                // The room-id branch reports success whatever clashed, so clashes there never
                // reach the overbooking list or the retry.
                bSuccessFill = true;
            }
            else
            {
                // Search branch. It starts at the sub-item's first room and moves to the next room
                // in enumeration order after each busy one. It stops when a free room is found,
                // when the next room belongs to another sub-item, when the list runs out, or after
                // as many tries as there are rooms. When GetRoomIndex returns -1, ElementAt throws
                // ArgumentOutOfRangeException and the caller's catch handles it.
                iNewIndex = GetRoomIndex(RoomInfo.iSubItemId, 0);
                Room = _lstRooms.ElementAt(iNewIndex).Value;
                bool bVacancyFound = false;
                for (int i = 0; !bVacancyFound && Room != null && Room.iSubItemId == RoomInfo.iSubItemId && i < _lstRooms.Count; i++)
                {
                    bool bRoomOpenned = true;
                    // A room can be used only when no day from iStart to iEnd is taken. The first
                    // taken day ends this check.
                    for (int j = iStart; bRoomOpenned && j <= iEnd; j++)
                    {
                        if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).bVacancy)
                        {
                            bRoomOpenned = false;
                        }
                    }
                    if (bRoomOpenned)
                    {
                        for (int j = iStart; j <= iEnd; j++)
                        {
                            CRoom_DayInfo dayInfo = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j));
                            dayInfo.bVacancy = true;
                            dayInfo.iOrderId = RoomInfo.iOrderId;
                            dayInfo.iResLineId = RoomInfo.iResLineId;
                            dayInfo.bPaid = RoomInfo.bPaid;
                            dayInfo.dtStart = dtNewStart;
                            dayInfo.dtEnd = dtNewEnd;
                            dayInfo.sClientName = RoomInfo.sClientName;
                            // Copy info
                            int iInd = (_dtStart - dtNewStart).Days + j;
                            dayInfo.MoreData = RoomInfo.Dup(iInd);
                        }
                        bVacancyFound = true;
                    }
                    else
                    {
                        if (iNewIndex < _lstRooms.Count - 1)
                        {
                            Room = _lstRooms.ElementAt(++iNewIndex).Value;
                        }
                        else
                        {
                            Room = null;
                        }
                    }
                }
                bSuccessFill = bVacancyFound;
            }
            // Applies the vacancy-filter hide to the room that got the line, or to the room the
            // search stopped on. It does nothing when the search ran off the end of the list and
            // left Room null.
            if (Room != null & bHideRoomRow)
            {
                Room.bHide = true;
            }
            return bSuccessFill;
        }
        /// <summary>
        /// Builds per-room meal counters for _dtEnd. Each room gets one CRoomMeal per meal header,
        /// and four result sets add adult and child counts into the matching slot. Rows reach their
        /// room through GetRoom's DailyEx search, so Fill must have placed the lines first. GetXml
        /// in KitchenOrders mode reads aaMeals, so this must run before it.
        /// </summary>
        public void FillMeals(CMdb mdb, short iItemId)
        {
            CRoom Room;
            string sSQL;
            DataSet ds;
            string[] asSQLs;
            int iSubItemId;
            int iOrderId;
            short iRoomId;
            short iResLineId;
            short iBreakFast_Adult;
            short iBreakFast_Childs;
            short iLunch_Adult;
            short iLunch_Childs;
            short iDinner_Adult;
            short iDinner_Childs;
            short iExtraType;
            short iExtraId;
            short iAdults;
            short iChilds;
            int iIndex;
            CMealsTypes MealsTypes = new CMealsTypes();
            // The meal headers for _dtEnd set how many slots each room gets, and which slot each
            // meal type and extra id maps to.
            MealsTypes.Fill(_Token.iItemId, new CDBInterface(_mdb), _Token.eLang, _dtEnd, eRpt_t.Product);
            // Every entry, dorm beds and kitchen rows included, gets a fresh array of empty
            // counters, which replaces any counters from an earlier call.
            for (int i = 0; i < _lstRooms.Count; i++) 
            {
                Room = _lstRooms.ElementAt(i).Value;
                Room.aaMeals = Array.CreateInstance(typeof(CRoomMeal), MealsTypes.lstMealsHeader.Count);
                for (int j = 0; j < MealsTypes.lstMealsHeader.Count; j++)
                {
                    Room.aaMeals.SetValue(new CRoomMeal(), j);
                }
            }
            try
            {
                // Board meals come from segment 1 of DailyStatus for _dtEnd. Each row may add to
                // the breakfast, lunch and dinner slots of its room.
                sSQL = mdb.SQLQuery("DailyStatus");
                sSQL = _mdb.RemoveRemarks(sSQL);
                sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtDate", _dtEnd.ToString("yyyy-MM-dd"));
                asSQLs = sSQL.Split(Convert.ToChar("~"));
                // *** Room breakfasts
                sSQL = asSQLs[1];
                ds = mdb.ds(sSQL);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                    iSubItemId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                    iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                    iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                    Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId);
                    // A row whose room can't be found, for example a line Fill could not place, is
                    // skipped.
                    if (Room == null)
                    {
                        continue;
                    }
                    iBreakFast_Adult = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iBreakFast_Adults"]);
                    iBreakFast_Childs = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iBreakFast_Childs"]);
                    // Counts add up across rows. A breakfast slot already holding 2 adults, plus a
                    // row with 3, ends at 5. A sum beyond the short range throws
                    // OverflowException, and the outer catch then ends the whole method.
                    if (iBreakFast_Adult > 0 || iBreakFast_Childs > 0)
                    {
                        iIndex = MealsTypes.GetMealTypeIndex((short)eMeal_t.BreakFast, 0);
                        CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                        TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iBreakFast_Adult);
                        TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iBreakFast_Childs);
                    }
                    iLunch_Adult = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iLunch_Adults"]);
                    iLunch_Childs = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iLunch_Childs"]);
                    if (iLunch_Adult > 0 || iLunch_Childs > 0)
                    {
                        iIndex = MealsTypes.GetMealTypeIndex((short)eMeal_t.Lunch, 0);
                        CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                        TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iLunch_Adult);
                        TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iLunch_Childs);
                    }
                    iDinner_Adult = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iDinner_Adults"]);
                    iDinner_Childs = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iDinner_Childs"]);
                    if (iDinner_Adult > 0 || iDinner_Childs > 0)
                    {
                        iIndex = MealsTypes.GetMealTypeIndex((short)eMeal_t.Dinner, 0);
                        CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                        TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iDinner_Adult);
                        TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iDinner_Childs);
                    }
                }
                // *** Ordered Meals
                sSQL = mdb.SQLQuery("KitchenRpt");
                // Ordered extras come from segment 2 of KitchenRpt, and the slot is chosen from
                // the extra type together with the extra id.
                sSQL = mdb.RemoveRemarks(sSQL);
                sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtDate", _dtEnd.ToString("yyyy-MM-dd"));
                asSQLs = sSQL.Split(Convert.ToChar("~"));
                sSQL = asSQLs[2];
                ds = mdb.ds(sSQL);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                    iSubItemId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                    iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                    iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                    iExtraType = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraType"]);
                    iExtraId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraId"]);
                    iAdults = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iAdults"]);
                    iChilds = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iChilds"]);
                    Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId);
                    if (Room == null)
                    {
                        continue;
                    }
                    if (iAdults > 0 || iChilds > 0)
                    {
                        iIndex = MealsTypes.GetMealTypeIndex(iExtraType, iExtraId);
                        CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                        TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iAdults);
                        TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iChilds);
                    }
                }
                // Rows from segment 3 take their sub-item and room from the order's first room
                // line (lowest iResLineId) before the lookup. A null room id there becomes 0,
                // which sends GetRoom into its DailyEx search.
                sSQL = asSQLs[3];
                ds = mdb.ds(sSQL);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iItemId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iItemId"]);
                    iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                    iSubItemId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                    iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                    sSQL = "select iSubItemId, iRoomId from Reservations where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0 Order By iResLineId";
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@iOrderId", iOrderId.ToString());
                    DataSet dsRes = _mdb.ds(sSQL);
                    if (dsRes.Tables[0].Rows.Count > 0)
                    {
                        iSubItemId = System.Convert.ToInt32(dsRes.Tables[0].Rows[0]["iSubItemId"]);
                        try { iRoomId = System.Convert.ToInt16(dsRes.Tables[0].Rows[0]["iRoomId"]); }
                        catch { iRoomId = 0; }
                    }

                    iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                    iExtraType = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraType"]);
                    iExtraId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraId"]);
                    iAdults = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iAdults"]);
                    iChilds = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iChilds"]);
                    Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId);
                    if (Room == null)
                    {
                        continue;
                    }
                    if (iAdults > 0 || iChilds > 0)
                    {
                        iIndex = MealsTypes.GetMealTypeIndex(iExtraType, iExtraId);
                        CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                        TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iAdults);
                        TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iChilds);
                    }
                }

                // Maintenance
                sSQL = asSQLs[4];
                // Maintenance extras from segment 4 belong to the synthetic order rows. These are
                // found by sub-item 100000 plus the order id and room 1.
                ds = mdb.ds(sSQL);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                    iSubItemId = 100000 + iOrderId;
                    iRoomId = 1;
                    iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                    iExtraType = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraType"]);
                    iExtraId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iExtraId"]);
                    iAdults = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iAdults"]);
                    iChilds = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iChilds"]);
                    Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId);
                    // Here a row with no matching room is not skipped beforehand. Any failure
                    // while updating the slot, a null room included, is logged with the extra
                    // type, and the loop moves on.
                    if (iAdults > 0 || iChilds > 0)
                    {
                        try
                        {
                            iIndex = MealsTypes.GetMealTypeIndex(iExtraType, iExtraId);
                            CRoomMeal TmpMeal = (CRoomMeal)Room.aaMeals.GetValue(iIndex);
                            TmpMeal.iAdults = System.Convert.ToInt16(TmpMeal.iAdults + iAdults);
                            TmpMeal.iChilds = System.Convert.ToInt16(TmpMeal.iChilds + iChilds);
                        }
                        catch
                        {
                            CLogger.LogErr("MealsTyps.GetMealTypeIndex(iExtraType, iExtraId " + iExtraType.ToString());
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // Any other error abandons the remaining rows; counts already added stay.
                CLogger.LogErr("FillMeals", Exc);
            }
        }
        /// <summary>
        /// Gives every entry one CClean per day (_iDaysCount of them) and fills them from the
        /// FillCleanings template. For each date from _dtStart to _dtEnd, segment 0 rows and then
        /// segment 1 rows set that day's clean id. A manual row therefore overwrites a scheduled
        /// one for the same room and day. GetCleanDetails supplies the texts and times. In
        /// CleaningSchedule mode GetXml totals these entries, so this must run before it.
        /// </summary>
        public void FillCleanings(CMdb mdb, short iItemId)
        {
            // For this one item id the method writes start, error and end markers to the log. No
            // other item gets them.
            if (_Token.iItemId == 2091)
            {
                CLogger.LogErr("FillCleanings - START");
            }
            
            string sSQL;

            CClean Cleaning;
            CClean_Room Room_Cleaning;
            CRoom Room;
            // *** 0 = First Cleaning (Check In)
            sSQL = "select min(iCleanId) from CleanTypes where bCheckIn = 1 and iItemId = " + iItemId.ToString();
            try
            {
                short iFirstCleaning = Convert.ToInt16(mdb.ExecuteScaler(sSQL));
            }
            catch { }
            // *** 0 = Cleanings (Check Out)
            sSQL = "select min(iCleanId)  from CleanTypes where iItemId = " + iItemId.ToString() + " and bCheckOut = 1";
            try
            {
                short iMinCleaning = Convert.ToInt16(mdb.ExecuteScaler(sSQL));
            }
            catch { }
            // *** 0 = First Cleanings (Daily)
            sSQL = "select min(iCleanId) from CleanTypes where iItemId = " + iItemId.ToString() + " and bDaily = 1";
            try
            {
                short iFirstDailyCleaning = Convert.ToInt16(mdb.ExecuteScaler(sSQL));
            }
            catch { }
            DataSet ds;
            string[] asSQLs;
            int iOrderId;
            int iSubItemId;
            short iRoomId;
            short iResLineId;
            short iCleanId;
            string sCleanDesc;
            string sCleanShortDesc;
            double dTime;
            ArrayList lstCleanings = new ArrayList();
            ArrayList lstCleanings_dTime = new ArrayList();
            // General clean types ordered by id, the order GetCleanDetails' forward scan relies
            // on.
            sSQL = "select iCleanId, sDesc, sShortDesc from CleanTypes where iItemId = " + iItemId.ToString() + " Order by iCleanId";
            ds = mdb.ds(sSQL);
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                Cleaning = new CClean();
                Cleaning.iCleanId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iCleanId"]);
                Cleaning.sDesc = System.Convert.ToString(ds.Tables[0].Rows[i]["sDesc"]);
                Cleaning.sShortDesc = System.Convert.ToString(ds.Tables[0].Rows[i]["sShortDesc"]);
                lstCleanings.Add(Cleaning);
            }
            // Per-room clean times ordered by room and then clean id, again for GetCleanDetails'
            // forward scan. Only clean types that have a room time appear here.
            sSQL = "SELECT RT.iRoomId, RT.iCleanId, T.sDesc, T.sShortDesc, RT.dTime FROM CleanTypes as T"
                + " INNER JOIN RoomsCleanTime as RT ON (RT.iCleanId = T.iCleanId) AND (T.iItemId = RT.iItemId)"
                + " where T.iItemId = " + iItemId.ToString() + " ORDER BY RT.iRoomId, RT.iCleanId";
            ds = mdb.ds(sSQL);
            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
            {
                Room_Cleaning = new CClean_Room();
                Room_Cleaning.iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                Room_Cleaning.iCleanId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iCleanId"]);
                Room_Cleaning.sDesc = System.Convert.ToString(ds.Tables[0].Rows[i]["sDesc"]);
                Room_Cleaning.sShortDesc = System.Convert.ToString(ds.Tables[0].Rows[i]["sShortDesc"]);
                Room_Cleaning.dTime = System.Convert.ToDouble(ds.Tables[0].Rows[i]["dTime"]);
                lstCleanings_dTime.Add(Room_Cleaning);
            }
            // Every entry gets a fresh array, replacing any array from an earlier call, so reruns
            // start from empty days.
            for (int i = 0; i < _lstRooms.Count; i++)
            {
                Room = _lstRooms.ElementAt(i).Value;
                Room.aCCleanings = Array.CreateInstance(typeof(CClean), _iDaysCount);
                for (int j = 0; j < _iDaysCount; j++)
                {
                    Room.aCCleanings.SetValue(new CClean(), j);
                }
            }
            sSQL = mdb.SQLQuery("FillCleanings");
            sSQL = mdb.RemoveRemarks(sSQL);
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            asSQLs = sSQL.Split(Convert.ToChar("~"));
            try
            {
                int iCalIndex = -1;
                // iCalIndex counts days from 0 at _dtStart, matching the cell indexes FillLine
                // uses.
                for (DateTime dt = _dtStart; dt <= _dtEnd; dt = dt.AddDays(1))
                {
                    iCalIndex++;
                    sSQL = asSQLs[0];
                    sSQL = sSQL.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                    ds = mdb.ds(sSQL);
                    for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
                    {
                        iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                        iSubItemId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                        iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                        iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                        iCleanId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iCleanId"]);
                        // A row without a room id is matched through the DailyEx search for the
                        // room where its line was placed. Any other row is matched by sub-item and
                        // room id, and rows with no matching room are skipped.
                        if (iRoomId == 0)
                        { Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId); }
                        else
                        { Room = GetRoom(iSubItemId, iRoomId); }
                        if (Room == null)
                        {
                            continue;
                        }
                        Cleaning = ((CClean)Room.aCCleanings.GetValue(iCalIndex));
                        Cleaning.iCleanId = iCleanId;
                        // Clean id 0 marks an automatic cleaning, with no description and zero
                        // time. Any positive id is looked up through GetCleanDetails and marked as
                        // not automatic.
                        if (iCleanId > 0)
                        {
                            GetCleanDetails(Cleaning.iCleanId, iRoomId, lstCleanings, lstCleanings_dTime, out sCleanDesc, out sCleanShortDesc, out dTime);
                            Cleaning.sDesc = sCleanDesc;
                            Cleaning.dTime = dTime;
                            Cleaning.bAutoClean = false;
                        }
                        else
                        {
                            Cleaning.sDesc = "";
                            Cleaning.dTime = 0;
                            Cleaning.bAutoClean = true;
                        }
                    }
                    // Manual cleanings
                    sSQL = asSQLs[1];
                    // Manual cleanings for the same date run second, so they replace the clean id,
                    // text and time set by the first query.
                    sSQL = sSQL.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                    ds = mdb.ds(sSQL);
                    for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
                    {
                        iOrderId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                        iSubItemId = System.Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                        iRoomId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                        iResLineId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iResLineId"]);
                        iCleanId = System.Convert.ToInt16(ds.Tables[0].Rows[i]["iCleanId"]);
                        if (iRoomId == 0)
                        { Room = GetRoom(ePeriod_t.DailyEx, iSubItemId, iRoomId, iOrderId, iResLineId); }
                        else
                        { Room = GetRoom(iSubItemId, iRoomId); }
                        if (Room == null)
                        {
                            continue;
                        }
                        Cleaning = ((CClean)Room.aCCleanings.GetValue(iCalIndex));
                        Cleaning.iCleanId = iCleanId;
                        if (iCleanId > 0)
                        {
                            GetCleanDetails(Cleaning.iCleanId, iRoomId, lstCleanings, lstCleanings_dTime, out sCleanDesc, out sCleanShortDesc, out dTime);
                            Cleaning.sDesc = sCleanDesc;
                            Cleaning.dTime = dTime;
                            Cleaning.bAutoClean = false;
                        }
                        else
                        {
                            Cleaning.sDesc = "";
                            Cleaning.dTime = 0;
                            Cleaning.bAutoClean = true;
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // Logged under the FillMeals label. Days and rooms handled before the error keep
                // their entries, and later days stay empty.
                CLogger.LogErr("FillMeals", Exc);
                if (_Token.iItemId == 2091)
                {
                    CLogger.LogErr("FillCleanings - ERROR");
                }
            }
            if (_Token.iItemId == 2091)
            {
                CLogger.LogErr("FillCleanings - END");
            }
        }
        /// <summary>
        /// Looks up the description, short description and time for a clean type and returns
        /// whether it found one. A room-specific entry wins; otherwise the general entry supplies
        /// the texts and the time stays 0. Both scans rely on the sort orders set up in
        /// FillCleanings and stop early. For room 12, clean 3, with room entries (10,1), (12,1),
        /// (12,3): (10,1) is skipped, (12,1) is passed and (12,3) matches.
        /// </summary>
        private bool GetCleanDetails(short iCleanId, short iRoomId, ArrayList lstCleanings, ArrayList lstCleanings_dTime, out string sCleanDesc, out string sCleanShortDesc, out double dTime)
        {
            bool bFind = false;
            sCleanDesc = sCleanShortDesc = "";
            dTime = 0;
            try
            {
                // *** 1. Room cleaning
                if (iRoomId > 0)
                {
                    // Find Room Cleaning
                    int i = 0;
                    // Skips entries that belong to lower room ids.
                    for (; i < lstCleanings_dTime.Count && ((CClean_Room)lstCleanings_dTime[i]).iRoomId < iRoomId; i++)
                    {
                    }

                    // Walks this room's entries while their clean id does not exceed the one
                    // sought. It stops at the first exact match.
                    for (; !bFind && i < lstCleanings_dTime.Count && iRoomId == ((CClean_Room)lstCleanings_dTime[i]).iRoomId && iCleanId >= ((CClean_Room)lstCleanings_dTime[i]).iCleanId; i++)
                    {
                        if (iCleanId == ((CClean)lstCleanings_dTime[i]).iCleanId)
                        {
                            sCleanDesc = ((CClean)lstCleanings_dTime[i]).sDesc;
                            sCleanShortDesc = ((CClean)lstCleanings_dTime[i]).sShortDesc;
                            dTime = ((CClean)lstCleanings_dTime[i]).dTime;
                            bFind = true;
                        }
                    }
                }
                // *** 2. Standart cleaning
                if (!bFind)
                {
                    int i = 0;
                    // Skips lower clean ids, then matches only when the next entry has exactly
                    // this id. Room-less lookups, where iRoomId is 0, come straight here.
                    for (; i < lstCleanings.Count && ((CClean)lstCleanings[i]).iCleanId < iCleanId; i++)
                    {
                    }
                    if (i < lstCleanings.Count && iCleanId == ((CClean)lstCleanings[i]).iCleanId)
                    {
                        sCleanDesc = ((CClean)lstCleanings[i]).sDesc;
                        sCleanShortDesc = ((CClean)lstCleanings[i]).sShortDesc;
                        bFind = true;
                    }
                }
            }
            catch (Exception Exc)
            {
                // An error is logged and leaves whatever was found up to that point.
                CLogger.LogErr("GetCleanDetails", Exc);
            }
            return bFind;
        }
        #endregion
        #region Set up methods
        /// <summary>
        /// Window setup with a day count of 0, so each period uses its default length.
        /// </summary>
        private void Set_dtStart_dtEnd_iDaysCount(DateTime dtDate, ePeriod_t ePeriod)
        {
            Set_dtStart_dtEnd_iDaysCount(dtDate, ePeriod, 0);
        }
        /// <summary>
        /// Sets _ePeriod, the inclusive _dtStart and _dtEnd, and _iDaysCount from the requested
        /// date D. Without the vacancy filter the ranges are: Monthly from the 1st of D's month F
        /// to F + 30; Weekly from D to D + 6; Reservations from D to D + 13; daily periods from D -
        /// 1 to D; CleaningSchedule from D - 1 to D + 6, or to D + iDays - 1. The day before D is
        /// why DailyEx and cleaning output skip cell 0.
        /// </summary>
        private void Set_dtStart_dtEnd_iDaysCount(DateTime dtDate, ePeriod_t ePeriod, int iDays)
        {
            _ePeriod = ePeriod;
            CDateTime DT = new CDateTime();
            DT.SetDate(dtDate);
            if (!_bFilterByVacancyDates)
            {
                if (_ePeriod == ePeriod_t.Monthly)
                {
                    DT.SetFirstDayOfMonth();
                    _dtEnd = DT.dtDate;
                    // F + 31 becomes F + 30 after the single-day step back at the end, giving 31
                    // dates and an _iDaysCount of 32.
                    _dtEnd = _dtEnd.AddDays(31);
                }
                else if (_ePeriod == ePeriod_t.Weekly || _ePeriod == ePeriod_t.Reservations)
                {
                    if (_eRoomCalMode == eRoomCalMode_t.CleaningSchedule)
                    {
                        // Starts one day early. With iDays 0 the end is D - 1 + 8, which becomes D
                        // + 6 after the step back: 8 dates and an _iDaysCount of 9.
                        DT.SetDate(DT.dtDate.AddDays(-1));
                        _dtEnd = DT.dtDate;
                        if (iDays == 0)
                        {
                            _dtEnd = _dtEnd.AddDays(8);
                        }
                        else
                        {
                            // With iDays 5 the end is D - 1 + 6, which becomes D + 4: six dates
                            // from D - 1, and an _iDaysCount of 7.
                            _dtEnd = _dtEnd.AddDays(iDays + 1);
                        }
                    }
                    else
                    {
                        _dtEnd = DT.dtDate;
                        // Reservations adds 14 and Weekly adds 7 before the step back, giving 14
                        // and 7 dates and day counts of 15 and 8.
                        _dtEnd = _dtEnd.AddDays(_ePeriod == ePeriod_t.Reservations ? 14 : 7);
                    }
                }
                else
                {
                    // Every other period, the daily ones included, starts at D - 1 and ends at D -
                    // 1 + 2, then D after the step back. That gives an _iDaysCount of 3, with cell
                    // 1 being D.
                    DT.SetDate(DT.dtDate.AddDays(-1));
                    _dtEnd = DT.dtDate;
                    _dtEnd = _dtEnd.AddDays(2);
                }
            }
            else
            {
                // Vacancy filter. The window surrounds the vacancy dates and D is ignored. Monthly
                // pads 14 days before the start and 15 after the end, which becomes 14 after the
                // step back.
                if (_ePeriod == ePeriod_t.Monthly)
                {
                    DT.SetDate(_dtFilterVacancyStart.AddDays(-14));
                    _dtEnd = _dtFilterVacancyEnd.AddDays(15);
                }
                else
                {
                    // Other periods pad 3 days on each side and stretch to at least 7 days.
                    // Vacancy dates V to V + 1 give V - 3 to V + 4, already 7 days apart, so
                    // nothing is stretched. The step back then ends the window at V + 3.
                    DT.SetDate(_dtFilterVacancyStart.AddDays(-3));
                    _dtEnd = _dtFilterVacancyEnd.AddDays(3);
                    int iDaysTemp = (_dtEnd - DT.dtDate).Days;
                    if (iDaysTemp < 7)
                    {
                        _dtEnd = _dtEnd.AddDays(7 - iDaysTemp);
                    }

                }
            }
            // The round trip through the short date string drops any time of day, so cell
            // arithmetic in whole days stays exact.
            _dtStart = DT.dtDate;
            _dtStart = Convert.ToDateTime(_dtStart.ToShortDateString());
            _dtEnd = Convert.ToDateTime(_dtEnd.ToShortDateString());
            _dtEnd = _dtEnd.AddDays(-1);
            TimeSpan ts = _dtEnd - _dtStart;
            // _iDaysCount is one more than the number of dates in the window. Seven dates, six
            // days apart, give 8.
            _iDaysCount = ts.Days + 2;
        }
        #endregion
        #region Output
        /// <summary>
        /// Builds the header text for the board. It holds the period, the first shown date, the
        /// language, the mode flags and the name column width, then the visible sub-items, the
        /// rooms groups when property management is on, and the window dates. One Day element
        /// follows per date, with weekend, price-level or holiday marks and a mark for today. The
        /// returned text is built in sbHTML; _ePeriod from Init decides every branch.
        /// </summary>
        public string GetXml_Header(ePeriod_t ePeriod)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement node;
            XmlText oText;
            XmlElement root = xmlDoc.CreateElement("NewDataSet");
            xmlDoc.AppendChild(root);
            System.Data.DataSet ResDS = null;
            string sTemp = "";
            StringBuilder sbHTML = new StringBuilder(); 
            node = xmlDoc.CreateElement("ePeriod");
            // The XmlDocument gets the same header fields as sbHTML, but the returned string is
            // sbHTML's text.
            oText = xmlDoc.CreateTextNode(Convert.ToInt32(_ePeriod).ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("iMonth");
            oText = xmlDoc.CreateTextNode(_dtStart.AddDays(0).Month.ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("iYear");
            oText = xmlDoc.CreateTextNode(_dtStart.AddDays(0).Year.ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("iDay");
            oText = xmlDoc.CreateTextNode(_dtStart.AddDays(0).Day.ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("wd");
            oText = xmlDoc.CreateTextNode(((int)_dtStart.DayOfWeek).ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("iLang");
            oText = xmlDoc.CreateTextNode(_Token.iLang.ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("bCleaningMode");
            oText = xmlDoc.CreateTextNode(_eRoomCalMode == eRoomCalMode_t.NightCleaning ? "1" : "0");
            node.AppendChild(oText);
            root.AppendChild(node);
            node = xmlDoc.CreateElement("bPropertyManagement");
            oText = xmlDoc.CreateTextNode(_bPropertyManagement ? "1" : "0");
            node.AppendChild(oText);
            root.AppendChild(node);
            sbHTML.Append("<NewDataSet>");
            sbHTML.Append("<ePeriod>");
            sbHTML.Append(Convert.ToInt32(_ePeriod).ToString());
            sbHTML.Append("</ePeriod>");
            sbHTML.Append("<iMonth>");
            // In the text version, DailyEx reports _dtStart + 1, the day actually shown, because a
            // daily window starts one day early. The XmlDocument nodes above use _dtStart itself.
            sbHTML.Append(_dtStart.AddDays(_ePeriod == ePeriod_t.DailyEx ? 1 : 0).Month.ToString());
            sbHTML.Append("</iMonth>");
            sbHTML.Append("<iYear>");
            sbHTML.Append(_dtStart.AddDays(_ePeriod == ePeriod_t.DailyEx ? 1 : 0).Year.ToString());
            sbHTML.Append("</iYear>");
            sbHTML.Append("<iDay>");
            sbHTML.Append(_dtStart.AddDays(_ePeriod == ePeriod_t.DailyEx ? 1 : 0).Day.ToString());
            sbHTML.Append("</iDay>");
            sbHTML.Append("<wd>");
            sbHTML.Append(((int)_dtStart.AddDays(_ePeriod == ePeriod_t.DailyEx ? 1 : 0).DayOfWeek).ToString());
            sbHTML.Append("</wd>");
            sbHTML.Append("<iLang>");
            sbHTML.Append(_Token.iLang.ToString());
            sbHTML.Append("</iLang>");
            sbHTML.Append("<bCleaningMode>");
            sbHTML.Append(_eRoomCalMode == eRoomCalMode_t.NightCleaning ? "1" : "0");
            sbHTML.Append("</bCleaningMode>");
            sbHTML.Append("<bPropertyManagement>");
            sbHTML.Append(_bPropertyManagement ? "1" : "0");
            sbHTML.Append("</bPropertyManagement>");
            sbHTML.Append("<iRoomNameColWidth>");
            // iRoomNameColWidth reads a parameter and may probe the screen on every access.
            sbHTML.Append(iRoomNameColWidth.ToString());
            sbHTML.Append("</iRoomNameColWidth>");
            node = xmlDoc.CreateElement("iRoomNameColWidth");
            oText = xmlDoc.CreateTextNode(iRoomNameColWidth.ToString());
            node.AppendChild(oText);
            root.AppendChild(node);
            // List SubItems
            DataView dv = _mdb.dsSubItemList(_Token.bHeadOffice, _Token.iItemId).Tables[0].DefaultView;
            dv.RowFilter = "bHide = 0 and iQty > 0";
            dv.Sort = "sName";
            sbHTML.Append("<SubItems>");
            XmlElement rootSubItems = xmlDoc.CreateElement("SubItems");
            root.AppendChild(rootSubItems);
            for (int i = 0; i < dv.Count; i++)
            {
                XmlElement subItemNode = xmlDoc.CreateElement("SubItem");
                rootSubItems.AppendChild(subItemNode);
                node = xmlDoc.CreateElement("iSubItemId");
                oText = xmlDoc.CreateTextNode(dv[i]["iSubItemId"].ToString());
                node.AppendChild(oText);
                subItemNode.AppendChild(node);
                node = xmlDoc.CreateElement("sSubItemName");
                oText = xmlDoc.CreateTextNode(dv[i]["sName"].ToString());
                node.AppendChild(oText);
                subItemNode.AppendChild(node);
                sbHTML.Append("<SubItem>");
                sbHTML.Append("<iSubItemId>");
                sbHTML.Append(dv[i]["iSubItemId"].ToString());
                sbHTML.Append("</iSubItemId>");
                sbHTML.Append("<sSubItemName>");
                sbHTML.Append(dv[i]["sName"].ToString());
                sbHTML.Append("</sSubItemName>");
                sbHTML.Append("</SubItem>");
            }
            sbHTML.Append("</SubItems>");

            if (_bPropertyManagement)
            {
                // Rooms groups come from tblStatus rows tagged RoomsGroup for the token's item.
                // Their ids are what _Filter.iRoomsGroup is compared with in GetXml.
                string sSQL = string.Format("select iStatusId as iRoomGroup, sDesc as sRoomGroupName from tblStatus where iItemId = {0} and sTblName = 'RoomsGroup'", _Token.iItemId);
                dv = _mdb.ds(sSQL).Tables[0].DefaultView;
                sbHTML.Append("<RoomsGroup>");
                XmlElement rootRoomsGroups = xmlDoc.CreateElement("RoomsGroup");
                root.AppendChild(rootRoomsGroups);
                for (int i = 0; i < dv.Count; i++)
                {
                    XmlElement RoomGroupNode = xmlDoc.CreateElement("RoomGroup");
                    rootRoomsGroups.AppendChild(RoomGroupNode);
                    node = xmlDoc.CreateElement("iRoomGroup");
                    oText = xmlDoc.CreateTextNode(dv[i]["iRoomGroup"].ToString());
                    node.AppendChild(oText);
                    RoomGroupNode.AppendChild(node);
                    node = xmlDoc.CreateElement("sRoomGroupName");
                    oText = xmlDoc.CreateTextNode(dv[i]["sRoomGroupName"].ToString());
                    node.AppendChild(oText);
                    RoomGroupNode.AppendChild(node);
                    sbHTML.Append("<RoomGroup>");
                    sbHTML.Append("<iRoomGroup>");
                    sbHTML.Append(dv[i]["iRoomGroup"].ToString());
                    sbHTML.Append("</iRoomGroup>");
                    sbHTML.Append("<sRoomGroupName>");
                    sbHTML.Append(dv[i]["sRoomGroupName"].ToString());
                    sbHTML.Append("</sRoomGroupName>");
                    sbHTML.Append("</RoomGroup>");
                }
                sbHTML.Append("</RoomsGroup>");
            }

            // Weekly and Reservations carry both window dates. DailyEx carries only _dtEnd, under
            // the name dtStart, since that is the single day shown. Monthly carries neither.
            if (_ePeriod == ePeriod_t.Weekly || _ePeriod == ePeriod_t.Reservations)
            {
                node = xmlDoc.CreateElement("dtStart");
                oText = xmlDoc.CreateTextNode(_dtStart.ToShortDateString());
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("dtEnd");
                oText = xmlDoc.CreateTextNode(_dtEnd.ToShortDateString());
                node.AppendChild(oText);
                root.AppendChild(node);
                sbHTML.Append("<dtStart>");
                sbHTML.Append(_dtStart.ToShortDateString());
                sbHTML.Append("</dtStart>");
                sbHTML.Append("<dtEnd>");
                sbHTML.Append(_dtEnd.ToShortDateString());
                sbHTML.Append("</dtEnd>");
            }
            else if (_ePeriod == ePeriod_t.DailyEx)
            {
                node = xmlDoc.CreateElement("dtStart");
                oText = xmlDoc.CreateTextNode(_dtEnd.ToShortDateString());
                node.AppendChild(oText);
                root.AppendChild(node);
                sbHTML.Append("<dtStart>");
                sbHTML.Append(_dtEnd.ToShortDateString());
                sbHTML.Append("</dtStart>");
            }
            if (_ePeriod != ePeriod_t.DailyEx)
            {
                // One Day per date of the window. Monthly writes the day as two digits in D and
                // adds a two-digit month in M; the other periods write dd/MM in D.
                for (DateTime dt = _dtStart; dt <= _dtEnd; dt = dt.AddDays(1))
                {
                    XmlElement DayNode = xmlDoc.CreateElement("Day");
                    root.AppendChild(DayNode);
                    sbHTML.Append("<Day>");
                    sbHTML.Append("<D>");
                    if (_ePeriod == ePeriod_t.Monthly)
                    {
                        node = xmlDoc.CreateElement("D");
                        oText = xmlDoc.CreateTextNode(DDateFormat(dt));
                        node.AppendChild(oText);
                        DayNode.AppendChild(node);
                        // Pads the day to two digits, so day 7 becomes 07.
                        sTemp = dt.Day.ToString().Length < 2 ? "0" + dt.Day.ToString() : dt.Day.ToString();
                        sbHTML.Append(sTemp);
                    }
                    else
                    {
                        node = xmlDoc.CreateElement("D");
                        oText = xmlDoc.CreateTextNode(DDateFormat(dt));
                        node.AppendChild(oText);
                        DayNode.AppendChild(node);
                        sTemp = DDateFormat(dt);
                        sbHTML.Append(sTemp);
                    }
                    sbHTML.Append("</D>");
                    if (_ePeriod == ePeriod_t.Monthly)
                    {
                        sbHTML.Append("<M>");
                        node = xmlDoc.CreateElement("M");
                        oText = xmlDoc.CreateTextNode(dt.Month.ToString().Length < 2 ? "0" + dt.Month.ToString() : dt.Month.ToString());
                        node.AppendChild(oText);
                        DayNode.AppendChild(node);
                        sbHTML.Append(dt.Month.ToString().Length < 2 ? "0" + dt.Month.ToString() : dt.Month.ToString());
                        sbHTML.Append("</M>");
                    }
                    sbHTML.Append("<DATE>");
                    sbHTML.Append(dt.ToShortDateString());
                    sbHTML.Append("</DATE>");
                    sbHTML.Append("<WD>");
                    sbHTML.Append(CMisc.sDayOfWeek(Convert.ToInt32(dt.DayOfWeek), _Token.eLang));
                    sbHTML.Append("</WD>");
                    int iIndex = 0;
                    // Numbers the days 1 for Sunday through 7 for Saturday, the same bit positions
                    // the constructor used for bWeekend_1 to bWeekend_7.
                    switch (dt.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            iIndex = 1;
                            break;
                        case DayOfWeek.Monday:
                            iIndex = 2;
                            break;
                        case DayOfWeek.Tuesday:
                            iIndex = 3;
                            break;
                        case DayOfWeek.Wednesday:
                            iIndex = 4;
                            break;
                        case DayOfWeek.Thursday:
                            iIndex = 5;
                            break;
                        case DayOfWeek.Friday:
                            iIndex = 6;
                            break;
                        case DayOfWeek.Saturday:
                            iIndex = 7;
                            break;
                    }
                    // Friday is number 6, so it is tested against bit value 64. The day counts as
                    // weekend when bWeekend_6 set that bit.
                    if ((Convert.ToInt32(Math.Pow(2, iIndex)) & _iFlag_WeekEndDays) > 0)
                    {
                        sbHTML.Append("<bWeekEnd>1</bWeekEnd>");
                    }
                    // Defaults for a day with no price or holiday rows: no mark, level 0, and the
                    // per-kind maxima start at -1 so any real level beats them.
                    short iPriceLevel = 0;
                    bool bPriceLevel = false;
                    bool bHoliday = false;
                    string sDesc = "";
                    short iPriceHoliday;
                    short iPriceSeasonal;
                    iPriceHoliday = iPriceSeasonal = -1;
                    try
                    {
                        // Loaded once per call, from segment 33 of the Misc template, for the
                        // whole window. Each day then filters the cached rows instead of querying
                        // again.
                        if (ResDS == null)
                        {
                            string sSQL = _mdb.SQLQuery("Misc");
                            sSQL = sSQL.Split(Convert.ToChar("~"))[33];
                            // For head office with logical branches, the item placeholders become
                            // the column name itself, so the item condition compares the column
                            // with itself and doesn't narrow the rows to one item.
                            if (_Token.bHeadOffice && _Token.eHeadOfficeType == eHeadOffice_t.BranchsLogical)
                            {
                                sSQL = sSQL.Replace("@iItemId", "iItemId");
                                sSQL = sSQL.Replace("@iParentItemId", "iItemId");
                            }
                            else
                            {
                                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                            }
                            sSQL = sSQL.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
                            sSQL = sSQL.Replace("@dtEnd", _dtEnd.ToString("yyyy-MM-dd"));
                            // Item flag bit 2 narrows the rows to positive item ids.
                            if ((_mdb.iItemFlag(_Token.iItemId) & 2) > 0)
                            {
                                sSQL += " and iItemId > 0";
                            }
                            ResDS = _mdb.ds(sSQL);
                        }
                        DataView dvTemp = ResDS.Tables[0].DefaultView;
                        // Keeps the rows whose start and end range covers this day, compared as
                        // yyyy-MM-dd text.
                        dvTemp.RowFilter = string.Format("dtStart <= '{0}' and '{0}' <= dtEnd", dt.ToString("yyyy-MM-dd"));
                        if (dvTemp.Count > 0)
                        {
                            // With a single row, the day is marked when the row is a holiday or
                            // has a price level above 0. Its description and level are shown.
                            if (dvTemp.Count == 1)
                            {
                                iPriceLevel = System.Convert.ToInt16(dvTemp[0]["iPriceLevel"]);
                                bHoliday = System.Convert.ToBoolean(dvTemp[0]["bHoliday"]);
                                if (bHoliday || (!bHoliday && iPriceLevel > 0))
                                {
                                    sDesc = dvTemp[0]["sDesc"].ToString();
                                    iPriceLevel = System.Convert.ToInt16(dvTemp[0]["iPriceLevel"]);
                                    bPriceLevel = true;
                                }
                            }
                            else
                            {
                                // With several rows, descriptions are joined with '/', and the
                                // highest level is kept separately for holiday and non-holiday
                                // rows. A non-holiday level wins whenever one exists. A holiday
                                // row of level 2 named A plus a seasonal row of level 1 named B
                                // gives A/B and level 1.
                                sDesc = "";
                                for (int i = 0; i < dvTemp.Count; i++)
                                {
                                    iPriceLevel = System.Convert.ToInt16(dvTemp[i]["iPriceLevel"]);
                                    bHoliday = System.Convert.ToBoolean(dvTemp[i]["bHoliday"]);
                                    sTemp = dvTemp[i]["sDesc"].ToString();
                                    if (i > 0 && sDesc.Length > 0 && sTemp.Length > 0)
                                    {
                                        sDesc += "/";
                                    }
                                    sDesc += sTemp;
                                    if (bHoliday)
                                    {
                                        if (iPriceLevel > iPriceHoliday)
                                        {
                                            iPriceHoliday = iPriceLevel;
                                        }
                                    }
                                    else
                                    {
                                        if (iPriceLevel > iPriceSeasonal)
                                        {
                                            iPriceSeasonal = iPriceLevel;
                                        }
                                    }
                                    if (bHoliday || (!bHoliday && iPriceLevel > 0))
                                    {
                                        bPriceLevel = true;
                                    }
                                }
                                if (iPriceSeasonal > -1)
                                {
                                    iPriceLevel = iPriceSeasonal;
                                }
                                else
                                {
                                    iPriceLevel = iPriceHoliday;
                                }
                            }
                        }
                    }
                    catch (Exception Exc)
                    {
                        // Any failure logs and drops the day's price marks, so the day prints as
                        // an ordinary day.
                        CLogger.LogErr("CRoomCalendar.GetXml_Header.Holidays", Exc);
                        bPriceLevel = false;
                        sDesc = "";
                        iPriceLevel = 0;
                    }
                    // bRealHoliday tells whether there is any description, and isHoliday_Len
                    // carries its length for the display.
                    if (bPriceLevel)
                    {
                        sbHTML.Append("<bHoliday>1</bHoliday>");
                        sbHTML.Append("<bRealHoliday>" + ((sDesc.Length > 0) ? "1" : "0") + "</bRealHoliday>");
                        sbHTML.Append("<sHoliday>");
                        sbHTML.Append(sDesc);
                        sbHTML.Append("</sHoliday>");
                        sbHTML.Append("<isHoliday_Len>");
                        sbHTML.Append(sDesc.Length.ToString());
                        sbHTML.Append("</isHoliday_Len>");
                        sbHTML.Append("<iPriceLevel>");
                        sbHTML.Append(iPriceLevel.ToString());
                        sbHTML.Append("</iPriceLevel>");
                    }

                    // Today is found by comparing short date strings in the current culture.
                    if (dt.ToShortDateString() == System.DateTime.Now.ToShortDateString())
                    {
                        sbHTML.Append("<bToday>1</bToday>");
                    }
                    sbHTML.Append("</Day>");
                }
            }
            else
            {
                // DailyEx writes a single Day for _dtEnd, with the holiday name from HolidayName
                // when it returns one.
                for (DateTime dt = _dtEnd; dt <= _dtEnd; dt = dt.AddDays(1))
                {
                    sbHTML.Append("<Day>");
                    sbHTML.Append("<D>");
                    sbHTML.Append(dt.ToShortDateString());
                    sbHTML.Append("</D>");
                    sbHTML.Append("<WD>");
                    sbHTML.Append(CMisc.sDayOfWeek(Convert.ToInt32(dt.DayOfWeek), _Token.eLang));
                    sbHTML.Append("</WD>");
                    string sDesc = _mdb.HolidayName(_Token.bHeadOffice, _Token.iParentItemId, dt);
                    if (sDesc != null && sDesc.Length > 0)
                    {
                        sbHTML.Append("<bHoliday>1</bHoliday>");
                        sbHTML.Append("<sHoliday>");
                        sbHTML.Append(sDesc);
                        sbHTML.Append("</sHoliday>");
                    }
                    if (dt.ToShortDateString() == System.DateTime.Now.ToShortDateString())
                    {
                        sbHTML.Append("<bToday>1</bToday>");
                    }
                    sbHTML.Append("</Day>");

                }
            }
            sbHTML.Append("</NewDataSet>");
            // Unescapes existing &amp; first and then escapes every &, so ampersands already
            // escaped aren't doubled. "A &amp; B & C" ends as "A &amp; B &amp; C".
            return sbHTML.ToString().Replace("&amp;", "&").Replace("&", "&amp;");
        }
        /// <summary>
        /// Serializes without the per-day wrapper.
        /// </summary>
        public string GetXml(ePeriod_t ePeriod)
        {
            return GetXml(ePeriod, false);
        }
        /// <summary>
        /// Serializes each room in RoomList with one Day node per shown cell. Parking rows, notices
        /// and per-day totals follow, and the XmlDocument's text is returned, or an empty string if
        /// anything throws. Cell detail depends on the period: DailyEx adds check-out flags, early
        /// and late times, notices and the next check-in; other periods add the line remark fields.
        /// KitchenOrders needs FillMeals to have run first, and CleaningSchedule needs
        /// FillCleanings.
        /// </summary>
        public string GetXml(ePeriod_t ePeriod, bool bDevideByDay)
        {
            CRoom Room;
            // Collects fragments alongside xmlDoc. GetXml returns xmlDoc's text, so content added
            // here does not reach the caller.
            StringBuilder sbHTMLRooms = new StringBuilder();
            bool bIsOOO;
            bool bCheckedOutToday;
            bool bRoomHide;
            string sRoomTitle;
            string sTemp;
            bool bGetColorFromExt;
            bool bOnToday_Show_Yesturday;
            int iShowResWithNoLinaLine;
            bool bShowPersonsCount;
            bool bCompactView;
            bool bShowRoomBoard;
            bool bWeeklyAllwaysFromSunday;
            DateTime TimeTemp;

            string sCheckInTime = _mdb.GetParam(_Token.iItemId, "CheckInTime");
            String sCheckOutTime = _mdb.GetParam(_Token.iItemId, "CheckOutTime");

            string sRoomBoard_CellDblHeight = _mdb.GetParam("bRoomBoard_CellDblHeight");
            DateTime CheckIn_Time;
            DateTime CheckOut_Time;

            try
            {
                // The first call against a database with no value sets bRoomBoard_CellDblHeight:
                // true when the item has 10 rooms or fewer, false otherwise. Later calls read the
                // saved value.
                if (sRoomBoard_CellDblHeight == null)
                {
                    if (_mdb.RoomQty(_Token.iItemId) <= 10)
                    {
                        _mdb.SetParam("bRoomBoard_CellDblHeight", true.ToString());
                    }
                    else
                    {
                        _mdb.SetParam("bRoomBoard_CellDblHeight", false.ToString());
                    }
                }
                bCompactView = _mdb.GetParam("bRoomBoard_CellDblHeight") == true.ToString();
                bOnToday_Show_Yesturday = _mdb.GetParam("bOnToday_Show_Yesturday") == true.ToString();
                // A missing check-in or check-out time defaults to 15:00 or 11:00, and so does an
                // unparsable one.
                if (sCheckInTime == null || sCheckInTime.Length == 0)
                { sCheckInTime = "15:00"; }
                if (sCheckOutTime == null || sCheckOutTime.Length == 0)
                { sCheckOutTime = "11:00"; }
                try
                {
                    // The times are placed on a fixed day, so only the time of day counts when
                    // line times are compared with them later.
                    CheckIn_Time = Convert.ToDateTime("2001-01-01 " + sCheckInTime);
                    CheckOut_Time = Convert.ToDateTime("2001-01-01 " + sCheckOutTime);
                }
                catch
                {
                    CheckIn_Time = Convert.ToDateTime("2001-01-01 15:00");
                    CheckOut_Time = Convert.ToDateTime("2001-01-01 11:00");
                }


                try
                {
                    bGetColorFromExt = (_mdb.GetParam("bEchResGetColor") == true.ToString());
                }
                catch { bGetColorFromExt = false; }
                try
                {
                    bShowPersonsCount = (_mdb.GetParam("bShowPersonsCount") == true.ToString());
                }
                catch { bShowPersonsCount = false; }
                try
                {
                    bWeeklyAllwaysFromSunday = (_mdb.GetParam("bWeeklyAllwaysFromSunday") == true.ToString());
                }
                catch { bWeeklyAllwaysFromSunday = false;}
                try
                {
                    // A missing or non-numeric value gives 0.
                    iShowResWithNoLinaLine = Convert.ToInt32(_mdb.GetParam("iShowResWithNoLinaLine"));
                }
                catch { iShowResWithNoLinaLine = 0; }
                // Any sub-item or rooms-group filter forces the value to 2, whatever the parameter
                // says.
                if (_Filter.iSubItemId > 0 || _Filter.iRoomsGroup > 0)
                {
                    iShowResWithNoLinaLine = 2;
                }
                // Per-day counters, one slot per date: occupied rooms, adults, children and
                // maintenance blocks. The window dates run from index 0 to iTotalDays - 1.
                int iTotalDays = (_dtEnd - _dtStart).Days + 1;
                Array aiOccs = Array.CreateInstance(typeof(int), iTotalDays);
                Array aiPersons = Array.CreateInstance(typeof(int), iTotalDays);
                Array aiDormOccs = Array.CreateInstance(typeof(int), iTotalDays);
                Array aiOOOs = Array.CreateInstance(typeof(int), iTotalDays);
                CMealsTypes MealsTypes = null;
                // Kitchen mode keeps the meal headers so per-meal totals can be summed over all
                // rooms.
                if (_eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                {
                    MealsTypes = new CMealsTypes();
                    MealsTypes.Fill(_Token.iItemId, new CDBInterface(_mdb), _Token.eLang, _dtEnd, eRpt_t.Product);
                }
                XmlDocument xmlDoc = new XmlDocument();
                // CreateXmlDeclaration only creates the node and doesn't append it, so the
                // returned text starts at NewDataSet.
                xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement root = xmlDoc.CreateElement("NewDataSet");
                xmlDoc.AppendChild(root);
                XmlElement RoomNode;
                XmlElement DayNode;
                XmlElement root2;
                XmlElement node;
                XmlText oText;
                node = xmlDoc.CreateElement("ePeriod");
                oText = xmlDoc.CreateTextNode(Convert.ToInt32(_ePeriod).ToString());
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("iRoomNameColWidth");
                oText = xmlDoc.CreateTextNode(iRoomNameColWidth.ToString());
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("iLang");
                oText = xmlDoc.CreateTextNode(_Token.iLang.ToString());
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bEchResGetColor");
                oText = xmlDoc.CreateTextNode(bGetColorFromExt ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("iShowResWithNoLinaLine");
                oText = xmlDoc.CreateTextNode(iShowResWithNoLinaLine.ToString());
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bShowPersonsCount");
                oText = xmlDoc.CreateTextNode(bShowPersonsCount ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bRoomBoard_CellDblHeight");
                oText = xmlDoc.CreateTextNode(bCompactView ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bShowRoomBoard");
                bShowRoomBoard = _mdb.GetParam("bShowRoomBoard") == true.ToString();
                oText = xmlDoc.CreateTextNode(bShowRoomBoard ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bOnToday_Show_Yesturday");
                oText = xmlDoc.CreateTextNode(bOnToday_Show_Yesturday ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bWeeklyAllwaysFromSunday");
                oText = xmlDoc.CreateTextNode(bWeeklyAllwaysFromSunday ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bShowImgOnMonthly");
                oText = xmlDoc.CreateTextNode(ShowImgOnMonthly ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("bFilterOn");
                oText = xmlDoc.CreateTextNode(_bFilterByVacancyDates ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                // Read per item, unlike the global parameters above.
                bool bMarkCleanRooms = _mdb.GetParam(_Token.iItemId, "bMarkCleanRooms") == true.ToString();
                node = xmlDoc.CreateElement("bMarkCleanRooms");
                oText = xmlDoc.CreateTextNode(bMarkCleanRooms ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                node = xmlDoc.CreateElement("dtToday");
                oText = xmlDoc.CreateTextNode(System.DateTime.Now.ToShortDateString());
                node.AppendChild(oText);
                root.AppendChild(node);
                // Get number of rooms
                string sSQL = "SELECT sum(case when bDorm  = 1 then 1 else iQty end) FROM SubItems ";
                // *** Branch / Sub item ***
                if (!_Token.bHeadOffice)
                {
                    sSQL += " WHERE iItemId = @iItemId";
                }
                // The room total counts a dorm sub-item as 1 and any other sub-item by its iQty.
                // Head office sums every item.
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                int iIqty = _mdb.ExecuteIntScalar(sSQL);
                node = xmlDoc.CreateElement("iQty");
                oText = xmlDoc.CreateTextNode(iIqty.ToString());
                node.AppendChild(oText);
                root.AppendChild(node);
                DataSet ds;
                // Night-cleaning mode flags whether _dtEnd lies in the future. It also adds a
                // clean-type list that starts with a translated placeholder entry of value 0.
                if (_eRoomCalMode == eRoomCalMode_t.NightCleaning)
                {
                    node = xmlDoc.CreateElement("bFutureDate");
                    // bFutureDate is 1 when _dtEnd is on or after tomorrow, and 0 for today or
                    // earlier.
                    oText = xmlDoc.CreateTextNode((Convert.ToDateTime(EZCommon.dt.Now().AddDays(1).ToShortDateString()) > _dtEnd) ? "0" : "1");
                    node.AppendChild(oText);
                    root.AppendChild(node);
                    if (_sXmlCleaningList == "")
                    {
                        sSQL = "select iCleanId, sDesc from CleanTypes where iItemId = @iItemId order by iCleanId";
                        sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                        ds = _mdb.ds(sSQL);
                        XmlElement ddlNode = xmlDoc.CreateElement("ddlCleanType");
                        root.AppendChild(ddlNode);
                        node = xmlDoc.CreateElement("iValue");
                        oText = xmlDoc.CreateTextNode("0");
                        node.AppendChild(oText);
                        ddlNode.AppendChild(node);
                        node = xmlDoc.CreateElement("sValue");
                        oText = xmlDoc.CreateTextNode(_mdb.Translate("select", _Token.eLang));
                        node.AppendChild(oText);
                        ddlNode.AppendChild(node);
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            ddlNode = xmlDoc.CreateElement("ddlCleanType");
                            root.AppendChild(ddlNode);
                            node = xmlDoc.CreateElement("iValue");
                            oText = xmlDoc.CreateTextNode(ds.Tables[0].Rows[i]["iCleanId"].ToString());
                            node.AppendChild(oText);
                            ddlNode.AppendChild(node);
                            node = xmlDoc.CreateElement("sValue");
                            oText = xmlDoc.CreateTextNode(ds.Tables[0].Rows[i]["sDesc"].ToString());
                            node.AppendChild(oText);
                            ddlNode.AppendChild(node);
                        }
                    }
                }

                node = xmlDoc.CreateElement("bCleaningMode");
                oText = xmlDoc.CreateTextNode(_eRoomCalMode == eRoomCalMode_t.NightCleaning ? "1" : "0");
                node.AppendChild(oText);
                root.AppendChild(node);
                // Only affects sbHTMLRooms, wrapping its content in DayDevide with _dtEnd.
                if (bDevideByDay)
                {
                    sbHTMLRooms.Append("<DayDevide>");
                    sbHTMLRooms.Append("<dtDate>");
                    sbHTMLRooms.Append(_dtEnd.ToShortDateString());
                    sbHTMLRooms.Append("</dtDate>");
                }
                // RoomList yields the rooms sorted by item sort, item id and room sort. i becomes
                // the row part of each CellKey.
                for (int i = 0; i < RoomList.Count; i++)
                {
                    Room = (CRoom)RoomList[i];

                    #region - Room -
                    root2 = xmlDoc.CreateElement("Room");
                    root.AppendChild(root2);
                    node = xmlDoc.CreateElement("iItemId");
                    oText = xmlDoc.CreateTextNode(Room.iItemId.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iItemsSort");
                    oText = xmlDoc.CreateTextNode(Room.iItemsSort.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iSubItemId");
                    oText = xmlDoc.CreateTextNode(Room.iSubItemId.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("sRoomType");
                    oText = xmlDoc.CreateTextNode(Room.sSubItemName);
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("bSIColor");
                    oText = xmlDoc.CreateTextNode((Room.sSIColor.Length > 0) ? "1" : "0");
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("sSIColor");
                    oText = xmlDoc.CreateTextNode(Room.sSIColor);
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iRoomId");
                    oText = xmlDoc.CreateTextNode(Room.iRoomId.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("sName");
                    oText = xmlDoc.CreateTextNode(Room.sRoomName);
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iCategories");
                    oText = xmlDoc.CreateTextNode(Room.iCategories.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iSort");
                    oText = xmlDoc.CreateTextNode(Room.iSort.ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    bRoomHide = false;
                    // A room is hidden when it is flagged hidden, when it lacks any filtered
                    // category bit, or when it lies outside the filtered rooms group.
                    bRoomHide = (Room.bHide | (_iFilterCategories > 0 && ((_iFilterCategories & Room.iCategories) != _iFilterCategories)));
                    if (!bRoomHide && _Filter.iRoomsGroup > 0)
                    {
                        bRoomHide = Room.iRoomsGroup != _Filter.iRoomsGroup;
                    }
                    node = xmlDoc.CreateElement("bHide");
                    oText = xmlDoc.CreateTextNode(bRoomHide ? "1" : "0");
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    sRoomTitle = "";
                    // The title is "type - room", with the category tooltip on a new line when the
                    // room has categories.
                    sRoomTitle += Room.sSubItemName + @" - " + Room.sRoomName;
                    if (Room.iCategories > 0)
                    {
                        sRoomTitle += "\n" + Room.sToolTip;
                    }
                    node = xmlDoc.CreateElement("sTitle");
                    oText = xmlDoc.CreateTextNode(sRoomTitle);
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("bClean");
                    oText = xmlDoc.CreateTextNode(Room.bClean ? "1" : "0");
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("iCleanId");
                    // A clean room reports clean id 0 and an empty colour and description. A dirty
                    // room whose cached colour is empty is shown as red.
                    oText = xmlDoc.CreateTextNode(((Room.bClean) ? 0 : Room.iCleanId).ToString());
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("sCleanColor");
                    oText = xmlDoc.CreateTextNode(Room.bClean ? "" : ((string.IsNullOrEmpty(Room.sCleanColor)) ? "red" : Room.sCleanColor));
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("sCleanDesc");
                    oText = xmlDoc.CreateTextNode(Room.bClean ? "" : Room.sCleanDesc);
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("bOOO");
                    oText = xmlDoc.CreateTextNode(Room.bOOO ? "1" : "0");
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    node = xmlDoc.CreateElement("bClientInRoom");
                    oText = xmlDoc.CreateTextNode(Room.bClientInRoom ? "1" : "0");
                    node.AppendChild(oText);
                    root2.AppendChild(node);
                    // Package room
                    if (Room.iSonRoomId > 0)
                    {
                        // Package links set by Init. A room can carry both a son and a parent.
                        node = xmlDoc.CreateElement("iSonRoomId");
                        oText = xmlDoc.CreateTextNode(Room.iSonRoomId.ToString());
                        node.AppendChild(oText);
                        root2.AppendChild(node);
                        node = xmlDoc.CreateElement("sSonRoomName");
                        oText = xmlDoc.CreateTextNode(Room.sSonRoomName);
                        node.AppendChild(oText);
                        root2.AppendChild(node);
                    }
                    // Parent Room
                    if (Room.iParentRoomId > 0)
                    {
                        node = xmlDoc.CreateElement("iParentRoomId");
                        oText = xmlDoc.CreateTextNode(Room.iParentRoomId.ToString());
                        node.AppendChild(oText);
                        root2.AppendChild(node);
                        node = xmlDoc.CreateElement("sParentRoomName");
                        oText = xmlDoc.CreateTextNode(Room.sParentRoomName);
                        node.AppendChild(oText);
                        root2.AppendChild(node);
                    }
                    // Days
                    for (int j = 0; j < Room.aDayInfo.GetUpperBound(0); j++)
                    {
                        // The loop visits j from 0 to GetUpperBound(0) - 1, so the last cell is
                        // never written. DailyEx and CleaningSchedule also skip cell 0, the day
                        // before the shown range; it stays available for the j - 1 check-out
                        // comparison. The other periods write every visited cell.
                        if ((_eRoomCalMode != eRoomCalMode_t.CleaningSchedule && 
                            (ePeriod == ePeriod_t.Monthly || ePeriod == ePeriod_t.Weekly || ePeriod == ePeriod_t.Reservations ||
                            ePeriod == ePeriod_t.DailyEx && j > 0))
                            || (_eRoomCalMode == eRoomCalMode_t.CleaningSchedule && j > 0))
                        {
                            DayNode = xmlDoc.CreateElement("Day");
                            root2.AppendChild(DayNode);
                            node = xmlDoc.CreateElement("CellKey");
                            oText = xmlDoc.CreateTextNode(string.Format("Cell[{0}][{1}]", i, j));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            //Vacancy = 0 for occ 
                            //Vacancy = 1 for vacancy
                            node = xmlDoc.CreateElement("Vacancy");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).bVacancy ? "0" : "1"));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iOrderId");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            // Occunpancy
                            if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId > 0)
                            {
                                // A positive order id counts as an occupied room for that day.
                                aiOccs.SetValue((int)aiOccs.GetValue(j) + 1, j);
                            }
                            // Maintenance
                            if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId < 0)
                            {
                                // A negative order id is maintenance. It counts as out of order
                                // unless the room is excluded from statistics.
                                if (!Room.bExcStat)
                                {
                                    aiOOOs.SetValue((int)aiOOOs.GetValue(j) + 1, j);
                                }
                            }
                            // sOrderId is the last two digits, padded. 1234 gives 34, 7 gives 07,
                            // and 0 gives 00.
                            sTemp = (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId).ToString();
                            if (sTemp.Length > 2)
                            {
                                sTemp = sTemp.Substring(sTemp.Length - 2);
                            }
                            if (sTemp.Length == 1)
                            {
                                sTemp = "0" + sTemp;
                            }
                            node = xmlDoc.CreateElement("sOrderId");
                            oText = xmlDoc.CreateTextNode(sTemp);
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iResLineId");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iResLineId).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("bPaid");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).bPaid) ? "1" : "0");
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("dtStart");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtStart).ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("dtEnd");
                            oText = xmlDoc.CreateTextNode((((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtEnd).ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            // Check-out is the day after the stored end when the dates are in
                            // order; otherwise it is the stored start. An end on day 9 gives
                            // check-out on day 10.
                            DateTime dtTempDate = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtStart;
                            if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtStart <= ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtEnd)
                            {
                                dtTempDate = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).dtEnd.AddDays(1);
                            }
                            node = xmlDoc.CreateElement("dtCheckOut");
                            oText = xmlDoc.CreateTextNode(dtTempDate.ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("dtDate");
                            oText = xmlDoc.CreateTextNode(_dtStart.AddDays(j).ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            // Occupied cells get a colour index and client details, followed by
                            // the period-specific fields.
                            if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId > 0)
                            {
                                // The colour index is the last two digits of the order id, minus
                                // 50 when above 50, padded to two digits, so values run from 00 to
                                // 50. 1287 gives 37, 1255 gives 05 and 1203 stays 03.
                                sTemp = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId <= 0 ? Room.iItemId.ToString() : (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId).ToString();
                                if (sTemp.Length > 2)
                                {
                                    sTemp = sTemp.Substring(sTemp.Length - 2);
                                }
                                if (Convert.ToInt32(sTemp) > 50)
                                {
                                    sTemp = (Convert.ToInt32(sTemp) - 50).ToString();
                                }
                                if (sTemp.Length == 1)
                                {
                                    sTemp = "0" + sTemp;
                                }
                                sbHTMLRooms.Append(sTemp);
                                node = xmlDoc.CreateElement("iColor");
                                oText = xmlDoc.CreateTextNode(sTemp);
                                node.AppendChild(oText);
                                DayNode.AppendChild(node);
                                sTemp = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).sClientName.Replace("&amp;", "&");
                                node = xmlDoc.CreateElement("sClientName");
                                oText = xmlDoc.CreateTextNode(sTemp);
                                node.AppendChild(oText);
                                DayNode.AppendChild(node);
                                // DailyEx detail covers guest counts, the night number and night
                                // count, remarks and their lengths, breakfast and coupon flags,
                                // and the real room and reservation line ids.
                                if (ePeriod == ePeriod_t.DailyEx)
                                {
                                    CRoomInfo MoreInfo;
                                    MoreInfo = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).MoreData;

                                    node = xmlDoc.CreateElement("iAdults");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iAdults).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    // Adults add to the day's person total, and children add to
                                    // aiDormOccs, which is written out later as the day's iChilds
                                    // total.
                                    aiPersons.SetValue((int)aiPersons.GetValue(j) + Convert.ToInt32(MoreInfo.iAdults), j);
                                    node = xmlDoc.CreateElement("iChilds");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iChilds).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    aiDormOccs.SetValue((int)aiDormOccs.GetValue(j) + Convert.ToInt32(MoreInfo.iChilds), j);
                                    node = xmlDoc.CreateElement("iInfants");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iInfants).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iNight");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iNight).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iNights");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iNights).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("sRemark");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.sRemark).Trim());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("sOperationRemark");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.sOperationRemark).Trim());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iLineRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sRemark.Length.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iOperationRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sOperationRemark.Length.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bBreakfast");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.bBreakfast) ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iRoomStatus");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iRoomStatus.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bCoupon");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.bCoupon) ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    string sTempTemp = "";
                                    try
                                    {
                                        sTempTemp = ((MoreInfo.bCouponRecieved) ? "1" : "0");
                                    }
                                    catch { }
                                    node = xmlDoc.CreateElement("bCouponRecieved");
                                    oText = xmlDoc.CreateTextNode(sTempTemp);
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iRealRoomId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iRoomId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iReservationsLineId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iReservationsLineId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    // Cell j - 1 always exists here, because DailyEx never reaches
                                    // this branch with j = 0.
                                    CRoom_DayInfo DayInfo1 = (CRoom_DayInfo)Room.aDayInfo.GetValue(j - 1);
                                    CRoom_DayInfo DayInfo2 = (CRoom_DayInfo)Room.aDayInfo.GetValue(j);
                                    bCheckedOutToday = false;
                                    // A guest checked out today when yesterday's cell held an
                                    // order other than today's. Order 50 yesterday and 51 today
                                    // sets it; 50 on both days does not.
                                    bCheckedOutToday = (DayInfo1.iOrderId > 0 && (DayInfo1.iOrderId != DayInfo2.iOrderId));
                                    // Checkin + Checkout Flags
                                    node = xmlDoc.CreateElement("bCheckedOutToday");
                                    oText = xmlDoc.CreateTextNode(bCheckedOutToday ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);

                                    #region 12-04 FIXTIME
                                    // Early and late marks compare the line's time with the item's
                                    // standard time. Equal times add nothing, and unparsable times
                                    // are skipped silently.
                                    if (MoreInfo.sCheckInTime.Length > 0)
                                    {
                                        try
                                        {
                                            TimeTemp = Convert.ToDateTime("2001-01-01 " + MoreInfo.sCheckInTime);
                                            if (TimeTemp < CheckIn_Time)
                                            {
                                                node = xmlDoc.CreateElement("bEarlyCheckIn");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckInTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckInTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                            else if (TimeTemp > CheckIn_Time)
                                            {
                                                node = xmlDoc.CreateElement("bLateCheckIn");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckInTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckInTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                        }
                                        catch { }
                                    }
                                    if (MoreInfo.sCheckOutTime.Length > 0)
                                    {
                                        try
                                        {
                                            TimeTemp = Convert.ToDateTime("2001-01-01 " + MoreInfo.sCheckOutTime);
                                            if (TimeTemp > CheckOut_Time)
                                            {
                                                node = xmlDoc.CreateElement("bLateCheckOut");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckOutTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckOutTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                            else if (TimeTemp < CheckOut_Time)
                                            {
                                                node = xmlDoc.CreateElement("bEarlyCheckOut");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckOutTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckOutTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                        }
                                        catch { }
                                    }

                                    #endregion
                                    node = xmlDoc.CreateElement("bRoomBlock");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.bRoomBlock ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iOTH");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iOTH_HU.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iPackageId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iPackageId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iResMode");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iResMode.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bInternetRes");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.bInternetRes ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iAgentId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iAgentId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iFlag");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iFlag.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iBoardBase");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iBoardBase.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);

                                    // Normal mode adds the notice text for the order on _dtEnd.
                                    // That costs one query per occupied cell.
                                    if (_eRoomCalMode == eRoomCalMode_t.Normal)
                                    {
                                        node = xmlDoc.CreateElement("Notices");
                                        oText = xmlDoc.CreateTextNode(GetNotices(Room.iItemId, ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId, _dtEnd));
                                        node.AppendChild(oText);
                                        DayNode.AppendChild(node);
                                    }
                                    // bIsOOO is true when MoreInfo.iNight equals 1.
                                    bIsOOO = (MoreInfo.iNight == 1);
                                    if (_eRoomCalMode == eRoomCalMode_t.Normal || _eRoomCalMode == eRoomCalMode_t.NightCleaning)
                                    {
                                        DateTime dtOrder = System.Convert.ToDateTime("01/01/2000");
                                        if (_eRoomCalMode == eRoomCalMode_t.NightCleaning)
                                        {
                                            // In night-cleaning mode, when a different order ended
                                            // yesterday and iNight isn't 1, the room's next
                                            // check-in details go to sbHTMLRooms.
                                            if (bCheckedOutToday && !bIsOOO)
                                            {
                                                DateTime dtNextCheckIn = System.Convert.ToDateTime("01/01/01");
                                                short iNextCheckInAdults = 0;
                                                short iNextCheckInChilds = 0;
                                                short iNextCheckInInfants = 0;
                                                
                                                if (GetNextCheckIn(_dtEnd, Room.iRoomId, ref dtNextCheckIn, ref iNextCheckInAdults, ref iNextCheckInChilds, ref iNextCheckInInfants))
                                                {
                                                    sbHTMLRooms.Append("<bNextCheckIn>1</bNextCheckIn>");
                                                    sbHTMLRooms.Append("<NextCheckIn>");
                                                    sbHTMLRooms.Append("<dtNextCheckIn>");
                                                    sbHTMLRooms.Append(dtNextCheckIn.ToShortDateString());
                                                    sbHTMLRooms.Append("</dtNextCheckIn>");
                                                    sbHTMLRooms.Append("<iAdults>");
                                                    sbHTMLRooms.Append(iNextCheckInAdults.ToString());
                                                    sbHTMLRooms.Append("</iAdults>");
                                                    sbHTMLRooms.Append("<iChilds>");
                                                    sbHTMLRooms.Append(iNextCheckInChilds.ToString());
                                                    sbHTMLRooms.Append("</iChilds>");
                                                    sbHTMLRooms.Append("<iInfants>");
                                                    sbHTMLRooms.Append(iNextCheckInInfants.ToString());
                                                    sbHTMLRooms.Append("</iInfants>");
                                                    sbHTMLRooms.Append("</NextCheckIn>");
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other periods write guest counts, coupon flags, ids, the
                                    // night count, both remarks with their lengths, time marks and
                                    // line flags. They get neither notices nor next check-in data.
                                    CRoomInfo MoreInfo;
                                    MoreInfo = ((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).MoreData;
                                    node = xmlDoc.CreateElement("iAdults");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iAdults).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    aiPersons.SetValue((int)aiPersons.GetValue(j) + Convert.ToInt32(MoreInfo.iAdults), j);
                                    node = xmlDoc.CreateElement("iChilds");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iChilds).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    aiDormOccs.SetValue((int)aiDormOccs.GetValue(j) + Convert.ToInt32(MoreInfo.iChilds), j);
                                    node = xmlDoc.CreateElement("iInfants");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iInfants).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iRoomStatus");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iRoomStatus.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bCoupon");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.bCoupon) ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bCouponRecieved");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.bCouponRecieved) ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iRealRoomId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iRoomId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iReservationsLineId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iReservationsLineId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iNights");
                                    oText = xmlDoc.CreateTextNode((MoreInfo.iNights).ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);

                                    node = xmlDoc.CreateElement("iLineRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sRemark.Length.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("sLineRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sRemark);
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iOperationRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sOperationRemark.Length.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("sOperationRemark");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.sOperationRemark);
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);

                                    #region 12-04 FIXTIME
                                    if (MoreInfo.sCheckInTime.Length > 0)
                                    {
                                        try
                                        {
                                            TimeTemp = Convert.ToDateTime("2001-01-01 " + MoreInfo.sCheckInTime);
                                            if (TimeTemp < CheckIn_Time)
                                            {
                                                node = xmlDoc.CreateElement("bEarlyCheckIn");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckInTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckInTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                            else if (TimeTemp > CheckIn_Time)
                                            {
                                                node = xmlDoc.CreateElement("bLateCheckIn");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckInTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckInTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                        }
                                        catch { }
                                    }
                                    if (MoreInfo.sCheckOutTime.Length > 0)
                                    {
                                        try
                                        {
                                            TimeTemp = Convert.ToDateTime("2001-01-01 " + MoreInfo.sCheckOutTime);
                                            if (TimeTemp > CheckOut_Time)
                                            {
                                                node = xmlDoc.CreateElement("bLateCheckOut");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckOutTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckOutTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                            else if (TimeTemp < CheckOut_Time)
                                            {
                                                node = xmlDoc.CreateElement("bEarlyCheckOut");
                                                oText = xmlDoc.CreateTextNode("1");
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                                node = xmlDoc.CreateElement("sCheckOutTime");
                                                oText = xmlDoc.CreateTextNode(MoreInfo.sCheckOutTime);
                                                node.AppendChild(oText);
                                                DayNode.AppendChild(node);
                                            }
                                        }
                                        catch { }
                                    }
                                    #endregion
                                    node = xmlDoc.CreateElement("bRoomBlock");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.bRoomBlock ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iOTH");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iOTH_HU.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iPackageId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iPackageId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iResMode");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iResMode.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("bInternetRes");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.bInternetRes ? "1" : "0");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iAgentId");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iAgentId.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iFlag");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iFlag.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    node = xmlDoc.CreateElement("iBoardBase");
                                    oText = xmlDoc.CreateTextNode(MoreInfo.iBoardBase.ToString());
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                }
                            }
                            else if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).iOrderId < 0)
                            {
                                // Maintenance cells carry only their description.
                                node = xmlDoc.CreateElement("sClientName");
                                oText = xmlDoc.CreateTextNode(((CRoom_DayInfo)Room.aDayInfo.GetValue(j)).sClientName);
                                node.AppendChild(oText);
                                DayNode.AppendChild(node);
                            }
                            else if (ePeriod == ePeriod_t.DailyEx)
                            {
                                // *** Checked out today
                                if (((CRoom_DayInfo)Room.aDayInfo.GetValue(j - 1)).iOrderId > 0)
                                {
                                    // This is an empty DailyEx cell whose previous day was
                                    // occupied, so the room was vacated today. In night-cleaning
                                    // mode the next check-in is also looked up.
                                    node = xmlDoc.CreateElement("bCheckedOutToday");
                                    oText = xmlDoc.CreateTextNode("1");
                                    node.AppendChild(oText);
                                    DayNode.AppendChild(node);
                                    DateTime dtOrder = System.Convert.ToDateTime("01/01/2000");
                                    bIsOOO = false;
                                    bCheckedOutToday = true;
                                    if (_eRoomCalMode == eRoomCalMode_t.NightCleaning)
                                    {
                                        if (bCheckedOutToday && !bIsOOO)
                                        {
                                            DateTime dtNextCheckIn = System.Convert.ToDateTime("01/01/01");
                                            short iNextCheckInAdults = 0;
                                            short iNextCheckInChilds = 0;
                                            short iNextCheckInInfants = 0;
                                            
                                            if (GetNextCheckIn(_dtEnd, Room.iRoomId, ref dtNextCheckIn, ref iNextCheckInAdults, ref iNextCheckInChilds, ref iNextCheckInInfants))
                                            {
                                                sbHTMLRooms.Append("<bNextCheckIn>1</bNextCheckIn>");
                                                sbHTMLRooms.Append("<NextCheckIn>");
                                                sbHTMLRooms.Append("<dtNextCheckIn>");
                                                sbHTMLRooms.Append(dtNextCheckIn.ToShortDateString());
                                                sbHTMLRooms.Append("</dtNextCheckIn>");
                                                sbHTMLRooms.Append("<iAdults>");
                                                sbHTMLRooms.Append(iNextCheckInAdults.ToString());
                                                sbHTMLRooms.Append("</iAdults>");
                                                sbHTMLRooms.Append("<iChilds>");
                                                sbHTMLRooms.Append(iNextCheckInChilds.ToString());
                                                sbHTMLRooms.Append("</iChilds>");
                                                sbHTMLRooms.Append("<iInfants>");
                                                sbHTMLRooms.Append(iNextCheckInInfants.ToString());
                                                sbHTMLRooms.Append("</iInfants>");
                                                sbHTMLRooms.Append("</NextCheckIn>");
                                            }
                                        }
                                    }
                                }
                                else if (_eRoomCalMode == eRoomCalMode_t.NightCleaning)
                                {
                                    // Night cleaning still looks up the next check-in on an empty
                                    // cell whose previous day was also empty.
                                    DateTime dtNextCheckIn = System.Convert.ToDateTime("01/01/01");
                                    short iNextCheckInAdults = 0;
                                    short iNextCheckInChilds = 0;
                                    short iNextCheckInInfants = 0;

                                    if (GetNextCheckIn(_dtEnd, Room.iRoomId, ref dtNextCheckIn, ref iNextCheckInAdults, ref iNextCheckInChilds, ref iNextCheckInInfants))
                                    {
                                        sbHTMLRooms.Append("<bNextCheckIn>1</bNextCheckIn>");
                                        sbHTMLRooms.Append("<NextCheckIn>");
                                        sbHTMLRooms.Append("<dtNextCheckIn>");
                                        sbHTMLRooms.Append(dtNextCheckIn.ToShortDateString());
                                        sbHTMLRooms.Append("</dtNextCheckIn>");
                                        sbHTMLRooms.Append("<iAdults>");
                                        sbHTMLRooms.Append(iNextCheckInAdults.ToString());
                                        sbHTMLRooms.Append("</iAdults>");
                                        sbHTMLRooms.Append("<iChilds>");
                                        sbHTMLRooms.Append(iNextCheckInChilds.ToString());
                                        sbHTMLRooms.Append("</iChilds>");
                                        sbHTMLRooms.Append("<iInfants>");
                                        sbHTMLRooms.Append(iNextCheckInInfants.ToString());
                                        sbHTMLRooms.Append("</iInfants>");
                                        sbHTMLRooms.Append("</NextCheckIn>");
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    // Kitchen mode lists each room's meal counters and adds the non-zero ones into
                    // the header totals. A room without aaMeals throws on Length outside the inner
                    // try, so the whole call returns an empty string.
                    if (_eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                    {
                        sbHTMLRooms.Append("<Meals>");
                        for (int j = 0; j < Room.aaMeals.Length; j++)
                        {
                            try
                            {
                                CRoomMeal RoomMeal = ((CRoomMeal)Room.aaMeals.GetValue(j));
                                sbHTMLRooms.Append("<Meal>");
                                sbHTMLRooms.Append("<iAdults>" + RoomMeal.iAdults.ToString() + "</iAdults>");
                                sbHTMLRooms.Append("<iChilds>" + RoomMeal.iChilds.ToString() + "</iChilds>");
                                sbHTMLRooms.Append("</Meal>");
                                if (RoomMeal.iAdults > 0 || RoomMeal.iChilds > 0)
                                {
                                    MealsTypes.lstMealsHeader[j].iTotalAdults = MealsTypes.lstMealsHeader[j].iTotalAdults + RoomMeal.iAdults;
                                    MealsTypes.lstMealsHeader[j].iTotalChilds = MealsTypes.lstMealsHeader[j].iTotalChilds + RoomMeal.iChilds;
                                }
                            }
                            catch (Exception Exc)
                            {
                                CLogger.LogErr("CroomCalendar.GetXml3", Exc);
                            }
                        }
                        sbHTMLRooms.Append("</Meals>");
                    }
                }
                // *** Add Virtual Pick Up Rooms
                XmlParkingRooms(ref xmlDoc, ref root, ePeriod, _dtStart, _dtEnd);
                // Grand meal totals once all rooms are done. MealsTypes is only non-null in this
                // mode.
                if (_eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                {
                    sbHTMLRooms.Append("<Total>");
                    for (int j = 0; j < MealsTypes.lstMealsHeader.Count; j++)
                    {
                        sbHTMLRooms.Append("<Meal><iAdults>" + MealsTypes.lstMealsHeader[j].iTotalAdults.ToString() + "</iAdults>");
                        sbHTMLRooms.Append("<iChilds>" + MealsTypes.lstMealsHeader[j].iTotalChilds.ToString() + "</iChilds></Meal>");
                    }
                    sbHTMLRooms.Append("</Total>");
                }
                if (bDevideByDay)
                {
                    sbHTMLRooms.Append("</DayDevide>");
                }
                // Weekly and Reservations get one Notice per date, with a count of 0.
                if (ePeriod == ePeriod_t.Weekly || ePeriod == ePeriod_t.Reservations)
                {
                    XmlElement noticesRoot = xmlDoc.CreateElement("Notices");
                    root.AppendChild(noticesRoot);
                    for (DateTime dt = _dtStart; dt <= _dtEnd; dt = dt.AddDays(1))
                    {
                        XmlElement noticesNode = xmlDoc.CreateElement("Notice");
                        noticesRoot.AppendChild(noticesNode);
                        node = xmlDoc.CreateElement("dtDate");
                        oText = xmlDoc.CreateTextNode(dt.ToShortDateString());
                        node.AppendChild(oText);
                        noticesNode.AppendChild(node);
                        node = xmlDoc.CreateElement("iNotices");
                        oText = xmlDoc.CreateTextNode("0");
                        node.AppendChild(oText);
                        noticesNode.AppendChild(node);
                    }
                }
                int iDaysRow = 0;
                int iDormSubQty = 0;
                // Totals per date. iDayQty is all board entries minus that day's maintenance
                // blocks and the hidden or excluded entries, with a floor of 0. 40 entries, 3
                // blocks and 5 excluded give 32. Dorm beds and kitchen rows count as entries.
                if (_eRoomCalMode != eRoomCalMode_t.CleaningSchedule)
                {
                    XmlElement totalsNode = xmlDoc.CreateElement("Totals");
                    root.AppendChild(totalsNode);
                    // Full-window periods index the counters and keys from 0.
                    if (ePeriod == ePeriod_t.Weekly || ePeriod == ePeriod_t.Monthly || ePeriod == ePeriod_t.Reservations)
                    {
                        for (DateTime dt = _dtStart; dt <= _dtEnd; dt = dt.AddDays(1))
                        {
                            DayNode = xmlDoc.CreateElement("Day");
                            totalsNode.AppendChild(DayNode);
                            node = xmlDoc.CreateElement("CellKey");
                            oText = xmlDoc.CreateTextNode(string.Format("OccKey[{0}]", iDaysRow));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellPosKey");
                            oText = xmlDoc.CreateTextNode(string.Format("PosKey[{0}]", iDaysRow));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellNoRmKey");
                            oText = xmlDoc.CreateTextNode(string.Format("NoRmKey[{0}]", iDaysRow));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellRemarkKey");
                            oText = xmlDoc.CreateTextNode(string.Format("RemarkKey;{0}", iDaysRow));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("dtDate");
                            oText = xmlDoc.CreateTextNode(dt.ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            iDormSubQty = _lstRooms.Count - ((int)aiOOOs.GetValue(iDaysRow) + _NumberOfExcStatRooms);
                            if (iDormSubQty < 0)
                            {
                                iDormSubQty = 0;
                            }
                            node = xmlDoc.CreateElement("iOccupancy");
                            oText = xmlDoc.CreateTextNode(((int)aiOccs.GetValue(iDaysRow)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iDayQty");
                            oText = xmlDoc.CreateTextNode(iDormSubQty.ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iAdults");
                            oText = xmlDoc.CreateTextNode(((int)aiPersons.GetValue(iDaysRow)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iChilds");
                            oText = xmlDoc.CreateTextNode(((int)aiDormOccs.GetValue(iDaysRow)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            iDaysRow++;
                        }
                    }
                    else
                    {
                        // Daily periods start at _dtStart + 1 and read counter iDaysRow + 1,
                        // skipping the leading day, and the keys use the same shifted index.
                        // Unlike the branch above, iDayQty has no floor at 0 here.
                        for (DateTime dt = _dtStart.AddDays(1); dt <= _dtEnd; dt = dt.AddDays(1))
                        {
                            iDormSubQty = _lstRooms.Count - ((int)aiOOOs.GetValue(iDaysRow + 1) + _NumberOfExcStatRooms);
                            DayNode = xmlDoc.CreateElement("Day");
                            totalsNode.AppendChild(DayNode);
                            node = xmlDoc.CreateElement("CellKey");
                            oText = xmlDoc.CreateTextNode(string.Format("OccKey[{0}]", iDaysRow + 1));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellPosKey");
                            oText = xmlDoc.CreateTextNode(string.Format("PosKey[{0}]", iDaysRow + 1));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellNoRmKey");
                            oText = xmlDoc.CreateTextNode(string.Format("NoRmKey[{0}]", iDaysRow + 1));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("CellRemarkKey");
                            oText = xmlDoc.CreateTextNode(string.Format("RemarkKey;{0}", iDaysRow + 1));
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("dtDate");
                            oText = xmlDoc.CreateTextNode(dt.ToShortDateString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iOccupancy");
                            oText = xmlDoc.CreateTextNode(((int)aiOccs.GetValue(iDaysRow + 1)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iDayQty");
                            oText = xmlDoc.CreateTextNode(iDormSubQty.ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iAdults");
                            oText = xmlDoc.CreateTextNode(((int)aiPersons.GetValue(iDaysRow + 1)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            node = xmlDoc.CreateElement("iChilds");
                            oText = xmlDoc.CreateTextNode(((int)aiDormOccs.GetValue(iDaysRow + 1)).ToString());
                            node.AppendChild(oText);
                            DayNode.AppendChild(node);
                            // Kitchen mode appends the meal totals to sbHTMLRooms once more for
                            // each date.
                            if (_eRoomCalMode == eRoomCalMode_t.KitchenOrders)
                            {
                                for (int j = 0; j < MealsTypes.lstMealsHeader.Count; j++)
                                {
                                    sbHTMLRooms.Append("<Meals><iAdults>" + MealsTypes.lstMealsHeader[j].iTotalAdults.ToString() + "</iAdults>");
                                    sbHTMLRooms.Append("<iChilds>" + MealsTypes.lstMealsHeader[j].iTotalChilds.ToString() + "</iChilds></Meals>");
                                }
                            }
                            iDaysRow++;
                        }
                    }
                }
                else
                {
                    // CleaningSchedule adds up each entry's cleaning time per date from index 1,
                    // skipping the leading day, and adds a grand total. Every entry needs
                    // aCCleanings from FillCleanings.
                    sbHTMLRooms.Append("<Totals>");
                    iDaysRow = 1;
                    double iAllTotal = 0;
                    for (DateTime dt = _dtStart.AddDays(1); dt <= _dtEnd; dt = dt.AddDays(1))
                    {
                        double iTotal = 0;
                        for (int j = 0; j < _lstRooms.Count; j++)
                        {
                            iTotal += ((CClean)((CRoom)_lstRooms.ElementAt(j).Value).aCCleanings.GetValue(iDaysRow)).dTime;
                        }
                        iAllTotal += iTotal;
                        sbHTMLRooms.Append("<Day>");
                        sbHTMLRooms.Append("<dtDate>");
                        sbHTMLRooms.Append(dt.ToShortDateString());
                        sbHTMLRooms.Append("</dtDate>");
                        sbHTMLRooms.Append("<dTime>");
                        sbHTMLRooms.Append(iTotal.ToString());
                        sbHTMLRooms.Append("</dTime>");
                        sbHTMLRooms.Append("</Day>");
                        iDaysRow++;
                    }
                    sbHTMLRooms.Append("</Totals>");
                    sbHTMLRooms.Append("<dTime_GrandTotal>" + iAllTotal.ToString() + "</dTime_GrandTotal>");
                }
                // Same ampersand handling as in GetXml_Header, so text already escaped isn't
                // escaped twice.
                return xmlDoc.OuterXml.Replace("&amp;", "&").Replace("&", "&amp;");
            }
            catch (Exception)
            {
            }
            // Any exception above yields an empty string, and nothing is logged.
            return "";
        }
        /// <summary>
        /// Returns the texts of an order's notices on a date, joined with " * ", from segment 3 of
        /// the NoticesLst template, which is loaded once into sSQLNotices. Errors are logged, and
        /// the text collected so far is returned.
        /// </summary>
        private string GetNotices(short iItemId, int iOrderId, DateTime dtDate)
        {
            string sRetVal = "";
            DataSet dsNoticesLst;
            try
            {
                #region Set SQL txt
                if (sSQLNotices.Length == 0)
                {
                    sSQLNotices = _mdb.SQLQuery("NoticesLst");
                    sSQLNotices = _mdb.RemoveRemarks(sSQLNotices);
                }
                #endregion
                string sSQL = sSQLNotices.Split(Convert.ToChar("~"))[3];
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@iOrderId", iOrderId.ToString());
                // Order type 0 is filled in for every call.
                sSQL = sSQL.Replace("@iOrderType", "0");
                sSQL = sSQL.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                dsNoticesLst = _mdb.ds(sSQL);
                if (dsNoticesLst != null && dsNoticesLst.Tables.Count > 0)
                {
                    for (int i = 0; i < dsNoticesLst.Tables[0].Rows.Count; i++)
                    {
                        if (i > 0)
                        {
                            sRetVal += " * ";
                        }
                        sRetVal += dsNoticesLst.Tables[0].Rows[i]["sText"].ToString();
                    }
                }
            }
            catch (Exception Exc)
            {
                CLogger.LogErr("CRoomCalendar.GetNotices", Exc);
            }
            return sRetVal;
        }

        /// <summary>
        /// Chooses the cleaning type for a room line on a date. It writes the chosen id, texts and
        /// time through the ref parameters and returns whether a description is set. When an active
        /// manual cleaning exists for the line that day, nothing is chosen, and the result depends
        /// only on the incoming sRetVal_Desc. Otherwise it takes the check-in type when checked in
        /// today, the check-out type when checked out, or else the daily type, which a special
        /// cleaning with an equal or longer time can replace.
        /// </summary>
        private bool GetCleaning(int iOrderId, short iResLineId, short iRoomId, DateTime dtDate, bool bCheckedInToday, bool bCheckedOutToday,
            ref short iRetVal_CleanId, ref string sRetVal_Desc, ref string sRetVal_ShortDesc, ref decimal dRetVal_CleanTime, ref string sLastCleaningDesc, 
            ref short iLastCleaning, ref DateTime dtlastCleaning, ref bool bAutoClean)
        {
            DataSet ds;
            string s;
            decimal dTime_CheckedIn = 0;
            decimal dTime_CheckedOut = 0;
            decimal dTime_All = 0;
            short iRealType_CheckIn = 0;
            short iRealType_CheckOut = 0;
            short iRealType_Daily = 0;
            string CheckInDesc = "";
            string CheckInShortDesc = "";
            string CheckOutDesc = "";
            string CheckOutShortDesc = "";
            string DailyDesc = "";
            string DailyShortDesc = "";
            bAutoClean = true;
            // Manual Cleanings
            s = "select count(iOrderId) from CleaningsManual where iItemId = @iItemId and iOrderId = @iOrderId and iResLineId = @iResLineId and dtDate >= '@dtStart' and dtDate < '@dtEnd' and bActive = true";
            // The manual-cleaning count covers dtDate up to but not including the next day, for
            // this order and line.
            s = s.Replace("@iItemId", _Token.iItemId.ToString());
            s = s.Replace("@iOrderId", iOrderId.ToString());
            s = s.Replace("@iResLineId", iResLineId.ToString());
            s = s.Replace("@dtStart", dtDate.ToString("yyyy-MM-dd"));
            s = s.Replace("@dtEnd", dtDate.AddDays(1).ToString("yyyy-MM-dd"));
            if (System.Convert.ToInt32(_mdb.ExecuteScaler(s)) == 0)
            {
                // - Room Cleanings
                if (bCheckedInToday)
                {
                    // Check-in type: the one with the longest room time comes first. When none is
                    // joined to a room time, the lowest-id check-in type with time 0 is used.
                    s = "SELECT CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, isnull(RoomsCleanTime.dTime is null, 0) as dTime";
                    s = s + " FROM CleanTypes inner JOIN RoomsCleanTime ON CleanTypes.iItemId = RoomsCleanTime.iItemId and CleanTypes.iCleanId = RoomsCleanTime.iCleanId";
                    s = s + " WHERE CleanTypes.bCheckIn = true and (RoomsCleanTime.iRoomId is null or RoomsCleanTime.iRoomId = @iRoomId) ";
                    s = s + " ORDER BY isnull(RoomsCleanTime.dTime, 0) desc";
                    s = s.Replace("@iRoomId", iRoomId.ToString());
                    s = s.Replace("@iItemId", _Token.iItemId.ToString());
                    ds = _mdb.ds(s);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iRealType_CheckIn = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                        CheckInDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                        CheckInShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                        dTime_CheckedIn = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                    }
                    else
                    {
                        s = "SELECT TOP 1 CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, 0 as dTime";
                        s = s + " FROM CleanTypes";
                        s = s + " WHERE iItemId = @iItemId and CleanTypes.bCheckIn = true ";
                        s = s + " ORDER BY iCleanId";
                        s = s.Replace("@iItemId", _Token.iItemId.ToString());
                        ds = _mdb.ds(s);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            iRealType_CheckIn = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                            CheckInDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                            CheckInShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                            dTime_CheckedIn = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                        }
                    }
                }
                else if (bCheckedOutToday)
                {
                    // Check-out type, picked the same way: longest room time first, then the
                    // lowest-id check-out type with time 0.
                    s = "SELECT CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, iif(RoomsCleanTime.dTime, 0) as dTime";
                    s = s + " FROM CleanTypes inner JOIN RoomsCleanTime ON CleanTypes.iItemId = RoomsCleanTime.iItemId and CleanTypes.iCleanId = RoomsCleanTime.iCleanId";
                    s = s + " WHERE CleanTypes.iItemId = @iItemId and CleanTypes.bCheckOut = true and (RoomsCleanTime.iRoomId is null or RoomsCleanTime.iRoomId = @iRoomId) ";
                    s = s + " ORDER BY isnull(RoomsCleanTime.dTime, 0) desc";
                    s = s.Replace("@iRoomId", iRoomId.ToString());
                    s = s.Replace("@iItemId", _Token.iItemId.ToString());
                    ds = _mdb.ds(s);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iRealType_CheckOut = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                        CheckOutDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                        CheckOutShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                        dTime_CheckedOut = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                    }
                    else
                    {
                        s = "SELECT TOP 1 CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, 0 as dTime";
                        s = s + " FROM CleanTypes";
                        s = s + " WHERE iItemId = @iItemId and CleanTypes.bCheckOut = true ";
                        s = s + " ORDER BY iCleanId";
                        s = s.Replace("@iItemId", _Token.iItemId.ToString());
                        ds = _mdb.ds(s);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            iRealType_CheckOut = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                            CheckOutDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                            CheckOutShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                            dTime_CheckedOut = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                        }
                    }
                }
                else
                {
                    // Daily type: clean types are left-joined to room times with the longest
                    // first. It falls back to the lowest-id daily type.
                    s = "SELECT CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, isnull(RoomsCleanTime.dTime, 0) as dTime";
                    s = s + " FROM CleanTypes LEFT JOIN RoomsCleanTime ON CleanTypes.iItemId = RoomsCleanTime.iItemId and CleanTypes.iCleanId = RoomsCleanTime.iCleanId";
                    s = s + " WHERE CleanTypes.iItemId = @iItemId and CleanTypes.bDaily = true and (RoomsCleanTime.iRoomId is null or RoomsCleanTime.iRoomId = @iRoomId) ";
                    s = s + " ORDER BY isnull(RoomsCleanTime.dTime, 0) desc";
                    s = s.Replace("@iRoomId", iRoomId.ToString());
                    s = s.Replace("@iItemId", _Token.iItemId.ToString());
                    ds = _mdb.ds(s);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iRealType_Daily = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                        DailyDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                        DailyShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                        dTime_All = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                    }
                    else
                    {
                        s = "SELECT TOP 1 CleanTypes.iCleanId, CleanTypes.sDesc, CleanTypes.sShortDesc, 0 as dTime";
                        s = s + " FROM CleanTypes";
                        s = s + " WHERE iItemId = @iItemId and CleanTypes.bDaily = true ";
                        s = s + " ORDER BY iCleanId";
                        s = s.Replace("@iItemId", _Token.iItemId.ToString());
                        ds = _mdb.ds(s);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            iRealType_Daily = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                            DailyDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                            DailyShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                            dTime_All = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                        }
                    }

                    // - Special Cleaning
                    try
                    {
                        // Special cleanings from segment 0 of CleaningLst, cached in sSQLCleaning,
                        // replace the daily choice when their time is at least the daily time.
                        // Failures are logged and keep the daily choice.
                        if (sSQLCleaning.Length == 0)
                        {
                            sSQLCleaning = _mdb.SQLQuery("CleaningLst");
                            sSQLCleaning = _mdb.RemoveRemarks(sSQLCleaning);
                        }
                        s = sSQLCleaning.Split(Convert.ToChar("~"))[0];
                        s = s.Replace("@iOrderId", iOrderId.ToString());
                        s = s.Replace("@iRoomId", iRoomId.ToString());
                        s = s.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                        ds = _mdb.ds(s);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                if (System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]) >= dTime_All)
                                {
                                    iRealType_Daily = System.Convert.ToInt16(ds.Tables[0].Rows[0]["iCleanId"]);
                                    DailyDesc = ds.Tables[0].Rows[0]["sDesc"].ToString();
                                    DailyShortDesc = ds.Tables[0].Rows[0]["sShortDesc"].ToString();
                                    dTime_All = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["dTime"]);
                                }
                            }
                        }
                    }
                    catch (Exception Exc)
                    {
                        CLogger.LogErr("CRoomCalendar.GetCleaning", Exc);
                    }
                }


                // The daily lookup only runs when neither flag is set. DailyDesc is therefore
                // empty when checking in or out, and the check-in or check-out type is taken.
                if (bCheckedInToday)
                {
                    if (dTime_CheckedIn > dTime_All || DailyDesc.Length == 0)
                    {
                        iRetVal_CleanId = iRealType_CheckIn;
                        sRetVal_Desc = CheckInDesc;
                        sRetVal_ShortDesc = CheckInShortDesc;
                        dRetVal_CleanTime = dTime_CheckedIn;
                    }
                    else
                    {
                        iRetVal_CleanId = iRealType_Daily;
                        sRetVal_Desc = DailyDesc;
                        sRetVal_ShortDesc = DailyShortDesc;
                        dRetVal_CleanTime = dTime_All;
                    }
                }
                else if (bCheckedOutToday)
                {
                    if (dTime_CheckedOut > dTime_All || DailyDesc.Length == 0)
                    {
                        iRetVal_CleanId = iRealType_CheckOut;
                        sRetVal_Desc = CheckOutDesc;
                        sRetVal_ShortDesc = CheckOutShortDesc;
                        dRetVal_CleanTime = dTime_CheckedOut;
                    }
                    else
                    {
                        iRetVal_CleanId = iRealType_Daily;
                        sRetVal_Desc = DailyDesc;
                        sRetVal_ShortDesc = DailyShortDesc;
                        dRetVal_CleanTime = dTime_All;
                    }
                }
                else
                {
                    iRetVal_CleanId = iRealType_Daily;
                    sRetVal_Desc = DailyDesc;
                    sRetVal_ShortDesc = DailyShortDesc;
                    dRetVal_CleanTime = dTime_All;
                }
            }
            return sRetVal_Desc.Length > 0;
        }
        /// <summary>
        /// Finds the earliest active line that starts on or after dtDate for the room, and returns
        /// its start date and guest counts through the ref parameters. It runs three queries: a
        /// count to see whether any line exists, the id of the line with the minimum start, then
        /// that line's details. It returns false when there is none, when the id is empty, or on
        /// any error, which is logged.
        /// </summary>
        private bool GetNextCheckIn(DateTime dtDate, short iRoomId, ref DateTime dtNextCheckIn, ref short iAdults, ref short iChilds, ref short iInfants)
        {
            string sSQL;
            int iNextLineId = 0;
            try
            {
                sSQL = "select count(r1.dtStart) from Reservations as r1";
                sSQL = sSQL + " where r1.iStatus = 1 and r1.iItemId = " + _Token.iItemId.ToString() + " and r1.iRoomId = " + iRoomId.ToString() + " and r1.iLineType = 0 and r1.iLineStatus = 1";
                sSQL = sSQL + " and r1.dtStart >= '@dtDate'";
                sSQL = sSQL.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                if (System.Convert.ToInt32(_mdb.ExecuteScaler(sSQL)) > 0)
                {
                    sSQL = "select R.iLineId from Reservations as R";
                    sSQL = sSQL + " where R.iStatus = 1 and R.iItemId = " + _Token.iItemId.ToString() + " and R.iRoomId = " + iRoomId.ToString() + " and R.iLineType = 0 and R.iLineStatus = 1";
                    sSQL = sSQL + " and  R.dtStart = (select min(r1.dtStart) from Reservations as r1";
                    sSQL = sSQL + " where r1.iStatus = 1 and r1.iItemId = " + _Token.iItemId.ToString() + " and r1.iRoomId = " + iRoomId.ToString() + " and r1.iLineType = 0 and r1.iLineStatus = 1";
                    sSQL = sSQL + " and r1.dtStart >= '@dtDate')";
                    sSQL = sSQL.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                    string sTemp = _mdb.ExecuteScaler(sSQL);
                    if (sTemp == null || sTemp.Length == 0)
                    {
                        return false;
                    }
                    iNextLineId = Convert.ToInt32(sTemp);
                    sSQL = "select dtStart, iAdults, iChilds, iInfants from Reservations where iItemId = " + _Token.iItemId.ToString() + " and iLineId = " + iNextLineId.ToString();
                    DataSet dsCheckIn = _mdb.ds(sSQL);
                    if (dsCheckIn != null)
                    {
                        // Reads the first row of the detail query. An empty result throws here,
                        // and the catch turns that into false.
                        dtNextCheckIn = System.Convert.ToDateTime(dsCheckIn.Tables[0].Rows[0]["dtStart"]);
                        iAdults = System.Convert.ToInt16(dsCheckIn.Tables[0].Rows[0]["iAdults"]);
                        iChilds = System.Convert.ToInt16(dsCheckIn.Tables[0].Rows[0]["iChilds"]);
                        iInfants = System.Convert.ToInt16(dsCheckIn.Tables[0].Rows[0]["iInfants"]);
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception Exc)
            {
                CLogger.LogErr("GetNextCheckIn", Exc);
                return false;
            }
        }
        /// <summary>
        /// Appends one ParkingRoom element per row of segment 4 of RoomsBoard. Each gets its row
        /// index, a dtDate from dt_Start formatted as yyyy-MM-dd, and one child per column named
        /// after that column; every row is preceded by its own bHasParkingRoom flag. The output
        /// goes into the XmlDocument passed by reference, and the returned string is always empty.
        /// </summary>
        private string XmlParkingRooms(ref XmlDocument xmlDoc, ref XmlElement RootNode, ePeriod_t ePeriod, DateTime dtStart, DateTime dtEnd)
        {
            dtStart = dtEnd = System.Convert.ToDateTime("2002-02-02");
            XmlElement oNode;
            XmlText oText;
            DataSet ds;
            DataRow dr;
            string sSQL = _mdb.SQLQuery("RoomsBoard");
            sSQL = sSQL.Split(Convert.ToChar("~"))[4];
            sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
            ds = _mdb.ds(sSQL);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                oNode = xmlDoc.CreateElement("bHasParkingRoom");
                oText = xmlDoc.CreateTextNode("1");
                oNode.AppendChild(oText);
                RootNode.AppendChild(oNode);

                dr = ds.Tables[0].Rows[i];
                oNode = xmlDoc.CreateElement("ParkingRoom");
                RootNode.AppendChild(oNode);
                // Add iIndex
                XmlElement iIndexNode = xmlDoc.CreateElement("iIndex");
                oText = xmlDoc.CreateTextNode(i.ToString());
                iIndexNode.AppendChild(oText);
                oNode.AppendChild(iIndexNode);
                // Add Date
                XmlElement dtDateNode = xmlDoc.CreateElement("dtDate");
                oText = xmlDoc.CreateTextNode(Convert.ToDateTime(dr["dt_Start"]).ToString("yyyy-MM-dd"));
                dtDateNode.AppendChild(oText);
                oNode.AppendChild(dtDateNode);
                // Column names become element names, so each must be a valid XML name or
                // CreateElement throws.
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    XmlElement TempNode = xmlDoc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                    oText = xmlDoc.CreateTextNode(dr[j].ToString());
                    TempNode.AppendChild(oText);
                    oNode.AppendChild(TempNode);
                }
            }
            return "";
        }

		#endregion

        // Filter Part
        public List<CRoom> RoomList
		{
			// Built once on first access and kept in _RoomsList, sorted by item sort, then item
			// id, then room sort. Rooms added or replaced after the first read don't show up.
			get
			{
				if (_RoomsList == null)
				{
                    _RoomsList = _lstRooms.Values.ToList();
					_RoomsList = _RoomsList.OrderBy(r => r.iItemsSort).ThenBy(r => r.iItemId).ThenBy(r => r.iSort).ToList<CRoom>();
				}
				return	_RoomsList;
			}
		}
        /// <summary>
        /// Gets Rooms Hashtable
        /// </summary>
        public Dictionary<RoomKey, CRoom> Rooms
        {
            get { return _lstRooms; }
        }
        /// <summary>
        /// Width of the room-name column. It is the iRoomNameColWidth parameter when set. Otherwise
        /// it is 220 when the primary screen is at least 1024 pixels wide, and 169 for narrower
        /// screens or when reading the screen fails. The parameter is read on every access.
        /// </summary>
        public int iRoomNameColWidth
        {
            get
            {
                string sParamValue = _mdb.GetParam("iRoomNameColWidth");
                // A non-numeric parameter value throws here and is not caught.
                if (!String.IsNullOrEmpty(sParamValue)) { return System.Convert.ToInt32(sParamValue); }

                int iDefault = 169;
                try
                {
                    iDefault = (Screen.PrimaryScreen.Bounds.Width >= 1024) ? 220 : 169;
                }
                catch { }
                return iDefault;
            }
        }
        /// <summary>
        /// Flag backed by a parameter. A failed read gives false, and the setter writes the
        /// parameter straight away.
        /// </summary>
        public bool ShowImgOnMonthly
        {
            get
            {
                try
                {
                    string sTemp = _mdb.GetParam("bShowImgOnMonthly");
                    return (sTemp == true.ToString());
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                _mdb.SetParam("bShowImgOnMonthly", value.ToString());
            }
        }
        /// <summary>
        /// Day and month with two digits each. In .NET custom formats '/' is replaced by the
        /// current culture's date separator, so the text shows a slash only where that separator is
        /// '/'.
        /// </summary>
        public static string DDateFormat(DateTime Date)
        {
            return Date.ToString("dd/MM");
        }
    }
}
