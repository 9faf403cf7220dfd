using System;
using System.Globalization;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>What the boards (activities, workers, day use, airport) ask of the local database.</summary>
    public partial class CMdb
    {
        /// <summary>The names of the holidays (Holidays, bHoliday = 1) of the property, or of all of them at the head office, that fall on that day, split by '/'; "" where there is none.</summary>
        public string HolidayName(bool bHeadOffice, short iParentItemId, DateTime dtDate)
        {
            string sDay = dtDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            System.Data.DataSet dsRes = ds("SELECT sDesc FROM Holidays WHERE bHoliday = 1 AND (" + (bHeadOffice ? "1" : "0") + " = 1 OR iItemId = " + iParentItemId.ToString() + ")" +
                " AND dtStart < dateadd(d, 1, '" + sDay + "') AND dtEnd >= '" + sDay + "' ORDER BY dtStart");
            string sName = "";
            for (int i = 0; dsRes != null && i < dsRes.Tables[0].Rows.Count; i++)
                sName += (sName.Length > 0 ? "/" : "") + dsRes.Tables[0].Rows[i]["sDesc"].ToString();
            return sName;
        }
    }
}
