/*
 * Holds one expense's fields and sends all of them to the online service in a single call through
 * InsUpd.
 */
using System;
using EZdb;

namespace EZInvoice
{
    /// <summary>An expense (tblExpenses), sent to the online service.</summary>
    public class CExpenseLine
    {
        public CWebService Service;
        public short iItemId;
        public int iLineId;
        public int iSubItemId;
        public short iRoomId;
        public int iParentLineId;
        public bool bHasChild;
        public short iExpenseId;
        public DateTime dtCreated;
        public DateTime dtValue;
        public decimal cInputAmount;
        public decimal cAmountNoVat;
        public decimal cVat;
        public decimal cAmount;

        /// <summary>
        /// Only the service and the line id are set here; the caller must fill the other fields
        /// before calling InsUpd.
        /// </summary>
        public CExpenseLine(CWebService a_Service, int a_iLineId)
        {
            Service = a_Service;
            iLineId = a_iLineId;
        }

        public bool InsUpd()
        {
            // Succeeds only when InsUpdExpense returns a positive value; 0 or a negative value
            // gives false.
            return Service.InsUpdExpense(iItemId, iLineId, iSubItemId, iRoomId, iParentLineId, bHasChild, iExpenseId, dtCreated, dtValue,
                cInputAmount, cAmountNoVat, cVat, cAmount) > 0;
        }
    }
}
