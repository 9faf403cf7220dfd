namespace EZCommon
{
    /// <summary>Which date of an order a report goes by.</summary>
    public enum eDateType_t
    {
        eByStart = 0,
        eByCreated = 1
    }
}
