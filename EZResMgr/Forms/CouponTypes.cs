using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>The types of coupons (or of vouchers) of a property, or only the property's own ones (bMyCoupons); the caller reads nothing back.</summary>
    public class CouponTypes : Form
    {
        private CInfoToken _Token;
        private short _iItemId;
        private CMdb _mdb;
        private bool _bMyCoupons;
        private eFormCouponTypes_t _eFormCouponTypes;

        public CouponTypes(CInfoToken a_Token, short a_iItemId, CMdb a_mdb, bool a_bMyCoupons, eFormCouponTypes_t a_eFormCouponTypes)
        {
            _Token = a_Token;
            _iItemId = a_iItemId;
            _mdb = a_mdb;
            _bMyCoupons = a_bMyCoupons;
            _eFormCouponTypes = a_eFormCouponTypes;
            Text = _Token.Dictionary.Translate(_eFormCouponTypes == eFormCouponTypes_t.Vouchers ? "Vouchers" : "CouponTypes");
        }
    }
}
