using System;

namespace EZdb
{
    /// <summary>A holiday of a property's calendar (Holidays), sent to the online service.</summary>
    public class CHolidayLine
    {
        public CWebService Service;
        public short iLineId;
        public string sDesc = "";
        public DateTime dtStart;
        public DateTime dtEnd;

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdHoliday(iItemId, iLineId, sDesc, dtStart, dtEnd);
        }
    }
}
