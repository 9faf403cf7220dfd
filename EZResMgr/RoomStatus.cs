using System;
using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>
    /// The reception status of the guests of a reservation line (Reservations.iRoomStatus: checked in, checked out);
    /// as a screen, the room statuses of the chain (RoomStatus).
    /// </summary>
    public class RoomStatus : EZMiscForms.BCTblGridForm
    {
        private CDBInterface _DB;

        public RoomStatus(CDBInterface a_DB)
            : this(null, a_DB)
        {
        }

        private RoomStatus(EZMisc.CInfoToken a_Token, CDBInterface a_DB)
            : base(a_Token, a_DB.mdb, a_Token == null ? (short)0 : a_Token.iParentItemId, "", "RoomStatus", "iStatusId", "sDesc", "sDesc")
        {
            _DB = a_DB;
        }

        /// <summary>The screen of the room statuses, as the settings menu opens it.</summary>
        public RoomStatus(EZMisc.CInfoToken a_Token, CMdb a_mdb)
            : this(a_Token, new CDBInterface(a_mdb))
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
