using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of an extra of the price list: ItemExtrasPriceList.</summary>
    public class bxItemExtrasPriceList
    {
        public short iItemId;
        public short iExtraId;
        public string sDesc = "";
        public short iExtraType;
        public short iDeptId;
        public short iSubDeptId;
        public bool bTiming;
        public bool bIsJoinActivity;
    }
}
