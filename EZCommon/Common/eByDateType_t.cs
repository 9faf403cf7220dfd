namespace EZCommon.Common
{
    /// <summary>Which date of an order a report selects by.</summary>
    public enum eByDateType_t
    {
        dtCreated = 0,
        dtStart = 1,
        dtEnd = 2
    }
}
