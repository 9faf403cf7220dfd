using System;

namespace EZResMgr
{
    /// <summary>A ticket of an extra (CData.lstFlightTicket): one a person of the line, numbered iTicketNo of iTickets.</summary>
    public class CBon_PrnFlightTicket
    {
        public short iItemId;
        public int iOrderId;
        public int iLineId;
        public int iTicketNo;
        public int iTickets;
        public string sDesc = "";
        public string sClientName = "";
        public string sTiming = "";
        public DateTime dtValue;
    }
}
