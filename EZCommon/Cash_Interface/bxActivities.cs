using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a booked activity (one a person or a group of an extra line): Activities.</summary>
    public class bxActivities
    {
        public short iItemId;
        public int iLineId;
        public int iAddsLineId;
        public short iIndex;
        public short iActivityItemId;
        public short iActivityId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public short iQty;
        public short iRoomStatus;
        public int iStatus;
        public int iTreatId;
        public short iWorkerId;
        public string sRemark = "";
    }
}
