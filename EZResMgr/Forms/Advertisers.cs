using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the advertisers; the caller opens it and reads nothing back.</summary>
    public class Advertisers : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public Advertisers(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Advertisers");
        }
    }
}
