using EZdb;

namespace EZInvoice
{
    public static partial class CData
    {
        /// <summary>Marks the invoices that have tender lines (InvoiceHeader.bHasTenderLines), which the invoices' report shows.</summary>
        public static bool Calc_bHasTenderLines(CMdb _mdb)
        {
            return _mdb.ExecuteSQL("UPDATE InvoiceHeader SET bHasTenderLines = CASE WHEN EXISTS (SELECT 1 FROM InvoiceTender T" +
                " WHERE T.iItemId = InvoiceHeader.iItemId AND T.iInvoiceInternalKey = InvoiceHeader.iInvoiceInternalKey) THEN 1 ELSE 0 END");
        }
    }
}
