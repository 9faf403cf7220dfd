/*
 * Builds two XML report documents, each under a NewDataSet root, from database queries run through
 * mdb. The clerk follow-up report loads order lines, flags the lines that need attention, then
 * regroups the flagged lines by clerk with per-currency and local-currency totals. The income
 * report spreads monthly line value and pro-rated add-on value over each sub item, or over each
 * sub item and room. Both methods build their SQL by text substitution into stored query templates
 * and keep no state between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Data;

using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;
using EZInvoice;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        //
        // Compares the difference between the last price of an order's line and prev prices of it to create a followup report
        //
        public static String xmlClerkFollowUp(EZMisc.CInfoToken _Token, bool bHeadOffice, EZdb.CMdb mdb, EZCommon.CItem Item, int iLang, String sRptName, DateTime dtStart, DateTime dtEnd, int a_iClerkId, int ByCreatedDate0_byOrderDate1)
        {
            // The XML is appended in document order, so each Clerk element must be closed before
            // the next one opens; the two passes below rely on that order.
            StringBuilder sb = new StringBuilder();
            int iCurr, i, iClerkId;
            decimal cPrice = 0;
            int iNights = 0;
            // Running totals: the clerk total is reset each time a clerk element is closed, and
            // the grand total runs across all clerks.
            decimal cBrut, cPriceLocalCurrency, cPriceLocalCurrency_Total = 0, cPriceLocalCurrency_Total_Grand = 0, cExchangeRate;
            // These three lists are kept in step: a currency code, its price sum and its night sum
            // always share the same index.
            ArrayList aCurrTtl = new ArrayList();
            ArrayList aPrice = new ArrayList();
            ArrayList aiNights = new ArrayList();
            int iLastRes0_1Add = 0;
            decimal cLastPrice = 0;
            int iLastLineId = -1;
            String s;
            bool
                bShowCouponValue = false, 
                bHideAgentValue_Clerk = false
                ;


            // A parameter counts as set only when its text equals "True" exactly; any other value
            // leaves the flag false.
            bShowCouponValue = mdb.GetParam(Item.iItemId, "b_ClerkProd_ShowCouponValue") == "True" ? true : false;
            bHideAgentValue_Clerk = mdb.GetParam(Item.iItemId, "b_ClerkProd_HideAgentValue") == "True" ? true : false;

            sb.Append("<NewDataSet>");
            sb.Append("<sRptName>" + CStr.ParseXmlCompitible(sRptName) + "</sRptName>");
            sb.Append("<dtNow>" + dt.Now().ToString("yyyy-MM-dd HH:mm:ss") + "</dtNow>");
            sb.Append("<iLang>" + iLang.ToString() + "</iLang>");

            sb.Append("<bClerkFollowUp>" + 1.ToString() + "</bClerkFollowUp>");

            // The stored query may hold several sections split by '~'; only the first section is
            // used.
            s = mdb.SQLQuery("ClerkProduction");
            String[] ss = s.Split('~');
            s = ss[0];
            // The placeholder gets "1" when the parent item's parameter equals "0", and "0" for
            // any other value.
            bool bAllResLinesToMainClerkWasApplied = mdb.GetParam(Item.iParentItemId, "bAllResLinesToMainClerk") == "0";
            s = s.Replace("@bAllResLinesToMainClerk", bAllResLinesToMainClerkWasApplied ? "1" : "0");
            s = s.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            s = s.Replace("@iItemId", Item.iItemId.ToString());
            s = s.Replace("@iCallCntr_ItemId", Item.iCallCntrItemId.ToString());
            s = s.Replace("@iClerkId", a_iClerkId.ToString());
            s = s.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            s = s.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
            // The exchange rates are written as SQL literals, so a comma decimal separator from
            // the current culture is turned into a dot.
            s = s.Replace("@cExchangeRate_1", Convert.ToDecimal(_Token.aExchangeRates.GetValue(1)).ToString().Replace(",", "."));
            s = s.Replace("@cExchangeRate_2", Convert.ToDecimal(_Token.aExchangeRates.GetValue(2)).ToString().Replace(",", "."));
            s = s.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
            // The split is repeated after substitution, so a '~' brought in by a replaced value
            // would also cut the text.
            ss = s.Split('~');
            if(ByCreatedDate0_byOrderDate1 == 0)
            {
                s = ss[0];
            }
            else
            {
                s = ss[0];
                // When reporting by order date, the date-range tests on the creation date are
                // rewritten to test start dates instead.
                s = s.Replace("<= O.dtCreated AND O.dtCreated <", "<= R.dtStart AND R.dtStart <");
                s = s.Replace("<= R.dtCreated AND R.dtCreated <", "<= O.dtStart AND O.dtStart <");
            }
            // Removing the status filter keeps inactive lines and orders in the result, which the
            // status-0 case below needs.
            s = s.Replace("AND O.iStatus = 1 AND R.iLineStatus = 1", "");



            DataSet dsItemRcLine = mdb.ds(s);

            DataView dvItemRcLine = dsItemRcLine.Tables[0].DefaultView;

            // Within an order, a line with no previous line sorts before the lines that point back
            // to it, unless the line ids run the other way. The pass below depends on this order
            // to meet each base line before its modifications.
            dvItemRcLine.Sort = "iOrderId, Res0_1Add, iLineStatus desc, iLineId";

            DataRowView dr;
            int iLineStatus, iLineId;
            int iLastLineId2 = -1;
            int iLastRowIdx2 = -1;
            decimal cLastLineLastPrice = 0;
            for (int ri = 0; ri < dvItemRcLine.Count; ri++)
            {
                dr = dvItemRcLine[ri];

                iLastRes0_1Add = Convert.ToInt32(dr["Res0_1Add"]);
                iLineId = Convert.ToInt32(dr["iLineId"]);
                cLastPrice = Convert.ToDecimal(dr["cPrice"]);
                iNights = Convert.ToInt32(dr["iNights"]);
                iLineStatus = Convert.ToInt32(dr["iLineStatus"]);

                // A value of 0 marks a line that does not replace an earlier line. Any other value
                // is the id of the line it replaces.
                iLastLineId = Convert.ToInt32(dr["iPrevLineId"]);

                // Base lines are flagged 3 when inactive and 1 when active with a zero or negative
                // price. Other base lines stay unflagged but still become the reference for the
                // rows after them.
                if (iLastLineId == 0)
                {
                    //not created modified or deleted
                    if (iLineStatus == 0)
                    {
                        dr["iFollowUp"] = 3;

                    }

                    else if (iLineStatus == 1 && cLastPrice <= 0)
                    {
                        dr["iFollowUp"] = 1;
                    }

                    // Only base lines update the reference. Every later modification row is
                    // compared against the base line's price, not against the previous
                    // modification.
                    cLastLineLastPrice = cLastPrice;
                    iLastLineId2 = iLineId;
                    iLastRowIdx2 = ri;
                }
                //modified and price changed
                else if (iLastLineId2 == iLastLineId && cLastPrice > cLastLineLastPrice)
                {
                    dr["iFollowUp"] = 2;
                    
                    if(iLastRowIdx2>-1)
                    {
                        dvItemRcLine[iLastRowIdx2]["iFollowUp"] = 2;
                    }
                }
            }

            // The value -1 means no Clerk element is open yet, so clerk ids are expected to be
            // zero or more.
            int iClerkId_current = -1;

            // The second sort groups the rows by clerk, so each clerk's rows are contiguous and
            // the open/close logic below emits one Clerk element per clerk.
            dvItemRcLine.Sort = "iClerkId, iOrderId, Res0_1Add, iLineStatus, iLineId";

            for (int ri = 0; ri < dvItemRcLine.Count; ri++)
            {
                // Only rows flagged in the first pass are reported. The query must supply a
                // numeric iFollowUp for every row, because converting a DBNull value throws.
                if (Convert.ToInt16(dvItemRcLine[ri]["iFollowUp"]) > 0)
                {
                    iClerkId = Convert.ToInt16(dvItemRcLine[ri]["iClerkId"]);
                    // A new clerk closes the previous clerk's element, if one is open, with its
                    // totals, then opens a new element.
                    if (iClerkId != iClerkId_current)
                    {
                        // The previous clerk's per-currency totals are written first, then its
                        // local-currency total. After that all accumulators are cleared so they do
                        // not carry into the next clerk.
                        if (iClerkId_current >= 0)
                        {
                            for (i = 0; i < aPrice.Count; i++)
                            {
                                sb.Append("<Total>");
                                sb.Append("<iCurrency>" + aCurrTtl[i].ToString() + "</iCurrency>");
                                sb.Append("<iNights>" + aiNights[i].ToString() + "</iNights>");
                                    sb.Append("<cPrice>" + aPrice[i].ToString() + "</cPrice>");
                                sb.Append("<fcPrice>" + Convert.ToDecimal(aPrice[i]).ToString("N2") + "</fcPrice>");
                                sb.Append("</Total>");
                            }

                            sb.Append("<fcPriceLocalCurrency_Total>" + cPriceLocalCurrency_Total.ToString("N2") + "</fcPriceLocalCurrency_Total>");

                            cPriceLocalCurrency_Total = 0;
                            aCurrTtl.Clear();
                            aPrice.Clear();
                            aiNights.Clear();
                            sb.Append("</Clerk>");
                        }
                        // A clerk that has no flagged rows never gets an element, because this
                        // point is reached only from a flagged row.
                        sb.Append("<Clerk>");
                        sb.Append("<iClerkId>" + dvItemRcLine[ri]["iClerkId"].ToString() + "</iClerkId>");
                        sb.Append("<sFullName>" + CStr.ParseXmlCompitible(dvItemRcLine[ri]["sFullName"].ToString()) + "</sFullName>");
                        iClerkId_current = iClerkId;
                    }

                    sb.Append("<Table>");
                    sb.Append("<iLineStatus>" + dvItemRcLine[ri]["iLineStatus"].ToString() + "</iLineStatus>");
                    sb.Append("<iFollowUp>" + dvItemRcLine[ri]["iFollowUp"].ToString() + "</iFollowUp>");
                    sb.Append("<iLineType>" + dvItemRcLine[ri]["iLineType"].ToString() + "</iLineType>");
                    sb.Append("<Res0_1Add>" + dvItemRcLine[ri]["Res0_1Add"].ToString() + "</Res0_1Add>");
                    sb.Append("<iItemId>" + dvItemRcLine[ri]["iItemId"].ToString() + "</iItemId>");
                    sb.Append("<iOrderId>" + dvItemRcLine[ri]["iOrderId"].ToString() + "</iOrderId>");
                    sb.Append("<dtCreated>" + Convert.ToDateTime(dvItemRcLine[ri]["dtCreated"]).ToShortDateString() + " " +
                        Convert.ToDateTime(dvItemRcLine[ri]["dtCreated"]).ToString("HH:mm") + "</dtCreated>");
                    sb.Append("<dtStart>" + Convert.ToDateTime(dvItemRcLine[ri]["dtStart"]).ToShortDateString() + "</dtStart>");
                    sb.Append("<sDesc>" + CStr.ParseXmlCompitible(dvItemRcLine[ri]["sDesc"].ToString()) + "</sDesc>");
                    sb.Append("<sClientName>" + CStr.ParseXmlCompitible(dvItemRcLine[ri]["sClientName"].ToString()) + "</sClientName>");

					bool bCoupon = Convert.ToBoolean(dvItemRcLine[ri]["bCoupon"]);
					bool bHasAgent  = Convert.ToInt32(dvItemRcLine[ri]["iAgentId"]) > 0;

                    // The coupon rule is tested before the agent rule. A masked price is reported
                    // and totalled as 0, while its nights still count toward the totals.
                    if (bCoupon && !bShowCouponValue)
                    {
                        cPrice = 0;
                    }
                    else if (bHasAgent && bHideAgentValue_Clerk)
                    {
                        cPrice = 0;
                    }
                    else
                    {
                        cPrice = Convert.ToDecimal(dvItemRcLine[ri]["cPrice"]);
                    }

                    sb.Append("<cPrice>" + cPrice.ToString() + "</cPrice>");
                    iCurr = Convert.ToInt32(dvItemRcLine[ri]["iCurrency"]);
                    sb.Append("<iCurrency>" + iCurr.ToString() + "</iCurrency>");

                    iNights = Convert.ToInt32(dvItemRcLine[ri]["iNights"]);
                    sb.Append("<iNights>" + iNights.ToString() + "</iNights>");
                    sb.Append("<cfPrice>" + cPrice.ToString("N2") + "</cfPrice>");

                    //The Total
                    i = aCurrTtl.IndexOf(iCurr);
                    // The first time a currency appears, its slots are added with zero sums. For
                    // example, rows at (currency 1, 100, 2 nights), (currency 2, 50, 1 night) and
                    // (currency 1, 30, 3 nights) give totals of 130 and 5 nights for currency 1,
                    // and 50 and 1 night for currency 2.
                    if (i == -1)
                    {
                        aCurrTtl.Add(iCurr);
                        aPrice.Add(0);
                        aiNights.Add(0);
                    }
                    i = aCurrTtl.IndexOf(iCurr);
                    // The seed added above is a boxed int, so the price slot is converted to
                    // decimal before adding. The nights slot stays an int, which makes the direct
                    // cast work.
                    aPrice[i] = Convert.ToDecimal(aPrice[i]) + cPrice;
                    aiNights[i] = (int)(aiNights[i]) + iNights;

                    //The Total.End

                    try
                    {
                        // If the exchange-rate column is missing or null, the conversion throws
                        // and a rate of 1 is used, so the price counts unchanged in local
                        // currency.
                        cExchangeRate = Convert.ToDecimal(dvItemRcLine[ri]["cExchangeRate"]);
                    }
                    catch
                    {
                        cExchangeRate = 1;
                    }
                    cBrut = cPrice;                    
                    cPriceLocalCurrency = cBrut * cExchangeRate;

                    // The same converted amount goes into both the clerk total and the grand
                    // total. For example, a price of 50 at rate 3.5 adds 175 to each.
                    cPriceLocalCurrency_Total += cBrut * cExchangeRate;
                    cPriceLocalCurrency_Total_Grand += cBrut * cExchangeRate;

                    sb.Append("<cPriceLocalCurrency>" + cPriceLocalCurrency.ToString() + "</cPriceLocalCurrency>");
                    sb.Append("<fcPriceLocalCurrency>" + cPriceLocalCurrency.ToString("N2") + "</fcPriceLocalCurrency>");

                    sb.Append("</Table>");
                }
            }

            // The last clerk is not followed by a clerk change, so its totals and closing tag are
            // written here. If no rows were flagged, nothing is written.
            if (iClerkId_current >= 0)
            {
                for (i = 0; i < aPrice.Count; i++)
                {
                    sb.Append("<Total>");
                    sb.Append("<iCurrency>" + aCurrTtl[i].ToString() + "</iCurrency>");
                    sb.Append("<iNights>" + aiNights[i].ToString() + "</iNights>");
                        sb.Append("<cPrice>" + aPrice[i].ToString() + "</cPrice>");
                    sb.Append("<fcPrice>" + Convert.ToDecimal(aPrice[i]).ToString("N2") + "</fcPrice>");
                    sb.Append("</Total>");
                }

                sb.Append("<fcPriceLocalCurrency_Total>" + cPriceLocalCurrency_Total.ToString("N2") + "</fcPriceLocalCurrency_Total>");

                sb.Append("</Clerk>");
            }

            // The grand total uses the same tag name as the per-clerk totals but sits directly
            // under the root. It reads 0.00 when no rows were flagged.
            sb.Append("<fcPriceLocalCurrency_Total>" + cPriceLocalCurrency_Total_Grand.ToString("N2") + "</fcPriceLocalCurrency_Total>");

            sb.Append("</NewDataSet>");
            return sb.ToString();
        }


        //
        // This report shows for every sub item, the Lina and Adds for each one of the months of the year.
        public static String xmlIncomeRptGroupBy(bool bHeadOffice, EZdb.CMdb mdb, Int16 iItemId, eGroupBy_t eGroupBy, String sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
        {
            String s, sCommand;
            StringBuilder sb = new StringBuilder();
            DataSet ds;

            int iSubItemId, iIdx;
            int iRoomsQty = 0, iNights, iMonthOccupation, iMonth;
            Int16 iRoomId;
            decimal cValue_Lina, cValue_Adds;

            ArrayList aSIincome = new ArrayList();
            ArrayList aKeys = new ArrayList();//sub item and roomid(if group by)
            SI_MonthValues siMonthValues;

            // These arrays hold 12 report-wide monthly totals indexed by calendar month minus one.
            // They are filled from the query results below.
            Array aMonthTtlLina = Array.CreateInstance(typeof(decimal), 12), aMonthTtlAdds = Array.CreateInstance(typeof(decimal), 12);

            // The no-VAT columns are used only when the parameter's text equals the string form of
            // true.
            Boolean bRptsWithNoVat = mdb.GetParam("bRptsWithNoVat") == true.ToString();

            aSIincome = new ArrayList();
            aKeys = new ArrayList();

            // In sub-item mode, a head office lists every sub item of every item, including those
            // with zero quantity. Other callers list only this item's sub items that have a
            // positive quantity.
            if(eGroupBy == eGroupBy_t.SubItem)
            {
                s = "select iSubItemId, sName, iQty from SubItems";
                if (bHeadOffice == false)
                    s += " where iQty > 0 and iItemId = " + iItemId.ToString();
                s += " order by iSort, iSubItemId";
            }
            else
            {
                // In room mode, each sub item gets a room-0 row with sort -1, which orders it
                // first. That row is the fallback target for result rows whose room is not listed.
                s = "select iSubItemId, 0 as iRoomId, sName, '' as sRoomName, iQty, -1 as iSort from SubItems";
                s += " where iQty > 0 and iItemId = " + iItemId.ToString();
                s += " UNION ";
                // The left join adds one row per named room with quantity 1. A sub item with no
                // room names keeps room 0 and its own quantity.
                s += "select SI.iSubItemId, case when tbl.iRoomId is null then 0 else tbl.iRoomId end as iRoomId, SI.sName, case when tbl.sRoomName is null then '' else tbl.sRoomName end as sRoomName, case when tbl.iRoomId is null then SI.iQty else 1 end as iQty, case when tbl.iSort is null then 0 else tbl.iSort end as iSort from SubItems as SI left join tblSIRoomsNames as tbl on SI.iSubItemId = tbl.iSubItemId";
                s += " where iQty > 0 and SI.iItemId = " + iItemId.ToString();
                s += " order by iSort, iSubItemId";
            }
            
            ds = mdb.ds(s);

            // Each listed row gets one accumulator with two 12-slot arrays. Its key goes into
            // aKeys at the same index, so IndexOf on a key finds the matching accumulator.
            for (int ri = 0; ri < ds.Tables[0].Rows.Count; ri++)
            {
                siMonthValues = new SI_MonthValues();
                iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[ri]["iSubItemId"]);
                siMonthValues.iSubItemId = iSubItemId;
                siMonthValues.sName = ds.Tables[0].Rows[ri]["sName"].ToString();
                //add the sub item key
                if (eGroupBy == eGroupBy_t.SubItem)
                {
                    aKeys.Add(iSubItemId);
                    siMonthValues.iRoomId = 0;
                    siMonthValues.sRoomName = "";
                    siMonthValues.iQty = Convert.ToInt16(ds.Tables[0].Rows[ri]["iQty"]);
                }
                else
                {
                    // Room keys are text of the form "subitem;room", for example "12;3". Sub-item
                    // keys are plain ints, so the lookup must use the same form as the mode.
                    iRoomId = Convert.ToInt16(ds.Tables[0].Rows[ri]["iRoomId"]);
                    aKeys.Add(iSubItemId.ToString() + ";" + iRoomId.ToString());
                    siMonthValues.iRoomId = iRoomId;
                    siMonthValues.sRoomName = ds.Tables[0].Rows[ri]["sRoomName"].ToString();
                    // In room mode every listed row counts as one room toward iRoomsQty, whatever
                    // the iQty column holds.
                    siMonthValues.iQty = 1;
                }
                iRoomsQty += siMonthValues.iQty;

                siMonthValues.aMonthValues_Lina = Array.CreateInstance(typeof(decimal), 12);
                siMonthValues.aMonthValues_Adds = Array.CreateInstance(typeof(decimal), 12);

                aSIincome.Add(siMonthValues);
            }

            // Remarks are stripped before the template is split, so sections 6 and 7 are counted
            // on the stripped text.
            s = "RptKremmer";
            s = mdb.SQLQuery(s);
            s = mdb.RemoveRemarks(s);

            s = s.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            s = s.Replace("@iItemId", iItemId.ToString());
            s = s.Replace("@iLang", Convert.ToInt32(eLang).ToString());
            String[] ss;
            String sCommand_Lines;
            String sCommand_Adds;
            int sPos;

                ss = s.Split('~');
                // Section 6 gives monthly line values. The sub-item column, and in room mode the
                // room column, is injected after SELECT and grouped on, so there is one result row
                // per key.
                sCommand_Lines = ss[6];
                if (eGroupBy == eGroupBy_t.SubItem)
                {
                    sCommand_Lines = sCommand_Lines.Replace("SELECT", "SELECT R.iSubItemId, ");
                    sCommand_Lines += " GROUP BY R.iSubItemId";
                }
                else
                {
                    // A null room becomes 0 here so that it matches the room-0 fallback key built
                    // above.
                    sCommand_Lines = sCommand_Lines.Replace("SELECT", "SELECT R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end as iRoomId, ");
                    sCommand_Lines += " GROUP BY R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end";

                }

                // Only the part of section 7 before its first UNION is used. If UNION is absent,
                // or sits at the very start, the section stays whole.
                sCommand_Adds = ss[7];
                sPos = sCommand_Adds.IndexOf("UNION");
                if (sPos > 0)
                    sCommand_Adds = sCommand_Adds.Substring(0, sPos);
                if (eGroupBy == eGroupBy_t.SubItem)
                {
                    sCommand_Adds = sCommand_Adds.Replace("SELECT", "SELECT R.iSubItemId, ");
                    sCommand_Adds = sCommand_Adds.Replace("GROUP BY", "GROUP BY R.iSubItemId, ");
                }
                else
                {
                    sCommand_Adds = sCommand_Adds.Replace("SELECT", "SELECT R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end as iRoomId, ");
                    sCommand_Adds = sCommand_Adds.Replace("GROUP BY", "GROUP BY R.iSubItemId, case when R.iRoomId is null then 0 else R.iRoomId end, ");
                }


            // One pass per month, starting from dtStart and moving by whole months while before
            // dtEnd. For example, a start on the first of March with an end on the first of June
            // runs the passes for March, April and May.
            for(DateTime dt = dtStart; dt < dtEnd; dt = dt.AddMonths(1))
            {
                //Lina Cost
                sCommand = sCommand_Lines.Replace("@FirstDayOfMonth", dt.ToString("yyyy-MM-dd"));
                // Each pass queries the half-open range from dt to one month later. Both bounds
                // are substituted as plain dates.
                sCommand = sCommand.Replace("@LastDayOfMonth", dt.AddMonths(1).ToString("yyyy-MM-dd"));

                ds = mdb.ds(sCommand);
                for (int di = 0; di < ds.Tables[0].Rows.Count; di++)
                {
                    if (eGroupBy == eGroupBy_t.SubItem)
                    {
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[di]["iSubItemId"]);
                        // Every key returned by the query must be in the list built above. An
                        // index of -1 would make the accumulator lookup below throw.
                        iIdx = aKeys.IndexOf(iSubItemId);
                    }
                    else
                    {
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[di]["iSubItemId"]);
                        iRoomId = Convert.ToInt16(ds.Tables[0].Rows[di]["iRoomId"]);
                        iIdx = aKeys.IndexOf(iSubItemId.ToString() + ";" + iRoomId.ToString());
                        // A room that is not listed falls back to the sub item's room-0 row.
                        if (iIdx == -1)//if not found with this particular room, then there was an issue with SubItemQtyDate, which now was check before entering to the function and it was resolves so now this shouldn't rise
                        {
                            iIdx = aKeys.IndexOf(iSubItemId.ToString() + ";0");
                        }
                    }
                    
                    // The slot comes from the calendar month alone, so passes for the same month
                    // in different years write to the same slot.
                    iMonth = dt.Month;
                    if (!bRptsWithNoVat)
                        cValue_Lina = Convert.ToDecimal(ds.Tables[0].Rows[di]["cLina"]);
                    else
                        cValue_Lina = Convert.ToDecimal(ds.Tables[0].Rows[di]["cLina_NoVat"]);

                    // The month total adds each row's value. The per-key slot is assigned instead,
                    // so it keeps only the last value written to that slot.
                    aMonthTtlLina.SetValue(Convert.ToDecimal(aMonthTtlLina.GetValue(iMonth - 1)) + cValue_Lina, iMonth - 1);
                    siMonthValues = (SI_MonthValues)aSIincome[iIdx];
                    siMonthValues.aMonthValues_Lina.SetValue(cValue_Lina, iMonth - 1);
                }

                //Commision
                sCommand = sCommand_Adds.Replace("@FirstDayOfMonth", dt.ToString("yyyy-MM-dd"));
                sCommand = sCommand.Replace("@LastDayOfMonth", dt.AddMonths(1).ToString("yyyy-MM-dd"));

                ds = mdb.ds(sCommand);
                for (int di = 0; di < ds.Tables[0].Rows.Count; di++)
                {
                    if (eGroupBy == eGroupBy_t.SubItem)
                    {
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[di]["iSubItemId"]);
                        iIdx = aKeys.IndexOf(iSubItemId);
                    }
                    else
                    {
                        iSubItemId = Convert.ToInt32(ds.Tables[0].Rows[di]["iSubItemId"]);
                        iRoomId = Convert.ToInt16(ds.Tables[0].Rows[di]["iRoomId"]);
                        iIdx = aKeys.IndexOf(iSubItemId.ToString() + ";" + iRoomId.ToString());
                        if (iIdx == -1)//if not found with this particular room, then there was an issue with SubItemQtyDate, which now was check before entering to the function and it was resolves so now this shouldn't rise
                        {
                            iIdx = aKeys.IndexOf(iSubItemId.ToString() + ";0");
                        }
                    }
                    iMonth = dt.Month;
                    if (!bRptsWithNoVat)
                    {
                        cValue_Adds = Convert.ToDecimal(ds.Tables[0].Rows[di]["cAdds"]);
                        iNights = Convert.ToInt32(ds.Tables[0].Rows[di]["iNights"]);
                        iMonthOccupation = Convert.ToInt32(ds.Tables[0].Rows[di]["iMonthOcuupation"]);

                        // The add-on value is pro-rated by the share of nights falling in this
                        // month, and zero nights gives 0. For example, 300 over 6 nights with 2
                        // nights in the month gives 100.
                        cValue_Adds = iNights == 0 ? 0 : cValue_Adds * iMonthOccupation / iNights;
                    }
                    else
                    {
                        cValue_Adds = Convert.ToDecimal(ds.Tables[0].Rows[di]["cAdds_NoVat"]);
                        iNights = Convert.ToInt32(ds.Tables[0].Rows[di]["iNights"]);
                        iMonthOccupation = Convert.ToInt32(ds.Tables[0].Rows[di]["iMonthOcuupation"]);

                        cValue_Adds = iNights == 0 ? 0 : cValue_Adds * iMonthOccupation / iNights;
                    }

                    // Unlike line values, add-on values are added into both the month total and
                    // the per-key slot.
                    aMonthTtlAdds.SetValue(Convert.ToDecimal(aMonthTtlAdds.GetValue(iMonth - 1)) + cValue_Adds, iMonth - 1);
                    siMonthValues = (SI_MonthValues)aSIincome[iIdx];
                    siMonthValues.aMonthValues_Adds.SetValue(
                        Convert.ToDecimal(siMonthValues.aMonthValues_Adds.GetValue(iMonth - 1)) + cValue_Adds,
                        iMonth - 1);
                }
            }

            sb.Append("<NewDataSet>");

            sb.Append("<bIncome_0_Occupancy_1>0</bIncome_0_Occupancy_1>");
            sb.Append("<sRptName>" + CStr.ParseXmlCompitible(sRptName) + "</sRptName>");

            // dtEnd is exclusive, so one day is subtracted to find the last month included. For
            // example, an end on the first of June lists months 3 to 5.
            s = "select iMonth, sDesc, iDays from Months where iLang = " + Convert.ToInt32(eLang).ToString() + " and iMonth >= " + dtStart.Month.ToString() + " and iMonth <= " + dtEnd.AddDays(-1).Month.ToString() + " order by iMonth";
            ds = mdb.ds(s);
            sb.Append("<Months>");
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sb.Append("<Month>");
                sb.Append("<iMonth>" + ds.Tables[0].Rows[i]["iMonth"].ToString() + "</iMonth>");
                sb.Append("<sMonth>" + ds.Tables[0].Rows[i]["sDesc"].ToString() + "</sMonth>");
                sb.Append("</Month>");
            }
            sb.Append("</Months>");

            sb.Append("<Income>");

            // Accumulators are written in the order the listing query returned them, one SubItem
            // element each.
            for (int i = 0; i < aSIincome.Count; i++)
            {
                siMonthValues = (SI_MonthValues)aSIincome[i];
                sb.Append("<SubItem>");

                sb.Append("<iSubItemId>" + siMonthValues.iSubItemId.ToString() + "</iSubItemId>");
                if (eGroupBy == eGroupBy_t.SubItem)
                {
                    sb.Append("<sSubItemName>" + CStr.ParseXmlCompitible(siMonthValues.sName) + "</sSubItemName>");
                }
                else
                {
                    // In room mode the display name joins the sub-item name and room name with " -
                    // ". The separator is left out when there is no room name.
                    sb.Append("<sSubItemName>" + CStr.ParseXmlCompitible(siMonthValues.sName + (siMonthValues.sRoomName.Length > 0 ? " - " : "") + siMonthValues.sRoomName) + "</sSubItemName>");
                }
                // All 12 months are always written for each key, whatever the date range. Months
                // outside the range stay 0.
                for (int mi = 0; mi < 12; mi++)
                {
                    sb.Append("<Table>");
                    sb.Append("<iMonth>" + (mi + 1).ToString() + "</iMonth>");
                    sb.Append("<cLina>" + siMonthValues.aMonthValues_Lina.GetValue(mi).ToString() + "</cLina>");
                    sb.Append("<cAdds>" + siMonthValues.aMonthValues_Adds.GetValue(mi).ToString() + "</cAdds>");
                    sb.Append("</Table>");
                }

                sb.Append("</SubItem>");
            }

            sb.Append("<Total>");
            // iRoomsQty counts listed quantities in sub-item mode and listed rows in room mode, as
            // accumulated above.
            sb.Append("<iRoomsQty>" + iRoomsQty.ToString() + "</iRoomsQty>");
            for (int mi = 0; mi < 12; mi++)
            {
                sb.Append("<Table>");
                sb.Append("<iMonth>" + (mi + 1).ToString() + "</iMonth>");
                sb.Append("<cLina>" + aMonthTtlLina.GetValue(mi) .ToString()+ "</cLina>");
                sb.Append("<cAdds>" + aMonthTtlAdds.GetValue(mi).ToString() + "</cAdds>");
                sb.Append("</Table>");
            }
            sb.Append("</Total>");

            sb.Append("</Income>");

            sb.Append("</NewDataSet>");

            return sb.ToString();
        }
    }
}
