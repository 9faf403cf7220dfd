using System;
using System.Data;

namespace EZCommon
{
    /// <summary>
    /// A Z report of the cash register (CashRegHistory): the invoices' internal keys that it closed (start, end) and the
    /// cash that the cashier declared (-1: none).
    /// </summary>
    public class CCashRegHistory_sValue2Ints_1Decimal : BCCashRegHistory
    {
        public int iInvoiceInternalKey_Start;
        public int iInvoiceInternalKey_End;
        public decimal cCashierDeclaration = -1;

        protected override void FillValues(DataRow dr)
        {
            iInvoiceInternalKey_Start = dr["iInvoiceInternalKey_Start"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iInvoiceInternalKey_Start"]);
            iInvoiceInternalKey_End = dr["iInvoiceInternalKey_End"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iInvoiceInternalKey_End"]);
            cCashierDeclaration = dr["cCashierDeclaration"] == DBNull.Value ? -1 : Convert.ToDecimal(dr["cCashierDeclaration"]);
        }
    }
}
