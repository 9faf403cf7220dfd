// Stand-in for the maker's online service (EZdb.CWebService), which can't be had: no network. It keeps what is sent to it
// in a store of its own, in memory (the reservation lines that a client station moves, splits and joins); sign-in and the
// licence always refuse. README: "Stand-ins".
using System;
using System.Collections.Generic;
using EZMisc;

namespace EZdb
{
    public class CWebService
    {
        /// <summary>A reservation line as the service keeps it: its nights from dtStart to dtEnd, both included.</summary>
        public class CStoreResLine
        {
            public short iItemId;
            public int iLineId;
            public int iOrderId;
            public int iSubItemId;
            public short iRoomId;
            public DateTime dtStart;
            public DateTime dtEnd;
            public bool bActive = true;
        }

        /// <summary>The service's own store.</summary>
        public static readonly List<CStoreResLine> lstResLines = new List<CStoreResLine>();

        private CInfoToken _Token;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        private static CStoreResLine Line(short iItemId, int iLineId)
        {
            return lstResLines.Find(x => x.iItemId == iItemId && x.iLineId == iLineId && x.bActive);
        }

        private static bool bRoomFree(short iItemId, short iRoomId, DateTime dtFirst, DateTime dtLast, int iExceptLineId)
        {
            return iRoomId == 0 || !lstResLines.Exists(x => x.bActive && x.iItemId == iItemId && x.iRoomId == iRoomId && x.iLineId != iExceptLineId
                && x.dtStart <= dtLast && (x.dtEnd < x.dtStart ? x.dtStart : x.dtEnd) >= dtFirst);
        }

        /// <summary>Moves iNights nights from dtStart of the line to the room; the line's id, 0 where it is unknown or the room is held.</summary>
        public int MoveRoom_ByLineId(short iItemId, int iUserId, int iLineId, int iSubItemId, short iRoomId, DateTime dtStart, short iNights, bool bBronze)
        {
            return MoveRoom_ByLineId2(iItemId, iUserId, iLineId, iSubItemId, iRoomId, dtStart, dtStart.Date.AddDays(Math.Max(1, (int)iNights)), bBronze);
        }

        /// <summary>As MoveRoom_ByLineId, for the stay from dtStart to the check-out day dtEnd.</summary>
        public int MoveRoom_ByLineId2(short iItemId, int iUserId, int iLineId, int iSubItemId, short iRoomId, DateTime dtStart, DateTime dtEnd, bool bBronze)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                DateTime dtLast = dtEnd.Date.AddDays(-1) < dtStart.Date ? dtStart.Date : dtEnd.Date.AddDays(-1);
                if (oLine == null || !bRoomFree(iItemId, iRoomId, dtStart.Date, dtLast, iLineId))
                    return 0;
                oLine.iSubItemId = iSubItemId;
                oLine.iRoomId = iRoomId;
                oLine.dtStart = dtStart.Date;
                oLine.dtEnd = dtLast;
                return iLineId;
            }
        }

        public int MoveDayUseRoom_RoomOnly(short iItemId, int iLineId, int iSubItemId, short iRoomId, bool bBronze, int iUserId)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || !bRoomFree(iItemId, iRoomId, oLine.dtStart, oLine.dtStart, iLineId))
                    return 0;
                oLine.iSubItemId = iSubItemId;
                oLine.iRoomId = iRoomId;
                return iLineId;
            }
        }

        /// <summary>Takes the line out of its room (room 0: its room type only).</summary>
        public int RemRoomBlock(short iItemId, int iUserId, int iLineId, bool bBronze)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null)
                    return 0;
                oLine.iRoomId = 0;
                return iLineId;
            }
        }

        /// <summary>Splits the line at dtSplit: a new line takes iNights nights from dtSplit; its id, 0 where the line doesn't hold nights on both sides.</summary>
        public int UpdReservation_SplitRoom(short iItemId, int iLineId, int iUserId, int iFlags, int iOrderId, int iSubItemId, short iResLineId, DateTime dtStart,
            short iRoomId, short iNights, DateTime dtSplit)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || dtSplit.Date <= oLine.dtStart || dtSplit.Date > oLine.dtEnd)
                    return 0;
                CStoreResLine oNew = new CStoreResLine();
                oNew.iItemId = iItemId;
                oNew.iLineId = 1;
                foreach (CStoreResLine x in lstResLines)
                    oNew.iLineId = Math.Max(oNew.iLineId, x.iLineId + 1);
                oNew.iOrderId = oLine.iOrderId;
                oNew.iSubItemId = oLine.iSubItemId;
                oNew.iRoomId = oLine.iRoomId;
                oNew.dtStart = dtSplit.Date;
                oNew.dtEnd = oLine.dtEnd;
                oLine.dtEnd = dtSplit.Date.AddDays(-1);
                lstResLines.Add(oNew);
                return oNew.iLineId;
            }
        }

        /// <summary>Joins the line with a line of its order in the same room whose nights run on from it; the kept line's id, 0 where there is none.</summary>
        public int UpdReservation_TryMergeRoom(short iItemId, int iUserId, int iFlags, int iLineId)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || oLine.iRoomId == 0)
                    return 0;
                CStoreResLine oOther = lstResLines.Find(x => x.bActive && x.iItemId == iItemId && x.iOrderId == oLine.iOrderId && x.iLineId != iLineId
                    && x.iRoomId == oLine.iRoomId && x.iSubItemId == oLine.iSubItemId && (x.dtEnd == oLine.dtStart.AddDays(-1) || x.dtStart == oLine.dtEnd.AddDays(1)));
                if (oOther == null)
                    return 0;
                CStoreResLine oFirst = oOther.dtStart < oLine.dtStart ? oOther : oLine, oLast = oFirst == oLine ? oOther : oLine;
                oFirst.dtEnd = oLast.dtEnd;
                oLast.bActive = false;
                return oFirst.iLineId;
            }
        }
    }
}
