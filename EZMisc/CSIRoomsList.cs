/*
 * Loads one property's rooms grouped by room type, relying on the query's ordering by iSubItemId
 * so each type's rows arrive together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZdb;

namespace EZMisc
{
    /// <summary>The rooms of a property by room type (tblSIRoomsNames).</summary>
    public class CSIRoomsList
    {
        private CMdb _mdb;
        public List<CSIRooms> lstSIsRooms = new List<CSIRooms>();

        public CSIRoomsList(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        public bool LoadFromDB(bool bActiveOnly, CMdb mdb, short iItemId)
        {
            // Clearing first means a failed query leaves the list empty rather than stale.
            lstSIsRooms.Clear();
            DataSet ds = mdb.ds("SELECT * FROM tblSIRoomsNames WHERE iItemId = " + iItemId.ToString() + " ORDER BY iSubItemId, iRoomId");
            if (ds == null)
                return false;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                int iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                // A new group opens only when iSubItemId differs from the last group's: rows 1,1,2
                // give groups 1 (two rooms) and 2 (one room).
                if (lstSIsRooms.Count == 0 || lstSIsRooms[lstSIsRooms.Count - 1].iSubItemId != iSubItemId)
                    lstSIsRooms.Add(new CSIRooms { iSubItemId = iSubItemId });
                // Only type, id and name are filled; the other fields keep their defaults.
                CSIRoom Room = new CSIRoom();
                Room.iSubItemId = iSubItemId;
                Room.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                Room.sRoomName = dr["sRoomName"].ToString();
                lstSIsRooms[lstSIsRooms.Count - 1].lstRooms.Add(Room);
            }
            return true;
        }
    }
}
