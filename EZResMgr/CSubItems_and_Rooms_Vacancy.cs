/*
 * Loads a property's room types with their rooms in one query and marks each room free or taken
 * for a period. Fill must run before lstSubItems is read. Each call clears the list and rebuilds
 * it, while the private fields keep the token, database and property given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>The room types of a property with their rooms, each marked free or taken (by a reservation line or a maintenance) in a period.</summary>
    public class CSubItems_and_Rooms_Vacancy
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;
        public List<CSubItem> lstSubItems = new List<CSubItem>();

        public CSubItems_and_Rooms_Vacancy(CInfoToken a_Token, CMdb a_mdb, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
        }

        /// <summary>Fills the room types and rooms; a room is free where no active line of eLineType (other than iExceptLineId) nor maintenance covers a night from dtStart to dtEnd.</summary>
        public bool Fill(eOrderLineType_t eLineType, int iSubItemId, DateTime dtStart, DateTime dtEnd, int iExceptLineId)
        {
            // Cleared first, so a failed call leaves an empty list rather than the last result.
            lstSubItems.Clear();
            string sFirst = dtStart.ToString("yyyy-MM-dd"), sLast = dtEnd.ToString("yyyy-MM-dd");
            // A line or a maintenance is counted when it starts on or before dtEnd and ends on or
            // after dtStart, both bounds inclusive. So a stay ending on dtStart's day marks the
            // room taken. iTaken adds the two counts, and iExceptLineId keeps the line being
            // edited from blocking its own room.
            DataSet ds = _mdb.ds("SELECT SI.iSubItemId, SI.sName, RN.iRoomId, RN.sRoomName, " +
                "(SELECT count(*) FROM Reservations R WHERE R.iItemId = RN.iItemId AND R.iRoomId = RN.iRoomId AND R.iStatus = 1 AND R.iLineType = " + ((int)eLineType).ToString() +
                " AND R.iLineStatus = 1 AND R.iLineId <> " + iExceptLineId.ToString() +
                " AND R.dtStart <= '" + sLast + "' AND R.dtEnd >= '" + sFirst + "') + " +
                "(SELECT count(*) FROM RoomMaintenance M WHERE M.iItemId = RN.iItemId AND M.iRoomId = RN.iRoomId AND M.dtStart <= '" + sLast + "' AND M.dtEnd >= '" + sFirst + "') AS iTaken " +
                "FROM SubItems SI INNER JOIN tblSIRoomsNames RN ON RN.iItemId = SI.iItemId AND RN.iSubItemId = SI.iSubItemId " +
                "WHERE SI.iItemId = " + _iItemId.ToString() + (iSubItemId > 0 ? " AND SI.iSubItemId = " + iSubItemId.ToString() : "") +
                " ORDER BY SI.iSubItemId, RN.iRoomId");
            if (ds == null)
                return false;
            CSubItem oSubItem = null;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                int iSI = Convert.ToInt32(dr["iSubItemId"]);
                // Rows come ordered by room type and then by room, so a new CSubItem starts
                // exactly when the type id changes.
                if (oSubItem == null || oSubItem.iSubItemId != iSI)
                {
                    oSubItem = new CSubItem();
                    oSubItem.iItemId = _iItemId;
                    oSubItem.iSubItemId = iSI;
                    oSubItem.sName = dr["sName"].ToString();
                    lstSubItems.Add(oSubItem);
                }
                CRoom oRoom = new CRoom();
                oRoom.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                oRoom.sRoomName = dr["sRoomName"].ToString();
                // A room is free only when both counts are zero.
                oRoom.bVacancy = Convert.ToInt32(dr["iTaken"]) == 0;
                oSubItem.lstRooms.Add(oRoom);
            }
            return true;
        }
    }
}
