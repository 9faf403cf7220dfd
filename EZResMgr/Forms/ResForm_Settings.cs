using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the reservation form's settings; the caller opens it and reads nothing back.</summary>
    public class ResForm_Settings : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public ResForm_Settings(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("ResFormSettings");
        }
    }
}
