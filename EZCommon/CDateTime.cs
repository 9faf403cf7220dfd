using System;

namespace EZCommon
{
    /// <summary>A day that can be moved to the first of its month or to the start of its week (Sunday or Monday, on or before it); sDate is the day as the service takes it (yyyy-MM-dd).</summary>
    public class CDateTime
    {
        public DateTime dtDate;

        public string sDate
        {
            get { return dtDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture); }
        }

        public void SetDate(DateTime a_dtDate)
        {
            dtDate = a_dtDate.Date;
        }

        /// <summary>The day written as the program keeps its settings (MM/dd/yyyy).</summary>
        public void SetDate(string sDate)
        {
            DateTime dt;
            if (!DateTime.TryParseExact(sDate, "MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
                dt = DateTime.ParseExact(sDate, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            dtDate = dt.Date;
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
