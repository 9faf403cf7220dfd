using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// A document of the tax authority's open format (BKMVDATA): its header record (sRecordCode, C100), filled from a row
    /// of the invoice (or deposit) header, with its lines (D110) and its payments (D120). Its key is
    /// "iItemId~iInvoiceType~iInvoiceInternalKey", as the lines find their document.
    /// </summary>
    class CTaxDocHeader
    {
        public string sRecordCode = "";
        public string sHPNumber = "";

        public short iItemId;
        public int iInvoiceType;
        public int iInvoiceInternalKey;
        public int iInvoiceId;
        public int iClientId;
        public DateTime dtInvoice;
        public decimal cPrice;
        public decimal cVat;
        public decimal cDiscount;
        public decimal cVatPercent;
        public bool bPriceWithNoVat;
        public bool bIsReservation;
        public bool bClientNoVat;
        public bool bCancelled;

        public string sClientName = "";
        public string sClientAddress = "";
        public string sClientTel1 = "";
        public string sId = "";

        public List<CTaxInvoiceLine> lstLine = new List<CTaxInvoiceLine>();
        public List<CTaxTenderLine> lstTenderLine = new List<CTaxTenderLine>();

        public string sKey
        {
            get { return iItemId.ToString() + "~" + iInvoiceType.ToString() + "~" + iInvoiceInternalKey.ToString(); }
        }

        private static object Col(DataRow dr, string sCol)
        {
            return dr.Table.Columns.Contains(sCol) ? dr[sCol] : DBNull.Value;
        }

        /// <summary>The header's values from a row of the document query (cPrice the total with VAT, cVat its VAT).</summary>
        public void Fill(DataRow dr)
        {
            iItemId = Convert.ToInt16(dr["iItemId"]);
            iInvoiceType = Convert.ToInt32(dr["iInvoiceType"]);
            iInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);
            iInvoiceId = Convert.ToInt32(Col(dr, "iInvoiceId") == DBNull.Value ? 0 : Col(dr, "iInvoiceId"));
            iClientId = Col(dr, "iClientId") == DBNull.Value ? 0 : Convert.ToInt32(dr["iClientId"]);
            dtInvoice = Convert.ToDateTime(dr["dtInvoice"]);
            cPrice = EZMisc.CMisc.ToDecimal(Col(dr, "cPrice"));
            cVat = EZMisc.CMisc.ToDecimal(Col(dr, "cVat"));
            cDiscount = EZMisc.CMisc.ToDecimal(Col(dr, "cDiscount"));
            cVatPercent = EZMisc.CMisc.ToDecimal(Col(dr, "cVatPercent"));
            bPriceWithNoVat = EZMisc.CMisc.ToDecimal(Col(dr, "bPriceWithNoVat")) != 0;
            bIsReservation = EZMisc.CMisc.ToDecimal(Col(dr, "bIsReservation")) != 0;
            bCancelled = EZMisc.CMisc.ToDecimal(Col(dr, "bCancelled")) != 0;
        }

        public string Format(int iLineCounter, CInfoToken Token)
        {
            return Format(iLineCounter, Token, false);
        }

        /// <summary>The header record (C100) in the open format's 444 places; bForceInvoiceType: the document again as the receipt of its payments.</summary>
        public string Format(int iLineCounter, CInfoToken Token, bool bForceInvoiceType)
        {
            decimal cSign = (iInvoiceType == (int)eInvoiceType_t.CreditNote && !bForceInvoiceType) ? -1 : 1;
            decimal cTotal = Math.Abs(cPrice);
            decimal cVatAmount = bClientNoVat ? 0 : Math.Abs(cVat);
            decimal cNet = cTotal - cVatAmount;

            string sRes = sRecordCode;
            sRes += CStr.Format(iLineCounter, 9, "0");
            sRes += CStr.Format(sHPNumber, 9, "0");
            sRes += sDocType(iInvoiceType);
            sRes += CStr.Format(iInvoiceId, 20, " ");
            sRes += CStr.FormatDate(dtInvoice);
            sRes += CStr.FormatTime(dtInvoice);
            sRes += CStr.Format(sClientName, 50, " ");
            sRes += CStr.Format(sClientAddress, 50, " ");   // street
            sRes += CStr.Format("", 10, " ");               // house no.
            sRes += CStr.Format("", 30, " ");               // city
            sRes += CStr.Format("", 8, " ");                // zip code
            sRes += CStr.Format("", 30, " ");               // country
            sRes += CStr.Format("", 2, " ");                // country code
            sRes += CStr.Format(sClientTel1, 15, " ");
            sRes += CStr.Format(sId, 9, "0");
            sRes += CStr.FormatDate(dtInvoice);             // value date
            sRes += CStr.Format(0m, 15);                    // foreign currency amount
            sRes += CStr.Format("", 3, " ");                // currency code
            sRes += CStr.Format(cSign * (cNet + Math.Abs(cDiscount)), 15);
            sRes += CStr.Format(cSign * -Math.Abs(cDiscount), 15);
            sRes += CStr.Format(cSign * cNet, 15);
            sRes += CStr.Format(cSign * cVatAmount, 15);
            sRes += CStr.Format(cSign * cTotal, 15);
            sRes += CStr.Format(0m, 12);                    // withholding tax
            sRes += CStr.Format(iClientId, 15, " ");
            sRes += CStr.Format("", 10, " ");               // matching field
            sRes += bCancelled ? "1" : " ";
            sRes += CStr.FormatDate(dtInvoice);
            sRes += CStr.Format("", 7, " ");                // branch
            sRes += CStr.Format("", 9, " ");                // user
            sRes += CStr.Format(iInvoiceInternalKey, 7, "0");
            sRes += CStr.Format("", 13, " ");
            return sRes;
        }

        /// <summary>The open format's number of the kind of document (as CTaxTenderLine.Format numbers it).</summary>
        public static string sDocType(int iInvoiceType)
        {
            if (iInvoiceType == -2)
                return "420";
            switch ((eInvoiceType_t)iInvoiceType)
            {
                case eInvoiceType_t.InvoiceFS: return "305";
                case eInvoiceType_t.CreditNote: return "330";
                case eInvoiceType_t.CashSale: return "400";
                case eInvoiceType_t.T: return "320";
                default: return "000";
            }
        }
    }
}
