using System;

namespace EZdb
{
    /// <summary>A room out of order for maintenance (RoomMaintenance), sent to the online service.</summary>
    public class CRoomMaintenanceLine
    {
        /// <summary>
        /// Set this before InsUpd; the line is sent through it.
        /// </summary>
        public CWebService Service;
        public short iItemId;
        public int iLineId;
        public short iRoomId;
        /// <summary>
        /// Starts as "" so an unset description is sent as empty text, not null.
        /// </summary>
        public string sDesc = "";
        public int iOrderId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public DateTime dtCreated;
        public bool bStatus;
        public bool bDeleted;

        /// <summary>Answers the line's number at the service (a new one where iLineId is 0).</summary>
        public int InsUpd()
        {
            return Service.InsUpdRoomMaintenance(iItemId, iLineId, iRoomId, sDesc, iOrderId, dtStart, dtEnd, dtCreated, bStatus, bDeleted);
        }
    }
}
