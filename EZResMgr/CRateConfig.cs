using System;
using EZdb;

namespace EZResMgr
{
    /// <summary>The settings of a price level (PriceLevels): the price level of the extras sold with it.</summary>
    public class CRateConfig
    {
        public short iPriceLevel;
        public short iPriceLevel_Extras;

        public void LoadFromDB(CMdb _mdb, short iItemId, short a_iPriceLevel)
        {
            iPriceLevel = a_iPriceLevel;
            string s = _mdb.ExecuteScaler("SELECT iPriceLevel_Extras FROM PriceLevels WHERE iItemId = " + iItemId.ToString() + " AND iPriceLevel = " + a_iPriceLevel.ToString());
            iPriceLevel_Extras = string.IsNullOrEmpty(s) ? a_iPriceLevel : Convert.ToInt16(s);
        }
    }
}
