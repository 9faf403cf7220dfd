using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The screen that merges two clients; the caller opens it and reads nothing back.</summary>
    public class MergeClients : Form
    {
        private CSettings _Settings;

        public MergeClients(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "MergeClients";
            Text = _Settings.mdb.Translate("MergeClients", _Settings.Token.eLang);
        }
    }
}
