using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// The cleanings that a reservation line brings to its room, by the kinds of cleaning (CleanTypes): on the arrival day (bCheckIn),
    /// on each day between (bDaily) and on the departure day (bCheckOut). A cleaning not yet done has iLineStatus 0.
    /// </summary>
    public class CSchedCleaningLines
    {
        private CMdb _mdb;
        public CWebService Service;

        public CSchedCleaningLines(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        /// <summary>Plans again the cleanings of line iLineId: its cleanings not yet done go, and those of its room and nights now are written.</summary>
        public bool SchedAutoRoomCleanings(short iItemId, int iLineId)
        {
            try
            {
                if (iLineId <= 0)
                    return false;
                string sKey = " iItemId = " + iItemId.ToString() + " AND iReservationsLineId = " + iLineId.ToString();
                if (!_mdb.ExecuteSQL("DELETE FROM Cleanings WHERE" + sKey + " AND iLineStatus = 0"))
                    return false;
                DataSet ds = _mdb.ds("SELECT iOrderId, iRoomId, dtStart, dtEnd FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + iLineId.ToString() +
                    " AND iLineType = 0 AND iLineStatus = 1 AND iStatus = 1");
                if (ds == null || ds.Tables[0].Rows.Count == 0 || Convert.ToInt32(ds.Tables[0].Rows[0]["iRoomId"]) == 0)
                    return true;
                DataRow dr = ds.Tables[0].Rows[0];
                DateTime dtArrival = Convert.ToDateTime(dr["dtStart"]).Date;
                DateTime dtDeparture = Convert.ToDateTime(dr["dtEnd"]).Date.AddDays(1);
                if (dtDeparture <= dtArrival)
                    dtDeparture = dtArrival;
                DataSet dsTypes = _mdb.ds("SELECT iCleanId, bCheckIn, bDaily, bCheckOut FROM CleanTypes");
                bool bOk = dsTypes != null;
                for (int i = 0; bOk && i < dsTypes.Tables[0].Rows.Count; i++)
                {
                    DataRow drType = dsTypes.Tables[0].Rows[i];
                    for (DateTime dtDay = dtArrival; bOk && dtDay <= dtDeparture; dtDay = dtDay.AddDays(1))
                    {
                        bool bThisDay = dtDay == dtArrival ? bFlag(drType["bCheckIn"])
                            : dtDay == dtDeparture ? bFlag(drType["bCheckOut"]) : bFlag(drType["bDaily"]);
                        if (bThisDay)
                            bOk = _mdb.ExecuteSQL("INSERT INTO Cleanings (iItemId, iRoomId, dtDate, iCleanId, iOrderId, iReservationsLineId, iLineStatus) VALUES (" +
                                iItemId.ToString() + ", " + dr["iRoomId"].ToString() + ", '" + dtDay.ToString("yyyy-MM-dd") + "', " + drType["iCleanId"].ToString() + ", " +
                                dr["iOrderId"].ToString() + ", " + iLineId.ToString() + ", 0)");
                    }
                }
                return bOk;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CSchedCleaningLines.SchedAutoRoomCleanings", ex);
                return false;
            }
        }

        private static bool bFlag(object o)
        {
            return o != DBNull.Value && Convert.ToBoolean(o);
        }
    }
}
