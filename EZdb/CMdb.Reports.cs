using System;
using System.Data;

namespace EZdb
{
    /// <summary>What the reports read of the local database.</summary>
    public partial class CMdb
    {
        /// <summary>The client's full name (Clients); "" where there is none.</summary>
        public string sClientName(short iItemId, int iClientId)
        {
            return ExecuteScaler("SELECT sFullName FROM Clients WHERE iClientId = " + iClientId.ToString()) ?? "";
        }

        /// <summary>How many rooms the property has (the rooms of its room types).</summary>
        public int RoomQty(short iItemId)
        {
            return ExecuteIntScalar("SELECT isnull(sum(iQty), 0) FROM SubItems WHERE iItemId = " + iItemId.ToString());
        }

        /// <summary>The rooms of the property (or of its branch, iItemBranchId > 0) and the days of the period, one row: iRooms, iMonthDays;
        /// iSubItemId > 0 counts the rooms of that room type only.</summary>
        public DataSet dsOccupation(bool bHeadOffice, short iItemId, short iItemBranchId, DateTime dtStart, DateTime dtEnd, int iSubItemId)
        {
            return ds("SELECT isnull(sum(iQty), 0) AS iRooms, " + ((dtEnd.Date - dtStart.Date).Days + 1).ToString() + " AS iMonthDays FROM SubItems " +
                "WHERE iItemId = " + (iItemBranchId > 0 ? iItemBranchId : iItemId).ToString() +
                (iSubItemId > 0 ? " AND iSubItemId = " + iSubItemId.ToString() : ""));
        }
    }
}
