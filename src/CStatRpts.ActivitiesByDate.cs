/*
 * Builds three report payloads as XML strings from database rows. Each method takes a stored query
 * text from mdb.SQLQuery, keeps one '~'-separated segment, fills its @-named tokens by plain
 * string replacement, runs it through mdb.ds and walks the first table of the result. The first
 * lists activity rows grouped into one Day element per calendar date. The second counts, for each
 * day of a range, rows with and without an order. The third folds rows into per-worker headers,
 * each holding per-extra lines. All three write sRptName, dtNow and iLang to the root before the
 * body and return OuterXml, and they share no state.
 */
using EZCommon;
using EZMisc;
using EZResMgr.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        //
        public static string xmlRptActivitiesByDate(
            bool bHeadOffice, EZdb.CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
        {
            // Builds the activities-by-date report from one query ordered by start time. It writes
            // one Day element per distinct calendar date, with a Table element per row, then two
            // root flags that say whether the attendant-name and treatment-description columns had
            // any content.
            string sql;
            //
            DateTime dtLastOccupancyDate = Convert.ToDateTime("2000-01-01");
            // Per-day row counter. It is reset to 0 when a new Day opens and incremented after
            // each row, which gives the 1-based sRowNum within the day.
            short iLastActivityId = 0;
            // dSubtotalDurationHours, H and M are reset for each row before the duration step, so
            // a row whose status is not positive reports zero rather than the previous row's
            // values.
            double dSubtotalDurationHours = 0;
            int H = 0;
            int M = 0;
            //
            // init obj
            sql = mdb.SQLQuery("ActivityMgr");
            // Keeps only the segment at index 13 of the '~'-separated query text. The tokens below
            // are filled by text substitution, so dates go in as yyyy-MM-dd and the flag as 1 or
            // 0.
            sql = sql.Split(System.Convert.ToChar("~"))[13];
            sql = sql.Replace("@bHeadOffice", ((bHeadOffice) ? "1" : "0"));
            sql = sql.Replace("@iItemId", iItemId.ToString());
            sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
            // The ORDER BY is glued straight onto the segment text, so that text must end in
            // whitespace. Ordering by start time is what makes the day grouping work: rows for one
            // date must be consecutive, or that date would open a second Day element.
            sql += "ORDER BY  ACT.dtStart";
            DataSet ds = mdb.ds(sql);
            //
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // oDate starts as null so the compiler accepts its use inside the loop. The day-change
            // branch assigns it before any Table is appended, as long as the first row's date
            // differs from the seed date.
            XmlElement root, oDate = null, oLine, oEl;
            root = xmlDoc.CreateElement("root");
            // InsertBefore with a null reference node, as DocumentElement is here, adds the
            // declaration to the still-empty document, so root appended next follows it.
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(root);
            //
            oEl = xmlDoc.CreateElement("sRptName");
            XmlText nameText = xmlDoc.CreateTextNode(sRptName);
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("dtNow");
            // dtNow holds time then date from dt.Now(), formatted with the current culture's short
            // patterns.
            nameText = xmlDoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iLang");
            // iLang carries the text of eLang.GetHashCode(), a number rather than the enum's name.
            nameText = xmlDoc.CreateTextNode(eLang.GetHashCode().ToString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iFilter");
            // iFilter, iFilter2 and iFilter3 are fixed at 0 in this report.
            nameText = xmlDoc.CreateTextNode("0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iFilter2");
            nameText = xmlDoc.CreateTextNode("0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iFilter3");
            nameText = xmlDoc.CreateTextNode("0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            // body
            bool bShow_AttendantName_Column = false;
            bool bShow_TreatDesc_Column = false;
            string sAttendantName = "";
            string sTreatDesc = "";
            for (int ln = 0; ln < ds.Tables[0].Rows.Count; ln++)
            {
                System.Data.DataRow row = ds.Tables[0].Rows[ln];
                int iOrder = 0;
                //
                try { iOrder = Convert.ToInt32(row["iOrderId"]); }
                catch { }
                //
                DateTime dtStart2 = Convert.ToDateTime(row["dtStart"]);
                //
                if (dtLastOccupancyDate != Convert.ToDateTime(dtStart2.ToShortDateString()))
                {
                    // Reached when the row's date differs from the previous row's. The date is cut
                    // from dtStart2 by a short-date format and parse round trip, so rows at 9:00
                    // and 17:30 on one date both reduce to midnight and share a Day.
                    dtLastOccupancyDate = Convert.ToDateTime(dtStart2.ToShortDateString());
                    oDate = xmlDoc.CreateElement("Day");
                    root.AppendChild(oDate);
                    oEl = xmlDoc.CreateElement("dtDate");
                    nameText = xmlDoc.CreateTextNode(dtLastOccupancyDate.ToShortDateString());
                    oEl.AppendChild(nameText);
                    oDate.AppendChild(oEl);
                    // Restarting the counter here makes sRowNum begin at 1 in each Day.
                    iLastActivityId = 0;
                }
                // Each row becomes a Table under the current Day, and oDate is replaced only when
                // the date changes.
                oLine = xmlDoc.CreateElement("Table");
                oDate.AppendChild(oLine);
                oEl = xmlDoc.CreateElement("iItemId");
                nameText = xmlDoc.CreateTextNode(row["iItemId"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                //__ Cancelled Lines __
                short iLineStatus = Convert.ToInt16(row["iLineStatus"]);
                // iLineStatus, parsed just above, is kept for the duration step. A status of 0 or
                // less gives zero in sTotalDuration, dTotalDuration and sTotalDuration_Minutes.
                oEl = xmlDoc.CreateElement("iLineStatus");
                nameText = xmlDoc.CreateTextNode(row["iLineStatus"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("iAddsLineId");
                nameText = xmlDoc.CreateTextNode(row["iAddsLineId"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sRowNum");
                // sRowNum is read before the counter is incremented further down, so the third row
                // of a day shows 3.
                nameText = xmlDoc.CreateTextNode((iLastActivityId + 1).ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                short iActivityId = Convert.ToInt16(row["iActivityId"]);
                oEl = xmlDoc.CreateElement("iActivityId");
                nameText = xmlDoc.CreateTextNode(iActivityId.ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);

                //
                oEl = xmlDoc.CreateElement("iDeptId");
                nameText = xmlDoc.CreateTextNode(row["iDeptId"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);

                //
                dtStart2 = Convert.ToDateTime(row["dtStart"]);
                // The time is written as hour:minute, with the minute padded to two digits and the
                // hour left unpadded. Minute 5 has length 1 and gets a leading 0, so 9:05 is
                // written 9:05, not 09:05. No seconds are included.
                oEl = xmlDoc.CreateElement("tmStart");
                nameText = xmlDoc.CreateTextNode(dtStart2.Hour + ":" + ((dtStart2.Minute.ToString().Length == 1) ? "0" : "") + dtStart2.Minute);
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                dtStart2 = Convert.ToDateTime(row["dtEnd"]);
                // dtStart2 is reused for the end time, and from here only the tmEnd text depends
                // on it.
                oEl = xmlDoc.CreateElement("tmEnd");
                nameText = xmlDoc.CreateTextNode(dtStart2.Hour + ":" + ((dtStart2.Minute.ToString().Length == 1) ? "0" : "") + dtStart2.Minute);
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                iLastActivityId++;
                //
                oEl = xmlDoc.CreateElement("iDuration");
                //
                // Duration calculation
                H = 0; M = 0; dSubtotalDurationHours = 0;
                // Only rows with a positive status get values in the three total fields. For
                // example, 9:05 to 10:50 gives TotalHours 1.75, H 1 and M 45, which are written
                // later as 1:45, 1.75 and 105.
                if (iLineStatus > 0)
                {
                    TimeSpan tsRetVal = Convert.ToDateTime(row["dtEnd"]) - Convert.ToDateTime(row["dtStart"]);
                    dSubtotalDurationHours = tsRetVal.TotalHours;
                    //
                    H = tsRetVal.Hours;
                    M = tsRetVal.Minutes;
                    //
                    if (M >= 60)
                    {
                        H += (1);
                        M -= 60;
                    }
                }
                // Duration calculation
                nameText = xmlDoc.CreateTextNode(System.Convert.ToDateTime(row["dtEnd"])
                    .Subtract(System.Convert.ToDateTime(row["dtStart"])).TotalHours.ToString());
                // iDuration is written from the raw end minus start in hours for every row,
                // whatever its status, unlike the three total fields further down.
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                sAttendantName = row["sAttendantName"].ToString();
                // ToString on a DBNull cell gives an empty string, so a blank or missing name
                // leaves the flag unchanged.
                if (sAttendantName != null && sAttendantName.Trim() != "" && !bShow_AttendantName_Column)
                    bShow_AttendantName_Column = true;
                oEl = xmlDoc.CreateElement("sAttendantName");
                nameText = xmlDoc.CreateTextNode(sAttendantName);
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);

                //extra color
                oEl = xmlDoc.CreateElement("sAttendantColor");
                nameText = xmlDoc.CreateTextNode(row["sAttendantColor"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("bAttendantColor");
                nameText = xmlDoc.CreateTextNode(row["bAttendantColor"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);



                // Same rule as the attendant flag: the first non-blank treatment description turns
                // bShow_TreatDesc_Column on for the whole report.
                sTreatDesc = row["sTreatDesc"].ToString();
                if (sTreatDesc != null && sTreatDesc.Trim() != "" && !bShow_TreatDesc_Column)
                    bShow_TreatDesc_Column = true;
                oEl = xmlDoc.CreateElement("sTreatDesc");
                nameText = xmlDoc.CreateTextNode(row["sTreatDesc"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sExtraDesc");
                nameText = xmlDoc.CreateTextNode(row["sExtraDesc"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sActivityDesc");
                nameText = xmlDoc.CreateTextNode(row["sActivityDesc"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                string sGuestName = "";
                // The try leaves sGuestName empty when the result has no sGuestName column,
                // because indexing a DataRow by an unknown column name throws.
                try { sGuestName = row["sGuestName"].ToString(); }
                catch { }
                //
                string sClientName = row["sClientName"].ToString();
                // When a guest name is present, the client is shown as the guest followed by the
                // client in parentheses. For example, guest A and client B give "A (B)".
                if (!string.IsNullOrEmpty(sGuestName))
                    sClientName = sGuestName + " (" + sClientName + ")";
                //
                oEl = xmlDoc.CreateElement("sClientName");
                nameText = xmlDoc.CreateTextNode(sClientName);
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("iQty");
                nameText = xmlDoc.CreateTextNode(row["iQty"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sTel");
                nameText = xmlDoc.CreateTextNode(row["sTel"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sRemark");
                nameText = xmlDoc.CreateTextNode(row["sRemark"].ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sTotalDuration");
                // sTotalDuration joins H and M without padding, so 1 hour 5 minutes is written
                // 1:5.
                nameText = xmlDoc.CreateTextNode(H.ToString() + ":" + M.ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("dTotalDuration");
                nameText = xmlDoc.CreateTextNode(dSubtotalDurationHours.ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sTotalDuration_Minutes");
                // The minute total is rebuilt from H and M, so H 1 and M 45 give 105. For a status
                // that is not positive, both are 0.
                nameText = xmlDoc.CreateTextNode((60 * H + M).ToString());
                oEl.AppendChild(nameText);
                oLine.AppendChild(oEl);
            }
            //
            oEl = xmlDoc.CreateElement("bShow_AttendantName_Column");
            // Each flag is written once, after all rows, as 1 or 0. With no rows, both flags are 0
            // and root holds only the header elements.
            nameText = xmlDoc.CreateTextNode((bShow_AttendantName_Column) ? "1" : "0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("bShow_TreatDesc_Column");
            nameText = xmlDoc.CreateTextNode((bShow_TreatDesc_Column) ? "1" : "0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            return xmlDoc.OuterXml;
        }  

        //
        public static string xmlOcc_Detailed_GroupByDay(
            CInfoToken _Token, bool bHeadOffice, EZdb.CMdb mdb, short iItemId, string sRptName, DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang)
        {
            // return occupancy rates per day in an xml format

            string sql;
            // The number of report days is the count of whole days between the bounds, and a_dtEnd
            // is exclusive. An end one week after the start gives lRange 7 with indexes 0 to 6. An
            // end before the start makes lRange negative, and CreateInstance throws.
            TimeSpan ts = a_dtEnd - a_dtStart;
            int lRange = (int)ts.Days;
            // arr1 counts, per day, rows whose iOrderId is above 0, and arr2 counts the rest. arr2
            // feeds iOOO and is subtracted from iRooms to give iNetRooms.
            System.Array arr1 = System.Array.CreateInstance(typeof(int), lRange);
            System.Array arr2 = System.Array.CreateInstance(typeof(int), lRange);
            //
            for (int i = 0; i < (int)lRange; i++)
            {
                arr1.SetValue(0, i);
                arr2.SetValue(0, i);
            }
            short iRooms;
            // For head office, the room total is the sum of iQty over all SubItems; otherwise it
            // comes from mdb.RoomQty for the one item. Convert.ToInt16 throws OverflowException if
            // the sum exceeds 32767.
            if (bHeadOffice)
            {
                sql = "select sum(iQty) from SubItems";
                iRooms = Convert.ToInt16(mdb.ExecuteIntScalar(sql));
            }
            else
            {
                iRooms = (short)mdb.RoomQty(iItemId);
            }
            //
            sql = mdb.SQLQuery("CSIVAcancy");
            sql = sql.Split(System.Convert.ToChar("~"))[0];

            // Rewrites the item filter so head office ignores the item. It changes nothing unless
            // the segment contains that exact text. It must run before the next two replaces,
            // because it introduces new @bHeadOffice and @iItemId tokens.
            sql = sql.Replace("R.iItemId = @iItemId", "(@bHeadOffice = 1 OR (@bHeadOffice = 0 and R.iItemId = @iItemId))");
            sql = sql.Replace("@bHeadOffice", ((bHeadOffice) ? "1" : "0"));

            sql = sql.Replace("@iItemId", iItemId.ToString());
            sql = sql.Replace("@dtStart", a_dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtEnd", a_dtEnd.ToString("yyyy-MM-dd"));
            // The remaining tokens get fixed values: 0 for the ids, and the range start for
            // @dtCheckOut.
            sql = sql.Replace("@iSubItemId", "0");
            sql = sql.Replace("@iOrderId", "0");
            sql = sql.Replace("@iOrderId2", "0");
            sql = sql.Replace("@dtCheckOut", a_dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@iReservationLineId", "0");
            DataSet ds = mdb.ds(sql);
            //
            DateTime dtStart;
            DateTime dtEnd;
            for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
            {
                System.Data.DataRow row = ds.Tables[0].Rows[intRow];
                dtStart = Convert.ToDateTime(row["dtStart"]);
                dtEnd = Convert.ToDateTime(row["dtEnd"]);
                int intOrderId = Convert.ToInt32(row["iOrderId"]);
                // Rows ending before they start are skipped. Otherwise the day walk starts at the
                // later of the row start and a_dtStart, and runs inclusively to the earlier of the
                // row end and the last report day, a_dtEnd minus one day.
                if (dtEnd >= dtStart)
                {
                    DateTime t = (dtStart < a_dtStart) ? a_dtStart : dtStart;
                    // Example: with report days 0 to 6, a row from day -2 to day 3 is walked from
                    // day 0 to day 3 and adds 1 at indexes 0, 1, 2 and 3. Its end day therefore
                    // counts as occupied.
                    for (; t <= ((dtEnd > a_dtEnd.AddDays(-1)) ? a_dtEnd.AddDays(-1) : dtEnd); t = t.AddDays(1))
                    {
                        int intDateIndex = (t - a_dtStart).Days;
                        // Each day of a row adds one count, to arr1 when the row has an order and
                        // to arr2 when iOrderId is 0 or less.
                        if (intOrderId > 0)
                            arr1.SetValue(Convert.ToInt32(arr1.GetValue(intDateIndex)) + 1, intDateIndex);
                        else
                            arr2.SetValue(Convert.ToInt32(arr2.GetValue(intDateIndex)) + 1, intDateIndex);
                    }
                }
            }
            //
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root, oDate;
            root = xmlDoc.CreateElement("root");
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(root);
            //
            XmlElement oEl = xmlDoc.CreateElement("sRptName");
            XmlText nameText = xmlDoc.CreateTextNode(sRptName);
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            if (bHeadOffice)
            {
                // This element appears only for head office. Otherwise it is absent rather than
                // written as 0.
                oEl = xmlDoc.CreateElement("bHeadOffice");
                nameText = xmlDoc.CreateTextNode("1");
                oEl.AppendChild(nameText);
                root.AppendChild(oEl);
            }

            //
            oEl = xmlDoc.CreateElement("dtNow");
            nameText = xmlDoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iLang");
            nameText = xmlDoc.CreateTextNode(eLang.GetHashCode().ToString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            for (int i = 0; i < lRange; i++)
            {
                // One Day is written per report day, including days with no rows, which show 0 in
                // iOcc and iOOO.
                oDate = xmlDoc.CreateElement("Day");
                root.AppendChild(oDate);

                oEl = xmlDoc.CreateElement("dtDate");
                nameText = xmlDoc.CreateTextNode(a_dtStart.AddDays(i).ToShortDateString());
                oEl.AppendChild(nameText);
                oDate.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iOcc");
                nameText = xmlDoc.CreateTextNode(arr1.GetValue(i).ToString());
                oEl.AppendChild(nameText);
                oDate.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iOOO");
                nameText = xmlDoc.CreateTextNode(arr2.GetValue(i).ToString());
                oEl.AppendChild(nameText);
                oDate.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iRooms");
                nameText = xmlDoc.CreateTextNode(iRooms.ToString());
                oEl.AppendChild(nameText);
                oDate.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iNetRooms");
                // Net rooms subtract only the arr2 count, so 40 rooms with 3 such rows give 37.
                // iOcc is not subtracted.
                nameText = xmlDoc.CreateTextNode((iRooms - Convert.ToInt32(arr2.GetValue(i))).ToString());
                oEl.AppendChild(nameText);
                oDate.AppendChild(oEl);
            }
            //
            return xmlDoc.OuterXml;
        }

        //
        public static string xmlRptActivities_AttendantSummary(bool bHeadOffice, EZdb.CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, int iWeekendDays)
        {
            // Builds the attendant summary. Rows are grouped into one header per item and worker
            // pair, and each header holds one line per distinct line key, with quantities split
            // into weekend and midweek by iWeekendDays. The groups are then written as Attendant
            // elements with Table children.
            string sql;
            //
            DataRowView dr;
            // stLine is a single scratch line reused for every row. Its item, extra and duration
            // are set from the row before its sKey is looked up, and each stored line is a
            // separate object created the first time its key is seen.
            ST_RptActivities_AttendantSummary_Line stLine = new ST_RptActivities_AttendantSummary_Line(iWeekendDays);
            // dictHeader maps the text item~worker to the header that gathers that pair's lines.
            Dictionary<string, ST_RptActivities_AttendantSummary_Header> dictHeader =
                new Dictionary<string, ST_RptActivities_AttendantSummary_Header>();

            // init obj
            sql = mdb.SQLQuery("ActivityMgr");
            // Here the tokens are replaced over the whole query text, and the segment at index 25
            // is taken afterwards.
            sql = sql.Replace("@bHeadOffice", ((bHeadOffice) ? "1" : "0"));
            sql = sql.Replace("@iItemId", iItemId.ToString());
            sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
            sql = sql.Split(System.Convert.ToChar("~"))[25];
            DataView dvw = mdb.ds(sql).Tables[0].DefaultView;
            //
            for (int ln = 0; ln < dvw.Count; ln++)
            {
                dr = dvw[ln];
                //
                short iItemId2 = Convert.ToInt16(dr["iItemId"]);
                int iWorkerId = Convert.ToInt32(dr["iWorkerId"]);
                //
                string sKeyHeader = string.Format("{0}~{1}", iItemId2, iWorkerId);
                //
                ST_RptActivities_AttendantSummary_Header stHeader;
                if (dictHeader.ContainsKey(sKeyHeader))
                {
                    stHeader = dictHeader[sKeyHeader];
                }
                else
                {
                    // A new header takes its worker type and name from the first row of its pair.
                    // Later rows for that pair only add lines and quantities.
                    stHeader = new ST_RptActivities_AttendantSummary_Header(iWeekendDays);
                    stHeader.iItemId = Convert.ToInt16(dr["iItemId"]);
                    stHeader.iWorkerId = Convert.ToInt32(dr["iWorkerId"]);
                    stHeader.eWorkerType = (eWorkerType_t)Convert.ToInt32(dr["iWorkerType"]);
                    stHeader.sAttendantName = dr["sAttendantName"].ToString();
                    dictHeader.Add(stHeader.sKey, stHeader);
                }
                //
                stLine.iItemId = Convert.ToInt16(dr["iItemId"]);
                stLine.iExtraId = Convert.ToInt32(dr["iExtraId"]);
                stLine.iDuration = Convert.ToInt32(dr["iDurationMinutes"]);
                //
                BST_RptActivities_AttendantSummary_Line stLineChild;
                if (stHeader.lines.ContainsKey(stLine.sKey))
                {
                    stLineChild = stHeader.lines[stLine.sKey];
                }
                else
                {
                    // The stored line's class follows the current row's worker type: Attendant
                    // rows get an attendant line, and every other type gets a guide line.
                    if (Convert.ToInt32(dr["iWorkerType"]) == (int)eWorkerType_t.Attendant)
                        stLineChild = new ST_RptActivities_AttendantSummary_Line(iWeekendDays);
                    else
                        stLineChild = new ST_RptActivities_GuideSummary_Line(iWeekendDays);
                    stLineChild.iItemId = stLine.iItemId;
                    stLineChild.iExtraId = stLine.iExtraId;
                    stLineChild.iDuration = stLine.iDuration;
                    stLineChild.sExtraDesc = dr["sExtraDesc"].ToString();
                    stHeader.lines.Add(stLineChild.sKey, stLineChild);
                }
                //
                int iQty = Convert.ToInt32(dr["iAddsQty"]);
                // iQty, read just above from iAddsQty, is counted only for non-guide headers. A
                // guide header instead passes the row's start and end to its line's AddRange.
                DateTime dtStart2 = Convert.ToDateTime(dr["dtStart"]);
                DateTime dtEnd2 = Convert.ToDateTime(dr["dtEnd"]);
                // The branch follows the header's worker type, which was set from the pair's first
                // row, not from the current row.
                if (stHeader.eWorkerType == eWorkerType_t.Guide)
                {
                    ((ST_RptActivities_GuideSummary_Line)(object)stLineChild).AddRange(dtStart2, dtEnd2);
                }
                else
                {
                    ST_RptActivities_AttendantSummary_Line stLineChild2 = (ST_RptActivities_AttendantSummary_Line)(object)stLineChild;
                    //
                    stLineChild2.dtStart = dtStart2;
                    stLineChild2.dtEnd = dtEnd2;
                    // Only the start's weekday decides the bucket. The test checks bit DayOfWeek
                    // of iWeekendDays, with Sunday as bit 0 and Saturday as bit 6. With a mask of
                    // 65, a Saturday start gives 64 & 65 = 64 and counts as weekend, while a
                    // Wednesday gives 8 & 65 = 0 and counts as midweek.
                    if (((int)(Math.Pow(2.0, Convert.ToInt32(stLineChild2.dtStart.DayOfWeek))) & iWeekendDays) > 0)
                        stLineChild.iQty_Weekend += iQty;
                    else
                        stLineChild.iQty_Midweek += iQty;
                    //
                }        

            }
            //
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root, oAttendant, oLine, oEl;
            oAttendant = null; //ensure no CS compilation errors
            root = xmlDoc.CreateElement("root");
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(root);
            //
            oEl = xmlDoc.CreateElement("sRptName");
            XmlText nameText = xmlDoc.CreateTextNode(sRptName);
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("dtNow");
            nameText = xmlDoc.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iLang");
            nameText = xmlDoc.CreateTextNode(eLang.GetHashCode().ToString());
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iFilter");
            nameText = xmlDoc.CreateTextNode("0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            //
            oEl = xmlDoc.CreateElement("iFilter2");
            nameText = xmlDoc.CreateTextNode("0");
            oEl.AppendChild(nameText);
            root.AppendChild(oEl);
            // body
            foreach (ST_RptActivities_AttendantSummary_Header stHeader in dictHeader.Values)
            {
                // Headers are written in the order dictHeader.Values enumerates them, without
                // sorting. Each Attendant carries the header's totals, then one Table per line.
                oAttendant = xmlDoc.CreateElement("Attendant");
                root.AppendChild(oAttendant);
                oEl = xmlDoc.CreateElement("iWorkerId");
                nameText = xmlDoc.CreateTextNode(stHeader.iWorkerId.ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("sAttendantName");
                nameText = xmlDoc.CreateTextNode(stHeader.sAttendantName.ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("iWorkerType");
                nameText = xmlDoc.CreateTextNode(Convert.ToInt32(stHeader.eWorkerType).ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);
                //
                oEl = xmlDoc.CreateElement("iTotalMinutes");
                nameText = xmlDoc.CreateTextNode(stHeader.iTotalMinutes.ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iTotalMinutes_Midweek");
                nameText = xmlDoc.CreateTextNode(stHeader.iTotalMinutes_Midweek.ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);

                oEl = xmlDoc.CreateElement("iTotalMinutes_Weekend");
                nameText = xmlDoc.CreateTextNode(stHeader.iTotalMinutes_Weekend.ToString());
                oEl.AppendChild(nameText);
                oAttendant.AppendChild(oEl);
                //

                int idx = 0;
                // idx restarts at 0 for each attendant, so the first Table under every Attendant
                // is marked even.
                foreach (BST_RptActivities_AttendantSummary_Line stLineChild in stHeader.lines.Values)
                {
                    oLine = xmlDoc.CreateElement("Table");
                    oAttendant.AppendChild(oLine);
                    oEl = xmlDoc.CreateElement("iItemId");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iItemId.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("iExtraId");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iExtraId.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("sExtraDesc");
                    nameText = xmlDoc.CreateTextNode(stLineChild.sExtraDesc.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("iDurationMinutes");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iDuration.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("iAddsQty");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iQty.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);

                    oEl = xmlDoc.CreateElement("iQty_Midweek");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iQty_Midweek.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);

                    oEl = xmlDoc.CreateElement("iQty_Weekend");
                    nameText = xmlDoc.CreateTextNode(stLineChild.iQty_Weekend.ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("iDuration_Mul_Qty");
                    // Each duration product is the line's minutes times a quantity. For example, a
                    // 45-minute line with 3 midweek and 2 weekend gives 135 and 90.
                    // iDuration_Mul_Qty uses the line's iQty member.
                    nameText = xmlDoc.CreateTextNode((stLineChild.iDuration * stLineChild.iQty).ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);

                    oEl = xmlDoc.CreateElement("iDuration_Mul_Qty_Weekend");
                    nameText = xmlDoc.CreateTextNode((stLineChild.iDuration * stLineChild.iQty_Weekend).ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("iDuration_Mul_Qty_Midweek");
                    nameText = xmlDoc.CreateTextNode((stLineChild.iDuration * stLineChild.iQty_Midweek).ToString());
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);

                    //
                    bool bIsEvent; int iRemainder;
                    // DivRem by 2 on the pre-increment idx gives the parity: idx 0 yields bIsEven
                    // 1 and idx 1 yields 0, alternating through the lines.
                    Math.DivRem(idx++, 2, out iRemainder);
                    bIsEvent = (iRemainder == 0);

                    oEl = xmlDoc.CreateElement("bIsEven");
                    nameText = xmlDoc.CreateTextNode((bIsEvent) ? "1" : "0");
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                    //
                    oEl = xmlDoc.CreateElement("sAttendantName");
                    // The header's name is repeated on each Table as well as on its Attendant.
                    nameText = xmlDoc.CreateTextNode(stHeader.sAttendantName);
                    oEl.AppendChild(nameText);
                    oLine.AppendChild(oEl);
                }
            }
            //
            return xmlDoc.OuterXml;
        }
    }
}
