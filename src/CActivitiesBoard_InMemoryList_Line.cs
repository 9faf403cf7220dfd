/*
 * A plain record of one booked activity's row, holding its order, extra line, worker, treatment
 * and client fields side by side, with the string fields starting as "" rather than null. Its only
 * logic is bStatus, which combines three separate status fields into one test, so code holding a
 * row can tell active rows from inactive ones without knowing which field each status lives in.
 */
using System;

namespace MidaLia
{
    /// <summary>A booked activity as the activities board's in-memory list keeps it (an activity line of an extra line of an order).</summary>
    public class CActivitiesBoard_InMemoryList_Line
    {
        public short iItemId;
        public int iOrderId;
        public short iLineType;
        public int iAddsLineId;
        public int iReservationLineId;
        public short iIndex;
        public short iExtraId;
        public short iDeptId;
        public short iAddsQty;
        public DateTime dtOrderStart;
        public DateTime dtOrderEnd;
        public short iActivityItemId;
        public short iActivityId;
        public int iTreatId;
        public short iWorkerId;
        /// <summary>
        /// Starts as "", so text built from it reads empty rather than null when the row is filled
        /// without a description.
        /// </summary>
        public string sActivityDesc = "";
        public short iSort;
        public short iActivityType;
        public DateTime dtStart;
        public DateTime dtEnd;
        public short iQty;
        public int iClientId;
        public string sClientName = "";
        public int iOrderFlag;
        public bool bVIP;
        public short iHourDiff;
        public bool bCoupon;
        public bool bCouponRecieved;
        public bool bPaid;
        public short iRoomStatus;
        public string sRemark = "";
        public string sAddsRemark = "";
        public string sExtraDesc = "";
        public string sWorkerName = "";
        public string sWorkerColor = "";
        public int iSubItemId;
        public short iRoomId;
        public string sTreatDesc = "";
        public string sTreatColor = "";
        public int iACT_Status;
        public short iAdds_LineStatus;
        public int iAdds_Status;

        /// <summary>The activity, its extra line and its reservation line are all active.</summary>
        public bool bStatus
        {
            // The first two statuses must be exactly 1, while the third only needs to be non-zero.
            // For example, 1, 1 and 2 give true, but 1, 1 and 0 give false, and so do 2, 1 and 1.
            get { return iACT_Status == 1 && iAdds_LineStatus == 1 && iAdds_Status != 0; }
        }
    }
}
