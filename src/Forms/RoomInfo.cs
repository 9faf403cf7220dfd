using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The information of the rooms (0) or of the activities (1); the caller opens it and reads nothing back.</summary>
    public class RoomInfo : Form
    {
        private CSettings _Settings;

        public RoomInfo(CSettings a_Settings, int a_iType)
        {
            _Settings = a_Settings;
            Name = "RoomInfo";
            Text = _Settings.mdb.Translate("RoomsInfo", _Settings.Token.eLang);
        }
    }
}
