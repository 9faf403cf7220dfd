using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The screen of the sale of a series of coupons; the caller opens it and reads nothing back.</summary>
    public class Coupons_SaleSeries : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public Coupons_SaleSeries(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Coupons_SaleSeries");
        }
    }
}
