using System;
using System.Data;

namespace EZCommon
{
    /// <summary>An action of the cash register that carries an amount, such as the opening of the day (BOD): the register, the time and the cash put in.</summary>
    public class CCashRegHistory_sValue1Int1Decimal : BCCashRegHistory
    {
        public decimal cCashAmount;

        protected override void FillValues(DataRow dr)
        {
            cCashAmount = dr["cAmount"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["cAmount"]);
        }
    }
}
