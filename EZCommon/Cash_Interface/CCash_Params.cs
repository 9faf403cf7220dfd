using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's settings (Params) of a property: a value, or a date (DateTime.MinValue where it is not one).</summary>
    public class CCash_Params : CCash_Table<bxParams>
    {
        public CCash_Params(EZdb.CMdb a_mdb)
            : base(a_mdb, "Params", "sParam", "1 = 1")
        {
        }

        public string GetParam(short iItemId, string sParam)
        {
            foreach (bxParams Row in Rows("iItemId = " + iItemId.ToString() + " AND sParam = '" + sParam.Replace("'", "''") + "'"))
                return Row.sValue;
            return null;
        }

        public DateTime GetdtParam(short iItemId, string sParam)
        {
            DateTime dtValue;
            return DateTime.TryParse(GetParam(iItemId, sParam), out dtValue) ? dtValue : DateTime.MinValue;
        }
    }
}
