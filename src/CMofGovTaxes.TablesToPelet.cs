namespace MidaLia
{
    partial class CMofGovTaxes
    {
        /// <summary>The tables of the tax authority's reports (DataPelet): the documents' headers, lines and payments; the orders, their lines and extras.</summary>
        public enum TablesToPelet_t
        {
            /// <summary>
            /// Each member has an explicit number, so reordering or adding members leaves existing
            /// values unchanged.
            /// </summary>
            InvoiceDocHeader = 0,
            invoiceDocLines = 1,
            invoiceTenderLines = 2,
            orders = 3,
            orderLines = 4,
            ordersAdds = 5
        }
    }
}
