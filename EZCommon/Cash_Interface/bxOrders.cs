/*
 * One Orders row as the cache reads it: each field takes the column of its name, keeping its
 * default where that column is absent or null.
 */
using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a reservation (order): Orders.</summary>
    public class bxOrders
    {
        public short iItemId;
        public int iOrderId;
        public short iLineType;
        public int iClientId;
        public int iStatus;
        public DateTime dtStart;
        public short iNights;
        public int iFlag;
        public bool bPaid;
        public short iRoomStatus;
    }
}
