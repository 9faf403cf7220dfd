// Stand-in for EZdb.CWebService (see CWebService.cs): the calls of the main window's buttons (Form1Ext, COpenForms),
// which change rows in the stand-in's own store, from which the stations bring them (dstblRepl).
using System;
using System.Data;
using EZCommon;

namespace EZdb
{
    public partial class CWebService
    {
        /// <summary>Marks the extra's slip printed (Adds.bBonPrinted).</summary>
        public bool SetExtraBonPrinted(short iItemId, int iLineId)
        {
            return Put("Adds", 2, "iItemId,iLineId,bBonPrinted", iItemId, iLineId, true) > 0;
        }

        /// <summary>Marks a night of a monthly reservation line as invoiced (-1) or not (0) (ResLinesLines.iCouponInvoiceId).</summary>
        public bool UpdResLinesLines_MonthlyPaymentInvoice(short iItemId, int iReservationLineId, short iLineId, int iCouponInvoiceId)
        {
            return Put("ResLinesLines", 3, "iItemId,iReservationLineId,iLineId,iCouponInvoiceId", iItemId, iReservationLineId, iLineId, iCouponInvoiceId) > 0;
        }

        /// <summary>Marks a line of a monthly extra as invoiced (-1) or not (0) (AddsLinesLines.iInvoiceId).</summary>
        public bool UpdAddsLinesLines_MonthlyPaymentInvoice(short iItemId, int iAddsLineId, short iLineId, int iInvoiceId)
        {
            return Put("AddsLinesLines", 3, "iItemId,iAddsLineId,iLineId,iInvoiceId", iItemId, iAddsLineId, iLineId, iInvoiceId) > 0;
        }

        /// <summary>Cancels the joins of the invoice (InvoiceJoin.iLineStatus 0) among the rows the service holds.</summary>
        public bool InvoiceJoin_CancelJoin(short iItemId, int iInvInternalKey)
        {
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables["InvoiceJoin"];
                if (tbl == null) return true;
                if (!tbl.Columns.Contains("iLineStatus")) tbl.Columns.Add("iLineStatus", typeof(short));
                foreach (DataRow dr in tbl.Select("iItemId = " + iItemId + " AND iInvInternalKey = " + iInvInternalKey))
                {
                    dr["iLineStatus"] = (short)0;
                    dr["dtRepl"] = dt.Now();
                }
                return true;
            }
        }

        /// <summary>The inventory's rows of the property that the service holds (its stock as the stations sent it); -1 where it holds none.</summary>
        public int InventoryProcess(short iInvoiceItemId)
        {
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables["Inventory"];
                return tbl == null ? -1 : tbl.Select("iItemId = " + iInvoiceItemId).Length;
            }
        }
    }
}
