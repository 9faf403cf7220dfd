using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The settings of the dynamic coupons of a property (or of its chain); the caller reads nothing back.</summary>
    public class DynamicCoupon_Settings : Form
    {
        private CInfoToken _Token;
        private short _iItemId;
        private CMdb _mdb;

        public DynamicCoupon_Settings(CInfoToken a_Token, short a_iItemId, CMdb a_mdb)
        {
            _Token = a_Token;
            _iItemId = a_iItemId;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("dynamicCouponSettings");
        }
    }
}
