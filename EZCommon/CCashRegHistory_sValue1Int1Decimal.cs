using System;

namespace EZCommon
{
    /// <summary>An action of the cash register that carries an amount, such as the opening of the day (BOD): the register, the time and the cash put in.</summary>
    public class CCashRegHistory_sValue1Int1Decimal
    {
        public int _iCasgRegNo;
        public DateTime _dtCreated;
        public decimal cCashAmount;
    }
}
