namespace EZCommon
{
    /// <summary>The kinds of tax document (InvoiceHeader.iInvoiceType).</summary>
    public enum eInvoiceType_t
    {
        Undefined = 0,
        ServiceInvoice = 5
    }
}
