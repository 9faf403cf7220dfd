using System;
using System.Data;

namespace EZResMgr
{
    /// <summary>
    /// The data of a guest registration card (CData.GetGuestRegCardData): the order line and its client as the
    /// database holds them, in the card's language and copy; CData.xmlGuestRegCard makes the card's XML of it, and the
    /// report screen keeps it (GuestCard) where a tablet sends the card to be signed.
    /// </summary>
    public class GuestRegCardData
    {
        public short iItemId;
        public int iOrderId;
        public int iLineId;
        public int iClientId;
        public short iLang;
        public short iCopyType;
        public string sItemName = "";
        public DataRow drOrder;
        public DataRow drLine;
        public DataRow drClient;
    }
}
