// Stand-in for the maker's online service (see CWebService.cs): the calls of the local database procedures (CLocalMdb),
// which keep what they are sent in the stand-in's own store (CWebService.cs), from which the stations replicate it.
using System;
using System.Collections.Generic;
using EZMisc;

namespace EZdb
{
    public partial class CWebService
    {
        /// <summary>Logs a member's entry (bExit false: a new entry, whose key it returns) or closes entry iPK (bExit true: returns iPK).</summary>
        public int InsMemberEntriesLog(short iItemId, int iPK, int iAddsLineId, DateTime dtDate, bool bExit)
        {
            lock (_oLock)
            {
                if (!bExit)
                    return Put("MemberEntriesLog", 2, "iItemId,iPK,iAddsLineId,dtEntry,bActive", iItemId, Max("MemberEntriesLog", "iPK", iItemId) + 1, iAddsLineId, dtDate, true);
                return Put("MemberEntriesLog", 2, "iItemId,iPK,bActive", iItemId, iPK, false);
            }
        }

        /// <summary>The address of the service; here the stand-in's own name.</summary>
        public string HelloWorldServerPath()
        {
            return "EZService stand-in";
        }

        public bool InsUpdClientDetails(short iItemId, CClient[] aClients)
        {
            foreach (CClient oClient in aClients)
                InsUpdClientDetails(iItemId, oClient);
            return true;
        }
    }
}
