/*
 * Writes an invoice to the online service instead of a database. DBInsert sends the header and
 * wraps the number the service gives it in a one-row table. DBInsertLine and DBInsertTender then
 * send lines and payments under that number. Service must be set before any of these is called.
 */
using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>A tax document that is written to the online service.</summary>
    public class CInvoiceOnLine : CInvoice
    {
        public CWebService Service;

        public CInvoiceOnLine(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb)
        {
        }

        /// <summary>Sends the header to the service, which numbers it; a table whose first row holds that number.</summary>
        public override DataSet DBInsert(CItem Item)
        {
            int iKey = Service.InsInvoiceHeader(iItemId, iResItemId, 0, (short)InvoiceType, iClientId, cAmount, cVat, 0, 0, iOrderId, 0, sRemark, 1, 1, 1,
                false, dtCreated, false, false, 0, dtCreated, dtCreated, "", 0, 0, 0);
            // Callers read the key from Tables[0].Rows[0]["iInvoiceInternalKey"], which is the one
            // column and row built here.
            DataTable tbl = new DataTable("InvoiceHeader");
            tbl.Columns.Add("iInvoiceInternalKey", typeof(int));
            tbl.Rows.Add(iKey);
            DataSet ds = new DataSet();
            ds.Tables.Add(tbl);
            return ds;
        }

        public override bool DBInsertLine(int a_iInvoiceInternalKey, short iIndex, string sDesc, short iQty, decimal cPrice, decimal cLineVat, short iRefType, int iRefId, int iItemInternalKey)
        {
            // The unit price sent is cPrice divided by iQty, so a line of 300 for a quantity of 3
            // goes out at 100 each.
            return Service.InsInvoiceLines(iItemId, iResItemId, a_iInvoiceInternalKey, iIndex, sDesc, cPrice, iQty, cPrice / iQty, 0, iRefId, 0, iRefType, 0, 0, 0, 0, iItemInternalKey, 1, 1, cLineVat);
        }

        public override bool DBInsertTender(int a_iInvoiceInternalKey, short iIndex, short iTenderId, decimal cPaid, string sDetails)
        {
            return Service.InsInvoiceTender(iItemId, a_iInvoiceInternalKey, iIndex, iTenderId, cPaid, sDetails, 1, 1);
        }
    }
}
