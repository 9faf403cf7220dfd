namespace EZCommon
{
    /// <summary>The period that a board shows: a day (by hours), a week or a month (by days).</summary>
    public enum ePeriod_t
    {
        Day = 0, Daily = 0,
        Week = 1,
        Month = 2,
        Year = 3
    }
}
