namespace EZCommon
{
    /// <summary>Where a station stands: the front desk.</summary>
    public enum eLocation_t
    {
        eFront = 0
    }
}
