using System;
using System.Data;

namespace EZCommon
{
    /// <summary>An action of the cash register that carries a text, such as a paid-out: its amounts as "currency^amount" parts split by '~' (sData).</summary>
    public class CCashRegHistory_sValue1Int1String : BCCashRegHistory
    {
        public string sData = "";

        protected override void FillValues(DataRow dr)
        {
            sData = dr["sData"] == DBNull.Value ? "" : dr["sData"].ToString();
        }
    }
}
