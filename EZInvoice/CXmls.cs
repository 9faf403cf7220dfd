/*
 * Turns a deposit DataSet into the Deposit sheet's XML, with the report name and the detail flag
 * placed first inside the root element.
 */
using System.Data;
using EZdb;

namespace EZInvoice
{
    public static class CXmls
    {
        /// <summary>A deposit's lines (CLocalMdb.dsDeposit) as the Deposit sheet's XML (NewDataSet/Table, with sRptName; bDetailed: each line).</summary>
        public static string xmlDepositLines(short iInvoiceItemId, CMdb _mdb, DataSet dsDeposit, bool bDetailed, string sRptName)
        {
            if (dsDeposit == null) dsDeposit = new DataSet();
            dsDeposit.DataSetName = "NewDataSet";
            string sHead = "<NewDataSet><sRptName>" + System.Security.SecurityElement.Escape(sRptName ?? "") + "</sRptName><bDetailed>" + (bDetailed ? 1 : 0) + "</bDetailed>";
            string sXml = dsDeposit.GetXml();
            // A DataSet with no rows serialises as a self-closing root, which has no opening tag
            // to replace, so in that case the header is closed by hand.
            return sXml == "<NewDataSet />" ? sHead + "</NewDataSet>" : sXml.Replace("<NewDataSet>", sHead);
        }
    }
}
