using System;
using System.Collections.Generic;

namespace EZCommon
{
    /// <summary>
    /// A room type of a property (SubItems) with its rooms; and, as a line of a reservation, a room of that type from
    /// dtStart to its last night dtEnd, its guests and price.
    /// </summary>
    public class CSubItem
    {
        public short iItemId;
        public int iSubItemId;
        public string sName = "";
        public List<CRoom> lstRooms = new List<CRoom>();

        // as a line of a reservation
        public short iResLineId;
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
        public int iLineId;
        public int iOrderId;
        public List<CAdd> lstAdds = new List<CAdd>();
        public string sRemark = "";
        public string sCheckInTime = "";
        public string sCheckOutTime = "";
    }
}
