namespace EZCommon
{
    /// <summary>The period that a board shows: a day (by hours), a week or a month (by days).</summary>
    public enum ePeriod_t
    {
        Day = 0, Daily = 0,
        Week = 1,
        Month = 2,
        Year = 3,
        // the rooms board's periods (CRoomCalendar): 3 days around the date, a week, two weeks, a month from its first day,
        // a day broken down by nights, the range of a vacancy filter, a guest's stay
        Day3 = 0,
        Weekly = 1, eWeek = 1, ep_week = 1,
        Monthly = 2,
        Biweekly = 4, Reservations = 4, ep_bi_week = 4,
        DailyEx = 5, ep_breakdown = 5,
        Range = 6,
        Stay = 7
    }
}
