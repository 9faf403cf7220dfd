namespace EZCommon
{
    /// <summary>The invoices that a report takes by status: all, or open only.</summary>
    public enum eInvoiceStatus_t
    {
        All = 0,
        Open = 1
    }
}
