/*
 * Keeps an in-memory list of activity board lines, each keyed by item, adds line and index, and
 * turns that list into a filtered DataView for display. Fill updates the list incrementally from
 * two SQL queries cut from the ActivityMgr query text, changing existing lines in place and adding
 * new ones. FillByCash instead clears the list and rebuilds it for one date from the token's cache
 * objects. Both fill paths find existing lines through GetLine, and dv reads whatever the last
 * fill left behind. dvNotScheduled runs its own query and keeps the resulting DataSet between
 * calls.
 */
using System.Data;
using System.Windows.Forms;
using EZMisc;
using EZCommon;
using EZdb;
using System.Linq;
using EZBrain;
using System;
using System.Collections.Generic;


namespace MidaLia
{
    // NOTE:    this class will not sort the list
    //          that means we will have to decide weather to use this 
    //          class to sort or ot use .net sorting capabilities
    public class CActivitiesBoard_InMemoryList
    {
        CInfoToken _Token;
        CMdb _mdb;
        /// <summary>
        /// Fill only adds or updates lines and never removes any; FillByCash is the only place that
        /// clears the list. Lines stay in insertion order.
        /// </summary>
        List<CActivitiesBoard_InMemoryList_Line> lst = new List<CActivitiesBoard_InMemoryList_Line>();

        /// <summary>
        /// Result of the last dvNotScheduled query, returned again while the replication parameter
        /// has not advanced; null until the first query runs.
        /// </summary>
        DataSet _ds_NonScheduled = null;

        /// <summary>
        /// Query texts cut once from the '~'-separated ActivityMgr text and kept with their
        /// placeholders; an empty string means not yet loaded, and each call substitutes into a
        /// fresh copy.
        /// </summary>
        string _sSQL_RoomExtras = "";
        string _sSQL_ResExtras = "";
        string _sSQL_NonScheduled = "";
        /// <summary>
        /// Start time of the last successful Fill; it is the lower bound of the next incremental
        /// query, and its 2001-01-01 start value is what marks the first load.
        /// </summary>
        DateTime _dtLastFill = Convert.ToDateTime("2001-01-01");
        /// <summary>
        /// Set only by unforced, successful Fill runs and used to throttle Fill against the
        /// dtLastReplLocalTime parameter.
        /// </summary>
        DateTime _dtLastRepl = Convert.ToDateTime("2001-01-01");
        /// <summary>
        /// This pair does the same for dvNotScheduled, which sets both at once but compares only
        /// the second against the dtLastRepl parameter.
        /// </summary>
        DateTime _dtLastFill_NonScheduled = Convert.ToDateTime("2001-01-01");
        DateTime _dtLastRepl_NonScheduled = Convert.ToDateTime("2001-01-01");

        /// <summary>
        /// Only stores the token and database object; no query runs until a fill or dvNotScheduled
        /// is called, so dv returns an empty view before that.
        /// </summary>
        public CActivitiesBoard_InMemoryList(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>
        /// Unforced fill: it may return true at once without touching the database when the
        /// replication parameter shows nothing new.
        /// </summary>
        public bool Fill()
        {
            bool bForceLoad = false;
            return Fill(bForceLoad);
        }
        /// <summary>
        /// Returns false when either query or any row conversion fails; the timestamps then stay
        /// put, so the next call repeats the same window, while lines already updated in this run
        /// keep their new values.
        /// </summary>
        public bool Fill(bool bForceLoad)
        {
            bool bRet = true;
            string sSQL, sSQL_1, sSQL_2;
            // Captured before any query runs, so rows changed while this fill is in progress fall
            // inside the next incremental window instead of being missed.
            DateTime dtRepl = DateTime.Now;
            DateTime dtLastReplLocalTime = Convert.ToDateTime("2001-01-01");
            
            try
            {
                // A failed read leaves 2001-01-01, which makes every unforced call after the first
                // successful one return early without refreshing.
                dtLastReplLocalTime = _mdb.GetdtParam(_Token.iLoginItemId, "dtLastReplLocalTime");
            }
            catch
            {
            }

            // Skips the reload when the parameter plus ten seconds of slack is not later than the
            // last unforced fill. Example: a parameter of 10:00:00 and a last fill at 10:00:15
            // gives 10:00:10 <= 10:00:15, so the list is kept; a parameter of 10:00:20 reloads.
            if(!bForceLoad && dtLastReplLocalTime.AddSeconds(10) <= _dtLastRepl)
            {
                return true;
            }


            int i = 0;
            bool bGetExtraFlag = false;

            bool bIsRoomActive = true;
            // Outside head office the room query runs only when this item's SubItems quantities
            // sum above zero; head office always runs it.
            if (!_Token.bHeadOffice)
            {
                sSQL = string.Format("select sum(iQty) from SubItems where iItemId = {0}",
                    _Token.iItemId);
                bIsRoomActive = _mdb.ExecuteIntScalar(sSQL) > 0;
            }
            try
            {
                #region " Cache sql "

                // Needs at least 22 '~'-separated segments; a shorter text throws here, and the
                // outer catch returns false.
                if (_sSQL_RoomExtras == "")
                {
                    sSQL = _mdb.SQLQuery("ActivityMgr");
                    string[] a = sSQL.Split(Convert.ToChar("~"));
                    _sSQL_RoomExtras = a[20];
                    _sSQL_ResExtras = a[21];

                }

                sSQL = _sSQL_RoomExtras;
                // Head office is taken from bHeadOfficeStation here, while FillByCash and
                // dvNotScheduled read bHeadOffice.
                sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOfficeStation ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                // The window starts one minute before the last fill and drops the seconds, so
                // consecutive windows overlap. A last fill at 10:15:42 yields '10:14', and rows
                // from 10:14 on are read again, which is harmless because existing lines are
                // updated rather than duplicated.
                sSQL = sSQL.Replace("@dtRepl", _dtLastFill.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"));
                sSQL_1 = sSQL;

                sSQL = _sSQL_ResExtras;
                sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOfficeStation ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", _dtLastFill.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"));
                sSQL_2 = sSQL;

                // On the first load @dtRepl already holds the sentinel minus a minute, so the
                // window admits every row. The filters inserted into the marker comments then
                // narrow the rows to open activities ending on or after the first of the current
                // month.
                if (_dtLastFill == Convert.ToDateTime("2001-01-01"))
                {
                    bGetExtraFlag = true;

                    // The inserted text itself contains @dtToday, so these marker replacements
                    // must come before the @dtToday replacements below.
                    sSQL_1 = sSQL_1.Replace("/*@dtToday_1*/",
                        " and ACT.dtEnd >= '@dtToday' and A.iLineStatus = 1  and A.iLineType = 0 and ACT.iStatus > 0");
                    sSQL_2 = sSQL_2.Replace( "/*@dtToday_2*/",
                        " and ACT.dtEnd >= '@dtToday' and A.iLineStatus = 1  and A.iLineType = 0 and ACT.iStatus > 0 ");
                    // Uncommenting the bFirstTime block and swapping the constant bPaid for an
                    // expression makes the reservation query compute bPaid itself, so the per-row
                    // Orders lookup in the loop is skipped on this load.
                    sSQL_2 = sSQL_2.Replace("/*bFirstTime", "");
                    sSQL_2 = sSQL_2.Replace("bFirstTime*/", "");
                    sSQL_2 = sSQL_2.Replace("0 as bPaid", "case when O.cPrice = 0 or O.bPaid = 1 then 1 else 0 end as bPaid");
                    // Built from year and month only, so a run on the 17th gives the 1st of that
                    // month.
                    DateTime dtToday = System.Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-01");
                    sSQL_1 = sSQL_1.Replace("@dtToday", dtToday.ToString("yyyy-MM-dd"));
                    sSQL_2 = sSQL_2.Replace("@dtToday", dtToday.ToString("yyyy-MM-dd"));
                }

                #endregion

                DataView dv_1 = null;
                DataView dv_2 = null;
                try
                {
                    // A failed query leaves its view null and the loop below skips it, so one
                    // query failing still lets the other update the list.
                    dv_1 = bIsRoomActive ? _mdb.ds(sSQL_1).Tables[0].DefaultView : null;
                }
                catch
                {
                    bRet = false;
                }

                try
                {
                    dv_2 = _mdb.ds(sSQL_2).Tables[0].DefaultView;
                }
                catch
                {
                    bRet = false;
                }

                CActivitiesBoard_InMemoryList_Line line = null;

                // Pass 0 reads room extras and pass 1 reservation extras; both feed the same list,
                // so a key present in both ends with the values from pass 1.
                for (int iDv = 0; iDv < 2; iDv++)
                {
                    DataView dv = iDv == 0 ? dv_1 : dv_2;

                    for (i = 0; dv != null && i < dv.Count; i++)
                    {
                        DataRowView r = dv[i];
#pragma warning disable
                        // The three key columns locate an existing line; a conversion failure here
                        // or in the unguarded fields below jumps to the outer catch and stops the
                        // whole fill.
                        Int16 iItemId = Convert.ToInt16(r["iItemId"]);
                        int iAddsLineId = Convert.ToInt32(r["iAddsLineId"]);
                        Int16 iIndex = Convert.ToInt16(r["iIndex"]);
                        line = GetLine(iItemId, iAddsLineId, iIndex);
                        if (line == null) // we could not find it so lets add it
                        {
                            line = new CActivitiesBoard_InMemoryList_Line();
                            line.iItemId = iItemId;
                            line.iAddsLineId = iAddsLineId;
                            line.iIndex = iIndex;

                            lst.Add(line);
                        }

                        line.bCoupon = Convert.ToBoolean(r["bCoupon"]);
                        line.bCouponRecieved = Convert.ToBoolean(r["bCouponRecieved"]);

                        // On incremental loads the reservation query keeps its unreplaced bPaid
                        // column, so the value is read per row from Orders. If the order row is
                        // missing the lookup throws, and the line keeps its previous bPaid.
                        if(iDv == 1 && !bGetExtraFlag)
                        {
                            // Have to calcualte Orders.bPaid for that day
                            // OR table should have it already
                            try
                            {
                                sSQL = string.Format("select bPaid, iOTH_HU, cPrice from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0",
                                        iItemId, Convert.ToInt32(r["iOrderId"]));
                                DataSet ds1 = _mdb.ds(sSQL);
                                // Paid when the price is 0, bPaid is set, or iOTH_HU is 1; a price
                                // of 0 with bPaid 0 still gives true.
                                line.bPaid = Convert.ToDecimal(ds1.Tables[0].Rows[0][2]) == 0 || Convert.ToBoolean(ds1.Tables[0].Rows[0][0]) || Convert.ToInt32(ds1.Tables[0].Rows[0][1]) == 1;
                            }
                            catch
                            {                                
                            }
                        }
                        else
                        {
                            // On the first load, and for room extras, bPaid comes straight from
                            // the query row.
                            line.bPaid = Convert.ToBoolean(r["bPaid"]);
                        }

                        line.dtEnd = Convert.ToDateTime(r["dtEnd"]);
                        line.dtOrderEnd = Convert.ToDateTime(r["dtOrderEnd"]);
                        line.dtOrderStart = Convert.ToDateTime(r["dtOrderStart"]);
                        line.dtStart = Convert.ToDateTime(r["dtStart"]);
                        line.iACT_Status = Convert.ToInt16(r["iACT_Status"]);
                        line.iAdds_LineStatus = Convert.ToInt16(r["iAdds_LineStatus"]);
                        line.iAdds_Status = Convert.ToInt16(r["iAdds_Status"]);
                        line.iActivityId = Convert.ToInt16(r["iActivityId"]);                     
                        line.iActivityItemId = Convert.ToInt16(r["iActivityItemId"]);                        
                        line.iActivityType = Convert.ToInt16(r["iActivityType"]);
                        line.iAddsQty = Convert.ToInt16(r["iAddsQty"]);
                        line.iClientId = Convert.ToInt32(r["iClientId"]);
                        line.iExtraId = Convert.ToInt16(r["iExtraId"]);
                        try
                        {
                            // Any conversion failure, such as a DBNull value, falls back to
                            // department 5.
                            line.iDeptId = Convert.ToInt16(r["iDeptId"]);
                        }
                        catch
                        {
                            line.iDeptId = 5;
                        }
                        line.iHourDiff = Convert.ToInt16(r["iHourDiff"]);
                        line.iLineType = Convert.ToInt16(r["iLineType"]);
                        line.iOrderId = Convert.ToInt32(r["iOrderId"]);
                        line.iQty = Convert.ToInt16(r["iQty"]);
                        line.iReservationLineId = Convert.ToInt32(r["iReservationLineId"]);
                        line.iRoomId = Convert.ToInt16(r["iRoomId"]);
                        line.iRoomStatus = Convert.ToInt16(r["iRoomStatus"]);
                        line.iSort = Convert.ToInt16(r["iSort"]);
                        line.iSubItemId = Convert.ToInt32(r["iSubItemId"]);
                        line.iTreatId = Convert.ToInt32(r["iTreatId"]);
                        line.iWorkerId = Convert.ToInt16(r["iWorkerId"]);
                        line.sActivityDesc = r["sActivityDesc"].ToString();
                        line.sClientName = r["sClientName"].ToString(); ;
                        
                        try
                        {
                            // A missing or null iOrderFlag becomes 0.
                            line.iOrderFlag = Convert.ToInt32(r["iOrderFlag"]);
                        }
                        catch
                        {
                            line.iOrderFlag = 0;
                        }
                        line.bVIP = false;
                        
                        line.sExtraDesc = r["sExtraDesc"].ToString();
                        line.sRemark = r["sRemark"].ToString();
                        line.sAddsRemark = r["sAddsRemark"].ToString();
                        line.sTreatDesc = r["sTreatDesc"].ToString();
                        try
                        {
                            // A missing sTreatColor column throws here and yields an empty colour;
                            // a null value already converts to an empty string.
                            line.sTreatColor = r["sTreatColor"].ToString();

                        }
                        catch
                        {
                            line.sTreatColor = "";
                        }
                        line.sWorkerColor = r["sWorkerColor"].ToString();
                        line.sWorkerName = r["sWorkerName"].ToString();
#pragma warning restore

                    }
                }

                // Re-Fill orders that are bPaid == false
                // it could happen that now (while clinet is using him) 
                // it is bPaid = false , and we will see it, but then when client finished using
                // the unit , he pays bPaid will equal 1. 
                // this code will fix both problems
                if (!bGetExtraFlag)
                {
                    // Runs only on incremental loads, because the first load computes bPaid in
                    // SQL. It selects orders with iResMode 7 stamped since the last fill, with no
                    // minute of overlap here, and rechecks them with the same rule: price 0, bPaid
                    // set, or iOTH_HU 1.
                    sSQL = string.Format("select iItemId, iOrderId, bPaid, cPrice, iOTH_HU from Orders where iResMode = 7 and dtRepl >= '{0}'"
                        , _dtLastFill.ToString("yyyy-MM-dd HH:mm"));

                    DataSet ds = _mdb.ds(sSQL);
                    for(int i1 = 0; ds != null && i1 < ds.Tables[0].Rows.Count; i1++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i1];
                        Int16 iItemId = Convert.ToInt16(dr["iItemId"]);
                        int iOrderId = Convert.ToInt32(dr["iOrderId"]);
                        bool bPaid = Convert.ToBoolean(dr["bPaid"]);
                        // If cPrice or iOTH_HU cannot be converted, the bPaid read from the row
                        // stands.
                        try
                        {
                            if (Convert.ToDecimal(dr["cPrice"]) == 0)
                                bPaid = true;                            
                            if (!bPaid)
                                bPaid = Convert.ToInt32(dr["iOTH_HU"]) == 1;
                        }
                        catch
                        {
                        }

                        // Every line of that order is updated, not just the first, since several
                        // adds lines and indexes can share one order.
                        for (int i2 = 0; i2 < lst.Count; i2++)
                        {
                            line = lst[i2];
                            if(line.iItemId == iItemId && line.iOrderId == iOrderId)
                                line.bPaid = bPaid;
                        }
                    }
                }
                // End Re-Fill

                if (!bForceLoad && bRet)
                {
                    // A forced fill leaves the throttle timestamp alone, so the next unforced call
                    // still compares against the last unforced run.
                    _dtLastRepl = dtRepl;
                }
                // Only success advances the incremental window; after any failure the next call
                // reads again from the old _dtLastFill.
                if (bRet)
                    _dtLastFill = dtRepl;
            }
#pragma warning disable
            catch (Exception ex)
            {
                bRet = false;
#pragma warning restore
            }

            return bRet;
        }

        /// <summary>
        /// Rebuilds the list for one date from the token's cache instead of SQL. Unlike Fill it
        /// clears the list first, so lines from earlier fills or other dates are dropped. Returns
        /// false when any lookup fails, even though the remaining activities are still processed.
        /// </summary>
        public bool FillByCash(DateTime dtDate)
        {
            bool bRet = true;
            DateTime dtRepl = DateTime.Now;
            int i = 0;

            EZCommon.Cash_Interface.bxAdds bxAdds = null;
            EZCommon.Cash_Interface.bxOrders bxOrder = null;
            EZCommon.Cash_Interface.bxReservations bxResLine = null;

            if (!_Token.bHeadOffice)
            {
                string sSQL = string.Format("select sum(iQty) from SubItems where iItemId = {0}", _Token.iItemId);
                _mdb.ExecuteIntScalar(sSQL);
            }
            try
            {
                #region " Cache Orders "

                // Loads orders and adds for the date into the cache before the per-activity
                // lookups: for every item of the token at head office, otherwise just the token's
                // item.
                if (_Token.bHeadOffice)
                {
                    foreach (var item in _Token.lstItems)
                    {
                        _Token.Cash.Orders.Get(item.iItemId, dtDate);
                        _Token.Cash.Adds.Get(item.iItemId, dtDate);
                    }
                }
                else
                {
                    _Token.Cash.Orders.Get(_Token.iItemId, dtDate);
                    _Token.Cash.Adds.Get(_Token.iItemId, dtDate);
                }

                #endregion

                List<EZCommon.Cash_Interface.bxActivities> l = null;
                // At head office the first item's list becomes the accumulator, and each later
                // item's activities are appended to it. With no items l stays null, the Where
                // below throws, and the outer catch returns false before the list is cleared.
                if (_Token.bHeadOffice)
                {
                    foreach (var item in _Token.lstItems)
                        if (l == null)
                            l = _Token.Cash.Activities.Get(item.iItemId, dtDate);
                        else
                            foreach (EZCommon.Cash_Interface.bxActivities r in _Token.Cash.Activities.Get(item.iItemId, dtDate))
                                l.Add(r);
                }
                else
                {
                    l = _Token.Cash.Activities.Get(_Token.iItemId, dtDate);
                }

                // Keeps only activities with status 1; ToList builds a new list from the filtered
                // sequence.
                l = l.Where(item => item.iStatus == 1).ToList();

                CActivitiesBoard_InMemoryList_Line line = null;

                // Full rebuild, so GetLine below can only match duplicates among this date's
                // activities.
                lst.Clear();
                foreach (EZCommon.Cash_Interface.bxActivities bxActiv in l)
                {
                    i++;

                    try
                    {
                        bxAdds = null;
                        // Each lookup has its own catch: a failure marks the result false and
                        // leaves that object null. A null bxAdds makes the order and reservation
                        // lookups throw too, and the status check below then skips the activity.
                        bxAdds = _Token.Cash.Adds.Get(bxActiv.iItemId, bxActiv.iAddsLineId);
                    }
                    catch
                    {
                        bxAdds = null;
                        bRet = false;
                    }

                    try
                    {
                        bxOrder = null;
                        bxOrder = _Token.Cash.Orders.Get(bxAdds.iItemId, bxAdds.iOrderId, bxAdds.iLineType);
                    }
                    catch
                    {
                        bxOrder = null;
                        bRet = false;
                    }
                    try
                    {
                        bxResLine = null;
                        // A reservation line is looked up only when the adds line points to one; 0
                        // means there is none.
                        if (bxAdds.iReservationLineId > 0)
                            bxResLine = _Token.Cash.ResLines.Get(bxAdds.iItemId, bxAdds.iReservationLineId);
                    }
                    catch
                    {
                        bxResLine = null;
                        bRet = false;
                    }


                    // A line is built only when adds and order both exist, and none of activity,
                    // adds line, order or an existing reservation line has status 0.
                    if (bxAdds != null && bxOrder != null &&
                        bxActiv.iStatus != 0 &&
                        bxAdds.iLineStatus != 0 &&
                        bxOrder.iStatus != 0)
                        if (bxResLine == null || bxResLine.iLineStatus != 0)
                        {
                            Int16 iItemId = bxActiv.iItemId;
                            int iAddsLineId = bxActiv.iAddsLineId;
                            Int16 iIndex = bxActiv.iIndex;
                            line = GetLine(iItemId, iAddsLineId, iIndex);

                            if (line == null) // we could not find it so lets add it
                            {
                                line = new CActivitiesBoard_InMemoryList_Line();
                                line.iItemId = iItemId;
                                line.iAddsLineId = iAddsLineId;
                                line.iIndex = iIndex;

                                lst.Add(line);

                            }

                            line.bCoupon = bxAdds.bCoupon;
                            line.bCouponRecieved = bxAdds.bCouponRecieved;

                            // Paid when either the adds line or its order is paid.
                            line.bPaid = bxAdds.bPaid || bxOrder.bPaid;

                            line.dtEnd = bxActiv.dtEnd;
                            // Order end is derived as start plus nights, so a start on the 3rd
                            // with 2 nights ends on the 5th.
                            line.dtOrderEnd = bxOrder.dtStart.AddDays(bxOrder.iNights);
                            line.dtOrderStart = bxOrder.dtStart;
                            line.dtStart = bxActiv.dtStart;
                            line.iACT_Status = bxActiv.iStatus;
                            line.iAdds_LineStatus = bxAdds.iLineStatus;
                            // Without a reservation line the status is taken as 1.
                            line.iAdds_Status = bxResLine == null ? Convert.ToInt16(1) : bxResLine.iStatus;
                            line.iActivityId = bxActiv.iActivityId;
                            // An activity item id of 0 falls back to the activity's own item.
                            line.iActivityItemId = bxActiv.iActivityItemId == 0 ? bxActiv.iItemId : bxActiv.iActivityItemId;
                            
                            EZCommon.Cash_Interface.bxActivitiesTypes bxActivityType = null;
                            try
                            {
                                bxActivityType = _Token.Cash.ActivitiesTypes.Get(line.iActivityItemId, line.iActivityId);
                            }
                            catch
                            {
                                bxActivityType = null;
                                bRet = false;
                            }

                            // When the type lookup fails the line keeps whatever iActivityType it
                            // already had.
                            line.iActivityType = bxActivityType == null ? line.iActivityType : bxActivityType.iType;
                            line.iAddsQty = bxAdds.iQty;
                            // The client comes from the reservation line when it has one with a
                            // nonzero id, otherwise from the order.
                            line.iClientId = bxResLine == null || bxResLine.iClientId == 0 ? bxOrder.iClientId : bxResLine.iClientId;
                            line.iExtraId = bxAdds.iExtraId;
                            try
                            {
                                // With no activity type this throws and the department falls back
                                // to 5, as in Fill.
                                line.iDeptId = bxActivityType.iDeptId;
                            }
                            catch
                            {
                                line.iDeptId = 5;
                            }
                            // Stores the activity length in minutes, so 09:00 to 10:30 gives 90;
                            // more than 32767 minutes overflows Int16, and the outer catch stops
                            // the rebuild.
                            line.iHourDiff = Convert.ToInt16((bxActiv.dtEnd - bxActiv.dtStart).TotalMinutes);
                            line.iLineType = bxOrder.iLineType;
                            line.iOrderId = bxOrder.iOrderId;
                            line.iQty = bxActiv.iQty;
                            line.iReservationLineId = bxResLine == null ? bxAdds.iReservationLineId : bxResLine.iLineId;
                            // Room and sub-item are taken from the reservation line only for
                            // activity id -1; every other activity, or one without a reservation
                            // line, gets 0.
                            line.iRoomId = Convert.ToInt16(bxActiv.iActivityId == -1 ? bxResLine == null ? 0 : bxResLine.iRoomId : 0);
                            line.iRoomStatus = bxActiv.iRoomStatus;
                            line.iSort = bxActivityType == null ? line.iSort : bxActivityType.iSort;
                            // A zero sort value becomes 999, which puts such lines after the
                            // others when a view sorts by iSort ascending.
                            if (line.iSort == 0)
                                line.iSort = 999;
                            line.iSubItemId = bxActiv.iActivityId == -1 ? bxResLine == null ? 0 : bxResLine.iSubItemId : 0;
                            line.iTreatId = bxActiv.iTreatId;
                            line.iWorkerId = bxActiv.iWorkerId;
                            line.sActivityDesc = bxActivityType == null ? "" : bxActivityType.sDesc;
                            line.sClientName = "";
                            line.iOrderFlag = bxOrder.iFlag;
                            line.bVIP = false;

                            EZCommon.Cash_Interface.bxItemExtrasPriceList bxExtra = null;
                            // This lookup has no catch of its own, so a failure here, or a null
                            // result on the next line, ends the rebuild through the outer catch
                            // with the list only partly built.
                            bxExtra = _Token.Cash.ItemExtrasPriceList.Get(line.iItemId, line.iExtraId);
                            line.sExtraDesc = bxExtra.sDesc;
                            line.sRemark = bxActiv.sRemark;
                            line.sAddsRemark = bxAdds.sRemark;

                            EZCommon.Cash_Interface.bxActvTreatTypes bxTreatType = null;
                            try
                            {
                                // A failed lookup leaves description and colour empty and marks
                                // the result false.
                                bxTreatType = _Token.Cash.ActvTreatTypes.Get(bxActiv.iActivityItemId, bxActiv.iTreatId);
                            }
                            catch
                            {
                                bxTreatType = null;
                                bRet = false;
                            }

                            line.sTreatDesc = bxTreatType == null ? "" : bxTreatType.sDesc;
                            try
                            {
                                line.sTreatColor = bxTreatType.sColor;
                            }
                            catch
                            {
                                line.sTreatColor = "";
                            }
                            EZCommon.Cash_Interface.bxServiceWorkers bxWorker = null;
                            try
                            {
                                
                                // Worker name and colour are read from the parent item's service
                                // workers, and only when a worker is assigned; a failed lookup is
                                // ignored without marking the result false.
                                if (bxActiv.iWorkerId > 0)
                                {
                                    bxWorker = _Token.Cash.ServiceWorkers.Get(_Token.GetItem(line.iItemId).iParentItemId, bxActiv.iWorkerId);
                                    line.sWorkerName = String.IsNullOrEmpty(bxWorker.sName) ? "" : bxWorker.sName;
                                    line.sWorkerColor = String.IsNullOrEmpty(bxWorker.sColor) ? "" : bxWorker.sColor;
                                }
                            }
                            catch
                            {
                            }
                        }
                }
            }
#pragma warning disable
            catch (Exception ex)
            {
                bRet = false;
#pragma warning restore
            }

            return bRet;
        }

        /// <summary>
        /// Linear scan that returns the first line whose item, adds line and index all match, or
        /// null. Fill calls it once per row, so a load costs about rows times list length
        /// comparisons.
        /// </summary>
        public CActivitiesBoard_InMemoryList_Line GetLine(Int16 iItemId, int iAddsLineId, Int16 iIndex)
        {
            CActivitiesBoard_InMemoryList_Line ret = null;
            CActivitiesBoard_InMemoryList_Line line;
            bool bFound = false;
            for (int i = 0; !bFound && i < lst.Count; i++)
            {
                line = lst[i];
                if (!bFound && line.iItemId == iItemId && line.iAddsLineId == iAddsLineId && line.iIndex == iIndex)
                {
                    ret = line;
                    bFound = true;
                }
            }

            return ret;
        }
        /// <summary>
        /// Builds a fresh DataTable from the current list on each call and applies the filters
        /// below. The returned view is unsorted, so callers set its Sort. If copying a line throws,
        /// the error is logged and the rows added so far are returned.
        /// </summary>
        public DataView dv(bool bHeadOffice, Int16 iItemId, DateTime dtStart, DateTime dtEnd, Int16 iDeptId, Int16 iWorkerId)
        {
            CActivitiesBoard_InMemoryList_Line line;
            DataTable dt = new DataTable();

            // This unnamed column is never written below, so it holds DBNull in every row.
            dt.Columns.Add("", typeof(System.DateTime));
            dt.Columns.Add("iItemId", typeof(Int16));
            dt.Columns.Add("iOrderId", typeof(Int32));
            dt.Columns.Add("iLineType", typeof(Int16));
            dt.Columns.Add("iAddsLineId", typeof(Int32));
            dt.Columns.Add("iReservationLineId", typeof(Int32));
            dt.Columns.Add("iIndex", typeof(Int16));
            dt.Columns.Add("iExtraId", typeof(Int16));
            dt.Columns.Add("iDeptId", typeof(Int16));
            dt.Columns.Add("iAddsQty", typeof(Int16));
            dt.Columns.Add("dtOrderStart", typeof(System.DateTime));
            dt.Columns.Add("dtOrderEnd", typeof(System.DateTime));
            dt.Columns.Add("iActivityItemId", typeof(Int16));
            dt.Columns.Add("iActivityId", typeof(Int16));
            dt.Columns.Add("iTreatId", typeof(Int32));
            dt.Columns.Add("iWorkerId", typeof(Int16));
            dt.Columns.Add("sActivityDesc", typeof(String));
            dt.Columns.Add("iSort", typeof(Int16));
            dt.Columns.Add("iActivityType", typeof(Int16));
            dt.Columns.Add("dtStart", typeof(System.DateTime));
            dt.Columns.Add("dtEnd", typeof(System.DateTime));
            dt.Columns.Add("iQty", typeof(Int16));
            dt.Columns.Add("iClientId", typeof(Int32));
            dt.Columns.Add("sClientName", typeof(String));
            dt.Columns.Add("iOrderFlag", typeof(Int32));
            dt.Columns.Add("bVIP", typeof(bool));
            dt.Columns.Add("iHourDiff", typeof(Int16));
            dt.Columns.Add("bCoupon", typeof(bool));
            dt.Columns.Add("bCouponRecieved", typeof(bool));
            dt.Columns.Add("bPaid", typeof(bool));
            dt.Columns.Add("iRoomStatus", typeof(Int16));
            dt.Columns.Add("sRemark", typeof(String));
            dt.Columns.Add("sAddsRemark", typeof(String));
            dt.Columns.Add("bStatus", typeof(bool));
            dt.Columns.Add("sExtraDesc", typeof(String));
            dt.Columns.Add("sWorkerName", typeof(String));
            dt.Columns.Add("sWorkerColor", typeof(String));
            dt.Columns.Add("iSubItemId", typeof(Int32));
            dt.Columns.Add("iRoomId", typeof(Int16));
            dt.Columns.Add("sTreatDesc", typeof(String));
            dt.Columns.Add("sTreatColor", typeof(String));

            DataRow dr;
            int j = 0;
            try
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    j = i;
                    line = lst[i];
                    // A line must have bStatus set, and both the adds line status and the activity
                    // status must equal 1.
                    if (line.bStatus && line.iAdds_LineStatus == 1 && line.iACT_Status == 1)
                        if (bHeadOffice || line.iItemId == iItemId)
                            if (iDeptId < 0 || (iDeptId > 0 && line.iDeptId == iDeptId))
                                if (iWorkerId <= 0 || line.iWorkerId == iWorkerId)
                                if (line.dtStart >= dtStart && line.dtEnd <= dtEnd)
                                {
                                    dr = dt.NewRow();                                    
                                    dr["iItemId"] = line.iItemId;
                                    dr["iOrderId"] = line.iOrderId;
                                    dr["iLineType"] = line.iLineType;
                                    dr["iAddsLineId"] = line.iAddsLineId;
                                    dr["iReservationLineId"] = line.iReservationLineId;
                                    dr["iIndex"] = line.iIndex;
                                    dr["iExtraId"] = line.iExtraId;
                                    dr["iDeptId"] = line.iDeptId;
                                    dr["iAddsQty"] = line.iAddsQty;
                                    dr["dtOrderStart"] = line.dtOrderStart;
                                    dr["dtOrderEnd"] = line.dtOrderEnd;
                                    dr["iActivityItemId"] = line.iActivityItemId;
                                    dr["iActivityId"] = line.iActivityId;
                                    dr["iTreatId"] = line.iTreatId;
                                    dr["iWorkerId"] = line.iWorkerId;
                                    dr["sActivityDesc"] = line.sActivityDesc;
                                    
                                    dr["iSort"] = line.iSort;
                                    dr["iActivityType"] = line.iActivityType;
                                    dr["dtStart"] = line.dtStart;
                                    dr["dtEnd"] = line.dtEnd;
                                    dr["iQty"] = line.iQty;
                                    dr["iClientId"] = line.iClientId;
                                    dr["sClientName"] = line.sClientName;
                                    dr["iOrderFlag"] = line.iOrderFlag;
                                    dr["bVIP"] = line.bVIP ? 1 : 0;
                                    dr["iHourDiff"] = line.iHourDiff;
                                    dr["bCoupon"] = line.bCoupon;
                                    dr["bCouponRecieved"] = line.bCouponRecieved;
                                    dr["bPaid"] = line.bPaid;
                                    dr["iRoomStatus"] = line.iRoomStatus;
                                    dr["sRemark"] = line.sRemark;
                                    dr["sAddsRemark"] = line.sAddsRemark;
                                    dr["bStatus"] = line.bStatus;
                                    dr["sExtraDesc"] = line.sExtraDesc;
                                    dr["sWorkerName"] = line.sWorkerName;
                                    dr["sWorkerColor"] = line.sWorkerColor;
                                    dr["iSubItemId"] = line.iSubItemId;
                                    dr["iRoomId"] = line.iRoomId;
                                    dr["sTreatDesc"] = line.sTreatDesc;
                                    dr["sTreatColor"] = line.sTreatColor;
                                    dt.Rows.Add(dr);
                                }
                }
            }
#pragma warning disable
            catch (Exception ex)
            {
                CLogger.LogErr("CActivitiesBoard_InMemList.dv", ex);
            }
#pragma warning restore

            return dt.DefaultView;
        }

        /// <summary>
        /// Returns unscheduled lines for one date as a DataSet. The cached set is returned whatever
        /// the arguments are while the dtLastRepl parameter has not advanced, so a new date or
        /// department takes effect only after that parameter moves. There is no catch, so query and
        /// client lookup errors reach the caller.
        /// </summary>
        public DataSet dvNotScheduled(bool bHeadOffice, Int16 iItemId, DateTime dtDate, Int16 iDeptId)
        {
            string sSQL;
            DateTime dtRepl = DateTime.Now;
            DateTime dtLastRepl = Convert.ToDateTime("2001-01-01");
            try
            {
                // Reads dtLastRepl, a different parameter from Fill's dtLastReplLocalTime. If the
                // read fails the value stays 2001-01-01, and the check below returns the cached
                // set, which is null on the very first call.
                dtLastRepl = _mdb.GetdtParam(_Token.iLoginItemId, "dtLastRepl");
            }
            catch
            {
            }

            if (dtLastRepl <= _dtLastRepl_NonScheduled)
                return _ds_NonScheduled;


            if (_sSQL_NonScheduled == "")
            {
                sSQL = _mdb.SQLQuery("ActivityMgr");
                string[] a = sSQL.Split(Convert.ToChar("~"));
                // Segment 2 of the same ActivityMgr text, cut once and kept with its placeholders.
                _sSQL_NonScheduled = a[2];

            }
            sSQL = _sSQL_NonScheduled;
            // Item and head-office values are taken from the token.
            sSQL = sSQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
            // @dtNow is set one day back from EZCommon.dt.Now() in date-only form. The window runs
            // from dtDate to the next day, so a dtDate of the 10th gives @dtStart the 10th and
            // @dtEnd the 11th.
            sSQL = sSQL.Replace("@dtNow", EZCommon.dt.Now().AddDays(-1).ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtStart", dtDate.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtDate.AddDays(1).ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@iDeptId", iDeptId.ToString());
            sSQL = sSQL.Replace("@iWalkInCustomer", 0.ToString());

            _ds_NonScheduled = _mdb.ds(sSQL); // nothing from cache because we need iReservationLineId in code . 
            // Rows with an empty client name are completed from the client cache under the token's
            // parent item. The result must carry sTels and bVIP columns, and the rows changed here
            // stay in the cached set.
            for (int i = 0; i < _ds_NonScheduled.Tables[0].Rows.Count; i++)
            {
                DataRow dr = _ds_NonScheduled.Tables[0].Rows[i];
                if (dr["sClientName"].ToString() == "")
                {
                    int iClientId = Convert.ToInt32(dr["iClientId"]);
                    // The cast requires the token's cache to be an EZBrain.Cash.CCash; any other
                    // implementation throws to the caller.
                    EZCommon.Cash_Interface.bxClientLight bxC = ((EZBrain.Cash.CCash)_Token.Cash).Clients.Get(_Token.iParentItemId, iClientId);
                    dr["sClientName"] = bxC.sFullName;
                    dr["sTels"] = bxC.sTel1;
                    dr["bVIP"] = bxC.bVIP;
                }
            }

            // Both stamps take the time captured at the start of the call, and only the second is
            // compared on the next call.
            _dtLastFill_NonScheduled = _dtLastRepl_NonScheduled = dtRepl;
            return _ds_NonScheduled;
        }
    }
}
