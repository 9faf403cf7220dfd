using System;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>A line of the property owner's report (CRptPropertyOwner): a room line, an extra, an expense or a maintenance charge,
    /// its price in the order's currency (_1) and in the country's (_0), and the owner's part of it.</summary>
    public class CRptPropertyOwner_Line
    {
        public eRptPropOwnerLineType_t eRptPropOwnerLineType;
        public short iItemId;
        public int iOrderId;
        public int iReservationsLineId;
        public int iAddsLineId;
        public int iExtraId;
        public int iClientId;
        public short iAgentId;
        public int iPropOwnerId;
        public int iSubItemId;
        public short iRoomId;
        public short iRoomsGroup;
        public short iCurrency;
        public short iNights;
        public bool bPaid;
        public DateTime dtStart;
        public DateTime dtEnd;
        public decimal cExchangeRate;
        public decimal cGrossPrice;
        public decimal cAgentFixed;
        public decimal cAgent_1;
        public decimal cPrice_1;
        public decimal cPrice_0;
        public decimal cPropertyOwnerFixed;
        public decimal cPropOwnerPercent;
        public decimal cPropOwner_1;
        public decimal cPropOwner_0;
        public string sClientName = "";
        public string sDesc = "";
        public string sRemark = "";
        public string sRoomName = "";
        public string sSIName = "";
    }
}
