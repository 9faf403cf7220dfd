using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of an activity (a board row, iQty places at once): ActivitiesTypes.</summary>
    public class bxActivitiesTypes
    {
        public short iItemId;
        public short iActivityId;
        public string sDesc = "";
        public short iDeptId;
        public bool bActive;
        public short iType;
        public short iQty;
        public short iSort;
    }
}
