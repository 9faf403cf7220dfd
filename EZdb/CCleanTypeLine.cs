namespace EZdb
{
    /// <summary>A kind of room cleaning (CleanTypes), sent to the online service.</summary>
    public class CCleanTypeLine
    {
        public CWebService Service;
        public int iCleanId;
        public string sDesc = "";
        public string sShortDesc = "";
        public bool bCheckIn;
        public bool bCheckOut;
        public bool bDaily;

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdCleanType(iItemId, iCleanId, sDesc, sShortDesc, bCheckIn, bCheckOut, bDaily);
        }
    }
}
