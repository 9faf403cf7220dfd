/*
 * Extends CRoom with manual-cleaning fields. Its constructor goes through CRoom's empty protected
 * constructor, so it builds the per-day array itself, with one new CRoom_DayInfo per day.
 */
using System;

namespace MidaLia
{
    public class CRoom_WithManualCleanings : CRoom
    {
        public bool bManualCleaning;
        public string sManualCleaningDesc = "";
        public string sManualCleaningShortDesc = "";
        public short iManualCleaningId = -1;
        public decimal dManualCleanTime;


        public CRoom_WithManualCleanings(int iDays)
        {
            aDayInfo = Array.CreateInstance(typeof(CRoom_DayInfo), iDays);
            for (int i = 0; i <= aDayInfo.GetUpperBound(0); i++)
            {
                aDayInfo.SetValue(new CRoom_DayInfo(), i);
            }
        }
    }
}
