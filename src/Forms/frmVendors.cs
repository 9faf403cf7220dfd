using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The screen of the vendors; the caller opens it and reads nothing back.</summary>
    public class frmVendors : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmVendors(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Vendors");
        }
    }
}
