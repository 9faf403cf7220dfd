namespace EZCommon
{
    /// <summary>Which invoice lines the revenue report takes: without the coupons' lines, or the cash registers' (kupot) lines only, or both (Or).</summary>
    public enum eIncludeCouponsAndMimushim_t
    {
        IncludesNoCoupons = 0,
        TakeKupotOnly = 1,
        Or = 2
    }
}
