using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the property's branches; the caller opens it and reads nothing back.</summary>
    public class ItemBranches : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public ItemBranches(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("ItemBranches");
        }
    }
}
