/*
 * Builds the revenue-by-invoice report as one SQL query over invoice headers and their lines, and
 * returns what _mdb.ds gives back. Each public overload fills in defaults and forwards to the
 * private twelve-argument method. That method composes the base SELECT, appends the optional
 * coupon, cash-register, extra and paid-only filters, and adds the ordering last. Each row
 * returned is one invoice line with its taxable, exempt and VAT split worked out in SQL, plus the
 * order's sales segment where an order matches.
 */
using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>The invoices' data that the reports read.</summary>
    public static partial class CData
    {
        /// <summary>The revenue of the invoices (InvoiceHeader, InvoiceLines) dated from dtStart to dtEnd, line by line: iRefType (1 an order, above 1 an item),
        /// bCashReg (issued at a cash register), iItemInternalKey (the item), iQty, cExtras (the line's amount), its taxable, exempt and VAT parts.</summary>
        public static DataSet dsRptRevenueByInv(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, string sRptName, DateTime dtStart, DateTime dtEnd,
            eIncludeCouponsAndMimushim_t eInclude, bool bWithOrderInfo, short iResItemId, int iExtraId)
        {
            // Passes bOnlyPaid false, so invoices with no tender lines are reported too.
            return dsRptRevenueByInv(_Token, _mdb, bHeadOffice, iInvoiceItemId, sRptName, dtStart, dtEnd, eInclude, bWithOrderInfo, iResItemId, iExtraId, false);
        }

        /// <summary>The same, of the paid invoices only where bOnlyPaid (those that have tender lines).</summary>
        private static DataSet dsRptRevenueByInv(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, string sRptName, DateTime dtStart, DateTime dtEnd,
            eIncludeCouponsAndMimushim_t eInclude, bool bWithOrderInfo, short iResItemId, int iExtraId, bool bOnlyPaid)
        {
            // The reservation item falls back from the line to the header to iResItemId. A line
            // with VAT puts its price less VAT in cSumHayav; a line without VAT puts its whole
            // price in cSumPatur. For example, cPrice 117 with cVat 17 gives 100 and 0, and cPrice
            // 50 with no VAT gives 0 and 50. The upper bound is the start of the day after dtEnd,
            // exclusive, so all of dtEnd's day counts whatever its time. The LEFT JOIN keeps lines
            // with no matching order, with segment 0.
            string sSQL = "SELECT IH.iItemId, IH.iInvoiceInternalKey, IH.iInvoiceId, isnull(IH.iInvoiceType, 0) AS iInvoiceType, IH.dtDate, isnull(IH.iOrderId, 0) AS iOrderId, " +
                "isnull(IH.bCashReg, 0) AS bCashReg, isnull(IL.iResItemId, isnull(IH.iResItemId, " + iResItemId.ToString() + ")) AS iResItemId, " +
                "isnull(IL.iRefType, 1) AS iRefType, isnull(IL.iItemInternalKey, 0) AS iItemInternalKey, isnull(IL.iQty, 1) AS iQty, IL.cPrice AS cExtras, " +
                "isnull(IL.cVat, 0) AS cSumVat, CASE WHEN isnull(IL.cVat, 0) <> 0 THEN IL.cPrice - IL.cVat ELSE 0 END AS cSumHayav, " +
                "CASE WHEN isnull(IL.cVat, 0) = 0 THEN IL.cPrice ELSE 0 END AS cSumPatur, isnull(O.iSalesSegment, 0) AS iSalesSegment, isnull(IL.bCoupon, 0) AS bCoupon " +
                "FROM InvoiceHeader IH INNER JOIN InvoiceLines IL ON IL.iItemId = IH.iItemId AND IL.iInvoiceInternalKey = IH.iInvoiceInternalKey " +
                "LEFT JOIN Orders O ON O.iItemId = isnull(IH.iResItemId, " + iResItemId.ToString() + ") AND O.iOrderId = IH.iOrderId " +
                "WHERE IH.iItemId = " + iInvoiceItemId.ToString() + " AND IH.dtDate >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND IH.dtDate < '" + dtEnd.Date.AddDays(1).ToString("yyyy-MM-dd") + "'";
            // Any other value of eInclude adds no filter, so coupon lines and all invoices stay
            // in.
            if (eInclude == eIncludeCouponsAndMimushim_t.IncludesNoCoupons)
                sSQL += " AND isnull(IL.bCoupon, 0) = 0";
            else if (eInclude == eIncludeCouponsAndMimushim_t.TakeKupotOnly)
                sSQL += " AND isnull(IH.bCashReg, 0) = 1";
            // An extra id above 0 keeps only item lines (iRefType above 1) of that extra; 0 or
            // below adds no filter.
            if (iExtraId > 0)
                sSQL += " AND isnull(IL.iRefType, 1) > 1 AND IL.iItemInternalKey = " + iExtraId.ToString();
            if (bOnlyPaid)
                sSQL += " AND EXISTS (SELECT 1 FROM InvoiceTender T WHERE T.iItemId = IH.iItemId AND T.iInvoiceInternalKey = IH.iInvoiceInternalKey)";
            // Rows come by date, and within a date by internal key, so each invoice's lines stay
            // together.
            return _mdb.ds(sSQL + " ORDER BY IH.dtDate, IH.iInvoiceInternalKey");
        }

        public static DataSet dsRptRevenueByInv(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, string sRptName, DateTime dtStart, DateTime dtEnd,
            eIncludeCouponsAndMimushim_t eInclude, bool bWithOrderInfo, short iResItemId)
        {
            return dsRptRevenueByInv(_Token, _mdb, bHeadOffice, iInvoiceItemId, sRptName, dtStart, dtEnd, eInclude, bWithOrderInfo, iResItemId, 0);
        }

        /// <summary>
        /// The paid-only variant: the token's item stands in for the reservation item, and no extra
        /// filter applies.
        /// </summary>
        public static DataSet dsRptRevenueByInv(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, string sRptName, DateTime dtStart, DateTime dtEnd,
            eIncludeCouponsAndMimushim_t eInclude, bool bOnlyPaid)
        {
            return dsRptRevenueByInv(_Token, _mdb, bHeadOffice, iInvoiceItemId, sRptName, dtStart, dtEnd, eInclude, false, _Token.iItemId, 0, bOnlyPaid);
        }
    }
}
