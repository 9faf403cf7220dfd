using System;

namespace EZCommon
{
    /// <summary>A room's line of the dining room report: its order and client, and its meals (aaMeals, one a meal type).</summary>
    public class CDinningRoomRpt_Line
    {
        public int iOrderId;
        public short iResLineId;
        public int iSubItemId;
        public short iRoomId;
        public short iBlockSort;
        public int iSort;
        public string sClientName = "";
        public string sRoomName = "";
        public string sSubItemName = "";
        public Array aaMeals;
    }
}
