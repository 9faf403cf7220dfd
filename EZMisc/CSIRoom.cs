/*
 * Holds one room's identity, order, owner share, fee and dates, for an overriding InsUpd to store.
 */
using System;
using EZdb;

namespace EZMisc
{
    /// <summary>A room of a room type (tblSIRoomsNames).</summary>
    public class CSIRoom
    {
        public short iRoomId;
        public int iSubItemId;
        public string sRoomName = "";
        public short iSort;
        public short iBlockSort;
        public decimal cPropertyOwnerPercent;
        public decimal cManagementFee;
        public DateTime dtCreated;
        public DateTime dtEnd;

        /// <summary>
        /// Answers false without storing; CSIRoomOnLine overrides it.
        /// </summary>
        public virtual bool InsUpd(short iItemId)
        {
            return false;
        }
    }
}
