using System;
using System.Collections.Generic;

namespace EZCommon
{
    /// <summary>A room type of a property (SubItems) with its rooms.</summary>
    public class CSubItem
    {
        public short iItemId;
        public int iSubItemId;
        public string sName = "";
        public List<CRoom> lstRooms = new List<CRoom>();

        // as a line of an order (Reservations): the line, its stay and its extras, and what the online service is to do with it
        public int iLineId;
        public int iOrderId;
        public short iRoomId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public short iAdults;
        public short iChilds;
        public decimal cPrice;
        public int iClientId;
        public string sRemark = "";
        public List<CAdd> lstAdds = new List<CAdd>();
        public int iChangeLevel;
    }
}
