using System;
using System.Windows.Forms;
using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>The reception status of the guests of a reservation line (Reservations.iRoomStatus: checked in, checked out).</summary>
    public class RoomStatus : Form
    {
        private CDBInterface _DB;

        public RoomStatus(CDBInterface a_DB)
        {
            _DB = a_DB;
        }

        public bool SetRoomReceptionStatus(short iItemId, int iLineId, eRoomReceptionStatus_t eStatus)
        {
            return _DB.mdb.ExecuteSQL("UPDATE Reservations SET iRoomStatus = " + ((int)eStatus).ToString() + ", dtUpdate = getdate() WHERE iItemId = " + iItemId.ToString() +
                " AND iLineId = " + iLineId.ToString());
        }
    }
}
