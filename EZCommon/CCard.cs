using System;

namespace EZCommon
{
    /// <summary>A credit card kept with an order (Orders.sCCard): its fields joined by '|'.</summary>
    public class CCard
    {
        public eCCardType iCardType;
        public string sCardNo = "";
        public short iExpMonth;
        public short iExpYear;
        public string sID = "";
        public string sAouthorizationNo = "";
        public decimal cAouthorization;   // the amount authorised under sAouthorizationNo (Form1: cleared with it)
        public string sCVV = "";
        public bool bEzToken;

        /// <summary>Reads the card from "type|number|month|year|id|authorisation|cvv|token".</summary>
        public void FromString(string sCard)
        {
            string[] a = (sCard ?? "").Split('|');
            try
            {
                iCardType = (eCCardType)Convert.ToInt32(a[0]);
                sCardNo = a.Length > 1 ? a[1] : "";
                iExpMonth = a.Length > 2 ? Convert.ToInt16(a[2]) : (short)0;
                iExpYear = a.Length > 3 ? Convert.ToInt16(a[3]) : (short)0;
                sID = a.Length > 4 ? a[4] : "";
                sAouthorizationNo = a.Length > 5 ? a[5] : "";
                sCVV = a.Length > 6 ? a[6] : "";
                bEzToken = a.Length > 7 && a[7] == "1";
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CCard.FromString", ex);
            }
        }
    }
}
