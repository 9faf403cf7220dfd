/*
 * Builds XML documents for activity reports from database rows; the two methods share no state.
 * Each one takes a SQL template from mdb.SQLQuery("ActivityMgr"), picks one '~'-separated segment
 * by a fixed index, and fills its @-placeholders by plain text replacement. It runs the query
 * through mdb.ds and writes a root element that starts with the sRptName, dtNow and iLang headers.
 * xmlRptActivitiesByLines writes one flat element per result row, with typed formatting per
 * column. xmlRptActivities walks a sorted view and nests rows into Day, Level2 and Table elements,
 * adding duration totals for each Level2 group. Dates, times and numbers are formatted with the
 * current culture unless a fixed format string is given.
 */
using System;
using System.Xml;
using EZCommon;
using EZdb;
using EZMisc;
using System.Data;
using System.Windows.Forms;
using EZInvoice;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        /// <summary>
        /// Returns the flat activity report as an XML string. Each result row becomes a Table
        /// element holding one child per column. Decimal columns get an extra formatted element,
        /// and a dtStart column gets an extra tmStart element.
        /// </summary>
        public static string xmlRptActivitiesByLines(bool bHeadOffice, CInfoToken _Token, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, int iClientId)
        {
            DateTime dtTemp = Convert.ToDateTime("2000-01-01");
            // The ActivityMgr text holds several queries joined by '~'; segment 7 is the one used
            // here, so the template must have at least eight segments or the indexing throws.
            string sQuery = mdb.SQLQuery("ActivityMgr");
            string[] arrQry = sQuery.Split(Convert.ToChar("~"));
            sQuery = arrQry[7];

            // Placeholders are swapped in as literal text, so each value lands in the SQL exactly
            // as written. Dates use the yyyy-MM-dd form no matter what the culture is.
            sQuery = sQuery.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sQuery = sQuery.Replace("@iItemId", iItemId.ToString());
            sQuery = sQuery.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sQuery = sQuery.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));

            // A client id of 0 or less leaves the query unfiltered.
            if (iClientId > 0)
            {
                // Turning UNION into '~' lets the query be split into its two branches. Only the
                // parts before and after the first UNION are kept, and a query with no UNION makes
                // arrQry[1] throw.
                sQuery = sQuery.Replace("UNION", "~");
                arrQry = sQuery.Split(Convert.ToChar("~"));
                // In the first branch the row's client is R.iClientId, falling back to O.iClientId
                // when R's value is 0.
                sQuery = arrQry[0] + " and case when R.iClientId = 0 then O.iClientId else R.iClientId end = " + iClientId.ToString();
                sQuery = sQuery + " UNION ";
                // The second branch is filtered only on O.iClientId.
                sQuery = sQuery + arrQry[1] + "and O.iClientId = " + iClientId.ToString();
            }

            // The ORDER BY is appended after the branches are rejoined, so it sorts the combined
            // UNION result.
            sQuery = sQuery + " ORDER BY ACT.dtStart";

            // Only the first table of the returned DataSet is read.
            DataTable dt = mdb.ds(sQuery).Tables[0];

            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elem, rowelem;
            XmlText text;
            XmlElement root = doc.CreateElement("root");
            // DocumentElement is still null here, so the declaration is added as the first child,
            // ahead of the root appended next.
            doc.InsertBefore(dec, doc.DocumentElement);
            doc.AppendChild(root);

            elem = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            elem.AppendChild(text);
            root.AppendChild(elem);

            elem = doc.CreateElement("dtNow");
            // The time is written before the date, each in the current culture's short format.
            text = doc.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
            elem.AppendChild(text);
            root.AppendChild(elem);

            elem = doc.CreateElement("iLang");
            // Holds the numeric value of the language enum, not its name.
            text = doc.CreateTextNode(((int)eLang).ToString());
            elem.AppendChild(text);
            root.AppendChild(elem);

            string stext;
            int RowCount = -1;

            // Columns are written in the order of the result set, and each one produces at least
            // one element named after the column.
            foreach (DataRow myRow in dt.Rows)
            {
                RowCount++;
                rowelem = doc.CreateElement("Table");
                root.AppendChild(rowelem);

                for (int I = 0; I < dt.Columns.Count; I++)
                {
                    dt.Columns[I].DataType.ToString();

                    // The column type is checked by matching its type name, so any type whose name
                    // contains DateTime takes this branch.
                    if (dt.Columns[I].DataType.ToString().IndexOf("DateTime") > -1)
                    {
                        //add start time
                        if (dt.Columns[I].ColumnName == "dtStart")
                        {
                            DateTime stm;

                            // A null or unconvertible start falls back to the threshold value,
                            // which the strict comparison below rejects, so no tmStart is written.
                            try { stm = Convert.ToDateTime(myRow[I]); }
                            catch { stm = Convert.ToDateTime("2001-01-01"); }

                            if (stm > Convert.ToDateTime("2001-01-01"))
                            {
                                // The time is added only when it is not midnight. A start at 14:30
                                // gives the short date plus the short time, while a start at 00:00
                                // gives the short date alone.
                                stext = stm.ToShortDateString() + (stm.Hour > 0 || stm.Minute > 0 ? " " + stm.ToShortTimeString() : "");

                                elem = doc.CreateElement("tmStart");
                                text = doc.CreateTextNode(stext);
                                elem.AppendChild(text);
                                rowelem.AppendChild(elem);
                            }
                        }

                        // Every DateTime column, dtStart included, is also written under its own
                        // name as a short date. A null value shows today's date instead.
                        try { stext = Convert.ToDateTime(myRow[I]).ToShortDateString(); }
                        catch { stext = EZCommon.dt.Now().ToShortDateString(); }
                    }
                    else if (dt.Columns[I].DataType.ToString().IndexOf("Decimal") > -1)
                    {
                        // The f-prefixed element holds the value with two decimals and culture
                        // group separators, e.g. 1234.5 gives "1,234.50" in an English culture. A
                        // null value fails the conversion and falls back to ToString, which gives
                        // an empty string.
                        try { stext = Convert.ToDecimal(myRow[I]).ToString("N2"); }
                        catch { stext = myRow[I].ToString(); }

                        elem = doc.CreateElement("f" + dt.Columns[I].ColumnName);
                        text = doc.CreateTextNode(stext);

                        elem.AppendChild(text);
                        rowelem.AppendChild(elem);

                        // The plain element written below gets the raw value, not the N2 form.
                        stext = myRow[I].ToString();
                    }
                    else
                        stext = myRow[I].ToString();

                    // Column names are used directly as element names, so a column alias that is
                    // not a valid XML name makes CreateElement throw.
                    elem = doc.CreateElement(dt.Columns[I].ColumnName);

                    // For decimals a comma separator becomes a dot, so "12,50" from a comma
                    // culture is written as "12.50". The raw ToString has no group separators for
                    // this to hit.
                    if (dt.Columns[I].DataType.ToString().IndexOf("Decimal") > -1)
                        text = doc.CreateTextNode(stext.Replace(",", "."));
                    else
                        text = doc.CreateTextNode(stext);

                    elem.AppendChild(text);
                    rowelem.AppendChild(elem);
                }
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// Returns the grouped activity report as an XML string. It returns an empty string if any
        /// row throws while being processed. Rows are grouped by activity (mode 0) or by attendant
        /// (any other value), optionally under a Day element for each date. Each Level2 group ends
        /// with its summed duration in three forms.
        /// </summary>
        public static string xmlRptActivities(CInfoToken _Token, short ByActivity0_ByAttendant1, bool bGoupByDate, bool bHeadOffice, CMdb mdb,  short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang, int iAddsLineId_filter, string a_sRpt)
        {
            DateTime dtTemp = Convert.ToDateTime("2000-01-01");
            // Holds the activity id of the current Level2 group in activity mode. In attendant
            // mode it is overwritten with each row's activity id.
            short iActivityId = 0;
            // -1 means no worker group has been opened yet, so the first group change writes no
            // totals.
            short iWorkerId = -1;
            short iActivityQty = 1;
            short iActivityItemId = 0;
            int iSecondAttendantId = -1;

            // Running totals for the open Level2 group. dTotalDuration is in decimal hours, and
            // the hours/minutes pair keeps the same sum in clock form.
            double dTotalDuration = 0;
            int iTotalDuration_Hours = 0;
            int iTotalDuration_Minutes = 0;

            string sQuery = mdb.SQLQuery("ActivityMgr");
            // Uses segment 13 of the '~'-separated ActivityMgr text.
            sQuery = sQuery.Split(Convert.ToChar("~"))[13];

            if (a_sRpt == "RptActivities_GroupTiming")
            {
                // The replacement takes effect only when the template contains this exact
                // date-range text. In this branch the date placeholders are never filled, so
                // dtStart and dtEnd play no part.
                string strFind = "and (('@dtStart' <= ACT.dtStart and ACT.dtStart < '@dtEnd') OR ('@dtStart' < ACT.dtEnd and ACT.dtEnd <= '@dtEnd'))";
                string strReplace = "and A.iLineId = " + iAddsLineId_filter.ToString();
                sQuery = sQuery.Replace(strFind, strReplace);
                // Group timing always nests rows under Day elements, whatever value the caller
                // passed.
                bGoupByDate = true;

                // The name is cleared so that, if no rows come back, the header is empty;
                // otherwise it is rebuilt from the first row below.
                sRptName = "";

            }
            else
            {
                sQuery = sQuery.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sQuery = sQuery.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
            }

            sQuery = sQuery.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sQuery = sQuery.Replace("@iItemId", iItemId.ToString());

            DataSet ds = mdb.ds(sQuery);
            DataTable dt = ds.Tables[0];
            DataView dw = dt.DefaultView;

            // The name takes the form "sExtraDesc: sClientName, <translated Qty>:iAddsQty", read
            // from the first row only.
            if (a_sRpt == "RptActivities_GroupTiming" && ds.Tables[0].Rows.Count > 0)
            {
                sRptName = ds.Tables[0].Rows[0]["sExtraDesc"].ToString() + ": ";
                sRptName = sRptName + ds.Tables[0].Rows[0]["sClientName"].ToString() + ", ";
                sRptName = sRptName + _Token.Dictionary.Translate("Qty") + ":" + ds.Tables[0].Rows[0]["iAddsQty"].ToString();
            }


            // The sort keeps the rows of one group together. The control-break loop below depends
            // on that, since it opens a new Level2 whenever the key changes. In attendant mode,
            // grouping by date puts the date first; otherwise the worker comes first.
            string sort = "";
            if (ByActivity0_ByAttendant1 == 0)
                sort = "sdtStart, iActivityId, dtStart";
            else
            {
                if (bGoupByDate)
                    sort = "sdtStart, iWorkerId, dtStart";
                else
                    sort = "iWorkerId, sdtStart, dtStart";
            }

            // The loop reads rows through this sorted view, not through the table's stored order.
            dw.Sort = sort;

            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            // rowelem is the document root here, not a row element.
            XmlElement DayElement = null, LevelElement = null, rowelem = doc.CreateElement("root");
            doc.InsertBefore(dec, doc.DocumentElement);
            doc.AppendChild(rowelem);

            XmlElement elem;
            XmlText text;

            elem = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            elem = doc.CreateElement("dtNow");
            text = doc.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            elem = doc.CreateElement("iLang");
            text = doc.CreateTextNode(((int)eLang).ToString());
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            elem = doc.CreateElement("ByActivity0_ByAttendant1");
            text = doc.CreateTextNode(ByActivity0_ByAttendant1.ToString());
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            // Both filter headers are always written as "0".
            elem = doc.CreateElement("iFilter");
            text = doc.CreateTextNode("0");
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            elem = doc.CreateElement("iFilter2");
            text = doc.CreateTextNode("0");
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            elem = doc.CreateElement("bGoupByDate");
            text = doc.CreateTextNode(bGoupByDate ? "1" : "0");
            elem.AppendChild(text);
            rowelem.AppendChild(elem);

            // FirstTime forces the next row to open a new Level2 group. It is set again at every
            // new date, so a group never spans two Day elements in date mode.
            bool FirstTime = true;
            int I = 0;

            // Set by the catch at the end of the loop body; it stops the loop and makes the method
            // return an empty string.
            bool myDone = false;

            for (I = 0; !myDone && I < dw.Count; I++)
            {
                try
                {
                    DataRowView MyRow = dw[I];
                    int myOrderId;

                    try { myOrderId = Convert.ToInt32(MyRow["iOrderId"]); }
                    catch { }

                    // A null dtStart throws here and, through the outer catch, empties the whole
                    // report.
                    DateTime TempDateTemp = Convert.ToDateTime(MyRow["dtStart"]);

                    // Time of day is stripped by round-tripping through the culture's short date
                    // string. dtTemp starts at a date that no real row should match, so the first
                    // row always opens a Day.
                    if (bGoupByDate && dtTemp != Convert.ToDateTime(TempDateTemp.ToShortDateString()))
                    {
                        dtTemp = Convert.ToDateTime(TempDateTemp.ToShortDateString());
                        DayElement = doc.CreateElement("Day");
                        rowelem.AppendChild(DayElement);

                        elem = doc.CreateElement("dtDate");
                        text = doc.CreateTextNode(dtTemp.ToShortDateString());
                        elem.AppendChild(text);
                        DayElement.AppendChild(elem);

                        // Forces a new Level2 under the new Day even if the activity or worker is
                        // unchanged.
                        FirstTime = true;
                    }
                    else
                    {
                        // Every row that does not start a new date gets its own Day element with
                        // no dtDate. The Level2 and Table elements keep going into the Day that
                        // was current when their group opened.
                        DayElement = doc.CreateElement("Day");
                        rowelem.AppendChild(DayElement);
                    }

                    //Next is the counters implementation 
                    if (ByActivity0_ByAttendant1 == 0)
                    {
                        // The non-short-circuit | still converts iActivityId when FirstTime is
                        // true, so a null id throws and ends the report.
                        if (!(iActivityId == Convert.ToInt16(MyRow["iActivityId"])) | FirstTime)
                        {
                            //Write down  the results 
                            if (iActivityId > 0)
                            {
                                // Closes the previous group by writing its totals into its Level2
                                // element. A group whose activity id is 0 gets no totals here, and
                                // its sums are not reset, so they carry over into the next group.
                                elem = doc.CreateElement("dTotalDuration");
                                text = doc.CreateTextNode(dTotalDuration.ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                elem = doc.CreateElement("sTotalDuration");
                                text = doc.CreateTextNode(iTotalDuration_Hours.ToString() + ":" + iTotalDuration_Minutes.ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                elem = doc.CreateElement("sTotalDuration_Minutes");
                                text = doc.CreateTextNode(((iTotalDuration_Hours * 60) + iTotalDuration_Minutes).ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                dTotalDuration = 0;
                                iTotalDuration_Hours = iTotalDuration_Minutes = 0;
                            }

                            // The group header records the new activity, its department and its
                            // description.
                            iActivityId = Convert.ToInt16(MyRow["iActivityId"]);

                            LevelElement = doc.CreateElement("Level2");
                            DayElement.AppendChild(LevelElement);

                            elem = doc.CreateElement("iActivityId");
                            text = doc.CreateTextNode(iActivityId.ToString());
                            elem.AppendChild(text);
                            LevelElement.AppendChild(elem);

                            elem = doc.CreateElement("iDeptId");
                            text = doc.CreateTextNode(MyRow["iDeptId"].ToString());
                            elem.AppendChild(text);
                            LevelElement.AppendChild(elem);

                            elem = doc.CreateElement("sLevel2Desc");
                            text = doc.CreateTextNode(MyRow["sActivityDesc"].ToString());
                            elem.AppendChild(text);
                            LevelElement.AppendChild(elem);
                        }
                    }
                    else
                    {

                        try { Convert.ToInt16(MyRow["iWorkerId"]); }
                        catch { }

                        // A null iWorkerId throws here and ends the report through the outer
                        // catch.
                        if (!(iWorkerId == Convert.ToInt16(MyRow["iWorkerId"])) | FirstTime)
                        {
                        //Write down  the results 
                            if (iWorkerId > -1)
                            {
                                // Worker id 0 counts as a real group here, because the check is
                                // greater than -1, so it gets totals like any other worker.
                                elem = doc.CreateElement("dTotalDuration");
                                text = doc.CreateTextNode(dTotalDuration.ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                elem = doc.CreateElement("sTotalDuration");
                                text = doc.CreateTextNode(iTotalDuration_Hours.ToString() + ":" + iTotalDuration_Minutes.ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                elem = doc.CreateElement("sTotalDuration_Minutes");
                                text = doc.CreateTextNode(((iTotalDuration_Hours * 60) + iTotalDuration_Minutes).ToString());
                                elem.AppendChild(text);
                                LevelElement.AppendChild(elem);

                                dTotalDuration = 0;
                                iTotalDuration_Hours = iTotalDuration_Minutes = 0;
                            }

                            iWorkerId = Convert.ToInt16(MyRow["iWorkerId"]);

                            LevelElement = doc.CreateElement("Level2");
                            DayElement.AppendChild(LevelElement);

                            elem = doc.CreateElement("iWorkerId");
                            text = doc.CreateTextNode(iWorkerId.ToString());
                            elem.AppendChild(text);
                            LevelElement.AppendChild(elem);

                            elem = doc.CreateElement("sLevel2Desc");
                            // Worker 0 and below are labelled with the translated "without" and
                            // "ServiceWorkers" words instead of a name.
                            text = doc.CreateTextNode(iWorkerId > 0 ? MyRow["sAttendantName"].ToString() : _Token.Dictionary.Translate("without") + " " + _Token.Dictionary.Translate("ServiceWorkers"));
                            elem.AppendChild(text);
                            LevelElement.AppendChild(elem);
                        }

                        // The activity id of each row is kept for the second-attendant lookup
                        // further down.
                        try { iActivityId = Convert.ToInt16(MyRow["iActivityId"]); }
                        catch { iActivityId = 0; }

                        // Quantity and item id are read only for real workers; for worker 0 or
                        // below both are zeroed, which skips the second-attendant lookup.
                        if (iWorkerId > 0)
                        {
                            try
                            {
                                iActivityQty = Convert.ToInt16(MyRow["iActivityQty"]);
                            }
                            catch
                            {
                                iActivityQty = 0;
                            }

                            try
                            {
                                iActivityItemId = Convert.ToInt16(MyRow["iActivityItemId"]);
                            }
                            catch
                            {
                                iActivityItemId = 0;
                            }
                        }
                        else
                        {
                            iActivityQty = iActivityItemId = 0;
                        }
                    }

                    // Cleared here so that only a change of key opens the next group.
                    FirstTime = false;

                    // Every row becomes a Table element under the currently open Level2 group.
                    elem = doc.CreateElement("Table");
                    LevelElement.AppendChild(elem);

                    XmlElement rowelem2;

                    rowelem2 = doc.CreateElement("iItemId");
                    text = doc.CreateTextNode(MyRow["iItemId"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    // A null iLineStatus throws here; the status decides below whether the row
                    // counts toward the totals.
                    short myiLineStatus = Convert.ToInt16(MyRow["iLineStatus"]);

                    rowelem2 = doc.CreateElement("iLineStatus");
                    text = doc.CreateTextNode(MyRow["iLineStatus"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    TempDateTemp = Convert.ToDateTime(MyRow["dtStart"]);

                    // In date mode the Day element already holds the date, so the row's own
                    // dtStart element is left out.
                    if (!bGoupByDate)
                    {
                        rowelem2 = doc.CreateElement("dtStart");
                        text = doc.CreateTextNode(TempDateTemp.ToShortDateString());
                        rowelem2.AppendChild(text);
                        elem.AppendChild(rowelem2);

                    }

                    // Written as H:mm with an unpadded hour, e.g. 9:05; the minute is padded by
                    // hand when it has one digit.
                    rowelem2 = doc.CreateElement("tmStart");
                    text = doc.CreateTextNode(TempDateTemp.Hour.ToString() + ":" +
                        (TempDateTemp.Minute.ToString().Length == 1 ? "0" : "") + TempDateTemp.Minute.ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    TempDateTemp = Convert.ToDateTime(MyRow["dtEnd"]);

                    rowelem2 = doc.CreateElement("tmEnd");
                    text = doc.CreateTextNode(TempDateTemp.Hour.ToString() + ":" +
                        (TempDateTemp.Minute.ToString().Length == 1 ? "0" : "") + TempDateTemp.Minute.ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    rowelem2 = doc.CreateElement("iDuration");
                    // iDuration holds TotalHours, so a 90-minute activity is written as 1.5.
                    TimeSpan myDuration = (Convert.ToDateTime(MyRow["dtEnd"]) - Convert.ToDateTime(MyRow["dtStart"]));

                    // Only rows with a positive line status add to the group totals, but every row
                    // still shows its own duration.
                    if (myiLineStatus > 0)
                    {
                        dTotalDuration += myDuration.TotalHours;
                        // Hours takes only the hour part of the span, with whole days dropped, so
                        // a 25-hour span adds 1 here but 25 to dTotalDuration.
                        iTotalDuration_Hours += myDuration.Hours;
                        iTotalDuration_Minutes += myDuration.Minutes;

                        // The running minutes are below 60 before each add, and a row adds at most
                        // 59, so one carry is always enough. For example, 1:45 plus 0:30 gives 75
                        // minutes, which becomes 2:15.
                        if (iTotalDuration_Minutes >= 60)
                        {
                            iTotalDuration_Hours++;
                            iTotalDuration_Minutes -= 60;
                        }
                    }

                    text = doc.CreateTextNode(myDuration.TotalHours.ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    // Each row shows whichever dimension is not the grouping key: the attendant in
                    // activity mode, the activity in attendant mode.
                    if (ByActivity0_ByAttendant1 == 0)
                    {
                        rowelem2 = doc.CreateElement("sAttendantName");
                        text = doc.CreateTextNode(MyRow["sAttendantName"].ToString());
                        rowelem2.AppendChild(text);
                        elem.AppendChild(rowelem2);
                    }
                    else
                    {
                        rowelem2 = doc.CreateElement("sActivityDesc");
                        text = doc.CreateTextNode(MyRow["sActivityDesc"].ToString());
                        rowelem2.AppendChild(text);
                        elem.AppendChild(rowelem2);
                    }

                    rowelem2 = doc.CreateElement("sTreatDesc");
                    text = doc.CreateTextNode(MyRow["sTreatDesc"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    rowelem2 = doc.CreateElement("sExtraDesc");
                    text = doc.CreateTextNode(MyRow["sExtraDesc"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    rowelem2 = doc.CreateElement("iQty");
                    text = doc.CreateTextNode(MyRow["iQty"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    string sTemp;
                    string sClient = "";
                    // A missing sGuestName column is treated as no guest.
                    try
                    {
                        sTemp = MyRow["sGuestName"].ToString();
                    }
                    catch
                    {
                        sTemp = "";
                    }

                    sClient = MyRow["sClientName"].ToString();
                    // With a guest the text reads "guest, (client)"; without one it is just the
                    // client name.
                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        sClient = sTemp + ", (" + sClient + ")";
                    }

                    rowelem2 = doc.CreateElement("sClientName");
                    text = doc.CreateTextNode(sClient);
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    rowelem2 = doc.CreateElement("sTel");
                    text = doc.CreateTextNode(MyRow["sTel"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    rowelem2 = doc.CreateElement("sRemark");
                    text = doc.CreateTextNode(MyRow["sRemark"].ToString());
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                    // The second-attendant lookup runs only when the row has a real worker, and
                    // only for a quantity of 1 or more.
                    if (iWorkerId > 0)
                    {
                        //set iSecondAttendantId                   
                        if (iActivityQty > 1)
                        {
                            int iLineId2 = Convert.ToInt32(MyRow["iAddsLineId"]);
                            short iItemId2 = Convert.ToInt16(MyRow["iItemId"]);
                            // For a quantity above 1, the second attendant is the lowest other
                            // worker id with status 1 on the same item, line and activity.
                            sQuery = "select min(iWorkerId) from Activities where iItemId = " + iItemId2.ToString() + " and iAddsLineId = " + iLineId2.ToString() + " and iActivityId = " + iActivityId.ToString();
                            sQuery = sQuery + " and iWorkerId <> " + iWorkerId.ToString() + " AND iStatus = 1";

                            // Only a positive result adds the sSecondAttendantName element.
                            iSecondAttendantId = mdb.ExecuteIntScalar(sQuery);

                            if (iSecondAttendantId > 0)
                            {
                                sQuery = "select sName from ServiceWorkers where iItemId = " + iActivityItemId.ToString() + " and iWorkerId = " + iSecondAttendantId.ToString();
                                string xstrAttendant = "";

                                try
                                {
                                    // A failed name lookup leaves the name empty, but the element
                                    // is still written.
                                    xstrAttendant = mdb.ExecuteScaler(sQuery);
                                }
                                catch
                                {
                                }

                                rowelem2 = doc.CreateElement("sSecondAttendantName");
                                text = doc.CreateTextNode(xstrAttendant.ToString());
                                rowelem2.AppendChild(text);
                                elem.AppendChild(rowelem2);
                            }
                        }
                        else if (iActivityQty == 1)
                        {
                            int iLineId2 = Convert.ToInt32(MyRow["iAddsLineId"]);
                            short iItemId2 = Convert.ToInt16(MyRow["iItemId"]);

                            // For a quantity of 1, the match is any other active worker on the
                            // same item and line whose start falls on the same minute, whatever
                            // the activity.
                            sQuery = "select min(iWorkerId) from Activities where iItemId = " + iItemId2.ToString();
                            sQuery = sQuery + " and iAddsLineId = " + iLineId2.ToString() + " and iWorkerId <> " + iWorkerId.ToString();
                            sQuery = sQuery + " AND iStatus = 1";

                            TempDateTemp = Convert.ToDateTime(MyRow["dtStart"]);

                            // Seconds are written as 00, so the match works only when the stored
                            // start has no seconds.
                            sQuery = sQuery + " and dtStart = '" + TempDateTemp.ToString("yyyy-MM-dd HH:mm:00") + "'";


                            iSecondAttendantId = mdb.ExecuteIntScalar(sQuery);

                            if (iSecondAttendantId > 0)
                            {
                                // The name is looked up by the row's activity item id, not by the
                                // item id used in the match query.
                                sQuery = "select sName from ServiceWorkers where iItemId = " + iActivityItemId.ToString() + " and iWorkerId = " + iSecondAttendantId.ToString();
                                string xstrAttendant = "";

                                try
                                {
                                    xstrAttendant = mdb.ExecuteScaler(sQuery);
                                }
                                catch
                                {
                                }

                                rowelem2 = doc.CreateElement("sSecondAttendantName");
                                text = doc.CreateTextNode(xstrAttendant.ToString());
                                rowelem2.AppendChild(text);
                                elem.AppendChild(rowelem2);
                            }
                        }
                    }

                    short index = 0;
                    int remainder;
                    // The parity comes from the position in the view, so bIsEven alternates across
                    // the whole report and does not restart within each group or day.
                    index = (short)Math.DivRem(I, 2, out remainder);

                    bool even = remainder == 0;

                    rowelem2 = doc.CreateElement("bIsEven");
                    text = doc.CreateTextNode(even ? "1" : "0");
                    rowelem2.AppendChild(text);
                    elem.AppendChild(rowelem2);

                }
                catch(Exception)
                {
                    // Any exception while building a row stops the loop, and the method returns an
                    // empty string instead of a partial report.
                    myDone = true;
                }
            }
       
            // The last open group is never closed inside the loop, so its totals are written here.
            if (LevelElement != null)
            {
                //add the last one
                elem = doc.CreateElement("dTotalDuration");
                text = doc.CreateTextNode(dTotalDuration.ToString());
                elem.AppendChild(text);
                LevelElement.AppendChild(elem);

                elem = doc.CreateElement("sTotalDuration");
                text = doc.CreateTextNode(iTotalDuration_Hours.ToString() + ":" + iTotalDuration_Minutes.ToString());
                elem.AppendChild(text);
                LevelElement.AppendChild(elem);

                elem = doc.CreateElement("sTotalDuration_Minutes");
                text = doc.CreateTextNode(((iTotalDuration_Hours * 60) + iTotalDuration_Minutes).ToString());
                elem.AppendChild(text);
                LevelElement.AppendChild(elem);
            }


            // The document is built even when an error occurred, but it is returned only when
            // every processed row succeeded.
            if (!myDone)
                return doc.OuterXml;
            else
                return "";
        }
    }
}
