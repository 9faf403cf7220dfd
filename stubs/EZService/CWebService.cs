// Stand-in for the maker's online service (EZdb.CWebService), which can't be had here: in process, no network.
// Calls that store data keep them in the stand-in's own store (shared by the stations of this process).
using System;
using System.Collections.Generic;
using EZMisc;

namespace EZdb
{
    public class CWebService
    {
        private static readonly object _oLock = new object();
        private static Dictionary<string, int> _lstLastKeys = new Dictionary<string, int>();
        private static List<object[]> _lstMemberEntries = new List<object[]>();
        private CInfoToken _Token;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        /// <summary>The next key of a table of a property, as the service hands it out.</summary>
        private static int NextKey(string sTable, short iItemId)
        {
            lock (_oLock)
            {
                string sKey = sTable + "_" + iItemId.ToString();
                int iKey;
                _lstLastKeys.TryGetValue(sKey, out iKey);
                _lstLastKeys[sKey] = ++iKey;
                return iKey;
            }
        }

        /// <summary>Logs a member's entry (bExit false: a new entry, whose key it returns) or cancels entry iPK (bExit true: returns iPK).</summary>
        public int InsMemberEntriesLog(short iItemId, int iPK, int iAddsLineId, DateTime dtDate, bool bExit)
        {
            lock (_oLock)
            {
                if (!bExit)
                    iPK = NextKey("MemberEntriesLog", iItemId);
                _lstMemberEntries.Add(new object[] { iItemId, iPK, iAddsLineId, dtDate, !bExit });
                return iPK;
            }
        }
    }
}
