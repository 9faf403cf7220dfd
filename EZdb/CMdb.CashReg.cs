using System;
using EZCommon;

namespace EZdb
{
    // The members that the cash register's slips, the coupons and the import call
    public partial class CMdb
    {
        /// <summary>The name of the property (Items.sName); "" where there is none.</summary>
        public string ItemName(short iItemId)
        {
            // No such row gives null, so it answers "".
            return ExecuteScaler("SELECT sName FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }

        /// <summary>The client of the order; 0 where there is none.</summary>
        public int iClientIdByOrderId(short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            return ExecuteIntScalar("SELECT iClientId FROM Orders WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString());
        }

        /// <summary>The clerk's (user's) full name, else the user name; "" where there is none.</summary>
        public string sClerkName2(CItem Item, short iUserId)
        {
            // A full name that is NULL or empty falls back to the user name.
            return ExecuteScaler("SELECT CASE WHEN isnull(sFullName, '') = '' THEN sUserName ELSE sFullName END FROM Users WHERE iUserId = " + iUserId.ToString()) ?? "";
        }

        /// <summary>The client's row of Clients (with its language, iLang); an empty table where there is none.</summary>
        public System.Data.DataSet dsClientDetails(short iItemId, int iClientId)
        {
            return ds("SELECT * FROM Clients WHERE iClientId = " + iClientId.ToString());
        }

        #region the tax authority's reports (CMofGovTaxes): the documents of a period as XML for their XSL
        private static string XmlText(string s)
        {
            // Escapes <, >, &, " and ' as entities so names can go inside elements; null becomes
            // "".
            return System.Security.SecurityElement.Escape(s ?? "");
        }

        private static string sPeriod(string sDateCol, DateTime dtStart, DateTime dtEnd)
        {
            // A half-open period: dtStart is included and dtEnd is not. Only the day is written,
            // so the times of both are dropped.
            return " AND " + sDateCol + " >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND " + sDateCol + " < '" + dtEnd.ToString("yyyy-MM-dd") + "'";
        }

        /// <summary>The rows of sSQL as the elements of a DataSet's XML (&lt;Table&gt; ...), without the DataSet's own element.</summary>
        private string xmlRows(string sSQL)
        {
            System.Data.DataSet dsRows = ds(sSQL);
            if (dsRows == null)
                return "";
            // The outer element gets a known name. GetXml gives
            // "<NewDataSet><Table>…</Table>…</NewDataSet>", and only what lies between the first
            // '>' and the last "</" is kept.
            dsRows.DataSetName = "NewDataSet";
            string sXml = dsRows.GetXml();
            int iStart = sXml.IndexOf('>') + 1, iEnd = sXml.LastIndexOf("</");
            // With no rows GetXml gives a single empty element such as "<NewDataSet />", which
            // ends in "/>" and gives "".
            return iStart > 0 && iEnd >= iStart && !sXml.EndsWith("/>") ? sXml.Substring(iStart, iEnd - iStart) : "";
        }

        /// <summary>The business whose documents are reported (the params of HP index iHPIndex of the invoicing property): &lt;ItemInfo&gt; with its names, HP number and address.</summary>
        public string xmlItemInfo(short iItemId, short iHPIndex, eLang_t eLang)
        {
            // Index 0 reads the plain setting names; index 2, for example, reads "sHPNumber2".
            string sIndex = iHPIndex > 0 ? iHPIndex.ToString() : "";
            return "<ItemInfo><sItemName>" + XmlText(ItemName(iItemId)) + "</sItemName>" +
                "<sBusinessName>" + XmlText(GetParam(iItemId, "InvoiceBusinessName" + sIndex)) + "</sBusinessName>" +
                "<sHPNumber>" + XmlText(GetParam(iItemId, "sHPNumber" + sIndex)) + "</sHPNumber>" +
                "<sAddress>" + XmlText(GetParam(iItemId, "InvoiceSelfAddress" + sIndex)) + "</sAddress></ItemInfo>";
        }

        /// <summary>The documents of each kind from dtStart to before dtEnd: how many, their first and last numbers, their total and VAT.</summary>
        public string xmlPeletDocsTotal(short iItemId, short iHPIndex, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            return "<NewDataSet>" + xmlItemInfo(iItemId, iHPIndex, _Token.eLang) + "<sRptName>" + XmlText(sRptName) + "</sRptName>" +
                xmlRows("SELECT iInvoiceType, count(*) AS iCount, min(iInvoiceId) AS iFirst, max(iInvoiceId) AS iLast, sum(cTotal) AS cTotal, sum(isnull(cVat, 0)) AS cVat " +
                    "FROM InvoiceHeader WHERE iItemId = " + iItemId.ToString() + " AND isnull(iHPIndex, 0) = " + iHPIndex.ToString() + sPeriod("dtDate", dtStart, dtEnd) +
                    " GROUP BY iInvoiceType ORDER BY iInvoiceType") + "</NewDataSet>";
        }

        /// <summary>
        /// The documents of the invoicing property of Item from dtStart to dtEnd, as iType asks: 0 their headers, 1 their lines,
        /// 2 their payments; or the orders of the property that starts in the period: 3 the orders, 4 their lines, 5 their extras.
        /// </summary>
        public string xmlInvoicesPelet(CItem Item, short iHPIndex, int iType, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            // A property may invoice through another. Documents are taken by the invoicing
            // property, and orders by the property itself.
            short iInvoiceItemId = Item.iInvoiceItemId > 0 ? Item.iInvoiceItemId : Item.iItemId;
            // dtEnd.AddDays(1) includes the day dtEnd in these reports.
            string sDocs = " FROM InvoiceHeader AS IH WHERE IH.iItemId = " + iInvoiceItemId.ToString() + " AND isnull(IH.iHPIndex, 0) = " + iHPIndex.ToString() + sPeriod("IH.dtDate", dtStart, dtEnd.AddDays(1));
            // Only orders with line type 0.
            string sOrders = " FROM Orders AS O WHERE O.iItemId = " + Item.iItemId.ToString() + " AND O.iLineType = 0" + sPeriod("O.dtStart", dtStart, dtEnd.AddDays(1));
            string sSQL;
            switch (iType)
            {
                case 0:
                    sSQL = "SELECT IH.iInvoiceType, IH.iInvoiceId, IH.iInvoiceInternalKey, IH.dtDate, IH.iClientId, IH.iOrderId, IH.cTotal, isnull(IH.cVat, 0) AS cVat" + sDocs + " ORDER BY IH.iInvoiceType, IH.iInvoiceId";
                    break;
                case 1:
                    // Keeps the WHERE of sDocs and drops its FROM, so the same conditions run over
                    // the join.
                    sSQL = "SELECT IH.iInvoiceType, IH.iInvoiceId, IL.sDesc, IL.iQty, IL.cPrice FROM InvoiceLines AS IL INNER JOIN InvoiceHeader AS IH ON IH.iItemId = IL.iItemId AND IH.iInvoiceInternalKey = IL.iInvoiceInternalKey" +
                        sDocs.Substring(sDocs.IndexOf(" WHERE ")) + " ORDER BY IH.iInvoiceType, IH.iInvoiceId";
                    break;
                case 2:
                    sSQL = "SELECT IH.iInvoiceType, IH.iInvoiceId, IT.iTenderId, IT.cAmount, IT.sDetails FROM InvoiceTender AS IT INNER JOIN InvoiceHeader AS IH ON IH.iItemId = IT.iItemId AND IH.iInvoiceInternalKey = IT.iInvoiceInternalKey" +
                        sDocs.Substring(sDocs.IndexOf(" WHERE ")) + " ORDER BY IH.iInvoiceType, IH.iInvoiceId";
                    break;
                case 3:
                    sSQL = "SELECT O.iOrderId, O.iClientId, O.dtStart, O.iStatus, O.cPrice, O.cVat" + sOrders + " ORDER BY O.iOrderId";
                    break;
                case 4:
                    sSQL = "SELECT R.iOrderId, R.iLineId, R.iSubItemId, R.dtStart, R.dtEnd, R.iLineStatus, R.cPrice FROM Reservations AS R WHERE R.iItemId = " + Item.iItemId.ToString() +
                        " AND R.iOrderId IN (SELECT O.iOrderId" + sOrders + ") ORDER BY R.iOrderId, R.iLineId";
                    break;
                // Any iType other than 0 to 4 gives the extras.
                default:
                    sSQL = "SELECT A.iOrderId, A.iLineId, A.iExtraId, A.iQty, A.cPrice, A.iLineStatus FROM Adds AS A WHERE A.iItemId = " + Item.iItemId.ToString() +
                        " AND A.iOrderId IN (SELECT O.iOrderId" + sOrders + ") ORDER BY A.iOrderId, A.iLineId";
                    break;
            }
            return "<NewDataSet>" + xmlItemInfo(iInvoiceItemId, iHPIndex, _Token.eLang) + "<sRptName>" + XmlText(sRptName) + "</sRptName>" + xmlRows(sSQL) + "</NewDataSet>";
        }
        #endregion
    }
}
