/*
 * Builds a check-in/out report as an XML string, keeps order summary columns up to date, and
 * defines the line and header classes that total attendant and guide activity counts and minutes.
 * The report method loads room lines from one part of a '~'-separated query text and adds extra
 * prices from another part, matched by reservation line id. It then writes one RoomLine element
 * per row with balance, paid amount, currency symbols, a date band flag and a single-room flag.
 * The order updater recomputes start, nights and rooms for orders changed since a stored
 * timestamp, and advances that timestamp only when every update succeeded. The activity header
 * sums its lines and, for shared guide lines, merges overlapping time ranges before counting
 * minutes.
 */
using EZdb;
using System;
using System.Xml;
using System.Data;
using System.Collections;
using EZCommon;
using EZMisc;
using System.Collections.Generic;
using EZResMgr.Forms;


namespace MidaLia
{
    public static partial class CStatRpts
    {
        /// <summary>
        /// Returns the report XML, or an empty string after logging if any step throws. Each query
        /// text is fetched from mdb by name and split on '~', and parts are picked by index, so the
        /// part order in the stored text is a precondition. Paid amounts come from a separate query
        /// per room line, chosen by the bRecieptsOnly parameter of the item's invoice item.
        /// </summary>
        public static string XmlRptCheckInOutTraffic(
            CInfoToken _Token,
            bool bHeadOffice,
            CMdb mdb,
            short iItemId, short iItemBranchId, string sRptName,
            DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang)
        {
            // oRoomPriceAndPaid and oiReservationsLineId are parallel lists: both get one entry
            // per row of the first query in the same order, so an index found in the id list
            // addresses the matching price object.
            ArrayList oRoomPriceAndPaid = new ArrayList();
            ArrayList oiReservationsLineId = new ArrayList();

            string sql = null;
            string[] x;
            string sCalcPaid = null;
            short iCurrency = 0;
            decimal cPrice = 0;
            decimal cDownPayment = 0;
            decimal cPaid = 0;
            bool bRecieptsOnly = false;
            // Finds the current culture's decimal separator: 7/2 is 3.5, formatted "N2" as "3.50"
            // or "3,50", and the character at index 1 is the separator.
            string sDecSep = System.Convert.ToDecimal(7 / System.Convert.ToDecimal(2)).ToString("N2").Substring(1, 1);
            try
            {
                // Keeps the connection open across the many queries below; the finally block turns
                // this off on every exit path.
                mdb.bKeepConnOpen = true;

                // Compares with bool.TrueString, so only the exact text "True" selects the
                // receipts-only mode.
                bRecieptsOnly = mdb.GetParam(_Token.GetItem(iItemId).iInvoiceItemId, "bRecieptsOnly") == bool.TrueString;

                sql = mdb.SQLQuery(bRecieptsOnly ? "ResLines_Paid" : "RptOrderInvoices");
                x = sql.Split('~');
                // The chosen part is a SQL template whose @iItemId and @iOrderId are filled per
                // room line further down; receipts mode uses part 11 of ResLines_Paid, otherwise
                // part 1 of RptOrderInvoices.
                sCalcPaid = bRecieptsOnly ? x[11] : x[1];

                // read line prices
                sql = mdb.SQLQuery("CheckOutList");
                // Placeholders are replaced as text in the whole query before it is split, so
                // every part gets the same values; dates are written as yyyy-MM-dd.
                sql = sql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sql = sql.Replace("@iItemId", iItemId.ToString());
                sql = sql.Replace("@iItemBranchId", iItemBranchId.ToString());
                sql = sql.Replace("@dtStart", a_dtStart.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@dtEnd", a_dtEnd.ToString("yyyy-MM-dd"));

                x = sql.Split('~');
                // Part 4 returns the room lines; its column order also decides the order of the
                // XML elements written later.
                sql = x[4];
                DataSet d0 = mdb.ds(sql);

                CRoomPriceAndPaid o;
                for (int i = 0; i < d0.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = d0.Tables[0].Rows[i];

                    o = new CRoomPriceAndPaid();
                    o.iItemId = System.Convert.ToInt16(dr["iItemId"]);
                    o.iOrderId = System.Convert.ToInt32(dr["iOrderId"]);
                    o.iReservationsLineId = System.Convert.ToInt32(dr["iReservationsLineId"]);
                    o.iCurrency = System.Convert.ToInt16(dr["iCurrency"]);
                    // Replacing "." with the local separator lets Convert.ToDecimal parse under
                    // the current culture, e.g. "120.50" becomes "120,50" where the separator is a
                    // comma.
                    o.cPrice = System.Convert.ToDecimal(dr["cPrice"].ToString().Replace(".", sDecSep));

                    oRoomPriceAndPaid.Add(o);
                    oiReservationsLineId.Add(o.iReservationsLineId);
                }

                // Part 5 returns extra price rows that are added to the matching room line's
                // price.
                sql = x[5];
                DataSet d1 = mdb.ds(sql);
                for (int i = 0; i < d1.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = d1.Tables[0].Rows[i];
                    int iReservationsLineId = System.Convert.ToInt32(dr["iReservationsLineId"]);
                    // IndexOf finds the first entry, so if a reservation line id repeats in the
                    // first query only its first object gets the extra price; ids absent from the
                    // first query are ignored.
                    int ix = oiReservationsLineId.IndexOf(iReservationsLineId);
                    if (ix > -1)
                    {
                        ((CRoomPriceAndPaid)oRoomPriceAndPaid[ix]).cPrice += System.Convert.ToDecimal(dr["cPrice"].ToString().Replace(".", sDecSep));
                    }
                }

                // build xml
                XmlDocument x0 = new XmlDocument();
                XmlNode n0 = x0.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement e, e1;
                XmlText t;

                XmlElement XmlRoot = x0.CreateElement("NewDataSet");
                // With no root yet the reference node is null, so the declaration is appended
                // first and the root element after it.
                x0.InsertBefore(n0, x0.DocumentElement);
                x0.AppendChild(XmlRoot);

                DataSet d = d0;
                int ix0 = -1;

                // Sentinel date that differs from real dates, so the first row always flips isEven
                // to true.
                DateTime dt0 = System.Convert.ToDateTime("2001-01-01");
                bool isEven = false;

                for (int i = 0; i < d0.Tables[0].Rows.Count; i++)
                {
                    o = null;
                    e = x0.CreateElement("RoomLine");
                    XmlRoot.AppendChild(e);
                    DataRow dr = d0.Tables[0].Rows[i];

                    decimal cBalance;
                    short iPayCurrency, iMinCurrency, iMaxCurrency;
                    // Two if-chains run per column: the first only captures the raw cPrice and
                    // cDownPayment, the second puts the text for the element named after the
                    // column into sql.
                    for (int j = 0; j < d0.Tables[0].Columns.Count; j++)
                    {

                        if (d0.Tables[0].Columns[j].ColumnName == "dtDate")
                        {
                            if (dt0 != System.Convert.ToDateTime(d0.Tables[0].Rows[i][j]))
                            {
                                // isEven flips each time dtDate changes from the previous row,
                                // giving alternating bands of same-date rows: dates 5, 5, 6 give
                                // true, true, false.
                                isEven = !isEven;
                                dt0 = System.Convert.ToDateTime(d0.Tables[0].Rows[i][j]);
                            }
                        }
                        else if (d0.Tables[0].Columns[j].ColumnName == "cPrice")
                        {
                            cPrice = System.Convert.ToDecimal(d0.Tables[0].Rows[i][j]);
                        }
                        else if (d0.Tables[0].Columns[j].ColumnName == "cDownPayment")
                        {
                            cDownPayment = System.Convert.ToDecimal(d0.Tables[0].Rows[i][j]);
                        }
                        // ix0 must be set by the iReservationsLineId column before the cPrice
                        // column is reached in the same row, so the query has to list that column
                        // first; a -1 there makes the indexer throw and the report comes back
                        // empty.
                        if (d0.Tables[0].Columns[j].ColumnName == "iReservationsLineId")
                        {
                            int iReservationsLineId = System.Convert.ToInt32(d0.Tables[0].Rows[i][j].ToString());
                            ix0 = oiReservationsLineId.IndexOf(iReservationsLineId);
                            sql = iReservationsLineId.ToString();
                        }
                        else if (d0.Tables[0].Columns[j].ColumnName == "cPrice")
                        {

                            // o becomes non-null only when the row has a cPrice column, which
                            // gates the paid lookup and the single-room flag below.
                            o = (CRoomPriceAndPaid)oRoomPriceAndPaid[ix0];
                            // Writes the price summed from both queries, not the raw column value,
                            // with no decimals.
                            sql = o.cPrice.ToString("N0");
                        }
                        else if (d0.Tables[0].Columns[j].ColumnName == "iCurrency")
                        {
                            // iCurrency keeps the last value read and is used for sCurrency after
                            // the column loop.
                            iCurrency = System.Convert.ToInt16(d0.Tables[0].Rows[i][j].ToString());
                            sql = iCurrency.ToString();
                        }
                        else
                        {
                            // DateTime columns are written as short dates in the current culture;
                            // a null value becomes an empty string that fails to parse, leaving
                            // the element empty.
                            if (d0.Tables[0].Columns[j].DataType == typeof(DateTime))
                            {
                                try
                                {
                                    sql = System.Convert.ToDateTime(d0.Tables[0].Rows[i][j].ToString()).ToShortDateString();
                                }
                                catch
                                {
                                    sql = "";
                                }
                            }
                            else
                            {
                                sql = d0.Tables[0].Rows[i][j].ToString();
                            }
                        }
                        // A cell whose text is exactly "SKIP" gets no element for that column.
                        if (sql != "SKIP")
                        {
                            e1 = x0.CreateElement(d0.Tables[0].Columns[j].ColumnName);
                            t = x0.CreateTextNode(sql);
                            e1.AppendChild(t);
                            e.AppendChild(e1);
                        }
                    }

                    // Per-row totals are reset here, but cPrice, cDownPayment and iCurrency are
                    // not, so a row without those columns reuses the previous row's values.
                    cPaid = 0;
                    cBalance = 0;
                    iPayCurrency = 0;
                    iMinCurrency = 0;
                    iMaxCurrency = 0;

                    if (o != null)
                    {
                        // Fills the paid template chosen at the start with this line's item and
                        // order ids.
                        sql = sCalcPaid.Replace("@iItemId", o.iItemId.ToString());
                        sql = sql.Replace("@iOrderId", o.iOrderId.ToString());

                        if (!bRecieptsOnly)
                        {
                            try
                            {
                                // Any failure of the scalar query leaves cPaid at 0.
                                cPaid = System.Convert.ToDecimal(mdb.ExecuteScaler(sql));
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            d = mdb.ds(sql);
                            try
                            {
                                // The min and max currency over the receipts show whether all
                                // payments used one currency; an empty result throws on Rows[0]
                                // and leaves paid and tender currency at 0.
                                iMinCurrency = System.Convert.ToInt16(d.Tables[0].Rows[0]["iMinCurrency"]);
                                iMaxCurrency = System.Convert.ToInt16(d.Tables[0].Rows[0]["iMaxCurrency"]);
                                // One currency: report cAmount_1 in that currency; mixed
                                // currencies: report cAmount in the token's country currency.
                                if (iMinCurrency == iMaxCurrency)
                                {
                                    iPayCurrency = iMinCurrency;
                                    cPaid = System.Convert.ToDecimal(d.Tables[0].Rows[0]["cAmount_1"]);
                                }
                                else
                                {
                                    iPayCurrency = _Token.iCountryCurrency;
                                    cPaid = System.Convert.ToDecimal(d.Tables[0].Rows[0]["cAmount"]);
                                }
                            }
                            catch
                            {
                            }
                        }

                    }

                    if (o != null)
                    {
                        // The summed price replaces the raw price captured from the column.
                        cPrice = o.cPrice;
                    }

                    // Balance is price minus down payment only; cPaid is written separately and
                    // does not enter it. Example: price 1000 and down payment 300 give 700.
                    cBalance = cPrice - cDownPayment;

                    // balance
                    e1 = x0.CreateElement("cBalance");
                    t = x0.CreateTextNode(cBalance.ToString("N0"));
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    // paid
                    e1 = x0.CreateElement("cPaid");
                    // cPaid goes out twice: as plain ToString here, and with no decimals as
                    // fcPaid.
                    t = x0.CreateTextNode(cPaid.ToString());
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    e1 = x0.CreateElement("fcPaid");
                    t = x0.CreateTextNode(cPaid.ToString("N0"));
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    // currency
                    e1 = x0.CreateElement("sCurrency");
                    t = x0.CreateTextNode(_Token.GetCurrencySymbol(iCurrency));
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    // tender currency
                    e1 = x0.CreateElement("sTenderCurrency");
                    // iPayCurrency stays 0 outside receipts mode, so the tender symbol is whatever
                    // GetCurrencySymbol returns for 0.
                    t = x0.CreateTextNode(_Token.GetCurrencySymbol(iPayCurrency));
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    // is even
                    e1 = x0.CreateElement("bIsEven");
                    t = x0.CreateTextNode(isEven ? "1" : "0");
                    e1.AppendChild(t);
                    e.AppendChild(e1);

                    // is_only_room_in_order
                    if (o != null)
                    {
                        // Counts active room lines (iLineType 0, iLineStatus 1) of the same order;
                        // exactly one sets the flag. The element is written only for rows that
                        // have o.
                        sql = string.Format("select count(iItemId) from Reservations where iItemId={0} and iOrderId={1} and iLineType = 0 and iLineStatus=1",
                            o.iItemId,
                            o.iOrderId);
                        bool bSingleRoomInOrder = mdb.ExecuteIntScalar(sql) == 1;

                        e1 = x0.CreateElement("bSingleRoomInOrder");
                        t = x0.CreateTextNode(bSingleRoomInOrder ? "1" : "0");
                        e1.AppendChild(t);
                        e.AppendChild(e1);
                    }

                }

                // OuterXml includes the XML declaration ahead of the NewDataSet root.
                return x0.OuterXml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("XmlRptCheckInOutTraffic", ex);
            }
            finally
            {
                mdb.bKeepConnOpen = false;
            }
            return "";
        }

        /// <summary>
        /// Values run from 1: PerRoom is 1, PerOrder 2, and so on up to WeekDay 7.
        /// </summary>
        public enum eGroupBy_t { PerRoom = 1, PerOrder, SubItem, eBySubItemId, Week, Month, WeekDay };

        /// <summary>
        /// Recomputes dtStart, iNights and iRooms on order header rows (iLineType 0) from their
        /// active reservation lines, handling only orders whose header or lines changed since the
        /// dtOrdersCalcColumns parameter. Errors are swallowed, and the stored timestamp moves
        /// forward only after a run in which every update succeeded.
        /// </summary>
        public static void UpdOrdes_CalcColumns(
CInfoToken _Token,
bool bHeadOffice,
CMdb mdb,
            short iItemId)
        {
            // If the parameter is missing or unparsable, this early default makes the query cover
            // every order.
            DateTime dt = System.Convert.ToDateTime("2001-01-01");
            try
            {
                dt = System.Convert.ToDateTime(mdb.GetdtParam("dtOrdersCalcColumns"));
            }
            catch
            {
            }

            try
            {

                mdb.bKeepConnOpen = true;
                // Groups active lines per order into room count, earliest start and latest end;
                // the cut-off is formatted only to the minute.
                string sql = string.Format("select O.iItemId, O.iOrderId, count(R.iLineId) as iRooms, min(R.dtStart) as dtStart, max(R.dtEnd) as dtEnd from Orders as O inner join Reservations as R on O.iItemId = R.iItemId and O.iOrderId = R.iOrderId and O.iLineType = R.iLineType where O.iLineType = 0 and R.iLineStatus = 1 and (O.dtUpdate >= '{0}' or R.dtUpdate >= '{0}') group by O.iItemId, o.iOrderId", dt.ToString("yyyy-MM-dd HH:mm"));
                DataSet ds = mdb.ds(sql);
                short iItem;
                short nRooms;
                short nNights;
                int iOrderId;
                DateTime start, end;
                bool bOk = true;
                // The loop stops at the first failed update; the timestamp is then left as it was,
                // so the next run retries.
                for (int i = 0; bOk && i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    iItem = System.Convert.ToInt16(dr["iItemId"]);
                    iOrderId = System.Convert.ToInt32(dr["iOrderId"]);
                    start = System.Convert.ToDateTime(dr["dtStart"]);
                    end = System.Convert.ToDateTime(dr["dtEnd"]);
                    if (end >= start)
                    {
                        // Nights are the day difference plus one: a start on the 10th and an end
                        // on the 12th give 3. An end before the start gives 1, and values beyond
                        // the short range throw and end the run through the catch.
                        nNights = System.Convert.ToInt16((end - start).Days + 1);
                    }
                    else
                    {
                        nNights = 1;
                    }
                    nRooms = System.Convert.ToInt16(dr["iRooms"]);
                    sql = string.Format("update Orders set dtStart = '{2}', iNights = {3}, iRooms = {4} where iItemId = {0} and iOrderId = {1} and iLineType = 0", iItem, iOrderId, start.ToString("yyyy-MM-dd"), nNights, nRooms);
                    bOk = mdb.ExecuteSQL(sql);
                }
                if (bOk)
                {
                    // Stored one minute before now, so rows changed while this run was working
                    // still fall inside the next run's cut-off.
                    mdb.SetParam("dtOrdersCalcColumns", DateTime.Now.AddMinutes(-1));
                }

            }
            catch
            {

            }
            finally
            {
                mdb.bKeepConnOpen = false;
            }
        }

        #region "Activities Attendant-Activities Summary"
        /// <summary>
        /// Activities Attendant-Activities Summary
        /// </summary>
        public abstract class BST_RptActivities_AttendantSummary_Line
        {
            public short iItemId;                       //the attendant/guide (store)
            public System.Int32 iDuration;              //the activity's duration
            public System.Int32 iExtraId;               //activity id
            public System.String sExtraDesc;            //the activity name

            public abstract System.Int32 iQty { get; }
            /// <summary>
            /// Key joins attendant, duration and activity id with '~', e.g. "3~60~12".
            /// </summary>
            public string sKey { get { return $"{iItemId}~{iDuration}~{iExtraId}"; } }
            /// <summary>
            /// Backing fields for the quantity properties; each subclass decides whether its
            /// getters read them.
            /// </summary>
            protected System.Int32 _iQty_Weekend = 0;
            protected System.Int32 _iQty_Midweek = 0;
            public abstract System.Int32 iQty_Midweek { set; get; }
            public abstract System.Int32 iQty_Weekend { set; get; }

            /// <summary>The days of the week we consider "Weekend", piece out of a sum (0+2+4+8+16+32+64) -> See CWeekDay class</summary>
            protected Int32 iWeekendDays;
        }

        /// <summary>Single person activity types (not shared among multiple people). For activitat Types with "shactuse = 0".</summary>
        public class ST_RptActivities_AttendantSummary_Line : BST_RptActivities_AttendantSummary_Line
        {
            public System.DateTime dtStart;
            public System.DateTime dtEnd;

            public ST_RptActivities_AttendantSummary_Line(System.Int32 a_iWeekendDays)
            {
                // Stores the weekend mask in the base field; this subclass's quantities are set by
                // the caller, so the mask is not read here.
                iWeekendDays = a_iWeekendDays;
            }

            /// <summary>
            /// Total is the two stored quantities added, e.g. 4 midweek and 2 weekend give 6.
            /// </summary>
            public override System.Int32 iQty { get { return iQty_Midweek + iQty_Weekend; } }

            /// <summary>Retruned from SQL query, not calculated.</summary>
            public override System.Int32 iQty_Midweek { get => _iQty_Midweek; set => _iQty_Midweek = value; }
            /// <summary>Retruned from SQL query, not calculated.</summary>
            public override System.Int32 iQty_Weekend { get => _iQty_Weekend; set => _iQty_Weekend = value; }
        }

        /// <summary>
        /// Time span with mutable ends, so overlapping ranges can be merged in place by widening
        /// these fields.
        /// </summary>
        public class CRange
        {
            public System.DateTime dtStart;
            public System.DateTime dtEnd;

            public CRange() { }
            public CRange(DateTime dtS, DateTime dtE)
            {
                dtStart = dtS;
                dtEnd = dtE;
            }

            public System.Boolean IsOverLap(DateTime dtS, DateTime dtE)
            {
                // Overlap is decided by CDT.IsTimeOverlap, with this range passed first.
                return CDT.IsTimeOverlap(dtStart, dtEnd, dtS, dtE);
            }
        }

        /// <summary>A shared activity (multiple guides per 1 activity). For activitat Types with "shactuse = 1".</summary>
        public class ST_RptActivities_GuideSummary_Line : BST_RptActivities_AttendantSummary_Line
        {
            /// <summary>
            /// Distinct occurrences of the shared activity; each entry counts as one run.
            /// </summary>
            public List<CRange> lstRanges = new List<CRange>();

            public ST_RptActivities_GuideSummary_Line(System.Int32 a_iWeekendDays)
            {
                iWeekendDays = a_iWeekendDays;
            }

            /// <summary>
            /// Widens every stored range that overlaps the new one to cover it, and appends the new
            /// range only when none overlaps. Stored ranges are not merged with each other, so a
            /// span bridging two ranges widens both and the count stays two.
            /// </summary>
            public void AddRange(DateTime dtS, DateTime dtE)
            {
                bool b = false;
                foreach (var item in this.lstRanges)
                {
                    if (item.IsOverLap(dtS, dtE))
                    {
                        b = true;
                        if (dtS < item.dtStart) item.dtStart = dtS;
                        if (dtE > item.dtEnd) item.dtEnd = dtE;
                    }
                }
                if (!b) lstRanges.Add(new CRange(dtS, dtE));
            }

            /// <summary>This is calculated.</summary>
            public override System.Int32 iQty => lstRanges.Count;
            /// <summary>This is calculated.</summary>
            public override Int32 iQty_Midweek
            {
                // Counts ranges whose start falls on a day outside the weekend mask. A day's bit
                // is 2 raised to its DayOfWeek, so Sunday is 1 and Saturday 64; a mask of 96 marks
                // Friday (32) and Saturday (64) as weekend.
                get
                {
                    int n = 0;
                    foreach (var item in this.lstRanges)
                    {
                        //0+2+4+8+16+32+64=126
                        System.Boolean bWeekend = (Convert.ToInt32(Math.Pow(2, Convert.ToInt32(item.dtStart.DayOfWeek))) & iWeekendDays) > 0;
                        if (!bWeekend) n++;
                    }
                    return n;
                }
                // The setter stores into the base field, but the getter recomputes from the ranges
                // and does not read it.
                set => _iQty_Midweek = value;
            }
            /// <summary>This is calculated.</summary>
            public override Int32 iQty_Weekend
            {
                // Same test as the midweek count with the result inverted, so midweek plus weekend
                // always equals the number of ranges.
                get
                {
                    int n = 0;
                    foreach (var item in this.lstRanges)
                    {
                        //0+2+4+8+16+32+64=126
                        System.Boolean bWeekend = (Convert.ToInt32(Math.Pow(2, Convert.ToInt32(item.dtStart.DayOfWeek))) & iWeekendDays) > 0;
                        if (bWeekend) n++;
                    }
                    return n;
                }
                set => _iQty_Weekend = value;
            }
        }

        /// <summary>Aggregated shared & non-shared activities. Performs aggregation of times.</summary>
        public class ST_RptActivities_AttendantSummary_Header
        {
            /// <summary>The Attendant/Guide (store).</summary>
            public short iItemId;
            /// <summary>The Attendant/Guide (worker).</summary>
            public System.Int32 iWorkerId;
            /// <summary>null or D_ACTIVITY - Guide(Shared) or Attendant(Non Shared).</summary>
            public eWorkerType_t eWorkerType;
            /// <summary>Free text name of attendant.</summary>
            public System.String sAttendantName;

            /// <summary>Chunk from an SQL query. Single duration activities.</summary>
            public Dictionary<string, BST_RptActivities_AttendantSummary_Line> lines = new Dictionary<string, BST_RptActivities_AttendantSummary_Line>();

            /// <summary>The days of the week we consider "Weekend", piece out of a sum (0+2+4+8+16+32+64) -> See CWeekDay class</summary>
            private int iWeekendDays;
            /// <summary>
            /// Stores the weekend mask used when merged time spans are split into weekend and
            /// midweek minutes.
            /// </summary>
            public ST_RptActivities_AttendantSummary_Header(int a_iWeekendDays)
            {
                this.iWeekendDays = a_iWeekendDays;
            }

            /// <summary>
            /// Key joins store and worker ids, e.g. "3~17".
            /// </summary>
            public string sKey => $"{iItemId}~{iWorkerId}";

            /// <summary>The sum of lines' iQty.</summary>
            public int iQty
            {
                // Sums over all lines whatever their type; shared lines contribute their range
                // count.
                get
                {
                    int n = 0;
                    foreach (var v in lines.Values) n += v.iQty;
                    return n;
                }
            }

            /// <summary>The sum of lines' iQty where bWeekend is true.</summary>
            public int iQty_Weekend
            {
                get
                {
                    int n = 0;
                    foreach (var v in lines.Values) n += v.iQty_Weekend ;
                    return n;
                }
            }

            /// <summary>The sum of lines' iQty where bWeekend is false.</summary>
            public int iQty_Midweek
            {
                get
                {
                    int n = 0;
                    foreach (var v in lines.Values) n += v.iQty_Midweek;
                    return n;
                }
            }


            /// <summary>The sum of lines' iQty*iMinutes where bWeekend is true/false due to option.</summary>
            public int iTotalMinutes_Weekend
            {
                get
                {
                    int n = 0;
                    // For ACTIVITY headers each line is cast to the non-shared type, so every line
                    // there must be one; minutes are quantity times the line's duration, e.g. 3
                    // weekend runs of 60 give 180. Other worker types go through the range merge
                    // in mode 2.
                    if (eWorkerType == eWorkerType_t.ACTIVITY)
                    {
                        foreach (var v in lines.Values)
                        {
                            n += ((ST_RptActivities_AttendantSummary_Line)v).iQty_Weekend * v.iDuration;
                        }
                    }
                    else
                    {
                        n = _iTotalMinutes(2);
                    }
                    return n;
                }
            }

            /// <summary>The sum of lines' iQty*iMinutes where bWeekend is true/false due to option.</summary>
            public int iTotalMinutes_Midweek
            {
                get
                {
                    int n = 0;
                    // Same as the weekend total but reads iQty_Midweek through the base type
                    // without a cast; other worker types use merge mode 3.
                    if (eWorkerType == eWorkerType_t.ACTIVITY)
                    {
                        foreach (var v in lines.Values)
                        {
                            n += v.iQty_Midweek * v.iDuration;
                        }
                    }
                    else
                    {
                        n = _iTotalMinutes(3);
                    }
                    return n;
                }
            }

            /// <summary>Performs aggregation of times weekend midweek all concurrency.</summary>
            private int _iTotalMinutes(Int32 iAll_2Weekend_3Midweek)
            {
                // Merges the ranges of every line into combined spans so time shared by different
                // activities counts once, then adds the minutes of the spans that match the mode:
                // 1 all, 2 weekend, 3 midweek. Every line must be a shared guide line because of
                // the cast.
                int n = 0;
                // Keys are insertion indexes 0, 1, 2 and so on; only the pairs' a and b change
                // later, so the dictionary's entries are not added or removed while it is being
                // enumerated.
                Dictionary<System.Int32, Tuple<DateTime, DateTime>> lst = new Dictionary<System.Int32, Tuple<DateTime, DateTime>>();
                foreach (var v2 in lines.Values)
                {
                    foreach (var v in ((ST_RptActivities_GuideSummary_Line)v2).lstRanges)
                    {
                        DateTime dtS = v.dtStart;
                        DateTime dtE = v.dtEnd;

                        System.Boolean bOverlap = false;
                        // A new range widens every span it overlaps; spans are not joined with
                        // each other.
                        foreach (var item in lst)
                        {
                            if (CDT.IsTimeOverlap(dtS, dtE, item.Value.a, item.Value.b))
                            {
                                bOverlap = true;
                                item.Value.a = CDT.Min(dtS, item.Value.a);
                                item.Value.b = CDT.Max(dtE, item.Value.b);
                            }
                        }
                        if (!bOverlap) lst.Add(lst.Count, new Tuple<DateTime, DateTime>(dtS, dtE));
                    }
                }

                foreach (var item in lst)
                {
                    // A span counts as weekend by the day its start falls on, so a span crossing
                    // midnight is classed by its first day.
                    System.Boolean bWeekend = (Convert.ToInt32(Math.Pow(2, Convert.ToInt32(item.Value.a.DayOfWeek))) & iWeekendDays) > 0;
                    System.TimeSpan ts = item.Value.b - item.Value.a;
                    if (iAll_2Weekend_3Midweek == 1
                        || (iAll_2Weekend_3Midweek == 2 && bWeekend)
                        || (iAll_2Weekend_3Midweek == 3 && !bWeekend))
                    {
                        // Minutes are rounded to a whole number. Example: 10:00–11:00 and
                        // 10:30–12:00 merge into 10:00–12:00 and add 120 rather than 150.
                        n += Convert.ToInt32(ts.TotalMinutes);
                    }
                }
                return n;
            }

            /// <summary>
            /// For non-ACTIVITY headers each part runs its own merge, so the ranges are merged
            /// twice per read.
            /// </summary>
            public int iTotalMinutes => iTotalMinutes_Midweek + iTotalMinutes_Weekend;
        }
        #endregion
    }
}
