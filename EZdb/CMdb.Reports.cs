using System;
using System.Data;

namespace EZdb
{
    /// <summary>What the reports read of the local database.</summary>
    public partial class CMdb
    {
        /// <summary>The agent's name (Agents.sDesc) of the property or of its parent; "" where there is none.</summary>
        public string sAgentName(EZCommon.CItem Item, short iAgentId)
        {
            return ExecuteScaler("SELECT sDesc FROM Agents WHERE iAgentId = " + iAgentId.ToString() + " AND iItemId IN (" + Item.iItemId.ToString() + ", " + Item.iParentItemId.ToString() + ")") ?? "";
        }

        /// <summary>How many rooms the property has (the rooms of its room types); iItemId 0: of all the properties.</summary>
        public short RoomQty(short iItemId)
        {
            return (short)ExecuteIntScalar("SELECT isnull(sum(iQty), 0) FROM SubItems" + (iItemId == 0 ? "" : " WHERE iItemId = " + iItemId.ToString()));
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
