using System;

namespace EZCommon
{
    /// <summary>A room type (or a room) of a yearly report, with its twelve monthly values.</summary>
    public class SI_MonthValues
    {
        public int iSubItemId;
        public string sName = "";
        public short iRoomId;
        public string sRoomName = "";
        public short iQty;
        public Array aMonthValues_Lina;
        public Array aMonthValues_Adds;
        public Array aiOOO;
        public Array aiOverNights;
    }
}
