namespace EZCommon
{
    /// <summary>The kinds of tax document (InvoiceHeader.iInvoiceType; the first numbers of 0-3 are the params FirstInvoiceType_n).</summary>
    public enum eInvoiceType_t
    {
        Undefined = -1, eUnknown = -1,
        InvoiceFS = 0, eInvoice = 0,
        CashSale = 1,
        T = 2,
        CreditNote = 3, Credit = 3,
        ServiceInvoice = 5
    }
}
