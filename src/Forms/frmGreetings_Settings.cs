using System.Windows.Forms;
using EZCommon;

namespace MidaLia
{
    /// <summary>The greetings settings screen; the caller opens it and reads nothing back.</summary>
    public class frmGreetings_Settings : Form
    {
        private CSettings _Settings;

        public frmGreetings_Settings(CSettings a_Settings, eLang_t a_eLang)
        {
            _Settings = a_Settings;
            Name = "frmGreetings_Settings";
            Text = _Settings.mdb.Translate("GreetingsSettings", _Settings.Token.eLang);
        }
    }
}
