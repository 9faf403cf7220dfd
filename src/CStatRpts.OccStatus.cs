/*
 * Builds an occupancy-status report as an XML string holding three monthly series over a window of
 * up to six months. The series are bookings in the requested range (sPeriodName 1), the same range
 * one year earlier (3), and a year-earlier series limited to records created up to one year before
 * now (2). Room and bed capacity is read once from SubItems and multiplied by each month's day
 * count. All three series bucket nights day by day into six month slots. Period 1 is compared
 * against period 2's arrays, so period 2 must be computed first; the XML lists the periods in the
 * order 2, 1, 3.
 */
using System;
using System.Linq;
using EZCommon;
using EZdb;
using System.Data;
using System.Xml;
using EZMisc;

namespace MidaLia
{
    public static partial class CStatRpts
	{
		public static string RptOccStatus(bool bHeadOffice, CMdb mdb, short iItemId, string sRptName, DateTime a_dtStart, DateTime a_dtEnd, eLang_t eLang)
		{
			string sQ;
			string[] saSQLs;
			DataSet ds=null;
			DateTime dtStart, dtEnd;
			int i, iBeds, iIndex, iRooms, iTotalBeds, iTotalRooms;
			// Each array has six slots, one per month counted from a_dtStart's month. arrRooms and
			// arrBeds are reused for periods 1 and 3, while the LastTrend pair keeps period 2
			// until period 1 has compared against it.
			Array arrRooms=Array.CreateInstance (typeof(System.Int32), 6);
			Array arrBeds=Array.CreateInstance (typeof(System.Int32), 6);
			Array arrRoomsLastTrend=Array.CreateInstance (typeof(System.Int32), 6);
			Array arrBedsLastTrend=Array.CreateInstance (typeof(System.Int32), 6);
			XmlDocument XMLDoc;
			XmlDeclaration XMLDeclaration;
			XmlElement XMLRoot, XMLPeriodElement, XMLMonthElement, XMLRecordElement;
			XmlText XMLText;
			
			// Beds per row are iQty times iStandardPersons, with 2 persons assumed where
			// iStandardPersons is null. Rows with iQty of zero or less are excluded, and the
			// head-office query drops the item filter.
			if (!bHeadOffice) {
				sQ = String.Format ("select sum(iQty) as iQty, sum(iQty * case when iStandardPersons is null then 2 else iStandardPersons end) as iBeds from SubItems where iItemId = {0} and iQty > 0", iItemId);
			} else {
				sQ = String.Format ("select sum(iQty) as iQty, sum(iQty * case when iStandardPersons is null then 2 else iStandardPersons end) as iBeds from SubItems where iQty > 0");
			}
			ds = mdb.ds (sQ);
			// The sums come back as a single row. If no SubItems row matches, both sums are null
			// and Convert.ToInt32 throws on the DBNull value.
			iTotalRooms = Convert.ToInt32 (ds.Tables [0].Rows [0] ["iQty"]);
			iTotalBeds = Convert.ToInt32 (ds.Tables [0].Rows [0] ["iBeds"]);

			XMLDoc = new XmlDocument ();
			XMLDeclaration = XMLDoc.CreateXmlDeclaration ("1.0", "utf-8", null);
			XMLRoot = XMLDoc.CreateElement ("NewDataSet");
			// DocumentElement is still null here, so the declaration is inserted at the end of the
			// empty document and the root appended next follows it.
			XMLDoc.InsertBefore (XMLDeclaration, XMLDoc.DocumentElement);
			XMLDoc.AppendChild (XMLRoot);
			
			DateTime dtNow = EZCommon.dt.Now ();
			XMLRecordElement = XMLDoc.CreateElement ("sRptName");
			XMLText = XMLDoc.CreateTextNode (sRptName);
			XMLRecordElement.AppendChild (XMLText);
			XMLRoot.AppendChild (XMLRecordElement);
			
			XMLRecordElement = XMLDoc.CreateElement ("dtNow");
			// Short time and date use the current culture's formats, so this text depends on the
			// server's culture settings.
			XMLText = XMLDoc.CreateTextNode (dtNow.ToShortTimeString () + " " + dtNow.ToShortDateString ());
			XMLRecordElement.AppendChild (XMLText);
			XMLRoot.AppendChild (XMLRecordElement);

			XMLRecordElement = XMLDoc.CreateElement ("iLang");
			XMLText = XMLDoc.CreateTextNode (((int)eLang).ToString ());
			XMLRecordElement.AppendChild (XMLText);
			XMLRoot.AppendChild (XMLRecordElement);

			XMLRecordElement = XMLDoc.CreateElement ("bHeadOffice");
			XMLText = XMLDoc.CreateTextNode ((bHeadOffice) ? "1" : "0");
			XMLRecordElement.AppendChild (XMLText);
			XMLRoot.AppendChild (XMLRecordElement);

			XMLRecordElement = XMLDoc.CreateElement("dtNow_LastYear");
			XMLText = XMLDoc.CreateTextNode(dtNow.AddYears(-1).ToShortTimeString () + " " + dtNow.AddYears(-1).ToShortDateString ());
			XMLRecordElement.AppendChild(XMLText);
			XMLRoot.AppendChild(XMLRecordElement);

			XMLRecordElement = XMLDoc.CreateElement("dtStart_LastYear");//雪視圖返回的都是一年前的數據，所以這些值要轉換
			XMLText = XMLDoc.CreateTextNode(a_dtStart.AddYears(-1).ToShortDateString());
			XMLRecordElement.AppendChild(XMLText);
			XMLRoot.AppendChild(XMLRecordElement);

			XMLRecordElement = XMLDoc.CreateElement("dtEnd_LastYear");
			XMLText = XMLDoc.CreateTextNode(a_dtEnd.AddYears(-1).ToShortDateString());
			XMLRecordElement.AppendChild(XMLText);
			XMLRoot.AppendChild(XMLRecordElement);

			// The "Misc" SQL text holds several statements separated by '~'; only entries 12 and
			// 13 are used. Their @bHeadOffice, @iItemId, @dtStart and @dtEnd placeholders are
			// filled by plain text replacement.
			sQ = mdb.SQLQuery ("Misc");
			saSQLs = sQ.Split (Convert.ToChar ("~"));
			
			for (i = 0; i < arrRooms.Length; i++) {
				arrRoomsLastTrend.SetValue(0, i);
				arrBedsLastTrend.SetValue(0, i);
			}
			//計算上面的趨勢圖
			sQ = saSQLs[13];
			sQ = sQ.Replace("@bHeadOffice", (bHeadOffice) ? "1" : "0");
			sQ = sQ.Replace("@iItemId", iItemId.ToString());
			sQ = sQ.Replace("@dtStart", a_dtStart.AddYears(-1).ToString("yyyy-MM-dd"));
			sQ = sQ.Replace("@dtEnd", a_dtEnd.AddYears(-1).AddDays(-1).ToString("yyyy-MM-dd"));
			sQ = sQ + " and O.dtCreated <= '" + dtNow.AddYears(-1).ToString("yyyy-MM-dd") + "'";//去年儲存的統計趨勢圖只統計到當天，今天訂的明天入住的房，因為是昨天統計的結果，所以只能取dtNow的前一天。
			// The creation-date condition is appended as raw " and ..." text, so statement 13 must
			// end in a WHERE clause that can take one more condition.
			ds = mdb.ds(sQ);
			for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
			{
				DataRow dr = ds.Tables[0].Rows[j];

				// Each row is a booking span with inclusive dtStart and dtEnd and a bed count. The
				// inner loop clamps the span to the window and adds one room-night and iBeds
				// bed-nights per day.
				dtStart = Convert.ToDateTime(dr["dtStart"]);
				dtEnd = Convert.ToDateTime(dr["dtEnd"]);
				iBeds = Convert.ToInt32(dr["iBeds"]);
                for (DateTime dt = (dtStart < a_dtStart.AddYears(-1)) ? a_dtStart.AddYears(-1) : dtStart; dt <= ((dtEnd > a_dtEnd.AddYears(-1).AddDays(-1)) ? a_dtEnd.AddYears(-1).AddDays(-1) : dtEnd); dt = dt.AddDays(1)) {
					// The month offset wraps across a year end: with a_dtStart in November and a
					// day in February, iIndex is 12 + 2 - 11 = 3. A window reaching a seventh
					// month gives iIndex 6 or more, and SetValue throws, uncaught here.
					if (dt.Month >= a_dtStart.Month) {
						iIndex = dt.Month - a_dtStart.Month;
					} else {
						iIndex = ((12 + dt.Month) - a_dtStart.Month);
                    }
                    arrRoomsLastTrend.SetValue(Convert.ToInt32(arrRoomsLastTrend.GetValue(iIndex)) + 1, iIndex);
                    arrBedsLastTrend.SetValue(Convert.ToInt32(arrBedsLastTrend.GetValue(iIndex)) + iBeds, iIndex);
				}
			}

			XMLPeriodElement = XMLDoc.CreateElement("Period");
			XMLRoot.AppendChild(XMLPeriodElement);

			XMLRecordElement = XMLDoc.CreateElement("sPeriodName");
			// Period name "2" marks the year-earlier series limited by creation date.
			XMLText = XMLDoc.CreateTextNode("2");
			XMLRecordElement.AppendChild(XMLText);
			XMLPeriodElement.AppendChild(XMLRecordElement);

			for (i = 0; i < arrRoomsLastTrend.Length; i++) {
				XMLMonthElement = XMLDoc.CreateElement("Month");
				XMLPeriodElement.AppendChild(XMLMonthElement);

				XMLRecordElement = XMLDoc.CreateElement("iMonth");
				// Slot i is labelled with the month of a_dtStart plus i months, which is the same
				// month the iIndex bucketing assigns to slot i.
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).Month.ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sMonth");
				// Month names come from mdb.Translate with keys Month_1 through Month_12 in the
				// requested language.
				XMLText = XMLDoc.CreateTextNode(mdb.Translate ("Month_" + a_dtStart.AddMonths(i).Month.ToString (), eLang));
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sYear");
				// sYear is moved back a year because these counts come from the year-earlier
				// range.
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).AddYears(-1).Year.ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iRooms");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrRoomsLastTrend.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iBeds");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrBedsLastTrend.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				// Days are measured from a_dtStart plus i months to plus i+1 months, not over
				// calendar months. From January 15 this gives 31 for slot 0. From January 31 in a
				// non-leap year, AddMonths(1) is February 28, so slot 0 gets 28 days and slot 1
				// (to March 31) gets 31. Capacity is those days times total rooms or beds.
				int iTotalNights = (a_dtStart.AddMonths (i + 1) - a_dtStart.AddMonths(i)).Days;
				XMLRecordElement = XMLDoc.CreateElement("iTotalNights");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalRooms).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iTotalBeds");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalBeds).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);
			}

            //計算今年的趨勢圖 
            //初始化
            for (i = 0; i < arrRooms.Length; i++) {
				arrRooms.SetValue(0, i);
				arrBeds.SetValue(0, i);
			}
			// Period 1 runs statement 12 over the requested range itself, with no creation-date
			// limit.
			sQ = saSQLs[12];
			sQ = sQ.Replace("@bHeadOffice", (bHeadOffice) ? "1" : "0");
			sQ = sQ.Replace("@iItemId", iItemId.ToString());
			sQ = sQ.Replace("@dtStart", a_dtStart.ToString ("yyyy-MM-dd"));
			sQ = sQ.Replace("@dtEnd", a_dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
			ds = mdb.ds(sQ);
			for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
			{
				DataRow dr = ds.Tables[0].Rows[j];

				dtStart = Convert.ToDateTime(dr["dtStart"]);
				dtEnd = Convert.ToDateTime(dr["dtEnd"]);
				iBeds = Convert.ToInt32(dr["iBeds"]);

				// This uses the same clamping as period 2, but against a_dtStart and a_dtEnd minus
				// one day, without the year shift.
				for (DateTime dt = (dtStart < a_dtStart) ? a_dtStart : dtStart; dt <= ((dtEnd > a_dtEnd.AddDays(-1)) ? a_dtEnd.AddDays(-1) : dtEnd); dt = dt.AddDays(1)) {
					if (dt.Month >= a_dtStart.Month) {
						iIndex = dt.Month - a_dtStart.Month;
					} else {
						iIndex = ((12 + dt.Month) - a_dtStart.Month);
					}

					arrRooms.SetValue(Convert.ToInt32(arrRooms.GetValue(iIndex)) + 1, iIndex);
					arrBeds.SetValue(Convert.ToInt32(arrBeds.GetValue(iIndex)) + iBeds, iIndex);
				}
			}

			XMLPeriodElement = XMLDoc.CreateElement("Period");
			XMLRoot.AppendChild(XMLPeriodElement);

			XMLRecordElement = XMLDoc.CreateElement("sPeriodName");
			// Period name "1" marks the requested-range series. Only its month entries carry a
			// bPlus flag.
			XMLText = XMLDoc.CreateTextNode("1");
			XMLRecordElement.AppendChild(XMLText);
			XMLPeriodElement.AppendChild(XMLRecordElement);
			
			for (i = 0; i < arrRooms.Length; i++) {
				XMLMonthElement = XMLDoc.CreateElement("Month");
				XMLPeriodElement.AppendChild(XMLMonthElement);

				XMLRecordElement = XMLDoc.CreateElement("iMonth");
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).Month.ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sMonth");
				XMLText = XMLDoc.CreateTextNode(mdb.Translate ("Month_" + a_dtStart.AddMonths(i).Month.ToString (), eLang));
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sYear");
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).Year.ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iRooms");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrRooms.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iBeds");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrBeds.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				iRooms = Convert.ToInt32(arrRooms.GetValue(i));
				int iRoomsLastTrend = Convert.ToInt32(arrRoomsLastTrend.GetValue(i));
				int iPlus;
				// bPlus compares this month's room-nights with period 2's slot: above 110% gives
				// 1, below 90% gives -1, otherwise 0. With a previous count of 20, 23 rooms gives
				// 1 and 17 gives -1. With a previous count of 0, any positive count gives 1. Bed
				// counts are not compared.
				if (Convert.ToDecimal(iRooms) > Convert.ToDecimal(iRoomsLastTrend * 1.1)) {
					iPlus = 1;
				} else if (Convert.ToDecimal(iRooms) < Convert.ToDecimal(iRoomsLastTrend * 0.9)) {
					iPlus = -1;
				} else {
					iPlus = 0;
				}
				XMLRecordElement = XMLDoc.CreateElement("bPlus");
				XMLText = XMLDoc.CreateTextNode(iPlus.ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				int iTotalNights = (a_dtStart.AddMonths (i + 1) - a_dtStart.AddMonths(i)).Days;
				XMLRecordElement = XMLDoc.CreateElement("iTotalNights");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalRooms).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iTotalBeds");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalBeds).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);
			}
			
            //計算去年的趨勢圖 
            //初始化
            for (i = 0; i < arrRooms.Length; i++) {
				// This clearing is required because the arrays still hold period 1 counts, which
				// are already written out, and period 3 reuses them.
				arrRooms.SetValue(0, i);
				arrBeds.SetValue(0, i);
			}
			// Period 3 reuses statement 12 with both dates moved back one year, so unlike period 2
			// it counts year-earlier bookings regardless of creation date.
			sQ = saSQLs[12];
			sQ = sQ.Replace("@bHeadOffice", (bHeadOffice) ? "1" : "0");
			sQ = sQ.Replace("@iItemId", iItemId.ToString());
			sQ = sQ.Replace("@dtStart", a_dtStart.AddYears(-1).ToString("yyyy-MM-dd"));
			sQ = sQ.Replace("@dtEnd", a_dtEnd.AddYears(-1).AddDays(-1).ToString("yyyy-MM-dd"));
			ds = mdb.ds(sQ);
			for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
			{
				DataRow dr = ds.Tables[0].Rows[j];

				dtStart = Convert.ToDateTime(dr["dtStart"]);
				dtEnd = Convert.ToDateTime(dr["dtEnd"]);
				iBeds = Convert.ToInt32(dr["iBeds"]);
                int iOrderId = Convert.ToInt32(dr["iOrderId"]);
                for (DateTime dt = (dtStart < a_dtStart.AddYears(-1)) ? a_dtStart.AddYears(-1) : dtStart; dt <= ((dtEnd > a_dtEnd.AddYears(-1).AddDays(-1)) ? a_dtEnd.AddYears(-1).AddDays(-1) : dtEnd); dt = dt.AddDays(1)) {
					// Any exception while bucketing a day, including a slot index of 6 or more, is
					// logged with that day's date and the day is skipped. Later days and rows are
					// still counted.
					try {
						if (dt.Month >= a_dtStart.Month) {
							iIndex = dt.Month - a_dtStart.Month;
						} else {
							iIndex = ((12 + dt.Month) - a_dtStart.Month);
                        }
                        arrRooms.SetValue(Convert.ToInt32(arrRooms.GetValue(iIndex)) + 1, iIndex);
                        arrBeds.SetValue(Convert.ToInt32(arrBeds.GetValue(iIndex)) + iBeds, iIndex);
					} catch (Exception) {
						CLogger.LogErr(dt.ToShortDateString ());
					}
				}
			}

			XMLPeriodElement = XMLDoc.CreateElement("Period");
			XMLRoot.AppendChild(XMLPeriodElement);

			XMLRecordElement = XMLDoc.CreateElement("sPeriodName");
			// Period name "3" marks the full year-earlier series.
			XMLText = XMLDoc.CreateTextNode("3");
			XMLRecordElement.AppendChild(XMLText);
			XMLPeriodElement.AppendChild(XMLRecordElement);
			
			for (i = 0; i < arrRooms.Length; i++) {
				XMLMonthElement = XMLDoc.CreateElement("Month");
				XMLPeriodElement.AppendChild(XMLMonthElement);

				XMLRecordElement = XMLDoc.CreateElement("iMonth");
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).Month.ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sMonth");
				XMLText = XMLDoc.CreateTextNode(mdb.Translate ("Month_" + a_dtStart.AddMonths(i).Month.ToString (), eLang));
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("sYear");
				XMLText = XMLDoc.CreateTextNode(a_dtStart.AddMonths(i).AddYears(-1).Year.ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iRooms");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrRooms.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iBeds");
				XMLText = XMLDoc.CreateTextNode(Convert.ToInt32(arrBeds.GetValue(i)).ToString ());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				int iTotalNights = (a_dtStart.AddMonths (i + 1) - a_dtStart.AddMonths(i)).Days;
				XMLRecordElement = XMLDoc.CreateElement("iTotalNights");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalRooms).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);

				XMLRecordElement = XMLDoc.CreateElement("iTotalBeds");
				XMLText = XMLDoc.CreateTextNode((iTotalNights * iTotalBeds).ToString());
				XMLRecordElement.AppendChild(XMLText);
				XMLMonthElement.AppendChild(XMLRecordElement);
			}
            
			// The returned string includes the XML declaration followed by the NewDataSet root.
			return XMLDoc.OuterXml;
		}
    }
}
