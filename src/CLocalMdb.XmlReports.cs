/*
 * Builds report data for a reporting layer from locally stored sales, services and inventory data.
 * Four methods return an XML string rooted at NewDataSet: header elements first, then Dept groups
 * holding Table rows. A fifth method returns a raw DataSet. The SQL-driven methods take a named
 * query bundle from _mdb.SQLQuery, replace @-placeholders by plain text substitution, and pick one
 * '~'-separated segment by index. The order and inventory reports use business objects
 * (statistics, invoices, the department tree) instead. Three XML methods log exceptions and return
 * an empty string; the rooming and inventory methods let exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using EZBrain;
using EZCommon;
using EZdb;
using EZdb.MyClassess;
using EZMisc;

namespace MidaLia
{
    public static partial class CLocalMdb
    {
        /// <summary>
        /// Produces a services summary grouped by department (iExtraType). Two adjacent rows with
        /// the same iExtraId are merged into one Table by summing cAdds, iQty and cCost. Each Dept
        /// ends with an iItemsInDept count of its Table elements. For example, rows (extra 5, cAdds
        /// 10) and (extra 5, cAdds 2.5) give one Table with cAdds 12.5. Only the row directly after
        /// is merged, so a third consecutive row with the same id starts its own Table.
        /// </summary>
        public static String xmlRptServices(CInfoToken _Token, CMdb _mdb, Boolean bHeadOffice, Int16 iItemId, String sRpt, String sRptName, DateTime dtStart, DateTime dtEnd)
        {
            String sSQL;
            String sXml = "";
            DataSet ds;
            int iColNum;
            // Holds the department of the Dept element being filled; -1 means none has been opened
            // yet.
            int iDeptId = -1;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement xmlRecordElement;
                XmlElement xmlDeptRecordElement = null;
                XmlElement xmlRowElement;
                XmlText xmlText;


                XmlElement xmlDataSet = xmlDoc.CreateElement("NewDataSet");
                // The document has no element yet, so DocumentElement is null and the declaration
                // is simply placed first; the root is appended after it.
                xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(xmlDataSet);

                xmlRecordElement = xmlDoc.CreateElement("sRptName");
                xmlText = xmlDoc.CreateTextNode(sRptName);
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("iLang");
                xmlText = xmlDoc.CreateTextNode((Convert.ToInt32(_Token.eLang)).ToString());
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                // bDrillDown is 0 here, while the order and Acent reports emit 1.
                xmlRecordElement = xmlDoc.CreateElement("bDrillDown");
                xmlText = xmlDoc.CreateTextNode("0");
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("dtStart");
                // Short date strings follow the current culture, unlike the yyyy-MM-dd form used
                // inside the SQL below.
                xmlText = xmlDoc.CreateTextNode(dtStart.ToShortDateString());
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("dtEnd");
                xmlText = xmlDoc.CreateTextNode(dtEnd.ToShortDateString());
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                // Placeholders are replaced across the whole bundle before the split, so every
                // segment is substituted. The currency placeholders are replaced afterwards, in
                // the chosen segment only.
                sSQL = _mdb.SQLQuery("Statistics");
                sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                // Takes the fifth '~'-separated segment. A bundle with fewer segments throws
                // IndexOutOfRangeException, which the catch below turns into an empty result.
                sSQL = sSQL.Split(Convert.ToChar("~"))[4];
                sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                // Reads positions 1 and 2 of aExchangeRates through Array.GetValue. A shorter
                // array throws and ends in the catch.
                sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString());
                sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString());
                ds = _mdb.ds(sSQL);

                DataRow dr; DataRow drnext;
                int iRow = 0;
                bool bSameIdsExists = false;
                Decimal dTempDecimal;
                int iCountItemsInDept = 0;
                // A while loop is used instead of foreach because a merged pair advances the index
                // by two.
                while (iRow < ds.Tables[0].Rows.Count)
                {
                    dr = ds.Tables[0].Rows[iRow];
                    // The last row has no successor, so drnext stays null and no merge can happen
                    // on it.
                    if (iRow < ds.Tables[0].Rows.Count - 1)
                        drnext = ds.Tables[0].Rows[iRow + 1];
                    else
                        drnext = null;
                    bSameIdsExists = false;
                    if (drnext != null)
                        bSameIdsExists = (Convert.ToInt32(dr["iExtraId"]) == Convert.ToInt32(drnext["iExtraId"]));
                    // The counter is bumped before the department check. That is why a department
                    // that is being closed reports iCountItemsInDept - 1: the current row belongs
                    // to the next department.
                    iCountItemsInDept++;

                    // Rows must arrive ordered by iExtraType. A department id that reappears after
                    // a different one opens a second Dept element with the same iDeptId.
                    if (Convert.ToInt32(dr["iExtraType"]) != iDeptId)
                    {
                        // Skipped for the first row, when no Dept exists yet to receive a count.
                        if (iDeptId > -1)
                        {
                            xmlRecordElement = xmlDoc.CreateElement("iItemsInDept");
                            // Trace: department A has Tables at rows 0 and 1, and department B
                            // starts at row 2. The counter reads 1 after row 0 (reset), 2 after
                            // row 1 and 3 at row 2. A therefore receives 2, and the counter is
                            // reset to 1 for B.
                            xmlText = xmlDoc.CreateTextNode((iCountItemsInDept - 1).ToString());
                            xmlRecordElement.AppendChild(xmlText);
                            xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        }
                        // Restarts at 1 so the row that opened this department is already counted.
                        iCountItemsInDept = 1;
                        iDeptId = Convert.ToInt32(dr["iExtraType"]);
                        xmlDeptRecordElement = xmlDoc.CreateElement("Dept");
                        xmlDataSet.AppendChild(xmlDeptRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("iDeptId");
                        xmlText = xmlDoc.CreateTextNode(iDeptId.ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("sDeptDesc");
                        xmlText = xmlDoc.CreateTextNode(dr["sDeptDesc"].ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                    }
                    xmlRowElement = xmlDoc.CreateElement("Table");
                    xmlDeptRecordElement.AppendChild(xmlRowElement);

                    xmlRecordElement = xmlDoc.CreateElement("sAdds");
                    xmlText = xmlDoc.CreateTextNode(dr["sAdds"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    // The sum uses drnext only when bSameIdsExists. Descriptions and ids below
                    // come from the first row of the pair alone.
                    dTempDecimal = Convert.ToDecimal(dr["cAdds"]);
                    if (bSameIdsExists)
                        dTempDecimal += Convert.ToDecimal(drnext["cAdds"]);
                    xmlRecordElement = xmlDoc.CreateElement("cAdds");
                    xmlText = xmlDoc.CreateTextNode(dTempDecimal.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("fcAdds");
                    // "N2" gives two decimals with group separators in the current culture, e.g.
                    // 1234.5 becomes "1,234.50" under en-US. The plain cAdds value keeps the
                    // unformatted decimal.
                    xmlText = xmlDoc.CreateTextNode(dTempDecimal.ToString("N2"));
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    iColNum = Convert.ToInt32(dr["iQty"]);
                    if (bSameIdsExists)
                        iColNum += Convert.ToInt32(drnext["iQty"]);
                    xmlRecordElement = xmlDoc.CreateElement("iQty");
                    xmlText = xmlDoc.CreateTextNode(iColNum.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    dTempDecimal = Convert.ToDecimal(dr["cCost"]);
                    if (bSameIdsExists)
                        dTempDecimal += Convert.ToDecimal(drnext["cCost"]);
                    xmlRecordElement = xmlDoc.CreateElement("cCost");
                    xmlText = xmlDoc.CreateTextNode(dTempDecimal.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("fcCost");
                    xmlText = xmlDoc.CreateTextNode(dTempDecimal.ToString("N2"));
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iItemId");
                    xmlText = xmlDoc.CreateTextNode(dr["iItemId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("iExtraId");
                    xmlText = xmlDoc.CreateTextNode(dr["iExtraId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("iSubDeptId");
                    xmlText = xmlDoc.CreateTextNode(dr["iSubDeptId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    // Skips the second row of a merged pair so it is not written again as its own
                    // Table.
                    if (bSameIdsExists)
                        iRow += 2;
                    else
                        iRow += 1;
                }
                // Closes the last department with the full counter, since no later row was
                // pre-counted. The element stays null only when the query returned no rows.
                if (xmlDeptRecordElement != null)
                {
                    xmlRecordElement = xmlDoc.CreateElement("iItemsInDept");
                    xmlText = xmlDoc.CreateTextNode(iCountItemsInDept.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlDeptRecordElement.AppendChild(xmlRecordElement);
                }

                // OuterXml includes the XML declaration added above.
                sXml = xmlDoc.OuterXml;
            }
            catch (Exception err)
            {
                // On any failure the caller gets the initial empty string, not a partial document.
                CLogger.LogErr( "xmlRptServices", err);
            }
            return sXml;
        }
        
        #region services+cashier

        /// <summary>
        /// Builds the drill-down for one extra (iExtraId). All rows go into a single Dept element
        /// with no iDeptId or sDeptDesc. Order rows come first, taken from CStat2 statistics and
        /// marked Orders1_CashRegister2 = 1. Cash-register invoice lines follow, marked 2.
        /// Description and cost come from the extra's definition, so every row shows the same sAdds
        /// and cCost.
        /// </summary>
        public static String xmlRptExtraOrders(CInfoToken _Token, CMdb _mdb, Int16 iExtraId, Boolean bHeadOffice, Int16 iItemId, String sRpt, String sRptName, DateTime dtStart, DateTime dtEnd)
        {
            string sXml = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement xmlRecordElement; 
                XmlElement xmlDeptRecordElement = null;
                XmlElement xmlRowElement;
                XmlText xmlText;

                XmlElement xmlDataSet = xmlDoc.CreateElement("NewDataSet");
                xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(xmlDataSet);

                xmlRecordElement = xmlDoc.CreateElement("sRptName");
                xmlText = xmlDoc.CreateTextNode(sRptName);
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("iLang");
                xmlText = xmlDoc.CreateTextNode((Convert.ToInt32(_Token.eLang)).ToString());
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("bDrillDown");
                xmlText = xmlDoc.CreateTextNode("1");
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                #region orders

                // dsIncomeDetails has to run before the loop below, because lstDataAsIs is read
                // from the same stat2 instance afterwards. The item and branch ids come from the
                // token, not from the iItemId parameter.
                CStat2 stat2 = new CStat2(new CDBInterface(_mdb), _Token.eLang);
                // The report type groups income by item and extra. The final iExtraId argument
                // limits the statistics to the requested extra.
                cStat2_ReportType_e rt = cStat2_ReportType_e.N09_byItemExtra;
                bool bDataMonthly = true;
                bool bFromRepositoryOnly = false;
                bool bFillBranch = false;
                bool bFillOrderDynamics = false;
                int iMinutes = 0;
                stat2.dsIncomeDetails( eFillSource_t.Repositories, _Token.iItemId, _Token.iItemBranchId, sRptName, dtStart, dtEnd, rt, bFromRepositoryOnly, bDataMonthly, bFillBranch, bFillOrderDynamics, iMinutes, iExtraId);
                #endregion

                bool bNoVat = false;
                // Invoice revenue lines are requested with coupons-only inclusion and VAT kept
                // (bNoVat false). The VAT part is handled per row further down.
                DataView dvInvoiceLines = EZInvoice.CData.dsRptRevenueByInv(_Token, _mdb, _Token.bHeadOffice, _Token.Item.iInvoiceItemId, sRptName, dtStart, dtEnd, eIncludeCouponsAndMimushim_t.TakeKupotOnly, bNoVat, _Token.iItemId, iExtraId).Tables[0].DefaultView;
                // Keeps only cash-register lines whose iRefType is above 1; the view filters its
                // rows without copying the table.
                dvInvoiceLines.RowFilter = "iRefType > 1 and bCashReg=1";

                int i = dvInvoiceLines.Count;
                
                // The cash repository entry for the token's item is cast to CItemCashRepo. A
                // different type throws InvalidCastException, which ends in the catch. A missing
                // extra is replaced by a freshly constructed CExtra so the later sDesc and cCost
                // reads have an object.
                CExtra extra = ((CItemCashRepo)_Token.CashRipo[_Token.iItemId]).ExtrasList.GetExtraBy_iExtraId(iExtraId);
                if (extra == null)
                    extra = new CExtra(new CDBInterface(_mdb));

                // Opened once, before both loops, so order rows and invoice rows share one group.
                xmlDeptRecordElement = xmlDoc.CreateElement("Dept");
                xmlDataSet.AppendChild(xmlDeptRecordElement);
                foreach(EZBrain.CStatLine sl in stat2.lstDataAsIs)
                {
                    xmlRowElement = xmlDoc.CreateElement("Table");
                    xmlDeptRecordElement.AppendChild(xmlRowElement);

                    // Row-source marker: 1 for statistic order lines, 2 for the invoice lines
                    // written in the second loop.
                    xmlRecordElement = xmlDoc.CreateElement("Orders1_CashRegister2");
                    xmlText = xmlDoc.CreateTextNode((1).ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("sAdds");
                    xmlText = xmlDoc.CreateTextNode(extra.sDesc );
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("cAdds");
                    xmlText = xmlDoc.CreateTextNode(sl.cExtras.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iQty");
                    xmlText = xmlDoc.CreateTextNode(sl.iQty.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("cCost");
                    // Cost is the extra's unit cost and does not depend on the order line.
                    xmlText = xmlDoc.CreateTextNode(extra.cCost.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iExtraId");
                    xmlText = xmlDoc.CreateTextNode(iExtraId.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iOrderId");
                    xmlText = xmlDoc.CreateTextNode(sl.iOrderId.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("iItemId");
                    xmlText = xmlDoc.CreateTextNode(sl.iItemId.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("iLineType");
                    // Order rows always carry line type 0; invoice rows carry their iInvoiceType
                    // instead.
                    xmlText = xmlDoc.CreateTextNode("0");
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                }
                // The parameter counts as set only when its text equals Boolean.TrueString
                // ("True") exactly. The string comparison is ordinal and case-sensitive, so "true"
                // reads as false.
                Boolean bRptsWithNoVat = _mdb.GetParam(iItemId, "bRptsWithNoVat") == Boolean.TrueString ? true : false;
                foreach (DataRowView dataRow in dvInvoiceLines)
                {
                    xmlRowElement = xmlDoc.CreateElement("Table");
                    xmlDeptRecordElement.AppendChild(xmlRowElement);

                    xmlRecordElement = xmlDoc.CreateElement("Orders1_CashRegister2");
                    xmlText = xmlDoc.CreateTextNode((2).ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("sAdds");
                    xmlText = xmlDoc.CreateTextNode(extra.sDesc);
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    Decimal cHayav = Convert.ToDecimal(dataRow["cSumHayav"]);
                    Decimal cPatur = Convert.ToDecimal(dataRow["cSumPatur"]);
                    Decimal cVat = Convert.ToDecimal(dataRow["cSumVat"]);
                    // Example: cSumHayav 100, cSumPatur 20 and cSumVat 17 give 137 normally, or
                    // 120 when bRptsWithNoVat is set.
                    Decimal cAmount2Show = (bRptsWithNoVat ? 0 : cVat) + cHayav + cPatur;
                    xmlRecordElement = xmlDoc.CreateElement("cAdds");
                    xmlText = xmlDoc.CreateTextNode(cAmount2Show.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iQty");
                    xmlText = xmlDoc.CreateTextNode(Convert.ToInt32(dataRow["iQty"]).ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("cCost");
                    xmlText = xmlDoc.CreateTextNode(extra.cCost.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iExtraId");
                    xmlText = xmlDoc.CreateTextNode(iExtraId.ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iOrderId");
                    // The invoice internal key fills the iOrderId column, so both row kinds share
                    // one field layout.
                    xmlText = xmlDoc.CreateTextNode(dataRow["iInvoiceInternalKey"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iItemId");
                    xmlText = xmlDoc.CreateTextNode(dataRow["iItemId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iLineType");
                    xmlText = xmlDoc.CreateTextNode(dataRow["iInvoiceType"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                }
                sXml = xmlDoc.OuterXml;
            }
            catch (Exception err)
            {
                // Logged under the same label as the services report; the caller still receives an
                // empty string.
                CLogger.LogErr("xmlRptServices", err);
            }
            return sXml;
        }

        #endregion

        /// <summary>
        /// Lists Acent rows from segment 24 of the Misc query bundle, grouped into Dept elements by
        /// iExtraType. Values are copied as the database's string forms without merging, formatting
        /// or per-department counts. Every row gets line type 0.
        /// </summary>
        public static String xmlRptAcent(CInfoToken _Token, CMdb _mdb, Boolean bHeadOffice, Int16 iItemId, String sRpt, String sRptName, DateTime dtStart, DateTime dtEnd)
        {
            String sSQL;
            String sXml = "";
            Int32 iDeptId = -1;
            try
            {
                // Set for the duration of this report and cleared in the finally block, so the
                // flag is reset whether or not the query or XML building fails.
                _mdb.bKeepConnOpen = true;

                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement xmlDeptRecordElement = null;
                XmlElement xmlRowElement;
                XmlElement xmlRecordElement;
                XmlText xmlText;


                XmlElement xmlDataSet = xmlDoc.CreateElement("NewDataSet");
                xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(xmlDataSet);

                xmlRecordElement = xmlDoc.CreateElement("sRptName");
                xmlText = xmlDoc.CreateTextNode(sRptName);
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("iLang");
                xmlText = xmlDoc.CreateTextNode((Convert.ToInt32(_Token.eLang)).ToString());
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);

                xmlRecordElement = xmlDoc.CreateElement("bDrillDown");
                xmlText = xmlDoc.CreateTextNode("1");
                xmlRecordElement.AppendChild(xmlText);
                xmlDataSet.AppendChild(xmlRecordElement);


                sSQL = _mdb.SQLQuery("Misc");
                sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                // Placeholders were substituted across the whole bundle before segment 24 is
                // selected.
                sSQL = sSQL.Split(Convert.ToChar("~"))[24];//24=Acent
                DataSet ds = _mdb.ds(sSQL);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A new Dept opens whenever iExtraType changes from the previous row, so the
                    // query's ordering decides the grouping. Unlike the services report, no
                    // iItemsInDept is written.
                    if (Convert.ToInt32(dr["iExtraType"]) != iDeptId)
                    {
                        iDeptId = Convert.ToInt32(dr["iExtraType"]);
                        
                        xmlDeptRecordElement = xmlDoc.CreateElement("Dept");
                        xmlDataSet.AppendChild(xmlDeptRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("iDeptId");
                        xmlText = xmlDoc.CreateTextNode(iDeptId.ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("sDeptDesc");
                        xmlText = xmlDoc.CreateTextNode(dr["sDeptDesc"].ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                    }
                    xmlRowElement = xmlDoc.CreateElement("Table");
                    // The first row always opens a Dept here, because no real iExtraType is
                    // compared equal to the -1 start value unless the data itself holds -1.
                    xmlDeptRecordElement.AppendChild(xmlRowElement);

                    xmlRecordElement = xmlDoc.CreateElement("sAdds");
                    xmlText = xmlDoc.CreateTextNode(dr["sAdds"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("cAdds");
                    xmlText = xmlDoc.CreateTextNode(dr["cAdds"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);

                    xmlRecordElement = xmlDoc.CreateElement("iQty");
                    xmlText = xmlDoc.CreateTextNode(dr["iQty"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);                    

                    xmlRecordElement = xmlDoc.CreateElement("cCost");
                    xmlText = xmlDoc.CreateTextNode(dr["cCost"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);                    

                    xmlRecordElement = xmlDoc.CreateElement("iExtraId");
                    xmlText = xmlDoc.CreateTextNode(dr["iExtraId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);                    

                    xmlRecordElement = xmlDoc.CreateElement("iOrderId");
                    xmlText = xmlDoc.CreateTextNode(dr["iOrderId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);                    

                    xmlRecordElement = xmlDoc.CreateElement("iItemId");
                    xmlText = xmlDoc.CreateTextNode(dr["iItemId"].ToString());
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);
                    xmlRecordElement = xmlDoc.CreateElement("iLineType");
                    xmlText = xmlDoc.CreateTextNode("0");
                    xmlRecordElement.AppendChild(xmlText);
                    xmlRowElement.AppendChild(xmlRecordElement);                    
                }

                sXml = xmlDoc.OuterXml;
            }
            catch (Exception err)
            {
                CLogger.LogErr("xmlRptServices", err);
            }
            finally
            {
                // Runs after both the success path and the catch, just before the result is
                // returned.
                _mdb.bKeepConnOpen = false;
            }
            return sXml;
        }

        /// <summary>
        /// Returns the rooming list query result directly, without XML. Optional blocks of SQL are
        /// switched on by removing their comment markers. No exception handling is done here, so
        /// query failures propagate to the caller.
        /// </summary>
        public static DataSet dsRptRoomingList(CInfoToken _Token, CMdb _mdb, Boolean bHeadOffice, Int16 iItemId, String sRpt, String sRptName, DateTime dtStart, DateTime dtEnd)
        {
            string sSQL = _mdb.SQLQuery("Misc");
            sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));//The results will yield customers that will stay overnight, And not end up the day before they were supposed to.
            // @dtNow is the machine's local current date, so the same range can give different
            // rows on different days.
            sSQL = sSQL.Replace("@dtNow", DateTime.Now.ToString("yyyy-MM-dd"));
            // Segment 26 of the Misc bundle. Substitution happened on the whole bundle before the
            // split.
            sSQL = sSQL.Split(Convert.ToChar("~"))[26];

            // Example: dtStart on the 10th and dtEnd on the 11th gives dtEnd.AddDays(-1) equal to
            // dtStart, so the one-night section is enabled. The comparison includes the time of
            // day, so both values must share the same time part.
            if (dtStart == dtEnd.AddDays(-1))
            {
                sSQL = sSQL.Replace("/*OneNightOnly", "");
                sSQL = sSQL.Replace("OneNightOnly*/", "");
            }
            // The match is exact and case-sensitive. Any other sRpt leaves the police-report
            // section commented out.
            if (sRpt == "PoliceRpt")
            {
                sSQL = sSQL.Replace("/*PoliceRpt", "");
                sSQL = sSQL.Replace("PoliceRpt*/", "");
            }


            DataSet ds = _mdb.ds(sSQL);
            return ds;
        }
        /// <summary>
        /// Builds a stock inventory report by walking the department tree. Only extras flagged
        /// bInventory are attached. For each department the method emits a Dept element with the
        /// extras attached directly to it, their price, stock value and quantity, and subtotals;
        /// grand totals follow at the end. Exceptions are not caught here and propagate to the
        /// caller.
        /// </summary>
        public static String XmlRptInventory(CInfoToken _Token, CMdb _mdb, Int16 iItemId, String sRpt, String sRptName)
        {
            DataTable dt = new DataTable();
            BCDBInterface dbi = new CDBInterface(_mdb);
            dt.Columns.Add("iDeptId", typeof(Int32));
            dt.Columns.Add("sDeptDesc", typeof(String));
            dt.Columns.Add("iSubDeptId", typeof(Int32));
            dt.Columns.Add("sSubDeptDesc", typeof(String));
            dt.Columns.Add("iExtraId", typeof(Int32));
            dt.Columns.Add("sExtraDesc", typeof(String));
            dt.Columns.Add("sBarCode", typeof(String));
            dt.Columns.Add("cPrice", typeof(Decimal));
            dt.Columns.Add("cAmount", typeof(Decimal));
            dt.Columns.Add("iQty", typeof(Int16));
            DataRow dr = dt.NewRow();

            CDeptsRelations dpr = null;
            // dpr supplies department names through GetDeptName when the Dept elements are
            // written.
            if (dpr == null)
                dpr = new CDeptsRelations(dbi, _Token.iParentItemId, _Token.eLang);

            CDeptsList dpl = new CDeptsList(_Token);
            dpl.LoadFromDB(_Token.iItemId, _Token.iParentItemId, _mdb, _Token.eLang); 

            CDeptsExtrasTree dptree = null;
            if (dptree == null)
            {
                // InitDepts builds the department structure before any extras are added.
                dptree = new CDeptsExtrasTree(_Token, _mdb);
                dptree.InitDepts();
            }
            dptree.ClearExtras(); //to read new from cashrepo

            // The extras come from the cash repository of the iItemId parameter, while the tree
            // and the department names were built from token ids. Refresh is called before
            // iterating, so stock reflects the repository's current data.
            CExtrasList xl = ((CItemCashRepo)_Token.CashRipo[iItemId]).ExtrasList;
            xl.Refresh();
            foreach (CExtra x in xl.lstExtras)
            {
                // Extras without bInventory are left out of the tree, so they never appear in the
                // report or its totals.
                if (x.bInventory)
                {
                    dptree.Add(x);
                }
            }
            CDeptsExtrasTree_Node node = dptree.GetTreeBranch(-1); //start branch0, must have the extras attached

            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement xmlRecordElement;
            XmlElement xmlDeptRecordElement = null;
            XmlElement xmlRowElement;
            XmlText xmlText;

            XmlElement xmlDataSet = xmlDoc.CreateElement("NewDataSet");
            xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(xmlDataSet);

            xmlRecordElement = xmlDoc.CreateElement("sRptName");
            xmlText = xmlDoc.CreateTextNode(sRptName);
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);

            // This header carries bHeadOffice and a print timestamp instead of the date range and
            // bDrillDown used by the other reports.
            xmlRecordElement = xmlDoc.CreateElement("bHeadOffice");
            xmlText = xmlDoc.CreateTextNode(_Token.bHeadOffice ? "1":"0");
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);

            xmlRecordElement = xmlDoc.CreateElement("iLang");
            // Uses _Token.iLang directly, whereas the other reports convert _Token.eLang.
            xmlText = xmlDoc.CreateTextNode((_Token.iLang).ToString());
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);

            xmlRecordElement = xmlDoc.CreateElement("dtPrint");
            // Time comes first, then date, both in the current culture's short formats.
            xmlText = xmlDoc.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);

            // Fixed to true, so bHidePrice is always emitted as "1".
            bool bHidePrice = true;
            xmlRecordElement = xmlDoc.CreateElement("bHidePrice");
            xmlText = xmlDoc.CreateTextNode(bHidePrice ? "1" : "0");
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);


            Int16 iTotalQty = 0;
            Int16 iTotalSubDeptQty = 0;
            decimal cTotalAmount = 0;
            decimal cTotalSubDeptAmount = 0;
            // Walk_Through_Tree_GetNextNode returns the next node of the tree walk; the loop ends
            // when it returns null.
            while (node != null)
            {                
                // Skips nodes with iDeptId -1, such as the starting branch, so no Dept is written
                // for them.
                if (node.iDeptId > -1)
                {
                    // A department whose items sit only in descendant nodes still gets a Dept
                    // element. It then has no Table rows, bHasDirectExtras is 0, and its subtotals
                    // are blank and 0.
                    if (dptree.HasItemsOnBranch(node) || node.lstExtras.Count > 0)
                    {
                        xmlDeptRecordElement = xmlDoc.CreateElement("Dept");
                        xmlDataSet.AppendChild(xmlDeptRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("iDeptId");
                        xmlText = xmlDoc.CreateTextNode(node.iDeptId.ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("sDeptDesc");
                        xmlText = xmlDoc.CreateTextNode(dpr.GetDeptName(node.iDeptId));
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("bHasDirectExtras");
                        xmlText = xmlDoc.CreateTextNode(node.lstExtras.Count() > 0 ? "1":"0");
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);

                        // Subtotals cover only the extras attached directly to this node, not to
                        // its descendants.
                        iTotalSubDeptQty = 0;
                        cTotalSubDeptAmount = 0;
                        for (int i = 0; i < node.lstExtras.Count(); i++)
                        {
                            CExtra ex = node.lstExtras[i];
                            xmlRowElement = xmlDoc.CreateElement("Table");
                            xmlDeptRecordElement.AppendChild(xmlRowElement);

                            xmlRecordElement = xmlDoc.CreateElement("iExtraId");
                            xmlText = xmlDoc.CreateTextNode(ex.iExtraId.ToString());
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            xmlRecordElement = xmlDoc.CreateElement("sExtraDesc");
                            xmlText = xmlDoc.CreateTextNode(ex.sDesc);
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            xmlRecordElement = xmlDoc.CreateElement("sBarCode");
                            xmlText = xmlDoc.CreateTextNode(ex.sBarcode);
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            xmlRecordElement = xmlDoc.CreateElement("cPrice");
                            xmlText = xmlDoc.CreateTextNode((ex.cCost).ToString());
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            xmlRecordElement = xmlDoc.CreateElement("cAmount");
                            // Stock value per extra is cCost * iStock, e.g. 12.5 × 4 = 50.
                            xmlText = xmlDoc.CreateTextNode(Convert.ToDecimal(ex.cCost * ex.iStock).ToString());
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            xmlRecordElement = xmlDoc.CreateElement("iQty");
                            // A stock of zero is shown as an empty cell rather than "0".
                            xmlText = xmlDoc.CreateTextNode(ex.iStock.ToString() == "0" ? "" : ex.iStock.ToString());
                            xmlRecordElement.AppendChild(xmlText);
                            xmlRowElement.AppendChild(xmlRecordElement);

                            // Convert.ToInt16 throws OverflowException for stock outside
                            // -32768..32767. With no catch in this method, that exception reaches
                            // the caller.
                            iTotalQty += Convert.ToInt16(ex.iStock);
                            cTotalAmount += Convert.ToDecimal(ex.cCost * ex.iStock);
                            iTotalSubDeptQty += Convert.ToInt16(ex.iStock);
                            cTotalSubDeptAmount += Convert.ToDecimal(ex.cCost * ex.iStock);
                        }

                        xmlRecordElement = xmlDoc.CreateElement("iTotalSubDeptQty");
                        // The quantity is blank unless the subtotal is positive; the amount is
                        // always written, even when it is 0.
                        xmlText = xmlDoc.CreateTextNode(iTotalSubDeptQty > 0 ? iTotalSubDeptQty.ToString() : "");
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                        xmlRecordElement = xmlDoc.CreateElement("cTotalSubDeptAmount");
                        xmlText = xmlDoc.CreateTextNode(cTotalSubDeptAmount.ToString());
                        xmlRecordElement.AppendChild(xmlText);
                        xmlDeptRecordElement.AppendChild(xmlRecordElement);
                    }
                }
                node = dptree.Walk_Through_Tree_GetNextNode(node);
            }


            // Grand totals are appended to the root after all Dept elements and sum the direct
            // extras of every emitted department.
            xmlRecordElement = xmlDoc.CreateElement("iTotalQty");
            xmlText = xmlDoc.CreateTextNode(iTotalQty > 0 ? iTotalQty.ToString() : "");
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);
            xmlRecordElement = xmlDoc.CreateElement("cTotalAmount");
            xmlText = xmlDoc.CreateTextNode(cTotalAmount.ToString());
            xmlRecordElement.AppendChild(xmlText);
            xmlDataSet.AppendChild(xmlRecordElement);

            return xmlDoc.OuterXml;
        }
    }

}
