/*
 * Static helpers on the partial CLocalMdb class that cover coupon lines, day-use stays, reports
 * and some small file and Excel utilities. Most methods branch on the token's application mode. In
 * local mode they build SQL text by replacing @-placeholders and run it through the CMdb instance.
 * In web mode they call CWebService and then start replication on another thread.
 * DayUse_Extent_CheckOut acts only in two short windows each hour and pushes the check-out of
 * running day-use stays forward before clearing their paid flags. dsRptServices merges order
 * extras and cash-register invoice lines into one table of totals per extra.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;
using EZCommon;
using EZdb;
//using MidaLiaMessages;   // nothing of it is used
using EZBrain;
using EZMisc;
using EZResMgr;
using EZInvoice;
using MidaLia.MyClasses;

namespace MidaLia
{
    static public partial class CLocalMdb
    {
        /// <summary>
        /// Appends one line to the given file and returns false instead of throwing when any step
        /// of opening or writing fails.
        /// </summary>
        static public bool LogExec(string sFileName, string sLine)
        {
            bool bExec = true;

            try
            {
                // File.AppendText creates the file if it does not exist, so the first call for a
                // new path needs no setup.
                using (StreamWriter sw = File.AppendText(sFileName))
                {
                    sw.WriteLine(sLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch { bExec = false; }

            return bExec;
        }

        /// <summary>
        /// Reads every row of the worksheet named Sheet1 of the file at sFilePath into a new
        /// DataSet. Returns null after logging when the file cannot be opened or read.
        /// </summary>
        static public System.Data.DataSet ExcelData(string sFilePath)
        {
            System.Data.DataSet ds = new DataSet();

            try
            {
                OleDbCommand cmdExcel = new OleDbCommand();

                OleDbDataAdapter oda = new OleDbDataAdapter();

                // The Jet 4.0 provider with Excel 8.0 extended properties handles the older binary
                // workbook format. A sheet with any other name than Sheet1 makes the select fail
                // and leads to the null result.
                using (OleDbConnection cnnxls = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + sFilePath + "; Extended Properties =Excel 8.0;"))
                {

                cnnxls.Open();

                OleDbCommand cmdTable = new OleDbCommand("SELECT * FROM [Sheet1$]", cnnxls);

                OleDbDataAdapter oDataAdpt = new OleDbDataAdapter(cmdTable);

                ds = new System.Data.DataSet();

                // Fill creates one table in ds, named by the adapter, with columns taken from the
                // sheet's header row as the provider reads it.
                oDataAdpt.Fill(ds);
                }
            }
            catch (Exception x)
            {
                CLogger.LogErr("Import Excel Clients", x);
                // A null return, not an empty DataSet, is the error signal, so callers must test
                // for null before touching Tables.
                ds = null;
            }            

            return ds;
        }

        /// <summary>
        /// Sets the coupon number, and optionally the validity end, on one coupon line. Both paths
        /// do nothing for an empty coupon number, and the method then returns true.
        /// </summary>
        static public bool UpdCouponLine(CInfoToken _Token, CMdb _mdb, short iItemId, int iCouponInternalKey, string sCouponNo, DateTime dtValidEnd)
        {
            bool bSuccess = true;
            if (_Token.eAppMode == AppMode.Local)
            {
                if (sCouponNo.Length > 0)
                {
                    string SQL;

                    // The fixed early date works as a "no date" marker, so the validity end is
                    // written only when the caller passes a later date. Otherwise the stored end
                    // date is kept.
                    if (dtValidEnd > Convert.ToDateTime("2001-01-01"))
                    {
                        SQL = "update CouponLines set sCouponNo = '@sCouponNo', dtValidEnd = '@dtValidEnd' where iItemId = @iItemId and iCouponInternalKey = @iCouponInternalKey";
                    }
                    else
                    {
                        SQL = "update CouponLines set sCouponNo = '@sCouponNo' where iItemId = @iItemId and iCouponInternalKey = @iCouponInternalKey";
                    }

                    SQL = SQL.Replace("@iItemId", iItemId.ToString());
                    SQL = SQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());
                    // Single quotes are doubled because the number is placed inside a quoted SQL
                    // string literal. For example, O'Neil becomes O''Neil.
                    SQL = SQL.Replace("@sCouponNo", sCouponNo.Replace("'", "''"));
                    SQL = SQL.Replace("@dtValidEnd", dtValidEnd.ToString("yyyy-MM-dd"));

                    // Only the local path reports a real outcome. In web mode bSuccess stays true
                    // whatever the service does.
                    bSuccess = _mdb.ExecuteSQL(SQL);
                }                
            }
            else
            {
                if (sCouponNo.Length > 0)
                {
                    CWebService WS = new CWebService(_Token);
                    // The web call reuses the insert-or-update service method. It passes the
                    // coupon key and number, fixed values for the other fields, and the early
                    // marker date as the second date.
                    WS.InsUpdCouponLines(iItemId, -1, -1, iCouponInternalKey, sCouponNo, (short)99, 0, 0, dtValidEnd, Convert.ToDateTime("2001-01-01"), 0);

                    // Replication is started on another thread after the service call, so the
                    // local copy may lag behind the server when this method returns.
                    CDoRepl.ReplOnDiferentThread(_Token);
                }


            }//is web

            return bSuccess;
        }//UpdCouponLine

        /// <summary>
        /// Marks a coupon line as removed by setting its iStatus to 0 rather than deleting the row.
        /// In web mode it sends an empty coupon number with status 0 through the same service
        /// method, then starts replication.
        /// </summary>
        static public bool DelCouponLine(CInfoToken _Token, CMdb _mdb, short iItemId, int iCouponInternalKey)
        {
            bool bSuccess = true;
            if (_Token.eAppMode == AppMode.Local)
            {
                string SQL = "update CouponLines set iStatus = 0 where iItemId = @iItemId and iCouponInternalKey = @iCouponInternalKey";

                SQL = SQL.Replace("@iItemId", iItemId.ToString());
                SQL = SQL.Replace("@iCouponInternalKey", iCouponInternalKey.ToString());

                bSuccess = _mdb.ExecuteSQL(SQL);
            }
            else
            {
                CWebService WS = new CWebService(_Token);
                WS.InsUpdCouponLines(iItemId, -1, -1, iCouponInternalKey, "", 0, 0, 0, Convert.ToDateTime("2001-01-01"), Convert.ToDateTime("2001-01-01"), 0);

                CDoRepl.ReplOnDiferentThread(_Token);
            }//is web

            return bSuccess;
        }//DelCouponLine

        static public bool bHasSchedActivities_DateAdds(CMdb _mdb, short iItemId, int iOrderId, short iResLineId)
        {
            return bHasSchedActivities_DateAdds(_mdb, iItemId, iOrderId, iResLineId, false);
        }

        /// <summary>
        /// Passes false for bInResOnly, so the given reservation line is always checked first.
        /// </summary>
        static public bool bHasSchedActivities_DateAdds(CMdb _mdb, short iItemId, int iOrderId, short iResLineId, bool bInRoomOnly)
        {
            return bHasSchedActivities_DateAdds(_mdb, iItemId, iOrderId, iResLineId, bInRoomOnly, false);
        }

        static public bool bHasSchedActivities_DateAdds(CMdb _mdb, short iItemId, int iOrderId, short iResLineId, bool bInRoomOnly, bool bInResOnly)
        {
            string SQL;
            int iQty = 0;
            if (!bInResOnly)
            {
                SQL = "select count(iLineId) from Adds as A " +
                      "inner join Activities as  ACT on A.iItemId = ACT.iItemId and A.iLineId = ACT.iAddsLineId " +
                      "where A.iItemId = @iItemId and A.iLineType = 0 and A.iOrderId = @iOrderId and A.iResLineId = @iResLineId and A.iLineStatus = 1 and ACT.iStatus > 0";

                SQL = SQL.Replace("@iItemId", iItemId.ToString());
                SQL = SQL.Replace("@iOrderId", iOrderId.ToString());
                SQL = SQL.Replace("@iResLineId", iResLineId.ToString());

                // ExecuteScaler returns the count, which Convert.ToInt32 turns into the number of
                // matching activity rows.
                iQty = Convert.ToInt32(_mdb.ExecuteScaler(SQL));
            }

            if (!bInRoomOnly && iQty == 0)
            {
                SQL = "select count(iLineId) from Adds as A " +
                      "inner join Activities as  ACT on A.iItemId = ACT.iItemId and A.iLineId = ACT.iAddsLineId " +
                      "where A.iItemId = @iItemId and A.iLineType = 0 and A.iOrderId = @iOrderId and A.iResLineId = @iResLineId and A.iLineStatus = 1 and ACT.iStatus > 0";

                SQL = SQL.Replace("@iItemId", iItemId.ToString());
                SQL = SQL.Replace("@iOrderId", iOrderId.ToString());
                // This query is the same as the first one except that the reservation line is
                // fixed to 99 instead of the caller's line.
                SQL = SQL.Replace("@iResLineId", "99");

                iQty = Convert.ToInt32(_mdb.ExecuteScaler(SQL));
            }

            return iQty > 0;
        }

        /// <summary>
        /// Builds the translated yearly vacancy report as XML from a CVacancyMap filled for the
        /// token's item and branch over the date range.
        /// </summary>
        static public string xmlRptYearlyVacancy(CInfoToken _Token, CMdb _mdb, short iItemId, int iSubItemId, DateTime dtStart, DateTime dtEnd)
        {
            string sRptName = _mdb.Translate("YearlyVacancy", _Token.eLang);

            if (dtStart.Day > 1)
            {
                // Moves the start back to the first of its month. For example, day 17 gives
                // AddDays(-17 + 1), which is minus 16, and the date lands on day 1.
                dtStart = dtStart.AddDays((-1) * dtStart.Day + 1);
            }

            CVacancyMap VacancyMap = new CVacancyMap();
            // Init must run before Fill, and Fill before sXML, because the map is prepared, then
            // filled, then rendered.
            VacancyMap.Init(_mdb, _Token.iItemId, _Token.iItemBranchId);
            VacancyMap.Fill(dtStart, dtEnd);

            return VacancyMap.sXML(sRptName);
        }

        /// <summary>
        /// Extends the check-out of running day-use stays to the current half hour, saves the
        /// changed rooming lines, and clears the paid flag on their reservations and orders.
        /// Returns true only when called inside a working window, even if nothing changed.
        /// </summary>
        static public bool DayUse_Extent_CheckOut(CInfoToken _Token, CMdb _mdb, DateTime dtNow)
        {
            bool bReRead = false;
            CWebService WS = null;
            // Dropping the seconds leaves whole minutes, which lets the rounding loops below stop
            // on an exact :00 or :30.
            dtNow = dtNow.AddSeconds((-1) * dtNow.Second);

            // Work is done only in minutes 0 to 5 and 30 to 35 of each hour. For example, a call
            // at 14:07 returns false at once, while a call at 14:03 goes on.
            if ((dtNow.Minute >= 00 && dtNow.Minute <= 05) || (dtNow.Minute >= 30 && dtNow.Minute <= 35))
            {
                bReRead = true;

                // The statement is the segment at index 18 of the "Misc" query text split on '~'.
                // Its @dtDate placeholder becomes today's date.
                string SQL = _mdb.SQLQuery("Misc").Split(new char[] { Convert.ToChar("~") })[18];
                SQL = SQL.Replace("@dtDate", dtNow.ToString("yyyy-MM-dd"));
                // For these three token item ids the query and the per-line decisions are also
                // written to the error log.
                if (_Token.iItemId == 1002 || _Token.iItemId == 5421 || _Token.iItemId == 5892)
                {
                    CLogger.LogErr("DayUse_Extent_CheckOut.Misc[18]: " + SQL);
                }

                DataSet ds = _mdb.ds(SQL);
                DataRow dr;
                short iItemInternalKey;
                int iOrderId;
                int iReservationsLineId;
                DateTime dtCheckIn;
                DateTime dtCheckOut;
                DateTime dtResCheckIn;
                DateTime dtResCheckOut;                
                short iOrderType = 0;

                CRoomingListLines oRooming = null;
                for (int r = 0; r < ds.Tables[0].Rows.Count; r++)
                {
                    dr = ds.Tables[0].Rows[r];

                    iItemInternalKey = Convert.ToInt16(dr["iItemId"]);
                    // Rows for items the token does not know are skipped.
                    if (_Token.GetItem(iItemInternalKey) != null)
                    {
                        iOrderId = Convert.ToInt32(dr["iOrderId"]);
                        iReservationsLineId = Convert.ToInt32(dr["iLineId"]);

                        dtResCheckIn = Convert.ToDateTime(dr["dtStart"]);
                        // dtEnd holds the last night of the stay, so the real departure day is the
                        // next day. When the end is earlier than the start, the start day is used
                        // instead.
                        dtCheckOut = dtResCheckOut = Convert.ToDateTime(dr["dtEnd"]);
                        if (dtCheckOut < dtResCheckIn)
                        {
                            dtResCheckOut = dtResCheckIn;
                        }
                        else
                        {
                            dtResCheckOut = dtCheckOut.AddDays(1);
                        }


                        try
                        {
                            // Joins the stay date with the stored time text. Text that cannot be
                            // parsed falls back to the early marker date, and such rows are then
                            // left alone.
                            dtCheckIn = Convert.ToDateTime(dtResCheckIn.ToShortDateString() + " " + dr["sCheckInTime"].ToString());
                        }
                        catch (Exception)
                        {
                            dtCheckIn = Convert.ToDateTime("2001-01-01");
                        }

                        try
                        {
                            dtCheckOut = Convert.ToDateTime(dtResCheckOut.ToShortDateString() + " " + dr["sCheckOutTime"].ToString());
                        }
                        catch (Exception)
                        {
                            dtCheckOut = Convert.ToDateTime("2001-01-01");
                        }


                        if (dtCheckIn > Convert.ToDateTime("2001-01-01") && dtCheckOut > Convert.ToDateTime("2001-01-01"))
                        {
                            // Only check-outs from the last 181 minutes or later are extended.
                            // Older ones are logged as suspect and not touched.
                            if (dtCheckOut >= dtNow.AddMinutes(-181))
                            {
                                // A check-out still ahead of, or within 10 minutes of, the current
                                // time is pulled back to now minus 10. An older one moves 15
                                // minutes later before rounding.
                                if (dtCheckOut >= dtNow.AddMinutes(-10))
                                {
                                    dtCheckOut = dtNow.AddMinutes(-10);
                                }
                                else
                                {
                                    dtCheckOut = dtCheckOut.AddMinutes(15);
                                }

                                // Rounds the check-out up to the next :00 or :30, taking at most
                                // 29 steps.
                                while (!(dtCheckOut.Minute == 00 || dtCheckOut.Minute == 30))
                                {
                                    dtCheckOut = dtCheckOut.AddMinutes(1);
                                }

                                // dtNow is rounded down to :00 or :30 and stays rounded for later
                                // rows. Inside the working window this is always the start of the
                                // current half hour.
                                while (!(dtNow.Minute == 00 || dtNow.Minute == 30))
                                {
                                    dtNow = dtNow.AddMinutes(-1);
                                }

                                // Example at 14:03 with a check-out of 13:00. 13:00 is older than
                                // 13:53, so 15 minutes are added to give 13:15, which rounds up to
                                // 13:30. dtNow becomes 14:00, and since 14:00 >= 13:30, the stay
                                // is extended.
                                if (dtNow >= dtCheckOut)
                                {
                                    CRoomingListLine oRoomingListLine = null;
                                    CRoomingList oRoomingList = new CRoomingList();
                                    // WS is still null here until the first qualifying line in web
                                    // mode creates it, so earlier loads receive null.
                                    oRoomingList.LoadFromDB(_mdb, WS, iItemInternalKey, iOrderId, (eOrderLineType_t)iOrderType);
                                    // Both loops stop as soon as the line whose reservation line
                                    // id matches the row is found.
                                    for (int b = 0; oRoomingListLine == null && b < oRoomingList.lstBulks.Count; b++)
                                    {
                                        CRoomingList_BulkLine oBulkLine = (CRoomingList_BulkLine)oRoomingList.lstBulks[b];
                                        for (int l = 0; oRoomingListLine == null && l < oBulkLine.lstLines.Count; l++)
                                        {
                                            if (((CRoomingListLine)oBulkLine.lstLines[l]).iReservationsLineId == iReservationsLineId)
                                            {
                                                oRoomingListLine = (CRoomingListLine)oBulkLine.lstLines[l];
                                            }
                                        }
                                    }

                                    if (oRoomingListLine != null)
                                    {
                                        string err = "";

                                        // The log text is prepared only for the three ids above.
                                        // It is written after the outcome is known.
                                        if (_Token.iItemId == 1002 || _Token.iItemId == 5421 || _Token.iItemId == 5892)
                                        {
                                            err = "DayUse Staying - Auto Extention - ";
                                            err += " OrderId: " + iOrderId.ToString();
                                            err += " dtCheckIn: " + dtCheckIn.ToString("yyyy-MM-dd HH:mm:ss");
                                            err += " dtCheckOut: " + dtCheckOut.ToString("yyyy-MM-dd HH:mm:ss");

                                            err += " dtNow: " + dtNow.ToString("yyyy-MM-dd HH:mm:ss");
                                        }

                                        // The line keeps its original start date and check-in time
                                        // and gets the new check-out time.
                                        oRoomingListLine.sCheckInTime = dtCheckIn.ToString("HH:mm");
                                        oRoomingListLine.sCheckOutTime = dtCheckOut.ToString("HH:mm");
                                        oRoomingListLine.dtStart = dtResCheckIn;
                                        // dtEnd again holds the last night, the day before the
                                        // check-out date, with no time part.
                                        oRoomingListLine.dtEnd = Convert.ToDateTime(dtCheckOut.AddDays(-1).ToShortDateString());

                                        // Rebuilds the arrival and departure from the values just
                                        // written, so the check below tests what will be saved.
                                        DateTime dtStay = Convert.ToDateTime(oRoomingListLine.dtStart.ToShortDateString() + " " + oRoomingListLine.sCheckInTime);
                                        DateTime dtDep = Convert.ToDateTime(oRoomingListLine.dtEnd.AddDays(1).ToShortDateString() + " " + oRoomingListLine.sCheckOutTime);

                                        // Only a stay that ends after it starts is flagged for
                                        // update and queued. Anything else is logged with the "did
                                        // nothing" marker.
                                        if (dtStay < dtDep)
                                        {
                                            oRoomingListLine.bResNeedUpdate = true;

                                            if (_Token.eAppMode == AppMode.Web)
                                            {
                                                // One service object is created lazily and shared by
                                                // all later rows and by the batch save.
                                                if (WS == null)
                                                {
                                                    WS = new CWebService(_Token);
                                                }
                                            }
                                            if (oRooming == null)
                                            {
                                                oRooming = new CRoomingListLines(_Token.iItemId);
                                            }
                                            // The order id is stored next to each line, and it is
                                            // read back by index after the save.
                                            oRooming.Add(iOrderId, oRoomingListLine);
                                        }
                                        else
                                        {
                                            // For other items the error text is built here with a
                                            // fixed prefix, so every failed case is still logged.
                                            if (err.Length == 0)
                                            {
                                                err = "הארכה אוטומטית של שהות - ";
                                                err += " OrderId: " + iOrderId.ToString();
                                                err += " dtCheckIn: " + dtCheckIn.ToString("yyyy-MM-dd HH:mm:ss");

                                                err += " dtNow: " + dtNow.ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            err += "Error!! - did nothing";
                                        }

                                        if (err.Length > 0)
                                        {
                                            CLogger.LogErr(err);
                                        }
                                    }

                                }//dtNow >= dtCheckOut

                            }
                            else
                            {
                                // day use - what's wrong??
                                CLogger.LogErr("DayUse_Extent_CheckOut.bSomthingWrong: " + iItemInternalKey.ToString() + ", " + iReservationsLineId.ToString());
                            }
                        }

                    }//Item exists in Token
                }//ds

                if (oRooming != null && oRooming.Count > 0)
                {
                    // All collected lines are saved in one InsUpd call. Its result seeds bSuccess
                    // for the per-line loop.
                    bool bSuccess = oRooming.InsUpd(_Token, _mdb, WS, eOrderLineType_t.Normal_Order);

                    List<int> ids = new List<int>();

                    for (int l = 0; l < oRooming.Count; l++)
                    {
                        CRoomingListLine oLine = oRooming.lst[l];
                        // Each line is treated as belonging to the token's own item, not to the
                        // item from its source row.
                        iItemInternalKey = _Token.iItemId;
                        iOrderId = Convert.ToInt32(oRooming.lstiOrderIds[l]);
                        iReservationsLineId = oLine.iReservationsLineId;

                        if (_Token.eAppMode == AppMode.Web)
                        {
                            // In web mode each line is marked through the service with an empty id
                            // list. A result above zero counts as success.
                            bSuccess = WS.Res_Mark_Paid(iItemInternalKey, "Zero_ROOM", iOrderId, iReservationsLineId, ids.ToArray()) > 0;
                        }

                        // In local mode bSuccess carries over from InsUpd and from the previous
                        // line, so after one failure the later lines are skipped.
                        if (bSuccess)
                        {
                            // Clears bPaid and stamps dtRepl with the rounded current time so the
                            // change is picked up as a modified row.
                            SQL = string.Format("UPDATE Reservations SET bPaid = 0, dtRepl = '{3}' Where iItemId = {0} and iOrderId = {1} and iLineType = 0 and iLineId = {2}"
                                                , iItemInternalKey, iOrderId, iReservationsLineId, dtNow.ToString("yyyy-MM-dd HH:mm:ss"));

                            bSuccess = _mdb.ExecuteSQL(SQL);
                            SQL = string.Format("UPDATE Orders set bPaid = 0, dtRepl = '{2}' WHERE iItemId = {0} and iOrderId = {1} and iLineType = 0", iItemInternalKey, iOrderId, dtNow.ToString("yyyy-MM-dd HH:mm:ss"));
                            // The order is updated only after its reservation line update
                            // succeeded.
                            if (bSuccess)
                            {
                                bSuccess = _mdb.ExecuteSQL(SQL);
                            }
                        }

                    }//oRooming
                }//oRooming count
            }//Time valid
            
            return bReRead;
        }

        /// <summary>
        /// Uses the per-extra totals without grouping by packages and for no particular agent.
        /// </summary>
        static public DataSet dsRptServices(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iItemId, string sRpt, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            bool bByPackages = false;
            return dsRptServices(_Token, _mdb, bHeadOffice, iItemId, sRpt, sRptName, dtStart, dtEnd, bByPackages);
        }

        /// <summary>
        /// An agent id of 0 also makes the main overload include the cash-register invoice data.
        /// </summary>
        static public DataSet dsRptServices(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iItemId, string sRpt, string sRptName, DateTime dtStart, DateTime dtEnd, bool bByPackages)
        {
            short iAgentId = 0;
            return dsRptServices(_Token, _mdb, bHeadOffice, iItemId, sRpt, sRptName, dtStart, dtEnd, bByPackages, iAgentId);
        }

        /// <summary>
        /// Builds one table with a row per extra. The totals come from order income details (key
        /// prefix 1) and from cash-register invoice lines (key prefix 2). Returns null when any
        /// step of the aggregation throws.
        /// </summary>
        static public DataSet dsRptServices(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, short iItemId, string sRpt, string sRptName, DateTime dtStart, DateTime dtEnd, bool bByPackages, short iAgentId)
        {            
            DataSet dsFinal = null;

            string SQL = _mdb.SQLQuery("Statistics")
                .Replace("@bHeadOffice", bHeadOffice ? "1" : "0")
                .Replace("@iItemId", iItemId.ToString())
                .Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"))
                .Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"))
                .Split(new char[] { Convert.ToChar("~") })[4]
                
                .Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString())
                .Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString())
                .Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString());

            // bool.ToString() is "True", so only that exact parameter text turns on the totals
            // without VAT.
            bool bNoVat = _mdb.GetParam(iItemId, "bRptsWithNoVat") == true.ToString();

            CStat2 oStat2 = new CStat2(new CDBInterface(_mdb), _Token.eLang);
            cStat2_ReportType_e iTypes = cStat2_ReportType_e.All;
            bool bWithInvoiceLines = true;
            bool bSorted = false;
            bool bWithSubNameData = false;
            // The income details are read for the token's item and branch, with invoice lines
            // included and no sorting.
            DataSet dsIncomeDetails = oStat2.dsIncomeDetails(eFillSource_t.eFillSource_Web, _Token.iItemId, _Token.iItemBranchId, sRptName, dtStart, dtEnd, iTypes, bSorted, bWithInvoiceLines, bWithSubNameData, bByPackages);


            bool bWithOrderInfo = false;
            DataSet dsRptRevenueByInv = null;
            // With a nonzero agent, the invoice data stays null and only order extras are
            // reported.
            if (iAgentId == 0)
            {
                dsRptRevenueByInv = EZInvoice.CData.dsRptRevenueByInv(_Token, _mdb, _Token.bHeadOffice, _Token.Item.iInvoiceItemId, sRptName, dtStart, dtEnd, eIncludeCouponsAndMimushim_t.Or, bWithOrderInfo, _Token.iItemId);
            }

            // Any exception below, for example a missing cash repository for an item, discards all
            // partial results and returns null.
            try
            {
                Dictionary<String, RptServicesRow> lst = new Dictionary<string, RptServicesRow>();

                DataView dv = dsIncomeDetails.Tables[0].DefaultView;

                
                for (int r = 0; r < dv.Count; r++)
                {
                    DataRowView dr = dv[r];

                    int iExtraId = Convert.ToInt32(dr["iExtraId"]);

                    // Rows without an extra id are ignored.
                    if (iExtraId > 0)
                    {
                        // The prefix keeps order totals and cash-register totals for the same
                        // extra id in separate rows.
                        string sKey = "1~" + iExtraId.ToString();

                        if (!lst.ContainsKey(sKey))
                        {
                            RptServicesRow oRow = new RptServicesRow();
                            oRow.iItemId = Convert.ToInt16(dr["iItemId"]);
                            oRow.iExtraId = iExtraId;

                            CItemCashRepo CashRepo = (CItemCashRepo)_Token.CashRipo[oRow.iItemId];

                            CExtra oExtra = CashRepo.ExtrasList.GetExtraBy_iExtraId(iExtraId);
                            // When the cached list lacks the extra, a fresh list is loaded from
                            // the database for just that extra.
                            if (oExtra == null)
                            {
                                CExtrasList ExtrasList = new CExtrasList(new CDBInterface(_mdb), oRow.iItemId, _Token.GetItem(oRow.iItemId).iParentItemId, _Token.eLang);
                                ExtrasList.LoadFromDB(oRow.iItemId, Convert.ToInt16(iExtraId), _Token.eLang);

                                oExtra = ExtrasList.GetExtraBy_iExtraId(iExtraId);
                            }
                        
                            // A row is created only when the extra was found. Otherwise the lookup
                            // is retried for each later row with the same id.
                            if (oExtra != null)
                            {
                                oRow.iOrders1_CashRegister2 = 1;

                                int iOrderId = Convert.ToInt32(dr["iOrderId"]);
                                oRow.iExtraType = oExtra.iDeptId;
                                oRow.iSubDeptId = oExtra.iSubDeptId;
                                oRow.sAdds = oExtra.sDesc;
                                oRow.cCost = oExtra.cCost;

                                try
                                {                                    
                                    // Department types 2 and 3 are reported under department 1.
                                    if (oRow.iExtraType == 2 || oRow.iExtraType == 3)
                                    {
                                        oRow.iExtraType = 1;
                                    }
                                    oRow.sDeptDesc = CashRepo.DeptsList.GetDept_ByDeptId(oRow.iExtraType).sDesc;
                                }
                                catch (Exception ex)
                                {
                                    // A missing department gives an empty description, and the row
                                    // is still kept.
                                    oRow.sDeptDesc = "";
                                }

                                try
                                {
                                    // A failed sub-department lookup leaves sSubDeptDesc unset, so
                                    // the output cell stays empty.
                                    oRow.sSubDeptDesc = CashRepo.DeptsList.GetDept_ByDeptId(oRow.iSubDeptId).sDesc;
                                }
                                catch (Exception ex)
                                {
                                }

                                lst.Add(sKey, oRow);
                            }
                        }

                        RptServicesRow r2;
                        // Rows whose extra could not be found add nothing to any total.
                        if (!lst.TryGetValue(sKey, out r2)) continue;
                        decimal cExtra = Convert.ToDecimal(dr["cExtras"]);
                        int iQty = Convert.ToInt32(dr["iQty"]);

                        // Amounts and quantities from all matching rows add up under one key.
                        r2.cAdds += cExtra;
                        r2.iQty += iQty;

                                              
                    }//iExtraId > 0
                }//for r

                



                if (dsRptRevenueByInv != null)
                {
                    dv = dsRptRevenueByInv.Tables[0].DefaultView;
                    // Only cash-register lines with a reference type above 1 are read.
                    dv.RowFilter = "iRefType > 1 and bCashReg=1";

                    for (int r = 0; r < dv.Count; r++)
                    {
                        DataRowView dr = dv[r];

                        short iRefType = Convert.ToInt16(dr["iRefType"]);
                        if (Convert.ToBoolean(dr["bCashReg"]) && iRefType != 1)
                        {
                            int iExtraId = Convert.ToInt32(dr["iItemInternalKey"]);
                            // The invoice line's item key acts as the extra id, and the item comes
                            // from iResItemId.
                            string sKey = "2~" + iExtraId.ToString();

                            if (!lst.ContainsKey(sKey))
                            {
                                RptServicesRow oRow = new RptServicesRow();
                                oRow.iOrders1_CashRegister2 = 2;
                                oRow.iItemId = Convert.ToInt16(dr["iResItemId"]);
                                oRow.iExtraId = iExtraId;

                                CItemCashRepo CashRepo = (CItemCashRepo)_Token.CashRipo[oRow.iItemId];

                                CExtra oExtra = CashRepo.ExtrasList.GetExtraBy_iExtraId(iExtraId);
                                if (oExtra == null)
                                {
                                    CExtrasList ExtrasList = new CExtrasList(new CDBInterface(_mdb), oRow.iItemId, _Token.GetItem(oRow.iItemId).iParentItemId, _Token.eLang);
                                    ExtrasList.LoadFromDB(oRow.iItemId, Convert.ToInt16(iExtraId), _Token.eLang);

                                    oExtra = ExtrasList.GetExtraBy_iExtraId(iExtraId);
                                }


                                if (oExtra != null)
                                {
                                    oRow.iExtraType = oExtra.iDeptId;
                                    oRow.iSubDeptId = oExtra.iSubDeptId;
                                    oRow.sAdds = oExtra.sDesc;
                                    oRow.cCost = oExtra.cCost;

                                    try
                                    {
                                        if (oRow.iExtraType == 2 || oRow.iExtraType == 3)
                                        {
                                            oRow.iExtraType = 1;
                                        }
                                        oRow.sDeptDesc = CashRepo.DeptsList.GetDept_ByDeptId(oRow.iExtraType).sDesc;
                                    }
                                    catch (Exception ex)
                                    {
                                        oRow.sDeptDesc = "";
                                    }

                                    try
                                    {
                                        oRow.sSubDeptDesc = CashRepo.DeptsList.GetDept_ByDeptId(oRow.iSubDeptId).sDesc;
                                    }
                                    catch (Exception ex)
                                    {
                                    }


                                    lst.Add(sKey, oRow);
                                }
                            }

                            RptServicesRow r2;
                            if (!lst.TryGetValue(sKey, out r2)) continue;

                            decimal cExtra;

                            decimal cSumHayav = Convert.ToDecimal(dr["cSumHayav"]);
                            decimal cSumPatur = Convert.ToDecimal(dr["cSumPatur"]);
                            decimal cSumVat = Convert.ToDecimal(dr["cSumVat"]);

                            // Example: 100 cSumHayav, 20 cSumPatur and 17 VAT give 137, or 120
                            // when the report is set to leave VAT out.
                            cExtra = (bNoVat ? 0 : cSumVat) + cSumHayav + cSumPatur;
                            
                            int iQty = Convert.ToInt32(dr["iQty"]);

                            r2.cAdds += cExtra;
                            r2.iQty += iQty;
                        }//bCashReg
                    }//DataRowView
                }//dsRptRevenueByInv != null



                // The output has one table with eleven columns, filled from the dictionary without
                // any sorting.
                dsFinal = new DataSet();

                DataTable dt = new DataTable();
                dt.Columns.Add("Orders1_CashRegister2", typeof(short));
                dt.Columns.Add("iItemId", typeof(short));
                dt.Columns.Add("iExtraType", typeof(short));
                dt.Columns.Add("iSubDeptId", typeof(short));
                dt.Columns.Add("sAdds", typeof(string));
                dt.Columns.Add("iExtraId", typeof(int));
                dt.Columns.Add("cAdds", typeof(decimal));
                dt.Columns.Add("iQty", typeof(int));
                dt.Columns.Add("sDeptDesc", typeof(string));
                dt.Columns.Add("sSubDeptDesc", typeof(string));
                dt.Columns.Add("cCost", typeof(decimal));

                dsFinal.Tables.Add(dt);

                foreach (var oItem in lst)
                {
                    DataRow dr = dt.NewRow();
                    RptServicesRow oRow = oItem.Value;

                    dr["Orders1_CashRegister2"] = oRow.iOrders1_CashRegister2;
                    dr["iItemId"] = oRow.iItemId;
                    dr["iExtraType"] = oRow.iExtraType;
                    dr["iSubDeptId"] = oRow.iSubDeptId;
                    dr["sAdds"] = oRow.sAdds;
                    dr["iExtraId"] = oRow.iExtraId;
                    dr["cAdds"] = oRow.cAdds;
                    dr["iQty"] = oRow.iQty;
                    dr["sDeptDesc"] = oRow.sDeptDesc;
                    dr["sSubDeptDesc"] = oRow.sSubDeptDesc;
                    // cCost in the output is the unit cost times the summed quantity. For example,
                    // a cost of 5 and a quantity of 3 give 15.
                    dr["cCost"] = oRow.cCost * Convert.ToDecimal(oRow.iQty);
                    dt.Rows.Add(dr);
                }//for
            }
            catch (Exception x)
            {
                // A null result marks the failure to callers. No log entry is written here.
                dsFinal = null;
            }
            return dsFinal;
        }

    }//CLocalMdb
}//namespace
