using System.Windows.Forms;
using EZCommon;

namespace MidaLia
{
    /// <summary>The inventory screen (stock in, stock out, stock report, stocktaking by its mode); the caller opens it and reads nothing back.</summary>
    public class frmInventory : Form
    {
        private CSettings _Settings;

        public frmInventory(CSettings a_Settings, eFormInventory_t a_eFormInventory)
        {
            _Settings = a_Settings;
            Name = "frmInventory";
            Text = _Settings.mdb.Translate("Inventory", _Settings.Token.eLang);
        }
    }
}
