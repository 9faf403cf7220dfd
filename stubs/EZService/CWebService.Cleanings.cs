using System;

namespace EZdb
{
    public partial class CWebService
    {
        /// <summary>The rooms board's cleaning set by hand (CCleaningManual), kept in the store as CleaningsManual (one a room a day); 1 when kept.</summary>
        public int InsUpdCleaningManual(short iItemId, short iRoomId, DateTime dtDate, short iCleaningId, int iOrderId, short iResLineId, bool bActive)
        {
            Put("CleaningsManual", 3, "iItemId,iRoomId,dtDate,iCleaningId,iOrderId,iResLineId,bActive", iItemId, iRoomId, dtDate.Date, iCleaningId, iOrderId, iResLineId, bActive);
            return 1;
        }
    }
}
