/*
 * Runs the reservation actions a front-desk screen triggers on an order: checking out to an
 * invoice or card payment, cancelling, adding extras, moving or unassigning a room, and coding
 * access keys. Each action is a static method that talks to the user through dialogs and returns a
 * status. Every method is keyed by the item id, order id and line type, and works through the
 * shared CInfoToken (language, license bits, app mode, user) and the CMdb database object, which
 * runs SQL built by text substitution. Where the token's app mode is Client, room moves go through
 * CWebService and are followed by background replication, while Server mode calls the CMdb
 * routines itself. The three shorter btCheckOut overloads only forward defaults to the full one;
 * the other methods stand alone.
 */
using System.Windows.Forms;
using EZdb;
using EZResMgr;
using EZCommon;
using EZInvoice;
using EZMisc;
using EZMiscForms;
using EZResMgr.MyClasses;
using EZResMgr.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Data;
using EZBrain;

namespace MidaLia
{
	
	/// <summary>
	/// Holds no fields, so every value comes in through parameters or is read from the database on
	/// each call, and the methods share no state between calls.
	/// </summary>
	public static class CResActions
	{
        /// <summary>
        /// Shortest overload: no specific reservation line (-1), no coupon known yet, and a null
        /// line list, so the full version looks up coupons itself and decides which lines to bill
        /// from the order's line count.
        /// </summary>
        public static int btCheckOut(Form frmParent, eFlowType_t eFlowType, CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            return btCheckOut(frmParent, eFlowType, _Token, _mdb, iItemId, iOrderId, eLineType, (int)-1, false, false);
        }

        /// <summary>
        /// Same defaults as the shortest overload but with a caller-chosen set of reservation
        /// lines; a non-empty list skips the coupon lookup and is handed to the invoice form in the
        /// Bronze path.
        /// </summary>
        public static int btCheckOut(Form frmParent , eFlowType_t eFlowType , CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType ,
            CLstReservationLines lstReservationLines)
        {
            return btCheckOut(frmParent, eFlowType, _Token, _mdb, iItemId, iOrderId, eLineType, (int)-1, false, false, lstReservationLines);
        }


        /// <summary>
        /// Single-line overload; the null list it passes is replaced by an empty one in the full
        /// method, so only iReservationsLineId selects the line here.
        /// </summary>
        public static int btCheckOut(Form frmParent , eFlowType_t eFlowType , CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType, int iReservationsLineId,
            bool bCoupon, bool bCouponRecieved)
        {
            return btCheckOut(frmParent, eFlowType, _Token, _mdb, iItemId, iOrderId, eLineType, iReservationsLineId, bCoupon, bCouponRecieved, null);
        }

		/// <summary>
		/// Returns 0 on completion and on most cancels or refusals, and -1 only when the user
		/// cancels the split question for a guest bill. The work runs in stages: bookkeeping
		/// refreshes, coupon and service-invoice checks, choice of bill type and of which lines to
		/// bill, then a hand-off chosen by license bits (invoice form, EzDesk invoice, credit-card
		/// collection, or a reservation-form event). An iReservationsLineId of -1 means no line was
		/// given; several steps may reset it to 0 before it reaches the invoice form.
		/// </summary>
		public static int btCheckOut(Form frmParent , eFlowType_t eFlowType , CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType, int iReservationsLineId,
			bool bCoupon, bool bCouponRecieved , CLstReservationLines lstReservationLines)
		{
            Int16 iResCount_Active;
			string sCmd;
			int iReturnVal = 0;
			int iAgentId;
			int iClientId = 0;
            bool bReportCheckOutBeforeInvoice = false;
            decimal cCommission = 0;
            DataSet ds , ds_Lines;
			DataRow dr;

			eBill_Type_t eBillType;
            
			CItem oItem;
			oItem = _Token.GetItem(iItemId);

            // Later steps read Count and lst, so a null list becomes an empty one here instead of
            // being null-checked at each use.
            if (lstReservationLines == null)
                lstReservationLines = new CLstReservationLines();

            if (_Token.eAppMode == AppMode .Client)
            {
                if (_Token.dtLastRepl_LocalTime < DateTime.Now.AddMinutes(-5))
                {
                    // Not recently. We perform replication just to make sure things are ready, even if someone else
                    // already did recently. Remember the client is meant to be working on localhost, so this 
                    // should be fast. On remote server it may take more time. But the recoops is made critical 
                    // enough to make a recent enough attempt first. And if it not, we'll do it here.
                    CReplicator oRepl = new CReplicator(_Token);
                    oRepl.Replicate();
                    // A failed replication is reported but does not stop the checkout; the queries
                    // below then run against whatever the local database holds.
                    if (!oRepl.bStatus)
                        CMsg.Show(_Token, _Token.Dictionary.Translate("Action Failed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Reads the order's flag bits and stored card string; the card string is used only by
            // the AddOn_EZEPayment branch near the end.
            sCmd = string.Format("select iFlag, sCCard from Orders where iItemId = {0} and iOrderId = {1} and iLineType ={2}", iItemId, iOrderId, (int)eLineType);
            DataSet dsOrder = _mdb.ds(sCmd);
            int iFlag = 0;
            // A missing row or an unreadable iFlag leaves iFlag at 0, which lets the checkout go
            // on.
            try
            {
                iFlag = Convert.ToInt32(dsOrder.Tables[0].Rows[0]["iFlag"]);
            }
            catch
            {
            }
            // Tests the bit of value 16 (2 to the 4th): iFlag 18 has it set (18 & 16 = 16), so
            // message 412 is shown and the method returns 0 before anything is written; iFlag 7
            // does not have it.
            if ((iFlag & Convert.ToInt32(Math.Pow(2, 4))) > 0)
            {
                CMsg.Show(_Token, _mdb.Msg(412, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return 0;
            }

            // This read has no catch, so the order row is expected to exist at this point; a null
            // column gives an empty string.
            string sCCard = dsOrder.Tables[0].Rows[0]["sCCard"].ToString();
            // The new watermark is taken before the query runs, so rows that change while the loop
            // updates are picked up again next time rather than skipped.
            var dtUpdLastbHasTenderLines = DateTime.Now;
            var dtLastbHasTenderLines = Convert.ToDateTime("2001-01-01");
            // The start date comes from the stored dtLastbHasTenderLines parameter; the 2001-01-01
            // value assigned just above is overwritten here.
            dtLastbHasTenderLines = _mdb.GetdtParam("dtLastbHasTenderLines");
            sCmd = _mdb.SQLQuery("Misc");
            // The Misc query text holds several statements separated by '~'; element 20 (the 21st)
            // is used, with @dtDate filled in as yyyy-MM-dd.
            sCmd = sCmd.Split(Convert.ToChar("~"))[20];
            sCmd = sCmd.Replace("@dtDate", dtLastbHasTenderLines.ToString("yyyy-MM-dd"));
            ds = _mdb.ds(sCmd);
            bool boSaveDayLoop = true;
            // Each returned row writes its iCount into bHasTenderLines of one invoice header; the
            // loop stops at the first update that ExecuteSQL reports as failed.
            for (int idt = 0; boSaveDayLoop && idt < ds.Tables[0].Rows.Count; idt++)
            {
                dr = ds.Tables[0].Rows[idt];
                sCmd = string.Format("UPDATE InvoiceHeader set bHasTenderLines = {2} WHERE iItemId = {0} and iInvoiceInternalKey = {1}", dr["iItemId"].ToString(), dr["iInvoiceInternalKey"].ToString(), dr["iCount"].ToString());
                boSaveDayLoop = _mdb.ExecuteSQL(sCmd);
            }
            // The watermark moves forward only if every update succeeded (or there were no rows),
            // so after a failure the same date range is processed again on the next checkout.
            if (boSaveDayLoop)
            {
                _mdb.SetParam("dtLastbHasTenderLines", dtUpdLastbHasTenderLines);
            }

            // The coupon lookup runs only when the caller named no line, passed no list and did
            // not already flag a coupon; otherwise the passed bCoupon and bCouponRecieved are kept
            // as they are.
            if (iReservationsLineId == -1 && lstReservationLines.Count == 0 && !bCoupon)
            {
                //We do not want to allow paying if there is an open coupon set to be recieved in this order.
                sCmd = _mdb.SQLQuery("CouponRecieving");
                // Element 1 of the '~'-separated CouponRecieving query is used;
                // @iReservationsLineId is always -1 on this path, since the condition above
                // requires it.
                sCmd = sCmd.Split(Convert.ToChar("~"))[1];
                sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                sCmd = sCmd.Replace("@iReservationsLineId", iReservationsLineId.ToString());
                ds = _mdb.ds(sCmd);
                // bCoupon is true when any coupon row exists; bCouponRecieved starts true and
                // turns false at the first row whose flag is false, which also ends the loop. Rows
                // true, false, true give false; no rows give bCoupon false and bCouponRecieved
                // true.
                bCoupon = ds.Tables[0].Rows.Count > 0;
                bCouponRecieved = true;
                for (int idt = 0; bCouponRecieved && idt < ds.Tables[0].Rows.Count; idt++)
                {
                    dr = ds.Tables[0].Rows[idt];
                    bCouponRecieved = Convert.ToBoolean(dr["bCouponRecieved"]);
                }
            }

            //Is there an uninvoiced Service Invoice for this OrderId?
            sCmd = "select IH.iInvoiceInternalKey, IH.iInvoiceId from InvoiceHeader as IH " +
                "inner join InvoiceLines as IL on IH.iItemId = IL.iItemId and IH.iInvoiceInternalKey = IL.iInvoiceInternalKey " +
                "left join InvoiceJoin as IJ on IH.iItemId = IJ.iItemId and IH.iInvoiceInternalKey = IJ.iBaseInvInternalKey " +
                "where IH.iInvoiceType = @iInvoiceType and IJ.iBaseInvInternalKey is null and IL.iResItemId = @iItemId and IL.iBaseDocType = 100 and IL.iBaseDocId = @iOrderId ";
            // Matches service invoices that have a line pointing at this order (base document type
            // 100, base document id equal to the order) and no InvoiceJoin row naming them as
            // base; the left join with 'is null' keeps only headers not yet used as a base, and a
            // header can appear once per matching line.
            sCmd = sCmd.Replace("@iItemId", oItem.iItemId.ToString());
            sCmd = sCmd.Replace("@iInvoiceType", ((int)eInvoiceType_t.ServiceInvoice).ToString());
            sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
            ds = _mdb.ds(sCmd);
            // Only the first row (idt == 0) prompts the user; later rows still run through the
            // loop but show nothing.
            for (int idt = 0; idt < ds.Tables[0].Rows.Count; idt++)
            {
                int iInvoiceInternalKey = 0;
                int iInvoiceId = 0;
                // An unreadable id stays 0, so the prompt can show invoice number 0 and the form
                // gets key 0.
                try
                {
                    iInvoiceId = Convert.ToInt32(ds.Tables[0].Rows[idt]["iInvoiceId"]);
                    iInvoiceInternalKey = Convert.ToInt32(ds.Tables[0].Rows[idt]["iInvoiceInternalKey"]);
                }
                catch
                {
                }
                string sMsg = _mdb.Msg(264, _Token.eLang);
                //Message: "There is an uninvoiced service Invoice no. " + the service invoice number + ". Do you wish to invoice it now?"
                if (idt == 0 && (CMsg.Show(_Token, sMsg + " " + iInvoiceId.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.OK)
                {
                    // Setting this flag skips the whole checkout below: the service invoice form
                    // opens modeless and the method returns 0 right after.
                    bReportCheckOutBeforeInvoice = true;
                    frmInvoice frmServiceInvoice = new frmInvoice(false , _Token, _mdb, false, iItemId, EZResMgr.eAttribution_t.Corporate);
                    // The form is told which service invoice to base itself on by internal key,
                    // not by the displayed invoice number shown in the prompt.
                    frmServiceInvoice.iServiceInvoiceBasedOn = iInvoiceInternalKey;
                    frmServiceInvoice.Show();
                }
            }

            if (!bReportCheckOutBeforeInvoice)
            {
                //Check that there is one room only left, because otherwise we're talking about merged rooms, and merged rooms in MidaLia may be checked out one at a time.!
                sCmd = "SELECT count(iLineId) from Reservations WHERE iItemId = @iItemId AND iLineType = @iLineType AND iOrderId = @iOrderId AND iLineStatus = 1";
                sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                sCmd = sCmd.Replace("@iLineType", ((int)eLineType).ToString());
                sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                // Counts this order's lines with iLineStatus = 1; the count drives later choices,
                // e.g. with 1 such line a given line id is reset to 0 for non-corporate bills, and
                // with more than 1 the split questions are asked.
                iResCount_Active = Convert.ToInt16(_mdb.ExecuteScaler(sCmd));


                if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0 || (_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.AddOn_EzDesk)) > 0)
                {
                    if (iReservationsLineId > 0 || lstReservationLines.Count > 0)
                    {
                        sCmd = "SELECT case when iClientId is null then 0 else iClientId end as iClientId from Reservations WHERE iItemId = @iItemId AND iLineType = @iLineType AND iOrderId = @iOrderId AND iLineId = @iReservationsLineId AND iLineStatus = 1";
                        sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                        sCmd = sCmd.Replace("@iLineType", ((int)eLineType).ToString());
                        sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                        if (iReservationsLineId > -1)
                            sCmd = sCmd.Replace("@iReservationsLineId", iReservationsLineId.ToString());
                        else
                            sCmd = sCmd.Replace("@iReservationsLineId", lstReservationLines.lst[0].ToString());
                        ds = _mdb.ds(sCmd);
                        try
                        {
                            Convert.ToInt32(ds.Tables[0].Rows[0]["iClientId"]);
                        }
                        catch
                        {
                        }
                    }
                }

                iAgentId = 0;
                sCmd = "select iAgentId from Orders where iItemId = " + iItemId.ToString() + " and iLineType =" + ((int)eLineType).ToString() + " and iOrderId = " + iOrderId.ToString();
                // Any conversion failure sets the agent id to 0, which keeps the bill type at
                // Guest and skips the agent-type query.
                try
                {
                    iAgentId = Convert.ToInt16(_mdb.ExecuteScaler(sCmd));
                }
                catch
                {
                    iAgentId = 0;
                }

                eAgentType_t eAgentType = eAgentType_t.Other;
                // The agent type is read through the item's parent (Items.iParentItemId joined to
                // Agents.iItemId); with no agent the type stays Other.
                if (iAgentId > 0)
                    eAgentType = (eAgentType_t)Convert.ToInt32(_mdb.ExecuteScaler("select iAgentType from Items as I inner join Agents as T on I.iParentItemId = T.iItemId where I.iItemId = " + iItemId.ToString() + " and iAgentId = " + iAgentId.ToString()));

                eBillType = eBill_Type_t.Guest;
                // Only corporate agents get the bill-type choice; all others keep Guest.
                // ShowOptions returning 1 gives CorporateBill, 2 gives CombinedBill, and any other
                // value returns 0 from the method without opening anything.
                if (iAgentId > 0 && eAgentType == eAgentType_t.Corporate)
                {
                    int iRetVal = CMsg.ShowOptions(frmParent , _Token, _mdb.Translate("GuestBill", _Token.eLang), _mdb.Translate("AgentBill", _Token.eLang));
                    if (iRetVal == 2)
                    {
                        eBillType = eBill_Type_t.CombinedBill;
                    }
                    else if (iRetVal == 1)
                    {
                        eBillType = eBill_Type_t.CorporateBill;
                    }
                    else
                    {
                        return 0; //cancel
                    }
                    //If this is a combined order, the we must ask the user if more then one room is going to be checked-out.
                    if (iResCount_Active > 1 && iReservationsLineId > 0)
                    {
                        iRetVal = CMsg.ShowOptions(frmParent, _Token, _mdb.Msg(141, _Token.eLang), _mdb.Msg(142, _Token.eLang));
                        if (iRetVal == 1)
                        {
                            iReservationsLineId = 0; //This order is split to 2 groups - bill one of them and let the other open.
                        }
                    }
                }

                if (iResCount_Active == 1 && iReservationsLineId > 0 && eBillType != eBill_Type_t.CorporateBill)
                {
                    iReservationsLineId = 0;
                }

                // Foreign items need the call-center client; its id and commission later select
                // the call-center constructor of frmInvoice. A missing or zero client shows
                // message 296 and returns 0.
                if (oItem.bForeignItem)
                {
                    sCmd = "select iCallCntr_ClientId, cCommission from Orders where iItemId = " + iItemId.ToString() + " and iLineType =" + ((int)eLineType).ToString() + " and iOrderId = " + iOrderId.ToString();
                    ds = _mdb.ds(sCmd);
                    try
                    {
                        iClientId = Convert.ToInt32(ds.Tables[0].Rows[0]["iCallCntr_ClientId"]);
                    }
                    catch
                    {
                        iClientId = 0;
                    }
                    try
                    {
                        cCommission = Convert.ToDecimal(ds.Tables[0].Rows[0]["cCommission"]);
                    }
                    catch
                    {
                    }
                    if (iClientId == 0)
                    {
                        CMsg.Show(_Token, _mdb.Msg(296, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return 0;
                    }
                }

                // Only guest bills on orders with more than one line in status 1 reach this step.
                // A paying client on the order (iPayClientId > 0) clears both the line id and the
                // passed list; otherwise a named line triggers the two-option question, where 0
                // returns -1, 1 sets the line id to 0 and other answers keep it; with no named
                // line (-1 or 0) the id becomes 0.
                if ((iResCount_Active > 1) && (eBillType == eBill_Type_t.Guest))
                {
                    sCmd = "select iPayClientId from Orders where iItemId = " + iItemId.ToString() + " and iLineType =" + ((int)eLineType).ToString() + " and iOrderId = " + iOrderId.ToString();
                    try
                    {
                        iReturnVal = Convert.ToInt32(_mdb.ExecuteScaler(sCmd));
                    }
                    catch
                    {
                        iReturnVal = 0;
                    }
                    if (iReturnVal > 0)
                    {
                        iReservationsLineId = 0 ; 
                        lstReservationLines.lst.Clear();
                    }
                    else if (iReservationsLineId > 0)
                    {
                        sCmd = "SELECT count(iLineId) from Reservations WHERE iItemId = @iItemId AND iLineType = @iLineType AND iOrderId = @iOrderId AND iLineStatus = 1 AND case when iClientId is null then 0 else iClientId end > 0";
                        sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                        sCmd = sCmd.Replace("@iLineType", ((int)eLineType).ToString());
                        sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                        iResCount_Active = Convert.ToInt16(_mdb.ExecuteScaler(sCmd));
                        int iRetVal = 1;
                        iRetVal = CMsg.ShowOptions(frmParent, _Token, _mdb.Msg(141, _Token.eLang), _mdb.Msg(142, _Token.eLang));
                        if (iRetVal == 0)
                            return -1;
                        else if (iRetVal == 1)
                        {
                            iReservationsLineId = 0; //This order is split to 2 groups - bill one of them and let the other open.
                        }
                    }
                    else
                    {
                        iReservationsLineId = 0;
                    }
                }

                // Only the Immediate flow keeps the invoice header balance current; two specific
                // item ids and safe mode turn it off regardless of flow.
                bool bKeepInvoiceHdrBalCurrent = (eFlowType == eFlowType_t.Immediate);
                if (_Token.iItemId == 6699 || _Token.iItemId == 6969)
                    bKeepInvoiceHdrBalCurrent = false;
                else if (_Token.bSafeMode)
                    bKeepInvoiceHdrBalCurrent = false;

                // License bits are tested in the order Bronze, AddOn_EzDesk, AddOn_EZEPayment, so
                // a token with several bits set takes only the first matching branch; with none
                // set the reservation-form event is raised instead.
                if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0)
                {
                    #region Check for ShowCoupon
                    if (bCoupon)
                    {
                        // A line id of -1 is passed to the coupon form as 0. Closing the form
                        // without OK cancels the checkout only when the coupon is not yet
                        // received; a received coupon lets the invoice open anyway.
                        Form frmCouponRecieving = new CouponRecieving(_Token, _mdb, iItemId, iOrderId, (iReservationsLineId == -1) ? 0 : iReservationsLineId);
                        frmCouponRecieving.ShowDialog(frmParent);
                        DialogResult frmCouponResult = frmCouponRecieving.DialogResult;
                        if (frmCouponResult != DialogResult.OK && !bCouponRecieved)
                            return 0; //cancel
                    }
                    #endregion
                    frmInvoice frmInvoice;
                    // iClientId is non-zero here only when the foreign-item step read a
                    // call-center client, which selects the constructor that also takes the
                    // call-center item id and commission.
                    if (iClientId > 0)
                    {
                        frmInvoice = new frmInvoice(bKeepInvoiceHdrBalCurrent, _Token, _mdb, iItemId, iOrderId, _Token.GetItem(iItemId).iCallCntrItemId, iClientId, cCommission, EZResMgr.eAttribution_t.Corporate);
                    }
                    else
                    {
                        frmInvoice = new frmInvoice(bKeepInvoiceHdrBalCurrent, _Token, _mdb, iItemId, iOrderId, EZResMgr.eAttribution_t.Corporate);
                    }
                    frmInvoice.iReservationsLineId = iReservationsLineId;
                    // The list is attached only when non-empty, so otherwise the form keeps its
                    // own default; the guest-bill step above may have cleared it.
                    if (lstReservationLines.Count > 0)
                        frmInvoice.lstReservationLines = lstReservationLines;
                    frmInvoice.eBillType = eBillType;
                    // For item id 6699 or a DelayedPayment flow the invoice opens modeless and
                    // this method returns at once; otherwise it blocks until the invoice form
                    // closes.
                    if (_Token.iItemId == 6699 || eFlowType == eFlowType_t.DelayedPayment)
                        frmInvoice.Show();
                    else
                        frmInvoice.ShowDialog(frmParent);
                }
                else if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.AddOn_EzDesk)) > 0)
                {
                    // The EzDesk invoice always opens modeless and gets the line id and bill type
                    // but not the line list.
                    frmInvoice frmInvoice = new frmInvoice(bKeepInvoiceHdrBalCurrent, _Token, _mdb, iItemId, iOrderId, true, EZResMgr.eAttribution_t.Corporate);
                    frmInvoice.iReservationsLineId = iReservationsLineId;
                    frmInvoice.eBillType = eBillType;
                    frmInvoice.Show();
                }
                else if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.AddOn_EZEPayment)) > 0)
                {
                    // Reads price and currency (null currency becomes 0) and takes the paying
                    // client when iPayClientId is set and non-zero, else the order's own client.
                    // The columns are converted in the order client, price, currency, so a failure
                    // keeps only the values converted before it.
                    sCmd = "SELECT cPrice, case when iCurrency is null then 0 else iCurrency end as iCurrency, case when iPayClientId is null or iPayClientId = 0 then iClientId else iPayClientId end as iClientId from Orders WHERE iItemId = @iItemId AND iLineType = @iLineType AND iOrderId = @iOrderId";
                    sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                    sCmd = sCmd.Replace("@iLineType", ((int)eLineType).ToString());
                    sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                    ds = _mdb.ds(sCmd);
                    decimal cAmt = 0;
                    Int16 iCurrency = 0;
                    try
                    {
                        iClientId = Convert.ToInt32(ds.Tables[0].Rows[0]["iClientId"]);
                        cAmt = Convert.ToDecimal(ds.Tables[0].Rows[0]["cPrice"]);
                        iCurrency = Convert.ToInt16(ds.Tables[0].Rows[0]["iCurrency"]);
                    }
                    catch
                    {
                    }

                    // Cards already charged on this order come from frmOrder.QueryCreditCards;
                    // when there are some and the order also stores a card string, that card is
                    // relocated first, with a CWebService passed only in Client mode and null
                    // otherwise.
                    EZResMgr.MyClasses.CreditCards ccCharges = EZResMgr.frmOrder.QueryCreditCards(_mdb, _Token.iLicenseType, iItemId, iOrderId, (int)eLineType);
                    if (ccCharges.Count > 0 && !string.IsNullOrEmpty(sCCard))
                    {
                        CWebService WS = null;
                        if (_Token.eAppMode == AppMode.Client)
                            WS = new CWebService(_Token);
                        EZResMgr.frmOrder.RelocateCreditCard(_Token, _mdb, WS, sCCard, iOrderId, iItemId, eLineType);
                    }

                    // The order's stored card is parsed from its string and appended, so the
                    // selection list holds both the charged cards and the order's own card.
                    if (!string.IsNullOrEmpty(sCCard))
                    {
                        CCard ccOld = new CCard();
                        ccOld.FromString(sCCard);
                        ccCharges.Add(ccOld);
                    }

                    CCard ccToCharge = null;
                    // No selection dialog appears when the list is empty; a negative Selected
                    // (nothing picked) leaves ccToCharge null, and the credit form then opens
                    // without card details.
                    if (ccCharges.Count > 0)
                    {
                        SelectionForm formCard = new SelectionForm(_Token, _mdb, ccCharges);
                        formCard.Text = string.Format("{0} {1}", _Token.Dictionary.Translate("select", _Token.eLang), _Token.Dictionary.Translate("credit card", _Token.eLang));
                        formCard.ShowDialog();
                        if (formCard.Selected >= 0)
                            ccToCharge = ccCharges[formCard.Selected];
                    }

                    // Defaults for a form without a card: one sales payment, expiry at the current
                    // month and year, and empty card, id, authorization and CVV strings; a chosen
                    // card overwrites all but the payment type and count.
                    eCC_PaymentType_t ePymntType = eCC_PaymentType_t.Sales;
                    Int16 iTotalPayments = 1;
                    string sCCardNumber = string.Empty;
                    int iCCardExpMonth = DateTime.Now.Month;
                    int iCCardExpYear = DateTime.Now.Year;
                    string sID = string.Empty;
                    string sAuthorizationNO = string.Empty;
                    string sCVV = string.Empty;
                    if (ccToCharge != null)
                    {
                        eCCardType ccType = ccToCharge.iCardType;
                        sCCardNumber = ccToCharge.sCardNo;
                        iCCardExpMonth = (int)ccToCharge.iExpMonth;
                        iCCardExpYear = (int)ccToCharge.iExpYear;
                        sID = ccToCharge.sID;
                        sAuthorizationNO = ccToCharge.sAouthorizationNo;
                        sCVV = ccToCharge.sCVV;
                    }
                    EZResMgr.Forms.EZCredit frmCreditCard = new EZResMgr.Forms.EZCredit(_Token, _mdb, 0);
                    // A non-empty authorization number selects eCC_ActionType_t.Refresh and an
                    // empty one CollectNew, so a chosen card without an authorization, or no card
                    // at all, gives CollectNew; amount and currency come from the order query.
                    frmCreditCard.OpenArgs("Form1", cAmt, iCurrency, sAuthorizationNO.Length>0? eCC_ActionType_t.Refresh : eCC_ActionType_t.CollectNew, sAuthorizationNO, sCCardNumber, "", iCCardExpMonth, iCCardExpYear, sID, sCVV, ePymntType, iTotalPayments, "", false);
                    // EzToken defaults to false and takes the chosen card's bEzToken only when a
                    // card was picked.
                    frmCreditCard.EzToken = false;
                    if (ccToCharge != null)
                        frmCreditCard.EzToken = ccToCharge.bEzToken;
                    frmCreditCard.ShowDialog(frmParent);
                }
                else
                {
                    short iItemIdToShow = -1;
                    // The event argument is item;order;line type;-1, e.g. 12;345;0;-1, where the
                    // last field carries iItemIdToShow, fixed at -1 here.
                    _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eLineType).ToString() + ";" + iItemIdToShow.ToString());
                }
            }
            // Every path that reaches this point returns 0, including the event branch and payment
            // or invoice dialogs closed without completing.
            return 0;
        }


        /// <summary>
        /// Checks two permission gates, cancels through CReservationMgr, then for Reservation lines
        /// asks for a cancellation reason. Returns false when either gate refuses, otherwise the
        /// result of CancelReservaion; exceptions are swallowed and the value held at that moment
        /// is returned.
        /// </summary>
        public static bool btCancelReservation(CInfoToken _Token , CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType)
		{
			bool bRetVal = true;

			try
			{
                #region Check if User permisiion allows cancellations
                // NoCancel users are refused outright, before the per-property minimum is read.
                if (_Token.eUserPermission == eUserPermission_t.NoCancel)
                {
					CMsg.Show(_Token , _Token.Dictionary.Translate("Access denied", _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                int iMinUserPermission_ResCancel = 0;
                // The minimum comes from the iMinUserPermission_ResCancel parameter of the item's
                // parent item; a missing or non-numeric value leaves 0.
                try
                {
                    iMinUserPermission_ResCancel = Convert.ToInt32(_mdb.GetParam(_Token.GetItem(iItemId).iParentItemId, "iMinUserPermission_ResCancel"));
                }
                catch { }
                // Permissions are compared by numeric enum value: with a minimum of 3, a user
                // whose permission converts to 2 is refused and one at 3 passes.
                if (iMinUserPermission_ResCancel > (int)_Token.eUserPermission)
                {
					CMsg.Show(_Token , _mdb.Translate("Access denied", _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                #endregion

                bRetVal = CReservationMgr.CancelReservaion(iItemId, _Token, _mdb, eLineType, iOrderId, null);

                // The reason form opens only after a successful cancel and only for Reservation
                // line types; it is modal and its result is not checked, so the cancel stands
                // whatever the user does in it.
                if (bRetVal && eLineType == eOrderLineType_t.Reservation)
                {
                    Form frmGetText = new Remark(_Token, _mdb, iItemId, etblTextRefType_t.CancellationReason, iOrderId);
                    frmGetText.Name = _mdb.Translate("Cancel", _Token.eLang) + " - " +  _mdb.Translate("reason", _Token.eLang);  
                    frmGetText.ShowDialog();
                }
			}
			catch (Exception)
			{

			}
			return bRetVal;
		}

        /// <summary>
        /// Lets the user add extra items to an order or one of its lines through the cash register
        /// form, then updates paid marks and writes the new lines. Returns true when the user
        /// closes the register without OK or both writes succeed, false on a failed write or any
        /// exception.
        /// </summary>
        public static bool btAddExtras(Form frmParent , eFlowType_t eFlowType , CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, eOrderLineType_t eLineType, int iReservationsLineId)
        {
            bool bRetVal = true;

            try
            {
                // 1. Get Veryable
                int iClientId = 0;
                string sCmd;
                DataSet ds;

                iClientId = 0;

                // The line's own client is preferred; when no line is given or it has no client
                // (0), the order's client is used. Order lookups in this method always use line
                // type 0, whatever eLineType is.
                if (iReservationsLineId > 0)
                {
                    sCmd = string.Format("select iClientId from Reservations where iItemId = {0} and iLineId = {1}", iItemId, iReservationsLineId);
                    iClientId = _mdb.ExecuteIntScalar(sCmd);
                }
                if (iClientId == 0)
                {
                    sCmd = string.Format("select iClientId from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", iItemId, iOrderId);
                    iClientId = _mdb.ExecuteIntScalar(sCmd);
                }
                sCmd = string.Format("select bPriceWithNoVat from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", iItemId, iOrderId);
                // The scalar is compared with the text of true, so only a value whose string form
                // is exactly True sets the flag; null or any other text gives false.
                bool bPriceWithNoVat = _mdb.ExecuteScaler(sCmd) == true.ToString();
                // The light client object is built on the parent item and given the client id only
                // so bClientNoVat can be read for the register form.
                EZBrain.CClientLight m_Client = new EZBrain.CClientLight(_Token.GetItem(iItemId).iParentItemId, new CDBInterface(_mdb));
                m_Client.iClientId = iClientId;

                sCmd = string.Format("select iPriceLevel from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", iItemId, iOrderId);
                int iPriceLevel = _mdb.ExecuteIntScalar(sCmd);

                CRateConfig RateConfig = null;
                // A price level of 0 or less loads no rate configuration, so the register keeps
                // its own price level; otherwise the level's iPriceLevel_Extras is passed on.
                if (iPriceLevel > 0)
                {
                    RateConfig = new CRateConfig();
                    RateConfig.LoadFromDB(_mdb, iItemId, (short)iPriceLevel);
                }

                // 2. Open Room Facility
                CashRegister frmExtrasCalc;
				frmExtrasCalc = new CashRegister(_Token, iItemId, _mdb, eCashRegisterForm_t.AddExtrasToReservation);

                frmExtrasCalc.bAddNewExtrasToExistingReservation_ClientNoVat = m_Client.bClientNoVat;
                frmExtrasCalc.bAddNewExtrasToExistingReservation_PriceWithNoVat = bPriceWithNoVat;
                frmExtrasCalc.eItemsType = eItemsType_t.DayUse; //All extras added to existing reservation are day use.
                if (RateConfig != null)
                    frmExtrasCalc.iPriceLevel = (short)RateConfig.iPriceLevel_Extras;
                frmExtrasCalc.ShowDialog(frmParent);

                // 3. Save the script and apply changes in reservation
                if (frmExtrasCalc.DialogResult == DialogResult.OK)
                {
                    // RetVal_ItemsList holds the items chosen in the register; it is passed by ref
                    // below, so AddExtrasToReservation may replace the list.
                    List<CCashRegItem> lstItems = frmExtrasCalc.RetVal_ItemsList;

                    // 3a. Update Paid Marks - before the script: before split note
                    CWebService WS = null;
                    // WS is created only in Client mode; Server mode passes null to both calls
                    // below.
                    if (_Token.eAppMode == AppMode.Client)
                    {
                        WS = new CWebService(_Token);
                    }
                    // The change kind is ResAddTrx when a line is named and OrderAddTrx otherwise.
                    // A failure here skips adding the lines and shows message 12.
                    bRetVal = EZResMgr.CMisc.Upd_Paid_Marks(_mdb, WS, _Token.GetItem(iItemId).iInvoiceItemId, iItemId, iOrderId, 
                        (iReservationsLineId > 0) ? EZBrain.eResPaidMark_WhatChanged_t.ResAddTrx : EZBrain.eResPaidMark_WhatChanged_t.OrderAddTrx, iReservationsLineId);

                    // 3b. Add new lines and update totals in invoice header
                    if (bRetVal)
                        bRetVal = CMakeRes.AddExtrasToReservation(EZResMgr.eCallerOrigion_t.MidaLia, _Token, WS, _mdb, iItemId, iOrderId, eLineType, iReservationsLineId, ref lstItems);
                    if (!bRetVal)
                    {
                        CMsg.Show(_Token, _mdb.Msg(12, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch
            {
                 bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Moves a reservation line to a room chosen in CheckIn_SelectRoom, or removes its room,
        /// splitting the line at today when it has already started so past nights stay where they
        /// were. Returns true when the last move, split or removal returns a positive line id.
        /// iNewRoomId gets the dialog's room even if nothing moves; iSplitRoom_ReservationsLineId
        /// is set only by the Client-mode split. Exceptions are swallowed.
        /// </summary>
        public static bool btBlockRoom(CInfoToken _Token, CMdb _mdb, Int16 iItemId, int iOrderId, Int16 iResLineId, int iReservationsLineId, eOrderLineType_t eLineType, 
            out Int16 iNewRoomId, out int iSplitRoom_ReservationsLineId)
        {
            int iRetVal = 0;
            string sCmd;
            DateTime dtNow, dtStart, dtEnd;
            bool bDayUse = false;

            iNewRoomId = 0;
            iSplitRoom_ReservationsLineId = 0;

            try
            {
                //Get DB reservation record info
                Int16 iNights_DB = 0, iLastLineNights_DB = 0;
                Int16 iRoomId_DB_FromUser = 0;
                CWebService WS = null;
                // Reads the line only if it has line type 0 and status 1 and joins to an order
                // row; nights are the inclusive day count, so start and end on the same date give
                // 1, and a line whose end is before its start is treated as day use.
                sCmd = "select R.iLineId, R.iSubItemId, R.iRoomId, R.dtStart, R.dtEnd, datediff(d, R.dtStart, R.dtEnd) + 1 as iNights, R.sCheckInTime, R.sCheckOutTime, " +
                "case when R.dtEnd < R.dtStart then 1 else 0 end as bDayUse " + 
                "from Reservations as R inner join Orders as O on O.iItemId = R.iItemId and O.iOrderId = R.iOrderId AND O.iLineType = R.iLineType " +
                "where R.iItemId = @iItemId and R.iOrderId = @iOrderId and R.iLineId = @iReservationsLineId " +
                "and R.iLineType = 0 and R.iLineStatus = 1";
                sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                sCmd = sCmd.Replace("@iOrderId", iOrderId.ToString());
                sCmd = sCmd.Replace("@iReservationsLineId", iReservationsLineId.ToString());
                DataSet ds = null; ;
                ds = _mdb.ds(sCmd);
                bool bFoundRes = false;
                int iRoomType_DB = 0, iRoomId_DB = 0;
                DateTime dtLine = Convert.ToDateTime("2001-01-01");
                dtEnd = dtLine;
                dtStart = dtLine;
                DateTime dtLineEnd = dtLine;
                DateTime dtLineStart = dtLine;

                // Any failure in this block, including no matching row, is logged and sets
                // bFoundRes, which makes the method skip everything below and return false.
                try
                {
                    iRoomType_DB = Convert.ToInt32(ds.Tables[0].Rows[0]["iSubItemId"]);
                    iRoomId_DB = Convert.ToInt16(ds.Tables[0].Rows[0]["iRoomId"]);
                    dtLineStart = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtStart"]);
                    dtLineEnd = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtEnd"]);
                    iLastLineNights_DB = iNights_DB = Convert.ToInt16(ds.Tables[0].Rows[0]["iNights"]);
                    bDayUse = Convert.ToBoolean(ds.Tables[0].Rows[0]["bDayUse"]);
                    string sCheckInTime;
                    // Check-in and check-out times fall back to the item defaults when the column
                    // is empty or unreadable.
                    try
                    {
                        sCheckInTime = ds.Tables[0].Rows[0]["sCheckInTime"].ToString();
                        if (sCheckInTime.Length == 0)
                        {
                            sCheckInTime = _mdb.sCheckInTime_Default(iItemId);
                        }
                    }
                    catch
                    {
                        sCheckInTime = _mdb.sCheckInTime_Default(iItemId);
                    }
                    string sCheckOutTime;
                    try
                    {
                        sCheckOutTime = ds.Tables[0].Rows[0]["sCheckOutTime"].ToString();
                        if (sCheckOutTime.Length == 0)
                        {
                            sCheckOutTime = _mdb.sCheckOutTime_Default(iItemId);
                        }
                    }
                    catch
                    {
                        sCheckOutTime = _mdb.sCheckOutTime_Default(iItemId);
                    }

                    // dtStart becomes the start date at the check-in time; if that text does not
                    // parse, the raw dtStart column is used.
                    try
                    {
                        dtLineStart = dtStart = Convert.ToDateTime(string.Format("{0} {1}", dtLineStart.ToShortDateString(), sCheckInTime));
                    }
                    catch
                    {
                        dtLineStart = dtStart = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtStart"]);
                    }
                    try
                    {
                        // dtEnd is the day after the last night at the check-out time, e.g. a last
                        // night on day 3 ends on day 4; an unparsable time falls back to the
                        // default check-out time.
                        dtEnd = Convert.ToDateTime(string.Format("{0} {1}", dtLineEnd.AddDays(1.0).ToShortDateString(), sCheckOutTime));
                    }
                    catch
                    {
                        dtEnd = Convert.ToDateTime(string.Format("{0} {1}", dtLineEnd.AddDays(1.0).ToShortDateString(), _mdb.sCheckOutTime_Default(iItemId)));
                    }
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("form1.btBlockRoom.ds", ex);
                    bFoundRes = true;
                }
                
                if (!bFoundRes)
                {
                    // dtNow_MoveDate is today at midnight. A line that started earlier is offered
                    // to the dialog from today, with nights counted from today: a line whose last
                    // night is two days after today gives 2 + 1 = 3 nights.
                    DateTime dtNow_MoveDate = Convert.ToDateTime(EZCommon.dt.Now().ToString("yyyy-MM-dd"));
                    dtNow = dtStart;
                    if (dtStart < dtNow_MoveDate)
                    {
                        dtNow = dtNow_MoveDate;
                        //End date
                        TimeSpan ts = dtLineEnd - dtNow_MoveDate;
                        iNights_DB = Convert.ToInt16(ts.Days + 1);
                    }

                    // The dialog gets the dates, order, line and the current room type and room;
                    // only OK continues.
                    Form frmCheckIn_SelectRoom = new CheckIn_SelectRoom(_Token , _mdb, dtNow, dtEnd, iItemId, iOrderId, iResLineId, iRoomType_DB, Convert.ToInt16(iRoomId_DB));
                    frmCheckIn_SelectRoom.ShowDialog();
                    if (frmCheckIn_SelectRoom.DialogResult == DialogResult.OK)
                    {
                        int iRoomType_DB_FromUser = ((CheckIn_SelectRoom)frmCheckIn_SelectRoom).iSubItemId; //Room type id
                        iRoomId_DB_FromUser = ((CheckIn_SelectRoom)frmCheckIn_SelectRoom).iRoomId;
                        // Set before any comparison, so it is filled even when the choice equals
                        // the current room and nothing moves.
                        iNewRoomId = iRoomId_DB_FromUser;

                        bool bMove = true;
                        // Nothing happens unless room type or room differs. A type change always
                        // moves; within the same type, moving from an assigned room to another
                        // room moves at once, choosing no room (0) first asks whether to remove
                        // it, and anything but OK cancels; from an unassigned room (0) to a room
                        // the move goes ahead.
                        if (iRoomType_DB_FromUser != iRoomType_DB || iRoomId_DB_FromUser != iRoomId_DB)
                        {
                            if (iRoomType_DB_FromUser != iRoomType_DB)
                            {
                                bMove = false;
                                bMove = true;
                            }
                            else if (iRoomId_DB_FromUser != iRoomId_DB && iRoomId_DB > 0)
                            {
                                bMove = false;
                                if (iRoomId_DB_FromUser > 0)
                                {
                                    bMove = true;
                                }
                                else
                                {
                                    string sMsg = _mdb.Translate("Remove", _Token.eLang) + " " + _mdb.Translate("Inlay", _Token.eLang) + "?";
                                    if ((CMsg.Show(_Token , sMsg, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.OK)
                                    {
                                        bMove = true;
                                    }
                                }
                            }

                            if (bMove)
                            {
                                int iSplitRoom_OldInlayReservationsLineId = 0;

                                // The split path applies when the line started before today, its
                                // last night is today or later, and a room is chosen. Nights are
                                // recounted from today, e.g. a last night two days after today
                                // gives 3.
                                if (dtLineStart < dtNow_MoveDate && dtNow_MoveDate <= dtLineEnd && iRoomId_DB_FromUser > 0)
                                {
                                    iNights_DB = Convert.ToInt16((dtLineEnd - dtNow_MoveDate).Days + 1);
                                    if (_Token.eAppMode == AppMode.Server)
                                    {
                                        // The old line id is kept so that cleanings are scheduled
                                        // for both halves once the split is done.
                                        iSplitRoom_OldInlayReservationsLineId = iReservationsLineId;
                                        bool bReInlayOnMove = false;
                                        //InLay is to be moved only if there no active reservation of the same order over the dates involved in the move.
                                        if (iRoomId_DB == 0)
                                        {
                                            bool bCanMove = true;
                                            // Each past day from the line's start up to yesterday
                                            // is checked for a status-1 line already in the chosen
                                            // room; a line started three days ago checks three
                                            // dates, and the loop stops at the first taken day.
                                            for (DateTime dt = dtLineStart; bCanMove && dt < dtNow_MoveDate; dt = dt.AddDays(1))
                                            {
                                                sCmd = "select count(iRoomId) from Reservations where iItemId = @iItemId and iRoomId = @iRoomId and '@dtDate' between dtStart and dtEnd and iLineType = 0 and iLineStatus = 1";
                                                sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                                                sCmd = sCmd.Replace("@iRoomId", iRoomId_DB_FromUser.ToString());
                                                sCmd = sCmd.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                                                if (_mdb.ExecuteIntScalar(sCmd) > 0)
                                                    bCanMove = false;
                                            }
                                            // With no clash the whole line is moved from its
                                            // original start with its full night count, cleanings
                                            // are scheduled, and the method returns here, skipping
                                            // the room status handling below.
                                            if (bCanMove)
                                            {
                                                iResLineId = Convert.ToInt16(_mdb.ExecuteScaler("select iResLineId from Reservations where iItemId = " + iItemId.ToString() + " and iLineId = " + iReservationsLineId.ToString()));
                                                iNights_DB = iLastLineNights_DB;
                                                iRetVal = _mdb.MoveRoom(iItemId, iReservationsLineId, iOrderId, iRoomType_DB, iResLineId, dtStart, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser), dtStart, iNights_DB,
                                                    ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                                new CSchedCleaningLines(_mdb).SchedAutoRoomCleanings(iItemId, iRetVal);
                                                bReInlayOnMove = true;
                                                return iRetVal > 0;
                                            }
                                        }
                                        if (!bReInlayOnMove)
                                        {
                                            // Otherwise the line is split at today; the return
                                            // value is the new line's id, which the move below
                                            // targets, and cleanings are scheduled for both the
                                            // old and the new line ids.
                                            iRetVal = _mdb.SplitRoom(iItemId, iOrderId, iRoomType_DB, iResLineId, dtStart, iNights_DB, iResLineId, dtNow_MoveDate);
                                            CSchedCleaningLines oCleaningCreator = new CSchedCleaningLines(_mdb);
                                            oCleaningCreator.SchedAutoRoomCleanings(iItemId, iSplitRoom_OldInlayReservationsLineId);
                                            oCleaningCreator.SchedAutoRoomCleanings(iItemId, iRetVal);
                                        }
                                    }
                                    else
                                    {
                                        // Client mode mirrors the server logic through
                                        // CWebService: the same past-day clash check, a whole-line
                                        // MoveRoom_ByLineId with early return when free, else
                                        // UpdReservation_SplitRoom, whose new line id is also
                                        // given back through iSplitRoom_ReservationsLineId.
                                        bool bReInlayOnMove = false;
                                        //InLay is to be moved only if there no active reservation of the same order over the dates involved in the move.
                                        if (iRoomId_DB == 0)
                                        {
                                            bool bCanMove = true;
                                            for (DateTime dt = dtLineStart; bCanMove && dt < dtNow_MoveDate; dt = dt.AddDays(1))
                                            {
                                                sCmd = "select count(iRoomId) from Reservations where iItemId = @iItemId and iRoomId = @iRoomId and '@dtDate' between dtStart and dtEnd and iLineType = 0 and iLineStatus = 1";
                                                sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                                                sCmd = sCmd.Replace("@iRoomId", iRoomId_DB_FromUser.ToString());
                                                sCmd = sCmd.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                                                if (_mdb.ExecuteIntScalar(sCmd) > 0)
                                                    bCanMove = false;
                                            }
                                            if (bCanMove)
                                            {
                                                if (WS == null)
                                                    WS = new CWebService(_Token);
                                                iNights_DB = iLastLineNights_DB;
                                                iRetVal = WS.MoveRoom_ByLineId(iItemId, _Token.iCurrUserId , iReservationsLineId, iRoomType_DB_FromUser, iRoomId_DB_FromUser, dtStart, iNights_DB,
                                                    ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                                bReInlayOnMove = true;
                                                return iRetVal > 0;
                                            }
                                        }
                                        if (!bReInlayOnMove)
                                        {
                                            if (WS == null)
                                                WS = new CWebService(_Token);
                                            iRetVal = WS.UpdReservation_SplitRoom(iItemId, iReservationsLineId, _Token.iCurrUserId, 0, iOrderId, iRoomType_DB, iResLineId, dtStart, iRoomId_DB_FromUser, iNights_DB, dtNow_MoveDate);
                                            iSplitRoom_ReservationsLineId = iRetVal;
                                        }
                                    }
                                    // After a successful split the new line, starting today, is
                                    // moved to the chosen room with the recounted nights.
                                    if (iRetVal > 0)
                                    {
                                        if (_Token.eAppMode == AppMode.Server)
                                        {
                                            // The new line's iResLineId is read before MoveRoom
                                            // because the call needs it; in Client mode it is read
                                            // after the web call, from the local database.
                                            iResLineId = Convert.ToInt16(_mdb.ExecuteScaler("select iResLineId from Reservations where iItemId = " + iItemId.ToString() + " and iLineId = " + iRetVal.ToString()));
                                            iRetVal = _mdb.MoveRoom(iItemId, iRetVal, iOrderId, iRoomType_DB, iResLineId, dtNow_MoveDate, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser), dtNow_MoveDate, iNights_DB,
                                                  ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                            if (iRetVal > 0)
                                            {
                                                CSchedCleaningLines oCleaningCreator = new CSchedCleaningLines(_mdb);
                                                oCleaningCreator.SchedAutoRoomCleanings(iItemId, iSplitRoom_OldInlayReservationsLineId);
                                                oCleaningCreator.SchedAutoRoomCleanings(iItemId, iRetVal);
                                            }
                                        }
                                        else
                                        {
                                            if (WS == null)
                                                WS = new CWebService(_Token);
                                            iRetVal = WS.MoveRoom_ByLineId(iItemId, _Token.iUserId, iRetVal, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser), dtNow_MoveDate, iNights_DB,
                                                    ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                            if (iRetVal > 0)
                                            {
                                                // A successful Client-mode move starts replication
                                                // on another thread so the local tables catch up
                                                // with the server.
                                                CDoRepl.ReplOnDiferentThread(_Token);
                                            }
                                            iResLineId = Convert.ToInt16(_mdb.ExecuteScaler("select iResLineId from Reservations where iItemId = " + iItemId.ToString() + " and iLineId = " + iRetVal.ToString()));
                                        }

                                        if (iRetVal > 0)
                                        {
                                            // The new line's room status is read and applied again
                                            // through RoomStatus, then the day-use check-in/out
                                            // handling runs for that line with the same status.
                                            sCmd = "select iRoomStatus from Reservations where iItemId = @iItemId and iLineId = @iLineId";
                                            sCmd = sCmd.Replace("@iItemId", iItemId.ToString());
                                            sCmd = sCmd.Replace("@iLineId", iRetVal.ToString());
                                            Int16 iRoomStatus = Convert.ToInt16(_mdb.ExecuteIntScalar(sCmd));

                                            RoomStatus oRoomStatusHandler = new RoomStatus(new CDBInterface(_mdb, WS));
                                            oRoomStatusHandler.SetRoomReceptionStatus(iItemId, iRetVal, (eRoomReceptionStatus_t)iRoomStatus);

                                            EZResMgr.CData.DynamicCheckInOut_DayUse_Handle(_Token, _mdb, WS, iItemId, iRetVal, (eRoomReceptionStatus_t)iRoomStatus);
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-split path (line starting today or later, or no room
                                    // chosen). Server mode moves day-use lines by their line id
                                    // and others with MoveRoom from the original start, then
                                    // schedules cleanings and, for non-day-use lines, tries a
                                    // merge; a positive merge result becomes the returned line id.
                                    if (_Token.eAppMode == AppMode.Server)
                                    {
                                        if (bDayUse)
                                        {
                                            iRetVal = Convert.ToInt32(ds.Tables[0].Rows[0]["iLineId"]);
                                            iRetVal = _mdb.MoveDayUseRoom(iItemId, iRetVal, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser));
                                        }
                                        else
                                        {
                                            iRetVal = _mdb.MoveRoom(iItemId, iRetVal, iOrderId, iRoomType_DB, iResLineId, dtStart, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser), dtStart, iNights_DB,
                                                ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                        }
                                        int iMergedSub = 0;
                                        if (iRetVal > 0)
                                        {
                                            new CSchedCleaningLines(_mdb).SchedAutoRoomCleanings(iItemId, iRetVal);
                                            if (!bDayUse)
                                                iMergedSub = _mdb.TryMergeRoom(iItemId, iRetVal);
                                        }
                                        if (iMergedSub > 0)
                                        {
                                            iRetVal = iMergedSub;
                                        }
                                        iResLineId = Convert.ToInt16(_mdb.ExecuteScaler("select iResLineId from Reservations where iItemId = " + iItemId.ToString() + " and iLineId = " + iRetVal.ToString()));
                                    }
                                    else
                                    {
                                        // Client mode: day-use lines use MoveDayUseRoom_RoomOnly;
                                        // same-type changes either remove the room with
                                        // RemRoomBlock when 0 is chosen or move with the full
                                        // start and end times.
                                        if (WS == null)
                                            WS = new CWebService(_Token);
                                        if (bDayUse)
                                        {
                                            iRetVal = Convert.ToInt32(ds.Tables[0].Rows[0]["iLineId"]);
                                            iRetVal = WS.MoveDayUseRoom_RoomOnly(iItemId, iRetVal, iRoomType_DB_FromUser, Convert.ToInt16(iRoomId_DB_FromUser), 
                                                ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0), _Token.iCurrUserId);
                                        }
                                        else
                                        {
                                            if (iRoomType_DB_FromUser == iRoomType_DB)
                                            {
                                                if (iRoomId_DB_FromUser == 0)
                                                {
                                                    iRetVal = WS.RemRoomBlock(iItemId, _Token.iCurrUserId, iReservationsLineId, 
                                                        ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                                }
                                                else
                                                {
                                                    iRetVal = WS.MoveRoom_ByLineId2(iItemId, _Token.iCurrUserId, iReservationsLineId, iRoomType_DB_FromUser, iRoomId_DB_FromUser, dtStart, dtEnd,
                                                        ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                                }
                                                // After a successful same-type call the local
                                                // Reservations row gets the new room id directly; on
                                                // failure messages 45 and 396 are shown and the
                                                // method ends with false.
                                                if (iRetVal > 0)
                                                {
                                                    sCmd = string.Format("UPDATE Reservations SET iRoomId = {2} WHERE iItemId = {0} and iLineId = {1}", iItemId, iReservationsLineId, iRoomId_DB_FromUser);
                                                    _mdb.ExecuteSQL(sCmd);
                                                }
                                                else
                                                {
                                                    string sMsg = _mdb.Msg(45, _Token.eLang) + "\n" + _mdb.Msg(396, _Token.eLang);
                                                    CMsg.Show(_Token , sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                }
                                            }
                                            else
                                            {
                                                // A type change moves the line, then asks the server
                                                // to merge it and starts background replication;
                                                // failure shows message 45 only. A positive merge id
                                                // replaces the returned id.
                                                iRetVal = WS.MoveRoom_ByLineId2(iItemId, _Token.iCurrUserId, iReservationsLineId, iRoomType_DB_FromUser, iRoomId_DB_FromUser, dtStart, dtEnd,
                                                    ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.Bronze)) > 0));
                                                int iMergedSub = 0;
                                                if (iRetVal > 0)
                                                {
                                                    iMergedSub = WS.UpdReservation_TryMergeRoom(iItemId, _Token.iCurrUserId, 0, iRetVal);
                                                    CDoRepl.ReplOnDiferentThread(_Token);
                                                }
                                                else
                                                {
                                                    string sMsg = _mdb.Msg(45, _Token.eLang);
                                                    CMsg.Show(_Token , sMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                }
                                                if (iMergedSub > 0)
                                                {
                                                    iRetVal = iMergedSub;
                                                }
                                                iResLineId = Convert.ToInt16(_mdb.ExecuteScaler("select iResLineId from Reservations where iItemId = " + iItemId.ToString() + " and iLineId = " + iRetVal.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {}
            // Success is any positive line id from the last move, split or removal call; 0 or
            // negative, including every skipped path, gives false.
            return iRetVal > 0;
        }


        /// <summary>
        /// Codes room keys or burns access cards through the keying system named by
        /// CLock.AccessCodingSystem. With no system configured it returns true at once, and a name
        /// matching neither case runs nothing and also returns true. A failed attempt offers Try
        /// again or Cancel in a loop until success or cancel.
        /// </summary>
        public static bool btKeyCoding(Form Parent, CInfoToken _Token,CMdb _mdb, Int16 iItemId, int iOrderId, Int16 iResLineId, int iReservationsLineId, eOrderLineType_t eLineType)
		{
            bool bRetVal = true;
            string sAccessKeyingSystem = CLock.AccessCodingSystem(_mdb);
            if (!string.IsNullOrEmpty(sAccessKeyingSystem))
            {
                string sCmd;

                DataSet ds = null;
                Int16 iRoomId = 0;
                int iRoomNo = 0;
                DateTime dtStart, dtEnd;
                List<int> lCheckInRooms = new List<int>();
                // Line id 0 codes for the whole order: the window runs from the earliest to the
                // latest date among the order's Adds rows, where rows holding 2000-01-01 take the
                // order's start date instead; start is set to 08:00 and end goes through
                // CLock.ToGuestCheckout. No room number is resolved on this path, so iRoomNo stays
                // 0 and the room list stays empty.
                if (iReservationsLineId == 0)
                {
                    sCmd = string.Format("select MIN(case when A.dtValue = '2000-01-01' then O.dtStart else A.dtValue END) as dtStart, max(case when A.dtValue = '2000-01-01' then O.dtStart else A.dtValue END) as dtEnd from Adds as A inner join Orders as O on O.iItemId = A.iItemId and O.iOrderId = A.iOrderId AND O.iLineType = A.iLineType where A.iItemId = {0} and A.iOrderId = {1} and A.iLineType = 0", iItemId, iOrderId);
                    ds = _mdb.ds(sCmd);

                    
                    dtStart = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtStart"]);
                    dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, 8, 0, 0);
                    dtEnd = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtEnd"]);
                    dtEnd = CLock.ToGuestCheckout(dtEnd);
                }
                else
                {
                    // For a single line the check-out time comes from the line, then from the
                    // order, then from the CheckOutTime parameter of the token's item, taking the
                    // first non-empty one.
                    sCmd = string.Format("select iRoomId, dtStart, dtEnd, iSubItemId, sCheckOutTime, iOrderId from Reservations where iItemId = {0} and iLineId = {1}", iItemId, iReservationsLineId);
                    ds = _mdb.ds(sCmd);
                    string sRoom = "";
                    string sCheckOutTimeParam = null;
                    try
                    {
                        sCheckOutTimeParam = ds.Tables[0].Rows[0]["sCheckOutTime"].ToString();
                    }
                    catch
                    { }
                    if (string.IsNullOrEmpty(sCheckOutTimeParam))
                    {
                        sCmd = string.Format("select sCheckOutTime from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", iItemId, iOrderId);
                        DataSet dsOrderCheckOutTime = _mdb.ds(sCmd);

                        try
                        {
                            sCheckOutTimeParam = dsOrderCheckOutTime.Tables[0].Rows[0]["sCheckOutTime"].ToString();
                        }
                        catch
                        { }
                    }
                    if (string.IsNullOrEmpty(sCheckOutTimeParam))
                    {
                        sCheckOutTimeParam = _mdb.GetParam(_Token.iItemId, "CheckOutTime");
                    }

                    try
                    {
                        iRoomId = Convert.ToInt16(ds.Tables[0].Rows[0]["iRoomId"]);
                    }
                    catch
                    { }
                    // The room number must be numeric: the English room name is tried first, then
                    // the room type name, and if neither parses iRoomNo stays 0 and the method
                    // returns false. A line without a room shows message 185 and returns false.
                    if (iRoomId > 0)
                    {
                        sRoom = _mdb.RoomName(iItemId, iRoomId, eLang_t.English);
                        try
                        {
                            iRoomNo = Convert.ToInt32(sRoom);
                        }
                        catch
                        {
                            sRoom = _mdb.SubItemName(Convert.ToInt32(ds.Tables[0].Rows[0]["iSubItemId"]));
                            try
                            {
                                iRoomNo = Convert.ToInt32(sRoom);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        CMsg.Show(_Token, _mdb.Msg(185, _Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    if (iRoomNo <= 0)
                        return false;
                    lCheckInRooms.Add(iRoomNo);
                    dtStart = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtStart"]);
                    // The key starts on the line's start date at the current clock time minus one
                    // minute, so a call at 14:30 gives 14:29 on the start date.
                    dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    dtStart = dtStart.AddMinutes(-1.0);

                    // The end is the day after the last night, adjusted by CLock.ToRoomCheckout,
                    // then set to the found check-out time; that last parse uses dd/MM/yyyy text
                    // and, if it fails, the adjusted value is kept.
                    dtEnd = Convert.ToDateTime(ds.Tables[0].Rows[0]["dtEnd"]);
                    dtEnd = dtEnd.AddDays(1.0);

                    dtEnd = CLock.ToRoomCheckout(dtEnd);

                    try
                    {
                        if (!string.IsNullOrEmpty(sCheckOutTimeParam))
                        {
                            dtEnd = Convert.ToDateTime(string.Format("{0} {1}", dtEnd.ToString("dd'/'MM'/'yyyy"), sCheckOutTimeParam));
                        }
                    }
                    catch
                    { }
                }
                try
                {
                    // boNewCoding starts as NEW_CODING, so an unreadable pick in the card-type
                    // list still counts as a new coding.
                    string boNewCoding = "NEW_CODING";
                    ArrayList aItems = new ArrayList();
                    EZCommon.CListItem oItem = new EZCommon.CListItem();
                    // The cursor position is captured so the touch-screen lists open 5 pixels
                    // above and left of it.
                    Point ptPos = Cursor.Position;
                    // Each pass runs the selected system once; success breaks out, a failure asks
                    // Try again or Cancel, and Try again repeats the pass from the start,
                    // including its dialogs.
                    while (true)
                    {
                        switch (sAccessKeyingSystem)
                        {
                            // The user picks New or Copy; closing this list returns false at once,
                            // without the retry prompt.
                            case "ONITECK":
                                {
                                    bool bCheckIn_True_CheckOut_False;
                                    aItems = new ArrayList();
                                    oItem = new EZCommon.CListItem();
                                    oItem.sKey = "NEW_CODING";
                                    oItem.sText = _Token.Dictionary.Translate("New");
                                    aItems.Add(oItem);
                                    oItem = new EZCommon.CListItem();
                                    oItem.sKey = "COPY";
                                    oItem.sText = _Token.Dictionary.Translate("Copy");
                                    aItems.Add(oItem);

                                    EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList dlgTouchScreen_SelectItemFromList_CardType = new EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList(_Token, _mdb, ptPos.X - 5, ptPos.Y - 5);
                                    dlgTouchScreen_SelectItemFromList_CardType.sCaption = _Token.Dictionary.Translate("Card Type", _Token.eLang);
                                    dlgTouchScreen_SelectItemFromList_CardType.Lst = aItems;
                                    dlgTouchScreen_SelectItemFromList_CardType.bMultiLineSelection = false;
                                    dlgTouchScreen_SelectItemFromList_CardType.ShowDialog();
                                    if (dlgTouchScreen_SelectItemFromList_CardType.DialogResult == DialogResult.OK)
                                    {
                                        try
                                        {
                                            boNewCoding = ((EZCommon.CListItem)((EZMiscForms.CListItemPlusDefValue)dlgTouchScreen_SelectItemFromList_CardType.aRetVal.GetValue(0))).sKey;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        bRetVal = false;
                                        return bRetVal;
                                    }

                                    // New selects the CN command in the frame below, Copy the CC
                                    // command.
                                    bCheckIn_True_CheckOut_False = boNewCoding == "NEW_CODING";

                                    int iKeysCnt = 1;
                                    DlgCalculator frmCalc = new DlgCalculator(eDlgDigits_t.Digits);

                                    frmCalc.Name = _Token.Dictionary.Translate("Qty", _Token.eLang) + " " + _Token.Dictionary.Translate("of", _Token.eLang) + " " + _Token.Dictionary.Translate("Keys", _Token.eLang);
                                    frmCalc.ShowDialog();
                                    if (frmCalc.DialogResult == DialogResult.OK)
                                        iKeysCnt = frmCalc.iResult;
                                    else
                                    {
                                        bRetVal = false;
                                        return bRetVal;
                                    }
                                    // The key count is clamped to 1..9, so 0 becomes 1 and 12
                                    // becomes 9; closing the calculator without OK returns false.
                                    if (iKeysCnt <= 0)
                                        iKeysCnt = 1;
                                    if (iKeysCnt > 9)
                                        iKeysCnt = 9;
 
                                    // Host and port come from global parameters; a non-numeric
                                    // port leaves iMacPort at 0.
                                    String sMacIP = _mdb.GetParam("sKeyCodingSystem_IP");
                                    String sMacPort = _mdb.GetParam("sKeyCodingSystem_Port");
                                    int iMacPort = 0;
                                    try
                                    {
                                        iMacPort = Convert.ToInt32(sMacPort);
                                    }
                                    catch
                                    {
                                    }

                                    bRetVal = true;
                                    try
                                    {
                                            string generalCommand = "12";
                                            int iAddCard_DoorNo = 1;
                                            int iGuestKey_RemoveFromSystemAfter_Days = 1;
                                            #region Init Strings
                                            // Builds one pipe-separated ASCII frame. A new coding
                                            // of 3 keys for room 105 gives
                                            // STX|CN3|1|E|105||||||12ddMMyy|20ddMMyy||||ETX
                                            // followed by a carriage return, with the start date
                                            // and the end date plus one day written as ddMMyy; a
                                            // single key omits the count, giving STX|CN|1|.
                                            String isTCPon = "STX|";
                                            if (bCheckIn_True_CheckOut_False)
                                                isTCPon += "CN";
                                            else
                                                isTCPon += "CC";
                                            if (iKeysCnt > 1)
                                                isTCPon += iKeysCnt.ToString();
                                            isTCPon += "|";
                                            isTCPon += iAddCard_DoorNo.ToString() + "|";
                                            // ifirstPart keeps the frame up to the door number,
                                            // e.g. STX|CN3|1|, and is the prefix the reply must
                                            // repeat.
                                            String ifirstPart = isTCPon;
                                            isTCPon += "E|";
                                            isTCPon += iRoomNo.ToString() + "|";
                                            int iGuestNumber = 0;
                                            isTCPon += (iGuestNumber > 0 ? iGuestNumber.ToString() : "") + "|";
                                            isTCPon += "|";
                                            isTCPon += "|";
                                            isTCPon += "|";
                                            isTCPon += "|";
                                            isTCPon += generalCommand + dtStart.ToString("ddMMyy") + "|";
                                            isTCPon += "20" + dtEnd.AddDays(iGuestKey_RemoveFromSystemAfter_Days).ToString("ddMMyy") + "|";
                                            isTCPon += "|";
                                            isTCPon += "|";
                                            isTCPon += "|";
                                            isTCPon += "ETX\r";
                                            #endregion

                                            // One synchronous TCP exchange: the frame is written,
                                            // and a single Read of up to 256 bytes is taken as the
                                            // whole reply.
                                            System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(sMacIP, iMacPort);

                                            Byte[] data2 = System.Text.Encoding.ASCII.GetBytes(isTCPon);
                                            System.Net.Sockets.NetworkStream stream = client.GetStream();
                                            stream.Write(data2, 0, data2.Length);

                                            data2 = new Byte[256];
                                            String responseData2 = String.Empty;
                                            var iRespCnt = stream.Read(data2, 0, data2.Length);
                                            responseData2 = System.Text.Encoding.ASCII.GetString(data2, 0, iRespCnt);
                                            // A reply not starting with the sent prefix is logged
                                            // and counts as failed; a reply shorter than the
                                            // prefix makes Substring throw, which the catch below
                                            // also marks as failed.
                                            if (responseData2.Substring(0, ifirstPart.Length) == ifirstPart)
                                            {
                                                bRetVal = true;
                                            }
                                            else
                                            {
                                                bRetVal = false;
                                                CLogger.LogErr("btKeyCoding.Response from Machine: " + responseData2);
                                            }
                                            stream.Close();
                                            client.Close();
                                    }
                                    catch (Exception)
                                    {
                                        bRetVal = false;
                                    }
                                    break;
                                }
                            case "ORBITA":
                                {
                                    // Locker ranges decide the flow: null returns false at once,
                                    // and an empty list burns a card marked DoNotUseLocker and
                                    // returns its result directly, without the retry prompt.
                                    List<Tuple<string, string>> ltpRanges = CLock.LockerRanges(_mdb , _Token , iItemId);
                                    if (ltpRanges == null)
                                        return false;

                                    if (ltpRanges.Count == 0)
                                    {
                                        bRetVal = CLock.BurnAccessCard(_mdb, _Token, iItemId, 0, "DoNotUseLocker",
                                            dtStart, dtEnd, iReservationsLineId, iOrderId, lCheckInRooms);
                                        return bRetVal; 
                                    }
                                    // frmLockers picks a locker and an action; closing it without
                                    // OK leaves bRetVal as it was, which is true on the first pass
                                    // and false on a retry.
                                    frmLockers frmLock = new frmLockers(_mdb, _Token, iItemId, ltpRanges, CLock.LockerMaintenance, CLock.CardNoMaintenance);
                                    if (frmLock.ShowDialog(Parent) == DialogResult.OK)
                                    {
                                        string sCheckInCardNo = null;
	                                    int iLockerNo = frmLock.Locker;
                                        // Actions 0 and 1 burn an access card for the chosen
                                        // locker with card number 99999 or DoNotUseLocker, 2 and 3
                                        // activate or deactivate the locker, and any other action
                                        // leaves bRetVal unchanged.
                                        switch (frmLock.Action)
                                        {
                                            case 0://Fee
                                                sCheckInCardNo = "99999";
                                                bRetVal = CLock.BurnAccessCard(_mdb, _Token, iItemId, iLockerNo, sCheckInCardNo,
                                                    dtStart, dtEnd, iReservationsLineId, iOrderId, lCheckInRooms);
                                                break;
                                            case 1://NoLocker
                                                sCheckInCardNo = "DoNotUseLocker";
                                                bRetVal = CLock.BurnAccessCard(_mdb, _Token, iItemId, iLockerNo, sCheckInCardNo,
                                                    dtStart, dtEnd, iReservationsLineId, iOrderId, lCheckInRooms);
                                                break;
                                            case 2://Activate
                                                bRetVal = CLock.ActivateLocker(_mdb, _Token, iItemId, iLockerNo);
                                                break;
                                            case 3://Deactivate
                                                bRetVal = CLock.DeactivateLocker(_mdb, _Token, iItemId, iLockerNo, DateTime.Now);
                                                break;
                                            default:
                                                break;
                                        }
                                        // After any confirmed locker action the tblJoins table is
                                        // replicated on another thread, from two minutes back.
                                        CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "tblJoins" , DateTime.Now.AddMinutes(-2.0));
                                    }
                                    break;
                                }
                        }
                        // A failure shows Try again and Cancel: closing that list ends the loop
                        // and returns false, Cancel returns false, and Try again or an unreadable
                        // pick (which keeps TRY_AGAIN) repeats the whole pass.
                        if (!bRetVal)
                        {
                            boNewCoding = "TRY_AGAIN";
                            aItems = new ArrayList();
                            oItem = new EZCommon.CListItem();
                            oItem.sKey = "TRY_AGAIN";
                            oItem.sText = _Token.Dictionary.Translate("TryAgain");
                            aItems.Add(oItem);
                            oItem = new EZCommon.CListItem();
                            oItem.sKey = "CANCEL";
                            oItem.sText = _Token.Dictionary.Translate("Cancel");
                            aItems.Add(oItem);
                            ptPos = Cursor.Position;
                            EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList dlgTouchScreen_SelectItemFromList_CardActionFailed = new EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList(_Token, _mdb, ptPos.X - 5, ptPos.Y - 5);
                            dlgTouchScreen_SelectItemFromList_CardActionFailed.sCaption = _Token.Dictionary.Translate("ActionFailed", _Token.eLang);
                            dlgTouchScreen_SelectItemFromList_CardActionFailed.Lst = aItems;
                            dlgTouchScreen_SelectItemFromList_CardActionFailed.bMultiLineSelection = false;
                            dlgTouchScreen_SelectItemFromList_CardActionFailed.ShowDialog();
                            if (dlgTouchScreen_SelectItemFromList_CardActionFailed.DialogResult != DialogResult.OK)
                            {
                                break;
                            }
                            else
                            {
                                try
                                {
                                    boNewCoding = ((EZCommon.CListItem)((EZMiscForms.CListItemPlusDefValue)dlgTouchScreen_SelectItemFromList_CardActionFailed.aRetVal.GetValue(0))).sKey;
                                }
                                catch
                                {
                                }
                                if (boNewCoding == "TRY_AGAIN")
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;   
                                }
                            }
                        }
                        //Successfully created a lock/key
                        break;
                    }
                }                
                catch (Exception ex)
                {
                    // Exceptions not caught inside the cases, such as from the locker calls, are
                    // shown as a message and the method returns bRetVal as it stood.
                    CMsg.Show (_Token , ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return bRetVal;
		}
    }
}
