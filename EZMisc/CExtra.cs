using EZCommon;
using EZdb;

namespace EZMisc
{
    /// <summary>An extra that a property sells (ItemExtrasPriceList): to the online service where the interface has one, else to the local database.</summary>
    public class CExtra
    {
        private CDBInterface _DB;
        public short iItemId;
        public short iExtraId;
        public eExtraType_t eExtraType;
        public eDebitType_t eDebitType;
        public string sDesc = "";
        public decimal cPrice;
        public decimal cChildPrice;
        public decimal cCost;
        public bool bActive = true;
        public bool bCostOnly;
        public short iActivityDefaultDuiration;
        public bool bCPI;
        public bool bTuristNoVat;
        public string sBonCookOptions = "";

        public CExtra(BCDBInterface a_DB)
        {
            _DB = (CDBInterface)a_DB;
        }

        /// <summary>Answers the extra's number; 0 where it failed.</summary>
        public int InsUpd()
        {
            if (_DB.Service != null)
                return _DB.Service.InsUpdExtra(iItemId, iExtraId, (short)eExtraType, sDesc, (short)eDebitType, cPrice, cChildPrice, bActive, cCost, bCostOnly,
                    iActivityDefaultDuiration, bCPI, bTuristNoVat, sBonCookOptions);
            return _DB.mdb.InsUpdRow("ItemExtrasPriceList", 2, "iItemId,iExtraId,iExtraType,sDesc,iDebitType,cPrice,cChildPrice,bActive,cCost,bCostOnly,iActivityDefaultDuiration,bCPI,bTuristNoVat,sCookOptions,dtRepl",
                iItemId, iExtraId, (short)eExtraType, sDesc, (short)eDebitType, cPrice, cChildPrice, bActive, cCost, bCostOnly,
                iActivityDefaultDuiration, bCPI, bTuristNoVat, sBonCookOptions, dt.Now()) ? iExtraId : 0;
        }
    }
}
