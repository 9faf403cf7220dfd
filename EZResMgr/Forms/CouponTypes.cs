using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The types of coupons (or of vouchers) of a property (CouponTypes, by iCouponId, as the replication sends them), or only the property's own ones (bMyCoupons).</summary>
    public class CouponTypes : BCTblGridForm
    {
        /// <summary>
        /// The vouchers screen differs only in its title; both edit CouponTypes.
        /// </summary>
        public CouponTypes(CInfoToken a_Token, short a_iItemId, CMdb a_mdb, bool a_bMyCoupons, eFormCouponTypes_t a_eFormCouponTypes)
            : base(a_Token, a_mdb, a_iItemId, a_Token.Dictionary.Translate(a_eFormCouponTypes == eFormCouponTypes_t.Vouchers ? "Vouchers" : "CouponTypes"), "CouponTypes", "iCouponId",
                "sDesc,cCouponValue,iCouponType" + (a_bMyCoupons ? "" : ",bMyCoupon"), "sDesc,cCouponValue")
        {
            // With bMyCoupons the column is left out of the grid and held true, so only the
            // property's own coupons show.
            if (a_bMyCoupons)
                Fix("bMyCoupon", true);
        }
    }
}
