/*
 * Builds a day-by-day forecast table for one item over a half-open date range and renders it as an
 * XML string for display. Fill first creates one CRptForcastLine per day in the shared _lst
 * dictionary, keyed by date. It then fills those lines in turn from room reservations, a
 * statistics load, activity departments, dining-room meal counts and day remarks, and several of
 * these steps index _lst directly, so the blank lines must exist first. sXml only reads what Fill
 * left behind, emitting a Day element per line and then one Line element per measure, each with a
 * label Col and one Col per day. Failures inside Fill are caught and reported as a false return
 * rather than thrown.
 */
using EZCommon;
using EZMisc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Holds the state of one forecast: the date lines, the meal column names and the department
    /// column ids gathered by Fill and read back by sXml. An instance serves one Fill call followed
    /// by sXml, since _lst is never cleared between calls.
    /// </summary>
    class CRptForcast
    {
        /// <summary>
        /// Session context that supplies the language, text direction, translation dictionary, item
        /// settings and the per-item cache used when naming departments.
        /// </summary>
        private CInfoToken _Token;
        /// <summary>
        /// Database access for the room count, the stored SQL text, order person counts and
        /// datasets; it is also passed, wrapped in CDBInterface, to the statistics, dining-room and
        /// remark helpers.
        /// </summary>
        private EZdb.CMdb _mdb;

        /// <summary>
        /// Item whose rooms, guests, meals, activities and remarks are reported; Fill sets it and
        /// every Fill_ step and sXml reuse it.
        /// </summary>
        private Int16 _iItemId;
        /// <summary>
        /// First reported day; together with _dtEnd it gives (_dtEnd - _dtStart).Days lines, which
        /// is also the day count shown in the report title.
        /// </summary>
        private DateTime _dtStart;
        private DateTime _dtEnd;

        // date's rooms
        private Dictionary<DateTime, CRptForcastLine> _lst = new Dictionary<DateTime, CRptForcastLine>();
        // list of meals
        private List<string> _lstMealsType = new List<string>();
        // list of depts
        private List<Int16> _lstDeptType = new List<short>();
        /// <summary>
        /// Only stores the context and the database; nothing is read until Fill runs.
        /// </summary>
        public CRptForcast(CInfoToken a_Token, EZdb.CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>
        /// date-date include imidiate
        /// </summary>
        /// <param name="a_iItemId"></param>
        /// <param name="a_dtStart"></param>
        /// <param name="a_dtEnd"></param>
        /// <returns></returns>
        public bool Fill(Int16 a_iItemId, DateTime a_dtStart, DateTime a_dtEnd)
        {
            // Loads the whole forecast and returns false if any step threw. The range is
            // half-open: with _dtStart on day 1 and _dtEnd on day 8 there are seven lines, for
            // days 1 to 7, and every later step works over those same seven dates.
            _iItemId = a_iItemId;
            _dtStart = a_dtStart;
            _dtEnd = a_dtEnd;

            // bRet gates each following step, so once a step returns false the remaining guarded
            // steps are skipped; the statistics load below is not guarded and still runs.
            bool bRet = true;

            // Any exception here, including one from the unguarded statistics load or from a
            // duplicate date key, ends Fill with false; lines already filled stay in _lst.
            try
            {
                #region blank
                CRptForcastLine rd;
                // count for blank!!
                Int16 iRoomsQty = _mdb.RoomQty(_iItemId);
                // Creates the blank lines, one per day from _dtStart up to but not including
                // _dtEnd; later steps index _lst by these exact DateTime values, so a date outside
                // the range is not found.
                for (DateTime dtLop = _dtStart; dtLop < _dtEnd; dtLop = dtLop.AddDays(1))
                {
                    rd = new CRptForcastLine();
                    rd.dtDate = dtLop;
                    // Every day starts with the same total room count of the item, which the
                    // occupancy row in sXml divides by.
                    rd.iQtyRooms = iRoomsQty;
                    // Add throws on an existing key, so calling Fill a second time on the same
                    // instance fails here and returns false.
                    _lst.Add(rd.dtDate, rd);
                }
                #endregion

                #region mazeva rooms:
                if (bRet)
                {
                    // Rooms run first; they fill occupancy, check-ins, check-outs, stays, day-uses
                    // and the per-room guest counters.
                    bRet = Fill_Rooms();
                }
                #endregion

                #region stats for guests and
                // stat guests in rooms
                EZBrain.CStat2 Stat2 = new EZBrain.CStat2(new EZdb.CDBInterface(_mdb), _Token.eLang);
                // Loads statistics lines for the item over the same range from the database; the
                // single lstDataAsIs list read from it afterwards is handed to both
                // Fill_Activities and Fill_Guests.
                Stat2.FillStatLines(
                    EZBrain.eFillSource_t.eDB,
                    _iItemId,
                    0,
                    _dtStart,
                    _dtEnd,
                    EZCommon.cStat2_ReportType_e.None
                    , false
                    , true // for forcast
                    );
                List<EZBrain.CStatLine> lstDataAsIs = Stat2.lstDataAsIs;
                #endregion

                #region mazeva activities
                if (bRet)
                {
                    // Activities build the department columns and per-day quantities from the
                    // statistics lines whose iExtraId is positive.
                    bRet = Fill_Activities(lstDataAsIs);
                }
                #endregion

                #region mazeva guests:
                if (bRet)
                {
                    // Guests add per-order person counts from the stay lines, counting each order
                    // once.
                    bRet = Fill_Guests(lstDataAsIs);
                }
                #endregion

                #region mazeva meals
                if (bRet)
                {
                    // Meals fill the meal column names and per-day meal counts; sXml only touches
                    // a day's meal cells when at least one meal header was found.
                    bRet = Fill_Meals();
                }
                #endregion

                #region day remark
                if (bRet)
                {
                    // Remarks run last and only set sRemark on days that have one.
                    bRet = Fill_DayRemark();
                }
                #endregion

            }
            catch
            {
                // The exception itself is dropped; callers see only false.
                bRet =  false;
            }
            return bRet;
        }
        /// <summary>
        /// mazeva guests
        /// </summary>
        /// <param name="lstDataAsIs"></param>
        /// <returns></returns>
        private bool Fill_Guests(List<EZBrain.CStatLine> lstDataAsIs)
        {
            // orders
            Dictionary<string, int> dicOrders = new Dictionary<string, int>();
            // Counts the guests of each stay order once, on the date of the first stay line seen
            // for it. The key joins item and order id, so item 3 with order 120 gives "3~120", and
            // any later line with the same key is ignored. Person counts come from
            // GetOrderPersons, whose first value is added as adults and second as children.
            try
            {
                foreach (EZBrain.CStatLine rd in lstDataAsIs)
                {
                    // Only lines in stay reservation mode are counted; lines in any other mode are
                    // ignored.
                    if (rd.iResMode == (short)(eResMode_t.Stay))
                    {
                        string sKey = string.Format("{0}~{1}", rd.iItemId, rd.iOrderId);
                        if (!dicOrders.ContainsKey(sKey))
                        {

                            dicOrders.Add(sKey, 1);
                            // The order is looked up only for the first line with its key, so one
                            // database call is made per order.
                            var t = _mdb.GetOrderPersons(rd.iItemId, rd.iOrderId, 0);

                            // The line is found by the statistics line's dtStart; a date missing
                            // from _lst throws, and the catch turns that into false for the whole
                            // step.
                            var r = _lst[rd.dtStart];
                            r.iGuestAdults += t.Item1;
                            r.iGuestChilds += t.Item2;

                            // A checked-in order adds all its persons to the check-in and on-site
                            // counters, a checked-out order to the check-out and off-site
                            // counters, and any other status only to expected.
                            if (rd.iRoomStatus == (short)(EZCommon.eRoomReceptionStatus_t.CHECKIN))
                            {
                                r.iGuest_CheckIn += t.Item1 + t.Item2;
                            }
                            if (rd.iRoomStatus == (short)(EZCommon.eRoomReceptionStatus_t.CHECKOUT))
                            {
                                r.iGuest_CheckOut += t.Item1 + t.Item2;
                            }

                            // The switch makes the on-site, off-site and expected split that the
                            // today-only rows of sXml read as their order-side numbers.
                            switch ((EZCommon.eRoomReceptionStatus_t)rd.iRoomStatus)
                            {
                                case EZCommon.eRoomReceptionStatus_t.CHECKIN:
                                    r.iOther_InSite += t.Item1 + t.Item2;
                                    break;
                                case EZCommon.eRoomReceptionStatus_t.CHECKOUT:
                                    r.iOther_OffSite += t.Item1 + t.Item2;
                                    break;
                                default:
                                    r.iOther_Expected += t.Item1 + t.Item2;
                                    break;
                            }
                        }
                    }
                }


                // True means every line was processed; the false below is reached only after a
                // swallowed exception, and nothing already added to the lines is undone.
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Adds room reservations to the daily lines in two passes. The first pass reads
        /// reservations overlapping the range and spreads each over its occupied days, counting
        /// check-ins, stays, check-outs and day-uses. The second pass reads reservations whose last
        /// night was the day before the range, so that their check-out lands on the first reported
        /// day. Both passes run the same stored query text with different dates.
        /// </summary>
        private bool Fill_Rooms()
        {
            bool bRet = true;
            try
            {


                CRptForcastLine rd;
                #region query retreive mazeva rooms:


                // The query is the fourteenth '~'-separated segment of the stored "Misc" SQL text,
                // and its placeholders are filled by plain text replacement.
                string s = _mdb.SQLQuery("Misc");
                string[] qs = s.Split(char.Parse("~"));
                s = qs[13];
                // @bHeadOffice becomes 1 or 0 from the item's settings, and dates are written as
                // yyyy-MM-dd.
                s = s.Replace("@bHeadOffice", _Token.GetItem(_iItemId).bHeadOffice ? "1" : "0");
                s = s.Replace("@iItemId", _iItemId.ToString());
                // @dtStart is the first reported day, and @dtEnd below is set to the last reported
                // day, _dtEnd minus one, since _dtEnd itself is not shown.
                s = s.Replace("@dtStart", _dtStart.ToString("yyyy-MM-dd"));
                
                // the action here;
                s = s.Replace("@dtEnd", _dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                // Replacing this condition with 1=1 lets rows whose dtEnd is before their dtStart
                // through; the loop below counts those as day-use.
                s = s.Replace("R.dtEnd >= R.dtStart", "1=1");
                #endregion
                #region trave the data
                // Only the first table of the result is read, through its default view so that a
                // row filter can drop rows with an iOrderId of zero or less.
                DataView dv = _mdb.ds(s).Tables[0].DefaultView;

                // only real rooms:!!!!!
                dv.RowFilter = "iOrderId > 0";

                foreach (DataRowView dr in dv)
                {
                    // Each row supplies iQty rooms and the adults, children and infants on them;
                    // the guest-status counters later use adults plus children only.
                    Int32 iQty = Convert.ToInt32(dr["iQty"]);
                    Int32 iA = Convert.ToInt32(dr["iAdults"]);
                    Int32 iC = Convert.ToInt32(dr["iChilds"]);
                    Int32 iI = Convert.ToInt32(dr["iInfants"]);
                    // The reception status decides which of the on-site, off-site or expected
                    // counters receives the row's adults and children.
                    eRoomReceptionStatus_t eRS = (eRoomReceptionStatus_t)Convert.ToInt32(dr["iRoomStatus"]);

                    // Both dates go through a short-date string and back to drop the time of day,
                    // so they compare with the report dates by day alone.
                    DateTime dtStart = Convert.ToDateTime(dr["dtStart"]);
                    dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                    DateTime dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                    dtEnd = Convert.ToDateTime(dtEnd.ToShortDateString());

                    // save data for reservs day-use
                    if (dtEnd < dtStart) // day-use
                    {
                        // A day-use is counted once, on its start day, and only if that day is in
                        // the report; it adds nothing to occupancy or guests.
                        if (_lst.ContainsKey(dtStart))
                        {
                            rd = _lst[dtStart];
                            rd.iQtyDayUse++;
                        }
                    }
                    else
                    {
                        // rational dates

                        DateTime dt1 = dtStart;
                        // dt1 and dt2 clamp the reservation to the reported days, so a stay that
                        // began before the range is counted from _dtStart and one that runs past
                        // it stops on the last day. Example: with days 1 to 7 reported, a stay
                        // from day 0 to day 9 is counted on days 1 to 7.
                        DateTime dt2 = dtEnd;
                        if (dt1 < _dtStart)
                        {
                            dt1 = _dtStart;
                        }
                        if (dt2 > _dtEnd.AddDays(-1))
                        {
                            dt2 = _dtEnd.AddDays(-1);
                        }
                        // dtEnd is treated as the last occupied night: the loop includes it, and
                        // the check-out is counted on the next day. Example: a stay from day 3 to
                        // day 5 occupies days 3, 4 and 5 and checks out on day 6.
                        for (DateTime dtLop = dt1; dtLop <= dt2; dtLop = dtLop.AddDays(1))
                        {
                            // Indexing without ContainsKey holds because dt1 and dt2 were clamped
                            // into the blank lines Fill created; if the clamped range is empty the
                            // loop adds nothing.
                            rd = _lst[dtLop];
                            rd.iQtyOccRooms += iQty;
                            rd.iAdults += iA;
                            rd.iChilds += iC;
                            rd.iInfants += iI;

                            // for guest stat:
                            if (eRS == EZCommon.eRoomReceptionStatus_t.CHECKIN)
                            {
                                // The per-status counters add adults and children on every
                                // occupied day, not once per reservation, so a three-night stay of
                                // two adults adds 6 to the chosen counter.
                                rd.iRoomGuest_CheckIn += iA + iC;
                            }
                            if (eRS == EZCommon.eRoomReceptionStatus_t.CHECKOUT)
                            {
                                rd.iRoomGuest_CheckOut += iA + iC;
                            }

                            switch (eRS)
                            {
                                case EZCommon.eRoomReceptionStatus_t.CHECKIN:
                                    rd.iRoom_InSite += iA + iC;
                                    break;
                                case EZCommon.eRoomReceptionStatus_t.CHECKOUT:
                                    rd.iRoom_OffSite += iA + iC;
                                    break;
                                default:
                                    rd.iRoom_Expected += iA + iC;
                                    break;
                            }

                            // A day is a check-in only when it is the reservation's own start day;
                            // if the start was clamped to _dtStart, every counted day is a stay
                            // instead. In the day 3 to 5 example, day 3 is a check-in and days 4
                            // and 5 are stays.
                            if (dtLop == dtStart)
                            {
                                rd.iCheckIn++;
                            }
                            else
                            {
                                rd.iStay++;
                            }
                            // exception if checkout is equal to shwoing datt
                            if (dtLop == dtEnd)
                            {
                                // The check-out is recorded only when the reservation's own end
                                // lies in the range and the following day is also shown; a stay
                                // ending on the last reported day gets no check-out, because
                                // _dtEnd is not a key.
                                if (_lst.ContainsKey(dtEnd.AddDays(1)))
                                {
                                    _lst[dtEnd.AddDays(1)].iCheckOut++;

                                    // registe it for guest inventory, except cheched-out

                                    rd = _lst[dtEnd.AddDays(1)];
                                    // On the check-out day a checked-in reservation still adds its
                                    // adults and children to on-site, a checked-out one adds
                                    // nothing, and no other status is handled here.
                                    switch (eRS)
                                    {
                                        case EZCommon.eRoomReceptionStatus_t.CHECKIN:
                                            rd.iRoom_InSite += iA + iC;
                                            break;
                                        case EZCommon.eRoomReceptionStatus_t.CHECKOUT:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region check-out on the day of the start -1 + 1
                // Second pass: the same query with both dates set to the day before the range,
                // picking up stays that end that night and whose check-out belongs on _dtStart.
                // Apart from the placeholders, the query text is not altered this time.
                s = qs[13];
                s = s.Replace("@bHeadOffice", _Token.GetItem(_iItemId).bHeadOffice ? "1" : "0");
                s = s.Replace("@iItemId", _iItemId.ToString());
                s = s.Replace("@dtStart", _dtStart.AddDays(-1).ToString("yyyy-MM-dd"));

                // the action here;
                s = s.Replace("@dtEnd", _dtStart.AddDays(-1).ToString("yyyy-MM-dd"));
                // Same first-table view and positive-order filter as in the first pass.
                dv = _mdb.ds(s).Tables[0].DefaultView;

                // orders and itemid as selected
                dv.RowFilter = "iOrderId > 0";
                foreach (DataRowView dr in dv)
                {
                    DateTime dtStart = Convert.ToDateTime(dr["dtStart"]);
                    dtStart = Convert.ToDateTime(dtStart.ToShortDateString());
                    DateTime dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                    dtEnd = Convert.ToDateTime(dtEnd.ToShortDateString());
                    Int32 iA = Convert.ToInt32(dr["iAdults"]);
                    Int32 iC = Convert.ToInt32(dr["iChilds"]);
                    Int32 iI = Convert.ToInt32(dr["iInfants"]);
                    eRoomReceptionStatus_t eRS = (eRoomReceptionStatus_t)Convert.ToInt32(dr["iRoomStatus"]);

                    // Day-use rows are skipped. Of the remaining rows, only those whose last night
                    // is exactly _dtStart minus one day add a check-out on _dtStart, and they also
                    // add their adults and children to on-site when still checked in.
                    if (dtEnd >= dtStart)
                    {
                        // solo staty - only check-out
                        if (dtEnd == _dtStart.AddDays(-1))
                        {
                            // exception if checkout is equal to shwoing datt
                            if (_lst.ContainsKey(dtEnd.AddDays(1)))
                            {
                                // ContainsKey fails only when the range is empty and _dtStart has
                                // no line.
                                _lst[dtEnd.AddDays(1)].iCheckOut++;

                                // registe it for guest inventory, except cheched-out

                                rd = _lst[dtEnd.AddDays(1)];
                                switch (eRS)
                                {
                                    case EZCommon.eRoomReceptionStatus_t.CHECKIN:
                                        rd.iRoom_InSite += iA + iC;
                                        break;
                                    case EZCommon.eRoomReceptionStatus_t.CHECKOUT:
                                        break;
                                }
                            }
                        }
                    }
                }
                #endregion

            }
            catch (Exception )
            {
                // Any exception ends the step with false, and counts already added stay in the
                // lines.
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Turns the statistics lines with a positive iExtraId into one quantity per department per
        /// day. Departments are numbered in the order first seen: ids 7, 4, 7, 9 give cells 0, 1
        /// and 2 for 7, 4 and 9. That order is also stored in _lstDeptType so that sXml prints one
        /// row per cell.
        /// </summary>
        private bool Fill_Activities(List<EZBrain.CStatLine> lstDataAsIs)
        {
            bool bRet = true;
            try
            {
                CRptForcastLine rd;
                int iCellId;
                Dictionary<Int32, Int32> dicDepts = new Dictionary<Int32, Int32>();
                #region mazeva activities

                #region find the departments
                foreach (EZBrain.CStatLine r in lstDataAsIs)
                {
                    if (r.iExtraId > 0)
                    {
                        if (!dicDepts.ContainsKey((Int32)r.iDeptId))
                        {
                            // The value is the count before adding, so cell indexes run 0, 1, 2
                            // with no gaps.
                            dicDepts.Add((Int32)r.iDeptId, dicDepts.Count);
                        }
                    }
                }
                #region depts list
                // Rebuilt from the dictionary keys; sXml uses each id's position here as its cell
                // key, so this relies on the keys coming back in the order they were added.
                _lstDeptType = new List<Int16>();
                foreach (KeyValuePair<Int32, Int32> k in dicDepts)
                {
                    _lstDeptType.Add( (Int16) k.Key);
                }
                #endregion
                #endregion

                // zero cells 
                for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddDays(1))
                {
                    // Every day gets a new dictionary with one zero cell per department, keyed by
                    // position, so sXml can read any cell index on any day; when no department was
                    // found, lstDepts is left as it was.
                    rd = _lst[dt];

                    #region prepare the lost
                    iCellId = 0;
                    foreach (KeyValuePair<Int32, Int32> k in dicDepts)
                    {
                        if (iCellId == 0)
                        {
                            // Created on the first cell only, so the dictionary is built just when
                            // there is at least one department.
                            rd.lstDepts = new Dictionary<int, CRptForcastDeptLine>();
                        }
                        var o = new CRptForcastDeptLine();
                        o.iDeptId = k.Key;
                         rd.lstDepts.Add(iCellId, o);
                        iCellId++;
                    }
                    #endregion
                    // next day
                    iCellId++;
                }

                foreach (EZBrain.CStatLine r in lstDataAsIs)
                {
                    if (r.iExtraId > 0)
                    {
                        // Every such line's department was entered into dicDepts by the first
                        // loop, so this lookup cannot miss; lines dated outside the range are
                        // skipped.
                        iCellId = dicDepts[(Int32)r.iDeptId];
                        if (_lst.ContainsKey(r.dtStart))
                        {
                            rd = _lst[r.dtStart];
                            // Quantities are summed per department and day after conversion to
                            // Int32.
                            rd.lstDepts[iCellId].iQty += Convert.ToInt32(r.iQty); // quantity
                        }
                    }
                }
                #endregion
            }
            catch
            {
                // Failure returns false; departments and cells built so far are left in place.
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Copies the dining-room report, grouped by day, into the lines. The meal header
        /// descriptions become _lstMealsType, each day gets one zeroed cell per header, and each
        /// day's report node is then added up line by line into adults and children per meal.
        /// </summary>
        private bool Fill_Meals()
        {
            bool bRet = true;
            CRptForcastLine rd;
            int iCellId = 0;
            try
            {
                // The dining-room report is built for the same item, language and range, and it is
                // filled before anything is read from it.
                EZBrain.CDinningRoomRpt2 p_DinningRoomRpt = new EZBrain.CDinningRoomRpt2(new EZdb.CDBInterface(_mdb));
                p_DinningRoomRpt.Init(_iItemId,_Token.eLang, EZBrain.eDinningRoomGroupBy_t.Day, _dtStart, _dtEnd);
                p_DinningRoomRpt.Fill();

                #region list of columns
                // Cleared first so the meal rows in sXml follow only this report's headers; a
                // cell's key iLop is the header's position in lstMealsHeader.
                _lstMealsType.Clear();
                for (int iLop = 0; iLop < p_DinningRoomRpt.MealsTyps.lstMealsHeader.Count; iLop++)
                {
                    _lstMealsType.Add(p_DinningRoomRpt.MealsTyps.lstMealsHeader[iLop].sDesc);
                }
                #endregion
                #region zeroise list
                // Zeroing covers every day of the range; a day without a line gets no meal cells,
                // and with no headers at all lstMeals is never created.
                for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddDays(1))
                {
                    if (_lst.ContainsKey(dt))
                    {
                        rd = _lst[dt];
                        #region zero data
                        for (int iLop = 0; iLop < p_DinningRoomRpt.MealsTyps.lstMealsHeader.Count; iLop++)
                        {
                            if (iLop == 0)
                            {
                                rd.lstMeals = new Dictionary<int, CRptForcastMealLine>();
                            }
                            rd.lstMeals.Add(iLop, new CRptForcastMealLine());
                        }
                        #endregion
                    }
                    // next day
                    iCellId++;
                }
                #endregion
                // iCellId restarts at zero and advances on every day, found or not, so it always
                // equals the day's offset from _dtStart; the report's aDates array is read at that
                // offset, so the third day reads aDates[2].
                iCellId = 0;
                for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddDays(1))
                {
                    if (_lst.ContainsKey(dt))
                    {
                        rd = _lst[dt];
                        // Each node's lines are summed: for every meal header, the line's aaMeals
                        // entry at the same position adds its adults and children to that day's
                        // cell.
                        var n1 = (EZBrain.CDinningRoomRpt_DateNode)p_DinningRoomRpt.aDates.GetValue(iCellId);

                        foreach (EZBrain.CDinningRoomRpt2_Line rr in n1.lstValues)
                        {
                            for (int iLop = 0; iLop < p_DinningRoomRpt.MealsTyps.lstMealsHeader.Count; iLop++)
                            {
                                EZBrain.CRoomMeal rm = rr.aaMeals[iLop];

                                rd.lstMeals[iLop].iAdults += rm.iAdults;
                                rd.lstMeals[iLop].iChilds += rm.iChilds;
                            }
                        }
                    }
                    iCellId++;
                }

            }
            catch 
            {
                // Any exception, such as an aDates array shorter than the range making GetValue
                // throw, gives false.
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Looks up a day remark for each day in the range through one reused remark record: its
        /// type is set to day and its item once, and only iRefId changes per day before each load.
        /// A remark that is found is stored with its line breaks turned into comma separators so
        /// that it fits in one cell.
        /// </summary>
        private bool Fill_DayRemark()
        {
            bool bRet = true;
            try
            {
                EZBrain.CtblRemarkLine l = new EZBrain.CtblRemarkLine(new EZdb.CDBInterface(_mdb, null));
                l.etblTextRefType = etblTextRefType_t.Day;
                l.iItemId = _iItemId;
                for (DateTime dt = _dtStart; dt < _dtEnd; dt = dt.AddDays(1))
                {
                    // The day's reference id is derived from the date by CMisc.ToInt32.
                    l.iRefId = EZMisc.CMisc.ToInt32(dt);
                    l.LoadFromDB();

                    // A null remark leaves the line's sRemark unchanged, and so does a day without
                    // a line.
                    if (l.sRemark != null)
                    {
                        if (_lst.ContainsKey(dt))
                        {
                            _lst[dt].sRemark = l.sRemark.Replace("\n", ", ");
                        }
                    }
                }
            }
            catch 
            {
                // Failure returns false; remarks already set on earlier days are kept.
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Renders the filled lines as an XML string: a root element holding the report title, the
        /// print time and one Day element per line, followed by Line elements in seven groups,
        /// namely rooms, hotel guests, other guests, today's guest details, meals, activities and
        /// remarks. Each Line holds a label Col and then one Col per day, each with a Value and an
        /// sStyle; group header Lines carry an iColspan instead of day cells. Every day loop walks
        /// _lst.Values in the same order, so cell k of each Line belongs to Day k.
        /// </summary>
        public string sXml()
        {
            // Create an XmlDocument object.
            XmlDocument doc = new XmlDocument();
            //Create and insert the xml declaration.
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            //Add xml declaration to the document.
            doc.InsertBefore(xmldecl, doc.DocumentElement);

            // main
            XmlElement xErelem, root,xn,rm1;
            XmlText xText;

            // InsertBefore with a null reference node appends, so the declaration becomes the
            // first child and root is appended after it.
            root = doc.CreateElement("root");

            // inser root
            doc.AppendChild(root);


            // s1 and sStyle are reused scratch strings: s1 holds each label, value or header style
            // in turn, and sStyle holds the style copied into every day cell of the current row.
            string s1= "";
            string sStyle = "";
            s1 = _Token.Dictionary.Translate("forecast");
            // The title shows the day count between translated words, so a range from day 1 to day
            // 8 shows 7.
            s1 += ": " + (_dtEnd - _dtStart).Days.ToString();
            s1 += " " + _Token.Dictionary.Translate("days");

            xErelem = doc.CreateElement("sRptName");
            xText = doc.CreateTextNode(s1);
            xErelem.AppendChild(xText);
            root.AppendChild(xErelem);


            xErelem = doc.CreateElement("dtPrint");
            // The print time is the local date and time in the current culture's short formats.
            xText = doc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() );
            xErelem.AppendChild(xText);
            root.AppendChild(xErelem);

            #region dates header
            // Day headers: dt is the date as dd/MM passed through the translator, and dw is the
            // translated key DayName_1 to DayName_7, where Sunday gives 1 and Saturday 7 because
            // DayOfWeek starts at zero on Sunday.
            foreach (CRptForcastLine r in _lst.Values)
            {
                xn = doc.CreateElement("Day");
                root.AppendChild(xn);

                xErelem = doc.CreateElement("dt");
                xText = doc.CreateTextNode(_Token.Dictionary.Translate(r.dtDate.ToString("dd/MM")));
                xErelem.AppendChild(xText);
                xn.AppendChild(xErelem);

                xErelem = doc.CreateElement("dw");
                xText = doc.CreateTextNode(_Token.Dictionary.Translate("DayName_" + (1 + (int)r.dtDate.DayOfWeek).ToString()));
                xErelem.AppendChild(xText);
                xn.AppendChild(xErelem);
            }
            #endregion
            #region 1. mazeva rooms
            #region group header
            // Group header row: only a label cell, bold and larger on a grey background, aligned
            // by text direction, with an iColspan that covers the label column plus one column per
            // day.
            s1 = "Rooms";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            s1 = "font-weight:bold";
            s1 +=";font-size:110%";
            s1 += ";background-color:lightgrey";
            // Right alignment is used for any direction other than LTR.
            xText = doc.CreateTextNode(s1 + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);


            // colspan
            xn = doc.CreateElement("iColspan");
            // Seven reported days give a colspan of 8.
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion
            #region mazeva rooms occ
            // Occupancy percentage row; its bold style is reused for every day cell.
            s1 = "Occ";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "font-weight:bold";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                // Occupied rooms over the item's room count as a percentage with two decimals in
                // the current culture's number format, so 12 of 40 rooms gives 30.00%; a room
                // count of zero gives 0% instead of dividing by zero.
                s1 = (r.iQtyRooms == 0 ? "0" : ((decimal)100 * Convert.ToDecimal(r.iQtyOccRooms) / Convert.ToDecimal(r.iQtyRooms)).ToString("N2")) + "%";

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);


                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);

                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva plain counting
            // The label joins the translated words for rooms and beds.
            s1 = "Rooms , Beds";
            s1 = _Token.Dictionary.Translate("Rooms")
                + " , " + _Token.Dictionary.Translate("Beds");

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                // The cell shows occupied rooms and beds, where beds are adults plus children from
                // the room pass, for example "12 , 25"; infants are not counted.
                s1 = r.iQtyOccRooms 
                    + " , " + (r.iAdults + r.iChilds);

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva checkin
            // Check-in row: reservations whose own start day falls on that day within the range,
            // as counted by Fill_Rooms.
            s1 = "CheckIn";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iCheckIn.ToString();

                // value
                xn = doc.CreateElement("Value");
                // Zero is shown as a dash, here and in the other count rows that use the same
                // check.
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva checkout
            // Check-out row: it holds both check-outs of stays inside the range and those found by
            // the pass for the night before _dtStart.
            s1 = "CheckOut";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iCheckOut.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva stay
            // Stay row: occupied days of a reservation other than its own start day, including the
            // days clamped at the start of the range.
            s1 = "Stay";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iStay.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva day-use
            // Day-use row: reservations whose end date is before their start, each counted on its
            // start day.
            s1 = "DayUse";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iQtyDayUse.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #endregion

            #region 2. mazeva guests
            #region group header
            // Hotel guests group: adults, children, their total and infants all come from the room
            // reservations, summed over every occupied day.
            s1 = "HotelGuests";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            xText = doc.CreateTextNode("font-weight:bold"
                + ";font-size:110%"
                + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right")
                + ";background-color:lightgrey");
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion
            #region mazeva adults
            // Adults per day summed over the occupied room rows.
            s1 = "Adults";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iAdults.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva childs
            // Children per day from the same room rows.
            s1 = "Childs";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iChilds.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion

            #region mazeva total of guest
            // The total row is bold and adds adults and children; infants get their own row after
            // it.
            s1 = "total";
            s1 = _Token.Dictionary.Translate(s1) + " " + _Token.Dictionary.Translate("Guests");

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "font-weight:bold";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = (r.iAdults + r.iChilds).ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva infant
            // Infants per day, kept out of the total above.
            s1 = "Infants";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iInfants.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #endregion

            #region 3. mazeva other guests stats
            #region group header
            // Other guests group: the same measures taken from Fill_Guests, where each stay order
            // is counted once on the date of its first statistics line instead of on every
            // occupied day.
            s1 = "Guests";
            s1 = _Token.Dictionary.Translate(s1) + " - " + _Token.Dictionary.Translate("other");

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            s1 = "font-weight:bold";
            s1 += ";font-size:110%";
            s1 += ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right");
            s1 += ";background-color:lightgrey";
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion
            #region mazeva adults
            // Adults from the per-order person counts.
            s1 = "Adults";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iGuestAdults.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva childs
            // Children from the per-order person counts.
            s1 = "Childs";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = r.iGuestChilds.ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region total of guests
            // Bold total of the per-order adults and children.
            s1 = "total";
            s1 = _Token.Dictionary.Translate(s1) + " " + _Token.Dictionary.Translate("Guests");

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "font-weight:bold";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = (r.iGuestAdults + r.iGuestChilds).ToString();

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #endregion

            #region 4. mazeva guest with item's details
            #region gpoup header
            // Detail group: the three rows below fill only the column whose date is today, and
            // every other column gets an empty value.
            s1 = "Mazeva";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode( s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            xText = doc.CreateTextNode("font-weight:bold"
                + ";font-size:110%"
                + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right")
                + ";background-color:lightgrey");
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion

            #region maateva expectesd to arrive
            // Expected-arrival row showing "(rooms, other) total": 6 expected from room rows and 4
            // from orders give "(6, 4) 10".
            s1 = "ExpectedArrive";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 ="";
                // only today:
                if (r.dtDate == DateTime.Today)
                {
                    // The room-side number comes from Fill_Rooms, summed over occupied days, and
                    // the order-side number from Fill_Guests.
                    s1 = "(" + r.iRoom_Expected + ", " + r.iOther_Expected + ") "
                        + (r.iRoom_Expected + r.iOther_Expected);
                }

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva peole on site
            // On-site row: checked-in room guests, summed over each occupied day and the check-out
            // day, beside checked-in order persons.
            s1 ="PeopleOnSite";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = "";
                // only today:
                if (r.dtDate == DateTime.Today)
                {
                    s1 = "(" + r.iRoom_InSite + ", " + r.iOther_InSite + ") "
                    + (r.iRoom_InSite + r.iOther_InSite);
                }
                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #region mazeva constant guest stay
            // Though labelled with the check-out text, this row shows the off-site counters:
            // checked-out room guests and checked-out order persons for today.
            s1 = "CheckOut";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode( s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            sStyle = "";
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                s1 = "";
                // only today:
                if (r.dtDate == DateTime.Today)
                {
                    s1 = "(" + r.iRoom_OffSite + ", " + r.iOther_OffSite + ") "
                        + (r.iRoom_OffSite + r.iOther_OffSite);
                }

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }
            #endregion
            #endregion

            #region 5. mazeva meals
            #region group header
            // Meals group: one row per meal header from Fill_Meals, in header order.
            s1 = "Meals";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            xText = doc.CreateTextNode("font-weight:bold"
                + ";font-size:110%"
                + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right")
                + ";background-color:lightgrey");
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion
            #region mazeva total of each meal        
            // col is both the position in _lstMealsType and the key of each day's meal cell;
            // Fill_Meals gave every line in _lst a cell for every header.
            for (int col = 0; col < _lstMealsType.Count; col++)
            {
                // The label is the header's own description and is not run through the translator.
                s1 = _lstMealsType[col];

                rm1 = doc.CreateElement("Line");
                root.AppendChild(rm1);

                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                sStyle = "";
                xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                // CELLS
                foreach (CRptForcastLine r in _lst.Values)
                {
                    // Coll
                    xErelem = doc.CreateElement("Col");
                    rm1.AppendChild(xErelem);

                    // The cell value is that meal's adults plus children for the day.
                    s1 = (r.lstMeals[col].iAdults + r.lstMeals[col].iChilds).ToString();

                    // value
                    xn = doc.CreateElement("Value");
                    xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                    xn.AppendChild(xText);
                    xErelem.AppendChild(xn);

                    xn = doc.CreateElement("sStyle");
                    xText = doc.CreateTextNode(sStyle);
                    xn.AppendChild(xText);
                    xErelem.AppendChild(xn);
                } 
            }
            #endregion
            #endregion

            #region 6. mazeva activities
            #region group header
            // Activities group: one row per department found by Fill_Activities.
            s1 = "Activities";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            xText = doc.CreateTextNode("font-weight:bold"
                + ";font-size:110%"
                + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right")
                + ";background-color:lightgrey");
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion
            #region total of each activity
            // Row order follows _lstDeptType, whose positions are the cell keys of each day's
            // lstDepts.
            for (int col = 0; col < _lstDeptType.Count; col++)
            {
                #region deaprtment's name            
                // The department name comes from the item's department list in the token's cache,
                // which is loaded from the database the first time it is null. Any failure leaves
                // s1 empty, and the row is then labelled with the numeric department id.
                s1 = "";
                try
                {
                    // try to use cashed data!!!!!!
                    if (((_Token.CashRipo[_iItemId] as EZdb.CItemCashRepo).DeptsList) == null)
                    {
                        (_Token.CashRipo[_iItemId] as EZdb.CItemCashRepo).DeptsList = new CDeptsList(_Token);
                        (_Token.CashRipo[_iItemId] as EZdb.CItemCashRepo).DeptsList.LoadFromDB(_iItemId, _Token.GetItem(_iItemId).iParentItemId, _mdb, _Token.eLang);
                    }

                    // Department id 98 is looked up as 0, and every other id is looked up as it
                    // is.
                    Int16 ixDeptIndex = _lstDeptType[col];
                    ixDeptIndex = ixDeptIndex == Convert.ToInt16(98) ? Convert.ToInt16((short)0) : (short)ixDeptIndex;
                    s1 = (_Token.CashRipo[_iItemId] as EZdb.CItemCashRepo).DeptsList.GetDept_ByDeptId(ixDeptIndex).sDesc;
                }
                catch { }
                if (s1 == "")
                {
                    s1 = _lstDeptType[col].ToString();
                }
                #endregion

                rm1 = doc.CreateElement("Line");
                root.AppendChild(rm1);

                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                sStyle = "";
                xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                // CELLS
                foreach (CRptForcastLine r in _lst.Values)
                {
                    // Coll
                    xErelem = doc.CreateElement("Col");
                    rm1.AppendChild(xErelem);

                    // The cell value is the day's summed quantity for the department at position
                    // col.
                    s1 = r.lstDepts[col].iQty.ToString();

                    // value
                    xn = doc.CreateElement("Value");
                    xText = doc.CreateTextNode(s1 == "0" ? "-" : s1);
                    xn.AppendChild(xText);
                    xErelem.AppendChild(xn);

                    xn = doc.CreateElement("sStyle");
                    xText = doc.CreateTextNode(sStyle);
                    xn.AppendChild(xText);
                    xErelem.AppendChild(xn);
                }
            }
            #endregion
            #endregion

            #region 7. mazeva daily remarks
            #region group header
            // Remarks group, followed by a single remark row.
            s1 = "Remarks";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            xText = doc.CreateTextNode("font-weight:bold"
                + ";font-size:110%"
                + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right")
                + ";background-color:lightgrey");
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            // colspan
            xn = doc.CreateElement("iColspan");
            xText = doc.CreateTextNode((1 + _lst.Count).ToString());
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);
            #endregion

            #region mazeva remark
            s1 = "Remark";
            s1 = _Token.Dictionary.Translate(s1);

            rm1 = doc.CreateElement("Line");
            root.AppendChild(rm1);

            xErelem = doc.CreateElement("Col");
            rm1.AppendChild(xErelem);

            xn = doc.CreateElement("Value");
            xText = doc.CreateTextNode(s1);
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            xn = doc.CreateElement("sStyle");
            // Day cells here carry an explicit alignment by text direction, unlike the count rows,
            // whose cell style is empty.
            sStyle = "text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right");
            xText = doc.CreateTextNode(sStyle + ";text-align:" + (_Token.eLangDir == eDir_t.LTR ? "left" : "right"));
            xn.AppendChild(xText);
            xErelem.AppendChild(xn);

            foreach (CRptForcastLine r in _lst.Values)
            {
                // Coll
                xErelem = doc.CreateElement("Col");
                rm1.AppendChild(xErelem);

                // A day with an empty remark shows a dash; remark text from Fill_DayRemark already
                // has its line breaks turned into commas.
                s1 = r.sRemark;

                // value
                xn = doc.CreateElement("Value");
                xText = doc.CreateTextNode(s1 == "" ?"-" : s1);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);

                xn = doc.CreateElement("sStyle");
                xText = doc.CreateTextNode(sStyle);
                xn.AppendChild(xText);
                xErelem.AppendChild(xn);
            }

            #endregion
            #endregion


            // its time to send
            return doc.OuterXml;
        }

    }
}
