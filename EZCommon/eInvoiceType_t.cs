namespace EZCommon
{
    /// <summary>The kinds of tax document (InvoiceHeader.iInvoiceType).</summary>
    public enum eInvoiceType_t
    {
        Credit = 3,
        ServiceInvoice = 5
    }
}
