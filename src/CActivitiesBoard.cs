/*
 * Builds the XML for an activities board: a grid of activity rows, each split into quantity lines,
 * whose cells are time slots on a single day or whole days for longer periods. The caller sets the
 * date, start hour, day length and period through setters that recompute the shared
 * _dtStart/_dtEnd window, and the slot interval through its own setter. sXml then runs
 * FillDataStruct_Empty to lay out empty rows and cells, runs FillDataStruct_SchedActv to place
 * booked orders into them, serialises the grid and appends a dataset of unscheduled items. Month
 * boards skip the grid and go through xmlBoard_MonthSummary, which counts orders and persons per
 * day. sXmlHeader and sXmlHeaderVertical emit the matching header XML, and the row lists, activity
 * dataset, department dataset and in-memory list are kept in fields between calls.
 */
namespace MidaLia
{
    using EZBrain;
    using EZCommon;
    using EZdb;
    using EZMisc;
    using EZMiscForms;
    using System;
    using System.Collections;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Holds the state of one board between calls. The grid is rebuilt from the current window
    /// fields on each sXml call, so the setters must run before sXml for a new date, period, start
    /// hour or interval to take effect.
    /// </summary>
    internal class CActivitiesBoard
    {
        /// <summary>
        /// Session context used throughout: the head-office flag, item and parent item ids,
        /// language, app mode, dictionary, and the Cash accessors for orders, clients, activity
        /// types and reservation data.
        /// </summary>
        private CInfoToken _Token;
        /// <summary>
        /// Database access used for the '~'-separated SQL templates from SQLQuery("ActivityMgr"),
        /// for scalar lookups, message texts, parameters and holiday names.
        /// </summary>
        private CMdb _mdb;
        /// <summary>
        /// Selected date. For Day and Week periods SetdtStart_dtEnd truncates it to midnight. Day
        /// queries use the range from this date up to the next day, so its time part must be
        /// midnight for the range to cover exactly one day.
        /// </summary>
        private DateTime _dtDate;
        /// <summary>
        /// Start of the board window. For Day it is the selected date at the working start hour.
        /// For Week and Year it is a midnight date, and cell loops begin here.
        /// </summary>
        private DateTime _dtStart;
        /// <summary>
        /// End of the board window. Day loops treat it as exclusive. Week and Year loops use &lt;=
        /// and so include the end day.
        /// </summary>
        private DateTime _dtEnd;
        /// <summary>
        /// Top-level departments, loaded lazily by whichever header builder runs first. After that
        /// the same dataset is reused for the life of the object.
        /// </summary>
        private DataSet _dsDepartments;
        /// <summary>
        /// One CActvBoardLineHeader per activity row, in the order of the filtered and sorted
        /// activity view. It is null until the first fill, and Clear_AfterDeptChanged sets it back
        /// to null.
        /// </summary>
        private ArrayList _lstBoardActivities;
        /// <summary>
        /// Parallel list holding each header's sKey at the same position as the header in
        /// _lstBoardActivities. FillDataStruct_SchedActv finds a header by key with IndexOf here
        /// and then reads the header at that index, so the two lists must grow and clear together.
        /// </summary>
        private ArrayList _lstBoardActivitiesIndex;
        /// <summary>
        /// In-memory source of booked activities, created on first use in web-app mode by
        /// FillDataStruct_SchedActv. sXml also reads unscheduled items from it in web-app mode.
        /// </summary>
        public CActivitiesBoard_InMemoryList _InMemoryList;
        /// <summary>
        /// Activity rows the grid is built from. For head-office users it is cached after the first
        /// load. For other users Get_dsActivitiesList rebuilds it on each call.
        /// </summary>
        private DataSet _dsActivitiesList;
        /// <summary>
        /// Working start hour. With the defaults the Day window runs from 10:00 for 10 hours, so
        /// from 10:00 to 20:00, with ten 60-minute cells.
        /// </summary>
        private int _iWorkingHoursStart = 10;
        /// <summary>
        /// Working end hour relative to midnight of the start day. SetdtStart_dtEnd recomputes it
        /// for Day boards, and slot placement clips bookings to it.
        /// </summary>
        private int _iWorkingHoursEnd = 20;
        /// <summary>
        /// Slot length in minutes. Every slot loop advances by this value, so it must be greater
        /// than zero.
        /// </summary>
        private int _iActvInterval = 60;
        /// <summary>
        /// Day board length in hours, added to the start time to get _dtEnd.
        /// </summary>
        private int _iDayDuration = 10;
        /// <summary>
        /// Period of the board. It selects the window rule in SetdtStart_dtEnd, the cell layout in
        /// both fill methods, and the XML layout in sXml.
        /// </summary>
        private ePeriod_t _ePeriod = ePeriod_t.Day;

        /// <summary>
        /// Only stores the context. _dtStart and _dtEnd keep their default values until a setter
        /// calls SetdtStart_dtEnd, so dtDate should be set before any XML is requested.
        /// </summary>
        public CActivitiesBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            this._Token = a_Token;
            this._mdb = a_mdb;
        }

        /// <summary>
        /// Reading returns the stored date, which Day and Week periods have truncated to midnight.
        /// Setting it recomputes the window with the current period, start hour and duration.
        /// Because each setter recomputes the whole window, the final window is the same whatever
        /// order the setters run in.
        /// </summary>
        public DateTime dtDate
        {
            get
            {
                return this._dtDate;
            }
            set
            {
                this._dtDate = value;
                this.SetdtStart_dtEnd();
            }
        }

        /// <summary>
        /// Write-only. SetdtStart_dtEnd puts the hour into a text date as "H:00" and parses it
        /// back, so the value must be a valid hour of the day (0 to 23) or the parse throws.
        /// </summary>
        public int iStartWorkingHours
        {
            set
            {
                this._iWorkingHoursStart = value;
                this.SetdtStart_dtEnd();
            }
        }

        /// <summary>
        /// Write-only. Changes how many hours the Day window spans, and with it the cell count and
        /// the working end hour used for clipping.
        /// </summary>
        public int iDayDuration
        {
            set
            {
                this._iDayDuration = value;
                this.SetdtStart_dtEnd();
            }
        }

        /// <summary>
        /// Write-only. Month has no case in SetdtStart_dtEnd, so the window keeps its previous
        /// value. sXml sends Month to xmlBoard_MonthSummary, which computes its own month range.
        /// </summary>
        public ePeriod_t ePeriod
        {
            set
            {
                this._ePeriod = value;
                this.SetdtStart_dtEnd();
            }
        }

        /// <summary>
        /// Write-only, and unlike the other setters it does not recompute the window. The new
        /// interval only affects later slot loops and cell-index arithmetic, so it must be set
        /// before sXml builds the grid.
        /// </summary>
        public int iActvInterval
        {
            set
            {
                this._iActvInterval = value;
            }
        }

        /// <summary>
        /// Two cells hold the same booking when item, adds line and index all match.
        /// FillDataStruct_SchedActv uses this to merge consecutive slots of one booking into a
        /// single spanning cell.
        /// </summary>
        private bool IsSameActivityCell(CActvBoardCell Cell1, CActvBoardCell Cell2)
        {
            return (Cell1.iItemId == Cell2.iItemId) && (Cell1.iAddsLineId == Cell2.iAddsLineId) && (Cell1.iIndex == Cell2.iIndex);
        }

        /// <summary>
        /// After this, the next sXmlHeaderVertical rebuilds the rows, and FillDataStruct_Empty
        /// creates fresh lists when it finds null. sXml rebuilds the rows on every call in any
        /// case.
        /// </summary>
        public void Clear_AfterDeptChanged()
        {
            this._lstBoardActivities = null;
        }

        /// <summary>
        /// Derives _dtStart and _dtEnd from _dtDate for the current period. Periods without a case,
        /// such as Month, leave both values as they were.
        /// </summary>
        private void SetdtStart_dtEnd()
        {
            switch (this._ePeriod)
            {
                case ePeriod_t.Day:
                    // Formats the date as text and parses it back to drop the time part.
                    this._dtDate = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd"));
                    // Builds a text like "<date> 10:00" from the start hour and parses it. With a
                    // start hour of 10, the window opens at 10:00 on the selected day.
                    this._dtStart = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd") + " " + this._iWorkingHoursStart.ToString() + ":00");
                    this._dtEnd = this._dtStart.AddHours((double) this._iDayDuration);
                    // Hours from midnight of the start day to the end time. Start 10 with duration
                    // 10 gives an end on the same day at 20:00, so 0*24+20 = 20. Duration 16 gives
                    // 02:00 on the next day, so 1*24+2 = 26, and _dtDate.AddHours(26) later lets
                    // placement reach past midnight.
                    this._iWorkingHoursEnd = ((Convert.ToDateTime(this._dtEnd.ToShortDateString()) - Convert.ToDateTime(this._dtStart.ToShortDateString())).Days * 24) + this._dtEnd.Hour;
                    break;
                // Week covers seven days starting on the selected date. The end is six days later
                // and is included by the <= loops, so a week board has 7 day cells.
                case ePeriod_t.Week:
                    this._dtDate = Convert.ToDateTime(this._dtDate.ToString("yyyy-MM-dd"));
                    this._dtStart = this._dtDate;
                    this._dtEnd = this._dtStart.AddDays(6.0);
                    break;
                // The Year case uses CDateTime to move to the first day of the selected month. The
                // window then runs to the day before the same day of the next month, so a 31-day
                // month gives 31 day cells. _dtDate itself is not truncated here.
                case ePeriod_t.Year:
                    CDateTime time = new CDateTime();
                    time.SetDate(this._dtDate);
                    time.SetFirstDayOfMonth();
                    this._dtStart = time.dtDate;
                    this._dtEnd = this._dtStart.AddMonths(1).AddDays(-1.0);
                    break;
            }
        }

        /// <summary>
        /// Lays out the empty grid: one header per visible activity row, one line per unit of its
        /// quantity, and one empty cell per slot (Day) or per day (other periods). Returns false if
        /// anything throws. The lists may then be partly filled, and sXml returns an empty string.
        /// </summary>
        private bool FillDataStruct_Empty(short iDeptId, ePeriod_t ePeriod)
        {
            // The first call creates both lists. Later calls clear them, so rows from a previous
            // date or department never remain, and both lists restart at the same length.
            if (this._lstBoardActivities == null)
            {
                this._lstBoardActivities = new ArrayList();
                this._lstBoardActivitiesIndex = new ArrayList();
            }
            else
            {
                this._lstBoardActivities.Clear();
                this._lstBoardActivitiesIndex.Clear();
            }
            bool bOk = true;
            try
            {
                // Gets the activity rows, from the head-office cache or rebuilt from Cash for
                // other users.
                this._dsActivitiesList = this.Get_dsActivitiesList(iDeptId);
                DataView defaultView = this._dsActivitiesList.Tables[0].DefaultView;
                string sFilter = "";
                // Non-head-office users see only rows of their own item. A department filter is
                // added only when iDeptId is above -1. Example: branch item 3 and department 5
                // give "iItemId = 3 AND iDeptId = 5". Head office with department -1 gives an
                // empty filter, which shows all rows.
                if (!this._Token.bHeadOffice)
                {
                    sFilter = "iItemId = " + this._Token.iItemId.ToString();
                }
                if (iDeptId > -1)
                {
                    if (sFilter.Length > 0)
                    {
                        sFilter = sFilter + " AND ";
                    }
                    sFilter = sFilter + "iDeptId = " + iDeptId.ToString();
                }
                defaultView.RowFilter = sFilter;
                // Groups rows by item and then orders them by sort value and description. This
                // order fixes the row order on the board and the even/odd striping.
                defaultView.Sort = "iItemId, iSort, sDesc";
                for (int i = 0; i < defaultView.Count; i++)
                {
                    int iIsEven;
                    DataRowView view = defaultView[i];
                    // Position 0, 2, 4 in the sorted view gives bIsEven true and 1, 3, 5 gives
                    // false, so rows alternate for striping whatever their ids are.
                    Math.DivRem(i, 2, out iIsEven);
                    bool bIsEven = iIsEven == 0;
                    // iActivityItemId is filled from the iItemId column, so both fields of the
                    // header start with the same value.
                    CActvBoardLineHeader item = new CActvBoardLineHeader
                    {
                        lstLines = new System.Collections.Generic.List<CActvBoardLine>(),
                        iItemId = Convert.ToInt16(view["iItemId"]),
                        iActivityItemId = Convert.ToInt16(view["iItemId"]),
                        iActivityId = Convert.ToInt16(view["iActivityId"]),
                        sDesc = view["sDesc"].ToString(),
                        iQty = Convert.ToInt16(view["iQty"]),
                        iSubItemId = Convert.ToInt32(view["iSubItemId"]),
                        iRoomId = Convert.ToInt16(view["iRoomId"]),
                        bIsEven = bIsEven
                    };
                    this._lstBoardActivities.Add(item);
                    // The key goes into the index list at the same position as the header just
                    // added, which keeps the two lists aligned.
                    this._lstBoardActivitiesIndex.Add(item.sKey);
                    short iQty = Convert.ToInt16(view["iQty"]);
                    // One line per unit of quantity. A row with quantity 3 can hold three
                    // overlapping bookings. A row with quantity 0 gets a header with no lines.
                    for (int j = 0; j < iQty; j++)
                    {
                        CActvBoardLine line = new CActvBoardLine {
                            lstActvBoardCells = new ArrayList(),
                            iQtyLine = Convert.ToInt16(j)
                        };
                        item.lstLines.Add(line);
                        if (ePeriod == ePeriod_t.Day)
                        {
                            // One cell per interval from the window start up to, but not
                            // including, the end. For 10:00 to 20:00 at 30 minutes that is 20
                            // cells labelled 10:00, 10:30, ..., 19:30. Placement later finds a
                            // cell by (minutes since start) / interval, so this count and order
                            // must not change.
                            for (DateTime dtSlot = this._dtStart; dtSlot < this._dtEnd; dtSlot = dtSlot.AddMinutes((double) this._iActvInterval))
                            {
                                CActvBoardCell cell = new CActvBoardCell();
                                line.lstActvBoardCells.Add(cell);
                                cell.iHour = dtSlot.Hour;
                                cell.iMinutes = dtSlot.Minute;
                            }
                        }
                        else
                        {
                            DateTime dtDay;
                            // One cell per day, with the end day included, so a week board gets 7
                            // cells. Hour and minute come from midnight dates, so they are 0 and 0
                            // here.
                            for (dtDay = this._dtStart; dtDay <= this._dtEnd; dtDay = dtDay.AddDays(1.0))
                            {
                                CActvBoardCell cell2 = new CActvBoardCell();
                                line.lstActvBoardCells.Add(cell2);
                                cell2.iHour = dtDay.Hour;
                                cell2.iMinutes = dtDay.Minute;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                bOk = false;
            }
            return bOk;
        }

        /// <summary>
        /// Places booked activities into the grid that FillDataStruct_Empty built, and must run
        /// after it on the same window. Rows come from the in-memory list or from a SQL template.
        /// Each row is tied to its order through Cash, and only orders with status 1 are placed.
        /// Day boards fill time cells line by line and merge consecutive slots. Other periods add
        /// counts per day. Errors are logged and return false.
        /// </summary>
        private bool FillDataStruct_SchedActv(short iDeptId, ePeriod_t ePeriod, bool Force)
        {
            string selectStatement;
            bool bOk = true;
            try
            {
                DataView defaultView;
                // First day of the current month, built as text from the clock's year and month
                // and then parsed.
                DateTime dtThisMonthStart = Convert.ToDateTime((DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month) + "-01");
                // The in-memory list is used only in web-app mode for dates in or after the
                // current month. Earlier dates and non-web modes read from the database through
                // the SQL template.
                if ((this._dtDate >= dtThisMonthStart) && (this._Token.eAppMode == AppMode.WebApp))
                {
                    if (this._InMemoryList == null)
                    {
                        this._InMemoryList = new CActivitiesBoard_InMemoryList(this._Token, this._mdb);
                    }
                    // The fill result is stored in bOk, but the view is taken from the list either
                    // way.
                    bOk = this._InMemoryList.FillByCash(this._dtDate);
                    if (ePeriod == ePeriod_t.Day)
                    {
                        // Day boards ask for the selected day up to the next midnight. Other
                        // periods ask for the board window.
                        defaultView = this._InMemoryList.dv(this._Token.bHeadOffice, this._Token.iItemId, this._dtDate, this._dtDate.AddDays(1.0), iDeptId, 0);
                    }
                    else
                    {
                        defaultView = this._InMemoryList.dv(this._Token.bHeadOffice, this._Token.iItemId, this._dtStart, this._dtEnd, iDeptId, 0);
                    }
                }
                else
                {
                    // Takes the query at that position in the '~'-separated ActivityMgr text and
                    // fills its placeholders by plain text replacement.
                    selectStatement = this._mdb.SQLQuery("ActivityMgr").Split(new char[] { '~' })[12];
                    selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                    selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                    if (ePeriod == ePeriod_t.Day)
                    {
                        // Removing both markers uncomments the SQL block between them, so that
                        // part of the query runs only for Day boards.
                        selectStatement = selectStatement.Replace("/*ForBoardOnly", "");
                        selectStatement = selectStatement.Replace("ForBoardOnly*/", "");
                        selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        selectStatement = selectStatement.Replace("@dtStart", this._dtStart.ToString("yyyy-MM-dd"));
                        // The end is moved one day later so that bookings on the last day of the
                        // window fall below the exclusive upper bound.
                        selectStatement = selectStatement.Replace("@dtEnd", this._dtEnd.AddDays(1.0).ToString("yyyy-MM-dd"));
                        // Widens the line-type condition so type 1 rows also come back for non-Day
                        // boards. Further down, those rows are treated as quotations (bQuotation).
                        selectStatement = selectStatement.Replace("O.iLineType = 0", "(O.iLineType = 0 or O.iLineType = 1)");
                    }
                    selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                    defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                }
                // These are declared outside the row loop, so they carry over from row to row. The
                // Day-only fields are reassigned only for Day boards. For other periods iSubItemId
                // and iRoomId stay 0, so header keys are looked up with 0;0 for those parts.
                short iRoomId = 0;
                short iRoomStatus = 0;
                int iSubItemId = 0;
                int iOrderFlag = 0;
                string sClientName = "";
                string sExtraDesc = "";
                string sWorkerName = "";
                string sWorkerColor = "";
                string sRemark = "";
                string sAddsRemark = "";
                bool bQuotation = false;
                bool bCoupon = false;
                bool bCouponRecieved = false;
                bool bPaid = false;
                bool bVIP = false;
                // Rows are placed in descending iHourDiff order. When two bookings compete for the
                // same slot, the one sorted first takes the lower line.
                defaultView.Sort = "iHourDiff desc";
                try
                {
                    for (int k = 0; k < defaultView.Count; k++)
                    {
                        DataRowView view = defaultView[k];
                        short iItemId = Convert.ToInt16(view["iItemId"]);
                        int iOrderId = Convert.ToInt32(view["iOrderId"]);
                        // A row with no order id gets it from the Adds table, using its item and
                        // adds line id.
                        if (iOrderId == 0)
                        {
                            int iAddsLineId = Convert.ToInt32(view["iAddsLineId"]);
                            iOrderId = this._mdb.ExecuteIntScalar($"select iOrderId from Adds where iItemId = {iItemId} and iLineId = {iAddsLineId}");
                        }
                        EZCommon.Cash_Interface.bxOrders order = null;
                        bool bOrderNotFound = false;
                        // A null result or an exception from the Cash lookup both count as not
                        // found. Such rows are logged and then skipped by the status check below.
                        try
                        {
                            order = this._Token.Cash.Orders.Get(iItemId, iOrderId, 0);
                            if (order == null)
                            {
                                bOrderNotFound = true;
                            }
                        }
                        catch
                        {
                            bOrderNotFound = true;
                        }
                        if (bOrderNotFound)
                        {
                            CLogger.LogErr("ActivitiesBoard.unexpected error. FillDataStruct_SchedActv  " + iItemId.ToString() + " " + iOrderId.ToString());
                        }
                        // Only orders with status 1 reach the board. Others are ignored without a
                        // message.
                        if (!bOrderNotFound && (order.iStatus == 1L))
                        {
                            DateTime dtStart;
                            DateTime dtEnd;
                            DateTime dtOrderStart;
                            DateTime dtOrderEnd;
                            int iAddsLineId = Convert.ToInt32(view["iAddsLineId"]);
                            int iReservationLineId = Convert.ToInt32(view["iReservationLineId"]);
                            short iIndex = Convert.ToInt16(view["iIndex"]);
                            short iActivityItemId = Convert.ToInt16(view["iActivityItemId"]);
                            short iActivityId = Convert.ToInt16(view["iActivityId"]);
                            int iTreatId = Convert.ToInt32(view["iTreatId"]);
                            short iWorkerId = Convert.ToInt16(view["iWorkerId"]);
                            short iExtraId = Convert.ToInt16(view["iExtraId"]);
                            short iQty = Convert.ToInt16(view["iQty"]);
                            short iAddsQty = Convert.ToInt16(view["iAddsQty"]);
                            // Line type 1 marks a quotation. On non-Day boards quotations are
                            // listed per day instead of being counted.
                            bQuotation = Convert.ToInt16(view["iLineType"]) == 1;
                            if (ePeriod == ePeriod_t.Day)
                            {
                                dtStart = Convert.ToDateTime(view["dtStart"]);
                                dtEnd = Convert.ToDateTime(view["dtEnd"]);
                                // For 10- and 15-minute intervals, times that are 5 minutes off
                                // the grid are moved inward. Example with a 10-minute interval:
                                // start 10:05 has remainder 5 and becomes 10:10, and end 10:55
                                // becomes 10:50. A 10:05 to 10:15 booking collapses to 10:10 to
                                // 10:10, and the equality check then stretches the end to 10:20,
                                // so the booking still takes one slot.
                                if ((this._iActvInterval == 10) || (this._iActvInterval == 15))
                                {
                                    int iRemainder;
                                    Math.DivRem(dtStart.Minute, this._iActvInterval, out iRemainder);
                                    if (iRemainder > 0)
                                    {
                                        dtStart = dtStart.AddMinutes(5.0);
                                    }
                                    Math.DivRem(dtEnd.Minute, this._iActvInterval, out iRemainder);
                                    if (iRemainder > 0)
                                    {
                                        dtEnd = dtEnd.AddMinutes(-5.0);
                                    }
                                    if (dtStart == dtEnd)
                                    {
                                        dtEnd = dtEnd.AddMinutes((double) this._iActvInterval);
                                    }
                                }
                            }
                            else
                            {
                                // Non-Day boards work in whole days, so both times are cut to
                                // midnight before the day-offset arithmetic below.
                                dtStart = Convert.ToDateTime(view["dtStart"]);
                                dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                                dtEnd = Convert.ToDateTime(view["dtEnd"]);
                                dtEnd = Convert.ToDateTime(dtEnd.ToShortDateString());
                            }
                            // Without a reservation line, the order's own range runs from its
                            // start to start plus nights minus one. For example, 3 nights end two
                            // days after the start. With a reservation line, the row supplies the
                            // range.
                            if (iReservationLineId == 0)
                            {
                                dtOrderStart = order.dtStart;
                                dtOrderEnd = order.dtStart.AddDays(order.iNights - 1);
                            }
                            else
                            {
                                dtOrderStart = Convert.ToDateTime(view["dtOrderStart"]);
                                dtOrderEnd = Convert.ToDateTime(view["dtOrderEnd"]);
                            }
                            // The client comes from the row when there is a reservation line.
                            // Otherwise, or if that value is 0, it falls back to the order's
                            // client.
                            int clientId = 0;
                            iOrderFlag = order.iFlag;
                            if (iReservationLineId > 0)
                            {
                                clientId = Convert.ToInt32(view["iClientId"]);
                            }
                            if (clientId == 0)
                            {
                                clientId = order.iClientId;
                            }
                            // A positive client id is resolved through Cash under the parent item
                            // of the order's item, giving the name and VIP flag. Id 0 shows the
                            // translated walk-in label and no VIP flag.
                            if (clientId > 0)
                            {
                                EZCommon.Cash_Interface.bxClientLight light = this._Token.Cash.Clients.Get(this._Token.GetItem(iItemId).iParentItemId, clientId);
                                sClientName = light.sFullName;
                                bVIP = light.bVIP;
                            }
                            else
                            {
                                sClientName = this._Token.Dictionary.Translate("WalkInCustomer");
                                bVIP = false;
                            }
                            short iActivityType = Convert.ToInt16(view["iActivityType"]);
                            iRoomStatus = Convert.ToInt16(view["iRoomStatus"]);
                            sRemark = view["sRemark"].ToString();
                            try
                            {
                                sAddsRemark = view["sAddsRemark"].ToString();
                            }
                            catch
                            {
                            }
                            // Extra fields that only the Day layout writes to XML. A coupon
                            // booking gets its client name prefixed with '#'.
                            if (ePeriod == ePeriod_t.Day)
                            {
                                sExtraDesc = view["sExtraDesc"].ToString();
                                iSubItemId = Convert.ToInt32(view["iSubItemId"]);
                                iRoomId = Convert.ToInt16(view["iRoomId"]);
                                bCoupon = Convert.ToBoolean(view["bCoupon"]);
                                bCouponRecieved = Convert.ToBoolean(view["bCouponRecieved"]);
                                bPaid = Convert.ToBoolean(view["bPaid"]);
                                if (bCoupon)
                                {
                                    sClientName = "#" + sClientName;
                                }
                                try
                                {
                                    view["sTreatDesc"].ToString();
                                }
                                catch
                                {
                                }
                                // If the worker-name column is missing the name is empty. If the
                                // worker-colour column holds an empty value the colour defaults to
                                // "pink", and if the column is missing the colour is empty.
                                try
                                {
                                    sWorkerName = view["sWorkerName"].ToString();
                                }
                                catch
                                {
                                    sWorkerName = "";
                                }
                                try
                                {
                                    sWorkerColor = view["sWorkerColor"].ToString();
                                    if (string.IsNullOrEmpty(sWorkerColor))
                                    {
                                        sWorkerColor = "pink";
                                    }
                                }
                                catch
                                {
                                    sWorkerColor = "";
                                }
                            }
                            if (ePeriod == ePeriod_t.Day)
                            {
                                // iLineIndex is not reset between quantity units or slots. Each
                                // search continues from the last line used, so units of one
                                // booking go to successive lines.
                                int iLineIndex = 0;
                                int iHeaderIndex = -1;
                                try
                                {
                                    // The key is built from activity item, activity, sub-item and
                                    // room joined by ';'. It must match the sKey a header
                                    // registered in FillDataStruct_Empty. With no match, the
                                    // booking has no row on this board and the message below is
                                    // shown.
                                    iHeaderIndex = this._lstBoardActivitiesIndex.IndexOf((iActivityItemId.ToString() + ";" + iActivityId.ToString() + ";" + iSubItemId.ToString() + ";" + iRoomId.ToString()));
                                }
                                catch
                                {
                                }
                                if (iHeaderIndex > -1)
                                {
                                    CActvBoardLineHeader header3 = (CActvBoardLineHeader) this._lstBoardActivities[iHeaderIndex];
                                    for (int m = 0; m < iQty; m++)
                                    {
                                        bool bNoFreeLine = false;
                                        // Runs from the later of working start and booking start
                                        // to the earlier of booking end and working end, excluding
                                        // the end, and stops as soon as no free line is left.
                                        // Example with working hours 10 to 20 and hourly slots: a
                                        // 09:00 to 11:00 booking covers only the 10:00 slot.
                                        for (DateTime dtSlot = (this._dtDate.AddHours((double) this._iWorkingHoursStart) < dtStart) ? dtStart : this._dtDate.AddHours((double) this._iWorkingHoursStart); !bNoFreeLine && (dtSlot < ((dtEnd < this._dtDate.AddHours((double) this._iWorkingHoursEnd)) ? dtEnd : this._dtDate.AddHours((double) this._iWorkingHoursEnd))); dtSlot = dtSlot.AddMinutes((double) this._iActvInterval))
                                        {
                                            TimeSpan ts = dtSlot - this._dtDate.AddHours((double) this._iWorkingHoursStart);
                                            // Column of the slot in the line's cell list. With a
                                            // 10:00 start and a 30-minute interval, 11:30 gives
                                            // (1*60 + 30) / 30 = 3.
                                            int iCellIndex = ((ts.Hours * 60) + ts.Minutes) / this._iActvInterval;
                                            bNoFreeLine = iLineIndex >= header3.lstLines.Count;
                                            if (!bNoFreeLine)
                                            {
                                                CActvBoardLine line3 = header3.lstLines[iLineIndex];
                                                CActvBoardCell cell3 = (CActvBoardCell) line3.lstActvBoardCells[iCellIndex];
                                                // Walks down the lines until it finds one whose cell
                                                // at this column is empty. Indexing past the last
                                                // line throws, which is caught and read as no free
                                                // line.
                                                while (!cell3.bIsEmpty && !bNoFreeLine)
                                                {
                                                    iLineIndex++;
                                                    try
                                                    {
                                                        line3 = header3.lstLines[iLineIndex];
                                                        cell3 = (CActvBoardCell) line3.lstActvBoardCells[iCellIndex];
                                                    }
                                                    catch
                                                    {
                                                        bNoFreeLine = true;
                                                    }
                                                }
                                                if (!bNoFreeLine)
                                                {
                                                    // Marks the line as used, so the XML writes bEmpty 0
                                                    // for it.
                                                    line3.bEmpty = false;
                                                    cell3.iItemId = iItemId;
                                                    cell3.iOrderId = iOrderId;
                                                    cell3.iAddsLineId = iAddsLineId;
                                                    cell3.iReservationLineId = iReservationLineId;
                                                    cell3.iIndex = iIndex;
                                                    cell3.iActivityItemId = iActivityItemId;
                                                    cell3.iActivityId = iActivityId;
                                                    cell3.iExtraId = iExtraId;
                                                    cell3.iQty = iQty;
                                                    cell3.iAddsQty = iAddsQty;
                                                    cell3.dtStart = dtStart;
                                                    cell3.dtEnd = dtEnd;
                                                    cell3.dtOrderStart = dtOrderStart;
                                                    cell3.dtOrderEnd = dtOrderEnd;
                                                    cell3.sClientName = sClientName;
                                                    cell3.iOrderFlag = iOrderFlag;
                                                    cell3.bVIP = bVIP;
                                                    cell3.sExtraDesc = sExtraDesc;
                                                    cell3.sWorkerName = sWorkerName;
                                                    cell3.sWorkerColor = sWorkerColor;
                                                    cell3.iActivityType = iActivityType;
                                                    cell3.iTreatId = iTreatId;
                                                    cell3.iWorkerId = iWorkerId;
                                                    cell3.bCoupon = bCoupon;
                                                    cell3.bCouponRecieved = bCouponRecieved;
                                                    cell3.bPaid = bPaid;
                                                    cell3.iRoomStatus = iRoomStatus;
                                                    cell3.sRemark = sRemark;
                                                    cell3.sAddsRemark = sAddsRemark;
                                                    // Looks back for the nearest earlier cell that has
                                                    // not already been merged away. If it holds the same
                                                    // booking, that cell's span grows by one and this
                                                    // cell is hidden. Example: an hourly 10:00 to 12:00
                                                    // booking fills cells 0 and 1, cell 1 finds cell 0,
                                                    // cell 0's iColspan goes up by one, and cell 1 is
                                                    // skipped in the XML.
                                                    CActvBoardCell LastCell = null;
                                                    for (int n = iCellIndex; (n > 0) && (LastCell == null); n--)
                                                    {
                                                        if (!((CActvBoardCell) line3.lstActvBoardCells[n - 1]).bSkipThisCellOnXmlCreate)
                                                        {
                                                            LastCell = (CActvBoardCell) line3.lstActvBoardCells[n - 1];
                                                        }
                                                    }
                                                    if ((LastCell != null) && this.IsSameActivityCell(cell3, LastCell))
                                                    {
                                                        LastCell.iColspan++;
                                                        cell3.bSkipThisCellOnXmlCreate = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when the line search ran past the last
                                                    // line. The loop condition then ends this pass.
                                                    // Because iLineIndex is not reset, each remaining
                                                    // quantity unit shows the message again.
                                                    CMsg.Show(this._Token, "Double Booking!!!, Reservation No.:" + iOrderId.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when iLineIndex already points past the
                                                // last line at the start of a slot, which happens
                                                // when an earlier unit or slot used up the lines.
                                                CMsg.Show(this._Token, "Double Booking!!!, Reservation No.:" + iOrderId.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Loads a stored message text in the user's language and puts
                                    // the order number in place of @iOrderId. It is shown when the
                                    // booking's activity has no row on this board.
                                    string sMsg = this._mdb.Msg(0x169, this._Token.eLang);
                                    sMsg = sMsg.Replace("@iOrderId", iOrderId.ToString());
                                    CMsg.Show(this._Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                            else
                            {
                                // Non-Day placement. iLineIndex stays 0, so every unit and every
                                // booking counts on the first line, which is the only line sXml
                                // writes for these periods.
                                int iLineIndex = 0;
                                int iHeaderIndex = -1;
                                iHeaderIndex = this._lstBoardActivitiesIndex.IndexOf((iActivityItemId.ToString() + ";" + iActivityId.ToString() + ";" + iSubItemId.ToString() + ";" + iRoomId.ToString()));
                                if (iHeaderIndex > -1)
                                {
                                    CActvBoardLineHeader header2 = (CActvBoardLineHeader) this._lstBoardActivities[iHeaderIndex];
                                    for (int j = 0; j < iQty; j++)
                                    {
                                        // Covers each day of the booking that falls inside the
                                        // window, with both ends included. The cell index is the
                                        // whole number of days from _dtStart, so a booking
                                        // starting two days after the window start lands in cell
                                        // 2.
                                        for (DateTime dtDay = (this._dtStart < dtStart) ? dtStart : this._dtStart; dtDay <= ((dtEnd <= this._dtEnd) ? dtEnd : this._dtEnd); dtDay = dtDay.AddDays(1.0))
                                        {
                                            TimeSpan ts = dtDay - this._dtStart;
                                            int days = ts.Days;
                                            CActvBoardCell cell2 = (CActvBoardCell) header2.lstLines[iLineIndex].lstActvBoardCells[days];
                                            // A normal booking adds 1 per unit per day and keeps
                                            // the lowest room status seen in the cell. For
                                            // example, statuses 2 then 1 leave 1. The first
                                            // booking in a cell sets the status directly.
                                            if (!bQuotation)
                                            {
                                                cell2.iItemId = iItemId;
                                                cell2.iActivityItemId = iActivityItemId;
                                                cell2.iActivityId = iActivityId;
                                                cell2.iQty = Convert.ToInt16(cell2.iQty + 1);
                                                if (cell2.iQty == 1)
                                                {
                                                    cell2.iRoomStatus = iRoomStatus;
                                                }
                                                else
                                                {
                                                    cell2.iRoomStatus = (iRoomStatus < cell2.iRoomStatus) ? iRoomStatus : cell2.iRoomStatus;
                                                }
                                            }
                                            else
                                            {
                                                cell2.bHasQuptation = true;
                                                if (cell2.sQuotationOrderIds.Length > 0)
                                                {
                                                    cell2.sQuotationOrderIds = cell2.sQuotationOrderIds + ";";
                                                }
                                                cell2.sQuotationOrderIds = cell2.sQuotationOrderIds + iOrderId.ToString();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string sMsg = this._mdb.Msg(0x169, this._Token.eLang);
                                    sMsg = sMsg.Replace("@iOrderId", iOrderId.ToString());
                                    CMsg.Show(this._Token, sMsg, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception2)
                {
                    bOk = false;
                    CLogger.LogErr("CActvBoard.FillDataStruct_SchedActv.2", exception2);
                }
            }
            catch (Exception exception)
            {
                bOk = false;
                CLogger.LogErr("CActvBoard.FillDataStruct_SchedActv", exception);
            }
            return bOk;
        }

        /// <summary>
        /// Builds the full board XML. For non-Month periods it rebuilds the grid with
        /// FillDataStruct_Empty and FillDataStruct_SchedActv. Draft display writes one Table per
        /// activity row, while other displays write Day boards slot by slot. Day boards also get
        /// the day remark. The unscheduled-items dataset is then placed inside the root element.
        /// Month goes to xmlBoard_MonthSummary, and any exception gives an empty string.
        /// </summary>
        public string sXml(short iDeptId, bool bShowGrid, int iGridLineHeight, bool bClrByAttendant, int a_iWalkInCustomer, eActvBoardDisplay_t eActvBoardDisplay, bool Force)
        {
            string selectStatement;
            DataSet dsNotScheduled;
            bool bOk = true;
            string sBoardXml = "";
            try
            {
                // A failure in either fill step returns an empty string at once, without the
                // unscheduled-items part.
                if (this._ePeriod != ePeriod_t.Month)
                {
                    bOk = this.FillDataStruct_Empty(iDeptId, this._ePeriod);
                    if (!bOk)
                    {
                        return "";
                    }
                    bOk = this.FillDataStruct_SchedActv(iDeptId, this._ePeriod, Force);
                    if (!bOk)
                    {
                        return "";
                    }
                    // Creates the root element and puts the XML declaration before it. Every later
                    // element hangs under this root.
                    XmlDocument document = new XmlDocument();
                    XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                    XmlElement element = document.CreateElement("root");
                    document.InsertBefore(newChild, document.DocumentElement);
                    document.AppendChild(element);
                    XmlElement elmTable;
                    XmlElement element5;
                    XmlElement elmQtyLine;
                    XmlElement elmTotals;
                    XmlElement elmActivity;
                    XmlElement elmCell;
                    XmlElement elmDayRemark;
                    // Board-wide settings read by the renderer: period, language, row count, grid
                    // options, colour-by-attendant flag and slot interval.
                    XmlElement node = document.CreateElement("ePeriod");
                    XmlText text = document.CreateTextNode(((int) this._ePeriod).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iLang");
                    text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iRowsCount");
                    text = document.CreateTextNode(this._lstBoardActivities.Count.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bShowGrid");
                    text = document.CreateTextNode(bShowGrid ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iGridLineHeight");
                    text = document.CreateTextNode(iGridLineHeight.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bGridLineHeight");
                    // The flag is 1 only when the grid line height equals that one value, and 0
                    // for any other height.
                    text = document.CreateTextNode((iGridLineHeight == 0x1b) ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("bClrByAttendant");
                    text = document.CreateTextNode(bClrByAttendant ? "1" : "0");
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    // Draft layout is row-major: Hour labels first, then one Table per activity
                    // with QtyLine children holding their cells, then Totals.
                    if (eActvBoardDisplay == eActvBoardDisplay_t.Draft)
                    {
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            // Same start, end and step as the cell loop in FillDataStruct_Empty,
                            // so the Nth label matches the Nth cell of every line.
                            for (DateTime dtSlot = this._dtStart; dtSlot < this._dtEnd; dtSlot = dtSlot.AddMinutes((double) this._iActvInterval))
                            {
                                element5 = document.CreateElement("Hour");
                                element.AppendChild(element5);
                                node = document.CreateElement("iHour");
                                text = document.CreateTextNode(dtSlot.Hour.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                                node = document.CreateElement("iMinutes");
                                text = document.CreateTextNode(dtSlot.Minute.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            for (int i = 0; i < this._lstBoardActivities.Count; i++)
                            {
                                CActvBoardLineHeader header = (CActvBoardLineHeader) this._lstBoardActivities[i];
                                elmTable = document.CreateElement("Table");
                                element.AppendChild(elmTable);
                                node = document.CreateElement("iItemId");
                                text = document.CreateTextNode(header.iItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iActivityItemId");
                                text = document.CreateTextNode(header.iItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iActivityId");
                                text = document.CreateTextNode(header.iActivityId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("sDesc");
                                text = document.CreateTextNode(header.sDesc.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(header.iQty.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iRowDisplay");
                                text = document.CreateTextNode(header.iRowDisplay.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iSubItemId");
                                text = document.CreateTextNode(header.iSubItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iRoomId");
                                text = document.CreateTextNode(header.iRoomId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("bIsEven");
                                text = document.CreateTextNode(header.bIsEven ? "1" : "0");
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                // Writes every quantity line of the row, including lines that
                                // stayed empty, with bEmpty telling the renderer which lines hold
                                // bookings.
                                for (int n = 0; n < header.lstLines.Count; n++)
                                {
                                    CActvBoardLine line = header.lstLines[n];
                                    elmQtyLine = document.CreateElement("QtyLine");
                                    elmTable.AppendChild(elmQtyLine);
                                    node = document.CreateElement("iQtyLine");
                                    text = document.CreateTextNode(line.iQtyLine.ToString());
                                    node.AppendChild(text);
                                    elmQtyLine.AppendChild(node);
                                    node = document.CreateElement("bEmpty");
                                    text = document.CreateTextNode(line.bEmpty ? "1" : "0");
                                    node.AppendChild(text);
                                    elmQtyLine.AppendChild(node);
                                    for (int num5 = 0; num5 < line.lstActvBoardCells.Count; num5++)
                                    {
                                        CActvBoardCell cell = (CActvBoardCell) line.lstActvBoardCells[num5];
                                        // Cells merged into an earlier cell are left out. The
                                        // earlier cell's iColspan then covers their slots, so a
                                        // line's written cells can be fewer than the header
                                        // labels.
                                        if (!cell.bSkipThisCellOnXmlCreate)
                                        {
                                            element5 = document.CreateElement("Hour");
                                            elmQtyLine.AppendChild(element5);
                                            node = document.CreateElement("iHour");
                                            text = document.CreateTextNode(cell.iHour.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iMinutes");
                                            text = document.CreateTextNode(cell.iMinutes.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("bIsEmpty");
                                            text = document.CreateTextNode(cell.bIsEmpty ? "1" : "0");
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iColspan");
                                            text = document.CreateTextNode(cell.iColspan.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            // Empty cells carry only position and span. Booking
                                            // details follow only for filled cells.
                                            if (!cell.bIsEmpty)
                                            {
                                                node = document.CreateElement("iItemId");
                                                text = document.CreateTextNode(cell.iItemId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iOrderId");
                                                text = document.CreateTextNode(cell.iOrderId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iAddsLineId");
                                                text = document.CreateTextNode(cell.iAddsLineId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iReservationLineId");
                                                text = document.CreateTextNode(cell.iReservationLineId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iIndex");
                                                text = document.CreateTextNode(cell.iIndex.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iActivityItemId");
                                                text = document.CreateTextNode(cell.iActivityItemId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iActivityId");
                                                text = document.CreateTextNode(cell.iActivityId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iExtraId");
                                                text = document.CreateTextNode(cell.iExtraId.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iQty");
                                                text = document.CreateTextNode(cell.iQty.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iAddsQty");
                                                text = document.CreateTextNode(cell.iAddsQty.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                // Short date and time formats follow the current
                                                // culture, so the text depends on the machine's
                                                // regional settings.
                                                node = document.CreateElement("dtStart");
                                                text = document.CreateTextNode(cell.dtStart.ToShortDateString() + " " + cell.dtStart.ToShortTimeString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtEnd");
                                                text = document.CreateTextNode(cell.dtEnd.ToShortDateString() + " " + cell.dtEnd.ToShortTimeString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtOrderStart");
                                                text = document.CreateTextNode(cell.dtOrderStart.ToShortDateString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("dtOrderEnd");
                                                text = document.CreateTextNode(cell.dtOrderEnd.ToShortDateString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bCoupon");
                                                text = document.CreateTextNode(cell.bCoupon ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bCouponRecieved");
                                                text = document.CreateTextNode(cell.bCouponRecieved ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bPaid");
                                                text = document.CreateTextNode(cell.bPaid ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iRoomStatus");
                                                text = document.CreateTextNode(cell.iRoomStatus.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                // Tooltip text: reservation number and client name
                                                // always, then service, remarks and attendant only
                                                // when they are non-empty, with each part on its own
                                                // line through '\n'. Labels are translated into the
                                                // user's language.
                                                string sMsg = this._Token.Dictionary.Translate("ReservationNo", this._Token.eLang) + ": " + cell.iOrderId.ToString();
                                                sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell.sClientName;
                                                if ((cell.sExtraDesc != null) && (cell.sExtraDesc.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Service", this._Token.eLang) + ": " + cell.sExtraDesc;
                                                }
                                                if ((cell.sAddsRemark != null) && (cell.sAddsRemark.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell.sAddsRemark;
                                                }
                                                if ((cell.sTreatDesc != null) && (cell.sTreatDesc.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell.sTreatDesc;
                                                }
                                                if ((cell.sWorkerName != null) && (cell.sWorkerName.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("attendant", this._Token.eLang) + ": " + cell.sWorkerName;
                                                }
                                                if ((cell.sRemark != null) && (cell.sRemark.Length > 0))
                                                {
                                                    sMsg = sMsg + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell.sRemark;
                                                }
                                                node = document.CreateElement("sTitle");
                                                text = document.CreateTextNode(sMsg);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("sClientName");
                                                text = document.CreateTextNode(cell.sClientName);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("iFlag");
                                                text = document.CreateTextNode(cell.iOrderFlag.ToString());
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bVIP");
                                                text = document.CreateTextNode(cell.bVIP ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                // True when either the booking remark or the
                                                // adds-line remark is non-empty.
                                                bool bHasRemark = ((cell.sRemark != null) && (cell.sRemark.Length > 0)) || ((cell.sAddsRemark != null) && (cell.sAddsRemark.Length > 0));
                                                node = document.CreateElement("bHasRemark");
                                                text = document.CreateTextNode(bHasRemark ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("sWorkerColor");
                                                text = document.CreateTextNode((cell.sWorkerColor == null) ? "" : cell.sWorkerColor);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                node = document.CreateElement("bWorkerColor");
                                                // 1 when a worker colour is present. For Day rows
                                                // with the column present, the colour is never empty
                                                // because of the "pink" default.
                                                text = document.CreateTextNode(((cell.sWorkerColor != null) && (cell.sWorkerColor.Length > 0)) ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                // Colour class from the order id modulo 50, padded
                                                // to two digits, so every cell of one order gets the
                                                // same class. For example, order 1234 gives "34" and
                                                // order 1207 gives "07".
                                                int iColor;
                                                Math.DivRem(cell.iOrderId, 50, out iColor);
                                                string sColor = iColor.ToString();
                                                if (sColor.Length == 1)
                                                {
                                                    sColor = "0" + sColor;
                                                }
                                                node = document.CreateElement("sColor");
                                                text = document.CreateTextNode(sColor);
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                                // Flags a booking whose activity type needs data it
                                                // lacks: bit 2 set with no treatment id, or bit 4, 8
                                                // or 16 set with no worker id. Example: type 6 (bits
                                                // 2 and 4) with treatment 5 and worker 0 fails the
                                                // first test and passes the second, so the flag is
                                                // 1.
                                                bool bMarkMissing = false;
                                                if (((cell.iActivityType & 2) > 0) && (cell.iTreatId == 0))
                                                {
                                                    bMarkMissing = true;
                                                }
                                                else if (((cell.iActivityType & 4) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    bMarkMissing = true;
                                                }
                                                else if (((cell.iActivityType & 8) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    bMarkMissing = true;
                                                }
                                                else if (((cell.iActivityType & 0x10) > 0) && (cell.iWorkerId == 0))
                                                {
                                                    bMarkMissing = true;
                                                }
                                                node = document.CreateElement("bMarkMissing");
                                                text = document.CreateTextNode(bMarkMissing ? "1" : "0");
                                                node.AppendChild(text);
                                                element5.AppendChild(node);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < this._lstBoardActivities.Count; j++)
                            {
                                CActvBoardLineHeader header3 = (CActvBoardLineHeader) this._lstBoardActivities[j];
                                elmTable = document.CreateElement("Table");
                                element.AppendChild(elmTable);
                                node = document.CreateElement("iItemId");
                                text = document.CreateTextNode(header3.iItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iActivityItemId");
                                text = document.CreateTextNode(header3.iItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iActivityId");
                                text = document.CreateTextNode(header3.iActivityId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("sDesc");
                                text = document.CreateTextNode(header3.sDesc.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(header3.iQty.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iSubItemId");
                                text = document.CreateTextNode(header3.iSubItemId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("iRoomId");
                                text = document.CreateTextNode(header3.iRoomId.ToString());
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                node = document.CreateElement("bIsEven");
                                text = document.CreateTextNode(header3.bIsEven ? "1" : "0");
                                node.AppendChild(text);
                                elmTable.AppendChild(node);
                                for (int num8 = 0; num8 < 1; num8++)
                                {
                                    CActvBoardLine line2 = header3.lstLines[num8];
                                    elmQtyLine = document.CreateElement("QtyLine");
                                    elmTable.AppendChild(elmQtyLine);
                                    node = document.CreateElement("iQtyLine");
                                    text = document.CreateTextNode(line2.iQtyLine.ToString());
                                    node.AppendChild(text);
                                    elmQtyLine.AppendChild(node);
                                    for (int iDay = 0; iDay < line2.lstActvBoardCells.Count; iDay++)
                                    {
                                        CActvBoardCell cell2 = (CActvBoardCell) line2.lstActvBoardCells[iDay];
                                        element5 = document.CreateElement("Day");
                                        elmQtyLine.AppendChild(element5);
                                        node = document.CreateElement("dtDate");
                                        XmlText text2 = document.CreateTextNode(this._dtStart.AddDays((double) iDay).ToShortDateString());
                                        node.AppendChild(text2);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("bIsEmpty");
                                        text = document.CreateTextNode(cell2.bIsEmpty ? "1" : "0");
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("bHasQuptation");
                                        text = document.CreateTextNode(cell2.bHasQuptation ? "1" : "0");
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        node = document.CreateElement("sQuotationOrderIds");
                                        text = document.CreateTextNode(cell2.sQuotationOrderIds);
                                        node.AppendChild(text);
                                        element5.AppendChild(node);
                                        if (!cell2.bIsEmpty)
                                        {
                                            node = document.CreateElement("iItemId");
                                            text = document.CreateTextNode(cell2.iItemId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iIndex");
                                            text = document.CreateTextNode(cell2.iIndex.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iActivityItemId");
                                            text = document.CreateTextNode(cell2.iActivityItemId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iActivityId");
                                            text = document.CreateTextNode(cell2.iActivityId.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iQty");
                                            text = document.CreateTextNode(cell2.iQty.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iRoomStatus");
                                            text = document.CreateTextNode(cell2.iRoomStatus.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                        }
                                    }
                                }
                            }
                        }
                        // Day totals: for each slot column, the number of lines across all rows
                        // whose cell there is occupied. Columns line up because every line has one
                        // cell per slot in the same order.
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            elmTotals = document.CreateElement("Totals");
                            element.AppendChild(elmTotals);
                            // A scratch line with one cell per slot, used only as a counter per
                            // column and never added to the board.
                            CActvBoardLine line4 = new CActvBoardLine {
                                lstActvBoardCells = new ArrayList()
                            };
                            for (DateTime dtSlot = this._dtStart; dtSlot < this._dtEnd; dtSlot = dtSlot.AddMinutes((double) this._iActvInterval))
                            {
                                CActvBoardCell item = new CActvBoardCell();
                                line4.lstActvBoardCells.Add(item);
                            }
                            for (int k = 0; k < this._lstBoardActivities.Count; k++)
                            {
                                CActvBoardLineHeader header4 = (CActvBoardLineHeader) this._lstBoardActivities[k];
                                for (int num13 = 0; num13 < header4.lstLines.Count; num13++)
                                {
                                    CActvBoardLine line5 = header4.lstLines[num13];
                                    for (int num14 = 0; num14 < line5.lstActvBoardCells.Count; num14++)
                                    {
                                        CActvBoardCell cell3 = (CActvBoardCell) line5.lstActvBoardCells[num14];
                                        if (!cell3.bIsEmpty)
                                        {
                                            ((CActvBoardCell) line4.lstActvBoardCells[num14]).iQty++;
                                        }
                                    }
                                }
                            }
                            for (int m = 0; m < line4.lstActvBoardCells.Count; m++)
                            {
                                element5 = document.CreateElement("Hour");
                                elmTotals.AppendChild(element5);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(((CActvBoardCell) line4.lstActvBoardCells[m]).iQty.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                        else
                        {
                            // Non-Day totals add up the per-day unit counts of the first lines. A
                            // cell counted from three units adds 3, not 1.
                            elmTotals = document.CreateElement("Totals");
                            element.AppendChild(elmTotals);
                            CActvBoardLine line6 = new CActvBoardLine {
                                lstActvBoardCells = new ArrayList()
                            };
                            for (DateTime dtDay = this._dtStart; dtDay <= this._dtEnd; dtDay = dtDay.AddDays(1.0))
                            {
                                CActvBoardCell cell4 = new CActvBoardCell();
                                line6.lstActvBoardCells.Add(cell4);
                            }
                            for (int num16 = 0; num16 < this._lstBoardActivities.Count; num16++)
                            {
                                CActvBoardLineHeader header5 = (CActvBoardLineHeader) this._lstBoardActivities[num16];
                                for (int num17 = 0; num17 < header5.lstLines.Count; num17++)
                                {
                                    CActvBoardLine line7 = header5.lstLines[num17];
                                    for (int num18 = 0; num18 < line7.lstActvBoardCells.Count; num18++)
                                    {
                                        CActvBoardCell cell5 = (CActvBoardCell) line7.lstActvBoardCells[num18];
                                        if (!cell5.bIsEmpty)
                                        {
                                            ((CActvBoardCell) line6.lstActvBoardCells[num18]).iQty += cell5.iQty;
                                        }
                                    }
                                }
                            }
                            for (int num15 = 0; num15 < line6.lstActvBoardCells.Count; num15++)
                            {
                                element5 = document.CreateElement("Hour");
                                elmTotals.AppendChild(element5);
                                node = document.CreateElement("iQty");
                                text = document.CreateTextNode(((CActvBoardCell) line6.lstActvBoardCells[num15]).iQty.ToString());
                                node.AppendChild(text);
                                element5.AppendChild(node);
                            }
                        }
                    }
                    else if (this._ePeriod == ePeriod_t.Day)
                    {
                        // Column counter kept in step with the slot loop. It assumes each line has
                        // exactly one cell per slot, which FillDataStruct_Empty guarantees when
                        // both use the same window and interval.
                        int iCellIndex = -1;
                        for (DateTime dtSlot = this._dtStart; dtSlot < this._dtEnd; dtSlot = dtSlot.AddMinutes((double) this._iActvInterval))
                        {
                            element5 = document.CreateElement("Hour");
                            element.AppendChild(element5);
                            node = document.CreateElement("iHour");
                            text = document.CreateTextNode(dtSlot.Hour.ToString());
                            node.AppendChild(text);
                            element5.AppendChild(node);
                            node = document.CreateElement("iMinutes");
                            text = document.CreateTextNode(dtSlot.Minute.ToString());
                            node.AppendChild(text);
                            element5.AppendChild(node);
                            iCellIndex++;
                            for (int num20 = 0; num20 < this._lstBoardActivities.Count; num20++)
                            {
                                CActvBoardLineHeader header6 = (CActvBoardLineHeader) this._lstBoardActivities[num20];
                                for (int num21 = 0; num21 < header6.lstLines.Count; num21++)
                                {
                                    elmActivity = document.CreateElement("Activity");
                                    element5.AppendChild(elmActivity);
                                    node = document.CreateElement("iItemId");
                                    text = document.CreateTextNode(header6.iItemId.ToString());
                                    node.AppendChild(text);
                                    elmActivity.AppendChild(node);
                                    node = document.CreateElement("iActivityItemId");
                                    text = document.CreateTextNode(header6.iItemId.ToString());
                                    node.AppendChild(text);
                                    elmActivity.AppendChild(node);
                                    node = document.CreateElement("iActivityId");
                                    text = document.CreateTextNode(header6.iActivityId.ToString());
                                    node.AppendChild(text);
                                    elmActivity.AppendChild(node);
                                    node = document.CreateElement("bIsEven");
                                    text = document.CreateTextNode(header6.bIsEven ? "1" : "0");
                                    node.AppendChild(text);
                                    elmActivity.AppendChild(node);
                                    CActvBoardCell cell6 = (CActvBoardCell) header6.lstLines[num21].lstActvBoardCells[iCellIndex];
                                    // A cell merged into the slot above gets an Activity element
                                    // without a Cell child, which leaves room for the span of the
                                    // earlier cell.
                                    if (!cell6.bSkipThisCellOnXmlCreate)
                                    {
                                        elmCell = document.CreateElement("Cell");
                                        elmActivity.AppendChild(elmCell);
                                        node = document.CreateElement("bIsEmpty");
                                        text = document.CreateTextNode(cell6.bIsEmpty ? "1" : "0");
                                        node.AppendChild(text);
                                        elmCell.AppendChild(node);
                                        node = document.CreateElement("iRowspan");
                                        text = document.CreateTextNode(cell6.iColspan.ToString());
                                        node.AppendChild(text);
                                        elmCell.AppendChild(node);
                                        if (!cell6.bIsEmpty)
                                        {
                                            node = document.CreateElement("iItemId");
                                            text = document.CreateTextNode(cell6.iItemId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iOrderId");
                                            text = document.CreateTextNode(cell6.iOrderId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iAddsLineId");
                                            text = document.CreateTextNode(cell6.iAddsLineId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iReservationLineId");
                                            text = document.CreateTextNode(cell6.iReservationLineId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iIndex");
                                            text = document.CreateTextNode(cell6.iIndex.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iActivityItemId");
                                            text = document.CreateTextNode(cell6.iActivityItemId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iActivityId");
                                            text = document.CreateTextNode(cell6.iActivityId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iExtraId");
                                            text = document.CreateTextNode(cell6.iExtraId.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iQty");
                                            text = document.CreateTextNode(cell6.iQty.ToString());
                                            node.AppendChild(text);
                                            element5.AppendChild(node);
                                            node = document.CreateElement("iAddsQty");
                                            text = document.CreateTextNode(cell6.iAddsQty.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("dtStart");
                                            text = document.CreateTextNode(cell6.dtStart.ToShortDateString() + " " + cell6.dtStart.ToShortTimeString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("dtEnd");
                                            text = document.CreateTextNode(cell6.dtEnd.ToShortDateString() + " " + cell6.dtEnd.ToShortTimeString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("dtOrderStart");
                                            text = document.CreateTextNode(cell6.dtOrderStart.ToShortDateString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("dtOrderEnd");
                                            text = document.CreateTextNode(cell6.dtOrderEnd.ToShortDateString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("bCoupon");
                                            text = document.CreateTextNode(cell6.bCoupon ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("bCouponRecieved");
                                            text = document.CreateTextNode(cell6.bCouponRecieved ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("bPaid");
                                            text = document.CreateTextNode(cell6.bPaid ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iRoomStatus");
                                            text = document.CreateTextNode(cell6.iRoomStatus.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            // Same tooltip construction as in the Draft layout.
                                            string sTitle = this._Token.Dictionary.Translate("ReservationNo", this._Token.eLang) + ": " + cell6.iOrderId.ToString();
                                            sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell6.sClientName;
                                            if ((cell6.sExtraDesc != null) && (cell6.sExtraDesc.Length > 0))
                                            {
                                                sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("Service", this._Token.eLang) + ": " + cell6.sExtraDesc;
                                            }
                                            if ((cell6.sAddsRemark != null) && (cell6.sAddsRemark.Length > 0))
                                            {
                                                sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell6.sAddsRemark;
                                            }
                                            if ((cell6.sTreatDesc != null) && (cell6.sTreatDesc.Length > 0))
                                            {
                                                sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("ClientName", this._Token.eLang) + ": " + cell6.sTreatDesc;
                                            }
                                            if ((cell6.sWorkerName != null) && (cell6.sWorkerName.Length > 0))
                                            {
                                                sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("attendant", this._Token.eLang) + ": " + cell6.sWorkerName;
                                            }
                                            if ((cell6.sRemark != null) && (cell6.sRemark.Length > 0))
                                            {
                                                sTitle = sTitle + "\n" + this._Token.Dictionary.Translate("Remark", this._Token.eLang) + ": " + cell6.sRemark;
                                            }
                                            node = document.CreateElement("sTitle");
                                            text = document.CreateTextNode(sTitle);
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("sClientName");
                                            text = document.CreateTextNode(cell6.sClientName);
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("iFlag");
                                            text = document.CreateTextNode(cell6.iOrderFlag.ToString());
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("bVIP");
                                            text = document.CreateTextNode(cell6.bVIP ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            bool bHasRemark = ((cell6.sRemark != null) && (cell6.sRemark.Length > 0)) || ((cell6.sAddsRemark != null) && (cell6.sAddsRemark.Length > 0));
                                            node = document.CreateElement("bHasRemark");
                                            text = document.CreateTextNode(bHasRemark ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("sWorkerColor");
                                            text = document.CreateTextNode((cell6.sWorkerColor == null) ? "" : cell6.sWorkerColor);
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            node = document.CreateElement("bWorkerColor");
                                            text = document.CreateTextNode(((cell6.sWorkerColor != null) && (cell6.sWorkerColor.Length > 0)) ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            // Same colour class rule as in the Draft layout: the
                                            // order id modulo 50, padded to two digits.
                                            int iColor;
                                            Math.DivRem(cell6.iOrderId, 50, out iColor);
                                            string sColor = iColor.ToString();
                                            if (sColor.Length == 1)
                                            {
                                                sColor = "0" + sColor;
                                            }
                                            node = document.CreateElement("sColor");
                                            text = document.CreateTextNode(sColor);
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                            bool bMarkMissing = false;
                                            if (((cell6.iActivityType & 2) > 0) && (cell6.iTreatId == 0))
                                            {
                                                bMarkMissing = true;
                                            }
                                            else if (((cell6.iActivityType & 4) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                bMarkMissing = true;
                                            }
                                            else if (((cell6.iActivityType & 8) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                bMarkMissing = true;
                                            }
                                            else if (((cell6.iActivityType & 0x10) > 0) && (cell6.iWorkerId == 0))
                                            {
                                                bMarkMissing = true;
                                            }
                                            node = document.CreateElement("bMarkMissing");
                                            text = document.CreateTextNode(bMarkMissing ? "1" : "0");
                                            node.AppendChild(text);
                                            elmCell.AppendChild(node);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Day remark for the selected date: head office reads it under the parent
                    // item, others under their own item. The date goes in as the number that
                    // CMisc.ToInt32 produces, and a missing remark becomes an empty string.
                    string sDayRemark = "";
                    if (this._ePeriod == ePeriod_t.Day)
                    {
                        selectStatement = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                        short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                        selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                        selectStatement = selectStatement.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                        sDayRemark = this._mdb.ExecuteScaler(selectStatement);
                        if (sDayRemark == null)
                        {
                            sDayRemark = "";
                        }
                        // Newlines become '~' and the text is split on '~', so a '~' typed in the
                        // remark also starts a new line. An empty remark still produces one empty
                        // Line element.
                        sDayRemark = sDayRemark.Replace("\n", "~");
                        string[] sDayRemarkLines = sDayRemark.Split(new char[] { Convert.ToChar("~") });
                        for (int num24 = 0; num24 < sDayRemarkLines.Length; num24++)
                        {
                            elmDayRemark = document.CreateElement("DayRemark");
                            element.AppendChild(elmDayRemark);
                            node = document.CreateElement("Line");
                            text = document.CreateTextNode(sDayRemarkLines[num24]);
                            node.AppendChild(text);
                            elmDayRemark.AppendChild(node);
                        }
                    }
                    sBoardXml = document.OuterXml;
                }
                else
                {
                    // Month boards use their own per-day summary and then get the same
                    // unscheduled-items part below.
                    sBoardXml = this.xmlBoard_MonthSummary(iDeptId, bShowGrid, iGridLineHeight);
                }
                if (bOk)
                {
                    // Web-app mode reads unscheduled items from the in-memory list. Other modes
                    // fill the template at position 2 of the ActivityMgr text.
                    if (this._Token.eAppMode == AppMode.WebApp)
                    {
                        dsNotScheduled = this._InMemoryList.dvNotScheduled(this._Token.bHeadOffice, this._Token.iItemId, this._dtDate, iDeptId);
                    }
                    else
                    {
                        selectStatement = this._mdb.SQLQuery("ActivityMgr").Split(new char[] { '~' })[2];
                        selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                        selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                        // @dtNow is filled with yesterday's date from EZCommon.dt.Now().
                        selectStatement = selectStatement.Replace("@dtNow", EZCommon.dt.Now().AddDays(-1.0).ToString("yyyy-MM-dd"));
                        selectStatement = selectStatement.Replace("@iWalkInCustomer", a_iWalkInCustomer.ToString());
                        if (this._ePeriod == ePeriod_t.Day)
                        {
                            selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                            selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            selectStatement = selectStatement.Replace("@dtStart", this._dtStart.ToString("yyyy-MM-dd"));
                            selectStatement = selectStatement.Replace("@dtEnd", this._dtEnd.AddDays(1.0).ToString("yyyy-MM-dd"));
                        }
                        selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                        dsNotScheduled = this._mdb.ds(selectStatement);
                        // Rows that come back without a client name are completed from the client
                        // record under the parent item, filling the full name and the first phone
                        // into sTels.
                        for (int num25 = 0; num25 < dsNotScheduled.Tables[0].Rows.Count; num25++)
                        {
                            DataRow row = dsNotScheduled.Tables[0].Rows[num25];
                            if (row["sClientName"].ToString() == "")
                            {
                                int iClientId = Convert.ToInt32(row["iClientId"]);
                                CClientLight ClientLight = new CClientLight(this._Token.iParentItemId, new EZdb.CDBInterface(this._mdb));
                                ClientLight.iClientId = iClientId;
                                row["sClientName"] = ClientLight.sFullName;
                                row["sTels"] = ClientLight.sTel1;
                            }
                        }
                    }
                    // The closing root tag is cut from the board XML, the dataset's XML is
                    // appended, and the root is closed again. The unscheduled items thus sit
                    // inside the board's root as a nested element named after the dataset.
                    string sNotScheduledXml = dsNotScheduled.GetXml();
                    StringBuilder builder = new StringBuilder();
                    builder.Append(sBoardXml);
                    builder.Replace("</root>", "");
                    builder.Append(sNotScheduledXml);
                    builder.Append("</root>");
                    return builder.ToString();
                }
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActivitiesBoard.sXml", exception);
                sBoardXml = "";
            }
            return sBoardXml;
        }

        /// <summary>
        /// Builds header XML for the given period: date parts, department list and period-specific
        /// labels (slot and full-hour labels for Day, day cells with weekend, holiday and today
        /// marks for Week and Year), plus the day remark when the stored period is Day. Returns an
        /// empty string after logging on any failure.
        /// </summary>
        public string sXmlHeader(ePeriod_t ePeriod)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                // The first-day-of-week parameter defaults to 1 when it is missing or not a
                // number. It decides which weekend days are marked and is emitted for Month.
                int iFirstDayOfWeek = 1;
                try
                {
                    iFirstDayOfWeek = Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
                }
                catch
                {
                    iFirstDayOfWeek = 1;
                }
                XmlElement element = document.CreateElement("root");
                document.InsertBefore(newChild, document.DocumentElement);
                document.AppendChild(element);
                XmlElement node = document.CreateElement("ePeriod");
                XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iLang");
                text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iMonth");
                text = document.CreateTextNode(this._dtDate.Month.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iYear");
                text = document.CreateTextNode(this._dtDate.Year.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(this._dtDate.Day.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                // Top-level departments (parent -1) sorted by description are loaded once, and
                // later calls reuse them.
                if (this._dsDepartments == null)
                {
                    this._dsDepartments = this._mdb.ds("select iDeptId, sDesc from ExtrasDepartments where iParentDeptId = -1 ORDER BY sDesc");
                }
                XmlElement elmDepartment;
                if (ePeriod == ePeriod_t.Day)
                {
                    node = document.CreateElement("dtDate");
                    text = document.CreateTextNode(this._dtDate.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("WeekDay");
                    text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                else if (ePeriod == ePeriod_t.Week)
                {
                    node = document.CreateElement("dtStart");
                    text = document.CreateTextNode(this._dtStart.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("dtEnd");
                    // The header end date is written as the window end plus seven days.
                    text = document.CreateTextNode(this._dtEnd.AddDays(7.0).ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                string sHoliday = "";
                if (ePeriod == ePeriod_t.Day)
                {
                    // A holiday name for the day adds bHoliday and sHoliday. With no name, both
                    // elements are left out.
                    sHoliday = this._mdb.HolidayName(this._Token.bHeadOffice, this._Token.iParentItemId, this._dtDate);
                    if ((sHoliday != null) && (sHoliday.Length > 0))
                    {
                        node = document.CreateElement("bHoliday");
                        text = document.CreateTextNode("1");
                        node.AppendChild(text);
                        element.AppendChild(node);
                        node = document.CreateElement("sHoliday");
                        text = document.CreateTextNode(sHoliday);
                        node.AppendChild(text);
                        element.AppendChild(node);
                    }
                    for (int i = 0; i < this._dsDepartments.Tables[0].Rows.Count; i++)
                    {
                        elmDepartment = document.CreateElement("Department");
                        element.AppendChild(elmDepartment);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["iDeptId"].ToString());
                        node.AppendChild(text);
                        elmDepartment.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["sDesc"].ToString());
                        node.AppendChild(text);
                        elmDepartment.AppendChild(node);
                    }
                    // Slot labels use the same start, end and step as the board cells, so header
                    // columns line up with the grid from sXml.
                    DateTime dtSlot = this._dtStart;
                    while (dtSlot < this._dtEnd)
                    {
                        XmlElement elmHour = document.CreateElement("Hour");
                        element.AppendChild(elmHour);
                        node = document.CreateElement("iHour");
                        text = document.CreateTextNode(dtSlot.Hour.ToString());
                        node.AppendChild(text);
                        elmHour.AppendChild(node);
                        node = document.CreateElement("iMinutes");
                        text = document.CreateTextNode(dtSlot.Minute.ToString());
                        node.AppendChild(text);
                        elmHour.AppendChild(node);
                        dtSlot = dtSlot.AddMinutes((double) this._iActvInterval);
                    }
                    // One FullHour per whole hour in the window, whatever the slot interval. A
                    // 10:00 to 20:00 window gives 10 elements even with 15-minute slots. The start
                    // is always on the hour because it is parsed from "H:00".
                    for (DateTime dtHour = this._dtStart; dtHour < this._dtEnd; dtHour = dtHour.AddHours(1.0))
                    {
                        XmlElement elmFullHour = document.CreateElement("FullHour");
                        element.AppendChild(elmFullHour);
                        node = document.CreateElement("iHour");
                        text = document.CreateTextNode(dtHour.Hour.ToString());
                        node.AppendChild(text);
                        elmFullHour.AppendChild(node);
                    }
                }
                else if (ePeriod == ePeriod_t.Month)
                {
                    node = document.CreateElement("iFirstDayOfWeek");
                    text = document.CreateTextNode(iFirstDayOfWeek.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    for (int j = 0; j < this._dsDepartments.Tables[0].Rows.Count; j++)
                    {
                        elmDepartment = document.CreateElement("Department");
                        element.AppendChild(elmDepartment);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[j]["iDeptId"].ToString());
                        node.AppendChild(text);
                        elmDepartment.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[j]["sDesc"].ToString());
                        node.AppendChild(text);
                        elmDepartment.AppendChild(node);
                    }
                }
                else
                {
                    // Week and Year headers get one Day per date, with both ends included. Year
                    // writes the day of month padded to two digits, for example "05", and Week
                    // writes the short date.
                    for (DateTime dtDay = this._dtStart; dtDay <= this._dtEnd; dtDay = dtDay.AddDays(1.0))
                    {
                        XmlElement elmDay = document.CreateElement("Day");
                        element.AppendChild(elmDay);
                        node = document.CreateElement("D");
                        if (ePeriod == ePeriod_t.Year)
                        {
                            text = document.CreateTextNode((dtDay.Day.ToString().Length < 2) ? ("0" + dtDay.Day.ToString()) : dtDay.Day.ToString());
                        }
                        else
                        {
                            text = document.CreateTextNode(dtDay.ToShortDateString());
                        }
                        node.AppendChild(text);
                        elmDay.AppendChild(node);
                        node = document.CreateElement("WD");
                        text = document.CreateTextNode(CMisc.sDayOfWeek(Convert.ToInt32(dtDay.DayOfWeek), this._Token.eLang));
                        node.AppendChild(text);
                        elmDay.AppendChild(node);
                        // With setting 1, Thursday and Friday are marked. With setting 2, Friday
                        // and Saturday are marked. A marked day gets a second WD element holding
                        // "1" after its weekday name.
                        if (((iFirstDayOfWeek == 1) && ((dtDay.DayOfWeek == DayOfWeek.Thursday) || (dtDay.DayOfWeek == DayOfWeek.Friday))) || ((iFirstDayOfWeek == 2) && ((dtDay.DayOfWeek == DayOfWeek.Saturday) || (dtDay.DayOfWeek == DayOfWeek.Friday))))
                        {
                            node = document.CreateElement("WD");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            elmDay.AppendChild(node);
                        }
                        sHoliday = this._mdb.HolidayName(this._Token.bHeadOffice, this._Token.iParentItemId, dtDay);
                        if ((sHoliday != null) && (sHoliday.Length > 0))
                        {
                            node = document.CreateElement("bHoliday");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            elmDay.AppendChild(node);
                            node = document.CreateElement("sHoliday");
                            text = document.CreateTextNode(sHoliday);
                            node.AppendChild(text);
                            elmDay.AppendChild(node);
                        }
                        // Marks the current day by comparing short-date strings with the clock's
                        // date.
                        if (dtDay.ToShortDateString() == DateTime.Now.ToShortDateString())
                        {
                            node = document.CreateElement("bToday");
                            text = document.CreateTextNode("1");
                            node.AppendChild(text);
                            elmDay.AppendChild(node);
                        }
                        // The loop condition allows department rows only on the first day, so the
                        // list appears once, directly under the root.
                        for (int k = 0; (dtDay == this._dtStart) && (k < this._dsDepartments.Tables[0].Rows.Count); k++)
                        {
                            elmDepartment = document.CreateElement("Department");
                            element.AppendChild(elmDepartment);
                            node = document.CreateElement("iDeptId");
                            text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[k]["iDeptId"].ToString());
                            node.AppendChild(text);
                            elmDepartment.AppendChild(node);
                            node = document.CreateElement("sDesc");
                            text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[k]["sDesc"].ToString());
                            node.AppendChild(text);
                            elmDepartment.AppendChild(node);
                        }
                    }
                }
                // This test uses the stored period, not the argument, so the remark section
                // follows the board's period. The title joins the same lines with '\n', so it
                // equals the remark with any '~' turned into a newline.
                string sDayRemark = "";
                if (this._ePeriod == ePeriod_t.Day)
                {
                    string sql = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                    short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                    sql = sql.Replace("@iItemId", iItemId.ToString());
                    sql = sql.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                    sDayRemark = this._mdb.ExecuteScaler(sql);
                    if (sDayRemark == null)
                    {
                        sDayRemark = "";
                    }
                    node = document.CreateElement("iLen_sDayRemark");
                    text = document.CreateTextNode(sDayRemark.Length.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    string sDayRemarkTitle = "";
                    sDayRemark = sDayRemark.Replace("\n", "~");
                    string[] sDayRemarkLines = sDayRemark.Split(new char[] { Convert.ToChar("~") });
                    for (int m = 0; m < sDayRemarkLines.Length; m++)
                    {
                        XmlElement elmDayRemark = document.CreateElement("DayRemark");
                        element.AppendChild(elmDayRemark);
                        node = document.CreateElement("Line");
                        text = document.CreateTextNode(sDayRemarkLines[m]);
                        node.AppendChild(text);
                        elmDayRemark.AppendChild(node);
                        if (m > 0)
                        {
                            sDayRemarkTitle = sDayRemarkTitle + "\n";
                        }
                        sDayRemarkTitle = sDayRemarkTitle + sDayRemarkLines[m];
                    }
                    node = document.CreateElement("sDayRemark_Title");
                    text = document.CreateTextNode(sDayRemarkTitle);
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                return document.OuterXml;
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActvBoard.XmlHeader", exception);
            }
            return "";
        }

        /// <summary>
        /// Vertical-layout header: the same date parts and Day labels as sXmlHeader, plus one
        /// Activities element per board row. If the row list is null it first builds the empty grid
        /// with the stored period. The day remark is added when the stored period is Day.
        /// </summary>
        public string sXmlHeaderVertical(ePeriod_t ePeriod, short iDeptId)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
                try
                {
                    Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
                }
                catch
                {
                }
                XmlElement element = document.CreateElement("root");
                document.InsertBefore(newChild, document.DocumentElement);
                document.AppendChild(element);
                XmlElement node = document.CreateElement("ePeriod");
                XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iLang");
                text = document.CreateTextNode(((int) this._Token.eLang).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iMonth");
                text = document.CreateTextNode(this._dtDate.Month.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iYear");
                text = document.CreateTextNode(this._dtDate.Year.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(this._dtDate.Day.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                if (this._dsDepartments == null)
                {
                    this._dsDepartments = this._mdb.ds("select iDeptId, sDesc from ExtrasDepartments where iParentDeptId = -1 ORDER BY sDesc");
                }
                XmlElement element2;
                if (ePeriod == ePeriod_t.Day)
                {
                    node = document.CreateElement("dtDate");
                    text = document.CreateTextNode(this._dtDate.ToShortDateString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("WeekDay");
                    text = document.CreateTextNode(((int) this._dtDate.DayOfWeek).ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    node = document.CreateElement("iActvInterval");
                    text = document.CreateTextNode(this._iActvInterval.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                if (ePeriod == ePeriod_t.Day)
                {
                    for (int i = 0; i < this._dsDepartments.Tables[0].Rows.Count; i++)
                    {
                        element2 = document.CreateElement("Department");
                        element.AppendChild(element2);
                        node = document.CreateElement("iDeptId");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["iDeptId"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                        node = document.CreateElement("sDesc");
                        text = document.CreateTextNode(this._dsDepartments.Tables[0].Rows[i]["sDesc"].ToString());
                        node.AppendChild(text);
                        element2.AppendChild(node);
                    }
                }
                // Builds rows only when none exist, so after a date or department change the rows
                // stay as they were until Clear_AfterDeptChanged or an sXml call rebuilds them.
                if (this._lstBoardActivities == null)
                {
                    this.FillDataStruct_Empty(iDeptId, this._ePeriod);
                }
                for (int j = 0; j < this._lstBoardActivities.Count; j++)
                {
                    CActvBoardLineHeader header = (CActvBoardLineHeader) this._lstBoardActivities[j];
                    element2 = document.CreateElement("Activities");
                    element.AppendChild(element2);
                    node = document.CreateElement("iItemId");
                    text = document.CreateTextNode(header.iItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iActivityItemId");
                    text = document.CreateTextNode(header.iItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iActivityId");
                    text = document.CreateTextNode(header.iActivityId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("sDesc");
                    text = document.CreateTextNode(header.sDesc.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iQty");
                    text = document.CreateTextNode(header.iQty.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iRowDisplay");
                    text = document.CreateTextNode(header.iRowDisplay.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iSubItemId");
                    text = document.CreateTextNode(header.iSubItemId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("iRoomId");
                    text = document.CreateTextNode(header.iRoomId.ToString());
                    node.AppendChild(text);
                    element2.AppendChild(node);
                    node = document.CreateElement("bIsEven");
                    text = document.CreateTextNode(header.bIsEven ? "1" : "0");
                    node.AppendChild(text);
                    element2.AppendChild(node);
                }
                string sDayRemark = "";
                if (this._ePeriod == ePeriod_t.Day)
                {
                    string sql = "select sRemark from tblRemarks where iItemId = @iItemId and iRefType = " + 5.ToString() + " and iRefId = @idt";
                    short iItemId = this._Token.bHeadOffice ? this._Token.iParentItemId : this._Token.iItemId;
                    sql = sql.Replace("@iItemId", iItemId.ToString());
                    sql = sql.Replace("@idt", EZMisc.CMisc.ToInt32(this._dtDate).ToString());
                    sDayRemark = this._mdb.ExecuteScaler(sql);
                    if (sDayRemark == null)
                    {
                        sDayRemark = "";
                    }
                    node = document.CreateElement("iLen_sDayRemark");
                    text = document.CreateTextNode(sDayRemark.Length.ToString());
                    node.AppendChild(text);
                    element.AppendChild(node);
                    string sDayRemarkTitle = "";
                    sDayRemark = sDayRemark.Replace("\n", "~");
                    string[] sDayRemarkLines = sDayRemark.Split(new char[] { Convert.ToChar("~") });
                    for (int k = 0; k < sDayRemarkLines.Length; k++)
                    {
                        XmlElement elmDayRemark = document.CreateElement("DayRemark");
                        element.AppendChild(elmDayRemark);
                        node = document.CreateElement("Line");
                        text = document.CreateTextNode(sDayRemarkLines[k]);
                        node.AppendChild(text);
                        elmDayRemark.AppendChild(node);
                        if (k > 0)
                        {
                            sDayRemarkTitle = sDayRemarkTitle + "\n";
                        }
                        sDayRemarkTitle = sDayRemarkTitle + sDayRemarkLines[k];
                    }
                    node = document.CreateElement("sDayRemark_Title");
                    text = document.CreateTextNode(sDayRemarkTitle);
                    node.AppendChild(text);
                    element.AppendChild(node);
                }
                return document.OuterXml;
            }
            catch (Exception exception)
            {
                CLogger.LogErr("CActvBoard.XmlHeader", exception);
            }
            return "";
        }

        /// <summary>
        /// Month summary: for each day of the month, counts distinct orders and adds up their
        /// quantities from three queries. The first two share one set of counters. The third splits
        /// line type 1 into the _Q counters and everything else into the _WL counters. The result
        /// is written as Week elements, with padding days from before the month and a bIsEven flag
        /// that alternates per week.
        /// </summary>
        public string xmlBoard_MonthSummary(short iDeptId, bool bShowGrid, int iGridLineHeight)
        {
            CDateTime time = new CDateTime();
            time.SetDate(this._dtDate);
            time.SetFirstDayOfMonth();
            DateTime dtFirst = time.dtDate;
            // The upper bound is the first of the next month, used as the end of each query's date
            // range.
            DateTime dtNextMonth = time.dtDate.AddMonths(1);
            string selectStatement = this._mdb.SQLQuery("ActivityMgr");
            string[] sSQLQueries = selectStatement.Split(new char[] { Convert.ToChar("~") });
            selectStatement = sSQLQueries[0x10];
            selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
            short iItemId = this._Token.iItemId;
            selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
            selectStatement = selectStatement.Replace("@dtStart", dtFirst.ToString("yyyy-MM-dd"));
            selectStatement = selectStatement.Replace("@dtEnd", dtNextMonth.AddDays(0.0).ToString("yyyy-MM-dd"));
            selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
            DataView defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
            // Number of days in the month, for example 30 for a 30-day month. It sizes every
            // per-day array.
            TimeSpan span = dtFirst.AddMonths(1) - dtFirst.AddMonths(0);
            int iDaysInMonth = span.Days;
            bool bIsEven = true;
            int iFirstDayOfWeek = 1;
            try
            {
                iFirstDayOfWeek = Convert.ToInt32(this._mdb.GetParam(this._Token.iParentItemId, "FirstDayOfWeek"));
            }
            catch
            {
                iFirstDayOfWeek = 1;
            }
            // CDateTime moves to a week-start date according to the parameter, and dtFirst takes
            // that date. The loop further down turns the days between it and the first of the
            // month into padding.
            if (iFirstDayOfWeek == 1)
            {
                time.SetSunday();
            }
            else
            {
                time.SetMonday();
            }
            dtFirst = time.dtDate;
            // Nine arrays indexed by day of month minus one. The key lists record "item;order"
            // strings, so an order is counted once per day in each group.
            Array arrOrdersCount = Array.CreateInstance(typeof(int), iDaysInMonth);
            Array arrOrderKeys = Array.CreateInstance(typeof(ArrayList), iDaysInMonth);
            Array arrPersons = Array.CreateInstance(typeof(int), iDaysInMonth);
            Array arrOrdersCount_WL = Array.CreateInstance(typeof(int), iDaysInMonth);
            Array arrOrderKeys_WL = Array.CreateInstance(typeof(ArrayList), iDaysInMonth);
            Array arrPersons_WL = Array.CreateInstance(typeof(int), iDaysInMonth);
            Array arrOrdersCount_Q = Array.CreateInstance(typeof(int), iDaysInMonth);
            Array arrOrderKeys_Q = Array.CreateInstance(typeof(ArrayList), iDaysInMonth);
            Array arrPersons_Q = Array.CreateInstance(typeof(int), iDaysInMonth);
            for (int i = 0; i < arrOrdersCount.Length; i++)
            {
                arrOrdersCount.SetValue(0, i);
                arrPersons.SetValue(0, i);
                arrOrderKeys.SetValue(new ArrayList(), i);
                arrOrderKeys_Q.SetValue(new ArrayList(), i);
                arrOrderKeys_WL.SetValue(new ArrayList(), i);
            }
            // Rows are taken in start order. Within one day, only the first row of each order adds
            // to the count and to the persons.
            defaultView.Sort = "dtStart";
            for (int j = 0; j < defaultView.Count; j++)
            {
                DataRowView drv = defaultView[j];
                int iOrderItemId = Convert.ToInt32(drv["iItemId"]);
                int iOrderId = Convert.ToInt32(drv["iOrderId"]);
                int iQty = Convert.ToInt32(drv["iQty"]);
                DateTime dtStart = Convert.ToDateTime(drv["dtStart"]);
                dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                // Day of month minus one is the array index: the 5th maps to 4. The count is
                // incremented only when the order's key is new for that day.
                int iDayIndex = dtStart.Day - 1;
                ArrayList lstOrderKeys = (ArrayList) arrOrderKeys.GetValue(iDayIndex);
                if (lstOrderKeys.IndexOf(iOrderItemId.ToString() + ";" + iOrderId.ToString()) == -1)
                {
                    lstOrderKeys.Add(iOrderItemId.ToString() + ";" + iOrderId.ToString());
                    arrOrdersCount.SetValue(Convert.ToInt32(arrOrdersCount.GetValue(iDayIndex)) + 1, iDayIndex);
                    arrPersons.SetValue(Convert.ToInt32(arrPersons.GetValue(iDayIndex)) + iQty, iDayIndex);
                }
            }
            // The second query adds to the same counters and key lists, so an order that also
            // appeared in the first query is not counted twice on the same day. Errors here are
            // swallowed and the counts from the first query stay.
            try
            {
                selectStatement = sSQLQueries[0x11];
                selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                iItemId = this._Token.iItemId;
                selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                selectStatement = selectStatement.Replace("@dtStart", dtNextMonth.AddMonths(-1).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@dtEnd", dtNextMonth.AddDays(0.0).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                // Sorting by quantity, largest first, means the row of an order with the largest
                // quantity is the one whose quantity is added.
                defaultView.Sort = "iQty desc";
                for (int k = 0; k < defaultView.Count; k++)
                {
                    DataRowView drv = defaultView[k];
                    int iOrderItemId = Convert.ToInt32(drv["iItemId"]);
                    int iOrderId = Convert.ToInt32(drv["iOrderId"]);
                    int iQty = Convert.ToInt32(drv["iQty"]);
                    DateTime dtStart = Convert.ToDateTime(drv["dtStart"]);
                    dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                    int iDayIndex = dtStart.Day - 1;
                    ArrayList lstOrderKeys = (ArrayList) arrOrderKeys.GetValue(iDayIndex);
                    if (lstOrderKeys.IndexOf(iOrderItemId.ToString() + ";" + iOrderId.ToString()) == -1)
                    {
                        lstOrderKeys.Add(iOrderItemId.ToString() + ";" + iOrderId.ToString());
                        arrOrdersCount.SetValue(Convert.ToInt32(arrOrdersCount.GetValue(iDayIndex)) + 1, iDayIndex);
                        arrPersons.SetValue(Convert.ToInt32(arrPersons.GetValue(iDayIndex)) + iQty, iDayIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
            // The third query fills separate counters: rows with line type 1 go to the _Q arrays
            // and all other rows to the _WL arrays, each with its own keys per day. Errors are
            // swallowed as before.
            try
            {
                selectStatement = sSQLQueries[0x12];
                selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOffice ? "1" : "0");
                iItemId = this._Token.iItemId;
                selectStatement = selectStatement.Replace("@iItemId", iItemId.ToString());
                selectStatement = selectStatement.Replace("@dtStart", dtNextMonth.AddMonths(-1).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@dtEnd", dtNextMonth.AddDays(0.0).ToString("yyyy-MM-dd"));
                selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                defaultView = this._mdb.ds(selectStatement).Tables[0].DefaultView;
                defaultView.Sort = "iQty desc";
                for (int m = 0; m < defaultView.Count; m++)
                {
                    DataRowView drv = defaultView[m];
                    short iLineType = Convert.ToInt16(drv["iLineType"]);
                    int iOrderItemId = Convert.ToInt32(drv["iItemId"]);
                    int iOrderId = Convert.ToInt32(drv["iOrderId"]);
                    int iQty = Convert.ToInt32(drv["iQty"]);
                    DateTime dtStart = Convert.ToDateTime(drv["dtStart"]);
                    dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                    int iDayIndex = dtStart.Day - 1;
                    if (iLineType == 1)
                    {
                        ArrayList lstOrderKeys = (ArrayList) arrOrderKeys_Q.GetValue(iDayIndex);
                        if (lstOrderKeys.IndexOf(iOrderItemId.ToString() + ";" + iOrderId.ToString()) == -1)
                        {
                            lstOrderKeys.Add(iOrderItemId.ToString() + ";" + iOrderId.ToString());
                            arrOrdersCount_Q.SetValue(Convert.ToInt32(arrOrdersCount_Q.GetValue(iDayIndex)) + 1, iDayIndex);
                            arrPersons_Q.SetValue(Convert.ToInt32(arrPersons_Q.GetValue(iDayIndex)) + iQty, iDayIndex);
                        }
                    }
                    else
                    {
                        ArrayList lstOrderKeys = (ArrayList) arrOrderKeys_WL.GetValue(iDayIndex);
                        if (lstOrderKeys.IndexOf(iOrderItemId.ToString() + ";" + iOrderId.ToString()) == -1)
                        {
                            lstOrderKeys.Add(iOrderItemId.ToString() + ";" + iOrderId.ToString());
                            arrOrdersCount_WL.SetValue(Convert.ToInt32(arrOrdersCount_WL.GetValue(iDayIndex)) + 1, iDayIndex);
                            arrPersons_WL.SetValue(Convert.ToInt32(arrPersons_WL.GetValue(iDayIndex)) + iQty, iDayIndex);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            XmlDocument document = new XmlDocument();
            XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement element = document.CreateElement("root");
            document.InsertBefore(newChild, document.DocumentElement);
            document.AppendChild(element);
            XmlElement node = document.CreateElement("ePeriod");
            XmlText text = document.CreateTextNode(Convert.ToInt32(ePeriod_t.Month).ToString());
            node.AppendChild(text);
            element.AppendChild(node);
            // The first Week element receives the padding days. Each padding day gets bThisMonth 0
            // and raises iDaysCount, and dtFirst moves forward with dtDay, so after the loop it is
            // the first of the month.
            XmlElement elmWeek = document.CreateElement("Week");
            element.AppendChild(elmWeek);
            int iDaysCount = 0;
            DateTime dtDay = dtFirst;
            while (dtDay.AddMonths(1).Month != dtNextMonth.Month)
            {
                XmlElement elmDay = document.CreateElement("Day");
                elmWeek.AppendChild(elmDay);
                node = document.CreateElement("dtDate");
                text = document.CreateTextNode(dtDay.ToShortDateString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("bThisMonth");
                text = document.CreateTextNode("0");
                node.AppendChild(text);
                elmDay.AppendChild(node);
                iDaysCount++;
                dtFirst = dtFirst.AddDays(1.0);
                dtDay = dtDay.AddDays(1.0);
            }
            // One Day per day of the month. iDaysCount includes the padding, so a new Week starts
            // whenever the running total is a multiple of 7. With 3 padding days, days 1 to 4
            // complete the first week and day 5 opens the second. bIsEven alternates at each new
            // week.
            for (int n = 0; n < arrOrdersCount.Length; n++)
            {
                int iDayInWeek;
                if (iDaysCount > 0)
                {
                    Math.DivRem(iDaysCount, 7, out iDayInWeek);
                    if (iDayInWeek == 0)
                    {
                        elmWeek = document.CreateElement("Week");
                        element.AppendChild(elmWeek);
                        bIsEven = !bIsEven;
                    }
                }
                XmlElement elmDay = document.CreateElement("Day");
                elmWeek.AppendChild(elmDay);
                node = document.CreateElement("dtDate");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).ToShortDateString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("bIsEven");
                text = document.CreateTextNode(bIsEven ? "1" : "0");
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iDay");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).Day.ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("wd");
                text = document.CreateTextNode(dtFirst.AddDays((double) n).DayOfWeek.ToString());
                node.AppendChild(text);
                element.AppendChild(node);
                node = document.CreateElement("bThisMonth");
                text = document.CreateTextNode("1");
                node.AppendChild(text);
                elmDay.AppendChild(node);
                // Order counts and persons for the day come from the arrays at the same index, and
                // the _Q and _WL figures follow after them.
                node = document.CreateElement("iOrdersCount");
                text = document.CreateTextNode(arrOrdersCount.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iPersons");
                text = document.CreateTextNode(arrPersons.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("bIsToday");
                text = document.CreateTextNode((dtFirst.AddDays((double) n).ToShortDateString() == DateTime.Now.ToShortDateString()) ? "1" : "0");
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iOrdersCount_Q");
                text = document.CreateTextNode(arrOrdersCount_Q.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iPersons_Q");
                text = document.CreateTextNode(arrPersons_Q.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iOrdersCount_WL");
                text = document.CreateTextNode(arrOrdersCount_WL.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                node = document.CreateElement("iPersons_WL");
                text = document.CreateTextNode(arrPersons_WL.GetValue(n).ToString());
                node.AppendChild(text);
                elmDay.AppendChild(node);
                iDaysCount++;
            }
            return document.OuterXml;
        }

        /// <summary>
        /// Returns the activity rows the grid is built from. Head office loads them by SQL once and
        /// reuses them. Other users rebuild them from Cash on every call: active activity types
        /// with a positive quantity, plus one row per room-linked activity booked on the selected
        /// date.
        /// </summary>
        private DataSet Get_dsActivitiesList(short iDeptId)
        {
            if (this._Token.bHeadOffice)
            {
                if (this._dsActivitiesList == null)
                {
                    string selectStatement;
                    string sSQLActivitiesTypes = "select iItemId, 0 as iSubItemId, 0 as iRoomId, iActivityId, sDesc, iQty, iSort, iDeptId, 0 as iType";
                    // The first half of the UNION selects active activity types with a positive
                    // quantity. A @iDeptId of -1 means every department, and a non-head-office
                    // filter limits rows to the item or its parent. It is joined to the template
                    // at position 11 with the same placeholders.
                    sSQLActivitiesTypes = (sSQLActivitiesTypes + " from ActivitiesTypes where iQty > 0" + " and ((@iDeptId = -1) OR (@iDeptId > -1 and iDeptId = @iDeptId))") + " and (@bHeadOffice = 1 OR (@bHeadOffice = 0 and (iItemId = @iItemId or iItemId = @iParentItemId)))" + " and bActive = 1";
                    selectStatement = this._mdb.SQLQuery("ActivityMgr");
                    selectStatement = selectStatement.Split(new char[] { '~' })[11];
                    selectStatement = sSQLActivitiesTypes + " UNION " + selectStatement;
                    // The @bHeadOffice placeholder is filled from the head-office-station flag,
                    // not from bHeadOffice.
                    selectStatement = selectStatement.Replace("@bHeadOffice", this._Token.bHeadOfficeStation ? "1" : "0");
                    selectStatement = selectStatement.Replace("@iItemId", this._Token.iItemId.ToString());
                    selectStatement = selectStatement.Replace("@dtStart", this._dtDate.ToString("yyyy-MM-dd"));
                    selectStatement = selectStatement.Replace("@dtEnd", this._dtDate.AddDays(1.0).ToString("yyyy-MM-dd"));
                    selectStatement = selectStatement.Replace("@iDeptId", iDeptId.ToString());
                    selectStatement = selectStatement.Replace("@iParentItemId", this._Token.iParentItemId.ToString());
                    this._dsActivitiesList = this._mdb.ds(selectStatement);
                }
                return this._dsActivitiesList;
            }
            if (!this._Token.bHeadOffice)
            {
                System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivitiesTypes> source = this._Token.Cash.ActivitiesTypes.Get(this._Token.iItemId);
                // A positive department id keeps only types of that department. Otherwise all
                // types are kept, and in both cases only active types with a positive quantity.
                if (iDeptId > 0)
                {
                    source = source.Where<EZCommon.Cash_Interface.bxActivitiesTypes>(item => ((item.iDeptId == iDeptId) && (item.iQty > 0)) && item.bActive).ToList<EZCommon.Cash_Interface.bxActivitiesTypes>();
                }
                else
                {
                    source = source.Where<EZCommon.Cash_Interface.bxActivitiesTypes>(item => ((item.iQty > 0) && item.bActive)).ToList<EZCommon.Cash_Interface.bxActivitiesTypes>();
                }
                // The table carries the columns FillDataStruct_Empty reads, with iSubItemId and
                // iRoomId set to 0 for ordinary activity types.
                this._dsActivitiesList = new DataSet();
                DataTable table = new DataTable();
                table.Columns.Add("iItemId", typeof(short));
                table.Columns.Add("iSubItemId", typeof(int));
                table.Columns.Add("iRoomId", typeof(short));
                table.Columns.Add("iActivityId", typeof(short));
                table.Columns.Add("sDesc", typeof(string));
                table.Columns.Add("iQty", typeof(short));
                table.Columns.Add("iSort", typeof(short));
                table.Columns.Add("iDeptId", typeof(short));
                table.Columns.Add("iType", typeof(short));
                this._dsActivitiesList.Tables.Add(table);
                using (System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivitiesTypes>.Enumerator enumerator = source.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EZCommon.Cash_Interface.bxActivitiesTypes current = enumerator.Current;
                        DataRow row = table.NewRow();
                        row["iItemId"] = current.iItemId;
                        row["iSubItemId"] = 0;
                        row["iRoomId"] = 0;
                        row["iActivityId"] = current.iActivityId;
                        row["sDesc"] = current.sDesc;
                        row["iQty"] = current.iQty;
                        row["iSort"] = current.iSort;
                        row["iDeptId"] = current.iDeptId;
                        row["iType"] = current.iType;
                        this._dsActivitiesList.Tables[0].Rows.Add(row);
                    }
                }
                // Activities with status 1 and activity id -1 on the selected date become extra
                // rows, resolved through adds line, reservation line, sub-item and room name. Each
                // gets the description "sub-item name - room name" (the room part only when a room
                // is set), a quantity of at least 1, and sort value 0x3e7 (999), which orders them
                // after lower-sorted types of the same item.
                using (System.Collections.Generic.List<EZCommon.Cash_Interface.bxActivities>.Enumerator enumerator2 = this._Token.Cash.Activities.Get(this._Token.iItemId, this._dtDate).Where<EZCommon.Cash_Interface.bxActivities>(item => (item.iStatus == 1L) && (item.iActivityId == -1)).ToList<EZCommon.Cash_Interface.bxActivities>().GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        EZCommon.Cash_Interface.bxActivities current2 = enumerator2.Current;
                        if (current2.iActivityId == -1)
                        {
                            EZCommon.Cash_Interface.bxAdds add = this._Token.Cash.Adds.Get(this._Token.iItemId, current2.iAddsLineId);
                            EZCommon.Cash_Interface.bxReservations reservations = this._Token.Cash.ResLines.Get(this._Token.iItemId, add.iReservationLineId);
                            EZCommon.Cash_Interface.bxSubItems subItems = this._Token.Cash.SubItems.Get(this._Token.iItemId, reservations.iSubItemId);
                            EZCommon.Cash_Interface.bxtblSIRoomsNames names = this._Token.Cash.tblSIRoomsNames.Get(this._Token.iItemId, reservations.iRoomId);
                            DataRow row2 = table.NewRow();
                            row2["iItemId"] = reservations.iItemId;
                            row2["iSubItemId"] = reservations.iSubItemId;
                            row2["iRoomId"] = reservations.iRoomId;
                            row2["iActivityId"] = current2.iActivityId;
                            row2["sDesc"] = subItems.sName + ((reservations.iRoomId > 0) ? (" - " + names.sRoomName) : "");
                            row2["iQty"] = (current2.iQty != 0) ? current2.iQty : 1;
                            row2["iSort"] = 0x3e7;
                            row2["iDeptId"] = 0;
                            row2["iType"] = 0;
                            this._dsActivitiesList.Tables[0].Rows.Add(row2);
                        }
                    }
                }
            }
            return this._dsActivitiesList;
        }
    }
}
