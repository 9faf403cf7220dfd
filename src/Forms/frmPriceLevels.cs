using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The price levels screen; the caller opens it and reads nothing back.</summary>
    public class frmPriceLevels : Form
    {
        private CSettings _Settings;

        public frmPriceLevels(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmPriceLevels";
            Text = _Settings.mdb.Translate("frmPriceLevels", _Settings.Token.eLang);
        }
    }
}
