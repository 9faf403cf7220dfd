namespace EZCommon
{
    /// <summary>The state of an order's line (iLineStatus).</summary>
    public enum eLineStatus_t
    {
        Cancelled = 0,
        Confirmed = 1
    }
}
