using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a room type: SubItems.</summary>
    public class bxSubItems
    {
        public short iItemId;
        public int iSubItemId;
        public string sName = "";
    }
}
