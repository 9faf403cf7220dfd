using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's orders: an order is read by its number and its kind (iLineType: reservation, quotation, ...); an empty one (iStatus 0) where there is none.</summary>
    public class CCash_Orders : CCash_Table<bxOrders>
    {
        public CCash_Orders(EZdb.CMdb a_mdb, string sFrom, string sDayFilter)
            : base(a_mdb, sFrom, "iOrderId", sDayFilter)
        {
        }

        public bxOrders Get(short iItemId, int iOrderId, int iLineType)
        {
            var lst = Rows("iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + iLineType.ToString());
            return lst.Count > 0 ? lst[0] : new bxOrders();
        }
    }
}
