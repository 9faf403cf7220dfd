using System;
using System.Data;
using EZCommon;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>A client's account as the open format lists it (B110): the client's details and the balance of its documents in the period.</summary>
    class CTaxClientAccount
    {
        public string sRecordCode = "B110";
        public string sHPNumber = "";
        public int iClientId;
        public string sClientName = "";
        public string sClientAddress = "";
        public string sClientTel1 = "";
        public string sId = "";
        public decimal cBalance;

        public CTaxClientAccount(string a_sHPNumber)
        {
            sHPNumber = a_sHPNumber;
        }

        public void Fill(DataRow dr)
        {
            iClientId = Convert.ToInt32(dr["iClientId"]);
        }

        /// <summary>The account record (B110) in the open format's 317 places; the balance is the client's debit.</summary>
        public string Format(int iLineCounter, CInfoToken Token)
        {
            string sRes = sRecordCode;
            sRes += CStr.Format(iLineCounter, 9, "0");
            sRes += CStr.Format(sHPNumber, 9, "0");
            sRes += CStr.Format(iClientId, 15, " ");
            sRes += CStr.Format(sClientName, 50, " ");
            sRes += CStr.Format("", 15, " ");                   // trial balance code
            sRes += CStr.Format("", 30, " ");                   // trial balance
            sRes += CStr.Format(sClientAddress, 50, " ");
            sRes += CStr.Format("", 10, " ");                   // house no.
            sRes += CStr.Format("", 30, " ");                   // city
            sRes += CStr.Format("", 8, " ");                    // zip code
            sRes += CStr.Format("", 30, " ");                   // country
            sRes += CStr.Format("", 2, " ");                    // country code
            sRes += CStr.Format("", 15, " ");                   // parent account
            sRes += CStr.Format(0m, 15);                        // opening balance
            sRes += CStr.Format(Math.Max(0, cBalance), 15);     // debit
            sRes += CStr.Format(Math.Max(0, -cBalance), 15);    // credit
            sRes += CStr.Format("0", 4, "0");                   // classification
            sRes += CStr.Format(sId, 9, "0");
            sRes += CStr.Format("", 7, " ");                    // branch
            sRes += CStr.Format(0m, 15);                        // opening balance in foreign currency
            sRes += CStr.Format("", 3, " ");
            sRes += CStr.Format("", 16, " ");
            return sRes;
        }
    }
}
