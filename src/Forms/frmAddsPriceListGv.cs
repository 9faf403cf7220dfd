using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The extras price list screen; the caller opens it and reads nothing back.</summary>
    public class frmAddsPriceListGv : Form
    {
        private CSettings _Settings;

        public frmAddsPriceListGv(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmAddsPriceListGv";
            Text = _Settings.mdb.Translate("frmAddsPriceList", _Settings.Token.eLang);
        }
    }
}
