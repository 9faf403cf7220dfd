/*
 * Reads a property's active extra lines via the cached table, keyed by iLineId; the dtValue day
 * filter serves the base class's day and range lookups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's active extra lines, by the day (dtValue) or the month they are for.</summary>
    public class CCash_AddsMnged : CCash_Table<bxAddsMnged>
    {
        public CCash_AddsMnged(EZdb.CMdb a_mdb, string sFrom)
            : base(a_mdb, sFrom, "iLineId", "dtValue >= '@dtStart' AND dtValue < '@dtEnd'")
        {
        }

        public List<bxAddsMnged> Get(short iItemId, int iYear, int iMonth)
        {
            DateTime dtFirst = new DateTime(iYear, iMonth, 1);
            // AddMonths rolls month 12 into January of the next year; the upper bound is
            // exclusive.
            return Rows("iItemId = " + iItemId.ToString() + " AND dtValue >= '" + dtFirst.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                "' AND dtValue < '" + dtFirst.AddMonths(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'");
        }
    }
}
