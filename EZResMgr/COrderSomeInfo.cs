using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>Who an order is for and who pays it: its client and contact, its agent (with the agent's kind and contact), its payer, its mode.</summary>
    public class COrderSomeInfo
    {
        public int iClientId;
        public int iContactId;
        public int iPayClientId;
        public int iAgentId;
        public int iAgentContactId;
        public eAgentType_t eAgentType = eAgentType_t.Other;
        public short iResMode;

        /// <summary>Reads the order iOrderId of iItemId (of line type eLineType); false where there is no such order.</summary>
        public bool Fill(CMdb mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            try
            {
                DataSet ds = mdb.ds("SELECT isnull(O.iClientId, 0) AS iClientId, isnull(O.iContactId, 0) AS iContactId, isnull(O.iPayClientId, 0) AS iPayClientId,"
                    + " isnull(O.iAgentId, 0) AS iAgentId, isnull(O.iAgentContactId, 0) AS iAgentContactId, isnull(O.iResMode, 0) AS iResMode, isnull(A.iAgentType, 0) AS iAgentType"
                    + " FROM Orders O LEFT JOIN Agents A ON A.iItemId = O.iItemId AND A.iAgentId = O.iAgentId"
                    + " WHERE O.iItemId = " + iItemId.ToString() + " AND O.iOrderId = " + iOrderId.ToString() + " AND O.iLineType = " + ((int)eLineType).ToString());
                if (ds.Tables[0].Rows.Count == 0)
                    return false;
                DataRow dr = ds.Tables[0].Rows[0];
                iClientId = Convert.ToInt32(dr["iClientId"]);
                iContactId = Convert.ToInt32(dr["iContactId"]);
                iPayClientId = Convert.ToInt32(dr["iPayClientId"]);
                iAgentId = Convert.ToInt32(dr["iAgentId"]);
                iAgentContactId = Convert.ToInt32(dr["iAgentContactId"]);
                iResMode = Convert.ToInt16(dr["iResMode"]);
                eAgentType = (eAgentType_t)Convert.ToInt32(dr["iAgentType"]);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("COrderSomeInfo.Fill", ex);
                return false;
            }
        }
    }
}
