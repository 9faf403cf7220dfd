using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The rooms' maintenance screen; the caller opens it and reads nothing back.</summary>
    public class RoomMaintenance : Form
    {
        private CSettings _Settings;

        public RoomMaintenance(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "RoomMaintenance";
            Text = _Settings.mdb.Translate("RoomMaintenance", _Settings.Token.eLang);
        }
    }
}
