/*
 * Keeps an in-memory dictionary of board lines for priced extras that are timed or join
 * activities, and builds DataViews of bookings for an attractions board. Fill runs two SQL
 * templates, room extras first and then reservation extras, and merges their rows into the
 * dictionary by item, adds-line and index; dv then filters that dictionary by item, department and
 * date range, so Fill must run before dv returns anything. The methods ending in _ByCash never
 * read the dictionary: they build their rows from the token's cache, for a month (dv_ByCash) or a
 * single day. dvOneDay and dvOneDay_ExtrasView only forward to their _ByCash versions.
 */
using EZCommon;
using EZCommon.Cash_Interface;
using EZMisc;
using EZdb;
using System;
using System.Collections.Generic;
using System.Data;
using EZBrain;
using EZBrain.Cash;
using System.Linq;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Holds lines between calls, so repeated Fill calls update existing lines in place instead of
    /// rebuilding them; a line is never removed once added.
    /// </summary>
    public class CAttravtionsBoard_InMemoryList
    {
        EZMisc.CInfoToken _Token;
        EZdb.CMdb _mdb;
        DateTime _dtStartAt ;
        /// <summary>
        /// 2001-01-01 marks "never filled"; Fill compares against this exact value to choose the
        /// FIRST_FILL query blocks over the REG_FILL ones.
        /// </summary>
        DateTime _dtLastFill = Convert.ToDateTime("2001-01-01");
        /// <summary>
        /// Time of the last fill that was not forced; the skip check in Fill compares against it.
        /// </summary>
        DateTime _dtLastRepl = Convert.ToDateTime("2001-01-01");

        Dictionary<string, CAttractionsBoard_InMemoryList_Line> lst = new Dictionary<string, CAttractionsBoard_InMemoryList_Line>();

        /// <summary>
        /// Both templates stay empty until the first Fill loads them, and they are then reused on
        /// every later call.
        /// </summary>
        string _sSQL_RoomExtras= "";
        string _sSQL_ResExtras= "";

        /// <summary>
        /// Only stores its arguments; no query runs until Fill is called.
        /// </summary>
        public CAttravtionsBoard_InMemoryList(EZMisc.CInfoToken a_Token, EZdb.CMdb a_mdb, DateTime a_dtStartAt)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _dtStartAt = a_dtStartAt;
        }
        #region Private Functions
        /// <summary>
        /// Casts the token's cache to CCash, so the direct cast throws if the cache holds another
        /// type.
        /// </summary>
        private BCCash TokenCash
        {
            get { return (CCash)_Token.Cash; }
        }

        /// <summary>
        /// Builds the dictionary key from the three ids joined by "~"; GetLine and Fill must build
        /// it the same way or lookups miss.
        /// </summary>
        private string LineKey(short a_iItemId, int a_iAddsLineId, short a_iIndex)
        {
            return String.Format("{0}~{1}~{2}", a_iItemId, a_iAddsLineId, a_iIndex);
        }

        /// <summary>
        /// Uses the same "~" format as LineKey but with order id and line type, and serves only to
        /// group rows per order in dvOneDay_ByCash.
        /// </summary>
        private string OrderKey(short iItemId, int iOrderId, short iLineType)
        {
            return String.Format("{0}~{1}~{2}", iItemId, iOrderId, iLineType);
        }
        #endregion
        /// <summary>
        /// Runs a fill that is not forced, so it may return true at once without touching the
        /// database.
        /// </summary>
        public bool Fill()
        {
            bool bForceLoad = false;
            return Fill(bForceLoad);
        }
        /// <summary>
        /// Returns true when nothing needed loading or when both queries were read, and false after
        /// any exception, which is logged. Lines changed before the failure stay changed.
        /// </summary>
        public bool Fill(bool bForceLoad)
        {
            bool bRes = true;
            DataSet ds;
            int i;
            DateTime dtFill=DateTime.Now;
            // Stays at the sentinel when the parameter read fails. Once any fill that is not
            // forced has run, sentinel plus 10 seconds is earlier than _dtLastRepl, so a failed
            // read makes later calls skip.
            DateTime dtLastReplInDB  = Convert.ToDateTime("2001-01-01");

            string sSqlRoomExtrasRepl;
            string sSqlResExtrasRepl;

            try
            {
                // Outside desktop mode the compared value is _dtLastFill, which is never earlier
                // than _dtLastRepl, so the early return can only fire in desktop mode.
                if (_Token.eAppMode == EZCommon.AppMode.Desktop)
                { dtLastReplInDB = _mdb.GetdtParam(_Token.iLoginItemId, "dtLastReplLocalTime"); }
                else 
                { dtLastReplInDB = _dtLastFill; }
            }
            catch { }

            // The 10-second margin means the stored time must be at least 10 seconds older than
            // the last fill before Fill skips. With _dtLastRepl at 12:00:00, a stored 11:59:40
            // gives 11:59:50, which is not later, so Fill returns; a stored 11:59:55 gives
            // 12:00:05, so Fill reloads.
            if ( bForceLoad == false && dtLastReplInDB .AddSeconds(10 ) <= _dtLastRepl)
            {
                // לא צריך לעשות כלום, לא הייתה שום תוספת
                return true;
            }
            try
            {

                // Keeps one connection open across both queries; the finally block resets the flag
                // even when a query throws.
                _mdb.bKeepConnOpen = true;

                if (_sSQL_RoomExtras == "")
                {
                    // The named query text is split on "~", and only elements 2 and 3 are used, as
                    // the room and reservation templates. Text with fewer than four parts throws
                    // here and the fill fails.
                    string[] ar = _mdb.SQLQuery("AttractionsBoard").Split(Convert.ToChar("~"));
                    _sSQL_RoomExtras = ar[2];
                    _sSQL_ResExtras = ar[3];
                }

                // Placeholders are filled by plain text replacement. @dtRepl is the last fill time
                // minus one minute, cut to the minute, so a fill at 10:30:45 gives 10:29, and rows
                // changed in that overlap are read again.
                sSqlRoomExtrasRepl = _sSQL_RoomExtras
                    .Replace("@bHeadOffice", _Token.bHeadOfficeStation ? "1": "0")
                    .Replace("@iItemId", _Token.iItemId.ToString())
                    .Replace("@dtRepl", _dtLastFill.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"))
                    ;

                sSqlResExtrasRepl = _sSQL_ResExtras
                    .Replace("@bHeadOffice", _Token.bHeadOfficeStation ? "1" : "0")
                    .Replace("@iItemId", _Token.iItemId.ToString())
                    .Replace("@dtRepl", _dtLastFill.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm"))
                    ;

                // On the first fill, removing the FIRST_FILL comment markers turns the block they
                // enclose into live SQL; later fills do the same for the REG_FILL block, so each
                // template carries both variants.
                if (_dtLastFill == Convert.ToDateTime("2001-01-01"))
                {
                    sSqlRoomExtrasRepl = sSqlRoomExtrasRepl.Replace("@dtStart", _dtStartAt.ToString("yyyy-MM-dd"));
                    sSqlResExtrasRepl = sSqlResExtrasRepl.Replace("@dtStart", _dtStartAt.ToString("yyyy-MM-dd"));

                    sSqlRoomExtrasRepl = sSqlRoomExtrasRepl.Replace("/*FIRST_FILL", "");
                    sSqlRoomExtrasRepl = sSqlRoomExtrasRepl.Replace("FIRST_FILL*/", "");
                    sSqlResExtrasRepl = sSqlResExtrasRepl.Replace("/*FIRST_FILL", "");
                    sSqlResExtrasRepl = sSqlResExtrasRepl.Replace("FIRST_FILL*/", "");

                }
                else
                {
                    sSqlRoomExtrasRepl = sSqlRoomExtrasRepl.Replace("/*REG_FILL", "");
                    sSqlRoomExtrasRepl = sSqlRoomExtrasRepl.Replace("REG_FILL*/", "");
                    sSqlResExtrasRepl = sSqlResExtrasRepl.Replace("/*REG_FILL", "");
                    sSqlResExtrasRepl = sSqlResExtrasRepl.Replace("REG_FILL*/", "");
                }

                // Reservation data is queried first, but the loop below handles the room set
                // first.
                DataSet dsRes = _mdb.ds(sSqlResExtrasRepl);
                DataSet dsRoom = _mdb.ds(sSqlRoomExtrasRepl);

                var RoomName = TokenCash.tblSIRoomsNames.Get(_Token.iItemId);
                var Joins_AllSides = TokenCash.tblJoins.Get(_Token.iItemId, eJoinType_t.ActivitiesJoinColor);

                CAttractionsBoard_InMemoryList_Line Line = null;
                // Pass 0 reads room extras and pass 1 reads reservation extras, so when both
                // return the same key the reservation values overwrite the room values.
                for (int iCurrDS = 0; iCurrDS < 2; iCurrDS++ )
                {
                     ds = (iCurrDS == 0 ? dsRoom : dsRes);
                    // A null DataSet skips its pass, but a DataSet with no tables throws at
                    // Tables[0].
                    for (i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i];
                        short iItemId = Convert.ToInt16( dr["iItemId"]);
                        short iExtraId = Convert.ToInt16(dr["iExtraId"]);
                        var ItemExtrasPriceList = TokenCash.ItemExtrasPriceList.Get(iItemId, iExtraId);

                        bool bTiming = ItemExtrasPriceList.bTiming;
                        bool bIsJoinActivity = ItemExtrasPriceList.bIsJoinActivity;

                        // Rows whose price-list entry is neither timed nor a join activity never
                        // enter the dictionary.
                        if(!(bTiming || bIsJoinActivity))
                        { continue; }

                        int iAddsLineId = Convert.ToInt32(dr["iAddsLineId"]); ;
                        short iIndex = Convert.ToInt16(dr["iIndex"]);

                        // Looks up an existing line so repeated fills update it and do not call
                        // Add with a key that is already present.
                        Line = GetLine(iItemId, iAddsLineId, iIndex);

                        if (Line == null)
                        {
                            Line = new CAttractionsBoard_InMemoryList_Line();
                            Line.iItemId = iItemId;
                            Line.iAddsLineId = iAddsLineId;
                            Line.iIndex = iIndex;
                            lst.Add(LineKey(Line.iItemId, Line.iAddsLineId, Line.iIndex), Line);
                        }

                        // Every data field is overwritten from the row on each fill, including
                        // iRoomStatus set earlier by SetOrderStatus.
                        Line.iLineType = Convert.ToInt16(dr["iLineType"]);
                        Line.iOrderId = Convert.ToInt32(dr["iOrderId"]);
                        Line.iO_Flag= Convert.ToInt32(dr["iFlag"]);

                        Line.dtStart = Convert.ToDateTime(dr["dtStart"]);
                        Line.dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                        Line.iAddsQty = Convert.ToInt16(dr["iAddsQty"]);
                        Line.iQty = Convert.ToInt16(dr["iQty"]);
                        Line.iRoomStatus = Convert.ToInt16(dr["iRoomStatus"]);
                        Line.bPaid = Convert.ToBoolean(dr["bPaid"]);
                        Line.iLineStatus = Convert.ToInt16 (dr["iLineStatus"]);
                        Line.iExtraId = Convert.ToInt16(dr["iExtraId"]);
                        Line.iClientId = Convert.ToInt32(dr["iClientId"]);
                        Line.iAgentId = Convert.ToInt16(dr["iAgentId"]);
                        Line.sTiming = dr["sAdds"].ToString();

                        // An error reading the price list here is swallowed, so that line keeps
                        // its earlier department values and the fill goes on.
                        try
                        {
                            Line.iDeptId = ItemExtrasPriceList.iExtraType;
                            Line.iSubDeptId = ItemExtrasPriceList.iSubDeptId;
                            // A zero sub-department falls back to the department; for department 4
                            // with sub-department 0 the line gets 4 as its sub-department.
                            if (Line.iSubDeptId == 0 && Line.iDeptId > 0)
                            { Line.iSubDeptId = Line.iDeptId; }
                        }
                        catch { }

                        // Builds a comma-wrapped list of join ids such as ",3,7,", so the search
                        // for ",3," in dv matches whole ids only and not 13.
                        foreach (var join in TokenCash.tblJoins.Get(Line.iItemId, eJoinType_t.ActivitiesJoinColor, Line.iExtraId))
                        {
                            if (Line.sProfitCntrList.Length == 0)
                            { Line.sProfitCntrList = ","; }
                            Line.sProfitCntrList += join.iRightId + ",";
                        }
                    }
                }

                // A forced fill does not move _dtLastRepl, so it does not change when the next
                // unforced call may skip.
                if (!bForceLoad)
                { _dtLastRepl = dtFill; }

                // Moves the @dtRepl window forward for the next fill, and also ends first-fill
                // mode.
                _dtLastFill = dtFill;

            }
            catch (Exception ex)
            {
                // Only the exception is logged; bRes becomes false and the caller sees the failure
                // only through the return value.
                CLogger.LogErr("CAttravtionsBoard_InMemoryList.Fill", ex);
                bRes = false;
            }
            finally { _mdb.bKeepConnOpen = false; }
            return bRes;
        }
        /// <summary>
        /// Returns null when the key is absent; the key is built twice, once for the check and once
        /// for the read.
        /// </summary>
        public CAttractionsBoard_InMemoryList_Line GetLine(short iItemId, int iAddsLineId, short iIndex)
        {
            if (lst.ContainsKey(LineKey(iItemId, iAddsLineId, iIndex)))
            { return lst[LineKey(iItemId, iAddsLineId, iIndex)]; }
            return null;
        }
        /// <summary>
        /// Scans every line and sets the status on each one matching item, order and line type;
        /// when none match nothing changes.
        /// </summary>
        public void SetOrderStatus(short iItemId, int iOrderId, short iLineType, short iRoomStatus)
        {
            foreach (var line in lst.Values)
            {
                if (line.iItemId == iItemId && line.iOrderId == iOrderId && line.iLineType == iLineType)
                {
                    line.iRoomStatus = iRoomStatus;
                }
            }
        }
        /// <summary>
        /// Builds rows from the cached managed adds for the month and year of dtStart, not from the
        /// dictionary; dtEnd is not read.
        /// </summary>
        public DataView dv_ByCash(bool bHeadOffice, short iItemId, DateTime dtStart, DateTime dtEnd, short iDeptId, string sLstDepts, string sProfitCntr)
        {

            DataTable dt = new DataTable();
            dt.Columns.Add("iItemId", typeof(Int16));
            dt.Columns.Add("iOrderId", typeof(Int32));
            dt.Columns.Add("iLineType", typeof(Int16));
            dt.Columns.Add("iAddsLineId", typeof(Int32));
            dt.Columns.Add("iIndex", typeof(Int16));

            dt.Columns.Add("dtStart", typeof(DateTime));
            dt.Columns.Add("dtEnd", typeof(DateTime));
            dt.Columns.Add("iAddsQty", typeof(Int16));
            dt.Columns.Add("iQty", typeof(Int16));
            dt.Columns.Add("iRoomStatus", typeof(Int16));
            dt.Columns.Add("iSubDeptId", typeof(Int16));

            DataRow dr;

            List<bxAddsMnged> AddsMnged = null;

            // At head office the lists of all items in _Token.lstItems are appended into the first
            // list returned; otherwise only the given item is read.
            if (bHeadOffice)
            {
                foreach (var items in _Token.lstItems)
                {
                    if (AddsMnged == null)
                    { AddsMnged = _Token.Cash.AddsMnged.Get(items.iItemId, dtStart.Year, dtStart.Month); }
                    else
                    {
                        foreach (var item in _Token.Cash.AddsMnged.Get(items.iItemId, dtStart.Year, dtStart.Month))
                        { AddsMnged.Add(item); }
                    }
                }
            }
            else
            { AddsMnged = TokenCash.AddsMnged.Get(iItemId, dtStart.Year, dtStart.Month); }

            foreach (var Line in AddsMnged)
            {
                bool bUsingDept = true;
                // Any negative department id turns the department filter off.
                if (iDeptId > -1)
                {
                    var _bxItemExtrasPriceList = TokenCash.ItemExtrasPriceList.Get(Line.iItemId, Line.iExtraId);

                    // A non-empty sLstDepts must be comma-wrapped, such as ",2,5,"; when it is
                    // set, only list membership counts and iDeptId itself is not compared.
                    if (sLstDepts.Length > 0)
                    { bUsingDept = sLstDepts.IndexOf("," + _bxItemExtrasPriceList.iExtraType.ToString() + ",") > -1; }
                    else
                    { bUsingDept = (_bxItemExtrasPriceList.iExtraType == iDeptId); }
                }

                // When a profit centre is given and iDeptId is positive, this result replaces the
                // department result: the line is kept only if its joins include iDeptId.
                if (bUsingDept && iDeptId > 0 && sProfitCntr.Length>0)
                {

                    string sProfitCntrList = "";
                    foreach (var join in TokenCash.tblJoins.Get(Line.iItemId, eJoinType_t.ActivitiesJoinColor, Line.iExtraId))
                    {
                        if (sProfitCntrList.Length == 0)
                        { sProfitCntrList = ","; }
                        sProfitCntrList += join.iRightId + ",";
                    }
                    bUsingDept = iDeptId > 0 && sProfitCntrList.IndexOf("," + iDeptId.ToString() + ",") > -1;
                }

                if (bUsingDept)
                {
                    // Cached adds carry a single date, so start and end both get dtValue, index,
                    // room status and sub-department are 0, and both quantity columns get iQty.
                    dr = dt.NewRow();
                    dr["iItemId"] = Line.iItemId;
                    dr["iOrderId"] = Line.iOrderId;
                    dr["iLineType"] = Line.iLineType;
                    dr["iAddsLineId"] = Line.iLineId;
                    dr["iIndex"] = 0;
                    dr["dtStart"] = Line.dtValue;
                    dr["dtEnd"] = Line.dtValue;
                    dr["iAddsQty"] = Line.iQty;
                    dr["iQty"] = Line.iQty;
                    dr["iRoomStatus"] = 0;
                    dr["iSubDeptId"] = 0;
                    dt.Rows.Add(dr);
                }
            }
            return dt.DefaultView;
        }
        /// <summary>
        /// Builds the same columns as dv_ByCash, but from the dictionary loaded by Fill.
        /// </summary>
        public DataView dv(bool bHeadOffice, short iItemId, DateTime dtStart, DateTime dtEnd, short iDeptId, string sLstDepts, string sProfitCntr)
        {

            DataTable dt = new DataTable();
            dt.Columns.Add("iItemId", typeof(Int16));
            dt.Columns.Add("iOrderId", typeof(Int32));
            dt.Columns.Add("iLineType", typeof(Int16));
            dt.Columns.Add("iAddsLineId", typeof(Int32));
            dt.Columns.Add("iIndex", typeof(Int16));

            dt.Columns.Add("dtStart", typeof(DateTime));
            dt.Columns.Add("dtEnd", typeof(DateTime));
            dt.Columns.Add("iAddsQty", typeof(Int16));
            dt.Columns.Add("iQty", typeof(Int16));
            dt.Columns.Add("iRoomStatus", typeof(Int16));
            dt.Columns.Add("iSubDeptId", typeof(Int16));

            int i;
            try
            {
                i = lst.Values.Count;

                DataRow dr;
                foreach (var Line in lst.Values)
                {
                    // Only lines with status 1 are shown.
                    if (Line.iLineStatus != 1)
                        continue;

                    // At head office lines of every item pass; otherwise only lines of iItemId.
                    if(!bHeadOffice && Line.iItemId != iItemId)
                        continue;

                    // When iDeptId is -1 or lower this filter is off. Otherwise a line passes if
                    // its department equals a positive iDeptId, its profit-centre list holds
                    // iDeptId, or sLstDepts holds its department. With iDeptId 0 and an empty
                    // sLstDepts every line is dropped.
                    if (iDeptId >-1 &&
                        !(  (iDeptId >0 && Line.iDeptId == iDeptId) ||
                            (iDeptId >0 && Line.sProfitCntrList.IndexOf("," + iDeptId.ToString() + ",") > -1) ||
                            (sLstDepts.Length>0 &&  sLstDepts.IndexOf("," + Line.iDeptId.ToString() + ",") > -1)
                        )
                        )
                        continue;

                    // Keeps lines that start on or after dtStart and end strictly before dtEnd, so
                    // a line ending exactly at dtEnd is left out.
                    if (Line.dtStart < dtStart || Line.dtEnd >= dtEnd)
                        continue;
                    dr = dt.NewRow();
                    dr["iItemId"] = Line.iItemId;

                    dr["iOrderId"] = Line.iOrderId;
                    dr["iLineType"] = Line.iLineType;
                    dr["iAddsLineId"] = Line.iAddsLineId;
                    dr["iIndex"] = Line.iIndex;

                    dr["dtStart"] = Line.dtStart;
                    dr["dtEnd"] = Line.dtEnd;
                    dr["iAddsQty"] = Line.iAddsQty;
                    dr["iQty"] = Line.iQty;
                    dr["iRoomStatus"] = Line.iRoomStatus;
                    dr["iSubDeptId"] = Line.iSubDeptId;

                    dt.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            { CLogger.LogErr("CAttravtionsBoard_InMemoryList.dv1", ex); }
            // After a logged exception the rows added so far are still returned.
            return dt.DefaultView;
        }
        /// <summary>
        /// Groups the day's cached managed adds into one row per order (item, order id, line type),
        /// totalling quantity per department inside the row.
        /// </summary>
        public DataView dvOneDay_ByCash(bool bHeadOffice, short iItemId, DateTime dtDate, short iDeptId, string sLstDepts, string sProfitCntr, eAttrBoard_CalcPersonsToOrderBy_t eAttrBoard_CalcPersonsToOrderBy)
        {
            DataRow dr;
            bxItemExtrasPriceList _bxItemExtrasPriceList;
            DataTable dt = new DataTable();
            dt.Columns.Add("iItemId", typeof(Int16));
            dt.Columns.Add("iOrderId", typeof(Int32));
            dt.Columns.Add("iLineType", typeof(Int16));
            dt.Columns.Add("iClientId", typeof(Int32));
            dt.Columns.Add("sFullName", typeof(String));

            dt.Columns.Add("iQty", typeof(Int16));
            dt.Columns.Add("iAgentId", typeof(Int16));
            dt.Columns.Add("iRoomStatus", typeof(Int16));
            dt.Columns.Add("bPaid", typeof(bool));
            dt.Columns.Add("sQty_GroupBy_Dept", typeof(string));


            // Maps each OrderKey to its row so later lines of the same order update that row.
            Dictionary<string, DataRow> sessions = new Dictionary<string, DataRow>();

            List<bxAddsMnged> AddsMnged = null;

            if (bHeadOffice)
            {
                foreach (var items in _Token.lstItems)
                {
                    if (AddsMnged == null)
                    { AddsMnged = _Token.Cash.AddsMnged.Get(items.iItemId, dtDate); }
                    else
                    {
                        foreach (var item in _Token.Cash.AddsMnged.Get(items.iItemId, dtDate))
                        { AddsMnged.Add(item); }
                    }
                }
            }
            else
            { AddsMnged = TokenCash.AddsMnged.Get(iItemId, dtDate); }



            foreach (var Line in AddsMnged)
            {
                bool bUsingDept = true;
                _bxItemExtrasPriceList = TokenCash.ItemExtrasPriceList.Get(Line.iItemId, Line.iExtraId);
                // A line passes when its department equals iDeptId or appears in the comma-wrapped
                // sLstDepts.
                if (iDeptId > -1)
                {
                    bUsingDept = (_bxItemExtrasPriceList.iExtraType == iDeptId
                        || (sLstDepts.Length > 0 && sLstDepts.IndexOf("," + _bxItemExtrasPriceList.iExtraType.ToString() + ",") > -1)
                        );
                }
                
                // When a profit centre is given and iDeptId is positive, the line must also have
                // iDeptId among its join ids; this result replaces the department result.
                if (bUsingDept && iDeptId >0 && sProfitCntr.Length>0)
                {

                    string sProfitCntrList = "";
                    foreach (var join in TokenCash.tblJoins.Get(Line.iItemId, eJoinType_t.ActivitiesJoinColor, Line.iExtraId))
                    {
                        if (sProfitCntrList.Length == 0)
                        { sProfitCntrList = ","; }
                        sProfitCntrList += join.iRightId + ",";
                    }
                    bUsingDept = iDeptId > 0 && sProfitCntrList.IndexOf("," + iDeptId.ToString() + ",") > -1;
                }

                if (bUsingDept)
                {
                    // The first line of an order creates the row with its own quantity, client,
                    // agent, paid flag and parent room status.
                    string sKey = OrderKey(Line.iItemId, Line.iOrderId, Line.iLineType);
                    if (!sessions.ContainsKey(sKey))
                    {
                        dr = dt.NewRow();
                        dr["iItemId"] = Line.iItemId;
                        dr["iOrderId"] = Line.iOrderId;
                        dr["iLineType"] = Line.iLineType;
                        dr["iClientId"] = Line.iParentClientId;
                        dr["iQty"] = Line.iQty;

                        // Per-department totals are stored as "dept;qty" entries joined by "~",
                        // such as "3;2~5;4".
                        dr["sQty_GroupBy_Dept"] = _bxItemExtrasPriceList.iExtraType.ToString()  + ";"+ Line.iQty.ToString() ;


                        dr["iAgentId"] = Line.iAgentId;
                        dr["iRoomStatus"] = Line.iParentRoomStatus;
                        dr["bPaid"] = (Line.bPaid ? 1 : 0);

                        dt.Rows.Add(dr);
                        sessions.Add(sKey, dr);
                    }
                    else
                    {
                        // The stored string is parsed back into a dictionary, updated with this
                        // line, and written out again.
                        dr = sessions[OrderKey(Line.iItemId, Line.iOrderId, Line.iLineType)];

                        Dictionary<int, int> AllDeptsCount = new Dictionary<int, int>();
                        
                        // Each entry must hold a department and a quantity split by ";"; the same
                        // department twice in the string would make Add throw.
                        foreach (var DeptString in dr["sQty_GroupBy_Dept"].ToString().Split(Convert.ToChar("~")))
                        {
                            var a = DeptString.Split(Convert.ToChar(";"));
                            int iDeptIdA = Convert.ToInt32(a[0]);
                            int iDeptQty = Convert.ToInt32(a[1]);

                            AllDeptsCount.Add(iDeptIdA, iDeptQty);
                        }
                        // Adds this line's quantity to its department. Lines of department 3 with
                        // quantity 2, then department 5 with 4, then department 3 with 1 give
                        // "3;3~5;4".
                        if (AllDeptsCount.ContainsKey(_bxItemExtrasPriceList.iExtraType ))
                        {

                            AllDeptsCount[_bxItemExtrasPriceList.iExtraType] = AllDeptsCount[_bxItemExtrasPriceList.iExtraType ] + Line.iQty ;
                        }
                        else
                        {
                            AllDeptsCount.Add(_bxItemExtrasPriceList.iExtraType,Line.iQty);
                        }
                        // In Count mode iQty becomes the largest department total, so two lines of
                        // department 3 with quantity 2 each give 4. In the other mode it is the
                        // largest single line, giving 2.
                        if (eAttrBoard_CalcPersonsToOrderBy == eAttrBoard_CalcPersonsToOrderBy_t.Count)
                        {
                            foreach (var DeptCount in AllDeptsCount)
                            {
                                if (Convert.ToInt32(dr["iQty"]) <DeptCount.Value)
                                {
                                    dr["iQty"] = DeptCount.Value;
                                }
                            }
                        }
                        else
                        {
                            if (Convert.ToInt16(dr["iQty"]) < Line.iQty)
                            { dr["iQty"] = Line.iQty; }
                        }
                        // Rebuilt from the dictionary, so the entries follow the order in which
                        // departments were added.
                        dr["sQty_GroupBy_Dept"] = "";

                        foreach (var DeptCount in AllDeptsCount)
                        {
                            if (dr["sQty_GroupBy_Dept"].ToString().Length > 0)
                            { dr["sQty_GroupBy_Dept"] += "~"; }

                            dr["sQty_GroupBy_Dept"] += DeptCount.Key.ToString() + ";" + DeptCount.Value.ToString(); 
                        }

                        // Keeps the lowest parent room status among the order's lines.
                        int iRoomStatus = Line.iParentRoomStatus;
                        if (iRoomStatus < Convert.ToInt16(dr["iRoomStatus"]))
                        { dr["iRoomStatus"] = iRoomStatus; }
                    }
                }

            }
            return dt.DefaultView;

        }
        /// <summary>
        /// Forwards to dvOneDay_ByCash with the same arguments.
        /// </summary>
        public DataView dvOneDay(bool bHeadOffice, short iItemId, DateTime dtDate, short iDeptId, string sLstDepts, string sProfitCntr, eAttrBoard_CalcPersonsToOrderBy_t eAttrBoard_CalcPersonsToOrderBy)
        { return dvOneDay_ByCash(bHeadOffice, iItemId, dtDate, iDeptId, sLstDepts, sProfitCntr, eAttrBoard_CalcPersonsToOrderBy); }
        /// <summary>
        /// Lines equal in item, order, line type, status, extra and timing text get the same key
        /// and are merged in the extras view.
        /// </summary>
        private string sLineKey(bxAddsMnged Line)
        {
            return String.Format("{0}~{1}~{2}~{3}~{4}~{5}", Line.iItemId, Line.iOrderId, Line.iLineType, Line.iLineStatus, Line.iExtraId, Line.sTiming);
        }
        /// <summary>
        /// Builds a row per extra line for one day and a row per activity session. It runs three
        /// passes: it merges duplicate lines, writes rows for lines (one per session for activity
        /// lines), then writes rows for sessions that no line used.
        /// </summary>
        public DataView dvOneDay_ExtrasView_ByCash(bool bHeadOffice, short iItemId, DateTime dtDate, short iDeptId , Dictionary<short, short> lstDepts)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("iItemId", typeof(Int16));
            dt.Columns.Add("iOrderId", typeof(Int32));
            dt.Columns.Add("iLineType", typeof(Int16));
            dt.Columns.Add("iClientId", typeof(Int32));
            dt.Columns.Add("sExtraName", typeof(String));

            dt.Columns.Add("iQty", typeof(Int16));
            dt.Columns.Add("iRoomStatus", typeof(Int16));
            dt.Columns.Add("iExtraId", typeof(Int32));
            dt.Columns.Add("sTiming", typeof(String));
            dt.Columns.Add("dtValue", typeof(DateTime));
            dt.Columns.Add("dtStart", typeof(DateTime));
            dt.Columns.Add("dtEnd", typeof(DateTime));
            dt.Columns.Add("iO_Flag", typeof(Int32));
            dt.Columns.Add("bPaid", typeof(bool));

            DataRow dr;

            List<bxAddsMnged> AddsMnged = null;

            // At head office the day lists of all items are appended into the first list returned.
            if (bHeadOffice)
            {
                foreach (var items in _Token.lstItems)
                {
                    if (AddsMnged == null)
                    { AddsMnged = _Token.Cash.AddsMnged.Get(items.iItemId, dtDate); }
                    else 
                    {
                        foreach (var item in _Token.Cash.AddsMnged.Get(items.iItemId, dtDate))
                        { AddsMnged.Add(item); }
                    }
                }
            }
            else
            { AddsMnged = TokenCash.AddsMnged.Get(iItemId, dtDate); }

            // Indexes the day's sessions by item id, then by adds-line id, so a line finds its
            // sessions in two lookups.
            Dictionary<short, Dictionary<int, CCash_Index<bxActivities>>> dicActivitys = new Dictionary<short, Dictionary<int, CCash_Index<bxActivities>>>();


            List<bxActivities> Activities = null;

            // Only sessions with status 1 are indexed; the status is changed to 999 below once a
            // line row uses the session.
            if (bHeadOffice)
            {
                foreach (var items in _Token.lstItems)
                {
                    if (Activities == null)
                    { Activities = _Token.Cash.Activities.Get(items.iItemId, dtDate).Where(a => a.iStatus == 1).ToList(); }
                    else
                    {
                        foreach (var item in _Token.Cash.Activities.Get(items.iItemId, dtDate).Where(a => a.iStatus == 1))
                        { Activities.Add(item); }
                    }
                }
            }
            else
            {Activities = TokenCash.Activities.Get(iItemId, dtDate).Where(item => item.iStatus == 1).ToList();}


            foreach (var act in Activities)
            {
                if (!dicActivitys.ContainsKey(act.iItemId))
                { dicActivitys.Add(act.iItemId, new Dictionary<int, CCash_Index<bxActivities>>()); }

                if (!dicActivitys[act.iItemId].ContainsKey(act.iAddsLineId))
                { dicActivitys[act.iItemId].Add(act.iAddsLineId, new CCash_Index<bxActivities>()); }

                    dicActivitys[act.iItemId][act.iAddsLineId ].LinePoiters.Add(act);
            }


            // The first line with a given key keeps the summed quantity, and each later duplicate
            // gets status 0 so the next pass skips it. Lines of quantity 2 and 3 with the same key
            // leave one line of quantity 5.
            Dictionary<string, bxAddsMnged> JoinRecords = new Dictionary<string, bxAddsMnged>();
            foreach (var Line in AddsMnged)
            {

                string sKey = sLineKey(Line);
                if (JoinRecords.ContainsKey(sKey))
                {
                    JoinRecords[sKey].iQty += Line.iQty;
                    Line.iLineStatus = 0;
                    continue;
                }
                else
                { JoinRecords.Add(sKey, Line); }

            }



            // Skips the merged duplicates, and also any line whose status was already 0.
            foreach (var Line in AddsMnged)
            {
                if (Line.iLineStatus == 0)
                    continue;

                bool bUsingDept = true;
                // Department filter uses the keys of lstDepts; a negative iDeptId turns it off.
                if (iDeptId > -1)
                {
                    var _bxItemExtrasPriceList = TokenCash.ItemExtrasPriceList.Get(Line.iItemId, Line.iExtraId);
                    bUsingDept = (_bxItemExtrasPriceList.iExtraType == iDeptId
                        || lstDepts.ContainsKey(_bxItemExtrasPriceList.iExtraType)
                        );
                }

                if (bUsingDept)
                {



                    List<bxActivities> Activities_Filteres_BySessions = null;

                    // Sessions are matched to activity lines by the line's iLineId, used as the
                    // adds-line id of the index.
                    if (Line.bActivity && dicActivitys.ContainsKey(Line.iItemId) && dicActivitys[Line.iItemId].ContainsKey(Line.iLineId))
                    {
                        Activities_Filteres_BySessions = dicActivitys[Line.iItemId][Line.iLineId].LinePoiters;
                    }


                    // A timed line gives one row; an activity line with indexed sessions gives one
                    // row per session; any other line gives one row.
                    int loopsCount = (Line.bTiming ? 1 :
                        Activities_Filteres_BySessions != null && Activities_Filteres_BySessions.Count > 0
                        ? Activities_Filteres_BySessions.Count
                        : 1);
                    ;
                    for (int i2 = 0; i2 < loopsCount; i2++)
                    {
                        dr = dt.NewRow();
                        dr["iItemId"] = Line.iItemId;
                        dr["iExtraId"] = Line.iExtraId;
                        dr["iLineType"] = Line.iLineType;
                        dr["iOrderId"] = Line.iOrderId;
                        // For session rows, quantity, start and end come from the session;
                        // otherwise they come from the line, with start and end both set to
                        // dtValue.
                        dr["iQty"] = (Line.bTiming || Activities_Filteres_BySessions == null? Line.iQty : Activities_Filteres_BySessions[i2].iQty);
                        dr["sTiming"] = Line.sTiming;
                        dr["iRoomStatus"] = Line.iParentRoomStatus;
                        dr["dtStart"] = dr["dtValue"] = (Line.bTiming || Activities_Filteres_BySessions == null? Line.dtValue : Activities_Filteres_BySessions[i2].dtStart);
                        dr["dtEnd"] = (Line.bTiming || Activities_Filteres_BySessions == null ? Line.dtValue : Activities_Filteres_BySessions[i2].dtEnd);

                        dr["iClientId"] = Line.iParentClientId;
                        dr["iO_Flag"] = Line.O_iFlag;
                        dr["bPaid"] = Line.bPaid;

                        // Marks the session as used so the last pass does not write a second row
                        // for it.
                        if (Activities_Filteres_BySessions != null )
                        { 
                            Activities_Filteres_BySessions[i2].iStatus = 999;
                        }
                        
                        dt.Rows.Add(dr);
                    }
                }
            }


            // An exception in this pass is logged, and the rows built so far are still returned.
            try
            {
                foreach (Dictionary<int, CCash_Index<bxActivities>> OneItem in dicActivitys.Values)
                {
                    foreach ( CCash_Index<bxActivities> OneAdds in OneItem.Values)
                    {
                        foreach (var Activity in OneAdds.LinePoiters)
                        {
                            // Sessions left unmarked belong to no shown line, so each gets a row
                            // built from its adds record and its order.
                            if (Activity.iStatus != 999)
                            {
                                var Adds = TokenCash.Adds.Get(Activity.iItemId, Activity.iAddsLineId);
                                bxReservations bxReservation = null;
                                // A reservation is read only when the adds record points to one;
                                // without it the room status comes from the order.
                                if (Adds.iReservationLineId > 0)
                                { bxReservation = TokenCash.ResLines.Get(Activity.iItemId, Adds.iReservationLineId); }

                                var bxOrder = TokenCash.Orders.Get(Activity.iItemId, Adds.iOrderId, Adds.iLineType);

                                // Sessions whose order, or whose reservation when present, is not
                                // status 1 are left out.
                                if (bxOrder.iStatus != 1)
                                    continue;

                                if (bxReservation != null && bxReservation.iLineStatus != 1)
                                    continue;

                                dr = dt.NewRow();
                                dr["iItemId"] = Adds.iItemId;
                                dr["iExtraId"] = Adds.iExtraId;
                                dr["iLineType"] = Adds.iLineType;
                                dr["iOrderId"] = Adds.iOrderId;
                                dr["iQty"] = Activity.iQty;
                                dr["sTiming"] = "";
                                // These rows get empty timing text and no dtValue, unlike the line
                                // rows.
                                dr["iRoomStatus"] = (bxReservation == null ? bxOrder.iRoomStatus : bxReservation.iRoomStatus);
                                dr["dtStart"] = Activity.dtStart;
                                dr["dtEnd"] = Activity.dtEnd;

                                dr["iClientId"] = bxOrder.iClientId;
                                dr["iO_Flag"] = bxOrder.iFlag;
                                dr["bPaid"] = bxOrder.bPaid;

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }

            catch(Exception ex)
            { CLogger.LogErr("" , ex); }
            return dt.DefaultView;



        }
        /// <summary>
        /// Forwards to dvOneDay_ExtrasView_ByCash with the same arguments.
        /// </summary>
        public DataView dvOneDay_ExtrasView( bool bHeadOffice, short iItemId, DateTime dtDate, short iDeptId, Dictionary<short, short> lstDepts)
        { return dvOneDay_ExtrasView_ByCash( bHeadOffice, iItemId, dtDate, iDeptId, lstDepts); }



    }
}
