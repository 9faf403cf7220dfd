using System;
using System.Data;
using System.Globalization;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>
    /// The reservation lines (Reservations: one line a room, its nights from dtStart to dtEnd, both included;
    /// a day use has dtEnd before dtStart): moving a line to another room, splitting it at a date, merging it back.
    /// An active line has iLineType 0 and iLineStatus 1.
    /// </summary>
    public partial class CMdb
    {
        private static string SqlDay(DateTime dtDate)
        {
            // Invariant culture keeps the SQL literal in plain digits and '-' whatever the
            // thread's culture.
            return dtDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The check-in time of the property (its CheckInTime setting); 14:00 where it is not set.</summary>
        public string sCheckInTime_Default(short iItemId)
        {
            string s = GetParam(iItemId, "CheckInTime");
            // A missing or empty setting both give the default.
            return string.IsNullOrEmpty(s) ? "14:00" : s;
        }

        /// <summary>The check-out time of the property (its CheckOutTime setting); 11:00 where it is not set.</summary>
        public string sCheckOutTime_Default(short iItemId)
        {
            string s = GetParam(iItemId, "CheckOutTime");
            return string.IsNullOrEmpty(s) ? "11:00" : s;
        }

        public string RoomName(short iItemId, short iRoomId, eLang_t eLang)
        {
            return ExecuteScaler("SELECT sRoomName FROM tblSIRoomsNames WHERE iItemId = " + iItemId.ToString() + " AND iRoomId = " + iRoomId.ToString()) ?? "";
        }

        public string SubItemName(int iSubItemId)
        {
            return ExecuteScaler("SELECT sDesc FROM SubItems WHERE iSubItemId = " + iSubItemId.ToString()) ?? "";
        }

        /// <summary>The status of the order (Orders.iStatus: 1 active, 0 cancelled); -1 where there is no such order.</summary>
        public int iResStatus(short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            string s = ExecuteScaler("SELECT iStatus FROM Orders WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString());
            // No row gives -1; a row is read from its text.
            return s == null ? -1 : Convert.ToInt32(s);
        }

        /// <summary>The adults and the children of the active lines of the order.</summary>
        public Tuple<short, short> GetOrderPersons(short iItemId, int iOrderId, short iLineType)
        {
            DataSet dsRes = ds("SELECT sum(iAdults) AS iAdults, sum(iChilds) AS iChilds FROM Reservations WHERE iItemId = " + iItemId.ToString() +
                " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + iLineType.ToString() + " AND iLineStatus = 1");
            if (dsRes == null || dsRes.Tables[0].Rows.Count == 0)
                return new Tuple<short, short>(0, 0);
            DataRow dr = dsRes.Tables[0].Rows[0];
            // Convert.ToInt16 throws where a sum is above 32767.
            return new Tuple<short, short>(Convert.ToInt16(CMisc.ToDecimal(dr["iAdults"])), Convert.ToInt16(CMisc.ToDecimal(dr["iChilds"])));
        }

        /// <summary>The active line iLineId, or else the active line iResLineId of the order; null where there is none.</summary>
        private DataRow ResLine(short iItemId, int iLineId, int iOrderId, short iResLineId)
        {
            // A positive iLineId decides alone, and iOrderId and iResLineId are then not read.
            string sWhere = iLineId > 0 ? "iLineId = " + iLineId.ToString()
                : "iOrderId = " + iOrderId.ToString() + " AND iResLineId = " + iResLineId.ToString();
            DataSet dsRes = ds("SELECT * FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iLineType = 0 AND iLineStatus = 1 AND " + sWhere);
            return (dsRes == null || dsRes.Tables[0].Rows.Count == 0) ? null : dsRes.Tables[0].Rows[0];
        }

        /// <summary>True where no other active line holds room iRoomId on a night from dtFirst to dtLast.</summary>
        private bool bRoomFree(short iItemId, short iRoomId, DateTime dtFirst, DateTime dtLast, int iExceptLineId)
        {
            // The line being moved is left out, so it never blocks itself.
            return ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iRoomId = " + iRoomId.ToString() +
                " AND iLineType = 0 AND iLineStatus = 1 AND iLineId <> " + iExceptLineId.ToString() +
                " AND dtStart <= '" + SqlDay(dtLast) + "' AND (CASE WHEN dtEnd < dtStart THEN dtStart ELSE dtEnd END) >= '" + SqlDay(dtFirst) + "'") == 0;
        }

        /// <summary>
        /// Moves iNights nights from dtNewStart of a line (iReservationsLineId, or else iResLineId of the order) to room iNewRoomId
        /// of room type iNewSubItemId (room 0: the type only). Answers the line's iLineId; 0 where there is no such line
        /// or the room is held by another line on one of those nights.
        /// </summary>
        public int MoveRoom(short iItemId, int iReservationsLineId, int iOrderId, int iSubItemId, short iResLineId, DateTime dtStart,
            int iNewSubItemId, short iNewRoomId, DateTime dtNewStart, short iNights, bool bBronze)
        {
            try
            {
                DataRow dr = ResLine(iItemId, iReservationsLineId, iOrderId, iResLineId);
                if (dr == null)
                    return 0;
                int iLineId = Convert.ToInt32(dr["iLineId"]);
                DateTime dtFirst = dtNewStart.Date;
                // A zero or negative iNights counts as 1. Three nights from day 10 take days 10 to
                // 12.
                DateTime dtLast = dtFirst.AddDays(Math.Max(1, (int)iNights) - 1);
                // Room 0 sets the room type only and is not checked for space.
                if (iNewRoomId > 0 && !bRoomFree(iItemId, iNewRoomId, dtFirst, dtLast, iLineId))
                    return 0;
                bool bOk = ExecuteSQL("UPDATE Reservations SET iSubItemId = " + iNewSubItemId.ToString() + ", iRoomId = " + iNewRoomId.ToString() +
                    ", dtStart = '" + SqlDay(dtFirst) + "', dtEnd = '" + SqlDay(dtLast) + "', dtUpdate = getdate() WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + iLineId.ToString());
                return bOk ? iLineId : 0;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.MoveRoom", ex);
                return 0;
            }
        }

        /// <summary>Moves the day use line iLineId to room iRoomId of type iSubItemId; 0 where the room is held that day.</summary>
        public int MoveDayUseRoom(short iItemId, int iLineId, int iSubItemId, short iRoomId)
        {
            DataRow dr = ResLine(iItemId, iLineId, 0, 0);
            if (dr == null)
                return 0;
            // A day use is held on its dtStart day.
            DateTime dtDay = Convert.ToDateTime(dr["dtStart"]);
            if (iRoomId > 0 && !bRoomFree(iItemId, iRoomId, dtDay, dtDay, iLineId))
                return 0;
            return ExecuteSQL("UPDATE Reservations SET iSubItemId = " + iSubItemId.ToString() + ", iRoomId = " + iRoomId.ToString() +
                ", dtUpdate = getdate() WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + iLineId.ToString()) ? iLineId : 0;
        }

        /// <summary>
        /// Splits line iResLineId of the order at dtSplit: the line keeps its nights before dtSplit, a new line (the next iResLineId
        /// of the order, the same room and guests) takes iNights nights from dtSplit; each keeps the price of its own nights.
        /// Answers the new line's iLineId; 0 where the line doesn't hold nights on both sides of dtSplit.
        /// </summary>
        public int SplitRoom(short iItemId, int iOrderId, int iSubItemId, short iResLineId, DateTime dtStart, short iNights, short iSplitResLineId, DateTime dtSplit)
        {
            try
            {
                DataRow dr = ResLine(iItemId, 0, iOrderId, iSplitResLineId);
                if (dr == null)
                    return 0;
                int iLineId = Convert.ToInt32(dr["iLineId"]);
                DateTime dtFirst = Convert.ToDateTime(dr["dtStart"]).Date, dtLast = Convert.ToDateTime(dr["dtEnd"]).Date;
                dtSplit = dtSplit.Date;
                // Both parts must keep at least one night. On a line for days 10 to 14, a split on
                // day 10 or day 15 answers 0, and a split on any of days 11 to 14 goes ahead.
                if (dtSplit <= dtFirst || dtSplit > dtLast)
                    return 0;
                DateTime dtNewLast = dtSplit.AddDays(Math.Max(1, (int)iNights) - 1);
                // The new line never runs past the old line's end.
                if (dtNewLast > dtLast)
                    dtNewLast = dtLast;

                int iAllNights = (dtLast - dtFirst).Days + 1;
                int iNewNights = (dtNewLast - dtSplit).Days + 1;
                decimal cPrice = CMisc.ToDecimal(dr["cPrice"]);
                decimal cNightsPrice = CMisc.ToDecimal(ExecuteScaler("SELECT sum(cPrice) FROM ResNightPrice WHERE iItemId = " + iItemId.ToString() + " AND iReservationsLineId = " + iLineId.ToString() +
                    " AND dtDate >= '" + SqlDay(dtSplit) + "' AND dtDate <= '" + SqlDay(dtNewLast) + "'"));
                decimal cNewPrice = cNightsPrice != 0 ? cNightsPrice : Math.Round(cPrice * iNewNights / iAllNights, 2);
                // The next number after every line of the order, whatever its type or status.
                short iNewResLineId = (short)(ExecuteIntScalar("SELECT max(iResLineId) FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString()) + 1);

                // Kept set from the INSERT through SELECT @@IDENTITY, which answers for the
                // current session, until the finally clears it.
                bKeepConnOpen = true;
                string sCols = "iItemId, iOrderId, iLineType, iSubItemId, iRoomId, iStatus, iLineStatus, iAdults, iChilds, iInfants, bPaid, iClientId, sRemark, iRoomStatus, sCheckInTime, sCheckOutTime, bCoupon, bCouponRecieved, dtCreated";
                // Copies the old row's other columns; only the line number, dates, price and
                // dtUpdate are new.
                bool bOk = ExecuteSQL("INSERT INTO Reservations (" + sCols + ", iResLineId, dtStart, dtEnd, cPrice, dtUpdate) SELECT " + sCols + ", " + iNewResLineId.ToString() +
                    ", '" + SqlDay(dtSplit) + "', '" + SqlDay(dtNewLast) + "', " + cNewPrice.ToString(CultureInfo.InvariantCulture) + ", getdate() FROM Reservations WHERE iLineId = " + iLineId.ToString());
                int iNewLineId = bOk ? ExecuteIntScalar("SELECT @@IDENTITY") : 0;
                if (iNewLineId > 0)
                {
                    // The old line ends the night before dtSplit. If it can't be cut, the new line
                    // is deleted so the nights aren't held twice.
                    if (!ExecuteSQL("UPDATE Reservations SET dtEnd = '" + SqlDay(dtSplit.AddDays(-1)) + "', cPrice = " + (cPrice - cNewPrice).ToString(CultureInfo.InvariantCulture) +
                        ", dtUpdate = getdate() WHERE iLineId = " + iLineId.ToString()))
                    {
                        ExecuteSQL("DELETE FROM Reservations WHERE iLineId = " + iNewLineId.ToString());
                        return 0;
                    }
                    // Every night price from dtSplit on moves to the new line.
                    ExecuteSQL("UPDATE ResNightPrice SET iReservationsLineId = " + iNewLineId.ToString() + " WHERE iItemId = " + iItemId.ToString() +
                        " AND iReservationsLineId = " + iLineId.ToString() + " AND dtDate >= '" + SqlDay(dtSplit) + "'");
                }
                // 0 where the insert or the identity read failed.
                return iNewLineId;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.SplitRoom", ex);
                return 0;
            }
            finally { bKeepConnOpen = false; }
        }

        /// <summary>
        /// Joins line iLineId with an active line of the same order, room type and room whose nights run on from it (or into it):
        /// the earlier line takes the nights and the price of the later one, which is closed (iLineStatus 0).
        /// Answers the joined line's iLineId; 0 where there is nothing to join.
        /// </summary>
        public int TryMergeRoom(short iItemId, int iLineId)
        {
            try
            {
                DataRow dr = ResLine(iItemId, iLineId, 0, 0);
                // Lines with no room are never merged.
                if (dr == null || Convert.ToInt16(dr["iRoomId"]) == 0)
                    return 0;
                DateTime dtFirst = Convert.ToDateTime(dr["dtStart"]).Date, dtLast = Convert.ToDateTime(dr["dtEnd"]).Date;
                // A day use is never merged.
                if (dtLast < dtFirst)
                    return 0;
                DataSet dsRes = ds("SELECT iLineId, dtStart, dtEnd, cPrice FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + dr["iOrderId"].ToString() +
                    " AND iLineType = 0 AND iLineStatus = 1 AND iLineId <> " + iLineId.ToString() + " AND iSubItemId = " + dr["iSubItemId"].ToString() + " AND iRoomId = " + dr["iRoomId"].ToString() +
                    " AND (dtEnd = '" + SqlDay(dtFirst.AddDays(-1)) + "' OR dtStart = '" + SqlDay(dtLast.AddDays(1)) + "')");
                if (dsRes == null || dsRes.Tables[0].Rows.Count == 0)
                    return 0;
                // Where lines touch on both sides, only the first row is joined.
                DataRow drOther = dsRes.Tables[0].Rows[0];
                bool bOtherFirst = Convert.ToDateTime(drOther["dtEnd"]).Date < dtFirst;
                int iKeepId = bOtherFirst ? Convert.ToInt32(drOther["iLineId"]) : iLineId;
                int iCloseId = bOtherFirst ? iLineId : Convert.ToInt32(drOther["iLineId"]);
                DateTime dtNewFirst = bOtherFirst ? Convert.ToDateTime(drOther["dtStart"]).Date : dtFirst;
                DateTime dtNewLast = bOtherFirst ? dtLast : Convert.ToDateTime(drOther["dtEnd"]).Date;
                // The kept line carries both prices.
                decimal cPrice = CMisc.ToDecimal(dr["cPrice"]) + CMisc.ToDecimal(drOther["cPrice"]);

                // Each step runs only if the one before it succeeded.
                bool bOk = ExecuteSQL("UPDATE Reservations SET dtStart = '" + SqlDay(dtNewFirst) + "', dtEnd = '" + SqlDay(dtNewLast) + "', cPrice = " + cPrice.ToString(CultureInfo.InvariantCulture) +
                    ", dtUpdate = getdate() WHERE iLineId = " + iKeepId.ToString())
                    && ExecuteSQL("UPDATE Reservations SET iLineStatus = 0, dtUpdate = getdate() WHERE iLineId = " + iCloseId.ToString())
                    && ExecuteSQL("UPDATE ResNightPrice SET iReservationsLineId = " + iKeepId.ToString() + " WHERE iItemId = " + iItemId.ToString() + " AND iReservationsLineId = " + iCloseId.ToString());
                return bOk ? iKeepId : 0;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.TryMergeRoom", ex);
                return 0;
            }
        }
    }
}
