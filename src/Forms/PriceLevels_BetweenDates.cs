using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>The price levels between dates screen; the caller opens it and reads nothing back.</summary>
    public class PriceLevels_BetweenDates : Form
    {
        private CSettings _Settings;

        public PriceLevels_BetweenDates(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
        {
            _Settings = a_Settings;
            Name = "PriceLevels_BetweenDates";
            Text = _Settings.mdb.Translate("PriceLevels_BetweenDates", _Settings.Token.eLang);
        }
    }
}
