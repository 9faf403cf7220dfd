using System;
using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>A step of a marketing case (MarketingLines): to the online service where one is given, else to the local database.</summary>
    public class CMarketingLines
    {
        private CMdb _mdb;
        public CWebService Service;
        public short iItemId;
        public int iLineId;
        public int iHeaderLineId;
        public int iClerkId;
        public short iStatus;
        public short iNextStatus;
        public string sSummary = "";
        public DateTime dtStatus;
        public DateTime dtNextStatus;
        public short iLineType;

        public CMarketingLines(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        /// <summary>Answers the step's number; 0 where it failed.</summary>
        public int InsUpd()
        {
            if (Service != null)
                return Service.InsUpdMarketingLines(iItemId, iLineId, iHeaderLineId, iClerkId, iStatus, iNextStatus, sSummary, dtStatus, dtNextStatus, iLineType);
            return _mdb.InsUpdRow("MarketingLines", 2, "iItemId,iLineId,iHeaderLineId,iClerkId,iStatus,iNextStatus,sSummary,dtStatus,dtNextStatus,iLineType,dtRepl",
                iItemId, iLineId, iHeaderLineId, iClerkId, iStatus, iNextStatus, sSummary, dtStatus, dtNextStatus, iLineType, dt.Now()) ? iLineId : 0;
        }
    }
}
