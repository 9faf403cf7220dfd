using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a reservation line (a room): Reservations.</summary>
    public class bxReservations
    {
        public short iItemId;
        public int iLineId;
        public int iOrderId;
        public int iClientId;
        public int iSubItemId;
        public short iRoomId;
        public int iStatus;
        public short iLineStatus;
        public short iRoomStatus;
    }
}
