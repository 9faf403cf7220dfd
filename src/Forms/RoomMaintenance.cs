using EZMiscForms;

namespace MidaLia
{
    /// <summary>The rooms' maintenance (RoomMaintenance): a room out of use between dates, as the boards hold it taken.</summary>
    public class RoomMaintenance : BCTblGridForm
    {
        public RoomMaintenance(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("RoomMaintenance", a_Settings.Token.eLang), "RoomMaintenance", "iLineId", "iRoomId,dtStart,dtEnd,sDesc,cAmount,bPaid", "iRoomId,dtStart,dtEnd")
        {
            Name = "RoomMaintenance";
        }
    }
}
