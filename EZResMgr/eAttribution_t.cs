namespace EZResMgr
{
    /// <summary>To whom an invoice is attributed.</summary>
    public enum eAttribution_t
    {
        eNone = 0,
        Corporate = 1
    }
}
