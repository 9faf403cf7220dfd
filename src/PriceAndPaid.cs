/*
 * Plain holders for price and paid amounts. One kind is keyed by iAddsLineId; the other describes
 * an order line and totals a list of the first kind.
 */
using System.Collections;
using EZCommon;

namespace MidaLia
{
    public class CAddPriceAndPaid
    {
        public int iAddsLineId;
        public short iCurrency;
        public decimal cPrice;
        public decimal cPaid;
    }

    public class CRoomPriceAndPaid
    {
        public short iItemId;
        public int iOrderId;
        public eOrderLineType_t eLineType;
        public int iReservationsLineId;
        public short iCurrency;
        public decimal cPrice;
        public ArrayList lstAdds;

        /// <summary>
        /// Sums cPrice over lstAdds; a null or empty list gives 0. Items must be CAddPriceAndPaid
        /// or the cast throws, and amounts are added whatever their iCurrency.
        /// </summary>
        public decimal cAdds
        {
            get
            {
                decimal cTotal = 0;
                for (int ctr = 0; lstAdds != null && ctr < lstAdds.Count; ctr++)
                    cTotal += ((CAddPriceAndPaid)lstAdds[ctr]).cPrice;
                return cTotal;
            }
        }

        /// <summary>
        /// Same walk as cAdds, summing cPaid instead.
        /// </summary>
        public decimal cAddsPaid
        {
            get
            {
                decimal cTotal = 0;
                for (int ctr = 0; lstAdds != null && ctr < lstAdds.Count; ctr++)
                    cTotal += ((CAddPriceAndPaid)lstAdds[ctr]).cPaid;
                return cTotal;
            }
        }
    }
}
