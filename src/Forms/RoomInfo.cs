using EZMiscForms;

namespace MidaLia
{
    /// <summary>The information lines of the rooms (0) or of the activities (1) (RoomInfo of that iLineType).</summary>
    public class RoomInfo : BCTblGridForm
    {
        public RoomInfo(CSettings a_Settings, int a_iType)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("RoomsInfo", a_Settings.Token.eLang), "RoomInfo", "iLineId", "iRoomId,sValue,bBold", "iRoomId,sValue")
        {
            Name = "RoomInfo";
            Fix("iLineType", a_iType);
        }
    }
}
