/*
 * Builds XML report strings from database query results: worker schedules, client counts by
 * language and status, sheets of check-in labels, and daily totals of check-ins, stays and
 * check-outs. Each method fetches a named query text with mdb.SQLQuery, splits it on "~" into
 * sections, picks sections by index and replaces @-placeholders with literal values. It runs each
 * section through mdb.ds, then writes a root element holding header elements (report name,
 * creation time, filter flags) and grouped detail elements. The label method returns one XML
 * string per printed sheet, and the others return one string. These methods share no state, so
 * each call stands alone.
 */
using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZMisc;
using EZBrain;
using EZdb;
using System.Xml;
using EZMiscForms;

namespace MidaLia
{
	public static partial class CStatRpts
	{
		// Scheduler Attendants
		public static string xmlRptWorkersScheduler(bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang
			, bool bGroupByWorker, short iWorkerId)
		{
			string sSQL;
			string[] a;
			DataSet ds;
			DataRow dr;
			DateTime dtCheck = Convert.ToDateTime("2000-01-01");
			short iLangOld = -1;
			sSQL = mdb.SQLQuery("WorkerSchedulerBoard");

			// The query text holds several statements separated by "~". This report uses only
			// section 3 (grouped by worker) or section 4 (listed by date).
			a = sSQL.Split(Convert.ToChar("~"));
			// Asking for one worker forces the grouped layout, so a single worker's rows always
			// come out under one Attendant heading.
			if (bGroupByWorker == false && iWorkerId > 0)
			{
				bGroupByWorker = true;
			}
			if (bGroupByWorker)
			{
				sSQL = a[3];
			}
			else
			{
				sSQL = a[4];
			}
			// Placeholders are replaced as plain text after the section is chosen. Dates are
			// written as yyyy-MM-dd, so the SQL text does not depend on the current culture.
			sSQL = sSQL.Replace("@bHeadOffice", (bHeadOffice ? "1" : "0"));
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            // AddDays(0) leaves dtEnd unchanged, so the end placeholder receives the caller's date
            // as given.
            sSQL = sSQL.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
			sSQL = sSQL.Replace("@iWorkerId", iWorkerId.ToString());

			ds = mdb.ds(sSQL);

			XmlDocument xmlDOM = new XmlDocument();
			XmlElement xmlOption;
			XmlText xmlText;
			XmlDeclaration xmldecl;
			xmldecl = xmlDOM.CreateXmlDeclaration("1.0", "utf-8", null);
			XmlElement root = xmlDOM.CreateElement("root");

			XmlElement xmlArea = null;
			// DocumentElement is still null here, so the declaration is placed as the document's
			// only child and the root appended next lands after it.
			xmlDOM.InsertBefore(xmldecl, xmlDOM.DocumentElement);
			xmlDOM.AppendChild(root);

			//ReportName
			xmlOption = xmlDOM.CreateElement("sRptName");
			xmlText = xmlDOM.CreateTextNode(sRptName);
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			// Date Of Report Creation
			xmlOption = xmlDOM.CreateElement("dtNow");
			// The creation stamp puts the short time first, then a space, then the short date,
			// both in the current culture's format.
			xmlText = xmlDOM.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			//language
			xmlOption = xmlDOM.CreateElement("iLang");
			xmlText = xmlDOM.CreateTextNode(((int)eLang).ToString());
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			//Filter
			xmlOption = xmlDOM.CreateElement("iFilter");
			// Both filter flags are always written as "0" for this report.
			xmlText = xmlDOM.CreateTextNode("0");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);
			//Filter2
			xmlOption = xmlDOM.CreateElement("iFilter2");
			xmlText = xmlDOM.CreateTextNode("0");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);
			//Group By Worker
			xmlOption = xmlDOM.CreateElement("bGroupByWorker");
			xmlText = xmlDOM.CreateTextNode((bGroupByWorker ? "1" : "0"));
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);
			
			// Rows
			if (bGroupByWorker)
			{
				for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
				{
					dr = ds.Tables[0].Rows[j];
					// The iWorkerId parameter is reused to hold the current row's worker; its
					// incoming value matters only for the SQL and the grouping choice above.
					iWorkerId = Convert.ToInt16(dr["iWorkerId"]);
					// iLangOld holds the previous row's worker id and starts at -1, so the first
					// row always opens an Attendant element. A worker gets a single Attendant only
					// if the query returns that worker's rows next to each other.
					if (iWorkerId != iLangOld)
					{
						xmlArea = xmlDOM.CreateElement("Attendant");
						root.AppendChild(xmlArea);

						// Worker ID
						xmlOption = xmlDOM.CreateElement("iWorkerId");
						xmlText = xmlDOM.CreateTextNode(iWorkerId.ToString());
						xmlOption.AppendChild(xmlText);
						xmlArea.AppendChild(xmlOption);
						// Attendant Name
						xmlOption = xmlDOM.CreateElement("sAttendantName");
						xmlText = xmlDOM.CreateTextNode(dr["sName"].ToString());
						xmlOption.AppendChild(xmlText);
						xmlArea.AppendChild(xmlOption);

						iLangOld = iWorkerId;
					}

					// Each row becomes a Table under the current Attendant; xmlArea is already set
					// because the first row always creates one.
					XmlElement xmlDetail = xmlDOM.CreateElement("Table");
					xmlArea.AppendChild(xmlDetail);

					// Date
					xmlOption = xmlDOM.CreateElement("dtDate");
					xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(dr["dtStart"]).ToShortDateString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// Hour Start
					xmlOption = xmlDOM.CreateElement("iHourStart");
					xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(dr["dtStart"]).ToShortTimeString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// Hour End
					xmlOption = xmlDOM.CreateElement("iHourEnd");
					xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(dr["dtEnd"]).ToShortTimeString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// iDuration
					int Hour = Convert.ToDateTime(dr["dtEnd"]).Subtract(Convert.ToDateTime(dr["dtStart"])).Hours;
					int Min = Convert.ToDateTime(dr["dtEnd"]).Subtract(Convert.ToDateTime(dr["dtStart"])).Minutes;
					xmlOption = xmlDOM.CreateElement("iDuration");
					xmlText = xmlDOM.CreateTextNode((Convert.ToDecimal(Hour) + Convert.ToDecimal(Min) / 60).ToString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					//bIsEven
					bool bEven;
					int iReminder2;
					// Parity comes from the row's position in the whole result, not within its
					// attendant, so shading alternates across attendant boundaries; the first row
					// (j = 0) is written as "1".
					Math.DivRem(j, 2, out iReminder2);
					bEven = (iReminder2 == 0 ? true : false);
					xmlOption = xmlDOM.CreateElement("bIsEven");
					xmlText = xmlDOM.CreateTextNode((bEven ? "1" : "0"));
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
				}
			}
			else
			{
				// Sorting by start time, then name, puts all shifts of a day together in time
				// order, so a date heading is needed only when the day changes.
				DataView dv = ds.Tables[0].DefaultView;
				dv.Sort = "dtStart, sName";
				DataRowView drv;
				// Sentinel date before any expected row; the first row opens a dtDateNode unless
				// its day equals it.
				DateTime iLoop_Date = Convert.ToDateTime("2001-01-01");
				for (int j = 0; j < dv.Count; j++)
				{
					drv = dv[j];
					dr = ds.Tables[0].Rows[j];
					// Formatting to a short date and parsing back drops the time of day, so two
					// shifts on the same calendar day compare equal.
					dtCheck = Convert.ToDateTime(Convert.ToDateTime(drv["dtStart"]).ToShortDateString());
					if (dtCheck != iLoop_Date)
					{
						xmlArea = xmlDOM.CreateElement("dtDateNode");
						root.AppendChild(xmlArea);

						// Date
						xmlOption = xmlDOM.CreateElement("dtDate");
						xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(drv["dtStart"]).ToShortDateString());
						xmlOption.AppendChild(xmlText);
						xmlArea.AppendChild(xmlOption);

						iLoop_Date = dtCheck;
					}

					// Rows are read from the sorted view drv, so Table order follows the sort, not
					// the table's stored order.
					XmlElement xmlDetail = xmlDOM.CreateElement("Table");
					xmlArea.AppendChild(xmlDetail);

					// Worker ID
					xmlOption = xmlDOM.CreateElement("iWorkerId");
					xmlText = xmlDOM.CreateTextNode(drv["iWorkerId"].ToString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// Attendant Name
					xmlOption = xmlDOM.CreateElement("sAttendantName");
					xmlText = xmlDOM.CreateTextNode(drv["sName"].ToString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// Hour Start
					xmlOption = xmlDOM.CreateElement("iHourStart");
					xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(drv["dtStart"]).ToShortTimeString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// Hour End
					xmlOption = xmlDOM.CreateElement("iHourEnd");
					xmlText = xmlDOM.CreateTextNode(Convert.ToDateTime(drv["dtEnd"]).ToShortTimeString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					// iDuration
					int Hour = Convert.ToDateTime(drv["dtEnd"]).Subtract(Convert.ToDateTime(drv["dtStart"])).Hours;
					int Min = Convert.ToDateTime(drv["dtEnd"]).Subtract(Convert.ToDateTime(drv["dtStart"])).Minutes;
					xmlOption = xmlDOM.CreateElement("iDuration");
					xmlText = xmlDOM.CreateTextNode((Convert.ToDecimal(Hour) + Convert.ToDecimal(Min) / 60).ToString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
					//bIsEven
					bool bEven;
					int iReminder;
					// Parity follows the sorted position j, giving alternate shading across the
					// whole list.
					Math.DivRem(j, 2, out iReminder);
					bEven = (iReminder == 0 ? true : false);
					xmlOption = xmlDOM.CreateElement("bIsEven");
					xmlText = xmlDOM.CreateTextNode((bEven ? "1" : "0"));
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);
				}
			}
			return xmlDOM.OuterXml;
		}

		// Segmentation
		public static string xmlRptClientsSegmentation(bool bHeadOffice, CMdb mdb, short iItemId, string sRptName)
		{
			DateTime dtCheck = Convert.ToDateTime("2000-01-01");
			string sSQL;
			string[] a;
			DataSet ds;
			DataRow dr;
			short iLangOld = -1;

			sSQL = mdb.SQLQuery("RptClientsSegmentation");
			// Placeholders are replaced before splitting, so every section receives the same
			// values.
			sSQL = sSQL.Replace("@bHeadOffice", (bHeadOffice ? "1" : "0"));
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());

			// Sections used: 0 counts by language, 1 lists statuses, 2 counts one status through
			// @iStatus, 3 gives the overall total.
			a = sSQL.Split(Convert.ToChar("~"));

			//LANGUAGE
			sSQL = a[0];

			ds = mdb.ds(sSQL);

			XmlDocument xmlDOM = new XmlDocument();
			XmlElement xmlOption;
			XmlText xmlText;
			XmlDeclaration xmldecl;
			xmldecl = xmlDOM.CreateXmlDeclaration("1.0", "utf-8", null);
			XmlElement root = xmlDOM.CreateElement("root");

			XmlElement xmlArea = null;
			xmlDOM.InsertBefore(xmldecl, xmlDOM.DocumentElement);
			xmlDOM.AppendChild(root);

			//ReportName
			xmlOption = xmlDOM.CreateElement("sRptName");
			xmlText = xmlDOM.CreateTextNode(sRptName);
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			// Date Of Report Creation
			xmlOption = xmlDOM.CreateElement("dtNow");
			xmlText = xmlDOM.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			//Filter
			xmlOption = xmlDOM.CreateElement("iFilter");
			xmlText = xmlDOM.CreateTextNode("0");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);
			//Filter2
			xmlOption = xmlDOM.CreateElement("iFilter2");
			xmlText = xmlDOM.CreateTextNode("0");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			// Rows
			for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
			{
				dr = ds.Tables[0].Rows[j];
				// Each result row yields its own Lang element; iLangOld only carries the current
				// row's language into the text below.
				iLangOld = Convert.ToInt16(dr["iLang"]);
				xmlArea = xmlDOM.CreateElement("Lang");
				root.AppendChild(xmlArea);

				// Language
				xmlOption = xmlDOM.CreateElement("iLang");
				xmlText = xmlDOM.CreateTextNode(iLangOld.ToString());
				xmlOption.AppendChild(xmlText);
				xmlArea.AppendChild(xmlOption);
				// Count
				xmlOption = xmlDOM.CreateElement("iCount");
				xmlText = xmlDOM.CreateTextNode(dr["iCount"].ToString());
				xmlOption.AppendChild(xmlText);
				xmlArea.AppendChild(xmlOption);
			}

			int iStatus = 0;
			string sStatus;
			//For Loop
			sSQL = a[1];
			DataSet dsStatus = mdb.ds(sSQL);
			// One extra query runs per status, substituting its id into a fresh copy of section 2.
			// Only the first result row is read, so that query must return at least one row or
			// Rows[0] throws.
			foreach (DataRow drStatus in dsStatus.Tables[0].Rows)
			{
				iStatus = Convert.ToInt32(drStatus["iStatusId"]);
				sStatus = drStatus["sDesc"].ToString();
				//ACTUAL
				sSQL = a[2];
				sSQL = sSQL.Replace("@iStatus", iStatus.ToString());
				ds = mdb.ds(sSQL);
				dr = ds.Tables[0].Rows[0];
				XmlElement xmlDetail = xmlDOM.CreateElement("Table");
				root.AppendChild(xmlDetail);
				// Status ID
				xmlOption = xmlDOM.CreateElement("iStatusId");
				xmlText = xmlDOM.CreateTextNode(iStatus.ToString());
				xmlOption.AppendChild(xmlText);
				xmlDetail.AppendChild(xmlOption);
				// Status Desc
				xmlOption = xmlDOM.CreateElement("sDesc");
				xmlText = xmlDOM.CreateTextNode(sStatus);
				xmlOption.AppendChild(xmlText);
				xmlDetail.AppendChild(xmlOption);
				// ACTUAL
				xmlOption = xmlDOM.CreateElement("iCount");
				xmlText = xmlDOM.CreateTextNode(dr["iCount"].ToString());
				xmlOption.AppendChild(xmlText);
				xmlDetail.AppendChild(xmlOption);
			}

			// Total
			sSQL = a[3];
			ds = mdb.ds(sSQL);
			dr = ds.Tables[0].Rows[0];
			XmlElement xmlDetailZZ = xmlDOM.CreateElement("Table");
			root.AppendChild(xmlDetailZZ);
			// Status ID
			xmlOption = xmlDOM.CreateElement("iStatusId");
			xmlText = xmlDOM.CreateTextNode("0");
			xmlOption.AppendChild(xmlText);
			xmlDetailZZ.AppendChild(xmlOption);
			// Status Desc
			xmlOption = xmlDOM.CreateElement("sDesc");
			xmlText = xmlDOM.CreateTextNode("");
			xmlOption.AppendChild(xmlText);
			xmlDetailZZ.AppendChild(xmlOption);
			// ACTUAL
			xmlOption = xmlDOM.CreateElement("iCount");
			xmlText = xmlDOM.CreateTextNode(dr["iCount"].ToString());
			xmlOption.AppendChild(xmlText);
			xmlDetailZZ.AppendChild(xmlOption);

			return xmlDOM.OuterXml;
		}

		/// <summary>
		/// Generate Labels
		/// </summary>
		/// <param name="bHeadOffice"></param>
		/// <param name="mdb"></param>
		/// <param name="iItemId"></param>
		/// <param name="iItemBranchId"></param>
		/// <param name="sRptName"></param>
		/// <param name="dtDate"></param>
		/// <param name="eLang"></param>
		/// <returns></returns>
		public static string[] RptCheckInLabels(bool bHeadOffice, CMdb mdb, short iItemId, short iItemBranchId, string sRptName, DateTime dtDate, eLang_t eLang)
		{
			string sSQL;
			string[] sXML;
			DataSet ds = null;

			// The checkout-list query text supplies the labels. Item, branch and head-office
			// values go into every section before the split, and only section 2 is run, with its
			// date.
			sSQL = mdb.SQLQuery("CheckOutList");
			sSQL = sSQL.Replace("@bHeadOffice", (bHeadOffice ? "1" : "0"));
			sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			sSQL = sSQL.Replace("@iItemBranchId", iItemBranchId.ToString());

			sXML = sSQL.Split(Convert.ToChar("~"));

			//Main SQL
			sSQL = sXML[2];
			sSQL = sSQL.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
			
			//Run SQL
			ds = mdb.ds(sSQL);

			// Layout defaults used when a parameter is absent; iMarginSide is never read from
			// parameters.
			int iHeight = 34;
			int iMarginTop = 12;
			int iMarginSide = 6;
			int iLabelRow = 3;
			int iLabelColumn = 8;

			string sTmp;
			// A missing parameter (null) falls back to its default. If a value fails to convert,
			// the catch skips the remaining reads, so the values after it keep their initial
			// defaults and the ones before it keep what was read.
			try
			{
				sTmp = mdb.GetParam("iLabels_MarginTop");
				if (sTmp == null) { sTmp = "12"; }
				iMarginTop = Convert.ToInt32(sTmp);

				sTmp = mdb.GetParam("iLabels_LabelsRow");
				if (sTmp == null) { sTmp = "3"; }
				iLabelRow = Convert.ToInt32(sTmp);

				sTmp = mdb.GetParam("iLabels_LabelsColumn");
				if (sTmp == null) { sTmp = "8"; }
				iLabelColumn = Convert.ToInt32(sTmp);

				sTmp = mdb.GetParam("iLabels_Height");
				if (sTmp == null) { sTmp = "34"; }
				iHeight = Convert.ToInt32(sTmp);
			}
			catch
			{ }
			int iLabels = iLabelRow * iLabelColumn; //24
			//Loop Sheets
			int iWorksheets = ds.Tables[0].Rows.Count;
			// Ceiling division of rows by labels per sheet: 50 rows at 24 per sheet gives 50 / 24
			// = 2, and 2 * 24 = 48 < 50, so 3 sheets. With no rows the result is an empty array.
			int iSheets = iWorksheets / iLabels;
			if (iSheets * iLabels < iWorksheets) { iSheets++; }
			Array arrSheets = Array.CreateInstance(typeof(string), iSheets);
			for (int i = 0; i < iSheets; i++)
			{
				XmlDocument xmlDOM = new XmlDocument();
				XmlElement xmlOption;
				XmlText xmlText;
				XmlElement xmlArea = null;
				XmlDeclaration xmldecl;
				// Each sheet is a separate XML document that repeats the header values, so each
				// page can be rendered alone.
				xmldecl = xmlDOM.CreateXmlDeclaration("1.0", "utf-8", null);
				XmlElement root = xmlDOM.CreateElement("NewDataSet");
				xmlDOM.InsertBefore(xmldecl, xmlDOM.DocumentElement);
				xmlDOM.AppendChild(root);
				//ReportName
				xmlOption = xmlDOM.CreateElement("sRptName");
				xmlText = xmlDOM.CreateTextNode(sRptName);
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//Date Of Report Creation
				xmlOption = xmlDOM.CreateElement("dtNow");
				xmlText = xmlDOM.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//dtDate
				xmlOption = xmlDOM.CreateElement("dtDate");
				xmlText = xmlDOM.CreateTextNode(dtDate.ToShortDateString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//Filter
				xmlOption = xmlDOM.CreateElement("iFilter");
				xmlText = xmlDOM.CreateTextNode("0");
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);
				//Filter2
				xmlOption = xmlDOM.CreateElement("iFilter2");
				xmlText = xmlDOM.CreateTextNode("0");
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//iItemId
				xmlOption = xmlDOM.CreateElement("iItemId");
				xmlText = xmlDOM.CreateTextNode(iItemId.ToString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//bHeadOffice
				xmlOption = xmlDOM.CreateElement("bHeadOffice");
				xmlText = xmlDOM.CreateTextNode(bHeadOffice ? "1" : "0");
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//iMargin_Top
				xmlOption = xmlDOM.CreateElement("iMargin_Top");
				xmlText = xmlDOM.CreateTextNode(iMarginTop.ToString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//iMargin_Sides
				xmlOption = xmlDOM.CreateElement("iMargin_Sides");
				xmlText = xmlDOM.CreateTextNode(iMarginSide.ToString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//iLabel_Height
				xmlOption = xmlDOM.CreateElement("iLabel_Height");
				xmlText = xmlDOM.CreateTextNode(iHeight.ToString());
				xmlOption.AppendChild(xmlText);
				root.AppendChild(xmlOption);

				//All Wrksheets of the sheet
				for (int j = i * iLabels; j < (i + 1) * iLabels && j < ds.Tables[0].Rows.Count; j++)
				{
					int iRemainder;
					// A new Line starts when (j + 1) mod iLabelRow is 1. With 3 labels per line
					// that happens at j = 0, 3, 6, giving groups of three.
					Math.DivRem(j + 1, iLabelRow, out iRemainder);
					// With one label per line the remainder is always 0, so that case is tested
					// separately to still start a Line for each label.
					if (iRemainder == 1 || iLabelRow == 1)
					{
						xmlArea = xmlDOM.CreateElement("Line");
						root.AppendChild(xmlArea);
					}

					XmlElement xmlDetail = xmlDOM.CreateElement("Table");
					xmlArea.AppendChild(xmlDetail);

					// Continous Number
					xmlOption = xmlDOM.CreateElement("iLineIndex");
					// The running number continues across sheets; with 24 labels per sheet, the
					// first label of the second sheet is 25.
					xmlText = xmlDOM.CreateTextNode((j + 1).ToString());
					xmlOption.AppendChild(xmlText);
					xmlDetail.AppendChild(xmlOption);

					// Every result column is copied under its own column name, so the column names
					// must be valid XML element names or CreateElement throws.
					for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
					{
						xmlOption = xmlDOM.CreateElement(ds.Tables[0].Columns[k].ColumnName);
						xmlText = xmlDOM.CreateTextNode(ds.Tables[0].Rows[j][k].ToString());
						xmlOption.AppendChild(xmlText);
						xmlDetail.AppendChild(xmlOption);
					}
				}
				// The sheet's XML is stored at index i, keeping the array in sheet order.
				arrSheets.SetValue(xmlDOM.OuterXml, i);
			}
			//RETURN ARRAY OF STRING
			return (string[])arrSheets;
		}

		// Generate Total Check In/Outs
		public static string RptCheckInOutStay_Total(bool bHeadOffice, CMdb mdb, short iItemId, short iItemBranchId, string sRptName, DateTime dtStart, DateTime dtEnd, eLang_t eLang)
        {
            // Days are counted inclusively: a start and end two days apart give 3 slots, index 0
            // for dtStart.
            int iCount = (dtEnd - dtStart).Days + 1;
            Array ArrayCheckIns = Array.CreateInstance(typeof(int), iCount);
            Array ArrayStays = Array.CreateInstance(typeof(int), iCount);
            Array ArrayCheckOuts = Array.CreateInstance(typeof(int), iCount);
            DateTime dtArrival, dtDeparture;
            int iDayNo;
            // The three counters stay parallel, and index n stands for the day dtStart + n.
            for (int i = 0; i < ArrayCheckIns.Length; i++)
			{
                ArrayCheckIns.SetValue(0, i);
                ArrayStays.SetValue(0, i);
                ArrayCheckOuts.SetValue(0, i);
            }

            // Section 12 of the "Misc" query text holds the traffic query used here.
            string sSQL = mdb.SQLQuery("Misc").Split(Convert.ToChar("~"))[12];
			// RptTraffic_Forecast
			sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
			// The query window starts one day before dtStart. A row's check-out is counted on the
			// day after its stored end, so a row ending the day before dtStart has its check-out
			// on dtStart.
			sSQL = sSQL.Replace("@dtStart", dtStart.AddDays(-1).ToString("yyyy-MM-dd"));
			sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
			// process only bookings
			sSQL += " AND R.iOrderId > 0";
            if (iItemBranchId > 0) { sSQL += " AND SI.iItemBranchId = " + iItemBranchId.ToString(); }
            DataView dv = mdb.ds(sSQL).Tables[0].DefaultView;
            for (int i = 0; i < dv.Count; i++)
            {
                DataRowView drv = dv[i];
                dtArrival = Convert.ToDateTime(drv["dtStart"]); dtDeparture = Convert.ToDateTime(drv["dtEnd"]);

                // The walk runs from arrival to one day past the stored end. For an arrival on day
                // 5 and an end on day 7 it counts a check-in on 5, stays on 6 and 7, and a
                // check-out on 8.
                for (DateTime dtLoop = dtArrival; dtLoop <= dtDeparture.AddDays(1); dtLoop = dtLoop.AddDays(1))
                {
                    // TimeSpan.Days gives whole days from dtStart; negative values mean days
                    // before the report range.
                    iDayNo = (dtLoop - dtStart).Days;
					// make sure is within the specified dates - may not be if the days selected are like checked in before start date
					if (iDayNo >= 0 && iDayNo < ArrayCheckIns.Length)
					{
						// Check-out is tested first, so the day after the stored end is always
						// counted as a check-out; arrival then wins over stay.
						if (dtDeparture.AddDays(1) == dtLoop) // Check Out day
						{
							ArrayCheckOuts.SetValue(Convert.ToInt32(ArrayCheckOuts.GetValue(iDayNo)) + 1, iDayNo);
						}
						else if (dtLoop == dtArrival) // Check In day
						{
							ArrayCheckIns.SetValue(Convert.ToInt32(ArrayCheckIns.GetValue(iDayNo)) + 1, iDayNo);
						}
						else
						{
							ArrayStays.SetValue(Convert.ToInt32(ArrayStays.GetValue(iDayNo)) + 1, iDayNo);
						}
					}
				}
            }

			XmlDocument xmlDOM = new XmlDocument();
            XmlElement xmlOption, xmlRow;
            XmlText xmlText;
            XmlDeclaration xmldecl;
            xmldecl = xmlDOM.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = xmlDOM.CreateElement("NewDataSet");

            xmlDOM.InsertBefore(xmldecl, xmlDOM.DocumentElement);
            xmlDOM.AppendChild(root);

            //ReportName
            xmlOption = xmlDOM.CreateElement("sRptName");
            xmlText = xmlDOM.CreateTextNode(sRptName);
            xmlOption.AppendChild(xmlText);
            root.AppendChild(xmlOption);

			//Type of report - sRptName may not be unique
			xmlOption = xmlDOM.CreateElement("sRpt");
			// A fixed report key is written because sRptName may be shared by different reports.
			xmlText = xmlDOM.CreateTextNode("RptTraffic_forecast");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			//Date Of Report Creation
			xmlOption = xmlDOM.CreateElement("dtNow");
            xmlText = xmlDOM.CreateTextNode(EZCommon.dt.Now().ToShortTimeString() + " " + EZCommon.dt.Now().ToShortDateString());
            xmlOption.AppendChild(xmlText);
            root.AppendChild(xmlOption);

            //language
            xmlOption = xmlDOM.CreateElement("iLang");
            xmlText = xmlDOM.CreateTextNode(((int)eLang).ToString());
            xmlOption.AppendChild(xmlText);
            root.AppendChild(xmlOption);

			//itemid
			xmlOption = xmlDOM.CreateElement("iItemId");
			xmlText = xmlDOM.CreateTextNode(iItemId.ToString());
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);

			//headoffice
			xmlOption = xmlDOM.CreateElement("bHeadOffice");
			xmlText = xmlDOM.CreateTextNode(bHeadOffice ? "1" : "0");
			xmlOption.AppendChild(xmlText);
			root.AppendChild(xmlOption);
			
			// Rows
            for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1))
            {
				// dt runs from dtStart to dtEnd, so iDayNo stays within 0 to iCount - 1, matching
				// the counter arrays.
				iDayNo = (dt - dtStart).Days;
                xmlRow = xmlDOM.CreateElement("Day");
                root.AppendChild(xmlRow);

				xmlOption = xmlDOM.CreateElement("dtDate");
				xmlText = xmlDOM.CreateTextNode(dt.ToShortDateString());
				xmlOption.AppendChild(xmlText);
				xmlRow.AppendChild(xmlOption);

                xmlOption = xmlDOM.CreateElement("iCheckIns");
                xmlText = xmlDOM.CreateTextNode(ArrayCheckIns.GetValue(iDayNo).ToString());
                xmlOption.AppendChild(xmlText);
                xmlRow.AppendChild(xmlOption);

                xmlOption = xmlDOM.CreateElement("iStays");
                xmlText = xmlDOM.CreateTextNode(ArrayStays.GetValue(iDayNo).ToString());
                xmlOption.AppendChild(xmlText);
                xmlRow.AppendChild(xmlOption);

                xmlOption = xmlDOM.CreateElement("iCheckOuts");
                xmlText = xmlDOM.CreateTextNode(ArrayCheckOuts.GetValue(iDayNo).ToString());
                xmlOption.AppendChild(xmlText);
                xmlRow.AppendChild(xmlOption);
            }
            // Only the XML text is returned; the document object is discarded after serialization.
            return xmlDOM.OuterXml;
        }
    }
}
