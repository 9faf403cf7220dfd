using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static partial class CData
    {
        /// <summary>
        /// The invoices of the report (InvoiceHeader of iInvoiceItemId and business number iHPIndex, with the client's name): created from
        /// dtStart to dtEnd (iInvoiceId > 0: that document, at any date), of one client or order where given; iStatus 1 where still open
        /// (bStatus); eVatForceFree 1 with VAT, 2 free of it; bHeadOfficeOnly the property that issued it. The head office's
        /// report holds the chain's properties. bDraft: the documents of a property with no invoice licence.
        /// </summary>
        public static DataSet dsInvoiceRpt(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, short iItemId, short iHPIndex, string sRptName, string sTitle,
            int iCurrency, DateTime dtStart, DateTime dtEnd, bool bDraft, int iClientId, int iOrderId, int iInvoiceId, eInvoiceStatus_t eStatus, int iSearch, string sSearchText)
        {
            string sSQL = "SELECT H.iItemId, H.iInvoiceInternalKey, H.iInvoiceId, H.iInvoiceType, H.dtCreated, H.iClientId, isnull(C.sFullName, '') AS sFullName," +
                " H.iOrderId, H.iResItemId, H.cAmount, H.cVat, H.cAmount + H.cVat AS cTotal, H.iHPIndex, H.bHasTenderLines," +
                " CASE WHEN isnull(H.bStatus, 1) = 1 THEN 1 ELSE 0 END AS iStatus, CASE WHEN H.cVat = 0 THEN 2 ELSE 1 END AS eVatForceFree, H.iResItemId AS bHeadOfficeOnly" +
                " FROM InvoiceHeader H LEFT JOIN Clients C ON C.iClientId = H.iClientId" +
                " WHERE H.iItemId = " + iInvoiceItemId + " AND isnull(H.iHPIndex, 0) = " + iHPIndex;
            if (!bHeadOffice && iItemId > 0 && iItemId != iInvoiceItemId)
                sSQL += " AND isnull(H.iResItemId, H.iItemId) = " + iItemId;
            if (iInvoiceId > 0)
                sSQL += " AND H.iInvoiceId = " + iInvoiceId;
            else if (iClientId <= 0 && iOrderId <= 0)
                sSQL += " AND H.dtCreated >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND H.dtCreated < '" + dtEnd.Date.AddDays(1).ToString("yyyy-MM-dd") + "'";
            if (iClientId > 0) sSQL += " AND H.iClientId = " + iClientId;
            if (iOrderId > 0) sSQL += " AND H.iOrderId = " + iOrderId;
            if (eStatus == eInvoiceStatus_t.Open) sSQL += " AND isnull(H.bStatus, 1) = 1";
            if (iSearch > 0 && !string.IsNullOrEmpty(sSearchText))
                sSQL += " AND (C.sFullName LIKE '%" + sSearchText.Replace("'", "''") + "%' OR H.sRemark LIKE '%" + sSearchText.Replace("'", "''") + "%')";
            DataSet ds = _mdb.ds(sSQL + " ORDER BY H.iInvoiceInternalKey");
            ds.DataSetName = "NewDataSet";
            return ds;
        }

        public static DataSet dsInvoiceRpt(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, short iItemId, short iHPIndex, string sRptName, string sTitle,
            int iCurrency, DateTime dtStart, DateTime dtEnd, bool bDraft, int iClientId, int iOrderId, int iInvoiceId)
        {
            return dsInvoiceRpt(_Token, _mdb, bHeadOffice, iInvoiceItemId, iItemId, iHPIndex, sRptName, sTitle, iCurrency, dtStart, dtEnd, bDraft, iClientId, iOrderId, iInvoiceId,
                eInvoiceStatus_t.All, 0, "");
        }

        /// <summary>The same invoices as XML (NewDataSet/Table, with the report's name and title).</summary>
        public static string xmlInvoiceRpt(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, short iItemId, short iHPIndex, string sRptName, string sTitle,
            int iCurrency, DateTime dtStart, DateTime dtEnd, bool bDraft, int iClientId, int iOrderId, int iInvoiceId)
        {
            DataSet ds = dsInvoiceRpt(_Token, _mdb, bHeadOffice, iInvoiceItemId, iItemId, iHPIndex, sRptName, sTitle, iCurrency, dtStart, dtEnd, bDraft, iClientId, iOrderId, iInvoiceId);
            return ds.GetXml().Replace("<NewDataSet>", "<NewDataSet><sRptName>" + System.Security.SecurityElement.Escape(sTitle ?? "") + "</sRptName>");
        }
    }
}
