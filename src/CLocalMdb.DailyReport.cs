/*
 * Builds report data for a hospitality system from SQL templates that `_mdb.SQLQuery` returns.
 * Each template holds several statements separated by "~"; a call picks one by index and fills its
 * "@name" placeholders, or its {n} slots, by plain text substitution. `dsDeposit` returns deposit
 * rows with fields copied in from their invoice headers. `xmlDailyReport` concatenates one XML
 * string covering check-ins, services, check-outs, stays, notices, maintenance, remarks and free
 * rooms. `dsRptInquiries` turns inquiry lines into a flat table of display strings. The methods
 * share no state beyond the `_mdb` object, whose `bKeepConnOpen` flag two of them set for the
 * length of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EZMisc;
using EZCommon;
using EZdb;
using MidaLia;
using EZBrain;
using EZInvoice;
using EZResMgr;
using System.Xml;

namespace MidaLia
{
    public static partial class CLocalMdb
    {



        /// <summary>
        /// Loads deposit rows with the ninth "~" statement of the "Deposit" template, then fills
        /// each row's invoice columns from the matching InvoiceHeader row. The head-office flag and
        /// the two item ids in the query come from `_Token`; `iDepositId` and `iHPIndex` come from
        /// the arguments. On any exception the method returns whatever `ds` holds at that point:
        /// null if the main query failed, or the set with the rows already enriched.
        /// </summary>
        public static DataSet dsDeposit(CInfoToken _Token, EZdb.CMdb _mdb, bool bHeadOffice, short iInvoiceItemId, short iResItemId, int iDepositId, short iHPIndex)
        {
            DataSet ds = null;
            string sQuery;

            sQuery = _mdb.SQLQuery("Deposit");
            sQuery = sQuery.Split(Convert.ToChar("~"))[8];


            // Replacement is literal text substitution, so each placeholder name must appear in
            // the template exactly as written here.
            sQuery = sQuery.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
            sQuery = sQuery.Replace("@iResItemId", _Token.iItemId.ToString());
            sQuery = sQuery.Replace("@iInvoiceItemId", _Token.Item.iInvoiceItemId.ToString());
            sQuery = sQuery.Replace("@iDepositId", iDepositId.ToString());
            sQuery = sQuery.Replace("@iHPIndex", iHPIndex.ToString());

            

            try
            {
                // Set before the per-row header queries and cleared in the finally block, so it is
                // reset on every exit path, including the early returns.
                _mdb.bKeepConnOpen = true;

                ds = _mdb.ds(sQuery);

                // One extra query per deposit row, keyed by the row's own `iItemId` and
                // `iInvoiceInternalKey`. Example: a row with item 3 and key 1200 reads the header
                // where iItemId = 3 and iInvoiceInternalKey = 1200.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    Int16 iInvoiceItemId2 = Convert.ToInt16(dr["iItemId"]);
                    int iInvoiceInternalKey = Convert.ToInt32(dr["iInvoiceInternalKey"]);
                    sQuery = string.Format("select iInvoiceType, iInvoiceId, dtCreated, iResItemId, iCashRegistrNo from InvoiceHeader where iItemId = {0} and iInvoiceInternalKey = {1}", iInvoiceItemId2, iInvoiceInternalKey);

                    DataSet dshead = _mdb.ds(sQuery);
                    // Takes the first header row without checking for one; a deposit with no
                    // header throws, which ends the loop and returns the set as enriched so far.
                    DataRow dr2 = dshead.Tables[0].Rows[0];
                    dr["iInvoiceType"] = dr2["iInvoiceType"];
                    dr["iInvoiceId"] = dr2["iInvoiceId"];
                    dr["dtCreated"] = dr2["dtCreated"];
                    dr["iResItemId"] = dr2["iResItemId"];
                    // A register number that cannot be converted to an int, such as a database
                    // null, is stored as 0 instead of failing the row.
                    try
                    {
                        dr["iCashRegistrNo"] = Convert.ToInt32(dr2["iCashRegistrNo"]);
                    }
                    catch
                    {
                        dr["iCashRegistrNo"] = 0;
                    }
                }
                return ds;
            }
            catch
            {
                return ds;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }

        }

        
        /// <summary>
        /// Returns the daily report for `dtDate` as an XML string under `&lt;root&gt;`, or "" if
        /// any step throws (the error is logged first). The parameter `iItemId` is overwritten
        /// inside the check-in loop and restored after it, so later sections see the requested
        /// value. The sections are appended in a fixed order, and the flags read from the saved
        /// column selection decide which optional sections are built.
        /// </summary>
        public static string xmlDailyReport(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, bool bHeadOffice, Int16 iItemId, DateTime dtDate)
        {
            string sQuery, sQueryNotices;
            System.Xml.XmlDocument xDoc;
            System.Text.StringBuilder sb;
            DataSet ds;
            DataRow dr;

            DataSet ds2;
            DataRow dr2;
            int p_iOrderId = 0;
            int p_iOrderId2 = 0;
            Int16 iLineType = 0;
            int iResLineId = 0;
            Int16 iInvoiceItemId = 0;

            // Shared by the statistics call and the client lookups in the daily services section.
            EZCommon.BCDBInterface iDB = new CDBInterface(_mdb);
             MidaLia.MyClasses.CRptCols o_Cols = new MidaLia.MyClasses.CRptCols();
           
            try
            {
                _mdb.bKeepConnOpen = true;

                // The saved column selection is a string setting. A null setting is treated as
                // empty, and both an empty setting and one that fails to parse fall back to the
                // defaults from `ColsSelection`.
                string s_Cols = _mdb.GetParamLong(_Token.iItemId, "DailyRpt_Edt");
                if (s_Cols == null) s_Cols = "";
                if (s_Cols.Length > 0)
                {
                    o_Cols = new MyClasses.CRptCols();
                    try
                    {
                        o_Cols.FromString(s_Cols);
                    }
                    catch
                    {
                        o_Cols = new MidaLia.Forms.ColsSelection(_Token, _mdb, "DailyRpt_Edt").GetDefaultCols("DailyRpt_Edt");
                    }
                }
                else
                {
                    MidaLia.Forms.ColsSelection fColsSelection = new MidaLia.Forms.ColsSelection(_Token, _mdb, "DailyRpt_Edt");
                    o_Cols = fColsSelection.GetDefaultCols("DailyRpt_Edt");
                }


                // Each flag is true when its key is present in the selected columns. Daily
                // services, on stay, remark and free rooms are built only when their flag is set.
                // Check-in, check-out, notices and room maintenance are always built, and their
                // flags are only passed on in the XML.
                bool bShowPeopleOnSite = o_Cols.lstColls.ContainsKey("iPeopleOnSite"); ;
                bool bShowDailyServicies = o_Cols.lstColls.ContainsKey("iDailyServicies");
                bool bShowCheckinToday = o_Cols.lstColls.ContainsKey("iCheckInToday");
                bool bShowCheckout = o_Cols.lstColls.ContainsKey("iCheckout today");
                bool bShowOnStay = o_Cols.lstColls.ContainsKey("iStay");
                bool bShowFreeRooms = o_Cols.lstColls.ContainsKey("iFreeRooms");
                bool bShowNoticesForToday = o_Cols.lstColls.ContainsKey("iNoticesForToday");
                bool bShowRoomMaintenance = o_Cols.lstColls.ContainsKey("iRoomMaintenance");
                bool bShowRemark = o_Cols.lstColls.ContainsKey("iRemark");

                xDoc = new System.Xml.XmlDocument();
                xDoc.CreateXmlDeclaration("1.0", "utf-8", null);

                sQuery = _mdb.SQLQuery("ReservationList");
                // Removing both markers uncomments whatever the template encloses between them, so
                // the daily-report parts of the reservation list query become active SQL.
                sQuery = sQuery.Replace("/*For_RptDaily", "");
                sQuery = sQuery.Replace("For_RptDaily*/", "");
                // Must run before the "@bHeadOffice" replacement. "@bHeadOffice" is a prefix of
                // "@bHeadOfficeStation", so doing the shorter one first would turn
                // "@bHeadOfficeStation" into "1Station".
                sQuery = sQuery.Replace("@bHeadOfficeStation", bHeadOffice ? "1" : "0");
                sQuery = sQuery.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");


                // The replacements above are done on the whole template before the third "~"
                // statement is selected; the ones below apply only to that statement.
                sQuery = sQuery.Split(Convert.ToChar("~"))[2];
                sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                sQuery = sQuery.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                // Uses the machine's current date, not the report date.
                sQuery = sQuery.Replace("@dtToday", DateTime.Now.ToString("yyyy-MM-dd"));

                // For_RtpDaily: Start
                ds = _mdb.ds(sQuery);


                // Fills the name columns in place on the reservation rows before they are written
                // out in the check-in section.
                for (int i = 0; ds != null && ds.Tables.Count > 0 && i < ds.Tables[0].Rows.Count; i++)
                {
                    dr = ds.Tables[0].Rows[i];
                    Int16 iRowItemId = Convert.ToInt16(dr["iItemId"]);
                    int iRoomClientId = Convert.ToInt32(dr["iRoomClientId"]);
                    int iOClientId = Convert.ToInt32(dr["iOClientId"]);
                    // The room's client wins when its id is positive; otherwise the order's client
                    // is used. Example: iRoomClientId 0 and iOClientId 42 give 42.
                    int iClientId = iRoomClientId > 0 ? iRoomClientId : iOClientId;
                    CClientLight cl = null;


                    // The client object is keyed by the parent item of the row's item, not by the
                    // report's item, and its name and phone are read after `iClientId` is set.
                    cl = new CClientLight(_Token.GetItem(iRowItemId).iParentItemId, new EZdb.CDBInterface(_mdb));
                    cl.iClientId = iClientId;
                    dr["sClientFullName"] = cl.sFullName;
                    dr["sClientTel"] = cl.sTel1;

                    int iPayClientId = Convert.ToInt32(dr["iPayClientId"]);
                    // A payer name is filled only for a positive payer id; other rows keep
                    // whatever the query returned in `sPayFullName`.
                    if (iPayClientId > 0)
                    {
                        cl = new CClientLight(_Token.GetItem(iRowItemId).iParentItemId, new CDBInterface(_mdb));
                        cl.iClientId = iPayClientId;
                        dr["sPayFullName"] = cl.sFullName;
                    }
                }


                // The @bHeadOffice and @iItemId placeholders are replaced across the whole notices
                // template before any of its "~" statements is picked later, so every statement
                // split from it carries these values.
                sQueryNotices = _mdb.SQLQuery("NoticesLst");
                sQueryNotices = sQueryNotices.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sQueryNotices = sQueryNotices.Replace("@iItemId", iItemId.ToString());

                // For_RtpDaily: End
                sb = new System.Text.StringBuilder();

                //
                //      General
                //
                sb.Append("<root>");

                // The element is written only for head office; otherwise it is absent, not "0".
                if (bHeadOffice)
                {
                    sb.Append("<bHeadOffice>1</bHeadOffice>");
                }

                // Language
                sb.Append("<iLang>" + Convert.ToInt16(_Token.eLang).ToString() + "</iLang>");

                // `ToShortDateString` follows the current culture, so the date text here differs
                // between machines with different regional settings.
                sb.Append("<dtDate>" + dtDate.ToShortDateString() + "</dtDate>");

                // Flags are written as "1" or "0" so that whatever consumes the XML can show or
                // hide sections, including the ones that are always built.
                sb.Append("<bShow_PeopleOnSite>" + (bShowPeopleOnSite ? "1" : "0") + "</bShow_PeopleOnSite>");
                sb.Append("<bShow_DailyServicies>" + (bShowDailyServicies ? "1" : "0") + "</bShow_DailyServicies>");
                sb.Append("<bShow_CheckInToday>" + (bShowCheckinToday ? "1" : "0") + "</bShow_CheckInToday>");
                sb.Append("<bShow_Checkout>" + (bShowCheckout ? "1" : "0") + "</bShow_Checkout>");
                sb.Append("<bShow_OnStay>" + (bShowOnStay ? "1" : "0") + "</bShow_OnStay>");
                sb.Append("<bShow_FreeRooms>" + (bShowFreeRooms ? "1" : "0") + "</bShow_FreeRooms>");
                sb.Append("<bShow_NoticesForToday>" + (bShowNoticesForToday ? "1" : "0") + "</bShow_NoticesForToday>");
                sb.Append("<bShow_RoomMaintenance>" + (bShowRoomMaintenance ? "1" : "0") + "</bShow_RoomMaintenance>");
                sb.Append("<bShow_Remark>" + (bShowRemark ? "1" : "0") + "</bShow_Remark>");


                //
                // Daily Services
                //
                if (bShowDailyServicies)
                {


                    // The services rows come from income statistics for one day, from `dtDate` to
                    // `dtDate` plus one day, and are reshaped into table `t3`.
                    EZBrain.CStat2 cStat2 = new EZBrain.CStat2(iDB, _Token.eLang);

                    EZCommon.cStat2_ReportType_e enum_eReport_Type = EZCommon.cStat2_ReportType_e.eSummaryOrdersHeadersOnly;
                    bool bLockReport = true; // Must be true, otherwise security violation.
                    bool bDeleted = false; // No
                    bool bCancelled = false; // No
                    bool bCreditInvoice = false; // No
                    Dictionary<int, CClient> d_Client = new Dictionary<int, CClient>();
                    DataSet ds_Stat2 = cStat2.dsIncomeDetails(0, _Token.iItemId, _Token.iItemBranchId, "", dtDate, dtDate.AddDays(1), enum_eReport_Type, bDeleted, bLockReport, bCancelled, bCreditInvoice, 0, -99);

                    DataSet ds3 = new DataSet();

                    DataTable t3 = new DataTable("Table");
                    ds3.Tables.Add(t3);
                    t3.Columns.Add("iItemId", typeof(Int16));
                    t3.Columns.Add("iExtraId", typeof(Int16));
                    t3.Columns.Add("iSubItemId", typeof(int));
                    t3.Columns.Add("iRoomId", typeof(Int16));
                    t3.Columns.Add("iClientId", typeof(int));
                    t3.Columns.Add("sSubItemName", typeof(string));
                    t3.Columns.Add("sClientFullName", typeof(string));
                    t3.Columns.Add("sAdds", typeof(string));
                    t3.Columns.Add("iQty_Adults", typeof(double));
                    t3.Columns.Add("iQty_Childs", typeof(double));
                    t3.Columns.Add("iOrderId", typeof(int));
                    t3.Columns.Add("sAddsRemark", typeof(string));

                    // Copies one statistics row into `t3` per source row, splitting the total
                    // quantity into adults and children.
                    foreach (DataRow dr1 in ds_Stat2.Tables[0].Rows)
                    {
                        DataRow dr3 = t3.NewRow();
                        dr3["iItemId"] = dr1["iItemId"];
                        dr3["iOrderId"] = dr1["iOrderId"];
                        dr3["iExtraId"] = dr1["iExtraId"];
                        dr3["iSubItemId"] = dr1["iSubItemId"];
                        dr3["iClientId"] = dr1["iClientId"];
                        dr3["iRoomId"] = dr1["iRoomId"];
                        int iQty = Convert.ToInt32(dr1["iQty"]);
                        int iQty_Childs = Convert.ToInt32(dr1["iQty_Childs"]);
                        // Adults are the total minus children. Example: iQty 5 with iQty_Childs 2
                        // gives 3 adults and 2 children.
                        dr3["iQty_Adults"] = iQty - iQty_Childs;
                        dr3["iQty_Childs"] = iQty_Childs;
                        dr3["sAdds"] = dr1["sDeptDesc"];
                        dr3["sAddsRemark"] = dr1["sAddsRemark"];
                        int iClientId = Convert.ToInt32(dr1["iClientId"]);
                        CClient o_Client;
                        // The dictionary caches filled clients, so each client id is filled once
                        // per report, however many service rows it has.
                        if (d_Client.ContainsKey(iClientId))
                            o_Client = d_Client[iClientId];
                        else
                        {
                            o_Client = new CClient(_mdb);
                            o_Client.Fill(iDB, iItemId, iClientId);
                            d_Client.Add(iClientId, o_Client);

                        }
                        // If reading the name throws, the row keeps an empty `sClientFullName` and
                        // is still added.
                        try
                        {
                            dr3["sClientFullName"] = o_Client.sFullName;
                        }
                        catch
                        {
                        }
                        t3.Rows.Add(dr3);
                    }


                    // Builds an id-to-name map of sub-items and then names each row with a
                    // positive `iSubItemId`. A duplicate id in the list, or a row id missing from
                    // it, throws. The empty catch then stops the naming pass, and later rows are
                    // left without `sSubItemName`, but the section is still written.
                    try
                    {
                        DataSet ds4 = _mdb.dsSubItemList(bHeadOffice, iItemId);
                        Dictionary<int, String> d_List = new Dictionary<int, string>();
                        foreach (DataRow r in ds4.Tables[0].Rows)
                        {
                            d_List.Add(Convert.ToInt32(r["iSubItemId"]), r["sName"].ToString());
                        }
                        foreach (DataRow r in ds3.Tables[0].Rows)
                        {
                            if (Convert.ToInt32(r["iSubItemId"]) > 0)
                            {
                                r["sSubItemName"] = d_List[Convert.ToInt32(r["iSubItemId"])];
                            }
                        }
                    }
                    catch
                    {
                    }

                    // `GetXml` wraps the table in a root named "NewDataSet", and this renames it
                    // to "DailyServicies".
                    sb.Append(ds3.GetXml().Replace("NewDataSet", "DailyServicies"));
                }


                //
                // Checkin
                //

                sb.Append("<CheckIn>");
                // Keeps the requested item id, because the loop below reuses `iItemId` for each
                // row's item and other sections need the original value.
                Int16 iReqItemId = iItemId;

                // Writes one `<Table>` per order, relying on all rows of an order being adjacent.
                // Example: order ids 5, 5, 7. The first row opens Table 5 and adds its room,
                // order-level adds and notices. The second row adds only a second Room. The third
                // row closes Table 5 and opens Table 7.
                for (int j = 0; ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && j < ds.Tables[0].Rows.Count; j++)
                {
                    dr = ds.Tables[0].Rows[j];
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    p_iOrderId = Convert.ToInt32(dr["iOrderId"]);
                    iLineType = Convert.ToInt16(dr["iLineType"]);

                    if (p_iOrderId != p_iOrderId2)
                    {
                        // Closes the previous order's element only if one was opened, that is,
                        // when the previous id was non-zero. A new id of 0 opens nothing.
                        if (p_iOrderId2 != 0) sb.Append("</Table>");
                        if (p_iOrderId != 0)
                        {
                            sb.Append("<Table>");

                            sb.Append("<iItemId>" + dr["iItemId"].ToString() + "</iItemId>");
                            sb.Append("<iOrderId>" + dr["iOrderId"].ToString() + "</iOrderId>");
                            sb.Append("<iLineType>" + dr["iLineType"].ToString() + "</iLineType>");
                            sb.Append("<iCheckInOut>" + dr["iCheckInOut"].ToString() + "</iCheckInOut>");
                            sb.Append("<iClientId>" + dr["iUserId"].ToString() + "</iClientId>");
                            sb.Append("<sClientFullName>" + CStr.ParseXmlCompitible(dr["sClientFullName"].ToString()) + "</sClientFullName>");
                            sb.Append("<sClientTel>" + dr["sClientTel"].ToString().Replace("&", "&amp;") + "</sClientTel>");
                            // The flag is "1" whenever the remark text is non-empty, alongside the
                            // text itself.
                            sb.Append("<bRemark>" + (dr["sRemark"].ToString().Length > 0 ? "1" : "0") + "</bRemark>");
                            sb.Append("<sResRemark>" + CStr.ParseXmlCompitible(dr["sRemark"].ToString()) + "</sResRemark>");
                            sb.Append("<bPrivateRemark>" + (dr["sPrivateRemark"].ToString().Length > 0 ? "1" : "0") + "</bPrivateRemark>");
                            sb.Append("<sPrivateRemark>" + CStr.ParseXmlCompitible(dr["sPrivateRemark"].ToString()) + "</sPrivateRemark>");
                            sb.Append("<iPayClientId>" + dr["iPayClientId"].ToString() + "</iPayClientId>");
                            sb.Append("<sPayFullName>" + CStr.ParseXmlCompitible(dr["sPayFullName"].ToString()) + "</sPayFullName>");
                        }
                    }
                    if (p_iOrderId != 0)
                    {

                        iResLineId = Convert.ToInt32(dr["iResLineId"]);
                        // Rows whose `iResLineId` is 99 get no Room element; adds stored under 99
                        // or null are written once per order by the order-level query below.
                        if (iResLineId != 99)
                        {

                            sb.Append("<Room>");

                            sb.Append("<iSubItemId>" + dr["iSubItemId"].ToString() + "</iSubItemId>");
                            sb.Append("<sSubItemName>" + CStr.ParseXmlCompitible(dr["sSubItemName"].ToString()) + "</sSubItemName>");
                            sb.Append("<sRoomName>" + CStr.ParseXmlCompitible(dr["sRoomName"].ToString()) + "</sRoomName>");
                            sb.Append("<iRoomClientId>" + dr["iRoomClientId"].ToString() + "</iRoomClientId>");
                            sb.Append("<sClientFullName>" + CStr.ParseXmlCompitible(dr["sUserName"].ToString()) + "</sClientFullName>");
                            sb.Append("<iAdults>" + dr["iAdults"].ToString() + "</iAdults>");
                            sb.Append("<iChilds>" + dr["iChilds"].ToString() + "</iChilds>");
                            sb.Append("<iInfants>" + dr["iInfants"].ToString() + "</iInfants>");
                            // The room remark and the operation remark are joined with a single
                            // space, so the element holds one space even when both are empty.
                            sb.Append("<sRemark>" + CStr.ParseXmlCompitible(dr["sRoomRemark"].ToString()) + " " + CStr.ParseXmlCompitible(dr["sOperationRemark"].ToString()) + "</sRemark>");
                            sb.Append("<iNights>" + dr["iNights"].ToString() + "</iNights>");
                            sb.Append("<iNight>" + dr["iNight"].ToString() + "</iNight>");

                            // Adds for this room line. The adult quantity falls back to `iQty`
                            // when `iQty_Adult` is null, and children fall back to 0. A `dtValue`
                            // equal to 2000-01-01 is shown as the order's start date instead, and
                            // all dates use SQL Server style 103, dd/mm/yyyy.
                            sQuery = "SELECT A.iLineId, A.sAdds, case when A.iQty_Adult is null then A.iQty else A.iQty_Adult end as iQty1, case when A.iQty_Child is null then 0 else A.iQty_Child end as iChildsQty, case when A.sRemark is null then '' else A.sRemark end as sRemark, ";
                            sQuery += " case when A.dtValue = '2000-01-01' then convert(nvarchar(30), O.dtStart, 103) else convert(nvarchar(30), A.dtValue, 103) end as dtValue";
                            sQuery += " FROM Adds as A inner join Orders as O on O.iItemId = A.iItemId and O.iOrderId = A.iOrderId and O.iLineType = A.iLineType";
                            sQuery += " WHERE A.iItemId = @iItemId AND A.iLineType = 0 AND A.iOrderId = @iOrderId AND A.iResLineId = @iResLineId AND A.iLineStatus = 1";
                            sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                            sQuery = sQuery.Replace("@iOrderId", p_iOrderId.ToString());
                            sQuery = sQuery.Replace("@iResLineId", iResLineId.ToString());
                            ds2 = _mdb.ds(sQuery);

                            // The count element is written even when it is 0, while the `<Adds>`
                            // wrapper is written only when rows exist.
                            sb.Append("<iAdds>" + ds2.Tables[0].Rows.Count.ToString() + "</iAdds>");
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                sb.Append("<Adds>");
                                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                                {
                                    dr2 = ds2.Tables[0].Rows[i];
                                    sb.Append("<Add>");
                                    sb.Append("<iLineId>" + dr2["iLineId"].ToString() + "</iLineId>");
                                    sb.Append("<sAdds>" + CStr.ParseXmlCompitible(dr2["sAdds"].ToString()) + "</sAdds>");
                                    sb.Append("<iQty>" + dr2["iQty1"].ToString() + "</iQty>");
                                    sb.Append("<iChildsQty>" + dr2["iChildsQty"].ToString() + "</iChildsQty>");
                                    sb.Append("<sRemark>" + CStr.ParseXmlCompitible(dr2["sRemark"].ToString()) + "</sRemark>");
                                    sb.Append("<dtValue>" + dr2["dtValue"].ToString() + "</dtValue>");
                                    sb.Append("</Add>");
                                }
                                sb.Append("</Adds>");

                            }


                            sb.Append("</Room>");
                        }

                        // True only on the first row of a new order, so order-level adds are
                        // written once per order, after that row's Room.
                        if (p_iOrderId != p_iOrderId2)
                        {
                            sQuery = "SELECT A.iLineId, A.sAdds, case when A.iQty_Adult is null then A.iQty else A.iQty_Adult end as iQty1, case when A.iQty_Child is null then 0 else A.iQty_Child end as iChildsQty, case when A.sRemark is null then '' else A.sRemark end as sRemark, ";
                            sQuery += " case when A.dtValue = '2000-01-01' then convert(nvarchar(30), O.dtStart, 103) else convert(nvarchar(30), A.dtValue, 103) end as dtValue";
                            sQuery += " FROM Adds as A inner join Orders as O on O.iItemId = A.iItemId and O.iOrderId = A.iOrderId and O.iLineType = A.iLineType";
                            // Same shape as the room query, but it selects adds with `iResLineId`
                            // 99 or null, the ones not tied to a specific room line.
                            sQuery += " WHERE A.iItemId = @iItemId AND A.iLineType = 0 AND A.iOrderId = @iOrderId AND (A.iResLineId = 99 OR A.iResLineId is null) AND A.iLineStatus = 1";
                            sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                            sQuery = sQuery.Replace("@iOrderId", p_iOrderId.ToString());
                            ds2 = _mdb.ds(sQuery);

                            sb.Append("<iAdds>" + ds2.Tables[0].Rows.Count.ToString() + "</iAdds>");
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                sb.Append("<Adds>");
                                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                                {
                                    dr2 = ds2.Tables[0].Rows[i];
                                    sb.Append("<Add>");
                                    sb.Append("<iLineId>" + dr2["iLineId"].ToString() + "</iLineId>");
                                    sb.Append("<sAdds>" + CStr.ParseXmlCompitible(dr2["sAdds"].ToString()) + "</sAdds>");
                                    sb.Append("<iQty>" + dr2["iQty1"].ToString() + "</iQty>");
                                    sb.Append("<iChildsQty>" + dr2["iChildsQty"].ToString() + "</iChildsQty>");
                                    sb.Append("<sRemark>" + CStr.ParseXmlCompitible(dr2["sRemark"].ToString()) + "</sRemark>");
                                    sb.Append("<dtValue>" + dr2["dtValue"].ToString() + "</dtValue>");
                                    sb.Append("</Add>");
                                }
                                sb.Append("</Adds>");
                            }

                        }

                        // Order-specific notices come from the third "~" statement of the notices
                        // template, also written once per order. The row's line type fills
                        // "@iOrderType".
                        if (p_iOrderId != p_iOrderId2)
                        {

                            sQuery = sQueryNotices;
                            sQuery = sQuery.Split(Convert.ToChar("~"))[2];
                            sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                            sQuery = sQuery.Replace("@iOrderId", p_iOrderId.ToString());
                            sQuery = sQuery.Replace("@iOrderType", iLineType.ToString());
                            ds2 = _mdb.ds(sQuery);

                            sb.Append("<iNotices>" + ds2.Tables[0].Rows.Count.ToString() + "</iNotices>");
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                sb.Append("<Notices>");
                                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                                {
                                    dr2 = ds2.Tables[0].Rows[i];
                                    sb.Append("<Notice>");
                                    sb.Append("<iNoticeId>" + dr2["iNoticeId"].ToString() + "</iNoticeId>");
                                    sb.Append("<sText>" + CStr.ParseXmlCompitible(dr2["sText"].ToString()) + "</sText>");
                                    sb.Append("</Notice>");
                                }
                                sb.Append("</Notices>");
                            }
                        }
                    }

                    // Remembers this row's order id, so that the next row can tell whether it
                    // starts a new order.
                    p_iOrderId2 = p_iOrderId;

                }
                // Closes the last order's element. If the reservation set had no rows,
                // `p_iOrderId` is still 0 and nothing is written.
                if (p_iOrderId != 0) sb.Append("</Table>");
                // Restores the requested item id, which the loop above overwrote with each row's
                // item.
                iItemId = iReqItemId;

                sb.Append("</CheckIn>");

                //
                // Checkout Today
                //
                ds = _mdb.dsDailyRpt_CheckOutList(bHeadOffice,(int)iItemId,iInvoiceItemId,dtDate);
                sb.Append(ds.GetXml().Replace("NewDataSet", "CheckOut"));

                //
                // On Stay
                //
                if (bShowOnStay)
                {
                    // The on-stay list uses the second "~" statement of the "CheckOutList"
                    // template, with "@iItemBranchId" filled from `iInvoiceItemId` (0).
                    sQuery = _mdb.SQLQuery("CheckOutList");
                    sQuery = sQuery.Split(Convert.ToChar("~"))[1];
                    sQuery = sQuery.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                    sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                    sQuery = sQuery.Replace("@iItemBranchId", iInvoiceItemId.ToString());
                    sQuery = sQuery.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                    ds = _mdb.ds(sQuery);
                    sb.Append(ds.GetXml().Replace("NewDataSet", "OnStay"));
                }

                // Day notices from two statements of the notices template go into one `<Notices>`
                // element. The first statement is filtered by item and date; the second has only
                // "@dtDate" filled and adds client, jumping and time fields.
                sQuery = sQueryNotices;
                sQuery = sQuery.Split(Convert.ToChar("~"))[0];
                sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
                sQuery = sQuery.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));

                sb.Append("<Notices>");
                ds = _mdb.ds(sQuery);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dr = ds.Tables[0].Rows[i];
                        sb.Append("<Notice>");
                        sb.Append("<iItemId>" + dr["iItemId"].ToString() + "</iItemId>");
                        sb.Append("<iNoticeId>" + dr["iNoticeId"].ToString() + "</iNoticeId>");
                        sb.Append("<sText>" + CStr.ParseXmlCompitible(dr["sText"].ToString()) + "</sText>");
                        try
                        {
                            int.Parse(dr["iOrderId"].ToString());
                        }
                        catch
                        {
                        }
                        sb.Append("<iOrderId>" + dr["iOrderId"].ToString() + "</iOrderId>");
                        sb.Append("<iOrderType>" + dr["iOrderType"].ToString() + "</iOrderType>");
                        // `iLineType` repeats the value of `iOrderType`.
                        sb.Append("<iLineType>" + dr["iOrderType"].ToString() + "</iLineType>");
                        sb.Append("<sSubItemName>" + CStr.ParseXmlCompitible(dr["sSubItemName"].ToString()) + "</sSubItemName>");
                        // The room name is read from the `sRoomName1` column but written as
                        // `sRoomName`.
                        sb.Append("<sRoomName>" + CStr.ParseXmlCompitible(dr["sRoomName1"].ToString()) + "</sRoomName>");
                        sb.Append("</Notice>");
                    }
                }


                sQuery = sQueryNotices;
                sQuery = sQuery.Split(Convert.ToChar("~"))[1];
                sQuery = sQuery.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));

                ds = _mdb.ds(sQuery);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        dr = ds.Tables[0].Rows[i];
                        sb.Append("<Notice>");
                        sb.Append("<iItemId>" + dr["iItemId"].ToString() + "</iItemId>");
                        sb.Append("<iNoticeId>" + dr["iNoticeId"].ToString() + "</iNoticeId>");
                        sb.Append("<sText>" + CStr.ParseXmlCompitible(dr["sText"].ToString()) + "</sText>");
                        sb.Append("<iOrderId>" + dr["iOrderId"].ToString() + "</iOrderId>");
                        sb.Append("<iOrderType>" + dr["iOrderType"].ToString() + "</iOrderType>");
                        sb.Append("<iLineType>" + dr["iOrderType"].ToString() + "</iLineType>");
                        sb.Append("<iClientId>" + dr["iClientId"].ToString() + "</iClientId>");
                        // `bJumping` is converted to a boolean and written as "1" or "0"; a value
                        // that cannot be converted throws and ends the whole report with "".
                        sb.Append("<bJumping>" + (Convert.ToBoolean(dr["bJumping"]) ? "1" : "0") + "</bJumping>");
                        sb.Append("<sTime>" + dr["sTime"].ToString()  + "</sTime>");
                        sb.Append("</Notice>");
                    }
                }

                sb.Append("</Notices>");

                // Room Maintenance
                // Rooms in Maintenance on the report date.
                sQuery = _mdb.SQLQuery("RoomMaintenance");
                // Room maintenance is always built, using the fourth "~" statement of the
                // "RoomMaintenance" template. The head-office flag and the item id here come from
                // `_Token`, not from the method's parameters.
                sQuery = sQuery.Split(Convert.ToChar("~"))[3];
                sQuery = sQuery.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                sQuery = sQuery.Replace("@iItemId", _Token.iItemId.ToString());
                sQuery = sQuery.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));

                // Room id 0, by-status "1" and status "0" are fixed filter values for this report.
                sQuery = sQuery.Replace("@iRoomId", "0");
                // By Status
                sQuery = sQuery.Replace("@bByStatus", "1");
                sQuery = sQuery.Replace("@bStatus", "0");

                ds = _mdb.ds(sQuery);
                sb.Append(ds.GetXml().Replace("NewDataSet", "RoomMaint"));

                // The remark for a day is stored with reference type 5 and keyed by the day
                // number, counted from 2000-01-01.
                if (bShowRemark)
                {
                    // A head-office station reads the remark stored under the parent item; any
                    // other station reads the one under its own item.
                    sQuery = "select sRemark from tblRemarks where ((@bHeadOfficeStation = 1 and iItemId = @iParentItemId) or (@bHeadOfficeStation = 0 and iItemId = @iItemId)) and iRefType = 5 and iRefId = @idtDate";
                    sQuery = sQuery.Replace("@bHeadOfficeStation", _Token.bHeadOfficeStation ? "1" : "0");
                    sQuery = sQuery.Replace("@iItemId", _Token.iItemId.ToString());
                    sQuery = sQuery.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                    // The day number is the whole days between 2000-01-01 and `dtDate`. Example:
                    // 2000-01-11 gives 10.
                    sQuery = sQuery.Replace("@idtDate", ((dtDate - Convert.ToDateTime("2000-01-01")).Days).ToString());
                    // A missing remark becomes "", which still yields one empty Line below.
                    string sRemark = _mdb.ExecuteScaler(sQuery);
                    if (sRemark == null) sRemark = "";
                    // Newlines become "~" so that a single-character split breaks the text into
                    // lines. Example: "a\nb" writes two `DayRemark` elements, "a" and "b".
                    sRemark = sRemark.Replace("\n", "~");
                    string[] sLines = sRemark.Split(Convert.ToChar("~"));
                    for (int i = 0; i < sLines.Length; i++)
                    {
                        sb.Append("<DayRemark><Line>");
                        sb.Append(CStr.ParseXmlCompitible(sLines[i]));
                        sb.Append("</Line></DayRemark>");
                    }
                }

                if (bShowFreeRooms)
                {
                    String sXmlFreeRooms;
                    sXmlFreeRooms = "";

                    sXmlFreeRooms += "<FreeRooms>";

                    // The vacancy object is built for the token's item, not for the `iItemId`
                    // argument.
                    EZResMgr.CSubItems_and_Rooms_Vacancy o_Vacancy = new EZResMgr.CSubItems_and_Rooms_Vacancy(_Token, _mdb, _Token.iItemId);

                    // Line type 0, for the window from `dtDate` until 30 minutes before the next
                    // day. Example: 2024 style date at 00:00 runs to 23:30 of the same day.
                    o_Vacancy.Fill((EZCommon.eOrderLineType_t)0, 0, dtDate, (dtDate.AddDays(1D)).AddMinutes(-30D), 0);

                    for (int i = 0; i < o_Vacancy.lstSubItems.Count; i++)
                    {
                        EZCommon.CSubItem o_Item = o_Vacancy.lstSubItems[i];
                        for (int j = 0; j < o_Item.lstRooms.Count; j++)
                        {
                            EZCommon.CRoom o_Room = o_Item.lstRooms[j];
                            // Only rooms flagged vacant in that window are listed; each is named
                            // "sub-item - room".
                            if (o_Room.bVacancy)
                            {
                                sXmlFreeRooms += "<FreeRoom>";
                                // The sort key written is the room id.
                                sXmlFreeRooms += "<iRoomSort>" + o_Room.iRoomId.ToString() + "</iRoomSort>";
                                sXmlFreeRooms += "<sRoomName>" + CStr.ParseXmlCompitible(o_Item.sName) + " - " + CStr.ParseXmlCompitible(o_Room.sRoomName) + "</sRoomName>";
                                sXmlFreeRooms += "</FreeRoom>";
                            }
                        }
                    }
                    sXmlFreeRooms += "</FreeRooms>";


                    sb.Append(sXmlFreeRooms);
                }

                sb.Append("</root>");
                return sb.ToString();
            }
            catch (Exception ex2)
            {
                // Any failure in any section discards all XML built so far; callers get "" and the
                // error is only logged.
                CLogger.LogErr("xmkDailyReport dtDate:" + dtDate.ToShortDateString(), ex2);
                return "";
            }
            finally
            {
                // Runs after both the return and the catch, so the flag is cleared however the
                // method ends.
                _mdb.bKeepConnOpen = false;
            }
        }



        /// <summary>
        /// Builds a six-column table describing inquiry lines between two dates, with one extra
        /// query per line for its details. If a line's detail query returns nothing, the method
        /// returns at once with the rows added so far, and later lines are dropped.
        /// </summary>
        public static DataSet dsRptInquiries(EZdb.CMdb mdb, CInfoToken Token, DateTime dtStart, DateTime dtEnd, int iNextStatus, string sClosed)
        {
            string sSql = mdb.SQLQuery("Misc").Split(Convert.ToChar("~"))[43];
            // The 44th "~" statement of the "Misc" template is a format string. Parent item, start
            // date, end date, `iNextStatus` and `sClosed` fill its {0} to {4} slots, and `sClosed`
            // is inserted as given.
            sSql = string.Format(sSql, Token.iParentItemId, dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"), iNextStatus, sClosed);
            
            DataSet ds = mdb.ds(sSql);
            
            DataTable t = new DataTable("Table");
            t.Columns.Add("dtUpdate", typeof(DateTime));
            t.Columns.Add("sStatus", typeof(string));
            t.Columns.Add("sReason", typeof(string));
            t.Columns.Add("sSummary", typeof(string));
            t.Columns.Add("sClientName", typeof(string));
            t.Columns.Add("sClerk", typeof(string));

            DataSet retDs = new DataSet();
            retDs.Tables.Add(t);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The detail statement is taken once, outside the loop, and copied for each line
                // with "@iLineId" and "@iItemId" filled in.
                string squeryline = mdb.SQLQuery("Marketing").Split(Convert.ToChar("~"))[9];
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string squery = squeryline.Replace("@iLineId", dr["iLineId"].ToString());
                    squery = squery.Replace("@iItemId", Token.iParentItemId.ToString());
                    DataSet ds3 = mdb.ds(squery);

                    // Returns from the method, not just skipping this line, so one missing detail
                    // ends the whole table.
                    if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0) return retDs;


                    CClientLight cl = new CClientLight(Token.iParentItemId, new CDBInterface(mdb));
                    cl.iClientId = Convert.ToInt32(ds3.Tables[0].Rows[0]["iClientId"]);

                    string sStatus = string.Empty;
                    // Status "0" shows the translated word "open" and "255" shows "close". Any
                    // other value is looked up in tblStatus for MarketingLines and stays empty
                    // when not found.
                    if (ds3.Tables[0].Rows[0]["iStatus"].ToString() == "0")
                    {
                        sStatus = Token.Dictionary.Translate("open", Token.eLang);
                    }
                    else if (ds3.Tables[0].Rows[0]["iStatus"].ToString() == "255")
                    {
                        sStatus = Token.Dictionary.Translate("close", Token.eLang);
                    }
                    else
                    {
                        squery = string.Format("SELECT sDesc FROM tblStatus WHERE iStatusId = {0} AND sTblName = 'MarketingLines'", ds3.Tables[0].Rows[0]["iStatus"]);
                        DataSet ds4 = mdb.ds(squery);
                        if (ds4 != null && ds4.Tables[0].Rows.Count > 0)
                        {
                            sStatus = ds4.Tables[0].Rows[0]["sDesc"].ToString();
                        }
                    }

                    string sReason = string.Empty;
                    // A reason is looked up only when the line's `iNextStatus` is not empty;
                    // otherwise `sReason` stays empty.
                    if (!string.IsNullOrEmpty(dr["iNextStatus"].ToString()))
                    {
                        squery = string.Format("SELECT sDesc FROM tblStatus WHERE iStatusId = {0} AND sTblName = 'MarketingLines.Reasons'", dr["iNextStatus"].ToString());
                        DataSet ds5 = mdb.ds(squery);
                        if (ds5 != null && ds5.Tables[0].Rows.Count > 0)
                        {
                            sReason = ds5.Tables[0].Rows[0]["sDesc"].ToString();
                        }
                    }

                    DateTime dtStatus = DateTime.Parse(dr["dtStatus"].ToString());
                    string sUpdate = dtStatus.ToShortDateString();
                    // The time is shown in front of the date only when it is not midnight.
                    // Example: a status at 14:30 becomes the short time, a space, then the short
                    // date, both in the current culture's format.
                    if (dtStatus.Hour != 0 || dtStatus.Minute != 0)
                    {
                        sUpdate = string.Format("{0} {1}", dtStatus.ToShortTimeString(), sUpdate);
                    }

                    string sClerkName = string.Empty;
                    // The clerk is looked up among the users of `iRealParentItemId`, while the
                    // client above is looked up under `iParentItemId`.
                    squery = string.Format("SELECT sFullName FROM Users WHERE iUserId = {0} AND iItemId = {1}", dr["iClerkId"].ToString(), Token.iRealParentItemId);
                    DataSet ds6 = mdb.ds(squery);
                    if (ds6 != null && ds6.Tables[0].Rows.Count > 0)
                    {
                        sClerkName = ds6.Tables[0].Rows[0]["sFullName"].ToString();
                    }

                    // Values are added by position, so this order must match the column order
                    // defined above.
                    t.Rows.Add(new object[] { sUpdate, sStatus, sReason, dr["sSummary"], cl.sFullName, sClerkName });
                }
            }

            return retDs;
        }

    }

}
