using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZInvoice.Forms
{
    /// <summary>The screen of the book keeping export's settings; the caller opens it and reads nothing back.</summary>
    public class HashExport_Settings : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public HashExport_Settings(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("HashExport");
        }
    }
}
