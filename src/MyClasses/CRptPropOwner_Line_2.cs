using System;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>A line of the property owner's statement (CRptPropOwner_2): a room line (by month for a monthly order), an extra,
    /// an expense, a maintenance charge or the management fee; its amounts in the order's currency (_1) and the country's (_0).</summary>
    public class CRptPropOwner_Line_2
    {
        public eRptPropOwnerLineType_t eRptPropOwnerLineType;
        public short iItemId;
        public int iOrderId;
        public int iReservationLineId;
        public int iAddsLineId;
        public int iClientId;
        public short iAgentId;
        public int iAgentClientId;
        public int iPropOwnerId;
        public int iSubItemId;
        public short iRoomId;
        public short iRoomsGroup;
        public short iCurrency;
        public short iStatus;
        public int iMonthIndex = -1;
        public bool bMonthly;
        public bool bPaid;
        public bool bPaidByClient;
        public bool bLineTarrifPercent;
        public DateTime dtStart;
        public DateTime dtEnd;
        public DateTime dtStart_ForRpt;
        public DateTime dtEnd_ForRpt;
        public decimal cPrice_0;
        public decimal cPrice_1;
        public decimal cAgent_0;
        public decimal cAgent_1;
        public decimal cLocalAmount;
        public decimal cLineTarrif;
        public decimal cManagementFee;
        public decimal cPaid;
        public decimal cPaid_ByClient;
        public decimal cPropertyOwner;
        public decimal cPropertyOwner_1;
        public decimal cPropertyOwnerFixed;
        public decimal cPropertyOwnerPercent;
        public string sDesc = "";
        public string sPropOwnerName = "";
        public string sRemark = "";
        public string sRoomName = "";
    }
}
