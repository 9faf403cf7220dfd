using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>The screen of the mail (SMTP) parameters; the caller opens it and reads nothing back.</summary>
    public class frmParams : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public frmParams(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("SMTPSettings");
        }
    }
}
