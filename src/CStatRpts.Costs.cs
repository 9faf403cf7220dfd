/*
 * Builds report XML strings from database queries. Each method loads a named SQL script and
 * replaces @-placeholders with literal text. It then splits the script into sub-queries on
 * separator characters, runs them into DataSets and writes the rows into an XmlDocument. The root
 * holds the report name, time stamp and language, followed by one element per result row. The
 * marketing report first stamps status dates on headers and then turns per-status connection
 * counts into columns, while the costs report walks two order-sorted side results with
 * forward-only cursors to build per-department costs and profit figures.
 */
using System;
using System.Data;
using System.Linq;

using System.Xml;

using EZMisc;
using EZResMgr;
using EZdb;
using EZBrain;
using EZCommon;
using EZInvoice;

namespace MidaLia

{
    public static partial class CStatRpts
    {
        #region Marketing

        /// <summary>
        /// Advertiser report: runs the "Marketing" script's third '~' segment, which is split on
        /// '^' into a setup statement, a status-date query and a ';'-separated pair of advertiser
        /// queries; the returned XML adds a status list and one iStatus_&lt;id&gt; count column per
        /// status.
        /// </summary>
        public static string xmlRptMarketingAdvertisers(CInfoToken Token, CMdb mdb, bool bHeadOffice, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            // Remarks are removed before splitting, and segment index 2 must hold at least three
            // '^' parts, or the array indexing below throws IndexOutOfRangeException.
            string sSQL = mdb.SQLQuery("Marketing");
            sSQL = mdb.RemoveRemarks(sSQL);
            string[] sSQLs = sSQL.Split(Convert.ToChar("~"));
            sSQL = sSQLs[2];
            string[] sSQLs2 = sSQL.Split('^');

            sSQL = sSQLs2[0];
            // The first '^' part runs as-is, with no placeholder substitution, before any query
            // below is read.
            mdb.ExecuteSQL(sSQL);

            sSQL = sSQLs2[1];
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            // Dates go into the SQL as literal yyyy-MM-dd text, so the placeholders are plain
            // string replacements, not command parameters.
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));

			DataSet ds = mdb.ds(sSQL);
			DataRow row;

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                row = ds.Tables[0].Rows[i];
                // Copies each row's dtStatus day onto the MarketingHeader row matched by iItemId
                // and iLineId = iHeaderLineId; if several rows hit the same header, the last one
                // wins, and a DBNull dtStatus makes Convert.ToDateTime throw.
                sSQL = "update MarketingHeader set dtTmpMarketingLinesStatus = '" + Convert.ToDateTime(row["dtStatus"]).ToString("yyyy-MM-dd") + "' WHERE iItemId = " + row["iItemId"].ToString() + " and iLineId = " + row["iHeaderLineId"].ToString();
                mdb.ExecuteSQL(sSQL);
            }

			// This part runs only after all the header updates above, so any read it makes of
			// dtTmpMarketingLinesStatus sees the new values.
			sSQL = sSQLs2[2];
	        
			sSQL = sSQL.Replace("@bHeadOffice", "0");
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
			sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));

			// Index 0 is the base advertiser query and index 1 is the per-advertiser connection
			// count query.
			string[] sSQLQueries = sSQL.Split(';');

			sSQL = sSQLQueries[0];

			// Each status found here becomes one extra iStatus_<iStatusId> column in the base
			// result.
			string sSQL1 = "select iStatusId, sDesc from tblStatus where iItemId = @iItemId and sTblName = 'MarketingHeader'";
			sSQL1 = sSQL1.Replace("@iItemId", iItemId.ToString());
			DataSet ds1 = mdb.ds(sSQL1);
			sSQL1 = sSQL;
			string sSQL2 = "";

			// For statuses 3 and 5 this builds ", 0 as iStatus_3, 0 as iStatus_5"; with no
			// statuses the text stays empty and the query runs unchanged.
			for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
			{
				sSQL2 = sSQL2 + ", 0 as iStatus_" + ds1.Tables[0].Rows[i]["iStatusId"].ToString();
			}

			// String.Replace is case-sensitive and hits every "FROM", so the zero columns are
			// inserted before each uppercase FROM in the query, e.g. "select iAdvertiserId FROM X"
			// gains both columns before FROM.
			sSQL1 = sSQL1.Replace("FROM", sSQL2 + " FROM");
			ds = mdb.ds(sSQL1);

			DataSet rs1 = mdb.ds(sSQLQueries[1]);

            int iAdvertiserId = 0;
            int iConnections = 0;
            short iStatusId = 0;

            // Moves each count into the matching advertiser row; a count whose advertiser is not
            // in the base result is dropped.
            for (int i = 0; i < rs1.Tables[0].Rows.Count; i++)
            {
                row = rs1.Tables[0].Rows[i];
                iAdvertiserId = Convert.ToInt32(row["iAdvertiserId"]);
                iConnections = Convert.ToInt32(row["iConnections"]);
                iStatusId = Convert.ToInt16(row["iMarketingStatus"]);

                bool bFound = false;

                // The scan stops at the first row with the same iAdvertiserId, so only one row per
                // advertiser ever receives counts.
                for (int j = 0; bFound == false && j < ds.Tables[0].Rows.Count; j++)
                {
                    if (iAdvertiserId == Convert.ToInt32(ds.Tables[0].Rows[j]["iAdvertiserId"]))
                    {
                        bFound = true;
						// The target column exists only for statuses loaded from tblStatus; any
						// other iMarketingStatus makes the DataRow indexer throw
						// ArgumentException, and a repeated advertiser/status pair overwrites the
						// earlier count.
						ds.Tables[0].Rows[j]["iStatus_" + iStatusId.ToString()] = iConnections;
                    }
                }
            }

            XmlDocument xdoc = new XmlDocument();
            XmlDeclaration declare = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
			XmlElement node = null; XmlText text; XmlElement node2 = null;

			XmlElement node_root = xdoc.CreateElement("root");
			// DocumentElement is still null here, so InsertBefore appends the declaration, and the
			// root added next follows it.
			xdoc.InsertBefore(declare, xdoc.DocumentElement);
            xdoc.AppendChild(node_root);

            node2 = xdoc.CreateElement("sRptName");
            text = xdoc.CreateTextNode(sRptName);
            node2.AppendChild(text);
            node_root.AppendChild(node2);

            node2 = xdoc.CreateElement("dtNow");
            text = xdoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            node2.AppendChild(text);
            node_root.AppendChild(node2);

            node2 = xdoc.CreateElement("iLang");
            text = xdoc.CreateTextNode(Convert.ToInt32(Token.eLang).ToString());
            node2.AppendChild(text);
            node_root.AppendChild(node2);

            // Equals the number of iStatus_ columns each Table row carries.
            node2 = xdoc.CreateElement("iStatusCount");
            text = xdoc.CreateTextNode(ds1.Tables[0].Rows.Count.ToString());
            node2.AppendChild(text);
            node_root.AppendChild(node2);

            // Lists status id and description pairs in the same order the iStatus_ columns were
            // added.
            node = xdoc.CreateElement("tblStatus");
            node_root.AppendChild(node);

            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                node2 = xdoc.CreateElement("Status");
                node.AppendChild(node2);

                XmlElement node3 = xdoc.CreateElement("iStatusId");
                text = xdoc.CreateTextNode(ds1.Tables[0].Rows[i]["iStatusId"].ToString());
                node3.AppendChild(text);
                node2.AppendChild(node3);
                
                node3 = xdoc.CreateElement("sDesc");
                text = xdoc.CreateTextNode(ds1.Tables[0].Rows[i]["sDesc"].ToString());
                node3.AppendChild(text);
                node2.AppendChild(node3);
            }

            node2 = xdoc.CreateElement("iCountStatus");
            text = xdoc.CreateTextNode(ds1.Tables[0].Rows.Count.ToString());
            node2.AppendChild(text);
            node_root.AppendChild(node2);

            // Each result row becomes a Table element with one child per column, named after the
            // column; a column name that is not a valid XML name makes CreateElement throw
            // XmlException.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                node = xdoc.CreateElement("Table");
                node_root.AppendChild(node);

                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    node2 = xdoc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                    // DBNull values render as empty text through ToString.
                    text = xdoc.CreateTextNode(ds.Tables[0].Rows[i][j].ToString());
                    node2.AppendChild(text);
                    node.AppendChild(node2);
                }
            }
            return xdoc.OuterXml;
        }

        #endregion

        #region Simple

        /// <summary>
        /// Generic report: loads the named script, fills its placeholders, splits it on '~' and
        /// runs only the segment at iQueryIndex; an index outside the segments throws
        /// IndexOutOfRangeException, and only the first result table is written out.
        /// </summary>
        public static string xmlRptSimple_BySQlNameAndIndex(CInfoToken Token, CMdb mdb, bool bHeadOffice, short iItemId, string sRptName, string sSQLQueryName, int iQueryIndex, DateTime dtStart, DateTime dtEnd)
        {
            string sSQL = mdb.SQLQuery(sSQLQueryName);
            // Placeholders are replaced before the split, so every segment receives the same
            // values whichever one is chosen.
            sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			sSQL = sSQL.Replace("@iRealParentItemId", Token.iRealParentItemId.ToString());
			sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));

            string[] sSQLQueries = sSQL.Split(Convert.ToChar("~"));            
            sSQL = sSQLQueries[iQueryIndex];
			
			DataSet ds = mdb.ds(sSQL);

            XmlDocument xdoc = new XmlDocument();
            XmlDeclaration declare = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement node = null; XmlText nodeText; XmlElement node2 = null;

            XmlElement node_root = xdoc.CreateElement("root");
            xdoc.InsertBefore(declare, xdoc.DocumentElement);
            xdoc.AppendChild(node_root);

            node2 = xdoc.CreateElement("sRptName");
            nodeText = xdoc.CreateTextNode(sRptName);
            node2.AppendChild(nodeText);
            node_root.AppendChild(node2);

            node2 = xdoc.CreateElement("dtNow");
            nodeText = xdoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            node2.AppendChild(nodeText);
            node_root.AppendChild(node2);

            node2 = xdoc.CreateElement("iLang");
            nodeText = xdoc.CreateTextNode(Convert.ToInt32(Token.eLang).ToString());
            node2.AppendChild(nodeText);
            node_root.AppendChild(node2);


			// Same row-to-XML layout as the marketing report: one Table element per row, one child
			// element per column.
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
                node = xdoc.CreateElement("Table");
				node_root.AppendChild(node);

				for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
				{
                    node2 = xdoc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
					nodeText = xdoc.CreateTextNode(ds.Tables[0].Rows[i][j].ToString());
                    node2.AppendChild(nodeText);
                    node.AppendChild(node2);
				}
			}
			return xdoc.OuterXml;
		}

        #endregion 

        #region RptCosts

        /// <summary>
        /// Costs report: for each order row of the main query, writes one DeptCost per department,
        /// built from general extras and meal counts, and then the income, expenses and profit
        /// figures derived from them.
        /// </summary>
        public static string xmlRptCosts(CInfoToken _Token, bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, bool bByRoomId, short iSalesSegment)
		{
			// Runs before any RptCosts query executes.
			EZResMgr.CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, RptIncomeDetailed_ByWhat_e.eDepartments);

			bool bRptsWithNoVat = false;
			// bool.ToString yields "True", so only that exact text sets the flag; any exception
			// from GetParam leaves it false.
			try { bRptsWithNoVat = (mdb.GetParam("bRptsWithNoVat") == true.ToString()); } catch { }

			string sSQL = mdb.SQLQuery("RptCosts");
			sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
			// The query receives the last day to include, one day before dtEnd.
			sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
			sSQL = sSQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
			// Commas become dots so a culture with a decimal comma still yields a SQL numeric
			// literal, e.g. "3,75" becomes "3.75"; rates are read from indexes 1 and 2 of the
			// array.
			sSQL = sSQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
			sSQL = sSQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");

            // Removing both markers uncomments the block between them; with iSalesSegment of 0 or
            // less the block stays commented and @iSalesSegment is left in place.
            if (iSalesSegment > 0)
            {
                sSQL = sSQL.Replace("/*SalesSegment", "");
                sSQL = sSQL.Replace("SalesSegment*/", "");
                sSQL = sSQL.Replace("@iSalesSegment", iSalesSegment.ToString());
            }

			// Segment 0 gives order rows, 1 general extras costs, 2 meal counts per order and 3
			// meal unit costs; the cursor merge below needs segments 0 to 2 sorted ascending by
			// iOrderId.
			string[] sSQLQueries = sSQL.Split(Convert.ToChar("~"));
			sSQL = sSQLQueries[0];

			DataSet ds = mdb.ds(sSQL);
			DataSet dsReport = new DataSet();

			// Department list: fixed ids 0, 1, 5 and 7 with translated names, then the item's
			// ExtrasDepartments; its row order sets the order of the Dept elements and of each
			// order's DeptCost elements, which line up by position.
			DataTable dt2 = dsReport.Tables.Add();
			dt2.Columns.Add("iDeptId", typeof(int));
			dt2.Columns.Add("sDesc", typeof(string));

			dt2.Rows.Add(new object[] { 0, mdb.Translate("General", _Token.eLang) });
			dt2.Rows.Add(new object[] { 1, mdb.Translate("Meals", _Token.eLang) });
			dt2.Rows.Add(new object[] { 5, mdb.Translate("spa", _Token.eLang) });
			dt2.Rows.Add(new object[] { 7, mdb.Translate("restaurant", _Token.eLang) });


			sSQL = "select iDeptId, sDesc from ExtrasDepartments where iItemId = @iItemId";
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			DataSet rs = mdb.ds(sSQL);

            for (int i = 0; i < rs.Tables[0].Rows.Count; i++)
            {
                dt2.Rows.Add(new object[] { Convert.ToInt32(rs.Tables[0].Rows[i][0]), rs.Tables[0].Rows[i][1].ToString() });
            }
			
			sSQL = sSQLQueries[1];
			DataSet dsExtrasGeneral = mdb.ds(sSQL);
			int iCurExtraGeneralIndex = 0;

			sSQL = sSQLQueries[2];
			DataSet dsMealsOnOrderItems = mdb.ds(sSQL);
			int iCurMealIndex = 0;

			decimal cMealCostBreakfast = 0;
			decimal cMealCostLunch = 0;
			decimal cMealCostDinner = 0;

			// Meal unit costs by iExtraType: 1 breakfast, 2 lunch, 3 dinner; other types are
			// ignored, a repeated type keeps the last row, and a missing type costs 0.
			rs = mdb.ds(sSQLQueries[3]);
			
			for (int i = 0; i < rs.Tables[0].Rows.Count; i++)
			{
				int iMealType = Convert.ToInt32(rs.Tables[0].Rows[i]["iExtraType"]);
				decimal cMealCost = Convert.ToDecimal(rs.Tables[0].Rows[i]["cCost"]);

				switch(iMealType)
				{
					case 1:
		                cMealCostBreakfast = cMealCost;
						break;
					case 2:
		                cMealCostLunch = cMealCost;
						break;
					case 3:
		                cMealCostDinner = cMealCost;
						break;
					default:
						break;
				}
			}
            XmlDocument xdoc = new XmlDocument();
            XmlDeclaration declare = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement node = null; XmlText nodeText; XmlElement node2 = null;

            // Unlike the other reports, the root element here is named NewDataSet.
            XmlNode node_root = xdoc.CreateElement("NewDataSet");
            xdoc.InsertBefore(declare, xdoc.DocumentElement);
            xdoc.AppendChild(node_root);

            node = xdoc.CreateElement("sRptName");
            nodeText = xdoc.CreateTextNode(sRptName);
            node.AppendChild(nodeText);
            node_root.AppendChild(node);

            node = xdoc.CreateElement("dtNow");
            nodeText = xdoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            node.AppendChild(nodeText);
            node_root.AppendChild(node);

            node = xdoc.CreateElement("iLang");
            nodeText = xdoc.CreateTextNode(Convert.ToInt32(_Token.eLang).ToString());
            node.AppendChild(nodeText);
            node_root.AppendChild(node);

            for (int i = 0; i < dsReport.Tables[0].Rows.Count; i++)
            {
                node2 = xdoc.CreateElement("Dept");
                node_root.AppendChild(node2);

                node = xdoc.CreateElement("iDeptId");
                nodeText = xdoc.CreateTextNode(dsReport.Tables[0].Rows[i]["iDeptId"].ToString());
                node.AppendChild(nodeText);
                node2.AppendChild(node);

                node = xdoc.CreateElement("sDesc");
                nodeText = xdoc.CreateTextNode(dsReport.Tables[0].Rows[i]["sDesc"].ToString());
                node.AppendChild(nodeText);
                node2.AppendChild(node);
            }

			// These totals are declared once but reassigned for every order row, so no value
			// carries over between orders.
			decimal cDeptCost = 0;

			decimal cTotalIncome = 0;
			decimal cTotalIncome_NoVat = 0;
			decimal cNetIncome = 0;
			decimal cProfitPercent = 0;
			decimal cLinaProfit = 0;

			DataRow rExtra = null;
			DataRow r = null;

			// Primes the extras cursor with its first row, or leaves it null when empty; the index
			// always points at the next unread row.
			if (dsExtrasGeneral.Tables[0].Rows.Count > 0)
			{
				rExtra = dsExtrasGeneral.Tables[0].Rows[iCurExtraGeneralIndex]; iCurExtraGeneralIndex++;
			}

			// Same priming for the meals cursor.
			if (dsMealsOnOrderItems.Tables[0].Rows.Count > 0)
			{
				r = dsMealsOnOrderItems.Tables[0].Rows[iCurMealIndex]; iCurMealIndex++;
			}

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                decimal cLina_CouponsOnly = 0;
                decimal cLina_NoCoupons = 0;
                decimal cExtras_CouponsOnly = 0;
                decimal cExtras_NoCoupons = 0;
                decimal cAgent = 0;
                decimal cTmpGrossProfit = 0;
                decimal cTmpPropertyOwnerPercent = 0;
                decimal cExpenses = 0;

                decimal cLina_CouponsOnly_NoVat = 0;
                decimal cLina_NoCoupons_NoVat = 0;
                decimal cExtras_CouponsOnly_NoVat = 0;
                decimal cExtras_NoCoupons_NoVat = 0;
                decimal cAgent_NoVat = 0;
                decimal cTmpGrossProfit_NoVat = 0;
                int iTmpOverNights = 0;

                string sTmpClientName = "";
                int iTmpOrderId = 0;

                node = xdoc.CreateElement("Table");
                node_root.AppendChild(node);

                sTmpClientName = ds.Tables[0].Rows[i]["sClientName"].ToString();
                iTmpOrderId = Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                iTmpOverNights = Convert.ToInt32(ds.Tables[0].Rows[i]["iOverNights"]);
                cLina_NoCoupons = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_NoCoupons"]);
                cLina_NoCoupons_NoVat = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_NoCoupons_NoVat"]);
                cExtras_NoCoupons = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_NoCoupons"]);
                cExtras_NoCoupons_NoVat = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_NoCoupons_NoVat"]);
                cLina_CouponsOnly = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_CouponsOnly"]);
                cLina_CouponsOnly_NoVat = Convert.ToDecimal(ds.Tables[0].Rows[i]["cLina_CouponsOnly_NoVat"]);
                cExtras_CouponsOnly = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_CouponsOnly"]);
                cExtras_CouponsOnly_NoVat = Convert.ToDecimal(ds.Tables[0].Rows[i]["cExtras_CouponsOnly_NoVat"]);

                cAgent = Convert.ToDecimal(ds.Tables[0].Rows[i]["cAgent"]);
                cAgent_NoVat = Convert.ToDecimal(ds.Tables[0].Rows[i]["cAgent_NoVat"]);
                cTmpPropertyOwnerPercent = Convert.ToDecimal(ds.Tables[0].Rows[i]["cPropertyOwnerPercent"]);

                try
                {
                    cTotalIncome = cLina_NoCoupons + cExtras_NoCoupons + cLina_CouponsOnly + cExtras_CouponsOnly - cAgent;
                }
                catch { cTotalIncome = 0; }

                try
                {
                    cTotalIncome_NoVat = cLina_NoCoupons_NoVat + cExtras_NoCoupons_NoVat + cLina_CouponsOnly_NoVat + cExtras_CouponsOnly_NoVat - cAgent_NoVat;
                }
                catch { cTotalIncome_NoVat = 0; }

                for (int j = 0; j < dt2.Rows.Count; j++)
                {
                    cDeptCost = 0;
                    XmlElement nodeDept = xdoc.CreateElement("DeptCost");
                    node.AppendChild(nodeDept);

                    // Skips extras rows for lower order ids, which belong to no order in the main
                    // result; after the first department of an order this loop does nothing.
                    while (rExtra != null && Convert.ToInt32(rExtra["iOrderId"]) < Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]))
                    {
                        if (dsExtrasGeneral.Tables[0].Rows.Count > iCurExtraGeneralIndex)
                        {
                            rExtra = dsExtrasGeneral.Tables[0].Rows[iCurExtraGeneralIndex]; iCurExtraGeneralIndex++;
                        }
                        else
                        {
                            rExtra = null;
                        }
                    }

                    // At most one extras row is taken per department, and only when its iExtraType
                    // equals that department id, so an order's extras must come one per type in
                    // dt2 order; any row left over is skipped when the next order advances the
                    // cursor.
                    if (rExtra != null && Convert.ToInt32(rExtra["iOrderId"]) == Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]) && Convert.ToInt32(rExtra["iExtraType"]) == Convert.ToInt32(dt2.Rows[j]["iDeptId"]))
                    {
                        // sum extra type

                        try { cDeptCost = Convert.ToDecimal(rExtra["cCost"]); } catch { }

                        if (dsExtrasGeneral.Tables[0].Rows.Count > iCurExtraGeneralIndex)
                        {
                            rExtra = dsExtrasGeneral.Tables[0].Rows[iCurExtraGeneralIndex]; iCurExtraGeneralIndex++;
                        }
                        else
                        {
                            rExtra = null;
                        }
                    }

                    // For department 1, meal costs are added on top of any type-1 extras cost
                    // already taken above.
                    if (Convert.ToInt32(dt2.Rows[j]["iDeptId"]) == 1 /* meals */ )
                    {
                        while (r != null && Convert.ToInt32(r["iOrderId"]) < Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]))
                        {
                            if (dsMealsOnOrderItems.Tables[0].Rows.Count > iCurMealIndex)
                            {
                                r = dsMealsOnOrderItems.Tables[0].Rows[iCurMealIndex]; iCurMealIndex++;
                            }
                            else
                            {
                                r = null;
                            }
                        }

                        // Example: breakfast cost 20 with iBreakFast 4 gives 80, and lunch 30 with
                        // iLunch 2 adds 60, so the cost is 140; only one meal row is used per
                        // order, and a second row for the same order is skipped later.
                        if (r != null && Convert.ToInt32(r["iOrderId"]) == Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]))
                        {
                            // sum meal type
                            cDeptCost += cMealCostBreakfast * Convert.ToInt32(r["iBreakFast"]);
                            cDeptCost += cMealCostLunch * Convert.ToInt32(r["iLunch"]);
                            cDeptCost += cMealCostDinner * Convert.ToInt32(r["iDinner"]);

                            if (dsMealsOnOrderItems.Tables[0].Rows.Count > iCurMealIndex)
                            {
                                r = dsMealsOnOrderItems.Tables[0].Rows[iCurMealIndex]; iCurMealIndex++;
                            }
                            else
                            {
                                r = null;
                            }
                        }
                    }

                    // cExpenses collects every department cost for this order and is written as
                    // the order's cCost total.
                    cExpenses += cDeptCost;

                    // print detail
                    node2 = xdoc.CreateElement("cCost");
                    // Decimal ToString uses the current culture, so the decimal separator in the
                    // XML follows the running culture.
                    nodeText = xdoc.CreateTextNode(cDeptCost.ToString());
                    node2.AppendChild(nodeText);
                    nodeDept.AppendChild(node2);
                }

                // print order totals
                cNetIncome = (cTotalIncome_NoVat - cExpenses);

                try
                {
                    // With cPropertyOwnerPercent 25 and net 800 this gives 200, which is written
                    // as cPropertyOwner.
                    cTmpGrossProfit = (cTmpPropertyOwnerPercent * cNetIncome) / 100;
                }
                catch { cTmpGrossProfit = 0; }

                cTmpGrossProfit_NoVat = 0;
                // The remainder after the owner share: 800 - 200 = 600, written as cGrossProfit.
                cTmpGrossProfit_NoVat = cNetIncome - cTmpGrossProfit;

                try
                {
                    // A fraction, not a percentage: 600 / 1000 = 0.6; a zero total throws
                    // DivideByZeroException and gives 0.
                    cProfitPercent = cTmpGrossProfit_NoVat / cTotalIncome_NoVat;
                }
                catch { cProfitPercent = 0; }

                try
                {
                    // Profit per night, e.g. 600 / 3 = 200; zero nights throws
                    // DivideByZeroException and gives 0.
                    cLinaProfit = cTmpGrossProfit_NoVat / iTmpOverNights;
                }
                catch { cLinaProfit = 0; }

                // The order totals are written after the DeptCost elements inside the same Table
                // element.
                node2 = xdoc.CreateElement("iItemId");
                nodeText = xdoc.CreateTextNode(iItemId.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("iOrderId");
                nodeText = xdoc.CreateTextNode(iTmpOrderId.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("iOverNights");
                nodeText = xdoc.CreateTextNode(iTmpOverNights.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("sClientName");
                nodeText = xdoc.CreateTextNode(sTmpClientName.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cTotalIncome");
                nodeText = xdoc.CreateTextNode(cTotalIncome.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cTotalIncome_NoVat");
                nodeText = xdoc.CreateTextNode(cTotalIncome_NoVat.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cNetIncome");
                nodeText = xdoc.CreateTextNode(cNetIncome.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cPropertyOwner");
                nodeText = xdoc.CreateTextNode(cTmpGrossProfit.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cGrossProfit");
                nodeText = xdoc.CreateTextNode(cTmpGrossProfit_NoVat.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cProfitPercent");
                nodeText = xdoc.CreateTextNode(cProfitPercent.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cLinaProfit");
                nodeText = xdoc.CreateTextNode(cLinaProfit.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

                node2 = xdoc.CreateElement("cCost");
                nodeText = xdoc.CreateTextNode(cExpenses.ToString());
                node2.AppendChild(nodeText);
                node.AppendChild(node2);

            }
            return xdoc.OuterXml;
        }

		#endregion

		#region RptWorkersScheduler

		/// <summary>
		/// Forwards every argument to the overload that takes one more parameter, passing 0 for it.
		/// </summary>
		public static string xmlRptWorkersScheduler(bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, bool bGroupByWorker)
		{
			return xmlRptWorkersScheduler(bHeadOffice, mdb, iItemId, sRptName, dtStart, dtEnd, eLang, bGroupByWorker, 0);
		}


		#endregion
    }
}
