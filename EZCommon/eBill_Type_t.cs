namespace EZCommon
{
    /// <summary>Who is billed at check-out: the guest, the corporate agent, or both on one bill.</summary>
    public enum eBill_Type_t
    {
        Guest = 0,
        CorporateBill = 1,
        CombinedBill = 2
    }
}
