/*
 * Builds the Z or X report of a cash register as one XML string. It starts with a header taken
 * from the business's parameters. It then lists the tender rows of the matching invoices, grouped
 * by tender id and then by currency, with each group's sum and, when bDetailedList is set, each
 * line. sXmlRptZ runs one query, sorted by tender, currency and invoice key, and walks its rows
 * once with nested loops, so the grouping depends on that sort. sNode escapes every value it
 * writes, and any exception is logged while a string is still returned.
 */
using System;
using System.Data;
using System.Text;
using System.Security;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    public static partial class CData
    {
        /// <summary>
        /// The Z (or X) report of a cash register: the tenders of its invoices (InvoiceHeader.iCashRegistrNo = iCashRegNo,
        /// bCashReg) whose internal keys run from iInvKey_Start to iInvKey_End (0: to the last), each tender by currency
        /// with its lines (bDetailedList) or its total, as the XML that the Z report's sheet and the slip printer read
        /// (NewDataSet: the business's name and number, sRptName, iCashRegNo, dtCreated, then Tender/Currency/CCType/Table).
        /// bSrc: the register's own invoices only (no invoice licence).
        /// </summary>
        public static string sXmlRptZ(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, short iItemId, short iHPIndex, string sSP,
            DateTime dtStart, DateTime dtEnd, bool bSrc, eLocation_t eLocation, int iInvKey_Start, int iInvKey_End, short iCashRegNo,
            eCashRegHistory_ActionType_t eAction, int iHistoryLineId, bool bDetailedList)
        {
            StringBuilder sb = new StringBuilder("<NewDataSet>");
            try
            {
                // When iHPIndex is above 0, it picks the numbered set of business parameters: 2,
                // for example, reads InvoiceBusinessName2 and sHPNumber2. When it is 0 or less,
                // the unnumbered names are read.
                string sHP = iHPIndex > 0 ? iHPIndex.ToString() : "";
                sb.Append(sNode("InvoiceBusinessName", _mdb.GetParam(iInvoiceItemId, "InvoiceBusinessName" + sHP)));
                sb.Append(sNode("InvoiceSelfAddress", _mdb.GetParam(iInvoiceItemId, "InvoiceSelfAddress" + sHP)));
                sb.Append(sNode("HPNumber", _mdb.GetParam(iInvoiceItemId, "sHPNumber" + sHP)));
                // Only the RptZ action is titled as a Z report; every other action gets the X
                // report's title.
                sb.Append(sNode("sRptName", _mdb.Translate(eAction == eCashRegHistory_ActionType_t.RptZ ? "RptZ" : "RptX", _Token.eLang)));
                sb.Append(sNode("iCashRegNo", iCashRegNo.ToString()));
                // The creation time is the moment the XML is built, not the time of any invoice in
                // it.
                sb.Append(sNode("dtCreated", EZCommon.dt.Now().ToString("dd/MM/yyyy HH:mm")));

                // The rows must come sorted by iTenderId and then iCurrency, because the loops
                // below close a group as soon as either value changes; any other order would split
                // one tender into several Tender nodes. A null iHPIndex counts as 0, an
                // iInvKey_End of 0 leaves the key range open at the top, and an iCashRegNo of 0
                // takes every register.
                string sSQL = "SELECT T.iTenderId, T.iCurrency, T.cAmount, H.dtCreated, H.iInvoiceId FROM InvoiceTender T INNER JOIN InvoiceHeader H" +
                    " ON H.iItemId = T.iItemId AND H.iInvoiceInternalKey = T.iInvoiceInternalKey" +
                    " WHERE H.iItemId = " + iInvoiceItemId + " AND isnull(H.iHPIndex, 0) = " + iHPIndex +
                    " AND H.iInvoiceInternalKey >= " + iInvKey_Start + (iInvKey_End > 0 ? " AND H.iInvoiceInternalKey <= " + iInvKey_End : "") +
                    (iCashRegNo > 0 ? " AND isnull(H.iCashRegistrNo, 0) = " + iCashRegNo : "") + (bSrc ? " AND H.bCashReg = 1" : "") +
                    " ORDER BY T.iTenderId, T.iCurrency, H.iInvoiceInternalKey";
                DataSet ds = _mdb.ds(sSQL);
                DataRowCollection rows = ds.Tables[0].Rows;
                // The three loops share i and only the innermost one advances it, so each row is
                // read exactly once. An empty result writes no Tender node at all.
                int i = 0;
                while (i < rows.Count)
                {
                    int iTenderId = Convert.ToInt32(rows[i]["iTenderId"]);
                    sb.Append("<Tender>").Append(sNode("iTenderId", iTenderId.ToString()))
                      .Append(sNode("sTenderId", _mdb.Translate("Tender_" + iTenderId, _Token.eLang)));
                    // Each pass of this loop writes one Currency node, covering a run of rows that
                    // have this tender and the same currency.
                    while (i < rows.Count && Convert.ToInt32(rows[i]["iTenderId"]) == iTenderId)
                    {
                        // A null currency is read as 1 both here and in the inner loop's test, so
                        // null and 1 fall into the same Currency group.
                        int iCurrency = rows[i]["iCurrency"] == DBNull.Value ? 1 : Convert.ToInt32(rows[i]["iCurrency"]);
                        // Every Currency node gets one CCType node with card id 0 and an empty
                        // card name, and its Table lines are written inside that node.
                        sb.Append("<Currency>").Append(sNode("iCurrency", iCurrency.ToString()))
                          .Append(sNode("sCurrency", _mdb.Translate("Currency_" + iCurrency, _Token.eLang)))
                          .Append("<CCType>").Append(sNode("iCCardId", "0")).Append(sNode("sCCardId", ""));
                        decimal cSum = 0;
                        while (i < rows.Count && Convert.ToInt32(rows[i]["iTenderId"]) == iTenderId &&
                               (rows[i]["iCurrency"] == DBNull.Value ? 1 : Convert.ToInt32(rows[i]["iCurrency"])) == iCurrency)
                        {
                            // A null amount counts as 0, both in the sum and in its line. For
                            // example, amounts of 100, null and 50.5 in one currency give a cSum
                            // of 150.50.
                            decimal cAmount = rows[i]["cAmount"] == DBNull.Value ? 0 : Convert.ToDecimal(rows[i]["cAmount"]);
                            cSum += cAmount;
                            // Each amount is written twice: as 0.00, with no group separators, and
                            // as N2, with the culture's group separators. For example, 1234.5
                            // becomes 1234.50 and 1,234.50 under an English culture.
                            if (bDetailedList)
                                sb.Append("<Table>").Append(sNode("dtCreated", rows[i]["dtCreated"] == DBNull.Value ? "" : Convert.ToDateTime(rows[i]["dtCreated"]).ToString("dd/MM/yyyy HH:mm")))
                                  .Append(sNode("cAmount", cAmount.ToString("0.00"))).Append(sNode("cAmount2", cAmount.ToString("N2"))).Append("</Table>");
                            i++;
                        }
                        // The currency's sum is written after its CCType node closes, so it
                        // follows all of that currency's lines.
                        sb.Append("</CCType>").Append(sNode("cSum", cSum.ToString("0.00"))).Append("</Currency>");
                    }
                    sb.Append("</Tender>");
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("EZInvoice.CData.sXmlRptZ", ex);
            }
            return sb.Append("</NewDataSet>").ToString();
        }

        private static string sNode(string sName, string sValue)
        {
            // Escapes &, <, >, quotes and apostrophes in the value, so the text of the data can't
            // break the markup, and a null value becomes an empty element. The element name is
            // written as it is given.
            return "<" + sName + ">" + SecurityElement.Escape(sValue ?? "") + "</" + sName + ">";
        }
    }
}
