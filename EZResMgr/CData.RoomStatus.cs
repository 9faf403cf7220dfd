using System;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static partial class CData
    {
        /// <summary>
        /// A reservation line's room status (the rooms board's status list: reserved, confirmed, checked in, checked out, or the
        /// property's own RoomStatus): the line iLineId of the order, and the order's own status; iErr 0 when done.
        /// </summary>
        public static GeneralResponse SetRoomStatus(CInfoToken _Token, CMdb _mdb, CWebService Service, short iItemId, eOrderLineType_t eLineType, int iOrderId, short iResLineId, int iLineId, short iRoomStatus)
        {
            try
            {
                string sOrder = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString();
                bool bOk = _mdb.ExecuteSQL("UPDATE Reservations SET iRoomStatus = " + iRoomStatus.ToString() + ", dtUpdate = getdate()" + sOrder + " AND iLineId = " + iLineId.ToString())
                    && _mdb.ExecuteSQL("UPDATE Orders SET iRoomStatus = " + iRoomStatus.ToString() + ", dtUpdate = getdate()" + sOrder);
                return new GeneralResponse(bOk, bOk ? 0 : 1);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CData.SetRoomStatus", ex);
                return new GeneralResponse(false, 1);
            }
        }
    }
}
