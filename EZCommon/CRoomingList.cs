/*
 * Reads the reservation lines of one order and line type and groups them by room type. LoadFromDB
 * clears lstBulks, then walks the rows sorted by iSubItemId and adds a new CRoomingList_BulkLine
 * each time the room type changes, filling it with CRoomingListLine objects.
 */
using System;
using System.Collections;
using System.Data;
using EZdb;

namespace EZCommon
{
    /// <summary>The rooming list of an order: its reservation lines (Reservations), grouped by room type.</summary>
    public class CRoomingList
    {
        /// <summary>
        /// Holds CRoomingList_BulkLine objects, one for each run of equal iSubItemId.
        /// </summary>
        public ArrayList lstBulks = new ArrayList();

        public bool LoadFromDB(CMdb mdb, CWebService WS, short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            lstBulks.Clear();
            // Sorting by iSubItemId puts lines of one room type next to each other, which the
            // grouping below needs.
            DataSet ds = mdb.ds("SELECT iLineId, iSubItemId, iRoomId, dtStart, dtEnd, sCheckInTime, sCheckOutTime FROM Reservations WHERE iItemId = " + iItemId.ToString() +
                " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString() + " ORDER BY iSubItemId, iLineId");
            // Returns false with lstBulks already emptied.
            if (ds == null)
                return false;
            CRoomingList_BulkLine oBulk = null;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CRoomingListLine oLine = new CRoomingListLine();
                oLine.iReservationsLineId = Convert.ToInt32(dr["iLineId"]);
                // A null room type becomes 0, so such lines form a group of their own under 0.
                oLine.iSubItemId = dr["iSubItemId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iSubItemId"]);
                oLine.iRoomId = dr["iRoomId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iRoomId"]);
                oLine.dtStart = Convert.ToDateTime(dr["dtStart"]);
                oLine.dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                oLine.sCheckInTime = dr["sCheckInTime"].ToString();
                oLine.sCheckOutTime = dr["sCheckOutTime"].ToString();
                // A new group starts whenever the room type differs from the previous row's, e.g.
                // room types 3, 3, 5 give two groups of two and one lines.
                if (oBulk == null || oBulk.iSubItemId != oLine.iSubItemId)
                {
                    oBulk = new CRoomingList_BulkLine();
                    oBulk.iSubItemId = oLine.iSubItemId;
                    lstBulks.Add(oBulk);
                }
                oBulk.lstLines.Add(oLine);
            }
            return true;
        }
    }
}
