using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of a new series of coupons; the caller opens it and reads nothing back.</summary>
    public class Coupons_CreateSeries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public Coupons_CreateSeries(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Coupons_CreateSeries");
        }
    }
}
