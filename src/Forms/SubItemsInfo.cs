using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The information of the room types; the caller opens it and reads nothing back.</summary>
    public class SubItemsInfo : Form
    {
        private CSettings _Settings;

        public SubItemsInfo(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "SubItemsInfo";
            Text = _Settings.mdb.Translate("SubItemsInfo", _Settings.Token.eLang);
        }
    }
}
