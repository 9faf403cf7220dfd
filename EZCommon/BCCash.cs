using System.Collections.Generic;
using EZCommon.Cash_Interface;

namespace EZCommon
{
    /// <summary>
    /// The cache of the tables that the boards read row by row (Token.Cash); EZBrain.Cash.CCash fills it from the local database.
    /// </summary>
    public class BCCash
    {
        public List<BCCash_Table> lstCashTables = new List<BCCash_Table>();

        public CCash_Orders Orders;
        public CCash_Table<bxClientLight> Clients;
        public CCash_Table<bxReservations> ResLines;
        public CCash_Table<bxAdds> Adds;
        public CCash_AddsMnged AddsMnged;
        public CCash_tblJoins tblJoins;
        public CCash_Table<bxActivities> Activities;
        public CCash_Table<bxActivitiesTypes> ActivitiesTypes;
        public CCash_Table<bxActvTreatTypes> ActvTreatTypes;
        public CCash_Table<bxItemExtrasPriceList> ItemExtrasPriceList;
        public CCash_Table<bxServiceWorkers> ServiceWorkers;
        public CCash_Table<bxSubItems> SubItems;
        public CCash_Table<bxtblSIRoomsNames> tblSIRoomsNames;
        public CCash_Table<bxWorkersScheduler> WorkersScheduler;
        public CCash_Items Items;
        public CCash_Params Params;
        public CCash_Dictionary Dictionary;
        public CCash_Table<bxItemBranches> ItemBranches;

        /// <summary>Forgets the rows of the property iItemId kept in every table.</summary>
        public void Clear(short iItemId)
        {
            foreach (BCCash_Table tbl in lstCashTables)
                tbl.Clear(iItemId);
        }
    }
}
