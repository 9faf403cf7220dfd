using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the extras' departments; the caller opens it and reads nothing back.</summary>
    public class ExtrasDepts : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public ExtrasDepts(CInfoToken a_Token, CMdb a_mdb, int iDeptId)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("frmDepts");
        }
    }
}
