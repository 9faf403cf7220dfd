using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The marketing screen of a property; iClientId is the client (or order) that it opens on.</summary>
    public class Marketing : Form
    {
        public int iClientId;

        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;

        public Marketing(CInfoToken a_Token, CMdb a_mdb, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Marketing";
            Text = _Token.Dictionary.Translate("Marketing");
        }
    }
}
