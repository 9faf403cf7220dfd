namespace EZCommon
{
    /// <summary>What the report screen (frmSimpleHtml) shows: a plain report, one that prints, invoices.</summary>
    public enum eSimpleHtml_t
    {
        eNone = 0,
        eSimpleHtml_Print = 1,
        Invoices = 2,
        Rpt = 3
    }
}
