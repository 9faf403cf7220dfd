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

        /// <summary>The screen of the room statuses, as the settings menu opens it.</summary>
        public RoomStatus(EZMisc.CInfoToken a_Token, CMdb a_mdb)
            : this(new CDBInterface(a_mdb))
        {
            Text = a_Token.Dictionary.Translate("RoomStatus");
        }

        public bool SetRoomReceptionStatus(short iItemId, int iLineId, eRoomReceptionStatus_t eStatus)
        {
            return _DB.mdb.ExecuteSQL("UPDATE Reservations SET iRoomStatus = " + ((int)eStatus).ToString() + ", dtUpdate = getdate() WHERE iItemId = " + iItemId.ToString() +
                " AND iLineId = " + iLineId.ToString());
        }
    }
}
