namespace EZCommon
{
    /// <summary>The kinds of tax document (InvoiceHeader.iInvoiceType; their first numbers are the params FirstInvoiceType_n).</summary>
    public enum eInvoiceType_t
    {
        InvoiceFS = 0,
        CashSale = 1,
        T = 2,
        CreditNote = 3
    }
}
