using System;

namespace EZCommon
{
    /// <summary>A reservation line of a rooming list: its nights (dtStart to dtEnd, the last night) and its check-in and check-out times.</summary>
    public class CRoomingListLine
    {
        public int iReservationsLineId;
        public int iSubItemId;
        public short iRoomId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public string sCheckInTime = "";
        public string sCheckOutTime = "";
        public bool bResNeedUpdate;
    }
}
