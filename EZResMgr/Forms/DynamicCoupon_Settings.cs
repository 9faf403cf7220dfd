using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The texts of the dynamic coupons of a property or of its chain, that CDynamicCoupons reads (ParamsLong).</summary>
    public class DynamicCoupon_Settings : BCParamsForm
    {
        /// <summary>
        /// Six text keys: an opening line, two bottom lines and three term lines, kept under
        /// a_iItemId.
        /// </summary>
        public DynamicCoupon_Settings(CInfoToken a_Token, short a_iItemId, CMdb a_mdb)
            : base(a_Token, a_mdb, a_iItemId, a_Token.Dictionary.Translate("dynamicCouponSettings"), "DynamicCoupons_OpeningLine,DynamicCoupons_BottomLine,DynamicCoupons_BottomLine2,DynamicCoupons_sTermLines_0,DynamicCoupons_sTermLines_1,DynamicCoupons_sTermLines_2", true)
        {
        }
    }
}
