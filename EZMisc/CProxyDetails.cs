namespace EZMisc
{
    /// <summary>The proxy through which the station reaches the online service (Params sProxyAddress, iProxyPort, sProxyUsrName, sProxyPwd).</summary>
    public class CProxyDetails
    {
        public string sProxyAddress = "";
        public int iProxyPort;
        public string sProxyUsrName = "";
        public string sProxyPwd = "";
    }
}
