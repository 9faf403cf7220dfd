using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The screen of the invoice books' parameters; the caller opens it and reads nothing back.</summary>
    public class InvBookParams : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public InvBookParams(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("InvoiceBooks");
        }
    }
}
