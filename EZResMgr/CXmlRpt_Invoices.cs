/*
 * Gives the invoices report by reusing the orders report's filtering, sorting and XML building;
 * only the header differs, carrying iItemId, iInvoiceItemId and eRptHeader (as its number) from
 * the inherited report settings.
 */
using System;
using System.Data;
using EZMisc;
using EZMiscForms;

namespace EZResMgr
{
    /// <summary>The invoices report: the invoices that the screen's filters (type, status, ...) leave, in its sort, as XML.</summary>
    public class CXmlRpt_Invoices : BCXmlRptFactory
    {
        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev,
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            // dvData, sFilter and sSort go by ref, so the caller gets back the filtered view and
            // the filter text built there.
            return CXmlRpt_RptOrders.sXmlOfRows(_Token, a_sRptName, ds, ref dvData, ref sFilter, ref sSort, abUseFilter, asFilterName, asFilterValue, abZeroExists,
                "<iItemId>" + iItemId.ToString() + "</iItemId><iInvoiceItemId>" + iInvoiceItemId.ToString() + "</iInvoiceItemId><eRptHeader>" + ((int)eRptHeader).ToString() + "</eRptHeader>");
        }
    }
}
