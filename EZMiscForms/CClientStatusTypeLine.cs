using EZdb;

namespace EZMiscForms
{
    /// <summary>A client status (ClientStatusTypes), sent to the online service.</summary>
    public class CClientStatusTypeLine
    {
        public CWebService Service;
        public short iStatusId;
        public string sDesc = "";

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdClientStatusType(iItemId, iStatusId, sDesc);
        }
    }
}
