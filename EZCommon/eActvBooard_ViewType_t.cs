namespace EZCommon
{
    /// <summary>How the activities board lays out its timings: by activity or by attendant.</summary>
    public enum eActvBooard_ViewType_t
    {
        eByActivity = 0,
        eByAttendant = 1
    }
}
