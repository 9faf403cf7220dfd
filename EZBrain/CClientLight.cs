namespace EZBrain
{
    /// <summary>The few details of a client that lists and slips show.</summary>
    public class CClientLight
    {
        public int iClientId;
        public string sFullName = "";
        public string sID = "";
        public string sTel1 = "";
        public string sAddress = "";
        public bool bClientNoVat;
    }
}
