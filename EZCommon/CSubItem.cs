using System;

namespace EZCommon
{
    /// <summary>A line of a reservation: a room of a room type (iSubItemId) from dtStart to its last night dtEnd, its guests and price.</summary>
    public class CSubItem
    {
        public short iResLineId;
        public int iSubItemId;
        public short iRoomId;
        public short iRoomStatus;
        public DateTime dtStart;
        public DateTime dtEnd;
        public short iAdults;
        public short iChilds;
        public short iInfants;
        public decimal cPrice;
        public bool bCoupon;
        public int iClientId;
        public int iChangeLevel;
        public string sRemark = "";
        public string sCheckInTime = "";
        public string sCheckOutTime = "";
    }
}
