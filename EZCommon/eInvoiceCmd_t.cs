namespace EZCommon
{
    /// <summary>A command of the invoice screen.</summary>
    public enum eInvoiceCmd_t
    {
        eNone = 0
    }
}
