using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a link between two entities: tblJoins (iLeftId to iRightId, of the kind iJoinType).</summary>
    public class bxtblJoins
    {
        public short iItemId;
        public short iJoinType;
        public int iLeftId;
        public int iRightId;
        public bool bActive;
    }
}
