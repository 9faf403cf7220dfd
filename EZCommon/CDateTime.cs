using System;

namespace EZCommon
{
    /// <summary>A day that can be moved to the first of its month or to the start of its week (Sunday or Monday, on or before it).</summary>
    public class CDateTime
    {
        public DateTime dtDate;

        public void SetDate(DateTime a_dtDate)
        {
            dtDate = a_dtDate.Date;
        }

        public void SetFirstDayOfMonth()
        {
            dtDate = new DateTime(dtDate.Year, dtDate.Month, 1);
        }

        public void SetSunday()
        {
            dtDate = dtDate.AddDays(-(int)dtDate.DayOfWeek);
        }

        public void SetMonday()
        {
            dtDate = dtDate.AddDays(-(((int)dtDate.DayOfWeek + 6) % 7));
        }
    }
}
