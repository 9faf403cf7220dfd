using EZMiscForms;

namespace MidaLia
{
    /// <summary>The names of the rooms of each room type (tblSIRoomsNames); the main window opens it while rooms have no name.</summary>
    public class frmSIRoomsNames : BCTblGridForm
    {
        public frmSIRoomsNames(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("frmSIRoomsNames", a_Settings.Token.eLang), "tblSIRoomsNames", "iRoomId", "iSubItemId,sRoomName", "iSubItemId,sRoomName")
        {
            Name = "frmSIRoomsNames";
        }
    }
}
