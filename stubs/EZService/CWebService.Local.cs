// Stand-in for the maker's online service (see CWebService.cs): the calls of the local database procedures (CLocalMdb),
// which keep what they are sent in the stand-in's own store, in memory.
using System;
using System.Collections.Generic;
using EZMisc;

namespace EZdb
{
    public partial class CWebService
    {
        private static readonly object _oStoreLock = new object();
        private static Dictionary<string, int> _lstLastKeys = new Dictionary<string, int>();

        /// <summary>The member entries that the stations logged: iItemId, iPK, iAddsLineId, dtDate, bActive.</summary>
        public static readonly List<object[]> lstMemberEntries = new List<object[]>();

        /// <summary>The next key of a table of a property, as the service hands it out.</summary>
        private static int NextKey(string sTable, short iItemId)
        {
            lock (_oStoreLock)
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
            lock (_oStoreLock)
            {
                if (!bExit)
                    iPK = NextKey("MemberEntriesLog", iItemId);
                lstMemberEntries.Add(new object[] { iItemId, iPK, iAddsLineId, dtDate, !bExit });
                return iPK;
            }
        }
    
        /// <summary>The rows that the stations sent, by table: each an array of the call's values.</summary>
        public static readonly Dictionary<string, List<object[]>> lstRows = new Dictionary<string, List<object[]>>();

        private static int Store(string sTable, short iItemId, int iKey, params object[] aValues)
        {
            lock (_oStoreLock)
            {
                if (iKey <= 0)
                    iKey = NextKey(sTable, iItemId);
                if (!lstRows.ContainsKey(sTable))
                    lstRows[sTable] = new List<object[]>();
                List<object> lst = new List<object> { iItemId, iKey };
                lst.AddRange(aValues);
                lstRows[sTable].Add(lst.ToArray());
                return iKey;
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
