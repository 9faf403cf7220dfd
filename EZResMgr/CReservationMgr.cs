using System;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static class CReservationMgr
    {
        /// <summary>Cancels the order: it and its lines get status 0 (Orders.iStatus, Reservations.iStatus), and the cleanings not yet done for it go.</summary>
        public static bool CancelReservaion(short iItemId, CInfoToken _Token, CMdb _mdb, eOrderLineType_t eLineType, int iOrderId, CWebService WS)
        {
            string sWhere = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString();
            if (_mdb.ExecuteIntScalar("SELECT count(*) FROM Orders" + sWhere + " AND iStatus <> 0") == 0)
                return false;
            return _mdb.ExecuteSQL("UPDATE Orders SET iStatus = 0, dtUpdate = getdate()" + sWhere)
                && _mdb.ExecuteSQL("UPDATE Reservations SET iStatus = 0, dtUpdate = getdate()" + sWhere)
                && _mdb.ExecuteSQL("DELETE FROM Cleanings WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineStatus = 0");
        }

        /// <summary>Brings a cancelled order back: it and its cancelled lines get status 1 again.</summary>
        public static bool RevivedReservation(short iItemId, CInfoToken _Token, CMdb _mdb, eOrderLineType_t eLineType, int iOrderId)
        {
            string sWhere = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString();
            return _mdb.ExecuteSQL("UPDATE Orders SET iStatus = 1, dtUpdate = getdate()" + sWhere)
                && _mdb.ExecuteSQL("UPDATE Reservations SET iStatus = 1, dtUpdate = getdate()" + sWhere + " AND iStatus = 0");
        }
    }
}
