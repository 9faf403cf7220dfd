/*
 * Copies rows that changed in a local database up to an online web service, so that the local and
 * online copies match. ReplByLocal is the entry point. It switches the token online, builds one
 * CWebService and runs the step methods in a fixed order: orders, reservations and their
 * sub-lines, extras and their lines, clients, each item's invoices and invoice joins, then the
 * activity tables and service workers. A failed step skips every step after it, and the token goes
 * back offline if the run fails. Each step builds SQL by replacing date and id markers in text,
 * reads local rows through CMdb, converts their columns and hands each row to one service call;
 * most calls count a result of zero or less as failure. ReplByLocal_OtherTables is a separate
 * entry point for reference and settings tables: it runs numbered sections in order, returns at
 * the first one that fails, and runs some sections only when the start date is at or before a
 * fixed cutoff.
 */
using System;
using EZCommon;
using EZdb;
using EZMisc;
using System.Data;
using EZInvoice;
using EZBrain;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// Holds only static methods and no fields. The database, the service and the token are passed
    /// into every call, so nothing carries over between runs except what is written to the two
    /// databases and the token's app mode.
    /// </summary>
    public static class CReplByLocal
    {
        /// <summary>
        /// dtStart and dtEnd bound the replication window that every step uses. Returns true only
        /// when every step whose result is checked succeeded. On success _Token.eAppMode is left
        /// online; on failure it is set to offline.
        /// </summary>
        public static bool ReplByLocal(CInfoToken _Token, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            // Every local item id is read before going online. The invoice transfer further down
            // runs once for each item in this list, in the order the query returns them.
            string sSQL = "select iItemId from Items";
            DataSet ds1 = _mdb.ds(sSQL);

            short iItemId;
            bool bRetVal = true;

            CWebService ws = null;

            try{
                // The token is switched online before the service is built from it. The check
                // after the handler sets it back offline whenever the run fails, including when
                // the CWebService constructor itself throws.
                _Token.eAppMode = AppMode.OnLine;
                ws = new CWebService(_Token);
                // Orders go first. Every later step runs only while bRetVal stays true, so one
                // failed step skips the rest of the chain and the method returns false.
                bRetVal = ReplByLocal_Orders(_Token, ws, _mdb, dtStart, dtEnd);

                if (bRetVal)
                    bRetVal = ReplByLocal_Reservations(ws, _mdb, dtStart, dtEnd);
                if (bRetVal)
                {
                    if(bRetVal)
                        bRetVal = ReplByLocal_ResLinesLines(ws, _mdb, dtStart, dtEnd);
                    if (bRetVal)
                    {
                        bRetVal = ReplByLocal_Adds(ws, _mdb, dtStart, dtEnd);
                        if (bRetVal)
                            bRetVal = ReplByLocal_AddsLinesLines(ws, _mdb, dtStart, dtEnd);
                        if (bRetVal)
                        {
                            // The client step's result controls the invoice loop through its
                            // condition. It also controls the activity steps further down, because
                            // they test the same bRetVal.
                            bRetVal = ReplByLocal_Clients(_Token, ws, _mdb, dtStart, dtEnd);
                            #region TransferOffLineToOnLine_Invoices
                            // Items are handled one at a time: first the invoices, then the
                            // invoice joins. The loop ends at the first item whose transfer fails,
                            // and items later in the list are not sent in that run.
                            for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                            {
                                iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                                // true.ToString() yields "True", so this block runs on every pass
                                // whose item id is 222, until the stored parameter holds exactly
                                // that text. Every update inside targets rows of item 8547, not
                                // the item currently in the loop.
                                if (iItemId == 222 && _mdb.GetParam("bInvoiceKeysOf8547Moved") != true.ToString())
                                {
                                    // Only headers of invoice type 2 for that item get their
                                    // iInvoiceId raised by 85. The internal-key moves below apply
                                    // to every invoice type.
                                    sSQL = "update InvoiceHeader set iInvoiceId = iInvoiceId + 85 where iItemId = 8547 and iInvoiceInternalKey > 11784 and iInvoiceType = 2";
                                    // The first result is assigned directly. Each later statement
                                    // puts ExecuteSQL to the left of &&, so it still runs after an
                                    // earlier failure, and the combined result is what remains.
                                    bRetVal = _mdb.ExecuteSQL(sSQL);

                                    // Each internal key above 11784 moves up by 1085 and then down
                                    // by 1000, a net rise of 85. For example, 11790 becomes 12875
                                    // and then 11875. Both statements select by the same > 11784
                                    // test, and a raised key still passes it, so the second
                                    // statement touches exactly the rows the first one moved.
                                    sSQL = "update InvoiceHeader set iInvoiceInternalKey = iInvoiceInternalKey + 1085 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;

                                    sSQL = "update InvoiceHeader set iInvoiceInternalKey = iInvoiceInternalKey - 1000 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;

                                    // Invoice lines and tenders get the same +1085 then −1000 pair
                                    // with the same filter, so their keys stay matched to the
                                    // header keys moved above.
                                    sSQL = "update InvoiceLines set iInvoiceInternalKey = iInvoiceInternalKey + 1085 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;

                                    sSQL = "update InvoiceLines set iInvoiceInternalKey = iInvoiceInternalKey - 1000 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;

                                    sSQL = "update InvoiceTender set iInvoiceInternalKey = iInvoiceInternalKey + 1085 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;
                                    sSQL = "update InvoiceTender set iInvoiceInternalKey = iInvoiceInternalKey - 1000 where iItemId = 8547 and iInvoiceInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;

                                    // InvoiceJoin holds two key columns, the base invoice key and
                                    // the invoice key. Each is shifted by its own pair of
                                    // statements with its own > 11784 test, so a join row can have
                                    // one column moved and not the other.
                                    sSQL = "update InvoiceJoin set iBaseInvInternalKey = iBaseInvInternalKey + 1085 where iItemId = 8547 and iBaseInvInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;
                                    sSQL = "update InvoiceJoin set iBaseInvInternalKey = iBaseInvInternalKey - 1000 where iItemId = 8547 and iBaseInvInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;
                                    sSQL = "update InvoiceJoin set iInvInternalKey = iInvInternalKey + 1085 where iItemId = 8547 and iInvInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;
                                    sSQL = "update InvoiceJoin set iInvInternalKey = iInvInternalKey - 1000 where iItemId = 8547 and iInvInternalKey > 11784";
                                    bRetVal = _mdb.ExecuteSQL(sSQL) && bRetVal;
                                    // the keys move once: a later run finds them moved
                                    if (bRetVal)
                                        _mdb.SetParam("bInvoiceKeysOf8547Moved", true.ToString());
                                }


                                // An item's invoices are sent before its invoice joins, whose rows
                                // carry invoice internal keys. Each transfer runs only if
                                // everything before it in this run succeeded.
                                if (bRetVal)
                                    bRetVal = TransferOffLineToOnLine_Invoices(_Token, ws, _mdb, iItemId, dtStart, dtEnd);

                                if (bRetVal)
                                    bRetVal = TransferOffLineToOnLine_InvoiceJoin(_Token, ws, _mdb, iItemId, dtStart, dtEnd);
                            }
                            #endregion TransferOffLineToOnLine_Invoices
                        }                        
                        // Activity types and their extra links are sent before the activities, and
                        // treatment types before the service workers. Each of these calls runs
                        // only if every earlier step succeeded.
                        if (bRetVal)
                            bRetVal = ReplByLocal_ActivitiesTypes(ws, _mdb, dtStart, dtEnd);
                        if (bRetVal)
                            bRetVal = ReplByLocal_ActivitiesJoinExtras(ws, _mdb, dtStart, dtEnd);
                        if (bRetVal)
                            bRetVal = ReplByLocal_Activities(ws, _mdb, dtStart, dtEnd);
                        if (bRetVal)
                            bRetVal = ReplByLocal_ActvTreatTypes(ws, _mdb, dtStart, dtEnd);
                        // This result is not assigned to bRetVal. A failure in this last step
                        // therefore leaves the overall result true and the token online.
                        if (bRetVal)
                            ReplByLocal_ServiceWorkers(ws, _mdb, dtStart, dtEnd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from steps without a handler of their own end up here, as do those
                // from the shared calls above. Examples are the order, reservation sub-line,
                // extras and activity-type steps and the invoice count call. Any of them turns the
                // result into false.
                CLogger.LogErr("ReplByLocal", ex);
                bRetVal = false;
            }

            if (!bRetVal)
                _Token.eAppMode = AppMode.OffLine;

            return bRetVal;
        }

        /// <summary>
        /// Sends each changed order row to the service as a whole DataRow. The SQL text comes from
        /// the named query that _mdb.SQLQuery returns, not from text in this file.
        /// </summary>
        private static bool ReplByLocal_Orders(CInfoToken _Token, CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;

            // Only the text before the first '~' is used. The date markers are filled with
            // day-only strings, so any time of day in dtStart or dtEnd is dropped before the query
            // runs.
            string sSQL = _mdb.SQLQuery("ReplByLOcal");
            sSQL = sSQL.Split(Convert.ToChar("~"))[0];
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

            DataSet ds1 = _mdb.ds(sSQL);

            // The row count is written through the error logger even when nothing is wrong.
            // ds1.Tables[0] is read without a check, so a query that returns no table throws into
            // the caller's handler.
            CLogger.LogErr("ReplByLocal_Orders " + dtStart.ToShortDateString() + " " + dtStart.ToShortTimeString() + 
                " Lines To Update:" + ds1.Tables[0].Rows.Count.ToString());

            DataRow dr1;
            int iOrderId;
            short iItemId;
            for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
            {
                dr1 = ds1.Tables[0].Rows[n];
                iItemId = Convert.ToInt16(dr1["iItemId"]);
                // A row is sent only for the token's own item or an item that GetItem returns
                // non-null for. Other rows are skipped and do not affect the result.
                if (iItemId == _Token.iItemId || (_Token.GetItem(iItemId) != null))
                {
                    // The service returns the order id it stored, and zero or less means failure.
                    // A result of -99 also shows message 290 in the token's language before the
                    // step fails. Because bRetVal is in the loop condition, the first failed order
                    // ends the loop.
                    iOrderId = _Service.ReplByLocal_Orders(dr1);
                    if (iOrderId <= 0)
                    {
                        if (iOrderId == -99)
                        {

                            CMsg.Show(_Token, _mdb.Msg(290, _Token.eLang),
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        }
                        bRetVal = false;
                    }
                }
            }
            // The outcome is logged through LogErr both on success and on failure.
            CLogger.LogErr("ReplByLocal_Orders " + (bRetVal ? "Success" : "Failed!!"));
            return bRetVal;
        }

        /// <summary>
        /// Sends the reservation lines that were replicated or updated inside the window. Each line
        /// needs two calls: a main call, then an extension call carrying the package, block and
        /// board-base fields.
        /// </summary>
        private static bool ReplByLocal_Reservations(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            int iiLineId;
            
            try
            {
                string sTableName = "Reservations";
                string sSQL;
                // The CASE expressions turn nulls in optional columns into 0 or empty text,
                // because Convert.ToInt16 and similar calls throw on DBNull. Columns left bare,
                // such as iRoomId or cUnitPrice, must be non-null; otherwise the row throws and
                // the handler returns false.
                sSQL = "SELECT iLineId, iItemId, iSubItemId, dtStart as dtStart, dtEnd as dtEnd, iOrderId, iLineType, iStatus, iAdults, iChilds, iInfants, cPrice, case when cMidaliaCommission is null then 0 else cMidaliaCommission end cMidaliaCommission, bCoupon, iLineStatus, iResLineId, iClientId, sRemark, cUnitPrice, cDiscount, iRoomId, iRoomStatus, dtCreated, iCreatedBy, dtUpdate, iUpdateBy, case when sCheckInTime is null then '' else sCheckInTime end as sCheckInTime, case when sCheckOutTime is null then '' else sCheckOutTime end as sCheckOutTime, case when iPackageId is null then 0 else iPackageId end as iPackageId, case when bBlock is null then 0 else bBlock end as bBlock, case when iBoardBase is null then 0 else iBoardBase end as iBoardBase ";
                sSQL += " FROM " + sTableName + " as T";
                // A row qualifies when either dtRepl or dtUpdate falls inside the window. The
                // bounds are written as day-only text, so where these columns carry a time of day,
                // the range effectively ends at the start of the end day.
                sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd' or T.dtUpdate between '@dtStart' and '@dtEnd'";

                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                // Lines are sent in ascending iLineId order.
                sSQL += " ORDER BY T.iLineId";

                DataSet ds1 = _mdb.ds(sSQL);
                DataRow dr;
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr = ds1.Tables[0].Rows[n];
                    iiLineId = Convert.ToInt32(dr["iLineId"]);
                    // A main-call result of zero or less marks the step as failed, and the loop
                    // stops at its next condition check. iResLineId, iRoomId, iRoomStatus and
                    // iUpdateBy are narrowed to short here, so values above 32767 throw an
                    // OverflowException, which the handler turns into false.
                    if (_Service.ReplByLocal_Reservations(
                        Convert.ToInt16(dr["iItemId"]), 
                        Convert.ToInt32(dr["iLineId"]), 
                        Convert.ToInt32(dr["iOrderId"]), 
                        Convert.ToInt16(dr["iLineType"]), 
                        Convert.ToInt16(dr["iStatus"]),
                        Convert.ToInt32(dr["iSubItemId"]), 
                        Convert.ToDateTime(dr["dtStart"]), 
                        Convert.ToDateTime(dr["dtEnd"]), 
                        Convert.ToInt16(dr["iAdults"]), 
                        Convert.ToInt16(dr["iChilds"]),
                        Convert.ToInt16(dr["iInfants"]),
                        Convert.ToDecimal(dr["cPrice"]),                       
                        Convert.ToDecimal(dr["cMidaliaCommission"]),
                        Convert.ToBoolean(dr["bCoupon"]),
                        Convert.ToInt16(dr["iResLineId"]),
                        Convert.ToInt32(dr["iClientId"]),
                        Convert.ToDecimal(dr["cUnitPrice"]),
                        Convert.ToDecimal(dr["cDiscount"]),
                        dr["sRemark"].ToString(),
                        Convert.ToInt16(dr["iRoomId"]),
                        Convert.ToInt16(dr["iRoomStatus"]),
                        Convert.ToInt16(dr["iUpdateBy"]),
                        Convert.ToInt16(dr["iLineStatus"]),
                        Convert.ToDateTime(dr["dtCreated"]), 
                        dr["sCheckInTime"].ToString(),
                        dr["sCheckOutTime"].ToString()
                        ) <= 0)
                        bRetVal = false;
                    // The extension call runs only after a successful main call. Its return value
                    // is ignored, so it can fail the step only by throwing.
                    if (bRetVal)
                        _Service.UpdReservationLinesExt(
                            Convert.ToInt16(dr["iItemId"]),
                        Convert.ToInt32(dr["iLineId"]),
                        Convert.ToInt32(dr["iOrderId"]),
                        Convert.ToInt16(dr["iLineType"]),
                        Convert.ToInt16(dr["iResLineId"]),
                        Convert.ToInt16(dr["iPackageId"]),
                        Convert.ToBoolean(dr["bBlock"]),
                        Convert.ToInt16(dr["iBoardBase"])
                        );
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("ReplByLocal_Reservations", ex);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends the sub-lines of every reservation whose parent row falls inside the window. The
        /// sub-lines are found by joining on item id and reservation line id.
        /// </summary>
        public static bool ReplByLocal_ResLinesLines(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            string sSQL;
            string sTableName = "ResLinesLines";

            // A null coupon-received date becomes a fixed date in the query, so Convert.ToDateTime
            // always receives a value. The other CASE expressions do the same for null flags, ids
            // and text.
            sSQL = "SELECT T.iItemId, T.iReservationLineId, T.iLineType, T.iLineId, T.iValue, T.sValue, case when bCouponRecieved is null then 0 else bCouponRecieved end as bCouponRecieved, case when iCouponRecievedBy is null then 0 else iCouponRecievedBy end as iCouponRecievedBy, case when dtCouponRecieved is null then '2011-01-01' else dtCouponRecieved end as dtCouponRecieved, case when T.iCouponInvoiceId is null then 0 else T.iCouponInvoiceId end as iCouponInvoiceId, case when T.sValue2 is null then '' else T.sValue2 end as sValue2";
            sSQL += " FROM Reservations as R inner join " + sTableName + " as T on R.iItemId = T.iItemId and R.iLineId = T.iReservationLineId";
            sSQL += " WHERE R.dtRepl between '@dtStart' and '@dtEnd' or R.dtUpdate between '@dtStart' and '@dtEnd'";
            sSQL += " ORDER BY T.iReservationLineId";

            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

            DataSet ds1 = _mdb.ds(sSQL);
            DataRow dr;
            // Unlike most steps, this loop does not test bRetVal, so every row is sent even after
            // a failure; the method returns false if any row failed. There is no handler here, so
            // an exception reaches ReplByLocal's catch.
            for (int n = 0; n < ds1.Tables[0].Rows.Count; n++)
            {
                dr = ds1.Tables[0].Rows[n];
                // The third argument is always 0 rather than a value read from the row.
                if (_Service.ReplByLocal_ResLinesLines(
                    Convert.ToInt16(dr["iItemId"]),
                    Convert.ToInt32(dr["iReservationLineId"]),
                    0,
                    Convert.ToInt16(dr["iLineType"]),
                    Convert.ToInt16(dr["iLineId"]),
                    Convert.ToInt32(dr["iValue"]), 
                    dr["sValue"].ToString(),
                    Convert.ToBoolean(dr["bCouponRecieved"]),
                    Convert.ToInt32(dr["iCouponRecievedBy"]),
                    Convert.ToDateTime(dr["dtCouponRecieved"]),                    
                    Convert.ToInt32(dr["iCouponInvoiceId"]),
                    dr["sValue2"].ToString()
                    ) <= 0)
                    bRetVal = false;
            }
            return bRetVal;
        }        
        
        /// <summary>
        /// Sends each Adds row replicated inside the window. It then copies the local meal-timing
        /// rows stored under the line id the service returned for that row.
        /// </summary>
        private static bool ReplByLocal_Adds(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            // This interface pairs the local database with the service. It is passed to each
            // timing line's InsUpd below.
            CDBInterface _DB = new CDBInterface(_mdb, _Service);

            bool bRetVal = true;
            string sSQL;
            string sTableName = "Adds";

            // sCouponNo is selected as empty text and dtCouponRecieved as a fixed date for every
            // row; only sCouponNo is passed on. The remaining CASE expressions replace nulls so
            // the conversions below do not throw on DBNull.
            sSQL = "SELECT iLineId, iItemId, iOrderId, iLineType, iResLineId, case when iReservationLineId is null then 0 else iReservationLineId end as iReservationLineId, sAdds, cAdds, case when T.cMidaliaCommission is null then 0 else T.cMidaliaCommission end as cMidaliaCommission, " +
                    " T.iQty_Adult, T.cUnitPrice_Adult, T.iQty_Child, T.cUnitPrice_Child, T.iQty, T.cUnitPrice, T.cDiscount, iLineStatus, T.iDebitType, T.iExtraId, T.iCurrency, T.dtValue, T.sRemark,"+
                    " T.dtCreated, T.iCreatedBy, T.dtUpdate, T.iUpdateBy, case when T.bCouponRecieved is null then 0 else T.bCouponRecieved end as bCouponRecieved, case when bCoupon is null then 0 else bCoupon end as bCoupon, case when iCouponId is null then 0 else iCouponId end as iCouponId, '' as sCouponNo, case when iCouponRecievedBy is null then 0 else iCouponRecievedBy end as iCouponRecievedBy, '2011-01-01' as dtCouponRecieved, T.dtRepl as dtRepl, case when T.iCouponInvoiceId is null then 0 else T.iCouponInvoiceId end as iCouponInvoiceId";
            sSQL += " FROM " + sTableName + " as T";
            // Only dtRepl is tested here; reservations also test dtUpdate. The same day-only
            // bounds apply.
            sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
            sSQL += " ORDER BY T.iLineId";

            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

            DataSet ds = _mdb.ds(sSQL);
            DataRow dr;
            int ExtraLineId;
            short iQty;
            short iQty_Adult;
            for (int n = 0; bRetVal && n < ds.Tables[0].Rows.Count; n++)
            {
                dr = ds.Tables[0].Rows[n];
                int iOrderId1 = Convert.ToInt32(dr["iOrderId"]);
                iQty = Convert.ToInt16(dr["iQty"]);
                iQty_Adult = Convert.ToInt16(dr["iQty_Adult"]);
                // The service returns the id of the extra line it stored. A value of zero or less
                // fails the step, and the loop ends at its next check.
                ExtraLineId = _Service.ReplByLocal_Extras(
                    Convert.ToInt16(dr["iItemId"]), 
                    Convert.ToInt32(dr["iOrderId"]), 
                    Convert.ToInt16(dr["iLineType"]), 
                    (short)Convert.ToInt16(dr["iResLineId"]),
                    Convert.ToInt32(dr["iReservationLineId"]),
                    Convert.ToInt16(dr["iExtraId"]),
                    Convert.ToInt32(dr["iLineId"]),
                    dr["sAdds"].ToString(),
                    Convert.ToDecimal(dr["cAdds"]),
                    Convert.ToDecimal(dr["cMidaliaCommission"]),
                    (short)Convert.ToInt16(dr["iQty"]),                    
                    Convert.ToDecimal(dr["cUnitPrice"]), 
                    Convert.ToDecimal(dr["cDiscount"]),
                    Convert.ToInt16(dr["iLineStatus"]),
                    (short)Convert.ToInt16(dr["iQty_Adult"]),
                    Convert.ToDecimal(dr["cUnitPrice_Adult"]),
                    (short)Convert.ToInt16(dr["iQty_Child"]),
                    Convert.ToDecimal(dr["cUnitPrice_Child"]),
                    Convert.ToInt16(dr["iDebitType"]),
                    Convert.ToInt16(dr["iCurrency"]),
                    Convert.ToDateTime(dr["dtValue"]),
                    dr["sRemark"].ToString(),
                    Convert.ToInt32(dr["iUpdateBy"]),
                    Convert.ToBoolean(dr["bCoupon"]),
                    Convert.ToInt16(dr["iCouponId"]),
                    dr["sCouponNo"].ToString(),
                    Convert.ToInt32(dr["iCouponInvoiceId"]));
                bRetVal = ExtraLineId > 0;
                if (bRetVal)
                {
                    // ReplByLocalAddsTiming
                    int iAddsLineId = ExtraLineId;
                    // The id returned by the service, not the row's local iLineId, keys the lookup
                    // of local AddsMealsTiming rows. Timing rows stored under a different id are
                    // not found.
                    short iItemId = Convert.ToInt16(dr["iItemId"]);
                    sSQL = "SELECT iItemId, iAddsLineId, dtDate, iAdults, iChilds from AddsMealsTiming WHERE iItemId = @iItemId and iAddsLineId = @iAddsLineId";
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    sSQL = sSQL.Replace("@iAddsLineId", iAddsLineId.ToString());
                    DataSet dsTiming = _mdb.ds(sSQL);
                    if (dsTiming.Tables[0].Rows.Count > 0)
                    {
                        // Each timing row becomes a new CMealTimingLine and is sent with its
                        // position n2. bRetVal is overwritten for each timing row, so only the
                        // last one's result reaches the outer loop's check.
                        for (int n2 = 0; n2 < dsTiming.Tables[0].Rows.Count; n2++)
                        {
                            CMealTimingLine tline = new CMealTimingLine();
                            tline.iItemId = iItemId;
                            tline.iAddsLineId = iAddsLineId;
                            tline.dtDate = Convert.ToDateTime(dsTiming.Tables[0].Rows[n2]["dtDate"]);
                            tline.iAdults = Convert.ToInt16(dsTiming.Tables[0].Rows[n2]["iAdults"]);
                            tline.iChilds = Convert.ToInt16(dsTiming.Tables[0].Rows[n2]["iChilds"]);
                            bRetVal = tline.InsUpd(_DB, n2);
                        }
                    }


                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends the lines of extras updated after dtStart. dtEnd is accepted but not used here, so
        /// the range has no upper end.
        /// </summary>
        private static bool ReplByLocal_AddsLinesLines(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;

            try
            {
                string sSQL;

                sSQL = "select ALL2.iItemId, ALL2.iAddsLineId, ALL2.iLineType, ALL2.iLineId, ALL2.iValue, ALL2.sValue, case when ALL2.iInvoiceId is null then 0 else ALL2.iInvoiceId end as iInvoiceId from AddsLinesLines as ALL2 ";
                sSQL += " inner join Adds as A on ALL2.iItemId = A.iItemId and ALL2.iAddsLineId = A.iLineId";
                // The strict > test uses minute precision. For example, with dtStart at 10:30, an
                // extra updated at exactly 10:30:00 is left out, while one at 10:30:01 is sent.
                sSQL += " where A.dtUpdate > '@dtRepl'";

                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                DataSet ds1 = _mdb.ds(sSQL);
                DataRow dr;
                // The condition checks for a null DataSet, no tables or no rows before reading, so
                // an empty result simply returns true.
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr = ds1.Tables[0].Rows[n];
                    // Each line's call result must be above zero. The first line that is not stops
                    // the loop with false.
                    bRetVal = _Service.InsUpd_AddsLinesLines(
                        Convert.ToInt16(dr["iItemId"]),
                        Convert.ToInt32(dr["iAddsLineId"]),
                        Convert.ToInt16(dr["iLineType"]),
                        Convert.ToInt16(dr["iLineId"]),
                        Convert.ToInt32(dr["iValue"]),
                        dr["sValue"].ToString(),
                        Convert.ToInt32(dr["iInvoiceId"])
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("ReplByLocal_AddsLinesLines", ex);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends the details of every client linked, by a row replicated inside the window, to an
        /// order (as client or as payer), a reservation or an invoice header.
        /// </summary>
        private static bool ReplByLocal_Clients(CInfoToken _Token, CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            
            string sSQL;
            DataSet ds1;
            DataRow dr1;
            short iItemId;
            int iClientId;
            // One CClient is created here and reused for every row. It is passed by ref to
            // FillClientDetails before each send.
            CClient LocalClient = new CClient(_mdb);

            try
            {
                sSQL = "";
                // UNION drops duplicate item and client pairs across the four joins. A client who
                // is both orderer and payer of an order is therefore sent once. ORDER BY applies
                // to the combined result.
                sSQL = "select C.iItemId, C.iClientId from Clients as C inner join Orders as O on C.iClientId = O.iClientId where O.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL += " union";
                sSQL += " select C.iItemId, C.iClientId from Clients as C inner join Orders as O on C.iClientId = O.iPayClientId where O.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL += " union";
                sSQL += " select C.iItemId, C.iClientId from Clients as C inner join Reservations as R on C.iClientId = R.iClientId where R.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL += " union";
                sSQL += " select C.iItemId, C.iClientId from Clients as C inner join InvoiceHeader as IH on C.iClientId = IH.iClientId where IH.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL += " ORDER BY C.iClientId";

                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    iItemId = Convert.ToInt16(dr1["iItemId"]);
                    // The same item filter as for orders applies here. Rows whose item id is 0 or
                    // less are skipped as well.
                    if (iItemId == _Token.iItemId || (_Token.GetItem(iItemId) != null))
                    {
                        if (iItemId > 0)
                        {
                            iClientId = Convert.ToInt32(dr1["iClientId"]);
                            bRetVal = EZResMgr.CMakeRes.FillClientDetails(new CDBInterface(_mdb, null), iItemId, iClientId, ref LocalClient);

                            // The result of FillClientDetails is replaced by the service result,
                            // so only the send decides success. The item id sent is the one held
                            // on LocalClient, not iItemId from the row.
                            bRetVal = 0 < _Service.InsUpdClientDetails(LocalClient.iItemId, LocalClient);
                            // A failed send is retried once with the same data. Only a second
                            // failure ends the loop with false.
                            if (!bRetVal)
                            {
                                bRetVal = 0 < _Service.InsUpdClientDetails(LocalClient.iItemId, LocalClient);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                CLogger.LogErr("ReplByLocal_Clients", ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends one item's invoices replicated inside the window. For each header it sends the
        /// lines, the tenders and a closing call that pairs the local identifiers with the new
        /// server invoice id.
        /// </summary>
        public static bool TransferOffLineToOnLine_Invoices(CInfoToken _Token, CWebService _Service, CMdb _mdb, short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            // If the item has no local invoices with bStatus 1, the method returns true at once
            // without calling the service.
            string sSQL = "SELECT COUNT(iInvoiceInternalKey) FROM InvoiceHeader WHERE iItemId = @iItemId AND bStatus = 1";
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            int iLocalInvCount = Convert.ToInt32(_mdb.ExecuteScaler(sSQL));
            if (iLocalInvCount == 0) return true;
            // This service call and the queries before it run outside the try. An exception here
            // reaches ReplByLocal's handler, not this method's.
            int iServerInvCount = _Service.InvoiceCount(iItemId);
            try
            {
                sSQL = "select max(iInvoiceInternalKey) from InvoiceHeader where iItemId = @iItemId";
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                int i1 = _mdb.ExecuteIntScalar(sSQL);

                // The named query is split on '~' into headers [0], lines [1] and tenders [2].
                // Fewer than three parts make the index throw into the handler.
                sSQL = _mdb.SQLQuery("Invoice_AllColumns");
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                string[] sSQLs = sSQL.Split(Convert.ToChar("~"));
                sSQL = sSQLs[0];
                // The window filter is spliced in by replacing the text WHERE with the filter plus
                // AND. Replace changes every occurrence and is case-sensitive, and the header
                // statement must alias InvoiceHeader as IH. For example, "... WHERE IH.iItemId =
                // 5" becomes "... WHERE IH.dtRepl between '@dtStart' and '@dtEnd' AND IH.iItemId =
                // 5" before the dates are filled in.
                sSQL = sSQL.Replace("WHERE", "WHERE IH.dtRepl between '@dtStart' and '@dtEnd' AND ");
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));


                DataSet ds1 = _mdb.ds(sSQL);

                if (ds1 != null)
                {
                    int i;
                    int iInvoiceInternalKey, k;
                    string sDesc;
                    decimal cAmount;
                    short iResItemId;
                    DataSet ds2, ds3;
                    // The loop ends at the first failure. A failed header still runs the line and
                    // tender queries below, but their loops do not start and the closing call is
                    // skipped.
                    for (int n1 = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n1 < ds1.Tables[0].Rows.Count; n1++)
                    {
                        iInvoiceInternalKey = Convert.ToInt32(ds1.Tables[0].Rows[n1]["iInvoiceInternalKey"]);
                        iResItemId = Convert.ToInt16(ds1.Tables[0].Rows[n1]["iResItemId"]);
                        // The service returns the new server invoice id in i, and a value of zero
                        // or less fails the header. The lines, tenders and closing call all refer
                        // to this invoice by i, not by the local internal key.
                        i = _Service.InsInvoiceHeader(
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iItemId"]),
                            iResItemId,
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iHPIndex"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iInvoiceType"]),
                            Convert.ToInt32(ds1.Tables[0].Rows[n1]["iClientId"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cAmount"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cVat"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cDiscount"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cAdvance"]),
                            Convert.ToInt32(ds1.Tables[0].Rows[n1]["iOrderId"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iRoomId"]),
                            Convert.ToString(ds1.Tables[0].Rows[n1]["sRemark"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iCurrency"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cExchangeRate"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iTenderCurrency"]),
                            Convert.ToBoolean(ds1.Tables[0].Rows[n1]["bClientNoVat"]),
                            Convert.ToDateTime(ds1.Tables[0].Rows[n1]["dtCreated"]),
                            Convert.ToBoolean(ds1.Tables[0].Rows[n1]["bPriceWithNoVat"]),
                            Convert.ToBoolean(ds1.Tables[0].Rows[n1]["bLocationHeadOffice"]),
                            Convert.ToDecimal(ds1.Tables[0].Rows[n1]["cNikuyMasBaMakor"]),
                            Convert.ToDateTime(ds1.Tables[0].Rows[n1]["dtPayment"]),
                            Convert.ToDateTime(ds1.Tables[0].Rows[n1]["dtValue"]),
                            Convert.ToString(ds1.Tables[0].Rows[n1]["sInvFixedDetails"]),
                            Convert.ToInt32(ds1.Tables[0].Rows[n1]["iReservationsLineId"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iCashRegistrNo"]),
                            Convert.ToInt16(ds1.Tables[0].Rows[n1]["iAttribution"])
                            );
                    
                        bRetVal = i > 0;

                        #region Header Lines
                        {
                            // Lines are read by the local internal key of this header. They are
                            // sent under the method's iItemId, with the header's iResItemId.
                            sSQL = sSQLs[1];
                            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                            sSQL = sSQL.Replace("@iInvoiceInternalKey", iInvoiceInternalKey.ToString());
                            ds2 = _mdb.ds(sSQL);
                            // Each line is sent with its zero-based position k as the line index.
                            // The first failed line stops both this loop and the tender loop
                            // below.
                            for (k = 0; bRetVal && k < ds2.Tables[0].Rows.Count; k++)
                            {
                                sDesc = Convert.ToString(ds2.Tables[0].Rows[k]["sDesc"]);
                                cAmount = Convert.ToDecimal(ds2.Tables[0].Rows[k]["cAmount"]);

                                bRetVal = _Service.InsInvoiceLines(
                                   iItemId,
                                   iResItemId,
                                   i, //iInvoiceId
                                   k,
                                   sDesc,
                                   cAmount,
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iQty"]),
                                   Convert.ToDecimal(ds2.Tables[0].Rows[k]["cUnitPrice"]),
                                   Convert.ToDecimal(ds2.Tables[0].Rows[k]["cDiscount"]),
                                   Convert.ToInt32(ds2.Tables[0].Rows[k]["iRefId"]),
                                   Convert.ToInt32(ds2.Tables[0].Rows[k]["iRefId2"]),
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iRefType"]),
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iBaseDocType"]),
                                   Convert.ToInt32(ds2.Tables[0].Rows[k]["iBaseDocId"]),
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iTaxDealType"]),
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iRefRoomId"]),
                                   Convert.ToInt32(ds2.Tables[0].Rows[k]["iItemInternalKey"]),
                                   Convert.ToInt16(ds2.Tables[0].Rows[k]["iCurrency"]),
                                   Convert.ToDecimal(ds2.Tables[0].Rows[k]["cExchangeRate"]),
                                   Convert.ToDecimal(ds2.Tables[0].Rows[k]["cVat"])
                                   );
                            }
                        }
                        #endregion Header Lines

                        #region Header Tenders
                        {
                            short iTenderId;
                            string sDetails;
                            short iCurrency;
                            decimal cExchangeRate;

                            // Tenders are read by the same local key and numbered by their
                            // position n2 under server invoice id i.
                            sSQL = sSQLs[2];
                            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                            sSQL = sSQL.Replace("@iInvoiceInternalKey", iInvoiceInternalKey.ToString());
                            ds3 = _mdb.ds(sSQL);
                            for (int n2 = 0; bRetVal && n2 < ds3.Tables[0].Rows.Count; n2++)
                            {
                                iTenderId = Convert.ToInt16(ds3.Tables[0].Rows[n2]["iTenderId"]);
                                cAmount = Convert.ToDecimal(ds3.Tables[0].Rows[n2]["cAmount"]);
                                sDetails = Convert.ToString(ds3.Tables[0].Rows[n2]["sDetails"]);
                                iCurrency = Convert.ToInt16(ds3.Tables[0].Rows[n2]["iCurrency"]);
                                cExchangeRate = Convert.ToDecimal(ds3.Tables[0].Rows[n2]["cExchangeRate"]);
                               bRetVal = _Service.InsInvoiceTender(
                                    iItemId,
                                    i, //iInvoiceId
                                    n2,
                                    Convert.ToInt16(ds3.Tables[0].Rows[n2]["iTenderId"]),
                                    Convert.ToDecimal(ds3.Tables[0].Rows[n2]["cAmount"]),
                                    Convert.ToString(ds3.Tables[0].Rows[n2]["sDetails"]),
                                    Convert.ToInt16(ds3.Tables[0].Rows[n2]["iCurrency"]),
                                    Convert.ToDecimal(ds3.Tables[0].Rows[n2]["cExchangeRate"])
                                    );
                            }
                        }
                        #endregion Header Tenders
                        if (bRetVal)
                        {
                            // The closing call sends the local invoice type, id, internal key,
                            // status and print flag, with server id i and the local line and
                            // tender counts. A result of zero or less is logged as a mismatch and
                            // fails the step. Row counts above 32767 throw on the short
                            // conversion.
                            bRetVal = _Service.InsInvoice_OffLineToOnLine(
                                    iItemId,
                                    Convert.ToInt16(ds1.Tables[0].Rows[n1]["iInvoiceType"]),
                                    Convert.ToInt32(ds1.Tables[0].Rows[n1]["iInvoiceId"]),
                                    Convert.ToInt32(ds1.Tables[0].Rows[n1]["iInvoiceInternalKey"]),
                                    Convert.ToBoolean(ds1.Tables[0].Rows[n1]["bStatus"]),
                                    Convert.ToBoolean(ds1.Tables[0].Rows[n1]["bPrint"]),
                                    i,
                                    Convert.ToInt16(ds2.Tables[0].Rows.Count),
                                    Convert.ToInt16(ds3.Tables[0].Rows.Count)
                                    ) > 0;
                            if (!bRetVal)
                                CLogger.LogErr("InsInvoice_OffLineToOnLine Failed! return -99, Not same Invoice" + ds1.Tables[0].Rows[n1]["iInvoiceInternalKey"].ToString());
                        }
                    }
                }
                else
                    bRetVal = false;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_Invoices", ex);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends one item's invoice join lines replicated since dtStart; dtEnd is not used, so the
        /// window has no upper end. The join lines carry local internal keys, and the service call
        /// returns a bool directly.
        /// </summary>
        public static bool TransferOffLineToOnLine_InvoiceJoin(CInfoToken _Token, CWebService _Service, CMdb _mdb, short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;

            try
            {
            string sSQL;

            // cInvAmount is renamed cAmount so the row reads below can use that name. Only the day
            // part of dtStart is written, and dtRepl >= compares against it.
            sSQL = "SELECT iLineId, iBaseInvInternalKey, iInvInternalKey, cInvAmount as cAmount FROM InvoiceJoin WHERE iItemId = @iItemId and dtRepl >= '@dtStart' order by iLineId";
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            DataSet ds1 = _mdb.ds(sSQL);
            DataRow dr1;
            for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
            {
                dr1 = ds1.Tables[0].Rows[n];
                bRetVal = _Service.InvoiceJoin_InsUpdLine(
                    iItemId,
                    Convert.ToInt32(dr1["iLineId"]),
                    Convert.ToInt32(dr1["iBaseInvInternalKey"]),
                    Convert.ToInt32(dr1["iInvInternalKey"]),
                    Convert.ToDecimal(dr1["cAmount"])
                    );
            }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_InvoiceJoin", ex);
                bRetVal = false;
            }
            return bRetVal;
        }
        #region ReplByLocal_Activities
        /// <summary>
        /// Sends activity types replicated inside the window. These bounds include hours and
        /// minutes, unlike the day-only bounds of the order, reservation and extras steps. There is
        /// no handler here, so an exception reaches ReplByLocal's catch.
        /// </summary>
        public static bool ReplByLocal_ActivitiesTypes(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            string sSQL;
            string sTableName = "ActivitiesTypes";

            // A null default clean id is sent as 0. Every other selected column must be non-null
            // or its conversion throws.
            sSQL = "SELECT iItemId, iActivityId, sDesc, iDeptId, bActive, iType, iQty, iSort, case when iDefaultCleanId is null then 0 else iDefaultCleanId end as iDefaultCleanId";
            sSQL += " FROM " + sTableName + " as T";
            sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd HH:mm"));

            DataSet ds1 = _mdb.ds(sSQL);
            DataRow dr;
            for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
            {
                dr = ds1.Tables[0].Rows[n];
                bRetVal = _Service.InsUpdActivityType(Convert.ToInt16(dr["iItemId"]),
                    Convert.ToInt16(dr["iActivityId"]),
                    dr["sDesc"].ToString(),
                    Convert.ToInt16(dr["iDeptId"]),
                    Convert.ToBoolean(dr["bActive"]),
                    Convert.ToInt16(dr["iType"]),
                    Convert.ToInt16(dr["iQty"]),
                    Convert.ToInt16(dr["iSort"]),
                    (short)Convert.ToInt16(dr["iDefaultCleanId"])
                    ) > 0;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends the links between activities and extras replicated inside the window. Like the
        /// activity types, it has no handler of its own.
        /// </summary>
        public static bool ReplByLocal_ActivitiesJoinExtras(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            string sSQL;
            string sTableName = "ActivitiesJoinExtras";

            sSQL = "SELECT iActivityItemId, iActivityId, iExtraItemId, iExtraId, bStatus";
            sSQL += " FROM " + sTableName + " as T";
            sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
            sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd HH:mm"));

            DataSet ds1 = _mdb.ds(sSQL);
            DataRow dr;
            for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
            {
                dr = ds1.Tables[0].Rows[n];

                // The activity item id is passed as both of the first two arguments. The extra's
                // own item id, the extra id and the status follow.
                bRetVal = _Service.InsUpdActivitiesJoinExtras(
                    Convert.ToInt16(dr["iActivityItemId"]),
                    Convert.ToInt16(dr["iActivityItemId"]),
                    Convert.ToInt16(dr["iActivityId"]),
                    Convert.ToInt16(dr["iExtraItemId"]),
                    Convert.ToInt16(dr["iExtraId"]),
                    Convert.ToBoolean(dr["bStatus"])
                    ) > 0;
            }
            return bRetVal;
        }

        /// <summary>
        /// Sends each activity line replicated inside the window. A null iRoomStatus is sent as 0,
        /// and a failed call or an exception ends the step with false.
        /// </summary>
        public static bool ReplByLocal_Activities(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;
            
            try
            {
                string sSQL;
                string sTableName = "Activities";

                sSQL = "SELECT iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iStatus, iTreatId, iWorkerId, case when iRoomStatus is null then 0 else iRoomStatus end as iRoomStatus";
                sSQL += " FROM " + sTableName + " as T";
                sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd HH:mm"));

                DataSet ds1 = _mdb.ds(sSQL);
                DataRow dr;
                for (int n1 = 0; bRetVal && n1 < ds1.Tables[0].Rows.Count; n1++)
                {
                    dr = ds1.Tables[0].Rows[n1];

                    bRetVal = _Service.ReplByLocal_Activity(Convert.ToInt16(dr["iItemId"]),
                        Convert.ToInt32(dr["iAddsLineId"]),
                        Convert.ToInt16(dr["iIndex"]),
                        Convert.ToInt16(dr["iActivityItemId"]),
                        Convert.ToInt16(dr["iActivityId"]),
                        Convert.ToDateTime(dr["dtStart"]),
                        Convert.ToDateTime(dr["dtEnd"]),
                        Convert.ToInt16(dr["iQty"]),
                        Convert.ToInt16(dr["iStatus"]),
                        Convert.ToInt32(dr["iTreatId"]),
                        Convert.ToInt16(dr["iWorkerId"]),
                        Convert.ToInt16(dr["iRoomStatus"]) 
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                CLogger.LogErr("ReplByLocal_Activities", ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends treatment types replicated inside the window. The colour column is read
        /// defensively so that rows whose colour cannot be read are still sent.
        /// </summary>
        public static bool ReplByLocal_ActvTreatTypes(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;

            try
            {
                string sSQL;
                string sTableName = "ActvTreatTypes";

                sSQL = "SELECT iItemId, iTreatId, iDeptId, sDesc, bActive, sColor";
                sSQL += " FROM " + sTableName + " as T";
                sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd HH:mm"));

                DataSet ds1 = _mdb.ds(sSQL);
                DataRow dr;
                string s1;
                for (int n1 = 0; bRetVal && n1 < ds1.Tables[0].Rows.Count; n1++)
                {
                    dr = ds1.Tables[0].Rows[n1];
                    // The sColor read is guarded on its own. DBNull.ToString already yields empty
                    // text, so this catch handles a missing column or a similar error and sends an
                    // empty colour instead.
                    try
                    {
                        s1 = dr["sColor"].ToString();
                    }
                    catch
                    {
                        s1 = "";
                    }

                    bRetVal = _Service.InsUpdActvTreatTypes(Convert.ToInt16(dr["iItemId"]),
                        Convert.ToInt32(dr["iTreatId"]),
                        Convert.ToInt16(dr["iDeptId"]),
                        dr["sDesc"].ToString(),
                        Convert.ToBoolean(dr["bActive"]),
                        s1
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                CLogger.LogErr("ReplByLocal_ActvTreatTypes", ex);
            }


            return bRetVal;
        }
        /// <summary>
        /// Sends service workers replicated inside the window. Null phone, colour and barcode
        /// values become empty strings in the query. ReplByLocal does not act on this method's
        /// return value.
        /// </summary>
        public static bool ReplByLocal_ServiceWorkers(CWebService _Service, CMdb _mdb, DateTime dtStart, DateTime dtEnd)
        {
            bool bRetVal = true;

            try
            {
                string sSQL;
                string sTableName = "ServiceWorkers";

                sSQL = "SELECT iItemId, iWorkerId, sName, iWorkerType, iTreats, bActive, sEMailAdd, case when sTel1 is null then '' else sTel1 end as sTel1, case when sColor is null then '' else sColor end as sColor, case when sUniqeBarcode is null then '' else sUniqeBarcode end as sUniqeBarcode";
                sSQL += " FROM " + sTableName + " as T";
                sSQL += " WHERE T.dtRepl between '@dtStart' and '@dtEnd'";
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd HH:mm"));

                DataSet ds1 = _mdb.ds(sSQL);
                DataRow dr;
                for (int n1 = 0; bRetVal && n1 < ds1.Tables[0].Rows.Count; n1++)
                {
                    dr = ds1.Tables[0].Rows[n1];

                    bRetVal = _Service.InsUpdServiceWorkers(
                        Convert.ToInt16(dr["iItemId"]),
                        Convert.ToInt16(dr["iWorkerId"]),
                        dr["sName"].ToString(),
                        dr["sEMailAdd"].ToString(),
                        dr["sTel1"].ToString(),
                        Convert.ToInt16(dr["iWorkerType"]),
                        Convert.ToInt32(dr["iTreats"]),
                        Convert.ToBoolean(dr["bActive"]),
                        dr["sColor"].ToString(),
                        dr["sUniqeBarcode"].ToString()
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                CLogger.LogErr("ReplByLocal_ServiceWorkers", ex);
            }

            return bRetVal;
        }
        #endregion ReplByLocal_Activities

        /// <summary>
        /// Sends reference and settings tables for the token's item, and in most sections for its
        /// parent and real parent items too. Each numbered section has its own handler that logs
        /// under a section label. The method returns false right after the first section that
        /// fails, so later tables are not attempted. Sections inside the cutoff checks resend whole
        /// tables and run only for an early dtStart; the others send rows whose dtRepl is on or
        /// after, or after, dtStart.
        /// </summary>
        public static bool ReplByLocal_OtherTables(CInfoToken _Token, CMdb _mdb, DateTime dtStart)
        {
            // This method builds its own service instance and does not change the token's app
            // mode.
            CWebService _Service = new CWebService(_Token);
            // _DB is shared by the extras and remarks sections. Other sections build their own
            // interface or set Service directly on their line objects.
            CDBInterface _DB = new CDBInterface(_mdb, _Service);
            // A start earlier than the floor date is raised to it. The floor lies before the
            // full-load cutoff tested below, so a start raised this way still runs the full-load
            // sections.
            if (dtStart < Convert.ToDateTime("2000-01-01"))
                dtStart = Convert.ToDateTime("2000-01-01");

            bool bRetVal = true;
            string sSQL;
            DataSet ds1;
            DataRow dr1;
            short iItemId;
            short iCleanId;

            #region 1. tblJoins
            // One join line object is reused; every field it sends is overwritten from the row
            // before InsUpd.
            CtblJoinLine Join1 = new CtblJoinLine(new CDBInterface(_mdb, _Service));
            try
            {
                sSQL = "SELECT * FROM tblJoins where dtRepl >= '@dtStart'";
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                // The item filter is appended after @dtStart is replaced. Replacing @iItemId first
                // does not touch @iParentItemId or @iRealParentItemId, because their text differs
                // right after "@i".
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    Join1.iItemId = Convert.ToInt16(dr1["iItemId"]);
                    Join1.eJoinType = (eJoinType_t)Convert.ToInt32(dr1["iJoinType"]);
                    Join1.iLeftId = Convert.ToInt32(dr1["iLeftId"]);
                    Join1.iRightId = Convert.ToInt32(dr1["iRightId"]);
                    Join1.bActive = Convert.ToBoolean(dr1["bActive"]);
                    // Rows whose item id is 0 or less are skipped and leave bRetVal as it was.
                    if (Join1.iItemId > 0)
                        bRetVal = Join1.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.tblJoins", ex);
                bRetVal = false;
            }
            // Every section ends with this check, so a failure anywhere stops the method without
            // sending later tables.
            if (!bRetVal) return bRetVal;
            #endregion tblJoins

            #region 2. ItemPrice
            EZResMgr.CSIPriceLine InPrice = new EZResMgr.CSIPriceLine();
            try
            {
                // Only the item id and line key are selected. The full price line is obtained
                // through LoadByLineId on the reused InPrice before the send.
                sSQL = "SELECT iItemId, iLineId FROM ItemPrice where dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    iItemId = Convert.ToInt16(dr1["iItemId"]);
                    if (iItemId > 0)
                    {
                        int iiLineId = Convert.ToInt32(dr1["iLineId"]);
                        InPrice.LoadByLineId(iItemId, iiLineId, _mdb, false);
                        // A price line is sent only when its mid-week price and sub-item id are
                        // both positive. Other lines are skipped and do not change the result.
                        if ((InPrice.cMidWeek > 0) && (InPrice.iSubItemId > 0))
                            bRetVal = _Service.InsUpdItemPrice(iItemId,
                                InPrice.iLineId,
                                InPrice.iSubItemId,
                                InPrice.iPriceLevel,
                                InPrice.cWeekEnd,
                                InPrice.cMidWeek,
                                InPrice.cOneNightMidWeek,
                                InPrice.cOneNightWeekend,
                                InPrice.iAdultsIncInPrice,
                                InPrice.cAddAdult,
                                InPrice.cAddAdult_Weekend,
                                InPrice.cChild,
                                InPrice.cChild_Weekend,
                                InPrice.cInfant,
                                InPrice.cSingle_MidWeek,
                                InPrice.cSingle_WeekEnd,
                                InPrice.cSingle_MidWeek_OneNight,
                                InPrice.cSingle_WeekEnd_OneNight,
                                InPrice.cDailyRes_Single,
                                InPrice.cDailyRes,
                                InPrice.iUpdateBy,
                                InPrice.dtStart,
                                InPrice.dtEnd,
                                InPrice.bActive,
                                InPrice.bHolidayPriceList,
                                InPrice.iCurrency,
                                (short)InPrice.eBoardBase,
                                InPrice.cSecondExtraAdult_MidWeek,
                                InPrice.cSecondExtraAdult_Weekend,
                                InPrice.cSaparateRoom_3Childs,
                                InPrice.cSaparateRoom_3Childs_Weekend
                                ) > 0;
                    }

                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ItemPrice", ex);
                bRetVal = false;
            }
            #endregion ItemPrice

            if (!bRetVal) return bRetVal;

            #region 3. ExtrasPriceLine
            try
            {
                // Nulls in the optional extras columns become 0 or empty text so that the
                // conversions into CExtra do not throw.
                sSQL = @"SELECT iItemId, iExtraId, iExtraType, sDesc, iDebitType, cPrice, cChildPrice, case when bActive is null then 0 else bActive end as bActive, case when cCost is null then 0 else cCost end as cCost 
                        , case when bCostOnly is null then 0 else bCostOnly end as bCostOnly, case when cPropertyOwnerPercent is null then 0 else cPropertyOwnerPercent end as cPropertyOwnerPercent";
                sSQL += " , case when iActivityDefaultDuiration is null then 0 else iActivityDefaultDuiration end as iActivityDefaultDuiration";
                sSQL += " , case when bCPI is null then 0 else bCPI end as bCPI";
                sSQL += " , case when bTuristNoVat is null then 0 else bTuristNoVat end as bTuristNoVat";
                sSQL += " , case when sCookOptions is null then '' else sCookOptions end as sCookOptions";
                sSQL += " FROM ItemExtrasPriceList WHERE iItemId > 0 and dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    // A new CExtra is built for each row on the shared _DB. Its InsUpd result must
                    // be above zero for the section to go on.
                    CExtra LocalItemExtras = new CExtra(_DB);
                    LocalItemExtras.iItemId = Convert.ToInt16(dr1["iItemId"]);
                    LocalItemExtras.cChildPrice = Convert.ToDecimal(dr1["cChildPrice"]);
                    LocalItemExtras.cPrice = Convert.ToDecimal(dr1["cPrice"]);
                    LocalItemExtras.eExtraType = (eExtraType_t)Convert.ToInt32(dr1["iExtraType"]);
                    LocalItemExtras.eDebitType = (eDebitType_t)Convert.ToInt32(dr1["iDebitType"]);
                    LocalItemExtras.iExtraId = Convert.ToInt16(dr1["iExtraId"]);
                    LocalItemExtras.sDesc = dr1["sDesc"].ToString();
                    LocalItemExtras.bActive = Convert.ToBoolean(dr1["bActive"]);
                    LocalItemExtras.cCost = Convert.ToDecimal(dr1["cCost"]);
                    LocalItemExtras.bCostOnly = Convert.ToBoolean(dr1["bCostOnly"]);
                    LocalItemExtras.cPropertyOwnerPercent = Convert.ToDecimal(dr1["cPropertyOwnerPercent"]);
                    LocalItemExtras.iActivityDefaultDuiration = Convert.ToInt16(dr1["iActivityDefaultDuiration"]);
                    LocalItemExtras.bCPI = Convert.ToBoolean(dr1["bCPI"]);
                    LocalItemExtras.bTuristNoVat = Convert.ToBoolean(dr1["bTuristNoVat"]);
                    LocalItemExtras.sBonCookOptions = dr1["sCookOptions"].ToString();

                    bRetVal = LocalItemExtras.InsUpd() > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Extras", ex);
                bRetVal = false;
            }
            #endregion ExtraslPrice

            if (!bRetVal) return bRetVal;

            #region 4. PriceLevel
            try
            {
                // Levels never stamped have dtRepl set to dtStart first, so the select below,
                // which needs dtRepl >= dtStart, picks them up. A level with null dtRepl gets
                // exactly dtStart and passes that test. The result of this update is not checked.
                sSQL = "update PriceLevels set dtRepl = '@dtStart' where iItemId > 0 and dtRepl is null";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                _mdb.ExecuteSQL(sSQL);

                // This select covers only the token's own item, not its parents, and always sends
                // bActive as 1. Null board bases, virtual flags and parameters become 0 or empty
                // text.
                sSQL = @"SELECT iItemId, iPriceLevel, 1 as bActive, sDesc, bBreakFastInclude, bLunchInclude, bDinnerInclude, 
                                case when iBoardBases is null then 0 else iBoardBases end as iBoardBases, case when bVirtual is null then 0 else bVirtual end as bVirtual, case when sParams is null then '' else sParams end as sParams
                FROM PriceLevels where  iItemId > 0 and dtRepl >= '@dtStart' and iItemId = @iItemId";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL += " ORDER BY iPriceLevel";

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    bRetVal = _Service.InsUpdPriceLevels(Convert.ToInt16(dr1["iItemId"]),
                        Convert.ToInt16(dr1["iPriceLevel"]),
                        Convert.ToBoolean(dr1["bActive"]),
                        dr1["sDesc"].ToString(),
                        Convert.ToBoolean(dr1["bBreakFastInclude"]),
                        Convert.ToBoolean(dr1["bLunchInclude"]),
                        Convert.ToBoolean(dr1["bDinnerInclude"]),
                        Convert.ToInt32(dr1["iBoardBases"]),
                        Convert.ToBoolean(dr1["bVirtual"]),
                        Convert.ToString(dr1["sParams"])
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.PriceLevel", ex);
                bRetVal = false;
            }
            #endregion PriceLevel

            if (!bRetVal) return bRetVal;

            #region 5. Agents
            try
            {
                // A null agent type is sent as 2, and a null client or price level as 0. sName is
                // selected but not passed to the service.
                sSQL = "SELECT iItemId, iAgentId, sName, cAgent, case when iAgentType is null then 2 else iAgentType end as iAgentType, case When iClientId is null then 0 else iClientId end as iClientId, case when iPriceLevel is null then 0 else iPriceLevel end as iPriceLevel";
                sSQL += " FROM Agents WHERE  iItemId > 0 and dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    bRetVal = _Service.InsUpdAgents(
                        Convert.ToInt16(dr1["iItemId"]),
                        Convert.ToInt16(dr1["iAgentId"]),
                        Convert.ToInt16(dr1["iAgentType"]),
                        Convert.ToInt32(dr1["iClientId"]),
                        Convert.ToDecimal(dr1["cAgent"]),
                        Convert.ToInt16(dr1["iPriceLevel"])) > 0;

                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Agents", ex);
                bRetVal = false;
            }
            #endregion Agents

            if (!bRetVal) return bRetVal;

            // From here through the barcodes, sections run only when dtStart is at or before the
            // fixed cutoff. They send whole tables of the token's item without a dtRepl filter.
            if (dtStart <= Convert.ToDateTime("2010-01-01"))
            {
                #region 6. Rooms
                try
                {
                    CSIRooms ItemsRoom;
                    // One online room object, bound to the service and the token's item, is
                    // refilled from each local room loaded by LoadFromDB and then sent.
                    CSIRoom SIRoom = new CSIRoomOnLine(_Service, _Token.iItemId);
                    CSIRoomsList SIRooms = new CSIRoomsList(_mdb);
                    SIRooms.LoadFromDB(false, _mdb, _Token.iItemId);
                    for (int n = 0; bRetVal && n < SIRooms.lstSIsRooms.Count; n++)
                    {
                        ItemsRoom = (CSIRooms)SIRooms.lstSIsRooms[n];
                        // The inner loop does not test bRetVal, so every room of a group is sent.
                        // Only the last room's result decides whether the next group runs.
                        for (int i = 0; i < ItemsRoom.lstRooms.Count; i++)
                        {
                            SIRoom.iRoomId = ((CSIRoom)ItemsRoom.lstRooms[i]).iRoomId;
                            SIRoom.iSubItemId = ((CSIRoom)ItemsRoom.lstRooms[i]).iSubItemId;
                            SIRoom.sRoomName = ((CSIRoom)ItemsRoom.lstRooms[i]).sRoomName;
                            SIRoom.iSort = ((CSIRoom)ItemsRoom.lstRooms[i]).iSort;
                            SIRoom.iBlockSort = ((CSIRoom)ItemsRoom.lstRooms[i]).iBlockSort;
                            SIRoom.cPropertyOwnerPercent = ((CSIRoom)ItemsRoom.lstRooms[i]).cPropertyOwnerPercent;
                            SIRoom.cManagementFee = ((CSIRoom)ItemsRoom.lstRooms[i]).cManagementFee;
                            SIRoom.dtCreated = ((CSIRoom)ItemsRoom.lstRooms[i]).dtCreated;
                            SIRoom.dtEnd = ((CSIRoom)ItemsRoom.lstRooms[i]).dtEnd;
                            bRetVal = SIRoom.InsUpd(_Token.iItemId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.SIRoomsNames", ex);
                    bRetVal = false;
                }
                #endregion CSIRooms

                if (!bRetVal) return bRetVal;

                #region 7. ResTerm
                try
                {
                    EZResMgr.MyClasses.CResTermsSettings LocalResTerms = new EZResMgr.MyClasses.CResTermsSettings(_Token, _mdb, _Service);
                    // Settings are filled for the token's item before being flagged and sent.
                    LocalResTerms.Fill(_Token.iItemId);
                    // Upsert is called only when SetAllNeedUpdate returns false, and its result
                    // then becomes the section result.
                    bRetVal = LocalResTerms.SetAllNeedUpdate();
                    if (!bRetVal)
                        bRetVal = LocalResTerms.Upsert();
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ResTermsSettings", ex);
                    bRetVal = false;
                }
                #endregion ResTerm

                if (!bRetVal) return bRetVal;

                #region 8. ParamLong                
                try
                {
                    string sValue;
                    // Ten numbered term headers and ten term lines are each copied in the token's
                    // language and in English. Null or empty values are skipped.
                    for (int n = 0; n < 10; n++)
                    {
                        // bRetVal is overwritten by each send, and these loops do not stop on
                        // failure. An early failed send is therefore hidden by a later success;
                        // only the last send in this section counts.
                        sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_sTermHeader_" + n.ToString());
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "ResForm_sTermHeader_" + n.ToString(), sValue);

                        sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_sTermHeader_" + n.ToString(), eLang_t.English);
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(eLang_t.English), "ResForm_sTermHeader_" + n.ToString(), sValue);
                    }
                    for (int n = 0; n < 10; n++)
                    {
                        sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_sTermLines_" + n.ToString());
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "ResForm_sTermLines_" + n.ToString(), sValue);

                        sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_sTermLines_" + n.ToString(), eLang_t.English);
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(eLang_t.English), "ResForm_sTermLines_" + n.ToString(), sValue);
                    }

                    // The bottom line is sent whenever it is not null, even when it is empty. The
                    // other parameters here also skip empty text.
                    sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_BottomLine");
                    if (sValue != null)
                        bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "ResForm_BottomLine", sValue);
                    sValue = _mdb.GetParamLong(_Token.iItemId, "ResForm_BottomLine", eLang_t.English);
                    if (sValue != null)
                        bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(eLang_t.English), "ResForm_BottomLine", sValue);

                    // Three attachment parameters follow the same two-language pattern. The logo
                    // path and the web site are sent only in the token's language, and WebSite is
                    // read as a general parameter rather than an item one.
                    for (int n = 0; n < 3; n++)
                    {
                        sValue = _mdb.GetParamLong(_Token.iItemId, "sAttachFile;" + n.ToString());
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "sAttachFile;" + n.ToString(), sValue);

                        sValue = _mdb.GetParamLong(_Token.iItemId, "sAttachFile;" + n.ToString(), eLang_t.English);
                        if (sValue != null && sValue.Length > 0)
                            bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(eLang_t.English), "sAttachFile;" + n.ToString(), sValue);
                    }
                    sValue = _mdb.GetParamLong(_Token.iItemId, "sLogoPath");
                    if (sValue != null && sValue.Length > 0)
                        bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "sLogoPath", sValue);

                    sValue = _mdb.GetParam("WebSite");
                    if (sValue != null && sValue.Length > 0)
                        bRetVal = _Service.InsUpdItemParamLong(_Token.iItemId, Convert.ToInt16(_Token.iLang), "WebSite", sValue);

                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ResPolicy", ex);
                    bRetVal = false;
                }
                #endregion ParamLong

                if (!bRetVal) return bRetVal;

                #region 9. InvoiceBookParams
                try
                {
                    string sParamName, sValue;

                    sParamName = "sHPNumber";
                    // Each invoice book parameter is read under the token's invoice item id and
                    // written under its own item id. Values are sent as read, including null or
                    // empty ones, and only the last send's result is kept.
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "EveryTwoMonth";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "InvoiceBusinessName";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "InvoiceSelfAddress";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "cVat";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "bForceBarcode";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "FirstInvoiceType_2";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "FirstInvoiceType_0";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "FirstInvoiceType_1";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);

                    sParamName = "FirstInvoiceType_3";
                    sValue = _mdb.GetParam(_Token.iInvoiceItemId, sParamName);
                    bRetVal = _Service.InsUpdItemParam(_Token.iItemId, sParamName, sValue);
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.InvoiceBookParams", ex);
                    bRetVal = false;
                }
                #endregion InvoiceBookParams

                if (!bRetVal) return bRetVal;

                #region 10. Barcodes
                try
                {
                    // The named barcode query must hold at least three statements separated by
                    // '~'. Each of the first three is run in turn, and fewer parts make arrsSQL[n]
                    // throw into the handler.
                    sSQL = _mdb.SQLQuery("ItemBarcodes");
                    string[] arrsSQL = sSQL.Split(Convert.ToChar("~"));

                    EZdb.CItemBarcodeLineOnLine Barcodes = new EZdb.CItemBarcodeLineOnLine();
                    Barcodes.Service = _Service;
                    for (int n = 0; n < 3; n++)
                    {
                        ds1 = _mdb.ds(arrsSQL[n]);
                        for (int i = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && i < ds1.Tables[0].Rows.Count; i++)
                        {
                            dr1 = ds1.Tables[0].Rows[i];
                            Barcodes.iItemId = _Token.iItemId;
                            // The internal code joins the item type and internal key with '-', and
                            // adds '-' plus the room id only when the room id is positive. For
                            // example, type 3 and key 17 give "3-17" with room 0, or "3-17-5" with
                            // room 5.
                            Barcodes.sItemInternalCode = dr1["iItemType"].ToString() + "-" + dr1["iItemInternalKey"].ToString() +
                                (Convert.ToInt32(dr1["iRoomId"]) > 0 ? "-" + dr1["iRoomId"].ToString() : "");
                            Barcodes.sCode = dr1["sBarcode"].ToString();
                            Barcodes.sCode2 = dr1["sBarcode2"].ToString();
                            // The row loop does not test bRetVal, so only the last barcode's
                            // result reaches the section check. Every barcode is sent under the
                            // token's item id.
                            bRetVal = Barcodes.InsUpd();
                        }
                    }

                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Barcodes", ex);
                    bRetVal = false;
                }
                #endregion Barcodes

                if (!bRetVal) return bRetVal;
            }
            #region 11. Room Maintenance
            // This section and the following ones up to the next cutoff check run on every call,
            // not only for full loads.
            try
            {
                sSQL = @"SELECT iItemId,iLineId,iRoomId,sDesc,iOrderId,dtCreated,dtStart,dtEnd,	bStatus, bDeleted FROM RoomMaintenance WHERE  iItemId > 0 and dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZdb.CRoomMaintenanceLine LocalRoomMaintenance = new EZdb.CRoomMaintenanceLine();
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];

                     LocalRoomMaintenance.iItemId = Convert.ToInt16(dr1["iItemId"]);
                    // The line id is cleared to 0 for every row instead of carrying the local
                    // iLineId. One reused object is refilled and sent for each row.
                    LocalRoomMaintenance.iLineId = 0;
                     LocalRoomMaintenance.iRoomId = Convert.ToInt16(dr1["iRoomId"]);
                     LocalRoomMaintenance.sDesc = dr1["sDesc"].ToString();
                     LocalRoomMaintenance.iOrderId = Convert.ToInt32(dr1["iOrderId"]);
                     LocalRoomMaintenance.dtStart = Convert.ToDateTime(dr1["dtStart"]);
                     LocalRoomMaintenance.dtEnd = Convert.ToDateTime(dr1["dtEnd"]);
                     LocalRoomMaintenance.dtCreated = Convert.ToDateTime(dr1["dtCreated"]);
                     LocalRoomMaintenance.bStatus = Convert.ToBoolean(dr1["bStatus"]);
                     LocalRoomMaintenance.bDeleted = Convert.ToBoolean(dr1["bDeleted"]);
                     LocalRoomMaintenance.Service = _Service;

                    bRetVal = LocalRoomMaintenance.InsUpd() > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.RoomMaintenance", ex);
                bRetVal = false;
            }
            #endregion RoomsInfo
            if (!bRetVal) return bRetVal;

            if (dtStart <= Convert.ToDateTime("2010-01-01"))
            {
                #region 12. Rooms Info
                try
                {
                    // All room info rows of the token's item are sent without a date filter, with
                    // line id 0 as for maintenance. The loop goes on after a failure, so only the
                    // last row's result counts.
                    sSQL = "select iLineId, iRoomId, iLineType, sValue, bBold, bDeleted from RoomInfo where iItemId = @iItemId ORDER BY iLineId";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZdb.CRoomInfoLine LocalRoomInfo = new EZdb.CRoomInfoLine();
                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];

                        LocalRoomInfo.iItemId = _Token.iItemId;
                        LocalRoomInfo.iLineId = 0;
                        LocalRoomInfo.iRoomId = Convert.ToInt16(dr1["iRoomId"]);
                        LocalRoomInfo.iLineType = Convert.ToInt16(dr1["iLineType"]);
                        LocalRoomInfo.sValue = dr1["sValue"].ToString();
                        LocalRoomInfo.bBold = Convert.ToBoolean(dr1["bBold"]);
                        LocalRoomInfo.bDeleted = Convert.ToBoolean(dr1["bDeleted"]);
                        LocalRoomInfo.Service = _Service;

                        bRetVal = LocalRoomInfo.InsUpd() > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.RoomInfo", ex);
                    bRetVal = false;
                }
                #endregion RoomsInfo
                if (!bRetVal) return bRetVal;

                #region 13. ItemsLang
                try
                {
                    // isnull turns missing names into empty text. The item filter covers the item,
                    // its parent and its real parent.
                    sSQL = "select iItemId, iLang, isnull(sName, '') as sName, isnull(sCityName, '') as sCityName from ItemsLang where  iItemId > 0";
                    sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                    sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());

                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];

                        // Each language row sends the item name and then the city name, with
                        // iItemId as both item and reference id. The second result overwrites the
                        // first, so a failed name send is hidden by a successful city send.
                        bRetVal = _Service.SetLangName(Convert.ToInt16(dr1["iItemId"]), (short)eLangQt.Item, Convert.ToInt16(dr1["iLang"]),
                            Convert.ToInt32(dr1["iItemId"]), dr1["sName"].ToString()) > 0;
                        bRetVal = _Service.SetLangName(Convert.ToInt16(dr1["iItemId"]), (short)eLangQt.City, Convert.ToInt16(dr1["iLang"]),
                            Convert.ToInt32(dr1["iItemId"]), dr1["sCityName"].ToString()) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ItemsLang", ex);
                    bRetVal = false;
                }
                #endregion ItemsLang

                if (!bRetVal) return bRetVal;

                #region 14. SubItemsLang
                try
                {
                    sSQL = "select iItemId, iSubItemId, iLang, isnull(sName, '') as sName from SubItemsLang where  iItemId > 0";
                    sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                    sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());

                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        // Sub-item names are sent under the room-type kind, with the sub-item id
                        // as the reference id.
                        bRetVal = _Service.SetLangName(Convert.ToInt16(dr1["iItemId"]), (short)eLangQt.RoomType, Convert.ToInt16(dr1["iLang"]),
                            Convert.ToInt32(dr1["iSubItemId"]), dr1["sName"].ToString()) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ItemsLang", ex);
                    bRetVal = false;
                }
                #endregion SubItemsLang

                if (!bRetVal) return bRetVal;

                #region 15. CleanTypes
                try
                {
                    // Clean types of the token's item are sent one by one on a reused object. The
                    // loop goes on after a failure, so only the last result counts.
                    sSQL = @"select iCleanId, sDesc, sShortDesc, bCheckIn, bCheckOut, bDaily from CleanTypes where iItemId = @iItemId order by iCleanId";

                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZdb.CCleanTypeLine LocalCleanType = new EZdb.CCleanTypeLine();
                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        LocalCleanType.iCleanId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iCleanId"]);
                        LocalCleanType.sDesc = ds1.Tables[0].Rows[n]["sDesc"].ToString();
                        LocalCleanType.sShortDesc = ds1.Tables[0].Rows[n]["sShortDesc"].ToString();
                        LocalCleanType.bCheckIn = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bCheckIn"]);
                        LocalCleanType.bCheckOut = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bCheckOut"]);
                        LocalCleanType.bDaily = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bDaily"]);
                        LocalCleanType.Service = _Service;

                        bRetVal = LocalCleanType.InsUpd(_Token.iItemId) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.CleanTypes", ex);
                    bRetVal = false;
                }
                #endregion
                if (!bRetVal) return bRetVal;

                #region 16. RoomClean
                try
                {
                    // A null iRefType becomes 0. The rows' own iItemId and iLineId are selected
                    // but not sent; every line goes under the token's item.
                    sSQL = @"select iLineId, iItemId, case when iRefType is null then 0 else iRefType end as iRefType, iSubItemId, iRoomId, iCleanId, dTime from RoomsCleanTime where iItemId = @iItemId";

                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZdb.CRoomsCleanLine RoomsCleanLine = new EZdb.CRoomsCleanLine();
                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        RoomsCleanLine.iRefType = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRefType"]);
                        RoomsCleanLine.iSubItemId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iSubItemId"]);
                        RoomsCleanLine.iRoomId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRoomId"]);
                        RoomsCleanLine.iCleanId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iCleanId"]);
                        RoomsCleanLine.dTime = Convert.ToDecimal(ds1.Tables[0].Rows[n]["dTime"]);
                        RoomsCleanLine.Service = _Service;

                        bRetVal = RoomsCleanLine.InsUpd(_Token.iItemId) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.RoomsCleanTime", ex);
                    bRetVal = false;
                }
                #endregion
                if (!bRetVal) return bRetVal;
            }

            #region 17. Cleaning
            try
            {
                // Only active cleanings (iLineStatus 1) are sent, dated within the six months
                // before now and replicated since dtStart. The six-month bound moves with the
                // clock, not with dtStart.
                sSQL = "select * from Cleanings where iLineStatus = 1 and  iItemId > 0 and dtRepl >= '@dtStart' and dtDate > '@dtDate'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@dtDate", DateTime.Now.AddMonths(-6).ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    iCleanId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCleanId"]);
                    // A new cleaning line is built for each row from its clean id, the token and
                    // the database. Its fields are then overwritten from the row, and its status
                    // is forced to 1.
                    CCleaningLine LocalCleaning = new CCleaningLine(iCleanId,_Token,_mdb);
                    LocalCleaning.iCleaningId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iCleaningId"]);
                    LocalCleaning.iCleanId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCleanId"]);
                    LocalCleaning.iOrderId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iOrderId"]);
                    LocalCleaning.iRoomId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRoomId"]);
                    LocalCleaning.iTimingType = Convert.ToInt32(ds1.Tables[0].Rows[n]["iTimingType"]);
                    LocalCleaning.iTimingTypeValue = Convert.ToInt32(ds1.Tables[0].Rows[n]["iTimingTypeValue"]);
                    LocalCleaning.dtDate = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtDate"]);
                    LocalCleaning.iLineStatus = 1;
                    bRetVal = LocalCleaning.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Cleanings", ex);
                bRetVal = false;
            }
            #endregion Cleanings

            if (!bRetVal) return bRetVal;

            #region 18. CleanLine
            try
            {
                // Only cleaning lines of the token's own item are read, not those of its parents.
                sSQL = "select * from CleaningsLines where iItemId = @iItemId and dtRepl >= '@dtStart'";

                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                EZResMgr.CSchedCleaningLines SchedLines = new EZResMgr.CSchedCleaningLines(_mdb);
                SchedLines.Service = _Service;
                ds1 = _mdb.ds(sSQL);
                short iRefType;
                int iLineId;
                bool bManualSched;
                short iRoomId;
                int iRefLineId;
                DateTime dtDate;
                int iServiceWorker;
                short iLineStatus;
                for (int n = 0; (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    iRefType = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRefType"]);
                    bManualSched = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bManualSched"]);
                    iRoomId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRoomId"]);
                    iRefLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iRefLineId"]);
                    dtDate = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtDate"]);
                    iCleanId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCleanId"]);
                    iServiceWorker = Convert.ToInt32(ds1.Tables[0].Rows[n]["iServiceWorker"]);
                    iLineStatus = Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineStatus"]);
                    // The service result is ignored, so this section fails only by throwing. Every
                    // cleaning line of the token's item replicated since dtStart is sent.
                    _Service.ReplByLocalCleaningsLines(_Token.iItemId,iLineId,iRefType, bManualSched, iRoomId, iRefLineId, dtDate,
                            iCleanId, iServiceWorker, iLineStatus);
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.CleaningsLines", ex);
                bRetVal = false;
            }
            #endregion CleanLine

            if (!bRetVal) return bRetVal;
            #region 19. Deposits
            try
            {
                sSQL = "select * from Deposits where  iItemId > 0 and dtRepl >= '@dtStart'" ;
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                // One deposit header object is reused; each row refills its fields before
                // InsDeposit.
                EZdb.CDepositHeaderLine Deposit = new EZdb.CDepositHeaderLine(_Token, _mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];

                    Deposit.iDepositId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iDepositId"]);
                    Deposit.iLineStatus = Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineStatus"]);
                    Deposit.dtDate = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtDate"]);
                    Deposit.iUpdateBy = Convert.ToInt32(ds1.Tables[0].Rows[n]["iUpdateBy"]);
                    // iHPIndex is read in its own try, so a row that lacks it or holds null is
                    // sent with 0.
                    try
                    {
                        Deposit.iHPIndex = Convert.ToInt16(ds1.Tables[0].Rows[n]["iHPIndex"]);
                    }
                    catch
                    {
                        Deposit.iHPIndex = 0;
                    }
                    Deposit.Service = _Service;
                    iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    // iCleanId is reused here to hold the deposit's iResItemId, which is passed as
                    // the second argument. A value above 32767 throws on the short conversion.
                    iCleanId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iResItemId"]);
                    bRetVal = Deposit.InsDeposit(iItemId, iCleanId,Deposit.iHPIndex) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Deposits", ex);
                bRetVal = false;
            }
            #endregion Deposits

            if (!bRetVal) return bRetVal;

            #region 20. DepositsLines
            try
            {
                // Deposit lines are chosen by their header's dtRepl, not their own, so every line
                // of a resent header goes with it.
                sSQL = "select L.* from Deposits as H inner join DepositsLines as L on H.iItemId = L.iItemId and H.iDepositId = L.iDepositId where H.iItemId > 0 and H.dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (H.iItemId = @iItemId or H.iItemId = @iParentItemId or H.iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZdb.CDepositLinesLine DepositLine = new EZdb.CDepositLinesLine(_Token, _mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];

                    DepositLine.iDepositId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iDepositId"]);
                    DepositLine.iInvoiceTenderLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iInvoiceTenderLineId"]);
                    DepositLine.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);

                    DepositLine.Service = _Service;
                    DepositLine.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    bRetVal = DepositLine.Upd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Deposits", ex);
                bRetVal = false;
            }
            #endregion DepositsLines
            if (!bRetVal) return bRetVal;
            #region 21. InvoiceTender
            try
            {
                // Only tenders tied to a deposit, with an iDepositId that is non-null and above 0,
                // are sent. They go through the same deposit-line update used above.
                sSQL = "select * from InvoiceTender where iItemId > 0 and dtRepl >= '@dtStart' and case when iDepositId is null then 0 else iDepositId end > 0";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZdb.CDepositLinesLine DepositLine = new EZdb.CDepositLinesLine(_Token, _mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];

                    DepositLine.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    DepositLine.iDepositId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iDepositId"]);
                    // Here iLineId is narrowed to short, unlike the Int32 used for deposit lines.
                    // A tender line id above 32767 throws and fails the section.
                    DepositLine.iLineId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineId"]);
                    DepositLine.Service = _Service;
                    bRetVal = DepositLine.Upd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.InvoiceTender", ex);
                bRetVal = false;
            }
            #endregion InvoiceTender

            if (!bRetVal) return bRetVal;

            if (dtStart <= Convert.ToDateTime("2010-01-01"))
            {
                #region 22. Holidays
                try
                {
                    // Holiday lines with ids of 1000000 or more are left out. The kept ids are
                    // narrowed to short, so any id from 32768 to 999999 throws and fails the
                    // section.
                    sSQL = "select * from Holidays where iItemId = @iItemId and iLineId < 1000000";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                    EZdb.CHolidayLine Holiday = new EZdb.CHolidayLine();
                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];

                        Holiday.iLineId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineId"]);
                        Holiday.sDesc = Convert.ToString(ds1.Tables[0].Rows[n]["sDesc"]);
                        Holiday.dtStart = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtStart"]);
                        Holiday.dtEnd = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtEnd"]);
                        Holiday.Service = _Service;

                        bRetVal = Holiday.InsUpd(_Token.iItemId) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Holidays", ex);
                    bRetVal = false;
                }
                #endregion Holidays

                if (!bRetVal) return bRetVal;

                #region 23. CuponTypes
                try
                {
                    sSQL = "select * from CouponTypes where iItemId = @iItemId";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    short iCoupId, iCoupType;
                    int iCoupCompany;
                    string sDesc;
                    decimal cVal;
                    bool bMyCoupon = false;
                    int iFlag = 0;

                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        iCoupId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCouponId"]);

                        // Each optional column is read in its own try with a fallback, so coupon
                        // tables lacking any of them still send. Company, type and flag fall back
                        // to 0, the active flag to true, the code to empty text and both dates to
                        // a fixed default.
                        try
                        {
                            iCoupCompany = Convert.ToInt32(ds1.Tables[0].Rows[n]["iCouponCompanyId"]);
                        }
                        catch
                        {
                            iCoupCompany = 0;
                        }
                        sDesc = ds1.Tables[0].Rows[n]["sDesc"].ToString();
                        cVal = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cCouponValue"]);
                        try
                        {
                            bMyCoupon = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bMyCoupon"]);
                        }
                        catch
                        {
                            bMyCoupon = false;
                        }
                        try
                        {
                            if (ds1.Tables[0].Rows[n].IsNull("iCouponType"))
                                iCoupType = 0;
                            else
                                iCoupType = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCouponType"]);
                        }
                        catch
                        {
                            iCoupType = 0;
                        }


                        try
                        {
                            iFlag = Convert.ToInt32(ds1.Tables[0].Rows[n]["iFlag"]);
                        }
                        catch
                        {
                            iFlag = 0;
                        }

                        bool myActiv = true;
                        try
                        {
                            myActiv = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bActive"]);
                        }
                        catch { }

                        string myCoupCode = "";
                        try
                        {
                            myCoupCode = Convert.ToString(ds1.Tables[0].Rows[n]["sCouponCode"]);
                        }
                        catch { }

                        DateTime myfromDate = new DateTime(2001, 1, 1);
                        DateTime mytoDate = new DateTime(2001, 1, 1);
                        try
                        {
                            // Both dates are read in one try. If the end date fails after the
                            // start succeeded, the start keeps its read value and the end keeps
                            // the default.
                            myfromDate = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtStart"]);
                            mytoDate = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtEnd"]);
                        }
                        catch { }

                        // Coupon types are sent under the parent item id, not under the token's
                        // own item.
                        bRetVal = _Service.InsUpdCouponTypes(_Token.iParentItemId, iCoupId, iCoupCompany, sDesc, cVal, 
                            bMyCoupon, myActiv, iCoupType, iFlag, myCoupCode, myfromDate, mytoDate) > 0;

                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.CuponTypes", ex);
                    bRetVal = false;
                }
                #endregion CuponTypes

                if (!bRetVal) return bRetVal;

                #region 24. Users
                try
                {
                    sSQL = "select * from Users where iItemId = @iItemId";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZdb.CUsersLine UserLine = new EZdb.CUsersLine();
                    // One users line with the service attached is reused for every row of the
                    // token's item.
                    UserLine.Service = _Service;

                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        UserLine.iUserId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iUserId"]);
                        UserLine.sFullName = ds1.Tables[0].Rows[n]["sFullName"].ToString();
                        UserLine.sUserName = ds1.Tables[0].Rows[n]["sUserName"].ToString();
                        UserLine.sUserPwd = "<DEFAULT_USER_PASSWORD>";
                        UserLine.ePermission = (eUserPermission_t)Convert.ToInt32(ds1.Tables[0].Rows[n]["iPermission"]);
                        UserLine.bActive = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bActive"]);
                        UserLine.iBranchItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iBranchItemId"]);                        

                        bRetVal = UserLine.InsUpd(_Token.iItemId) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Users", ex);
                    bRetVal = false;
                }
                #endregion Users

                if (!bRetVal) return bRetVal;

                #region 25. ExpensesTypes
                try
                {
                    sSQL = @"select iItemId, iExpenseId, sDesc , iExpenseType , cPartiality , cDepreciation , cVatPartiality from ExpensesTypes where iItemId = @iItemId";
                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZdb.CExpenseType ExpLine = new EZdb.CExpenseType(_Service);

                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];

                        ExpLine.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                        ExpLine.iExpenseId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iExpenseId"]);
                        ExpLine.sDesc = Convert.ToString(ds1.Tables[0].Rows[n]["sDesc"]);
                        ExpLine.eExpenseType = (eExpenseType_t)Convert.ToInt32(ds1.Tables[0].Rows[n]["iExpenseType"]);
                        // The three ratio columns are each read in their own try and fall back to
                        // 0 when missing or null.
                        try
                        {
                            ExpLine.cPartiality = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cPartiality"]);
                        }
                        catch
                        {
                            ExpLine.cPartiality = 0;
                        }
                        try
                        {
                            ExpLine.cDepreciation = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cDepreciation"]);
                        }
                        catch
                        {
                            ExpLine.cDepreciation = 0;
                        }
                        try
                        {
                            ExpLine.cVatPartiality = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cVatPartiality"]);
                        }
                        catch
                        {
                            ExpLine.cVatPartiality = 0;
                        }
                        bRetVal = ExpLine.InsUpd();
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ExpensesTypes", ex);
                    bRetVal = false;
                }
                #endregion ExpensesTypes

                if (!bRetVal) return bRetVal;
            }

            #region 26. tblExpenses
            try
            {
                // Expenses run on every call. Null sub-item and room values become 0 in the query.
                sSQL = @"select iItemId, iLineId,
                case when E.iSubItemId is null then 0 else E.iSubItemId end  as iSubItemId,
                case when E.iRoomId is null then 0 else E.iRoomId end as iRoomId,
                iParentLineId,bHasChilds,iExpenseId,dtCreated,dtValue,cInputAmount, cAmountNoVat, cVat, cAmount from tblExpenses as E
                where  iItemId > 0 and dtRepl >= '@dtStart'";
                sSQL = sSQL + " AND (iItemId = @iItemId or iItemId = @iParentItemId or iItemId = @iRealParentItemId)";
                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@iParentItemId", _Token.iParentItemId.ToString());
                sSQL = sSQL.Replace("@iRealParentItemId", _Token.iRealParentItemId.ToString());
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd HH:mm"));
                EZInvoice.CExpenseLine ExpLine = new EZInvoice.CExpenseLine(_Service, 0);
                ExpLine.Service = _Service;
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];

                    ExpLine.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    ExpLine.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    ExpLine.iSubItemId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iSubItemId"]);
                    ExpLine.iRoomId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRoomId"]);
                    ExpLine.iParentLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iParentLineId"]);
                    ExpLine.bHasChild = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bHasChilds"]);
                    // iExpenseId goes through ToString before the short conversion, so a null
                    // value becomes empty text and throws a FormatException into the handler.
                    ExpLine.iExpenseId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iExpenseId"].ToString());
                    ExpLine.dtCreated = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtCreated"]);
                    ExpLine.dtValue = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtValue"]);    
                    ExpLine.cInputAmount = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cInputAmount"]);
                    ExpLine.cAmountNoVat = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cAmountNoVat"]);
                    ExpLine.cVat = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cVat"]);
                    ExpLine.cAmount = Convert.ToDecimal(ds1.Tables[0].Rows[n]["cAmount"]);
                    bRetVal = ExpLine.InsUpd();
                }
                // Here the failure check sits inside the try, so a failed expense returns before
                // the handler rather than after it.
                if (!bRetVal) return bRetVal;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.tblExpenses", ex);
                bRetVal = false;
            }
            #endregion tblExpense

            // Client status types are resent in full only for an early start, like the other
            // cutoff sections.
            if (dtStart <= Convert.ToDateTime("2010-01-01"))
            {
                #region 27. Client Status Type
                try
                {
                    sSQL = @"select iStatusId, sDesc from ClientStatusTypes where iItemId = @iItemId order by iStatusId";

                    sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());

                    EZMiscForms.CClientStatusTypeLine LocalClientStatus = new EZMiscForms.CClientStatusTypeLine();
                    ds1 = _mdb.ds(sSQL);
                    for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                    {
                        dr1 = ds1.Tables[0].Rows[n];
                        LocalClientStatus.iStatusId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iStatusId"]);
                        LocalClientStatus.sDesc = ds1.Tables[0].Rows[n]["sDesc"].ToString();
                        LocalClientStatus.Service = _Service;

                        bRetVal = LocalClientStatus.InsUpd(_Token.iItemId) > 0;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("TransferOffLineToOnLine_OtherTables.ClientStatusTypes", ex);
                    bRetVal = false;
                }
                #endregion Client Status Type
                if (!bRetVal) return bRetVal;
            }
            #region 27. tblStatus
            try
            {
                // From here on, sections compare dtRepl with > rather than >=, so a row stamped
                // exactly at dtStart's minute is skipped. For example, with dtStart at 10:30, a
                // row at 10:30:00 is not sent here, while the >= sections above do send it.
                sSQL = @"select * from tblStatus where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZMiscForms.CTblStatusLine LocalClientStatus;
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    // A new status line is built for each row from its table name before its
                    // fields are set.
                    LocalClientStatus = new EZMiscForms.CTblStatusLine(ds1.Tables[0].Rows[n]["sTblName"].ToString());
                    LocalClientStatus.sTblName = ds1.Tables[0].Rows[n]["sTblName"].ToString();
                    LocalClientStatus.iStatusId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iStatusId"]);
                    LocalClientStatus.sDesc = ds1.Tables[0].Rows[n]["sDesc"].ToString();
                    LocalClientStatus.Service = _Service;

                    bRetVal = LocalClientStatus.InsUpd(_Token.iItemId) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.tblStatus", ex);
                bRetVal = false;
            }
            #endregion tblStatus
            if (!bRetVal) return bRetVal;
            #region 28. MarketingHeader
            try
            {
                sSQL = @"select * from MarketingHeader where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZResMgr.CMarketingHeader LocalClientStatus = new EZResMgr.CMarketingHeader(_mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    LocalClientStatus.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    LocalClientStatus.bDeleted = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bDeleted"]);
                    LocalClientStatus.iAdvertiserId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iAdvertiserId"]);
                    LocalClientStatus.iClientId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iClientId"]);
                    LocalClientStatus.iContactId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iContactId"]);
                    LocalClientStatus.iMarketingStatus = Convert.ToInt16(ds1.Tables[0].Rows[n]["iMarketingStatus"]);
                    LocalClientStatus.sDesc = ds1.Tables[0].Rows[n]["sDesc"].ToString();
                    // iClerkId is optional and falls back to 0 when it is missing or null.
                    try
                    {
                        LocalClientStatus.iClerkId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iClerkId"]);
                    }
                    catch
                    {
                        LocalClientStatus.iClerkId = 0;
                    }
                    LocalClientStatus.Service = _Service;

                    bRetVal = LocalClientStatus.InsUpd() > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.MarketingHeader", ex);
                bRetVal = false;
            }
            #endregion MarketingHeader
            if (!bRetVal) return bRetVal;
            #region 29. MarketingLines
            try
            {
                sSQL = @"select * from MarketingLines where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZResMgr.CMarketingLines LocalClientStatus = new EZResMgr.CMarketingLines(_mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    LocalClientStatus.iHeaderLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iHeaderLineId"]);
                    // Unlike the header, the lines read iClerkId without a fallback, so a null
                    // clerk throws and fails the section.
                    LocalClientStatus.iClerkId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iClerkId"]);
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    LocalClientStatus.iStatus = Convert.ToInt16(ds1.Tables[0].Rows[n]["iStatus"]);
                    LocalClientStatus.iNextStatus = Convert.ToInt16(ds1.Tables[0].Rows[n]["iNextStatus"]);
                    LocalClientStatus.sSummary = ds1.Tables[0].Rows[n]["sSummary"].ToString();
                    LocalClientStatus.dtStatus = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtStatus"]);
                    LocalClientStatus.dtNextStatus = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtNextStatus"]);

                    try
                    {
                        LocalClientStatus.iLineType = Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineType"]);
                    }
                    catch
                    {
                        LocalClientStatus.iLineType = 0;
                    }
                    LocalClientStatus.Service = _Service;

                    bRetVal = LocalClientStatus.InsUpd() > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.MarketingLines", ex);
                bRetVal = false;
            }
            #endregion MarketingLines
            if (!bRetVal) return bRetVal;
            #region 30. TaxSettings
            try
            {
                sSQL = @"select * from TaxSettings where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZResMgr.CMarketingLines LocalClientStatus = new EZResMgr.CMarketingLines(_mdb);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    // Tax settings are written under the token's invoice item id, and iLineId is
                    // narrowed to short.
                    bRetVal = _Service.InsUpdTaxSettings(_Token.iInvoiceItemId,
                        Convert.ToInt16(ds1.Tables[0].Rows[n]["iLineId"]),
                        ds1.Tables[0].Rows[n]["sDesc"].ToString(),
                        Convert.ToDecimal(ds1.Tables[0].Rows[n]["cTax"]),
                        Convert.ToBoolean(ds1.Tables[0].Rows[n]["bIncInPrice"]),
                        Convert.ToBoolean(ds1.Tables[0].Rows[n]["bRoomRate"]),
                        Convert.ToBoolean(ds1.Tables[0].Rows[n]["bServicies"])
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.TaxSettings", ex);
                bRetVal = false;
            }
            #endregion TaxSettings
            if (!bRetVal) return bRetVal;

            #region 31. Currencies
            try
            {
                sSQL = @"select * from Currencies where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                CCurrency LocalClientStatus = new CCurrency();
                LocalClientStatus._mdb = _mdb;
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    // Currencies are stored under the invoice item id, not under the row's or the
                    // token's item id.
                    LocalClientStatus.iItemId = _Token.iInvoiceItemId;
                    LocalClientStatus.iCurrencyId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iCurrencyId"]);
                    LocalClientStatus.sShortDesc = ds1.Tables[0].Rows[n]["sShortDesc"].ToString();
                    LocalClientStatus.sCountryName = ds1.Tables[0].Rows[n]["sCountryName"].ToString();
                    LocalClientStatus.sCurrencySymbol = ds1.Tables[0].Rows[n]["sCurrencySymbol"].ToString();
                    LocalClientStatus._Service = _Service;

                    bRetVal = LocalClientStatus.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.Currencies", ex);
                bRetVal = false;
            }
            #endregion Currencies
            if (!bRetVal) return bRetVal;

            #region 32. tblTexts
            try
            {
                sSQL = @"select * from tblTexts where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZBrain.CtblTextLine LocalClientStatus = new CtblTextLine(new CDBInterface(_mdb, _Service));
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    // The reference type is cast from the row's integer into the enum without a
                    // range check. iRefId is narrowed to short here, but kept as int for the
                    // remarks below.
                    LocalClientStatus.etblTextRefType = (etblTextRefType_t)Convert.ToInt32(ds1.Tables[0].Rows[n]["iRefType"]);
                    LocalClientStatus.iRefId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iRefId"]);
                    LocalClientStatus.sText = ds1.Tables[0].Rows[n]["sText"].ToString();
                    bRetVal = LocalClientStatus.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.tblTexts", ex);
                bRetVal = false;
            }
            #endregion tblTexts
            if (!bRetVal) return bRetVal;

            #region 33 tblRemarks
            try
            {
                sSQL = @"select * from tblRemarks where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                EZBrain.CtblRemarkLine LocalClientStatus = new CtblRemarkLine(_DB);
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    LocalClientStatus.etblTextRefType = (etblTextRefType_t)Convert.ToInt32(ds1.Tables[0].Rows[n]["iRefType"]);
                    // Remarks use the shared _DB, while texts above build a new interface for the
                    // same database and service.
                    LocalClientStatus.iRefId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iRefId"]);
                    LocalClientStatus.sRemark = ds1.Tables[0].Rows[n]["sRemark"].ToString();
                    bRetVal = LocalClientStatus.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.tblRemarks", ex);
                bRetVal = false;
            }
            #endregion tblRemarks
            if (!bRetVal) return bRetVal;

            #region 34. PriceLevels_BetweenDates
            try
            {
                sSQL = @"select * from PriceLevels_BetweenDates where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                CPriceLevels_BetweenDates LocalClientStatus = new CPriceLevels_BetweenDates();
                LocalClientStatus._mdb = _mdb;
                LocalClientStatus._Service = _Service;
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    LocalClientStatus.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    LocalClientStatus.iPriceLevel = Convert.ToInt16(ds1.Tables[0].Rows[n]["iPriceLevel"]);
                    // Dates pass through ToString and back through Convert.ToDateTime. This round
                    // trip relies on both calls using the same current culture.
                    LocalClientStatus.dtStart = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtStart"].ToString());
                    LocalClientStatus.dtEnd = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtEnd"].ToString());
                    LocalClientStatus.bActive = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bActive"]);
                    bRetVal = LocalClientStatus.InsUpd() > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.PriceLevels_BetweenDates", ex);
                bRetVal = false;
            }
            #endregion MarketingLines
            if (!bRetVal) return bRetVal;
            #region 35. WorkerScheduler
            try
            {
                sSQL = @"select * from WorkersScheduler where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                // Worker schedules, package headers and rooming lists bound dtRepl to the second;
                // the other > sections bound it to the minute. With dtStart at 10:30:45, these use
                // 10:30:45 and the others use 10:30.
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm:ss"));

                CWorkerSchudelerLine LocalClientStatus = new CWorkerSchudelerLine();
                LocalClientStatus._mdb = _mdb;
                LocalClientStatus._Service = _Service;
                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    LocalClientStatus.iItemId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iItemId"]);
                    LocalClientStatus.iLineId = Convert.ToInt32(ds1.Tables[0].Rows[n]["iLineId"]);
                    LocalClientStatus.iWorkerId = Convert.ToInt16(ds1.Tables[0].Rows[n]["iWorkerId"]);
                    LocalClientStatus.dtStart = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtStart"].ToString());
                    LocalClientStatus.dtEnd = Convert.ToDateTime(ds1.Tables[0].Rows[n]["dtEnd"].ToString());
                    LocalClientStatus.bActive = Convert.ToBoolean(ds1.Tables[0].Rows[n]["bActive"]);
                    bRetVal = LocalClientStatus.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.WorkersScheduler", ex);
                bRetVal = false;
            }
            #endregion MarketingLines
            if (!bRetVal) return bRetVal;
            #region 36. PackageHeader
            try
            {
                // Null room price, dynamic and virtual flags become 0 in the query so that their
                // conversions do not throw.
                sSQL = @"select iItemId, iPackageId, iExtraId, bWithLina, bActive, case when cRoomPrice is null then 0 else cRoomPrice end as cRoomPrice, case when bDynamic is null then 0 else bDynamic end as bDynamic, case when bVirtual is null then 0 else bVirtual end as bVirtual from PackageHeader where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm:ss"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    bRetVal = _Service.InsUpdPackageHeader(
                        Convert.ToInt16(dr1["iItemId"]),
                        Convert.ToInt16(dr1["iPackageId"]),
                        Convert.ToInt16(dr1["iExtraId"]), 
                        Convert.ToBoolean(dr1["bWithLina"]),
                        Convert.ToBoolean(dr1["bActive"]),
                        Convert.ToDecimal(dr1["cRoomPrice"]),
                        Convert.ToBoolean(dr1["bDynamic"]),
                        Convert.ToBoolean(dr1["bVirtual"])
                        ) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.PackageHeader", ex);
                bRetVal = false;
            }
            #endregion PackageHeader
            if (!bRetVal) return bRetVal;
            #region 37. PackageLines
            try
            {
                sSQL = @"select iItemId, iPackageId, iIndex, iExtraId, iQty, cPrice, bActive from PackageLines where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    bRetVal = _Service.InsUpdPackageLine(
                        Convert.ToInt16(dr1["iItemId"]),
                        Convert.ToInt16(dr1["iPackageId"]),
                        Convert.ToInt16(dr1["iIndex"]),
                        Convert.ToInt16(dr1["iExtraId"]),
                        Convert.ToInt16(dr1["iQty"]), 
                        Convert.ToDecimal(dr1["cPrice"]),
                        Convert.ToBoolean(dr1["bActive"])) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.PackageLines", ex);
                bRetVal = false;
            }
            #endregion PackageHeader
            if (!bRetVal) return bRetVal;
            #region 38 RoomingList
            try
            {
                // A null iNoVat is sent as 0.
                sSQL = @"select iItemId, iReservationsLineId, sClientName, bStaff, case when iNoVat is null then 0 else iNoVat end as iNoVat from RoomingList where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm:ss"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    bRetVal = _Service.InsUpdRoomingList(
                        Convert.ToInt16(dr1["iItemId"]), 
                        Convert.ToInt32(dr1["iReservationsLineId"]),
                        dr1["sClientName"].ToString(),
                        Convert.ToBoolean(dr1["bStaff"]),
                        Convert.ToInt16(dr1["iNoVat"])) > 0;
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.RoomingList", ex);
                bRetVal = false;
            }
            #endregion RoomingList
            if (!bRetVal) return bRetVal;
            #region 39 RestaurantTblsStatus
            try
            {
                sSQL = @"select iItemId, iTableId, sValue from RestaurantTblsStatus where iItemId = @iItemId and dtRepl > '@dtRepl'";

                sSQL = sSQL.Replace("@iItemId", _Token.iItemId.ToString());
                sSQL = sSQL.Replace("@dtRepl", dtStart.ToString("yyyy-MM-dd HH:mm"));

                ds1 = _mdb.ds(sSQL);
                for (int n = 0; bRetVal && (ds1 != null) && (ds1.Tables.Count > 0) && (ds1.Tables[0].Rows.Count > 0) && n < ds1.Tables[0].Rows.Count; n++)
                {
                    dr1 = ds1.Tables[0].Rows[n];
                    // A new restaurant table object is built for each row, and its Table_Info is
                    // parsed from the stored sValue text before InsUpd. Failures here are logged
                    // under the RoomingList label, the same label as the section before.
                    EZResMgr.CRestTable rt1 = new EZResMgr.CRestTable(_Token, _mdb, _Service);
                    rt1.iItemId = Convert.ToInt16(dr1["iItemId"]);
                    rt1.iTableId = Convert.ToInt16(dr1["iTableId"]);
                    rt1.Table_Info.FromString(dr1["sValue"].ToString());
                    bRetVal = rt1.InsUpd();
                }
            }
            catch (Exception ex)
            {
                CLogger.LogErr("TransferOffLineToOnLine_OtherTables.RoomingList", ex);
                bRetVal = false;
            }
            #endregion RoomingList
            // The last section's result is returned directly.
            return bRetVal;
        }

    }
}
