/*
 * Reads properties through the cached table, keyed by iItemId, and finds a property's children by
 * their iParentItemId.
 */
using System.Collections.Generic;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's properties (Items): a property's sons (iParentItemId), and the property with them.</summary>
    public class CCash_Items : CCash_Table<bxItems>
    {
        public CCash_Items(EZdb.CMdb a_mdb)
            : base(a_mdb, "Items", "iItemId", "1 = 1")
        {
        }

        public List<bxItems> GetSons(short iItemId)
        {
            // Leaves out a row that is its own parent, so only other properties come back.
            return Rows("iParentItemId = " + iItemId.ToString() + " AND iItemId <> " + iItemId.ToString());
        }

        public List<bxItems> GetMe_n_Sons(short iItemId)
        {
            return Rows("(iItemId = " + iItemId.ToString() + " OR iParentItemId = " + iItemId.ToString() + ")");
        }
    }
}
