/*
 * Builds XML strings that feed the occupancy report and the detailed income reports.
 * xmlOccupancyRptGroupBy first loads the report lines, either sub-items or sub-item/room pairs. It
 * then runs one stored query per month for twelve month windows, adds the results into per-line
 * and total arrays, and writes the XML by string concatenation. The xmlIncome_Detailed overloads
 * pass default arguments down to the full version. That version fills temporary income data
 * through CData.Fill_tmpIncomeDetailed, picks and edits a SQL variant from the stored
 * "Income_Detailed" text, can add paid amounts and per-department sums, and builds the XML with
 * XmlDocument. The ByDtStart and GroupByOrder variants return DataSet.GetXml output with header
 * elements spliced in after the root tag.
 */
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MidaLia
{
    public static partial class CStatRpts
    {


        /// <summary>
        /// Only eBySubItemId is tested by name; any other eGroupBy value takes the
        /// sub-item-plus-room path everywhere below. The output is a NewDataSet document with a
        /// Months table, one SubItem element per report line and a Total element, each carrying
        /// twelve monthly Table entries.
        /// </summary>
        public static string xmlOccupancyRptGroupBy(bool bHeadOffice, CMdb mdb, short iItemId, eGroupBy_t eGroupBy, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
        {
            string sSql;
            StringBuilder sbXml = new StringBuilder();

            DataSet ds;
            int iSubItemId, iLineIndex, i;
            int iRoomsQty = 0;
            int iOcuupation = 0;
            short iRoomId;
            ArrayList arlAllSubItems;
            ArrayList arlLineIds;	// In case of group by room, contains SubItem Id and Room Id (semicolon separated)

            SI_MonthValues structSI_MonthValues;

            // Slot 0 of these totals is the month window that starts at dtStart, not January; the
            // slots stay aligned with the per-line arrays filled below.
            Array aTotoal_iOcuupation = Array.CreateInstance(typeof(int), 12);
            Array aTotoal_iOverNights = Array.CreateInstance(typeof(int), 12);
            Array aTotoal_iOOO = Array.CreateInstance(typeof(int), 12);

            arlAllSubItems = new ArrayList();
            arlLineIds = new ArrayList();

            // ~~~~~~  Query list of sub-item ids 
            if (eGroupBy == eGroupBy_t.eBySubItemId)
            {
                // A dorm sub-item counts as one room whatever its iQty. For head office no where
                // clause is added, so sub-items of every item are listed, including those with
                // iQty 0.
                sSql = "select iSubItemId, sName, case when bDorm=1 then 1 else iQty end as iQty from SubItems";
                if (!bHeadOffice)
                    sSql += " where iQty > 0 and iItemId = " + iItemId.ToString();
                sSql += " order by iSort, iSubItemId";
            }
            else
            {
                // The first UNION part gives one line per sub-item with room id 0 and iSort -1, so
                // these lines sort before all room rows. The second part, a left join on the
                // named-rooms table, gives one line per named room, or a room-0 line for a
                // sub-item with no named rooms.
                sSql = "select iSubItemId, 0 as iRoomId, sName, '' as sRoomName, case when bDorm=1 then 1 else iQty end as iQty, -1 as iSort from SubItems";
                if (!bHeadOffice)
                    sSql += " where iQty > 0 and iItemId = " + iItemId.ToString();
                sSql += " UNION ";
                sSql += "select SI.iSubItemId, case when tbl.iRoomId is null then 0 else tbl.iRoomId end as iRoomId, SI.sName, case when tbl.sRoomName is null then '' else tbl.sRoomName end as sRoomName, case when tbl.iRoomId is null then case when SI.bDorm=1 then 1 else SI.iQty end else 1 end as iQty, case when tbl.iSort is null then 0 else tbl.iSort end as iSort from SubItems as SI left join tblSIRoomsNames as tbl on SI.iSubItemId = tbl.iSubItemId";
                if (!bHeadOffice)
                    sSql += " where SI.iQty > 0 and SI.iItemId = " + iItemId.ToString();
                // The sort order fixed here becomes the order of lines in the XML, because
                // arlAllSubItems is emitted in list order.
                sSql += " order by iSort, iSubItemId";
            }
            ds = mdb.ds(sSql);

            for (i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                structSI_MonthValues = new SI_MonthValues();
                iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                structSI_MonthValues.iSubItemId = iSubItemId;
                structSI_MonthValues.sName = ds.Tables[0].Rows[i]["sName"].ToString();

                if (eGroupBy == eGroupBy_t.eBySubItemId)
                {
                    // The key is stored as a boxed int. The IndexOf lookup later passes an int,
                    // and ArrayList compares with Equals, so both sides must stay Int32 for a
                    // match.
                    arlLineIds.Add(iSubItemId);
                    structSI_MonthValues.iRoomId = 0;
                    structSI_MonthValues.sRoomName = "";
                    structSI_MonthValues.iQty = Convert.ToInt16(ds.Tables[0].Rows[i]["iQty"]);
                }
                else
                {
                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                    // The key joins the two ids with a semicolon; sub-item 12 with room 3 gives
                    // "12;3". The monthly lookup rebuilds exactly this text.
                    arlLineIds.Add(iSubItemId.ToString() + ";" + iRoomId.ToString());
                    structSI_MonthValues.iRoomId = iRoomId;
                    structSI_MonthValues.sRoomName = ds.Tables[0].Rows[i]["sRoomName"].ToString();
                    // In room mode every line counts as one room and the query's iQty column is
                    // not used, so iRoomsQty counts every line, including the room-0 lines from
                    // the first UNION part.
                    structSI_MonthValues.iQty = 1;
                }
                iRoomsQty += structSI_MonthValues.iQty;
                // The new arrays start at zero, so a month with no result row for this line prints
                // 0.
                structSI_MonthValues.aMonthValues_Lina = Array.CreateInstance(typeof(decimal), 12);
                structSI_MonthValues.aMonthValues_Adds = Array.CreateInstance(typeof(decimal), 12);
                structSI_MonthValues.aiOOO = Array.CreateInstance(typeof(short), 12);
                structSI_MonthValues.aiOverNights = Array.CreateInstance(typeof(int), 12);

                arlAllSubItems.Add(structSI_MonthValues);
            }

            // ~~~~~~  Query monthly occupancy and income for each sub-item id
            sSql = mdb.SQLQuery("Statistics2");
            sSql = mdb.RemoveRemarks(sSql);
            // The placeholders are substituted as plain text before the split, so they may appear
            // in any '~' section; only the section at index 1 is kept.
            sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSql = sSql.Replace("@iItemId", iItemId.ToString());
            sSql = sSql.Replace("@iLang", Convert.ToInt32(eLang).ToString());
            sSql = sSql.Split('~')[1];

            // Group By Room Id
            if (eGroupBy == eGroupBy_t.eBySubItemId)
            {
                // ------ By pure sub-item id
                sSql = sSql.Replace("SELECT", "SELECT R.iSubItemId, ");
                sSql += " GROUP BY R.iSubItemId";
            }
            else
            {
                // ------ By sub-item id + room id
                sSql = sSql.Replace("SELECT", "SELECT R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end as iRoomId, ");
                // The null-to-0 mapping in both the select list and GROUP BY makes result keys
                // match the room-0 lines built above.
                sSql += " GROUP BY R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end";
            }

            // Twelve windows are always queried, whatever dtEnd is. Each window starts at dtStart
            // plus (iMonth-1) months and ends one day before the next window starts. For example,
            // a dtStart on the 15th gives windows that run from the 15th to the 14th of the
            // following month.
            for (int iMonth = 1; iMonth <= 12; iMonth++)
            {
                string sSqlMonth = sSql.Replace("@FirstDayOfMonth", dtStart.AddMonths(iMonth - 1).ToString("yyyy-MM-dd"));
                sSqlMonth = sSqlMonth.Replace("@LastDayOfMonth", dtStart.AddMonths(iMonth - 1 + 1).AddDays(-1).ToString("yyyy-MM-dd"));
                ds = mdb.ds(sSqlMonth);

                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (eGroupBy == eGroupBy_t.eBySubItemId)
                    {
                        // ------ By pure sub-item id
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                        // The lookup returns -1 for a sub-item that is not in the line list.
                        iLineIndex = arlLineIds.IndexOf(iSubItemId);
                    }
                    else
                    {
                        // ------ By sub-item id + room id
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[i]["iSubItemId"]);
                        iRoomId = Convert.ToInt16(ds.Tables[0].Rows[i]["iRoomId"]);
                        iLineIndex = arlLineIds.IndexOf(iSubItemId.ToString() + ";" + iRoomId.ToString());
                        // A room id with no line of its own, for example one without a named-room
                        // row, is booked to its sub-item's room-0 line.
                        if (iLineIndex == -1)
                            iLineIndex = arlLineIds.IndexOf(iSubItemId.ToString() + ";" + "0");
                    }

                    // Total occupation
                    iOcuupation = Convert.ToInt32(ds.Tables[0].Rows[i]["iOcuupation"]);
                    // Array.GetValue returns object, hence the Convert before adding; every total
                    // accumulates over all result rows of the month.
                    aTotoal_iOcuupation.SetValue(Convert.ToInt32(aTotoal_iOcuupation.GetValue(iMonth - 1)) + iOcuupation, iMonth - 1);
                    // Updates go through the Array fields, which are references shared with the
                    // stored entry, so nothing needs to be written back to arlAllSubItems.
                    structSI_MonthValues = (SI_MonthValues)arlAllSubItems[iLineIndex];
                    structSI_MonthValues.aMonthValues_Lina.SetValue(Convert.ToDecimal(iOcuupation), iMonth - 1);

                    // Total lina gadola
                    iOcuupation = Convert.ToInt32(ds.Tables[0].Rows[i]["iOverNights"]);
                    structSI_MonthValues.aiOverNights.SetValue(iOcuupation, iMonth - 1);
                    aTotoal_iOverNights.SetValue(Convert.ToInt32(aTotoal_iOverNights.GetValue(iMonth - 1)) + iOcuupation, iMonth - 1);

                    // Total OOO
                    iOcuupation = Convert.ToInt16(ds.Tables[0].Rows[i]["iOOO"]);
                    structSI_MonthValues.aiOOO.SetValue(Convert.ToInt16(iOcuupation), iMonth - 1);
                    aTotoal_iOOO.SetValue(Convert.ToInt32(aTotoal_iOOO.GetValue(iMonth - 1)) + iOcuupation, iMonth - 1);
                }
            }

            sbXml.Append("<NewDataSet>");
            // This flag tells the shared report layout that the data is occupancy (1) rather than
            // income.
            sbXml.Append("<bIncome_0_Occupancy_1>1</bIncome_0_Occupancy_1>");

            // The name goes through CStr.ParseXmlCompitible because this XML is assembled from raw
            // strings.
            sbXml.Append("<sRptName>" + CStr.ParseXmlCompitible(sRptName) + "</sRptName>");
            sbXml.Append("<iRoomsQty>" + iRoomsQty.ToString() + "</iRoomsQty>");

            // Months pseudo-table
            Array aMonthDays = Array.CreateInstance(typeof(int), 12);
            // dtEnd is treated as exclusive. When it falls on the first day of a month,
            // AddDays(-1) moves the upper bound back to the previous month. The filter compares
            // month numbers only.
            sSql = "select iMonth, sDesc, iDays from Months where iLang = " + Convert.ToInt32(eLang).ToString() +
                " and iMonth >= " + dtStart.Month.ToString() +
                " and iMonth <= " + dtEnd.AddDays(-1).Month.ToString() +
                " order by iMonth";
            ds = mdb.ds(sSql);
            sbXml.Append("<Months>");
            for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
            {
                sbXml.Append("<Month>");
                sbXml.Append("<iMonth>" + ds.Tables[0].Rows[k]["iMonth"].ToString() + "</iMonth>");
                sbXml.Append("<sMonth>" + ds.Tables[0].Rows[k]["sDesc"].ToString() + "</sMonth>");
                sbXml.Append("</Month>");
                // Days are stored by row position k, not by month number, so slot 0 holds the
                // first returned month. Slots with no returned month stay 0.
                aMonthDays.SetValue(Convert.ToInt32(ds.Tables[0].Rows[k]["iDays"]), k);
            }
            sbXml.Append("</Months>");

            // Sub items pseudo-table
            sbXml.Append("<Occupancy>");
            for (int k = 0; k < arlAllSubItems.Count; k++)
            {
                structSI_MonthValues = (SI_MonthValues)arlAllSubItems[k];
                sbXml.Append("<SubItem>");
                sbXml.Append("<iSubItemId>" + structSI_MonthValues.iSubItemId.ToString() + "</iSubItemId>");
                // In room mode the name becomes "sub-item - room", or just the sub-item name when
                // the room name is empty (room-0 lines).
                if (eGroupBy == eGroupBy_t.eBySubItemId)
                    sbXml.Append("<sSubItemName>" + CStr.ParseXmlCompitible(structSI_MonthValues.sName) + "</sSubItemName>");
                else
                    sbXml.Append("<sSubItemName>" + CStr.ParseXmlCompitible(structSI_MonthValues.sName + (structSI_MonthValues.sRoomName.Length > 0 ? " - " : "") + structSI_MonthValues.sRoomName) + "</sSubItemName>");
                sbXml.Append("<iRoomsQty>" + structSI_MonthValues.iQty.ToString() + "</iRoomsQty>");
                for (int j = 0; j < 12; j++)
                {
                    sbXml.Append("<Table>");
                    // The emitted iMonth is the window number 1 to 12 counted from dtStart, not
                    // the calendar month.
                    sbXml.Append("<iMonth>" + (j + 1).ToString() + "</iMonth>");
                    sbXml.Append("<iOccupation>" + (structSI_MonthValues.aMonthValues_Lina.GetValue(j)).ToString() + "</iOccupation>");
                    sbXml.Append("<iOverNights>" + (structSI_MonthValues.aiOverNights.GetValue(j)).ToString() + "</iOverNights>");
                    sbXml.Append("<iMonthDays>" + (aMonthDays.GetValue(j)).ToString() + "</iMonthDays>");
                    sbXml.Append("<iOOO>" + structSI_MonthValues.aiOOO.GetValue(j).ToString() + "</iOOO>");
                    sbXml.Append("</Table>");
                }
                sbXml.Append("</SubItem>");
            }

            // Total sub-item
            sbXml.Append("<Total>");
            sbXml.Append("<iRoomsQty>" + iRoomsQty.ToString() + "</iRoomsQty>");
            for (int j = 0; j < 12; j++)
            {
                sbXml.Append("<Table>");
                sbXml.Append("<iMonth>" + (j + 1).ToString() + "</iMonth>");
                sbXml.Append("<iOccupation>" + (aTotoal_iOcuupation.GetValue(j)).ToString() + "</iOccupation>");
                sbXml.Append("<iOverNights>" + (aTotoal_iOverNights.GetValue(j)).ToString() + "</iOverNights>");
                sbXml.Append("<iMonthDays>" + (aMonthDays.GetValue(j)).ToString() + "</iMonthDays>");
                sbXml.Append("<iOOO>" + (aTotoal_iOOO.GetValue(j)).ToString() + "</iOOO>");
                sbXml.Append("</Table>");
            }
            sbXml.Append("</Total>");
            sbXml.Append("</Occupancy>");
            sbXml.Append("</NewDataSet>");

            return sbXml.ToString();
        }


		// =================================================================
		public static string xmlIncome_Detailed(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
		{
			// Group-by 0 means no grouping.
			return xmlIncome_Detailed(_Token, bHeadOffice, mdb, iItemId, sRptName, dtStart, dtEnd, eLang, 0);
		}
		// =================================================================
		public static string xmlIncome_Detailed(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
			, short iGroupBy_0None_1ByRoomId_2SalesSegment)
		{
			// A sales segment of 0 leaves the segment filter commented out, because the full
			// version applies it only when the value is greater than 0.
			return xmlIncome_Detailed(_Token, bHeadOffice, mdb, iItemId, sRptName, dtStart, dtEnd, eLang, iGroupBy_0None_1ByRoomId_2SalesSegment, 0);
		}
		// =================================================================
		public static string xmlIncome_Detailed(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
			, short iGroupBy_0None_1ByRoomId_2SalesSegment_3Order, short iSalesSegment)
		{
			// Department sums and paid amounts are both off unless the caller asks for them.
			bool bWithGroupByDepts = false;
			bool bWithPaid = false;
			return xmlIncome_Detailed(_Token, bHeadOffice, mdb, iItemId, sRptName, dtStart, dtEnd, eLang, iGroupBy_0None_1ByRoomId_2SalesSegment_3Order, iSalesSegment, bWithGroupByDepts, bWithPaid);
		}

		// =================================================================
		public static string xmlIncome_Detailed(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
			, short iGroupBy_0None_1ByRoomId_2SalesSegment_3Order, short iSalesSegment
			, bool bWithGroupByDepts, bool bWithPaid)
		{
			string sSql;
			string[] s;
			DataSet ds1 = null;
			DataSet ds2 = null;
			DataSet ds3 = null;
			// This fills the temporary income data by charge date. It also returns up to three
			// DataSets, ds1 to ds3, which are read later only when bWithGroupByDepts is set, to
			// filter departments and sum their extras.
			CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, RptIncomeDetailed_ByWhat_e.eIncomeDetailed_ByDtCharge, bWithGroupByDepts, ref ds1, ref ds2, ref ds3);
			DataSet ds;

			bool bRptsWithNoVat = false;
			try
			{
				// The parameter must equal bool.ToString() output, "True", to turn on the no-VAT
				// columns. A missing parameter or any exception leaves it off.
				bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();
			}
			catch { }

			sSql = mdb.SQLQuery("Income_Detailed");
			// Section 4 of the '~' split is again split on ';' into variants: 0 for a single item,
			// 1 for head office, 2 for sales segment and 3 for orders. Variants 2 and 3 are chosen
			// without regard to bHeadOffice.
			s = sSql.Split('~');
			sSql = s[4];
			s = sSql.Split(';');
			if (iGroupBy_0None_1ByRoomId_2SalesSegment_3Order == 2)
				sSql = s[2];	// By Sales Segment
			else if (iGroupBy_0None_1ByRoomId_2SalesSegment_3Order == 3)
			{
				sSql = s[3];    // By orders
				if (bWithGroupByDepts)
				{
					// Deleting both comment markers turns the wrapped block into live SQL. The
					// markers must appear in the template exactly as written here for this to
					// work.
					sSql = sSql.Replace("/*bSHowClients", "");
					sSql = sSql.Replace("bSHowClients*/", "");
				}
			}
			else
			{
				if (bHeadOffice)
					sSql = s[1];
				else
					sSql = s[0];

				if (iGroupBy_0None_1ByRoomId_2SalesSegment_3Order == 1)
				{
					// Only group-by 1 uncomments the room-id block in the item and head-office
					// variants.
					sSql = sSql.Replace("/*GroupByRoomId", "");
					sSql = sSql.Replace("GroupByRoomId*/", "");
				}

			}
			if (bRptsWithNoVat)
			{
				// These are plain substring replaces, so the template must hold only the base
				// column names. A name already ending in _NoVat would gain a second suffix.
				sSql = sSql.Replace("T.cLina_NoCoupons", "T.cLina_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cExtras_NoCoupons", "T.cExtras_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cLina_CouponsOnly", "T.cLina_CouponsOnly_NoVat");
				sSql = sSql.Replace("T.cExtras_CouponsOnly", "T.cExtras_CouponsOnly_NoVat");
			}
			// A value of 0 or less leaves both the filter block and the @iSalesSegment placeholder
			// untouched.
			if (iSalesSegment > 0)
			{
				sSql = sSql.Replace("/*SalesSegment", "");
				sSql = sSql.Replace("SalesSegment*/", "");
				sSql = sSql.Replace("@iSalesSegment", iSalesSegment.ToString());
			}
			ds = mdb.ds(sSql);

			// Add paid amounts
			if (bWithPaid && iGroupBy_0None_1ByRoomId_2SalesSegment_3Order == 3)
			{
				bool bUseRecieptsOnly = false;
				// The receipts-only parameter is read for the invoice item linked to iItemId.
				// Unlike bRptsWithNoVat, an exception here is not caught.
				bUseRecieptsOnly = mdb.GetParam(_Token.GetItem(iItemId).iInvoiceItemId, "bRecieptsOnly") == true.ToString();

				sSql = bUseRecieptsOnly ? mdb.SQLQuery("ResLines_Paid") : mdb.SQLQuery("RptOrderInvoices");
				s = sSql.Split('~');
				// Receipts-only mode uses section 11 of "ResLines_Paid"; otherwise section 1 of
				// "RptOrderInvoices" is used.
				string sSqlPaid = bUseRecieptsOnly ? s[11] : s[1];

				decimal cPaidAmount;
				Int16 iCountryCurrency;
				// One paid query runs for each order row, so the number of database calls grows
				// with the number of rows.
				for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
				{
					int iOrderId = Convert.ToInt32(ds.Tables[0].Rows[iRow]["iOrderId"]);

					cPaidAmount = 0;
					sSql = sSqlPaid.Replace("@iItemId", iItemId.ToString());
					sSql = sSql.Replace("@iOrderId", iOrderId.ToString());
					if (!bUseRecieptsOnly)
					{
						// A DBNull scalar makes Convert.ToDecimal throw, and the catch turns that
						// into 0.
						try { cPaidAmount = Convert.ToDecimal(mdb.ExecuteScaler(sSql)); } catch { cPaidAmount = 0; }
					}
					else
					{
						DataSet dsPaid = mdb.ds(sSql);
						try
						{
							// When every payment is in a single currency (min equals max),
							// cAmount_1 is used; otherwise cAmount is used. An empty result throws
							// at Rows[0], and the catch leaves the amount at 0.
							short iMinCurrency = Convert.ToInt16(dsPaid.Tables[0].Rows[0]["iMinCurrency"]);
							short iMaxCurrency = Convert.ToInt16(dsPaid.Tables[0].Rows[0]["iMaxCurrency"]);
							if (iMinCurrency == iMaxCurrency)
								cPaidAmount = Convert.ToDecimal(dsPaid.Tables[0].Rows[0]["cAmount_1"]);
							else
							{
								iCountryCurrency = _Token.iCountryCurrency;
								cPaidAmount = Convert.ToDecimal(dsPaid.Tables[0].Rows[0]["cAmount"]);
							}
						}
						catch { }
					}

					ds.Tables[0].Rows[iRow]["cPaid"] = cPaidAmount;
				}
			}

			XmlDocument doc = new XmlDocument();
			XmlDeclaration rootNode = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			XmlElement bodyNode;
			XmlElement node = doc.CreateElement("NewDataSet");
			XmlElement childNode;
			XmlElement childNode2;
			XmlText text;

			// DocumentElement is still null here, so the declaration is placed as the document's
			// first node. The root is appended after it, which keeps the declaration ahead of
			// NewDataSet.
			doc.InsertBefore(rootNode, doc.DocumentElement);
			doc.AppendChild(node);

			// Report's Name
			childNode = doc.CreateElement("sRptName");
			text = doc.CreateTextNode(sRptName);
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			// Now
			childNode = doc.CreateElement("dtNow");
			text = doc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			// Language
			childNode = doc.CreateElement("iLang");
			text = doc.CreateTextNode(((int)eLang).ToString());
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("dir");
			// Written as 0 for left-to-right and 1 for any other direction.
			text = doc.CreateTextNode(_Token.eLangDir == eDir_t.eLeft ? "0" : "1");
			childNode.AppendChild(text);
			node.AppendChild(childNode);


			childNode = doc.CreateElement("bHeadOffice");
			text = doc.CreateTextNode(bHeadOffice ? "1" : "0");
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("cExchangeRate_1");
			// Exchange rates are read from indices 1 and 2 of the token's array; index 0 is not
			// emitted.
			text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString());
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("cExchangeRate_2");
			text = doc.CreateTextNode(Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString());
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("bWithGroupByDepts");
			text = doc.CreateTextNode(bWithGroupByDepts ? "1" : "0");
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("iGroupBy_0None_1ByRoomId_2SalesSegment_3Order");
			text = doc.CreateTextNode(iGroupBy_0None_1ByRoomId_2SalesSegment_3Order.ToString());
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			childNode = doc.CreateElement("bWithPaid");
			text = doc.CreateTextNode(bWithPaid ? "1" : "0");
			childNode.AppendChild(text);
			node.AppendChild(childNode);

			// Depts pseudo-table
			CDeptsList lstDepts = null;
			ArrayList arlFilteredDepts = null;
			if (bWithGroupByDepts)
			{
				lstDepts = new CDeptsList(_Token);
				lstDepts.LoadFromDB(iItemId, _Token.GetItem(iItemId).iParentItemId, mdb, _Token.eLang);
				arlFilteredDepts = new ArrayList();

				// Filter out child departments
				for (int iIndex = 0; iIndex < lstDepts.lstDepts.Count; iIndex++)
				{
					CDept item = (CDept)lstDepts.lstDepts[iIndex];
					if (item.iParentDeptId == -1 && item.bActive)
						arlFilteredDepts.Add(item);
				}

				// Filter out departments that do not appear in report - have not incomes
				for (int iIndexDepts = arlFilteredDepts.Count; iIndexDepts > 0; iIndexDepts--)
				{
					CDept item = (CDept)arlFilteredDepts[iIndexDepts - 1];
					DataView dv;
					DataSet curDS;
					bool bFound = false;
					for (int iIndex = 0; !bFound && iIndex < 3; iIndex++)
					{
						switch (iIndex)
						{
							case 0: curDS = ds1; break;
							case 1: curDS = ds2; break;
							default: curDS = ds3; break;
						}
						if (curDS != null && curDS.Tables.Count > 0 && curDS.Tables[0].Rows.Count > 0)
						{
							dv = curDS.Tables[0].DefaultView;
							// Department 0 also covers negative ids, and department 1 covers ids 1
							// to 4; every other department matches only its own id. The same three
							// rules are used again for the per-row sums.
							if (item.iDeptId == 0)
								dv.RowFilter = "iDeptId <= 0";
							else if (item.iDeptId == 1)
								dv.RowFilter = "iDeptId >= 1 and iDeptId <= 4";
							else
								dv.RowFilter = "iDeptId = " + item.iDeptId.ToString();
						
							// A department is kept if any of the three DataSets has a matching
							// row; the search stops at the first hit.
							bFound = dv.Count > 0;
						}
					}

					if (!bFound)
						arlFilteredDepts.RemoveAt(iIndexDepts - 1);
				}

				// Add filtered departments to XML
				for (int iIndex = 0; iIndex < arlFilteredDepts.Count; iIndex++)
				{
					// Each kept department becomes a separate Depts element directly under the
					// root, ahead of all Table elements. This gives the column order that the
					// per-row Depts values follow.
					bodyNode = doc.CreateElement("Depts");
					node.AppendChild(bodyNode);
					CDept item = (CDept)arlFilteredDepts[iIndex];
					childNode = doc.CreateElement("iDeptId");
					text = doc.CreateTextNode(item.iDeptId.ToString());
					childNode.AppendChild(text);
					bodyNode.AppendChild(childNode);
					childNode = doc.CreateElement("sDesc");
					text = doc.CreateTextNode(item.sDesc);
					childNode.AppendChild(text);
					bodyNode.AppendChild(childNode);
				}
			}

			if (ds.Tables[0].Rows.Count > 0)
			{
				for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
				{
					bodyNode = doc.CreateElement("Table");
					node.AppendChild(bodyNode);
					childNode = doc.CreateElement("iLineIndex");
					// iLineIndex is the row's zero-based position in the result.
					text = doc.CreateTextNode(iRow.ToString());
					childNode.AppendChild(text);
					bodyNode.AppendChild(childNode);

					for (int iCol = 0; iCol < ds.Tables[0].Columns.Count; iCol++)
					{
						// A DateTime column also gets an "i"-prefixed element holding whole days
						// since the fixed base date, so a value ten days after that date gives 10.
						// This branch has no try, so a DBNull date throws.
						if (ds.Tables[0].Columns[iCol].DataType == typeof(DateTime))
						{
							childNode = doc.CreateElement("i" + ds.Tables[0].Columns[iCol].ColumnName);
							TimeSpan ts = Convert.ToDateTime(ds.Tables[0].Rows[iRow][iCol]) - Convert.ToDateTime("2001-01-01");
							text = doc.CreateTextNode(ts.Days.ToString());
							childNode.AppendChild(text);
							bodyNode.AppendChild(childNode);
						}
						else if (ds.Tables[0].Columns[iCol].DataType == typeof(decimal))
						{
							// A decimal column also gets an "f"-prefixed element that is rounded
							// and grouped with N0 in the current culture; 1234.56 gives "1,235"
							// under en-US. DBNull makes the conversion throw, and the catch writes
							// "0".
							childNode = doc.CreateElement("f" + ds.Tables[0].Columns[iCol].ColumnName);
							try
							{
								text = doc.CreateTextNode(Convert.ToDecimal(ds.Tables[0].Rows[iRow][iCol]).ToString("N0"));
							}
							catch
							{
								text = doc.CreateTextNode("0");
							}
							childNode.AppendChild(text);
							bodyNode.AppendChild(childNode);
						}

						// Every column is also written raw under its own name, so date and decimal
						// columns each appear twice.
						childNode = doc.CreateElement(ds.Tables[0].Columns[iCol].ColumnName);
						text = doc.CreateTextNode(ds.Tables[0].Rows[iRow][iCol].ToString());
						childNode.AppendChild(text);
						bodyNode.AppendChild(childNode);
					}

					if (bWithGroupByDepts)
					{
						try
						{
							DataRow row = ds.Tables[0].Rows[iRow];
							// The row must carry iItemId and iOrderId. If either is missing or
							// unconvertible, the outer catch skips every Depts value for that row.
							short iRowItemId = Convert.ToInt16(row["iItemId"]);
							int iRowOrderId = Convert.ToInt32(row["iOrderId"]);
							for (int iIndex = 0; iIndex < arlFilteredDepts.Count; iIndex++)
							{
								CDept curDept = (CDept)arlFilteredDepts[iIndex];

								// One Depts child with a cValue is added per kept department, in
								// the same order as the header Depts elements.
								childNode2 = doc.CreateElement("Depts");
								bodyNode.AppendChild(childNode2);

								decimal cValue = 0;

								DataView dv;
								DataSet curDS;
								for (int iTab = 0; iTab < 3; iTab++)
								{
									switch (iTab)
									{
										case 0: curDS = ds1; break;
										case 1: curDS = ds2; break;
										default: curDS = ds3; break;
									}
									if (curDS != null && curDS.Tables.Count > 0 && curDS.Tables[0].Rows.Count > 0)
									{
										dv = curDS.Tables[0].DefaultView;
										if (curDept.iDeptId == 0)
											dv.RowFilter = "iItemId = " + iRowItemId.ToString() + " and iOrderId = " + iRowOrderId.ToString() +
												" and iDeptId <= 0";
										else if (curDept.iDeptId == 1)
											dv.RowFilter = "iItemId = " + iRowItemId.ToString() + " and iOrderId = " + iRowOrderId.ToString() +
												" and iDeptId >= 1 and iDeptId <= 4";
										else
											dv.RowFilter = "iItemId = " + iRowItemId.ToString() + " and iOrderId = " + iRowOrderId.ToString() +
												" and iDeptId = " + curDept.iDeptId.ToString();

										for (int iInside = 0; iInside < dv.Count; iInside++)
										{
											decimal cFactor = 0;
											try
											{
												int iNightsInRange = Convert.ToInt32(dv[iInside]["iNightsInRange"]);
												int iTotalNights = Convert.ToInt32(dv[iInside]["iTotalNights"]);
												if (bRptsWithNoVat)
													cFactor = Convert.ToDecimal(dv[iInside]["cExtras_NoCoupons_NoVat"]) +
														Convert.ToDecimal(dv[iInside]["cExtras_CouponsOnly_NoVat"]);
												else
													cFactor = Convert.ToDecimal(dv[iInside]["cExtras_NoCoupons"]) +
														Convert.ToDecimal(dv[iInside]["cExtras_CouponsOnly"]);
												// Extras are prorated by nights in range: extras of
												// 300 with 2 of 6 nights gives 100. A total of 0
												// nights is treated as 1. Any failed conversion
												// leaves this row's share at 0.
												cFactor = cFactor * iNightsInRange / (iTotalNights == 0 ? 1 : iTotalNights);
											}
											catch (Exception) { }
											cValue += cFactor;
										}
									}
								}

								childNode = doc.CreateElement("cValue");
								text = doc.CreateTextNode(cValue.ToString());
								childNode.AppendChild(text);
								childNode2.AppendChild(childNode);
							}
						}
						catch (Exception) { }
					}
				}
			}

			sSql = doc.OuterXml;
			// The flag is added by text replace right after the root start tag. This works because
			// the root element has no attributes, so OuterXml contains the literal "<NewDataSet>".
			if (iGroupBy_0None_1ByRoomId_2SalesSegment_3Order == 1)	// By Room Id
				sSql = sSql.Replace("<NewDataSet>", "<NewDataSet><bByRoomId>1</bByRoomId>");

			return sSql;
		}

		// =================================================================
		public static string xmlIncome_Detailed_ByDtStart(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
			, short iSalesSegment)
		{
			string sSql;
			string[] s;
			// This overload fills the temporary data by start date and returns no extra DataSets,
			// so this report has no department sums.
			CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd, RptIncomeDetailed_ByWhat_e.eIncomeDetailed_ByDtStart);
			DataSet ds;

			bool bRptsWithNoVat = false;
			try
			{
				bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();
			}
			catch { }

			sSql = mdb.SQLQuery("Income_Detailed");
			s = sSql.Split('~');
			sSql = s[4];
			s = sSql.Split(';');
			// Only the single-item and head-office variants are used here; no room,
			// segment-variant or order grouping is applied.
			if (bHeadOffice)
				sSql = s[1];
			else
				sSql = s[0];
			if (bRptsWithNoVat)
			{
				sSql = sSql.Replace("T.cLina_NoCoupons", "T.cLina_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cExtras_NoCoupons", "T.cExtras_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cLina_CouponsOnly", "T.cLina_CouponsOnly_NoVat");
				sSql = sSql.Replace("T.cExtras_CouponsOnly", "T.cExtras_CouponsOnly_NoVat");
			}
			if (iSalesSegment > 0)
			{
				sSql = sSql.Replace("/*SalesSegment", "");
				sSql = sSql.Replace("SalesSegment*/", "");
				sSql = sSql.Replace("@iSalesSegment", iSalesSegment.ToString());
			}
			ds = mdb.ds(sSql);

			// Each Replace inserts immediately after the root tag, so the last insertion comes
			// first. The output starts with cExchangeRate_2, then cExchangeRate_1, bHeadOffice if
			// set, then sRptName. All of these replaces depend on the root tag being exactly
			// "<NewDataSet>".
			string sRes = ds.GetXml();
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + sRptName + "</sRptName>");
			if (bHeadOffice)
				sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><bHeadOffice>1</bHeadOffice>");
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><cExchangeRate_1>" + Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString() + "</cExchangeRate_1>");
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><cExchangeRate_2>" + Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString() + "</cExchangeRate_2>");

			return sRes;
		}

		// =================================================================
		public static string xmlIncome_Detailed_GroupByOrder(CInfoToken _Token,
			bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
		{
			string sSql;
			string[] s;
			// Fills the temporary data through the overload that takes no by-what mode and no
			// DataSet outputs.
			CData.Fill_tmpIncomeDetailed(_Token, bHeadOffice, mdb, iItemId, dtStart, dtEnd);
			DataSet ds;

			bool bRptsWithNoVat = false;
			try
			{
				bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();
			}
			catch { }

			sSql = mdb.SQLQuery("Income_Detailed");
			s = sSql.Split('~');
			// Section 5 is used whole, with no ';' split and no sales-segment or room blocks. Only
			// the no-VAT column swap applies.
			sSql = s[5];
			if (bRptsWithNoVat)
			{
				sSql = sSql.Replace("T.cLina_NoCoupons", "T.cLina_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cExtras_NoCoupons", "T.cExtras_NoCoupons_NoVat");
				sSql = sSql.Replace("T.cLina_CouponsOnly", "T.cLina_CouponsOnly_NoVat");
				sSql = sSql.Replace("T.cExtras_CouponsOnly", "T.cExtras_CouponsOnly_NoVat");
			}
			ds = mdb.ds(sSql);

			// As in the start-date report, the inserted elements come out in reverse order of the
			// Replace calls, with the exchange rates ahead of bHeadOffice and sRptName.
			string sRes = ds.GetXml();
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + sRptName + "</sRptName>");
			if (bHeadOffice)
				sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><bHeadOffice>1</bHeadOffice>");
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><cExchangeRate_1>" + Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString() + "</cExchangeRate_1>");
			sRes = sRes.Replace("<NewDataSet>", "<NewDataSet><cExchangeRate_2>" + Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString() + "</cExchangeRate_2>");

			return sRes;
		}


	}

}
