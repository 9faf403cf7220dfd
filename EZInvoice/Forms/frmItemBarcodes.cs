using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZInvoice.Forms
{
    /// <summary>The screen of the items' barcodes; the caller opens it and reads nothing back.</summary>
    public class frmItemBarcodes : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmItemBarcodes(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("ItemBarcodes");
        }
    }
}
