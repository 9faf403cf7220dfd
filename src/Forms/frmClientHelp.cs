using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The help screen; the main window finds it open by its name, ClientHelp.</summary>
    public class frmClientHelp : Form
    {
        private CSettings _Settings;

        public frmClientHelp(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "ClientHelp";
            Text = _Settings.mdb.Translate("Help", _Settings.Token.eLang);
        }
    }
}
