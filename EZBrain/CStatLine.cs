using System;

namespace EZBrain
{
    /// <summary>A line of income as CStat2 reads it: an extra (iExtraId > 0) or a room line of an order, on its day.</summary>
    public class CStatLine
    {
        public short iItemId;
        public int iOrderId;
        public int iExtraId;
        public short iDeptId;
        public int iQty;
        public decimal cExtras;
        public DateTime dtStart;
        public short iResMode;
        public short iRoomStatus;
    }
}
