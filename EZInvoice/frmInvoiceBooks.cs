using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>The screen of the invoice books; the caller opens it and reads nothing back.</summary>
    public class frmInvoiceBooks : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmInvoiceBooks(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("InvoiceBooks");
        }
    }
}
