using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The inquiries of a property (or of its call centre); the caller opens it and reads nothing back.</summary>
    public class Inquiries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private short _iItemId;

        public Inquiries(CMdb a_mdb, CInfoToken a_Token, short a_iItemId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _iItemId = a_iItemId;
            Name = "Inquiries";
            Text = _Token.Dictionary.Translate("Inquiries");
        }
    }
}
