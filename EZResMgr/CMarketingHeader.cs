using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>A marketing case with a client (MarketingHeader): to the online service where one is given, else to the local database.</summary>
    public class CMarketingHeader
    {
        private CMdb _mdb;
        public CWebService Service;
        public short iItemId;
        public int iLineId;
        public bool bDeleted;
        public short iAdvertiserId;
        public int iClientId;
        public int iContactId;
        public short iMarketingStatus;
        public string sDesc = "";
        public short iClerkId;

        public CMarketingHeader(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        /// <summary>Answers the case's number; 0 where it failed.</summary>
        public int InsUpd()
        {
            if (Service != null)
                return Service.InsUpdMarketingHeader(iItemId, iLineId, bDeleted, iAdvertiserId, iClientId, iContactId, iMarketingStatus, sDesc, iClerkId);
            return _mdb.InsUpdRow("MarketingHeader", 2, "iItemId,iLineId,bDeleted,iAdvertiserId,iClientId,iContactId,iMarketingStatus,sDesc,iClerkId,dtRepl",
                iItemId, iLineId, bDeleted, iAdvertiserId, iClientId, iContactId, iMarketingStatus, sDesc, iClerkId, dt.Now()) ? iLineId : 0;
        }
    }
}
