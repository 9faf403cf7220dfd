/*
 * Builds occupancy and reservation reports as XML strings whose root element is NewDataSet.
 * RptCheckInOutStay, RptOccByWeekDay and Rpt_difference_between_ordering_And_Arrivel take SQL text
 * from mdb.SQLQuery, split it on '~', replace @-placeholders by plain text substitution (dates as
 * yyyy-MM-dd), run it through mdb.ds, and write header elements followed by row elements.
 * xmlRptOcc and xmlRptOccDaily hand the work to COccRpts: construct it, set HeadOffice, call Fill,
 * then one GetXml method. GetOverlappedDays is a standalone date helper. No state is shared
 * between methods; each builder creates its own XmlDocument.
 */
using System;
using System.Data;
using System.Xml;
using EZCommon;
using EZInvoice;
using EZdb;
using EZMisc;
using EZBrain;

namespace MidaLia
{
    public static partial class CStatRpts
    {

        /// <summary>
        /// Produces four groups in fixed document order: check-in, day-use, stay and check-out.
        /// Each group holds a translated name, a number and one Table element per result row.
        /// </summary>
        public static string RptCheckInOutStay(bool bHeadOffice, CMdb mdb, Int16 iItemId, Int16 iItemBranchId, string sRptName, DateTime dtDate, eLang_t eLang)
        {
            DataSet dtsCheckOut;
            DataSet dtsCheckIn;
            DataSet dtsStay = null;
            DataSet dtsDayUse;
            string sSQL;
            string[] arSQL;

            // The CheckOutList text must yield at least four '~'-separated statements. As used
            // below, index 0 is check-out, 1 is stay, 2 is check-in and 3 is day-use. The
            // head-office flag and item ids are substituted before the split, so they apply to all
            // four statements.
            arSQL = mdb.SQLQuery("CheckOutList").Replace("@bHeadOffice", bHeadOffice ? "1" : "0").Replace("@iItemId", iItemId.ToString()).Replace("@iItemBranchId", iItemBranchId.ToString()).Split(Convert.ToChar("~"));
            sSQL = arSQL[2];
            dtsCheckIn = mdb.ds(sSQL.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd")));
            // Unlike the other three queries, check-out receives the day before the report date.
            // For a report date D, @dtDate becomes D−1, so this group lists departures of the
            // previous day.
            dtsCheckOut = mdb.ds(arSQL[0].Replace("@dtDate", dtDate.AddDays(-1).ToString("yyyy-MM-dd")));
            dtsStay = mdb.ds(arSQL[1].Replace("@dtDate", dtDate.ToString("yyyy-MM-dd")));
            dtsDayUse = mdb.ds(arSQL[3].Replace("@dtDate", dtDate.ToString("yyyy-MM-dd")));

            XmlDocument xd = new XmlDocument();
            XmlDeclaration xDec = xd.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement E, RootE, ChildE;
            XmlText T;

            XmlElement RootE_main = xd.CreateElement("NewDataSet");
            xd.InsertBefore(xDec, xd.DocumentElement);
            xd.AppendChild(RootE_main);

            E = xd.CreateElement("sRptName");
            T = xd.CreateTextNode(sRptName);
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            E = xd.CreateElement("dtNow");
            // The printed stamp is the short time, a space, then the short date. It comes from two
            // separate dt.Now() calls.
            T = xd.CreateTextNode(dt.Now().ToShortTimeString() + " " + dt.Now().ToShortDateString());
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            E = xd.CreateElement("dtDate");
            T = xd.CreateTextNode(dtDate.ToShortDateString());
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            // Both filter elements are written as the constant "0" in this report.
            E = xd.CreateElement("iFilter");
            T = xd.CreateTextNode("0");
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            E = xd.CreateElement("iFilter2");
            T = xd.CreateTextNode("0");
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            E = xd.CreateElement("iItemId");
            T = xd.CreateTextNode(iItemId.ToString());
            E.AppendChild(T);
            RootE_main.AppendChild(E);
            E = xd.CreateElement("bHeadOffice");
            T = xd.CreateTextNode(bHeadOffice ? "1" : "0");
            E.AppendChild(T);
            RootE_main.AppendChild(E);

            // Every group has the same shape. sGroupName is translated by key, iGroupNo is fixed,
            // and each row becomes a Table whose iLineIndex counts from 1. Each column then
            // becomes a child element named after the column. A column name that is not a valid
            // XML name makes CreateElement throw. DBNull values become empty text through
            // ToString.
            DataSet dtsx = dtsCheckIn;
            RootE = xd.CreateElement("Group"); RootE_main.AppendChild(RootE);

            E = xd.CreateElement("sGroupName");
            T = xd.CreateTextNode(mdb.Translate("CheckIn", eLang)); E.AppendChild(T); RootE.AppendChild(E);

            E = xd.CreateElement("iGroupNo");
            T = xd.CreateTextNode("99"); E.AppendChild(T); RootE.AppendChild(E);

            // With no rows, the group is still emitted, holding only its name and number.
            if (dtsx.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dtsx.Tables[0].Rows.Count; i++)
                {
                    ChildE = xd.CreateElement("Table");
                    RootE.AppendChild(ChildE);

                    E = xd.CreateElement("iLineIndex");
                    T = xd.CreateTextNode((i + 1).ToString());
                    E.AppendChild(T);
                    ChildE.AppendChild(E);

                    for (int j = 0; j < dtsx.Tables[0].Columns.Count; j++)
                    {
                        E = xd.CreateElement(dtsx.Tables[0].Columns[j].ColumnName);
                        T = xd.CreateTextNode(dtsx.Tables[0].Rows[i][j].ToString());
                        E.AppendChild(T);
                        ChildE.AppendChild(E);

                    }
                }
            }
            


            // The day-use group comes second in the document but carries number 102. Group numbers
            // (99, 102, 100, 101) do not follow document order, so a consumer sorting by iGroupNo
            // gets check-in, stay, check-out, day-use.
            dtsx = dtsDayUse;
            RootE = xd.CreateElement("Group"); RootE_main.AppendChild(RootE);

            E = xd.CreateElement("sGroupName");
            T = xd.CreateTextNode(mdb.Translate("DayUse", eLang)); E.AppendChild(T); RootE.AppendChild(E);

            E = xd.CreateElement("iGroupNo");
            T = xd.CreateTextNode("102"); E.AppendChild(T); RootE.AppendChild(E);

            if (dtsx.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dtsx.Tables[0].Rows.Count; i++)
                {
                    ChildE = xd.CreateElement("Table");
                    RootE.AppendChild(ChildE);

                    E = xd.CreateElement("iLineIndex");
                    T = xd.CreateTextNode((i + 1).ToString());
                    E.AppendChild(T);
                    ChildE.AppendChild(E);

                    for (int j = 0; j < dtsx.Tables[0].Columns.Count; j++)
                    {
                        E = xd.CreateElement(dtsx.Tables[0].Columns[j].ColumnName);
                        T = xd.CreateTextNode(dtsx.Tables[0].Rows[i][j].ToString());
                        E.AppendChild(T);
                        ChildE.AppendChild(E);

                    }
                }
            }
            // The stay group (100) uses the report date itself, the same as check-in and day-use.
            dtsx = dtsStay;
            RootE = xd.CreateElement("Group"); RootE_main.AppendChild(RootE);

            E = xd.CreateElement("sGroupName");
            T = xd.CreateTextNode(mdb.Translate("Stay", eLang)); E.AppendChild(T); RootE.AppendChild(E);

            E = xd.CreateElement("iGroupNo");
            T = xd.CreateTextNode("100"); E.AppendChild(T); RootE.AppendChild(E);

            if (dtsx.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dtsx.Tables[0].Rows.Count; i++)
                {
                    ChildE = xd.CreateElement("Table");
                    RootE.AppendChild(ChildE);

                    E = xd.CreateElement("iLineIndex");
                    T = xd.CreateTextNode((i + 1).ToString());
                    E.AppendChild(T);
                    ChildE.AppendChild(E);

                    for (int j = 0; j < dtsx.Tables[0].Columns.Count; j++)
                    {
                        E = xd.CreateElement(dtsx.Tables[0].Columns[j].ColumnName);
                        T = xd.CreateTextNode(dtsx.Tables[0].Rows[i][j].ToString());
                        E.AppendChild(T);
                        ChildE.AppendChild(E);

                    }
                }
            }
            // The check-out group (101) is filled from the previous-day query built above.
            dtsx = dtsCheckOut;
            RootE = xd.CreateElement("Group"); RootE_main.AppendChild(RootE);

            E = xd.CreateElement("sGroupName");
            T = xd.CreateTextNode(mdb.Translate("CheckOut", eLang)); E.AppendChild(T); RootE.AppendChild(E);

            E = xd.CreateElement("iGroupNo");
            T = xd.CreateTextNode("101"); E.AppendChild(T); RootE.AppendChild(E);

            if (dtsx.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dtsx.Tables[0].Rows.Count; i++)
                {
                    ChildE = xd.CreateElement("Table");
                    RootE.AppendChild(ChildE);

                    E = xd.CreateElement("iLineIndex");
                    T = xd.CreateTextNode((i + 1).ToString());
                    E.AppendChild(T);
                    ChildE.AppendChild(E);

                    for (int j = 0; j < dtsx.Tables[0].Columns.Count; j++)
                    {
                        E = xd.CreateElement(dtsx.Tables[0].Columns[j].ColumnName);
                        T = xd.CreateTextNode(dtsx.Tables[0].Rows[i][j].ToString());
                        E.AppendChild(T);
                        ChildE.AppendChild(E);

                    }
                }
            }

            // OuterXml includes the utf-8 declaration inserted before the root.
            return xd.OuterXml;
        }
                                      

        public static string xmlRptOcc(CInfoToken _Token, bool bHeadOffice, CMdb mdb, Int16 iItemId, Int16 iItemBranchId, string sRptName, DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang, eGroupBy_t eGroupBy)
        {
            // Week and Month groupings fill all data. Month goes to the by-month output and
            // WeekDay to the weekday output. Every other value, Week included, falls to the
            // by-room-type output with the same bAll flag.
            bool bAll = (eGroupBy == eGroupBy_t.Week || eGroupBy == eGroupBy_t.Month);
            COccRpts Occ = new COccRpts(new CDBInterface(mdb), eLang, sRptName, iItemId, iItemBranchId, a_dtStart, a_dtEnd);
            // HeadOffice is assigned before Fill, and Fill runs before any GetXml call. The same
            // order is used in xmlRptOccDaily.
            Occ.HeadOffice = bHeadOffice;
            Occ.Fill(bAll);

            switch (eGroupBy)
            {
                case eGroupBy_t.Month: return Occ.GetXml_ByMonth();
                case eGroupBy_t.WeekDay: return Occ.GetXml_WeekDays();
                default: return Occ.GetXml_ByRoomType(bAll);
            } 
        }


        public static string xmlRptOccDaily(CInfoToken _Token, bool bHeadOffice, CMdb mdb, Int16 iItemId, Int16 iItemBranchId, string sRptName, Int32 iYear, Int32 iMonth, eLang_t eLang)
        {
            // Uses the year/month constructor instead of a start/end range. Fill always gets true,
            // and the daily XML is built for the same year and month.
            COccRpts Occ = new COccRpts(new CDBInterface(mdb), eLang, sRptName, iItemId, iItemBranchId, iYear, iMonth);
            Occ.HeadOffice = bHeadOffice;
            bool bAll = true;

            Occ.Fill(bAll);
            return Occ.GetXmlDaily(iYear, iMonth);
        }



        /// <summary>
        /// Returns the length of the intersection of two date ranges in whole days, treating each
        /// end as an exclusive boundary. Example: report from day 1 to day 10 and reservation from
        /// day 5 to day 15 gives Max = day 5, Min = day 10, result 5. Ranges that merely touch
        /// (reservation end equals report start) pass the guards and yield 0.
        /// </summary>
        public static Int16 GetOverlappedDays(DateTime dtReportStart, DateTime dtReportEnd, DateTime dtReservationStart, DateTime dtReservationEnd)
        {
	        // An inverted range on either side yields 0 rather than a negative count.
	        if (dtReportStart > dtReportEnd) return 0;
	        if (dtReservationStart > dtReservationEnd) return 0;
	
	        // Disjoint ranges are rejected here, so the subtraction below is never negative.
	        if (dtReservationEnd < dtReportStart) return 0;
	        if (dtReportEnd < dtReservationStart) return 0;

	        DateTime Max, Min;
	        // Max ends up as the later of the two starts and Min as the earlier of the two ends.
	        if (dtReservationStart <= dtReportStart)
		        Max = dtReportStart;
	        else Max = dtReservationStart;
	        if (dtReservationEnd >= dtReportEnd)
		        Min = dtReportEnd;
	        else Min = dtReservationEnd;

	        // TimeSpan.Days drops any partial day. The Int16 cast is unchecked in the default
	        // context, so spans above 32767 days wrap.
	        return (Int16)(Min-Max).Days;

        }
        /// <summary>
        /// Counts room-nights and bed-nights per weekday over the report range, where a_dtEnd is
        /// exclusive. Each reservation row is clipped to the range and every covered day is tallied
        /// under its DayOfWeek.
        /// </summary>
        public static string RptOccByWeekDay(bool bHeadOffice, CMdb mdb, Int16 iItemId, string sRptName, DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang)
        {
	        string sSQL;
	        DataSet dts=null;
	        DateTime dtStart, dtEnd;
            Int32 iTotalNights=0,iTotalRooms=0,iBeds;
            // Both arrays are indexed by DayOfWeek as an integer: Sunday is 0 and Saturday is 6.
            Array arDayOfs=Array.CreateInstance(typeof(System.Int32), 7) ;
            Array arDayBeds=Array.CreateInstance(typeof(System.Int32), 7) ;

	        for (int i=0; i<arDayOfs.Length; i++)
	        {
                arDayOfs.SetValue(0, i);
                arDayBeds.SetValue(0, i);
	        }
	
	        // Uses statement 12 of the '~'-separated Misc query text.
	        sSQL = mdb.SQLQuery("Misc");sSQL=sSQL.Split(Convert.ToChar("~"))[12];
	        sSQL=sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
	        sSQL=sSQL.Replace("@iItemId", iItemId.ToString());
	        sSQL=sSQL.Replace("@dtStart",a_dtStart.ToString("yyyy-MM-dd"));
	        // The end placeholder receives the last included day, a_dtEnd minus one.
	        sSQL=sSQL.Replace("@dtEnd", a_dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
	        dts=mdb.ds(sSQL);
	        for (int r=0;r<dts.Tables[0].Rows.Count;r++)
	        {
		        dtStart=Convert.ToDateTime(dts.Tables[0].Rows[r]["dtStart"]);
		        dtEnd=Convert.ToDateTime(dts.Tables[0].Rows[r]["dtEnd"]);
		        iBeds=Convert.ToInt32(dts.Tables[0].Rows[r]["iBeds"]);

		        // Walks from the later of the row start and the report start up to and including
		        // the earlier of the row end and the report's last day. Example: a row from day 3
		        // to day 5 in a report starting day 1 and ending day 5 (last day 4) covers days 3
		        // and 4. That adds 2 room-nights and 2 × iBeds bed-nights.
		        for(DateTime dt=(dtStart<a_dtStart ? a_dtStart : dtStart);dt<=(dtEnd > a_dtEnd.AddDays(-1) ? a_dtEnd.AddDays(-1) : dtEnd);dt=dt.AddDays(1))
		        {
			        // Adds one room-night to the day's slot. The next line adds the row's bed
			        // count to the parallel bed array under the same index.
			        arDayOfs.SetValue(Convert.ToInt32(arDayOfs.GetValue(Convert.ToInt32(dt.DayOfWeek)))+1,Convert.ToInt32(dt.DayOfWeek));
			        arDayBeds.SetValue(Convert.ToInt32(arDayBeds.GetValue(Convert.ToInt32(dt.DayOfWeek)))+iBeds,Convert.ToInt32(dt.DayOfWeek));
			        iTotalRooms++;
			        iTotalNights+=iBeds;
		        }
	        }

	        XmlDocument xd=new XmlDocument();
	        XmlDeclaration xDec=xd.CreateXmlDeclaration("1.0","utf-8",null);
	        XmlElement E,RootE;
	        XmlText T;
	
	
	        XmlElement RootE_main=xd.CreateElement("NewDataSet");
	        xd.InsertBefore(xDec,xd.DocumentElement);
	        xd.AppendChild(RootE_main);
	
	        E=xd.CreateElement("sRptName");
	        T=xd.CreateTextNode(sRptName);
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("dtNow");
	        T=xd.CreateTextNode(dt.Now().ToShortTimeString()+" "+dt.Now().ToShortDateString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("dtStart");
	        T=xd.CreateTextNode(a_dtStart.ToShortDateString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);

	        E=xd.CreateElement("dtEnd");
	        T=xd.CreateTextNode(a_dtEnd.ToShortDateString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("iLang");
	        T=xd.CreateTextNode(((int)eLang).ToString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
          
            E = xd.CreateElement("bHeadOffice");
            T = xd.CreateTextNode(bHeadOffice ? "1" : "0");
            E.AppendChild(T);
            RootE_main.AppendChild(E);

	        // The iTotalNights element carries the room-night count held in iTotalRooms. Below,
	        // iTotalBeds carries the bed-night sum held in iTotalNights.
	        E=xd.CreateElement("iTotalNights");
	        T=xd.CreateTextNode(iTotalRooms.ToString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("iTotalBeds");
	        T=xd.CreateTextNode(iTotalNights.ToString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        // Writes seven Day elements in index order. Translation keys run DayName_1 to
	        // DayName_7, so DayName_1 labels index 0, the Sunday slot.
	        for (int i=0; i<arDayOfs.Length;i++)
	        {
		        RootE=xd.CreateElement("Day"); RootE_main.AppendChild(RootE);
		
		        E=xd.CreateElement("sDay");
                T = xd.CreateTextNode(mdb.Translate("DayName_" + (i + 1).ToString(), eLang));
		        E.AppendChild(T); RootE.AppendChild(E);
		
		        E=xd.CreateElement("iRooms");
		        T=xd.CreateTextNode(Convert.ToInt32(arDayOfs.GetValue(i)).ToString());
		        E.AppendChild(T); RootE.AppendChild(E);
		
		        E=xd.CreateElement("iBeds");
		        T=xd.CreateTextNode(Convert.ToInt32(arDayBeds.GetValue(i)).ToString());
		        E.AppendChild(T); RootE.AppendChild(E);
		
	        }
	
	        return xd.OuterXml;

        }


        /// <summary>
        /// Emits a fixed sRpt marker and the header elements, then one Table per row of Misc
        /// statement 31. Each Table carries iDayDiff, iCountRes and their product. A grand total of
        /// iCountRes is appended after all rows.
        /// </summary>
        public static string Rpt_difference_between_ordering_And_Arrivel(bool bHeadOffice, CMdb mdb, Int16 iItemId, string sRptName, DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang)
        {
	        string sSQL;
	        DataSet dts=null;
            XmlDocument xd = new XmlDocument();
            XmlDeclaration xDec = xd.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement E, RootE, ChildE;
	        XmlText T;

	
	        XmlElement RootE_main=xd.CreateElement("NewDataSet");
	        xd.InsertBefore(xDec,xd.DocumentElement);
	        xd.AppendChild(RootE_main);
	        // The time is read once, so both parts of the printed stamp come from the same value.
	        DateTime dtNow=dt.Now();
	
	
	        E=xd.CreateElement("sRpt");
	        T=xd.CreateTextNode("Rpt_difference_between_ordering_And_Arrivel");
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("sRptName");
	        T=xd.CreateTextNode(sRptName);
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("dtNow");
	        T=xd.CreateTextNode(dtNow.ToShortTimeString()+" "+dtNow.ToShortDateString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
	
	        E=xd.CreateElement("iLang");
	        T=xd.CreateTextNode(((int)eLang).ToString());
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);
        	
	        E=xd.CreateElement("bHeadOffice");
	        T=xd.CreateTextNode(bHeadOffice ? "1" : "0");
	        E.AppendChild(T);
	        RootE_main.AppendChild(E);


	        sSQL=mdb.SQLQuery("Misc");sSQL=sSQL.Split(Convert.ToChar("~"))[31];
	        sSQL=sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
	        sSQL=sSQL.Replace("@iItemId", iItemId.ToString());
	        sSQL=sSQL.Replace("@dtStart",a_dtStart.ToString("yyyy-MM-dd"));
	        // As in the weekday report, the end placeholder receives a_dtEnd minus one.
	        sSQL=sSQL.Replace("@dtEnd", a_dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
	        dts=mdb.ds(sSQL);

            Int32 iDayDiff;
            Int32 iCountRes;
            Int32 iDayDiff_Multiple_iCountRes;
            Int32 iTotalCountRes = 0;

            // Both iDayDiff and iCountRes columns must exist in the result. A DBNull in either
            // makes Convert.ToInt32 throw InvalidCastException.
            for (Int32 i = 0; i < dts.Tables[0].Rows.Count; i++)
            {
                ChildE = xd.CreateElement("Table");
                RootE_main.AppendChild(ChildE);

                E = xd.CreateElement("iLineIndex");
                // Line indexes here start at 0, unlike the check-in/out report, which starts at 1.
                T = xd.CreateTextNode((i).ToString());
                E.AppendChild(T);
                ChildE.AppendChild(E);


                iDayDiff = Convert.ToInt32(dts.Tables[0].Rows[i]["iDayDiff"]);
                E = xd.CreateElement("iDayDiff");
                T = xd.CreateTextNode(iDayDiff.ToString());
                E.AppendChild(T);
                ChildE.AppendChild(E);

                iCountRes = Convert.ToInt32(dts.Tables[0].Rows[i]["iCountRes"]);
                iTotalCountRes = iTotalCountRes + iCountRes;
                E = xd.CreateElement("iCountRes");
                T = xd.CreateTextNode(iCountRes.ToString());
                E.AppendChild(T);
                ChildE.AppendChild(E);

                // Example: iDayDiff 3 with iCountRes 4 gives 12. The multiplication is unchecked
                // Int32 arithmetic in the default context.
                iDayDiff_Multiple_iCountRes = iDayDiff * iCountRes;
                E = xd.CreateElement("iDayDiff_Multiple_iCountRes");
                T = xd.CreateTextNode(iDayDiff_Multiple_iCountRes.ToString());
                E.AppendChild(T);
                ChildE.AppendChild(E);


            }

            // The total follows all Table elements under the root and is 0 when the query returns
            // no rows.
            E = xd.CreateElement("iTotalCountRes");
            T = xd.CreateTextNode(iTotalCountRes.ToString());
            E.AppendChild(T);
            RootE_main.AppendChild(E);


            return xd.OuterXml;

        }
    }

}
