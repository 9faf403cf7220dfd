using System.Collections.Generic;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's active links (tblJoins) of a kind; of one left side (e.g. an extra and its profit centres).</summary>
    public class CCash_tblJoins : CCash_Table<bxtblJoins>
    {
        public CCash_tblJoins(EZdb.CMdb a_mdb)
            : base(a_mdb, "tblJoins", "iLeftId", "1 = 1")
        {
        }

        public List<bxtblJoins> Get(short iItemId, eJoinType_t eJoinType)
        {
            return Rows("iItemId = " + iItemId.ToString() + " AND iJoinType = " + ((int)eJoinType).ToString() + " AND bActive = 1");
        }

        public List<bxtblJoins> Get(short iItemId, eJoinType_t eJoinType, int iLeftId)
        {
            return Rows("iItemId = " + iItemId.ToString() + " AND iJoinType = " + ((int)eJoinType).ToString() + " AND iLeftId = " + iLeftId.ToString() + " AND bActive = 1");
        }
    }
}
