/*
 * Builds the income-detail working table and runs small daily updates of reservation lines and
 * rooms against the local database. Fill_tmpIncomeDetailed clears tmpIncomeDetailed and refills it
 * in three SQL steps: insert one row per line, price the row's share, then take VAT out. Because
 * the table is emptied first, each call replaces the previous report's rows, and readers must run
 * after a call that returned true. The three overloads differ only in defaults.
 * DynamicCheckInOut_DayUse_Handle stamps day-use lines with the check-in or check-out time, and
 * MarkCleanRooms marks rooms not clean at most once a day.
 */
using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static partial class CData
    {
        /// <summary>
        /// Fills tmpIncomeDetailed, which the Income_Detailed queries read (T), with the income of each reservation line of the
        /// property in the period [dtStart, dtEnd) (a line's nights are dtStart to dtEnd, its last night; a day use, dtEnd before dtStart, counts as one): its room price (Lina) and its extras (Adds of the line), split into coupon orders
        /// and the others, with and without VAT (a tourist's order has none), in the country's currency and (ForiegnCurrency) in the order's.
        /// By the charge date (the default) a line counts for its nights in the period, pro rata; by the first night (ByDtStart,
        /// GroupByReservation, GroupByOrder_By_FirstNight_Date) a line counts wholly where its first night is in the period.
        /// </summary>
        public static bool Fill_tmpIncomeDetailed(CInfoToken _Token, bool bHeadOffice, CMdb mdb, short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            // Defaults to the charge-date mode, which prorates each line by its nights inside the
            // period.
            return Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, RptIncomeDetailed_ByWhat_e.eIncomeDetailed_ByDtCharge);
        }

        public static bool Fill_tmpIncomeDetailed(CInfoToken _Token, bool bHeadOffice, CMdb mdb, short iItemId, DateTime dtStart, DateTime dtEnd, RptIncomeDetailed_ByWhat_e eByWhat)
        {
            DataSet ds1 = null, ds2 = null, ds3 = null;
            // Throwaway DataSets fill the ref parameters; with bWithGroupByDepts false they are
            // never assigned.
            return Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, eByWhat, false, ref ds1, ref ds2, ref ds3);
        }

        /// <summary>bWithGroupByDepts also gives the extras of the lines by department: ds1 those of the reservation lines,
        /// ds2 those of the orders that stand on no line (by the order's first night), ds3 none.</summary>
        public static bool Fill_tmpIncomeDetailed(CInfoToken _Token, bool bHeadOffice, CMdb mdb, short iItemId, DateTime dtStart, DateTime dtEnd,
            RptIncomeDetailed_ByWhat_e eByWhat, bool bWithGroupByDepts, ref DataSet ds1, ref DataSet ds2, ref DataSet ds3)
        {
            try
            {
                // Dates go into the SQL as yyyy-MM-dd literals; dtEnd is exclusive.
                string sStart = dtStart.ToString("yyyy-MM-dd"), sEnd = dtEnd.ToString("yyyy-MM-dd");
                // The head office covers itself and every property whose iParentItemId is iItemId.
                string sItem = bHeadOffice ? "R.iItemId IN (SELECT iItemId FROM Items WHERE iItemId = " + iItemId.ToString() + " OR iParentItemId = " + iItemId.ToString() + ")"
                                           : "R.iItemId = " + iItemId.ToString();
                bool bByFirstNight = eByWhat == RptIncomeDetailed_ByWhat_e.eIncomeDetailed_ByDtStart || eByWhat == RptIncomeDetailed_ByWhat_e.GroupByReservation
                                  || eByWhat == RptIncomeDetailed_ByWhat_e.GroupByOrder_By_FirstNight_Date;
                // dtEnd is the last night, so 1st to 3rd gives datediff 2 + 1 = 3 nights; a day
                // use (dtEnd before dtStart) counts 1.
                string sNights = "(CASE WHEN R.dtEnd < R.dtStart THEN 1 ELSE datediff(d, R.dtStart, R.dtEnd) + 1 END)";
                // By charge date, the count is the overlap of the line's nights [dtStart, dtEnd+1)
                // with [sStart, sEnd). For example, a line from the 1st to the 5th against a
                // period from the 3rd to the 10th gives datediff(3rd, 6th) = 3 of its 5 nights.
                string sInRange = bByFirstNight ? sNights
                    : "(CASE WHEN R.dtEnd < R.dtStart THEN 1 ELSE datediff(d, CASE WHEN R.dtStart > '" + sStart + "' THEN R.dtStart ELSE '" + sStart + "' END, " +
                      "CASE WHEN dateadd(d, 1, R.dtEnd) < '" + sEnd + "' THEN dateadd(d, 1, R.dtEnd) ELSE '" + sEnd + "' END) END)";
                // The charge-date test is an overlap check. The OR R.dtStart >= sStart keeps day
                // uses, whose dtEnd lies before dtStart. Lines or orders with status 0 are left
                // out.
                string sWhere = sItem + " AND R.iStatus <> 0 AND O.iStatus <> 0 AND " +
                    (bByFirstNight ? "R.dtStart >= '" + sStart + "' AND R.dtStart < '" + sEnd + "'" : "R.dtStart < '" + sEnd + "' AND (R.dtEnd >= '" + sStart + "' OR R.dtStart >= '" + sStart + "')");
                // The rate is the highest cVatPercent of iItemId only, and it applies to the
                // children too in head-office mode.
                decimal cVat = EZMisc.CMisc.ToDecimal(mdb.ExecuteScaler("SELECT max(cVatPercent) FROM TaxSettings WHERE iItemId = " + iItemId.ToString()));
                // A VAT of 17 gives a factor of 1.17; tourist orders get 1.0. The invariant
                // culture keeps a dot as the decimal sign in the SQL.
                string sVat = "(CASE WHEN O.bTurist = 1 THEN 1.0 ELSE " + (1 + cVat / 100).ToString(System.Globalization.CultureInfo.InvariantCulture) + " END)";
                string sLocal = "(CASE WHEN O.iCurrency = " + _Token.iCountryCurrency.ToString() + " THEN 1.0 ELSE O.cExchangeRate END)";
                // 1.0 forces decimal division, since 3 / 5 in integers would be 0; the CASE guards
                // against division by zero.
                string sShare = "(1.0 * T.iNightsInRange / (CASE WHEN T.iTotalNights = 0 THEN 1 ELSE T.iTotalNights END))";

                // If the table is not emptied, rows of an earlier run would add to this one.
                if (!mdb.ExecuteSQL("DELETE FROM tmpIncomeDetailed")) return false;
                // One row per reservation line. Extras are the line's Adds (qty × price) with
                // iLineStatus -1 left out.
                if (!mdb.ExecuteSQL("INSERT INTO tmpIncomeDetailed (iItemId, iOrderId, iReservationLineId, iClientId, iSalesSegment, iSubItemId, iRoomId, " +
                    "dtStart, dtEnd, dtCreated, iCurrency, bCoupon, bTurist, cVatFactor, cLocalRate, iTotalNights, iNightsInRange, cLinePrice, cExtrasPrice) " +
                    "SELECT R.iItemId, R.iOrderId, R.iLineId, O.iClientId, isnull(O.iSalesSegment, 0), R.iSubItemId, R.iRoomId, R.dtStart, R.dtEnd, O.dtCreated, O.iCurrency, " +
                    "isnull(O.bCoupon, 0), isnull(O.bTurist, 0), " + sVat + ", " + sLocal + ", " + sNights + ", " + sInRange + ", isnull(R.cPrice, 0), " +
                    "isnull((SELECT sum(A.iQty * A.cPrice) FROM Adds A WHERE A.iItemId = R.iItemId AND A.iReservationLineId = R.iLineId AND isnull(A.iLineStatus, 0) <> -1), 0) " +
                    "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId WHERE " + sWhere)) return false;
                // Built with T. so the fragments match the ds1 query's aliasing; the UPDATE below
                // strips the prefix because it works on the table itself.
                string sLina = "T.cLinePrice * T.cLocalRate * " + sShare, sExtras = "T.cExtrasPrice * T.cLocalRate * " + sShare;
                // Worked case: a price of 1000, a rate of 3.5 and a share of 3/5 give 2100 in
                // local money. The foreign-currency column skips the rate and gives 600 in the
                // order's currency.
                if (!mdb.ExecuteSQL("UPDATE tmpIncomeDetailed SET " +
                    "cLina_NoCoupons = CASE WHEN bCoupon = 1 THEN 0 ELSE " + sLina.Replace("T.", "") + " END, " +
                    "cLina_CouponsOnly = CASE WHEN bCoupon = 1 THEN " + sLina.Replace("T.", "") + " ELSE 0 END, " +
                    "cExtras_NoCoupons = CASE WHEN bCoupon = 1 THEN 0 ELSE " + sExtras.Replace("T.", "") + " END, " +
                    "cExtras_CouponsOnly = CASE WHEN bCoupon = 1 THEN " + sExtras.Replace("T.", "") + " ELSE 0 END, " +
                    "cLina_NoCoupons_ForiegnCurrency = CASE WHEN bCoupon = 1 THEN 0 ELSE cLinePrice * " + sShare.Replace("T.", "") + " END")) return false;
                // This must be a second statement, because it divides values that the previous
                // UPDATE wrote. For example, 1170 / 1.17 = 1000.
                if (!mdb.ExecuteSQL("UPDATE tmpIncomeDetailed SET cLina_NoCoupons_NoVat = cLina_NoCoupons / cVatFactor, cLina_CouponsOnly_NoVat = cLina_CouponsOnly / cVatFactor, " +
                    "cExtras_NoCoupons_NoVat = cExtras_NoCoupons / cVatFactor, cExtras_CouponsOnly_NoVat = cExtras_CouponsOnly / cVatFactor, " +
                    "cLina_NoCoupons_ForiegnCurrency_NoVat = cLina_NoCoupons_ForiegnCurrency / cVatFactor")) return false;

                if (bWithGroupByDepts)
                {
                    // Rows are per line and department (no price-list entry gives department 0).
                    // The sums are whole, not prorated, so the caller applies iNightsInRange /
                    // iTotalNights.
                    string sExtrasOf = "SELECT T.iItemId, T.iOrderId, isnull(E.iDeptId, 0) AS iDeptId, T.iNightsInRange, T.iTotalNights, " +
                        "sum(CASE WHEN T.bCoupon = 1 THEN 0 ELSE A.iQty * A.cPrice * T.cLocalRate END) AS cExtras_NoCoupons, " +
                        "sum(CASE WHEN T.bCoupon = 1 THEN A.iQty * A.cPrice * T.cLocalRate ELSE 0 END) AS cExtras_CouponsOnly, " +
                        "sum(CASE WHEN T.bCoupon = 1 THEN 0 ELSE A.iQty * A.cPrice * T.cLocalRate / T.cVatFactor END) AS cExtras_NoCoupons_NoVat, " +
                        "sum(CASE WHEN T.bCoupon = 1 THEN A.iQty * A.cPrice * T.cLocalRate / T.cVatFactor ELSE 0 END) AS cExtras_CouponsOnly_NoVat " +
                        "FROM tmpIncomeDetailed T INNER JOIN Adds A ON A.iItemId = T.iItemId AND A.iReservationLineId = T.iReservationLineId AND isnull(A.iLineStatus, 0) <> -1 " +
                        "LEFT JOIN ItemExtrasPriceList E ON E.iItemId = A.iItemId AND E.iExtraId = A.iExtraId " +
                        "GROUP BY T.iItemId, T.iOrderId, T.iReservationLineId, isnull(E.iDeptId, 0), T.iNightsInRange, T.iTotalNights";
                    ds1 = mdb.ds(sExtrasOf);
                    // Extras with no reservation line count wholly (nights 1 of 1) when their
                    // order's dtStart is in the period. They get the same currency and VAT factors
                    // as the lines.
                    ds2 = mdb.ds("SELECT A.iItemId, A.iOrderId, isnull(E.iDeptId, 0) AS iDeptId, 1 AS iNightsInRange, 1 AS iTotalNights, " +
                        "sum(CASE WHEN O.bCoupon = 1 THEN 0 ELSE A.iQty * A.cPrice * " + sLocal + " END) AS cExtras_NoCoupons, " +
                        "sum(CASE WHEN O.bCoupon = 1 THEN A.iQty * A.cPrice * " + sLocal + " ELSE 0 END) AS cExtras_CouponsOnly, " +
                        "sum(CASE WHEN O.bCoupon = 1 THEN 0 ELSE A.iQty * A.cPrice * " + sLocal + " / " + sVat + " END) AS cExtras_NoCoupons_NoVat, " +
                        "sum(CASE WHEN O.bCoupon = 1 THEN A.iQty * A.cPrice * " + sLocal + " / " + sVat + " ELSE 0 END) AS cExtras_CouponsOnly_NoVat " +
                        "FROM Adds A INNER JOIN Orders O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId " +
                        "LEFT JOIN ItemExtrasPriceList E ON E.iItemId = A.iItemId AND E.iExtraId = A.iExtraId " +
                        "WHERE " + sItem.Replace("R.", "A.") + " AND isnull(A.iReservationLineId, 0) = 0 AND isnull(A.iLineStatus, 0) <> -1 AND O.iStatus <> 0 AND O.dtStart >= '" + sStart + "' AND O.dtStart < '" + sEnd + "' " +
                        "GROUP BY A.iItemId, A.iOrderId, isnull(E.iDeptId, 0)");
                    ds3 = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure at any step returns false and can leave the table partly filled.
                CLogger.LogErr("CData.Fill_tmpIncomeDetailed", ex);
                return false;
            }
        }

        /// <summary>A day use line takes its check-in time (CHECKIN) or its check-out time (CHECKOUT) from the moment the guest does it.</summary>
        public static bool DynamicCheckInOut_DayUse_Handle(CInfoToken _Token, CMdb _mdb, CWebService WS, short iItemId, int iLineId, eRoomReceptionStatus_t eStatus)
        {
            // dtEnd < dtStart restricts the update to day-use lines; other lines keep their times.
            string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + iLineId.ToString() + " AND dtEnd < dtStart";
            string sNow = EZCommon.dt.Now().ToString("HH:mm");
            if (eStatus == eRoomReceptionStatus_t.CHECKIN)
                return _mdb.ExecuteSQL("UPDATE Reservations SET sCheckInTime = '" + sNow + "'" + sKey);
            if (eStatus == eRoomReceptionStatus_t.CHECKOUT)
                return _mdb.ExecuteSQL("UPDATE Reservations SET sCheckOutTime = '" + sNow + "'" + sKey);
            // Statuses other than CHECKIN and CHECKOUT change nothing but still report success.
            return true;
        }
        /// <summary>
        /// Where the property marks its rooms' cleanliness (its bMarkCleanRooms setting), the rooms whose guests have checked
        /// out (room status 9) since the last mark become not clean, once a day (dtLastMarkCleanRooms).
        /// </summary>
        public static bool MarkCleanRooms(CInfoToken _Token, CMdb _mdb, short iItemId)
        {
            try
            {
                // Only the exact string "True" enables marking; a missing or other value skips it
                // and reports success.
                if (_mdb.GetParam(iItemId, "bMarkCleanRooms") != true.ToString())
                    return true;
                DateTime dtToday = EZCommon.dt.Now().Date;
                DateTime dtLast = _mdb.GetdtParam(iItemId, "dtLastMarkCleanRooms");
                // Once dtLastMarkCleanRooms reaches today, further calls that day do nothing.
                if (dtLast.Date >= dtToday)
                    return true;
                string sItem = iItemId.ToString();
                // Only lines with iStatus 1, iLineType 0 and room status 9 count, with a last
                // night from the last mark up to yesterday. A dtLast before 2001 counts as never
                // set and looks back only to yesterday.
                bool bOk = _mdb.ExecuteSQL("UPDATE tblSIRoomsNames SET bClean = 0 WHERE iItemId = " + sItem + " AND iRoomId IN (SELECT iRoomId FROM Reservations WHERE iItemId = " + sItem
                    + " AND iStatus = 1 AND iLineType = 0 AND iRoomStatus = 9 AND dtEnd >= '" + (dtLast.Year < 2001 ? dtToday.AddDays(-1) : dtLast.Date).ToString("yyyy-MM-dd") + "' AND dtEnd < '" + dtToday.ToString("yyyy-MM-dd") + "')");
                // Today is stored only after a successful update, so a failed run is retried on
                // the next call.
                return bOk && _mdb.SetParam(iItemId, "dtLastMarkCleanRooms", dtToday.ToString("yyyy-MM-dd"));
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CData.MarkCleanRooms", ex);
                return false;
            }
        }
    }
}
