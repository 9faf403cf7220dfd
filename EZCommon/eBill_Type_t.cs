namespace EZCommon
{
    /// <summary>Who is billed at check-out: the guest, the corporate agent, or both on one bill.</summary>
    public enum eBill_Type_t
    {
        Guest = 0,
        CorporateBill = 1,
        CombinedBill = 2,
        // the settlement of a monthly account (Form1Ext)
        eSettlement = 3
    }
}
