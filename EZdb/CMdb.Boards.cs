using System;
using System.Globalization;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>What the boards (activities, workers, day use, airport) ask of the local database.</summary>
    public partial class CMdb
    {
        /// <summary>The check-in time of the property (its CheckInTime setting); 14:00 where it is not set.</summary>
        public string sCheckInTime_Default(short iItemId)
        {
            string s = GetParam(iItemId, "CheckInTime");
            return string.IsNullOrEmpty(s) ? "14:00" : s;
        }

        /// <summary>The check-out time of the property (its CheckOutTime setting); 11:00 where it is not set.</summary>
        public string sCheckOutTime_Default(short iItemId)
        {
            string s = GetParam(iItemId, "CheckOutTime");
            return string.IsNullOrEmpty(s) ? "11:00" : s;
        }

        public string RoomName(short iItemId, short iRoomId, eLang_t eLang)
        {
            return ExecuteScaler("SELECT sRoomName FROM tblSIRoomsNames WHERE iItemId = " + iItemId.ToString() + " AND iRoomId = " + iRoomId.ToString()) ?? "";
        }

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
