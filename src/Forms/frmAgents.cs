using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The agents screen; the caller opens it and reads nothing back.</summary>
    public class frmAgents : Form
    {
        private CSettings _Settings;

        public frmAgents(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmAgents";
            Text = _Settings.mdb.Translate("frmAgents", _Settings.Token.eLang);
        }
    }
}
