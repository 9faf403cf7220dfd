using System;

namespace MidaLia.MyClasses
{
    /// <summary>An attraction ticket (an extra line with a time or an activity) as the attractions board's in-memory list keeps it.</summary>
    public class CAttractionsBoard_InMemoryList_Line
    {
        public short iItemId;
        public int iAddsLineId;
        public short iIndex;
        public short iLineType;
        public int iOrderId;
        public int iO_Flag;
        public DateTime dtStart;
        public DateTime dtEnd;
        public short iAddsQty;
        public short iQty;
        public short iRoomStatus;
        public bool bPaid;
        public short iLineStatus;
        public short iExtraId;
        public int iClientId;
        public short iAgentId;
        public string sTiming = "";
        public short iDeptId;
        public short iSubDeptId;
        public string sProfitCntrList = "";
    }
}
