using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The restaurant of a property; RefreshLists shows again what replication brought.</summary>
    public class Restaurant : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;

        public Restaurant(CInfoToken a_Token, CMdb a_mdb, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Restaurant";
            Text = _Token.Dictionary.Translate("Restaurant");
        }

        /// <summary>Redraws the screen with the data as they are now.</summary>
        public void RefreshLists()
        {
            Refresh();
        }
    }
}
