using System;
using System.Text;
using EZdb;
using EZMisc;
using EZResMgr;

namespace EZCommon
{
    /// <summary>The SMS of the program: which numbers can take one, and the sending through the maker's online service.</summary>
    public class CSMS
    {
        /// <summary>True for a mobile number: 05X and 7 digits, or +972 5X and 7 digits, with or without '-', ' ', '(' and ')'.</summary>
        public bool CheckCellNo(string sTel)
        {
            if (sTel == null)
                return false;
            StringBuilder sb = new StringBuilder();
            foreach (char c in sTel)
            {
                if (char.IsDigit(c))
                    sb.Append(c);
                else if (c != '-' && c != ' ' && c != '(' && c != ')' && !(c == '+' && sb.Length == 0))
                    return false;
            }
            string sNo = sb.ToString();
            if (sNo.StartsWith("972"))
                sNo = "0" + sNo.Substring(3);
            return sNo.Length == 10 && sNo.StartsWith("05");
        }

        /// <summary>Sends each package's message to its mobile numbers (the others are skipped) from sCallBack; how many SMS were sent.</summary>
        public int SendSMS(CInfoToken _Token, CMdb _mdb, CSmsPackage[] aPackages, string sCallBack, short iSmsItemId)
        {
            int iSent = 0;
            try
            {
                CWebService oService = new CWebService(_Token);
                for (int i = 0; aPackages != null && i < aPackages.Length; i++)
                {
                    if (aPackages[i] == null || string.IsNullOrEmpty(aPackages[i].sSMSMessage))
                        continue;
                    string[] aTels = Array.FindAll(aPackages[i].aList ?? new string[0], x => CheckCellNo(x));
                    if (aTels.Length > 0)
                        iSent += oService.SendSMS(iSmsItemId, sCallBack, aTels, aPackages[i].sSMSMessage);
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CSMS.SendSMS", ex);
            }
            return iSent;
        }

        /// <summary>Sends sMessage to the numbers asTels from sCallBack; how many SMS were sent.</summary>
        public int SendSMS(CInfoToken _Token, CMdb _mdb, string[] asTels, string sCallBack, string sMessage, short iItemId)
        {
            return SendSMS(_Token, _mdb, new CSmsPackage[] { new CSmsPackage { aList = asTels, sSMSMessage = sMessage } }, sCallBack, iItemId);
        }
    }
}
