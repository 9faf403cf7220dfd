using System;
using System.Data;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>The local database procedures that the reports, boards, mailing and replication call.</summary>
    public partial class CMdb
    {
        /// <summary>The properties that a query covers: the property, or at the head office also those whose parent it is.</summary>
        private static string ItemsIn(bool bHeadOffice, short iItemId)
        {
            return bHeadOffice ? "(SELECT iItemId FROM Items WHERE iItemId = " + iItemId.ToString() + " OR iParentItemId = " + iItemId.ToString() + ")"
                : "(" + iItemId.ToString() + ")";
        }

        #region Rooms
        /// <summary>The room types of the property (iItemId, iSubItemId, sName, iQty), of one branch where iItemBranchId > 0.</summary>
        public DataSet dsSubItemList(bool bHeadOffice, short iItemId, short iItemBranchId)
        {
            return ds("SELECT iItemId, iSubItemId, sName, iQty, iStandardPersons, iItemBranchId FROM SubItems WHERE iItemId IN " + ItemsIn(bHeadOffice, iItemId) +
                (iItemBranchId > 0 ? " AND iItemBranchId = " + iItemBranchId.ToString() : "") + " ORDER BY iItemId, iSubItemId");
        }

        public DataSet dsSubItemList(bool bHeadOffice, short iItemId)
        {
            return dsSubItemList(bHeadOffice, iItemId, 0);
        }
        #endregion
    
        #region Clients
        /// <summary>The clients kept under property iItemId, or under its parent property.</summary>
        private static string ClientsOf(short iItemId)
        {
            return "(" + iItemId.ToString() + ", (SELECT iParentItemId FROM Items WHERE iItemId = " + iItemId.ToString() + "))";
        }

        /// <summary>The client's full name; "" where there is none.</summary>
        public string sClientName(short iItemId, int iClientId)
        {
            return ExecuteScaler("SELECT sFullName FROM Clients WHERE iClientId = " + iClientId.ToString() + " AND iItemId IN " + ClientsOf(iItemId)) ?? "";
        }

        public string sClientName(CItem Item, int iClientId)
        {
            return Item == null ? "" : sClientName(Item.iParentItemId > 0 ? Item.iParentItemId : Item.iItemId, iClientId);
        }
        #endregion

        #region Daily report
        /// <summary>The lines that check out on dtDate (their last night was the day before), with their room, client and order's price.</summary>
        public DataSet dsDailyRpt_CheckOutList(bool bHeadOffice, int iItemId, short iInvoiceItemId, DateTime dtDate)
        {
            return ds("SELECT R.iItemId, R.iOrderId, R.iLineId AS iReservationsLineId, R.iSubItemId, isnull(SI.sName, '') AS sSubItemName, R.iRoomId, isnull(RN.sRoomName, '') AS sRoomName, " +
                "R.dtStart, R.dtEnd, isnull(C.sFullName, '') AS sClientFullName, isnull(C.sTel1, '') AS sClientTel, O.cPrice, R.bPaid " +
                "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                "LEFT JOIN SubItems SI ON SI.iItemId = R.iItemId AND SI.iSubItemId = R.iSubItemId " +
                "LEFT JOIN tblSIRoomsNames RN ON RN.iItemId = R.iItemId AND RN.iRoomId = R.iRoomId " +
                "LEFT JOIN Clients C ON C.iClientId = O.iClientId AND C.iItemId IN " + ClientsOf((short)iItemId) + " " +
                "WHERE R.iItemId IN " + ItemsIn(bHeadOffice, (short)iItemId) + " AND R.iLineType = 0 AND R.iStatus = 1 AND R.dtEnd = '" + dtDate.AddDays(-1).ToString("yyyy-MM-dd") + "' " +
                "ORDER BY R.iRoomId");
        }
        #endregion
    }
}
