/*
 * Builds a property-owner statement for a date range. Fill reads rent lines, extras, expenses and
 * maintenance costs from the database and turns each row into a CRptPropOwner_Line_2 in _lstLines,
 * working out local-currency amounts, agent commission, the owner's share, payment status and a
 * separate management-fee line per room and month. Room data and agents are loaded on first need
 * into _lstRoomInfo and _lstAgents and reused for the rest of the instance's life. ds then
 * flattens _lstLines, in the order the lines were added, into a one-table DataSet, so Fill has to
 * run before ds, and repeated Fill calls append to the same list.
 */
#region Using Directives

using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;
using EZMisc;

#endregion

namespace MidaLia.MyClasses
{
    /// <summary>
    /// One instance serves one report item; its lines and its cached room and agent data live as
    /// long as the instance, and nothing resets them between Fill calls.
    /// </summary>
    internal class CRptPropOwner_2
    {
        /// <summary>
        /// Supplies item lookups, the country currency, exchange rates and the translation
        /// dictionary. It also supplies the item and head-office values that the expenses,
        /// maintenance and room queries use, and the head-office flag of the extras query.
        /// </summary>
        EZMisc.CInfoToken _Token;
        /// <summary>
        /// Passed on to CStatRpts.UpdOrdes_CalcColumns; the report queries themselves take the
        /// head-office flag from _Token.
        /// </summary>
        bool _bHeadOffice;
        /// <summary>
        /// Database access. Every query, parameter read and client-name lookup in this class goes
        /// through it, and its bKeepConnOpen flag is raised for the length of Fill and ds.
        /// </summary>
        EZdb.CMdb _mdb;
        /// <summary>
        /// Every line Fill produces, in order: rent lines, each followed directly by its
        /// management-fee line when one is made, then extras, expenses and maintenance. ds reads
        /// the lines in that order.
        /// </summary>
        private List<CRptPropOwner_Line_2> _lstLines = new List<CRptPropOwner_Line_2>();

        /// <summary>
        /// Supplies the parameters and fills the rent-line and extras query text; expenses,
        /// maintenance and room data use _Token.iItemId instead.
        /// </summary>
        private Int16 _iItemId;


        private Dictionary<String, CRoomInfo> _lstRooms;
        /// <summary>
        /// Room data keyed "item~room". Fill_lstRoomInfo builds it once, on the first row that has
        /// a room, and all sections share it after that.
        /// </summary>
        private Dictionary<String, ST_RoomInfo> _lstRoomInfo;

        /// <summary>
        /// Agent list, loaded on the first rent line that names an agent and reused after that.
        /// </summary>
        private CLstAgents _lstAgents;

        private Dictionary<short, EZBrain.CExtrasList> _lstItems_lstExtras = new Dictionary<short, EZBrain.CExtrasList>();

        /// <summary>
        /// Only stores its arguments; no database work happens until Fill.
        /// </summary>
        public CRptPropOwner_2(CInfoToken a_Token, bool bHeadOffice, EZdb.CMdb mdb, Int16 iItemId)
        {
            _Token = a_Token;
            _bHeadOffice = bHeadOffice;
            _mdb = mdb;

            _iItemId = iItemId;
        }

        /// <summary>
        /// Returns true when every section finished and false when any exception escaped; on false,
        /// the lines added before the failure stay in _lstLines. dtEnd is exclusive, so rows dated
        /// on it are left out. An iPropertyOwnerId above zero limits the lines, extras, expenses
        /// and maintenance queries to that owner; zero or less reports all owners.
        /// </summary>
        public bool Fill(DateTime dtStart, DateTime dtEnd, int iPropertyOwnerId)
        {
            bool ret = true;
            // Used as a set of management-fee keys, so each room gets at most one fee line per
            // month within one Fill call.
            Dictionary<String, String> dic = new Dictionary<string, string>();
            // Caches owner names by owner id for this call, so sClientName runs once per owner
            // rather than once per row, across all sections.
            Dictionary<int, String> lstClientLanguage = new Dictionary<int, string>();
            Int16 i;

            int iRowNo = 0;
            try
            {
                // Keeps one connection open across the many queries below; the finally block
                // lowers the flag again even when Fill fails.
                _mdb.bKeepConnOpen = true;

                String SQL = "";
                string[] arrSql;
                DataSet ds;
                DataRow dr;

                decimal percentage;

                Boolean bRptsWithNoVat = false;
                try
                {
                    // The parameter is compared with true.ToString(), so only the exact text
                    // "True" turns the flag on; any exception while reading leaves it false.
                    if (_mdb.GetParam(_iItemId, "bRptsWithNoVat") == true.ToString())
                    {
                        bRptsWithNoVat = true;
                    }
                }
                catch 
                {
                }


                // Decides what a fixed amount on a line means. By default it replaces the owner's
                // share outright; with parameter value "1" it instead rescales the line amount, as
                // the fixed-amount block and the tariff branch below show.
                eFixedField_t LineFixedDef = eFixedField_t.PropOwner_Amount;
                if (_mdb.GetParam(_iItemId, "iPropMng_FixedAmountType") == "1")
                {
                    LineFixedDef = eFixedField_t.Lina_amount;
                }



                // When on, monthly slices start on the first day of their month instead of on the
                // reservation's day of month.
                Boolean bCoordinatePayments = _mdb.GetParam(_iItemId, "MnthlyPay_CoordinatePayments") == "1";
                // These working values are declared once for all rows and reset at the top of each
                // row, because several are filled inside try blocks that leave the old value when
                // a column cannot be read.
                decimal lina_amount = 0;
                decimal cPropertyOwnerFixed = 0;
                decimal cPropertyOwnerPercent = 0;
                decimal cAgentPercent = 0;
                decimal local = 0;
                Int16 iOffSetMonthIndex = 0;
                decimal rcManagementFee = 0;
                decimal r;
                decimal payment = 0;
                decimal cExchangeRate = 0;
                decimal cAgentFixed = 0;
                Int16 iRoomId = 0;
                Int16 iMonthIndex = -1;
                int iOrderId = 0;

                // Finds the current culture's decimal separator: 3.5 formatted with N2 is "3.50"
                // under a dot culture or "3,50" under a comma culture, and the character at index
                // 1 is the separator. The extras section uses it to parse database text with
                // Convert.ToDecimal.
                decimal dd = 7m / 2m;
                string decimalseperator = dd.ToString("N2").Substring(1, 1);


                // Read from the invoice item's parameters, not this item's, with the same
                // exact-"True" comparison as above.
                if (_mdb.GetParam(_Token.GetItem(_iItemId).iInvoiceItemId, "bRecieptsOnly") == true.ToString())
                {
                    iOffSetMonthIndex = -1;
                }



                // Runs for this item before any report query is built or executed.
                CStatRpts.UpdOrdes_CalcColumns(_Token, _bHeadOffice, _mdb, _iItemId);



                #region Lines Query

                // SQLQuery returns several statements joined by "~". The placeholders are replaced
                // in the whole text before it is split, so every statement in it gets the same
                // values.
                String PropertyOwnerRpt2_SQL = _mdb.SQLQuery("PropertyOwnerRpt2");

                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@iItemId", _iItemId.ToString());
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@iInvoiceItemId", _Token.GetItem(_iItemId).iInvoiceItemId.ToString());
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                // The query takes an inclusive last day, so one day is taken off the exclusive
                // dtEnd: with dtEnd on the first of a month, the query ends on the last day of the
                // previous month.
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));

                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                // A comma is replaced with a dot so the rate reads as a SQL decimal literal under
                // any culture; for example "3,75" becomes "3.75".
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));
                // This report always asks for the variant of the query with the invoice flag set
                // to 0.
                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@bByInvoices", "0".ToString());

                decimal cVat = 0;
                try
                {
                    // The VAT rate comes from the token's invoice item. A missing or unparsable
                    // value leaves 0, and the rate is written with a dot for the same reason as
                    // the exchange rates.
                    cVat = Convert.ToDecimal(_mdb.GetParam(_Token.iInvoiceItemId, "cVat"));
                }
                catch
                {
                }

                PropertyOwnerRpt2_SQL = PropertyOwnerRpt2_SQL.Replace("@cVat", cVat.ToString().Replace(",", "."));


                // Segment 9 is the rent-line query. Segment 8 gives each rent line's payment, and
                // segments 7 and 6 give each extra's payment.
                arrSql = PropertyOwnerRpt2_SQL.Split(Convert.ToChar("~"));
                SQL = arrSql[9];
                if (iPropertyOwnerId > 0)  // If got Owner then filter for this owner only
                {
                    // String.Replace changes every occurrence of "WHERE", case-sensitively, so
                    // each WHERE clause in the statement gets the owner condition. The statement
                    // must reference the alias J3_POwner for the filtered query to run.
                    SQL = SQL.Replace("WHERE", "WHERE " + "J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                }


                // Both dictionaries serve only as sets, and the value is always 1. Keys are
                // "item~line~reservation line" for rent lines and "item~adds line" for extras.
                Dictionary<string, short> dicLinePaid = new Dictionary<string, short>();//lines
                Dictionary<string, short> dicAddsPaid = new Dictionary<string, short>();//adds

                String SQLPaid = "select iItemId, ileftId as RLL_iLineId, iRightId as iReservationLineId from tblJoins where iItemId = {0} " +
                                 "and bActive = 1 and iJoinType = {1} and dtRepl > '{2}'";
                // Only active joins of this type that were replaced within the last two years are
                // loaded, so older payments are not seen by the paid check below.
                SQLPaid = String.Format(SQLPaid, _iItemId, (Int32)eTableJoinType_t.J16_IH_Lines, DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd"));
                DataSet dsPaid = _mdb.ds(SQLPaid);
                for (Int32 i2 = 0; i2 < dsPaid.Tables[0].Rows.Count; ++i2)
                {
                    DataRow dr1 = dsPaid.Tables[0].Rows[i2];
                    try
                    {
                        // A duplicate key makes Add throw, and the empty catch skips it, so the
                        // first row wins.
                        dicLinePaid.Add(dr1["iItemId"].ToString() + '~' + dr1["RLL_iLineId"].ToString() + '~' + dr1["iReservationLineId"].ToString(), Convert.ToInt16(1));
                    }
                    catch { }
                }

                String SQLPaid1 = "select iItemId, ileftId as iAddsLineId from tblJoins where iItemId = {0} " +
                                 "and bActive = 1 and iJoinType = {1} and dtRepl > '{2}'";
                SQLPaid1 = String.Format(SQLPaid1, _iItemId, (Int32)eTableJoinType_t.J10_ResAdds_InvoiceHeader, DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd"));
                DataSet dsPaid1 = _mdb.ds(SQLPaid1);
                for (Int32 i21 = 0; i21 < dsPaid1.Tables[0].Rows.Count; ++i21)
                {
                    DataRow dr1 = dsPaid1.Tables[0].Rows[i21];
                    try
                    {
                        dicAddsPaid.Add(dr1["iItemId"].ToString() + '~' + dr1["iAddsLineId"].ToString(), Convert.ToInt16(1));
                    }
                    catch { }
                }



                // Order remarks keyed "item~order". It holds sRemark text, which is later copied
                // to rent lines of the same order.
                Dictionary<string, string> dicLanguages = new Dictionary<string, string>();
                String SQLLng = "select iItemId, iRefId as iOrderId, sRemark from tblRemarks where iItemId = {0} " +
                                 "and iRefType = {1} and dtRepl > '{2}'";//taken from order added to line 
                SQLLng = String.Format(SQLLng, _iItemId, (Int32)eTableRefType_t.ResOrders, DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd"));
                DataSet dsLng = _mdb.ds(SQLLng);
                for (Int32 i3 = 0; i3 < dsLng.Tables[0].Rows.Count; ++i3)
                {
                    DataRow dr1 = dsLng.Tables[0].Rows[i3];
                    try
                    {
                        // As above, a second remark for the same order is dropped and the first
                        // one is kept.
                        dicLanguages.Add(dr1["iItemId"].ToString() + '~' + dr1["iOrderId"].ToString(), dr1["sRemark"].ToString());
                    }
                    catch { }
                }


                // One row per rent line of the period; each becomes a Lina line unless the status
                // check below drops it.
                ds = _mdb.ds(SQL);
                for (int ii = 0; ii < ds.Tables[0].Rows.Count; ++ii)
                {
                    iRowNo = ii;
                    dr = ds.Tables[0].Rows[ii];


                    Int16 iStatus = Convert.ToInt16(dr["iStatus"]);
                    try
                    {
                        // Read early only for the status check; it is reset and read again for the
                        // line itself below.
                        iOrderId = Convert.ToInt32(dr["iOrderId"]);
                    }
                    catch
                    {
                        iOrderId = 0;
                    }


                    // Rows with status 0 stay only if their order has at least one invoice of type
                    // 3 or lower in the order's invoice item. If the count query fails, the row is
                    // skipped as well.
                    if (iStatus == 0)//check if active order
                    {
                        short iItemIdOrder = Convert.ToInt16(dr["iItemId"]);
                        // SQL is reused here. The line query has already been executed, so
                        // overwriting it does not affect the loop.
                        SQL = String.Format("select count(*) from InvoiceHeader where iItemId = {0} and iResItemId = {1} and iOrderId = {2} and iInvoiceType <= 3", _Token.GetItem(iItemIdOrder).iInvoiceItemId, iItemIdOrder, iOrderId);

                        Boolean boAcitve = false;
                        try
                        {
                            boAcitve = _mdb.ExecuteIntScalar(SQL) > 0;
                        }
                        catch { }
                        if (!boAcitve)
                        {
                            continue;
                        }
                    }




                    //LINA LINE
                    CRptPropOwner_Line_2 RCLina = new CRptPropOwner_Line_2();
                    RCLina.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Lina;
                    // The line joins the list before its fields are set, so an exception further
                    // down leaves a half-filled line behind.
                    _lstLines.Add(RCLina);

                    // Resetting per row stops a previous row's value from surviving when a column
                    // below cannot be read and its catch leaves the variable untouched.
                    iRoomId = 0;
                    iMonthIndex = -1;
                    iOrderId = 0;
                    local = 0;

                    cPropertyOwnerFixed = 0;
                    cAgentPercent = 0;
                    rcManagementFee = 0;
                    lina_amount = 0;

                    cExchangeRate = 0;
                    cAgentFixed = 0;


                    RCLina.iItemId = Convert.ToInt16(dr["iItemId"]);
                    RCLina.iStatus = Convert.ToInt16(dr["iStatus"]);
                    RCLina.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                    RCLina.iReservationLineId = Convert.ToInt32(dr["iReservationLineId"]);
                    RCLina.iOrderId = Convert.ToInt32(dr["iOrderId"]);
                    RCLina.bMonthly = Convert.ToBoolean(dr["bMonthly"]);
                    RCLina.iCurrency = Convert.ToInt16(dr["iCurrency"]);

                    RCLina.iAgentId = Convert.ToInt16(dr["iAgentId"]);
                    RCLina.iClientId = Convert.ToInt16(dr["iClientId"]);

                    //get agent info
                    if (RCLina.iAgentId > 0)
                    {
                        if (RCLina.iAgentId > 0 && _lstAgents == null)
                        {
                            // Loaded once, on the first line whose agent id is positive.
                            _lstAgents = new CLstAgents(_Token, _mdb);
                            _lstAgents.Fill();
                        }
                        try
                        {
                            // An agent id absent from the list throws, and the catch treats it as
                            // no commission and no agent client.
                            cAgentPercent = _lstAgents.lst[RCLina.iAgentId].cPercent;
                            RCLina.iAgentClientId = _lstAgents.lst[RCLina.iAgentId].iClientId;
                        }
                        catch
                        {
                            cAgentPercent = 0;
                            RCLina.iAgentClientId = 0;
                        }



                    }

                    RCLina.dtStart = Convert.ToDateTime(dr["dtStart"]);
                    RCLina.dtEnd = Convert.ToDateTime(dr["dtEnd"]);

                    try
                    {
                        // A null iMonthIndex makes Convert throw, which leaves -1. Below, -1 means
                        // the line is reported as one span rather than as a monthly slice.
                        iMonthIndex = Convert.ToInt16(dr["iMonthIndex"]);
                    }
                    catch
                    {
                    }

                    payment = 0;
                    // Payment query for this line: the line id and the month index go in, with -1
                    // sent as 0. A failed query or a non-numeric result leaves payment at 0.
                    SQL = arrSql[8];
                    SQL = SQL.Replace("@iRefId", RCLina.iReservationLineId.ToString());
                    SQL = SQL.Replace("@iMonthIndex", (iMonthIndex != -1 ? iMonthIndex : 0).ToString());
                    try
                    {
                        payment = Convert.ToDecimal(_mdb.ExecuteScaler(SQL));
                    }
                    catch { }
                    // cPaid is written only for a positive payment; otherwise it keeps the line's
                    // default.
                    if (payment > 0)
                    {
                        RCLina.cPaid = payment;
                    }




                    //ManagementFee
                    decimal Payment_ManagementFee = payment;
                    // payment is kept aside as Payment_ManagementFee for the paid-by-client test
                    // further down. A failed column read here and in the next blocks leaves the
                    // zero set at the start of the row.
                    try
                    { cExchangeRate = Convert.ToDecimal(dr["cExchangeRate"]); }
                    catch { }

                    try
                    { cAgentFixed = Convert.ToDecimal(dr["cAgentFixed"]); }
                    catch { }
                    try
                    { lina_amount = Convert.ToDecimal(dr["cLina_1"]); }
                    catch { }

                    try
                    { cPropertyOwnerFixed = Convert.ToDecimal(dr["cPropertyOwnerFixed"]); }
                    catch { }
                    // Fixed owner and agent amounts are stored per order and split evenly over the
                    // order's active Lina lines (line type 0, status 1): a fixed 900 on an order
                    // with three such lines gives 300 per line. A count of 0, or a failed count,
                    // leaves the amounts whole.
                    if (cPropertyOwnerFixed > 0 || cAgentFixed > 0)
                    {
                        SQL = String.Format("select count(iLineId) from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = 0 and iLineStatus = 1", RCLina.iItemId, RCLina.iOrderId);
                        int iNoOfLinas = 1;
                        try
                        {
                            iNoOfLinas = _mdb.ExecuteIntScalar(SQL);
                        }
                        catch { }
                        if (iNoOfLinas == 0) iNoOfLinas = 1;
                        if (iNoOfLinas > 1)
                        {
                            cPropertyOwnerFixed = cPropertyOwnerFixed / iNoOfLinas;
                            cAgentFixed = cAgentFixed / iNoOfLinas;
                        }
                    }



                    try
                    {
                        // A null room id leaves 0, which takes the no-room branch below.
                        iRoomId = Convert.ToInt16(dr["iRoomId"]);
                    }
                    catch
                    {
                    }

                    if (iRoomId > 0)
                    {
                        RCLina.iRoomId = iRoomId;
                        if (_lstRoomInfo == null)
                        {
                            // On this path Fill_lstRoomInfo runs at most once per instance, on the
                            // first row that has a room.
                            Fill_lstRoomInfo();
                        }

                        // The indexer throws when the item~room key is absent from the room map,
                        // and that ends Fill through the outer catch with false.
                        ST_RoomInfo ri = _lstRoomInfo[RCLina.iItemId.ToString() + "~" + RCLina.iRoomId.ToString()];
                        RCLina.iPropOwnerId = ri.iPropertyOwnerId;

                        if (!lstClientLanguage.ContainsKey(RCLina.iPropOwnerId))
                        {
                            // The name is looked up with the line's item from _Token.GetItem and
                            // the owner id, and is cached for later rows of any section.
                            lstClientLanguage.Add(RCLina.iPropOwnerId, _mdb.sClientName(_Token.GetItem(RCLina.iItemId), RCLina.iPropOwnerId));
                        }
                        RCLina.sPropOwnerName = lstClientLanguage[RCLina.iPropOwnerId];

                        cPropertyOwnerPercent = ri.cPropertyOwnerPercent;
                        RCLina.iRoomsGroup = ri.iRoomGroup;
                        RCLina.sDesc = _Token.Dictionary.Translate("Rent");
                        RCLina.sRoomName = ri.sRoomName;
                        if (RCLina.bMonthly)
                        {
                            // A management fee applies only to monthly lines; other lines keep the
                            // 0 set at the start of the row.
                            rcManagementFee = ri.cManagementFee;
                        }
                        if (RCLina.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                        {
                            // The row's RLL_iLineId, together with the item and the reservation
                            // line, forms the key into the set of joined invoice lines, and a
                            // match marks the line as paid.
                            Int32 iLine = Convert.ToInt32(dr["RLL_iLineId"]);
                            RCLina.bPaid = dicLinePaid.ContainsKey(RCLina.iItemId.ToString() + '~' + iLine.ToString() + '~' + RCLina.iReservationLineId.ToString());
                        }
                        else
                        {
                            RCLina.bPaid = dicAddsPaid.ContainsKey(RCLina.iItemId.ToString() + '~' + RCLina.iAddsLineId.ToString());
                        }
                        // Adds the order's remark when one was loaded; otherwise sRemark keeps its
                        // default.
                        if (dicLanguages.ContainsKey(RCLina.iItemId.ToString() + '~' + RCLina.iOrderId.ToString()))
                        {
                            RCLina.sRemark = dicLanguages[RCLina.iItemId.ToString() + '~' + RCLina.iOrderId.ToString()];
                        }

                    }
                    else
                    {
                        // Without a room there is no owner and a 0 percent share, so the owner
                        // amount below works out to 0 unless a fixed amount replaces it.
                        RCLina.iPropOwnerId = 0;
                        cPropertyOwnerPercent = 0;
                        RCLina.iRoomsGroup = 0;
                        RCLina.sDesc = "";
                        RCLina.sRoomName = _Token.Dictionary.Translate("Block") + " " + _Token.Dictionary.Translate("Room");
                    }

                    // A monthly slice starts iMonthIndex months after the reservation start: a
                    // line reserved from the 15th with index 2 starts on the 15th two months
                    // later.
                    RCLina.dtStart_ForRpt = RCLina.dtStart.AddMonths(iMonthIndex != -1 ? iMonthIndex : 0);

                    if (iMonthIndex != -1)
                    {
                        if (bCoordinatePayments)
                        {
                            // Moves the slice start to the first of its month: on the 15th it adds
                            // -14 days.
                            RCLina.dtStart_ForRpt = RCLina.dtStart_ForRpt.AddDays(-1 * RCLina.dtStart_ForRpt.Day + 1);
                        }
                    }

                    if (iMonthIndex == -1)
                    {
                        // Non-monthly lines cover the whole reservation.
                        RCLina.dtEnd_ForRpt = RCLina.dtEnd;
                    }
                    else
                    {
                        // A slice ends one month after its start, but never past the reservation
                        // end, and it never starts before the reservation. With coordinated
                        // payments and index 0 on a stay starting the 15th, the start first moves
                        // to the 1st, the end becomes the 1st of the next month, and then the
                        // start is clamped back to the 15th.
                        RCLina.dtEnd_ForRpt = RCLina.dtStart_ForRpt.AddMonths(1);
                        if (RCLina.dtEnd_ForRpt > RCLina.dtEnd)
                        {
                            RCLina.dtEnd_ForRpt = RCLina.dtEnd;
                        }
                        if (RCLina.dtStart_ForRpt < RCLina.dtStart)
                        {
                            RCLina.dtStart_ForRpt = RCLina.dtStart;
                        }
                    }

                    //FIXED AMOUNT CALC

                    if (cPropertyOwnerFixed > 0 && LineFixedDef == eFixedField_t.Lina_amount)
                    {

                        // When fixed amounts are read as line amounts, the fixed value is scaled
                        // by the line's share of the unit price: a fixed 300, cLina_1 of 1200 and
                        // a unit price of 1000 give 360. A zero unit price gives 0 instead of a
                        // division by zero.
                        decimal x = Convert.ToDecimal(dr["cUnitPrice"]);

                        if (x == 0)
                        {
                            lina_amount = 0;
                        }
                        else
                        {
                            lina_amount = cPropertyOwnerFixed * (lina_amount / x);
                        }

                        // Zeroing the fixed amount stops the later PropOwner_Amount branch from
                        // applying and makes the line report no fixed amount.
                        cPropertyOwnerFixed = 0;
                    }

                    // The line amount converted to local currency with the row's rate; it is shown
                    // as cPrice_0.
                    r = lina_amount * cExchangeRate;

                    decimal rcAgent;

                    // A fixed agent amount overrides the agent percent; otherwise the percent
                    // applies, so 10% of a 1000 line gives 100.
                    if (cAgentFixed > 0)
                    {
                        rcAgent = cAgentFixed;
                    }
                    else
                    {
                        rcAgent = lina_amount * (cAgentPercent / Convert.ToDecimal(100));
                    }


                    local = 0;
                    // In the country currency, the local amount is the line amount net of
                    // commission, times the row rate.
                    if (RCLina.iCurrency == _Token.iCountryCurrency)
                    {
                        local += (cExchangeRate * (lina_amount - rcAgent));
                    }
                    else
                    {
                        decimal xx1, xx2;
                        xx1 = 0;
                        xx2 = 0;
                        // Otherwise the order's invoice lines are read, so that the part already
                        // invoiced is converted at the rates actually invoiced.
                        SQL = String.Format("select IH.iInvoiceType, IL.cAmount, IL.cExchangeRate, IL.iCurrency, IL.iRefType, IL.iRefId from InvoiceHeader as IH inner join InvoiceLines as IL on IH.iItemId = IL.iItemId " +
                                            "and IH.iInvoiceInternalKey = IL.iInvoiceInternalKey where IH.iItemId = {0} and IH.iResItemId = {1} and IH.iOrderId = {2} ", _Token.GetItem(RCLina.iItemId).iInvoiceItemId, RCLina.iItemId, RCLina.iOrderId);
                        DataSet dsRoomLines1 = _mdb.ds(SQL);
                        // -1 means the order's active Lina lines have not been counted yet. The
                        // count is queried only when an invoice line belonging to another line is
                        // met, and it is retried if it failed.
                        int ileftIdCount = -1;
                        decimal cExchangeRate1 = cExchangeRate;
                        Boolean bForceClient = false;
                        foreach (DataRow dr1 in dsRoomLines1.Tables[0].Rows)
                        {
                            Int16 iInvoiceType = Convert.ToInt16(dr1["iInvoiceType"]);
                            Int16 iCurrency = Convert.ToInt16(dr1["iCurrency"]);
                            Int16 iRefType = Convert.ToInt16(dr1["iRefType"]);
                            int iRefId = Convert.ToInt32(dr1["iRefId"]);


                            // Only invoice lines in this line's foreign currency count;
                            // country-currency lines are ignored.
                            if (iCurrency != _Token.iCountryCurrency && iCurrency == RCLina.iCurrency)
                            {
                                if (iRefType != (Int32)eRefType_t.PropertyOwnerType_Lina || iRefId != RCLina.iReservationLineId)
                                {
                                    if (ileftIdCount == -1)
                                    {
                                        SQL = String.Format("select count(iLineId) from Reservations where iItemId = {0} and iOrderId = {1} and iLineType = 0 and iLineStatus = 1", RCLina.iItemId, RCLina.iOrderId);
                                        try
                                        {
                                            ileftIdCount = _mdb.ExecuteIntScalar(SQL);
                                        }
                                        catch { }
                                    }
                                }

                                // An invoice line tied to this reservation line, or any line when
                                // the order has a single Lina line, adds its amount in the line
                                // currency to xx1 and, at its own rate, to xx2. Credit invoices
                                // count negative.
                                if (ileftIdCount == 1 || (iRefType == (Int32)eRefType_t.PropertyOwnerType_Lina && iRefId == RCLina.iReservationLineId))
                                {
                                    decimal x = Convert.ToDecimal((iInvoiceType == (int)EZCommon.eInvoiceType_t.Credit ? -1 : 1)) * Convert.ToDecimal(dr1["cAmount"]);
                                    decimal y = Convert.ToDecimal(dr1["cExchangeRate"]);
                                    xx2 += x * y;
                                    xx1 += x;
                                }
                                else
                                {
                                    // An invoice line that belongs to another Lina line makes the
                                    // remainder convert at the lowest rate seen among such lines,
                                    // when that rate is below the row rate.
                                    bForceClient = true;
                                    if (Convert.ToDecimal(dr1["cExchangeRate"]) < cExchangeRate1)
                                    {
                                        cExchangeRate1 = Convert.ToDecimal(dr1["cExchangeRate"]);
                                    }
                                }
                            }
                        }
                        local = xx2;
                        local += (bForceClient ? cExchangeRate1 : cExchangeRate) * (lina_amount - rcAgent - xx1);
                    }

                    // The owner's share of the local amount: 3210 at 70% gives 2247.
                    RCLina.cPropertyOwner = Convert.ToDecimal(local) * Convert.ToDecimal(cPropertyOwnerPercent / (decimal)100);

                    decimal dePropertyOwnerPercent = 0;

                    Boolean cLineTarrifPercent = false;
                    // A fixed amount still set at this point means PropOwner_Amount mode: the
                    // owner gets exactly that value, the line carries no management fee, and the
                    // percent is marked -1.
                    if (cPropertyOwnerFixed > 0 && LineFixedDef == eFixedField_t.PropOwner_Amount)
                    {
                        RCLina.cPropertyOwner = cPropertyOwnerFixed;
                        rcManagementFee = 0;
                        dePropertyOwnerPercent = 0;
                        cPropertyOwnerPercent = -1;
                    }
                    else
                        if (cPropertyOwnerPercent == 100)//only hotel
                    {
                        dePropertyOwnerPercent = 0;
                    }

                    else
                    {
                        // The tariff is the part not going to the owner, kept as a percent: 70% to
                        // the owner gives a tariff of 30, with bLineTarrifPercent set.
                        dePropertyOwnerPercent = 100 - cPropertyOwnerPercent;
                        cLineTarrifPercent = true;
                    }

                    RCLina.cPrice_0 = r;
                    RCLina.cPrice_1 = (lina_amount);
                    RCLina.cPropertyOwnerFixed = cPropertyOwnerFixed;
                    // The owner share converted back to the line currency; a zero rate gives 0
                    // instead of a division by zero.
                    RCLina.cPropertyOwner_1 = cExchangeRate == 0 ? 0 : RCLina.cPropertyOwner / cExchangeRate;
                    RCLina.cAgent_0 = cExchangeRate * rcAgent;
                    RCLina.cAgent_1 = rcAgent;

                    RCLina.cLocalAmount = local;

                    Boolean bPaidByClient = false;
                    // The line counts as paid by the client when the payment, plus 1 and a 2%
                    // tolerance, reaches the local amount: a payment of 3150 against 3210 gives
                    // 3150 + 1 + 63 = 3214, so true.
                    bPaidByClient = Payment_ManagementFee + 1 + Payment_ManagementFee * Convert.ToDecimal(0.02) >= local;

                    RCLina.bPaidByClient = bPaidByClient;
                    RCLina.cLineTarrif = dePropertyOwnerPercent;
                    RCLina.cManagementFee = rcManagementFee;
                    RCLina.bLineTarrifPercent = cLineTarrifPercent;
                    // -1 tells fixed-amount lines apart from percent lines in the report.
                    RCLina.cPropertyOwnerPercent = cPropertyOwnerFixed > 0 ? -1 : cPropertyOwnerPercent;

                    if (rcManagementFee > 0)
                    {
                        // The key joins the item, the room and the slice's year and month, the
                        // last two with no separator. The first line that reaches a room's month
                        // creates the fee line, and later lines in that month add none.
                        String sMngFeeKey = RCLina.iItemId.ToString() + "~" + RCLina.iRoomId.ToString() + "~" + RCLina.dtStart_ForRpt.Year.ToString() + RCLina.dtStart_ForRpt.Month.ToString();
                        if (!dic.ContainsKey(sMngFeeKey))
                        {
                            dic.Add(sMngFeeKey, sMngFeeKey);

                            // The fee line is added right after its rent line and copies that
                            // line's identity, dates and payment fields.
                            CRptPropOwner_Line_2 RCLina_MngFee = new CRptPropOwner_Line_2();
                            RCLina_MngFee.eRptPropOwnerLineType = eRptPropOwnerLineType_t.MngFee;
                            _lstLines.Add(RCLina_MngFee);

                            RCLina_MngFee.iItemId = RCLina.iItemId;
                            RCLina_MngFee.bMonthly = RCLina.bMonthly;
                            RCLina_MngFee.bPaid = RCLina.bPaid;
                            RCLina_MngFee.cLocalAmount = rcManagementFee;
                            RCLina_MngFee.cManagementFee = rcManagementFee;
                            RCLina_MngFee.cPrice_0 = 0;
                            // The fee is taken from the owner, so it shows as negative in the
                            // owner columns at 100 percent, and also in the line currency, behind
                            // the same zero-rate guard.
                            RCLina_MngFee.cPropertyOwner = decimal.MinusOne * rcManagementFee;
                            RCLina_MngFee.cPropertyOwner_1 = cExchangeRate == 0 ? 0 : decimal.MinusOne * rcManagementFee / cExchangeRate;
                            RCLina_MngFee.cPropertyOwnerPercent = 100;
                            RCLina_MngFee.dtStart_ForRpt = RCLina.dtStart_ForRpt;
                            RCLina_MngFee.dtEnd_ForRpt = RCLina.dtEnd_ForRpt;
                            RCLina_MngFee.iMonthIndex = RCLina.iMonthIndex;
                            RCLina_MngFee.iOrderId = RCLina.iOrderId;
                            RCLina_MngFee.iPropOwnerId = RCLina.iPropOwnerId;
                            RCLina_MngFee.sPropOwnerName = RCLina.sPropOwnerName;
                            RCLina_MngFee.iReservationLineId = RCLina.iReservationLineId;
                            RCLina_MngFee.iRoomId = RCLina.iRoomId;
                            RCLina_MngFee.iRoomsGroup = RCLina.iRoomsGroup;
                            RCLina_MngFee.iSubItemId = RCLina.iSubItemId;
                            RCLina_MngFee.sRoomName = RCLina.sRoomName;
                            RCLina_MngFee.sDesc = _Token.Dictionary.Translate("ManagementFee ");
                            RCLina_MngFee.cPaid = RCLina.cPaid;
                            RCLina_MngFee.iClientId = RCLina.iClientId;
                        }
                    }
                }
                #endregion

                #region Extras
                // Segment 10 was split from the text already filled in above, so these calls
                // change only the placeholders still present in it, such as @bHeadOffice.
                SQL = arrSql[10];
                SQL = SQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                SQL = SQL.Replace("@iItemId", _Token.iItemId.ToString());
                SQL = SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                SQL = SQL.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                SQL = SQL.Replace("@iCountryCurrency", _Token.iCountryCurrency.ToString());
                SQL = SQL.Replace("@cExchangeRate_1", _Token.aExchangeRates.GetValue(1).ToString().Replace(",", "."));
                SQL = SQL.Replace("@cExchangeRate_2", _Token.aExchangeRates.GetValue(2).ToString().Replace(",", "."));

                if (iPropertyOwnerId > 0)  // If got Owner then filter for this owner only
                {
                    // The same global WHERE insertion as for the rent lines.
                    SQL = SQL.Replace("WHERE", "WHERE " + "J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                }


                ds = _mdb.ds(SQL);

                // Reassigned for each extra; they feed only the alert test below.
                decimal cLinaPaid_InvoiceAmount = 0;
                decimal cLina = 0;
                for (i = 0; i < ds.Tables[0].Rows.Count; ++i)
                {
                    dr = ds.Tables[0].Rows[i];
                    DateTime dtValue = Convert.ToDateTime(dr["dtValue"]);
                    Boolean bPaid = Convert.ToBoolean(dr["bPaid"]);
                    // Only extras dated inside [dtStart, dtEnd) become lines.
                    if (dtValue >= dtStart && dtValue < dtEnd)
                    {
                        CRptPropOwner_Line_2 RCLina_Extra = new CRptPropOwner_Line_2();
                        RCLina_Extra.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Extra;
                        _lstLines.Add(RCLina_Extra);

                        iRoomId = 0;
                        iMonthIndex = -1;
                        iOrderId = 0;
                        local = 0;
                        cPropertyOwnerFixed = 0;
                        cAgentPercent = 0;
                        rcManagementFee = 0;
                        lina_amount = 0;
                        cExchangeRate = 0;
                        cAgentFixed = 0;

                        decimal cDiscount = 0;
                        decimal cAdds = 0;
                        decimal cVat_ = 0;

                        Boolean bCuopon;
                        Boolean bPriceWithNoVat = false;

                        // Column values are read as text with the dot swapped for the culture's
                        // separator, so "12.5" parses as 12.5 under a comma culture too.
                        cDiscount = Convert.ToDecimal(dr["cDiscount"].ToString().Replace(".", decimalseperator));
                        cAdds = Convert.ToDecimal(dr["cAdds"].ToString().Replace(".", decimalseperator));
                        cExchangeRate = Convert.ToDecimal(dr["cExchangeRate"].ToString().Replace(".", decimalseperator));
                        cVat_ = Convert.ToDecimal(dr["cVat"].ToString().Replace(".", decimalseperator));
                        bCuopon = Convert.ToBoolean(dr["bCoupon"]);
                        bPriceWithNoVat = Convert.ToBoolean(dr["bPriceWithNoVat"]);

                        try
                        {
                            iOrderId = Convert.ToInt32(dr["iOrderId"]);
                        }
                        catch { }


                        RCLina_Extra.iItemId = Convert.ToInt16(dr["iItemId"]);
                        RCLina_Extra.iStatus = Convert.ToInt16(dr["iStatus"]);
                        RCLina_Extra.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                        RCLina_Extra.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                        RCLina_Extra.iClientId = Convert.ToInt16(dr["iClientId"]);

                        // The same room lookup as for rent lines; a room missing from the map
                        // fails Fill.
                        if (RCLina_Extra.iRoomId > 0)
                        {
                            if (_lstRoomInfo == null)
                            {
                                Fill_lstRoomInfo();
                            }

                            ST_RoomInfo ri = _lstRoomInfo[RCLina_Extra.iItemId.ToString() + "~" + RCLina_Extra.iRoomId.ToString()];
                            RCLina_Extra.iPropOwnerId = ri.iPropertyOwnerId;
                            if (!lstClientLanguage.ContainsKey(RCLina_Extra.iPropOwnerId))
                            {
                                lstClientLanguage.Add(RCLina_Extra.iPropOwnerId, _mdb.sClientName(_Token.GetItem(RCLina_Extra.iItemId), RCLina_Extra.iPropOwnerId));
                            }
                            RCLina_Extra.sPropOwnerName = lstClientLanguage[RCLina_Extra.iPropOwnerId];
                            cPropertyOwnerPercent = ri.cPropertyOwnerPercent;
                            RCLina_Extra.iRoomsGroup = ri.iRoomGroup;
                            RCLina_Extra.sRoomName = ri.sRoomName;
                        }
                        else
                        {
                            RCLina_Extra.iPropOwnerId = 0;
                            cPropertyOwnerPercent = 0;
                            RCLina_Extra.iRoomsGroup = 0;
                            RCLina_Extra.sRoomName = "";
                        }

                        RCLina_Extra.iAddsLineId = Convert.ToInt32(dr["iAddsLineId"]);
                        RCLina_Extra.iOrderId = Convert.ToInt32(dr["iOrderId"]);
                        RCLina_Extra.iCurrency = Convert.ToInt16(dr["iCurrency"]);

                        // An extra is a single day: its start and end, and their report copies,
                        // all take its value date.
                        RCLina_Extra.dtStart = RCLina_Extra.dtStart_ForRpt = Convert.ToDateTime(dr["dtValue"]);
                        RCLina_Extra.dtEnd = RCLina_Extra.dtEnd_ForRpt = RCLina_Extra.dtStart;

                        RCLina_Extra.sDesc += dr["sExtraDesc"].ToString();

                        // A second room lookup for the same row refreshes the owner and group and
                        // leads to the paid check.
                        if (RCLina_Extra.iRoomId > 0)
                        {
                            if (_lstRoomInfo == null)
                            {
                                Fill_lstRoomInfo();
                            }

                            ST_RoomInfo ri = _lstRoomInfo[RCLina_Extra.iItemId.ToString() + "~" + RCLina_Extra.iRoomId.ToString()];
                            RCLina_Extra.iPropOwnerId = ri.iPropertyOwnerId;
                            RCLina_Extra.iRoomsGroup = ri.iRoomGroup;
                            if (RCLina_Extra.bMonthly)
                            {
                                rcManagementFee = ri.cManagementFee;
                            }
                            if (RCLina_Extra.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                            {
                                SQL = String.Format("select case when count(ileftId) > 0 then 1 else 0 end from tblJoins where iItemId = {0} and ileftId = {1} and bActive = 1 and iJoinType = {2}", RCLina_Extra.iItemId, RCLina_Extra.iReservationLineId, 9);
                            }
                            else
                            {
                                // For an extra line, the check uses its adds line id and the J10
                                // join type.
                                SQL = String.Format("select case when count(ileftId) > 0 then 1 else 0 end from tblJoins where iItemId = {0} and ileftId = {1} and bActive = 1 and iJoinType = {2}", RCLina_Extra.iItemId, RCLina_Extra.iAddsLineId, (Int32)eTableJoinType_t.J10_ResAdds_InvoiceHeader);
                            }
                            // The query yields 1 when at least one active join exists, and that
                            // marks the extra as paid.
                            RCLina_Extra.bPaid = (_mdb.ExecuteIntScalar(SQL) == 1);
                            if (RCLina_Extra.eRptPropOwnerLineType == eRptPropOwnerLineType_t.Lina)
                            {
                                SQL = String.Format("select sRemark from tblRemarks where iItemId = {0} and iRefId = {1} and iRefType = {2}", RCLina_Extra.iItemId, RCLina_Extra.iOrderId, (Int32)eTableRefType_t.ResOrders);
                                try
                                {
                                    RCLina_Extra.sRemark = _mdb.ExecuteScaler(SQL);
                                    if (RCLina_Extra.sRemark == null)
                                    {
                                        RCLina_Extra.sRemark = "";
                                    }
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            RCLina_Extra.iPropOwnerId = 0;
                            RCLina_Extra.iRoomsGroup = 0;
                        }

                        // Read without a guard, so a null month index here fails Fill.
                        iMonthIndex = Convert.ToInt16(dr["iMonthIndex"]);
                        Int32 iAddsLineId = Convert.ToInt32(dr["iAddsLineId"]);

                        payment = 0;
                        // A month index of 0 or more picks the payment query of segment 7,
                        // otherwise segment 6. Both receive the adds line id and the month index
                        // as the row's text.
                        SQL = iMonthIndex >= 0 ? arrSql[7] : arrSql[6];
                        SQL = SQL.Replace("@iAddsLineId", dr["iAddsLineId"].ToString());
                        SQL = SQL.Replace("@iMonthIndex", dr["iMonthIndex"].ToString());
                        try
                        {
                            payment = Convert.ToDecimal(_mdb.ExecuteScaler(SQL));
                        }
                        catch { }


                        // The row's own owner percent replaces the one taken from the room map.
                        cPropertyOwnerPercent = Convert.ToDecimal(dr["cPropertyOwnerPercent"].ToString().Replace(".", decimalseperator));

                        //REGULAR EXTRA CALC (G12 + GB17)
                        if (bCuopon)
                        {
                            // Coupon extras carry no price.
                            percentage = 0;
                        }
                        else
                        {
                            // The price after the row discount, with VAT added when the stored
                            // price excludes it: 200 at a 10% discount gives 180, and with 17% VAT
                            // gives 210.6. cPrice_1 keeps this line-currency value.
                            percentage = cAdds - (cAdds * cDiscount / 100);//disc priori
                            if (bPriceWithNoVat)
                            {
                                percentage *= Convert.ToDecimal(1) + cVat_ / 100;
                            }
                        }

                        RCLina_Extra.cPrice_1 = percentage;




                        percentage = percentage * cPropertyOwnerPercent / 100;//dif


                        if (bCuopon)
                        {
                            percentage = 0;
                        }
                        else
                        {
                            percentage = cAdds - (cAdds * cDiscount / 100);
                            if (bPriceWithNoVat)
                            {
                                percentage *= Convert.ToDecimal(1) + cVat_ / 100;
                            }
                        }

                        // Converted to local currency with the row's rate: 210.6 at 3.5 gives
                        // 737.1.
                        percentage *= cExchangeRate;


                        RCLina_Extra.cLocalAmount = RCLina_Extra.cPrice_0 = percentage;
                        // The owner's share of the local amount, and the same share in the line
                        // currency behind the zero-rate guard: 737.1 at 60% gives 442.26.
                        percentage = percentage * cPropertyOwnerPercent / 100;//dif
                        RCLina_Extra.cPropertyOwner = percentage;
                        RCLina_Extra.cPropertyOwner_1 = cExchangeRate == 0 ? 0 : percentage / cExchangeRate;

                        Int32 iPaid_InvoiceInternalKey = 0;
                        try
                        {
                            // A null key makes the conversion throw, which leaves 0.
                            iPaid_InvoiceInternalKey = Convert.ToInt32(dr["iPaid_InvoiceInternalKey"]);
                        }
                        catch
                        {
                        }



                        cLina = payment;
                        // what the extra comes to, which the client's payments are to cover
                        cLinaPaid_InvoiceAmount = RCLina_Extra.cLocalAmount;

                        // Raises the alert when the client's payment, plus 1 and a 2% tolerance,
                        // falls short of the extra's local amount: 700 + 1 + 14 = 715 against
                        // 737.1 raises it, so the extra is not counted as paid by the client.
                        Boolean bAlertOwner = cLina + 1 + cLina * Convert.ToDecimal(0.02) < cLinaPaid_InvoiceAmount;

                        if (!bAlertOwner)
                        {
                            if (iPaid_InvoiceInternalKey > 0 || iPaid_InvoiceInternalKey == -1)
                            {
                                bAlertOwner = false;
                            }
                        }

                        RCLina_Extra.bPaidByClient = !bAlertOwner;


                        RCLina_Extra.cPaid_ByClient = payment;

                        RCLina_Extra.cPropertyOwnerPercent = cPropertyOwnerPercent;


                    }

                }

                #endregion

                #region Expenses

                // Expenses come from their own query set, using segment 1. @iSubItemId is set to 0
                // and @iHPIndex to -1, and dtEnd is passed unshifted, unlike in the line and
                // extras queries.
                SQL = _mdb.SQLQuery("RptExpensesGroupByRoom");
                arrSql = SQL.Split(Convert.ToChar("~"));
                SQL = arrSql[1];
                SQL = SQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                SQL = SQL.Replace("@iItemId", _Token.iItemId.ToString());
                SQL = SQL.Replace("@iSubItemId", "0");
                SQL = SQL.Replace("@iHPIndex", "-1");
                SQL = SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                SQL = SQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                // Every WHERE gets the sub-item and parent-line conditions first; the owner
                // filter, when used, is then inserted in front of them.
                SQL = SQL.Replace("WHERE", "WHERE E.iSubItemId > 0 and E.iParentLineId = 0 and ");
                if (iPropertyOwnerId > 0)  // If got Owner then filter for this owner only
                {
                    SQL = SQL.Replace("WHERE", "WHERE " + "J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                }


                ds = _mdb.ds(SQL);

                for (i = 0; i < ds.Tables[0].Rows.Count; ++i)
                {
                    iRowNo = i;
                    dr = ds.Tables[0].Rows[i];
                    DateTime dtValue = Convert.ToDateTime(dr["dtValue"]);
                    Boolean bPaid = Convert.ToBoolean(dr["bPaid"]);


                    // Together with the next check, a row becomes a line when its date lies in
                    // [dtStart, dtEnd).
                    if (dtValue >= dtStart || (dtValue >= dtStart.AddMonths(0) && bPaid == false))
                    {
                        if (dtValue < dtEnd)
                        {
                            CRptPropOwner_Line_2 RCLina_Expense = new CRptPropOwner_Line_2();
                            RCLina_Expense.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Expense;
                            _lstLines.Add(RCLina_Expense);

                            RCLina_Expense.iItemId = Convert.ToInt16(dr["iItemId"]);
                            RCLina_Expense.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                            RCLina_Expense.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                            RCLina_Expense.iReservationLineId = Convert.ToInt32(dr["iLineId"]);
                            // Expense amounts are in the country currency.
                            RCLina_Expense.iCurrency = _Token.iCountryCurrency;

                            // An expense is a single dated event, so all its date fields take the
                            // value date.
                            RCLina_Expense.dtStart_ForRpt = RCLina_Expense.dtStart = RCLina_Expense.dtEnd_ForRpt = RCLina_Expense.dtEnd = RCLina_Expense.dtStart = RCLina_Expense.dtEnd = Convert.ToDateTime(dr["dtValue"]);
                            RCLina_Expense.sDesc = dr["sDesc"].ToString();


                            if (RCLina_Expense.iRoomId > 0)
                            {
                                if (_lstRoomInfo == null)
                                {
                                    Fill_lstRoomInfo();
                                }

                                // Unlike for rent lines, a room missing from the map is tolerated
                                // here and leaves the owner, group and room name at their
                                // defaults.
                                try
                                {
                                    ST_RoomInfo ri = _lstRoomInfo[RCLina_Expense.iItemId.ToString() + "~" + RCLina_Expense.iRoomId.ToString()];
                                    RCLina_Expense.iPropOwnerId = ri.iPropertyOwnerId;
                                    RCLina_Expense.iRoomsGroup = ri.iRoomGroup;
                                    RCLina_Expense.sRoomName = ri.sRoomName;
                                    if (!lstClientLanguage.ContainsKey(RCLina_Expense.iPropOwnerId))
                                    {
                                        lstClientLanguage.Add(RCLina_Expense.iPropOwnerId, _mdb.sClientName(_Token.GetItem(RCLina_Expense.iItemId), RCLina_Expense.iPropOwnerId));
                                    }
                                    RCLina_Expense.sPropOwnerName = lstClientLanguage[RCLina_Expense.iPropOwnerId];
                                }
                                catch (Exception)
                                {
                                }
                            }

                            // The cost is negated because it is charged to the owner: an input
                            // amount of 250 shows as -250 in the price, local and owner columns,
                            // at 100 percent.
                            RCLina_Expense.cLocalAmount = RCLina_Expense.cPrice_0 = RCLina_Expense.cPrice_1 = decimal.MinusOne * Convert.ToDecimal(dr["cInputAmount"]);


                            RCLina_Expense.cPropertyOwner = RCLina_Expense.cLocalAmount;
                            RCLina_Expense.cPropertyOwnerPercent = 100;
                            RCLina_Expense.bPaid = Convert.ToBoolean(dr["bPaid"]);
                            RCLina_Expense.cPaid = Convert.ToDecimal(dr["cPaid"]);

                        }
                    }
                }
                #endregion

                #region Maintenance

                // Maintenance uses segment 5 of its own query set, with the same date, item and
                // owner handling as expenses.
                SQL = _mdb.SQLQuery("RoomMaintenance");
                arrSql = SQL.Split(Convert.ToChar("~"));
                SQL = arrSql[5];
                SQL = SQL.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                SQL = SQL.Replace("@iItemId", _Token.iItemId.ToString());
                SQL = SQL.Replace("@iSubItemId", "0");
                SQL = SQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                SQL = SQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));


                if (iPropertyOwnerId > 0)  // If got Owner then filter for this owner only
                {
                    SQL = SQL.Replace("WHERE", "WHERE " + "J3_POwner.iLeftId = " + iPropertyOwnerId.ToString() + " and ");
                }


                ds = _mdb.ds(SQL);

                for (i = 0; i < ds.Tables[0].Rows.Count; ++i)
                {
                    dr = ds.Tables[0].Rows[i];
                    DateTime dtValue = Convert.ToDateTime(dr["dtValue"]);
                    Boolean bPaid = Convert.ToBoolean(dr["bPaid"]);


                    // As for expenses, only rows dated in [dtStart, dtEnd) become lines.
                    if (dtValue >= dtStart || (dtValue >= dtStart.AddMonths(0) && bPaid == false))
                    {

                        if (dtValue < dtEnd)
                        {
                            CRptPropOwner_Line_2 RCLina_Maint = new CRptPropOwner_Line_2();
                            RCLina_Maint.eRptPropOwnerLineType = eRptPropOwnerLineType_t.Maint;
                            _lstLines.Add(RCLina_Maint);

                            RCLina_Maint.iItemId = Convert.ToInt16(dr["iItemId"]);
                            RCLina_Maint.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                            RCLina_Maint.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                            RCLina_Maint.iReservationLineId = Convert.ToInt32(dr["iLineId"]);
                            RCLina_Maint.iCurrency = _Token.iCountryCurrency;

                            RCLina_Maint.dtStart_ForRpt = RCLina_Maint.dtStart = RCLina_Maint.dtEnd_ForRpt = RCLina_Maint.dtEnd = RCLina_Maint.dtStart = RCLina_Maint.dtEnd = Convert.ToDateTime(dr["dtValue"]);
                            RCLina_Maint.sDesc = dr["sDesc"].ToString();


                            if (RCLina_Maint.iRoomId > 0)
                            {
                                if (_lstRoomInfo == null)
                                {
                                    Fill_lstRoomInfo();
                                }
                                // This lookup has no guard, so a room missing from the map fails
                                // Fill.
                                ST_RoomInfo ri = _lstRoomInfo[RCLina_Maint.iItemId.ToString() + "~" + RCLina_Maint.iRoomId.ToString()];
                                RCLina_Maint.iPropOwnerId = ri.iPropertyOwnerId;
                                RCLina_Maint.iRoomsGroup = ri.iRoomGroup;
                                RCLina_Maint.sRoomName = ri.sRoomName;
                                if (!lstClientLanguage.ContainsKey(RCLina_Maint.iPropOwnerId))
                                {
                                    lstClientLanguage.Add(RCLina_Maint.iPropOwnerId, _mdb.sClientName(_Token.GetItem(RCLina_Maint.iItemId), RCLina_Maint.iPropOwnerId));
                                }
                                RCLina_Maint.sPropOwnerName = lstClientLanguage[RCLina_Maint.iPropOwnerId];
                            }

                            // The cost is negated and booked fully against the owner, as with
                            // expenses.
                            RCLina_Maint.cLocalAmount = RCLina_Maint.cPrice_0 = RCLina_Maint.cPrice_1 = decimal.MinusOne * Convert.ToDecimal(dr["cCost"]);


                            RCLina_Maint.cPropertyOwner = RCLina_Maint.cLocalAmount;
                            RCLina_Maint.cPropertyOwnerPercent = 100;
                            RCLina_Maint.bPaid = Convert.ToBoolean(dr["bPaid"]);
                            RCLina_Maint.cPaid = Convert.ToDecimal(dr["cPaid"]);

                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                // Any exception in any section ends Fill with false, and sections not yet reached
                // add nothing.
                ret = false;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }

            return ret;
        }

        /// <summary>
        /// Builds a new one-table DataSet from _lstLines on each call and returns null if any line
        /// cannot be converted. If Fill has not run, the table comes back with no rows.
        /// </summary>
        public DataSet ds()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("StatTable");

            ds.Tables.Add(dt);

            try
            {
                // Columns are created first. The amount columns are decimal, although most values
                // are supplied below as formatted text.
                ds.Tables[0].Columns.Add("iLineType", typeof(Int16));
                ds.Tables[0].Columns.Add("iItemId", typeof(Int16));
                ds.Tables[0].Columns.Add("iRoomsGroup", typeof(Int16));
                ds.Tables[0].Columns.Add("iStatus", typeof(Int16));
                ds.Tables[0].Columns.Add("iOrderId", typeof(Int32));
                ds.Tables[0].Columns.Add("iSubItemId", typeof(Int32));
                ds.Tables[0].Columns.Add("iRoomId", typeof(Int16));
                ds.Tables[0].Columns.Add("iPropOwnerId", typeof(Int32));
                ds.Tables[0].Columns.Add("sPropOwnerName", typeof(String));
                ds.Tables[0].Columns.Add("sDesc", typeof(String));
                ds.Tables[0].Columns.Add("sRoomName", typeof(String));
                ds.Tables[0].Columns.Add("iAgentId", typeof(Int32));
                ds.Tables[0].Columns.Add("iClientId", typeof(Int32));
                ds.Tables[0].Columns.Add("sAgentName", typeof(String));
                ds.Tables[0].Columns.Add("sClientName", typeof(String));
                ds.Tables[0].Columns.Add("bMonthly", typeof(Boolean));
                ds.Tables[0].Columns.Add("iMonthIndex", typeof(Int32));
                ds.Tables[0].Columns.Add("bThisMonth", typeof(Int16));
                ds.Tables[0].Columns.Add("iReservationLineId", typeof(Int32));
                ds.Tables[0].Columns.Add("iAddsLineId", typeof(Int32));
                ds.Tables[0].Columns.Add("dtStart", typeof(DateTime));
                ds.Tables[0].Columns.Add("idtStart1", typeof(Int32));
                ds.Tables[0].Columns.Add("dtEnd", typeof(DateTime));
                ds.Tables[0].Columns.Add("dtValue", typeof(DateTime));
                ds.Tables[0].Columns.Add("iNights", typeof(Int16));

                ds.Tables[0].Columns.Add("dtStart_ForRpt", typeof(DateTime));
                ds.Tables[0].Columns.Add("dtEnd_ForRpt", typeof(DateTime));

                ds.Tables[0].Columns.Add("bPaid", typeof(Int16));

                ds.Tables[0].Columns.Add("cPaid", typeof(decimal));


                ds.Tables[0].Columns.Add("iCurrency", typeof(Int16));
                ds.Tables[0].Columns.Add("iCountryCurrency", typeof(Int16));
                ds.Tables[0].Columns.Add("cPrice_0", typeof(decimal));
                ds.Tables[0].Columns.Add("cPrice_1", typeof(decimal));
                ds.Tables[0].Columns.Add("cAgent_0", typeof(decimal));
                ds.Tables[0].Columns.Add("cAgent_1", typeof(decimal));
                ds.Tables[0].Columns.Add("cPrice_1_Minus_cAgent", typeof(decimal));
                ds.Tables[0].Columns.Add("cLocalAmount", typeof(decimal));
                ds.Tables[0].Columns.Add("cAvgPricePerNight_0", typeof(decimal));
                ds.Tables[0].Columns.Add("cAvgPricePerNight_1", typeof(decimal));
                ds.Tables[0].Columns.Add("cPaid_ByClient", typeof(decimal));
                ds.Tables[0].Columns.Add("bPaidByClient", typeof(Boolean));
                ds.Tables[0].Columns.Add("bForcePaidByClient", typeof(Boolean));
                ds.Tables[0].Columns.Add("cLineTarrif", typeof(decimal));
                ds.Tables[0].Columns.Add("cPropertyOwnerPercent", typeof(decimal));
                ds.Tables[0].Columns.Add("bLineTarrifPercent", typeof(Int16));
                ds.Tables[0].Columns.Add("cManagementFee", typeof(decimal));
                ds.Tables[0].Columns.Add("cAveragePricePerNight_0", typeof(String));
                ds.Tables[0].Columns.Add("cAveragePricePerNight_1", typeof(String));
                ds.Tables[0].Columns.Add("cPropertyOwner_0", typeof(decimal));
                ds.Tables[0].Columns.Add("cPropertyOwner_1", typeof(decimal));
                ds.Tables[0].Columns.Add("sPropertyOwnerRemark", typeof(String));
                ds.Tables[0].Columns.Add("iPropertyOwnerRemarkLength", typeof(Int32));

                ds.Tables[0].Columns.Add("cPaid", typeof(decimal));
            }
            catch
            {

            }

            try
            {
                // Kept open because each row looks up a client name.
                _mdb.bKeepConnOpen = true;
                foreach (CRptPropOwner_Line_2 RLine in _lstLines)
                {
                    DataRow Newdr;
                    try
                    {

                        Newdr = ds.Tables[0].NewRow();

                        Newdr["iLineType"] = (int)RLine.eRptPropOwnerLineType;
                        Newdr["iItemId"] = RLine.iItemId;
                        Newdr["iStatus"] = RLine.iStatus;
                        Newdr["iSubItemId"] = RLine.iSubItemId;
                        Newdr["iOrderId"] = RLine.iOrderId;
                        Newdr["iRoomId"] = RLine.iRoomId;
                        Newdr["iPropOwnerId"] = RLine.iPropOwnerId;
                        Newdr["iRoomsGroup"] = RLine.iRoomsGroup;
                        Newdr["sPropOwnerName"] = RLine.sPropOwnerName;
                        String sDesc = "";
                        Newdr["sDesc"] = sDesc;
                        Newdr["sRoomName"] = RLine.sRoomName;
                        Newdr["iAgentId"] = RLine.iAgentId;
                        Newdr["iClientId"] = RLine.iClientId;
                        // Queried per line with no caching, so the report makes one name lookup
                        // per line.
                        Newdr["sClientName"] = _mdb.sClientName(RLine.iItemId, RLine.iClientId);
                        Newdr["bMonthly"] = RLine.bMonthly;
                        Newdr["iMonthIndex"] = RLine.iMonthIndex;
                        // 1 marks lines whose month index is 0.
                        Newdr["bThisMonth"] = (RLine.iMonthIndex == 0) ? 1 : 0;
                        Newdr["iReservationLineId"] = RLine.iReservationLineId;
                        Newdr["iAddsLineId"] = RLine.iAddsLineId;
                        Newdr["dtStart"] = RLine.dtStart;
                        // Whole days since 2001-01-01, giving an integer date key: a start ten
                        // days after that date gives 10.
                        Newdr["idtStart1"] = (RLine.dtStart - Convert.ToDateTime("2001-01-01")).Days;
                        Newdr["dtEnd"] = RLine.dtEnd;

                        Newdr["dtStart_ForRpt"] = RLine.dtStart_ForRpt;
                        Newdr["dtEnd_ForRpt"] = RLine.dtEnd_ForRpt;


                        // The line's start date also serves as its value date.
                        Newdr["dtValue"] = RLine.dtStart;
                        try
                        {
                            // Nights in the reported span. Extras, expenses and maintenance have
                            // equal start and end, so they get 0 here.
                            Newdr["iNights"] = (RLine.dtEnd_ForRpt - RLine.dtStart_ForRpt).Days;
                        }
                        catch
                        {
                            Newdr["iNights"] = 0;
                        }

                        Newdr["sPropertyOwnerRemark"] = RLine.sRemark;
                        // The length is passed as text, and the Int32 column converts it.
                        Newdr["iPropertyOwnerRemarkLength"] = RLine.sRemark.Length.ToString();

                        Newdr["bPaid"] = (RLine.bPaid ? 1 : 0);

                        Newdr["iCurrency"] = RLine.iCurrency;
                        Newdr["iCountryCurrency"] = _Token.iCountryCurrency;
                        // Amounts are formatted with N0, which rounds them to whole units, before
                        // the decimal columns take them.
                        Newdr["cPrice_0"] = RLine.cPrice_0.ToString("N0");
                        Newdr["cPrice_1"] = RLine.cPrice_1.ToString("N0");
                        Newdr["cAgent_0"] = RLine.cAgent_0.ToString("N0");
                        Newdr["cAgent_1"] = RLine.cAgent_1.ToString("N0");
                        // The line-currency price net of commission.
                        Newdr["cPrice_1_Minus_cAgent"] = (RLine.cPrice_1 - RLine.cAgent_1).ToString("N0");

                        Newdr["cLocalAmount"] = RLine.cLocalAmount.ToString("N0");

                        // The night count is at least one, so a single-day line averages over one
                        // night and nothing divides by zero: a local amount of 3210 over 3 nights
                        // gives 1070.
                        Int32 Nights = 1;
                        Nights = (RLine.dtEnd_ForRpt - RLine.dtStart_ForRpt).Days;
                        if (Nights < 1)
                        {
                            Nights = 1;
                        }

                        Newdr["cAvgPricePerNight_0"] = (RLine.cLocalAmount / Nights).ToString("N0");
                        Newdr["cAvgPricePerNight_1"] = ((RLine.cPrice_1 - RLine.cAgent_1) / Nights).ToString("N0");

                        Newdr["cPaid_ByClient"] = RLine.cPaid_ByClient.ToString("N0");
                        Newdr["bPaidByClient"] = RLine.bPaidByClient;

                        Newdr["cPropertyOwnerPercent"] = RLine.cPropertyOwnerPercent.ToString("N0");
                        Newdr["cLineTarrif"] = RLine.cLineTarrif.ToString("N0");
                        Newdr["cManagementFee"] = RLine.cManagementFee.ToString("N0");
                        Newdr["bLineTarrifPercent"] = (RLine.bLineTarrifPercent ? 1 : 0);



                        Newdr["cPropertyOwner_0"] = RLine.cPropertyOwner.ToString("N0");
                        Newdr["cPropertyOwner_1"] = RLine.cPropertyOwner_1.ToString("N0");
                        // cPaid goes in unformatted, unlike the other amounts.
                        Newdr["cPaid"] = RLine.cPaid;

                        // The description is written last, replacing the empty value set earlier
                        // in the row.
                        Newdr["sDesc"] = RLine.sDesc;


                        ds.Tables[0].Rows.Add(Newdr);
                    }
                    catch (Exception ex)
                    {
                        // a line that can't be shown fails the report, with the reason
                        CLogger.LogErr("CRptPropOwner_2.ds", ex);
                        // The caller gets null instead of a partial table.
                        ds = null;
                        break;
                    }
                }
            }

            catch
            {
            }
            finally
            {
                // Lowered again whether the rows succeeded or not.
                _mdb.bKeepConnOpen = false;
            }

            return ds;
        }

        /// <summary>
        /// Loads every room of the token's item with its owner, owner percent, management fee,
        /// group and names, keyed "item~room" to match the lookups in Fill.
        /// </summary>
        private void Fill_lstRoomInfo()
        {
            // The field is set before the query runs, and callers load the map only when the field
            // is null. If reading fails part-way, the partial map stays and is not reloaded.
            _lstRoomInfo = new Dictionary<string, ST_RoomInfo>();

            String SQL;
            SQL = _mdb.SQLQuery("Misc");

            string[] arSQLs = SQL.Split(Convert.ToChar("~"));
            // Segment 30 of the Misc query set, filled in with the token's item.
            SQL = arSQLs[30];
            SQL = SQL.Replace("@iItemId", _Token.iItemId.ToString());
            DataSet ds = _mdb.ds(SQL);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {

                ST_RoomInfo ri;
                DataRow dr = ds.Tables[0].Rows[i];
                ri = new ST_RoomInfo();
                ri.iItemId = Convert.ToInt16(dr["iItemId"]);
                ri.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                ri.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                ri.cPropertyOwnerPercent = Convert.ToDecimal(dr["cPropertyOwnerPercent"]);
                ri.cManagementFee = Convert.ToDecimal(dr["cManagementFee"]);

                ri.iPropertyOwnerId = Convert.ToInt32(dr["iPropertyOwnerId"]);
                ri.iRoomGroup = Convert.ToInt16(dr["iRoomGroup"]);
                ri.sRoomName = dr["sRoomName"].ToString();
                ri.sSIName = dr["sSubItemName"].ToString();



                // Dictionary.Add throws on a repeated item~room pair, and the exception passes up
                // into Fill's catch.
                _lstRoomInfo.Add(ri.iItemId.ToString() + "~" + ri.iRoomId.ToString(), ri);
            }

        }
    }
}
