using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of an extra line of an order: Adds.</summary>
    public class bxAdds
    {
        public short iItemId;
        public int iLineId;
        public int iOrderId;
        public short iLineType;
        public int iReservationLineId;
        public short iExtraId;
        public short iQty;
        public short iLineStatus;
        public bool bPaid;
        public bool bCoupon;
        public bool bCouponRecieved;
        public string sRemark = "";
    }
}
