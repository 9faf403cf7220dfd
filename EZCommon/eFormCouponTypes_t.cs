namespace EZCommon
{
    /// <summary>What the coupon types screen edits: coupons or vouchers.</summary>
    public enum eFormCouponTypes_t
    {
        Coupons = 0,
        Vouchers = 1
    }
}
