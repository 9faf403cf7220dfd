using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The price lists of the property; the caller opens it and reads nothing back.</summary>
    public class ItemPriceLists : Form
    {
        private CSettings _Settings;

        public ItemPriceLists(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "ItemPriceLists";
            Text = _Settings.mdb.Translate("ItemPrice", _Settings.Token.eLang);
        }
    }
}
