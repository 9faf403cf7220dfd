using EZMiscForms;

namespace MidaLia
{
    /// <summary>The rooms of the property (tblSIRoomsNames): each room's type, name, order and rooms group, as the room calendar shows them.</summary>
    public class MngRooms : BCTblGridForm
    {
        public MngRooms(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("MngRooms", a_Settings.Token.eLang), "tblSIRoomsNames", "iRoomId", "iSubItemId,sRoomName,iSort,iRoomsGroup,sBarcode", "iSubItemId,sRoomName")
        {
            // Name is the same key that the title is translated by, "MngRooms".
            Name = "MngRooms";
        }
    }
}
