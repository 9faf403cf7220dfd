using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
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

        /// <summary>
        /// The line record (D110) in the open format's 339 places: a line of an extra kept in stock (lstInventory, by
        /// "iItemId~iExtraId") is a sale with its barcode as the catalogue number, any other a service.
        /// </summary>
        public string Format(CInfoToken Token, int iLineCounter, int iLine, string sHPNumber, int iInvoiceId, int iInvoiceType, decimal cVat, Dictionary<string, CInventoryLine> lstInventory)
        {
            CInventoryLine oStock = null;
            if (lstInventory != null)
                lstInventory.TryGetValue(iItemId.ToString() + "~" + iExtraId.ToString(), out oStock);
            decimal cSign = iInvoiceType == (int)eInvoiceType_t.CreditNote ? -1 : 1;

            string sRes = "D110";
            sRes += CStr.Format(iLineCounter, 9, "0");
            sRes += CStr.Format(sHPNumber, 9, "0");
            sRes += CTaxDocHeader.sDocType(iInvoiceType);
            sRes += CStr.Format(iInvoiceId, 20, " ");
            sRes += CStr.Format(iLine, 4, "0");
            sRes += CStr.Format("0", 3, "0");                   // base document type
            sRes += CStr.Format("", 20, " ");                   // base document number
            sRes += oStock != null ? "2" : "1";                 // sale / service
            sRes += CStr.Format(oStock != null && oStock.sBarcode.Length > 0 ? oStock.sBarcode : iExtraId.ToString(), 20, " ");
            sRes += CStr.Format(sDesc, 30, " ");
            sRes += CStr.Format("", 50, " ");                   // manufacturer
            sRes += CStr.Format("", 30, " ");                   // serial number
            sRes += CStr.Format("", 20, " ");                   // unit
            sRes += CStr.Format(cSign * iQty * 100, 17);        // quantity, four decimals
            sRes += CStr.Format(cUnitPrice, 15);
            sRes += CStr.Format(cSign * -cDiscount, 15);
            sRes += CStr.Format(cSign * cTotal, 15);
            sRes += CStr.Format((int)Math.Round(cVat * 100), 4, "0");
            sRes += CStr.Format("", 7, " ");                    // branch
            sRes += CStr.Format("", 8, "0");                    // document date: the header's
            sRes += CStr.Format(iInvoiceInternalKey, 7, "0");
            sRes += CStr.Format("", 7, " ");
            sRes += CStr.Format("", 21, " ");
            return sRes;
        }
    }
}
