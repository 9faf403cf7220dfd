using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>The price list of the chain's hotels; the caller opens it and reads nothing back.</summary>
    public class PriceList_Hotels : Form
    {
        private CSettings _Settings;

        public PriceList_Hotels(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
        {
            _Settings = a_Settings;
            Name = "PriceList_Hotels";
            Text = _Settings.mdb.Translate("PriceList_Hotels", _Settings.Token.eLang);
        }
    }
}
