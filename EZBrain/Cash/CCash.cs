/*
 * Builds the station's cache of tables: each entry reads one table or derived query from the local
 * database with its own filter, and the constructor registers every entry through Add. Filters
 * that use @dtStart and @dtEnd keep only rows whose span overlaps that period; "1 = 1" keeps all
 * rows.
 */
using System;
using EZCommon;
using EZCommon.Cash_Interface;
using EZdb;

namespace EZBrain.Cash
{
    /// <summary>The cache of the tables (Token.Cash), read from the station's local database.</summary>
    public class CCash : BCCash
    {
        /// <summary>
        /// A row overlaps the period when it starts before the period's end and ends after its
        /// start; both tests are strict, so a row from day 3 to day 5 is left out of a period from
        /// day 5 to day 7.
        /// </summary>
        private const string DAY_SPAN = "dtStart < '@dtEnd' AND dtEnd > '@dtStart'";

        public CCash(CDBInterface DBInterface)
        {
            CMdb mdb = DBInterface.mdb;
            // Orders carry no end date here; their end is dtStart plus iNights days.
            Orders = Add(new CCash_Orders(mdb, "Orders", "dtStart < '@dtEnd' AND dateadd(d, iNights, dtStart) > '@dtStart'"));
            Clients = Add(new CCash_Table<bxClientLight>(mdb, "Clients", "iClientId", "1 = 1"));
            // Uses >= on dtEnd, so unlike DAY_SPAN a reservation ending exactly on the period's
            // start is kept.
            ResLines = Add(new CCash_Table<bxReservations>(mdb, "Reservations", "iLineId", "dtStart < '@dtEnd' AND dtEnd >= '@dtStart'"));
            // Adds are taken only where an activity in the period points to them through
            // iAddsLineId.
            Adds = Add(new CCash_Table<bxAdds>(mdb, "Adds", "iLineId", "iLineId IN (SELECT iAddsLineId FROM Activities WHERE " + DAY_SPAN + ")"));
            Activities = Add(new CCash_Table<bxActivities>(mdb, "Activities", "iLineId", DAY_SPAN));
            ActivitiesTypes = Add(new CCash_Table<bxActivitiesTypes>(mdb, "ActivitiesTypes", "iActivityId", "1 = 1"));
            ActvTreatTypes = Add(new CCash_Table<bxActvTreatTypes>(mdb, "ActvTreatTypes", "iTreatId", "1 = 1"));
            // A derived table that adds bIsJoinActivity: 1 where an active (bStatus = 1)
            // ActivitiesJoinExtras row links the extra, else 0.
            ItemExtrasPriceList = Add(new CCash_Table<bxItemExtrasPriceList>(mdb, "(SELECT EX.*, CASE WHEN EXISTS (SELECT 1 FROM ActivitiesJoinExtras AS J" +
                " WHERE J.iExtraItemId = EX.iItemId AND J.iExtraId = EX.iExtraId AND J.bStatus = 1) THEN 1 ELSE 0 END AS bIsJoinActivity FROM ItemExtrasPriceList AS EX) EXL", "iExtraId", "1 = 1"));
            // Only active adds (iLineStatus = 1) of active orders; bPaid is 1 when either the add
            // or its order is paid, and nullable columns get defaults ('' or 0).
            AddsMnged = Add(new CCash_AddsMnged(mdb, "(SELECT A.iItemId, A.iLineId, A.iOrderId, A.iLineType, A.iLineStatus, A.iExtraId, A.iQty, A.dtValue, isnull(A.sTiming, '') AS sTiming," +
                " CASE WHEN A.bPaid = 1 OR O.bPaid = 1 THEN 1 ELSE 0 END AS bPaid," +
                " isnull((SELECT max(EX.bTiming) FROM ItemExtrasPriceList AS EX WHERE EX.iItemId = A.iItemId AND EX.iExtraId = A.iExtraId), 0) AS bTiming," +
                " CASE WHEN EXISTS (SELECT 1 FROM ActivitiesJoinExtras AS J WHERE J.iExtraItemId = A.iItemId AND J.iExtraId = A.iExtraId AND J.bStatus = 1) THEN 1 ELSE 0 END AS bActivity," +
                " isnull(O.iAgentId, 0) AS iAgentId, O.iClientId AS iParentClientId, isnull(O.iRoomStatus, 0) AS iParentRoomStatus, isnull(O.iFlag, 0) AS O_iFlag" +
                " FROM Adds AS A INNER JOIN Orders AS O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId AND O.iLineType = A.iLineType" +
                " WHERE A.iLineStatus = 1 AND O.iStatus = 1) AM"));
            tblJoins = Add(new CCash_tblJoins(mdb));
            ServiceWorkers = Add(new CCash_Table<bxServiceWorkers>(mdb, "ServiceWorkers", "iWorkerId", "1 = 1"));
            SubItems = Add(new CCash_Table<bxSubItems>(mdb, "(SELECT iItemId, iSubItemId, sDesc AS sName FROM SubItems) SI", "iSubItemId", "1 = 1"));
            tblSIRoomsNames = Add(new CCash_Table<bxtblSIRoomsNames>(mdb, "tblSIRoomsNames", "iRoomId", "1 = 1"));
            Items = Add(new CCash_Items(mdb));
            Params = Add(new CCash_Params(mdb));
            Dictionary = Add(new CCash_Dictionary(mdb));
            ItemBranches = Add(new CCash_Table<bxItemBranches>(mdb, "ItemBranches", "iItemBranchId", "1 = 1"));
            WorkersScheduler = Add(new CCash_Table<bxWorkersScheduler>(mdb, "WorkersScheduler", "iLineId", DAY_SPAN));
        }

        /// <summary>
        /// Registers the table in lstCashTables and returns the same instance, so each field is
        /// assigned and registered in one step.
        /// </summary>
        private T Add<T>(T tbl) where T : BCCash_Table
        {
            lstCashTables.Add(tbl);
            return tbl;
        }
    }
}
