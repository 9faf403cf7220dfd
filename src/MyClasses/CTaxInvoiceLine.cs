using System;
using System.Data;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>A line of a document of the open format (D110): what was sold, how many, at what price without VAT.</summary>
    class CTaxInvoiceLine
    {
        public short iItemId;
        public int iInvoiceInternalKey;
        public int iExtraId;
        public string sDesc = "";
        public decimal iQty;
        public decimal cUnitPrice;
        public decimal cDiscount;
        public decimal cTotal;

        /// <summary>The line from a row of the lines query; its prices without VAT (taken out where the document's prices hold it), positive on a credit note.</summary>
        public void Fill(DataRowView dr, decimal cVatPercent, bool bPriceWithNoVat, int iInvoiceType)
        {
            iItemId = Convert.ToInt16(dr["iItemId"]);
            iInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);
            iExtraId = Convert.ToInt32(EZMisc.CMisc.ToDecimal(dr["iExtraId"]));
            sDesc = Convert.ToString(dr["sDesc"]);
            iQty = EZMisc.CMisc.ToDecimal(dr["iQty"]);
            if (iQty == 0)
                iQty = 1;
            decimal cPrice = Math.Abs(EZMisc.CMisc.ToDecimal(dr["cPrice"]));
            decimal cDisc = Math.Abs(EZMisc.CMisc.ToDecimal(dr["cDiscount"]));
            if (!bPriceWithNoVat && cVatPercent > 0)
            {
                cPrice = cPrice / (1 + cVatPercent / 100);
                cDisc = cDisc / (1 + cVatPercent / 100);
            }
            cTotal = Math.Round(cPrice - cDisc, 2);
            cUnitPrice = Math.Round(cPrice / iQty, 2);
            cDiscount = Math.Round(cDisc, 2);
        }
    }
}
