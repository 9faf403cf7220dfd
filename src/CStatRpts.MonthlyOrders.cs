/*
 * Builds report data as XML strings from database queries: a twelve-month table of booking pace
 * and occupancy, a list of orders with prices clipped to a date range, and a client lookup by one
 * or two name words. Each method loads a SQL template through mdb.SQLQuery and splits it on '~'.
 * It picks one segment by index, puts values into its @-placeholders as plain text, and runs it
 * with mdb.ds. Rows become child elements of a NewDataSet root, and the method returns the
 * OuterXml. The two report methods first write the same header elements (report name, current
 * time, language number and head-office flag); the address book writes rows only.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Xml;

namespace MidaLia
{
    public static partial class CStatRpts
    {
        /// <summary>
        /// Returns XML with one Month element under Period for each month, walking backwards from
        /// a_dtStart: first the month starting at a_dtStart, then one month earlier, and so on for
        /// twelve months. Each month's bookings are sorted into nine columns by how long before the
        /// month start they were created. For each column it writes an occupancy percentage, a
        /// share-of-bookings percentage and the raw count of occupied nights. Month ranges are
        /// derived from a_dtStart alone.
        /// </summary>
        public static string RptOccRel(
            bool bHeadOffice,
            EZdb.CMdb mdb, 
            Int16 iItemId, 
            Int16 iItemBranchId, 
            string sRptName,
            DateTime a_dtStart,
            DateTime a_dtEnd,
            EZCommon.eLang_t eLang)
       {
            string[] aSQL;
            string sQ = "";
            DataSet ds=null;
            DataSet dsO = null;
            DataRow r;
            DateTime dtStart = a_dtStart;
            DateTime dtEnd = a_dtEnd;
            DateTime dtTempDate;

            DateTime dtGlobStart = a_dtStart;
            DateTime dtGlobEnd = a_dtEnd;
            // Month offset for the loop: it is 0 for the first month, then -1, -2 and so on down
            // to -11.
            int iTotalOrders = 0;
            // Counts every row fetched for the current month, with or without an order id; it is
            // the denominator of the iSumOrders percentages.
            int iOrderCount = 0;

            decimal cOccupation = 0;

            // fOrders5M holds the cumulative booking count of the column just written, fOrders4M
            // the one before it, and fOrders3M their difference; fOrders6M turns that difference
            // into a percentage.
            float fOrders6M = 0;
            float fOrders5M = 0;
            float fOrders4M = 0;
            float fOrders3M = 0;

            // Nine columns, 0 to 8. Column 8 holds bookings created 6 to 3 months before the month
            // start, columns 7 to 2 hold ever narrower windows up to the day before it, column 1
            // holds the same calendar month number and column 0 holds every row. iNights counts
            // bookings that have an order id, iOccNights sums their nights in the month, and
            // iOccTot starts at capacity and loses the nights of rows without one.
            Array iNights = Array.CreateInstance(typeof(int), 9);
            Array iOccNights = Array.CreateInstance(typeof(int), 9);
            Array iOccTot = Array.CreateInstance(typeof(int), 9);
            Int16 iDaysInMonth = 0;
            Int16 iNightCount = 0;


            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elem;
            XmlElement el;
            XmlElement el2;
            XmlText text;
            XmlElement root = doc.CreateElement("NewDataSet");
            // DocumentElement is still null here, so InsertBefore appends the declaration, and the
            // root added next follows it.
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);

            DateTime dtNow = EZCommon.dt.Now();
            elem = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("dtNow");
            // Short time, then short date, both in the current culture.
            text = doc.CreateTextNode(dtNow.ToShortTimeString()+" "+dtNow.ToShortDateString());
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("iLang");
            // The language is written as its numeric enum value.
            text = doc.CreateTextNode( ((int)eLang).ToString() );
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("bHeadOffice");
            text = doc.CreateTextNode(bHeadOffice ? "1" : "0");
            elem.AppendChild(text);
            root.AppendChild(elem);

            // Every Month element goes under this one Period element in loop order, so the newest
            // month comes first.
            el2 = doc.CreateElement("Period");
            root.AppendChild(el2);

            sQ = mdb.SQLQuery("Misc");
            // The split segments are kept for the whole loop; each month copies segment 13 and
            // fills in its placeholders afresh.
            aSQL = sQ.Split(System.Convert.ToChar("~"));

            // iTable only counts the twelve passes; the month comes from iTotalOrders.
            for (Int16 iTable = 12; iTable > 0; iTable--)
            {
                iOrderCount = 0;
                // Example: with a_dtStart on the 1st of March, the passes cover March, then
                // February, then January, and so on.
                dtGlobStart = a_dtStart.AddMonths(iTotalOrders);
                iDaysInMonth = System.Convert.ToInt16(System.DateTime.DaysInMonth(dtGlobStart.Year, dtGlobStart.Month));
                // The range spans one month length from dtGlobStart. Example: a start on the 15th
                // of March ends on the 14th of April, but the night counting below still counts
                // only days in March.
                dtGlobEnd = dtGlobStart.AddDays(iDaysInMonth - 1);

                iTotalOrders = iTotalOrders -1;

                //Get count of Rooms that are selected & Count of days in that Month
                dsO = mdb.dsOccupation(bHeadOffice, iItemId, iItemBranchId, dtGlobStart, dtGlobEnd, 0);
                // If the occupation query gives no row for a month, the document is returned as
                // built so far: the months already written stay and the later ones are left out.
                if (dsO.Tables[0].Rows.Count == 0) return doc.OuterXml;
                // Only the first row is read. iRooms × iMonthDays is the month's capacity in
                // room-nights.
                float iRooms = System.Convert.ToInt32(dsO.Tables[0].Rows[0]["iRooms"]);
                float iMonthDays = System.Convert.ToInt32(dsO.Tables[0].Rows[0]["iMonthDays"]);

                // Resetting this makes the difference for the first column (8) start from zero
                // each month.
                fOrders5M = 0;
                //SQL String for Orders
                sQ = aSQL[13];
                sQ = sQ.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sQ = sQ.Replace("@iItemId", iItemId.ToString());
                // Dates go into the SQL text as yyyy-MM-dd.
                sQ = sQ.Replace("@dtStart", dtGlobStart.ToString("yyyy-MM-dd"));
                sQ = sQ.Replace("@dtEnd", dtGlobEnd.ToString("yyyy-MM-dd"));
              ds = mdb.ds(sQ);
                //Array's reset
                for (int i = 0; i < iNights.Length; i++)
                {
                    // Reset for each month. Example: 10 rooms × 30 days gives 300 available
                    // room-nights in every column.
                    iNights.SetValue(0, i);
                    iOccNights.SetValue(0, i);
                    iOccTot.SetValue(System.Convert.ToInt32(iRooms* iMonthDays), i);
                }

                //Loop the items
                for (Int16 i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    r = ds.Tables[0].Rows[i];
                    dtStart = System.Convert.ToDateTime(r["dtStart"]);
                    dtEnd = System.Convert.ToDateTime(r["dtEnd"]);
                    DateTime dtCreated = System.Convert.ToDateTime(r["dtCreated"]);
                    iDaysInMonth = System.Convert.ToInt16(System.DateTime.DaysInMonth(dtStart.Year, dtStart.Month));
                    bool isOrder = false;
                    // Counted before any window test, so rows outside every creation window still
                    // raise the denominator.
                    iOrderCount = iOrderCount + 1;
                    // Column 8 tests only its creation window; it is the first column, so isOrder
                    // cannot yet be set.
                    if (dtCreated.Date >= dtGlobStart.AddMonths(-6) && dtCreated.Date < dtGlobStart.AddMonths(-3))
                    {
                        iNightCount = 0;
                        // Counts each date from dtStart through dtEnd, both inclusive, that falls
                        // in the target month and year. Example: a stay from the 30th of March to
                        // the 2nd of April, counted for April, gives 2.
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1)) {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year) 
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        // A row with a positive iOrderId adds its nights and one booking. Any
                        // other row removes its nights from this column's capacity, so those
                        // room-nights count neither as occupied nor as available.
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(8)) + iNightCount, 8);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(8)) + 1, 8);
                            // Setting isOrder pulls this booking into every later column, so
                            // columns 7 down to 0 are cumulative for rows with an order id. Rows
                            // without one affect only the column of their own creation window,
                            // plus columns 1 and 0.
                            isOrder = true;
                        }
                        else 
                        {
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(8)) - iNightCount,8);
                        }
                        
                    }

                    // The single | on two bools evaluates both sides and gives the same result as
                    // ||.
                    if ((dtCreated.Date >= dtGlobStart.AddMonths(-3) && dtCreated.Date < dtGlobStart.AddMonths(-2)) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(7)) + iNightCount, 7);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(7)) + 1, 7);
                            isOrder = true;
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(7)) - iNightCount ,7);
                    }

                    if ((dtCreated.Date >= dtGlobStart.AddMonths(-2) && dtCreated.Date < dtGlobStart.AddMonths(-1)) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(6)) + iNightCount, 6);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(6)) + 1, 6);
                            isOrder = true;
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(6)) - iNightCount, 6);
                    }

                    // The window runs from one month before the start up to 21 days before it.
                    if ((dtCreated.Date >= dtGlobStart.AddMonths(-1) && dtCreated.Date < dtGlobStart.AddDays(-21)) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0)
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(5)) + iNightCount, 5);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(5)) + 1, 5);
                            isOrder = true;
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(5)) - iNightCount, 5);
                    }

                    // The window runs from 21 days before the start up to 14 days before it.
                    if ((dtCreated.Date >= dtGlobStart.AddDays(-21) && dtCreated.Date < dtGlobStart.AddDays(-14)) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0)
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(4)) + iNightCount, 4);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(4)) + 1, 4);
                            isOrder = true;
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(4)) - iNightCount, 4);
                    }

                    // The window runs from 14 days before the start up to 7 days before it.
                    if ((dtCreated.Date >= dtGlobStart.AddDays(-14) && dtCreated.Date < dtGlobStart.AddDays(-7)) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(3)) + iNightCount, 3);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(3)) + 1, 3);
                            isOrder = true;
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(3)) - iNightCount, 3);
                    }

                    // The window runs from 7 days before the start up to the day before it; a row
                    // created on or after the start misses it.
                    if ((dtCreated.Date >= dtGlobStart.AddDays(-7).Date && dtCreated.Date < dtGlobStart.Date) | isOrder)
                    {
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                                iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(2)) + iNightCount, 2);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(2)) + 1, 2);
                            isOrder = true;
                        }
                        else
                        {
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(2)) - iNightCount, 2);
                        }
                    }

                    //Arch
                    if (dtCreated.Month == dtGlobStart.Month | isOrder)
                    { 
                        iNightCount = 0;
                        for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                        {
                            if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                                iNightCount = System.Convert.ToInt16(iNightCount + 1);
                        }
                        if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                        {
                            iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(1)) + iNightCount, 1);
                            iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(1)) + 1, 1);
                        }
                        else
                            iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(1)) - iNightCount, 1);
                    }
                        
                    // Column 0 takes every row, whatever its creation date.
                    iNightCount = 0;
                    for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
                    {
                        if (dt.Month == dtGlobStart.Month && dt.Year == dtGlobStart.Year)
                            iNightCount = System.Convert.ToInt16(iNightCount + 1);
                    }


                    if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                    {
                        iOccNights.SetValue(System.Convert.ToInt32(iOccNights.GetValue(0)) + iNightCount, 0);
                        iNights.SetValue(System.Convert.ToInt32(iNights.GetValue(0)) + 1, 0);
                    }
                    else
                        iOccTot.SetValue(System.Convert.ToInt32(iOccTot.GetValue(0)) - iNightCount, 0);

                }

                el = doc.CreateElement("Month");
                el2.AppendChild(el);
                elem = doc.CreateElement("iMonth");
                text = doc.CreateTextNode(dtGlobStart.Month.ToString());
                elem.AppendChild(text);
                el.AppendChild(elem);
                elem = doc.CreateElement("sMonth");
                // The month name is looked up under the key Month_1 to Month_12 in the report
                // language.
                text = doc.CreateTextNode(mdb.Translate("Month_" + dtGlobStart.Month.ToString(), eLang));
                elem.AppendChild(text);
                el.AppendChild(elem);
                elem = doc.CreateElement("sYear");
                text = doc.CreateTextNode(dtGlobStart.Year.ToString());
                elem.AppendChild(text);
                el.AppendChild(elem);
                //Room and Orders per month
                for (int i = 8; i >= 0; i--)
                {
                    int m = System.Convert.ToInt32(iOccNights.GetValue(i));
                    int n = System.Convert.ToInt32(iOccTot.GetValue(i));
                    // A capacity of zero or less gives 0%. Example: 150 occupied nights out of 300
                    // gives 50.
                    if (System.Convert.ToInt32(iOccTot.GetValue(i)) > 0)
                        cOccupation = (System.Convert.ToDecimal(iOccNights.GetValue(i))
                        / System.Convert.ToDecimal(iOccTot.GetValue(i)))
                        * 100; 
                    else cOccupation = 0;

                    // Example: with iNights[8]=2, iNights[7]=5 and 10 rows fetched, column 8 shows
                    // 20% and column 7 shows 30%.
                    fOrders4M = fOrders5M;
                    fOrders5M = System.Convert.ToInt32(iNights.GetValue(i));
                    fOrders3M = fOrders5M - fOrders4M;
                    if (iOrderCount>0) fOrders6M = (float)fOrders3M / iOrderCount * 100;
                    else fOrders6M = 0;

                    // iRooms0 to iRooms8 hold the occupancy percent as text. "0.##" drops trailing
                    // zeros, so 50 gives "50%" and 33.333 gives "33.33%".
                    elem = doc.CreateElement("iRooms" + i.ToString());
                    text = doc.CreateTextNode(cOccupation.ToString("0.##") + "%");
                    elem.AppendChild(text);
                    el.AppendChild(elem);

                    elem = doc.CreateElement("iSumOrders" + i.ToString());
                    text = doc.CreateTextNode(fOrders6M.ToString("0.##") + "%");
                    elem.AppendChild(text);
                    el.AppendChild(elem);

                    elem = doc.CreateElement("iNightCount" + i.ToString());
                    // The raw occupied-night count for the column, with no percentage.
                    text = doc.CreateTextNode(System.Convert.ToInt32(iOccNights.GetValue(i)).ToString());
                    elem.AppendChild(text);
                    el.AppendChild(elem);

                }
            }
            // Reached only when all twelve months found an occupation row.
            return doc.OuterXml;           
        }

        //Xml for Monthly Orders Report
        static public string RptMonthlyOrders(
            bool bHeadOffice,
            EZdb.CMdb mdb, 
            Int16 iItemId,
            string sRptName,
            DateTime a_dtStart, 
            DateTime a_dtEnd,
            EZCommon.eLang_t eLang,
            Int16 a_iSalesSegment)
        {
            // Returns XML with one Table element for each fetched row that has a positive iOrderId
            // and a matching sales segment. The cPrice written is the row's price scaled to the
            // part of the stay that lies inside a_dtStart to a_dtEnd.
            string sQ;
            DataSet ds=null;
            DataRow r;
            XmlElement elem;
            XmlElement el;
            XmlElement el2;
            XmlText text;

            DateTime dt1;
            DateTime dt2;
            decimal cPrice;
            decimal cUnitPrice;
            decimal cPrice2;
            Int16 iSalesSegment;
            Int16 iCurrency;
            EZCommon.eTariffType_t eTariffType;


            // 7/2 formatted as "N2" gives "3.50" or "3,50" depending on the current culture, so
            // character 1 is that culture's decimal separator.
            decimal flDiv = Convert.ToDecimal(7)/Convert.ToDecimal(2);
            string sDecSep = flDiv.ToString("N2").Substring(1, 1);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = doc.CreateElement("NewDataSet");
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);

            DateTime dtNow = EZCommon.dt.Now();
            elem = doc.CreateElement("sRptName");
            text = doc.CreateTextNode(sRptName);
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("dtNow");
            text = doc.CreateTextNode(dtNow.ToShortTimeString()+" "+dtNow.ToShortDateString());
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("iLang");
            text = doc.CreateTextNode( ((int)eLang).ToString() );
            elem.AppendChild(text);
            root.AppendChild(elem);
            elem = doc.CreateElement("bHeadOffice");
            text = doc.CreateTextNode(bHeadOffice ? "1" : "0");
            elem.AppendChild(text);
            root.AppendChild(elem);

            sQ = mdb.SQLQuery("Misc");
            // Only segment 16 of the template is used.
            sQ = sQ.Split(System.Convert.ToChar("~"))[16];
            sQ = sQ.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sQ = sQ.Replace("@iItemId", iItemId.ToString());
            sQ = sQ.Replace("@dtStart", a_dtStart.ToString("yyyy-MM-dd"));
            sQ = sQ.Replace("@dtEnd", a_dtEnd.ToString("yyyy-MM-dd"));
            ds = mdb.ds(sQ);
            //Loop the items
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                r = ds.Tables[0].Rows[i];
                dt1 = System.Convert.ToDateTime(r["dtStart"]);
                dt2 = System.Convert.ToDateTime(r["dtEnd"]);
                // Prices are read as text with '.' swapped for the culture separator, because
                // Convert.ToDecimal parses in the current culture. Example: where the separator is
                // a comma, "12.50" becomes "12,50" and is read as twelve and a half.
                cPrice = System.Convert.ToDecimal(r["cPrice"].ToString().Replace(".", sDecSep));
                cUnitPrice = System.Convert.ToDecimal(r["cUnitPrice"].ToString().Replace(".", sDecSep));
                iSalesSegment = Convert.ToInt16(r["iSalesSegment"]);
                iCurrency = Convert.ToInt16(r["iCurrency"]);
                // Rows whose iOrderId is zero or less produce no output.
                if (System.Convert.ToInt32(r["iOrderId"]) > 0) 
                {
                    eTariffType = (EZCommon.eTariffType_t)Convert.ToInt32(r["iTariffType"]);

                    // SALESSEG_ALL lets every segment through; any other value must equal the
                    // row's segment.
                    if (a_iSalesSegment == (Int16)eSalesSegment_t.SALESSEG_ALL || a_iSalesSegment == iSalesSegment)
                    { 
                        el2 = doc.CreateElement("Table");
                        root.AppendChild(el2);

                        int iCalcDays = 0;

                        //Get the cPrice w.r.t. the selected criteria
                        if (dt1 >= a_dtStart && dt2 < a_dtEnd)
                        {
                            cPrice2 = cPrice;
                        }
                        else
                        {
                            // There are three cases: the stay covers the whole period, it starts
                            // before the period and ends inside it (counted inclusively), or it
                            // starts inside the period and ends at or after a_dtEnd. .Days takes
                            // whole days only. Example: a stay from the 20th to the 31st with
                            // a_dtEnd on the 31st takes the third case, which gives 11 days.
                            if (dt1 <= a_dtStart && a_dtEnd <= dt2)
                                iCalcDays = (a_dtEnd - a_dtStart).Days;
                            else if (dt1 <= a_dtStart && dt2 <= a_dtEnd) 
                                iCalcDays = (dt2 - a_dtStart).Days+1;
                            else
                                iCalcDays = (a_dtEnd - dt1).Days;

                            Int32 idt = (a_dtEnd - a_dtStart).Days;

                            // A fixed rate with a positive unit price is scaled over the period
                            // length. Example: a unit price of 3000 for a 30-day period, with the
                            // stay covering it all, gives 30/30 × 3000 = 3000.
                            if (eTariffType == EZCommon.eTariffType_t.TARIFFTYPE_FIXEDRATE && cUnitPrice > 0)
                            {
                                cPrice2 = cUnitPrice * (System.Convert.ToDecimal(iCalcDays) / System.Convert.ToDecimal((a_dtEnd - a_dtStart).Days));
                            }
                            else
                            {
                                // Otherwise the total price is scaled over the stay's inclusive
                                // length. Example: a stay from the 1st to the 10th priced at 1000,
                                // with a period starting on the 5th, gives (10-5)+1 = 6 days, so
                                // 6/10 × 1000 = 600.
                                cPrice2 = cPrice * (System.Convert.ToDecimal(iCalcDays ) / System.Convert.ToDecimal((dt2 - dt1).Days + 1));
                            }
                        }
                        // Write the node
                        el = doc.CreateElement("iItemId");
                        // Convert.ToInt16 throws OverflowException for values above 32767, which
                        // applies to each Int16 field written here.
                        text = doc.CreateTextNode(System.Convert.ToInt16(r["iItemId"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iOrderId");
                        text = doc.CreateTextNode(System.Convert.ToInt16(r["iOrderId"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iTariffType");
                        text = doc.CreateTextNode(System.Convert.ToInt32(eTariffType).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("sFullName");
                        text = doc.CreateTextNode(r["sFullName"].ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("sSubItemName");
                        text = doc.CreateTextNode(r["sSubItemName"].ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("sRoomName");
                        text = doc.CreateTextNode(r["sRoomName"].ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("dtStart");
                        text = doc.CreateTextNode(dt1.ToShortDateString());
                        el.AppendChild(text);
                        el2.AppendChild(el);
                    
                        el = doc.CreateElement("dtCheckOut");
                        // dtEnd is written plus one day as the checkout date.
                        text = doc.CreateTextNode(dt2.AddDays(1).ToShortDateString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("cUnitPrice");
                        // Decimals are written in the current culture's number format.
                        text = doc.CreateTextNode(cUnitPrice.ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("cPrice");
                        // This carries the scaled cPrice2, not the row's raw price.
                        text = doc.CreateTextNode(cPrice2.ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iCurrency");
                        text = doc.CreateTextNode(iCurrency.ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iSalesSegment");
                        text = doc.CreateTextNode(System.Convert.ToInt16(r["iSalesSegment"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iRoomSort");
                        text = doc.CreateTextNode(System.Convert.ToInt16(r["iRoomSort"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iSubItemId");
                        text = doc.CreateTextNode(System.Convert.ToInt32(r["iSubItemId"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);

                        el = doc.CreateElement("iRoomId");
                        text = doc.CreateTextNode(System.Convert.ToInt16(r["iRoomId"]).ToString());
                        el.AppendChild(text);
                        el2.AppendChild(el);
                    }
                }
            }

            return doc.OuterXml;           
        }

        //XmlAddress Book
        static public string XmlAddressBook(bool bHeadOffice, EZdb.CMdb mdb, Int16 iItemId, EZCommon.eLang_t eLang, string sWord)
        {
        
            // Returns XML with one Table element for each client row matching the search, copying
            // each column as a child element named after it. One word uses query segment 3; two or
            // more words use segment 4 with only the first two.
            string sQ;
            string[] aSQL;
            DataSet ds=null;
            string[] sWords=sWord.Trim().Split(System.Convert.ToChar(" "));

            sQ = mdb.SQLQuery("ClientList_Like");
            // The placeholders are replaced before the split, so they apply to every segment.
            sQ=sQ.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");

            sQ = sQ.Replace("@iItemId", iItemId.ToString());
            aSQL = sQ.Split(System.Convert.ToChar("~"));

            // sWord is trimmed and split on single spaces. Example: "John  Smith" with two spaces
            // splits into "John", "" and "Smith", so @sName2 gets an empty string.
            if (sWords.Length <= 1)
            { 
                sQ = aSQL[3];
                // Doubled quotes are first collapsed, then every quote is doubled, so both O'Brien
                // and O''Brien become O''Brien in the SQL text. The untrimmed sWord is used here.
                sQ = sQ.Replace("@sName", sWord.Replace("''","'").Replace("'", "''"));
            }
            else
            {
                sQ = aSQL[4];
                sQ = sQ.Replace("@sName1", sWords[0].Replace("''", "'").Replace("'", "''"));
                sQ = sQ.Replace("@sName2", sWords[1].Replace("''", "'").Replace("'", "''"));
            }
            ds = mdb.ds(sQ);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elem;
            XmlElement el2=null;
            XmlText text;
            XmlElement root = doc.CreateElement("NewDataSet");
            doc.InsertBefore(xmldecl, doc.DocumentElement);
            doc.AppendChild(root);

            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    el2 = doc.CreateElement("Table");
                    root.AppendChild(el2);
                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        // Column names become element names; a name that is not a valid XML name
                        // makes CreateElement throw XmlException.
                        elem = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);

                        // DBNull values turn into empty text.
                        text = doc.CreateTextNode(ds.Tables[0].Rows[i][j].ToString());
                        elem.AppendChild(text);
                        el2.AppendChild(elem);

                        // An iTel2 element follows sTel2 and holds the length of its text.
                        // Example: an empty number gives "0" and "0123" gives "4".
                        if (ds.Tables[0].Columns[j].ColumnName == "sTel2")
                        {
                            elem = doc.CreateElement("iTel2");
                            text = doc.CreateTextNode(ds.Tables[0].Rows[i][j].ToString().Length.ToString());
                            elem.AppendChild(text);
                            el2.AppendChild(elem);
                        }
                    }
                }
            }
            // With no rows, the document holds only the declaration and an empty root.
            return doc.OuterXml;
        
        }

    }
}
