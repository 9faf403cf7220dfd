using System;

namespace EZMisc
{
    /// <summary>Date and time helpers.</summary>
    public static class CDT
    {
        /// <summary>True where the periods [dtStart1, dtEnd1) and [dtStart2, dtEnd2) share some time.</summary>
        public static bool IsTimeOverlap(DateTime dtStart1, DateTime dtEnd1, DateTime dtStart2, DateTime dtEnd2)
        {
            return dtStart1 < dtEnd2 && dtStart2 < dtEnd1;
        }

        public static DateTime Min(DateTime dt1, DateTime dt2)
        {
            return dt1 < dt2 ? dt1 : dt2;
        }

        public static DateTime Max(DateTime dt1, DateTime dt2)
        {
            return dt1 > dt2 ? dt1 : dt2;
        }
    }
}
