/*
 * Builds a dining-room report for one date: for each reservation line it counts how many adults
 * and children take each meal type, then renders the counts as XML. Init loads the meal types once
 * and empties the shared room list. Fill then merges the rows of four queries into that list; rows
 * that share a sub item, order and reservation line add into one line. GetXml sorts the list by
 * block order and writes each room's meal counts followed by per-meal totals. Init must run before
 * Fill, and Fill before GetXml.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using EZBrain;
using EZCommon;
using EZdb;
using EZMisc;

namespace MidaLia.MyClasses {

    /// <summary>
    /// Orders report lines by their iBlockSort value, converted to Int32, using a culture-aware
    /// Comparer; GetXml passes it to ArrayList.Sort.
    /// </summary>
    public class CustomComparer : IComparer {
        public int Compare(object x, object y) {
            return _comparer.Compare(Convert.ToInt32(((CDinningRoomRpt_Line)x).iBlockSort), Convert.ToInt32(((CDinningRoomRpt_Line)y).iBlockSort));
        }
        private Comparer _comparer = new System.Collections.Comparer(System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Holds the report lines for one date in _lstRooms. It also holds the meal-type layout that
    /// sizes each line's meal array, and two lookup tables that are loaded lazily and kept for the
    /// life of the instance.
    /// </summary>
    public class CDinningRoomRpt {

        #region Params
        private CSettings _Settings;
        private EZdb.CMdb _mdb;
        /// <summary>
        /// Meal-type headers; their count sets the length of every line's aaMeals array, and
        /// GetMealTypeIndex maps a meal or extra to a slot in it.
        /// </summary>
        private CMealsTypes _MealsTyps;
        /// <summary>
        /// Report lines of type CDinningRoomRpt_Line, searched by GetLine and sorted in place by
        /// GetXml.
        /// </summary>
        private ArrayList _lstRooms;
        /// <summary>
        /// Caches of SubItems and tblSIRoomsNames rows used by SetSubItemName; Init does not reset
        /// them, so they keep the data read on first use.
        /// </summary>
        private DataSet _dsSubItems;
        private DataSet _dsRoomNames;
        #endregion

        #region CTor
        public CDinningRoomRpt(CSettings a_Settings) {
            _Settings = a_Settings;
            _mdb = _Settings.mdb;
        }
        /// <summary>
        /// Loads the meal types only on the first call, so later calls keep the same headers and
        /// only empty the room list. Fill does not clear the list itself, so calling Fill twice
        /// without Init adds the second day's counts onto the first.
        /// </summary>
        public void Init() {
            if (_MealsTyps == null) {
                _MealsTyps = new CMealsTypes();
                // Meal types are loaded with the current time from dt.Now(), not with the date
                // later passed to Fill.
                _MealsTyps.Fill(_Settings.Token.iItemId, new EZdb.CDBInterface(_mdb), _Settings.Token.eLang, dt.Now(), eRpt_t.CMealsTypes);
            }
            if (_lstRooms == null)
                _lstRooms = new ArrayList();
            else
                _lstRooms.Clear();
        }
        #endregion

        #region Fill
        /// <summary>
        /// Merges four sources into _lstRooms for dtDate: board meals from DailyStatus, kitchen
        /// extras, satellite extras attributed to their main room, and call-center orders. Any
        /// exception outside the call-center lookup ends the whole fill in the outer catch, leaving
        /// the lines added up to that point.
        /// </summary>
        public void Fill(DateTime dtDate) {
            CRoomMeal oRoomMeal;
            CDinningRoomRpt_Line oDinningRoomRoom;
            string sSql;
            DataSet ds;
            string[] saTemp;
            int iOrderId, iSubItemId;
            short iRoomId, iResLineId, iBlockSort, iAdults, iChilds, iExtraType, iExtraId;
            int iIndex;
            string sClientName, sRemark;
            bool bDepartToday = false;
            try {
                //breakfast root
                sSql = _mdb.SQLQuery("DailyStatus");
                // Placeholders are replaced as plain text; the date is always written as
                // yyyy-MM-dd whatever the current culture is.
                sSql = sSql.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                sSql = sSql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                sSql = sSql.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                // The query text holds several statements separated by '~'; this pass uses the
                // fourth one (index 3).
                saTemp = sSql.Split(Convert.ToChar("~"));
                sSql = saTemp[3];
                ds = _mdb.ds(sSql);
                for (int iIdx = 0; iIdx < ds.Tables[0].Rows.Count; iIdx++) {
                    int iPriceIncludeId = 0;
                    
                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iOrderId"]);
                    iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iSubItemId"]);
                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iRoomId"]);
                    iResLineId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iResLineId"]);
                    iBlockSort = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iBlockSort"]);
                    sClientName = ds.Tables[0].Rows[iIdx]["sClientName"].ToString();
                    
                    // If iBoardBase is missing or cannot be converted, for example DBNull,
                    // iPriceIncludeId stays 0, which means the row falls back to the include
                    // flags.
                    try { iPriceIncludeId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iBoardBase"]); } catch { }

                    DateTime dtStart = Convert.ToDateTime(ds.Tables[0].Rows[iIdx]["dtStart"]);
                    DateTime dtEnd = Convert.ToDateTime(ds.Tables[0].Rows[iIdx]["dtEnd"]);
                    // True only once dtDate is later than dtEnd; breakfast and dinner are skipped
                    // then, but lunch is still counted.
                    bDepartToday = (dtDate > dtEnd);
                    
                    bool bBreakFastInclude = Convert.ToBoolean(ds.Tables[0].Rows[iIdx]["bBreakFastInclude"]);
                    bool bLunchInclude = Convert.ToBoolean(ds.Tables[0].Rows[iIdx]["bLunchInclude"]);
                    bool bDinnerTInclude = Convert.ToBoolean(ds.Tables[0].Rows[iIdx]["bDinnerInclude"]);

                    // && binds tighter than ||, so a row passes when any include flag is set and
                    // the board base is 0, or whenever the board base is above 1. For example, a
                    // board base of 1 with the breakfast flag set gives (true && false) || false,
                    // so the row is skipped.
                    if ((bBreakFastInclude || bLunchInclude || bDinnerTInclude) && iPriceIncludeId == 0 || iPriceIncludeId > 1) {

                        // An existing line with the same sub item, order and reservation line is
                        // reused, so several rows for one reservation line add together.
                        oDinningRoomRoom = GetLine(iSubItemId, iOrderId, iResLineId);
                        if (oDinningRoomRoom == null) {
                            oDinningRoomRoom = new CDinningRoomRpt_Line();
                            // One CRoomMeal is allocated per meal header so every index returned
                            // by GetMealTypeIndex already holds an object the += below can update.
                            oDinningRoomRoom.aaMeals = Array.CreateInstance(typeof(CRoomMeal), _MealsTyps.lstMealsHeader.Count);
                            for (int i = 0; i < _MealsTyps.lstMealsHeader.Count; i++)
                                oDinningRoomRoom.aaMeals.SetValue(new CRoomMeal(), i);
                            oDinningRoomRoom.iSubItemId = iSubItemId;
                            oDinningRoomRoom.iOrderId = iOrderId;
                            oDinningRoomRoom.iResLineId = iResLineId;
                            oDinningRoomRoom.iRoomId = iRoomId;
                            oDinningRoomRoom.iBlockSort = iBlockSort;
                            SetSubItemName(ref oDinningRoomRoom);
                            oDinningRoomRoom.sClientName = sClientName;
                            _lstRooms.Add(oDinningRoomRoom);
                        }
                        iAdults = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iAdults"]);
                        iChilds = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iChilds"]);

                        if (!bDepartToday) {
                            // Breakfast counts when the row's flag is set, or when the board base
                            // has the BedBreakfast bit and at least one adult or child is present.
                            if (bBreakFastInclude || ((iPriceIncludeId & (int)ePriceIncludeNums.BedBreakfast) > 0 && (iAdults > 0 || iChilds > 0))) {
                                iIndex = _MealsTyps.GetMealTypeIndex((short)eRoomMeals.Breakfast, 0);
                                oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                                oRoomMeal.iAdults += iAdults;
                                oRoomMeal.iChilds += iChilds;
                            }
                        }

                        if (bLunchInclude || ((iPriceIncludeId & (int)ePriceIncludeNums.Lunch) > 0 && (iAdults > 0 || iChilds > 0))) {
                            //Lunch use ResNightPrice instead
                            dtStart = Convert.ToDateTime(ds.Tables[0].Rows[iIdx]["dtStart"]);
                            // No lunch is counted on the arrival date itself; only dates strictly
                            // after dtStart qualify.
                            if (dtDate > dtStart) {
                                bool bPersonsBy_tbl_ResNightPrice = Convert.ToBoolean(ds.Tables[0].Rows[iIdx]["bPersonsBy_tbl_ResNightPrice"]);
                                short iAdults1, iChilds1;
                                short iItemId = 0;
                                int iReservationsLineId = 0;
                                // When this flag is set, per-night head counts come from
                                // ResNightPrice instead of the row totals.
                                if (bPersonsBy_tbl_ResNightPrice) {
                                    iItemId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iItemId"]);
                                    iReservationsLineId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iReservationsLineId"]);
                                    int iNightIndex = 0;
                                    // The night index is the number of whole days since dtStart,
                                    // minus one: dtDate three days after dtStart gives Days = 3
                                    // and iNightIndex = 2.
                                    iNightIndex = (dtDate - dtStart).Days;
                                    iNightIndex--; //index start from zero
                                    string sSqlAlone = string.Format("select iAdults, iChilds from ResNightPrice where iItemId = {0} and iReservationsLineId = {1} and iNightIndex = '{2}' and bActive = 1", iItemId, iReservationsLineId, iNightIndex);
                                    DataSet dsAlone = _mdb.ds(sSqlAlone);
                                    try {
                                        iAdults1 = Convert.ToInt16(dsAlone.Tables[0].Rows[0]["iAdults"]);
                                        iChilds1 = Convert.ToInt16(dsAlone.Tables[0].Rows[0]["iChilds"]);
                                    } catch {
                                        iChilds1 = iAdults1 = 0;
                                    }
                                }
                                else {
                                    iAdults1 = iAdults;
                                    iChilds1 = iChilds;
                                }
                                iIndex = _MealsTyps.GetMealTypeIndex((short)eRoomMeals.Lunch, 0);
                                oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                                oRoomMeal.iAdults += iAdults1;
                                oRoomMeal.iChilds += iChilds1;
                            }
                        }

                        if (!bDepartToday) {
                            // Dinner uses the HalfBoard bit of the board base with the same person
                            // check as breakfast, and is also skipped after departure.
                            if (bDinnerTInclude || ((iPriceIncludeId & (int) ePriceIncludeNums.HalfBoard) > 0 && (iAdults > 0 || iChilds > 0))) {
                                iIndex = _MealsTyps.GetMealTypeIndex((short)eRoomMeals.Dinner, 0);
                                oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                                oRoomMeal.iAdults += iAdults;
                                oRoomMeal.iChilds += iChilds;
                            }
                        }
                    }
                }

                //Kitch alone
                sSql = _mdb.SQLQuery("DailyStatus");
                sSql = _mdb.RemoveRemarks(sSql);
                sSql = sSql.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                sSql = sSql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                sSql = sSql.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                saTemp = sSql.Split(Convert.ToChar("~"));
                sSql = saTemp[2];
                ds = _mdb.ds(sSql);
                // The KitchenRpt text is split here and saTemp keeps this split; the satellite and
                // call-center passes below read its sections 3 and 4, so this must stay the last
                // split before them.
                sSql = _mdb.SQLQuery("KitchenRpt");
                sSql = _mdb.RemoveRemarks(sSql);
                sSql = sSql.Replace("@bHeadOffice", _Settings.Token.bHeadOffice ? "1" : "0");
                sSql = sSql.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                sSql = sSql.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                saTemp = sSql.Split(Convert.ToChar("~"));
                sSql = saTemp[2];
                ds = _mdb.ds(sSql);
                for (int iIdx = 0; iIdx < ds.Tables[0].Rows.Count; iIdx++) {
                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iOrderId"]);
                    iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iSubItemId"]);
                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iRoomId"]);
                    iResLineId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iResLineId"]);
                    iExtraType = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraType"]);
                    iExtraId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraId"]);
                    iAdults = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iAdults"]);
                    iChilds = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iChilds"]);
                    sClientName = ds.Tables[0].Rows[iIdx]["sClientName"].ToString();
                    sRemark = ds.Tables[0].Rows[iIdx]["sRemark"].ToString();
                    // Kitchen lines created here never set iBlockSort, unlike the board-meal
                    // lines, so they sort by whatever that field holds by default.
                    oDinningRoomRoom = GetLine(iSubItemId, iOrderId, iResLineId);
                    if (oDinningRoomRoom == null) {
                        oDinningRoomRoom = new CDinningRoomRpt_Line();
                        oDinningRoomRoom.aaMeals = Array.CreateInstance(typeof(CRoomMeal), _MealsTyps.lstMealsHeader.Count);
                        for (int i = 0; i < _MealsTyps.lstMealsHeader.Count; i++)
                            oDinningRoomRoom.aaMeals.SetValue(new CRoomMeal(), i);
                        oDinningRoomRoom.iSubItemId = iSubItemId;
                        oDinningRoomRoom.iOrderId = iOrderId;
                        oDinningRoomRoom.iResLineId = iResLineId;
                        oDinningRoomRoom.iRoomId = iRoomId;
                        SetSubItemName(ref oDinningRoomRoom);
                        oDinningRoomRoom.sClientName = sClientName;
                        _lstRooms.Add(oDinningRoomRoom);
                    }
                    // Extras with no adults or children still create a line above but add nothing
                    // to its meal counts.
                    if (iAdults > 0 || iChilds > 0) {
                        // Here the slot comes from the extra's own type and id, not from a fixed
                        // meal, so each kitchen extra lands in its own column.
                        iIndex = _MealsTyps.GetMealTypeIndex(iExtraType, iExtraId);
                        oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                        oRoomMeal.iAdults += iAdults;
                        oRoomMeal.iChilds += iChilds;
                        // Remarks for the same slot are joined with ';': "no salt" followed by
                        // "vegan" becomes "no salt;vegan".
                        oRoomMeal.sRemark += (oRoomMeal.sRemark.Length > 0 ? ";" : "") + sRemark;
                    }
                }

                //Kitch alone Satellite products
                sSql = saTemp[3];
                ds = _mdb.ds(sSql);
                for (int iIdx = 0; iIdx < ds.Tables[0].Rows.Count; iIdx++) {
                    short iItemId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iItemId"]);
                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iOrderId"]);
                    iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iSubItemId"]);
                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iRoomId"]);
                    // Resolves the order's first active main reservation line, where iLineType = 0
                    // and iLineStatus = 1, taking the lowest iResLineId. The satellite extra is
                    // then filed under that line's sub item and room.
                    sSql = "select iSubItemId, iRoomId from Reservations where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0 and iLineStatus = 1 Order By iResLineId";
                    sSql = sSql.Replace("@iItemId", iItemId.ToString());
                    sSql = sSql.Replace("@iOrderId", iOrderId.ToString());
                    DataSet dsMainComp = _mdb.ds(sSql);
                    // With no matching reservation, the satellite row keeps its own sub item and
                    // room.
                    if (dsMainComp.Tables[0].Rows.Count > 0) {
                        iSubItemId = Convert.ToInt32(dsMainComp.Tables[0].Rows[0]["iSubItemId"]);
                        // A room value that cannot be converted, such as DBNull, becomes 0, and
                        // SetSubItemName then matches the sort order by sub item instead of by
                        // room.
                        try { iRoomId = Convert.ToInt16(dsMainComp.Tables[0].Rows[0]["iRoomId"]); } catch { iRoomId = 0; }
                    }
                    iResLineId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iResLineId"]);
                    iExtraType = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraType"]);
                    iExtraId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraId"]);
                    iAdults = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iAdults"]);
                    iChilds = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iChilds"]);
                    sClientName = ds.Tables[0].Rows[iIdx]["sClientName"].ToString();
                    sRemark = ds.Tables[0].Rows[iIdx]["sRemark"].ToString();
                    oDinningRoomRoom = GetLine(iSubItemId, iOrderId, iResLineId);
                    if (oDinningRoomRoom == null) {
                        oDinningRoomRoom = new CDinningRoomRpt_Line();
                        oDinningRoomRoom.aaMeals = Array.CreateInstance(typeof(CRoomMeal), _MealsTyps.lstMealsHeader.Count);
                        for (int i = 0; i < _MealsTyps.lstMealsHeader.Count; i++)
                            oDinningRoomRoom.aaMeals.SetValue(new CRoomMeal(), i);
                        oDinningRoomRoom.iSubItemId = iSubItemId;
                        oDinningRoomRoom.iOrderId = iOrderId;
                        oDinningRoomRoom.iResLineId = iResLineId;
                        oDinningRoomRoom.iRoomId = iRoomId;
                        SetSubItemName(ref oDinningRoomRoom);
                        oDinningRoomRoom.sClientName = sClientName;
                        _lstRooms.Add(oDinningRoomRoom);
                    }
                    if (iAdults > 0 || iChilds > 0) {
                        iIndex = _MealsTyps.GetMealTypeIndex(iExtraType, iExtraId);
                        oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                        oRoomMeal.iAdults += iAdults;
                        oRoomMeal.iChilds += iChilds;
                        oRoomMeal.sRemark += (oRoomMeal.sRemark.Length > 0 ? ";" : "") + sRemark;
                    }
                }

                //CallCenter
                sSql = saTemp[4];
                ds = _mdb.ds(sSql);
                for (int iIdx = 0; iIdx < ds.Tables[0].Rows.Count; iIdx++) {
                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[iIdx]["iOrderId"]);
                    // Call-center rows have no sub item, so one is made from the order id: order
                    // 42 becomes 100042, giving each order its own key.
                    iSubItemId = 100000 + iOrderId;
                    iRoomId = 1;
                    iResLineId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iResLineId"]);
                    iExtraType = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraType"]);
                    iExtraId = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iExtraId"]);
                    iAdults = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iAdults"]);
                    iChilds = Convert.ToInt16(ds.Tables[0].Rows[iIdx]["iChilds"]);
                    sClientName = ds.Tables[0].Rows[iIdx]["sClientName"].ToString();
                    sRemark = ds.Tables[0].Rows[iIdx]["sRemark"].ToString();
                    oDinningRoomRoom = GetLine(iSubItemId, iOrderId, iResLineId);
                    if (oDinningRoomRoom == null) {
                        oDinningRoomRoom = new CDinningRoomRpt_Line();
                        oDinningRoomRoom.aaMeals = Array.CreateInstance(typeof(CRoomMeal), _MealsTyps.lstMealsHeader.Count);
                        for (int i = 0; i < _MealsTyps.lstMealsHeader.Count; i++)
                            oDinningRoomRoom.aaMeals.SetValue(new CRoomMeal(), i);
                        oDinningRoomRoom.iSubItemId = iSubItemId;
                        oDinningRoomRoom.iOrderId = iOrderId;
                        oDinningRoomRoom.iResLineId = iResLineId;
                        // Room 0 makes SetSubItemName skip the room-name lookup and take only a
                        // sort value matched on sub item.
                        oDinningRoomRoom.iRoomId = 0;
                        SetSubItemName(ref oDinningRoomRoom);
                        oDinningRoomRoom.sClientName = sClientName;
                        _lstRooms.Add(oDinningRoomRoom);
                    }
                    if (iAdults > 0 || iChilds > 0) {
                        // Unlike the other passes, a failed slot lookup here is only logged and
                        // that one extra is skipped, so the rest of the call-center rows are still
                        // processed.
                        try {
                            iIndex = _MealsTyps.GetMealTypeIndex(iExtraType, iExtraId);
                            oRoomMeal = (CRoomMeal)oDinningRoomRoom.aaMeals.GetValue(iIndex);
                            oRoomMeal.iAdults += iAdults;
                            oRoomMeal.iChilds += iChilds;
                            oRoomMeal.sRemark += (oRoomMeal.sRemark.Length > 0 ? ";" : "") + sRemark;
                        } catch {
                            CLogger.LogErr("MealsTyps.GetMealTypeIndex(iExtraType, iExtraId " + iExtraType.ToString());
                        }
                    }
                }
            } catch (Exception e) {
                CLogger.LogErr("FillMeals", e);
            }
        }

        /// <summary>
        /// Linear search on the three-part key; iRoomId is not part of the key, so rows that differ
        /// only in room merge into the first line found.
        /// </summary>
        private CDinningRoomRpt_Line GetLine(int iSubItemId, int iOrderId, short iResLineId) {
            CDinningRoomRpt_Line oDinningRoomRpt_Line = null;

            for (int i = 0; i < _lstRooms.Count; i++) {
                oDinningRoomRpt_Line = (CDinningRoomRpt_Line)_lstRooms[i];
                if (oDinningRoomRpt_Line.iSubItemId == iSubItemId
                 && oDinningRoomRpt_Line.iOrderId == iOrderId
                 && oDinningRoomRpt_Line.iResLineId == iResLineId)
                    return oDinningRoomRpt_Line;
            }

            return null;
        }

        #endregion

        #region XML
        /// <summary>
        /// Emits the meal headers in aaMeals index order, so the n-th Meal here labels the n-th
        /// Meal of every room in GetXml.
        /// </summary>
        public string GetMealsListXml() {
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<MealsList>");
            for (int i = 0; i < _MealsTyps.lstMealsHeader.Count; i++) {
                sbXml.Append("<Meals><Meal>" + _MealsTyps.lstMealsHeader[i].sDesc + "</Meal></Meals>");
            }
            sbXml.Append("</MealsList>");
            return sbXml.ToString();
        }

        /// <summary>
        /// Sorts the shared list in place by iBlockSort, then writes one Room element per line and
        /// a Total element with per-meal sums. ArrayList.Sort is not stable, so lines with equal
        /// iBlockSort may come out in any order.
        /// </summary>
        public string GetXml(DateTime dtDate) {
            StringBuilder sbXml = new StringBuilder();
            Array aiTotalAdults = null;
            Array aiTotalChilds = null;
            CRoomMeal oRoomMeal;

            _lstRooms.Sort(new CustomComparer());

            sbXml.Append("<DayDevide>");
            // ToShortDateString follows the current culture, unlike the fixed yyyy-MM-dd used in
            // the queries.
            sbXml.Append("<dtDate>" + dtDate.ToShortDateString() + "</dtDate>");
            for (int i = 0; i < _lstRooms.Count; i++) {
                CDinningRoomRpt_Line Line = (CDinningRoomRpt_Line)_lstRooms[i];
                // The totals are sized from the first line; every line's aaMeals has the length of
                // the meal header list, so the sizes agree.
                if (aiTotalAdults == null) {
                    aiTotalAdults = Array.CreateInstance(typeof(int), Line.aaMeals.Length);
                    aiTotalChilds = Array.CreateInstance(typeof(int), Line.aaMeals.Length);
                }
                sbXml.Append("<Room>");
                sbXml.Append("<iSubItemId>" + Line.iSubItemId.ToString() + "</iSubItemId>");
                sbXml.Append("<sRoomType>" + CStr.ParseXmlCompitible(Line.sSubItemName) + "</sRoomType>");
                sbXml.Append("<iRoomId>" + Line.iRoomId.ToString() + "</iRoomId>");
                sbXml.Append("<sName>" + CStr.ParseXmlCompitible(Line.sRoomName) + "</sName>");
                sbXml.Append("<iSort>" + Line.iSort.ToString() + "</iSort>");
                sbXml.Append("<Day>");
                sbXml.Append("<iOrderId>" + Line.iOrderId.ToString() + "</iOrderId>");
                sbXml.Append("<sClientName>" + CStr.ParseXmlCompitible(Line.sClientName) + "</sClientName>");
                sbXml.Append("</Day>");
                sbXml.Append("<Meals>");
                for (int j = 0; j < Line.aaMeals.Length; j++) {
                    oRoomMeal = (CRoomMeal)Line.aaMeals.GetValue(j);
                    sbXml.Append("<Meal>");
                    sbXml.Append("<iAdults>" + oRoomMeal.iAdults.ToString() + "</iAdults>");
                    sbXml.Append("<iChilds>" + oRoomMeal.iChilds.ToString() + "</iChilds>");
                    // The remark length is written alongside the remark text, so a reader can test
                    // for an empty remark without parsing it.
                    sbXml.Append("<iRemarkLength>" + oRoomMeal.sRemark.Length.ToString() + "</iRemarkLength>");
                    sbXml.Append("<sRemark>" + (oRoomMeal.sRemark.Length > 0 ? CStr.ParseXmlCompitible(oRoomMeal.sRemark) : "") + "</sRemark>");
                    // The first room sets each total and later rooms add to it: breakfast adults
                    // of 2 and then 3 give a total of 5.
                    if (i == 0) {
                        aiTotalAdults.SetValue((int)oRoomMeal.iAdults, j);
                        aiTotalChilds.SetValue((int)oRoomMeal.iChilds, j);
                    }
                    else {
                        aiTotalAdults.SetValue((int)aiTotalAdults.GetValue(j) + oRoomMeal.iAdults, j);
                        aiTotalChilds.SetValue((int)aiTotalChilds.GetValue(j) + oRoomMeal.iChilds, j);
                    }
                    sbXml.Append("</Meal>");
                }
                sbXml.Append("</Meals>");
                sbXml.Append("</Room>");
            }
            sbXml.Append("<Total>");
            // With no lines the arrays stay null, and the null check yields an empty Total
            // element.
            for (int i = 0; aiTotalAdults != null && i < aiTotalAdults.Length; i++) {
                sbXml.Append("<Meal>");
                sbXml.Append("<iAdults>" + aiTotalAdults.GetValue(i).ToString() + "</iAdults>");
                sbXml.Append("<iChilds>" + aiTotalChilds.GetValue(i).ToString() + "</iChilds>");
                sbXml.Append("</Meal>");
            }
            sbXml.Append("</Total>");
            sbXml.Append("</DayDevide>");

            return sbXml.ToString();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Fills in display fields for a new line. sSubItemName is matched by iSubItemId. When
        /// iRoomId is above 0, sRoomName and iSort come from tblSIRoomsNames by room; otherwise
        /// only iSort is taken from the first row with the same sub item.
        /// </summary>
        private void SetSubItemName(ref CDinningRoomRpt_Line Line) {
            string sSql;
            Boolean found = false;
            // Both lookup tables are read once per instance on first use and reused for every
            // later line.
            if (_dsSubItems == null) {
                sSql = "select iSubItemId, sName from SubItems where iItemId = " + _Settings.Token.iItemId.ToString();
                _dsSubItems = _mdb.ds(sSql);
            }
            if (_dsRoomNames == null) {
                sSql = "select * from tblSIRoomsNames";
                _dsRoomNames = _mdb.ds(sSql);
            }
            // Only the first matching row is used; with no match the field keeps its prior value.
            for (int i = 0; !found && i < _dsSubItems.Tables[0].Rows.Count; i++) {
                if (Line.iSubItemId == Convert.ToInt32(_dsSubItems.Tables[0].Rows[i]["iSubItemId"])) {
                    found = true;
                    Line.sSubItemName = _dsSubItems.Tables[0].Rows[i]["sName"].ToString();
                }
            }
            // The flag is reset so the room search below starts fresh after the sub-item search.
            found = false;
            if (Line.iRoomId > 0) {
                for (int i = 0; !found && i < _dsRoomNames.Tables[0].Rows.Count; i++) {
                    if (Line.iRoomId == Convert.ToInt32(_dsRoomNames.Tables[0].Rows[i]["iRoomId"])) {
                        found = true;
                        Line.sRoomName = _dsRoomNames.Tables[0].Rows[i]["sRoomName"].ToString();
                        Line.iSort = Convert.ToInt16(_dsRoomNames.Tables[0].Rows[i]["iSort"]);
                    }
                }
            }
            else {
                for (int i = 0; !found && i < _dsRoomNames.Tables[0].Rows.Count; i++) {
                    if (Line.iSubItemId == Convert.ToInt32(_dsRoomNames.Tables[0].Rows[i]["iSubItemId"])) {
                        found = true;
                        Line.iSort = Convert.ToInt16(_dsRoomNames.Tables[0].Rows[i]["iSort"]);
                    }
                }
            }
        }
        #endregion
    }
}
