using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The tax settings screen; the caller opens it and reads nothing back.</summary>
    public class TaxSettings : Form
    {
        private CSettings _Settings;

        public TaxSettings(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "TaxSettings";
            Text = _Settings.mdb.Translate("TaxSettings", _Settings.Token.eLang);
        }
    }
}
