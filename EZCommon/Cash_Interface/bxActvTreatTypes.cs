using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a kind of treatment: ActvTreatTypes.</summary>
    public class bxActvTreatTypes
    {
        public short iItemId;
        public int iTreatId;
        public string sDesc = "";
        public string sColor = "";
    }
}
