/*
 * Turns stored SQL query texts into report data. Each query text is fetched by name from mdb, its
 * @-placeholders are replaced by literal values, and it is split on "~" into several statements.
 * RptCheckInOutStay runs the statements once per day of the range and writes the rows into an XML
 * string of Day elements, each holding numbered Group elements. dsClerkProduction and
 * dsClerkFollowUp run the first statement of the clerk production query, can change which date
 * columns it filters on, and fill client details while mdb.bKeepConnOpen is held true until a
 * finally block clears it. dsClerkFollowUp then tags each line with a follow-up code and returns
 * only the tagged rows.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using EZMisc;
using EZResMgr;
using EZResMgr.MyClasses;
using EZdb;
using EZCommon;
using EZCommon.Common;
using System.Security.Cryptography;
using System.Collections;

namespace MidaLia {
	public static partial class CStatRpts {
		/// <summary>
		/// Builds a NewDataSet XML string: first header elements with the options and range, then
		/// one Day element for each date from dtStart's date up to, but not including, dtEnd.
		/// Example: dtStart 1 March and dtEnd 4 March give Days for 1, 2 and 3 March. Which "~"
		/// statements are run depends on eGroupBy. Any grouping other than PerRoom or PerOrder
		/// yields Days that hold only an empty check-in group.
		/// </summary>
		public static string RptCheckInOutStay(CInfoToken _Token, bool bHeadOffice, CMdb mdb, short iItemId, short iItemBranchId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, eGroupBy_t eGroupBy, bool bCheckInOnly) {
			var SQL = mdb.SQLQuery("CheckOutList");
			SQL = SQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
			SQL = SQL.Replace("@iItemId", iItemId.ToString());
			SQL = SQL.Replace("@iItemBranchId", iItemBranchId.ToString());
			// The flag is read from the parameter named bRptCheckIn_HidePrice of the token's item.
			// It is true only when the stored text equals the string form of Boolean true.
			bool bRptCheckOut_HidePrice = mdb.GetParam(_Token.iItemId, "bRptCheckIn_HidePrice") == true.ToString();

			string[] s;
			var xml = new XmlDocument();
			var xmldecl = xml.CreateXmlDeclaration("1.0", "utf-8", null);
			var ie = xml.CreateElement("NewDataSet");
			xml.InsertBefore(xmldecl, xml.DocumentElement);
			xml.AppendChild(ie);
			var e = xml.CreateElement("bCheckInOnly");
			var le = xml.CreateTextNode(bCheckInOnly ? "1" : "0");
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("bHidePrice");
			le = xml.CreateTextNode(bRptCheckOut_HidePrice ? "1" : "0");
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("eGroupBy");
			le = xml.CreateTextNode(eGroupBy.ToString());
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("sRptName");
			le = xml.CreateTextNode(sRptName);
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("dtNow");
			// Writes the time before the date, joined by one space, each in the current culture's
			// short format.
			le = xml.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("iFilter");
			le = xml.CreateTextNode("0");
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("iFilter2");
			le = xml.CreateTextNode("0");
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("iItemId");
			le = xml.CreateTextNode(iItemId.ToString());
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("bHeadOffice");
			le = xml.CreateTextNode(bHeadOffice ? "1" : "0");
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("dtStart");
			le = xml.CreateTextNode(dtStart.ToShortDateString());
			e.AppendChild(le);
			ie.AppendChild(e);
			e = xml.CreateElement("dtEnd");
			// dtEnd is exclusive in the day loop, so the header shows the last day actually
			// reported, 3 March in the example above.
			le = xml.CreateTextNode(dtEnd.AddDays(-1).ToShortDateString());
			e.AppendChild(le);
			ie.AppendChild(e);
			for (var d = dtStart.Date; d < dtEnd; d = d.AddDays(1)) {
				// @dtDate is replaced in the whole query text before it is split, so every
				// statement for that day sees the same date in yyyy-MM-dd form.
				s = SQL.Replace("@dtDate", d.ToString("yyyy-MM-dd")).Split(Convert.ToChar("~"));
				DataSet dsLines = null;
				DataSet dsStayQty = null;
				DataSet dsCheckIns = null;
				DataSet dsDayUses = null;
				DataSet ds;
				// In PerRoom mode statements 2 and 3 give check-ins and day uses. Statements 0 and
				// 1 give check-outs and stays, and they run only when bCheckInOnly is false, so
				// check-in-only output has no Stay or Check out group.
				if (eGroupBy == eGroupBy_t.PerRoom) {
					dsCheckIns = mdb.ds(s[2]);
					dsDayUses = mdb.ds(s[3]);
					if (!bCheckInOnly) {
						dsLines = mdb.ds(s[0]);
						dsStayQty = mdb.ds(s[1]);
					}
					else {
						// In check-in-only mode, order prices are added into the check-in rows
						// instead. For each distinct iOrderId, statement 10 returns price lines.
						// Each line's cPrice is added to the first check-in row of that order with
						// the same iReservationsLineId, or to the order's first row when the line
						// id is 0. A price line that matches no row is dropped.
						DataView dv = dsCheckIns.Tables[0].DefaultView;
						// Used as a set, so statement 10 runs once per order even when the order
						// has several check-in rows.
						Dictionary<int, int> dicOrders = new Dictionary<int, int>();
						for (int i = 0; i < dsCheckIns.Tables[0].Rows.Count; i++) {
							int iOrderId = Convert.ToInt32(dsCheckIns.Tables[0].Rows[i]["iOrderId"]);
							if (!dicOrders.ContainsKey(iOrderId)) dicOrders.Add(iOrderId, iOrderId);
						}
						foreach (var v in dicOrders) {
							// The row filter limits the inner search to rows of this order. Writes
							// through the view change the rows of dsCheckIns that are emitted
							// below.
							int iOrderId = v.Key; dv.RowFilter = "iOrderId=" + iOrderId;
							ds = mdb.ds(s[10].Replace("@iOrderId", iOrderId.ToString()));
							for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
								int iReservationsLineId = Convert.ToInt32(ds.Tables[0].Rows[i]["iReservationsLineId"]);
								decimal cPrice = Convert.ToDecimal(ds.Tables[0].Rows[i]["cPrice"]);
								bool bLineAlreadyUpdated = false;
								for (int j = 0; !bLineAlreadyUpdated && j < dv.Count; j++) {
									if (iReservationsLineId == 0 || Convert.ToInt32(dv[j]["iReservationsLineId"]) == iReservationsLineId) {
										dv[j]["cPrice"] = Convert.ToDecimal(dv[j]["cPrice"]) + cPrice;
										bLineAlreadyUpdated = true;
									}
								}
							}
						}
						// Same update for day uses
						dv = dsDayUses.Tables[0].DefaultView;
						dicOrders = new Dictionary<int, int>();
						for (int i = 0; i < dsDayUses.Tables[0].Rows.Count; i++) {
							int iOrderId = Convert.ToInt32(dsDayUses.Tables[0].Rows[i]["iOrderId"]);
							if (!dicOrders.ContainsKey(iOrderId)) dicOrders.Add(iOrderId, iOrderId);
						}
						foreach (var v in dicOrders) {
							int iOrderId = v.Key; dv.RowFilter = "iOrderId=" + iOrderId;
							ds = mdb.ds(s[10].Replace("@iOrderId", iOrderId.ToString()));
							for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
								int iReservationsLineId = Convert.ToInt32(ds.Tables[0].Rows[i]["iReservationsLineId"]);
								decimal cPrice = Convert.ToDecimal(ds.Tables[0].Rows[i]["cPrice"]);
								bool bLineAlreadyUpdated = false;
								for (int j = 0; !bLineAlreadyUpdated && j < dv.Count; j++) {
									if (iReservationsLineId == 0 || Convert.ToInt32(dv[j]["iReservationsLineId"]) == iReservationsLineId) {
										dv[j]["cPrice"] = Convert.ToDecimal(dv[j]["cPrice"]) + cPrice;
										bLineAlreadyUpdated = true;
									}
								}
							}
						}
					}
				}
				else if (eGroupBy == eGroupBy_t.PerOrder) {
					// PerOrder mode always runs the four statements 6 to 9 and has no price merge,
					// so bCheckInOnly does not change its output.
					dsCheckIns = mdb.ds(s[8]);
					dsLines = mdb.ds(s[6]);
					dsStayQty = mdb.ds(s[7]);
					dsDayUses = mdb.ds(s[9]);
				}
				else {
					dsDayUses = null;
					dsStayQty = null;
					dsLines = null;
					dsCheckIns = null;
				}
				// Each Day carries its date and the same constant filter fields as the header,
				// followed by its groups in this order: check-in 99, day use 102, stay 100,
				// check-out 101.
				var day = xml.CreateElement("Day");
				ie.AppendChild(day);
				e = xml.CreateElement("dtDate");
				le = xml.CreateTextNode(d.ToShortDateString());
				e.AppendChild(le);
				day.AppendChild(e);
				e = xml.CreateElement("iFilter");
				le = xml.CreateTextNode("0");
				e.AppendChild(le);
				day.AppendChild(e);
				e = xml.CreateElement("iFilter2");
				le = xml.CreateTextNode("0");
				e.AppendChild(le);
				day.AppendChild(e);
				ds = dsCheckIns;
				// Check ins
				XmlElement xmlGroup;
				// The check-in group is written even when dsCheckIns is null or empty, so every
				// Day has at least one Group.
				xmlGroup = xml.CreateElement("Group");
				day.AppendChild(xmlGroup);
				e = xml.CreateElement("sGroupName");
				le = xml.CreateTextNode(mdb.Translate("CheckIn", eLang));
				e.AppendChild(le);
				xmlGroup.AppendChild(e);
				e = xml.CreateElement("iGroupNo");
				le = xml.CreateTextNode("99");
				e.AppendChild(le);
				xmlGroup.AppendChild(e);
				if (ds != null && ds.Tables[0].Rows.Count > 0) {
					for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
						var lineElem = xml.CreateElement("Table");
						xmlGroup.AppendChild(lineElem);

						e = xml.CreateElement("iLineIndex");
						// iLineIndex numbers the rows from 1 within each group.
						le = xml.CreateTextNode((i + 1).ToString());
						e.AppendChild(le);
						lineElem.AppendChild(e);
						for (int c = 0; c < ds.Tables[0].Columns.Count; c++) {
							// Decimal columns get an extra element whose name has an "f" prefix.
							// It holds the value with group separators and no decimals, in the
							// current culture. A value that can't be converted, such as DBNull,
							// becomes "0". The raw value follows under the plain column name.
							if (ds.Tables[0].Columns[c].DataType == typeof(Decimal)) {
								e = xml.CreateElement("f" + ds.Tables[0].Columns[c].ColumnName);
								try {
									le = xml.CreateTextNode(Convert.ToDecimal(ds.Tables[0].Rows[i][c]).ToString("N0"));
								}
								catch {
									le = xml.CreateTextNode("0");
								}
								e.AppendChild(le);
								lineElem.AppendChild(e);
							}
							e = xml.CreateElement(ds.Tables[0].Columns[c].ColumnName);
							le = xml.CreateTextNode(ds.Tables[0].Rows[i][c].ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
						}
						// Per-room rows must have iCurrency and sClientInRoomName columns. If
						// either is missing, the exception ends the whole report.
						if (eGroupBy == eGroupBy_t.PerRoom) {
							short _iCurrency = Convert.ToInt16(ds.Tables[0].Rows[i]["iCurrency"]);
							e = xml.CreateElement("sCurrencySymbol");
							le = xml.CreateTextNode(_Token.GetCurrencySymbol(_iCurrency));
							e.AppendChild(le);
							lineElem.AppendChild(e);
							e = xml.CreateElement("iLen_sClientInRoomName");
							le = xml.CreateTextNode(ds.Tables[0].Rows[i]["sClientInRoomName"].ToString().Length.ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
						}
						// sTel1 and sOperationRemark may be absent from a statement's result; the
						// empty catch then skips only that length element.
						try {
							e = xml.CreateElement("iLen_sTel1");
							le = xml.CreateTextNode(ds.Tables[0].Rows[i]["sTel1"].ToString().Length.ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
						}
						catch { }
						try {
							e = xml.CreateElement("iLen_sOperationRemark");
							le = xml.CreateTextNode(ds.Tables[0].Rows[i]["sOperationRemark"].ToString().Length.ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
						}
						catch { }
					}
				}
				// Day-use rows get the same f-prefixed decimal elements and currency symbol as
				// check-ins, but no length fields.
				if (dsDayUses != null) {
					// Day uses
					ds = dsDayUses;
					xmlGroup = xml.CreateElement("Group");
					day.AppendChild(xmlGroup);
					e = xml.CreateElement("sGroupName");
					le = xml.CreateTextNode(mdb.Translate("DayUse", eLang));
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					e = xml.CreateElement("iGroupNo");
					le = xml.CreateTextNode("102");
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					if (ds.Tables[0].Rows.Count > 0) {
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
							var lineElem = xml.CreateElement("Table");
							xmlGroup.AppendChild(lineElem);

							e = xml.CreateElement("iLineIndex");
							le = xml.CreateTextNode((i + 1).ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
							for (int c = 0; c < ds.Tables[0].Columns.Count; c++) {
								if (ds.Tables[0].Columns[c].DataType == typeof(Decimal)) {
									e = xml.CreateElement("f" + ds.Tables[0].Columns[c].ColumnName);
									try {
										le = xml.CreateTextNode(Convert.ToDecimal(ds.Tables[0].Rows[i][c]).ToString("N0"));
									}
									catch {
										le = xml.CreateTextNode("0");
									}
									e.AppendChild(le);
									lineElem.AppendChild(e);
								}
								e = xml.CreateElement(ds.Tables[0].Columns[c].ColumnName);
								le = xml.CreateTextNode(ds.Tables[0].Rows[i][c].ToString());
								e.AppendChild(le);
								lineElem.AppendChild(e);
							}
							if (eGroupBy == eGroupBy_t.PerRoom) {
								short _iCurrency = Convert.ToInt16(ds.Tables[0].Rows[i]["iCurrency"]);
								e = xml.CreateElement("sCurrencySymbol");
								le = xml.CreateTextNode(_Token.GetCurrencySymbol(_iCurrency));
								e.AppendChild(le);
								lineElem.AppendChild(e);
							}
						}
					}
				}
				// Stay and check-out rows are written as plain strings only, without f-prefixed
				// decimals or currency symbols.
				if (dsStayQty != null) {
					// Stay
					ds = dsStayQty;
					xmlGroup = xml.CreateElement("Group");
					day.AppendChild(xmlGroup);
					e = xml.CreateElement("sGroupName");
					le = xml.CreateTextNode(mdb.Translate("Stay", eLang));
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					e = xml.CreateElement("iGroupNo");
					le = xml.CreateTextNode("100");
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					if (ds.Tables[0].Rows.Count > 0) {
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
							var lineElem = xml.CreateElement("Table");
							xmlGroup.AppendChild(lineElem);

							e = xml.CreateElement("iLineIndex");
							le = xml.CreateTextNode((i + 1).ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
							for (int c = 0; c < ds.Tables[0].Columns.Count; c++) {
								e = xml.CreateElement(ds.Tables[0].Columns[c].ColumnName);
								le = xml.CreateTextNode(ds.Tables[0].Rows[i][c].ToString());
								e.AppendChild(le);
								lineElem.AppendChild(e);
							}
						}
					}
				}
				if (dsLines != null) {
					// Check outs
					ds = dsLines;
					xmlGroup = xml.CreateElement("Group");
					day.AppendChild(xmlGroup);
					e = xml.CreateElement("sGroupName");
					le = xml.CreateTextNode(mdb.Translate("CheckOut", eLang));
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					e = xml.CreateElement("iGroupNo");
					le = xml.CreateTextNode("101");
					e.AppendChild(le);
					xmlGroup.AppendChild(e);
					if (ds.Tables[0].Rows.Count > 0) {
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
							var lineElem = xml.CreateElement("Table");
							xmlGroup.AppendChild(lineElem);

							e = xml.CreateElement("iLineIndex");
							le = xml.CreateTextNode((i + 1).ToString());
							e.AppendChild(le);
							lineElem.AppendChild(e);
							for (int c = 0; c < ds.Tables[0].Columns.Count; c++) {
								e = xml.CreateElement(ds.Tables[0].Columns[c].ColumnName);
								le = xml.CreateTextNode(ds.Tables[0].Rows[i][c].ToString());
								e.AppendChild(le);
								lineElem.AppendChild(e);
							}
						}
					}
				}
			}
			// OuterXml includes the XML declaration inserted at the start.
			return xml.OuterXml;
		}



		/// <summary>
		/// Returns the clerk production rows for one clerk and date range, with client details
		/// filled in. Item supplies the item, parent item and call-centre ids placed into the
		/// query.
		/// </summary>
		public static DataSet dsClerkProduction(CInfoToken _Token, bool bHeadOffice, CMdb mdb, CItem Item, int iLang, string sRptName, System.DateTime dtStart, System.DateTime dtEnd, int a_iClerkId, eByDateType_t eByDateType) {
			var sb = new System.Text.StringBuilder();
			var aiGuestIds = new ArrayList();
			var aiCoupons = new ArrayList();
			var aiOrderIds = new ArrayList();
			bool b_ClerkProd_ShowCouponValue = mdb.GetParam(Item.iItemId, "b_ClerkProd_ShowCouponValue") == true.ToString();
			bool b_ClerkProd_HideAgentValue = mdb.GetParam(Item.iItemId, "b_ClerkProd_HideAgentValue") == true.ToString();
			bool bClerkProd_OnlyNewClients = mdb.GetParam(Item.iItemId, "bClerkProd_OnlyNewClients") == true.ToString();
			#region SQL assignment
			string SQL = mdb.SQLQuery("ClerkProduction");
			string[] ss = SQL.Split(Convert.ToChar("~"));
			SQL = ss[0];
			bool bAllResLinesToMainClerk = false;
			// The flag is true only when the parent item's parameter text is exactly "0". It is
			// written into the query as 1 or 0.
			bAllResLinesToMainClerk = mdb.GetParam(Item.iParentItemId, "bAllResLinesToMainClerk") == "0";
			SQL = SQL.Replace("@bAllResLinesToMainClerk", bAllResLinesToMainClerk ? "1" : "0");
			SQL = SQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
			SQL = SQL.Replace("@iItemId", Item.iItemId.ToString());
			SQL = SQL.Replace("@iCallCntr_ItemId", Item.iCallCntrItemId.ToString());
			SQL = SQL.Replace("@iClerkId", a_iClerkId.ToString());
			SQL = SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
			SQL = SQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
			// Exchange rates 1 and 2 are printed in the current culture and any comma becomes a
			// dot. For example, 3,75 becomes the SQL literal 3.75.
			SQL = SQL.Replace("@cExchangeRate_1", System.Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString().Replace(",", "."));
			SQL = SQL.Replace("@cExchangeRate_2", System.Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString().Replace(",", "."));
			SQL = SQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
			string[] sSQLs = SQL.Split(Convert.ToChar("~"));
			// With dtCreated the stored creation-date filters stay. dtStart moves the O.dtCreated
			// range onto R.dtStart and the R.dtCreated range onto O.dtStart. Any other mode
			// measures the first range against the day after R.dtEnd. The replacements act only
			// when the stored text contains these exact fragments; otherwise the creation-date
			// filters remain.
			if (eByDateType == eByDateType_t.dtCreated) {
				SQL = sSQLs[0];
			}
			else {
				if (eByDateType == eByDateType_t.dtStart) {
					SQL = sSQLs[0];
					SQL = SQL.Replace("<= O.dtCreated AND O.dtCreated <", "<= R.dtStart AND R.dtStart <");
					SQL = SQL.Replace("<= R.dtCreated AND R.dtCreated <", "<= O.dtStart AND O.dtStart <");
				}
				else {
					SQL = sSQLs[0];
					SQL = SQL.Replace("<= O.dtCreated AND O.dtCreated <", "<= dateadd(d, 1, R.dtEnd) AND dateadd(d, 1, R.dtEnd) <");
					SQL = SQL.Replace("<= R.dtCreated AND R.dtCreated <", "<= O.dtStart AND O.dtStart <");
				}
			}
			#endregion
			var ds = mdb.ds(SQL);
			// The flag is set only for the fill call. Any failure in it is swallowed and the query
			// rows are returned as they are, while finally always clears the flag.
			try {
				mdb.bKeepConnOpen = true;
				var FD = new CFill_MetaData(new EZdb.CDBInterface(mdb));
				var dv = ds.Tables[0].DefaultView;
				FD.FillUp_ClientDetails(ref dv, _Token, true);
			}
			catch { }
			finally { mdb.bKeepConnOpen = false; }
			return ds;
		}



		/// <summary>
		/// Runs the same query as dsClerkProduction, but with the status condition removed, then
		/// gives each line an iFollowUp code. Only rows whose code is above 0 are returned, in a
		/// new one-table DataSet. A value of 0 for ByCreatedDate0_byOrderDate1 keeps the
		/// creation-date filters; any other value switches to the start-date filters used by the
		/// dtStart mode above.
		/// </summary>
		public static DataSet dsClerkFollowUp(CInfoToken _Token, bool bHeadOffice, CMdb mdb, CItem Item, int iLang, string sRptName, System.DateTime dtStart, System.DateTime dtEnd, int a_iClerkId, int ByCreatedDate0_byOrderDate1) {
			DataSet ds_ret = new DataSet();
			string SQL;
			string[] ss;
			DataSet ds;
			decimal cPriceAsIs;cPriceAsIs = default(decimal);
			decimal cPrice;
			var aiGuestIds = new ArrayList();
			var aiCoupons = new ArrayList();
			var aiOrderIds = new ArrayList();
			bool b_ClerkProd_ShowCouponValue = mdb.GetParam(Item.iItemId, "b_ClerkProd_ShowCouponValue") == true.ToString();
			bool b_ClerkProd_HideAgentValue = mdb.GetParam(Item.iItemId, "b_ClerkProd_HideAgentValue") == true.ToString();
			SQL = mdb.SQLQuery("ClerkProduction");
			ss = SQL.Split(Convert.ToChar("~"));
			SQL = ss[0];
			bool bAllResLinesToMainClerk = false;
			bAllResLinesToMainClerk = mdb.GetParam(Item.iParentItemId, "bAllResLinesToMainClerk") == "0";
			SQL = SQL.Replace("@bAllResLinesToMainClerk", bAllResLinesToMainClerk ? "1" : "0");
			SQL = SQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
			SQL = SQL.Replace("@iItemId", Item.iItemId.ToString());
			SQL = SQL.Replace("@iCallCntr_ItemId", Item.iCallCntrItemId.ToString());
			SQL = SQL.Replace("@iClerkId", a_iClerkId.ToString());
			SQL = SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
			SQL = SQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
			SQL = SQL.Replace("@cExchangeRate_1", System.Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString().Replace(",", "."));
			SQL = SQL.Replace("@cExchangeRate_2", System.Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString().Replace(",", "."));
			SQL = SQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
			string[] sSQLs = SQL.Split(Convert.ToChar("~"));
			if (ByCreatedDate0_byOrderDate1 == 0) {
				SQL = sSQLs[0];
			}
			else {
				SQL = sSQLs[0];
				SQL = SQL.Replace("<= O.dtCreated AND O.dtCreated <", "<= R.dtStart AND R.dtStart <");
				SQL = SQL.Replace("<= R.dtCreated AND R.dtCreated <", "<= O.dtStart AND O.dtStart <");
			}
			// Removing this exact fragment drops the status filter. If the stored text differs,
			// the filter stays and only status 1 lines reach the checks below.
			SQL = SQL.Replace("AND O.iStatus = 1 AND R.iLineStatus = 1", "");
			ds = mdb.ds(SQL);
			// Holds the discount percent computed in the loop; rows the loop doesn't set keep
			// DBNull.
			ds.Tables[0].Columns.Add("cDiscountPercent", typeof(decimal));
			var dv = ds.Tables[0].DefaultView;
			// Sorting keeps the lines of each order and Res0_1Add together, with higher
			// iLineStatus first. The loop compares each later line only with the most recent line
			// whose iPrevLineId was 0.
			dv.Sort = "iOrderId, Res0_1Add, iLineStatus desc, iLineId";
			try {
				mdb.bKeepConnOpen = true;
				var FD = new CFill_MetaData(new EZdb.CDBInterface(mdb));
				FD.FillUp_ClientDetails(ref dv, _Token, true);
			}
			catch { }
			finally { mdb.bKeepConnOpen = false; }
			DataRowView dr;
			int iPrevLineId;
			// Tracks the most recent line that has no previous line: its id, status, price and
			// position in the sorted view. These are used to tag it when a later line points to it
			// at a higher price.
			int iPrevLineIdForUpdate = -1;
			int iLineId; int iLineStatus; int iLineStatus_ForUpdate = -1;
			int iLineIndexForUpdate = 1;
			decimal cPrice_ForUpdate;cPrice_ForUpdate = default(decimal);
			decimal cDiscount, cAlreadyDiscount;
			decimal cCorrectedPriceNoDiscount;
			int iOTH_HU = 0;
			for (int iRow = 0; iRow < dv.Count; iRow++) {
				dr = dv[iRow];
				// Codes: 1 for a status 1 line with price 0 or less; 2 for an upward re-price and
				// its predecessor; 3 for a status 0 line with no predecessor; 4 when iOTH_HU is 1
				// and 5 when it is above 1; 6 for a status 1 line with an order or line discount.
				// Codes 4, 5 and 6 are set only on rows still at 0, while 2 can overwrite the
				// tracked line's earlier code.
				dr["iFollowUp"] = 0;
				int iReservationsId = Convert.ToInt32(dr["Res0_1Add"]);
				iLineId = Convert.ToInt32(dr["iLineId"]);
				cPrice = Convert.ToDecimal(dr["cPrice"]);
				cPriceAsIs = Convert.ToDecimal(dr["cPrice_AsIs"]);
				int iNights = Convert.ToInt32(dr["iNights"]);
				iLineStatus = Convert.ToInt32(dr["iLineStatus"]);
				iPrevLineId = Convert.ToInt32(dr["iPrevLineId"]);
				iOTH_HU = Convert.ToInt32(dr["iOTH_HU"]);
				// Check prev, reservations received after being checked in
				if (iPrevLineId == 0) {
					if (iLineStatus == 0) {
						dr["iFollowUp"] = 3;
					}
					else if (iLineStatus == 1) {
						if (cPrice <= decimal.Zero) {
							dr["iFollowUp"] = 1;
						}
					}
					// The stored view position stays valid because iFollowUp and the discount
					// columns are not sort keys, and the sort does not change inside the loop.
					cPrice_ForUpdate = cPrice; iPrevLineIdForUpdate = iLineId; iLineIndexForUpdate = iRow; iLineStatus_ForUpdate = iLineStatus;
				}
				else if (iPrevLineIdForUpdate == iPrevLineId && iLineStatus_ForUpdate == 1 && cPrice > cPrice_ForUpdate) {
					dr["iFollowUp"] = 2;
					// Update parent
					if (iLineIndexForUpdate > -1) {
						dv[iLineIndexForUpdate]["iFollowUp"] = 2;
					}
				}
				// Other Hotel Use, Hotel Use
				if (iOTH_HU > 0 && Convert.ToInt32(dr["iFollowUp"]) == 0) {
					dr["iFollowUp"] = (iOTH_HU == 1 ? 4 : 5);
				}
				// O_cDiscount is used as a percentage of cPrice_AsIs, while cLineDiscount is used
				// as an amount.
				decimal odiscount = Convert.ToDecimal(dr["O_cDiscount"]);
				dr["cDiscountPercent"] = 0;
				if (iLineStatus == 1 && Convert.ToInt32(dr["iFollowUp"]) == 0) {
					dr["iFollowUp"] = (Convert.ToDecimal(dr["O_cDiscount"]) > decimal.Zero || Convert.ToDecimal(dr["cLineDiscount"]) > decimal.Zero ? 6 : 0);
					try { cDiscount = Convert.ToDecimal(dr["cLineDiscount"]); }
					catch { cDiscount = 0; }
					cAlreadyDiscount = cDiscount;
					if (odiscount > decimal.Zero) {
						// Example: cPrice_AsIs 90, cLineDiscount 10 and O_cDiscount 5 give 10 +
						// 4.5 = 14.5, which is written back to cLineDiscount.
						cDiscount = cDiscount + (cPriceAsIs * odiscount / 100);
						dr["cLineDiscount"] = cDiscount;
					}
					// The base uses the line discount as read before the order share was added.
					// With cPrice 80 and the numbers above, the base is 90 + 10 = 100, so
					// cDiscountPercent is 100 × (1 − 80/100) = 20. A zero base leaves the percent
					// at 0.
					cCorrectedPriceNoDiscount = cPriceAsIs + cAlreadyDiscount;
					if (cCorrectedPriceNoDiscount != decimal.Zero) {
						decimal cDiscountPercent = 100 * (1 - (cPrice / cCorrectedPriceNoDiscount));
						dr["cDiscountPercent"] = cDiscountPercent;
					}
				}
			}
			dv.Sort = "iClerkId, iOrderId, Res0_1Add, iLineStatus, iLineId";
			ds_ret = new DataSet();
			// The result table copies only the column names and types of the query table.
			var dtNew = new DataTable();
			for (int i = 0; i < ds.Tables[0].Columns.Count; i++) {
				dtNew.Columns.Add(ds.Tables[0].Columns[i].ColumnName, ds.Tables[0].Columns[i].DataType);
			}
			ds_ret.Tables.Add(dtNew);
			// The copy walks the table's rows, not the view, so rows come out in the underlying
			// table's order.
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
				var row = ds.Tables[0].Rows[i];
				// Only rows tagged 1 to 6 are copied, value by value, into the new table.
				if (Convert.ToInt16(row["iFollowUp"]) > 0) {
					DataRow nrow = dtNew.NewRow();
					for (int j = 0; j < ds.Tables[0].Columns.Count; j++) {
						nrow[j] = row[j];
					}
					dtNew.Rows.Add(nrow);
				}
			}
			return ds_ret;
		}
	}
}
