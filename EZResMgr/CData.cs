using System;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static class CData
    {
        /// <summary>A day use line takes its check-in time (CHECKIN) or its check-out time (CHECKOUT) from the moment the guest does it.</summary>
        public static bool DynamicCheckInOut_DayUse_Handle(CInfoToken _Token, CMdb _mdb, CWebService WS, short iItemId, int iLineId, eRoomReceptionStatus_t eStatus)
        {
            string sKey = " WHERE iItemId = " + iItemId.ToString() + " AND iLineId = " + iLineId.ToString() + " AND dtEnd < dtStart";
            string sNow = EZCommon.dt.Now().ToString("HH:mm");
            if (eStatus == eRoomReceptionStatus_t.CHECKIN)
                return _mdb.ExecuteSQL("UPDATE Reservations SET sCheckInTime = '" + sNow + "'" + sKey);
            if (eStatus == eRoomReceptionStatus_t.CHECKOUT)
                return _mdb.ExecuteSQL("UPDATE Reservations SET sCheckOutTime = '" + sNow + "'" + sKey);
            return true;
        }
    }
}
