using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The rooms management screen; the caller opens it and reads nothing back.</summary>
    public class MngRooms : Form
    {
        private CSettings _Settings;

        public MngRooms(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "MngRooms";
            Text = _Settings.mdb.Translate("MngRooms", _Settings.Token.eLang);
        }
    }
}
