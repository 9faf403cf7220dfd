// More of the stand-in for EZdb.CWebService (CWebService.cs): the maker's mail accounts and its SMS gateway.
// The maker's accounts can't be had: the stand-in holds none unless a test sets one (an empty account sends
// nothing). The gateway reaches no phone: it keeps each message that it is given, a line a number, in its store.
using System;
using System.Collections.Generic;
using EZCommon;
using EZdb.ezgocoil;

namespace EZdb
{
    public partial class CWebService
    {
        /// <summary>An SMS as the gateway keeps it.</summary>
        public class CStoreSms
        {
            public short iItemId;
            public string sCallBack;
            public string sTel;
            public string sMessage;
            public DateTime dtSent;
        }

        public static readonly List<CStoreSms> lstSms = new List<CStoreSms>();
        public static readonly Dictionary<int, EzSmtp> dicSmtp = new Dictionary<int, EzSmtp>();

        /// <summary>The service's mail account iAccount; an empty one where it has none.</summary>
        public EzSmtp EzSmtp(int iAccount)
        {
            lock (dicSmtp)
            {
                EzSmtp oSmtp;
                return dicSmtp.TryGetValue(iAccount, out oSmtp) ? oSmtp : new EzSmtp();
            }
        }

        /// <summary>Sends sMessage from the property's call back number to each of aTels; how many it sent.</summary>
        public int SendSMS(short iItemId, string sCallBack, string[] aTels, string sMessage)
        {
            int iSent = 0;
            lock (lstSms)
            {
                for (int i = 0; aTels != null && i < aTels.Length; i++)
                    if (!string.IsNullOrEmpty(aTels[i]) && !string.IsNullOrEmpty(sMessage))
                    {
                        lstSms.Add(new CStoreSms { iItemId = iItemId, sCallBack = sCallBack, sTel = aTels[i], sMessage = sMessage, dtSent = dt.Now() });
                        iSent++;
                    }
            }
            return iSent;
        }
    }
}
