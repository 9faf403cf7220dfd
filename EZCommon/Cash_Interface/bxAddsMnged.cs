using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of an active extra line with what the boards need of its order and of its extra (Adds, Orders, ItemExtrasPriceList, ActivitiesJoinExtras).</summary>
    public class bxAddsMnged
    {
        public short iItemId;
        public int iLineId;
        public int iOrderId;
        public short iLineType;
        public short iLineStatus;
        public short iExtraId;
        public short iQty;
        public DateTime dtValue;
        public string sTiming = "";
        public bool bPaid;
        public bool bTiming;
        public bool bActivity;
        public short iAgentId;
        public int iParentClientId;
        public short iParentRoomStatus;
        public int O_iFlag;
    }
}
