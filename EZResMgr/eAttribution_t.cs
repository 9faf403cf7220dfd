namespace EZResMgr
{
    /// <summary>To whom an invoice is attributed.</summary>
    public enum eAttribution_t
    {
        eNone = 0,
        Corporate = 1,
        // whom Form1Ext attributes an invoice to: an agent, a property owner's monthly account, a client's coupon
        eAgent = 2,
        eMonthlyPropertyOwner = 3,
        eClientCoupon = 4
    }
}
