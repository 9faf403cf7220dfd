using System;
using EZCommon;
using EZdb;

namespace EZMisc
{
    /// <summary>The day and the diners of a meal that an extra (Adds) holds (AddsMealsTiming).</summary>
    public class CMealTimingLine
    {
        public short iItemId;
        public int iAddsLineId;
        public DateTime dtDate;
        public short iAdults;
        public short iChilds;

        /// <summary>To the online service where the interface has one, else to the local database; iIndex is the meal's place among the extra's.</summary>
        public bool InsUpd(BCDBInterface DB, int iIndex)
        {
            CDBInterface oDB = (CDBInterface)DB;
            if (oDB.Service != null)
                return oDB.Service.InsUpdAddsMealsTiming(iItemId, iAddsLineId, dtDate, iAdults, iChilds) > 0;
            return oDB.mdb.InsUpdRow("AddsMealsTiming", 3, "iItemId,iAddsLineId,dtDate,iAdults,iChilds", iItemId, iAddsLineId, dtDate, iAdults, iChilds);
        }
    }
}
