using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The screen of the clients' accounts of the book keeping export; the caller opens it and reads nothing back.</summary>
    public class frmHashExport_AccClient : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmHashExport_AccClient(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("HashExport");
        }
    }
}
