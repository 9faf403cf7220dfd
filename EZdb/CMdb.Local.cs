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
    }
}
