/*
 * Loads the agents of the current item and its parent item into lst, keyed by agent id. Fill must
 * run before lst is read, and each call replaces the previous contents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZdb;

namespace EZMisc
{
    /// <summary>The agents of the property (Agents): the client that stands for each and his commission percent, by iAgentId.</summary>
    public class CLstAgents
    {
        public class CAgent
        {
            public int iAgentId;
            public int iClientId;
            public decimal cPercent;
            public string sDesc = "";
        }

        private CInfoToken _Token;
        private CMdb _mdb;
        public Dictionary<int, CAgent> lst = new Dictionary<int, CAgent>();

        public CLstAgents(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public bool Fill()
        {
            lst.Clear();
            // isnull turns a missing client or percent into 0, and multiplying by 1.0 makes the
            // percent a decimal value.
            DataSet ds = _mdb.ds("SELECT iAgentId, isnull(iClientId, 0) AS iClientId, 1.0 * isnull(cCommissionPercent, 0) AS cPercent, sDesc FROM Agents " +
                "WHERE iItemId IN (" + _Token.iItemId.ToString() + ", " + _Token.iParentItemId.ToString() + ")");
            // Returns false only when the query returns null; lst is already cleared, so it stays
            // empty.
            if (ds == null) return false;
            // If the same agent id comes back twice, for example from both items, the later row
            // overwrites the earlier one.
            foreach (DataRow dr in ds.Tables[0].Rows)
                lst[Convert.ToInt32(dr["iAgentId"])] = new CAgent { iAgentId = Convert.ToInt32(dr["iAgentId"]), iClientId = Convert.ToInt32(dr["iClientId"]),
                    cPercent = CMisc.ToDecimal(dr["cPercent"]), sDesc = dr["sDesc"].ToString() };
            return true;
        }
    }
}
