using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A cleaning that the rooms board sets by hand for a room on a day (CleaningsManual): its kind (iCleaningId, a CleanTypes id), the reservation line it serves, active or not.</summary>
    public class CCleaningManual
    {
        public short iItemId;
        public short iRoomId;
        public DateTime dtDate;
        public short iCleaningId;
        public int iOrderId;
        public short iResLineId;
        public bool bActive;

        /// <summary>Keeps it in the local database (one a room a day); 1 when kept, 0 when not.</summary>
        public int InsUpd(CMdb _mdb)
        {
            try
            {
                string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iRoomId = " + iRoomId.ToString() + " AND dtDate = '" + dtDate.ToString("yyyy-MM-dd") + "'";
                string sSQL;
                if (_mdb.ExecuteIntScalar("SELECT count(*) FROM CleaningsManual" + sKey) > 0)
                    sSQL = "UPDATE CleaningsManual SET iCleaningId = " + iCleaningId.ToString() + ", iOrderId = " + iOrderId.ToString() + ", iResLineId = " + iResLineId.ToString()
                        + ", bActive = " + (bActive ? "1" : "0") + sKey;
                else
                    sSQL = "INSERT INTO CleaningsManual (iItemId, iRoomId, dtDate, iCleaningId, iOrderId, iResLineId, bActive) VALUES (" + iItemId.ToString() + ", " + iRoomId.ToString()
                        + ", '" + dtDate.ToString("yyyy-MM-dd") + "', " + iCleaningId.ToString() + ", " + iOrderId.ToString() + ", " + iResLineId.ToString() + ", " + (bActive ? "1" : "0") + ")";
                return _mdb.ExecuteSQL(sSQL) ? 1 : 0;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CCleaningManual.InsUpd", ex);
                return 0;
            }
        }

        /// <summary>Sends it to the online service (the replication brings it to the stations).</summary>
        public int InsUpd(CWebService Service)
        {
            return Service.InsUpdCleaningManual(iItemId, iRoomId, dtDate, iCleaningId, iOrderId, iResLineId, bActive);
        }
    }
}
