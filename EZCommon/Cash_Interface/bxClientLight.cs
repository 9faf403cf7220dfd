using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a client, the few details that boards show: Clients.</summary>
    public class bxClientLight
    {
        public short iItemId;
        public int iClientId;
        public string sFullName = "";
        public string sTel1 = "";
        public bool bVIP;
    }
}
